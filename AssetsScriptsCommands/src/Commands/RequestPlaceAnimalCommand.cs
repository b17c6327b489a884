/*
 * Places animals on a farm field. The constructor packs the type, amount and target field into a
 * signal with the current game id. Execute sends that signal to the game hub for online games or
 * resolves at once for local ones. The placement is then displayed locally from the same signal
 * fields, without waiting for the server.
 */
using System;
using Promises;
using garvoVo.Logic.ABV.Messages.Signals.ToServer;
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.ABV.AI;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Places animals on a farm field. Online, the request goes to the server; offline, it resolves at
    /// once. The placement is shown locally in both cases.
    /// </summary>
    public class RequestPlaceAnimalCommand : ICommand
    {
        private System.Guid playerId;
		private RequestPlaceAnimalSignal signal;

        public RequestPlaceAnimalCommand(System.Guid playerId, AnimalType animalType, int amount, int targetFarmField)
        {
			signal = new RequestPlaceAnimalSignal{ GameId = MainGameHolder.Instance.CurrentGameGuid };
			this.playerId = playerId;
			// The signal also stores the placement values for this command. Execute reads them
			// back for the local display, so the request and the display use the same values.
			this.signal.AnimalType = animalType;
			this.signal.Amount = amount;
			this.signal.TargetFarmField = targetFarmField;
        }

        public Promise<Exception> Execute()
        {
            var promise = new Deferred<Exception>();

            try
            {
                if (!MainGameHolder.Instance.GetCurrentGameData().IsLocal)
                {
                    MessageManager.GameHub.RequestPlaceAnimal(this.signal).Done(
                        (s) =>
                            {
                                promise.Resolve();
                            })
                        .Fail(
                            (s) =>
                                {
                                    promise.Reject(s);
                                });
                }
                else
                {
					promise.Resolve();
                }

				// Called in both branches; the display is issued even if the server later rejects
				// the request.
				MessageManager.Instance.DisplayPlaceAnimal(playerId, signal.AnimalType, signal.Amount, signal.TargetFarmField, false);
            }
            catch (Exception e)
            {
                promise.Reject(e);
            }
            return promise.Promise();
        }
    }
}

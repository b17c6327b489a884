/*
 * Sends a request to take animals off one farm field of the current game and shows the removal on
 * screen. The constructor packs the animal type, the amount and the farm field id into a signal
 * stamped with the current game's id. Execute sends that signal through the game hub, unless the
 * game is local, and settles the returned promise from the outcome. The display runs as soon as
 * the send starts, without waiting for the server's answer.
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
    /// Removes animals from a farm field. Online, the request goes to the server; offline, it resolves
    /// at once. The removal is shown locally in both cases.
    /// </summary>
    public class RequestRemoveAnimalCommand : ICommand
    {
        private System.Guid playerId;
		private RequestRemoveAnimalSignal signal;

        /// <summary>
        /// The amount comes before the field here, and DisplayRemoveAnimal below takes them in the
        /// same order.
        /// </summary>
        public RequestRemoveAnimalCommand(System.Guid playerId, AnimalType animalType, int amount, int targetField)
        {
			signal = new RequestRemoveAnimalSignal{ GameId = MainGameHolder.Instance.CurrentGameGuid };
			this.playerId = playerId;
			this.signal.AnimalType = animalType;
			this.signal.Amount = amount;
			this.signal.TargetFarmField = targetField;
        }

        public Promise<Exception> Execute()
        {
            var promise = new Deferred<Exception>();

            try
            {
                // Whether the game is local is read when Execute runs, not when the command is
                // built.
                if (!MainGameHolder.Instance.GetCurrentGameData().IsLocal)
                {
                    MessageManager.GameHub.RequestRemoveAnimal(this.signal).Done(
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

				// This runs in both branches right after the send starts, so the screen shows the
				// removal even if the hub later rejects it.
				MessageManager.Instance.DisplayRemoveAnimal(playerId, signal.AnimalType, signal.Amount, signal.TargetFarmField, false);
            }
            catch (Exception e)
            {
                promise.Reject(e);
            }
            return promise.Promise();
        }
    }
}

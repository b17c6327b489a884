/*
 * Submits a player's resource choice for completing an action. The constructor puts the current
 * game id and the chosen resource type into the signal. Execute sends it through the game hub when
 * the game is online and resolves or rejects according to the hub's reply; in a local game it
 * resolves immediately. The chosen resource is then shown locally.
 */
using System;
using garvoVo.Logic.ABV.Messages.Signals.ToServer;
using garvoVo.Logic.ABV.Model;
using Promises;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.ABV.AI;

namespace Assets.Scripts.Commands
{
    public class RequestCompleteActionChooseRessource : ICommand
    {
		private Guid playerID;
		private RequestCompleteActionChooseRessourceSignal signal;

        public RequestCompleteActionChooseRessource(Guid playerId, RessourceType RessourceType)
        {
			// Takes the game id current at construction time.
			this.signal = new RequestCompleteActionChooseRessourceSignal { GameId = MainGameHolder.Instance.CurrentGameGuid };
			this.playerID = playerId;
			this.signal.RessourceType = RessourceType;
        }

        public Promise<Exception> Execute()
        {
            var promise = new Deferred<Exception>();

            try
            {
                if (!MainGameHolder.Instance.GetCurrentGameData().IsLocal)
                {
                    // Resolves on hub success and rejects with the hub's failure value on error.
                    MessageManager.GameHub.RequestCompleteActionChooseRessource(this.signal).Done(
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

				// Runs whether or not the hub has replied; a synchronous exception above skips it
				// and rejects instead.
				MessageManager.Instance.DisplayCompleteActionChooseRessource(playerID, signal.RessourceType, false);
            }
            catch (Exception e)
            {
                promise.Reject(e);
            }
            return promise.Promise();
        }
    }
}

/*
 * Sends a player's choice of object ids for placing objects while completing an action. The
 * constructor stores the current game id and the id list in the signal. An online game forwards
 * the signal through the game hub and settles the promise by its result, while a local game
 * resolves directly. The same list is then handed to the local display.
 */
using System;
using garvoVo.Logic.ABV.Messages.Signals.ToServer;
using System.Collections.Generic;
using Promises;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.ABV.AI;

namespace Assets.Scripts.Commands
{
    public class RequestCompleteActionPlaceObjectCommand : ICommand
    {
		private Guid playerID;
		private RequestCompleteActionPlaceObjectSignal signal;

		public RequestCompleteActionPlaceObjectCommand(Guid playerId, List<int> targetObjectIds)
        {
			// The game id is taken at construction time, not at execution.
			this.signal = new RequestCompleteActionPlaceObjectSignal { GameId = MainGameHolder.Instance.CurrentGameGuid };
			this.playerID = playerId;
			this.signal.TargetObjectIds = targetObjectIds;
		}

        public Promise<Exception> Execute()
        {
            var promise = new Deferred<Exception>();

            try
            {
                if (!MainGameHolder.Instance.GetCurrentGameData().IsLocal)
                {
                    // The hub outcome settles the promise: Done resolves, Fail rejects with the
                    // failure value.
                    MessageManager.GameHub.RequestCompleteActionPlaceObject(this.signal).Done(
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

				// Receives the list held by the signal and runs before the hub replies; a
				// synchronous throw above skips it.
				MessageManager.Instance.DisplayCompleteActionPlaceObject(playerID, signal.TargetObjectIds, false);
            }
            catch (Exception e)
            {
                promise.Reject(e);
            }
            return promise.Promise();
        }
    }
}

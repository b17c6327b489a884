/*
 * Sends a player's request for an additional action of a named type and shows it on this client.
 * The constructor builds the signal with the current game id. In an online game Execute forwards
 * the signal through the game hub and settles the promise by the hub's outcome; in a local game it
 * resolves at once. The display call follows in both cases without waiting for the hub reply.
 */
using System;
using garvoVo.Logic.ABV.Messages.Signals.ToServer;
using garvoVo.Logic.ABV.Model;
using Promises;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.ABV.AI;

namespace Assets.Scripts.Commands
{
    public class RequestAdditionalActionCommand : ICommand
    {
		private System.Guid playerID;
		private RequestAdditionalActionSignal signal;

        public RequestAdditionalActionCommand(System.Guid playerId, string actionType)
        {
			// The game id is captured here, at construction, so the signal targets whichever game
			// was current then.
			this.signal = new RequestAdditionalActionSignal{ GameId = MainGameHolder.Instance.CurrentGameGuid };
			this.playerID = playerId;
			this.signal.ActionType = actionType;
        }

        public Promise<Exception> Execute()
        {
            var promise = new Deferred<Exception>();

            try
            {
                if (!MainGameHolder.Instance.GetCurrentGameData().IsLocal)
                {
                    // Hub success resolves and hub failure rejects with the failure value it
                    // reports.
                    MessageManager.GameHub.RequestAdditionalAction(this.signal).Done(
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

				// Skipped when the hub call throws synchronously, because control jumps to the
				// catch block.
				MessageManager.Instance.DisplayAdditionalAction(playerID, signal.ActionType, false);
            }
            catch (Exception e)
            {
                promise.Reject(e);
            }
            return promise.Promise();
        }
    }
}

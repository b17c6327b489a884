/*
 * Ends a player's current action. The signal holds only the current game id, taken when the
 * command is built. In an online game the game hub request settles the promise; in a local game it
 * resolves immediately. DisplayEndAction then runs for the player without waiting for any server
 * reply.
 */
using garvoVo.Logic.ABV.Messages.Signals.ToServer;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.ABV.Model;
using System;
using Promises;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.ABV.AI;

namespace Assets.Scripts.Commands
{
    public class RequestEndActionCommand : ICommand
    {
        private System.Guid playerId;
		private RequestEndActionSignal signal;

        public RequestEndActionCommand(System.Guid playerId)
        {
			// The game id is fixed at construction; the player id is kept only for the display.
			signal = new RequestEndActionSignal{ GameId = MainGameHolder.Instance.CurrentGameGuid };
			this.playerId = playerId;
        }

        public Promise<Exception> Execute()
        {
            var promise = new Deferred<Exception>();

            try
            {
                if (!MainGameHolder.Instance.GetCurrentGameData().IsLocal)
                {
                    // Hub success resolves the promise, while failure rejects it with the reported
                    // value.
                    MessageManager.GameHub.RequestEndAction(this.signal).Done(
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

				// Called right after sending, so the end of the action shows before the server
				// confirms it.
				MessageManager.Instance.DisplayEndAction(playerId, false);
            }
            catch (Exception e)
            {
                promise.Reject(e);
            }
            return promise.Promise();
        }
    }
}

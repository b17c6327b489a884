/*
 * Tells the server, in an online game, that a player has finished completing the current action,
 * then shows that locally. The signal holds only the current game id. The hub reply decides
 * whether the promise resolves or rejects online; a local game resolves immediately. The display
 * call follows either way unless sending throws.
 */
using System;
using garvoVo.Logic.ABV.Messages.Signals.ToServer;
using garvoVo.Logic.ABV.Model;
using Promises;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.ABV.AI;

namespace Assets.Scripts.Commands
{
    public class RequestCompleteActionDone : ICommand
    {
		private Guid playerID;
		private RequestCompleteActionDoneSignal signal;

        public RequestCompleteActionDone(Guid playerId)
        {
			// Only the game id goes into the signal; the player id is kept apart for the display
			// call.
			this.signal = new RequestCompleteActionDoneSignal { GameId = MainGameHolder.Instance.CurrentGameGuid };
			this.playerID = playerId;
        }

        public Promise<Exception> Execute()
        {
            var promise = new Deferred<Exception>();

            try
            {
                if (!MainGameHolder.Instance.GetCurrentGameData().IsLocal)
                {
                    // Hub success resolves the promise; hub failure rejects it with the failure
                    // value.
                    MessageManager.GameHub.RequestCompleteActionDone(this.signal).Done(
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

				// Does not wait for the server reply, so it shows the completion before the hub
				// confirms it.
				MessageManager.Instance.DisplayCompleteActionDone(playerID, false);
            }
            catch (Exception e)
            {
                promise.Reject(e);
            }
            return promise.Promise();
        }
    }
}

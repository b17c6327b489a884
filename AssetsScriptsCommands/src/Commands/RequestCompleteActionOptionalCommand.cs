/*
 * Sends a player's yes or no answer to an optional step of an action. The signal carries the
 * current game id and the answer. In an online game the game hub request settles the promise; in a
 * local game it resolves at once. The answer is then shown locally, read back from the signal.
 */
using System;
using garvoVo.Logic.ABV.Messages.Signals.ToServer;
using garvoVo.Logic.ABV.Model;
using Promises;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.ABV.AI;

namespace Assets.Scripts.Commands
{
    public class RequestCompleteActionOptionalCommand : ICommand
    {
		private Guid playerID;
		private RequestCompleteActionOptionalSignal signal;

        public RequestCompleteActionOptionalCommand(Guid playerId, Boolean answer)
        {
			// The game id is read once, when the command is created.
			this.signal = new RequestCompleteActionOptionalSignal { GameId = MainGameHolder.Instance.CurrentGameGuid };
			this.playerID = playerId;
			this.signal.Answer = answer;
        }

        public Promise<Exception> Execute()
        {
            var promise = new Deferred<Exception>();

            try
            {
                if (!MainGameHolder.Instance.GetCurrentGameData().IsLocal)
                {
                    // Resolves when the hub call succeeds and rejects with its failure value
                    // otherwise.
                    MessageManager.GameHub.RequestCompleteActionOptional(this.signal).Done(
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

				// Runs right after the request is started, regardless of the later hub outcome;
				// skipped if sending throws.
				MessageManager.Instance.DisplayCompleteActionOptional(playerID, signal.Answer, false);
            }
            catch (Exception e)
            {
                promise.Reject(e);
            }
            return promise.Promise();
        }
    }
}

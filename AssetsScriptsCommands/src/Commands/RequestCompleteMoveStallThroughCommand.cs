/*
 * Sends a player's move of a stall or trough from one id to another while completing an action.
 * The signal holds the current game id, the source and target ids and a flag for whether a trough
 * is moved. Online games send it through the game hub, whose reply settles the promise; local
 * games resolve at once. The move is then shown locally using the values stored in the signal.
 */
using System;
using garvoVo.Logic.ABV.Messages.Signals.ToServer;
using Promises;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.ABV.AI;

namespace Assets.Scripts.Commands
{
    public class RequestCompleteMoveStallThroughCommand : ICommand
    {
		private Guid playerID;
		private RequestCompleteMoveStallTroughSignal signal;

        public RequestCompleteMoveStallThroughCommand(Guid playerId, Int32 fromid, Int32 toid, Boolean istrough)
        {
			// Game id comes from the game current at construction.
			this.signal = new RequestCompleteMoveStallTroughSignal { GameId = MainGameHolder.Instance.CurrentGameGuid };
			this.playerID = playerId;
			this.signal.FromId = fromid;
			this.signal.ToId = toid;
			// The istrough flag travels as IsThrough and is read back from there for the display.
			this.signal.IsThrough = istrough;
        }

        public Promise<Exception> Execute()
        {
            var promise = new Deferred<Exception>();

            try
            {
                if (!MainGameHolder.Instance.GetCurrentGameData().IsLocal)
                {
                    // Success resolves the promise; failure rejects it with the hub's failure
                    // value.
                    MessageManager.GameHub.RequestCompleteMoveStallTrough(this.signal).Done(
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

				// Runs without waiting for the hub and is skipped only if sending throws.
				MessageManager.Instance.DisplayCompleteMoveStallThrough(playerID, signal.FromId, signal.ToId, signal.IsThrough, false);
            }
            catch (Exception e)
            {
                promise.Reject(e);
            }
            return promise.Promise();
        }
    }
}

/*
 * Submits a player's border direction choice for completing an action. The signal holds the
 * current game id and the direction. Online games forward it through the game hub, whose reply
 * settles the promise; local games resolve without contacting a server. The direction is then
 * displayed locally from the signal.
 */
using System;
using garvoVo.Logic.ABV.Messages.Signals.ToServer;
using garvoVo.Logic.ABV.Model;
using Promises;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.ABV.AI;

namespace Assets.Scripts.Commands
{
    public class RequestCompleteActionDirectionCommand : ICommand
    {
		private Guid playerID;
		private RequestCompleteActionDirectionSignal signal;

        public RequestCompleteActionDirectionCommand(Guid playerId, BorderDirection borderDirection)
        {
			// The game id is captured at construction; later executions reuse it.
			this.signal = new RequestCompleteActionDirectionSignal { GameId = MainGameHolder.Instance.CurrentGameGuid };
			this.playerID = playerId;
			this.signal.BorderDirection = borderDirection;
        }

        public Promise<Exception> Execute()
        {
            var promise = new Deferred<Exception>();

            try
            {
                if (!MainGameHolder.Instance.GetCurrentGameData().IsLocal)
                {
                    // The promise follows the hub call: success resolves it, failure rejects it
                    // with the reported value.
                    MessageManager.GameHub.RequestCompleteActionDirection(this.signal).Done(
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

				// Shown without waiting for the hub reply, and only when no exception was thrown
				// while sending.
				MessageManager.Instance.DisplayCompleteActionDirection(playerID, signal.BorderDirection, false);
            }
            catch (Exception e)
            {
                promise.Reject(e);
            }
            return promise.Promise();
        }
    }
}

/*
 * Asks to end a player's breeding turn and shows the end locally at once. Online games send the
 * prepared signal through the game hub and settle the promise from the hub's Done or Fail result.
 * Local games resolve straight away. The local display runs right after the request is sent,
 * without waiting for a reply.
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
    /// Ends the player's breeding turn. Online, the request goes to the server; offline, it resolves at
    /// once. The end is shown locally in both cases.
    /// </summary>
    public class RequestEndTurnCommand : ICommand
    {
        private System.Guid playerId;
		private RequestEndTurnSignal signal;

        public RequestEndTurnCommand(System.Guid playerId)
        {
			// The game id is read once, here, so the signal keeps the id that was current when the
			// command was built.
			signal = new RequestEndTurnSignal{ GameId = MainGameHolder.Instance.CurrentGameGuid };
			this.playerId = playerId;
        }

        public Promise<Exception> Execute()
        {
            var promise = new Deferred<Exception>();

            try
            {
                if (!MainGameHolder.Instance.GetCurrentGameData().IsLocal)
                {
                    MessageManager.GameHub.RequestEndTurn(this.signal).Done(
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

				// Reached in both branches and before any server reply arrives, so the display
				// does not depend on the server accepting the request.
				MessageManager.Instance.DisplayEndTurn(playerId, false);
            }
            catch (Exception e)
            {
                promise.Reject(e);
            }
            return promise.Promise();
        }
    }
}

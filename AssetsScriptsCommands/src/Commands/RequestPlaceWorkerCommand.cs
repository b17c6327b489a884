/*
 * Sends a worker placement for the current game and shows it on screen. The constructor builds the
 * signal from the current game's id and the chosen field. Execute checks at run time whether the
 * game is local. If it is not, Execute sends the signal through the game hub and settles the
 * returned promise from the hub's outcome; if it is, the promise resolves at once. The display
 * call runs right after the send starts, before any answer arrives.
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
    /// Places a worker. Online, the request goes to the server; offline, it resolves at once. The
    /// placement is shown locally in both cases.
    /// </summary>
    public class RequestPlaceWorkerCommand : ICommand
    {
        private System.Guid playerId;
		private RequestPlaceWorkerSignal signal;

        public RequestPlaceWorkerCommand(System.Guid playerId, ActionFieldType targetField)
        {
			// The game id is read when the command is built, not when it runs, so a command built
			// before the current game changes still targets the old game.
			signal = new RequestPlaceWorkerSignal{ GameId = MainGameHolder.Instance.CurrentGameGuid };
			this.playerId = playerId;
			this.signal.TargetField = targetField;
        }

        public Promise<Exception> Execute()
        {
            var promise = new Deferred<Exception>();

            try
            {
                if (!MainGameHolder.Instance.GetCurrentGameData().IsLocal)
                {
                    // The returned promise resolves when the hub call succeeds and is rejected
                    // with the hub's failure value when it fails.
                    MessageManager.GameHub.RequestPlaceWorker(this.signal).Done(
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

				MessageManager.Instance.DisplayPlaceWorker(playerId, signal.TargetField, false);
            }
            catch (Exception e)
            {
                // An exception from the local check, the send or the display reaches the caller as
                // a rejection, not as a thrown exception.
                promise.Reject(e);
            }
            return promise.Promise();
        }
    }
}

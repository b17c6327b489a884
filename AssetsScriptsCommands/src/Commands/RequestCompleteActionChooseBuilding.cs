/*
 * Submits a player's building choice for completing an action. The signal is built with the
 * current game id and the target building type. An online game sends it through the game hub and
 * lets the hub result settle the promise, while a local game resolves straight away. The choice is
 * then displayed locally using the type stored in the signal.
 */
using System;
using garvoVo.Logic.ABV.Messages.Signals.ToServer;
using garvoVo.Logic.ABV.Model;
using Promises;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.ABV.AI;

namespace Assets.Scripts.Commands
{
    public class RequestCompleteActionChooseBuilding : ICommand
    {
		private Guid playerID;
		private RequestCompleteActionChooseBuildingSignal signal;

        public RequestCompleteActionChooseBuilding(Guid playerId, BuildingType targetBuildingType)
        {
			// The current game id is read once here; executing later in another game still sends
			// this id.
			this.signal = new RequestCompleteActionChooseBuildingSignal { GameId = MainGameHolder.Instance.CurrentGameGuid };
			this.playerID = playerId;
			this.signal.TargetBuildingType = targetBuildingType;
        }

        public Promise<Exception> Execute()
        {
            var promise = new Deferred<Exception>();

            try
            {
                if (!MainGameHolder.Instance.GetCurrentGameData().IsLocal)
                {
                    // Hub Done resolves the promise; Fail rejects it with the hub's failure value.
                    MessageManager.GameHub.RequestCompleteActionChooseBuilding(this.signal).Done(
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

				// Called right after the request starts, not after the reply, so the display does
				// not depend on the server's answer.
				MessageManager.Instance.DisplayCompleteActionChooseBuilding(playerID, signal.TargetBuildingType, false);
            }
            catch (Exception e)
            {
                promise.Reject(e);
            }
            return promise.Promise();
        }
    }
}

/*
 * Submits a player's animal choice for completing an action and mirrors it in the local display.
 * The signal carries the current game id and the chosen animal type. For an online game the hub
 * request decides whether the promise resolves or rejects; a local game needs no server round trip
 * and resolves directly. DisplayCompleteActionChooseAnimal then runs with the animal read back
 * from the signal.
 */
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.ABV.Messages.Signals.ToServer;
using garvoVo.Logic.ABV.Model;
using Promises;
using System;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.ABV.AI;

namespace Assets.Scripts.Commands
{
    public class RequestCompleteActionChooseAnimal : ICommand
    {
        private Guid playerID;
        private RequestCompleteActionChooseAnimalSignal signal;

        public RequestCompleteActionChooseAnimal(Guid playerId, AnimalType targetAnimalType)
        {
            // Game id is fixed when the command is built, not when it is executed.
            this.signal = new RequestCompleteActionChooseAnimalSignal { GameId = MainGameHolder.Instance.CurrentGameGuid };
            this.playerID = playerId;
            this.signal.TargetAnimalType = targetAnimalType;
        }

        public Promise<Exception> Execute()
        {
            var promise = new Deferred<Exception>();

            try
            {
                if (!MainGameHolder.Instance.GetCurrentGameData().IsLocal)
                {
                    // The promise waits on the hub: Done resolves it, Fail rejects it with the
                    // reported failure.
                    MessageManager.GameHub.RequestCompleteActionChooseAnimal(this.signal).Done(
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

                // Runs before the hub answers, so the choice is shown even if the server later
                // rejects it; a synchronous throw above skips it.
                MessageManager.Instance.DisplayCompleteActionChooseAnimal(playerID, signal.TargetAnimalType, false);
            }
            catch (Exception e)
            {
                promise.Reject(e);
            }
            return promise.Promise();
        }
    }
}

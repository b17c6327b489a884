using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Controllers;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Answers the pending action with the chosen animal through the game logic.
    /// </summary>
    public class DisplayCompleteActionChooseAnimalCommand : ICommand
    {
        private Guid playerId;
        private AnimalType animalType;

        public DisplayCompleteActionChooseAnimalCommand(Guid playerId, AnimalType animalType)
        {
            this.playerId = playerId;
            this.animalType = animalType;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                // A move the rules refuse throws; the rejection is logged and the queue goes on.
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                GameLogicController.CompleteActionChooseAnimal(game, playerId, animalType, MessageManager._);
                def.Resolve();
            }
            catch (Exception e)
            {
                def.Reject(e);
            }
            return def.Promise();
        }
    }
}

using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Controllers;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Places animals on a farm field through the game logic.
    /// </summary>
    public class DisplayPlaceAnimalCommand : ICommand
    {
        private Guid playerId;
        private AnimalType animalType;
        private int amount;
        private int targetFarmField;

        public DisplayPlaceAnimalCommand(Guid playerId, AnimalType animalType, int amount, int targetFarmField)
        {
            this.playerId = playerId;
            this.animalType = animalType;
            this.amount = amount;
            this.targetFarmField = targetFarmField;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                // A move the rules refuse throws; the rejection is logged and the queue goes on.
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                GameLogicController.PlaceAnimal(game, playerId, animalType, targetFarmField, amount, MessageManager._);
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

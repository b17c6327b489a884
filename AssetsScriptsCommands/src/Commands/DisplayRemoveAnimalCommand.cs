/*
 * Removes animals from one of a player's farm fields in the current game data. It passes the
 * stored player, animal type, field and amount to GameLogicController.RemoveAnimal, with
 * MessageManager as the message target. The promise resolves once that call returns and rejects
 * with any exception it throws.
 */
using System;
using garvoVo.BaseLogic.Controllers;
using Promises;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Controllers;
using Assets.Scripts.GameScreen;

namespace Assets.Scripts.Commands
{
    public class DisplayRemoveAnimalCommand : ICommand
    {
        private Guid playerId;
        private int targetFarmField;
        private AnimalType animalType;
        private int amount;

        /// <summary>
        /// The argument order differs from the field order: animal type and amount come before the
        /// target field id.
        /// </summary>
        public DisplayRemoveAnimalCommand(Guid playerId, AnimalType animalType, int amount, int targetFarmField)
        {
            this.playerId = playerId;
            this.targetFarmField = targetFarmField;
            this.amount = amount;
            this.animalType = animalType;
        }

        public Promise<Exception> Execute()
        {
            Deferred<Exception> deferred = new Deferred<Exception>();
            try
            {
                GameLogicController.RemoveAnimal(zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data, playerId, animalType, targetFarmField, amount, MessageManager.Instance);
                deferred.Resolve();
            }
            catch (Exception ex)
            {
                deferred.Reject(ex);
            }
            return deferred.Promise();
        }
    }
}

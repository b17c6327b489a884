/*
 * Logs animals taken off a farm field and refreshes the HUD. It then hands over to
 * DisplayAnimalPlacedCommand.ContinuePlacing, which decides whether an AI seat keeps arranging its
 * animals.
 */
using System;
using Promises;
using garvoVo.Logic.ABV.AI;
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.AIBehaveRuntime;
using Assets.Scripts.GameScreen;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows animals removed from a farm field. When an AI removed them, the AI goes on placing.
    /// </summary>
    public class DisplayAnimalRemovedCommand : ICommand
    {
        private Guid playerId;
        private AnimalType animalType;
        private int targetField;
        private int amount;

        public DisplayAnimalRemovedCommand(Guid playerId, AnimalType animalType, int targetField, int amount)
        {
            this.playerId = playerId;
            this.animalType = animalType;
            this.targetField = targetField;
            this.amount = amount;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
                var player = game.Data.Players[playerId];
                Debug.Log(player.Name + " removes " + amount + " " + animalType + " from field " + targetField);
                // The HUD is refreshed before the AI is asked, so the screen already shows the
                // removal even if the AI's follow-up throws.
                MainGameScreenManager._.UpdateHUDInfos(true);

                // Unlike the placed command, there is no autoplaced flag here, so every removal
                // goes through ContinuePlacing. That method returns early for non-AI players and
                // once the game has ended; otherwise an AI resumes breeding in a breeding phase
                // and finishes its action in any other phase.
                DisplayAnimalPlacedCommand.ContinuePlacing(game, player);

                def.Resolve();
            }
            catch (Exception e)
            {
                // A throw from the AI, or from a request it sends, rejects this command.
                def.Reject(e);
            }
            return def.Promise();
        }
    }
}

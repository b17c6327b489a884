/*
 * Lets a player earn one animal from a given list of types. An AI-driven player has the selected
 * AI pick from the list, and anyone else gets the on-screen animal choice. The promise resolves
 * straight after either call, without waiting for the pick.
 */
namespace Assets.Scripts.Commands
{
    using System;
    using System.Collections.Generic;
    using AIBehaveRuntime;
    using garvoVo.Logic.ABV;
    using garvoVo.Logic.ABV.Controllers;
    using garvoVo.Logic.ABV.Model;
    using GameScreen;
    using Promises;

    public class InteractionPlayerEarnChosenAnimal : ICommand
    {
        Guid playerId;
        /// <summary>
        /// Both branches receive this same list, so the AI and the human choose from the same
        /// options.
        /// </summary>
        List<AnimalType> animalTypes;
        public InteractionPlayerEarnChosenAnimal(List<AnimalType> animalTypes, Guid playerId)
        {
            this.animalTypes = animalTypes;
            this.playerId = playerId;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
                // AI-driven: local game with the player in AiPlayers, or AlwaysAI set with the
                // player in LocalPlayers.
                if ((game.IsLocal && game.AiPlayers.Contains(playerId)) || (AIHolderBase<IAIObject<garvoVo.Logic.ABV.AI.IabvAI>, garvoVo.Logic.ABV.AI.IabvAI>._.AlwaysAI && game.LocalPlayers.Contains(playerId)))
                {
                    // Slot 0 for PlayerOneID, slot 1 for any other id.
                    var index = playerId == game.Data.PlayerOneID ? 0 : 1;
                    var ai = AIHolderBase<IAIObject<garvoVo.Logic.ABV.AI.IabvAI>, garvoVo.Logic.ABV.AI.IabvAI>._.SelectedAI(index);
                    ai.AI.DoPlayerEarnChosenAnimal(game.Data, game.Data.Players[playerId], animalTypes, MessageManager._);
                }
                else
                {
                    // The pay-animal command calls the same screen method, so the on-screen step
                    // itself does not tell earning from paying.
                    MainGameScreenManager._.InteractionPlayerChooseAnimal(animalTypes, playerId);
                }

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

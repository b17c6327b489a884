/*
 * Offers a resource choice to a local player who is not AI-driven, using RessourceChoiceManager._
 * with stone, wood and iron. Every path resolves the promise right away, including for players who
 * get no picker.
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

    public class InteractionPlayerEarnChosenRessource : ICommand
    {
        Guid playerId;
        public InteractionPlayerEarnChosenRessource(Guid playerId)
        {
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
                }
                else if (game.LocalPlayers.Contains(playerId))
                {
                    // The options are fixed here as Stone, Wood and Iron, in that order, whatever
                    // the game state.
                    RessourceChoiceManager._.Init(game.Data.Players[playerId], new List<RessourceType>() { RessourceType.Stone, RessourceType.Wood, RessourceType.Iron });
                }

                def.Resolve();
            }
            catch (Exception e)
            {
                // Exceptions from the lookup or the picker setup reject instead of resolving.
                def.Reject(e);
            }

            return def.Promise();
        }
    }
}

/*
 * Lets a player place borders. An AI-driven player has DoPlaceBorders run on the game data, and
 * the command resolves once it returns. Any other player gets InteractionPlaceBorder with the
 * border count, the cost dictionary and the free borders, and the command resolves when that
 * screen promise completes.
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

    public class InteractionPlaceBorderCommand : ICommand
    {
        Guid playerId;
        /// <summary>
        /// borderstoplace, payDictionary and freeborders feed only the on-screen interaction; the
        /// AI receives just the game data and the player.
        /// </summary>
        int borderstoplace;
        Dictionary<RessourceType, int> payDictionary;
        int freeborders;

        public InteractionPlaceBorderCommand(int borderstoplace, Dictionary<RessourceType, int> payDictionary, Guid playerId, int freeborders)
        {
            this.payDictionary = payDictionary;
            this.playerId = playerId;
            this.borderstoplace = borderstoplace;
            this.freeborders = freeborders;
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
                    // PlayerOneID maps to AI slot 0, and every other id maps to slot 1.
                    var index = playerId == game.Data.PlayerOneID ? 0 : 1;
                    var ai = AIHolderBase<IAIObject<garvoVo.Logic.ABV.AI.IabvAI>, garvoVo.Logic.ABV.AI.IabvAI>._.SelectedAI(index);
                    ai.AI.DoPlaceBorders(game.Data, game.Data.Players[playerId], MessageManager._);
                    def.Resolve();
                }
                else
                {
                    // Arguments are passed in a different order than the constructor takes them:
                    // payDictionary, playerId, borderstoplace, freeborders.
                    MainGameScreenManager._.InteractionPlaceBorder(payDictionary, playerId, borderstoplace, freeborders).Done(() =>
                    {
                        def.Resolve();
                    });
                }
            }
            catch (Exception e)
            {
                // Only synchronous failures land here; the Done callback runs after Execute has
                // returned.
                def.Reject(e);
            }

            return def.Promise();
        }
    }
}

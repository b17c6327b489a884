/*
 * Lets a player place feeding troughs. An AI-driven player has DoPlaceFutterTrog run on the game
 * data, and the command resolves right away. Any other player gets the screen interaction with the
 * trough count, the cost dictionary and the free amount, and the command resolves only when that
 * interaction's promise completes.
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

    public class InteractionPlaceFutterTrogCommand : ICommand
    {
        Guid playerId;
        /// <summary>
        /// futtertrogtoplace, payDictionary and freeAmount are used only by the on-screen branch.
        /// </summary>
        int futtertrogtoplace;
        Dictionary<RessourceType, int> payDictionary;
        int freeAmount;

        /// <summary>
        /// Constructor order is count, costs, player, free amount; the screen call below takes
        /// player, costs, count, free amount, so keep the two mappings in step when changing
        /// either.
        /// </summary>
        public InteractionPlaceFutterTrogCommand(int futtertrogtoplace,Dictionary<RessourceType, int> payDictionary, Guid playerId, int freeAmount)
        {
            this.freeAmount = freeAmount;
            this.payDictionary = payDictionary;
            this.playerId = playerId;
            this.futtertrogtoplace = futtertrogtoplace;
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
                    // PlayerOneID gives AI slot 0, and any other id gives slot 1.
                    var index = playerId == game.Data.PlayerOneID ? 0 : 1;
                    var ai = AIHolderBase<IAIObject<garvoVo.Logic.ABV.AI.IabvAI>, garvoVo.Logic.ABV.AI.IabvAI>._.SelectedAI(index);
                    ai.AI.DoPlaceFutterTrog(GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data, GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data.Players[playerId], MessageManager._);
                    def.Resolve();
                }
                else
                {
                    // Resolution waits for this promise, so a caller chaining on the command
                    // continues only after the troughs are placed on screen.
                    MainGameScreenManager._.InteractionPlaceFuttertrog(playerId, payDictionary, futtertrogtoplace, freeAmount).Done(() =>
                    {
                        def.Resolve();
                    });
                }
            }
            catch (Exception e)
            {
                def.Reject(e);
            }

            return def.Promise();
        }
    }
}

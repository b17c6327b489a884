/*
 * Lets a player earn a farm field. An AI-driven player has the selected AI act on the game data,
 * and the command resolves at once. Any other player gets the screen interaction, and the command
 * resolves only when that interaction's promise completes.
 */
namespace Assets.Scripts.Commands
{
    using System;
    using AIBehaveRuntime;
    using garvoVo.Logic.ABV;
    using garvoVo.Logic.ABV.Controllers;
    using garvoVo.Logic.ABV.Model;
    using GameScreen;
    using Promises;

    public class InteractionEarnFarmFieldsCommand : ICommand
    {
        Guid playerId;
        public InteractionEarnFarmFieldsCommand(Guid playerId)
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
                    // For example, playerId equal to PlayerOneID gives index 0, and anything else
                    // gives 1.
                    var index = playerId == game.Data.PlayerOneID ? 0 : 1;
                    var ai = AIHolderBase<IAIObject<garvoVo.Logic.ABV.AI.IabvAI>, garvoVo.Logic.ABV.AI.IabvAI>._.SelectedAI(index);
                    ai.AI.DoEarnFarmField(GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data, GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data.Players[playerId], MessageManager._);
                    def.Resolve();
                }
                else
                {
                    // Resolution waits for the screen flow, so commands chained after this one
                    // start only once the player has finished.
                    MainGameScreenManager._.InteractionEarnFarmField(playerId).Done(() =>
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

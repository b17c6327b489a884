/*
 * Asks a player to pay an amount of wood or stone. An AI-driven player has the selected AI pay
 * from the game data, and anyone else gets the screen interaction for the active action field. The
 * promise resolves straight after either call and does not wait for the payment to happen.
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

    public class InteractionPayWoodStoneCommand : ICommand
    {
        Guid playerId;
        /// <summary>
        /// Only the on-screen interaction uses this; the AI branch ignores it.
        /// </summary>
        ActionFieldType activeActionField;
        /// <summary>
        /// Forwarded unchanged to both DoPayRessource and InteractionPayWoodOrStone.
        /// </summary>
        int amount;
        public InteractionPayWoodStoneCommand(int amount, Guid playerId, ActionFieldType activeActionField)
        {
            this.activeActionField = activeActionField;
            this.playerId = playerId;
            this.amount = amount;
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
                    ai.AI.DoPayRessource(GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data, GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data.Players[playerId], amount, MessageManager._);
                }
                else
                {
                    MainGameScreenManager._.InteractionPayWoodOrStone(activeActionField, playerId, amount);
                }

                def.Resolve();
            }
            catch (Exception e)
            {
                // Failures during lookup or either call reject the promise.
                def.Reject(e);
            }

            return def.Promise();
        }
    }
}

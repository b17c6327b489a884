/*
 * Settles an optional action for a player. An AI-driven player lets the selected AI decide. A
 * local human gets a yes/no panel showing the localized text for locaCode, but only when the
 * screen is not reloading, and the panel's callbacks send RequestCompleteActionOptional with true
 * or false. The command resolves without waiting for the answer, so the choice reaches the game
 * only through that message. A player that is neither AI-driven nor local gets no prompt, and
 * neither does anyone during a reload.
 */
namespace Assets.Scripts.Commands
{
    using System;
    using AIBehaveRuntime;
    using garvoVo.Logic.ABV;
    using garvoVo.Logic.ABV.Controllers;
    using garvoVo.Logic.ABV.Model;
    using GameScreen;
    using I2.Loc;
    using Promises;

    public class InteractionOptionalCommand : ICommand
    {
        Guid playerId;
        /// <summary>
        /// Localization key; ScriptLocalization.Get turns it into the panel text.
        /// </summary>
        string locaCode;
        public InteractionOptionalCommand(string locaCode, Guid playerId)
        {
            this.locaCode = locaCode;
            this.playerId = playerId;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>._.GetCurrentGameData();
                // AI-driven: local game with the player in AiPlayers, or AlwaysAI set with the
                // player in LocalPlayers.
                if ((game.IsLocal && game.AiPlayers.Contains(playerId)) || (AIHolderBase<IAIObject<garvoVo.Logic.ABV.AI.IabvAI>, garvoVo.Logic.ABV.AI.IabvAI>._.AlwaysAI && game.LocalPlayers.Contains(playerId)))
                {
                    // Slot 0 for PlayerOneID, slot 1 for any other id.
                    var index = playerId == game.Data.PlayerOneID ? 0 : 1;
                    var ai = AIHolderBase<IAIObject<garvoVo.Logic.ABV.AI.IabvAI>, garvoVo.Logic.ABV.AI.IabvAI>._.SelectedAI(index);
                    ai.AI.DoOptional(game.Data, game.Data.Players[playerId], MessageManager._);
                    def.Resolve();
                }
                else if (game.LocalPlayers.Contains(playerId) && !MainGameScreenManager._.Reloading)
                {
                    // The first callback reports true and the second reports false; both identify
                    // the player by playerId.
                    YesNoActionPanelManager._.Init(ScriptLocalization.Get(locaCode),
                        () =>
                        {
                            MessageManager._.RequestCompleteActionOptional(playerId, true);
                        },
                        () =>
                        {
                            MessageManager._.RequestCompleteActionOptional(playerId, false);

                        }, "Cancel", "OK", false);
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

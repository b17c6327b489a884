/*
 * Starts a player's worker-placement phase on screen. It hides the end-turn control, refreshes the
 * HUD, and turns on row raycasts and border checks for both play areas. It then loads the current
 * player's profile image and plays the turn animation with it. After the animation, if actualplace
 * is set and the player is AI-driven, the selected AI places a worker directly. Otherwise
 * MainGameScreenManager._.DisplayWorkerPhase runs, and its completion resolves the command. So the
 * returned promise resolves only after the image load and the animation have finished, not when
 * Execute returns.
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
    using UnityEngine;

    public class DisplayWorkPhaseCommand : ICommand
    {
        private Guid CurrentPlayer;
        /// <summary>
        /// When false, the AI shortcut is skipped and the on-screen worker phase is shown even for
        /// an AI-driven player.
        /// </summary>
        bool actualplace;
        public DisplayWorkPhaseCommand(Guid currentPlayer, bool actualplace)
        {
            this.CurrentPlayer = currentPlayer;
            this.actualplace = actualplace;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {

                MainGameScreenManager._.HideEndTurn();
                MainGameScreenManager._.UpdateHUDInfos(true);

                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
                // Both play areas are prepared, not only the current player's, and each border
                // check gets its own player's data from game.Data.Players.
                MainGameScreenManager._.GuidToPlayAreas[game.Data.PlayerOneID].ActivateRowRaycasts();
                MainGameScreenManager._.GuidToPlayAreas[game.Data.PlayerOneID].CheckBorderVisibility(game.Data.Players[game.Data.PlayerOneID]);
                MainGameScreenManager._.GuidToPlayAreas[game.Data.PlayerTwoID].ActivateRowRaycasts();
                MainGameScreenManager._.GuidToPlayAreas[game.Data.PlayerTwoID].CheckBorderVisibility(game.Data.Players[game.Data.PlayerTwoID]);

                ProfileManagerBase.GetProfileImage(game.Data.Players[CurrentPlayer].ImageUrl).Done(
                    texture => {
                        GameOverlaysManager.Instance.DoTurnAnimation(game.Data.Players[CurrentPlayer].Name, texture).Done(() =>
                        {

                            if (actualplace) { 

                                // A player counts as AI-driven in a local game when listed in
                                // AiPlayers, or in any game when AlwaysAI is set and the player is
                                // in LocalPlayers.
                                if ((game.IsLocal && game.AiPlayers.Contains(CurrentPlayer)) || (AIHolderBase<IAIObject<garvoVo.Logic.ABV.AI.IabvAI>, garvoVo.Logic.ABV.AI.IabvAI>._.AlwaysAI && game.LocalPlayers.Contains(CurrentPlayer)))
                                {
                                    // PlayerOneID picks AI slot 0, and any other id picks slot 1,
                                    // so PlayerTwoID gives 1.
                                    var index = CurrentPlayer == game.Data.PlayerOneID ? 0 : 1;
                                    var ai = AIHolderBase<IAIObject<garvoVo.Logic.ABV.AI.IabvAI>, garvoVo.Logic.ABV.AI.IabvAI>._.SelectedAI(index);
                                    ai.AI.DoPlaceWorker(game.Data, game.Data.Players[CurrentPlayer], MessageManager._);
                                    def.Resolve();
                                    // Returning here skips DisplayWorkerPhase, so an AI turn
                                    // resolves as soon as DoPlaceWorker returns.
                                    return;
                                }
                            }

                            MainGameScreenManager._.DisplayWorkerPhase(CurrentPlayer).Done(() =>
                            {
                                def.Resolve();
                            });
                        });
                    });
            }
            catch (Exception e)
            {
                // Only exceptions thrown before Execute returns reach this catch; code inside the
                // Done callbacks runs later, outside the try.
                def.Reject(e);
            }

            return def.Promise();
        }
    }
}

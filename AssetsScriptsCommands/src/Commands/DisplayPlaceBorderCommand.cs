/*
 * Logs the border ids a player placed. It then passes that player's model to the player's play
 * area through CheckBorderVisibility, and finally refreshes the HUD.
 */
using System;
using System.Collections.Generic;
using Promises;
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.GameScreen;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows the borders a player placed and refreshes that player's farm.
    /// </summary>
    public class DisplayPlaceBorderCommand : ICommand
    {
        private Guid playerId;
        /// <summary>
        /// Border ids are only joined into the log; CheckBorderVisibility receives the player
        /// model, not this list.
        /// </summary>
        private List<int> selectedBorders;

        public DisplayPlaceBorderCommand(Guid playerId, List<int> selectedBorders)
        {
            this.playerId = playerId;
            this.selectedBorders = selectedBorders;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                Debug.Log(game.Players[playerId].Name + " places borders " + string.Join(", ", selectedBorders));
                // GuidToPlayAreas is indexed by player id, so a player with no play area throws
                // here and the promise is rejected before the HUD update runs.
                MainGameScreenManager._.GuidToPlayAreas[playerId].CheckBorderVisibility(game.Players[playerId]);
                MainGameScreenManager._.UpdateHUDInfos(true);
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

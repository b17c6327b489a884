/*
 * Logs that a player has ended the turn and refreshes the HUD. The player's name comes from the
 * current game, so an id that is not in game.Players throws and the promise is rejected instead of
 * resolved.
 */
using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.GameScreen;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows that a player has ended the breeding turn and waits for the other.
    /// </summary>
    public class DisplayEndTurnReadyCommand : ICommand
    {
        /// <summary>
        /// Id of the player who ended the turn, used only as a key into game.Players.
        /// </summary>
        private Guid playerid;

        public DisplayEndTurnReadyCommand(Guid playerid)
        {
            this.playerid = playerid;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                Debug.Log(game.Players[playerid].Name + " ends the turn");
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

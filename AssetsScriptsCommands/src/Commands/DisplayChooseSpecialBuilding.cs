/*
 * Logs which special building a player chose, by the player's name, then resolves at once. Game
 * state and the screen are untouched.
 */
using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows the special building a player chose.
    /// </summary>
    public class DisplayChooseSpecialBuilding : ICommand
    {
        private BuildingType selectedbuilding;
        private Guid playerId;

        public DisplayChooseSpecialBuilding(BuildingType selectedbuilding, Guid playerId)
        {
            this.selectedbuilding = selectedbuilding;
            this.playerId = playerId;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                // BuildingType is printed by its enum name through string concatenation.
                Debug.Log(game.Players[playerId].Name + " chooses " + selectedbuilding);
                def.Resolve();
            }
            catch (Exception e)
            {
                // Only a failure in the lookup or the log reaches here, and it rejects the command
                // rather than throwing.
                def.Reject(e);
            }
            return def.Promise();
        }
    }
}

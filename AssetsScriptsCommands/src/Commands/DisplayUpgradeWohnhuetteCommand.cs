/*
 * Logs the building a player's Wohnhuette was upgraded to and the farm field it stands on, then
 * refreshes the HUD. Only the player's name is read from the game.
 */
using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.GameScreen;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows the building that replaced a player's Wohnhuette.
    /// </summary>
    public class DisplayUpgradeWohnhuetteCommand : ICommand
    {
        /// <summary>
        /// The new building type, not the Wohnhuette itself.
        /// </summary>
        private BuildingType buildingType;
        private Guid playerId;
        private int selectedFarmField;

        public DisplayUpgradeWohnhuetteCommand(BuildingType buildingType, Guid playerId, int selectedFarmField)
        {
            this.buildingType = buildingType;
            this.playerId = playerId;
            this.selectedFarmField = selectedFarmField;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                // Field 2 prints "<name> upgrades the Wohnhuette to <type> on field 2". An unknown
                // player id throws and rejects the promise.
                Debug.Log(game.Players[playerId].Name + " upgrades the Wohnhuette to " + buildingType + " on field " + selectedFarmField);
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

/*
 * Logs the building type and the farm field a player built on, then refreshes the HUD. The game is
 * read only to get the player's name.
 */
using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.GameScreen;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows a building a player placed on the farm.
    /// </summary>
    public class DisplayPlaceBuildingCommand : ICommand
    {
        private BuildingType buildingType;
        private Guid playerId;
        /// <summary>
        /// Farm field id, printed as given.
        /// </summary>
        private int selectedFarmField;

        public DisplayPlaceBuildingCommand(BuildingType buildingType, Guid playerId, int selectedFarmField)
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
                // Field 4 gives "<name> builds <type> on field 4", with the type printed by its
                // enum name. An unknown player id throws and rejects the promise.
                Debug.Log(game.Players[playerId].Name + " builds " + buildingType + " on field " + selectedFarmField);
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

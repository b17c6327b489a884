/*
 * Logs the building type and the farm fields a player built or upgraded stalls on, then refreshes
 * the HUD. Game data is read only to find the player's name.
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
    /// Shows the stalls a player built or upgraded.
    /// </summary>
    public class DisplayUpgradeStallCommand : ICommand
    {
        private BuildingType buildingType;
        private Guid playerId;
        /// <summary>
        /// All listed fields share the one building type; ids are printed in list order.
        /// </summary>
        private List<int> selectedFarmFields;

        public DisplayUpgradeStallCommand(BuildingType buildingType, Guid playerId, List<int> selectedFarmFields)
        {
            this.buildingType = buildingType;
            this.playerId = playerId;
            this.selectedFarmFields = selectedFarmFields;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                // Fields 1 and 5 print "builds <type> on fields 1, 5". An empty list leaves
                // nothing after "on fields ".
                Debug.Log(game.Players[playerId].Name + " builds " + buildingType + " on fields " + string.Join(", ", selectedFarmFields));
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

/*
 * Logs the farm fields on which a player placed troughs, then refreshes the HUD. The field list is
 * only read.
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
    /// Shows the troughs a player placed.
    /// </summary>
    public class DisplayPlaceFutterTrogCommand : ICommand
    {
        private Guid playerId;
        /// <summary>
        /// Field ids are printed in list order. Duplicates are printed as they are; an empty list
        /// leaves nothing after "on fields ".
        /// </summary>
        private List<int> selectedFarmFields;

        public DisplayPlaceFutterTrogCommand(Guid playerId, List<int> selectedFarmFields)
        {
            this.playerId = playerId;
            this.selectedFarmFields = selectedFarmFields;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                // string.Join throws on a null list, and the catch turns that into a rejected
                // promise.
                Debug.Log(game.Players[playerId].Name + " places troughs on fields " + string.Join(", ", selectedFarmFields));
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

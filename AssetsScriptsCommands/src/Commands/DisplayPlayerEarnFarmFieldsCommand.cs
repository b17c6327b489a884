/*
 * Adds a farm field row to a player's board view and then refreshes the DorfManager display from
 * the current game data. The field is looked up in the model by player id and field id, so the
 * model must already contain that field before Execute runs.
 */
using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.GameScreen;
using UnityEngine;
using garvoVo.Logic.ABV.Controllers;

namespace Assets.Scripts.Commands
{
    public class DisplayPlayerEarnFarmFieldsCommand : ICommand
    {
        private Guid playerId;
        private BorderDirection selectedDirection;
        public int newTopFieldId;

        public DisplayPlayerEarnFarmFieldsCommand(Guid playerId, BorderDirection selectedDirection, int newTopFieldId)
        {
            this.playerId = playerId;
            this.selectedDirection = selectedDirection;
            this.newTopFieldId = newTopFieldId;
        }

        /// <summary>
        /// An exception from the lookup or the view calls, such as a player id or field id missing
        /// from its dictionary, rejects the promise instead of propagating. Otherwise the promise
        /// resolves before Execute returns.
        /// </summary>
        public Promise<Exception> Execute()
        {
            var deferred = new Deferred<Exception>();
            try
            {
                MainGameScreenManager.Instance.AddFieldRow(playerId, zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data.Players[playerId].Farm.FarmFields[newTopFieldId], selectedDirection);
                zfMonoBehaviourSingleton<DorfManager>._.UpdateInfo(zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data);
                deferred.Resolve();
            }
            catch (Exception ex)
            {
                deferred.Reject(ex);
            }
            return deferred.Promise();
        }
    }
}

/*
 * Logs, for one player, each farm field whose animal capacities changed and the amount per animal
 * type. The data comes from a dictionary keyed by field id, and nothing is modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Promises;
using garvoVo.Logic.ABV.Model;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows the farm fields whose animal capacities a building raised.
    /// </summary>
    public class DisplayAddAnimalCapacitiesToFreeNeighboursCommand : ICommand
    {
        private Guid playerId;
        /// <summary>
        /// The outer key is a field id, and the inner map holds an amount for each animal type on
        /// that field.
        /// </summary>
        private Dictionary<int, Dictionary<AnimalType, int>> changedfieldsdict;

        public DisplayAddAnimalCapacitiesToFreeNeighboursCommand(Guid playerId, Dictionary<int, Dictionary<AnimalType, int>> changedfieldsdict)
        {
            this.playerId = playerId;
            this.changedfieldsdict = changedfieldsdict;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                // Zero amounts are dropped within a field, but a field whose amounts are all zero
                // is still listed with nothing after it. For example, {4:{T:0}, 7:{T:2}} logs "4:
                // ; 7: 2 T".
                Debug.Log(game.Players[playerId].Name + " gains room on fields " + string.Join("; ", changedfieldsdict.Select(f => f.Key + ": " + string.Join(", ", f.Value.Where(kv => kv.Value != 0).Select(kv => kv.Value + " " + kv.Key)))));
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

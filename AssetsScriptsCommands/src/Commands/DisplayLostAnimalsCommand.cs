/*
 * Logs the animals a player lost as one comma-separated line and refreshes the HUD. The game data
 * is only read, never changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Promises;
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.GameScreen;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows the animals a player lost for want of room.
    /// </summary>
    public class DisplayLostAnimalsCommand : ICommand
    {
        /// <summary>
        /// Count per animal type; zero entries may be present and are left out of the log line.
        /// </summary>
        private Dictionary<AnimalType, int> lostAnimals;
        private Guid playerId;

        public DisplayLostAnimalsCommand(Dictionary<AnimalType, int> lostAnimals, Guid playerId)
        {
            this.lostAnimals = lostAnimals;
            this.playerId = playerId;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                // Only non-zero counts are printed, each as "count type". For counts 3 and 0 the
                // line ends in "loses 3 <type>". If every count is zero, nothing follows "loses ".
                Debug.Log(game.Players[playerId].Name + " loses " + string.Join(", ", lostAnimals.Where(kv => kv.Value != 0).Select(kv => kv.Value + " " + kv.Key)));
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

/*
 * Logs the animals a player earns as one line of "count type" pairs, then refreshes the HUD. The
 * dictionary and the game are only read.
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
    /// Shows the animals a player earns.
    /// </summary>
    public class DisplayPlayerEarnAnimalsCommand : ICommand
    {
        /// <summary>
        /// Count per animal type; zero counts may be present but are not printed.
        /// </summary>
        private Dictionary<AnimalType, int> earnedAnimals;
        private Guid playerId;

        public DisplayPlayerEarnAnimalsCommand(Dictionary<AnimalType, int> earnedAnimals, Guid playerId)
        {
            this.earnedAnimals = earnedAnimals;
            this.playerId = playerId;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                // Counts 2 and 0 print only "earns 2 <type>". A null dictionary or an unknown
                // player id throws and the promise is rejected.
                Debug.Log(game.Players[playerId].Name + " earns " + string.Join(", ", earnedAnimals.Where(kv => kv.Value != 0).Select(kv => kv.Value + " " + kv.Key)));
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

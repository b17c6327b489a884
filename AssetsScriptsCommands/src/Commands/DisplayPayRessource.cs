/*
 * Logs the resources a player pays for an action field, then refreshes the HUD. It follows the
 * animal payment command but uses RessourceType keys. The dictionary is only read, and game state
 * is left as it is.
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
    /// Shows the resources a player pays for an action field.
    /// </summary>
    public class DisplayPayRessource : ICommand
    {
        /// <summary>
        /// Amount per resource type; only non-zero entries appear in the log.
        /// </summary>
        private Dictionary<RessourceType, int> payDictionary;
        private Guid fromPlayer;
        private ActionFieldType toField;

        public DisplayPayRessource(Dictionary<RessourceType, int> payDictionary, Guid fromPlayer, ActionFieldType toField)
        {
            this.payDictionary = payDictionary;
            this.fromPlayer = fromPlayer;
            this.toField = toField;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                // Each kept entry prints as "amount type", joined by ", ". Amounts 2 and 1 for two
                // types give "pays 2 <type>, 1 <type> on <field>". A null dictionary throws and
                // rejects the promise.
                Debug.Log(game.Players[fromPlayer].Name + " pays " + string.Join(", ", payDictionary.Where(kv => kv.Value != 0).Select(kv => kv.Value + " " + kv.Key)) + " on " + toField);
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

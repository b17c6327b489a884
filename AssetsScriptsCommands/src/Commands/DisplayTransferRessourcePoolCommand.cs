/*
 * Logs what a player takes from an action field's pool, resources and animals in one line. It then
 * refreshes the HUD and the village view from the current game. The pool is only read; a null pool
 * or an unknown player id rejects the promise.
 */
using System;
using System.Linq;
using Promises;
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.GameScreen;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows the goods a player takes from an action field's pool.
    /// </summary>
    public class DisplayTransferRessourcePoolCommand : ICommand
    {
        /// <summary>
        /// Holds resources and animals in two separate maps, and both are printed.
        /// </summary>
        private RessourcePool transferedRessources;
        private ActionFieldType fromField;
        private Guid toPlayer;

        public DisplayTransferRessourcePoolCommand(RessourcePool transferedRessources, ActionFieldType fromField, Guid toPlayer)
        {
            this.transferedRessources = transferedRessources;
            this.fromField = fromField;
            this.toPlayer = toPlayer;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                // Resources come first, then animals, each as "count type", with zero counts
                // dropped. Two of one resource and one animal give "takes 2 <resource>, 1 <animal>
                // from <field>".
                var goods = transferedRessources.Ressources.Where(kv => kv.Value != 0).Select(kv => kv.Value + " " + kv.Key)
                    .Concat(transferedRessources.Animals.Where(kv => kv.Value != 0).Select(kv => kv.Value + " " + kv.Key));
                Debug.Log(game.Players[toPlayer].Name + " takes " + string.Join(", ", goods) + " from " + fromField);
                MainGameScreenManager._.UpdateHUDInfos(true);
                zfMonoBehaviourSingleton<DorfManager>._.UpdateInfo(game);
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

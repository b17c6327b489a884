/*
 * Logs the round number given at construction, then refreshes the HUD and the village view from
 * the current game data. Any exception from these calls rejects the promise.
 */
using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.GameScreen;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows the start of a round, after the action fields were refilled. roundIndex is 1-based.
    /// </summary>
    public class DisplayFillPhaseCommand : ICommand
    {
        /// <summary>
        /// Written to the log as given; no conversion or range check is done here.
        /// </summary>
        private int roundIndex;

        public DisplayFillPhaseCommand(int roundIndex)
        {
            this.roundIndex = roundIndex;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                Debug.Log("Round " + roundIndex);
                MainGameScreenManager._.UpdateHUDInfos(true);
                // Gets the same game object that was read above, so the view is updated from the
                // holder's current data.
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

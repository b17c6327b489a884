/*
 * Logs which player becomes start player, looking the name up in the current game. It only writes
 * the log and touches neither the HUD nor the game state.
 */
using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows that a player becomes the start player of the next round.
    /// </summary>
    public class DisplayGainStartPlayerCommand : ICommand
    {
        private Guid newStartPlayer;

        public DisplayGainStartPlayerCommand(Guid newStartPlayer)
        {
            this.newStartPlayer = newStartPlayer;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                // The indexer throws if newStartPlayer is not in game.Players, and that exception
                // becomes a rejected promise.
                Debug.Log(game.Players[newStartPlayer].Name + " becomes start player");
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

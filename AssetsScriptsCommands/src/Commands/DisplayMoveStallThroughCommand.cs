/*
 * Logs a stall or trough move with its source and target field ids. Unlike the command that
 * completes the move, it does not call the game logic and does not refresh the HUD.
 */
using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows a stall or trough that a player moved on the farm.
    /// </summary>
    public class DisplayMoveStallThroughCommand : ICommand
    {
        private Guid playerId;
        private int fromId;
        private int toId;
        /// <summary>
        /// Picks the word in the log: true prints "trough", false prints "stall".
        /// </summary>
        private bool isThrough;

        public DisplayMoveStallThroughCommand(Guid playerId, int fromId, int toId, bool isThrough)
        {
            this.playerId = playerId;
            this.fromId = fromId;
            this.toId = toId;
            this.isThrough = isThrough;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                // Field ids are printed as given: fromId 3 and toId 7 give "from field 3 to field
                // 7". An unknown player id throws and rejects the promise.
                Debug.Log(game.Players[playerId].Name + " moves a " + (isThrough ? "trough" : "stall") + " from field " + fromId + " to field " + toId);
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

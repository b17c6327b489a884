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
        private bool answer;

        public DisplayMoveStallThroughCommand(Guid playerId, int fromId, int toId, bool answer)
        {
            this.playerId = playerId;
            this.fromId = fromId;
            this.toId = toId;
            this.answer = answer;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                Debug.Log(game.Players[playerId].Name + " moves a " + (answer ? "trough" : "stall") + " from field " + fromId + " to field " + toId);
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

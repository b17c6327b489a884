using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Controllers;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Answers the pending move of a stall or trough through the game logic.
    /// </summary>
    public class DisplayCompleteMoveStallThroughCommand : ICommand
    {
        private Guid playerId;
        private int fromId;
        private int toId;
        private bool isThrough;

        public DisplayCompleteMoveStallThroughCommand(Guid playerId, int fromId, int toId, bool isThrough)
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
                // A move the rules refuse throws; the rejection is logged and the queue goes on.
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                GameLogicController.CompleteActionMoveStallTrough(game, playerId, fromId, toId, isThrough, MessageManager._);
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

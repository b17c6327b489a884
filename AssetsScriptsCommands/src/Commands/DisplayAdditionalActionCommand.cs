using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Controllers;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Runs one of the player's additional actions through the game logic.
    /// </summary>
    public class DisplayAdditionalActionCommand : ICommand
    {
        private Guid playerId;
        private string actionType;

        public DisplayAdditionalActionCommand(Guid playerId, string actionType)
        {
            this.playerId = playerId;
            this.actionType = actionType;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                // A move the rules refuse throws; the rejection is logged and the queue goes on.
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                GameLogicController.AdditionalAction(game, playerId, actionType, MessageManager._);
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

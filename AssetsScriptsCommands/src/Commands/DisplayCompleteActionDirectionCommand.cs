using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Controllers;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Answers the pending action with the chosen side of the farm through the game logic.
    /// </summary>
    public class DisplayCompleteActionDirectionCommand : ICommand
    {
        private Guid playerId;
        private BorderDirection borderDirection;

        public DisplayCompleteActionDirectionCommand(Guid playerId, BorderDirection borderDirection)
        {
            this.playerId = playerId;
            this.borderDirection = borderDirection;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                // A move the rules refuse throws; the rejection is logged and the queue goes on.
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                GameLogicController.CompleteActionChooseDirection(game, playerId, borderDirection, MessageManager._);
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

using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Controllers;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Answers the pending optional action with yes or no through the game logic.
    /// </summary>
    public class DisplayCompleteActionOptionalCommand : ICommand
    {
        private Guid playerId;
        private bool answer;

        public DisplayCompleteActionOptionalCommand(Guid playerId, bool answer)
        {
            this.playerId = playerId;
            this.answer = answer;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                // A move the rules refuse throws; the rejection is logged and the queue goes on.
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                GameLogicController.CompleteActionOptional(game, playerId, answer, MessageManager._);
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

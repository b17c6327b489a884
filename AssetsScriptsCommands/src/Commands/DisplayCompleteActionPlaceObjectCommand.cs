using System;
using System.Collections.Generic;
using Promises;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Controllers;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Answers the pending action with the chosen fields or borders through the game logic.
    /// </summary>
    public class DisplayCompleteActionPlaceObjectCommand : ICommand
    {
        private Guid playerId;
        private List<int> targetObjectIds;

        public DisplayCompleteActionPlaceObjectCommand(Guid playerId, List<int> targetObjectIds)
        {
            this.playerId = playerId;
            this.targetObjectIds = targetObjectIds;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                // A move the rules refuse throws; the rejection is logged and the queue goes on.
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                GameLogicController.CompleteActionPlaceObjects(game, playerId, targetObjectIds, MessageManager._);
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

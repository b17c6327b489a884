using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Controllers;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Places the player's worker on the action field through the game logic.
    /// </summary>
    public class DisplayPlaceWorkerCommand : ICommand
    {
        private Guid playerId;
        private ActionFieldType targetField;

        public DisplayPlaceWorkerCommand(Guid playerId, ActionFieldType targetField)
        {
            this.playerId = playerId;
            this.targetField = targetField;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                // A move the rules refuse throws; the rejection is logged and the queue goes on.
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                GameLogicController.PlaceWorker(game, targetField, playerId, MessageManager._);
                Debug.Log(game.Players[playerId].Name + " places a worker on " + targetField);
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

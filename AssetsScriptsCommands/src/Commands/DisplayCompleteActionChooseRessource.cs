using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Controllers;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Answers the pending action with the chosen resource through the game logic.
    /// </summary>
    public class DisplayCompleteActionChooseRessource : ICommand
    {
        private Guid playerId;
        private RessourceType ressourceType;

        public DisplayCompleteActionChooseRessource(Guid playerId, RessourceType ressourceType)
        {
            this.playerId = playerId;
            this.ressourceType = ressourceType;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                // A move the rules refuse throws; the rejection is logged and the queue goes on.
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                GameLogicController.CompleteActionChooseRessource(game, playerId, ressourceType, MessageManager._);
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

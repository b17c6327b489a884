using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Controllers;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Answers the pending action with the chosen building through the game logic.
    /// </summary>
    public class DisplayCompleteActionChooseBuildingCommand : ICommand
    {
        private Guid playerId;
        private BuildingType buildingType;

        public DisplayCompleteActionChooseBuildingCommand(Guid playerId, BuildingType buildingType)
        {
            this.playerId = playerId;
            this.buildingType = buildingType;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                // A move the rules refuse throws; the rejection is logged and the queue goes on.
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                GameLogicController.CompleteActionChooseBuilding(game, playerId, buildingType, MessageManager._);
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

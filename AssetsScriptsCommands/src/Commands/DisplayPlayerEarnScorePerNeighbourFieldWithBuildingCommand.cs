/*
 * Command for the score a player earns per neighbouring field with a building, built from the
 * player id and the earned amount. Execute resolves its promise at once, so the next chained
 * command starts right away.
 */
using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Controllers;
using garvoVo.BaseLogic.Controllers;
using Assets.Scripts.GameScreen;

namespace Assets.Scripts.Commands
{
    public class DisplayPlayerEarnScorePerNeighbourFieldWithBuildingCommand : ICommand
    {
        private Guid playerId;
        private float earnedscore;
        
        public DisplayPlayerEarnScorePerNeighbourFieldWithBuildingCommand(Guid playerId, float earnedscore)
        {
            this.playerId = playerId;
            this.earnedscore = earnedscore;
        }

        public Promise<Exception> Execute()
        {
            Deferred<Exception> deferred = new Deferred<Exception>();
            try
            {
                deferred.Resolve();
            }
            catch (Exception ex)
            {
                deferred.Reject(ex);
            }
            return deferred.Promise();
        }
    }
}

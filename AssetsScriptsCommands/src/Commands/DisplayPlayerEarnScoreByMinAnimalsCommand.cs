/*
 * Command for a player's extra score from the minimum-animal rule, built from the player id and
 * that extra score. Execute resolves its promise at once with no display step, so a command
 * chained after it proceeds immediately.
 */
using System;
using garvoVo.BaseLogic.Controllers;
using Promises;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Controllers;
using Assets.Scripts.GameScreen;

namespace Assets.Scripts.Commands
{
    public class DisplayPlayerEarnScoreByMinAnimalsCommand : ICommand
    {
        private Guid playerId;
        private float extrascore;

        public DisplayPlayerEarnScoreByMinAnimalsCommand(Guid playerId, float extrascore)
        {
            this.playerId = playerId;
            this.extrascore = extrascore;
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

/*
 * Command for the score a player earns per resource, built from the player id and the per-resource
 * score. Execute resolves its promise immediately and shows nothing, so chained commands continue
 * without delay.
 */
using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.GameScreen;
using garvoVo.Logic.ABV.Controllers;

namespace Assets.Scripts.Commands
{
    public class DisplayPlayerEarnScorePerRessourceCommand : ICommand
    {
        private Guid playerId;
        private float scorePerRessource;

        public DisplayPlayerEarnScorePerRessourceCommand(Guid playerId, float scorePerRessource)
        {
            this.playerId = playerId;
            this.scorePerRessource = scorePerRessource;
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

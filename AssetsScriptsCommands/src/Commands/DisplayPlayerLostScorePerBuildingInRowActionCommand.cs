/*
 * Command for the score a player loses for buildings in a row, built from the player id, the
 * per-building malus, the total score malus and the affected building ids. Execute resolves its
 * promise immediately.
 */
using System;
using System.Collections.Generic;
using Promises;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Controllers;
using Assets.Scripts.GameScreen;

namespace Assets.Scripts.Commands
{
    public class DisplayPlayerLostScorePerBuildingInRowActionCommand : ICommand
    {
        private Guid playerId;
        private float malus;
        private float scoremalus;
        private List<int> affectedBuidlings;

        /// <summary>
        /// Both int malus arguments are stored in float fields, so a per-building malus of 5 is
        /// held as 5f. The building list is kept by reference, not copied.
        /// </summary>
        public DisplayPlayerLostScorePerBuildingInRowActionCommand(Guid id, int malusPerBuilding, int scoremalus, List<int> buildings)
        {
            playerId = id;
            malus = malusPerBuilding;
            this.scoremalus = scoremalus;
            affectedBuidlings = buildings;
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

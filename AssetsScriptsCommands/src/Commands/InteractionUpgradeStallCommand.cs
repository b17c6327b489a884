/*
 * Runs a player's stall upgrade as an asynchronous command. Execute reads the current game data
 * and picks a path. An AI-controlled seat has its selected AI do the upgrade directly on the game
 * data, and the promise resolves at once. A human seat hands the costs, building type and amount
 * to the game screen manager, and the promise resolves when that interaction reports done.
 */
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.ABV.Model;
using System.Collections.Generic;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.ABV.AI;
using garvoVo.Logic.ABV.Controllers;
using Assets.Scripts.GameScreen;
using System;
using Promises;

namespace Assets.Scripts.Commands
{
    public class InteractionUpgradeStallCommand : ICommand
    {
        private System.Guid playerId;
        /// <summary>
        /// Only the screen path reads this field and the two below it; the AI path works from the
        /// game data alone.
        /// </summary>
        private Dictionary<RessourceType, int> payDictionary;
        private BuildingType buildingType;
        private int buildingamount;
        public InteractionUpgradeStallCommand(
			BuildingType buildingType,
            Dictionary<RessourceType, int> payDictionary,
			System.Guid playerId,
			int buildingamount)
        {
            this.payDictionary = payDictionary;
            this.playerId = playerId;
			this.buildingType = buildingType;
			this.buildingamount = buildingamount;
        }

        public Promise<Exception> Execute()
        {
            var promise = new Deferred<Exception>();

            try
            {
                var data = MainGameHolder.Instance.GetCurrentGameData();
                // && binds tighter than ||, so this reads (local game and AI seat) or (AlwaysAI
                // and local seat); the second case does not check IsLocal.
                if (data.IsLocal && data.AiPlayers.Contains(playerId) || AIHolder.Instance.AlwaysAI && data.LocalPlayers.Contains(playerId))
                {
                    // Seat 0 only for PlayerOneID; any other id maps to seat 1, e.g. a second
                    // player's id selects SelectedAI(1).
                    var index = data.Data.PlayerOneID == playerId ? 0 : 1;
                    AIHolder.Instance.SelectedAI(index).AI.DoUpgradeStall(MainGameHolder.Instance.GetCurrentGameData().Data, MainGameHolder.Instance.GetCurrentGameData().Data.Players[playerId], MessageManager.Instance);
                    promise.Resolve();
                }
                else
                {
                    MainGameScreenManager.Instance.InteractionUpgradeStall(payDictionary,playerId,buildingType,buildingamount).Done(
                        () => {
                            promise.Resolve();
                    });
                }
            }
            catch(Exception e)
            {
                // Only exceptions thrown while starting a path reach here; they reject instead of
                // propagating to the caller.
                promise.Reject(e);
            }
            return promise.Promise();
        }
    }
}

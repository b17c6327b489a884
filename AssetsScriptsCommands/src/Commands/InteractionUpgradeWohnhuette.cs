/*
 * Runs a player's Wohnhuette upgrade as a command returning a promise. Execute sends AI-controlled
 * seats straight to the selected AI's DoUpgradeWohnhuette on the current game data and resolves
 * immediately. Other seats go through the game screen manager's interaction, and the promise
 * resolves once that interaction completes.
 */
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.ABV.AI;
using garvoVo.Logic.ABV.Controllers;
using Assets.Scripts.GameScreen;
using System;
using Promises;

namespace Assets.Scripts.Commands
{
    public class InteractionUpgradeWohnhuette : ICommand
    {
        private System.Guid playerId;
        /// <summary>
        /// Read only on the screen path; the AI upgrade call never receives it.
        /// </summary>
        private BuildingType buildingType;

        public InteractionUpgradeWohnhuette(BuildingType buildingType, System.Guid playerId)
        {
            this.buildingType = buildingType;
			this.playerId = playerId;
       }

        public Promise<Exception> Execute()
        {
            var promise = new Deferred<Exception>();

            try
            {
                var data = MainGameHolder.Instance.GetCurrentGameData();
                // The grouping is (local and AI seat) or (AlwaysAI and local seat), since && binds
                // before ||.
                if (data.IsLocal && data.AiPlayers.Contains(playerId) || AIHolder.Instance.AlwaysAI && data.LocalPlayers.Contains(playerId))
                {
                    // Maps PlayerOneID to AI slot 0 and every other id to slot 1.
                    var index = data.Data.PlayerOneID == playerId ? 0 : 1;
                    AIHolder.Instance.SelectedAI(index).AI.DoUpgradeWohnhuette(MainGameHolder.Instance.GetCurrentGameData().Data, MainGameHolder.Instance.GetCurrentGameData().Data.Players[playerId], MessageManager.Instance);
                    promise.Resolve();
                } else
				{
					MainGameScreenManager.Instance.InteractionUpgradeWohnhuette(playerId, buildingType).Done(
						() => {
							promise.Resolve();
					});
				}
            }
            catch(Exception e)
            {
                // A synchronous throw from either path rejects the promise rather than escaping
                // Execute.
                promise.Reject(e);
            }
            return promise.Promise();
        }
    }
}

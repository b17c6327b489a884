/*
 * Routes the choice of a special building either to the selected AI or to the on-screen picker,
 * depending on whether the player is AI-driven. The promise resolves right after either call
 * returns, so callers do not wait for the choice itself.
 */
namespace Assets.Scripts.Commands
{
    using System;
    using System.Collections.Generic;
    using AIBehaveRuntime;
    using garvoVo.Logic.ABV;
    using garvoVo.Logic.ABV.Controllers;
    using garvoVo.Logic.ABV.Model;
    using GameScreen;
    using Promises;

    public class InteractionChooseSpecialBuildingCommand : ICommand
    {
        Guid playerId;
        /// <summary>
        /// Only the on-screen picker receives this list; the AI branch decides from the game data
        /// and player alone.
        /// </summary>
        private List<BuildingType> availableBuildings;
        public InteractionChooseSpecialBuildingCommand(List<BuildingType> availableBuildings, Guid playerId)
        {
            this.availableBuildings = availableBuildings;
            this.playerId = playerId;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
                // AI-driven means a local game with the player in AiPlayers, or AlwaysAI set with
                // the player in LocalPlayers.
                if ((game.IsLocal && game.AiPlayers.Contains(playerId)) || (AIHolderBase<IAIObject<garvoVo.Logic.ABV.AI.IabvAI>, garvoVo.Logic.ABV.AI.IabvAI>._.AlwaysAI && game.LocalPlayers.Contains(playerId)))
                {
                    // PlayerOneID maps to AI slot 0, and every other id maps to slot 1.
                    var index = playerId == game.Data.PlayerOneID ? 0 : 1;
                    var ai = AIHolderBase<IAIObject<garvoVo.Logic.ABV.AI.IabvAI>, garvoVo.Logic.ABV.AI.IabvAI>._.SelectedAI(index);
                    // The game data is fetched again through GetCurrentGameData, which is the same
                    // source as the game variable above.
                    ai.AI.DoChooseSpecialBuilding(GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data, GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data.Players[playerId], MessageManager._);
                }
                else
                {
                    MainGameScreenManager._.InteractionChooseSpecialBuilding(playerId, availableBuildings);
                }

                def.Resolve();
            }
            catch (Exception e)
            {
                // An exception from the game lookup, the AI or the screen call rejects the promise
                // instead of resolving it.
                def.Reject(e);
            }

            return def.Promise();
        }
    }
}

/*
 * Lets a player place a building. An AI-driven player has the selected AI choose and place from
 * the game data, and the command resolves once that call returns. Any other player gets the screen
 * interaction for the given building type, and the command resolves when that interaction's
 * promise completes.
 */
namespace Assets.Scripts.Commands
{
    using System;
    using AIBehaveRuntime;
    using garvoVo.Logic.ABV;
    using garvoVo.Logic.ABV.Controllers;
    using garvoVo.Logic.ABV.Model;
    using GameScreen;
    using Promises;

    public class InteractionPlaceBuildingCommand : ICommand
    {
        Guid playerId;
        /// <summary>
        /// Only the on-screen interaction receives this; DoPlaceBuilding is not told which type to
        /// place.
        /// </summary>
        BuildingType buildingType;
        public InteractionPlaceBuildingCommand(BuildingType buildingType, Guid playerId)
        {
            this.playerId = playerId;
            this.buildingType = buildingType;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
                // AI-driven: local game with the player in AiPlayers, or AlwaysAI set with the
                // player in LocalPlayers.
                if ((game.IsLocal && game.AiPlayers.Contains(playerId)) || (AIHolderBase<IAIObject<garvoVo.Logic.ABV.AI.IabvAI>, garvoVo.Logic.ABV.AI.IabvAI>._.AlwaysAI && game.LocalPlayers.Contains(playerId)))
                {
                    // Slot 0 for PlayerOneID, slot 1 for any other id.
                    var index = playerId == game.Data.PlayerOneID ? 0 : 1;
                    var ai = AIHolderBase<IAIObject<garvoVo.Logic.ABV.AI.IabvAI>, garvoVo.Logic.ABV.AI.IabvAI>._.SelectedAI(index);
                    ai.AI.DoPlaceBuilding(GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data, GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data.Players[playerId], MessageManager._);
                    def.Resolve();
                }
                else
                {
                    // The promise stays pending until the screen flow finishes, which holds back
                    // any command chained after this one.
                    MainGameScreenManager._.InteractionPlaceBuilding(buildingType, playerId).Done(() =>
                    {
                        def.Resolve();
                    });
                }
            }
            catch (Exception e)
            {
                def.Reject(e);
            }

            return def.Promise();
        }
    }
}

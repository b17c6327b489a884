/*
 * Creates the game data for a new game from the values stored by the base start command. These are
 * the game type, both player names and ids from TwoPlayerGameParameters, the game id, the turn
 * time and the settings in the additional game data.
 */
using garvoVo.Logic.ABV.Model;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.ABV.Controllers;
using garvoVo.BaseLogic.Controllers;

namespace Assets.Scripts.Commands.Displays
{
    class DisplayStartGameCommand : DisplayStartGameCommandBase<Game, Player, Statistics>
    {
        public DisplayStartGameCommand(bool local, GameType gameType, System.Guid[] aiplayers, TwoPlayerGameParameters tpgp, System.Guid[] localplayers, System.Guid gameid, int turntimeminutes, IAdditionalGameData additionalGameData) : base(local, gameType, aiplayers, tpgp, localplayers, gameid, turntimeminutes, additionalGameData) { }

        protected override GameData<Game, Player, Statistics> CreateGameData()
        {
            // The cast throws InvalidCastException if the additional data is not an
            // ABVAdditionalGameData.
            var additionalgd = (ABVAdditionalGameData)additionalGameData;
            // Both id lists start empty here. The aiplayers and localplayers arrays are handed to
            // the base constructor instead.
            return new GameData<Game, Player, Statistics>
            {
                Data = GameLogicController.CreateNewGame(gameType, tpgp.Name1, tpgp.Name2, tpgp.Id1, tpgp.Id2, gameId, turntimeminutes, additionalgd.FarmFieldExpansions, additionalgd.StallStallungen, additionalgd.FutterTrogCount, additionalgd.RoundAmount, additionalgd.WorkersAmount, additionalgd.SelectedBuildings),
                IsLocal = local,
                AiPlayers = new System.Collections.Generic.List<System.Guid>(),
                LocalPlayers = new System.Collections.Generic.List<System.Guid>()
            };
        }
    }
}

/*
 * Builds fresh game data for replaying a recorded two-player game from the replay's player names,
 * player order, game id and additional settings, then shows the game screen's extra canvas. The
 * first two entries of PlayerOrder become players one and two. AdditionalGameData must be an
 * ABVAdditionalGameData, or the cast throws.
 */
using garvoVo.Logic.ABV.Model;
using System;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.Model;
using garvoVo.Logic.ABV.Controllers;
using Assets.Scripts.GameScreen;

namespace Assets.Scripts.Commands.Displays
{
    class DisplayReplayGameCommand : DisplayReplayGameCommandBase<Game, Player, Statistics>
    {
        public DisplayReplayGameCommand(GameReplayData data)
            : base(data) { }

        protected override GameData<Game, Player, Statistics> CreateGameData()
        {
            ReplayPlayerInfo replayPlayer1 = data.PlayerDict[data.PlayerOrder[0]];
            ReplayPlayerInfo replayPlayer2 = data.PlayerDict[data.PlayerOrder[1]];
            var additionalgd = (ABVAdditionalGameData)data.AdditionalGameData;
            // IsLocal is set to true and AiPlayers stays empty. LocalPlayers starts empty and is
            // filled below.
            GameData<Game, Player, Statistics> gameData = new GameData<Game, Player, Statistics>
            {
                Data = GameLogicController.CreateNewGame(GameType.TwoPlayerReplay, 
                                                            replayPlayer1.Name, 
                                                            replayPlayer2.Name, 
                                                            data.PlayerOrder[0], 
                                                            data.PlayerOrder[1], 
                                                            data.GameId, 
                                                            30, 
                                                            additionalgd.FarmFieldExpansions,
                                                            additionalgd.StallStallungen,
                                                            additionalgd.FutterTrogCount,
                                                            additionalgd.RoundAmount,
                                                            additionalgd.WorkersAmount,
                                                            additionalgd.SelectedBuildings),
                IsLocal = true,
                AiPlayers = new System.Collections.Generic.List<Guid>(),
                LocalPlayers = new System.Collections.Generic.List<Guid>()
            };
            // The local identity is added as a local player only if it is one of the replay's
            // players. Watching a replay of two other players leaves LocalPlayers empty.
            if(gameData.Data.Players.ContainsKey(garvoVoIdentityManager._.garvoVoId))
            {
                gameData.LocalPlayers.Add(garvoVoIdentityManager._.garvoVoId);
            }
            // The canvas is switched on while the data is being built, before the base command
            // receives the returned object.
            MainGameScreenManager._.AdditionalCanvas.SetActive(true);
            return gameData;
        }

    }
}

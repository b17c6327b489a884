// Stand-in for the maker's shared logic library (garvoVo.BaseLogic.BaseModel): the game-wide data the project's logic reads and writes.
using System;
using System.Collections.Generic;

namespace garvoVo.BaseLogic.BaseModel
{
    public enum GameType { TwoPlayer, TwoPlayerReplay }

    public interface IAdditionalGameData { }

    public interface IBaseGameBase { }

    public class MetaGameInfos
    {
        public GameType GameType { get; set; }
        public TimeSpan TimeForTurn { get; set; }
        public DateTime GameStartDate { get; set; }
        public DateTime NextTurnDueTime { get; set; }
        public Guid WinnerId { get; set; }
        public bool GameEnded { get; set; }
        public DateTime GameEndDate { get; set; }
    }

    public class TurnStep
    {
        public List<string> Actions { get; set; } = new List<string>();
    }
}

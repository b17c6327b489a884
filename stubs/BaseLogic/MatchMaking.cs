// Stand-in for the maker's shared logic library (garvoVo.BaseLogic.MatchMaking and .Social): how a new game is described to the logic.
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.Social;

namespace garvoVo.BaseLogic.MatchMaking
{
    public class CustomGameDescription
    {
        public IAdditionalGameData AdditionalGameData { get; set; }
        public List<PlayerIdNamePic> SortedPlayerNamePairs { get; set; } = new List<PlayerIdNamePic>();
        public GameType GameType { get; set; }
        public Guid GameId { get; set; }
        public int TurnTimeInMinutes { get; set; }
    }
}

namespace garvoVo.BaseLogic.Social
{
    public class PlayerIdNamePic
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
    }
}

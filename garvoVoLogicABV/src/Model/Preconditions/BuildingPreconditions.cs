using System.Linq;

namespace garvoVo.Logic.ABV.Model.Preconditions
{
    /// <summary>A field of the given row (0 = the bottom row, along the road) has no building.</summary>
    public class RowEmptySpacePrecondition : IPrecondition
    {
        public PreconditionType PreconditionType { get { return PreconditionType.RowEmptySpace; } }
        public int Row { get; set; }

        public bool Evaluate(Game game, Player player)
        {
            return player.Farm.FarmFields.Values.Any(f => f.Y == Row && f.Building == BuildingType.None);
        }
    }

    /// <summary>
    /// The coming round lies between the given rounds, counted from 1 as the display shows them.
    /// Evaluated before the fill, while CurrentRound still is the index of the round that ended.
    /// </summary>
    public class RoundRangePrecondition : IPrecondition
    {
        public PreconditionType PreconditionType { get { return PreconditionType.RoundRange; } }
        public int FirstRound { get; set; }
        public int LastRound { get; set; }

        public bool Evaluate(Game game, Player player)
        {
            int round = game.CurrentRound + 2;
            return round >= FirstRound && round <= LastRound;
        }
    }

    /// <summary>The player owns animals of at least this many kinds.</summary>
    public class HasAnimalsPrecondition : IPrecondition
    {
        public PreconditionType PreconditionType { get { return PreconditionType.HasAnimals; } }
        public int Kinds { get; set; } = 1;

        public bool Evaluate(Game game, Player player)
        {
            return player.Farm.RessourcePool.Animals.Count(a => a.Value > 0) >= Kinds;
        }
    }

    /// <summary>
    /// Evaluated right after the player's breeding: an animal of the kind was born. Without a
    /// birth the player still holds fewer than MinAnimalToReproduce of the kind.
    /// </summary>
    public class AnimalBornPrecondition : IPrecondition
    {
        public PreconditionType PreconditionType { get { return PreconditionType.AnimalBorn; } }
        public AnimalType AnimalType { get; set; }

        public bool Evaluate(Game game, Player player)
        {
            return player.Farm.RessourcePool.Animals[AnimalType] >= player.MinAnimalToReproduce;
        }
    }

    /// <summary>The last round is being played.</summary>
    public class LastRoundPrecondition : IPrecondition
    {
        public PreconditionType PreconditionType { get { return PreconditionType.LastRound; } }

        public bool Evaluate(Game game, Player player)
        {
            return game.CurrentRound == game.FinalRoundIndex;
        }
    }
}

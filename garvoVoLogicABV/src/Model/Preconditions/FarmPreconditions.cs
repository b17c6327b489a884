using System.Linq;
using garvoVo.Logic.ABV.Controllers;

namespace garvoVo.Logic.ABV.Model.Preconditions
{
    /// <summary>A farm expansion is left in the supply.</summary>
    public class EarnFarmFieldsLeftPrecondition : IPrecondition
    {
        public PreconditionType PreconditionType { get { return PreconditionType.EarnFarmFieldsLeft; } }

        public bool Evaluate(Game game, Player player)
        {
            return game.EarnFarmFieldsLeft > 0;
        }
    }

    /// <summary>A stall tile is left in the supply.</summary>
    public class StallLeftPrecondition : IPrecondition
    {
        public PreconditionType PreconditionType { get { return PreconditionType.StallLeft; } }

        public bool Evaluate(Game game, Player player)
        {
            return game.StallStallungLeft > 0;
        }
    }

    /// <summary>A field of the player has no building.</summary>
    public class FreeFieldPrecondition : IPrecondition
    {
        public PreconditionType PreconditionType { get { return PreconditionType.FreeField; } }

        public bool Evaluate(Game game, Player player)
        {
            return player.Farm.FarmFields.Values.Any(f => Fits(game, player, f));
        }

        public bool Fits(Game game, Player player, FarmField field)
        {
            return field.Building == BuildingType.None;
        }
    }

    /// <summary>The player has a stall that can be upgraded or built upon.</summary>
    public class HasStallPrecondition : IPrecondition
    {
        public PreconditionType PreconditionType { get { return PreconditionType.HasStall; } }

        public bool Evaluate(Game game, Player player)
        {
            return player.Farm.FarmFields.Values.Any(f => f.Building == BuildingType.Stall);
        }
    }

    /// <summary>The player can build one of the available special buildings.</summary>
    public class SpecialBuildingAffordablePrecondition : IPrecondition
    {
        public PreconditionType PreconditionType { get { return PreconditionType.SpecialBuildingAffordable; } }

        public bool Evaluate(Game game, Player player)
        {
            return game.AvailableBuildings.Any(b => BuildingController.CanBuild(game, player, b));
        }
    }

    /// <summary>The player holds the amount in wood or in stone.</summary>
    public class WoodOrStonePrecondition : IPrecondition
    {
        public PreconditionType PreconditionType { get { return PreconditionType.WoodOrStone; } }
        public int Amount { get; set; }

        public bool Evaluate(Game game, Player player)
        {
            return player.Farm.RessourcePool.Ressources[RessourceType.Wood] >= Amount ||
                player.Farm.RessourcePool.Ressources[RessourceType.Stone] >= Amount;
        }
    }
}

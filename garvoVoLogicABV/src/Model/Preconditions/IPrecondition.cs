/*
 * Defines the precondition contract: each precondition class reports a fixed PreconditionType tag
 * and answers Evaluate for a game and a player by reading state without changing it. Every enum
 * member names one such class. The three classes here check goods held, a free farm border, and
 * trough supply together with a trough-free field.
 */
using System.Collections.Generic;
using System.Linq;

namespace garvoVo.Logic.ABV.Model.Preconditions
{
    public enum PreconditionType
    {
        HasRessources, FreeBorderSpace, FreeFutterTrogField, RowEmptySpace, EarnFarmFieldsLeft, StallLeft,
        FreeField, HasStall, SpecialBuildingAffordable, RoundRange, HasAnimals, AnimalBorn,
        LastRound, WoodOrStone
    }

    public interface IPrecondition
    {
        PreconditionType PreconditionType { get; }
        bool Evaluate(Game game, Player player);
    }

    /// <summary>The player holds at least these goods.</summary>
    public class HasRessourcesPrecondition : IPrecondition
    {
        public PreconditionType PreconditionType { get { return PreconditionType.HasRessources; } }
        public Dictionary<RessourceType, int> Ressources { get; set; } = new Dictionary<RessourceType, int>();

        public bool Evaluate(Game game, Player player)
        {
            // An empty requirement passes, since All over no entries is true. For example,
            // requiring Wood 2 passes with 3 wood held and fails with 1.
            return Ressources.All(r => player.Farm.RessourcePool.Ressources[r.Key] >= r.Value);
        }
    }

    /// <summary>A border of the player's farm is still free.</summary>
    public class FreeBorderSpacePrecondition : IPrecondition
    {
        public PreconditionType PreconditionType { get { return PreconditionType.FreeBorderSpace; } }

        public bool Evaluate(Game game, Player player)
        {
            return player.Farm.FarmFieldBorders.Values.Any(b => !b.Occupied);
        }
    }

    /// <summary>A trough is left in the supply and a field of the player has none.</summary>
    public class FreeFutterTrogFieldPrecondition : IPrecondition
    {
        public PreconditionType PreconditionType { get { return PreconditionType.FreeFutterTrogField; } }

        public bool Evaluate(Game game, Player player)
        {
            // Both the shared supply and the player's own fields must allow a trough; a player
            // with no fields fails because Any over nothing is false.
            return game.FutterTrogLeft > 0 && player.Farm.FarmFields.Values.Any(f => !f.FutterTrog);
        }
    }
}

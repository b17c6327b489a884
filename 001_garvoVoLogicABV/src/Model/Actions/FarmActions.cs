using System;
using System.Collections.Generic;
using garvoVo.Logic.ABV.Controllers;

namespace garvoVo.Logic.ABV.Model.Actions
{
    public class PlaceBorderAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.PlaceBorder; } }
        /// <summary>Borders still to place without paying.</summary>
        public int FreeAmount { get; set; }
        /// <summary>The price of each border beyond the free ones.</summary>
        public Dictionary<RessourceType, int> PayDictionary { get; set; } = new Dictionary<RessourceType, int>();
        /// <summary>The free amount is the borders accumulated on the action field (Erweitern).</summary>
        public bool BordersFromActionField { get; set; }

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            throw new NotImplementedException();
        }
    }

    public class PlaceFutterTrogAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.PlaceFutterTrog; } }
        /// <summary>Troughs still to place without paying.</summary>
        public int FreeAmount { get; set; }
        /// <summary>The price of each trough beyond the free ones.</summary>
        public Dictionary<RessourceType, int> PayDictionary { get; set; } = new Dictionary<RessourceType, int>();

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            throw new NotImplementedException();
        }
    }

    public class PlaceBuildingAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.PlaceBuilding; } }
        public BuildingType BuildingType { get; set; }

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>The player earns animals of one kind of his choice among the offered kinds.</summary>
    public class EarnChosenAnimalAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.EarnChosenAnimal; } }
        public List<AnimalType> AnimalTypes { get; set; } = new List<AnimalType>();
        public int Amount { get; set; } = 1;

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            throw new NotImplementedException();
        }
    }
}

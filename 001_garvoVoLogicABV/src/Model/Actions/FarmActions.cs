using System;
using System.Collections.Generic;
using garvoVo.Logic.ABV.Controllers;

namespace garvoVo.Logic.ABV.Model.Actions
{
    public class PlaceBorderAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.PlaceBorder; } }
        public int FreeAmount { get; set; }

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            throw new NotImplementedException();
        }
    }

    public class PlaceFutterTrogAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.PlaceFutterTrog; } }
        public int FreeAmount { get; set; }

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
}

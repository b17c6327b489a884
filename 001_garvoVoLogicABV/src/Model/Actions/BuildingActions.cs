using System;
using System.Collections.Generic;
using garvoVo.Logic.ABV.Controllers;

namespace garvoVo.Logic.ABV.Model.Actions
{
    public class OptionalAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.Optional; } }
        public string LocaCode { get; set; }
        /// <summary>What runs when the player answers yes.</summary>
        public List<IAction> Actions { get; set; } = new List<IAction>();

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            throw new NotImplementedException();
        }
    }

    public class AdditionalReproductionAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.AdditionalReproduction; } }
        public Guid PlayerId { get; set; }

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            throw new NotImplementedException();
        }
    }
}

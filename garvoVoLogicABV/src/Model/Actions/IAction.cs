using System;
using System.Collections.Generic;
using garvoVo.Logic.ABV.Controllers;
using garvoVo.Logic.ABV.Model.Preconditions;

namespace garvoVo.Logic.ABV.Model.Actions
{
    public enum ActionType
    {
        TakeRessourcePool, GainStartPlayer, EarnRessource, PayRessource, PayWoodStone, PlaceBorder,
        EarnFarmFields, PlaceFutterTrog, PlaceBuilding, UpgradeStall, ChooseSpecialBuilding, EarnChosenAnimal,
        Optional, AdditionalReproduction, ScorePerRessource, ScorePerNeighbourFieldWithBuilding, ScoreByMinAnimals,
        LostScorePerBuildingInRow, SetMinAnimalToReproduce, AddAnimalCapacitiesToFreeNeighbours,
        AddActionTimeActionToPlayer, MoveStallOrTrough, PayChosenAnimal, EarnChosenRessource, UpgradeWohnhuette,
        ScoreByMinRessource, AddWorker
    }

    /// <summary>
    /// One step of an action field or a building. The objects are shared by both players, so an
    /// action that keeps state while it waits for an answer waits as a copy of itself.
    /// </summary>
    public interface IAction
    {
        List<IPrecondition> Preconditions { get; }
        bool Repeatable { get; }
        ActionType ActionType { get; }
        void Execute(Game game, Player player, IABVMessageManager messageManager);
        void Complete(Game game, Player player, IABVMessageManager messageManager);
    }

    public abstract class ActionBase : IAction
    {
        public List<IPrecondition> Preconditions { get; set; } = new List<IPrecondition>();
        public bool Repeatable { get; set; }
        public abstract ActionType ActionType { get; }

        public abstract void Execute(Game game, Player player, IABVMessageManager messageManager);

        public virtual void Complete(Game game, Player player, IABVMessageManager messageManager)
        {
            throw new Exception("Action " + ActionType + " takes no answer");
        }

        public ActionBase Copy()
        {
            return (ActionBase)MemberwiseClone();
        }

        /// <summary>
        /// Makes this action the one that waits for the player's answer of the given type.
        /// </summary>
        protected void WaitForAnswer(Game game, Player player, ReplyType replyType)
        {
            ActiveRoundDescription description = game.PlayerRoundDescriptions[player.Id];
            description.ActionToComplete = this;
            description.ReplyType = replyType;
            description.Completing = false;
            description.SelectedObjIDs = new List<int>();
        }

        protected void Followup(Game game, Player player, IABVMessageManager messageManager)
        {
            ActionController.DoFollowupAction(this, game, player, messageManager);
        }
    }
}

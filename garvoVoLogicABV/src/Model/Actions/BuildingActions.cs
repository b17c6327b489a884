using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.ABV.Controllers;

namespace garvoVo.Logic.ABV.Model.Actions
{
    /// <summary>
    /// Asks the player whether to run its actions; a yes runs them before what else is enqueued.
    /// When the first of them can't run it passes without asking. As one of the player's
    /// AdditionalActions it runs at once, the player's request being the yes, and an action that
    /// waited for the player's answer waits again after it.
    /// </summary>
    public class OptionalAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.Optional; } }
        public string LocaCode { get; set; }
        /// <summary>What runs when the player answers yes.</summary>
        public List<IAction> Actions { get; set; } = new List<IAction>();
        /// <summary>The action that waited when an additional action ran; it waits again here.</summary>
        public IAction WaitingAction { get; set; }

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            ActiveRoundDescription description = game.PlayerRoundDescriptions[player.Id];
            if (WaitingAction != null)
            {
                description.ActionToComplete = WaitingAction;
                WaitingAction.Execute(game, player, messageManager);
                return;
            }
            if (player.AdditionalActions.Contains(this))
            {
                if (description.ActionToComplete != null)
                    description.EnqueuedActions.Insert(0, new OptionalAction() { WaitingAction = description.ActionToComplete });
                RunActions(game, player, messageManager);
                return;
            }
            if (!Actions[0].Preconditions.All(p => PreconditionController.EvaluatePrecondition(p, game, player, player.Id == game.PlayerOneID)))
            {
                Followup(game, player, messageManager);
                return;
            }
            WaitForAnswer(game, player, ReplyType.OptionalReply);
            messageManager.InteractionOptional(LocaCode, player.Id);
        }

        public override void Complete(Game game, Player player, IABVMessageManager messageManager)
        {
            if (game.PlayerRoundDescriptions[player.Id].Answer)
                RunActions(game, player, messageManager);
            else
                Followup(game, player, messageManager);
        }

        private void RunActions(Game game, Player player, IABVMessageManager messageManager)
        {
            game.PlayerRoundDescriptions[player.Id].EnqueuedActions.InsertRange(0, Actions);
            Followup(game, player, messageManager);
        }
    }

    /// <summary>The owner breeds once more: the Extra* phases of the GameLogicController.</summary>
    public class AdditionalReproductionAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.AdditionalReproduction; } }
        public Guid PlayerId { get; set; }

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            game.CurrentPlayer = player.Id;
            game.GamePhase = GamePhase.ExtraBeforeFirstBreeding;
            GameLogicController.BeforeBreedingPhase(game, messageManager);
        }
    }

    /// <summary>The player earns goods of one kind of his choice; the client offers stone, wood and iron.</summary>
    public class EarnChosenRessourceAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.EarnChosenRessource; } }
        public List<RessourceType> Ressources { get; set; } = new List<RessourceType>() { RessourceType.Stone, RessourceType.Wood, RessourceType.Iron };
        public int Amount { get; set; } = 1;

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            WaitForAnswer(game, player, ReplyType.RessourceReply);
            messageManager.InteractionPlayerEarnChosenRessource(player.Id);
        }

        public override void Complete(Game game, Player player, IABVMessageManager messageManager)
        {
            RessourceType ressource = game.PlayerRoundDescriptions[player.Id].SelectedRessource;
            if (!Ressources.Contains(ressource))
                throw new Exception("Ressource " + ressource + " is not offered");
            player.Farm.RessourcePool.Ressources[ressource] += Amount;
            messageManager.DisplayPlayerEarnRessource(new Dictionary<RessourceType, int>() { { ressource, Amount } }, player.Id);
            Followup(game, player, messageManager);
        }
    }

    /// <summary>The player pays one animal each of as many different kinds, choosing one kind after the other.</summary>
    public class PayChosenAnimalAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.PayChosenAnimal; } }
        public int Kinds { get; set; } = 2;
        /// <summary>The kinds paid so far in this use.</summary>
        public List<AnimalType> Paid { get; set; } = new List<AnimalType>();

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            PayChosenAnimalAction action = this;
            // A waiting copy that runs again (reload) asks again; otherwise a copy keeps this use's kinds.
            if (game.PlayerRoundDescriptions[player.Id].ActionToComplete != this)
            {
                action = (PayChosenAnimalAction)Copy();
                action.Paid = new List<AnimalType>();
            }
            action.Ask(game, player, messageManager);
        }

        private List<AnimalType> Offered(Player player)
        {
            return player.Farm.RessourcePool.Animals.Where(a => a.Value > 0 && !Paid.Contains(a.Key)).Select(a => a.Key).ToList();
        }

        private void Ask(Game game, Player player, IABVMessageManager messageManager)
        {
            WaitForAnswer(game, player, ReplyType.AnimalTypeReply);
            messageManager.InteractionPlayerPayChosenAnimal(Offered(player), player.Id);
        }

        public override void Complete(Game game, Player player, IABVMessageManager messageManager)
        {
            AnimalType animal = game.PlayerRoundDescriptions[player.Id].SelectedAnimal;
            if (!Offered(player).Contains(animal))
                throw new Exception("Animal " + animal + " can't be paid");
            // An animal in hand goes first, else one leaves the farm; DisplayPayAnimal shows both.
            if (player.Farm.RessourcePool.Animals[animal] == player.Farm.PlacedAnimals[animal])
            {
                FarmField field = player.Farm.FarmFields.Values.First(f => f.CurrentAnimalsPresent.ContainsKey(animal));
                player.Farm.PlacedAnimals[animal]--;
                if (--field.CurrentAnimalsPresent[animal] == 0)
                {
                    field.CurrentAnimalsPresent.Remove(animal);
                    FarmController.RecalculateFarm(game, player.Farm);
                }
            }
            player.Farm.RessourcePool.Animals[animal]--;
            Paid.Add(animal);
            messageManager.DisplayPayAnimal(new Dictionary<AnimalType, int>() { { animal, 1 } }, player.Id, game.PlayerRoundDescriptions[player.Id].ActiveActionField);
            if (Paid.Count < Kinds)
                Ask(game, player, messageManager);
            else
                Followup(game, player, messageManager);
        }
    }

    /// <summary>At the end: a score for each good the player has left.</summary>
    public class ScorePerRessourceAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.ScorePerRessource; } }
        public float ScorePerRessource { get; set; } = 0.5f;

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            float score = player.Farm.RessourcePool.Ressources.Values.Sum() * ScorePerRessource;
            player.ABVScoreDetail.BuildingScore += score;
            messageManager.DisplayPlayerEarnScorePerRessource(player.Id, score);
            Followup(game, player, messageManager);
        }
    }

    /// <summary>At the end: a score when the player has at least MinAmount of the good left.</summary>
    public class ScoreByMinRessourceAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.ScoreByMinRessource; } }
        public RessourceType Ressource { get; set; }
        public int MinAmount { get; set; }
        public int Score { get; set; }

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            int score = player.Farm.RessourcePool.Ressources[Ressource] >= MinAmount ? Score : 0;
            player.ABVScoreDetail.BuildingScore += score;
            messageManager.DisplayPlayerEarnScorePerRessource(player.Id, score);
            Followup(game, player, messageManager);
        }
    }

    /// <summary>At the end: a score for each neighbouring field of the building that holds a building.</summary>
    public class ScorePerNeighbourFieldWithBuildingAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.ScorePerNeighbourFieldWithBuilding; } }
        public BuildingType BuildingType { get; set; }
        public int ScorePerBuilding { get; set; } = 2;

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            FarmField field = player.Farm.FarmFields[player.Farm.Buildings[BuildingType]];
            int score = field.Neighbours(player.Farm).Count(f => f.Building != BuildingType.None) * ScorePerBuilding;
            player.ABVScoreDetail.BuildingScore += score;
            messageManager.DisplayPlayerEarnScorePerNeighbourFieldWithBuildingAction(player.Id, score);
            Followup(game, player, messageManager);
        }
    }

    /// <summary>At the end: a score when the player has at least MinAmount of the animal on his farm.</summary>
    public class ScoreByMinAnimalsAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.ScoreByMinAnimals; } }
        public AnimalType AnimalType { get; set; }
        public int MinAmount { get; set; }
        public int Score { get; set; }

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            int score = player.Farm.PlacedAnimals[AnimalType] >= MinAmount ? Score : 0;
            player.ABVScoreDetail.BuildingScore += score;
            messageManager.DisplayPlayerEarnScoreByMinAnimalsAction(player.Id, score);
            Followup(game, player, messageManager);
        }
    }

    /// <summary>At the end: the player loses a score for each of his buildings in the row (0 = along the road).</summary>
    public class LostScorePerBuildingInRowAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.LostScorePerBuildingInRow; } }
        public int Row { get; set; }
        public int MalusPerBuilding { get; set; } = 2;

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            List<int> buildings = player.Farm.FarmFields.Values.Where(f => f.Y == Row && f.Building != BuildingType.None).Select(f => f.Id).ToList();
            int malus = buildings.Count * MalusPerBuilding;
            player.ABVScoreDetail.BuildingScore -= malus;
            messageManager.DisplayPlayerLostScorePerBuildingInRowAction(player.Id, MalusPerBuilding, malus, buildings);
            Followup(game, player, messageManager);
        }
    }

    public class SetMinAnimalToReproduceAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.SetMinAnimalToReproduce; } }
        public int Value { get; set; } = 1;

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            player.MinAnimalToReproduce = Value;
            messageManager.DisplaySetMinAnimalToReproduce(player.Id, Value);
            Followup(game, player, messageManager);
        }
    }

    /// <summary>
    /// The unused fields beside the building take animals; FarmController.CalculateOpenFieldCapacity
    /// knows what they take, so they keep it whenever the farm is recalculated.
    /// </summary>
    public class AddAnimalCapacitiesToFreeNeighboursAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.AddAnimalCapacitiesToFreeNeighbours; } }
        public BuildingType BuildingType { get; set; }

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            Dictionary<int, Dictionary<AnimalType, int>> changed = new Dictionary<int, Dictionary<AnimalType, int>>();
            FarmField buildingField = player.Farm.FarmFields[player.Farm.Buildings[BuildingType]];
            foreach (FarmField field in buildingField.Neighbours(player.Farm).Where(f => f.Building == BuildingType.None && f.PastureId == -1 && !f.FutterTrog))
            {
                FarmController.CalculateOpenFieldCapacity(player.Farm, field.Id);
                changed[field.Id] = new Dictionary<AnimalType, int>(field.AnimalCapacities);
            }
            messageManager.DisplayAddAnimalCapacitiesToFreeNeighboursAction(player.Id, changed);
            Followup(game, player, messageManager);
        }
    }

    /// <summary>Gives the player an action he may call up at any time (GameLogicController.AdditionalAction).</summary>
    public class AddActionTimeActionToPlayerAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.AddActionTimeActionToPlayer; } }
        public OptionalAction Action { get; set; }

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            player.AdditionalActions.Add(Action);
            messageManager.DisplayAddActionTimeActionToPlayer(player.Id, Action);
            Followup(game, player, messageManager);
        }
    }

    /// <summary>
    /// Moves a stall (with its animals) or a trough to an empty field. Animals that lose their
    /// room go back into the hand.
    /// </summary>
    public class MoveStallOrTroughAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.MoveStallOrTrough; } }

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            WaitForAnswer(game, player, ReplyType.FromToReply);
            messageManager.InteractionMoveStallOrThrough(player.Id);
        }

        public override void Complete(Game game, Player player, IABVMessageManager messageManager)
        {
            ActiveRoundDescription description = game.PlayerRoundDescriptions[player.Id];
            bool isTrough = description.Answer;
            FarmField from = player.Farm.FarmFields[description.SelectedObjIDs[0]];
            FarmField to = player.Farm.FarmFields[description.SelectedObjIDs[1]];
            if (isTrough ? !from.FutterTrog : from.Building != BuildingType.Stall && from.Building != BuildingType.Stallung)
                throw new Exception("Nothing to move on field " + from.Id);
            if (to.Building != BuildingType.None || to.FutterTrog || to.CurrentAnimalsPresent.Count > 0)
                throw new Exception("Field " + to.Id + " is not empty");

            if (isTrough)
            {
                from.FutterTrog = false;
                to.FutterTrog = true;
            }
            else
            {
                to.Building = from.Building;
                from.Building = BuildingType.None;
                to.CurrentAnimalsPresent = from.CurrentAnimalsPresent;
                from.CurrentAnimalsPresent = new Dictionary<AnimalType, int>();
            }
            messageManager.DisplayMoveStallOrThrough(player.Id, from.Id, to.Id, isTrough);
            FarmController.RecalculateFarm(game, player.Farm);
            FarmController.ReturnExcessAnimals(game, player, messageManager);
            Followup(game, player, messageManager);
        }
    }
}

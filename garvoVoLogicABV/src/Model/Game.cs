/*
 * Holds the whole state of a two-player game as plain settable properties. The Game root owns the
 * players, the action fields keyed by type, the building catalogue, each player's in-progress turn
 * and a link to an earlier Game. Precondition classes read it directly, for example comparing
 * CurrentRound with FinalRoundIndex or checking the supply counters against zero.
 * ABVAdditionalGameData carries setup numbers, and ActiveRoundDescription tracks one player's
 * pending action and choices. RessourcePool and Building describe goods, animals and the actions a
 * building triggers.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.ABV.AI.AIGoals;
using garvoVo.Logic.ABV.Model.Actions;

namespace garvoVo.Logic.ABV.Model
{
    public class Game : IBaseGameBase
    {
        public Guid Id { get; set; }
        public Guid PlayerOneID { get; set; }
        public Guid PlayerTwoID { get; set; }
        public Guid CurrentPlayer { get; set; }
        public Guid StartPlayer { get; set; }
        public Guid LastWorkerPlacedPlayer { get; set; }
        /// <summary>
        /// Zero-based round index. RoundRangePrecondition adds 2 to it to get the coming round
        /// counted from 1, so when the first round (index 0) ends, the coming round is 2.
        /// LastRoundPrecondition compares it for equality with FinalRoundIndex.
        /// </summary>
        public int CurrentRound { get; set; }
        public int FinalRoundIndex { get; set; }
        /// <summary>
        /// Supply counters: the preconditions allow a farm expansion, a stall or a trough only
        /// while the matching count is above zero.
        /// </summary>
        public int EarnFarmFieldsLeft { get; set; }
        public int StallStallungLeft { get; set; }
        public int FutterTrogLeft { get; set; }
        public int NextObjectIndex { get; set; }
        public int NextPastureIndex { get; set; }
        public GamePhase GamePhase { get; set; }
        public bool ParallelPlay { get; set; }
        public bool PlacingAnimals { get; set; }
        public MetaGameInfos MetaGameInfos { get; set; }
        public Dictionary<Guid, Player> Players { get; set; } = new Dictionary<Guid, Player>();
        public Dictionary<ActionFieldType, ActionField> ActionFields { get; set; } = new Dictionary<ActionFieldType, ActionField>();
        public Dictionary<BuildingType, Building> AllBuildings { get; set; } = new Dictionary<BuildingType, Building>();
        /// <summary>
        /// The affordability precondition tests these types one by one with
        /// BuildingController.CanBuild. It passes on the first accepted type and fails when the
        /// list is empty.
        /// </summary>
        public List<BuildingType> AvailableBuildings { get; set; } = new List<BuildingType>();
        public Dictionary<Guid, ActiveRoundDescription> PlayerRoundDescriptions { get; set; } = new Dictionary<Guid, ActiveRoundDescription>();
        public List<Guid> EndTurnRequest { get; set; } = new List<Guid>();
        public AdditionalReproductionAction ExtraBreedAction { get; set; }
        public List<IABVAIGoal> Player1AIGoals { get; set; } = new List<IABVAIGoal>();
        public List<IABVAIGoal> Player2AIGoals { get; set; } = new List<IABVAIGoal>();
        public List<TurnStep> TurnSteps { get; set; } = new List<TurnStep>();
        /// <summary>
        /// A complete earlier Game, so states can link into a chain of earlier positions.
        /// </summary>
        public Game PreviousState { get; set; }
    }

    public class ABVAdditionalGameData : IAdditionalGameData
    {
        public int FarmFieldExpansions { get; set; } = 4;
        public int StallStallungen { get; set; } = 4;
        public int FutterTrogCount { get; set; } = 10;
        public int RoundAmount { get; set; } = 8;
        public int WorkersAmount { get; set; } = 3;
        public List<string> SelectedBuildings { get; set; } = new List<string>();
    }

    public class ActiveRoundDescription
    {
        public IAction ActionToComplete { get; set; }
        public ActionFieldType ActiveActionField { get; set; }
        public ReplyType ReplyType { get; set; }
        public bool Completing { get; set; }
        public bool Answer { get; set; }
        public bool PreventAnimalLoss { get; set; }
        public List<IAction> EnqueuedActions { get; set; } = new List<IAction>();
        public List<int> SelectedObjIDs { get; set; } = new List<int>();
        public BorderDirection SelectedDirection { get; set; }
        public RessourceType SelectedRessource { get; set; }
        public BuildingType SelectedBuilding { get; set; }
        public AnimalType SelectedAnimal { get; set; }

        /// <summary>
        /// Resets the pending action, its reply type and the three flags. EnqueuedActions is
        /// emptied in place, while SelectedObjIDs gets a new list, so code still holding the old id
        /// list keeps its contents. ActiveActionField and the selected direction, resource,
        /// building and animal keep their last values.
        /// </summary>
        public void Clear()
        {
            ActionToComplete = null;
            ReplyType = ReplyType.None;
            Completing = false;
            Answer = false;
            PreventAnimalLoss = false;
            EnqueuedActions.Clear();
            SelectedObjIDs = new List<int>();
        }
    }

    public class ActionField
    {
        public ActionFieldType Type { get; set; }
        public Guid OccupiedBy { get; set; }
        public RessourcePool RessourcePool { get; set; } = new RessourcePool();
        public int Borders { get; set; }
        public List<IAction> OnUseAction { get; set; } = new List<IAction>();
    }

    public class RessourcePool
    {
        /// <summary>
        /// Each listed resource and animal kind starts at zero, so an indexer read of a seeded kind
        /// returns 0 rather than throwing KeyNotFoundException.
        /// </summary>
        public Dictionary<RessourceType, int> Ressources { get; set; } = new Dictionary<RessourceType, int>
        { { RessourceType.Wood, 0 }, { RessourceType.Stone, 0 }, { RessourceType.Reed, 0 }, { RessourceType.Iron, 0 } };
        public Dictionary<AnimalType, int> Animals { get; set; } = new Dictionary<AnimalType, int>
        { { AnimalType.Sheep, 0 }, { AnimalType.Pig, 0 }, { AnimalType.Cow, 0 }, { AnimalType.Horse, 0 } };
    }

    public class Building
    {
        public BuildingType BuildingType { get; set; }
        public int ScoreValue { get; set; }
        public Dictionary<AnimalType, int> AnimalCapacities { get; set; } = new Dictionary<AnimalType, int>();
        public IAction BuildAction { get; set; }
        public bool ReplacesWohnhuette { get; set; }
        /// <summary>Built on a stall, whose tile goes back to the supply.</summary>
        public bool OnStall { get; set; }
        public List<IAction> OnBuildActions { get; set; } = new List<IAction>();
        public List<IAction> OnTurnActions { get; set; } = new List<IAction>();
        public List<IAction> BeforeReproduction1Actions { get; set; } = new List<IAction>();
        public List<IAction> BeforeReproduction2Actions { get; set; } = new List<IAction>();
        public List<IAction> AfterReproductionActions { get; set; } = new List<IAction>();
        public List<IAction> ScoreActions { get; set; } = new List<IAction>();
    }
}

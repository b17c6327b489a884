/*
 * Request signals a client sends for one game. Each type derives from ABVRequestSignal of itself,
 * so the generic base garvoVoBaseSignal is typed with the concrete signal class. The abstract base
 * adds only the game id, and unlike ABVGameMessage it carries no player id. Each signal adds just
 * the answer or move its request needs.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.ABV.Model;

namespace garvoVo.Logic.ABV.Messages.Signals.ToServer
{
    /// <summary>
    /// A move the client sends to the server for one game.
    /// </summary>
    public abstract class ABVRequestSignal<T> : garvoVoBaseSignal<T> where T : ABVRequestSignal<T>
    {
        /// <summary>
        /// Names the game the request is for. Which player sends it is not part of this class.
        /// </summary>
        public Guid GameId { get; set; }
    }

    public class RequestEndActionSignal : ABVRequestSignal<RequestEndActionSignal> { }
    public class RequestEndTurnSignal : ABVRequestSignal<RequestEndTurnSignal> { }
    public class RequestCompleteActionDoneSignal : ABVRequestSignal<RequestCompleteActionDoneSignal> { }
    /// <summary>
    /// A free text name of the action, not an enum value.
    /// </summary>
    public class RequestAdditionalActionSignal : ABVRequestSignal<RequestAdditionalActionSignal> { public string ActionType { get; set; } }
    public class RequestCompleteActionChooseAnimalSignal : ABVRequestSignal<RequestCompleteActionChooseAnimalSignal> { public AnimalType TargetAnimalType { get; set; } }
    public class RequestCompleteActionChooseBuildingSignal : ABVRequestSignal<RequestCompleteActionChooseBuildingSignal> { public BuildingType TargetBuildingType { get; set; } }
    public class RequestCompleteActionChooseRessourceSignal : ABVRequestSignal<RequestCompleteActionChooseRessourceSignal> { public RessourceType RessourceType { get; set; } }
    public class RequestCompleteActionDirectionSignal : ABVRequestSignal<RequestCompleteActionDirectionSignal> { public BorderDirection BorderDirection { get; set; } }
    /// <summary>
    /// The player's yes or no to an optional action.
    /// </summary>
    public class RequestCompleteActionOptionalSignal : ABVRequestSignal<RequestCompleteActionOptionalSignal> { public bool Answer { get; set; } }
    /// <summary>
    /// Ids of several chosen objects, such as borders or farm fields. The list has no initializer,
    /// so it is null until set.
    /// </summary>
    public class RequestCompleteActionPlaceObjectSignal : ABVRequestSignal<RequestCompleteActionPlaceObjectSignal> { public List<int> TargetObjectIds { get; set; } }
    /// <summary>
    /// The action field the worker is sent to.
    /// </summary>
    public class RequestPlaceWorkerSignal : ABVRequestSignal<RequestPlaceWorkerSignal> { public ActionFieldType TargetField { get; set; } }

    public class RequestPlaceAnimalSignal : ABVRequestSignal<RequestPlaceAnimalSignal>
    {
        public AnimalType AnimalType { get; set; }
        public int Amount { get; set; }
        /// <summary>
        /// The int id of the farm field the animals go to.
        /// </summary>
        public int TargetFarmField { get; set; }
    }

    public class RequestRemoveAnimalSignal : ABVRequestSignal<RequestRemoveAnimalSignal>
    {
        public AnimalType AnimalType { get; set; }
        public int Amount { get; set; }
        /// <summary>
        /// The int id of the farm field the animals are taken from.
        /// </summary>
        public int TargetFarmField { get; set; }
    }

    public class RequestCompleteMoveStallTroughSignal : ABVRequestSignal<RequestCompleteMoveStallTroughSignal>
    {
        public int FromId { get; set; }
        public int ToId { get; set; }
        /// <summary>
        /// True moves the trough from FromId to ToId, false moves the stall. Both are farm field
        /// ids.
        /// </summary>
        public bool IsThrough { get; set; }
    }
}

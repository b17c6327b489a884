/*
 * Plain data types with no behaviour. Each request names its game and player through
 * ABVGameMessage and adds only the values its move needs, such as a chosen kind, a direction, a
 * yes or no, or farm field ids. AnimalSnapshotMessage differs: it carries one player's placed
 * animals across the whole farm rather than a single move.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.ABV.Model;

namespace garvoVo.Logic.ABV.Messages.Messages
{
    /// <summary>
    /// A move of one player in one game, as the server hands it on to the clients.
    /// </summary>
    public abstract class ABVGameMessage
    {
        /// <summary>
        /// Together with PlayerId, this says whose move it is and in which game.
        /// </summary>
        public Guid GameId { get; set; }
        public Guid PlayerId { get; set; }
    }

    public class RequestCompleteActionChooseAnimalMessage : ABVGameMessage { public AnimalType AnimalType { get; set; } }
    public class RequestCompleteActionChooseBuildingMessage : ABVGameMessage { public BuildingType BuildingType { get; set; } }
    public class RequestCompleteActionChooseRessourceMessage : ABVGameMessage { public RessourceType RessourceType { get; set; } }
    public class RequestCompleteActionDirectionMessage : ABVGameMessage { public BorderDirection BorderDirection { get; set; } }
    public class RequestCompleteActionDoneMessage : ABVGameMessage { }
    /// <summary>
    /// Starts as an empty list, so a message built without ids carries an empty list rather than
    /// null. The ids name several chosen objects at once, such as borders or fields.
    /// </summary>
    public class RequestCompleteActionPlaceObjectMessage : ABVGameMessage { public List<int> TargetObjectIds { get; set; } = new List<int>(); }
    public class RequestEndActionMessage : ABVGameMessage { }
    public class RequestEndTurnMessage : ABVGameMessage { }
    public class RequestPlaceWorkerMessage : ABVGameMessage { public ActionFieldType TargetField { get; set; } }
    /// <summary>
    /// A free text name, not an enum value.
    /// </summary>
    public class RequestAdditionalActionMessage : ABVGameMessage { public string ActionType { get; set; } }
    public class RequestCompleteActionOptionalMessage : ABVGameMessage { public bool Answer { get; set; } }

    public class RequestPlaceAnimalMessage : ABVGameMessage
    {
        public AnimalType AnimalType { get; set; }
        public int Amount { get; set; }
        /// <summary>
        /// The int id of a farm field, the same key the farm's FarmFields dictionary uses.
        /// </summary>
        public int TargetFarmField { get; set; }
    }

    public class RequestRemoveAnimalMessage : ABVGameMessage
    {
        public AnimalType AnimalType { get; set; }
        public int Amount { get; set; }
        public int TargetFarmField { get; set; }
    }

    public class RequestCompleteMoveStallTroughMessage : ABVGameMessage
    {
        public int FromId { get; set; }
        public int ToId { get; set; }
        /// <summary>
        /// Picks what moves from FromId to ToId: true for the trough, false for the stall.
        /// </summary>
        public bool IsTrough { get; set; }
    }

    /// <summary>
    /// The animals of one player as the server sees them: the animals on each farm field.
    /// </summary>
    public class AnimalSnapshotMessage : ABVGameMessage
    {
        /// <summary>
        /// Keyed by farm field id, then by animal kind, giving the count on that field. It starts
        /// empty.
        /// </summary>
        public Dictionary<int, Dictionary<AnimalType, int>> FieldAnimals { get; set; } = new Dictionary<int, Dictionary<AnimalType, int>>();
    }
}

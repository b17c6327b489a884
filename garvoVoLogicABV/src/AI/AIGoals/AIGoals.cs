/*
 * Describes the targets an AI can pursue on its farm. Each goal class reports one fixed GoalType
 * matching its kind, so code holding an IABVAIGoal can switch on GoalType and cast. Building and
 * border positions are offsets from the starting field, and border positions also name one side of
 * that field.
 */
using System.Collections.Generic;
using garvoVo.Logic.ABV.Model;

namespace garvoVo.Logic.ABV.AI.AIGoals
{
    /// <summary>
    /// Each value is returned by exactly one of the four goal classes below.
    /// </summary>
    public enum ABVAIGoalType { Building, Row, Borders, Throughs }

    public interface IABVAIGoal
    {
        ABVAIGoalType GoalType { get; }
    }

    /// <summary>A building at an offset from the starting field.</summary>
    public class AIBuildingGoal : IABVAIGoal
    {
        public ABVAIGoalType GoalType { get { return ABVAIGoalType.Building; } }
        public BuildingType BuildingType { get; set; }
        public int XPosition { get; set; }
        public int YPosition { get; set; }
    }

    /// <summary>A farm expansion on one side.</summary>
    public class AIRowGoal : IABVAIGoal
    {
        public ABVAIGoalType GoalType { get { return ABVAIGoalType.Row; } }
        public BorderDirection Direction { get; set; }
    }

    public class AIBorderGoal : IABVAIGoal
    {
        public ABVAIGoalType GoalType { get { return ABVAIGoalType.Borders; } }
        /// <summary>
        /// The list starts empty, so a new goal has no positions until some are added.
        /// </summary>
        public List<BorderPosition> BorderPositions { get; set; } = new List<BorderPosition>();
        public int Amount { get; set; }
    }

    public class AIThroughGoal : IABVAIGoal
    {
        public ABVAIGoalType GoalType { get { return ABVAIGoalType.Throughs; } }
        /// <summary>
        /// Starts empty in the same way as AIBorderGoal's list.
        /// </summary>
        public List<BorderPosition> Positions { get; set; } = new List<BorderPosition>();
        public int Amount { get; set; }
    }

    /// <summary>A field at an offset from the starting field, and one of its sides.</summary>
    public class BorderPosition
    {
        /// <summary>
        /// Offsets in fields from the starting field, not field ids.
        /// </summary>
        public int FieldPosX { get; set; }
        public int FieldPosY { get; set; }
        public BorderDirection BorderDirection { get; set; }
    }
}

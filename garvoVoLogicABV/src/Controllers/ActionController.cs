using System;
using System.Collections.Generic;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Model.Actions;
using garvoVo.Logic.ABV.Model.Preconditions;

namespace garvoVo.Logic.ABV.Controllers
{
    /// <summary>
    /// Runs actions. An action that needs the player's answer waits as the round description's
    /// ActionToComplete; when it is done the next enqueued action runs, and after the last one
    /// the player is told that the action is done.
    /// </summary>
    public static class ActionController
    {
        /// <summary>Raised while the buildings' score actions run at the end of the game.</summary>
        public static bool CheckScore { get; set; }

        public static void CheckAndExecuteAction(IAction action, Game game, Player player, IABVMessageManager messageManager)
        {
            foreach (IPrecondition precondition in action.Preconditions)
            {
                if (!PreconditionController.EvaluatePrecondition(precondition, game, player, player.Id == game.PlayerOneID))
                    throw new Exception("Precondition " + precondition.PreconditionType + " of action " + action.ActionType + " is not met");
            }
            action.Execute(game, player, messageManager);
        }

        public static void CompleteAction(Game game, Player player, IABVMessageManager messageManager)
        {
            ActiveRoundDescription description = game.PlayerRoundDescriptions[player.Id];
            try
            {
                description.ActionToComplete.Complete(game, player, messageManager);
            }
            catch
            {
                description.Completing = false;
                description.SelectedObjIDs = new List<int>();
                throw;
            }
        }

        public static void DoFollowupAction(IAction action, Game game, Player player, IABVMessageManager messageManager)
        {
            ActiveRoundDescription description = game.PlayerRoundDescriptions[player.Id];
            description.ActionToComplete = null;
            description.ReplyType = ReplyType.None;
            description.Completing = false;
            description.SelectedObjIDs = new List<int>();

            if (description.EnqueuedActions.Count > 0)
            {
                IAction next = description.EnqueuedActions[0];
                description.EnqueuedActions.RemoveAt(0);
                CheckAndExecuteAction(next, game, player, messageManager);
            }
            else if (!CheckScore)
            {
                messageManager.DisplayActionDone(player.Id);
            }
        }
    }

    public static class PreconditionController
    {
        /// <summary>
        /// The last argument tells whether the player is player one (the AI always passes true);
        /// no precondition depends on it.
        /// </summary>
        public static bool EvaluatePrecondition(IPrecondition precondition, Game game, Player player, bool playerOne)
        {
            return precondition.Evaluate(game, player);
        }
    }
}

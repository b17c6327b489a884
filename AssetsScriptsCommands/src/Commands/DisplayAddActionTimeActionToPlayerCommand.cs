/*
 * Looks up the player in the current game and logs the additional action they gained, by name,
 * without changing any state.
 */
using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Model.Actions;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows an additional action a player can now take at any time.
    /// </summary>
    public class DisplayAddActionTimeActionToPlayerCommand : ICommand
    {
        private Guid playerId;
        private IAction newAction;

        public DisplayAddActionTimeActionToPlayerCommand(Guid playerId, IAction newAction)
        {
            this.playerId = playerId;
            this.newAction = newAction;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                // An optional action is named by its LocaCode, and any other action falls back to
                // its ActionType name; an optional action whose LocaCode is null falls back too. A
                // null newAction throws here and rejects the promise.
                Debug.Log(game.Players[playerId].Name + " gains the additional action " + ((newAction as OptionalAction)?.LocaCode ?? newAction.ActionType.ToString()));
                def.Resolve();
            }
            catch (Exception e)
            {
                def.Reject(e);
            }
            return def.Promise();
        }
    }
}

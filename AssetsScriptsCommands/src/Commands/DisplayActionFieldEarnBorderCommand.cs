/*
 * Logs how many borders an action field receives, then resolves at once, with no change to game
 * state or the screen.
 */
using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows the borders an action field gains when it is refilled.
    /// </summary>
    public class DisplayActionFieldEarnBorderCommand : ICommand
    {
        private int amount;
        private ActionFieldType actionFieldType;

        public DisplayActionFieldEarnBorderCommand(int amount, ActionFieldType actionFieldType)
        {
            this.amount = amount;
            this.actionFieldType = actionFieldType;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                // Unlike the animal and resource variants, no type is logged here, only the field
                // and the count.
                Debug.Log(actionFieldType + " gets " + amount + " borders");
                def.Resolve();
            }
            catch (Exception e)
            {
                def.Reject(e);
            }
            // The promise is already settled when it is returned, whichever branch ran.
            return def.Promise();
        }
    }
}

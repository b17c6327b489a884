/*
 * Logs how many units of one resource type an action field receives, then resolves at once.
 * Nothing in the game or on the screen is changed.
 */
using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows the resources an action field gains when it is refilled.
    /// </summary>
    public class DisplayActionFieldEarnRessourceCommand : ICommand
    {
        private RessourceType ressourceType;
        private int amount;
        private ActionFieldType target;

        public DisplayActionFieldEarnRessourceCommand(RessourceType ressourceType, int amount, ActionFieldType target)
        {
            this.ressourceType = ressourceType;
            this.amount = amount;
            this.target = target;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                // Enum names are printed through string concatenation, in the order field, amount,
                // resource type.
                Debug.Log(target + " gets " + amount + " " + ressourceType);
                def.Resolve();
            }
            catch (Exception e)
            {
                // Only a failure while logging reaches this branch, and the command is rejected
                // rather than throwing.
                def.Reject(e);
            }
            return def.Promise();
        }
    }
}

/*
 * Logs how many animals of one type an action field receives, then resolves at once. No game state
 * or screen is changed.
 */
using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows the animals an action field gains when it is refilled.
    /// </summary>
    public class DisplayActionFieldEarnAnimalCommand : ICommand
    {
        private AnimalType animalType;
        private int amount;
        private ActionFieldType target;

        public DisplayActionFieldEarnAnimalCommand(AnimalType animalType, int amount, ActionFieldType target)
        {
            this.animalType = animalType;
            this.amount = amount;
            this.target = target;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                // The enums are concatenated through ToString, so the line reads field name,
                // amount, then animal type name; a zero or negative amount is printed as is.
                Debug.Log(target + " gets " + amount + " " + animalType);
                def.Resolve();
            }
            catch (Exception e)
            {
                // Only a failure while logging lands here, and it rejects the command instead of
                // escaping Execute.
                def.Reject(e);
            }
            return def.Promise();
        }
    }
}

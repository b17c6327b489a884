/*
 * Logs the single animal type and amount a player chose to earn, then refreshes the HUD. Unlike
 * the multi-animal earn command, nothing is filtered, so an amount of zero is still printed.
 */
using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.GameScreen;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows the animal a player chose to earn.
    /// </summary>
    public class DisplayPlayerEarnChosenAnimalCommand : ICommand
    {
        private AnimalType chosenAnimal;
        private Guid playerId;
        /// <summary>
        /// Printed as given, before the animal type.
        /// </summary>
        private int amount;

        public DisplayPlayerEarnChosenAnimalCommand(AnimalType chosenAnimal, Guid playerId, int amount)
        {
            this.chosenAnimal = chosenAnimal;
            this.playerId = playerId;
            this.amount = amount;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                // Amount 2 prints "<name> earns 2 <type>". An unknown player id throws and rejects
                // the promise.
                Debug.Log(game.Players[playerId].Name + " earns " + amount + " " + chosenAnimal);
                MainGameScreenManager._.UpdateHUDInfos(true);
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

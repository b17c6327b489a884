/*
 * Command carrying a player id and a value for the minimum number of animals needed to reproduce.
 * Execute resolves its promise immediately.
 */
using System;
using Promises;
using Assets.Scripts.GameScreen;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Controllers;

namespace Assets.Scripts.Commands
{
    public class DisplaySetMinAnimalToReproduceCommand : ICommand
    {
        public DisplaySetMinAnimalToReproduceCommand(Guid playerId, int value)
        {
            PlayerId = playerId;
            Value = value;
        }

        /// <summary>
        /// PlayerId and Value have public setters, so they can be changed after construction and
        /// before Execute runs.
        /// </summary>
        public Guid PlayerId { get; set; }

        public int Value { get; set; }

        public Promise<Exception> Execute()
        {
            var deferred = new Deferred<Exception>();
            try
            {
                deferred.Resolve();
            }
            catch (Exception ex)
            {
                deferred.Reject(ex);
            }
            return deferred.Promise();
        }
    }
}

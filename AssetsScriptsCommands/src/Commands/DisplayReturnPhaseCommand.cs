/*
 * Command with no parameters for the return phase. Execute resolves its promise immediately, so
 * any command chained after it runs at once.
 */
using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Controllers;
using Assets.Scripts.GameScreen;

namespace Assets.Scripts.Commands
{
    public class DisplayReturnPhaseCommand : ICommand
    {
        public DisplayReturnPhaseCommand()
        {
        }

        public Promise<Exception> Execute()
        {
            Deferred<Exception> deferred = new Deferred<Exception>();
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

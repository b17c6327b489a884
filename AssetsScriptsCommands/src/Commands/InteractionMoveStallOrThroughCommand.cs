/*
 * Hands the stall-or-through move to the screen manager for the given player and resolves
 * immediately. Unlike most commands here, it has no AI branch and does not wait for the
 * interaction to finish.
 */
namespace Assets.Scripts.Commands
{
    using System;
    using garvoVo.Logic.ABV.Controllers;
    using garvoVo.Logic.ABV.Model;
    using GameScreen;
    using Promises;

    public class InteractionMoveStallOrThroughCommand : ICommand
    {
        Guid playerId;
        public InteractionMoveStallOrThroughCommand(Guid playerId)
        {
            this.playerId = playerId;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                MainGameScreenManager._.InteractionMoveStallOrThrough(playerId);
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

/*
 * Passes the game id to RequestChangeGameCommandBase and overrides its extra setup step with an
 * empty body.
 */
using garvoVo.BaseLogic.BaseModel;
using System;

namespace Assets.Scripts.Commands.Requests
{
    public class RequestChangeGameCommand : RequestChangeGameCommandBase
    {
        public RequestChangeGameCommand(Guid gameid)
            : base(gameid)
        {
        }

        /// <summary>
        /// Empty, so no game-specific setup runs for this command.
        /// </summary>
        protected override void AdditionalGameSetupStep(IBaseGameBase game)
        {

        }
    }
}

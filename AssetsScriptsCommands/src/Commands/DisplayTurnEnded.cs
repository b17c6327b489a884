using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.GameScreen;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows the end of a round, once both players have ended their breeding turn.
    /// </summary>
    public class DisplayTurnEnded : ICommand
    {
        public DisplayTurnEnded()
        {
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                Debug.Log("Round ended");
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

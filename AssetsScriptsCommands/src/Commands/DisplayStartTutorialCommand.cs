/*
 * Writes the tutorial checkpoint number to the log and resolves. It reads no game data and
 * refreshes no view.
 */
using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows where the tutorial starts: the checkpoint is written to the log.
    /// </summary>
    public class DisplayStartTutorialCommand : ICommand
    {
        /// <summary>
        /// Checkpoint number, printed as given with no range check.
        /// </summary>
        private int checkpoint;

        public DisplayStartTutorialCommand(int checkpoint)
        {
            this.checkpoint = checkpoint;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                Debug.Log("Tutorial checkpoint " + checkpoint);
                // Debug.Log is the only call before this, so the catch branch is reached only if
                // logging itself throws.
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

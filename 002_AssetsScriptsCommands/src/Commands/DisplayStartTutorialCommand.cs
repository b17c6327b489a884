using System;
using Promises;
using garvoVo.Logic.ABV.Model;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Starts the tutorial at a checkpoint. For now it only logs the checkpoint.
    /// </summary>
    public class DisplayStartTutorialCommand : ICommand
    {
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

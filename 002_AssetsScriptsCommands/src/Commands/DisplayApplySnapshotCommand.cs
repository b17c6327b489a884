using System;
using System.Linq;
using Promises;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Messages.Messages;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Applies the server's snapshot of a player's animals. For now it only logs the snapshot.
    /// </summary>
    public class DisplayApplySnapshotCommand : ICommand
    {
        private AnimalSnapshotMessage msg;

        public DisplayApplySnapshotCommand(AnimalSnapshotMessage msg)
        {
            this.msg = msg;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                Debug.Log("Animal snapshot for " + msg.PlayerId + ": " + string.Join("; ", msg.FieldAnimals.Select(f => f.Key + ": " + string.Join(", ", f.Value.Where(kv => kv.Value != 0).Select(kv => kv.Value + " " + kv.Key)))));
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

/*
 * Rebuilds a player's placed animals from a server snapshot. All placed counts are set to zero and
 * every field is emptied; fields named in the snapshot are then refilled with their positive
 * counts, and the per-type totals are summed back up. FarmController.RecalculateFarm runs on the
 * rebuilt farm before the result is logged and the HUD is refreshed.
 */
using System;
using System.Linq;
using Promises;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Controllers;
using garvoVo.Logic.ABV.Messages.Messages;
using Assets.Scripts.GameScreen;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Puts the player's animals on the farm as the server saw them: each field holds what the
    /// snapshot lists for it, and the animals of the pool beyond those stay in hand.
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
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                var player = game.Players[msg.PlayerId];
                var farm = player.Farm;
                // The keys are copied with ToList so that the loop does not enumerate the
                // collection it writes to.
                foreach (var animalType in farm.PlacedAnimals.Keys.ToList())
                {
                    // Types are zeroed, not removed, so a type absent from the snapshot ends with
                    // a count of 0.
                    farm.PlacedAnimals[animalType] = 0;
                }
                foreach (var field in farm.FarmFields.Values)
                {
                    field.CurrentAnimalsPresent.Clear();
                    // Fields the snapshot does not mention stay empty.
                    if (!msg.FieldAnimals.TryGetValue(field.Id, out var animals))
                    {
                        continue;
                    }
                    // Zero or negative counts are skipped, so they never appear on a field or in
                    // the totals.
                    foreach (var animal in animals.Where(kv => kv.Value > 0))
                    {
                        field.CurrentAnimalsPresent[animal.Key] = animal.Value;
                        // placed is 0 for a type not yet in the map. For example, 2 of a type on
                        // field 3 and 1 on field 5 give a total of 3.
                        farm.PlacedAnimals.TryGetValue(animal.Key, out var placed);
                        farm.PlacedAnimals[animal.Key] = placed + animal.Value;
                    }
                }
                // This runs only after every field has been written, so it sees the complete
                // snapshot.
                FarmController.RecalculateFarm(game, farm);

                Debug.Log("Animal snapshot for " + player.Name + ": " + string.Join("; ", farm.FarmFields.Values.Where(f => f.CurrentAnimalsPresent.Count > 0).Select(f => f.Id + ": " + string.Join(", ", f.CurrentAnimalsPresent.Select(kv => kv.Value + " " + kv.Key)))));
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

/*
 * Animates earned resources flying from a bank panel to a player's HUD, then refreshes the HUD and
 * the DorfManager display. Control passes through nested callbacks: the bank's Enter transition,
 * one MoveFromBank call per resource, a delay of three GUI movement durations, and then the bank's
 * Exit transition. The promise resolves only at the end of that chain, so a caller chaining on it
 * waits for the whole animation.
 */
using System;
using System.Collections.Generic;
using Promises;
using garvoVo.Logic.ABV.Model;
using UnityEngine;
using garvoVo.Logic.ABV.Controllers;
using Assets.Scripts.GameScreen;

namespace Assets.Scripts.Commands
{
    public class DisplayPlayerEarnRessourceCommand : ICommand
    {
        private Guid playerId;
        private Dictionary<RessourceType, int> resources;

        public DisplayPlayerEarnRessourceCommand(Dictionary<RessourceType, int> resources, Guid playerId)
        {
            this.playerId = playerId;
            this.resources = resources;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                // count and currentcount give each move its index among all moved resources. With
                // three dictionary entries the moves get indices 0, 1 and 2, each with total 3.
                int count = resources.Count;
                int currentcount = 0;
                var playerhud = zfMonoBehaviourSingleton<MainGameScreenManager>._.GetPlayerSideInfo(playerId);
                MonoBehaviourSingleton<SoundManager>.Instance.Play("WindowPopup");
                zfMonoBehaviourSingleton<ResourceMover>._.Bank.StartTransition("Enter", () =>
                {
                    MonoBehaviourSingleton<SoundManager>.Instance.Play("EarnRessource");
                    foreach (var res in resources)
                    {
                        GameObject vignette = zfMonoBehaviourSingleton<PrefabHolder>._.GetRessourceVignette(res.Key);
                        Transform playerhudtransform = playerhud.GetRessourceTransform(res.Key);
                        zfMonoBehaviourSingleton<ResourceMover>._.MoveFromBank(vignette, res.Value, playerhudtransform, currentcount, count, () => 
                        {
                            
                        });
                        currentcount++;
                    }
                    // The move callbacks are empty, so the exit waits on a fixed timer of three
                    // GUI movement durations rather than on the moves finishing.
                    Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 3, () =>
                        {
                            MonoBehaviourSingleton<SoundManager>.Instance.Play("WindowExit");
                            zfMonoBehaviourSingleton<ResourceMover>._.Bank.StartTransition("Exit", () =>
                            {
                                MainGameScreenManager.Instance.UpdateHUDInfos(false);
                                zfMonoBehaviourSingleton<DorfManager>.Instance.UpdateInfo(zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data);
                                def.Resolve();
                            }, false);
                        });
                }, false);
            }
            catch (Exception ex)
            {
                // Only exceptions raised while Execute is still running reach this catch. Code
                // inside the Enter, timer and Exit callbacks runs later, outside this try.
                def.Reject(ex);
            }
            return def.Promise();
        }
    }
}

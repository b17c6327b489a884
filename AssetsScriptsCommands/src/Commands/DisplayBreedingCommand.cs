using System;
using System.Collections.Generic;
using System.Linq;
using Promises;
using garvoVo.Logic.ABV.AI;
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.AIBehaveRuntime;
using Assets.Scripts.GameScreen;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows a player's newborn animals. An AI then places its animals and ends the turn; a local
    /// human places them on the farm and ends the turn from the screen.
    /// </summary>
    public class DisplayBreedingCommand : ICommand
    {
        private Dictionary<AnimalType, int> newAnimals;
        private Guid playerId;
        private bool showcontrols;

        public DisplayBreedingCommand(Dictionary<AnimalType, int> newAnimals, Guid playerId, bool showcontrols)
        {
            this.newAnimals = newAnimals;
            this.playerId = playerId;
            this.showcontrols = showcontrols;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
                var player = game.Data.Players[playerId];
                Debug.Log(player.Name + " breeds " + string.Join(", ", newAnimals.Where(kv => kv.Value != 0).Select(kv => kv.Value + " " + kv.Key)));
                MainGameScreenManager._.UpdateHUDInfos(true);

                var isAi = (game.IsLocal && game.AiPlayers.Contains(playerId)) || (AIHolderBase<IAIObject<IabvAI>, IabvAI>._.AlwaysAI && game.LocalPlayers.Contains(playerId));
                // Once the game has ended, nobody is asked for anything more.
                if (isAi && !game.Data.MetaGameInfos.GameEnded)
                {
                    var ai = AIHolderBase<IAIObject<IabvAI>, IabvAI>._.SelectedAI(playerId == game.Data.PlayerOneID ? 0 : 1);
                    ai.AI.DoBreedingPhase(game.Data, player, MessageManager._);
                }
                else if (!isAi && game.LocalPlayers.Contains(playerId) && showcontrols)
                {
                    // The end-turn button of the game screen sends MessageManager._.RequestEndTurn.
                    Debug.Log(player.Name + ": place your animals, then end the turn");
                }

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

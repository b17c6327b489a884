using System;
using Promises;
using garvoVo.Logic.ABV.AI;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Controllers;
using Assets.Scripts.AIBehaveRuntime;
using Assets.Scripts.GameScreen;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// The player's action has run out of steps. An AI places its unplaced animals and ends the
    /// action; a local human is shown the choice to place animals or end the action.
    /// </summary>
    public class DisplayActionDoneCommand : ICommand
    {
        private Guid playerId;

        public DisplayActionDoneCommand(Guid playerId)
        {
            this.playerId = playerId;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                MainGameScreenManager._.UpdateHUDInfos(true);
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
                var player = game.Data.Players[playerId];
                var isAi = (game.IsLocal && game.AiPlayers.Contains(playerId)) || (AIHolderBase<IAIObject<IabvAI>, IabvAI>._.AlwaysAI && game.LocalPlayers.Contains(playerId));
                // Once the game has ended, nobody is asked for anything more.
                if (isAi && !game.Data.MetaGameInfos.GameEnded)
                {
                    // The AI ends an action itself only when it had animals to place.
                    if (PlayerController.GetUnplacedAnimals(player).Count > 0)
                    {
                        var ai = AIHolderBase<IAIObject<IabvAI>, IabvAI>._.SelectedAI(playerId == game.Data.PlayerOneID ? 0 : 1);
                        ai.AI.DoActionDone(game.Data, player, MessageManager._);
                    }
                    else
                    {
                        MessageManager._.RequestEndAction(playerId);
                    }
                }
                else if (!isAi && game.LocalPlayers.Contains(playerId))
                {
                    // The end-action button of the game screen sends MessageManager._.RequestEndAction.
                    Debug.Log(player.Name + ": place your animals, then end the action");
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

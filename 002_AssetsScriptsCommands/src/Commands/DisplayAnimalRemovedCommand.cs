using System;
using Promises;
using garvoVo.Logic.ABV.AI;
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.AIBehaveRuntime;
using Assets.Scripts.GameScreen;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows animals removed from a farm field. When an AI removed them, the AI goes on placing: in
    /// breeding as in its breeding turn, otherwise as at the end of its action.
    /// </summary>
    public class DisplayAnimalRemovedCommand : ICommand
    {
        private Guid playerId;
        private AnimalType animalType;
        private int targetField;
        private int amount;

        public DisplayAnimalRemovedCommand(Guid playerId, AnimalType animalType, int targetField, int amount)
        {
            this.playerId = playerId;
            this.animalType = animalType;
            this.targetField = targetField;
            this.amount = amount;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
                var player = game.Data.Players[playerId];
                Debug.Log(player.Name + " removes " + amount + " " + animalType + " from field " + targetField);
                MainGameScreenManager._.UpdateHUDInfos(true);

                var isAi = (game.IsLocal && game.AiPlayers.Contains(playerId)) || (AIHolderBase<IAIObject<IabvAI>, IabvAI>._.AlwaysAI && game.LocalPlayers.Contains(playerId));
                // Once the game has ended, nobody is asked for anything more.
                if (isAi && !game.Data.MetaGameInfos.GameEnded)
                {
                    var ai = AIHolderBase<IAIObject<IabvAI>, IabvAI>._.SelectedAI(playerId == game.Data.PlayerOneID ? 0 : 1);
                    var phase = game.Data.GamePhase;
                    if (phase == GamePhase.Breed1 || phase == GamePhase.Breed2 || phase == GamePhase.ExtraBreed)
                    {
                        ai.AI.DoBreedingPhase(game.Data, player, MessageManager._);
                    }
                    else
                    {
                        ai.AI.DoActionDone(game.Data, player, MessageManager._);
                    }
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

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
    /// Shows animals placed on a farm field. When an AI placed them itself, the AI goes on placing:
    /// in breeding as in its breeding turn, otherwise as at the end of its action. Animals the logic
    /// placed by itself need no answer.
    /// </summary>
    public class DisplayAnimalPlacedCommand : ICommand
    {
        private Guid playerId;
        private AnimalType animalType;
        private int targetField;
        private int amount;
        private bool autoplaced;

        public DisplayAnimalPlacedCommand(Guid playerId, AnimalType animalType, int targetField, int amount, bool autoplaced)
        {
            this.playerId = playerId;
            this.animalType = animalType;
            this.targetField = targetField;
            this.amount = amount;
            this.autoplaced = autoplaced;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
                var player = game.Data.Players[playerId];
                Debug.Log(player.Name + " places " + amount + " " + animalType + " on field " + targetField);
                MainGameScreenManager._.UpdateHUDInfos(true);

                if (!autoplaced)
                    ContinuePlacing(game, player);

                def.Resolve();
            }
            catch (Exception e)
            {
                def.Reject(e);
            }
            return def.Promise();
        }

        /// <summary>
        /// An AI that moved animals itself goes on placing: in breeding as in its breeding turn,
        /// otherwise as at the end of its action. Once the game has ended, nobody is asked.
        /// </summary>
        internal static void ContinuePlacing(GameData<Game, Player, Statistics> game, Player player)
        {
            var isAi = (game.IsLocal && game.AiPlayers.Contains(player.Id)) || (AIHolderBase<IAIObject<IabvAI>, IabvAI>._.AlwaysAI && game.LocalPlayers.Contains(player.Id));
            if (!isAi || game.Data.MetaGameInfos.GameEnded)
                return;
            var ai = AIHolderBase<IAIObject<IabvAI>, IabvAI>._.SelectedAI(player.Id == game.Data.PlayerOneID ? 0 : 1);
            var phase = game.Data.GamePhase;
            if (phase == GamePhase.Breed1 || phase == GamePhase.Breed2 || phase == GamePhase.ExtraBreed)
                ai.AI.DoBreedingPhase(game.Data, player, MessageManager._);
            else
                ai.AI.DoActionDone(game.Data, player, MessageManager._);
        }
    }
}

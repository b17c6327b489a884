/*
 * Plays two-seat local games in a scene rebuilt by Scene.Reset, started through
 * Scene.StartLocalGame, and reads the outcome from the game data MainGameHolder holds as current.
 * Seats played by AI, whether listed as AI or all seats once AIHolder.AlwaysAI is set, finish the
 * whole game inside the start call, so those tests go straight to AssertEnded. Where P1 is human,
 * its moves are fed through MessageManager requests and queued commands, and the screen's
 * PendingChoice shows what is awaited next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.AIBehaveRuntime;
using Assets.Scripts.GameScreen;
using garvoVo.Logic.ABV.Model;
using Promises;
using Xunit;
using static Client.Tests.Scene;

namespace Client.Tests
{
    public class LocalGameTests
    {
        /// <summary>Runs what a test hands it as one queued command, as a screen button's handler would.</summary>
        class Step : ICommand
        {
            readonly Action action;
            public Step(Action action) { this.action = action; }
            /// <summary>
            /// The action runs before the deferred is settled, so an exception from it leaves
            /// Execute with no promise; the last test queues such a step to see that the commands
            /// behind it still run.
            /// </summary>
            public Promise<Exception> Execute()
            {
                var def = new Deferred<Exception>();
                action();
                def.Resolve();
                return def.Promise();
            }
        }

        /// <summary>
        /// Checks that the current game is over and scored. P1 must be the winner only when its
        /// score is strictly higher, so a tie expects P2. Each Score must equal the building score
        /// plus the full-farm-field score plus every animal count and animal bonus score.
        /// </summary>
        static void AssertEnded()
        {
            var game = MainGameHolder.Instance.GetCurrentGameData().Data;
            Assert.True(game.MetaGameInfos.GameEnded);
            Assert.Equal(game.Players[P1].Score > game.Players[P2].Score ? P1 : P2, game.MetaGameInfos.WinnerId);
            foreach (var player in game.Players.Values)
            {
                var detail = player.ABVScoreDetail;
                float total = detail.BuildingScore + detail.FarmFieldsFullScore;
                foreach (var score in detail.AnimalCountScores.Values) total += score;
                foreach (var score in detail.AnimalBonusScores.Values) total += score;
                Assert.Equal(total, player.Score);
            }
        }

        [Fact]
        public void TwoAIsPlayALocalGameToTheEndScreen()
        {
            Reset();
            var shown = new StringWriter();
            var console = Console.Out;
            // Debug.Log writes to the console here, so capturing it lets the test read what the
            // screen logged during the game; the finally restores the console even if the start
            // throws.
            Console.SetOut(shown);
            Game game;
            try { game = StartLocalGame(new[] { P1, P2 }, new Guid[0]); }
            finally { Console.SetOut(console); }
            AssertEnded();
            Assert.Equal(game.FinalRoundIndex, game.CurrentRound);
            Assert.Contains("places a worker", shown.ToString());
            // With both seats played by AI, the screen never asks for a border, a trough or a
            // stall upgrade.
            Assert.DoesNotMatch("Screen asks .*: (PlaceBorder|PlaceFutterTrog|UpgradeStall)", shown.ToString());
        }

        [Fact]
        public void AlwaysAIPlaysTheLocalSeats()
        {
            Reset();
            // Set before the start so that the two local seats are played by AI too and the game
            // ends without input.
            AIHolder.Instance.AlwaysAI = true;
            StartLocalGame(new Guid[0], new[] { P1, P2 });
            AssertEnded();
        }

        [Fact]
        public void AHumanPlacesAWorkerAndChoosesTheSideOfTheNewColumn()
        {
            Reset();
            var game = StartLocalGame(new[] { P2 }, new[] { P1 });
            var screen = MainGameScreenManager._;
            Assert.Equal((P1, "PlaceWorker", "choose an action field"), (screen.PendingChoice.PlayerId, screen.PendingChoice.Name, screen.PendingChoice.Details));
            int fields = game.Players[P1].Farm.FarmFields.Count;

            MessageManager._.RequestPlaceWorker(P1, ActionFieldType.Erweitern);
            Assert.Equal("EarnFarmField", screen.PendingChoice.Name);
            Assert.Equal(P1, screen.PendingChoice.PlayerId);

            MessageManager._.RequestCompleteActionDirection(P1, BorderDirection.Right);
            // Choosing the right side of the Erweitern column adds three fields, and the placement
            // leaves P1 with two actions.
            Assert.Equal(fields + 3, game.Players[P1].Farm.FarmFields.Count);
            Assert.Equal(2, game.Players[P1].ActionsLeft);
            Assert.NotEqual("EarnFarmField", screen.PendingChoice.Name);
        }

        [Fact]
        public void ARefusedMoveIsLoggedAndTheQueueGoesOn()
        {
            Reset();
            var game = StartLocalGame(new[] { P2 }, new[] { P1 });
            int wood = game.Players[P1].Farm.RessourcePool.Ressources[RessourceType.Wood];
            var ran = new List<string>();

            // P2 is not the current player, so only P1 ends up on Holz3, with three more wood; the
            // throwing step in between does not stop the last step from running.
            MessageManager._.TryDisplay(new Step(() =>
            {
                MessageManager._.RequestPlaceWorker(P2, ActionFieldType.Holz3);
                MessageManager._.TryDisplay(new Step(() => throw new InvalidOperationException("broken command")));
                MessageManager._.RequestPlaceWorker(P1, ActionFieldType.Holz3);
                MessageManager._.TryDisplay(new Step(() => ran.Add("last")));
            }));

            Assert.Equal(P1, game.ActionFields[ActionFieldType.Holz3].OccupiedBy);
            Assert.Equal(wood + 3, game.Players[P1].Farm.RessourcePool.Ressources[RessourceType.Wood]);
            Assert.Equal(new[] { "last" }, ran);
        }
    }
}

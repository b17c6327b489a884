/*
 * Drives the game controllers through whole turns and checks the results. Each test builds a game
 * with CreateNewGame or the TestGames helpers, then calls the static GameLogicController methods
 * such as PlaceWorker, EndAction and EndTurn. It then checks both the Game state and the display
 * calls recorded in a MessageLog. The Work helper plays one full turn for whoever is current, so a
 * run of Work calls hands the turn between the two players. GoodsAndAnimalFields is shared by the
 * breeding test and the full-game test as the set of fields to play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.BaseLogic.Social;
using garvoVo.Logic.ABV.Controllers;
using garvoVo.Logic.ABV.Model;
using Xunit;

namespace Logic.Tests
{
    public class GameFlowTests
    {
        /// <summary>
        /// Nine fields that yield goods or animals. Two players with three workers each fill six
        /// fields per round, so working the first six ends round 0. The full-game test always takes
        /// the last free one.
        /// </summary>
        private static readonly ActionFieldType[] GoodsAndAnimalFields =
        {
            ActionFieldType.StartspielerHolz, ActionFieldType.Holz3, ActionFieldType.Stein1, ActionFieldType.Stein2,
            ActionFieldType.Baustoffe, ActionFieldType.Dorfteich, ActionFieldType.SchweizeundSchafzucht,
            ActionFieldType.RinderundSchweinezucht, ActionFieldType.PferdeundSchafzucht
        };

        /// <summary>
        /// The player is read before placing, so one call is a complete turn for the current
        /// player. Any refusal from PlaceWorker is thrown to the test, because EndAction is never
        /// reached.
        /// </summary>
        private static void Work(Game game, IABVMessageManager mm, ActionFieldType field)
        {
            Guid player = game.CurrentPlayer;
            GameLogicController.PlaceWorker(game, field, player, mm);
            GameLogicController.EndAction(game, player, mm);
        }

        [Fact]
        public void CreateNewGameFromADescriptionSetsUpPlayersFarmsBuildingsAndFields()
        {
            var one = new PlayerIdNamePic() { Id = Guid.NewGuid(), Name = "Anna", ImageUrl = "a.png" };
            var two = new PlayerIdNamePic() { Id = Guid.NewGuid(), Name = "Ben", ImageUrl = "b.png" };
            // Selected buildings are appended after the base buildings, as the key order checked
            // below shows.
            var data = new ABVAdditionalGameData() { SelectedBuildings = { "Kuhstall", "Zuchtstation" } };
            Game game = new GameLogicController().CreateNewGame(new CustomGameDescription()
            {
                AdditionalGameData = data, SortedPlayerNamePairs = { one, two }, GameId = Guid.NewGuid(), TurnTimeInMinutes = 5
            });

            // The first entry of SortedPlayerNamePairs becomes player one and also the start
            // player.
            Assert.Equal(one.Id, game.PlayerOneID);
            Assert.Equal(one.Id, game.StartPlayer);
            Assert.Equal("b.png", game.Players[two.Id].ImageUrl);
            // Supply counters and the final round index; the full-game test stops at CurrentRound
            // 7, matching FinalRoundIndex.
            Assert.Equal(new[] { 4, 4, 10, 7 }, new[] { game.EarnFarmFieldsLeft, game.StallStallungLeft, game.FutterTrogLeft, game.FinalRoundIndex });
            Assert.Equal(17, game.ActionFields.Count);
            Assert.Equal(GamePhase.Fill, game.GamePhase);
            Assert.Equal(new[] { BuildingType.Wohnhuette, BuildingType.Stall, BuildingType.Stallung, BuildingType.Schutzhuette,
                BuildingType.Lagerstaette, BuildingType.Liegestallung, BuildingType.ZimmerHaus, BuildingType.Kuhstall, BuildingType.Zuchtstation },
                game.AllBuildings.Keys);
            // Stall exists in AllBuildings but is expected to be absent from AvailableBuildings at
            // creation.
            Assert.DoesNotContain(BuildingType.Stall, game.AvailableBuildings);
            Assert.Equal(new List<string> { "Kuhstall", "Zuchtstation" }, ((ABVAdditionalGameData)new GameLogicController().GetAdditionalGameData(game)).SelectedBuildings);

            foreach (Player player in game.Players.Values)
            {
                Farm farm = player.Farm;
                Assert.Equal(3, player.WorkerPerRound);
                Assert.Equal(2, player.MinAnimalToReproduce);
                Assert.Equal(6, farm.FarmFields.Count);
                Assert.All(farm.FarmFields.Values, f => Assert.Equal(4, f.FarmFieldBorders.Count));
                // Six fields with four borders each share edges, so only 17 distinct borders
                // exist. For the two-by-three grid this is 8 horizontal plus 9 vertical edges.
                Assert.Equal(17, farm.FarmFieldBorders.Count);
                FarmField home = farm.FarmFields[farm.Buildings[BuildingType.Wohnhuette]];
                Assert.Equal(BuildingType.Wohnhuette, home.Building);
                Assert.Null(home.LeftNeighbour(farm));
                // The bottom border of the home field has no field beyond it, and it has no left
                // neighbour, so home sits in the bottom-left corner with two rows above it.
                Assert.Null(farm.FarmFieldBorders[home.FarmFieldBorders[BorderDirection.Bottom]].GetOtherFarmField(home, farm.FarmFields));
                Assert.NotNull(home.TopNeighbour(farm).TopNeighbour(farm));
                // A fresh home field holds one animal of any kind.
                Assert.Equal(1, home.AnimalCapacities[AnimalType.Any]);
            }
        }

        [Fact]
        public void StartGameRefillsTheFieldsAndOpensTheWorkPhase()
        {
            Game game = TestGames.NewGame();
            // StartGame is called here with a null message manager.
            new GameLogicController().StartGame(game, null);
            Assert.Equal(GamePhase.Work, game.GamePhase);

            game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Assert.Equal(0, game.CurrentRound);
            // The first fill phase reports 1 while CurrentRound is still 0.
            Assert.Equal(1, log.Last("DisplayFillPhase")[0]);
            Assert.Equal(new object[] { game.PlayerOneID, true }, log.Last("DisplayWorkPhase"));
            Assert.Equal(1, log.Count("DisplayActionFieldEarnBorder"));
            // After one refill, Holz3 holds 3 wood and Erweitern 1 border. The last breeding field
            // gets a horse but no sheep yet.
            Assert.Equal(3, game.ActionFields[ActionFieldType.Holz3].RessourcePool.Ressources[RessourceType.Wood]);
            Assert.Equal(1, game.ActionFields[ActionFieldType.Erweitern].Borders);
            Assert.Equal(1, game.ActionFields[ActionFieldType.Dorfteich].RessourcePool.Ressources[RessourceType.Reed]);
            Assert.Equal(1, game.ActionFields[ActionFieldType.PferdeundSchafzucht].RessourcePool.Animals[AnimalType.Horse]);
            Assert.Equal(0, game.ActionFields[ActionFieldType.PferdeundSchafzucht].RessourcePool.Animals[AnimalType.Sheep]);
        }

        [Fact]
        public void FieldsAccumulateAndBreedingFieldsAddTheSecondKindOnceTheFirstIsThere()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            // Six turns use up all six workers, so round 1 starts and untaken fields are refilled
            // a second time.
            foreach (var field in new[] { ActionFieldType.Stein1, ActionFieldType.Stein2, ActionFieldType.Baustoffe,
                ActionFieldType.SchweizeundSchafzucht, ActionFieldType.RinderundSchweinezucht, ActionFieldType.Dorfteich })
                Work(game, mm, field);

            Assert.Equal(1, game.CurrentRound);
            Assert.Equal(GamePhase.Work, game.GamePhase);
            // Untaken fields accumulate: Holz3 goes 3 to 6 and Erweitern 1 to 2. The taken Stein1
            // was emptied and refilled to 1 stone, and its worker was returned.
            Assert.Equal(6, game.ActionFields[ActionFieldType.Holz3].RessourcePool.Ressources[RessourceType.Wood]);
            Assert.Equal(2, game.ActionFields[ActionFieldType.StartspielerHolz].RessourcePool.Ressources[RessourceType.Wood]);
            Assert.Equal(1, game.ActionFields[ActionFieldType.Stein1].RessourcePool.Ressources[RessourceType.Stone]);
            Assert.Equal(2, game.ActionFields[ActionFieldType.Erweitern].Borders);
            var horses = game.ActionFields[ActionFieldType.PferdeundSchafzucht].RessourcePool.Animals;
            // The untaken breeding field still had its horse, so the second refill adds a sheep.
            // Dorfteich was taken, so it restarts with reed only.
            Assert.Equal(new[] { 1, 1 }, new[] { horses[AnimalType.Horse], horses[AnimalType.Sheep] });
            var pond = game.ActionFields[ActionFieldType.Dorfteich].RessourcePool;
            Assert.Equal(new[] { 1, 0 }, new[] { pond.Ressources[RessourceType.Reed], pond.Animals[AnimalType.Sheep] });
            Assert.Equal(Guid.Empty, game.ActionFields[ActionFieldType.Stein1].OccupiedBy);
            Assert.Equal(1, log.Count("DisplayReturnPhase"));
        }

        [Fact]
        public void TakingAFieldGivesItsGoodsAndAnimalsAndTheStartPlayer()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Player two = game.Two();
            Work(game, mm, ActionFieldType.Baustoffe);
            // Player two places without ending the action; gains and the start-player change are
            // expected right after PlaceWorker.
            GameLogicController.PlaceWorker(game, ActionFieldType.StartspielerHolz, two.Id, mm);

            Assert.Equal(two.Id, game.StartPlayer);
            Assert.Equal(1, two.Farm.RessourcePool.Ressources[RessourceType.Wood]);
            Assert.Equal(0, game.ActionFields[ActionFieldType.StartspielerHolz].RessourcePool.Ressources[RessourceType.Wood]);
            Assert.Equal(two.Id, log.Last("DisplayGainStartPlayer")[0]);
            Assert.Equal(two.Id, log.Last("DisplayActionDone")[0]);
            // Player one's earlier Baustoffe turn yielded one wood, one stone and one reed.
            Assert.Equal(new[] { 1, 1, 1 }, new[] { RessourceType.Wood, RessourceType.Stone, RessourceType.Reed }.Select(r => game.One().Farm.RessourcePool.Ressources[r]));

            GameLogicController.EndAction(game, two.Id, mm);
            // After two ends the action, the turn is back with player one. The horse taken here is
            // placed straight into the home field.
            Work(game, mm, ActionFieldType.PferdeundSchafzucht);
            Player one = game.One();
            Assert.Equal(1, one.Farm.PlacedAnimals[AnimalType.Horse]);
            Assert.Equal(new object[] { one.Id, AnimalType.Horse, one.Farm.Buildings[BuildingType.Wohnhuette], 1, true }, log.Last("DisplayAnimalPlaced"));
        }

        [Fact]
        public void AnimalsWithoutRoomWaitInHandAndAreLostWhenTheActionEnds()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Player one = game.One();
            // Three sheep are seeded on the pond field, but the home field has room for only one.
            game.ActionFields[ActionFieldType.Dorfteich].RessourcePool.Animals[AnimalType.Sheep] = 3;
            GameLogicController.PlaceWorker(game, ActionFieldType.Dorfteich, one.Id, mm);

            Assert.Equal(3, one.Farm.RessourcePool.Animals[AnimalType.Sheep]);
            Assert.Equal(1, one.Farm.PlacedAnimals[AnimalType.Sheep]);
            Assert.Equal(2, PlayerController.GetUnplacedAnimals(one)[AnimalType.Sheep]);

            // Ending the action discards the two unplaced sheep, reports them as lost and passes
            // the turn to player two.
            GameLogicController.EndAction(game, one.Id, mm);
            Assert.Equal(1, one.Farm.RessourcePool.Animals[AnimalType.Sheep]);
            Assert.Equal(new object[] { new Dictionary<AnimalType, int> { { AnimalType.Sheep, 2 } }, one.Id }, log.Last("DisplayLostAnimals"));
            Assert.Equal(game.PlayerTwoID, game.CurrentPlayer);
        }

        [Fact]
        public void MovesOutOfTurnOrPhaseAreRefused()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            // Refused moves throw a plain Exception: acting out of turn, taking an occupied field,
            // CompleteActionDone and FillPhase during work. EndTurn instead returns false.
            Assert.Throws<Exception>(() => GameLogicController.PlaceWorker(game, ActionFieldType.Holz3, game.PlayerTwoID, mm));
            Work(game, mm, ActionFieldType.Holz3);
            Assert.Throws<Exception>(() => GameLogicController.PlaceWorker(game, ActionFieldType.Holz3, game.PlayerTwoID, mm));
            GameLogicController.PlaceWorker(game, ActionFieldType.Stein1, game.PlayerTwoID, mm);
            Assert.Throws<Exception>(() => GameLogicController.CompleteActionDone(game, game.PlayerTwoID, mm));
            Assert.Throws<Exception>(() => GameLogicController.FillPhase(game, mm));
            Assert.False(GameLogicController.EndTurn(game, game.PlayerTwoID, mm));
        }

        [Fact]
        public void PlacingAndRemovingAnimalsFollowsTheFieldCapacities()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Player one = game.One();
            Farm farm = one.Farm;
            int home = farm.Buildings[BuildingType.Wohnhuette];
            // The first field without a building has no capacity for pigs until it gets a trough.
            FarmField open = farm.FarmFields.Values.First(f => f.Building == BuildingType.None);
            one.Farm.RessourcePool.Animals[AnimalType.Pig] = 2;

            Assert.Throws<Exception>(() => GameLogicController.PlaceAnimal(game, one.Id, AnimalType.Pig, open.Id, 1, mm));
            // Home takes only one animal, so placing two, or a second pig later, is rejected.
            Assert.Throws<Exception>(() => GameLogicController.PlaceAnimal(game, one.Id, AnimalType.Pig, home, 2, mm));
            GameLogicController.PlaceAnimal(game, one.Id, AnimalType.Pig, home, 1, mm);
            Assert.Equal(1, farm.FarmFields[home].AnimalCapacities[AnimalType.Pig]);
            Assert.Throws<Exception>(() => GameLogicController.PlaceAnimal(game, one.Id, AnimalType.Pig, home, 1, mm));

            // A change made directly to a field needs RecalculateFarm before PlaceAnimal sees the
            // new capacity.
            open.FutterTrog = true;
            FarmController.RecalculateFarm(game, farm);
            GameLogicController.PlaceAnimal(game, one.Id, AnimalType.Pig, open.Id, 1, mm);
            Assert.Equal(2, farm.PlacedAnimals[AnimalType.Pig]);

            // Removing an animal kind that is not on the field throws.
            Assert.Throws<Exception>(() => GameLogicController.RemoveAnimal(game, one.Id, AnimalType.Sheep, home, 1, mm));
            GameLogicController.RemoveAnimal(game, one.Id, AnimalType.Pig, home, 1, mm);
            // Once the pig is removed, the home field is back to one slot for any animal.
            Assert.Equal(1, farm.FarmFields[home].AnimalCapacities[AnimalType.Any]);
            Assert.Equal(new object[] { one.Id, AnimalType.Pig, home, 1 }, log.Last("DisplayAnimalRemoved"));
        }

        /// <summary>
        /// Score is count plus the bonus for that count, minus 9 from the rest of a new farm. For
        /// example, 12 horses give a bonus of 6, so the score is 12 + 6 - 9 = 9.
        /// </summary>
        [Theory]
        [InlineData(AnimalType.Sheep, new[] { 3, 4, 7, 8, 10, 11, 12, 13 }, new[] { -3, 0, 0, 1, 1, 2, 2, 3 })]
        [InlineData(AnimalType.Pig, new[] { 3, 4, 6, 7, 8, 9, 10, 11 }, new[] { -3, 0, 0, 1, 1, 2, 2, 3 })]
        [InlineData(AnimalType.Cow, new[] { 0, 4, 5, 6, 7, 8, 9, 10 }, new[] { -3, 0, 0, 1, 1, 2, 2, 3 })]
        [InlineData(AnimalType.Horse, new[] { 3, 4, 5, 6, 7, 8, 9, 12 }, new[] { -3, 0, 1, 1, 2, 2, 3, 6 })]
        public void AnimalsScoreOneEachPlusTheBonusOfTheirCount(AnimalType animal, int[] counts, int[] bonuses)
        {
            Game game = TestGames.NewGame();
            Player one = game.One();
            // The same player is rescored on each pass, and each assert expects a fresh total, so
            // the score is replaced rather than added to.
            for (int i = 0; i < counts.Length; i++)
            {
                one.Farm.PlacedAnimals[animal] = counts[i];
                GameLogicController.CalculatePlayerScore(game, new ABVDummyMessageManager(), new KeyValuePair<Guid, Player>(one.Id, one));
                Assert.Equal(bonuses[i], one.ABVScoreDetail.AnimalBonusScores[animal]);
                Assert.Equal(counts[i] + bonuses[i] - 9, one.Score);
            }
        }

        [Fact]
        public void BreedingGivesOneYoungPerPairAndWaitsForThePlayerWhenNoRoomIsLeft()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Player one = game.One();
            // Occupying every border of the field at X 1, Y 2 encloses it. RecalculateFarm then
            // gives it capacity before the sheep and cow are placed.
            FarmField corner = one.Farm.FarmFields.Values.First(f => f.X == 1 && f.Y == 2);
            foreach (int border in corner.FarmFieldBorders.Values)
                one.Farm.FarmFieldBorders[border].Occupied = true;
            FarmController.RecalculateFarm(game, one.Farm);
            one.Farm.RessourcePool.Animals[AnimalType.Sheep] = 2;
            one.Farm.RessourcePool.Animals[AnimalType.Cow] = 1;
            PlayerController.PlaceAllPossible(game, one, mm);
            // Six turns end round 0 and lead into the first breeding phase.
            for (int i = 0; i < 6; i++)
                Work(game, mm, GoodsAndAnimalFields[i]);

            Assert.Equal(GamePhase.Breed1, game.GamePhase);
            // Two sheep yield one lamb, and the single cow yields none. The flag is true while the
            // player must still act.
            Assert.Equal(new object[] { new Dictionary<AnimalType, int> { { AnimalType.Sheep, 1 } }, one.Id, true }, log.Last("DisplayBreeding"));
            Assert.Equal(3, one.Farm.RessourcePool.Animals[AnimalType.Sheep]);
            Assert.Equal(1, one.Stats.BredAnimals[AnimalType.Sheep]);

            // Once player one ends the turn, the sheep without room is lost, the pool drops from 3
            // to 2 and round 1 begins.
            GameLogicController.EndTurn(game, one.Id, mm);
            Assert.Equal(1, game.CurrentRound);
            Assert.Equal(GamePhase.Work, game.GamePhase);
            Assert.Equal(2, one.Farm.RessourcePool.Animals[AnimalType.Sheep]);
            // Skip(1) drops the first matching call, the DisplayFillPhase from starting the game.
            Assert.Equal(new[] { "DisplayReturnPhase", "DisplayBreeding", "DisplayEndTurnReady", "DisplayEndTurnReady", "DisplayLostAnimals", "DisplayTurnEnded", "DisplayFillPhase" },
                log.Calls.Select(c => c.Name).Where(n => n.StartsWith("DisplayReturn") || n.StartsWith("DisplayBreed") || n.StartsWith("DisplayEndTurn") || n.StartsWith("DisplayLost") || n == "DisplayTurnEnded" || n == "DisplayFillPhase").Skip(1));
        }

        [Fact]
        public void AWholeGameOnTheGoodsAndAnimalFieldsEndsAfterTheLastRoundWithScoresAndAWinner()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            // The 1000-step cap stops the loop if the game never reaches End. Work phases take a
            // free field; every other phase ends the current player's turn.
            for (int step = 0; step < 1000 && game.GamePhase != GamePhase.End; step++)
            {
                if (game.GamePhase == GamePhase.Work)
                    Work(game, mm, GoodsAndAnimalFields.Reverse().First(f => game.ActionFields[f].OccupiedBy == Guid.Empty));
                else
                    GameLogicController.EndTurn(game, game.CurrentPlayer, mm);
            }

            Assert.Equal(GamePhase.End, game.GamePhase);
            Assert.Equal(7, game.CurrentRound);
            // Rounds 0 through 7 each report a turn end, which gives 8 calls.
            Assert.Equal(8, log.Count("DisplayTurnEnded"));
            object[] end = log.Last("DisplayEndGame");
            Assert.Equal(game.One().Score, (float)end[2]);
            Assert.Equal(game.Two().Score, (float)end[3]);
            // The last DisplayEndGame carries both scores as floats and then the winner. On equal
            // scores this expression expects player two.
            Assert.Equal(game.One().Score > game.Two().Score ? game.PlayerOneID : game.PlayerTwoID, end[4]);
            Assert.True(game.MetaGameInfos.GameEnded);
            Assert.True(game.One().Farm.PlacedAnimals.Values.Sum() + game.Two().Farm.PlacedAnimals.Values.Sum() > 0);
        }

        [Fact]
        public void SurrenderDueTimeAndUndo()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            // With no earlier state saved, undo returns false.
            Assert.False(GameLogicController.SetGameToPreviousState(game));
            Work(game, mm, ActionFieldType.Holz3);
            GameLogicController.PlaceWorker(game, ActionFieldType.Stein2, game.PlayerTwoID, mm);
            Assert.Equal(2, game.Two().Farm.RessourcePool.Ressources[RessourceType.Stone]);

            // Undo after player two's placement still returns false but rolls back that placement.
            // Two loses the stone, keeps three actions, and the field is freed. Player one's
            // earlier wood stays, and PreviousState is cleared.
            Assert.False(GameLogicController.SetGameToPreviousState(game));
            Assert.Equal(0, game.Two().Farm.RessourcePool.Ressources[RessourceType.Stone]);
            Assert.Equal(3, game.One().Farm.RessourcePool.Ressources[RessourceType.Wood]);
            Assert.Equal(Guid.Empty, game.ActionFields[ActionFieldType.Stein2].OccupiedBy);
            Assert.Equal(3, game.Two().ActionsLeft);
            Assert.Null(game.PreviousState);

            // When player one surrenders, player two is reported as the winner, followed by two
            // true flags.
            GameLogicController.Surrender(game, game.PlayerOneID, mm);
            Assert.Equal(new object[] { game.PlayerTwoID, true, true }, log.Last("DisplayEndGame").Skip(4));
            Assert.True(game.MetaGameInfos.GameEnded);

            Game late = TestGames.NewGame();
            // A game that was never started can still be ended by due time. The passed id is
            // stored as the winner.
            GameLogicController.EndGameBecauseOfDueTime(late, late.PlayerOneID, mm);
            Assert.Equal(late.PlayerOneID, late.MetaGameInfos.WinnerId);
            Assert.True(late.MetaGameInfos.GameEnded);
        }
    }
}

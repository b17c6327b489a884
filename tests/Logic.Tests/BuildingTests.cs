/*
 * Checks what buildings do in the game logic, without the client. Each test starts a game with
 * TestGames.Started for the named buildings and gets a message manager whose calls land in a
 * MessageLog. It then drives play through GameLogicController and reads both the game state and
 * the logged calls, by name and argument position. The helpers build farms by hand: Put places a
 * building without cost or effects, Build also runs its effects, Give adds and places animals, and
 * Fence closes every border of the given fields. Work and WorkPhase move rounds on through
 * goods-only fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.ABV.Controllers;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Model.Actions;
using Xunit;

namespace Logic.Tests
{
    public class BuildingTests
    {
        /// <summary>Fields that give goods only, enough for both players' workers of a round.</summary>
        private static readonly ActionFieldType[] GoodsFields =
        {
            ActionFieldType.Holz3, ActionFieldType.Stein1, ActionFieldType.Stein2, ActionFieldType.Baustoffe,
            ActionFieldType.Dorfteich, ActionFieldType.StartspielerHolz
        };

        /// <summary>
        /// Places the current player's worker and ends the action at once, so the next player or
        /// the next phase comes as the logic decides.
        /// </summary>
        private static void Work(Game game, IABVMessageManager mm, ActionFieldType field)
        {
            Guid player = game.CurrentPlayer;
            GameLogicController.PlaceWorker(game, field, player, mm);
            GameLogicController.EndAction(game, player, mm);
        }

        /// <summary>Places the workers left on free goods fields until this round's work phase is over.</summary>
        private static void WorkPhase(Game game, IABVMessageManager mm)
        {
            // Stops when the phase leaves Work, as when a building asks something before breeding,
            // or when a new round begins. Each step takes the first free field in GoodsFields
            // order, and First would throw if all six were taken.
            int round = game.CurrentRound;
            while (game.GamePhase == GamePhase.Work && game.CurrentRound == round)
                Work(game, mm, GoodsFields.First(f => game.ActionFields[f].OccupiedBy == Guid.Empty));
        }

        /// <summary>
        /// Finds the player's farm field at the given coordinates; First throws if there is none.
        /// </summary>
        private static FarmField At(Player player, int x, int y) => player.Farm.FarmFields.Values.First(f => f.X == x && f.Y == y);

        /// <summary>Puts the building on the field, as its placement does.</summary>
        private static void Put(Game game, Player player, BuildingType type, FarmField field)
        {
            // No cost is paid and no on-build action runs. The building leaves the game's supply,
            // and the farm is recalculated so that its derived values take the building into
            // account.
            field.Building = type;
            player.Farm.Buildings[type] = field.Id;
            game.AvailableBuildings.Remove(type);
            FarmController.RecalculateFarm(game, player.Farm);
        }

        /// <summary>Puts the building on the field and runs its effects on building.</summary>
        private static void Build(Game game, Player player, BuildingType type, FarmField field, IABVMessageManager mm)
        {
            Put(game, player, type, field);
            // The first on-build action runs now, and the rest are queued on the player's round
            // description to follow it; a building with no on-build actions cannot go through
            // here, since actions[0] needs one.
            List<IAction> actions = game.AllBuildings[type].OnBuildActions;
            game.PlayerRoundDescriptions[player.Id].EnqueuedActions.AddRange(actions.Skip(1));
            ActionController.CheckAndExecuteAction(actions[0], game, player, mm);
        }

        private static void Give(Game game, Player player, AnimalType animal, int amount, FarmField field, IABVMessageManager mm)
        {
            // PlaceAnimal places animals the player owns, so the pool is raised by the same amount
            // first; the field must have room for them.
            player.Farm.RessourcePool.Animals[animal] += amount;
            GameLogicController.PlaceAnimal(game, player.Id, animal, field.Id, amount, mm);
        }

        private static void Fence(Game game, Player player, params FarmField[] fields)
        {
            // Occupies every border of each field, where a border shared by two given fields is
            // simply set twice, then recalculates the farm so that the fences count.
            foreach (FarmField field in fields)
                foreach (int border in field.FarmFieldBorders.Values)
                    player.Farm.FarmFieldBorders[border].Occupied = true;
            FarmController.RecalculateFarm(game, player.Farm);
        }

        [Fact]
        public void HofladenMustBorderTheRoadAndGivesAChosenMaterialAndAnimal()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm, "Hofladen");
            Player one = game.One();
            // One wood makes Hofladen buildable here, and with a stall on (1,0) it no longer is,
            // so (1,0) is the only place it may go on this farm.
            one.Farm.RessourcePool.Ressources[RessourceType.Wood] = 1;
            Assert.True(BuildingController.CanBuild(game, one, BuildingType.Hofladen));
            At(one, 1, 0).Building = BuildingType.Stall;
            Assert.False(BuildingController.CanBuild(game, one, BuildingType.Hofladen));
            At(one, 1, 0).Building = BuildingType.None;

            Build(game, one, BuildingType.Hofladen, At(one, 1, 0), mm);
            Assert.Equal(new object[] { one.Id }, log.Last("InteractionPlayerEarnChosenRessource"));
            // Reed is refused as the chosen material, and Iron is accepted, giving one iron.
            Assert.Throws<Exception>(() => GameLogicController.CompleteActionChooseRessource(game, one.Id, RessourceType.Reed, mm));
            GameLogicController.CompleteActionChooseRessource(game, one.Id, RessourceType.Iron, mm);
            Assert.Equal(1, one.Farm.RessourcePool.Ressources[RessourceType.Iron]);
            Assert.Equal(new Dictionary<RessourceType, int> { { RessourceType.Iron, 1 } }, log.Last("DisplayPlayerEarnRessource")[0]);

            // Next an animal of any of the four kinds is offered, and the chosen sheep is placed
            // at once before the action is done.
            Assert.Equal(new List<AnimalType> { AnimalType.Sheep, AnimalType.Pig, AnimalType.Cow, AnimalType.Horse }, log.Last("InteractionPlayerChoseAnimal")[0]);
            GameLogicController.CompleteActionChooseAnimal(game, one.Id, AnimalType.Sheep, mm);
            Assert.Equal(1, one.Farm.PlacedAnimals[AnimalType.Sheep]);
            Assert.Equal(one.Id, log.Last("DisplayActionDone")[0]);
        }

        [Fact]
        public void ScoreActionsAddToTheBuildingScoreAtTheEndWithoutActionDone()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm, "KleinerAnbau", "Kuhstall", "Landsitz", "Blockhuette");
            // With the final round index at zero, the first work phase ends the game and scoring
            // runs.
            game.FinalRoundIndex = 0;
            Player one = game.One(), two = game.Two();
            Put(game, one, BuildingType.KleinerAnbau, At(one, 1, 0));
            Put(game, one, BuildingType.Landsitz, At(one, 1, 1));
            Put(game, one, BuildingType.Lagerstaette, At(one, 0, 2));
            Put(game, two, BuildingType.Kuhstall, At(two, 1, 0));
            Put(game, two, BuildingType.Blockhuette, At(two, 1, 1));
            two.Farm.RessourcePool.Animals[AnimalType.Cow] = 11;
            two.Farm.PlacedAnimals[AnimalType.Cow] = 11;
            two.Farm.RessourcePool.Ressources[RessourceType.Wood] = 3;

            WorkPhase(game, mm);

            Assert.True(game.MetaGameInfos.GameEnded);
            // After the last turn end, the score actions log no action-done call.
            int end = log.Calls.FindLastIndex(c => c.Name == "DisplayTurnEnded");
            Assert.DoesNotContain(log.Calls.Skip(end), c => c.Name == "DisplayActionDone");
            // goods is a float, so goods / 2 keeps a half: seven goods give 3.5.
            float goods = one.Farm.RessourcePool.Ressources.Values.Sum();
            Assert.Contains(log.Calls, c => c.Name == "DisplayPlayerEarnScorePerRessource" && c.Args.SequenceEqual(new object[] { one.Id, goods / 2 }));
            Assert.Contains(log.Calls, c => c.Name == "DisplayPlayerEarnScorePerRessource" && c.Args.SequenceEqual(new object[] { two.Id, 4f }));
            Assert.Equal(new object[] { one.Id, 4 }, log.Last("DisplayPlayerEarnScorePerNeighbourFieldWithBuildingAction"));
            Assert.Equal(new object[] { two.Id, 4 }, log.Last("DisplayPlayerEarnScoreByMinAnimalsAction"));
            // The row penalty logs the player, then 2 and 4, then the ids of the row's fields
            // (0,0) and (1,0), sorted so that only which fields they are counts.
            object[] row = log.Last("DisplayPlayerLostScorePerBuildingInRowAction");
            Assert.Equal(new object[] { one.Id, 2, 4 }, row.Take(3));
            Assert.Equal(new[] { At(one, 0, 0).Id, At(one, 1, 0).Id }, ((List<int>)row[3]).OrderBy(id => id));

            // Lagerstaette goods/2 + KleinerAnbau 4 + Landsitz 7 - 4; Kuhstall 4 + Blockhuette 4.
            Assert.Equal(goods / 2 + 7, one.ABVScoreDetail.BuildingScore);
            Assert.Equal(8, two.ABVScoreDetail.BuildingScore);
        }

        [Fact]
        public void BesamungsstationBreedsFromOneAnimalAndGestuetLetsFreeNeighboursHoldHorses()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm, "Besamungsstation", "Gestuet");
            Player one = game.One();
            // Besamungsstation lowers the number of animals needed to breed to one.
            Build(game, one, BuildingType.Besamungsstation, At(one, 0, 2), mm);
            Assert.Equal(new object[] { one.Id, 1 }, log.Last("DisplaySetMinAnimalToReproduce"));
            GameLogicController.EndAction(game, one.Id, mm);

            Build(game, one, BuildingType.Gestuet, At(one, 1, 0), mm);
            FarmField neighbour = At(one, 1, 1);
            // Gestuet's display lists only the free neighbour (1,1), which gains room for two
            // horses.
            var changed = (Dictionary<int, Dictionary<AnimalType, int>>)log.Last("DisplayAddAnimalCapacitiesToFreeNeighboursAction")[1];
            Assert.Equal(new[] { neighbour.Id }, changed.Keys);
            Assert.Equal(new Dictionary<AnimalType, int> { { AnimalType.Horse, 2 } }, changed[neighbour.Id]);
            GameLogicController.EndAction(game, one.Id, mm);

            FarmController.RecalculateFarm(game, one.Farm);
            Assert.Equal(2, neighbour.AnimalCapacities[AnimalType.Horse]);
            // The new room is for horses only and for at most two: a sheep is refused, and so are
            // three horses, while one horse goes in.
            one.Farm.RessourcePool.Animals[AnimalType.Sheep] = 1;
            Assert.Throws<Exception>(() => GameLogicController.PlaceAnimal(game, one.Id, AnimalType.Sheep, neighbour.Id, 1, mm));
            one.Farm.RessourcePool.Animals[AnimalType.Sheep] = 0;
            one.Farm.RessourcePool.Animals[AnimalType.Horse] = 3;
            Assert.Throws<Exception>(() => GameLogicController.PlaceAnimal(game, one.Id, AnimalType.Horse, neighbour.Id, 3, mm));
            one.Farm.RessourcePool.Animals[AnimalType.Horse] = 0;
            Give(game, one, AnimalType.Horse, 1, neighbour, mm);

            // At breeding the single horse breeds, since one animal now suffices, leaving two
            // placed.
            WorkPhase(game, mm);
            Assert.Contains(log.Calls, c => c.Name == "DisplayBreeding" && c.Args[1].Equals(one.Id) &&
                ((Dictionary<AnimalType, int>)c.Args[0]).SequenceEqual(new Dictionary<AnimalType, int> { { AnimalType.Horse, 1 } }));
            Assert.Equal(2, one.Farm.PlacedAnimals[AnimalType.Horse]);
        }

        [Fact]
        public void ZuchtstationBreedsItsOwnerOnceMoreAfterTheLastRound()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm, "Zuchtstation");
            // Index 1 gives two rounds.
            game.FinalRoundIndex = 1;
            Player one = game.One();
            Put(game, one, BuildingType.Zuchtstation, At(one, 1, 0));
            Fence(game, one, At(one, 1, 1), At(one, 1, 2));
            Give(game, one, AnimalType.Sheep, 2, At(one, 1, 1), mm);

            // After the first round, its breeding is the only one so far and play returns to Work.
            // After the second round the game ends with three breedings, all for player one, which
            // take the sheep from two to five.
            WorkPhase(game, mm);
            Assert.Equal(1, log.Count("DisplayBreeding"));
            Assert.Equal(GamePhase.Work, game.GamePhase);
            WorkPhase(game, mm);

            Assert.True(game.MetaGameInfos.GameEnded);
            Assert.Equal(3, log.Count("DisplayBreeding"));
            Assert.All(log.Calls.Where(c => c.Name == "DisplayBreeding"), c => Assert.Equal(one.Id, c.Args[1]));
            Assert.Equal(5, one.Farm.PlacedAnimals[AnimalType.Sheep]);
            Assert.Equal(2, log.Count("DisplayTurnEnded"));
            int extra = log.Calls.FindLastIndex(c => c.Name == "DisplayBreeding");
            // The search for P2's end-turn-ready starts after the first turn end, so it finds the
            // one in the last round, and the extra breeding must come after it.
            int secondReady = log.Calls.FindIndex(log.Calls.FindIndex(c => c.Name == "DisplayTurnEnded") + 1, c => c.Name == "DisplayEndTurnReady" && c.Args[0].Equals(game.PlayerTwoID));
            Assert.True(extra > secondReady);
        }

        [Fact]
        public void BauschreinereiGivesAnAnytimeActionThatMovesAStallOrATrough()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm, "Bauschreinerei");
            Player one = game.One();
            Build(game, one, BuildingType.Bauschreinerei, At(one, 0, 2), mm);
            // Building it gives player one a single additional action, announced with the player
            // and the action.
            OptionalAction move = one.AdditionalActions.Single();
            Assert.Equal("MoveStallOrThrough", move.LocaCode);
            Assert.Equal(new object[] { one.Id, move }, log.Last("DisplayAddActionTimeActionToPlayer"));
            GameLogicController.EndAction(game, one.Id, mm);

            // A stall with two sheep at (1,0) and a trough with a pig at (0,1) give the move
            // something to carry.
            FarmField stall = At(one, 1, 0), target = At(one, 1, 1), troughField = At(one, 0, 1);
            stall.Building = BuildingType.Stall;
            troughField.FutterTrog = true;
            FarmController.RecalculateFarm(game, one.Farm);
            Give(game, one, AnimalType.Sheep, 2, stall, mm);
            Give(game, one, AnimalType.Pig, 1, troughField, mm);

            GameLogicController.AdditionalAction(game, one.Id, "MoveStallOrThrough", mm);
            Assert.Equal(new object[] { one.Id }, log.Last("InteractionMoveStallOrThrough"));
            // A stall cannot move onto the field that holds the trough, but it can move to the
            // empty (1,1), taking its sheep along.
            Assert.Throws<Exception>(() => GameLogicController.CompleteActionMoveStallTrough(game, one.Id, stall.Id, troughField.Id, false, mm));
            GameLogicController.CompleteActionMoveStallTrough(game, one.Id, stall.Id, target.Id, false, mm);
            Assert.Equal(new object[] { one.Id, stall.Id, target.Id, false }, log.Last("DisplayMoveStallOrThrough"));
            Assert.Equal(BuildingType.Stall, target.Building);
            Assert.Equal(BuildingType.None, stall.Building);
            Assert.Equal(2, target.CurrentAnimalsPresent[AnimalType.Sheep]);
            Assert.Equal(one.Id, log.Last("DisplayActionDone")[0]);
            // Ending the anytime action leaves the work phase and player one's turn as they were.
            GameLogicController.EndAction(game, one.Id, mm);
            Assert.Equal(GamePhase.Work, game.GamePhase);
            Assert.Equal(one.Id, game.CurrentPlayer);

            // Used while Erweitern's border waits, the move leaves it waiting. The pig loses its
            // room with the trough, goes back to the hand and runs away.
            GameLogicController.PlaceWorker(game, ActionFieldType.Erweitern, one.Id, mm);
            GameLogicController.CompleteActionChooseDirection(game, one.Id, BorderDirection.Right, mm);
            GameLogicController.AdditionalAction(game, one.Id, "MoveStallOrThrough", mm);
            GameLogicController.CompleteActionMoveStallTrough(game, one.Id, troughField.Id, At(one, 1, 2).Id, true, mm);
            Assert.True(At(one, 1, 2).FutterTrog);
            Assert.False(troughField.FutterTrog);
            Assert.Equal(new object[] { one.Id, AnimalType.Pig, troughField.Id, 1 }, log.Last("DisplayAnimalRemoved"));
            // The border prompt has now been logged twice, so it is asked again after the move.
            Assert.Equal(2, log.Count("InteractionPlaceBorder"));
            GameLogicController.CompleteActionPlaceObjects(game, one.Id, new List<int> { At(one, 1, 2).FarmFieldBorders[BorderDirection.Top] }, mm);
            // Only the one chosen border, the top one of (1,2), becomes occupied.
            Assert.Single(one.Farm.FarmFieldBorders.Values, b => b.Occupied);
            GameLogicController.EndAction(game, one.Id, mm);
            Assert.Equal(0, one.Farm.RessourcePool.Animals[AnimalType.Pig]);
        }

        [Fact]
        public void KehlhofTradesBeforeTheFirstBreedingAndTischlereiOffersATroughBeforeTheSecond()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm, "Kehlhof", "Tischlerei");
            Player one = game.One();
            Put(game, one, BuildingType.Kehlhof, At(one, 0, 1));
            Put(game, one, BuildingType.Tischlerei, At(one, 0, 2));
            // Two sheep at (0,1) and a pig at (0,0) give two kinds of animal to trade.
            Give(game, one, AnimalType.Sheep, 2, At(one, 0, 1), mm);
            Give(game, one, AnimalType.Pig, 1, At(one, 0, 0), mm);

            WorkPhase(game, mm);
            Assert.Equal(GamePhase.BeforeFirstBreeding1, game.GamePhase);
            Assert.Equal(new object[] { "OptionalKehlhof", one.Id }, log.Last("InteractionOptional"));
            GameLogicController.CompleteActionOptional(game, one.Id, true, mm);
            // After accepting, both kinds are offered for payment; once a sheep is paid only the
            // pig is left, so each kind is paid once.
            Assert.Equal(new List<AnimalType> { AnimalType.Sheep, AnimalType.Pig }, log.Last("InteractionPlayerPayChosenAnimal")[0]);
            GameLogicController.CompleteActionChooseAnimal(game, one.Id, AnimalType.Sheep, mm);
            Assert.Equal(new Dictionary<AnimalType, int> { { AnimalType.Sheep, 1 } }, log.Last("DisplayPayAnimal")[0]);
            Assert.Equal(new List<AnimalType> { AnimalType.Pig }, log.Last("InteractionPlayerPayChosenAnimal")[0]);

            // Reloaded from the game's copy, the trade goes on with the kinds paid so far.
            game = GameStateController.Copy(game);
            // Fetched again, since the copy has its own players.
            one = game.One();
            // The pending action is stored on the copy's round description and can be run again
            // from there.
            ActionController.CheckAndExecuteAction(game.PlayerRoundDescriptions[one.Id].ActionToComplete, game, one, mm);
            Assert.Equal(new List<AnimalType> { AnimalType.Pig }, log.Last("InteractionPlayerPayChosenAnimal")[0]);
            Assert.Throws<Exception>(() => GameLogicController.CompleteActionChooseAnimal(game, one.Id, AnimalType.Sheep, mm));
            GameLogicController.CompleteActionChooseAnimal(game, one.Id, AnimalType.Pig, mm);
            Assert.Equal(2, log.Count("DisplayPayAnimal"));
            // With both kinds paid, the next choice is the animal gained. Choosing a sheep leaves
            // sheep at 2 - 1 + 1 = 2 and pigs at 1 - 1 = 0, with both sheep placed.
            GameLogicController.CompleteActionChooseAnimal(game, one.Id, AnimalType.Sheep, mm);
            Assert.Equal(new[] { 2, 0 }, new[] { AnimalType.Sheep, AnimalType.Pig }.Select(a => one.Farm.RessourcePool.Animals[a]));
            Assert.Equal(2, one.Farm.PlacedAnimals[AnimalType.Sheep]);

            GameLogicController.EndAction(game, one.Id, mm);
            Assert.Equal(GamePhase.BeforeSecondBreeding1, game.GamePhase);
            Assert.Equal(new object[] { "OptionalTischlerei", one.Id }, log.Last("InteractionOptional"));
            // wood holds the new total once four are added.
            int wood = one.Farm.RessourcePool.Ressources[RessourceType.Wood] += 4;
            GameLogicController.CompleteActionOptional(game, one.Id, true, mm);
            Assert.Equal(one.Id, log.Last("InteractionPlaceFutterTrog")[2]);
            // Tischlerei places one trough: two fields are refused, one is accepted, and it costs
            // two wood.
            Assert.Throws<Exception>(() => GameLogicController.CompleteActionPlaceObjects(game, one.Id, new List<int> { At(one, 1, 1).Id, At(one, 1, 2).Id }, mm));
            GameLogicController.CompleteActionPlaceObjects(game, one.Id, new List<int> { At(one, 1, 1).Id }, mm);
            Assert.True(At(one, 1, 1).FutterTrog);
            Assert.Equal(wood - 2, one.Farm.RessourcePool.Ressources[RessourceType.Wood]);
            GameLogicController.EndAction(game, one.Id, mm);
            Assert.Equal(GamePhase.Work, game.GamePhase);
            Assert.Equal(2, log.Count("InteractionOptional"));

            // With one kind of animal and no trough left both pass without asking.
            game.FutterTrogLeft = 0;
            WorkPhase(game, mm);
            Assert.Equal(GamePhase.BeforeFirstBreeding1, game.GamePhase);
            // Both phases before breeding still stop, but each ends with action done and makes no
            // offer.
            Assert.Equal(one.Id, log.Last("DisplayActionDone")[0]);
            GameLogicController.EndAction(game, one.Id, mm);
            Assert.Equal(GamePhase.BeforeSecondBreeding1, game.GamePhase);
            GameLogicController.EndAction(game, one.Id, mm);
            Assert.Equal(2, log.Count("InteractionOptional"));
            Assert.Equal(GamePhase.Work, game.GamePhase);
        }

        [Fact]
        public void HofbrunnenGivesAFreeTroughBeforeTheFillOfRoundsSixToEight()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm, "Hofbrunnen");
            Player two = game.Two();
            Put(game, two, BuildingType.Hofbrunnen, At(two, 1, 0));
            var rounds = new List<int>();
            while (!game.MetaGameInfos.GameEnded)
            {
                WorkPhase(game, mm);
                // Only a stop at BeforeFill2 is handled, and any other return just plays on.
                if (game.GamePhase != GamePhase.BeforeFill2)
                    continue;
                // The fill that follows is for CurrentRound + 2, as the DisplayFillPhase check
                // after EndAction confirms: at round 4 the fill is 6.
                rounds.Add(game.CurrentRound + 2);
                Assert.Equal(two.Id, game.CurrentPlayer);
                Assert.Equal(new object[] { 1, 1 }, new[] { log.Last("InteractionPlaceFutterTrog")[0], log.Last("InteractionPlaceFutterTrog")[3] });
                // The trough goes on the first field with no building and no trough.
                FarmField free = two.Farm.FarmFields.Values.First(f => f.Building == BuildingType.None && !f.FutterTrog);
                GameLogicController.CompleteActionPlaceObjects(game, two.Id, new List<int> { free.Id }, mm);
                Assert.Equal(two.Id, log.Last("DisplayActionDone")[0]);
                GameLogicController.EndAction(game, two.Id, mm);
                Assert.Equal(rounds.Last(), log.Last("DisplayFillPhase")[0]);
            }
            // Only the fills of rounds six to eight bring the offer, one trough each.
            Assert.Equal(new[] { 6, 7, 8 }, rounds);
            Assert.Equal(3, two.Farm.FarmFields.Values.Count(f => f.FutterTrog));
        }

        [Fact]
        public void ReiterhofOffersAFreeBorderAfterABreedingWithAHorseBorn()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm, "Reiterhof");
            Player one = game.One();
            Put(game, one, BuildingType.Reiterhof, At(one, 1, 0));
            Give(game, one, AnimalType.Horse, 1, At(one, 1, 0), mm);

            // With one horse there is a breeding but no horse is born, so Reiterhof offers nothing
            // and the phase ends with action done.
            WorkPhase(game, mm);
            Assert.Equal(GamePhase.AfterBreeding, game.GamePhase);
            Assert.Equal(0, log.Count("InteractionOptional"));
            Assert.Equal(one.Id, log.Last("DisplayActionDone")[0]);
            GameLogicController.EndAction(game, one.Id, mm);
            Assert.Equal(GamePhase.Work, game.GamePhase);

            Give(game, one, AnimalType.Horse, 1, At(one, 1, 0), mm);
            // Two horses breed a third, and Reiterhof then offers its free border.
            WorkPhase(game, mm);
            Assert.Equal(3, one.Farm.PlacedAnimals[AnimalType.Horse]);
            Assert.Equal(GamePhase.AfterBreeding, game.GamePhase);
            Assert.Equal(new object[] { "OptionalReiterhof", one.Id }, log.Last("InteractionOptional"));
            GameLogicController.CompleteActionOptional(game, one.Id, true, mm);
            // The prompt names player one and a single border.
            Assert.Equal(new object[] { one.Id, 1 }, new[] { log.Last("InteractionPlaceBorder")[2], log.Last("InteractionPlaceBorder")[3] });
            int border = At(one, 1, 2).FarmFieldBorders[BorderDirection.Top];
            GameLogicController.CompleteActionPlaceObjects(game, one.Id, new List<int> { border }, mm);
            Assert.True(one.Farm.FarmFieldBorders[border].Occupied);
            GameLogicController.EndAction(game, one.Id, mm);
            Assert.Equal(GamePhase.Work, game.GamePhase);
        }
    }
}

/*
 * Exercises the farm-building action fields and the two AIs against a started game, by calling
 * GameLogicController's static steps directly and reading back the farm state and the calls
 * recorded in a MessageLog. Each test starts a game with TestGames.Started, tops up goods with
 * Give, places a worker, answers the Interaction message the game logs, and asserts on goods,
 * borders, fields, counters and message counts. Pending returns the action still waiting on the
 * current player, so null means the action has finished. Pass and BuildStall chain actions so that
 * the same player can act again after the other has had a turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.ABV.AI;
using garvoVo.Logic.ABV.Controllers;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Model.Actions;
using Xunit;
using static garvoVo.Logic.ABV.Controllers.GameLogicController;

namespace Logic.Tests
{
    /// <summary>ActionController.CheckScore is static: a game scored on another thread would hide DisplayActionDone.</summary>
    [CollectionDefinition("Whole games", DisableParallelization = true)]
    public class WholeGames { }

    /// <summary>
    /// Joins the collection declared above, so these tests never run alongside other tests in that
    /// collection.
    /// </summary>
    [Collection("Whole games")]
    public class FarmActionTests
    {
        /// <summary>
        /// Adds to the counts already in the pool rather than setting them, and unnamed goods
        /// default to zero so they stay unchanged.
        /// </summary>
        private static void Give(Player player, int wood = 0, int stone = 0, int reed = 0)
        {
            // The indexer is read before it is written, so the pool must already hold an entry for
            // each of these three goods.
            player.Farm.RessourcePool.Ressources[RessourceType.Wood] += wood;
            player.Farm.RessourcePool.Ressources[RessourceType.Stone] += stone;
            player.Farm.RessourcePool.Ressources[RessourceType.Reed] += reed;
        }

        /// <summary>
        /// Reads the count through the same dictionary that Give writes to, so the tests can
        /// compare goods before and after an action.
        /// </summary>
        private static int Goods(Player player, RessourceType ressource) => player.Farm.RessourcePool.Ressources[ressource];

        /// <summary>
        /// Single throws when no field, or more than one, sits at these coordinates. After
        /// Erweitern has added a column on the left, x can be -1.
        /// </summary>
        private static FarmField Field(Player player, int x, int y) => player.Farm.FarmFields.Values.Single(f => f.X == x && f.Y == y);

        /// <summary>
        /// Returns the border id stored under that side. The same id is used as the answer to Place
        /// and as the key into Farm.FarmFieldBorders.
        /// </summary>
        private static int Border(Player player, int x, int y, BorderDirection side) => Field(player, x, y).FarmFieldBorders[side];

        /// <summary>
        /// Lists the border ids in dictionary order, and the tests take prefixes of this list with
        /// Take, so the borders they get depend on that order.
        /// </summary>
        private static int[] AllBorders(Player player, int x, int y) => Field(player, x, y).FarmFieldBorders.Values.ToArray();

        /// <summary>
        /// Always answers for game.CurrentPlayer, so it only works while the player who owns the
        /// action is still the current one.
        /// </summary>
        private static void Place(Game game, IABVMessageManager mm, params int[] ids) =>
            CompleteActionPlaceObjects(game, game.CurrentPlayer, ids.ToList(), mm);

        /// <summary>
        /// Picks positional arguments from the newest logged call with that name. For example,
        /// indices 0, 2 and 3 of InteractionPlaceBorder give the count offered, the player and the
        /// free count.
        /// </summary>
        private static object[] Args(MessageLog log, string name, params int[] indices) => indices.Select(i => log.Last(name)[i]).ToArray();

        /// <summary>
        /// The current player's round description holds the action that still waits for an answer,
        /// or null once that action is done.
        /// </summary>
        private static IAction Pending(Game game) => game.PlayerRoundDescriptions[game.CurrentPlayer].ActionToComplete;

        /// <summary>Ends the current player's action and lets the other one take the goods of the first free goods field.</summary>
        private static void Pass(Game game, IABVMessageManager mm)
        {
            // Closes the current player's action. CurrentPlayer is read only after this call, so
            // it names the player whose turn comes next.
            EndAction(game, game.CurrentPlayer, mm);
            Guid other = game.CurrentPlayer;
            // First throws if no unoccupied field starts with a TakeRessourcePoolAction. Taking
            // goods needs no answer, so EndAction can follow at once and the turn returns to the
            // first player, as the tests that then place for one expect.
            PlaceWorker(game, game.ActionFields.First(f => f.Value.OccupiedBy == Guid.Empty && f.Value.OnUseAction[0] is TakeRessourcePoolAction).Key, other, mm);
            EndAction(game, other, mm);
        }

        /// <summary>
        /// Gives exactly the 3 stone and 1 reed that Stallbau is shown to cost, places the worker
        /// and answers with the field. The action is not ended, so callers Pass before that player
        /// acts again.
        /// </summary>
        private static FarmField BuildStall(Game game, IABVMessageManager mm, Player player, int x, int y)
        {
            Give(player, stone: 3, reed: 1);
            PlaceWorker(game, ActionFieldType.Stallbau, player.Id, mm);
            Place(game, mm, Field(player, x, y).Id);
            // Looks the field up again by its coordinates, so the caller gets the field as it
            // stands after the stall is built.
            return Field(player, x, y);
        }

        [Fact]
        public void ZaeuneTakesAWoodPerBorderAndAsksAgainUntilDone()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Player one = game.One();
            Give(one, wood: 3);
            PlaceWorker(game, ActionFieldType.Zaeune, one.Id, mm);
            // With 3 wood and 1 wood per border, the player is offered 3 borders, none of them
            // free.
            Assert.Equal(new object[] { 3, one.Id, 0 }, Args(log, "InteractionPlaceBorder", 0, 2, 3));
            // Argument 1 is the cost of one border: one wood.
            Assert.Equal(1, ((Dictionary<RessourceType, int>)log.Last("InteractionPlaceBorder")[1])[RessourceType.Wood]);

            // Two borders at 1 wood each take 3 wood down to 1.
            Place(game, mm, Border(one, 1, 2, BorderDirection.Top), Border(one, 1, 2, BorderDirection.Right));
            Assert.Equal(1, Goods(one, RessourceType.Wood));
            Assert.True(one.Farm.FarmFieldBorders[Border(one, 1, 2, BorderDirection.Top)].Occupied);
            Assert.Equal(2, ((List<int>)log.Last("DisplayPlaceBorders")[1]).Count);
            // A second InteractionPlaceBorder means the player, who still has 1 wood, is asked
            // again, so the action stays open and DisplayActionDone is not logged yet.
            Assert.Equal(2, log.Count("InteractionPlaceBorder"));
            Assert.Equal(0, log.Count("DisplayActionDone"));

            // Sending Done ends the waiting action, and only then is DisplayActionDone logged,
            // exactly once.
            CompleteActionDone(game, one.Id, mm);
            Assert.Null(Pending(game));
            Assert.Equal(1, log.Count("DisplayActionDone"));
        }

        [Fact]
        public void EnclosedFieldsBecomeAPastureAndTroughsRaiseCapacity()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Player one = game.One();
            // 4 wood pays for the four borders of field (1,2), and the remaining 3 pay for the
            // second trough later in the test, leaving 0 wood.
            Give(one, wood: 7);
            int pastures = game.NextPastureIndex;
            PlaceWorker(game, ActionFieldType.Zaeune, one.Id, mm);
            // Occupying every border of (1,2) encloses it. The test expects the pasture to be
            // built by the time Done is processed below.
            Place(game, mm, AllBorders(one, 1, 2));
            CompleteActionDone(game, one.Id, mm);

            FarmField enclosed = Field(one, 1, 2);
            Pasture pasture = one.Farm.Pastures[enclosed.PastureId];
            Assert.Equal(new List<int>() { enclosed.Id }, pasture.FarmFields);
            // Building one pasture moves the game-wide pasture counter on by exactly one.
            Assert.Equal(pastures + 1, game.NextPastureIndex);
            // A pasture of one field holds 2 animals of any kind, while the unfenced field (1,1)
            // has no capacity entry at all.
            Assert.Equal(2, enclosed.AnimalCapacities[AnimalType.Any]);
            Assert.Empty(Field(one, 1, 1).AnimalCapacities);

            // Lets the other player take goods so that one gets the turn back for the trough
            // action.
            Pass(game, mm);
            PlaceWorker(game, ActionFieldType.Futtertrog, one.Id, mm);
            // The first trough is free and the second costs the last 3 wood. A trough doubles the
            // pasture's capacity from 2 to 4, and gives the unfenced field a capacity of 1.
            Place(game, mm, enclosed.Id, Field(one, 1, 1).Id);
            Assert.Equal(4, enclosed.AnimalCapacities[AnimalType.Any]);
            Assert.Equal(1, Field(one, 1, 1).AnimalCapacities[AnimalType.Any]);
            Assert.Equal(0, Goods(one, RessourceType.Wood));
            // Placing the two troughs lowers the game-wide trough supply to 8.
            Assert.Equal(8, game.FutterTrogLeft);
        }

        /// <summary>
        /// Case 1 uses one free border, so one free border remains and the action waits. Case 2
        /// uses both free borders and the action ends. Case 3 pays 2 stone for the third border.
        /// </summary>
        [Theory]
        [InlineData(1, 0, true)]
        [InlineData(2, 0, false)]
        [InlineData(3, 2, false)]
        public void MauernPlacesTwoBordersFreeAndFurtherOnesForTwoStone(int borders, int stonePaid, bool pending)
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Player one = game.One();
            Give(one, stone: 4);
            PlaceWorker(game, ActionFieldType.Mauern, one.Id, mm);
            // The offer is 4 borders: 2 free ones, plus 4 stone divided by 2 stone a border.
            Assert.Equal(new object[] { 4, one.Id, 2 }, Args(log, "InteractionPlaceBorder", 0, 2, 3));

            Place(game, mm, AllBorders(one, 1, 2).Take(borders).ToArray());
            Assert.Equal(4 - stonePaid, Goods(one, RessourceType.Stone));
            Assert.Equal(borders, one.Farm.FarmFieldBorders.Values.Count(b => b.Occupied));
            Assert.Equal(pending, Pending(game) != null);
            // DisplayPayRessource is logged only when stone was actually paid, and then exactly
            // once.
            Assert.Equal(stonePaid > 0 ? 1 : 0, log.Count("DisplayPayRessource"));
            // Only a still-waiting action needs Done. In every case, DisplayActionDone is logged
            // once.
            if (pending)
                CompleteActionDone(game, one.Id, mm);
            Assert.Equal(1, log.Count("DisplayActionDone"));
        }

        [Theory]
        [InlineData(ActionFieldType.Zaeune)]
        [InlineData(ActionFieldType.Mauern)]
        [InlineData(ActionFieldType.Futtertrog)]
        public void DoneEndsAnActionWithoutBuilding(ActionFieldType type)
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Player one = game.One();
            // The 5 wood lets Zaeune and Futtertrog pass their preconditions. The checks below
            // show that Done right away pays nothing and builds nothing.
            Give(one, wood: 5);
            PlaceWorker(game, type, one.Id, mm);
            CompleteActionDone(game, one.Id, mm);

            Assert.Null(Pending(game));
            Assert.Equal(1, log.Count("DisplayActionDone"));
            Assert.Equal(5, Goods(one, RessourceType.Wood));
            Assert.DoesNotContain(one.Farm.FarmFieldBorders.Values, b => b.Occupied);
            Assert.DoesNotContain(one.Farm.FarmFields.Values, f => f.FutterTrog);
        }

        [Theory]
        [InlineData("unknown")]
        [InlineData("occupied")]
        public void BordersThatArentFreeOnTheFarmAreRefused(string which)
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Player one = game.One();
            PlaceWorker(game, ActionFieldType.Mauern, one.Id, mm);
            Place(game, mm, Border(one, 1, 2, BorderDirection.Top));
            // 99999 matches no border, and the top border is already occupied by the Place call
            // above. Either one makes the answer fail.
            int id = which == "unknown" ? 99999 : Border(one, 1, 2, BorderDirection.Top);

            // The answer is all or nothing: the valid right border in the same answer is not
            // placed either.
            Assert.Throws<Exception>(() => Place(game, mm, Border(one, 1, 2, BorderDirection.Right), id));
            Assert.False(one.Farm.FarmFieldBorders[Border(one, 1, 2, BorderDirection.Right)].Occupied);
            // After the refused answer the action still waits, so a valid answer is accepted.
            Place(game, mm, Border(one, 1, 2, BorderDirection.Right));
            Assert.Equal(2, one.Farm.FarmFieldBorders.Values.Count(b => b.Occupied));
        }

        /// <summary>
        /// Checks every precondition of the field's first on-use action for this player. The
        /// field's occupancy is not checked here.
        /// </summary>
        private static bool Usable(Game game, Player player, ActionFieldType type) =>
            game.ActionFields[type].OnUseAction[0].Preconditions.All(p => PreconditionController.EvaluatePrecondition(p, game, player, true));

        [Fact]
        public void CostsAreRefusedWithoutGoods()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Player one = game.One();
            // With no goods only Mauern can be used, which fits the two free walls it offers.
            Assert.Equal(new[] { false, false, false, false, true }, new[] { ActionFieldType.Stallbau, ActionFieldType.Zaeune, ActionFieldType.Stallungen,
                ActionFieldType.Sondergebaeude1, ActionFieldType.Mauern }.Select(f => Usable(game, one, f)));
            // 2 wood, 3 stone and 1 reed are enough for Stallbau, Zaeune and Sondergebaeude1.
            Give(one, wood: 2, stone: 3, reed: 1);
            Assert.True(Usable(game, one, ActionFieldType.Stallbau) && Usable(game, one, ActionFieldType.Zaeune) && Usable(game, one, ActionFieldType.Sondergebaeude1));
            // Leaves 2 wood and 1 reed, so any stone cost can no longer be paid.
            one.Farm.RessourcePool.Ressources[RessourceType.Stone] = 0;

            // A third wall needs two stone; the refused answer changes nothing.
            PlaceWorker(game, ActionFieldType.Mauern, one.Id, mm);
            Assert.Throws<Exception>(() => Place(game, mm, AllBorders(one, 1, 2).Take(3).ToArray()));
            Assert.DoesNotContain(one.Farm.FarmFieldBorders.Values, b => b.Occupied);
            // The two free walls are still accepted. They are borders of field (1,2).
            Place(game, mm, AllBorders(one, 1, 2).Take(2).ToArray());
            Pass(game, mm);

            // Fences and troughs, taken as many as the player can, are built as far as the goods reach.
            PlaceWorker(game, ActionFieldType.Zaeune, one.Id, mm);
            // Three borders are asked for with only 2 wood. Two are built, making 4 occupied
            // borders in all, the wood runs out, and the action ends without a Done.
            Place(game, mm, AllBorders(one, 1, 0).Take(3).ToArray());
            Assert.Equal(4, one.Farm.FarmFieldBorders.Values.Count(b => b.Occupied));
            Assert.Equal(0, Goods(one, RessourceType.Wood));
            Assert.Null(Pending(game));
            Pass(game, mm);
            PlaceWorker(game, ActionFieldType.Futtertrog, one.Id, mm);
            // A field id that does not exist is refused.
            Assert.Throws<Exception>(() => Place(game, mm, 99999));
            // With 0 wood only the free trough goes down, on the first field in the answer, and
            // the second field stays without one.
            Place(game, mm, Field(one, 1, 0).Id, Field(one, 1, 1).Id);
            Assert.Equal(new[] { true, false }, new[] { Field(one, 1, 0).FutterTrog, Field(one, 1, 1).FutterTrog });
            Assert.Null(Pending(game));
            Pass(game, mm);
            // The stone is gone, so Stallbau's cost check makes PlaceWorker throw.
            Assert.Throws<Exception>(() => PlaceWorker(game, ActionFieldType.Stallbau, one.Id, mm));
        }

        [Fact]
        public void ErweiternAddsAColumnAndPlacesTheFieldsBordersFree()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Player one = game.One();
            PlaceWorker(game, ActionFieldType.Erweitern, one.Id, mm);
            Assert.Equal(1, log.Count("InteractionEarnFarmFields"));
            // Top is refused as a direction for adding fields, while Left is accepted.
            Assert.Throws<Exception>(() => CompleteActionChooseDirection(game, one.Id, BorderDirection.Top, mm));
            CompleteActionChooseDirection(game, one.Id, BorderDirection.Left, mm);

            // A column of three fields is added, making 9, and the game's count of extensions left
            // drops to 3.
            Assert.Equal(9, one.Farm.FarmFields.Count);
            Assert.Equal(3, game.EarnFarmFieldsLeft);
            // The logged field id is that of (-1,2), so the new column sits at x = -1.
            Assert.Equal(new object[] { one.Id, BorderDirection.Left, Field(one, -1, 2).Id }, log.Last("DisplayPlayerEarnFarmFieldsAction"));
            // Field (0,0) is now linked to the new column as its left neighbour.
            Assert.NotNull(Field(one, 0, 0).LeftNeighbour(one.Farm));
            // The borders lying on the action field are cleared when it is used. The follow-up
            // border offer has a free count of 1.
            Assert.Equal(0, game.ActionFields[ActionFieldType.Erweitern].Borders);
            Assert.Equal(1, log.Last("InteractionPlaceBorder")[3]);
        }

        [Fact]
        public void AnswersAreKeptToWhatTheActionGives()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Player one = game.One();
            Give(one, wood: 6);

            // Erweitern places the borders lying on it, free, and one answer ends them.
            game.ActionFields[ActionFieldType.Erweitern].Borders = 3;
            PlaceWorker(game, ActionFieldType.Erweitern, one.Id, mm);
            CompleteActionChooseDirection(game, one.Id, BorderDirection.Left, mm);
            Assert.Equal(new object[] { 3, 3 }, Args(log, "InteractionPlaceBorder", 0, 3));
            Assert.Empty((Dictionary<RessourceType, int>)log.Last("InteractionPlaceBorder")[1]);
            // Placing only 2 of the 3 borders still ends the action: one answer closes a free-only
            // border offer, and no wood is spent.
            Place(game, mm, AllBorders(one, -1, 0).Take(2).ToArray());
            Assert.Equal(2, one.Farm.FarmFieldBorders.Values.Count(b => b.Occupied));
            Assert.Equal(6, Goods(one, RessourceType.Wood));
            Assert.Null(Pending(game));
            Assert.Equal(1, log.Count("DisplayActionDone"));
            Pass(game, mm);

            // A field holds one trough, and an answer beyond the troughs left is cut to them.
            game.FutterTrogLeft = 2;
            PlaceWorker(game, ActionFieldType.Futtertrog, one.Id, mm);
            Place(game, mm, Field(one, 1, 0).Id);
            // A field that already holds a trough is refused.
            Assert.Throws<Exception>(() => Place(game, mm, Field(one, 1, 0).Id));
            // Two fields are asked for but only one trough is left. Only (1,1) gets it, paid with
            // 3 of the 6 wood, and the supply reaches 0.
            Place(game, mm, Field(one, 1, 1).Id, Field(one, 1, 2).Id);
            Assert.Equal(new[] { true, true, false }, new[] { Field(one, 1, 0).FutterTrog, Field(one, 1, 1).FutterTrog, Field(one, 1, 2).FutterTrog });
            Assert.Equal(new[] { 0, 3 }, new[] { game.FutterTrogLeft, Goods(one, RessourceType.Wood) });
            Assert.Null(Pending(game));
        }

        [Fact]
        public void FutterTrogPlacesTheFirstFreeAndFurtherOnesForThreeWood()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Player one = game.One();
            Give(one, wood: 3);
            PlaceWorker(game, ActionFieldType.Futtertrog, one.Id, mm);
            // The offer is 2 troughs: 1 free, plus 3 wood divided by 3 wood a trough.
            Assert.Equal(new object[] { 2, one.Id, 1 }, Args(log, "InteractionPlaceFutterTrog", 0, 2, 3));

            Place(game, mm, Field(one, 1, 1).Id);
            Assert.Equal(3, Goods(one, RessourceType.Wood));
            // After the free trough, the offer drops to 1 trough with none free, and the wood is
            // untouched.
            Assert.Equal(new object[] { 1, one.Id, 0 }, Args(log, "InteractionPlaceFutterTrog", 0, 2, 3));
            Place(game, mm, Field(one, 0, 0).Id);
            Assert.Equal(0, Goods(one, RessourceType.Wood));
            Assert.Equal(8, game.FutterTrogLeft);
            // (0,0) is the home field. With a trough on it, its capacity is 2.
            Assert.Equal(2, Field(one, 0, 0).AnimalCapacities[AnimalType.Any]);
            Assert.Null(Pending(game));
        }

        [Fact]
        public void StallbauPaysAndBuildsAStallOnAFieldWithoutBuilding()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Player one = game.One();
            Give(one, stone: 3, reed: 1);
            PlaceWorker(game, ActionFieldType.Stallbau, one.Id, mm);
            // The cost is already taken when the worker is placed, before any field is chosen.
            Assert.Equal(new object[] { BuildingType.Stall, one.Id }, log.Last("InteractionPlaceBuilding"));
            Assert.Equal(0, Goods(one, RessourceType.Stone) + Goods(one, RessourceType.Reed));
            // The home field already has a building, so a stall is refused there.
            Assert.Throws<Exception>(() => Place(game, mm, Field(one, 0, 0).Id));

            Place(game, mm, Field(one, 1, 2).Id);
            Assert.Equal(BuildingType.Stall, Field(one, 1, 2).Building);
            Assert.Equal(3, Field(one, 1, 2).AnimalCapacities[AnimalType.Any]);
            // One stall is built, and the shared stall supply shows 3.
            Assert.Equal(new[] { 1, 3 }, new[] { one.Farm.StallBuilt, game.StallStallungLeft });
            // Stalls are counted in StallBuilt, not recorded in Farm.Buildings.
            Assert.False(one.Farm.Buildings.ContainsKey(BuildingType.Stall));
        }

        [Fact]
        public void StallungenUpgradesStallsPaidWithWoodOrStone()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Player one = game.One();
            FarmField stall = BuildStall(game, mm, one, 1, 2);
            Pass(game, mm);
            // 4 wood is below the price of 5 and 5 stone matches it, so only stone can pay below.
            Give(one, wood: 4, stone: 5);
            PlaceWorker(game, ActionFieldType.Stallungen, one.Id, mm);
            // The offer is one Stallung, matching the single stall on the farm.
            Assert.Equal(new object[] { BuildingType.Stallung, 1 }, Args(log, "InteractionUpgradeStall", 0, 3));
            Place(game, mm, stall.Id);
            Assert.Equal(new object[] { 5, one.Id, ActionFieldType.Stallungen }, log.Last("InteractionPayWoodStone"));

            // Paying 5 with 4 wood is refused, and the action keeps waiting for a valid choice.
            Assert.Throws<Exception>(() => CompleteActionChooseRessource(game, one.Id, RessourceType.Wood, mm));
            CompleteActionChooseRessource(game, one.Id, RessourceType.Stone, mm);
            Assert.Equal(BuildingType.Stallung, stall.Building);
            Assert.Equal(5, stall.AnimalCapacities[AnimalType.Any]);
            // The upgrade moves the count from StallBuilt to StallungenBuilt, leaves the shared
            // supply at 3 and uses all 5 stone. Capacity grows from 3 to 5.
            Assert.Equal(new[] { 0, 1, 3, 0 }, new[] { one.Farm.StallBuilt, one.Farm.StallungenBuilt, game.StallStallungLeft, Goods(one, RessourceType.Stone) });
            Assert.Equal(new List<int>() { stall.Id }, log.Last("DisplayUpgradeStalls")[2]);
            Assert.Null(Pending(game));
        }

        [Theory]
        [InlineData(BuildingType.Schutzhuette)]
        [InlineData(BuildingType.Lagerstaette)]
        [InlineData(BuildingType.Liegestallung)]
        [InlineData(BuildingType.ZimmerHaus)]
        public void SondergebaeudeBuildsTheChosenBuildingAndRunsItsEffect(BuildingType type)
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Player one = game.One();
            FarmField stall = null;
            // Liegestallung upgrades a stall, so one is built first. The log is cleared so that
            // the closing DisplayActionDone count covers only this action.
            if (type == BuildingType.Liegestallung)
            {
                stall = BuildStall(game, mm, one, 1, 2);
                Pass(game, mm);
                log.Clear();
            }
            // 3 wood, 3 stone and 1 reed are enough for whichever of the four buildings is chosen.
            Give(one, wood: 3, stone: 3, reed: 1);
            PlaceWorker(game, ActionFieldType.Sondergebaeude2, one.Id, mm);
            Assert.Contains(type, (List<BuildingType>)log.Last("InteractionChooseSpecialBuilding")[0]);
            CompleteActionChooseBuilding(game, one.Id, type, mm);
            // A chosen building is taken out of the shared list.
            Assert.DoesNotContain(type, game.AvailableBuildings);
            Assert.Equal(new object[] { type, one.Id }, log.Last("DisplayChooseSpecialBuilding"));

            FarmField home = Field(one, 0, 0);
            FarmField built;
            switch (type)
            {
                case BuildingType.Schutzhuette:
                    built = Field(one, 1, 2);
                    Place(game, mm, built.Id);
                    Assert.Equal(4, ((List<AnimalType>)log.Last("InteractionPlayerChoseAnimal")[0]).Count);
                    CompleteActionChooseAnimal(game, one.Id, AnimalType.Pig, mm);
                    Assert.Equal(1, one.Farm.PlacedAnimals[AnimalType.Pig]);
                    // From 3, 3 and 1, the Schutzhuette leaves 1 wood, 2 stone and 1 reed, so it
                    // cost 2 wood and 1 stone. All 4 animal kinds were offered, and the pig goes
                    // onto the farm.
                    Assert.Equal(new[] { 1, 2, 1 }, new[] { Goods(one, RessourceType.Wood), Goods(one, RessourceType.Stone), Goods(one, RessourceType.Reed) });
                    break;
                case BuildingType.Lagerstaette:
                    built = home;
                    // A cow is put on the home field first, to show what happens to it when the
                    // home field is rebuilt.
                    one.Farm.RessourcePool.Animals[AnimalType.Cow] = 1;
                    PlaceAnimal(game, one.Id, AnimalType.Cow, home.Id, 1, mm);
                    // Lagerstaette only goes on the home field, and (1,0) is refused.
                    Assert.Throws<Exception>(() => Place(game, mm, Field(one, 1, 0).Id));
                    Place(game, mm, home.Id);
                    // Building on the home field replaces the Wohnhuette entry in Farm.Buildings.
                    Assert.False(one.Farm.Buildings.ContainsKey(BuildingType.Wohnhuette));
                    Assert.Equal(new object[] { type, one.Id, home.Id }, log.Last("DisplayUpgradeWohnhuette"));
                    // The Lagerstaette has no room: the cow goes back to the hand.
                    Assert.Equal(new object[] { one.Id, AnimalType.Cow, home.Id, 1 }, log.Last("DisplayAnimalRemoved"));
                    Assert.Equal(0, one.Farm.PlacedAnimals[AnimalType.Cow]);
                    break;
                case BuildingType.Liegestallung:
                    built = stall;
                    // Liegestallung first asks for 3 in wood or stone, then for the stall to
                    // upgrade.
                    Assert.Equal(3, log.Last("InteractionPayWoodStone")[0]);
                    CompleteActionChooseRessource(game, one.Id, RessourceType.Wood, mm);
                    Assert.Equal(BuildingType.Liegestallung, log.Last("InteractionUpgradeStall")[0]);
                    Place(game, mm, stall.Id);
                    // The upgrade removes the stall from StallBuilt and returns it to the shared
                    // supply, raising it from 3 to 4.
                    Assert.Equal(new[] { 0, 4 }, new[] { one.Farm.StallBuilt, game.StallStallungLeft });
                    Assert.Equal(new List<AnimalType>() { AnimalType.Cow, AnimalType.Horse }, log.Last("InteractionPlayerChoseAnimal")[0]);
                    // Only cow and horse are offered, so a sheep is refused.
                    Assert.Throws<Exception>(() => CompleteActionChooseAnimal(game, one.Id, AnimalType.Sheep, mm));
                    CompleteActionChooseAnimal(game, one.Id, AnimalType.Horse, mm);
                    Assert.Equal(1, stall.CurrentAnimalsPresent[AnimalType.Horse]);
                    break;
                default:
                    built = Field(one, 1, 2);
                    // ZimmerHaus is refused on the home field and accepted on an empty one.
                    Assert.Throws<Exception>(() => Place(game, mm, home.Id));
                    Place(game, mm, built.Id);
                    // After ZimmerHaus, the test expects the player to have 4 workers a round.
                    Assert.Equal(4, one.WorkerPerRound);
                    break;
            }
            // In every case the chosen field carries the building, and Farm.Buildings maps the
            // building type to that field's id.
            Assert.Equal(type, built.Building);
            Assert.Equal(built.Id, one.Farm.Buildings[type]);
            Assert.Null(Pending(game));
            Assert.Equal(1, log.Count("DisplayActionDone"));
        }

        [Fact]
        public void AnUnaffordableSpecialBuildingIsRefused()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Player one = game.One();
            // 2 wood and 1 stone leave Schutzhuette as the only building offered on
            // Sondergebaeude1.
            Give(one, wood: 2, stone: 1);
            PlaceWorker(game, ActionFieldType.Sondergebaeude1, one.Id, mm);
            Assert.Equal(new List<BuildingType>() { BuildingType.Schutzhuette }, log.Last("InteractionChooseSpecialBuilding")[0]);
            // Choosing a building that was not offered fails and changes nothing: ZimmerHaus stays
            // available and the wood is untouched.
            Assert.Throws<Exception>(() => CompleteActionChooseBuilding(game, one.Id, BuildingType.ZimmerHaus, mm));
            Assert.Contains(BuildingType.ZimmerHaus, game.AvailableBuildings);
            Assert.Equal(2, Goods(one, RessourceType.Wood));
        }

        /// <summary>Answers whatever the current player is asked, once, then sends Done while the action still waits.</summary>
        private static void Answer(Game game, MessageLog log, IABVMessageManager mm)
        {
            // Reads the newest Interaction call to decide how to answer.
            Player player = game.Players[game.CurrentPlayer];
            var (name, args) = log.Calls.Last(c => c.Name.StartsWith("Interaction"));
            // The log is cleared before answering, so the check below sees only the calls made by
            // this answer.
            log.Clear();
            switch (name)
            {
                case "InteractionPlaceBorder":
                    // Each answer picks the first matching item in dictionary order: a free
                    // border, a field without a trough, an empty field or a stall.
                    Place(game, mm, player.Farm.FarmFieldBorders.Values.First(b => !b.Occupied).Id); break;
                case "InteractionPlaceFutterTrog":
                    Place(game, mm, player.Farm.FarmFields.Values.First(f => !f.FutterTrog).Id); break;
                case "InteractionPlaceBuilding":
                    Place(game, mm, player.Farm.FarmFields.Values.First(f => f.Building == BuildingType.None).Id); break;
                case "InteractionUpgradeStall":
                    Place(game, mm, player.Farm.FarmFields.Values.First(f => f.Building == BuildingType.Stall).Id); break;
                case "InteractionUpgradeWohnhuette":
                    Place(game, mm, player.Farm.Buildings[BuildingType.Wohnhuette]); break;
                case "InteractionEarnFarmFields":
                    CompleteActionChooseDirection(game, player.Id, BorderDirection.Right, mm); break;
                case "InteractionPayWoodStone":
                    CompleteActionChooseRessource(game, player.Id, RessourceType.Wood, mm); break;
                case "InteractionChooseSpecialBuilding":
                    // Picks the first building or animal from the list the game offered.
                    CompleteActionChooseBuilding(game, player.Id, ((List<BuildingType>)args[0])[0], mm); break;
                case "InteractionPlayerChoseAnimal":
                    CompleteActionChooseAnimal(game, player.Id, ((List<AnimalType>)args[0])[0], mm); break;
            }
            // If the same question is asked again while the action waits, Done is sent, so each
            // call makes at most one answer.
            if (Pending(game) != null && log.Calls.Any(c => c.Name == name))
                CompleteActionDone(game, player.Id, mm);
        }

        [Fact]
        public void WorkersOnAllSeventeenFieldsCompleteTheirActions()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            ActionFieldType[] order =
            {
                ActionFieldType.Stallbau, ActionFieldType.Holz3, ActionFieldType.Stallungen, ActionFieldType.Stein1,
                ActionFieldType.Sondergebaeude1, ActionFieldType.Stein2, ActionFieldType.Erweitern, ActionFieldType.Baustoffe,
                ActionFieldType.Zaeune, ActionFieldType.Mauern, ActionFieldType.Futtertrog, ActionFieldType.Sondergebaeude2,
                ActionFieldType.StartspielerHolz, ActionFieldType.Dorfteich, ActionFieldType.SchweizeundSchafzucht,
                ActionFieldType.RinderundSchweinezucht, ActionFieldType.PferdeundSchafzucht
            };
            // 9 and 8 actions give the 17 placements, with the two players taking turns.
            game.One().ActionsLeft = 9;
            game.Two().ActionsLeft = 8;
            foreach (Player player in game.Players.Values)
                Give(player, wood: 20, stone: 20, reed: 5);

            foreach (ActionFieldType field in order)
            {
                Guid player = game.CurrentPlayer;
                log.Clear();
                PlaceWorker(game, field, player, mm);
                // The cap of 10 answers ends the loop if an action keeps asking. The assertion
                // after it then fails instead of the loop running forever.
                for (int i = 0; i < 10 && Pending(game) != null; i++)
                    Answer(game, log, mm);
                Assert.Null(Pending(game));
                // The round description still names the field until EndAction is called.
                Assert.Equal(field, game.PlayerRoundDescriptions[player].ActiveActionField);
                EndAction(game, player, mm);
            }

            // The first turn step records the 17 field names in placement order.
            Assert.Equal(order.Select(f => f.ToString()), game.TurnSteps[0].Actions);
            Player one = game.One(), two = game.Two();
            // One built a stall with Stallbau and later upgraded it with Stallungen, which leaves
            // 0 stalls and 1 Stallung.
            Assert.Equal(new[] { 0, 1 }, new[] { one.Farm.StallBuilt, one.Farm.StallungenBuilt });
            Assert.Equal(new[] { BuildingType.Wohnhuette, BuildingType.Schutzhuette }, one.Farm.Buildings.Keys);
            Assert.Equal(9, one.Farm.FarmFields.Count);
            // One has one border from Erweitern and one from Zaeune. Two has a single wall,
            // because Answer places one border and then sends Done.
            Assert.Equal(new[] { 1, 2, 1 }, new[] { one.Farm.FarmFields.Values.Count(f => f.FutterTrog), one.Farm.FarmFieldBorders.Values.Count(b => b.Occupied), two.Farm.FarmFieldBorders.Values.Count(b => b.Occupied) });
            // Two got Lagerstaette, the first building offered on Sondergebaeude2. It replaces the
            // Wohnhuette, so that is the only building key two has.
            Assert.Equal(new[] { BuildingType.Lagerstaette }, two.Farm.Buildings.Keys);

            CalculatePlayerScore(game, mm, new KeyValuePair<Guid, Player>(one.Id, one));
            // Scores only player one, whose buildings are worth 4.
            Assert.Equal(4, one.ABVScoreDetail.BuildingScore);
        }

        [Fact]
        public void TheAIPutsAFreeTroughOnlyOnAFieldWithoutOne()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Player one = game.One();
            FarmField first = one.Farm.FarmFields.Values.First(f => f.Building == BuildingType.None);
            // The first empty field gets a trough in advance, so the AI has to skip it.
            first.FutterTrog = true;
            one.Farm.RessourcePool.Animals[AnimalType.Sheep] = 1;
            PlaceAnimal(game, one.Id, AnimalType.Sheep, one.Farm.Buildings[BuildingType.Wohnhuette], 1, mm);
            // Starts a trough action with one free trough directly, so the AI has a pending
            // request to answer.
            ActionController.CheckAndExecuteAction(new PlaceFutterTrogAction() { FreeAmount = 1, Repeatable = true }, game, one, mm);

            new ABVTemplateAI().DoPlaceFutterTrog(game, one, mm);
            // The AI's answer is a list of one field id, and that field has no trough.
            Assert.False(one.Farm.FarmFields[((List<int>)log.Last("RequestCompleteActionPlaceObject")[1]).Single()].FutterTrog);
        }

        [Fact]
        public void TheAIPlacesTheWaitingKindBeforeTheAnimalItMovedAside()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Player one = game.One();
            FarmField stall = BuildStall(game, mm, one, 1, 2);
            Field(one, 1, 1).FutterTrog = true;
            // The trough is set directly, so the farm is recalculated to pick it up before any
            // animals are placed.
            FarmController.RecalculateFarm(game, one.Farm);
            one.Farm.RessourcePool.Animals[AnimalType.Horse] = 2;
            one.Farm.RessourcePool.Animals[AnimalType.Cow] = 2;
            // One horse goes into the stall, one onto the home field, and one cow onto the trough
            // field (1,1).
            PlaceAnimal(game, one.Id, AnimalType.Horse, stall.Id, 1, mm);
            PlaceAnimal(game, one.Id, AnimalType.Horse, one.Farm.Buildings[BuildingType.Wohnhuette], 1, mm);
            PlaceAnimal(game, one.Id, AnimalType.Cow, Field(one, 1, 1).Id, 1, mm);
            var ai = new ABVTemplateAI();

            ai.DoActionDone(game, one, mm);
            // The AI's first request removes the horse from the stall.
            Assert.Equal(new object[] { one.Id, AnimalType.Horse, stall.Id, 1 }, log.Last("RequestRemoveAnimal"));
            RemoveAnimal(game, one.Id, AnimalType.Horse, stall.Id, 1, mm);
            ai.DoActionDone(game, one, mm);
            // After that removal is carried out, the next request places one cow into the freed
            // stall.
            Assert.Equal(new object[] { one.Id, AnimalType.Cow, 1, stall.Id }, log.Last("RequestPlaceAnimal"));
        }

        [Fact]
        public void TheAIsAskForFreeFieldsAndTheBuildingTheyCameFor()
        {
            Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm);
            Player one = game.One();
            one.ActionsLeft = 1;
            Give(one, stone: 3, reed: 1);
            // With Mauern and Stallbau taken and one action left, Hanno's AI asks for Holz3.
            game.ActionFields[ActionFieldType.Mauern].OccupiedBy = game.PlayerTwoID;
            game.ActionFields[ActionFieldType.Stallbau].OccupiedBy = game.PlayerTwoID;
            new ABVHannoAI().DoPlaceWorker(game, one, mm);
            Assert.Equal(ActionFieldType.Holz3, log.Last("RequestPlaceWorker")[1]);

            game.CurrentRound = 2;
            FarmField home = one.Farm.FarmFields[one.Farm.Buildings[BuildingType.Wohnhuette]];
            // In round 2 a stall is put two fields above the home field and Erweitern is taken,
            // and the AI still asks for Holz3.
            home.TopNeighbour(one.Farm).TopNeighbour(one.Farm).Building = BuildingType.Stall;
            game.ActionFields[ActionFieldType.Erweitern].OccupiedBy = game.PlayerTwoID;
            log.Clear();
            new ABVHannoAI().DoPlaceWorker(game, one, mm);
            Assert.Equal(ActionFieldType.Holz3, log.Last("RequestPlaceWorker")[1]);

            game = TestGames.Started(out log, out mm);
            one = game.One();
            one.ActionsLeft = 1;
            one.Farm.RessourcePool.Animals[AnimalType.Sheep] = 1;
            PlaceAnimal(game, one.Id, AnimalType.Sheep, one.Farm.Buildings[BuildingType.Wohnhuette], 1, mm);
            // Two cows are counted as placed without any animal being put on a field.
            one.Farm.PlacedAnimals[AnimalType.Cow] = 2;
            var ai = new ABVTemplateAI();
            ai.DoPlaceWorker(game, one, mm);
            // With no goods, the template AI asks for Futtertrog.
            Assert.Equal(ActionFieldType.Futtertrog, log.Last("RequestPlaceWorker")[1]);
            Give(one, wood: 2, reed: 1);
            ai.DoPlaceWorker(game, one, mm);
            // With 2 wood and 1 reed, it asks for Sondergebaeude1 instead, and then chooses
            // Lagerstaette.
            Assert.Equal(ActionFieldType.Sondergebaeude1, log.Last("RequestPlaceWorker")[1]);
            ai.DoChooseSpecialBuilding(game, one, mm);
            Assert.Equal(BuildingType.Lagerstaette, log.Last("RequestCompleteActionChooseBuilding")[1]);
        }

        /// <summary>Four games a pairing, each with four of the special buildings, all of them over the four.</summary>
        [Theory]
        [InlineData(false, false)]
        [InlineData(false, true)]
        [InlineData(true, false)]
        [InlineData(true, true)]
        public void AIsPlayEveryGameToItsEndWhoeverSitsOpposite(bool hannoFirst, bool hannoSecond)
        {
            // Takes the BuildingType names from Wohnstallhaus onwards in declaration order.
            string[] specials = Enum.GetNames(typeof(BuildingType)).SkipWhile(b => b != "Wohnstallhaus").ToArray();
            for (int i = 0; i < 4; i++)
            {
                // Game i gets the names at positions 4i to 4i+3, wrapping round the list with the
                // modulo.
                Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm, Enumerable.Range(4 * i, 4).Select(k => specials[k % specials.Length]).ToArray());
                // Drive plays the game through with the two chosen AIs, one for each seat.
                log.Drive(game, mm, hannoFirst ? new ABVHannoAI() : new ABVTemplateAI(), hannoSecond ? new ABVHannoAI() : new ABVTemplateAI());

                Assert.True(game.MetaGameInfos.GameEnded);
                // The game ends exactly once, and the winner is one of its two players.
                Assert.Equal(1, log.Count("DisplayEndGame"));
                Assert.Contains(game.MetaGameInfos.WinnerId, game.Players.Keys);
            }
        }
    }
}

/*
 * Runs online games in the scene Scene.Reset builds. StartOnlineGame passes false where the local
 * start passes true, and it names only P1 as local, with no AI seat. Moves requested for P1 go out
 * as hub calls, which the in-process GameServer records in Received and answers at once. P2's
 * moves come in as messages through LPManager.Dispatch, which hands each one to the listeners for
 * its type. Each test reads the current game, the screen's pending choice, the server's Received
 * list or the lists of the menu, notification and log managers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _GarvoVoLibs;
using _GarvoVoSharedScripts;
using _GarvoVoSharedScripts.MessageManagerNamespace;
using Assets._GarvoVoLibs.Net.SignalRHubs;
using Assets._GarvoVoSharedScripts.Helpers;
using Assets.Scripts.Commands;
using Assets.Scripts.Commands.Displays;
using Assets.Scripts.Commands.Requests;
using Assets.Scripts.GameScreen;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.Controllers;
using garvoVo.BaseLogic.Model;
using garvoVo.Logic.ABV.Controllers;
using garvoVo.Logic.ABV.Messages.Messages;
using garvoVo.Logic.ABV.Messages.Signals.ToServer;
using garvoVo.Logic.ABV.Model;
using Xunit;
using static Client.Tests.Scene;

namespace Client.Tests
{
    /// <summary>
    /// Online games against the stand-in server: the local player's moves go out through the hub,
    /// the other player's moves come in as server messages. Also reload, replay, change game and
    /// the due-time end.
    /// </summary>
    public class OnlineGameTests
    {
        /// <summary>
        /// Each call starts a new game with a fresh id and makes it current, so a second call
        /// leaves the first one running in the background; the id is returned so that messages can
        /// be addressed to it.
        /// </summary>
        static Guid StartOnlineGame()
        {
            var gameId = Guid.NewGuid();
            var players = new TwoPlayerGameParameters { Name1 = "One", Id1 = P1, Name2 = "Two", Id2 = P2 };
            MessageManager._.TryDisplay(new DisplayStartGameCommand(false, GameType.TwoPlayer, new Guid[0], players, new[] { P1 },
                gameId, 30, new ABVAdditionalGameData()));
            return gameId;
        }

        /// <summary>
        /// Read anew on each use, since a reload replaces the current game's data.
        /// </summary>
        static Game Current => MainGameHolder.Instance.GetCurrentGameData().Data;
        static GameServer Server => SRManager._.Server;
        static ScreenChoice Choice => MainGameScreenManager._.PendingChoice;
        /// <summary>
        /// Who the screen waits for, the kind of choice and its text, as one tuple to compare in a
        /// single assert.
        /// </summary>
        static (Guid, string, string) Shown => (Choice.PlayerId, Choice.Name, Choice.Details);

        [Fact]
        public void LocalMovesGoThroughTheHubAndRemoteMovesComeAsMessages()
        {
            Reset();
            var gameId = StartOnlineGame();
            var game = Current;
            Assert.Equal((P1, "PlaceWorker", "choose an action field"), Shown);
            int wood = game.Players[P1].Farm.RessourcePool.Ressources[RessourceType.Wood];

            // The placement shows on the local game at once, as three more wood, while it is also
            // sent to the server.
            MessageManager._.RequestPlaceWorker(P1, ActionFieldType.Holz3);
            Assert.Equal(wood + 3, game.Players[P1].Farm.RessourcePool.Ressources[RessourceType.Wood]);
            MessageManager._.RequestEndAction(P1);
            // Each call's method is the connection's prefix, a dot and the request's name.
            Assert.Equal(new[] { "abv.RequestPlaceWorker", "abv.RequestEndAction" }, Server.Received.Select(r => r.Method));
            var signal = Assert.IsType<RequestPlaceWorkerSignal>(Server.Received[0].Signal);
            Assert.Equal(gameId, signal.GameId);
            Assert.Equal(ActionFieldType.Holz3, signal.TargetField);
            Assert.Equal(P2, game.CurrentPlayer);
            Assert.Equal(P2, Choice.PlayerId);

            int stone = game.Players[P2].Farm.RessourcePool.Ressources[RessourceType.Stone];
            // P2's moves arrive as server messages, one dispatched with priority and one without,
            // and both are applied to the game.
            LPManager._.Dispatch(new RequestPlaceWorkerMessage { GameId = gameId, PlayerId = P2, TargetField = ActionFieldType.Stein1 }, true);
            LPManager._.Dispatch(new RequestEndActionMessage { GameId = gameId, PlayerId = P2 }, false);
            Assert.Equal(P2, game.ActionFields[ActionFieldType.Stein1].OccupiedBy);
            Assert.True(game.Players[P2].Farm.RessourcePool.Ressources[RessourceType.Stone] > stone);
            // Moves that come from the server are not sent back: the server still has only P1's
            // two calls.
            Assert.Equal(2, Server.Received.Count);
            Assert.Equal(P1, game.CurrentPlayer);
            Assert.Equal((P1, "PlaceWorker", "choose an action field"), Shown);
        }

        [Fact]
        public void EveryRequestOfAnOnlineGameSendsItsSignalForTheGame()
        {
            Reset();
            var gameId = StartOnlineGame();
            var mm = MessageManager._;
            // Each of the fourteen requests sends one call, in the order made, whatever the game's
            // state; the placement and the end of the action still take effect, as the final
            // asserts show.
            mm.RequestEndTurn(P1);
            mm.RequestPlaceAnimal(P1, AnimalType.Sheep, 1, 0);
            mm.RequestRemoveAnimal(P1, AnimalType.Sheep, 0, 1);
            mm.RequestAdditionalAction(P1, "MoveStallOrThrough");
            mm.RequestCompleteActionChooseAnimal(P1, AnimalType.Pig);
            mm.RequestCompleteActionChooseBuilding(P1, BuildingType.Stall);
            mm.RequestCompleteActionChooseRessource(P1, RessourceType.Wood);
            mm.RequestCompleteActionDirection(P1, BorderDirection.Left);
            mm.RequestCompleteActionDone(P1);
            mm.RequestCompleteActionOptional(P1, true);
            mm.RequestCompleteActionPlaceObject(P1, new List<int> { 1 });
            mm.RequestCompleteMoveStallTrough(P1, 1, 2, true);
            mm.RequestPlaceWorker(P1, ActionFieldType.Holz3);
            mm.RequestEndAction(P1);

            Assert.Equal(new[] { "RequestEndTurn", "RequestPlaceAnimal", "RequestRemoveAnimal", "RequestAdditionalAction",
                "RequestCompleteActionChooseAnimal", "RequestCompleteActionChooseBuilding", "RequestCompleteActionChooseRessource",
                "RequestCompleteActionDirection", "RequestCompleteActionDone", "RequestCompleteActionOptional",
                "RequestCompleteActionPlaceObject", "RequestCompleteMoveStallTrough", "RequestPlaceWorker", "RequestEndAction" }.Select(m => "abv." + m),
                Server.Received.Select(r => r.Method));
            // The signal types differ, so the game id is read by reflection from each signal's
            // GameId property, and every signal must carry the started game's id.
            Assert.All(Server.Received, r => Assert.Equal(gameId, (Guid)r.Signal.GetType().GetProperty("GameId").GetValue(r.Signal)));
            Assert.Equal(P1, Current.ActionFields[ActionFieldType.Holz3].OccupiedBy);
            Assert.Equal(P2, Current.CurrentPlayer);
        }

        [Fact]
        public void MessagesForAnotherGameRefreshTheMenuAndForAnUnknownGameAreLogged()
        {
            Reset();
            // Makes the client's own identity P1, the player both games name as local.
            garvoVoIdentityManager._.garvoVoId = P1;
            var background = StartOnlineGame();
            // The game started last is the open one, and the first stays in the background.
            var open = StartOnlineGame();
            var backgroundGame = MainGameHolder.Instance.Games[background].Data;

            LPManager._.Dispatch(new RequestPlaceWorkerMessage { GameId = background, PlayerId = P1, TargetField = ActionFieldType.Holz3 }, true);
            LPManager._.Dispatch(new RequestEndTurnMessage { GameId = background, PlayerId = P2 }, true);
            // Both messages for the background game refresh its menu entry, yet its own data is
            // left as it was, with Holz3 still free, and the open game stays current. The two
            // messages produce only one notification.
            Assert.Equal(new[] { background, background }, MenuScreenManager.Instance.UpdatedGames);
            Assert.Equal(new[] { "RequestPlaceWorkerMessage" }, NotificationsManager.Instance.Notifications);
            Assert.Equal(Guid.Empty, backgroundGame.ActionFields[ActionFieldType.Holz3].OccupiedBy);
            Assert.Equal(open, MainGameHolder.Instance.CurrentGameGuid);

            LPManager._.Dispatch(new RequestPlaceWorkerMessage { GameId = background, PlayerId = P2, TargetField = ActionFieldType.Holz3 }, true);
            // A placement by P2 in the background game adds no further notification, though it
            // refreshes the menu once more.
            Assert.Single(NotificationsManager.Instance.Notifications);

            int logged = Db.Logged.Count;
            LPManager._.Dispatch(new RequestPlaceWorkerMessage { GameId = Guid.NewGuid(), PlayerId = P1, TargetField = ActionFieldType.Holz3 }, true);
            LPManager._.Dispatch(new AnimalSnapshotMessage { GameId = Guid.NewGuid(), PlayerId = P1 }, true);
            // Messages whose game id is unknown are only logged, once each and with the same line,
            // whatever their type.
            Assert.Equal(new[] { "Message Received for game that does not exist on client", "Message Received for game that does not exist on client" }, Db.Logged.Skip(logged));
            // Two refreshes for the first two background messages and one for P2's placement make
            // three; the unknown games add none.
            Assert.Equal(3, MenuScreenManager.Instance.UpdatedGames.Count);
            Assert.Equal(Guid.Empty, Current.ActionFields[ActionFieldType.Holz3].OccupiedBy);
        }

        [Fact]
        public void ASnapshotSetsTheAnimalsOnTheFarmAsTheServerSawThem()
        {
            Reset();
            var gameId = StartOnlineGame();
            var farm = Current.Players[P1].Farm;
            // P1 owns two sheep and a pig, and one sheep is placed in the home field through the
            // dummy message manager, so the snapshot has a placement to overwrite.
            farm.RessourcePool.Animals[AnimalType.Sheep] = 2;
            farm.RessourcePool.Animals[AnimalType.Pig] = 1;
            var home = farm.FarmFields[farm.Buildings[BuildingType.Wohnhuette]];
            GameLogicController.PlaceAnimal(Current, P1, AnimalType.Sheep, home.Id, 1, new ABVDummyMessageManager());

            // The snapshot lists the home field with one pig and no sheep.
            LPManager._.Dispatch(new AnimalSnapshotMessage
            {
                GameId = gameId,
                PlayerId = P1,
                FieldAnimals = { [home.Id] = new Dictionary<AnimalType, int> { [AnimalType.Pig] = 1, [AnimalType.Sheep] = 0 } }
            }, true);

            // The home field now holds only the pig, and the zero-sheep entry leaves no key. The
            // snapshot moves placements only, so the pool still owns two sheep, both unplaced, and
            // the pig is the only placed animal.
            Assert.Equal(new Dictionary<AnimalType, int> { [AnimalType.Pig] = 1 }, home.CurrentAnimalsPresent);
            Assert.Equal(0, farm.PlacedAnimals[AnimalType.Sheep]);
            Assert.Equal(1, farm.PlacedAnimals[AnimalType.Pig]);
            Assert.Equal(2, farm.RessourcePool.Animals[AnimalType.Sheep]);
            Assert.Equal(new Dictionary<AnimalType, int> { [AnimalType.Sheep] = 2 }, PlayerController.GetUnplacedAnimals(Current.Players[P1]));
            // After taking the pig, the home field has room for no further pig or sheep.
            Assert.Equal(0, home.UnusedFieldAnimalCapacity(AnimalType.Pig));
            Assert.Equal(0, home.UnusedFieldAnimalCapacity(AnimalType.Sheep));
            Assert.All(farm.FarmFields.Values.Where(f => f != home), f => Assert.Empty(f.CurrentAnimalsPresent));
        }

        [Fact]
        public void ARefusedHubCallRejectsTheCommandAndTheQueueGoesOn()
        {
            Reset();
            StartOnlineGame();
            var game = Current;
            // From here on the server rejects every call, though it still records it.
            Server.Refuse = true;

            bool rejected = false;
            // The command runs directly, outside the queue; because the in-process server settles
            // at once, the Fail callback has already run by the next line.
            new RequestPlaceWorkerCommand(P1, ActionFieldType.Holz3).Execute().Fail(e => rejected = true);
            Assert.True(rejected);
            Assert.Equal("abv.RequestPlaceWorker", Server.Received.Single().Method);
            // The refusal does not undo the placement made locally.
            Assert.Equal(P1, game.ActionFields[ActionFieldType.Holz3].OccupiedBy);

            // The queue still works after a rejected command: the next request is sent and refused
            // too, and the turn still passes to P2.
            MessageManager._.RequestEndAction(P1);
            Assert.Equal(2, Server.Received.Count);
            Assert.Equal(P2, game.CurrentPlayer);
        }

        [Fact]
        public void AReloadShowsTheSavedGameAndResumesItsPendingActionOrUndoesTheLastPlacement()
        {
            Reset();
            var game = StartLocalGame(new[] { P2 }, new[] { P1 });
            MessageManager._.RequestPlaceWorker(P1, ActionFieldType.Erweitern);
            Assert.Equal("EarnFarmField", Choice.Name);

            // A copy taken while the Erweitern choice is pending serves as the saved game, and the
            // canvas is hidden so that the reload must show it again.
            var saved = GameStateController.Copy(game);
            MainGameScreenManager._.AdditionalCanvas.SetActive(false);
            MessageManager._.TryDisplay(new DisplayReloadGameCommand(saved, true));
            // The reload makes the copy itself the current game and resumes its pending side
            // choice.
            Assert.Same(saved, Current);
            Assert.True(MainGameScreenManager._.AdditionalCanvas.activeSelf);
            Assert.Equal((P1, "EarnFarmField", "choose a side"), Shown);
            int fields = saved.Players[P1].Farm.FarmFields.Count;
            MessageManager._.RequestCompleteActionDirection(P1, BorderDirection.Left);
            // The resumed choice acts on the copy, adding three fields there.
            Assert.Equal(fields + 3, saved.Players[P1].Farm.FarmFields.Count);

            Reset();
            game = StartLocalGame(new[] { P2 }, new[] { P1 });
            int wood = game.Players[P1].Farm.RessourcePool.Ressources[RessourceType.Wood];
            MessageManager._.RequestPlaceWorker(P1, ActionFieldType.Holz3);
            // With Undo set, reloading after a placement takes it back: the wood, the action and
            // the field are returned, and the screen asks P1 to place a worker again.
            MessageManager._.TryDisplay(new DisplayReloadGameCommand(game, true) { Undo = true });
            Assert.Equal(wood, game.Players[P1].Farm.RessourcePool.Ressources[RessourceType.Wood]);
            Assert.Equal(3, game.Players[P1].ActionsLeft);
            Assert.Equal(Guid.Empty, game.ActionFields[ActionFieldType.Holz3].OccupiedBy);
            Assert.Equal((P1, "PlaceWorker", "choose an action field"), Shown);
        }

        [Fact]
        public void AReplayStartsALocalGameOfTheRecordedPlayers()
        {
            Reset();
            // The client's identity is P2, and the replay names P2 as its one local player.
            garvoVoIdentityManager._.garvoVoId = P2;
            var data = new GameReplayData
            {
                GameId = Guid.NewGuid(),
                PlayerDict = { [P1] = new ReplayPlayerInfo { Name = "One" }, [P2] = new ReplayPlayerInfo { Name = "Two" } },
                PlayerOrder = { P1, P2 },
                AdditionalGameData = new ABVAdditionalGameData()
            };

            MessageManager._.TryDisplay(new DisplayReplayGameCommand(data));
            // The replay becomes the current game under the recorded id, as a local game of the
            // replay type with names from PlayerDict. It starts at round zero, with P1, first in
            // PlayerOrder, to place a worker.
            var gameData = MainGameHolder.Instance.GetCurrentGameData();
            Assert.Equal(data.GameId, MainGameHolder.Instance.CurrentGameGuid);
            Assert.True(gameData.IsLocal);
            Assert.Equal(new[] { P2 }, gameData.LocalPlayers);
            Assert.Equal(GameType.TwoPlayerReplay, gameData.Data.MetaGameInfos.GameType);
            Assert.Equal("Two", gameData.Data.Players[P2].Name);
            Assert.Equal(0, gameData.Data.CurrentRound);
            Assert.Equal((P1, "PlaceWorker", "choose an action field"), Shown);
        }

        [Fact]
        public void ChangingTheGameAndReadyToPlayShowAKnownGame()
        {
            Reset();
            var first = StartOnlineGame();
            var second = StartOnlineGame();

            // Changing to a known game switches to it, while an unknown id leaves the current game
            // as it was.
            MessageManager._.TryRequest(new RequestChangeGameCommand(first));
            Assert.Equal(first, MainGameHolder.Instance.CurrentGameGuid);
            MessageManager._.TryRequest(new RequestChangeGameCommand(Guid.NewGuid()));
            Assert.Equal(first, MainGameHolder.Instance.CurrentGameGuid);

            // Reset registers a MenuManager, which the menu singleton lookup returns, so the cast
            // holds.
            var menu = (MenuManager)MenuScreenManager.Instance;
            // The menu backgrounds are shown and the canvas hidden first, so the asserts see
            // DisplayReadyToPlay hide the one and show the other as it switches to the second
            // game.
            menu.AdditionalBackgrounds.SetActive(true);
            MainGameScreenManager._.AdditionalCanvas.SetActive(false);
            MessageManager._.TryDisplay(new DisplayReadyToPlayCommand(second));
            Assert.Equal(second, MainGameHolder.Instance.CurrentGameGuid);
            Assert.False(menu.AdditionalBackgrounds.activeSelf);
            Assert.True(MainGameScreenManager._.AdditionalCanvas.activeSelf);
        }

        [Fact]
        public void TheServersDueTimeEndShowsTheEndOfTheOpenGameOnly()
        {
            Reset();
            var background = StartOnlineGame();
            var open = StartOnlineGame();
            var shown = new StringWriter();
            var console = Console.Out;
            Console.SetOut(shown);
            try
            {
                // A due-time end for the background game prints nothing about a game's end.
                LPManager._.Dispatch(new GameEndedBecauseOfDueTimeMessage { GameId = background, WinnerId = 1 }, true);
                Assert.DoesNotContain("Game over", shown.ToString());
                LPManager._.Dispatch(new GameEndedBecauseOfDueTimeMessage { GameId = open, WinnerId = 1 }, true);
            }
            finally { Console.SetOut(console); }
            // The end of the open game is shown, with the second player, Two, as the winner for
            // WinnerId 1, and the open game stays current.
            Assert.Equal(open, MainGameHolder.Instance.CurrentGameGuid);
            Assert.Contains("Game over", shown.ToString());
            Assert.Contains("Winner: Two (time ran out)", shown.ToString());
        }
    }
}

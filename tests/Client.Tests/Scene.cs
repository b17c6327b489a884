/*
 * Tests call Reset first and then StartLocalGame or their own start. The scene lives in static
 * state, meaning the object list and the singletons looked up from it, so the assembly runs its
 * tests one at a time.
 */
using System;
using Assets._GarvoVoLibs.Net.SignalRHubs;
using Assets._GarvoVoSharedScripts.Helpers;
using Assets.Scripts.AIBehaveRuntime;
using Assets.Scripts.Commands.Displays;
using Assets.Scripts.GameScreen;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.Controllers;
using garvoVo.Logic.ABV.Controllers;
using garvoVo.Logic.ABV.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Client.Tests
{
    /// <summary>A fresh scene as the host builds it, and a local game started in it.</summary>
    static class Scene
    {
        /// <summary>
        /// Made once per test run and shared by every test, so the seats keep the same ids across
        /// games.
        /// </summary>
        public static readonly Guid P1 = Guid.NewGuid(), P2 = Guid.NewGuid();

        public static MessageManager Reset()
        {
            // Destroying every registered object first means no singleton lookup returns a manager
            // left over from the previous test.
            foreach (var live in UnityEngine.Object.FindObjectsOfType<UnityEngine.Object>())
                UnityEngine.Object.Destroy(live);
            var messageManager = new MessageManager();
            new MainGameHolder();
            new MenuManager();
            new MainGameScreenManager();
            new LPManager();
            new SRManager();
            new AIHolder();
            GameLogicRegistry.Register(new GameLogicController());
            // Started only after the other managers and the game logic exist.
            messageManager.Start();
            return messageManager;
        }

        public static Game StartLocalGame(Guid[] aiPlayers, Guid[] localPlayers)
        {
            var players = new TwoPlayerGameParameters { Name1 = "One", Id1 = P1, Name2 = "Two", Id2 = P2 };
            MessageManager._.TryDisplay(new DisplayStartGameCommand(true, GameType.TwoPlayer, aiPlayers, players, localPlayers,
                Guid.NewGuid(), 30, new ABVAdditionalGameData()));
            return MainGameHolder.Instance.GetCurrentGameData().Data;
        }
    }
}

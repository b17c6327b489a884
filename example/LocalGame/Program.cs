/*
 * Runs one local game between two AIs from the console. It creates the host objects, registers the
 * game logic and starts the message manager. It then queues a start-game display for a two-player
 * game with fresh player ids and processes messages until none are left. Finally it prints each
 * player's score and exits with 0 if the game ended, or 1 if it stopped early.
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

// The host's part, as Unity does it: the scene's objects, the logic, then one local game of two AIs.
var messageManager = new MessageManager();
// These instances are not kept here; MainGameHolder is reached later through Instance.
new MainGameHolder();
new MenuManager();
new MainGameScreenManager();
new LPManager();
new SRManager();
new AIHolder();

GameLogicRegistry.Register(new GameLogicController());
messageManager.Start();

// The ids are new on every run, so no two runs share player ids.
var players = new TwoPlayerGameParameters { Name1 = "ABVTemplateAI", Id1 = Guid.NewGuid(), Name2 = "ABVHannoAI", Id2 = Guid.NewGuid() };
messageManager.TryDisplay(new DisplayStartGameCommand(true, GameType.TwoPlayer, new[] { players.Id1, players.Id2 }, players,
    new Guid[0], Guid.NewGuid(), 30, new ABVAdditionalGameData()));
// This returns once the queue is empty, which can happen before the game ends; the lines below
// report either case.
messageManager.RunUntilEmpty();

var game = MainGameHolder.Instance.GetCurrentGameData().Data;
Console.WriteLine();
// CurrentRound is zero-based, so it is printed plus one.
Console.WriteLine(game.MetaGameInfos.GameEnded ? "Final scores:" : $"The game stopped before its end (round {game.CurrentRound + 1}, phase {game.GamePhase}). Scores so far:");
foreach (var player in game.Players.Values)
    Console.WriteLine($"  {player.Name}: {player.Score}");
return game.MetaGameInfos.GameEnded ? 0 : 1;

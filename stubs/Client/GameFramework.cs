// Stand-in for the maker's shared game framework: game data and holder, the logic registry, start/reload/replay/change command bases, parameters and AI holder.
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.Controllers;
using garvoVo.BaseLogic.Model;
using Promises;
using UnityEngine;

public class GameData<TGame, TPlayer, TStats>
{
    public TGame Data { get; set; }
    public bool IsLocal { get; set; }
    public List<Guid> AiPlayers { get; set; } = new List<Guid>();
    public List<Guid> LocalPlayers { get; set; } = new List<Guid>();
}

public abstract class GameHolderBase<TGame, TPlayer, TStats> : zfMonoBehaviourSingleton<GameHolderBase<TGame, TPlayer, TStats>>, IGameHolder
{
    public Dictionary<Guid, GameData<TGame, TPlayer, TStats>> Games { get; } = new Dictionary<Guid, GameData<TGame, TPlayer, TStats>>();
    public Guid CurrentGameGuid { get; set; }

    public GameData<TGame, TPlayer, TStats> GetCurrentGameData() => Games.TryGetValue(CurrentGameGuid, out var data) ? data : null;

    public void AddGame(Guid gameId, GameData<TGame, TPlayer, TStats> data, bool makeCurrent = true)
    {
        Games[gameId] = data;
        if (makeCurrent) CurrentGameGuid = gameId;
    }

    public object ShowGame(Guid gameId)
    {
        var data = Games[gameId];
        CurrentGameGuid = gameId;
        zfMonoBehaviourSingleton<MenuScreenManagerBase<TGame, TPlayer, TStats>>._.ShowGameScreen(data);
        return data.Data;
    }
}

public abstract class MenuScreenManagerBase<TGame, TPlayer, TStats> : _GarvoVoSharedScripts.MenuScreenManager
{
    public abstract void ShowGameScreen(GameData<TGame, TPlayer, TStats> gameData);
}

/// <summary>The game logic each game type plays with; the host registers it at start.</summary>
public static class GameLogicRegistry
{
    static readonly Dictionary<Type, object> controllers = new Dictionary<Type, object>();

    public static void Register<TGame, TPlayer, TStats>(IGameLogicController<TGame, TPlayer, TStats> controller) => controllers[typeof(TGame)] = controller;

    public static IGameLogicController<TGame, TPlayer, TStats> Get<TGame, TPlayer, TStats>() => (IGameLogicController<TGame, TPlayer, TStats>)controllers[typeof(TGame)];
}

public abstract class DisplayStartGameCommandBase<TGame, TPlayer, TStats> : ICommand
{
    protected bool local;
    protected GameType gameType;
    protected Guid[] aiplayers, localplayers;
    protected TwoPlayerGameParameters tpgp;
    protected Guid gameId;
    protected int turntimeminutes;
    protected IAdditionalGameData additionalGameData;

    protected DisplayStartGameCommandBase(bool local, GameType gameType, Guid[] aiplayers, TwoPlayerGameParameters tpgp, Guid[] localplayers, Guid gameid, int turntimeminutes, IAdditionalGameData additionalGameData)
    {
        this.local = local;
        this.gameType = gameType;
        this.aiplayers = aiplayers ?? new Guid[0];
        this.tpgp = tpgp;
        this.localplayers = localplayers ?? new Guid[0];
        this.gameId = gameid;
        this.turntimeminutes = turntimeminutes;
        this.additionalGameData = additionalGameData;
    }

    protected abstract GameData<TGame, TPlayer, TStats> CreateGameData();

    public Promise<Exception> Execute() => CommandBases.Run(() =>
    {
        var gameData = CreateGameData();
        gameData.AiPlayers.AddRange(aiplayers);
        gameData.LocalPlayers.AddRange(localplayers);
        CommandBases.Start(gameId, gameData);
    });
}

/// <summary>Readies the screen of a known game for play, showing the game first when it is not the current one.</summary>
public abstract class DisplayReadyToPlayCommandBase : ICommand
{
    protected Guid gameId;

    protected DisplayReadyToPlayCommandBase(Guid gameid) { gameId = gameid; }

    protected virtual void AdditionalSetup() { }

    public Promise<Exception> Execute() => CommandBases.Run(() =>
    {
        var holder = CommandBases.Holder();
        if (holder.CurrentGameGuid != gameId)
            holder.ShowGame(gameId);
        AdditionalSetup();
    });
}

/// <summary>
/// Shows a saved game again in place of the holder's current game and resumes it. With Undo set, a game
/// that has been played goes back to its state before the last worker placement first.
/// </summary>
public abstract class DisplayReloadGameCommandBase<TGame, TPlayer, TStats> : ICommand
{
    protected TGame game;
    protected bool isLocal;

    public bool Undo { get; set; }

    protected DisplayReloadGameCommandBase(TGame game, bool isLocal)
    {
        this.game = game;
        this.isLocal = isLocal;
    }

    protected virtual void AdditonalSetup() { }
    protected abstract void DisplayReloadedGame();
    protected abstract bool SetToPreviousState();
    protected abstract bool CheckIfReloading();

    public Promise<Exception> Execute() => CommandBases.Run(() =>
    {
        var holder = zfMonoBehaviourSingleton<GameHolderBase<TGame, TPlayer, TStats>>._;
        var gameData = holder.Games[holder.CurrentGameGuid];
        gameData.Data = game;
        gameData.IsLocal = isLocal;
        if (Undo && CheckIfReloading())
            SetToPreviousState();
        zfMonoBehaviourSingleton<MenuScreenManagerBase<TGame, TPlayer, TStats>>._.ShowGameScreen(gameData);
        AdditonalSetup();
        DisplayReloadedGame();
    });
}

/// <summary>Builds a local game from the replay's data, makes it the current game, shows it and starts it.</summary>
public abstract class DisplayReplayGameCommandBase<TGame, TPlayer, TStats> : ICommand
{
    protected GameReplayData data;

    protected DisplayReplayGameCommandBase(GameReplayData data) { this.data = data; }

    protected abstract GameData<TGame, TPlayer, TStats> CreateGameData();

    public Promise<Exception> Execute() => CommandBases.Run(() => CommandBases.Start(data.GameId, CreateGameData()));
}

/// <summary>Makes a known game the current one and shows it.</summary>
public abstract class RequestChangeGameCommandBase : ICommand
{
    protected Guid gameId;

    protected RequestChangeGameCommandBase(Guid gameid) { gameId = gameid; }

    protected abstract void AdditionalGameSetupStep(IBaseGameBase game);

    public Promise<Exception> Execute() => CommandBases.Run(() =>
    {
        var game = CommandBases.Holder().ShowGame(gameId);
        AdditionalGameSetupStep(game as IBaseGameBase);
    });
}

/// <summary>The game holder as the commands that know no game type reach it.</summary>
public interface IGameHolder
{
    Guid CurrentGameGuid { get; }
    object ShowGame(Guid gameId);
}

static class CommandBases
{
    internal static IGameHolder Holder() => UnityEngine.Object.FindObjectOfType<IGameHolder>();

    /// <summary>Makes the game the holder's current one, shows it and starts play through the registered logic.</summary>
    internal static void Start<TGame, TPlayer, TStats>(Guid gameId, GameData<TGame, TPlayer, TStats> gameData)
    {
        zfMonoBehaviourSingleton<GameHolderBase<TGame, TPlayer, TStats>>._.AddGame(gameId, gameData);
        zfMonoBehaviourSingleton<MenuScreenManagerBase<TGame, TPlayer, TStats>>._.ShowGameScreen(gameData);
        GameLogicRegistry.Get<TGame, TPlayer, TStats>().StartGame(gameData.Data, UnityEngine.Object.FindObjectOfType<IMessageManagerBase>());
    }

    internal static Promise<Exception> Run(Action step)
    {
        var def = new Deferred<Exception>();
        try
        {
            step();
            def.Resolve();
        }
        catch (Exception e)
        {
            def.Reject(e);
        }
        return def.Promise();
    }
}

namespace garvoVo.BaseLogic.Controllers
{
    public class TwoPlayerGameParameters
    {
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public Guid Id1 { get; set; }
        public Guid Id2 { get; set; }
    }
}

namespace garvoVo.BaseLogic.Model
{
    public class GameReplayData
    {
        public Guid GameId { get; set; }
        public Dictionary<Guid, ReplayPlayerInfo> PlayerDict { get; set; } = new Dictionary<Guid, ReplayPlayerInfo>();
        public IList<Guid> PlayerOrder { get; set; } = new List<Guid>();
        public IAdditionalGameData AdditionalGameData { get; set; }
    }

    public class ReplayPlayerInfo
    {
        public string Name { get; set; }
    }
}

namespace Assets.Scripts.AIBehaveRuntime
{
    public interface IAIObject<T>
    {
        T AI { get; }
    }

    public abstract class AIHolderBase<TObj, TAI> : zfMonoBehaviourSingleton<AIHolderBase<TObj, TAI>>
    {
        /// <summary>When set, the AI also plays the seats of this device's players.</summary>
        public bool AlwaysAI { get; set; }

        /// <summary>The AI of a seat: 0 is player one, 1 the other player.</summary>
        public abstract TObj SelectedAI(int seat);
    }
}

// Stand-in for the maker's shared client services: listeners, the game-server connection and its in-process server, log, timing, sound, menus, overlays and identity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Promises;
using UnityEngine;

public static class Run
{
    public static void After(float seconds, Action action) => action();
}

public class SoundManager : MonoBehaviourSingleton<SoundManager>
{
    public void Play(string clipName) { }
}

public class ProfileManagerBase
{
    static readonly Texture2D blank = new Texture2D(1, 1);

    public static Promise<Texture2D, Exception> GetProfileImage(string imageUrl)
    {
        var def = new Deferred<Texture2D, Exception>();
        def.Resolve(blank);
        return def.Promise();
    }
}

public class GameOverlaysManager : zfMonoBehaviourSingleton<GameOverlaysManager>
{
    public Promise<Exception> DoTurnAnimation(string playerName, Texture2D image)
    {
        Debug.Log($"Overlay: {playerName}'s turn");
        return Promise<Exception>.Resolved();
    }
}

public class YesNoActionPanelManager : zfMonoBehaviourSingleton<YesNoActionPanelManager>
{
    public string Text { get; private set; }
    public Action OnYes { get; private set; }
    public Action OnNo { get; private set; }

    public void Init(string text, Action onYes, Action onNo, string noLabel, string yesLabel, bool closeable)
    {
        Text = text;
        OnYes = onYes;
        OnNo = onNo;
        Debug.Log($"Panel: {text} [{yesLabel}] [{noLabel}]");
    }
}

public class garvoVoIdentityManager : zfMonoBehaviourSingleton<garvoVoIdentityManager>
{
    public Guid garvoVoId { get; set; } = Guid.NewGuid();
    public string GamePrefix { get; private set; }
    public void SetGamePrefix(string prefix) => GamePrefix = prefix;
}

namespace _GarvoVoLibs
{
    public static class Db
    {
        public static List<string> Logged { get; } = new List<string>();

        public static void Log(string message, object context)
        {
            Logged.Add(message);
            Debug.Log(message);
        }
    }
}

namespace _GarvoVoSharedScripts
{
    public class MenuScreenManager : zfMonoBehaviourSingleton<MenuScreenManager>
    {
        public List<Guid> UpdatedGames { get; } = new List<Guid>();

        public void UpdateGame(Guid gameId)
        {
            UpdatedGames.Add(gameId);
            Debug.Log($"Menu: game {gameId} updated");
        }
    }

    public class NotificationsManager : zfMonoBehaviourSingleton<NotificationsManager>
    {
        public List<string> Notifications { get; } = new List<string>();

        public void NewNotification(string text, object icon)
        {
            Notifications.Add(text);
            Debug.Log($"Notification: {text}");
        }
    }

    public class OnlinePlayManager : zfMonoBehaviourSingleton<OnlinePlayManager> { }

    public static class BaseManagerHolder
    {
        public static OnlinePlayManager OnlinePlayManager { get; set; }
    }
}

namespace Assets._GarvoVoSharedScripts.Helpers
{
    public class LPMessageArgs : EventArgs
    {
        public object Message { get; set; }
        public bool Priority { get; set; }
    }

    /// <summary>Hands each message from the server to the listeners of its type.</summary>
    public class LPManager : zfMonoBehaviourSingleton<LPManager>
    {
        readonly Dictionary<Type, List<EventHandler<LPMessageArgs>>> listeners = new Dictionary<Type, List<EventHandler<LPMessageArgs>>>();

        public void AddListener(Type messageType, EventHandler<LPMessageArgs> handler)
        {
            if (!listeners.TryGetValue(messageType, out var list))
                listeners[messageType] = list = new List<EventHandler<LPMessageArgs>>();
            list.Add(handler);
        }

        public void Dispatch(object message, bool priority)
        {
            if (!listeners.TryGetValue(message.GetType(), out var list)) return;
            var args = new LPMessageArgs { Message = message, Priority = priority };
            foreach (var handler in list.ToList()) handler(this, args);
        }
    }
}

namespace Assets._GarvoVoLibs.Net.SignalRHubs
{
    public interface IGameHubBase
    {
        HubConnection Connection { get; set; }
    }

    public class HubConnection
    {
        public GameServer Server { get; }
        public string Prefix { get; }
        public HubConnection(GameServer server, string prefix)
        {
            Server = server;
            Prefix = prefix;
        }

        public Promise<object, Exception> Invoke(string method, object signal) => Server.Receive($"{Prefix}.{method}", signal);
    }

    /// <summary>The game server, in process: it accepts each call unless told to refuse.</summary>
    public class GameServer
    {
        public bool Refuse { get; set; }
        public List<(string Method, object Signal)> Received { get; } = new List<(string, object)>();

        public Promise<object, Exception> Receive(string method, object signal)
        {
            Received.Add((method, signal));
            var def = new Deferred<object, Exception>();
            if (Refuse) def.Reject(new InvalidOperationException($"The server refused {method}."));
            else def.Resolve(signal);
            return def.Promise();
        }
    }

    public class SRManager : zfMonoBehaviourSingleton<SRManager>
    {
        public GameServer Server { get; } = new GameServer();

        public void SetConnection<THub>(Assembly messageAssembly, string prefix, THub hub) where THub : IGameHubBase
        {
            hub.Connection = new HubConnection(Server, prefix);
        }
    }
}

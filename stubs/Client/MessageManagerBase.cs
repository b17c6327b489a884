// Stand-in for the maker's shared client message manager (ICommand, ClientMessageManagerBase, the server's due-time message): one queue that runs one command at a time.
using System;
using System.Collections.Generic;
using Assets._GarvoVoLibs.Net.SignalRHubs;
using Assets._GarvoVoSharedScripts.Helpers;
using Promises;
using UnityEngine;

public interface ICommand
{
    Promise<Exception> Execute();
}

namespace _GarvoVoSharedScripts.MessageManagerNamespace
{
    /// <summary>The server ended a game because a player let the turn time run out; the winner is a seat index.</summary>
    public class GameEndedBecauseOfDueTimeMessage
    {
        public Guid GameId { get; set; }
        public int WinnerId { get; set; }
    }

    public abstract class ClientMessageManagerBase<TGame, TPlayer, TStats, TSelf> : MonoBehaviour
        where TSelf : ClientMessageManagerBase<TGame, TPlayer, TStats, TSelf>
    {
        public static TSelf Instance => zfMonoBehaviourSingleton<TSelf>.Instance;
        public static TSelf _ => Instance;

        readonly Queue<ICommand> queue = new Queue<ICommand>();
        bool running, waiting;

        public void Start()
        {
            LPManager._.AddListener(typeof(GameEndedBecauseOfDueTimeMessage), (sender, args) =>
            {
                var msg = (GameEndedBecauseOfDueTimeMessage)args.Message;
                DisplayEndGameBecauseOfDueTime(msg.WinnerId, msg.GameId, args.Priority);
            });
            RegisterListeners();
            SetSpecificGameReferences();
        }

        public void TryDisplay(ICommand command) => Enqueue(command);
        public void TryInteraction(ICommand command) => Enqueue(command);
        public void TryRequest(ICommand command) => Enqueue(command);

        void Enqueue(ICommand command)
        {
            queue.Enqueue(command);
            RunUntilEmpty();
        }

        /// <summary>
        /// Runs queued commands in order until the queue is empty or a command waits on its promise;
        /// that promise's settling runs the rest. Calls made while the loop runs only queue.
        /// </summary>
        public void RunUntilEmpty()
        {
            if (running) return;
            running = true;
            try
            {
                while (!waiting && queue.Count > 0)
                {
                    var command = queue.Dequeue();
                    waiting = true;
                    Promise<Exception> promise;
                    try { promise = command.Execute(); }
                    catch (Exception e) { promise = Failed(e); }
                    promise.Done(Next).Fail(e =>
                    {
                        Debug.Log($"{command.GetType().Name} failed: {(e == null ? "rejected" : e.GetType().Name + ": " + e.Message)}");
                        Next();
                    });
                }
            }
            finally { running = false; }
        }

        void Next()
        {
            waiting = false;
            RunUntilEmpty();
        }

        static Promise<Exception> Failed(Exception e)
        {
            var d = new Deferred<Exception>();
            d.Reject(e);
            return d.Promise();
        }

        protected abstract void SetSpecificGameReferences();
        public abstract void DisplayEndGameBecauseOfDueTime(int winnerid, Guid gameid, bool priority);
        public abstract IGameHubBase GetGameHub();
        protected abstract void RegisterListeners();
    }
}

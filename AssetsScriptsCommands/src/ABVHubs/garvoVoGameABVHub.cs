/*
 * Turns each typed move request into a call on the hub connection: every public Request method
 * hands its signal to Send together with its own name, and Send passes both to Connection.Invoke.
 * The promise Invoke gives back is returned to the caller unchanged. Connection is the only state
 * the hub holds, and it must be assigned before the first request.
 */
using System;
using Assets._GarvoVoLibs.Net.SignalRHubs;
using garvoVo.Logic.ABV.Messages.Signals.ToServer;
using Promises;

namespace Assets.Scripts.ABVHubs
{
    /// <summary>Sends this game's moves to the game server over the connection SRManager gives it.</summary>
    public class garvoVoGameABVHub : IGameHubBase
    {
        /// <summary>
        /// While this is null, any request throws a NullReferenceException inside Send instead of
        /// returning a promise.
        /// </summary>
        public HubConnection Connection { get; set; }

        /// <summary>
        /// Adds no error handling of its own, so the caller gets whatever promise Invoke returns.
        /// </summary>
        Promise<object, Exception> Send(string method, object signal) { return Connection.Invoke(method, signal); }

        /// <summary>
        /// nameof makes the C# method name the server method name, so this call sends
        /// "RequestPlaceWorker"; renaming any of these methods changes what the server is asked to
        /// run.
        /// </summary>
        public Promise<object, Exception> RequestPlaceWorker(RequestPlaceWorkerSignal s) { return Send(nameof(RequestPlaceWorker), s); }
        public Promise<object, Exception> RequestEndAction(RequestEndActionSignal s) { return Send(nameof(RequestEndAction), s); }
        public Promise<object, Exception> RequestEndTurn(RequestEndTurnSignal s) { return Send(nameof(RequestEndTurn), s); }
        public Promise<object, Exception> RequestPlaceAnimal(RequestPlaceAnimalSignal s) { return Send(nameof(RequestPlaceAnimal), s); }
        public Promise<object, Exception> RequestRemoveAnimal(RequestRemoveAnimalSignal s) { return Send(nameof(RequestRemoveAnimal), s); }
        public Promise<object, Exception> RequestAdditionalAction(RequestAdditionalActionSignal s) { return Send(nameof(RequestAdditionalAction), s); }
        public Promise<object, Exception> RequestCompleteActionChooseAnimal(RequestCompleteActionChooseAnimalSignal s) { return Send(nameof(RequestCompleteActionChooseAnimal), s); }
        public Promise<object, Exception> RequestCompleteActionChooseBuilding(RequestCompleteActionChooseBuildingSignal s) { return Send(nameof(RequestCompleteActionChooseBuilding), s); }
        /// <summary>
        /// The spelling Ressource is sent as part of the method name, so it has to match the
        /// server's method exactly.
        /// </summary>
        public Promise<object, Exception> RequestCompleteActionChooseRessource(RequestCompleteActionChooseRessourceSignal s) { return Send(nameof(RequestCompleteActionChooseRessource), s); }
        public Promise<object, Exception> RequestCompleteActionDirection(RequestCompleteActionDirectionSignal s) { return Send(nameof(RequestCompleteActionDirection), s); }
        public Promise<object, Exception> RequestCompleteActionDone(RequestCompleteActionDoneSignal s) { return Send(nameof(RequestCompleteActionDone), s); }
        public Promise<object, Exception> RequestCompleteActionOptional(RequestCompleteActionOptionalSignal s) { return Send(nameof(RequestCompleteActionOptional), s); }
        public Promise<object, Exception> RequestCompleteActionPlaceObject(RequestCompleteActionPlaceObjectSignal s) { return Send(nameof(RequestCompleteActionPlaceObject), s); }
        public Promise<object, Exception> RequestCompleteMoveStallTrough(RequestCompleteMoveStallTroughSignal s) { return Send(nameof(RequestCompleteMoveStallTrough), s); }
    }
}

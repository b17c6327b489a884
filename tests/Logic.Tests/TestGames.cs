/*
 * Builds two-player games for tests and plays them through a recording message manager. A
 * DispatchProxy-based log records every call the logic makes on the manager and also queues it.
 * Drive takes those calls in order and Relay turns them into the next step: Request calls go to
 * GameLogicController, while Display and Interaction calls go to the AI of the player concerned.
 * The AIs send their replies through the same proxy, so those replies join the queue behind the
 * calls already waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.ABV.AI;
using garvoVo.Logic.ABV.Controllers;
using garvoVo.Logic.ABV.Model;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Logic.Tests
{
    /// <summary>
    /// Stands where the client's message manager stands: records each call of the logic and,
    /// when driven, hands interactions to the AIs and their requests back to the logic, one at a
    /// time, as the client's command queue does.
    /// </summary>
    public class MessageLog : DispatchProxy
    {
        /// <summary>
        /// Calls keeps every call until Clear and is what Count and Last search; pending holds only
        /// the calls not yet relayed by Drive.
        /// </summary>
        public List<(string Name, object[] Args)> Calls { get; } = new List<(string, object[])>();
        private readonly Queue<(string Name, object[] Args)> pending = new Queue<(string, object[])>();

        /// <summary>
        /// Each call is both recorded and queued before anything is relayed, and null is returned
        /// for every method.
        /// </summary>
        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Calls.Add((targetMethod.Name, args));
            pending.Enqueue((targetMethod.Name, args));
            return null;
        }

        /// <summary>
        /// The proxy object is both the manager handed to the logic and the log, so whatever the
        /// logic sends through manager appears in Calls.
        /// </summary>
        public static MessageLog Create(out IABVMessageManager manager)
        {
            manager = DispatchProxy.Create<IABVMessageManager, MessageLog>();
            return (MessageLog)manager;
        }

        public int Count(string name) => Calls.Count(c => c.Name == name);
        /// <summary>
        /// LINQ Last throws InvalidOperationException when no call of that name was recorded,
        /// whereas Count simply returns 0.
        /// </summary>
        public object[] Last(string name) => Calls.Last(c => c.Name == name).Args;
        public void Clear() { Calls.Clear(); pending.Clear(); }

        /// <summary>Runs the queued calls until none is left, the game ends, or a call stays unanswered.</summary>
        public void Drive(Game game, IABVMessageManager mm, IabvAI ai1, IabvAI ai2, int maxSteps = 200000)
        {
            // The loop stops at maxSteps, on an empty queue, or once the game has ended. If a
            // relayed call leads to no new call, the queue can empty and the run stops there.
            for (int step = 0; step < maxSteps && pending.Count > 0 && !game.MetaGameInfos.GameEnded; step++)
            {
                // Calls are taken first in, first out, so anything queued during Relay waits
                // behind calls that were already pending.
                var (name, a) = pending.Dequeue();
                Relay(game, mm, name, a, ai1, ai2);
            }
        }

        private static void Relay(Game game, IABVMessageManager mm, string name, object[] a, IabvAI ai1, IabvAI ai2)
        {
            // Most calls carry the player id as their first argument; if it is not a Guid, p is
            // Guid.Empty. Ai returns ai2 for every id other than PlayerOneID.
            Guid p = a.Length > 0 && a[0] is Guid g ? g : Guid.Empty;
            IabvAI Ai(Guid id) => id == game.PlayerOneID ? ai1 : ai2;
            Player P(Guid id) => game.Players[id];
            switch (name)
            {
                case "RequestPlaceWorker": GameLogicController.PlaceWorker(game, (ActionFieldType)a[1], p, mm); break;
                case "RequestEndAction": GameLogicController.EndAction(game, p, mm); break;
                case "RequestEndTurn": GameLogicController.EndTurn(game, p, mm); break;
                case "RequestPlaceAnimal": GameLogicController.PlaceAnimal(game, p, (AnimalType)a[1], (int)a[3], (int)a[2], mm); break;
                case "RequestRemoveAnimal": GameLogicController.RemoveAnimal(game, p, (AnimalType)a[1], (int)a[2], (int)a[3], mm); break;
                case "RequestCompleteActionPlaceObject": GameLogicController.CompleteActionPlaceObjects(game, p, (List<int>)a[1], mm); break;
                case "RequestCompleteActionDone": GameLogicController.CompleteActionDone(game, p, mm); break;
                case "RequestCompleteActionDirection": GameLogicController.CompleteActionChooseDirection(game, p, (BorderDirection)a[1], mm); break;
                case "RequestCompleteActionChooseRessource": GameLogicController.CompleteActionChooseRessource(game, p, (RessourceType)a[1], mm); break;
                case "RequestCompleteActionChooseBuilding": GameLogicController.CompleteActionChooseBuilding(game, p, (BuildingType)a[1], mm); break;
                case "RequestCompleteActionChooseAnimal": GameLogicController.CompleteActionChooseAnimal(game, p, (AnimalType)a[1], mm); break;
                case "RequestCompleteActionOptional": GameLogicController.CompleteActionOptional(game, p, (bool)a[1], mm); break;
                case "RequestAdditionalAction": GameLogicController.AdditionalAction(game, p, (string)a[1], mm); break;
                case "RequestCompleteMoveStallTrough": GameLogicController.CompleteActionMoveStallTrough(game, p, (int)a[1], (int)a[2], (bool)a[3], mm); break;

                // The AI places a worker only when the second argument is true; otherwise the
                // notice is ignored.
                case "DisplayWorkPhase": if ((bool)a[1]) Ai(p).DoPlaceWorker(game, P(p), mm); break;
                case "DisplayActionDone":
                    // The AI is asked only while this player still has unplaced animals; otherwise
                    // the action is ended directly on the player's behalf.
                    if (PlayerController.GetUnplacedAnimals(P(p)).Count > 0) Ai(p).DoActionDone(game, P(p), mm);
                    else GameLogicController.EndAction(game, p, mm);
                    break;
                // For breeding, the player id is the second argument, not the first.
                case "DisplayBreeding": Ai((Guid)a[1]).DoBreedingPhase(game, P((Guid)a[1]), mm); break;
                case "DisplayAnimalPlaced":
                case "DisplayAnimalRemoved":
                    // A placed-animal notice whose fifth argument is true ends the relay here. Any
                    // other placement or removal asks the same player for the next move, using the
                    // breeding handler during breeding phases and the action-done handler at all
                    // other times.
                    if (name == "DisplayAnimalPlaced" && (bool)a[4]) break;
                    if (IsBreeding(game)) Ai(p).DoBreedingPhase(game, P(p), mm);
                    else Ai(p).DoActionDone(game, P(p), mm);
                    break;
                // For these three interactions the player id is the third argument.
                case "InteractionPlaceBorder": { var id = (Guid)a[2]; Ai(id).DoPlaceBorders(game, P(id), mm); break; }
                case "InteractionPlaceFutterTrog": { var id = (Guid)a[2]; Ai(id).DoPlaceFutterTrog(game, P(id), mm); break; }
                case "InteractionUpgradeStall": { var id = (Guid)a[2]; Ai(id).DoUpgradeStall(game, P(id), mm); break; }
                case "InteractionEarnFarmFields": Ai(p).DoEarnFarmField(game, P(p), mm); break;
                // From here on the player id is the second argument, and in the next three cases
                // the first argument carries the amount or the animal list.
                case "InteractionChooseSpecialBuilding": { var id = (Guid)a[1]; Ai(id).DoChooseSpecialBuilding(game, P(id), mm); break; }
                case "InteractionPlaceBuilding": { var id = (Guid)a[1]; Ai(id).DoPlaceBuilding(game, P(id), mm); break; }
                case "InteractionUpgradeWohnhuette": { var id = (Guid)a[1]; Ai(id).DoUpgradeWohnhuette(game, P(id), mm); break; }
                case "InteractionPayWoodStone": { var id = (Guid)a[1]; Ai(id).DoPayRessource(game, P(id), (int)a[0], mm); break; }
                case "InteractionPlayerChoseAnimal": { var id = (Guid)a[1]; Ai(id).DoPlayerEarnChosenAnimal(game, P(id), (List<AnimalType>)a[0], mm); break; }
                case "InteractionPlayerPayChosenAnimal": { var id = (Guid)a[1]; Ai(id).DoPlayerPayChosenAnimal(game, P(id), (List<AnimalType>)a[0], mm); break; }
                case "InteractionOptional": { var id = (Guid)a[1]; Ai(id).DoOptional(game, P(id), mm); break; }
            }
        }

        /// <summary>
        /// Only Breed1, Breed2 and ExtraBreed count as breeding phases for the relay above.
        /// </summary>
        private static bool IsBreeding(Game game) =>
            game.GamePhase == GamePhase.Breed1 || game.GamePhase == GamePhase.Breed2 || game.GamePhase == GamePhase.ExtraBreed;
    }

    public static class TestGames
    {
        /// <summary>
        /// Both players get fresh Guids and the names One and Two. The numeric settings are fixed,
        /// and calling with no building names passes an empty list.
        /// </summary>
        public static Game NewGame(params string[] specialBuildings) =>
            GameLogicController.CreateNewGame(GameType.TwoPlayer, "One", "Two", Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(),
                60, 4, 4, 10, 8, 3, specialBuildings.ToList());

        /// <summary>A new game in its first work phase, with the log of what the logic showed.</summary>
        public static Game Started(out MessageLog log, out IABVMessageManager mm, params string[] specialBuildings)
        {
            Game game = NewGame(specialBuildings);
            log = MessageLog.Create(out mm);
            // Calls made while starting the game are recorded and stay queued until Drive or
            // Clear.
            new GameLogicController().StartGame(game, mm);
            return game;
        }

        public static Player One(this Game game) => game.Players[game.PlayerOneID];
        public static Player Two(this Game game) => game.Players[game.PlayerTwoID];
    }
}

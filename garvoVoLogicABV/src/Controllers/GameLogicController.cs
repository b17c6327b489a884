/*
 * Runs a two-player farm game as a state machine over GamePhase. A new game starts in Fill.
 * FillPhase stocks the action fields and opens Work, where players place workers until both run
 * out. The game then passes through Return, the before-breeding building actions, breeding,
 * after-breeding and end of turn, and goes back to BeforeFill for the next round or ends with
 * scoring. Phase methods call each other directly, so a phase with nothing to do falls straight
 * through to the next one in the same call. A phase that starts a queued building action stops
 * there and waits. It resumes when the CompleteAction methods and EndAction are called. Every
 * piece of state lives on the Game passed in: GamePhase, CurrentPlayer, the per-player
 * PlayerRoundDescriptions, EndTurnRequest and ExtraBreedAction. PlaceWorker also keeps a one-step
 * snapshot in PreviousState, which SetGameToPreviousState restores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.ABV.Model;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.ABV.Model.Actions;
using garvoVo.Logic.ABV.Model.Preconditions;
using garvoVo.BaseLogic.Social;

namespace garvoVo.Logic.ABV.Controllers
{
    /// <summary>
    /// The instance methods only adapt the controller interface to the static methods. The class
    /// declares no fields, so two games never share state through this class.
    /// ActionController.CheckScore, used during scoring, is the one static value touched from here.
    /// </summary>
    public class GameLogicController : IGameLogicController<Game, garvoVo.Logic.ABV.Model.Player, garvoVo.Logic.ABV.Model.Statistics>
    {
        #region Create
        /// <summary>
        /// Builds 200 Guids, each from Guid.NewGuid, so every call returns a fresh list.
        /// </summary>
        public static List<Guid> CreateGuidsSet()
        {
            List<Guid> result = new List<Guid>();

            for (int i = 0; i < 200; i++)
            {
                result.Add(Guid.NewGuid());
            }

            return result;
        }

        /// <summary>
        /// The cast throws InvalidCastException unless AdditionalGameData is an
        /// ABVAdditionalGameData. The first sorted entry becomes player one and the last becomes
        /// player two. With a single entry, First and Last are the same player, and the second
        /// Players.Add in the static overload throws on the duplicate key.
        /// </summary>
        public Model.Game CreateNewGame(CustomGameDescription gameDescription)
        {
            var additionalData = (ABVAdditionalGameData)gameDescription.AdditionalGameData;
            PlayerIdNamePic player1 = gameDescription.SortedPlayerNamePairs.First();
            PlayerIdNamePic player2 = gameDescription.SortedPlayerNamePairs.Last();
            Game game = CreateNewGame(gameDescription.GameType,player1.Name, player2.Name,
                                   player1.Id, player2.Id, gameDescription.GameId,
                                   gameDescription.TurnTimeInMinutes, additionalData.FarmFieldExpansions,
                                   additionalData.StallStallungen, additionalData.FutterTrogCount,
                                   additionalData.RoundAmount, additionalData.WorkersAmount, additionalData.SelectedBuildings);

            // The static overload takes only names and ids, so image urls are copied onto the
            // created players afterwards. They are looked up by the same ids used to create them.
            game.Players[player1.Id].ImageUrl = player1.ImageUrl;
            game.Players[player2.Id].ImageUrl = player2.ImageUrl;
            
            return game;
        }
        
        /// <summary>
        /// Create a new game based on an id to identify the game
        /// The game is in Fill phase, no start rules apply yet
        /// </summary>
        /// <returns></returns>
        public static Game CreateNewGame(garvoVo.BaseLogic.BaseModel.GameType gameType, string PlayerOneName, string PlayerTwoName, 
                                                                                      Guid playerOneId, Guid playerTwoId,
                                                                                      Guid gameid,
                                                                                      int turnTimeInMinutes, 
                                                                                      int farmFieldExpansions, int stallStallungen, int futterTrogCount, 
                                                                                      int roundAmount, int workersAmount, List<string> specialBuildings)
        {
            // Set up the game
            Game game = new Game()
            {
                CurrentPlayer = Guid.Empty,
                CurrentRound = -1,
                EarnFarmFieldsLeft = farmFieldExpansions,
                FinalRoundIndex = roundAmount - 1,
                StartPlayer = Guid.Empty,
                Id = gameid,
                MetaGameInfos = new MetaGameInfos() { GameType = gameType, TimeForTurn = TimeSpan.FromMinutes(turnTimeInMinutes), GameStartDate = DateTime.UtcNow },
                StallStallungLeft = stallStallungen,
                FutterTrogLeft = futterTrogCount,
                NextObjectIndex = 0,
                NextPastureIndex = 0
            };
            // The initializer sets CurrentRound to -1 so that the increment in FillPhase makes the
            // first round 0. FinalRoundIndex is zero-based: with a roundAmount of 8 it is 7, and
            // EndTurn ends the game once CurrentRound is no longer below it. The due time is
            // measured from creation, using the turn length set just above.
            game.MetaGameInfos.NextTurnDueTime = DateTime.UtcNow + game.MetaGameInfos.TimeForTurn;

            game.PlayerOneID = playerOneId;
            game.PlayerTwoID = playerTwoId;

            // This step records the actions of round 0. FillPhase adds a new step only for rounds
            // above 0, and PlaceWorker always writes into the last step.
            game.TurnSteps.Add(new TurnStep());

            // GetAdditionalGameData reads this dictionary back by position and treats every entry
            // after the seventh as a selected special building. Changing how many base buildings
            // come first would shift that split.
            game.AllBuildings = BuildingController.CreateAllBuildings(specialBuildings);

            // Each player is created against the same game, with the same number of workers. Both
            // are keyed in Players by their id, which the rest of the class uses for lookups.
            Player player1 = PlayerController.CreatePlayer(PlayerOneName, playerOneId, game, workersAmount);
            game.Players.Add(player1.Id, player1);

            Player player2 = PlayerController.CreatePlayer(PlayerTwoName, playerTwoId, game, workersAmount);
            game.Players.Add(player2.Id, player2);

            // Player one begins every Work phase, because FillPhase copies StartPlayer into
            // CurrentPlayer and nothing in this class changes StartPlayer except an undo.
            game.StartPlayer = player1.Id;

            //Wohnhuette, Stall and Stallung are not part of the available buildings
            foreach (var building in game.AllBuildings)
            {
                // These three building types stay in AllBuildings for scoring lookups but are not
                // offered in AvailableBuildings.
                if (building.Key == BuildingType.Wohnhuette || building.Key == BuildingType.Stall || building.Key == BuildingType.Stallung)
                    continue;
                else
                    game.AvailableBuildings.Add(building.Key);
            }

            game.ActionFields = ActionFieldController.CreateActionFields();
            
            // StartGame calls FillPhase, which throws unless the phase is exactly Fill, so this
            // must be set before the game is started.
            game.GamePhase = GamePhase.Fill;

            // Every later method indexes PlayerRoundDescriptions by player id without checking the
            // key. Both entries must exist before the first worker is placed, or a
            // KeyNotFoundException follows.
            game.PlayerRoundDescriptions[playerOneId] = new ActiveRoundDescription();
            game.PlayerRoundDescriptions[playerTwoId] = new ActiveRoundDescription();
            
            return game;
        }
        #endregion
        #region Base Methods
        /// <summary>
        /// A null manager is replaced with the dummy manager, so the phase code can report messages
        /// without a client. A manager that is supplied but does not implement IABVMessageManager
        /// becomes null through the as cast, and FillPhase then fails on its first display call.
        /// </summary>
        public void StartGame(Game game, IMessageManagerBase messageManager)
        {
            if (messageManager == null)
            {
                messageManager = new ABVDummyMessageManager();
            }

            FillPhase(game, messageManager as IABVMessageManager);
        }

        /// <summary>
        /// Walks AllBuildings in enumeration order and reports every key from position 7 on by its
        /// enum name. With 10 entries, positions 7, 8 and 9 are returned. With seven or fewer, the
        /// list stays empty. Only SelectedBuildings is set on the returned data.
        /// </summary>
        public IAdditionalGameData GetAdditionalGameData(Game game)
        {
            ABVAdditionalGameData additionalData = new ABVAdditionalGameData();
            List<string> selectedBuildings = new List<string>();

            //Every building after the first 7 is a selected special building
            if (game.AllBuildings.Count > 7)
            {
                for (int i = 7; i < game.AllBuildings.Count; i++)
                {
                    selectedBuildings.Add(game.AllBuildings.ElementAt(i).Key.ToString());
                }
            }

            additionalData.SelectedBuildings = selectedBuildings;
            return additionalData;
        }
        #endregion

        #region Surrender and due time
        /// <summary>
        /// Surrender in ongoing game. A surrender can occur out of the game itself, but also when playing the phone
        /// game and a websocket connection dies
        /// </summary>
        public static void Surrender(Game game, Guid surrenderId, IABVMessageManager messageManager)
        {
            // Both players are scored first, so the end-game display gets full score details even
            // though the rounds were not finished.
            foreach (Player player in game.Players.Values)
                CalculatePlayerScore(game, messageManager, new KeyValuePair<Guid, Player>(player.Id, player));

            // The winner is the first player whose id differs from the surrendering id. With two
            // players, that is the opponent. GamePhase is not moved to End here, unlike in
            // EndGame.
            Player winnerOrSurrender = game.Players.Values.FirstOrDefault(arg1 => arg1.Id != surrenderId);
            game.MetaGameInfos.WinnerId = winnerOrSurrender.Id;
            game.MetaGameInfos.GameEnded = true;
            game.MetaGameInfos.GameEndDate = DateTime.UtcNow;
            // The last argument is true here, where EndGame passes false, so the message manager
            // can tell a surrender ending apart from a normal one.
            messageManager.DisplayEndGame(game.Players[game.PlayerOneID].ABVScoreDetail, game.Players[game.PlayerTwoID].ABVScoreDetail, game.Players[game.PlayerOneID].Score, game.Players[game.PlayerTwoID].Score, winnerOrSurrender.Id, true, true);
        }

        /// <summary>
        /// A timeout only records the end and the given winner in MetaGameInfos. No scores are
        /// calculated, and GamePhase is left as it was.
        /// </summary>
        public static void EndGameBecauseOfDueTime(Game game, Guid winner, IABVMessageManager messageManager)
        {
            game.MetaGameInfos.GameEnded = true;
            game.MetaGameInfos.WinnerId = winner;
            game.MetaGameInfos.GameEndDate = DateTime.UtcNow;
        }

#endregion
        #region Specific Phases

        /// <summary>
        /// BeforeFillPhase executes the on-turn actions of the players' buildings.
        /// In this case the player doesn't have to place a worker to get the benefits from his building
        /// </summary>
        /// <param name="game"></param>
        public static void BeforeFillPhase(Game game, IABVMessageManager messageManager)
        {
            // BeforeFill1 handles player one and BeforeFill2 handles player two. EndTurn enters
            // this method in BeforeFill1, and EndAction moves it on after each player's actions
            // finish.
            if (game.GamePhase != GamePhase.BeforeFill1 && game.GamePhase != GamePhase.BeforeFill2)
                throw new Exception("Game is not in BeforeFill Phase but in: " + game.GamePhase);

            // For each building player one owns, every on-turn action whose preconditions all pass
            // is executed at once through CheckAndExecuteAction, not queued. If at least one ran,
            // the phase stays BeforeFill1 until EndAction advances it. The last argument to
            // EvaluatePrecondition is true for player one and false for player two.
            if (game.GamePhase == GamePhase.BeforeFill1)
            {
                bool hadToExecute = false;
                game.CurrentPlayer = game.PlayerOneID;
                foreach (BuildingType type in game.Players[game.PlayerOneID].Farm.Buildings.Keys)
                {
                    foreach (IAction action in game.AllBuildings[type].OnTurnActions)
                    {
                        bool allpreconditionsTrue = true;
                        foreach (IPrecondition precondition in action.Preconditions)
                        {
                            if (!PreconditionController.EvaluatePrecondition(precondition, game, game.Players[game.PlayerOneID], true))
                            {
                                allpreconditionsTrue = false;
                                break;
                            }
                        }
                        if (!allpreconditionsTrue)
                            continue;
                        // The flag is set before the action runs, so a single passing action is
                        // enough to stop the automatic move to BeforeFill2.
                        hadToExecute = true;
                        ActionController.CheckAndExecuteAction(action, game, game.Players[game.PlayerOneID], messageManager);
                    }
                }
                if (!hadToExecute)
                {
                    game.GamePhase = GamePhase.BeforeFill2;
                    // When nothing applied to player one, the method recurses straight into player
                    // two's part within the same call.
                    BeforeFillPhase(game, messageManager);
                }
            }
            else if (game.GamePhase == GamePhase.BeforeFill2)
            {
                bool hadToExecute = false;
                game.CurrentPlayer = game.PlayerTwoID;
                foreach (BuildingType type in game.Players[game.PlayerTwoID].Farm.Buildings.Keys)
                {
                    foreach (IAction action in game.AllBuildings[type].OnTurnActions)
                    {
                        bool allpreconditionsTrue = true;
                        foreach (IPrecondition precondition in action.Preconditions)
                        {
                            // The same check as for player one, with the player flag set to false.
                            if (!PreconditionController.EvaluatePrecondition(precondition, game, game.Players[game.PlayerTwoID], false))
                            {
                                allpreconditionsTrue = false;
                                break;
                            }
                        }
                        if (!allpreconditionsTrue)
                            continue;
                        hadToExecute = true;
                        ActionController.CheckAndExecuteAction(action, game, game.Players[game.PlayerTwoID], messageManager);
                    }
                }
                // If player two had nothing to run either, the game goes directly on to Fill, so a
                // round with no on-turn actions passes from EndTurn to Work in one call.
                if (!hadToExecute)
                {
                    game.GamePhase = GamePhase.Fill;
                    FillPhase(game, messageManager);
                }
            }
        }

        /// <summary>
        /// The FillPhase distributes resources onto the action fields that can be gotten
        /// </summary>
        /// <param name="game"></param>
        public static void FillPhase(Game game, IABVMessageManager messageManager)
        {
            // Entered from StartGame for the first round and from BeforeFill2 for later rounds. In
            // both cases the phase must already be Fill.
            if (game.GamePhase != GamePhase.Fill)
                throw new Exception("Game is not in Fill Phase but in: " + game.GamePhase);

            // The reset clears the last placer from the previous round, so the first EndAction in
            // Work compares against this round's placements only.
            game.LastWorkerPlacedPlayer = Guid.Empty;

            // On the first call, -1 becomes 0 and the display shows round 1. Rounds after that get
            // a new TurnStep, so each round's placed actions are recorded separately.
            game.CurrentRound++;
            if (game.CurrentRound > 0)
                game.TurnSteps.Add(new TurnStep());
            messageManager.DisplayFillPhase(game.CurrentRound + 1);

            foreach (var kvp in game.ActionFields)
            {
                // Each action field is refilled through ActionFieldController before any worker
                // can be placed.
                ActionFieldController.DoFillPhase(kvp.Value, game, messageManager);
            }

            foreach (var player in game.Players)
            {
                // ActionsLeft is the per-round worker budget that PlaceWorker decrements and
                // SwapPlayer checks to decide when Work is over.
                player.Value.ActionsLeft = player.Value.WorkerPerRound;
            }

            game.CurrentPlayer = game.StartPlayer;
            game.GamePhase = GamePhase.Work;
            messageManager.DisplayWorkPhase(game.CurrentPlayer, true);
        }

        /// <summary>
        /// The player wants to execute an action by placing a worker.
        /// </summary>
        /// <param name="game"></param>
        /// <param name="requestingPlayer"></param>
        /// <param name="targetType"></param>
        public static void PlaceWorker(Game game, ActionFieldType targetType, Guid requestingPlayer, IABVMessageManager messageManager)
        {
            // The checks run in a fixed order: phase, turn, a free field, a worker left, and no
            // unfinished action. They all come before the snapshot, so a rejected request changes
            // nothing.
            if (game.GamePhase != GamePhase.Work)
                throw new Exception("Game is not in Work Phase but in " + game.GamePhase);

            if (game.CurrentPlayer != requestingPlayer)
                throw new Exception("Wrong player!");

            if (game.ActionFields[targetType].OccupiedBy != Guid.Empty)
                throw new Exception("Actionfield already in use!");

            Player player = game.Players[requestingPlayer];

            if (player.ActionsLeft == 0)
                throw new Exception("Player has no more actions. Why has the new round not started?");

            if (game.PlayerRoundDescriptions[requestingPlayer].ActionToComplete != null)
                throw new Exception("Player has an action he should complete");

            // The snapshot is taken before any change for this placement, so an undo returns to
            // the state just before the worker was placed. Only one level is kept, because each
            // placement overwrites PreviousState.
            game.PreviousState = GameStateController.Copy(game);
            // The field name goes into the current round's step. SetGameToPreviousState uses the
            // number of recorded actions to decide what it returns.
            game.TurnSteps[game.TurnSteps.Count - 1].Actions.Add(targetType.ToString());
            game.LastWorkerPlacedPlayer = requestingPlayer;

            // The player's round description is reset before the new field's actions are queued,
            // so leftovers from the previous placement do not mix in.
            game.PlayerRoundDescriptions[requestingPlayer].Clear();
            game.PlayerRoundDescriptions[requestingPlayer].ActiveActionField = targetType;

            player.ActionsLeft--;
            ActionField field = game.ActionFields[targetType];
            field.OccupiedBy = requestingPlayer;
            // Every OnUse action of the field is queued in order. The first is removed and run at
            // once, and the rest stay queued for later steps. First throws if the queue is empty,
            // so any field reachable here needs at least one OnUse action.
            foreach (IAction action in field.OnUseAction)
            {
                game.PlayerRoundDescriptions[requestingPlayer].EnqueuedActions.Add(action);
            }

            IAction first = game.PlayerRoundDescriptions[requestingPlayer].EnqueuedActions.First();
            game.PlayerRoundDescriptions[requestingPlayer].EnqueuedActions.RemoveAt(0);
            
            ActionController.CheckAndExecuteAction(first, game, player, messageManager);

            //Special if the board is split in two
            if(game.ParallelPlay)
                SwapPlayer(game, requestingPlayer, messageManager);
        }

        /// <summary>
        /// There is no phase check, only a turn check. The action is matched by an exact,
        /// case-sensitive comparison of LocaCode, and the first match wins.
        /// </summary>
        public static void AdditionalAction(Game game, Guid requestingPlayer, String actionType, IABVMessageManager messageManager)
        {
            if (game.CurrentPlayer != requestingPlayer)
                throw new Exception("Wrong player!");

            OptionalAction selectedAction = null;
            Player player = game.Players[requestingPlayer];

            foreach (var action in player.AdditionalActions)
            {
                if (action.LocaCode == actionType)
                {
                    selectedAction = action;
                    break;
                }
            }

            if (selectedAction == null)
                throw new Exception("Player doesn't have the action: " + actionType);

            ActionController.CheckAndExecuteAction(selectedAction, game, player, messageManager);
        }

        /// <summary>
        /// When the current player is not the last one who placed a worker, the turn has already
        /// changed, for example by the ParallelPlay swap, so the current player is only prompted
        /// again. Otherwise the turn goes to the opponent, unless the opponent still has an action
        /// to complete. If the opponent has no workers left, the requester keeps playing when they
        /// still have some. If neither has any, Work ends and Return starts. Example: A places the
        /// last of two workers while B has one left, so B moves next.
        /// </summary>
        public static void SwapPlayer(Game game, Guid requestingPlayer, IABVMessageManager messageManager)
        {
            if (game.CurrentPlayer != game.LastWorkerPlacedPlayer)
            {
                messageManager.DisplayWorkPhase(game.CurrentPlayer, false);
            }
            else //swap the player
            {
                // This picks the id that differs from CurrentPlayer. With two players, that is the
                // opponent, and First throws if there is none.
                Guid notPlayer = game.Players.Values.Select(p => p.Id).First(guid => guid != game.CurrentPlayer);
                
                //Dont swap and stop it if notplayer is currently doing something
                if (game.PlayerRoundDescriptions[notPlayer].ActionToComplete != null)
                    return;
                
                game.CurrentPlayer = notPlayer;
                // The due time is reset as soon as the turn changes, including when it bounces
                // back to the requester just below.
                game.MetaGameInfos.NextTurnDueTime = DateTime.UtcNow + game.MetaGameInfos.TimeForTurn;
                if (game.Players[game.CurrentPlayer].ActionsLeft == 0)
                {
                    if (game.Players[requestingPlayer].ActionsLeft > 0)
                    {
                        game.CurrentPlayer = requestingPlayer;
                        messageManager.DisplayWorkPhase(game.CurrentPlayer, true);
                    }
                    else
                    {
                        game.GamePhase = GamePhase.Return;
                        // Both workforces are used up, so the rest of the round (Return,
                        // before-breeding, breeding) runs from inside this call.
                        ReturnPhase(game, messageManager);
                    }
                }
                else
                {
                    messageManager.DisplayWorkPhase(game.CurrentPlayer, true);
                }
            }
        }

        /// <summary>
        /// The "execution of the player" has ended - either because it had no more
        /// completing actions or because he was not supposed to provide some data more into an action
        /// </summary>
        public static void EndAction(Game game, Guid requestingPlayer, IABVMessageManager messageManager)
        {
            // Only the requesting player is checked for unplaced animals, unless their description
            // set PreventAnimalLoss. The id is passed as a string and parsed back inside
            // CheckAnimalLoss.
            if (!game.PlayerRoundDescriptions[requestingPlayer].PreventAnimalLoss)
                CheckAnimalLoss(game, messageManager, requestingPlayer.ToString());
            // The description is cleared before the next phase starts, so the phase methods below
            // queue into a fresh description.
            game.PlayerRoundDescriptions[requestingPlayer].Clear();
            // Maps each phase to its next step once a player's action chain is over. Work hands
            // the turn on. The before-breeding phases advance one step per player. Breed1, Breed2,
            // AfterBreeding, ExtraAfterBreeding and ExtraBreed go to EndTurn. BeforeFill advances
            // per player. Other phases, such as Fill, Return or End, do nothing here.
            if (game.GamePhase == GamePhase.Work) //if its work
            {
                SwapPlayer(game, requestingPlayer, messageManager);
            }
            else if (game.GamePhase == GamePhase.BeforeFirstBreeding1)
            {
                game.GamePhase = GamePhase.BeforeFirstBreeding2;
                BeforeBreedingPhase(game, messageManager);
            }
            else if (game.GamePhase == GamePhase.BeforeFirstBreeding2)
            {
                game.GamePhase = GamePhase.BeforeSecondBreeding1;
                BeforeSecondBreedingPhase(game, messageManager);
            }
            else if (game.GamePhase == GamePhase.BeforeSecondBreeding1)
            {
                game.GamePhase = GamePhase.BeforeSecondBreeding2;
                BeforeSecondBreedingPhase(game, messageManager);
            }
            else if (game.GamePhase == GamePhase.BeforeSecondBreeding2)
            {
                game.GamePhase = GamePhase.Breed1;
                BreedingPhase(game, messageManager);
            }
            else if (game.GamePhase == GamePhase.Breed1)
            {
                EndTurn(game, requestingPlayer, messageManager);
            }
            else if (game.GamePhase == GamePhase.Breed2)
            {
                EndTurn(game, requestingPlayer, messageManager);
            }
            else if (game.GamePhase == GamePhase.AfterBreeding || game.GamePhase == GamePhase.ExtraAfterBreeding)
            {
                EndTurn(game, requestingPlayer, messageManager);
            }
            else if (game.GamePhase == GamePhase.BeforeFill1)
            {
                game.GamePhase = GamePhase.BeforeFill2;
                BeforeFillPhase(game, messageManager);
            }
            else if (game.GamePhase == GamePhase.BeforeFill2)
            {
                game.GamePhase = GamePhase.Fill;
                FillPhase(game, messageManager);
            }
            else if (game.GamePhase == GamePhase.ExtraBeforeFirstBreeding)
            {
                game.GamePhase = GamePhase.ExtraBeforeSecondBreeding;
                BeforeSecondBreedingPhase(game, messageManager);
            }
            else if (game.GamePhase == GamePhase.ExtraBeforeSecondBreeding)
            {
                game.GamePhase = GamePhase.ExtraBreed;
                BreedingPhase(game, messageManager);
            }
            else if (game.GamePhase == GamePhase.ExtraBreed)
            {
                EndTurn(game, requestingPlayer, messageManager);
            }
        }

        /// <summary>
        /// Return phase is internal and doesn't need any inputs
        /// </summary>
        /// <param name="game"></param>
        private static void ReturnPhase(Game game, IABVMessageManager messageManager)
        {

            // The caller must already have set Return. All fields are cleared first, then the
            // display is updated, then the before-breeding sequence starts for player one.
            if (game.GamePhase != GamePhase.Return)
                throw new Exception("Game is not in Return Phase but in " + game.GamePhase);

            foreach (var kvp in game.ActionFields)
            {
                ActionFieldController.DoReturnPhase(kvp.Value);
            }
            messageManager.DisplayReturnPhase();
            game.GamePhase = GamePhase.BeforeFirstBreeding1;
            BeforeBreedingPhase(game, messageManager);
        }

        /// <summary>
        /// Accepts player one, player two, or the extra breeding that a single player gets. Each
        /// call clears EndTurnRequest, so the end-turn count that follows breeding starts from
        /// zero.
        /// </summary>
        public static void BeforeBreedingPhase(Game game, IABVMessageManager messageManager)
        {
            if (game.GamePhase != GamePhase.BeforeFirstBreeding1 && game.GamePhase != GamePhase.BeforeFirstBreeding2 &&
                game.GamePhase != GamePhase.ExtraBeforeFirstBreeding)
                throw new Exception("Game is not in Breed Phase but in " + game.GamePhase);

            game.EndTurnRequest.Clear();

            // The BeforeReproduction1Actions of every owned building are appended to player one's
            // queue. If none exist, the method recurses into player two's part. Otherwise the
            // first queued action runs, and EndAction later moves on to BeforeFirstBreeding2.
            // Unlike BeforeFillPhase, no preconditions are evaluated here.
            if (game.GamePhase == GamePhase.BeforeFirstBreeding1)
            {
                bool beforeBreedingRequestsSet = false;
                game.CurrentPlayer = game.PlayerOneID;
                foreach (var bType in game.Players[game.PlayerOneID].Farm.Buildings.Keys)
                {
                    Building building = game.AllBuildings[bType];
                    foreach (var action in building.BeforeReproduction1Actions)
                    {
                        beforeBreedingRequestsSet = true;
                        game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions.Add(action);
                    }
                }

                if (!beforeBreedingRequestsSet)
                {
                    game.GamePhase = GamePhase.BeforeFirstBreeding2;
                    BeforeBreedingPhase(game, messageManager);
                }
                else
                {
                    IAction first = game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions[0];
                    game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions.RemoveAt(0);

                    ActionController.CheckAndExecuteAction(first, game, game.Players[game.PlayerOneID], messageManager);
                }
            }
            else if (game.GamePhase == GamePhase.BeforeFirstBreeding2)
            {
                // The same step for player two. With nothing queued, it skips ahead to the second
                // before-breeding step for player one.
                bool beforeBreedingRequestsSet = false;
                game.CurrentPlayer = game.PlayerTwoID;
                foreach (var bType in game.Players[game.PlayerTwoID].Farm.Buildings.Keys)
                {
                    Building building = game.AllBuildings[bType];
                    foreach (var action in building.BeforeReproduction1Actions)
                    {
                        beforeBreedingRequestsSet = true;
                        game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions.Add(action);
                    }
                }

                if (!beforeBreedingRequestsSet)
                {
                    game.GamePhase = GamePhase.BeforeSecondBreeding1;
                    BeforeSecondBreedingPhase(game, messageManager);
                }
                else
                {
                    IAction first = game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions[0];
                    game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions.RemoveAt(0);

                    ActionController.CheckAndExecuteAction(first, game, game.Players[game.PlayerTwoID], messageManager);
                }
            }
            else if (game.GamePhase == GamePhase.ExtraBeforeFirstBreeding)
            {
                // The extra phase does not set CurrentPlayer. It uses whichever player is current
                // on entry, and with nothing queued it goes on to ExtraBeforeSecondBreeding.
                bool beforeBreedingRequestsSet = false;
                foreach (var bType in game.Players[game.CurrentPlayer].Farm.Buildings.Keys)
                {
                    Building building = game.AllBuildings[bType];
                    foreach (var action in building.BeforeReproduction1Actions)
                    {
                        beforeBreedingRequestsSet = true;
                        game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions.Add(action);
                    }
                }

                if (!beforeBreedingRequestsSet)
                {
                    game.GamePhase = GamePhase.ExtraBeforeSecondBreeding;
                    BeforeSecondBreedingPhase(game, messageManager);
                }
                else
                {
                    IAction first = game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions[0];
                    game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions.RemoveAt(0);

                    ActionController.CheckAndExecuteAction(first, game, game.Players[game.CurrentPlayer], messageManager);
                }
            }
        }

        /// <summary>
        /// Mirrors BeforeBreedingPhase, using BeforeReproduction2Actions. It also clears
        /// EndTurnRequest on each call.
        /// </summary>
        private static void BeforeSecondBreedingPhase(Game game, IABVMessageManager messageManager)
        {
            if (game.GamePhase != GamePhase.BeforeSecondBreeding1 && game.GamePhase != GamePhase.BeforeSecondBreeding2
                && game.GamePhase != GamePhase.ExtraBeforeSecondBreeding)
                throw new Exception("Game is not in Breed Phase but in " + game.GamePhase);

            game.EndTurnRequest.Clear();

            // Player one's second before-breeding actions are queued, and the first is run. With
            // none, the method recurses into player two's part.
            if (game.GamePhase == GamePhase.BeforeSecondBreeding1)
            {
                bool beforeBreedingRequestsSet = false;
                game.CurrentPlayer = game.PlayerOneID;
                foreach (var bType in game.Players[game.PlayerOneID].Farm.Buildings.Keys)
                {
                    Building building = game.AllBuildings[bType];
                    foreach (var action in building.BeforeReproduction2Actions)
                    {
                        beforeBreedingRequestsSet = true;
                        game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions.Add(action);
                    }
                }

                if (!beforeBreedingRequestsSet)
                {
                    game.GamePhase = GamePhase.BeforeSecondBreeding2;
                    BeforeSecondBreedingPhase(game, messageManager);
                }
                else
                {
                    IAction first = game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions[0];
                    game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions.RemoveAt(0);

                    ActionController.CheckAndExecuteAction(first, game, game.Players[game.PlayerOneID], messageManager);
                }
            }
            else if (game.GamePhase == GamePhase.BeforeSecondBreeding2)
            {
                // With nothing queued for player two, breeding starts directly with Breed1.
                bool beforeBreedingRequestsSet = false;
                game.CurrentPlayer = game.PlayerTwoID;
                foreach (var bType in game.Players[game.PlayerTwoID].Farm.Buildings.Keys)
                {
                    Building building = game.AllBuildings[bType];
                    foreach (var action in building.BeforeReproduction2Actions)
                    {
                        beforeBreedingRequestsSet = true;
                        game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions.Add(action);
                    }
                }

                if (!beforeBreedingRequestsSet)
                {
                    game.GamePhase = GamePhase.Breed1;
                    BreedingPhase(game, messageManager);
                }
                else
                {
                    IAction first = game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions[0];
                    game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions.RemoveAt(0);

                    ActionController.CheckAndExecuteAction(first, game, game.Players[game.PlayerTwoID], messageManager);
                }
            }
            else if (game.GamePhase == GamePhase.ExtraBeforeSecondBreeding)
            {
                // For the extra breeding, the current player's second before-breeding actions run.
                // With none, ExtraBreed starts at once.
                bool beforeBreedingRequestsSet = false;
                foreach (var bType in game.Players[game.CurrentPlayer].Farm.Buildings.Keys)
                {
                    Building building = game.AllBuildings[bType];
                    foreach (var action in building.BeforeReproduction2Actions)
                    {
                        beforeBreedingRequestsSet = true;
                        game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions.Add(action);
                    }
                }

                if (!beforeBreedingRequestsSet)
                {
                    game.GamePhase = GamePhase.ExtraBreed;
                    BreedingPhase(game, messageManager);
                }
                else
                {
                    IAction first = game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions[0];
                    game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions.RemoveAt(0);

                    ActionController.CheckAndExecuteAction(first, game, game.Players[game.CurrentPlayer], messageManager);
                }
            }
        }

        /// <summary>
        /// The Breeding is internal and doesnt allow further input
        /// The breeding does auto place!
        /// </summary>
        /// <param name="game"></param>
        private static void BreedingPhase(Game game, IABVMessageManager messageManager)
        {
            // Each breeding branch follows the same pattern for one player: add births, report
            // them, auto-place, then either end the turn or wait for the player.
            if (game.GamePhase != GamePhase.Breed1 && game.GamePhase != GamePhase.Breed2 &&
                game.GamePhase != GamePhase.ExtraBreed)
                throw new Exception("Game is not in Breed Phase but in " + game.GamePhase);
            if (game.GamePhase == GamePhase.Breed1)
            {
                game.CurrentPlayer = game.PlayerOneID;

                //Breed
                Dictionary<AnimalType, int> births = new Dictionary<AnimalType, int>();
                // The keys are copied into a list so the counts can be written while iterating.
                // Each type with at least MinAnimalToReproduce animals gains exactly one. Example:
                // with a minimum of 2, three sheep become four and one pig stays one, so births is
                // {Sheep: 1}.
                List<AnimalType> availableAnimalTypes = new List<AnimalType>(game.Players[game.PlayerOneID].Farm.RessourcePool.Animals.Keys);
                foreach (AnimalType animalType in availableAnimalTypes)
                {
                    if (game.Players[game.PlayerOneID].Farm.RessourcePool.Animals[animalType] < game.Players[game.PlayerOneID].MinAnimalToReproduce)
                        continue;
                    game.Players[game.PlayerOneID].Farm.RessourcePool.Animals[animalType]++;
                    births[animalType] = 1;
                }
                //Check if there were births but due to lack of space the player can't tell
                Dictionary<AnimalType, int> potentialAnimals = PlayerController.GetPotentialUnplaced(game, game.Players[game.PlayerOneID]);
                // The potentially unplaced animals are computed before auto-placement. Their
                // presence is passed to DisplayBreeding as a flag, and the display is sent only
                // when something was born.
                if (births.Count > 0)
                {
                    game.Players[game.PlayerOneID].Stats.BreedAnimals(births);
                    messageManager.DisplayBreeding(births, game.PlayerOneID, potentialAnimals.Count > 0);
                }

                //auto place the animals as possible
                PlayerController.PlaceAllPossible(game, game.Players[game.PlayerOneID], messageManager);

                // If auto-placement left nothing in hand, the turn ends at once. Otherwise the
                // method returns, and the player's later EndAction in Breed1 leads into EndTurn.
                Dictionary<AnimalType, int> animalsInHand = PlayerController.GetUnplacedAnimals(game.Players[game.PlayerOneID]);
                // If the user has no animals left we end the turn otherwise we wait for the user to do it
                if (animalsInHand.Count == 0)
                    EndTurn(game, game.PlayerOneID, messageManager);
                return; //else wait for the player to finish with: endbreeding action
            }
            else if (game.GamePhase == GamePhase.Breed2)
            {
                // Player two breeds after player one's end-turn request. EndTurn sets Breed2 and
                // calls this method.
                game.CurrentPlayer = game.PlayerTwoID;

                //Breed
                Dictionary<AnimalType, int> births = new Dictionary<AnimalType, int>();
                List<AnimalType> availableAnimalTypes = new List<AnimalType>(game.Players[game.PlayerTwoID].Farm.RessourcePool.Animals.Keys);
                foreach (AnimalType animalType in availableAnimalTypes)
                {
                    if (game.Players[game.PlayerTwoID].Farm.RessourcePool.Animals[animalType] < game.Players[game.PlayerTwoID].MinAnimalToReproduce)
                        continue;
                    game.Players[game.PlayerTwoID].Farm.RessourcePool.Animals[animalType]++;
                    births[animalType] = 1;
                }
                //Check if there were births but due to lack of space the player can't tell
                Dictionary<AnimalType, int> potentialAnimals = PlayerController.GetPotentialUnplaced(game, game.Players[game.PlayerTwoID]);
                if (births.Count > 0)
                {
                    game.Players[game.PlayerTwoID].Stats.BreedAnimals(births);
                    messageManager.DisplayBreeding(births, game.PlayerTwoID, potentialAnimals.Count > 0);
                }

                //Next autoplace, we always try to autoplace
                PlayerController.PlaceAllPossible(game, game.Players[game.PlayerTwoID], messageManager);

                Dictionary<AnimalType, int> animalsInHand = PlayerController.GetUnplacedAnimals(game.Players[game.PlayerTwoID]);
                // If the user has no animals left we transit to after breeding otherwise we wait for the user to do it
                if (animalsInHand.Count == 0)
                    EndTurn(game, game.PlayerTwoID, messageManager);
                return; //else wait for the player to finish with: endbreeding action
            }
            else if (game.GamePhase == GamePhase.ExtraBreed)
            {
                //Breed
                Dictionary<AnimalType, int> births = new Dictionary<AnimalType, int>();
                // The extra breeding affects only CurrentPlayer, as set before the extra phases
                // started.
                List<AnimalType> availableAnimalTypes = new List<AnimalType>(game.Players[game.CurrentPlayer].Farm.RessourcePool.Animals.Keys);
                foreach (AnimalType animalType in availableAnimalTypes)
                {
                    if (game.Players[game.CurrentPlayer].Farm.RessourcePool.Animals[animalType] < game.Players[game.CurrentPlayer].MinAnimalToReproduce)
                        continue;
                    game.Players[game.CurrentPlayer].Farm.RessourcePool.Animals[animalType]++;
                    births[animalType] = 1;
                }
                //Check if there were births but due to lack of space the player can't tell
                Dictionary<AnimalType, int> potentialAnimals = PlayerController.GetPotentialUnplaced(game, game.Players[game.CurrentPlayer]);
                if (births.Count > 0)
                {
                    game.Players[game.CurrentPlayer].Stats.BreedAnimals(births);
                    messageManager.DisplayBreeding(births, game.CurrentPlayer, potentialAnimals.Count > 0);
                }

                //Next autoplace, we always try to autoplace
                PlayerController.PlaceAllPossible(game, game.Players[game.CurrentPlayer], messageManager);

                Dictionary<AnimalType, int> animalsInHand = PlayerController.GetUnplacedAnimals(game.Players[game.CurrentPlayer]);
                // If the user has no animals left we end the turn otherwise we wait for the user to do it
                if (animalsInHand.Count == 0)
                    EndTurn(game, game.CurrentPlayer, messageManager);
                return; //else wait for the player to finish with: endbreeding action
            }
        }

        /// <summary>
        /// Request for this player to end his turn.
        /// If we are in breed1 or breed2 phase, we check against the request flag in gameData.
        /// We respect that feature only in ExtraBreed AFTER the normal before-Breed Phase
        /// </summary>
        /// <param name="game"></param>
        /// <param name="requestingPlayer"></param>
        public static Boolean EndTurn(Game game, Guid requestingPlayer, IABVMessageManager messageManager)
        {
            //If we are not in the proper phase
            if (game.GamePhase != GamePhase.Breed1 && game.GamePhase != GamePhase.Breed2 && game.GamePhase != GamePhase.AfterBreeding
                && game.GamePhase != GamePhase.ExtraBreed && game.GamePhase != GamePhase.ExtraAfterBreeding)
                return false;

            //If the player already Requested the end turn, we wont reset the after-breeding action queue.
            else if (game.EndTurnRequest.Contains(requestingPlayer) && game.GamePhase != GamePhase.ExtraBreed)
                return false;

            //If its breed1 phase its a request to end turn ->then do breeding for other player
            else if (game.GamePhase == GamePhase.Breed1)
            {
                // Player one's breeding is done, so the after-breeding actions of their buildings
                // are collected. An AdditionalReproduction action is kept in ExtraBreedAction with
                // its owner, not queued; with several, the last one found wins. Other actions are
                // queued. With nothing queued, EndTurn recurses now in AfterBreeding and reaches
                // the request handling below. Otherwise the first action runs, and EndAction later
                // calls EndTurn in AfterBreeding.
                game.GamePhase = GamePhase.AfterBreeding;
                bool afterBreedingRequestsSet = false;
                game.CurrentPlayer = game.PlayerOneID;
                foreach (var bType in game.Players[game.PlayerOneID].Farm.Buildings.Keys)
                {
                    Building building = game.AllBuildings[bType];
                    foreach (var action in building.AfterReproductionActions)
                    {
                        if (action.ActionType == ActionType.AdditionalReproduction)
                        {
                            game.ExtraBreedAction = (AdditionalReproductionAction)action;
                            // Recording the owner lets the end-of-turn check evaluate the extra
                            // breeding against the right player, even after CurrentPlayer has
                            // moved to player two.
                            game.ExtraBreedAction.PlayerId = game.CurrentPlayer;
                        }
                        else
                        {
                            afterBreedingRequestsSet = true;
                            game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions.Add(action);
                        }
                    }
                }

                if (!afterBreedingRequestsSet)
                {
                    EndTurn(game, requestingPlayer, messageManager);
                }
                else
                {
                    IAction first = game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions[0];
                    game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions.RemoveAt(0);

                    ActionController.CheckAndExecuteAction(first, game, game.Players[game.PlayerOneID], messageManager);
                }
                // A false return means the game continues. Only the branch that calls EndGame
                // returns true.
                return false;
            }
            //if its breed2 phase its a request to end turn -> then do breeding for other player
            else if (game.GamePhase == GamePhase.Breed2)
            {
                // The same after-breeding collection for player two. Their AdditionalReproduction
                // replaces any ExtraBreedAction stored from player one.
                game.GamePhase = GamePhase.AfterBreeding;
                bool afterBreedingRequestsSet = false;
                game.CurrentPlayer = game.PlayerTwoID;
                foreach (var bType in game.Players[game.PlayerTwoID].Farm.Buildings.Keys)
                {
                    Building building = game.AllBuildings[bType];
                    foreach (var action in building.AfterReproductionActions)
                    {
                        if (action.ActionType == ActionType.AdditionalReproduction)
                        {
                            game.ExtraBreedAction = (AdditionalReproductionAction)action;
                            game.ExtraBreedAction.PlayerId = game.CurrentPlayer;
                        }
                        else
                        {
                            afterBreedingRequestsSet = true;
                            game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions.Add(action);
                        }
                    }
                }

                if (!afterBreedingRequestsSet)
                {
                    EndTurn(game, requestingPlayer, messageManager);
                }
                else
                {
                    IAction first = game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions[0];
                    game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions.RemoveAt(0);

                    ActionController.CheckAndExecuteAction(first, game, game.Players[game.PlayerTwoID], messageManager);
                }
                return false;
            }
            else if (game.GamePhase == GamePhase.ExtraBreed)
            {
                // After an extra breeding, AdditionalReproduction actions are skipped, so an extra
                // breeding cannot trigger another one. The phase becomes ExtraAfterBreeding, which
                // the request handling below treats as a final pass.
                game.GamePhase = GamePhase.ExtraAfterBreeding;
                bool afterBreedingRequestsSet = false;
                foreach (var bType in game.Players[game.CurrentPlayer].Farm.Buildings.Keys)
                {
                    Building building = game.AllBuildings[bType];
                    foreach (var action in building.AfterReproductionActions)
                    {
                        if (action.ActionType == ActionType.AdditionalReproduction)
                        {
                            //Can't do additional reproduction in Additional ;)
                        }
                        else
                        {
                            afterBreedingRequestsSet = true;
                            game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions.Add(action);
                        }
                    }
                }

                if (!afterBreedingRequestsSet)
                {
                    EndTurn(game, requestingPlayer, messageManager);
                }
                else
                {
                    IAction first = game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions[0];
                    game.PlayerRoundDescriptions[game.CurrentPlayer].EnqueuedActions.RemoveAt(0);

                    ActionController.CheckAndExecuteAction(first, game, game.Players[game.CurrentPlayer], messageManager);
                }
                return false;
            }
            else
            {
                // The full flow of a normal turn: player one's request (count 1) starts Breed2 for
                // player two. Player two's request (count 2) leads to the animal-loss check and
                // the end of the turn. The guard near the top of this method rejects a second
                // request from the same player.
                game.EndTurnRequest.Add(requestingPlayer);
                messageManager.DisplayEndTurnReady(requestingPlayer);

                //If second player has not yet ended and this is not the extrabreed phase
                if (game.EndTurnRequest.Count < 2 && game.GamePhase != GamePhase.ExtraAfterBreeding)
                {
                    game.GamePhase = GamePhase.Breed2;
                    BreedingPhase(game, messageManager);
                    return false; //Dont end game or change actions yet
                }
                else
                {
                    // Unplaced animals of both players are discarded before the extra breeding or
                    // the next round starts.
                    CheckAnimalLoss(game, messageManager);

                    // The extra breeding runs only when one was stored, its first precondition
                    // holds for its owner, and this is not already the extra pass. Only
                    // Preconditions[0] is evaluated.
                    if (game.ExtraBreedAction != null && PreconditionController.EvaluatePrecondition(game.ExtraBreedAction.Preconditions[0], game, game.Players[game.ExtraBreedAction.PlayerId], true) &&
                        game.GamePhase != GamePhase.ExtraAfterBreeding) //If there is an extra breed
                    {
                        ActionController.CheckAndExecuteAction(game.ExtraBreedAction, game, game.Players[game.ExtraBreedAction.PlayerId], messageManager);
                        return false; //Dont end game or change actions yet
                    }
                    else //if the turn is indeed ending
                    {
                        messageManager.DisplayTurnEnded();

                        // Rounds continue while CurrentRound is below FinalRoundIndex. Example:
                        // with 8 rounds, the index is 7, so the end of round 6 leads to round 7,
                        // and the end of round 7 ends the game.
                        if (game.CurrentRound < game.FinalRoundIndex)
                        {
                            game.GamePhase = GamePhase.BeforeFill1;
                            BeforeFillPhase(game, messageManager); //Execute the before phase
                            return false; //Game still ongoing after this
                        }
                        else
                        {
                            EndGame(game, messageManager);
                            return true; //game has ended
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each player, or only the one whose id matches the given string, every animal type
        /// with more animals in the pool than placed on the farm loses the excess. The loss is
        /// reported per player. Example: 6 sheep in the pool with 4 placed means a loss of 2, and
        /// the pool drops to 4.
        /// </summary>
        private static void CheckAnimalLoss(Game game, IABVMessageManager messageManager, String playeridstring = null)
        {
            //Check animals. If there are more animals than can be placed on the farm,
            //then the player will loose the animals
            foreach (KeyValuePair<Guid, Player> player in game.Players)
            {
                if (playeridstring != null)
                {
                    // The string is parsed once per player in the loop. EndAction builds it with
                    // Guid.ToString, which this constructor can read back.
                    var playerid = new Guid(playeridstring);
                    if (player.Value.Id != playerid)
                    {
                        continue;
                    }
                }

                var losses = new Dictionary<AnimalType, int>();

                List<AnimalType> availableAnimalTypes = new List<AnimalType>(player.Value.Farm.RessourcePool.Animals.Keys);
                foreach (AnimalType animalType in availableAnimalTypes)
                {
                    int inHand = player.Value.Farm.RessourcePool.Animals[animalType];
                    if (inHand > player.Value.Farm.PlacedAnimals[animalType])
                    {
                        losses[animalType] = inHand - player.Value.Farm.PlacedAnimals[animalType];
                        player.Value.Farm.RessourcePool.Animals[animalType] = player.Value.Farm.PlacedAnimals[animalType];
                    }
                }

                if (losses.Count > 0)
                {
                    messageManager.DisplayLostAnimals(losses, player.Key);
                }
            }
        }

        /// <summary>
        /// When game has ended!
        /// Calculate Scores!
        /// </summary>
        /// <param name="game"></param>
        private static void EndGame(Game game, IABVMessageManager messageManager)
        {
            // Both players are scored first, then compared. A tie goes to player two, because
            // player one wins only with a strictly higher score: 30 against 30 makes player two
            // the winner.
            game.GamePhase = GamePhase.End;
            game.MetaGameInfos.GameEnded = true;
            foreach (KeyValuePair<Guid, Player> player in game.Players)
            {
                CalculatePlayerScore(game, messageManager, player);
            }

            Guid winner = Guid.Empty;
            if (game.Players[game.PlayerOneID].Score > game.Players[game.PlayerTwoID].Score)
            {
                winner = game.PlayerOneID;
            }
            else
            {
                winner = game.PlayerTwoID;
            }

            game.MetaGameInfos.WinnerId = winner;
            messageManager.DisplayEndGame(game.Players[game.PlayerOneID].ABVScoreDetail, game.Players[game.PlayerTwoID].ABVScoreDetail, game.Players[game.PlayerOneID].Score, game.Players[game.PlayerTwoID].Score, winner, true, false);
        }
        #endregion
        #region calculations and stuff
        /// <summary>
        /// Only placed animals count. Each placed animal scores one point, and a bonus is added by
        /// type. Below 4 animals, the bonus is -3 for any type. Sheep score 0 at 4–7, 1 at 8–10, 2
        /// at 11–12 and count−10 from 13. Pigs score 1 at 7–8, 2 at 9–10 and count−8 from 11. Cows
        /// score 1 at 6–7, 2 at 8–9 and count−7 from 10. Horses score 1 at 5–6, 2 at 7–8 and
        /// count−6 from 9.
        /// </summary>
        public static void CalculatePlayerScore(Game game, IABVMessageManager messageManager, KeyValuePair<Guid, Player> player)
        {
            #region Calculation
            #region Animals
            Farm farm = player.Value.Farm;

            // The details are cleared so the method can run more than once, as Surrender and
            // EndGame both do, without points piling up.
            player.Value.ABVScoreDetail.Clear();

            foreach (var animal in player.Value.Farm.PlacedAnimals)
            {
                if (!player.Value.ABVScoreDetail.AnimalCountScores.ContainsKey(animal.Key))
                    player.Value.ABVScoreDetail.AnimalCountScores[animal.Key] = 0;
                player.Value.ABVScoreDetail.AnimalCountScores[animal.Key] += animal.Value;

                if (!player.Value.ABVScoreDetail.AnimalBonusScores.ContainsKey(animal.Key))
                    player.Value.ABVScoreDetail.AnimalBonusScores[animal.Key] = 0;

                //check lower limit
                if (animal.Value < 4)
                {
                    // Any key with fewer than four placed animals gets this penalty, whatever its
                    // type. A type not named in the switch, with four or more animals, keeps a
                    // bonus of 0.
                    player.Value.ABVScoreDetail.AnimalBonusScores[animal.Key] = -3;
                }
                else
                {
                    //check switch for case on many
                    switch (animal.Key)
                    {
                        case AnimalType.Sheep:
                            if (animal.Value > 7 && animal.Value < 11)
                            {
                                player.Value.ABVScoreDetail.AnimalBonusScores[animal.Key] = 1;
                            }
                            else if (animal.Value > 10 && animal.Value < 13)
                            {
                                player.Value.ABVScoreDetail.AnimalBonusScores[animal.Key] = 2;
                            }
                            else if (animal.Value > 12)
                            {
                                // Example: 13 sheep give 13 count points plus 3 bonus, or 16 in
                                // total.
                                player.Value.ABVScoreDetail.AnimalBonusScores[animal.Key] = animal.Value - 10;
                            }
                            break;
                        case AnimalType.Pig:
                            if (animal.Value > 6 && animal.Value < 9)
                            {
                                player.Value.ABVScoreDetail.AnimalBonusScores[animal.Key] = 1;
                            }
                            else if (animal.Value > 8 && animal.Value < 11)
                            {
                                player.Value.ABVScoreDetail.AnimalBonusScores[animal.Key] = 2;
                            }
                            else if (animal.Value > 10)
                            {
                                player.Value.ABVScoreDetail.AnimalBonusScores[animal.Key] = animal.Value - 8;
                            }
                            break;
                        case AnimalType.Cow:
                            if (animal.Value > 5 && animal.Value < 8)
                            {
                                player.Value.ABVScoreDetail.AnimalBonusScores[animal.Key] = 1;
                            }
                            else if (animal.Value > 7 && animal.Value < 10)
                            {
                                player.Value.ABVScoreDetail.AnimalBonusScores[animal.Key] = 2;
                            }
                            else if (animal.Value > 9)
                            {
                                player.Value.ABVScoreDetail.AnimalBonusScores[animal.Key] = animal.Value - 7;
                            }
                            break;
                        case AnimalType.Horse:
                            if (animal.Value > 4 && animal.Value < 7)
                            {
                                player.Value.ABVScoreDetail.AnimalBonusScores[animal.Key] = 1;
                            }
                            else if (animal.Value > 6 && animal.Value < 9)
                            {
                                player.Value.ABVScoreDetail.AnimalBonusScores[animal.Key] = 2;
                            }
                            else if (animal.Value > 8)
                            {
                                player.Value.ABVScoreDetail.AnimalBonusScores[animal.Key] = animal.Value - 6;
                            }
                            break;
                    }
                }
            }
            #endregion
            #region Field Bonus
            // The walk starts at the top-left field and moves right, one border at a time. The end
            // flag is set before the field is processed, so the top-right field is still scored
            // before the loop exits. The walk stops only on reaching LastTopRightFieldId.
            FarmField beginTopLeft = player.Value.Farm.LastTopLeftField();
            bool beginTopRight = false;
            FarmField current = beginTopLeft;
            while (!beginTopRight)
            {
                beginTopRight = current.Id == player.Value.Farm.LastTopRightFieldId;

                if (!current.StartField)
                {
                    // Two steps through bottom borders give the two fields below the current one.
                    // Start fields are skipped before these lookups happen.
                    FarmField bottom1 = farm.FarmFieldBorders[current.FarmFieldBorders[BorderDirection.Bottom]].GetOtherFarmField(current, farm.FarmFields);
                    FarmField bottom2 = farm.FarmFieldBorders[bottom1.FarmFieldBorders[BorderDirection.Bottom]].GetOtherFarmField(bottom1, farm.FarmFields);

                    // A field counts as filled when it holds a building, belongs to a pasture or
                    // has a trough. If the top field and the two below it are all filled, the
                    // player earns 4 points.
                    if ((current.Building != BuildingType.None || current.PastureId != -1 || current.FutterTrog) &&
                        (bottom1.Building != BuildingType.None || bottom1.PastureId != -1 || bottom1.FutterTrog) &&
                        (bottom2.Building != BuildingType.None || bottom2.PastureId != -1 || bottom2.FutterTrog))
                    {
                        player.Value.ABVScoreDetail.FarmFieldsFullScore += 4;
                    }
                }

                current = farm.FarmFieldBorders[current.FarmFieldBorders[BorderDirection.Right]].GetOtherFarmField(current, farm.FarmFields);
            }

            #endregion
            #region Buildings
            // The flag is on while the score actions of owned buildings run, and it is switched
            // back off afterwards. Each building type key runs its score actions once and adds its
            // fixed ScoreValue.
            ActionController.CheckScore = true;
            foreach (var buildingKVP in player.Value.Farm.Buildings)
            {
                foreach (var action in game.AllBuildings[buildingKVP.Key].ScoreActions)
                {
                    ActionController.CheckAndExecuteAction(action, game, player.Value, messageManager);
                }
                player.Value.ABVScoreDetail.BuildingScore += game.AllBuildings[buildingKVP.Key].ScoreValue;
            }
            ActionController.CheckScore = false;
            // Stalls and Stallungen are counted by how many were built, times their own
            // ScoreValue, separately from the owned-buildings loop.
            player.Value.ABVScoreDetail.BuildingScore += player.Value.Farm.StallBuilt * game.AllBuildings[BuildingType.Stall].ScoreValue;
            player.Value.ABVScoreDetail.BuildingScore += player.Value.Farm.StallungenBuilt * game.AllBuildings[BuildingType.Stallung].ScoreValue;
            #endregion
            #endregion
            #region Set Scores
            // The total is the building score plus the full-field score, plus every animal count
            // and every animal bonus. Example: 10 building points, 4 field points, 16 sheep points
            // and -3 for few pigs give 27.
            player.Value.Score = player.Value.ABVScoreDetail.BuildingScore + player.Value.ABVScoreDetail.FarmFieldsFullScore;

            foreach (var ac in player.Value.ABVScoreDetail.AnimalCountScores)
            {
                player.Value.Score += ac.Value;
            }
            foreach (var ac in player.Value.ABVScoreDetail.AnimalBonusScores)
            {
                player.Value.Score += ac.Value;
            }
            #endregion
        }
        #endregion
        #region Place Stuff
        /// <summary>
        /// Place an animal on the farm
        /// </summary>
        /// <param name="game"></param>
        /// <param name="playerId"></param>
        /// <param name="animalType"></param>
        /// <param name="targetField"></param>
        public static void PlaceAnimal(Game game, Guid playerId, AnimalType animalType, int targetField, int amount, IABVMessageManager messageManager, Boolean autoplaced = false)
        {
            // After the game has ended, placing does nothing and sends no message.
            if (game.MetaGameInfos.GameEnded)
                return;
            Player player = game.Players[playerId];
            // The amount may not exceed the animals still in hand, that is, the pool count minus
            // the count already placed. Example: with 5 in the pool and 3 placed, at most 2 can be
            // placed.
            if (player.Farm.RessourcePool.Animals[animalType] - amount < player.Farm.PlacedAnimals[animalType])
                throw new Exception("Cant place " + amount + " animals of type: " + animalType);

            FarmField field = player.Farm.FarmFields[targetField];

            if (!field.AnimalCapacities.ContainsKey(AnimalType.Any) && !field.AnimalCapacities.ContainsKey(animalType))
                throw new Exception("Animaltype " + animalType + " is not present in the farmfield capacities");

            // A field can hold a concrete animal count or an Any slot. For a concrete type,
            // its unused room (all of it while the field holds none) must take amount. For Any,
            // the field is empty and its Any capacity is the room.
            if ((field.AnimalCapacities.ContainsKey(animalType) && field.UnusedFieldAnimalCapacity(animalType) < amount) ||
                (field.AnimalCapacities.ContainsKey(AnimalType.Any) && field.AnimalCapacities[AnimalType.Any] < amount))
                throw new Exception("No more place on this field to place " + amount + " animals");

            //If the animal is the first placed on a pasture then set all fields to that animal capacity
            if (field.PastureId != -1)
            {
                // The first animal placed on a pasture fixes its type, and every field of the
                // pasture takes AnimalPerField as its capacity for that type. The check below then
                // sees a concrete type on this field too.
                var pasture = player.Farm.Pastures[field.PastureId];
                if (pasture.Animal == AnimalType.Any)
                {
                    pasture.Animal = animalType;
                    foreach (int f in pasture.FarmFields)
                    {
                        player.Farm.FarmFields[f].AnimalCapacities[animalType] = pasture.AnimalPerField;
                        player.Farm.FarmFields[f].AnimalCapacities.Remove(AnimalType.Any);
                    }
                }
            }

            //If the capacity is any then set it the real animal so we keep track of what is on the field
            if (field.AnimalCapacities.ContainsKey(AnimalType.Any))
            {
                // An open field with an Any slot is bound to the placed type with the same
                // capacity, so later placements of another type fail the capacity check above.
                field.AnimalCapacities[animalType] = field.AnimalCapacities[AnimalType.Any];
                field.AnimalCapacities.Remove(AnimalType.Any);
            }

            // The field's count and the farm's placed total rise together. CheckAnimalLoss and
            // later placements compare against the placed total.
            if (!field.CurrentAnimalsPresent.ContainsKey(animalType))
                 field.CurrentAnimalsPresent[animalType] = 0;
            field.CurrentAnimalsPresent[animalType] += amount;
            player.Farm.PlacedAnimals[animalType] += amount;
            messageManager.DisplayAnimalPlaced(playerId, animalType, targetField, amount, autoplaced);
        }

        /// <summary>
        /// Remove an animal from the farm
        /// </summary>
        /// <param name="game"></param>
        /// <param name="playerId"></param>
        /// <param name="animalType"></param>
        /// <param name="targetField"></param>
        public static void RemoveAnimal(Game game, Guid playerId, AnimalType animalType, int targetField, int amount, IABVMessageManager messageManager)
        {
            // The placed total and the field's own count must both cover the amount, and both
            // checks run before anything changes.
            Player player = game.Players[playerId];
            if (player.Farm.PlacedAnimals[animalType] < amount)
                throw new Exception("Cant remove " + amount + " animals of type: " + animalType + " because they haven't been placed");

            FarmField field = player.Farm.FarmFields[targetField];

            if (!field.CurrentAnimalsPresent.ContainsKey(animalType))
                throw new Exception("Cant remove animal of type " + animalType + " on a field where the animal is not present");

            if (field.CurrentAnimalsPresent[animalType] < amount)
                throw new Exception("No enough animals in this field to remove " + amount);

            field.CurrentAnimalsPresent[animalType] -= amount;

            // When the field is emptied, its entry is removed. For a field outside a pasture, its
            // capacities are then recalculated by FarmController, as an open field or as a
            // building field.
            if (field.CurrentAnimalsPresent[animalType] == 0)
            {
                field.CurrentAnimalsPresent.Remove(animalType);
                if (field.PastureId == -1)
                {
                    //Normal field: remove the animaltype capacity
                    if (field.Building == BuildingType.None)
                        FarmController.CalculateOpenFieldCapacity(player.Farm, field.Id);
                    else
                        FarmController.CalculateBuildingFieldCapacity(player.Farm, game, field.Id);
                }
            }

            //If it was the last animal on a pasture, then reset animals
            if (field.PastureId != -1)
            {
                // A pasture is freed only when none of its fields holds animals. Then the type
                // goes back to Any, and each field's capacities are replaced by a single Any slot
                // of AnimalPerField.
                var pasture = player.Farm.Pastures[field.PastureId];
                bool hasAnimals = false;
                foreach (int f in pasture.FarmFields)
                {
                    if (player.Farm.FarmFields[f].CurrentAnimalsPresent.Count > 0)
                    {
                        hasAnimals = true;
                        break;
                    }
                }

                if (!hasAnimals)
                {
                    pasture.Animal = AnimalType.Any;
                    foreach (int f in pasture.FarmFields)
                    {
                        player.Farm.FarmFields[f].AnimalCapacities.Clear();
                        player.Farm.FarmFields[f].AnimalCapacities[pasture.Animal] = pasture.AnimalPerField;
                    }
                }
            }

            // The placed total drops only after the field and pasture updates are done.
            player.Farm.PlacedAnimals[animalType] -= amount;
            messageManager.DisplayAnimalRemoved(playerId, animalType, targetField, amount);
        }

        #region CompleteAction
        /// <summary>
        /// The user wants the action to be completed and provides the necessary answer
        /// For example: placing objects on the field
        /// </summary>
        /// <param name="game"></param>
        /// <param name="playerId"></param>
        /// <param name="placementTargetIds"></param>
        public static void CompleteActionPlaceObjects(Game game, Guid playerId, List<int> placementTargetIds, IABVMessageManager messageManager)
        {
            // Every CompleteAction method follows the same pattern: require a pending action,
            // check the reply type, store the answer on the round description, set Completing,
            // then hand over to ActionController.
            if (game.PlayerRoundDescriptions[playerId].ActionToComplete == null)
                throw new Exception("There is no action to complete");

            // Besides FieldReply, the default ReplyType value is also accepted, so an action whose
            // reply type was never set still takes a field answer.
            if (game.PlayerRoundDescriptions[playerId].ReplyType != ReplyType.FieldReply &&
                game.PlayerRoundDescriptions[playerId].ReplyType != default(ReplyType))
                throw new Exception("Wrong reply type");

            // The ids are copied into a new list, so the caller's list and the stored selection
            // stay independent.
            game.PlayerRoundDescriptions[playerId].SelectedObjIDs = new List<int>(placementTargetIds);

            game.PlayerRoundDescriptions[playerId].Completing = true;
            ActionController.CompleteAction(game, game.Players[playerId], messageManager);
        }

        /// <summary>
        /// Complete an action with a repeatable action (breeding ready?) 
        /// or complete the current action but didn't place the rest of the buildings this round 
        /// or border normal than free amount
        /// </summary>
        /// <param name="game"></param>
        /// <param name="playerId"></param>
        public static void CompleteActionDone(Game game, Guid playerId, IABVMessageManager messageManager)
        {
            if (game.PlayerRoundDescriptions[playerId].ActionToComplete == null)
                throw new Exception("There is no action to complete");

            // The request is refused only when all of these hold: the action is not repeatable,
            // the active field is not Mauern, and the action is a border or trough placement with
            // a nonzero FreeAmount. Example: a border placement with FreeAmount 2 on another field
            // cannot be ended early. With FreeAmount 0, it can.
            if (!game.PlayerRoundDescriptions[playerId].ActionToComplete.Repeatable &&
                game.PlayerRoundDescriptions[playerId].ActiveActionField != ActionFieldType.Mauern &&
                ((game.PlayerRoundDescriptions[playerId].ActionToComplete is PlaceBorderAction && ((PlaceBorderAction)game.PlayerRoundDescriptions[playerId].ActionToComplete).FreeAmount != 0) ||
                (game.PlayerRoundDescriptions[playerId].ActionToComplete is PlaceFutterTrogAction && ((PlaceFutterTrogAction)game.PlayerRoundDescriptions[playerId].ActionToComplete).FreeAmount != 0)))
                throw new Exception("Action to complete is not repeatable");

            game.PlayerRoundDescriptions[playerId].Completing = true;
            // Unlike the other completions, this one moves on through DoFollowupAction and
            // supplies no new answer.
            ActionController.DoFollowupAction(game.PlayerRoundDescriptions[playerId].ActionToComplete, game, game.Players[playerId], messageManager);
        }

        /// <summary>
        /// Complete an action with a directional answer
        /// </summary>
        /// <param name="game"></param>
        /// <param name="playerId"></param>
        /// <param name="targetDirection"></param>
        public static void CompleteActionChooseDirection(Game game, Guid playerId, BorderDirection targetDirection, IABVMessageManager messageManager)
        {
            if (game.PlayerRoundDescriptions[playerId].ActionToComplete == null)
                throw new Exception("There is no action to complete");

            if (game.PlayerRoundDescriptions[playerId].ReplyType != ReplyType.DirectionReply)
                throw new Exception("Wrong reply type");

            game.PlayerRoundDescriptions[playerId].SelectedDirection = targetDirection;
            game.PlayerRoundDescriptions[playerId].Completing = true;
            ActionController.CompleteAction(game, game.Players[playerId], messageManager);
        }

        /// <summary>
        /// Complete an action with a ressource answer
        /// </summary>
        /// <param name="game"></param>
        /// <param name="playerId"></param>
        /// <param name="targetRessourceType"></param>
        public static void CompleteActionChooseRessource(Game game, Guid playerId, RessourceType targetRessourceType, IABVMessageManager messageManager)
        {
            if (game.PlayerRoundDescriptions[playerId].ActionToComplete == null)
                throw new Exception("There is no action to complete");

            if (game.PlayerRoundDescriptions[playerId].ReplyType != ReplyType.RessourceReply)
                throw new Exception("Wrong reply type");

            game.PlayerRoundDescriptions[playerId].SelectedRessource = targetRessourceType;
            game.PlayerRoundDescriptions[playerId].Completing = true;
            ActionController.CompleteAction(game, game.Players[playerId], messageManager);
        }

        /// <summary>
        /// Complete an action with a building answer
        /// </summary>
        /// <param name="game"></param>
        /// <param name="playerId"></param>
        /// <param name="targetBuildingType"></param>
        public static void CompleteActionChooseBuilding(Game game, Guid playerId, BuildingType targetBuildingType, IABVMessageManager messageManager)
        {
            if (game.PlayerRoundDescriptions[playerId].ActionToComplete == null)
                throw new Exception("There is no action to complete");

            if (game.PlayerRoundDescriptions[playerId].ReplyType != ReplyType.BuildingTypeReply)
                throw new Exception("Wrong reply type");

            game.PlayerRoundDescriptions[playerId].SelectedBuilding = targetBuildingType;
            game.PlayerRoundDescriptions[playerId].Completing = true;
            ActionController.CompleteAction(game, game.Players[playerId], messageManager);
        }

        /// <summary>
        /// Complete an action with a AnimalType answer
        /// </summary>
        /// <param name="game"></param>
        /// <param name="playerId"></param>
        /// <param name="targetAnimalType"></param>
        public static void CompleteActionChooseAnimal(Game game, Guid playerId, AnimalType targetAnimalType, IABVMessageManager messageManager)
        {
            if (game.PlayerRoundDescriptions[playerId].ActionToComplete == null)
                throw new Exception("There is no action to complete");

            if (game.PlayerRoundDescriptions[playerId].ReplyType != ReplyType.AnimalTypeReply)
                throw new Exception("Wrong reply type");

            game.PlayerRoundDescriptions[playerId].SelectedAnimal = targetAnimalType;
            game.PlayerRoundDescriptions[playerId].Completing = true;
            ActionController.CompleteAction(game, game.Players[playerId], messageManager);
        }


        public static void CompleteActionOptional(Game game, Guid playerId, Boolean answer, IABVMessageManager messageManager)
        {
            if (game.PlayerRoundDescriptions[playerId].ActionToComplete == null)
                throw new Exception("There is no action to complete");

            if (game.PlayerRoundDescriptions[playerId].ReplyType != ReplyType.OptionalReply)
                throw new Exception("Wrong reply type");

            game.PlayerRoundDescriptions[playerId].Answer = answer;
            game.PlayerRoundDescriptions[playerId].Completing = true;
            ActionController.CompleteAction(game, game.Players[playerId], messageManager);
        }

        public static void CompleteActionMoveStallTrough(Game game, Guid playerId, int fromId, int toId, Boolean isTrough, IABVMessageManager messageManager)
        {
            if (game.PlayerRoundDescriptions[playerId].ActionToComplete == null)
                throw new Exception("There is no action to complete");

            if (game.PlayerRoundDescriptions[playerId].ReplyType != ReplyType.FromToReply)
                throw new Exception("Wrong reply type");

            // Answer carries whether the moved object is a trough. The from id and to id are
            // appended to the existing selection, in that order, not written into a new list.
            game.PlayerRoundDescriptions[playerId].Answer = isTrough;
            game.PlayerRoundDescriptions[playerId].SelectedObjIDs.Add(fromId);
            game.PlayerRoundDescriptions[playerId].SelectedObjIDs.Add(toId);
            game.PlayerRoundDescriptions[playerId].Completing = true;
            ActionController.CompleteAction(game, game.Players[playerId], messageManager);
        }

        #endregion
        #endregion
        #region Undo

        /// <summary>
        /// Tries to set the game to its previous state
        /// </summary>
        /// <param name="game"></param>
        /// <returns>False if there is no previous state; otherwise true if the round changed or the last turn step has no actions</returns>
        public static Boolean SetGameToPreviousState(Game game)
        {
            if (game.PreviousState == null)
            {
                return false;
            }

            // The return value is computed before anything is restored. It is true when the
            // snapshot's round differs from the current round, or when the newest turn step has no
            // actions yet. Example: a snapshot from round 2 with the game now in round 3 returns
            // true.
            Game previousState = game.PreviousState;
            //compare the saved turnindex wheather we had done some more actions, or nothing happened
            bool nextTurn = (previousState.CurrentRound != game.CurrentRound || //0 < 1
                            game.TurnSteps[game.TurnSteps.Count - 1].Actions.Count == 0); //If old Step has no more actions

            //Then restore the game from the previous state
            game.Players = previousState.Players;
            // The snapshot's objects are assigned directly, not copied again. Fields that are not
            // assigned here keep their current values, among them TurnSteps, MetaGameInfos,
            // LastWorkerPlacedPlayer, ExtraBreedAction and ParallelPlay.
            game.CurrentPlayer = previousState.CurrentPlayer;
            game.AvailableBuildings = previousState.AvailableBuildings;
            game.CurrentRound = previousState.CurrentRound;
            game.ActionFields = previousState.ActionFields;
            game.AvailableBuildings = previousState.AvailableBuildings;
            // Clearing PreviousState allows only one undo, until the next PlaceWorker takes a new
            // snapshot.
            game.PreviousState = null;
            game.PlayerRoundDescriptions = previousState.PlayerRoundDescriptions;
            game.EarnFarmFieldsLeft = previousState.EarnFarmFieldsLeft;
            game.FutterTrogLeft = previousState.FutterTrogLeft;            
            game.GamePhase = previousState.GamePhase;
            game.EndTurnRequest = previousState.EndTurnRequest;
            game.StallStallungLeft = previousState.StallStallungLeft;
            game.StartPlayer = previousState.StartPlayer;

            return nextTurn;
        }

        #endregion
    }

}

/*
 * Turns game-logic callbacks and incoming hub messages into command objects for the client. Most
 * public Display and Interaction methods wrap their arguments in one command and pass it to the
 * inherited TryDisplay. The Request methods wrap theirs and pass them to TryRequest. Methods with
 * a priority flag choose between TryDisplay and TryInteraction. RegisterListeners subscribes to
 * incoming Request messages and sends each one for the open game to the matching Display method,
 * passing the message's priority along. SetSpecificGameReferences creates the static GameHub that
 * GetGameHub later returns, so it must run before any caller needs the hub.
 */
using garvoVo;
using garvoVo.Logic.ABV.Messages.Messages;
using garvoVo.Logic.ABV.Model;
using _GarvoVoSharedScripts;
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets._GarvoVoLibs.Net.SignalRHubs;
using Assets.Scripts.ABVHubs;
using Assets._GarvoVoSharedScripts.Helpers;
using _GarvoVoSharedScripts.MessageManagerNamespace;
using garvoVo.Logic.ABV.Model.Actions;
using Assets.Scripts.Commands;

/// <summary>
/// Implements IABVMessageManager so game logic can call these methods. The base class is closed
/// over Game, Player, Statistics and this class itself, and it supplies TryDisplay, TryRequest,
/// TryInteraction and the two overridden setup hooks.
/// </summary>
public class MessageManager : ClientMessageManagerBase<Game, Player, Statistics, MessageManager>, garvoVo.Logic.ABV.Controllers.IABVMessageManager
{

    /// <summary>
    /// Static, so every instance shares one hub. It stays null until SetSpecificGameReferences
    /// assigns it, and GetGameHub returns whatever is stored here at the time of the call.
    /// </summary>
    public static garvoVoGameABVHub GameHub;

    /// <summary>
    /// Adds nothing to base construction; game-specific setup happens in the overridden hooks
    /// SetSpecificGameReferences and RegisterListeners.
    /// </summary>
    public MessageManager() : base()
    {

    }
    /// <summary>
    /// Each Display method from here down to DisplayEndTurnReady builds one command from its
    /// arguments, in the same order, and hands it to TryDisplay. The method itself checks no
    /// argument and does not copy dictionaries or lists, so a command gets the same references the
    /// caller passed.
    /// </summary>
    public void DisplayGainStartPlayer(Guid newStartPlayer)
    {
        TryDisplay(new Assets.Scripts.Commands.DisplayGainStartPlayerCommand(newStartPlayer));
    }
    /// <summary>
    /// The source is an action field and the target is a player guid, so the command carries both
    /// ends of the transfer.
    /// </summary>
    public void DisplayTransferRessourcePool(RessourcePool transferedRessources, ActionFieldType fromField, Guid toPlayer)
    {
        TryDisplay(new Assets.Scripts.Commands.DisplayTransferRessourcePoolCommand(transferedRessources, fromField, toPlayer));
    }
    /// <summary>
    /// Same shape as DisplayPayAnimal below, but with resources instead of animals. Payment flows
    /// from a player to an action field, the reverse of DisplayTransferRessourcePool.
    /// </summary>
    public void DisplayPayRessource(Dictionary<RessourceType, int> payDictionary, Guid fromPlayer, ActionFieldType toField)
    {
        TryDisplay(new Assets.Scripts.Commands.DisplayPayRessource(payDictionary, fromPlayer, toField));
    }
    public void DisplayPayAnimal(Dictionary<AnimalType, int> payDictionary, Guid fromPlayer, ActionFieldType toField)
    {
        TryDisplay(new Assets.Scripts.Commands.DisplayPayAnimal(payDictionary, fromPlayer, toField));
    }
    /// <summary>
    /// Interaction methods go through TryDisplay as well, not TryInteraction; the prefix only names
    /// the command. borderstoplace and freeborders are passed as separate counts next to the
    /// payment dictionary.
    /// </summary>
    public void InteractionPlaceBorder(int borderstoplace, Dictionary<RessourceType, int> payDictionary, Guid playerId, int freeborders)
    {
        TryDisplay(new Assets.Scripts.Commands.InteractionPlaceBorderCommand(borderstoplace, payDictionary, playerId, freeborders));
    }
    public void DisplayActionFieldEarnRessource(RessourceType ressourceType, int amount, ActionFieldType targetActionFieldType)
    {
        TryDisplay(new Assets.Scripts.Commands.DisplayActionFieldEarnRessourceCommand(ressourceType, amount, targetActionFieldType));
    }
    public void DisplayPlayerEarnRessource(Dictionary<RessourceType, int> ressources, Guid playerId)
    {
        TryDisplay(new Assets.Scripts.Commands.DisplayPlayerEarnRessourceCommand(ressources, playerId));
    }
    public void DisplayPlayerEarnAnimals(Dictionary<AnimalType, int> earnedAnimals, Guid playerId)
    {
        TryDisplay(new Assets.Scripts.Commands.DisplayPlayerEarnAnimalsCommand(earnedAnimals, playerId));
    }
    /// <summary>
    /// locaCode is passed as given, and the method does not resolve any text itself.
    /// </summary>
    public void InteractionOptional(string locaCode, Guid playerId)
    {
        TryDisplay(new Assets.Scripts.Commands.InteractionOptionalCommand(locaCode, playerId));
    }
    public void InteractionMoveStallOrThrough(Guid playerId)
    {
        TryDisplay(new Assets.Scripts.Commands.InteractionMoveStallOrThroughCommand(playerId));
    }
    /// <summary>
    /// answer is forwarded unchanged; the incoming-message path for the same move uses
    /// DisplayCompleteMoveStallThrough instead.
    /// </summary>
    public void DisplayMoveStallOrThrough(Guid playerId, int fromId, int toId, bool answer)
    {
        TryDisplay(new Assets.Scripts.Commands.DisplayMoveStallThroughCommand(playerId, fromId, toId, answer));
    }
    public void DisplayActionFieldEarnBorder(int amount, ActionFieldType actionFieldType)
    {
        TryDisplay(new Assets.Scripts.Commands.DisplayActionFieldEarnBorderCommand(amount, actionFieldType));
    }
    public void InteractionEarnFarmFields(Guid playerId)
    {
        TryDisplay(new Assets.Scripts.Commands.InteractionEarnFarmFieldsCommand(playerId));
    }
    /// <summary>
    /// Same argument layout as InteractionPlaceBorder: the amount to place, the payment, the player
    /// and a free amount.
    /// </summary>
    public void InteractionPlaceFutterTrog(int futtertrogtoplace, Dictionary<RessourceType, int> payDictionary, Guid playerId, int freeAmount)
    {
        TryDisplay(new Assets.Scripts.Commands.InteractionPlaceFutterTrogCommand(futtertrogtoplace, payDictionary, playerId, freeAmount));
    }
    public void DisplayActionFieldEarnAnimal(AnimalType animalType, int amount, ActionFieldType targetActionFieldType)
    {
        TryDisplay(new Assets.Scripts.Commands.DisplayActionFieldEarnAnimalCommand(animalType, amount, targetActionFieldType));
    }
    /// <summary>
    /// buildingamount comes last here, while the building type comes first, unlike the other
    /// Interaction methods that take counts.
    /// </summary>
    public void InteractionUpgradeStall(BuildingType buildingType, Dictionary<RessourceType, int> payDictionary, Guid playerId, int buildingamount)
    {
        TryDisplay(new Assets.Scripts.Commands.InteractionUpgradeStallCommand(buildingType, payDictionary, playerId, buildingamount));
    }
    public void InteractionChooseSpecialBuilding(List<BuildingType> availableBuildings, Guid playerId)
    {
        TryDisplay(new Assets.Scripts.Commands.InteractionChooseSpecialBuildingCommand(availableBuildings, playerId));
    }
    public void InteractionPlaceBuilding(BuildingType buildingType, Guid playerId)
    {
        TryDisplay(new Assets.Scripts.Commands.InteractionPlaceBuildingCommand(buildingType, playerId));
    }
    public void DisplayActionDone(Guid playerId)
    {
        TryDisplay(new Assets.Scripts.Commands.DisplayActionDoneCommand(playerId));
    }
    /// <summary>
    /// selectedBorders is the list of chosen border ids, forwarded as given.
    /// </summary>
    public void DisplayPlaceBorders(Guid playerId, List<int> selectedBorders)
    {
        TryDisplay(new Assets.Scripts.Commands.DisplayPlaceBorderCommand(playerId, selectedBorders));
    }
    /// <summary>
    /// newTopFarmField is forwarded as a number next to the chosen direction; this method does no
    /// arithmetic on it.
    /// </summary>
    public void DisplayPlayerEarnFarmFieldsAction(Guid playerId, BorderDirection selectedDirection, int newTopFarmField)
    {
        TryDisplay(new Assets.Scripts.Commands.DisplayPlayerEarnFarmFieldsCommand(playerId, selectedDirection, newTopFarmField));
    }
    public void DisplayPlaceFutterTrogs(Guid playerId, List<int> selectedFarmFields)
    {
        TryDisplay(new Assets.Scripts.Commands.DisplayPlaceFutterTrogCommand(playerId, selectedFarmFields));
    }
    public void DisplayUpgradeStalls(BuildingType buildingType, Guid playerId, List<int> selectedFarmFields)
    {
        TryDisplay(new Assets.Scripts.Commands.DisplayUpgradeStallCommand(buildingType, playerId, selectedFarmFields));
    }
    public void InteractionPayWoodStone(int amount, Guid playerId, ActionFieldType activeActionField)
    {
        TryDisplay(new Assets.Scripts.Commands.InteractionPayWoodStoneCommand(amount, playerId, activeActionField));
    }
    /// <summary>
    /// Takes a single farm field index, while DisplayUpgradeStalls and DisplayPlaceFutterTrogs take
    /// lists of indices.
    /// </summary>
    public void DisplayPlaceBuilding(BuildingType buildingType, Guid playerId, int selectedFarmField)
    {
        TryDisplay(new Assets.Scripts.Commands.DisplayPlaceBuildingCommand(buildingType, playerId, selectedFarmField));
    }
    public void DisplayChooseSpecialBuilding(BuildingType selectedbuilding, Guid playerId)
    {
        TryDisplay(new DisplayChooseSpecialBuilding(selectedbuilding, playerId));
    }
    /// <summary>
    /// The score per resource is a float here, while the other score methods below take int
    /// amounts.
    /// </summary>
    public void DisplayPlayerEarnScorePerRessource(Guid playerId, float scorePerRessource)
    {
        TryDisplay(new DisplayPlayerEarnScorePerRessourceCommand(playerId, scorePerRessource));
    }
    /// <summary>
    /// The command type name differs from the method name; the list of animal types is forwarded to
    /// InteractionPlayerEarnChosenAnimal.
    /// </summary>
    public void InteractionPlayerChoseAnimal(List<AnimalType> animalTypes, Guid playerId)
    {
        TryDisplay(new InteractionPlayerEarnChosenAnimal(animalTypes, playerId));
    }
    public void DisplayPlayerEarnAnimal(AnimalType chosenAnimal, Guid playerId, int amount)
    {
        TryDisplay(new DisplayPlayerEarnChosenAnimalCommand(chosenAnimal, playerId, amount));
    }
    /// <summary>
    /// RoundIndex is forwarded as given, and no range is checked here.
    /// </summary>
    public void DisplayFillPhase(int RoundIndex)
    {
        TryDisplay(new DisplayFillPhaseCommand(RoundIndex));
    }
    /// <summary>
    /// actualplace is forwarded next to the current player; this method does not read it.
    /// </summary>
    public void DisplayWorkPhase(Guid currentPlayer, bool actualplace)
    {
        TryDisplay(new DisplayWorkPhaseCommand(currentPlayer, actualplace));
    }
    public void DisplayReturnPhase()
    {
        TryDisplay(new DisplayReturnPhaseCommand());
    }
    /// <summary>
    /// showcontrols is forwarded with the newborn animal counts; the dictionary is not inspected.
    /// </summary>
    public void DisplayBreeding(Dictionary<AnimalType, int> newAnimals, Guid playerId, bool showcontrols)
    {
        TryDisplay(new DisplayBreedingCommand(newAnimals, playerId, showcontrols));
    }
    public void DisplayLostAnimals(Dictionary<AnimalType, int> lostAnimals, Guid playerId)
    {
        TryDisplay(new DisplayLostAnimalsCommand(lostAnimals, playerId));
    }
    /// <summary>
    /// Takes no arguments, so the command carries no player and applies to the whole turn.
    /// </summary>
    public void DisplayTurnEnded()
    {
        TryDisplay(new DisplayTurnEnded());
    }
    /// <summary>
    /// The Interaction and Display pair for this upgrade differs only by the selected farm field,
    /// which the Display side adds once the choice is known.
    /// </summary>
    public void InteractionUpgradeWohnhuette(BuildingType buildingType, Guid playerId)
    {
        TryDisplay(new InteractionUpgradeWohnhuette(buildingType, playerId));
    }
    public void DisplayUpgradeWohnhuette(BuildingType buildingType, Guid playerId, int selectedFarmField)
    {
        TryDisplay(new DisplayUpgradeWohnhuetteCommand(buildingType, playerId, selectedFarmField));
    }
    /// <summary>
    /// Forwards both score details, both totals, the winner and both end flags. Compare
    /// DisplayEndGameBecauseOfDueTime, which builds the same command but always sets regularwin and
    /// surrender to false.
    /// </summary>
    public void DisplayEndGame(ABVScoreDetail player1ScoreDetail, ABVScoreDetail player2ScoreDetail, float totalPlayer1Score, float totalPlayer2Score, Guid winnerid, bool regularwin, bool surrender)
    {
        TryDisplay(new DisplayEndGameCommand(player1ScoreDetail, player2ScoreDetail, totalPlayer1Score, totalPlayer2Score, winnerid, regularwin, surrender));
    }
    /// <summary>
    /// autoplaced is forwarded next to the placement data; the method does not branch on it.
    /// </summary>
    public void DisplayAnimalPlaced(Guid playerid, AnimalType animalType, int targetField, int amount, bool autoplaced)
    {
        TryDisplay(new DisplayAnimalPlacedCommand(playerid, animalType, targetField, amount, autoplaced));
    }
    public void DisplaySetMinAnimalToReproduce(Guid playerId, int value)
    {
        TryDisplay(new DisplaySetMinAnimalToReproduceCommand(playerId, value));
    }
    /// <summary>
    /// The outer key is a field index and the inner dictionary holds per-animal capacities for that
    /// field; both are passed on unchanged.
    /// </summary>
    public void DisplayAddAnimalCapacitiesToFreeNeighboursAction(Guid playerId, Dictionary<int, Dictionary<AnimalType, int>> changedfieldsdict)
    {
        TryDisplay(new DisplayAddAnimalCapacitiesToFreeNeighboursCommand(playerId, changedfieldsdict));
    }
    public void DisplayPlayerEarnScorePerNeighbourFieldWithBuildingAction(Guid playerId, int earnedscore)
    {
        TryDisplay(new DisplayPlayerEarnScorePerNeighbourFieldWithBuildingCommand(playerId, earnedscore));
    }
    public void DisplayPlayerEarnScoreByMinAnimalsAction(Guid playerId, int extrascore)
    {
        TryDisplay(new DisplayPlayerEarnScoreByMinAnimalsCommand(playerId, extrascore));
    }
    /// <summary>
    /// The IAction instance itself goes into the command, so the receiver works on the same object.
    /// </summary>
    public void DisplayAddActionTimeActionToPlayer(Guid playerId, IAction newAction)
    {
        TryDisplay(new DisplayAddActionTimeActionToPlayerCommand(playerId, newAction));
    }
    public void InteractionPlayerPayChosenAnimal(List<AnimalType> animaltypes, Guid playerId)
    {
        TryDisplay(new InteractionPlayerPayChosenAnimalCommand(animaltypes, playerId));
    }
    /// <summary>
    /// The per-building malus, the total malus and the building list are passed separately; this
    /// method does not check that they match.
    /// </summary>
    public void DisplayPlayerLostScorePerBuildingInRowAction(Guid id, int malusPerBuilding, int scoremalus, List<int> buildings)
    {
        TryDisplay(new DisplayPlayerLostScorePerBuildingInRowActionCommand(id, malusPerBuilding, scoremalus, buildings));
    }
    public void InteractionPlayerEarnChosenRessource(Guid playerId)
    {
        TryDisplay(new InteractionPlayerEarnChosenRessource(playerId));
    }
    public void DisplayAnimalRemoved(Guid playerId, AnimalType animalType, int targetField, int amount)
    {
        TryDisplay(new DisplayAnimalRemovedCommand(playerId, animalType, targetField, amount));
    }
    /// <summary>
    /// The last plain Display wrapper; the Request methods that follow use a different base path.
    /// </summary>
    public void DisplayEndTurnReady(Guid playerid)
    {
        TryDisplay(new Assets.Scripts.Commands.DisplayEndTurnReadyCommand(playerid));
    }
    /// <summary>
    /// Each Request method builds its command and hands it to TryRequest, the outgoing side.
    /// Matching incoming Request messages come back through the listeners in RegisterListeners and
    /// end in the Display methods with a priority flag.
    /// </summary>
    public void RequestPlaceWorker(Guid playerid, ActionFieldType targetField)
    {
        TryRequest(new Assets.Scripts.Commands.RequestPlaceWorkerCommand(playerid, targetField));
    }
    public void RequestEndAction(Guid playerId)
    {
        TryRequest(new Assets.Scripts.Commands.RequestEndActionCommand(playerId));
    }
    public void RequestEndTurn(Guid playerId)
    {
        TryRequest(new Assets.Scripts.Commands.RequestEndTurnCommand(playerId));
    }
    public void RequestPlaceAnimal(Guid playerId, AnimalType animaltype, int amount, int targetFarmField)
    {
        TryRequest(new Assets.Scripts.Commands.RequestPlaceAnimalCommand(playerId, animaltype, amount, targetFarmField));
    }
    /// <summary>
    /// The command constructor receives amount before targetField, which is the reverse of this
    /// method's parameter order.
    /// </summary>
    public void RequestRemoveAnimal(Guid playerId, AnimalType animalType, int targetField, int amount)
    {
        TryRequest(new Assets.Scripts.Commands.RequestRemoveAnimalCommand(playerId, animalType, amount, targetField));
    }
    /// <summary>
    /// targetObjectIds is the list of chosen object ids; its listener counterpart forwards
    /// msg.TargetObjectIds to DisplayCompleteActionPlaceObject.
    /// </summary>
    public void RequestCompleteActionPlaceObject(Guid playerId, List<int> targetObjectIds)
    {
        TryRequest(new Assets.Scripts.Commands.RequestCompleteActionPlaceObjectCommand(playerId, targetObjectIds));
    }
    public void RequestCompleteActionDone(Guid playerId)
    {
        TryRequest(new Assets.Scripts.Commands.RequestCompleteActionDone(playerId));
    }
    public void RequestCompleteActionDirection(Guid playerId, BorderDirection targetDirection)
    {
        TryRequest(new Assets.Scripts.Commands.RequestCompleteActionDirectionCommand(playerId, targetDirection));
    }
    public void RequestCompleteActionChooseRessource(Guid playerId, RessourceType targetRessourceType)
    {
        TryRequest(new Assets.Scripts.Commands.RequestCompleteActionChooseRessource(playerId, targetRessourceType));
    }
    public void RequestCompleteActionChooseBuilding(Guid playerId, BuildingType targetBuildingType)
    {
        TryRequest(new Assets.Scripts.Commands.RequestCompleteActionChooseBuilding(playerId, targetBuildingType));
    }
    public void RequestCompleteActionChooseAnimal(Guid playerId, AnimalType targetAnimalType)
    {
        TryRequest(new Assets.Scripts.Commands.RequestCompleteActionChooseAnimal(playerId, targetAnimalType));
    }
    public void RequestCompleteActionOptional(Guid playerId, bool answer)
    {
        TryRequest(new Assets.Scripts.Commands.RequestCompleteActionOptionalCommand(playerId, answer));
    }
    /// <summary>
    /// Setup hook overridden from the base class. GameHub is assigned before SetConnection so that
    /// the instance registered with the connection is the same one GetGameHub returns later.
    /// </summary>
    protected override void SetSpecificGameReferences()
    {
        // The same "abv" string is passed to SetConnection two lines below; both calls use this
        // prefix for the game.
        garvoVoIdentityManager.Instance.SetGamePrefix("abv");
        GameHub = new garvoVoGameABVHub();
        // Passes the assembly that contains RequestCompleteActionChooseAnimalMessage, the "abv"
        // prefix and the hub. The message types used in RegisterListeners are referenced through
        // that assembly.
        SRManager._.SetConnection<garvoVoGameABVHub>(typeof(RequestCompleteActionChooseAnimalMessage).Assembly, "abv", GameHub);
        // Stores the OnlinePlayManager singleton in a shared holder, so other managers can reach
        // it through BaseManagerHolder.
        BaseManagerHolder.OnlinePlayManager = OnlinePlayManager.Instance;
    }
    /// <summary>
    /// Builds an end-game display only for the game that is currently open; for any other gameid
    /// the method does nothing. Both result flags are false here, unlike a call through
    /// DisplayEndGame.
    /// </summary>
    public override void DisplayEndGameBecauseOfDueTime(int winnerid, Guid gameid, bool priority)
    {
        if (GameHolder.Instance.CurrentGameGuid == gameid)
        {
            var game = GameHolder.Instance.GetCurrentGameData().Data;
            // Player one is the default winner. Only winnerid == 1 switches it to player two, so 0
            // gives player one, 1 gives player two, and any other value such as 2 also gives
            // player one.
            Guid winnerguid = game.PlayerOneID;
            if (winnerid == 1)
            {
                // Reads the same current game data again instead of using game; both read from
                // GameHolder.Instance.GetCurrentGameData().
                winnerguid = GameHolder.Instance.GetCurrentGameData().Data.PlayerTwoID;
            }

            // Looks up both players by their own ids in game.Players. The scores used below come
            // from the same entries.
            ABVScoreDetail player1ScoreDetail = game.Players[game.PlayerOneID].ABVScoreDetail;
            ABVScoreDetail player2ScoreDetail = game.Players[game.PlayerTwoID].ABVScoreDetail;
            if (priority == true)
            {
                // Both branches build the same command with regularwin and surrender set to false,
                // and both go through TryDisplay, so priority has no effect on this call.
                TryDisplay(new DisplayEndGameCommand(player1ScoreDetail, player2ScoreDetail,
                game.Players[game.PlayerOneID].Score, game.Players[game.PlayerTwoID].Score, winnerguid
                , false, false));
            }
            else
            {
                TryDisplay(new DisplayEndGameCommand(player1ScoreDetail, player2ScoreDetail,
                game.Players[game.PlayerOneID].Score, game.Players[game.PlayerTwoID].Score, winnerguid, false, false));
            }
        }
    }

    /// <summary>
    /// Returns the static hub, so the result is null if SetSpecificGameReferences has not run yet.
    /// </summary>
    public override IGameHubBase GetGameHub()
    {
        return GameHub;
    }
    /// <summary>
    /// Every method with a priority flag follows this pattern: true sends the command through
    /// TryDisplay, false sends it through TryInteraction. The default is false, so a caller that
    /// omits the flag uses TryInteraction. The listeners always pass args.Priority.
    /// </summary>
    public void DisplayEndAction(Guid playerId, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayEndActionCommand(playerId));
        }
        else
        {
            TryInteraction(new DisplayEndActionCommand(playerId));
        }
    }

    /// <summary>
    /// Same priority split as DisplayEndAction; it is reached from the RequestEndTurnMessage
    /// listener.
    /// </summary>
    public void DisplayEndTurn(Guid playerId, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayEndTurnCommand(playerId));
        }
        else
        {
            TryInteraction(new DisplayEndTurnCommand(playerId));
        }
    }

    /// <summary>
    /// Reached from the RequestCompleteActionDirectionMessage listener with msg.BorderDirection as
    /// the direction.
    /// </summary>
    public void DisplayCompleteActionDirection(Guid playerId, BorderDirection targetDirection, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayCompleteActionDirectionCommand(playerId, targetDirection));
        }
        else
        {
            TryInteraction(new DisplayCompleteActionDirectionCommand(playerId, targetDirection));
        }
    }
    /// <summary>
    /// Reached from the RequestPlaceWorkerMessage listener only when that message's game is the
    /// open one; other games only get a notification or a menu update.
    /// </summary>
    public void DisplayPlaceWorker(Guid playerId, ActionFieldType targetField, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayPlaceWorkerCommand(playerId, targetField));
        }
        else
        {
            TryInteraction(new DisplayPlaceWorkerCommand(playerId, targetField));
        }
    }

    /// <summary>
    /// The id list is forwarded as it arrived in RequestCompleteActionPlaceObjectMessage.
    /// </summary>
    public void DisplayCompleteActionPlaceObject(Guid playerId, List<int> targetObjectIds, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayCompleteActionPlaceObjectCommand(playerId, targetObjectIds));
        }
        else
        {
            TryInteraction(new DisplayCompleteActionPlaceObjectCommand(playerId, targetObjectIds));
        }
    }

    public void DisplayCompleteActionChooseBuilding(Guid playerId, BuildingType targetBuildingType, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayCompleteActionChooseBuildingCommand(playerId, targetBuildingType));
        }
        else
        {
            TryInteraction(new DisplayCompleteActionChooseBuildingCommand(playerId, targetBuildingType));
        }
    }

    public void DisplayCompleteActionChooseAnimal(Guid playerId, AnimalType targetAnimalType, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayCompleteActionChooseAnimalCommand(playerId, targetAnimalType));
        }
        else
        {
            TryInteraction(new DisplayCompleteActionChooseAnimalCommand(playerId, targetAnimalType));
        }
    }


    public void DisplayCompleteActionOptional(Guid playerId, bool answer, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayCompleteActionOptionalCommand(playerId, answer));
        }
        else
        {
            TryInteraction(new DisplayCompleteActionOptionalCommand(playerId, answer));
        }
    }

    public void DisplayCompleteActionChooseRessource(Guid playerId, RessourceType ressourceType, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayCompleteActionChooseRessource(playerId, ressourceType));
        }
        else
        {
            TryInteraction(new DisplayCompleteActionChooseRessource(playerId, ressourceType));
        }
    }

    /// <summary>
    /// Argument order here is player, animal type, amount, farm field, matching the
    /// RequestPlaceAnimalMessage fields used by its listener.
    /// </summary>
    public void DisplayPlaceAnimal(Guid playerId, AnimalType animaltype, int amount, int targetFarmField, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayPlaceAnimalCommand(playerId, animaltype, amount, targetFarmField));
        }
        else
        {
            TryInteraction(new DisplayPlaceAnimalCommand(playerId, animaltype, amount, targetFarmField));
        }
    }

    /// <summary>
    /// Uses the same argument order as DisplayPlaceAnimal: amount before farm field.
    /// </summary>
    public void DisplayRemoveAnimal(Guid playerId, AnimalType animaltype, int amount, int targetFarmField, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayRemoveAnimalCommand(playerId, animaltype, amount, targetFarmField));
        }
        else
        {
            TryInteraction(new DisplayRemoveAnimalCommand(playerId, animaltype, amount, targetFarmField));
        }
    }
    /// <summary>
    /// The command carries only the player id, as RequestCompleteActionDoneMessage supplies no
    /// other data.
    /// </summary>
    public void DisplayCompleteActionDone(Guid playerId, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayCompleteActionDoneCommand(playerId));
        }
        else
        {
            TryInteraction(new DisplayCompleteActionDoneCommand(playerId));
        }
    }
    /// <summary>
    /// actionType is a free string forwarded as given, and no set of allowed values is checked
    /// here.
    /// </summary>
    public void RequestAdditionalAction(Guid playerid, string actionType)
    {
        TryRequest(new Assets.Scripts.Commands.RequestAdditionalActionCommand(playerid, actionType));
    }
    /// <summary>
    /// Reached from the RequestAdditionalActionMessage listener; actionType is forwarded as a
    /// string.
    /// </summary>
    public void DisplayAdditionalAction(Guid playerId, string actionType, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayAdditionalActionCommand(playerId, actionType));
        }
        else
        {
            TryInteraction(new DisplayAdditionalActionCommand(playerId, actionType));
        }
    }
    /// <summary>
    /// istrough here corresponds to msg.IsTrough on the incoming message, which the listener
    /// forwards as isThrough to DisplayCompleteMoveStallThrough.
    /// </summary>
    public void RequestCompleteMoveStallTrough(Guid playerId, int fromid, int toid, bool istrough)
    {
        TryRequest(new Assets.Scripts.Commands.RequestCompleteMoveStallThroughCommand(playerId, fromid, toid, istrough));
    }

    public void DisplayCompleteMoveStallThrough(Guid playerId, int fromId, int toId, bool isThrough, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayCompleteMoveStallThroughCommand(playerId, fromId, toId, isThrough));
        }
        else
        {
            TryInteraction(new DisplayCompleteMoveStallThroughCommand(playerId, fromId, toId, isThrough));
        }
    }
    /// <summary>
    /// checkpoint is forwarded as given, with no range check here.
    /// </summary>
    public void DisplayStartTutorial(int checkpoint)
    {
        TryDisplay(new DisplayStartTutorialCommand(checkpoint));
    }
    /// <summary>
    /// Private and called only by the AnimalSnapshotMessage listener; the whole message goes into
    /// the command rather than single fields.
    /// </summary>
    void DisplayApplySnapshot(AnimalSnapshotMessage msg, bool priority)
    {
        if (priority)
        {
            TryDisplay(new DisplayApplySnapshotCommand(msg));
        }
        else
        {
            TryInteraction(new DisplayApplySnapshotCommand(msg));
        }
    }
    /// <summary>
    /// Registers one listener per incoming message type. Each listener casts args.Message to the
    /// type it was registered under. If the game id is unknown, the listener logs and drops the
    /// message. If it is a known game that is not open, it asks the menu to refresh that game. If
    /// it is the open game, it calls the matching Display method with args.Priority.
    /// </summary>
    protected override void RegisterListeners()
    {
        LPManager._.AddListener(typeof(RequestCompleteActionChooseAnimalMessage), (sender, args) =>
        {
            // The cast cannot fail for a message routed by this registration type, but it would
            // throw if another type arrived under this key.
            RequestCompleteActionChooseAnimalMessage msg = (RequestCompleteActionChooseAnimalMessage)args.Message;

            // An unknown GameId goes to the log branch, so messages for games this client has not
            // loaded never reach a Display method.
            if (GameHolder._.Games.ContainsKey(msg.GameId))
            {
                // For a game that is loaded but not open, the menu entry is refreshed and nothing
                // is animated; the Display call below runs only for the open game.
                if (msg.GameId != GameHolder._.CurrentGameGuid)
                {
                    MenuScreenManager.Instance.UpdateGame(msg.GameId);
                }
                else
                {
                    DisplayCompleteActionChooseAnimal(msg.PlayerId, msg.AnimalType, args.Priority);
                }
            }
            else
            {
                // The message is only logged here; the return adds nothing because it is already
                // the end of the lambda.
                _GarvoVoLibs.Db.Log("Message Received for game that does not exist on client", null);
                return;
            }
        });
        // Same three-way routing as the animal choice listener, ending in
        // DisplayCompleteActionChooseBuilding.
        LPManager._.AddListener(typeof(RequestCompleteActionChooseBuildingMessage), (sender, args) =>
        {
            RequestCompleteActionChooseBuildingMessage msg = (RequestCompleteActionChooseBuildingMessage)args.Message;

            if (GameHolder._.Games.ContainsKey(msg.GameId))
            {
                if (msg.GameId != GameHolder._.CurrentGameGuid)
                {
                    MenuScreenManager.Instance.UpdateGame(msg.GameId);
                }
                else
                {
                    DisplayCompleteActionChooseBuilding(msg.PlayerId, msg.BuildingType, args.Priority);
                }
            }
            else
            {
                _GarvoVoLibs.Db.Log("Message Received for game that does not exist on client", null);
                return;
            }
        });
        // Same routing, forwarding msg.RessourceType.
        LPManager._.AddListener(typeof(RequestCompleteActionChooseRessourceMessage), (sender, args) =>
        {
            RequestCompleteActionChooseRessourceMessage msg = (RequestCompleteActionChooseRessourceMessage)args.Message;

            if (GameHolder._.Games.ContainsKey(msg.GameId))
            {
                if (msg.GameId != GameHolder._.CurrentGameGuid)
                {
                    MenuScreenManager.Instance.UpdateGame(msg.GameId);
                }
                else
                {
                    DisplayCompleteActionChooseRessource(msg.PlayerId, msg.RessourceType, args.Priority);
                }
            }
            else
            {
                _GarvoVoLibs.Db.Log("Message Received for game that does not exist on client", null);
                return;
            }
        });
        // Same routing, forwarding msg.BorderDirection.
        LPManager._.AddListener(typeof(RequestCompleteActionDirectionMessage), (sender, args) =>
        {
            RequestCompleteActionDirectionMessage msg = (RequestCompleteActionDirectionMessage)args.Message;

            if (GameHolder._.Games.ContainsKey(msg.GameId))
            {
                if (msg.GameId != GameHolder._.CurrentGameGuid)
                {
                    MenuScreenManager.Instance.UpdateGame(msg.GameId);
                }
                else
                {
                    DisplayCompleteActionDirection(msg.PlayerId, msg.BorderDirection, args.Priority);
                }
            }
            else
            {
                _GarvoVoLibs.Db.Log("Message Received for game that does not exist on client", null);
                return;
            }
        });
        // Same routing; only the player id and priority are forwarded.
        LPManager._.AddListener(typeof(RequestCompleteActionDoneMessage), (sender, args) =>
        {
            RequestCompleteActionDoneMessage msg = (RequestCompleteActionDoneMessage)args.Message;

            if (GameHolder._.Games.ContainsKey(msg.GameId))
            {
                if (msg.GameId != GameHolder._.CurrentGameGuid)
                {
                    MenuScreenManager.Instance.UpdateGame(msg.GameId);
                }
                else
                {
                    DisplayCompleteActionDone(msg.PlayerId, args.Priority);
                }
            }
            else
            {
                _GarvoVoLibs.Db.Log("Message Received for game that does not exist on client", null);
                return;
            }
        });
        // Same routing, forwarding the target id list.
        LPManager._.AddListener(typeof(RequestCompleteActionPlaceObjectMessage), (sender, args) =>
        {
            RequestCompleteActionPlaceObjectMessage msg = (RequestCompleteActionPlaceObjectMessage)args.Message;

            if (GameHolder._.Games.ContainsKey(msg.GameId))
            {
                if (msg.GameId != GameHolder._.CurrentGameGuid)
                {
                    MenuScreenManager.Instance.UpdateGame(msg.GameId);
                }
                else
                {
                    DisplayCompleteActionPlaceObject(msg.PlayerId, msg.TargetObjectIds, args.Priority);
                }
            }
            else
            {
                _GarvoVoLibs.Db.Log("Message Received for game that does not exist on client", null);
                return;
            }
        });
        // Same routing, ending in DisplayEndAction.
        LPManager._.AddListener(typeof(RequestEndActionMessage), (sender, args) =>
        {
            RequestEndActionMessage msg = (RequestEndActionMessage)args.Message;

            if (GameHolder._.Games.ContainsKey(msg.GameId))
            {
                if (msg.GameId != GameHolder._.CurrentGameGuid)
                {
                    MenuScreenManager.Instance.UpdateGame(msg.GameId);
                }
                else
                {
                    DisplayEndAction(msg.PlayerId, args.Priority);
                }
            }
            else
            {
                _GarvoVoLibs.Db.Log("Message Received for game that does not exist on client", null);
                return;
            }
        });
        // Same routing, ending in DisplayEndTurn.
        LPManager._.AddListener(typeof(RequestEndTurnMessage), (sender, args) =>
        {
            RequestEndTurnMessage msg = (RequestEndTurnMessage)args.Message;

            if (GameHolder._.Games.ContainsKey(msg.GameId))
            {
                if (msg.GameId != GameHolder._.CurrentGameGuid)
                {
                    MenuScreenManager.Instance.UpdateGame(msg.GameId);
                }
                else
                {
                    DisplayEndTurn(msg.PlayerId, args.Priority);
                }
            }
            else
            {
                _GarvoVoLibs.Db.Log("Message Received for game that does not exist on client", null);
                return;
            }
        });
        // Same routing, forwarding type, amount and farm field in DisplayPlaceAnimal's order.
        LPManager._.AddListener(typeof(RequestPlaceAnimalMessage), (sender, args) =>
        {
            RequestPlaceAnimalMessage msg = (RequestPlaceAnimalMessage)args.Message;

            if (GameHolder._.Games.ContainsKey(msg.GameId))
            {
                if (msg.GameId != GameHolder._.CurrentGameGuid)
                {
                    MenuScreenManager.Instance.UpdateGame(msg.GameId);
                }
                else
                {
                    DisplayPlaceAnimal(msg.PlayerId, msg.AnimalType, msg.Amount, msg.TargetFarmField, args.Priority);
                }
            }
            else
            {
                _GarvoVoLibs.Db.Log("Message Received for game that does not exist on client", null);
                return;
            }
        });
        // This is the only listener that does extra work for a game that is not open: it may show
        // a notification before refreshing the menu.
        LPManager._.AddListener(typeof(RequestPlaceWorkerMessage), (sender, args) =>
        {
            RequestPlaceWorkerMessage msg = (RequestPlaceWorkerMessage)args.Message;

            if (GameHolder._.Games.ContainsKey(msg.GameId))
            {
                if (msg.GameId != GameHolder._.CurrentGameGuid)
                {
                    // The notification appears only when the message's player id equals
                    // garvoVoIdentityManager's garvoVoId; for any other player the menu is
                    // refreshed silently.
                    if (msg.PlayerId == garvoVoIdentityManager._.garvoVoId)
                    {
                        // The text is looked up through I2 Localization under the term
                        // "RequestPlaceWorkerMessage", so a missing translation affects only the
                        // notification text.
                        NotificationsManager.Instance.NewNotification(I2.Loc.LocalizationManager.GetTermTranslation("RequestPlaceWorkerMessage"), null);
                    }
                    MenuScreenManager.Instance.UpdateGame(msg.GameId);
                }
                else
                {
                    DisplayPlaceWorker(msg.PlayerId, msg.TargetField, args.Priority);
                }
            }
            else
            {
                _GarvoVoLibs.Db.Log("Message Received for game that does not exist on client", null);
                return;
            }
        });
        // Same routing, ending in DisplayRemoveAnimal with amount before farm field.
        LPManager._.AddListener(typeof(RequestRemoveAnimalMessage), (sender, args) =>
        {
            RequestRemoveAnimalMessage msg = (RequestRemoveAnimalMessage)args.Message;

            if (GameHolder._.Games.ContainsKey(msg.GameId))
            {
                if (msg.GameId != GameHolder._.CurrentGameGuid)
                {
                    MenuScreenManager.Instance.UpdateGame(msg.GameId);
                }
                else
                {
                    DisplayRemoveAnimal(msg.PlayerId, msg.AnimalType, msg.Amount, msg.TargetFarmField, args.Priority);
                }
            }
            else
            {
                _GarvoVoLibs.Db.Log("Message Received for game that does not exist on client", null);
                return;
            }
        });
        // Same routing, forwarding the action type string.
        LPManager._.AddListener(typeof(RequestAdditionalActionMessage), (sender, args) =>
        {
            RequestAdditionalActionMessage msg = (RequestAdditionalActionMessage)args.Message;

            if (GameHolder._.Games.ContainsKey(msg.GameId))
            {
                if (msg.GameId != GameHolder._.CurrentGameGuid)
                {
                    MenuScreenManager.Instance.UpdateGame(msg.GameId);
                }
                else
                {
                    DisplayAdditionalAction(msg.PlayerId, msg.ActionType, args.Priority);
                }
            }
            else
            {
                _GarvoVoLibs.Db.Log("Message Received for game that does not exist on client", null);
                return;
            }
        });
        // Same routing; msg.IsTrough becomes the isThrough argument.
        LPManager._.AddListener(typeof(RequestCompleteMoveStallTroughMessage), (sender, args) =>
        {
            RequestCompleteMoveStallTroughMessage msg = (RequestCompleteMoveStallTroughMessage)args.Message;

            if (GameHolder._.Games.ContainsKey(msg.GameId))
            {
                if (msg.GameId != GameHolder._.CurrentGameGuid)
                {
                    MenuScreenManager.Instance.UpdateGame(msg.GameId);
                }
                else
                {
                    DisplayCompleteMoveStallThrough(msg.PlayerId, msg.FromId, msg.ToId, msg.IsTrough, args.Priority);
                }
            }
            else
            {
                _GarvoVoLibs.Db.Log("Message Received for game that does not exist on client", null);
                return;
            }
        });
        // Same routing, forwarding msg.Answer.
        LPManager._.AddListener(typeof(RequestCompleteActionOptionalMessage), (sender, args) =>
        {
            RequestCompleteActionOptionalMessage msg = (RequestCompleteActionOptionalMessage)args.Message;

            if (GameHolder._.Games.ContainsKey(msg.GameId))
            {
                if (msg.GameId != GameHolder._.CurrentGameGuid)
                {
                    MenuScreenManager.Instance.UpdateGame(msg.GameId);
                }
                else
                {
                    DisplayCompleteActionOptional(msg.PlayerId, msg.Answer, args.Priority);
                }
            }
            else
            {
                _GarvoVoLibs.Db.Log("Message Received for game that does not exist on client", null);
                return;
            }
        });
        // Snapshots follow the same unknown-game check, but a known game that is not open gets no
        // menu update.
        LPManager._.AddListener(typeof(AnimalSnapshotMessage), (sender, args) =>
        {
            AnimalSnapshotMessage msg = (AnimalSnapshotMessage)args.Message;

            if (GameHolder._.Games.ContainsKey(msg.GameId))
            {
                // A snapshot for a game that is not open is ignored, unlike the other listeners,
                // which refresh the menu in that case.
                if (msg.GameId != GameHolder._.CurrentGameGuid) { return; }
                DisplayApplySnapshot(msg, args.Priority);
            }
            else
            {
                _GarvoVoLibs.Db.Log("Message Received for game that does not exist on client", null);
                return;
            }
        });

    }
}

/*
 * Implements both message-manager interfaces with methods that all have empty bodies, so game
 * logic can run while every display, interaction and request call is a no-op. The methods are
 * virtual, so a derived class can override single calls and keep no-ops for the rest. The logic
 * controllers call into it through IABVMessageManager. For example, ActionFieldController reports
 * refills here, and ActionController reports a finished action here. With this class alone, those
 * calls change game state but show nothing. Several methods share a purpose with the screen
 * manager's but differ in name or parameter order, so the two cannot be matched by name alone.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseController;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Model.Actions;

namespace garvoVo.Logic.ABV.Controllers
{
    /// <summary>
    /// The server's message manager: the logic runs without showing anything.
    /// </summary>
    public class ABVDummyMessageManager : IABVMessageManager, IMessageManagerBase
    {
        /// <summary>
        /// Like every display method here, this does nothing; the change it reports has already
        /// been made to the game state by the caller.
        /// </summary>
        public virtual void DisplayGainStartPlayer(Guid newStartPlayer) { }
        public virtual void DisplayTransferRessourcePool(RessourcePool transferedRessources, ActionFieldType fromField, Guid toPlayer) { }
        public virtual void DisplayPayRessource(Dictionary<RessourceType, int> payDictionary, Guid fromPlayer, ActionFieldType toField) { }
        public virtual void DisplayPayAnimal(Dictionary<AnimalType, int> payDictionary, Guid fromPlayer, ActionFieldType toField) { }
        /// <summary>
        /// The screen manager's InteractionPlaceBorder takes (pay, playerId, toPlace, free) and
        /// returns a promise; this one takes the count first and returns nothing.
        /// </summary>
        public virtual void InteractionPlaceBorder(int borderstoplace, Dictionary<RessourceType, int> payDictionary, Guid playerId, int freeborders) { }
        /// <summary>
        /// ActionFieldController's fill phase calls this after adding goods to a field, with the
        /// field's type and the amount added.
        /// </summary>
        public virtual void DisplayActionFieldEarnRessource(RessourceType ressourceType, int amount, ActionFieldType targetActionFieldType) { }
        public virtual void DisplayPlayerEarnRessource(Dictionary<RessourceType, int> ressources, Guid playerId) { }
        public virtual void DisplayPlayerEarnAnimals(Dictionary<AnimalType, int> earnedAnimals, Guid playerId) { }
        public virtual void InteractionOptional(string locaCode, Guid playerId) { }
        public virtual void InteractionMoveStallOrThrough(Guid playerId) { }
        public virtual void DisplayMoveStallOrThrough(Guid playerId, int fromId, int toId, bool answer) { }
        /// <summary>
        /// The fill phase calls this with amount 1 each time Erweitern gains a border.
        /// </summary>
        public virtual void DisplayActionFieldEarnBorder(int amount, ActionFieldType actionFieldType) { }
        /// <summary>
        /// This name is plural, while the screen manager's counterpart is InteractionEarnFarmField.
        /// </summary>
        public virtual void InteractionEarnFarmFields(Guid playerId) { }
        /// <summary>
        /// The count comes first and the payment second, unlike the screen manager's
        /// InteractionPlaceFuttertrog(playerId, pay, toPlace, free).
        /// </summary>
        public virtual void InteractionPlaceFutterTrog(int futtertrogtoplace, Dictionary<RessourceType, int> payDictionary, Guid playerId, int freeAmount) { }
        /// <summary>
        /// The fill phase calls this with amount 1 for each animal added to a breeding field or the
        /// pond.
        /// </summary>
        public virtual void DisplayActionFieldEarnAnimal(AnimalType animalType, int amount, ActionFieldType targetActionFieldType) { }
        public virtual void InteractionUpgradeStall(BuildingType buildingType, Dictionary<RessourceType, int> payDictionary, Guid playerId, int buildingamount) { }
        public virtual void InteractionChooseSpecialBuilding(List<BuildingType> availableBuildings, Guid playerId) { }
        public virtual void InteractionPlaceBuilding(BuildingType buildingType, Guid playerId) { }
        /// <summary>
        /// ActionController.DoFollowupAction calls this when no enqueued action is left and
        /// CheckScore is false; here that report has no effect.
        /// </summary>
        public virtual void DisplayActionDone(Guid playerId) { }
        public virtual void DisplayPlaceBorders(Guid playerId, List<int> selectedBorders) { }
        public virtual void DisplayPlayerEarnFarmFieldsAction(Guid playerId, BorderDirection selectedDirection, int newTopFarmField) { }
        public virtual void DisplayPlaceFutterTrogs(Guid playerId, List<int> selectedFarmFields) { }
        public virtual void DisplayUpgradeStalls(BuildingType buildingType, Guid playerId, List<int> selectedFarmFields) { }
        /// <summary>
        /// The screen manager's counterpart is InteractionPayWoodOrStone(field, playerId, amount),
        /// with a different name and a different parameter order.
        /// </summary>
        public virtual void InteractionPayWoodStone(int amount, Guid playerId, ActionFieldType activeActionField) { }
        public virtual void DisplayPlaceBuilding(BuildingType buildingType, Guid playerId, int selectedFarmField) { }
        public virtual void DisplayChooseSpecialBuilding(BuildingType selectedbuilding, Guid playerId) { }
        public virtual void DisplayPlayerEarnScorePerRessource(Guid playerId, float scorePerRessource) { }
        /// <summary>
        /// This is spelled Chose, while the screen manager's counterpart is
        /// InteractionPlayerChooseAnimal and takes the same parameters in the same order.
        /// </summary>
        public virtual void InteractionPlayerChoseAnimal(List<AnimalType> animalTypes, Guid playerId) { }
        public virtual void DisplayPlayerEarnAnimal(AnimalType chosenAnimal, Guid playerId, int amount) { }
        public virtual void DisplayFillPhase(int RoundIndex) { }
        public virtual void DisplayWorkPhase(Guid currentPlayer, bool actualplace) { }
        public virtual void DisplayReturnPhase() { }
        public virtual void DisplayBreeding(Dictionary<AnimalType, int> newAnimals, Guid playerId, bool showcontrols) { }
        public virtual void DisplayLostAnimals(Dictionary<AnimalType, int> lostAnimals, Guid playerId) { }
        public virtual void DisplayTurnEnded() { }
        public virtual void InteractionUpgradeWohnhuette(BuildingType buildingType, Guid playerId) { }
        public virtual void DisplayUpgradeWohnhuette(BuildingType buildingType, Guid playerId, int selectedFarmField) { }
        /// <summary>
        /// Both score details and totals arrive here, but nothing is shown, so the end of the game
        /// is visible only in the game state.
        /// </summary>
        public virtual void DisplayEndGame(ABVScoreDetail player1ScoreDetail, ABVScoreDetail player2ScoreDetail, float totalPlayer1Score, float totalPlayer2Score, Guid winnerid, bool regularwin, bool surrender) { }
        /// <summary>
        /// The field comes before the amount, as in DisplayAnimalRemoved and RequestRemoveAnimal,
        /// whereas RequestPlaceAnimal takes the amount first.
        /// </summary>
        public virtual void DisplayAnimalPlaced(Guid playerid, AnimalType animalType, int targetField, int amount, bool autoplaced) { }
        public virtual void DisplaySetMinAnimalToReproduce(Guid playerId, int value) { }
        public virtual void DisplayAddAnimalCapacitiesToFreeNeighboursAction(Guid playerId, Dictionary<int, Dictionary<AnimalType, int>> changedfieldsdict) { }
        public virtual void DisplayPlayerEarnScorePerNeighbourFieldWithBuildingAction(Guid playerId, int earnedscore) { }
        public virtual void DisplayPlayerEarnScoreByMinAnimalsAction(Guid playerId, int extrascore) { }
        public virtual void DisplayAddActionTimeActionToPlayer(Guid playerId, IAction newAction) { }
        public virtual void InteractionPlayerPayChosenAnimal(List<AnimalType> animaltypes, Guid playerId) { }
        public virtual void DisplayPlayerLostScorePerBuildingInRowAction(Guid id, int malusPerBuilding, int scoremalus, List<int> buildings) { }
        public virtual void InteractionPlayerEarnChosenRessource(Guid playerId) { }
        public virtual void DisplayAnimalRemoved(Guid playerId, AnimalType animalType, int targetField, int amount) { }
        public virtual void DisplayEndTurnReady(Guid playerid) { }
        /// <summary>
        /// The request methods are empty as well, so a request passed to this class changes no game
        /// state.
        /// </summary>
        public virtual void RequestPlaceWorker(Guid playerid, ActionFieldType targetField) { }
        public virtual void RequestEndAction(Guid playerId) { }
        public virtual void RequestEndTurn(Guid playerId) { }
        public virtual void RequestPlaceAnimal(Guid playerId, AnimalType animaltype, int amount, int targetFarmField) { }
        public virtual void RequestRemoveAnimal(Guid playerId, AnimalType animalType, int targetField, int amount) { }
        public virtual void RequestCompleteActionPlaceObject(Guid playerId, List<int> targetObjectIds) { }
        public virtual void RequestCompleteActionDone(Guid playerId) { }
        public virtual void RequestCompleteActionDirection(Guid playerId, BorderDirection targetDirection) { }
        /// <summary>
        /// Each RequestComplete method carries one kind of answer: object ids, a direction, a
        /// resource, a building, an animal or a yes/no.
        /// </summary>
        public virtual void RequestCompleteActionChooseRessource(Guid playerId, RessourceType targetRessourceType) { }
        public virtual void RequestCompleteActionChooseBuilding(Guid playerId, BuildingType targetBuildingType) { }
        public virtual void RequestCompleteActionChooseAnimal(Guid playerId, AnimalType targetAnimalType) { }
        public virtual void RequestCompleteActionOptional(Guid playerId, bool answer) { }
        public virtual void RequestAdditionalAction(Guid playerid, string actionType) { }
        public virtual void RequestCompleteMoveStallTrough(Guid playerId, int fromid, int toid, bool istrough) { }
        public virtual void DisplayStartTutorial(int checkpoint) { }
    }
}

/*
 * Defines the AI contract for answering game interactions. Each Do method is given the game, the
 * acting player and a message manager. The AI answers by calling the manager's Request methods,
 * not by returning a value. AIActionFieldValue pairs an action field with a float score.
 */
using System.Collections.Generic;
using garvoVo.Logic.ABV.Controllers;
using garvoVo.Logic.ABV.Model;

namespace garvoVo.Logic.ABV.AI
{
    /// <summary>
    /// An AI player: each method answers one interaction through the message manager's Request calls.
    /// </summary>
    public interface IabvAI
    {
        void DoPlaceWorker(Game game, Player player, IABVMessageManager messageManager);
        void DoPlaceBuilding(Game game, Player player, IABVMessageManager messageManager);
        void DoPlaceBorders(Game game, Player player, IABVMessageManager messageManager);
        void DoEarnFarmField(Game game, Player player, IABVMessageManager messageManager);
        void DoPlaceFutterTrog(Game game, Player player, IABVMessageManager messageManager);
        void DoUpgradeStall(Game game, Player player, IABVMessageManager messageManager);
        void DoUpgradeWohnhuette(Game game, Player player, IABVMessageManager messageManager);
        void DoChooseSpecialBuilding(Game game, Player player, IABVMessageManager messageManager);
        /// <summary>
        /// amount is how much the player must pay in this interaction.
        /// </summary>
        void DoPayRessource(Game game, Player player, int amount, IABVMessageManager messageManager);
        /// <summary>
        /// animalTypes lists the kinds offered; the AI reports its pick through a Request call.
        /// </summary>
        void DoPlayerEarnChosenAnimal(Game game, Player player, List<AnimalType> animalTypes, IABVMessageManager messageManager);
        /// <summary>
        /// animalTypes lists the kinds the player may pay with.
        /// </summary>
        void DoPlayerPayChosenAnimal(Game game, Player player, List<AnimalType> animalTypes, IABVMessageManager messageManager);
        void DoOptional(Game game, Player player, IABVMessageManager messageManager);
        void DoBreedingPhase(Game game, Player player, IABVMessageManager messageManager);
        void DoActionDone(Game game, Player player, IABVMessageManager messageManager);
        /// <summary>
        /// This is the only member that returns a value instead of answering through the manager.
        /// </summary>
        bool ReactToAnimalPlacement();
    }

    public class AIActionFieldValue
    {
        public ActionFieldType ActionFieldType { get; set; }
        /// <summary>
        /// A float score attached to one action field.
        /// </summary>
        public float Value { get; set; }
    }
}

/*
 * Moves goods between a player's farm, the action fields and the supply, and hands the start
 * player to the acting player. Each action finishes inside Execute without waiting for an answer.
 * Each then calls Followup, which passes control to ActionController for the next step.
 * TakeRessourcePoolAction reads the player's active action field from the shared round
 * description. The earn and pay actions apply a table set on the action object.
 */
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.ABV.Controllers;

namespace garvoVo.Logic.ABV.Model.Actions
{
    /// <summary>The player takes everything that lies on the action field.</summary>
    public class TakeRessourcePoolAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.TakeRessourcePool; } }

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            ActionFieldType fieldType = game.PlayerRoundDescriptions[player.Id].ActiveActionField;
            RessourcePool fieldPool = game.ActionFields[fieldType].RessourcePool;
            RessourcePool transfered = new RessourcePool();
            // The loop writes into the same dictionaries it walks, so it walks a copied key list
            // instead of the live key view.
            foreach (RessourceType ressource in fieldPool.Ressources.Keys.ToList())
            {
                // The amount is recorded before the field is zeroed, so the display shows what
                // moved: a field holding 3 wood gives transfered 3 wood, farm +3 and field 0.
                transfered.Ressources[ressource] = fieldPool.Ressources[ressource];
                player.Farm.RessourcePool.Ressources[ressource] += fieldPool.Ressources[ressource];
                fieldPool.Ressources[ressource] = 0;
            }
            foreach (AnimalType animal in fieldPool.Animals.Keys.ToList())
            {
                transfered.Animals[animal] = fieldPool.Animals[animal];
                player.Farm.RessourcePool.Animals[animal] += fieldPool.Animals[animal];
                fieldPool.Animals[animal] = 0;
            }
            messageManager.DisplayTransferRessourcePool(transfered, fieldType, player.Id);
            // Runs after the animals join the farm pool, so newly gained animals are offered for
            // placement.
            PlayerController.PlaceAllPossible(game, player, messageManager);
            Followup(game, player, messageManager);
        }
    }

    public class GainStartPlayerAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.GainStartPlayer; } }

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            game.StartPlayer = player.Id;
            messageManager.DisplayGainStartPlayer(player.Id);
            Followup(game, player, messageManager);
        }
    }

    /// <summary>The player earns a fixed amount of goods from the supply.</summary>
    public class EarnRessourceAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.EarnRessource; } }
        public Dictionary<RessourceType, int> Ressources { get; set; } = new Dictionary<RessourceType, int>();

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            foreach (var ressource in Ressources)
                player.Farm.RessourcePool.Ressources[ressource.Key] += ressource.Value;
            // The display gets a copy, so it never holds the action's own table, which is shared
            // by both players.
            messageManager.DisplayPlayerEarnRessource(new Dictionary<RessourceType, int>(Ressources), player.Id);
            Followup(game, player, messageManager);
        }
    }

    /// <summary>The player pays goods to the supply, such as a building's cost.</summary>
    public class PayRessourceAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.PayRessource; } }
        public Dictionary<RessourceType, int> PayDictionary { get; set; } = new Dictionary<RessourceType, int>();

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            PlayerController.Pay(player, PayDictionary);
            // The active action field is passed with the copy, so the display can tell where the
            // payment came from.
            messageManager.DisplayPayRessource(new Dictionary<RessourceType, int>(PayDictionary), player.Id, game.PlayerRoundDescriptions[player.Id].ActiveActionField);
            Followup(game, player, messageManager);
        }
    }
}

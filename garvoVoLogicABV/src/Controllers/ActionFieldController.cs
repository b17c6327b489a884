/*
 * Builds the action fields and runs their per-round upkeep. CreateActionFields makes one field for
 * each ActionFieldType and gives it its on-use actions. Fields that only hand out goods are built
 * in one switch; fields that change the farm get costs and preconditions in a second switch, whose
 * default throws. DoFillPhase adds each field's new goods at the start of a round and reports each
 * addition to the message manager. DoReturnPhase frees the field's worker slot at the end of a
 * round and leaves its goods in place.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Model.Actions;
using garvoVo.Logic.ABV.Model.Preconditions;

namespace garvoVo.Logic.ABV.Controllers
{
    public static class ActionFieldController
    {
        public static Dictionary<ActionFieldType, ActionField> CreateActionFields()
        {
            Dictionary<ActionFieldType, ActionField> fields = new Dictionary<ActionFieldType, ActionField>();
            // Every enum value must have a case in one of the two switches; a new ActionFieldType
            // without one makes this method throw.
            foreach (ActionFieldType type in Enum.GetValues(typeof(ActionFieldType)))
                fields[type] = new ActionField() { Type = type, OnUseAction = CreateFieldActions(type) };
            return fields;
        }

        private static List<IAction> CreateFieldActions(ActionFieldType type)
        {
            switch (type)
            {
                case ActionFieldType.StartspielerHolz:
                    // Gives the start player and also the wood that has piled up on the field.
                    return new List<IAction>() { new GainStartPlayerAction(), new TakeRessourcePoolAction() };
                case ActionFieldType.Baustoffe:
                    // Baustoffe always gives exactly 1 wood, 1 stone and 1 reed; DoFillPhase has
                    // no case for it, so this yield never grows.
                    return new List<IAction>() { new EarnRessourceAction() { Ressources = { { RessourceType.Wood, 1 }, { RessourceType.Stone, 1 }, { RessourceType.Reed, 1 } } } };
                case ActionFieldType.Holz3:
                case ActionFieldType.Stein1:
                case ActionFieldType.Stein2:
                case ActionFieldType.Dorfteich:
                case ActionFieldType.SchweizeundSchafzucht:
                case ActionFieldType.RinderundSchweinezucht:
                case ActionFieldType.PferdeundSchafzucht:
                    // These fields hand over whatever DoFillPhase has piled up on them since they
                    // were last taken.
                    return new List<IAction>() { new TakeRessourcePoolAction() };
                default:
                    return CreateFarmFieldActions(type);
            }
        }

        /// <summary>
        /// The fields that change the farm: borders, expansion, troughs, stalls, stables and the
        /// special buildings.
        /// </summary>
        private static List<IAction> CreateFarmFieldActions(ActionFieldType type)
        {
            switch (type)
            {
                case ActionFieldType.Erweitern:
                    EarnFarmFieldsAction expansion = new EarnFarmFieldsAction();
                    expansion.Preconditions.Add(new EarnFarmFieldsLeftPrecondition());
                    // The expansion requires a farm field left to earn. The border placement that
                    // follows uses the field's Borders count, which DoFillPhase raises by one each
                    // round.
                    return new List<IAction>() { expansion, new PlaceBorderAction() { BordersFromActionField = true, Repeatable = true } };
                case ActionFieldType.Zaeune:
                    // The nested initializer adds to the dictionary the action already holds, so
                    // PayDictionary must not be null. The resource check uses these same costs, 1
                    // wood per fence.
                    PlaceBorderAction fences = new PlaceBorderAction() { PayDictionary = { { RessourceType.Wood, 1 } }, Repeatable = true };
                    fences.Preconditions.Add(new FreeBorderSpacePrecondition());
                    fences.Preconditions.Add(new HasRessourcesPrecondition() { Ressources = fences.PayDictionary });
                    return new List<IAction>() { fences };
                case ActionFieldType.Mauern:
                    // Two walls are free and the stone price is 2; unlike fences, walls are not
                    // repeatable.
                    PlaceBorderAction walls = new PlaceBorderAction() { FreeAmount = 2, PayDictionary = { { RessourceType.Stone, 2 } } };
                    walls.Preconditions.Add(new FreeBorderSpacePrecondition());
                    return new List<IAction>() { walls };
                case ActionFieldType.Futtertrog:
                    // One trough is free; after that each costs 3 wood, and placing can repeat.
                    PlaceFutterTrogAction troughs = new PlaceFutterTrogAction() { FreeAmount = 1, PayDictionary = { { RessourceType.Wood, 3 } }, Repeatable = true };
                    troughs.Preconditions.Add(new FreeFutterTrogFieldPrecondition());
                    return new List<IAction>() { troughs };
                case ActionFieldType.Stallbau:
                    // All three checks sit on the payment action. When it runs through
                    // ActionController.CheckAndExecuteAction, a failed check throws before
                    // anything is paid and before the stall is placed.
                    PayRessourceAction stallCost = new PayRessourceAction() { PayDictionary = { { RessourceType.Stone, 3 }, { RessourceType.Reed, 1 } } };
                    stallCost.Preconditions.Add(new HasRessourcesPrecondition() { Ressources = stallCost.PayDictionary });
                    stallCost.Preconditions.Add(new StallLeftPrecondition());
                    stallCost.Preconditions.Add(new FreeFieldPrecondition());
                    return new List<IAction>() { stallCost, new PlaceBuildingAction() { BuildingType = BuildingType.Stall } };
                case ActionFieldType.Stallungen:
                    UpgradeStallAction stables = new UpgradeStallAction() { BuildingType = BuildingType.Stallung, Repeatable = true };
                    stables.Preconditions.Add(new HasStallPrecondition());
                    // An upgrade needs an existing stall and 5 wood or stone.
                    stables.Preconditions.Add(new WoodOrStonePrecondition() { Amount = 5 });
                    return new List<IAction>() { stables };
                case ActionFieldType.Sondergebaeude1:
                case ActionFieldType.Sondergebaeude2:
                    ChooseSpecialBuildingAction special = new ChooseSpecialBuildingAction();
                    special.Preconditions.Add(new SpecialBuildingAffordablePrecondition());
                    return new List<IAction>() { special };
                default:
                    throw new Exception("Unknown action field " + type);
            }
        }

        /// <summary>
        /// Refills a field for the new round: goods accumulate, the breeding fields get their
        /// first animal (or reed) when it is gone and one more of the second kind otherwise, and
        /// Erweitern gains a border.
        /// </summary>
        public static void DoFillPhase(ActionField field, Game game, IABVMessageManager messageManager)
        {
            // Fields without a case here, such as Baustoffe, Zaeune or the special buildings, gain
            // nothing in the fill phase.
            switch (field.Type)
            {
                case ActionFieldType.StartspielerHolz:
                    // Goods add to what is already there: Holz3 left untaken for three rounds
                    // holds 9 wood.
                    EarnRessource(field, RessourceType.Wood, 1, messageManager);
                    break;
                case ActionFieldType.Holz3:
                    EarnRessource(field, RessourceType.Wood, 3, messageManager);
                    break;
                case ActionFieldType.Stein1:
                    EarnRessource(field, RessourceType.Stone, 1, messageManager);
                    break;
                case ActionFieldType.Stein2:
                    EarnRessource(field, RessourceType.Stone, 2, messageManager);
                    break;
                case ActionFieldType.Erweitern:
                    field.Borders++;
                    messageManager.DisplayActionFieldEarnBorder(1, field.Type);
                    break;
                case ActionFieldType.Dorfteich:
                    // Traced: round 1 with no reed adds 1 reed. Round 2, with that reed still
                    // there, adds 1 sheep, and sheep keep coming until the reed is taken.
                    if (field.RessourcePool.Ressources[RessourceType.Reed] == 0)
                        EarnRessource(field, RessourceType.Reed, 1, messageManager);
                    else
                        EarnAnimal(field, AnimalType.Sheep, messageManager);
                    break;
                case ActionFieldType.SchweizeundSchafzucht:
                    // The first animal kind comes only when none is left. Pig 0 gives a pig; while
                    // that pig stays, each round adds a sheep instead.
                    EarnAnimal(field, field.RessourcePool.Animals[AnimalType.Pig] == 0 ? AnimalType.Pig : AnimalType.Sheep, messageManager);
                    break;
                case ActionFieldType.RinderundSchweinezucht:
                    EarnAnimal(field, field.RessourcePool.Animals[AnimalType.Cow] == 0 ? AnimalType.Cow : AnimalType.Pig, messageManager);
                    break;
                case ActionFieldType.PferdeundSchafzucht:
                    EarnAnimal(field, field.RessourcePool.Animals[AnimalType.Horse] == 0 ? AnimalType.Horse : AnimalType.Sheep, messageManager);
                    break;
            }
        }

        private static void EarnRessource(ActionField field, RessourceType ressource, int amount, IABVMessageManager messageManager)
        {
            // The amount is added to the field's current stock before the manager is told, so the
            // display sees the new total already in place.
            field.RessourcePool.Ressources[ressource] += amount;
            messageManager.DisplayActionFieldEarnRessource(ressource, amount, field.Type);
        }

        private static void EarnAnimal(ActionField field, AnimalType animal, IABVMessageManager messageManager)
        {
            field.RessourcePool.Animals[animal]++;
            messageManager.DisplayActionFieldEarnAnimal(animal, 1, field.Type);
        }

        public static void DoReturnPhase(ActionField field)
        {
            // Guid.Empty marks the field as free for the next work phase; the goods left on it
            // stay for the next fill.
            field.OccupiedBy = Guid.Empty;
        }
    }
}

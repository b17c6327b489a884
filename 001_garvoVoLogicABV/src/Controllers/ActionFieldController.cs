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
            foreach (ActionFieldType type in Enum.GetValues(typeof(ActionFieldType)))
                fields[type] = new ActionField() { Type = type, OnUseAction = CreateFieldActions(type) };
            return fields;
        }

        private static List<IAction> CreateFieldActions(ActionFieldType type)
        {
            switch (type)
            {
                case ActionFieldType.StartspielerHolz:
                    return new List<IAction>() { new GainStartPlayerAction(), new TakeRessourcePoolAction() };
                case ActionFieldType.Baustoffe:
                    return new List<IAction>() { new EarnRessourceAction() { Ressources = { { RessourceType.Wood, 1 }, { RessourceType.Stone, 1 }, { RessourceType.Reed, 1 } } } };
                case ActionFieldType.Holz3:
                case ActionFieldType.Stein1:
                case ActionFieldType.Stein2:
                case ActionFieldType.Dorfteich:
                case ActionFieldType.SchweizeundSchafzucht:
                case ActionFieldType.RinderundSchweinezucht:
                case ActionFieldType.PferdeundSchafzucht:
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
            return new List<IAction>();
        }

        /// <summary>
        /// Refills a field for the new round: goods accumulate, the breeding fields get their
        /// first animal (or reed) when it is gone and one more of the second kind otherwise, and
        /// Erweitern gains a border.
        /// </summary>
        public static void DoFillPhase(ActionField field, Game game, IABVMessageManager messageManager)
        {
            switch (field.Type)
            {
                case ActionFieldType.StartspielerHolz:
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
                    if (field.RessourcePool.Ressources[RessourceType.Reed] == 0)
                        EarnRessource(field, RessourceType.Reed, 1, messageManager);
                    else
                        EarnAnimal(field, AnimalType.Sheep, messageManager);
                    break;
                case ActionFieldType.SchweizeundSchafzucht:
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
            field.OccupiedBy = Guid.Empty;
        }
    }
}

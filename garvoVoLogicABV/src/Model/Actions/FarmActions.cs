/*
 * Farm actions run in two steps. Execute either acts at once and calls Followup, or calls
 * WaitForAnswer and sends an Interaction request. Complete later reads the answer from the
 * player's ActiveRoundDescription, checks it, and throws before changing anything if it is
 * invalid. Otherwise it updates the farm and the game's supplies, recalculates the farm, sends
 * Display messages, and then asks again or calls Followup. Actions that count within one use work
 * on a Copy() unless they are already the player's ActionToComplete, and
 * ChooseSpecialBuildingAction queues a building's price, placement and effects ahead of everything
 * else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.ABV.Controllers;
using garvoVo.Logic.ABV.Model.Preconditions;

namespace garvoVo.Logic.ABV.Model.Actions
{
    /// <summary>
    /// The player places borders (answer: border ids). The free ones first, each further one
    /// costs the PayDictionary. While the player can place another, a repeatable action asks
    /// again after each answer until he sends Done; another one only while free ones are left.
    /// The borders of an action field (Erweitern) are only free ones, placed with one answer.
    /// </summary>
    public class PlaceBorderAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.PlaceBorder; } }
        /// <summary>Borders still to place without paying.</summary>
        public int FreeAmount { get; set; }
        /// <summary>The price of each border beyond the free ones.</summary>
        public Dictionary<RessourceType, int> PayDictionary { get; set; } = new Dictionary<RessourceType, int>();
        /// <summary>The free amount is the borders accumulated on the action field (Erweitern).</summary>
        public bool BordersFromActionField { get; set; }

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            ActiveRoundDescription description = game.PlayerRoundDescriptions[player.Id];
            PlaceBorderAction action = this;
            // A waiting copy that runs again (reload) asks again; otherwise a copy keeps this use's count.
            if (description.ActionToComplete != this)
            {
                action = (PlaceBorderAction)Copy();
                // The border count stored on the action field becomes the free amount, and the
                // field is reset to zero so those borders are spent once. For example, 3 borders
                // on the field give FreeAmount 3 and leave the field at 0. This only happens when
                // a fresh copy is made, so a waiting copy that runs again takes nothing twice.
                if (BordersFromActionField)
                {
                    ActionField field = game.ActionFields[description.ActiveActionField];
                    action.FreeAmount = field.Borders;
                    field.Borders = 0;
                }
            }
            // When no border can be placed, because none are unoccupied or none are free or
            // affordable, the action passes on without asking.
            if (action.Placeable(player) == 0)
                Followup(game, player, messageManager);
            else
                action.Ask(game, player, messageManager);
        }

        public override void Complete(Game game, Player player, IABVMessageManager messageManager)
        {
            ActiveRoundDescription description = game.PlayerRoundDescriptions[player.Id];
            // Distinct makes a repeated id count, and cost, only once.
            List<int> ids = description.SelectedObjIDs.Distinct().ToList();
            // Every id must be a known border that is not yet occupied. Otherwise nothing changes
            // and the answer is refused.
            if (ids.Any(id => !player.Farm.FarmFieldBorders.ContainsKey(id) || player.Farm.FarmFieldBorders[id].Occupied))
                throw new Exception("Borders " + string.Join(", ", ids) + " can't be placed");
            // A repeatable action builds as many as the player can: the answer is built as far as
            // the free ones and his goods reach (the AI answers with whole goals).
            if (Repeatable)
                ids = ids.Take(FreeAmount + PlayerController.TimesAffordable(player, PayDictionary)).ToList();
            // The borders beyond the free ones must be paid. With FreeAmount 2 and 5 ids, paid is
            // 3; with 1 id, Max gives 0 rather than -1.
            int paid = Math.Max(0, ids.Count - FreeAmount);
            // The price is checked before any border is marked, so a refused answer leaves the
            // farm untouched. With an empty PayDictionary, TimesAffordable is 0, so only free
            // borders pass.
            if (paid > PlayerController.TimesAffordable(player, PayDictionary))
                throw new Exception("Player can't pay " + paid + " borders");

            foreach (int id in ids)
                player.Farm.FarmFieldBorders[id].Occupied = true;
            // Only the free borders used are deducted. In the example of 5 ids with 3 paid,
            // FreeAmount drops by 2 to 0; with 1 id and 0 paid it drops from 2 to 1.
            FreeAmount -= ids.Count - paid;
            // The farm is recalculated once for the whole answer, after every border is marked.
            FarmController.RecalculateFarm(game, player.Farm);
            messageManager.DisplayPlaceBorders(player.Id, new List<int>(ids));
            if (paid > 0)
            {
                // Pay checks CanPay again, which holds here: paid is at most TimesAffordable, so
                // every resource covers its price times paid.
                PlayerController.Pay(player, PayDictionary, paid);
                // The price shown is each entry multiplied by the count. For example, {Wood: 1}
                // with 3 paid shows 3 wood.
                messageManager.DisplayPayRessource(PayDictionary.ToDictionary(p => p.Key, p => p.Value * paid), player.Id, description.ActiveActionField);
            }

            // A repeatable action, or one with free borders left, asks again while something is
            // still placeable. Action-field borders were all given in one answer, so they never
            // ask again.
            if ((Repeatable || FreeAmount > 0) && !BordersFromActionField && Placeable(player) > 0)
                Ask(game, player, messageManager);
            else
                Followup(game, player, messageManager);
        }

        /// <summary>How many borders the player could place now.</summary>
        private int Placeable(Player player)
        {
            // Counts the border slots still unoccupied on the whole farm.
            int free = player.Farm.FarmFieldBorders.Values.Count(b => !b.Occupied);
            // Placing is limited both by the open slots and by what is free or affordable. For
            // example, 4 open slots with FreeAmount 1 and the price affordable twice give 3.
            return Math.Min(free, FreeAmount + PlayerController.TimesAffordable(player, PayDictionary));
        }

        private void Ask(Game game, Player player, IABVMessageManager messageManager)
        {
            WaitForAnswer(game, player, ReplyType.FieldReply);
            // The client receives the placeable count, a copy of the price and the free count, so
            // it can show which borders cost goods.
            messageManager.InteractionPlaceBorder(Placeable(player), new Dictionary<RessourceType, int>(PayDictionary), player.Id, FreeAmount);
        }
    }

    /// <summary>
    /// The player places troughs on fields without one (answer: field ids), the free ones first,
    /// each further one for the PayDictionary; asks again like PlaceBorderAction.
    /// </summary>
    public class PlaceFutterTrogAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.PlaceFutterTrog; } }
        /// <summary>Troughs still to place without paying.</summary>
        public int FreeAmount { get; set; }
        /// <summary>The price of each trough beyond the free ones.</summary>
        public Dictionary<RessourceType, int> PayDictionary { get; set; } = new Dictionary<RessourceType, int>();

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            // The same copy rule as PlaceBorderAction applies. No field here needs resetting
            // before the copy asks.
            PlaceFutterTrogAction action = game.PlayerRoundDescriptions[player.Id].ActionToComplete == this ? this : (PlaceFutterTrogAction)Copy();
            if (action.Placeable(game, player) == 0)
                Followup(game, player, messageManager);
            else
                action.Ask(game, player, messageManager);
        }

        public override void Complete(Game game, Player player, IABVMessageManager messageManager)
        {
            ActiveRoundDescription description = game.PlayerRoundDescriptions[player.Id];
            List<int> ids = description.SelectedObjIDs.Distinct().ToList();
            // Every id must be a known farm field without a trough.
            if (ids.Any(id => !player.Farm.FarmFields.ContainsKey(id) || player.Farm.FarmFields[id].FutterTrog))
                throw new Exception("Troughs on " + string.Join(", ", ids) + " can't be placed");
            // A repeatable answer is cut to the troughs left in the game and to what is free or
            // affordable. For example, 4 left, FreeAmount 1 and affordable twice keep 3 ids.
            if (Repeatable)
                ids = ids.Take(Math.Min(game.FutterTrogLeft, FreeAmount + PlayerController.TimesAffordable(player, PayDictionary))).ToList();
            // FutterTrogLeft is a game-wide supply, so an answer larger than what is left is
            // refused.
            if (ids.Count > game.FutterTrogLeft)
                throw new Exception("Only " + game.FutterTrogLeft + " troughs are left");
            // Works the same way as for borders: the ids beyond FreeAmount are paid.
            int paid = Math.Max(0, ids.Count - FreeAmount);
            if (paid > PlayerController.TimesAffordable(player, PayDictionary))
                throw new Exception("Player can't pay " + paid + " troughs");

            foreach (int id in ids)
                player.Farm.FarmFields[id].FutterTrog = true;
            // The placed troughs leave the game's supply, which every player draws on.
            game.FutterTrogLeft -= ids.Count;
            FreeAmount -= ids.Count - paid;
            FarmController.RecalculateFarm(game, player.Farm);
            messageManager.DisplayPlaceFutterTrogs(player.Id, new List<int>(ids));
            if (paid > 0)
            {
                PlayerController.Pay(player, PayDictionary, paid);
                messageManager.DisplayPayRessource(PayDictionary.ToDictionary(p => p.Key, p => p.Value * paid), player.Id, description.ActiveActionField);
            }

            if ((Repeatable || FreeAmount > 0) && Placeable(game, player) > 0)
                Ask(game, player, messageManager);
            else
                Followup(game, player, messageManager);
        }

        private int Placeable(Game game, Player player)
        {
            // Open fields are capped by the game supply. For example, 5 fields without a trough
            // and 2 troughs left give 2, before the free and affordable limit is applied.
            int free = Math.Min(game.FutterTrogLeft, player.Farm.FarmFields.Values.Count(f => !f.FutterTrog));
            return Math.Min(free, FreeAmount + PlayerController.TimesAffordable(player, PayDictionary));
        }

        private void Ask(Game game, Player player, IABVMessageManager messageManager)
        {
            WaitForAnswer(game, player, ReplyType.FieldReply);
            messageManager.InteractionPlaceFutterTrog(Placeable(game, player), new Dictionary<RessourceType, int>(PayDictionary), player.Id, FreeAmount);
        }
    }

    /// <summary>
    /// The player puts a stall or a special building on a field without building (answer: one
    /// field id).
    /// </summary>
    public class PlaceBuildingAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.PlaceBuilding; } }
        /// <summary>
        /// The building to place. Stall is counted as a stall; any other type is recorded on the
        /// farm by type.
        /// </summary>
        public BuildingType BuildingType { get; set; }

        /// <summary>A field without building, in the row a building needs room in (Hofladen).</summary>
        private bool Fits(Game game, Player player, FarmField field)
        {
            // FreeFieldPrecondition decides whether the field counts as free of a building.
            if (!new FreeFieldPrecondition().Fits(game, player, field))
                return false;
            // If the building's BuildAction has a RowEmptySpacePrecondition, the field must lie in
            // that precondition's row. All is true when there is none, so other buildings fit on
            // any free field.
            return game.AllBuildings[BuildingType].BuildAction.Preconditions.OfType<RowEmptySpacePrecondition>().All(r => r.Row == field.Y);
        }

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            WaitForAnswer(game, player, ReplyType.FieldReply);
            messageManager.InteractionPlaceBuilding(BuildingType, player.Id);
        }

        public override void Complete(Game game, Player player, IABVMessageManager messageManager)
        {
            List<int> ids = game.PlayerRoundDescriptions[player.Id].SelectedObjIDs;
            // Exactly one known field that fits is accepted; anything else is refused unchanged.
            if (ids.Count != 1 || !player.Farm.FarmFields.ContainsKey(ids[0]) || !Fits(game, player, player.Farm.FarmFields[ids[0]]))
                throw new Exception(BuildingType + " can't be placed on " + string.Join(", ", ids));

            player.Farm.FarmFields[ids[0]].Building = BuildingType;
            // A stall is counted on the farm and taken from the game's StallStallungLeft supply.
            // Any other building is recorded in Buildings under its type with this field id, so
            // one field per type.
            if (BuildingType == BuildingType.Stall)
            {
                player.Farm.StallBuilt++;
                game.StallStallungLeft--;
            }
            else
                player.Farm.Buildings[BuildingType] = ids[0];
            // The farm is recalculated after the building is set, before the client is told.
            FarmController.RecalculateFarm(game, player.Farm);
            messageManager.DisplayPlaceBuilding(BuildingType, player.Id, ids[0]);
            Followup(game, player, messageManager);
        }
    }

    /// <summary>The player earns animals of one kind of his choice among the offered kinds.</summary>
    public class EarnChosenAnimalAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.EarnChosenAnimal; } }
        /// <summary>
        /// The kinds the player may choose from.
        /// </summary>
        public List<AnimalType> AnimalTypes { get; set; } = new List<AnimalType>();
        public int Amount { get; set; } = 1;

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            // With a single kind offered there is nothing to choose, so it is earned at once with
            // no question.
            if (AnimalTypes.Count == 1)
            {
                Earn(game, player, AnimalTypes[0], messageManager);
                return;
            }
            WaitForAnswer(game, player, ReplyType.AnimalTypeReply);
            messageManager.InteractionPlayerChoseAnimal(new List<AnimalType>(AnimalTypes), player.Id);
        }

        public override void Complete(Game game, Player player, IABVMessageManager messageManager)
        {
            AnimalType chosen = game.PlayerRoundDescriptions[player.Id].SelectedAnimal;
            // A kind that is not offered is refused before anything is added.
            if (!AnimalTypes.Contains(chosen))
                throw new Exception(chosen + " is not offered");
            Earn(game, player, chosen, messageManager);
        }

        private void Earn(Game game, Player player, AnimalType animal, IABVMessageManager messageManager)
        {
            // The animals first go into the pool. PlaceAllPossible then puts as many on the farm
            // as there is room for, and the rest stay in hand.
            player.Farm.RessourcePool.Animals[animal] += Amount;
            messageManager.DisplayPlayerEarnAnimal(animal, player.Id, Amount);
            PlayerController.PlaceAllPossible(game, player, messageManager);
            Followup(game, player, messageManager);
        }
    }

    /// <summary>The player adds a column of three fields on the side he chooses (answer: Left or Right).</summary>
    public class EarnFarmFieldsAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.EarnFarmFields; } }

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            WaitForAnswer(game, player, ReplyType.DirectionReply);
            messageManager.InteractionEarnFarmFields(player.Id);
        }

        public override void Complete(Game game, Player player, IABVMessageManager messageManager)
        {
            BorderDirection direction = game.PlayerRoundDescriptions[player.Id].SelectedDirection;
            // Columns are only added on the left or the right; any other direction is refused.
            if (direction != BorderDirection.Left && direction != BorderDirection.Right)
                throw new Exception("Farm fields are added left or right, not " + direction);
            // AddFarmFields returns the top field of the new column, whose id tells the client
            // where it is.
            FarmField top = FarmController.AddFarmFields(game, player.Farm, direction);
            // A game-wide count of column extensions left, lowered here after each use.
            game.EarnFarmFieldsLeft--;
            messageManager.DisplayPlayerEarnFarmFieldsAction(player.Id, direction, top.Id);
            Followup(game, player, messageManager);
        }
    }

    /// <summary>The player pays the amount in wood or in stone, as he chooses (answer: the resource).</summary>
    public class PayWoodStoneAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.PayWoodStone; } }
        /// <summary>
        /// The price, payable entirely in wood or entirely in stone.
        /// </summary>
        public int Amount { get; set; }

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            WaitForAnswer(game, player, ReplyType.RessourceReply);
            // The active action field is passed so the client can tie the payment to it.
            messageManager.InteractionPayWoodStone(Amount, player.Id, game.PlayerRoundDescriptions[player.Id].ActiveActionField);
        }

        public override void Complete(Game game, Player player, IABVMessageManager messageManager)
        {
            PayWoodOrStone(game, player, Amount, messageManager);
            Followup(game, player, messageManager);
        }

        /// <summary>Pays with the resource the player answered, refusing any but wood or stone.</summary>
        public static void PayWoodOrStone(Game game, Player player, int amount, IABVMessageManager messageManager)
        {
            ActiveRoundDescription description = game.PlayerRoundDescriptions[player.Id];
            // Any resource other than wood or stone is refused before paying.
            if (description.SelectedRessource != RessourceType.Wood && description.SelectedRessource != RessourceType.Stone)
                throw new Exception("Pay wood or stone, not " + description.SelectedRessource);
            Dictionary<RessourceType, int> price = new Dictionary<RessourceType, int>() { { description.SelectedRessource, amount } };
            // Pay throws when the player lacks the amount of the chosen resource, so nothing is
            // shown then.
            PlayerController.Pay(player, price);
            messageManager.DisplayPayRessource(price, player.Id, description.ActiveActionField);
        }
    }

    /// <summary>
    /// Stallungen: the player turns stalls into stables (answer: stall field ids), paying each
    /// with wood or stone (answer: the resource), and is asked again while he can upgrade more.
    /// For a building on a stall (Liegestallung, already paid) he picks the one stall it replaces.
    /// </summary>
    public class UpgradeStallAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.UpgradeStall; } }
        /// <summary>
        /// Stallung upgrades plain stalls for a price. Any other type is a building placed on one
        /// stall.
        /// </summary>
        public BuildingType BuildingType { get; set; } = BuildingType.Stallung;

        /// <summary>The chosen stalls still to be paid in this use.</summary>
        public List<int> FieldsToPay { get; set; } = new List<int>();
        /// <summary>The stalls upgraded since the player last chose.</summary>
        public List<int> Upgraded { get; set; } = new List<int>();

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            UpgradeStallAction action = this;
            if (game.PlayerRoundDescriptions[player.Id].ActionToComplete != this)
            {
                // A fresh copy with empty lists, so the stalls of this use never collect on the
                // configured action.
                action = (UpgradeStallAction)Copy();
                action.FieldsToPay = new List<int>();
                action.Upgraded = new List<int>();
            }
            if (action.Upgradable(game, player) == 0)
                Followup(game, player, messageManager);
            else
                action.Ask(game, player, messageManager);
        }

        public override void Complete(Game game, Player player, IABVMessageManager messageManager)
        {
            ActiveRoundDescription description = game.PlayerRoundDescriptions[player.Id];
            // The reply type tells the two answers apart: RessourceReply pays for the first
            // waiting stall, while a field answer chooses stalls.
            if (description.ReplyType == ReplyType.RessourceReply)
            {
                PayWoodStoneAction.PayWoodOrStone(game, player, Price(game), messageManager);
                // The stalls are paid in the order they were chosen, one resource answer each.
                FarmField field = player.Farm.FarmFields[FieldsToPay[0]];
                FieldsToPay.RemoveAt(0);
                field.Building = BuildingType.Stallung;
                // The stall leaves the farm's stall count for the stable count. The game supply is
                // unchanged, since a stable still takes its place.
                player.Farm.StallBuilt--;
                player.Farm.StallungenBuilt++;
                Upgraded.Add(field.Id);
                // While chosen stalls are still unpaid, the next resource is asked for before any
                // recalculation.
                if (FieldsToPay.Count > 0)
                {
                    Ask(game, player, messageManager);
                    return;
                }
                // Once the last chosen stall is paid, the farm is recalculated once and all stalls
                // upgraded since the last choice are shown together. Upgraded is then cleared for
                // the next choice.
                FarmController.RecalculateFarm(game, player.Farm);
                messageManager.DisplayUpgradeStalls(BuildingType, player.Id, Upgraded);
                Upgraded = new List<int>();
                // The player is offered more stalls while any are still upgradable and payable.
                if (Upgradable(game, player) > 0)
                    Ask(game, player, messageManager);
                else
                    Followup(game, player, messageManager);
                return;
            }

            List<int> ids = description.SelectedObjIDs;
            // The choice must be non-empty, no larger than Upgradable, free of repeats, and made
            // only of known fields holding a Stall.
            if (ids.Count == 0 || ids.Count > Upgradable(game, player) || ids.Distinct().Count() != ids.Count ||
                ids.Any(id => !player.Farm.FarmFields.ContainsKey(id) || player.Farm.FarmFields[id].Building != BuildingType.Stall))
                throw new Exception("Stalls " + string.Join(", ", ids) + " can't become " + BuildingType);
            // Stables are paid per stall afterwards: the ids are kept and the first resource is
            // asked for.
            if (BuildingType == BuildingType.Stallung)
            {
                FieldsToPay = new List<int>(ids);
                Ask(game, player, messageManager);
                return;
            }

            // A building on a stall was already paid by its BuildAction, which
            // ChooseSpecialBuildingAction queues before this placement. Upgradable caps the choice
            // at one stall, and that stall goes back to the game supply.
            player.Farm.FarmFields[ids[0]].Building = BuildingType;
            player.Farm.StallBuilt--;
            game.StallStallungLeft++;
            player.Farm.Buildings[BuildingType] = ids[0];
            FarmController.RecalculateFarm(game, player.Farm);
            messageManager.DisplayUpgradeStalls(BuildingType, player.Id, new List<int>(ids));
            Followup(game, player, messageManager);
        }

        /// <summary>How many stalls the player could turn into the building now.</summary>
        private int Upgradable(Game game, Player player)
        {
            // For a building on a stall, one stall is enough; for stables the count is also
            // limited by payment.
            int stalls = player.Farm.FarmFields.Values.Count(f => f.Building == BuildingType.Stall);
            if (BuildingType != BuildingType.Stallung)
                return Math.Min(stalls, 1);
            int price = Price(game);
            // Each stall is paid wholly in one resource, so wood and stone are divided separately.
            // For example, wood 5 and stone 3 at price 2 give 2 + 1 = 3, not 8 / 2 = 4.
            return Math.Min(stalls, player.Farm.RessourcePool.Ressources[RessourceType.Wood] / price + player.Farm.RessourcePool.Ressources[RessourceType.Stone] / price);
        }

        private static int Price(Game game)
        {
            // The stable price is read from the Stallung building's BuildAction. The cast throws
            // if that action is not a PayWoodStoneAction.
            return ((PayWoodStoneAction)game.AllBuildings[BuildingType.Stallung].BuildAction).Amount;
        }

        private void Ask(Game game, Player player, IABVMessageManager messageManager)
        {
            // While chosen stalls wait to be paid, the resource is asked for. Otherwise stalls are
            // asked for, with a price only for stables, since a building on a stall is already
            // paid.
            if (FieldsToPay.Count > 0)
            {
                WaitForAnswer(game, player, ReplyType.RessourceReply);
                messageManager.InteractionPayWoodStone(Price(game), player.Id, game.PlayerRoundDescriptions[player.Id].ActiveActionField);
                return;
            }
            Dictionary<RessourceType, int> price = new Dictionary<RessourceType, int>();
            if (BuildingType == BuildingType.Stallung)
                price = new Dictionary<RessourceType, int>() { { RessourceType.Wood, Price(game) }, { RessourceType.Stone, Price(game) } };
            WaitForAnswer(game, player, ReplyType.FieldReply);
            messageManager.InteractionUpgradeStall(BuildingType, price, player.Id, Upgradable(game, player));
        }
    }

    /// <summary>The building takes the Wohnhuette's place (answer: the Wohnhuette's field).</summary>
    public class UpgradeWohnhuetteAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.UpgradeWohnhuette; } }
        public BuildingType BuildingType { get; set; }

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            WaitForAnswer(game, player, ReplyType.FieldReply);
            messageManager.InteractionUpgradeWohnhuette(BuildingType, player.Id);
        }

        public override void Complete(Game game, Player player, IABVMessageManager messageManager)
        {
            List<int> ids = game.PlayerRoundDescriptions[player.Id].SelectedObjIDs;
            // The single answer must be the field holding the Wohnhuette.
            if (ids.Count != 1 || !player.Farm.FarmFields.ContainsKey(ids[0]) || player.Farm.FarmFields[ids[0]].Building != BuildingType.Wohnhuette)
                throw new Exception(BuildingType + " replaces the Wohnhuette, not " + string.Join(", ", ids));

            player.Farm.FarmFields[ids[0]].Building = BuildingType;
            // The Buildings map drops the Wohnhuette entry and records the new type at the same
            // field.
            player.Farm.Buildings.Remove(BuildingType.Wohnhuette);
            player.Farm.Buildings[BuildingType] = ids[0];
            FarmController.RecalculateFarm(game, player.Farm);
            messageManager.DisplayUpgradeWohnhuette(BuildingType, player.Id, ids[0]);
            // This runs after the recalculation so it sees the room the new building gives, and
            // sends back to the hand any animals that no longer fit.
            FarmController.ReturnExcessAnimals(game, player, messageManager);
            Followup(game, player, messageManager);
        }
    }

    /// <summary>
    /// Sondergebaeude: the player chooses one of the special buildings he can build (answer: the
    /// type). Then it is paid, placed, and its immediate effects run.
    /// </summary>
    public class ChooseSpecialBuildingAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.ChooseSpecialBuilding; } }

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            WaitForAnswer(game, player, ReplyType.BuildingTypeReply);
            // Only buildings still available in the game that the player CanBuild are offered.
            messageManager.InteractionChooseSpecialBuilding(game.AvailableBuildings.Where(b => BuildingController.CanBuild(game, player, b)).ToList(), player.Id);
        }

        public override void Complete(Game game, Player player, IABVMessageManager messageManager)
        {
            ActiveRoundDescription description = game.PlayerRoundDescriptions[player.Id];
            BuildingType type = description.SelectedBuilding;
            // The answer is checked again against the game's pool and the player's means before
            // anything changes.
            if (!game.AvailableBuildings.Contains(type) || !BuildingController.CanBuild(game, player, type))
                throw new Exception(type + " can't be built");

            // Removed from the game-wide pool, so it cannot be chosen again.
            game.AvailableBuildings.Remove(type);
            messageManager.DisplayChooseSpecialBuilding(type, player.Id);
            Building building = game.AllBuildings[type];
            IAction placement;
            // The placement depends on the building. One that replaces the Wohnhuette takes its
            // field, one on a stall replaces a stall, and any other goes on a free field.
            if (building.ReplacesWohnhuette)
                placement = new UpgradeWohnhuetteAction() { BuildingType = type };
            else if (building.OnStall)
                placement = new UpgradeStallAction() { BuildingType = type };
            else
                placement = new PlaceBuildingAction() { BuildingType = type };
            // The steps run in this order: the price (BuildAction), then the placement, then the
            // building's on-build effects.
            List<IAction> steps = new List<IAction>() { building.BuildAction, placement };
            steps.AddRange(building.OnBuildActions);
            // InsertRange at 0 keeps that order and puts the steps ahead of everything already
            // queued.
            description.EnqueuedActions.InsertRange(0, steps);
            Followup(game, player, messageManager);
        }
    }

    /// <summary>The player gets one more worker every round (ZimmerHaus).</summary>
    public class AddWorkerAction : ActionBase
    {
        public override ActionType ActionType { get { return ActionType.AddWorker; } }

        public override void Execute(Game game, Player player, IABVMessageManager messageManager)
        {
            // Only WorkerPerRound rises. ActionsLeft is untouched, so the current round keeps its
            // count.
            player.WorkerPerRound++;
            Followup(game, player, messageManager);
        }
    }
}

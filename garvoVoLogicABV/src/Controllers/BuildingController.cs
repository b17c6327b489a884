/*
 * Creates the per-game building catalogue and checks whether a player may build.
 * CreateAllBuildings fills a dictionary with the seven base buildings and then adds each named
 * special. CreateBuilding configures the base ones and passes other types to CreateSpecialBuilding
 * in the other half of this partial class. Each price is a pay action that carries its own
 * affordability precondition, so CanBuild evaluates BuildAction.Preconditions and then looks for a
 * place on the farm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Model.Actions;
using garvoVo.Logic.ABV.Model.Preconditions;

namespace garvoVo.Logic.ABV.Controllers
{
    public static partial class BuildingController
    {
        /// <summary>The seven buildings of every game; the selected specials follow them.</summary>
        private static readonly BuildingType[] BaseBuildings =
        {
            BuildingType.Wohnhuette, BuildingType.Stall, BuildingType.Stallung, BuildingType.Schutzhuette,
            BuildingType.Lagerstaette, BuildingType.Liegestallung, BuildingType.ZimmerHaus
        };

        /// <summary>
        /// Names must match BuildingType members exactly, since Enum.Parse is case-sensitive here
        /// and throws on an unknown name. A null list counts as empty, and a name already present,
        /// a base building or a repeat, keeps its first instance.
        /// </summary>
        public static Dictionary<BuildingType, Building> CreateAllBuildings(List<string> specialBuildings)
        {
            Dictionary<BuildingType, Building> buildings = new Dictionary<BuildingType, Building>();
            foreach (BuildingType type in BaseBuildings)
                buildings[type] = CreateBuilding(type);
            foreach (string name in specialBuildings ?? new List<string>())
            {
                BuildingType type = (BuildingType)Enum.Parse(typeof(BuildingType), name);
                if (!buildings.ContainsKey(type))
                    buildings[type] = CreateBuilding(type);
            }
            return buildings;
        }

        private static Building CreateBuilding(BuildingType type)
        {
            Building building;
            switch (type)
            {
                case BuildingType.Wohnhuette:
                    // Free and holding one animal; Cost() with no arguments leaves PayDictionary
                    // empty.
                    return Create(type, 0, 1, Cost());
                case BuildingType.Stall:
                    return Create(type, 1, 3, Cost(stone: 3, reed: 1));
                case BuildingType.Stallung:
                    // Priced at 5 of wood or of stone, not a fixed mix.
                    return Create(type, 4, 5, WoodOrStone(5));
                case BuildingType.Schutzhuette:
                    building = Create(type, 0, 1, Cost(wood: 2, stone: 1));
                    // FreeFieldPrecondition sits in BuildAction as well, so CanBuild checks it in
                    // its loop and again at its last step.
                    building.BuildAction.Preconditions.Add(new FreeFieldPrecondition());
                    building.OnBuildActions.Add(new EarnChosenAnimalAction() { AnimalTypes = AllAnimals });
                    return building;
                case BuildingType.Lagerstaette:
                    building = Create(type, 0, 0, Cost(wood: 2, reed: 1));
                    // 0.5 per resource, so scores can be fractional.
                    building.ScoreActions.Add(new ScorePerRessourceAction() { ScorePerRessource = 0.5f });
                    building.ReplacesWohnhuette = true;
                    return building;
                case BuildingType.Liegestallung:
                    building = Create(type, 2, 5, WoodOrStone(3));
                    building.BuildAction.Preconditions.Add(new HasStallPrecondition());
                    // OnStall makes CanBuild look for a stall instead of a free field, matching
                    // the HasStallPrecondition already on BuildAction.
                    building.OnStall = true;
                    building.OnBuildActions.Add(new EarnChosenAnimalAction() { AnimalTypes = { AnimalType.Cow, AnimalType.Horse } });
                    return building;
                case BuildingType.ZimmerHaus:
                    building = Create(type, 5, 2, Cost(wood: 3, stone: 2, reed: 1));
                    building.OnBuildActions.Add(new AddWorkerAction());
                    return building;
                default:
                    // Every type not listed above goes to CreateSpecialBuilding.
                    return CreateSpecialBuilding(type);
            }
        }

        /// <summary>
        /// The player can pay the building and it has its place: the Wohnhuette for a building that
        /// replaces it, a stall for one built on a stall, else a field without building.
        /// </summary>
        public static bool CanBuild(Game game, Player player, BuildingType type)
        {
            // The type must be in game.AllBuildings, or the dictionary indexer throws.
            Building building = game.AllBuildings[type];
            // The last argument tells the evaluator whether this player is player one.
            if (!building.BuildAction.Preconditions.All(p => PreconditionController.EvaluatePrecondition(p, game, player, player.Id == game.PlayerOneID)))
                return false;
            // The place checks are exclusive and run in this order: once the cost preconditions
            // hold, a replacing building such as Blockhuette returns true whenever the farm has a
            // Wohnhuette, and free fields are never looked at.
            if (building.ReplacesWohnhuette)
                return player.Farm.Buildings.ContainsKey(BuildingType.Wohnhuette);
            if (building.OnStall)
                return new HasStallPrecondition().Evaluate(game, player);
            return new FreeFieldPrecondition().Evaluate(game, player);
        }

        /// <summary>A building that holds the given number of animals of any kind.</summary>
        private static Building Create(BuildingType type, int score, int capacity, IAction buildAction)
        {
            Building building = new Building() { BuildingType = type, ScoreValue = score, BuildAction = buildAction };
            // With capacity 0 no entry is written, so buildings such as Lagerstaette hold no
            // animals and give their field no room.
            if (capacity > 0)
                building.AnimalCapacities[AnimalType.Any] = capacity;
            return building;
        }

        /// <summary>Paying the amount in wood or in stone, allowed only while the player holds it.</summary>
        private static PayWoodStoneAction WoodOrStone(int amount)
        {
            PayWoodStoneAction pay = new PayWoodStoneAction() { Amount = amount };
            pay.Preconditions.Add(new WoodOrStonePrecondition() { Amount = amount });
            return pay;
        }

        /// <summary>Paying the goods, allowed only while the player holds them.</summary>
        private static PayRessourceAction Cost(int wood = 0, int stone = 0, int reed = 0)
        {
            PayRessourceAction pay = new PayRessourceAction();
            // Only non-zero goods are entered, so Cost(stone: 1) holds just Stone: 1 and Cost()
            // holds nothing.
            if (wood > 0) pay.PayDictionary[RessourceType.Wood] = wood;
            if (stone > 0) pay.PayDictionary[RessourceType.Stone] = stone;
            if (reed > 0) pay.PayDictionary[RessourceType.Reed] = reed;
            // The precondition is handed the action's own PayDictionary, the goods set above.
            pay.Preconditions.Add(new HasRessourcesPrecondition() { Ressources = pay.PayDictionary });
            return pay;
        }
    }
}

using System;
using System.Collections.Generic;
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
            switch (type)
            {
                case BuildingType.Wohnhuette:
                    return Create(type, 0, 1, Cost());
                case BuildingType.Stall:
                    return Create(type, 1, 3, Cost(stone: 3, reed: 1));
                case BuildingType.Stallung:
                    return Create(type, 4, 5, Cost());
                case BuildingType.Schutzhuette:
                    return Create(type, 0, 1, Cost(wood: 2, stone: 1));
                case BuildingType.Lagerstaette:
                    return Create(type, 0, 0, Cost(wood: 2, reed: 1));
                case BuildingType.Liegestallung:
                    return Create(type, 2, 5, Cost());
                case BuildingType.ZimmerHaus:
                    return Create(type, 5, 2, Cost(wood: 3, stone: 2, reed: 1));
                default:
                    return CreateSpecialBuilding(type);
            }
        }

        /// <summary>A building that holds the given number of animals of any kind.</summary>
        private static Building Create(BuildingType type, int score, int capacity, IAction buildAction)
        {
            Building building = new Building() { BuildingType = type, ScoreValue = score, BuildAction = buildAction };
            if (capacity > 0)
                building.AnimalCapacities[AnimalType.Any] = capacity;
            return building;
        }

        /// <summary>Paying the goods, allowed only while the player holds them.</summary>
        private static PayRessourceAction Cost(int wood = 0, int stone = 0, int reed = 0)
        {
            PayRessourceAction pay = new PayRessourceAction();
            if (wood > 0) pay.PayDictionary[RessourceType.Wood] = wood;
            if (stone > 0) pay.PayDictionary[RessourceType.Stone] = stone;
            if (reed > 0) pay.PayDictionary[RessourceType.Reed] = reed;
            pay.Preconditions.Add(new HasRessourcesPrecondition() { Ressources = pay.PayDictionary });
            return pay;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.ABV.Model;

namespace garvoVo.Logic.ABV.Controllers
{
    public static class PlayerController
    {
        /// <summary>
        /// A player with the starting farm: two columns of three fields, the Wohnhuette on the
        /// bottom left one.
        /// </summary>
        public static Player CreatePlayer(string name, Guid id, Game game, int workersAmount)
        {
            Player player = new Player()
            {
                Id = id,
                Name = name,
                WorkerPerRound = workersAmount,
                ActionsLeft = workersAmount,
                Farm = FarmController.CreateStartFarm(game)
            };
            FarmField home = player.Farm.FarmFields.Values.First(f => f.X == 0 && f.Y == 0);
            home.Building = BuildingType.Wohnhuette;
            player.Farm.Buildings[BuildingType.Wohnhuette] = home.Id;
            FarmController.CalculateBuildingFieldCapacity(player.Farm, game, home.Id);
            return player;
        }

        /// <summary>The animals the player owns but has not placed on the farm.</summary>
        public static Dictionary<AnimalType, int> GetUnplacedAnimals(Player player)
        {
            Dictionary<AnimalType, int> result = new Dictionary<AnimalType, int>();
            foreach (var animal in player.Farm.RessourcePool.Animals)
            {
                int unplaced = animal.Value - player.Farm.PlacedAnimals[animal.Key];
                if (unplaced > 0)
                    result[animal.Key] = unplaced;
            }
            return result;
        }

        /// <summary>
        /// The unplaced animals that would find no room even if all were placed the way
        /// PlaceAllPossible places them.
        /// </summary>
        public static Dictionary<AnimalType, int> GetPotentialUnplaced(Game game, Player player)
        {
            Dictionary<AnimalType, int> result = new Dictionary<AnimalType, int>();
            List<int> anyRoom = player.Farm.FarmFields.Values.Select(f => f.UnusedFieldAnimalCapacity(AnimalType.Any)).Where(r => r > 0).OrderByDescending(r => r).ToList();
            foreach (var unplaced in GetUnplacedAnimals(player))
            {
                int left = unplaced.Value - player.Farm.FarmFields.Values.Sum(f => f.UnusedFieldAnimalCapacity(unplaced.Key));
                while (left > 0 && anyRoom.Count > 0)
                {
                    left -= anyRoom[0];
                    anyRoom.RemoveAt(0);
                }
                if (left > 0)
                    result[unplaced.Key] = left;
            }
            return result;
        }

        /// <summary>
        /// Places the unplaced animals where there is room: first on fields that already take the
        /// kind, then on fields that take any kind. What finds no room stays in hand.
        /// </summary>
        public static void PlaceAllPossible(Game game, Player player, IABVMessageManager messageManager)
        {
            foreach (var unplaced in GetUnplacedAnimals(player))
            {
                int left = unplaced.Value;
                while (left > 0)
                {
                    FarmField field = player.Farm.FarmFields.Values.Where(f => f.UnusedFieldAnimalCapacity(unplaced.Key) > 0)
                        .OrderByDescending(f => f.UnusedFieldAnimalCapacity(unplaced.Key)).FirstOrDefault();
                    AnimalType capacityType = unplaced.Key;
                    if (field == null)
                    {
                        capacityType = AnimalType.Any;
                        field = player.Farm.FarmFields.Values.Where(f => f.UnusedFieldAnimalCapacity(AnimalType.Any) > 0)
                            .OrderByDescending(f => f.UnusedFieldAnimalCapacity(AnimalType.Any)).FirstOrDefault();
                    }
                    if (field == null)
                        break;
                    int amount = Math.Min(left, field.UnusedFieldAnimalCapacity(capacityType));
                    GameLogicController.PlaceAnimal(game, player.Id, unplaced.Key, field.Id, amount, messageManager, true);
                    left -= amount;
                }
            }
        }

        public static bool CanPay(Player player, Dictionary<RessourceType, int> payDictionary, int times = 1)
        {
            return payDictionary.All(p => player.Farm.RessourcePool.Ressources[p.Key] >= p.Value * times);
        }

        /// <summary>How many times the player can pay the price; a price of nothing can't be paid.</summary>
        public static int TimesAffordable(Player player, Dictionary<RessourceType, int> payDictionary)
        {
            if (payDictionary.Count == 0)
                return 0;
            return payDictionary.Min(p => player.Farm.RessourcePool.Ressources[p.Key] / p.Value);
        }

        public static void Pay(Player player, Dictionary<RessourceType, int> payDictionary, int times = 1)
        {
            if (!CanPay(player, payDictionary, times))
                throw new Exception("Player can't pay " + string.Join(", ", payDictionary.Select(p => p.Value * times + " " + p.Key)));
            foreach (var pay in payDictionary)
                player.Farm.RessourcePool.Ressources[pay.Key] -= pay.Value * times;
        }
    }
}

/*
 * Lays out and maintains a player's farm grid. Fields are created three per column with X and Y
 * coordinates; each side gets a border, and a side shared with a neighbour gets one border linked
 * from both fields. RecalculateFarm rebuilds the pastures and every field's animal room;
 * AddFarmFields calls it itself, CreateStartFarm does not. Field and border ids come from
 * game.NextObjectIndex and pasture ids from game.NextPastureIndex. The capacity helpers tie a
 * field's room to the kind of animal already on it, and ReturnExcessAnimals removes whatever no
 * longer fits.
 */
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.ABV.Model;

namespace garvoVo.Logic.ABV.Controllers
{
    /// <summary>
    /// The farm's fields, borders, pastures and animal capacities. Fields stand in columns of
    /// three; every side of a field has a border, and two neighbouring fields share one.
    /// </summary>
    public static class FarmController
    {
        public static Farm CreateStartFarm(Game game)
        {
            Farm farm = new Farm();
            // Column 1 is connected after column 0 exists, so its three left sides reuse column
            // 0's right borders: the start farm has 6 fields, 9 left or right borders and 8 top or
            // bottom ones.
            AddColumn(game, farm, 0, true);
            AddColumn(game, farm, 1, true);
            return farm;
        }

        /// <summary>Adds a column of three fields on the given side and returns its top field.</summary>
        public static FarmField AddFarmFields(Game game, Farm farm, BorderDirection direction)
        {
            // The new column goes one left of the smallest X or one right of the largest, so the
            // farm needs at least one field; with columns 0 and 1 this gives x = -1 on the left
            // and 2 on the right.
            int x = direction == BorderDirection.Left ? farm.FarmFields.Values.Min(f => f.X) - 1 : farm.FarmFields.Values.Max(f => f.X) + 1;
            FarmField top = AddColumn(game, farm, x, false);
            // The new fields change which areas are closed off, so pastures and capacities are
            // rebuilt at once.
            RecalculateFarm(game, farm);
            return top;
        }

        private static FarmField AddColumn(Game game, Farm farm, int x, bool startField)
        {
            List<FarmField> column = new List<FarmField>();
            // All three fields enter the farm before any is connected, so FieldAt finds the column
            // mates in the loop below.
            for (int y = 0; y < 3; y++)
            {
                FarmField field = new FarmField() { Id = game.NextObjectIndex++, X = x, Y = y, StartField = startField };
                farm.FarmFields[field.Id] = field;
                column.Add(field);
            }
            foreach (FarmField field in column)
            {
                // Bottom leads to Y - 1 and Top to Y + 1, so Y 2 is the top row.
                Connect(game, farm, field, BorderDirection.Left, FieldAt(farm, x - 1, field.Y), BorderDirection.Right);
                Connect(game, farm, field, BorderDirection.Right, FieldAt(farm, x + 1, field.Y), BorderDirection.Left);
                Connect(game, farm, field, BorderDirection.Bottom, FieldAt(farm, x, field.Y - 1), BorderDirection.Top);
                Connect(game, farm, field, BorderDirection.Top, FieldAt(farm, x, field.Y + 1), BorderDirection.Bottom);
            }
            return column[2];
        }

        private static FarmField FieldAt(Farm farm, int x, int y)
        {
            // Linear search by coordinates; null where no field stands.
            return farm.FarmFields.Values.FirstOrDefault(f => f.X == x && f.Y == y);
        }

        private static void Connect(Game game, Farm farm, FarmField field, BorderDirection side, FarmField other, BorderDirection otherSide)
        {
            // A side already set was linked when its neighbour was connected earlier in this pass.
            if (field.FarmFieldBorders.ContainsKey(side))
                return;
            // The neighbour already owns the border on this side, so it is shared: this field
            // becomes its FieldB and both fields point to one id.
            if (other != null && other.FarmFieldBorders.ContainsKey(otherSide))
            {
                FarmFieldBorder shared = farm.FarmFieldBorders[other.FarmFieldBorders[otherSide]];
                shared.FieldB = field.Id;
                field.FarmFieldBorders[side] = shared.Id;
                return;
            }
            // No neighbour border yet: the new border has only FieldA and stays an edge border
            // until a later column's field takes it as FieldB.
            FarmFieldBorder border = new FarmFieldBorder() { Id = game.NextObjectIndex++, FieldA = field.Id };
            farm.FarmFieldBorders[border.Id] = border;
            field.FarmFieldBorders[side] = border.Id;
        }

        /// <summary>
        /// Finds the pastures anew (fields without a building that borders close off from the
        /// farm's edge) and sets every field's capacity.
        /// </summary>
        public static void RecalculateFarm(Game game, Farm farm)
        {
            // Old pastures and pasture ids are discarded; everything is rebuilt from borders and
            // buildings.
            farm.Pastures.Clear();
            foreach (FarmField field in farm.FarmFields.Values)
                field.PastureId = -1;

            // A breadth-first fill over unoccupied borders; visited is shared by all starts, so
            // each field lies in exactly one area.
            HashSet<int> visited = new HashSet<int>();
            foreach (FarmField start in farm.FarmFields.Values)
            {
                if (!visited.Add(start.Id))
                    continue;
                List<FarmField> area = new List<FarmField>() { start };
                bool enclosed = true;
                // The area grows while it is read, so the index loop also covers fields added on
                // the way. The fill continues after the edge is reached, so the whole area is
                // marked visited and never started again.
                for (int i = 0; i < area.Count; i++)
                {
                    foreach (int borderId in area[i].FarmFieldBorders.Values)
                    {
                        FarmFieldBorder border = farm.FarmFieldBorders[borderId];
                        if (border.Occupied)
                            continue;
                        FarmField other = border.GetOtherFarmField(area[i], farm.FarmFields);
                        // An open border with no field beyond it reaches the farm's edge, so this
                        // area forms no pasture.
                        if (other == null)
                            enclosed = false;
                        else if (visited.Add(other.Id))
                            area.Add(other);
                    }
                }
                // Buildings do not stop the fill, but only fields without a building join the
                // pasture; an area made only of buildings gives none.
                List<FarmField> open = area.Where(f => f.Building == BuildingType.None).ToList();
                if (!enclosed || open.Count == 0)
                    continue;

                // Room per field is 2 without troughs, else 4 per trough in the whole pasture: 3
                // fields with 2 troughs hold 8 each, 24 in all. The pasture's kind is the first
                // kind found on its fields, or Any when it is empty.
                int troughs = open.Count(f => f.FutterTrog);
                Pasture pasture = new Pasture()
                {
                    Id = game.NextPastureIndex++,
                    FarmFields = open.Select(f => f.Id).ToList(),
                    AnimalPerField = troughs == 0 ? 2 : 4 * troughs,
                    Animal = open.SelectMany(f => f.CurrentAnimalsPresent.Keys).DefaultIfEmpty(AnimalType.Any).First()
                };
                farm.Pastures[pasture.Id] = pasture;
                foreach (FarmField field in open)
                    field.PastureId = pasture.Id;
            }

            foreach (FarmField field in farm.FarmFields.Values)
            {
                if (field.PastureId != -1)
                {
                    Pasture pasture = farm.Pastures[field.PastureId];
                    // Clearing drops room of every other kind before the pasture's is set.
                    field.AnimalCapacities.Clear();
                    field.AnimalCapacities[pasture.Animal] = pasture.AnimalPerField;
                }
                else if (field.Building != BuildingType.None)
                    CalculateBuildingFieldCapacity(farm, game, field.Id);
                else
                    CalculateOpenFieldCapacity(farm, field.Id);
            }
        }

        /// <summary>
        /// A field outside pastures without a building holds one animal with a trough, else none;
        /// without a trough but beside the Gestuet it holds two horses.
        /// </summary>
        public static void CalculateOpenFieldCapacity(Farm farm, int fieldId)
        {
            FarmField field = farm.FarmFields[fieldId];
            field.AnimalCapacities.Clear();
            // A trough gives one animal of any kind and takes precedence over the Gestuet bonus.
            if (field.FutterTrog)
                field.AnimalCapacities[AnimalType.Any] = 1;
            else if (field.Neighbours(farm).Any(f => f.Building == BuildingType.Gestuet))
                field.AnimalCapacities[AnimalType.Horse] = 2;
            KeepPresentAnimal(field);
        }

        /// <summary>A building holds what the building holds, twice that with a trough.</summary>
        public static void CalculateBuildingFieldCapacity(Farm farm, Game game, int fieldId)
        {
            FarmField field = farm.FarmFields[fieldId];
            field.AnimalCapacities.Clear();
            // Copies the building's room, doubled with a trough: a Stall's {Any: 3} becomes {Any:
            // 6}, then passes to the present kind.
            foreach (var capacity in game.AllBuildings[field.Building].AnimalCapacities)
                field.AnimalCapacities[capacity.Key] = field.FutterTrog ? capacity.Value * 2 : capacity.Value;
            KeepPresentAnimal(field);
        }

        /// <summary>Animals beyond the room of their field go back to the player's hand.</summary>
        public static void ReturnExcessAnimals(Game game, Player player, IABVMessageManager messageManager)
        {
            foreach (FarmField field in player.Farm.FarmFields.Values)
            {
                // ToList takes a copy, so the loop keeps working while RemoveAnimal is called.
                foreach (var present in field.CurrentAnimalsPresent.ToList())
                {
                    // Room is read under the animal's own kind only and counts as 0 when absent: 5
                    // pigs on {Pig: 4} lose 1, and pigs on {Sheep: 2} lose all 5.
                    int excess = present.Value - (field.AnimalCapacities.TryGetValue(present.Key, out int capacity) ? capacity : 0);
                    if (excess > 0)
                        GameLogicController.RemoveAnimal(game, player.Id, present.Key, field.Id, excess, messageManager);
                }
            }
        }

        /// <summary>A field that holds animals keeps its room for their kind only.</summary>
        private static void KeepPresentAnimal(FarmField field)
        {
            // Only the first present kind counts: pigs on a field with {Any: 3} leave it with
            // {Pig: 3}, while room already under a named kind stays as it is.
            AnimalType present = field.CurrentAnimalsPresent.Keys.FirstOrDefault();
            if (present != AnimalType.None && field.AnimalCapacities.ContainsKey(AnimalType.Any))
            {
                field.AnimalCapacities[present] = field.AnimalCapacities[AnimalType.Any];
                field.AnimalCapacities.Remove(AnimalType.Any);
            }
        }
    }
}

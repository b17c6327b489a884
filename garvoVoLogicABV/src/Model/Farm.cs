using System.Collections.Generic;
using System.Linq;

namespace garvoVo.Logic.ABV.Model
{
    public class Farm
    {
        public RessourcePool RessourcePool { get; set; } = new RessourcePool();
        public Dictionary<AnimalType, int> PlacedAnimals { get; set; } = new RessourcePool().Animals;
        /// <summary>The buildings on the farm with the field each stands on; stalls and stables are counted apart.</summary>
        public Dictionary<BuildingType, int> Buildings { get; set; } = new Dictionary<BuildingType, int>();
        public Dictionary<int, FarmField> FarmFields { get; set; } = new Dictionary<int, FarmField>();
        public Dictionary<int, FarmFieldBorder> FarmFieldBorders { get; set; } = new Dictionary<int, FarmFieldBorder>();
        public Dictionary<int, Pasture> Pastures { get; set; } = new Dictionary<int, Pasture>();
        public int StallBuilt { get; set; }
        public int StallungenBuilt { get; set; }

        public int LastTopRightFieldId
        {
            get { return FarmFields.Values.Where(f => f.Y == 2).OrderBy(f => f.X).Last().Id; }
        }

        public FarmField LastTopLeftField()
        {
            return FarmFields.Values.Where(f => f.Y == 2).OrderBy(f => f.X).First();
        }
    }

    /// <summary>
    /// A field of the farm. X counts columns (negative ones come from expansions to the left), Y
    /// counts rows from the bottom.
    /// </summary>
    public class FarmField
    {
        public int Id { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public bool StartField { get; set; }
        public Dictionary<BorderDirection, int> FarmFieldBorders { get; set; } = new Dictionary<BorderDirection, int>();
        public BuildingType Building { get; set; }
        public int PastureId { get; set; } = -1;
        public bool FutterTrog { get; set; }
        public Dictionary<AnimalType, int> CurrentAnimalsPresent { get; set; } = new Dictionary<AnimalType, int>();
        public Dictionary<AnimalType, int> AnimalCapacities { get; set; } = new Dictionary<AnimalType, int>();

        public int UnusedFieldAnimalCapacity(AnimalType animalType)
        {
            if (!AnimalCapacities.ContainsKey(animalType))
                return 0;
            CurrentAnimalsPresent.TryGetValue(animalType, out int present);
            return AnimalCapacities[animalType] - present;
        }

        public FarmField LeftNeighbour(Farm farm)
        {
            return farm.FarmFieldBorders[FarmFieldBorders[BorderDirection.Left]].GetOtherFarmField(this, farm.FarmFields);
        }

        public FarmField TopNeighbour(Farm farm)
        {
            return farm.FarmFieldBorders[FarmFieldBorders[BorderDirection.Top]].GetOtherFarmField(this, farm.FarmFields);
        }

        /// <summary>The fields beside this one, up to four.</summary>
        public IEnumerable<FarmField> Neighbours(Farm farm)
        {
            return FarmFieldBorders.Values.Select(b => farm.FarmFieldBorders[b].GetOtherFarmField(this, farm.FarmFields)).Where(f => f != null);
        }
    }

    /// <summary>
    /// A border between two fields, or on the edge of the farm with only one field beside it
    /// (the other id is -1).
    /// </summary>
    public class FarmFieldBorder
    {
        public int Id { get; set; }
        public int FieldA { get; set; } = -1;
        public int FieldB { get; set; } = -1;
        public bool Occupied { get; set; }

        public FarmField GetOtherFarmField(FarmField field, Dictionary<int, FarmField> farmFields)
        {
            int other = field.Id == FieldA ? FieldB : FieldA;
            return other == -1 ? null : farmFields[other];
        }
    }

    public class Pasture
    {
        public int Id { get; set; }
        public List<int> FarmFields { get; set; } = new List<int>();
        public AnimalType Animal { get; set; } = AnimalType.Any;
        public int AnimalPerField { get; set; }
    }
}

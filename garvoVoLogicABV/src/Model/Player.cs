/*
 * Models one player's share of the game: identity, workers, score, farm, breeding statistics and
 * score breakdown, with each reference member starting as an empty object rather than null.
 * Statistics keeps running totals of bred animals, and ABVScoreDetail holds the score parts that
 * its Clear wipes.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.ABV.Model.Actions;

namespace garvoVo.Logic.ABV.Model
{
    public class Player
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public int ActionsLeft { get; set; }
        public int WorkerPerRound { get; set; }
        /// <summary>
        /// AnimalBornPrecondition compares the count of a kind after breeding with this threshold.
        /// </summary>
        public int MinAnimalToReproduce { get; set; } = 2;
        public float Score { get; set; }
        public Farm Farm { get; set; } = new Farm();
        public ABVScoreDetail ABVScoreDetail { get; set; } = new ABVScoreDetail();
        public Statistics Stats { get; set; } = new Statistics();
        public List<OptionalAction> AdditionalActions { get; set; } = new List<OptionalAction>();
    }

    public class Statistics
    {
        public Dictionary<AnimalType, int> BredAnimals { get; set; } = new Dictionary<AnimalType, int>();

        /// <summary>
        /// Adds each birth count to the running total, with a missing kind counting from 0. For
        /// example, Sheep 3 plus births of Sheep 2 and Pig 1 gives Sheep 5 and Pig 1.
        /// </summary>
        public void BreedAnimals(Dictionary<AnimalType, int> births)
        {
            foreach (var birth in births)
                BredAnimals[birth.Key] = (BredAnimals.TryGetValue(birth.Key, out int n) ? n : 0) + birth.Value;
        }
    }

    public class ABVScoreDetail
    {
        public Dictionary<AnimalType, float> AnimalCountScores { get; set; } = new Dictionary<AnimalType, float>();
        public Dictionary<AnimalType, float> AnimalBonusScores { get; set; } = new Dictionary<AnimalType, float>();
        public float FarmFieldsFullScore { get; set; }
        public float BuildingScore { get; set; }

        public void Clear()
        {
            AnimalCountScores.Clear();
            AnimalBonusScores.Clear();
            FarmFieldsFullScore = 0;
            BuildingScore = 0;
        }
    }
}

/*
 * Turns each selectable special building type into a configured Building. A case first calls one
 * of the two Create overloads to set score, animal room and a pay action from Cost. It then adds
 * the building's rule as objects on its lists: preconditions on BuildAction, and actions run when
 * built, on each turn, around reproduction or at scoring. BuildingController.CreateBuilding sends
 * every type outside its own switch here, so a type that is in neither switch ends in the
 * exception at the end.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Model.Actions;
using garvoVo.Logic.ABV.Model.Preconditions;

namespace garvoVo.Logic.ABV.Controllers
{
    public static partial class BuildingController
    {
        /// <summary>
        /// The four kinds offered wherever a building lets the player pick any animal; Any and None
        /// are not among them.
        /// </summary>
        private static readonly List<AnimalType> AllAnimals = new List<AnimalType>() { AnimalType.Sheep, AnimalType.Pig, AnimalType.Cow, AnimalType.Horse };

        /// <summary>
        /// The selectable special buildings: cost, score and room for animals of each. A free
        /// trough or border is Repeatable so that Done may leave it unused.
        /// </summary>
        private static Building CreateSpecialBuilding(BuildingType type)
        {
            Building building;
            switch (type)
            {
                case BuildingType.Wohnstallhaus:
                    // Score 3 and room for 4 animals of any kind; ReplacesWohnhuette makes
                    // CanBuild require the player to own a Wohnhuette instead of a free field.
                    building = Create(type, 3, 4, Cost(wood: 3, stone: 3, reed: 1));
                    building.ReplacesWohnhuette = true;
                    return building;
                case BuildingType.Blockhuette:
                    building = Create(type, 0, 4, Cost(wood: 2, reed: 1));
                    building.ReplacesWohnhuette = true;
                    // A scoring rule with MinAmount 4 and Score 4 on wood, added beside a base
                    // score of 0.
                    building.ScoreActions.Add(new ScoreByMinRessourceAction() { Ressource = RessourceType.Wood, MinAmount = 4, Score = 4 });
                    return building;
                case BuildingType.Hofladen:
                    // The overload with an animal kind gives room for one sheep only, stored under
                    // Sheep rather than Any.
                    building = Create(type, 0, AnimalType.Sheep, 1, Cost(wood: 1));
                    building.BuildAction.Preconditions.Add(new RowEmptySpacePrecondition() { Row = 0 });
                    // On building, a chosen resource and then a chosen animal of the four kinds
                    // are queued, in that list order.
                    building.OnBuildActions.Add(new EarnChosenRessourceAction());
                    building.OnBuildActions.Add(new EarnChosenAnimalAction() { AnimalTypes = AllAnimals });
                    return building;
                case BuildingType.Zuchtstation:
                    building = Create(type, 0, 2, Cost(wood: 2, stone: 3));
                    AdditionalReproductionAction extraBreeding = new AdditionalReproductionAction();
                    // The extra breeding after reproduction is gated by LastRoundPrecondition.
                    extraBreeding.Preconditions.Add(new LastRoundPrecondition());
                    building.AfterReproductionActions.Add(extraBreeding);
                    return building;
                case BuildingType.Bauschreinerei:
                    building = Create(type, 1, 0, Cost(wood: 1, stone: 1));
                    // The move is not done on building: AddActionTimeActionToPlayerAction hands
                    // the player this optional move as an action of its own.
                    OptionalAction move = new OptionalAction() { LocaCode = "MoveStallOrThrough", Actions = { new MoveStallOrTroughAction() } };
                    building.OnBuildActions.Add(new AddActionTimeActionToPlayerAction() { Action = move });
                    return building;
                case BuildingType.KleinerAnbau:
                    building = Create(type, 0, 1, Cost(stone: 1));
                    // Scores 2 for each neighbouring field that also holds a KleinerAnbau, passed
                    // in as type.
                    building.ScoreActions.Add(new ScorePerNeighbourFieldWithBuildingAction() { BuildingType = type, ScorePerBuilding = 2 });
                    return building;
                case BuildingType.Kuhstall:
                    building = Create(type, 0, AnimalType.Cow, 3, Cost(wood: 4, reed: 1));
                    // The collection initializer adds Cow to the list the action already holds, so
                    // on building the player gets one cow; scoring is set to 4 points for at least
                    // 11 cows.
                    building.OnBuildActions.Add(new EarnChosenAnimalAction() { AnimalTypes = { AnimalType.Cow } });
                    building.ScoreActions.Add(new ScoreByMinAnimalsAction() { AnimalType = AnimalType.Cow, MinAmount = 11, Score = 4 });
                    return building;
                case BuildingType.Landsitz:
                    building = Create(type, 7, 2, Cost(wood: 1, stone: 3));
                    // The high base score of 7 is set against a rule taking 2 for each building in
                    // row 0.
                    building.ScoreActions.Add(new LostScorePerBuildingInRowAction() { Row = 0, MalusPerBuilding = 2 });
                    return building;
                case BuildingType.Besamungsstation:
                    building = Create(type, 0, 0, Cost(stone: 2));
                    // No score, room or other rule; its whole effect is
                    // SetMinAnimalToReproduceAction with Value 1 on building.
                    building.OnBuildActions.Add(new SetMinAnimalToReproduceAction() { Value = 1 });
                    return building;
                case BuildingType.Gestuet:
                    building = Create(type, 3, AnimalType.Horse, 2, Cost(wood: 1, stone: 3, reed: 1));
                    // Two horses fit in the building itself;
                    // FarmController.CalculateOpenFieldCapacity separately gives two horses of
                    // room to open fields without a trough beside a Gestuet.
                    building.OnBuildActions.Add(new AddAnimalCapacitiesToFreeNeighboursAction() { BuildingType = type });
                    return building;
                case BuildingType.Kehlhof:
                    building = Create(type, 3, 2, Cost(wood: 2, reed: 2));
                    PayChosenAnimalAction trade = new PayChosenAnimalAction() { Kinds = 2 };
                    // The precondition takes Kinds from the pay action, so both work with the same
                    // count of 2 kinds.
                    trade.Preconditions.Add(new HasAnimalsPrecondition() { Kinds = trade.Kinds });
                    // Before the first reproduction the player may accept one optional step that
                    // pays animals of two kinds and then earns one animal of any of the four
                    // kinds.
                    building.BeforeReproduction1Actions.Add(new OptionalAction()
                    {
                        LocaCode = "OptionalKehlhof",
                        Actions = { trade, new EarnChosenAnimalAction() { AnimalTypes = AllAnimals } }
                    });
                    return building;
                case BuildingType.Tischlerei:
                    building = Create(type, 0, 0, Cost(stone: 1, reed: 1));
                    PayRessourceAction troughCost = new PayRessourceAction() { PayDictionary = { { RessourceType.Wood, 2 } } };
                    // The resource check is handed the pay action's own PayDictionary, and a free
                    // trough field is also required.
                    troughCost.Preconditions.Add(new HasRessourcesPrecondition() { Ressources = troughCost.PayDictionary });
                    troughCost.Preconditions.Add(new FreeFutterTrogFieldPrecondition());
                    // Before the second reproduction the player may pay 2 wood and place one
                    // trough, FreeAmount 1.
                    building.BeforeReproduction2Actions.Add(new OptionalAction() { LocaCode = "OptionalTischlerei", Actions = { troughCost, new PlaceFutterTrogAction() { FreeAmount = 1 } } });
                    return building;
                case BuildingType.Hofbrunnen:
                    building = Create(type, 0, 0, Cost(wood: 1, stone: 2));
                    PlaceFutterTrogAction freeTrough = new PlaceFutterTrogAction() { FreeAmount = 1, Repeatable = true };
                    // Offered on each turn from round 6 through round 8 while a trough field is
                    // free.
                    freeTrough.Preconditions.Add(new RoundRangePrecondition() { FirstRound = 6, LastRound = 8 });
                    freeTrough.Preconditions.Add(new FreeFutterTrogFieldPrecondition());
                    building.OnTurnActions.Add(freeTrough);
                    return building;
                case BuildingType.Reiterhof:
                    building = Create(type, 2, AnimalType.Horse, 2, Cost(wood: 2, stone: 3));
                    PlaceBorderAction freeBorder = new PlaceBorderAction() { FreeAmount = 1, Repeatable = true };
                    // Only after a horse is born and while border space is free; wrapped in an
                    // OptionalAction so the player may decline.
                    freeBorder.Preconditions.Add(new AnimalBornPrecondition() { AnimalType = AnimalType.Horse });
                    freeBorder.Preconditions.Add(new FreeBorderSpacePrecondition());
                    building.AfterReproductionActions.Add(new OptionalAction() { LocaCode = "OptionalReiterhof", Actions = { freeBorder } });
                    return building;
                default:
                    // Reached for any type that neither this switch nor CreateBuilding's handles.
                    throw new Exception("Unknown building " + type);
            }
        }

        /// <summary>A building that holds the given number of animals of one kind.</summary>
        private static Building Create(BuildingType type, int score, AnimalType animal, int capacity, IAction buildAction)
        {
            // Capacity 0 keeps the base Create from writing an Any entry, so only the given kind
            // has room; Kuhstall, for example, ends with {Cow: 3}.
            Building building = Create(type, score, 0, buildAction);
            building.AnimalCapacities[animal] = capacity;
            return building;
        }
    }
}

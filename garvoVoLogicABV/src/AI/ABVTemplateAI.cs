/*
 * Turns one template string into an ordered list of goals and uses that list to make every
 * decision for a computer player in this farming game. DoPlaceWorker is the central step. It
 * recounts free animal space, meets urgent animal needs on the last worker, acts on the first
 * goal, and otherwise scores every free, enabled action field and takes the best one. The Do*
 * callbacks that finish an action read the same per-player goal list kept on Game and remove goals
 * as they are met. Animal placement runs through PlaceAllPossible and OptimizeAnimals. These send
 * at most one request per call and expect to be called again, so several fields carry state
 * between calls.
 */
using garvoVo.Logic.ABV.AI.AIGoals;
using garvoVo.Logic.ABV.Controllers;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Model.Actions;
using garvoVo.Logic.ABV.Model.Preconditions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace garvoVo.Logic.ABV.AI
{
    /// <summary>
    /// All fields are instance state reused across callbacks. The free-space counts and resource
    /// shortfalls set during DoPlaceWorker are what the scoring helpers, DoPlaceFutterTrog and
    /// DoChooseSpecialBuilding read afterwards, so their values depend on DoPlaceWorker having run
    /// first.
    /// </summary>
    public class ABVTemplateAI : IabvAI
    {
        /// <summary>
        /// Set true when DoBreedingPhase starts and cleared once that phase or an action's
        /// placement pass sends its end request; ReactToAnimalPlacement reports it and
        /// CreateGoalsFromTemplate resets it.
        /// </summary>
        private bool placinganimals;

        // Conditions
        private bool needcowplace;
        /// <summary>
        /// Set in DoPlaceWorker only on the player's last action, when the type has more than one
        /// animal placed and no free space of its own; DoPlaceFutterTrog reads these flags when no
        /// Throughs goal exists.
        /// </summary>
        private bool needhorseplace;
        private bool needsheepplace;
        private bool needpigplace;
        /// <summary>
        /// Number of animal types short of their own space, minus freeAnySpace and clamped at zero.
        /// It stays above zero only when DoPlaceWorker returned from one of its space-gaining
        /// requests, which makes DoChooseSpecialBuilding pick Liegestallung.
        /// </summary>
        private int needfreespace;
        /// <summary>
        /// True when the current template has at least one Expansion step; it allows DoPlaceWorker
        /// to grab Erweitern early when farm field rows run short.
        /// </summary>
        private bool goforexpansions;

        /// <summary>
        /// Marks that a placement pass began this turn, so a later call that finds no unplaced
        /// animals still sends the end-turn or end-action request; DoPlaceWorker clears it.
        /// </summary>
        private bool optimizedanimalsthisround;

        /// <summary>
        /// Shortfalls of reed, wood and stone for the next resource-using goal after subtracting
        /// what the player holds, never below zero; set in DoPlaceWorker and read by the scoring
        /// helpers.
        /// </summary>
        private int requiredreed = 0;
        private int requiredwood = 0;
        private int requiredstone = 0;
        /// <summary>
        /// Unused animal capacity summed over all farm fields per type; Any space can hold every
        /// type, so the gain helpers add it to each type's own space.
        /// </summary>
        private int freeSheepSpace = 0;
        private int freeCowSpace = 0;
        private int freeHorseSpace = 0;
        private int freePigSpace = 0;
        private int freeAnySpace = 0;

        /// <summary>
        /// Largest total unused capacity on a field without a trough, and the id of the field
        /// chosen for the next trough, or -1 when none qualifies.
        /// </summary>
        private int maxSpaceWithoutTrog = 0;
        private int bestFutterTrogId = -1;

        //Paremeters
        private float gettingStartplayerValue = 1.0f;
        /// <summary>
        /// Zero, so the flat per-unit resource score adds nothing and resource fields score only
        /// through the Lagerstaette and shortfall terms in RessourceValueGain.
        /// </summary>
        private float ressourceGainMultiplicatorValue = 0.0f;
        /// <summary>
        /// Multiplies every point-like gain: building score values, animals gained and the herd
        /// size bonuses.
        /// </summary>
        private float pointsGainedMuliplicatorValue = 1.0f;
        /// <summary>
        /// Added per unit gained of a resource that the next goal still lacks; for example 2 stone
        /// while stone is short adds 1.0.
        /// </summary>
        private float missingRessourcesMultiplicatorValue = 0.5f;
        /// <summary>
        /// Bonus added by CalculateStallBau and CalculateStallungen when at least two Any spaces
        /// are free and each type has at most two animals or a free space of its own.
        /// </summary>
        private float fewAnimalSpacesGainedValue = 2.0f;
        private float animalSpotsGainedValue = 0.25f;
        /// <summary>
        /// Added when a gain takes a type from one animal to more, or from none to at least two,
        /// which the gain helpers treat as a breeding pair.
        /// </summary>
        private float breedingAbilityBonus = 4.0f;
        /// <summary>
        /// Flat score returned for a usable Sondergebaeude field.
        /// </summary>
        private float sondergebäudeValue = 2.0f;

        //AnimalBoard
        List<AnimalType> justremoved = new List<AnimalType>();

        /// <summary>
        /// Set by PlaceAllPossible just before it calls OptimizeAnimals. While set, OptimizeAnimals
        /// skips its single-animal removal branch, so the two methods do not keep undoing each
        /// other's moves; DoPlaceWorker clears it each turn.
        /// </summary>
        private bool optimizeloopfailsafe = false;

        /// <summary>
        /// Separates the steps of a template string.
        /// </summary>
        protected const string ActionDelimiter = ";";

        /// <summary>
        /// Each template is a list of "Keyword_args" steps. Expansion takes l or r. Structure takes
        /// x,y,BuildingType name. Border takes x,y,side entries joined by '/', with side t, b, l or
        /// r. Trog takes x,y entries joined by '/'. Coordinates count steps from the starting farm
        /// field: negative x goes left, positive x goes right, and positive y goes up.
        /// </summary>
        protected string[] templates = new string[]
        {
            "Expansion_l;Structure_-1,2,None;Expansion_l;Structure_-2,1,None;Border_0,1,l/-1,0,b/-1,0,l;Border_-2,2,t/-2,2,l;Border_-2,0,l/-2,0,b;Border_0,1,r/0,2,r/0,2,t",
            "Expansion_l;Border_0,1,l/-1,0,b/-1,0,l/-1,1,l/-1,2,b/-1,2,r/-1,2,t;Expansion_l;Structure_-2,2,Stall;Trog_-1,0/-1,2/-2,2/-2,0;Border_-2,0,b/-2,0,l/-2,1,l"
        };

        /// <summary>
        /// Keeps the built-in templates.
        /// </summary>
        public ABVTemplateAI()
        {
        }

        /// <summary>
        /// An empty array keeps the built-in templates; a null array throws when its Length is
        /// read.
        /// </summary>
        public ABVTemplateAI(string[] templates)
        {
            if (templates.Length > 0)
                this.templates = templates;
        }

        /// <summary>
        /// Clears the given list in place and fills it with one goal per recognised step, in
        /// template order. Because the list is the one stored on Game for this player, every later
        /// callback sees the new goals. Keywords other than the four handled are skipped without
        /// error.
        /// </summary>
        private void CreateGoalsFromTemplate(string template, List<IABVAIGoal> Goals)
        {
            Goals.Clear();

            // Both flags belong to the template, so they are reset before a new template is read;
            // goforexpansions becomes true again only if an Expansion step follows.
            placinganimals = false;
            goforexpansions = false;

            string[] steps = template.Split(ActionDelimiter);
            foreach (string step in steps)
            {
                // element[0] is the keyword and element[1] its argument list. For example,
                // "Structure_-1,2,None" splits into "Structure" and "-1,2,None".
                string[] element = step.Split('_');
                switch (element[0])
                {
                    case "Expansion":
                        AIRowGoal rowGoal = new AIRowGoal();
                        // Only "l" or "r" are accepted; any other direction stops parsing with an
                        // exception, leaving the goals added so far in the list.
                        if (element[1] == "l")
                            rowGoal.Direction = BorderDirection.Left;
                        else if (element[1] == "r")
                            rowGoal.Direction = BorderDirection.Right;
                        else
                            throw new Exception("Direction for Row goal not recognized");

                        Goals.Add(rowGoal);
                        goforexpansions = true;
                        break;
                    case "Structure":
                        // Continuing the example, pos becomes ["-1","2","None"], giving an
                        // AIBuildingGoal at X -1, Y 2 with BuildingType None; Enum.Parse throws
                        // for a name that BuildingType does not define.
                        string[] pos = element[1].Split(',');
                        AIBuildingGoal structureGoal = new AIBuildingGoal();
                        structureGoal.XPosition = Int32.Parse(pos[0]);
                        structureGoal.YPosition = Int32.Parse(pos[1]);
                        structureGoal.BuildingType = (BuildingType)Enum.Parse(typeof(BuildingType), pos[2]);
                        Goals.Add(structureGoal);
                        break;
                    case "Border":
                        // For example, "-2,2,t/-2,2,l" yields two positions on the same field, one
                        // for the top side and one for the left side.
                        string[] borderPositions = element[1].Split('/');
                        AIBorderGoal borderGoal = new AIBorderGoal();

                        foreach (string position in borderPositions)
                        {
                            string[] coordinates = position.Split(',');
                            BorderPosition borderPosition = new BorderPosition();
                            borderPosition.FieldPosX = Int32.Parse(coordinates[0]);
                            borderPosition.FieldPosY = Int32.Parse(coordinates[1]);
                            // An unrecognised side letter matches no case and leaves
                            // BorderDirection at its default value.
                            switch (coordinates[2])
                            {
                                case "t":
                                    borderPosition.BorderDirection = BorderDirection.Top;
                                    break;
                                case "b":
                                    borderPosition.BorderDirection = BorderDirection.Bottom;
                                    break;
                                case "l":
                                    borderPosition.BorderDirection = BorderDirection.Left;
                                    break;
                                case "r":
                                    borderPosition.BorderDirection = BorderDirection.Right;
                                    break;
                            }

                            borderGoal.BorderPositions.Add(borderPosition);
                        }
                        // Amount starts as the number of positions. DoPlaceWorker uses it to
                        // choose between Mauern and Zaeune, and GetGoalRessourceCost uses it as
                        // the wood needed.
                        borderGoal.Amount = borderGoal.BorderPositions.Count;
                        Goals.Add(borderGoal);
                        break;
                    case "Trog":
                        // Trog entries carry only x,y, so the BorderPosition side is never set for
                        // them.
                        string[] troughPositions = element[1].Split('/');
                        AIThroughGoal troughGoal = new AIThroughGoal();

                        foreach (string position in troughPositions)
                        {
                            string[] coordinates = position.Split(',');
                            BorderPosition troughPosition = new BorderPosition();
                            troughPosition.FieldPosX = Int32.Parse(coordinates[0]);
                            troughPosition.FieldPosY = Int32.Parse(coordinates[1]);
                            troughGoal.Positions.Add(troughPosition);
                        }
                        // Amount counts the trough positions still open; DoPlaceWorker lowers it
                        // as positions gain a trough and drops the goal at zero.
                        troughGoal.Amount = troughGoal.Positions.Count;
                        Goals.Add(troughGoal);
                        break;
                }
            }
        }

        /// <summary>
        /// Picks one of the templates uniformly by index with a fresh Random and builds the goals
        /// from it.
        /// </summary>
        private void InitializeGoals(List<IABVAIGoal> goals)
        {
            Random rand = new Random();
            string template = templates[rand.Next(templates.Length)];
            CreateGoalsFromTemplate(template, goals);
        }

        /// <summary>
        /// Lets a derived class build goals from a chosen template instead of a random one.
        /// </summary>
        protected void InitializeGoals(List<IABVAIGoal> goals, string template)
        {
            CreateGoalsFromTemplate(template, goals);
        }

        /// <summary>
        /// Answers every optional action the same way, passing true, without looking at the game.
        /// </summary>
        public void DoOptional(Game game, Player player, IABVMessageManager messageManager)
        {
            messageManager.RequestCompleteActionOptional(player.Id, true);
        }

        /// <summary>
        /// Tells the caller whether this player is in its breeding-phase placement pass.
        /// </summary>
        public bool ReactToAnimalPlacement()
        {
            return placinganimals;
        }

        /// <summary>
        /// Reports whether a special building can be bought now. For a named, available type it
        /// checks that type only. For None or an unavailable type, it is true if any available
        /// building qualifies. A building qualifies when every build precondition evaluates true
        /// and none is of type RowEmptySpace.
        /// </summary>
        private bool CanBuySpecial(Game game, Player player, BuildingType targettype)
        {
            bool hasStall = false;
            if (targettype != BuildingType.None && game.AvailableBuildings.Contains(targettype))
            {
                Building building = game.AllBuildings[targettype];
                bool hasenough = true;
                foreach (IPrecondition precondition in building.BuildAction.Preconditions)
                {
                    // A RowEmptySpace precondition counts as unmet even when it evaluates true.
                    // The loop has no break, but a single failure is enough to leave hasenough
                    // false.
                    if (!PreconditionController.EvaluatePrecondition(precondition, game, player, true) ||
                    precondition.PreconditionType == PreconditionType.RowEmptySpace)
                        hasenough = false;
                }
                if (hasenough)
                {
                    hasStall = true;
                }
            }
            else
            {
                foreach (BuildingType type in game.AvailableBuildings)
                {
                    Building building = game.AllBuildings[type];
                    bool hasenough = true;
                    foreach (IPrecondition precondition in building.BuildAction.Preconditions)
                    {
                        if (!PreconditionController.EvaluatePrecondition(precondition, game, player, true) ||
                        precondition.PreconditionType == PreconditionType.RowEmptySpace)
                            hasenough = false;
                    }
                    if (hasenough)
                    {
                        hasStall = true;
                        break;
                    }
                }
            }
            return hasStall;
        }

        /// <summary>
        /// Maps each action field to its score; DoPlaceWorker takes the highest. Zaeune, Mauern and
        /// Erweitern score -1 because the goal logic before scoring chooses them directly. Any
        /// ActionFieldType that appears in game.ActionFields without a case here throws when it is
        /// free and enabled.
        /// </summary>
        private float CalculateActionFieldValue(
            ActionFieldType key,
            Player player,
            Game game)
        {
            switch (key)
            {
                case ActionFieldType.StartspielerHolz:
                    return CalculateStartSpielerHolz(player, game);
                case ActionFieldType.Holz3:
                    return CalculateHolz3(player, game);
                case ActionFieldType.Stein1:
                    return CalculateStein1(player, game);
                case ActionFieldType.Stein2:
                    return CalculateStein2(player, game);
                case ActionFieldType.Zaeune:
                    return -1;
                case ActionFieldType.Mauern:
                    return -1;
                case ActionFieldType.Baustoffe:
                    return CalculateBaustoffe(player, game);
                case ActionFieldType.Erweitern:
                    return -1;
                case ActionFieldType.Stallbau:
                    return CalculateStallBau(player, game);
                case ActionFieldType.Futtertrog:
                    return CalculateFuttertrog(player, game);
                case ActionFieldType.Dorfteich:
                    return CalculateDorfteich(player, game);
                case ActionFieldType.SchweizeundSchafzucht:
                    return CalculateSchweineundSchafzucht(player, game);
                case ActionFieldType.Stallungen:
                    return CalculateStallungen(player, game);
                case ActionFieldType.Sondergebaeude1:
                    return CalculateSondergebauede(player, game, 1);
                case ActionFieldType.Sondergebaeude2:
                    return CalculateSondergebauede(player, game, 2);
                case ActionFieldType.RinderundSchweinezucht:
                    return CalculateRinderundSchweinezucht(player, game);
                case ActionFieldType.PferdeundSchafzucht:
                    return CalculatePferdeundSchafzucht(player, game);
                default:
                    throw new Exception("AI doesn't recognise the actionfieldtype " + key);
            }
        }

        /// <summary>
        /// Scores taking the start player field plus its wood.
        /// </summary>
        private float CalculateStartSpielerHolz(Player player, Game game)
        {
            List<IABVAIGoal> currentgoals;
            if (player.Id == game.PlayerOneID)
                currentgoals = game.Player1AIGoals;
            else
                currentgoals = game.Player2AIGoals;

            // The current start player skips this field (-1) when it holds less wood than Holz3,
            // since it would gain only wood and Holz3 gives more.
            if(game.StartPlayer == player.Id && game.ActionFields[ActionFieldType.StartspielerHolz].RessourcePool.Ressources[RessourceType.Wood] < game.ActionFields[ActionFieldType.Holz3].RessourcePool.Ressources[RessourceType.Wood])
            {
                return -1;
            }
            float points = 0.0f;
            if (game.StartPlayer != player.Id)
                points += gettingStartplayerValue;

            // The +100 puts this field above every normal score when the next goal is an Expansion
            // and someone else is start player. This matches the fallback in DoPlaceWorker when
            // Erweitern is already taken.
            if (currentgoals.Count > 0 && currentgoals[0].GoalType == ABVAIGoalType.Row && game.StartPlayer != player.Id)
                points += 100;

            points += RessourceValueGain(
                player,
                game.ActionFields[ActionFieldType.StartspielerHolz].RessourcePool.Ressources[RessourceType.Wood],
                RessourceType.Wood);
            return points;
        }

        /// <summary>
        /// Scores only the wood currently lying on the Holz3 field.
        /// </summary>
        private float CalculateHolz3(Player player, Game game)
        {
            return RessourceValueGain(
                player,
                game.ActionFields[ActionFieldType.Holz3].RessourcePool.Ressources[RessourceType.Wood],
                RessourceType.Wood);
        }

        /// <summary>
        /// Same scoring for the stone lying on Stein1.
        /// </summary>
        private float CalculateStein1(Player player, Game game)
        {
            return RessourceValueGain(
                player,
                game.ActionFields[ActionFieldType.Stein1].RessourcePool.Ressources[RessourceType.Stone],
                RessourceType.Stone);
        }

        /// <summary>
        /// Same scoring for the stone lying on Stein2.
        /// </summary>
        private float CalculateStein2(Player player, Game game)
        {
            return RessourceValueGain(
                player,
                game.ActionFields[ActionFieldType.Stein2].RessourcePool.Ressources[RessourceType.Stone],
                RessourceType.Stone);
        }

        /// <summary>
        /// Scores a gain of one wood, one stone and one reed, plus flat bonuses for shortfalls.
        /// Example: reed and stone short, no wood short and no Lagerstaette gives 0.5 + 0.5 + 5 =
        /// 6.0. If there is also no free sheep or Any space, a further 5 gives 11.0.
        /// </summary>
        private float CalculateBaustoffe(Player player, Game game)
        {
            float points = 0.0f;
            points += RessourceValueGain(
                player,
                1,
                RessourceType.Wood);
            points += RessourceValueGain(
                player,
                1,
                RessourceType.Stone);
            points += RessourceValueGain(
                player,
                1,
                RessourceType.Reed);
            if (requiredreed > 0 && requiredstone > 0)
                points += 5.0f;
            // The second bonus applies when reed is short and there is no free sheep or Any space
            // at all.
            if (requiredreed > 0 && freeSheepSpace == 0 && freeAnySpace == 0)
                points += 5.0f;
            return points;
        }

        /// <summary>
        /// Scores building a Stall at the Stall's ScoreValue, plus the space bonus, plus a flat 3 ×
        /// 0.25 = 0.75. With ScoreValue 2 and the bonus met, the result is 2 + 2 + 0.75 = 4.75.
        /// </summary>
        private float CalculateStallBau(Player player, Game game)
        {
            float points = game.AllBuildings[BuildingType.Stall].ScoreValue * pointsGainedMuliplicatorValue;
            // Each animal clause holds when the type has two or fewer animals or at least one free
            // space of its own; all four must hold, along with two or more free Any spaces.
            if (freeAnySpace >= 2 &&
                (player.Farm.RessourcePool.Animals[AnimalType.Sheep] <= 2 || freeSheepSpace >= 1) &&
                (player.Farm.RessourcePool.Animals[AnimalType.Cow] <= 2 || freeCowSpace >= 1) &&
                (player.Farm.RessourcePool.Animals[AnimalType.Pig] <= 2 || freePigSpace >= 1) &&
                (player.Farm.RessourcePool.Animals[AnimalType.Horse] <= 2 || freeHorseSpace >= 1))
                points += fewAnimalSpacesGainedValue;
            points += animalSpotsGainedValue * 3;
            return points;
        }

        /// <summary>
        /// Scores a trough as the best trough-free field's space times 0.25, times how many troughs
        /// the wood allows. wood/3 is integer division: 4 space and 7 wood gives 1.0 × (2 + 1) =
        /// 3.0. A farm with no free space scores 0.
        /// </summary>
        private float CalculateFuttertrog(Player player, Game game)
        {
            return (maxSpaceWithoutTrog * animalSpotsGainedValue) * (player.Farm.RessourcePool.Ressources[RessourceType.Wood] / 3 + 1);
        }

        /// <summary>
        /// Scores one reed plus the sheep waiting on Dorfteich that fit into free space.
        /// </summary>
        private float CalculateDorfteich(Player player, Game game)
        {
            float points = 0.0f;
            points += RessourceValueGain(
                player,
                1,
                RessourceType.Reed);
            points += SheepValueGain(
                player,
                game.ActionFields[ActionFieldType.Dorfteich].RessourcePool.Animals[AnimalType.Sheep]);
            // A field worth about nothing, such as sheep with no free space and no reed need,
            // drops to -5 so it ranks below the -1 fields.
            if (Math.Abs(points) < 0.1f)
                points = -5;
            return points;
        }

        /// <summary>
        /// Scores one pig plus the sheep waiting on this field; the same -5 rule applies when
        /// neither gain counts.
        /// </summary>
        private float CalculateSchweineundSchafzucht(Player player, Game game)
        {
            float points = 0.0f;
            points += PigValueGain(
                player,
                1);
            points += SheepValueGain(
                player,
                game.ActionFields[ActionFieldType.SchweizeundSchafzucht].RessourcePool.Animals[AnimalType.Sheep]);
            if (Math.Abs(points) < 0.1f)
                points = -5;
            return points;
        }

        /// <summary>
        /// Scores Stallungen only when no wood or stone is short; otherwise it returns -1 so goal
        /// resources are kept.
        /// </summary>
        private float CalculateStallungen(Player player, Game game)
        {
            if (requiredwood > 0 || requiredstone > 0)
                return -1;

            float points = 3.0f * pointsGainedMuliplicatorValue;
            if (freeAnySpace >= 2 &&
                (player.Farm.RessourcePool.Animals[AnimalType.Sheep] <= 2 || freeSheepSpace >= 1) &&
                (player.Farm.RessourcePool.Animals[AnimalType.Cow] <= 2 || freeCowSpace >= 1) &&
                (player.Farm.RessourcePool.Animals[AnimalType.Pig] <= 2 || freePigSpace >= 1) &&
                (player.Farm.RessourcePool.Animals[AnimalType.Horse] <= 2 || freeHorseSpace >= 1))
                points += fewAnimalSpacesGainedValue;
            points += animalSpotsGainedValue * 2;
            // Counts how many upgrades the player can afford at 5 wood or 5 stone each, capped at
            // the number of Stalls built. Example: 6 wood, 11 stone and 2 Stalls gives 1 + 2 = 3,
            // capped to 2, so points are doubled. Zero affordable gives a score of 0.
            int amount = player.Farm.RessourcePool.Ressources[RessourceType.Wood] / 5 + player.Farm.RessourcePool.Ressources[RessourceType.Stone] / 5;
            if (amount > player.Farm.StallBuilt)
                amount = player.Farm.StallBuilt;
            points *= amount;
            return points;
        }

        private float CalculateSondergebauede(Player player, Game game, int index)
        {
            // The second special field scores -1 while the first is still free, so the first is
            // preferred.
            if (index == 2 && game.ActionFields[ActionFieldType.Sondergebaeude1].OccupiedBy == Guid.Empty)
                return -1;
            return sondergebäudeValue;
        }

        /// <summary>
        /// Scores one cow plus the pigs waiting on this field, with the -5 floor when nothing
        /// counts.
        /// </summary>
        private float CalculateRinderundSchweinezucht(Player player, Game game)
        {
            float points = 0.0f;
            points += CowValueGain(
                player,
                1);
            points += PigValueGain(
                player,
                game.ActionFields[ActionFieldType.RinderundSchweinezucht].RessourcePool.Animals[AnimalType.Pig]);
            if (Math.Abs(points) < 0.1f)
                points = -5;
            return points;
        }

        /// <summary>
        /// Scores one horse plus the sheep waiting on this field, with the -5 floor when nothing
        /// counts.
        /// </summary>
        private float CalculatePferdeundSchafzucht(Player player, Game game)
        {
            float points = 0.0f;
            points += HorseValueGain(
                player,
                1);
            points += SheepValueGain(
                player,
                game.ActionFields[ActionFieldType.PferdeundSchafzucht].RessourcePool.Animals[AnimalType.Sheep]);
            if (Math.Abs(points) < 0.1f)
                points = -5;
            return points;
        }

        /// <summary>
        /// Scores gaining amount units of one resource. The flat term is amount × 0. Owning a
        /// Lagerstaette adds amount × 0.5, and a shortfall of this resource adds amount × 0.5.
        /// Example: 3 wood with a Lagerstaette while wood is short gives 0 + 1.5 + 1.5 = 3.0. The
        /// shortfall term uses the whole amount, not just the missing part.
        /// </summary>
        private float RessourceValueGain(Player player, int amount, RessourceType ressourceType)
        {
            float points = 0.0f;
            points += amount * ressourceGainMultiplicatorValue;
            if (player.Farm.Buildings.Keys.Contains(BuildingType.Lagerstaette))
                points += amount * pointsGainedMuliplicatorValue / 2;
            int requiredAmount = 0;
            switch (ressourceType)
            {
                case RessourceType.Wood:
                    requiredAmount = requiredwood;
                    break;
                case RessourceType.Stone:
                    requiredAmount = requiredstone;
                    break;
                case RessourceType.Reed:
                    requiredAmount = requiredreed;
                    break;
            }
            if (requiredAmount > 0)
            {
                points += amount * missingRessourcesMultiplicatorValue;
            }
            return points;
        }

        /// <summary>
        /// Scores gaining sheep, counting only those that fit into the free sheep and Any space
        /// from the last CalcluateAnimalOpenSpaces. Example: 4 offered with 1 sheep space and 2 Any
        /// space counts 3.
        /// </summary>
        private float SheepValueGain(Player player, int amount)
        {
            float points = 0.0f;
            if (amount > freeSheepSpace + freeAnySpace)
            {
                amount = freeSheepSpace + freeAnySpace;
            }

            if (amount > 0)
            {
                points += amount * pointsGainedMuliplicatorValue;
                // current is the herd after the gain, counted from the resource pool rather than
                // from placed animals.
                int current = amount + player.Farm.RessourcePool.Animals[AnimalType.Sheep];

                // Herd bonuses: totals 8–10 add 1, 11–12 add 2, and 13 or more add current − 10.
                // So 12 gives 2 and 13 gives 3, and the steps join without a gap.
                if (current > 7 && current < 11)
                {
                    points += pointsGainedMuliplicatorValue;
                }
                else if (current > 10 && current < 13)
                {
                    points += pointsGainedMuliplicatorValue * 2;
                }
                else if (current > 12)
                {
                    points += pointsGainedMuliplicatorValue * (current - 10);
                }
                // A single owned sheep gets the breeding bonus from any gain; a player with none
                // gets it only when at least two arrive.
                if (player.Farm.RessourcePool.Animals[AnimalType.Sheep] == 1 && amount > 0)
                    points += breedingAbilityBonus;
                if (player.Farm.RessourcePool.Animals[AnimalType.Sheep] == 0 && amount > 1)
                    points += breedingAbilityBonus;
            }
            return points;
        }

        /// <summary>
        /// Same scheme as SheepValueGain for pigs, limited by free pig and Any space.
        /// </summary>
        private float PigValueGain(Player player, int amount)
        {
            float points = 0.0f;
            if (amount > freePigSpace + freeAnySpace)
            {
                amount = freePigSpace + freeAnySpace;
            }

            if (amount > 0)
            {
                points += amount * pointsGainedMuliplicatorValue;
                int current = amount + player.Farm.RessourcePool.Animals[AnimalType.Pig];

                // Pig thresholds are one lower: 7–8 add 1, 9–10 add 2, and 11 or more add current
                // − 8.
                if (current > 6 && current < 9)
                {
                    points += pointsGainedMuliplicatorValue;
                }
                else if (current > 8 && current < 11)
                {
                    points += pointsGainedMuliplicatorValue * 2;
                }
                else if (current > 10)
                {
                    points += pointsGainedMuliplicatorValue * (current - 8);
                }

                if (player.Farm.RessourcePool.Animals[AnimalType.Pig] == 1 && amount > 0)
                    points += breedingAbilityBonus;
                if (player.Farm.RessourcePool.Animals[AnimalType.Pig] == 0 && amount > 1)
                    points += breedingAbilityBonus;
            }
            return points;
        }

        /// <summary>
        /// Same scheme for cows, limited by free cow and Any space.
        /// </summary>
        private float CowValueGain(Player player, int amount)
        {
            float points = 0.0f;
            if (amount > freeCowSpace + freeAnySpace)
            {
                amount = freeCowSpace + freeAnySpace;
            }
            if (amount > 0)
            {
                points += amount * pointsGainedMuliplicatorValue;
                int current = amount + player.Farm.RessourcePool.Animals[AnimalType.Cow];

                // Cow thresholds: 6–7 add 1, 8–9 add 2, and 10 or more add current − 7.
                if (current > 5 && current < 8)
                {
                    points += pointsGainedMuliplicatorValue;
                }
                else if (current > 7 && current < 10)
                {
                    points += pointsGainedMuliplicatorValue * 2;
                }
                else if (current > 9)
                {
                    points += pointsGainedMuliplicatorValue * (current - 7);
                }

                if (player.Farm.RessourcePool.Animals[AnimalType.Cow] == 1 && amount > 0)
                    points += breedingAbilityBonus;
                if (player.Farm.RessourcePool.Animals[AnimalType.Cow] == 0 && amount > 1)
                    points += breedingAbilityBonus;
            }
            return points;
        }

        /// <summary>
        /// Same scheme for horses, limited by free horse and Any space.
        /// </summary>
        private float HorseValueGain(Player player, int amount)
        {
            float points = 0.0f;
            if (amount > freeHorseSpace + freeAnySpace)
            {
                amount = freeHorseSpace + freeAnySpace;
            }
            if (amount > 0)
            {
                points += amount * pointsGainedMuliplicatorValue;
                int current = amount + player.Farm.RessourcePool.Animals[AnimalType.Horse];

                // Horse thresholds: 5–6 add 1, 7–8 add 2, and 9 or more add current − 6.
                if (current > 4 && current < 7)
                {
                    points += pointsGainedMuliplicatorValue;
                }
                else if (current > 6 && current < 9)
                {
                    points += pointsGainedMuliplicatorValue * 2;
                }
                else if (current > 8)
                {
                    points += pointsGainedMuliplicatorValue * (current - 6);
                }

                if (player.Farm.RessourcePool.Animals[AnimalType.Horse] == 1 && amount > 0)
                    points += breedingAbilityBonus;
                if (player.Farm.RessourcePool.Animals[AnimalType.Horse] == 0 && amount > 1)
                    points += breedingAbilityBonus;
            }
            return points;
        }

        /// <summary>
        /// Rebuilds the free-space totals and the trough choice from scratch. Every caller relies
        /// on these totals being current; DoPlaceWorker and the trough fallback call this before
        /// using them.
        /// </summary>
        private void CalcluateAnimalOpenSpaces(Player player)
        {
            freeHorseSpace = freeCowSpace = freeSheepSpace = freePigSpace = freeAnySpace = maxSpaceWithoutTrog = 0;
            bestFutterTrogId = -1;
            foreach (FarmField field in player.Farm.FarmFields.Values)
            {
                int space = 0;
                // A field's unused capacity is added to the bucket of each type it lists. A field
                // listing several types therefore counts toward each of them, and space holds the
                // sum over all its types.
                foreach (KeyValuePair<AnimalType, int> fieldspace in field.AnimalCapacities)
                {
                    switch (fieldspace.Key)
                    {
                        case AnimalType.Any:
                            freeAnySpace += field.UnusedFieldAnimalCapacity(fieldspace.Key);
                            break;
                        case AnimalType.Sheep:
                            freeSheepSpace += field.UnusedFieldAnimalCapacity(fieldspace.Key);
                            break;
                        case AnimalType.Cow:
                            freeCowSpace += field.UnusedFieldAnimalCapacity(fieldspace.Key);
                            break;
                        case AnimalType.Pig:
                            freePigSpace += field.UnusedFieldAnimalCapacity(fieldspace.Key);
                            break;
                        case AnimalType.Horse:
                            freeHorseSpace += field.UnusedFieldAnimalCapacity(fieldspace.Key);
                            break;
                    }
                    space += field.UnusedFieldAnimalCapacity(fieldspace.Key);
                }

                // The trough field is the trough-free field with the most total unused space. If
                // no field has any space, the first trough-free field without a building is used,
                // which keeps a valid target when the farm is full.
                if (!field.FutterTrog && space > maxSpaceWithoutTrog)
                {
                    maxSpaceWithoutTrog = space;
                    bestFutterTrogId = field.Id;
                }
                else if (bestFutterTrogId == -1 && field.Building == BuildingType.None && !field.FutterTrog)
                {
                    bestFutterTrogId = field.Id;
                }
            }
        }

        /// <summary>
        /// Returns the first field holding a dwelling or a Lagerstaette; it is the origin (0,0) for
        /// every template coordinate. It throws if there is none.
        /// </summary>
        protected FarmField GetStartingFarmField(Player player)
        {
            foreach (FarmField field in player.Farm.FarmFields.Values)
            {
                if (field.Building == BuildingType.Wohnhuette ||
                    field.Building == BuildingType.Lagerstaette ||
                    field.Building == BuildingType.Wohnstallhaus ||
                    field.Building == BuildingType.Blockhuette)
                    return field;
            }
            throw new Exception("AI cant find the starting farmfield");
        }

        /// <summary>
        /// Places unplaced animals one request at a time. It returns false right after sending a
        /// request, including one sent by OptimizeAnimals, and the caller must wait for the next
        /// callback. It returns true when no request was sent, either because nothing is left or
        /// because nothing more can be placed.
        /// </summary>
        private bool PlaceAllPossible(Game game, Player player, IABVMessageManager messageManager)
        {
            Dictionary<AnimalType, int> unplacedAnimal = PlayerController.GetUnplacedAnimals(player);

            List<AnimalType> animalsToPlace = new List<AnimalType>();

            // Types are tried in the fixed order horse, cow, pig, sheep, except for the two-type
            // swap below.
            if (unplacedAnimal.ContainsKey(AnimalType.Horse))
            {
                animalsToPlace.Add(AnimalType.Horse);
            }

            if (unplacedAnimal.ContainsKey(AnimalType.Cow))
            {
                animalsToPlace.Add(AnimalType.Cow);
            }

            if (unplacedAnimal.ContainsKey(AnimalType.Pig))
            {
                animalsToPlace.Add(AnimalType.Pig);
            }

            if (unplacedAnimal.ContainsKey(AnimalType.Sheep))
            {
                animalsToPlace.Add(AnimalType.Sheep);
            }

            if (animalsToPlace.Count == 0)
                return true;

            // Types just taken off the board by OptimizeAnimals are skipped so they are not put
            // straight back. This only happens when more types wait than were removed, so at least
            // one type stays to try.
            if (animalsToPlace.Count > justremoved.Count)
            {
                foreach (AnimalType a in justremoved)
                {
                    if (animalsToPlace.Contains(a))
                    {
                        animalsToPlace.Remove(a);
                    }
                }
            }
            // When only just-removed types remain, optimizeloopfailsafe is set first.
            // OptimizeAnimals then skips its single-animal removal, and placement is retried once
            // it reports no request.
            if (animalsToPlace.TrueForAll(justremoved.Contains))
            {
                optimizeloopfailsafe = true;
                if (OptimizeAnimals(game, player, messageManager))
                    return PlaceAllPossible(game, player, messageManager);
                else
                    return false;
            }

            // With two types, the one with more unplaced animals goes first, or the one with
            // exactly one placed animal when the other does not have one. Example: 1 horse and 3
            // pigs unplaced puts pig first.
            if (animalsToPlace.Count == 2)
            {
                if (unplacedAnimal[animalsToPlace[1]] > unplacedAnimal[animalsToPlace[0]] ||
                    (player.Farm.PlacedAnimals[animalsToPlace[1]] == 1 && !(player.Farm.PlacedAnimals[animalsToPlace[0]] == 1)))
                {
                    AnimalType tmp = animalsToPlace[1];
                    animalsToPlace[1] = animalsToPlace[0];
                    animalsToPlace[0] = tmp;
                }
            }
            Dictionary<int, int> fieldspacesfittting = new Dictionary<int, int>();
            Dictionary<int, int> fieldspacesany = new Dictionary<int, int>();
            int maxanyspacefieldid = -1;
            int maxanyspace = 0;
            foreach (AnimalType animaltoplace in animalsToPlace)
            {
                // The scratch maps and the best Any field are rebuilt for each type, because
                // unused capacity differs by type.
                fieldspacesfittting.Clear();
                fieldspacesany.Clear();
                maxanyspacefieldid = -1;
                maxanyspace = 0;

                foreach (KeyValuePair<int, FarmField> field in player.Farm.FarmFields)
                {
                    // A field goes into the fitting map if it has free space for this type;
                    // otherwise it goes into the Any map if it has free Any space, tracking the
                    // Any field with the most room.
                    int space = field.Value.UnusedFieldAnimalCapacity(animaltoplace);
                    if (space > 0)
                    {
                        fieldspacesfittting.Add(field.Key, space);
                    }
                    else
                    {
                        space = field.Value.UnusedFieldAnimalCapacity(AnimalType.Any);
                        if (space > 0)
                        {
                            if (space > maxanyspace)
                            {
                                maxanyspace = space;
                                maxanyspacefieldid = field.Key;
                            }
                            fieldspacesany.Add(field.Key, space);
                        }
                    }
                }
                int fieldtouse = -1;
                int fieldwithmostthinggspace = 0;
                // Among fitting fields, the one with the largest total capacity for this type
                // wins. The comparison uses total capacity, not unused space, so animals gather on
                // the biggest holder.
                foreach (KeyValuePair<int, int> fieldspot in fieldspacesfittting)
                {
                    int actualSpace = fieldspot.Value;
                    if (unplacedAnimal[animaltoplace] < fieldspot.Value)
                        actualSpace = unplacedAnimal[animaltoplace];
                    if (actualSpace > 0 && player.Farm.FarmFields[fieldspot.Key].AnimalCapacities[animaltoplace] > fieldwithmostthinggspace)
                    {
                        fieldwithmostthinggspace = player.Farm.FarmFields[fieldspot.Key].AnimalCapacities[animaltoplace];
                        fieldtouse = fieldspot.Key;
                    }
                }
                if (fieldtouse != -1)
                {
                    // The amount placed is the smaller of the unplaced count and the field's free
                    // space; for example 5 unplaced and 3 free places 3.
                    int Actualspace = fieldspacesfittting[fieldtouse];
                    if (unplacedAnimal[animaltoplace] < fieldspacesfittting[fieldtouse])
                        Actualspace = unplacedAnimal[animaltoplace];
                    int amountOnField = 0;
                    if (game.Players[player.Id].Farm.FarmFields[fieldtouse].CurrentAnimalsPresent.ContainsKey(animaltoplace))
                        amountOnField = game.Players[player.Id].Farm.FarmFields[fieldtouse].CurrentAnimalsPresent[animaltoplace];
                    // The guard checks that the pool still holds that many unplaced animals and
                    // that the field, read from game.Players, has room. Only one request is sent,
                    // then the method returns to wait.
                    if (player.Farm.RessourcePool.Animals[animaltoplace] - Actualspace >= player.Farm.PlacedAnimals[animaltoplace] &&
                        game.Players[player.Id].Farm.FarmFields[fieldtouse].AnimalCapacities[animaltoplace] - amountOnField >= Actualspace)
                    {
                        messageManager.RequestPlaceAnimal(player.Id, animaltoplace, Actualspace, fieldtouse);
                        return false;
                    }
                }
                if (unplacedAnimal[animaltoplace] == 0)
                    continue;
                // Fallback to the Any field with the most room, placing the smaller of that room
                // and the unplaced count.
                int spacein = maxanyspace;
                if (unplacedAnimal[animaltoplace] < spacein)
                    spacein = unplacedAnimal[animaltoplace];
                if (spacein > 0)
                {
                    // Here the room check uses the field's total Any capacity rather than its
                    // unused Any capacity.
                    if (player.Farm.RessourcePool.Animals[animaltoplace] - spacein >= player.Farm.PlacedAnimals[animaltoplace] &&
                        game.Players[player.Id].Farm.FarmFields[maxanyspacefieldid].AnimalCapacities[AnimalType.Any] >= spacein)
                    {
                        messageManager.RequestPlaceAnimal(player.Id, animaltoplace, spacein, maxanyspacefieldid);
                        return false;
                    }
                }
                // The largest Any field has been handled, so only the remaining Any fields are
                // tried, in dictionary order.
                fieldspacesany.Remove(maxanyspacefieldid);
                if (unplacedAnimal[animaltoplace] == 0)
                    continue;
                foreach (KeyValuePair<int, int> fieldanyleft in fieldspacesany)
                {
                    int actualspace = fieldanyleft.Value;
                    if (unplacedAnimal[animaltoplace] < fieldanyleft.Value)
                        actualspace = unplacedAnimal[animaltoplace];
                    if (actualspace > 0)
                    {
                        if (player.Farm.RessourcePool.Animals[animaltoplace] - actualspace >= player.Farm.PlacedAnimals[animaltoplace] &&
                        game.Players[player.Id].Farm.FarmFields[fieldanyleft.Key].AnimalCapacities[AnimalType.Any] >= actualspace)
                        {
                            messageManager.RequestPlaceAnimal(player.Id, animaltoplace, actualspace, fieldanyleft.Key);
                            return false;
                        }
                    }
                    if (unplacedAnimal[animaltoplace] == 0)
                        break;
                }
            }

            // Every type was tried and no request was made.
            return true;
        }

        /// <summary>
        /// Places or rearranges animals during breeding. It does nothing while the game has ended
        /// or game.PlacingAnimals is set. The turn ends only when both placement and optimizing
        /// report that no request is pending, or on a later call after a pass this round found
        /// nothing left to place.
        /// </summary>
        public void DoBreedingPhase(Game game, Player player, IABVMessageManager messageManager)
        {
            placinganimals = true;
            if (game.MetaGameInfos.GameEnded || game.PlacingAnimals)
                return;

            Dictionary<AnimalType, int> unplacedAnimal = PlayerController.GetUnplacedAnimals(player);
            if (unplacedAnimal.Count > 0)
            {
                optimizedanimalsthisround = true;
                if (PlaceAllPossible(game, player, messageManager))
                {
                    if (OptimizeAnimals(game, player, messageManager))
                    {
                        // The game can end between callbacks, so the end-turn request is not sent
                        // once it has.
                        if (game.MetaGameInfos.GameEnded)
                            return;
                        messageManager.RequestEndTurn(player.Id);
                        placinganimals = false;
                    }
                }
            }
            else if (optimizedanimalsthisround)
            {
                if (game.MetaGameInfos.GameEnded)
                    return;
                messageManager.RequestEndTurn(player.Id);
                optimizedanimalsthisround = false;
                placinganimals = false;
            }
        }

        /// <summary>
        /// Chooses where this player's next worker goes. The order is: build goals on the first
        /// call of round 0; buy a Lagerstaette when no goals remain; meet animal space and breeding
        /// needs on the last worker; grab Erweitern when rows run short; act on the first goal;
        /// otherwise score all free fields and take the best.
        /// </summary>
        public virtual void DoPlaceWorker(Game game, Player player, IABVMessageManager messageManager)
        {
            // Each player's goals live on Game, so this list is shared with the other callbacks
            // and changes to it persist between turns.
            List<IABVAIGoal> currentgoals;
            if (player.Id == game.PlayerOneID)
                currentgoals = game.Player1AIGoals;
            else
                currentgoals = game.Player2AIGoals;

            //Every Player initializes its goals himself
            if (game.CurrentRound == 0 && player.WorkerPerRound == player.ActionsLeft)
            {
                // Only on round 0 before any worker is placed, when ActionsLeft still equals
                // WorkerPerRound; running this later would replace the goals in progress.
                InitializeGoals(currentgoals);
            }
            needfreespace = 0;
            // With every goal done, a Lagerstaette is bought through the first free special field.
            // DoChooseSpecialBuilding defaults to Lagerstaette when no building goal remains.
            if (currentgoals.Count == 0 && game.AvailableBuildings.Contains(BuildingType.Lagerstaette) && CanBuySpecial(game, player, BuildingType.Lagerstaette))
            {
                if (game.ActionFields[ActionFieldType.Sondergebaeude1].OccupiedBy == Guid.Empty)
                {
                    messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Sondergebaeude1);
                    return;
                }
                else if (game.ActionFields[ActionFieldType.Sondergebaeude2].OccupiedBy == Guid.Empty)
                {
                    messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Sondergebaeude2);
                    return;
                }
            }

            //Means we are 1 action from the end of our turn
            //Priority when animal left, try to get animal space in no particular order ==>then goals

            //If we have 0 goals we are optimizing stalls at the end of the game
            optimizedanimalsthisround = false;
            // A new worker placement starts a fresh placement pass, so the record of removed types
            // and the loop guard are cleared.
            justremoved.Clear();
            optimizeloopfailsafe = false;

            // Free-space totals must be current before the checks below and the scoring helpers
            // run.
            CalcluateAnimalOpenSpaces(player);

            needcowplace = needhorseplace = needsheepplace = needpigplace = false;
            needfreespace = 0;
            // The animal-need block runs only on the last worker. It is skipped when the first
            // goal can be done at once: a Building goal with 3 stone, 1 reed and Stallbau free, or
            // a Borders goal with enough wood and Zaeune free.
            if (player.ActionsLeft == 1 &&
                (currentgoals.Count == 0 ||
                (!((currentgoals[0].GoalType == ABVAIGoalType.Building) &&
                player.Farm.RessourcePool.Ressources[RessourceType.Stone] >= 3 &&
                player.Farm.RessourcePool.Ressources[RessourceType.Reed] >= 1 &&
                game.ActionFields[ActionFieldType.Stallbau].OccupiedBy == Guid.Empty) &&
                !((currentgoals[0].GoalType == ABVAIGoalType.Borders) &&
                player.Farm.RessourcePool.Ressources[RessourceType.Wood] >=
                ((AIBorderGoal)currentgoals[0]).Amount &&
                game.ActionFields[ActionFieldType.Zaeune].OccupiedBy == Guid.Empty))))
            {
                // A type needs space when more than one animal is placed and it has no free space
                // of its own. Example: 2 cows and 3 sheep with neither type's space free, and 1
                // free Any space, gives 2 − 1 = 1.
                if (player.Farm.PlacedAnimals[AnimalType.Cow] > 1 && freeCowSpace == 0)
                {
                    needfreespace++;
                    needcowplace = true;
                }

                if (player.Farm.PlacedAnimals[AnimalType.Horse] > 1 && freeHorseSpace == 0)
                {
                    needfreespace++;
                    needhorseplace = true;
                }

                if (player.Farm.PlacedAnimals[AnimalType.Sheep] > 1 && freeSheepSpace == 0)
                {
                    needfreespace++;
                    needsheepplace = true;
                }

                if (player.Farm.PlacedAnimals[AnimalType.Pig] > 1 && freePigSpace == 0)
                {
                    needfreespace++;
                    needpigplace = true;
                }

                needfreespace -= freeAnySpace;
                if (needfreespace < 0)
                    needfreespace = 0;

                //optimizegoal for liegestllung
                if (needfreespace > 0 &&
                    game.ActionFields[ActionFieldType.Futtertrog].OccupiedBy == Guid.Empty &&
                    game.FutterTrogLeft > 0 &&
                    PreconditionController.EvaluatePrecondition(new FreeFutterTrogFieldPrecondition(), game, player, true))
                {
                    // First choice for more space is a trough. The need flags set above decide
                    // which field DoPlaceFutterTrog picks.
                    messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Futtertrog);
                    return;
                }
                // Next comes Liegestallung through a free special field, when a Stall exists and
                // more than 2 stone or wood is held. needfreespace is left above zero so
                // DoChooseSpecialBuilding chooses Liegestallung.
                if (needfreespace > 0 &&
                    player.Farm.StallBuilt > 0 &&
                    game.AvailableBuildings.Contains(BuildingType.Liegestallung) &&
                    (player.Farm.RessourcePool.Ressources[RessourceType.Stone] > 2 ||
                    player.Farm.RessourcePool.Ressources[RessourceType.Wood] > 2) &&
                    (game.ActionFields[ActionFieldType.Sondergebaeude1].OccupiedBy == Guid.Empty ||
                    game.ActionFields[ActionFieldType.Sondergebaeude2].OccupiedBy == Guid.Empty))
                {
                    if (game.ActionFields[ActionFieldType.Sondergebaeude1].OccupiedBy == Guid.Empty)
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Sondergebaeude1);
                    else
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Sondergebaeude2);
                    return;
                }
                // Last, Stallungen is used when more than 4 stone or wood is held and the field is
                // free.
                if (needfreespace > 0 &&
                    player.Farm.StallBuilt > 0 &&
                   (player.Farm.RessourcePool.Ressources[RessourceType.Stone] > 4 ||
                   player.Farm.RessourcePool.Ressources[RessourceType.Wood] > 4) &&
                    game.ActionFields[ActionFieldType.Stallungen].OccupiedBy == Guid.Empty)
                {
                    messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Stallungen);
                    return;
                }
                // No space-gaining field was taken, so needfreespace is cleared to keep
                // DoChooseSpecialBuilding from choosing Liegestallung later.
                needfreespace = 0;

                //optimize goal for allocating animals
                if (player.Farm.PlacedAnimals[AnimalType.Horse] == 1 && (freeHorseSpace > 0 || freeAnySpace > 0) && game.ActionFields[ActionFieldType.PferdeundSchafzucht].OccupiedBy == Guid.Empty)
                {
                    messageManager.RequestPlaceWorker(player.Id, ActionFieldType.PferdeundSchafzucht);
                    return;
                }
                if (player.Farm.PlacedAnimals[AnimalType.Cow] == 1 && (freeCowSpace > 0 || freeAnySpace > 0) && game.ActionFields[ActionFieldType.RinderundSchweinezucht].OccupiedBy == Guid.Empty)
                {
                    messageManager.RequestPlaceWorker(player.Id, ActionFieldType.RinderundSchweinezucht);
                    return;
                }
                if (player.Farm.PlacedAnimals[AnimalType.Pig] == 1 && (freePigSpace > 0 || freeAnySpace > 0) && game.ActionFields[ActionFieldType.SchweizeundSchafzucht].OccupiedBy == Guid.Empty)
                {
                    messageManager.RequestPlaceWorker(player.Id, ActionFieldType.SchweizeundSchafzucht);
                    return;
                }
                // Pigs can also come from RinderundSchweinezucht, but only when pigs are lying
                // there.
                if (player.Farm.PlacedAnimals[AnimalType.Pig] == 1 && (freePigSpace > 0 || freeAnySpace > 0) && game.ActionFields[ActionFieldType.RinderundSchweinezucht].OccupiedBy == Guid.Empty && game.ActionFields[ActionFieldType.RinderundSchweinezucht].RessourcePool.Animals[AnimalType.Pig] > 0)
                {
                    messageManager.RequestPlaceWorker(player.Id, ActionFieldType.RinderundSchweinezucht);
                    return;
                }
                if (player.Farm.PlacedAnimals[AnimalType.Sheep] == 1 && (freeSheepSpace > 0 || freeAnySpace > 0) && game.ActionFields[ActionFieldType.SchweizeundSchafzucht].OccupiedBy == Guid.Empty && game.ActionFields[ActionFieldType.SchweizeundSchafzucht].RessourcePool.Animals[AnimalType.Sheep] > 0)
                {
                    messageManager.RequestPlaceWorker(player.Id, ActionFieldType.SchweizeundSchafzucht);
                    return;
                }
                // Sheep fall back to Dorfteich when SchweizeundSchafzucht is taken and Dorfteich
                // holds sheep.
                if (player.Farm.PlacedAnimals[AnimalType.Sheep] == 1 && (freeSheepSpace > 0 || freeAnySpace > 0) && game.ActionFields[ActionFieldType.Dorfteich].OccupiedBy == Guid.Empty && game.ActionFields[ActionFieldType.Dorfteich].RessourcePool.Animals[AnimalType.Sheep] > 0)
                {
                    messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Dorfteich);
                    return;
                }
            }

            // Counts the Expansion goals still waiting.
            int rowcount = 0;
            foreach (IABVAIGoal goal in currentgoals)
            {
                if (goal.GoalType == ABVAIGoalType.Row)
                    rowcount++;
            }

            // When fewer farm field rows are left than the Expansion goals plus one, a row is
            // taken now. Example: 2 goals and 2 rows left gives 2 < 3. If Erweitern is taken,
            // becoming start player keeps first pick next round.
            if (goforexpansions &&
                    (rowcount > 0 && game.EarnFarmFieldsLeft < rowcount + 1))
            {
                //We could finish our build and next round we need the plots
                if (game.ActionFields[ActionFieldType.Erweitern].OccupiedBy == Guid.Empty)
                {
                    messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Erweitern);
                    return;
                }
                else if ((game.StartPlayer != player.Id) && (game.ActionFields[ActionFieldType.StartspielerHolz].OccupiedBy == Guid.Empty))
                {
                    messageManager.RequestPlaceWorker(player.Id, ActionFieldType.StartspielerHolz);
                    return;
                }
            }

            needfreespace = 0;
            if (currentgoals.Count > 0)
            {
                // Only the first goal is acted on, so goals are finished in template order.
                IABVAIGoal firstgoal = currentgoals[0];

                switch (firstgoal.GoalType)
                {
                    case ABVAIGoalType.Row:
                        // If Erweitern is taken the switch breaks and scoring decides.
                        if (game.ActionFields[ActionFieldType.Erweitern].OccupiedBy == Guid.Empty)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Erweitern);
                            return;
                        }
                        break;
                    case ABVAIGoalType.Building:
                        AIBuildingGoal buildg = (AIBuildingGoal)firstgoal;
                        // These changes are written to the stored goal. A Stall goal with no
                        // Stalls left becomes None, and None becomes a Lagerstaette purchase while
                        // one is available.
                        if (buildg.BuildingType == BuildingType.Stall && game.StallStallungLeft == 0)
                            buildg.BuildingType = BuildingType.None;
                        if (buildg.BuildingType == BuildingType.None && game.AvailableBuildings.Contains(BuildingType.Lagerstaette))
                            buildg.BuildingType = BuildingType.Lagerstaette; //If we do this we will give the scoring a ton of points
                        // A Stall or None goal uses Stallbau once 3 stone, 1 reed and a free Stall
                        // remain.
                        if ((buildg.BuildingType == BuildingType.Stall || buildg.BuildingType == BuildingType.None) &&
                            player.Farm.RessourcePool.Ressources[RessourceType.Stone] >= 3 &&
                            player.Farm.RessourcePool.Ressources[RessourceType.Reed] >= 1 &&
                            game.ActionFields[ActionFieldType.Stallbau].OccupiedBy == Guid.Empty &&
                            game.StallStallungLeft > 0)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Stallbau);
                            return;
                        }
                        else if (buildg.BuildingType != BuildingType.Stall && CanBuySpecial(game, player, buildg.BuildingType))
                        {
                            // Other building types are bought through the first free special field
                            // when CanBuySpecial allows it.
                            if (game.ActionFields[ActionFieldType.Sondergebaeude1].OccupiedBy == Guid.Empty)
                            {
                                messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Sondergebaeude1);
                                return;
                            }
                            else if (game.ActionFields[ActionFieldType.Sondergebaeude2].OccupiedBy == Guid.Empty)
                            {
                                messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Sondergebaeude2);
                                return;
                            }
                        }

                        break;
                    case ABVAIGoalType.Borders:
                        AIBorderGoal bordergoal = (AIBorderGoal)firstgoal;
                        // With no free border space the goal can never be placed, so it is dropped
                        // and scoring picks the field instead.
                        if (!PreconditionController.EvaluatePrecondition(new FreeBorderSpacePrecondition(), game, player, true))
                        {
                            currentgoals.Remove(firstgoal);
                            break;
                        }
                        else if (bordergoal.Amount <= 2 && game.ActionFields[ActionFieldType.Mauern].OccupiedBy == Guid.Empty)
                        {
                            // Walls are chosen for up to 2 borders whatever the stone, for exactly
                            // 3 only with 2 stone, and otherwise fences when wood covers Amount.
                            // This matches the costs in GetGoalRessourceCost.
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Mauern);
                            return;
                        }
                        else if (bordergoal.Amount == 3 && player.Farm.RessourcePool.Ressources[RessourceType.Stone] >= 2 && game.ActionFields[ActionFieldType.Mauern].OccupiedBy == Guid.Empty)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Mauern);
                            return;
                        }
                        else if (player.Farm.RessourcePool.Ressources[RessourceType.Wood] >= bordergoal.Amount && game.ActionFields[ActionFieldType.Zaeune].OccupiedBy == Guid.Empty)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Zaeune);
                            return;
                        }
                        break;
                    case ABVAIGoalType.Throughs:
                        // A Throughs goal is dropped when no troughs are left or no field can take
                        // one.
                        if (game.FutterTrogLeft == 0 || !PreconditionController.EvaluatePrecondition(new FreeFutterTrogFieldPrecondition(), game, player, true))
                        {
                            currentgoals.Remove(firstgoal);
                            break;
                        }
                        AIThroughGoal futtergoal = (AIThroughGoal)firstgoal;
                        // Positions are walked from last to first so that removing Positions[i]
                        // shifts only later items and the remaining indices stay valid.
                        for (int i = futtergoal.Amount - 1; i >= 0; i--)
                        {
                            BorderPosition position = futtergoal.Positions[i];
                            // Each position is reached from the origin by stepping left or right
                            // through the shared border table and GetOtherFarmField, then up.
                            // Example: (-1,2) takes one Left step and two Top steps.
                            FarmField field = GetStartingFarmField(player);

                            int xpos = position.FieldPosX;
                            while (xpos != 0)
                            {
                                if (xpos < 0)
                                {
                                    field = player.Farm.FarmFieldBorders[field.FarmFieldBorders[BorderDirection.Left]].GetOtherFarmField(field, player.Farm.FarmFields);
                                    xpos++;
                                }
                                else
                                {
                                    field = player.Farm.FarmFieldBorders[field.FarmFieldBorders[BorderDirection.Right]].GetOtherFarmField(field, player.Farm.FarmFields);
                                    xpos--;
                                }
                            }

                            int ypos = position.FieldPosY;
                            while (ypos != 0)
                            {
                                if (ypos > 0)
                                {
                                    field = player.Farm.FarmFieldBorders[field.FarmFieldBorders[BorderDirection.Top]].GetOtherFarmField(field, player.Farm.FarmFields);
                                    ypos--;
                                }
                            }
                            // A position that already has a trough is dropped from the goal.
                            if (field.FutterTrog == true)
                            {
                                futtergoal.Positions.Remove(position);
                                futtergoal.Amount--;
                            }
                        }
                        // With every trough placed, the goal is removed and this method runs again
                        // at once so the worker still goes somewhere this call.
                        if (futtergoal.Amount == 0)
                        {
                            currentgoals.Remove(futtergoal);
                            DoPlaceWorker(game, player, messageManager);
                            return;
                        }
                        // The wood check mirrors the trough cost; for example 4 open positions
                        // need 9 wood.
                        int requiredwoody = (futtergoal.Amount - 1) * 3;
                        if (player.Farm.RessourcePool.Ressources[RessourceType.Wood] >= requiredwoody && game.ActionFields[ActionFieldType.Futtertrog].OccupiedBy == Guid.Empty)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Futtertrog);
                            return;
                        }
                        break;
                }
            }

            // Shortfalls come from the first goal that is not an Expansion. If that goal costs
            // nothing, the next such goal is used, so scoring still has a target.
            IABVAIGoal firstressourcegoal = currentgoals.FirstOrDefault(abvaiGoal => abvaiGoal.GoalType != ABVAIGoalType.Row);
            requiredreed = 0;
            requiredwood = 0;
            requiredstone = 0;
            if (firstressourcegoal != null)
            {
                GetGoalRessourceCost(game, firstressourcegoal);
                if (requiredreed == 0 && requiredstone == 0 && requiredwood == 0)
                {
                    IABVAIGoal othergoal = currentgoals.FirstOrDefault(abvaiGoal => (abvaiGoal.GoalType != ABVAIGoalType.Row && abvaiGoal != firstressourcegoal));
                    if (othergoal != null)
                    {
                        GetGoalRessourceCost(game, othergoal);
                    }
                }
            }
            // Holdings are subtracted and results clamped at zero. Example: 3 stone needed and 1
            // held leaves a shortfall of 2.
            requiredreed -= player.Farm.RessourcePool.Ressources[RessourceType.Reed];
            requiredwood -= player.Farm.RessourcePool.Ressources[RessourceType.Wood];
            requiredstone -= player.Farm.RessourcePool.Ressources[RessourceType.Stone];
            if (requiredreed < 0)
                requiredreed = 0;
            if (requiredwood < 0)
                requiredwood = 0;
            if (requiredstone < 0)
                requiredstone = 0;

            // Every free field except the two special fields is scored. A field counts only if
            // every precondition of every OnUseAction passes; actions with null Preconditions are
            // treated as unconditional.
            List<AIActionFieldValue> orderMap = new List<AIActionFieldValue>();
            foreach (KeyValuePair<ActionFieldType, ActionField> field in game.ActionFields)
            {
                if (field.Value.OccupiedBy == Guid.Empty &&
                    !(field.Key == ActionFieldType.Sondergebaeude1 || field.Key == ActionFieldType.Sondergebaeude2))
                {
                    bool enabled = true;
                    foreach (IAction action in field.Value.OnUseAction)
                    {
                        if (action.Preconditions != null)
                        {
                            foreach (IPrecondition precondition in action.Preconditions)
                            {
                                if (!PreconditionController.EvaluatePrecondition(precondition, game, player, true))
                                {
                                    enabled = false;
                                    break;
                                }
                            }
                            if (enabled == false)
                            {
                                break;
                            }
                        }
                    }
                    if (enabled == true)
                    {
                        float value = CalculateActionFieldValue(field.Key, player, game);
                        orderMap.Add(new AIActionFieldValue
                        {
                            ActionFieldType = field.Key,
                            Value = value,
                        });
                    }
                }
            }
            // Sorts by descending score, so orderMap[0] is the best. List.Sort is not stable, so
            // tied fields come out in no guaranteed order.
            orderMap.Sort((value1, value2) =>
            {
                if (value1.Value == value2.Value)
                    return 0;
                else if (value1.Value > value2.Value)
                {
                    return -1;
                }
                else
                    return 1;
            });
            messageManager.RequestPlaceWorker(player.Id, orderMap[0].ActionFieldType);
        }

        /// <summary>
        /// Writes the resource cost of one goal into the required fields. It sets only the fields
        /// the goal needs, so callers zero all three first. Row goals set nothing.
        /// </summary>
        private void GetGoalRessourceCost(Game game, IABVAIGoal firstressourcegoal)
        {
            switch (firstressourcegoal.GoalType)
            {
                case ABVAIGoalType.Borders:
                    AIBorderGoal bordergoal = (AIBorderGoal)firstressourcegoal;
                    // A border costs one wood each; exactly 3 borders also set a stone cost of 2.
                    requiredwood = bordergoal.Amount;
                    if (bordergoal.Amount == 3)
                        requiredstone = 2;
                    break;
                case ABVAIGoalType.Building:
                    AIBuildingGoal buildinggoal = (AIBuildingGoal)firstressourcegoal;
                    // Stall goals use a fixed cost of 1 reed and 3 stone.
                    if (buildinggoal.BuildingType == BuildingType.Stall)
                    {
                        requiredreed = 1;
                        requiredstone = 3;
                    }
                    else if (game.AvailableBuildings.Contains(buildinggoal.BuildingType))
                    {
                        Building building = game.AllBuildings[buildinggoal.BuildingType];
                        // An available building's cost is read from its PayRessourceAction; other
                        // build action types leave the costs at zero.
                        if (building.BuildAction.ActionType == ActionType.PayRessource)
                        {
                            PayRessourceAction ressource = (PayRessourceAction)building.BuildAction;
                            if (ressource.PayDictionary.ContainsKey(RessourceType.Reed))
                                requiredreed = ressource.PayDictionary[RessourceType.Reed];
                            if (ressource.PayDictionary.ContainsKey(RessourceType.Wood))
                                requiredwood = ressource.PayDictionary[RessourceType.Wood];
                            if (ressource.PayDictionary.ContainsKey(RessourceType.Stone))
                                requiredstone = ressource.PayDictionary[RessourceType.Stone];
                        }
                    }
                    else
                    {
                        // A building type that is no longer available gets the fixed cost of 1
                        // reed, 3 stone and 2 wood.
                        requiredreed = 1;
                        requiredstone = 3;
                        requiredwood = 2;
                    }
                    break;
                case ABVAIGoalType.Throughs:
                    AIThroughGoal throughgoal = (AIThroughGoal)firstressourcegoal;
                    // Same trough cost as in DoPlaceWorker: the first trough is free and each further
                    // one costs 3 wood.
                    requiredwood = (throughgoal.Amount - 1) * 3;
                    break;
            }
        }

        /// <summary>
        /// Works like DoBreedingPhase, but after each action. It ends the action instead of the
        /// turn, only while this player is the current player, and it never sets placinganimals
        /// itself.
        /// </summary>
        public void DoActionDone(Game game, Player player, IABVMessageManager messageManager)
        {
            if (game.MetaGameInfos.GameEnded || game.PlacingAnimals)
                return;

            Dictionary<AnimalType, int> unplacedAnimal = PlayerController.GetUnplacedAnimals(player);
            if (unplacedAnimal.Count > 0)
            {
                optimizedanimalsthisround = true;
                if (PlaceAllPossible(game, player, messageManager))
                {
                    if (OptimizeAnimals(game, player, messageManager))
                    {
                        if (game.MetaGameInfos.GameEnded)
                            return;
                        // The end-action request is sent only while it is this player's move.
                        if (game.CurrentPlayer == player.Id)
                            messageManager.RequestEndAction(player.Id);
                        placinganimals = false;
                    }
                }
            }
            else if (optimizedanimalsthisround)
            {
                if (game.MetaGameInfos.GameEnded)
                    return;
                optimizedanimalsthisround = false;
                if (game.CurrentPlayer == player.Id)
                    messageManager.RequestEndAction(player.Id);
                placinganimals = false;
            }
        }

        /// <summary>
        /// Looks for one removal that lets PlaceAllPossible seat animals better, checking each
        /// placed type in turn. It returns false right after sending a removal request. It returns
        /// true when it finds nothing to remove, and clears justremoved only after every type has
        /// been checked without a move.
        /// </summary>
        private bool OptimizeAnimals(Game game, Player player, IABVMessageManager messageManager)
        {
            Dictionary<AnimalType, int> toplace = PlayerController.GetUnplacedAnimals(player);
            bool needfreespot = false;
            foreach (AnimalType type in player.Farm.PlacedAnimals.Keys)
            {
                int spaceto = 0;
                int spacefrom = int.MaxValue;
                int toid = -1;
                int fromid = -1;
                bool specialcase = false;
                // Pasture fields are merged per pasture id. A pasture is one holding, so its
                // animal count and free room are summed over its fields.
                Dictionary<int, int> pastureoccupation = new Dictionary<int, int>();
                Dictionary<int, int> pasturecapacity = new Dictionary<int, int>();
                foreach (FarmField field in player.Farm.FarmFields.Values)
                {
                    // Fields with no capacity for this type take no part.
                    if (!field.AnimalCapacities.ContainsKey(type))
                        continue;

                    if (field.PastureId == -1)
                    {
                        if (field.CurrentAnimalsPresent.ContainsKey(type))
                        {
                            // A source is a single field holding this type that is full or one
                            // short of full, preferring the fewest animals. Example: capacity 3
                            // with 2 present is one short and qualifies.
                            if (field.CurrentAnimalsPresent[type] < spacefrom &&
                                field.AnimalCapacities[type] - field.CurrentAnimalsPresent[type] <= 1)
                            {
                                spacefrom = field.CurrentAnimalsPresent[type];
                                fromid = field.Id;
                            }
                            // The target is the single field with the most free room for this
                            // type; an empty field offers its full capacity.
                            if (field.AnimalCapacities[type] - field.CurrentAnimalsPresent[type] > spaceto)
                            {
                                spaceto = field.AnimalCapacities[type] - field.CurrentAnimalsPresent[type];
                                toid = field.Id;
                            }

                            //Fix for keeping only 1 horse in the single pasture if multiple pastures exist
                            if (!optimizeloopfailsafe && field.AnimalCapacities[type] >= 3 && field.CurrentAnimalsPresent[type] == 1 &&
                            player.Farm.PlacedAnimals[toplace.Keys.First()] > 0)
                            {
                                // On a field with capacity 3 or more, a lone animal is marked for
                                // removal when the first type waiting in toplace already has
                                // animals placed. The break stops the field scan at once.
                                fromid = field.Id;
                                needfreespot = true;
                                break;
                            }
                        }
                        else
                        {
                            if (field.AnimalCapacities[type] > spaceto)
                            {
                                spaceto = field.AnimalCapacities[type];
                                toid = field.Id;
                            }
                        }
                    }
                    else
                    {
                        if (!pastureoccupation.ContainsKey(field.PastureId))
                        {
                            pastureoccupation[field.PastureId] = 0;
                            pasturecapacity[field.PastureId] = 0;
                        }
                        if (field.CurrentAnimalsPresent.ContainsKey(type))
                        {
                            pastureoccupation[field.PastureId] += field.CurrentAnimalsPresent[type];
                            pasturecapacity[field.PastureId] += field.AnimalCapacities[type] - field.CurrentAnimalsPresent[type];
                        }
                        else
                        {
                            pasturecapacity[field.PastureId] += field.AnimalCapacities[type];
                        }
                    }
                }
                if (needfreespot)
                {
                    // The type is recorded so PlaceAllPossible does not put it straight back. One
                    // animal is removed only if more than one of the type is placed.
                    justremoved.Add(type);
                    if (game.Players[player.Id].Farm.PlacedAnimals.ContainsKey(type) &&
                        game.Players[player.Id].Farm.PlacedAnimals[type] > 1 && game.Players[player.Id].Farm.FarmFields[fromid].CurrentAnimalsPresent.ContainsKey(type) &&
                        game.Players[player.Id].Farm.FarmFields[fromid].CurrentAnimalsPresent[type] > 0)
                    {
                        messageManager.RequestRemoveAnimal(player.Id, type, fromid, 1);
                        return false;
                    }
                    return true;
                }
                //Optimize pastures
                foreach (int pastureid in pastureoccupation.Keys)
                {
                    // A nearly full pasture becomes the source instead, and specialcase records
                    // that fromid is now a pasture id.
                    if (pastureoccupation[pastureid] < spacefrom && pasturecapacity[pastureid] <= 1)
                    {
                        spacefrom = pastureoccupation[pastureid];
                        fromid = pastureid;
                        specialcase = true;
                    }
                    if (pasturecapacity[pastureid] > spaceto)
                    {
                        spaceto = pasturecapacity[pastureid];
                        toid = pastureid;
                    }
                }

                // A move only helps when the target has more room than the source holds.
                if (toid == fromid || spaceto <= spacefrom)
                {
                    continue;
                }
                if (!specialcase)
                {
                    if (game.Players[player.Id].Farm.PlacedAnimals.ContainsKey(type) &&
                        game.Players[player.Id].Farm.PlacedAnimals[type] > 1 && game.Players[player.Id].Farm.FarmFields[fromid].CurrentAnimalsPresent.ContainsKey(type))
                    {
                        // Every animal of this type on the source field is removed so placement
                        // can re-seat them. Nothing is removed if only one of the type is placed.
                        messageManager.RequestRemoveAnimal(player.Id, type, fromid, game.Players[player.Id].Farm.FarmFields[fromid].CurrentAnimalsPresent[type]);
                        return false;
                    }
                    return true;
                }
                //Special case remove the animals of one field of the pasture so they can be placed again
                foreach (int pastureid in player.Farm.Pastures[fromid].FarmFields)
                {
                    if (game.Players[player.Id].Farm.PlacedAnimals.ContainsKey(type) &&
                        game.Players[player.Id].Farm.PlacedAnimals[type] > 1 && game.Players[player.Id].Farm.FarmFields[pastureid].CurrentAnimalsPresent.ContainsKey(type) &&
                        game.Players[player.Id].Farm.FarmFields[pastureid].CurrentAnimalsPresent[type] > 0)
                    {
                        messageManager.RequestRemoveAnimal(player.Id, type, pastureid, game.Players[player.Id].Farm.FarmFields[pastureid].CurrentAnimalsPresent[type]);
                        return false;
                    }
                }
                return true;
            }
            // Every type was checked and nothing moved, so the removal record is reset.
            justremoved.Clear();
            return true;
        }

        /// <summary>
        /// Places a building just gained. It targets the Building goal for this building type, or
        /// the first goal if that is a Building goal. The goal is removed whether or not its spot
        /// is used. Failing a goal spot, the first empty field outside a pasture is used, then any
        /// empty field, and it throws when there is none.
        /// </summary>
        public virtual void DoPlaceBuilding(Game game, Player player, IABVMessageManager messageManager)
        {
            List<IABVAIGoal> currentgoals;
            if (player.Id == game.PlayerOneID)
                currentgoals = game.Player1AIGoals;
            else
                currentgoals = game.Player2AIGoals;

            // The pending action is expected to be a PlaceBuildingAction.
            PlaceBuildingAction action = (PlaceBuildingAction)game.PlayerRoundDescriptions[player.Id].ActionToComplete;
            AIBuildingGoal buildingGoal = currentgoals.FirstOrDefault(g => g.GoalType == ABVAIGoalType.Building && ((AIBuildingGoal)g).BuildingType == action.BuildingType) as AIBuildingGoal;
            if (buildingGoal != null || (currentgoals.Count > 0 && currentgoals[0].GoalType == ABVAIGoalType.Building))
            {
                if (buildingGoal == null)
                    buildingGoal = (AIBuildingGoal)currentgoals[0];

                FarmField field = GetStartingFarmField(player);
                bool didit = true;
                // Navigation counts the goal's own XPosition and YPosition down to zero, so the
                // stored coordinates are used up; the goal is removed below either way.
                while (buildingGoal.XPosition != 0)
                {
                    if (field == null)
                    {
                        didit = false;
                        break;
                    }
                    if (buildingGoal.XPosition < 0)
                    {
                        field = player.Farm.FarmFieldBorders[field.FarmFieldBorders[BorderDirection.Left]].GetOtherFarmField(field, player.Farm.FarmFields);
                        buildingGoal.XPosition++;
                    }
                    else
                    {
                        field = player.Farm.FarmFieldBorders[field.FarmFieldBorders[BorderDirection.Right]].GetOtherFarmField(field, player.Farm.FarmFields);
                        buildingGoal.XPosition--;
                    }
                }

                while (didit && buildingGoal.YPosition != 0)
                {
                    if (field == null)
                    {
                        didit = false;
                        break;
                    }
                    if (buildingGoal.YPosition > 0)
                    {
                        field = player.Farm.FarmFieldBorders[field.FarmFieldBorders[BorderDirection.Top]].GetOtherFarmField(field, player.Farm.FarmFields);
                        buildingGoal.YPosition--;
                    }
                }
                // The goal spot is used only if it was reached and holds no building.
                if (didit && field.Building == BuildingType.None)
                {
                    currentgoals.Remove(buildingGoal);
                    messageManager.RequestCompleteActionPlaceObject(player.Id, new List<int>() { field.Id });
                    return;
                }
                else
                {
                    currentgoals.Remove(buildingGoal);
                }
            }
            //Actually place the building
            foreach (KeyValuePair<int, FarmField> field in player.Farm.FarmFields)
            {
                // Fields in a pasture are avoided at first, and used only when no other empty
                // field exists.
                if (field.Value.Building == BuildingType.None && field.Value.PastureId == -1)
                {
                    messageManager.RequestCompleteActionPlaceObject(player.Id, new List<int>() { field.Key });
                    return;
                }
            }
            foreach (KeyValuePair<int, FarmField> field in player.Farm.FarmFields)
            {
                if (field.Value.Building == BuildingType.None)
                {
                    messageManager.RequestCompleteActionPlaceObject(player.Id, new List<int>() { field.Key });
                    return;
                }
            }
            throw new Exception("No field to place building");
        }

        /// <summary>
        /// When the first goal is a Borders goal, each of its positions is turned into a border id
        /// and all ids are sent in one request, and the goal is removed. Otherwise the action is
        /// finished with no borders.
        /// </summary>
        public virtual void DoPlaceBorders(Game game, Player player, IABVMessageManager messageManager)
        {
            List<IABVAIGoal> currentgoals;
            if (player.Id == game.PlayerOneID)
                currentgoals = game.Player1AIGoals;
            else
                currentgoals = game.Player2AIGoals;

            if (currentgoals.Count > 0 && currentgoals[0].GoalType == ABVAIGoalType.Borders)
            {
                AIBorderGoal bordergoal = (AIBorderGoal)currentgoals[0];
                List<int> borderids = new List<int>();
                foreach (BorderPosition position in bordergoal.BorderPositions)
                {
                    FarmField field = GetStartingFarmField(player);
                    // As in DoPlaceBuilding, the position's own coordinates are counted down while
                    // walking from the origin field.
                    while (position.FieldPosX != 0)
                    {
                        if (position.FieldPosX < 0)
                        {
                            field = player.Farm.FarmFieldBorders[field.FarmFieldBorders[BorderDirection.Left]].GetOtherFarmField(field, player.Farm.FarmFields);
                            position.FieldPosX++;
                        }
                        else
                        {
                            field = player.Farm.FarmFieldBorders[field.FarmFieldBorders[BorderDirection.Right]].GetOtherFarmField(field, player.Farm.FarmFields);
                            position.FieldPosX--;
                        }
                    }
                    while (position.FieldPosY != 0)
                    {
                        if (position.FieldPosY > 0)
                        {
                            field = player.Farm.FarmFieldBorders[field.FarmFieldBorders[BorderDirection.Top]].GetOtherFarmField(field, player.Farm.FarmFields);
                            position.FieldPosY--;
                        }
                    }
                    // The field's border on the requested side gives the id to place.
                    borderids.Add(field.FarmFieldBorders[position.BorderDirection]);
                }
                currentgoals.Remove(bordergoal);
                messageManager.RequestCompleteActionPlaceObject(player.Id, borderids);
            }
            else
            {
                messageManager.RequestCompleteActionDone(player.Id);
            }
        }

        /// <summary>
        /// Uses the direction of the first Expansion goal and removes it; without one, it expands
        /// Left.
        /// </summary>
        public virtual void DoEarnFarmField(Game game, Player player, IABVMessageManager messageManager)
        {
            List<IABVAIGoal> currentgoals;
            if (player.Id == game.PlayerOneID)
                currentgoals = game.Player1AIGoals;
            else
                currentgoals = game.Player2AIGoals;

            AIRowGoal rowgoal = currentgoals.FirstOrDefault(g => g.GoalType == ABVAIGoalType.Row) as AIRowGoal;
            if (rowgoal != null)
            {
                currentgoals.Remove(rowgoal);
                messageManager.RequestCompleteActionDirection(player.Id, rowgoal.Direction);
            }
            else
            {
                messageManager.RequestCompleteActionDirection(player.Id, BorderDirection.Left);
            }
        }

        /// <summary>
        /// Places troughs. With a Throughs goal it places on that goal's positions, up to what the
        /// action allows. Otherwise it places on the field with the most room for each animal type
        /// that needs space, or on the field chosen by CalcluateAnimalOpenSpaces, or finishes with
        /// no trough.
        /// </summary>
        public void DoPlaceFutterTrog(Game game, Player player, IABVMessageManager messageManager)
        {
            List<IABVAIGoal> currentgoals;
            if (player.Id == game.PlayerOneID)
                currentgoals = game.Player1AIGoals;
            else
                currentgoals = game.Player2AIGoals;

            List<int> fields = new List<int>();
            AIThroughGoal throughgoal = currentgoals.FirstOrDefault(g => g.GoalType == ABVAIGoalType.Throughs) as AIThroughGoal;
            if (throughgoal != null)
            {
                int addedfields = 0;
                int maxaddable = 1;
                // A repeatable action allows one trough plus one per 3 wood; for example 7 wood
                // allows 3.
                if (game.PlayerRoundDescriptions[player.Id].ActionToComplete.Repeatable)
                    maxaddable = 1 + (player.Farm.RessourcePool.Ressources[RessourceType.Wood] / 3);

                foreach (BorderPosition position in throughgoal.Positions)
                {
                    FarmField field = GetStartingFarmField(player);
                    // Unlike DoPlaceWorker, the walk uses local copies, so the goal's stored
                    // coordinates stay intact.
                    int xpos = position.FieldPosX;
                    bool didit = true;
                    while (xpos != 0)
                    {
                        if (field == null)
                        {
                            // A position that cannot be reached is counted as handled, so a goal
                            // holding such a position can still be removed below.
                            addedfields++;
                            didit = false;
                            break;
                        }
                        if (xpos < 0)
                        {
                            field = player.Farm.FarmFieldBorders[field.FarmFieldBorders[BorderDirection.Left]].GetOtherFarmField(field, player.Farm.FarmFields);
                            xpos++;
                        }
                        else
                        {
                            field = player.Farm.FarmFieldBorders[field.FarmFieldBorders[BorderDirection.Right]].GetOtherFarmField(field, player.Farm.FarmFields);
                            xpos--;
                        }
                    }

                    int ypos = position.FieldPosY;
                    while (ypos != 0 && didit)
                    {
                        if (field == null)
                        {
                            addedfields++;
                            didit = false;
                            break;
                        }
                        if (ypos > 0)
                        {
                            field = player.Farm.FarmFieldBorders[field.FarmFieldBorders[BorderDirection.Top]].GetOtherFarmField(field, player.Farm.FarmFields);
                            ypos--;
                        }
                    }

                    // Fields that already have a trough are passed over and not counted.
                    if (didit && !field.FutterTrog)
                    {
                        fields.Add(field.Id);
                        addedfields++;
                        if (addedfields == maxaddable)
                            break;
                    }
                }
                // The goal is removed only when every position was handled this time. Example:
                // Amount 3 with 3 wood on a repeatable action allows 2, so the goal stays.
                if (addedfields == throughgoal.Amount)
                    currentgoals.Remove(throughgoal);
                messageManager.RequestCompleteActionPlaceObject(player.Id, fields);
            }
            else
            {
                fields.Clear();
                if (needhorseplace)
                {
                    int spacemax = 0;
                    int toid = -1;
                    foreach (FarmField a in player.Farm.FarmFields.Values)
                    {
                        int space = 0;
                        // && binds tighter than ||, so a field is skipped if it has a trough, or
                        // if it has capacities but none for horses. A field with no capacities is
                        // counted as 1 space.
                        if (a.AnimalCapacities.Count > 0 && !a.AnimalCapacities.ContainsKey(AnimalType.Horse) || a.FutterTrog)
                            continue;
                        if (a.AnimalCapacities.Count > 0)
                            space = a.AnimalCapacities[AnimalType.Horse];
                        else
                            space = 1;
                        // A pasture field's space is multiplied by the number of fields in its
                        // pasture, which favours large pastures.
                        if (a.PastureId != -1)
                        {
                            space *= player.Farm.Pastures[a.PastureId].FarmFields.Count;
                        }
                        if (space > spacemax)
                        {
                            spacemax = space;
                            toid = a.Id;
                        }
                    }
                    if (toid != -1)
                        fields.Add(toid);
                }
                // Sends now when at least one field is chosen and the action is not repeatable, or
                // when the wood cannot pay 3 per chosen field. Example: 1 field and 2 wood sends
                // it. Otherwise the next type may add a field.
                if (!(fields.Count <= 0 || game.PlayerRoundDescriptions[player.Id].ActionToComplete.Repeatable) ||
                    player.Farm.RessourcePool.Ressources[RessourceType.Wood] < fields.Count * 3)
                {
                    messageManager.RequestCompleteActionPlaceObject(player.Id, fields);
                    return;
                }

                if (needcowplace)
                {
                    int spacemax = 0;
                    int toid = -1;
                    foreach (FarmField a in player.Farm.FarmFields.Values)
                    {
                        int space = 0;
                        if (a.AnimalCapacities.Count > 0 && !a.AnimalCapacities.ContainsKey(AnimalType.Cow) || a.FutterTrog)
                            continue;
                        if (a.AnimalCapacities.Count > 0)
                            space = a.AnimalCapacities[AnimalType.Cow];
                        else
                            space = 1;
                        if (a.PastureId != -1)
                        {
                            space *= player.Farm.Pastures[a.PastureId].FarmFields.Count;
                        }
                        if (space > spacemax)
                        {
                            spacemax = space;
                            toid = a.Id;
                        }
                    }
                    if (toid != -1)
                        fields.Add(toid);
                }
                if (!(fields.Count <= 0 || game.PlayerRoundDescriptions[player.Id].ActionToComplete.Repeatable) ||
                    player.Farm.RessourcePool.Ressources[RessourceType.Wood] < fields.Count * 3)
                {
                    messageManager.RequestCompleteActionPlaceObject(player.Id, fields);
                    return;
                }

                if (needpigplace)
                {
                    int spacemax = 0;
                    int toid = -1;
                    foreach (FarmField a in player.Farm.FarmFields.Values)
                    {
                        int space = 0;
                        if (a.AnimalCapacities.Count > 0 && !a.AnimalCapacities.ContainsKey(AnimalType.Pig) || a.FutterTrog)
                            continue;
                        if (a.AnimalCapacities.Count > 0)
                            space = a.AnimalCapacities[AnimalType.Pig];
                        else
                            space = 1;
                        if (a.PastureId != -1)
                        {
                            space *= player.Farm.Pastures[a.PastureId].FarmFields.Count;
                        }
                        if (space > spacemax)
                        {
                            spacemax = space;
                            toid = a.Id;
                        }
                    }
                    if (toid != -1)
                        fields.Add(toid);
                }
                if (!(fields.Count <= 0 || game.PlayerRoundDescriptions[player.Id].ActionToComplete.Repeatable) ||
                    player.Farm.RessourcePool.Ressources[RessourceType.Wood] < fields.Count * 3)
                {
                    messageManager.RequestCompleteActionPlaceObject(player.Id, fields);
                    return;
                }

                if (needsheepplace)
                {
                    int spacemax = 0;
                    int toid = -1;
                    foreach (FarmField a in player.Farm.FarmFields.Values)
                    {
                        int space = 0;
                        if (a.AnimalCapacities.Count > 0 && !a.AnimalCapacities.ContainsKey(AnimalType.Sheep) || a.FutterTrog)
                            continue;
                        if (a.AnimalCapacities.Count > 0)
                            space = a.AnimalCapacities[AnimalType.Sheep];
                        else
                            space = 1;
                        if (a.PastureId != -1)
                        {
                            space *= player.Farm.Pastures[a.PastureId].FarmFields.Count;
                        }
                        if (space > spacemax)
                        {
                            spacemax = space;
                            toid = a.Id;
                        }
                    }
                    if (toid != -1)
                        fields.Add(toid);
                }
                // Sheep come last, so anything chosen by now is sent.
                if (fields.Count > 0)
                {
                    messageManager.RequestCompleteActionPlaceObject(player.Id, fields);
                    return;
                }

                // With no need flags set, the space totals are recalculated and the trough goes to
                // bestFutterTrogId if one exists.
                CalcluateAnimalOpenSpaces(player);
                if (bestFutterTrogId != -1)
                {
                    messageManager.RequestCompleteActionPlaceObject(player.Id, new List<int>() { bestFutterTrogId });
                    return;
                }
                else
                    messageManager.RequestCompleteActionDone(player.Id);
            }
        }

        /// <summary>
        /// Upgrades the first Stall found. If the first Building goal is a Stallung or
        /// Liegestallung, that goal is removed as done.
        /// </summary>
        public void DoUpgradeStall(Game game, Player player, IABVMessageManager messageManager)
        {
            List<IABVAIGoal> currentgoals;
            if (player.Id == game.PlayerOneID)
                currentgoals = game.Player1AIGoals;
            else
                currentgoals = game.Player2AIGoals;

            foreach (KeyValuePair<int, FarmField> field in player.Farm.FarmFields)
            {
                if (field.Value.Building == BuildingType.Stall)
                {
                    messageManager.RequestCompleteActionPlaceObject(player.Id, new List<int>() { field.Key });
                    AIBuildingGoal buildg = currentgoals.FirstOrDefault(g => g.GoalType == ABVAIGoalType.Building) as AIBuildingGoal;
                    if (buildg != null)
                    {
                        if (buildg.BuildingType == BuildingType.Stallung || buildg.BuildingType == BuildingType.Liegestallung)
                            currentgoals.Remove(buildg);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Pays with whichever of wood or stone the player holds more of; a tie pays with wood.
        /// </summary>
        public void DoPayRessource(Game game, Player player, int amount, IABVMessageManager messageManager)
        {
            if (player.Farm.RessourcePool.Ressources[RessourceType.Wood] >= player.Farm.RessourcePool.Ressources[RessourceType.Stone])
                messageManager.RequestCompleteActionChooseRessource(player.Id, RessourceType.Wood);
            else
                messageManager.RequestCompleteActionChooseRessource(player.Id, RessourceType.Stone);
            return;
        }

        /// <summary>
        /// Chooses which special building to buy. It picks Liegestallung when DoPlaceWorker left
        /// needfreespace above zero. Otherwise it tries the first Building goal that is not a Stall
        /// or Stallung, defaulting to Lagerstaette, then any affordable available building other
        /// than Hofladen. When nothing is affordable, no request is sent.
        /// </summary>
        public virtual void DoChooseSpecialBuilding(Game game, Player player, IABVMessageManager messageManager)
        {
            List<IABVAIGoal> currentgoals;
            if (player.Id == game.PlayerOneID)
                currentgoals = game.Player1AIGoals;
            else
                currentgoals = game.Player2AIGoals;

            if (needfreespace > 0)
            {
                messageManager.RequestCompleteActionChooseBuilding(player.Id, BuildingType.Liegestallung);
                return;
            }

            // When no such goal exists, buildinggoal stays null and the Lagerstaette default is
            // used.
            AIBuildingGoal buildinggoal = (AIBuildingGoal)currentgoals.FirstOrDefault(g => g.GoalType == ABVAIGoalType.Building && ((AIBuildingGoal)g).BuildingType != BuildingType.Stall && ((AIBuildingGoal)g).BuildingType != BuildingType.Stallung);
            BuildingType type = BuildingType.Lagerstaette;
            if (buildinggoal != null)
                type = buildinggoal.BuildingType;

            if (game.AvailableBuildings.Contains(type))
            {
                Building building = game.AllBuildings[type];
                bool hasenough = true;
                foreach (IPrecondition precondition in building.BuildAction.Preconditions)
                {
                    // Affordability follows the same rule as CanBuySpecial: every precondition
                    // passes and none is RowEmptySpace.
                    if (!PreconditionController.EvaluatePrecondition(precondition, game, player, true) ||
                    precondition.PreconditionType == PreconditionType.RowEmptySpace)
                        hasenough = false;
                }
                if (hasenough)
                {
                    // Only a Lagerstaette choice, or a Blockhuette that came from a goal, removes
                    // the goal here.
                    if (type == BuildingType.Lagerstaette || (type == BuildingType.Blockhuette && buildinggoal != null))
                        currentgoals.Remove(buildinggoal);
                    messageManager.RequestCompleteActionChooseBuilding(player.Id, type);
                    return;
                }
            }
            foreach (BuildingType t in game.AvailableBuildings)
            {
                if (t == BuildingType.Hofladen)
                    continue;
                Building building = game.AllBuildings[t];
                bool hasenough = true;
                foreach (IPrecondition precondition in building.BuildAction.Preconditions)
                {
                    if (!PreconditionController.EvaluatePrecondition(precondition, game, player, true) ||
                    precondition.PreconditionType == PreconditionType.RowEmptySpace)
                        hasenough = false;
                }
                if (hasenough)
                {
                    if (type == BuildingType.Lagerstaette || (type == BuildingType.Blockhuette && buildinggoal != null))
                        currentgoals.Remove(buildinggoal);
                    messageManager.RequestCompleteActionChooseBuilding(player.Id, t);
                    break;
                }
            }
        }

        /// <summary>
        /// Picks the offered type the player owns fewest of, ignoring types owned zero, which helps
        /// complete a pair. If none is owned, it takes the first offered type.
        /// </summary>
        public virtual void DoPlayerEarnChosenAnimal(Game game, Player player, List<AnimalType> animalTypes, IABVMessageManager messageManager)
        {
            int fewestanimals = int.MaxValue;
            AnimalType targettype = AnimalType.None;
            foreach (AnimalType type in animalTypes)
            {
                if (player.Farm.RessourcePool.Animals[type] < fewestanimals && player.Farm.RessourcePool.Animals[type] != 0)
                {
                    fewestanimals = player.Farm.RessourcePool.Animals[type];
                    targettype = type;
                }
            }
            if (targettype == AnimalType.None)
                targettype = animalTypes[0];
            messageManager.RequestCompleteActionChooseAnimal(player.Id, targettype);
        }

        /// <summary>
        /// Upgrades the first Wohnhuette found; if there is none, no request is sent.
        /// </summary>
        public void DoUpgradeWohnhuette(Game game, Player player, IABVMessageManager messageManager)
        {
            foreach (KeyValuePair<int, FarmField> field in player.Farm.FarmFields)
            {
                if (field.Value.Building == BuildingType.Wohnhuette)
                {
                    messageManager.RequestCompleteActionPlaceObject(player.Id, new List<int>() { field.Key });
                    break;
                }
            }
        }

        /// <summary>
        /// Pays with the offered type the player owns most of, with ties going to the earlier type.
        /// If none is owned, AnimalType.None is sent.
        /// </summary>
        public void DoPlayerPayChosenAnimal(Game data, Player player, List<AnimalType> animalTypes, IABVMessageManager messageManager)
        {
            AnimalType targettype = AnimalType.None;
            int count = 0;
            foreach (AnimalType type in animalTypes)
            {
                if (player.Farm.RessourcePool.Animals[type] > count)
                {
                    count = player.Farm.RessourcePool.Animals[type];
                    targettype = type;
                }
            }
            messageManager.RequestCompleteActionChooseAnimal(player.Id, targettype);
        }
    }
}

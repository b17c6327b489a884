/*
 * Chooses moves for one computer player. DoPlaceWorker recomputes three progress flags from the
 * player's farm around the starting field. It then rewrites building goals whose building is gone
 * from the supply. After that it follows a scripted choice of action fields in rounds 0 and 1, and
 * from round 2 it uses either scripted choices or the inherited template logic. The overrides for
 * placing a building, placing borders, earning a farm field, choosing a special building and
 * choosing an animal read the same flags: they answer with fixed positions until a step is done,
 * then defer to the base class. Every choice is sent as a request through the message manager
 * rather than applied to the game directly.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.ABV.Model;
using garvoVo.Logic.ABV.Controllers;
using garvoVo.Logic.ABV.AI.AIGoals;
using garvoVo.BaseLogic.BaseModel;

namespace garvoVo.Logic.ABV.AI
{
    /// <summary>
    /// A template AI that plays a hard-coded opening on the player's farm and hands over to the
    /// inherited template logic from round 2, once the field two above the starting field has a
    /// building.
    /// </summary>
    public class ABVHannoAI : ABVTemplateAI
    {
        /// <summary>
        /// Only DoPlaceWorker writes these flags, so the other overrides below act on the farm as
        /// it stood when DoPlaceWorker last ran.
        /// </summary>
        private bool erweiterungdone = false, stallplaced = false, borderplaced = false;

        public ABVHannoAI() : base()
        {
            // One plan made of four steps joined by ActionDelimiter: a Border step with six
            // entries whose first coordinate is -1, an expansion to the left, a Schutzhuette at
            // -2,0, and a Border step with three entries at -2. DoPlaceWorker rebuilds the same
            // string as one of the two plans it can pass to InitializeGoals.
            templates = new[] { "Border_-1,0,b/-1,0,l/-1,0,t/-1,1,l/-1,2,l/-1,2,t" + ActionDelimiter +
                "Expansion_l" + ActionDelimiter + "Structure_-2,0,Schutzhuette" + ActionDelimiter +
                "Border_-2,1,l/-2,2,l/-2,2,t" };
        }

        public override void DoPlaceWorker(Game game, Player player, IABVMessageManager messageManager)
        {
            // Each player has its own goal list on game; the goal rewrites and InitializeGoals
            // below act on the list for this player.
            List<IABVAIGoal> goals;
            if (player.Id == game.PlayerOneID)
            {
                goals = game.Player1AIGoals;
            }
            else
            {
                goals = game.Player2AIGoals;
            }

            // Expansion counts as done once the starting field has a left neighbour, which is the
            // side DoEarnFarmField asks for.
            erweiterungdone = (GetStartingFarmField(player).LeftNeighbour(player.Farm) != null);
            // Tests the field two steps up from the starting field, the same field DoPlaceBuilding
            // targets; any building there sets the flag, not only a stall.
            stallplaced = (GetStartingFarmField(player).TopNeighbour(player.Farm).TopNeighbour(player.Farm).Building != BuildingType.None);
            // Looks up the left border of the field one step up by its index in the farm's border
            // table; DoPlaceBorders places this border together with the right one.
            borderplaced = player.Farm.FarmFieldBorders[GetStartingFarmField(player).TopNeighbour(player.Farm).FarmFieldBorders[BorderDirection.Left]].Occupied;


            // Once no Schutzhuette is left, each Schutzhuette building goal is redirected: to a
            // Lagerstaette while the farm has no stall built and a Lagerstaette is still
            // available, otherwise to a stall.
            if (!game.AvailableBuildings.Contains(BuildingType.Schutzhuette))
            {
                foreach (var goal in goals)
                {
                    if (goal.GoalType == ABVAIGoalType.Building)
                    {
                        var bGoal = (AIBuildingGoal)goal;
                        if (bGoal.BuildingType == BuildingType.Schutzhuette)
                        {
                            if (player.Farm.StallBuilt <= 0 && game.AvailableBuildings.Contains(BuildingType.Lagerstaette))
                            {
                                bGoal.BuildingType = BuildingType.Lagerstaette;
                            }
                            else
                            {
                                bGoal.BuildingType = BuildingType.Stall;
                            }
                        }
                    }
                }
            }
            // Runs after the block above, so a goal that block set to Lagerstaette is only kept
            // when Lagerstaette is available. Any Lagerstaette goal with none left becomes a
            // stall.
            if (!game.AvailableBuildings.Contains(BuildingType.Lagerstaette))
            {
                foreach (var goal in goals)
                {
                    if (goal.GoalType == ABVAIGoalType.Building)
                    {
                        var bGoal = (AIBuildingGoal)goal;
                        if (bGoal.BuildingType == BuildingType.Lagerstaette)
                        {
                            bGoal.BuildingType = BuildingType.Stall;
                        }
                    }
                }
            }
            // Round 0 is a fixed opening keyed on ActionsLeft, from 3 down to 1; for any other
            // count no request is sent.
            if (game.CurrentRound == 0)
            {
                if (player.ActionsLeft == 3)
                {
                    if (game.ActionFields[ActionFieldType.Baustoffe].OccupiedBy == Guid.Empty)
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Baustoffe);

                    }
                    else
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Holz3);

                    }

                }
                else if (player.ActionsLeft == 2)
                {
                    // Second worker: with any reed the order is Stein2, Holz3, then Erweitern.
                    // Without reed, Holz3 is skipped and the exception below fires if Stein2 and
                    // Erweitern are both taken.
                    if (player.Farm.RessourcePool.Ressources[RessourceType.Reed] > 0)
                    {
                        if (game.ActionFields[ActionFieldType.Stein2].OccupiedBy == Guid.Empty)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Stein2);

                        }
                        else if (game.ActionFields[ActionFieldType.Holz3].OccupiedBy == Guid.Empty)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Holz3);

                        }
                        else
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Erweitern);

                        }
                    }
                    else
                    {
                        if (game.ActionFields[ActionFieldType.Stein2].OccupiedBy == Guid.Empty)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Stein2);

                        }
                        else if (game.ActionFields[ActionFieldType.Erweitern].OccupiedBy == Guid.Empty)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Erweitern);

                        }
                        else
                        {
                            throw new Exception("Shouldn't get here");
                        }
                    }
                }
                else if (player.ActionsLeft == 1)
                {
                    // Last worker with reed: if none of the five fields below is free, no request
                    // is sent.
                    if (player.Farm.RessourcePool.Ressources[RessourceType.Reed] > 0)
                    {
                        // With reed and no free Mauern, a free Stallbau is tried when stone is at
                        // least 3 before wood or expansion.
                        if (game.ActionFields[ActionFieldType.Mauern].OccupiedBy == Guid.Empty)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Mauern);

                        }
                        else if (player.Farm.RessourcePool.Ressources[RessourceType.Stone] > 2 && game.ActionFields[ActionFieldType.Stallbau].OccupiedBy == Guid.Empty)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Stallbau);

                        }
                        else if (game.ActionFields[ActionFieldType.Holz3].OccupiedBy == Guid.Empty)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Holz3);

                        }

                        else if (game.ActionFields[ActionFieldType.Erweitern].OccupiedBy == Guid.Empty)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Erweitern);

                        }
                        else if (game.ActionFields[ActionFieldType.StartspielerHolz].OccupiedBy == Guid.Empty)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.StartspielerHolz);

                        }
                    }
                    else
                    {

                        // Without reed, stone of at least 2 puts StartspielerHolz ahead of Mauern;
                        // with less stone it is tried only after Mauern. Example: with stone 2 and
                        // both fields free this takes StartspielerHolz, while stone 1 gives
                        // Mauern.
                        if (player.Farm.RessourcePool.Ressources[RessourceType.Stone] > 1 && game.ActionFields[ActionFieldType.StartspielerHolz].OccupiedBy == Guid.Empty)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.StartspielerHolz);
                        }
                        else if (game.ActionFields[ActionFieldType.Mauern].OccupiedBy == Guid.Empty)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Mauern);

                        }
                        else if (game.ActionFields[ActionFieldType.StartspielerHolz].OccupiedBy == Guid.Empty)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.StartspielerHolz);

                        }
                        else if (game.ActionFields[ActionFieldType.Erweitern].OccupiedBy == Guid.Empty)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Erweitern);

                        }
                        else
                        {
                            throw new Exception("Shouldn't get here");
                        }
                    }
                }
            }
            else if (game.CurrentRound == 1)
            {
                // An unfinished expansion comes first in round 1 and ends the call once requested.
                // If Erweitern and StartspielerHolz are both taken, control falls through to the
                // choices below.
                if (!erweiterungdone)
                {
                    if (game.ActionFields[ActionFieldType.Erweitern].OccupiedBy == Guid.Empty)
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Erweitern);
                        return;
                    }
                    else if (game.ActionFields[ActionFieldType.StartspielerHolz].OccupiedBy == Guid.Empty)
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.StartspielerHolz);
                        return;
                    }
                }
                // With the building in place, Mauern is wanted only while the left border is still
                // open, StartspielerHolz only for the last worker, and otherwise the worker goes
                // to an animal field.
                if (stallplaced)
                {
                    if (game.ActionFields[ActionFieldType.Mauern].OccupiedBy == Guid.Empty && !borderplaced)
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Mauern);
                    }
                    else if (game.ActionFields[ActionFieldType.Erweitern].OccupiedBy == Guid.Empty && !erweiterungdone)
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Erweitern);
                    }
                    else if (player.ActionsLeft == 1 && game.ActionFields[ActionFieldType.StartspielerHolz].OccupiedBy == Guid.Empty)
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.StartspielerHolz);
                    }
                    else
                    {
                        DoFirstRoundAnimals(game, player, messageManager);
                    }
                }
                else
                {
                    // Without the building the order is: Stallbau (reed 1+, stone 3+), Mauern, a
                    // Sondergebaeude field for a Schutzhuette (stone 1+, wood 2+), the same for a
                    // Lagerstaette (reed 1+, wood 2+), then raw-material fields. Example: reed 0,
                    // stone 2, wood 1 with Mauern taken skips every building branch and takes
                    // Baustoffe if it is free, since stone is above 1 and reed is 0.
                    if (player.Farm.RessourcePool.Ressources[RessourceType.Reed] > 0 && player.Farm.RessourcePool.Ressources[RessourceType.Stone] > 2 && game.ActionFields[ActionFieldType.Stallbau].OccupiedBy == Guid.Empty)
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Stallbau);

                    }
                    else if (game.ActionFields[ActionFieldType.Mauern].OccupiedBy == Guid.Empty && !borderplaced)
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Mauern);
                    }
                    else if (player.Farm.RessourcePool.Ressources[RessourceType.Stone] > 0 && player.Farm.RessourcePool.Ressources[RessourceType.Wood] > 1 && game.ActionFields[ActionFieldType.Sondergebaeude1].OccupiedBy == Guid.Empty && game.AvailableBuildings.Contains(BuildingType.Schutzhuette))
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Sondergebaeude1);
                    }
                    else if (player.Farm.RessourcePool.Ressources[RessourceType.Stone] > 0 && player.Farm.RessourcePool.Ressources[RessourceType.Wood] > 1 && game.ActionFields[ActionFieldType.Sondergebaeude2].OccupiedBy == Guid.Empty && game.AvailableBuildings.Contains(BuildingType.Schutzhuette))
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Sondergebaeude2);
                    }
                    else if (player.Farm.RessourcePool.Ressources[RessourceType.Reed] > 0 && player.Farm.RessourcePool.Ressources[RessourceType.Wood] > 1 && game.ActionFields[ActionFieldType.Sondergebaeude1].OccupiedBy == Guid.Empty && game.AvailableBuildings.Contains(BuildingType.Lagerstaette))
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Sondergebaeude1);
                    }
                    else if (player.Farm.RessourcePool.Ressources[RessourceType.Reed] > 0 && player.Farm.RessourcePool.Ressources[RessourceType.Wood] > 1 && game.ActionFields[ActionFieldType.Sondergebaeude2].OccupiedBy == Guid.Empty && game.AvailableBuildings.Contains(BuildingType.Lagerstaette))
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Sondergebaeude2);
                    }
                    else if (game.ActionFields[ActionFieldType.Baustoffe].OccupiedBy == Guid.Empty && player.Farm.RessourcePool.Ressources[RessourceType.Stone] > 1 && player.Farm.RessourcePool.Ressources[RessourceType.Reed] == 0)
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Baustoffe);
                    }
                    else if (game.ActionFields[ActionFieldType.Holz3].OccupiedBy == Guid.Empty && player.Farm.RessourcePool.Ressources[RessourceType.Wood] < 2)
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Holz3);
                    }
                    else if (game.ActionFields[ActionFieldType.Stein2].OccupiedBy == Guid.Empty)
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Stein2);

                    }
                    else if (game.ActionFields[ActionFieldType.Dorfteich].OccupiedBy == Guid.Empty)
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Dorfteich);

                    }
                    else
                    {
                        throw new Exception("Shouldn't get here");
                    }
                }
            }
            else if (game.CurrentRound > 1)
            {
                // From round 2, the script only drives choices while the building two above the
                // starting field is missing. Once it is there, a pending expansion and pending
                // border steps are tried, and then the template takes over.
                if (stallplaced)
                {
                    if (!erweiterungdone && game.ActionFields[ActionFieldType.Erweitern].OccupiedBy == Guid.Empty)
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Erweitern);
                        return;
                    }
                    else if (!borderplaced)
                    {
                        // Zaeune needs wood of 2 or more and Holz3 is taken when wood is below 2,
                        // so at most one of the two wood tests holds. If Mauern and both of these
                        // fail, control falls through to the template.
                        if (game.ActionFields[ActionFieldType.Mauern].OccupiedBy == Guid.Empty)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Mauern);
                            return;
                        }
                        else if (player.Farm.RessourcePool.Ressources[RessourceType.Wood] > 1 && game.ActionFields[ActionFieldType.Zaeune].OccupiedBy == Guid.Empty)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Zaeune);
                            return;
                        }
                        else if (player.Farm.RessourcePool.Ressources[RessourceType.Wood] < 2 && game.ActionFields[ActionFieldType.Holz3].OccupiedBy == Guid.Empty)
                        {
                            messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Holz3);
                            return;
                        }

                    }
                    // A fresh plan is loaded only when the goal list is empty and the round is
                    // before 4; from round 4 an empty list reaches base.DoPlaceWorker unchanged.
                    if (goals.Count == 0 && game.CurrentRound < 4)
                    {
                        // The left-expansion plan is chosen when more than one earnable farm field
                        // remains, or when exactly one remains and this player is start player and
                        // already holds StartspielerHolz. Otherwise the plan builds the
                        // Schutzhuette at 1,0 with borders on its right and has no expansion step.
                        // Example: EarnFarmFieldsLeft of 1 with another player as start player
                        // gives the second plan.
                        if (game.EarnFarmFieldsLeft > 1 || ((game.EarnFarmFieldsLeft == 1) && (game.StartPlayer == player.Id && game.ActionFields[ActionFieldType.StartspielerHolz].OccupiedBy == player.Id)))
                        {
                            InitializeGoals(goals, "Border_-1,0,b/-1,0,l/-1,0,t/-1,1,l/-1,2,l/-1,2,t" + ActionDelimiter +
                                "Expansion_l" + ActionDelimiter + "Structure_-2,0,Schutzhuette" + ActionDelimiter +
                                "Border_-2,1,l/-2,2,l/-2,2,t");

                        }
                        else
                        {
                            InitializeGoals(goals, "Border_-1,0,b/-1,0,l/-1,0,t/-1,1,l/-1,2,l/-1,2,t" + ActionDelimiter +
                            "Structure_1,0,Schutzhuette" + ActionDelimiter +
                            "Border_1,1,r/1,2,r/1,2,t");
                                
                        }

                    }
                    // Runs whether or not a plan was just loaded, so the inherited logic works
                    // from whatever goals the list holds.
                    base.DoPlaceWorker(game, player, messageManager);
                }
                else
                {
                    // Before the building exists, rounds 2 and later follow a shorter list than
                    // round 1: it has no Mauern, no Lagerstaette route and no Holz3 or Dorfteich.
                    // Stein1 is taken only when it holds at least 2 stone.
                    if (player.Farm.RessourcePool.Ressources[RessourceType.Reed] > 0 && player.Farm.RessourcePool.Ressources[RessourceType.Stone] > 2 && game.ActionFields[ActionFieldType.Stallbau].OccupiedBy == Guid.Empty)
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Stallbau);

                    }
                    else if (player.Farm.RessourcePool.Ressources[RessourceType.Stone] > 0 && player.Farm.RessourcePool.Ressources[RessourceType.Wood] > 1 && game.AvailableBuildings.Contains(BuildingType.Schutzhuette) && game.ActionFields[ActionFieldType.Sondergebaeude1].OccupiedBy == Guid.Empty)
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Sondergebaeude1);

                    }
                    else if (player.Farm.RessourcePool.Ressources[RessourceType.Stone] > 0 && player.Farm.RessourcePool.Ressources[RessourceType.Wood] > 1 && game.AvailableBuildings.Contains(BuildingType.Schutzhuette) && game.ActionFields[ActionFieldType.Sondergebaeude2].OccupiedBy == Guid.Empty)
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Sondergebaeude2);

                    }
                    else if (game.ActionFields[ActionFieldType.Baustoffe].OccupiedBy == Guid.Empty && player.Farm.RessourcePool.Ressources[RessourceType.Stone] > 1 && player.Farm.RessourcePool.Ressources[RessourceType.Reed] == 0)
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Baustoffe);
                    }
                    else if (game.ActionFields[ActionFieldType.Stein2].OccupiedBy == Guid.Empty)
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Stein2);
                    }
                    else if (game.ActionFields[ActionFieldType.Stein1].OccupiedBy == Guid.Empty && game.ActionFields[ActionFieldType.Stein1].RessourcePool.Ressources[RessourceType.Stone] > 1)
                    {
                        messageManager.RequestPlaceWorker(player.Id, ActionFieldType.Stein1);
                    }
                    else
                    {
                        throw new Exception("Shouldn't get here");
                    }
                }
            }
        }

        /// <summary>
        /// Picks an animal field for a round 1 worker. The first three tests look only at the
        /// animals waiting on each field, and occupancy is checked only in the fallback to the
        /// first two fields. If both of those are taken, it throws.
        /// </summary>
        private void DoFirstRoundAnimals(Game game, Player player, IABVMessageManager messageManager)
        {
            if (game.ActionFields[ActionFieldType.PferdeundSchafzucht].RessourcePool.Animals[AnimalType.Sheep] > 0)
            {
                messageManager.RequestPlaceWorker(player.Id, ActionFieldType.PferdeundSchafzucht);
            }
            else if (game.ActionFields[ActionFieldType.RinderundSchweinezucht].RessourcePool.Animals[AnimalType.Pig] > 0)
            {
                messageManager.RequestPlaceWorker(player.Id, ActionFieldType.RinderundSchweinezucht);
            }
            else if (game.ActionFields[ActionFieldType.SchweizeundSchafzucht].RessourcePool.Animals[AnimalType.Sheep] > 0)
            {
                messageManager.RequestPlaceWorker(player.Id, ActionFieldType.SchweizeundSchafzucht);
            }
            else if (game.ActionFields[ActionFieldType.PferdeundSchafzucht].OccupiedBy == Guid.Empty)
            {
                messageManager.RequestPlaceWorker(player.Id, ActionFieldType.PferdeundSchafzucht);
            }
            else if (game.ActionFields[ActionFieldType.RinderundSchweinezucht].OccupiedBy == Guid.Empty)
            {
                messageManager.RequestPlaceWorker(player.Id, ActionFieldType.RinderundSchweinezucht);
            }
            else
            {
                throw new Exception("Can't find animal");
            }
        }

        /// <summary>
        /// While the stall flag is unset, the building goes on the field two steps up from the
        /// starting field, reached by crossing the top border twice, and that field's id is the
        /// only one sent. Otherwise the template decides.
        /// </summary>
        public override void DoPlaceBuilding(Game game, Player player, IABVMessageManager messageManager)
        {
            if (!stallplaced)
            {
                var ff = GetStartingFarmField(player);
                ff = player.Farm.FarmFieldBorders[ff.FarmFieldBorders[BorderDirection.Top]].GetOtherFarmField(ff, player.Farm.FarmFields);
                ff = player.Farm.FarmFieldBorders[ff.FarmFieldBorders[BorderDirection.Top]].GetOtherFarmField(ff, player.Farm.FarmFields);
                messageManager.RequestCompleteActionPlaceObject(player.Id, new List<int> { ff.Id });
            }
            else
            {
                base.DoPlaceBuilding(game, player, messageManager);
            }
        }

        /// <summary>
        /// While the left border above the starting field is open, both side borders of the field
        /// one step up are sent in one request, left first; otherwise the template decides.
        /// </summary>
        public override void DoPlaceBorders(Game game, Player player, IABVMessageManager messageManager)
        {
            if (!borderplaced)
            {
                var ff = GetStartingFarmField(player);
                ff = player.Farm.FarmFieldBorders[ff.FarmFieldBorders[BorderDirection.Top]].GetOtherFarmField(ff, player.Farm.FarmFields);
                messageManager.RequestCompleteActionPlaceObject(player.Id, new List<int> { ff.FarmFieldBorders[BorderDirection.Left], ff.FarmFieldBorders[BorderDirection.Right] });
            }
            else
            {
                base.DoPlaceBorders(game, player, messageManager);
            }
        }

        /// <summary>
        /// Until the starting field has a left neighbour, new farm land is requested on the left
        /// side; after that the template chooses.
        /// </summary>
        public override void DoEarnFarmField(Game game, Player player, IABVMessageManager messageManager)
        {
            if (!erweiterungdone)
            {
                messageManager.RequestCompleteActionDirection(player.Id, BorderDirection.Left);
            }
            else
            {
                base.DoEarnFarmField(game, player, messageManager);
            }
        }

        /// <summary>
        /// Before the building is in place, Schutzhuette is preferred and Lagerstaette is used when
        /// Schutzhuette is gone. With neither available, or once the building is placed, the
        /// template chooses.
        /// </summary>
        public override void DoChooseSpecialBuilding(Game game, Player player, IABVMessageManager messageManager)
        {
            if (!stallplaced && game.AvailableBuildings.Contains(BuildingType.Schutzhuette))
            {
                messageManager.RequestCompleteActionChooseBuilding(player.Id, BuildingType.Schutzhuette);
            }
            else if (!stallplaced && game.AvailableBuildings.Contains(BuildingType.Lagerstaette))
            {
                messageManager.RequestCompleteActionChooseBuilding(player.Id, BuildingType.Lagerstaette);
            }
            else
            {
                base.DoChooseSpecialBuilding(game, player, messageManager);
            }
        }

        /// <summary>
        /// In rounds 0 and 1 the choice ignores animalTypes: Horse if PferdeundSchafzucht is
        /// unoccupied, Cow otherwise. From round 2, the template is given animalTypes.
        /// </summary>
        public override void DoPlayerEarnChosenAnimal(Game game, Player player, List<AnimalType> animalTypes, IABVMessageManager messageManager)
        {
            if (game.CurrentRound < 2)
            {
                if (game.ActionFields[ActionFieldType.PferdeundSchafzucht].OccupiedBy == Guid.Empty)
                {
                    messageManager.RequestCompleteActionChooseAnimal(player.Id, AnimalType.Horse);
                }
                else
                {
                    messageManager.RequestCompleteActionChooseAnimal(player.Id, AnimalType.Cow);
                }
            }
            else
            {
                base.DoPlayerEarnChosenAnimal(game, player, animalTypes, messageManager);
            }
        }
    }
}

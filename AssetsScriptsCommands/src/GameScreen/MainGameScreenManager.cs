/*
 * Keeps a text-only game screen for the players of the current game, one play area and one side
 * panel per player. ShowGame rebuilds both maps from a Game and clears the pending choice.
 * UpdateHUDInfos builds a status line for each player and logs it only when it changes. Every
 * interaction method passes through Show, which records the question in PendingChoice, logs it and
 * returns a promise that is already resolved. Player names and HUD values come from
 * MainGameHolder's current game, not from the Game handed to ShowGame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.ABV.Model;
using Promises;
using UnityEngine;

namespace Assets.Scripts.GameScreen
{
    /// <summary>What the screen asks a player; the answer comes as the matching MessageManager.Request call.</summary>
    public class ScreenChoice
    {
        public Guid PlayerId { get; }
        public string Name { get; }
        public string Details { get; }

        public ScreenChoice(Guid playerId, string name, string details)
        {
            PlayerId = playerId;
            Name = name;
            Details = details;
        }
    }

    /// <summary>
    /// The game screen: both players' play areas and HUDs. It writes what it shows to the log and
    /// keeps the choice it offers the player in PendingChoice.
    /// </summary>
    public class MainGameScreenManager : zfMonoBehaviourSingleton<MainGameScreenManager>
    {
        /// <summary>
        /// Filled only by ShowGame. GetPlayerSideInfo uses the dictionary indexer, so an id that
        /// was not in the shown game throws KeyNotFoundException.
        /// </summary>
        readonly Dictionary<Guid, PlayerSideInfo> sideInfos = new Dictionary<Guid, PlayerSideInfo>();

        public GameObject AdditionalCanvas { get; } = new GameObject("Game screen canvas");
        public Dictionary<Guid, PlayArea> GuidToPlayAreas { get; } = new Dictionary<Guid, PlayArea>();
        public bool Reloading { get; set; }
        public ScreenChoice PendingChoice { get; private set; }

        /// <summary>
        /// This is read again on every access, so the HUD and player names always follow the
        /// holder's current game.
        /// </summary>
        static Game CurrentGame { get { return MainGameHolder.Instance.GetCurrentGameData().Data; } }

        /// <summary>
        /// Clearing first means that showing a second game leaves no play areas or side panels from
        /// the first one.
        /// </summary>
        public void ShowGame(Game game)
        {
            GuidToPlayAreas.Clear();
            sideInfos.Clear();
            PendingChoice = null;
            foreach (var player in game.Players.Values)
            {
                GuidToPlayAreas[player.Id] = new PlayArea(player.Id);
                sideInfos[player.Id] = new PlayerSideInfo();
            }
            // The indexer throws if PlayerOneID or PlayerTwoID is not a key of Players.
            Debug.Log("Game screen: " + game.Players[game.PlayerOneID].Name + " vs " + game.Players[game.PlayerTwoID].Name);
        }

        public PlayerSideInfo GetPlayerSideInfo(Guid playerId)
        {
            return sideInfos[playerId];
        }

        public Dictionary<Guid, string> HUD { get; } = new Dictionary<Guid, string>();

        /// <summary>
        /// Players with no goods at all get "none". For example, score 3, 2 actions left, 2 Wood
        /// and 1 Sheep give "P1: score 3, 2 actions left, goods: 2 Wood, 1 Sheep".
        /// </summary>
        public void UpdateHUDInfos(bool all)
        {
            foreach (var player in CurrentGame.Players.Values)
            {
                var pool = player.Farm.RessourcePool;
                // Zero amounts are dropped, and resources are listed before animals.
                var goods = pool.Ressources.Where(r => r.Value > 0).Select(r => r.Value + " " + r.Key)
                    .Concat(pool.Animals.Where(a => a.Value > 0).Select(a => a.Value + " " + a.Key));
                var text = player.Name + ": score " + player.Score + ", " + player.ActionsLeft + " actions left, goods: " + (goods.Any() ? string.Join(", ", goods) : "none");
                // The last text is cached per player, so repeated calls log only the players whose
                // line changed.
                if (HUD.TryGetValue(player.Id, out var shown) && shown == text) continue;
                HUD[player.Id] = text;
                Debug.Log("HUD " + text);
            }
        }

        public void AddFieldRow(Guid playerId, FarmField topField, BorderDirection direction)
        {
            // The farm itself is not changed here; the new column is only written to the log.
            Debug.Log("Farm of " + Name(playerId) + ": new column " + direction + ", top field " + topField.Id);
        }

        public void HideEndTurn() { }

        public Promise<Exception> DisplayWorkerPhase(Guid playerId)
        {
            return Show(playerId, "PlaceWorker", "choose an action field");
        }

        /// <summary>
        /// With pay {Wood: 3}, toPlace 2 and free 1, the details read "2 troughs, 1 free, each
        /// costs 3 Wood".
        /// </summary>
        public Promise<Exception> InteractionPlaceFuttertrog(Guid playerId, Dictionary<RessourceType, int> pay, int toPlace, int free)
        {
            return Show(playerId, "PlaceFutterTrog", toPlace + " troughs, " + free + " free, each costs " + Costs(pay));
        }

        public Promise<Exception> InteractionPlaceBuilding(BuildingType buildingType, Guid playerId)
        {
            return Show(playerId, "PlaceBuilding", buildingType.ToString());
        }

        public Promise<Exception> InteractionPlaceBorder(Dictionary<RessourceType, int> pay, Guid playerId, int toPlace, int free)
        {
            return Show(playerId, "PlaceBorder", toPlace + " borders, " + free + " free, each costs " + Costs(pay));
        }

        public Promise<Exception> InteractionUpgradeStall(Dictionary<RessourceType, int> pay, Guid playerId, BuildingType buildingType, int amount)
        {
            return Show(playerId, "UpgradeStall", amount + " x " + buildingType + ", each costs " + Costs(pay));
        }

        public Promise<Exception> InteractionUpgradeWohnhuette(Guid playerId, BuildingType buildingType)
        {
            return Show(playerId, "UpgradeWohnhuette", buildingType.ToString());
        }

        public Promise<Exception> InteractionEarnFarmField(Guid playerId)
        {
            return Show(playerId, "EarnFarmField", "choose a side");
        }

        /// <summary>
        /// These void variants call Show and drop its resolved promise.
        /// </summary>
        public void InteractionMoveStallOrThrough(Guid playerId)
        {
            Show(playerId, "MoveStallOrTrough", "choose what to move and where");
        }

        public void InteractionPlayerChooseAnimal(List<AnimalType> animals, Guid playerId)
        {
            Show(playerId, "ChooseAnimal", string.Join(", ", animals));
        }

        public void InteractionPayWoodOrStone(ActionFieldType field, Guid playerId, int amount)
        {
            Show(playerId, "PayWoodOrStone", amount + " wood or stone for " + field);
        }

        public void InteractionChooseSpecialBuilding(Guid playerId, List<BuildingType> buildings)
        {
            Show(playerId, "ChooseSpecialBuilding", string.Join(", ", buildings));
        }

        /// <summary>
        /// Each call replaces the previous PendingChoice, so only the latest question is kept. The
        /// promise is already resolved, so callers go on at once; the player's answer comes through
        /// a separate Request call.
        /// </summary>
        Promise<Exception> Show(Guid playerId, string name, string details)
        {
            PendingChoice = new ScreenChoice(playerId, name, details);
            Debug.Log("Screen asks " + Name(playerId) + ": " + name + " (" + details + ")");
            return Promise<Exception>.Resolved();
        }

        /// <summary>
        /// Falls back to the Guid's text when the id is not a player of the current game.
        /// </summary>
        static string Name(Guid playerId)
        {
            return CurrentGame.Players.TryGetValue(playerId, out var p) ? p.Name : playerId.ToString();
        }

        /// <summary>
        /// A null or empty dictionary gives "nothing"; {Stone: 3, Reed: 1} gives "3 Stone + 1
        /// Reed".
        /// </summary>
        static string Costs(Dictionary<RessourceType, int> pay)
        {
            return pay == null || pay.Count == 0 ? "nothing" : string.Join(" + ", pay.Select(p => p.Value + " " + p.Key));
        }
    }

    public class PlayArea
    {
        public Guid PlayerId { get; }
        public bool RowRaycastsActive { get; private set; }
        public int OpenBorders { get; private set; }

        public PlayArea(Guid playerId) { PlayerId = playerId; }

        /// <summary>
        /// This only sets the flag; nothing here clears it again.
        /// </summary>
        public void ActivateRowRaycasts()
        {
            RowRaycastsActive = true;
        }

        /// <summary>
        /// The count is recomputed from the farm on each call: a farm with 5 borders, 2 of them
        /// occupied, gives 3.
        /// </summary>
        public void CheckBorderVisibility(Player player)
        {
            OpenBorders = player.Farm.FarmFieldBorders.Values.Count(b => !b.Occupied);
        }
    }

    public class PlayerSideInfo
    {
        readonly Dictionary<RessourceType, Transform> slots = new Dictionary<RessourceType, Transform>();

        /// <summary>
        /// The first call for a type creates a Transform named after it, and later calls return
        /// that same one.
        /// </summary>
        public Transform GetRessourceTransform(RessourceType type)
        {
            if (!slots.TryGetValue(type, out var slot))
                slots[type] = slot = new Transform { name = type.ToString() };
            return slot;
        }
    }
}

/*
 * Provides the supporting screen pieces: menu, village panel, bank, resource mover, prefabs,
 * parameters and the resource choice. MenuManager passes the game data on to
 * MainGameScreenManager. DorfManager logs the goods waiting on the action fields, but only when
 * that text changes. BankPanel and ResourceMover log their move and then call the completion
 * callback before returning, so any chained continuation runs at once. RessourceChoiceManager
 * records which resources are offered and logs the question.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.ABV.Model;
using UnityEngine;

namespace Assets.Scripts.GameScreen
{
    public class MenuManager : MenuScreenManagerBase<Game, Player, Statistics>
    {
        public GameObject AdditionalBackgrounds { get; } = new GameObject("Menu backgrounds");

        public override void ShowGameScreen(GameData<Game, Player, Statistics> gameData)
        {
            // Only the Game part of the game data reaches the screen.
            MainGameScreenManager._.ShowGame(gameData.Data);
        }
    }

    /// <summary>The village panel: the goods waiting on the action fields.</summary>
    public class DorfManager : zfMonoBehaviourSingleton<DorfManager>
    {
        public string Shown { get; private set; }

        public void UpdateInfo(Game game)
        {
            // Each field counts its resources and animals together; a field holding 2 Wood and 1
            // Sheep gives "Holz3 3". Fields with nothing waiting are left out.
            var waiting = game.ActionFields.Values.Select(f => (f.Type, Goods: f.RessourcePool.Ressources.Values.Sum() + f.RessourcePool.Animals.Values.Sum()))
                .Where(f => f.Goods > 0).Select(f => f.Type + " " + f.Goods);
            var text = "Village goods waiting: " + string.Join(", ", waiting);
            if (text == Shown) return;
            Shown = text;
            Debug.Log(text);
        }
    }

    public class BankPanel
    {
        public void StartTransition(string name, Action onDone, bool instant)
        {
            Debug.Log("Bank: " + name);
            // onDone runs before this method returns, so the caller's next step follows at once.
            onDone();
        }
    }

    public class ResourceMover : zfMonoBehaviourSingleton<ResourceMover>
    {
        public BankPanel Bank { get; } = new BankPanel();

        public void MoveFromBank(GameObject vignette, int amount, Transform target, int index, int count, Action onDone)
        {
            // The zero-based index is shown from 1: index 0 of count 3 prints "(1/3)".
            Debug.Log("Bank gives " + amount + " " + vignette.name + " (" + (index + 1) + "/" + count + ")");
            onDone();
        }
    }

    public class PrefabHolder : zfMonoBehaviourSingleton<PrefabHolder>
    {
        public GameObject GetRessourceVignette(RessourceType type)
        {
            // A new object is created on each call; nothing is cached.
            return new GameObject(type.ToString());
        }
    }

    public class ParameterHolder : zfMonoBehaviourSingleton<ParameterHolder>
    {
        public float GUIMovementDuration { get; set; } = 0.5f;
    }

    public class RessourceChoiceManager : zfMonoBehaviourSingleton<RessourceChoiceManager>
    {
        public List<RessourceType> Offered { get; private set; }

        /// <summary>
        /// Offered keeps the list handed in, so a later call replaces the earlier offer.
        /// </summary>
        public void Init(Player player, List<RessourceType> offered)
        {
            Offered = offered;
            Debug.Log("Screen asks " + player.Name + ": ChooseRessource (" + string.Join(", ", offered) + ")");
        }
    }
}

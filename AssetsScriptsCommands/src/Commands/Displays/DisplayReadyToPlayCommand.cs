/*
 * Prepares the screens once a game is ready to play. The game id goes to the base command, and the
 * AdditionalSetup hook hides the menu's extra backgrounds and shows the game screen's extra
 * canvas. The cast requires the registered menu manager to be a MenuManager.
 */
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.GameScreen;

using System;
namespace Assets.Scripts.Commands.Displays
{
    class DisplayReadyToPlayCommand : DisplayReadyToPlayCommandBase
    {
        public DisplayReadyToPlayCommand(Guid gameid)
            : base(gameid) { }

        protected override void AdditionalSetup()
        {
            ((MenuManager)zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance).AdditionalBackgrounds.SetActive(false);
            MainGameScreenManager.Instance.AdditionalCanvas.SetActive(true);
        }
    }
}

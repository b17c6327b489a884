/*
 * Restores the game screen for a reloaded game by supplying the hooks of the base reload command,
 * which holds the game field and decides when each hook runs. On display, the current player
 * either resumes an action that was waiting to be completed, or gets a phase message chosen by
 * comparing both players' remaining actions.
 */
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.GameScreen;
using garvoVo.Logic.ABV.Controllers;
using garvoVo.BaseLogic.Controllers;
using System.Linq;
using garvoVo.BaseLogic.BaseModel;

namespace Assets.Scripts.Commands.Displays
{
    class DisplayReloadGameCommand : DisplayReloadGameCommandBase<Game, Player, Statistics>
    {
        public DisplayReloadGameCommand(object game, bool isLocal)
            : base((Game)game, isLocal) { }

        protected override void AdditonalSetup()
        {
            ((MenuManager)zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance).AdditionalBackgrounds.SetActive(false);
            MainGameScreenManager.Instance.AdditionalCanvas.SetActive(true);
        }

        protected override void DisplayReloadedGame()
        {
            var currentGame = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data;
            // A null ActionToComplete means no action is half done, so only whose turn it is has
            // to be shown. Otherwise the pending action is checked and executed again.
            if (currentGame.PlayerRoundDescriptions[currentGame.CurrentPlayer].ActionToComplete == null)
            {
                var player = currentGame.Players[currentGame.CurrentPlayer];
                // FirstOrDefault takes the first player whose key differs from the current player,
                // which relies on the dictionary holding exactly two players.
                var otherPlayer = currentGame.Players.FirstOrDefault(pair => pair.Key != currentGame.CurrentPlayer).Value;

                // A ZimmerHaus building lowers the counted actions by one, and the same adjustment
                // is made for the other player below, so both counts are compared on the same
                // basis.
                int playerActionsleft = player.ActionsLeft;
                if (player.Farm.Buildings.ContainsKey(BuildingType.ZimmerHaus))
                {
                    playerActionsleft--;
                }

                int otherPlayerActionsleft = otherPlayer.ActionsLeft;
                if (otherPlayer.Farm.Buildings.ContainsKey(BuildingType.ZimmerHaus))
                {
                    otherPlayerActionsleft--;
                }

                // Example: the current player has 2 actions left and the other player 3, which
                // gives the action-done message. If both have 2 and the other player started, it
                // also gives action-done. Any other case shows the work phase for the current
                // player.
                if (playerActionsleft < otherPlayerActionsleft || (currentGame.StartPlayer == otherPlayer.Id && playerActionsleft == otherPlayerActionsleft))
                {
                    MessageManager._.DisplayActionDone(currentGame.CurrentPlayer);
                }
                else
                {
                    MessageManager._.DisplayWorkPhase(currentGame.CurrentPlayer, true);
                }

                MainGameScreenManager._.UpdateHUDInfos(true);
            }
            else
            {
                ActionController.CheckAndExecuteAction(currentGame.PlayerRoundDescriptions[currentGame.CurrentPlayer].ActionToComplete, currentGame, currentGame.Players[currentGame.CurrentPlayer], MessageManager._);
            }
        }

        protected override bool SetToPreviousState()
        {
            return GameLogicController.SetGameToPreviousState(game);
        }

        protected override bool CheckIfReloading()
        {
            // Reloading is needed unless the game is at its very start: round 0, the current
            // player with 3 actions left and no actions in the first turn step. For example, round
            // 0 with 2 actions left returns true.
            return !(game.CurrentRound == 0 && game.Players[game.CurrentPlayer].ActionsLeft == 3 && game.TurnSteps[0].Actions.Count == 0);
        }
    }
}

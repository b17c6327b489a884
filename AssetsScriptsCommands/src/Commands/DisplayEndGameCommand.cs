/*
 * Logs the final scores handed in at construction together with the current game's player names,
 * then refreshes the HUD. Execute reads the game from the holder, logs one line per player through
 * LogScore, then a winner line, and resolves. Any exception on the way rejects the promise
 * instead, such as a player id missing from game.Players.
 */
using System;
using System.Linq;
using Promises;
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.GameScreen;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows the final scores of both players, their details and the winner.
    /// </summary>
    public class DisplayEndGameCommand : ICommand
    {
        /// <summary>
        /// The first detail and total are logged under the name of game.PlayerOneID, the second
        /// pair under game.PlayerTwoID.
        /// </summary>
        public ABVScoreDetail Player1ScoreDetail { get; private set; }
        public ABVScoreDetail Player2ScoreDetail { get; private set; }
        public float TotalPlayer1Score { get; private set; }
        public float TotalPlayer2Score { get; private set; }
        public Guid WinnerId { get; private set; }
        public bool RegularWin { get; private set; }
        public bool Surrender { get; private set; }

        public DisplayEndGameCommand(ABVScoreDetail player1ScoreDetail, ABVScoreDetail player2ScoreDetail, float totalPlayer1Score, float totalPlayer2Score, Guid winnerid, bool regularwin, bool surrender)
        {
            Player1ScoreDetail = player1ScoreDetail;
            Player2ScoreDetail = player2ScoreDetail;
            TotalPlayer1Score = totalPlayer1Score;
            TotalPlayer2Score = totalPlayer2Score;
            WinnerId = winnerid;
            RegularWin = regularwin;
            Surrender = surrender;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
                Debug.Log("Game over");
                LogScore(game.Players[game.PlayerOneID].Name, Player1ScoreDetail, TotalPlayer1Score);
                LogScore(game.Players[game.PlayerTwoID].Name, Player2ScoreDetail, TotalPlayer2Score);
                // A winner id not found among the players is logged as its Guid text rather than
                // throwing, unlike the two name lookups above.
                var winner = game.Players.ContainsKey(WinnerId) ? game.Players[WinnerId].Name : WinnerId.ToString();
                // Surrender wins over RegularWin: with Surrender true the suffix is " (surrender)"
                // whatever RegularWin is; otherwise RegularWin false adds " (time ran out)" and
                // true adds nothing.
                Debug.Log("Winner: " + winner + (Surrender ? " (surrender)" : RegularWin ? "" : " (time ran out)"));
                MainGameScreenManager._.UpdateHUDInfos(true);
                def.Resolve();
            }
            catch (Exception e)
            {
                def.Reject(e);
            }
            return def.Promise();
        }

        private static void LogScore(string name, ABVScoreDetail detail, float total)
        {
            // Each counted animal prints as "type count", plus " (bonus N)" only when
            // AnimalBonusScores has the same key. A type with count 5 and bonus 2 gives "<type> 5
            // (bonus 2)". Types that appear only in the bonus map are not listed.
            var animals = detail.AnimalCountScores.Select(kv => kv.Key + " " + kv.Value
                + (detail.AnimalBonusScores.TryGetValue(kv.Key, out var bonus) ? " (bonus " + bonus + ")" : ""));
            Debug.Log(name + ": " + string.Join(", ", animals) + ", full farm fields " + detail.FarmFieldsFullScore
                + ", buildings " + detail.BuildingScore + ", total " + total);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.ABV.AI;
using garvoVo.Logic.ABV.Controllers;
using garvoVo.Logic.ABV.Model;
using Xunit;
using Xunit.Abstractions;

namespace Logic.Tests
{
    public class TmpBuildingAiRuns
    {
        private readonly ITestOutputHelper output;
        public TmpBuildingAiRuns(ITestOutputHelper output) { this.output = output; }

        [Fact]
        public void ManyGames()
        {
            var failures = new Dictionary<string, int>();
            int ended = 0, stuck = 0;
            for (int i = 0; i < 300; i++)
            {
                Game game = TestGames.Started(out MessageLog log, out IABVMessageManager mm, "Wohnstallhaus","Blockhuette","Hofladen","Zuchtstation","Bauschreinerei","KleinerAnbau","Kuhstall","Landsitz","Besamungsstation","Gestuet","Kehlhof","Tischlerei","Hofbrunnen","Reiterhof");
                try
                {
                    if (i % 2 == 0) log.Drive(game, mm, new ABVTemplateAI(), new ABVHannoAI()); else log.Drive(game, mm, new ABVHannoAI(), new ABVTemplateAI());
                    if (game.MetaGameInfos.GameEnded) { ended++; foreach (var b in game.Players.Values.SelectMany(p => p.Farm.Buildings.Keys)) failures["built " + b] = failures.GetValueOrDefault("built " + b) + 1; }
                    else { stuck++; var k = "stuck: " + string.Join(",", log.Calls.Skip(log.Calls.Count - 4).Select(c => c.Name)) + " phase " + game.GamePhase + " r" + game.CurrentRound; failures[k] = failures.GetValueOrDefault(k) + 1; }
                }
                catch (Exception e)
                {
                    var frame = e.StackTrace.Split('\n').FirstOrDefault(l => l.Contains("garvoVo"))?.Trim();
                    var last = log.Calls.LastOrDefault(c => c.Name.StartsWith("Interaction") || c.Name.StartsWith("Request"));
                    string k = (game.PlayerRoundDescriptions.Values.Select(d => d.ActionToComplete).FirstOrDefault(a => a != null)?.ActionType.ToString() ?? "-") + " " + game.GamePhase + " " + game.PlayerRoundDescriptions[game.CurrentPlayer].ActiveActionField + " " + string.Join("+", game.Players[game.CurrentPlayer].Farm.Buildings.Keys) + " " + e.GetType().Name + ": " + e.Message + " @ " + frame + " | last " + last.Name + " field " + string.Join("/", game.PlayerRoundDescriptions.Values.Select(d => d.ActiveActionField + ":" + (d.ActionToComplete?.GetType().Name))) + " seat " + (i % 2) + " r" + game.CurrentRound;
                    failures[k] = failures.GetValueOrDefault(k) + 1;
                }
            }
            output.WriteLine("ended " + ended + " stuck " + stuck);
            foreach (var f in failures.OrderByDescending(f => f.Value)) output.WriteLine(f.Value + " x " + f.Key);
        }
    }
}

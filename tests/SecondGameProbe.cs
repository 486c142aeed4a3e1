using System;
using System.IO;
using System.Linq;
using System.Threading;
using SoG;

/// <summary>
/// Loaded into a second game (tests/SecondGame.cs) started with its probe on (DOTNET_STARTUP_HOOKS names this assembly):
/// ten times a second it writes what a test reads of that game, its live enemies' kinds (sorted) and its zoning state,
/// to the file GAME_PROBE names. It only reads the game, from its own thread, and tries again where a list changes meanwhile.
/// </summary>
internal class StartupHook
{
    public static void Initialize()
    {
        string sFile = Environment.GetEnvironmentVariable("GAME_PROBE");
        new Thread(() =>
        {
            while (true)
            {
                Thread.Sleep(100);
                try
                {
                    Game1 g = Program.game;
                    if (g == null || g.xLevelMaster == null)
                        continue;
                    string sEnemies = string.Join(",", g.dixEnemyList.Values.ToArray().Where(x => !x.bDefeated).Select(x => x.enType.ToString()).OrderBy(s => s, StringComparer.Ordinal));
                    File.WriteAllText(sFile + ".new", g.xLevelMaster.xZoningHelper.iZoningStateProgress + ":" + sEnemies);
                    File.Move(sFile + ".new", sFile, true);
                }
                catch (Exception)
                {
                }
            }
        }) { IsBackground = true }.Start();
    }
}

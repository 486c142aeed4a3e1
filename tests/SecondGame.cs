using System;
using System.Diagnostics;
using System.IO;
using SoG;

namespace Game.Tests
{
    /// <summary>
    /// A second game process (a second player, or the game started again) on a save folder of its own:
    /// started as "Game.dll -connect 127.0.0.1 -autostart", it reads that folder's settings and characters,
    /// knocks on the game port of this machine and, once a host takes it, picks its first character.
    /// Disposing ends it and deletes its folder.
    /// </summary>
    public sealed class SecondGame : IDisposable
    {
        private readonly string sConfig = Path.Combine(Path.GetTempPath(), "game-second-" + Guid.NewGuid().ToString("N"));

        /// <summary> Its game folder, where the host's game keeps its own under its config folder. </summary>
        public string AppData { get; }

        public Process Process { get; private set; }

        /// <summary> Set before Start: the game runs the probe (tests/SecondGameProbe.cs), which Probe() reads. </summary>
        public bool WithProbe;

        /// <summary> The probe's last reading: the zoning state, a colon, the live enemies' kinds (sorted, comma-separated). </summary>
        public string Probe()
        {
            try { return File.ReadAllText(Path.Combine(sConfig, "probe")); }
            catch (IOException) { return ""; }
        }

        public SecondGame(GameHost host)
        {
            AppData = Path.Combine(sConfig, Path.GetRelativePath(host.SaveFolder, host.Run(g => g.sAppData)));
            Directory.CreateDirectory(Path.Combine(AppData, "Characters"));
        }

        /// <summary> The host's local player, saved (in slot 7, a slot no test plays in, deleted again), is this game's first character. </summary>
        public void TakeCharacterOf(GameHost host)
        {
            host.Run(() =>
            {
                Game1 g = host.Game;
                g._Saving_SaveCharacterToFile(7);
                File.Copy(Path.Combine(g.sAppData, "Characters", "7.cha"), Path.Combine(AppData, "Characters", "0.cha"));
                g._Saving_DeleteCharacterFile(7);
            });
        }

        public void Start()
        {
            ProcessStartInfo xStart = new ProcessStartInfo("dotnet");
            xStart.ArgumentList.Add(Path.Combine(Path.GetDirectoryName(typeof(Game1).Assembly.Location), "Game.dll"));
            xStart.ArgumentList.Add("-connect");
            xStart.ArgumentList.Add("127.0.0.1");
            xStart.ArgumentList.Add("-autostart");
            xStart.Environment["XDG_CONFIG_HOME"] = sConfig;
            if (WithProbe)
            {
                xStart.Environment["DOTNET_STARTUP_HOOKS"] = typeof(SecondGame).Assembly.Location;
                xStart.Environment["GAME_PROBE"] = Path.Combine(sConfig, "probe");
            }
            xStart.UseShellExecute = false;
            Process = Process.Start(xStart);
        }

        public void Dispose()
        {
            if (Process != null)
            {
                if (!Process.HasExited)
                    Process.Kill(true);
                Process.WaitForExit();
            }
            if (Directory.Exists(sConfig))
                Directory.Delete(sConfig, true);
        }
    }
}

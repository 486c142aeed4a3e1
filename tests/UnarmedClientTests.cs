/*
 * Hosts a story game with a weaponless character, starts a second game process that joins with
 * that character, and presses z in the second game's window through xdotool. Both error logs are
 * read before the presses and compared after them. Each wait also stops early if the second
 * process exits, and the assert after it tells an exit from a join. In a finally, focus goes back
 * to this process's windows so later key presses reach the host.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class UnarmedClientTests
    {
        private readonly GameHost host;

        public UnarmedClientTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// A second game joins a hosted story game with a character that has no weapon and presses z (by keys in
        /// its window): neither game logs an exception, and the host has no fatal error.
        /// </summary>
        [Fact]
        public void AnUnarmedClientsAttackIsNoErrorOnTheHost()
        {
            Assert.True(host.HostStoryGame("Fists"));
            try
            {
                using (SecondGame xSecond = new SecondGame(host))
                {
                    Assert.Null(host.Run(g => g.xLocalPlayer.xEquipment.xWeapon));
                    // The second game takes the host's character; the check on the joined player
                    // shows it arrived without a weapon.
                    xSecond.TakeCharacterOf(host);
                    xSecond.Start();
                    Assert.True(host.RunUntil(g => xSecond.Process.HasExited || g.dixPlayers.Count > 1, 300));
                    Assert.False(xSecond.Process.HasExited);
                    PlayerView xJoined = host.Run(g => g.dixPlayers.Values.First(x => x != g.xLocalPlayer));
                    Assert.Null(host.Run(g => xJoined.xEquipment.xWeapon));

                    // The host starts from its lobby; the second game loads the same level.
                    host.Press(Keys.Z);
                    Assert.True(host.RunUntil(g => xSecond.Process.HasExited || g.xStateMaster.enGameState == StateMaster.GameStates.InGame
                        && g.dixPlayers.Values.All(x => x.bInitializedToServer), 180));
                    Assert.False(xSecond.Process.HasExited);
                    // A condition that is never true just keeps the host running for the full
                    // time.
                    host.RunUntil(g => false, 3);

                    string sHostLog = host.Run(g => g.sAppData) + "ErrorLog.txt";
                    string sSecondLog = Path.Combine(xSecond.AppData, "ErrorLog.txt");
                    Func<string, string> read = s => File.Exists(s) ? File.ReadAllText(s) : "";
                    // Read before the presses, so any line logged by the attack shows as a
                    // difference; a missing log reads as "".
                    string sHostBefore = read(sHostLog);
                    string sSecondBefore = read(sSecondLog);
                    try
                    {
                        // Focuses the second game's windows by process ID; --sync waits until a
                        // matching window exists.
                        MultiplayerMenuTests.Xdotool("search", "--sync", "--all", "--pid", xSecond.Process.Id.ToString(), "--name", ".", "windowfocus");
                        // Three z presses, each held 0.15 with a pause of 1 after it, so each
                        // reaches the second game as a separate press.
                        for (int i = 0; i < 3; i++)
                        {
                            MultiplayerMenuTests.Xdotool("keydown", "z");
                            host.RunUntil(g => false, 0.15);
                            MultiplayerMenuTests.Xdotool("keyup", "z");
                            host.RunUntil(g => false, 1);
                        }
                    }
                    finally
                    {
                        MultiplayerMenuTests.Xdotool("search", "--all", "--pid", Environment.ProcessId.ToString(), "--name", ".", "windowfocus");
                    }
                    // Gives both games time to log any error from the last press before the logs
                    // are read.
                    host.RunUntil(g => false, 2);
                    Assert.Null(host.Run(g => GameHost.Fatal(g)));
                    Assert.Equal(sHostBefore, read(sHostLog));
                    Assert.Equal(sSecondBefore, read(sSecondLog));
                    Assert.False(xSecond.Process.HasExited);
                }
            }
            finally
            {
                host.QuitToMainMenu();
                // Lets the host run 55 frames after quitting so the main menu state is reached
                // before it is checked.
                host.Frames(55);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}

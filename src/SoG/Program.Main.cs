/*
 * Starts the game process by reading command-line flags, initializing Steam, then creating a Game1
 * and running it. A first pass over the arguments handles -startuplog before Steam starts. A
 * second pass, after the game object exists, writes network and auto-connect settings onto it. The
 * static bStartupDiagnostics flag set in the first pass decides whether later steps append
 * progress lines to startuplog.txt and whether Run is wrapped in a catch. The game field keeps the
 * instance, and GetTheGame returns it.
 */
using System;
using System.Timers;
using System.Windows.Forms;
using System.IO;


using Steamworks;

namespace SoG
{
    /// <summary>
    /// The main class.
    /// </summary>
    static partial class Program
    {
        /// <summary>
        /// Assigned in Main just before the game runs, and left set after the using block disposes
        /// it.
        /// </summary>
        public static Game1 game;

        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                for (int i = 0; i < args.Length; ++i)
                {
                    // -startuplog recreates startuplog.txt and turns on diagnostics, which
                    // OutputStartupDiagnostic then appends to.
                    if (args[i] == "-startuplog")
                    {
                        // The folder sits under the user's application data directory and is
                        // created if missing, so the FileStream below can open in it.
                        string sFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/Secrets of Elmevo";
                        if (!System.IO.Directory.Exists(sFolder))
                        {
                            Directory.CreateDirectory(sFolder);
                        }
                        FileStream xFileStreamLog = new FileStream(sFolder + "/startuplog.txt", FileMode.Create, FileAccess.Write);
                        StreamWriter l_streamWriterLog = new StreamWriter(xFileStreamLog);
                        l_streamWriterLog.WriteLine("Game has started");
                        // The flag is set here, before SteamworksMan.Init, so that the Steam step
                        // is already logged.
                        bStartupDiagnostics = true;
                        l_streamWriterLog.WriteLine("Startup diagnostics set to true");
                        l_streamWriterLog.Close();
                    }
                }
            }
            
            SteamworksMan.Init();
            // If Steam initialization flags this error, the program writes steamerror.txt and
            // exits before the game is created.
            if (SteamworksMan.bTooBigError)
            {
                string sFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/Secrets of Elmevo";
                if (!System.IO.Directory.Exists(sFolder))
                {
                    Directory.CreateDirectory(sFolder);
                }
                FileStream xFileStreamLog = new FileStream(sFolder + "/steamerror.txt", FileMode.Create, FileAccess.Write);
                StreamWriter l_streamWriterLog = new StreamWriter(xFileStreamLog);
                l_streamWriterLog.WriteLine("Steam reported an error and exited before program execution");
                l_streamWriterLog.Close();
                // Returning here leaves game null and skips every later diagnostic line.
                return;
            }
            if (bStartupDiagnostics)
            {
                OutputStartupDiagnostic("Steam was initialized");
            }

            game = new Game1();
            // The game is disposed once Run returns, including when an exception leaves Run.
            using (game)
            {
                if (bStartupDiagnostics)
                {
                    OutputStartupDiagnostic("Game class created");
                }

                if (args.Length > 0)
                {
                    // sConnectThrough holds the last of -connect, -autostart or -steamconnect
                    // seen. For example, with "-connect host -lidgren", "host" is stored with
                    // iExpect at 0, and "-lidgren" then finds iExpect at 1, so it only sets the
                    // network type.
                    string sConnectThrough = "";
                    int iExpect = 0;
                    // -connect and -steamconnect use the argument that follows them. iExpect makes
                    // sure only the first argument after the flag is read.
                    for (int i = 0; i < args.Length; ++i)
                    {
                        if (args[i] == "-connect")
                        {
                            sConnectThrough = args[i];
                            iExpect = 0;
                        }
                        else if (args[i] == "-autostart")
                        {
                            // Setting sConnectThrough here also ends any earlier -connect or
                            // -steamconnect, so the arguments after -autostart are not read as a
                            // target.
                            sConnectThrough = args[i];
                            iExpect = 0;
                            game.xGlobalData.xMainMenuData.bAutoStart = true;
                        }
                        else
                        {
                            if (args[i] == "-steamnetwork")
                            {
                                // The network flags are applied in order, so a later -lidgren or
                                // -steamconnect overrides an earlier choice.
                                game.enNetworkType = NetworkType.Steam;
                            }
                            else if (args[i] == "-lidgren")
                            {
                                game.enNetworkType = NetworkType.Lidgren;
                            }
                            else if (args[i] == "-steamconnect")
                            {
                                sConnectThrough = args[i];
                                iExpect = 0;
                                game.enNetworkType = NetworkType.Steam;
                                // continue skips the value check, so the -steamconnect flag is not
                                // parsed as its own ID.
                                continue;
                            }
                            // This is reached for every argument except the three connect-style
                            // flags, including -steamnetwork and -lidgren after they set the type.
                            if (sConnectThrough == "-connect")
                            {
                                if (iExpect == 0)
                                {
                                    string sIP = args[i];
                                    game.xNetworkInfo.xClientHelper.sAutoConnectAtStartup = sIP;
                                    
                                }
                                // iExpect keeps counting past 1, so only the first argument after
                                // the flag is stored until another connect flag resets it.
                                ++iExpect;
                            }
                            else if (sConnectThrough == "-steamconnect")
                            {
                                if (iExpect == 0)
                                {
                                    string sSteamID = args[i];
                                    // ulong.Parse throws on a non-numeric ID, and the program does
                                    // not catch it.
                                    ulong ulSteamID = ulong.Parse(sSteamID);
                                    CSteamID steamConnectID = new CSteamID(ulSteamID);
                                    // Besides the ID, the start is marked as coming through an
                                    // invite, and the network type was already set to Steam when
                                    // the flag was read.
                                    game.xNetworkInfo.xClientHelper.xAutoConnectSteamID = steamConnectID;
                                    game.xNetworkInfo.xClientHelper.bGameStartedThroughInvite = true;
                                }
                                ++iExpect;
                            }
                        }
                    }
                }

                if (bStartupDiagnostics)
                {
                    OutputStartupDiagnostic("Command arguments handled");
                }
                
                // The catch is only added in diagnostic mode, so the exception text reaches the
                // log.
                if (bStartupDiagnostics)
                {
                    try
                    {
                        game.Run();
                    }
                    catch (Exception e)
                    {
                        // The exception is logged and not rethrown, so Main leaves the using block
                        // and ends normally.
                        OutputStartupDiagnostic("Encountered Error\n\nException Data: " + e.ToString());
                    }
                }
                else
                {
                    game.Run();
                }
            }
        }
        /// <summary>
        /// It stays false unless -startuplog is passed, and every diagnostic write in Main is
        /// guarded by it.
        /// </summary>
        public static bool bStartupDiagnostics = false;
        /// <summary>
        /// Each call opens the log, writes one line and closes it again, so lines already written
        /// stay in the file if a later step fails.
        /// </summary>
        public static void OutputStartupDiagnostic(string s)
        {
            string sFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/Secrets of Elmevo";
            if (!System.IO.Directory.Exists(sFolder))
            {
                Directory.CreateDirectory(sFolder);
            }
            // FileMode.Append creates the file if it is missing, so this works even without the
            // -startuplog setup.
            FileStream xFileStreamLog = new FileStream(sFolder + "/startuplog.txt", FileMode.Append, FileAccess.Write);
            StreamWriter l_streamWriterLog = new StreamWriter(xFileStreamLog);
            l_streamWriterLog.WriteLine(s);
            l_streamWriterLog.Close();
        }
        /// <summary>
        /// It returns null before Main assigns the game, or if Main returned on the Steam error.
        /// </summary>
        public static Game1 GetTheGame()
        {
            return game;
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using SoG;

namespace Game.Tests
{
    /// <summary>
    /// Runs one Game1, as Program.Main makes it (Steam set up first, then the game), on a thread of its own (its window and graphics
    /// device belong to that thread) and lets tests step its frames there. Its save folder is a
    /// fresh temporary folder.
    /// </summary>
    public sealed class GameHost : IDisposable
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread thread;

        // Game.Run's loop also runs MonoGame's queue of graphics work handed over from other threads
        // (the game's start-up thread loads its content through it); stepping frames must do the same.
        private static readonly System.Reflection.MethodInfo xRunQueuedGraphicsWork =
            typeof(Microsoft.Xna.Framework.Game).Assembly.GetType("Microsoft.Xna.Framework.Threading")
                .GetMethod("Run", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);

        public Game1 Game { get; private set; }
        public string SaveFolder { get; }

        public GameHost()
        {
            SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(SaveFolder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", SaveFolder);
            thread = new Thread(() =>
            {
                foreach (Action a in queue.GetConsumingEnumerable())
                    a();
            });
            thread.IsBackground = true;
            thread.Start();
            Run(() =>
            {
                SteamworksMan.Init();
                Program.game = new Game1();
                Game = Program.game;
                // The game counts frames, not time: tests step them as fast as they run.
                Game.IsFixedTimeStep = false;
            });
            FramesUntil(g => g.InitLoadComplete && g.xStateMaster.enGameState == StateMaster.GameStates.MainMenu, 20000);
        }

        /// <summary> Runs the action on the game's thread and waits for it; its exception is rethrown here. </summary>
        public void Run(Action a)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                queue.Add(() =>
                {
                    try { a(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                throw new Exception("on the game's thread: " + error.Message, error);
        }

        public T Run<T>(Func<Game1, T> f)
        {
            T result = default(T);
            Run(() => result = f(Game));
            return result;
        }

        public void Frames(int iCount)
        {
            Run(() =>
            {
                for (int i = 0; i < iCount; i++)
                    Step();
            });
        }

        // MonoGame's list of keys held down, which Keyboard.GetState reports and the window's key events fill.
        public static readonly System.Collections.Generic.List<Microsoft.Xna.Framework.Input.Keys> lenKeysDown =
            (System.Collections.Generic.List<Microsoft.Xna.Framework.Input.Keys>)typeof(Microsoft.Xna.Framework.Input.Keyboard)
            .GetField("_keys", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);

        /// <summary> Presses a key for one frame and lets it go, as a player would. </summary>
        public void Press(Microsoft.Xna.Framework.Input.Keys enKey)
        {
            Run(() => lenKeysDown.Add(enKey));
            Frames(1);
            Run(() => lenKeysDown.Remove(enKey));
            Frames(1);
        }

        /// <summary>
        /// Story, single player: the slot is chosen on the character page (a new character is named first
        /// unless sNewCharacter is null), as the menu pages do; true once play runs in a loaded level.
        /// </summary>
        public bool StartStoryGame(int iSlot = 0, string sNewCharacter = "Hero")
        {
            Run(() =>
            {
                Game1 g = Game;
                g.xStateMaster.enGameMode = StateMaster.GameModes.Story;
                GlobalData.MainMenu xMenu = g.xGlobalData.xMainMenuData;
                xMenu.enCharSelectReason = GlobalData.MainMenu.CharSelectReason.SinglePlayer;
                xMenu.iCurrentCharSelectPage = 0;
                xMenu.iSelectedChar = iSlot;
                g.xGameSessionData.iSaveSlot = iSlot;
                if (sNewCharacter != null)
                {
                    xMenu.xCreationDisplay = xMenu.lxCharacterDisplay[iSlot];
                    g.xTextInputMaster.lxActiveInputs["EnterName"] = new TextInput(15) { sInput = sNewCharacter };
                    g._Menu_CreateCurrentCharacter(sNewCharacter);
                }
                g._Menu_CharacterSelect_Selected();
            });
            return FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.InGame && g.xLevelMaster.bLevelLoaded, 3000);
        }

        /// <summary> Steps frames until the condition holds; false if it still fails after iMax frames. </summary>
        public bool FramesUntil(Func<Game1, bool> condition, int iMax)
        {
            return Run(g =>
            {
                for (int i = 0; i < iMax; i++)
                {
                    if (condition(g))
                        return true;
                    Step();
                }
                return condition(g);
            });
        }

        private void Step()
        {
            Game.RunOneFrame();
            xRunQueuedGraphicsWork.Invoke(null, null);
        }

        public void Dispose()
        {
            Run(() => Game.Dispose());
            queue.CompleteAdding();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        }
    }
}

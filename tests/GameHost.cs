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

        /// <summary> While this holds, stepped frames leave MonoGame's queue of graphics work from other threads waiting, as slow frames do. </summary>
        public Func<Game1, bool> HoldGraphicsWork;
        public string SaveFolder { get; }

        /// <summary>
        /// While this holds, stepped frames leave the messages other games sent to this one (as host) waiting, as a slow
        /// network delays them; they come in their order once it no longer holds.
        /// </summary>
        public bool HoldMessages;
        private readonly ConcurrentQueue<Lidgren.Network.NetIncomingMessage> xHeldMessages = new ConcurrentQueue<Lidgren.Network.NetIncomingMessage>();
        private static readonly System.Reflection.FieldInfo xIncomingMessages =
            typeof(Lidgren.Network.NetPeer).GetField("m_xIncoming", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        /// <summary> Puts the message, as sent from the connection, among those this game (as host) has received. </summary>
        public void Receive(Lidgren.Network.NetConnection xFrom, OutMessage xMessage)
        {
            object xReceived = typeof(Lidgren.Network.NetIncomingMessage).GetConstructors(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)[0]
                .Invoke(new object[] { Lidgren.Network.NetIncomingMessageType.Data, xMessage.xMemoryStream.ToArray(), xFrom, xFrom.RemoteEndPoint });
            Run(() => ((ConcurrentQueue<Lidgren.Network.NetIncomingMessage>)xIncomingMessages.GetValue(Game.xNetworkInfo.server)).Enqueue((Lidgren.Network.NetIncomingMessage)xReceived));
        }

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

        private static readonly System.Reflection.MethodInfo xTextInput =
            typeof(Microsoft.Xna.Framework.GameWindow).GetMethod("OnTextInput", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        /// <summary> Types the text into the window's text input, as a keyboard's characters come. </summary>
        public void Type(string sText)
        {
            Run(() =>
            {
                foreach (char c in sText)
                    xTextInput.Invoke(Game.Window, new object[] { new Microsoft.Xna.Framework.TextInputEventArgs(c) });
            });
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
                    // The menu creates a character only in an empty slot: an earlier test's files go first, and the world's save point
                    // (where the new game starts), as its delete does.
                    g._Saving_DeleteCharacterFile(iSlot);
                    g._Saving_DeleteWorldFile(iSlot);
                    g.xGlobalData.lxWorldSaves[iSlot].enSavePointID = SavePoint.SavePointID.FirstHouse;
                    xMenu.xCreationDisplay = xMenu.lxCharacterDisplay[iSlot];
                    g.xTextInputMaster.lxActiveInputs["EnterName"] = new TextInput(15) { sInput = sNewCharacter };
                    g._Menu_CreateCurrentCharacter(sNewCharacter);
                }
                g._Menu_CharacterSelect_Selected();
            });
            return FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.InGame && g.xLevelMaster.bLevelLoaded, 3000);
        }

        /// <summary> The game's fatal error, which stops its updates once set; null while there is none. </summary>
        public static object Fatal(Game1 g) => typeof(Game1).GetField("exceptionFatalError", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(g);

        /// <summary> Holds a key down for the frames, as a player's press lasts, and lets it go. </summary>
        public void Hold(Microsoft.Xna.Framework.Input.Keys enKey, int iFrames)
        {
            Run(() => lenKeysDown.Add(enKey));
            Frames(iFrames);
            Run(() => lenKeysDown.Remove(enKey));
            Frames(1);
        }

        /// <summary> Holds a key down until the condition holds (at most iMax frames) and lets it go; false if it never held. </summary>
        public bool HoldUntil(Microsoft.Xna.Framework.Input.Keys enKey, Func<Game1, bool> condition, int iMax)
        {
            Run(() => lenKeysDown.Add(enKey));
            bool bHeld = FramesUntil(condition, iMax);
            Run(() => lenKeysDown.Remove(enKey));
            return bHeld;
        }

        /// <summary> Waits until the main menu has settled on the page (no move to another page left), and some frames more. </summary>
        public void WaitForMenu(GlobalData.MainMenu.MenuLevel enLevel)
        {
            Xunit.Assert.True(FramesUntil(g => g.xGlobalData.xMainMenuData.enMenuLevel == enLevel && g.xGlobalData.xMainMenuData.enTargetMenuLevel == GlobalData.MainMenu.MenuLevel.Null, 300),
                Run(g => "menu page " + g.xGlobalData.xMainMenuData.enMenuLevel + ", game " + g.xStateMaster.enGameState + ", fatal error: " + Fatal(g)));
            Frames(10);
        }

        /// <summary> Leaves the start screen (Z) if it shows and waits for the main menu's top page. </summary>
        public void OpenTopMenu()
        {
            if (Run(g => g.xGlobalData.xMainMenuData.enMenuLevel) == GlobalData.MainMenu.MenuLevel.PreMenu)
                Press(Microsoft.Xna.Framework.Input.Keys.Z);
            WaitForMenu(GlobalData.MainMenu.MenuLevel.TopMenu);
        }

        /// <summary> Presses Down until the selection is the wanted entry. </summary>
        public void PressDownUntil(Func<int> selection, int iWanted)
        {
            for (int i = 0; i < 10 && Run(g => selection()) != iWanted; i++)
                Press(Microsoft.Xna.Framework.Input.Keys.Down);
            Xunit.Assert.Equal(iWanted, Run(g => selection()));
        }

        /// <summary>
        /// In play, by keys: the in-game menu's System tab (left of the first), its entry above the first: Save and Quit, or End Run
        /// in an arcade run. The menu keeps its cursors, so they are put on the first tab and entry first.
        /// </summary>
        public void PressSaveAndQuit()
        {
            Press(Microsoft.Xna.Framework.Input.Keys.Escape);
            Run(g => g.xInGameMenu.xTopView.enSelectedMainView = InGameMenu.BaseView.Character);
            Press(Microsoft.Xna.Framework.Input.Keys.Left);
            Press(Microsoft.Xna.Framework.Input.Keys.Z);
            Run(g => g.xInGameMenu.xSystemView.enSelectedCategory = InGameMenu.SystemView.Categories.OptionsVideo);
            Press(Microsoft.Xna.Framework.Input.Keys.Up);
            Press(Microsoft.Xna.Framework.Input.Keys.Z);
        }

        /// <summary>
        /// From the main menu by keys: arcade mode, single player, a random hero of the given name; true once
        /// the player stands in Arcadia.
        /// </summary>
        public bool EnterArcadia(string sName)
        {
            OpenArcadeNamePage();
            Run(g => g.xTextInputMaster.lxActiveInputs["EnterName"].sInput = sName);
            Press(Microsoft.Xna.Framework.Input.Keys.Enter);
            return FramesUntil(g => Fatal(g) != null || g.xStateMaster.enGameState == StateMaster.GameStates.InGame && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia
                && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000) && Fatal(Game) == null;
        }

        /// <summary> From the main menu by keys: arcade mode, single player, a random hero, to the name page. </summary>
        public void OpenArcadeNamePage()
        {
            GlobalData.MainMenu xMenu = Game.xGlobalData.xMainMenuData;
            OpenTopMenu();
            PressDownUntil(() => xMenu.iTopMenuSelection, 1);
            Press(Microsoft.Xna.Framework.Input.Keys.Z);
            WaitForMenu(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle);
            PressDownUntil(() => xMenu.iMultiOrSingleplayerSelection, 0);
            Press(Microsoft.Xna.Framework.Input.Keys.Z);
            WaitForMenu(GlobalData.MainMenu.MenuLevel.SelectCreateOrRandom);
            PressDownUntil(() => xMenu.iCreateOrRandomizeRogueSelection, 1);
            Press(Microsoft.Xna.Framework.Input.Keys.Z);
            WaitForMenu(GlobalData.MainMenu.MenuLevel.EnterName);
        }

        /// <summary>
        /// In Arcadia, walks right of the arrival point (past the Well's build sign, which stands on the road below it once the
        /// town's intro is over) and down into its gate; true once the run's first room (floor 1) is loaded.
        /// </summary>
        public bool WalkIntoArcadiasGate()
        {
            Frames(30);
            return HoldUntil(Microsoft.Xna.Framework.Input.Keys.Right, g => g.xLocalPlayer.xEntity.xTransform.v2Pos.X >= 980, 60)
                && HoldUntil(Microsoft.Xna.Framework.Input.Keys.Down, g => g.xLevelMaster.xZoningHelper.iZoningStateProgress != 0, 600)
                && FramesUntil(g => Fatal(g) != null || g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0 && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset, 100000)
                && Fatal(Game) == null;
        }

        /// <summary> True once play runs in the zone, loaded and not zoning (at most iMax frames), and the game has no fatal error. </summary>
        public bool ArrivedIn(Level.ZoneEnum enZone, int iMax) => FramesUntil(g => Fatal(g) != null || g.xStateMaster.enGameState == StateMaster.GameStates.InGame
            && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0 && g.xLevelMaster.xCurrentLevel.enZone == enZone, iMax) && Fatal(Game) == null;

        /// <summary>
        /// Closes by Z the notices of new NPCs that hold the input on an arrival in Arcadia (once the town's intro is over, the
        /// third return from a run brings one).
        /// </summary>
        public void CloseNewNPCNotices()
        {
            for (int i = 0; i < 5 && FramesUntil(g => g.xStolenInput is Watchers.NewNPCInArcadiaPopupWatcher xNotice && xNotice.iAppearCounter < 0, 60); i++)
            {
                Press(Microsoft.Xna.Framework.Input.Keys.Z);
                Frames(15);
            }
        }

        /// <summary> Hosts a story game with a new character (slot 0, no password); true once this game is the server, in its lobby. </summary>
        public bool HostStoryGame(string sCharacter)
        {
            Run(() =>
            {
                Game1 g = Game;
                g.xStateMaster.enGameMode = StateMaster.GameModes.Story;
                g.xGlobalData.xMainMenuData.enCharSelectReason = GlobalData.MainMenu.CharSelectReason.MultiPlayerHost;
                g.xGlobalData.xMainMenuData.sMultiplayerServerPassword = "";
                g.xGameSessionData.iSaveSlot = 0;
                g._Menu_CreateCurrentCharacter(sCharacter);
                g._Menu_CharacterSelect_Selected();
            });
            return Run(g => g.xNetworkInfo.enCurrentRole) == NetworkHelperInterface.NetworkRole.Server;
        }

        /// <summary> Steps frames until the condition holds, for at most the given seconds of real time (for waits on another process). </summary>
        public bool RunUntil(Func<Game1, bool> condition, double dSeconds)
        {
            System.Diagnostics.Stopwatch xWatch = System.Diagnostics.Stopwatch.StartNew();
            while (xWatch.Elapsed.TotalSeconds < dSeconds)
                if (FramesUntil(condition, 30))
                    return true;
            return false;
        }

        /// <summary> The enemy strikes once around itself (a circle of 20 on the players' layer, 10 damage) for two frames, as an enemy's attack does. </summary>
        public void EnemyStrikes(Enemy xEnemy)
        {
            AttackPhase xBite = null;
            Run(() =>
            {
                xBite = new AttackPhase(xEnemy);
                xBite.AddCollider(new SphereCollider(20, Microsoft.Xna.Framework.Vector2.Zero, xEnemy.xTransform, 0, xEnemy));
                xBite.lenLayers.Add(Collider.ColliderLayers.Players);
                xBite.xStats.iBaseDamage = 10;
                xBite.RegisterCurrent();
            });
            Frames(2);
            Run(() => xBite.UnregisterCurrent());
        }

        /// <summary>
        /// Lets go of all keys, closes the in-game menu and quits the session if one runs (in play, or a hosted or
        /// joined game's lobby); the game is then at the main menu's top page.
        /// </summary>
        public void QuitToMainMenu()
        {
            Run(() =>
            {
                lenKeysDown.Clear();
                // A shop or dialogue that a failed test left open would hold the next game's input: it is closed first.
                if (Game.xShopMenu.bInMenu)
                    Game.xShopMenu.ExitShop();
                Game.xDialogueSystem.EndDialogueFinal();
            });
            // ExitShop locks the game's buttons (iMenuExitLock) until its input sees them up, which only a frame in play does:
            // quit in the same frame, the lock would take the next game's first press (its Escape would open no menu).
            Frames(1);
            Run(() =>
            {
                if (Game.xStateMaster.enGameState == StateMaster.GameStates.InGame || Game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.LocalOnly)
                {
                    if (Game.xInGameMenu.bInGameMenu)
                        Game.xInGameMenu.TrueExit();
                    Game._State_QuitSession();
                }
            });
            Frames(5);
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
            // A stepped frame is one update, whatever the real time: the game turns XNA's fixed time step on once its splash is
            // over (which waits for or catches up with real time, two updates or more a frame on a slow machine), and its own
            // wall-clock pacer (bStopWatchTimed) on for good once its clock and XNA's disagree.
            Game.IsFixedTimeStep = false;
            Game.bStopWatchTimed = false;
            if (HoldMessages || !xHeldMessages.IsEmpty)
            {
                ConcurrentQueue<Lidgren.Network.NetIncomingMessage> xIncoming = (ConcurrentQueue<Lidgren.Network.NetIncomingMessage>)xIncomingMessages.GetValue(Game.xNetworkInfo.server);
                while (xIncoming.TryDequeue(out Lidgren.Network.NetIncomingMessage xMessage))
                    xHeldMessages.Enqueue(xMessage);
                while (!HoldMessages && xHeldMessages.TryDequeue(out Lidgren.Network.NetIncomingMessage xMessage))
                    xIncoming.Enqueue(xMessage);
            }
            Game.RunOneFrame();
            if (HoldGraphicsWork == null || !HoldGraphicsWork(Game))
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

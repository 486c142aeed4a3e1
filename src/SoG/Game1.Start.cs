/*
 * Sets up the game object and draws each frame. The constructor makes only the graphics manager,
 * the content manager, the app data path, global data and the network helper. Initialize builds
 * the masters, input helpers, options and entity dictionaries, and LoadContent adds the sprite
 * batch. Draw shows a splash until the startup stage reaches 100, then renders the menu or
 * playfield into the master render target and scales it onto the back buffer through
 * _Draw_PresentMasterTarget. Device event handlers remake derived textures after a reset and
 * unbind the render target before disposal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Only what Program.Main touches before Run() is made here; everything else is made in
        /// Initialize, once Program.game is set.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            // The window starts at 1280x720, twice the 640x360 master target in each direction.
            // Turning IsFixedTimeStep off makes Update and Draw run at a variable rate instead of
            // a fixed step.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            IsFixedTimeStep = false;
            Content = new Placeholders.BlankContentManager(Services, "Content");
            Content.RootDirectory = "Content";
            // sAppData ends in a slash, so file names can be appended directly.
            sAppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/Secrets of Elmevo/";

            xGlobalData = new GlobalData();
            xNetworkInfo = new NetworkHelperInterface();
        }

        protected override void Initialize()
        {
            // A separate content manager for the initial load shares the root directory of
            // Content.
            contInitialLoad = new Placeholders.BlankContentManager(Services, Content.RootDirectory);
            EventInput.EventInput.Initialize(Window);

            // Logic and visuals use separate generators, so draws made for visuals never advance
            // the logic sequence.
            randomInLogic = new Random();
            randomInVisual = new Random();

            xOptions = new Options();
            xStateMaster = new StateMaster();
            xCamera = new Camera();
            xRenderMaster = new RenderMaster();
            xLevelMaster = new LevelMaster();
            xCollisionMaster = new CollisionMaster();
            xEntityMaster = new EntityMaster();
            xGameSessionData = new GameSessionData();
            xTextInputMaster = new TextInputMaster();
            xDialogueSystem = new DialogueSystem();
            xInput_Game = new LocalInputHelper();
            xInput_Menu = new LocalInputHelper();
            // The settings (and key bindings) are read once both input helpers exist; the legacy
            // binary file is the fallback. The first splash frame applies their window size.
            if (!xOptions.LoadText())
                xOptions.LoadBinary();

            // Entity dictionaries are keyed by ushort IDs; players are keyed by their long
            // connection identifier.
            dixPlayers = new Dictionary<long, PlayerView>();
            dixEnemyList = new Dictionary<ushort, Enemy>();
            dixNPCList = new Dictionary<ushort, NPC>();
            dixItemList = new Dictionary<ushort, Item>();
            dixLocalItemList = new Dictionary<ushort, Item>();
            dsxEffects = new Dictionary<string, SpriteEffectWrapper>();

            // Called last: in XNA, base.Initialize calls LoadContent, which creates the sprite
            // batch on the graphics device.
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        /// <summary>Runs the current startup stage (xInitLoad.iPreLoadState) on its own thread.</summary>
        public void _InitiateStartupThread()
        {
            xThreadManager.CreateNewThread("Startup", __StartupThreadExecute).Start();
        }

        /// <summary>Writes exceptionFatalError to the error log in sAppData, at most once per cooldown.</summary>
        public void Crash()
        {
            // The error is always printed to the console; only the file write is limited, by
            // setting iCrashReportCooldown to 300 and skipping the write while it is above zero.
            Console.WriteLine(sErrorOutputAddon + exceptionFatalError);
            if (iCrashReportCooldown > 0)
                return;
            iCrashReportCooldown = 300;
            OutputError("ErrorLog.txt", exceptionFatalError.ToString());
        }

        /// <summary>Borderless window covering the whole display; bApplyNow applies it at once.</summary>
        public void _Options_EnterWindowFullscreen(bool bApplyNow)
        {
            DisplayMode xMode = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
            // Fullscreen mode is turned off and the window is made borderless at the top-left
            // corner, sized to the adapter's current display mode, e.g. 1920x1080 on a 1080p
            // display. Without bApplyNow, the values wait for a later ApplyChanges.
            graphics.IsFullScreen = false;
            Window.IsBorderless = true;
            Window.Position = Point.Zero;
            graphics.PreferredBackBufferWidth = xMode.Width;
            graphics.PreferredBackBufferHeight = xMode.Height;
            if (bApplyNow)
                graphics.ApplyChanges();
        }

        void graphics_DeviceReset(object sender, EventArgs e)
        {
            // After a device reset, each DerivedTexture in the remake list is rebuilt.
            foreach (DerivedTexture dxTex in xRenderMaster.lxRemakeOnAdapterReset)
                dxTex.Remake();
        }

        void graphics_DeviceDisposing(object sender, EventArgs e)
        {
            // Unbinds any render target from the device before it is disposed.
            GraphicsDevice.SetRenderTarget(null);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Below stage 100, only the splash is drawn and the rest of the frame is skipped.
            if (xInitLoad.iPreLoadState < 100)
            {
                _Draw_Splash();
                base.Draw(gameTime);
                return;
            }

            // Prerendering runs before the master target is bound.
            _RenderMaster_Prerender();

            GraphicsDevice.SetRenderTarget(RenderMaster.rt2dMasterTarget);
            GraphicsDevice.Clear(RenderMaster.colPlayfieldBackground);
            // All menu and playfield drawing goes into one deferred batch on the master target
            // with point sampling, so pixels stay sharp when scaled up.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            if (xStateMaster.enGameState == StateMaster.GameStates.MainMenu)
            {
                _Menu_Render(spriteBatch);
            }
            else if (xStateMaster.enGameState == StateMaster.GameStates.InGame && xLevelMaster.xZoningHelper.iZoningStateProgress == 3)
            {
                // The level load thread fills the render lists meanwhile (the game's logic waits
                // too): a list read as it grows may hand out an empty slot, so only the fade is drawn.
                _RenderMaster_RenderFade();
            }
            else if (xStateMaster.enGameState == StateMaster.GameStates.InGame && !xRenderMaster.bNoPlayfieldRender)
            {
                // Drawn back to front: parallax, background, shadow layers in dictionary order,
                // then the below, sorted, above and above-all lists. The GUI, absolute GUI,
                // in-game menu top, shop and dialogue follow, with the fade last.
                _Draw_RenderList(xRenderMaster.lxParallax);
                _Draw_RenderList(xRenderMaster.lxBackground);
                foreach (List<RenderComponent> lxLayer in xRenderMaster.dilxShadowLayers.Values)
                    _Draw_RenderList(lxLayer);
                _Draw_RenderList(xRenderMaster.lxBelowSorted);
                _Draw_RenderList(xRenderMaster.lxSortedRenderComponents);
                _Draw_RenderList(xRenderMaster.lxAboveSorted);
                _Draw_RenderList(xRenderMaster.lxAboveAll);
                _RenderMaster_RenderGUI();
                _Draw_RenderList(xRenderMaster.lxAbsoluteGUIRenderComponents);
                if (xInGameMenu.bInGameMenu)
                    _InGameMenu_RenderTopStuff();
                _ShopMenu_Render();
                _Dialogue_Render();
                _RenderMaster_RenderFade();
            }
            spriteBatch.End();
            // The game over screen and the post-playfield queue are drawn after the batch has
            // ended.
            if (xStateMaster.enGameState == StateMaster.GameStates.InGame && xStateMaster.enPlayingState == StateMaster.GameplayStates.GameOverScreen)
                _State_RenderGameover();
            for (int i = 0; i < xRenderMaster.lxPostPlayfieldRenderQueue.Count; i++)
                xRenderMaster.lxPostPlayfieldRenderQueue[i].PreRender(spriteBatch, GraphicsDevice);

            _Draw_PresentMasterTarget();
            base.Draw(gameTime);
        }

        void _Draw_RenderList(List<RenderComponent> lxList)
        {
            // The indexed loop reads Count on each pass, so components appended during rendering
            // are still drawn this frame.
            for (int i = 0; i < lxList.Count; i++)
                lxList[i].Render(spriteBatch);
        }

        /// <summary>The loading screen: the clouds and birds of xInitLoad, once the splash has made them.</summary>
        void _Draw_Splash()
        {
            GraphicsDevice.SetRenderTarget(RenderMaster.rt2dMasterTarget);
            GraphicsDevice.Clear(Color.Black);
            // The device is cleared even when the master target does not exist yet; in that case
            // nothing else is drawn or presented.
            if (RenderMaster.rt2dMasterTarget == null)
                return;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            // Splash states gate the layers: clouds from state 4, birds from state 8. Birds are
            // drawn before clouds, so clouds cover them.
            if (xInitLoad.iSplashState >= 8)
            {
                foreach (AnimatedRenderComponent xBird in xInitLoad.lrcBirds)
                    xBird.Render(spriteBatch);
            }
            if (xInitLoad.iSplashState >= 4)
            {
                foreach (StaticRenderComponent xCloud in xInitLoad.lrcClouds)
                    xCloud.Render(spriteBatch);
            }
            spriteBatch.End();
            _Draw_PresentMasterTarget();
        }

        /// <summary>Scales the 640x360 master target onto the back buffer.</summary>
        void _Draw_PresentMasterTarget()
        {
            GraphicsDevice.SetRenderTarget(null);
            GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointClamp, DepthStencilState.Default, null);
            // Stretched over the whole viewport with opaque blending and point sampling, e.g. at
            // 1280x720 each master pixel becomes a 2x2 block.
            spriteBatch.Draw(RenderMaster.rt2dMasterTarget, GraphicsDevice.Viewport.Bounds, Color.White);
            spriteBatch.End();
        }
    }
}

/*
 * Holds the renderer's shared state. The static Init loads common textures, builds the stencil
 * states used for twilight masking and creates every 640x360 render target. Per-room instance
 * lists hold RenderComponents by layer: the Register methods fill them and set bRegistered,
 * UnregisterRenderComponenent takes one component out of all of them, and Unload empties them at a
 * room change. Most Register methods do nothing but log when called on the LevelMaster preloader
 * thread. Palette helpers pack clothing and weapon colors into a 36-slot array, which is split
 * into the shader's two replacement palette parameters.
 */
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;

namespace SoG
{
    public partial class RenderMaster
    {
        #region Custom Classes

        public partial class OutputScreenshotSequence
        {
            /// <summary>
            /// Number of shots requested by the last DoIt call; DoIt also allocates exactly this
            /// many render targets.
            /// </summary>
            public int iTargetScreenShots;
            /// <summary>
            /// DoIt resets this counter and iCounter to zero, so each sequence starts from the
            /// first shot.
            /// </summary>
            public int iScreenShotCounter = 0;
            /// <summary>
            /// Delay value passed to DoIt, stored unchanged.
            /// </summary>
            public int iScreenShotDelay;
            public int iCounter = 0;

            /// <summary>
            /// Starts a new sequence. It resets all counters, stores the shot count and delay, and
            /// rebuilds lxParallellTargets so it holds exactly iShots targets. With iShots of zero
            /// or less, the loop never runs and the list stays empty.
            /// </summary>
            public void DoIt(GraphicsDevice gd, int iShots, int iDelay)
            {
                iScreenShotCounter = 0;
                iCounter = 0;
                iTargetScreenShots = iShots;
                iScreenShotDelay = iDelay;
                iPassedShots = 0;
                // The old targets are disposed before the list is cleared, and each call allocates
                // iShots new 640x360 GPU surfaces.
                foreach (RenderTarget2D rt2d in lxParallellTargets)
                    rt2d.Dispose();
                lxParallellTargets.Clear();

                //Create the render targets
                for (int i = 0; i < iShots; i++)
                {
                    // Each target has the same size, color format and depth/stencil format as the
                    // playfield targets created in Init.
                    lxParallellTargets.Add(new RenderTarget2D(gd, CameraWidth, CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8));
                }
            }
        }

        #endregion

        #region Members

        #region Element handling

        //Configuration
        public const int CameraWidth = 640;
        /// <summary>
        /// Every render target in this class is CameraWidth x CameraHeight, a 16:9 surface.
        /// </summary>
        public const int CameraHeight = 360;
        public static float fGUIVirtualHeight = 1000f;

        //Per-frame calculations
        public static PlayfieldRenderPass enPlayfieldPassOne = PlayfieldRenderPass.Standard;
        /// <summary>
        /// enCurrentPass chooses between these two values by iCurrentPass.
        /// </summary>
        public static PlayfieldRenderPass enPlayfieldPassTwo = PlayfieldRenderPass.Standard;
        public static bool NowRenderingTwilight = false;
        public static int TwilightTransition = 0;
        public BossNameAppears xBossPresentation;
        public ScreenFade xCurrentScreenFade = null;

        /// <summary>
        /// Zero selects enPlayfieldPassOne through enCurrentPass; any other value, not just 1,
        /// selects enPlayfieldPassTwo.
        /// </summary>
        public static int iCurrentPass = 0;
        /// <summary>
        /// The readonly default cannot be reassigned. colPlayfieldBackground below starts with the
        /// same color, but it is a separate, writable copy.
        /// </summary>
        public static readonly Color colDefaultPlayfieldBackground = new Color(33, 35, 30);
        public static Color colPlayfieldBackground = new Color(33, 35, 30);
        public bool bNoPlayfieldRender = false;
        public bool bInverseRender = false;
        public static BlendState oldBlendState;
        public static DepthStencilState oldStencilState; //Only here.
        public bool bInfernoRender = false;
        public bool bDalbedexBattleRender = false;
        public bool _bForceTwilightRender = false;

        //Substitution components
        public RenderMaster.OutputScreenshotSequence xSequenceOutput = new OutputScreenshotSequence();

        /// <summary>
        /// One list per layer. RegisterComponent sends each SubRenderLayer value to its list. Order
        /// is insertion order unless a bToBack flag, an index or a Move method changes it.
        /// </summary>
        public List<RenderComponent> lxParallax = new List<RenderComponent>();
        public List<RenderComponent> lxBackground = new List<RenderComponent>();
        /// <summary>
        /// Keyed by shadow layer number. A SortedDictionary enumerates Values in ascending key
        /// order, so layer 10 comes before the default layer 60.
        /// </summary>
        public SortedDictionary<int, List<RenderComponent>> dilxShadowLayers = new SortedDictionary<int, List<RenderComponent>>();
        public List<RenderComponent> lxBelowSorted = new List<RenderComponent>();
        public List<RenderComponent> lxSortedRenderComponents = new List<RenderComponent>();
        public List<RenderComponent> lxAboveSorted = new List<RenderComponent>();
        public List<RenderComponent> lxGUIRenderComponents = new List<RenderComponent>();
        public List<RenderComponent> lxAboveAll = new List<RenderComponent>();
        public List<RenderComponent> lxDynamicLights = new List<RenderComponent>();
        public List<RenderComponent> lxAbsoluteGUIRenderComponents = new List<RenderComponent>();

        /// <summary>
        /// Only sorted components whose _bResortHeight was set when they were registered go in
        /// here. Being a HashSet, adding the same component twice keeps one entry.
        /// </summary>
        public HashSet<RenderComponent> lxResortHeight = new HashSet<RenderComponent>();

        //Cool zoom control
        public CoolZoomControls xCoolZoomControls = new CoolZoomControls();
        public ZoomControls xZoomControls = new ZoomControls();

        //Twilight control
        public PlayfieldRenderPassTransition xPlayfieldPassTransition;
        /// <summary>
        /// All five stencil states below are configured in Init; they stay null until Init runs.
        /// </summary>
        public static DepthStencilState maskDepthState01;
        public static DepthStencilState maskDepthState02;
        public static DepthStencilState maskDepthState03_InvertedStencil; //for after masking where the draw is the opposite of the default mask function
        public static BlendState maskStencilBlendState;
        public static DepthStencilState maskDepthStateErase;
        /// <summary>
        /// All render targets are created in Init with the camera size and a Depth24Stencil8
        /// buffer, so the mask stencil states can be used on any of them.
        /// </summary>
        public static RenderTarget2D rt2dPlayfieldPostProcess;
        public static RenderTarget2D rt2dPlayfieldTarget;
        public static RenderTarget2D rt2dPlayfieldTarget_2ndPass;
        public static RenderTarget2D rt2dPlayfieldTarget_TwilightPass;
        public static RenderTarget2D rt2dPlayfieldTarget_TwilightMerge;
        public static RenderTarget2D rt2dPlayfieldTarget_Merged;
        public static RenderTarget2D rt2dHUDTarget;
        public static RenderTarget2D rt2dGUITarget;
        public static RenderTarget2D rt2dPostProcess;
        public static RenderTarget2D rt2dMasterTarget;
        public static RenderTarget2D rt2dBossNameTarget;

        //Local darkness
        public List<LocalDarkness> lxLocalDarknessAreas = new List<LocalDarkness>();

        //Texture snatch
        public List<SnatchRenderComponent> lxTextureSnatchers = new List<SnatchRenderComponent>();
        /// <summary>
        /// AddToPrerenderQueue keeps this list free of duplicates.
        /// </summary>
        public List<IPreRenderable> lxPreRenderQueue = new List<IPreRenderable>();
        /// <summary>
        /// RemoveFromPrerenderQueue adds entries here instead of removing them from
        /// lxPreRenderQueue. There is no Contains check, so the same entry can appear more than
        /// once.
        /// </summary>
        public List<IPreRenderable> lxRemoveFromPrerender = new List<IPreRenderable>();
        public List<IPreRenderable> lxPostPlayfieldRenderQueue = new List<IPreRenderable>();

        //Brightness update to playfield
        public float fDesaturatePostProcess = 1;

        //Settings remember list
        public List<DerivedTexture> lxRemakeOnAdapterReset = new List<DerivedTexture>();

        #endregion
        #region Textures

        /// <summary>
        /// Init sets contPlayerStuff to a BlankContentManager that shares the given manager's
        /// service provider and root directory.
        /// </summary>
        public static ContentManager contPlayerStuff;
        public static ContentManager contVeryCommonShit;

        public static Texture2D txNoTex;
        public static Texture2D txNullTex;
        public static Texture2D txNullTex_ForceRender;
        public static Texture2D txCircleRad25;
        public static Texture2D txCircleRad75;
        public static Texture2D txCircleRad150;
        public static Texture2D txTransitionCircleRad150;
        public static Texture2D txLoading;
        public static Texture2D txLoadingOk;
        public static Texture2D txPotionIconMask;

        #endregion

        #region Reflections/distortions control

        public DistortionControl xDistortions;
        public ReflectionControl xReflections;
        public ShadowLayerControl xShadowLayerControl;
        /// <summary>
        /// Filled by LoadLightSources under short key names; a repeat call replaces the entries.
        /// </summary>
        public Dictionary<string, Texture2D> dstxLightSources = new Dictionary<string, Texture2D>();

        #endregion

        #region Localization

        public static LocalizedTextures _xLocalizedTextures_Default;
        public static LocalizedTextures xLocalizedTextures = null;

        #endregion

        #endregion
        #region Properties

        /// <summary>
        /// Reads iCurrentPass: 0 returns enPlayfieldPassOne, and 1 or any other value returns
        /// enPlayfieldPassTwo.
        /// </summary>
        public static PlayfieldRenderPass enCurrentPass
        {
            get
            {
                if (iCurrentPass == 0) return enPlayfieldPassOne;
                else return enPlayfieldPassTwo;
            }
        }
        /// <summary>
        /// True if any one condition holds. Example: TwilightTransition is 0 and nothing is forced,
        /// but the entity master's twilight control holds two mask components, so the result is
        /// true.
        /// </summary>
        public bool TwilightShouldBeRendered
        {
            get
            {
                return RenderMaster.TwilightTransition != 0 || _bForceTwilightRender || Program.game.xEntityMaster.xTwilightControl.lxTwilightMaskRendercomps.Count > 0;
            }
        }

        #endregion
        #region Functional methods
        
        /// <summary>
        /// The Contains check is a linear scan, so queuing the same object twice leaves one entry.
        /// </summary>
        public void AddToPrerenderQueue(IPreRenderable xRC)
        {
            if (!lxPreRenderQueue.Contains(xRC))
                lxPreRenderQueue.Add(xRC);
        }

        /// <summary>
        /// Only records the request in lxRemoveFromPrerender; lxPreRenderQueue is left unchanged by
        /// this call.
        /// </summary>
        public void RemoveFromPrerenderQueue(IPreRenderable xRC)
        {
            lxRemoveFromPrerender.Add(xRC);
        }

        #endregion
        #region Use only in shader effects

        /// <summary>
        /// Writes a render target to disk as a PNG at its full size. CreateDirectory also creates
        /// any missing parent folders. FileMode.Create replaces an existing file of the same name.
        /// The path is joined with "/", so sDirectory should not end with a separator.
        /// </summary>
        public static void OutputRendertarget(RenderTarget2D rt2dSource, string sDirectory, string sFileName)
        {
            if (!System.IO.Directory.Exists(sDirectory))
            {
                System.IO.Directory.CreateDirectory(sDirectory);
            }

            System.IO.FileStream fs = new System.IO.FileStream(sDirectory + "/" + sFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            rt2dSource.SaveAsPng(fs, rt2dSource.Width, rt2dSource.Height);
            fs.Close();
        }

        /// <summary>
        /// Unpacks the clothing set's five color choices and passes them to the array builder
        /// below.
        /// </summary>
        public static Vector4[] CreateRecolorArray(PlayerPalette.ClothingSet set)
        {
            return CreateRecolorArray(set.enSkinColor, set.enPonchoColor, set.enShirtColor, set.enPantColor, set.enShoeColor);
        }

        public static Vector4[] CreateRecolorArray(PlayerPalette.SkinColors enSkinColor, PlayerPalette.PonchoColors enPonchoColor,
                                    PlayerPalette.PonchoColors enShirtColor, PlayerPalette.PonchoColors enPantColor, PlayerPalette.ShoeColors enShoeColor)
        {
            // Slot layout: 0-7 poncho, 8-13 shirt, 14-19 pants, 20-23 shoes, 24-31 skin. Slots
            // 32-35 are not filled here and stay at Vector4.Zero; the PlayerView overload writes
            // the weapon colors into them. Shirt and pants take PonchoColors values but read their
            // own palette dictionaries.
            Vector4[] arrToSet = new Vector4[36];

            for (int i = 0; i < 8; i++)
                arrToSet[i] = PlayerPalette.denPonchoPalettes[enPonchoColor].av4Palette[i];

            for (int i = 8; i < 14; i++)
                arrToSet[i] = PlayerPalette.denShirtPalettes[enShirtColor].av4Palette[i - 8];

            for (int i = 14; i < 20; i++)
                arrToSet[i] = PlayerPalette.denPantPalettes[enPantColor].av4Palette[i - 14];

            for (int i = 20; i < 24; i++)
                arrToSet[i] = PlayerPalette.denShoePalettes[enShoeColor].av4Palette[i - 20];

            for (int i = 24; i < 32; i++)
                arrToSet[i] = PlayerPalette.denSkinPalettes[enSkinColor].av4Palette[i - 24];

            return arrToSet;
        }

        public static void ChangeClothingSetInShader(Effect shader, PlayerPalette.ClothingSet set)
        {
            // Slots 32-35 stay zero here, because this overload has no weapon to take colors from.
            Vector4[] katt = CreateRecolorArray(set);
            RenderMaster.ChangeClothingSetInShader(shader, katt);
        }

        public static void ChangeClothingSetInShader(Effect shader, PlayerView xPlayer)
        {
            Vector4[] katt = RenderMaster.CreateRecolorArray(xPlayer.xEquipment.xClothingSet);

            // Without a display weapon, the four weapon slots stay zero vectors. With one, its
            // palette's first four entries fill slots 32-35.
            if (xPlayer.xEquipment.DisplayWeapon != null)
            {
                katt[32] = xPlayer.xEquipment.DisplayWeapon.av4WeaponPalette[0];
                katt[33] = xPlayer.xEquipment.DisplayWeapon.av4WeaponPalette[1];
                katt[34] = xPlayer.xEquipment.DisplayWeapon.av4WeaponPalette[2];
                katt[35] = xPlayer.xEquipment.DisplayWeapon.av4WeaponPalette[3];
            }

            RenderMaster.ChangeClothingSetInShader(shader, katt);
        }

        /// <summary>
        /// Splits a 36-entry array into the shader's two parameters: slots 0-15 go to
        /// ReplacementPalette (poncho, shirt and the first two pants colors) and slots 16-35 to
        /// ReplacementPalette2. katt must hold at least 36 entries, or the copy loops throw
        /// IndexOutOfRangeException.
        /// </summary>
        public static void ChangeClothingSetInShader(Effect shader, Vector4[] katt)
        {
            Vector4[] palette1 = new Vector4[16];
            Vector4[] palette2 = new Vector4[20];

            for (int i = 0; i < 16; i++)
                palette1[i] = katt[i];

            for (int i = 0; i < 20; i++)
                palette2[i] = katt[i + 16];

            shader.Parameters["ReplacementPalette"].SetValue(palette1);
            shader.Parameters["ReplacementPalette2"].SetValue(palette2);
        }

        /// <summary>
        /// Same split, but accepts a shorter array: both loops stop at katt.Length and the
        /// remaining slots stay zero. Example: a 20-entry array fills all 16 slots of palette1,
        /// puts entries 16-19 into palette2's first 4 slots, and leaves the other 16 at zero.
        /// </summary>
        public static void ChangeClothingSetInShader_IncompleteSet(Effect shader, Vector4[] katt)
        {
            Vector4[] palette1 = new Vector4[16];
            Vector4[] palette2 = new Vector4[20];

            for (int i = 0; i < 16 && i < katt.Length; i++)
                palette1[i] = katt[i];

            for (int i = 0; i < 20 && i + 16 < katt.Length; i++)
                palette2[i] = katt[i + 16];

            shader.Parameters["ReplacementPalette"].SetValue(palette1);
            shader.Parameters["ReplacementPalette2"].SetValue(palette2);
        }

        #endregion

        /// <summary>
        /// One-time static setup. It needs the game's GraphicsDevice to exist already, since it
        /// reads it from Program.GetTheGame() to build the render targets.
        /// </summary>
        public static void Init(ContentManager Content)
        {
            contPlayerStuff = new Placeholders.BlankContentManager(Content.ServiceProvider, Content.RootDirectory);

            txCircleRad25 = Content.Load<Texture2D>("5050circle");
            txCircleRad75 = Content.Load<Texture2D>("150150circle");
            txCircleRad150 = Content.Load<Texture2D>("300300circle");
            txTransitionCircleRad150 = Content.Load<Texture2D>("transitioneffect");
            txNoTex = Content.Load<Texture2D>("notex");
            txNullTex = Content.Load<Texture2D>("nulltex");
            txNullTex_ForceRender = Content.Load<Texture2D>("nulltex2");

            txLoading = Content.Load<Texture2D>("GUI/HUD/loading");
            txLoadingOk = Content.Load<Texture2D>("GUI/HUD/loading_ok");

            txPotionIconMask = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Potions/iconrendermask");
            
            #region Twilight Transition initializations
            
            // maskStencilBlendState writes no color channels, so a draw using it changes only the
            // stencil buffer. The depth-stencil states then either write a mask (Erase, 01) or
            // test against it (02, 03).
            maskStencilBlendState = new BlendState();
            maskDepthStateErase = new DepthStencilState();
            maskDepthState01 = new DepthStencilState();
            maskDepthState02 = new DepthStencilState();
            maskDepthState03_InvertedStencil = new DepthStencilState();
            maskStencilBlendState.ColorWriteChannels = ColorWriteChannels.None; //Surface channels are write-protected together with stencil ops.
            maskStencilBlendState.ColorSourceBlend = Blend.One;
            maskStencilBlendState.ColorDestinationBlend = Blend.Zero;

            // Erase: the test always passes and Replace writes the reference 0, clearing the
            // stencil wherever something is drawn.
            maskDepthStateErase.StencilFunction = CompareFunction.Always; //enforce I guess
            maskDepthStateErase.StencilEnable = true;
            maskDepthStateErase.ReferenceStencil = 0; //Erase if zero
            maskDepthStateErase.StencilPass = StencilOperation.Replace; //Set to zero
            // 01: the test always passes and Replace writes 1, marking every covered pixel as
            // inside the mask.
            maskDepthState01.StencilFunction = CompareFunction.Always; //enforce I guess
            maskDepthState01.StencilEnable = true;
            maskDepthState01.ReferenceStencil = 1; //Set to 1 by stencil
            maskDepthState01.StencilPass = StencilOperation.Replace;
            // 02: draws only where the stencil is not 0, which is inside the area that state 01
            // marked. Keep leaves the mask unchanged.
            maskDepthState02.StencilFunction = CompareFunction.NotEqual;
            maskDepthState02.StencilEnable = true;
            maskDepthState02.ReferenceStencil = 0;
            maskDepthState02.StencilPass = StencilOperation.Keep;
            // 03: draws only where the stencil equals 0, the inverse of state 02, so content lands
            // outside the mask.
            maskDepthState03_InvertedStencil.StencilFunction = CompareFunction.Equal;
            maskDepthState03_InvertedStencil.StencilEnable = true;
            maskDepthState03_InvertedStencil.ReferenceStencil = 0; //still zero
            maskDepthState03_InvertedStencil.StencilPass = StencilOperation.Keep;

            #endregion

            #region Render target initializations
           
            // No mipmaps; every target uses the camera size with color and 24-bit depth plus 8-bit
            // stencil.
            GraphicsDevice gd = Program.GetTheGame().GraphicsDevice;
            rt2dPlayfieldPostProcess = new RenderTarget2D(gd, CameraWidth, CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rt2dPlayfieldTarget = new RenderTarget2D(gd, CameraWidth, CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rt2dPlayfieldTarget_2ndPass = new RenderTarget2D(gd, CameraWidth, CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rt2dPlayfieldTarget_TwilightMerge = new RenderTarget2D(gd, CameraWidth, CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rt2dPlayfieldTarget_TwilightPass = new RenderTarget2D(gd, CameraWidth, CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rt2dPlayfieldTarget_Merged = new RenderTarget2D(gd, CameraWidth, CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rt2dHUDTarget = new RenderTarget2D(gd, CameraWidth, CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rt2dGUITarget = new RenderTarget2D(gd, CameraWidth, CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rt2dPostProcess = new RenderTarget2D(gd, CameraWidth, CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rt2dMasterTarget = new RenderTarget2D(gd, CameraWidth, CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rt2dBossNameTarget = new RenderTarget2D(gd, CameraWidth, CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

            // These six targets are assigned to static fields of ReflectionControl, so they exist
            // before any ReflectionControl instance does.
            ReflectionControl.rt2dSpritesFirstPass = new RenderTarget2D(gd, CameraWidth, CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            ReflectionControl.rt2dSpritesSecondPass = new RenderTarget2D(gd, CameraWidth, CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            ReflectionControl.rt2dSpritesMerged = new RenderTarget2D(gd, CameraWidth, CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            ReflectionControl.rt2dSurfacesFirstPass = new RenderTarget2D(gd, CameraWidth, CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            ReflectionControl.rt2dSurfacesSecondPass = new RenderTarget2D(gd, CameraWidth, CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            ReflectionControl.rt2dSurfacesMerged = new RenderTarget2D(gd, CameraWidth, CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

            #endregion
        }

        /// <summary>
        /// Uses the indexer instead of Add, so calling this again overwrites the same five keys
        /// instead of throwing on duplicates.
        /// </summary>
        public void LoadLightSources(ContentManager Content)
        {
            dstxLightSources["OmniSoftLightRad100"] = Content.Load<Texture2D>("Lighting/Dynamic/OmniSoftLightRad100");
            dstxLightSources["Square200x200"] = Content.Load<Texture2D>("Lighting/Dynamic/Squarelight200x200");
            dstxLightSources["OmniLightRad100"] = Content.Load<Texture2D>("Lighting/Dynamic/OmniLightRad100");
            dstxLightSources["OmniLightRad50"] = Content.Load<Texture2D>("Lighting/Dynamic/OmniLightRad50");
            dstxLightSources["OmniLightRad25"] = Content.Load<Texture2D>("Lighting/Dynamic/OmniLightRad25");
        }

        #region Register

        /// <summary>
        /// Routes to the matching Register method. A layer value not listed here is silently
        /// ignored. ShadowLayer always uses the default layer 60, and GUI always appends. The
        /// preloader check here returns before any routed method runs its own check.
        /// </summary>
        public void RegisterComponent(SubRenderLayer enSubRenderLayer, RenderComponent toAdd)
        {
            if (LevelMaster.IsPreLoaderThread) { Debug.WriteLine("Mistakenly tried to register as LevelMaster Preloader: " + toAdd.GetType().Name); return; }
            if (enSubRenderLayer == SubRenderLayer.Sorted) RegisterSortedRenderComponent(toAdd);
            else if (enSubRenderLayer == SubRenderLayer.AboveAll) RegisterAboveAllRenderComponent(toAdd);
            else if (enSubRenderLayer == SubRenderLayer.AboveSorted) RegisterAboveSorted(toAdd);
            else if (enSubRenderLayer == SubRenderLayer.Background) RegisterBackground(toAdd);
            else if (enSubRenderLayer == SubRenderLayer.Parallax) RegisterParallax(toAdd);
            else if (enSubRenderLayer == SubRenderLayer.ShadowLayer) RegisterShadowLayer(toAdd);
            else if (enSubRenderLayer == SubRenderLayer.BelowSorted) RegisterBelowSorted(toAdd);
            else if (enSubRenderLayer == SubRenderLayer.GUI) RegisterGUIRenderComponent(toAdd);

        }

        /// <summary>
        /// Plain append with no duplicate check. Registering twice puts the component in the list
        /// twice, and UnregisterRenderComponenent's List.Remove takes out only the first copy.
        /// </summary>
        public void RegisterParallax(RenderComponent p_toAdd)
        {
            if (LevelMaster.IsPreLoaderThread) { Debug.WriteLine("Mistakenly tried to register as LevelMaster Preloader: " + p_toAdd.GetType().Name); return; }

            lxParallax.Add(p_toAdd);
            p_toAdd.bRegistered = true;
        }

        public void RegisterBackground(RenderComponent p_toAdd)
        {
            if (LevelMaster.IsPreLoaderThread) { Debug.WriteLine("Mistakenly tried to register as LevelMaster Preloader: " + p_toAdd.GetType().Name); return; }

            lxBackground.Add(p_toAdd);
            p_toAdd.bRegistered = true;
        }

        /// <summary>
        /// Creates the list for iLayer the first time that key is used; later components with the
        /// same key are appended to it.
        /// </summary>
        public void RegisterShadowLayer(RenderComponent p_toAdd, int iLayer = 60)
        {
            if (LevelMaster.IsPreLoaderThread) { Debug.WriteLine("Mistakenly tried to register as LevelMaster Preloader: " + p_toAdd.GetType().Name); return; }

            if (!dilxShadowLayers.ContainsKey(iLayer))
            {
                dilxShadowLayers.Add(iLayer, new List<RenderComponent>());
            }

            dilxShadowLayers[iLayer].Add(p_toAdd);
            p_toAdd.bRegistered = true;
        }

        public void RegisterBelowSorted(RenderComponent p_toAdd)
        {
            if (LevelMaster.IsPreLoaderThread) { Debug.WriteLine("Mistakenly tried to register as LevelMaster Preloader: " + p_toAdd.GetType().Name); return; }

            lxBelowSorted.Add(p_toAdd);
            p_toAdd.bRegistered = true;
        }

        /// <summary>
        /// Insert throws ArgumentOutOfRangeException if iIndex is negative or greater than the
        /// list's Count; an index equal to Count appends.
        /// </summary>
        public void RegisterBelowSorted(RenderComponent p_toAdd, int iIndex)
        {
            if (LevelMaster.IsPreLoaderThread) { Debug.WriteLine("Mistakenly tried to register as LevelMaster Preloader: " + p_toAdd.GetType().Name); return; }

            lxBelowSorted.Insert(iIndex, p_toAdd);
            p_toAdd.bRegistered = true;
        }

        /// <summary>
        /// Unlike the other Register methods, this one checks bRegistered first. A component
        /// already flagged as registered, in any layer, is skipped here even if it is not in the
        /// sorted list.
        /// </summary>
        public void RegisterSortedRenderComponent(RenderComponent p_toAdd)
        {
            if(p_toAdd.bRegistered) return;

            if (LevelMaster.IsPreLoaderThread) { Debug.WriteLine("Mistakenly tried to register as LevelMaster Preloader: " + p_toAdd.GetType().Name); return; }
            if (p_toAdd._bResortHeight) lxResortHeight.Add(p_toAdd);
            lxSortedRenderComponents.Add(p_toAdd);
            p_toAdd.bRegistered = true;
        }

        public void RegisterAboveSorted(RenderComponent p_toAdd)
        {
            if (LevelMaster.IsPreLoaderThread) { Debug.WriteLine("Mistakenly tried to register as LevelMaster Preloader:" + p_toAdd.GetType().Name); return; }
            lxAboveSorted.Add(p_toAdd);
            p_toAdd.bRegistered = true;
        }

        /// <summary>
        /// Has no preloader thread check. bToBack puts the component at index 0, in front of every
        /// existing entry.
        /// </summary>
        public void RegisterAbsoluteGUIRenderComponent(RenderComponent p_toAdd, bool bToBack = false)
        {
            p_toAdd.bRegistered = true;
            if (bToBack) lxAbsoluteGUIRenderComponents.Insert(0, p_toAdd);
            else lxAbsoluteGUIRenderComponents.Add(p_toAdd);
        }

        /// <summary>
        /// Registers p_toAdd among the absolute GUI components next to xAnchor: iOffset places
        /// after it (0 is right after). An anchor not in that list puts it at the end.
        /// </summary>
        public void RegisterAbsoluteGUIRenderComponent(RenderComponent p_toAdd, RenderComponent xAnchor, int iOffset)
        {
            p_toAdd.bRegistered = true;
            // Examples with list [A,B,C] and anchor B at index 1: offset 0 inserts at index 2,
            // between B and C. Offset 5 is clamped to Count 3, the end of the list. Offset -3 is
            // clamped to 0, the front.
            int iAnchor = lxAbsoluteGUIRenderComponents.IndexOf(xAnchor);
            if (iAnchor < 0) lxAbsoluteGUIRenderComponents.Add(p_toAdd);
            else lxAbsoluteGUIRenderComponents.Insert(Math.Max(0, Math.Min(iAnchor + 1 + iOffset, lxAbsoluteGUIRenderComponents.Count)), p_toAdd);
        }

        /// <summary>
        /// Appends; use the bool overload with true to insert at index 0.
        /// </summary>
        public void RegisterGUIRenderComponent(RenderComponent p_toAdd)
        {
            RegisterGUIRenderComponent(p_toAdd, false);
        }

        public void RegisterGUIRenderComponent(RenderComponent p_toAdd, bool bToBack)
        {
            if (LevelMaster.IsPreLoaderThread) { Debug.WriteLine("Mistakenly tried to register as LevelMaster Preloader: " + p_toAdd.GetType().Name); return; }
            if (bToBack) lxGUIRenderComponents.Insert(0, p_toAdd);
            else lxGUIRenderComponents.Add(p_toAdd);
            p_toAdd.bRegistered = true;
        }

        /// <summary>
        /// Plain append with no duplicate check, like the other simple layer lists.
        /// </summary>
        public void RegisterAboveAllRenderComponent(RenderComponent p_toAdd)
        {
            if (LevelMaster.IsPreLoaderThread) { Debug.WriteLine("Mistakenly tried to register as LevelMaster Preloader: " + p_toAdd.GetType().Name); return; }
            lxAboveAll.Add(p_toAdd);
            p_toAdd.bRegistered = true;
        }

        /// <summary>
        /// Dynamic lights have no SubRenderLayer value, so RegisterComponent never reaches this
        /// method; it must be called directly.
        /// </summary>
        public void RegisterDynamicLight(RenderComponent p_toAdd)
        {
            if (LevelMaster.IsPreLoaderThread) { Debug.WriteLine("Mistakenly tried to register as LevelMaster Preloader: " + p_toAdd.GetType().Name); return; }
            lxDynamicLights.Add(p_toAdd);
            p_toAdd.bRegistered = true;
        }

        /// <summary>
        /// Drawn in the playfield right after the shadow layers, before the other below-sorted components.
        /// </summary>
        public void RegisterOverShadows(RenderComponent p_toAdd)
        {
            // Index 0 puts each new call in front of those registered by earlier calls.
            RegisterBelowSorted(p_toAdd, 0);
        }

        /// <summary>
        /// Places xMoveThis just before xPlaceItBeforeThis in lxList, so it is drawn first; nothing
        /// changes if the anchor is not in the list.
        /// </summary>
        public void MoveBeforeOther(List<RenderComponent> lxList, RenderComponent xMoveThis, RenderComponent xPlaceItBeforeThis)
        {
            // The anchor's index is read after the removal, so the shift it causes is already
            // counted. Example: in [A,B,C], moving C before A removes C to give [A,B], finds A at
            // 0, and gives [C,A,B]. If xMoveThis was not in the list, Remove does nothing and it
            // is inserted anyway.
            if (!lxList.Contains(xPlaceItBeforeThis)) return;
            lxList.Remove(xMoveThis);
            lxList.Insert(lxList.IndexOf(xPlaceItBeforeThis), xMoveThis);
        }

        /// <summary>
        /// Same steps as MoveBeforeOther, applied to lxAboveSorted.
        /// </summary>
        public void MoveAboveSortedBehind(RenderComponent xMoveThis, RenderComponent xPlaceItBeforeThis)
        {
            if (!lxAboveSorted.Contains(xPlaceItBeforeThis)) return;

            lxAboveSorted.Remove(xMoveThis);

            lxAboveSorted.Insert(lxAboveSorted.IndexOf(xPlaceItBeforeThis), xMoveThis);
        }

        /// <summary>
        /// Inserts one past the anchor. Example: in [A,B,C], moving A in front of C gives [B,C], C
        /// is at 1, A is inserted at 2, giving [B,C,A].
        /// </summary>
        public void MoveAboveSortedInFrontOf(RenderComponent xMoveThis, RenderComponent xPlaceItAfterThis)
        {
            if (!lxAboveSorted.Contains(xPlaceItAfterThis)) return;

            lxAboveSorted.Remove(xMoveThis);

            lxAboveSorted.Insert(lxAboveSorted.IndexOf(xPlaceItAfterThis)+1, xMoveThis);
        }

        /// <summary>
        /// Only the Sorted layer is searched. Any other layer returns false, even if the component
        /// is registered there.
        /// </summary>
        public bool CheckForRendercomponent(RenderComponent p_toCheckFor, SubRenderLayer p_enLayer)
        {
            if (p_enLayer != SubRenderLayer.Sorted) return false;
            return lxSortedRenderComponents.Contains(p_toCheckFor);
        }

        #endregion
        #region Unregister

        /// <summary>
        /// Removes the component from every layer list and both twilight mask lists, whichever one
        /// it was registered in. A null argument does nothing. lxResortHeight is cleared only if
        /// _bResortHeight is set now, so an entry added under a flag that was later switched off
        /// stays in that set.
        /// </summary>
        public void UnregisterRenderComponenent(RenderComponent p_toUnregister)
        {
            if (p_toUnregister == null) return;
            if (p_toUnregister._bResortHeight) lxResortHeight.Remove(p_toUnregister);
            lxParallax.Remove(p_toUnregister);
            lxBackground.Remove(p_toUnregister);

            foreach (List<RenderComponent> xList in dilxShadowLayers.Values)
            {
                xList.Remove(p_toUnregister);
            }

            lxBelowSorted.Remove(p_toUnregister);
            lxSortedRenderComponents.Remove(p_toUnregister);
            lxAboveSorted.Remove(p_toUnregister);
            lxGUIRenderComponents.Remove(p_toUnregister);
            lxAboveAll.Remove(p_toUnregister);
            lxDynamicLights.Remove(p_toUnregister);
            lxAbsoluteGUIRenderComponents.Remove(p_toUnregister);
            Program.game.xEntityMaster.xTwilightControl.lxAntiTwilightMaskRendercomps.Remove(p_toUnregister);
            Program.game.xEntityMaster.xTwilightControl.lxTwilightMaskRendercomps.Remove(p_toUnregister);
            p_toUnregister.bRegistered = false;
        }

        #endregion

        #region Room change management

        /// <summary>
        /// Empties every layer list directly, without calling UnregisterRenderComponenent, so the
        /// cleared components keep bRegistered set. The reflection, distortion and shadow layer
        /// controls are set to null and have to be assigned again before use. Each local darkness
        /// area is unloaded before its list is cleared. Lastly, the game clears its player entity
        /// flags.
        /// </summary>
        public void Unload()
        {
            #region Unload render components
            lxAbsoluteGUIRenderComponents.Clear();
            lxGUIRenderComponents.Clear();
            lxAboveAll.Clear();
            lxDynamicLights.Clear();
            lxResortHeight.Clear();

            lxBackground.Clear();
            dilxShadowLayers.Clear();
            lxBelowSorted.Clear();

            lxSortedRenderComponents.Clear();

            lxAboveSorted.Clear();
            lxParallax.Clear();

            xReflections = null;
            xDistortions = null;
            xShadowLayerControl = null;
            #endregion

            #region Local darkness
            foreach (LocalDarkness xLDa in lxLocalDarknessAreas)
                xLDa.Unload();
            lxLocalDarknessAreas.Clear();
            #endregion

            #region Twilight transition
            Program.game.xEntityMaster.xTwilightControl.lxAntiTwilightMaskRendercomps.Clear();
            Program.game.xEntityMaster.xTwilightControl.lxTwilightMaskRendercomps.Clear();
            #endregion

            Program.GetTheGame()._RenderMaster_ClearPlayerEntityFlags();
        }

        #endregion

    }
}

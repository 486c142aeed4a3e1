/*
 * Runs the game's boot loading in stages chosen by xInitLoad.iPreLoadState. Each call does the
 * work for one odd state (1, 3, 5, 7 or 9) and ends by setting the next even value, so this method
 * never moves itself on to the following stage. Stage 1 loads fonts, menus, sound and
 * loading-screen art. Stage 3 initialises the static codices and reads the dialogue and text
 * libraries. Stage 5 builds the local player, reads the global and arcade save files and fills the
 * nine save-slot summaries; stage 7 makes the per-region content managers, and stage 9 loads
 * shaders, menus and title-screen decoration, then starts the global timer. Later stages read what
 * earlier ones built, such as xLocalPlayer and PlayerPalette, so the stages must run in order.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        // Main Application Execution
        public void __StartupThreadExecute()
        {
            // Startup(Boot) thread:Initial load.
            if (xInitLoad.iPreLoadState == 1)
            {
                xNetworkInfo.xChatWindow = new ChatWindow(FontManager.Reg7);

                // Standard loading routines done in seperate thread.
                FontManager.LoadNewFonts("english", this.Content);
                // InGameMenu and ShopMenu are only constructed here; later stages fill them in:
                // the skill view's selected spell in stage 7, and the cinema and hair stylist
                // views in stage 9.
                xInGameMenu = new InGameMenu();
                xShopMenu = new ShopMenu();
                xSoundSystem = new SoundSystem(this.Content);

                // Cutscenes
                xCutsceneMaster = new CutsceneControl(this.Content);

                // Load some assets
                RenderMaster.LoadingScreenAssets.txDalbedex = contInitialLoad.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Run/Right");

                // Clouds
                RenderMaster.LoadingScreenAssets.txCloudA = contInitialLoad.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeA");
                // All loading-screen textures come through contInitialLoad, a content manager
                // separate from this.Content, which the rest of this method uses.
                RenderMaster.LoadingScreenAssets.txCloudB = contInitialLoad.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeB");
                RenderMaster.LoadingScreenAssets.txCloudC = contInitialLoad.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeC");
                RenderMaster.LoadingScreenAssets.txCloudD = contInitialLoad.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeD");
                RenderMaster.LoadingScreenAssets.txCloudE = contInitialLoad.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeE");
                RenderMaster.LoadingScreenAssets.txCloudF = contInitialLoad.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeF");
                RenderMaster.LoadingScreenAssets.txCloudG = contInitialLoad.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeG");
                RenderMaster.LoadingScreenAssets.txCloudH = contInitialLoad.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeH");
                RenderMaster.LoadingScreenAssets.txLogo_IxnoVia_BotText = contInitialLoad.Load<Texture2D>("GUI/MainMenu/PreLoading/Ferretlogo/Ferrets");
                RenderMaster.LoadingScreenAssets.txLogo_IxnoVia_Frame = contInitialLoad.Load<Texture2D>("GUI/MainMenu/PreLoading/Ferretlogo/Frame");
                RenderMaster.LoadingScreenAssets.txLogo_IxnoVia_FerretLogo = contInitialLoad.Load<Texture2D>("GUI/MainMenu/PreLoading/Ferretlogo/Logo");
                RenderMaster.LoadingScreenAssets.txLogo_IxnoVia_TopText = contInitialLoad.Load<Texture2D>("GUI/MainMenu/PreLoading/Ferretlogo/Pixel");
                RenderMaster.LoadingScreenAssets.txLogo_IxnoVia_Complete = contInitialLoad.Load<Texture2D>("GUI/MainMenu/PreLoading/Ferretlogo/LogoComplete");
                RenderMaster.LoadingScreenAssets.txLogo_Dalrato = contInitialLoad.Load<Texture2D>("GUI/MainMenu/PreLoading/rileylogo");
                RenderMaster.LoadingScreenAssets.txLogo_Quamerel = contInitialLoad.Load<Texture2D>("GUI/MainMenu/PreLoading/farklogo_noeyes");
                RenderMaster.LoadingScreenAssets.txLogo_QuamerelEyes = contInitialLoad.Load<Texture2D>("GUI/MainMenu/PreLoading/farkeyes");
                RenderMaster.LoadingScreenAssets.txLogo_Lorlevia = contInitialLoad.Load<Texture2D>("GUI/MainMenu/PreLoading/rarelogoGrey");
                RenderMaster.LoadingScreenAssets.txText_MusicBy = contInitialLoad.Load<Texture2D>("GUI/MainMenu/PreLoading/MusicBy");
                RenderMaster.LoadingScreenAssets.txText_MainSoundBy = contInitialLoad.Load<Texture2D>("GUI/MainMenu/PreLoading/MainSoundBy");
                RenderMaster.LoadingScreenAssets.txText_ExtraSoundBy = contInitialLoad.Load<Texture2D>("GUI/MainMenu/PreLoading/ExtraSoundBy");
                RenderMaster.LoadingScreenAssets.txText_ThanksTo = contInitialLoad.Load<Texture2D>("GUI/MainMenu/PreLoading/ThanksTo");
                RenderMaster.LoadingScreenAssets.txText_Loading = contInitialLoad.Load<Texture2D>("GUI/MainMenu/PreLoading/Loading");
                
                // Early effects
                dsxEffects["RenderAsWhite"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/RenderAsWhite"), SpriteEffectWrapper.RenderSpan.ShieldOnly);

                // Init the some of the rendering done here for some reason
                RenderMaster.Init(this.Content);

                // Credits initialize
                StateMaster.CreditCodex.Init();
                // Ten credits entries are picked with the visual random stream; each entry then
                // loads its own asset through the main Content manager, not contInitialLoad.
                xInitLoad.lxCreditsEntries = StateMaster.CreditCodex.PopulateAtRandom(10, CAS.RandomInVisual);
                foreach (StateMaster.CreditsEntry xEntry in this.xInitLoad.lxCreditsEntries)
                    xEntry.LoadAsset(this.Content);

                // The static bAddToList flag is true only while the default LocalizedTextures is
                // built from the Localized folder, and is cleared right after. That default is
                // kept in _xLocalizedTextures_Default and also made the active set.
                RenderMaster.LocalizedTextures.bAddToList = true;
                RenderMaster._xLocalizedTextures_Default = new RenderMaster.LocalizedTextures(this.Content.RootDirectory + "/Localized");
                RenderMaster.xLocalizedTextures = RenderMaster._xLocalizedTextures_Default;
                RenderMaster.LocalizedTextures.bAddToList = false;

                // Set that the pre-load is in setup state 2.
                xInitLoad.iPreLoadState = 2;
            }
            else if (xInitLoad.iPreLoadState == 3)
            {
                // Any exception in this block is stored in exceptionFatalError and handed to
                // Crash(). The state is still set to 4 after the catch, because that assignment
                // sits outside the try.
                try
                {
                    SpellVariable.Init();
                    PetCodex.Init();
                    HatAnimation.Init();
                    PetCatchRenderCompontent.Init();
                    BoxPuzzleAidRenderer.Init(Content);
                    RogueLikeUniqueResources.Init(Content);
                    HudRenderComponent.Init(Content);
                    ChallengeResultsRenderComponent.Init(Content);

                    // EnemyCodex.Init runs only while its description dictionary is empty, so the
                    // codex is not filled a second time if it already has entries.
                    if (EnemyCodex.denxDescriptionDict.Count == 0)
                        EnemyCodex.Init();
                    // Fills DebugKing's tunable floats (the evil eye's fight reads its HP thresholds
                    // and darkness eye count there); unbuilt, every read gave 0.
                    new DebugKing();

                    Crafting.CraftSystem.InitCraftSystem();
                    NPCCodex.Init();
                    SaveFileCharacterInfo.Init();
                    ChatWindow.Init(Content);
                    HitEffectMap.Init();
                    JackLanternLight.Init();
                    DialogueQuery.Init();
                    ItemRenderComponent.Init(Content);
                    ShopMenu.Init(Content);
                    FishingPlate.Init();
                    ChallengeMenu.Init(Content);
                    Trophies.Init(Content);
                    FishMenu.Init(Content);
                    BowInfo.Init();
                    PlayerPalette.Init(Content);
                    DialogueCharacterLoading.Init();

                    // The English dialogue and text libraries, read from the content folder under
                    // the names a translation folder gives them (no file pins their place); with no
                    // dialogue file there, every dialogue is a blank placeholder.
                    string sDialogues = Content.RootDirectory + "/Dialogues";
                    xDialogueGod_Default = System.IO.File.Exists(sDialogues) ? DialogueGod.ReadFile(sDialogues) : Placeholders.BlankDialogues.Create();
                    // Unlike the dialogue file, MiscTexts gets no existence check and no
                    // placeholder fallback, so any exception ReadFile raises ends in the catch
                    // below.
                    xMiscTextGod_Default = MiscTextGod.ReadFile(Content.RootDirectory + "/MiscTexts");
                }
                catch (Exception _Ex)
                {
                    exceptionFatalError = _Ex;
                    Crash();
                }

                xInitLoad.iPreLoadState = 4;

                // Set that the pre-load is in state 4. Continue with start up to the title screen.
            }
            else if (xInitLoad.iPreLoadState == 5)
            {
                try
                {
                    // Create the local player
                    xLocalPlayer = new PlayerView();
                    // The HUD is bound to this PlayerView instance. The slot loop below swaps
                    // xLocalPlayer for scratch views and then puts this one back, so the HUD and
                    // later stages keep the same object.
                    xHUD = new HudRenderComponent(xLocalPlayer);

                    xSpellAssetLibrary = new SpellAssets.SpellAssetLibrary(Content);
                    xWeaponAssetLibrary = new WeaponAssets.WeaponAssetLibrary(Content);

                    _Menu_FillPatchNotes();
                    // The newest patch note, lxNotes[0], supplies the version name. The bare name
                    // is copied to sVersionNumberOnly before the suffix is appended to sVersion.
                    // An empty note list would throw on this index and end in the catch.
                    sVersion = GlobalData.MainMenu.PatchNoteMenu.lxNotes[0].sPatchName;
                    sVersionNumberOnly = sVersion;
                    sVersion += " " + "Steamy Hot";

                    // A false result means main.dtt could not be loaded, and that case is treated
                    // as a first run.
                    bool bTemp = this._Loading_LoadGlobalFile("main.dtt");

                    if (bTemp == false)
                    {
                        // Here we know this is the initial run. Populate the user info.
                        GlobalData.MainMenu.PatchNoteMenu.sLastRead = GlobalData.MainMenu.PatchNoteMenu.lxNotes[0].sPatchName;
                        // The character and world lists grow together, one pair per slot, so index
                        // i names the same slot in both. Nine slots are created and main.dtt is
                        // written straight away.
                        for (int i = 0; i < 9; i++)
                        {
                            xGlobalData.lxCharacterSaves.Add(new SaveFileCharacterInfo("", 1, 0));
                            xGlobalData.lxWorldSaves.Add(new SaveFileWorldInfo("", SavePoint.SavePointID.FirstHouse, 0));
                        }
                        this._Saving_SaveGlobalToFile("main.dtt");
                    }

                    // Fill up that list
                    while (xGlobalData.lxCharacterSaves.Count < 9)
                    {
                        // Tops up a file that held fewer than nine slots. Only the character count
                        // is checked, and each pass adds one world entry as well, so the lists
                        // stay paired only if they started at the same length.
                        xGlobalData.lxCharacterSaves.Add(new SaveFileCharacterInfo("", 1, 0));
                        xGlobalData.lxWorldSaves.Add(new SaveFileWorldInfo("", SavePoint.SavePointID.FirstHouse, 0));
                    }

                    // From iteration 60 on, main.dtt keeps no slot summaries: each slot's character
                    // file is loaded into a scratch player and session, as the backup restore does,
                    // and gives the slot its name, looks, level and time played.
                    PlayerView xStartView = xLocalPlayer;
                    // The real player and session are kept here and restored after the loop, since
                    // character loading and the backup loader write into xLocalPlayer and
                    // xGameSessionData.
                    GameSessionData xStartSession = xGameSessionData;
                    for (int i = 0; i < xGlobalData.lxCharacterSaves.Count; i++)
                    {
                        // A fresh player and session for each slot keeps one slot's loaded data
                        // out of the next slot's summary.
                        xLocalPlayer = new PlayerView();
                        xGameSessionData = new GameSessionData();
                        // A slot whose file is there but fails to load is restored from the newest of its
                        // backups that loads (AutoBackupLoader reads it into the scratch player too).
                        if (!_Loading_LoadCharacterFromFile(i))
                        {
                            // With no .cha file the slot is empty and keeps the blank summary
                            // already in the list. If the file exists but fails to load, it goes
                            // to the backup loader; when no backup restores, the slot likewise
                            // stays blank.
                            if (!System.IO.File.Exists(sAppData + "Characters/" + i + ".cha"))
                                continue;
                            AutoBackupLoader.LoadBackupsFromSlot(i);
                            if (!AutoBackupLoader.bRestoreSuccessful)
                                continue;
                        }
                        // The summary is rebuilt from the scratch player. Nickname, level and the
                        // count of inventory entries go to the constructor, then looks and frames
                        // played are copied across. The _Saving_TypeOf results for hat and
                        // facegear are cast to ItemCodex.ItemTypes.
                        SaveFileCharacterInfo xInfo = new SaveFileCharacterInfo(xLocalPlayer.sNetworkNickname, xLocalPlayer.xViewStats.iLevel, xLocalPlayer.xInventory.denxInventory.Count);
                        xInfo.enHair = xLocalPlayer.xEquipment.xHairdo.enItemType;
                        xInfo.enHat = (ItemCodex.ItemTypes)_Saving_TypeOf(xLocalPlayer.xEquipment.xHat);
                        xInfo.enFacegear = (ItemCodex.ItemTypes)_Saving_TypeOf(xLocalPlayer.xEquipment.xFacegear);
                        xInfo.chBodyType = xLocalPlayer.xEquipment.chBodyType;
                        xInfo.bIsMale = xLocalPlayer.xViewStats.bIsMale;
                        xInfo.xClothingSet = xLocalPlayer.xEquipment.xClothingSet;
                        xInfo.iTimePlayedInFrames = xLocalPlayer.iTimePlayed;
                        xGlobalData.lxCharacterSaves[i] = xInfo;
                    }
                    // Restores the real player and session, so the HUD built above and every later
                    // stage see xStartView again, not the last slot's scratch view.
                    xLocalPlayer = xStartView;
                    xGameSessionData = xStartSession;

                    // Counts unread patch notes, starting from the newest note, until the
                    // last-read name is met. With notes [C, B, A] and sLastRead A,
                    // iAggregateNumber ends at 2. If sLastRead names no note, every note is
                    // counted. When the newest note is already read, the count is left unchanged.
                    if (GlobalData.MainMenu.PatchNoteMenu.sLastRead != GlobalData.MainMenu.PatchNoteMenu.lxNotes[0].sPatchName)
                    {
                        GlobalData.MainMenu.PatchNoteMenu.iAggregateNumber = 0;
                        for (int i = 0; i < GlobalData.MainMenu.PatchNoteMenu.lxNotes.Count; i++)
                        {
                            if (GlobalData.MainMenu.PatchNoteMenu.sLastRead == GlobalData.MainMenu.PatchNoteMenu.lxNotes[i].sPatchName)
                                break;

                            GlobalData.MainMenu.PatchNoteMenu.iAggregateNumber++;
                        }
                    }

                    // The arcade save follows the same pattern. On a failed load, fresh persistent
                    // data with ten "Empty" zero-score high-score entries is created and saved at
                    // once.
                    bool bRogueTemp = this._Loading_LoadRogueFile("arcademode.sav");
                    
                    if (bRogueTemp == false)
                    {
                        xGlobalData.xLocalRoguelikeData = new GlobalData.RogueLikePersistentData();
                        for (int i = 0; i < 10; i++)
                            xGlobalData.xLocalRoguelikeData.AddHighScore(new GlobalData.RogueLikePersistentData.HighScoreEntry("Empty", 0, 0));

                        this._Saving_SaveRogueToFile();
                    }

                    // Create the render bufferse
                    rt2dShadowMap = new RenderTarget2D(GraphicsDevice, 640, 360);
                    // The shadow map and stencil render targets are fixed at 640 by 360, whatever
                    // the window size.
                    rt2dStencilOperations = new RenderTarget2D(GraphicsDevice, 640, 360);
                }
                catch (Exception _Ex)
                {
                    exceptionFatalError = _Ex;
                    Crash();
                }

                // This sits after the try/catch, so an exception caught above does not skip the
                // diagnostic line.
                if (Program.bStartupDiagnostics)
                    Program.OutputStartupDiagnostic("Init end");

                xInitLoad.iPreLoadState = 6;
            }
            else if (xInitLoad.iPreLoadState == 7)
            {
                // Create the ass ton of world content managers
                foreach (Level.WorldRegion enRegion in Enum.GetValues(typeof(Level.WorldRegion)))
                    xLevelMaster.denxRegionContent[enRegion] = new Placeholders.BlankContentManager(Content.ServiceProvider, Content.RootDirectory);

                // Alongside the one manager per WorldRegion value made above, which shares
                // Content's service provider and root folder, ten spare managers are appended to
                // lxReserveManagers. Add appends to whatever the list already holds.
                for (int i = 0; i < 10; i++)
                    xLevelMaster.lxReserveManagers.Add(new Placeholders.BlankContentManager(Content.ServiceProvider, Content.RootDirectory));

                // Gives the skill view a spell description to show before the player selects one.
                this.xInGameMenu.xSkillView.xSelectedSpell = SpellCodex.GetSpellDescription(SpellCodex.SpellTypes._Skill_OneHanded_Stinger);

                // Create the distortion test object
                xRenderMaster.xDistortions = new RenderMaster.DistortionControl(GraphicsDevice, "distortiontest");

                
                // Frames are updated even when inactive. Needed for steam lobby to continue updating server.
                this.InactiveSleepTime = new TimeSpan(0);

                // Figure out the debug monster stuffs.
                DebugInitMonster();

                xInitLoad.iPreLoadState = 8;
            }
            else if (xInitLoad.iPreLoadState == 9)
            {
                GUI.InitUniversal(this.Content);


                // Create the birds.
                for (int i = 0; i < 5; i++)
                {
                    // Index 1 is skipped, so four birds are made, at i = 0, 2, 3 and 4.
                    if (i == 1)
                        continue;

                    // Each bird is placed at a random point in a 30 by 50 box at y 330, whose left
                    // edge is 130 + 35 * i; for i = 3 the box spans x 235 to 265. The next line
                    // sets the render component's transform to its EntityShell owner's.
                    AnimatedRenderComponent xNewBird = new AnimatedRenderComponent(new EntityShell(Utility.RandomizePositionInsideRectangle(new Rectangle(130 + 35 * i, 330, 30, 50), CAS.RandomInVisual)));
                    xNewBird.xTransform = xNewBird.xOwnerObject.xTransform;

                    // Next(3) yields 0, 1 or 2: 0 keeps Brown, 1 picks White and 2 picks Black.
                    // The name picks the sprite folder, for example
                    // Sprites/Environment/Ambient/WhiteBird/Fly/Right.
                    int iNum = CAS.RandomInVisual.Next(3);
                    string apColors = "Brown";
                    if (iNum == 1)
                        apColors = "White";
                    else if (iNum == 2)
                        apColors = "Black";

                    xNewBird.dixAnimations.Add(0, new Animation(0, 1, Content.Load<Texture2D>("Sprites/Environment/Ambient/" + apColors + "Bird/Fly/Right"), new Vector2(9, 14),
                        4, 8, 21, 20, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                    // Animation 0 is the only one registered. RestartIfPlaying starts it from the
                    // beginning, and one Update runs before the bird is stored in lrcBirds.
                    xNewBird.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);

                    xNewBird.Update();

                    this.xInitLoad.lrcBirds.Add(xNewBird);
                }



                fontBase = FontManager.Reg7;             // The Font
                this.txMainMenuPointer = Content.Load<Texture2D>("GUI/Menus/HandPointer");




                // A number of shader render tricks to use
                dsxEffects["Cooldown"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/Cooldown"), SpriteEffectWrapper.RenderSpan.Whole);
                // Renderers look effects up by these keys, which do not always match the shader
                // file: Glow loads GlowTexture, ShadowOverlay loads AntiAlpha, HorizontalGradient
                // loads GradientMan and PreDistortion loads DistortionPreRender. Indexer
                // assignment replaces any entry that already has the same key.
                dsxEffects["Desaturate"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/desaturate"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["DesaturateContrast"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/desaturatecontrast"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["DesaturateContrastB"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/desaturatecontrastB"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["FlashWhite"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/FlashWhite"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["ColorOverlay_IgnoreShadows"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/ColorOverlay_IgnoreShadows"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["ShaderGleam"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/shaderGleam"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["ShaderGleamV2"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/shaderGleamV2"), SpriteEffectWrapper.RenderSpan.Whole);
                // ShieldFlash uses the RenderAsWhite shader with the ShieldOnly span, the same
                // pairing stage 1 stored under RenderAsWhite. The two keys hold separate wrapper
                // objects.
                dsxEffects["ShieldFlash"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/RenderAsWhite"), SpriteEffectWrapper.RenderSpan.ShieldOnly);
                dsxEffects["ShadowOverlay"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/AntiAlpha"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["RenderAsBlack"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/RenderAsBlack"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["RenderAsColor"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/RenderAsColor"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["RenderAsOpaqueColor"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/RenderAsOpaqueColor"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["ColorReplace"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/ColorReplace"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["PlayShade"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/PlayShade"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["Glow"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/GlowTexture"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["InsideGlow"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/InsideGlow"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["DiscardOrKeepSpecificColor"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/DiscardOrKeepSpecificColor"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["OpaqueOnly"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/OpaqueOnly"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["OpaqueOnlyNoB0"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/OpaqueOnlyNoB0"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["Outline"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/Outline"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["GlowTrail"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/GlowTrail"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["GlowTrailConPost"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/GlowTrailConPost"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["Distortion"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/Distortion"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["PreDistortion"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/DistortionPreRender"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["SelfDistortion"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/SelfDistortion"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["SuperSelfDistortion"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/SuperSelfDistortion"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["HorizontalGradient"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/GradientMan"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["GradientOverlay"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/GradientOverlay"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["FrackingAA"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/FrackingAA"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["DiscardAlphaLessThan"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/DiscardAlphaLessThan"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["SineWaves"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/SineWaves"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["DiscardOpaque"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/DiscardOpaque"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["DiscardDarkerThan"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/DiscardDarkerThan"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["MultiplicativeBlend"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/MultiplicativeBlend"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["MultiplicativeBlendWithDiscard"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/MultiplicativeBlendWithDiscard"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["Pixelation"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/Pixelation"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["SpecialGhostLol"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/SpecialGhostLol"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["ForceFieldRipple"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/ForceFieldRipple"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["SinuswaveBottom"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/SinuswaveBottom"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["Smoke"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/Smoke"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["ColoredSmoke"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/ColoredSmoke"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["Wrapwrap"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/Wrapwrap"), SpriteEffectWrapper.RenderSpan.Whole);
                dsxEffects["ColorReplace_ElmevoVer"] = new SpriteEffectWrapper(Content.Load<Effect>("Shaders/ColorReplace_ElmevoVer"), SpriteEffectWrapper.RenderSpan.Whole);

                // Set up the color replace effect with first color set, because first animation loaded is a npc
                RenderMaster.ChangeClothingSetInShader(dsxEffects["ColorReplace"].xEffect, PlayerPalette.GetSet(PlayerPalette.ClothingSet.SetNames.TypeA));




                House.LoadTextures();

                // It draws the user interface
                InGameMenu.Init(Content);
                DialogueSystem.Init(Content);

                // Load the distortion shapes
                RenderMaster.DistortionControl.Init(this.GraphicsDevice);

                // Death mark loading
                _Spells_DeathMarkInstance.LoadTextures(Content);

                // Stases load
                _Spells_StasisInstance.LoadTextures(Content);

                // Set the camera up
                xCamera.SetNewMount(this.xLocalPlayer.xEntity.xTransform);
                // The camera mount needs xLocalPlayer from stage 5. The camera's level is whatever
                // xLevelMaster holds at this point.
                this.xCamera.xCurLevel = this.xLevelMaster.xCurrentLevel;

                // Create the main menu
                _MainMenu_PopulateCharacterSelect();
                this._Menu_CharacterSelect_Init();
                this.xGlobalData.xMainMenuData.LoadTextures(Content);
                this.xGlobalData.xMainMenuData.Init();

                // Shop menu acquire the cinema
                this.xShopMenu.xCinemaMenu.Init();
                // The hair stylist preview starts as an empty character display, and its shader
                // values are refreshed once right away.
                this.xShopMenu.xHairStylistView.xPreviewDisplay = GlobalData.MainMenu.CharacterDisplay.CreateEmpty();
                this.xShopMenu.xHairStylistView.xPreviewDisplay.RefreshShaderValues();

                this.xTextInputMaster.lxActiveInputs["LobbyChat"] = new TextInput(100);
                this.xTextInputMaster.lxActiveInputs["ChatWindow"] = new TextInput(100);

                // Only two starting game states get extra setup. The animation test screen
                // registers the local player view under 1 and gives it a straw boater hat. Name
                // entry opens an active input pre-filled with the current nickname.
                if (this.xStateMaster.enGameState == StateMaster.GameStates.AnimationTestScreen)
                {
                    this._EntityMaster_AddPlayerView(1, xLocalPlayer);
                    this.xLocalPlayer.xEquipment.xHat = HatCodex.GetHatInfo(ItemCodex.ItemTypes._Hat_Strawboater);
                }
                else if (this.xStateMaster.enGameState == StateMaster.GameStates.EnterName)
                {
                    this.xTextInputMaster.lxActiveInputs["EnterName"] = new TextInput(15);
                    this.xTextInputMaster.lxActiveInputs["EnterName"].bIsActive = true;
                    this.xTextInputMaster.lxActiveInputs["EnterName"].sInput = this.xLocalPlayer.sNetworkNickname;
                }

                // Load the light sources
                this.xRenderMaster.LoadLightSources(Content);

                // Load the high score texts for roguelike mode
                for (int i = 0; i < 3; i++)
                    if (RogueLikeMode.LockedOutDueToHigherVersionSaveFile == false && this.xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[i].iScore > 0)
                    {
                        // Only the top three high scores get display text, and only when the score
                        // is above zero and the arcade save is not locked out by a newer-version
                        // file. Passing i lets each row be styled by its rank.
                        this.xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[i].CreateDisplay();
                        this.xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[i].StylizeTexts(i);
                    }


                // Early fire triggers
                Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.MusicHolder);

                // Early pre cache cutscene
                CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._Delay_Unskippable1SecondWait);
                // Early cache some spell type instance
                SpellCodex.GetSpellInstance(SpellCodex.SpellTypes._Weapon_SmithsBoothBroadSword);

                // Early cache some animation type.
                new SortedAnimated(new Vector2(-100, -1000), SortedAnimated.SortedAnimatedEffects.ExplosionWandImpact_OneHandBasic, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
                
                
                // Invoke a stateholder on start up
                this._State_OnStartup();


                // The trigger, cutscene, spell and SortedAnimated calls above keep no result; they
                // run only for what they set up on first use, as their own comments say.
                if (Program.bStartupDiagnostics)
                    Program.OutputStartupDiagnostic("Base Content Loaded");

                // globalTimer starts only after every stage has run. State 10 marks the boot load
                // as done, and this method has no branch for it, so further calls do nothing.
                globalTimer.Start();
                xInitLoad.iPreLoadState = 10;
            }
        }
    }
}

/*
 * Plays the closing cutscene of the story as a frame-driven state machine, from the island rising
 * through the sky to Dalbedex's revival. OnAdd loads the five ending texts and builds the island,
 * its stars, cloud banks, characters and the card. Most of these are drawn through a second camera
 * whose viewport is scrolled by hand. Update runs once per frame. It ticks the shared counters,
 * spawns confetti, waves, glitter and clouds, and then runs the branch for the current iState.
 * OnInstruction takes numbered calls from the cutscene script: instructions 6, 9, 10 and 16 jump
 * iState forward, and states 11, 19, 21 and 28 clear xCutsceneMaster.bBreak when their step is
 * done. Update and OnInstruction use objects created in OnAdd, so OnAdd has to run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bagmen
{
    /// <summary>
    /// Drives the closing cutscene as a state machine. OnAdd builds the sky island scene, Update
    /// advances iState frame by frame with iCounter, and OnInstruction receives the cutscene
    /// script's numbered instructions. Most scene art is drawn through xElmevoSceneCamera, a
    /// separate camera from the main CAS.Camera.
    /// </summary>
    public class EndGame_ZhamlaDefeatCelebration : Bagman
    {
        /// <summary>
        /// Eight near cloud textures loaded in OnAdd. Both random cloud spawning in Update and the
        /// burst in instruction 4 pick from this list.
        /// </summary>
        List<Texture2D> lxCloudTextures = new List<Texture2D>();
        /// <summary>
        /// Three far cloud textures. A cloud drawn from this list moves more slowly, at 0.12 px per
        /// frame across and 0.35 px down instead of 0.3 and 0.5.
        /// </summary>
        List<Texture2D> lxCloudTexturesFar = new List<Texture2D>();
        /// <summary>
        /// Thinking-dots emote that instruction 1 shows over the main character on clients. It is
        /// destroyed when instruction 0 later shows the answer.
        /// </summary>
        public SortedAnimated xMainCharDots;
        /// <summary>
        /// Every moving cloud spawned by this cutscene. The end of state 10 zeroes their vertical
        /// speed, and the end of state 13 marks them all for destruction.
        /// </summary>
        List<_Effect_MovingAnimated> lxMov = new List<_Effect_MovingAnimated>();
        /// <summary>
        /// Components from the island scene that the end of state 14 unregisters in one pass, just
        /// before it switches to Dalbedex's partition.
        /// </summary>
        List<RenderComponent> lrcUnregisterAtEnd = new List<RenderComponent>();
        /// <summary>
        /// Choice handshake between instructions 0 and 1. -1 means nothing has arrived yet. A value
        /// of 0 or more is an answer that came before the query. -2 means the query has been asked
        /// and the next instruction 0 shows the answer.
        /// </summary>
        public int iMorganChoice = -1;
        /// <summary>
        /// Zero while idle. Instruction 1 sets it to 1 when an answer is already stored, and Update
        /// counts it up every frame. At 10 the stored answer is replayed, and since it keeps
        /// counting past 10 the replay fires once.
        /// </summary>
        public int iCheckChoice = 0;
        /// <summary>
        /// Answer index kept by instruction 0. Instruction 2 adds 1 to it and passes it to
        /// Utility.NumberToLetter to pick the dialogue suffix.
        /// </summary>
        int iSelectedChoice;
        /// <summary>
        /// Starts opaque and fades out over 180 frames in OnAdd. State 13 fades it back in over the
        /// island, state 17 flashes it white, and state 27 turns it black and fades it in again.
        /// </summary>
        public RectangleRenderComponent rcRec; //Black overlay
        int iFadeOutCounter = 0;
        /// <summary>
        /// Instruction 3 sets this to 1, and any value above 0 turns on spawning in Update. A value
        /// of 2 gives clouds no vertical speed and lets near clouds spawn in front.
        /// </summary>
        int iCloudSpawnState = 0; //0 = no spawn
        /// <summary>
        /// Counts frames while spawning is on. No cloud appears until it reaches 180, then each
        /// frame has a 1 in 180 chance.
        /// </summary>
        int iCloudSpawnCounter = 0;

        /// <summary>
        /// Five copies of the first cloud layer laid 720 px apart, all scrolled left together
        /// during states 10 to 16.
        /// </summary>
        List<StaticRenderComponent> lrcFrontCloudBanks = new List<StaticRenderComponent>();
        /// <summary>
        /// Left banks drift further left and right banks drift further right, so the two sides part
        /// once the ascent is far enough along.
        /// </summary>
        List<StaticRenderComponent> lrcLeftCloudBanks = new List<StaticRenderComponent>();
        List<StaticRenderComponent> lrcRightCloudBanks = new List<StaticRenderComponent>();

        /// <summary>
        /// Current step of the cutscene. It stays 0 until instruction 6 sets 10. States 10 to 28
        /// and 30 have branches in Update, and states 20 and 22 only wait for the script.
        /// </summary>
        int iState = 0;
        /// <summary>
        /// Frames since the current state began; every state change resets it to 0. It is not reset
        /// otherwise, so the wave timers and star timers that test it also follow the state
        /// changes.
        /// </summary>
        int iCounter = 0;

        /// <summary>
        /// Looping card ambience started at frame 2 of state 12 and stopped when state 14 finishes.
        /// It stays null if state 12 never reaches frame 2.
        /// </summary>
        SoundSystem.CueWrapper cueElmevoCardAmbience;

        List<TransformComponent> lxOnThePlatform = new List<TransformComponent>();
        StaticRenderComponent rcElmevoPlatform;
        StaticRenderComponent rcElmevoBackground;
        StaticRenderComponent rcCloudBarrier;

        StaticEnvironment xDivan;
        NPC xElmevo;
        SortedAnimated xBishop;
        /// <summary>
        /// The card that floats over Elmevo. States 12 to 17 move it by hand until it reaches
        /// Dalbedex and is destroyed.
        /// </summary>
        SortedAnimated xCard;
        NPC xDalbedex;
        StaticRenderComponent rcDalbedexShadow;

        /// <summary>
        /// Bottom HUD part split off in state 17 and registered in the above-all layer, where it is
        /// drawn with the texts rather than under the overlay.
        /// </summary>
        RenderComponent rcBotGUIRenderComp;

        /// <summary>
        /// The five ending texts in display order, added in state 14. State 15 fades entries 0 to 3
        /// at frame 30, then slides entry 4 up and fades it at frame 300.
        /// </summary>
        List<RenderComponent> lrcTexts = new List<RenderComponent>();

        /// <summary>
        /// In state 14, values 0 to 4 count the texts shown so far. After the fifth, it goes on
        /// counting frames up to 150 as a hold before state 15.
        /// </summary>
        int iEndText = 0;

        /// <summary>
        /// Confetti that is currently falling. Update moves each piece and drops it once it passes
        /// Y 670.
        /// </summary>
        public List<SortedAnimated> lxConfettiLol = new List<SortedAnimated>();
        /// <summary>
        /// Snapshot taken by instruction 13. While iConfettiState is 2, one random entry per frame
        /// is tinted and removed until the list is empty.
        /// </summary>
        public List<SortedAnimated> lxConfettiToTurn = new List<SortedAnimated>();
        /// <summary>
        /// 0 means no confetti, 1 means spawning and 2 means recolouring the snapshot. OnAdd sets
        /// it to 0, so confetti waits for instruction 15.
        /// </summary>
        int iConfettiState = 1;
        int iConfettiCounter = 0;

        /// <summary>
        /// Scene camera for the island. Its viewport is set directly through OverrideViewPort,
        /// independent of CAS.Camera, until the card is handed over to the main camera in state 16.
        /// </summary>
        Camera xElmevoSceneCamera = new Camera();
        /// <summary>
        /// Working copy of the scene camera's viewport. States 10 and 11 change its Y and push it
        /// back with OverrideViewPort each frame.
        /// </summary>
        Vector2 v2ElmevoCameraPos = Vector2.Zero;

        /// <summary>
        /// Once instruction 17 sets this, instruction 18 no longer changes Elmevo's animation for
        /// the rest of the scene.
        /// </summary>
        bool bBlockElmevoAnimationSwitch = false;
        /// <summary>
        /// Zero keeps Elmevo's automatic cycle off. Instruction 19 sets it to 1 and Update then
        /// counts it up every frame.
        /// </summary>
        int iElmevoAutoAnimations = 0;

        /// <summary>
        /// OnAdd sets this to 1. Only version 1 creates rcElmevoPlatform and the cloud banks.
        /// </summary>
        int iElmevoPlatformVersion = 0; //0 = medium platform, 1 = new platform art

        /// <summary>
        /// Always holds exactly five entries after OnAdd, because states 14 and 15 index entries 0
        /// to 4 without checks.
        /// </summary>
        List<String> lsEndingTexts = new List<String>();
        SpriteFont fontEndingTexts;

        #region New Kids On The Block

        /// <summary>
        /// Runs as an animation callback, hooked to frame 5 of Dalbedex's animation 7002 in OnAdd. It
        /// spawns the wing swoosh at Dalbedex's position and copies his render offset so the swoosh
        /// follows his floating height.
        /// </summary>
        public void DalbedexWingEffect()
        {
            // The swoosh is a separate effect created at Dalbedex's transform position. It does
            // not share his transform, so it stays where it spawned.
            SortedAnimated xDalbedexWingEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xDalbedex.xTransform.v2Pos,
                    new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Main/Polarn/Revive/WingSwosh"), new Vector2(83, 26), 4, 5, 169, 72, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false)));

            xDalbedexWingEffect.xRenderComponent.fVirtualHeight = 5f;
            // Vector2 is a struct, so the offset is copied once at spawn. Later rises or falls of
            // Dalbedex do not move the swoosh.
            xDalbedexWingEffect.xRenderComponent.v2OffsetRenderPos = this.xDalbedex.xRenderComponent.v2OffsetRenderPos;
        }

        #endregion

        /// <summary>
        /// Builds the whole scene before the first Update. Missing texts are padded, the black
        /// overlay fades in from full, and the stars, clouds, island, Divan, Bishop, Elmevo, Dalbedex
        /// and the card are all created and registered here.
        /// </summary>
        public override void OnAdd()
        {
            #region Texts
            // Each line of this library text is one ending text. An empty result skips parsing,
            // and all five slots are then filled with the placeholder below.
            string sTexts = CAS.GetLibraryText("DialogueSnippets", "StoryModeEndingText01");
            if (sTexts != "")
            {
                StringReader sr = new StringReader(sTexts);
                // Reads at most five lines. Null lines past the end and blank lines are skipped
                // without taking a slot, so fewer than five can be collected here.
                for (int i = 0; i < 5; i++)
                {
                    // A failing read adds "Error!", so that line still takes its slot and the
                    // later texts keep their order.
                    try
                    {
                        String sLine = sr.ReadLine();
                        if (!String.IsNullOrEmpty(sLine))
                        {
                            lsEndingTexts.Add(sLine);
                        }
                    }
                    catch
                    {
                        lsEndingTexts.Add("Error!");
                    }
                }
                sr.Close();
            }

            // Pads with "..." up to five, since states 14 and 15 read indexes 0 to 4. Example: a
            // text with three lines gives two "..." entries.
            while (lsEndingTexts.Count < 5)
            {
                lsEndingTexts.Add("...");
            }
            // The font is chosen for the same library entry as the texts.
            fontEndingTexts = CAS.GetAppropriateFont("DialogueSnippets", "StoryModeEndingText01", FontManager.FontType.Bold10);
            #endregion

            // The bounds run from Y -1000 to 1000 and 640 wide, covering the island at Y -850 as
            // well as the level below it.
            this.xElmevoSceneCamera.OverrideBounds(new Rectangle(0, -1000, 640, 2000));

            xElmevoSceneCamera.xCurLevel = Program.game.xLevelMaster.xCurrentLevel;
            xElmevoSceneCamera.v2ViewPort.Y += 74; //360/2 - 206/2 
            // The adjusted starting viewport is saved, and states 10 and 11 move this copy rather
            // than reading the camera back.
            v2ElmevoCameraPos = xElmevoSceneCamera.v2ViewPort;

            // Confetti stays off until instruction 15 turns it on.
            iConfettiState = 0;
            iElmevoPlatformVersion = 1;

            #region Pre-Load Clouds
            this.lxCloudTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeA"));
            this.lxCloudTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeB"));
            this.lxCloudTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeC"));
            this.lxCloudTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeD"));
            this.lxCloudTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeE"));
            this.lxCloudTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeF"));
            this.lxCloudTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeG"));
            this.lxCloudTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeH"));

            this.lxCloudTexturesFar.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeA"));
            this.lxCloudTexturesFar.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeB"));
            this.lxCloudTexturesFar.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeE"));
            #endregion

            Texture2D txTest = CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/ElmevoBattlePlatformMedium_PlatformOnly");
            // Full-screen 640 by 360 overlay with a Camera of its own, so it covers the screen
            // whatever the scene camera shows. It starts at alpha 1 and fades to 0 over 180
            // frames.
            this.rcRec = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), new Color(22, 22, 10));
            this.rcRec.xCamera = new Camera();
            this.rcRec.fAlpha = 1f;
            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcRec);
            Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.rcRec, 180, 1f, 0f), true);

            // Top-left corner of the island art, 850 px above the level origin. Every star
            // position below is an offset from it. The centre works out to (320, -645).
            Vector2 v2Origin = new Vector2(0, -850);
            Vector2 v2ElmevoCentre = v2Origin + new Vector2(320, 205);

            #region Background
            // The background and the platform share this transform, so they always draw from the
            // same anchor.
            TransformComponent xBackTrans = new TransformComponent(v2Origin);
            int iDebug = 1;

            // iElmevoPlatformVersion is set to 1 above. The rcElmevoPlatform lines after this
            // block rely on version 1 having created it.
            if (iElmevoPlatformVersion == 0)
            {
                this.rcElmevoBackground = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/ElmevoBattlePlatformMedium_PlatformOnly"),
                    new TransformComponent(v2ElmevoCentre));
            }
            else if (iElmevoPlatformVersion == 1)
            {
                // Zero offsets put the background's top-left exactly at v2Origin.
                this.rcElmevoBackground = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Ending/ElmevoIsland_bkg"), xBackTrans);
                this.rcElmevoBackground.v2Offset = Vector2.Zero;
                this.rcElmevoBackground.v2OffsetRenderPos = Vector2.Zero;
                #region rcElmevoPlatform
                this.rcElmevoPlatform = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Ending/ElmevoIsland"),
                    xBackTrans);
                this.rcElmevoPlatform.v2Offset = Vector2.Zero;
                // The platform is drawn 180 px right and 79 px down inside the background.
                this.rcElmevoPlatform.v2OffsetRenderPos = new Vector2(180f, 79f);
                #endregion
                #region Clouds

                // Five front banks side by side, each 720 px right of the previous and 392 px
                // below the origin, 3600 px of clouds in all to scroll through.
                for (int i = 0; i < 5; i++)
                {
                    StaticRenderComponent rcTempCloudBank = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Ending/Clouds/First"),
                    new TransformComponent(xBackTrans.v2Pos));
                    rcTempCloudBank.v2Offset = Vector2.Zero;
                    rcTempCloudBank.v2OffsetRenderPos = new Vector2(720 * i, 392);
                    // The scene's virtual heights order its layers: background -200, stars -190
                    // and -188, side banks -141 to -99, platform -50, front banks 0 and the card
                    // 50.
                    rcTempCloudBank.fVirtualHeight = 0;
                    rcTempCloudBank.xCamera = xElmevoSceneCamera;
                    lrcFrontCloudBanks.Add(rcTempCloudBank);
                    lrcUnregisterAtEnd.Add(rcTempCloudBank);
                    Program.game.xRenderMaster.RegisterSortedRenderComponent(rcTempCloudBank);
                }

                // Left banks are stored in the order second, third, fourth. Update moves bank i by
                // 0.3 - 0.1 * i px per frame, so the second layer moves at 0.3, the third at 0.2
                // and the fourth at 0.1.
                StaticRenderComponent rcTempSecondLeft = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Ending/Clouds/SecondLeft"),
                   new TransformComponent(xBackTrans.v2Pos));
                rcTempSecondLeft.v2Offset = Vector2.Zero;
                rcTempSecondLeft.v2OffsetRenderPos = new Vector2(0, 224);
                // Each left bank is one virtual height below its right partner (-100 against -99),
                // which keeps every pair in a fixed order.
                rcTempSecondLeft.fVirtualHeight = -100;
                rcTempSecondLeft.xCamera = xElmevoSceneCamera;
                this.lrcUnregisterAtEnd.Add(rcTempSecondLeft);
                this.lrcLeftCloudBanks.Add(rcTempSecondLeft);
                Program.game.xRenderMaster.RegisterSortedRenderComponent(rcTempSecondLeft);

                StaticRenderComponent rcTempSecondRight = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Ending/Clouds/SecondRight"),
                  new TransformComponent(xBackTrans.v2Pos));
                rcTempSecondRight.v2Offset = Vector2.Zero;
                rcTempSecondRight.v2OffsetRenderPos = new Vector2(291, 239);
                rcTempSecondRight.fVirtualHeight = -99;
                rcTempSecondRight.xCamera = xElmevoSceneCamera;
                this.lrcUnregisterAtEnd.Add(rcTempSecondRight);
                this.lrcRightCloudBanks.Add(rcTempSecondRight);
                Program.game.xRenderMaster.RegisterSortedRenderComponent(rcTempSecondRight);


                StaticRenderComponent rcTempThirdLeft = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Ending/Clouds/ThirdLeft"),
                  new TransformComponent(xBackTrans.v2Pos));
                rcTempThirdLeft.v2Offset = Vector2.Zero;
                rcTempThirdLeft.v2OffsetRenderPos = new Vector2(0, 300);
                rcTempThirdLeft.fVirtualHeight = -120;
                rcTempThirdLeft.xCamera = xElmevoSceneCamera;
                this.lrcUnregisterAtEnd.Add(rcTempThirdLeft);
                this.lrcLeftCloudBanks.Add(rcTempThirdLeft);
                Program.game.xRenderMaster.RegisterSortedRenderComponent(rcTempThirdLeft);

                StaticRenderComponent rcTempThirdRight = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Ending/Clouds/ThirdRight"),
                 new TransformComponent(xBackTrans.v2Pos));
                rcTempThirdRight.v2Offset = Vector2.Zero;
                rcTempThirdRight.v2OffsetRenderPos = new Vector2(238, 267);
                rcTempThirdRight.fVirtualHeight = -121;
                rcTempThirdRight.xCamera = xElmevoSceneCamera;
                this.lrcUnregisterAtEnd.Add(rcTempThirdRight);
                this.lrcRightCloudBanks.Add(rcTempThirdRight);
                Program.game.xRenderMaster.RegisterSortedRenderComponent(rcTempThirdRight);

                StaticRenderComponent rcTempFourthLeft = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Ending/Clouds/FourthLeft"),
                new TransformComponent(xBackTrans.v2Pos));
                rcTempFourthLeft.v2Offset = Vector2.Zero;
                rcTempFourthLeft.v2OffsetRenderPos = new Vector2(0, 264);
                rcTempFourthLeft.fVirtualHeight = -140;
                rcTempFourthLeft.xCamera = xElmevoSceneCamera;
                this.lrcUnregisterAtEnd.Add(rcTempFourthLeft);
                this.lrcLeftCloudBanks.Add(rcTempFourthLeft);
                Program.game.xRenderMaster.RegisterSortedRenderComponent(rcTempFourthLeft);

                StaticRenderComponent rcTempFourthRight = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Ending/Clouds/ForuthRight"),
              new TransformComponent(xBackTrans.v2Pos));
                rcTempFourthRight.v2Offset = Vector2.Zero;
                rcTempFourthRight.v2OffsetRenderPos = new Vector2(342, 241);
                rcTempFourthRight.fVirtualHeight = -141;
                rcTempFourthRight.xCamera = xElmevoSceneCamera;
                this.lrcUnregisterAtEnd.Add(rcTempFourthRight);
                this.lrcRightCloudBanks.Add(rcTempFourthRight);
                Program.game.xRenderMaster.RegisterSortedRenderComponent(rcTempFourthRight);
                #endregion
            }

            // The background is not added to lrcUnregisterAtEnd. The end of state 14 unregisters
            // it directly.
            this.rcElmevoBackground.xCamera = xElmevoSceneCamera;
            this.rcElmevoBackground.fVirtualHeight = -200;
            Program.game.xRenderMaster.RegisterSortedRenderComponent(rcElmevoBackground);

            // rcElmevoPlatform is only created by the version 1 branch above, which is the one
            // that runs.
            this.rcElmevoPlatform.xCamera = xElmevoSceneCamera;
            this.rcElmevoPlatform.fVirtualHeight = -50f;
            this.lrcUnregisterAtEnd.Add(rcElmevoPlatform);

            Program.game.xRenderMaster.RegisterSortedRenderComponent(rcElmevoPlatform);
            #endregion
            #region Card Fanning Song
            int[] aiNumberOfSparkles = new int[] { 12, 6, 15, 4 };
            // Four groups of sparkles over the card art, each with its own hard-coded list of
            // offsets from v2Origin.
            for (int i = 0; i < 4; i++)
            {
                #region Generatin' Shit
                List<Vector2> lvBlinkies = new List<Vector2>();

                if (i == 0)
                {
                    lvBlinkies.Add(new Vector2(125, 269));
                    lvBlinkies.Add(new Vector2(157, 245));
                    lvBlinkies.Add(new Vector2(159, 223));

                    lvBlinkies.Add(new Vector2(76, 270));

                    lvBlinkies.Add(new Vector2(126, 168));

                    lvBlinkies.Add(new Vector2(45, 247));

                    lvBlinkies.Add(new Vector2(120, 145));

                    lvBlinkies.Add(new Vector2(92, 181));

                    lvBlinkies.Add(new Vector2(24, 222));
                    lvBlinkies.Add(new Vector2(81, 148));
                    lvBlinkies.Add(new Vector2(41, 188));
                    lvBlinkies.Add(new Vector2(52, 151));
                }
                else if (i == 1)
                {
                    lvBlinkies.Add(new Vector2(411, 306));
                    lvBlinkies.Add(new Vector2(404, 272));
                    lvBlinkies.Add(new Vector2(428, 295));
                    lvBlinkies.Add(new Vector2(381, 295));
                    lvBlinkies.Add(new Vector2(421, 279));
                    lvBlinkies.Add(new Vector2(389, 279));

                }
                else if (i == 2)
                {
                    lvBlinkies.Add(new Vector2(482, 192));
                    lvBlinkies.Add(new Vector2(506, 210));
                    lvBlinkies.Add(new Vector2(479, 172));
                    lvBlinkies.Add(new Vector2(523, 211));
                    lvBlinkies.Add(new Vector2(470, 158));
                    lvBlinkies.Add(new Vector2(483, 154));
                    lvBlinkies.Add(new Vector2(493, 160));
                    lvBlinkies.Add(new Vector2(548, 202));
                    lvBlinkies.Add(new Vector2(552, 179));
                    lvBlinkies.Add(new Vector2(498, 149));
                    lvBlinkies.Add(new Vector2(510, 153));
                    lvBlinkies.Add(new Vector2(515, 162));
                    lvBlinkies.Add(new Vector2(535, 162));
                    lvBlinkies.Add(new Vector2(475, 201));
                    lvBlinkies.Add(new Vector2(482, 210));
                }
                else
                {
                    lvBlinkies.Add(new Vector2(628, 207));
                    lvBlinkies.Add(new Vector2(627, 179));
                    lvBlinkies.Add(new Vector2(621, 197));
                    lvBlinkies.Add(new Vector2(639, 155));
                }

                // A fixed seed gives the same alpha pattern every time the scene is built. It is
                // created again for each group, so every group starts the same sequence.
                Random rand = new Random(0); //For the time offset
                #endregion

                for (int j = 0; j < lvBlinkies.Count; j++)
                {
                    // Start frames are spread evenly through the group. Example: in the
                    // six-sparkle group, j = 3 gives 3 / 6 = 0.5 and starts 40 ticks into the
                    // animation.
                    float fTimeOffset = j / ((float)lvBlinkies.Count);
                    SortedAnimated xShine = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Origin + Vector2.Zero,
                        new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Ending/Cards/StarShine"), new Vector2(5, 6), 4, 20, 9, 10, 0, 0, 20, Animation.LoopSettings.Looping)));
                    AnimatedRenderComponent xShineRC = xShine.xRenderComponent.AsAnimated();
                    xShineRC.v2OffsetRenderPos = lvBlinkies[j];
                    xShineRC.fVirtualHeight = -188;
                    xShineRC.fPassedTicks = (int)(fTimeOffset * 80);
                    lrcUnregisterAtEnd.Add(xShineRC);

                    // One draw in four gives alpha 0.65. Otherwise a second draw gives 0.85 one
                    // time in four. Overall that is 1/4 at 0.65, 3/16 at 0.85 and 9/16 at the
                    // default.
                    if (rand.Next(4) == 0)
                    {
                        xShineRC.fAlpha = 0.65f;
                    }
                    else if (rand.Next(4) == 0)
                    {
                        xShineRC.fAlpha = 0.85f;
                    }

                    xShineRC.xCamera = xElmevoSceneCamera;
                }
            }
            #endregion
            #region Star Shines, A Gift For Silverware
            #region Big Star Shines
            // One seeded generator feeds every remaining star group in order. Adding or removing a
            // draw shifts the random values of all stars created after it.
            Random r = new Random(0);
            List<Vector2> lvStarShinePositionsFixed = new List<Vector2>() { new Vector2(184, 145), new Vector2(234, 225), new Vector2(264, 365),
            new Vector2(364, 315), new Vector2(404, 215)};

            for (int i = 0; i < lvStarShinePositionsFixed.Count; i++)
            {
                SortedAnimated xShine = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Origin + Vector2.Zero,
                        new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Ending/Cards/StarBlinkConstant"), new Vector2(4, 5), 4, 10, 7, 9, 0, 0, 10, Animation.LoopSettings.Looping)));
                AnimatedRenderComponent xShineRC = xShine.xRenderComponent.AsAnimated();
                // Starting each star up to 40 ticks into its loop keeps them from blinking in
                // step.
                float fStarTimeOffset = (float)r.NextDouble();
                xShineRC.v2OffsetRenderPos = lvStarShinePositionsFixed[i];
                xShineRC.fVirtualHeight = -190;
                xShineRC.fPassedTicks = (int)(40 * fStarTimeOffset);
                xShineRC.xCamera = this.xElmevoSceneCamera;
                lrcUnregisterAtEnd.Add(xShineRC);
            }

            lvStarShinePositionsFixed = new List<Vector2>() { 
            new Vector2(174, 125), 
            new Vector2(364, 65),
            new Vector2(544, 305)};

            for (int i = 0; i < lvStarShinePositionsFixed.Count; i++)
            {
                // These three stars pause on frame 12 for 40 + r.Next(20) frames, which is 40 to
                // 59 frames each loop, so their blinks drift apart.
                SortedAnimated xShine = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Origin + Vector2.Zero,
                        new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Ending/Cards/StarBlinkConstant"), new Vector2(4, 5), 4, 12, 7, 9, 0, 0, 12, Animation.LoopSettings.Looping,
                        Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 12), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 40 + r.Next(20))))));
                AnimatedRenderComponent xShineRC = xShine.xRenderComponent.AsAnimated();
                float fStarTimeOffset = (float)r.NextDouble();
                xShineRC.v2OffsetRenderPos = lvStarShinePositionsFixed[i];
                xShineRC.fVirtualHeight = -190;
                xShineRC.fPassedTicks = (int)(40 * fStarTimeOffset);
                // Alpha is spread between 0.65 and 1.0.
                xShineRC.fAlpha = 0.65f + 0.35f * (float)r.NextDouble();
                xShineRC.xCamera = this.xElmevoSceneCamera;
                lrcUnregisterAtEnd.Add(xShineRC);
            }
            #endregion

            #region Random Small Star Shines

            lvStarShinePositionsFixed = new List<Vector2>() { new Vector2(8, 113), new Vector2(54, 69),
            new Vector2(111, 99), new Vector2(174, 63), new Vector2(380, 34), new Vector2(452, 63),
            new Vector2(515, 99), new Vector2(572, 69), new Vector2(618, 113)
            };

            // iDebug is set to 1 in the background section, so this takes the else branch. The
            // Missing art is placed at (272, 63) and the extra position is not added to the list.
            if (iDebug == 0)
            {
                lvStarShinePositionsFixed.Add(new Vector2(281, 69)); //Crown
            }
            else
            {
                #region The Missing One, Planned All Along
                SortedAnimated xShine = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Origin + Vector2.Zero,
                        new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Ending/Cards/Missing"), new Vector2(0, 0), 4, 10, 31, 31, 0, 0, 30, Animation.LoopSettings.Looping)));
                AnimatedRenderComponent xShineRC = xShine.xRenderComponent.AsAnimated();
                // This draw still advances r, so the values of every star after it depend on it.
                float fStarTimeOffset = (float)r.NextDouble();
                xShineRC.v2OffsetRenderPos = new Vector2(272, 63);
                xShineRC.fVirtualHeight = -188;
                xShineRC.xCamera = xElmevoSceneCamera;
                this.lrcUnregisterAtEnd.Add(xShineRC);
                #endregion
            }

            for (int i = 0; i < lvStarShinePositionsFixed.Count; i++)
            {
                // An even chance of the BigA or the BigB animation for each position.
                int iRand = r.Next(2);
                SortedAnimated xShine;
                
                if (iRand == 0)
                {
                    xShine = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Origin + Vector2.Zero,
                        new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Ending/Cards/BigA"), new Vector2(0, 0), 4, 30, 13, 20, 0, 0, 30, Animation.LoopSettings.Looping)));
                }
                else
                {
                    xShine = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Origin + Vector2.Zero,
                        new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Ending/Cards/BigB"), new Vector2(0, 0), 4, 20, 13, 19, 0, 0, 20, Animation.LoopSettings.Looping)));

                }
                AnimatedRenderComponent xShineRC = xShine.xRenderComponent.AsAnimated();
                float fStarTimeOffset = (float)r.NextDouble();
                xShineRC.v2OffsetRenderPos = lvStarShinePositionsFixed[i];
                xShineRC.fVirtualHeight = -188;
                xShineRC.fPassedTicks = (int)(80 * fStarTimeOffset);
                // Playback speed is spread between 0.75 and 1.25, so the loops go out of phase
                // over time as well as at the start.
                xShineRC.fAnimationTimeWarp = 0.75f + 0.5f * (float)r.NextDouble();

                xShineRC.xCamera = this.xElmevoSceneCamera;
                this.lrcUnregisterAtEnd.Add(xShineRC);
            }
            #endregion
            #region Small Star Shines

            lvStarShinePositionsFixed = new List<Vector2>() { new Vector2(29, 38), new Vector2(82, 62),
            new Vector2(137, 38), new Vector2(226, 44), new Vector2(321, 47), new Vector2(416, 25),
            new Vector2(486, 44), new Vector2(541, 62), new Vector2(601, 44)
            };

            for (int i = 0; i < lvStarShinePositionsFixed.Count; i++)
            {
                SortedAnimated xShine = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Origin + Vector2.Zero,
                        new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Ending/Cards/SmallA"), new Vector2(0, 0), 4, 18, 13, 15, 0, 0, 18, Animation.LoopSettings.Looping)));
                AnimatedRenderComponent xShineRC = xShine.xRenderComponent.AsAnimated();
                float fStarTimeOffset = (float)r.NextDouble();
                xShineRC.v2OffsetRenderPos = lvStarShinePositionsFixed[i];
                xShineRC.fVirtualHeight = -188;
                xShineRC.fPassedTicks = (int)(80 * fStarTimeOffset);
                xShineRC.fAnimationTimeWarp = 0.75f + 0.5f * (float)r.NextDouble();

                xShineRC.xCamera = this.xElmevoSceneCamera;
                this.lrcUnregisterAtEnd.Add(xShineRC);
            }

            lvStarShinePositionsFixed = new List<Vector2>() { new Vector2(68, 169),
            new Vector2(107, 169)};

            for (int i = 0; i < lvStarShinePositionsFixed.Count; i++)
            {
                SortedAnimated xShine;
                // The first SmallB pauses on frame 1 for 20 frames and on frame 8 for 40. The
                // second pauses only on frame 8, for 60.
                if (i == 0)
                {
                    xShine = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Origin + Vector2.Zero,
                        new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Ending/Cards/SmallB"), new Vector2(0, 0), 4, 8, 7, 9, 0, 0, 18, Animation.LoopSettings.Looping,
                        Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 20)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 8), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 40)))));
                }
                else
                {
                    xShine = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Origin + Vector2.Zero,
                        new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Ending/Cards/SmallB"), new Vector2(0, 0), 4, 8, 7, 9, 0, 0, 18, Animation.LoopSettings.Looping,
                        Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 8), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 60)))));
                }
                AnimatedRenderComponent xShineRC = xShine.xRenderComponent.AsAnimated();
                float fStarTimeOffset = (float)r.NextDouble();
                xShineRC.v2OffsetRenderPos = lvStarShinePositionsFixed[i];
                xShineRC.fVirtualHeight = -188;

                xShineRC.xCamera = this.xElmevoSceneCamera;
                this.lrcUnregisterAtEnd.Add(xShineRC);
            }

            #endregion
            #endregion

            #region Decorations
            // The Divan starts 21 px left of the centre, at (299, -645). The version 1 shift below
            // moves it to (270, -629).
            this.xDivan = Program.game._LoadObject_LoadArbitraryStatic("Sprites/Monster/Bosses/Elmevo/Small/Intro/Divan/Divan", v2ElmevoCentre + new Vector2(-21, 0), new Vector2(9, 36), -100);
            if (iElmevoPlatformVersion == 1)
            {
                this.xDivan.xTransform.v2Pos += new Vector2(-29, 16);
            }

            this.xDivan.xRenderComponent.xCamera = xElmevoSceneCamera;
            // Stored under the name "Divan", which the end of state 14 reads back to unregister
            // it.
            Program.game.xLevelMaster.dsxNamedEntities["Divan"] = this.xDivan;

            #region The Bishop, And Her Animations
            // Animations 0 and 20, keyed by ID so the script can switch between them.
            Dictionary<ushort, Animation> xBishopAnims = new Dictionary<ushort,Animation>();
            xBishopAnims[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Intro/Divan/Bishop"), new Vector2(16, 58),
                4, 1, 32, 69, 0, 0, 25, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false);
            xBishopAnims[20] = new Animation(20, 2, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Halloween/Hooded/Turn/Left"), new Vector2(12, 32),
                6, 6, 24, 38, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false);

            // The Bishop is placed from the Divan's shifted position: (270, -629) + (120, -3)
            // gives (390, -632), and the version 1 shift then moves it to (360, -628).
            xBishop = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xDivan.xTransform.v2Pos + new Vector2(120, -3), 0, xBishopAnims));
            xBishop.xRenderComponent.xCamera = xElmevoSceneCamera;
            // With bDestroyAtEnd cleared, the effect system keeps the Bishop so later states can
            // fade and move it.
            xBishop.bDestroyAtEnd = false;
            xBishop.xRenderComponent.fAlpha = 1f;
            Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Halloween_Bishop] = xBishop;
            if (iElmevoPlatformVersion == 1)
            {
                // Version 1 hides the Bishop at alpha 0 until instruction 12 shows it with a puff
                // of smoke.
                this.xBishop.xRenderComponent.fAlpha = 0f;
                this.xBishop.xTransform.v2Pos += new Vector2(-30, 4);
            }
            // The Bishop is stored under both its NPC type and the name "OutroBishop", so either
            // key finds the same object.
            Program.game.xLevelMaster.dsxNamedEntities["OutroBishop"] = this.xBishop;
            #endregion

            // Dalbedex stands in the other level partition, offset by 2000 in X. State 14 switches
            // into partition 1 and points the main camera at (2408, 310) to show him.
            this.xDalbedex = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.Main_Polarn, new Vector2(2000, 0) + new Vector2(405, 315));
            Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Polarn] = xDalbedex;
            // Dalbedex starts in animation 7000. State 17 switches it to 7001 when the card
            // reaches him.
            this.xDalbedex.xRenderComponent.SwitchAnimation(7000);

            // Hooks DalbedexWingEffect to frame 5 of animation 7002. State 19 switches to 7002
            // when his float ends.
            this.xDalbedex.xRenderComponent.dixAnimations[7002].lxAnimationInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 5),
                new AnimInsEvent(DalbedexWingEffect)));

            // The shadow shares Dalbedex's transform, so it follows his ground position. State 21
            // unregisters it when he lands.
            this.rcDalbedexShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Temple/Marauder/Jump/Shadow"), xDalbedex.xTransform);
            Program.game.xRenderMaster.RegisterShadowLayer(rcDalbedexShadow, 60);
            // The shadow stays hidden until Dalbedex starts floating in state 19.
            rcDalbedexShadow.fAlpha = 0f;
            
            // Elmevo is placed from the Divan's position after the version shift, so it follows
            // the Divan.
            this.xElmevo = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.EndGame_Elmevo, this.xDivan.xRenderComponent.xTransform.v2Pos + new Vector2(20, -14));
            // A virtual height of 14 sorts Elmevo against the Divan, which is set to -2 below.
            this.xElmevo.xRenderComponent.fVirtualHeight = 14;
            this.xElmevo.xRenderComponent.xCamera = xElmevoSceneCamera;
            Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.EndGame_Elmevo] = xElmevo;

            this.xDivan.xRenderComponent.fVirtualHeight = -2;

            // Elmevo starts in animation 4000. Instruction 18 and the automatic cycle switch it
            // later.
            this.xElmevo.xRenderComponent.SwitchAnimation(4000);
            
            Dictionary<ushort, Animation> xCardAnims = new Dictionary<ushort,Animation>();
            xCardAnims[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Items/Card/Card"), new Vector2(7, 7), 4, 12, 15, 15, 0, 0, 30, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, false);

            // The card starts 35 pixels above Elmevo. It is kept alive so states 12 to 17 can
            // move it manually.
            this.xCard = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xElmevo.xTransform.v2Pos + new Vector2(-1, -35), 0, xCardAnims));
            this.xCard.xRenderComponent.xCamera = this.xElmevoSceneCamera;
            this.xCard.bDestroyAtEnd = false;
            this.xCard.xRenderComponent.fVirtualHeight = 50;
            #endregion
        }

        public override void Update()
        {
            // Both counters tick every frame whatever the state, before any branch reads them.
            iCounter++;
            iConfettiCounter++;

            // The scene camera is updated first, so the v2TopLeft values read by the states below
            // are current for this frame.
            this.xElmevoSceneCamera.Update();

            if (iConfettiState == 1)
            {
                // One new piece every fourth frame, 10 px above the top edge at X from -150 to
                // 479, on the static camera so it falls in screen space.
                Random r = Program.game.randomInVisual;
                if (this.iConfettiCounter % 4 == 0)
                {
                    SortedAnimated xConfetti = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(r.Next(630) - 150, -10),
                        SortedAnimated.SortedAnimatedEffects.Confetti01, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
                    this.lxConfettiLol.Add(xConfetti);
                    xConfetti.xRenderComponent.xCamera = CAS.StaticCamera;
                }
            }
            else if (iConfettiState == 2)
            {
                // The modulo by 1 is always true, so one random piece per frame is tinted dark
                // red. No new confetti spawns while the state is 2, and the state drops to 0 once
                // the snapshot is empty.
                if (iConfettiCounter % 1 == 0 && lxConfettiToTurn.Count > 0)
                {
                    int j = CAS.RandomInVisual.Next(this.lxConfettiToTurn.Count);

                    Program.game._EntityMaster_AddWatcher(new Watchers.LerpToColor(this.lxConfettiToTurn[j].xRenderComponent,
                        Color.DarkRed, 60, 60, true), true);
                    this.lxConfettiToTurn.RemoveAt(j);

                    if (this.lxConfettiToTurn.Count == 0)
                    {
                        iConfettiState = 0;
                    }
                }
            }

            // Each piece moves 0.5 px right and 1 px down per frame, so a piece spawned at Y -10
            // passes 670 after 681 frames. RemoveAt(i--) keeps the loop index on the next element.
            for (int i = 0; i < this.lxConfettiLol.Count; i++)
                {
                    this.lxConfettiLol[i].xTransform.v2Pos.X += 0.5f;
                    this.lxConfettiLol[i].xTransform.v2Pos.Y += 1;

                    if (this.lxConfettiLol[i].xTransform.v2Pos.Y > 670)
                    {
                        this.lxConfettiLol[i].bToBeDestroyed = true;
                        this.lxConfettiLol.RemoveAt(i--);
                    }
                }

            #region Wave Effect
            // Every 40 frames, one small wave is spawned in each of two rectangles in Dalbedex's
            // partition (X from 2067). Big waves follow the same pattern every 180 frames.
            if (iCounter % 40 == 15)
            {
                // The rectangles lie in the partition that starts at X 2000. The first spans X
                // 2067 to 2705 and Y 562 to 619, the second X 2078 to 2652 and Y 112 to 176. Each
                // wave gets alpha 0.75 and a playback speed from 0.9 to 1.1.
                _Effect_MovingAnimated xWaveSmall1 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Utility.RandomizePositionInsideRectangle(new Rectangle(2067, 562, 638, 57), CAS.RandomInVisual),
                        SortedAnimated.SortedAnimatedEffects._Unique_Desert_WaveSmall, new Vector2(0, 0), 100));
                xWaveSmall1.xRenderComponent.fVirtualHeight = -100;
                xWaveSmall1.xRenderComponent.fAlpha = 0.75f;
                xWaveSmall1.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + 0.2f * (float)CAS.RandomInVisual.NextDouble();

                xWaveSmall1 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Utility.RandomizePositionInsideRectangle(new Rectangle(2078, 112, 574, 64), CAS.RandomInVisual),
                        SortedAnimated.SortedAnimatedEffects._Unique_Desert_WaveSmall, new Vector2(0, 0), 100));
                xWaveSmall1.xRenderComponent.fVirtualHeight = -100;
                xWaveSmall1.xRenderComponent.fAlpha = 0.75f;
                xWaveSmall1.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + 0.2f * (float)CAS.RandomInVisual.NextDouble();
            }

            // The remainders 15 and 24 keep small and big waves from spawning on the same frame.
            if (iCounter % 180 == 24)
            {
                _Effect_MovingAnimated xWaveBig1 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Utility.RandomizePositionInsideRectangle(new Rectangle(2067, 562, 638, 57), CAS.RandomInVisual),
                        SortedAnimated.SortedAnimatedEffects._Unique_Desert_WaveBig, new Vector2(0, 0), 100));
                xWaveBig1.xRenderComponent.fVirtualHeight = -100;
                xWaveBig1.xRenderComponent.fAlpha = 0.75f;
                xWaveBig1.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + 0.2f * (float)CAS.RandomInVisual.NextDouble();

                xWaveBig1 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Utility.RandomizePositionInsideRectangle(new Rectangle(2078, 112, 574, 64), CAS.RandomInVisual),
                        SortedAnimated.SortedAnimatedEffects._Unique_Desert_WaveBig, new Vector2(0, 0), 100));
                xWaveBig1.xRenderComponent.fVirtualHeight = -100;
                xWaveBig1.xRenderComponent.fAlpha = 0.75f;
                xWaveBig1.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + 0.2f * (float)CAS.RandomInVisual.NextDouble();
            }
            #endregion
            #region Auto Animations
            // Once instruction 19 sets this to 1, Elmevo loops on a 440-frame cycle: 4001 at
            // frame 60, then 4002 at frame 240. Instruction 17 sets it back to 0 to stop the
            // cycle.
            if (iElmevoAutoAnimations > 0)
            {
                // The count starts at 1, so 4001 plays 59 frames after instruction 19 and 4002 180
                // frames later. The pair repeats at counts 500 and 680, 940 and 1120, and so on.
                this.iElmevoAutoAnimations++;
                if (this.iElmevoAutoAnimations % 440 == 60)
                {
                    this.xElmevo.xRenderComponent.SwitchAnimation(4001);
                }
                else if (this.iElmevoAutoAnimations % 440 == 240)
                {
                    this.xElmevo.xRenderComponent.SwitchAnimation(4002);
                }
            }

            #endregion

            #region Hacked Games And Very Very Dumb Sacrifices
            if (this.iCheckChoice > 0)
            {
                // Nine frames after instruction 1 the stored answer is replayed. iMorganChoice is
                // set to -2 first, so the call to OnInstruction(0) takes the branch that shows the
                // answer.
                if (++this.iCheckChoice == 10)
                {
                    float fTemp = this.iMorganChoice; this.iMorganChoice = -2;
                    this.OnInstruction(0, fTemp);
                }
            }
            #endregion

            #region Stars
            // Glitter spawns around the card from the ascent until it flies to Dalbedex. From
            // state 13 on the spread is squashed to 0.4 by 0.6 and the interval doubles.
            if (iState >= 10 && iState < 17)
            {
                Vector2 v2StarsScale = new Vector2(1f);
                int iStarsFruit = 1;
                if (iState >= 13)
                {
                    v2StarsScale = new Vector2(0.4f, 0.6f);
                    iStarsFruit = 2;
                }

                // In states 10 to 12, GlitterC spawns every 10 frames. From state 13 it spawns
                // every 20, and the other two kinds stop.
                if (iCounter % (10 * iStarsFruit) == 0)
                {
                    Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    // Each glint starts 3 px out along a random direction from a point 10 px below
                    // the card. It moves at 0.5 to 1.0 times that direction, scaled by
                    // v2StarsScale.
                    _Effect_MovingAnimated xGlimmerSolid = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xCard.xTransform.v2Pos + new Vector2(0, 10) + this.xCard.xRenderComponent.v2OffsetRenderPos + v2Dir * 3,
                                SortedAnimated.SortedAnimatedEffects.Card_GlitterC, v2Dir * v2StarsScale * (0.5f + 0.5f * (float)CAS.RandomInVisual.NextDouble()), 30, 4, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
                    xGlimmerSolid.xRenderComponent.fAlpha = 0.7f;
                    xGlimmerSolid.xRenderComponent.xCamera = this.xElmevoSceneCamera;
                }

                if (iState < 13)
                {
                    // GlitterB spawns every 20 frames and GlitterA every 30. The remainders 1 and
                    // 3 keep them off the frames that spawn GlitterC.
                    if (iCounter % (20 * iStarsFruit) == 1)
                    {
                        Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        _Effect_MovingAnimated xGlimmerA = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xCard.xTransform.v2Pos + new Vector2(0, 10) + this.xCard.xRenderComponent.v2OffsetRenderPos + v2Dir * 3,
                                SortedAnimated.SortedAnimatedEffects.Card_GlitterB, v2Dir * v2StarsScale * (0.5f + 0.5f * (float)CAS.RandomInVisual.NextDouble()), 30, 4, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
                        xGlimmerA.xRenderComponent.fAlpha = 0.7f;
                        xGlimmerA.xRenderComponent.xCamera = this.xElmevoSceneCamera;
                    }

                    if (iCounter % (30 * iStarsFruit) == 3)
                    {
                        Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        _Effect_MovingAnimated xGlimmerB = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xCard.xTransform.v2Pos + new Vector2(0, 10) + this.xCard.xRenderComponent.v2OffsetRenderPos + v2Dir * 3,
                                SortedAnimated.SortedAnimatedEffects.Card_GlitterA, v2Dir * v2StarsScale * (0.5f + 0.5f * (float)CAS.RandomInVisual.NextDouble()), 30, 4, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
                        xGlimmerB.xRenderComponent.fAlpha = 0.7f;
                        xGlimmerB.xRenderComponent.xCamera = this.xElmevoSceneCamera;
                    }
                }

                // The front banks scroll left 0.6 px per frame during states 10 to 16.
                for (int i = 0; i < this.lrcFrontCloudBanks.Count; i++)
                {
                    this.lrcFrontCloudBanks[i].xTransform.v2Pos.X -= 0.6f;
                }

                // The side banks start parting at frame 560 of state 10, the frame the new song
                // starts. In state 11 and later, iCounter has been reset, so the iState test keeps
                // them moving.
                if (iState > 10 || iCounter >= 560)
                {
                for (int i = 0; i < this.lrcLeftCloudBanks.Count; i++)
                {
                    this.lrcLeftCloudBanks[i].xTransform.v2Pos.X -= (0.3f - 0.1f * i);
                }
                for (int i = 0; i < this.lrcRightCloudBanks.Count; i++)
                {
                    this.lrcRightCloudBanks[i].xTransform.v2Pos.X += 0.3f - 0.1f * i;
                }
                }
            }
            #endregion

            if (iState == 10) //Elmevo platform ascending!
            {
                // For version 1 the ascent lasts 1180 + 140 + 148 = 1468 frames. At 0.5 px per
                // frame the scene camera climbs 734 px.
                int iTotalAscendingTicks = 1180;
                if (iElmevoPlatformVersion == 1)
                {
                    iTotalAscendingTicks += 140;
                }
                iTotalAscendingTicks += 148;
                // The current song starts stopping at frame 240, called with 300. The next song
                // starts at frame 560.
                if (iCounter == 240)
                {
                    CAS.SoundSystem.StopSong(300);
                }
                if (iCounter == 560)
                {
                    CAS.SoundSystem.PlaySong("TrueEnding07", true);
                }

                if (iCounter < iTotalAscendingTicks)
                {
                    this.v2ElmevoCameraPos.Y -= 0.5f;
                    this.xElmevoSceneCamera.OverrideViewPort(v2ElmevoCameraPos, -1);
                }
                else if (iCounter == iTotalAscendingTicks)
                {
                    // When the ascent ends, cloud spawning stops. Clouds already on screen keep
                    // drifting sideways with their vertical speed set to 0.
                    this.iState++;
                    this.iCounter = 0;

                    this.iCloudSpawnState = 0;
                    foreach (_Effect_MovingAnimated mov in this.lxMov)
                    {
                        mov.v2TravelDirSpeed.Y = 0;
                    }
                }
            }
            else if (iState == 11)
            {
                // The climb eases to a stop over 30 frames: about 0.48 px on frame 1, 0.25 px on
                // frame 15 and 0 from frame 30, about 7.25 px in all.
                this.v2ElmevoCameraPos.Y += Math.Min(0, -0.5f * (1 - iCounter / 30f));
                this.xElmevoSceneCamera.OverrideViewPort(v2ElmevoCameraPos, -1);

                if (iCounter == 30)
                {
                    // Clears the script's break flag once the camera has settled.
                    Program.game.xCutsceneMaster.bBreak = false;
                }
            }
            else if (iState == 12)
            {
                if (iCounter == 2)
                {
                    cueElmevoCardAmbience = CAS.SoundSystem.PlayTrackableInterfaceCue("Elmevo_CardAmbience");
                }

                if (iCounter < 30)
                {
                    // Frames 1 to 29 each add 0.05 to the card's playback speed, 1.45 in all.
                    // Frames 1 to 19 of state 13 take 0.95 back off.
                    this.xCard.xRenderComponent.AsAnimated().fAnimationTimeWarp += 0.05f; //Blink faster
                }
                // Each frame moves the bob offset left over from states 10 and 11 3% closer to 0.
                // It is snapped to exactly 0 when the state ends.
                this.xCard.xRenderComponent.v2OffsetRenderPos.Y = MathHelper.Lerp(this.xCard.xRenderComponent.v2OffsetRenderPos.Y, 0, 0.03f);

                // From frame 40, one energy particle every third frame flies out from the card at
                // 1 to 2 px per frame.
                if (iCounter >= 40 && iCounter % 3 == 0) //Generate cool energy things
                {
                    Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    _Effect_MovingAnimated xEnergy = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xCard.xTransform.v2Pos + v2Dir * 3,
                       SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall, v2Dir * (1f + 1f * (float)CAS.RandomInVisual.NextDouble()), 30, 0, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
                    xEnergy.xRenderComponent.xCamera = this.xElmevoSceneCamera;
                }

                if (iCounter == 96)
                {
                    this.xElmevo.xRenderComponent.SwitchAnimation(4012);
                }
                if (iCounter == 100)
                {
                    this.iState = 13;
                    this.iCounter = 0;

                    this.xCard.xRenderComponent.v2OffsetRenderPos.Y = 0;
                }
            }
            else if (iState == 13)
            {
                // Each frame the card moves 3.5% of the way toward the point 320 px across and 45
                // px down from the scene camera's top-left.
                this.xCard.xTransform.v2Pos = Vector2.Lerp(this.xCard.xTransform.v2Pos, this.xElmevoSceneCamera.v2TopLeft + new Vector2(320, 45), 0.035f);

                if (iCounter < 20)
                {
                    this.xCard.xRenderComponent.AsAnimated().fAnimationTimeWarp -= 0.05f; //Blink slower
                }

                if (iCounter == 20)
                {
                    // The song stop is called with 120, the same count as the overlay fade that
                    // starts below.
                    CAS.SoundSystem.StopSong(120);

                    // At frame 20 the overlay moves from the above-all layer into the AboveSorted
                    // layer. The card, Divan, Elmevo and Bishop are registered there after it, so
                    // they stay visible while it fades to black.
                    rcRec.Unregister();
                    Program.game.xRenderMaster.RegisterAboveSorted(this.rcRec);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(this.rcRec, 120, 1f, 0f), true);
                    CAS.SoundSystem.PlayInterfaceCue("Elmevo_ReleaseCard_FadeToBlack");
                    this.xCard.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAboveSorted(this.xCard.xRenderComponent);
                    this.xDivan.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAboveSorted(this.xDivan.xRenderComponent);
                    Program.game.xRenderMaster.RegisterAboveSorted(this.xElmevo.xRenderComponent);
                    this.xBishop.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAboveSorted(this.xBishop.xRenderComponent);
                }
                // At frame 120 the Bishop fades out over 60 frames. TrueEnding08 plays once, and
                // DalbedexTheme is queued to follow it.
                if (iCounter == 120)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.xBishop.xRenderComponent, 60, 1f, 0f), true);
                    CAS.SoundSystem.DisableAutoLoopForNext();
                    CAS.SoundSystem.PlayThisSongAfterNext("DalbedexTheme");
                    CAS.SoundSystem.PlaySong("TrueEnding08", true);

                }
                // Elmevo and the Divan fade 20 frames after the Bishop.
                if (iCounter == 140)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.xElmevo.xRenderComponent, 60, 1f, 0f), true);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.xDivan.xRenderComponent, 60, 1f, 0f), true);

                }
                // With version 1 the state lasts 236 frames. Every cloud in lxMov is destroyed
                // when it ends.
                if (iCounter == 176 + (iElmevoPlatformVersion == 1 ? 60 : 0))
                {
                    iState = 14;
                    iCounter = 0;

                    this.iCloudSpawnState = 0;
                    foreach (_Effect_MovingAnimated mov in this.lxMov)
                    {
                        mov.bToBeDestroyed = true;
                    }
                }
            }
            else if (iState == 14)
            {
                // The card descends 0.22 px per frame plus an extra 0.29 that fades over 120
                // frames: 0.51 px at frame 0, 0.365 at frame 60 and 0.22 from frame 120.
                float fRise = 0.22f;
                int iRiseDelay = 120;

                if (iCounter < iRiseDelay)
                {
                    fRise += 0.29f * (1f - (iCounter / (float)iRiseDelay));
                }

                // final_dist is the card's height below the scene camera's top. The card stops
                // once it reaches 296.
                float final_dist = this.xCard.xTransform.v2Pos.Y - this.xElmevoSceneCamera.v2TopLeft.Y;

                if (final_dist < 296)
                {
                    this.xCard.xTransform.v2Pos.Y += fRise;
                }

                int iTopTextOffset = 80; //80
                int iGapTextOffset = 30; //30
                int v_offset = 20; //20

                // Each text appears when the card is 20 px (v_offset) below the line the text sits
                // on. The five thresholds are 100, 130, 160, 250 and 280.
                if (iEndText == 0 && final_dist >= iTopTextOffset + v_offset)
                {
                    iEndText++;
                    OutlineTextRenderComponent xText1 = new OutlineTextRenderComponent(lsEndingTexts[0], this.fontEndingTexts,
                        new Vector2(320, iTopTextOffset), Color.White, Color.Black, new Vector2(0.5f, 0.5f)); 
                    Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xText1);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xText1, 80, 1f, 0f), true);
                    lrcTexts.Add(xText1);
                    // A fresh Camera draws the text in fixed screen space.
                    xText1.xCamera = new Camera();
                }
                if (iEndText == 1 && final_dist >= iTopTextOffset + iGapTextOffset + v_offset)
                {
                    iEndText++;
                    OutlineTextRenderComponent xText1 = new OutlineTextRenderComponent(lsEndingTexts[1], this.fontEndingTexts,
                     new Vector2(320, iTopTextOffset + iGapTextOffset), Color.White, Color.Black, new Vector2(0.5f, 0.5f));
                    Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xText1);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xText1, 80, 1f, 0f), true);
                    lrcTexts.Add(xText1);
                    xText1.xCamera = new Camera();
                }
                if (iEndText == 2 && final_dist >= iTopTextOffset + iGapTextOffset*2 + v_offset)
                {
                    // Resetting iCounter here restarts the fRise ease, so the card speeds back up
                    // to 0.51 px per frame after the third text.
                    iCounter = 0;
                    iEndText++;
                    OutlineTextRenderComponent xText1 = new OutlineTextRenderComponent(lsEndingTexts[2], this.fontEndingTexts,
                        new Vector2(320, iTopTextOffset + iGapTextOffset * 2), Color.White, Color.Black, new Vector2(0.5f, 0.5f));
                    Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xText1);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xText1, 80, 1f, 0f), true);
                    lrcTexts.Add(xText1);
                    xText1.xCamera = new Camera();
                }

                int iDotPosition = 230; 
                if (iEndText == 3 && final_dist >= Convert.ToInt32(iDotPosition + v_offset))
                {
                    iEndText++;
                    OutlineTextRenderComponent xText1 = new OutlineTextRenderComponent(lsEndingTexts[3], this.fontEndingTexts,
                        new Vector2(320, iDotPosition), Color.White, Color.Black, new Vector2(0.5f, 0.5f));
                    Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xText1);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xText1, 80, 1f, 0f), true);
                    lrcTexts.Add(xText1);
                    xText1.xCamera = new Camera();
                }
                if (iEndText == 4 && final_dist >= iDotPosition + iGapTextOffset + v_offset)
                {
                    iEndText++;
                    OutlineTextRenderComponent xText1 = new OutlineTextRenderComponent(lsEndingTexts[4],this.fontEndingTexts,
                        new Vector2(320, iDotPosition + iGapTextOffset), Color.White, Color.Black, new Vector2(0.5f, 0.5f));
                    Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xText1);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xText1, 80, 1f, 0f), true);
                    lrcTexts.Add(xText1);
                    xText1.xCamera = new Camera();
                }

                // Once all five texts are shown and the card is at least 290 px down, iEndText
                // counts one per frame from 5 to 150. That holds the scene for 145 frames before
                // state 15.
                if (iEndText >= 5 && final_dist >= iDotPosition + iGapTextOffset * 2)
                {
                    iEndText++;
                    if (iEndText >= 150)
                    {
                    iState = 15;
                    this.iCounter = 0;
                    CAS.SoundSystem.PlayInterfaceCue("Elmevo_CardAscends");
                    
                    // The null check covers the case where state 12 never reached frame 2 to start
                    // the cue.
                    if (cueElmevoCardAmbience != null)
                    {
                        cueElmevoCardAmbience.Stop();
                    }

                    this.xElmevo.xRenderComponent.Unregister();
                    this.rcElmevoBackground.Unregister();
                    this.xBishop.xRenderComponent.Unregister();
                    (Program.game.xLevelMaster.dsxNamedEntities["Divan"] as StaticEnvironment).xRenderComponent.Unregister();
                    // Every component listed during OnAdd is unregistered before the partition
                    // switch, so nothing from the island is drawn over Dalbedex's area.
                    foreach (RenderComponent rc in this.lrcUnregisterAtEnd)
                    {
                        rc.Unregister();
                    }

                    // Assumes the level has a partition at index 1, which is where Dalbedex and the
                    // waves are placed.
                    Level.LevelPartition pp = Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[1];
                    // The level bounds are set to the partition's physical area before entering
                    // it, so the camera is limited to the new area.
                    Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = pp.recPhysicalArea;
                    Program.game._Level_EnterPartition(pp);
                    // Centres the main camera at (2408, 310), next to Dalbedex at (2405, 315).
                    CAS.Camera.OverrideViewPort(new Vector2(2000, 0) + new Vector2(408, 310), -1);
                    CAS.Camera.Update();
                    }
                }
            }
            else if (iState == 15)
            {
                // The card moves 5.4% of the way per frame toward 420 px across the scene camera.
                // Its vertical move toward 45 px down runs at 0.6% per frame, rising to 1.2% from
                // frame 12.
                this.xCard.xTransform.v2Pos.X = MathHelper.Lerp(this.xCard.xTransform.v2Pos.X, 420 + this.xElmevoSceneCamera.v2TopLeft.X, 0.054f);
                float fTextSlidePerFrame = 0.006f;
                if (iCounter >= 12)
                {
                    fTextSlidePerFrame = 0.012f;
                }
                this.xCard.xTransform.v2Pos.Y = MathHelper.Lerp(this.xCard.xTransform.v2Pos.Y, 45 + this.xElmevoSceneCamera.v2TopLeft.Y, fTextSlidePerFrame);
                if (iCounter == 30)
                {
                    // Only the first four texts fade at frame 30. The fifth stays for its slide.
                    for (int i = 0; i < 4; i++)
                    {
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(lrcTexts[i], 60, 1, 0), true);
                    }
                }
                int iSlipSlopTop = 90;
                int iSlipSlopBottom = 250;
                // The fifth text slides up during frames 90 to 250 at 0.4 px per frame, ramping in
                // and out over 24 frames at each end, about 54 px in all. Example: at frame 100 it
                // moves 0.4 * 10 / 24, about 0.17 px.
                if (iCounter >= iSlipSlopTop && iCounter <= iSlipSlopBottom)
                {
                    float fDist = Math.Min(
                        MathHelper.Distance(iCounter, iSlipSlopTop),
                        MathHelper.Distance(iCounter, iSlipSlopBottom));
                    float fSpeed = 0.4f;
                    if (fDist < 24)
                    {
                        fSpeed *= fDist / 24;
                    }
                    lrcTexts[4].xTransform.v2Pos.Y -= fSpeed;
                }

                if (iCounter == 166)
                {
                    // Dalbedex is moved to the AboveSorted layer and faded in from 0, so he appears
                    // over the dark overlay.
                    this.xDalbedex.xRenderComponent.fAlpha = 0;
                    this.xDalbedex.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAboveSorted(this.xDalbedex.xRenderComponent);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xDalbedex.xRenderComponent, 60, 1f, 0f), true);
                }

                // The fifth text fades at 300, the resurrection cue plays at 350 and state 16
                // begins at 400.
                if (iCounter == 300)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.lrcTexts[4],60, 1, 0), true);
                }

                if (iCounter == 350)
                {
                    CAS.SoundSystem.PlayInterfaceCue("DalbedexResurrectPart1");
                }
                if (iCounter == 400)
                {
                    iState = 16;
                    iCounter = 0;
                }
            }
            else if (iState == 16)
            {
                if (iCounter == 10)
                {
                    iState = 17;
                    
                    iCounter = 0;
                    // The card is handed from the scene camera to the main camera. Subtracting one
                    // top-left and adding the other keeps it at the same spot on screen.
                    xCard.xRenderComponent.xCamera = CAS.Camera;
                    xCard.xTransform.v2Pos -= this.xElmevoSceneCamera.v2TopLeft;
                    xCard.xTransform.v2Pos += CAS.Camera.v2TopLeft;
                }
            }
            else if (iState == 17)
            {
                // The direction is worked out again every frame, so the card homes in on Dalbedex
                // even if he moves.
                Vector2 v2Dir = Utility.Normalize(xDalbedex.xTransform.v2Pos - xCard.xTransform.v2Pos);
                float fCardSpeed = 10;
                
                // A ghost copy of the card is left on every frame of the flight and moved to the
                // AboveSorted layer, the same layer as the card, so the trail shows over the dark
                // overlay.
                IEffect effectt = Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xCard.xTransform.v2Pos, xCard.xRenderComponent));
                effectt.xRenderComponent.Unregister();
                Program.game.xRenderMaster.RegisterAboveSorted(effectt.xRenderComponent);

                // Moves 10 px per frame toward Dalbedex and snaps onto him once within one step, so
                // the card never overshoots.
                if (Vector2.Distance(xCard.xTransform.v2Pos, xDalbedex.xTransform.v2Pos) > fCardSpeed)
                {
                    xCard.xTransform.v2Pos += v2Dir * fCardSpeed;
                }
                else
                {
                   xCard.xTransform.v2Pos = xDalbedex.xTransform.v2Pos;
                    // On arrival the card is marked for destruction, a half-transparent appear
                    // effect plays, and three glitter bursts of growing speed and lifetime go off
                    // 5 px above the point.
                    xCard.bToBeDestroyed = true;

                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xCard.xTransform.v2Pos,
                   SortedAnimated.SortedAnimatedEffects.Card_Appear, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fAlpha = 0.5f;

                    Vector2 v2MainCharPos = this.xCard.xTransform.v2Pos + new Vector2(0, -5);
                    Program.game._EffectMaster_CreateParticleExplosion(v2MainCharPos, new List<SortedAnimated.SortedAnimatedEffects>() { SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn,
                        SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn }, 20, 0.1f, 0, 1f, 2f, 0.95f, 70, 16, RenderMaster.SubRenderLayer.AboveSorted);
                    Program.game._EffectMaster_CreateParticleExplosion(v2MainCharPos, new List<SortedAnimated.SortedAnimatedEffects>() { SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn,
                        SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn }, 20, 0.3f, 0, 1.5f, 2f, 0.95f, 80, 16, RenderMaster.SubRenderLayer.AboveSorted);
                    Program.game._EffectMaster_CreateParticleExplosion(v2MainCharPos, new List<SortedAnimated.SortedAnimatedEffects>() { SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn,
                        SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn }, 20, 0.3f, 0, 2f, 2.5f, 0.95f, 90, 16, RenderMaster.SubRenderLayer.AboveSorted);

                    // A shake of 20 marks the impact. The landing in state 21 shakes with 30.
                    CAS.Camera.SetShake(20);

                    rcBotGUIRenderComp = Program.game.xHUD.SeparateIntoNewComponent_Bot();
                    Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcBotGUIRenderComp);

                    // Records the card for the Entry_LostSoul enemy type in the local player's
                    // GUI.
                    Program.game.xLocalPlayer.xGUIStuff.SetGotCard(EnemyCodex.EnemyTypes.Entry_LostSoul);
                    Program.GetTheGame().xSoundSystem.PlayCue("Card_Achieved", xTransform.v2Pos);

                    xDalbedex.xRenderComponent.SwitchAnimation(7001);

                    iState = 18;
                    iCounter = 0;

                    SortedAnimated xRevive = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xDalbedex.xTransform.v2Pos,
                    new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Main/Polarn/Revive/StartEffect"), new Vector2(30, 32), 4, 7, 57, 56, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying)));
                    xRevive.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAboveSorted(xRevive.xRenderComponent);

                    // The overlay switches to white for a flash, and a LerpToColor watcher takes
                    // it back to its previous colour.
                    Color cRecBefore = this.rcRec.cColor;
                    this.rcRec.cColor = Color.White;
                    Program.game._EntityMaster_AddWatcher(new Watchers.LerpToColor(this.rcRec, cRecBefore, 4, -1), true);
                }
            }
            else if (iState == 18)
            {
                // Waits for animation 7001 to render frame 11, with frame 60 as a fallback in case
                // that frame is never reported.
                if (xDalbedex.xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 11 || iCounter == 60)
                {
                    iState = 19;
                    iCounter = 0;

                    // The shadow appears just as Dalbedex starts to float.
                    rcDalbedexShadow.fAlpha = 0.65f;
                }
            }
            else if (iState == 19)
            {
                int iFloatCount = 60;
                // Dalbedex rises 2 px per frame, easing to 0 at frame 60, for about 60 px in total.
                // Max keeps later frames from pushing him back down.
                float fSpeed = Math.Max(0, 2 * (1 - (iCounter / (float)iFloatCount)));

                xDalbedex.xRenderComponent.v2OffsetRenderPos.Y -= fSpeed;

                // During the first 60 frames, a glitter particle drops from under Dalbedex every
                // fourth frame at 0.25 px per frame, spread 5 px to either side.
                if (iCounter < iFloatCount && iCounter % 4 == 0)
                {
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xDalbedex.xTransform.v2Pos + xDalbedex.xRenderComponent.v2OffsetRenderPos + new Vector2(-5 + CAS.RandomInVisual.Next(10), 0),
                   SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn, new Vector2(0, 0.25f), 30, 0, 1f, RenderMaster.SubRenderLayer.AboveSorted));
                }
                
                // At frame 64, animation 7002 starts, which also fires the wing swoosh on its
                // frame 5. State 20 then waits for instruction 10.
                if (iCounter == 64)
                {
                    iState = 20;
                    iCounter = 0;

                    xDalbedex.xRenderComponent.SwitchAnimation(7002);
                    Program.game.xCutsceneMaster.bBreak = false;
                }
            }
            else if (iState == 20)
            {
                //nothing, we're waiting
            }
            else if (iState == 21)
            {
                // Dalbedex falls at an accelerating speed: 0.5 px at frame 0 and 1.5 px at frame 7. He
                // lands when his offset returns to 0.
                float fSpeed = 0.5f + iCounter / 7f;
                xDalbedex.xRenderComponent.v2OffsetRenderPos.Y += fSpeed;

                // He counts as landed once the offset reaches 0. It is snapped to exactly 0, and
                // state 22 waits for instruction 16.
                if (xDalbedex.xRenderComponent.v2OffsetRenderPos.Y >= 0)
                {
                    rcDalbedexShadow.Unregister();

                    xDalbedex.xRenderComponent.SwitchAnimation(7020);

                    CAS.Camera.SetShake(30);
                    xDalbedex.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    iState = 22;
                    iCounter = 0;
                    Program.game.xCutsceneMaster.bBreak = false;
                }
            }
            else if (iState == 22)
            {
                //waiting
            }
            else if (iState == 23)
            {
                int iSteadyTop = 10;

                // Animation 7032 starts at frame 10, and state 24 follows 16 frames later along
                // with a 40 px camera move up.
                if (iCounter == iSteadyTop)
                {
                    xDalbedex.xRenderComponent.SwitchAnimation(7032);
                }

                if (iCounter == iSteadyTop + 16)
                {
                    iState = 24;
                    iCounter = 0;

                    Program.game._EntityMaster_AddWatcher(new Watchers.MoveCameraToPositionV2(CAS.Camera.v2ViewPort + new Vector2(0, -40), 40), true);
                }
            }
            else if (iState == 24)
            {
                // The jump starts at 6 px per frame and falls off to 0 at frame 34: about 5.8 px
                // on frame 1 and 3 px on frame 17, roughly 99 px of lift in all.
                float fWeightSteady = MathHelper.Min(1, iCounter / 34f);
                float fJump = 6 * (1 - fWeightSteady);

                xDalbedex.xRenderComponent.v2OffsetRenderPos.Y -= fJump;

                int iStartTurnAround = 40;
                // The star and clothes effects start 8 frames after the turnaround animation, and
                // 7035 follows 30 frames after it. Both effects share Dalbedex's transform so they
                // follow him.
                int iStarBefore = iStartTurnAround + 8;
                int iStarAfter = iStartTurnAround + 30;

                // Timeline from the start of the state: 7034 at frame 40, effects at 48, 7035 at
                // 70, state 25 at 82.
                if (iCounter == iStartTurnAround)
                {
                    xDalbedex.xRenderComponent.SwitchAnimation(7034);
                }
                else if (iCounter == iStarBefore)
                {
                    SortedAnimated xSparkleFX = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero,
                        new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Main/Polarn/Dive/StarEffect"),
                        new Vector2(51, 53), 4, 8, 93, 85, 0, 0, 8, Animation.LoopSettings.Clamp)));
                    xSparkleFX.xRenderComponent.xCamera = xDalbedex.xRenderComponent.xCamera;
                    xSparkleFX.xRenderComponent.fVirtualHeight = -10;
                    // Assigning Dalbedex's transform to both the effect and its render component makes
                    // them move with him. The offset is copied once, at spawn.
                    xSparkleFX.xTransform = xSparkleFX.xRenderComponent.xTransform = xDalbedex.xTransform;
                    // The render offset is a struct copied at spawn, so the effects keep the
                    // height Dalbedex had on frame 48.
                    xSparkleFX.xRenderComponent.v2OffsetRenderPos = xDalbedex.xRenderComponent.v2OffsetRenderPos;

                    xSparkleFX = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero,
                        new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Main/Polarn/Dive/Clothes"),
                        new Vector2(90, 106), 4, 5, 172, 179, 0, 0, 8, Animation.LoopSettings.Clamp)));
                    xSparkleFX.xRenderComponent.xCamera = xDalbedex.xRenderComponent.xCamera;
                    xSparkleFX.xRenderComponent.fVirtualHeight = -10;
                    xSparkleFX.xTransform = xSparkleFX.xRenderComponent.xTransform = xDalbedex.xTransform;
                    xSparkleFX.xRenderComponent.v2OffsetRenderPos = xDalbedex.xRenderComponent.v2OffsetRenderPos;
                }
                else if (iCounter == iStarAfter)
                {
                    xDalbedex.xRenderComponent.SwitchAnimation(7035);
                }
                else if (iCounter == iStarAfter + 12)
                {
                    iState = 25;
                    iCounter = 0;
                }
            }
            else if (iState == 25)
            {
                // Lifts Dalbedex by 0.5 px at frame 0, easing to 0 by frame 10. The state ends only
                // when the current animation renders frame 23.
                float fD = 0.5f - 0.05f * iCounter;
                xDalbedex.xRenderComponent.v2OffsetRenderPos.Y -= Math.Max(0, fD);

                if (xDalbedex.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 23)
                {
                    iState = 26;
                    iCounter = 0;
                }
            }
            else if (iState == 26)
            {
                // He drops c / 6 px on frame c of this state: 1 px at frame 6 and 2 px at frame
                // 12. Starting about 101 px up after states 24 and 25, he reaches +173 after about
                // 57 frames.
                float fFloat = iCounter / 6f;
                xDalbedex.xRenderComponent.v2OffsetRenderPos.Y += fFloat;

                // At frame 8 the main camera is sent 40 px down, which takes back the 40 px raised
                // in state 23.
                if (iCounter == 8)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.MoveCameraToPosition(CAS.Camera.v2ViewPort + new Vector2(0, 40), 
                        1), true);
                }

                // Once the offset passes 173 he is drawn below his ground position, and animation
                // 7037 takes over.
                if (xDalbedex.xRenderComponent.v2OffsetRenderPos.Y >= 173)
                {
                    iState = 27;
                    iCounter = 0;
                    xDalbedex.xRenderComponent.SwitchAnimation(7037);
                }
            }
            else if (iState == 27)
            {
                // At frame 100 he drops another 20 px and switches to 7038. At frame 200 the music
                // stops and the overlay fades to black over 120 frames.
                if (iCounter == 100)
                {
                    xDalbedex.xRenderComponent.v2OffsetRenderPos.Y += 20;
                    xDalbedex.xRenderComponent.SwitchAnimation(7038);
                }

                if (iCounter == 200)
                {
                    CAS.SoundSystem.StopSong(true);

                    iState = 28;
                    iCounter = 0;
                    rcRec.cColor = Color.Black;
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(rcRec, 120, 1f, 0f), true);
                }
            }
            else if (iState == 28)
            {
                // Dalbedex fades out over 120 frames from frame 100, and the script is released at
                // frame 180.
                if (iCounter == 100)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.xDalbedex.xRenderComponent, 120, 1f, 0f), true);
                }

                if (iCounter == 180)
                {
                    Program.game.xCutsceneMaster.bBreak = false;
                }
            }
            else if (iState == 30)
            {
                // The session quits 60 frames after instruction 20, or 90 on a server, where the
                // counter starts at -30. The noexit debug flag skips the quit.
                if (iCounter == 60)
                {
                    if (!CAS.IsDebugFlagSet("noexit"))
                    {
                        Program.game._State_QuitSession(180);
                    }
                }
            }

            #region Card Bobbing
            if (iState == 10 || iState == 11)
            {
                int iBobPeriod = 120;
                float fBobHeight = 5f;
                // A sine bob of ±5 px over 120 frames, keyed to the global in-game frame count
                // rather than iCounter, so state changes do not make it jump.
                this.xCard.xRenderComponent.v2OffsetRenderPos.Y = (float)Math.Sin(MathHelper.TwoPi * (Program.game.xStateMaster.iInGameFrameUpdates % iBobPeriod / (float)iBobPeriod)) * fBobHeight;
            }
            #endregion

            #region Cloud Spawning
            if (iCloudSpawnState > 0)
            {
                this.iCloudSpawnCounter++;
                // After 180 frames of spawning, each frame has a 1 in 180 chance of a new cloud.
                if (this.iCloudSpawnCounter >= 180 && CAS.RandomInVisual.Next(180) == 0)
                {
                    float fTravelSpeedX = 0.3f;
                    float fTravelSpeedY = 0.5f;
                    bool bInFront = false;

                    Texture2D txSelectCloud;
                    // Near and far clouds are weighted by list size, 8 to 3, so near clouds come
                    // up about 8 times in 11.
                    if (CAS.RandomInVisual.Next(this.lxCloudTextures.Count + this.lxCloudTexturesFar.Count) < this.lxCloudTextures.Count)
                    {
                        txSelectCloud = this.lxCloudTextures[CAS.RandomInVisual.Next(this.lxCloudTextures.Count)];
                        if (iCloudSpawnState == 2)
                        {
                            // With spawn state 2, one near cloud in ten is drawn in front of the
                            // scene.
                            bInFront = CAS.RandomInVisual.Next(10) == 0;
                        }
                    }
                    else
                    {
                        txSelectCloud = this.lxCloudTexturesFar[CAS.RandomInVisual.Next(this.lxCloudTexturesFar.Count)];
                        fTravelSpeedX = 0.12f;
                        fTravelSpeedY = 0.35f;
                    }

                    if (iCloudSpawnState == 2)
                    {
                        fTravelSpeedY = 0;
                    }

                    Vector2 v2Pos;
                    // Half the clouds enter along the top edge, 10 px above it and spread across
                    // the width. The rest enter at X 650, past the right edge, at a random height
                    // from 0 to 409.
                    if (CAS.RandomInVisual.Next(2) == 0)
                    {
                        v2Pos = new Vector2(-txSelectCloud.Width / 2 + CAS.RandomInVisual.Next(640), -10);
                    }
                    else
                    {
                        v2Pos = new Vector2(650, CAS.RandomInVisual.Next(410));
                    }

                    if (bInFront)
                    {
                        // Front clouds enter near the bottom right, 340 to 380 px down, and move
                        // faster across at 0.5 px per frame.
                        v2Pos = new Vector2(650, 380 - CAS.RandomInVisual.Next(40));
                        fTravelSpeedX = 0.5f;
                    }

                    // The origin sits at the texture's bottom-left, so the spawn position marks
                    // the cloud's lower-left corner.
                    Animation cloud = new Animation(0, 0, txSelectCloud, new Vector2(0, txSelectCloud.Height));
                    _Effect_MovingAnimated xCLOUD;
                    if (!bInFront)
                    {
                        // The motion is left by fTravelSpeedX and down by fTravelSpeedY each
                        // frame, drawn below the sorted layer.
                        xCLOUD = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Pos, cloud,
                        new Vector2(-fTravelSpeedX, fTravelSpeedY), 10000, 0, new Vector2(1, 1), RenderMaster.SubRenderLayer.BelowSorted));
                    }
                    else
                    {
                        xCLOUD = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Pos, cloud,
                        new Vector2(-fTravelSpeedX, fTravelSpeedY), 10000, 0, new Vector2(1, 1), RenderMaster.SubRenderLayer.AboveSorted));
                    }
                    xCLOUD.bDestroyAtEnd = false;
                    // A fresh Camera keeps each cloud in screen space, independent of both the
                    // scene camera and the main camera.
                    xCLOUD.xRenderComponent.xCamera = new Camera();
                    this.lxMov.Add(xCLOUD);
                }
            }
            #endregion
        }

        /// <summary>
        /// Numbered instructions from the cutscene script: 0/1 choice answer and query, 2 answer
        /// dialogue, 3/4 clouds, 6/9/10/16 state jumps, 12–15 Bishop and confetti, 17–19 Elmevo
        /// animation, 20 save and exit, 21 music. The IDs are fixed by the script.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                if (iMorganChoice == -1)
                {
                    // An answer that arrives before the query is only stored here. Instruction 1
                    // then shows it with a delay. A second early answer is ignored, because
                    // iMorganChoice is no longer -1.
                    iMorganChoice = (int)afParams[0];
                }
                else if (iMorganChoice == -2)
                {
                    if (this.xMainCharDots != null) { this.xMainCharDots.bToBeDestroyed = true; }
                    Program.game.xCutsceneMaster.bBreak = false;
                    String sChoice = "Query_Answer_MySidekick";
                    // 1, 2 and 3 pick the other three answers. 0 and any other value keep
                    // "Query_Answer_MySidekick".
                    if (afParams[0] == 1)
                    {
                        sChoice = "Query_Answer_YourSidekick";
                    }
                    else if (afParams[0] == 2)
                    {
                        sChoice = "Query_Answer_Useful";
                    }
                    else if (afParams[0] == 3)
                    {
                        sChoice = "Query_Answer_NoChoice";
                    }
                    this.iSelectedChoice = (int)afParams[0];

                    // The answer is shown as a chat bubble at Player01's position.
                    Watchers.ArbitraryChatBubble xBubble = new Watchers.ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Player01].xTransform.v2Pos,
                    sChoice, true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "NoticesAndTips");
                    Program.game._EntityMaster_AddWatcher(xBubble, true);

                    // On the server, instruction 0 and the answer are passed to
                    // SendNetworkInstruction.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        this.SendNetworkInstruction(true, 0, afParams[0]);
                    }
                }
            }
            else if (byInstructionID == 1)
            {
                if (iMorganChoice == -1)
                {
                    // The query arrives first: -2 makes the next instruction 0 show its answer
                    // straight away.
                    this.iMorganChoice = -2;
                    // Only clients show the thinking dots, 30 px above and 4 px right of the main
                    // character.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                    xMainCharDots = Program.game._EffectMaster_AddEffect(new SortedAnimated(Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform.v2Pos,
                       SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Dots, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xMainCharDots.xRenderComponent.v2OffsetRenderPos = new Vector2(4, -30);
                    xMainCharDots.xRenderComponent.fVirtualHeight = 30;
                    }
                }
                else
                {
                    // An answer is already waiting, so Update replays it nine frames later through
                    // iCheckChoice.
                    this.iCheckChoice = 1;
                }
            }
            else if (byInstructionID == 2)
            {
                // The letter for iSelectedChoice + 1 is appended to "OutsideHQ21" to name the
                // dialogue.
                String sAnswer = Utility.NumberToLetter(this.iSelectedChoice + 1);

                Program.game._Dialogue_EnterWorldDialogue("OutsideHQ21" + sAnswer,false,"");
            }
            else if (byInstructionID == 3)
            {
                iCloudSpawnState = 1;
            }
            #region LUL SPAWNA CLOUDS
            else if (byInstructionID == 4)
            {
                // Eight clouds at once. The seeded rand fixes their textures and positions, while
                // the near/far split still uses CAS.RandomInVisual and changes from run to run.
                Random rand = new Random(0);
                for (int i = 0; i < 8; i++)
                {
                    float fTravelSpeedX = 0.3f;
                    float fTravelSpeedY = 0.5f;

                    Texture2D txSelectCloud;
                    if (CAS.RandomInVisual.Next(this.lxCloudTextures.Count + this.lxCloudTexturesFar.Count) < this.lxCloudTextures.Count)
                    {
                        txSelectCloud = this.lxCloudTextures[rand.Next(this.lxCloudTextures.Count)];
                    }
                    else
                    {
                        txSelectCloud = this.lxCloudTexturesFar[rand.Next(this.lxCloudTexturesFar.Count)];
                        fTravelSpeedX = 0.12f;
                        fTravelSpeedY = 0.35f;
                    }

                    // X runs from half the texture width left of the screen to 639 px past that
                    // point, and Y from -309 to 0, so the clouds start at or above the top edge.
                    Vector2 v2Pos = new Vector2(-txSelectCloud.Width/2 + rand.Next(640), -rand.Next(310));
                   
                    Animation cloud = new Animation(0, 0, txSelectCloud, new Vector2(0, txSelectCloud.Height));
                    _Effect_MovingAnimated xCLOUD = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Pos, cloud,
                    new Vector2(-fTravelSpeedX, fTravelSpeedY), 10000, 0, new Vector2(1, 1), RenderMaster.SubRenderLayer.BelowSorted));
                    xCLOUD.bDestroyAtEnd = false;
                    xCLOUD.xRenderComponent.xCamera = new Camera();
                    this.lxMov.Add(xCLOUD);
                }
            }
            #endregion
            else if (byInstructionID == 5)
            {
                // Moves the main camera toward (412, -2000), passing 0.4.
                CAS.Camera.OverrideViewPort(new Vector2(412, -2000), 0.4f);
            }
            else if (byInstructionID == 6)
            {
                // Starts the ascent: state 10 from frame 0.
                iState = 10;
                iCounter = 0;
            }
            else if (byInstructionID == 7)
            {
                int iTime = 110;
                // The bubble position is Elmevo's position relative to the scene camera's
                // top-left, shifted up and left, which turns it into a screen position.
                Vector2 v2OffSet = this.xElmevo.xTransform.v2Pos - this.xElmevoSceneCamera.v2TopLeft + new Vector2(-56, -12);
                Watchers.ArbitraryChatBubble xBubble = new Watchers.ArbitraryChatBubble(v2OffSet, "Asdasd",
                    false, 120, iTime, true, false,ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
                Program.game._EntityMaster_AddWatcher(xBubble, true);
                // The bubble's own component is unregistered and drawn through
                // GoddessAdvancedRiftRC in the AboveSorted layer. It is also registered as a haze
                // area for the distortion effect.
                xBubble.xChatRC.Unregister();
                GoddessAdvancedRiftRC xBiggie = new GoddessAdvancedRiftRC(v2OffSet, xBubble.xChatRC,
                     CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/Sky4"));
                Program.game.xRenderMaster.RegisterAboveSorted(xBiggie); //Above the chat bubble!
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xBiggie, 10, iTime - 10, null, 1, 0), true);

                // A new DistortionControl replaces the render master's current one. It uses 0.05
                // as its distortion grade.
                Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest5");
                Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(xBubble.xChatRC);
                Program.game.xRenderMaster.xDistortions.bEffectOn = true;
                Program.game.xRenderMaster.xDistortions.fDistortGrade = 0.05f;
                Program.game.xRenderMaster.xCoolZoomControls.Enter(this.xElmevo.xTransform.v2Pos - this.xElmevoSceneCamera.v2TopLeft + new Vector2(-40, -8), 50);

                CAS.SoundSystem.PlayInterfaceCue("ElmevoLaugh_Test");
                CAS.Camera.SetShake(30);
            }
            else if (byInstructionID == 8) //Emote dots on Bishop
            {
                SortedAnimated xExc = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xBishop.xTransform.v2Pos + new Vector2(10, -27),
                       SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Dots, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
                xExc.xRenderComponent.xCamera = this.xElmevoSceneCamera;
            }
            else if (byInstructionID == 9)
            {
                // Starts the card's release in state 12.
                this.iState = 12;
                this.iCounter = 0;
            }
            else if (byInstructionID == 10)
            {
                // Starts Dalbedex's fall in state 21 from the wait in state 20.
                this.iState = 21;
                this.iCounter = 0;
            }
            else if (byInstructionID == 11)
            {
                // Fades the overlay out over 180 frames.
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.rcRec,180,1,0), true);
            }
            else if (byInstructionID == 12)
            {
                IEffect smoky = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xBishop.xTransform.v2Pos, 
                    SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_AppearSmokeA, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
                smoky.xRenderComponent.xCamera = xElmevoSceneCamera;

                // Makes the Bishop visible, since OnAdd set its alpha to 0.
                this.xBishop.xRenderComponent.fAlpha = 1f;
            }
            else if (byInstructionID == 13)
            {
                this.iConfettiCounter = 0;
                this.iConfettiState = 2;
                // ToList makes a separate list, so removing from lxConfettiToTurn leaves
                // lxConfettiLol as it is.
                this.lxConfettiToTurn = this.lxConfettiLol.ToList();
            }
            else if (byInstructionID == 14)
            {
                // Same as instruction 13, plus a song change.
                CAS.SoundSystem.PlaySong("TrueEnding04",true);
                OnInstruction(13);
            }
            else if (byInstructionID == 15) //Start the confetti
            {
                this.iConfettiState = 1;
                this.iConfettiCounter = 0;
            }
            else if (byInstructionID == 16)
            {
                // Starts the steadying and jump sequence in state 23 from the wait in state 22.
                this.iState = 23;
                this.iCounter = 0;
            }
            else if (byInstructionID == 17) //Turn off Elmevo direct animation switching
            {
                this.bBlockElmevoAnimationSwitch = true;
                this.iElmevoAutoAnimations = 0; //And turn off auto animations.
            }
            else if (byInstructionID == 18)
            {
                // The ID is cast before the check, so a blocked switch only discards it.
                ushort iAnim = (ushort)afParams[0];
                if (!this.bBlockElmevoAnimationSwitch)
                {
                    this.xElmevo.xRenderComponent.SwitchAnimation(iAnim);
                }
            }
            else if (byInstructionID == 19)
            {
                // Starts the cycle at 1, so 4001 first plays 59 frames later.
                this.iElmevoAutoAnimations = 1;
            }
            else if (byInstructionID == 20)
            {
                // The noexit debug flag returns before anything is saved or blocked.
                if (CAS.IsDebugFlagSet("noexit")) { return; }

                // Input is blocked and an autosave runs before state 30 counts down to the quit.
                Program.game.xStolenInput = new Watchers.BlockInputUntilZoneWatcher();
                Program.game._Saving_DoTheAutoSaveBoom();

                this.iCounter = 0;
                this.iState = 30;

                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    // Starting the server at -30 makes it wait 30 frames longer before quitting.
                    this.iCounter = -30;
                }
            }
            else if (byInstructionID == 21)
            {
                // TrueEnding06 plays once, and MainTheme_MusicBox is queued to follow it.
                CAS.SoundSystem.DisableAutoLoopForNext();
                CAS.SoundSystem.PlayThisSongAfterNext("MainTheme_MusicBox");
                CAS.SoundSystem.PlaySong("TrueEnding06",true);
            }
        }
    }
}

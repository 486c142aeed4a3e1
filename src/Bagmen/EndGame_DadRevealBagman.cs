/*
 * Runs a scripted scene as a state machine that advances frame by frame. OnInstruction receives
 * numbered commands with optional float parameters, and Update runs every frame, pacing effects by
 * iCounter and branching on iState. OnAdd builds the props up front: world objects go into two
 * level partitions offset by 10000 and 30000 on X, and screen overlays start at zero alpha on
 * their own Camera. PapaHook must be given the NPC before any instruction that uses xPapa, because
 * it wires the animation callbacks that spawn the sword and start the float watcher. Instructions
 * and callbacks create the artifact effects and their DadArtifactWatcher instances one at a time,
 * and later states and instruction 26 read them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
    /// <summary>
    /// Instructions arrive one at a time and later ones read what earlier ones created, so every
    /// prop, overlay and watcher the scene touches is kept in a field. Many of these fields stay
    /// null until the instruction or animation callback that assigns them has run.
    /// </summary>
    public class EndGame_DadRevealBagman : Bagman
    {
        /// <summary>
        /// Update increments this before anything else, so the first frame after a reset to 0 sees
        /// 1. State transitions, BagSpewAmalet and instructions 1, 14, 15, 16, 17, 21 and 22 set it
        /// back to 0. The wobble, flash, ghost and smoke timings all take it modulo small numbers.
        /// </summary>
        int iCounter = 0;   //Frame counter for the current state

        /// <summary>
        /// States with per-frame behavior are 1 to 3 (shake and artifact wobble), 5, 6, 7, 8, 9,
        /// 10, 11 and 20. States 0, 4 and 12 run no branch, though any nonzero value can enable the
        /// particle trickle near MrBag. Instruction 2 sets it directly from its first parameter, so
        /// any value can be reached.
        /// </summary>
        int iState = 0;     //Used for controlling update

        /// <summary>
        /// A 640 by 360 black rectangle. Its alpha is written by the iDarknessFadeCounter ramp in
        /// Update and by the FadeInRenderComponent watcher that instruction 22 adds, and
        /// instruction 26 unregisters it.
        /// </summary>
        public RectangleRenderComponent rcBlackOverlay = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
        /// <summary>
        /// Assigned in PapaStartFlying. States 6 and 8 write its fAdd and state 6 unregisters its
        /// shadow, so neither state may run before animation 104 of the NPC has reached its end.
        /// </summary>
        public Watchers.RenderComponentAirFloatBasedOnFrame xDadFloatW;

        /// <summary>
        /// A fade timer whose sign gives the direction. 0 is idle, a positive value ramps the black
        /// overlay up and a negative value ramps it down, one step per Update, over
        /// iTotalFadeDistance frames. Instruction 18 starts it at 1 and instruction 19 at -1.
        /// </summary>
        public int iDarknessFadeCounter = 0;

        //Evil scene
        public int iEvilDadState = 0;
        public int iEvilDadCounter = 0;

        /// <summary>
        /// Crown, Amalet and Gaantlet are created in OnAdd. Braazlet appears only in BagSpewAmalet
        /// and Bleed only in SpawnSeparateSword, so those two can be null; instruction 26 checks
        /// them before flagging them for destruction.
        /// </summary>
        public SortedAnimated xCrown;
        public SortedAnimated xBraazlet;
        public SortedAnimated xAmalet;
        public SortedAnimated xGaantlet;
        public SortedAnimated xBleed;

        /// <summary>
        /// Assigned only by instruction 8, together, when the treasures are thrown off the table.
        /// Instruction 26 tests xTreasureHelmet for null to decide whether to place resting copies
        /// of all three instead.
        /// </summary>
        public SortedAnimated xTreasureHelmet;
        public SortedAnimated xTreasureSkull;
        public SortedAnimated xTreasureStaff;

        /// <summary>
        /// Instruction 8 creates xEarthFist, and instruction 26 checks it for null the same way as
        /// the treasures. xCracks is created at frame 60 of state 9 and flagged for destruction at
        /// frame 160.
        /// </summary>
        public SortedAnimated xEarthFist;
        public SortedAnimated xCracks;

        /// <summary>
        /// No code in this class assigns these two. Instruction 8, the end of state 9 and
        /// instruction 26 dereference them without null checks, so they must be set on this object
        /// before any of those run.
        /// </summary>
        public StaticEnvironment xRightTable;
        public Collider colRightTable;

        /// <summary>
        /// Ground shadows built in OnAdd on the artifact's own transform, so they follow it without
        /// extra updates. Instructions 3 to 5 pass each one into the matching DadArtifactWatcher.
        /// </summary>
        public StaticRenderComponent rcCrownShadow;
        public StaticRenderComponent rcAmaletShadow;
        public StaticRenderComponent rcGaantletShadow;

        /// <summary>
        /// Each is null until the instruction or callback that creates it has run. Update's wobble
        /// writes an artifact's offset only while its watcher is null. The reset at the end of
        /// state 8 writes all five without checks, so every one must exist by then.
        /// </summary>
        public Watchers.DadArtifactWatcher xCrownFlyW;
        public Watchers.DadArtifactWatcher xBraazletFlyW;
        public Watchers.DadArtifactWatcher xAmaletFlyW;
        public Watchers.DadArtifactWatcher xGaantletFlyW;
        public Watchers.DadArtifactWatcher xBleedFlyW;

        /// <summary>
        /// A map image on its own camera, hidden at alpha 0 until instruction 22 fades it in.
        /// Instruction 24 fades it out and instruction 26 unregisters it.
        /// </summary>
        public StaticRenderComponent rcFakeWorldMapLmao;

        /// <summary>
        /// The tower image and its overlay share the screen position (272, 87). State 11 makes
        /// rcTowerAppear opaque and slides its render offset upward; instructions 22 and 24 only
        /// fade the overlay.
        /// </summary>
        public StaticRenderComponent rcTowerAppear;
        public StaticRenderComponent rcTowerAppearOverlay;

        /// <summary>
        /// A trackable sound started by instruction 21. It is stopped behind a null check at frame
        /// 120 of state 9 and again in instruction 26.
        /// </summary>
        public SoundSystem.CueWrapper cueTowerSummonShake;
        /// <summary>
        /// Set by PapaHook. Instruction 1 declares a local of the same name, so the NPC it looks up
        /// there does not change this field.
        /// </summary>
        NPC xPapa;
        /// <summary>
        /// Only the intact window is kept; the broken and behind-window images loaded in OnAdd are
        /// never referenced again. Unregistering this one, in state 6 or instruction 26, is the
        /// only later change to the window images.
        /// </summary>
        public StaticEnvironment xWindowWhole;

        /// <summary>
        /// Builds the overlays, window images, tower images, cloud effect and the three starting
        /// artifacts with their shadows. Update and OnInstruction dereference these without null
        /// checks, so both depend on this having run first.
        /// </summary>
        public override void OnAdd()
        {
            //Create fake dads in debug mode
            if (CAS.DebugAssert(true))
                Program.GetTheGame()._SpecialConditions_CreateFakeDads(4);

            //Create blackout
            rcBlackOverlay.xCamera = new Camera();
            // Each overlay gets a new Camera of its own instead of the shared CAS.Camera, so its
            // position, here the rectangle at 0,0, is measured against that separate camera. Alpha
            // 0 keeps it hidden until one of the fades starts.
            rcBlackOverlay.fAlpha = 0.0f;
            Program.GetTheGame().xRenderMaster.RegisterAboveAllRenderComponent(rcBlackOverlay);

            //Create fake world map
            rcFakeWorldMapLmao = Program.GetTheGame()._LoadObject_LoadArbitraryBelowSorted("GUI/InGameMenu/WorldMap/map_flyingandghostship", new Vector2(155, 56), Vector2.Zero);
            rcFakeWorldMapLmao.xCamera = new Camera();
            // After loading, Unregister drops whatever registration the loader made, and the image
            // is then registered in the above-all layer so it is drawn from that one layer. The
            // tower and its overlay repeat the same three steps.
            rcFakeWorldMapLmao.Unregister();
            Program.GetTheGame().xRenderMaster.RegisterAboveAllRenderComponent(rcFakeWorldMapLmao);
            rcFakeWorldMapLmao.fAlpha = 0.0f;

            //Create map tower
            rcTowerAppear = Program.GetTheGame()._LoadObject_LoadArbitraryBelowSorted("Bkg/Zone012_EvergrindWest/Ruins/Tower Appear/maptower", new Vector2(272, 87), Vector2.Zero);
            rcTowerAppear.xCamera = new Camera();
            rcTowerAppear.Unregister();
            Program.GetTheGame().xRenderMaster.RegisterAboveAllRenderComponent(rcTowerAppear);
            rcTowerAppear.fAlpha = 0.0f;

            //Create map overlay
            rcTowerAppearOverlay = Program.GetTheGame()._LoadObject_LoadArbitraryBelowSorted("Bkg/Zone012_EvergrindWest/Ruins/Tower Appear/maptower_overlay", new Vector2(272, 87), Vector2.Zero);
            rcTowerAppearOverlay.xCamera = new Camera();
            rcTowerAppearOverlay.Unregister();
            Program.GetTheGame().xRenderMaster.RegisterAboveAllRenderComponent(rcTowerAppearOverlay);
            rcTowerAppearOverlay.fAlpha = 0.0f;

            //Create proper window
            xWindowWhole = Program.GetTheGame()._LoadObject_LoadArbitraryStatic("Bkg/Zone010_CollectorsHQ/Masterroom/window_intact", new Vector2(257, 88) + new Vector2(10000, 0), Vector2.Zero, 0);
            //Create broken window
            Program.GetTheGame()._LoadObject_LoadArbitraryStatic("Bkg/Zone010_CollectorsHQ/Masterroom/window_broken", new Vector2(269, 0) + new Vector2(10000, 0), Vector2.Zero, 60);
            //Create spying window
            Program.GetTheGame()._LoadObject_LoadArbitraryBelowSorted("Bkg/Zone010_CollectorsHQ/Masterroom/window_behind", new Vector2(289, 93) + new Vector2(10000, 0), Vector2.Zero);

            // Placed at the origin of the partition that starts at X 30000, the one instruction 20
            // enters. The cloud overlay below sits at (256, 232) inside that same partition.
            Program.GetTheGame()._LoadObject_LoadArbitraryBelowSorted("Bkg/Zone012_EvergrindWest/Ruins/Tower Appear/fakenews", new Vector2(30000, 0), Vector2.Zero);

            //Create overlay effect
            Dictionary<ushort, Animation> dixCloudAnimations = new Dictionary<ushort, Animation>();
            dixCloudAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone012_EvergrindWest/Ruins/Tower Appear/overlay"), Vector2.Zero, 4, 1, 148, 253, 0, 0, 21,
                Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // The cloud effect is kept in a local only, so nothing later changes or removes it; it
            // loops for as long as the effect system keeps it.
            SortedAnimated saLol = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(30000, 0) + new Vector2(256, 232), dixCloudAnimations[0]));
            saLol.xRenderComponent.fVirtualHeight = -30.0f;

            //Preload middle piece for growing action
            CAS.RegionContent.Load<Texture2D>("Bkg/Zone012_EvergrindWest/Ruins/Tower Appear/towermidpiece");

            //Preload top piece for growing action
            CAS.RegionContent.Load<Texture2D>("Bkg/Zone012_EvergrindWest/Ruins/Tower Appear/towertoppiece");

            //  Create Gaantlet
            Dictionary<ushort, Animation> dixGaantlet = new Dictionary<ushort, Animation>();
            // Animation chain for the gauntlet. 0 is idle and 1 is rotated. 2 plays to its end and
            // then starts 4. 4 jumps to frame 6 on start and restarts itself at the end, so it
            // loops from frame 6. 3 starts at frame 9 and 5 at frame 8. 6 starts at frame 15 and
            // returns to 1 at its end. Instructions 3, 10, 13, 14 and 15 and the end of state 8
            // choose among these.
            dixGaantlet[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Gaantlet/Idle"),
                new Vector2(7, 7), 4, 1, 15, 11, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            dixGaantlet[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Gaantlet/Rotated"),
                new Vector2(4, 8), 4, 1, 11, 15, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);

            dixGaantlet[2] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Gaantlet/StopLightning"),
                new Vector2(6, 17), 4, 8, 17, 27, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 4)));
            dixGaantlet[3] = new Animation(3, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Gaantlet/StopLightning"),
                new Vector2(6, 17), 4, 14, 17, 27, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 9)));
            dixGaantlet[4] = new Animation(4, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Gaantlet/StopLightning"),
                new Vector2(6, 17), 4, 7, 17, 27, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 6)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 4)));
            dixGaantlet[5] = new Animation(5, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Gaantlet/StopLightning"),
                new Vector2(6, 17), 4, 8, 17, 27, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 8)));
            dixGaantlet[6] = new Animation(6, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Gaantlet/StopLightning"),
                new Vector2(6, 17), 4, 17, 17, 27, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 15)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)));

            // Placed at (10301, 209) in the X-10000 partition. bDestroyAtEnd is turned off here,
            // as for every effect this class keeps a reference to, and the effect stays until
            // instruction 26 flags it for destruction.
            xGaantlet = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(10000f, 0f) + new Vector2(301f, 209f), 0, dixGaantlet));
            xGaantlet.bDestroyAtEnd = false;

            xGaantlet.xRenderComponent.fVirtualHeight = 20;

            //  Create Amalet
            Dictionary<ushort, Animation> dixAmalet = new Dictionary<ushort, Animation>();
            dixAmalet[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Amalet/Idle"),
                new Vector2(5f, 13f), 4, 1, 12, 18, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            xAmalet = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(10000f, 0f) + new Vector2(338f, 208f), 0, dixAmalet));
            xAmalet.bDestroyAtEnd = false;

            xAmalet.xRenderComponent.fVirtualHeight = 20;

            //  Create Crown
            Dictionary<ushort, Animation> dixCrown = new Dictionary<ushort, Animation>();
            dixCrown[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Crown/Idle"),
                new Vector2(9f, 18f), 4, 1, 18, 22, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            xCrown = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(10000f, 0f) + new Vector2(320, 205), 0, dixCrown));
            xCrown.bDestroyAtEnd = false;

            xCrown.xRenderComponent.fVirtualHeight = 20;

            //Shadow stuff
            rcAmaletShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"), xAmalet.xTransform);
            // Each shadow was built on its artifact's transform. It gets scale 0.7, a 2-pixel Y
            // render offset and virtual height 10, below the artifact's 20. The crown and gauntlet
            // shadows repeat the same three settings.
            rcAmaletShadow.fScale = 0.7f;
            rcAmaletShadow.fVirtualHeight = 10f;
            rcAmaletShadow.v2OffsetRenderPos.Y = 2;

            rcGaantletShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"), xGaantlet.xTransform);
            rcGaantletShadow.fScale = 0.7f;
            rcGaantletShadow.fVirtualHeight = 10f;
            rcGaantletShadow.v2OffsetRenderPos.Y = 2;

            rcCrownShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"), xCrown.xTransform);
            rcCrownShadow.fScale = 0.7f;
            rcCrownShadow.fVirtualHeight = 10f;
            rcCrownShadow.v2OffsetRenderPos.Y = 2;

            // Registered in the sorted layer. Instruction 5 later unregisters the crown shadow
            // after handing it to the crown watcher, and instruction 26 unregisters all three.
            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(rcAmaletShadow);
            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(rcGaantletShadow);
            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(rcCrownShadow);
        }

        /// <summary>
        /// Per frame, this advances iCounter, runs the darkness ramp and spawns the small ground
        /// particles near MrBag, then runs the branch for the current iState. States 6, 7, 8, 9 and
        /// 11 advance themselves; every other state holds until an instruction changes iState.
        /// </summary>
        public override void Update()
        {
            //Basic count
            iCounter++;

            // Length in frames of one darkness fade. The ramp divides by this value, so each frame
            // changes alpha by 1/60.
            int iTotalFadeDistance = 60;

            //Dim fade based on counter
            if (iDarknessFadeCounter > 0)
            {
                // Fade to black. Instruction 18 starts the counter at 1; the first Update makes it
                // 2, so alpha is 2/60 ≈ 0.033. At 60, alpha is exactly 1 and the counter returns
                // to 0, leaving the overlay black.
                iDarknessFadeCounter++;
                rcBlackOverlay.fAlpha = iDarknessFadeCounter / (float)(iTotalFadeDistance);
                if (iDarknessFadeCounter == iTotalFadeDistance)
                    iDarknessFadeCounter = 0;
            }
            else if (iDarknessFadeCounter < 0)
            {
                // Fade from black. Instruction 19 starts the counter at -1; the first Update makes
                // it -2, so alpha is 1 - 2/60 ≈ 0.967. At -60, alpha reaches 0 and the counter
                // returns to 0.
                iDarknessFadeCounter--;
                rcBlackOverlay.fAlpha = 1.0f - (-iDarknessFadeCounter) / (float)(iTotalFadeDistance);
                if (iDarknessFadeCounter == -iTotalFadeDistance)
                    iDarknessFadeCounter = 0;
            }

            // Every 20 frames, adds rift particles up to 7 units from MrBag in a random direction.
            // This runs only once the crown watcher exists (instruction 5), before BagSpewAmalet
            // has created xBraazlet, and while iState is nonzero. Instruction 5 itself sets iState
            // to 0, so a later instruction that sets a nonzero state is what turns the trickle on.
            if (xCrownFlyW != null && xBraazlet == null && iState != 0)
                if (iCounter % 20 == 0)
                {
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(CAS.GetNamedEntity(NPCCodex.NPCTypes.MrBag).xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 7.0f, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_RiftGroundParticleSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }

            // States 1 to 3 build up the shaking. Each frame sets camera shake 15, and the
            // artifacts start trembling one at a time: the gauntlet from state 1, the amalet from
            // 2 and the crown from 3, each until its fly watcher is created.
            if (iState < 4)
            {
                if (iState >= 1 && iState <= 3)
                    CAS.Camera.SetShake(15);

                // (iCounter / 4) % 2 alternates between 0 and 1 every four frames, so the X offset
                // is -1 or +1. Counters 0 to 3 give -1 and counters 4 to 7 give +1. All three
                // artifacts share the same phase.
                if (iState >= 1 && xGaantletFlyW == null)
                    xGaantlet.xRenderComponent.v2OffsetRenderPos.X = -1 + ((iCounter / 4) % 2) * 2;

                if (iState >= 2 && xAmaletFlyW == null)
                    xAmalet.xRenderComponent.v2OffsetRenderPos.X = -1 + ((iCounter / 4) % 2) * 2;

                if (iState >= 3 && xCrownFlyW == null)
                    xCrown.xRenderComponent.v2OffsetRenderPos.X = -1 + ((iCounter / 4) % 2) * 2;
            }
            else
            {
                if (iState == 5)//Flash gauntlet
                {
                    // The gauntlet flashes two frames black, two frames white: counter % 4 of 0 or
                    // 1 gives black, 2 or 3 gives white. Instruction 15 sets the color back to
                    // white on leaving this state, since the flash can stop on a black frame.
                    if (iCounter % 4 < 2)
                        xGaantlet.xRenderComponent.cColor = Color.Black;
                    else
                        xGaantlet.xRenderComponent.cColor = Color.White;
                }
                else if (iState == 6)//Dad awake
                {
                    // Every fourth frame adds a VFX_GenericGhostImage built from the NPC's current
                    // position and render component, leaving a trail while he rises.
                    if (iCounter % 4 == 0)
                    {
                        Program.GetTheGame()._EffectMaster_AddEffect(new VFX_GenericGhostImage(xPapa.xTransform.v2Pos, xPapa.xRenderComponent));
                    }

                    // The rise has two phases. While the NPC's render offset Y is above -42, the
                    // float watcher's fAdd drops by 5 per frame. Once the offset has reached -42,
                    // the transform itself moves up 5 per frame instead.
                    if (xPapa.xRenderComponent.v2OffsetRenderPos.Y > -42)
                    {
                        xDadFloatW.fAdd -= 5;
                    }
                    else
                    {
                        xPapa.xTransform.v2Pos.Y -= 5;
                    }

                    // This extra upward step of 1 applies in both phases, so the transform moves 1
                    // per frame during the first phase and 6 per frame after it.
                    xPapa.xTransform.v2Pos.Y -= 1;

                    //Wait for him to cross the window
                    if (xPapa.xTransform.v2Pos.Y + xPapa.xRenderComponent.v2OffsetRenderPos.Y <= 155)
                    {
                        // The branch above compares the drawn height, transform Y plus render
                        // offset Y, against 155. Once it reaches that line, with smaller Y being
                        // higher, the window breaks and state 7 begins with a fresh counter.
                        CAS.Camera.SetShake(20);
                        xWindowWhole.xRenderComponent.Unregister();

                        iState = 7;
                        iCounter = 0;

                        // The NPC's float shadow is removed while he is above the window; nothing
                        // in this class registers it again.
                        xDadFloatW.rcShadow.Unregister();

                        // All six figures move to virtual height -200 while above the window, and
                        // state 8 sets them back to 0. xBleed and xBraazlet are dereferenced here,
                        // so SpawnSeparateSword and BagSpewAmalet must both have run.
                        xPapa.xRenderComponent.fVirtualHeight = -200;
                        xGaantlet.xRenderComponent.fVirtualHeight = -200;
                        xAmalet.xRenderComponent.fVirtualHeight = -200;
                        xBleed.xRenderComponent.fVirtualHeight = -200;
                        xBraazlet.xRenderComponent.fVirtualHeight = -200;
                        xCrown.xRenderComponent.fVirtualHeight = -200;

                        CAS.SoundSystem.PlayInterfaceCue("CrystalBigDestroyed");
                        CAS.SoundSystem.PlayInterfaceCue("CrystalDestroyed");

                        //Window shards
                        List<Vector2> lxLookatMe = new List<Vector2>()
                        {
                            new Vector2(297f, 120f),
                            new Vector2(293f, 127f),
                            new Vector2(295f, 134f),
                            new Vector2(300f, 139f),
                            new Vector2(306f, 142f),
                            new Vector2(315f, 143f),
                            new Vector2(330f, 146f),
                            new Vector2(342f, 138f),
                            new Vector2(349f, 126f),
                            new Vector2(344f, 116f),
                            new Vector2(334f, 112f),
                            new Vector2(333f, 98f),
                            new Vector2(325f, 96f),
                            new Vector2(310f, 108f),
                            new Vector2(295f, 110f)
                        };

                        // The fifteen fixed shard points above plus fifteen random points inside
                        // this 35 by 20 rectangle at (305, 116) give 30 shards. All are in scene
                        // coordinates and get the 10000 X offset below.
                        Rectangle recLolHaha = new Rectangle(305, 116, 35, 20);
                        for (int i = 0; i < 15; i++)
                        {
                            lxLookatMe.Add(Utility.RandomizePositionInsideRectangle(recLolHaha, CAS.RandomInVisual));
                        }

                        foreach (Vector2 v in lxLookatMe)
                        {
                            Vector2 v2 = v + new Vector2(10000f, 0f);
                            // The spawn position uses y 186 plus 0 to 5 from Next(6), and the
                            // third argument is 186 - y - 30 taken from the listed point. For
                            // (297, 120) that is 186 - 120 - 30 = 36. Shards are kept with
                            // bDestroyAtEnd off.
                            FallingThing ftLol = Program.GetTheGame()._EffectMaster_AddEffect(new FallingThing(SortedAnimated.SortedAnimatedEffects._HitEffect_CrystalParticle, new Vector2(v2.X, 186 + CAS.RandomInVisual.Next(6)), 186f - v2.Y - 30f, 2.0f, 0, 1.0f, ushort.MaxValue, true));
                            ftLol.bDestroyAtEnd = false;
                            // The starting fall speed is negative, between -1.9 and -2.9 since
                            // NextDouble is in [0, 1), with fFallAccelerationFlat of 0.15.
                            ftLol.fFallSpeed = -1.9f - (float)(CAS.RandomInVisual.NextDouble() * 1.0f);
                            ftLol.fFallAccelerationFlat = 0.15f;

                            // Sideways drift on X only, in [-1, 1), chosen once per shard.
                            ftLol.v2SurfaceMovement = new Vector2((float)CAS.RandomInVisual.NextDouble()*2f-1f, 0);
                        }
                    }
                }
                else if (iState == 7)//Dialogue before explosion
                {
                    // State 7 keeps the NPC rising 5 per frame for 30 frames, then moves to state
                    // 8 with a fresh counter.
                    xPapa.xTransform.v2Pos.Y -= 5;

                    if (iCounter == 30)
                    {
                        iState = 8;
                        iCounter = 0;
                    }
                }
                else if (iState == 8)//Dialogue before explosion
                {
                    // The same rise continues for 60 more frames. Then every figure is reset into
                    // the X-30000 partition and the state returns to 0.
                    xPapa.xTransform.v2Pos.Y -= 5;

                    if (iCounter == 60)
                    {
                        iState = 0;

                        CutsceneControl cmaster = Program.GetTheGame().xCutsceneMaster;
                        // The cutscene master's bBreak is cleared here, as it is at the other
                        // self-advancing ends (frame 160 of state 9 and the end of state 11).
                        cmaster.bBreak = false;

                        //Reset positions
                        Vector2 v2NaturalDisplacement = new Vector2(0, 40);

                        // Worked position: the NPC goes to (30000 + 336, 289 + 40) = (30336, 329),
                        // and all five artifacts share (30327, 295). The fly watcher offsets set
                        // below spread the artifacts apart again.
                        xPapa.xTransform.SetBoth(new Vector2(30000, 0) + new Vector2(336, 289) + v2NaturalDisplacement);
                        xGaantlet.xTransform.SetBoth(new Vector2(30000, 0) + new Vector2(327, 255) + v2NaturalDisplacement);
                        xBraazlet.xTransform.SetBoth(new Vector2(30000, 0) + new Vector2(327, 255) + v2NaturalDisplacement);
                        xBleed.xTransform.SetBoth(new Vector2(30000, 0) + new Vector2(327, 255) + v2NaturalDisplacement);
                        xAmalet.xTransform.SetBoth(new Vector2(30000, 0) + new Vector2(327, 255) + v2NaturalDisplacement);
                        xCrown.xTransform.SetBoth(new Vector2(30000, 0) + new Vector2(327, 255) + v2NaturalDisplacement);

                        xPapa.xRenderComponent.fVirtualHeight = 0;
                        xGaantlet.xRenderComponent.fVirtualHeight = 0;
                        xAmalet.xRenderComponent.fVirtualHeight = 0;
                        xBleed.xRenderComponent.fVirtualHeight = 0;
                        xBraazlet.xRenderComponent.fVirtualHeight = 0;
                        xCrown.xRenderComponent.fVirtualHeight = 0;

                        //Play idle animations
                        xPapa.xRenderComponent.SwitchAnimation(110);
                        // Together with animation 110 on the NPC, this clears the float offset
                        // added during state 6 and puts the gauntlet back on its rotated animation
                        // 1.
                        xDadFloatW.fAdd = 0;
                        xGaantlet.xRenderComponent.AsAnimated().SwitchAnimation(1);

                        // A symmetric row: X offsets -30, -15, 0, 15, 30 from left to right with
                        // base Y targets 40, 45, 50, 45, 40, so the crown in the middle gets the
                        // largest target.
                        xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(-30f, 0);
                        xAmaletFlyW.v2CurrentOffsetFromDad = new Vector2(-15f, 0);
                        xCrownFlyW.v2CurrentOffsetFromDad = new Vector2(0f, 0);
                        xBraazletFlyW.v2CurrentOffsetFromDad = new Vector2(15f, 0);
                        xBleedFlyW.v2CurrentOffsetFromDad = new Vector2(30f, 0);

                        xGaantletFlyW.fBaseYTarget = 40;
                        xAmaletFlyW.fBaseYTarget = 45;
                        xCrownFlyW.fBaseYTarget = 50;
                        xBraazletFlyW.fBaseYTarget = 45;
                        xBleedFlyW.fBaseYTarget = 40;
                    }
                }
                else if (iState == 9)//Dig
                {
                    // State 9 holds camera shake 16 every frame while its timeline runs: smoke
                    // every 4 frames, cracks at 60, sound at 120 and the break at 160.
                    CAS.Camera.SetShake(16);

                    if (iCounter % 4 == 0)
                    {
                        // Every fourth frame, one of these seven points is picked at random,
                        // jittered by up to 3 units and offset into the X-30000 partition for a
                        // ground-smoke effect.
                        List<Vector2> lxInLight = new List<Vector2>()
                        {
                            new Vector2(305, 229),
                            new Vector2(312, 232),
                            new Vector2(321, 235),
                            new Vector2(332, 235),
                            new Vector2(342, 234),
                            new Vector2(349, 228),
                            new Vector2(357, 224)
                        };

                        Vector2 v2Off = lxInLight[CAS.RandomInVisual.Next(lxInLight.Count)];
                        Vector2 v2Pos = new Vector2(30000f, 0f) + v2Off + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3.0f * (float)CAS.RandomInVisual.NextDouble();

                        Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    }

                    //Add cracks effect
                    if (iCounter == 60)
                    {
                        Dictionary<ushort, Animation> dixCrack = new Dictionary<ushort, Animation>();
                        // The crack animation has one instruction: at frame 3 it issues
                        // FreezeFrame with 40. The effect is kept with bDestroyAtEnd off and
                        // flagged for destruction at frame 160.
                        dixCrack[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone012_EvergrindWest/Ruins/Tower Appear/Cracks"), new Vector2(0, 0), 4, 6, 72, 30, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.Queue, true, true,
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 3), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 40)));
                        xCracks = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(30000, 0) + new Vector2(295, 216), 0, dixCrack));
                        xCracks.bDestroyAtEnd = false;
                        xCracks.xRenderComponent.fVirtualHeight = 0;
                    }

                    //Dust buildup
                    if (iCounter == 120)
                    {
                        CAS.SoundSystem.PlayInterfaceCue("BoulderRolling");

                        // The null check covers a state 9 entered through instruction 2 instead of
                        // 21, which leaves this cue unset. Instruction 26 stops it again behind
                        // the same check.
                        if (cueTowerSummonShake != null)
                        {
                            cueTowerSummonShake.Stop();
                        }
                    }

                    // At frame 160 the scene switches to state 10, removes the cracks, adds the
                    // overlay over the hole, destroys the right table and its collider, and throws
                    // debris.
                    if (iCounter == 160)
                    {
                        iState = 10;
                        iCounter = 0;

                        Program.GetTheGame().xCutsceneMaster.bBreak = false;

                        CAS.SoundSystem.PlayInterfaceCue("GiantBoulderBreak");
                        xCracks.bToBeDestroyed = true;

                        //Create black hole with tower over it
                        Program.GetTheGame()._LoadObject_LoadArbitraryBelowSorted("Bkg/Zone012_EvergrindWest/Ruins/Tower Appear/CutsceneOverlay", new Vector2(30000, 0) + new Vector2(236, 122), Vector2.Zero);

                        //Smash that table
                        xRightTable.bToBeDestroyed = true;
                        // The table is flagged for destruction, drawn no more, and its collider is
                        // switched off, so it stops blocking movement in the same frame.
                        xRightTable.xRenderComponent.Unregister();
                        colRightTable.bIsActive = false;

                        // Eight spots along the table; each piece flies outward from (30332, 227).
                        // For (30253, 245) the offset from that point is (-79, 18), about (-0.97,
                        // 0.22) once normalized. The flight length along that direction is 20 plus
                        // 0 to 29.
                        List<Vector2> lxBrokenSpots = new List<Vector2>()
                        {
                            new Vector2(253, 245),
                            new Vector2(262f, 249f),
                            new Vector2(276f, 252f),
                            new Vector2(265f, 244f),
                            new Vector2(328f, 255f),
                            new Vector2(351f, 255f),
                            new Vector2(371f, 252f),
                            new Vector2(391f, 249f)
                        };

                        for (int i = 0; i < lxBrokenSpots.Count; i++)
                        {
                            Vector2 v2 = lxBrokenSpots[i] + new Vector2(30000, 0);

                            Animation an = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/DebrisSmall"), new Vector2(6, 5), 4, 1, 12, 10, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                            Vector2 v2JumpToLoc = v2;
                            SortedAnimated sa = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2JumpToLoc, an));
                            sa.bDestroyAtEnd = false;

                            SoG.Game1 theGame = Program.GetTheGame();
                            float iTravelTime = 0.5f;
                            // Each piece arcs from its current position to that target. The other
                            // two random arguments fall in 30 to 44 and 40 to 59, and
                            // fSecondLoopFraction is set to 0.5 on the returned watcher.
                            Watchers.WhateverFlyingInArcWatcher wwarc = (Watchers.WhateverFlyingInArcWatcher)theGame._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(sa, sa.xTransform.v2Pos, v2JumpToLoc + SoG.Utility.Normalize(v2JumpToLoc - new Vector2(30332, 227)) * (20 + CAS.RandomInVisual.Next(30)), 30 + CAS.RandomInVisual.Next(15), 40 + CAS.RandomInVisual.Next(20), ushort.MaxValue, iTravelTime, 0.0f), true);
                            wwarc.fSecondLoopFraction = 0.5f;

                            float rot = MathHelper.PiOver2;
                            // Rotation is chosen by i % 3: 0 gives +π/2, 1 gives -π/2 and 2 gives
                            // π. For i = 4, 4 % 3 = 1, so -π/2. The number of steps is 4 or 5 (4 +
                            // Next(2)).
                            if (i % 3 == 1)
                                rot = -MathHelper.PiOver2;
                            else if (i % 3 == 2)
                                rot = MathHelper.Pi;
                            Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.RotateInSteps(sa.xRenderComponent, rot, 4 + CAS.RandomInVisual.Next(2), 75, true), true);
                        }

                        //Create table debris
                        Animation an2 = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone012_EvergrindWest/Ruins/Tower Appear/Pieces/01"), new Vector2(5, 8), 4, 1, 12, 15, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        // Larger pieces each have a fixed start and landing point. Their rotation
                        // length is the watcher's own iTravelTime times 1.9, truncated, so it
                        // follows the flight time the watcher reports rather than the 0.5 passed
                        // in.
                        SortedAnimated sa2 = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(343, 258) + new Vector2(30000, 0), an2));
                        sa2.bDestroyAtEnd = false;
                        Watchers.WhateverFlyingInArcWatcher wwarcPiece = (Watchers.WhateverFlyingInArcWatcher)Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(sa2, sa2.xTransform.v2Pos, new Vector2(419, 348) + new Vector2(30000, 0), 45f, 46, ushort.MaxValue, 0.5f, 0.0f), true);
                        wwarcPiece.fSecondLoopFraction = 0.5f;
                        Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.RotateInSteps(sa2.xRenderComponent, -MathHelper.PiOver2, 6, (int)(wwarcPiece.iTravelTime * 1.9f), true), true);

                        an2 = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone012_EvergrindWest/Ruins/Tower Appear/Pieces/02"), new Vector2(8, 8), 4, 1, 16, 16, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        sa2 = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(337, 252) + new Vector2(30000, 0), an2));
                        sa2.bDestroyAtEnd = false;
                        wwarcPiece = (Watchers.WhateverFlyingInArcWatcher)Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(sa2, sa2.xTransform.v2Pos, new Vector2(351, 340) + new Vector2(30000, 0), 55f, 46, ushort.MaxValue, 0.5f, 0.0f), true);
                        wwarcPiece.fSecondLoopFraction = 0.5f;
                        Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.RotateInSteps(sa2.xRenderComponent, -MathHelper.PiOver2, 4, (int)(wwarcPiece.iTravelTime * 1.9f), true), true);

                        an2 = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone012_EvergrindWest/Ruins/Tower Appear/Pieces/03"), new Vector2(5, 3), 4, 1, 11, 7, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        sa2 = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(274, 243) + new Vector2(30000, 0), an2));
                        sa2.bDestroyAtEnd = false;
                        wwarcPiece = (Watchers.WhateverFlyingInArcWatcher)Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(sa2, sa2.xTransform.v2Pos, new Vector2(166, 264) + new Vector2(30000, 0), 60f, 46, ushort.MaxValue, 0.5f, 0.0f), true);
                        wwarcPiece.fSecondLoopFraction = 0.5f;
                        Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.RotateInSteps(sa2.xRenderComponent, -MathHelper.PiOver2, 6, (int)(wwarcPiece.iTravelTime * 1.9f), true), true);

                        an2 = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone012_EvergrindWest/Ruins/Tower Appear/Pieces/04"), new Vector2(6, 12), 4, 1, 14, 23, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        sa2 = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(291, 249) + new Vector2(30000, 0), an2));
                        sa2.bDestroyAtEnd = false;
                        wwarcPiece = (Watchers.WhateverFlyingInArcWatcher)Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(sa2, sa2.xTransform.v2Pos, new Vector2(241, 332) + new Vector2(30000, 0), 40f, 46, ushort.MaxValue, 0.5f, 0.0f), true);
                        wwarcPiece.fSecondLoopFraction = 0.5f;
                        Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.RotateInSteps(sa2.xRenderComponent, -MathHelper.PiOver2, 6, (int)(wwarcPiece.iTravelTime * 1.9f), true), true);

                        //Bigger
                        an2 = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone012_EvergrindWest/Ruins/Tower Appear/Pieces/08"), new Vector2(13, 11), 4, 1, 26, 22, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        // The last four, bigger pieces do not set fSecondLoopFraction and use
                        // iTravelTime times 1 for their rotation length.
                        sa2 = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(291, 258) + new Vector2(30000, 0), an2));
                        sa2.bDestroyAtEnd = false;
                        wwarcPiece = (Watchers.WhateverFlyingInArcWatcher)Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(sa2, sa2.xTransform.v2Pos, new Vector2(172, 295) + new Vector2(30000, 0), 55f, 46, ushort.MaxValue, 0.5f, 0.0f), true);
                        Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.RotateInSteps(sa2.xRenderComponent, -MathHelper.PiOver2, 8, (int)(wwarcPiece.iTravelTime * 1f), true), true);

                        //Bigger
                        an2 = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone012_EvergrindWest/Ruins/Tower Appear/Pieces/09"), new Vector2(11, 16), 4, 1, 22, 26, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        sa2 = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(265, 250) + new Vector2(30000, 0), an2));
                        sa2.bDestroyAtEnd = false;
                        wwarcPiece = (Watchers.WhateverFlyingInArcWatcher)Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(sa2, sa2.xTransform.v2Pos, new Vector2(205, 318) + new Vector2(30000, 0), 55f, 46, ushort.MaxValue, 0.5f, 0.0f), true);
                        Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.RotateInSteps(sa2.xRenderComponent, MathHelper.PiOver2, 4, (int)(wwarcPiece.iTravelTime * 1f), true), true);

                        an2 = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone012_EvergrindWest/Ruins/Tower Appear/Pieces/10"), new Vector2(9, 12), 4, 1, 18, 20, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        sa2 = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(362, 254) + new Vector2(30000, 0), an2));
                        sa2.bDestroyAtEnd = false;
                        wwarcPiece = (Watchers.WhateverFlyingInArcWatcher)Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(sa2, sa2.xTransform.v2Pos, new Vector2(430, 370) + new Vector2(30000, 0), 55f, 46, ushort.MaxValue, 0.5f, 0.0f), true);
                        Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.RotateInSteps(sa2.xRenderComponent, MathHelper.PiOver2, 4, (int)(wwarcPiece.iTravelTime * 1f), true), true);

                        an2 = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone012_EvergrindWest/Ruins/Tower Appear/Pieces/11"), new Vector2(8, 18), 4, 1, 16, 22, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        sa2 = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(386, 251) + new Vector2(30000, 0), an2));
                        sa2.bDestroyAtEnd = false;
                        wwarcPiece = (Watchers.WhateverFlyingInArcWatcher)Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(sa2, sa2.xTransform.v2Pos, new Vector2(511, 276) + new Vector2(30000, 0), 45f, 46, ushort.MaxValue, 0.5f, 0.0f), true);
                        Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.RotateInSteps(sa2.xRenderComponent, MathHelper.PiOver2, 5, (int)(wwarcPiece.iTravelTime * 1f), true), true);
                    }
                }
                else if (iState == 10)//Boom
                {
                    // State 10 holds camera shake 40 and keeps raising the tower out of the hole
                    // in stacked pieces. It never advances by itself; instruction 22 moves it to
                    // state 11.
                    CAS.Camera.SetShake(40);

                    List<Vector2> lxBrokenSpotsLel = new List<Vector2>()
                    {
                        new Vector2(260, 237),
                        new Vector2(270f, 245f),
                        new Vector2(281, 250),
                        new Vector2(294, 254),
                        new Vector2(399f, 238f),
                        new Vector2(392f, 243f),
                        new Vector2(380f, 249f),
                        new Vector2(366f, 254f),
                        new Vector2(348f, 257f),
                        new Vector2(325f, 258f),
                        new Vector2(308f, 256f),
                    };
                    //Create tower over screen
                    int iTowerPart = 30;

                    // A new tower piece is added every 30 frames, at counters 1, 31, 61 and so on.
                    // On the first pass iWHAT is 0, so it also adds smoke on all eleven spots and
                    // the top piece. Every later pass falls to default and adds one more middle
                    // piece.
                    if (iCounter % iTowerPart == 1)
                    {
                        int iWHAT = iCounter / iTowerPart;
                        switch(iWHAT)
                        {
                            case 0://Top piece & smoke
                                {
                                    foreach (Vector2 v in lxBrokenSpotsLel)
                                    {
                                        Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v + new Vector2(30000, 0), SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                    }

                                    Animation an5 = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone012_EvergrindWest/Ruins/Tower Appear/towertoppiece"), new Vector2(73, 148), 4, 1, 146, 167, 0, 0, 21, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                                    // Each piece starts at (30331, 377) with the (0, -6) argument.
                                    // bMoveOffsetNotPosition makes it move its render offset
                                    // instead of its position. Middle pieces get -210 against the
                                    // top's -200.
                                    _Effect_MovingAnimated sa4 = Program.GetTheGame()._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(new Vector2(30000, 0) + new Vector2(331, 377), an5, new Vector2(0, -6), 100, 0, new Vector2(1f, 1f), RenderMaster.SubRenderLayer.Unregistered));
                                    sa4.bMoveOffsetNotPosition = true;
                                    sa4.xRenderComponent.fVirtualHeight = -200;

                                    //Middle piece
                                    an5 = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone012_EvergrindWest/Ruins/Tower Appear/towermidpiece"), new Vector2(73, 112), 4, 1, 146, 221, 0, 0, 21, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                                    sa4 = Program.GetTheGame()._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(new Vector2(30000, 0) + new Vector2(331, 377), an5, new Vector2(0, -6), 100, 0, new Vector2(1f, 1f), RenderMaster.SubRenderLayer.Unregistered));
                                    sa4.bMoveOffsetNotPosition = true;
                                    sa4.xRenderComponent.fVirtualHeight = -210;
                                    break;
                                }

                            default://Further middle pieces
                                {
                                    Animation anLol = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone012_EvergrindWest/Ruins/Tower Appear/towermidpiece"), new Vector2(73, 112), 4, 1, 146, 221, 0, 0, 21, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                                    _Effect_MovingAnimated sa4Lol = Program.GetTheGame()._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(new Vector2(30000, 0) + new Vector2(331, 377), anLol, new Vector2(0, -6), 100, 0, new Vector2(1f, 1f), RenderMaster.SubRenderLayer.Unregistered));
                                    sa4Lol.bMoveOffsetNotPosition = true;
                                    sa4Lol.xRenderComponent.fVirtualHeight = -210;
                                    break;
                                }
                        }
                    }

                    // iCounter % 1 is 0 for every integer, so one extra puff appears every frame
                    // at a random spot, jittered up to 4 units. Unlike the other effects here, it
                    // is created in the Sorted sub-layer.
                    if (iCounter % 1 == 0)
                    {
                        Vector2 v2P = (lxBrokenSpotsLel[CAS.RandomInVisual.Next(lxBrokenSpotsLel.Count)] + new Vector2(30000, 0));
                        Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2P + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4 * (float)CAS.RandomInVisual.NextDouble(), SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Sorted, Level.WorldRegion.NotLoaded));
                    }
                }
                else if (iState == 11)//Tower
                {
                    // State 11 timeline: from counter 16, smoke appears around (282, 83) on a
                    // screen camera; from 41, the tower offset slides up 0.4 per frame; at 42, the
                    // tower image turns opaque.
                    int iBeforeTowerMove = 40;

                    if (iCounter == iBeforeTowerMove + 2)
                    {
                        // Alpha 1 is set only at the exact counter 42, one frame after the slide
                        // has begun at 41.
                        rcTowerAppear.fAlpha = 1;
                    }

                    CAS.Camera.SetShake(14);

                    // While the tower offset is still above -17, smoke appears every other frame,
                    // scattered up to 9 units inside an ellipse flattened to 0.74 in Y.
                    if (rcTowerAppear.v2OffsetRenderPos.Y > -17 && iCounter >= 16 && iCounter % 2 == 0)
                    {
                        Vector2 v2P = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        SortedAnimated sa4 = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(new Vector2(282, 83) + v2P * (float)CAS.RandomInVisual.NextDouble() * 9 * new Vector2(1, 0.74f)
                            , SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        // The smoke is moved to the above-all layer with a new Camera, matching
                        // how the map and tower images were registered in OnAdd.
                        sa4.xRenderComponent.Unregister();
                        Program.GetTheGame().xRenderMaster.RegisterAboveAllRenderComponent(sa4.xRenderComponent);
                        sa4.xRenderComponent.xCamera = new Camera();
                    }

                    // If the offset starts at 0, it takes 83 / 0.4 = 207.5, so 208 steps: the
                    // first at counter 41 and the last at 248. There it is clamped to exactly -83,
                    // shake 34 is set and state 12 begins with the bBreak flag cleared.
                    if (iCounter > iBeforeTowerMove && rcTowerAppear.v2OffsetRenderPos.Y > -83)
                    {
                        rcTowerAppear.v2OffsetRenderPos.Y -= 0.4f;

                        if (rcTowerAppear.v2OffsetRenderPos.Y <= -83)
                        {
                            rcTowerAppear.v2OffsetRenderPos.Y = -83;
                            CAS.Camera.SetShake(34);

                            iState = 12;
                            iCounter = 0;
                            Program.GetTheGame().xCutsceneMaster.bBreak = false;

                            CAS.SoundSystem.PlayInterfaceCue("InsideHQRumbleFirst");
                        }

                        // Past -17, about 43 steps in from 0, smoke comes every third frame on a
                        // fixed 10-unit ellipse. Its Y is forced positive, so puffs appear only at
                        // or below (282, 83), since screen Y grows downward.
                        if (rcTowerAppear.v2OffsetRenderPos.Y <= -17 && iCounter % 3 == 0)
                        {
                            Vector2 v2P = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                            if (v2P.Y < 0)
                                v2P.Y *= -1;

                            SortedAnimated sa4 = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(new Vector2(282, 83) + v2P * 10.0f * new Vector2(1, 0.74f)
                                , SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                            sa4.xRenderComponent.Unregister();
                            Program.GetTheGame().xRenderMaster.RegisterAboveAllRenderComponent(sa4.xRenderComponent);
                            sa4.xRenderComponent.xCamera = new Camera();
                        }
                    }
                }
                else if (iState == 20)//Move sword aside
                    if (iCounter < 10)
                        xBleedFlyW.v2CurrentOffsetFromDad += new Vector2(1f, 0f);
            }
        }

        /// <summary>
        /// Stores the NPC and inserts callbacks at the front of the instruction lists of its
        /// animations 100 and 104. Animation 100 at frame 13 calls EffectOnSwordSpawn; animation
        /// 104 at frame 13 calls SpawnSeparateSword and at its end calls PapaStartFlying. A second
        /// call would insert each callback again, so they would fire twice.
        /// </summary>
        public void PapaHook(NPC xPapa)
        {
            this.xPapa = xPapa;
            xPapa.xRenderComponent.dixAnimations[100].lxAnimationInstructions.Insert(0, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 13), new AnimInsEvent(new AnimInsEvent.DelegateFunction(EffectOnSwordSpawn))));
            xPapa.xRenderComponent.dixAnimations[104].lxAnimationInstructions.Insert(0, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(new AnimInsEvent.DelegateFunction(PapaStartFlying))));
            xPapa.xRenderComponent.dixAnimations[104].lxAnimationInstructions.Insert(0, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 13), new AnimInsEvent(new AnimInsEvent.DelegateFunction(SpawnSeparateSword))));
        }

        //   Bag functions from papa anim   //
        public void BagSpewAmalet()
        {
            //Prepare state 4
            iState = 4;
            // Runs from frame 44 of animation 121 once instruction 1 has hooked it. It sets state
            // 4 with a fresh counter and creates the Braazlet effect above MrBag with its own
            // shadow and fly watcher.
            iCounter = 0;

            //Create effect
            Dictionary<ushort, Animation> dixLol = new Dictionary<ushort, Animation>();
            dixLol[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Braazlet/Idle"), new Vector2(4, 4), 4, 1, 8, 8, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // Spawns 2 units above MrBag's position, with a -30 render offset. Its existence stops
            // the rift-particle trickle checked at the top of Update.
            xBraazlet = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Program.GetTheGame().xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.MrBag].xTransform.v2Pos + new Vector2(0, -2), 0, dixLol));
            xBraazlet.bDestroyAtEnd = false;
            xBraazlet.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -30);

            //Shadow this too
            StaticRenderComponent src = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"));
            // Unlike the OnAdd shadows, this one is given the artifact's transform after
            // construction and registered below the sorted layer, at scale 0.3.
            src.xTransform = xBraazlet.xTransform;
            src.v2Offset = new Vector2(8, 3);
            src.fScale = 0.3f;
            Program.GetTheGame().xRenderMaster.RegisterBelowSorted(src);

            //Create floating watcher
            xBraazletFlyW = (Watchers.DadArtifactWatcher)Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.DadArtifactWatcher(xPapa, xBraazlet.xRenderComponent.AsAnimated(), 34, new List<int>() { 0, 1, 1, 2, 3, 4, 4, 5, 5, 4, 4, 3, 2, 1, 1, 0, 0 }, src, 0.3f), true);
            xBraazletFlyW.v2CurrentOffsetFromDad = new Vector2(17f, 0);
        }

        /// <summary>
        /// Runs at the end of animation 104. It gives the NPC a shadow on his own transform and a
        /// RenderComponentAirFloatBasedOnFrame watcher that states 6 and 8 later drive through
        /// fAdd.
        /// </summary>
        public void PapaStartFlying()
        {
            //Shadow
            StaticRenderComponent src = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"));
            src.xTransform = xPapa.xTransform;
            src.v2Offset = new Vector2(8, 3);
            Program.GetTheGame().xRenderMaster.RegisterBelowSorted(src);

            xDadFloatW = (Watchers.RenderComponentAirFloatBasedOnFrame)Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.RenderComponentAirFloatBasedOnFrame(xPapa.xRenderComponent, null, new List<int>(){0, 1, 1, 2, 3, 4, 4, 5, 5, 4, 4, 3, 2, 1, 1, 0, 0}, src, 1), true);
            // Whatever layer the watcher put its shadow in, the shadow is unregistered and put in
            // the sorted layer at virtual height 20. State 6 removes it again when he crosses the
            // window.
            xDadFloatW.rcShadow.Unregister();
            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xDadFloatW.rcShadow);
            xDadFloatW.rcShadow.fVirtualHeight = 20f;
        }

        /// <summary>
        /// Runs at frame 13 of animation 104. It creates the sword effect xBleed 10 units right of
        /// the NPC, plays its turn animation, sounds the stab cue at its transform, and attaches a
        /// shadow and a fly watcher.
        /// </summary>
        public void SpawnSeparateSword()
        {
            Dictionary<ushort, Animation> dixBrokenSwordIdle = new Dictionary<ushort, Animation>();
            dixBrokenSwordIdle[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Brand/Idle"), new Vector2(7, 5), 4, 1, 33, 16, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // Animation 1 queues and returns to idle 0 at its end. Animation 2 is the threat
            // animation that instruction 6 picks. Animation 3 reuses that texture from frame 18
            // and returns to 0 at its end; instruction 7 picks it.
            dixBrokenSwordIdle[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Brand/SwordTurn"), new Vector2(10, 7), 4, 7, 37, 19, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.Queue, true, true,
                 new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0)) });

            dixBrokenSwordIdle[2] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Brand/Threat"), new Vector2(10, 12), 4, 17, 46, 25, 0, 0, 5, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            dixBrokenSwordIdle[3] = new Animation(3, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/RevealScene/Levitate/Artifacts/Brand/Threat"), new Vector2(10, 12), 4, 25, 46, 25, 0, 0, 5, Animation.LoopSettings.Clamp, Animation.CancelOptions.Queue, true, true,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 18)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0)));
            xBleed = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xPapa.xTransform.v2Pos + new Vector2(10, 0), 0, dixBrokenSwordIdle));
            xBleed.bDestroyAtEnd = false;
            xBleed.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            // Starts on animation 1, so the sword turns once and then settles on idle 0.
            xBleed.xRenderComponent.AsAnimated().SwitchAnimation(1);

            Program.game.xSoundSystem.PlayCue("GhostShip_Cutscene_HM_DadStab", xBleed.xRenderComponent.xTransform);

            //Shadow this too
            StaticRenderComponent src = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"));
            src.xTransform = xBleed.xTransform;
            src.v2Offset = new Vector2(8, 3);
            src.fScale = 0.5f;
            Program.GetTheGame().xRenderMaster.RegisterBelowSorted(src);

            //Create floating watcher
            xBleedFlyW = (Watchers.DadArtifactWatcher)Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.DadArtifactWatcher(xPapa, xBleed.xRenderComponent.AsAnimated(), 15, new List<int>() { 0, 1, 1, 2, 3, 4, 4, 5, 5, 4, 4, 3, 2, 1, 1, 0, 0 }, src, 0.5f), true);
            xBleedFlyW.v2CurrentOffsetFromDad = new Vector2(20f, 0);
        }

        /// <summary>
        /// Adds ten sword particles in a row from 13 to 40 units right of the NPC (13 + 3i) at 13
        /// units up. The first five are forced to move left and the last five to move right, each
        /// at speed 2 in its direction.
        /// </summary>
        public void EffectOnSwordSpawn()
        {
            for (int i = 0; i < 10; i++)
            {
                Vector2 v = xPapa.xTransform.v2Pos + new Vector2(13 + 3 * i, -13);
                Vector2 vDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                // For i below 5 a positive X is flipped, and for i of 5 or more a negative X is
                // flipped. For example, a direction of (0.6, -0.8) becomes (-0.6, -0.8) when i is
                // 2.
                if ((i < 5 && vDir.X > 0) || (i >= 5 && vDir.X < 0))
                    vDir.X *= -1;

                Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v, SortedAnimated.SortedAnimatedEffects._Unique_DragonCutscene_SwordParticle, vDir * 2, 60, 10, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
            }
        }

        /// <summary>
        /// Dispatches the scene commands by ID from 0 to 26. Instruction 2 copies afParams[0] into
        /// iState, so it needs at least one parameter; for example 9.0 gives state 9. Instructions
        /// 11 and 12 draw lightning from near another named NPC to the gauntlet, with 12 using the
        /// fat effect. IDs outside 0 to 26 do nothing.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
                Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.CreateVisualShockwave(new Vector2(319, 248) + new Vector2(10000, 0), 30), true);
            else if (byInstructionID == 1)
            {
                // Looks up MrBag by name into a local, then hooks BagSpewAmalet at frame 44 of its
                // animation 121. The field xPapa is not changed here.
                NPC xPapa = Program.GetTheGame().xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.MrBag] as NPC;
                xPapa.xRenderComponent.dixAnimations[121].lxAnimationInstructions.Insert(0, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 44), new AnimInsEvent(new AnimInsEvent.DelegateFunction(BagSpewAmalet))));
                iCounter = 0;
            }
            else if (byInstructionID == 2)
                iState = (int)afParams[0];
            //  Gaantlet funcs  //
            else if (byInstructionID == 3)
            {
                //Create the watcher
                xGaantletFlyW = (Watchers.DadArtifactWatcher)Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.DadArtifactWatcher(xPapa, xGaantlet.xRenderComponent.AsAnimated(), 20, new List<int>() { 0, 1, 1, 2, 3, 4, 4, 5, 5, 4, 4, 3, 2, 1, 1, 0, 0 },
                    rcGaantletShadow, 0.5f), true);
                // Instruction 3 hands the gauntlet to a fly watcher with its shadow, 24 units left
                // of the NPC. That watcher's own iCounter is preset to 20, and the gauntlet
                // switches to its rotated animation 1, which also ends its wobble in Update.
                xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(-24, 0);
                xGaantletFlyW.iCounter = 20;

                xGaantlet.xRenderComponent.AsAnimated().SwitchAnimation(1);
            }
            else if (byInstructionID == 4)
            {
                // Instruction 4 does the same for the amalet, 17 units left, with the watcher's
                // counter preset to 28. It switches no animation.
                xAmaletFlyW = (Watchers.DadArtifactWatcher)Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.DadArtifactWatcher(xPapa, xAmalet.xRenderComponent.AsAnimated(), 34, new List<int>() { 0, 1, 1, 2, 3, 4, 4, 5, 5, 4, 4, 3, 2, 1, 1, 0, 0 },
                    rcAmaletShadow, 0.4f), true);
                xAmaletFlyW.v2CurrentOffsetFromDad = new Vector2(-17, 0);
                xAmaletFlyW.iCounter = 28;
            }
            else if (byInstructionID == 5)
            {
                // Instruction 5 attaches the crown centered over the NPC with its counter preset
                // to 12. It unregisters the crown shadow from the sorted layer and resets iState
                // to 0, which ends the shaking states.
                xCrownFlyW = (Watchers.DadArtifactWatcher)Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.DadArtifactWatcher(xPapa, xCrown.xRenderComponent.AsAnimated(), 46, new List<int>() { 0, 1, 1, 2, 3, 4, 4, 5, 5, 4, 4, 3, 2, 1, 1, 0, 0 }, rcCrownShadow, 0.3f), true);
                xCrownFlyW.v2CurrentOffsetFromDad = new Vector2(0, 0);
                xCrownFlyW.iCounter = 12;
                rcCrownShadow.Unregister();

                iState = 0;
            }
            else if (byInstructionID == 6)
            {
                // Instruction 6 moves the sword by (20, 15) from its current watcher offset and
                // starts the threat animation 2.
                xBleedFlyW.v2CurrentOffsetFromDad += new Vector2(20f, 15f);
                xBleed.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }
            else if (byInstructionID == 7)
            {
                // Instruction 7 runs from (278, 292) to (326, 318): the difference is (48, 26),
                // length about 54.6, direction about (0.88, 0.48). The spikes start 14 units along
                // that direction from (10278, 292), with the direction times 7 and 18 passed in.
                // The sword offset then loses a total of (30, 6), and animation 3 plays.
                Vector2 v2Stab = Utility.Normalize(new Vector2(326, 318) - new Vector2(278, 292));
                Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.FakeIceSpikesWatcher(new Vector2(278, 292) + new Vector2(10000, 0) + v2Stab * 14, v2Stab * 7, 18), true);
                xBleedFlyW.v2CurrentOffsetFromDad -= new Vector2(20f, 3f);
                xBleedFlyW.v2CurrentOffsetFromDad -= new Vector2(10f, 3);
                xBleed.xRenderComponent.AsAnimated().SwitchAnimation(3);
            }
            else if (byInstructionID == 8)//Earth spike through the table
            {
                // Instruction 8 destroys the right table. It raises the earth spike, sprays dirt,
                // shakes the camera, adds smoke, throws debris in a grid and sends the three
                // treasures flying.
                Dictionary<ushort, Animation> dixLol = new Dictionary<ushort, Animation>();
                dixLol[4] = new Animation(4, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Earth Spike/Level 4/Start"), new Vector2(46, 54), 4, 19, 87, 72, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.Queue, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 9)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, "Earth_Spike", 0)));
                dixLol[5] = new Animation(5, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Earth Spike/Level 4/End"), new Vector2(46, 54), 4, 12, 87, 72, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);

                xEarthFist = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(448, 365) + new Vector2(10000f, 0f), 4, dixLol));
                xEarthFist.bDestroyAtEnd = false;

                for (int i = 0; i < 7; i++)
                {
                    // Each direction is picked inside the square [-1, 1) squared. The zero check
                    // keeps Normalize from being applied to a zero vector, and the speed is 0.5 to
                    // 2.5.
                    Random randomInVisual = Program.GetTheGame().randomInVisual;
                    Vector2 v2RandomDir = new Vector2(-1f + (float)randomInVisual.NextDouble() * 2f, -1f + (float)randomInVisual.NextDouble() * 2f);
                    if (v2RandomDir == Vector2.Zero)
                    {
                        v2RandomDir = new Vector2(1f, 0f);
                    }
                    v2RandomDir.Normalize();
                    Vector2 v2FistPos = new Vector2(448, 365) + new Vector2(10000f, 0f);
                    float fRandom = (float)randomInVisual.NextDouble();
                    // One random value sets both lifetime and animation speed. Lifetime is 80 +
                    // (int)(25 * f), so 80 to 104, and the time warp is 0.7 + 0.6f. A particle
                    // with f = 0.5 lives 92 steps at warp 1.0.
                    SortedAnimated saParticle = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2FistPos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid, v2RandomDir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f), 80 + (int)(25f * fRandom), 10, 0.92f, RenderMaster.SubRenderLayer.Unregistered));
                    (saParticle.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fRandom * 0.6f;
                }

                // Three big dirt particles follow, built the same way as the seven mid-sized ones.
                for (int j = 0; j < 3; j++)
                {
                    Random randomInVisual = Program.GetTheGame().randomInVisual;
                    Vector2 v2RandomDir = new Vector2(-1f + (float)randomInVisual.NextDouble() * 2f, -1f + (float)randomInVisual.NextDouble() * 2f);
                    if (v2RandomDir == Vector2.Zero)
                    {
                        v2RandomDir = new Vector2(1f, 0f);
                    }
                    v2RandomDir.Normalize();
                    Vector2 v2FistPos = new Vector2(448, 365) + new Vector2(10000f, 0f);
                    float fRandom = (float)randomInVisual.NextDouble();
                    SortedAnimated saParticle = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2FistPos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Big, v2RandomDir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f), 80 + (int)(25f * fRandom), 10, 0.92f, RenderMaster.SubRenderLayer.Unregistered));
                    (saParticle.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fRandom * 0.6f;
                }

                // Same table removal as at the end of state 9, here in the X-10000 partition.
                xRightTable.bToBeDestroyed = true;
                xRightTable.xRenderComponent.Unregister();
                colRightTable.bIsActive = false;

                CAS.Camera.SetShake(35);

                //Create more smoke
                List<Vector2> lxBrokenSpotsLel = new List<Vector2>()
                {
                    new Vector2(420, 349) + new Vector2(10000, 0),
                    new Vector2(439f, 361f) + new Vector2(10000, 0),
                    new Vector2(459, 348) + new Vector2(10000, 0),
                    new Vector2(481, 363) + new Vector2(10000, 0),
                    new Vector2(500f, 352f) + new Vector2(10000, 0)
                };
                // Five puffs of smoke are spread along the table front, already in partition
                // coordinates.
                foreach (Vector2 v in lxBrokenSpotsLel)
                {
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v, SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }

                // Grid over the table: width 98 / 5 = 19 per column, with jitter Next(98 / 6) = 0
                // to 15. Height 30 / 5 = 6 per row, with jitter Next(30 / 6) = 0 to 4. The center
                // is (10461, 358).
                Rectangle recOverTable = new Rectangle(10412, 343, 98, 30);
                for (int i = 0; i < 10; i++)
                {
                    //Transform index to table grid
                    int iTableX = i % 5;
                    // iTableX runs 0 to 4 and iTableY = i / 2 runs 0 to 4. For i = 7, X is 10412 +
                    // 2·19 + (0 to 15) = 10450 to 10465 and Y is 343 + 3·6 + (0 to 4) = 361 to
                    // 365.
                    int iTableY = i / 2;

                    Animation an;
                    // Odd indices get the small debris sprite and even indices the larger one. The
                    // same parity later picks the large or small spinning sprite.
                    if (i % 2 == 1)
                        an = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/DebrisSmall"), new Vector2(6, 5), 4, 1, 12, 10, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    else
                        an = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/Debris"), new Vector2(10, 8), 4, 1, 20, 15, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    Vector2 v2JumpToLoc = new Vector2(
                        recOverTable.Left + iTableX * (recOverTable.Width / 5) + CAS.RandomInVisual.Next(recOverTable.Width / 6),
                        recOverTable.Top + iTableY * (recOverTable.Height / 5) + CAS.RandomInVisual.Next(recOverTable.Height / 6));
                    SortedAnimated sa = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2JumpToLoc, an));
                    sa.bDestroyAtEnd = false;

                    SoG.Game1 theGame = Program.GetTheGame();
                    float iTravelTime = 0.5f;
                    // The piece arcs outward from the table center by 20 to 49 units. The rotation
                    // and step count below follow the same i % 3 rule as the state 9 debris.
                    Watchers.WhateverFlyingInArcWatcher wwarc = (Watchers.WhateverFlyingInArcWatcher)theGame._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(sa, sa.xTransform.v2Pos, v2JumpToLoc + SoG.Utility.Normalize(v2JumpToLoc - SoG.Utility.PointToVector2(recOverTable.Center)) * (20 + CAS.RandomInVisual.Next(30)), 30 + CAS.RandomInVisual.Next(15), 40 + CAS.RandomInVisual.Next(20), ushort.MaxValue, iTravelTime, 0.0f), true);
                    wwarc.fSecondLoopFraction = 0.5f;

                    float rot = MathHelper.PiOver2;
                    if (i % 3 == 1)
                        rot = -MathHelper.PiOver2;
                    else if (i % 3 == 2)
                        rot = MathHelper.Pi;
                    Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.RotateInSteps(sa.xRenderComponent, rot, 4 + CAS.RandomInVisual.Next(2), 75, true), true);

                    //Spinning debris
                    v2JumpToLoc = new Vector2(
                        recOverTable.Left + iTableX * (recOverTable.Width / 5) + CAS.RandomInVisual.Next(recOverTable.Width / 6),
                        recOverTable.Top + iTableY * (recOverTable.Height / 5) + CAS.RandomInVisual.Next(recOverTable.Height / 6));

                    // A second position is drawn from the same grid cell for a spinning piece.
                    // That piece drifts away from the table center with lifetime 100000 and the
                    // 0.98 factors, and plays a sound at frame 14.
                    if (i % 2 == 1)
                    {
                        Animation anLol = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/DebrisSpin"), new Vector2(10, 46), 4, 16, 20, 49, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.Queue, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 14), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, 0)));
                        sa = Program.GetTheGame()._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2JumpToLoc, anLol, Utility.Normalize(v2JumpToLoc - Utility.PointToVector2(recOverTable.Center)),
                            100000, 0, new Vector2(0.98f, 0.98f), RenderMaster.SubRenderLayer.Unregistered));
                        sa.bDestroyAtEnd = false;
                    }
                    else
                    {
                        Animation anLol = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF2/TableBreak/DebrisSpinSmall"), new Vector2(6, 32), 4, 15, 12, 35, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.Queue, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 14), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, 0)));
                        sa = Program.GetTheGame()._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2JumpToLoc, anLol, Utility.Normalize(v2JumpToLoc - Utility.PointToVector2(recOverTable.Center)),
                            100000, 0, new Vector2(0.98f, 0.98f), RenderMaster.SubRenderLayer.Unregistered));
                        sa.bDestroyAtEnd = false;
                    }
                }

                //Treasures fly off the table
                Animation an2 = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone010_CollectorsHQ/Masterroom/treasure_helmet"), new Vector2(13, 16), 4, 1, 23, 27, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                // The helmet starts at (10491, 348) and lands 25 left and 15 down. The skull and
                // staff follow with their own offsets. Each landing point lies inside one of the
                // interaction rectangles that instruction 25 creates.
                SortedAnimated sa2 = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(491, 348) + new Vector2(10000, 0), an2));
                sa2.bDestroyAtEnd = false;
                Watchers.WhateverFlyingInArcWatcher wwarc2 = (Watchers.WhateverFlyingInArcWatcher)Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(sa2, sa2.xTransform.v2Pos, sa2.xTransform.v2Pos + new Vector2(-25, 15), 45f, 46, ushort.MaxValue, 0.5f, 0.0f), true);
                wwarc2.fSecondLoopFraction = 0.5f;
                Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.RotateInSteps(sa2.xRenderComponent, -MathHelper.PiOver2, 6, 80, true), true);
                xTreasureHelmet = sa2;

                an2 = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone010_CollectorsHQ/Masterroom/treasure_skull"), new Vector2(7, 13), 4, 1, 15, 18, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                sa2 = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(431, 351) + new Vector2(10000, 0), an2));
                sa2.bDestroyAtEnd = false;
                wwarc2 = (Watchers.WhateverFlyingInArcWatcher)Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(sa2, sa2.xTransform.v2Pos, sa2.xTransform.v2Pos + new Vector2(-30, -5), 40f, 60, ushort.MaxValue, 0.5f, 0.0f), true);
                wwarc2.fSecondLoopFraction = 0.5f;
                Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.RotateInSteps(sa2.xRenderComponent, -MathHelper.PiOver2, 4, 80, true), true);
                xTreasureSkull = sa2;

                an2 = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone010_CollectorsHQ/Masterroom/treasure_staff"), new Vector2(5, 16), 4, 1, 10, 33, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                sa2 = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(461, 345) + new Vector2(10000, 0), an2));
                sa2.bDestroyAtEnd = false;
                wwarc2 = (Watchers.WhateverFlyingInArcWatcher)Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(sa2, sa2.xTransform.v2Pos, sa2.xTransform.v2Pos + new Vector2(-10, -25), 50f, 50, ushort.MaxValue, 0.5f, 0.0f), true);
                wwarc2.fSecondLoopFraction = 0.5f;
                Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.RotateInSteps(sa2.xRenderComponent, -MathHelper.PiOver2, 4, 80, true), true);
                xTreasureStaff = sa2;

                // The table-break cue plays at the staff's starting position.
                Program.GetTheGame().xSoundSystem.PlayCue("Fridge_DestroyTable", xTreasureStaff.xTransform.v2Pos);
            }
            else if (byInstructionID == 9)
            {
                // Instruction 9 casts three meteors owned by the local player on a vertical line
                // at x 10330. Going up from y 359 to 308, the factor drops 2, 1.5, 1 and the power
                // and charge levels drop 4, 3, 2.
                _Spells_MeteorInstance meteorInstance = (_Spells_MeteorInstance)Program.GetTheGame()._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._Magic_Fire_Meteor, CAS.LocalPlayer.xEntity, new Vector2(330, 359) + new Vector2(10000, 0));
                meteorInstance.xSpellOwner = CAS.LocalPlayer.xEntity;
                meteorInstance.fCSPDFactor = 2f;
                meteorInstance.iPowerLevel = 4;
                meteorInstance.iChargeLevel = 4;

                meteorInstance = (_Spells_MeteorInstance)Program.GetTheGame()._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._Magic_Fire_Meteor, CAS.LocalPlayer.xEntity, new Vector2(330, 332) + new Vector2(10000, 0));
                meteorInstance.xSpellOwner = CAS.LocalPlayer.xEntity;
                meteorInstance.fCSPDFactor = 1.5f;
                meteorInstance.iPowerLevel = 3;
                meteorInstance.iChargeLevel = 3;

                meteorInstance = (_Spells_MeteorInstance)Program.GetTheGame()._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._Magic_Fire_Meteor, CAS.LocalPlayer.xEntity, new Vector2(330, 308) + new Vector2(10000, 0));
                meteorInstance.xSpellOwner = CAS.LocalPlayer.xEntity;
                meteorInstance.fCSPDFactor = 1f;
                meteorInstance.iPowerLevel = 2;
                meteorInstance.iChargeLevel = 2;
            }
            else if (byInstructionID == 10)
            {
                // Instruction 10 moves the gauntlet to (-7, 20) from the NPC and starts animation
                // 2, which chains into the looping animation 4.
                xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(-7, 20);
                xGaantlet.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }
            else if (byInstructionID == 11)
                CreateLightningEffect(CAS.GetNamedEntity(NPCCodex.NPCTypes.Main_Collector_MasterIvy).xTransform.v2Pos + new Vector2(-10, - 22) + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f * (float)CAS.RandomInVisual.NextDouble(),
                    xGaantlet.xTransform.v2Pos + new Vector2(1, -29) + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4f * (float)CAS.RandomInVisual.NextDouble());
            else if (byInstructionID == 12)
                CreateLightningEffect(CAS.GetNamedEntity(NPCCodex.NPCTypes.Main_Collector_MasterIvy).xTransform.v2Pos + new Vector2(-10, -22) + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f * (float)CAS.RandomInVisual.NextDouble(),
                    xGaantlet.xTransform.v2Pos + new Vector2(1, -29) + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4f * (float)CAS.RandomInVisual.NextDouble(), true);
            else if (byInstructionID == 13)
            {
                // Instruction 13 picks by afParams[0]: 1 plays animation 3, 0 attaches a chat
                // bubble to the gauntlet, 2 plays animation 6, and 3 moves the gauntlet to (-22,
                // 5). Other values do nothing.
                if (afParams[0] == 1)
                    xGaantlet.xRenderComponent.AsAnimated().SwitchAnimation(3);
                if (afParams[0] == 0)
                {
                    Watchers.ArbitraryChatBubble acb = new Watchers.ArbitraryChatBubble(Vector2.Zero, "DadRevealScene_Gaantlet_Ow", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
                    acb.xAttachToThis = xGaantlet.xTransform;
                    Program.GetTheGame()._EntityMaster_AddWatcher(acb, true);
                }
                if (afParams[0] == 2)
                    xGaantlet.xRenderComponent.AsAnimated().SwitchAnimation(6);
                if (afParams[0] == 3)
                    xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(-22, 5);
            }
            else if (byInstructionID == 14)
            {
                // Instruction 14 starts the black and white flash of state 5 with a fresh counter
                // and the looping animation 4.
                iState = 5;
                iCounter = 0;
                xGaantlet.xRenderComponent.AsAnimated().SwitchAnimation(4);
            }
            else if (byInstructionID == 15)
            {
                // Instruction 15 sets state 4, which has no per-frame branch, so the flash stops.
                // It restores white in case the last flash frame was black, then plays animation
                // 5.
                iState = 4;
                iCounter = 0;
                xGaantlet.xRenderComponent.cColor = Color.White;
                xGaantlet.xRenderComponent.AsAnimated().SwitchAnimation(5);
            }
            else if (byInstructionID == 16)
            {
                // Instruction 16 starts state 20, which moves the sword right 1 per frame while
                // iCounter is below 10. Since Update increments first, that covers counters 1 to
                // 9, a total shift of 9.
                iState = 20;
                iCounter = 0;
            }
            else if (byInstructionID == 17)
            {
                iState = 6;
                iCounter = 0;
            }
            else if (byInstructionID == 18)
            {
                // Instructions 18 and 19 only seed the darkness counter; Update does the ramp, 60
                // frames each way.
                iDarknessFadeCounter = 1;
            }
            else if (byInstructionID == 19)
            {
                iDarknessFadeCounter = -1;
            }
            else if (byInstructionID == 20)
            {
                //Warp areas
                Level.LevelPartition lp = null;
                // Searches for the partition whose physical area starts at X 30000. There is no
                // break, so the last match wins, and lp is dereferenced without a check, so the
                // level must contain one.
                foreach (Level.LevelPartition lpLol in Program.GetTheGame().xLevelMaster.xCurrentLevel.lxLevelPartitions)
                    if (lpLol.recPhysicalArea.X == 30000)
                        lp = lpLol;
                // Entering the partition is followed by setting the level bounds to its area, so
                // later movement stays inside it.
                Program.GetTheGame()._Level_EnterPartition(lp);
                Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds = lp.recPhysicalArea;
            }
            else if (byInstructionID == 21)//Start total shake and dust
            {
                // Instruction 21 starts the dig state 9 and keeps the ambience cue so state 9 or
                // instruction 26 can stop it.
                iState = 9;
                iCounter = 0;

                cueTowerSummonShake = CAS.SoundSystem.PlayTrackableInterfaceCue("GiantThornWorm_DigAttackAmbient");
            }
            else if (byInstructionID == 22)//Map turn on
            {
                //Fades
                Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(rcBlackOverlay, 20, 1f, 0f, 0), true);
                // Instruction 22 adds the three fades together and starts state 11. The state 11
                // timeline, with the tower opaque at frame 42, runs alongside the fades.
                Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(rcFakeWorldMapLmao, 30, 1f, 0f, 0), true);
                Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(rcTowerAppearOverlay, 8, 1f, 0f, 30), true);

                iState = 11;
                iCounter = 0;
            }
            else if (byInstructionID == 23)
            {
                //Warp areas
                Level.LevelPartition lp = null;
                // Instruction 23 returns to the X-10000 partition with the same lookup and bounds
                // update as instruction 20.
                foreach (Level.LevelPartition lpLol in Program.GetTheGame().xLevelMaster.xCurrentLevel.lxLevelPartitions)
                    if (lpLol.recPhysicalArea.X == 10000)
                        lp = lpLol;
                Program.GetTheGame()._Level_EnterPartition(lp);
                Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds = lp.recPhysicalArea;
            }
            else if (byInstructionID == 24)
            {
                //Fadeout
                Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(rcFakeWorldMapLmao, 40, 1f, 0f), true);
                // Instruction 24 fades out the map, the tower overlay and the tower through
                // separate watchers. Instruction 26 still unregisters all three.
                Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(rcTowerAppearOverlay, 4, 1f, 0f), true);
                Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(rcTowerAppear, 40, 1f, 0f), true);
            }
            else if (byInstructionID == 25)//Loothunt begin
            {
                //Create bounding box collision for the debris
                Program.GetTheGame().xCollisionMaster.RegisterStaticCollider(new BoxCollider(10430, 360, 40, 9));
                // Instruction 25 adds six static box colliders in the X-10000 partition. The first
                // four sit around where instruction 8 throws the table debris.
                Program.GetTheGame().xCollisionMaster.RegisterStaticCollider(new BoxCollider(10386, 344, 17, 9));
                Program.GetTheGame().xCollisionMaster.RegisterStaticCollider(new BoxCollider(10451, 362, 20, 11));
                Program.GetTheGame().xCollisionMaster.RegisterStaticCollider(new BoxCollider(10442, 295, 12, 30));

                Program.GetTheGame().xCollisionMaster.RegisterStaticCollider(new BoxCollider(10214, 243, 28, 20));
                Program.GetTheGame().xCollisionMaster.RegisterStaticCollider(new BoxCollider(10395, 243, 28, 20));

                //Create treasure interaction triggers
                FlagInteractionTrigger fitLol = (FlagInteractionTrigger)Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.InteractiveMessageTrigger, Vector2.Zero);
                // Three interaction triggers share the same flag. Their rectangles each contain
                // one treasure's landing point from instruction 8 and its resting point from
                // instruction 26. They are set to collider layer mask 1 and are not plates.
                fitLol.SetInfo(new BoxCollider(new Rectangle(10378, 333, 31, 28)), 4, FlagCodex.FlagID._Event_TryToTakeIvysTreasure, 0);
                fitLol.colInteractCollider.ibitLayers = Utility.CreateIntMask(1);
                fitLol.bIsPlate = false;
                fitLol.bClientForwardOnly = false;
                fitLol = (FlagInteractionTrigger)Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.InteractiveMessageTrigger, Vector2.Zero);
                fitLol.SetInfo(new BoxCollider(new Rectangle(10445, 353, 31, 28)), 4, FlagCodex.FlagID._Event_TryToTakeIvysTreasure, 0);
                fitLol.colInteractCollider.ibitLayers = Utility.CreateIntMask(1);
                fitLol.bIsPlate = false;
                fitLol.bClientForwardOnly = false;
                fitLol = (FlagInteractionTrigger)Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.InteractiveMessageTrigger, Vector2.Zero);
                fitLol.SetInfo(new BoxCollider(new Rectangle(10434, 290, 27, 41)), 4, FlagCodex.FlagID._Event_TryToTakeIvysTreasure, 0);
                fitLol.colInteractCollider.ibitLayers = Utility.CreateIntMask(1);
                fitLol.bIsPlate = false;
                fitLol.bClientForwardOnly = false;

                //Disable looking at the player
                (CAS.GetNamedEntity(NPCCodex.NPCTypes.Main_Collector_Biggs) as NPC).bLookAtPlayerAtInteraction = false;
                (CAS.GetNamedEntity(NPCCodex.NPCTypes.Main_Collector_Wedge) as NPC).bLookAtPlayerAtInteraction = false;

                //Clear bracelet from player
                CAS.LocalPlayer.xInventory.SetItemAmount(ItemCodex.ItemTypes._KeyItem_ZhamlaBraazlet, 0);

                //Place the unused phasing field
                Level.PhasingField lpLolHaha = null;
                // Takes the first phasing field whose bounds are Rectangle.Empty. The result is
                // dereferenced unchecked, so the level must have one.
                for (int i = 0; i < Program.GetTheGame().xLevelMaster.xCurrentLevel.lxPhasingFields.Count; i++)
                {
                    if (Program.GetTheGame().xLevelMaster.xCurrentLevel.lxPhasingFields[i].recAreaBounds == Rectangle.Empty)
                    {
                        lpLolHaha = Program.GetTheGame().xLevelMaster.xCurrentLevel.lxPhasingFields[i];
                        break;
                    }
                }
                // That empty field is given a 53 by 7 area at (361, 123).
                lpLolHaha.recAreaBounds = new Rectangle(361, 123, 53, 7);
            }
            else if (byInstructionID == 26)//Activate
            {
                // Instruction 26 moves back to the X-10000 partition through instruction 23, with
                // an empty parameter array that 23 does not read. It then clears the scene.
                OnInstruction(23);

                //Clean up scenery and dead assets
                xPapa.xTransform.SetBoth(new Vector2(30000, 0));
                // The NPC goes to the origin of the X-30000 partition. The three OnAdd artifacts,
                // which always exist, are flagged for destruction without checks.
                xGaantlet.bToBeDestroyed = true;
                xCrown.bToBeDestroyed = true;
                xAmalet.bToBeDestroyed = true;
                rcGaantletShadow.Unregister();
                rcAmaletShadow.Unregister();
                rcCrownShadow.Unregister();
                iState = 0;
                rcFakeWorldMapLmao.Unregister();
                rcTowerAppear.Unregister();
                rcTowerAppearOverlay.Unregister();
                rcBlackOverlay.Unregister();
                // The sword and bracelet exist only if their callbacks ran, hence the checks.
                if (xBleed != null)
                    xBleed.bToBeDestroyed = true;
                if (xBraazlet != null)
                    xBraazlet.bToBeDestroyed = true;

                xWindowWhole.xRenderComponent.Unregister();
                xRightTable.xRenderComponent.Unregister();

                // If instruction 8 never ran, a spike is still placed. Its only instruction jumps
                // to frame 19 at start and it has no sound.
                if (xEarthFist == null)
                {
                    Dictionary<ushort, Animation> dixLol = new Dictionary<ushort, Animation>();
                    dixLol[4] = new Animation(4, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Earth Spike/Level 4/Start"), new Vector2(46, 54), 4, 19, 87, 72, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.Queue, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 19)));

                    xEarthFist = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(448, 365) + new Vector2(10000f, 0f), 4, dixLol));
                    xEarthFist.bDestroyAtEnd = false;
                }

                // The three treasures are only ever assigned together, so a null helmet means none
                // was thrown. They are then placed at their resting points instead.
                if (xTreasureHelmet == null)
                {
                    Animation an2 = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone010_CollectorsHQ/Masterroom/treasure_helmet"), new Vector2(13, 16), 4, 1, 23, 27, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    SortedAnimated sa2 = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(461, 368) + new Vector2(10000, 0), an2));
                    sa2.bDestroyAtEnd = false;

                    an2 = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone010_CollectorsHQ/Masterroom/treasure_skull"), new Vector2(7, 13), 4, 1, 15, 18, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    sa2 = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(395, 345) + new Vector2(10000, 0), an2));
                    sa2.bDestroyAtEnd = false;

                    an2 = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Bkg/Zone010_CollectorsHQ/Masterroom/treasure_staff"), new Vector2(5, 16), 4, 1, 10, 33, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    sa2 = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(448, 313) + new Vector2(10000, 0), an2));
                    sa2.bDestroyAtEnd = false;
                }

                // Stops the dig ambience if state 9 left it running.
                if (cueTowerSummonShake != null)
                    cueTowerSummonShake.Stop();
            }
        }

        /// <summary>
        /// Draws a chain of electric segments 24 units apart from origin to target, then adds a
        /// burst of ten sparks at the target. It plays a zap cue unless bSilent is set; no call
        /// here passes bSilent.
        /// </summary>
        public void CreateLightningEffect(Vector2 v2Origin, Vector2 v2Target, bool bFat = false, bool bSilent = false)
        {
            //Determine sparks
            float fElectricityDistanceToGo = Vector2.Distance(v2Origin, v2Target);
            // The direction is normalized once; each segment sits fDistanceDisplaced along it and
            // is rotated to match.
            Vector2 v2Dir = Vector2.Normalize(v2Target - v2Origin);

            if (!bSilent)
                Program.GetTheGame().xSoundSystem.PlayCue("chain_lighting_zap", v2Target);

            //Create sparks
            float fRot = Utility.Vector2ToRadiansReverse(v2Dir);
            float fDistanceDisplaced = 0;
            // Segments are placed while distance remains. For a distance of 60, segments sit at 0,
            // 24 and 48; the third has 12 left, so its cell width is cut to 12. A distance of 0
            // adds no segments.
            while (fElectricityDistanceToGo > 0)
            {
                SortedAnimated.SortedAnimatedEffects eChosenEffect = SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent;
                if (bFat) eChosenEffect = SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent_Fat;

                SortedAnimated sa = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2Origin + (v2Dir * fDistanceDisplaced), eChosenEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                sa.xRenderComponent.fRotation = fRot;
                // Only a final piece shorter than 24 is cropped, to the remaining distance
                // truncated to an integer.
                if(fElectricityDistanceToGo < 24)
                    (sa.xRenderComponent as AnimatedRenderComponent).dixAnimations[0].iCellRenderWidth = (int)fElectricityDistanceToGo;

                fElectricityDistanceToGo -= 24;
                fDistanceDisplaced += 24;
            }

            //Create explosion at end
            for (int i = 0; i < 10; i++)
            {
                // Each spark moves in a random direction at speed 1 to 1.5, at scale 0.45.
                IEffect nwPEffest = new _Effect_MovingAnimated(v2Target, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent, Utility.RandomizeVector2Direction(Program.GetTheGame().randomInVisual) * (1 + 0.5f * (float)Program.GetTheGame().randomInVisual.NextDouble()), 60, 20, 1f, RenderMaster.SubRenderLayer.Unregistered);
                nwPEffest.xRenderComponent.fScale = 0.45f;
                // The spark's spin rate is 0.1 to 0.2 with a random sign. It is set before the
                // effect is added.
                float iSignage = 0.1f + 0.1f * (float)Program.GetTheGame().randomInVisual.NextDouble();
                if (Program.GetTheGame().randomInVisual.Next(2) == 0)
                    iSignage *= -1;
                (nwPEffest as _Effect_MovingAnimated).fRotationMod = iSignage;
                Program.GetTheGame()._EffectMaster_AddEffect(nwPEffest);
            }
        }
    }
}

/*
 * Runs two scripted sequences for one area: a blood-draining spirit ritual and a leaf-spirit
 * cutscene, each a state number plus a counter that Update advances once per call. OnAdd builds
 * the dark and red overlays, the spirit NPC, two ground triggers and a fake health orb, but only
 * while the puzzle flag is unset. The trigger hitboxes' ibitLayers act as on/off switches:
 * TakeHealthOrb heals and arms the ritual trigger, BloodlustAwaken starts the drain, and leaving
 * the arena calls BloodlustFail. The fail path then runs through states 10/11 and 15 until
 * SpawnHealthOrb resets state 0, while surviving the full taunt schedule leads to states 100 and
 * 101. On a server each transition also calls SendNetworkInstruction, and OnInstruction replays
 * the same methods on peers.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;         // Vector2
using Microsoft.Xna.Framework.Audio;   // XACT, .NET 4.0
using Microsoft.Xna.Framework.Graphics;// For Texture2D

using SoG;
using static SoG.SoundSystem;

#endregion

namespace Bagmen
{
    /// <summary>
    /// Holds the state for both sequences; the two counters are relative to the moment their state
    /// was entered, because every state change resets its counter to 0.
    /// </summary>
    public class WailingWoodsBagman : Bagman
    {
        /// <summary>
        /// Values Update branches on: 0 waiting, 1 draining, 10 and 11 failure aftermath (single
        /// player and multiplayer), 15 turning back into a statue, 100 the winning sequence.
        /// BloodlustCompleted writes 20 and the win sequence ends at 101.
        /// </summary>
        public Int32 iBloodlustState = 0;
        /// <summary>
        /// Incremented once per Update only while xBloodlustTrigger is set, including in state 0,
        /// so each transition zeroes it before using thresholds such as == 60.
        /// </summary>
        public Int32 iBloodlustCounter = 0;
        public Int32 iTimeOnOneHP = 0;

        /// <summary>
        /// Index of the next taunt in state 1; each taunt needs both this index and an exact
        /// counter value, so a line can fire only once per attempt. It is reset to 0 only by
        /// TakeHealthOrb.
        /// </summary>
        public Int32 iThingsSaid = 0;

        /// <summary>
        /// Values Update branches on: 1 rise, 2 shake, 3 dive into the ground, 4 tree shake, 1337
        /// spawn from the tree. OnInstruction enters 1337 with id 22 and 1 with id 24, and id 20
        /// returns to 0.
        /// </summary>
        public Int32 iLeafciferState = 0;
        /// <summary>
        /// Incremented on every Update regardless of state, so it keeps growing while idle; states
        /// 1 and 1337 are entered with it reset to 0.
        /// </summary>
        public Int32 iLeafciferCounter = 0;

        public FlagInteractionTrigger xLeafciferTrigger = null;

        /// <summary>
        /// Looping cues started by BloodlustAwaken and kept so the win branch and state 15 can stop
        /// them; each stop is null-checked and then nulled, so stopping twice is harmless.
        /// </summary>
        private CueWrapper cueDemonAmbienceLoop = null;
        private CueWrapper cueDemonDrainLoop = null;

        /// <summary>
        /// Its hitbox ibitLayers doubles as the "orb present" flag: 1 after SpawnHealthOrb and 0
        /// after TakeHealthOrb, and SpawnHealthOrb refuses to run while it is 1.
        /// </summary>
        GroundFlagTrigger xHealthOrbTrigger = null;

        /// <summary>
        /// Being non-null is what enables the whole ritual section of Update, and it is assigned
        /// only in OnAdd when the puzzle flag is unset. TakeHealthOrb sets its mask to 1 and
        /// BloodlustAwaken sets it back to 0.
        /// </summary>
        GroundFlagTrigger xBloodlustTrigger = null;
        NPC xBloodlustThing = null;
        SortedAnimated xBloodlustThingTwilightWings = null;

        /// <summary>
        /// Full-screen black rectangle whose alpha climbs during the drain; BloodlustFail and the
        /// win branch fade it back out.
        /// </summary>
        public RectangleRenderComponent rcDarkOverlay = null;

        /// <summary>
        /// Update swaps these two trees' alphas when the leaf spirit hits the ground, and shakes
        /// the leafless one afterwards.
        /// </summary>
        public StaticEnvironment xTreeWithLeaves = null;
        public StaticEnvironment xTreeWithNoLeaves = null;

        /// <summary>
        /// Effect played by instruction 22 and destroyed by instruction 20 when it is not null.
        /// </summary>
        public SortedAnimated xLeafciferTreeEffect_IntoSpawn = null;
        public SortedAnimated xLeafciferTreeEffect = null;
        public SortedAnimated xLeafcifer = null;

        /// <summary>
        /// Visual only; whether an orb is present is tracked through xHealthOrbTrigger's mask, and
        /// TakeHealthOrb guards on this object's bToBeDestroyed.
        /// </summary>
        private SortedAnimated xFakeHealthOrb = null;
        /// <summary>
        /// Set once in OnAdd so instruction-driven respawns reuse the same position.
        /// </summary>
        private Vector2 v2HealthOrbPos;

        /// <summary>
        /// Screen flash image whose alpha pulses while draining and fades out on win or failure.
        /// </summary>
        StaticEnvironment xRedScreen = null;

        /// <summary>
        /// Sets up only while _Event_BeatBloodlustPuzzle is missing; otherwise every ritual field
        /// stays null, and Update skips the ritual section because xBloodlustTrigger is null.
        /// </summary>
        public override void OnAdd()
        {
            if (CAS.Flags.Contains(FlagCodex.FlagID._Event_BeatBloodlustPuzzle) == false)
            {
                // 640x360 black rectangle with its own Camera, starting at alpha 0 so it stays
                // invisible until state 1 raises it.
                rcDarkOverlay = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
                rcDarkOverlay.xCamera = new Camera();
                rcDarkOverlay.xTransform = new TransformComponent(new Vector2(250f, 250f));
                rcDarkOverlay.fVirtualHeight = 1000;
                rcDarkOverlay.fAlpha = 0f;
                Program.game.xRenderMaster.RegisterSortedRenderComponent(rcDarkOverlay);

                // Loaded as a static, then unregistered and re-registered as an above-all
                // component with its own Camera, so it draws over the scene; alpha 0 keeps it
                // hidden until the drain starts.
                xRedScreen = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone03/Outside/ScreenFlash", Vector2.Zero, new Vector2(0, 0), 0f);
                xRedScreen.xRenderComponent.Unregister();
                xRedScreen.xRenderComponent.xCamera = new Camera();
                xRedScreen.xRenderComponent.fAlpha = 0f;
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xRedScreen.xRenderComponent);

                // Spirit placed at (324, 268), inside the arena rectangle used in state 1. It
                // stays non-interactable until the win sequence reaches counter 120 in state 100.
                NPC xNPC = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.Halloween_BloodlustSpirit, new Vector2(324, 268));
                xNPC.bIsInteractable = false;
                xBloodlustThing = xNPC;

                // Immune to damage and knockback so players cannot hit it out of place during the
                // ritual.
                xNPC.xBaseStats.bDamageImmune_ForwardOnHit = true;
                xNPC.xBaseStats.bAllowKnockback = false;
                
                xNPC.sTag = "Gnilaeh";
                xNPC.xBehaviour = new Behaviours.NPC_MiscCallbackSlave(xNPC);

                // Radius-6 hitbox on the Enemies layer whose mask holds only the Player layer, so
                // it is tested against players.
                SphereCollider xCollider = new SphereCollider(6, Vector2.Zero, xNPC.xTransform, 0f, xNPC);
                xNPC.xCollisionComponent.AddHitboxCollider(xCollider, Collider.ColliderLayers.Enemies);
                xCollider.ibitLayers = Utility.CreateIntMask((Int32)Collider.ColliderLayers.Player);

                // Registered by NPC type so code elsewhere can look the spirit up.
                Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Halloween_BloodlustSpirit] = xNPC;

                // Ritual trigger box spans x 250–407 and y 248–324 and is not disabled after
                // firing, so it can fire again on later attempts once re-armed.
                GroundFlagTrigger xFlagT = new GroundFlagTrigger(FlagCodex.FlagID._Event_BeatBloodlustPuzzle, 2, new BoxCollider(250, 248, 157, 76),
                    new List<Collider>(),
                    false);
                xFlagT.bCheckVsPlayers = true;
                xFlagT.bRunOnClients = true;
                xFlagT.bGatherFriends = true;
                xFlagT.bHideGatherPopup = false;
                xFlagT.bDisableOnTrigger = false;
                // Unlike the orb trigger, this one also runs on clients and gathers the party.
                xFlagT.bDisregardFlagOnClients = true;
                Program.game.xLevelMaster.lxSceneTriggers.Add(xFlagT);
                xBloodlustTrigger = xFlagT;

                // Disarmed immediately: it only becomes active after the orb is taken, which sets
                // the mask to 1.
                xBloodlustTrigger.colHitbox.ibitLayers = 0;

                // The orb box is 10x10 centred on this point, so it spans x 320–330 and y 293–303.
                v2HealthOrbPos = new Vector2(325f, 298f);
                xFlagT = new GroundFlagTrigger(FlagCodex.FlagID._Event_BeatBloodlustPuzzle, 0, new BoxCollider((Int32)v2HealthOrbPos.X - 5, (Int32)v2HealthOrbPos.Y - 5, 10, 10),
                    new List<Collider>(),
                    false);
                xFlagT.bCheckVsPlayers = true;
                // Not run on clients; clients learn of a pickup through the TakeHealthOrb
                // instruction.
                xFlagT.bRunOnClients = false;
                xFlagT.bGatherFriends = false;
                xFlagT.bDisableOnTrigger = false;
                Program.game.xLevelMaster.lxSceneTriggers.Add(xFlagT);
                xHealthOrbTrigger = xFlagT;

                // Zeroed so SpawnHealthOrb's guard, which returns early when the mask is 1, lets
                // the first orb spawn.
                xHealthOrbTrigger.colHitbox.ibitLayers = 0;

                // Passes false so setup sends no network instruction.
                SpawnHealthOrb(v2HealthOrbPos, false);

                // Two camera triggers: the narrow strip at y 345–375 targets (325, 292) over the
                // arena, and the wider box below targets Vector2.Zero.
                SetCameraPositionTrigger xCamT = new SetCameraPositionTrigger(new Vector2(325.0f, 292.0f), false, new BoxCollider(new Rectangle(163, 345, 345, 30)), 0, 2f);
                Program.game.xLevelMaster.lxSceneTriggers.Add(xCamT);

                xCamT = new SetCameraPositionTrigger(Vector2.Zero, false, new BoxCollider(new Rectangle(166, 405, 503, 98)), 0, 2f);
                Program.game.xLevelMaster.lxSceneTriggers.Add(xCamT);

                // Twilight-only wing overlay at the spirit's position. BloodlustAwaken hides it by
                // alpha and state 15 fades it back in at counter 24.
                Dictionary<UInt16, Animation> dixAnimations = new Dictionary<UInt16, Animation>();
                dixAnimations.Add(0,
                    new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Halloween/Gnilaeh/Statue/Twilight"), new Vector2(26f, 43f),
                        4, 12, 52, 48, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true,
                        new AnimationInstruction[0]));

                xBloodlustThingTwilightWings = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xBloodlustThing.xTransform.v2Pos, 0, dixAnimations));
                xBloodlustThingTwilightWings.xRenderComponent.fVirtualHeight = 2f;
                xBloodlustThingTwilightWings.xRenderComponent.AsAnimated().TurnToTwilightOnly();
            }
        }
        /// <summary>
        /// The leaf section runs first and the ritual section second, so the early returns inside
        /// the ritual section never skip leaf updates.
        /// </summary>
        public override void Update()
        {
            ///// Leafcifer stuff

            iLeafciferCounter += 1;

            //Start
            if (iLeafciferState == 1)
            {
                // Eases the sprite up by 5% of the remaining gap per update. Starting from 0 it
                // goes -4, -7.8, …, and it stays more than 30 px short of -80 (so ghost images
                // spawn every 4th update) for about the first 19 updates.
                Single fOffsetY = -80.0f;

                this.xLeafcifer.xRenderComponent.v2OffsetRenderPos.Y = MathHelper.Lerp(this.xLeafcifer.xRenderComponent.v2OffsetRenderPos.Y, fOffsetY, 0.05f);
                if (this.xLeafcifer.xRenderComponent.v2OffsetRenderPos.Y > fOffsetY + 30f && this.iLeafciferCounter % 4 == 0)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xLeafcifer.xTransform.v2Pos, this.xLeafcifer.xRenderComponent, 0.03f, 0.45f));
                }

                // After 20 updates, every 4th update spawns a particle 10–19 units out in a random
                // direction. Its velocity is -direction*distance/16 with a lifespan of 16, so it
                // reaches the spirit exactly as it expires; for example 16 units out gives speed 1
                // for 16 updates.
                if (iLeafciferCounter > 20 && iLeafciferCounter % 4 == 0)
                {
                    SortedAnimated.SortedAnimatedEffects enValue = (CAS.RandomInVisual.Next(2) == 0 ? SortedAnimated.SortedAnimatedEffects.Effect_01 : SortedAnimated.SortedAnimatedEffects.Effect_02);

                    Vector2 v2Direct = Utility.RandomizeVector2Direction(CAS.RandomInVisual);

                    Single fDistance = 10 + CAS.RandomInVisual.Next(10);
                    _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xLeafcifer.xTransform.v2Pos + v2Direct * fDistance, enValue,
                        -v2Direct * fDistance / 16, 16, 4, 1f, RenderMaster.SubRenderLayer.AboveSorted));
                    xEffect.xRenderComponent.AsAnimated().GetCurrentAnimation().bIsMoveCancellable = true;
                    xEffect.xRenderComponent.v2OffsetRenderPos = this.xLeafcifer.xRenderComponent.v2OffsetRenderPos + new Vector2(0f, -8f);
                }
                // The counter is incremented before this test, so the cue plays on the first
                // update after the state was entered at 0.
                if(iLeafciferCounter == 1)
                { 
                    Program.game.xSoundSystem.PlayInterfaceCue("LeafSpiritJoinsPlayer");
                }

                // Holds the rise for 60 updates, then moves to the shake state with a fresh
                // counter.
                if (iLeafciferCounter == 60)
                {
                    iLeafciferCounter = 0;
                    iLeafciferState = 2;
                }
            }




            else if (iLeafciferState == 2)
            {
                // Counter values 0–1 mod 4 give -1 and 2–3 give +1, so the sprite jitters by 2 px
                // with a period of 4 updates; after 24 updates it moves on to the dive.
                this.xLeafcifer.xRenderComponent.v2OffsetRenderPos.X = (this.iLeafciferCounter % 4 < 2 ? -1 : 1);
                if (iLeafciferCounter == 24)
                {
                    iLeafciferCounter = 0;
                    iLeafciferState = 3;
                }
            }

            else if (iLeafciferState == 3)
            {
                // A purple ghost trail every 4th update while diving.
                if (this.iLeafciferCounter % 4 == 0)
                {
					Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xLeafcifer.xTransform.v2Pos, this.xLeafcifer.xRenderComponent,
                        Color.Purple, 0.04f, 0.5f, 0f)).xRenderComponent.fVirtualHeight = 500;
                }

                // Falls 8 px per update until the render point reaches world y 794 (809 minus 15).
                // For a spirit at y 700 the threshold offset is 94, so a start at -80 needs 22
                // updates.
                this.xLeafcifer.xRenderComponent.v2OffsetRenderPos.Y += 8;
                if (this.xLeafcifer.xRenderComponent.v2OffsetRenderPos.Y >= 809f - this.xLeafcifer.xTransform.v2Pos.Y - 15f)
                {
                    // Cleared both here and at the end of state 1337, the two points where a leaf
                    // sequence finishes.
                    Program.game.xCutsceneMaster.bBreak = false;
                    this.xLeafcifer.bToBeDestroyed = true;
                    this.iLeafciferState = 4;
                    this.iLeafciferCounter = 0;

                    CAS.Camera.SetShake(30);
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xTreeWithNoLeaves.xTransform.v2Pos, this.xTreeWithNoLeaves.xRenderComponent,
                        Color.White, 0.1f, 1f, 0f)).xRenderComponent.fVirtualHeight = 10;

					// The leafy and leafless trees are swapped by alpha alone; both objects remain
					// in the scene.
					this.xTreeWithLeaves.xRenderComponent.fAlpha = 0f;
                    this.xTreeWithNoLeaves.xRenderComponent.fAlpha = 1f;

                    // Three rectangles times 100 leaves gives 300 falling leaves spread over the
                    // tree's canopy.
                    List<Rectangle> lrectBounds = new List<Rectangle>();

                    Rectangle rectTopBounds = new Rectangle(1293, 610, 64, 51);
                    Rectangle rectBottomBounds = new Rectangle(1527, 543, 88, 72);
                    Rectangle rectMainBounds = new Rectangle(1325, 412, 248, 100);

                    lrectBounds.Add(rectTopBounds);
                    lrectBounds.Add(rectBottomBounds);
                    lrectBounds.Add(rectMainBounds);

                    Int32 iLeafCount = 100;


                    foreach (Rectangle rect in lrectBounds)
                    {


                        for (Int32 i = 0; i < iLeafCount; i++)
                        {
                            // Even and odd indices alternate, giving an even mix of the two leaf
                            // sprites.
                            SortedAnimated.SortedAnimatedEffects enValue = (i % 2 == 0 ? SortedAnimated.SortedAnimatedEffects.Effect_01 : SortedAnimated.SortedAnimatedEffects.Effect_02);

                            Vector2 v2Position = Utility.RandomizePositionInsideRectangle(rect, CAS.RandomInVisual);
                            Vector2 v2Direct = Utility.RandomizeVector2Direction(CAS.RandomInVisual);

                            // Each leaf's world position sits at ground height, y 736–775, and the
                            // negative render offset lifts it to the random canopy point. For
                            // example, a canopy y of 450 with a falling height of 750 gives an
                            // offset of -300.
                            Single fFallingHeight = 736 + CAS.RandomInVisual.Next(40);
                            _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(v2Position.X, fFallingHeight), enValue,
                                v2Direct * (1 + 1 * (Single)CAS.RandomInVisual.NextDouble()), 600 + CAS.RandomInVisual.Next(20), 10, 0.94f, RenderMaster.SubRenderLayer.Unregistered));
                            xEffect.xRenderComponent.AsAnimated().GetCurrentAnimation().bIsMoveCancellable = true;

                            xEffect.xRenderComponent.v2OffsetRenderPos.Y = v2Position.Y - fFallingHeight;
                            xEffect.iSlowFallVersion = 3;
                            xEffect.xRenderComponent.fVirtualHeight = 12;

                            // Random playback speed between 0.7 and 1.3 so the leaves do not
                            // flutter in sync.
                            xEffect.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.7f + (Single)(0.6 * CAS.RandomInVisual.NextDouble());
                        }
                    }
                }
            }

            else if (iLeafciferState == 4)
            {
                // Shakes the leafless tree for 40 updates and recentres it on the 40th; after that
                // the state does nothing while the counter keeps growing.
                Int32 iWaitTime = 40;
                if (iLeafciferCounter < iWaitTime)
                {
                    this.xTreeWithNoLeaves.xRenderComponent.v2OffsetRenderPos.X = (this.iLeafciferCounter % 4 < 2 ? -1 : 1);
                }
                else if (iLeafciferCounter == iWaitTime)
                {
                    this.xTreeWithNoLeaves.xRenderComponent.v2OffsetRenderPos.X = (0);
                }
            }


            else if (iLeafciferState == 1337)
            {
                // Spawn sequence: at 12 updates the tree effect is hidden, and at 84 the leaf
                // spirit fades in with a 16-leaf burst and the state returns to 0.
                if (iLeafciferCounter == 12)
                {
                    xLeafciferTreeEffect.xRenderComponent.fAlpha = 0f;
                }
                if (iLeafciferCounter == 84)
                {
                    iLeafciferState = 0;
                    iLeafciferCounter = 0;
                    Watchers.FadeInRenderComponent xFade = new Watchers.FadeInRenderComponent(this.xLeafcifer.xRenderComponent, 2, 1f, 0f, 0);
                    Program.game._EntityMaster_AddWatcher(xFade, true);

                    for (Int32 i = 0; i < 16; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects enValue = (i % 2 == 0 ? SortedAnimated.SortedAnimatedEffects.Effect_01 : SortedAnimated.SortedAnimatedEffects.Effect_02);

                        Vector2 v2Direct = Utility.RandomizeVector2Direction(CAS.RandomInVisual);

                        _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xLeafcifer.xTransform.v2Pos, enValue,
                            v2Direct * (1 + 1 * (Single)CAS.RandomInVisual.NextDouble()), 600 + CAS.RandomInVisual.Next(20), 10, 0.94f, RenderMaster.SubRenderLayer.Unregistered));
                        xEffect.xRenderComponent.AsAnimated().GetCurrentAnimation().bIsMoveCancellable = true;

                        // Every burst leaf starts 11 px above the spirit's position with a random
                        // direction, speed of 1 to 2 and lifespan of 600–619.
                        xEffect.xRenderComponent.v2OffsetRenderPos.Y = -11f;
                        xEffect.iSlowFallVersion = 3;
                        xEffect.xRenderComponent.fVirtualHeight = 12;

                        xEffect.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.7f + (Single)(0.6 * CAS.RandomInVisual.NextDouble());
                    }

                    Program.game.xCutsceneMaster.bBreak = false;

                }
            }


            //// Bloddlust ritual stuff
            {
                // The ritual only exists when OnAdd created it; the null trigger is the marker for
                // an already solved puzzle.
                if (this.xBloodlustTrigger != null)
                {
                    iBloodlustCounter += 1;

                    Single fShrinkTargetValue = 1f;
                    Boolean bScaleUp = false;
                    if (iBloodlustState != 1)
                    {
                        if (this.xBloodlustThing.xRenderComponent.fScale > fShrinkTargetValue)
                        {
                            if (bScaleUp == true)
                            {
                                this.xBloodlustThing.xRenderComponent.fScale -= 0.05f;
                                if (this.xBloodlustThing.xRenderComponent.fScale <= fShrinkTargetValue)
                                {
                                    this.xBloodlustThing.xRenderComponent.fScale = fShrinkTargetValue;
                                }
                            }
                        }

                    }

                    // Waiting for BloodlustAwaken; returning here ends Update, which is harmless
                    // because the leaf section has already run.
                    if (iBloodlustState == 0)
                    {
                        return;

                    }







                    else if (iBloodlustState == 1)
                    {
                        // Arena spanning x 246–417 and y 229–354; it contains the spirit at (324,
                        // 268) and the orb box.
                        Rectangle rectBoundsA = new Rectangle(246, 229, 171, 125);

                        // Only non-clients kill enemies that wander into the arena, using 9999
                        // arbitrary damage.
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            foreach (Enemy xEnemy in Program.game.xEntityMaster.lxActiveEnemies)
                            {
                                if (rectBoundsA.Contains(Utility.Vector2ToPoint(xEnemy.xTransform.v2Pos)))
                                {
                                    Program.game._Enemy_TakeArbitraryDamage(xEnemy, 9999, 0, null);
                                }
                            }
                        }

                        // Local-only visuals every 4th update: an orb leaves near the local player
                        // and travels to a point 12 above the spirit. Its speed is distance/30
                        // over a 30-update lifespan, so at 60 units away it moves 2 per update.
                        if (iBloodlustCounter % 4 == 0)
                        {
                            Vector2 v2Mid = this.xBloodlustThing.xTransform.v2Pos + new Vector2(0, -12f);
                            Vector2 v2Direct = Utility.Normalize(v2Mid - CAS.LocalPlayer.xEntity.xTransform.v2Pos);
                            Single fDistance = Vector2.Distance(v2Mid, CAS.LocalPlayer.xEntity.xTransform.v2Pos);

                            Single fCoverLifespan = 30;
                            Dictionary<UInt16, Animation> dixLowerAnim = new Dictionary<UInt16, Animation>();
                            dixLowerAnim.Add(0,
                                new Animation(0, 0, CAS.GlobalContent.Load<Texture2D>("Sprites/NPC/Halloween/Gnilaeh/Idle/Orb"),
                                new Vector2(5, 5),
                                4, 6, 10, 10, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true,
                                new AnimationInstruction[]
                                {
								    new AnimationInstruction(
									    new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
									    new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1f))
                                }));

                            _Effect_MovingAnimated xDrainEffect = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(CAS.LocalPlayer.xEntity.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5f * (Single)CAS.RandomInVisual.NextDouble(),
                                dixLowerAnim[0], v2Direct * (fDistance / fCoverLifespan), (Int32)fCoverLifespan));
                            xDrainEffect.xRenderComponent.fVirtualHeight = CAS.LocalPlayer.xEntity.xRenderComponent.fVirtualHeight + 15;
                            xDrainEffect.xRenderComponent.v2OffsetRenderPos.Y = -15f;

                            Vector2 v2EffectTarget = CAS.LocalPlayer.xEntity.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8f * (Single)CAS.RandomInVisual.NextDouble();
                            // A black ground haunting effect within 8 units of the player, scaled
                            // randomly between 1 and 2.
                            SortedAnimated xHaunting = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2EffectTarget, SortedAnimated.SortedAnimatedEffects._Unique_GhostShip_TwilightEffects_Ground01,
                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                            xHaunting.xRenderComponent.cColor = Color.Black;
                            xHaunting.xRenderComponent.fScale = 1f + (Single)CAS.RandomInVisual.NextDouble();

                        }

                        CAS.Camera.SetShake(25);

                        // Darkness ramps linearly and is capped at 0.6, reached at counter 240; at
                        // counter 120 it is 0.3.
                        rcDarkOverlay.fAlpha = Math.Min(0.6f, iBloodlustCounter / 400f);

                        // Pulses between 0.55 and 0.75 with a 30-frame period driven by the global
                        // in-game frame count. A frame remainder of 7.5 gives sin(π/2), so 0.75.
                        xRedScreen.xRenderComponent.fAlpha = 0.65f + (Single)Math.Sin((Single)(Program.game.xStateMaster.iInGameFrameUpdates % 30) / 30 * MathHelper.TwoPi) * 0.1f;

                        if (this.xBloodlustThing.xRenderComponent.fScale < 2f)
                        {
                            if (bScaleUp == true){
                                this.xBloodlustThing.xRenderComponent.fScale += 0.075f;
                            }

                        }

                        // In single player, stepping outside the arena fails the ritual at once,
                        // and the return skips the taunts and the drain for that update.
                        if (CAS.NumberOfPlayers == 1)
                        {
                            if (rectBoundsA.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)) == false)
                            {
                                BloodlustFail();
                                return;
                            }
                        }
                        else
                        {
                            // Only the first player found outside matters. Clients never call
                            // BloodlustFail here; they receive the server's fail instruction
                            // instead.
                            PlayerView xPlayerView = null;
                            foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                            {
                                if (rectBoundsA.Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)) == false)
                                {
                                    xPlayerView = xPlayer;
                                    break;
                                }
                            }
                            if(xPlayerView != null && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            {
                                BloodlustFail();
                                return;
                            }

                        }
                        // At most one bubble is built per update and it is registered once below.
                        Watchers.ArbitraryChatBubble xBubble = null;
                        Boolean bShowWhiteText = true;


                        Vector2 v2BubblePos = this.xBloodlustThing.xTransform.v2Pos + new Vector2(0f, -15f);
                        if(bScaleUp == true){
                            v2BubblePos += new Vector2(16f, -30);
                        }

                        // Taunts fire at counter 30, 200, 500, 700, 900 and 1050, each also
                        // requiring the matching iThingsSaid.
                        if (this.iThingsSaid <= 0 && iBloodlustCounter == 30)
                        {
                            // HashSet.Add returns false when the string flag is already in the
                            // session set, so the first attempt in a session shows Drain01 and
                            // later attempts show Drain01b.
                            if (Program.game.xGameSessionData.hsActiveStringFlags.Add("bT38"))
                            {
                                Boolean bShowRedText = true;
                                xBubble = new Watchers.ArbitraryChatBubble(v2BubblePos, "Gnilaeh_Drain01", true, 120, -1, false, bShowRedText, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
                            }
                            else
                            {
                                Boolean bShowRedText = true;
                                xBubble = new Watchers.ArbitraryChatBubble(v2BubblePos, "Gnilaeh_Drain01b", true, 120, -1, false, bShowRedText, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
                            }

                            Program.game.xSoundSystem.PlayCue("DemonVoice_Hahaha", this.xBloodlustThing.xTransform.v2Pos);
                            iThingsSaid++;

                        }
                        else if (this.iThingsSaid == 1 && iBloodlustCounter == 200)
                        {
                            Boolean bShowRedText = true;
                            xBubble = new Watchers.ArbitraryChatBubble(v2BubblePos, "Gnilaeh_Drain02", true, 120, -1, false, bShowRedText, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");

                            Program.game.xSoundSystem.PlayCue("DemonVoice_Flee", this.xBloodlustThing.xTransform.v2Pos);
                            iThingsSaid++;

                        }
                        else if (this.iThingsSaid == 2 && iBloodlustCounter == 500)
                        {
                            Boolean bShowRedText = true;
                            xBubble = new Watchers.ArbitraryChatBubble(v2BubblePos, "Gnilaeh_Drain03", true, 120, -1, false, bShowRedText, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");

                            iThingsSaid++;
                            Program.game.xSoundSystem.PlayCue("DemonVoice_Run", this.xBloodlustThing.xTransform.v2Pos);
                        }
                        else if (this.iThingsSaid == 3 && iBloodlustCounter == 700)
                        {
                            Boolean bShowRedText = true;
                            xBubble = new Watchers.ArbitraryChatBubble(v2BubblePos, "Gnilaeh_Drain04", true, 120, -1, false, bShowRedText, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");

                            Program.game.xSoundSystem.PlayCue("DemonVoice_Lida", this.xBloodlustThing.xTransform.v2Pos);

                            iThingsSaid++;
                        }
                        else if (this.iThingsSaid == 4 && iBloodlustCounter == 900)
                        {
                            Boolean bShowRedText = true;

                            xBubble = new Watchers.ArbitraryChatBubble(v2BubblePos, "Gnilaeh_Drain05", true, 120, -1, false, bShowRedText, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");

                            Program.game.xSoundSystem.PlayCue("DemonVoice_Hahaha", this.xBloodlustThing.xTransform.v2Pos);
                            iThingsSaid++;
                        }
                        else if (this.iThingsSaid == 5 && iBloodlustCounter == 1050)
                        {
                            // Surviving until counter 1050 wins. The state moves to 100 with a
                            // fresh counter, the loops stop, the spirit lerps to white over 60 and
                            // the red screen fades over 20.
                            Boolean bShowRedText = true;
                            xBubble = new Watchers.ArbitraryChatBubble(v2BubblePos, "Gnilaeh_Drain06", true, 120, -1, false, bShowRedText, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");

                            iThingsSaid++;

                            // Clearing this flag leaves the final bubble with its default colours
                            // instead of the black and red used for the taunts.
                            bShowWhiteText = false;
                            iBloodlustCounter = 0;
                            iBloodlustState = 100;
                            this.xBloodlustThing.xRenderComponent.fRotation = 0;

                            if (this.cueDemonAmbienceLoop != null)
                            {
                                this.cueDemonAmbienceLoop.Stop();
                                this.cueDemonAmbienceLoop = null;
                            }
                            if (this.cueDemonDrainLoop != null)
                            {
                                this.cueDemonDrainLoop.Stop();
                                this.cueDemonDrainLoop = null;
                            }

                            Watchers.LerpToColor xLerpToWhite = new Watchers.LerpToColor(this.xBloodlustThing.xRenderComponent, Color.White, 60, -1, true);
                            Program.game._EntityMaster_AddWatcher(xLerpToWhite);

                            Watchers.FadeOutRenderComponent xFadeOut = new Watchers.FadeOutRenderComponent(this.xRedScreen.xRenderComponent, 20, this.xRedScreen.xRenderComponent.fAlpha, 0.0f);
                            Program.game._EntityMaster_AddWatcher(xFadeOut);
                        }
                        if (xBubble != null)
                        {
                            // Despite its name, when this flag is true the bubble gets a black
                            // background and red text.
                            if (bShowWhiteText)
                            {
                                xBubble.cBgColor = Color.Black;
                                xBubble.cTextColor = Color.Red;

                            }
                            Program.game._EntityMaster_AddWatcher(xBubble);

                        }


                        //Half second had passed
                        if (iBloodlustCounter % 30 == 0)
                        {
                            // Every 30 updates each player loses a tenth of their HP, or 1 when
                            // below 10 HP. Players at exactly 1 HP are skipped, so the computed
                            // amount is always below current HP: 85 HP drains 8 and 2 HP drains 1.
                            foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                            {
                                if (xPlayer.xEntity.xBaseStats.iHP == 1)
                                {
                                    continue;
                                }

                                if (xPlayer == CAS.LocalPlayer)
                                {
                                    CAS.Camera.SetShake(32);
                                }

                                Int32 iDrainAmount = xPlayer.xEntity.xBaseStats.iHP / 10;
                                if (xPlayer.xEntity.xBaseStats.iHP < 10)
                                {
                                    iDrainAmount = 1;
                                }

                                // Only non-clients apply the damage; the red glitter that follows
                                // is shown on every peer.
                                if(CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client){
                                    Program.game._Player_TakeDamage(xPlayer, iDrainAmount, 3);
                                }

                                Vector2 v2Direct = Utility.Normalize(xBloodlustThing.xTransform.v2Pos - xPlayer.xEntity.xTransform.v2Pos);
                                Single fDistance = Vector2.Distance(xBloodlustThing.xTransform.v2Pos, xPlayer.xEntity.xTransform.v2Pos);
                                Single fCoverLifespan = 30;

                                // Glitter travels from the player to the spirit over 30 updates at
                                // distance/30 per update.
                                _Effect_MovingAnimated xDrainEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                                    xPlayer.xEntity.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5f * (Single)CAS.RandomInVisual.NextDouble(),
                                    SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter, v2Direct * (fDistance / fCoverLifespan), (Int32)fCoverLifespan));
                                xDrainEffect.xRenderComponent.fVirtualHeight = 6;
                                xDrainEffect.xRenderComponent.v2OffsetRenderPos.Y = -15f;
                                xDrainEffect.xRenderComponent.cColor = Color.Red;
                                xDrainEffect.xRenderComponent.fScale = 3.0f;
                            }
                        }

                    }
                    else if (iBloodlustState == 10)
                    {
                        // After a single-player failure, at 12 updates the 1500 virtual heights
                        // set by BloodlustAwaken return to 0, and at 60 the state moves to 15.
                        if (iBloodlustCounter == 12)
                        {
                            this.xBloodlustThing.xRenderComponent.fVirtualHeight = 0;
                            foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                            {
                                xPlayer.xEntity.xRenderComponent.fVirtualHeight = 0;
                            }
                        }
                        if (iBloodlustCounter == 60)
                        {
                            iBloodlustState = 15;

                            iBloodlustCounter = 0;
                        }
                    }
                    else if (iBloodlustState == 11)
                    {
                        // Multiplayer failure runs the same height reset but lasts 90 updates and
                        // ends with an explosion.
                        if (iBloodlustCounter == 12)
                        {
                            this.xBloodlustThing.xRenderComponent.fVirtualHeight = 0;
                            foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                            {
                                xPlayer.xEntity.xRenderComponent.fVirtualHeight = 0;
                            }
                        }
                        if (iBloodlustCounter == 90)
                        {
                            iBloodlustState = 15;

                            iBloodlustCounter = 0;

                            //Explode
                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            {
                                // Built only on non-clients: a circular explosion at the spirit
                                // that deals no damage but causes hit stun, crushes all guards
                                // except a perfect guard, and knocks players in direction (0, 1).
                                _EnemySpells_ArbitraryCircularExplosion xExplosion = Program.game._Spells_CreateArbitraryCircularExplosion(this.xBloodlustThing.xTransform.v2Pos,
                                    94 + 4, 1, 40);
                                xExplosion.xAttackPhasePlayer.xStats.enNonDamaging = AttackStats.NonDamaging.True_WithHitStun;

                                xExplosion.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;

                                xExplosion.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = new Vector2(0,1);
                            }

                           

                            // The shockwave and camera shake run on every peer, so all players see
                            // the blast.
                            Program.game._EntityMaster_AddWatcher(new Watchers.CreateVisualShockwave(this.xBloodlustThing.xTransform.v2Pos, 60));
                            CAS.Camera.SetShake(35);
                        }

                    }
                    else if (iBloodlustState == 15)
                    {
                        // Shared failure ending. At 4 updates the music is restored, any loops
                        // still running are stopped (BloodlustFail leaves them playing), and the
                        // statue animation starts; at 24 the wings fade back in.
                        if (iBloodlustCounter == 4)
                        {
                            Program.game.xSoundSystem.AdjustMusicForOutdoors();
                            if (this.cueDemonAmbienceLoop != null)
                            {
                                this.cueDemonAmbienceLoop.Stop();
                                this.cueDemonAmbienceLoop = null;
                            }
                            if (this.cueDemonDrainLoop != null)
                            {
                                this.cueDemonDrainLoop.Stop();
                                this.cueDemonDrainLoop = null;
                            }

                            Program.game.xSoundSystem.PlayCue("DemonTurnBackIntoStatue", this.xBloodlustThing.xTransform.v2Pos);

                            this.xBloodlustThing.xRenderComponent.SwitchAnimation(3);
                        }
                        else if (iBloodlustCounter == 24)
                        {
                            Watchers.FadeInRenderComponent xFadeIn = new Watchers.FadeInRenderComponent(this.xBloodlustThingTwilightWings.xRenderComponent, 4, 1f, 0f, 0);
                            Program.game._EntityMaster_AddWatcher(xFadeIn);
                        }

                        if (iBloodlustCounter == 80)
                        {
                            // Only non-clients respawn the orb. SpawnHealthOrb sets state 0, and
                            // on a server it sends the sync that moves clients out of this state.
                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            {
                                SpawnHealthOrb(v2HealthOrbPos);
                            }
                        }
                    }

                    /// 101 is finished.
                    else if (iBloodlustState == 100)
                    {
                        // Win sequence: a sound and the music restore at 1, the overlay fades over
                        // 40 updates from 20, an animation switch at 40, the virtual heights reset
                        // at 60, and the spirit opens for interaction at 120.
                        if (iBloodlustCounter == 1)
                        {
                            Program.game.xSoundSystem.PlayCue("DemonTurnLessScary", this.xBloodlustThing.xTransform.v2Pos);
                            Program.game.xSoundSystem.AdjustMusicForOutdoors();

                        }
                        if (iBloodlustCounter == 20)
                        {
                            Watchers.FadeOutRenderComponent xFadeOut = new Watchers.FadeOutRenderComponent(this.rcDarkOverlay, 40, this.rcDarkOverlay.fAlpha, 0.0f);
                            Program.game._EntityMaster_AddWatcher(xFadeOut);

                        }
                        if (iBloodlustCounter == 40)
                        {
                            this.xBloodlustThing.xRenderComponent.SwitchAnimation(2);
                        }
                        if (iBloodlustCounter == 60)
                        {
                            this.xBloodlustThing.xRenderComponent.fVirtualHeight = 0f;
                            foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                            {
                                xPlayer.xEntity.xRenderComponent.fVirtualHeight = 0;
                            }

                        }
                        if (iBloodlustCounter == 120)
                        {
                            iBloodlustState = 101;
                            iBloodlustCounter = 0;

                            this.xBloodlustThing.bIsInteractable = true;
                            // The spirit now offers a quest update to the player who interacts
                            // with it.
                            this.xBloodlustThing.enQuestUpdate = Quests.QuestCodex.QuestID._SideQuest_SlimeAndRing;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Starts the drain on every peer; the server calls it and broadcasts it, and clients call
        /// it from OnInstruction.
        /// </summary>
        public void BloodlustAwaken()
        {
            Program.game.xSoundSystem.PlayCue("DemonSpawn", this.xBloodlustThing.xTransform.v2Pos);
            Program.game.xSoundSystem.AdjustMusicToSpecificVolumeMod(0.2f, 0.005f);
            // The returned cues are kept so the win branch or state 15 can stop the loops.
            this.cueDemonDrainLoop = Program.game.xSoundSystem.PlayCue("DemonDrainLoop", this.xBloodlustThing.xTransform.v2Pos);
            this.cueDemonAmbienceLoop = Program.game.xSoundSystem.PlayCue("DemonAmbienceLoop", this.xBloodlustThing.xTransform.v2Pos);

            this.iBloodlustState = 1;
            this.iBloodlustCounter = 0;
            // Disarms the trigger so it cannot restart the ritual while it is running.
            this.xBloodlustTrigger.colHitbox.ibitLayers = 0;

            // Twlight effects
            this.xBloodlustThingTwilightWings.xRenderComponent.fAlpha = 0;
            this.xBloodlustThing.xRenderComponent.SwitchAnimation(1);
            this.xBloodlustThing.xRenderComponent.fAnimationTimeWarp = 1.0f;
            // The spirit and all players get virtual height 1500, above the overlay's 1000; the
            // failure and win states set them back to 0.
            this.xBloodlustThing.xRenderComponent.fVirtualHeight = 1500f;
            foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
            {
                xPlayer.xEntity.xRenderComponent.fVirtualHeight = 1500;
            }

            // Burst of 40 autumn particles, randomly big or medium, starting within 10 units of a
            // point 18 above the spirit, with speed 1–4.5 and lifespan 60.
            Int32 iParticleCount = 40;
            Vector2 v2Center = this.xBloodlustThing.xTransform.v2Pos + new Vector2(0f, -18f);
            for (Int32 i = 0; i < iParticleCount; i++)
            {
                SortedAnimated.SortedAnimatedEffects enValue = SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleBig;
                if (CAS.RandomInVisual.Next(2) == 0)
                {
                    enValue = SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleMedium;
                }

                Vector2 v2Direct = Utility.RandomizeVector2Direction(CAS.RandomInVisual);

                _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Center + v2Direct * 10f * (Single)CAS.RandomInVisual.NextDouble(), enValue,
                    v2Direct * (1f + 3.5f * (Single)CAS.RandomInVisual.NextDouble()), 60, 0, 0.92f, RenderMaster.SubRenderLayer.AboveSorted));
                xEffect.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.8f + 0.4f * (Single)CAS.RandomInVisual.NextDouble();
            }

            Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xBloodlustThing.xTransform.v2Pos, this.xBloodlustThing.xRenderComponent,
                Color.White, 0.25f, 1f, 0f)).xRenderComponent.fVirtualHeight = 10;
            Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xBloodlustThing.xTransform.v2Pos, this.xBloodlustThing.xRenderComponent,
                0.03f, 0.7f, 0.05f)).xRenderComponent.fVirtualHeight = -10;

            // Only the server broadcasts, which stops clients replaying this call from echoing it
            // back.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                this.SendNetworkInstruction((Byte)BagmanSyncCodex.WailingWoods_BloodlustFirstTime);
            }
        }
        /// <summary>
        /// Also reached on clients through OnInstruction, so it picks the follow-up state from the
        /// player count instead of relying on network role.
        /// </summary>
        public void BloodlustFail()
        {
            Watchers.FadeOutRenderComponent xFadeOut = new Watchers.FadeOutRenderComponent(this.rcDarkOverlay, 12, this.rcDarkOverlay.fAlpha, 0.0f);

            Program.game._EntityMaster_AddWatcher(xFadeOut);

            // Single player goes to state 10 (a short pause); multiplayer goes to 11, which ends
            // with an explosion. Both continue into 15.
            if (CAS.NumberOfPlayers == 1)
            {
                iBloodlustState = 10;

                Boolean bShowRedText = true;
                Watchers.ArbitraryChatBubble xBubble = new Watchers.ArbitraryChatBubble(this.xBloodlustThing.xTransform.v2Pos + new Vector2(0f, -15f),
                    "Gnilaeh_Fail01", true, 120, -1, false, bShowRedText, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"
                   );
                xBubble.cBgColor = Color.Black;
                xBubble.cTextColor = Color.Red;
                Program.game._EntityMaster_AddWatcher(xBubble);
            }
            else
            {
                iBloodlustState = 11;

                Boolean bShowRedText = true;
                Watchers.ArbitraryChatBubble xBubble = new Watchers.ArbitraryChatBubble(this.xBloodlustThing.xTransform.v2Pos + new Vector2(0f, -15f),
                    "Gnilaeh_Fail01Multiplayer", true, 120, -1, false, bShowRedText, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"
                   );
                xBubble.cBgColor = Color.Black;
                xBubble.cTextColor = Color.Red;
                Program.game._EntityMaster_AddWatcher(xBubble);
            }


            Program.game.xSoundSystem.PlayCue("DemonVoice_Hahaha", this.xBloodlustThing.xTransform.v2Pos);

            Watchers.FadeOutRenderComponent xFadeOut_Red = new Watchers.FadeOutRenderComponent(this.xRedScreen.xRenderComponent, 30, this.xRedScreen.xRenderComponent.fAlpha, 0.0f);

            Program.game._EntityMaster_AddWatcher(xFadeOut_Red);
            // Restarting the counter makes the 12, 60 and 90 thresholds of states 10 and 11 count
            // from this point.
            this.iBloodlustCounter = 0;
            this.xBloodlustThing.xRenderComponent.fRotation = 0;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                this.SendNetworkInstruction((Byte)BagmanSyncCodex.WailingWoods_BloodlustFail);

            }
        }
        /// <summary>
        /// Reached through the BloodlustComplete instruction; it only sets state 20 and restarts
        /// the counter.
        /// </summary>
        public void BloodlustCompleted()
        {
            this.iBloodlustState = 20;
            this.iBloodlustCounter = 0;


        }
        /// <summary>
        /// Because of the mask guard, a second call while an orb is present does nothing, so a
        /// server respawn followed by its own echoed instruction creates only one orb.
        /// </summary>
        public void SpawnHealthOrb(Vector2 v2Pos, Boolean bUseNetwork = true)
        {
            if (this.xHealthOrbTrigger.colHitbox.ibitLayers == 1)
            {
                return;
            }

            // A two-animation orb: a clamped spawn animation whose end instruction plays an
            // animation event, and a looping idle animation.
            Dictionary<UInt16, Animation> dixAnimations = new Dictionary<UInt16, Animation>();
            dixAnimations.Add(0,
                new Animation(0, 0, CAS.GlobalContent.Load<Texture2D>("Items/Orbs/Health/Spawn"), new Vector2(7, 19),
                    4, 3, 14, 20, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true,
                    new AnimationInstruction[]
                    {
								    new AnimationInstruction(
									    new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
									    new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1f))
                    }));

            dixAnimations.Add(1,
                new Animation(1, 0, CAS.GlobalContent.Load<Texture2D>("Items/Orbs/Health/Idle"), new Vector2(7, 19),
                    4, 20, 14, 20, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true,
                    new AnimationInstruction[0]));

            this.xFakeHealthOrb = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, 0, dixAnimations));
            // Marks the orb as present and arms the pickup trigger.
            this.xHealthOrbTrigger.colHitbox.ibitLayers = 1;

            if (bUseNetwork)
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    this.SendNetworkInstruction((Byte)BagmanSyncCodex.WailingWoods_SpawnHealthOrb);
                }
            }

            // Resetting to state 0 is how the state-15 failure path ends and the ritual waits
            // again.
            this.iBloodlustCounter = 0;
            this.iBloodlustState = 0;
        }
        /// <summary>
        /// Guarded by the orb's destroy flag, so duplicate pickups in one round do nothing.
        /// </summary>
        public void TakeHealthOrb()
        {
            if (this.xFakeHealthOrb.bToBeDestroyed == true)
            {
                return;
            }


            this.xFakeHealthOrb.bToBeDestroyed = true;
            this.xHealthOrbTrigger.colHitbox.ibitLayers = 0;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                {
                    // Integer division: 101 max HP heals 50, and a max HP of 1 gives 0, which
                    // skips the heal.
                    Int32 iHealValue = xPlayer.xEntity.xBaseStats.iMaxHP / 2;
                    if (iHealValue > 0)
                    {
                        Program.game._Player_Heal(xPlayer, (UInt16)iHealValue);
                    }
                }
            }

            Program.game.xSoundSystem.PlayCue("Spells_Heal", this.xFakeHealthOrb.xTransform.v2Pos);

            // Resets the ritual counters so the next attempt restarts the taunt schedule from the
            // first line.
            this.iTimeOnOneHP = 0;

            this.iThingsSaid = 0;
            this.iBloodlustState = 0;
            this.iBloodlustCounter = 0;

            // Arming this trigger is what lets players start the ritual by entering the arena.
            this.xBloodlustTrigger.colHitbox.ibitLayers = 1;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                this.SendNetworkInstruction((Byte)BagmanSyncCodex.WailingWoods_TakeHealthOrb);
            }
        }
        /// <summary>
        /// Dispatches synced events by id; afParams is not read by any branch.
        /// </summary>
        public override void OnInstruction(Byte byInstructionID, params Single[] afParams)
        {
            // Each branch calls the same method the server ran, and those methods broadcast only
            // on the server, so replaying them does not loop.
            if (byInstructionID == (Byte)BagmanSyncCodex.WailingWoods_BloodlustFirstTime)
            {
                this.BloodlustAwaken();
            }
            else if (byInstructionID == (Byte)BagmanSyncCodex.WailingWoods_BloodlustFail)
            {
                this.BloodlustFail();
            }
            else if (byInstructionID == (Byte)BagmanSyncCodex.WailingWoods_BloodlustComplete)
            {
                this.BloodlustCompleted();
            }
            else if (byInstructionID == (Byte)BagmanSyncCodex.WailingWoods_OthersLearnToCastBloodlust)
            {
            }
            else if (byInstructionID == (Byte)BagmanSyncCodex.WailingWoods_TakeHealthOrb)
            {
                this.TakeHealthOrb();
            }
            else if (byInstructionID == (Byte)BagmanSyncCodex.WailingWoods_SpawnHealthOrb)
            {
                // Passes false so a peer replaying the spawn does not broadcast it again.
                this.SpawnHealthOrb(this.v2HealthOrbPos, false);
            }
            else if (byInstructionID == 10)
            {
                // Instruction 10 plays a disappearing animation with a poof sound at frame 6, then
                // moves the spirit to (-100, -100) and destroys it.
                Dictionary<UInt16, Animation> dixAnimations = new Dictionary<UInt16, Animation>();
                dixAnimations.Add(0,
                    new Animation(0, 0, CAS.GlobalContent.Load<Texture2D>("Sprites/NPC/Halloween/Gnilaeh/Disappear/Down"), new Vector2(23f, 37f),
                    4, 15, 47, 47, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true,
                    new AnimationInstruction[]
                    {
									    new AnimationInstruction(
										    new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 6),
										    new AnimInsEvent(AnimInsEvent.EventType.PlaySound, "Enemy_Poof"))
                    }));

                Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xBloodlustThing.xTransform.v2Pos, dixAnimations[0]));

                this.xBloodlustThing.xTransform.SetBoth(new Vector2(-100, -100));
                this.xBloodlustThing.bToBeDestroyed = true;
            }
            else if (byInstructionID == 20)
            {
                // Instruction 20 cancels the leaf sequence and destroys its sprites; the spawn
                // effect is null-checked because it is created only by instruction 22.
                this.iLeafciferState = 0;
                this.xLeafciferTreeEffect.bToBeDestroyed = true;
                this.xLeafcifer.bToBeDestroyed = true;
                if (this.xLeafciferTreeEffect_IntoSpawn != null)
                {
                    this.xLeafciferTreeEffect_IntoSpawn.bToBeDestroyed = true;

                }

            }
            else if (byInstructionID == 21)
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryChatBubble(this.xLeafcifer.xTransform.v2Pos, "Leafcifer_CanItBe"));
            }
            else if (byInstructionID == 22)
            {
                // Instruction 22 starts the spawn state, whose counter later hides the tree effect
                // and fades in the leaf spirit.
                iLeafciferState = 1337;
                iLeafciferCounter = 0;

                Program.game.xSoundSystem.PlayInterfaceCue("LeafSpiritSpawns");
                Dictionary<UInt16, Animation> dixAnimations = new Dictionary<UInt16, Animation>();
                dixAnimations.Add(0,
                    new Animation(0, 0, CAS.GlobalContent.Load<Texture2D>("Sprites/NPC/Halloween/Leafcifer/Spawn/Spawn"),
                    new Vector2(0f, 0f),
                    4, 21, 73, 71, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true,
                    new AnimationInstruction[]
                    {
								    new AnimationInstruction(
									    new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
									    new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1f))
                    }));

                this.xLeafciferTreeEffect_IntoSpawn = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(1409, 696), dixAnimations[0]));
                this.xLeafciferTreeEffect_IntoSpawn.xRenderComponent.fVirtualHeight = 64;
            }
            else if (byInstructionID == 23)
            {
                // Instruction 23 fades the tree effect out over 12 updates.
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.xLeafciferTreeEffect.xRenderComponent, 12, 1f, 0f));

            }
            else if (byInstructionID == 24)
            {
                // Instruction 24 starts the rise, which then runs through the shake, the dive and
                // the tree shake.
                iLeafciferState = 1;
                iLeafciferCounter = 0;
            }
        }
        
    }
}

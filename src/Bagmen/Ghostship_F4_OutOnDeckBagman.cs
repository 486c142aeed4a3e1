/*
 * Runs the scripted set pieces of a two-stage boss fight on a ship deck: an axe throw that topples
 * a mast onto the boss, a blockade mast that drops and slides, and an ending sequence with
 * Braazlet, a breaking HP bar, heartbeat sounds and a fade to black. Cutscene scripts call
 * OnInstruction with an ID, which spawns or moves objects and usually sets a state number and
 * resets a frame counter. Update then runs that state once per frame and moves on to follow-up
 * states by itself. OnAdd must run first because it creates the masts, shadow and black overlays
 * that later steps move and fade. Objects made by instructions, such as the axe (2) and Braazlet
 * (6), must exist before the states or instructions that touch them. Heartbeat timing runs beside
 * the state machine and is changed only by instructions 9, 19 and 21.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SoG;


using SoG.Lighting;
using Behaviours;
using Cues;
using Quests;
using Story;
using SubBehaviourObjects;
using Watchers;

namespace Bagmen
{
    /// <summary>
    /// Scripted state machine for the ghost ship boss fight. OnInstruction sets iDalbedexCutsceneState
    /// and resets iDalbedexCutsceneCounter, and Update advances the active state by one step per frame.
    /// State 0 is idle. Several states hand control back to the cutscene by clearing
    /// xCutsceneMaster.bBreak.
    /// </summary>
    public class Ghostship_F4_OutOnDeckBagman : Bagman
    {
        /// <summary>
        /// Boss enemy that most states and instructions read; the code casts it to Boss and its
        /// xBehaviour to DalbedexBattleAI, so it must be both.
        /// </summary>
        public Enemy xDalbedex;
        /// <summary>
        /// Frames since the current state began. Update increments it before running the state, so
        /// a state entered with the counter reset to 0 first sees 1.
        /// </summary>
        public int iDalbedexCutsceneCounter;
        /// <summary>
        /// Active state; 0 runs nothing. 1–4 cover the axe throw and falling mast, 10–11 and 20–22
        /// the later mast and blockade, 100–150 the Braazlet ending, and 1000 the glitter around
        /// the boss. States move to one another only as coded; instructions can jump to any of
        /// them.
        /// </summary>
        public int iDalbedexCutsceneState;

        /// <summary>
        /// Full-screen black overlays. They stay unregistered until instruction 16, state 140
        /// darkens them, and the landing in state 120 fades them out again.
        /// </summary>
        public RectangleRenderComponent rcBlackness;
        public RectangleRenderComponent rcBlackness2;

        /// <summary>
        /// Requested lazily by Update until the sound system returns one. The volume watchers are
        /// handed whatever this holds when they are created.
        /// </summary>
        public SoundSystem.CueWrapper cueRainAmbience;

        /// <summary>
        /// Makes instruction 1 run its heal and stat changes only once per Bagman instance.
        /// </summary>
        public bool bDalbedexHasBeenHealed;

        public SortedAnimated xAxeInCutscene;

        /// <summary>
        /// Frames since the last heartbeat cue. Update advances it only while iHeartBeatState is
        /// above 0.
        /// </summary>
        public int iHeartBeatCounter;
        /// <summary>
        /// A value above 0 enables heartbeats, and larger values lengthen the interval between
        /// them.
        /// </summary>
        public int iHeartBeatState;

        /// <summary>
        /// The left mast in three pieces (bottom, middle, top), plus a detached flying copy and a
        /// blockade piece. States 2–3 swap the middle piece for the flying copy and drop the top
        /// piece.
        /// </summary>
        public StaticEnvironment xMastBot;
        public StaticEnvironment xMastMid;
        public StaticEnvironment xMastTop;
        public StaticEnvironment xBlockingMast;
        public StaticEnvironment xFlyingMast;

        /// <summary>
        /// Shadow drawn under Braazlet. Its scale and alpha are animated by hand in states 101, 120
        /// and 130 and by instructions 12 and 14.
        /// </summary>
        public StaticRenderComponent rcBraazletShadow;
        public SortedAnimated xBraazlet;

        public override void OnAdd()
        {
            // A 640×360 rectangle anchored at the camera's top-left covers the view. The virtual
            // heights 1500 and 3001 bracket the players, whom instruction 16 raises to 2500, while
            // the NPC and Braazlet go to 4000, above both. Both overlays start fully transparent.
            rcBlackness = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black)
            {
                xTransform = new TransformComponent(CAS.Camera.v2TopLeft),
                xCamera = new Camera(),
                fVirtualHeight = 1500f,
                fAlpha = 0f,
            };

            rcBlackness2 = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black)
            {
                xTransform = new TransformComponent(CAS.Camera.v2TopLeft),
                xCamera = new Camera(),
                fVirtualHeight = 3001f,
                fAlpha = 0f,
            };

            // Bound at first to this Bagman's own transform; instruction 6 rebinds it to
            // Braazlet's transform before it is registered for drawing.
            rcBraazletShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Temple/Marauder/Jump/Shadow"), xTransform)
            {
                fScale = 0.75f,
                fAlpha = 0f,
            };

            // Bottom, middle and top pieces are placed so they look like one mast. Only the middle
            // and top pieces are later hidden or moved.
            xMastBot = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/DalbedexBattle/LeftMastBot", new Vector2(532, 288), new Vector2(29, 69), 0);
            xMastMid = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/DalbedexBattle/LeftMastMid", new Vector2(520, 234), new Vector2(5, 170), 80);
            xMastTop = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/DalbedexBattle/LeftMastTop", new Vector2(521, 64), new Vector2(6, 64), 300);
            
            // The flying mast starts invisible. State 2 shows it at frame 140 and hides the middle
            // piece in the same frame, so the mast appears to break off.
            xFlyingMast = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/DalbedexBattle/FlyingMast", new Vector2(540, 247), new Vector2(127, 144), 0);
            xFlyingMast.xRenderComponent.fAlpha = 0f;
            
            // The blockade is drawn 380 px above its real position with a negative virtual height.
            // State 21 brings its offset down to 0 over 20 frames, so it drops onto the deck.
            xBlockingMast = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/DalbedexBattle/LeftMastMid_Blockade", new Vector2(631, 358), new Vector2(5, 181), 0);
            xBlockingMast.xRenderComponent.v2OffsetRenderPos.Y = -380;
            xBlockingMast.xRenderComponent.fVirtualHeight = -200;
        }

        /// <summary>
        /// Spawns one piece of wood debris that arcs away from v2Position along v2Dir, spins a
        /// quarter or half turn, and fades. iVariant picks the sprite size; -1 means random.
        /// </summary>
        public static void CreateDebris(Vector2 v2Position, Vector2 v2Dir, float fStartHeight = 0, int iVariant = -1)
        {
            // Next(2) yields 0 or 1, so a random call always produces a piece.
            if (iVariant == -1)
            {
                iVariant = CAS.RandomInVisual.Next(2);
            }

            // Any explicit variant other than 0 or 1 spawns nothing.
            if (iVariant == 0 || iVariant == 1)
            {
                Animation aDebrisAnim;
                if (iVariant == 1)
                {
                    //Smaller
                    aDebrisAnim = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/WoodDebris/DebrisSmall"),
                        new Vector2(6, 5), 4, 1, 12, 10, 0, 0, 16);
                }
                else
                {
                    //Normal
                    aDebrisAnim = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/WoodDebris/Debris"),
                        new Vector2(10, 8), 4, 1, 20, 15, 0, 0, 16);
                }

                // The piece starts 3 px along v2Dir. bDestroyAtEnd is false so the sprite is not
                // removed when its animation finishes; the fade watcher below is given the same
                // object.
                SortedAnimated saDebris = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Position + v2Dir * 3, aDebrisAnim));
                saDebris.bDestroyAtEnd = false;

                float fStartV = 0.5f;

                // Landing point 8–20 px along v2Dir. For example, with v2Dir (0.3, 0.5) and a roll
                // of 0.5, it lands 14 px out, at v2Position + (4.2, 7).
                Vector2 v2Target = v2Position + v2Dir * (8 + (float)CAS.RandomInVisual.NextDouble() * 12);
                // Two random values go to the arc watcher: 30–44 plus fStartHeight, and 40–59.
                // fStartHeight is also passed as the last argument, so callers that pass 50 launch
                // the piece from above the deck.
                WhateverFlyingInArcWatcher wfWhateverFlying = (WhateverFlyingInArcWatcher)Program.game._EntityMaster_AddWatcher(new WhateverFlyingInArcWatcher(saDebris, saDebris.xTransform.v2Pos,
                    v2Target,
                    30 + CAS.RandomInVisual.Next(15) + fStartHeight, 40 + CAS.RandomInVisual.Next(20),
                    65535, fStartV, fStartHeight), true);

                wfWhateverFlying.fSecondLoopFraction = 0.5f;
                // Height 100 lets the debris draw over nearby sorted objects while it flies.
                wfWhateverFlying.xRenderComponent.fVirtualHeight = 100f;

                // The fade watcher gets the render component and the owning effect.
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(
                    saDebris.xRenderComponent, 12, 200, saDebris), false);

                //Rotate around in random direction
                int iDirection = CAS.RandomInVisual.Next(3);
                // The roll picks the total turn: 0 gives +π/2, 1 gives -π/2, 2 gives π.
                float fPerc = MathHelper.Pi / 2;
                if (iDirection == 1)
                {
                    fPerc = -MathHelper.Pi / 2;
                }
                else if (iDirection == 2)
                {
                    fPerc = MathHelper.Pi;
                }

                // The turn is applied in 4 or 5 steps.
                Program.game._EntityMaster_AddWatcher(new RotateInSteps(saDebris.xRenderComponent, fPerc, 4 + CAS.RandomInVisual.Next(2), 75), true);
            }
        }

        /// <summary>
        /// Runs one frame of the active state, then the heartbeat timer. The two "last hit" blocks
        /// test their own state values, so the state number alone decides which branch runs.
        /// </summary>
        public override void Update()
        {
            // Incremented before any state logic, so equality checks such as counter == 60 fire on
            // the 60th frame after a reset to 0.
            iDalbedexCutsceneCounter++;
            // Retried every frame until a cue is returned, so the rain starts at volume 80 once
            // the sound system can supply it.
            if (cueRainAmbience == null)
            {
                cueRainAmbience = Program.game.xSoundSystem.PlayTrackableInterfaceCue("RainAmbience");
                if (cueRainAmbience != null)
                {
                    cueRainAmbience.xCue.SetVariable("Volume", 80f);
                }
            }

            // Axe flight: 18 px per frame toward a fixed point on the mast, leaving ghost images
            // behind.
            if (iDalbedexCutsceneState == 1)
            {
                Vector2 v2Target = new Vector2(547, 243);
                Vector2 v2Dir = Utility.Normalize(v2Target - xAxeInCutscene.xTransform.v2Pos);
                float fSpeed = 18;
                float fDistance = Vector2.Distance(v2Target, xAxeInCutscene.xTransform.v2Pos);

                // The camera is redirected only after the axe comes back within 100 px of the
                // 640-wide view.
                if (xAxeInCutscene.xTransform.v2Pos.X < (640 + 100))
                {
                    CAS.Camera.OverrideViewPort(new Vector2(775, 259), 14);
                    xAxeInCutscene.xRenderComponent.fVirtualHeight = 200f;
                }

                // Each player still on animation 1 switches to 3 once the axe has passed 20 px to
                // their left. Only the local player also gets an exclamation emote.
                // IgnoreIfPlaying keeps this from restarting the animation on later frames.
                foreach (PlayerView pvTemp in Program.game.dixPlayers.Values)
                {
                    if (pvTemp.xEntity.xRenderComponent.iActiveAnimation == 1)
                    {
                        if (xAxeInCutscene.xTransform.v2Pos.X < pvTemp.xEntity.xTransform.v2Pos.X - 20)
                        {
                            pvTemp.xEntity.xRenderComponent.SwitchAnimation(3, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                            
                            if (CAS.LocalPlayer == pvTemp)
                            {
                                Program.game._EffectMaster_AddEffect(new SortedAnimated(pvTemp.xEntity.xTransform.v2Pos + new Vector2(3, -26), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation));
                            }
                        }
                    }
                }

                // Arrival counts when the axe is within one step, so it never overshoots. It is
                // then snapped exactly to the target.
                if (fDistance <= fSpeed)
                {
                    // Ends the flight and clears bBreak, which lets the cutscene continue.
                    iDalbedexCutsceneState = 0;
                    iDalbedexCutsceneCounter = 0;
                    Program.game.xCutsceneMaster.bBreak = false;
                    xAxeInCutscene.xTransform.v2Pos = v2Target;
                    CAS.Camera.SetShake(50);
                    
                    // Switches the axe to its stuck-in-the-mast animation.
                    xAxeInCutscene.xRenderComponent.AsAnimated().SwitchAnimation(1);

                    // Four debris pieces at fixed points around the impact, each starting 50 units
                    // up.
                    CreateDebris(new Vector2(542, 289), new Vector2(0.3f, 0.5f), 50);
                    CreateDebris(new Vector2(538, 293), new Vector2(0.5f, 0.4f), 50);
                    CreateDebris(new Vector2(549, 288), new Vector2(0.2f, 0.3f), 50);
                    CreateDebris(new Vector2(554, 285), new Vector2(0.4f, 0.1f), 50);

                    Program.game.xSoundSystem.PlayCue("Dalbedex_ThrowAxe_MastImpact", xAxeInCutscene.xTransform);
                }
                else
                {
                    // A ghost image is added at the old position before the move, which produces
                    // the trail.
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xAxeInCutscene.xTransform.v2Pos, xAxeInCutscene.xRenderComponent, Color.White, 0.03f, 0.7f));
                    xAxeInCutscene.xTransform.v2Pos += v2Dir * fSpeed;
                }
            }
            else if (iDalbedexCutsceneState == 2)
            {
                //Spinning
                int iFrequency = 3;
                // Values for frames 1–59: a wisp every 3 frames at speed 1.
                float fSpeed = 1;
                float fAlpha = 0.25f;
                float fScale = 0.8f;

                // At frame 60 the axe animation steps up, the camera shakes and two debris pieces
                // fall.
                if (iDalbedexCutsceneCounter == 60)
                {
                    xAxeInCutscene.xRenderComponent.AsAnimated().SwitchAnimation(2);
                    CAS.Camera.SetShake(30);

                    CreateDebris(new Vector2(538, 293), new Vector2(0.5f, 0.4f), 50);
                    CreateDebris(new Vector2(549, 288), new Vector2(0.2f, 0.3f), 50);
                }
                
                // From frame 60: a wisp every 2 frames at speed 2, slightly brighter and larger.
                if (iDalbedexCutsceneCounter >= 60)
                {
                    iFrequency = 2;
                    fSpeed = 2;
                    fAlpha = 0.35f;
                    fScale = 0.82f;
                }

                // At frame 100 the axe steps up again and every player switches to animation 3,
                // whatever they were playing.
                if (iDalbedexCutsceneCounter == 100)
                {
                    xAxeInCutscene.xRenderComponent.AsAnimated().SwitchAnimation(4);
                    CAS.Camera.SetShake(40);

                    CreateDebris(new Vector2(542, 289), new Vector2(0.3f, 0.5f), 50);
                    CreateDebris(new Vector2(554, 285), new Vector2(0.4f, 0.1f), 50);

                    foreach (PlayerView pvTemp in Program.game.dixPlayers.Values)
                    {
                        pvTemp.xEntity.xRenderComponent.SwitchAnimation(3, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }

                // From frame 100: a wisp every frame at 4.5 px per frame.
                if (iDalbedexCutsceneCounter >= 100)
                {
                    iFrequency = 1;
                    fSpeed = 4.5f;
                    fAlpha = 0.4f;
                    fScale = 0.86f;
                }

                // Each wisp starts at the axe, 0–17 px higher, and moves in a straight line toward
                // the boss's position at spawn time. Its velocity is not updated afterwards.
                if (iDalbedexCutsceneCounter % iFrequency == 0)
                {
                    Vector2 v2Pos = xAxeInCutscene.xTransform.v2Pos + new Vector2(0, -CAS.RandomInVisual.Next(18));
                    _Effect_MovingAnimated effWisp = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos,
                        SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall,
                        Utility.Normalize(xDalbedex.xTransform.v2Pos - v2Pos) * fSpeed, 100));
                    effWisp.xRenderComponent.fVirtualHeight = 1000f;
                    effWisp.xRenderComponent.fAlpha = fAlpha;
                    effWisp.xRenderComponent.fScale = fScale;
                }

                // At frame 140 the mast breaks: the state moves to 3 and the counter resets.
                if (iDalbedexCutsceneCounter == 140)
                {
                    xAxeInCutscene.xRenderComponent.AsAnimated().SwitchAnimation(6);
                    // The axe's render component now shares the flying mast's transform, so the
                    // axe is drawn riding the mast. Its own transform is left behind, and state 3
                    // restores it on arrival.
                    xAxeInCutscene.xRenderComponent.xTransform = xFlyingMast.xTransform;

                    iDalbedexCutsceneCounter = 0;
                    iDalbedexCutsceneState = 3;

                    CAS.Camera.SetShake(74);

                    CreateDebris(new Vector2(542, 289), new Vector2(0.3f, 0.5f), 50);
                    CreateDebris(new Vector2(538, 293), new Vector2(0.5f, 0.4f), 50);
                    CreateDebris(new Vector2(549, 288), new Vector2(0.2f, 0.3f), 50);
                    CreateDebris(new Vector2(554, 285), new Vector2(0.4f, 0.1f), 50);

                    // The middle mast piece is hidden and the flying copy shown in the same frame,
                    // so the swap is seamless.
                    xMastMid.xRenderComponent.fAlpha = 0f;
                    xFlyingMast.xRenderComponent.fAlpha = 1f;

                    // Both start tilted 35°; state 3 straightens them.
                    xFlyingMast.xRenderComponent.fRotation = xAxeInCutscene.xRenderComponent.fRotation = MathHelper.ToRadians(35);
                }
            }
            else if (iDalbedexCutsceneState == 3)
            {
                // The top piece falls with growing speed: the drop per frame equals counter × 0.5.
                // Frame 10 moves it 5 px, and after 10 frames it has fallen 27.5 px in all.
                xMastTop.xTransform.v2Pos.Y += iDalbedexCutsceneCounter * 0.5f;
                xMastTop.xRenderComponent.fRotation -= 0.02f;

                float fRotateDuration = 8;
                // The tilt eases linearly from 35° to 0 over 8 frames. The first frame in this
                // state has counter 1 (about 30.6°), and frame 4 gives 17.5°.
                if (iDalbedexCutsceneCounter <= fRotateDuration)
                {
                    xFlyingMast.xRenderComponent.fRotation = xAxeInCutscene.xRenderComponent.fRotation =
                        MathHelper.ToRadians(35) * (1f - (iDalbedexCutsceneCounter / fRotateDuration));
                }


                // The camera follows once the mast is past x = 700.
                if (xFlyingMast.xTransform.v2Pos.X > 700)
                {
                    CAS.Camera.OverrideViewPort(new Vector2(937, 259), 12);
                }

                // Players showing animation 3 switch to 5019 once the mast passes their x
                // position.
                foreach (PlayerView pvTemp in Program.game.dixPlayers.Values)
                {
                    if (pvTemp.xEntity.xRenderComponent.iActiveAnimation == 3)
                    {
                        if (xFlyingMast.xTransform.v2Pos.X > pvTemp.xEntity.xTransform.v2Pos.X)
                        {
                            pvTemp.xEntity.xRenderComponent.SwitchAnimation(5019, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }
                }

                // Aim point is 12 px above the boss; the mast flies at 12 px per frame.
                Vector2 v2Target = xDalbedex.xTransform.v2Pos + new Vector2(0, -12);
                Vector2 v2Dir = Utility.Normalize(v2Target - xFlyingMast.xTransform.v2Pos);
                float fSpeed = 12;
                float fDistance = Vector2.Distance(v2Target, xFlyingMast.xTransform.v2Pos);
                // Within one step the mast has arrived. The boss changes animation, the battle
                // song starts, and the state moves to 4.
                if (fDistance <= fSpeed)
                {
                    xDalbedex.xRenderComponent.SwitchAnimation(1315);

                    iDalbedexCutsceneState = 4;
                    iDalbedexCutsceneCounter = 0;
                    CAS.SoundSystem.PlaySong("DalbedexBattle", false);
                    // The flying mast now shares the boss's transform, so it moves with him during
                    // state 4's push. The -25 offset draws it above his origin.
                    xFlyingMast.xRenderComponent.xTransform = 
                        xFlyingMast.xTransform = xDalbedex.xTransform;
                    xFlyingMast.xRenderComponent.v2OffsetRenderPos.Y = -25;

                    // The axe's render component still references the mast's previous transform
                    // object, so this copies the axe's last drawn position into its own transform
                    // before reattaching. Without the copy, the axe would jump back to where state
                    // 2 left it.
                    xAxeInCutscene.xTransform.v2Pos = xAxeInCutscene.xRenderComponent.xTransform.v2Pos;
                    xAxeInCutscene.xRenderComponent.xTransform = xAxeInCutscene.xTransform;
                    xAxeInCutscene.xRenderComponent.AsAnimated().SwitchAnimation(7);

                    // The axe then arcs from the boss to 66 px right and 9 px down.
                    Program.game._EntityMaster_AddWatcher(new WhateverFlyingInArcWatcher(xAxeInCutscene, xDalbedex.xTransform.v2Pos, xDalbedex.xTransform.v2Pos + new Vector2(66, 9), 
                        100, 60, 8, 1f, 47), true);
                }
                else
                {
                    // The ghost image comes before the move, as in state 1.
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xFlyingMast.xTransform.v2Pos, xFlyingMast.xRenderComponent, Color.White, 0.03f, 0.4f));
                    xFlyingMast.xTransform.v2Pos += v2Dir * fSpeed;
                }
            }
            else if (iDalbedexCutsceneState == 4)
            {
                // For 59 frames the boss slides right with a linearly falling speed of (6 -
                // counter/10) × 0.4 px. That is 2.36 px on frame 1 and 0.04 px on frame 59, about
                // 70.8 px in total, with a smoke puff near him each frame.
                if (iDalbedexCutsceneCounter < 60)
                {
                    float fSpeed = 6 - iDalbedexCutsceneCounter / 10f;
                    xDalbedex.xTransform.v2Pos.X += fSpeed * 0.4f;
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xDalbedex.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 4, 
                        SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke));
                }

                // Frame 90 ends the state and clears bBreak. The counter is not reset here.
                if (iDalbedexCutsceneCounter == 90)
                {
                    iDalbedexCutsceneState = 0;
                    Program.game.xCutsceneMaster.bBreak = false;
                }
            }
            else if (iDalbedexCutsceneState == 10)
            {
                // Small hand-timed jolts to the mast drawn on the boss: +3, +1, -2, -4 px at
                // frames 4, 16, 24 and 28, for a net rise of 2 px.
                if (iDalbedexCutsceneCounter == 4)
                {
                    xFlyingMast.xRenderComponent.v2OffsetRenderPos.Y += 3;
                }
                if (iDalbedexCutsceneCounter == 16)
                {
                    xFlyingMast.xRenderComponent.v2OffsetRenderPos.Y += 1;
                }
                if (iDalbedexCutsceneCounter == 24)
                {
                    xFlyingMast.xRenderComponent.v2OffsetRenderPos.Y -= 2;
                }
                if (iDalbedexCutsceneCounter == 28)
                {
                    xFlyingMast.xRenderComponent.v2OffsetRenderPos.Y -= 4;
                }
                // At frame 31 the mast gets a fresh transform at its current position. This stops
                // it sharing the boss's transform, so state 11 can fling it without moving him.
                if (iDalbedexCutsceneCounter == 31)
                {
                    iDalbedexCutsceneState = 11;
                    iDalbedexCutsceneCounter = 0;
                    xFlyingMast.xTransform =
                        xFlyingMast.xRenderComponent.xTransform = 
                        new TransformComponent(xFlyingMast.xTransform.v2Pos);
                }
            }
            else if (iDalbedexCutsceneState == 11)
            {
                // The mast flies up-left through its draw offset only: 10 px up, 3 px left and
                // 0.015 rad of rotation per frame. Its transform does not move.
                xFlyingMast.xRenderComponent.v2OffsetRenderPos.Y -= 10;
                xFlyingMast.xRenderComponent.v2OffsetRenderPos.X -= 3;
                xFlyingMast.xRenderComponent.fRotation -= 0.015f;

                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xFlyingMast.xTransform.v2Pos, xFlyingMast.xRenderComponent, Color.White, 0.03f, 0.2f));

                // After 40 frames the offset is 400 px up and 120 px left. The blockade is then
                // moved to x = 742 so state 21 can slide it back in.
                if (iDalbedexCutsceneCounter == 40)
                {
                    iDalbedexCutsceneState = 21;
                    iDalbedexCutsceneCounter = 0;
                    xBlockingMast.xTransform.v2Pos.X = 742;
                }
            }
            else if (iDalbedexCutsceneState == 20)
            {
                // Frame 48 flags the axe for destruction and clears bBreak. The state stays 20
                // until an instruction changes it.
                if (iDalbedexCutsceneCounter == 48)
                {
                    xAxeInCutscene.bToBeDestroyed = true;
                    Program.game.xCutsceneMaster.bBreak = false;
                }
            }
            else if (iDalbedexCutsceneState == 21)
            {
                
                float fDuration = 20;
                // The drop offset runs linearly from -340 to 0 over 20 frames: -323 on frame 1,
                // -170 on frame 10 and 0 on frame 20. Meanwhile the blockade slides 2 px left per
                // frame, from 742 to 702.
                xBlockingMast.xRenderComponent.v2OffsetRenderPos.Y = -340 + 340 * (iDalbedexCutsceneCounter / fDuration);
                xBlockingMast.xTransform.v2Pos.X -= 2;

                //Ghost image
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBlockingMast.xTransform.v2Pos, xBlockingMast.xRenderComponent, Color.White, 0.03f, 0.2f));

                // The counter is compared with (int)fDuration, so the landing fires exactly on
                // frame 20: shake, state 22, and bBreak cleared.
                if (iDalbedexCutsceneCounter == (int)fDuration)
                {
                    CAS.Camera.SetShake(55);
                    iDalbedexCutsceneState = 22;
                    iDalbedexCutsceneCounter = 0;
                    Program.game.xCutsceneMaster.bBreak = false;
                }
            }
            else if (iDalbedexCutsceneState == 22)
            {
                // The same decelerating slide as state 4 (about 70.8 px over 59 frames), but to
                // the left. After frame 59 nothing else happens until an instruction changes the
                // state.
                if (iDalbedexCutsceneCounter < 60)
                {
                    float fSpeed = 6 - iDalbedexCutsceneCounter / 10f;
                    xBlockingMast.xTransform.v2Pos.X -= fSpeed * 0.4f;

                    // Each frame adds 10 smoke puffs along a 176 px column beside the mast,
                    // starting 171 px above its base.
                    for (int i = 0; i < 10; i++)
                    {
                        float fHeight = 176;
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(xBlockingMast.xTransform.v2Pos + new Vector2(30, -171) + new Vector2(0, (float)CAS.RandomInVisual.NextDouble() * fHeight),
                            SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke));
                    }
                }
            }

            // The heartbeat interval is 120 + 15 × state frames: 135 frames for state 1 and 150
            // for state 2. The counter restarts at 1, not 0, so after the first beat later beats
            // come one frame sooner (134 for state 1).
            if (iHeartBeatState > 0)
            {
                if (++iHeartBeatCounter >= 120 + 15 * iHeartBeatState)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("Dalbedex_End_HeartBeat");
                    iHeartBeatCounter = 1;
                }
            }

            {//Last Hit Cutscene
                // Braazlet flies left at 16 px per frame, spinning 0.25 rad per frame, with two
                // ghost images half a step apart.
                if (iDalbedexCutsceneState == 100)
                {
                    float fSpeed = 16;
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBraazlet.xTransform.v2Pos, xBraazlet.xRenderComponent,
                        Color.White, 0.03f, 0.45f));
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBraazlet.xTransform.v2Pos + new Vector2(fSpeed/2, 0), xBraazlet.xRenderComponent,
                        Color.White, 0.03f, 0.45f));
                    xBraazlet.xTransform.v2Pos.X -= fSpeed;
                    xBraazlet.xRenderComponent.fRotation += 0.25f;

                    //Players animations
                    foreach (PlayerView pvTemp in Program.game.dixPlayers.Values)
                    {
                        // Each player is switched to animation 3 once Braazlet passes them.
                        // IgnoreIfPlaying keeps this from restarting the animation every frame.
                        if (xBraazlet.xTransform.v2Pos.X < pvTemp.xEntity.xTransform.v2Pos.X)
                        {
                            pvTemp.xEntity.xRenderComponent.SwitchAnimation(3, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }

                    // The named NPC only reacts if it is on animation 1 when Braazlet passes it.
                    NPC npcBag = CAS.GetNamedEntity(NPCCodex.NPCTypes.MrBag) as NPC;
                    if (npcBag.xRenderComponent.iActiveAnimation == 1)
                    {
                        if (xBraazlet.xTransform.v2Pos.X < npcBag.xTransform.v2Pos.X)
                        {
                            npcBag.xRenderComponent.SwitchAnimation(15);
                        }
                    }

                    // Past x = 655 (1024 - 369) the hit registers: shake, song stop, particle
                    // burst, and the HP bar breaks to stage 2.
                    if (xBraazlet.xTransform.v2Pos.X < 1024 - 369)
                    {
                        CAS.Camera.SetShake(30);
                        Program.game.xSoundSystem.StopSong(140);

                        //VFX
                        for (int i = 0; i < 3; i++)
                        {

                            // Three star-and-heart pairs burst outward at speeds 2 and 3.
                            // bMoveOffsetNotPosition, together with copying Braazlet's draw
                            // offset, makes them start where Braazlet is drawn rather than at its
                            // ground position.
                            _Effect_MovingAnimated mafxStar = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xBraazlet.xTransform.v2Pos,
                                SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterA_Star,
                            Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2, 20, 4, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
                            mafxStar.bMoveOffsetNotPosition = true;
                            mafxStar.xRenderComponent.v2OffsetRenderPos = xBraazlet.xRenderComponent.v2OffsetRenderPos;


                            _Effect_MovingAnimated mafx = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xBraazlet.xTransform.v2Pos,
                                SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterB_Heart,
                            Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3, 20, 4, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
                            mafx.bMoveOffsetNotPosition = true;
                            mafx.xRenderComponent.v2OffsetRenderPos = xBraazlet.xRenderComponent.v2OffsetRenderPos;
                        }

                        iDalbedexCutsceneState = 101;
                        iDalbedexCutsceneCounter = 0;
                        // HP bar stage 2. The three crack effects at x = 182 (141 + 41) sit left
                        // of the stage 1 cracks made by instruction 7 at x = 199.
                        DalbedexBossHPRenderComponent lukebhrc = (DalbedexBossHPRenderComponent)((Boss)xDalbedex).xHPRenderComponent;
                        lukebhrc.iHPBarState = 2;
                        lukebhrc.SpawnCrackEffects(new Vector2(141 + 41, 11));
                        lukebhrc.SpawnCrackEffects(new Vector2(141 + 41, 11));
                        lukebhrc.SpawnCrackEffects(new Vector2(141 + 41, 11));
                        lukebhrc.SpawnBarPiece(2);
                        lukebhrc.iShaker = 120;

                        Program.game.xSoundSystem.PlayInterfaceCue("Dalbedex_End_HPBarBreakP1");
                    }
                }
                else if (iDalbedexCutsceneState == 101)
                {
                    //Fly away (+)
                    const float fX = 1;
                    const float fY = 9;

                    // Braazlet moves 1 px right and 9 px up in draw offset per frame, spinning 0.7
                    // rad per frame, with a pink trail.
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBraazlet.xTransform.v2Pos, xBraazlet.xRenderComponent,
                        Color.Pink, 0.03f, 0.65f));
                    // (fX, -fY)/2 is (0.5, -4.5), so subtracting it puts the second ghost half a
                    // step back along the path.
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBraazlet.xTransform.v2Pos - new Vector2(fX, -fY)/2, xBraazlet.xRenderComponent,
                        Color.Pink, 0.03f, 0.6f));
                    
                    xBraazlet.xTransform.v2Pos.X += fX;
                    xBraazlet.xRenderComponent.v2OffsetRenderPos.Y -= fY;
                    xBraazlet.xRenderComponent.fRotation += 0.7f;

                    // The shadow shrinks and fades as Braazlet rises.
                    rcBraazletShadow.fScale -= 0.005f;
                    rcBraazletShadow.fAlpha -= 0.02f;

                    //Disappear after going away
                    if (xBraazlet.xRenderComponent.v2OffsetRenderPos.Y < -300)
                    {
                        iDalbedexCutsceneCounter = 0;
                        iDalbedexCutsceneState = 0;
                    }
                }
                else if (iDalbedexCutsceneState == 110)
                {
                    // The main character runs right at 2 px per frame for 20 frames (40 px). The
                    // animation switch is repeated every frame, but IgnoreIfPlaying keeps it from
                    // restarting.
                    PlayerView pvTemp = Program.game.xGameSessionData.xMainCharacter;
                    pvTemp.xEntity.xRenderComponent.SwitchAnimation(5, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                    pvTemp.xEntity.xTransform.v2Pos.X += 2;
                    if (iDalbedexCutsceneCounter == 20)
                    {
                        iDalbedexCutsceneCounter = 0;
                        iDalbedexCutsceneState = 111;
                        pvTemp.xEntity.xRenderComponent.SwitchAnimation(5030, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
                else if (iDalbedexCutsceneState == 111)
                {
                    PlayerView pvTemp = Program.game.xGameSessionData.xMainCharacter;

                    float fDuration = 16;
                    // Speed falls linearly from 2 to 0 over 16 frames: 1 px on frame 8, about 15
                    // px in total.
                    float fSpeed = 2 - 2 * (iDalbedexCutsceneCounter / fDuration);
                    pvTemp.xEntity.xTransform.v2Pos.X += fSpeed;
                    // The counter is an int compared with a float; 16 is exact, so the test fires
                    // on frame 16. The boss is hidden and bBreak cleared.
                    if (iDalbedexCutsceneCounter == fDuration)
                    {
                        xDalbedex.xRenderComponent.fAlpha = 0f;
                        iDalbedexCutsceneState = 0;
                        Program.game.xCutsceneMaster.bBreak = false;
                    }
                }
                else if (iDalbedexCutsceneState == 120)
                {
                    // The shadow grows from instruction 12's 0.05 by 0.05 per frame until it
                    // reaches 0.5.
                    if (rcBraazletShadow.fScale < 0.5f)
                    {
                        rcBraazletShadow.fScale += 0.05f;
                        rcBraazletShadow.fAlpha += 0.05f;
                    }

                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBraazlet.xTransform.v2Pos, 
                        xBraazlet.xRenderComponent,
                        Color.White, 0.03f, 0.3f));

                    // Braazlet falls 12 px per frame from instruction 12's -300 offset. The offset
                    // reaches exactly 0 on frame 25, which is not above 0, so the landing fires on
                    // frame 26 and the offset is clamped back to 0.
                    xBraazlet.xRenderComponent.v2OffsetRenderPos.Y += 12;
                    xBraazlet.xTransform.v2Pos.X += 0.5f;
                    xBraazlet.xRenderComponent.fRotation += 0.5f;

                    if (xBraazlet.xRenderComponent.v2OffsetRenderPos.Y > 0)
                    {
                        xBraazlet.xRenderComponent.v2OffsetRenderPos.Y = 0;
                        CAS.Camera.SetShake(30);

                        NPC npcBag = CAS.GetNamedEntity(NPCCodex.NPCTypes.MrBag) as NPC;
                        npcBag.xRenderComponent.SwitchAnimation(15);
                        // On landing, the rain goes back toward 70. Both black overlays fade from
                        // their current alpha over 30 frames, the NPC reacts with an exclamation,
                        // and the shadow is fixed at 0.5.
                        Program.game._EntityMaster_AddWatcher(new GraduallyChangeVolumeInCueWatcher(cueRainAmbience, 70, 0.01f), true);
                        
                        Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(rcBlackness, 30, rcBlackness.fAlpha, 0), true);
                        Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(rcBlackness2, 30, rcBlackness2.fAlpha, 0), true);

                        Program.game._EffectMaster_AddEffect(new SortedAnimated(npcBag.xTransform.v2Pos + new Vector2(0, -22), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation));

                        rcBraazletShadow.fScale = 0.5f;
                        rcBraazletShadow.fAlpha = 0.5f;

                        // Moves to the bounce states and clears bBreak, so the cutscene goes on
                        // while Braazlet settles.
                        iDalbedexCutsceneState = 121;
                        iDalbedexCutsceneCounter = 0;

                        Program.game.xCutsceneMaster.bBreak = false;

                        //VFX
                        for (int i = 0; i < 3; i++)
                        {

                            _Effect_MovingAnimated mafxStar = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xBraazlet.xTransform.v2Pos,
                                SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterA_Star,
                            Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2, 20, 4, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
                            mafxStar.bMoveOffsetNotPosition = true;
                            mafxStar.xRenderComponent.v2OffsetRenderPos = xBraazlet.xRenderComponent.v2OffsetRenderPos;


                            _Effect_MovingAnimated mafx = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xBraazlet.xTransform.v2Pos,
                                SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterB_Heart,
                            Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3, 20, 4, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
                            mafx.bMoveOffsetNotPosition = true;
                            mafx.xRenderComponent.v2OffsetRenderPos = xBraazlet.xRenderComponent.v2OffsetRenderPos;
                        }
                    }
                }
                else if (iDalbedexCutsceneState >= 121 && iDalbedexCutsceneState < 124)
                {
                    // Three bounces with iSpeed 1, 2 and 3. Height is 40, 20 and 0 px (state 123
                    // is flat), rotation 0.4, 0.2 and 0.133 rad per frame, with a steady drift of
                    // 1 px right per frame.
                    int iSpeed = iDalbedexCutsceneState - 120;
                    float fAmount = 40f / iSpeed;
                    xBraazlet.xRenderComponent.fRotation += 0.4f / iSpeed;
                    xBraazlet.xTransform.v2Pos.X += 1;
                    // Integer division gives durations of 60, 30 and 20 frames.
                    float fCounterFactor = 60 / iSpeed;

                    if (iDalbedexCutsceneState == 123)
                    {
                        fAmount = 0;
                    }

                    // The height curve comes from Percent_RealAndragrad of the progress fraction,
                    // scaled by fAmount and lifted 2 px. With fAmount 0 the offset stays at -2.
                    xBraazlet.xRenderComponent.v2OffsetRenderPos.Y = -Utility.Percent_RealAndragrad(iDalbedexCutsceneCounter / fCounterFactor) * fAmount - 2;

                    // Each bounce ends when the counter equals its duration exactly. Every
                    // duration is a whole number, so the float comparison is met.
                    if (iDalbedexCutsceneCounter == fCounterFactor)
                    {
                        iDalbedexCutsceneCounter = 0;
                        // 121 and 122 move on to the next bounce state, and 123 goes on to 125.
                        if (iDalbedexCutsceneState <= 122)
                        {
                            iDalbedexCutsceneState++;
                        }
                        else
                        {
                            iDalbedexCutsceneState = 125;
                        }
                    }
                }
                else if (iDalbedexCutsceneState == 125)
                {
                    int iFrameDur = 40;
                    // The drift and spin slow linearly to zero over 40 frames. Frame 20 moves 0.5
                    // px and turns 0.065 rad; frame 40 ends in state 0.
                    xBraazlet.xTransform.v2Pos.X += 1f - (1f * (iDalbedexCutsceneCounter / (float)iFrameDur));
                    xBraazlet.xRenderComponent.fRotation += 0.13f * (1f - (iDalbedexCutsceneCounter / (float)iFrameDur));

                    if (iDalbedexCutsceneCounter == iFrameDur)
                    {
                        iDalbedexCutsceneState = 0;
                        iDalbedexCutsceneCounter = 0;
                    }
                }
                else if (iDalbedexCutsceneState == 130)
                {
                    // Fixed timeline from the counter: sound cue at 67, upset emote at 89,
                    // Braazlet and shadow hidden at 97, NPC animation and cue at 157, reappearance
                    // at 356.
                    const int iFrames = 97;

                    if (iDalbedexCutsceneCounter == iFrames - 30)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Dalbedex_End_BagHulkSmashP2");
                    }

                    if (iDalbedexCutsceneCounter == iFrames - 8)
                    {
                        SortedAnimated emote = Program.game._EffectMaster_AddEffect(new SortedAnimated(xBraazlet.xTransform.v2Pos + new Vector2(2, -7), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Upset));
                        emote.xRenderComponent.AsAnimated().fAnimationTimeWarp = 1.6f;
                    }

                    if (iDalbedexCutsceneCounter == iFrames)
                    {
                        xBraazlet.xRenderComponent.fAlpha = 0f;
                        rcBraazletShadow.fAlpha = 0f;
                    }

                    if (iDalbedexCutsceneCounter == iFrames + 60)
                    {
                        (CAS.GetNamedEntity(NPCCodex.NPCTypes.MrBag) as NPC).xRenderComponent.SwitchAnimation(111);
                        Program.game.xSoundSystem.PlayInterfaceCue("Dalbedex_End_BagHulkSmashP3");
                    }

                    if (iDalbedexCutsceneCounter == iFrames + 259)
                    {
                        // Braazlet reappears 37 px right of the NPC. The counter is set to 4, so
                        // state 131 first runs with counter 5.
                        xBraazlet.xTransform.v2Pos.X = CAS.GetNamedEntity(NPCCodex.NPCTypes.MrBag).xTransform.v2Pos.X + 37;
                        iDalbedexCutsceneState = 131;
                        iDalbedexCutsceneCounter = 4;
                        xBraazlet.xRenderComponent.fAlpha = 1;
                        rcBraazletShadow.fAlpha = 0.5f;
                    }
                }
                else if (iDalbedexCutsceneState == 131)
                {
                    const int iDuration = 60;
                    const float fHeight = 45;

                    // The hop height comes from Percent_RealAndragrad of counter/60, scaled to 45
                    // px above the ground. The state has no exit of its own, so it lasts until an
                    // instruction replaces it.
                    float fPerc = Utility.Percent_RealAndragrad(iDalbedexCutsceneCounter / (float)iDuration);
                    xBraazlet.xRenderComponent.fRotation += 0.25f;
                    
                    // Releases the cutscene 10 frames in, while Braazlet keeps hopping and
                    // spinning.
                    if (iDalbedexCutsceneCounter == 10)
                    {
                        Program.game.xCutsceneMaster.bBreak = false;
                    }

                    xBraazlet.xRenderComponent.v2OffsetRenderPos.Y = fPerc * -fHeight;
                }
                else if (iDalbedexCutsceneState == 140)
                {
                    // Darkens both overlays at different rates: about 100 frames for each to reach
                    // its cap, 0.7 for the lower one and 0.25 for the upper. After that the state
                    // idles.
                    if (rcBlackness.fAlpha < 0.7f)
                    {
                        rcBlackness.fAlpha += 0.007f;
                    }
                    if (rcBlackness2.fAlpha < 0.25f)
                    {
                        rcBlackness2.fAlpha += 0.0025f;
                    }
                }
                else if (iDalbedexCutsceneState == 150)
                {
                    const int iMaxFrames = 28;
                    // Braazlet fades linearly over 28 frames (0.5 at frame 14), then the state
                    // returns to 0.
                    xBraazlet.xRenderComponent.fAlpha = 1 - iDalbedexCutsceneCounter / (float)iMaxFrames;
                    if (iDalbedexCutsceneCounter == iMaxFrames)
                    {
                        iDalbedexCutsceneState = 0;
                    }
                }
            }

            {//Last hit cutscene
                // Glitter rising from around the boss; it runs until instruction 18 or another
                // instruction replaces the state.
                if (iDalbedexCutsceneState == 1000)
                {
                    // The first 11 frames show nothing. The early return is safe only because this
                    // is the last block in Update.
                    if (iDalbedexCutsceneCounter < 12)
                    {
                        return;
                    }

                    // Up to frame 49, one particle every 10 frames (frames 20, 30, 40),
                    // alternating between two colours. Each spawns 12 px either side of the boss
                    // and 2–5 px below. The upward speed grows with the counter: frame 20 gives -1
                    // plus 0–1.
                    if (iDalbedexCutsceneCounter < 50)
                    {
                        if (iDalbedexCutsceneCounter % 20 == 0)
                        {
                            Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xDalbedex.xTransform.v2Pos + new Vector2(-12 + CAS.RandomInVisual.Next(24), 2 + CAS.RandomInVisual.Next(4)), 
                                SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva,
                            new Vector2(0, -0.5f - (iDalbedexCutsceneCounter / 40f) + (float)(CAS.RandomInVisual.NextDouble() * 1)), 30, 6, 0.94f, RenderMaster.SubRenderLayer.AboveSorted));
                        }
                        if (iDalbedexCutsceneCounter % 20 == 10)
                        {
                            Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xDalbedex.xTransform.v2Pos + new Vector2(-12 + CAS.RandomInVisual.Next(24), 2 + CAS.RandomInVisual.Next(4)),
                                SortedAnimated.SortedAnimatedEffects.Glitter_Small_Summer,
                            new Vector2(0, -0.5f - (iDalbedexCutsceneCounter / 40f) + (float)(CAS.RandomInVisual.NextDouble() * 1)), 30, 6, 0.94f, RenderMaster.SubRenderLayer.AboveSorted));
                        }
                    }
                    else
                    {
                        // From frame 50 the rate doubles to one particle every 6 frames,
                        // alternating colours on multiples of 12 and 6 past them. Each rises at 2
                        // minus 0–1 px per frame, at 1.2× scale.
                        if (iDalbedexCutsceneCounter % 12 == 0)
                        {
                            _Effect_MovingAnimated mafx = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xDalbedex.xTransform.v2Pos + new Vector2(-12 + CAS.RandomInVisual.Next(24), 2 + CAS.RandomInVisual.Next(4)),
                                SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva,
                            new Vector2(0, -2 + (float)(CAS.RandomInVisual.NextDouble() * 1)), 30, 6, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
                            mafx.xRenderComponent.fScale = 1.2f;
                        }
                        if (iDalbedexCutsceneCounter % 12 == 6)
                        {
                            _Effect_MovingAnimated mafx = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xDalbedex.xTransform.v2Pos + new Vector2(-12 + CAS.RandomInVisual.Next(24), 2 + CAS.RandomInVisual.Next(4)),
                                SortedAnimated.SortedAnimatedEffects.Glitter_Small_Summer,
                            new Vector2(0, -2 + (float)(CAS.RandomInVisual.NextDouble() * 1)), 30, 6, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
                            mafx.xRenderComponent.fScale = 1.2f;
                        }
                    }
                }   
            }
        }

        /// <summary>
        /// Entry point for cutscene scripts. byInstructionID picks one action; IDs with no branch
        /// do nothing. Most set up objects and then set iDalbedexCutsceneState with a zeroed
        /// counter so Update plays the matching animation.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {//Last stage of death
                ((DalbedexBattleAI)xDalbedex.xBehaviour).EnterLastStageOfDeath();
            }
            else if (byInstructionID == 1)
            {//Boss battle 2 heals Dalbedex
                // A second call is ignored, so the heal and stat changes apply only once.
                if (bDalbedexHasBeenHealed)
                {
                    return;
                }

                bDalbedexHasBeenHealed = true;
                // Heals a third of max HP, using integer division: 1000 max HP heals 333.
                Program.game._Enemy_Heal(xDalbedex, xDalbedex.xBaseStats.iMaxHP / 3);
                xDalbedex.xBaseStats.fDamageResistance = 2f;

                Vector2 v2HealCenter = xDalbedex.xTransform.v2Pos + new Vector2(-3, 0);
                Program.game._EffectMaster_AddEffect(new SortedAnimated(v2HealCenter, SortedAnimated.SortedAnimatedEffects._SpellEffects_Light_HealRegenGlimmer)).xRenderComponent.fVirtualHeight = 2f;
                Program.game._EffectMaster_AddEffect(new SortedAnimated(v2HealCenter, SortedAnimated.SortedAnimatedEffects._SpellEffects_Light_HealPillarFront)).xRenderComponent.fVirtualHeight = 1f;
                Program.game._EffectMaster_AddEffect(new SortedAnimated(v2HealCenter, SortedAnimated.SortedAnimatedEffects._SpellEffects_Light_HealPillarBack)).xRenderComponent.fVirtualHeight = -2f;

                // The resistance set above is doubled from 2 to 4 when DifficultySetting is below
                // 3.
                if (CAS.DifficultySetting < 3)
                {
                    xDalbedex.xBaseStats.fDamageResistance = 4f;
                }

                // HP floor 0.22 is set, and the berserk threshold is taken from HP after the heal,
                // so the threshold includes the healed amount.
                xDalbedex.xBaseStats.fHPCantGoBelow = 0.22f;
                ((DalbedexBattleAI)xDalbedex.xBehaviour).iHPAtBerserk = xDalbedex.xBaseStats.iHP;

                xDalbedex.xBaseStats.bDamageIneffective = false;
                // Ends any running state without resetting the counter.
                iDalbedexCutsceneState = 0;
            }
            else if (byInstructionID == 2)
            {//Last hit throws axe
                // Builds the thrown axe with nine animations (keys 0–8) and starts state 1.
                iDalbedexCutsceneState = 1;
                iDalbedexCutsceneCounter = 0;

                Dictionary<ushort, Animation> dictAnimations = new Dictionary<ushort, Animation>();
                dictAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/IntroScene/AxeSpin"), new Vector2(23, 25), 2, 4, 46, 50, 0, 0, 20);
                dictAnimations[0].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                
                dictAnimations[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/IntroScene/AxeStuck"), new Vector2(32, 28), 4, 6, 50, 46, 0, 0, 20, Animation.LoopSettings.Clamp);
                // Animations 2–5 jump to a frame when they start and chain when they end: 2 into
                // 3, 3 into itself, 4 into 5, 5 into itself. State 2 switches to 2 at frame 60 and
                // to 4 at frame 100, so each stage holds on its final frames.
                dictAnimations[2] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/IntroScene/AxeStuck"), new Vector2(32, 28), 4, 7, 50, 46, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 7)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 3)));
                dictAnimations[3] = new Animation(3, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/IntroScene/AxeStuck"), new Vector2(32, 28), 4, 9, 50, 46, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 8)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 3)));
                dictAnimations[4] = new Animation(4, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/IntroScene/AxeStuck"), new Vector2(32, 28), 4, 12, 50, 46, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 10)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 5)));
                dictAnimations[5] = new Animation(5, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/IntroScene/AxeStuck"), new Vector2(32, 28), 4, 14, 50, 46, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 13)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 5)));
                dictAnimations[6] = new Animation(6, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/IntroScene/TiltedAxe"), new Vector2(10, 30), 4, 1, 32, 42, 0, 0, 20, Animation.LoopSettings.Clamp);
                dictAnimations[7] = new Animation(7, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/IntroScene/AxeSpin"), new Vector2(23, 25), 4, 4, 46, 50, 0, 0, 20);
                dictAnimations[8] = new Animation(8, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/IntroScene/AxeSpin"), new Vector2(23, 35), 4, 8, 46, 50, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 5)));
                
                // Spawned 6 px left and 12 px above the boss. bDestroyAtEnd false keeps it alive
                // until state 20 or instruction 99 flags it.
                xAxeInCutscene = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xDalbedex.xTransform.v2Pos + new Vector2(-6, -12), 0, dictAnimations));
                xAxeInCutscene.bDestroyAtEnd = false;

                Program.game.xSoundSystem.PlayCue("Dalbedex_ThrowAxe_InAir", xAxeInCutscene.xTransform);
            }
            else if (byInstructionID == 3)
            {//Last hit axe on ground
                xDalbedex.xRenderComponent.SwitchAnimation(1316);
                // Starts the mast jolts in state 10, which goes on by itself to states 11 and 21.
                iDalbedexCutsceneState = 10;
                iDalbedexCutsceneCounter = 0;
            }
            else if (byInstructionID == 4)
            {//Axe kills Dalbedex
                xDalbedex.xRenderComponent.SwitchAnimation(1320);
                // State 20 destroys the axe after 48 frames.
                iDalbedexCutsceneState = 20;
                iDalbedexCutsceneCounter = 0;
            }
            else if (byInstructionID == 5)
            {
                // Starts the axe wisps in state 2 and moves the rain volume toward 30.
                iDalbedexCutsceneState = 2;
                iDalbedexCutsceneCounter = 0;

                Program.game._EntityMaster_AddWatcher(new GraduallyChangeVolumeInCueWatcher(cueRainAmbience, 30, 0.01f), true);
            }
            else if (byInstructionID == 6)
            {//Start fading braazlet
                // Creates Braazlet 32 px left of the boss, 20 px up in draw offset, and starts its
                // flight in state 100.
                Dictionary<ushort, Animation> dictAnimations = new Dictionary<ushort, Animation>();
                dictAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Dead/BraazletFly"), new Vector2(4, 4), 4, 1, 8, 8, 0, 0, 20);
                dictAnimations[0].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                dictAnimations[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Dead/BraazletFly"), new Vector2(4, 4), 4, 1, 8, 8, 0, 0, 20, Animation.LoopSettings.Clamp);
                
                xBraazlet = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xDalbedex.xTransform.v2Pos + new Vector2(-32, 0), 0, dictAnimations));
                xBraazlet.xRenderComponent.v2OffsetRenderPos.Y = -20;
                xBraazlet.bDestroyAtEnd = false;

                // The shadow follows Braazlet by sharing its transform, and is registered below
                // sorted objects so it draws under everything on the deck.
                rcBraazletShadow.xTransform = xBraazlet.xTransform;
                rcBraazletShadow.fAlpha = 0.7f;

                Program.game.xRenderMaster.RegisterBelowSorted(rcBraazletShadow);

                iDalbedexCutsceneState = 100;
                iDalbedexCutsceneCounter = 0;
            }
            else if (byInstructionID == 7)
            {//Start breaking
                // HP bar stage 1: two crack effects at x = 199 (141 + 58), bar piece 1, and 120 of
                // shake.
                DalbedexBossHPRenderComponent lukebhrc = (DalbedexBossHPRenderComponent)((Boss)xDalbedex).xHPRenderComponent;
                lukebhrc.iHPBarState = 1;
                lukebhrc.SpawnCrackEffects(new Vector2(141 + 58, 11));
                lukebhrc.SpawnCrackEffects(new Vector2(141 + 58, 11));
                lukebhrc.SpawnBarPiece(1);
                lukebhrc.iShaker = 120;

                Program.game.xSoundSystem.PlayInterfaceCue("Dalbedex_End_HPBarBreakP1");
            }
            else if (byInstructionID == 8)
            {//Get text out of the battle zone
                // Moves dialogue 34 px up.
                DialogueSystem.DialogueRenderOffset = new Vector2(0, -34);
            }
            else if (byInstructionID == 9)
            {//Start intensify the heart beat sound
                // Constant shake on the HP bar plus heartbeats every 135 frames.
                DalbedexBossHPRenderComponent lukebhrc = (DalbedexBossHPRenderComponent)((Boss)xDalbedex).xHPRenderComponent;
                lukebhrc.fPermaShake = 2;
                iHeartBeatState = 1;
            }
            else if (byInstructionID == 10)
            {
                // Starts the main character's run in states 110–111.
                iDalbedexCutsceneState = 110;
                iDalbedexCutsceneCounter = 0;
            }
            else if (byInstructionID == 11)
            {//Last stage of hp break
                // Final bar piece. The constant shake from instruction 9 stops here.
                DalbedexBossHPRenderComponent lukebhrc = (DalbedexBossHPRenderComponent)((Boss)xDalbedex).xHPRenderComponent;
                lukebhrc.SpawnBarPiece(3);
                lukebhrc.fPermaShake = 0;

                Program.game.xSoundSystem.PlayInterfaceCue("Dalbedex_End_HPBarBreakFinal");
            }
            else if (byInstructionID == 12)
            {//Bag hulk hit laser second strike
                // Starts Braazlet's fall in state 120. It is placed at (721, 280), 300 px up in
                // draw offset, with the shadow nearly invisible so it can grow as Braazlet falls.
                iDalbedexCutsceneState = 120;
                iDalbedexCutsceneCounter = 0;

                xBraazlet.xTransform.v2Pos = new Vector2(959 - 358 + 120, 235 + 45);
                xBraazlet.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -300);
                xBraazlet.xRenderComponent.fRotation = -45.66503f;


                rcBraazletShadow.fAlpha = 0.05f;
                rcBraazletShadow.fScale = 0.05f;
            }
            else if (byInstructionID == 13)
            {//Bag hulk hit from lazer
                // The NPC plays animation 110 and state 130 runs its timeline. Dialogue returns to
                // its normal spot, and players and the NPC drop to virtual height 0.
                NPC npcBag = CAS.GetNamedEntity(NPCCodex.NPCTypes.MrBag) as NPC;
                npcBag.xRenderComponent.SwitchAnimation(110);
                Program.game.xSoundSystem.PlayInterfaceCue("Dalbedex_End_BagHulkSmashP1");

                iDalbedexCutsceneState = 130;
                iDalbedexCutsceneCounter = 0;

                DialogueSystem.DialogueRenderOffset = Vector2.Zero;

                foreach (PlayerView pvTemp in Program.game.dixPlayers.Values)
                {
                    pvTemp.xEntity.xRenderComponent.fVirtualHeight = 0f;
                }
                (CAS.GetNamedEntity(NPCCodex.NPCTypes.MrBag) as NPC).xRenderComponent.fVirtualHeight = 0f;
            }
            else if (byInstructionID == 14)
            {//Show up on black background
                // Starts state 150's fade of Braazlet and hides its shadow.
                iDalbedexCutsceneState = 150;
                iDalbedexCutsceneCounter = 0;
                rcBraazletShadow.fAlpha = 0f;
                xBraazlet.xRenderComponent.fVirtualHeight = 1000f;
            }
            else if (byInstructionID == 15)
            {//Last dead axe
                // Leaves a static sprite 49 px left and 33 px above the boss, below sorted
                // objects.
                Program.game._LoadObject_LoadArbitraryBelowSorted("Sprites/Monster/Bosses/Dalbedex/Dead/DeadAxe", xDalbedex.xTransform.v2Pos + new Vector2(-49, -33), Vector2.Zero);
            }
            else if (byInstructionID == 16)
            {//Fade to black
                // Fades the rain toward 30 and raises the players, the NPC and Braazlet above the
                // overlays. It then registers the overlays, whose alpha state 140 raises.
                Program.game._EntityMaster_AddWatcher(new GraduallyChangeVolumeInCueWatcher(cueRainAmbience, 30, 0.01f), true);

                foreach (PlayerView pvTemp in Program.game.dixPlayers.Values)
                {
                    pvTemp.xEntity.xRenderComponent.fVirtualHeight = 2500f;
                }
                (CAS.GetNamedEntity(NPCCodex.NPCTypes.MrBag) as NPC).xRenderComponent.fVirtualHeight = 4000f;
                xBraazlet.xRenderComponent.fVirtualHeight = 4000f;

                Program.game.xRenderMaster.RegisterSortedRenderComponent(rcBlackness);
                Program.game.xRenderMaster.RegisterSortedRenderComponent(rcBlackness2);
                
                iDalbedexCutsceneState = 140;
                iDalbedexCutsceneCounter = 0;
            }
            else if (byInstructionID == 17)
            {//Start final last hit handling
                // Starts the glitter in state 1000; instruction 18 ends it.
                iDalbedexCutsceneState = 1000;
                iDalbedexCutsceneCounter = 0;
            }
            else if (byInstructionID == 18)
            {//Abort last hit handling
                iDalbedexCutsceneCounter = 0;
                iDalbedexCutsceneState = 0;
            }
            else if (byInstructionID == 19)
            {//Reset heart beat
                // Stops heartbeats; a later instruction 9 or 21 restarts them.
                iHeartBeatCounter = 0;
                iHeartBeatState = 0;
            }
            else if (byInstructionID == 20)
            {//Attempt to restore rain cue volume
                // Fades the rain back toward 80, the volume Update first sets.
                Program.game._EntityMaster_AddWatcher(new GraduallyChangeVolumeInCueWatcher(cueRainAmbience, 80, 0.01f), true);
            }
            else if (byInstructionID == 21)
            {//Change Heart beat state
                // afParams must hold at least one value. It is cast to int, so 2.7 gives state 2.
                // 0 or below stops heartbeats, and higher values lengthen the interval by 15
                // frames per step.
                iHeartBeatState = (int)afParams[0];
            }
            else if (byInstructionID == 22)
            {//Fade out his target indicator, make him untargetable
                ((DalbedexBattleAI)xDalbedex.xBehaviour).FadeOutTargetIndicator();
                // Makes the boss untargetable and deactivates his Combat collider group.
                xDalbedex.xBaseStats.bUntargetable = true;
                xDalbedex.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            }
            else if (byInstructionID == 90)
            {
            }
            else if (byInstructionID == 99)
            {//Reload to restart boss battle
                // Undoes the mast and axe set pieces for a retry. The blockade goes back to its
                // start with its draw offset cleared, and the rain fades toward 30.
                xBlockingMast.xTransform.v2Pos = new Vector2(631, 358);
                xBlockingMast.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                Program.game._EntityMaster_AddWatcher(new GraduallyChangeVolumeInCueWatcher(cueRainAmbience, 30, 0.01f), true);
                // A fresh transform at (0, -200) detaches the flying mast from the boss's
                // transform and moves it out of view.
                xFlyingMast.xTransform = xFlyingMast.xRenderComponent.xTransform = new TransformComponent(new Vector2(0, -200));

                if (xAxeInCutscene != null)
                {
                    xAxeInCutscene.bToBeDestroyed = true;
                }
                iDalbedexCutsceneCounter = 0;
                iDalbedexCutsceneState = 0;
            }
            else if (byInstructionID == 100)
            {//BossBattle2
                // On the server only, adds a "Boss" connect guard and passes the worst client
                // frame delay to the boss AI.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Add("Boss");
                    ((DalbedexBattleAI)xDalbedex.xBehaviour).SetWorstClientDelay(CAS.FrameDelayOfWorstClient);
                }

                Program.game.xLevelMaster.AddTeleportDisableReason("boss");

                // Max HP scales with players as 0.3 + 0.7 × n: 1 player gives 1.0, 2 give 1.7, 4
                // give 3.1. HP is then refilled to the new maximum.
                xDalbedex.xBaseStats.fMaxHPMultiplier = 0.3f + 0.7f * CAS.NumberOfPlayers;
                xDalbedex.xBaseStats.iHP = xDalbedex.xBaseStats.iMaxHP;   
                xDalbedex.xBehaviour.bActive = true;
                ((Boss)xDalbedex).EnterBattle();
                // Static outline collider at x 576–663, y 155–415.
                Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(640 - 64, 155, 87, 260));

            }
            else if (byInstructionID == 110)
            {//Setup
                // Setup: removes the boss's colliders, adds a small collider near x 960, and lifts
                // the "boss" teleport block added by instruction 100.
                xDalbedex.xCollisionComponent.UnregisterAll();

                Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(1024 - 64, 273, 36, 7));
                Program.game.xLevelMaster.RemoveTeleportDisableReason("boss");

                // Client creation is disabled only around this call and turned back on at once, so
                // the trigger is made locally. It opens dialogue "Dalbedex01" when entered, from
                // any direction.
                DynamicEnvironmentCodex.bClientCreationEnabled = false;
                DialogueInteractionTrigger dit = (DialogueInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(30000, DynamicEnvironmentCodex.ObjectTypes.DialoguePopUp, Vector2.Zero, 0f, 1);
                dit.SetInfo(new BoxCollider(new Rectangle(1024 - 70, 273 - 8, 47, 20)), "Dalbedex01", 4, false, "");
                dit.bIsPlate = false;
                dit.bEnforceDirection = false;
                DynamicEnvironmentCodex.bClientCreationEnabled = true;

                xDalbedex.xBaseStats.bUntargetable = true;

                QuestLog afsLog = CAS.LocalPlayer.xJournalInfo.xQuestLog;
                // If the quest is active, the objective at index 6 gets a new description and the
                // HUD refreshes it. Nothing changes when the quest is not active.
                Quest qDesert = afsLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_Desert_WhatFloatsYourBoat);
                if (qDesert != null)
                {
                    qDesert.lxObjectives[6].SetNewDescription("WhatFloatsYourBoatObjective08", "WhatFloatsYourBoatObjective08");
                    Program.game.xHUD.SetQuestForUpdate(qDesert);
                }
            }
            else if (byInstructionID == 111)
            {//BossBattle2 outset
                // Restores the dialogue position and player heights, queues the next song, and
                // unregisters the boss's HP bar.
                DialogueSystem.DialogueRenderOffset = Vector2.Zero;
                foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                {
                    xPlayer.xEntity.xRenderComponent.fVirtualHeight = 0f;
                }
                Program.game.xSoundSystem.QueueSong("Sorrow");

                ((Boss)xDalbedex).xHPRenderComponent.Unregister();
            }
        }
    }
}

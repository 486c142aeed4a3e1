/*
 * Runs a frame-counted cutscene in which the room's enemies glitch and turn into props, then a
 * pin-carrying NPC bursts out of a rift and slides in. The first Update calls Activate to freeze
 * combat. Update then waits 60 frames and plays a sound cue before iCounter starts counting. In
 * state 0 every cue fires at a frame measured from iTriggerEndMoment, which grows with the enemy
 * count taken in Activate. When the NPC's slide slows down, the watcher enters state 1, resets
 * iCounter, restores the players and hands landed pins to PinFader entries, which the top of
 * Update animates away every frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using SoG;

namespace Watchers
{
    /// <summary>
    /// Holds all cutscene state in fields and advances it one frame per Update call. Nothing here
    /// reacts to time; every cue keys off iCounter or a per-object counter.
    /// </summary>
    public class PinBoySpawnWatcher : Watcher
    {
        /// <summary>
        /// Update post-decrements this every frame and returns while the old value was positive.
        /// That skips 60 frames and plays the spawn cue on the 60th. Afterwards it keeps counting
        /// down below zero and no longer matters.
        /// </summary>
        public int iDelayUntilDampf = 60;
        /// <summary>
        /// Props that replaced enemies, in replacement order. From the end moment on they are
        /// poofed and destroyed from the front, one every 10 frames.
        /// </summary>
        public List<DynamicEnvironment> lxDynSpawned = new List<DynamicEnvironment>();

        /// <summary>
        /// Local distortion strength. Each state-0 frame copies it to the active DistortionControl
        /// before decaying or re-rolling it, so a new roll shows on screen one frame later.
        /// </summary>
        private float fDistortGrade = 0f;
        /// <summary>
        /// Frames since the delay ended. State 0 compares every cue against it. It is reset to 0
        /// when state 1 begins, so the state-1 cues at 20 and 160 count from that moment.
        /// </summary>
        private int iCounter = 0;
        /// <summary>
        /// Number of enemies already turned into props. It picks the prop type cyclically, and only
        /// enemies replaced while it is even get flipped upside down.
        /// </summary>
        public int iEnemiesReplaced = 0;

        /// <summary>
        /// Frames spent glitching xCurrentEnemy. It is set to 0 when a new enemy is picked, and the
        /// enemy is replaced when it reaches 30.
        /// </summary>
        public int iEnemyHaxCounter = 0;

        /// <summary>
        /// Enemy being glitched right now, or null between enemies. It is always taken from index 0
        /// of lxActiveEnemies.
        /// </summary>
        public Enemy xCurrentEnemy;
        /// <summary>
        /// Stays null until the end moment. The spawn block checks for null, so it runs only once,
        /// and the slide and state-1 code read it afterwards.
        /// </summary>
        public NPC xNPC;
        /// <summary>
        /// Enemy count taken in Activate. It sets iTriggerEndMoment to 140 plus 20 per enemy, and
        /// it decides how early replacement starts.
        /// </summary>
        public int iEnemiesAtStart = 0;
        public int iState = 0; // 0 == Earthquake,  1 == Ended
        public bool bActivated = false;
        /// <summary>
        /// At 4 it places the incoming effect 240 units left of the rift. The spawn sets it to 8,
        /// and it then decays every frame; reaching .5 or below switches to state 1.
        /// </summary>
        public float fNPCVelocity = 4f;
        /// <summary>
        /// Arc watchers for the pins thrown at spawn. They are kept alive after landing so that
        /// state 1 can hand over the ones whose arc has ended.
        /// </summary>
        public List<WhateverFlyingInArcWatcher> lxDroppedPins = new List<WhateverFlyingInArcWatcher>();
        /// <summary>
        /// Pins currently playing their exit. Each entry removes itself when its own counter
        /// finishes.
        /// </summary>
        public List<PinFader> lxActivePinFaders = new List<PinFader>();
        /// <summary>
        /// Pairs a landed pin with its own frame counter, so each pin's exit runs on its own
        /// timeline, separate from iCounter.
        /// </summary>
        public class PinFader
        {
            public WhateverFlyingInArcWatcher xWatcher;
            public int iCounter = 0;
            public PinFader(WhateverFlyingInArcWatcher xWatcher)
            {
                this.xWatcher = xWatcher;
            }
        }
        /// <summary>
        /// Loads ahead the textures that the sequence later asks for by the same names: in the
        /// DistortionControl constructors and in the Animation objects that Update builds.
        /// </summary>
        public override void OnAdd()
        {
            CAS.RegionContent.Load<Texture2D>("distortiontest");
            CAS.RegionContent.Load<Texture2D>("distortiontest2");
            CAS.RegionContent.Load<Texture2D>("distortiontest5");
            CAS.RegionContent.Load<Texture2D>("distortiontest3");
            CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Roguelike/Pinmaster/Spawn/Light");
            CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Roguelike/Pinmaster/Spawn/Rift");
            CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Roguelike/Pinmaster/Spawn/Pins/Circle");
            CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Roguelike/Pinmaster/Spawn/Pins/Cross");
            CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Roguelike/Pinmaster/Spawn/Pins/Diamond");
            CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Roguelike/Pinmaster/Spawn/Pins/Square");
            CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Roguelike/Pinmaster/Spawn/Pins/SquareLong");
            CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Roguelike/Pinmaster/Spawn/MiniPins/Circle");
            CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Roguelike/Pinmaster/Spawn/MiniPins/Cross");
            CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Roguelike/Pinmaster/Spawn/MiniPins/Diamond");
            CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Roguelike/Pinmaster/Spawn/MiniPins/Square");
            CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Roguelike/Pinmaster/Spawn/MiniPins/SquareLong");
        }
        /// <summary>
        /// Freezes the fight for the cutscene. The players' combat collider group is turned off and
        /// they become untargetable, and every enemy becomes death immune. It also records the
        /// enemy count and installs the first distortion control with zero grade plus a full-screen
        /// 640x360 black haze. Each later distortion swap in Update repeats these same setup steps.
        /// </summary>
        public void Activate()
        {
            bActivated = true;
            foreach (PlayerView xPlayerContainer in Program.game.dixPlayers.Values)
            {
                xPlayerContainer.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                xPlayerContainer.xEntity.xBaseStats.bUntargetable = true;
            }
            foreach (Enemy xEnemy in Program.game.dixEnemyList.Values)
            {
                xEnemy.xBaseStats.bDeathImmune = true;
            }
            // Counted from dixEnemyList at this moment. Enemies added later do not lengthen the
            // timeline.
            iEnemiesAtStart = Program.game.dixEnemyList.Count;
            Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest");
            Program.game.xRenderMaster.xDistortions.fDistortGrade = 0f;
            Program.game.xRenderMaster.xDistortions.bAutoMoveOffset = false;

            Program.game.xRenderMaster.xDistortions.bEffectOn = true;
            OverlayRenderComponent xHaze = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
            Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(xHaze);
        }
        /// <summary>
        /// Order per frame: activation once, pin faders (in every state, even during the delay),
        /// the delay gate, then the state-0 timeline or the state-1 cleanup.
        /// </summary>
        public override void Update()
        {
            // Activation happens on the first Update rather than when the watcher is added, and
            // bActivated keeps it from repeating.
            if (!bActivated)
            {
                Activate();
            }
            // The faders run before the delay check, so exiting pins keep moving in any state.
            // RemoveAt(i--) steps the index back so the entry that shifts into slot i is not
            // skipped.
            for (int i = 0; i < lxActivePinFaders.Count; i++)
            {
                PinFader xFade = lxActivePinFaders[i];
                xFade.iCounter++;

                int iFadeAnimType = 1;
                if (iFadeAnimType == 0) // Fade out
                {
                    int iEndCounter = 40;
                    float fFraction = xFade.iCounter / (float)iEndCounter;
                    xFade.xWatcher.xRenderComponent.fAlpha = 1f - fFraction;
                    xFade.xWatcher.xShadowRC.fAlpha = 0.4f - (fFraction * 0.4f);

                    if (xFade.iCounter % 10 == 0)
                    {
                        List<SortedAnimated.SortedAnimatedEffects> lxPossibleEffects = new List<SortedAnimated.SortedAnimatedEffects>
                        {
                            SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn,
                            SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva,
                            SortedAnimated.SortedAnimatedEffects.Glitter_Small_Summer,
                            SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter
                        };
                        SortedAnimated.SortedAnimatedEffects xNewEffect = lxPossibleEffects[CAS.RandomInVisual.Next(lxPossibleEffects.Count)];

                        _Effect_MovingAnimated xParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xFade.xWatcher.xRenderComponent.xTransform.v2Pos, xNewEffect, new Vector2(0f, -1.1f), 40, 8, .97f, RenderMaster.SubRenderLayer.Unregistered));
                        xParticle.xRenderComponent.v2OffsetRenderPos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 5f * new Vector2(1f, .6f);
                        xParticle.xRenderComponent.fVirtualHeight = 2f;

                        xParticle.bMoveOffsetNotPosition = true;
                    }

                    if (xFade.iCounter == iEndCounter)
                    {
                        xFade.xWatcher.bToBeDestroyed = true;
                        lxActivePinFaders.RemoveAt(i--);

                    }



                }
                else if (iFadeAnimType == 1) // Bounce, fly off
                {
                    // Wiggle phase. At counters 4, 8, 12 and 16 the X offset alternates: 4/4=1 is
                    // odd, giving 1; 8/4=2 gives -1; then 1 and -1 again. The pin shakes by one
                    // unit before launching.
                    int iBounceTime = 20;
                    if (xFade.iCounter < iBounceTime && xFade.iCounter % 4 == 0)
                    {
                        xFade.xWatcher.xRenderComponent.v2OffsetRenderPos.X = ((xFade.iCounter / 4) % 2 == 0) ? -1 : 1;
                    }
                    else if (xFade.iCounter >= iBounceTime)
                    {
                        // At counter 20 the launch starts: a small camera shake and a one-shot
                        // launch animation at the pin's ground position.
                        if (xFade.iCounter == iBounceTime)
                        {
                            CAS.Camera.SetShake(12);

                            Animation xAnim = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Roguelike/Pinmaster/Spawn/Pins/Launch"), new Vector2(21f, 45f), 4, 16, 42, 64, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                            SortedAnimated xSB = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xFade.xWatcher.xRenderComponent.xTransform.v2Pos, xAnim));
                            xSB.xRenderComponent.fVirtualHeight = 2f;
                        }

                        // From counter 20 to 80 the pin rises 16 units per frame, 61 frames or 976
                        // units in all. Its shadow shrinks 6% per frame (.94^60 is about .025),
                        // and a ghost image is left behind every frame.
                        xFade.xWatcher.xRenderComponent.v2OffsetRenderPos.Y -= 16;

                        xFade.xWatcher.xShadowRC.fScale *= .94f;

                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xFade.xWatcher.xRenderComponent.xTransform.v2Pos, xFade.xWatcher.xRenderComponent, Color.White, .03f, .7f, -.08f));

                        // Counter 80 ends the exit: the arc watcher is flagged for destruction and
                        // the entry is dropped.
                        if (xFade.iCounter == iBounceTime + 60)
                        {
                            xFade.xWatcher.bToBeDestroyed = true;
                            lxActivePinFaders.RemoveAt(i--);
                        }
                    }
                }


            }

            // Trace: when the field is 1 the test passes, it becomes 0 and the cue plays. On the
            // next frame 0 > 0 fails and the timeline begins with iCounter = 1.
            if (iDelayUntilDampf-- > 0)
            {
                if (iDelayUntilDampf == 0)
                {
                    SoundSystem.CueWrapper xDampCue = CAS.SoundSystem.PlayTrackableInterfaceCue("PinManSpawn");
                    // The cue is only registered as pausable when PlayTrackableInterfaceCue
                    // returned one.
                    if (xDampCue != null)
                    {
                        CAS.SoundSystem.RegisterAsPausable(xDampCue);
                    }
                }
                return;
            }
            iCounter++;
            // State 1 runs after the NPC has stopped. It only talks, restores the players and
            // clears the landed pins.
            if (iState == 1)
            {
                // Twenty frames into state 1 the NPC speaks and becomes interactable. The players
                // get back the combat collider group and targetability that Activate removed.
                if (iCounter == 20)
                {
                    Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(xNPC.xTransform.v2Pos, "PinTraveller_Whew", true, 120), true);
                    xNPC.bIsInteractable = true;
                    foreach (PlayerView xPlayerContainer in Program.game.dixPlayers.Values)
                    {
                        xPlayerContainer.xEntity.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                        xPlayerContainer.xEntity.xBaseStats.bUntargetable = false;
                    }
                }
                if (iCounter == 160)
                {
                    xNPC.xRenderComponent.SwitchAnimation(130);
                }
                // The delay between pin handovers shrinks as iCounter grows (integer division).
                // Counter 1–13 gives 10, 28 gives 8, 126 gives 1, and 140 or more gives 0, which
                // is clamped to 1. So pins leave every 10 frames at first and every frame later.
                int iStart = 0;
                int iBounceDelay = 10 - (iCounter - iStart) / 14;
                if (iBounceDelay <= 0)
                {
                    iBounceDelay = 1;
                }
                if (iCounter > iStart && lxDroppedPins.Count > 0 && iCounter % iBounceDelay == 0)
                {
                    // Scans in list order for the first pin whose arc has ended. Pins still flying
                    // are skipped, at most one pin moves per tick, and a tick with no landed pin
                    // does nothing.
                    WhateverFlyingInArcWatcher xPinToEnd = null;
                    for (int i = 0; i < lxDroppedPins.Count; i++)
                    {
                        if (lxDroppedPins[i].bEnded)
                        {
                            xPinToEnd = lxDroppedPins[i];
                            break;
                        }
                    }
                    if (xPinToEnd != null)
                    {
                        lxDroppedPins.Remove(xPinToEnd);
                        lxActivePinFaders.Add(new PinFader(xPinToEnd));
                    }
                }
            }
            else
            {
                // State 0 timeline. Example with 3 enemies: iTriggerEndMoment = 140 + 60 = 200.
                // Zoom starts at 156, the rift at 168, the incoming effect at 170, the NPC spawns
                // at 200 and the light flashes at 204.
                int iFadeNPCTime = 120;
                int iFadeInRoguelike = 120;

                int iTriggerEndMoment = 140 + iEnemiesAtStart * 20;
                // Glitches the selected enemy for 30 frames using several overlapping periods.
                if (xCurrentEnemy != null)
                {
                    iEnemyHaxCounter++;
                    if (iEnemyHaxCounter % 8 == 0)
                    {
                        // Every 8 frames the enemy jumps 10–40 units in a random direction.
                        xCurrentEnemy.xTransform.v2Pos += Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (10f + 30f * (float)CAS.RandomInVisual.NextDouble());
                    }
                    if (iEnemyHaxCounter % 12 == 0)
                    {
                        // Every 12 frames it plays a random animation from the ids the render
                        // component holds. Every 4 frames its scale is re-rolled between .8 and
                        // 1.2.
                        List<ushort> xIdlist = new List<ushort>(xCurrentEnemy.xRenderComponent.dixAnimations.Keys);
                        xCurrentEnemy.xRenderComponent.SwitchAnimation(xIdlist[CAS.RandomInVisual.Next(xIdlist.Count)]);

                    }
                    if (iEnemyHaxCounter % 4 == 0)
                    {
                        xCurrentEnemy.xRenderComponent.fScale = .8f + .4f * (float)CAS.RandomInVisual.NextDouble();
                    }
                    if (iEnemyHaxCounter == 15 && iEnemiesReplaced % 2 == 0)
                    {
                        xCurrentEnemy.xRenderComponent.enSpriteEffect = SpriteEffects.FlipVertically;
                    }
                    // At 30 frames the enemy is replaced. The type is iEnemiesReplaced % 4, so the
                    // first four become Cow, Watermelon, Tomato and ClothPile, and a fifth enemy
                    // is a Cow again.
                    if (iEnemyHaxCounter == 30)
                    {
                        List<DynamicEnvironmentCodex.ObjectTypes> lxPotentialTypes = new List<DynamicEnvironmentCodex.ObjectTypes>
                        {
                            DynamicEnvironmentCodex.ObjectTypes.Roguelike_Cow,
                            DynamicEnvironmentCodex.ObjectTypes.Watermelon,
                            DynamicEnvironmentCodex.ObjectTypes.Tomato,
                            DynamicEnvironmentCodex.ObjectTypes.ClothPile_Colored
                        };
                        DynamicEnvironmentCodex.ObjectTypes eNewType = lxPotentialTypes[iEnemiesReplaced % lxPotentialTypes.Count];

                        DynamicEnvironment xNewDyn = Program.game._EntityMaster_AddDynamicEnvironment(eNewType, xCurrentEnemy.xTransform.v2Pos);
                        Program.game._EntityMaster_AddWatcher(new WhiteFadeInWatcher(xNewDyn.xRenderComponent, 4));
                        lxDynSpawned.Add(xNewDyn);
                        Program.game._EffectMaster_CreateParticleExplosion(xCurrentEnemy.xTransform.v2Pos + new Vector2(0f, -10f), new List<SortedAnimated.SortedAnimatedEffects>
                        {
                            SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium,
                            SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall
                        }, 30, 0f, 0f, 1f, 2f, .95f, 45, 8, RenderMaster.SubRenderLayer.GUI);
                        // The enemy is removed from lxActiveEnemies as well as destroyed. Enemy
                        // selection runs later in this same frame, so the next enemy at index 0 is
                        // picked at once and each enemy takes exactly 30 frames.
                        Program.game.xRenderMaster.UnregisterRenderComponenent(xCurrentEnemy.xRenderComponent);
                        Program.game._EntityMaster_DestroyEnemy(xCurrentEnemy.iID, false);
                        Program.game.xEntityMaster.lxActiveEnemies.Remove(xCurrentEnemy);
                        xCurrentEnemy = null;
                        iEnemiesReplaced++;

                    }
                }

                // Everything in this block, including enemy selection, runs only while a
                // DistortionControl is installed.
                if (Program.game.xRenderMaster.xDistortions != null)
                {
                    Program.game.xRenderMaster.xDistortions.fDistortGrade = fDistortGrade;
                    // Decays by 10% per frame, so .02 drops under .001 and snaps to 0 after about
                    // 29 frames. Decay stops at frame 120, so grades rolled at 124, 130 and 140
                    // stay in effect.
                    if (fDistortGrade > 0f && iCounter < iFadeNPCTime)
                    {
                        fDistortGrade *= 0.9f;
                        if (fDistortGrade < 0.001f)
                        {
                            fDistortGrade = 0f;
                        }
                    }
                    int iStep = iCounter;
                    int iStartStep = 1 * 14 + 6;
                    int iStartCounter = 60;
                    // Selection starts at frame 60, at 30 with four enemies, and at 10 with five
                    // or more. With 3 enemies, picks happen at 60, 90 and 120 and the last
                    // replacement is at 150, before the end at 200. With 5 enemies the
                    // replacements run from 10 to 160 against an end at 240.
                    if (iEnemiesAtStart >= 5)
                    {
                        iStartCounter = 10;
                    }
                    else if (iEnemiesAtStart >= 4)
                    {
                        iStartCounter = 30;
                    }
                    if (Program.game.xEntityMaster.lxActiveEnemies.Count > 0 && xCurrentEnemy == null && iStep >= iStartCounter)
                    {
                        Enemy xEnemySelect = Program.game.xEntityMaster.lxActiveEnemies[0];
                        xCurrentEnemy = xEnemySelect;
                        iEnemyHaxCounter = 0;
                    }
                    // Frame 50 stops the music and swaps in the distortiontest3 control. Frames 75
                    // and 100 swap in distortiontest5 and distortiontest2. Each swap replaces the
                    // whole control, haze list included.
                    if (iStep == 50)
                    {
                        Program.game.xSoundSystem.StopSong();
                        Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest3");
                        Program.game.xRenderMaster.xDistortions.fDistortGrade = 0f;
                        Program.game.xRenderMaster.xDistortions.bAutoMoveOffset = false;

                        Program.game.xRenderMaster.xDistortions.bEffectOn = true;
                        OverlayRenderComponent xHaze = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
                        Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(xHaze);
                    }

                    int iDesaturatePostTime = 150;
                    // From frame 50 to 149 the desaturation is re-rolled every 6 frames between .2
                    // and .8. It settles at .5 on frame 150 and is set to 1 at spawn.
                    if (iStep >= 50 && iStep < iDesaturatePostTime && iStep % 6 == 0)
                    {
                        Program.game.xRenderMaster.fDesaturatePostProcess = .2f + (float)CAS.RandomInVisual.NextDouble() * .6f;
                    }
                    else if (iCounter == iDesaturatePostTime)
                    {
                        Program.game.xRenderMaster.fDesaturatePostProcess = .5f;
                    }
                    // The local player spins and thins during the last 99 frames before the end.
                    // Rotation grows by .01 per frame, or .034 in the last 49 frames, about 2.17
                    // radians in all. Width shrinks 2% per frame, .98^99 ≈ .135. Both are reset on
                    // the end frame.
                    if (iCounter > iTriggerEndMoment - 100 && iCounter < iTriggerEndMoment)
                    {
                        float fExtraRot = 0f;
                        if (iCounter > iTriggerEndMoment - 50)
                        {
                            fExtraRot = .024f;
                        }
                        CAS.LocalPlayer.xEntity.xRenderComponent.fRotation += .01f + fExtraRot;
                        CAS.LocalPlayer.xEntity.xRenderComponent.v2Scale.X *= .98f;
                    }
                    else if (iCounter == iTriggerEndMoment)
                    {
                        CAS.LocalPlayer.xEntity.xRenderComponent.fRotation = 0f;
                        CAS.LocalPlayer.xEntity.xRenderComponent.v2Scale.X = 1f;
                    }
                    if (iStep == 75)
                    {
                        Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest5");
                        Program.game.xRenderMaster.xDistortions.fDistortGrade = 0f;
                        Program.game.xRenderMaster.xDistortions.bAutoMoveOffset = false;

                        Program.game.xRenderMaster.xDistortions.bEffectOn = true;
                        OverlayRenderComponent xHaze = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
                        Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(xHaze);
                    }

                    if (iStep == 100)
                    {
                        Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest2");
                        Program.game.xRenderMaster.xDistortions.fDistortGrade = 0f;
                        Program.game.xRenderMaster.xDistortions.bAutoMoveOffset = false;

                        Program.game.xRenderMaster.xDistortions.bEffectOn = true;
                        OverlayRenderComponent xHaze = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
                        Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(xHaze);
                    }
                    // Screen-rip hits at fixed frames. The grade is a random .0–.02 plus a floor:
                    // .02 until frame 100, then shrinking linearly to zero at frame 300. At 140,
                    // fFade = .2, so the floor is .016 and the grade falls in .016–.036. On frame
                    // 75 this rolls the offset of the control just swapped in.
                    switch (iStep)
                    {
                        case 5:
                        case 20:
                        case 65:
                        case 75:
                        case 105:
                        case 117:
                        case 124:
                        case 130:
                        case 140:
                            {
                                float fMaxDistort = .02f;
                                if (iCounter > 100)
                                {
                                    float fFade = (iCounter - 100) / 200f;
                                    if (fFade > 1f) { fFade = 1f; }
                                    fMaxDistort *= 1f - fFade;
                                }
                                fDistortGrade = (float)CAS.RandomInVisual.NextDouble() * .02f + fMaxDistort;
                                Program.game.xRenderMaster.xDistortions.fDistortionOffset = (float)CAS.RandomInVisual.NextDouble();
                                // A grade of .035 or more plays the louder rip cue. Before frame
                                // 100 that is the top quarter of the .02–.04 range.
                                if (fDistortGrade < .035f)
                                {
                                    Program.game.xSoundSystem.PlayInterfaceCue("Time_ScreenRip_Subtle");
                                }
                                else
                                {
                                    Program.game.xSoundSystem.PlayInterfaceCue("Time_ScreenRip");
                                }
                                break;
                            }
                    }
                }

                // Heavy shake every frame from 120 until the frame before the end.
                if (iCounter >= iFadeInRoguelike && iCounter < iTriggerEndMoment)
                {
                    CAS.Camera.SetShake(20);
                }
                Vector2 v2PinMasterCenter = new Vector2(187f, 151f);

                // Zoom to 3x starts 44 frames before the end with a 44-frame duration, so it spans
                // exactly up to the spawn frame, which exits the zoom.
                int iTriggerZoomAnim = 44;
                int iCenterZoomAnim = iTriggerEndMoment - iTriggerZoomAnim;
                if (iCounter == iCenterZoomAnim)
                {
                    Program.game.xRenderMaster.xZoomControls.v2ScreenPosition = v2PinMasterCenter;
                    Program.game.xRenderMaster.xZoomControls.EnterZoom(v2PinMasterCenter, 3f, iTriggerZoomAnim);
                }
                // The rift opens 32 frames before the end. It is moved from normal registration to
                // GUI registration, so it draws in that layer.
                int iTriggerOpenRift = iTriggerEndMoment - 32;
                if (iCounter == iTriggerOpenRift)
                {
                    Animation xAnimRift = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Roguelike/Pinmaster/Spawn/Rift"), new Vector2(22f, 34f), 4, 26, 44, 68, 0, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    SortedAnimated xSB2 = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2PinMasterCenter + new Vector2(0f, -7f), xAnimRift));
                    xSB2.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterGUIRenderComponent(xSB2.xRenderComponent);
                }

                if (iCounter == iTriggerOpenRift + 36)
                {
                    Animation xAnim = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Roguelike/Pinmaster/Spawn/Light"), new Vector2(144f, 148f), 4, 8, 289, 297, 0, 0, 4, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    SortedAnimated xSB = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2PinMasterCenter + new Vector2(0f, -7f), xAnim));
                    xSB.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterGUIRenderComponent(xSB.xRenderComponent, true);
                }
                // The incoming effect starts 30 * 4 * 2 = 240 units left of the rift and moves 8
                // units per frame for 30 frames, so it reaches the rift on the spawn frame.
                if (iCounter == iTriggerEndMoment - 30)
                {
                    Vector2 v2StartPosition = v2PinMasterCenter + new Vector2(-1f, 0f) * 30f * fNPCVelocity * 2f;
                    _Effect_MovingAnimated xHappy = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2StartPosition, SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_Egg_TreasureLood, new Vector2(1f, 0f) * fNPCVelocity * 2f, 30));
                    xHappy.xRenderComponent.AsAnimated().GetCurrentAnimation().bIsMoveCancellable = true;
                    xHappy.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterGUIRenderComponent(xHappy.xRenderComponent);
                    xHappy.xRenderComponent.fAlpha = .7f;
                    xHappy.xRenderComponent.fAlpha = 0f;
                }

                // On even frames from 159 to 21 frames before the end, orbs spawn 100 units out
                // and move inward at 3–5 units per frame for 20 frames, so they close 60–100 units
                // toward the rift.
                if (iCounter > iTriggerEndMoment - 160 && iCounter < iTriggerEndMoment - 20 && iCounter % 2 == 0)
                {
                    Vector2 v2Random = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2PinMasterCenter + v2Random * 100f, SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleMedium, -v2Random * (3f + (float)CAS.RandomInVisual.NextDouble() * 2f), 20, 4, 1f, RenderMaster.SubRenderLayer.GUI));
                }
                else if (iCounter >= iTriggerEndMoment && xNPC == null)
                {
                    Program.game._EffectMaster_CreateParticleExplosion(v2PinMasterCenter + new Vector2(0f, -10f), new List<SortedAnimated.SortedAnimatedEffects>
                    {
                        SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleBig,
                        SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall
                    }, 50, 0f, 0f, 1f, 5f, .95f, 45, 8, RenderMaster.SubRenderLayer.GUI);

                    Program.game._EntityMaster_AddWatcher(new CreateVisualShockwave(v2PinMasterCenter, 60));

                    Program.game.xRenderMaster.xZoomControls.ExitZoom(8);
                    CAS.Camera.SetShake(45);

                    Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest2");
                    Program.game.xRenderMaster.fDesaturatePostProcess = 1f;
                    // The NPC appears 20 units below the rift and is stored in the level's
                    // named-entity table under its type. It stays non-interactable until frame 20
                    // of state 1.
                    xNPC = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.RogueLike_PinMaster, v2PinMasterCenter + new Vector2(0f, 20f));
                    xNPC.xRenderComponent.SwitchAnimation(100);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.RogueLike_PinMaster] = xNPC;
                    Program.game._EntityMaster_AddWatcher(new WhiteFadeInWatcher(xNPC.xRenderComponent, 12));
                    fNPCVelocity = 8f;
                    xNPC.bIsInteractable = false;

                    // Pins start around the NPC: x 177–191, y 134–156. They land in x 227–377, y
                    // 144–224.
                    Rectangle xPinMasterBac = new Rectangle((int)v2PinMasterCenter.X - 10, (int)v2PinMasterCenter.Y - 17, 14, 22);
                    Rectangle xFallArea = new Rectangle((int)v2PinMasterCenter.X + 40, (int)v2PinMasterCenter.Y - 7, 150, 80);
                    // With a fixed seed, the layout rolls from xRand repeat on every run. The
                    // push-right step uses RandomInVisual instead.
                    Random xRand = new Random(1);

                    // Throws 24 pins. The shape cycles with i % 5 (Circle, Cross, Diamond, Square,
                    // SquareLong). Even i uses full-size pins, and odd i uses mini pins at scale
                    // .7.
                    for (int i = 0; i < 24; i++)
                    {
                        int iX = i % 5;
                        int iY = i / 2;


                        string sPinShape = "Circle";
                        if (i % 5 == 1)
                        {
                            sPinShape = "Cross";
                        }
                        else if (i % 5 == 2)
                        {
                            sPinShape = "Diamond";
                        }
                        else if (i % 5 == 3)
                        {
                            sPinShape = "Square";
                        }
                        else if (i % 5 == 4)
                        {
                            sPinShape = "SquareLong";
                        }
                        float fScale = 1f;
                        Animation xPinAnim;
                        if (i % 2 == 0)
                        {
                            xPinAnim = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Roguelike/Pinmaster/Spawn/Pins/" + sPinShape), new Vector2(7f, 8f), 4, 1, 14, 16, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        }
                        else
                        {
                            fScale = .7f;
                            xPinAnim = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Roguelike/Pinmaster/Spawn/MiniPins/" + sPinShape), new Vector2(5f, 5f), 4, 1, 10, 11, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);

                        }
                        // Integer steps: width/5 = 2, width/6 = 2, height/5 = 4, height/6 = 3.
                        // Example i = 7: iX = 2, iY = 3, so X = 177 + 4 + 0..1 and Y = 134 + 12 +
                        // 0..2.
                        Vector2 v2PinPosition = new Vector2(xPinMasterBac.Left + iX * (xPinMasterBac.Width / 5) + xRand.Next(xPinMasterBac.Width / 6), xPinMasterBac.Top + iY * (xPinMasterBac.Height / 5) + xRand.Next(xPinMasterBac.Height / 6));

                        SortedAnimated xDropped = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2PinPosition, xPinAnim));
                        // Both the effect and its arc watcher outlive the arc, so landed pins stay
                        // on the ground until a PinFader flags the watcher.
                        xDropped.bDestroyAtEnd = false;

                        Vector2 v2PinTargetPosition = Utility.RandomizePositionInsideRectangle(xFallArea, xRand);
                        // Pushes the landing point right in 30–99 unit jumps until it is at least
                        // 40 units right of the rift (x 227).
                        while (v2PinTargetPosition.X < v2PinMasterCenter.X + 40f)
                        {
                            v2PinTargetPosition.X += 30 + CAS.RandomInVisual.Next(70);
                        }
                        // Flight lasts 60–99 frames.
                        int iPinTime = 60 + xRand.Next(40);
                        WhateverFlyingInArcWatcher xMove = (WhateverFlyingInArcWatcher)Program.game._EntityMaster_AddWatcher(new WhateverFlyingInArcWatcher(xDropped, xDropped.xTransform.v2Pos, v2PinTargetPosition, 60 + xRand.Next(120), iPinTime, ushort.MaxValue, .65f * fScale));
                        xMove.fSecondLoopFraction = .5f;
                        xMove.xShadowRC.v2OffsetRenderPos.Y += 4;
                        xMove.bDestroyAtEnd = false;

                        lxDroppedPins.Add(xMove);


                        int iLoops = xRand.Next(3) + 1;
                        int iSteps = 4;
                        // Rotation per step = full turns / (flight / 4), with integer division.
                        // Example: flight 80 and 2 loops gives 2π * 2 / 20 ≈ .628 radians per
                        // step, over 1.5 × 80 = 120 frames. Even pins spin the opposite way.
                        float fRot = MathHelper.TwoPi * iLoops / (iPinTime / iSteps);
                        if (i % 2 == 0)
                        {
                            fRot = -fRot;
                        }
                        Program.game._EntityMaster_AddWatcher(new RotateInSteps(xDropped.xRenderComponent, fRot, iSteps, (int)(iPinTime + iPinTime * xMove.fSecondLoopFraction), true));



                        v2PinPosition = new Vector2(xPinMasterBac.Left + iX * (xPinMasterBac.Width / 5) + xRand.Next(xPinMasterBac.Width / 6), xPinMasterBac.Top + iY * (xPinMasterBac.Height / 5) + xRand.Next(xPinMasterBac.Height / 6));

                    }
                }
                // From the end on, on frames ending in 9, the oldest prop poofs with confetti and
                // is destroyed. Three props are gone by end + 29.
                if (iCounter >= iTriggerEndMoment && iCounter % 10 == 9 && lxDynSpawned.Count > 0)
                {
                    DynamicEnvironment xDE = lxDynSpawned[0];
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xDE.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectA));
                    Program.game._EffectMaster_CreateParticleExplosion(xDE.xTransform.v2Pos + xDE.xRenderComponent.v2OffsetRenderPos, new List<SortedAnimated.SortedAnimatedEffects>
                     {
                            SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Green,
                            SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Yellow,
                                        SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Red,
                                                    SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Pink,
                            SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Blue
                     }, 30, 0f, 0f, 1f, 2f, .95f, 45, 8, RenderMaster.SubRenderLayer.Unregistered);
                    Program.game._EntityMaster_DestroyDynamicEnvironment(xDE.iID);
                    lxDynSpawned.RemoveAt(0);
                }

                // The NPC slides right. Speed follows v = .97v − .02 starting from 8, so it falls
                // to .5 after about 66 frames and covers roughly 200 units. It starts on the frame
                // after spawn, so xNPC is already set.
                if (iCounter > iTriggerEndMoment && fNPCVelocity > .5f)
                {
                    Vector2 v2Rand = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xNPC.xTransform.v2Pos + v2Rand * 4f, SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, v2Rand * 2f, 100));


                    xNPC.xTransform.v2Pos.X += fNPCVelocity;
                    fNPCVelocity *= .97f;
                    fNPCVelocity -= .02f;
                    // Ghost images are left every third frame while the speed is above 2.
                    if (fNPCVelocity > 2f && iCounter % 3 == 0)
                    {
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xNPC.xTransform.v2Pos, xNPC.xRenderComponent));
                    }
                    // Stopping swaps the NPC's animation and starts state 1 with iCounter back at
                    // 0.
                    if (fNPCVelocity <= .5f)
                    {
                        xNPC.xRenderComponent.SwitchAnimation(101);
                        iState = 1;
                        iCounter = 0;
                    }
                    // The server-side position is kept equal to the moved position every frame of
                    // the slide.
                    xNPC.xTransform.v2ServerPos = xNPC.xTransform.v2Pos;
                }
            }
        }
    }
}

/*
 * Runs a timed bullet-pattern challenge in a room: a machine sprite lifts off, then a frame
 * counter drives lists of pattern entries that each fire a kind of enemy projectile when the
 * counter hits their period and offset. Update advances the counter once per frame, runs the
 * per-room script that adds and clears entries at set counts, and fires whichever entries match.
 * Only the non-client side runs the patterns. A server mirrors rockets to clients through numbered
 * instructions and homing volleys through advanced messages, sending spell IDs so both sides
 * number the projectiles the same way. A seeded random source keeps target and rocket choices tied
 * to the room's seed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Steamworks;
using Microsoft.Xna.Framework.Input;
using Forms = System.Windows.Forms;

namespace Bagmen
{
    /// <summary>
    /// Owns the pattern lists, the frame counter and the machine effect; the Fire methods all spawn
    /// projectiles at or near v2Source, and their damage and collider settings are set here rather
    /// than by the caller.
    /// </summary>
    public class RogueLikeBullethellControl : Bagman
    {
        #region Data Structures
        /// <summary>
        /// Pattern entry for a large bullet fired along a fixed direction, with a start speed, an
        /// acceleration factor and a lifetime in frames.
        /// </summary>
        public class MegaPrefab
        {
            /// <summary>
            /// Period and offset: the entry fires on frames where iBulletHellCounter % iModLeft ==
            /// iModRight, so an offset equal to or above the period never fires.
            /// </summary>
            public int iModLeft;
            public int iModRight;
            public Vector2 v2MoveDir;
            public float fAcceleration;
            public float fStartVelocity;
            public int iSurviveTime;

            /// <summary>
            /// Any period of zero or less is raised to 1 so the modulo in Update never divides by
            /// zero.
            /// </summary>
            public MegaPrefab(int iModLeft, int iModRight, Vector2 v2MoveDir, float fStartVelocity, float fAcceleration, int iSurviveTime)
            {
                this.iModLeft = iModLeft;
                this.iModRight = iModRight;
                this.iSurviveTime = iSurviveTime;
                this.fStartVelocity = fStartVelocity;
                this.fAcceleration = fAcceleration;
                this.v2MoveDir = v2MoveDir;



                if(iModLeft <= 0)
                {
                    this.iModLeft = 1;
                }
            }
        }

        /// <summary>
        /// Pattern entry for a rocket; it carries only the period and offset, since the start point
        /// and target come from FireRocket.
        /// </summary>
        public class MissilePrefab
        {
            public int iModLeft;
            public int iModRight;

            public MissilePrefab(int iModLeft, int iModRight)
            {
                this.iModLeft = iModLeft;
                this.iModRight = iModRight;
                if (iModLeft <= 0)
                {
                    this.iModLeft = 1;
                }
            }
        }

        /// <summary>
        /// Pattern entry for a ring of 16 orbiting bullets fired together.
        /// </summary>
        public class OrbitPrefab
        {
            public int iModLeft;
            public int iModRight;
            /// <summary>
            /// Multiplies the drift term in Update, so 1 and -1 turn the ring in opposite
            /// directions.
            /// </summary>
            public int iRotationDirection;
            /// <summary>
            /// Divisor for a drift that grows with the counter: a nonzero value adds
            /// iBulletHellCounter / fStartRot radians to every bullet in the ring, and 0 adds
            /// nothing, so the ring then starts at the same angle each time.
            /// </summary>
            public float fStartRot;

            public OrbitPrefab(int iModLeft, int iModRight, int iRotationDirection, float fStartRot = 0.0f)
            {
                this.iModLeft = iModLeft;
                this.iModRight = iModRight;
                this.iRotationDirection = iRotationDirection;
                this.fStartRot = fStartRot;

                if (fStartRot == 0.0f)
                {
                    fStartRot = -1.0f;
                }

                if (iModLeft <= 0)
                {
                    this.iModLeft = 1;
                }
            }
        }

        /// <summary>
        /// Pattern entry for a fan of bullets that pause and then aim at the locked-on player.
        /// </summary>
        public class DelayedHomingPrefab
        {
            public int iModLeft;
            public int iModRight;
            /// <summary>
            /// Passed to the volley as its iMod: each step removes two bullets and cuts the start
            /// speed by 0.5, so 0 gives 12 bullets at speed 2 and 3 gives 6 at speed 0.5.
            /// </summary>
            public int iVariance;
            /// <summary>
            /// When set, this entry picks a fresh random target before firing; entries without it
            /// reuse whoever xPlayerLockedOnto already holds.
            /// </summary>
            public bool bNewTarget;

            public DelayedHomingPrefab(int iModLeft, int iModRight, int iVariance, bool bNewTarget = false)
            {
                this.iModLeft = iModLeft;
                this.iModRight = iModRight;
                this.iVariance = iVariance;
                this.bNewTarget = bNewTarget;

                if (iModLeft <= 0)
                {
                    this.iModLeft = 1;
                }
            }
        }
        #endregion
        /// <summary>
        /// When false, Update skips both the startup and the patterns, though the outro lift still
        /// runs while the chest is open.
        /// </summary>
        public bool bActive = true;
        public RogueLikeNoDamageChallange_OBSOLETE xChallengeBag;
        public SoG.RogueLikeMode.Room.ChallengeRooms enChallengeID;
        /// <summary>
        /// Frame counter shared by the startup sequence and the patterns; it is reset to 0 when
        /// startup ends, so pattern timings count from liftoff.
        /// </summary>
        public int iBulletHellCounter = 0;
        public int iPhase;
        /// <summary>
        /// Stays 0 until ChangeBulletHellPhase runs; the per-room scripts in Update only run while
        /// it is 0, so a phase change stops them.
        /// </summary>
        public int iPhaseChanges;
        public bool bInStartup = true;
        /// <summary>
        /// Spawn point for homing and mega bullets; orbit bullets start 10 units above it and the
        /// machine sprite is drawn 94 units below it.
        /// </summary>
        public Vector2 v2Source;
        public List<MegaPrefab> lxMegaPrefabs = new List<MegaPrefab>();
        public List<OrbitPrefab> lxOrbitPrefabs = new List<OrbitPrefab>();
        public List<DelayedHomingPrefab> lxDelayedHomingPrefab = new List<DelayedHomingPrefab>();
        public List<MissilePrefab> lxMissilePrefab = new List<MissilePrefab>();

        /// <summary>
        /// Current homing target, kept across volleys; it is only replaced by an entry whose
        /// bNewTarget is set, and becomes null if no player can be targeted.
        /// </summary>
        public SoG.WorldActor xPlayerLockedOnto;
        public SoG.SortedAnimated xBulletHellMachine;
        /// <summary>
        /// Area that rocket end points are picked from.
        /// </summary>
        public Rectangle recMissileTargetArea;

        /// <summary>
        /// Seeded from the room's seed, so target and rocket end point choices repeat for the same
        /// room.
        /// </summary>
        System.Random rand;
        /// <summary>
        /// The three bullet-hell rooms get the same source and target area; any other room ID
        /// leaves v2Source at zero and the area empty.
        /// </summary>
        public RogueLikeBullethellControl(SoG.RogueLikeMode.Room.ChallengeRooms enChallengeID, RogueLikeNoDamageChallange_OBSOLETE xChallengeBag)
        {
            this.enChallengeID = enChallengeID;
            this.xChallengeBag = xChallengeBag;

            if (enChallengeID == SoG.RogueLikeMode.Room.ChallengeRooms.BulletHell01)
            {
                v2Source = new Vector2(320.0f, 60.0f);
                recMissileTargetArea = new Rectangle(168, 125, 307, 183);
                
            }
            else if (enChallengeID == SoG.RogueLikeMode.Room.ChallengeRooms.BulletHell02)
            {
                v2Source = new Vector2(320.0f, 60.0f);
                recMissileTargetArea = new Rectangle(168, 125, 307, 183);
            }
            else if (enChallengeID == SoG.RogueLikeMode.Room.ChallengeRooms.BulletHell03)
            {
                v2Source = new Vector2(320.0f, 60.0f);
                recMissileTargetArea = new Rectangle(168, 125, 307, 183);
            }

            // The machine is spawned at once so the startup in Update can animate it.
            xBulletHellMachine = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2Source + new Vector2(0.0f, 94.0f), SoG.SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_BulletHellMachine, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            rand = new System.Random(SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed);
        }

        /// <summary>
        /// Client side of the rocket mirror: instruction 3 carries the eight values FireRocket
        /// sends, in the same order, and the last one is the server's rocket ID.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                // The ID travels as a float, which holds every ushort exactly, so the cast back
                // loses nothing.
                if (byInstructionID == 3)
                    FireRocket(new Vector2(afParams[0], afParams[1]), new Vector2(afParams[2], afParams[3]), new Vector2(afParams[4], afParams[5]), afParams[6], (ushort)afParams[7]);
            }
        }

        /// <summary>
        /// Sets phase and counter from a and b, clears all four pattern lists and loads the chosen
        /// phase's entries; it also raises iPhaseChanges, which stops the per-room scripts in
        /// Update.
        /// </summary>
        void ChangeBulletHellPhase(int a, int b)
        {
            iPhase = a;
            iBulletHellCounter = b;
            iPhaseChanges++;

            lxDelayedHomingPrefab.Clear();
            lxMegaPrefabs.Clear();
            lxMissilePrefab.Clear();
            lxOrbitPrefabs.Clear();

            // Phase 0: four homing entries in one 100-frame cycle, 10 frames apart, with the first
            // picking a new target and each later one firing a smaller, slower fan.
            if (iPhase == 0)
            {
                lxDelayedHomingPrefab.Add(new DelayedHomingPrefab(100, 0, 0, true));
                lxDelayedHomingPrefab.Add(new DelayedHomingPrefab(100, 10, 1, false));
                lxDelayedHomingPrefab.Add(new DelayedHomingPrefab(100, 20, 2, false));
                lxDelayedHomingPrefab.Add(new DelayedHomingPrefab(100, 30, 3, false));
            }
            else if (iPhase == 1)
            {
                // Phase 1: two rings every 60 frames, turning in opposite directions and 30 frames
                // apart.
                lxOrbitPrefabs.Add(new OrbitPrefab(60, 0, 1, 0.0f));
                lxOrbitPrefabs.Add(new OrbitPrefab(60, 30, -1, 0.0f));
            }
            else if (iPhase == 2)
            {
                // Phase 2 pairs: a slow left/right pair at the start of each 120-frame cycle, then
                // a fast pair at frame 60 with a shorter 60-frame life.
                lxMegaPrefabs.Add(new MegaPrefab(120, 0, new Vector2(-1, 0), 2.0f, 0.98f, 120));
                lxMegaPrefabs.Add(new MegaPrefab(120, 0, new Vector2(1, 0), 2.0f, 0.98f, 120));

                lxMegaPrefabs.Add(new MegaPrefab(120, 60, new Vector2(1, 0), 10.0f, 0.95f, 60));
                lxMegaPrefabs.Add(new MegaPrefab(120, 60, new Vector2(-1, 0), 10.0f, 0.95f, 60));
            }
            else if(iPhase == 3)
            {
                // Phase 3: one rocket every 30 frames.
                lxMissilePrefab.Add(new MissilePrefab(30, 0));
            }
        }

        public override void Update()
        {
            #region Intro
            // Outro: while the chest is open the machine keeps drifting up 1 unit per frame, even
            // though the rest of Update returns below.
            if (xChallengeBag.bOpened == true)
            {
                xBulletHellMachine.xRenderComponent.xTransform.v2Pos.Y -= 1.0f;
            }
            #endregion

            // Nothing advances during cutscenes, once inactive, or after the chest opens.
            if (SoG.Program.game.xCutsceneMaster.bInCutscene || bActive == false || xChallengeBag.bOpened == true)
                return;

            #region Intro
            // Startup runs on every network role so each side animates the liftoff; it returns
            // each frame, so no pattern fires until it ends.
            if (bInStartup == true)
            {
                iBulletHellCounter++;
                if (iBulletHellCounter == 5)
                {
                    xBulletHellMachine.xRenderComponent.AsAnimated().SwitchAnimation(1);
                }
                // Frame 48 spawns the liftoff effect; frames 49 to 74 then raise the machine 4
                // units each, 26 frames for 104 units in all.
                if (iBulletHellCounter == 48)
                {
                    SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xBulletHellMachine.xRenderComponent.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_BulletHellMachine_LiftoffEffect, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                }
                else if (iBulletHellCounter >= 49 && iBulletHellCounter <= 74)
                {
                    xBulletHellMachine.xRenderComponent.xTransform.v2Pos.Y -= 4.0f;
                }
                else if (iBulletHellCounter > 74)
                {
                    // At frame 75 startup ends and the counter goes back to 0, where the per-room
                    // script adds its first entries.
                    bInStartup = false;
                    iBulletHellCounter = 0;
                }
                return;
            }
            #endregion

            // Clients stop here; their projectiles arrive through OnInstruction and
            // OnAdvancedNetworkMessage or through the spell system.
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                return;

            #region PhaseShift Loop Triggers
            // Pattern loops run before this frame's script triggers, so an entry added at count N
            // is first checked at N + 1; an orbit entry added at 0 with offset 0 first fires at
            // 100.
            for(int i = 0; i < lxDelayedHomingPrefab.Count; i++)
            {
                DelayedHomingPrefab xPrefab = lxDelayedHomingPrefab[i];

                // Example: an entry (100, 20) fires at counts 20, 120, 220 and so on.
                if(iBulletHellCounter % xPrefab.iModLeft == xPrefab.iModRight)
                {
                    xBulletHellMachine.xRenderComponent.AsAnimated().SwitchAnimation(3, SoG.Animation.CancelOptions.RestartIfPlaying);
                    int iVariance = xPrefab.iVariance;
                    bool bNewTarget = xPrefab.bNewTarget;

                    if (bNewTarget)
                    {
                        List<SoG.PlayerView> alPlayers = SoG.Program.game._Players_GetPlayersSortedByNumber();

                        // Dead and untargetable players are removed in place; j-- keeps the next
                        // player from being skipped after RemoveAt.
                        for (int j = 0; j < alPlayers.Count; j++)
                        {
                            if (alPlayers[j].xViewStats.bIsDead || alPlayers[j].xEntity.enTargetable == SoG.PlayerEntity.Targetable.Untargetable)
                                alPlayers.RemoveAt(j--);
                        }
                        
                        // The pick uses the seeded rand, so the same room picks the same player
                        // index in the same order.
                        if (alPlayers.Count > 0)
                            xPlayerLockedOnto = alPlayers[rand.Next(alPlayers.Count)].xEntity;
                        else
                            xPlayerLockedOnto = null;
                    }

                    if (xPlayerLockedOnto != null)
                    {
                        // Start speed falls with variance: 2.0 - 0.5 * 3 gives 0.5 for variance 3;
                        // the after-aim speed is always 3.
                        FireDelayedHomingBullet(((SoG.PlayerEntity)xPlayerLockedOnto).Owner, iVariance, 2.0f - 0.5f * iVariance, 3.0f);
                    }
                }
            }

            for (int i = 0; i < lxMegaPrefabs.Count; i++)
            {
                MegaPrefab xPrefab = lxMegaPrefabs[i];

                if (iBulletHellCounter % xPrefab.iModLeft == xPrefab.iModRight)
                {
                    xBulletHellMachine.xRenderComponent.AsAnimated().SwitchAnimation(3);
                    FireMegaBullet(xPrefab.v2MoveDir, xPrefab.fStartVelocity, xPrefab.fAcceleration, xPrefab.iSurviveTime);
                }
            }

            for (int i = 0; i < lxOrbitPrefabs.Count; i++)
            {
                OrbitPrefab xPrefab = lxOrbitPrefabs[i];

                // Each matching orbit entry fires a full ring of 16 bullets on that frame.
                if (iBulletHellCounter % xPrefab.iModLeft == xPrefab.iModRight)
                {
                    xBulletHellMachine.xRenderComponent.AsAnimated().SwitchAnimation(3);

                    // j runs 0, 2, ..., 30, which is 16 bullets spaced evenly around a full turn.
                    for (int j = 0; j < 32; j += 2)
                    {
                        // Angles run from 0 to 30/32 of a turn in steps of 1/16 turn; the -π below
                        // shifts the whole ring without changing the spacing.
                        float fAngle = (j / 32.0f) * ((float)Math.PI) * 2.0f;

                        // Drift example: with fStartRot -30 and direction 1 at count 300, every
                        // angle gets 300 / -30 = -10 radians; turn speed is 0.0025 and outward
                        // speed 1.
                        FireOrbitBullet(xPrefab.iRotationDirection, -((float)Math.PI) + fAngle + (xPrefab.fStartRot != 0.0f ? iBulletHellCounter / xPrefab.fStartRot : 0.0f) * xPrefab.iRotationDirection, 0.0025f, 1.0f);
                    }
                }
            }

            for(int i = 0; i < lxMissilePrefab.Count; i++)
            {
                MissilePrefab xPrefab = lxMissilePrefab[i];

                if(iBulletHellCounter % xPrefab.iModLeft == xPrefab.iModRight)
                {
                    // Rockets start from (320, -100) with a random x in [-0.5, 0.5) and y fixed at
                    // -0.5 before normalizing; this uses RandomInVisual, not the seeded rand.
                    FireRocket(new Vector2(320, -100), Vector2.Normalize(new Vector2((float)SoG.CAS.RandomInVisual.NextDouble() - 0.5f, -0.5f)));
                }
            }
            #endregion

            #region Triggers Phase1
            // Each room's script checks exact counts, so an entry set is added or cleared only
            // once; after 1600 nothing new is scheduled and the counter keeps rising.
            if (enChallengeID == SoG.RogueLikeMode.Room.ChallengeRooms.BulletHell01)
            {
                if (iPhaseChanges == 0)
                {
                    // Two rings per 100-frame cycle, 50 frames apart and turning opposite ways.
                    if (iBulletHellCounter == 0)
                    {
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 0, 1, 0.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 50, -1, 0.0f));
                    }
                    
                    // Five mega bullets per 125-frame cycle, one every 25 frames, sweeping from
                    // left through down to right.
                    if (iBulletHellCounter == 300)
                    {
                        lxMegaPrefabs.Add(new MegaPrefab(125, 0, new Vector2(-1, 0), 2.0f, 0.96f, 75));
                        lxMegaPrefabs.Add(new MegaPrefab(125, 25, Vector2.Normalize(new Vector2(-0.5f, 0.5f)), 2.0f, 0.96f, 75));
                        lxMegaPrefabs.Add(new MegaPrefab(125, 50, Vector2.Normalize(new Vector2(0.0f, 1.0f)), 2.0f, 0.96f, 75));
                        lxMegaPrefabs.Add(new MegaPrefab(125, 75, Vector2.Normalize(new Vector2(0.5f, 0.5f)), 2.0f, 0.96f, 75));
                        lxMegaPrefabs.Add(new MegaPrefab(125, 100, Vector2.Normalize(new Vector2(1.0f, 0.0f)), 2.0f, 0.96f, 75));
                    }
                    if (iBulletHellCounter == 600)
                    {
                        lxMegaPrefabs.Clear();
                    }

                    // Homing fans every 140 frames: a 12-bullet fan with a new target, then 10 and
                    // 8 bullets at the same player 10 and 20 frames later.
                    if (iBulletHellCounter == 800)
                    {
                        lxDelayedHomingPrefab.Add(new DelayedHomingPrefab(140, 0, 0, true));
                        lxDelayedHomingPrefab.Add(new DelayedHomingPrefab(140, 10, 1, false));
                        lxDelayedHomingPrefab.Add(new DelayedHomingPrefab(140, 20, 2, false));
                    }

                    if (iBulletHellCounter == 1200)
                    {
                        lxMegaPrefabs.Add(new MegaPrefab(150, 0, new Vector2(-1, 0), 2.0f, 0.96f, 50));
                        lxMegaPrefabs.Add(new MegaPrefab(150, 50, Vector2.Normalize(new Vector2(0.0f, 1.0f)), 2.0f, 0.96f, 50));
                        lxMegaPrefabs.Add(new MegaPrefab(150, 100, Vector2.Normalize(new Vector2(1.0f, 0.0f)), 2.0f, 0.96f, 50));
                    }

                    // Clears the mega, homing and orbit lists, which ends this room's patterns.
                    if (iBulletHellCounter == 1600)
                    {
                        lxMegaPrefabs.Clear();
                        lxDelayedHomingPrefab.Clear();
                        lxOrbitPrefabs.Clear();
                    }
                }
            }
            #endregion

            #region Triggers Phase2
            if (enChallengeID == SoG.RogueLikeMode.Room.ChallengeRooms.BulletHell02)
            {
                if (iPhaseChanges == 0)
                {
                    if (iBulletHellCounter == 0)
                    {
                        // Ten same-direction rings in a 100-frame cycle, so a ring fires every 10
                        // frames.
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 0, 1, 0.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 10, 1, 0.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 20, 1, 0.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 30, 1, 0.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 40, 1, 0.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 50, 1, 0.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 60, 1, 0.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 70, 1, 0.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 80, 1, 0.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 90, 1, 0.0f));
                    }

                    // Four mega bullets per 125-frame cycle at offsets 0, 25, 75 and 100, none at
                    // 50.
                    if (iBulletHellCounter == 300)
                    {
                        lxMegaPrefabs.Add(new MegaPrefab(125, 25, Vector2.Normalize(new Vector2(-0.5f, 0.5f)), 2.0f, 0.96f, 75));
                        lxMegaPrefabs.Add(new MegaPrefab(125, 0, Vector2.Normalize(new Vector2(0.5f, 0.5f)), 2.0f, 0.96f, 75));
                        lxMegaPrefabs.Add(new MegaPrefab(125, 75, Vector2.Normalize(new Vector2(-0.4f, 0.3f)), 2.0f, 0.96f, 75));
                        lxMegaPrefabs.Add(new MegaPrefab(125, 100, Vector2.Normalize(new Vector2(0.7f, 0.3f)), 2.0f, 0.96f, 75));
                    }

                    // Two rocket entries 40 frames apart in an 80-frame cycle give one rocket
                    // every 40 frames.
                    if (iBulletHellCounter == 800)
                    {
                        lxMissilePrefab.Add(new MissilePrefab(80, 0));
                        lxMissilePrefab.Add(new MissilePrefab(80, 40));
                    }

                    if (iBulletHellCounter == 1200)
                    {
                        // Ten counter-rotating rings join the first ten, so from here two rings
                        // fire every 10 frames.
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 0, -1, 0.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 10, -1, 0.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 20, -1, 0.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 30, -1, 0.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 40, -1, 0.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 50, -1, 0.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 60, -1, 0.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 70, -1, 0.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 80, -1, 0.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(100, 90, -1, 0.0f));
                    }

                    // The missile list is not cleared here, so the rockets added at 800 keep
                    // firing after this count.
                    if (iBulletHellCounter == 1600)
                    {
                        lxMegaPrefabs.Clear();
                        lxDelayedHomingPrefab.Clear();
                        lxOrbitPrefabs.Clear();
                    }
                }
            }
            #endregion

            #region Triggers Phase3
            else if (enChallengeID == SoG.RogueLikeMode.Room.ChallengeRooms.BulletHell03)
            {
                if (iPhaseChanges == 0)
                {
                    if (iBulletHellCounter == 0)
                    {
                        // Seven rings in a 120-frame cycle, 10 frames apart, each drifting by
                        // count / -30 so the spiral's start angle keeps turning.
                        lxOrbitPrefabs.Add(new OrbitPrefab(120, 0, 1, -30.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(120, 10, 1, -30.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(120, 20, 1, -30.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(120, 30, 1, -30.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(120, 40, 1, -30.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(120, 50, 1, -30.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(120, 60, 1, -30.0f));
                    }
                    if (iBulletHellCounter == 300)
                    {
                        // The 1200-frame period with offsets 301 to 701 makes each entry fire
                        // once, at 301, 401, 501, 601 and 701, before the clear at 800 removes
                        // them.
                        lxMegaPrefabs.Add(new MegaPrefab(1200, 100 + 201, Vector2.Normalize(new Vector2(-1.0f, 0.5f)), 2.0f, 0.96f, 75));
                        lxMegaPrefabs.Add(new MegaPrefab(1200, 100 + 301, Vector2.Normalize(new Vector2(-0.5f, 0.5f)), 2.0f, 0.96f, 75));
                        lxMegaPrefabs.Add(new MegaPrefab(1200, 100 + 401, Vector2.Normalize(new Vector2(-0.0f, 0.5f)), 2.0f, 0.96f, 75));
                        lxMegaPrefabs.Add(new MegaPrefab(1200, 100 + 501, Vector2.Normalize(new Vector2(0.5f, 0.5f)), 2.0f, 0.96f, 75));
                        lxMegaPrefabs.Add(new MegaPrefab(1200, 100 + 601, Vector2.Normalize(new Vector2(1.0f, 0.5f)), 2.0f, 0.96f, 75));
                    }

                    if (iBulletHellCounter == 800)
                    {
                        lxMegaPrefabs.Clear();
                        // Mega entries are cleared and seven rings turning the other way are
                        // added, with offsets 0 to 40 then 100 and 110, leaving a gap in the
                        // cycle.
                        lxOrbitPrefabs.Add(new OrbitPrefab(120, 0, -1, 30.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(120, 10, -1, 30.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(120, 20, -1, 30.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(120, 30, -1, 30.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(120, 40, -1, 30.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(120, 100, -1, 30.0f));
                        lxOrbitPrefabs.Add(new OrbitPrefab(120, 110, -1, 30.0f));
                    }

                    // The missile list is not cleared here; this room never adds rockets.
                    if (iBulletHellCounter == 1600)
                    {
                        lxMegaPrefabs.Clear();
                        lxDelayedHomingPrefab.Clear();
                        lxOrbitPrefabs.Clear();
                    }
                }
            }
            #endregion

            // The counter advances once per pattern frame, after all triggers, so scripts and
            // entries see the same count within a frame.
            iBulletHellCounter++;
        }


        /// <summary>
        /// The instruction byte is always read first; only clients act, and instruction 1 mirrors a
        /// homing volley.
        /// </summary>
        public override void OnAdvancedNetworkMessage(SoG.InMessage msg)
        {
            byte byInstruction = msg.ReadByte();

            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                if (byInstruction == 1)
                {
                    // The reads below follow the server's write order (connection ID, iMod, two
                    // speeds, ID pool), and C# evaluates the call's arguments left to right, so
                    // each value lands in the right parameter.
                    long id = msg.ReadInt64();
                    if (SoG.Program.game.dixPlayers.ContainsKey(id))
                    {
                        // If the connection ID is unknown the rest is not read and no volley
                        // fires.
                        FireDelayedHomingBulletClient(SoG.Program.game.dixPlayers[id], msg.ReadInt32(), msg.ReadSingle(), msg.ReadSingle(), msg.ReadUInt16());
                    }
                }
            }
        }

        /// <summary>
        /// Picks a rocket end point at random in recMissileTargetArea, retrying while it overlaps
        /// static collision within radius 3, then fires at speed 4.
        /// </summary>
        public void FireRocket(Vector2 v2Pos, Vector2 v2Dir)
        {
            Rectangle recRect = this.recMissileTargetArea;
            // Next(n) returns 0 to n - 1, so points lie from X to X + Width - 1 and from Y to Y +
            // Height - 1.
            Vector2 v2Pos2 = new Vector2(recRect.X + rand.Next(recRect.Width), recRect.Y + rand.Next(recRect.Height));
            while (SoG.Program.game._CollisionMaster_CheckVsStatic(v2Pos2, 3.0f, 1))
            {
                v2Pos2 = new Vector2(recRect.X + rand.Next(recRect.Width), recRect.Y + rand.Next(recRect.Height));
            }

            float velocity = 4.0f;
            FireRocket(v2Pos, v2Dir, v2Pos2, velocity);
        }

        /// <summary>
        /// iID of ushort.MaxValue means a new rocket with a freshly assigned ID; any other value
        /// reuses that ID so a client's copy matches the server's.
        /// </summary>
        public void FireRocket(Vector2 v2Pos, Vector2 v2Dir, Vector2 v2EndTarget, float fVelocity, ushort iID = ushort.MaxValue)
        {
            SoG._EnemySpells_Rocket xRocket = null;
            
            if (iID == ushort.MaxValue)
                xRocket = SoG.Program.game._EntityMaster_AddSpellInstance(SoG.SpellCodex.SpellTypes._EnemySpells_Rocket, this, v2Pos) as SoG._EnemySpells_Rocket;
            else
                xRocket = SoG.Program.game._EntityMaster_AddSpellInstance(iID, SoG.SpellCodex.SpellTypes._EnemySpells_Rocket, this, v2Pos) as SoG._EnemySpells_Rocket;

            SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamRocketSmoke, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            
            xRocket.v2EndTarget = v2EndTarget;
            xRocket.v2Direction = v2Dir;
            xRocket.v2FireDirection = v2Dir;
            xRocket.fVelocity = fVelocity;

            // Damage 25 and knockback 15 are set only off the client.
            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                xRocket.xAttackPhasePlayer.xStats.iBaseDamage = 25;
                xRocket.xAttackPhasePlayer.xStats.fKnockBack = 15.0f;
            }

            // Rotation points the sprite along v2Dir using the negated angle plus half a turn.
            xRocket.xRenderComponent.fRotation = -SoG.Utility.Vector2ToRadians(v2Dir) + ((float)Math.PI);

            // Sends the rocket's ID, so clients build theirs through OnInstruction with the same
            // ID.
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(3, v2Pos.X, v2Pos.Y, v2Dir.X, v2Dir.Y, v2EndTarget.X, v2EndTarget.Y, fVelocity, xRocket.iID);
            }
        }

        /// <summary>
        /// Sends the volley first, including the current spell ID pool, then creates the bullets,
        /// so the server's bullets are numbered from the value just sent; single-player skips the
        /// message.
        /// </summary>
        public void FireDelayedHomingBullet(SoG.PlayerView xTarget, int iMod, float fMaxVelocity, float fAfterAimVelocity)
        {
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                return;

            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SoG.OutMessage msg = CreateMessage(false);
                msg.Write((byte)1);
                msg.Write(xTarget.iConnectionIdentifier);
                msg.Write(iMod);
                msg.Write(fMaxVelocity);
                msg.Write(fAfterAimVelocity);
                msg.Write(SoG.ISpellInstance.iIDPool);
                SendMessage(msg);
            }

            // Fires 12 - 2 * iMod bullets spaced 2π / (24 - 4 * iMod) apart, which always covers
            // just under half a turn: iMod 0 gives 12 bullets π/12 apart, iMod 3 gives 6 bullets
            // π/6 apart.
            for (int i = 0; i < 12 - (iMod * 2); i++)
            {
                // The spread starts 0.1 radians past angle 0.
                float fAngle = (i / (24.0f - (iMod * 4))) * ((float)Math.PI) * 2.0f;

                Vector2 v2MoveDir = SoG.Utility.RadiansToVector2(fAngle + 0.1f);

                FireDelayedHomingBullet(fMaxVelocity, fAfterAimVelocity, v2MoveDir, xTarget.xEntity.xTransform);
            }
        }

        /// <summary>
        /// Client copy of the volley: it sets the spell ID pool to the server's start value first,
        /// so the bullets it creates are numbered from the same start as the server's.
        /// </summary>
        public void FireDelayedHomingBulletClient(SoG.PlayerView xTarget, int iMod, float fMaxVelocity, float fAfterAimVelocity, ushort iStartAtID)
        {
            SoG.ISpellInstance.iIDPool = iStartAtID;

            for (int i = 0; i < 12 - (iMod * 2); i++)
            {
                float fAngle = (i / (24.0f - (iMod * 4))) * ((float)Math.PI) * 2.0f;

                Vector2 v2MoveDir = SoG.Utility.RadiansToVector2(fAngle + 0.1f);

                FireDelayedHomingBullet(fMaxVelocity, fAfterAimVelocity, v2MoveDir, xTarget.xEntity.xTransform);
            }
        }

        /// <summary>
        /// Creates one homing bullet at v2Source aimed at xAimTowards; no network role check, so
        /// both the server and client volley paths call it.
        /// </summary>
        public void FireDelayedHomingBullet(float fMaxVelocity, float fAfterAimVelocity, Vector2 v2StartMove, SoG.TransformComponent xAimTowards)
        {
            Vector2 v2Pos = v2Source;
            
            SoG._EnemySpells_DelayedHomingBullet pellet = (SoG._EnemySpells_DelayedHomingBullet)SoG.Program.GetTheGame()._EntityMaster_AddSpellInstance(SoG.SpellCodex.SpellTypes._EnemySpells_DelayedHomingBullet, this, v2Pos);
            pellet.xSpellOwner = this;
            pellet.fVelocityAfterAim = fAfterAimVelocity;
            pellet.fVelocityAtStart = fMaxVelocity;
            pellet.v2MoveDir = v2StartMove;
            pellet.xAimTowards = xAimTowards;
            // The bullet pauses 10 frames, then aims over 50, per the spell's own logic.
            pellet.iFreezeTime = 10;
            pellet.iAimTime = 50;
            ((SoG.SphereCollider)pellet.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3.0f;
            pellet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            pellet.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
            pellet.xAttackPhasePlayer.xStats.fKnockBack = 10.0f;
            pellet.xAttackPhasePlayer.xStats.iBaseDamage = 10;
            pellet.xAttackPhasePlayer.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllButPerfectGuard;
            pellet.xAttackPhasePlayer.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
            pellet.xAttackPhasePlayer.xStats.enAttackType = SoG.AttackStats.Type.Physical;
            // Limits where the bullet can act; the same area is used by orbit and mega bullets.
            pellet.recOnlyActivateWithin = new Rectangle(168, 102, 309, 185);
            pellet.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);
        }

        /// <summary>
        /// Spawns one orbit bullet 10 units above v2Source; the values are passed both in the
        /// spell's parameter array and set on its fields.
        /// </summary>
        public void FireOrbitBullet(int iRotDir, float fRotStart, float fRotVelocity, float fDistanceVelocity)
        {
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                return;

            Vector2 v2Pos = v2Source - new Vector2(0.0f, 10.0f);

            SoG._EnemySpells_GenericOrbitBullet xBullet = (SoG._EnemySpells_GenericOrbitBullet)SoG.Program.GetTheGame()._EntityMaster_AddSpellInstance(SoG.SpellCodex.SpellTypes._EnemySpells_GenericOrbit, this, v2Pos, true, new float[] { iRotDir, fRotStart, fRotVelocity, 0.0f, fDistanceVelocity, v2Pos.X, v2Pos.Y });
            
            xBullet.xSpellOwner = this;
            xBullet.fCurRot = fRotStart;
            xBullet.iRotDir = iRotDir;
            xBullet.fRotSpeed = fRotVelocity;
            xBullet.fDistanceSpeed = fDistanceVelocity;
            xBullet.xOrbitTransform = new SoG.TransformComponent(v2Pos);
            ((SoG.SphereCollider)xBullet.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3.0f;
            xBullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            xBullet.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
            // Orbit bullets are not stopped by walls.
            xBullet.bHitStatic = false;
            xBullet.xAttackPhasePlayer.xStats.fKnockBack = 10.0f;
            xBullet.xAttackPhasePlayer.xStats.iBaseDamage = 10;
            xBullet.xAttackPhasePlayer.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllButPerfectGuard;
            xBullet.xAttackPhasePlayer.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
            xBullet.xAttackPhasePlayer.xStats.enAttackType = SoG.AttackStats.Type.Physical;
            xBullet.recOnlyActivateWithin = new Rectangle(168, 102, 309, 185);
            xBullet.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);
        }

        /// <summary>
        /// Spawns one mega bullet at v2Source with damage 20 and knockback 50, twice the damage and
        /// five times the knockback of homing and orbit bullets.
        /// </summary>
        public void FireMegaBullet(Vector2 v2Direction, float fVelocity, float fAcceleration, int iSurviveTime)
        {
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                return;
            SoG._EnemySpells_GundamMegabullet bullet = (SoG._EnemySpells_GundamMegabullet)SoG.Program.GetTheGame()._EntityMaster_AddSpellInstance(SoG.SpellCodex.SpellTypes._EnemySpells_GundamMegabullet, this, v2Source, true, new float[] { fVelocity, fAcceleration });
            bullet.fVelocity = fVelocity;
            bullet.v2Direction = v2Direction;
            ((SoG.SphereCollider)bullet.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3.0f;
            bullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            bullet.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
            bullet.xAttackPhasePlayer.xStats.fKnockBack = 50.0f;
            bullet.xAttackPhasePlayer.xStats.iBaseDamage = 20;
            bullet.xAttackPhasePlayer.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllButPerfectGuard;
            bullet.xAttackPhasePlayer.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
            bullet.xAttackPhasePlayer.xStats.enAttackType = SoG.AttackStats.Type.Physical;
            // iDestroyAt takes the prefab's lifetime, for example 75 frames for the room 1 megas.
            bullet.iDestroyAt = iSurviveTime;
            bullet.fAcceleration = fAcceleration;
            bullet.recOnlyActivateWithin = new Rectangle(168, 102, 309, 185);
            bullet.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);
        }
    }
}

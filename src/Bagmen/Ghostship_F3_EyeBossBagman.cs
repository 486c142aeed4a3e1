/*
 * Runs a multi-stage eye boss fight. OnAdd builds the arena and picks either the full intro (stage
 * -3) or a short reload intro (stage -11). Update is a per-frame state machine keyed on iStage,
 * with iCounter as its frame timer; alongside it run timers for darkness eyes, exploding wall eyes
 * and automatic small lasers. OnInstruction handles numbered instructions that come from
 * cutscenes, from the boss's own logic and from the server. The server makes every random or timed
 * choice and sends seeds, IDs and stage values, so each client rebuilds the same spawns and
 * stages. Clients mostly apply those instructions instead of choosing patterns themselves.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Watchers;
using SoG;
using Behaviours;

namespace Bagmen
{
    /// <summary>
    /// Bagman for the eye boss room. It owns the stage counters, the color-laser eye effects, the
    /// twilight eye overlay, the spawned enemy lists and the two fire labyrinths that the stage
    /// code reads and rewrites every frame. Fields are public so that instructions and the boss AI
    /// can drive the same state.
    /// </summary>
    public class Ghostship_F3_EyeBossBagman : Bagman
    {
        /// <summary>
        /// Animations of the laser eyes.
        /// </summary>
        public enum AnimationKeys : ushort
        {
            Normal,
            Preparing,
            Closed,
            Blink,
            Cleanup,
            Confused,
            LightningStrike,
            ShockStrike,
            Reset
        }
        /// <summary>
        /// Instruction numbers handled by OnInstruction.
        /// </summary>
        public enum InstructionTypes : byte
        {
            /// <summary>
            /// These values match branches in OnInstruction. 12 deals 200 damage to the boss, 13
            /// picks the next attack after the boss has jumped out, and 20 runs the death teardown.
            /// </summary>
            HitWall = 12,
            NotifyWallBounceStop = 13,
            NotifyDeath = 20
        }

        /// <summary>
        /// Stage 2 fills this list with one crate per shuffled color. Stage 3 then removes entries
        /// only from the front, so the list order is the order in which players must destroy them.
        /// Once every entry is gone, or the explosion branch clears the list, the stage moves on.
        /// </summary>
        public List<CrateArchetype> lxColoredChargingEyeballs = new List<CrateArchetype>();        // The evil orb things you see that you blow up
        /// <summary>
        /// Stage 2 sets this to all four colors in shuffled order. Stages 30 and 35 set it to a
        /// shuffled list with the last entry dropped, which leaves three colors. Stages 31 and 36
        /// set it to the three colors left after removing the newly chosen one. It is cleared once
        /// the boss AI reports the blast.
        /// </summary>
        public List<Color> lcolListOfChosenColors = new List<Color>();        // The four colors that the player get to chose from, shuffled, what is shown.

        /// <summary>
        /// Starts as Transparent, which matches none of the four colors. The first do/while pick is
        /// therefore accepted at once, and only later picks can loop.
        /// </summary>
        public Color colLastChosenColor = Color.Transparent;                                        // Stops color spam. All color patterns, when they're about to choose a color they check if it's the previous color (this one), and if it is they re-randomise until it's different
        public int iPreviousGhostSkullHolePos = -1;

        /// <summary>
        /// Filled in OnAdd in red, yellow, blue, green order. On harder difficulty, stages 31 and
        /// 36 shuffle their positions, so after that an index only gives the color, not the spot on
        /// the wall.
        /// </summary>
        public List<SortedAnimated> lxLaserEyes = new List<SortedAnimated>();   // The color eyes
        /// <summary>
        /// Same color order as lxLaserEyes. Indexes 0 and 2 start on the left (X 122) and 1 and 3
        /// on the right (X 474) with flipped sprites. Stage 36 recomputes the flip from X after
        /// shuffling.
        /// </summary>
        public List<SortedAnimated> lxLaserEyesSide = new List<SortedAnimated>();   // The color eyes used for side lasers

        public int iGhostThingCounter;

        public int iForceTwilightEye_Counter;
        public int iForceTwilightEye_Stage;

        /// <summary>
        /// Negative values are intro, cutscene and death states. 0 is the wall "chill" phase that
        /// picks the next pattern. Higher values are the individual patterns. Instruction 19 lets
        /// the server overwrite it on clients.
        /// </summary>
        public int iStage;
        public int iSubStage;
        /// <summary>
        /// Frame timer for the current stage. It is incremented once per Update, partway through.
        /// Intro stages see the value before that increment and the main pattern stages see it
        /// after, so a stage set with iCounter = 0 first runs its branch with 1.
        /// </summary>
        public int iCounter;
        public int iColorLasersFired;

        public SortedAnimated xTwilightEye;

        /// <summary>
        /// Reseeded from a network seed: instruction 21 on clients, the chill phase on the server.
        /// The shuffles and color picks in stages 30-36 then come out the same on every machine.
        /// </summary>
        public System.Random randColorLaser = new System.Random();
        /// <summary>
        /// Reseeded by instruction 22, or by the server when it picks the labyrinth pattern. Gap
        /// positions in stage 80 are drawn only from this generator, so all machines plan identical
        /// labyrinths.
        /// </summary>
        public System.Random randFireLabyrinth = new System.Random();
        /// <summary>
        /// Two labyrinths take turns. While one is drawn by the sweeping laser, the other, from the
        /// previous pass, is torn down.
        /// </summary>
        public FireLabyrinth xLabyrinth_FromRight = new FireLabyrinth();
        public FireLabyrinth xLabyrinth_FromLeft = new FireLabyrinth();


        /// <summary>
        /// The collider that stops all players from being able to leave the screen to the right.
        /// </summary>
        public Collider colStopFromZoningCollider = new BoxCollider(new Microsoft.Xna.Framework.Rectangle(53, 140, 62, 120));
        /// <summary>
        /// Registered as an outline collider when the first twilight shift moves the intro to stage
        /// -4. It is switched off in the death instruction together with colStopFromZoningCollider.
        /// </summary>
        public Collider colBotStopFromZoningCollider = new BoxCollider(new Microsoft.Xna.Framework.Rectangle(242, 306, 111, 54));



        /// <summary>
        /// Spawners created in stage 21. Stage 21 closes and replaces them at counter 600, and
        /// instruction 0 closes them without clearing the list.
        /// </summary>
        public List<GhostEye_VerticalBulletHellSpawner> lxBulletHellEyesForPattern = new List<GhostEye_VerticalBulletHellSpawner>();   // Bounce bullethell thing eye things that span out lol
        /// <summary>
        /// Exploding rolling eyes from SpawnEye. A detonation pass gives each one a blow time
        /// staggered by its index and then clears the list, so the next batch counts from index 0
        /// again.
        /// </summary>
        public List<Enemy> lxRollingEyesSpawned = new List<Enemy>();                                                          // To stop spam, you know, when the networking goes a bit... no
        /// <summary>
        /// Only this list drives TargetDarkness. Update drops entries whose HP has reached zero,
        /// and the death state kills the first entry every 8 frames.
        /// </summary>
        public List<Enemy> lxDarknessEnemies = new List<Enemy>();
        /// <summary>
        /// SpawnDarknessEye adds new eyes here, and the spawn cap counts this list together with
        /// lxDarknessEnemies.
        /// </summary>
        public List<Enemy> lxQueuedDarknessEnemies = new List<Enemy>();


        /// <summary>
        /// OnAdd dereferences this at once, so it must be set before OnAdd runs.
        /// </summary>
        public Boss xEyeBoss;

        /// <summary>
        /// Eased toward TargetDarkness by 5% of the gap each frame, and snapped to 0 once it is
        /// below 0.01 with a target of 0.
        /// </summary>
        public float fCurrentDarkness;
        public int iDarknessEnemyCounter;

        public int iStuffDoneAfterJumpOut;
        /// <summary>
        /// Set to 12 by OnTwilightShiftBlock and counted down each Update. Blocked twilight
        /// attempts inside that window do nothing.
        /// </summary>
        public int iTwilightBlockCooldown;
        /// <summary>
        /// Counts chill phases modulo 4. It picks focus fire (1), bullet hell or concentric lasers
        /// (2), color laser (3) or fire labyrinth (0).
        /// </summary>
        public int iCycleState;
        /// <summary>
        /// Intro darkness multiplier. It rises by 0.01 a frame up to 0.7 and, in stage -4 after 60
        /// frames, falls by 0.03 a frame to 0.
        /// </summary>
        public float fIntroDarkness;
        public int iPatternBSpawns;
        /// <summary>
        /// Worst client delay as the server measured it when choosing the labyrinth, sent in
        /// instruction 22. All machines therefore restart stage 80 at the same negative counter.
        /// </summary>
        private int iReportedWorstDelay;
        /// <summary>
        /// Counts frames spent in stage 0 or above. The chill-time scaling divides it by 60 to get
        /// seconds of battle.
        /// </summary>
        public int iFramesInBattle;

        /// <summary>
        /// Fraction of the maximum darkness eyes currently alive. On difficulty 0 the divisor gets
        /// one extra slot, so full darkness cannot be reached there. For example, with a maximum of
        /// 4, three eyes give 3/5 = 0.6 on difficulty 0 but 3/4 = 0.75 on higher difficulties.
        /// </summary>
        public float TargetDarkness { get { return lxDarknessEnemies.Count / (float)(MaxDarknessEyes + (CAS.DifficultySetting > 0 ? 0 : 1)); } }
        /// <summary>
        /// Read from the debug float table on every access and truncated to int, so a change to
        /// that value takes effect immediately.
        /// </summary>
        public int MaxDarknessEyes { get { return (int)DebugKing.GetDebugFloat(DebugKing.DebugValueKeys.Eye_DarknessEyes_AmountUntilMaxBlind); } }


        /// <summary>
        /// Builds the arena once when the bagman is added: connect guard, blocking colliders, the
        /// light, the eight color-laser eyes and the twilight eye. It then takes one of two start
        /// paths. The reload path (flag "eyeopenQ", roguelike or arena refight) sets stage -11 and
        /// returns early. The full intro path stays in stage -3, scales HP from the debug
        /// percentage and adds a ground trigger.
        /// </summary>
        public override void OnAdd()
        {
            // Only the server adds the "boss" connect guard. Clients and local games skip it.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Add("boss");
            }


            iStage = -3;

            // Replaces the collider from the field initializer. Both start paths register this new
            // rectangle, not the initializer's one.
            colStopFromZoningCollider = new BoxCollider(new Rectangle(34, 150, 87, 98));

            Program.game.xEntityMaster.xTwilightControl.lxAffectedThings.Add(this);


            // Setup the WOE logic watcher
            xWallOfEyes = new WallOfEyesWatcher();
            // The watcher must be created here, before the start paths below set its iState and
            // call SetupPreSpawn on it.
            Program.game._EntityMaster_AddWatcher(xWallOfEyes);
            xWallOfEyes.ScanForEyes();


            // Create a lil' light 
            DynamicLight dLightTemp = new DynamicLight();
            // The light shares the local player's transform object, so it follows that player, and
            // it is also mounted to this bagman.
            dLightTemp.xRenderComponent.xTransform = CAS.LocalPlayer.xEntity.xTransform;
            dLightTemp.xRenderComponent.dixAnimations.Add(0, new Animation(0, 0, Program.GetTheGame().xRenderMaster.dstxLightSources["OmniLightRad100"], new Vector2(100, 100), 4, 1, 200, 200, 0, 0, 1, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true));
            dLightTemp.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            dLightTemp.SetScale(new Vector2(0.11f, 0.19f));
            dLightTemp.xMountObject = this;
            dLightTemp.enDestructionType = DynamicLight.DestructionType.Immediate;
            dLightTemp.fFlicker = 0.3f;
            dLightTemp.iFlickerInterval = 15;
            Program.GetTheGame()._DynamicLight_CreateDynamicLight(dLightTemp);


            // Block the player from clipping, whatnot
            BoxCollider colBlockTemp = new BoxCollider(55, 308, 480, 31);    // Bottom
            // Layer 15 is also the mask used by the fire labyrinth raycast in stage 80, so these
            // three boxes are where the sweeping laser target stops.
            colBlockTemp.ibitLayers = Utility.CreateIntMask(15);
            Program.game.xCollisionMaster.RegisterStaticCollider(colBlockTemp);
            colBlockTemp = new BoxCollider(483, 87, 114, 246);    // Right
            colBlockTemp.ibitLayers = Utility.CreateIntMask(15);
            Program.game.xCollisionMaster.RegisterStaticCollider(colBlockTemp);
            colBlockTemp = new BoxCollider(17, 56, 98, 297);    // Left
            colBlockTemp.ibitLayers = Utility.CreateIntMask(15);
            Program.game.xCollisionMaster.RegisterStaticCollider(colBlockTemp);


            // Setup laser eyes for the color mechanic
            for (int i = 0; i < 4; i++)
            {
                // Index order red, yellow, blue, green. GetColorName and the later shuffles depend
                // only on the texture color, not on this index.
                string sName = "Red";
                if (i == 1) { sName = "Yellow"; }
                else if (i == 2) { sName = "Blue"; }
                else if (i == 3) { sName = "Green"; }
                // Keys 1-6 jump to a start frame and then either replay themselves or chain on;
                // key 3 chains into key 4, which loops. Key 7 plays from frame 29 and holds on its
                // last frame, because it clamps. Key 9 hides the graphics when it ends. Key 20
                // chains into 21. Stages 31 and 36 switch to 7 only when the active key is below
                // 20, and stage 39 switches every eye to 9.
                Dictionary<ushort, Animation> dixAnimsTemp = new Dictionary<ushort, Animation>()
                {
                    { 0, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser" + sName), new Vector2(0,0), 4, 8, 67, 42, 0, 0, 10, Animation.LoopSettings.Clamp, 0, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrame, 3), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, "EvilEye_ColorEyeOpen"))
                    ) },
                    { 1, new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser" + sName), new Vector2(0,0), 4, 10, 67, 42, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 9)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))
                    ) },
                    { 2, new Animation(2, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser" + sName), new Vector2(0,0), 4, 12, 67, 42, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 11)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2))
                    ) },
                    { 3, new Animation(3, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser" + sName), new Vector2(0,0), 4, 22, 67, 42, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 13)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 4))
                    ) },
                    { 4, new Animation(4, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser" + sName), new Vector2(0,0), 4, 24, 67, 42, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 23)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 4))
                    ) },
                    { 5, new Animation(5, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser" + sName), new Vector2(0,0), 4, 26, 67, 42, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 25)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 5))
                    ) },
                    { 6, new Animation(5, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser" + sName), new Vector2(0,0), 4, 28, 67, 42, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 27)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 6))
                    ) },
                    { 7, new Animation(5, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser" + sName), new Vector2(0,0), 4, 40, 67, 42, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 29))
                    ) },
                    { 8, new Animation(8, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser" + sName), new Vector2(0,0), 4, 8, 67, 42, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 8))
                    ) },
                    // 9-15 used, for transition
                    { 9, new Animation(9, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Disappear"), new Vector2(0,0), 4, 4, 67, 42, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.DisappearGraphics))
                    ) },

                    // 20-30 used, for transition
                    { 20, new Animation(20, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser" + sName), new Vector2(0,0), 4, 20, 67, 42, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 13)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 21))
                    ) },
                    { 21, new Animation(21, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser" + sName), new Vector2(0,0), 4, 40, 67, 42, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 38))
                    ) },
                    { 30, new Animation(30, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser" + sName), new Vector2(0,0), 4, 40, 67, 42, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 37))
                    ) },
                };

                // The four top eyes sit at y 115, two on each side (x 115, 177, 353 and 415).
                Vector2 v2Pos = new Vector2(115, 115);
                if (i == 1) { v2Pos = new Vector2(177, 115); }
                else if (i == 2) { v2Pos = new Vector2(353, 115); }
                else if (i == 3) { v2Pos = new Vector2(415, 115); }

                // Each eye starts fully transparent and is not destroyed when an animation ends,
                // so it can be replayed across many color-laser rounds.
                lxLaserEyes.Add(Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, 0, dixAnimsTemp)));
                lxLaserEyes[i].xRenderComponent.fAlpha = 0f;
                lxLaserEyes[i].bDestroyAtEnd = false;
            }


            // Side lasers eyes setup
            for (int i = 0; i < 4; i++)
            {
                string sName = "Red";
                if (i == 1) { sName = "Yellow"; }
                else if (i == 2) { sName = "Blue"; }
                else if (i == 3) { sName = "Green"; }

                Dictionary<ushort, Animation> dixAnimsTemp = new Dictionary<ushort, Animation>()
                {
                    { 0, new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Side/Laser" + sName), new Vector2(25,20), 4, 8, 29, 40, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.SetScale, 1f, 1f))
                    ) },
                    { 1, new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Side/Laser" + sName), new Vector2(25,20), 4, 10, 29, 40, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 9)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))
                    ) },
                    { 2, new Animation(2, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Side/Laser" + sName), new Vector2(25,20), 4, 12, 29, 40, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 11)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2))
                    ) },
                    { 3, new Animation(3, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Side/Laser" + sName), new Vector2(25,20), 4, 22, 29, 40, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 13)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 4))
                    ) },
                    { 4, new Animation(4, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Side/Laser" + sName), new Vector2(25,20), 4, 24, 29, 40, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 23)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 4))
                    ) },
                    { 5, new Animation(5, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Side/Laser" + sName), new Vector2(25,20), 4, 26, 29, 40, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 25)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 5))
                    ) },
                    { 6, new Animation(5, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Side/Laser" + sName), new Vector2(25,20), 4, 28, 29, 40, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 27)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 6))
                    ) },
                    { 7, new Animation(5, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Side/Laser" + sName), new Vector2(25,20), 4, 40, 29, 40, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 29))
                    ) },
                    { 8, new Animation(8, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Side/Laser" + sName), new Vector2(25,20), 4, 8, 29, 40, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 8))
                    ) },
                    // 9-15 used, for transition
                    { 9, new Animation(9, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Side/Disappear"), new Vector2(25,20), 4, 4, 29, 40, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.DisappearGraphics))
                    ) },

                    // 20-30 used, for transition
                    { 20, new Animation(20, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Side/Laser" + sName), new Vector2(25,20), 4, 20, 29, 40, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 13)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 21))
                    ) },
                    { 21, new Animation(21, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Side/Laser" + sName), new Vector2(25,20), 4, 40, 29, 40, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 38))
                    ) },
                    { 30, new Animation(30, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Side/Laser" + sName), new Vector2(25,20), 4, 40, 29, 40, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 37))
                    ) },
                };
                // Left eyes use offset (25, 20). Right eyes (indexes 1 and 3) are flipped and use
                // (25 - 21, 20), which is (4, 20) — the same pair stage 36 reapplies after
                // shuffling.
                Vector2 v2Pos = new Vector2(122, 253);
                if (i == 1) { v2Pos = new Vector2(474, 218);    
                    foreach(Animation anim in dixAnimsTemp.Values)
                    {
                        anim.v2PositionOffset = new Vector2(25 - 21, 20); // ICKY HARDCODE
                        anim.enSpriteEffect = SpriteEffects.FlipHorizontally;
                    }
                } else if (i == 2) { v2Pos = new Vector2(122, 183); }
                else if (i == 3) { v2Pos = new Vector2(474, 288);
                    foreach(Animation anim in dixAnimsTemp.Values)
                    {
                        anim.v2PositionOffset = new Vector2(25 - 21, 20); // ICKY HARDCODE
                        anim.enSpriteEffect = SpriteEffects.FlipHorizontally;
                    }
                }

                lxLaserEyesSide.Add(Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, 0, dixAnimsTemp)));
                lxLaserEyesSide[i].xRenderComponent.fVirtualHeight = 600f;
                lxLaserEyesSide[i].xRenderComponent.fAlpha = 0f;
                lxLaserEyesSide[i].bDestroyAtEnd = false;
            }


            // Twilight shift eye thing (the ONE)
            {
                // Key 0 draws the null texture, which keeps the eye invisible. Key 1 opens with
                // two sounds and chains into the looping key 2. Key 3 plays reversed and resumes
                // playback at its end. Key 4 jumps between frames 17 and 23 and loops. Stage -3
                // checks for key 2 to know the eye has finished opening.
                Dictionary<ushort, Animation> dixAnimsTemp = new Dictionary<ushort, Animation>();
                dixAnimsTemp[0] = new Animation(0, 0, RenderMaster.txNullTex, new Vector2(16, 11), 4, 8, 32, 21, 0, 0, 10);
                dixAnimsTemp[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/TwilightEye/Eye"), new Vector2(16, 11), 4, 21, 32, 21, 0, 0, 27, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, "EvilEye_Intro_SpectralOpenP1")),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrame, 15), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, "EvilEye_Intro_SpectralOpenP2")),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2))
                );
                dixAnimsTemp[2] = new Animation(2, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/TwilightEye/Eye"), new Vector2(16, 11), 4, 27, 32, 21, 0, 0, 27, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, "EvilEye_Intro_SpectralOpenP3")),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2))
                );
                dixAnimsTemp[3] = new Animation(3, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/TwilightEye/Eye"), new Vector2(16, 11), 4, 12, 32, 21, 384, 0, 27, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.ResumePlayback))
                );
                dixAnimsTemp[3].bReversePlayback = true;
                dixAnimsTemp[4] = new Animation(4, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/TwilightEye/Eye"), new Vector2(16, 11), 4, 4, 32, 21, 0, 0, 27, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 17)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrame, 19), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 23)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 4))
                );


                xTwilightEye = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, 0, dixAnimsTemp));
                // Moved from the normal render list into the GUI list. Its transform is then the
                // local player's, so it draws 50 units above that player on every machine.
                xTwilightEye.xRenderComponent.Unregister();
                Program.game.xRenderMaster.RegisterGUIRenderComponent(xTwilightEye.xRenderComponent);
                xTwilightEye.bDestroyAtEnd = false;
                xTwilightEye.xRenderComponent.xTransform = xTwilightEye.xTransform = CAS.LocalPlayer.xEntity.xTransform;
                xTwilightEye.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -50);
            }


            // Do the "there are no teleports in this level" thing
            Program.game.xLevelMaster.AddTeleportDisableReason("boss");


            // Gimme my magic
            xEyeBoss.xBaseStats.fHPCantGoBelow = 0.2f;


            if (Program.game.xGameSessionData.hsActiveStringFlags.Contains("eyeopenQ") || CAS.GameMode == StateMaster.GameModes.RogueLike || CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
            {
                xEyeBoss.xBaseStats.iHP = xEyeBoss.xBaseStats.iMaxHP;
                xEyeBoss.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                xEyeBoss.xRenderComponent.SwitchAnimation(100);

                (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.fAlpha = 0f;
                (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.xToFollow = new TransformComponent(xEyeBoss.xTransform.v2Pos + new Vector2(0, 100));
                (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.v2CurrentLookDir = new Vector2(0, 1);
                (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.fCurrentLookDir = (float)Math.Atan2(1, 0) + (float)Math.PI;
                (xEyeBoss.xBehaviour as EvilEyeAI).enCurrentAction = EvilEyeAI.Action.StartCutscene;

                // Both start paths set iState to -1 before the wall is used. Instructions 3 and 20
                // later move it to 1 and 10.
                xWallOfEyes.iState = -1;


                // The reload path registers only this zoning collider. The bottom one is
                // registered when the full intro reaches its first twilight shift.
                Program.game.xCollisionMaster.RegisterStaticCollider_Outline(this.colStopFromZoningCollider);


                // Stage -11 enters twilight and installs the twilight block on its first Update.
                // The return below skips the HP scaling and ground trigger of the full intro, so
                // HP is refilled with the multiplier left as it is.
                iStage = -11;
                iCounter = 0;

                // The main ghost ship zone plays the plain short intro cutscene. Any other zone
                // reaching this branch first pre-spawns the wall eyes and plays the roguelike
                // short intro.
                if (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.GhostShip_F3Boss)
                {

                    Program.game.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._MainStory_GhostShip_EyeBossIntro_ShortVersion);
                }
                else
                {
                    xWallOfEyes.SetupPreSpawn();

                    Program.game.xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._MainStory_GhostShip_EyeBossIntro_ShortVersion_Roguelike);
                }
                return;
            }


            if (this.iStage == -3)
            {
                Program.game.xLevelMaster.xCurrentLevel.byUsedSpecial = 1;
                // The debug value is a percentage, so 150 becomes a 1.5x HP multiplier. The
                // multiplier is set before HP is refilled from iMaxHP.
                float fBossHPPercent = DebugKing.GetDebugFloat(DebugKing.DebugValueKeys.Eye_MaxHPModifierPercent) / 100f;
                xEyeBoss.xBaseStats.fMaxHPMultiplier = fBossHPPercent;
                xEyeBoss.xBaseStats.iHP = xEyeBoss.xBaseStats.iMaxHP;

                xEyeBoss.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                xEyeBoss.xRenderComponent.SwitchAnimation(100);

                (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.fAlpha = 0f;
                (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.xToFollow = new TransformComponent(xEyeBoss.xTransform.v2Pos + new Vector2(0, 100));
                (xEyeBoss.xBehaviour as EvilEyeAI).enCurrentAction = EvilEyeAI.Action.StartCutscene;

                xWallOfEyes.iState = -1;
                xWallOfEyes.SetupPreSpawn();


                Program.game.xCollisionMaster.RegisterStaticCollider_Outline(this.colStopFromZoningCollider);


                // Sets temporary flag 4 the first time a player enters the box. It also runs on
                // clients, does not gather nearby players, and disables itself after firing.
                var trTemp = new GroundFlagTrigger(FlagCodex.FlagID._activeguard_TempFlag4, new MapIndependantBoxCollider(111, 175, 83, 86), new List<Collider>());
                trTemp.bCheckVsPlayers = true;
                trTemp.bRunOnClients = true;
                trTemp.bGatherFriends = false;
                trTemp.bDisableOnTrigger = true;
                Program.game.xLevelMaster.lxSceneTriggers.Add(trTemp);
            }
        }

        #region COLOUR LASER MECHANIC
        /// <summary>
        /// Maps only red, blue and yellow by equality. Every other color, including Transparent,
        /// falls through to "Green".
        /// </summary>
        public string GetColorName(Color col)
        {
            if (col == Color.Red) { return "Red"; }
            else if (col == Color.Blue) { return "Blue"; }
            else if (col == Color.Yellow) { return "Yellow"; }
            else { return "Green"; }
        }
        #endregion


        #region WALL STUFF

        /// <summary>
        /// Target length of the wall phase in seconds, used as the par time in the stage 0
        /// chill-time formula.
        /// </summary>
        public float fWallPhaseParTimeInSeconds = 220f;                                                       // The number of seconds the wall phase should last
        /// <summary>
        /// Stage 0 only runs its pattern selection while this is true. Stage 110 sets it to false
        /// at counter 140.
        /// </summary>
        public bool bOnWall = true;                                                             // When true, the next time the chill phase happens we go into one of the wall movement phases
        public int iPreviousPhase;

        /// <summary>
        /// Base chill length in frames. Stage 0 scales it between half (105) and 2.5 times (525).
        /// Instruction 3 uses it to start the battle 120 frames before this base.
        /// </summary>
        private int iDefaultChillTimeOnWall = 210;                  // This is what it is run with when playing a 1 player game at 1 hp off the wall


        #region EXPLODY EYE SPAM
        /// <summary>
        /// 0 turns the wall spawning of exploding eyes off. Higher values shorten the wait between
        /// spawns, and stage 120 waits 250 frames longer while it is active.
        /// </summary>
        public int iWallExplosiveEyeSpawnMode;
        public int iWallExplosiveEyeSpawnCounter;
        /// <summary>
        /// Turns off the automatic exploding-eye spawning and sets a fuse on every tracked
        /// exploding eye. Each eye blows at 120 plus its index times 3 frames (times 2 on
        /// difficulty above 1); for example the third eye blows at 126, or 124. The list is then
        /// cleared. Unlike the spawn timer in Update, this sends no instruction 17.
        /// </summary>
        public void CancelAutoWallSpawn()
        {
            iWallExplosiveEyeSpawnMode = 0;
            iWallExplosiveEyeSpawnCounter = 0;

            for (int i = 0; i < lxRollingEyesSpawned.Count; i++)
            {
                Enemy neeSpawned = lxRollingEyesSpawned[i];
                if (neeSpawned.enType == EnemyCodex.EnemyTypes.GhostShip_MiniEyeRollingExplodingVersion)
                {
                    (neeSpawned.xBehaviour as MiniEyeRollingAI).iCountDownToBlow = 1;
                    (neeSpawned.xBehaviour as MiniEyeRollingAI).iBlowAt = 120 + (i * (3 - (CAS.DifficultySetting > 1 ? 1 : 0)));
                }
            }
            lxRollingEyesSpawned.Clear();
        }
        #endregion


        #region SMALL LASER EYE SPAM
        /// <summary>
        /// 0 turns the automatic small lasers off. Mode 1 fires every 120 - (10 + difficulty)
        /// frames, for example 110 on difficulty 0. Instruction 13 turns it on and the death
        /// instruction turns it off.
        /// </summary>
        public int iAutoLaserFireMode = 0;
        public int iAutoLaserFireCounter = 0;
        #endregion


        public WallOfEyesWatcher xWallOfEyes;

        public int iBulletHellTestCounter;
        public Vector2 v2NextBulletHellLocation;


        #region LASER PUZZLE

        /// <summary>
        /// Kept from the stage 100 spawn. It is the first puzzle eye and the one handed to
        /// GoIntoLaserPuzzle.
        /// </summary>
        public Enemy xFirstEyeForLaserPuzzle;
        #endregion

        #endregion


        /// <summary>
        /// Makes sure the DEF change at the jump-out HP threshold is applied only once.
        /// </summary>
        public bool bJumpOutDefBonusGiven;
        /// <summary>
        /// Installed as the twilight controller's replacement for entering twilight once the intro
        /// reaches stage -4, and again in stage -11. It is removed on death. A 12-frame cooldown
        /// limits the sound and shake. During the intro (stage below -1) each accepted attempt
        /// opens max(1, 5 - open/10) wall eyes, using integer division: 5 with up to 9 open, 3 with
        /// 20 open, 1 with 40 or more. In single player it also pushes iCounter forward by 24.
        /// </summary>
        public void OnTwilightShiftBlock()
        {
            if (iTwilightBlockCooldown > 0) { return; }
            CAS.SoundSystem.PlayInterfaceCue("EvilEye_Intro_TwilightError");
            iTwilightBlockCooldown = 12;

            CAS.Camera.SetShake(30);

            if (iStage < -1)
            {
                if (CAS.NumberOfPlayers == 1) { iCounter += 24; }
                int iOpen = Math.Max(1, 5 - xWallOfEyes.GetNumberOfOpenEyes() / 10);    // Open less eyes as more are open already, for more excitement (this stops it from being SO ABSURDLY EASY at the last phase it goes by quite quickly from the player's point of view)

                xWallOfEyes.OpenNextRandom(iOpen);
            }
        }
        /// <summary>
        /// Reacts only in stage -3 and moves the intro to -4. If the twilight eye has not yet
        /// reached its looping key 2, it switches to key 4. It then installs the block so later
        /// shifts go to OnTwilightShiftBlock, registers the bottom zoning collider and adds the
        /// "boss" teleport-disable reason. bIntoTwilight is not read.
        /// </summary>
        public override void OnTwilightShift(bool bIntoTwilight)
        {
            if (iStage == -3)
            {
                iStage = -4;
                iCounter = 0;

                if (xTwilightEye.xRenderComponent.AsAnimated().iActiveAnimation < 2)
                { xTwilightEye.xRenderComponent.AsAnimated().SwitchAnimation(4); }

                Program.game.xEntityMaster.xTwilightControl.funcRunInsteadOfEnter = OnTwilightShiftBlock;

                Program.game.xCollisionMaster.RegisterStaticCollider_Outline(colBotStopFromZoningCollider);
                Program.game.xLevelMaster.AddTeleportDisableReason("boss");
            }
        }


        /// <summary>
        /// Set when the color laser is first chosen (or received via instruction 19). Until then
        /// the chill phase skips its darkness-eye spawn whenever iCycleState is 2.
        /// </summary>
        public bool bHaveDoneAColorLaser;


        /// <summary>
        /// Runs on the server or in a local game. It stops once active plus queued darkness eyes
        /// reach the maximum. It picks a position with the logic generator, takes a fresh enemy ID,
        /// spawns locally and sends instruction 15 with that ID and position, so clients run the
        /// overload below with identical values.
        /// </summary>
        public void SpawnDarknessEye()
        {
            if (lxDarknessEnemies.Count + lxQueuedDarknessEnemies.Count < MaxDarknessEyes)
            {
                Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(new Rectangle(123, 169, 340, 125), CAS.RandomInLogic);
                ushort iID = Enemy.iIDPool++;
                SpawnDarknessEye(iID, v2Pos);
                SendNetworkInstruction(15, iID, v2Pos.X, v2Pos.Y);
            }
        }

        /// <summary>
        /// Turns off automatic instantiation sending around the add, so the enemy reaches clients
        /// only through instruction 15. The eye is made immobile with zero speed and no movement
        /// colliders. It is queued, not placed in lxDarknessEnemies.
        /// </summary>
        public void SpawnDarknessEye(ushort iEnemyID, Vector2 v2Position)
        {
            ServerHelper.SendEnemyInstantiation = false;
            var enNew = Program.game._EntityMaster_AddEnemy(iEnemyID, EnemyCodex.EnemyTypes.GhostShip_FloorEyeDarkness, v2Position, 1, 0f, Enemy.SpawnEffectType.Zoom);
            ServerHelper.SendEnemyInstantiation = true;

            enNew.xBaseStats.fMovementSpeed = 0;
            enNew.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);

            lxQueuedDarknessEnemies.Add(enNew);
        }


        #region BASE POP-UP EYE

        /// <summary>
        /// Spawns one exploding rolling eye that drops in from the wall. A 10-radius sphere keeps
        /// wall eyes out of the spot, passing 120 to BlockEyes. The enemy appears at y 173 and is
        /// sent to y 172 plus 0-79, with a speed factor of 0.5-1.5. Both come from a Random seeded
        /// by iSeed, so the server and clients, via instruction 16, get the same motion. Only the
        /// server re-sends.
        /// </summary>
        public void SpawnEye(ushort iEnemyID, Vector2 v2Poso, int iSeed)
        {
            // Block eyes from spawning into this
            SphereCollider xSC = new SphereCollider(10f, v2Poso, 0f, null);
            xWallOfEyes.BlockEyes(120, null, new Collider[] { xSC });


            Random rand = new Random(iSeed);


            ServerHelper.SendEnemyInstantiation = false;
            Enemy enNew = Program.game._EntityMaster_AddEnemy(iEnemyID, EnemyCodex.EnemyTypes.GhostShip_MiniEyeRollingExplodingVersion, new Vector2(v2Poso.X, 173), 1, 0f, Enemy.SpawnEffectType.Zoom);
            ServerHelper.SendEnemyInstantiation = true;

            (enNew.xBehaviour as MiniEyeRollingAI).SpawningFromWall(new Vector2(v2Poso.X, 172 + rand.Next(80)), enNew.xTransform.v2Pos.Y - v2Poso.Y + 15, 0.5f + (float)rand.NextDouble() * 1f);
            // Tracked for the next detonation pass, where each eye's position in this list sets
            // its blow delay.
            lxRollingEyesSpawned.Add(enNew);

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(16, iEnemyID, v2Poso.X, v2Poso.Y, iSeed);
            }
        }

        #endregion


        #region PASSIVE LASER EYES

        /// <summary>
        /// Spawns a small wall eye that fires a green laser from v2Origin to v2Target. An
        /// iExtraDelay of -1 means "use the worst client delay, at most 20". The server sends the
        /// resolved delay in instruction 18, so clients use the same value and do not re-send. The
        /// delay extends the laser's build-up.
        /// </summary>
        public void SpawnSmallLaserEye(Vector2 v2Origin, Vector2 v2Target, Vector2 v2Dir, int iExtraDelay = -1)
        {
            if (iExtraDelay == -1) { iExtraDelay = Math.Min(20, CAS.FrameDelayOfWorstClient); }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(18, v2Origin.X, v2Origin.Y, v2Target.X, v2Target.Y, v2Dir.X, v2Dir.Y, iExtraDelay);
            }

            // The firing and build-up styles are derived from this value (12 with 10, and 11 with
            // 9), so changing it moves all four together.
            int iDamageableBeginsAt = 12;

            ArbitraryLaser arbLaser = new ArbitraryLaser();
            arbLaser.xOwner = xEyeBoss;
            arbLaser.v2Origin = v2Origin;
            arbLaser.v2Target = v2Target;
            arbLaser.ibitColliderLayerForAttackPhase = 1;
            arbLaser.enEffectAtLaserEnd = SortedAnimated.SortedAnimatedEffects.LaserEnd_SmallGreen;
            arbLaser.bEndEffectIsOneShot = false;
            arbLaser.enSpreadEffectBeforeLaserFire = SortedAnimated.SortedAnimatedEffects.None;
            arbLaser.xFiringLaserStyle = new ArbitraryLaser.LaserStyle(iDamageableBeginsAt, iDamageableBeginsAt - 2, EvilEyeAI.GreenLaserColor, Color.White);
            arbLaser.xBuildUpLaserStyle = new ArbitraryLaser.LaserStyle(iDamageableBeginsAt - 1, iDamageableBeginsAt - 3, Color.Red * 0.05f, Color.White * 0.15f);
            arbLaser.iDisappearCompleteAt = 10;
            arbLaser.iLaserFiringTime = 30;
            arbLaser.iBuildupEndAt += iExtraDelay;
            // Origins above y 164 draw above the sorted layer and use the top eye sprite. Below
            // it, the side sprite is chosen by X (right side past 320, offset +12; left side,
            // offset -14). At exactly 164 the laser is not drawn above sorted but still gets the
            // top eye sprite.
            arbLaser.bAboveSorted = arbLaser.v2Origin.Y < 164;
            arbLaser.fStartupEffects_MinDistance = 10;
            arbLaser.fStartupEffects_MaxDistance = 25;
            arbLaser.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleBig);
            arbLaser.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleMedium);
            arbLaser.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall);
            arbLaser.sPlaySoundOnFire = "EvilEye_LaserFire_PassiveFromWall";
            arbLaser.xAttackStats = new AttackStats();
            arbLaser.xAttackStats.iBreakingPower = 9;
            arbLaser.xAttackStats.fKnockBack = 35;
            arbLaser.xAttackStats.v2SideKnockbackOverride = v2Dir * 0.7f;
            arbLaser.xAttackStats.iBaseDamage = 100;
            arbLaser.xAttackStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
            arbLaser.xAttackStats.enAttackElement = AttackStats.Element.Neutral;
            arbLaser.xAttackStats.enAttackType = AttackStats.Type.Magical;
            arbLaser.xAttackStats.bKnockbackShieldRedistribution = false;
            SortedAnimated sa = null;
            if (arbLaser.v2Origin.Y > 164)
            {
                if (arbLaser.v2Origin.X > 320)
                { sa = Program.game._EffectMaster_AddEffect(new SortedAnimated(arbLaser.v2Origin + new Vector2(12, 0), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_SideLaserEye_RightSide)); }
                else { sa = Program.game._EffectMaster_AddEffect(new SortedAnimated(arbLaser.v2Origin - new Vector2(14, 0), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_SideLaserEye_LeftSide)); }
            }
            else
            {
                sa = Program.game._EffectMaster_AddEffect(new SortedAnimated(arbLaser.v2Origin + new Vector2(0, 0), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_TopLaserEye));
            }
            arbLaser.xThingThatIsFiring = sa;
            arbLaser.iAnimationForPrepareFire = 1;
            arbLaser.iAnimationForFiring = 3;
            arbLaser.iAnimationForEnd = 5;
            arbLaser.iStartPrepareFireAnimationXFramesBeforeFire = 28;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                // On clients the laser is told how many frames of delay to make up, so it can
                // catch up with the server's timing.
                arbLaser.iClientDelayToCover = CAS.ClientDelayInFrames;
            }
            // Blocks wall eyes from opening inside a 9-radius circle at the laser's origin,
            // passing 120 to BlockEyes.
            xWallOfEyes.BlockEyes(120, null, new Collider[] { new SphereCollider(9f, arbLaser.v2Origin, 0f, null) });
            Program.game._EntityMaster_AddWatcher(arbLaser);

        }

        #endregion


        #region FIRING LABYRINTH STUFF

        public BoxCollider colFireLabyrinthLaser;
        public int iLabyrinthsDrawn;

        public bool bHasFastForwardedCurrentLabyrinth;

        /// <summary>
        /// One labyrinth pass. Planned spots are the cell centers still to be drawn. NoCollider
        /// spots are the cells just above and below each column's gap; they get effects and a burn
        /// spell but no blocking collider. Pieces are the drawn cells.
        /// </summary>
        public class FireLabyrinth
        {
            public List<Vector2> lv2PlannedFireLabyrinthSpots = new List<Vector2>();
            public List<Vector2> lv2PlannedFireLabyrinthSpots_NoCollider = new List<Vector2>();
            public List<LabyrinthPiece> lxPieces = new List<LabyrinthPiece>();

            /// <summary>
            /// Everything created for one drawn cell. Both teardown loops in stage 80 must release
            /// the attack phase, mark the burn spell for destruction, remove the effects and
            /// unregister the collider.
            /// </summary>
            public class LabyrinthPiece
            {
                public Vector2 v2Pos;
                public AttackPhase xAP;
                public Collider col;
                public ISpellInstance xBurnSpell;
                public List<SortedAnimated> lxEffect = new List<SortedAnimated>();
            }
        }

        #endregion


        /// <summary>
        /// Frames a client still has to make up, set by instructions 14 and 19. Each Update spends
        /// one of them on an extra nested Update.
        /// </summary>
        public int iClientDelayToCover;
        /// <summary>
        /// Stops the nested catch-up Update from starting another nested call, so at most one extra
        /// update runs per frame.
        /// </summary>
        public bool bInClientDelayUpdate;
        /// <summary>
        /// Runs once per frame on every machine. It first does client catch-up and the shared
        /// timers (twilight cooldown, darkness spawning, DEF bonus). Then come the intro stages,
        /// the darkness overlay, the exploding-eye and auto-laser timers, and the iCounter
        /// increment. The main pattern stages follow. Clients stop in stage 0 and skip spawning;
        /// they follow the server through instructions 14-19.
        /// </summary>
        public override void Update()
        {
            #region CLIENT DELAY
            // A client with 6 frames of delay to cover runs two updates per frame for six frames.
            // Everything below, counters included, advances twice in each of those frames.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && !bInClientDelayUpdate && iClientDelayToCover > 0)
            {
                bInClientDelayUpdate = true;
                iClientDelayToCover--;
                Update();
                bInClientDelayUpdate = false;
            }
            #endregion


            if (iTwilightBlockCooldown > 0) { iTwilightBlockCooldown--; }


            #region "EXPLOSIVE EYE" SPAM
            // 480 frames with one living player, 420 with two, 360 with three. The harder-phase
            // branch assigns the same formula.
            int iDarknessSpamMax = 480 - 60 * (CAS.NumberOfLivingPlayers - 1);
            if (xEyeBoss.xBaseStats.HPAsPercentage < DebugKing.GetDebugFloat(DebugKing.DebugValueKeys.Eye_HarderWallPhasePatternsAtHPPercentage) / 100f)
            {
                iDarknessSpamMax = 480 - 60 * (CAS.NumberOfLivingPlayers - 1);
            }


            // Darkness eyes come from the server or local game only, once per interval, and only
            // after the battle has started (stage 0 or above).
            if (iDarknessSpamMax > 0 && iStage >= 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                iDarknessEnemyCounter++;
                if (iDarknessEnemyCounter > iDarknessSpamMax)
                {
                    iDarknessEnemyCounter = 0;
                    SpawnDarknessEye();
                }
            }
            #endregion


            if (iStage >= 0) { iFramesInBattle++; }

            // At or below the jump-out HP fraction, base DEF is set to 80. bJumpOutDefBonusGiven
            // keeps this from repeating.
            if (!bJumpOutDefBonusGiven && xEyeBoss.xBaseStats.HPAsPercentage <= DebugKing.GetDebugFloat(DebugKing.DebugValueKeys.Eye_JumpOutOfWallAtHPPercentage) / 100f)
            {
                xEyeBoss.xBaseStats.iBaseDEF = 80;
                bJumpOutDefBonusGiven = true;
            }

            if (iStage == -3)
            {
                // Intro, stage -3: at 30 frames the twilight eye starts opening (key 1). After
                // that the darkness rises by 0.01 a frame to 0.7, with camera shake up to 21.
                if (iCounter == 30) { xTwilightEye.xRenderComponent.AsAnimated().SwitchAnimation(1); }

                if (iCounter > 30) { if (fIntroDarkness < 0.7f) { fIntroDarkness += 0.01f; } Program.game.xLevelMaster.xCurrentLevel.cDark = Program.game.xLevelMaster.xCurrentLevel.cCurrentTrueDarknessColor * fIntroDarkness; CAS.Camera.SetShake((int)(fIntroDarkness * 30)); }

                // Once the eye reaches its looping key 2, the local player is put into twilight
                // every frame of this stage.
                if (iCounter >= 30 && xTwilightEye.xRenderComponent.AsAnimated().iActiveAnimation == 2)
                {
                    Program.game.EnterTwilightMode(CAS.LocalPlayer);
                }
            }
            else if (iStage == -4)
            {
                // Stage -4: for the first 60 frames darkness keeps rising. After that the eye
                // closes (key 2 to key 3) and darkness falls by 0.03 a frame to 0.
                if (iCounter > 60) { if (xTwilightEye.xRenderComponent.AsAnimated().iActiveAnimation == 2) { xTwilightEye.xRenderComponent.AsAnimated().SwitchAnimation(3); } if (fIntroDarkness > 0) { fIntroDarkness -= 0.03f; } if (fIntroDarkness < 0) { fIntroDarkness = 0; } }
                else { if (fIntroDarkness < 0.7f) { fIntroDarkness += 0.01f; } }
                Program.game.xLevelMaster.xCurrentLevel.cDark = Program.game.xLevelMaster.xCurrentLevel.cCurrentTrueDarknessColor * fIntroDarkness;

                // In single player the timeline is held at 240 until at least 11 wall eyes are
                // open, which needs blocked twilight attempts to open them. With more players the
                // wall is instead filled to 15 open eyes at exactly 240.
                if (CAS.NumberOfPlayers == 1 && xWallOfEyes.GetNumberOfOpenEyes() < 11)
                {
                    if (iCounter > 240) { iCounter = 240; }
                }
                else if (CAS.NumberOfPlayers > 1 && iCounter == 240 && xWallOfEyes.GetNumberOfOpenEyes() < 15)
                {
                    xWallOfEyes.OpenUntilThisNumber(15);
                }

                // At 400 the eye is closed if it is still open or looping, the first intro
                // cutscene loads and the stage becomes -5. Update has no branch for -5;
                // instructions such as 2 move it on.
                if (iCounter >= 400)
                {
                    if (xTwilightEye.xRenderComponent.AsAnimated().iActiveAnimation == 2 || xTwilightEye.xRenderComponent.AsAnimated().iActiveAnimation == 4)
                        xTwilightEye.xRenderComponent.AsAnimated().SwitchAnimation(3);

                    Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_GhostShip_EyeBossIntroP1);

                    iStage = -5;
                }
            }
            else if (iStage == -6)
            {
                // Stage -6: before 140, one more eye opens every 6 frames while fewer than 45 are
                // open. After 140 one opens every 4 frames until 90 are open. At 300 the second
                // intro cutscene starts and the stage becomes -7.
                if (xWallOfEyes.GetNumberOfOpenEyes() < 45 && iCounter % 6 == 0 && iCounter < 140)
                {
                    xWallOfEyes.OpenNextRandom(1);
                }

                if (xWallOfEyes.GetNumberOfOpenEyes() < 90 && iCounter % 4 == 0 && iCounter > 140)
                {
                    xWallOfEyes.OpenNextRandom(1);
                }

                if (iCounter >= 300)
                {
                    iStage = -7;

                    Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_GhostShip_EyeBossIntroP2);
                }
            }
            else if (iStage == -10)
            {

            }
            else if (iStage == -11)    // Used when loading
            {
                // Stage -11 acts on the second Update after OnAdd, when iCounter first reads 1. It
                // enters twilight if needed, adds the teleport block and installs the twilight
                // block used by the full intro.
                if (iCounter == 1)
                {
                    if (!CAS.LocalPlayer.xEntity.bInTwilightMode) { Program.game.EnterTwilightMode(CAS.LocalPlayer); }
                    Program.game.xLevelMaster.AddTeleportDisableReason("boss");

                    Program.game.xEntityMaster.xTwilightControl.funcRunInsteadOfEnter = OnTwilightShiftBlock;
                }
            }
            EvilEyeAI ai = xEyeBoss.xBehaviour as EvilEyeAI;

            bool bBlinde = CAS.IsDebugFlagSet("blind");


            // Darkness eyes removal/darkness
            for (int i = 0; i < lxDarknessEnemies.Count; i++)
            {
                if (lxDarknessEnemies[i].xBaseStats.iHP <= 0)
                {
                    lxDarknessEnemies.RemoveAt(i--);
                }
            }
            // Each frame closes 5% of the gap. From 0 toward 0.6 it goes 0.03, then 0.0585, and so
            // on.
            fCurrentDarkness = MathHelper.Lerp(fCurrentDarkness, TargetDarkness, 0.05f);
            if (iStage != -3)
            {
                // Fades the level's darkness color toward black by up to 85% at full darkness.
                // Stage -3 is skipped because it drives cDark itself.
                Program.game.xLevelMaster.xCurrentLevel.cDark = Color.Lerp(Program.game.xLevelMaster.xCurrentLevel.cCurrentTrueDarknessColor * Program.game.xLevelMaster.xCurrentLevel.fCurrentTrueDarknessAlpha, Color.Black, fCurrentDarkness * 0.85f);// Darkest.

                if (fCurrentDarkness < 0.01f && TargetDarkness == 0) { fCurrentDarkness = 0f; }


                // While there is any darkness, a PlayerBlinded watcher is added every frame. Its
                // radius shrinks from 600 at zero darkness to 50 at full darkness: at 0.5 it is 50
                // + 550 * 0.5 = 325. Its edges are clamped to the arena rectangle, and it is moved
                // behind the third above-sorted entry when there is one.
                if (fCurrentDarkness > 0f)
                {
                    float fStartRadius = 50, fEndRadius = 600;
                    var plBlind = (PlayerBlinded)Program.game._EntityMaster_AddWatcher(new PlayerBlinded(CAS.LocalPlayer, 40, fStartRadius + (fEndRadius - fStartRadius) * (1 - fCurrentDarkness)));
                    plBlind.xRenderComponent.recClampEdgesToHere = new Rectangle(76, 111, 443, 233);

                    if (Program.game.xRenderMaster.lxAboveSorted.Count > 2 && plBlind.xRenderComponent != Program.game.xRenderMaster.lxAboveSorted[2])
                        Program.game.xRenderMaster.MoveAboveSortedBehind(plBlind.xRenderComponent, Program.game.xRenderMaster.lxAboveSorted[2]);
                }
            }


            if (iWallExplosiveEyeSpawnMode > 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Frames between exploding-eye spawns. Mode 1 on difficulty 0 gives 60 - 10 = 50.
                // On higher difficulty it gives 60 - 12 - 10 = 38.
                int iWait = 60 - (CAS.DifficultySetting > 0 ? 10 + iWallExplosiveEyeSpawnMode * 2 : 0) - iWallExplosiveEyeSpawnMode * 10;
                int iSpam = 3;
                int iTimeAfterSpamDie = 160;


                // A full cycle is three spawns plus 160 frames for the eyes to settle. With a wait
                // of 50: spawns at 0, 50 and 100, and detonation at 310.
                int iTotal = iSpam * iWait + iTimeAfterSpamDie;

                if (iWallExplosiveEyeSpawnCounter < (iTotal - iTimeAfterSpamDie) && iWallExplosiveEyeSpawnCounter % iWait == 0)
                {
                    Rectangle recAreaToSpawn = new Rectangle(130, 80, 96, 70);

                    // The spawn region rotates with the total enemy count modulo 3, so successive
                    // spawns tend to alternate between the three wall areas.
                    if (Program.game.dixEnemyList.Count % 3 == 0) { recAreaToSpawn = new Rectangle(372, 80, 97, 70); }
                    else if (Program.game.dixEnemyList.Count % 3 == 1) { recAreaToSpawn = new Rectangle(231, 66, 139, 2); }

                    Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(recAreaToSpawn, CAS.RandomInLogic);

                    ushort iID = Enemy.iIDPool++;
                    // The seed is chosen here and passed on, so SpawnEye on the server and on
                    // clients (via instruction 16) shapes the same drop.
                    int iSeed = CAS.RandomInLogic.Next(10000);
                    SpawnEye(iID, v2Pos, iSeed);
                }

                if (iWallExplosiveEyeSpawnCounter == iTotal)
                {
                    // Eyes blow 3 frames apart, or 2 on difficulty above 1, after a base delay of
                    // 120 plus three quarters of the worst client delay. A 20-frame worst delay
                    // gives a base of 135. The same values go to clients in instruction 17.
                    int iHowQuick = 3 - (CAS.DifficultySetting > 1 ? 1 : 0); // How soon between each
                    int iExtraDelay = 120 + (int)(CAS.FrameDelayOfWorstClient * 0.75f);
                    SendNetworkInstruction(17, iExtraDelay, iHowQuick);

                    for (int i = 0; i < lxRollingEyesSpawned.Count; i++)
                    {
                        Enemy neeSpawned = lxRollingEyesSpawned[i];
                        if (neeSpawned.enType == EnemyCodex.EnemyTypes.GhostShip_MiniEyeRollingExplodingVersion)
                        {
                            (neeSpawned.xBehaviour as MiniEyeRollingAI).iCountDownToBlow = 1;
                            (neeSpawned.xBehaviour as MiniEyeRollingAI).iBlowAt = iExtraDelay + (i * iHowQuick);
                        }
                    }
                    lxRollingEyesSpawned.Clear();
                }

                // Setting -1 before the increment makes the next cycle start at 0, so its first
                // spawn happens on the following frame.
                if (iWallExplosiveEyeSpawnCounter == iTotal) { iWallExplosiveEyeSpawnCounter = -1; }
                iWallExplosiveEyeSpawnCounter++;
            }


            if (iAutoLaserFireMode > 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Also triggers on counter 0, so the first laser fires the frame the mode turns
                // on. Each shot picks the left or right strip at y 149 and fires straight down to
                // y 307.
                int iMaxDelay = 120 - iAutoLaserFireMode * (10 + CAS.DifficultySetting);

                if (iAutoLaserFireCounter % iMaxDelay == 0)
                {
                    Rectangle recArea = new Rectangle(122, 149, 135, 1);

                    if (CAS.RandomInLogic.Next(2) == 1) { recArea = new Rectangle(338, 149, 135, 1); }

                    Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(recArea, CAS.RandomInLogic);
                    Vector2 v2Target = new Vector2(v2Pos.X, 307);
                    Vector2 v2Dir = Utility.Normalize(v2Target - v2Pos);

                    SpawnSmallLaserEye(v2Pos, v2Target, v2Dir, -1);
                }
                iAutoLaserFireCounter++;
            }


            // The single per-frame advance of the stage timer. Branches above it read the old
            // value, branches below read the new one.
            iCounter++;


            #region DEBUG CONTROLS
            // Stage -100 is set by the death instruction. In it, the first darkness eye takes 999
            // damage every 8 frames until none are left.
            if (iStage == -100 && iCounter % 8 == 0 && lxDarknessEnemies.Count > 0)
            {

                Program.game._Enemy_TakeArbitraryDamage(lxDarknessEnemies[0], 999, 0, null);
            }


            // Start: open wall, go to encircle player, open all
            if (iStage == -1 && iCounter == 90) { iStage = 80; iCounter = 0; iColorLasersFired = 0; }
            #endregion


            #region MAIN BATTLE PATTERN CONTROL
            if (iStage == 0)
            {

                // Clients stop here for the whole of stage 0 and wait for instruction 19 to give
                // them the next stage.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) { return; }

                if (bOnWall)
                {
                    float fPhase1HealthPercent = DebugKing.GetDebugFloat(DebugKing.DebugValueKeys.Eye_HarderWallPhasePatternsAtHPPercentage) / 100f;
                    float fPhaseSwitchHealthPercent = DebugKing.GetDebugFloat(DebugKing.DebugValueKeys.Eye_JumpOutOfWallAtHPPercentage) / 100f;

                    // Get chill time scaling modifier
                    int iFinalChillTime = iDefaultChillTimeOnWall;      // At 1 hp the wall phase will be exactly iDefaultChillTimeOnWall long (times clients)
                    // Scales the chill between patterns by how boss HP compares with a linear pace
                    // toward the jump-out threshold over fWallPhaseParTimeInSeconds. For example,
                    // with a threshold of 0.3 after 110 s: expected = 1 - (110/220) * 0.7 = 0.65.
                    // HP 0.65 gives 210 frames, HP 0.9 gives 290, HP 0.4 gives 129. The result is
                    // clamped to 105-525 frames.
                    float fTargetAverageSpeed = fWallPhaseParTimeInSeconds;
                    float fCurrentAverageTimeInSeconds = iFramesInBattle / 60f;
                    float fAdjustedMaxTimeAtFullHP = 1f - (fCurrentAverageTimeInSeconds / fTargetAverageSpeed) * (1 - fPhaseSwitchHealthPercent);
                    float fHPScalingModifier = xEyeBoss.xBaseStats.HPAsPercentage / fAdjustedMaxTimeAtFullHP;
                    iFinalChillTime = (int)Math.Max(iDefaultChillTimeOnWall / 2, iFinalChillTime * fHPScalingModifier);
                    iFinalChillTime = (int)Math.Min(iFinalChillTime, iDefaultChillTimeOnWall * 2.5f);

                    // At counter 2 the server spawns 3 darkness eyes plus one per extra living
                    // player. This is skipped when the cycle is at state 2 before the first color
                    // laser. It is also skipped when stage 0 is entered with the counter already
                    // past 2, as from stage 39 (30) or instruction 3 (90).
                    if (iCounter == 2)
                    {
                        if (iCycleState != 2 || bHaveDoneAColorLaser)
                        {
                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            {
                                int iExtra = 3 + (CAS.NumberOfLivingPlayers - 1);
                                for (int i = 0; i < iExtra; i++)
                                {
                                    SpawnDarknessEye();
                                }
                            }
                        }
                    }

                    // Begin next phase
                    if (iCounter >= iFinalChillTime)
                    {
                        // Below the jump-out HP fraction, the wall cycle ends and the boss goes to
                        // stage 110 instead of choosing a pattern.
                        if (xEyeBoss.xBaseStats.HPAsPercentage < fPhaseSwitchHealthPercent) { iStage = 110; iCounter = 0; }
                        else
                        {
                            // Cycle order from the start is 1, 2, 3, 0, 1 and so on. Each pattern
                            // has an easier and a harder stage, chosen by comparing HP with the
                            // harder-pattern threshold.
                            iCycleState++;  // Simply increment the cycle state (i.e. count of times a wall phase has been done)
                            iCycleState = iCycleState % 4;

                            if (iCycleState == 1)
                            {
                                if (xEyeBoss.xBaseStats.HPAsPercentage > fPhase1HealthPercent)    // Simple focus fire
                                { iStage = 60; iSubStage = 0; iCounter = 0; }
                                else  // Spam fire focus
                                { iStage = 65; iSubStage = 0; iCounter = 0; }
                            }
                            else if (iCycleState == 2)
                            {
                                if (xEyeBoss.xBaseStats.HPAsPercentage > fPhase1HealthPercent) // Bullet hell
                                { iStage = 70; iPatternBSpawns = 0; iSubStage = 0; iCounter = 0; }
                                else // Laser concentric circles
                                { iStage = 72; iSubStage = 0; iPatternBSpawns = 0; iCounter = 0; }
                            }
                            else if (iCycleState == 3)   // Color laser
                            { bHaveDoneAColorLaser = true; iColorLasersFired = 0; iSubStage = 0; iCounter = 0; if (xEyeBoss.xBaseStats.HPAsPercentage > fPhase1HealthPercent) { iStage = 30; } else { iStage = 35; }
                                
                                // The seed comes from the logic generator and is sent as
                                // instruction 21, so the color shuffles match on clients.
                                int iSeed = CAS.RandomInLogic.Next(10000);
                                randColorLaser = new Random(iSeed);

                                SendNetworkInstruction(21, iSeed);
                            }
                            else if (iCycleState == 0)  // Fire labyrinth instadash
                            {
                                int iSeed = CAS.RandomInLogic.Next(10000);
                                randFireLabyrinth = new Random(iSeed);
                                // The labyrinth seed and the worst delay measured now are sent
                                // together in instruction 22. Every machine then plans the same
                                // gaps and restarts stage 80 at the same negative counter.
                                iReportedWorstDelay = CAS.FrameDelayOfWorstClient;

                                SendNetworkInstruction(22, iSeed, iReportedWorstDelay);

                                if (xEyeBoss.xBaseStats.HPAsPercentage > fPhase1HealthPercent) // Easy mode pattern
                                {
                                    // Sub-stage 1 adds one more fire column on difficulty 0 and
                                    // moves the labyrinth's fast-forward point 45 frames earlier.
                                    iStage = 80; iSubStage = 0; iCounter = 0;
                                }
                                else // Harder mode pattern
                                {
                                    iStage = 80; iSubStage = 1; iCounter = 0;
                                }
                            }
                        }

                        // Broadcasts the chosen stage, sub-stage and counter, including the
                        // jump-out to 110. Clients need this because they return before making any
                        // of these decisions.
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            SendNetworkInstruction(19, iStage, iSubStage, iCounter);
                        }
                    }
                }
            }
            else if (iStage == 2)    // Color explode laser version start up "eyeball"
            {
                // Stage 2: the four colors are shuffled at 120. At 350, one twilight-only
                // exploding eyeball per color is placed in that color's rectangle, with green
                // using the first rectangle, and the stage moves to 3.
                if (iCounter == 120)
                {
                    List<Color> lcolListOfColors = new List<Color>() { Color.Red, Color.Blue, Color.Green, Color.Yellow };
                    lcolListOfChosenColors = Utility.RandomizeList<Color>(lcolListOfColors, CAS.RandomInLogic);
                }

                if (iCounter == 350)
                {
                    iStage = 3; iCounter = 0;

                    for (int i = 0; i < 4; i++)
                    {
                        Color col = lcolListOfChosenColors[i];

                        Rectangle recArea = new Rectangle(134, 175, 125, 46);
                        if (col == Color.Red) { recArea = new Rectangle(130, 240, 125, 46); }
                        else if (col == Color.Blue) { recArea = new Rectangle(332, 247, 125, 46); }
                        else if (col == Color.Yellow) { recArea = new Rectangle(332, 177, 125, 46); }

                        Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(recArea, CAS.RandomInLogic);

                        CrateArchetype x = (CrateArchetype)Program.game._EntityMaster_AddDynamicEnvironment((DynamicEnvironmentCodex.ObjectTypes.EvilEyeballExplosion), v2Pos, 0f, 11);
                        x.xRenderComponent.TurnToTwilightOnly();
                        x.xRenderComponent.cColor = lcolListOfChosenColors[i];
                        this.lxColoredChargingEyeballs.Add(x);
                    }
                }
            }
            else if (iStage == 3)    // Color explode laser version start up "eyeball"... waiting for player to destroy two eyes. If they do 2, eyes explode and endless darkness wvacuum thingo
            {
                // Only the front eyeball is removed when destroyed, so players must destroy them
                // in shuffled list order. Clearing them all leads to stage 4 with the boss tinted
                // yellow.
                if (lxColoredChargingEyeballs[0].bToBeDestroyed) { lxColoredChargingEyeballs.RemoveAt(0); }

                if (lxColoredChargingEyeballs.Count == 0)
                {
                    iStage = 4;
                    iCounter = 0;

                    xEyeBoss.xRenderComponent.cColor = Color.Yellow;
                }
                else
                {
                    // If 500 frames pass without all eyeballs cleared, every remaining one
                    // explodes (radius 10) and the stage goes to 5.
                    if (iCounter == 500)
                    {
                        iStage = 5;
                        iCounter = 0;
                        foreach (DynamicEnvironment x in lxColoredChargingEyeballs)
                        {
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(x.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionBombA));
                            Program.game._Spells_CreateArbitraryCircularExplosion(x.xTransform.v2Pos, 10, 100, 40, null, 1);
                            x.bToBeDestroyed = true;
                        }
                        lxColoredChargingEyeballs.Clear();
                    }
                    else
                    {
                        // Starts at index 1 because the front entry is handled above. Destroying
                        // any eyeball out of order sets off all of them. The loop ends by itself
                        // because Clear leaves Count at 0.
                        for (int i = 1; i < lxColoredChargingEyeballs.Count; i++)
                        {
                            if (lxColoredChargingEyeballs[i].bToBeDestroyed)
                            {
                                iStage = 5;
                                iCounter = 0;
                                foreach (DynamicEnvironment x in lxColoredChargingEyeballs)
                                {
                                    Program.game._EffectMaster_AddEffect(new SortedAnimated(x.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionBombA));
                                    Program.game._Spells_CreateArbitraryCircularExplosion(x.xTransform.v2Pos, 10, 100, 40, null, 1);
                                    x.bToBeDestroyed = true;
                                }
                                lxColoredChargingEyeballs.Clear();
                            }
                        }
                    }
                }
            }
            else if (iStage == 4)    // Color explode laser version start up "eyeball" start a short cooldown after hitting eyeball array before darkness begins
            {
                // Stage 4: after 180 frames the yellow tint is removed and the flow joins stage 6.
                if (iCounter == 180) { iStage = 6; iCounter = 0; xEyeBoss.xRenderComponent.cColor = Color.White; }
            }
            else if (iStage == 5)    // Boom, and endless darkness begins
            {
                // Stage 5: at 60 frames a scale-10 explosion effect with a 300-radius blast goes
                // off at (320, 180), half of 640 by 360.
                if (iCounter == 60)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(640, 360) / 2f, SortedAnimated.SortedAnimatedEffects.ExplosionBombA)).xRenderComponent.fScale = 10;
                    Program.game._Spells_CreateArbitraryCircularExplosion(new Vector2(640, 360) / 2f, 300, 100, 40, null, 1);
                    iStage = 6;
                    iCounter = 0;
                }
            }
            else if (iStage == 6)
            {
                // Stage 6 lasts one frame and only moves the flow on to stage 10 with its counters
                // reset.
                iStage = 10;
                iCounter = 0;
                iSubStage = 0;
            }
            else if (iStage == 10)  // Just a pause before the "pop into position so she can control the darkness sockets" thing
            {
                // Stage 10: at 60 the boss jumps to (297, 180) and stage 11 begins.
                if (iCounter == 60)
                {
                    (xEyeBoss.xBehaviour as EvilEyeAI).JumpTo(new Vector2(297, 180));
                    iStage = 11;
                    iCounter = 0;
                    iSubStage = 0;
                }
                if (iCounter == 150)
                {
                    // Return to middle
                    (xEyeBoss.xBehaviour as EvilEyeAI).JumpTo(new Vector2(297, 180));
                }
            }
            else if (iStage == 11)  // The "pop into position so she can control the darkness sockets" thing
            {
                // Stage 11: every 90 frames the boss jumps toward the local player, at most 60
                // units (90 on harder difficulty). A player 150 units away gets a landing 60 units
                // along the line. Each landing is set to spawn a ghost spawner eye. After 5 jumps
                // stage 12 begins.
                int iTargetSubStage = 5;    // How many should she pop down

                if (iCounter % 90 == 0)
                {
                    float fMaxDist = 60 + (CAS.DifficultySetting > 0 ? 30 : 0);
                    Vector2 v2PlayerTargetPoint = CAS.LocalPlayer.xEntity.xTransform.v2Pos;

                    // Limit dist
                    if (Vector2.Distance(v2PlayerTargetPoint, xEyeBoss.xTransform.v2Pos) > fMaxDist)
                    {
                        v2PlayerTargetPoint = xEyeBoss.xTransform.v2Pos + Utility.Normalize(v2PlayerTargetPoint - xEyeBoss.xTransform.v2Pos) * fMaxDist;
                    }

                    (xEyeBoss.xBehaviour as EvilEyeAI).JumpTo(v2PlayerTargetPoint);
                    iSubStage++;
                    (xEyeBoss.xBehaviour as EvilEyeAI).bSpawnGhostSpawnerEyeOnLand = true;
                    if (iSubStage == iTargetSubStage) { iStage = 12; iCounter = 0; }
                }
            }
            else if (iStage == 12)  // The "pop back to middle"
            {
                // Stage 12: every 90 frames the boss steps back toward (297, 180), again at most
                // fMaxDist per jump.
                if (iCounter % 90 == 0)
                {
                    float fMaxDist = 60 + (CAS.DifficultySetting > 0 ? 30 : 0);
                    Vector2 v2Target = new Vector2(297, 180);

                    // If already at target, go into next part instead of jumpping to our current position
                    if (Vector2.Distance(v2Target, xEyeBoss.xTransform.v2Pos) < 10)
                    {
                        // Within 10 units of the middle, the boss jumps into the socket at (295,
                        // 155), stops landing spawns and moves to stage 21. The return skips the
                        // rest of this frame.
                        v2Target = new Vector2(295, 155);
                        this.iStage = 21;
                        this.iCounter = 0;
                        (xEyeBoss.xBehaviour as EvilEyeAI).JumpTo(v2Target);
                        (xEyeBoss.xBehaviour as EvilEyeAI).bSpawnGhostSpawnerEyeOnLand = false;
                        (xEyeBoss.xBehaviour as EvilEyeAI).enCurrentAction = EvilEyeAI.Action.JumpinIntoSocket;
                        return;
                    }

                    // Limit dist
                    if (Vector2.Distance(v2Target, xEyeBoss.xTransform.v2Pos) > fMaxDist)
                    {
                        v2Target = xEyeBoss.xTransform.v2Pos + Utility.Normalize(v2Target - xEyeBoss.xTransform.v2Pos) * fMaxDist;
                    }

                    (xEyeBoss.xBehaviour as EvilEyeAI).JumpTo(v2Target);
                }
            }
            else if (iStage == 20)  // Get into tail jump position for initial socket entry
            {
                // Stage 20 starts tail jumping at 60 frames in direction (-1, 0.5) normalized,
                // without the true flag that stage 21 passes.
                if (iCounter == 60)
                {
                    (xEyeBoss.xBehaviour as EvilEyeAI).GoIntoTailJumping(Utility.Normalize(new Vector2(-1, 0.5f)), 10, false);
                }
            }
            else if (iStage == 21)  // Get into position and jumpin eet
            {
                // Stage 21: at 60 frames the boss tail-jumps into the socket, and two spawners
                // appear at (189, 137) and (400, 137). Their second setup values (60 and 210)
                // differ, as do their angles. Instruction 10 takes this stage to the color laser
                // (30).
                if (iCounter == 60)
                {
                    (xEyeBoss.xBehaviour as EvilEyeAI).GoIntoTailJumping(Utility.Normalize(new Vector2(-1, 0.5f)), 8, true); // sends stage 30 for pattern
                }

                if (iCounter == 60)
                {
                    GhostEye_VerticalBulletHellSpawner eyeNew = (GhostEye_VerticalBulletHellSpawner)Program.game._EntityMaster_AddDynamicEnvironment((DynamicEnvironmentCodex.ObjectTypes)332, new Vector2(189, 137));
                    eyeNew.Setup_Halfoom(300, 60, 7, 2f, 1.20f, (float)Math.PI * 0.8f);
                    lxBulletHellEyesForPattern.Add(eyeNew);

                    eyeNew = (GhostEye_VerticalBulletHellSpawner)Program.game._EntityMaster_AddDynamicEnvironment((DynamicEnvironmentCodex.ObjectTypes)332, new Vector2(400, 137));
                    eyeNew.Setup_Halfoom(300, 210, 7, 2f, (float)Math.PI / 2f + 0.4f, (float)Math.PI * 0.8f);
                    lxBulletHellEyesForPattern.Add(eyeNew);
                }

                if (iCounter == 600)
                {
                    // At 600 the first pair is closed and replaced by two shot-shooting spawners
                    // at the same points, with offsets 50 and 200.
                    for (int i = 0; i < lxBulletHellEyesForPattern.Count; i++) { lxBulletHellEyesForPattern[i].Close(); }
                    lxBulletHellEyesForPattern.Clear();

                    GhostEye_VerticalBulletHellSpawner eyeNew = (GhostEye_VerticalBulletHellSpawner)Program.game._EntityMaster_AddDynamicEnvironment((DynamicEnvironmentCodex.ObjectTypes)332, new Vector2(189, 137));
                    eyeNew.Setup_ShotShootingShots(300, 50, (float)Math.PI / 2, 1f, 1f, 40f, 20, (float)Math.PI, 0f);
                    lxBulletHellEyesForPattern.Add(eyeNew);

                    eyeNew = (GhostEye_VerticalBulletHellSpawner)Program.game._EntityMaster_AddDynamicEnvironment((DynamicEnvironmentCodex.ObjectTypes)332, new Vector2(400, 137));
                    eyeNew.Setup_ShotShootingShots(300, 200, (float)Math.PI / 2, 1f, 1f, 40f, 20, (float)Math.PI, 0f);
                    lxBulletHellEyesForPattern.Add(eyeNew);
                }
            }
            else if (iStage == 30)  // Color skull "laser",,, get offset for maintaining mental postion hm
            {
                // Stage 30 (top eyes only): at counter 2 the eye looks at a point 100 below the
                // boss. At 60 the eye is hidden, the boss plays animation 20 and the AI prepares
                // the color laser using a three-color list from randColorLaser.
                if (iCounter == 2) { (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.xToFollow = new TransformComponent(xEyeBoss.xTransform.v2Pos + new Vector2(0, 100)); (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.fTargetYMod = -3f; (xEyeBoss.xBehaviour as EvilEyeAI).bUseSideEyesForColorLaser = false; }
                if (iCounter == 60)
                {
                    List<Color> lcolListOfColors = new List<Color>() { Color.Red, Color.Blue, Color.Green, Color.Yellow };
                    lcolListOfChosenColors = Utility.RandomizeList<Color>(lcolListOfColors, randColorLaser);
                    lcolListOfChosenColors.RemoveAt(3);

                    (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.fAlpha = 0;
                    (xEyeBoss.xBehaviour as EvilEyeAI).enCurrentAction = EvilEyeAI.Action.ColorLaser_Prepare;
                    xEyeBoss.xRenderComponent.SwitchAnimation(20);
                }

                // Waits after frame 60 until the AI reports the blast, then clears the colors and
                // moves to stage 31.
                if (iCounter > 60 && (xEyeBoss.xBehaviour as EvilEyeAI).enCurrentAction == EvilEyeAI.Action.ColorLaser_AfterBlast)
                {
                    iStage = 31; iCounter = 0;

                    lcolListOfChosenColors.Clear();
                }
            }
            else if (iStage == 31)  // Color skull "laser" fire phase
            {
                // Stage 31 gives three blasts in total. On harder difficulty, before blasts 2 and
                // 3 (fired count still below 2), it waits 12 frames, shuffles the top eyes'
                // positions at frame 12 and reopens them. The return stops the pass before the
                // increment.
                int iMaxLasers = 3;

                if (CAS.DifficultySetting > 0 && iCounter <= 12 && iColorLasersFired < iMaxLasers - 1)
                {
                    if (iCounter == 12)
                    {
                        List<Vector2> lv2EyePositions = new List<Vector2>();
                        for (int i = 0; i < lxLaserEyes.Count; i++) { lv2EyePositions.Add(lxLaserEyes[i].xTransform.v2Pos); }
                        lv2EyePositions = Utility.RandomizeList<Vector2>(lv2EyePositions, randColorLaser);
                        for (int i = 0; i < lxLaserEyes.Count; i++) { lxLaserEyes[i].xTransform.SetBoth(lv2EyePositions[i]); }
                        foreach (SortedAnimated sa in lxLaserEyes) { sa.xRenderComponent.AsAnimated().SwitchAnimation(0); }
                    }
                    return;
                }
                else
                {
                    // Blasts 2 and 3 pick a new color that differs from the previous pick and pass
                    // the other three on. Returning to stage 30 with counter 60 means the next
                    // frame reads 61. This skips stage 30's setup at 60 and waits only for the
                    // next blast.
                    iColorLasersFired++;
                    if (iColorLasersFired < iMaxLasers)
                    {
                        List<Color> lcolListOfColors = new List<Color>() { Color.Red, Color.Blue, Color.Green, Color.Yellow };

                        Color colChosen;
                        do { colChosen = lcolListOfColors[randColorLaser.Next(lcolListOfColors.Count)]; } while (colChosen == colLastChosenColor);
                        colLastChosenColor = colChosen;
                        lcolListOfColors.Remove(colChosen);
                        lcolListOfChosenColors = lcolListOfColors;

                        (xEyeBoss.xBehaviour as EvilEyeAI).enCurrentAction = EvilEyeAI.Action.ColorLaser_Prepare;

                        xEyeBoss.xRenderComponent.SwitchAnimation(27);

                        iStage = 30;
                        iCounter = 60;

                        return;
                    }

                    // After the third blast, eyes not in the 20+ animations play key 7 and hold
                    // it. The laser dummy is destroyed in 75 frames, the boss eye reappears and
                    // follows the local player, and stage 39 begins.
                    foreach (SortedAnimated sa in lxLaserEyes)
                    {
                        if (sa.xRenderComponent.AsAnimated().iActiveAnimation < 20)
                            sa.xRenderComponent.AsAnimated().SwitchAnimation(7);
                    }
                    ai.iDestroyLaserDummyIn = 75;
                    iStage = 39; iCounter = 0;

                    xEyeBoss.xRenderComponent.SwitchAnimation(0);
                    (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.fAlpha = 1f;
                    (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.xToFollow = CAS.LocalPlayer.xEntity.xTransform;
                    (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.fTargetYMod = 0f;
                }
            }
            else if (iStage == 35)  // COLOR SKULL LASER VERSION 2... MORE LASER EYES?
            {
                // Stage 35 is stage 30 with the side eyes turned on for the color laser.
                if (iCounter == 2)
                {
                    (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.xToFollow = new TransformComponent(xEyeBoss.xTransform.v2Pos + new Vector2(0, 100));
                    (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.fTargetYMod = -3f;
                    (xEyeBoss.xBehaviour as EvilEyeAI).bUseSideEyesForColorLaser = true;
                }
                if (iCounter == 60)
                {
                    List<Color> lcolListOfColors = new List<Color>() { Color.Red, Color.Blue, Color.Green, Color.Yellow };
                    lcolListOfChosenColors = Utility.RandomizeList<Color>(lcolListOfColors, randColorLaser);
                    lcolListOfChosenColors.RemoveAt(3);

                    (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.fAlpha = 0;
                    (xEyeBoss.xBehaviour as EvilEyeAI).enCurrentAction = EvilEyeAI.Action.ColorLaser_Prepare;
                    xEyeBoss.xRenderComponent.SwitchAnimation(20);
                }

                if (iCounter > 60 && (xEyeBoss.xBehaviour as EvilEyeAI).enCurrentAction == EvilEyeAI.Action.ColorLaser_AfterBlast)
                {
                    iStage = 36; iCounter = 0;

                    lcolListOfChosenColors.Clear();
                }
            }
            else if (iStage == 36)
            {
                // Same flow as stage 31, but the shuffle also moves the side eyes. Because an eye
                // can change sides, each side eye's flip and offset are reset from its new X: past
                // 320 it is flipped with offset (4, 20), otherwise unflipped with (25, 20).
                int iMaxLasers = 3;

                if (CAS.DifficultySetting > 0 && iCounter <= 12 && iColorLasersFired < iMaxLasers - 1)
                {
                    if (iCounter == 12)
                    {
                        List<Vector2> lv2EyePositions = new List<Vector2>();
                        for (int i = 0; i < lxLaserEyes.Count; i++) { lv2EyePositions.Add(lxLaserEyes[i].xTransform.v2Pos); }
                        lv2EyePositions = Utility.RandomizeList<Vector2>(lv2EyePositions, randColorLaser);
                        for (int i = 0; i < lxLaserEyes.Count; i++) { lxLaserEyes[i].xTransform.SetBoth(lv2EyePositions[i]); }

                        lv2EyePositions = new List<Vector2>();
                        for (int i = 0; i < lxLaserEyesSide.Count; i++) { lv2EyePositions.Add(lxLaserEyesSide[i].xTransform.v2Pos); }
                        lv2EyePositions = Utility.RandomizeList<Vector2>(lv2EyePositions, randColorLaser);
                        for (int i = 0; i < lxLaserEyesSide.Count; i++) { lxLaserEyesSide[i].xTransform.SetBoth(lv2EyePositions[i]); }

                        foreach (SortedAnimated sa in lxLaserEyes) { sa.xRenderComponent.AsAnimated().SwitchAnimation(0); }
                        foreach (SortedAnimated sa in lxLaserEyesSide)
                        {
                            if (sa.xTransform.v2Pos.X > 320)
                            {
                                foreach (Animation anm in sa.xRenderComponent.AsAnimated().dixAnimations.Values)
                                {
                                    anm.enSpriteEffect = SpriteEffects.FlipHorizontally;
                                    anm.v2PositionOffset = new Vector2(4, 20); // ICKY HARDCODE
                                }
                            }
                            else
                            {
                                foreach (Animation anm in sa.xRenderComponent.AsAnimated().dixAnimations.Values)
                                {
                                    anm.enSpriteEffect = SpriteEffects.None;
                                    anm.v2PositionOffset = new Vector2(25, 20); // ICKY HARDCODE
                                }
                            }
                            sa.xRenderComponent.AsAnimated().SwitchAnimation(0);
                        }
                    }
                    return;
                }
                else
                {
                    // Blasts 2 and 3 go back to stage 35 with counter 60, following the same
                    // pattern as stage 31.
                    iColorLasersFired++;
                    if (iColorLasersFired < iMaxLasers)
                    {
                        List<Color> lcolListOfColors = new List<Color>() { Color.Red, Color.Blue, Color.Green, Color.Yellow };

                        Color colChosen;
                        do { colChosen = lcolListOfColors[randColorLaser.Next(lcolListOfColors.Count)]; } while(colChosen == colLastChosenColor);
                        colLastChosenColor = colChosen;
                        lcolListOfColors.Remove(colChosen);
                        lcolListOfChosenColors = lcolListOfColors;

                        (xEyeBoss.xBehaviour as EvilEyeAI).enCurrentAction = EvilEyeAI.Action.ColorLaser_Prepare;

                        xEyeBoss.xRenderComponent.SwitchAnimation(27);

                        iStage = 35;
                        iCounter = 60;

                        return;
                    }

                    // After the third blast, top and side eyes below key 20 play key 7, and the
                    // dummy is destroyed after 90 frames instead of 75.
                    foreach (SortedAnimated sa in lxLaserEyes)
                    {
                        if (sa.xRenderComponent.AsAnimated().iActiveAnimation < 20)
                            sa.xRenderComponent.AsAnimated().SwitchAnimation(7);
                    }
                    foreach (SortedAnimated sa in lxLaserEyesSide)
                    {
                        if (sa.xRenderComponent.AsAnimated().iActiveAnimation < 20)
                            sa.xRenderComponent.AsAnimated().SwitchAnimation(7);
                    }
                    ai.iDestroyLaserDummyIn = 90;

                    iStage = 39; iCounter = 0;

                    xEyeBoss.xRenderComponent.SwitchAnimation(0);
                    (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.fAlpha = 1f;
                    (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.xToFollow = CAS.LocalPlayer.xEntity.xTransform;
                    (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.fTargetYMod = 0f;
                }
            }
            else if (iStage == 39)  // Laser finish
            {
                // Stage 39: after 50 frames all eight eyes play key 9, which hides them at its
                // end. Stage 0 resumes at counter 30, which skips the darkness spawn at counter 2.
                if (iCounter == 50)
                {
                    foreach (SortedAnimated sa in lxLaserEyes) { sa.xRenderComponent.AsAnimated().SwitchAnimation(9); }
                    foreach (SortedAnimated sa in lxLaserEyesSide) { sa.xRenderComponent.AsAnimated().SwitchAnimation(9); }
                    iStage = 0; iCounter = 30;
                }
            }
            else if (iStage == 40)  // Wall to mid boss bouncing laser
            {
                // Stages 40 and 41 start the AI's wall bouncing with 3 at 60 frames, on the server
                // or in a local game only. Stage 41 also passes true.
                if (iCounter == 60 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    (xEyeBoss.xBehaviour as EvilEyeAI).GoIntoWallBouncing(3);
                }
            }
            else if (iStage == 41)  // Mid to wall boss bouncing laser
            {
                if (iCounter == 60 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    (xEyeBoss.xBehaviour as EvilEyeAI).GoIntoWallBouncing(3, true);
                }
            }
            else if (iStage == 50)  // Bullet hell test
            {
                // Stage 50 starts the AI's spin bullet hell at 60 frames.
                if (iCounter == 60)
                {
                    (xEyeBoss.xBehaviour as EvilEyeAI).GoIntoSpinBulletHell();
                }
            }
            else if (iStage == 60)      // ACTUALLY the point of this thing: passive laser spawn from wall (this one will see a player and start a focused version)
            {
                // Stages 60 and 65 start laser-shot pattern 0 or 1 at frame 10, on the server or
                // in a local game. Every frame, on all machines, they watch for the AI's shot
                // state to reach 100; they then reset it to 0 and return to stage 0.
                if (iCounter == 10 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) { (xEyeBoss.xBehaviour as EvilEyeAI).EnterLaserShotPattern(0); }
                if ((xEyeBoss.xBehaviour as EvilEyeAI).iLaserShotState == 100) { (xEyeBoss.xBehaviour as EvilEyeAI).iLaserShotState = 0; iStage = 0; iCounter = 0; }
            }
            else if (iStage == 65)      // ACTUALLY the point of this thing: passive laser spawn from wall (this one will see a player and start a focused version)
            {
                if (iCounter == 10 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) { (xEyeBoss.xBehaviour as EvilEyeAI).EnterLaserShotPattern(1); }
                if ((xEyeBoss.xBehaviour as EvilEyeAI).iLaserShotState == 100) { (xEyeBoss.xBehaviour as EvilEyeAI).iLaserShotState = 0; iStage = 0; iCounter = 0; }
            }
            #endregion


            #region CONCENTRIC RETURNING EYE SPAM
            else if (iStage == 70)
            {
                // Stage 70: every 20 frames (15 on harder difficulty) while below 200, an
                // exploding eye spawns, so the first one appears at 20. At 300 all tracked eyes
                // get staggered fuses, and clients get the same values in instruction 17. Stage 71
                // then begins.
                int iSpamMax = 20 - (CAS.DifficultySetting > 0 ? 5 : 0);
                int iUntilBlast = 300;

                if (iCounter < iUntilBlast - 100 && iCounter % iSpamMax == 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Rectangle recAreaToSpawn = new Rectangle(130, 80, 96, 70);

                    if (Program.game.dixEnemyList.Count % 3 == 0) { recAreaToSpawn = new Rectangle(372, 80, 97, 70); }
                    else if (Program.game.dixEnemyList.Count % 3 == 1) { recAreaToSpawn = new Rectangle(231, 66, 139, 2); }

                    Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(recAreaToSpawn, CAS.RandomInLogic);
                    ushort iID = Enemy.iIDPool++;
                    int iSeed = CAS.RandomInLogic.Next(10000);
                    this.SpawnEye(iID, v2Pos, iSeed);
                }


                if (iCounter == iUntilBlast && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    int iHowQuick = 3 - (CAS.DifficultySetting > 1 ? 1 : 0); // How soon between each

                    int iExtraDelay = 120 + (int)(CAS.FrameDelayOfWorstClient * 0.75f);
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        SendNetworkInstruction(17, iExtraDelay, iHowQuick);
                    }

                    for (int i = 0; i < lxRollingEyesSpawned.Count; i++)
                    {
                        Enemy neeSpawned = lxRollingEyesSpawned[i];
                        if (neeSpawned.enType == EnemyCodex.EnemyTypes.GhostShip_MiniEyeRollingExplodingVersion)
                        {
                            (neeSpawned.xBehaviour as MiniEyeRollingAI).iCountDownToBlow = 1;
                            (neeSpawned.xBehaviour as MiniEyeRollingAI).iBlowAt = iExtraDelay + (i * iHowQuick);
                        }
                    }
                    lxRollingEyesSpawned.Clear();
                }


                if (iCounter == iUntilBlast) { iCounter = 0; iStage = 71; }
            }
            else if (iStage == 71)  // BUT OFFSET
            {
                // Stage 71 spawns every 12 frames (9 on harder difficulty) while below 500, which
                // is 41 eyes (or 55), and sets fuses at 600.
                int iSpamMax = 12 - (CAS.DifficultySetting > 0 ? 3 : 0);
                int iUntilBlast = 600;

                if (iCounter < iUntilBlast - 100 && iCounter % iSpamMax == 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Rectangle recAreaToSpawn = new Rectangle(130, 80, 96, 70);

                    if (Program.game.dixEnemyList.Count % 3 == 0) { recAreaToSpawn = new Rectangle(372, 80, 97, 70); }
                    else if (Program.game.dixEnemyList.Count % 3 == 1) { recAreaToSpawn = new Rectangle(231, 66, 139, 2); }

                    Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(recAreaToSpawn, CAS.RandomInLogic);
                    ushort iID = Enemy.iIDPool++;
                    int iSeed = CAS.RandomInLogic.Next(10000);
                    this.SpawnEye(iID, v2Pos, iSeed);
                }


                if (iCounter == iUntilBlast && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    int iHowQuick = 3 - (CAS.DifficultySetting > 1 ? 1 : 0); // How soon between each

                    int iExtraDelay = 120 + (int)(CAS.FrameDelayOfWorstClient * 0.75f);
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        SendNetworkInstruction(17, iExtraDelay, iHowQuick);
                    }

                    for (int i = 0; i < lxRollingEyesSpawned.Count; i++)
                    {
                        Enemy neeSpawned = lxRollingEyesSpawned[i];
                        if (neeSpawned.enType == EnemyCodex.EnemyTypes.GhostShip_MiniEyeRollingExplodingVersion)
                        {
                            (neeSpawned.xBehaviour as MiniEyeRollingAI).iCountDownToBlow = 1;
                            (neeSpawned.xBehaviour as MiniEyeRollingAI).iBlowAt = iExtraDelay + (i * iHowQuick);
                        }
                    }
                    lxRollingEyesSpawned.Clear();
                }


                // After one stage 71 round the wall phase resumes at counter -200, which adds 200
                // frames to the next chill.
                if (iCounter == iUntilBlast) { iPatternBSpawns++; iCounter = 0; if (iPatternBSpawns == 1) { this.iStage = 0; this.iCounter = -200; } }
            }
            #endregion


            #region CONCENTRIC RETURNING LASERS
            else if (iStage == 72)
            {
                // Stage 72 spawns every 11 frames (8 on harder difficulty) and uses a 110-frame
                // base fuse. It repeats until iPatternBSpawns reaches 2, so it runs two 600-frame
                // rounds before the chill resumes at -200.
                int iSpamMax = 11 - (CAS.DifficultySetting > 0 ? 3 : 0);
                int iUntilBlast = 600;

                if (iCounter < iUntilBlast - 100 && iCounter % iSpamMax == 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Rectangle recAreaToSpawn = new Rectangle(130, 80, 96, 70);

                    if (Program.game.dixEnemyList.Count % 3 == 0) { recAreaToSpawn = new Rectangle(372, 80, 97, 70); }
                    else if (Program.game.dixEnemyList.Count % 3 == 1) { recAreaToSpawn = new Rectangle(231, 66, 139, 2); }

                    Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(recAreaToSpawn, CAS.RandomInLogic);
                    ushort iID = Enemy.iIDPool++;
                    int iSeed = CAS.RandomInLogic.Next(10000);
                    this.SpawnEye(iID, v2Pos, iSeed);
                }


                if (iCounter == iUntilBlast && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    int iHowQuick = 3 - (CAS.DifficultySetting > 1 ? 1 : 0); // How soon between each

                    int iExtraDelay = 110 + (int)(CAS.FrameDelayOfWorstClient * 0.75f);
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        SendNetworkInstruction(17, iExtraDelay, iHowQuick);
                    }

                    for (int i = 0; i < lxRollingEyesSpawned.Count; i++)
                    {
                        Enemy neeSpawned = lxRollingEyesSpawned[i];
                        if (neeSpawned.enType == EnemyCodex.EnemyTypes.GhostShip_MiniEyeRollingExplodingVersion)
                        {
                            (neeSpawned.xBehaviour as MiniEyeRollingAI).iCountDownToBlow = 1;
                            (neeSpawned.xBehaviour as MiniEyeRollingAI).iBlowAt = iExtraDelay + (i * iHowQuick);
                        }
                    }
                    lxRollingEyesSpawned.Clear();
                }


                if (iCounter == iUntilBlast) { iPatternBSpawns++; iCounter = 0; if (iPatternBSpawns == 2) { this.iStage = 0; this.iCounter = -200; } }
            }
            #endregion
            else if (iStage == 80)      // FIRE LABYRINTH
            {
                // Stage 80 plays out over four laser sweeps of the arena. Each of the first three
                // builds a labyrinth of fire columns with gaps, and each sweep removes the
                // previous labyrinth behind the laser. Column counts: 5 (or 6 with sub-stage 1) on
                // difficulty 0, otherwise 7.
                int iMaxBursts = CAS.DifficultySetting == 0 ? 5 + iSubStage : 7;

                Rectangle recLaserArea = new Rectangle(157, 166, 282, 145);         // X Center: 298, total can be spawned in that is -96 to +97, the "supposed gap" is 115, but the sprite isn't that wide lol

                // Column spacing is 282 / (columns - 1): 70 for 5 columns, 56 for 6, 47 for 7.
                int iWidthBetweenBarriers = recLaserArea.Width / (iMaxBursts - 1);
                int iFireWidth = 10;
                int iFireHeight = 3;
                // 145 / 10 + 1 = 15 cells per column, 10 units apart. The gap in each column is
                // iFireHeight (3) cells tall.
                int iNumberOfPositions = recLaserArea.Height / iFireWidth    + 1;
                int iFireColliderHeight = 6;

                int iTimesToDraw = 3;

                // Even pass counts draw from the left into xLabyrinth_FromRight, odd ones from the
                // right into xLabyrinth_FromLeft. Each sweep therefore clears the other labyrinth.
                bool bDrawFromLeft = (iLabyrinthsDrawn % 2 == 0);
                FireLabyrinth labForCurrentBurst = bDrawFromLeft ? xLabyrinth_FromRight : xLabyrinth_FromLeft;
                FireLabyrinth labPreviousBurst = bDrawFromLeft ? xLabyrinth_FromLeft : xLabyrinth_FromRight;

                int iMaxDistGap = iFireHeight / 2;

                // X of the last column. With 5 columns from the left it is 157 + 70 * 4 = 437, and
                // from the right 439 - 280 = 159. The fast-forward check compares player positions
                // against it.
                float fBurstGetToThisPoint = bDrawFromLeft ? recLaserArea.X + iWidthBetweenBarriers * (iMaxBursts - 1) : recLaserArea.Right - iWidthBetweenBarriers * (iMaxBursts - 1);


                #region BURN "PATHS"
                // At counter 10 every machine plans the same columns from randFireLabyrinth. The
                // first column's gap is forced to start at cell 0.
                if (iCounter == 10)
                {
                    bHasFastForwardedCurrentLabyrinth = false;
                    // Generate burst openings
                    labForCurrentBurst.lv2PlannedFireLabyrinthSpots.Clear();
                    labForCurrentBurst.lv2PlannedFireLabyrinthSpots_NoCollider.Clear();

                    int iPreviousBurstEnd = 0;

                    for (int i = 0; i < iMaxBursts; i++)
                    {
                        // Work out location to start spawning leave gap (must have the nip or tuck)

                        int iItterations = 0;
                        int iStartPoint;
                        do
                        {
                            // Start cells run from 0 to 11, so a 3-cell gap always fits in 15
                            // cells. With iMaxDistGap = 1 the test reduces to a 4-7 cell shift
                            // from the previous column's gap. After 101 failed tries the last
                            // random start is kept.
                            iStartPoint = randFireLabyrinth.Next(iNumberOfPositions - iFireHeight);
                            float fGap = Microsoft.Xna.Framework.MathHelper.Distance(iStartPoint + iMaxDistGap, iPreviousBurstEnd + iMaxDistGap);
                            if (fGap >= iMaxDistGap + 3 && fGap <= iMaxDistGap + 6) { break; }
                        } while (iItterations++ < 100);


                        if (i == 0) { iStartPoint = 0; } // On first, align with y 1 as he start off smooth and straight on an angle

                        iPreviousBurstEnd = iStartPoint;

                        for (int l = 0; l < iNumberOfPositions; l++)
                        {
                            if (l >= iStartPoint && l < iStartPoint + iFireHeight) { continue; }
                            // Cell centers sit 5 units inside each 10-unit cell. The first cell of
                            // a left-drawn first column is at (162, 171).
                            Vector2 v2DrawPos = new Vector2(bDrawFromLeft ? recLaserArea.X + iWidthBetweenBarriers * i : recLaserArea.Right - iWidthBetweenBarriers * i, recLaserArea.Y + iFireWidth * l) + Utility.Vector2_ToInts(new Vector2(iFireWidth, iFireWidth) / 2f);
                            labForCurrentBurst.lv2PlannedFireLabyrinthSpots.Add(v2DrawPos);

                            // Cells just above and below the gap are drawn without a blocking
                            // collider, so the opening players pass through is wider than three
                            // cells of solid wall.
                            if (l == iStartPoint - 1 || l == iStartPoint + iFireHeight)
                            {
                                labForCurrentBurst.lv2PlannedFireLabyrinthSpots_NoCollider.Add(v2DrawPos);
                            }
                        }
                    }

                }
                #endregion

                #region CHECK FOR PLAYERS ON RIGHT THAT MASSIVELY SLOW TELLING US TO DECIDE
                // At 30 the eye and laser target are aimed 41 units beyond the far edge of the
                // area, at its top.
                if (iCounter == 30)
                {
                    if (bDrawFromLeft)
                    {
                        ai.xLaserShotTarget = ai.rcEye.xToFollow = new TransformComponent(new Vector2(recLaserArea.Right + 41, recLaserArea.Y));
                    }
                    else
                    {
                        ai.xLaserShotTarget = ai.rcEye.xToFollow = new TransformComponent(new Vector2(recLaserArea.X - 41, recLaserArea.Y));
                    }
                }

                int iShootAt = 140;
                // The fast-forward point is 140 minus the worst client delay, minus 45 times the
                // sub-stage on difficulty 0 or minus 120 otherwise. A 10-frame delay gives 130, 85
                // or 10. Where this would not fall before 140 (zero delay and sub-stage 0),
                // non-server machines use 132.
                int iBeginMovingBackAt = iShootAt - CAS.FrameDelayOfWorstClient + (CAS.DifficultySetting == 0 ? -(iSubStage * 45) : -120);
                if (iBeginMovingBackAt >= iShootAt && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Server) { iBeginMovingBackAt = iShootAt - 8; }
                // From the second pass on, the server checks between counter 11 and the
                // fast-forward point. If any player stands on the drawn side of the last column's
                // X, the counter jumps to that point, and instruction 14 sends it to clients. This
                // happens at most once per labyrinth.
                if (!bHasFastForwardedCurrentLabyrinth && iLabyrinthsDrawn > 0 && iCounter > 10 && iCounter < iBeginMovingBackAt && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    foreach (PlayerView pView in Program.game.dixPlayers.Values)
                    {
                        // If there are players in already visited area, fastforward
                        if (bDrawFromLeft && pView.xEntity.xTransform.v2Pos.X < fBurstGetToThisPoint ||
                        !bDrawFromLeft && pView.xEntity.xTransform.v2Pos.X > fBurstGetToThisPoint)
                        {
                            iCounter = iBeginMovingBackAt;
                            SendNetworkInstruction(14, iBeginMovingBackAt);
                            bHasFastForwardedCurrentLabyrinth = true;
                            break;
                        }
                    }
                }
                #endregion

                #region "LASER"
                // At 140 the AI starts a laser lasting 164 frames and the charge sound plays. The
                // sweep itself runs 160 frames, from 220 to 380.
                int iLaserTime = 160;
                if (iCounter == iShootAt)
                {
                    ai.EnterFireLabyrinthLaser(iLaserTime + 4);
                    CAS.SoundSystem.PlayCue("SolGemUltraLaserCharge", xEyeBoss.xTransform);
                }

                int iStartToBlowTime = 80;
                int iLaserStartTime = iShootAt + iStartToBlowTime;
                if (iCounter == iLaserStartTime)
                {
                    // A 1000 by 8 box along the laser's current direction is registered at the
                    // sweep start. Pieces are only drawn and removed while it stays registered.
                    colFireLabyrinthLaser = new BoxCollider(1000, 8, Utility.Vector2ToRadiansReverse(Utility.Normalize(ai.xLaserShotWatcher.v2Target - ai.xLaserShotWatcher.v2Origin)), Vector2.Zero, new TransformComponent(ai.xLaserShotWatcher.v2Origin), 10000f, this);
                    Program.game.xCollisionMaster.RegisterStaticCollider(colFireLabyrinthLaser);
                }
                if (iCounter > iLaserStartTime)
                {
                    float fAngleCenter = Utility.Vector2ToRadiansReverse(Utility.Normalize(new Vector2(recLaserArea.Right + 41, recLaserArea.Y) - ai.rcEye.v2LastRenderPosition));

                    float fAngleMag = (float)Math.PI - 0.2f;
                    if (!bDrawFromLeft)
                    {
                        fAngleCenter = Utility.Vector2ToRadiansReverse(Utility.Normalize(new Vector2(recLaserArea.X - 41, recLaserArea.Y) - ai.rcEye.v2LastRenderPosition));
                        fAngleMag = 0.2f;
                    }


                    // The sweep angle moves linearly from the start aim point to π - 0.2 (drawing
                    // from the left) or 0.2 (from the right) over 160 frames. Halfway through it
                    // is at the midpoint of those two angles.
                    float fAngleCurrent = MathHelper.Lerp(fAngleCenter, fAngleMag, (iCounter - iLaserStartTime) / (float)iLaserTime);
                    Vector2 v2TestMoreThanEnd = xEyeBoss.xTransform.v2Pos + ai.rcEye.v2EyeCenterOffset + Utility.RadiansToVector2(fAngleCurrent) * 200;
                    // The target is the farther of two points: one 200 units out, and the last
                    // clear point of a raycast against layer 15 between 150 and 400 units. The
                    // beam therefore reaches at least 200 units and stops at the arena walls
                    // further out.
                    Vector2 v2UseThisOne = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(xEyeBoss.xTransform.v2Pos + ai.rcEye.v2EyeCenterOffset + Utility.RadiansToVector2(fAngleCurrent) * 150,
                        xEyeBoss.xTransform.v2Pos + ai.rcEye.v2EyeCenterOffset + Utility.RadiansToVector2(fAngleCurrent) * 400, 3f, 5, Utility.CreateIntMask(15));
                    ai.xLaserShotTarget.v2Pos = (Vector2.DistanceSquared(v2TestMoreThanEnd, ai.rcEye.v2LastRenderPosition) > Vector2.DistanceSquared(v2UseThisOne, ai.rcEye.v2LastRenderPosition)) ? v2TestMoreThanEnd : v2UseThisOne;

                    ai.xLaserShotWatcher.v2Origin = ai.rcEye.v2LastRenderPosition;
                    ai.xLaserShotWatcher.v2Target = ai.xLaserShotTarget.v2Pos;
                    ai.xLaserShotWatcher.RecalculateHitbox();


                    if (ai.xLaserShotWatcher.xLaserAP != null)
                    {
                        // Keeps the registered laser box in step with the laser attack's live
                        // collider whenever that attack exists.
                        ai.xLaserShotWatcher.xLaserAP.lxCurrentColliders[0].CopyTransform(colFireLabyrinthLaser);
                        colFireLabyrinthLaser.xMountTransform = ai.xLaserShotWatcher.xLaserAP.lxCurrentColliders[0].xMountTransform;
                    }
                    if (colFireLabyrinthLaser.bIsRegistered)
                    {
                        // Once the laser watcher reaches state 3, the laser box is dropped and the
                        // whole previous labyrinth is removed at once, its effects scaling out
                        // over 8 frames.
                        if (ai.xLaserShotWatcher.iState >= 3)
                        {
                            Program.game.xCollisionMaster.UnregisterStaticCollider(colFireLabyrinthLaser);
                            for (int i = 0; i < labPreviousBurst.lxPieces.Count; i++)
                            {
                                if (labPreviousBurst.lxPieces[i].xAP != null)
                                { labPreviousBurst.lxPieces[i].xAP.UnregisterCurrent(); }
                                if (labPreviousBurst.lxPieces[i].xBurnSpell != null)
                                { labPreviousBurst.lxPieces[i].xBurnSpell.bToBeDestroyed = true; }
                                for (int e = 0; e < labPreviousBurst.lxPieces[i].lxEffect.Count; e++)
                                {
                                    Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent(labPreviousBurst.lxPieces[i].lxEffect[e].xRenderComponent, 8, 1f, false, 0, labPreviousBurst.lxPieces[i].lxEffect[e]), false);
                                }

                                Program.game.xCollisionMaster.UnregisterStaticCollider(labPreviousBurst.lxPieces[i].col);
                            }
                            labPreviousBurst.lxPieces.Clear();
                        }

                        // Each planned cell the sweep angle has passed becomes a piece and is
                        // removed from the plan; i-- keeps the loop on track. Nothing is drawn on
                        // the fourth pass, when three labyrinths have already been drawn.
                        for (int i = 0; i < labForCurrentBurst.lv2PlannedFireLabyrinthSpots.Count; i++)
                        {
                            if (iLabyrinthsDrawn == iTimesToDraw) { break; }

                            Vector2 v2Pos = labForCurrentBurst.lv2PlannedFireLabyrinthSpots[i];
                            float fAngle = Utility.Vector2ToRadiansReverse(Utility.Normalize(v2Pos - ai.rcEye.v2LastRenderPosition));

                            if (bDrawFromLeft && fAngle > fAngleCurrent || !bDrawFromLeft && fAngle < fAngleCurrent) { continue; }
                            labForCurrentBurst.lv2PlannedFireLabyrinthSpots.RemoveAt(i--);

                            EntityShell enBurn = new EntityShell(v2Pos);
                            var pieceNew = new FireLabyrinth.LabyrinthPiece();
                            labForCurrentBurst.lxPieces.Add(pieceNew);
                            pieceNew.v2Pos = v2Pos;


                            // Fancy green bits for cool animtion
                            for (int e = 0; e < 5; e++)
                            {
                                // Five burn sprites are scattered within 5 units of the cell using
                                // the visual generator. Their placement is cosmetic and not
                                // synced.
                                pieceNew.lxEffect.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * (iFireWidth / 2),
                                    SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnB)));
                            }

                            BoxCollider col = new BoxCollider((int)(v2Pos.X - iFireWidth / 2), (int)(v2Pos.Y - iFireColliderHeight / 2), iFireWidth, iFireColliderHeight);
                            if (!labForCurrentBurst.lv2PlannedFireLabyrinthSpots_NoCollider.Contains(v2Pos))
                            {
                                Program.game.xCollisionMaster.RegisterStaticCollider(col);
                            }
                            pieceNew.col = col;


                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            {
                                // On the server or in a local game, each cell also gets a
                                // gas-cloud burn spell with network sync turned off. Its player
                                // attack uses a box one unit larger on each side (12 by 8) than
                                // the 10 by 6 wall box.
                                var spBurn = Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_GasCloud_Burn, xEyeBoss, col.WorldPosition, false, 10000f) as _EnemySpells_GasCloud;
                                spBurn.xRenderComponent.Unregister();

                                AttackPhase ap = new AttackPhase(enBurn);
                                pieceNew.xAP = ap;

                                // Bigger collider
                                BoxCollider col2 = new BoxCollider((int)(v2Pos.X - iFireWidth / 2) - 1, (int)(v2Pos.Y - iFireColliderHeight / 2) - 1, iFireWidth + 2, iFireColliderHeight + 2);
                                col2.xAttackPhase = spBurn.xAttackPhasePlayer;
                                spBurn.xAttackPhasePlayer.UnregisterCurrent();
                                spBurn.xAttackPhasePlayer.lxCurrentColliders.Clear();
                                spBurn.xAttackPhasePlayer.lxCurrentColliders.Add(col2);
                                spBurn.xAttackPhasePlayer.RegisterCurrent();


                                int iBeginDisappearingAtDist = 70 + CAS.DifficultySetting * 50;

                                spBurn.DisableNetwork();
                                spBurn.iDestroyAt = 10000;
                                // The first cloud value is (70 + 50 * difficulty) / 4 using
                                // integer division: 17 on difficulty 0, 30 on difficulty 1.
                                spBurn.afCloudParameters = new float[] { iBeginDisappearingAtDist / 4, 120 };
                                spBurn.fVelocity = 0f;

                                pieceNew.xBurnSpell = spBurn;
                            }
                        }

                        // Walks the previous labyrinth from its newest piece backwards. Pieces the
                        // sweep angle has passed are removed, and the loop stops at the first one
                        // not yet passed.
                        for (int i = labPreviousBurst.lxPieces.Count - 1; i >= 0; i--)
                        {
                            Vector2 v2Pos = labPreviousBurst.lxPieces[i].v2Pos;

                            float fAngle = Utility.Vector2ToRadiansReverse(Utility.Normalize(v2Pos - ai.rcEye.v2LastRenderPosition));

                            if (bDrawFromLeft && fAngle > fAngleCurrent || !bDrawFromLeft && fAngle < fAngleCurrent) { break; }

                            foreach (var effect in labPreviousBurst.lxPieces[i].lxEffect) { effect.bToBeDestroyed = true; }
                            if (labPreviousBurst.lxPieces[i].xAP != null)
                            { labPreviousBurst.lxPieces[i].xAP.UnregisterCurrent(); }
                            if (labPreviousBurst.lxPieces[i].xBurnSpell != null)
                            { labPreviousBurst.lxPieces[i].xBurnSpell.bToBeDestroyed = true; }

                            Program.game.xCollisionMaster.UnregisterStaticCollider(labPreviousBurst.lxPieces[i].col);
                            labPreviousBurst.lxPieces.RemoveAt(i);
                        }
                    }


                    // At the end of each 160-frame sweep the pass count rises. Passes 1-3 restart
                    // stage 80 at -20 minus the reported delay, for example -30 for a 10-frame
                    // delay, which puts the next plan 40 frames later. After the fourth pass it
                    // resets and returns to stage 0.
                    if (iCounter - iLaserStartTime == iLaserTime)
                    {
                        iLabyrinthsDrawn++;

                        if (iLabyrinthsDrawn <= iTimesToDraw)
                        {
                            this.iStage = 80; this.iCounter = -20 - iReportedWorstDelay;// For client delay
                        }
                        else
                        {
                            iLabyrinthsDrawn = 0;
                            this.iStage = 0; this.iCounter = 0;
                            ai.rcEye.xToFollow = CAS.LocalPlayer.xEntity.xTransform;
                        }
                    }
                }
                else if (iCounter > iShootAt)
                {
                    // Between firing and the sweep start, the laser's ends follow the eye's
                    // rendered position and the aimed target.
                    ai.xLaserShotWatcher.v2Origin = ai.rcEye.v2LastRenderPosition;
                    ai.xLaserShotWatcher.v2Target = ai.xLaserShotTarget.v2Pos;
                }
                #endregion
            }
            else if (iStage == 100)     // Laser puzzle?
            {
                // Stage 100: at frame 10 eight laser mini eyes spawn at fixed corners. Each looks
                // toward another corner: 0 to 1, 1 and 2 to 3, 3 to 4, 4 to 6, 7 to 5. Corner 5
                // looks at the boss and corner 6 uses π/2. The first eye is passed to the AI's
                // laser puzzle.
                if (iCounter == 10)
                {
                    List<MiniBounceEyeLaserpartyAI.Template> lxToSpawn = new List<MiniBounceEyeLaserpartyAI.Template>();

                    List<Vector2> lv2CornersOfWalls = new List<Vector2>();
                    lv2CornersOfWalls.Add(new Vector2(185, 276));
                    lv2CornersOfWalls.Add(new Vector2(185, 222));
                    lv2CornersOfWalls.Add(new Vector2(185, 192));
                    lv2CornersOfWalls.Add(new Vector2(340, 192));
                    lv2CornersOfWalls.Add(new Vector2(410, 230));
                    lv2CornersOfWalls.Add(new Vector2(410, 275));
                    lv2CornersOfWalls.Add(new Vector2(301, 275));
                    lv2CornersOfWalls.Add(new Vector2(410, 192));

                    lxToSpawn.Add(new MiniBounceEyeLaserpartyAI.Template(lv2CornersOfWalls[0], lv2CornersOfWalls[0], Utility.Vector2ToRadiansReverse(Utility.Normalize(lv2CornersOfWalls[1] - lv2CornersOfWalls[0]))));
                    lxToSpawn.Add(new MiniBounceEyeLaserpartyAI.Template(lv2CornersOfWalls[1], lv2CornersOfWalls[1], Utility.Vector2ToRadiansReverse(Utility.Normalize(lv2CornersOfWalls[3] - lv2CornersOfWalls[1]))));
                    lxToSpawn.Add(new MiniBounceEyeLaserpartyAI.Template(lv2CornersOfWalls[2], lv2CornersOfWalls[2], Utility.Vector2ToRadiansReverse(Utility.Normalize(lv2CornersOfWalls[3] - lv2CornersOfWalls[2]))));
                    lxToSpawn.Add(new MiniBounceEyeLaserpartyAI.Template(lv2CornersOfWalls[3], lv2CornersOfWalls[3], Utility.Vector2ToRadiansReverse(Utility.Normalize(lv2CornersOfWalls[4] - lv2CornersOfWalls[3]))));
                    lxToSpawn.Add(new MiniBounceEyeLaserpartyAI.Template(lv2CornersOfWalls[4], lv2CornersOfWalls[4], Utility.Vector2ToRadiansReverse(Utility.Normalize(lv2CornersOfWalls[6] - lv2CornersOfWalls[4]))));
                    lxToSpawn.Add(new MiniBounceEyeLaserpartyAI.Template(lv2CornersOfWalls[5], lv2CornersOfWalls[5], Utility.Vector2ToRadiansReverse(Utility.Normalize(xEyeBoss.xTransform.v2Pos - lv2CornersOfWalls[5]))));
                    lxToSpawn.Add(new MiniBounceEyeLaserpartyAI.Template(lv2CornersOfWalls[6], lv2CornersOfWalls[6], (float)Math.PI / 2));
                    lxToSpawn.Add(new MiniBounceEyeLaserpartyAI.Template(lv2CornersOfWalls[7], lv2CornersOfWalls[7], Utility.Vector2ToRadiansReverse(Utility.Normalize(lv2CornersOfWalls[5] - lv2CornersOfWalls[7]))));

                    for (int i = 0; i < lxToSpawn.Count; i++)
                    {
                        Enemy m_eyeToSpawn = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_MiniEyeLaserVersion, lxToSpawn[i].v2SpawnPos, 1, 0f, false, Enemy.SpawnEffectType.None);
                        (m_eyeToSpawn.xBehaviour as MiniBounceEyeLaserpartyAI).SetLookDir(lxToSpawn[i].fLookDir);
                        (m_eyeToSpawn.xBehaviour as MiniBounceEyeLaserpartyAI).enCurrentAction = MiniBounceEyeLaserpartyAI.Action.WaitingForLaser;

                        if (i == 0)
                        {
                            xFirstEyeForLaserPuzzle = m_eyeToSpawn;
                        }
                    }
                    (xEyeBoss.xBehaviour as EvilEyeAI).GoIntoLaserPuzzle(xFirstEyeForLaserPuzzle);


                }
            }

            else if (iStage == 110)     // Jump out
            {
                // Stage 110: at 2 frames the eye looks just below the boss with a faster turn
                // rate. At 50 it hides and animation 40 plays. At 140 animation 42 plays and
                // bOnWall is cleared, so stage 0 stops choosing wall patterns.
                if (iCounter == 2) { (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.xToFollow = new TransformComponent(xEyeBoss.xTransform.v2Pos + new Vector2(-2, 100)); (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.fTargetYMod = -4f; (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.fMaxRotationSpeed = 0.12f; }
                if (iCounter == 50) { (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.fAlpha = 0; (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.fMaxRotationSpeed = 0.05f; xEyeBoss.xRenderComponent.SwitchAnimation(40); }
                if (iCounter == 140) { xEyeBoss.xRenderComponent.SwitchAnimation(42); bOnWall = false; }
            }
            else if (iStage == 120)     // Flipper bouncing! RORORORORORO (with small laser spawn)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // The server triggers the next post-jump-out action after 400 frames, plus 250
                    // for each automatic mode that is on. With both on that is 900.
                    if (iCounter == 400 + (iWallExplosiveEyeSpawnMode > 0 ? 250 : 0) + (iAutoLaserFireMode > 0 ? 250 : 0))
                    {
                        OnInstruction(13);
                    }
                }
            }
            else if (iStage == 125)     // Cutscene done, pop into ballistic fire and block player zone
            {

            }
            else if (iStage == 130)     // Laser hell eye thing (bullethell + proper laser combo
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // The server moves on as soon as the AI is back to idling after the laser
                    // hell.
                    if (iStage == 130 && (xEyeBoss.xBehaviour as EvilEyeAI).enCurrentAction == EvilEyeAI.Action.Chillin)
                    {
                        this.OnInstruction(13);
                    }
                }
            }
        }


        #region NETNET
        /// <summary>
        /// Applies one numbered instruction. Some numbers come from cutscenes or local logic (1-6,
        /// 10-13, 20). Others come from the server so that clients copy its spawns, seeds and
        /// stages (14-19, 21, 22). afParams is read only by the numbers that need it.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // Closes the pattern spawners but leaves them in the list.
                foreach (GhostEye_VerticalBulletHellSpawner spawner in lxBulletHellEyesForPattern) { spawner.Close(); }
            }
            else if (byInstructionID == 1)
            {
                // 1 and 6 both go to stage -10, which does nothing in Update. 1 opens the wall
                // eyes through OpenAll, while 6 opens them instantly and also shows the boss and
                // its eye.
                iStage = -10; iCounter = 0;
                xWallOfEyes.OpenAll();
            }
            else if (byInstructionID == 2)
            {
                iStage = -6; iCounter = 0;
            }
            else if (byInstructionID == 3)     // Start battle/jump to middle
            {
                // Starts the fight. Respawn is pointed at the right puzzle room. HP is scaled to
                // 0.2 + 0.8 per player: 1.0 for one player, 1.8 for two, 3.4 for four. The
                // "eyeopenQ" flag makes later loads use the short intro.
                Program.game.xGameSessionData.enOverrideRespawn = Level.ZoneEnum.GhostShip_F3RightPuzzle;
                Program.game.xGameSessionData.byOverrideRespawnPoint = 1;

                int iTimeSkip = iDefaultChillTimeOnWall;
                xEyeBoss.xBaseStats.fMaxHPMultiplier = 0.2f + 0.8f * CAS.NumberOfPlayers;
                xEyeBoss.xBaseStats.iHP = xEyeBoss.xBaseStats.iMaxHP;

                Program.game.xGameSessionData.hsActiveStringFlags.Add("eyeopenQ");
                // Stage 0 starts at 210 - 120 = 90 frames, so the first pattern comes sooner and
                // the counter-2 darkness spawn is skipped. The boss's combat colliders turn on and
                // its eye follows the local player.
                iStage = 0; iCounter = iTimeSkip - 120; xWallOfEyes.iState = 1; xEyeBoss.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat); (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.xToFollow = CAS.LocalPlayer.xEntity.xTransform;
                xEyeBoss.EnterBattle();
                if (Program.game.xLevelMaster.dsxNamedEntities.ContainsKey("goo1"))
                {
                    (Program.game.xLevelMaster.dsxNamedEntities["goo1"] as GooWallWatcher).ToggleAttackPhase(false);
                    (Program.game.xLevelMaster.dsxNamedEntities["goo2"] as GooWallWatcher).ToggleAttackPhase(false);
                }
            }
            else if (byInstructionID == 4)      // Start standby animation
            {
                xEyeBoss.xRenderComponent.SwitchAnimation(101);
            }
            else if (byInstructionID == 5)      // Switch to twilight mode
            {
                if (iStage == -3)
                {
                    Program.game.EnterTwilightMode(CAS.LocalPlayer);
                }
            }
            else if (byInstructionID == 6)      
            {
                xEyeBoss.xRenderComponent.SwitchAnimation(0);
                (xEyeBoss.xBehaviour as EvilEyeAI).rcEye.fAlpha = 1f;
                iStage = -10; iCounter = 0;
                xWallOfEyes.OpenAllInstantly();
            }
            else if (byInstructionID == 10)     // Cancel laser eye sprite /resume idle thingo
            {
                // From the socket stages 20-21 the flow goes on to the color laser. Any other
                // stage returns to the wall phase.
                if (iStage >= 20 && iStage <= 21) { this.iStage = 30; this.iCounter = 0; }
                else { this.iStage = 0; this.iCounter = 0; }
            }

            else if (byInstructionID == 11)     // Recalc laser
            {
                if ((xEyeBoss.xBehaviour as EvilEyeAI).enCurrentAction == EvilEyeAI.Action.LaserPuzzleAttack)
                {
                    (xEyeBoss.xBehaviour as EvilEyeAI).RecalculateLaser();
                }
            }

            else if (byInstructionID == 12)     // Kil
            {
                // Deals 200 damage to the boss through a new attack phase owned by this bagman.
                Program.game._Enemy_TakeDamage(xEyeBoss, 200, 0, new AttackPhase(this));
            }
            else if (byInstructionID == 13)     // After laser firing wall phase jump out, do a barrage of defence eyes and varying other stuff
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) { return; }

                EvilEyeAI ai = (xEyeBoss.xBehaviour as EvilEyeAI);
                // Counted before the branch, so the first call gives 1. The order then runs
                // flipper, laser hell, flipper, corner scan, flipper, and so on. Auto lasers join
                // flipper rounds from the ninth action, and exploding eyes from the fifth, or at
                // once on harder difficulty.
                this.iStuffDoneAfterJumpOut++;


                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Every action adds 2 darkness eyes plus one per extra living player, up to
                    // the cap.
                    int iExtra = 2 + (CAS.NumberOfLivingPlayers - 1);
                    for (int i = 0; i < iExtra; i++)
                    {
                        SpawnDarknessEye();
                    }
                }

                if (iStuffDoneAfterJumpOut % 4 == 0)   // Bouncing laser (she scans for a random corner to bounce a laser off, doesn't actually fire it so it can be used at same time as laser puzzle)
                {
                    ai.enSwitchToActionAfterNextJump = EvilEyeAI.Action.FlipperBouncing_Scanning;
                    iStage = 125;
                    iCounter = 0;
                }
                else if (iStuffDoneAfterJumpOut % 4 == 1 || iStuffDoneAfterJumpOut % 4 == 3)   // Flipper bouncing, passive small laser eyes
                {
                    ai.GoIntoChillLaserBounce();
                    iStage = 120;
                    iCounter = 0;

                    if (iStuffDoneAfterJumpOut > 8 || CAS.DifficultySetting > 0)
                    {
                        iAutoLaserFireMode = 1; // Auto fire from eye x number after jump out
                    }

                    if (iStuffDoneAfterJumpOut > 4 || CAS.DifficultySetting > 0)
                    {
                        iWallExplosiveEyeSpawnMode = 1;
                    }
                }
                else if (iStuffDoneAfterJumpOut % 4 == 2)   // Bullethell laser eye start
                {
                    ai.enSwitchToActionAfterNextJump = EvilEyeAI.Action.MidSpinLaserHell_Prepare;
                    iStage = 130;
                    iCounter = 0;
                    // Laser hell ends any exploding-eye spawning and sets fuses on the eyes
                    // already out. From the sixth action on, or on harder difficulty, auto lasers
                    // keep firing.
                    CancelAutoWallSpawn();

                    if (iStuffDoneAfterJumpOut > 4 || CAS.DifficultySetting > 0)
                    {
                        iAutoLaserFireMode = 1; // Auto fire from eye x number after jump out
                    }
                }
            }
            else if (byInstructionID == 14)     // Client delay, adjusted to twilight thing and the fact its same context
            {
                // Only moves the counter forward, never back. It then gives the client its own
                // delay in catch-up frames so it reaches the server's timing.
                int iNewTime = (int)afParams[0];
                if (iCounter < iNewTime) { iCounter = iNewTime; }
                iClientDelayToCover = CAS.ClientDelayInFrames;
            }
            else if (byInstructionID == 15)
            {
                // Clients apply the server's ID and position. The local call sends nothing back,
                // since only the ID-picking overload sends instruction 15.
                SpawnDarknessEye((ushort)afParams[0], new Vector2(afParams[1], afParams[2]));
            }
            else if (byInstructionID == 16)
            {
                SpawnEye((ushort)afParams[0], new Vector2(afParams[1], afParams[2]), (int)afParams[3]);
            }
            else if (byInstructionID == 17)
            {
                // Same staggered fuses as on the server, but each fuse starts counting after the
                // client's own delay (1-30 frames) instead of after 1.
                int iDelay = (int)afParams[0];
                int iHowQuick = (int)afParams[1];
                for (int i = 0; i < lxRollingEyesSpawned.Count; i++)
                {
                    Enemy neeSpawned = lxRollingEyesSpawned[i];
                    if (neeSpawned.enType == EnemyCodex.EnemyTypes.GhostShip_MiniEyeRollingExplodingVersion)
                    {
                        (neeSpawned.xBehaviour as MiniEyeRollingAI).iCountDownToBlow = Math.Min(30, Math.Max(CAS.ClientDelayInFrames, 1));
                        (neeSpawned.xBehaviour as MiniEyeRollingAI).iBlowAt = iDelay + (i * iHowQuick);
                    }
                }
                lxRollingEyesSpawned.Clear();
            }
            else if (byInstructionID == 18)     // Spawn small eye and laser blast
            {
                // Uses the server's already resolved delay. On a client the method does not send
                // again.
                SpawnSmallLaserEye(new Vector2(afParams[0], afParams[1]), new Vector2(afParams[2], afParams[3]), new Vector2(afParams[4], afParams[5]), (int)afParams[6]);
            }
            else if (byInstructionID == 19)     // Perishable info for this boss ai
            {
                // Overwrites the stage state with the server's values. Color-laser stages also
                // reset the laser count, and color-laser and labyrinth stages give the client up
                // to 20 catch-up frames.
                this.iStage = (int)afParams[0];
                this.iSubStage = (int)afParams[1];
                this.iCounter = (int)afParams[2];

                if (iStage == 30 || iStage == 35)
                {
                    bHaveDoneAColorLaser = true;
                    iColorLasersFired = 0;
                    iClientDelayToCover = Math.Min(20, CAS.ClientDelayInFrames);
                }
                else if (iStage == 70 || iStage == 72) { iPatternBSpawns = 0; }
                else if (iStage == 80)
                {
                    iClientDelayToCover = Math.Min(20, CAS.ClientDelayInFrames);
                }
            }
            else if (byInstructionID == 20)     // Dead, start fall combat
            {
                // Death teardown. The goo walls' attacks go back on, and stage -100 makes Update
                // kill the remaining darkness eyes. Spawning stops, the zoning colliders turn off
                // and the twilight block and teleport block are lifted. The dying cue can be
                // paused, and every player's combat colliders are deactivated.
                if (Program.game.xLevelMaster.dsxNamedEntities.ContainsKey("goo1"))
                {
                    (Program.game.xLevelMaster.dsxNamedEntities["goo1"] as GooWallWatcher).ToggleAttackPhase(true);
                    (Program.game.xLevelMaster.dsxNamedEntities["goo2"] as GooWallWatcher).ToggleAttackPhase(true);
                }
                iStage = -100;
                iCounter = 0;

                CancelAutoWallSpawn();

                iAutoLaserFireMode = 0;

                CAS.Flags.Add(FlagCodex.FlagID._activeguard_TempFlag5);

                colStopFromZoningCollider.bIsActive = false;
                colBotStopFromZoningCollider.bIsActive = false;

                var cue = Program.game.xSoundSystem.PlayCue("EvilEye_Dying", xEyeBoss.xTransform);
                Program.game.xSoundSystem.RegisterAsPausable(cue);

                Program.game.xEntityMaster.xTwilightControl.funcRunInsteadOfEnter = null;

                Program.game.xLevelMaster.RemoveTeleportDisableReason("boss");
                xWallOfEyes.iState = 10;

                foreach(PlayerView plv in Program.game.dixPlayers.Values)
                {
                    plv.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                }

                if (Program.game.xLevelMaster.dsxNamedEntities.ContainsKey("goo1"))
                {
                    (Program.game.xLevelMaster.dsxNamedEntities["goo1"] as GooWallWatcher).ToggleAttackPhase(true);
                    (Program.game.xLevelMaster.dsxNamedEntities["goo2"] as GooWallWatcher).ToggleAttackPhase(true);
                }
            }
            else if (byInstructionID == 21)         // Color laser seed
            {
                // Clients reseed with the server's color-laser seed before stage 30 or 35 begins
                // shuffling.
                randColorLaser = new Random((int)afParams[0]);
            }
            else if (byInstructionID == 22)         // labyrinth flamethrower stuff
            {
                // Clients take both the labyrinth seed and the server's worst delay, so gap
                // planning and the restart counter match the server.
                randFireLabyrinth = new Random((int)afParams[0]);
                iReportedWorstDelay = (int)afParams[1];
            }
        }
        #endregion
    }
}

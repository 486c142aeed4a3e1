/*
 * Runs a scripted, tick-driven room event as a Bagman. OnAdd builds the exit blockage, the
 * colliders, the background and a hidden slime ball, and Update then advances a stage machine held
 * in iSlimeSpawnStage, using iCounter as the tick count within the current stage. Instruction 2
 * starts the machine at stage -1. From there it runs falling drops, then a timed wave of 120
 * spawner objects that darkens the scene and slows players, then gathers the leftover slime death
 * effects into the ball, which bursts into a white-flashing copy of the local player's render
 * component. Instruction 0 moves that copy into the death stages 100 to 102, instruction 1 opens
 * the exit and grants a key item, and instruction 3 is what the non-client side sends when the
 * wave is cleared. Every stage change shown also resets iCounter, and lrcDarkenedRCs is the shared
 * set of render components that the stages tint and instruction 1 clears.
 */
namespace Bagmen
{
    using Microsoft.Xna.Framework;
    using SoG;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Watchers;
    /// <summary>
    /// Derives from Bagman and overrides OnAdd, Update and OnInstruction; the nested SlimeDrop type
    /// and AddSlimeDrop handle the drops of stage 0.
    /// </summary>
    public class Ghostship_FX_SlimeMurderBagman : Bagman
    {
        #region Stuff
        /// <summary>
        /// Slime death effects collected in stage 2. Stage 3 moves them one by one, at random, into
        /// lxSlimeDeathEffects_NowShaking, and stage 4 moves those into
        /// lxSlimeDeathEffects_NowFlying, so each effect is in only one of the three lists at a
        /// time.
        /// </summary>
        public List<SortedAnimated> lxSlimeDeathEffects = new List<SortedAnimated>();
        public List<SortedAnimated> lxSlimeDeathEffects_NowShaking = new List<SortedAnimated>();
        public List<SortedAnimated> lxSlimeDeathEffects_NowFlying = new List<SortedAnimated>();
        /// <summary>
        /// Ticks since the current stage began. Update increments it before any stage logic, so the
        /// first tick after a reset to 0 sees 1; "tick 4" of a stage is therefore its fourth
        /// Update.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Stage machine state. At -2 Update runs no stage branch until instruction 2 sets -1. The
        /// normal path is -1, 0, 1, 2, 3, 4, 5, 11, 12, and instruction 0 then jumps to 100, which
        /// leads to 101 and 102.
        /// </summary>
        public int iSlimeSpawnStage = -2;
        /// <summary>
        /// Second counter with several uses. In stage 3 it counts ticks after the ground list
        /// empties, and 60 moves to stage 4. In stage 4 it counts the first two slimes that reach
        /// the ball and after that counts ticks. Stages 3 and 4 reset it to 0 when they hand off.
        /// </summary>
        public int iStage4SpecialCounter;
        public List<Enemy> lxSpawnedSlimes = new List<Enemy>();
        /// <summary>
        /// Fixed seed 1000, so each new instance draws the same sequence of positions from recSpawn
        /// for its drops and spawners.
        /// </summary>
        public System.Random randSpawnPos = new System.Random(1000);
        /// <summary>
        /// Spawn area for drops and spawners: 133 wide and 173 high from corner (216, 110), so x
        /// runs from 216 to 349 and y from 110 to 283.
        /// </summary>
        private Rectangle recSpawn = new Rectangle(216, 110, 133, 173);

        /// <summary>
        /// Render components tinted toward black as stage 1 spawns, lightened again in stage 102,
        /// and stripped of effects by instruction 1. OnAdd fills it with the room's static
        /// components, the background and the blockage.
        /// </summary>
        public List<RenderComponent> lrcDarkenedRCs = new List<RenderComponent>();

        /// <summary>
        /// Static box at (224, 200), registered in OnAdd and deactivated once xMama's animation 102
        /// reaches frame 15.
        /// </summary>
        public Collider colMama;
        /// <summary>
        /// Number of spawners placed in stage 1, capped at iSpawnEnd. It sets the spawn interval,
        /// the darkening amount and the player move-speed debuff.
        /// </summary>
        public int iSlimesSpawned;

        /// <summary>
        /// Copy of the local player's render component, built when the slime ball bursts. While
        /// set, Update calls its Update every tick, and instruction 0 and stage 100 animate it.
        /// </summary>
        public PlayerRenderComponent xOrvar;
        public StaticRenderComponent xBKG;

        /// <summary>
        /// Animated effect that the flying slime effects gather into. It stays hidden at alpha 0
        /// until stage 3 ends, and it is destroyed when its burst animation 10 finishes.
        /// </summary>
        public SortedAnimated xSlimeBall;

        /// <summary>
        /// Exit box collider. It is registered in OnAdd but inactive until tick 8 of stage -1, and
        /// instruction 1 turns it off again.
        /// </summary>
        public Collider colExitCollider;

        /// <summary>
        /// Exit blockage effect. It idles on animation 0, plays 1 when the local player stands in
        /// front of it during the event, and plays 2 on instruction 1.
        /// </summary>
        public SortedAnimated xExitSlime;

        /// <summary>
        /// NPC whose animations 101 and 102 are played in stage -1. Update hides it once 102 has
        /// rendered frame 15, and stage 1 fades it out on the tenth spawn.
        /// </summary>
        public NPC xMama;

        public List<string> lsNPCNames;
        #endregion
        #region OnAdd
        /// <summary>
        /// Builds the scene pieces the stage machine works on; it starts no stage, since
        /// iSlimeSpawnStage stays at -2 until instruction 2.
        /// </summary>
        public override void OnAdd()
        {
            // Clears the SlimeMom string flag from the session's active string flags each time
            // this Bagman is added.
            Program.game.xGameSessionData.hsActiveStringFlags.Remove("SlimeMom");

            Dictionary<ushort, Animation> dixSlimeExit;
            
            {
                dixSlimeExit = new Dictionary<ushort, Animation>();
                // Animation 0 draws from RenderMaster.txNullTex while the blockage idles.
                // Animations 1 and 2 use the blockage sheet and clamp on their last frame;
                // animation 2 jumps to frame 14 at its start.
                dixSlimeExit[0] = new Animation(0, 0, RenderMaster.txNullTex, new Vector2(9, 32), 8, 10, 26, 32, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false);
                dixSlimeExit[1] = new Animation(1, 0, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone018_GhostShip/ZoneX/SlimeBlockage/Slime"), new Vector2(26, 30), 4, 13, 52, 34, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);
                dixSlimeExit[2] = new Animation(2, 0, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone018_GhostShip/ZoneX/SlimeBlockage/Slime"), new Vector2(26, 30), 4, 21, 52, 34, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 14)));

                this.xExitSlime = SortedAnimated.CreateChameleon(new Vector2(291, 308), 0, dixSlimeExit);
                this.xExitSlime.bDestroyAtEnd = false;
                // The blockage's render component joins lrcDarkenedRCs so it darkens with the rest
                // of the room during stage 1.
                Program.game._EffectMaster_AddEffect(this.xExitSlime);
                this.lrcDarkenedRCs.Add(this.xExitSlime.xRenderComponent);

                // Registered now but set inactive, so the exit box only takes part in collision
                // from tick 8 of stage -1 until instruction 1.
                this.colExitCollider = new BoxCollider(240, 287, 99, 300);
                Program.game.xCollisionMaster.RegisterStaticCollider(this.colExitCollider);
                this.colExitCollider.bIsActive = false;
            }

            {
                this.colMama = new BoxCollider(224, 200, 19, 19);
                Program.game.xCollisionMaster.RegisterStaticCollider(this.colMama);
            }

            {
                // Copies the keys of the NPCNames text collection and then drops a fixed set of
                // names. List.Remove takes out the first match and does nothing when a key is
                // absent, so a missing name causes no error.
                this.lsNPCNames = Program.game.xMiscTextGod_Default.dsxTextCollections["NPCNames"].dsxTexts.Keys.ToList();

                this.lsNPCNames.Remove("Adam Maze");
                this.lsNPCNames.Remove("Braazlet");
                this.lsNPCNames.Remove("CursedSpirit");
                this.lsNPCNames.Remove("Dad_refmulti");
                this.lsNPCNames.Remove("Farmahmera");
                this.lsNPCNames.Remove("Farmamera");
                this.lsNPCNames.Remove("Gauntlet Artifact");
                this.lsNPCNames.Remove("GrandMaster");
                this.lsNPCNames.Remove("Ivy");
                this.lsNPCNames.Remove("Mandrake");
                this.lsNPCNames.Remove("MiniChicken");
                this.lsNPCNames.Remove("MiniSanta");
                this.lsNPCNames.Remove("Mother Souperia");
                this.lsNPCNames.Remove("Mystery");
                this.lsNPCNames.Remove("None");
                this.lsNPCNames.Remove("Phaseman");
                this.lsNPCNames.Remove("Pao Zhi");
                this.lsNPCNames.Remove("Oldman");
                this.lsNPCNames.Remove("Receptionist");
                this.lsNPCNames.Remove("Riley");
                this.lsNPCNames.Remove("Roger Lyke");
                this.lsNPCNames.Remove("Shadier Merchant");
                this.lsNPCNames.Remove("Shady Merchant");
                this.lsNPCNames.Remove("Spring Elder");
                this.lsNPCNames.Remove("TaiMingGuard");
                this.lsNPCNames.Remove("TheCrown");
                this.lsNPCNames.Remove("Winter Elder");
                this.lsNPCNames.Remove("YoungDad");
                this.lsNPCNames.Remove("Zhamla");
            }

            {
                // Only the static render components sorted at this moment join the darkened set.
                // Components registered later are not tinted unless they are added explicitly, as
                // the background and the blockage are.
                foreach (RenderComponent rc in Program.game.xRenderMaster.lxSortedRenderComponents)
                {
                    if (rc is StaticRenderComponent)
                    {
                        this.lrcDarkenedRCs.Add(rc as StaticRenderComponent);
                    }
                }

                // Background texture at the origin with zero offset, drawn below the sorted
                // components. It is tinted with the room, and instruction 1 sets its alpha to 0.
                this.xBKG = new StaticRenderComponent(CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/StartVillage/Hus02/Hus02"), new TransformComponent(new Vector2(0, 0)));
                this.xBKG.v2Offset = Vector2.Zero;
                Program.game.xRenderMaster.RegisterBelowSorted(this.xBKG);
                this.lrcDarkenedRCs.Add(this.xBKG);
            }

            {
                Dictionary<ushort, Animation> dixAnimations;
                dixAnimations = new Dictionary<ushort, Animation>();
                // Slime ball animations. Keys 1 to 4 each jump ahead in the sheet at their start,
                // and key 10 starts at frame 28 with a freeze-frame instruction at frame 33. Stage
                // 4 plays 1 on the first arrivals and 2, 3 and 4 at counts 30, 59 and 130; stage 5
                // plays 10 for the burst.
                dixAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Slime Avatar/Slime"), new Vector2(13, 31), 4, 1, 26, 37, 0, 0, 13, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                dixAnimations[1] = new Animation(1, 0, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Slime Avatar/Slime"), new Vector2(13, 31), 4, 6, 26, 37, 0, 0, 13, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 1)));
                dixAnimations[2] = new Animation(2, 0, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Slime Avatar/Slime"), new Vector2(13, 31), 4, 12, 26, 37, 0, 0, 13, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 7)));
                dixAnimations[3] = new Animation(2, 0, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Slime Avatar/Slime"), new Vector2(13, 31), 4, 18, 26, 37, 0, 0, 13, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 13)));
                dixAnimations[4] = new Animation(2, 0, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Slime Avatar/Slime"), new Vector2(13, 31), 4, 27, 26, 37, 0, 0, 13, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 19)));
                dixAnimations[10] = new Animation(2, 0, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Slime Avatar/Slime"), new Vector2(13, 31), 4, 37, 26, 37, 0, 0, 13, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 28)),  new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 33), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 8)));
                // The ball sits at (277, 178), next to the (279, 182) point that stage 4 flies the
                // slimes toward. It starts fully transparent and slightly raised in virtual
                // height.
                this.xSlimeBall = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(277, 178), 0, dixAnimations));
                this.xSlimeBall.xRenderComponent.fAlpha = 0f;
                this.xSlimeBall.xRenderComponent.fVirtualHeight = 5;
                this.xSlimeBall.bDestroyAtEnd = false;
            }
        }
        #endregion
        #region Update
        /// <summary>
        /// Runs once per tick. It advances iCounter, hides the NPC after its exit animation, moves
        /// falling drops, updates the player copy, and then runs the single branch that matches
        /// iSlimeSpawnStage.
        /// </summary>
        public override void Update()
        {
            iCounter++;

            // Once xMama's animation 102 has rendered frame 15 or later, the NPC is pushed to
            // virtual height -100, its blocking collider is turned off and its interaction
            // collider is moved to (-1000, 0). This check repeats every tick after that.
            if (this.xMama != null && this.xMama.xRenderComponent.iActiveAnimation == 102 && this.xMama.xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 15)
            {
                this.xMama.xRenderComponent.fVirtualHeight = -100;
                this.colMama.bIsActive = false;

                this.xMama.colInteractCollider.xLocalTransform.v2Pos = new Vector2(-1000, 0);
            }

            // Each drop waits until its animation has rendered frame 4 and then falls. Its speed
            // is min(3, counter/15) px per tick, so it falls 1 px per tick at counter 15 and 3 px
            // per tick from counter 45 on.
            for (int i = 0; i < lxSlimeDrops.Count; i++)
            {
                if (lxSlimeDrops[i].xEffect.xRenderComponent.AsAnimated().GetCurrentAnimation().iRenderedFrame >= 4)
                {
                    lxSlimeDrops[i].iCounter++;
                    lxSlimeDrops[i].xEffect.xRenderComponent.v2OffsetRenderPos.Y += Math.Min(3, lxSlimeDrops[i].iCounter / 15f);
                    // Shadow size follows the drop's height. An offset of -120 gives fScale 0, -60
                    // gives 0.5 and 0 gives 1, with anything above 1 clamped. Shadow alpha
                    // therefore runs from 0.2 to 0.6 and shadow scale from 0 to 0.4.
                    float fScale = 1 - (-lxSlimeDrops[i].xEffect.xRenderComponent.v2OffsetRenderPos.Y / 120f);
                    if (fScale > 1)
                    {
                        fScale = 1;
                    }
                    lxSlimeDrops[i].rcShadow.fAlpha = 0.2f + 0.4f * fScale;
                    lxSlimeDrops[i].rcShadow.fScale = fScale * 0.4f;
                    // On landing, the drop switches to its splash animation, which destroys the
                    // effect at its own end, and the shadow fades out over 12 ticks. RemoveAt(i--)
                    // steps the index back so the next drop is not skipped.
                    if (lxSlimeDrops[i].xEffect.xRenderComponent.v2OffsetRenderPos.Y >= 0)
                    {
                        lxSlimeDrops[i].xEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);
                        Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(lxSlimeDrops[i].rcShadow, 12, 1, 0), true);
                        this.lxSlimeDrops.RemoveAt(i--);
                    }
                }
            }

            if (this.xOrvar != null)
            {
                this.xOrvar.Update();
            }

            // With bEasyMode false, iSpawnEnd stays 120 and stage 1 keeps its computed spawn
            // interval.
            bool bEasyMode = false;

            {
                int iSpawnEnd = 120;
                if (bEasyMode)
                {
                    iSpawnEnd = 50;
                }

                // Applies from stage -1 onward: while the exit collider is active and the blockage
                // is still on animation 0, the local player's position is tested.
                if (this.iSlimeSpawnStage >= -1)
                {
                    if (this.colExitCollider.bIsActive && this.xExitSlime.xRenderComponent.AsAnimated().iActiveAnimation == 0)
                    {
                        // A local player inside the box from x 251 to 328 and y 268 to 312 starts
                        // blockage animation 1. The animation-0 check lets this fire only once.
                        if (new Rectangle(251, 268, 77, 44).Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                        {
                            this.xExitSlime.xRenderComponent.AsAnimated().SwitchAnimation(1);
                        }
                    }
                }

                // Timeline after instruction 2 resets the counter: at tick 4 the NPC plays
                // animation 101, at tick 8 the exit collider turns on, at tick 94 the NPC plays
                // 102 and the song stops, and at tick 114 the dialogue ends and stage 0 begins.
                if (this.iSlimeSpawnStage == -1)
                {
                    int iQuestionAppear = 4;
                    int iCountDown = iQuestionAppear + 90;
                    if (iCounter == 8)
                    {
                        this.colExitCollider.bIsActive = true;
                    }
                    if (iCounter == iQuestionAppear)
                    {
                        this.xMama.xRenderComponent.SwitchAnimation(101);
                    }
                    if (iCounter == iCountDown)
                    {
                        this.xMama.xRenderComponent.SwitchAnimation(102);
                        Program.game.xSoundSystem.StopSong(120);
                    }
                    if (iCounter == iCountDown + 20)
                    {
                        Program.game.xDialogueSystem.EndDialogue();
                        this.iSlimeSpawnStage = 0;
                        this.iCounter = 0;
                    }
                }
                else if (this.iSlimeSpawnStage == 0)
                {
                    // Three drops fall at ticks 120, 170 and 200, and stage 1 starts at tick 210.
                    if (iCounter == 120)
                    {
                        AddSlimeDrop();
                    }
                    if (iCounter == 170)
                    {
                        AddSlimeDrop();
                    }
                    if (iCounter == 200)
                    {
                        AddSlimeDrop();
                    }
                    if (iCounter == 210)
                    {
                        this.iCounter = 0;
                        this.iSlimeSpawnStage = 1;
                    }
                }
                else if (this.iSlimeSpawnStage == 1)
                {
                    // Interval is 200 - (min(120, n×20) + n×3) for n spawned, with a floor of 4.
                    // For example, n = 0 gives 200, n = 6 gives 62, n = 20 gives 20, and from n =
                    // 44 on the result is below 4, so the floor applies.
                    int iMoreFrequency = 200;
                    int iSlimeExtra = Math.Min(120, iSlimesSpawned * 20);
                    iMoreFrequency = iMoreFrequency - (iSlimeExtra + iSlimesSpawned * 3);
                
                    if (bEasyMode)
                    {
                        iMoreFrequency = 4;
                    }

                    if (iMoreFrequency < 4)
                    {
                        iMoreFrequency = 4;
                    }

                    // A spawner is placed when iCounter modulo the interval equals 1, so the first
                    // one comes on tick 1. The interval shrinks as iSlimesSpawned grows while
                    // iCounter keeps rising, so the gap before the next spawn varies from one
                    // spawn to the next.
                    if (iCounter % iMoreFrequency == 1 && iSlimesSpawned < iSpawnEnd)
                    {
                        iSlimesSpawned++;

                        foreach (RenderComponent rc in lrcDarkenedRCs)
                        {
                            // Every darkened component is lerped from white toward black by
                            // iSlimesSpawned/120 × 0.75; for example, 60 spawned gives 0.375 and
                            // all 120 give 0.75.
                            rc.cColor = Color.Lerp(Color.White, Color.Black, (iSlimesSpawned / (float)iSpawnEnd) * 0.75f);
                        }

                        if (iSlimesSpawned == 10)
                        {
                            // The tenth spawn fades xMama's render component out over 30 ticks.
                            Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(this.xMama.xRenderComponent, 30, 1f, 0), true);
                        }

                        Vector2 v2TargetPos = Vector2.Zero;

                        // Draws random points in recSpawn until _CollisionMaster_CheckVsStatic
                        // reports no static hit at radius 3; there is no retry limit.
                        do
                        {
                            v2TargetPos = Utility.RandomizePositionInsideRectangle(recSpawn, this.randSpawnPos);
                        }
                        while (Program.game._CollisionMaster_CheckVsStatic(v2TargetPos, 3) == true);

                        // Each spawner gets ID 10000 + count, so 10001 through 10120, and takes
                        // the next enemy ID from Enemy.iIDPool, which instruction 2 reset to 1000.
                        var d = (PapaSlimeRain)Program.GetTheGame()._EntityMaster_AddDynamicEnvironment((UInt16)(10000 + iSlimesSpawned), DynamicEnvironmentCodex.ObjectTypes.GhostUltimateSlimeSpawnerA, v2TargetPos, 0, 1);
                        d.bClientSpawnThemselves = true;
                        d.iEnemyID = Enemy.iIDPool++;
                    }

                    foreach (PlayerView pv in Program.game.dixPlayers.Values)
                    {
                        // Runs every stage-1 tick for each player. The debuff value is 1 - 0.65 ×
                        // (spawned - active enemies)/120; for example, 60 spawned with 20 alive
                        // gives 1 - 0.65 × 40/120 ≈ 0.78, so the value falls as more spawned
                        // slimes are gone.
                        pv.xEntity.xBaseStats.AddPercentageMoveSpeedDeBuff(new BaseStats.BuffFloat((int)BaseStats.BuffOrDebuffID.StaffMonoSlowBuff, 1f - (0.65f * ((iSlimesSpawned - Program.game.xEntityMaster.lxActiveEnemies.Count) / (float)iSpawnEnd))));
                    }

                    // Only non-client peers decide the wave is over, which requires all 120 placed
                    // and no active enemies. They move to stage 2 themselves and send instruction
                    // 3 so the other side follows.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        if (iSlimesSpawned >= iSpawnEnd && Program.game.xEntityMaster.lxActiveEnemies.Count == 0)
                        {
                            this.iSlimeSpawnStage = 2;
                            this.iCounter = 0;
                            SendNetworkInstruction(3);
                        }
                    }
                }
                else if (this.iSlimeSpawnStage == 2)
                {
                    // Waits 70 ticks, then collects every SortedAnimated in the effect list whose
                    // type is SlimeDeath_RemainOnGround.
                    if (iCounter == 70)
                    {
                        foreach (IEffect fx in Program.game.lxEffects)
                        {
                            if (fx is SortedAnimated && (fx as SortedAnimated).enEffectType == SortedAnimated.SortedAnimatedEffects.SlimeDeath_RemainOnGround)
                            {
                                this.lxSlimeDeathEffects.Add(fx as SortedAnimated);
                            }
                        }

                        this.iSlimeSpawnStage = 3;
                        this.iCounter = 0;
                    }
                }
                else if (this.iSlimeSpawnStage == 3)
                {
                    // Sets one ground effect shaking at ticks 4, 20, 40, 50 and 55, then one every
                    // tick from 60, and two per tick from 90 until the ground list is empty. The
                    // morphing sound starts at tick 30 and is registered as pausable.
                    bool bMayAdd = false;

                    if (iCounter == 30)
                    {
                        var cue = Program.game.xSoundSystem.PlayTrackableInterfaceCue("SlimeMorphing");
                        Program.game.xSoundSystem.RegisterAsPausable(cue);
                    }

                    if (iCounter == 4 || iCounter == 20 || iCounter == 40 || iCounter == 50 || iCounter == 55)
                    {
                        bMayAdd = true;
                    }
                    else if (iCounter >= 60)
                    {
                        bMayAdd = true;
                    }

                    if (bMayAdd == true)
                    {
                        if (lxSlimeDeathEffects.Count > 0)
                        {
                            // Picks at random, switches the effect to animation 1 and moves it
                            // from the ground list to the shaking list.
                            SortedAnimated fx = lxSlimeDeathEffects[CAS.RandomInVisual.Next(lxSlimeDeathEffects.Count)];
                            fx.xRenderComponent.AsAnimated().SwitchAnimation(1);
                            lxSlimeDeathEffects_NowShaking.Add(fx);
                            lxSlimeDeathEffects.Remove(fx);

                            if (iCounter >= 90)
                            {
                                if (lxSlimeDeathEffects.Count > 0)
                                {
                                    fx = lxSlimeDeathEffects[CAS.RandomInVisual.Next(lxSlimeDeathEffects.Count)];
                                    fx.xRenderComponent.AsAnimated().SwitchAnimation(1);
                                    lxSlimeDeathEffects_NowShaking.Add(fx);
                                    lxSlimeDeathEffects.Remove(fx);
                                }
                            }
                        }
                    }

                    foreach (SortedAnimated fx in lxSlimeDeathEffects_NowShaking)
                    {
                        // The same random value is used for X and Y, so each shaking effect
                        // jitters along the diagonal between offsets (-1, -1) and (1, 1).
                        fx.xRenderComponent.v2OffsetRenderPos = new Vector2(-1, -1) + (new Vector2(2, 2) * (float)CAS.RandomInVisual.NextDouble());
                    }

                    // After the ground list empties, 60 more ticks pass before stage 4. The ball
                    // is then made opaque at scale 0, so the scale-in started on the first arrival
                    // is what makes it visible.
                    if (lxSlimeDeathEffects.Count == 0)
                    {
                        if (++this.iStage4SpecialCounter == 60)
                        {
                            this.iSlimeSpawnStage = 4;
                            this.iCounter = 0;
                            this.iStage4SpecialCounter = 0;

                            this.xSlimeBall.xRenderComponent.fAlpha = 1f;
                            this.xSlimeBall.xRenderComponent.fScale = 0f;
                        }
                    }
                }
                else if (this.iSlimeSpawnStage == 4)
                {
                    // Effects still in the shaking list keep jittering during stage 4 until they
                    // are launched.
                    foreach (SortedAnimated fx in lxSlimeDeathEffects_NowShaking)
                    {
                        fx.xRenderComponent.v2OffsetRenderPos = new Vector2(-1, -1) + (new Vector2(2, 2) * (float)CAS.RandomInVisual.NextDouble());
                    }

                    // Animation changes happen at counter values 30, 59 and 130. The counter only
                    // reaches these after the second arrival, because it counts arrivals up to 2
                    // and then counts ticks.
                    if (this.iStage4SpecialCounter == 30)
                    {
                        this.xSlimeBall.xRenderComponent.AsAnimated().SwitchAnimation(2);
                    }
                    else if (this.iStage4SpecialCounter == 59)
                    {
                        this.xSlimeBall.xRenderComponent.AsAnimated().SwitchAnimation(3);
                    }
                    else if (this.iStage4SpecialCounter == 130)
                    {
                        this.xSlimeBall.xRenderComponent.AsAnimated().SwitchAnimation(4);
                    }

                    if (this.iStage4SpecialCounter >= 2)
                    {
                        iStage4SpecialCounter++;
                    }

                    // From count 5, a ball scale above 1 shrinks by 0.04 per tick and is clamped
                    // to 1. An arrival bump to 1.1 therefore settles in three ticks: 1.06, 1.02,
                    // then 0.98 clamped to 1.
                    if (this.iStage4SpecialCounter >= 5)
                    {
                        if (this.xSlimeBall.xRenderComponent.fScale > 1)
                        {
                            this.xSlimeBall.xRenderComponent.fScale -= 0.04f;
                        }

                        if (this.xSlimeBall.xRenderComponent.fScale < 1f)
                        {
                            this.xSlimeBall.xRenderComponent.fScale = 1f;
                        }
                    }

                    bool bMayAdd = false;

                    // Launch schedule: one shaking effect at ticks 20, 50, 70, 80 and 85, then one
                    // every tick from 90, and two per tick from 120.
                    if (iCounter == 20 || iCounter == 50 || iCounter == 70 || iCounter == 80 || iCounter == 85 || iCounter >= 90)
                    {
                        bMayAdd = true;
                    }
                    
                    if (bMayAdd == true)
                    {
                        if (lxSlimeDeathEffects_NowShaking.Count > 0)
                        {
                            SortedAnimated fx = lxSlimeDeathEffects_NowShaking[CAS.RandomInVisual.Next(lxSlimeDeathEffects_NowShaking.Count)];
                            // Effects with Y under 180 get virtual height -10 and all others get
                            // 10; each is then moved to the flying list.
                            if (fx.xTransform.v2Pos.Y < 180)
                            {
                                fx.xRenderComponent.fVirtualHeight = -10;
                            }
                            else
                            {
                                fx.xRenderComponent.fVirtualHeight = 10;
                            }
                            lxSlimeDeathEffects_NowFlying.Add(fx);
                            lxSlimeDeathEffects_NowShaking.Remove(fx);

                            if (lxSlimeDeathEffects_NowShaking.Count > 0 && iCounter >= 120)
                            {
                                fx = lxSlimeDeathEffects_NowShaking[CAS.RandomInVisual.Next(lxSlimeDeathEffects_NowShaking.Count)];
                                if (fx.xTransform.v2Pos.Y < 180)
                                {
                                    fx.xRenderComponent.fVirtualHeight = -10;
                                }
                                else
                                {
                                    fx.xRenderComponent.fVirtualHeight = 10;
                                }
                                lxSlimeDeathEffects_NowFlying.Add(fx);
                                lxSlimeDeathEffects_NowShaking.Remove(fx);
                            }
                        }
                    }

                    bool bAnySlimeFlew = false;

                    // Each flying effect moves 4 px per tick along the unit vector toward (279,
                    // 182). One that starts within 4 px of the target does not move and does not
                    // set bAnySlimeFlew.
                    foreach (SortedAnimated fx in this.lxSlimeDeathEffects_NowFlying)
                    {
                        Vector2 v2Target = new Vector2(279, 182);
                        float fSpeed = 4;

                        Vector2 v2NormalVel = Utility.Normalize(v2Target - fx.xTransform.v2Pos);

                        if (Vector2.Distance(fx.xTransform.v2Pos, v2Target) > fSpeed)
                        {
                            fx.xTransform.v2Pos += (v2NormalVel * fSpeed);
                            bAnySlimeFlew = true;

                            // The move that brings an effect within 4 px counts as its arrival.
                            // The ball scale is bumped to 1.1 if it is at most 1, the effect is
                            // marked for destruction, and one slime particle leaves the ball at
                            // speed 1 to 3.
                            if (Vector2.Distance(fx.xTransform.v2Pos, v2Target) <= fSpeed)
                            {
                                if (this.xSlimeBall.xRenderComponent.fScale <= 1)
                                {
                                    this.xSlimeBall.xRenderComponent.fScale = 1.1f;
                                }

                                fx.bToBeDestroyed = true;
                                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xSlimeBall.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle, (1 + (2 * (float)CAS.RandomInVisual.NextDouble())) * Utility.RandomizeVector2Direction(CAS.RandomInVisual), 60, 4, 0.9f));

                                // The first arrival plays ball animation 1 at full alpha and
                                // starts a 4-tick scale-in from 0. The second replays animation 1,
                                // and after that the counter runs on its own each tick.
                                if (this.iStage4SpecialCounter < 2)
                                {
                                    this.iStage4SpecialCounter++;

                                    if (this.iStage4SpecialCounter == 1)
                                    {
                                        this.xSlimeBall.xRenderComponent.AsAnimated().SwitchAnimation(1);
                                        this.xSlimeBall.xRenderComponent.fAlpha = 1;
                                        Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent(this.xSlimeBall.xRenderComponent,  4, 0f, 0, ScaleInRenderComponent.DimensionToScale.Both, 1f), false);
                                    }
                                    else if (this.iStage4SpecialCounter == 2)
                                    {
                                        this.xSlimeBall.xRenderComponent.AsAnimated().SwitchAnimation(1);
                                    }
                                }
                            }
                        }

                        // Flying effects shrink by 2% per tick, to about 0.49 of their size after
                        // 35 ticks.
                        fx.xRenderComponent.v2Scale.X *= 0.98f;
                        fx.xRenderComponent.v2Scale.Y *= 0.98f;
                    }

                    // Stage 4 ends once nothing is left shaking and no effect moved this tick.
                    // Every entry in the flying list, including any still short of the target, is
                    // then marked for destruction.
                    if (lxSlimeDeathEffects_NowShaking.Count == 0 && !bAnySlimeFlew)
                    {
                        this.iSlimeSpawnStage = 5;
                        this.iStage4SpecialCounter = 0;
                        this.iCounter = 0;

                        foreach (SortedAnimated fx in this.lxSlimeDeathEffects_NowFlying)
                        {
                            fx.bToBeDestroyed = true;
                        }
                    }
                }
                else if (this.iSlimeSpawnStage == 5)
                {
                    // For 40 ticks the camera shakes and the ball pulses. Each tick it shrinks by
                    // 0.04 and is clamped, then it is reset to 1.08 if it is at 1, so the scale
                    // goes 1.08, 1.04, 1.08, and so on.
                    int stage5duration = 40;

                    if (this.xSlimeBall.xRenderComponent.fScale > 1)
                    {
                        this.xSlimeBall.xRenderComponent.fScale -= 0.04f;
                    }

                    if (this.xSlimeBall.xRenderComponent.fScale < 1f)
                    {
                        this.xSlimeBall.xRenderComponent.fScale = 1f;
                    }

                    if (iCounter < stage5duration)
                    {
                        if (this.xSlimeBall.xRenderComponent.fScale <= 1)
                        {
                            this.xSlimeBall.xRenderComponent.fScale = 1.08f;
                        }

                        CAS.Camera.SetShake(20);
                    }

                    // At tick 40 the ball switches to its burst animation 10.
                    if (iCounter == stage5duration)
                    {
                        this.xSlimeBall.xRenderComponent.AsAnimated().SwitchAnimation(10);
                    }

                    // When animation 10 reaches its end, the ball is destroyed and the copy of the
                    // player is built where it stood. Stage 11 begins with a larger shake.
                    if (this.xSlimeBall.xRenderComponent.AsAnimated().iActiveAnimation == 10 && this.xSlimeBall.xRenderComponent.AsAnimated().GetCurrentAnimation().bAtEnd == true)
                    {
                        this.xSlimeBall.bToBeDestroyed = true;
                        this.iSlimeSpawnStage = 11;
                        this.iCounter = 0;
                        CAS.Camera.SetShake(32);

                        // The copy is a new PlayerRenderComponent on the local player's entity
                        // with the player's animations. Animations 2300 to 2302 and 75 are marked
                        // move-cancellable, and the copy is placed at (277, 179) on animation
                        // 2300.
                        this.xOrvar = new PlayerRenderComponent(CAS.LocalPlayer.xEntity);
                        Program.game._Animations_InitPlayerRendercomponent(CAS.LocalPlayer, this.xOrvar);
                        this.xOrvar.dixAnimations[2300].bIsMoveCancellable = true;
                        this.xOrvar.dixAnimations[2301].bIsMoveCancellable = true;
                        this.xOrvar.dixAnimations[2302].bIsMoveCancellable = true;

                        this.xOrvar.dixAnimations[75].bIsMoveCancellable = true;

                        Program.game.xRenderMaster.RegisterSortedRenderComponent(this.xOrvar);
                        this.xOrvar.xTransform = new TransformComponent(new Vector2(277, 179));
                        this.xOrvar.SwitchAnimation(2300, Animation.CancelOptions.RestartIfPlaying);
                        this.xOrvar.fPassedTicks = 20;
                        this.xOrvar.Update();
                        this.xOrvar.RefreshColorShader(CAS.LocalPlayer.xEquipment.xClothingSet);
                        this.xOrvar.fScale = 1;

                        // The FlashWhite effect is set with WhiteGrade 1, so the copy starts fully
                        // white; stage 11 lowers WhiteGrade later.
                        this.xOrvar.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"]);
                        this.xOrvar.dsfFloatShaderParameters["WhiteGrade"] = (float)1f;

                        // A fresh PlayerView whose entity renders with the copy replaces every
                        // entry in DebugKing.lxFakePlayers.
                        var pvFake = new PlayerView();
                        pvFake.xEntity.xRenderComponent = xOrvar;
                        DebugKing.lxFakePlayers.Clear();
                        DebugKing.lxFakePlayers.Add(pvFake);
                        this.iSlimeSpawnStage = 11;
                        this.iCounter = 0;

                        // Three bursts of 14 particles leave the ball at speeds of 1 to 3, 3 to 6
                        // and 5 to 9. Each particle's animation speed is warped to between 0.9 and
                        // 1.1, and its bDestroyAtEnd is cleared.
                        for (int i = 0; i < 14; i++)
                        {
                            var fx = (Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xSlimeBall.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle, (1 + (2 * (float)CAS.RandomInVisual.NextDouble())) * Utility.RandomizeVector2Direction(CAS.RandomInVisual), 90, 12, 0.9f)));
                            fx.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + (0.2f * (float)CAS.RandomInVisual.NextDouble());
                            fx.bDestroyAtEnd = false;
                        }

                        for (int i = 0; i < 14; i++)
                        {
                            var fx = (Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xSlimeBall.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle, (3 + (3 * (float)CAS.RandomInVisual.NextDouble())) * Utility.RandomizeVector2Direction(CAS.RandomInVisual), 90, 12, 0.9f)));
                            fx.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + (0.2f * (float)CAS.RandomInVisual.NextDouble());
                            fx.bDestroyAtEnd = false;
                        }

                        for (int i = 0; i < 14; i++)
                        {
                            var fx = (Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xSlimeBall.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle, (5 + (4 * (float)CAS.RandomInVisual.NextDouble())) * Utility.RandomizeVector2Direction(CAS.RandomInVisual), 90, 12, 0.9f)));
                            fx.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + (0.2f * (float)CAS.RandomInVisual.NextDouble());
                            fx.bDestroyAtEnd = false;
                        }
                    }
                }
                else if (this.iSlimeSpawnStage == 10)
                {
                    // Shrinks the ground effects by 5% per tick. On tick 1 it builds the player
                    // copy as stage 5 does, but at scale 0, and then moves to stage 11.
                    foreach (SortedAnimated fx in this.lxSlimeDeathEffects)
                    {
                        fx.xRenderComponent.fScale *= 0.95f;
                    }

                    if (iCounter == 1)
                    {
                        this.xOrvar = new PlayerRenderComponent(CAS.LocalPlayer.xEntity);
                        Program.game._Animations_InitPlayerRendercomponent(CAS.LocalPlayer, this.xOrvar);
                        this.xOrvar.dixAnimations[2300].bIsMoveCancellable = true;
                        this.xOrvar.dixAnimations[2301].bIsMoveCancellable = true;
                        this.xOrvar.dixAnimations[2302].bIsMoveCancellable = true;

                        this.xOrvar.dixAnimations[75].bIsMoveCancellable = true;

                        Program.game.xRenderMaster.RegisterSortedRenderComponent(this.xOrvar);
                        this.xOrvar.xTransform = new TransformComponent(new Vector2(277, 179));
                        this.xOrvar.SwitchAnimation(2300, Animation.CancelOptions.RestartIfPlaying);
                        this.xOrvar.fPassedTicks = 20;
                        this.xOrvar.Update();
                        this.xOrvar.RefreshColorShader(CAS.LocalPlayer.xEquipment.xClothingSet);
                        this.xOrvar.fScale = 0;
                        
                        this.xOrvar.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"]);
                        this.xOrvar.dsfFloatShaderParameters["WhiteGrade"] = (float)1f;

                        var pvFake = new PlayerView();
                        pvFake.xEntity.xRenderComponent = xOrvar;
                        DebugKing.lxFakePlayers.Clear();
                        DebugKing.lxFakePlayers.Add(pvFake);
                        iSlimeSpawnStage = 11;
                        iCounter = 0;
                    }
                }
                else if (this.iSlimeSpawnStage == 11)
                {
                    // Shrinks and fades any remaining ground effects by 5% per tick, which leaves
                    // about 0.36 of the original after 20 ticks.
                    foreach (SortedAnimated fx in this.lxSlimeDeathEffects)
                    {
                        fx.xRenderComponent.fScale *= 0.95f;
                        fx.xRenderComponent.fAlpha *= 0.95f;
                    }

                    float iFade = 20;
                    int iBoomCounter = 40;

                    // For ticks 21 to 60, WhiteGrade is 1 - (iCounter - 40)/20; tick 40 gives 1,
                    // tick 50 gives 0.5 and tick 60 gives 0, and after tick 60 it is left at 0.
                    if (iCounter > iFade)
                    {
                        if (iCounter <= iBoomCounter + iFade)
                        {
                            xOrvar.dsfFloatShaderParameters["WhiteGrade"] = 1f - ((iCounter - iBoomCounter) / (float)iFade);
                        }
                    }

                    // At tick 70 the copy plays animation 2302 and stage 12 begins.
                    if (iCounter == iBoomCounter + 30)
                    {
                        xOrvar.SwitchAnimation(2302, Animation.CancelOptions.RestartIfPlaying);
                        this.iSlimeSpawnStage = 12;
                        this.iCounter = 0;
                    }
                }
                else if (this.iSlimeSpawnStage == 12)
                {
                    // At tick 20, on non-client peers only, a TheCrownTriggerCrate with ID 30100
                    // is created at the copy's position. bClientCreationEnabled is false only for
                    // this one creation call.
                    if (iCounter == 20 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        DynamicEnvironmentCodex.bClientCreationEnabled = false;
                        TriggerCrateArchetype trigger = (TriggerCrateArchetype)Program.game._EntityMaster_AddDynamicEnvironment(30100, DynamicEnvironmentCodex.ObjectTypes.TheCrownTriggerCrate, xOrvar.xTransform.v2Pos, 0, 1);
                        DynamicEnvironmentCodex.bClientCreationEnabled = true;

                        // The crate's render component is unregistered, its sounds are emptied and
                        // its hit effect is cleared. It breaks after one hit and carries the
                        // KillOwnGhostImage flag, so hitting the copy means hitting this crate.
                        trigger.xRenderComponent.Unregister();
                        trigger.sOnDestroySound = "";
                        trigger.sOnHitSound = "";
                        trigger.enHitEffect = SortedAnimated.SortedAnimatedEffects.None;
                        trigger.iTimesToHitBeforeDestroy = 1;
                        trigger.enFlag = FlagCodex.FlagID._MainStory_GhostShip_KillOwnGhostImage;
                    }
                }
                else if (this.iSlimeSpawnStage == 100)
                {
                    if (iCounter <= 4)
                    {

                        // The red overlay set by instruction 0 fades from 0.5 to 0 over ticks 0 to
                        // 4; tick 2 gives 0.25.
                        xOrvar.cOverlayColor = Color.Red * (0.5f - (iCounter / 4f * 0.5f));
                    }

                    int iFadeOutTime = 10;
                    int iFadeInTime = 35;

                    // The copy jitters diagonally every tick of stage 100, as the shaking slimes
                    // did.
                    xOrvar.v2OffsetRenderPos = new Vector2(-1, -1) + (new Vector2(2, 2) * (float)CAS.RandomInVisual.NextDouble());

                    if (iCounter >= iFadeOutTime)
                    {
                        // From tick 10, WhiteGrade rises as (iCounter - 10)/35, reaching 0.5 at
                        // about tick 27 and 1 at tick 45.
                        xOrvar.dsfFloatShaderParameters["WhiteGrade"] = (iCounter - iFadeOutTime) / (float)iFadeInTime;
                    }

                    // At tick 45 stage 101 begins. The camera shakes, three sounds play, a
                    // CardWatcher for the GhostShip_Obsession enemy type is added at the copy's
                    // position, and the copy is unregistered and replaced by a poof.
                    if (iCounter == iFadeOutTime + iFadeInTime)
                    {
                        iSlimeSpawnStage = 101;
                        iCounter = 0;

                        CAS.Camera.SetShake(35);
                        Program.GetTheGame().xSoundSystem.PlayInterfaceCue("FarmUs");
                        Program.GetTheGame().xSoundSystem.PlayInterfaceCue("PuzzlePlateSpinEnd");
                        Program.GetTheGame().xSoundSystem.PlayInterfaceCue("HalloweenWarpSound");

                        Program.game._EntityMaster_AddWatcher(new CardWatcher(CAS.LocalPlayer.xEntity, this.xOrvar.xTransform.v2Pos, EnemyCodex.EnemyTypes.GhostShip_Obsession), true);
                        
                        var rndm = Program.GetTheGame().randomInVisual;
                        
                        xOrvar.Unregister();
                        Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOrvar.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectA));

                        // Particles start 10 px above the copy. Each of the three glitter types
                        // gets 15 particles at speed 2 to 4, with a damping factor between 0.93
                        // and 0.98.
                        Vector2 v2Origin = xOrvar.xTransform.v2Pos + new Vector2(0, -10);

                        for (int i = 0; i < 15; i++)
                        {
                            Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Origin, SortedAnimated.SortedAnimatedEffects.Death_PlayerDeathGlitterA, Utility.RandomizeVector2Direction(rndm) * (2 + (float)rndm.NextDouble() * 2), 60, 20, 0.93f + (float)rndm.NextDouble() * 0.05f));
                        }

                        for (int i = 0; i < 15; i++)
                        {
                            Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Origin, SortedAnimated.SortedAnimatedEffects.Death_PlayerDeathGlitterB, Utility.RandomizeVector2Direction(rndm) * (2 + (float)rndm.NextDouble() * 2), 60, 20, 0.93f + (float)rndm.NextDouble() * 0.05f));
                        }

                        for (int i = 0; i < 15; i++)
                        {
                            Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Origin, SortedAnimated.SortedAnimatedEffects.Death_PlayerDeathGlitterC, Utility.RandomizeVector2Direction(rndm) * (2 + (float)rndm.NextDouble() * 2), 60, 20, 0.93f + (float)rndm.NextDouble() * 0.05f));
                        }
                    }
                }
                else if (this.iSlimeSpawnStage == 101)
                {
                    // A 60-tick pause before stage 102.
                    if (iCounter == 60)
                    {
                        iSlimeSpawnStage = 102;
                        iCounter = 0;
                    }
                }
                else if (this.iSlimeSpawnStage == 102)
                {
                    float iMaxStage = 180f;

                    if (iCounter < iMaxStage)
                    {
                        foreach (RenderComponent rc in lrcDarkenedRCs)
                        {
                            // Undoes part of the darkening over 180 ticks. The lerp amount is 0.75
                            // - t/180 × 0.5, so tick 0 gives 0.75, tick 90 gives 0.5 and tick 179
                            // gives about 0.25; the tint stays there afterwards.
                            rc.cColor = Color.Lerp(Color.White, Color.Black, 0.75f - (iCounter / (float)iMaxStage) * 0.5f);
                        }
                    }
                }


            }
        }
        #endregion
        #region Slime Drops
        /// <summary>
        /// State for one falling drop: its effect, a fall-tick counter that only starts once the
        /// drop animation has rendered frame 4, and a shadow placed at the landing point.
        /// </summary>
        public class SlimeDrop
        {
            public SortedAnimated xEffect;
            public int iCounter;
            public StaticRenderComponent rcShadow;
        }

        /// <summary>
        /// Drops still in the air. Update moves each one every tick and removes it on landing.
        /// </summary>
        public List<SlimeDrop> lxSlimeDrops = new List<SlimeDrop>();

        /// <summary>
        /// Places one drop at a random free point in recSpawn. Stage 0 calls it three times, and
        /// Update animates the drops through lxSlimeDrops.
        /// </summary>
        public void AddSlimeDrop()
        {
            Vector2 v2TargetPos = Vector2.Zero;

            // Same retry loop as the stage-1 spawner: it keeps drawing points until the static
            // check at radius 3 finds nothing.
            do
            {
                v2TargetPos = Utility.RandomizePositionInsideRectangle(recSpawn, this.randSpawnPos);
            }
            while (Program.game._CollisionMaster_CheckVsStatic(v2TargetPos, 3) == true);

            SlimeDrop sd = new SlimeDrop();

            Dictionary<ushort, Animation> da;

            {
                da = new Dictionary<ushort, Animation>();
                // Animation 0 is the fall. Animation 1 is the splash: it jumps to frame 6, plays a
                // sound at its start and destroys the effect at its end, which is what finally
                // removes the drop.
                da[0] = new Animation(0, 0, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Slime Avatar/Drop"), new Vector2(11, 10), 4, 5, 22, 12, 0, 0, 100, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);
                da[1] = new Animation(1, 0, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone018_GhostShip/ZoneX/Slime Avatar/Drop"), new Vector2(11, 10), 4, 15, 22, 12, 0, 0, 100, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 6)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlayInterfaceSound, "EvilEye_Intro_SmallEyeOpening", 0f)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.ToBeDestroyed, 1)));

                sd.xEffect = SortedAnimated.CreateChameleon(v2TargetPos, 0, da);
                Program.game._EffectMaster_AddEffect(sd.xEffect);
                sd.xEffect.bDestroyAtEnd = false;
                // The drop is drawn 120 px above its landing point, and Update raises the offset
                // back to 0 as it falls.
                sd.xEffect.xRenderComponent.v2OffsetRenderPos.Y = -120;

                // The shadow is built on this Bagman's own transform and then given its own
                // transform at the landing point. It starts at alpha 0 and scale 0 and is drawn
                // below the sorted components, 4 px down.
                sd.rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Temple/Marauder/Jump/Shadow"), xTransform);
                sd.rcShadow.fAlpha = 0f;
                sd.rcShadow.fScale = 0f;
                sd.rcShadow.v2Offset.Y += 4f;
                sd.rcShadow.xTransform = new TransformComponent(v2TargetPos);
                Program.game.xRenderMaster.RegisterBelowSorted(sd.rcShadow);
            }

            this.lxSlimeDrops.Add(sd);
        }
        #endregion
        #region OnInstruction
        /// <summary>
        /// Handles the event's network and script instructions 0 to 3; each one jumps the stage
        /// machine or changes the scene directly.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Instruction 0 kills the copy: it plays the player damage and death cues, disables
            // the first zoning field, shows a red damage number and plays copy animation 75. It
            // also raises the LightHat slime flag and starts stage 100.
            if (byInstructionID == 0)
            {
                Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Player_Damage");
                Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Player_Death");
                Program.game.xLevelMaster.xCurrentLevel.lxZoningFields[0].bActive = false;
                // The damage number is 401 + Next(99), so it falls between 401 and 499, and it
                // appears 20 px above the copy.
                Program.game._EffectMaster_AddEffect(new DamageNumbers(this.xOrvar.xTransform.v2Pos + new Vector2(0, -20), 401 + CAS.RandomInVisual.Next(99), false, NoticeNumbers.NumberTileset.RedNumbers));
                this.xOrvar.SwitchAnimation(75, Animation.CancelOptions.IgnoreIfPlaying);
                CAS.Camera.SetShake(20);
                // The copy gets a half-strength red overlay, which stage 100 fades to nothing over
                // its first 4 ticks.
                this.xOrvar.cOverlayColor = Color.Red * 0.5f;

                Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.LightHat_GhostShip_Slime);

                this.iSlimeSpawnStage = 100;
                this.iCounter = 0;
            }
            else if (byInstructionID == 1)
            {
                // Instruction 1 gives the local player one Obsession key item, shows the pickup
                // popup and sets the inventory amount to exactly 1.
                ItemDescription id = ItemCodex.GetItemDescription(ItemCodex.ItemTypes._KeyItem_Psychosis_Obsession);
                CAS.LocalPlayer.xGUIStuff.lxPickedUpItems.Add(new ItemPickupInfoDisplay(id.txDisplayImage, id.sFullName, 1, 3,CAS.TranslationExists("Items", id.sNameLibraryHandle)));
                CAS.LocalPlayer.xInventory.SetItemAmount(ItemCodex.ItemTypes._KeyItem_Psychosis_Obsession, 1);

                {
                    // Configures xCoolZoomControls and enters it at the local player's position,
                    // then asks the named entity "wa", cast as a
                    // SpookingtonTextureReplacementWatcher, to replace textures.
                    Program.game.xRenderMaster.xCoolZoomControls.iFadeOutAt = 60;
                    Program.game.xRenderMaster.xCoolZoomControls.iDelayBetween = 5;
                    Program.game.xRenderMaster.xCoolZoomControls.iSurvivePerThing = 50;
                    Program.game.xRenderMaster.xCoolZoomControls.fScaleLength = 0.4f;
                    Program.game.xRenderMaster.xCoolZoomControls.fMaxAlpha = 0.2f;
                    Program.game.xRenderMaster.xCoolZoomControls.Enter(CAS.LocalPlayer.xEntity.xTransform.v2Pos, 2, 5, 50, 2, 0.3f, 0.1f, 0);
                    ((Program.game.xLevelMaster.dsxNamedEntities["wa"] as SpookingtonTextureReplacementWatcher)).ReplaceTextures();
                }

                // Opens the exit: the blockage fades over 4 ticks and plays animation 2, its
                // collider is turned off and the background is hidden with a camera shake.
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(this.xExitSlime.xRenderComponent, 4, 1f, 0), true);
                this.colExitCollider.bIsActive = false;
                this.xBKG.fAlpha = 0f;
                this.xExitSlime.xRenderComponent.AsAnimated().SwitchAnimation(2);
                CAS.Camera.SetShake(30);

                // With the NoMono debug flag set, the first zoning field is simply re-enabled.
                // Otherwise a ground trigger covering that field's team bounds is added; it checks
                // players, gathers friends, is not run on clients, and raises
                // LightHat_GhostShip_SpecialDeath.
                if (CAS.IsDebugFlagSet_Release("NoMono") == true)
                {
                    Program.game.xLevelMaster.xCurrentLevel.lxZoningFields[0].bActive = true;
                }
                else
                {
                    var monotrigger = new GroundFlagTrigger(FlagCodex.FlagID.LightHat_GhostShip_SpecialDeath, new BoxCollider(Program.game.xLevelMaster.xCurrentLevel.lxZoningFields[0].recAreaTeamBounds));
                    monotrigger.bCheckVsPlayers = true;
                    monotrigger.bGatherFriends = true;
                    monotrigger.bHideGatherPopup = false;
                    monotrigger.bRunOnClients = false;
                    Program.game.xLevelMaster.lxSceneTriggers.Add(monotrigger);
                }

                // Clears the effect on every darkened render component; their colour tint is not
                // reset here.
                foreach (RenderComponent rc in this.lrcDarkenedRCs)
                {
                    rc.ClearEffect();
                }
            }
            else if (byInstructionID == 2)
            {
                // Instruction 2 starts the event at stage -1 with the counter at 0. Resetting
                // Enemy.iIDPool to 1000 means the stage-1 spawners take enemy IDs 1000 to 1119 on
                // each run.
                this.iSlimeSpawnStage = -1;
                this.iCounter = 0;
                Enemy.iIDPool = 1000;

                // A server forwards instruction 2 to the other peers and adds an "Event" entry to
                // its temporary connect guards.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    this.SendNetworkInstruction(2);

                    Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Add("Event");
                }
            }
            else if (byInstructionID == 3)
            {
                // Instruction 3 jumps straight to stage 2, the same step the non-client side takes
                // when it detects that the wave is cleared.
                this.iSlimeSpawnStage = 2;
                this.iCounter = 0;

                foreach (Enemy e in Program.game.dixEnemyList.Values)
                {
                    // Every enemy in dixEnemyList is moved to (10000, 10000), far outside the
                    // room's area.
                    e.xTransform.SetBoth(new Vector2(10000, 10000));
                }
            }
        }
        #endregion
    }
}

/*
 * An egg hazard that counts up to a hatch time, shakes faster as it nears hatching, and then
 * either hatches a desert bird or releases one of four kinds of contents. Player hits move it
 * through three crack stages. Enough hits instead break it into a hidden slow slime, and the egg
 * fades out once that slime is gone. Recall runs when an animation callback queues the egg, and
 * bSpawnContents decides whether that recall releases the contents or creates the slime. Numbered
 * network instructions (9 to 14) replay each of these transitions on clients. Spawning decisions
 * are left to the non-client side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// Animation ids follow a pattern: the tens digit is the crack stage (0, 10, 20) and the ones
    /// digit is 1 for idle and 2 for shaking. Ids 100 and 200 play the break and hatch sequences.
    /// </summary>
    public class DesertBirdEgg : CrateArchetype
    {
        #region Fields

        /// <summary>
        /// Ticks counted up by Update since setup, and compared against HatchTime.
        /// </summary>
        public int iHatchTimer;
        /// <summary>
        /// Ticks since the last EggShake. It is reset only there.
        /// </summary>
        int iTimeSinceShake;
        /// <summary>
        /// Once true, Update stops after its slime check and Destroy does nothing. It is set when
        /// the egg breaks or its slime has expired.
        /// </summary>
        bool bClocked;

        /// <summary>
        /// 0 hatches a bird. 1 to 4 pick the contents that Recall releases: bombs, fire spit, a
        /// random enemy, or bird swarms.
        /// </summary>
        public int iVariant;
        /// <summary>
        /// Set by SpawnContents so the next Recall releases contents instead of creating the slow
        /// slime.
        /// </summary>
        public bool bSpawnContents;

        /// <summary>
        /// Id for the slow slime, set in Setup to this egg's id plus one so that every peer can
        /// create it under the same id.
        /// </summary>
        ushort iEggSlowID;
        /// <summary>
        /// The slime created by Recall. Update watches it so the egg can fade out once the slime is
        /// destroyed.
        /// </summary>
        SlowSlime xSlow;

        /// <summary>
        /// Area the fire spits land in. When it is empty, SpitFire uses a 300 by 200 box centred on
        /// the egg.
        /// </summary>
        public Rectangle recHomeRectangle = Rectangle.Empty;
        /// <summary>
        /// A non-null value marks an elite egg, which hatches 60 ticks sooner and releases three
        /// swarms instead of one. The effect is flagged for removal whenever the egg breaks or
        /// releases contents.
        /// </summary>
        public SortedAnimated xEliteEffect;

        #endregion

        public DesertBirdEgg(int p_iTimesToHitBeforeDestroy)
            : base(p_iTimesToHitBeforeDestroy)
        {
            // Stores the hit limit again on this class after the base constructor runs.
            // OnHitByAttack and SetBrokedness measure damage against it.
            this.iTimesToHitBeforeDestroy = p_iTimesToHitBeforeDestroy;
        }

        public override void Setup()
        {
            // Runs first so that iID is set before the slime id is derived from it.
            base.Setup();

            iEggSlowID = (ushort)(iID + 1);

            // Starting at 30 means the first shake comes sooner than a full interval (about 70
            // ticks at the start).
            this.iTimeSinceShake = 30;

            //Reserve next id
            if (DynamicEnvironment.iIDPool == iID + 1)
                DynamicEnvironment.iIDPool++;
        }

        public override void Destroy()
        {
            if (xEliteEffect != null)
                xEliteEffect.bToBeDestroyed = true;

            // Guards against a second break. The guard comes after the elite effect is flagged for
            // removal, so that flag is still set on repeat calls.
            if (bClocked)
                return;
            bClocked = true;

            // Removes the egg from all collision right away, so later attacks cannot hit it while
            // the break animation plays.
            this.xCollisionComponent.UnregisterAll();
            Game1 game = Program.GetTheGame();

            if (this.sOnDestroySound != "")
                game.xSoundSystem.PlayCue(sOnDestroySound, this.xTransform.v2Pos);

            // The slime itself is created later, in Recall. Here only the break animation starts
            // and clients are told about it.
            this.SpawnEggSlow();
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // A first event value of 0 queues the egg for recall. This is how the break and hatch
            // animations lead into Recall.
            if (xIns.xEvent.afAlterableValues[0] == 0)
                Program.game.xEntityMaster.lxToRecall.Add(this);
        }
        public override void Recall()
        {
            // An egg that is already being removed does nothing on a repeated recall.
            if (bToBeDestroyed)
                return;
            if (bSpawnContents == false)
            {
                // Client creation is switched off around the spawn, so the slime is created here
                // under the id reserved in Setup instead of through the usual client path. It is
                // switched back on before returning.
                DynamicEnvironmentCodex.bClientCreationEnabled = false;
                xSlow = (SlowSlime)Program.game._EntityMaster_AddDynamicEnvironment(iEggSlowID, DynamicEnvironmentCodex.ObjectTypes.SlowSlime, xTransform.v2Pos, xRenderComponent.fVirtualHeight, xCollisionComponent.ibitCurrentColliderLayer);
                // The slime is invisible (alpha 0), lasts 300 ticks, and its debuff collider uses
                // the egg's layer. Update then fades the egg itself once the slime is destroyed.
                xSlow.iDeath = 300;
                xSlow.colDebuffCollider.ibitLayers = xCollisionComponent.ibitCurrentColliderLayer;
                xSlow.xRenderComponent.fAlpha = 0;
                DynamicEnvironmentCodex.bClientCreationEnabled = true;
                return;
            }

            if (xEliteEffect != null)
                xEliteEffect.bToBeDestroyed = true;

            // Plays the shell-break effect at the egg's own height, then marks the egg for
            // removal.
            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_DesertBirdEggSpawnBreak, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
            this.bToBeDestroyed = true;
            
            //Send event to clients
            SendNetworkInstruction_ThroughCutscene(new float[] { 9f });

            // Clients only get the visual break. The random contents are rolled only on the
            // non-client side, using the logic random source.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (iVariant == 1)
                {
                    //BOMBS
                    int iAmount = 5;
                    for (int i = 0; i < iAmount; i++)
                    {
                        Vector2 vel = new Vector2(0, -1);
                        // 6.2831855 is one full turn, so each bomb is thrown in a random direction
                        // with speed 0.5 to 2.0 and bounces for 90 ticks.
                        float fRotate = 6.2831855f * (float)CAS.RandomInLogic.NextDouble();
                        vel = Utility.RotateDirectionVector(vel, fRotate);
                        vel *= 0.5f + 1.5f * (float)CAS.RandomInLogic.NextDouble();

                        int iBounceTime = 90;
                        Bomb b = (Bomb)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Bomb, xTransform.v2Pos, this.xRenderComponent.fVirtualHeight, xCollisionComponent.ibitCurrentColliderLayer);
                        b.SetInfo_Bounce(vel, iBounceTime);
                    }
                }
                else if (iVariant == 2)
                {
                    //FIRESPIT
                    int iAmount = 5;
                    // Spell ids start at the current spell id pool and rise by one per spit.
                    // SpitFire also forwards them to clients so both sides use the same ids.
                    SpitFire(iAmount, ISpellInstance.iIDPool, CAS.RandomInLogic.Next(10000));
                }
                else if (iVariant == 3)
                {
                    //Spawn a random enemy
                    List<EnemyCodex.EnemyTypes> exValid = new List<EnemyCodex.EnemyTypes>() {
                        EnemyCodex.EnemyTypes.Boar,
                        EnemyCodex.EnemyTypes.Chicken,
                        EnemyCodex.EnemyTypes.GiftBoxRanged,
                        EnemyCodex.EnemyTypes.MtBloom_FireShroom,
                        EnemyCodex.EnemyTypes.PyroPumpkin,
                        EnemyCodex.EnemyTypes.RabbyWhite,
                        EnemyCodex.EnemyTypes.Scarecrow
                    };
                    // Picks one of the seven listed types with equal chance.
                    EnemyCodex.EnemyTypes exTypeToSpawn = exValid[CAS.RandomInLogic.Next(exValid.Count)];
                    // The enemy grows in with a white fade and a scale-in, and is stunned for 16
                    // ticks.
                    Enemy c = Program.game._EntityMaster_AddEnemy(exTypeToSpawn, this.xTransform.v2Pos, this.xCollisionComponent.ibitCurrentColliderLayer, this.xRenderComponent.fVirtualHeight, false, Enemy.SpawnEffectType.None);

                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(c.xRenderComponent, 30), false);
                    Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(c.xRenderComponent, 20, 0, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both, 1), false);
                    c.iStunTimer = 16;

                    // The ratio of the player's level to the enemy's base level, raised by 20
                    // percent. For example, a level 10 player and a level 5 enemy give 2 × 1.2 =
                    // 2.4.
                    float fLevel = Program.game.xGameSessionData.xMainCharacter.xViewStats.iLevel / (float)c.xBaseStats.iLevel;
                    fLevel *= 1.2f; //They've rested a while.

                    // Scaling only ever raises stats. With the 2.4 example, base max HP is
                    // multiplied by 2.4, HP is refilled, and attack rises by (int)2.4 × 3 = 6.
                    if (fLevel > 1.0f)
                    {
                        c.xBaseStats.iBaseMaxHP = (int)(c.xBaseStats.iBaseMaxHP * fLevel);
                        c.xBaseStats.iHP = c.xBaseStats.iMaxHP;
                        c.xBaseStats.iBaseATK += (int)fLevel * 3;
                    }
                }
                else if (iVariant == 4)
                {
                    //SAND Ravens - AKA bird swarm
                    int iAmount = 1;
                    // Elite eggs release three swarms instead of one.
                    if (xEliteEffect != null)
                        iAmount = 3;

                    Program.game.xSoundSystem.PlayCue("SandRavenSwarmHatch", xTransform.v2Pos);

                    for (int i = 0; i < iAmount; i++)
                    {
                        float dir = (float)CAS.RandomInLogic.NextDouble() * 6.2831855f;
                        Vector2 spawnPos = xTransform.v2Pos;
                        int iSeed = CAS.RandomInLogic.Next(1000);
                        int iStarTime = 50;
                        int iduration = 1200;

                        // Each swarm starts 5 units above the egg, faces a random direction, uses
                        // its own seed, starts up over 50 ticks and removes itself after 1200. The
                        // same values are also set directly on the returned spell.
                        _EnemySpells_BirdSwarm sp = Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_BirdSwarm, this, spawnPos + new Vector2(0f, -5.0f), true, spawnPos.X, spawnPos.Y, dir, iSeed, iStarTime, iduration) as _EnemySpells_BirdSwarm;
                        sp.ibitLayer = xCollisionComponent.ibitCurrentColliderLayer;
                        sp.iAutoDestroyAt = iduration;
                        sp.iSeed = iSeed;
                        sp.iStartup = iStarTime;
                        sp.fStartRotation = dir;
                        sp.SetOwner(spawnPos);

                        //Suspenseful but pretty.
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectD, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                        // Twelve purple feather particles burst out with the visual random source,
                        // with varied speed, life and animation speed. They sit 10 units above the
                        // egg.
                        for (int b = 0; b < 12; b++)
                        {
                            SortedAnimated.SortedAnimatedEffects enEffectType = SortedAnimated.SortedAnimatedEffects._HitEffect_PurpleFeatherParticle;
                            Vector2 direction = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                            float fPercentage = (float)CAS.RandomInVisual.NextDouble();

                            SortedAnimated sa = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xTransform.v2Pos, enEffectType, direction * ((float)0.5 + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2), 60 + (int)(10 * fPercentage), 15, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                            sa.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight + 10;
                            (sa.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fPercentage * 0.6f;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Launches iAmount fire spits at targets taken from a seeded Random. On a server the
        /// amount, the starting spell id and the seed are also sent as instruction 11, so clients
        /// replay the same call with the same area picks.
        /// </summary>
        public void SpitFire(int iAmount, ushort iSpellIDStart, int iRandSeed)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(new float[] { 11f, iAmount, iSpellIDStart, iRandSeed });
            }

            // A separate Random seeded from the caller keeps the area picks and travel-time rolls
            // the same on every peer. The arc height uses the visual random source instead.
            Random RandFire = new Random(iRandSeed);
            Vector2 start = xTransform.v2Pos;

            //Area to spit fires
            Rectangle area = recHomeRectangle;
            if (recHomeRectangle == Rectangle.Empty)
                area = new Rectangle((int)xTransform.v2Pos.X - 150, (int)xTransform.v2Pos.Y - 100, 300, 200);

            for (int i = 0; i < iAmount; i++)
            {
                Vector2 v2Target = Utility.RandomizePositionInsideRectangle(area, RandFire);

                // The first four spits each try the player with the same number. Within 500 units,
                // that player's position predicted 0.4 ahead replaces the random target.
                if (i < 4)
                {
                    //One target a player
                    PlayerView pvTargetThisOne = Program.game._Player_GetPlayerViewByNumber((byte)i, false);
                    if (pvTargetThisOne != null && Vector2.Distance(pvTargetThisOne.xEntity.xTransform.v2Pos, xTransform.v2Pos) < 500)
                    {
                        //Lob target position a bit to account for delay in firing away and travel time
                        v2Target = pvTargetThisOne.xEntity.GetBelievedPosition(0.4f);
                    }
                }                
                
                Vector2 v2ToTargetIntended = Utility.Normalize(v2Target - start);
                // The spit's launch point is 26 units up, pushed 8 sideways and 4 vertically
                // toward the target.
                Vector2 v2Origin = start - new Vector2(0, 26) + (v2ToTargetIntended * new Vector2(8, 4));
                
                // The post-increment gives each spit its own spell id, one after another.
                _EnemySpells_MimicFireSpit expew = (_EnemySpells_MimicFireSpit)Program.game._EntityMaster_AddSpellInstance(iSpellIDStart++, SpellCodex.SpellTypes._EnemySpells_MimicFireSpit, this, start, false);
                expew.v2Target = v2Target;
                expew.v2Origin = v2Origin;
                expew.iBurnDamage = 50;
                // Travel time drops by 5 ticks per difficulty level but never below 55, plus 0 to
                // 29 random ticks. For example, difficulty 3 gives 65 to 94.
                expew.iTravelTime = Math.Max(80 - (CAS.DifficultySetting * 5), 55) + RandFire.Next(30);
                expew.iBurnDurationOverride = 300;
                expew.xAttackPhasePlayer.xStats.iBaseDamage = 50;
                expew.xAttackPhasePlayer.xStats.fKnockBack = 20f;
                expew.fMaxHeight = 50 + CAS.RandomInVisual.Next(30);

                expew.xRenderComponent.fVirtualHeight = 40;
                expew.CreateTargetIndicator();
                // Duplicate cues are allowed just for this call, so spits launched in the same
                // tick all play their sound. The flag is switched off again right after.
                SoundSystem.AllowDuplicateCues = true;
                expew.PlaySound();
                SoundSystem.AllowDuplicateCues = false;

                // The first NumberOfPlayers spits share their position with clients.
                if (i < CAS.NumberOfPlayers)
                {
                    expew.bSharePositionToClient = true;
                }
            }
        }

        /// <summary>
        /// Starts the break animation and tells clients with instruction 13. The slime appears
        /// later, when the animation leads to Recall.
        /// </summary>
        public void SpawnEggSlow()
        {
            xRenderComponent.cColor = Color.White;
            xRenderComponent.SwitchAnimation(100); //Spawns
            
            SendNetworkInstruction(new float[] { 13f });
            
            if (xEliteEffect != null)
                xEliteEffect.bToBeDestroyed = true;
        }
        /// <summary>
        /// Only the non-client side starts the hatch. Animation 200 then leads to Recall, which
        /// sees bSpawnContents set and releases the contents.
        /// </summary>
        public void SpawnContents()
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            bSpawnContents = true;
            xRenderComponent.SwitchAnimation(200);
        }
        /// <summary>
        /// Creates the desert bird under the given enemy id. Non-client Update calls this with a
        /// freshly reserved id, and clients reach it through instruction 14.
        /// </summary>
        public void SpawnBird(ushort iEnemyID)
        {
            // The usual enemy creation message is turned off here. Clients create the bird
            // themselves from instruction 14, which carries the same id.
            ServerHelper.SendEnemyInstantiation = false;
            Enemy b = Program.game._EntityMaster_AddEnemy(iEnemyID, EnemyCodex.EnemyTypes.Desert_Bird, xTransform.v2Pos, xCollisionComponent.ibitCurrentColliderLayer, xRenderComponent.fVirtualHeight, Enemy.SpawnEffectType.None, false, true);
            // The bird's first animation matches the egg's crack stage (under 10, under 20,
            // otherwise) and alternates with the id's parity. An even id at stage 10 gives 120,
            // and an odd one gives 121.
            if (xRenderComponent.iActiveAnimation < 10)
                b.xRenderComponent.SwitchAnimation((ushort)(110 + (iEnemyID % 2 == 0 ? 0 : 1)));
            else if (xRenderComponent.iActiveAnimation < 20)
                b.xRenderComponent.SwitchAnimation((ushort)(120 + (iEnemyID % 2 == 0 ? 0 : 1)));
            else
                b.xRenderComponent.SwitchAnimation((ushort)(130 + (iEnemyID % 2 == 0 ? 0 : 1)));

            ServerHelper.SendEnemyInstantiation = true;
            SendNetworkInstruction(new float[] { 14f, iEnemyID });
            this.bToBeDestroyed = true;
        }

        /// <summary>
        /// Throws three small crystal particles in random directions at 0.25 to 1.25 speed. Each
        /// gets a radius-4 sphere collider registered as a ghost collider.
        /// </summary>
        public void HitEffect()
        {
            for (int a = 0; a < 3; a++)
            {
                SortedAnimated.SortedAnimatedEffects enEffectType = SortedAnimated.SortedAnimatedEffects._HitEffect_MtBloomCrystalParticle_Mini;
                _Effect_MovingAnimatedWithCollision effect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(this.xTransform.v2Pos, enEffectType, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (0.25f + (float)CAS.RandomInVisual.NextDouble()), 1000, 0, 0.94f));
                effect.xCollisionComponent.xMovementCollider = new SphereCollider(4, Vector2.Zero, effect.xTransform, 0, effect);
                Program.game.xCollisionMaster.RegisterGhostCollider(effect.xCollisionComponent.xMovementCollider);
            }
        }

        #region Logic

        public int HatchTime
        {
            // Ticks until hatching: 280, minus 15 per difficulty level, minus 60 for an elite egg.
            // For example, difficulty 2 on an elite egg gives 280 − 30 − 60 = 190.
            get { return 280 - CAS.DifficultySetting * 15 - (xEliteEffect != null ? 60 : 0); }
        }
        public override void Update()
        {
            // Once the hidden slime is gone, the egg clocks out and fades over 20 ticks. The
            // reference is cleared so this runs only once.
            if (xSlow != null && xSlow.bToBeDestroyed)
            {
                xSlow = null;
                bClocked = true;
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xRenderComponent, 20, this, 1, 0), true);
            }

            if (bClocked)
                return;

            // Base logic and the timers only run while the egg is still intact.
            base.Update();

            this.iHatchTimer++;
            this.iTimeSinceShake++;

            int iTotalTime = HatchTime;
            // The gap between shakes shrinks as the timer grows, using integer division. At tick
            // 200 it is 70 − 20 = 50 ticks.
            int iBtwnShakes = 70 - (this.iHatchTimer / 10);

            // A new shake only starts from an idle animation (0, 1, or any odd id), not while a
            // shaking animation is playing.
            if (this.iTimeSinceShake >= iBtwnShakes) //Shake only if not already shaking
            {
                if (this.xRenderComponent.iActiveAnimation <= 1 || this.xRenderComponent.iActiveAnimation % 2 == 1)
                    this.EggShake();
            }

            // During the last 20 ticks before hatching, the egg also shakes every fourth tick.
            if (iTotalTime < iHatchTimer + 20 && this.iHatchTimer % 4 == 0)
                Shake();

            // Clients run the timers and shakes for visuals, but they return here, so only the
            // non-client side decides when the egg hatches.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;
            if (iHatchTimer >= iTotalTime)
            {
                if (this.iVariant == 0)
                {
                    //Spawn bird
                    ushort enewenemyid = Enemy.iIDPool;
                    // Takes the next enemy id out of the pool before the bird is created with it.
                    Enemy.iIDPool++;
                    this.SpawnBird(enewenemyid);
                }
                else
                {
                    this.SpawnContents();
                }
            }
        }
        
        public void EggShake()
        {
            // Restarts the timer and switches from the idle animation of the current crack stage
            // to its shaking one.
            this.iTimeSinceShake = 0;
            if (this.xRenderComponent.iActiveAnimation <= 1)
                xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
            else if (this.xRenderComponent.iActiveAnimation == 11)
                xRenderComponent.SwitchAnimation(12, Animation.CancelOptions.RestartIfPlaying);
            else if (this.xRenderComponent.iActiveAnimation == 21)
                xRenderComponent.SwitchAnimation(22, Animation.CancelOptions.RestartIfPlaying);

            //Faster animation as the time of the egg hatching closes in
            if (this.iHatchTimer >= this.HatchTime * 0.75f)
                this.xRenderComponent.fAnimationTimeWarp = 1.25f;
        }

        public void SetBrokedness()
        {
            //Broken part
            int iAnimFrame = (int)(iTimesHit / (float)iTimesToHitBeforeDestroy * 3);
            // The current hit count is sent to clients as instruction 12 before the crack stage is
            // worked out.
            SendNetworkInstruction(new float[] { 12f, iTimesHit } );
            // The elapsed ticks are saved and restored around the animation switch, so a shake or
            // idle loop continues from the same point at the new crack stage.
            float fTeet = xRenderComponent.fPassedTicks;
            //Egg only has 3 frames
            if (iTimesHit == iTimesToHitBeforeDestroy - 2 && iAnimFrame < 1)
                iAnimFrame = 1;
            else if (iTimesHit == iTimesToHitBeforeDestroy - 1)
                iAnimFrame = 2;

            //Now set correct animation
            if (iAnimFrame == 1)
            {
                // The ones digit keeps the idle or shaking state when the egg moves to the new
                // crack stage.
                if (xRenderComponent.iActiveAnimation % 10 == 1)
                    this.xRenderComponent.SwitchAnimation(11);
                else if (this.xRenderComponent.iActiveAnimation % 10 == 2)
                    this.xRenderComponent.SwitchAnimation(12);
            }
            else if (iAnimFrame == 2)
            {
                if (xRenderComponent.iActiveAnimation % 10 == 1)
                    this.xRenderComponent.SwitchAnimation(21);
                else if (this.xRenderComponent.iActiveAnimation % 10 == 2)
                    this.xRenderComponent.SwitchAnimation(22);
            }

            this.xRenderComponent.fPassedTicks = fTeet;
            xRenderComponent.Update();
        }
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (xAtPhase != null && xAtPhase.xStats.sAttackHandle.Contains("ShadowClone")) //Shadowclone attack is irrelevant, and messes up counting
                return;

            // Every other hit adds at least one. A 2HBasic attack adds one more.
            iTimesHit++;
            if (xAtPhase != null && xAtPhase.xStats.sAttackHandle.Contains("2HBasic")) //Counts as two hits
                iTimesHit++;
            
            //Breaking stuff, for example bullets with breaking effects
            if (xAtPhase != null)
            {
                if (xAtPhase.xStats.denxSpecialEffects.ContainsKey(AttackStats.SpecialEffect.EffectType.BreakingPower))
                    iTimesHit += (int)xAtPhase.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.BreakingPower].afAlterableValues[0];
                // Half the attack's breaking power is added, using integer division. A power of 3
                // adds 1 hit, and a power of 1 adds nothing.
                iTimesHit += xAtPhase.xStats.iBreakingPower / 2;
            }

            // Reaching the limit breaks the egg. Any smaller count plays the hit feedback and
            // updates the crack stage.
            if (iTimesHit >= iTimesToHitBeforeDestroy)
                Destroy();
            else
            {
                if (this.sOnHitSound != "")
                    Program.GetTheGame().xSoundSystem.PlayCue(this.sOnHitSound, this.xTransform.v2Pos);
                this.HitEffect();

                if (this.bShakeOnHit)
                    Shake();

                this.SetBrokedness();
            }
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
            base.OnNetworkInstruction(p_af);
            // Instruction 10 plays the egg's hit effect and destroy sound, and removes the egg
            // when bDestroyOnHit is set.
            if (p_af[0] == 10)
            {
                Game1 game = Program.GetTheGame();

                if (this.enHitEffect != SortedAnimated.SortedAnimatedEffects.None)
                    game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, this.enHitEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                if (this.bDestroyOnHit)
                    this.bToBeDestroyed = true;

                if (this.sOnDestroySound != "")
                    game.xSoundSystem.PlayCue(this.sOnDestroySound, this.xTransform.v2Pos);
            }
            else if (p_af[0] == 11f)
            {
                // Replays the server's spits with the same amount, spell ids and seed.
                this.SpitFire((int)p_af[1], (ushort)p_af[2], (int)p_af[3]);
            }
            else if (p_af[0] == 12f)
            {
                // The received count replaces the local one before the crack stage is worked out
                // from it.
                iTimesHit = (int)p_af[1]; //Essential
                this.SetBrokedness();
                this.Shake();
                this.HitEffect();
            }
            else if (p_af[0] == 13f)
            {
                // Mirrors Destroy on a client. The break animation starts, network sync and
                // messages are turned off, the egg clocks out and its collision is removed.
                SpawnEggSlow();
                bNetworkSynchEnabled = false;
                bNetworkMessagesEnabled = false;
                bNetworkAnimationSynchDisabled = true;
                bClocked = true;
                this.xCollisionComponent.UnregisterAll();
                
                if (this.sOnDestroySound != "")
                    Program.GetTheGame().xSoundSystem.PlayCue(this.sOnDestroySound, this.xTransform.v2Pos);
            }
            else if (p_af[0] == 9f)
            {
                // Mirrors the shell break sent from Recall and removes the egg and its elite
                // effect.
                Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_DesertBirdEggSpawnBreak, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                this.bToBeDestroyed = true;
                if (xEliteEffect != null)
                    xEliteEffect.bToBeDestroyed = true;
            }
            else if (p_af[0] == 14f)
            {
                // Creates the bird under the id the server chose.
                SpawnBird((ushort)p_af[1]);
            }
        }

        #endregion
    }
}

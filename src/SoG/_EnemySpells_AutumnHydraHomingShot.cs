/*
 * A homing spore projectile. Each tick it steers toward xTargetActor, moves, and pulses a ring of
 * spore effects attached to it. Init drops it unless the season is fall, and AddSpore builds the
 * ring. Update handles movement, scaling, trail puffs, contact with the target and lifetime. On
 * clients, UpdatePosition eases the shot toward the server position. OnDestroy bursts the spores,
 * plays a sound, spawns on non-clients the hazard chosen by enDebuff, and on the server tells
 * clients through instruction 0 to destroy their copy.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using System.Xml.Serialization;

namespace SoG
{
    public class _EnemySpells_AutumnHydraHomingShot : ISpellInstance
    {
        /// <summary>
        /// Its first collider's ibitLayers are copied to every hazard spawned in OnDestroy, and it
        /// is unregistered near the end of life, on contact with the target and on destroy.
        /// </summary>
        public AttackPhase xAttackPhasePlayer;
        /// <summary>
        /// Starts at zero and is lerped toward the target each Update, so speed ramps up. At
        /// difficulty 0 the factor is 0.06, so the first tick moves only 0.06 * fVelocity.
        /// </summary>
        public Vector2 v2Direction = Vector2.Zero;
        /// <summary>
        /// Client catch-up threshold in UpdatePosition: gaps under this use normal speed, larger
        /// gaps use 1.25 times speed.
        /// </summary>
        private float fMaximumAllowedLocalDistance = 5f;

        public WorldActor xTargetActor;
        /// <summary>
        /// Ticks since creation; it drives pulse timing, scale phases, unregistering and
        /// destruction.
        /// </summary>
        public int iExistTimer;

        /// <summary>
        /// Update recolors every spore each tick as a lerp from this color toward OrangeRed.
        /// </summary>
        public Color colOriginalCol = Color.White;
        public float fVelocity = 3f;
        /// <summary>
        /// Lifetime in ticks. The pulse speeds up in the last 120 ticks, the body swells from 30
        /// ticks before the end, and unregistering and shrinking start 10 ticks before the end.
        /// </summary>
        public int iDestroyAt = 100;
        public int iDebuffDuration = 600;

        /// <summary>
        /// Pulse multiplier applied to each spore's rest offset; with the default bounds it swings
        /// between 0.7 and 1.0.
        /// </summary>
        public float fOffsetGrade = 1f;
        public List<Spore> lxSpores = new List<Spore>();

        /// <summary>
        /// Pairs a spore effect with its rest offset from the projectile's center.
        /// </summary>
        public class Spore
        {
            public SortedAnimated xEfe;
            public Vector2 v2Offset;

            public Spore(SortedAnimated xEfe, Vector2 v2Offset)
            {
                this.xEfe = xEfe;
                this.v2Offset = v2Offset;
            }
        }
        public float fCurDir;

        /// <summary>
        /// Counts the ticks on which the shot is within one tick's travel of the target. It is
        /// never reset, so the second such tick destroys the shot even if the ticks are not
        /// consecutive.
        /// </summary>
        private int iAttachedGuard = 0;
        public override void Init(
            InMessage msg,
            params float[] p_afInitFloats)
        {
            // Needs at least one init float, the speed.
            fVelocity = p_afInitFloats[0];

            Bagmen.SeasonChangeBagman xSCBag = Program.game._EntityMaster_GetBagmanOfType<Bagmen.SeasonChangeBagman>();
            if (xSCBag != null)
            {
                // With a season bagman present, the shot survives only in fall; otherwise it is
                // marked for destruction before registering.
                if (xSCBag.enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Fall)
                {
                    bToBeDestroyed = true; return;
                }

                xSCBag.AddAffectedEntity(this);
            }
        }

        public void AddSpore(SortedAnimated.SortedAnimatedEffects enEfe, Vector2 v2Offset)
        {
            // The effect is created at the zero vector; the transform assignment below places it
            // instead.
            Spore spore = new Spore(Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, enEfe, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)), v2Offset);
            spore.xEfe.xRenderComponent.AsAnimated().fPassedTicks =
                CAS.RandomInVisual.Next(30);
            // Gives the spore the spell's transform; Update never moves spores itself and only
            // changes their render offsets.
            spore.xEfe.xRenderComponent.xTransform = spore.xEfe.xTransform = this.xTransform;
            spore.xEfe.xRenderComponent.v2OffsetRenderPos = v2Offset * fOffsetGrade;
            // Starts at height 180; Update lowers it by 2 each tick, so a spore drops to the
            // ground in 90 ticks.
            spore.xEfe.xRenderComponent.fVirtualHeight = 180;

            // enDebuff must be set before AddSpore is called, since the tint is chosen here.
            // BlindingShrooms and BlindCloud keep the default color.
            if (enDebuff == DebuffType.PoisonCloud)
            {
                spore.xEfe.xRenderComponent.cColor = Color.Black;
            }
            else if (enDebuff == DebuffType.SlowingStuff)
            {
                spore.xEfe.xRenderComponent.cColor = Color.Violet;
            }

            lxSpores.Add(spore);
        }
        
        public override void Update()
        {
            xTransform.v2Pos += v2Direction * fVelocity;
            xTransform.v2ServerPos = xTransform.v2Pos;

            iExistTimer++;
            float fScaleLowerBound = 0.3f;
            float fScaleUpperBound = 1f;
            float fCycleTotalTime = 60f;
            float fAscend = 0f;
            // Holds for the last 120 ticks. With the default iDestroyAt of 100 the threshold is
            // -20, so it holds from the first tick. At tick 40 the fraction is 0.5: bounds 0.4 and
            // 0.9, a 45-tick cycle and a tint factor of 0.5.
            if (iExistTimer > iDestroyAt - 120f)
            {
                float fExpandScale = (iExistTimer - (iDestroyAt - 120f)) / 120f;
                fScaleLowerBound = 0.3f + 0.20f * fExpandScale;
                fScaleUpperBound = 1f - 0.20f * fExpandScale;
                fCycleTotalTime = 60f - 30f * fExpandScale;
                fAscend = fExpandScale;
            }
            // During the first 60 ticks the lower bound is 0, so the formulas below reduce to the
            // upper bound and the ring grows linearly from 0 to full size.
            if (iExistTimer < 60) { fScaleLowerBound = 0f; fScaleUpperBound = iExistTimer / 60f; }
            float fScalePerCycle = fScaleUpperBound - fScaleLowerBound;
            float HalfACycle = fCycleTotalTime / 2f;
            // The cycle length is truncated to an int for the modulo. As it shrinks late in life,
            // the phase can jump between ticks.
            int LocalTime = iExistTimer % (int)fCycleTotalTime;
            if (LocalTime < HalfACycle)
            {
                // Rising half: goes from upper minus lower at phase 0 up to upper at mid-cycle,
                // e.g. 0.7 up to 1.0 with the default bounds.
                fOffsetGrade = (LocalTime / HalfACycle) * fScaleLowerBound + fScalePerCycle;
            }
            else
            {
                // Falling half: returns from upper to upper minus lower, so the cycle is
                // continuous at both ends.
                fOffsetGrade = fScaleUpperBound - ((LocalTime - HalfACycle) / HalfACycle) * fScaleLowerBound;
            }

            for (int i = 0; i < lxSpores.Count; i++)
            {
                if (lxSpores[i].xEfe.xRenderComponent.fVirtualHeight > 0f)
                { lxSpores[i].xEfe.xRenderComponent.fVirtualHeight -= 2f; }
                lxSpores[i].xEfe.xRenderComponent.v2OffsetRenderPos = lxSpores[i].v2Offset * fOffsetGrade;
                // The tint reaches at most 25 percent OrangeRed, when fAscend is 1 on the last
                // tick.
                lxSpores[i].xEfe.xRenderComponent.cColor = Color.Lerp(colOriginalCol, Color.OrangeRed, fAscend * 0.25f);
            }

            // Every second tick a puff spawns at a random spore, 30 units below it, using
            // animation 1. This needs at least one spore, so AddSpore must have run before the
            // second tick.
            if (iExistTimer % 2 == 0)
            {
                int iRandSpore = CAS.RandomInVisual.Next(lxSpores.Count);
                SortedAnimated efe =
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(
                        lxSpores[iRandSpore].xEfe.xTransform.v2Pos,
                        lxSpores[iRandSpore].xEfe.enEffectType,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                efe.xRenderComponent.v2OffsetRenderPos = lxSpores[iRandSpore].xEfe.xRenderComponent.v2OffsetRenderPos;
                efe.xRenderComponent.AsAnimated().SwitchAnimation(1);
                efe.xRenderComponent.fVirtualHeight = lxSpores[iRandSpore].xEfe.xRenderComponent.fVirtualHeight - 30f;
            }

            int iDiff = GameSessionData.iBaseDifficulty;

            float fLerpMultiplier = 0.2f;
            Vector2 v2TargetDir = Vector2.Normalize(xTargetActor.xTransform.v2Pos
                - xTransform.v2Pos);
            // The turn rate rises with difficulty: setting 2 gives (0.3 + 0.2) * 0.2 = 0.1 of the
            // way toward the target per tick.
            v2Direction = Vector2.Lerp(v2Direction, v2TargetDir, (0.3f + CAS.DifficultySetting * 0.1f) * fLerpMultiplier);

            // A threshold equal to one tick of travel means the shot is counted as attached once
            // it could reach the target in a single step.
            if (Vector2.Distance(xTransform.v2Pos, xTargetActor.xTransform.v2Pos) <= fVelocity)
            {
                if (++iAttachedGuard >= 2)
                {
                    bToBeDestroyed = true;
                    // Unregistered here as well as in OnDestroy, so the attack stops registering
                    // before OnDestroy runs.
                    xAttackPhasePlayer.UnregisterCurrent();
                    return;
                }
            }

            // Unregistering 10 ticks early keeps the shrinking shot from hitting anything.
            if (iExistTimer == iDestroyAt - 10)
            {
                xAttackPhasePlayer.UnregisterCurrent();
            }

            // With iDestroyAt 100: ticks 90 to 99 shrink from 1.2 to 0.12, ticks 70 to 89 swell
            // from 1.0 toward 1.2, and ticks 0 to 19 grow from 0 to 0.95. Outside these windows
            // the scale keeps its last value.
            if (iExistTimer >= iDestroyAt - 10)
            {
                float fScale = 1f - ((iExistTimer - (iDestroyAt - 10)) / 10f);
                xRenderComponent.fScale = 1.2f * fScale;
            }
            else if (iExistTimer >= iDestroyAt - 30)
            {
                float fScale = (iExistTimer - (iDestroyAt - 30)) / 20f;
                xRenderComponent.fScale = 1f + fScale * 0.2f;
            }
            else if (iExistTimer < 20)
            {
                xRenderComponent.fScale = iExistTimer / 20f;
            }

            if (iExistTimer >= iDestroyAt)
            {
                bToBeDestroyed = true;
            }
        }

        /// <summary>
        /// Runs only on clients. It aims at the server position and closes the gap by snapping when
        /// within 1.05 of a tick's travel, stepping normally under fMaximumAllowedLocalDistance,
        /// and moving 1.25 times faster beyond that. With fVelocity 3: a gap up to 3.15 snaps, up
        /// to 5 steps 3, and more steps 3.75. The catch-up is skipped while a smooth push is
        /// active.
        /// </summary>
        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            v2Direction = Vector2.Normalize(xTransform.v2ServerPos
                - xTransform.v2Pos);
            if (xTransform.v2ServerPos != xTransform.v2Pos
                && xTransform.v2SmoothPush == Vector2.Zero)
            {
                float DistanceToServer = Vector2.Distance(xTransform.v2ServerPos, xTransform.v2Pos);
                if (DistanceToServer <= fVelocity * 1.05f)
                {
                    xTransform.v2Pos = xTransform.v2ServerPos;
                }
                else if (DistanceToServer < fMaximumAllowedLocalDistance)
                {
                    xTransform.v2Pos += v2Direction * fVelocity;
                }
                else
                {
                    xTransform.v2Pos += v2Direction * fVelocity * 1.25f;
                }
            }
            // Applied on every client call, whether or not a correction was made.
            xTransform.DoPush(1f);
        }

        /// <summary>
        /// Any hit destroys the shot. bDidHitMonster is set only when the hit target has stats.
        /// </summary>
        public override void OnAttackHit(
            AttackCollisionData xAtColData,
            BaseStats xBaseStats)
        {

            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }

            bToBeDestroyed = true;
        }
        public override void OnDestroy()
        {
            // While the level is unloading, only the unregister and the base call below run; there
            // is no burst, sound or hazard.
            if (!Program.game.xLevelMaster.bUnloadingLevel)
            {
                for (int i = 0; i < lxSpores.Count; i++)
                {
                    lxSpores[i].xEfe.bToBeDestroyed = true;
                    // Each spore is replaced by a moving copy launched outward along its offset,
                    // at a third of the offset length scaled by a random 0.5 to 1.0.
                    SortedAnimated xEfe = new _Effect_MovingAnimated(xTransform.v2Pos + lxSpores[i].v2Offset, lxSpores[i].xEfe.enEffectType,
                        lxSpores[i].v2Offset / 3f * (0.5f * (float)CAS.RandomInVisual.NextDouble() + 0.5f), 60, 10, 0.94f, RenderMaster.SubRenderLayer.Unregistered);
                    Program.game._EffectMaster_AddEffect(xEfe);
                    xEfe.xRenderComponent.AsAnimated().SwitchAnimation(1);
                }

                Program.game.xSoundSystem.PlayCue("Hydra_SporeCloudExplodes", xTransform.v2Pos);

                // Hazards are created only on the server or in single play; clients only mirror
                // the destruction.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {

                    if (enDebuff == DebuffType.BlindingShrooms)
                    {
                        List<Vector2> lv2TargetSolidPos = new List<Vector2>();
                        // Tries to place up to 15 mushroom spots. Each gets up to 15 attempts at a
                        // random point 8 to 38 units from a center 10 units below the shot. A
                        // point is rejected within 12 units of an earlier spot or when a radius-5
                        // static collision check hits. Spots that fail every attempt are dropped.
                        for (int Outer = 0; Outer < 15; Outer++)
                        {
                            int iAttempt = 0;
                            // This local v2Direction holds the chosen point, not a heading;
                            // Vector2.Zero marks that no point was found.
                            Vector2 v2Direction = Vector2.Zero;
                            for (; iAttempt < 15; iAttempt++)
                            {
                                Vector2 v2RandDist = xTransform.v2Pos +
                                    new Vector2(0f, 10f) + Utility.RandomizeVector2Direction(CAS.RandomInLogic) *
                                    (8f + (float)CAS.RandomInLogic.NextDouble() * 30f);
                                bool bNearby = false;
                                for (int i = 0; i < lv2TargetSolidPos.Count; i++)
                                {
                                    bNearby = Vector2.Distance(lv2TargetSolidPos[i], v2RandDist) < 12f;
                                    if (bNearby) { break; }
                                }

                                if (!bNearby && !Program.game._CollisionMaster_CheckVsStatic(v2RandDist, 5f, 1))
                                {
                                    v2Direction = v2RandDist; break;
                                }
                            }

                            if (v2Direction != Vector2.Zero)
                            {
                                lv2TargetSolidPos.Add(v2Direction);
                            }
                        }

                        // One watcher receives the whole spot list, the copied hit layers and
                        // iDebuffDuration.
                        Program.game._EntityMaster_AddWatcher(
                            new Watchers.GrowSomeDamnMushrooms(
                                this.xTransform.v2Pos, lv2TargetSolidPos,
                                this.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers, 0f, iDebuffDuration), true);
                    }
                    else if (enDebuff == DebuffType.BlindCloud)
                    {
                        int iTimer = 300;
                        // One random speed from 0.3 to 1.0 is shared by all 15 clouds; each cloud
                        // gets its own heading and starts within 13 units of the shot.
                        float fRandomVelo = 0.3f + ((float)CAS.RandomInLogic.NextDouble()) * 0.7f;
                        float fRandomDecay = 0.95f;
                        int fDestroyAt = iTimer;
                        for (int i = 0; i < 15; i++)
                        {
                            Vector2 v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                            _EnemySpells_GasCloud xCloud = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance(
                                SpellCodex.SpellTypes.AutumnHydra_BlindCloud, this,
                                this.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 13f *
                                (float)CAS.RandomInLogic.NextDouble(),
                                true, fRandomVelo, fRandomDecay, fDestroyAt, v2Direction.X, v2Direction.Y);
                            // The speed, decay, lifetime and heading passed to the spawn call are
                            // set again directly on the cloud.
                            xCloud.fVelocity = fRandomVelo;
                            xCloud.fVelocityMultiplier = fRandomDecay;
                            xCloud.iDestroyAt = fDestroyAt;
                            // The second value falls with difficulty and never goes below 80:
                            // setting 0 gives 125, setting 3 gives 80.
                            xCloud.afCloudParameters = new float[2] { 60, Math.Max(80, 140 - ((CAS.DifficultySetting + 1) * 15)) };
                            xCloud.v2Direction = v2Direction;
                            xCloud.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers;
                            // Places each cloud 4 units above the shot's virtual height.
                            xCloud.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight + 4f;
                        }
                    }
                    else if (enDebuff == DebuffType.PoisonCloud)
                    {
                        // Lasts 300 ticks plus 50 per difficulty step, e.g. 400 at setting 2. The
                        // same duration drives the honey animations and the cloud.
                        int iTimer = 300 + CAS.DifficultySetting * 50;
                        Vector2 v2ExplosionOrigin = xTransform.v2Pos;
                        List<Vector2> lxHoneyOffset = new List<Vector2>
                        {
                            new Vector2(0f, 0f),
                            new Vector2(-17f, -10f),
                            new Vector2(-16, 11f),
                            new Vector2(-2, 26f),
                            new Vector2(13f, 19f),
                            new Vector2(19f, 04f),
                            new Vector2(14f, -16f),
                            new Vector2(-1f, -25f),
                        };
                        // Halves the eight honey offsets and sets the cloud radius to 20, keeping
                        // the puddle and the damage area the same size.
                        float fHoneyOffsetMultiplier = 0.5f;
                        for (int i = 0; i < lxHoneyOffset.Count; i++)
                        {
                            Vector2 v2CurHoneyPos = fHoneyOffsetMultiplier * lxHoneyOffset[i] + v2ExplosionOrigin;

                            //Honey Particles
                            Program.game._EntityMaster_AddWatcher(
                            new Watchers.PeriodicalAnimationSwitch(
                                (Program.game._EffectMaster_AddEffect(
                                    new SortedAnimated(v2CurHoneyPos,
                                        SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_QueenBee_GroundHoneyBigAbove,
                                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated()),
                                        2, iTimer), true);

                            Program.game._EntityMaster_AddWatcher(
                             new Watchers.PeriodicalAnimationSwitch(
                                 (Program.game._EffectMaster_AddEffect(
                                     new SortedAnimated(v2CurHoneyPos,
                                         SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_QueenBee_GroundHoneyBigBelow,
                                         RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated()),
                                         2, iTimer), true);
                        }

                        // Owned by the spell's owner rather than the shot, and created stationary:
                        // speed and decay are both 0.
                        _EnemySpells_GasCloud xCloud = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance(
                            SpellCodex.SpellTypes.AutumnHydra_PoisonCloud, this.xSpellOwner,
                            v2ExplosionOrigin, false, iTimer);
                        ((xCloud.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider)).fRadius = 40f * fHoneyOffsetMultiplier;
                        xCloud.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers;
                        xCloud.DisableNetwork();
                        xCloud.fVelocity = 0;
                        xCloud.fVelocityMultiplier = 0f;
                        xCloud.iDestroyAt = iTimer;
                        // The first value is a quarter of the shot's base damage.
                        xCloud.afCloudParameters = new float[2] { this.xAttackPhasePlayer.xStats.iBaseDamage / 4, 120 };
                        xCloud.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                    }
                    else if (enDebuff == DebuffType.SlowingStuff)
                    {
                        int iTimer = 300 + CAS.DifficultySetting * 50;
                        Vector2 v2ExplosionOrigin = xTransform.v2Pos;
                        List<Vector2> lxHoneyOffset = new List<Vector2>
                        {
                            new Vector2(0f, 0f),
                            new Vector2(-17f, -10f),
                            new Vector2(-16, 11f),
                            new Vector2(-2, 26f),
                            new Vector2(13f, 19f),
                            new Vector2(19f, 04f),
                            new Vector2(14f, -16f),
                            new Vector2(-1f, -25f),
                        };
                        for (int i = 0; i < lxHoneyOffset.Count; i++)
                        {
                            // Unlike the poison branch, the offsets are used at full size,
                            // matching the radius-40 slowing area below.
                            Vector2 v2CurHoneyPos = lxHoneyOffset[i] + v2ExplosionOrigin;

                            //Honey Particles
                            SortedAnimated x = new SortedAnimated(v2CurHoneyPos,
                                        SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_QueenBee_GroundHoneyBigAbove,
                                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
                            x.xRenderComponent.cColor = Color.DarkGray;
                            Program.game._EntityMaster_AddWatcher(
                            new Watchers.PeriodicalAnimationSwitch(
                                (Program.game._EffectMaster_AddEffect(
                                    x).xRenderComponent.AsAnimated()),
                                        2, iTimer), true);

                            // Both effects at each spot use the Above variant, tinted dark gray.
                            x = new SortedAnimated(v2CurHoneyPos,
                                        SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_QueenBee_GroundHoneyBigAbove,
                                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
                            x.xRenderComponent.cColor = Color.DarkGray;
                            Program.game._EntityMaster_AddWatcher(
                             new Watchers.PeriodicalAnimationSwitch(
                                 (Program.game._EffectMaster_AddEffect(
                                     x).xRenderComponent.AsAnimated()),
                                         2, iTimer), true);
                        }

                        // Client creation is switched off only around this one creation call and
                        // switched back on right after it.
                        DynamicEnvironmentCodex.bClientCreationEnabled = false;
                        GenericSlowingThing xSlow = (GenericSlowingThing)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.HoneySlow_Hydra,
                            v2ExplosionOrigin, xRenderComponent.fVirtualHeight, this.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers);
                        // The slowing area is a radius-40 sphere centered on the new object and
                        // lasting iTimer ticks.
                        xSlow.SetInfo(new SphereCollider(40, Vector2.Zero, xSlow.xTransform, 0, xSlow), 0.60f, iTimer);
                        DynamicEnvironmentCodex.bClientCreationEnabled = true;
                    }
                }
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    // Clients handle instruction 0 in InstructionsFromServer by destroying their
                    // copy.
                    SendClientInstruction(0);
                }
            }


            // Runs even during level unload, after any hazard spawning above has read the collider
            // layers.
            this.xAttackPhasePlayer.UnregisterCurrent();
            base.OnDestroy();
        }

        public override void InstructionsFromServer(
            byte byInstructionID,
            params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                bToBeDestroyed = true;
            }
        }

        /// <summary>
        /// Chooses the spore tint in AddSpore and the hazard spawned in OnDestroy.
        /// </summary>
        public enum DebuffType : int
        {
            BlindingShrooms = 0,
            BlindCloud = 1,
            PoisonCloud = 2,
            SlowingStuff = 3,
        }
        /// <summary>
        /// BlindingShrooms by default; set it before AddSpore so the tint matches.
        /// </summary>
        public DebuffType enDebuff = DebuffType.BlindingShrooms;
        bool bReflected = false;
	} //Class Close
} //Namespace Close

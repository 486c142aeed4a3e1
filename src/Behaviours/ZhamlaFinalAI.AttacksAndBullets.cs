/*
 * Attack and projectile helpers for the boss behaviour, all built around the owner entity in
 * xOwner. They create spells, watchers and visual effects through Program.game, then tune each
 * one's attack stats, collider layers, timing and render height. Spells made with an explicit
 * ushort ID take consecutive IDs supplied by the caller or read from dsoVariables, while
 * non-referential spells need no ID. CreateCircleWithHole builds a bullet ring out of repeated
 * FireOrbitBullet calls and reports through its out parameter how many IDs it used. Bolt and
 * bullet placement reads the shared recHomeRectangle, and SpawnVine repeats its arguments in a
 * client instruction.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Microsoft.Xna.Framework.Input;

namespace Behaviours
{
    public partial class ZhamlaFinalAI : EnemyBehaviour
    {
        /// <summary>
        /// Plays the flash cue, tints the owner with a colour-overlay shader, and adds a one-shot
        /// fire sprite matched to the owner's active animation at the moment of the call.
        /// </summary>
        private void PreAttackFlash()
        {
            bool Overlay = true;
            bool ScreenAttachments = false;
            bool FireEffect = true;
            CAS.SoundSystem.PlayCue("Zhamla_SwordSwingFlash", this.xOwner.xTransform.v2Pos);
            if (Overlay)
            {
                this.xOwner.bAllowColorChange = true;
                this.xOwner.xRenderComponent.SetEffect(Program.game.dsxEffects["ColorOverlay_IgnoreShadows"], 10);
                this.xOwner.xRenderComponent.cColor = new Color(165, 240, 152);
                this.xOwner.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.2f;
                // Stores 4 under "RestoreColor" in the shared variable dictionary; this method
                // never reads it back.
                this.dsoVariables["RestoreColor"] = 4;
            }
            if (ScreenAttachments)
            {
                SortedAnimated sa = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_LightningStrike, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                sa.xRenderComponent.v2Scale.X = 0.4f;
            }
            if (FireEffect)
            {
                SortedAnimated synchFire = null;
                // Animation IDs are grouped by hundreds: 3xx, 4xx, 5xx and 6xx pick the Up, Right,
                // Down and Left textures. Within each group, x04 and x10 pick the B sprite and
                // x00, x01, x02 and x11 pick the A sprite. The ID sets don't overlap, so at most
                // one of the separate if chains matches. For example, 410 gives RightB with origin
                // (18, 43).
                if (this.xOwner.xRenderComponent.iActiveAnimation == 304 || this.xOwner.xRenderComponent.iActiveAnimation == 310)
                {
                    synchFire = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xOwner.xTransform.v2Pos, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Attack/PreEffect/UpB"), new Vector2(-19f, 25f), 4, 7, 44, 25, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction[0])));
                }
                else if (this.xOwner.xRenderComponent.iActiveAnimation == 300 || this.xOwner.xRenderComponent.iActiveAnimation == 301 || this.xOwner.xRenderComponent.iActiveAnimation == 302 || this.xOwner.xRenderComponent.iActiveAnimation == 311)
                {
                    synchFire = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xOwner.xTransform.v2Pos, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Attack/PreEffect/UpA"), new Vector2(61f, 22f), 4, 7, 45, 19, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction[0])));
                }
                if (this.xOwner.xRenderComponent.iActiveAnimation == 404 || this.xOwner.xRenderComponent.iActiveAnimation == 410)
                {
                    synchFire = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xOwner.xTransform.v2Pos, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Attack/PreEffect/RightB"), new Vector2(18f, 43f), 4, 7, 25, 11, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction[0])));
                }
                else if (this.xOwner.xRenderComponent.iActiveAnimation == 400 || this.xOwner.xRenderComponent.iActiveAnimation == 401 || this.xOwner.xRenderComponent.iActiveAnimation == 402 || this.xOwner.xRenderComponent.iActiveAnimation == 411)
                {
                    synchFire = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xOwner.xTransform.v2Pos, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Attack/PreEffect/RightA"), new Vector2(61f, 20f), 4, 7, 45, 19, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction[0])));
                }
                if (this.xOwner.xRenderComponent.iActiveAnimation == 504 || this.xOwner.xRenderComponent.iActiveAnimation == 510)
                {
                    synchFire = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xOwner.xTransform.v2Pos, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Attack/PreEffect/DownB"), new Vector2(0f, 54f), 4, 7, 23, 18, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction[0])));
                }
                else if (this.xOwner.xRenderComponent.iActiveAnimation == 500 || this.xOwner.xRenderComponent.iActiveAnimation == 501 || this.xOwner.xRenderComponent.iActiveAnimation == 502 || this.xOwner.xRenderComponent.iActiveAnimation == 511)
                {
                    synchFire = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xOwner.xTransform.v2Pos, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Attack/PreEffect/DownA"), new Vector2(-22f, 41f), 4, 7, 45, 19, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction[0])));
                }
                if (this.xOwner.xRenderComponent.iActiveAnimation == 604 || this.xOwner.xRenderComponent.iActiveAnimation == 610)
                {
                    synchFire = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xOwner.xTransform.v2Pos, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Attack/PreEffect/LeftB"), new Vector2(7f, 43f), 4, 7, 25, 11, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction[0])));
                }
                else if (this.xOwner.xRenderComponent.iActiveAnimation == 600 || this.xOwner.xRenderComponent.iActiveAnimation == 601 || this.xOwner.xRenderComponent.iActiveAnimation == 602 || this.xOwner.xRenderComponent.iActiveAnimation == 611)
                {
                    synchFire = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xOwner.xTransform.v2Pos, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Attack/PreEffect/LeftA"), new Vector2(-16f, 20f), 4, 7, 45, 19, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction[0])));
                }
                // If the active animation is in none of the listed sets, no sprite is created and
                // synchFire stays null, so this guard is needed.
                if (synchFire != null)
                {
                    synchFire.xRenderComponent.fVirtualHeight = 6f;
                }
            }
        }

        /// <summary>
        /// Creates a vine-slam spell with the caller's ID at v2Spot, copies the owner's current
        /// collider layer onto it and aims it at the locked-on player. Damage is half of iATK with
        /// integer division, so an iATK of 41 gives 20.
        /// </summary>
        public void SpawnVine(ushort iID, Vector2 v2Spot, byte byDir)
        {
            _EnemySpells_GiantVineSlam v = (_EnemySpells_GiantVineSlam)Program.game._EntityMaster_AddSpellInstance(iID, SpellCodex.SpellTypes._EnemySkill_ZhamlaFinal_VineSlam, this.xOwner, v2Spot, false, new float[0]);
            v.SetInfo(this.xOwner.xBaseStats.iATK / 2, byDir, new Vector2(0.5f));
            v.iBitColliderLayer = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
            v.xPriorityTarget = this.xPlayerLockedOnto;
            v.xAttackPhasePlayer.xStats.fKnockBack = 15f;
            v.xAttackPhasePlayer.xStats.bDontTriggerPlayerInvincibility = true;
            v.xAttackPhasePlayer.xStats.bForceShortStunTime = true;
            // The vine's animation is moved into the 20-range, offset by its current direction. A
            // vine whose animation direction is 2 switches to animation 22.
            byte byCurrentAnimationDirection = v.xRenderComponent.GetCurrentAnimation().byAnimationDirection;
            v.xRenderComponent.SwitchAnimation((ushort)(20 + byCurrentAnimationDirection));
            // Sends instruction 53 with the ID, position and direction as floats; ushort and byte
            // widen to float implicitly. The order of these four values is what the receiving side
            // has to read.
            this.SendClientInstruction(53, new float[]
            {
                iID,
                v2Spot.X,
                v2Spot.Y,
                byDir
            });
        }

        /// <summary>
        /// Builds a laser watcher that starts 23 px above the owner and ends 600 units along v2Dir.
        /// The beam is only 600 long when v2Dir has unit length. Sideways knockback is v2Dir scaled
        /// by 0.7.
        /// </summary>
        public void FireArbitraryLaser(Vector2 v2Dir)
        {
            Vector2 v2OwnerPos = new Vector2(0f, -23f);
            // Buildup ends at 50, the laser fires for 20 and disappears by 10. These three fields
            // set the laser's timing.
            int iBuildupTime = 50;
            Watchers.ArbitraryLaser lt = new Watchers.ArbitraryLaser();
            lt.xOwner = this.xOwner;
            lt.v2Origin = this.xOwner.xTransform.v2Pos + v2OwnerPos;
            lt.v2Target = this.xOwner.xTransform.v2Pos + v2OwnerPos + v2Dir * 600f;
            lt.ibitColliderLayerForAttackPhase = 1;
            lt.enSpreadEffectBeforeLaserFire = SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterB_Heart;
            lt.xFiringLaserStyle = new Watchers.ArbitraryLaser.LaserStyle(15, 13, new Color(58, 251, 103), new Color(254, 255, 249));
            lt.iDisappearCompleteAt = 10;
            lt.iLaserFiringTime = 20;
            lt.iBuildupEndAt = iBuildupTime;
            lt.iCameraShake = 20;
            lt.sPlayImpactSound = "";
            lt.sPlaySoundOnFire = "Elmevo_FanLaserShot";
            lt.fStartupEffects_MinDistance = 10f;
            lt.fStartupEffects_MaxDistance = 25f;
            lt.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig);
            lt.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium);
            lt.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall);
            lt.xAttackStats = new AttackStats();
            lt.xAttackStats.iBreakingPower = 9;
            lt.xAttackStats.fKnockBack = 35f;
            lt.xAttackStats.bForceShortStunTime = true;
            lt.xAttackStats.v2SideKnockbackOverride = v2Dir * 0.7f;
            lt.xAttackStats.iBaseDamage = this.xOwner.xBaseStats.iBaseATK;
            // Armour penetration is assigned here and again below; the later assignment of 0.7 is
            // the value the laser keeps.
            lt.xAttackStats.fArmorPenetration = this.ArmorPenetration;
            lt.xAttackStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
            lt.xAttackStats.enAttackElement = AttackStats.Element.Neutral;
            lt.xAttackStats.enAttackType = AttackStats.Type.Magical;
            lt.xAttackStats.bKnockbackShieldRedistribution = false;
            lt.xAttackStats.bNonDamaging = this.xOwner.bNonDamaging;
            lt.xAttackStats.fArmorPenetration = 0.7f;
            lt.bAboveSorted = true;
            Program.game._EntityMaster_AddWatcher(lt, true);
        }

        /// <summary>
        /// Places one lightning bolt at the centre with no creation delay, then fills up to 15
        /// concentric rings of delayed bolts around it. Ring bolts are created only where the point
        /// is inside the home rectangle and the static collision check finds nothing. Delays grow
        /// by ring, so the bolts appear outward from the centre.
        /// </summary>
        public void DalbedexShockwaves(Vector2 v2Mid, bool bUseSound = true)
        {
            Vector2 v2Dir = Utility.AnimationDirectionToVector2(this.xOwner.byAnimationDirection);
            Vector2 v2Point = v2Mid;
            // The centre is shifted by facing. A negative Y direction (facing up) moves it 20 down
            // in screen space, and a positive Y direction moves it 10 up.
            if (v2Dir.Y < 0f)
            {
                v2Point.Y += 20f;
            }
            else if (v2Dir.Y > 0f)
            {
                v2Point.Y -= 10f;
            }
            int iMaxFieldSize = 16;
            List<int> lSlots = new List<int>();
            float fRingDist = 36f;
            // Any difficulty above 0 packs the rings closer, at 32 instead of 36.
            if (CAS.DifficultySetting > 0)
            {
                fRingDist = 32f;
            }
            float fInitialRingRadius = 0f;
            int iDamageTaken = 6;
            _EnemySpells_ZhamlaDelayedLightningBolt sd = (_EnemySpells_ZhamlaDelayedLightningBolt)Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_DelayedLightningBolt, this.xOwner, v2Point);
            sd.iDalbedexVersion = iDamageTaken;
            sd.xAttackPhasePlayer.xStats.iBaseDamage = 150;
            sd.xAttackPhasePlayer.xStats.bIgnoreShield = true;
            sd.xAttackPhasePlayer.xStats.fKnockBack = 14f;
            sd.xAttackPhasePlayer.xStats.fArmorPenetration = this.ArmorPenetration;
            sd.iDelayBeforeCreation = 0;
            sd.iDelayBeforeGo = 42;
            // Only the centre bolt gets the blow sound; ring bolts never set sSoundOnBlow here.
            sd.sSoundOnBlow = (bUseSound ? "Elmevo_OverheadAttackExplode" : "");
            sd.bSoundIsInterface = true;
            // Rectangle is a struct, so this is a local copy taken once for all the containment
            // checks.
            Rectangle recHomeRectangle = this.recHomeRectangle;
            for (int i = 1; i < iMaxFieldSize; i++)
            {
                // Ring i sits at radius i times the ring distance, from 36 up to 540 at the
                // default spacing.
                float fCurRadius = i * fRingDist + fInitialRingRadius;
                float fArcLength = 32f;
                Utility.Vector2ToRadiansReverse(v2Dir);
                // Bolts per ring are the circumference divided by 32, truncated. Ring 1 at radius
                // 36 gives 226.2 / 32 = 7 bolts, and ring 15 at 540 gives 3392.9 / 32 = 106.
                int iAmt = (int)(fCurRadius * 2f * 3.1415927f / fArcLength);
                for (int j = 0; j < iAmt; j++)
                {
                    if (!lSlots.Contains(j))
                    {
                        // The bolts are spread evenly around the full circle, starting at angle 0.
                        float fCurAngle = j * (6.2831855f / iAmt);
                        Vector2 v2Final = v2Point + Utility.RadiansToVector2(fCurAngle) * fCurRadius;
                        if (recHomeRectangle.Contains(Utility.Vector2ToPoint(v2Final)) && !Program.game._CollisionMaster_CheckVsStatic(v2Final, 5f, 1))
                        {
                            _EnemySpells_ZhamlaDelayedLightningBolt sd2 = (_EnemySpells_ZhamlaDelayedLightningBolt)Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_DelayedLightningBolt, this.xOwner, v2Final);
                            sd2.iDalbedexVersion = iDamageTaken;
                            sd2.xAttackPhasePlayer.xStats.iBaseDamage = 150;
                            sd2.xAttackPhasePlayer.xStats.fArmorPenetration = this.ArmorPenetration;
                            sd2.xAttackPhasePlayer.xStats.bIgnoreShield = true;
                            sd2.xAttackPhasePlayer.xStats.fKnockBack = 14f;
                            // This second assignment leaves ring bolts at 0.7 armour penetration,
                            // while the centre bolt keeps this.ArmorPenetration.
                            sd2.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;
                            // The creation delay is 4 ticks per ring: ring 1 waits 4 and ring 15
                            // waits 60. Every bolt then waits 42 more before going off.
                            sd2.iDelayBeforeCreation = i * 4;
                            sd2.iDelayBeforeGo = 42;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fires iAmount linear shockwaves outward from the owner, spaced at equal angles. Their
        /// IDs run from the "ShockwaveSpellIDStart" value up to that value plus iAmount minus 1.
        /// With the default of 8, the step is 2π/8, which is 45 degrees. An amount of 0 runs no
        /// iterations.
        /// </summary>
        public void SpawnShockwaves(int iAmount = 8)
        {
            ushort iSpellShockwaveStartID = (ushort)this.dsoVariables["ShockwaveSpellIDStart"];
            int iMaxShockwaves = iAmount;
            Vector2 v2ShockwaveBase = this.xOwner.xTransform.v2Pos;
            float fRadsForEachDir = 6.2831855f / iMaxShockwaves;
            for (int i = 0; i < iMaxShockwaves; i++)
            {
                float fShockwaveSpeed = 3f;
                float fRotation = fRadsForEachDir * i;
                Vector2 v2Dir = Utility.RadiansToVector2(fRotation);
                // Speed and direction are passed in the creation parameters and also assigned to
                // the fields below, so both must be changed together.
                _EnemySpells_LinearShockwave sw = (_EnemySpells_LinearShockwave)Program.game._EntityMaster_AddSpellInstance((ushort)(iSpellShockwaveStartID + i), SpellCodex.SpellTypes._EnemySkill_PrimordialIkar_ExpandingShockwave, this.xOwner, v2ShockwaveBase, false, new float[]
                {
                    fShockwaveSpeed,
                    v2Dir.X,
                    v2Dir.Y
                });
                sw.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                sw.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                sw.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                // Dynamic environment objects can be hit but take no damage. Damage is iBaseATK
                // scaled by the 1.5 modifier.
                sw.xAttackPhasePlayer.xStats.bCanHitDynamicButDealsNoDamage = true;
                sw.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iBaseATK;
                sw.xAttackPhasePlayer.xStats.fDamageModifier = 1.5f;
                sw.xAttackPhasePlayer.xStats.fKnockBack = 30f;
                sw.iDestroyAt = 300;
                sw.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Dir;
                sw.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                sw.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;
                sw.bRandomizeEffectStartFrame = true;
                sw.v2Direction = v2Dir;
                sw.fVelocity = fShockwaveSpeed;
                // The environment collider is set to collide with flat geometry. Network updates
                // are turned off for these shockwaves.
                sw.xAttackPhaseEnvironment.lxCurrentColliders[0].bCollideWithFlat = true;
                sw.bSendNetworkUpdates = false;
            }
        }

        /// <summary>
        /// Spawns one moving stone particle near v2Position. Passing -1 picks a random variant from
        /// 0 to 2. Variant 2 gives StoneC, 1 gives StoneB, and any other value, including 0 and
        /// out-of-range numbers, gives StoneA.
        /// </summary>
        public static void CreateDebris(Vector2 v2Position, int iVariant = -1)
        {
            if (iVariant == -1)
            {
                iVariant = CAS.RandomInVisual.Next(3);
            }
            // The same random unit direction both offsets the start by 3 px and sets the
            // particle's travel direction.
            Vector2 offsetDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
            Vector2 v2Mid = v2Position + offsetDir * 3f;
            Animation a;
            SortedAnimated sa;
            if (iVariant == 2)
            {
                a = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/JumpSlam/Particles/StoneC"), new Vector2(3f, 18f), 4, 12, 6, 20, 0, 0, 16, Animation.LoopSettings.ContinueLastLoop, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[]
				{
					new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[]
					{
						9f
					}), new AnimInsEvent(AnimInsEvent.EventType.EnableLayering, new float[1]))
				});
                // The particle lifetime-like argument is randomised between 165 and 194, and the
                // animation speed between 0.9 and 1.1. Each variant enables layering at a
                // different frame: 9, 10 or 11.
                sa = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Mid, a, offsetDir, 165 + CAS.RandomInVisual.Next(30), 12, new Vector2(0.98f, 0.98f), RenderMaster.SubRenderLayer.Unregistered));
                sa.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + 0.2f * (float)CAS.RandomInVisual.NextDouble();
                // With bDestroyAtEnd cleared, the effect is not removed when its clamped animation
                // reaches its end.
                sa.bDestroyAtEnd = false;
            }
            else if (iVariant == 1)
            {
                a = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/JumpSlam/Particles/StoneB"), new Vector2(5f, 22f), 4, 13, 9, 24, 0, 0, 16, Animation.LoopSettings.ContinueLastLoop, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[]
				{
					new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[]
					{
						10f
					}), new AnimInsEvent(AnimInsEvent.EventType.EnableLayering, new float[1]))
				});
                sa = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Mid, a, offsetDir, 165 + CAS.RandomInVisual.Next(30), 12, new Vector2(0.98f, 0.98f), RenderMaster.SubRenderLayer.Unregistered));
                sa.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + 0.2f * (float)CAS.RandomInVisual.NextDouble();
                sa.bDestroyAtEnd = false;
            }
            else
            {
                a = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/JumpSlam/Particles/StoneA"), new Vector2(5f, 29f), 4, 14, 11, 31, 0, 0, 16, Animation.LoopSettings.ContinueLastLoop, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[]
				{
					new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[]
					{
						11f
					}), new AnimInsEvent(AnimInsEvent.EventType.EnableLayering, new float[1]))
				});
                sa = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Mid, a, offsetDir, 165 + CAS.RandomInVisual.Next(30), 12, new Vector2(0.98f, 0.98f), RenderMaster.SubRenderLayer.Unregistered));
                sa.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + 0.2f * (float)CAS.RandomInVisual.NextDouble();
                sa.bDestroyAtEnd = false;
            }
        }

        /// <summary>
        /// Fires orbit bullets on the upper half of a 60-slot circle, skipping a random gap, with
        /// consecutive IDs from iStartID. The number of bullets fired is written to iFiredBullets
        /// so the caller can advance its ID counter.
        /// </summary>
        public void CreateCircleWithHole(ushort iStartID, int iDir, out ushort iFiredBullets)
        {
            this.BulletPangEffect();
            iFiredBullets = 0;
            // The gap start is random in [π/4, 3π/4). After the shift below by -iDir times π/4,
            // iDir 1 gives [0, π/2) and iDir -1 gives [π/2, π).
            float initialrange = (float)this.randBulletHell.NextDouble() * 3.1415927f * 0.5f + 0.7853982f;
            float arclength = 0.3926991f;
            if (CAS.DifficultySetting > 0)
            {
                // The gap is π/8 wide, or π/16 on any difficulty above 0.
                arclength /= 2f;
            }
            int amtbullets = 60;
            initialrange += 0.7853982f * -iDir;
            for (int i = 0; i < amtbullets; i++)
            {
                // The slots are 6 degrees (0.1047 rad) apart.
                float curRadians = i / (float)amtbullets * 6.2831855f;
                // Slots whose angle falls inside [initialrange, initialrange + arclength) are
                // skipped. With a gap starting at 1.0, the slots at 1.047, 1.152, 1.257 and 1.361
                // are skipped.
                if (curRadians < initialrange || curRadians >= initialrange + arclength)
                {
                    // Only slots up to π fire, which is slots 0 to 30, 31 in all. With a four-slot
                    // gap, 27 bullets are fired.
                    if (curRadians <= 3.1415927f)
                    {
                        // Takes the current ID and then advances iStartID. The ushort cast wraps
                        // to 0 after 65535.
                        ushort u = iStartID;
                        iStartID = (ushort)(u + 1);
                        // Each start angle is the slot angle minus π/10, since 0.4712 − 0.7854 =
                        // −0.3142. Each bullet's lifetime is fixed at 600.
                        this.FireOrbitBullet(u, iDir, curRadians + 0.47123894f - 0.7853982f, 0.005f, 1f).iDestroyAt = 600;
                        iFiredBullets += 1;
                    }
                }
            }
        }

        /// <summary>
        /// Fires a straight bullet from 25 px above the owner. It hits players and neutrals but not
        /// the dynamic environment.
        /// </summary>
        public void FireGenericBullet(Vector2 v2Dir, float fSpeed = 1f)
        {
            Vector2 v2Pos = this.xOwner.xTransform.v2Pos + new Vector2(0f, -25f);
            _EnemySpells_GenericStraightBullet opSpell = (_EnemySpells_GenericStraightBullet)Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_PhasemanRedBullet, this.xOwner, v2Pos);
            opSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            opSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            opSpell.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.DynamicEnvironment);
            opSpell.v2Direction = v2Dir;
            opSpell.fVelocity = fSpeed;
            // Lifetime is 600 divided by speed, so every bullet covers the same distance: speed 1
            // lasts 600 and speed 2 lasts 300.
            opSpell.iDestroyAt = (int)(600f / fSpeed);
            opSpell.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iATK;
            opSpell.xAttackPhasePlayer.xStats.fArmorPenetration = this.ArmorPenetration;
            opSpell.xAttackPhasePlayer.xStats.fKnockBack = 20f;
            opSpell.bHitDynamic = false;
            opSpell.iRegisterAgainstStaticAt = 900;
            opSpell.xRenderComponent.fVirtualHeight = 30f;
            opSpell.bReflectableOnPerfectGuard = true;
            // The bullet starts at virtual height 30, and a watcher then adjusts that height over
            // time.
            Program.game._EntityMaster_AddWatcher(new Watchers.AdjustVirtualHeight(opSpell.xRenderComponent, 30, 30f, 0f, 40), true);
        }
        /// <summary>
        /// Creates one orbit bullet 21 px above the owner and returns it so callers can adjust it
        /// further; CreateCircleWithHole uses this to set its lifetime.
        /// </summary>
        public _EnemySpells_GenericOrbitBullet FireOrbitBullet(ushort iID, int iRotDir, float fRotStart, float fRotVelocity, float fDistanceVelocity)
        {
            Vector2 v2Pos = this.xOwner.xTransform.v2Pos + new Vector2(0f, -21f);
            // The rotation direction, start angle, rotation speed and distance speed go into the
            // creation parameters and are also assigned to the fields below, so both places must
            // agree.
            _EnemySpells_GenericOrbitBullet ph = (_EnemySpells_GenericOrbitBullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(iID, SpellCodex.SpellTypes._EnemySkill_GoblinBlueBomb, this.xOwner, v2Pos, false, new float[]
            {
                iRotDir,
                fRotStart,
                fRotVelocity,
                0f,
                fDistanceVelocity,
                v2Pos.X,
                v2Pos.Y
            });
            ph.xSpellOwner = this.xOwner;
            ph.fCurRot = fRotStart;
            ph.iRotDir = iRotDir;
            ph.fRotSpeed = fRotVelocity;
            ph.fDistanceSpeed = fDistanceVelocity;
            ph.xOrbitTransform = new TransformComponent(v2Pos);
            ((SphereCollider)ph.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3f;
            // Shrinks the hit collider to radius 3 and sets its layer bits to 1.
            ph.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            ph.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            ph.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            ph.xAttackPhasePlayer.xStats.fKnockBack = 10f;
            // Damage is 50 plus 6 per difficulty modifier step, so a modifier of 2 gives 62.
            ph.xAttackPhasePlayer.xStats.iBaseDamage = 50 + Program.game._Enemy_GetDifficultyModifier() * 6;
            ph.xAttackPhasePlayer.xStats.fArmorPenetration = this.ArmorPenetration;
            ph.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            ph.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            ph.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            ph.bHitStatic = false;
            ph.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.DynamicEnvironment);
            // The bullet is tied to the behaviour's home rectangle and has its environment attack
            // phase unregistered.
            ph.recOnlyActivateWithin = this.recHomeRectangle;
            ph.xAttackPhaseEnvironment.UnregisterCurrent();
            // The owner's render height is added to the bullet's own, so the bullet appears at the
            // owner's height.
            ph.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
            ph.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            return ph;
        }
    }
}

/*
 * Runs one earth spike spell cast. Init reads height, charge level and cast-speed factor and picks
 * the starting animation. After that, a per-frame timer in Update drives the hit window, the
 * particle bursts, the animation change and self-removal. The attack phases are shut at frame 5,
 * and at charge level 4 they are reopened once with a larger collider for a second hit whose
 * timing scales with cast speed. OnAttackHit turns an enemy hit into a knock-up that weakens with
 * distance from the spike, with a stun chance only at charge level 4.
 */
using System;

using Microsoft.Xna.Framework;

using Watchers;

namespace SoG
{
    public class _Spells_EarthSpikeInstance : ISpellInstance
    {
        public Vector2 v2Direction = Vector2.Zero;
        float fMaximumAllowedLocalDistance = 10f;
        public float fEpicenter = 8.0f;

        /// <summary>
        /// Cast-speed factor from Init. It is passed to the animation switches in Init and, at
        /// charge level 4, divides 4 to give fWeight, so a higher factor brings the second hit
        /// sooner.
        /// </summary>
        public float fCSPDFactor = 1f;

        /// <summary>
        /// These hit phases are shut by UnregisterCurrent at frame 5 and in OnDestroy. Only charge
        /// level 4 reopens them, after clearing their hit lists.
        /// </summary>
        public AttackPhase xAttackPhaseEnemy;
        public AttackPhase xAttackPhaseEnvironment;

        public int iChargeLevel = 1;
        /// <summary>
        /// Frames since spawn, raised by one in each ClientUpdate or Update call. Every timed step
        /// compares against it.
        /// </summary>
        public int iExistTimer = 0;

        /// <summary>
        /// Set once the charge-4 second hit opens. From then on OnAttackHit uses radius 100 and a
        /// fixed knock-up of 5.
        /// </summary>
        public bool bSecondPart = false;

        
        /// <summary>
        /// p_afInitFloats must hold at least three values: virtual height, charge level (truncated
        /// to int) and cast-speed factor.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            Program.GetTheGame().xSoundSystem.PlayCue("Fireball", this, false, false);
            this.xRenderComponent.fVirtualHeight = p_afInitFloats[0];
            this.iChargeLevel = (int)p_afInitFloats[1];
            this.fCSPDFactor = p_afInitFloats[2];

            this.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying,this.fCSPDFactor);
            // Charge levels 3 and 4 switch straight on to animations 2 and 4; other levels keep
            // animation 0. The later timed step advances whichever animation is active by one.
            if (this.iChargeLevel == 3)
            {
                this.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying, this.fCSPDFactor);
            }
            if (this.iChargeLevel == 4)
            {
                this.xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying, this.fCSPDFactor);
            }

        }

        public override void ClientUpdate()
        {
            this.iExistTimer++;

            // While the timer is within 8 to 12, each frame spawns three dust particles, the same
            // burst Update makes for the first hit.
            if (Utility.IsWithinRange(this.iExistTimer, 8, 12))
            {
                for (int i = 0; i < 3; i++)
                {
                    System.Random rand = Program.GetTheGame().randomInVisual;
                    // A random point in the square from -1 to 1 on each axis. The exact zero
                    // vector is replaced by (1, 0) because normalizing zero gives no usable
                    // direction.
                    Vector2 v2Dir = new Vector2(-1 + (float)rand.NextDouble() * 2, -1 + (float)rand.NextDouble() * 2);
                    if (v2Dir == Vector2.Zero)
                    {
                        v2Dir = new Vector2(1f,0f);
                    }
                    v2Dir.Normalize();

                    // Particles start 8 units out from the spike and move outward along that
                    // direction at 0.5 to 2.5 units.
                    Vector2 v2Place = this.xTransform.v2Pos + v2Dir * 8.0f;

                    // One random fZ in [0, 1) sets both the particle lifetime (35 to 59 frames)
                    // and its animation warp (0.7 to 1.3), so longer-lived particles also animate
                    // faster. For example, fZ 0.5 gives 47 frames and a warp of 1.0.
                    float fZ = (float)rand.NextDouble();

                    SortedAnimated effect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Place,
                        SortedAnimated.SortedAnimatedEffects._SpellEffects_Earth_EarthParticle01,
                        v2Dir*(0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() *2.0f), 35+(int)(25.0f*fZ), 10, 0.92f, RenderMaster.SubRenderLayer.Unregistered));
                    // Lifts the particle by the spike's own virtual height so it appears at the
                    // spike's level.
                    effect.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                    (effect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fZ*(1.3f-0.7f);
                }
            }
        }

        public override void Update()
        {
            // Keeps the server position equal to the local one each frame. The spike never moves,
            // since UpdatePosition does nothing.
            this.xTransform.v2ServerPos = this.xTransform.v2Pos;

            this.iExistTimer++;

			
            // Levels 1 to 3 follow a fixed schedule: hit phases shut at frame 5, particles in
            // frames 8 to 12, next animation at frame 80, removal at 120.
            if (this.iChargeLevel < 4)
			{
				if (this.iExistTimer == 5)
				{
					this.xAttackPhaseEnemy.UnregisterCurrent();
					this.xAttackPhaseEnvironment.UnregisterCurrent();
				}
				if (Utility.IsWithinRange(this.iExistTimer, 8, 12))
				{
					for (int i = 0; i < 3; i++)
					{
						System.Random rand = Program.GetTheGame().randomInVisual;
						Vector2 v2Dir = new Vector2(-1 + (float)rand.NextDouble() * 2, -1 + (float)rand.NextDouble() * 2);
						if (v2Dir == Vector2.Zero)
						{
							v2Dir = new Vector2(1f,0f);
						}
						v2Dir.Normalize();
						
						Vector2 v2Place = this.xTransform.v2Pos + v2Dir * 8.0f;

						float fZ = (float)rand.NextDouble();
						
						SortedAnimated effect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Place,
							SortedAnimated.SortedAnimatedEffects._SpellEffects_Earth_EarthParticle01,
							v2Dir*(0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() *2.0f), 35+(int)(25.0f*fZ), 10, 0.92f, RenderMaster.SubRenderLayer.Unregistered));
						effect.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
						(effect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fZ*(1.3f-0.7f);
					}
				}

				if (this.iExistTimer == 80)
				{
					// Moves to the next animation index, for example from 2 to 3 at charge level
					// 3.
					this.xRenderComponent.SwitchAnimation((ushort)(this.xRenderComponent.iActiveAnimation + 1), Animation.CancelOptions.IgnoreIfPlaying);
				}
				if (this.iExistTimer >= 120)
				{
					this.bToBeDestroyed = true;
				}
			}
            else
            {
                if (this.iExistTimer == 5)
                {
                    this.xAttackPhaseEnemy.UnregisterCurrent();
                    this.xAttackPhaseEnvironment.UnregisterCurrent();
                }

                // Level 4 scales its later schedule by fWeight = 4 / fCSPDFactor. With factor 1
                // (weight 4), the second hit opens at frame 32 and shuts at 36, the second burst
                // runs in frames 40 to 44, the animation advances at 100 and removal comes at 180.
                // With factor 2, these become 16, 18, 20 to 22, 60 and 140.
                float fWeight = 4.0f/this.fCSPDFactor;
                if (Utility.IsWithinRange(iExistTimer, 8, 12) || Utility.IsWithinRange(iExistTimer, 10*fWeight, 11*fWeight))
                {
                    for (int i = 0; i < 3; i++)
                    {
                        System.Random rand = Program.GetTheGame().randomInVisual;
                        Vector2 v2Dir = new Vector2(-1 + (float)rand.NextDouble() * 2, -1 + (float)rand.NextDouble() * 2);
                        if (v2Dir == Vector2.Zero)
                        {
                            v2Dir = new Vector2(1f, 0f);
                        }
                        v2Dir.Normalize();

                        Vector2 v2Place = this.xTransform.v2Pos + v2Dir * 8.0f;

                        float fZ = (float)rand.NextDouble();

                        SortedAnimated effect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Place,
                            SortedAnimated.SortedAnimatedEffects._SpellEffects_Earth_EarthParticle01,
                            v2Dir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2.0f), 35 + (int)(25.0f * fZ), 10, 0.92f, RenderMaster.SubRenderLayer.Unregistered));
                        effect.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                        (effect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fZ * (1.3f - 0.7f);
                    }
                }

                // The timer steps by one, so this equality fires once. The enemy phase's first
                // collider grows by 4 and is marked large. Both hit lists are cleared before
                // re-registering so that entities struck by the first hit can be struck again.
                if (this.iExistTimer == (int)(8*fWeight))
                {
                    this.xAttackPhaseEnemy.lxCurrentColliders[0].bIsLarge = true;
                    (this.xAttackPhaseEnemy.lxCurrentColliders[0] as SphereCollider).fRadius += 4.0f;
                    this.bSecondPart = true;
                    this.xAttackPhaseEnemy.lxHitEntities.Clear();
                    this.xAttackPhaseEnemy.RegisterCurrent();
                    this.xAttackPhaseEnvironment.lxHitEntities.Clear();
                    this.xAttackPhaseEnvironment.RegisterCurrent();
                }
				// Shuts the second hit about one fWeight of frames after it opened, which is 4
				// frames at factor 1.
				if (this.iExistTimer == (int)(9 * fWeight))
				{
					this.xAttackPhaseEnemy.UnregisterCurrent();
					this.xAttackPhaseEnvironment.UnregisterCurrent();
				}

				if (this.iExistTimer == (int)(20f*fWeight) + 20)
                {
                    this.xRenderComponent.SwitchAnimation((ushort)(this.xRenderComponent.iActiveAnimation + 1), Animation.CancelOptions.IgnoreIfPlaying);
                }

                if (this.iExistTimer >= (int)(20f * fWeight) + 100)
                {
                    this.bToBeDestroyed = true;
                }
            }

        }

        public override void UpdatePosition()
        {
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Impact radius by charge: 14 for levels 1 and 2, 19 for level 3, 24 for the first
            // level-4 hit and 100 for the second.
            float fImpactRad = 14;

            if (this.iChargeLevel == 3)
            {
                fImpactRad = 19;
            }
            if (this.iChargeLevel == 4)
            {
                if (!this.bSecondPart)
                {
                    fImpactRad = 24;
                }
                else
                {
                    fImpactRad = 100;
                }
            }


            float fDist = Vector2.Distance(xAtColData.v2PointOfImpact,this.xTransform.v2Pos);

            // Level 1 never knocks up. Hits with no stats, on non-enemies, or at or beyond the
            // radius get no effect here.
            if (this.iChargeLevel > 1  && xBaseStats != null && xBaseStats.xOwner.enEntityType == IEntity.EntityType.Enemy && fDist < fImpactRad)
            {
                float fKnockup = 3f;
                float k_fKnockupTime = 0.15f;
                Enemy xEnemy = xBaseStats.xOwner as Enemy;
                float fF = 0;
                if (this.iChargeLevel == 3)
                {
                    fKnockup = 4f;
                }

                if(fDist > fImpactRad/2.0f)
                {
                    // Past half the radius, knock-up scales with how close it is to the edge. With
                    // radius 14 and distance 10, fR = 4/7, giving 3 × 0.57 ≈ 1.71. Results under 1
                    // skip the hit entirely.
                    float fR = (fImpactRad - fDist)/(fImpactRad/2.0f);
                    fKnockup = fKnockup * fR;
                }
                // This check runs before the second-part override below, so even the second hit
                // needs a falloff result of at least 1. At radius 100 and distance 90, fR = 0.2
                // and 3 × 0.2 = 0.6, so it returns with no knock-up.
                if (fKnockup < 1)
                {
                    return;
                }

                if (this.iChargeLevel == 4)
                {
                    if (this.bSecondPart)
                    {
                        fKnockup = 5.0f;
                    }
                    // Stun chance fF stays 0 below level 4, so the stun roll below can never pass
                    // at those levels.
                    fF = SpellVariable.Get(SpellVariable.Handle.Spells_EarthSpike_StunChanceL4);

                    if ((this.xSpellOwner as PlayerEntity).Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_CripplingBlast) > 0)
                    {
                        // Each talent level adds its percentage to the base chance. With level 2
                        // and an increase of 10, the chance is multiplied by 1.2.
                        fF *= (1f + ((this.xSpellOwner as PlayerEntity).Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_CripplingBlast) * SpellVariable.Get(SpellVariable.Handle.Talent_CripplingBlast_DebuffChanceIncrease)) / 100f);
                    }
                }

                Program.game._Enemy_KnockUp(xEnemy, fKnockup, k_fKnockupTime, true);

                // A stun needs breaking power at least equal to the enemy's knockback resistance
                // and a logic-random roll below fF. The duration setting is in seconds and becomes
                // frames at 60 per second.
                if (this.xAttackPhaseEnemy.xStats.iBreakingPower >= xBaseStats.iKnockbackResistance && CAS.RandomInLogic.NextDouble() < fF)
                {
                    Program.game._Enemy_Stun(xEnemy, (UInt16)(SpellVariable.Get(SpellVariable.Handle.Spells_EarthSpike_StunDurationSecondsL4) * 60.0f),false);
                }
            }
        }

        public override void OnDestroy()
        {
            // Shuts both hit phases on removal, wherever in the schedule the spike had reached.
            this.xAttackPhaseEnemy.UnregisterCurrent();
            this.xAttackPhaseEnvironment.UnregisterCurrent();

            base.OnDestroy();
        }
    }
}

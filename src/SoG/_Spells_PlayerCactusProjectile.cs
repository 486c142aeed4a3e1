/*
 * Moves a projectile in a straight line and runs its whole life on a tick counter. Init takes
 * direction and speed from the spawn floats and picks one of eight facing animations. Update turns
 * on environment collision at tick 5, tells clients at iDestroyAt - 30 to start vanishing, drops
 * player hits at iDestroyAt - 10 and ends the projectile at iDestroyAt. Clients move it in
 * UpdatePosition and replay the same grow-then-shrink timing in ClientUpdate after instruction 1
 * makes iExistTimer negative. Any hit ends it, and OnDestroy spawns an impact effect, sends
 * instruction 2 and unregisters both attack phases.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework.Audio;

namespace SoG
{
    public class _Spells_PlayerCactusProjectile : ISpellInstance
    {
        public Vector2 v2Direction = Vector2.Zero;

        public AttackPhase xAttackPhasePlayer;
        public AttackPhase xAttackPhaseEnvironment;

        public bool bScaleOut = true;
        public bool bScaleIn = true;
        public bool bDisableAllNetworking = false;
        public bool bFadeIn = false;

        /// <summary>
        /// Update counts this up from 0. On clients a negative value means the vanish countdown is
        /// running, started by instruction 1.
        /// </summary>
        public int iExistTimer = 0;

        public float fCurDir = 0f;

        float fMaximumAllowedLocalDistance = 5f;

        public float fVelocity = 3f;

        /// <summary>
        /// With the default of 100, clients are told to vanish at tick 70, player hits stop at 90
        /// and the projectile is destroyed at 100.
        /// </summary>
        public int iDestroyAt = 100;

        public bool bReflectableOnPerfectGuard = true;
        public bool bHomeInOnReflect = false;

        /// <summary>
        /// Multiplied into fVelocity every tick, so 1 keeps the speed fixed. For example, a speed
        /// of 3 with 0.9 falls below 0.2 after 26 ticks and then snaps to 0.
        /// </summary>
        public float fAcceleration = 1f;

        public SortedAnimated.SortedAnimatedEffects enSmallParticleTrail = SortedAnimated.SortedAnimatedEffects._EnemyEffects_WinterProjectile_SmallParticle;
        public SortedAnimated.SortedAnimatedEffects enBigParticleTail = SortedAnimated.SortedAnimatedEffects.Normal;


        int iEffectCounter = 0;

        /// <summary>
        /// Expects at least three floats: direction X, direction Y and speed. The axis checks
        /// compare exactly, so only a unit axis vector matches them, and (0.6, -0.8) falls through
        /// to the up-right branch and animation 1. A direction of (0, -1) or (0, 0) matches no
        /// branch and keeps the current animation.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            v2Direction = new Vector2(p_afInitFloats[0], p_afInitFloats[1]);
            fVelocity = p_afInitFloats[2];          


            if(v2Direction.X == 1)
            {
                xRenderComponent.SwitchAnimation(2);
            }
            else if (v2Direction.X == -1)
            {
                xRenderComponent.SwitchAnimation(6);
            }
            else if (v2Direction.Y == 1)
            {
                xRenderComponent.SwitchAnimation(4);
            }
            else if (v2Direction.X > 0 && v2Direction.Y < 0)
            {
                xRenderComponent.SwitchAnimation(1);
            }
            else if (v2Direction.X > 0 && v2Direction.Y > 0)
            {
                xRenderComponent.SwitchAnimation(3);
            }
            else if (v2Direction.X < 0 && v2Direction.Y < 0)
            {
                xRenderComponent.SwitchAnimation(7);
            }
            else if (v2Direction.X < 0 && v2Direction.Y > 0)
            {
                xRenderComponent.SwitchAnimation(5);
            }     
        }
        /// <summary>
        /// Drops a trail particle at the projectile's drawn position with random jitter. It drifts
        /// along the direction vector scaled by 0.2, has its render offset 5 larger on Y, shares
        /// the projectile's virtual height and is drawn at half scale.
        /// </summary>
        private void CreateSmallEffect()
        {
            SortedAnimated fx = Program.game._EffectMaster_AddEffect(
                        new _Effect_MovingAnimated(xTransform.v2Pos + xRenderComponent.v2OffsetRenderPos + Utility.RandomizeVector2Direction(CAS.RandomInVisual),
                        enSmallParticleTrail, v2Direction * 0.2f, 100));
                    fx.xRenderComponent.v2OffsetRenderPos = xRenderComponent.v2OffsetRenderPos + new Vector2(0, 5);
                    fx.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                    fx.xRenderComponent.fScale = 0.5f;
        }

        private void CreateBigEffect()
        {
        }

        /// <summary>
        /// Client-side visuals: a ghost image on every fourth value of iExistTimer while the speed
        /// is at least 4, and a trail particle on every fourth tick of iEffectCounter.
        /// </summary>
        public override void ClientUpdate()
        {
            if (fVelocity >= 4)
            {
                if (iExistTimer % 4 == 0)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent));
                }
            }

            iEffectCounter++;
            if (iEffectCounter % 10 == 0)
            {
                CreateBigEffect();
            }
            if (iEffectCounter % 4 == 0)
            {
                CreateSmallEffect();
            }

            //Quick fade in

            
            if (iExistTimer >= 0)
            {
                // Counts up from 0 until instruction 1 resets it. The scale-in below covers ticks
                // 1 to 14, the same span Update uses.
                iExistTimer++;

                if (iExistTimer <= 14)
                {
                    if (bScaleIn)
                    {
                        // Scale rises linearly from 0.5 to 1: tick 7 gives 0.75 and tick 14 gives
                        // 1.
                        xRenderComponent.fScale = iExistTimer / 14f * 0.5f + 0.5f;
                    }

                    if (bFadeIn)
                    {
                        xRenderComponent.fAlpha = iExistTimer / 14f * 1f + 0f;
                    }
               }
            }
            else
            {
                //Negative existtimer indicates that the server said to disappear.
                //The iDestroyedAt is calculated and run on both sides.

                iExistTimer--;
                // The first tick after instruction 1 turns -1 into -2, so iTimeLeft runs 2, 3, …
                // and counts the ticks since the server passed iDestroyAt - 30.
                int iTimeLeft = iExistTimer * -1;
                if (iTimeLeft < 20)
                {
                    //Fade out duration
                    float fPercentage = iTimeLeft / 20f;
                    if (bScaleOut)
                    {
                        // Grows from 1 to 1.2 over the first 20 ticks; iTimeLeft 10 gives 1.1.
                        xRenderComponent.fScale = 1f + (fPercentage) * 0.2f;
                    }
                }
                else
                {
                    // Then shrinks from 1.2 to 0 over ten ticks; iTimeLeft 25 gives 0.5 and a
                    // scale of 0.6.
                    float fPercentageUp = 1f - ((iTimeLeft - 20) / (float)10f);
                    if (bScaleOut)
                    {
                        xRenderComponent.fScale = 1.2f * fPercentageUp;
                    }

                    // iTimeLeft rises by exactly one per tick, so this match is reached 30 ticks
                    // after instruction 1, when the scale is 0.
                    if (iTimeLeft == 30)
                    {
                        bToBeDestroyed = true;
                    }
                }
            }

            
        }

        /// <summary>
        /// Moves the projectile, advances iExistTimer and runs the collision, network and scale
        /// timeline keyed to iDestroyAt.
        /// </summary>
        public override void Update()
        {
            if (fVelocity >= 4f)
            {
                if (iExistTimer % 4 == 0)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent));
                }
            }

            iEffectCounter++;
            if (iEffectCounter % 12 == 0)
            {
                CreateBigEffect();
            }
            if (iEffectCounter % 4 == 0)
            {
                CreateSmallEffect();
            }


            fVelocity *= fAcceleration;
            // Snapping a speed below 0.2 to 0 stops a decelerating projectile instead of letting
            // it creep on.
            if (fVelocity < 0.2f)
            {
                fVelocity = 0f;
            }

            xTransform.v2Pos += v2Direction * fVelocity;
            xTransform.v2ServerPos = xTransform.v2Pos;

            iExistTimer++;

            
            // The counter passes 5 only once, so these two layers are added a single time and the
            // environment phase can hit walls only from this tick on.
            if (iExistTimer == 5)
            {
                xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
                xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            }

            // Instruction 1 starts each client's 30-tick vanish in ClientUpdate at the moment this
            // side begins its own 20-tick grow and 10-tick shrink.
            if (iExistTimer == iDestroyAt - 30)
            {
                SendClientInstruction(1);
            }
            if (iExistTimer == iDestroyAt - 10)
            {
                // Player hits stop for the last ten ticks, while the projectile shrinks to
                // nothing.
                xAttackPhasePlayer.UnregisterCurrent();
            }

            if (iExistTimer >= iDestroyAt - 10)
            {
                // With iDestroyAt 100, tick 95 gives 0.5 and a scale of 0.6, and tick 100 gives 0.
                float fPercentageUp = 1f - ((iExistTimer - (iDestroyAt - 10)) / (float)10f);
                if (bScaleOut)
                {
                    xRenderComponent.fScale = 1.2f * fPercentageUp;
                }
            }
            else if (iExistTimer >= iDestroyAt - 30)
            {
                //Fade out duration
                float fPercentage = (iExistTimer - (iDestroyAt - 30)) / 20f;
                // Tick 80 with iDestroyAt 100 gives (80 - 70) / 20 = 0.5 and a scale of 1.1.
                if (bScaleOut)
                {
                    xRenderComponent.fScale = 1f + (fPercentage) * 0.2f;
                }
            }
            
            else
            {
                // Reached only before iDestroyAt - 30, so a small iDestroyAt cuts the scale-in
                // short; tick 13 gives a scale of about 0.96.
                if (iExistTimer < 14)
                {
                    if (bScaleIn)
                    {
                        xRenderComponent.fScale = iExistTimer / 14f * 0.5f + 0.5f;
                    }

                    if (bFadeIn)
                    {
                        xRenderComponent.fAlpha = iExistTimer / 14f * 1f + 0f;
                    }
                }
            }


            if (iExistTimer >= iDestroyAt)
            {
                bToBeDestroyed = true;
            }
            
        }


        /// <summary>
        /// Every role except Client returns at once. On a client the motion formula is the same as
        /// in Update, so both sides move alike from the same speed and acceleration.
        /// </summary>
        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            fVelocity *= fAcceleration;
            if (fVelocity < 0.2f)
            {
                fVelocity = 0f;
            }

            xTransform.v2Pos += v2Direction * fVelocity;
            xTransform.v2ServerPos = xTransform.v2Pos;
        }

        /// <summary>
        /// Instruction 0 does nothing, 1 starts the client vanish countdown in ClientUpdate, and 2
        /// removes the projectile.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if(byInstructionID == 0)
            {
            }
            else if (byInstructionID == 1)
            {
                //Get ready to vanish, the collider layer has been set up to not be busted for this anymore
                iExistTimer = -1;
            }
            else if (byInstructionID == 2)
            {
                bToBeDestroyed = true;
            }
        }
        /// <summary>
        /// Any hit ends the projectile; bDidHitMonster is set only when the target has stats.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
            bToBeDestroyed = true;
        }

        public override void OnDestroy()
        {
            // No impact effect is spawned while the level is zoning.
            if (!Program.game.xLevelMaster.xZoningHelper.IsZoning)
            { 
                Animation xImpactAnimation = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Cacute/Projectile/Impact"), new Vector2(13f, 13f),
                    4, 6, 27, 27, 0, 0, 27 - 6, Animation.LoopSettings.Clamp,
                        Animation.CancelOptions.UseAnimationDefault, true);
                SortedAnimated xFx = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xTransform.v2Pos, xImpactAnimation));
                xFx.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                xFx.xRenderComponent.v2OffsetRenderPos = xRenderComponent.v2OffsetRenderPos;
            }


            // Unless networking is disabled, clients get instruction 2 so their copies are removed
            // too.
            if (!bDisableAllNetworking)
            {
                SendClientInstruction(2);
            }

            xAttackPhasePlayer.UnregisterCurrent();
            xAttackPhaseEnvironment.UnregisterCurrent();

            base.OnDestroy();
        }
    }
}

/*
 * Moves a thrown sword toward a target at fVelocity per update, leaving ghost images behind it. On
 * arrival it lands with camera shake, earth and dust particles, a sound and an explosion effect,
 * then rests until CallBackSword sends it to a new target. When it reaches that second target, the
 * instance and the sword effect are destroyed. iState runs 0 while flying out, 1 while resting, 2
 * while returning and 3 when done. The attack phase is unregistered on each arrival, and
 * CallBackSword registers it again and clears its hit list so the return trip can hit the same
 * entities.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_ZhamlaSwordThrow : ISpellInstance
    {
        /// <summary>
        /// Visual that follows the instance: switched to animation 1 on landing and back to 0 on
        /// callback.
        /// </summary>
        public SortedAnimated xSwordEffect;

        public AttackPhase xAttackPhasePlayer;

        /// <summary>
        /// Destination the sword steps toward; the position snaps to it once within one step.
        /// </summary>
        public Vector2 v2TargetLocation;

        /// <summary>
        /// Distance moved per update; it is also the arrival threshold.
        /// </summary>
        public float fVelocity;

        public int iState = 0;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            
        }

        /// <summary>
        /// Registers the attack phase again before clearing its hit list, so entities struck on the
        /// way out can be struck on the return.
        /// </summary>
        public void CallBackSword(Vector2 v2TargetPos)
        {
            xAttackPhasePlayer.RegisterCurrent();
            this.v2TargetLocation = v2TargetPos;

            this.iState = 2;
            xSwordEffect.xRenderComponent.AsAnimated().SwitchAnimation(0);
            xAttackPhasePlayer.lxHitEntities.Clear();
        }

        public override void ClientUpdate()
        {
            // Clients run the same movement and landing logic as the server.
            this.Update();
        }

        public override void Update()
        {
            if (bToBeDestroyed)
            {
                return;
            }
            // State 1 falls through with no work, so the sword stays put until called back.
            if (this.iState == 0 || this.iState == 2 )
            {
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xSwordEffect.xRenderComponent, Color.White,  0.05f, 0.4f, 0f)).xRenderComponent.fVirtualHeight =  -10f ;
                
                // Snapping within one step avoids overshooting; for example, with velocity 6 and 4
                // remaining, the sword lands on the target.
                if (Vector2.Distance(this.v2TargetLocation, this.xTransform.v2Pos) <= this.fVelocity)
                {
                    this.xTransform.v2Pos = v2TargetLocation;
                    xAttackPhasePlayer.UnregisterCurrent();
                    if (iState == 0)
                    {
                        this.iState = 1;
                        xSwordEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);
                        Program.game.xCamera.SetShake(20);
                        //Explosion
                        Random random = Program.GetTheGame().randomInVisual;

                        // Ten earth particles start 8 units out in random directions, moving at
                        // 0.5 to 2.5 speed and living 35 to 59 updates. An all-zero direction is
                        // replaced first because it cannot be normalised.
                        for (int i = 0; i < 10; i++)
                        {
                            Vector2 v2BackDir = new Vector2(-1f + (float)random.NextDouble() * 2f, -1f + (float)random.NextDouble() * 2f);
                            if (v2BackDir == Vector2.Zero)
                            {
                                v2BackDir = new Vector2(1, 0);

                            }
                            v2BackDir.Normalize();
                            Vector2 v2RandomPos = this.xTransform.v2Pos + v2BackDir * 8f;
                            float fR = (float)random.NextDouble();
                            SortedAnimated xSort = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2RandomPos, 
                                SortedAnimated.SortedAnimatedEffects._SpellEffects_Earth_EarthParticle01, v2BackDir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f), 35 + (int)(25f* fR)
                                , 10, 0.92f,  RenderMaster.SubRenderLayer.Unregistered));
                            // Particle heights are offset by this instance's height so they appear
                            // at the same level.
                            xSort.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                            (xSort.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fR * 0.6f;

                        }


                        int iParticles = 16;
                        for (int i = 0; i < iParticles; i++)
                        {
                            // Sixteen dust puffs are spaced evenly around a full circle, 22.5
                            // degrees apart.
                            float fAngle = MathHelper.TwoPi * (i / (float)iParticles);

                            Vector2 v2Dir = Utility.RadiansToVector2(fAngle);
                            
                            float fMod = 1f;
                            float fCap = 0.2f;
                            float fLeftCap = 1f - fCap;
                            // Speed factor falls linearly from 1 to 0.8 and back over each
                            // half-circle: puffs 0 and 8 move at 1.6, puffs 4 and 12 at 1.28, and
                            // puff 2 at 1.44.
                            if (i < iParticles/4)
                            {
                                fMod = 1f - fCap * (i / (float)(iParticles / 4f));
                            } else if (i < iParticles / 2)
                            {
                                fMod = fLeftCap + fCap * ((i - iParticles / 4) / (float)(iParticles / 4f));
                            }
                            else if (i < iParticles /4 * 3)
                            {
                                fMod = 1f - fCap * ((i - iParticles / 2) / (float)(iParticles/4f));
                            }
                            else if (i < iParticles)
                            {
                                fMod = fLeftCap + fCap * ((i - iParticles /4 *3) / (float)(iParticles /4));
                            }
                            //Don't ask why
                            random.NextDouble();
                            _Effect_MovingAnimated xSort = Program.GetTheGame()._EffectMaster_AddEffect(
                                new _Effect_MovingAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall01
                                , v2Dir * 1.6f *fMod, 40, 20, 0.93f, RenderMaster.SubRenderLayer.Unregistered));
                            xSort.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                            (xSort.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
                            // Random spin per update in the range -0.25 to 0.25.
                            xSort.fRotationMod = (float)random.NextDouble() * 0.5f - 0.25f;
                            xSort.xRenderComponent.cColor = Color.White;
                        }
                        Program.game.xSoundSystem.PlayCue("ZhamlaBattle_ThrowHitsGround", xTransform);
                        SortedAnimated xSort3 = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowExplosion,
               RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        // Explosion is drawn one height unit above the sword.
                        xSort3.xRenderComponent.fVirtualHeight = this.xSwordEffect.xRenderComponent.fVirtualHeight + 1f;

                        // Returning skips the movement step below on the landing frame.
                        return;
                    } else  //After callback
                    {
                        // Second arrival ends the spell and removes the sword visual with it.
                        this.bToBeDestroyed = true;
                        this.iState = 3;
                        xSwordEffect.bToBeDestroyed = true;
                        return;
                    }
                }

                //Semi flying
                Vector2 v2NormDir = Utility.Normalize(v2TargetLocation - xTransform.v2Pos);

                Vector2 v2AddPos = v2NormDir * fVelocity;

                this.xTransform.v2Pos += v2AddPos;
            }
        }

        public override void UpdatePosition()
        {
            // Only clients apply the push; other roles leave the position as Update set it.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            this.xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                // Any hit that reports stats marks the spell as having hit a monster.
                this.bDidHitMonster = true;
            }


            
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}

/*
 * An enemy projectile that flies along v2Direction, leaves particle trails, and scales in and out
 * over a lifetime of iDestroyAt frames. On the authoritative side, Update moves it, drives its
 * timeline and sends client instructions: 0 reflects with a new direction, 1 starts the 30-frame
 * exit animation, and 2 destroys it. Clients run ClientUpdate for visuals only and move it in
 * UpdatePosition; after instruction 1 their iExistTimer counts down from -1 to time the exit. A
 * shielded hit with a perfect guard bonus reflects it: it speeds up, lives longer, switches to
 * hitting enemies and environment, and deals twenty times the damage.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class _EnemySpells_CacuteProjectile : ISpellInstance
    {
        /// <summary>
        /// The player phase damages actors. The environment phase gains the static environment
        /// layer after the first five frames.
        /// </summary>
        public AttackPhase xAttackPhasePlayer;
        public AttackPhase xAttackPhaseEnvironment;

        public Vector2 v2Direction = Vector2.Zero;

        /// <summary>
        /// When set, OnDestroy skips sending instruction 2 to clients.
        /// </summary>
        public bool bDisableAllNetworking;

        public bool bScaleOut = true;
        public bool bScaleIn = true;
        public bool bFadeIn;

        private float fMaximumAllowedLocalDistance = 5;

        /// <summary>
        /// On the authoritative side this counts frames up from spawn. On clients it counts up
        /// until instruction 1 sets it to -1, then counts down.
        /// </summary>
        public int iExistTimer;

        public float fCurDir;

        /// <summary>
        /// Units moved per frame. It is multiplied by fAcceleration each frame and snaps to 0 below
        /// 0.2; at 4 or more, ghost images are spawned.
        /// </summary>
        public float fVelocity = 3;

        /// <summary>
        /// The frame at which Update destroys the projectile; each reflection adds 60.
        /// </summary>
        public int iDestroyAt = 100;

        public bool bReflectableOnPerfectGuard = true;

        public bool bHomeInOnReflect;

        /// <summary>
        /// Once set, hits on non-actors and on dynamic-environment owners are ignored, so the
        /// reflected shot passes through them.
        /// </summary>
        public bool bReflected;

        /// <summary>
        /// A value of 1 keeps speed constant; below 1 the shot slows. With 0.9, a speed of 3
        /// becomes 2.7, then 2.43, and so on.
        /// </summary>
        public float fAcceleration = 1;

        private int iEffectCounter;
        public SortedAnimated.SortedAnimatedEffects enSmallParticleTrail = SortedAnimated.SortedAnimatedEffects._EnemyEffects_WinterProjectile_SmallParticle;
        public SortedAnimated.SortedAnimatedEffects enBigParticleTail = SortedAnimated.SortedAnimatedEffects._None;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            bToBeDestroyed = true;
        }

        private void CreateSmallEffect()
        {
            // Particles spawn at the render position with a small random offset, drift forward at
            // a fifth of the direction vector and last 100 frames.
            _Effect_MovingAnimated _xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xTransform.v2Pos + xRenderComponent.v2OffsetRenderPos + Utility.RandomizeVector2Direction(CAS.RandomInVisual), enSmallParticleTrail, v2Direction * 0.2f, 100));

            SortedAnimated xSorted = _xEffect;
            xSorted.xRenderComponent.v2OffsetRenderPos = xRenderComponent.v2OffsetRenderPos + new Vector2(0, 5);
            xSorted.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
            xSorted.xRenderComponent.fScale = 0.5f;
        }

        private void CreateBigEffect()
        {
        }

        public override void ClientUpdate()
        {
            // A negative timer still passes the modulo test at multiples of 4, so the ghost images
            // continue during the exit animation.
            if (fVelocity >= 4 && iExistTimer % 4 == 0)
            {
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent));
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

            if (iExistTimer >= 0)
            {
                iExistTimer++;

                // Scale-in runs from 0.5 to 1.0 over 14 frames; frame 7 gives 0.75.
                if (iExistTimer <= 14)
                {
                    if (bScaleIn)
                        xRenderComponent.fScale = (iExistTimer / 14f) * 0.5f + 0.5f;
                    if (bFadeIn)
                        xRenderComponent.fAlpha = (iExistTimer / 14f) * 1f + 0f;
                }
            }

            else
            {
                iExistTimer--;
                // After instruction 1 the first update moves the timer to -2, so this count starts
                // at 2.
                int iRealExistTimer = iExistTimer * -1;

                if (iRealExistTimer < 20)
                {
                    float fGrowLerp = (iRealExistTimer / 20f);
                    if (bScaleOut)
                        xRenderComponent.fScale = 1f + fGrowLerp * 0.2f;
                }

                else
                {
                    // Frames up to 19 grow to 1.2; frames 20 to 30 shrink back to 0. At frame 25,
                    // for example, the lerp is 0.5 and the scale is 0.6.
                    float fShrinkLerp = 1f - ((iRealExistTimer - 20) / 10f);
                    if (bScaleOut)
                        xRenderComponent.fScale = (1.2f) * fShrinkLerp;
                    if (iRealExistTimer == 30)
                    {
                        // The client destroys its copy at frame 30 even if instruction 2 has not
                        // arrived.
                        bToBeDestroyed = true;
                    }
                }
            }
        }

        public override void Update()
        {
            if (fVelocity >= 4 && iExistTimer % 4 == 0)
            {
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent));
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

            fVelocity = fVelocity * fAcceleration;
            if (fVelocity < 0.2) fVelocity = 0;

            // The server position is kept equal to the simulated position every frame.
            xTransform.v2Pos = xTransform.v2Pos + v2Direction * fVelocity;
            xTransform.v2ServerPos = xTransform.v2Pos;

            iExistTimer++;

            // add layers to consider for later
            if (iExistTimer > 5)
            {
                // From frame 6 on, static environment is added to the environment phase's layers
                // on every frame.
                xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
            }

            if (iExistTimer == iDestroyAt - 30)
            {
                // Clients start their own 30-frame exit here, which lines up with the 20 grow
                // frames and 10 shrink frames below.
                SendClientInstruction(1);
            }

            if (iExistTimer == iDestroyAt - 10)
            {
                // From this point on the shot can no longer hit players.
                xAttackPhasePlayer.UnregisterCurrent();
            }

            // With iDestroyAt = 100, frames 70 to 89 grow from 1.0 to 1.19, frames 90 to 99 shrink
            // from 1.2 to 0.12, and the shot is destroyed at 100. These late branches are tested
            // first, so they take priority over scale-in when the lifetime is short.
            if (iExistTimer >= iDestroyAt - 10)
            {
                float fGrowLerp = 1f - ((iExistTimer - (iDestroyAt - 10)) / 10f);
                if (bScaleOut)
                    xRenderComponent.fScale = (1.2f) * fGrowLerp;
            }

            else if (iExistTimer >= iDestroyAt - 30)
            {
                float fGrowLerp = (iExistTimer - (iDestroyAt - 30)) / 20f;
                if (bScaleOut)
                    xRenderComponent.fScale = 1f + fGrowLerp * 0.2f;
            }

            else if (iExistTimer < 14)
            {
                if (bScaleIn)
                    xRenderComponent.fScale = (iExistTimer / 14f) * 0.5f + 0.5f;
                if (bFadeIn)
                    xRenderComponent.fAlpha = (iExistTimer / 14f) * 1f + 0f;
            }


            if (iExistTimer >= iDestroyAt)
            {
                bToBeDestroyed = true;
            }
        }

        public override void UpdatePosition()
        {
            // Only clients move here; the authoritative side moves in Update.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) return;

            xTransform.v2Pos += v2Direction * fVelocity;
            xTransform.v2ServerPos = xTransform.v2Pos;
        }

        /// <summary>
        /// Clients apply the same speed and lifetime increase that OnAttackHit applies on the
        /// authoritative side.
        /// </summary>
        private void Reflect(Vector2 v2NewDir)
        {
            v2Direction = v2NewDir;
            fVelocity += 3;
            iDestroyAt += 60;
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Reflect(new Vector2(afParams[0], afParams[1]));
            }

            else if (byInstructionID == 1)
            {
                iExistTimer = -1;
            }

            else if (byInstructionID == 2)
            {
                bToBeDestroyed = true;
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // ignore untouchable
            if (xBaseStats != null)
            {
                bDidHitMonster = true;

                if (bReflected && xBaseStats.xOwner is DynamicEnvironment)
                {
                    return;
                }
            }

            else
            {
                // Not an actor. Don't break.
                if (bReflected)
                    return;
            }

            // Only a shielded hit with a positive perfect guard bonus reflects the shot; any other
            // hit that reaches this point destroys it.
            if (bReflectableOnPerfectGuard && xAtColData.bShielded && xBaseStats.iPerfectGuardBonus > 0)
            {
                // If the owner turns off ultimate guard on a perfect guard, that flag is cleared
                // when the shot is reflected.
                if (xSpellOwner != null && (xSpellOwner as WorldActor).xBaseStats.bDisableUltimateGuardOnPerfectGuard)
                {
                    (xSpellOwner as WorldActor).xBaseStats.bUltimateGuard = false;
                }

                Vector2 v2DesiredNewDir;
                // The shot homes back toward its true owner only when that owner is an enemy;
                // otherwise it reverses. Either direction is normalized before use.
                if (bHomeInOnReflect && xSpellOwner.GetTrueOwner().enEntityType == IEntity.EntityType.Enemy)
                {
                    v2DesiredNewDir = xSpellOwner.GetTrueOwner().xTransform.v2Pos - xTransform.v2Pos;
                }

                else
                {
                    v2DesiredNewDir = v2Direction * -1;
                }

                v2DesiredNewDir.Normalize();

                // The default speed of 3 becomes 6, which triggers ghost images, and a lifetime of
                // 100 becomes 160.
                fVelocity += 3;
                iDestroyAt += 60;

                SendClientInstruction(0, v2DesiredNewDir.X, v2DesiredNewDir.Y);

                // The shot stops hitting players and neutrals and starts hitting enemies and
                // dynamic environment.
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Players);
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Neutrals);
                xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Enemies);
                xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                // The damage is multiplied by 20 first; the Wisp equipment modifier then scales
                // that result further.
                xAttackPhasePlayer.xStats.iBaseDamage *= 20;

                bReflected = true;

                xAttackPhasePlayer.xStats.iBreakingPower = 5;

                if (xBaseStats.xOwner.enEntityType == IEntity.EntityType.Player &&
                    (xBaseStats.xOwner as PlayerEntity).Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.WispsSparedDamageBonus))
                {
                    xAttackPhasePlayer.xStats.iBaseDamage = (int)(xAttackPhasePlayer.xStats.iBaseDamage * SpellVariable.Get(SpellVariable.Handle.Equipment_WispShield_ProjectileReflectDamageModifier));
                }

                v2Direction = v2DesiredNewDir;
                // The reflecting actor becomes the owner, so later hits count as that actor's
                // attack.
                xSpellOwner = xBaseStats.xOwner;

                // The sprite turns 180 degrees to face its new heading.
                xRenderComponent.fRotation += (float)Math.PI;

            }

            else
            {
                bToBeDestroyed = true;
            }
        }

        public override void OnDestroy()
        {
            // Death effect
            if (!Program.game.xLevelMaster.xZoningHelper.IsZoning)
            {
                Animation xAnim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Cacute/Projectile/Impact"), new Vector2(13, 13), 4, 6, 27, 27, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false);
                SortedAnimated xAnimEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xTransform.v2Pos, xAnim));
                xAnimEffect.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                xAnimEffect.xRenderComponent.v2OffsetRenderPos = xRenderComponent.v2OffsetRenderPos;
            }

            if (!bDisableAllNetworking)
            { 
                SendClientInstruction(2);
            }

            // Both attack phases are unregistered whichever way the shot ended.
            xAttackPhasePlayer.UnregisterCurrent();
            xAttackPhaseEnvironment.UnregisterCurrent();
            base.OnDestroy();
        }
    }
}

/*
 * Moves a projectile along v2Direction, multiplying its speed by fAcceleration each frame, and
 * times its scale-in, scale-out and removal with iExistTimer. On the server, Update also adds
 * collision layers at set frames, limits where it can hurt players, and ends it at iDestroyAt.
 * Clients learn of events through instructions: 0 reflects it with a new position and direction, 1
 * starts the vanish, and 2 destroys it. Unless bRunRegularUpdateOnClient is set, a client only
 * animates in ClientUpdate and moves in UpdatePosition, pulled toward the server position. A
 * perfect guard can send it back with raised damage against enemies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _EnemySpells_GenericStraightBullet : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer;
        public AttackPhase xAttackPhaseEnvironment;
        public Vector2 v2Direction = Vector2.Zero;
        public bool bFadeIn;
        public bool bScaleOut = true;
        public bool bScaleIn = true;
        public int iExistTimer;
        private float fMaximumAllowedLocalDistance = 5f;
        public float fVelocity = 3f;
        public float fCurDir;
        public bool bReflectableOnPerfectGuard = true;
        public float fAcceleration = 1;
        public bool bHitDynamic = true;
        public float fDamageMultiplierOnPerfectGuard = 5f;
        public int iDestroyAt;
        /// <summary>
        /// Frame at which static environment becomes a target. Setting it at or past iDestroyAt
        /// means walls never stop the bullet.
        /// </summary>
        public int iRegisterAgainstStaticAt = 15;
        public SortedAnimated.SortedAnimatedEffects enDisappearEffect = SortedAnimated.SortedAnimatedEffects.None;
        public bool bHomeInOnReflect;
        public bool bReflected;
        public StaticRenderComponent xShadow;
        /// <summary>
        /// When not empty, the server keeps the player attack registered only while the bullet's
        /// position lies inside this rectangle.
        /// </summary>
        public Rectangle recOnlyActivateWithin = Rectangle.Empty;

        /// <summary>
        /// Frames of client lag still to be made up. ClientUpdate spends one extra step per call
        /// until it reaches zero.
        /// </summary>
        public int iDelayToCover;
        /// <summary>
        /// Set during the nested catch-up call so that call cannot start another one.
        /// </summary>
        private bool bInDelayUpdate;
        public bool bRunRegularUpdateOnClient;
        /// <summary>
        /// Once the bullet's Y exceeds this value, its velocity is zeroed. float.MaxValue means it
        /// never stops this way.
        /// </summary>
        public float fStopWhenOverY = float.MaxValue;

        public _EnemySpells_GenericStraightBullet()
        {
            bAutoDestructInNetwork = false;
            bSendNetworkUpdates = false;
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // Float order: velocity, acceleration, direction X and Y, destroy frame, client-update
            // flag (> 0) and stop Y. Indices 2 and 3 are read at any length, so at least four
            // floats are required.
            fVelocity = p_afInitFloats[0];
            if (p_afInitFloats.Length > 1) fAcceleration = p_afInitFloats[1];
            v2Direction = new Vector2(p_afInitFloats[2], p_afInitFloats[3]);
            if (p_afInitFloats.Length > 4) iDestroyAt = (int)p_afInitFloats[4];
            if (p_afInitFloats.Length > 5 && p_afInitFloats[5] > 0) bRunRegularUpdateOnClient = true;
            if (p_afInitFloats.Length > 6) fStopWhenOverY = p_afInitFloats[6];

            CompensateClientDelay();
        }

        public void CompensateClientDelay()
        {
            // Covers 85% of the client delay, truncated: a delay of 10 frames gives 8 catch-up
            // steps.
            iDelayToCover = (int)(CAS.ClientDelayInFrames * 0.85f);
        }

        public override void ClientUpdate()
        {
            // With 8 frames to cover, the next 8 calls each run a second, nested ClientUpdate, so
            // the client advances two frames per frame until it catches up.
            if (iDelayToCover > 0 && !bInDelayUpdate)
            {
                bInDelayUpdate = true;
                iDelayToCover--;
                ClientUpdate();
                bInDelayUpdate = false;
            }
            
            if (bRunRegularUpdateOnClient)
            {
                Update();
                return;
            }

            // A non-negative timer counts up. Over the first 14 frames the scale grows from 0.5 to
            // 1 (frame 7 gives 0.75) and alpha fades in from 0 to 1.
            if (iExistTimer >= 0)
            {
                iExistTimer++;

                if (iExistTimer <= 14)
                {
                    if (bScaleIn) xRenderComponent.fScale = iExistTimer / 14f * 0.5f + 0.5f;
                    if (bFadeIn) xRenderComponent.fAlpha = iExistTimer / 14f * 1.0f + 0f;
                }
            }
            else
            {
                // Instruction 1 sets the timer to -1, so it counts down from there. For the first
                // 20 frames the scale grows toward 1.2. Over the next 10 it shrinks to 0: at 25,
                // lrp is 0.5 and the scale 0.6. At 30 the bullet is destroyed.
                iExistTimer--;

                int actualTimer = iExistTimer * -1;
                if (actualTimer < 20)
                {
                    float lrp = actualTimer / 20f;
                    if (bScaleOut) xRenderComponent.fScale = 1f + (lrp * 0.2f);
                }
                else
                {
                    float lrp = 1f - ((actualTimer - 20) / 10f);
                    if (bScaleOut) xRenderComponent.fScale = 1.2f * lrp;
                    if (actualTimer == 30) bToBeDestroyed = true;
                }
            }
        }

        public override void Update()
        {
			fVelocity *= fAcceleration;
            // Once speed drops below 0.2 it is zeroed, and it stays zero because 0 times any
            // acceleration is 0.
            if (fVelocity < 0.2f) fVelocity = 0f;
            if (xTransform.v2Pos.Y > fStopWhenOverY) fVelocity = 0f;

			xTransform.v2Pos += v2Direction * fVelocity;
            // Keeps the server position equal to the local one, so the host never lerps.
            xTransform.v2ServerPos = xTransform.v2Pos;

            iExistTimer++;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Refreshed every frame so attack and knockback follow the current direction,
                // including after a reflection.
                xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Direction;
                xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = v2Direction;

                // Tells clients to start their 30-frame vanish, matching the host's own 30-frame
                // scale-out. Not sent when clients run Update themselves.
                if (iExistTimer == iDestroyAt - 30 && !bRunRegularUpdateOnClient)
                {
                    SendClientInstruction(1);
                }

                if (iExistTimer == 10 && bHitDynamic)
                {
                    xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                    xAttackPhaseEnvironment.xStats.iBreakingPower = 4;
                }

                if (iExistTimer == iRegisterAgainstStaticAt)
                {
                    xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
                }

                // Ten frames before the end the bullet stops hurting players, so the shrinking
                // sprite deals no damage.
                if (iExistTimer == iDestroyAt - 10)
                {
                    xAttackPhasePlayer.UnregisterCurrent();
                }
            }

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && recOnlyActivateWithin != Rectangle.Empty)
            {
                if (xAttackPhasePlayer.bRegistered)
                {
                    if (!recOnlyActivateWithin.Contains((int)xTransform.v2Pos.X, (int)xTransform.v2Pos.Y))
                    {
                        xAttackPhasePlayer.UnregisterCurrent();
                    }
                }
                else if (iExistTimer < iDestroyAt - 10 && recOnlyActivateWithin.Contains((int)xTransform.v2Pos.X, (int)xTransform.v2Pos.Y))
                {
                    xAttackPhasePlayer.RegisterCurrent();
                }
            }

            // With iDestroyAt 100, frames 70–89 grow the scale from 1 toward 1.2, and frames
            // 90–100 shrink it to 0 (frame 95 gives 0.6). Scale-in applies before frame 14.
            if (iExistTimer >= iDestroyAt - 10)
            {
                float lrp = 1f - ((iExistTimer - (iDestroyAt - 10)) / 10f);
                if (bScaleOut) xRenderComponent.fScale = 1.2f * lrp;
            }
            else if (iExistTimer >= iDestroyAt - 30)
            {
                float lrp = (iExistTimer - (iDestroyAt - 30)) / 20f;
                if (bScaleOut) xRenderComponent.fScale = 1f + (lrp * 0.2f);  
            }
            else if (iExistTimer < 14)
            {
                if (bScaleIn) xRenderComponent.fScale = iExistTimer / 14f * 0.5f + 0.5f;
                if (bFadeIn) xRenderComponent.fAlpha = iExistTimer / 14f * 1.0f + 0f;
            }

            if (iExistTimer >= iDestroyAt)
            {
                bToBeDestroyed = true;
            }
        }

        public override void UpdatePosition()
        {
            // Runs only on clients that do not run Update themselves, moving the bullet between
            // server updates.
            if (bRunRegularUpdateOnClient || Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) return;

            fVelocity *= fAcceleration;

            xTransform.v2Pos += v2Direction * fVelocity;
            // Without network updates the server position follows the local one, so the correction
            // below never fires.
            if (!bSendNetworkUpdates) xTransform.v2ServerPos = xTransform.v2Pos;

            // If the bullet drifts further than one frame's travel, it moves a quarter of the way
            // back: 8 units off at speed 2 closes 2 units.
            if (Vector2.Distance(xTransform.v2Pos, xTransform.v2ServerPos) > fVelocity) xTransform.v2Pos = Vector2.Lerp(xTransform.v2Pos, xTransform.v2ServerPos, 0.25f);
        }

        private void Reflect(Vector2 v2NewDir)
        {
            v2Direction = v2NewDir;
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0 && afParams.Length >= 4)
            {
                // Requires at least four floats: position X and Y, then the new direction. SetBoth
                // moves the local and server position together so UpdatePosition does not pull it
                // back.
                xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                Reflect(new Vector2(afParams[2], afParams[3]));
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
            //To make sure it doesnt break anything, if it hit world entitty, it will reflect only once.
            if (xBaseStats != null)
            {
                // Any hit with stats counts as hitting something. Once reflected, the bullet
                // ignores hits on dynamic environment and hits without stats.
                bDidHitMonster = true;

                if (bReflected && xBaseStats.xOwner is DynamicEnvironment) return;
            }
            else if (bReflected) return;

            // A reflection needs the bullet to be reflectable, the hit to be shielded and the
            // guard to have a perfect-guard bonus. Any other hit destroys the bullet.
            if (bReflectableOnPerfectGuard && xAtColData.bShielded && xBaseStats.iPerfectGuardBonus > 0)
            {
                if (xSpellOwner is WorldActor && ((xSpellOwner as WorldActor).xBaseStats.bDisableUltimateGuardOnPerfectGuard))
                {
                    ((xSpellOwner as WorldActor).xBaseStats.bUltimateGuard) = false;
                }

                Vector2 v2NewDir;
                // Homing aims at the shooter's true owner only when that owner is an enemy.
                // Otherwise the bullet reverses.
                if (bHomeInOnReflect &&  xSpellOwner.GetTrueOwner().enEntityType == IEntity.EntityType.Enemy)
                {
                    v2NewDir = xSpellOwner.GetTrueOwner().xTransform.v2Pos - xTransform.v2Pos;
                }
                else
                {
                    v2NewDir = v2Direction * -1f;
                }

                v2NewDir.Normalize();

                // Clients get the position and normalized direction before the target and damage
                // changes below.
                SendClientInstruction(0, xTransform.v2Pos.X, xTransform.v2Pos.Y, v2NewDir.X, v2NewDir.Y);

                // The bullet now hits enemies and dynamic environment instead of players and
                // neutrals. With the default multiplier of 5, 40 damage becomes 200.
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Players);
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Neutrals);
                xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Enemies);
                xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                xAttackPhasePlayer.xStats.iBaseDamage = (int)(xAttackPhasePlayer.xStats.iBaseDamage * fDamageMultiplierOnPerfectGuard);
                xAttackPhasePlayer.xStats.iBreakingPower = 5;

                bReflected = true;

                if (xBaseStats.xOwner.enEntityType == IEntity.EntityType.Player && (xBaseStats.xOwner as PlayerEntity).Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.WispShield))
                {
                    xAttackPhasePlayer.xStats.iBaseDamage = (int)(xAttackPhasePlayer.xStats.iBaseDamage * SpellVariable.Get(SpellVariable.Handle.Equipment_WispShield_ProjectileReflectDamageModifier));
                }

                v2Direction = v2NewDir;

                // The guarding entity becomes the owner, so later homing and ultimate-guard checks
                // refer to it.
                xSpellOwner = xBaseStats.xOwner;
            }
            else
            {
                bToBeDestroyed = true;
            }
        }

        public override void OnDestroy()
        {
            if (xShadow != null)
                xShadow.Unregister();

            if (enDisappearEffect != SortedAnimated.SortedAnimatedEffects.None)
            {
                // The disappear effect copies the bullet's virtual height and render offset so it
                // appears where the sprite was drawn.
                SortedAnimated sfx = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, enDisappearEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                sfx.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;
                sfx.xRenderComponent.v2OffsetRenderPos = xRenderComponent.v2OffsetRenderPos;
            }

            // Clients get instruction 2 to destroy their copies, except for steam pipe steam. Both
            // attack phases are unregistered in every case.
            if (enType != SpellCodex.SpellTypes._EnemySkill_SteamPipeSteam)
            {
                SendClientInstruction(2);
            }
            xAttackPhasePlayer.UnregisterCurrent();
            xAttackPhaseEnvironment.UnregisterCurrent();
            base.OnDestroy();
        }
    }
  
}

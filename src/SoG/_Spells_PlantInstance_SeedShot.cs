/*
 * Moves a projectile along v2Direction for iDestroyAt ticks, scaling fVelocity by fAcceleration
 * every tick and stopping it once the speed falls below 0.2. Update runs the lifetime: scale and
 * fade in over the first 5 ticks, swell to 1.2 from iDestroyAt - 30, shrink to nothing over the
 * last 10 with the player attack phase removed, then destroy. By default clients skip Update.
 * UpdatePosition extrapolates the motion, and ClientUpdate replays the same scaling from its own
 * counter, switching to a 30-tick countdown when instruction 1 arrives. A perfect guard reflects
 * the shot backward or toward its enemy owner with five times the damage, while any other hit
 * destroys it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _Spells_PlantInstance_SeedShot : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer;
        public AttackPhase xAttackPhaseEnvironment;
        public bool bFadeIn;

        public int iExistTimer;

        public float fCurDir;

        public int iDestroyAt;

        public bool bHomeInOnReflect;

        public Vector2 v2Direction = Vector2.Zero;

        public bool bScaleOut = true;
        public bool bScaleIn = true;

        /// <summary>
        /// When true, clients run the full Update instead of the lighter client path, and the
        /// server does not send instruction 1.
        /// </summary>
        public bool bRunRegularUpdateOnClient;

        float fMaximumAllowedLocalDistance = 5;

        public float fVelocity = 3.0f;

        public bool bReflectableOnPerfectGuard = true;

        public float fAcceleration = 1.0f;

        /// <summary>
        /// When not empty, the player attack phase is registered only while the position lies
        /// inside this rectangle.
        /// </summary>
        public Rectangle recOnlyActivateWithin = Rectangle.Empty;

        public _Spells_PlantInstance_SeedShot()
        {
            // With no regular network updates, client UpdatePosition keeps v2ServerPos on the
            // local position.
            bAutoDestructInNetwork = false;
            bSendNetworkUpdates = false;
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // Float 0 is velocity, float 1 is the optional acceleration, and floats 2 and 3 are
            // the direction; indices 2 and 3 are read unconditionally, so four floats are needed.
            fVelocity = p_afInitFloats[0];
            if (p_afInitFloats.Length > 1)
            {
                fAcceleration = p_afInitFloats[1];
            }
            v2Direction = new Vector2(p_afInitFloats[2], p_afInitFloats[3]);
        }

        public override void ClientUpdate()
        {
            if (bRunRegularUpdateOnClient)
            {
                Update();
                return;
            }

            // A non-negative counter counts up for the spawn animation. Instruction 1 sets it to
            // -1, after which it counts down and drives the end animation.
            if (iExistTimer >= 0)
            {
                iExistTimer++;
                if (iExistTimer <= 5)
                {
                    if (bScaleIn)
                    {
                        xRenderComponent.fScale = (iExistTimer/5.0f)*0.5f + 0.5f;
                    }
                    if (bFadeIn)
                    {
                        xRenderComponent.fAlpha = (iExistTimer / 5.0f) * 1.0f + 0.0f;
                    }
                }
            }
            else
            {
                iExistTimer--;
                // Destroy timer example: at 10 the scale is 1.1, and at 25 it is 1.2 * 0.5 = 0.6.
                // At 30 the instance is destroyed, matching the 30 ticks left when the server
                // sends instruction 1.
                int iDestroyTimer = iExistTimer * -1;
                if (iDestroyTimer < 20)
                {
                    float fPercent = iDestroyTimer / 20.0f;
                    if (bScaleOut)
                    {
                        xRenderComponent.fScale = 1 + fPercent * 0.2f;
                    }
                }
                else
                {
                    float fPercent = 1.0f-((iDestroyTimer - 20) /10.0f);
                    if (bScaleOut)
                    {
                        xRenderComponent.fScale = 1.2f * fPercent;
                    }
                    if (iDestroyTimer == 30)
                    {
                        bToBeDestroyed = true;
                    }
                }
            }
        }

        public override void Update()
        {
            fVelocity *= fAcceleration;
            // Once clamped to 0, the velocity stays 0, because later multiplications keep it
            // there.
            if (fVelocity < 0.2f)
            {
                fVelocity = 0;
            }
            xTransform.v2Pos += v2Direction * fVelocity;

            xTransform.v2ServerPos = xTransform.v2Pos;

            iExistTimer++;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Signals clients to start their 30-tick end animation.
                if (iExistTimer == iDestroyAt -30)
                {
                    if (!bRunRegularUpdateOnClient)
                    {
                        SendClientInstruction(1);
                    }
                }

                // From tick 16 on, the environment phase also hits static environment.
                if (iExistTimer > 15)
                {
                    xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
                }

                // The last 10 ticks deal no damage to players.
                if (iExistTimer == iDestroyAt - 10)
                {
                    xAttackPhasePlayer.UnregisterCurrent();
                }
            }

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && recOnlyActivateWithin != Rectangle.Empty)
            {
                if (xAttackPhasePlayer.bRegistered)
                {
                    // Registration follows the rectangle each tick, using the position truncated
                    // to whole pixels.
                    if (!recOnlyActivateWithin.Contains((int)xTransform.v2Pos.X, (int)xTransform.v2Pos.Y))
                    {
                        xAttackPhasePlayer.UnregisterCurrent();
                    }
                }
                else
                {
                    if (recOnlyActivateWithin.Contains((int)xTransform.v2Pos.X, (int)xTransform.v2Pos.Y))
                    {
                        xAttackPhasePlayer.RegisterCurrent();
                    }
                }
            }

            // Scale timeline with iDestroyAt 100: tick 80 gives 1 + 0.5 * 0.2 = 1.1, tick 95 gives
            // 1.2 * 0.5 = 0.6 and tick 100 gives 0; ticks up to 5 give 0.5 + tick / 10.
            if (iExistTimer >= iDestroyAt - 10)
            {
                float fPercent = 1.0f - ((((float)iExistTimer) -(iDestroyAt-10))/10.0f);
                if (bScaleOut)
                {
                    xRenderComponent.fScale = 1.2f * fPercent;
                }
            }
            else if (iExistTimer >= iDestroyAt-30)
            {
                float fPercent = ((((float)iExistTimer) - (iDestroyAt - 30)) / 20.0f);
                if (bScaleOut)
                {
                    xRenderComponent.fScale = 1 + fPercent * 0.2f;
                }
            }
            else if (iExistTimer <= 5)
            {
                if (bScaleIn)
                {
                    xRenderComponent.fScale = (iExistTimer / 5.0f)*0.5f + 0.5f;
                }
                if (bFadeIn)
                {
                    xRenderComponent.fAlpha = (iExistTimer / 5.0f) * 1.0f + 0.0f;
                }
            }
            
            if (iExistTimer >= iDestroyAt)
            {
                bToBeDestroyed = true;
            }
        }

        public override void UpdatePosition()
        {
            if (bRunRegularUpdateOnClient)
            {
                return;
            }

            // Clients predict motion locally; when the distance to v2ServerPos exceeds one step,
            // they move a quarter of the way toward it.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                fVelocity *= fAcceleration;
                xTransform.v2Pos += v2Direction*fVelocity;
                if (!bSendNetworkUpdates)
                {
                    xTransform.v2ServerPos = xTransform.v2Pos;
                }

                if (Vector2.Distance(xTransform.v2Pos, xTransform.v2ServerPos) > fVelocity)
                {
                    xTransform.v2Pos = Vector2.Lerp(xTransform.v2Pos, xTransform.v2ServerPos, 0.25f);
                }
            }
        }

        void Reflect(Vector2 v2NewDir)
        {
            v2Direction = v2NewDir;
        }

        /// <summary>
        /// Instruction 0 carries the position and new direction and needs at least four floats; 1
        /// starts the client end animation, and 2 destroys the instance.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0 && afParams.Length >= 4)
            {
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
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
            // A reflect needs a shielded hit with a positive perfect guard bonus; xBaseStats is
            // read in that case, so it must be non-null there.
            if (bReflectableOnPerfectGuard && xAtColData.bShielded && xBaseStats.iPerfectGuardBonus > 0)
            {
                Vector2 v2NewDir;
                // Homing aims at the true owner only when that owner is an enemy; otherwise the
                // direction is reversed. Either way it is normalized and sent to clients along
                // with the current position.
                if (bHomeInOnReflect && xSpellOwner.GetTrueOwner().enEntityType == IEntity.EntityType.Enemy)
                {
                    v2NewDir = xSpellOwner.GetTrueOwner().xTransform.v2Pos - xTransform.v2Pos;
                }
                else
                {
                    v2NewDir = v2Direction * -1;
                }
                v2NewDir.Normalize();
                SendClientInstruction(0, xTransform.v2Pos.X, xTransform.v2Pos.Y, v2NewDir.X, v2NewDir.Y);

                // Damage is multiplied by 5, so 10 becomes 50, then scaled again by a spell
                // variable when the guarding player has the Shield1 effect; the guarding entity
                // becomes the new owner.
                xAttackPhasePlayer.xStats.iBaseDamage *= 5;
                if (xBaseStats.xOwner.enEntityType == IEntity.EntityType.Player && (xBaseStats.xOwner as PlayerEntity).Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.Shield1))
                {
                    xAttackPhasePlayer.xStats.iBaseDamage = (int)(xAttackPhasePlayer.xStats.iBaseDamage * SpellVariable.Get(SpellVariable.Handle.Equipment_WispShield_ProjectileReflectDamageModifier));
                }
                v2Direction = v2NewDir;
                xSpellOwner = xBaseStats.xOwner;
            }
            else
            {
                bToBeDestroyed = true;
            }
        }

        public override void OnDestroy()
        {
            // Instances of type _EnemySkill_SteamPipeSteam skip the client destroy instruction;
            // both attack phases are unregistered in every case.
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

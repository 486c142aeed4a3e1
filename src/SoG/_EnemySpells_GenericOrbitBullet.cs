/*
 * Moves a spell on a circle or spiral around a fixed centre. Each Update turns the angle by
 * fRotSpeed*iRotDir, grows the radius by fDistanceSpeed and places the bullet at centre plus
 * direction times radius. Init reads seven floats in fixed order: turn direction, angle, angular
 * speed, radius, radius speed, centre X and centre Y. Outside the client role it adds
 * static-environment collision after 15 frames and switches the player attack phase by
 * recOnlyActivateWithin. It lives iDestroyAt frames and scales in and out. A hit destroys it and
 * sends clients instruction 0, unless bDontDestroyOnHit is set.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Lidgren.Network;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_GenericOrbitBullet : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer;
        public AttackPhase xAttackPhaseEnvironment;
        public float fCurRot;
        public float fRotSpeed;
        public float fCurDistance;
        public float fDistanceSpeed;
        public int iRotDir = 1;
        /// <summary>
        /// -1 means the radius has no cap.
        /// </summary>
        public float fMaximumAllowedDistance = -1f;
        /// <summary>
        /// Rectangle.Empty disables region gating of the player attack.
        /// </summary>
        public Rectangle recOnlyActivateWithin = Rectangle.Empty;
        float fMaximumAllowedLocalDistance = 5f;
        /// <summary>
        /// Lifetime in frames; the player attack is switched off 10 frames earlier.
        /// </summary>
        public int iDestroyAt = 800;
        public bool bDontDestroyOnHit = false;
        public bool bHitStatic = true;
        public TransformComponent xOrbitTransform;
        public int iExistTimer = 0;
        public bool bReflectableOnPerfectGuard = false;
        public bool bHomeInOnReflect = false;

        public int iDelayToCover = 0;
        bool bInDelayUpdate = false;
        public _EnemySpells_GenericOrbitBullet()
        {
            // Position updates are not sent; ClientUpdate runs the same Update locally from the
            // Init values.
            this.bAutoDestructInNetwork = false;
            this.bSendNetworkUpdates = false;
        }
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            this.iRotDir = (int)p_afInitFloats[0];
            this.fCurRot = p_afInitFloats[1];
            this.fRotSpeed = p_afInitFloats[2];
            this.fCurDistance = p_afInitFloats[3];
            this.fDistanceSpeed = p_afInitFloats[4];
            this.xOrbitTransform = new TransformComponent(new Vector2(p_afInitFloats[5], p_afInitFloats[6]));
            // Catch-up frames are 85% of the client delay, truncated; e.g. a delay of 10 gives 8.
            iDelayToCover = (int)(CAS.ClientDelayInFrames * 0.85f);
        }

        /// <summary>
        /// While iDelayToCover remains, each call first runs one nested catch-up ClientUpdate, so
        /// early frames run Update twice. The flag stops the nested call from recursing further.
        /// </summary>
        public override void ClientUpdate()
        {
            if (iDelayToCover > 0 && !bInDelayUpdate)
            {
                bInDelayUpdate = true;
                iDelayToCover--;
                ClientUpdate();
                bInDelayUpdate = false;
            }
            Update();
        }

        public override void Update()
        {
            // Clearing the hit list every frame lets a persistent bullet hit the same entity
            // again.
            if (bDontDestroyOnHit && xAttackPhasePlayer != null)
            {
                xAttackPhasePlayer.lxHitEntities.Clear();
            }
            // The previous position is kept to derive this frame's movement direction for the
            // sprite.
            Vector2 v2OldDir = xTransform.v2Pos;
            this.xTransform.v2ServerPos = this.xTransform.v2Pos;

            iExistTimer++;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Static environment collision is added only once, after 15 frames.
                if (iExistTimer > 15 && bHitStatic)
                {
                    xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
                    bHitStatic = false;
                }
                if (recOnlyActivateWithin != Rectangle.Empty)
                {
                    if (xAttackPhasePlayer.bRegistered)
                    {
                        if (!recOnlyActivateWithin.Contains((int)xTransform.v2Pos.X, (int)xTransform.v2Pos.Y))
                        {
                            xAttackPhasePlayer.UnregisterCurrent();
                        }
                    }
                    else
                    {
                        // Re-registering is allowed only before iDestroyAt-10. Without that check
                        // the attack could switch back on after the fade-out has turned it off.
                        if (iExistTimer < iDestroyAt - 10 && recOnlyActivateWithin.Contains((int)xTransform.v2Pos.X, (int)xTransform.v2Pos.Y))
                        {
                            xAttackPhasePlayer.RegisterCurrent();
                        }
                    }
                }
            }

            this.fCurDistance += this.fDistanceSpeed;
            if (this.fMaximumAllowedDistance > -1f && fCurDistance > fMaximumAllowedDistance)
            {
                this.fCurDistance = this.fMaximumAllowedDistance;
            }
            fCurRot += fRotSpeed * iRotDir;

            Vector2 v2NewTarget = this.xOrbitTransform.v2Pos + Utility.RadiansToVector2(this.fCurRot) * fCurDistance;
            this.xTransform.v2Pos = v2NewTarget;
            this.xTransform.v2ServerPos = this.xTransform.v2Pos;

            // Leaving past Y -50 destroys the bullet early.
            if (xTransform.v2Pos.Y < -50f)
            {
                this.bToBeDestroyed = true;
            }

            // Points the sprite along this frame's movement. If the bullet did not move, the
            // previous rotation is kept.
            if (xTransform.v2Pos != v2OldDir)
                xRenderComponent.fRotation = Utility.Vector2ToRadiansReverse(Vector2.Normalize(xTransform.v2Pos - v2OldDir)) + MathHelper.PiOver2;
            
            if (iExistTimer == iDestroyAt - 10)
            {
                xAttackPhasePlayer.UnregisterCurrent();
            }
            // Scale grows from 0.5 to 1 over the first 14 frames and from 1 to 1.2 over
            // iDestroyAt-30 to -10. It then shrinks from 1.2 to 0 over the last 10 frames, e.g.
            // 0.6 at frame 795 of 800.
            if (iExistTimer >= (iDestroyAt - 10))
            {
                float fModPer = 1f - ((iExistTimer - (iDestroyAt - 10)) / 10f);
                xRenderComponent.fScale = 1.2f * fModPer;
            }
            else if (iExistTimer >= (iDestroyAt - 30))
            {
                float fModPer = ((iExistTimer - (iDestroyAt - 30)) / 20f);
                xRenderComponent.fScale = 1f + fModPer * 0.2f;
            }
            else if (iExistTimer < 14)
            {
                xRenderComponent.fScale = iExistTimer / 14f * 0.5f + 0.5f;
            }

            if (iExistTimer >= iDestroyAt)
            {
                this.bToBeDestroyed = true;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                bToBeDestroyed = true;
            }
        }

        /// <summary>
        /// Only clients apply the transform push.
        /// </summary>
        public override void UpdatePosition()
        {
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
                this.bDidHitMonster = true;
            }
            if (!bDontDestroyOnHit)
            {
                this.bToBeDestroyed = true;
                // Instruction 0 is the destroy case in InstructionsFromServer.
                SendClientInstruction(0);
            }
        }

        public override void OnDestroy()
        {
            xAttackPhasePlayer.UnregisterCurrent();
            xAttackPhaseEnvironment.UnregisterCurrent();

            base.OnDestroy();
        }
    }
}

/*
 * Moves an enemy projectile through timed phases counted by iExistTimer. It first speeds up along
 * v2MoveDir, then stops and turns toward a target transform, then holds still. The server then
 * launches it at the target and sends that point to clients, which take it from instruction 0 and
 * run extra updates to catch up on network delay. Near iDestroyAt it swells, shrinks and is
 * destroyed, and an optional rectangle limits where the server lets its attack phase hit.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _EnemySpells_DelayedHomingBullet : ISpellInstance
    {
        /// <summary>
        /// The damage dealer. 
        /// </summary>
        public AttackPhase xAttackPhasePlayer;
        /// <summary>
        /// Removes the instance if it hits the terrain.
        /// </summary>
        public AttackPhase xAttackPhaseEnvironment;

        /// <summary>
        /// The direction of travel in the first stage.
        /// </summary>
        public Vector2 v2MoveDir;

        /// <summary>
        /// Phase lengths in updates. With the defaults the bullet moves for 60, aims for 60, holds
        /// for 30 and launches at update 150.
        /// </summary>
        public int iFirstTravelTime = 60;
        public int iAimTime = 60;
        public int iFreezeTime = 30;
        public float fCurVelocity;
        public float fVelocityAtStart;
        public float fVelocityAfterAim;
        /// <summary>
        /// When not empty, the server registers the player attack only while the bullet's position
        /// is inside this rectangle.
        /// </summary>
        public Rectangle recOnlyActivateWithin = Rectangle.Empty;
        public TransformComponent xAimTowards;

        private float fMaximumAllowedLocalDistance = 5f;

        /// <summary>
        /// Lifetime in updates. The last 30 scale the sprite, and the attack is unregistered 10
        /// updates before the end.
        /// </summary>
        public int iDestroyAt = 1000;
        public int iExistTimer = 0;

        /// <summary>
        /// Stays zero on the server. On clients it holds the launch target from instruction 0, and
        /// a non-zero value ends the aiming phase.
        /// </summary>
        Vector2 v2FinalTargetPos = Vector2.Zero;
        /// <summary>
        /// Number of delayed frames a client still has to catch up; each ClientUpdate spends one of
        /// them.
        /// </summary>
        public int iDelayToCover = 0;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // With network updates off, clients get the single launch instruction and run Update
            // themselves for the rest of the flight.
            bSendNetworkUpdates = false;

            // Enemy bullets are all this.
            bToBeDestroyed = true;
        }

        /// <summary>
        /// Guards the recursion below so that the nested call goes straight to Update.
        /// </summary>
        bool bInDelayUpdate = false;
        public override void ClientUpdate()
        {

            // While a delay remains, each call runs Update twice: the nested ClientUpdate skips
            // this block and updates once, then the outer call updates again. A delay of 8
            // therefore adds one extra update to each of the next 8 calls.
            if (iDelayToCover > 0 && !bInDelayUpdate)
            {
                bInDelayUpdate = true;
                
                iDelayToCover -= 1;
                
                // Do multiple updates if delay to cover > 1
                ClientUpdate();

                bInDelayUpdate = false;
            }

            Update();
        }

        public override void Update()
        {
            iExistTimer += 1;

            // Only the non-client side registers and unregisters the attack against the rectangle,
            // and it never re-registers the attack in the last 10 updates.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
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
                        if (iExistTimer < iDestroyAt - 10 && recOnlyActivateWithin.Contains((int)xTransform.v2Pos.X, (int)xTransform.v2Pos.Y))
                        {
                            xAttackPhasePlayer.RegisterCurrent();
                        }
                    }
                }
            }

            if (iExistTimer < iFirstTravelTime)
            {
                // Speed ramps linearly from 0 to fVelocityAtStart, so it is 5 with a start speed
                // of 10 when iExistTimer is 30 of 60.
                fCurVelocity = (iExistTimer / (float)iFirstTravelTime) * fVelocityAtStart;
            }

            // Sit still and aim.
            else if (iExistTimer < iFirstTravelTime + iAimTime && 
                v2FinalTargetPos == Vector2.Zero)
            {
                fCurVelocity = 0f;
                // Turns toward the target by 7% of the difference per update and snaps once the
                // directions are within 0.2 of each other. Speed stays 0 through the following
                // hold phase because nothing changes it until launch.
                Vector2 v2LocalTargetDir = Vector2.Normalize(xAimTowards.v2Pos - xTransform.v2Pos);
                if (Vector2.Distance(v2LocalTargetDir, v2MoveDir) < 0.2f)
                {
                    v2MoveDir = v2LocalTargetDir;
                }
                else
                {
                    v2MoveDir = Vector2.Lerp(v2MoveDir, v2LocalTargetDir, 0.07f);
                }
                
            }
            else if (iExistTimer == iFirstTravelTime + iAimTime + iFreezeTime && 
                CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Launches toward the target's current position, sets the launch speed and sends
                // that position to clients. The equality check means this runs in only one update,
                // update 150 with the defaults.
                v2MoveDir = Vector2.Normalize(xAimTowards.v2Pos - xTransform.v2Pos);
                fCurVelocity = fVelocityAfterAim;
                SendClientInstruction(0, xAimTowards.v2Pos.X, xAimTowards.v2Pos.Y);
            }
            
            // Rotate to dir
            xRenderComponent.fRotation = Utility.Vector2ToRadiansReverse(v2MoveDir) + (MathHelper.Pi / 2f);
            
            // Move accordingly
            xTransform.v2Pos += fCurVelocity * v2MoveDir;

            if (iExistTimer == iDestroyAt - 10)
            {
                xAttackPhasePlayer.UnregisterCurrent();
            }
            // Byebye
            if (iExistTimer >= iDestroyAt - 10)
            {
                // The last 10 updates shrink the scale from 1.2 to 0; with iDestroyAt 1000, update
                // 995 gives 0.6.
                float fMod = (float)(1f - ((iExistTimer - (iDestroyAt - 10)) / 10f));
                xRenderComponent.fScale = 1.2f * fMod;
            }
            else if (iExistTimer >= iDestroyAt - 30)
            {
                // From iDestroyAt - 30 to iDestroyAt - 10 the scale grows from 1 to 1.2. The first
                // 14 updates grow it from 0.5 toward 1, and between these ranges it is left as it
                // is.
                float fMod = (float)((iExistTimer - (iDestroyAt - 30)) / 20f);
                xRenderComponent.fScale = 1 + fMod * 0.2f;
            }
            else if (iExistTimer < 14)
            {
                xRenderComponent.fScale = iExistTimer / 14f * 0.5f + 0.5f;
            }

            if (iExistTimer >= iDestroyAt)
            {
                bToBeDestroyed = true;
            }

            // Update server pos.
            xTransform.v2ServerPos = xTransform.v2Pos;
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // The client stores the target and sets the catch-up count to 4/5 of its delay in
                // frames, so 10 becomes 8. It then launches toward the stored point at once.
                v2FinalTargetPos = new Vector2(afParams[0], afParams[1]);

                // Cover the time they said should pass.  If we're a super laggy client, we need to prepare to
                // skip all those future frames to keep in sync.
                // But the other fountains use an animation to cover this.
                iDelayToCover = (int)(CAS.ClientDelayInFrames * 4f / 5f);

                // Move in the new direction
                v2MoveDir = Vector2.Normalize(v2FinalTargetPos - xTransform.v2Pos);
                fCurVelocity = fVelocityAfterAim;
            }
        }

        /// <summary>
        /// Only clients reach DoPush; all other roles return without moving the transform here.
        /// </summary>
        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole !=
               NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            xTransform.DoPush(1f);
        }

        /// <summary>
        /// Any hit destroys the bullet, and bDidHitMonster is set only when the hit carried stats.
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
            // Both attack phases are unregistered before the base cleanup.
            xAttackPhasePlayer.UnregisterCurrent();
            xAttackPhaseEnvironment.UnregisterCurrent();

            base.OnDestroy();
        }
    }
}

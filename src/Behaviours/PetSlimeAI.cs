/*
 * Controls a pet slime that follows its player owner while equipped and wanders at random
 * otherwise. The iNextHardUpdate countdown gates each movement decision. v2RandMoveDir holds the
 * chosen direction, and Move applies it only on certain frames of the hop animation. While
 * equipped, speed rises with distance to the player. The slime teleports onto the player when more
 * than 500 units away or when it stays stuck while following. A teleport sends instruction 0, and
 * clients repeat it through InstructionsFromServer. On death, the server sends clients a knockback
 * vector scaled by the killing attack.
 */
using System;

using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public class PetSlimeAI : PetAI
    {
        /// <summary>
        /// Tick count; every fifth tick samples position for stuck detection.
        /// </summary>
        private int iCounter;
        public float fFurthestAllowedDistance = 125f;
        /// <summary>
        /// Ticks until the next decision; Move runs between decisions only while this is positive.
        /// </summary>
        private int iNextHardUpdate;
        private float fAttackDistance = 30f;
        private bool bInited;
        private bool bSpeedBoost;
        public float fDeathSpeed = 1f;
        public bool bGonnaDie;
        /// <summary>
        /// Consecutive five-tick samples in which the slime moved less than 6 units while
        /// following; 30 samples, about 150 ticks, trigger a teleport.
        /// </summary>
        public int iStuckCounter;
        private Vector2 v2RandMoveDir = Vector2.Zero;
        private Vector2 v2LastHitDir = new Vector2(0, -1);
        /// <summary>
        /// Vector2.Zero marks the sample as unset, so the first update fills it from the current
        /// position.
        /// </summary>
        public Vector2 v2LastPos = Vector2.Zero;
        
        public PetSlimeAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
        }

        public override void OnClientUpdate()
        {
            float fUpdatedDistance = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerOwner.xTransform.v2Pos);
            SetSpeedBasedOnDistance(fUpdatedDistance);
            base.OnClientUpdate();
        }

        /// <summary>
        /// Unequipped pets always get 1.0 whatever the distance. Otherwise the first threshold
        /// exceeded picks the speed; for example a distance of 150 is over 120 but not 160, giving
        /// 2.7.
        /// </summary>
        public void SetSpeedBasedOnDistance(float fDistance)
        {
            if (!bEquipped)
            {
                xOwner.xBaseStats.fMovementSpeed = 1.0f;
                return;
            }
            if (fDistance > 200.0f)
            {
                xOwner.xBaseStats.fMovementSpeed = 4.0f;
            }
            else if (fDistance > 160.0f)
            {
                xOwner.xBaseStats.fMovementSpeed = 3.4f;
            }
            else if (fDistance > 120.0f)
            {
                xOwner.xBaseStats.fMovementSpeed = 2.7f;
            }
            else if (fDistance > 80.0f)
            {
                xOwner.xBaseStats.fMovementSpeed = 2.0f;
            }
            else
            {
                xOwner.xBaseStats.fMovementSpeed = 1.4f;
            }
        }

        /// <summary>
        /// Copies the player's height and collider layer along with the position, so the slime ends
        /// up on the same layer as its owner. Zeroing the countdown lets the next update make a
        /// fresh decision at once.
        /// </summary>
        public void TeleportToOwner()
        {
            iStuckCounter = 0;
            float fAlpha = xOwner.xRenderComponent.fAlpha;
            FadeBoll();
            xOwner.xTransform.SetBoth(xPlayerOwner.xTransform.v2Pos + new Vector2(0.0f, 0.0f));
            xOwner.xRenderComponent.fVirtualHeight = xPlayerOwner.xRenderComponent.fVirtualHeight;
            xOwner.xCollisionComponent.ChangeColliderLayer(xPlayerOwner.xCollisionComponent.ibitCurrentColliderLayer);
            iNextHardUpdate = 0;
            xOwner.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            SendClientInstruction(0);
        }

        public void Move(Vector2 v2MoveDir)
        {
            // Only animation 1 moves the slime, and only on rendered frames 2 to 6, so it travels
            // in hops rather than sliding.
            if (xOwner.xRenderComponent.GetCurrentAnimation().iID != 1)
            {
                return;
            }
            int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
            if (Utility.IsWithinRange(iFrame, 2, 6))
            {
                xOwner.xTransform.v2Pos +=  v2MoveDir * xOwner.xBaseStats.fMovementSpeed;
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (!bInited)
            {
                bInited = true;
                bAggro = true;
            }
            // Continues the current direction between decisions, but only while the countdown runs
            // and the animation allows movement.
            if (v2RandMoveDir != Vector2.Zero && iNextHardUpdate > 0 && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                Move(v2RandMoveDir);
            }

            if (v2LastPos == Vector2.Zero)
            {
                v2LastPos = xOwner.xTransform.v2Pos;
            }
            
            iCounter++;
            iNextHardUpdate--;
            if (bEquipped)
            {
                if (iCounter % 5 == 0)
                {
                    if (bFollow)
                    {
                        // Stuck detection applies only while following, so a pet resting beside
                        // its owner is never teleported.
                        if (Vector2.Distance(v2LastPos, xOwner.xTransform.v2Pos) < 6f)
                        {
                            iStuckCounter++;
                            if (iStuckCounter >= 30)
                            {
                                TeleportToOwner();
                            }
                        }
                        else
                        {
                            iStuckCounter = 0;
                        }
                    }
                    v2LastPos = xOwner.xTransform.v2Pos;
                }

                // The default wait before the next decision is 10 ticks; the follow branch
                // shortens it to 8.
                if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && iNextHardUpdate <= 0)
                {
                    iNextHardUpdate = 10;
                    Random r = Program.GetTheGame().randomInLogic;
                    Rectangle recBounds = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;
                    float fToPlayerDistance = 50000f;
                    WorldActor xPlayerToUse = xPlayerOwner;
                    fToPlayerDistance = Vector2.Distance(xPlayerToUse.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                    if (xPlayerToUse != null)
                    {
                        xPlayerLockedOnto = xPlayerToUse;
                        SetSpeedBasedOnDistance(fToPlayerDistance);
                        if (fToPlayerDistance > 500f)
                        {
                            TeleportToOwner();
                        }
                        else if (fToPlayerDistance > 60f || (xOwner.xRenderComponent.iActiveAnimation == 1 && xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame > 2))
                        {
                            iNextHardUpdate = 8;
                            v2RandMoveDir = xPlayerToUse.xTransform.v2Pos - xOwner.xTransform.v2Pos;
                            // A zero offset is replaced by (1, 0) so that Normalize is never given
                            // a zero vector.
                            if (v2RandMoveDir == Vector2.Zero)
                            {
                                v2RandMoveDir = new Vector2(1, 0);
                            }
                            v2RandMoveDir.Normalize();
                            xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                            bFollow = true;
                        }
                        else
                        {
                            // Within 60 units the slime stops, returns to animation 0 and clears
                            // the follow and stuck state.
                            v2RandMoveDir = Vector2.Zero;
                            xOwner.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.UseAnimationDefault);
                            bFollow = false;
                            iStuckCounter = 0;
                        }
                    }
                }
            }
            else
            {
                if (iNextHardUpdate <= 0)
                {
                    iNextHardUpdate = 40;
                    Random r = Program.GetTheGame().randomInLogic;
                    Rectangle recBounds = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;
                    float fToPlayerDistance = 50000f;
                    
                    // The distance passed here has no effect, because an unequipped pet always
                    // gets speed 1.0.
                    SetSpeedBasedOnDistance(fToPlayerDistance);
                    // Two times in three the slime hops in a random direction for 36 ticks,
                    // restarting the hop animation. Otherwise it rests for r.Next(4) * 40 + 40
                    // ticks, which is 40, 80, 120 or 160.
                    if (r.Next(3) < 2)
                    {
                        iNextHardUpdate = 36;
                        v2RandMoveDir = new Vector2(-1f + 2f * (float)r.NextDouble(), -1f + 2f * (float)r.NextDouble());
                        if (v2RandMoveDir == Vector2.Zero)
                        {
                            v2RandMoveDir = new Vector2(1, 0);
                        }
                        v2RandMoveDir.Normalize();
                        xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                        bFollow = true;
                    }
                    else
                    {
                        iNextHardUpdate = (r.Next(4) * 40 + 40);
                        v2RandMoveDir = Vector2.Zero;
                        xOwner.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                        bFollow = false;
                        iStuckCounter = 0;
                    }
                }
            }
            // Copies the local position into the server position every tick.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // The knockback points from the killer to the slime and is scaled by the killer's
                // damage modifier, capped at 1.5; a modifier of 2.0 gives a unit vector times 1.5.
                // Only non-client roles send it, as instruction 2.
                Vector2 v2Nor = Vector2.Normalize((xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos));
                float fKnock = xKillingAP.xStats.fDamageModifier;
                if (fKnock > 1.5f) fKnock = 1.5f;
                v2Nor = v2Nor * fKnock;
                SendClientInstruction(2, v2Nor.X, v2Nor.Y);
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Every instruction ID goes to the base first; ID 0 also repeats the teleport locally.
            base.InstructionsFromServer(byInstructionID, afParams);
            if (byInstructionID == 0)
            {
                TeleportToOwner();
            }
        }

        public override void OnGenericOutsideInstruction(int iID)
        {
        }
    }
}

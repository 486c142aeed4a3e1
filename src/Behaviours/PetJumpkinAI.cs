/*
 * Controls a pet that hops after its owning player while equipped and wanders at random while not.
 * OnUpdate makes a new decision about every 33 updates, when the current animation is
 * move-cancellable, and Move applies the chosen direction only on some animation frames, which
 * produces the hopping. Speed comes from distance tiers in SetSpeedBasedOnDistance, which both the
 * server and client updates use. A pet that falls too far behind, or barely moves for a long time,
 * is teleported to its owner, and instruction 0 repeats the teleport on clients. On death the
 * server sends clients a capped knockback direction through instruction 2.
 */
using System;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public class PetJumpkinAI : PetAI
    {
        /// <summary>
        /// Incremented every update; its value modulo 5 times the stuck check.
        /// </summary>
        private int iCounter;

        /// <summary>
        /// Counts down once per update; a new movement decision is made at 0 or below, and while it
        /// is positive the current direction is applied.
        /// </summary>
        private int iNextHardUpdate;

        private bool bInited;

        private bool bSpeedBoost;

        public float fFurthestAllowedDistance = 125f;

        private float fAttackDistance = 30f;

        public bool bGonnaDie;

        public float fDeathSpeed = 1f;

        /// <summary>
        /// Counts 5-update checks in which the pet moved under 6 units while following; it triggers
        /// a teleport at 30.
        /// </summary>
        public int iStuckCounter;

        private Vector2 v2RandMoveDir = Vector2.Zero;

        private Vector2 v2LastHitDir = new Vector2(0f, -1f);

        /// <summary>
        /// Zero means not yet set, so OnUpdate seeds it from the current position.
        /// </summary>
        public Vector2 v2LastPos = Vector2.Zero;

        public PetJumpkinAI(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
        }

        /// <summary>
        /// Client-side speed is recomputed every update from the live distance to the owner.
        /// </summary>
        public override void OnClientUpdate()
        {
            float fDistance = Vector2.Distance(this.xOwner.xTransform.v2Pos, this.xPlayerOwner.xTransform.v2Pos);
            this.SetSpeedBasedOnDistance(fDistance);
            base.OnClientUpdate();
        }

        /// <summary>
        /// Picks a speed tier using strict comparisons, and an unequipped pet always gets 1.4. For
        /// example, 170 units gives 3.4, exactly 200 gives 3.4, and exactly 80 gives 1.4.
        /// </summary>
        public void SetSpeedBasedOnDistance(float fDistance)
        {
            if (!this.bEquipped)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 1.4f;
                return;
            }
            if (fDistance > 200f)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 4f;
                return;
            }
            if (fDistance > 160f)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 3.4f;
                return;
            }
            if (fDistance > 120f)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 2.7f;
                return;
            }
            if (fDistance > 80f)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 2f;
                return;
            }
            this.xOwner.xBaseStats.fMovementSpeed = 1.4f;
        }

        /// <summary>
        /// Setting iNextHardUpdate to 0 makes the next equipped update choose a new direction at
        /// once. Copying the owner's height and collider layer keeps the pet on the same level as
        /// the player.
        /// </summary>
        public void TeleportToOwner()
        {
            this.iStuckCounter = 0;
            base.FadeBoll();
            this.xOwner.xTransform.SetBoth(this.xPlayerOwner.xTransform.v2Pos + new Vector2(0f, 0f));
            this.xOwner.xRenderComponent.fVirtualHeight = this.xPlayerOwner.xRenderComponent.fVirtualHeight;
            this.xOwner.xCollisionComponent.ChangeColliderLayer(this.xPlayerOwner.xCollisionComponent.ibitCurrentColliderLayer);
            this.iNextHardUpdate = 0;
            this.xOwner.xRenderComponent.SwitchAnimation(xPlayerOwner.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
            this.v2RandMoveDir = Vector2.Zero;
            base.SendClientInstruction(0, new float[0]);
        }

        /// <summary>
        /// Moves only while the rendered frame of the current animation is in the 1 to 5 range
        /// checked by Utility.IsWithinRange. For example, at speed 2 with a unit direction, each
        /// such update moves it 2 units.
        /// </summary>
        public void Move(Vector2 v2MoveDir)
        {
            int iRenderedFrame = this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
            if (Utility.IsWithinRange(iRenderedFrame, 1, 5))
            {
                this.xOwner.xTransform.v2Pos += v2MoveDir * this.xOwner.xBaseStats.fMovementSpeed;
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (!this.bInited)
            {
                this.bInited = true;
                base.bAggro = true;
            }
            // Keeps applying the last chosen direction until the decision timer runs out or the
            // animation stops being move-cancellable.
            if (this.v2RandMoveDir != Vector2.Zero && this.iNextHardUpdate > 0 && this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                this.Move(this.v2RandMoveDir);
            }
            if (this.v2LastPos == Vector2.Zero)
            {
                this.v2LastPos = this.xOwner.xTransform.v2Pos;
            }
            this.iCounter++;
            this.iNextHardUpdate--;
            if (this.bEquipped)
            {
                // Every 5 updates, while following, moving less than 6 units since the last check
                // counts as stuck. Thirty such checks in a row, about 150 updates, teleport the
                // pet to its owner.
                if (this.iCounter % 5 == 0)
                {
                    if (this.bFollow)
                    {
                        if ((double)Vector2.Distance(this.v2LastPos, this.xOwner.xTransform.v2Pos) < 6.0)
                        {
                            this.iStuckCounter++;
                            if (this.iStuckCounter >= 30)
                            {
                                this.TeleportToOwner();
                            }
                        }
                        else
                        {
                            this.iStuckCounter = 0;
                        }
                    }
                    this.v2LastPos = this.xOwner.xTransform.v2Pos;
                }
                // Decides again every 33 updates. Over 500 units away it teleports. Over 40 units
                // away, or while the current animation is still playing, it heads for the owner.
                // Otherwise it stops and clears the stuck count.
                if (this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && this.iNextHardUpdate <= 0)
                {
                    this.iNextHardUpdate = 33;
                    float fClosestDistance = 50000f;
                    WorldActor pclosestPlayer = this.xPlayerOwner;
                    fClosestDistance = Vector2.Distance(pclosestPlayer.xTransform.v2Pos, this.xOwner.xTransform.v2Pos);
                    if (pclosestPlayer != null)
                    {
                        this.xPlayerLockedOnto = pclosestPlayer;
                        this.SetSpeedBasedOnDistance(fClosestDistance);
                        if ((double)fClosestDistance > 500.0)
                        {
                            this.TeleportToOwner();
                        }
                        else if ((double)fClosestDistance > 40.0 || !this.xOwner.xRenderComponent.GetCurrentAnimation().bAtEnd)
                        {
                            this.iNextHardUpdate = 33;
                            this.v2RandMoveDir = pclosestPlayer.xTransform.v2Pos - this.xOwner.xTransform.v2Pos;
                            // A zero vector falls back to (1, 0) because a zero vector cannot be
                            // normalized into a direction.
                            if (this.v2RandMoveDir == Vector2.Zero)
                            {
                                this.v2RandMoveDir = new Vector2(1f, 0f);
                            }
                            this.v2RandMoveDir.Normalize();
                            byte xDirection = Utility.ConvertV2DirectionToClosestAnimationDirection(this.v2RandMoveDir);
                            this.xOwner.xRenderComponent.SwitchAnimation(xDirection, Animation.CancelOptions.RestartIfPlaying);
                            this.bFollow = true;
                        }
                        else
                        {
                            this.iNextHardUpdate = 33;
                            this.v2RandMoveDir = Vector2.Zero;
                            this.xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection, Animation.CancelOptions.RestartIfPlaying);
                            this.bFollow = false;
                            this.iStuckCounter = 0;
                        }
                    }
                }
            }
            else if (this.iNextHardUpdate <= 0)
            {
                this.iNextHardUpdate = 20;
                Random xrand2 = Program.GetTheGame().randomInLogic;
                float fClosestDistance2 = 50000f;
                // With distance 50000 and the pet unequipped, this always sets speed 1.4.
                this.SetSpeedBasedOnDistance(fClosestDistance2);
                // With probability 2 in 3, picks a random direction from the square [-1, 1] in
                // each axis and follows it for 33 updates.
                if (xrand2.Next(3) < 2)
                {
                    this.iNextHardUpdate = 33;
                    this.v2RandMoveDir = new Vector2(-1f + 2f * (float)xrand2.NextDouble(), -1f + 2f * (float)xrand2.NextDouble());
                    if (this.v2RandMoveDir == Vector2.Zero)
                    {
                        this.v2RandMoveDir = new Vector2(1f, 0f);
                    }
                    this.v2RandMoveDir.Normalize();
                    byte xDirection2 = Utility.ConvertV2DirectionToClosestAnimationDirection(this.v2RandMoveDir);
                    this.xOwner.xRenderComponent.SwitchAnimation(xDirection2, Animation.CancelOptions.RestartIfPlaying);
                    this.bFollow = true;
                }
                else
                {
                    // Otherwise idles for 40, 80, 120 or 160 updates, since Next(4) returns 0 to
                    // 3.
                    this.iNextHardUpdate = xrand2.Next(4) * 40 + 40;
                    this.v2RandMoveDir = Vector2.Zero;
                    this.bFollow = false;
                    this.iStuckCounter = 0;
                }
            }
            this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
        }

        /// <summary>
        /// Only the non-client side computes the death push. It points from the killer's owner
        /// toward the pet and is scaled by the attack's damage modifier, capped at 1.5. For
        /// example, a modifier of 2 gives a push of length 1.5.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2DieDir = Vector2.Normalize(this.xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fKnockbackPower = xKillingAP.xStats.fDamageModifier;
                if ((double)fKnockbackPower > 1.5)
                {
                    fKnockbackPower = 1.5f;
                }
                v2DieDir *= fKnockbackPower;
                this.SendClientInstruction(2, new float[]
                {
                    v2DieDir.X,
                    v2DieDir.Y
                });
            }
        }

        /// <summary>
        /// The base class handles the instruction first; ID 0 then repeats the server's teleport on
        /// the client.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);
            if (byInstructionID == 0)
            {
                this.TeleportToOwner();
            }
        }

        public override void OnGenericOutsideInstruction(int iID)
        {
        }
    }
}

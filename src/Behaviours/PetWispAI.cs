/*
 * Moves a pet that floats around its player owner. Off-client, while idle, the pet counts down,
 * picks a point, and sends the move to clients as instruction 1. A move interpolates position,
 * render Y offset and virtual height from origin to target over iMovetime frames; clients replay
 * it locally from the same parameters. When the equipped pet is 400 or more units from the player,
 * it is snapped beside the player instead, sent as instruction 0. Origin, target, both offset and
 * height pairs, iMovetime and iCounter must all be set before switching to Moving, because
 * OnUpdate lerps from them every frame.
 */
using Microsoft.Xna.Framework;
using SoG; 

namespace Behaviours
{
    public class PetWispAI : PetAI
    {
        /// <summary>
        /// Frames since the current move began; divided by iMovetime it gives the lerp fraction.
        /// </summary>
        int iCounter = 0;
        int iMovetime = 10;

        int iNextHardUpdate = 0;
        private float fYOffset_Origin = -15f;
        private float fYOffset_Target = -15f;
        Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// Idle frames left before the next move is chosen; it only counts down while Chillin.
        /// </summary>
        int iTimeUntilNextMove = 60;

        Vector2 v2MoveOrigin;
        Vector2 v2MoveTarget;

        bool bInited = false;

        private float fVirtualHeight_Origin;
        private float fVirtualHeight_Target;

        /// <summary>
        /// Optional shadow whose alpha follows the pet's alpha every update; it is unregistered on
        /// removal.
        /// </summary>
        public StaticRenderComponent xShadowLol;

        int iHoldYourHorses = 0;

        public BallSparkAction enCurrentAction;

        bool bGonnaDie = false;

        /// <summary>
        /// Chillin waits for iTimeUntilNextMove to run out; Moving interpolates toward v2MoveTarget
        /// until iCounter reaches iMovetime.
        /// </summary>
        public enum BallSparkAction
        {
            Chillin,
            Moving,
        }

        public PetWispAI(SoG.Enemy xEnemy)
        {
            this.xOwner = xEnemy;
        }

        public override void OnCreation()
        {
        }

        public override void OnClientUpdate()
        {
            this.OnUpdate();
        }

        /// <summary>
        /// Unequipped pets get a fixed 1.6. Otherwise strict distance bands apply: 170 falls in the
        /// &gt;160 band for speed 3, exactly 200 also gives 3, 90 gives 1.5, and 80 or less gives
        /// 1.
        /// </summary>
        public void SetSpeedBasedOnDistance(float fDistance)
        {
            if (!this.bEquipped)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 1.6f;
                return;
            }
            if (fDistance > 200f)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 4f;
                return;
            }
            if (fDistance > 160f)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 3f;
                return;
            }
            if (fDistance > 120f)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 2f;
                return;
            }
            if (fDistance > 80f)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 1.5f;
                return;
            }
            this.xOwner.xBaseStats.fMovementSpeed = 1f;
        }


        public void TeleportToOwner()
        {
            bool bShining = this.xOwner.xRenderComponent.fAlpha == 1.0f;

            FadeBoll();

            // Puts the pet at the player's position plus (0, 5), then copies the player's virtual
            // height and collider layer so both share a layer.
            this.xOwner.xTransform.SetBoth( this.xPlayerOwner.xTransform.v2Pos + new Microsoft.Xna.Framework.Vector2(0.0f, 5f));

            this.xOwner.xRenderComponent.fVirtualHeight = this.xPlayerOwner.xRenderComponent.fVirtualHeight;
            this.xOwner.xCollisionComponent.ChangeColliderLayer(this.xPlayerOwner.xCollisionComponent.ibitCurrentColliderLayer);

            this.iNextHardUpdate = 0;
            // Picks animation 0 or 1 at random, and does nothing if it is already playing.
            xOwner.xRenderComponent.SwitchAnimation((ushort)CAS.RandomInVisual.Next(2), Animation.CancelOptions.IgnoreIfPlaying);

            this.v2RandMoveDir = Vector2.Zero;
            this.enCurrentAction = PetWispAI.BallSparkAction.Chillin;
            // Clients run this same method when they receive instruction 0.
            SendClientInstruction(0);
        }

        /// <summary>
        /// Instruction 1 carries afParams in the order target X, target Y, target Y offset, target
        /// virtual height and duration in frames. The origin values are read from this instance's
        /// current state, so the lerp starts wherever the pet is drawn now.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);
            if (byInstructionID == 0)
            {
                this.TeleportToOwner();
            }
            else if (byInstructionID == 1)
            {
                this.v2MoveTarget = new Vector2(afParams[0], afParams[1]);
                this.v2MoveOrigin = this.xOwner.xTransform.v2Pos;
                fYOffset_Origin = xOwner.xRenderComponent.v2OffsetRenderPos.Y;
                fYOffset_Target = afParams[2];
                this.fVirtualHeight_Origin = this.xOwner.xRenderComponent.fVirtualHeight;
                this.fVirtualHeight_Target = afParams[3];

                // Duration arrives as a float and is truncated to whole frames.
                this.iMovetime = (int)afParams[4];

                this.enCurrentAction = PetWispAI.BallSparkAction.Moving;

                iCounter = 0;

                // Animation 0 when the target lies to the right; animation 1 for leftward or
                // purely vertical moves.
                if (this.v2MoveOrigin.X < this.v2MoveTarget.X)
                    this.xOwner.xRenderComponent.SwitchAnimation(0);
                else
                    this.xOwner.xRenderComponent.SwitchAnimation(1);
            }
        }

        public override void OnUpdate()
        {
            if (this.xOwner.bToBeDestroyed)
                return;

            base.OnUpdate();

            // Incremented before the lerp, so the first Moving frame after a reset to 0 already
            // uses 1/iMovetime.
            this.iCounter++;

            if (xShadowLol != null)
                xShadowLol.fAlpha = this.xOwner.xRenderComponent.fAlpha;

            if (this.enCurrentAction == PetWispAI.BallSparkAction.Moving)
            {
                // With iMovetime 20, frame 5 gives 0.25. Frame 20 gives 1.0, places the pet
                // exactly on the target, and ends the move below.
                float iPercentage = (iCounter / (float)this.iMovetime);

                this.xOwner.xTransform.v2Pos = Microsoft.Xna.Framework.Vector2.Lerp(this.v2MoveOrigin, this.v2MoveTarget, iPercentage);
                this.xOwner.xRenderComponent.v2OffsetRenderPos.Y = Microsoft.Xna.Framework.MathHelper.Lerp(fYOffset_Origin, fYOffset_Target, iPercentage);
                this.xOwner.xRenderComponent.fVirtualHeight = Microsoft.Xna.Framework.MathHelper.Lerp(fVirtualHeight_Origin, fVirtualHeight_Target, iPercentage);
                this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;

                if (this.iCounter >= this.iMovetime)
                    this.enCurrentAction = PetWispAI.BallSparkAction.Chillin;
            }
            else
            {
                // Clients stop here; they only start moves when the server sends instructions.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;

                if (this.bEquipped)
                {
                    // The equipped pet's movement colliders are switched off every frame while it
                    // follows the player.
                    this.xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Movement);

                    if (this.enCurrentAction == PetWispAI.BallSparkAction.Chillin)
                    {
                        #region IdleFlutter
                        this.iTimeUntilNextMove--;
                        if (this.iTimeUntilNextMove <= 0)
                        {
                            // Measured before the move is planned; it decides between flying and
                            // teleporting.
                            float fDistanceFromOwner = Vector2.Distance(this.xOwner.xTransform.v2Pos, this.xPlayerOwner.xTransform.v2Pos);

                            Vector2 v2NewTarget;
                            int iSafetyCheck = 0;
                            //Find new location
                            while (true)
                            {
                                // The candidate lies in a random direction 12 to 42 units from the
                                // player. It is retried while it overlaps static collision (radius
                                // 10, player's layer). The counter is only tested after a failed
                                // check, so at most 21 candidates are drawn and the last one is
                                // kept even if it collides.
                                v2NewTarget = this.xPlayerOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (12f + (float)CAS.RandomInVisual.NextDouble() * 30f);
                                if (!Program.game._CollisionMaster_CheckVsStatic(v2NewTarget, 10f, this.xPlayerOwner.xCollisionComponent.ibitCurrentColliderLayer) || iSafetyCheck++ >= 20)
                                    break;
                            }

                            //If too far away - blink teleport to location
                            if (fDistanceFromOwner < 400f)
                            {
                                this.v2MoveTarget = v2NewTarget;
                                this.v2MoveOrigin = this.xOwner.xTransform.v2Pos;
                                // Target render offset is a random value from -5 to -19.
                                float fYOffset = -(5+CAS.RandomInVisual.Next(15));
                                fYOffset_Origin = xOwner.xRenderComponent.v2OffsetRenderPos.Y;
                                fYOffset_Target = fYOffset;
                                this.fVirtualHeight_Origin = this.xOwner.xRenderComponent.fVirtualHeight;
                                this.fVirtualHeight_Target = this.xPlayerOwner.xRenderComponent.fVirtualHeight;
                                // The duration grows with distance. A 40-unit hop takes 4 +
                                // (0..11) + 10, so 14 to 25 frames.
                                this.iMovetime = 4 + CAS.RandomInVisual.Next(12) + (int)(Vector2.Distance(this.v2MoveTarget, this.v2MoveOrigin) / 4f);
                                // The next pause of 40 to 99 frames starts counting only after
                                // this move returns to Chillin.
                                this.iTimeUntilNextMove = 40 + CAS.RandomInVisual.Next(60);
                                this.enCurrentAction = PetWispAI.BallSparkAction.Moving;
                                this.iCounter = 0;

                                if (this.v2MoveOrigin.X < this.v2MoveTarget.X)
                                    this.xOwner.xRenderComponent.SwitchAnimation(0);
                                else
                                    this.xOwner.xRenderComponent.SwitchAnimation(1);

                                // The duration is sent as a float and truncated back to an int by
                                // the receiver.
                                SendClientInstruction(1, new float[] { this.v2MoveTarget.X, this.v2MoveTarget.Y, fYOffset, this.fVirtualHeight_Target, this.iMovetime });
                            }
                            else
                            {
                                this.TeleportToOwner();
                            }
                            
                        }
                    }
                    #endregion
                }
                else
                {
                    #region IdleBroken
                    if (this.enCurrentAction == PetWispAI.BallSparkAction.Chillin)
                    {
                        this.iTimeUntilNextMove--;
                        // This check uses <= 0, so a value already below zero still starts a
                        // move; a teleport sets it to Chillin without resetting it.
                        if (this.iTimeUntilNextMove <= 0)
                        {
                            
                            // Unequipped, the pet drifts 12 to 32 units from its own position. The
                            // raycast shortens the step to the last point before static collision.
                            Vector2 v2NewTarget = this.xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (12f + (float)CAS.RandomInVisual.NextDouble() * 20f);
                            v2NewTarget = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(this.xOwner.xTransform.v2Pos, v2NewTarget, 8f, 8, this.xOwner.xCollisionComponent.ibitCurrentColliderLayer); 
                            this.v2MoveTarget = v2NewTarget;
                            this.v2MoveOrigin = this.xOwner.xTransform.v2Pos;
                            float fYOffset = -(5 + CAS.RandomInVisual.Next(15));
                            fYOffset_Origin = xOwner.xRenderComponent.v2OffsetRenderPos.Y;
                            fYOffset_Target = fYOffset;
                            fVirtualHeight_Origin = this.xOwner.xRenderComponent.fVirtualHeight;
                            // The target height still follows the player's virtual height, not the
                            // pet's own.
                            fVirtualHeight_Target = this.xPlayerOwner.xRenderComponent.fVirtualHeight;
                            this.iMovetime = 4 + CAS.RandomInVisual.Next(12) + (int)(Vector2.Distance(this.v2MoveTarget, this.v2MoveOrigin) / 4f);
                            this.iTimeUntilNextMove = 40 + CAS.RandomInVisual.Next(60);
                            this.enCurrentAction = PetWispAI.BallSparkAction.Moving;
                            this.iCounter = 0;

                            if (this.v2MoveOrigin.X < this.v2MoveTarget.X)
                                this.xOwner.xRenderComponent.SwitchAnimation(0);
                            else
                                this.xOwner.xRenderComponent.SwitchAnimation(1);

                            SendClientInstruction(1, new float[] { this.v2MoveTarget.X, this.v2MoveTarget.Y, fYOffset, this.fVirtualHeight_Target, this.iMovetime});
                        }
                        #endregion
                    }
                }
            }
            // Reached on non-client frames and on every Moving frame, so the server position
            // always matches the drawn position.
            this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
        }

        public override void OnRemoval()
        {
            if (xShadowLol != null)
                xShadowLol.Unregister();
        }

    }
}

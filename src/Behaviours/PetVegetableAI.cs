/*
 * Drives a pet that moves in hops tied to its animation. Decisions happen only when an animation
 * event with first value 1 sets bWaitingForAction. Each decision chooses, for an equipped pet, to
 * teleport, hop toward the owner or stand; an unequipped pet hops in a random direction or stands.
 * Between decisions, OnUpdate moves the pet along v2RandMoveDir only on later animation frames,
 * through Move. Teleports are mirrored to clients with instruction 0.
 */
using System;
using SoG;
using Microsoft.Xna.Framework;
using static SoG.PathFindingSystem;

namespace Behaviours
{
    public class PetVegetableAI : PetAI
    {
        private int iCounter;
        private int iNextHardUpdate;

        private bool bInited;

        public float fFurthestAllowedDistance = 125f;

        bool bSpeedBoost;

        private float fAttackDistance = 30f;

        public bool bGonnaDie;

        public float fDeathSpeed = 1f;

        /// <summary>
        /// Grows by 10 per stuck sample, so three consecutive samples reach the teleport limit of
        /// 30.
        /// </summary>
        public int iStuckCounter;

        private Vector2 v2RandMoveDir = Vector2.Zero;
        private Vector2 v2LastHitDir = new Vector2(0f, -1f);
        public Vector2 v2LastPos = Vector2.Zero;

        /// <summary>
        /// Starts true so the first update makes a decision; animation callbacks set it again for
        /// each later hop.
        /// </summary>
        public bool bWaitingForAction = true;

        public PetVegetableAI(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
        }

        public override void OnClientUpdate()
        {
            float fDistance = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerOwner.xTransform.v2Pos);
            this.SetSpeedBasedOnDistance(fDistance);
            base.OnClientUpdate();
        }

        /// <summary>
        /// Speed tiers by distance, faster than the chicken's. Unequipped always uses 1.4. Example:
        /// a distance of 130 is over 120, giving 3.2.
        /// </summary>
        public void SetSpeedBasedOnDistance(float fDistance)
        {
            if (bEquipped == false)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 1.4f;
                return;
            }
            if (fDistance > 200f)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 4.5f;
            }
            else if (fDistance > 160f)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 3.9f;
            }
            else if (fDistance > 120f)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 3.2f;
            }
            else if (fDistance > 80f)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 2.4f;
            }
            else
            {
                this.xOwner.xBaseStats.fMovementSpeed = 1.7f;
            }


        }

        public void TeleportToOwner()
        {
            // Resets stuck state, fades in from transparent, and places the pet exactly on the
            // owner with matching height and collider layer.
            this.iStuckCounter = 0;
            float fAlpha = this.xOwner.xRenderComponent.fAlpha;
            this.FadeBoll();
            xOwner.xTransform.SetBoth(xPlayerOwner.xTransform.v2Pos + new Vector2(0f, 0));
            this.xOwner.xRenderComponent.fVirtualHeight = this.xPlayerOwner.xRenderComponent.fVirtualHeight;
            xOwner.xCollisionComponent.ChangeColliderLayer(xPlayerOwner.xCollisionComponent.ibitCurrentColliderLayer);
            this.iNextHardUpdate = 0;

            // Restarts the animation matching the owner's facing so the next hop cycle begins
            // cleanly; instruction 0 tells clients to teleport too.
            this.xOwner.xRenderComponent.SwitchAnimation(xPlayerOwner.byAnimationDirection, Animation.CancelOptions.RestartIfPlaying);
            this.v2RandMoveDir = Vector2.Zero;
            this.SendClientInstruction(0);
        }

        public void Move(Vector2 v2MoveDir)
        {
            // Applies a step only from rendered frame 3 on, so the start of each hop stays in
            // place.
            int i = this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
            if (i >= 3)
            {
                this.xOwner.xTransform.v2Pos += v2MoveDir * this.xOwner.xBaseStats.fMovementSpeed;
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // An event value of 1 marks the point in the animation where the next decision may be
            // made.
            if (xIns.xEvent.afAlterableValues[0] == 1f)
            {
                this.bWaitingForAction = true;
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (!this.bInited)
            {
                this.bInited = true;
                this.bAggro = true;
            }

            if (this.bWaitingForAction)
            {
                // Cleared so only one decision is made per animation event.
                this.bWaitingForAction = false;
                

                if (this.bEquipped)
                {

                    // The stuck sample runs only on decision ticks where the counter is a multiple
                    // of 5. Moving under 6 units since the last sample counts as stuck.
                    if (this.iCounter % 5 == 0)
                    {
                        if (bFollow)
                        {
                            if(Vector2.Distance(this.v2LastPos, this.xOwner.xTransform.v2Pos) < 6){
                                
                                this.iStuckCounter+=10;
                                if (this.iStuckCounter >= 30)
                                {
                                    TeleportToOwner();
                                }
                            }
                            else{
                                this.iStuckCounter = 0;
                            }
                        }
                        this.v2LastPos = this.xOwner.xTransform.v2Pos;
                    }
                    this.iNextHardUpdate = 33;
                    
                    Game1 xGame = Program.GetTheGame();
                    System.Random xLogicRandom = Program.GetTheGame().randomInLogic;
                    Rectangle recBounds = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;


                    float fClosestDistanceSquared = 50000f;
                    WorldActor xTarget = this.xPlayerOwner;

                    fClosestDistanceSquared = Vector2.Distance(xTarget.xTransform.v2Pos, this.xOwner.xTransform.v2Pos);
                    if (xTarget != null)
                    {
                        this.xPlayerLockedOnto = xTarget;
                        
                        

                        // The speed tier is refreshed every decision from the plain distance to
                        // the owner.
                        this.SetSpeedBasedOnDistance(fClosestDistanceSquared);
                        // Over 500 units the pet teleports; over 40 it hops toward the owner;
                        // otherwise it stands.
                        if (fClosestDistanceSquared > 500f)
                        {
                            TeleportToOwner();
                        }
                        else if (fClosestDistanceSquared > 40f)
                        {
                            this.iNextHardUpdate = 33;
                            v2RandMoveDir = xTarget.xTransform.v2Pos - this.xOwner.xTransform.v2Pos;
                            if (v2RandMoveDir == Vector2.Zero) { v2RandMoveDir = new Vector2(1f, 0f); }
                            v2RandMoveDir.Normalize();
                            // Picks the animation direction closest to the move vector and
                            // restarts it, beginning a new hop.
                            byte eg = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);
                            this.xOwner.xRenderComponent.SwitchAnimation(eg, Animation.CancelOptions.RestartIfPlaying);
                            this.bFollow = true;
                        }
                        else
                        {
                            this.iNextHardUpdate = 33;
                            this.v2RandMoveDir = Vector2.Zero;
                            // Standing restarts the current facing, so a later animation event
                            // still arrives to trigger the next decision.
                            this.xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection, Animation.CancelOptions.RestartIfPlaying);
                            bFollow = false;
                            this.iStuckCounter = 0;
                        }


                    }

                }
                else
                {
                    this.bWaitingForAction = false;
                    this.iNextHardUpdate = 20;
                    
                    Game1 xGame = Program.GetTheGame();
                    System.Random xLogicRandom = Program.GetTheGame().randomInLogic;
                    Rectangle recBounds = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;

                    float fClosestDistanceSquared = 50000f;

                    // Called with a large value, but an unequipped pet always gets the 1.4 tier.
                    this.SetSpeedBasedOnDistance(fClosestDistanceSquared);

                    // Two in three decisions hop in a random direction; the zero check guards
                    // normalization.
                    if (xLogicRandom.Next(3) < 2)
                    {
                        this.iNextHardUpdate = 33;
                        v2RandMoveDir = new Vector2(-1f + (2f * ((float)xLogicRandom.NextDouble())), -1f + (2f * ((float)xLogicRandom.NextDouble()))) ;
                        if (v2RandMoveDir == Vector2.Zero) { v2RandMoveDir = new Vector2(1f, 0f); }
                        v2RandMoveDir.Normalize();
                        byte eg = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);
                        this.xOwner.xRenderComponent.SwitchAnimation(eg, Animation.CancelOptions.RestartIfPlaying);
                        this.bFollow = true;
                    }
                    else
                    {
                        // Otherwise rest, with iNextHardUpdate set to 40, 80, 120 or 160 ticks,
                        // and restart the current animation.
                        this.iNextHardUpdate = xLogicRandom.Next(4) * 40 + 40;
                        this.v2RandMoveDir = Vector2.Zero;
                        this.xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.iActiveAnimation, Animation.CancelOptions.RestartIfPlaying);
                        bFollow = false;
                        this.iStuckCounter = 0;
                    }

                }

                

                
            }

            // Steps begin at rendered frame 2 here, but Move itself waits for frame 3.
            if (this.v2RandMoveDir != Vector2.Zero && this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 2)
            {
                this.Move(v2RandMoveDir);
            }
            if (this.v2LastPos == Vector2.Zero)
            {
                this.v2LastPos = this.xOwner.xTransform.v2Pos;
            }
            this.iCounter++;
            this.iNextHardUpdate--;
            // Keeps the network server position equal to the simulated position each tick.
            this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
        }

       

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {

            // Non-clients compute knockback away from the killer, scaled by the damage modifier
            // capped at 1.5, and send it as instruction 2.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2Dir = Vector2.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fPower = xKillingAP.xStats.fDamageModifier;
                if (fPower > 1.5f) { fPower = 1.5f; }
                v2Dir *= fPower;
                this.SendClientInstruction(2, v2Dir.X, v2Dir.Y);
            }
            
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // The base handles removal instruction 100; instruction 0 teleports to the owner.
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

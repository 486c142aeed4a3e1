/*
 * Controls a pet bird that follows its player owner. Client updates scale its movement speed by
 * distance to the owner. OnUpdate only runs the idle blink and chirp animation state machine and
 * keeps the server position in step. Teleport, aggro and death start on the server and are
 * repeated on clients through instruction IDs 0, 1 and 2. Once Kill has set bGonnaDie, later Kill
 * calls and incoming hits do nothing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
    ///**************************************************************************///
    /// PetFluffyFeathersAI : 
    /// 
    /// fluffy...
    /// 
    /// 
    /// 
    ///**************************************************************************///
    public class PetFluffyFeathersAI : PetAI
    {
        /// <summary>
        /// iNextHardUpdate is reset to 0 by teleports and hits and pushed to 20000 by Kill.
        /// </summary>
        int iCounter = 0, iNextHardUpdate = 0;            // Frames since last update

        bool bInited = false;

        // Speed boost
        bool bSpeedBoost = false;
        public Vector2 v2AmbientWantDirection = Vector2.Zero;
        public Vector2 v2AmbientTravelDirection = Vector2.Zero;
        /// <summary>
        /// MakeAggro raises this to 600.
        /// </summary>
        public float fFurthestAllowedDistance = 125f;
        public float fMaxVelocityAtDistance = 120f;
        public float fDistanceAtMove = 15f;
        float fAttackDistance = 30f;

        // chill
        //
        //////////
        bool bChill = false;

        // DEATH
        /////////
        public bool bGonnaDie = false;

        // Going down
        /////////
        public float fDeathSpeed = 1f;
        Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Each hit replaces this with the unit vector pointing away from the attacker.
        /// </summary>
        Vector2 v2LastHitDir = new Vector2(0, -1);

        // Non sequitur because lazy
        public Vector2 v2LastPos = Vector2.Zero;

        // Blinking and birdieness
        int iBirdieCounter = 0;
        /// <summary>
        /// States 10 and 11 form a two-step sequence; states below 5 allow random idle actions.
        /// iBlinksSinceDoubleBlink makes a double blink more likely the longer one has not
        /// happened.
        /// </summary>
        int iBirdieState = 0, iBlinksSinceDoubleBlink = 0;

        // Stuckiness
        public int iStuckCounter = 0;

        List<PathFindingSystem.PFNode> lxPath;
        bool bReachedNode = false;

        public PetFluffyFeathersAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
        }


        public override void OnClientUpdate()
        {
            float fDistFromOwner = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerOwner.xTransform.v2Pos);

            SetSpeedBasedOnDistance(fDistFromOwner);

            base.OnClientUpdate();
        }

        /// <summary>
        /// An unequipped pet walks at 1. An equipped pet's speed rises in steps with distance, and
        /// each bound is strict. For example, 170 gives 3.5, exactly 200 also gives 3.5, and 80 or
        /// less gives 2.
        /// </summary>
        public void SetSpeedBasedOnDistance(float fDistance)
        {
            if (!bEquipped)
            {
                xOwner.xBaseStats.fMovementSpeed = 1f;
                return;
            }

            if (fDistance > 200)
            {
                xOwner.xBaseStats.fMovementSpeed = 4f;
            }
            else if (fDistance > 160)
            {
                xOwner.xBaseStats.fMovementSpeed = 3.5f;
            }
            else if (fDistance > 120)
            {
                xOwner.xBaseStats.fMovementSpeed = 3f;
            }
            else if (fDistance > 80)
            {
                xOwner.xBaseStats.fMovementSpeed = 2.5f;
            }
            else
            {
                xOwner.xBaseStats.fMovementSpeed = 2f;
            }
        }

        public void TeleportToOwner()
        {
            iStuckCounter = 0;

            FadeBoll();
            // Places the pet 5 units below the owner and copies the owner's height and collider
            // layer, so both collide on the same layer.
            xOwner.xTransform.SetBoth(xPlayerOwner.xTransform.v2Pos + new Vector2(0, 5));
            xOwner.xRenderComponent.fVirtualHeight = xPlayerOwner.xRenderComponent.fVirtualHeight;
            xOwner.xCollisionComponent.ChangeColliderLayer(xPlayerOwner.xCollisionComponent.ibitCurrentColliderLayer);

            iNextHardUpdate = 0;
            // Faces the pet the same way as the owner by using the owner's direction as the
            // animation index.
            xOwner.xRenderComponent.SwitchAnimation(xPlayerOwner.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);

            SendClientInstruction(0);
        }
        public override void OnUpdate()
        {
            // Decremented on every frame, including in states 10 and 11, so it may already be due
            // when the state returns to 0.
            iBirdieCounter--;
            if (iBirdieState == 10)
            {
                // From animation 3, switch to 5. Once animation 0 is active, play 100 and move to
                // state 11, which waits for animation 0 to return before going back to idle.
                if (xOwner.xRenderComponent.iActiveAnimation == 3)
                {
                    xOwner.xRenderComponent.SwitchAnimation(5);
                }
                else if (xOwner.xRenderComponent.iActiveAnimation == 0)
                {
                    xOwner.xRenderComponent.SwitchAnimation(100);
                    iBirdieState = 11;
                }
            }
            else if (iBirdieState == 11)
            {
                if (xOwner.xRenderComponent.iActiveAnimation == 0)
                {
                    iBirdieState = 0;
                }
            }
            else if (iBirdieState < 5 && iBirdieCounter <= 0)
            {
                // Schedules the next idle action 40 to 99 frames later.
                iBirdieCounter = 40 + CAS.RandomInVisual.Next(60);

                // A double blink has a 1 in iBlinkDelay chance. With no blinks since the last
                // double the chance is 1/4, after one it is 1/3, and from three on Next(1) always
                // returns 0, so a double blink is guaranteed.
                int iBlinkDelay = 4 - iBlinksSinceDoubleBlink;
                if (iBlinkDelay <= 0)
                {
                    iBlinkDelay = 1;
                }

                // Five times in six something happens. Of those, one in four switches to animation
                // 2 or 5 and the rest blink.
                if (CAS.RandomInVisual.Next(6) != 0)
                {
                    if (CAS.RandomInVisual.Next(4) == 0)
                    {
                        if (xOwner.xRenderComponent.iActiveAnimation == 0)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(2);
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(5);
                        }
                    }
                    else
                    {
                        // A single blink is 1 from animation 0 and 4 otherwise; a double blink
                        // adds 10, giving 11 or 14.
                        ushort usWhichBlink = 0;
                        if (xOwner.xRenderComponent.iActiveAnimation == 0)
                        {
                            usWhichBlink = 1;
                        }
                        else
                        {
                            usWhichBlink = 4;
                        }

                        if (CAS.RandomInVisual.Next(iBlinkDelay) == 0)
                        {
                            usWhichBlink += 10;
                            iBlinksSinceDoubleBlink = 0;
                        }
                        else
                        {
                            iBlinksSinceDoubleBlink++;
                        }

                        xOwner.xRenderComponent.SwitchAnimation(usWhichBlink);
                    }
                }
            }

            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Only non-clients decide death. The fly direction points away from the killer, and
            // its length is the damage modifier capped at 1.5: a modifier of 2.0 gives length 1.5
            // and 0.5 gives 0.5.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2FlyDir = Vector2.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);

                float fDamageModifier = xKillingAP.xStats.fDamageModifier;
                if (fDamageModifier > 1.5f)
                {
                    fDamageModifier = 1.5f;
                }
                v2FlyDir *= fDamageModifier;

                Kill(v2FlyDir);

                // Clients receive the same vector as two floats and call Kill with it.
                SendClientInstruction(2, v2FlyDir.X, v2FlyDir.Y);
            }
        }

        public void Kill(Vector2 v2FlyDir)
        {
            if (bGonnaDie)
            {
                return;
            }
            
            Program.GetTheGame().xSoundSystem.PlayCue("Rabby_Death", xOwner, true, false);
            
            iNextHardUpdate = 20000;
            // A negative X plays 10002; zero or positive X plays 10003.
            if (v2FlyDir.X < 0)
            {
                xOwner.xRenderComponent.SwitchAnimation(10002, Animation.CancelOptions.IgnoreIfPlaying);
            }
            else
            {
                xOwner.xRenderComponent.SwitchAnimation(10003, Animation.CancelOptions.IgnoreIfPlaying);
            }

            // With combat colliders off and movement colliders set to Ghost, the dying pet can
            // neither be hit nor block anything. Turning off server sync afterwards lets each side
            // play out the flight from v2RandMoveDir locally.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

            v2RandMoveDir = v2FlyDir;
            xOwner.xAttackPhase.CancelPhase();
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;

            bGonnaDie = true;
        }
        public void MakeAggro()
        {
            bAggro = true;
            // Clients are told only on the first aggro. A client receiving instruction 1 sets
            // bSpeedBoost before calling MakeAggro, so it does not send the instruction back.
            if (!bSpeedBoost)
            {
                SendClientInstruction(1);
            }
            bSpeedBoost = true;
            xOwner.xBaseStats.fMovementSpeed = 1.8f;
            fFurthestAllowedDistance = 600;
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (bGonnaDie)
            {
                // lol no.
                return;
            }

            // The base handling runs first. The random wander is then cleared so the aggro
            // response replaces it.
            base.OnHitByAttack(xAtColData, xAtPhase);
            v2RandMoveDir = Vector2.Zero;
            iNextHardUpdate = 0;
            MakeAggro();

            v2LastHitDir = Vector2.Normalize(xOwner.xTransform.v2Pos - xAtPhase.xOwner.xTransform.v2Pos);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // The effect is skipped for shielded hits and when effects are off. Its transform is
            // attached to the owner of the passed stats, so it follows that entity 10 units up,
            // with this pet's height added.
            if (!xAtColData.bShielded)
            {
                if (Program.GetTheGame().bEffectsOn)
                {
                    IEffect xHitEffect = Program.GetTheGame()._EffectMaster_AddEffect(
                        new SortedAnimated(
                            xAtColData.v2PointOfImpact,
                            SortedAnimated.SortedAnimatedEffects._HitEffect_Bite3,
                            RenderMaster.SubRenderLayer.Unregistered,
                            Level.WorldRegion.NotLoaded
                        )
                    );
                    xHitEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xHitEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xHitEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // The base class sees every instruction before the IDs handled here.
            base.InstructionsFromServer(byInstructionID, afParams);
            if (byInstructionID == 0)
            {
                TeleportToOwner();
            }
            else if (byInstructionID == 1)
            {
                bSpeedBoost = true;
                MakeAggro();
            }
            else if (byInstructionID == 2)
            {
                Kill(new Vector2(afParams[0], afParams[1]));
            }
        }

        public override void OnGenericOutsideInstruction(int iID)
        {
        }
    }
}

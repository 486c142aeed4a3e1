/*
 * Drives a flying enemy each logic tick. OnUpdate first applies the stored move direction. It then
 * runs the shield-knockback, downed and delayed-attack countdowns, then the catch-mode approach,
 * and otherwise re-plans every few ticks. A re-plan picks the nearest target in aggro range, or a
 * taunt source, and circles it at a fixed radius. Once the circle timer runs out and the bee is
 * level with the target, it enters a left or right attack animation. A shielded attack
 * (OnAttackHit) knocks the bee back, downs it and tells clients to stop auto-switching to the hit
 * animation until an Up instruction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public class BeeAI : EnemyBehaviour
    {

        /// <summary>
        /// Radius for picking a target: 200 by default, 600 in rogue-like mode, 1000 after
        /// MakeAgressive, and at least 200 after a taunt.
        /// </summary>
        public float fAggroDistance = 200;

        /// <summary>
        /// An attack may start only when the distance to the target's believed position is between
        /// fMinAttackDistance (25) and this value (70). For example, 50 qualifies, while 20 or 80
        /// keep the bee circling.
        /// </summary>
        public float fFurthestAllowedDistance = 70;
        float fMinAttackDistance = 25;

        int iCounter;
        /// <summary>
        /// Ticks until the next re-plan. Each branch resets it: 5 while circling, 10 when idle, 45
        /// when wandering, 70–109 when heading back into bounds, and 40 during the catch approach.
        /// </summary>
        int iNextHardUpdate;


        /// <summary>
        /// Set on the first OnUpdate, so the random start animation and forced aggro happen once.
        /// </summary>
        bool bInited;

        Vector2 v2TargetPos = Vector2.Zero;
        /// <summary>
        /// Per-tick heading, scaled by movement speed and added to the position at the top of every
        /// OnUpdate, even during countdowns. Setting it to zero is what stops the bee.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// Sign of the circling step, +1 or -1, picked at random whenever a target is locked.
        /// </summary>
        int fRotDir = 1;
        /// <summary>
        /// Ticks the bee must keep circling before it may attack. Locking a target sets it to
        /// 60–289 if not already positive, a hit sets it to 180, and losing all targets zeroes it.
        /// </summary>
        int iWannaCircleBaby;

        /// <summary>
        /// Angle in radians of the bee's spot on the circle around the target. It advances by 0.15
        /// on each circling re-plan.
        /// </summary>
        float fCurrentRotation;

        /// <summary>
        /// Ticks of shield knockback; each tick moves the bee one step of its facing vector
        /// backwards.
        /// </summary>
        public int iShieldKnockLol;
        /// <summary>
        /// While positive, OnUpdate returns right after counting this down, and the count pauses
        /// while the bee is downed. At zero it rearms to 130 and enters attack animation 4, or 5
        /// when facing left.
        /// </summary>
        public int iCountDownThenAttack;
        /// <summary>
        /// Ticks the bee stays downed after a shielded attack. At zero the walk animation (12, or
        /// 13 facing left) returns and clients re-enable hit animations.
        /// </summary>
        public int iDowned;


        public BeeAI(SoG.Enemy xEnemy)
        {
            xOwner = xEnemy;

            // Rogue-like mode starts the aggro range at 600 instead of 200.
            if (SoG.Program.game.xStateMaster.enGameMode == SoG.StateMaster.GameModes.RogueLike)
                fAggroDistance = 600;

            
        }

        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }

        public override void ToBeCaught()
        {
            SoG.IEffect effect = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG.SortedAnimated(Vector2.Zero, SoG.SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            // Sharing the owner's transform makes the emote follow the bee, drawn 45 units above
            // it.
            effect.xRenderComponent.xTransform = xOwner.xTransform;
            effect.xRenderComponent.v2OffsetRenderPos.Y = -45;
        }

        public override void EndCatch()
        {
        }

        public override void OnTaunted(SoG.WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);

            // The taunter becomes the locked target at once, and the floor of 200 lets the
            // taunt-source range check in OnUpdate pass for a nearby taunter.
            xPlayerLockedOnto = xTauntSource;
            if (fAggroDistance < 200)
                fAggroDistance = 200;
          
        }

        public override void SpecialConditionsOnSpawn(float[] afValues)
        {
            // A first spawn value of exactly 1 starts animation 14, keeps that animation local to
            // this side and disables loot. The first OnUpdate then leaves animation 14 in place.
            if (afValues.Length > 0)
            {
                if (afValues[0] == 1)
                {

                    xOwner.xRenderComponent.SwitchAnimation(14, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                    xOwner.bSyncAnimationWithServer = false;

                    xOwner.bDropsAnyLoot = false;
                }
            } 

        }

        public override void OnUpdate()
        {

            if (!bInited)
            {
                // Picks one of animations 0–3 at random unless animation 14 is playing or a
                // delayed attack is pending.
                if (xOwner.xRenderComponent.iActiveAnimation != 14 && iCountDownThenAttack <= 0)
                    xOwner.xRenderComponent.SwitchAnimation((byte)SoG.Program.GetTheGame().randomInLogic.Next(4), SoG.Animation.CancelOptions.UseAnimationDefault);

                bAggro = true;
                bInited = true;
            }


            // Applied before any early return, so a leftover heading keeps moving the bee during
            // countdowns and the catch approach.
            if (v2RandMoveDir != Vector2.Zero)
                xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2RandMoveDir;

            if (iShieldKnockLol > 0)
            {
                iShieldKnockLol--;

                Vector2 v2 = SoG.Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
                xOwner.xTransform.v2Pos -= v2;

            }

            if (iDowned > 0)
            {
                iDowned--;

                ushort ushWalkAnim = 12;
                if (xOwner.byAnimationDirection == (byte)SoG.Utility.AnimationDirection.Left)
                    ushWalkAnim = 13;

                if (iDowned == 0)
                {
                    xOwner.xRenderComponent.SwitchAnimation(ushWalkAnim, SoG.Animation.CancelOptions.UseAnimationDefault);
                    SendClientInstruction((byte)Instructions.Up);
                    xOwner.bAutoSwitchToHitAnimation = true;
                }
            }

            if (iCountDownThenAttack > 0)
            {
                if(iDowned <= 0)
                    iCountDownThenAttack--;

                if (iCountDownThenAttack == 0)
                {

                    // Rearming before the attack makes the bee attack again every 130 ticks for as
                    // long as this branch keeps running.
                    iCountDownThenAttack = 130;
                    if(xOwner.byAnimationDirection != (byte)SoG.Utility.AnimationDirection.Left)
                        SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 4);

                    else
                        SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 5);

                }

                return;
            }

                // The enemy is being selected as a target, make sure it doesn't move:
            if (xCatchMode != null && iDowned == 0 && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                // Only the waiting-for-baited-enemy phase changes the heading here; other catch
                // phases leave it as it was.
                if (xCatchMode.enPhase == SoG.CatchMode.Phase.WaitingForBaitedEnemy)
                {
                    float fDist = 50000;
                    SoG.WorldActor xPlayer = xCatchMode.xView.xEntity;
                    Vector2 v2PlayerPos;
                    // The approach point sits 30 units on the bee's side of the player. For
                    // example, a player at x=100 and a bee at x=150 give a point at x=130.
                    if (xPlayer.xTransform.v2Pos.X >= xOwner.xTransform.v2Pos.X)
                        v2PlayerPos = xPlayer.xTransform.v2Pos - new Vector2(30, 0);
                    else
                        v2PlayerPos = xPlayer.xTransform.v2Pos + new Vector2(30, 0);
                        

                    fDist = Vector2.Distance(v2PlayerPos, xOwner.xTransform.v2Pos);
                    if (xPlayer != null)
                    {
                        // Arrival means less than one tick of movement remains. The bee then
                        // starts the mini-game, faces the player with animation 3 or 1, and stops.
                        if (fDist < xOwner.xBaseStats.fMovementSpeed)
                        {
                            xCatchMode.EnterMiniGame();
                            if (xPlayer.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X)
                                xOwner.xRenderComponent.SwitchAnimation(3, SoG.Animation.CancelOptions.UseAnimationDefault);
                            else
                                xOwner.xRenderComponent.SwitchAnimation(1, SoG.Animation.CancelOptions.UseAnimationDefault);

                            v2RandMoveDir = Vector2.Zero;
                        }
                        else
                        {
                            // Re-planning is not decremented in catch mode, so 40 ticks pass after
                            // catch mode ends before normal planning resumes.
                            iNextHardUpdate = 40;
                            v2RandMoveDir = v2PlayerPos - xOwner.xTransform.v2Pos;
                            v2RandMoveDir = v2RandMoveDir.SafeNormalized();

                            xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }
                }
                
                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;

                return;
            }

            // Normal code!~~
            
            iCounter++;

            iNextHardUpdate--;

            iWannaCircleBaby--;

            // Re-plans only when the current animation can be cancelled by movement and the timer
            // has run out.
            if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && iNextHardUpdate <= 0)
            {
                iNextHardUpdate = 10;

                SoG.Game1 game = SoG.Program.GetTheGame();
                Random random = SoG.Program.GetTheGame().randomInLogic;
                Rectangle recBounds = SoG.Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;

                float fDist = 50000;
                SoG.WorldActor xPlayer = null;


                if (bAggro)
                {
                    // The nearest target strictly inside fAggroDistance wins. Since fDist starts
                    // at 50000, the first target in range is always taken.
                    List<SoG.WorldActor> xTargetList = game._Enemy_GetTargetList(this, true);
                    float fCurrDist;

                    foreach (SoG.WorldActor xPossiblePlayer in xTargetList)
                    {
                        fCurrDist = Vector2.Distance(xPossiblePlayer.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                        if (fCurrDist < fAggroDistance && fCurrDist < fDist)
                        {
                            xPlayer = xPossiblePlayer;
                            fDist = fCurrDist;
                        }
                    }
                }


                // A taunt source within range overrides the nearest target.
                if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                {
                    xPlayer = xTauntSource;
                }



                if (xPlayer == null)
                {
                    // Dropping the lock and the circle timer means the next target found gets a
                    // fresh random circling time.
                    xPlayerLockedOnto = null;
                    iWannaCircleBaby = 0;
                }



                if (xPlayer != null)
                {
                    // Switches targets only when none is locked or the new one is more than 90
                    // units closer than the locked target's believed position. With the locked
                    // target at 200, a new one at 100 switches but one at 120 does not.
                    if (xPlayerLockedOnto == null || Vector2.Distance(xPlayer.xTransform.v2Pos, xOwner.xTransform.v2Pos) <
                        Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos) - 90)
                    {
                        xPlayerLockedOnto = xPlayer;

                        // A timer that is still positive, such as 180 after a hit, survives a
                        // target switch.
                        if (iWannaCircleBaby <= 0)
                            iWannaCircleBaby = 60 + random.Next(230);

                        fRotDir = 1;

                        if (random.Next(2) == 0)
                            fRotDir = -1;

                        Vector2 v2 = xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos;
                        v2.Normalize();

                        // Starts the circling angle from the direction to the target.
                        fCurrentRotation = (float)Math.Atan2(v2.X, -v2.Y);
                    }


                    bool bWasWaitingForBindingAttack = false;

                    float fPlayerDist = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos);

                    // Attack window: the circle timer has expired and the distance is between 25
                    // and 70.
                    if (iWannaCircleBaby <= 0 && fPlayerDist <= fFurthestAllowedDistance && fPlayerDist >= fMinAttackDistance)
                    {


                        // Requires the bee to be within 8 units vertically; the target's side on X
                        // then picks attack animation 4 (target to the right) or 5.
                        if (MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.GetBelievedPosition(0.4f).Y) < 8)
                        {


                            if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.GetBelievedPosition(0.4f).X)
                                SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 4);
                            else
                                SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 5);

                            bWasWaitingForBindingAttack = true;
                        }
                        {
                            v2RandMoveDir = Vector2.Zero;
                        }
                        // If the bee wasn't aligned, the circling step below still runs and
                        // overwrites this with 5. The zero only stands after an attack was
                        // entered.
                        iNextHardUpdate = 0;
                    }

                    if (!bWasWaitingForBindingAttack)
                    {

                        // With re-plans every 5 ticks, a full lap takes about 42 re-plans (2π /
                        // 0.15).
                        fCurrentRotation += fRotDir * 0.15f;

                        iNextHardUpdate = 5;

                        Vector2 v2 = xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos;
                        v2.Normalize();

                        // Facing follows the direction to the target, not the direction of travel
                        // around the circle.
                        byte byNewAnim = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(v2);
                        xOwner.xRenderComponent.SwitchAnimation(byNewAnim, SoG.Animation.CancelOptions.UseAnimationDefault);

                        float fXOffset = (float)Math.Cos(fCurrentRotation);
                        float fYOffset = (float)Math.Sin(fCurrentRotation);

                        float fCurrRadius = 62;

                        // Steers toward the point 62 units from the target at the current angle;
                        // an angle of 0 puts it 62 units to the right.
                        v2TargetPos = xPlayerLockedOnto.GetBelievedPosition(0.4f) + new Vector2(fXOffset * fCurrRadius, fYOffset * fCurrRadius);

                        v2RandMoveDir = v2TargetPos - xOwner.xTransform.v2Pos;
                        v2RandMoveDir.Normalize();
                    }


                }
                else if (!recBounds.Contains((int)xOwner.xTransform.v2Pos.X, (int)xOwner.xTransform.v2Pos.Y))
                {
                    // With no target and outside the level bounds, the bee heads for the bounds'
                    // center for 70–109 ticks.
                    iNextHardUpdate = 70 + random.Next(40);
                    v2RandMoveDir = new Vector2(recBounds.Center.X, recBounds.Center.Y) - xOwner.xTransform.v2Pos;
                    v2RandMoveDir.Normalize();

                    byte byNewAnim = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);
                    xOwner.xRenderComponent.SwitchAnimation(byNewAnim, SoG.Animation.CancelOptions.UseAnimationDefault);


                }
                else if(random.Next(20) == 1)
                {
                    iNextHardUpdate = 45;
                    // About 1 in 20 idle re-plans choose a random heading from the unit square,
                    // normalized, for 45 ticks.
                    v2RandMoveDir = new Vector2(-1 + (float)random.NextDouble() * 2, -1 + (float)random.NextDouble() * 2);
                    v2RandMoveDir.Normalize();
                    
                    byte byNewAnim = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);
                    xOwner.xRenderComponent.SwitchAnimation(byNewAnim, SoG.Animation.CancelOptions.UseAnimationDefault);

                }
                else if(random.Next(10) != 1)
                {
                    // 9 in 10 of the remaining re-plans stop the bee and replay its facing
                    // animation. The rest change nothing, so the next tick re-plans again.
                    iNextHardUpdate = 10;
                    v2RandMoveDir = Vector2.Zero;
                    xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection, SoG.Animation.CancelOptions.UseAnimationDefault);
                }
            }

            // Copies the local position into the server position at the end of each normal tick.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
        {

            // The event's first value selects the action: 0 makes the first hitbox non-flying, 1
            // makes it flying and fires the blocked-bee trigger, and 2 turns animation syncing
            // back on after the spawn setting.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                xOwner.xCollisionComponent.lxHitboxColliders[0].bIsFlying = false;

            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                xOwner.xCollisionComponent.lxHitboxColliders[0].bIsFlying = true;
                SoG.Program.GetTheGame()._Trigger_HandleTriggerEvent(SoG.FlagCodex.FlagID._BagTips_BlockedBee);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                xOwner.bSyncAnimationWithServer = true;
            }

        }

        /// <summary>
        /// Instruction bytes for clients, 0 and 1 by declaration order.
        /// </summary>
        enum Instructions : byte
        {
            Disable,
            Up,
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Clients mirror the server's downed state by toggling automatic hit animations.
            if (byInstructionID == (byte)Instructions.Disable)
            {
                xOwner.bAutoSwitchToHitAnimation = false;
            }
            else if (byInstructionID == (byte)Instructions.Up)
                xOwner.bAutoSwitchToHitAnimation = true;


        }

        public override void OnHitByAttack(SoG.AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            // A hit stops movement, forces aggro and makes the bee circle for 180 ticks before it
            // may attack.
            v2RandMoveDir = Vector2.Zero;
            bAggro = true;
            iWannaCircleBaby = 180;
        }

        public override void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
        {
            if (xAtColData.bShielded)
            {
                ushort ushAnimNew = 0;

                if(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection == (byte)SoG.Utility.AnimationDirection.Left)
                    ushAnimNew = 1;


                // Animation 8, or 9 when facing left.
                xOwner.xRenderComponent.SwitchAnimation((ushort)(ushAnimNew + 8), SoG.Animation.CancelOptions.UseAnimationDefault);

                iShieldKnockLol = 10;


                // Higher difficulty shortens the downed time: difficulty 0 gives 180 ticks and 2
                // gives 120. A perfect guard triples it, for example 120 to 360.
                iDowned = 180 - 30 * SoG.GameSessionData.iBaseDifficulty;

                if (xBaseStats.PerfectGuardDeflectionActive)
                    iDowned *= 3;
                xOwner.bAutoSwitchToHitAnimation = false;
                SendClientInstruction((byte)Instructions.Disable);

                SoG.Program.GetTheGame().xGameSessionData.henActiveFlags.Add(SoG.FlagCodex.FlagID._BagTips_BlockedBee);
            }

            
        }

    }
}

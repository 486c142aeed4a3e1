/*
 * Runs the player's per-frame upkeep. Update advances the frame counters, finishes a phasing move,
 * and drives one ledge move (a jump down takes precedence over a climb up). It then settles a
 * finished light shift, updates the spell charge, stats and catch mode, and counts down cooldown
 * dictionaries and timers, firing one-shot actions as some reach zero. UpdateJumpDown and
 * UpdateClimbUp share iJumpOrClimbProgress and both end in FinishJumpOrClimb, which resets that
 * counter, sets the collider layer and unlocks the player.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    public partial class PlayerEntity : WorldActor
    {
        /// <summary>
        /// The player's per-frame upkeep (movement is UpdatePosition's, the render component and
        /// attack phase are updated by the entity master): phasing, jumping down and climbing, the
        /// current spell charge, the base stats, the cooldowns and the timed counters.
        /// </summary>
        public override void Update()
        {
            // Both counters rise on every call, before any early state handling, so they count
            // every frame without exception.
            iFrameUpdates++;
            iTimeSinceLatestNetworkUpdate++;

            // iPhasing is -1 for exactly one frame after a phase completes and is reset to 0 here;
            // positive values count phasing frames. A phase started at 1 reaches 25 on its 25th
            // update, and only then is the player moved.
            if (iPhasing == -1)
            {
                iPhasing = 0;
            }
            else if (iPhasing > 0 && ++iPhasing >= 25)
            {
                // The local screen fade is black after 25 frames: the player is moved through.
                xTransform.SetBoth(xActivePhasingField.v2TargetPosition);
                // The push is cleared after the teleport so no movement queued before the move is
                // applied at the target.
                xTransform.v2SmoothPush = Vector2.Zero;
                iPhasing = -1;
                // The level callback receives the field before it is cleared on the next line, so
                // these two steps must stay in this order.
                Program.game._Level_OnPhasingComplete(Owner, xActivePhasingField);
                xActivePhasingField = null;
            }

            if (xJumpDown != null)
            {
                UpdateJumpDown();
            }
            else if (xClimbUp != null)
            {
                UpdateClimbUp();
            }

            // The light shift ends only once its reassemble effect is marked for destruction. The
            // player snaps to the light plate if one exists and is made fully opaque before
            // ExitLightShift(true) is called.
            if (xLightShiftReassembleEffect != null && xLightShiftReassembleEffect.bToBeDestroyed)
            {
                if (xLightPlate != null)
                {
                    xTransform.SetBoth(xLightPlate.xTransform.v2Pos);
                }
                xLightShiftReassembleEffect = null;
                xRenderComponent.fAlpha = 1f;
                byLightShiftDir = 4;
                ExitLightShift(true);
            }

            if (xCurrentSpellCharge != null)
            {
                xCurrentSpellCharge.Update();
            }
            xBaseStats.Update();
            // iInShield holds the facing direction while the shield is up and -1 otherwise; the
            // cast widens the byte direction to short.
            xBaseStats.iInShield = (short)(bShieldUp ? byAnimationDirection : -1);
            xRunningInShit.Update();
            if (xCatchMode != null)
            {
                xCatchMode.Update();
            }

            // Spell cooldowns and arbitrary keyed cooldowns share the same countdown, so both lose
            // one frame per update.
            TickCooldowns(deniSpellsOnCooldown);
            TickCooldowns(dsiArbitraryCooldowns);

            // Each counter is only decremented while positive, so it stops at zero and never goes
            // negative.
            if (iShowHealthCounter > 0) iShowHealthCounter--;
            if (iChickenFleeCounter > 0) iChickenFleeCounter--;
            if (iBlockTwilightTransitionsFor > 0) iBlockTwilightTransitionsFor--;
            if (iTakePhotoCooldown > 0) iTakePhotoCooldown--;
            if (iComboStarterActive > 0) iComboStarterActive--;
            if (iBowCooldown > 0) iBowCooldown--;
            if (iBuffNoticeMos > 0) iBuffNoticeMos--;
            if (iClientDrinkCooldown > 0) iClientDrinkCooldown--;
            if (iAttackBufferFrames > 0) iAttackBufferFrames--;
            if (iFakeHitInvincibility > 0) iFakeHitInvincibility--;
            if (iPostHitInvincibility > 0) iPostHitInvincibility--;
            if (iArrowQueryDelay > 0) iArrowQueryDelay--;
            if (iBarrierCastCooldown > 0) iBarrierCastCooldown--;
            if (iServerIgnoreInput > 0) iServerIgnoreInput--;
            if (iTriedToUseShiiduCooldown > 0) iTriedToUseShiiduCooldown--;

            // iBowCharge counts consecutive frames with the bow ready and falls back to 0 the
            // first frame it is not.
            if (bBowReady)
                iBowCharge++;
            else
                iBowCharge = 0;

            // The pattern "x > 0 && --x == 0" fires exactly once, on the frame a counter goes from
            // 1 to 0. Short-circuiting leaves a zero counter untouched. Here the normal animation
            // is restored unless the owner is dead.
            if (iChickenTransformCounter > 0 && --iChickenTransformCounter == 0 && !Owner.xViewStats.bIsDead)
            {
                xRenderComponent.SwitchAnimation(byAnimationDirection, Animation.CancelOptions.RestartIfPlaying);
            }
            if (iTryWandProjectileSpawnIn > 0 && --iTryWandProjectileSpawnIn == 0)
            {
                WeaponInfo xWeapon = Owner.xEquipment.xBufferWeapon;
                WeaponInfo.AutoAttackSpell enSpell = xWeapon.enAutoAttackSpell;
                // A weapon with no auto-attack spell falls back by category: TwoHanded gives
                // Generic2H, and every other category gives Generic1H.
                if (enSpell == WeaponInfo.AutoAttackSpell.None)
                {
                    enSpell = xWeapon.enWeaponCategory == WeaponInfo.WeaponCategory.TwoHanded ? WeaponInfo.AutoAttackSpell.Generic2H : WeaponInfo.AutoAttackSpell.Generic1H;
                }
                FireWandProjectile(xTransform.v2Pos, enSpell);
            }
            if (iCancelPerfectGuardIn > 0 && --iCancelPerfectGuardIn == 0)
            {
                xBaseStats.bPerfectGuard = false;
            }
            if (iSubsequentBlinkCastResetIn > 0 && --iSubsequentBlinkCastResetIn == 0)
            {
                iSubsequentBlinkCasts = 0;
            }
            if (iChargeBonusDuration > 0 && --iChargeBonusDuration == 0)
            {
                iChargeBonus = 0;
            }
            if (byShowATKBuffWornOff > 0 && --byShowATKBuffWornOff == 0)
            {
                _Spells_BuffATKInstance.ShowBuffExpiredNotice(Owner);
            }
            if (byShowDEFBuffWornOff > 0 && --byShowDEFBuffWornOff == 0)
            {
                _Spells_BuffDEFInstance.ShowBuffExpiredNotice(Owner);
            }
            if (byShowSPDBuffWornOff > 0 && --byShowSPDBuffWornOff == 0)
            {
                _Spells_BuffSPDInstance.ShowBuffExpiredNotice(Owner);
            }

            // The level-up and death flashes: the level-up notice reads the loop up to 50.
            if (iLevelUpEffectLoop > 0 && ++iLevelUpEffectLoop > 50)
            {
                iLevelUpEffectLoop = 0;
            }
            // The death loop clears the effect exactly when it reaches 10 and keeps counting up
            // afterwards, since nothing here resets it.
            if (iDeathLoop > 0 && ++iDeathLoop == 10)
            {
                xRenderComponent.ClearEffect();
            }
            if (iWhateverFlash > 0 && --iWhateverFlash == 0)
            {
                xRenderComponent.ClearEffect();
            }

            if (lxSmallGlows.Count > 0)
            {
                // The list is walked from the end so RemoveAt does not shift entries that are
                // still to be visited.
                for (int i = lxSmallGlows.Count - 1; i >= 0; i--)
                {
                    if (--lxSmallGlows[i].iTimeLeft <= 0)
                    {
                        lxSmallGlows.RemoveAt(i);
                    }
                }
                // The glow is switched off only on the frame the last entry expires; an already
                // empty list skips the whole block.
                if (lxSmallGlows.Count == 0)
                {
                    xRenderComponent.xGlow.bIsActive = false;
                }
            }
        }

        /// <summary>Counts each cooldown down one frame and drops those that ran out.</summary>
        private static void TickCooldowns<T>(Dictionary<T, Utility.CInt> dxiCooldowns)
        {
            // The early return avoids allocating the key list for an empty dictionary.
            if (dxiCooldowns.Count == 0)
                return;
            // Expired keys are gathered first because removing from a Dictionary while enumerating
            // it throws.
            List<T> lxDone = new List<T>();
            foreach (KeyValuePair<T, Utility.CInt> xPair in dxiCooldowns)
            {
                // The decrement changes the stored CInt object itself, so no write-back is needed;
                // an entry at 1 reaches 0 and is removed this frame.
                if (--xPair.Value.value <= 0)
                {
                    lxDone.Add(xPair.Key);
                }
            }
            foreach (T xKey in lxDone)
            {
                dxiCooldowns.Remove(xKey);
            }
        }

        /// <summary>
        /// A jump off a ledge: 28 frames of take-off (animation 85), then the fall toward the
        /// ledge's target Y; on landing the player takes the ledge's layer and height and is
        /// unlocked.
        /// </summary>
        private void UpdateJumpDown()
        {
            // Frames 1 to 28 are take-off only; the fall begins on frame 29, which also switches
            // to animation 86.
            iJumpOrClimbProgress++;
            if (iJumpOrClimbProgress <= 28)
                return;
            if (iJumpOrClimbProgress == 29 && !Owner.xViewStats.bIsDead)
            {
                xRenderComponent.SwitchAnimation(86, Animation.CancelOptions.IgnoreIfPlaying);
            }
            // A raised render offset sinks back by one unit per frame, capped at 0.
            if (xRenderComponent.v2OffsetRenderPos.Y < 0)
            {
                xRenderComponent.v2OffsetRenderPos.Y = Math.Min(0f, xRenderComponent.v2OffsetRenderPos.Y + 1f);
            }

            // The fall speed ramps by 0.25 a frame: 1.25 on frame 29, 1.5 on frame 30, capped at 6
            // from frame 48 onward.
            float fSpeed = Math.Min(6f, 1f + (iJumpOrClimbProgress - 28) * 0.25f);
            float fLeft = xJumpDown.fTargetY - xTransform.v2Pos.Y;
            // Once the remaining distance is no larger than one step, the player snaps exactly to
            // the target Y instead of overshooting.
            if (Math.Abs(fLeft) > fSpeed)
            {
                xTransform.SetBoth(xTransform.v2Pos + new Vector2(0f, Math.Sign(fLeft) * fSpeed));
                return;
            }

            xTransform.SetBoth(new Vector2(xTransform.v2Pos.X, xJumpDown.fTargetY));
            // Landing zeroes the render offset even if the sinking above had not yet finished.
            xRenderComponent.v2OffsetRenderPos.Y = 0f;
            xRenderComponent.fVirtualHeight += xJumpDown.fVirtualHeightDifference;
            FinishJumpOrClimb(xJumpDown.ibitTargetLayer);
            xJumpDown = null;
        }

        /// <summary>
        /// A climb up a ledge (animation 2303): one unit a frame toward the target Y, raising the
        /// height gradually when the ledge asks for it, else all at once at the top.
        /// </summary>
        private void UpdateClimbUp()
        {
            // The progress counter rises here, but completion depends only on distance. For
            // example, a target 10.5 below takes ten one-unit steps and snaps on the 11th frame.
            iJumpOrClimbProgress++;
            if (xClimbUp.bIncreaseVirtualHeightGradually)
            {
                // Gradual height is added on every frame, including the final snapping one.
                xRenderComponent.fVirtualHeight += fClimbingVirtualHeightDifferencePerTick;
            }
            float fLeft = xClimbUp.fTargetY - xTransform.v2Pos.Y;
            if (Math.Abs(fLeft) > 1f)
            {
                xTransform.SetBoth(xTransform.v2Pos + new Vector2(0f, Math.Sign(fLeft)));
                return;
            }

            xTransform.SetBoth(new Vector2(xTransform.v2Pos.X, xClimbUp.fTargetY));
            if (!xClimbUp.bIncreaseVirtualHeightGradually)
            {
                xRenderComponent.fVirtualHeight += xClimbUp.fVirtualHeightDifference;
            }
            FinishJumpOrClimb(xClimbUp.ibitTargetLayer);
            xClimbUp = null;
        }

        /// <summary>
        /// Resetting the progress counter lets the next jump or climb start again from frame 1. In
        /// twilight mode, flag 11 is added to the target layer. Movement colliders are reactivated
        /// and the player is unlocked, and the facing animation restarts unless the owner is dead.
        /// </summary>
        private void FinishJumpOrClimb(int ibitTargetLayer)
        {
            iJumpOrClimbProgress = 0;
            xCollisionComponent.ChangeColliderLayer(bInTwilightMode ? Utility.AddIntFlag(ibitTargetLayer, 11) : ibitTargetLayer);
            xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
            ExitLockedState();
            if (!Owner.xViewStats.bIsDead)
            {
                xRenderComponent.SwitchAnimation(byAnimationDirection, Animation.CancelOptions.RestartIfPlaying);
            }
        }
    }
}

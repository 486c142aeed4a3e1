/*
 * Advances the Captain Bones boss by one frame. It steps its timers, spends one queued ghost-skull
 * target per frame, moves the body, and keeps shadows and render offsets in step with the current
 * animation. It then shows timed dialogue and drives whichever timeline enCurrentAction names. The
 * next action is chosen only on a non-client in Chillin: an action queue is refilled from fixed
 * openers or from shuffle-bag pools of patterns, and one entry is taken each time iNextActionIn
 * runs out. Decisions go to clients through SendClientInstruction as a command byte plus floats;
 * random sequences both sides must repeat come from System.Random instances whose seed travels in
 * those floats.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Watchers;
#endregion

namespace Behaviours
{
    public partial class CaptainBonesAI : EnemyBehaviour
    {
        /// <summary>
        /// Per-frame entry point. The order of the blocks matters: movement is applied before the
        /// action timelines read v2TargetOst, and action choice happens after the dash movement.
        /// Several branches return early; the cutscene and sheet-pose returns call
        /// UpdateHeadAndSword first, but the inactive, Wait and queue-refill returns do not.
        /// </summary>
        public override void OnUpdate()
        {
            // An inactive behaviour skips every step below, including timers, movement and the
            // head and sword sync.
            if (!bActive) { return; }

            // The counter only advances once something has made it positive. The trigger is tested
            // with equality, so it fires on the single frame the counter passes through 60 and
            // never again as the counter keeps climbing.
            if (iSheetCutsceneCounter > 0)
            {
                iSheetCutsceneCounter++;
                if (iSheetCutsceneCounter == 60)
                {
                    Program.game._Trigger_HandleTriggerEvent((FlagCodex.FlagID)(ushort)657);
                }
            }

            // Copying the owner's alpha every frame makes any fade on the body, such as the
            // rogue-like defeat fade below, also apply to its shadow.
            xShadow.fAlpha = xOwner.xRenderComponent.fAlpha;

            // Only a non-client picks a new target, and only when none is locked.
            if(xPlayerLockedOnto == null && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                UpdateTarget();
            }

            // iCounter is set back to 0 when a new action or timeline starts, so most timing
            // checks below count from the start of the current action. iTimeInBattle is not reset
            // anywhere in this method and drives the dialogue schedule.
            iCounter++; //Just incremented once per frame counter.
            iTimeInBattle += 1;

            // A positive molotov counter counts down by one per frame and stops at 0.
            if(iMolotovSpawnCounter > 0)
            {
                iMolotovSpawnCounter--;
            }
            // The value -1 marks the molotov counter as not yet armed. The first frame with HP
            // below 70% sets it to 0, for example HP at 69% with the counter at -1. After that,
            // only other code can raise it again.
            if(xOwner.xBaseStats.HPAsPercentage < 0.7f && iMolotovSpawnCounter == -1)
            {
                iMolotovSpawnCounter = 0;
            }

            // While the Wait sub-action is set, a negative iCounter acts as a delay. Because
            // iCounter was already incremented above, a value of -30 ends the wait after 30
            // frames, clears the sub-action and lets the rest of the method run.
            if (sSubAction == "Wait")
            {
                if (iCounter >= 0) { sSubAction = ""; }
                else { return; }
            }

            // The indicator bob has a period of 40 frames.
            int iMaxStep = 40;

            // The phase is the global frame count modulo 40, divided by 40, giving 0 to 0.975. For
            // example, frame 100 gives 20/40 = 0.5. That phase is passed through
            // Utility.Percent_RealAndragrad and scaled by 10 to give the Y render offset.
            xTargetIndicator.xRenderComponent.v2OffsetRenderPos.Y = (Utility.Percent_RealAndragrad((float)((Program.game.xStateMaster.iInGameFrameUpdates % iMaxStep) / (float)iMaxStep))*10f);
            // The indicator shares the locked player's transform object rather than copying a
            // position, so it follows that player until reassigned.
            xTargetIndicator.xRenderComponent.xTransform = xPlayerLockedOnto.xTransform;

            // The countdown's current value is written into each skull's iTargetArriveTime below,
            // so skulls spawned on later frames of the same summon are given shorter arrival
            // times.
            if(iGhostSummonHelpCountdown > 0)
            {
                iGhostSummonHelpCountdown--;
            }

            // Exactly one queued target is spent per frame and yields a pair of skulls: one aimed
            // at the target itself and one aimed at the same X on the row at Y 620. A list of 15
            // targets therefore takes 15 frames and creates 30 skulls.
            if(lv2GhostSummonsRemaining.Count > 0)
            {
                Vector2 v2TopTarget = lv2GhostSummonsRemaining[0];

                // Damage is 90% of attack, truncated; for example, an iATK of 25 gives 22.
                int iDamageVal = (int)(xOwner.xBaseStats.iATK * 0.9f);
                // The skulls leave from 20 units in front of and 79 above the body. The X offset
                // is mirrored when facing direction 3. A separated head replaces this with the
                // head's position plus its render offset.
                Vector2 v2GhostSkullPos = xOwner.xTransform.v2Pos + new Vector2(20f, -79f);
                if (xOwner.byAnimationDirection == 3) { v2GhostSkullPos = xOwner.xTransform.v2Pos + new Vector2(-20f, -79f); }
                if(bHeadSeparated) { v2GhostSkullPos = xHead.xTransform.v2Pos + xHead.xRenderComponent.v2OffsetRenderPos; }
                // The post-increment gives every skull its own consecutive spell ID, two per
                // frame.
                _EnemySpells_TwilightGhostSkull xTopGS = (_EnemySpells_TwilightGhostSkull)Program.game._EntityMaster_AddSpellInstance(iGhostSkullSpellID++, SpellCodex.SpellTypes._EnemySpells_TwilightGhostSkull, null, v2GhostSkullPos, false);
                xTopGS.xAttackPhasePlayer.xStats.iBaseDamage = iDamageVal;
                xTopGS.xAttackPhasePlayer.xStats.fKnockBack = 20f;
                // The fly direction comes from the seeded randGhostSkullParty. The seed is sent to
                // clients, so the number and order of Next calls on this generator must stay
                // identical on every peer, or the skulls will differ between machines.
                xTopGS.v2FlyDir = Utility.RandomizeVector2Direction(randGhostSkullParty);
                // If both vectors are unit length, a distance under 1 means they are less than 60
                // degrees apart. Reversing the direction then makes the skull fly away first, so
                // it does not head straight at its target.
                if(Vector2.Distance(xTopGS.v2FlyDir, Utility.Normalize(v2TopTarget - xOwner.xTransform.v2Pos)) < 1f)
                {
                    xTopGS.v2FlyDir *= -1;
                }


                // Only the first skull created after bGhostSummonDesignatedSound is cleared plays
                // its sound; every later skull in the summon stays silent until other code clears
                // the flag.
                if(!bGhostSummonDesignatedSound)
                {
                    bGhostSummonDesignatedSound = true;
                    xTopGS.bPlaySound = true;
                }

                // The top skull's bullet direction points down the screen with (0, 1), while the
                // bottom skull below uses (0, -1), so each row fires toward the other.
                xTopGS.v2TargetPos = v2TopTarget;
                xTopGS.v2BulletDir = new Vector2(0, 1);
                xTopGS.fFlyVelocity = 4f;
                xTopGS.fBulletVelocity = 1f;
                xTopGS.iTargetArriveTime = iGhostSummonHelpCountdown;
                // The client delay is scaled to 75% and truncated; for example, a delay of 10
                // frames gives 7.
                xTopGS.iClientDelayToCover = (int)(CAS.ClientDelayInFrames * 0.75f);
                xTopGS.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
                xTopGS.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);
                // By default the collider mask holds only layer 11. A skull given a real body
                // below gets layers 1 and 11.
                xTopGS.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.CreateIntMask(11);
                xTopGS.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;

                // Cap on real-bodied skulls per row: 10 plus 2 per difficulty level, at most 16.
                // Difficulty 0 gives 10, 2 gives 14, and 3 or higher gives 16.
                int iSkullWeAreGivingARealBodyTo = Math.Min(10 + CAS.DifficultySetting * 2, 16);
                if(iTopSkullsInRealWorld < iSkullWeAreGivingARealBodyTo)
                {
                    // The count of remaining targets plus real skulls never grows, because a skull
                    // that is not made real lowers it by one. Once that sum reaches the cap, every
                    // remaining skull is made real. Each row therefore ends with exactly min(cap,
                    // targets) real skulls, and the coin flip only decides which ones. For
                    // example, with a cap of 10 and 15 targets, exactly 10 are real.
                    if(lv2GhostSummonsRemaining.Count + iTopSkullsInRealWorld <= iSkullWeAreGivingARealBodyTo || randGhostSkullParty.Next(2) == 0)
                    {
                        // A real skull swaps the texture of animation 2, sets its twilight
                        // fade-out alpha to 1 and adds layer 1 to its collider mask.
                        xTopGS.xRenderComponent.dixAnimations[2].txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton Wizard/Attack/Skullwave/RealSkull");
                        iTopSkullsInRealWorld++;
                        xTopGS.xRenderComponent.fTwilight_TargetFadeOutAlpha = 1f;
                        xTopGS.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.CreateIntMask(1, 11);
                    }
                }

                // The render component is registered with the twilight control only after the
                // texture decision above.
                Program.game.xEntityMaster.xTwilightControl.AddRenderComponent(xTopGS.xRenderComponent);

                // The target is read again here, so the RemoveAt at the end of this block must
                // stay after both skulls are built.
                Vector2 v2BotTarget = new Vector2(lv2GhostSummonsRemaining[0].X, 620);

                _EnemySpells_TwilightGhostSkull xBotGS = (_EnemySpells_TwilightGhostSkull)Program.game._EntityMaster_AddSpellInstance(iGhostSkullSpellID++, SpellCodex.SpellTypes._EnemySpells_TwilightGhostSkull, null, v2GhostSkullPos, false);
                xBotGS.xAttackPhasePlayer.xStats.iBaseDamage = iDamageVal;
                xBotGS.xAttackPhasePlayer.xStats.fKnockBack = 20f;
                xBotGS.v2FlyDir = Utility.RandomizeVector2Direction(randGhostSkullParty);
                if (Vector2.Distance(xBotGS.v2FlyDir, Utility.Normalize(v2BotTarget - xOwner.xTransform.v2Pos)) < 1f)
                {
                    xBotGS.v2FlyDir *= -1;
                }

                xBotGS.v2TargetPos = v2BotTarget;
                xBotGS.v2BulletDir = new Vector2(0, -1);
                xBotGS.fFlyVelocity = 4f;
                xBotGS.fBulletVelocity = 1f;
                xBotGS.iTargetArriveTime = iGhostSummonHelpCountdown;
                xBotGS.iClientDelayToCover = (int)(CAS.ClientDelayInFrames * 0.75f);
                xBotGS.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
                xBotGS.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);
                xBotGS.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.CreateIntMask(11);
                xBotGS.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;

                if (iBotSkullsInRealWorld < iSkullWeAreGivingARealBodyTo)
                {
                    if (lv2GhostSummonsRemaining.Count + iBotSkullsInRealWorld <= iSkullWeAreGivingARealBodyTo || randGhostSkullParty.Next(2) == 0)
                    {
                        xBotGS.xRenderComponent.dixAnimations[2].txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton Wizard/Attack/Skullwave/RealSkull");
                        iBotSkullsInRealWorld++;
                        xBotGS.xRenderComponent.fTwilight_TargetFadeOutAlpha = 1f;
                        xBotGS.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.CreateIntMask(1, 11);
                    }
                }

                Program.game.xEntityMaster.xTwilightControl.AddRenderComponent(xBotGS.xRenderComponent);

                // Removing the spent target lets the next frame take the following one.
                lv2GhostSummonsRemaining.RemoveAt(0);
            }

            // Movement has three exclusive cases in order of priority: an explicit target point,
            // then a decaying push along v2RandMoveDir, then the idle wobble.
            if (v2TargetOst != Vector2.Zero)
            {
                // The doubled speed during SetupMidAttack lets the boss reach the middle faster
                // before the mid attack begins.
                float fSpeed = xOwner.xBaseStats.fMovementSpeed;
                if (enCurrentAction == Action.SetupMidAttack) { fSpeed *= 2f; }

                // v2RandMoveDir is overwritten with the unit direction to the target, so any
                // earlier push is discarded while a target point is set.
                v2RandMoveDir = Utility.Normalize(v2TargetOst - xOwner.xTransform.v2Pos);
                xOwner.xTransform.v2Pos += v2RandMoveDir * fSpeed;

                // The arrival check uses the undoubled speed even while the step is doubled.
                if(Vector2.Distance(xOwner.xTransform.v2Pos, v2TargetOst) <= xOwner.xBaseStats.fMovementSpeed)
                {
                    // Clearing the direction stops the decaying-push branch from moving the boss
                    // on after arrival. The SetupMidAttack state itself is advanced further down,
                    // once it sees v2TargetOst at zero.
                    if(enCurrentAction == Action.SetupMidAttack)
                    {
                        v2RandMoveDir = Vector2.Zero;
                    }
                    // Reaching the middle moves the head-loss timeline on to LosingHead_IsMid with
                    // iCounter at 0. The first chat bubble there appears on the next frame, when
                    // the counter becomes 1.
                    if(enCurrentAction == Action.LosingHead_GoingMid)
                    {
                        v2RandMoveDir = Vector2.Zero;
                        enCurrentAction = Action.LosingHead_IsMid;
                        iCounter = 0;
                    }

                    // Resetting iSubtleMovementCounter restarts the idle wobble from phase 0.
                    // Zeroing the target ends this branch from the next frame on.
                    iSubtleMovementCounter = 0;
                    v2TargetOst = Vector2.Zero;
                }
            }
            else if(v2RandMoveDir != Vector2.Zero)
            {
                // During a dash the dash block itself moves the body along v2RandMoveDir at 16 per
                // frame, so the half-speed push is skipped to avoid moving twice.
                if(enCurrentAction != Action.DashAttack)
                {
                    // The push moves at half speed and shrinks by 9% per frame. A unit vector
                    // drops below length 0.1 after 25 frames (0.91 to the 25th power is about
                    // 0.095) and is then zeroed. A direction left over from a finished dash is
                    // used up the same way.
                    xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed * 0.5f;
                    v2RandMoveDir *= 0.91f;
                    if (v2RandMoveDir.Length() < 0.1f) { v2RandMoveDir = Vector2.Zero; }
                }
            }
            else if(enCurrentAction != Action.LosingHead_IsMid && !Program.game.xCutsceneMaster.bInCutscene && !bInhibitPassiveMovement)
            {
                // The idle wobble adds sin on X with a period of 180 frames and cos on Y with a
                // period of 170 frames, scaled by 0.15 per frame. Summed over time, X sweeps about
                // 0 to 8.6 units (2 x 180/2pi x 0.15) and Y about ±4.1 units, returning near the
                // start each period. Because the periods differ, the loop shifts slowly from one
                // cycle to the next.
                iSubtleMovementCounter += 1;
                int frameMax = 180;
                float fLerp = (iSubtleMovementCounter / (float)frameMax);
                float x = (float)Math.Sin(fLerp * (float)Math.PI * 2);
                frameMax = 170;
                fLerp = (iSubtleMovementCounter / (float)frameMax);
                float y = (float)Math.Cos(fLerp * (float)Math.PI * 2);

                xOwner.xTransform.v2Pos += new Vector2(x, y) * 0.15f;
            }

            // During the curse cutscene, a body in any animation above the idle ones sinks its
            // negative Y render offset by 1 every fourth frame; for example, -4 reaches 0 after 16
            // frames. The weapon and handle copy the result so they move with it.
            if(bCurseCutscene && xOwner.xRenderComponent.iActiveAnimation > 1)
            {
                if(iCounter % 4 == 0 && xOwner.xRenderComponent.v2OffsetRenderPos.Y < 0f) { xOwner.xRenderComponent.v2OffsetRenderPos.Y += 1; }
                xWeapon.v2OffsetRenderPos.Y = xWeaponHandle.v2OffsetRenderPos.Y = xOwner.xRenderComponent.v2OffsetRenderPos.Y;
            }

            // Idle animations 0 and 1 take their hover height from liIdleGupp, indexed by the
            // rendered frame and negated so that a positive entry lifts the sprite. Frames past
            // the end of the list leave the offsets unchanged.
            if(xOwner.xRenderComponent.iActiveAnimation <= 1)
            {
                int iIndex = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
                if(liIdleGupp.Count > iIndex)
                {
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y = -liIdleGupp[iIndex];
                    if(xWeapon != null)
                    {
                        xWeapon.v2OffsetRenderPos.Y = -liIdleGupp[iIndex];
                    }
                    if(xWeaponHandle != null)
                    {
                        xWeaponHandle.v2OffsetRenderPos.Y = -liIdleGupp[iIndex];
                    }
                    if(xWeaponTurn != null)
                    {
                        xWeaponTurn.xRenderComponent.v2OffsetRenderPos.Y = -liIdleGupp[iIndex];
                    }
                }
            }
            else if(Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 4, 7))
            {
                // For animations 4 to 7, as Utility.IsWithinRange bounds them, the same
                // one-unit-per-four-frames settle toward 0 applies as in the curse cutscene.
                if (iCounter % 4 == 0 && xOwner.xRenderComponent.v2OffsetRenderPos.Y < 0f) { xOwner.xRenderComponent.v2OffsetRenderPos.Y += 1; }
                xWeapon.v2OffsetRenderPos.Y = xWeaponHandle.v2OffsetRenderPos.Y = xOwner.xRenderComponent.v2OffsetRenderPos.Y;
            }
            else if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 30, 32))
            {
                // For animations 30 to 32, the head's offset is moved together with the body's, so
                // the head settles by the same amount. The weapon pieces still copy only the
                // body's value.
                if (iCounter % 4 == 0 && xOwner.xRenderComponent.v2OffsetRenderPos.Y < 0f)
                {
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y += 1;
                    xHead.xRenderComponent.v2OffsetRenderPos.Y += 1;
                }
                xWeapon.v2OffsetRenderPos.Y = xWeaponHandle.v2OffsetRenderPos.Y = xOwner.xRenderComponent.v2OffsetRenderPos.Y;
            }

            // The sword shadow is placed at the owner's position every frame with no offset.
            xSwordShadow.xTransform.v2Pos = xOwner.xTransform.v2Pos + new Vector2(0, 0);
            if(!bBarCutscene)
            {
                // The hover fraction is the Y offset divided by -4, so an offset of -4 gives 1.
                // The sword shadow then narrows from 0.7 to 0.5 width and the body shadow from 1
                // to 0.7. During the bar cutscene the scales are left untouched.
                float fPercentHover = xOwner.xRenderComponent.v2OffsetRenderPos.Y / -4f;

                xSwordShadow.v2Scale = new Vector2(0.7f - 0.2f * (fPercentHover), 1);
                xShadow.v2Scale = new Vector2(1 - 0.3f * (fPercentHover), 1);
            }

            if(bHarassOnly && !Program.game.xCutsceneMaster.bInCutscene)
            {
                // The sheet lines play only while flag 651 is set and bStandWithSheet is true.
                // Each line is tied to one exact iTimeInBattle value: 10, 60, 180, 380, 580, 900,
                // 1100, 1400 and 1800. Because that counter only grows, each line appears once per
                // battle.
                if(CAS.Flags.Contains((FlagCodex.FlagID)(ushort)651))
                {
                    if(bStandWithSheet)
                    {
                        if(iTimeInBattle == 10)
                        {
                            ArbitraryChatBubble xTextBubble = new ArbitraryChatBubble(Vector2.Zero, "GhostShip_CaptainBones_Sheet01", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
                            xTextBubble.xAttachToThis = xOwner.xTransform;
                            Program.game._EntityMaster_AddWatcher(xTextBubble, true);
                            xTextBubble.xChatRC.v2OffsetRenderPos = new Vector2(10f, -35f);
                            xActiveBubble = xTextBubble;
                        }
                        else if (iTimeInBattle == 60)
                        {
                            ArbitraryChatBubble xTextBubble = new ArbitraryChatBubble(Vector2.Zero, "GhostShip_CaptainBones_Sheet02", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
                            xTextBubble.xAttachToThis = xOwner.xTransform;
                            Program.game._EntityMaster_AddWatcher(xTextBubble, true);
                            xTextBubble.xChatRC.v2OffsetRenderPos = new Vector2(10f, -35f);
                            xActiveBubble = xTextBubble;
                        }
                        else if (iTimeInBattle == 180)
                        {
                            ArbitraryChatBubble xTextBubble = new ArbitraryChatBubble(Vector2.Zero, "GhostShip_CaptainBones_Sheet03", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
                            xTextBubble.xAttachToThis = xOwner.xTransform;
                            xTextBubble.cBgColor = Color.Black; xTextBubble.cTextColor = Color.Red;
                            Program.game._EntityMaster_AddWatcher(xTextBubble, true);
                            xTextBubble.xChatRC.v2OffsetRenderPos = new Vector2(10f, -35f);
                            xActiveBubble = xTextBubble;
                        }
                        else if (iTimeInBattle == 380)
                        {
                            ArbitraryChatBubble xTextBubble = new ArbitraryChatBubble(Vector2.Zero, "GhostShip_CaptainBones_Sheet04", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
                            xTextBubble.xAttachToThis = xOwner.xTransform;
                            xTextBubble.cBgColor = Color.Black; xTextBubble.cTextColor = Color.Red;
                            Program.game._EntityMaster_AddWatcher(xTextBubble, true);
                            xTextBubble.xChatRC.v2OffsetRenderPos = new Vector2(10f, -35f);
                            xActiveBubble = xTextBubble;
                        }
                        else if (iTimeInBattle == 580)
                        {
                            ArbitraryChatBubble xTextBubble = new ArbitraryChatBubble(Vector2.Zero, "GhostShip_CaptainBones_Sheet05", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
                            xTextBubble.xAttachToThis = xOwner.xTransform;
                            xTextBubble.cBgColor = Color.Black; xTextBubble.cTextColor = Color.Red;
                            Program.game._EntityMaster_AddWatcher(xTextBubble, true);
                            xTextBubble.xChatRC.v2OffsetRenderPos = new Vector2(10f, -35f);
                            xActiveBubble = xTextBubble;
                        }
                        else if(iTimeInBattle == 900)
                        {
                            ArbitraryChatBubble xTextBubble = new ArbitraryChatBubble(Vector2.Zero, "GhostShip_CaptainBones_Sheet06", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
                            xTextBubble.xAttachToThis = xOwner.xTransform;
                            Program.game._EntityMaster_AddWatcher(xTextBubble, true);
                            xTextBubble.xChatRC.v2OffsetRenderPos = new Vector2(10f, -35f);
                            xActiveBubble = xTextBubble;
                        }
                        else if (iTimeInBattle == 1100)
                        {
                            ArbitraryChatBubble xTextBubble = new ArbitraryChatBubble(Vector2.Zero, "GhostShip_CaptainBones_Sheet07", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
                            xTextBubble.xAttachToThis = xOwner.xTransform;
                            xTextBubble.cBgColor = Color.Black; xTextBubble.cTextColor = Color.Red;
                            Program.game._EntityMaster_AddWatcher(xTextBubble, true);
                            xTextBubble.xChatRC.v2OffsetRenderPos = new Vector2(10f, -35f);
                            xActiveBubble = xTextBubble;
                        }
                        else if (iTimeInBattle == 1400)
                        {
                            ArbitraryChatBubble xTextBubble = new ArbitraryChatBubble(Vector2.Zero, "GhostShip_CaptainBones_Sheet08", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
                            xTextBubble.xAttachToThis = xOwner.xTransform;
                            xTextBubble.cBgColor = Color.Black; xTextBubble.cTextColor = Color.Red;
                            Program.game._EntityMaster_AddWatcher(xTextBubble, true);
                            xTextBubble.xChatRC.v2OffsetRenderPos = new Vector2(10f, -35f);
                            xActiveBubble = xTextBubble;
                        }
                        else if (iTimeInBattle == 1800)
                        {
                            ArbitraryChatBubble xTextBubble = new ArbitraryChatBubble(Vector2.Zero, "GhostShip_CaptainBones_Sheet09", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
                            xTextBubble.xAttachToThis = xOwner.xTransform;
                            Program.game._EntityMaster_AddWatcher(xTextBubble, true);
                            xTextBubble.xChatRC.v2OffsetRenderPos = new Vector2(10f, -35f);
                            xActiveBubble = xTextBubble;
                        }
                    }
                }
                else
                {
                    // Without the flag, the zoning entry point chooses between two scare
                    // sequences, each shown at frames 30 and 120. Entry points other than 0 and 2
                    // get no lines.
                    if(Program.game.xLevelMaster.xZoningHelper.iEntryPoint == 0)
                    {
                        if (iTimeInBattle == 30)
                        {
                            ArbitraryChatBubble xTextBubble = new ArbitraryChatBubble(Vector2.Zero, "GhostShip_CaptainBones_ScareA01", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
                            xTextBubble.xAttachToThis = xOwner.xTransform;
                            xTextBubble.cBgColor = Color.Black; xTextBubble.cTextColor = Color.Red;
                            Program.game._EntityMaster_AddWatcher(xTextBubble, true);
                            xTextBubble.xChatRC.v2OffsetRenderPos = new Vector2(10f, -20f);
                            xActiveBubble = xTextBubble;
                        }
                        else if (iTimeInBattle == 120)
                        {
                            ArbitraryChatBubble xTextBubble = new ArbitraryChatBubble(Vector2.Zero, "GhostShip_CaptainBones_ScareA02", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
                            xTextBubble.xAttachToThis = xOwner.xTransform;
                            xTextBubble.cBgColor = Color.Black; xTextBubble.cTextColor = Color.Red;
                            Program.game._EntityMaster_AddWatcher(xTextBubble, true);
                            xTextBubble.xChatRC.v2OffsetRenderPos = new Vector2(10f, -20f);
                            xActiveBubble = xTextBubble;
                        }
                    }
                    else if(Program.game.xLevelMaster.xZoningHelper.iEntryPoint == 2)
                    {
                        if (iTimeInBattle == 30)
                        {
                            ArbitraryChatBubble xTextBubble = new ArbitraryChatBubble(Vector2.Zero, "GhostShip_CaptainBones_ScareB01", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
                            xTextBubble.xAttachToThis = xOwner.xTransform;
                            xTextBubble.cBgColor = Color.Black; xTextBubble.cTextColor = Color.Red;
                            Program.game._EntityMaster_AddWatcher(xTextBubble, true);
                            xTextBubble.xChatRC.v2OffsetRenderPos = new Vector2(10f, -20f);
                            xActiveBubble = xTextBubble;
                        }
                        else if (iTimeInBattle == 120)
                        {
                            ArbitraryChatBubble xTextBubble = new ArbitraryChatBubble(Vector2.Zero, "GhostShip_CaptainBones_ScareB02", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
                            xTextBubble.xAttachToThis = xOwner.xTransform;
                            xTextBubble.cBgColor = Color.Black; xTextBubble.cTextColor = Color.Red;
                            Program.game._EntityMaster_AddWatcher(xTextBubble, true);
                            xTextBubble.xChatRC.v2OffsetRenderPos = new Vector2(10f, -20f);
                            xActiveBubble = xTextBubble;
                        }
                    }
                }
            }

            /// ********************Movements
            if (enCurrentAction == Action.DashAttack)
            {
                // The go frame was fixed when the dash was chosen and already includes the client
                // delay allowance.
                int iAttackStartCounter = iDashAttackGoTime;

                // Wind-up: the body slides toward the start point at 3 units per frame and stops
                // once within one step of it.
                if(iCounter < iAttackStartCounter)
                {
                    // The frame at which the end target is locked. Example: difficulty 2 with a
                    // client delay allowance of 4 gives a go time of 60 and a lock frame of 60 -
                    // 12 + 6 = 54. If 3 times the difficulty exceeds 12, this frame falls at or
                    // after the go time and is not reached inside this branch.
                    int iCounterForTarget = iAttackStartCounter - 12 + CAS.DifficultySetting*3;
                    float fSpeed = 3f;
                    if (Vector2.Distance(xOwner.xTransform.v2Pos, v2DashAttackStartTarget) > fSpeed)
                    {
                        xOwner.xTransform.v2Pos += Utility.Normalize(v2DashAttackStartTarget - xOwner.xTransform.v2Pos) * fSpeed;
                    }

                    // On frame 20 the target indicator fades in and the wind-up animation starts:
                    // 12, or 13 when facing direction 3.
                    if(iCounter == 20) {
                        FadeInTargetIndicator();
                        SwitchAnimationInAll((ushort)(12 + (xOwner.byAnimationDirection == 3 ? 1 : 0)));
                    }

                    // The end target follows the locked player, 10 units below them, until the
                    // client delay allowance before the lock frame. In the example above, tracking
                    // stops at frame 50.
                    if(xPlayerLockedOnto != null && iCounter < iCounterForTarget - iDashAttackClientDelayAdd)
                    {
                        v2DashAttackEndTarget = xPlayerLockedOnto.xTransform.v2Pos + new Vector2(0, 10);
                    }


                    // The server sends the final end target as two floats on the lock frame.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server && iCounter == iCounterForTarget)
                    {
                        int iCommand = 16;
                        float[] fPass = new float[] { v2DashAttackEndTarget.X, v2DashAttackEndTarget.Y };
                        SendClientInstruction((byte)iCommand, fPass);
                    }
                }
                else if(iCounter == iAttackStartCounter)
                {
                    // The charge animation (14, or 15 when facing direction 3) starts on the go
                    // frame, 12 frames before the hitbox appears.
                    SwitchAnimationInAll((ushort)(14 + (xOwner.byAnimationDirection == 3 ? 1 : 0)));
                }
                else if(iCounter == iAttackStartCounter + 12)
                {
                    // The dash hitbox is a sphere of radius 35, placed 20 units toward the facing
                    // direction and 10 units up. It is tied to the owner's transform and hits the
                    // Players and Neutrals layers. It stays registered until the dash ends below.
                    xDashAP = new AttackPhase(xOwner);
                    xDashAP.lenLayers.Add(Collider.ColliderLayers.Players);
                    xDashAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                    Vector2 v2Offset = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 20f + new Vector2(0f, -10f);
                    SphereCollider xSC = new SphereCollider(35f, v2Offset, xOwner.xTransform, 10000, xOwner);
                    xDashAP.lxCurrentColliders.Add(xSC);
                    xSC.xAttackPhase = xDashAP;
                    xSC.bIsLarge = false;
                    xSC.bIsFlying = false;
                    xSC.ibitLayers = 1;
                    xDashAP.xStats.iBreakingPower = 9;
                    xDashAP.xStats.fKnockBack = 35f;
                    // The side knockback follows the dash direction. At this frame v2RandMoveDir
                    // still points at the start point, so the charge direction is taken from the
                    // end target here.
                    xDashAP.xStats.v2SideKnockbackOverride = Utility.Normalize(v2DashAttackEndTarget - xOwner.xTransform.v2Pos) * 0.7f;
                    xDashAP.xStats.iBaseDamage = 20 + xOwner.xBaseStats.iBaseATK;
                    xDashAP.xStats.enAttackElement = AttackStats.Element.Neutral;
                    xDashAP.xStats.enAttackType = AttackStats.Type.Physical;
                    xDashAP.xStats.bKnockbackShieldRedistribution = false;
                    xDashAP.xStats.fStrengthVersusShields = 0.5f;
                    xDashAP.xStats.bNonDamaging = xOwner.bNonDamaging;
                    xDashAP.RegisterCurrent();

                    // From this frame on, v2RandMoveDir is the charge direction. Both the
                    // 16-per-frame charge and the later half-speed push read it.
                    v2RandMoveDir = Utility.Normalize(v2DashAttackEndTarget - xOwner.xTransform.v2Pos);
                }

                // The charge moves the body 16 units per frame and looks 48 units ahead (three
                // steps).
                if(iCounter >= iAttackStartCounter + 12)
                {
                    float fSpeed = 16f;
                    Vector2 v2HomeFutureTarget = xOwner.xTransform.v2Pos + v2RandMoveDir * fSpeed * 3f;

                    // The look-ahead is ignored for the first 6 charge frames. After that, the
                    // dash ends on the first frame the look-ahead point leaves recHomeRectangle,
                    // so the body stops up to three steps before the edge instead of crossing it.
                    if (iCounter >= iAttackStartCounter + 12 + 6 && !recHomeRectangle.Contains(Utility.Vector2ToPoint(v2HomeFutureTarget)))
                    {
                        enCurrentAction = Action.Chillin;
                        // After the dash the boss waits 146 frames in Chillin before the queue
                        // advances again.
                        iNextActionIn = 130 + 16;

                        if(xDashAP != null)
                        {
                            // Unregistering and nulling the attack phase removes the dash hitbox
                            // as soon as the charge stops.
                            xDashAP.UnregisterCurrent();
                            xDashAP = null;
                        }
                        FadeOutTargetIndicator();

                        // A slash effect is attached to the owner's transform, flipped for
                        // direction 3, and the recovery animation 20 or 21 starts.
                        Animation xEffectAnim = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Attack/Sword/Slash"), new Vector2(50, 80), 4, 3, 106, 108, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        if (xOwner.byAnimationDirection == 3) { xEffectAnim.enSpriteEffect = SpriteEffects.FlipHorizontally; }
                        SortedAnimated xEA = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xEffectAnim));
                        xEA.xRenderComponent.xTransform = xOwner.xTransform;

                        SwitchAnimationInAll((ushort)(20 + (xOwner.byAnimationDirection == 3 ? 1 : 0)));

                        // If the body has ended up outside the home rectangle, it is sent back to
                        // the nearest point on the rectangle plus 30 units further along the same
                        // inward line. Example: with the right edge at 500 and the body at X 520,
                        // the target X is 500, then 470.
                        if (!recHomeRectangle.Contains(Utility.Vector2ToPoint(xOwner.xTransform.v2Pos)))
                        {
                            v2TargetOst = new Vector2(Math.Min(Math.Max(recHomeRectangle.X, xOwner.xTransform.v2Pos.X), recHomeRectangle.Right),
                                                      Math.Min(Math.Max(recHomeRectangle.Y, xOwner.xTransform.v2Pos.Y), recHomeRectangle.Bottom));
                            v2TargetOst += Utility.Normalize(v2TargetOst - xOwner.xTransform.v2Pos) * 30f;
                        }
                    }
                    else
                    {
                        xOwner.xTransform.v2Pos += v2RandMoveDir * fSpeed;
                    }
                }
            }
            /// ********************Movements



            if (bCurseCutscene)
            {
                // The curse cutscene keeps the head and sword in sync but skips all action logic.
                UpdateHeadAndSword();
                return;
            }

            // Chillin is the idle state from which the next action is picked.
            if (enCurrentAction == Action.Chillin)
            {
                if (bBarCutscene)
                {
                    UpdateHeadAndSword();
                    return;
                }

                // With the sheet pose, only the head turns toward the player, and only during the
                // first logic frames of an idle loop. The body keeps its animation and no action
                // is picked.
                if (bStandWithSheet)
                {
                    if (xOwner.xRenderComponent.iActiveAnimation == 0 && xOwner.xRenderComponent.GetCurrentAnimation().iLogicFrame <= 2 && xPlayerLockedOnto.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X)
                    {
                        xHead.xRenderComponent.AsAnimated().SwitchAnimation(100);
                    }
                    else if (xOwner.xRenderComponent.iActiveAnimation == 1 && xOwner.xRenderComponent.GetCurrentAnimation().iLogicFrame <= 2 && xPlayerLockedOnto.xTransform.v2Pos.X > xOwner.xTransform.v2Pos.X)
                    {
                        xHead.xRenderComponent.AsAnimated().SwitchAnimation(101);
                    }
                    UpdateHeadAndSword();
                    return;
                }

                // Choosing actions is done only on a non-client.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // A deferred retarget request is served at the next Chillin frame and then
                    // cleared.
                    if (bUpdateTargetNextOpportunity)
                    {
                        UpdateTarget();
                        bUpdateTargetNextOpportunity = false;
                    }

                    // The action delay counts down only in Chillin on a non-client, so waits do
                    // not run out during other actions.
                    iNextActionIn--;

                    if (xPlayerLockedOnto != null)
                    {
                        // A turn may start only in the first logic frames of an idle loop, when
                        // the player has crossed to the other side. Animation 0 with the player at
                        // a smaller X starts TurningLeft; animation 1 with the player at a larger
                        // X starts TurningRight. The side is sent to clients as 0 or 1.
                        if (xOwner.xRenderComponent.iActiveAnimation == 0 && xOwner.xRenderComponent.GetCurrentAnimation().iLogicFrame <= 2 && xPlayerLockedOnto.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X)
                        {
                            enCurrentAction = Action.TurningLeft;
                            SwitchAnimationInAll(100);
                            int iCommand = 2;
                            float[] fPass = new float[] { 0f };
                            SendClientInstruction((byte)iCommand, fPass);
                        }
                        else if (xOwner.xRenderComponent.iActiveAnimation == 1 && xOwner.xRenderComponent.GetCurrentAnimation().iLogicFrame <= 2 && xPlayerLockedOnto.xTransform.v2Pos.X > xOwner.xTransform.v2Pos.X)
                        {
                            enCurrentAction = Action.TurningRight;
                            SwitchAnimationInAll(101);
                            int iCommand = 2;
                            float[] fPass = new float[] { 1f };
                            SendClientInstruction((byte)iCommand, fPass);
                        }

                        // The mid attack is checked on every Chillin frame with a target,
                        // regardless of iNextActionIn. The first frame below 40% HP starts it
                        // once.
                        if (!bHasDoneMidAttack && xOwner.xBaseStats.HPAsPercentage < 0.4f)
                        {
                            StartMidAttack();
                            return;
                        }

                        // The next queue entry is taken when the delay has run out and the idle
                        // animation is in its first logic frames.
                        if (iNextActionIn <= 0 && xOwner.xRenderComponent.GetCurrentAnimation().iLogicFrame <= 2)
                        {
                            // The queue is refilled only when empty; otherwise the next stored
                            // entry is taken.
                            if (lenImmediateActionQueue.Count == 0)
                            {
                                // In harass mode the first refill adds a 30-frame and a 60-frame
                                // wait, and every refill then adds a normal melee followed by a
                                // 30-frame wait. Returning here leaves the entries for the next
                                // frame, when iNextActionIn is still at or below 0.
                                if (bHarassOnly)
                                {
                                    if (iPatternsDone == 0)
                                    {
                                        iPatternsDone++;
                                        lenImmediateActionQueue.Add(Action.Queue_Wait30);
                                        lenImmediateActionQueue.Add(Action.Queue_Wait60);
                                    }
                                    lenImmediateActionQueue.Add(Action.Queue_MeleeNormal);
                                    lenImmediateActionQueue.Add(Action.Queue_Wait30);
                                    return;
                                }

                                // The first real pattern is always the same: wait 30, dash, normal
                                // melee, wait 15.
                                iPatternsDone++;
                                if (iPatternsDone == 1)
                                {
                                    lenImmediateActionQueue.Add(Action.Queue_Wait30);
                                    lenImmediateActionQueue.Add(Action.Queue_MeleeDash);
                                    lenImmediateActionQueue.Add(Action.Queue_MeleeNormal);
                                    lenImmediateActionQueue.Add(Action.Queue_Wait15);
                                    return;
                                }

                                // iPatternsWithoutMelee counts magic patterns. A melee pattern
                                // runs when it is positive or the head is separated, and then
                                // lowers it by 2, floored at 0. After the opener this gives magic
                                // and melee patterns in turn; a separated head makes every pattern
                                // melee.
                                bool bMeleeTurn = iPatternsWithoutMelee > 0;
                                if (bMeleeTurn || bHeadSeparated)
                                {
                                    iPatternsWithoutMelee -= 2;
                                    if (iPatternsWithoutMelee < 0) { iPatternsWithoutMelee = 0; }

                                    // Above 75% HP, melee alternates on iPatternsDone: even counts
                                    // dash once, odd counts swing twice with a 15-frame gap. Both
                                    // end with a 30-frame wait.
                                    if (xOwner.xBaseStats.HPAsPercentage >= 0.75f)
                                    {
                                        if (iPatternsDone % 2 == 0)
                                        {
                                            lenImmediateActionQueue.Add(Action.Queue_MeleeDash);
                                        }
                                        else
                                        {
                                            lenImmediateActionQueue.Add(Action.Queue_MeleeNormal);
                                            lenImmediateActionQueue.Add(Action.Queue_Wait15);
                                            lenImmediateActionQueue.Add(Action.Queue_MeleeNormal);
                                        }
                                        lenImmediateActionQueue.Add(Action.Queue_Wait30);
                                        return;
                                    }

                                    // Shuffle bag: indices are drawn until an unused one comes up,
                                    // so each melee pattern is used once per cycle. The loop ends
                                    // because the used list is cleared as soon as it holds every
                                    // index.
                                    int iMeleeIndex;
                                    do
                                    {
                                        iMeleeIndex = CAS.RandomInLogic.Next(llenMeleeActions.Count);
                                    }
                                    while (liUsedOfMelee.Contains(iMeleeIndex));

                                    liUsedOfMelee.Add(iMeleeIndex);
                                    if (liUsedOfMelee.Count == llenMeleeActions.Count) { liUsedOfMelee.Clear(); }

                                    // ToList copies the stored pattern, so removing entries from
                                    // the queue never changes the pattern list itself.
                                    lenImmediateActionQueue = llenMeleeActions[iMeleeIndex].ToList();
                                    // With the head attached, the pattern is padded with 60-frame
                                    // waits at both ends. A separated head starts and ends its
                                    // melee without these pauses.
                                    if (!bHeadSeparated)
                                    {
                                        lenImmediateActionQueue.Insert(0, Action.Queue_Wait60);
                                        lenImmediateActionQueue.Add(Action.Queue_Wait60);
                                    }
                                }
                                else
                                {
                                    // A magic pattern raises the counter so that a melee turn
                                    // follows. At 75% HP or more, patterns come from the
                                    // first-round pool; below that, from the second-round pool.
                                    // Each pool has its own shuffle bag and used-index list.
                                    iPatternsWithoutMelee++;

                                    List<List<Action>> llenPool;
                                    int iPoolIndex;
                                    if (xOwner.xBaseStats.HPAsPercentage >= 0.75f)
                                    {
                                        llenPool = llenFirstRoundActions;
                                        do
                                        {
                                            iPoolIndex = CAS.RandomInLogic.Next(llenFirstRoundActions.Count);
                                        }
                                        while (liUsedOfFirst.Contains(iPoolIndex));

                                        liUsedOfFirst.Add(iPoolIndex);
                                        if (liUsedOfFirst.Count == llenFirstRoundActions.Count) { liUsedOfFirst.Clear(); }
                                    }
                                    else
                                    {
                                        llenPool = llenSecondRoundActions;
                                        do
                                        {
                                            iPoolIndex = CAS.RandomInLogic.Next(llenSecondRoundActions.Count);
                                        }
                                        while (liUsedOfSecond.Contains(iPoolIndex));

                                        liUsedOfSecond.Add(iPoolIndex);
                                        if (liUsedOfSecond.Count == llenSecondRoundActions.Count) { liUsedOfSecond.Clear(); }
                                    }

                                    // Magic patterns always get 60-frame waits at both ends, and
                                    // ToList again protects the stored pattern.
                                    lenImmediateActionQueue = llenPool[iPoolIndex].ToList();
                                    lenImmediateActionQueue.Insert(0, Action.Queue_Wait60);
                                    lenImmediateActionQueue.Add(Action.Queue_Wait60);
                                }
                            }

                            // One entry is taken from the front of the queue per expiry of
                            // iNextActionIn.
                            enQueueAction = lenImmediateActionQueue[0];
                            lenImmediateActionQueue.RemoveAt(0);

                            // Wait entries only set the delay. The state stays Chillin, so turning
                            // and the mid-attack check remain active during the wait.
                            if (enQueueAction == Action.Queue_Wait15) { iNextActionIn = 15; }
                            else if (enQueueAction == Action.Queue_Wait30) { iNextActionIn = 30; }
                            else if (enQueueAction == Action.Queue_Wait60) { iNextActionIn = 60; }
                            else if (enQueueAction == Action.Queue_Wait120) { iNextActionIn = 120; }
                            else if (enQueueAction == Action.Queue_MeleeDash)
                            {
                                // Starting a dash retargets, restarts iCounter and caps the client
                                // delay allowance at 10 frames.
                                UpdateTarget();
                                iCounter = 0;
                                enCurrentAction = Action.DashAttack;
                                iDashAttackClientDelayAdd = Math.Min(10, CAS.FrameDelayOfWorstClient);
                                // Wind-up length is 70 minus 7 per difficulty level, but at least
                                // 40, plus the allowance. For example, difficulty 2 with an
                                // allowance of 4 gives 56 + 4 = 60, and difficulty 5 gives 40 plus
                                // the allowance.
                                iDashAttackGoTime = Math.Max(40, 70 - CAS.DifficultySetting * 7) + iDashAttackClientDelayAdd;

                                // The run-up point is 70 units beyond the edge of the home
                                // rectangle on the side the body is nearer to, at its current Y,
                                // so the dash crosses the arena.
                                if (xOwner.xTransform.v2Pos.X < recHomeRectangle.Center.X)
                                {
                                    v2DashAttackStartTarget = new Vector2(recHomeRectangle.Left - 70, xOwner.xTransform.v2Pos.Y);
                                }
                                else
                                {
                                    v2DashAttackStartTarget = new Vector2(recHomeRectangle.Right + 70, xOwner.xTransform.v2Pos.Y);
                                }

                                // The first end target is the player's exact position; the wind-up
                                // then refreshes it, 10 units lower, while tracking.
                                v2RandMoveDir = Utility.Normalize(v2DashAttackStartTarget - xOwner.xTransform.v2Pos);
                                v2DashAttackEndTarget = xPlayerLockedOnto.xTransform.v2Pos;

                                // A byTurnDirection of 4 means no turn. When the body faces away
                                // from the run-up point, animation 100 or 101 is started on the
                                // body, weapon and attached head, and the turn direction is sent
                                // as 1 or 3.
                                byte byTurnDirection = 4;
                                if (xOwner.byAnimationDirection == 1 && v2DashAttackStartTarget.X > xOwner.xTransform.v2Pos.X)
                                {
                                    byTurnDirection = 1;
                                    xOwner.xRenderComponent.SwitchAnimation(100);
                                    xWeapon.AsAnimated().SwitchAnimation(100);
                                    if (!bHeadSeparated) { xHead.xRenderComponent.AsAnimated().SwitchAnimation(100); }
                                }
                                else if (xOwner.byAnimationDirection == 3 && v2DashAttackStartTarget.X < xOwner.xTransform.v2Pos.X)
                                {
                                    byTurnDirection = 3;
                                    xOwner.xRenderComponent.SwitchAnimation(101);
                                    xWeapon.AsAnimated().SwitchAnimation(101);
                                    if (!bHeadSeparated) { xHead.xRenderComponent.AsAnimated().SwitchAnimation(101); }
                                }

                                // The dash command sends eight floats: turn direction, current
                                // position, start target, end target and go time. The receiver
                                // must read them in this order.
                                int iCommand = 4;
                                float[] fPass = new float[] { byTurnDirection, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2DashAttackStartTarget.X, v2DashAttackStartTarget.Y, v2DashAttackEndTarget.X, v2DashAttackEndTarget.Y, iDashAttackGoTime };
                                SendClientInstruction((byte)iCommand, fPass);
                            }
                            else if (enQueueAction == Action.Queue_MeleeNormal)
                            {
                                // A normal attack retargets, shows the indicator and plays swing
                                // animation 2 or 3 on the facing side.
                                UpdateTarget();
                                FadeInTargetIndicator();
                                enCurrentAction = Action.NormalAttack;

                                // The approach point is 40 units to the side of the player the
                                // boss is coming from: left of the player when facing direction 1,
                                // right of them otherwise.
                                if (xOwner.byAnimationDirection == 1)
                                {
                                    xOwner.xRenderComponent.SwitchAnimation(2);
                                    xWeapon.AsAnimated().SwitchAnimation(2);
                                    if (!bHeadSeparated) { xHead.xRenderComponent.AsAnimated().SwitchAnimation(2); }
                                    v2TargetOst = xPlayerLockedOnto.xTransform.v2Pos + new Vector2(-40, 0);
                                }
                                else
                                {
                                    xOwner.xRenderComponent.SwitchAnimation(3);
                                    xWeapon.AsAnimated().SwitchAnimation(3);
                                    if (!bHeadSeparated) { xHead.xRenderComponent.AsAnimated().SwitchAnimation(3); }
                                    v2TargetOst = xPlayerLockedOnto.xTransform.v2Pos + new Vector2(40, 0);
                                }

                                // The flat speed bonus is the distance divided by 28, minus the
                                // base speed, and never negative. For example, a distance of 140
                                // with a base speed of 2 gives a bonus of 3; if the speed is base
                                // plus bonus, the gap is covered in 28 frames. The bonus is
                                // cleared when the swing animation ends.
                                xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = Vector2.Distance(v2TargetOst, xOwner.xTransform.v2Pos) / 28f - xOwner.xBaseStats.fBaseMoveSpeed;
                                if (xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd < 0f) { xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0f; }

                                int iCommand = 5;
                                float[] fPass = new float[] { xOwner.byAnimationDirection == 1 ? 1 : 3, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2TargetOst.X, v2TargetOst.Y };
                                SendClientInstruction((byte)iCommand, fPass);
                            }
                            else if ((int)enQueueAction >= 19 && (int)enQueueAction <= 31)
                            {
                                enCurrentAction = Action.MagicCast;
                                iCounter = 0;
                                int iMagicSeed = 0;

                                if ((int)enQueueAction >= 20 && (int)enQueueAction <= 24)
                                {
                                    iSpellChosen = 0;
                                }
                                else if (enQueueAction == Action.Queue_MagicGhostSkulls)
                                {
                                    iSpellChosen = 1;
                                    iMagicSeed = CAS.RandomInLogic.Next(100000);
                                    randGhostSkullParty = new Random(iMagicSeed);
                                    iTopSkullsInRealWorld = 0;
                                    iBotSkullsInRealWorld = 0;
                                }
                                else if (enQueueAction == Action.Queue_MagicWaterball || enQueueAction == Action.Queue_MagicWaterballTimesThree)
                                {
                                    iSpellChosen = 2;
                                }
                                else if (enQueueAction == Action.Queue_MagicMolotov || enQueueAction == Action.Queue_MagicMolotovTimesFour)
                                {
                                    iSpellChosen = 3;
                                }
                                else if (enQueueAction == Action.Queue_MagicSkullSummon)
                                {
                                    iSpellChosen = 4;
                                }

                                // Every spell is announced with command 6. The ghost-skull spell
                                // adds its seed as a second float so the receiver can build the
                                // same random sequence.
                                if (iSpellChosen != 1)
                                {
                                    int iCommand = 6;
                                    float[] fPass = new float[] { iSpellChosen };
                                    SendClientInstruction((byte)iCommand, fPass);
                                }
                                else
                                {
                                    int iCommand = 6;
                                    float[] fPass = new float[] { 1f, iMagicSeed };
                                    SendClientInstruction((byte)iCommand, fPass);
                                }

                                // The cast animation is 4 when facing direction 1 and 5 otherwise,
                                // mirrored on the weapon and on the head when attached.
                                if (xOwner.byAnimationDirection == 1)
                                {
                                    xOwner.xRenderComponent.SwitchAnimation(4);
                                    xWeapon.AsAnimated().SwitchAnimation(4);
                                    if (!bHeadSeparated) { xHead.xRenderComponent.AsAnimated().SwitchAnimation(4); }
                                }
                                else
                                {
                                    xOwner.xRenderComponent.SwitchAnimation(5);
                                    xWeapon.AsAnimated().SwitchAnimation(5);
                                    if (!bHeadSeparated) { xHead.xRenderComponent.AsAnimated().SwitchAnimation(5); }
                                }
                            }
                        }
                    }
                }
            }

            if (enCurrentAction == Action.DefeatCutscene_GoingToMid)
            {
                // At frame 60 of the defeat walk the camera moves to the middle point, and a body
                // facing direction 3 switches to 101.
                if (iCounter == 60)
                {
                    if (xOwner.byAnimationDirection == 3) { SwitchAnimationInAll(101); }
                    Program.game._EntityMaster_AddWatcher(new MoveCameraToPosition(new Vector2(320, 390), 1), true);
                }

                // From frame 60, body and head each move 2 units per frame toward (320, 390) and
                // snap to it once within one step.
                if (iCounter >= 60)
                {
                    Vector2 v2Targ = new Vector2(320, 390);
                    float fSpeed = 2f;

                    bool bBodyClosened = false, bHeadClosened = false;

                    if (Vector2.Distance(v2Targ, xOwner.xTransform.v2Pos) > fSpeed)
                    {
                        xOwner.xTransform.v2Pos += Utility.Normalize(v2Targ - xOwner.xTransform.v2Pos) * fSpeed;
                    }
                    else
                    {
                        xOwner.xTransform.v2Pos = v2Targ;
                        bBodyClosened = true;
                    }
                    if (Vector2.Distance(v2Targ, xHead.xTransform.v2Pos) > fSpeed)
                    {
                        xHead.xTransform.v2Pos += Utility.Normalize(v2Targ - xHead.xTransform.v2Pos) * fSpeed;
                    }
                    else
                    {
                        xHead.xTransform.v2Pos = v2Targ;
                        bHeadClosened = true;
                    }
                    // The head's height eases 5% of the remaining gap per frame toward the core
                    // offset, so it approaches that value gradually.
                    if(xHead.xRenderComponent.v2OffsetRenderPos.Y != fSkullBoiCoreOffsetY)
                    {
                        xHead.xRenderComponent.v2OffsetRenderPos.Y = MathHelper.Lerp(xHead.xRenderComponent.v2OffsetRenderPos.Y, fSkullBoiCoreOffsetY, 0.05f);
                    }
                    // Both parts must have arrived and the head animation must be on a particular
                    // frame (11 when facing direction 1, 1 when facing direction 3). The
                    // reattachment may therefore wait some frames after arrival.
                    if (bBodyClosened)
                    {
                        if(bHeadClosened)
                        {
                            bool bCanStart = false;
                            if(xOwner.byAnimationDirection == 1 && xHead.xRenderComponent.AsAnimated().GetCurrentAnimation().iRenderedFrame == 11) { bCanStart = true; }
                            else if(xOwner.byAnimationDirection == 3 && xHead.xRenderComponent.AsAnimated().GetCurrentAnimation().iRenderedFrame == 1){ bCanStart = true; }

                            if(bCanStart)
                            {
                                bHeadSeparated = false;
                                SwitchAnimationInAll(310);
                                enCurrentAction = Action.DefeatCutscene_InCutscene;

                                // A non-client loads the defeat cutscene and sends command 7.
                                // Every role reattaches the head and switches to animation 310.
                                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                                {
                                    Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_GhostShip_CaptainBonesDefeated);
                                    SendClientInstruction(7);
                                }
                            }
                        }
                    }
                }
            }

            // The rogue-like defeat lasts 120 frames of iCounter.
            if(enCurrentAction == Action.DefeatCutscene_InRogueLike)
            {
                int iMaxCounter = 120;
                // Every sixth frame a green explosion appears at a random point within the enemy's
                // size around the body.
                if (iCounter % 6 == 0)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xEnemyDescription.RandomPositionOnSize(CAS.RandomInVisual) + xOwner.xTransform.v2Pos + xOwner.xRenderComponent.v2OffsetRenderPos, SortedAnimated.SortedAnimatedEffects.ExplosionGreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }
                // Three frames out of phase with the body explosions, another appears in a
                // 20-by-20 box whose corner is 10 left and 5 above the head's drawn position.
                if (iCounter % 6 == 3)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xHead.xRenderComponent.xTransform.v2Pos + xHead.xRenderComponent.v2OffsetRenderPos + new Vector2(-10,-5) + new Vector2(20,20)*(float)CAS.RandomInVisual.NextDouble(), SortedAnimated.SortedAnimatedEffects.ExplosionGreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }
                // After frame 60 the body, weapon, handle and head fade linearly: frame 90 gives
                // 0.5 and frame 120 gives 0.
                if(iCounter > 60)
                {
                    int iDifference = iCounter - 60;
                    float fFade = 1f - iDifference / 60f;
                    xOwner.xRenderComponent.fAlpha = fFade;
                    xWeapon.fAlpha = fFade;
                    xWeaponHandle.fAlpha = fFade;
                    xHead.xRenderComponent.fAlpha = fFade;
                }
                // On the last frame the owner is marked for destruction and both parts are moved
                // far off to (2000, 0).
                if(iCounter == iMaxCounter)
                {
                    xOwner.bToBeDestroyed = true;
                    xOwner.xTransform.v2Pos = new Vector2(2000, 0);
                    xHead.xTransform.v2Pos = new Vector2(2000, 0);
                }
            }

            // Ghost-skull cast visuals: three charge effects on frames 18, 34 and 50, offset 13
            // units right of the body or 22 units left when facing direction 3.
            if(enCurrentAction == Action.MagicCast && iSpellChosen == 1)
            {
                Vector2 v2Offset = new Vector2(13, 0);
                if(xOwner.byAnimationDirection == 3) { v2Offset.X = -22; }

                if(iCounter == 18)
                {
                    Animation xA = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Magic/ChargeSkullwave/Right"), new Vector2(4, 114), 4, 18, 46, 116, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    IEffect xEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xA));
                    xEffect.xRenderComponent.xTransform = xOwner.xTransform;
                    xEffect.xRenderComponent.fVirtualHeight = 10;
                    xEffect.xRenderComponent.v2OffsetRenderPos = v2Offset + new Vector2(8, 0);
                }
                if (iCounter == 34)
                {
                    Animation xA = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Magic/ChargeSkullwave/Right"), new Vector2(42, 114), 4, 18, 46, 116, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    xA.enSpriteEffect = SpriteEffects.FlipHorizontally;
                    IEffect xEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xA));
                    xEffect.xRenderComponent.xTransform = xOwner.xTransform;
                    xEffect.xRenderComponent.fVirtualHeight = 10;
                    xEffect.xRenderComponent.v2OffsetRenderPos = v2Offset + new Vector2(4, 0);
                    
                }
                if (iCounter == 50)
                {
                    // This third effect carries an animation instruction that, from its frame 9
                    // onward, sets its virtual height to the body's height plus 10. The effect's
                    // own height starts at -10.
                    Animation xA = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Magic/ChargeSkullwave/Front"), new Vector2(8, 117), 4, 18, 16, 118, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] {new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.AtOrAfter, 9), new AnimInsEvent(AnimInsEvent.EventType.SetVirtualHeight, xOwner.xRenderComponent.fVirtualHeight+10)) });
                    xA.enSpriteEffect = SpriteEffects.FlipHorizontally;
                    IEffect xEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xA));
                    xEffect.xRenderComponent.xTransform = xOwner.xTransform;
                    xEffect.xRenderComponent.fVirtualHeight = -10;
                    xEffect.xRenderComponent.v2OffsetRenderPos = v2Offset + new Vector2(5, -5);
                }
            }

            // SetupMidAttack waits until the movement block has cleared v2TargetOst on arrival.
            // The switch then happens on the same frame as the arrival.
            if(enCurrentAction == Action.SetupMidAttack)
            {
                // Entering the mid attack restarts iCounter, plays animation 7, makes the boss
                // untargetable and switches off its combat colliders.
                if(v2TargetOst == Vector2.Zero)
                {
                    enCurrentAction = Action.DuringMidAttack;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation(7);
                    if (!bHeadSeparated) { xHead.xRenderComponent.AsAnimated().SwitchAnimation(7); }
                    xWeapon.SwitchAnimation(7);
                    xOwner.xBaseStats.bUntargetable = true;
                    xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                }
            }
            else if(enCurrentAction == Action.DuringMidAttack)
            {
                // The frame gap between late random spawns depends on iCounter: 30 below 200, 20
                // up to 400, 15 from 401 to 730 and 40 after 730.
                int iSpawnRate = 20;
                int iStopSpawnAt = 730;
                
                if(iCounter < 200) { iSpawnRate = (int)(iSpawnRate*1.5f); }
                else if(iCounter > iStopSpawnAt)
                {
                    iSpawnRate *= 2;
                }
                else if (iCounter > 400)
                {
                    iSpawnRate = (int)(iSpawnRate * 0.75f);
                }

                // Rows of thrown objects start at frames 30, 180, 330, 480 and 630, 150 frames
                // apart.
                if(iCounter == 30 || iCounter == 30 + 150 || iCounter == 30 + 150 + 150 || iCounter == 30 + 150 + 150 + 150 || iCounter == 30 + 150 + 150 + 150 + 150)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // The row seed is below 10000 and is sent to clients, so the positions and
                        // the gap drawn from randMidAttack must come from the same ordered Next
                        // calls on both sides.
                        int iMidAttackSeed2 = CAS.RandomInLogic.Next(10000);
                        randMidAttack = new Random(iMidAttackSeed2);
                        // 18 points are spread across the slider rectangle about 15.8 units apart,
                        // starting at X 179, each at a random height between Y 371 and 406.
                        Rectangle recHorizontalSlider = new Rectangle(179, 371, 284, 35);
                        float fSpawnBoxAmount = 18f;
                        for (int i = 0; i < fSpawnBoxAmount; i++)
                        {
                            lv2MidAttackPlannedSpawns.Add(new Vector2(recHorizontalSlider.X + (recHorizontalSlider.Width / fSpawnBoxAmount) * i, recHorizontalSlider.Y + (float)randMidAttack.NextDouble() * recHorizontalSlider.Height));
                        }

                        //3 Get removed when the wave spawns, so we can make gaps randomly
                        int iStartPositionIndex = 3 + randMidAttack.Next((int)fSpawnBoxAmount - 6);
                        // The gap start is 3 plus a value from 0 to 11, so three consecutive
                        // points from index 3 to 16 are removed. The first three points and the
                        // last point always remain, leaving 15.
                        for (int i = 0; i < 3; i++) { lv2MidAttackPlannedSpawns.RemoveAt(iStartPositionIndex); }


                        // The dynamic-object ID pool is advanced by the row size (15) so later
                        // objects cannot reuse the IDs that this row takes one by one from
                        // iMidAttackDynamicID.
                        iStuffSpawnedThisRow = 0;
                        iMidAttackDynamicID = DynamicEnvironment.iIDPool;
                        iMidAttackBubbleSpellIDStart = ISpellInstance.iIDPool;

                        DynamicEnvironment.iIDPool += (ushort)lv2MidAttackPlannedSpawns.Count;

                        int iCommand = 8;
                        // Row command 8 sends eight floats: seed, slider rectangle, first dynamic
                        // ID, a 1 or 0 telling whether the row is past frame 300, and the first
                        // bubble spell ID.
                        float[] fPass = new float[] { iMidAttackSeed2, recHorizontalSlider.X, recHorizontalSlider.Y, recHorizontalSlider.Width, recHorizontalSlider.Height, iMidAttackDynamicID, iCounter > 300 ? 1 : 0, iMidAttackBubbleSpellIDStart };
                        SendClientInstruction((byte)iCommand, fPass);

                        // Rows after frame 300 (330, 480 and 630) turn one object into a splitting
                        // bubble. Its 1-based place in the row is 4 plus a value from 0 to 6, so
                        // one of objects 4 to 10. 50 spell IDs are reserved for it.
                        if (iCounter > 300)
                        {
                            iSpawnBubbleInMidAttack = 4 + randMidAttack.Next(lv2MidAttackPlannedSpawns.Count - 8);
                            ISpellInstance.iIDPool += 50;
                        }
                    }
                }

                // Planned spawns take precedence over the late random spawns and come out one
                // every second frame, so a row of 15 takes 30 frames. A row made at frame 30
                // spawns its first object on that same frame.
                if (lv2MidAttackPlannedSpawns.Count > 0)
                {
                    if (iCounter % 2 == 0)
                    {
                        Vector2 v2Offset = lv2MidAttackPlannedSpawns[0];
                        lv2MidAttackPlannedSpawns.RemoveAt(0);
                        DynamicEnvironmentCodex.ObjectTypes enDOT = DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_RandomThingy;
                        iStuffSpawnedThisRow += 1;
                        // The counter is 1-based and compared with the chosen bubble slot, so
                        // exactly one object in such a row becomes the bubble.
                        if(iStuffSpawnedThisRow == iSpawnBubbleInMidAttack) { enDOT = DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_SplittingBubble; }
                        TelekineticThing xOB = (TelekineticThing)Program.game._EntityMaster_AddDynamicEnvironment(iMidAttackDynamicID++, enDOT, v2Offset, 0, 1);
                        // Objects start invisible. On a client, all their colliders are switched
                        // off.
                        xOB.xRenderComponent.fAlpha = 0f;
                        if(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) { xOB.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All); }

                        Vector2 v2Dir = new Vector2(0, -1);
                        if (xOB != null)
                        {
                            //WTP with Alpha 0
                            Vector2 v2Start = xOwner.xTransform.v2Pos + new Vector2(20, -69);
                            // Each object is launched straight up from a point 20 units in front
                            // of and 69 above the body (mirrored for direction 3), with damage
                            // equal to the boss's attack.
                            if (xOwner.byAnimationDirection == 3) { v2Start = xOwner.xTransform.v2Pos + new Vector2(-20, -69); }
                            Vector2 v2RelativeStart = -v2Dir;
                            WizardTelekineticPoltergeistEffect xWTP = new WizardTelekineticPoltergeistEffect(v2Start, v2RelativeStart, null, xOB, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis);
                            xWTP.bOutOfWater = true;
                            xWTP.v2OverrideLaunchDir = v2Dir;
                            xWTP.iDamage = xOwner.xBaseStats.iATK;
                            Program.game._EntityMaster_AddWatcher(xWTP, true);
                            // The bubble is given the start of the spell-ID block reserved for its
                            // row.
                            if (enDOT == DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_SplittingBubble)
                            {
                                xOB.iSpellIDStart = iMidAttackBubbleSpellIDStart;
                            }
                        }
                    }
                }
                else if(iCounter > iStopSpawnAt && iCounter % iSpawnRate == 0)
                {
                    // After frame 730, with no row pending, a non-client spawns one object every
                    // 40 frames inside the left or right side area. Each area is shrunk by 10
                    // units on every side, and the choice is weighted by area width.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // On frames that are multiples of 40, iFreeze is a multiple of 5 exactly
                        // at frames 800, 1000, 1200 and so on, which spawn a bubble. Frames such
                        // as 760, 840 and 880 spawn a random object.
                        int iFreeze = (iCounter - 400) / iSpawnRate;

                        Rectangle recUsing;
                        int iRecChose = CAS.RandomInLogic.Next(colLeftAntiCol.iWidth + colRightAntiCol.iWidth);
                        if (iRecChose < colLeftAntiCol.iWidth)
                        {
                            recUsing = new Rectangle((int)colLeftAntiCol.Left + 10, (int)colLeftAntiCol.Top + 10, colLeftAntiCol.iWidth-20, colLeftAntiCol.iHeight-20);
                        }
                        else
                        {
                            recUsing = new Rectangle((int)colRightAntiCol.Left + 10, (int)colRightAntiCol.Top + 10, colRightAntiCol.iWidth-20, colRightAntiCol.iHeight-20);
                        }


                        Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(recUsing, CAS.RandomInLogic);

                        if(iFreeze % 5 == 0)
                        {
                            int iMaxMidAttackInWave = 1;
                            for(int i = 0; i < iMaxMidAttackInWave; i++)
                            {
                                MidAttackBubbleSpawn(v2Pos, DynamicEnvironment.iIDPool, ISpellInstance.iIDPool);
                                // Each bubble takes one dynamic ID and reserves 50 spell IDs;
                                // random objects take one dynamic ID.
                                DynamicEnvironment.iIDPool++; ISpellInstance.iIDPool += 50;
                            }
                        }
                        else { MidAttackRandomThingSpawn(v2Pos, DynamicEnvironment.iIDPool); DynamicEnvironment.iIDPool++; }
                    }
                }
                // On exactly frame 730 a non-client spawns the bridge once, taking one dynamic ID.
                if(iCounter == iStopSpawnAt)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        MidAttackBridgeSpawn(DynamicEnvironment.iIDPool);
                        DynamicEnvironment.iIDPool++;
                    }
                }
            }
            else if(enCurrentAction == Action.LosingHead_GoingMid)
            {
                // At frame 30 the boss is sent to (320, 381) and the camera to a point 30 units
                // above it. The movement block turns this into LosingHead_IsMid on arrival. At
                // frame 60 animation 101 starts.
                if(iCounter == 30)
                {
                    v2TargetOst = new Vector2(320, 381);
                    Program.game._EntityMaster_AddWatcher(new MoveCameraToPosition(v2TargetOst + new Vector2(0,-30), 1), true);
                }
                if(iCounter == 60)
                {
                    SwitchAnimationInAll(101);
                }
            }
            else if(enCurrentAction == Action.LosingHead_IsMid)
            {
                // Head-loss timeline: a bubble on the body at frame 1, the eyes-open animation 30
                // at 110, a bubble on the head at 170, and the return to combat at 250.
                if(iCounter == 1)
                {
                    ArbitraryChatBubble xTextBubble = new ArbitraryChatBubble(Vector2.Zero, "GhostShip_CaptainBones_CutOffHead01", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
                    xTextBubble.xAttachToThis = xOwner.xTransform;
                    Program.game._EntityMaster_AddWatcher(xTextBubble, true);
                    xTextBubble.xChatRC.v2OffsetRenderPos = new Vector2(10f, -60f);
                }

                int iSkullOpenEyesCounter = 110;
                if(iCounter == iSkullOpenEyesCounter)
                {
                    xOwner.xRenderComponent.SwitchAnimation(30);
                    xWeapon.SwitchAnimation(30);
                    xHead.xRenderComponent.AsAnimated().SwitchAnimation(30);
                }
                if(iCounter == iSkullOpenEyesCounter + 60)
                {
                    int iTimeToShow = 120;
                    ArbitraryChatBubble xTextBubble = new ArbitraryChatBubble(Vector2.Zero, "GhostShip_CaptainBones_CutOffHead02", true, 120, iTimeToShow, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
                    xTextBubble.xAttachToThis = xHead.xTransform;
                    Program.game._EntityMaster_AddWatcher(xTextBubble, true);
                    xTextBubble.xChatRC.v2OffsetRenderPos = new Vector2(10f, -60f);
                    // The second bubble is attached to the head's transform, and a watcher copies
                    // the head's render offset onto it so the bubble also follows the head's
                    // hover.
                    Program.game._EntityMaster_AddWatcher(new MatchRenderOffsetWatcher(xHead.xRenderComponent, xTextBubble.xChatRC, new Vector2(0,0)), true);
                }
                // At frame 250 the camera returns to the player and the boss becomes damageable,
                // collidable and targetable again, resuming in Chillin from iCounter 0.
                if(iCounter == iSkullOpenEyesCounter + 60 + 80)
                {
                    Program.game._EntityMaster_AddWatcher(new MoveCameraToPlayer_UsingPosition(1), true);
                    enCurrentAction = Action.Chillin;
                    iCounter = 0;
                    xOwner.xBaseStats.bDamageIneffective = false;
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                    xOwner.xBaseStats.bUntargetable = false;
                }
            }

            if (enCurrentAction == Action.TurningLeft || enCurrentAction == Action.TurningRight || enCurrentAction == Action.MagicCast || enCurrentAction == Action.NormalAttack)
            {
                // Turns, casts and swings end when the body's animation has returned to idle 0 or
                // 1.
                if (xOwner.xRenderComponent.iActiveAnimation <= 1)
                {
                    // After a cast, a non-client looks for a spot 50 to 120 units away in a random
                    // direction inside the home rectangle and sends it with command 18. If none of
                    // the first 100 tries lands inside, no target is set and the boss stays in
                    // place.
                    if (enCurrentAction == Action.MagicCast && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        int iTriesBeforeNumberShownOff = 0;
                        while (true)
                        {
                            Vector2 v2CastTo = xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * (50f + (70f * (float)CAS.RandomInLogic.NextDouble()));
                            if (recHomeRectangle.Contains(Utility.Vector2ToPoint(v2CastTo)) && iTriesBeforeNumberShownOff < 100)
                            {
                                v2TargetOst = v2CastTo;
                                int iCommand = 18;
                                float[] fPass = new float[] { v2TargetOst.X, v2TargetOst.Y };
                                SendClientInstruction((byte)iCommand, fPass);
                                break;
                            }
                            // The try counter is compared before it is increased, so tries 0 to 99
                            // can be accepted and the 101st try only ends the loop.
                            if(iTriesBeforeNumberShownOff++ >= 100) { break; }
                        }
                    }
                    // Clearing the flat speed bonus undoes the approach speed set for a normal
                    // attack.
                    xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0;
                    enCurrentAction = Action.Chillin;
                }
            }

            // Runs at the end of every frame that reaches this point, keeping head and sword in
            // step with the body.
            UpdateHeadAndSword();

            // The separated head runs its own cycle on iSkullBoiCounter, independent of the body's
            // action.
            if(xHead != null && bHeadSeparated)
            {
                iSkullBoiCounter += 1;

                // The cycle is 300 frames, or 250 at any difficulty above 0. The spell is chosen
                // 100 frames before the end (frame 200 or 150), and the spell is resolved on the
                // cycle's last frame (299 or 249).
                int iSkullPartyTime = 300 - ((CAS.DifficultySetting>0) ? 50 : 0);
                int iSkullPartyTimeBeforeCalculation = iSkullPartyTime - 100;
                int iHeadSpellsRatio = iSkullPartyTime - 1;

                int iCounterAltered = iSkullBoiCounter % iSkullPartyTime;

                //Hover Propreties
                int iHoverPretime = 200;
                // The head hovers ±8 units around the core offset with a 200-frame period. The
                // value is rewritten every frame, so the fly-off lift below is added on top of it.
                int iHoverTime = iSkullBoiCounter % iHoverPretime;
                float fPercentHover = (float)Math.Sin((iHoverTime / (float)iHoverPretime) * 2 * MathHelper.Pi)*8;
                xHead.xRenderComponent.v2OffsetRenderPos.Y = fSkullBoiCoreOffsetY + fPercentHover;

                //Skull Left-Right
                if (iHeadFlyOffCounter > 0)
                {
                    // Fly-off arc: for the first 60 frames the head rises and falls along half a
                    // sine, up to 60 units at frame 30, while moving sideways at 3.
                    float fApproxTotalTime = 60f;
                    float fPrehoverVal = 0f;
                    float fStartingHoverHigh = 60f;

                    v2SkullBoiDir = new Vector2(3, 0);

                    if(iHeadFlyOffCounter <= fApproxTotalTime)
                    {
                        fPrehoverVal = (float)Math.Sin((iHeadFlyOffCounter / fApproxTotalTime) * Math.PI);
                    }
                    else
                    {
                        // After frame 60 the sine continues from pi with a period of 60 frames, so
                        // the head bobs below and above its hover line. The height falls by 4 per
                        // half-wave, from 16 to 0 by frame 180. The sideways speed falls from 3 to
                        // -1 over the same 120 frames.
                        float fNewTime = iHeadFlyOffCounter - fApproxTotalTime;
                        float fNewProgressOfHalfWay = ((fNewTime / (fApproxTotalTime / 2f)) * (float)Math.PI) + (float)Math.PI;
                        fPrehoverVal = (float)Math.Sin(fNewProgressOfHalfWay);

                        fStartingHoverHigh = 20f - (fNewProgressOfHalfWay / (float)Math.PI) * 4f;
                        v2SkullBoiDir = new Vector2(3 - 2*(fNewTime/fApproxTotalTime), 0);
                    }

                    xHead.xRenderComponent.v2OffsetRenderPos.Y -= fPrehoverVal * fStartingHoverHigh;

                    // The arc ends and resets after 180 frames; while it runs, it overwrites
                    // v2SkullBoiDir on every frame.
                    if(iHeadFlyOffCounter == (int)fApproxTotalTime*3) { iHeadFlyOffCounter = 0; }
                    else { iHeadFlyOffCounter += 1; }
                }

                // During both defeat states the head neither wanders nor casts.
                if(enCurrentAction != Action.DefeatCutscene_GoingToMid && enCurrentAction != Action.DefeatCutscene_InRogueLike)
                {
                    // Three of every four cycles are active. In the fourth, the head only advances
                    // the spell count at the cycle's end, so it rests for one full cycle.
                    if (iHeadSeparatedSpellsDone % 4 < 3)
                    {
                        //Skull Run Around
                        if (iCounterAltered < iSkullPartyTimeBeforeCalculation)
                        {
                            // Before the decision frame the head drifts 0.35 times its direction
                            // per frame.
                            xHead.xTransform.v2Pos += v2SkullBoiDir * 0.35f;
                            // At cycle frames 0 and 140 a non-client picks a new direction. It
                            // forces X back inward past 225 or 430 and Y inward with ±0.6 past 383
                            // or 415, so the head stays in that box. Position and direction are
                            // sent with command 21.
                            if (iCounterAltered % 140 == 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            {
                                v2SkullBoiDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                                if (xHead.xTransform.v2Pos.X > 430) { v2SkullBoiDir.X = -1; }
                                else if (xHead.xTransform.v2Pos.X < 225) { v2SkullBoiDir.X = 1; }
                                if (xHead.xTransform.v2Pos.Y < 383) { v2SkullBoiDir.Y = 0.6f; }
                                else if (xHead.xTransform.v2Pos.Y > 415) { v2SkullBoiDir.Y = -0.6f; }

                                int iCommand = 21;
                                float[] fPass = new float[] { xHead.xTransform.v2Pos.X, xHead.xTransform.v2Pos.Y, v2SkullBoiDir.X, v2SkullBoiDir.Y };
                                SendClientInstruction((byte)iCommand, fPass);
                            }
                        }

                        //Skull Cast Time
                        if (iCounterAltered == iSkullPartyTimeBeforeCalculation && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            // The draw repeats until it differs from the previous raw choice, so
                            // the same spell never comes twice in a row. The comparison uses the
                            // value from before 3 is remapped to 4.
                            do
                            {
                                iSpellChosen = CAS.RandomInLogic.Next(4);
                            }
                            while (iLatestMagicChoice == iSpellChosen);

                            iLatestMagicChoice = iSpellChosen;
                            if (iSpellChosen == 3) { iSpellChosen = 4; }

                            // The ghost-skull spell draws and sends a fresh seed and resets both
                            // real-skull counters, as the body's cast does. Other spells send only
                            // their number with command 20.
                            if (iSpellChosen == 1)
                            {
                                iTopSkullsInRealWorld = 0;
                                iBotSkullsInRealWorld = 0;
                                int iMagicSeed = CAS.RandomInLogic.Next(100000);
                                randGhostSkullParty = new Random(iMagicSeed);
                                int iCommand = 20;
                                float[] fPass = new float[] { 1f, iMagicSeed };
                                SendClientInstruction((byte)iCommand, fPass);
                            }
                            else
                            {
                                int iCommand = 20;
                                float[] fPass = new float[] { iSpellChosen };
                                SendClientInstruction((byte)iCommand, fPass);
                            }

                            // The cast is started through the animation-callback path with a
                            // function-call event carrying 1f, the same path an animation
                            // instruction would take.
                            OnAnimationCallback(new AnimationInstruction(null, new AnimInsEvent(AnimInsEvent.EventType.FunctionCall, 1f)));
                        }

                        // On the cycle's last frame the callback is run with 2f and the spell
                        // count is increased, on every role. A channel effect still alive is then
                        // marked for destruction.
                        if (iCounterAltered == iHeadSpellsRatio)
                        {
                            OnAnimationCallback(new AnimationInstruction(null, new AnimInsEvent(AnimInsEvent.EventType.FunctionCall, 2f)));
                            iHeadSeparatedSpellsDone += 1;

                            if(xChannelEffect != null) { xChannelEffect.bToBeDestroyed = true; }
                        }
                    }
                    else if (iCounterAltered == iHeadSpellsRatio)
                    {
                        // In the rest cycle the count still increases at the cycle's end, so the
                        // next cycle is active again.
                        iHeadSeparatedSpellsDone += 1;
                    }  
                }                
            }
        }
    }
}

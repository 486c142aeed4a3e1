/*
 * Runs a boss's sword attacks as a state machine that advances one step per call. iSwordSpinState
 * picks the phase and iSwordSpinCounter, incremented on every call, times the events inside it; a
 * phase usually hands off by setting the next state and zeroing the counter. The state groups are
 * 1–7 (spin, lock on, chase, return), 20–21 (dash swing chained through iMainState 11–13, then
 * feeding the sword back), 30–32 (straight launch with a bounce collider), 40–42 (ice blast),
 * 50–52 (fire blast), and 60–62 with 69 (repeated throws). Phases pass values to one another
 * through dsoVariables, chiefly the sword AttackPhase under "SwordAP", plus aims, targets, throw
 * counts and flags such as "CrownVersion". Choices that depend on where the locked-on player
 * stands are made only when the role is not Client and are broadcast with SendClientInstruction;
 * on a client, those branches are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Watchers;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
    public partial class DadBossAI : EnemyBehaviour
    {
        /// <summary>
        /// Advances the sword state machine by one step. The counter is raised before the state
        /// dispatch, so the first call after a state change sees iSwordSpinCounter == 1, never 0.
        /// Checks such as "== 1" and "== 12" rely on this. Most states move the sword either
        /// through xBrandFlyW.v2CurrentOffsetFromDad, an offset from the boss, or by writing
        /// xBrandFlyW.xArc.xTransform.v2Pos directly while fSpeedFactor is 0.
        /// </summary>
        public void UpdateSword()
        {
            // Client catch-up: while iClientDelayToCover_Sword is positive, the call recurses once
            // before doing its own step, so one outer call advances the machine twice.
            // bInExtraUpdate_Sword stops the nested call from recursing again. For example, a
            // delay of 3 makes the next three calls each run two steps, after which the delay
            // reaches 0 and calls run single steps again.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && iClientDelayToCover_Sword > 0 && !bInExtraUpdate_Sword)
            {
                bInExtraUpdate_Sword = true;
                UpdateSword();
                iClientDelayToCover_Sword--;
                bInExtraUpdate_Sword = false;
            }

            // The counter keeps running in every state, including the idle state 0. A negative
            // value left on entering idle, such as the -120 set at the end of state 7, therefore
            // climbs back toward zero over the following calls.
            iSwordSpinCounter++;
            if (iSwordSpinState == 0)
            {
                return;
            }
            else if (iSwordSpinState == 1)
            {
                // Wind-up timeline. Count 1 starts the spin cue, count 36 switches the arc
                // animation and starts the loop cue, and count 64 moves to state 2 and builds the
                // hit box. The loop cue is kept in cueNormalBladeLoop so that state 7 or state 61
                // can stop it later.
                if (iSwordSpinCounter == 1)
                {
                    CAS.SoundSystem.PlayCue("Dad_SwordSpinStart", xBrandFlyW.xArc.xTransform);
                }
                if (iSwordSpinCounter == 36)
                {
                    xBrandFlyW.xArc.SwitchAnimation(5);
                    cueNormalBladeLoop = CAS.SoundSystem.PlayCue("Dad_SwordSpinLoop", xBrandFlyW.xArc.xTransform);
                }
                if (iSwordSpinCounter == 64)
                {
                    iSwordSpinState = 2;
                    iSwordSpinCounter = 0;
                    // Automatic trails are turned off while the sword is driven by this method;
                    // the states below add their own ghost images instead. The flag is set back to
                    // true when the sword is returned, in states 6, 32, 42, 52 and 69.
                    xBrandFlyW.bAutoCreateTrails = false;
                    //Create AP
                    AttackPhase xSwordAP = new AttackPhase(xArtifact_Sword);
                    // The collider is mounted on the sword's render transform, so it follows the
                    // sword wherever later states move it. Its radius is 18 and it sits 4 units
                    // below the sword's render offset. The same setup is repeated in states 30,
                    // 40, 50 and 60.
                    SphereCollider xScol = new SphereCollider(18, new Vector2(0, 4) + xArtifact_Sword.xRenderComponent.v2OffsetRenderPos, xArtifact_Sword.xRenderComponent.xTransform, 0, xArtifact_Sword);
                    xScol.xAttackPhase = xSwordAP;
                    xScol.SetWarp(new Vector2(1, 0.8f));
                    xSwordAP.lxCurrentColliders.Add(xScol);
                    // Damage comes from the owner's base ATK. Knockback is 25 normally and 10 on a
                    // perfect guard.
                    xSwordAP.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                    xSwordAP.xStats.fKnockBack = 25;
                    xSwordAP.xStats.fKnockBackOnPerfectGuard = 10;
                    xSwordAP.xStats.bKnockbackShieldRedistribution = false;
                    // The knockback direction points outward from the boss, taken at its position
                    // plus the arc's render offset, through the sword's rendered position. States
                    // 2 and 3 recompute it on every count so that it keeps matching the sword's
                    // place on the orbit.
                    xSwordAP.xStats.v2AttackDirectionOverride = Utility.Normalize(xBrandFlyW.RenderedPosition - (xOwner.xTransform.v2Pos + xBrandFlyW.xArc.v2OffsetRenderPos));
                    // Each sword AttackPhase built in this method is handed to a
                    // RemoveHitEntitiesIndividuallyFromAPAfterDelay watcher with the value 30.
                    Program.GetTheGame()._EntityMaster_AddWatcher(new RemoveHitEntitiesIndividuallyFromAPAfterDelay(xSwordAP, 30));
                    // Only the Players and Neutrals layers are added as targets for this attack
                    // phase.
                    xSwordAP.lenLayers.Add(Collider.ColliderLayers.Players);
                    xSwordAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                    xSwordAP.RegisterCurrent();
                    // Later states read this entry back and cast it to AttackPhase without
                    // checking whether it exists. That means a state which builds the phase must
                    // run before any state that reads it.
                    dsoVariables["SwordAP"] = xSwordAP;
                }
            }
            //Spin
            else if (iSwordSpinState == 2 || iSwordSpinState == 3)
            {
                // One orbit takes 60 counts, or 40 counts with "CrownVersion". Worked example: at
                // count 90 with a 60-count period, fPercent = (90 % 60) / 60 = 0.5 and the angle
                // is π, which puts the sword halfway around the orbit.
                float iDuration = 60;
                if (dsoVariables.ContainsKey("CrownVersion")) { iDuration = 40; }
                float fPercent = (iSwordSpinCounter % iDuration) / iDuration;
                float fAngle = MathHelper.TwoPi * fPercent;

                // The orbit is an ellipse. Its radius is 40 horizontally and 40 × 0.65 = 26
                // vertically, so it is 80 units wide and 52 units tall around the boss.
                xBrandFlyW.v2CurrentOffsetFromDad = Utility.RadiansToVector2(fAngle) * (40) * new Vector2(1, 0.65f);

                // A ghost image is added every third count. The green colour (122, 243, 69) is
                // used for every trail in this file except states 41, 51 and 61, which replace it
                // with LightBlue.
                if (iSwordSpinCounter % 3 == 0)
                {
                    Color cC = new Color(122, 243, 69);
                    Program.GetTheGame()._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBrandFlyW.xArc.xTransform.v2Pos, xBrandFlyW.xArc, cC, 0.03f, 0.5f));
                }

                AttackPhase xSwordAP = (AttackPhase)dsoVariables["SwordAP"];
                xSwordAP.xStats.v2AttackDirectionOverride = Utility.Normalize(xBrandFlyW.RenderedPosition - (xOwner.xTransform.v2Pos + xBrandFlyW.xArc.v2OffsetRenderPos));

                //Lock onto player
                if (iSwordSpinState == 2)
                {
                    // Count 60 of state 2 is one full orbit at the normal period. Outside the
                    // Client role, the player's current position becomes v2PassiveTargetPos and is
                    // sent as instruction 2. Both roles restart the amulet bullet sequence at
                    // state 1, make the amulet follow the boss exactly, and switch the boss
                    // animation.
                    if (iSwordSpinCounter == 60)
                    {
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            //Set passive target position
                            v2PassiveTargetPos = xPlayerLockedOnto.xTransform.v2Pos;
                            SendClientInstruction(2, v2PassiveTargetPos.X, v2PassiveTargetPos.Y, 1);
                        }

                        iAmuletBulletState = 1;
                        iAmuletBulletCounter = 0;
                        xAmaletFlyW.bMatchDadMovementsPerfectly = true;
                        xOwner.xRenderComponent.SwitchAnimation(24);
                    }

                    // State 2 spins for 180 counts in total before the aim-matching spin of state
                    // 3 begins.
                    if (iSwordSpinCounter == 180)
                    {
                        iSwordSpinState = 3;
                        iSwordSpinCounter = 0;
                    }
                }
                else if (iSwordSpinState == 3)
                {
                    // The sword is released once its outward direction, from the boss to the
                    // sword, lines up with the direction from the sword to the player. The test is
                    // that the two unit vectors lie within 0.1 of each other, which is an angle of
                    // about 2·asin(0.05) ≈ 5.7°. The sword is also released after 120 counts if
                    // the directions never line up. A client never leaves state 3 from inside this
                    // method.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        Vector2 v2Desired = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xBrandFlyW.RenderedPosition);
                        Vector2 v2Current = Utility.Normalize(xBrandFlyW.RenderedPosition - (xOwner.xTransform.v2Pos + xBrandFlyW.xArc.v2OffsetRenderPos));
                        if (Vector2.Distance(v2Desired, v2Current) <= 0.1f || iSwordSpinCounter >= 120)
                        {
                            bool bTimedOut = iSwordSpinCounter >= 120;
                            iSwordSpinState = 4;
                            iSwordSpinCounter = 0;
                            // The arc animation runs at 1.33× speed from here until it is changed
                            // again.
                            xBrandFlyW.xArc.fAnimationTimeWarp = 1.33f;

                            if (bTimedOut)
                            {
                                // The timed-out flag changes state 4 in two ways: the sword is no
                                // longer re-aimed, and the final direction is measured from the
                                // sword rather than from the boss. Instruction 19 passes 1 for a
                                // timeout and 0 for a match.
                                dsoVariables["SwordTargetingTimedOut"] = true;
                            }
                            SendClientInstruction(19, bTimedOut ? 1 : 0);
                        }
                    }
                }
            }
            else if (iSwordSpinState == 4)
            {
                // This direction runs from the boss, at its position plus the arc render offset,
                // to the player. It is recomputed on every count of state 4 and is also written
                // into the knockback direction.
                Vector2 v2Dir = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - (xOwner.xTransform.v2Pos + xBrandFlyW.xArc.v2OffsetRenderPos));
                AttackPhase xSwordAP = (AttackPhase)dsoVariables["SwordAP"];
                xSwordAP.xStats.v2AttackDirectionOverride = v2Dir;

                int iStateCounter = 30;
                // For the first 30 counts the sword is placed on the orbit ellipse at the point
                // facing the player, so it tracks the player as they move. A timed-out spin skips
                // this step and keeps the sword where it stopped.
                if (iSwordSpinCounter <= iStateCounter && !dsoVariables.ContainsKey("SwordTargetingTimedOut"))
                {
                    //Re-aim
                    xBrandFlyW.v2CurrentOffsetFromDad = v2Dir * (40) * new Vector2(1, 0.65f);
                }

                // At count 30 the lock direction is fixed outside the Client role. After a
                // timeout, the sword was not re-aimed, so the direction is measured from the
                // sword's own rendered position to the player. The direction is stored for state
                // 5, shown with a throw indicator, and sent as instruction 3 together with the arc
                // position.
                if (iSwordSpinCounter == iStateCounter)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        if (dsoVariables.ContainsKey("SwordTargetingTimedOut"))
                        { v2Dir = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xBrandFlyW.RenderedPosition); }
                        dsoVariables["SwordLockOnDir"] = v2Dir;

                        CreateThrowIndicatorEffect(xBrandFlyW.RenderedPosition, v2Dir);
                        SendClientInstruction(3, v2Dir.X, v2Dir.Y, xBrandFlyW.xArc.xTransform.v2Pos.X, xBrandFlyW.xArc.xTransform.v2Pos.Y);
                    }

                }
                // The chase starts at count 45 or later. Outside the Client role it starts right
                // away. A client waits until a "GotLockOn" entry exists and removes that entry as
                // it starts. fSpeedFactor is set to 0 because state 5 writes the sword position
                // directly.
                if (iSwordSpinCounter >= 45 && (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || dsoVariables.ContainsKey("GotLockOn")))
                {
                    CAS.SoundSystem.PlayCue("Dad_SwordChase", xBrandFlyW.xArc.xTransform);
                    dsoVariables.Remove("GotLockOn");
                    iSwordSpinState = 5;
                    iSwordSpinCounter = 0;
                    xBrandFlyW.fSpeedFactor = 0;
                }
            }
            else if (iSwordSpinState == 5)
            {
                if (iSwordSpinCounter % 3 == 0)
                {
                    Color cC = new Color(122, 243, 69);
                    Program.GetTheGame()._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBrandFlyW.xArc.xTransform.v2Pos, xBrandFlyW.xArc, cC, 0.03f, 0.5f));
                }

                // The sword flies 10 units per count along the stored lock direction. For example,
                // a wall 300 units away is reached after 30 counts. The chase ends only once the
                // sword's transform leaves recHomeRectangle.
                Vector2 v2Dir = (Vector2)dsoVariables["SwordLockOnDir"];
                xBrandFlyW.xArc.xTransform.v2Pos += v2Dir * 10;

                //Update knockback dir
                AttackPhase xSwordAP = (AttackPhase)dsoVariables["SwordAP"];
                xSwordAP.xStats.v2AttackDirectionOverride = v2Dir;

                if (!recHomeRectangle.Contains(Utility.Vector2ToPoint(xArtifact_Sword.xTransform.v2Pos)))
                {
                    iSwordSpinState = 6;
                    iSwordSpinCounter = 0;
                    // The offset is set to the sword's current position relative to the boss. The
                    // sword's position expressed as an offset from the boss therefore matches
                    // where it already is.
                    xBrandFlyW.v2CurrentOffsetFromDad = (xArtifact_Sword.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Outside the Client role, a point for the boss to move toward is chosen.
                        // v2X lies on the boss's vertical line and v2Y lies on its horizontal
                        // line, each projected along the direction from the sword to the player,
                        // and the one nearer the boss is used. Example: boss at (0,0), sword at
                        // (100,50), direction (-0.6,0.8) gives v2X = (0,130) and v2Y = (70,0). The
                        // squared distances are 16900 and 4900, so (70,0) is chosen.
                        Vector2 v2Dir2 = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xBrandFlyW.RenderedPosition);
                        Vector2 v2X = new Vector2(xOwner.xTransform.v2Pos.X, xBrandFlyW.RenderedPosition.Y + MathHelper.Distance(xOwner.xTransform.v2Pos.X, xBrandFlyW.RenderedPosition.X) * v2Dir2.Y);
                        Vector2 v2Y = new Vector2(xBrandFlyW.RenderedPosition.X + MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xBrandFlyW.RenderedPosition.Y) * v2Dir2.X, xOwner.xTransform.v2Pos.Y);
                        Vector2 v2ToUse;
                        if (Vector2.DistanceSquared(v2X, xOwner.xTransform.v2Pos) < Vector2.DistanceSquared(v2Y, xOwner.xTransform.v2Pos)) { v2ToUse = v2X; } else { v2ToUse = v2Y; }

                        //Set passive target position
                        v2PassiveTargetPos = v2ToUse;
                        SendClientInstruction(2, v2PassiveTargetPos.X, v2PassiveTargetPos.Y, 1);
                    }
                }
            }
            else if (iSwordSpinState == 6)
            {
                // While the sword returns, ghost images continue every third count. After 38
                // counts the orbit offset is reset to (20,0), pull speed 0.08 is set, automatic
                // trails come back on, and the machine moves to state 7.
                if (iSwordSpinCounter % 3 == 0)
                {
                    Color cC = new Color(122, 243, 69);
                    Program.GetTheGame()._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBrandFlyW.xArc.xTransform.v2Pos, xBrandFlyW.xArc, cC, 0.03f, 0.5f));
                }
                if (iSwordSpinCounter == 38)
                {
                    xBrandFlyW.v2CurrentOffsetFromDad = new Vector2(20, 0);
                    xBrandFlyW.fSpeedFactor = 0.08f;
                    xBrandFlyW.bAutoCreateTrails = true;
                    iSwordSpinCounter = 0;
                    iSwordSpinState = 7;
                    CAS.SoundSystem.PlayCue("Dad_SwordChase", xBrandFlyW.xArc.xTransform);
                }
            }
            else if (iSwordSpinState == 7)
            {
                // In state 7 the knockback direction follows the sword's actual MovementDirection.
                // At count 26 the arc animation switches and the loop cue stops. At count 40 the
                // attack phase is unregistered and removed, the counter is set to -120, and the
                // machine goes idle with the pull speed at 0.5.
                AttackPhase xSwordAP = (AttackPhase)dsoVariables["SwordAP"];
                xSwordAP.xStats.v2AttackDirectionOverride = xBrandFlyW.MovementDirection;
                if (iSwordSpinCounter == 26)
                {
                    xBrandFlyW.xArc.SwitchAnimation(7);
                    if (cueNormalBladeLoop != null) { cueNormalBladeLoop.Stop(); }
                }
                //Done! Cleanup wait
                if (iSwordSpinCounter == 40)
                {
                    xSwordAP.UnregisterCurrent();
                    dsoVariables.Remove("SwordAP");
                    iSwordSpinCounter = -120;
                    iSwordSpinState = 0;
                    xBrandFlyW.fSpeedFactor = 0.5f;
                }
            }
            //Return with sword into Dad
            else if (iSwordSpinState == 20)
            {
                // Dash swing. Counts 1 through 8 are the wind-up, and the dash starts after count
                // 8. At count 1 the boss's current animation is mapped to the next animation in
                // its direction family, so each of the three steps in a family advances to the
                // following one. An animation outside these twelve ids is left unchanged.
                int i = 8;
                if (iSwordSpinCounter == 1)
                {
                    if (xOwner.xRenderComponent.iActiveAnimation == 1)//DOWN
                    {
                        xOwner.xRenderComponent.SwitchAnimation(40);
                    }
                    else if (xOwner.xRenderComponent.iActiveAnimation == 41)//DOWN
                    {
                        xOwner.xRenderComponent.SwitchAnimation(42);
                    }
                    else if (xOwner.xRenderComponent.iActiveAnimation == 43)//DOWN
                    {
                        xOwner.xRenderComponent.SwitchAnimation(44);
                    }
                    else if (xOwner.xRenderComponent.iActiveAnimation == 0)//UP
                    {
                        xOwner.xRenderComponent.SwitchAnimation(30);
                    }
                    else if (xOwner.xRenderComponent.iActiveAnimation == 31)//UP
                    {
                        xOwner.xRenderComponent.SwitchAnimation(32);
                    }
                    else if (xOwner.xRenderComponent.iActiveAnimation == 33)//UP
                    {
                        xOwner.xRenderComponent.SwitchAnimation(34);
                    }
                    else if (xOwner.xRenderComponent.iActiveAnimation == 2)//RIGHT
                    {
                        xOwner.xRenderComponent.SwitchAnimation(50);
                    }
                    else if (xOwner.xRenderComponent.iActiveAnimation == 51)//RIGHT
                    {
                        xOwner.xRenderComponent.SwitchAnimation(52);
                    }
                    else if (xOwner.xRenderComponent.iActiveAnimation == 53)//RIGHT
                    {
                        xOwner.xRenderComponent.SwitchAnimation(54);
                    }
                    else if (xOwner.xRenderComponent.iActiveAnimation == 3)//LEFT
                    {
                        xOwner.xRenderComponent.SwitchAnimation(60);
                    }
                    else if (xOwner.xRenderComponent.iActiveAnimation == 61)//LEFT
                    {
                        xOwner.xRenderComponent.SwitchAnimation(62);
                    }
                    else if (xOwner.xRenderComponent.iActiveAnimation == 63)//LEFT
                    {
                        xOwner.xRenderComponent.SwitchAnimation(64);
                    }
                }
                if (iSwordSpinCounter == 1)
                {
                    // During the wind-up the boss steps backward against its facing direction, by
                    // 2 units at count 1 and by 1 unit at count 5.
                    xOwner.xTransform.v2Pos -= Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 2;
                }
                else if (iSwordSpinCounter == 5)
                {
                    xOwner.xTransform.v2Pos -= Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 1;
                }
                if (iSwordSpinCounter == i)
                {
                    // The slash cue at the end of the wind-up depends on iMainState: 11, 12 and 13
                    // each have their own cue, and any other value plays no cue.
                    if (iMainState == 11) { CAS.SoundSystem.PlayCue("Dad_TeleportSlash01", xOwner.xTransform.v2Pos); }
                    else if (iMainState == 12) { CAS.SoundSystem.PlayCue("Dad_TeleportSlash02", xOwner.xTransform.v2Pos); }
                    else if (iMainState == 13) { CAS.SoundSystem.PlayCue("Dad_TeleportSlashFinal", xOwner.xTransform.v2Pos); }
                }
                if (iSwordSpinCounter > i)//Dash
                {
                    // iCounter counts dash steps from 1, and one full swing takes 16 steps. The
                    // sign of fM records the direction in which the sword sweeps. A negative fM
                    // selects the animation bank starting at 40 instead of the one starting at 10,
                    // and it flips the half-frame correction applied below.
                    int iCounter = iSwordSpinCounter - i;
                    float iMidDur = 16;
                    float fPercent = (iCounter % iMidDur) / iMidDur;
                    float fM = 16;
                    float fAngle = MathHelper.TwoPi * fPercent;
                    //Adjust spinning angle
                    AttackPhase xSwordAP = (AttackPhase)dsoVariables["SwordAP"];
                    // Each facing (byAnimationDirection 0–3) rotates or mirrors the base angle so
                    // that the swing starts on the correct side. The "MirrorSwing" entry selects
                    // the reversed set. On the first dash step, the boss also switches to that
                    // facing's swing animation.
                    if (!dsoVariables.ContainsKey("MirrorSwing"))
                    {
                        if (xOwner.byAnimationDirection == 0) { fAngle += MathHelper.Pi / 2; if (iCounter == 1) { xOwner.xRenderComponent.SwitchAnimation(31); } }
                        else if (xOwner.byAnimationDirection == 1) { fAngle = MathHelper.Pi - fAngle; fM = -fM; if (iCounter == 1) { xOwner.xRenderComponent.SwitchAnimation(41); } }
                        else if (xOwner.byAnimationDirection == 2) { if (iCounter == 1) { xOwner.xRenderComponent.SwitchAnimation(51); } fAngle -= MathHelper.Pi / 2; }
                        else if (xOwner.byAnimationDirection == 3) { if (iCounter == 1) { xOwner.xRenderComponent.SwitchAnimation(61); } }
                    }
                    else
                    {
                        if (xOwner.byAnimationDirection == 0) { //UP
                            fAngle = MathHelper.Pi/2 - fAngle;
                            fM = -fM; if (iCounter == 1) { xOwner.xRenderComponent.SwitchAnimation(33); }
                        }
                        else if (xOwner.byAnimationDirection == 1) {//DOWN
                            fAngle = MathHelper.Pi + fAngle; if (iCounter == 1) { xOwner.xRenderComponent.SwitchAnimation(43); }
                        }
                        else if (xOwner.byAnimationDirection == 2)
                        {//RIGHT
                            fAngle = MathHelper.Pi/-2 - fAngle; fM = -fM; if (iCounter == 1) { xOwner.xRenderComponent.SwitchAnimation(53); }
                        }
                        else if (xOwner.byAnimationDirection == 3)
                        {//LEFT
                            if (iCounter == 1) { xOwner.xRenderComponent.SwitchAnimation(63); }
                            fAngle = -fAngle;  fM = -fM;
                        }
                    }

                    //Adjust sword swing animation
                    float iTotalAnglesToDo = fAngle / (MathHelper.TwoPi);
                    while (iTotalAnglesToDo < 0) { iTotalAnglesToDo += 1; }
                    while (iTotalAnglesToDo > 1) { iTotalAnglesToDo -= 1; }
                    if (fM < 0) { iTotalAnglesToDo += (1) / 24f; }
                    else { iTotalAnglesToDo -= (1) / 24f; }
                    int dFrame = (int)(iTotalAnglesToDo * 12);
                    if (iTotalAnglesToDo < 0) { dFrame = 0; }
                    if (iTotalAnglesToDo >= 11f / 12) { dFrame = 11; }

                    if (fM > 0) { xBrandFlyW.xArc.SwitchAnimation((ushort)(10 + dFrame)); }
                    else { xBrandFlyW.xArc.SwitchAnimation((ushort)(40 + dFrame)); }

                    //Trail logic
                    Color cC = new Color(122, 243, 69);
                    if (iCounter % 1 == 0)
                    {
                        // The sword travels a long arc per step. To fill the gap, three extra
                        // ghosts are placed at 1/4, 2/4 and 3/4 of the way from the previous
                        // position to the current one, followed by one ghost at the current
                        // position. The current position is then stored so the next step can
                        // interpolate from it.
                        if (dsoVariables.ContainsKey("PrevPosSword"))
                        {
                            Vector2 v2Prev = (Vector2)dsoVariables["PrevPosSword"];
                            for (int i1 = 3, i2 = 0; i2 < i1; i2++)
                            {
                                float fPercentOf = ((i2 + 1f) / (i1 + 1f));
                                Program.GetTheGame()._EffectMaster_AddEffect(new VFX_GenericGhostImage(Vector2.Lerp(v2Prev, xBrandFlyW.xArc.xTransform.v2Pos, fPercentOf), xBrandFlyW.xArc, cC, 0.03f, 0.38f));
                            }
                        }
                        Program.GetTheGame()._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBrandFlyW.xArc.xTransform.v2Pos, xBrandFlyW.xArc, cC, 0.03f, 0.38f));
                    }
                    dsoVariables["PrevPosSword"] = xBrandFlyW.xArc.xTransform.v2Pos;

                    // The same elliptical orbit as the spin states is used here: radius 40
                    // horizontally and 26 vertically. When the boss faces direction 0, the sword
                    // is shifted 5 units further in Y.
                    float fRadius = 40;
                    xBrandFlyW.v2CurrentOffsetFromDad = Utility.RadiansToVector2(fAngle) * (fRadius) * new Vector2(1, 0.65f);
                    if (xOwner.byAnimationDirection == 0)
                    {
                        xBrandFlyW.v2CurrentOffsetFromDad.Y += 5;
                    }

                    if (iMainState == 13)
                    {
                        // The final slash (iMainState 13) grows with a value that
                        // Utility.Percent_RealAndragrad derives from fPercent. If that value
                        // reaches 1, the collider radius becomes 18 + 18·2 = 54, the sword scale
                        // becomes 3, its colour turns fully red, and the orbit radius becomes 80.
                        // The particle count grows from 12 to 36.
                        float fToFinalPercent = Utility.Percent_RealAndragrad(fPercent);
                        float fToMultiply = 2;
                        ((xSwordAP.lxCurrentColliders[0] as SphereCollider)).fRadius = 18 + (18 * fToMultiply * fToFinalPercent);
                        xArtifact_Sword.xRenderComponent.fScale = 1 + (fToFinalPercent * fToMultiply);
                        xArtifact_Sword.xRenderComponent.cColor = Color.Lerp(Color.White, Color.Red, fToFinalPercent);
                        fRadius += (40) * fToFinalPercent;


                        int iParticleNum = 12 + (int)(24 * fToFinalPercent);
                        //Create explosion particle effects around blade
                        for (int i1 = 0; i1 < iParticleNum; i1++)
                        {
                            Vector2 v2Circle = xArtifact_Sword.xRenderComponent.xTransform.v2Pos + xArtifact_Sword.xRenderComponent.v2OffsetRenderPos;
                            // Each particle is placed at a random distance up to the current
                            // collider radius, in a random direction from the blade, so the spread
                            // widens as the collider grows.
                            Vector2 v2New = v2Circle + CAS.RandomInVisual.Next((int)((xSwordAP.lxCurrentColliders[0] as SphereCollider)).fRadius) * Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                            SortedAnimated v2B = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2New, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Dad_SwordSwingExplosionTrail, RenderMaster.SubRenderLayer.Unregistered));
                            v2B.xRenderComponent.fVirtualHeight = -100;
                        }

                        // The offset is recomputed with the enlarged radius. This replaces the
                        // offset set a few lines earlier, including its shift for facing 0.
                        xBrandFlyW.v2CurrentOffsetFromDad = Utility.RadiansToVector2(fAngle) * (fRadius) * new Vector2(1, 0.65f);

                        //Create INCREDIBLE SLASH effect
                        if (iCounter == 1)
                        {
                            // On the first dash step of the final slash, a single slash animation
                            // is attached to the boss's own transform. It is rotated a quarter
                            // turn per facing index, with a separate render offset for each
                            // facing. Facing 0 instead gets a lowered virtual height and a (0,20)
                            // offset.
                            Animation xSlash = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Sword/MegaSlashEffect"),
                                new Vector2(94, 162), 4, 8, 188, 162, 0, 0, 4, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);

                            SortedAnimated sSlash = Program.GetTheGame()._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xSlash));
                            sSlash.xRenderComponent.xTransform = xOwner.xTransform;
                            if (xOwner.byAnimationDirection == 0)
                            {
                                sSlash.xRenderComponent.fVirtualHeight = -20;
                                sSlash.xRenderComponent.v2OffsetRenderPos = new Vector2(0, 20);
                            }
                            else
                            {
                                sSlash.xRenderComponent.fRotation = MathHelper.PiOver2 * xOwner.byAnimationDirection;
                                if (xOwner.byAnimationDirection == 1) { sSlash.xRenderComponent.v2OffsetRenderPos = new Vector2(-20, -16); }
                                else if (xOwner.byAnimationDirection == 2) { sSlash.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -60); }
                                else if (xOwner.byAnimationDirection == 3) { sSlash.xRenderComponent.v2OffsetRenderPos = new Vector2(20, -16); }
                            }
                        }
                    }
                    if (iCounter == 4)
                    {
                        // On dash step 4, the boss is pushed 8 units along its facing, but only
                        // when no passive target position is set.
                        if (v2PassiveTargetPos == Vector2.Zero)
                        { xOwner.xTransform.v2SmoothPush = (Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 8); }
                    }
                    // After one full swing (step 16), the passive target is cleared, the speed
                    // modifier is reset to 1, and the sword attack phase is unregistered. Outside
                    // the Client role, the next step is then chosen from where the player stands.
                    // Inside the Client role, the sword simply goes idle.
                    if (iCounter == iMidDur)
                    {
                        v2PassiveTargetPos = Vector2.Zero;
                        fPassiveSpeedMod = 1;
                        xSwordAP.UnregisterCurrent();
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            const float fAngleLeniency = 0.1f;
                            bool bMustFollow = false;
                            // bMustFollow is set when one component of the unit direction from the
                            // boss to the player passes the 0.1 leniency on the side tested for
                            // the current facing. Example: facing 0 with a player direction of
                            // (0.2, 0.5) gives Y = 0.5 ≥ 0.1, so a follow-up is forced.
                            Vector2 v2DirToPlayer = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                            if (xOwner.byAnimationDirection == 0 && v2DirToPlayer.Y >= fAngleLeniency ||
                                xOwner.byAnimationDirection == 2 && v2DirToPlayer.Y <= -fAngleLeniency ||
                                xOwner.byAnimationDirection == 1 && v2DirToPlayer.X <= -fAngleLeniency ||
                                xOwner.byAnimationDirection == 3 && v2DirToPlayer.X >= fAngleLeniency)
                            {
                                bMustFollow = true;
                            }

                            //Follow up
                            if (iMainState == 13 || bMustFollow)
                            {
                                // A follow-up returns to the teleport flow in two cases: when
                                // "CrownVersion" is absent, or when a second swing has already
                                // been taken. It sets iMainState 19 and sword state 21, drops
                                // "SwordAP", and marks "QuickerReset" when the follow-up was
                                // forced. this.iCounter is the class field, while the bare
                                // iCounter here is the local dash-step count.
                                if (!dsoVariables.ContainsKey("CrownVersion") || dsoVariables.ContainsKey("SecondTeleSwing")) //Backtrack to Teleport state
                                {
                                    iMainState = 19;
                                    this.iCounter = 0;
                                    iSwordSpinState = 21;
                                    iSwordSpinCounter = 0;
                                    iCounter = 0;
                                    dsoVariables.Remove("SwordAP");
                                    int iExtra = 0;
                                    if (bMustFollow) { dsoVariables["QuickerReset"] = true; iExtra = 1; }
                                    SendClientInstruction(4, 0, iExtra);
                                }
                                else // Enter 2nd swing state instead
                                {
                                    // With "CrownVersion" and no second swing yet, the current
                                    // facing is recorded as "ForbiddenSwingDir", "SecondTeleSwing"
                                    // is added, and iMainState moves to 18 for another swing.
                                    // Instruction 4 carries 1 to report this branch.
                                    dsoVariables["ForbiddenSwingDir"] = xOwner.byAnimationDirection;
                                    dsoVariables.Add("SecondTeleSwing", false);
                                    iMainState = 18;
                                    this.iCounter = 0;
                                    iSwordSpinState = 0;
                                    iSwordSpinCounter = 0;
                                    iCounter = 0;
                                    SendClientInstruction(4, 1);
                                }
                            }
                            else if (iMainState == 11)
                            {
                                // Without a follow-up, the swings chain from 11 to 12 and then
                                // from 12 to 13. Each step leaves the sword idle and sends
                                // instruction 4 with 2 or 3 so that clients make the same step.
                                iMainState = 12;
                                this.iCounter = 0;
                                iSwordSpinState = 0;
                                iCounter = 0;
                                SendClientInstruction(4, 2);
                            }
                            else if (iMainState == 12)
                            {
                                iMainState = 13;
                                this.iCounter = 0;
                                iSwordSpinState = 0;
                                iCounter = 0;
                                SendClientInstruction(4, 3);
                            }
                        }
                        else
                        {
                            iSwordSpinCounter = 0;
                            iSwordSpinState = 0;
                        }
                    }
                }
            }
            else if (iSwordSpinState == 21)//Feed back the Sword into Dad
            {
                // After a 34-count pause, the arc animation steps one id every third count until
                // it reaches 11. Ids 12–15 count down; ids of 16 and above count up, 49 jumps to
                // 19, and 21 wraps to 10 and then 11. Example: 13 → 12 → 11 finishes in two steps,
                // while 45 runs 46 … 49 → 19, 20, 21, 10, 11.
                if (iSwordSpinCounter > 34)
                {
                    if (iSwordSpinCounter % 3 == 0)
                    {
                        if (xBrandFlyW.xArc.iActiveAnimation == 10)
                        {
                            xBrandFlyW.xArc.SwitchAnimation(11);
                        }
                        else if (xBrandFlyW.xArc.iActiveAnimation == 21)
                        {
                            xBrandFlyW.xArc.SwitchAnimation(10);
                        }
                        else if (xBrandFlyW.xArc.iActiveAnimation >= 16)
                        {
                            xBrandFlyW.xArc.SwitchAnimation((ushort)(xBrandFlyW.xArc.iActiveAnimation + 1));
                        }
                        else
                        {
                            xBrandFlyW.xArc.SwitchAnimation((ushort)(xBrandFlyW.xArc.iActiveAnimation - 1));
                        }
                        if (xBrandFlyW.xArc.iActiveAnimation == 49)
                        {
                            xBrandFlyW.xArc.SwitchAnimation(19);
                        }
                        if (xBrandFlyW.xArc.iActiveAnimation == 11)
                        {
                            iSwordSpinState = 0;
                            iSwordSpinCounter = 0;
                        }
                    }
                }
            }
            //The lightning bladeee
            else if (iSwordSpinState == 30)//Spin up
            {
                // Lightning launch. The throw cue plays at count 1. At count 12 the spin loop cue
                // starts and is kept in cueElectricBladeLoop, the usual sword attack phase is
                // built, and the fly speed is set to 0 so that state 31 can drive the position
                // directly.
                if (iSwordSpinCounter == 1) { CAS.SoundSystem.PlayCue("Dad_LightningBladeThrow", xOwner.xTransform.v2Pos); }

                if (iSwordSpinCounter == 12)
                {
                    cueElectricBladeLoop = CAS.SoundSystem.PlayCue("Dad_LightningBladeSpinLoop", xBrandFlyW.xArc.xTransform);

                    xBrandFlyW.bAutoCreateTrails = false;
                    iSwordSpinState = 31;
                    iSwordSpinCounter = 0;

                    AttackPhase xSwordAP = new AttackPhase(xArtifact_Sword);
                    SphereCollider xScol = new SphereCollider(18, new Vector2(0, 4) + xArtifact_Sword.xRenderComponent.v2OffsetRenderPos, xArtifact_Sword.xRenderComponent.xTransform, 0, xArtifact_Sword);
                    xScol.xAttackPhase = xSwordAP;
                    xScol.SetWarp(new Vector2(1, 0.8f));
                    xSwordAP.lxCurrentColliders.Add(xScol);
                    xSwordAP.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                    xSwordAP.xStats.fKnockBack = 25;
                    xSwordAP.xStats.fKnockBackOnPerfectGuard = 10;
                    xSwordAP.xStats.bKnockbackShieldRedistribution = false;
                    xSwordAP.xStats.v2AttackDirectionOverride = Utility.Normalize(xBrandFlyW.RenderedPosition - (xOwner.xTransform.v2Pos + xBrandFlyW.xArc.v2OffsetRenderPos));
                    Program.GetTheGame()._EntityMaster_AddWatcher(new RemoveHitEntitiesIndividuallyFromAPAfterDelay(xSwordAP, 30));
                    xSwordAP.lenLayers.Add(Collider.ColliderLayers.Players);
                    xSwordAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                    xSwordAP.RegisterCurrent();
                    dsoVariables["SwordAP"] = xSwordAP;
                    xBrandFlyW.fSpeedFactor = 0;

                    // A separate entity carries a radius-8 movement collider on the arc's
                    // transform, on layer mask 29, and calls SwordMovementCollision on movement
                    // collisions. It is stored under "SwordBounceEntity" so that state 32 can
                    // unregister it and clear its delegates.
                    DelegateEntity mDelegEnt = new DelegateEntity();
                    mDelegEnt.lxOnMovementCollisionDelegates.Add(SwordMovementCollision);
                    SphereCollider mCol = new SphereCollider(8, xBrandFlyW.xArc.v2OffsetRenderPos, xBrandFlyW.xArc.xTransform, 0, mDelegEnt);
                    mCol.ibitLayers = Utility.CreateIntMask(29);
                    mDelegEnt.xCollisionComponent.AddMovementCollider(mCol);
                    mDelegEnt.xCollisionComponent.RegisterMovementColliders();
                    dsoVariables["SwordBounceEntity"] = mDelegEnt;
                }
            }
            else if (iSwordSpinState == 31)//Spin slowly in one direction
            {
                // The sword moves 6 units per count, or 7 with "CrownVersion", along "BrandAim".
                // That entry is read again on every count, so any change to it takes effect on the
                // next count. Both the attack direction and the side knockback follow it.
                float fSpeed = 6;
                if (dsoVariables.ContainsKey("CrownVersion")) { fSpeed += 1; }
                //Move sword in the direction of the launch
                //Directly set its position, NO COLLISION CHECKS
                Vector2 v2Dir = (Vector2)dsoVariables["BrandAim"];
                xBrandFlyW.xArc.xTransform.v2Pos += v2Dir * fSpeed;
                //Update knockback dir
                AttackPhase xSwordAP = (AttackPhase)dsoVariables["SwordAP"];
                xSwordAP.xStats.v2AttackDirectionOverride = v2Dir;
                xSwordAP.xStats.v2SideKnockbackOverride = v2Dir;

                //Trail
                if (iSwordSpinCounter % 4 == 0)
                {
                    Color cC = new Color(122, 243, 69);
                    Program.GetTheGame()._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBrandFlyW.xArc.xTransform.v2Pos, xBrandFlyW.xArc, cC, 0.03f, 0.45f, -0.002f));
                }

                //Increase spin!
                float fM = 0.85f;
                // The spin animation speeds up linearly from 1× to 1.85× over the first 40 counts.
                // At count 20, for example, the factor is 1 + 0.85 × 0.5 = 1.425.
                xBrandFlyW.xArc.fAnimationTimeWarp = 1 + fM * Math.Min(iSwordSpinCounter / 40f, 1);
                //Rule about the spin - after a long time stuck, destroy the Brand
                if (iSwordSpinCounter == 900)
                {
                    xBrandFlyW.xArc.SwitchAnimation(127);
                    if (cueElectricBladeLoop != null) { cueElectricBladeLoop.Stop(); cueElectricBladeLoop = null; }
                    iSwordSpinState = 32;
                    iSwordSpinCounter = 0;
                    xSwordAP.UnregisterCurrent();
                }
            }
            else if (iSwordSpinState == 32)
            {
                // Return timeline. At count 60 the bounce entity is unregistered and the sword is
                // pulled slowly (0.05) toward offset (20,0). At count 160 trails and pull speed
                // 0.5 are restored, bSwordThrown is cleared, and the machine goes idle.
                if (iSwordSpinCounter == 60)
                {
                    //Get rid of the bounce entity
                    DelegateEntity mDelegEnt = (DelegateEntity)dsoVariables["SwordBounceEntity"];
                    mDelegEnt.xCollisionComponent.UnregisterAll();
                    mDelegEnt.lxOnMovementCollisionDelegates.Clear();

                    xBrandFlyW.v2CurrentOffsetFromDad = new Vector2(20, 0);
                    xBrandFlyW.fSpeedFactor = 0.05f;
                }
                if (iSwordSpinCounter == 160)
                {
                    xBrandFlyW.bAutoCreateTrails = true;
                    xBrandFlyW.fSpeedFactor = 0.5f;
                    iSwordSpinState = 0;
                    iSwordSpinCounter = 0;
                    bSwordThrown = false;
                }
            }
            else if (iSwordSpinState == 40)//Spin up
            {
                // Ice throw wind-up. At count 12 the hit box is built with its knock direction
                // taken from "BrandAim" and half of that vector as side knockback. That entry must
                // therefore be set before this state is entered.
                if (iSwordSpinCounter == 12)
                {
                    xBrandFlyW.bAutoCreateTrails = false;
                    iSwordSpinState = 41;
                    iSwordSpinCounter = 0;

                    //Create AP
                    AttackPhase xSwordAP = new AttackPhase(xArtifact_Sword);
                    SphereCollider xScol = new SphereCollider(18, new Vector2(0, 4) + xArtifact_Sword.xRenderComponent.v2OffsetRenderPos, xArtifact_Sword.xRenderComponent.xTransform, 0, xArtifact_Sword);
                    xScol.xAttackPhase = xSwordAP;
                    xScol.SetWarp(new Vector2(1, 0.8f));
                    xSwordAP.lxCurrentColliders.Add(xScol);
                    xSwordAP.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                    xSwordAP.xStats.fKnockBack = 25;
                    xSwordAP.xStats.fKnockBackOnPerfectGuard = 10;
                    xSwordAP.xStats.bKnockbackShieldRedistribution = false;
                    Program.GetTheGame()._EntityMaster_AddWatcher(new RemoveHitEntitiesIndividuallyFromAPAfterDelay(xSwordAP, 30));
                    Vector2 iDir = (Vector2)dsoVariables["BrandAim"];
                    xSwordAP.xStats.v2AttackDirectionOverride = iDir;
                    xSwordAP.xStats.v2SideKnockbackOverride = iDir * 0.5f;
                    xSwordAP.lenLayers.Add(Collider.ColliderLayers.Players);
                    xSwordAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                    xSwordAP.RegisterCurrent();
                    dsoVariables["SwordAP"] = xSwordAP;
                    xBrandFlyW.fSpeedFactor = 0;
                }
            }
            else if (iSwordSpinState == 41)
            {
                // The sword is placed between "BrandOrigin" and "BrandTarget" by
                // Utility.Percent_RealAndragrad, applied to half of the time fraction. The time
                // fraction reaches 1 at count 20 and is capped there, so the sword holds its final
                // spot after that.
                Vector2 v2Start = (Vector2)dsoVariables["BrandOrigin"];
                Vector2 v2Dest = (Vector2)dsoVariables["BrandTarget"];
                int iTotalArcTime = 20;
                float fPercent = Utility.Percent_RealAndragrad(0.5f * Math.Min(1, iSwordSpinCounter / (float)iTotalArcTime));
                xBrandFlyW.xArc.xTransform.v2Pos = Vector2.Lerp(v2Start, v2Dest, fPercent);

                if (iSwordSpinCounter % 4 == 0)
                {
                    Color cC = new Color(122, 243, 69);
                    cC = Color.LightBlue;
                    Program.GetTheGame()._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBrandFlyW.xArc.xTransform.v2Pos, xBrandFlyW.xArc, cC, 0.03f, 0.45f, -0.002f));
                }

                // From count 17 onward, two ice particles are spawned on every count, 20 and 40
                // units back along a random direction and moving along it. This continues until
                // the explosion.
                if (iSwordSpinCounter > iTotalArcTime - 4)
                {
                    Vector2 v2PlusDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xBrandFlyW.RenderedPosition - v2PlusDir * 20, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Ice,
                        v2PlusDir, 20, 4, 1f, RenderMaster.SubRenderLayer.AboveSorted));
                    Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xBrandFlyW.RenderedPosition - v2PlusDir * 40, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Ice,
                        v2PlusDir, 20, 4, 1f, RenderMaster.SubRenderLayer.AboveSorted));
                }

                //Increase spin!
                float fM = 0.85f;
                xBrandFlyW.xArc.fAnimationTimeWarp = 1 + fM * Math.Min(iSwordSpinCounter / 40f, 1);

                // The explosion comes at count 80, or at count 60 with "CrownVersion". The
                // explosion point lies 16 units above "BrandTarget". The warning, the spikes and
                // the sound are all timed backward from this count.
                int iPreExplosionWaitTime = 80;
                if (dsoVariables.ContainsKey("CrownVersion"))
                { iPreExplosionWaitTime -= 20; }
                Vector2 v2ExplosionPos = v2Dest + new Vector2(0, -16);
                //Create warning indicator effects
                if (iSwordSpinCounter == iPreExplosionWaitTime - 60)
                {
                    // The warning pulses 5 times on a radius-75 circle at the explosion point. The
                    // circle matches the radius of the damage explosion and of the ice debuff
                    // collider below.
                    SphereCollider sBigCol = new SphereCollider(75, v2ExplosionPos, 0, xOwner);
                    Program.GetTheGame()._EntityMaster_AddWatcher(new ArbitraryHitboxWarningIndicatorEffectWatcher(sBigCol, Color.Red, iPulses: 5));
                }
                if (iSwordSpinCounter == iPreExplosionWaitTime - 30)
                {
                    //Create ice sparks
                    List<Vector2> lxDirs = new List<Vector2>();
                    // Starting from "IceSpikesMainDir", 8 directions (10 with "CrownVersion") are
                    // spaced evenly, 45° or 36° apart. Each gets a throw indicator. The list is
                    // stored under "SpikeDirs" so that the explosion step launches spikes along
                    // the same directions.
                    Vector2 v2Dir = (Vector2)dsoVariables["IceSpikesMainDir"];
                    v2Dest = xArtifact_Sword.xTransform.v2Pos - new Vector2(0, 8);
                    float fSpikes = 8;
                    if (dsoVariables.ContainsKey("CrownVersion")) { fSpikes = 10; }
                    float f = MathHelper.TwoPi / fSpikes;
                    for (int i = 0; i < fSpikes; i++)
                    {
                        CreateThrowIndicatorEffect(xArtifact_Sword.xTransform.v2Pos - new Vector2(0,15), v2Dir);
                        lxDirs.Add(v2Dir);
                        v2Dir = Utility.RotateDirectionVector(v2Dir, f);
                    }
                    dsoVariables["SpikeDirs"] = lxDirs;
                }
                if (iSwordSpinCounter == iPreExplosionWaitTime - 14)
                {
                    CAS.SoundSystem.PlayInterfaceCue("Dad_IceBladeBlast_Stereo");
                }
                if (iSwordSpinCounter == iPreExplosionWaitTime)
                {
                    // The explosion disables the boss's movement colliders, which state 42 turns
                    // back on at count 100. It unregisters the sword hit box, moves to state 42,
                    // and resets the boss to main state 0 with its counter at -90 and its gauntlet
                    // counter at -60.
                    xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);

                    xBrandFlyW.xArc.SwitchAnimation(117);
                    iSwordSpinState = 42;
                    iSwordSpinCounter = 0;
                    AttackPhase xSwordAP = (AttackPhase)dsoVariables["SwordAP"];
                    xSwordAP.UnregisterCurrent();

                    //Return to normal Dad wait state
                    iMainState = 0;
                    iCounter = -90;
                    iGauntletCounter = -60;
                    iGauntletState = 0;

                    // The frost lasts 700, or 1000 when DifficultySetting is above 0. The same
                    // value is used for the frost effects and for the ice surface's iDeath.
                    int iDeathCounter = 700 + (CAS.DifficultySetting > 0 ? 300 : 0);

                    Vector2 v2 = v2ExplosionPos;
                    // The frost covers a 146 × 144 rectangle centred on the explosion, divided
                    // into 14 × 14 cells of 10 units. dis counts how many of the two-cell edge
                    // bands a cell falls in, and cells with dis ≥ 2 are skipped. Those are only
                    // the 2 × 2 corners, so 196 − 16 = 180 cells get frost.
                    Rectangle r = new Rectangle((int)(v2.X - (146 / 2)), (int)(v2.Y - (144 / 2)), 146, 144);
                    int xTiles = r.Width / 10;
                    int yTiles = r.Height / 10;
                    for (int x = 0; x < xTiles; x++)
                    {
                        for (int y = 0; y < yTiles; y++)
                        {
                            int dis = (x > 1 ? 0 : 1) + (y > 1 ? 0 : 1) + (x < (xTiles - 2) ? 0 : 1) + (y < (yTiles - 2) ? 0 : 1);
                            if (dis < 2)
                            {
                                // Each cell is jittered by up to 5 units. It gets an above layer
                                // and a below layer, each driven by an animation-switch watcher.
                                // The pair is also recorded in lxActiveIces and reported through
                                // IceAdded.
                                Vector2 v2PlusDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5 * (float)CAS.RandomInVisual.NextDouble();
                                Vector2 v2New = v2PlusDir + new Vector2(r.X + (x * 10), r.Y + (y * 10));
                                SortedAnimated s = new SortedAnimated(v2New, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Medium, RenderMaster.SubRenderLayer.ShadowLayer);
                                SortedAnimated s2 = new SortedAnimated(v2New, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Medium, RenderMaster.SubRenderLayer.ShadowLayer);
                                Program.GetTheGame()._EntityMaster_AddWatcher(new PeriodicalAnimationSwitch(Program.GetTheGame()._EffectMaster_AddEffect(s).xRenderComponent.AsAnimated(), 2, iDeathCounter));
                                Program.GetTheGame()._EntityMaster_AddWatcher(new PeriodicalAnimationSwitch(Program.GetTheGame()._EffectMaster_AddEffect(s2).xRenderComponent.AsAnimated(), 2, iDeathCounter));
                                lxActiveIces.Add(new IceDependency(s, s2));
                                IceAdded(v2New);
                            }
                        }
                    }

                    //Create the nice "blast effect"
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2 + new Vector2(0, -2), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_IceNovaTop));
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2 + new Vector2(0, -2), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_IceNovaBot));
                    Program.GetTheGame().xSoundSystem.PlayCue("IceSpikesCast", xOwner.xTransform.v2Pos);
                    //Create ice
                    ushort iID = (ushort)dsoVariables["IceDynID"];
                    SlipperySurface ii = (SlipperySurface)Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(iID, DynamicEnvironmentCodex.ObjectTypes._Boss_Zhamla_IceSpikes, v2);
                    ii.colDebuffCollider = new SphereCollider(75, v2, 0, ii);
                    ii.colDebuffCollider.xOwnerObject = xOwner;
                    ii.colDebuffCollider.ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                    ii.iDeath = iDeathCounter;

                    //Create damage image
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        _EnemySpells_ArbitraryCircularExplosion arb = (_EnemySpells_ArbitraryCircularExplosion)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_ArbitraryCircularExplosionTemplate, xOwner, v2);
                        arb.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                        arb.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.AddIntFlag(arb.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers, 15);
                        arb.xAttackPhasePlayer.xStats.iBreakingPower = 100;
                        arb.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.DynamicEnvironment);
                        arb.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                        arb.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                        arb.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                        arb.xAttackPhasePlayer.xStats.fKnockBack = 45;
                        (arb.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 75;
                        arb.iDelay = 8;
                    }

                    ////Activate Spikes
                    xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    List<Vector2> lxDirs = (List<Vector2>)dsoVariables["SpikeDirs"];
                    float fSpeed = 6;
                    v2Dest = xArtifact_Sword.xTransform.v2Pos - new Vector2(0, 8);
                    dsoVariables["RegisterMoveColliderIn"] = 80;
                    // For each stored direction, a visual spike watcher moves 6 units per count
                    // from just below the sword. A collider-handler watcher gets the spike
                    // collider's mount transform. An invisible bullet of radius 14 carries the
                    // damage along the same path and is destroyed at count 90.
                    for (int i = 0; i < lxDirs.Count; i++)
                    {
                        Vector2 iDir = lxDirs[i];
                        FakeIceSpikesWatcher wSpikes = (FakeIceSpikesWatcher)Program.GetTheGame()._EntityMaster_AddWatcher(new FakeIceSpikesWatcher(v2Dest, iDir * fSpeed, 60));
                        SphereCollider xSpikeCol = new SphereCollider(8);
                        xSpikeCol.ibitLayers = Utility.CreateIntMask(30);
                        wSpikes.SetCollider(xSpikeCol);
                        //Pass collider here BY COMMAND - ONLY CONTROL THE COLLIDER AND THE SPIKES, DO NOT CONTROL THE WATCHER!!!!!
                        Program.GetTheGame()._EntityMaster_AddWatcher(new DadIceSpikeColliderHandlerWatcher(v2Dest, xSpikeCol.xMountTransform, 1, 72));

                        //Create nice little projectile
                        _EnemySpells_GenericStraightBullet j = (_EnemySpells_GenericStraightBullet)Program.GetTheGame()._EntityMaster_AddNonReferentialSpellInstance(
                            SpellCodex.SpellTypes._EnemySkill_PhasemanRedBullet, xOwner, v2Dest);
                        // These bullets cannot be reflected on a perfect guard. They crush every
                        // guard, including a perfect guard, and knock back 20, or 15 on a perfect
                        // guard.
                        j.bReflectableOnPerfectGuard = false;
                        j.xRenderComponent.fAlpha = 0;
                        (j.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 14;
                        (j.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                        j.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                        j.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                        j.v2Direction = iDir;
                        j.fVelocity = fSpeed;
                        j.iDestroyAt = 90;
                        j.iRegisterAgainstStaticAt = 90;
                        j.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                        j.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                        j.xAttackPhasePlayer.xStats.v2SideKnockbackOverride = iDir * 0.5f;
                        j.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = iDir;
                        j.xAttackPhasePlayer.xStats.fKnockBack = 20;
                        j.xAttackPhasePlayer.xStats.fKnockBackOnPerfectGuard = 15;
                        j.xAttackPhasePlayer.xStats.bKnockbackShieldRedistribution = false;
                    }
                }
            }
            else if (iSwordSpinState == 42)
            {
                // The ice return follows the same timeline as states 32 and 52, plus one extra
                // step: at count 100 the boss's movement colliders, disabled at the explosion, are
                // switched back on.
                if (iSwordSpinCounter == 60)
                {
                    xBrandFlyW.v2CurrentOffsetFromDad = new Vector2(20, 0);
                    xBrandFlyW.fSpeedFactor = 0.05f;
                }
                if (iSwordSpinCounter == 100)
                {
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                }
                if (iSwordSpinCounter == 160)
                {
                    xBrandFlyW.bAutoCreateTrails = true;
                    xBrandFlyW.fSpeedFactor = 0.5f;
                    iSwordSpinState = 0;
                    iSwordSpinCounter = 0;
                    bSwordThrown = false;
                }
            }
            else if (iSwordSpinState == 50)//Spin up
            {
                // Fire throw wind-up. At count 12 the stereo fire cue plays, and the hit box is
                // built from "BrandAim" in the same way as in state 40.
                if (iSwordSpinCounter == 12)
                {
                    xBrandFlyW.bAutoCreateTrails = false;
                    iSwordSpinState = 51;
                    iSwordSpinCounter = 0;

                    CAS.SoundSystem.PlayInterfaceCue("Dad_FireBladeAttack_Stereo");

                    //Create AP
                    AttackPhase xSwordAP = new AttackPhase(xArtifact_Sword);
                    SphereCollider xScol = new SphereCollider(18, new Vector2(0, 4) + xArtifact_Sword.xRenderComponent.v2OffsetRenderPos, xArtifact_Sword.xRenderComponent.xTransform, 0, xArtifact_Sword);
                    xScol.xAttackPhase = xSwordAP;
                    xScol.SetWarp(new Vector2(1, 0.8f));
                    xSwordAP.lxCurrentColliders.Add(xScol);
                    xSwordAP.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                    xSwordAP.xStats.fKnockBack = 25;
                    xSwordAP.xStats.fKnockBackOnPerfectGuard = 10;
                    xSwordAP.xStats.bKnockbackShieldRedistribution = false;
                    Program.GetTheGame()._EntityMaster_AddWatcher(new RemoveHitEntitiesIndividuallyFromAPAfterDelay(xSwordAP, 30));
                    Vector2 iDir = (Vector2)dsoVariables["BrandAim"];
                    xSwordAP.xStats.v2AttackDirectionOverride = iDir;
                    xSwordAP.xStats.v2SideKnockbackOverride = iDir * 0.5f;
                    xSwordAP.lenLayers.Add(Collider.ColliderLayers.Players);
                    xSwordAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                    xSwordAP.RegisterCurrent();
                    dsoVariables["SwordAP"] = xSwordAP;
                    xBrandFlyW.fSpeedFactor = 0;
                }
            }
            else if (iSwordSpinState == 51)
            {
                // The flight path and the ramp of the spin are the same as in the ice throw. The
                // particles here are fire.
                Vector2 v2Start = (Vector2)dsoVariables["BrandOrigin"];
                Vector2 v2Dest = (Vector2)dsoVariables["BrandTarget"];
                int iTotalArcTime = 20;
                float fPercent = Utility.Percent_RealAndragrad(0.5f * Math.Min(1, iSwordSpinCounter / (float)iTotalArcTime));
                xBrandFlyW.xArc.xTransform.v2Pos = Vector2.Lerp(v2Start, v2Dest, fPercent);

                if (iSwordSpinCounter % 4 == 0)
                {
                    Color cC = new Color(122, 243, 69);
                    cC = Color.LightBlue;
                    Program.GetTheGame()._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBrandFlyW.xArc.xTransform.v2Pos, xBrandFlyW.xArc, cC, 0.03f, 0.45f, -0.002f));
                }

                if (iSwordSpinCounter > iTotalArcTime - 4)
                {
                    Vector2 v2PlusDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xBrandFlyW.RenderedPosition - v2PlusDir * 20, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Fire,
                        v2PlusDir, 20, 4, 1f, RenderMaster.SubRenderLayer.AboveSorted));
                    Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xBrandFlyW.RenderedPosition - v2PlusDir * 40, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Fire,
                        v2PlusDir, 20, 4, 1f, RenderMaster.SubRenderLayer.AboveSorted));
                }

                //Increase spin!
                float fM = 0.85f;
                xBrandFlyW.xArc.fAnimationTimeWarp = 1 + fM * Math.Min(iSwordSpinCounter / 40f, 1);

                // The fire blast comes at count 80, or 70 with "CrownVersion", and its warning at
                // count 20 or 10. The warning circle has radius 150, twice the ice radius, and
                // matches the damage radius below.
                int iPreExplosionWaitTime = 80;
                if (dsoVariables.ContainsKey("CrownVersion"))
                { iPreExplosionWaitTime -= 10; }
                Vector2 v2ExplosionPos = v2Dest + new Vector2(0, -16);
                //Create warning indicator effects
                if (iSwordSpinCounter == iPreExplosionWaitTime - 60)
                {
                    SphereCollider sBigCol = new SphereCollider(150, v2ExplosionPos, 0, xOwner);
                    Program.GetTheGame()._EntityMaster_AddWatcher(new ArbitraryHitboxWarningIndicatorEffectWatcher(sBigCol, Color.Red, iPulses: 5));
                }

                if (iSwordSpinCounter == iPreExplosionWaitTime)
                {
                    // At the blast the arc animation switches, the machine moves to state 52, the
                    // blast cue plays, the hit box is unregistered, and the boss returns to main
                    // state 0 with the same counter resets as the ice blast.
                    xBrandFlyW.xArc.SwitchAnimation(107);
                    iSwordSpinState = 52;
                    iSwordSpinCounter = 0;
                    CAS.SoundSystem.PlayCue("Dad_FireBladeBlast", xBrandFlyW.xArc.xTransform);
                    AttackPhase xSwordAP = (AttackPhase)dsoVariables["SwordAP"];
                    xSwordAP.UnregisterCurrent();

                    //Return to normal Dad wait state
                    iMainState = 0;
                    iCounter = -90;
                    iGauntletCounter = -60;
                    iGauntletState = 0;

                    Vector2 v2 = v2ExplosionPos;
                    // A clamped fire animation is loaded for the blast and shown tinted red at the
                    // explosion point. Its attached instructions set a colour matrix at the start
                    // and raise the light radius partway through.
                    Animation f = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/FireBreath/Projectile"),
                        new Vector2(160, 160), 4, 15, 319, 319, 0, 0, 6, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType._WillSetRelativeColorMatrix, 2)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.WhenAnimationIsAt, 2, 3), new AnimInsEvent(AnimInsEvent.EventType._IncreaseLightRadius, 1)));
                    SortedAnimated f2 = SortedAnimated.CreateChameleon(v2, f);
                    f2.xRenderComponent.v2OffsetRenderPos = new Vector2(0, 0);
                    f2.xRenderComponent.cColor = Color.Red;
                    Program.GetTheGame()._EffectMaster_AddEffect(f2);

                    //Create damage image
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Only outside the Client role, the damaging blast is spawned with the
                        // same settings as the ice blast except the radius, which is 150.
                        _EnemySpells_ArbitraryCircularExplosion arb = (_EnemySpells_ArbitraryCircularExplosion)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_ArbitraryCircularExplosionTemplate, xOwner, v2);
                        arb.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                        arb.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.AddIntFlag(arb.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers, 15);
                        arb.xAttackPhasePlayer.xStats.iBreakingPower = 100;
                        arb.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.DynamicEnvironment);
                        arb.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                        arb.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                        arb.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                        arb.xAttackPhasePlayer.xStats.fKnockBack = 45;
                        (arb.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 150;
                        arb.iDelay = 8;
                    }

                    //Spread fires around the arena
                    Rectangle recFireArea = recHomeRectangle;
                    recFireArea.Inflate(-40, -40);
                    int iFires = 6 + CAS.DifficultySetting;
                    List<Vector2> lv2FirePositions = new List<Vector2>();
                    Random rFire = (Random)dsoVariables["FireBladeRandom"];
                    ushort iFireID = (ushort)dsoVariables["FireSpellIDStart"];
                    for (int i = 0; i < iFires; i++)
                    {
                        Vector2 v2FirePos;
                        bool bTooClose;
                        do
                        {
                            v2FirePos = Utility.RandomizePositionInsideRectangle(recFireArea, rFire);
                            bTooClose = false;
                            foreach (Vector2 v2Other in lv2FirePositions)
                            {
                                if (Vector2.Distance(v2Other, v2FirePos) <= 25) { bTooClose = true; }
                            }
                        } while (bTooClose);
                        lv2FirePositions.Add(v2FirePos);
                        SpitFire(v2, v2FirePos, iFireID++);
                    }
                }
            }
            else if (iSwordSpinState == 52)
            {
                // The fire return uses the same slow pull at count 60 and the same reset to idle
                // at count 160 as states 32 and 69.
                if (iSwordSpinCounter == 60)
                {
                    xBrandFlyW.v2CurrentOffsetFromDad = new Vector2(20, 0);
                    xBrandFlyW.fSpeedFactor = 0.05f;
                }
                if (iSwordSpinCounter == 160)
                {
                    xBrandFlyW.bAutoCreateTrails = true;
                    xBrandFlyW.fSpeedFactor = 0.5f;
                    iSwordSpinState = 0;
                    iSwordSpinCounter = 0;
                    bSwordThrown = false;
                }
            }
            else if (iSwordSpinState == 60)//Spin up
            {
                // Multi-throw wind-up. This hit box pushes harder than the others, with knockback
                // 35, or 15 on a perfect guard.
                if (iSwordSpinCounter == 12)
                {
                    xBrandFlyW.bAutoCreateTrails = false;
                    iSwordSpinState = 61;
                    iSwordSpinCounter = 0;

                    //Create AP
                    AttackPhase xSwordAP = new AttackPhase(xArtifact_Sword);
                    SphereCollider xScol = new SphereCollider(18, new Vector2(0, 4) + xArtifact_Sword.xRenderComponent.v2OffsetRenderPos, xArtifact_Sword.xRenderComponent.xTransform, 0, xArtifact_Sword);
                    xScol.xAttackPhase = xSwordAP;
                    xScol.SetWarp(new Vector2(1, 0.8f));
                    xSwordAP.lxCurrentColliders.Add(xScol);
                    xSwordAP.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                    xSwordAP.xStats.fKnockBack = 35;
                    xSwordAP.xStats.fKnockBackOnPerfectGuard = 15;
                    xSwordAP.xStats.bKnockbackShieldRedistribution = false;
                    Program.GetTheGame()._EntityMaster_AddWatcher(new RemoveHitEntitiesIndividuallyFromAPAfterDelay(xSwordAP, 30));
                    Vector2 iDir = (Vector2)dsoVariables["BrandAim"];
                    xSwordAP.xStats.v2AttackDirectionOverride = iDir;
                    xSwordAP.xStats.v2SideKnockbackOverride = iDir * 0.5f;
                    xSwordAP.lenLayers.Add(Collider.ColliderLayers.Players);
                    xSwordAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                    xSwordAP.RegisterCurrent();
                    dsoVariables["SwordAP"] = xSwordAP;
                    xBrandFlyW.fSpeedFactor = 0;
                }
            }
            else if (iSwordSpinState == 61)
            {
                // The chase cue plays at the start of each throw. Each throw moves linearly from
                // "BrandOrigin" to "BrandTarget" in 12 counts; at count 6, for example, the sword
                // is halfway. The throw progress is read from "BrandThrowsDone" and
                // "BrandThrowsToDo".
                if (iSwordSpinCounter == 1) { CAS.SoundSystem.PlayCue("Dad_SwordChase", xBrandFlyW.xArc.xTransform); }
                Vector2 v2Start = (Vector2)dsoVariables["BrandOrigin"];
                Vector2 v2Dest = (Vector2)dsoVariables["BrandTarget"];
                int iTotalArcTime = 12;
                //Count down throws to do
                int iThrowNumber = (int)dsoVariables["BrandThrowsDone"];
                int iTotalThrows = (int)dsoVariables["BrandThrowsToDo"];
                float fPercent = Utility.Percent_RealAndragrad(0.5f * Math.Min(1, iSwordSpinCounter / (float)iTotalArcTime));
                fPercent = Math.Min(1, iSwordSpinCounter / (float)iTotalArcTime);
                xBrandFlyW.xArc.xTransform.v2Pos = Vector2.Lerp(v2Start, v2Dest, fPercent);

                if (iSwordSpinCounter % 4 == 0)
                {
                    Color cC = new Color(122, 243, 69);
                    cC = Color.LightBlue;
                    Program.GetTheGame()._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBrandFlyW.xArc.xTransform.v2Pos, xBrandFlyW.xArc, cC, 0.03f, 0.45f, -0.002f));
                }

                //Increase spin!
                float fM = 1.85f;
                // The spin speed ramps from 1× to 2.85× during throw 1, stays at 2.85× for the
                // throws in between, and is left as it was on the last throw.
                if (iThrowNumber == 1) { xBrandFlyW.xArc.fAnimationTimeWarp = 1 + fM * Math.Min(iSwordSpinCounter / 40f, 1); }
                else if(iThrowNumber < iTotalThrows) { xBrandFlyW.xArc.fAnimationTimeWarp = 1 + fM; }

                int iPreExplosionWaitTime = 20;

                // Count 20 is the decision point, and it is acted on only outside the Client role.
                // After the last throw, the hit box is unregistered, the loop cue stops, the
                // machine moves to state 69, and instruction 7 is sent. Otherwise the throw count
                // is raised and the next throw is aimed at the player.
                if (iSwordSpinCounter == iPreExplosionWaitTime)
                {
                    if (iThrowNumber == iTotalThrows)
                    {
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            AttackPhase xSwordAP = (AttackPhase)dsoVariables["SwordAP"];
                            xSwordAP.UnregisterCurrent();
                            xBrandFlyW.xArc.SwitchAnimation(7);
                            if (cueNormalBladeLoop != null) { cueNormalBladeLoop.Stop(); }
                            iSwordSpinState = 69;
                            iSwordSpinCounter = 0;
                            SendClientInstruction(7);
                        }
                    }
                    else
                    {
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            iThrowNumber++;
                            dsoVariables["BrandThrowsDone"] = iThrowNumber;
                            iSwordSpinState = 62;
                            iSwordSpinCounter = 0;
                            v2Start = xBrandFlyW.xArc.xTransform.v2Pos;
                            v2Dest = xPlayerLockedOnto.xTransform.v2Pos;

                            //Create the shot
                            Vector2 v2DirLocked = Utility.Normalize(v2Dest - v2Start);
                            // A throw reaches at least 250 units when the walls allow it. When the
                            // player is closer, the target is pushed past the player by a ray cast
                            // against static geometry, which stops at the last free point.
                            // Example: a player 100 units away extends the throw by up to 150
                            // units beyond them.
                            float fDist = 250;
                            float fActual = Vector2.Distance(v2Start, v2Dest);
                            if (fActual < fDist)
                            {
                                v2Dest = Program.GetTheGame()._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(
                                    v2Dest, v2Dest + v2DirLocked * (fDist - fActual), 10, 10);
                            }
                            AttackPhase xSwordAP = (AttackPhase)dsoVariables["SwordAP"];
                            xSwordAP.xStats.v2AttackDirectionOverride = v2DirLocked;
                            xSwordAP.xStats.v2SideKnockbackOverride = v2DirLocked * 0.5f;
                            CreateThrowIndicatorEffect(xBrandFlyW.RenderedPosition, v2DirLocked);
                            // The new aim, origin and target are stored for state 61 to read and
                            // sent as instruction 6. The hit box directions and a throw indicator
                            // are updated to match.
                            dsoVariables["BrandAim"] = v2DirLocked;
                            dsoVariables["BrandOrigin"] = v2Start;
                            dsoVariables["BrandTarget"] = v2Dest;
                            SendClientInstruction(6, v2Start.X, v2Start.Y, v2Dest.X, v2Dest.Y, 0);
                        }
                    }
                }
            }
            else if (iSwordSpinState == 62)
            {
                // Between throws there is a 30-count pause. While "BrandThrowsDone" is at most 3,
                // one random mega bullet is fired from the amulet outside the Client role, and a
                // second one when DifficultySetting is above 0. The machine then returns to state
                // 61 for the next throw.
                int iWaitBeforeShot1 = 30;
                if (iSwordSpinCounter == iWaitBeforeShot1)
                {
                    int iThrowNumber = (int)dsoVariables["BrandThrowsDone"];
                    if (iThrowNumber <= 3)
                    {
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            FireMegaBullet(xAmaletFlyW.xArc.xTransform.v2Pos + xAmaletFlyW.xArc.v2OffsetRenderPos, Utility.RandomizeVector2Direction(CAS.RandomInLogic), 1f, .97f, 40);
                            if (CAS.DifficultySetting > 0) { FireMegaBullet(xAmaletFlyW.xArc.xTransform.v2Pos + xAmaletFlyW.xArc.v2OffsetRenderPos, Utility.RandomizeVector2Direction(CAS.RandomInLogic), 1f, .97f, 40); }
                        }
                    }
                    iSwordSpinState = 61;
                    iSwordSpinCounter = 0;
                }
            }
            else if (iSwordSpinState == 69)
            {
                // The multi-throw return uses the same slow pull at count 60 and the same reset to
                // idle at count 160 as the other return states.
                if (iSwordSpinCounter == 60)
                {
                    xBrandFlyW.v2CurrentOffsetFromDad = new Vector2(20, 0);
                    xBrandFlyW.fSpeedFactor = 0.05f;
                }
                if (iSwordSpinCounter == 160)
                {
                    xBrandFlyW.bAutoCreateTrails = true;
                    xBrandFlyW.fSpeedFactor = 0.5f;
                    iSwordSpinState = 0;
                    iSwordSpinCounter = 0;
                    bSwordThrown = false;
                }
            }
        }
    }
}

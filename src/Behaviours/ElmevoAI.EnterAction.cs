    /*
     * Turns one requested boss action into an immediate state change. EnterAction tests the action
     * against a long else-if chain grouped into global waits, the giant form and its hands, the
     * big form, the small form, phase changes, and effect spawners, followed by a separate chain
     * of modifiers. Most cases set enCurrentAction and iCounter, switch an animation, store
     * working values in xVariables and report the choice through SendClientInstruction. Hand
     * attacks instead take an eligible hand from a shuffled copy of a hand list and pass the work
     * to ElmevoHandAI. Modifier actions only leave a flag or number in xVariables for a later
     * action to read and usually remove, so a modifier has to be entered before the action it
     * changes. Shared random choices draw from SoG.CAS.RandomInLogic, and several cases reserve
     * runs of consecutive spell IDs from SoG.ISpellInstance.iIDPool.
     */
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Steamworks;
    //----------------------//
    using Action = Behaviours.ElmevoAI.Action;
    
    namespace Behaviours
    {
        public partial class ElmevoAI : EnemyBehaviour
        {
            /// <summary>
            /// Entry point for every action change. It first records meta actions on a client and
            /// refreshes the target on other roles, then runs at most one case from the main chain.
            /// Branches that return early skip the modifier chain at the end. Branches that fall
            /// through do reach it, but no action value matches both chains, so only modifier
            /// actions act there. An action that matches no case, or a hand case that finds no
            /// eligible hand, changes nothing beyond those first steps and sends no message.
            /// </summary>
            public void EnterAction(Action enAction)
            {
                #region Sending
                // On a client, any action whose integer value lies in 132 through 221 inclusive is
                // written to enCurrentMetaAction before any case runs. Outside that range, or on
                // any other role, the field keeps its old value. The test uses the raw enum
                // integer, so inserting or reordering Action members shifts which actions fall
                // inside the range.
                if(SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client && ((int)enAction >= 132 && (int)enAction <= 221))   //Server-sided actions are not valid if sent by server. Client side, only meta actions will be valid.
                {
                    this.enCurrentMetaAction = enAction;
                }
                // The flag is raised just before the check and lowered right after it. As a
                // result, on every role except Client, UpdateTarget runs on each call, before any
                // case reads xPlayerLockedOnto. A client never retargets here, and the flag always
                // ends up false.
                bSwitchTargetAtNextOpportunity = true;
                if(bSwitchTargetAtNextOpportunity && SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    UpdateTarget();
                }
                bSwitchTargetAtNextOpportunity = false;
                #endregion
                #region Common
                // The timed waits all park the boss in Chillin and differ only in the negative
                // iCounter they start from: 60, 30, 15, 120 or 300. Each one returns at once, so
                // it sends no client message and skips the modifier chain.
                if(enAction == Action.Meta_Global_Wait60)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = -60;
                    return;
                }
                else if (enAction == Action.Meta_Global_Wait30)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = -30;
                    return;
                }
                else if (enAction == Action.Meta_Global_Wait15)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = -15;
                    return;
                }
                else if (enAction == Action.Meta_Global_Wait120)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = -120;
                    return;
                }
                else if (enAction == Action.Meta_Global_Wait300)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = -300;
                    return;
                }
                else if(enAction == Action.Meta_Global_WaitUntil_SpawnedAddsAreDead)
                {
                    // The two wait-until cases keep the wait action itself as enCurrentAction
                    // instead of Chillin. They start iCounter at minus one million, far lower than
                    // any timed wait, so the state names the condition being waited on rather than
                    // a short countdown. Like the timed waits, they return without messaging
                    // clients.
                    enCurrentAction = Action.Meta_Global_WaitUntil_SpawnedAddsAreDead;
                    iCounter = -1000000;
                    return;
                }
                else if(enAction == Action.Meta_Global_WaitUntil_AllHandsAreIdling)
                {
                    enCurrentAction = Action.Meta_Global_WaitUntil_AllHandsAreIdling;
                    iCounter = -1000000;
                    return;
                }
                #endregion
                #region Giant_General
                else if(enAction == Action.Meta_Giant_AppearFromBelow)
                {
                    // The rise from below starts at counter -30 with animation 2005. The boss is
                    // placed at the fixed point (323, 390), and the render offset is cleared so
                    // the sprite is drawn exactly at that point.
                    enCurrentAction = Action.Giant_AppearingFromBelow;
                    iCounter = -30;
                    xOwner.xRenderComponent.SwitchAnimation(2005);
                    xOwner.xTransform.v2Pos = new Vector2(323, 390);
                    xOwner.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                    // The render component is unregistered before being registered below the
                    // sorted layer at depth 0, so it sits in one layer only. Movement collision is
                    // then switched off and the boss is made untargetable.
                    xOwner.xRenderComponent.Unregister();
                    SoG.Program.game.xRenderMaster.RegisterBelowSorted(xOwner.xRenderComponent, 0);
                    xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Movement);
                    MakeUntargetable();

                    // Clients get the meta action's integer value as a float in an UpdateAIState
                    // message. Most cases below end with the same pattern.
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Giant_GoToPhase3_FlyIntoSpace)
                {
                    // Starting the phase-3 dive sets the counter to 0, writes sub-state 1 under
                    // State in xVariables and turns on bDeathImmune. Instruction 42 goes out with
                    // no payload.
                    enCurrentAction = Action.Giant_DivingIntoSpaceForPhase3;
                    iCounter = 0;
                    xVariables["State"] = 1;
                    xOwner.xBaseStats.bDeathImmune = true;
                    SendClientInstruction(42);
                }
                else if(enAction == Action.Meta_Giant_Smash_InterlacedSmash || enAction == Action.Meta_Giant_Smash_InterlacedSmash_ForceLeft || enAction == Action.Meta_Giant_Smash_InterlacedSmash_ForceRight)
                {
                    // An interlaced smash needs one Chillin hand from each side. Hand A is the
                    // first Chillin hand in a shuffled copy of lxHandsLeft, and hand B is the
                    // first in a shuffled copy of lxHandsRight. If either side has none, the case
                    // falls through doing nothing, and any stored Plus and AddDelay stay in
                    // xVariables for a later call.
                    ElmevoHandAI xHandA = null;
                    ElmevoHandAI xHandB = null;
                    // ToList makes a new list, so the shuffle never reorders lxHandsLeft itself.
                    // Every random hand pick below follows the same copy-then-shuffle pattern, so
                    // the order of the stored hand lists stays stable.
                    List<ElmevoHandAI> lxTemp = SoG.Utility.RandomizeList(lxHandsLeft.ToList(), SoG.CAS.RandomInLogic);
                    for(int i = 0; i < lxTemp.Count; i++)
                    {
                        // Only hands in Chillin qualify, so a hand busy with another attack is
                        // passed over. The break keeps the first match in shuffled order.
                        if(lxTemp[i].enCurrentAction == ElmevoHandAI.Action.Chillin)
                        {
                            xHandA = lxTemp[i];
                            break;
                        }
                    }
                    lxTemp = SoG.Utility.RandomizeList(lxHandsRight.ToList(), SoG.CAS.RandomInLogic);
                    for(int i = 0; i < lxTemp.Count; i++)
                    {
                        if(lxTemp[i].enCurrentAction == ElmevoHandAI.Action.Chillin)
                        {
                            xHandB = lxTemp[i];
                            break;
                        }
                    }
                    if(xHandA != null && xHandB != null)
                    {
                        // A coin flip from RandomInLogic picks the side, and the ForceLeft and
                        // ForceRight variants then overwrite it. The roll is drawn in every
                        // variant, so all three consume the same amount of logic randomness before
                        // the side is fixed.
                        int iSide = SoG.CAS.RandomInLogic.Next(2);
                        if(enAction == Action.Meta_Giant_Smash_InterlacedSmash_ForceLeft)
                        {
                            iSide = 0;
                        }
                        else if(enAction == Action.Meta_Giant_Smash_InterlacedSmash_ForceRight)
                        {
                            iSide = 1;
                        }
                        // Side 0 smashes at (196, 124) and side 1 at (446, 124). Both hands
                        // receive the same point.
                        Vector2 v2SmashPos = iSide == 0 ? new Vector2(196, 124) : new Vector2(446, 124);
                        int iBall = 0;
                        // Plus and AddDelay are consumed here: each is read as an int and then
                        // removed, so it applies to one interlaced smash only. When absent, both
                        // default to 0.
                        if(xVariables.ContainsKey("Plus"))
                        {
                            iBall = (int)xVariables["Plus"];
                            xVariables.Remove("Plus");
                        }

                        int iAddDelay = 0;
                        if(xVariables.ContainsKey("AddDelay"))
                        {
                            iAddDelay = (int)xVariables["AddDelay"];
                            xVariables.Remove("AddDelay");
                        }

                        // Hand A throws 1 + Plus balls, hand B always throws one, and each
                        // AddDelay step adds 30 frames. For example, Plus 2 and two AddDelay
                        // entries give hand A 3 balls and 60 extra frames, while hand B still gets
                        // 1 ball.
                        int iBall1Amt = 1 + iBall; int iBall2Amt = 1; int iExtraFrames = iAddDelay * 30;

                        // Each hand is told the other is its partner, so both calls are needed for
                        // the pair. The extra delay goes only into hand A's dsxVars, and only
                        // after both hands have entered.
                        xHandA.EnterInterlacedSmash(xHandB, v2SmashPos, iBall1Amt);
                        xHandB.EnterInterlacedSmash(xHandA, v2SmashPos, iBall2Amt);

                        xHandA.dsxVars["ExtraDelayBetween"] = iExtraFrames;
                        // The message carries both hand IDs, the side, hand A's ball count and the
                        // extra frames. That covers everything chosen here, including the random
                        // side.
                        SendClientInstruction((byte)AIMessAction.ActB_Log026_LaunchInterlacedSmash, new float[] { xHandA.xOwner.iID, xHandB.xOwner.iID, iSide, iBall1Amt, iExtraFrames });
                        return;
                    }
                }
                else if(enAction == Action.Meta_Giant_LaserPalm_LaserRandom)
                {
                    // A corner laser blast comes from the first Chillin hand in a shuffled copy of
                    // all hands. Only that hand's ID is sent. With no idle hand, nothing happens.
                    List<ElmevoHandAI> lxTemp = SoG.Utility.RandomizeList(lxHandsALL.ToList(), SoG.CAS.RandomInLogic);
                    for (int i = 0; i < lxTemp.Count; i++)
                    {
                        if (lxTemp[i].enCurrentAction == ElmevoHandAI.Action.Chillin)
                        {
                            lxTemp[i].EnterPalmMode_SoloHandCornerLaserBlast();
                            SendClientInstruction((byte)AIMessAction.ActB_Log027_LaunchSoloCornerLaserPalm, new float[] { lxTemp[i].xOwner.iID });
                            return;
                        }
                    }
                }
                else if (enAction == Action.Meta_Giant_LaserPalm_FireLaserFan_Left || enAction == Action.Meta_Giant_LaserPalm_FireLaserFan_Right)
                {
                    // The fan laser is taken from a hand already sitting in PalmsOpen_Eye_Idle on
                    // the requested side, not from a Chillin one. A hand therefore has to be put
                    // into palm mode before this action can fire.
                    List<ElmevoHandAI> lxTemp = SoG.Utility.RandomizeList(lxTemp = (enAction == Action.Meta_Giant_LaserPalm_FireLaserFan_Left ? lxHandsLeft : lxHandsRight).ToList(), SoG.CAS.RandomInLogic);
                    for (int i = 0; i < lxTemp.Count; i++)
                    {
                        if (lxTemp[i].enCurrentAction == ElmevoHandAI.Action.PalmsOpen_Eye_Idle)
                        {
                            lxTemp[i].PalmMode_FireFanLaser();
                            // EasyModifyNext moves from the boss to the chosen hand's hsSlask set,
                            // so it affects this one laser only. If no palm-open hand is found,
                            // the flag stays on the boss for a later fan.
                            if(xVariables.ContainsKey("EasyModifyNext"))
                            {
                                xVariables.Remove("EasyModifyNext");
                                lxTemp[i].hsSlask.Add("EasyModifyNext");
                            }
                            SendClientInstruction((byte)AIMessAction.ActB_Log028_LaunchLaserPalmFan, new float[] { lxTemp[i].xOwner.iID });
                            return;
                        }
                    }
                }
                else if (enAction == Action.Meta_Giant_LaserPalm_MoveIntoCornerPosition_Left || enAction == Action.Meta_Giant_LaserPalm_MoveIntoCornerPosition_Right)
                {
                    // Puts the first Chillin hand of the requested side into palm mode and sends
                    // it toward a corner.
                    List<ElmevoHandAI> lxTemp = SoG.Utility.RandomizeList(lxTemp = (enAction == Action.Meta_Giant_LaserPalm_MoveIntoCornerPosition_Left ? lxHandsLeft : lxHandsRight).ToList(), SoG.CAS.RandomInLogic);
                    for (int i = 0; i < lxTemp.Count; i++)
                    {
                        if (lxTemp[i].enCurrentAction == ElmevoHandAI.Action.Chillin)
                        {
                            lxTemp[i].EnterPalmMode_Self();
                            // The corner depends on the hand's facing: byAnimationDirection 1 goes
                            // to (178, 100), and any other value goes to (468, 100).
                            lxTemp[i].v2TargetPos = lxTemp[i].xOwner.byAnimationDirection == 1 ? new Vector2(178, 100) : new Vector2(468, 100);
                            SendClientInstruction((byte)AIMessAction.ActB_Log029_LaunchLaalmOpenForward, new float[] { lxTemp[i].xOwner.iID });
                            return;
                        }
                    }
                }
                else if (enAction == Action.Meta_Giant_DiceToss_Random)
                {
                    List<ElmevoHandAI> lxTemp = SoG.Utility.RandomizeList(lxHandsALL.ToList(), SoG.CAS.RandomInLogic);
                    for (int i = 0; i < lxTemp.Count; i++)
                    {
                        // A random dice toss takes the first hand that is Chillin and whose Y is
                        // at or below the top edge of recHomeRectangle. No client message is sent
                        // from this case.
                        if (lxTemp[i].xOwner.xTransform.v2Pos.Y >= recHomeRectangle.Top && lxTemp[i].enCurrentAction == ElmevoHandAI.Action.Chillin)
                        {
                            lxTemp[i].EnterDiceToss();
                            return;
                        }
                    }
                }
                else if (enAction == Action.Meta_Giant_DiceToss_Fire)
                {
                    List<ElmevoHandAI> lxTemp = SoG.Utility.RandomizeList(lxHandsALL.ToList(), SoG.CAS.RandomInLogic);
                    for (int i = 0; i < lxTemp.Count; i++)
                    {
                        // The fire toss drops the position check once two or fewer hands remain,
                        // so any Chillin hand qualifies then. The chosen hand is tagged FireToss
                        // in hsSlask after EnterDiceToss runs. No client message is sent.
                        if (lxTemp[i].xOwner.xTransform.v2Pos.Y >= recHomeRectangle.Top || lxTemp.Count <= 2)
                        {
                            if(lxTemp[i].enCurrentAction == ElmevoHandAI.Action.Chillin)
                            {
                                lxTemp[i].EnterDiceToss();
                                lxTemp[i].hsSlask.Add("FireToss");
                                return;
                            }
                        }
                    }
                }
                else if (enAction == Action.Meta_Giant_FingerGun_ShootAtPlayer_Left || enAction == Action.Meta_Giant_FingerGun_ShootAtPlayer_Right)
                {
                    // The finger gun prefers a hand already in Fingergun_Idle on the requested
                    // side; the Right variant picks from lxHandsRight and every other value from
                    // lxHandsLeft. Both searches walk the same shuffled copy.
                    List<ElmevoHandAI> lxTemp = SoG.Utility.RandomizeList(enAction == Action.Meta_Giant_FingerGun_ShootAtPlayer_Right ? lxHandsRight.ToList() : lxHandsLeft.ToList(), SoG.CAS.RandomInLogic);
                    ElmevoHandAI xHand = null;
                    for (int i = 0; i < lxTemp.Count; i++)
                    {
                        if (lxTemp[i].enCurrentAction == ElmevoHandAI.Action.Fingergun_Idle)
                        {
                            xHand = lxTemp[i];
                            break;
                        }
                    }
                    if(xHand == null)   //look for backup hand
                    {
                        for (int i = 0; i < lxTemp.Count; i++)
                        {
                            if (lxTemp[i].enCurrentAction == ElmevoHandAI.Action.Chillin)
                            {
                                xHand = lxTemp[i];
                                break;
                            }
                        }
                    }
                    // The gun aims at xPlayerLockedOnto, which UpdateTarget may have just changed
                    // on a non-client. Only the hand's ID is sent.
                    if (xHand != null)
                    {
                        xHand.EnterFingerGun(this.xPlayerLockedOnto);
                        SendClientInstruction((byte)AIMessAction.ActB_Log030_LaunchFingerGun, new float[] { xHand.xOwner.iID });
                        return;
                    }
                }
                else if (enAction == Action.Meta_Giant_FingerGun_RestoreAllGuns)
                {
                    // Every hand still in Fingergun_Idle is sent back to its adapted resting
                    // position with MoveTo value 30. Left hands first switch to animation 3000 and
                    // right hands to 3001. Hands in any other state are left alone.
                    foreach(ElmevoHandAI xHand in lxHandsLeft)
                    {
                        if(xHand.enCurrentAction == ElmevoHandAI.Action.Fingergun_Idle)
                        {
                            xHand.xOwner.xRenderComponent.SwitchAnimation(3000);
                            xHand.MoveTo(GetAdaptedRestingPositionOfHand(xHand), 30, true, ElmevoHandAI.Action.NULL);
                        }
                    }
                    foreach (ElmevoHandAI xHand in lxHandsRight)
                    {
                        if (xHand.enCurrentAction == ElmevoHandAI.Action.Fingergun_Idle)
                        {
                            xHand.xOwner.xRenderComponent.SwitchAnimation(3001);
                            xHand.MoveTo(GetAdaptedRestingPositionOfHand(xHand), 30, true, ElmevoHandAI.Action.NULL);
                        }
                    }
                    // The restore is sent to clients as a state update even when no hand was in
                    // finger-gun mode.
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Giant_SmashPlayer_LeftHand || enAction == Action.Meta_Giant_SmashPlayer_RightHand)
                {
                    // Smashes at the locked player with the first Chillin hand of the chosen side.
                    // The RightHand variant picks from lxHandsRight, and the LeftHand variant from
                    // lxHandsLeft.
                    List<ElmevoHandAI> lxTemp = SoG.Utility.RandomizeList(enAction == Action.Meta_Giant_SmashPlayer_RightHand ? lxHandsRight.ToList() : lxHandsLeft.ToList(), SoG.CAS.RandomInLogic);
                    for (int i = 0; i < lxTemp.Count; i++)
                    {
                        if (lxTemp[i].enCurrentAction == ElmevoHandAI.Action.Chillin)
                        {
                            lxTemp[i].EnterSmash(this.xPlayerLockedOnto);
                            // A stored TargetModifier is consumed by this smash whatever its
                            // value, but only CantReachBot has an effect here: it tags the hand.
                            // Any other modifier value, such as a top-corner target, is discarded
                            // unused.
                            if(xVariables.ContainsKey("TargetModifier"))
                            {
                                Action enModifier = (Action)xVariables["TargetModifier"];
                                if(enModifier == Action.Meta_MODIFIER_Target_CantReachBot)
                                {
                                    lxTemp[i].hsSlask.Add("CantReachBot");
                                }
                                xVariables.Remove("TargetModifier");
                            }
                            // Remove returns true only when AutoRestore was present, so the check
                            // and the consumption happen in one step. The chosen hand gets
                            // DragAfter, and the next smash does not inherit the flag.
                            if(xVariables.Remove("AutoRestore"))
                            {
                                lxTemp[i].hsSlask.Add("DragAfter");
                            }
                            SendClientInstruction((byte)AIMessAction.ActB_Log031_LaunchSmashPlayer, new float[] { lxTemp[i].xOwner.iID });
                            return;
                        }
                    }
                }
                else if(enAction == Action.Meta_Giant_SmashPosition_LeftSide || enAction == Action.Meta_Giant_SmashPosition_RightSide)
                {
                    List<ElmevoHandAI> lxTemp = SoG.Utility.RandomizeList(enAction == Action.Meta_Giant_SmashPosition_RightSide ? lxHandsRight.ToList() : lxHandsLeft.ToList(), SoG.CAS.RandomInLogic);
                    for (int i = 0; i < lxTemp.Count; i++)
                    {
                        if (lxTemp[i].enCurrentAction == ElmevoHandAI.Action.Chillin)
                        {
                            Vector2 v2SmashPos = Vector2.Zero;
                            if(enAction == Action.Meta_Giant_SmashPosition_LeftSide)
                            {
                                // The smash point is drawn from a box a quarter as wide and half
                                // as high as recHomeRectangle, a quarter of the height below its
                                // top. With integer division and a home rectangle at (80, 40)
                                // sized 480 by 200, the left box is x 160, y 90, 120 by 100. The
                                // right box mirrors it at x 560 - 120 - 80 = 360.
                                v2SmashPos = SoG.Utility.RandomizePositionInsideRectangle(new Rectangle(recHomeRectangle.Left + (recHomeRectangle.Width / 6), recHomeRectangle.Top + (recHomeRectangle.Height / 4), recHomeRectangle.Width / 4, recHomeRectangle.Height / 2), SoG.CAS.RandomInLogic);
                            }
                            else
                            {
                                v2SmashPos = SoG.Utility.RandomizePositionInsideRectangle(new Rectangle(recHomeRectangle.Right - (recHomeRectangle.Width / 4) - (recHomeRectangle.Width / 6), recHomeRectangle.Top + (recHomeRectangle.Height / 4), recHomeRectangle.Width / 4, recHomeRectangle.Height / 2), SoG.CAS.RandomInLogic);
                            }
                            lxTemp[i].EnterSmash(v2SmashPos);
                            if(xVariables.Remove("AutoRestore"))
                            {
                                lxTemp[i].hsSlask.Add("DragAfter");
                            }
                            // The point drawn from RandomInLogic goes into the message along with
                            // the hand ID.
                            SendClientInstruction((byte)AIMessAction.ActB_Log032_LaunchSmashPosition, new float[] { lxTemp[i].xOwner.iID, v2SmashPos.X, v2SmashPos.Y });
                            return;
                        }
                    }
                }
                else if (enAction == Action.Meta_Giant_Smash_TripleSmashAcross || enAction == Action.Meta_Giant_Smash_TripleSmashAcross_ForceLeft || enAction == Action.Meta_Giant_Smash_TripleSmashAcross_ForceRight)
                {
                    // The triple smash picks from all hands unless forced to one side. Until the
                    // ToList copy is made for shuffling, lxTemp only refers to the chosen stored
                    // list.
                    List<ElmevoHandAI> lxTemp = lxHandsALL;
                    if(enAction == Action.Meta_Giant_Smash_TripleSmashAcross_ForceLeft)
                    {
                        lxTemp = lxHandsLeft;
                    }
                    else if(enAction == Action.Meta_Giant_Smash_TripleSmashAcross_ForceRight)
                    {
                        lxTemp = lxHandsRight;
                    }
                    List<ElmevoHandAI> lxTemp2 = SoG.Utility.RandomizeList(lxTemp.ToList(), SoG.CAS.RandomInLogic);
                    for (int i = 0; i < lxTemp2.Count; i++)
                    {
                        if (lxTemp2[i].enCurrentAction == ElmevoHandAI.Action.Chillin)
                        {
                            lxTemp2[i].EnterTripleSmash();
                            // Each triple smash reserves 40 consecutive spell IDs, starting at the
                            // current pool value. The hand keeps the start, and the message sends
                            // it together with the hand's position at entry.
                            lxTemp2[i].iShockwaveSpellIDStart = SoG.ISpellInstance.iIDPool;
                            SoG.ISpellInstance.iIDPool += 40;
                            if(xVariables.Remove("AutoRestore"))
                            {
                                lxTemp2[i].hsSlask.Add("DragAfter");
                            }
                            SendClientInstruction((byte)AIMessAction.ActB_Log033_LaunchTripleSmash, new float[] { lxTemp2[i].xOwner.iID, lxTemp2[i].xOwner.xTransform.v2Pos.X, lxTemp2[i].xOwner.xTransform.v2Pos.Y, lxTemp2[i].iShockwaveSpellIDStart });
                            return;
                        }
                    }
                }
                else if (enAction == Action.Meta_Giant_Smash_RestoreAllSmashIdleHands_DragAcross)
                {
                    // Every hand in SmashDownClosedFist_PostSlam on either side starts a drag
                    // across, with argument false. No client message is sent from this case.
                    foreach (ElmevoHandAI xHand in lxHandsLeft)
                    {
                        if (xHand.enCurrentAction == ElmevoHandAI.Action.SmashDownClosedFist_PostSlam)
                        {
                            xHand.EnterSmashDragAcross(false);
                        }
                    }
                    foreach (ElmevoHandAI xHand in lxHandsRight)
                    {
                        if (xHand.enCurrentAction == ElmevoHandAI.Action.SmashDownClosedFist_PostSlam)
                        {
                            xHand.EnterSmashDragAcross(false);
                        }
                    }
                }
                else if (enAction == Action.Meta_Giant_Smash_RestoreAllSmashIdleHands_Harmless)
                {
                    // Same selection as the drag-across case, but the hands return harmlessly to
                    // their adapted resting positions with MoveTo value 30, and a state update is
                    // sent.
                    foreach (ElmevoHandAI xHand in lxHandsLeft)
                    {
                        if (xHand.enCurrentAction == ElmevoHandAI.Action.SmashDownClosedFist_PostSlam)
                        {
                            xHand.MoveTo(GetAdaptedRestingPositionOfHand(xHand), 30, true, ElmevoHandAI.Action.NULL);
                        }
                    }
                    foreach (ElmevoHandAI xHand in lxHandsRight)
                    {
                        if (xHand.enCurrentAction == ElmevoHandAI.Action.SmashDownClosedFist_PostSlam)
                        {
                            xHand.MoveTo(GetAdaptedRestingPositionOfHand(xHand), 30, true, ElmevoHandAI.Action.NULL);
                        }
                    }
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Giant_LaserPalm_RestoreAllLaserhands)
                {
                    // Palm-open hands close with animation 3026 on the left or 3027 on the right.
                    // They return with MoveTo value 50, larger than the 30 used by the finger-gun
                    // and smash restores.
                    foreach(ElmevoHandAI xHand in lxHandsLeft)
                    {
                        if(xHand.enCurrentAction == ElmevoHandAI.Action.PalmsOpen_Eye_Idle)
                        {
                            xHand.xOwner.xRenderComponent.SwitchAnimation(3026);
                            xHand.MoveTo(GetAdaptedRestingPositionOfHand(xHand), 50, true, ElmevoHandAI.Action.NULL);
                        }
                    }
                    foreach (ElmevoHandAI xHand in lxHandsRight)
                    {
                        if (xHand.enCurrentAction == ElmevoHandAI.Action.PalmsOpen_Eye_Idle)
                        {
                            xHand.xOwner.xRenderComponent.SwitchAnimation(3027);
                            xHand.MoveTo(GetAdaptedRestingPositionOfHand(xHand), 50, true, ElmevoHandAI.Action.NULL);
                        }
                    }
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if (enAction == Action.Meta_Giant_Smash_BonusSmashAll)
                {
                    // Every post-slam hand bounces once more. The list is walked in its stored
                    // order without shuffling, since every eligible hand acts.
                    for (int i = 0; i < lxHandsALL.Count; i++)
                    {
                        if (lxHandsALL[i].enCurrentAction == ElmevoHandAI.Action.SmashDownClosedFist_PostSlam)
                        {
                            lxHandsALL[i].EnterSmashBonusBounce();
                        }
                    }
                }
                else if(enAction == Action.Meta_Giant_Smash_BonusSmashOne)
                {
                    // Only one post-slam hand, picked at random, bounces; the case returns after
                    // the first match. No message is sent for either bonus case.
                    List<ElmevoHandAI> lxTemp = SoG.Utility.RandomizeList(lxHandsALL.ToList(), SoG.CAS.RandomInLogic);
                    for (int i = 0; i < lxTemp.Count; i++)
                    {
                        if (lxTemp[i].enCurrentAction == ElmevoHandAI.Action.SmashDownClosedFist_PostSlam)
                        {
                            lxTemp[i].EnterSmashBonusBounce();
                            return;
                        }
                    }
                }
                else if(enAction == Action.Meta_Giant_ExtendedPattern_SmashAndSlide)
                {
                    enCurrentAction = Action.Giant_Pattern_SmashAndSlideSetup;
                    iCounter = 0;
                    // The smash-and-slide pattern gets its own Random, seeded with a value from 0
                    // to 9999 drawn from RandomInLogic. The same seed goes into the client
                    // message, so the stored generator under SmashRand can be rebuilt from it.
                    int iSmashRandom = SoG.CAS.RandomInLogic.Next(10000);
                    xVariables["SmashRand"] = new Random(iSmashRandom);
                    SendClientInstruction((byte)AIMessAction.ActB_Log035_EnterSmashSlidePattern, new float[] { iSmashRandom });
                } 
                else if(enAction == Action.Meta_Giant_Clap_PairFlying)
                {
                    // A clap pairs the first Chillin hand from each side; each hand targets the
                    // locked player and gets the other as partner. If either side has no idle
                    // hand, nothing happens and nothing is sent.
                    ElmevoHandAI xHandA = null, xHandB = null;
                    List<ElmevoHandAI> lxTemp = SoG.Utility.RandomizeList(lxHandsLeft.ToList(), SoG.CAS.RandomInLogic);
                    for(int i = 0; i < lxTemp.Count; i++)
                    {
                        if(lxTemp[i].enCurrentAction == ElmevoHandAI.Action.Chillin)
                        {
                            xHandA = lxTemp[i];
                            break;
                        }
                    }
                    lxTemp = SoG.Utility.RandomizeList(lxHandsRight.ToList(), SoG.CAS.RandomInLogic);
                    for (int i = 0; i < lxTemp.Count; i++)
                    {
                        if (lxTemp[i].enCurrentAction == ElmevoHandAI.Action.Chillin)
                        {
                            xHandB = lxTemp[i];
                            break;
                        }
                    }
                    if(xHandA != null && xHandB != null)
                    {
                        xHandA.EnterClap(xHandB, xPlayerLockedOnto);
                        xHandB.EnterClap(xHandA, xPlayerLockedOnto);
                        return;
                    }
                }
                else if(enAction == Action.Meta_Giant_Clap_SeparateToSides)
                {
                    //Separate all clapped hands.
                    foreach(ElmevoHandAI xHand in lxHandsALL)
                    {
                        // Hands stuck together in a clap switch straight to moving apart, with
                        // their counter reset, without going through an Enter method. Hands in any
                        // other state are untouched, and no message is sent.
                        if(xHand.enCurrentAction == ElmevoHandAI.Action.Clap_StuckTogether)
                        {
                            xHand.enCurrentAction = ElmevoHandAI.Action.Clap_Separating_MoveToSide;
                            xHand.iCounter = 0;
                        }
                    }
                }
                else if(enAction == Action.Meta_Giant_ExtendedPattern_FaceEyeLasers)
                {
                    // The face laser starts from animation 2010 and a preparing state at counter
                    // 0.
                    xOwner.xRenderComponent.SwitchAnimation(2010);
                    enCurrentAction = Action.Giant_Pattern_FaceLaserFiesta_Preparing;
                    iCounter = 0;
                    // A black overlay covering 640 by 360 from the origin is faded in by a watcher
                    // and registered as background. It is stored under LaserOverlay in xVariables.
                    SoG.OverlayRenderComponent xOverlay = new SoG.OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
                    SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xOverlay, 90, 0.4f, 0, 0), true);
                    SoG.Program.game.xRenderMaster.RegisterBackground(xOverlay);
                    xVariables["LaserOverlay"] = xOverlay;

                    // Builds the effect's clips, keyed by animation ID. Clip 0 uses the null
                    // texture forced to render. Clip 10 plays the electricity sheet and starts
                    // clip 11 at its end, and clip 11 registers a sound at its end.
                    Dictionary<ushort, SoG.Animation> lxAnims = new Dictionary<ushort, SoG.Animation>();
                    lxAnims.Add(0, new SoG.Animation(0, 2, SoG.RenderMaster.txNullTex_ForceRender, new Vector2(30, 78), 4, 12, 59, 78, 0, 0, 16, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true, new SoG.AnimationInstruction[0]));
                    lxAnims.Add(10, new SoG.Animation(10, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Giga/Laser/Electricity"), new Vector2(88, 115), 4, 22, 177, 138, 0, 0, 6, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.CancelIfDifferentAndNotAlreadyPlaying, true, true, new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.StartAnim, 11))));
                    lxAnims.Add(11, new SoG.Animation(11, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Giga/Laser/Electricity"), new Vector2(88, 115), 3, 22, 177, 138, 0, 0, 6, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.CancelIfDifferentAndNotAlreadyPlaying, true, true, new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.RegisterSound, 1))));

                    // The effect is created at the boss position starting on clip 0. bDestroyAtEnd
                    // is turned off so it survives after its clamped clips finish, and it is drawn
                    // at virtual height 40 and stored under FaceLaserElectricity.
                    SoG.SortedAnimated seEffect = SoG.SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, 0, lxAnims);
                    seEffect.bDestroyAtEnd = false;
                    seEffect.xRenderComponent.fVirtualHeight = 40;
                    SoG.Program.game._EffectMaster_AddEffect(seEffect);
                    xVariables["FaceLaserElectricity"] = seEffect;

                    SendClientInstruction((byte)AIMessAction.ActA_Log036_EnterFaceLaserPatt);
                }
                else if(enAction == Action.Meta_Giant_ExtendedPattern_ClapButterflyOpenToLaserFiesta)
                {
                    // The butterfly opening needs one hand from each side that is already in
                    // Clap_StuckTogether. The search mirrors the clap pairing, using the stuck
                    // state instead of Chillin.
                    ElmevoHandAI xHandA = null, xHandB = null;
                    List<ElmevoHandAI> lxTemp = SoG.Utility.RandomizeList(lxHandsLeft.ToList(), SoG.CAS.RandomInLogic);
                    for (int i = 0; i < lxTemp.Count; i++)
                    {
                        if (lxTemp[i].enCurrentAction == ElmevoHandAI.Action.Clap_StuckTogether)
                        {
                            xHandA = lxTemp[i];
                            break;
                        }
                    }
                    lxTemp = SoG.Utility.RandomizeList(lxHandsRight.ToList(), SoG.CAS.RandomInLogic);
                    for (int i = 0; i < lxTemp.Count; i++)
                    {
                        if (lxTemp[i].enCurrentAction == ElmevoHandAI.Action.Clap_StuckTogether)
                        {
                            xHandB = lxTemp[i];
                            break;
                        }
                    }
                    if (xHandA != null && xHandB != null)
                    {
                        xHandA.EnterPalmMode_Interlaced(xHandB);
                        xHandB.EnterPalmMode_Interlaced(xHandA);
                        // After both enter interlaced palm mode, hand A is nudged 34 left and hand
                        // B 30 right. They are then given targets (273, 111) and (362, 111), and
                        // both are stored under LeftHand and RightHand.
                        xHandA.xOwner.xTransform.v2Pos += new Vector2(-34, 0);
                        xHandB.xOwner.xTransform.v2Pos += new Vector2(30, 0);
                        xHandA.v2TargetPos = new Vector2(273, 111);
                        xHandB.v2TargetPos = new Vector2(362, 111);
                        xVariables["LeftHand"] = xHandA;
                        xVariables["RightHand"] = xHandB;
                    }
                    // The boss enters the move-to-position state even when no pair was found. In
                    // that case LeftHand and RightHand keep whatever they held before. No message
                    // is sent from this case.
                    enCurrentAction = Action.Giant_Pattern_ButterflyLaserFiesta_MoveToPosition_OLD;
                    iCounter = 0;
                }
                #endregion
                #region Big_General
                else if(enAction == Action.Meta_Big_EndRecovery)
                {
	                // Ends a recovery by returning to Chillin at counter 0.
	                enCurrentAction = Action.Chillin;
                    iCounter = 0;
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Big_TeleportTopMid || enAction == Action.Meta_Big_TeleportTopLeft || enAction == Action.Meta_Big_TeleportTopRight || enAction == Action.Meta_Big_TeleportTopFarthestCorner)
                {
                    // A ghost image is left at the old position before any teleport moves the
                    // boss.
                    SoG.Program.game._EffectMaster_AddEffect(new SoG.VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                    if(enAction == Action.Meta_Big_TeleportTopFarthestCorner)
                    {
                        // FarthestCorner is resolved first: at or right of the home rectangle's
                        // centre X it becomes TopLeft, otherwise TopRight. For example, a boss at
                        // X 400 with centre X 320 goes TopLeft. The message below sends the
                        // resolved action, not the original.
                        enAction = xOwner.xTransform.v2Pos.X >= recHomeRectangle.Center.X ? Action.Meta_Big_TeleportTopLeft : Action.Meta_Big_TeleportTopRight;
                    }
                    if(enAction == Action.Meta_Big_TeleportTopMid)
                    {
                        // TopMid uses the fixed point (320, 130), and the corners sit 20 units
                        // inside the home rectangle's left or right edge. Every top teleport lands
                        // at Y 130 and switches to animation 1000.
                        xOwner.xTransform.v2Pos = new Vector2(320, 130);
                    }
                    else if(enAction == Action.Meta_Big_TeleportTopLeft)
                    {
                        xOwner.xTransform.v2Pos = new Vector2(recHomeRectangle.Left + 20, 130);
                    }
                    else if(enAction == Action.Meta_Big_TeleportTopRight)
                    {
                        xOwner.xTransform.v2Pos = new Vector2(recHomeRectangle.Right - 20, 130);
                    }
                    xOwner.xRenderComponent.SwitchAnimation(1000);
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Big_BlackBulletHell)
                {
                    xOwner.xRenderComponent.SwitchAnimation(1080);
                    enCurrentAction = Action.Big_BlackBulletHell_Startup;
                    iCounter = 0;
                    SoG.CAS.Camera.OverrideViewPort(new Vector2(320, 130), 0.5f);
                    // xRC1 wraps the boss render component with a stencil texture, and xRC2 draws
                    // the Sky4 texture through it one virtual height unit above the boss, centred
                    // on screen at (320, 92). The camera view is held on (320, 130) with value
                    // 0.5. Both components are stored under the SwipeSpace keys, and State is set
                    // to 1.
                    SoG.ReplacedTextureAnimatedRC xRC1 = new SoG.ReplacedTextureAnimatedRC(xOwner.xRenderComponent, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Space/DownStartStencil"));
                    SoG.GoddessAdvancedRiftRC xRC2 = new SoG.GoddessAdvancedRiftRC(xRC1.xTransform.v2Pos, xRC1, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/Sky4"));
                    xRC2.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1;
                    xRC2.v2CenterOnScreen = new Vector2(320, 92);
                    SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(xRC2);
                    xVariables["SwipeSpaceRC1"] = xRC1;
                    xVariables["SwipeSpaceRC2"] = xRC2;
                    xVariables["State"] = 1;
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Big_ThrowStraightSideFans_BothSides)
                {
                    // Fans from both sides reserve 30 spell IDs, while a one-sided throw reserves
                    // 15. The start ID is stored under FanSpellIdStart and goes out with the
                    // action in instruction 4.
                    enCurrentAction = Action.Big_FanThrow_StraightFromBothSides_NoGap;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation(1102);

                    ushort uiFanStart = SoG.ISpellInstance.iIDPool;
                    xVariables["FanSpellIdStart"] = uiFanStart;
                    SoG.ISpellInstance.iIDPool += 30;
                    SendClientInstruction(4, new float[] { uiFanStart, (int)enAction });
                }
                else if (enAction == Action.Meta_Big_ThrowStraightSideFans_BothSides_Slow)
                {
                    // The slow variant differs only in its resulting state; it uses the same
                    // animation 1102 and the same 30-ID reservation.
                    enCurrentAction = Action.Big_FanThrow_StraightFromBothSides_NoGap_Slow;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation(1102);

                    ushort uiFanStart = SoG.ISpellInstance.iIDPool;
                    xVariables["FanSpellIdStart"] = uiFanStart;
                    SoG.ISpellInstance.iIDPool += 30;
                    SendClientInstruction(4, new float[] { uiFanStart, (int)enAction });
                }
                else if(enAction == Action.Meta_Big_ThrowStraightSideFans_Right)
                {
                    enCurrentAction = Action.Big_FanThrow_StraightFromRight;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation(1100);
                    // The right-side throw uses animation 1100 and the left-side throw 1101, each
                    // with a 15-ID block.
                    ushort uiFanStart = SoG.ISpellInstance.iIDPool;
                    xVariables["FanSpellIdStart"] = uiFanStart;
                    SoG.ISpellInstance.iIDPool += 15;
                    SendClientInstruction(4, new float[] { uiFanStart, (int)enAction });
                }
                else if (enAction == Action.Meta_Big_ThrowStraightSideFans_Left)
                {
                    enCurrentAction = Action.Big_FanThrow_StraightFromLeft;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation(1101);
                    ushort uiFanStart = SoG.ISpellInstance.iIDPool;
                    xVariables["FanSpellIdStart"] = uiFanStart;
                    SoG.ISpellInstance.iIDPool += 15;
                    SendClientInstruction(4, new float[] { uiFanStart, (int)enAction });
                }
                else if(enAction == Action.Meta_Big_BlackWingSwipeLeftToRight)
                {
                    enCurrentAction = Action.Big_BlackWing_LeftToRightPrepare;
                    iCounter = 0;
                    // If the boss is already in animation 1067 or 1064, FromSwipe is set and the
                    // reposition below is skipped, so one swipe can chain into the next. Otherwise
                    // FromSwipe is cleared.
                    if(xOwner.xRenderComponent.iActiveAnimation != 1067 && xOwner.xRenderComponent.iActiveAnimation != 1064)
                    {
                        xVariables.Remove("FromSwipe");
                    }
                    else
                    {
                        xVariables["FromSwipe"] = true;
                    }
                    // Without FromSwipe, the boss leaves a ghost image, moves to (320, 130) and
                    // switches to animation 1061. It then builds the stencil and Sky4 rift pair at
                    // virtual height 2 and overwrites the SwipeSpaceRC entries in xVariables.
                    if(!xVariables.ContainsKey("FromSwipe"))
                    {
                        SoG.Program.game._EffectMaster_AddEffect(new SoG.VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                        xOwner.xTransform.v2Pos = new Vector2(320, 130);
                        xOwner.xRenderComponent.SwitchAnimation(1061);
                        SoG.ReplacedTextureAnimatedRC xRC1 = new SoG.ReplacedTextureAnimatedRC(xOwner.xRenderComponent, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/WingSwipe/DownStencil"));
                        SoG.GoddessAdvancedRiftRC xRC2 = new SoG.GoddessAdvancedRiftRC(xRC1.xTransform.v2Pos, xRC1, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/Sky4"));
                        xRC2.fVirtualHeight = 2;
                        SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(xRC2);
                        xVariables["SwipeSpaceRC1"] = xRC1;
                        xVariables["SwipeSpaceRC2"] = xRC2;
                    }
                    // MeleeAP is cleared on every swipe start, whether or not it chained from a
                    // previous swipe.
                    xVariables.Remove("MeleeAP");
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                    // Only on a client, iClientDelayToCover takes the client's delay in frames,
                    // capped at 14. A 20-frame delay gives 14, and a 6-frame delay gives 6.
                    if(SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                    {
                        iClientDelayToCover = Math.Min(SoG.CAS.ClientDelayInFrames, 14);
                    }
                }
                else if(enAction == Action.Meta_Big_BlackWingSwipeRightToLeft)
                {
                    // Mirror of the left-to-right swipe. The chaining test uses animations 1069 or
                    // 1062, and the fresh start uses animation 1066.
                    enCurrentAction = Action.Big_BlackWing_RightToLeftPrepare;
                    iCounter = 0;
                    if(xOwner.xRenderComponent.iActiveAnimation != 1069 && xOwner.xRenderComponent.iActiveAnimation != 1062)
                    {
                        xVariables.Remove("FromSwipe");
                    }
                    else
                    {
                        xVariables["FromSwipe"] = true;
                    }
                    if(!xVariables.ContainsKey("FromSwipe"))
                    {
                        SoG.Program.game._EffectMaster_AddEffect(new SoG.VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                        xOwner.xTransform.v2Pos = new Vector2(320, 130);
                        xOwner.xRenderComponent.SwitchAnimation(1066);
                        SoG.ReplacedTextureAnimatedRC xRC1 = new SoG.ReplacedTextureAnimatedRC(xOwner.xRenderComponent, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/WingSwipe/DownStencil"));
                        SoG.GoddessAdvancedRiftRC xRC2 = new SoG.GoddessAdvancedRiftRC(xRC1.xTransform.v2Pos, xRC1, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/Sky4"));
                        xRC2.fVirtualHeight = 2;
                        SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(xRC2);
                        xVariables["SwipeSpaceRC1"] = xRC1;
                        xVariables["SwipeSpaceRC2"] = xRC2;
                    }
                    xVariables.Remove("MeleeAP");
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                    if(SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                    {
                        iClientDelayToCover = Math.Min(SoG.CAS.ClientDelayInFrames, 14);
                    }
                }
                else if(enAction == Action.Meta_Big_BlackWingSwipeRecoverPT1)
                {
                    // The two recovery parts differ only in animation, 1072 and 1074. Both return
                    // to Chillin at counter 0 and send a state update.
                    xOwner.xRenderComponent.SwitchAnimation(1072);
                    enCurrentAction = Action.Chillin;
                    iCounter = 0;
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Big_BlackWingSwipeRecoverPT2)
                {
                    xOwner.xRenderComponent.SwitchAnimation(1074);
                    enCurrentAction = Action.Chillin;
                    iCounter = 0;
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Big_SkyHigh_Launch)
                {
                    enCurrentAction = Action.Big_Flying_SkyHigh_PrepareTakeoff;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation(1001);
                    // Taking off clears GoAirBlast and SpearList, so a new flight carries no data
                    // from an earlier one.
                    xVariables.Remove("GoAirBlast");
                    xVariables.Remove("SpearList");
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if (enAction == Action.Meta_Big_SkyHigh_BishopStrikes)
                {
                    enCurrentAction = Action.Big_Flying_SkyHigh_CameraDownBelow_BishopSpears;
                    iCounter = 0;
                    // The spear pattern's Random is seeded with a value from 0 to 9999 drawn from
                    // RandomInLogic, and 100 spell IDs are reserved. The seed and the first ID are
                    // both sent.
                    int iRand = SoG.CAS.RandomInLogic.Next(10000);
                    xVariables["Random"] = new Random(iRand);
                    ushort uiSpearSpell = SoG.ISpellInstance.iIDPool;
                    xVariables["SpearSpellID"] = uiSpearSpell;
                    SoG.ISpellInstance.iIDPool += 100;
                    SendClientInstruction((byte)AIMessAction.ActB_Log044_LaunchSkyHighSpears, new float[] { iRand, uiSpearSpell });

                }
                else if(enAction == Action.Meta_Big_SkyHigh_CrashDown)
                {
                    // The crash-down draws the sprite 360 units above the boss position. A shadow
                    // built on the boss transform is registered on the shadow layer at 60,
                    // starting at alpha and scale 0.1.
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y = -360;
                    SoG.StaticRenderComponent xSC = new SoG.StaticRenderComponent(SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Papa Slime/Jump/Shadow"), xOwner.xTransform);
                    xVariables["Shadow"] = xSC;
                    SoG.Program.game.xRenderMaster.RegisterShadowLayer(xSC, 60);
                    xSC.fAlpha = 0.1f;
                    xSC.fScale = 0.1f;
                    // The landing point is the locked player's position at this moment. Vector2 is
                    // a struct, so the assignment copies it and later player movement does not
                    // change the target.
                    xOwner.xTransform.v2Pos = this.xPlayerLockedOnto.xTransform.v2Pos;
                    // A stored wing remnant effect is flagged for destruction. Its key stays in
                    // xVariables.
                    if(xVariables.ContainsKey("WingRemnant"))
                    {
                        ((SoG.SortedAnimated)xVariables["WingRemnant"]).bToBeDestroyed = true;
                    }

                    xOwner.xRenderComponent.SwitchAnimation(1007);

                    enCurrentAction = Action.Big_Flying_SkyHigh_CrashDown;
                    iCounter = 0;
                    // Sixteen shockwaves are planned and exactly that many spell IDs are reserved.
                    // The count and start ID are both stored, and the start ID goes out with
                    // instruction 5.
                    int iShockwaveCount = 16;
                    ushort uiShockwaveSpellIDStart = SoG.ISpellInstance.iIDPool;
                    xVariables["CrashDownShockwaveAmount"] = iShockwaveCount;
                    xVariables["ShockwaveSpellIDStart"] = uiShockwaveSpellIDStart;
                    SoG.ISpellInstance.iIDPool += (ushort)iShockwaveCount;

                    SendClientInstruction(5, new float[] { uiShockwaveSpellIDStart, (int)enAction });
                }
                else if(enAction == Action.Meta_Big_SkyHigh_Recover)
                {
                    // Recovery waits in Chillin from -60 with animation 1009.
                    xOwner.xRenderComponent.SwitchAnimation(1009);
                    enCurrentAction = Action.Chillin;
                    iCounter = -60;
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Big_QuickFly)
                {
                    SoG.CAS.SoundSystem.PlayInterfaceCue("Elmevo_TakeFlight");
                    enCurrentAction = Action.FlyTestB_Start;
                    iCounter = 0;
                    // iDir is -1 left of X 320 and 1 from 320 rightwards. It picks animation 1180
                    // or 1181 and is stored as InstaFlyDir.
                    int iDir = xOwner.xTransform.v2Pos.X < 320 ? -1 : 1;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(iDir == 1 ? 1181 : 1180));
                    xVariables["InstaFlyDir"] = iDir;
                    // Twelve feather particles start at random points on the boss's size, measured
                    // from its position, and fly outward along the normalized offset at speed 3.
                    // These draws use RandomInVisual, not the RandomInLogic source used for
                    // gameplay choices elsewhere in this method.
                    for(int i = 0; i < 12; i++)
                    {
                        Vector2 v2Pos = xOwner.xEnemyDescription.RandomPositionOnSize(SoG.CAS.RandomInVisual);
                        Vector2 v2Direction = SoG.Utility.Normalize(v2Pos);
                        SoG._Effect_MovingAnimated xFeather = SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(xOwner.xTransform.v2Pos + v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_ElmevoFeatherParticle, v2Direction * 3.0f, 60, 8, 0.97f, SoG.RenderMaster.SubRenderLayer.AboveSorted));
                        // Each feather's render component is replaced by a GoddessRenderComponent
                        // wrapping the animated one, registered as sorted, and given the boss's
                        // current palette. The cast on the boss render component requires it to be
                        // a GoddessRenderComponent.
                        xFeather.xRenderComponent.Unregister();
                        xFeather.xRenderComponent = new SoG.GoddessRenderComponent(xFeather.xRenderComponent.AsAnimated());
                        SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(xFeather.xRenderComponent);
                        ((SoG.GoddessRenderComponent)xFeather.xRenderComponent).SetCurrentPalette(((SoG.GoddessRenderComponent)xOwner.xRenderComponent).lcolCurrentPalette);
                    }
                    // Instruction 6 carries the boss position and is sent ahead of the state
                    // update.
                    SendClientInstruction(6, new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y });
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Big_AirSwordThrow_Rebounding)
                {
                    // FireModifyNext selects animation 1190 or 1191 instead of 1014 or 1015; the
                    // lower number is used left of the home centre. The flag is read but not
                    // removed here.
                    if (xVariables.ContainsKey("FireModifyNext"))
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xTransform.v2Pos.X < recHomeRectangle.Center.X ? 1190 : 1191));
                    }
                    else
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xTransform.v2Pos.X < recHomeRectangle.Center.X ? 1014 : 1015));
                    
                    // Three spell IDs are reserved for the thrown weapon, and the start is sent
                    // with instruction 7.
                    ushort uiWeaponThrowStart = SoG.ISpellInstance.iIDPool;
                    xVariables["WeaponThrowSpellIdStart"] = uiWeaponThrowStart;
                    SoG.ISpellInstance.iIDPool += 3;
                    enCurrentAction = Action.Big_Flying_ThrowReboundingWeapon;
                    iCounter = 0;

                    SendClientInstruction(7, new float[] { uiWeaponThrowStart, (int)enAction });
                }
                else if(enAction == Action.Meta_Big_AirDash_RandomLanes)
                {
                    // Both air-dash cases clear TargetLock and AirDashPos and plan three dashes.
                    // The dash heads left (-1) when the boss is right of X 320, and right (1)
                    // otherwise.
                    xVariables.Remove("TargetLock");
                    xVariables.Remove("AirDashPos");
                    int iDashesToDo = 3;
                    int iDir = xOwner.xTransform.v2Pos.X > 320 ? -1 : 1;
                    enCurrentAction = Action.FlyTestB_PositionForDash;
                    iCounter = 0;
                    //Phase 2 - Random Lane
                    List<int> liYs = (List<int>)xVariables["AirDashPosList"];
                    // A roll of 0, 1 or 2 selects one of the first three entries of the stored
                    // AirDashPosList, so that list needs at least three Y values. A leftward dash
                    // starts at X 530 and a rightward one at X 110; for example, iDir -1 and roll
                    // 2 give (530, liYs[2]).
                    int iRandRoll = SoG.CAS.RandomInLogic.Next(3);
                    Vector2 v2AirDashPos = new Vector2(iDir == -1 ? 530 : 110, liYs[0]);
                    if (iRandRoll == 1)
                    {
                        v2AirDashPos.Y = liYs[1];
                    }
                    else if (iRandRoll == 2)
                    {
                        v2AirDashPos.Y = liYs[2];
                    }
                    xVariables["AirDashPos"] = v2AirDashPos;

                    xVariables["AirDashDir"] = iDir;
                    xVariables["AirDashesToDo"] = iDashesToDo;
                    xVariables["AirDashesDone"] = 0;
                    // The lane variant removes AirDashTargetPlayer, which the tracking variant
                    // sets, so only one dash mode is stored at a time.
                    xVariables.Remove("AirDashTargetPlayer");
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(iDir == 1 ? 1022 : 1023));                  //Face towards index 2 (Right) when going Right->Left ElSE face towards index 3 (Left) if doing that.
                }
                else if(enAction == Action.Meta_Big_AirDash_TargetPlayer)
                {
                    // The tracking variant stores no AirDashPos and sets AirDashTargetPlayer
                    // instead. It also sends the position in instruction 6 and a state update.
                    xVariables.Remove("TargetLock");
                    xVariables.Remove("AirDashPos");
                    int iDashesToDo = 3;                                                                        //Only base is guaranteed
                    int iDir = xOwner.xTransform.v2Pos.X > 320 ? -1 : 1;                                        //1 = Going Right, -1 = Going Left
                    enCurrentAction = Action.FlyTestB_PositionForDash;
                    iCounter = 0;
                    //Phase 2 - Track target
                    xVariables["AirDashDir"] = iDir;

                    xVariables["AirDashesToDo"] = iDashesToDo;
                    xVariables["AirDashesDone"] = 0;
                    xVariables["AirDashTargetPlayer"] = true;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(iDir == 1 ? 1022 : 1023));                 //Face towards index 2 (Right) when going Right->Left ElSE face towards index 3 (Left) if doing that.
                    SendClientInstruction(6, new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y });
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Big_AirDash_TurnIntoIdle)
                {
                    // Only the animation changes: 1028 when facing direction 1, and 1029
                    // otherwise. enCurrentAction and iCounter keep their values.
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 1028 : 1029));
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Big_AirDiveDownOffScreen)
                {
                    enCurrentAction = Action.Big_Flying_DiveDownOffScreen;
                    iCounter = 0;
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Big_Whirlslash)
                {
                    // A stored TargetModifier becomes a fixed spin target 16 below the home
                    // rectangle's top: TopLeft is 20 inside the left edge, TopMid is at the centre
                    // X, and TopRight is 20 inside the right edge. FarthestCorner first resolves
                    // to the side away from the boss, as in the teleport. CantReachBot matches
                    // none of these and is just removed.
                    if(xVariables.ContainsKey("TargetModifier"))
                    {
                        Action enModifier = (Action)xVariables["TargetModifier"];
                        if(enModifier == Action.Meta_MODIFIER_Target_TopFarthestCorner)
                        {
                            enModifier = this.xOwner.xTransform.v2Pos.X >= recHomeRectangle.Center.X ? Action.Meta_MODIFIER_Target_TopLeft : Action.Meta_MODIFIER_Target_TopRight;
                        }
                        if(enModifier == Action.Meta_MODIFIER_Target_TopLeft)
                        {
                            xVariables["SpinTargetOverride"] = new Vector2(recHomeRectangle.X + 20, recHomeRectangle.Y + 16);
                        }
                        else if(enModifier == Action.Meta_MODIFIER_Target_TopMid)
                        {
                            xVariables["SpinTargetOverride"] = new Vector2(recHomeRectangle.Center.X, recHomeRectangle.Y + 16);
                        }
                        else if(enModifier == Action.Meta_MODIFIER_Target_TopRight)
                        {
                            xVariables["SpinTargetOverride"] = new Vector2(recHomeRectangle.Right - 20, recHomeRectangle.Y + 16);
                        }
                        xVariables.Remove("TargetModifier");
                    }
                    xOwner.xRenderComponent.SwitchAnimation(1120);
                    iCounter = 0;
                    enCurrentAction = Action.Big_Whirlslash_Startup;
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Big_RaisedHandLaser)
                {
                    // The raised-hand laser uses animation 1140 at or right of the home centre X,
                    // and 1145 to the left.
                    if(xOwner.xTransform.v2Pos.X >= recHomeRectangle.Center.X)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(1140);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(1145);
                    }
                    enCurrentAction = Action.Big_ArmRaised_Laser;
                    iCounter = 0;
                    xVariables["State"] = 1;
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                    // Here iClientDelayToCover is capped at 10 and set on every role. The wing
                    // swipes, by contrast, cap it at 14 and set it only on a client.
                    iClientDelayToCover = Math.Min(10, SoG.CAS.ClientDelayInFrames);
                }
                else if(enAction == Action.Meta_Big_RaisedHandLaser_BothHands)
                {
                    xOwner.xRenderComponent.SwitchAnimation(1150);
                    enCurrentAction = Action.Big_ArmRaised_LaserBothSides;
                    iCounter = 0;
                    xVariables["State"] = 1;
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                    iClientDelayToCover = Math.Min(10, SoG.CAS.ClientDelayInFrames);
                }
                else if(enAction == Action.Meta_Big_TransformToSmall)
                {
                    // The transformation to the small form starts at counter 0 with sub-state 1
                    // under State.
                    xOwner.xRenderComponent.SwitchAnimation(1160);
                    enCurrentAction = Action.Big_TransformingToSmall;
                    iCounter = 0;
                    xVariables["State"] = 1;
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                #endregion
                #region Small_General
                else if(enAction == Action.Meta_Small_ChaseForThreeAttacks)
                {
                    // The chase replaces anything already in lenActionQueue with three attacks, A
                    // then B then C. It enters none of them itself and sends nothing.
                    lenActionQueue.Clear();
                    lenActionQueue.Add(Action.Small_AttackA);
                    lenActionQueue.Add(Action.Small_AttackB);
                    lenActionQueue.Add(Action.Small_AttackC);
                }
                else if (enAction == Action.Small_AttackA || enAction == Action.Small_AttackB || enAction == Action.Small_AttackC)
                {
                    // Each small attack first runs to the player when more than 30 units away,
                    // keeping the attack in enQueuedAction. At 30 or closer, movement stops and
                    // the attack is entered at once through EnterQueued, and the message then
                    // carries position and facing.
                    if(Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos) > 30)
                    {
                        enCurrentAction = Action.Small_Run;
                        enQueuedAction = enAction;
                        v2RunTarget = Vector2.Zero;
                        SendClientInstruction((byte)AIMessAction.ActB_Log008_ChaseAndAttack, new float[] { (int)enAction });
                    }
                    else
                    {
                        enQueuedAction = enAction;
                        this.v2RandMoveDir = Vector2.Zero;
                        EnterQueued();
                        SendClientInstruction((byte)AIMessAction.ActB_Log009_AttackOnSpot, new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, xOwner.byAnimationDirection, (int)enAction });
                    }
                }
                else if(enAction == Action.Meta_Small_DalbedexOverhead)
                {
                    enQueuedAction = Action.Small_Overhead;
                    EnterQueuedWithDefaultParameters();
                    // The message is built after EnterQueuedWithDefaultParameters, so it reports
                    // the v2RunTarget and OverheadJumpEnd values that call leaves behind.
                    SendClientInstruction((byte)AIMessAction.ActB_Log010_LaunchDalbedexOHKill, new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RunTarget.X, v2RunTarget.Y, (int)xVariables["OverheadJumpEnd"], xOwner.byAnimationDirection, });
                }
                else if(enAction == Action.Meta_Small_DalbedexOverheadRUNFIRST)
                {
                    // The dash variant runs fast with the overhead queued and
                    // fForceActionAtDistance set to 100. Clients receive an empty payload.
                    enCurrentAction = Action.Small_RunFast;
                    enQueuedAction = Action.Small_Overhead;
                    this.fForceActionAtDistance = 100;
                    this.v2RunTarget = Vector2.Zero;
                    SendClientInstruction((byte)AIMessAction.ActB_Log011_LaunchDalbedexOHKillWithDash, new float[] {  });
                }
                else if(enAction == Action.Meta_Small_MarinoLaugh)
                {
                    SetUpCounterStrike();
                }
                else if(enAction == Action.Meta_Small_FireConeBlast)
                {
                    enCurrentAction = Action.Small_RunFast;
                    enQueuedAction = Action.Small_FireConeBlast;
                    int iFlameCorner = 0;
                    Vector2 v2CornerTopRight = new Vector2(459, 191);
                    Vector2 v2CornerBotLeft = new Vector2(184, 190);
                    // The boss runs to whichever fixed corner is farther from the player. With the
                    // player at (200, 190), the top-right corner (459, 191) is about 259 away and
                    // the bottom-left (184, 190) is 16 away, so the boss heads top-right with
                    // FlameCorner 1. A tie goes to the bottom-left with FlameCorner 3.
                    if(Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, v2CornerTopRight) > Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, v2CornerBotLeft))
                    {
                        iFlameCorner = 1;
                        v2RunTarget = v2CornerTopRight;
                    }
                    else
                    {
                        v2RunTarget = v2CornerBotLeft;
                        iFlameCorner = 3;
                    }
                    //Flame Corner 1 = Top Right BALL 3 = Bot Left BALL Otherwise it's random
                    xVariables["FlameCorner"] = iFlameCorner;
                    SendClientInstruction((byte)AIMessAction.ActB_Log012_LaunchFireTornado, new float[] { v2RunTarget.X, v2RunTarget.Y, iFlameCorner });
                }
                else if(enAction == Action.Meta_Small_FireConeBlast_Recover)
                {
                    enCurrentAction = Action.Chillin;
                    // The recovery animation is 128 plus the facing direction, followed by a -60
                    // wait in Chillin.
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(128 + xOwner.byAnimationDirection));
                    iCounter = -60;
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Small_DashIntoBIGFromSide)
                {
                    enCurrentAction = Action.Small_RunFast;
                    enQueuedAction = Action.Small_DashIntoBIGFromSide;
                    Vector2 v2GoTo;
                    // The dash target is on the opposite side from the player, at the player's Y:
                    // X 450 when the player is left of 320, and X 190 otherwise. iForceActionIn is
                    // 30, and no message is sent.
                    if(xPlayerLockedOnto.xTransform.v2Pos.X < 320)
                    {
                        v2GoTo = new Vector2(450, xPlayerLockedOnto.xTransform.v2Pos.Y);
                    }
                    else
                    {
                        v2GoTo = new Vector2(190, xPlayerLockedOnto.xTransform.v2Pos.Y);
                    }
                    this.iForceActionIn = 30;
                    this.v2RunTarget = v2GoTo;
                }
                else if(enAction == Action.Meta_Small_RecoverFromAttackC)
                {
                    // The recovery animation is 93 when facing 1 and 95 otherwise, with a short
                    // -12 wait in Chillin.
                    if(xOwner.byAnimationDirection == 1)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(93);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(95);
                    }
                    this.iCounter = -12;
                    enCurrentAction = Action.Chillin;
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Small_CentralLaserBlast_Start)
                {
                    v2RunTarget = new Vector2(320, 197);
                    enCurrentAction = Action.Small_Run;
                    enQueuedAction = Action.Small_CentralLaserBlastPreStartup;
                    // The run to (320, 197) is set on every role, but the seed is drawn only off
                    // the client. A client therefore sets neither CentralLaserSeed nor LaserSmash
                    // here.
                    if(SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                    {
                        int iLaserSeed = SoG.CAS.RandomInLogic.Next(10000);
                        xVariables["CentralLaserSeed"] = iLaserSeed;    //We need the same randomly generated laser blast on both client / server side, so we need to send the same seed.
                        // The smashing-hands variant applies only when CurrentActionGroup holds
                        // Small_CentralLaserWithSmashingHands. It sets LaserSmash and sends its
                        // own message, while the plain variant clears LaserSmash and uses
                        // instruction 23. Both send the same seed.
                        if(xVariables.ContainsKey("CurrentActionGroup") && ((ActionGroup)xVariables["CurrentActionGroup"]) == ActionGroup.Small_CentralLaserWithSmashingHands)
                        {
                            xVariables["LaserSmash"] = true;
                            SendClientInstruction((byte)AIMessAction.ActB_Log047_LaunchSmallCentralLaserSmash, new float[] { iLaserSeed });
                        }
                        else
                        {
                            xVariables.Remove("LaserSmash");
                            SendClientInstruction(23, new float[] { iLaserSeed });
                        }
                    }
                }
                else if(enAction == Action.Meta_Small_CentralLaserBlast_End)
                {
                    // The laser ends with animation 161 and counter 0.
                    enCurrentAction = Action.Small_CentralLaserBlastEnd;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation(161);
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Small_CentralLaserBlast_Recover)
                {
                    enCurrentAction = Action.Small_CentralLaserBlastRecoverEnd;
                    iCounter = 0;
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Small_ThrowBishopSwords)
                {
                    // The bishop sword throw starts with animation 200 and counter 0.
                    enCurrentAction = Action.Small_BishopSwordThrow_Prepare;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation(200);
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Small_SpiritSlash_Begin)
                {
                    // The spirit slash begins by running fast to X 320, 15 below the home
                    // rectangle's top, with the startup queued.
                    enCurrentAction = Action.Small_RunFast;
                    v2RunTarget = new Vector2(320, recHomeRectangle.Top + 15);
                    enQueuedAction = Action.Small_SpiritSlash_Startup;
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Small_SpiritSlash_Strike)
                {
                    enCurrentAction = Action.Small_SpiritSlash_DashSoon;
                    iCounter = 0;
                    // The last direction defaults to 4. Next(3) only yields 0, 1 or 2, so the
                    // first strike's roll is never rejected, and each later strike rerolls until
                    // it differs from the previous one.
                    byte byCurrentDir = 4;
                    if(xVariables.ContainsKey("SpiritSlash_LastDir"))
                    {
                        byCurrentDir = (byte)xVariables["SpiritSlash_LastDir"];
                    }
                    byte byDir;
                    do
                    {
                        byDir = (byte)SoG.CAS.RandomInLogic.Next(3);
                    }
                    while(byDir == byCurrentDir);
                    xVariables["SpiritSlash_LastDir"] = byDir;
                    // A roll of 2 becomes animation direction 3 before conversion to a vector, so
                    // strikes use directions 0, 1 and 3. SpiritSlash_LastDir keeps the roll from
                    // before this remap, so the comparison above stays within 0 to 2.
                    if(byDir == 2)
                    {
                        byDir = 3;
                    }
                    xVariables["SpiritSlash_AttackDirection"] = SoG.Utility.AnimationDirectionToVector2(byDir);
                    SendClientInstruction(13, new float[] { byDir });
                }
                else if(enAction == Action.Meta_Small_SpiritSlash_FinalPlunge)
                {
                    enCurrentAction = Action.Small_SpiritSlash_DashSoon;
                    iCounter = 0;
                    byte byCurrentDir = 4;
                    if(xVariables.ContainsKey("SpiritSlash_LastDir"))
                    {
                        byCurrentDir = (byte)xVariables["SpiritSlash_LastDir"];
                    }
                    byte byDir;
                    // In the finale, a roll of 0 is replaced by the last direction, which the loop
                    // then rejects like a repeat. After a last direction of 1 only 2 can come out,
                    // and after 2 only 1. After a last direction of 0, both 1 and 2 pass.
                    do
                    {
                        byDir = (byte)SoG.CAS.RandomInLogic.Next(3);
                        if(byDir == 0)
                        {
                            byDir = byCurrentDir;   //During finale, boost odds of going up.
                        }
                    }
                    while(byDir == byCurrentDir);
                    xVariables["SpiritSlash_LastDir"] = byDir;
                    if(byDir == 2)
                    {
                        byDir = 3;
                    }
                    xVariables["SpiritSlash_AttackDirection"] = SoG.Utility.AnimationDirectionToVector2(byDir);
                    // SpiritSlash_EndAtNext marks this strike as the last one, and instruction 14
                    // is sent in place of the 13 used for a normal strike.
                    xVariables["SpiritSlash_EndAtNext"] = true;
                    SendClientInstruction(14, new float[] { byDir });
                }
                else if(enAction == Action.Meta_Small_SpiritSlash_Recover)
                {
                    // Recovery waits in Chillin from -30, with animation 232 when facing 1 and 233
                    // otherwise.
                    enCurrentAction = Action.Chillin;
                    iCounter = -30;
                    if(xOwner.byAnimationDirection == 1)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(232);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(233);
                    }
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Small_MegaBulletBounce)
                {
                    xOwner.xRenderComponent.SwitchAnimation(180);
                    enCurrentAction = Action.Small_MegaBulletBounce_Start;
                    iCounter = 0;
                    // Five balls and eight shots per bounce are stored. The list of spawned balls
                    // starts empty, and MegaBulletBounce_State starts at 0. No client message is
                    // sent from this case.
                    int iBalls = 5;
                    xVariables["MegaBulletBounce_Amount"] = iBalls;
                    xVariables["MegaBulletBounce_SpawnedBalls"] = new List<SoG.SortedAnimated>();
                    int iShotsPerBounce = 8;
                    xVariables["MegaBulletBounce_ShotsPerBounce"] = iShotsPerBounce;
                    List<Vector2> lvBallPositions = new List<Vector2>();
                    for(int i = 0; i < iBalls; i++)
                    {
                        bool bBadRandom = false;
                        int iExtraTestsBeforeGiveUp = 0;
                        Vector2 v2BallPos;
                        // Candidates are redrawn while one lies closer than 50 - iBalls to an
                        // already placed ball; that is 45 with five balls. After 100 draws the
                        // last candidate is kept even if it is too close, so a crowded rectangle
                        // cannot stall the loop.
                        do
                        {
                            iExtraTestsBeforeGiveUp++;
                            bBadRandom = false;
                            v2BallPos = SoG.Utility.RandomizePositionInsideRectangle(recHomeRectangle, SoG.CAS.RandomInLogic);
                            foreach(Vector2 v2Used in lvBallPositions)
                            {
                                if(Vector2.Distance(v2Used, v2BallPos) < (50 - iBalls))
                                {
                                    bBadRandom = true;
                                }
                            }
                        }while(bBadRandom && iExtraTestsBeforeGiveUp < 100);
                        lvBallPositions.Add(v2BallPos);
                    }
                    xVariables["MegaBulletBounce_BallPositions"] = lvBallPositions;
                    xVariables["MegaBulletBounce_State"] = 0;
                }
                else if(enAction == Action.Meta_Small_TransformToBig)
                {
                    // The small-to-big change plays animation 240 and waits in Chillin from -40.
                    xOwner.xRenderComponent.SwitchAnimation(240);
                    enCurrentAction = Action.Chillin;
                    iCounter = -40;
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction >= Action.Meta_SpawnEnemy_SpawnGreenSlime && enAction <= Action.Meta_SpawnEnemy_SpawnRabby)
                {
                    // Any action in the enum range from SpawnGreenSlime to SpawnRabby is handled
                    // here. Boar, PlanteaHostilis and Rabby map to their own enemy types, and
                    // every other value in the range falls back to GreenSlime.
                    SoG.EnemyCodex.EnemyTypes enSpawningType = SoG.EnemyCodex.EnemyTypes.GreenSlime;
                    if(enAction == Action.Meta_SpawnEnemy_SpawnBoar)
                    {
                        enSpawningType = SoG.EnemyCodex.EnemyTypes.Boar;
                    }
                    else if(enAction == Action.Meta_SpawnEnemy_SpawnPlanteaHostilis)
                    {
                        enSpawningType = SoG.EnemyCodex.EnemyTypes.TimeTemple_Moss;
                    }
                    else if(enAction == Action.Meta_SpawnEnemy_SpawnRabby)
                    {
                        enSpawningType = SoG.EnemyCodex.EnemyTypes.Rabbi;
                    }

                    Vector2 v2Pos = SoG.Utility.RandomizePositionInsideRectangle(recHomeRectangle, SoG.CAS.RandomInLogic);
                    // The watcher spawns one enemy at a random point in the home rectangle and is
                    // given lxSpawnedAdds. It is also kept in lxAddsToSpawn and registered with
                    // the entity master.
                    Watchers.SpawnEnemyUsingFlyingFortressEffect xSummon = new Watchers.SpawnEnemyUsingFlyingFortressEffect(enSpawningType, v2Pos, false, lxSpawnedAdds, 1);
                    xSummon.recHomeRec = recHomeRectangle;
                    lxAddsToSpawn.Add(xSummon);
                    SoG.Program.game._EntityMaster_AddWatcher(xSummon, true);
                }
                #region Phase 3
                else if(enAction == Action.TurnToColor_Red)
                {

                }
                else if(enAction == Action.TurnToColor_Gray)
                {

                }
                else if(enAction == Action.TurnToColor_Green)
                {

                }
                else if(enAction == Action.TurnToColor_Default)
                {
                    ((SoG.GoddessRenderComponent)xOwner.xRenderComponent).ReturnToDefaultPalette(12);
                    // The palette returns to default with value 12, and clients are told. The hair
                    // speed cases that follow set fHairSpeed from 0.5 for Slowest to 1.75 for
                    // Fastest and send nothing.
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if (enAction == Action.ChangeHairSpeed_Default)
                {
                    ((SoG.GoddessRenderComponent)xOwner.xRenderComponent).fHairSpeed = 1f;
                }
                else if (enAction == Action.ChangeHairSpeed_Fast)
                {
                    ((SoG.GoddessRenderComponent)xOwner.xRenderComponent).fHairSpeed = 1.25f;
                }
                else if (enAction == Action.ChangeHairSpeed_Faster)
                {
                    ((SoG.GoddessRenderComponent)xOwner.xRenderComponent).fHairSpeed = 1.5f;
                }
                else if (enAction == Action.ChangeHairSpeed_Fastest)
                {
                    ((SoG.GoddessRenderComponent)xOwner.xRenderComponent).fHairSpeed = 1.75f;
                }
                else if (enAction == Action.ChangeHairSpeed_Slow)
                {
                    ((SoG.GoddessRenderComponent)xOwner.xRenderComponent).fHairSpeed = 0.8f;
                }
                else if (enAction == Action.ChangeHairSpeed_Slower)
                {
                    ((SoG.GoddessRenderComponent)xOwner.xRenderComponent).fHairSpeed = 0.6f;
                }
                else if (enAction == Action.ChangeHairSpeed_Slowest)
                {
                    ((SoG.GoddessRenderComponent)xOwner.xRenderComponent).fHairSpeed = 0.5f;
                }
                else if(enAction == Action.Meta_Global_CreateRandomSourceOfDalbedexRipple)
                {
                    // The indicator delay is 50 plus the worst network delay capped at 10. A worst
                    // delay of 4 gives 54, and anything of 10 or more gives 60.
                    int iWaveDelay = 50 + Math.Min(iWorstNetworkDelay, 10);
                    Vector2 v2Center = SoG.Utility.RandomizePositionInsideRectangle(recHomeRectangle, SoG.CAS.RandomInLogic);
                    SoG.Program.game._EntityMaster_AddWatcher(new Watchers.SpawnDalbedexShockwavesAfterIndicatorWatcher(v2Center, iWaveDelay, xOwner.xBaseStats.iATK, xOwner, 4), true);
                    SoG.CAS.SoundSystem.PlayInterfaceCue("Elmevo_SwordSpawn");
                    List<SwordSpawningDalbedexWaves> lxWaveSources;
                    // SwordList is created on first use and reused afterwards, so ripple sources
                    // from earlier calls stay in the same list.
                    if(!xVariables.ContainsKey("SwordList"))
                    {
                        lxWaveSources = new List<SwordSpawningDalbedexWaves>();
                        xVariables["SwordList"] = lxWaveSources;
                    }
                    else
                    {
                        lxWaveSources = (List<SwordSpawningDalbedexWaves>)xVariables["SwordList"];
                    }
                    // Each sword starts at the boss position and heads to the ripple centre with
                    // the same delay as the shockwaves. The boss then drops to Chillin, and
                    // clients get the centre in instruction 15.
                    Vector2 v2SwordPos = xOwner.xTransform.v2Pos;
                    SwordSpawningDalbedexWaves xWaveSource = new SwordSpawningDalbedexWaves(v2SwordPos, v2Center, iWaveDelay);
                    lxWaveSources.Add(xWaveSource);

                    enCurrentAction = Action.Chillin;
                    iCounter = 0;
                    SendClientInstruction(15, new float[] { v2Center.X, v2Center.Y });
                }
                else if(enAction == Action.Meta_Global_EndIfDefeated)
                {
                    //om assuming defeated
                    if(xVariables.ContainsKey("Phase2Done"))
                    {
                        // This runs only when Phase2Done is set. The pending meta actions are
                        // replaced by a wait until all hands idle, then the harmless smash
                        // restore, then the finger-gun restore. Without that key, the action does
                        // nothing.
                        lenMetaActionQueue.Clear();
                        lenMetaActionQueue.Add(Action.Meta_Global_WaitUntil_AllHandsAreIdling);
                        lenMetaActionQueue.Add(Action.Meta_Giant_Smash_RestoreAllSmashIdleHands_Harmless);
                        lenMetaActionQueue.Add(Action.Meta_Giant_FingerGun_RestoreAllGuns);
                        enCurrentAction = Action.Chillin;
                        iCounter = 0;
                    }
                }
                #endregion
                else if(enAction == Action.Meta_Global_FanThrow_StraightFromRight || enAction == Action.Meta_Global_FanThrow_StraightFromLeft || enAction == Action.Meta_Global_FanThrow_StraightFromBothSides_NoGap || enAction == Action.Meta_Global_FanThrow_StraightFromBothSides_NoGap_Slow)
                {
                    // Each global fan action is stored under StraightFanThrowPattern as the
                    // matching Big_ fan pattern. The portal and crack effects below are the same
                    // for all four.
                    if(enAction == Action.Meta_Global_FanThrow_StraightFromRight)
                    {
                        xVariables["StraightFanThrowPattern"] = Action.Big_FanThrow_StraightFromRight;
                    }
                    else if(enAction == Action.Meta_Global_FanThrow_StraightFromLeft)
                    {
                        xVariables["StraightFanThrowPattern"] = Action.Big_FanThrow_StraightFromLeft;
                    }
                    else if(enAction == Action.Meta_Global_FanThrow_StraightFromBothSides_NoGap)
                    {
                        xVariables["StraightFanThrowPattern"] = Action.Big_FanThrow_StraightFromBothSides_NoGap;
                    }
                    else if(enAction == Action.Meta_Global_FanThrow_StraightFromBothSides_NoGap_Slow)
                    {
                        xVariables["StraightFanThrowPattern"] = Action.Big_FanThrow_StraightFromBothSides_NoGap_Slow;
                    }
                    
                    //Play sound of summoning the thing.
                    Vector2 v2PortalCenter = new Vector2(320, 104);
                    SoG.CAS.SoundSystem.PlayCue("Elmevo_FanPortalOpens", v2PortalCenter);

                    //Create stencil effect, happens 30 frames after the portal appears. At this point, it's currently empty. The portal effect is faded by default already.
                    Dictionary<ushort, SoG.Animation> lxAnims = new Dictionary<ushort, SoG.Animation>();
                    // The crack clips chain 10 into 11 at the end. Clip 11 issues a hit stop of 13
                    // at its start and restarts itself at its end, and clip 12 issues a hit stop
                    // of 25 at its start.
                    lxAnims.Add(10, new SoG.Animation(10, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/Crack"), new Vector2(30, 78), 4, 12, 59, 78, 0, 0, 16, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.CancelIfDifferentAndNotAlreadyPlaying, true, true, new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.StartAnim, 11))));
                    lxAnims.Add(11, new SoG.Animation(11, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/Crack"), new Vector2(30, 78), 4, 24, 59, 78, 0, 0, 16, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.CancelIfDifferentAndNotAlreadyPlaying, true, true, new SoG.AnimationInstruction[] { new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.HitStop, 13)), new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.StartAnim, 11)) }));
                    lxAnims.Add(12, new SoG.Animation(12, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/Crack"), new Vector2(30, 78), 4, 32, 59, 78, 0, 0, 16, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.CancelIfDifferentAndNotAlreadyPlaying, true, true, new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.HitStop, 25))));

                    // The visible crack is built at the portal centre starting on clip 10 and kept
                    // alive past its clips. It is set to virtual height -100, then moved from its
                    // default registration to the below-sorted layer.
                    SoG.SortedAnimated rSE = SoG.SortedAnimated.CreateChameleon(v2PortalCenter, 10, lxAnims);
                    rSE.bDestroyAtEnd = false;
                    SoG.Program.game._EffectMaster_AddEffect(rSE);
                    rSE.xRenderComponent.fVirtualHeight = -100;
                    rSE.xRenderComponent.Unregister();
                    SoG.Program.game.xRenderMaster.RegisterBelowSorted(rSE.xRenderComponent);

                    //Copy for the Phase3 RC
                    lxAnims = new Dictionary<ushort, SoG.Animation>();
                    lxAnims.Add(10, new SoG.Animation(10, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/CrackShader"), new Vector2(30, 78), 4, 12, 59, 78, 0, 0, 16, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.CancelIfDifferentAndNotAlreadyPlaying, true, true, new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.StartAnim, 11))));
                    lxAnims.Add(11, new SoG.Animation(11, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/CrackShader"), new Vector2(30, 78), 4, 24, 59, 78, 0, 0, 16, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.CancelIfDifferentAndNotAlreadyPlaying, true, true, new SoG.AnimationInstruction[] { new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.HitStop, 13)), new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.StartAnim, 11)) }));
                    lxAnims.Add(12, new SoG.Animation(12, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/CrackShader"), new Vector2(30, 78), 4, 32, 59, 78, 0, 0, 16, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.CancelIfDifferentAndNotAlreadyPlaying, true, true, new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.HitStop, 25))));

                    // A second crack built from the CrackShader sheet, with identical timings, is
                    // not drawn directly. Its render component is unregistered and handed to a
                    // GoddessAdvancedRiftRC with the Sky4 texture, and that rift is registered
                    // below sorted instead.
                    SoG.SortedAnimated rSE2 = SoG.SortedAnimated.CreateChameleon(v2PortalCenter, 10, lxAnims);
                    rSE2.bDestroyAtEnd = false;
                    SoG.Program.game._EffectMaster_AddEffect(rSE2);
                    rSE2.xRenderComponent.Unregister();
                    SoG.GoddessAdvancedRiftRC rAffected = new SoG.GoddessAdvancedRiftRC(v2PortalCenter, rSE2.xRenderComponent, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/Sky4"));
                    SoG.Program.game.xRenderMaster.RegisterBelowSorted(rAffected);
                    xVariables["RiftEffect"] = rAffected;
                    xVariables["RiftEffect_Stencil"] = rSE2;
                    // The fan counter starts at 0 and the fan state at 1, and the crack, its copy
                    // and the rift are all stored. Thirty IDs are reserved, and the start goes out
                    // with the action in instruction 16.
                    xVariables["StraightFanCounter"] = 0;
                    xVariables["StraightFanState"] = 1;
                    xVariables["StraightFanEffect"] = rSE;
                    //Share with others.
                    ushort uiFanStart = SoG.ISpellInstance.iIDPool;
                    xVariables["FanSpellIdStart"] = uiFanStart;
                    SoG.ISpellInstance.iIDPool += 30;
                    SendClientInstruction(16, new float[] { (int)enAction, uiFanStart });
                }
                else if(enAction == Action.Meta_Global_CreateBendingSideFanSpawner)
                {
                    //Send fires off the portals.
                    //Play sound of summoning the thing.
                    Vector2 v2PortalCenter = new Vector2(320, 104);
                    SoG.CAS.SoundSystem.PlayCue("Elmevo_FanPortalOpens", v2PortalCenter);

                    //Create stencil effect, happens 30 frames after the portal appears. At this point, it's currently empty. The portal effect is faded by default already.
                    Dictionary<ushort, SoG.Animation> lxAnims = new Dictionary<ushort, SoG.Animation>();
                    lxAnims.Add(10, new SoG.Animation(10, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/Crack"), new Vector2(30, 78), 4, 12, 59, 78, 0, 0, 16, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.CancelIfDifferentAndNotAlreadyPlaying, true, true, new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.StartAnim, 11))));
                    lxAnims.Add(11, new SoG.Animation(11, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/Crack"), new Vector2(30, 78), 4, 24, 59, 78, 0, 0, 16, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.CancelIfDifferentAndNotAlreadyPlaying, true, true, new SoG.AnimationInstruction[] { new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.HitStop, 13)), new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.StartAnim, 11)) }));
                    lxAnims.Add(12, new SoG.Animation(12, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/Crack"), new Vector2(30, 78), 4, 32, 59, 78, 0, 0, 16, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.CancelIfDifferentAndNotAlreadyPlaying, true, true, new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.HitStop, 25))));

                    SoG.SortedAnimated rSE = SoG.SortedAnimated.CreateChameleon(v2PortalCenter, 10, lxAnims);
                    rSE.bDestroyAtEnd = false;
                    SoG.Program.game._EffectMaster_AddEffect(rSE);
                    // The bending spawner builds the same portal and rift as the straight fans,
                    // but the visible crack keeps its default virtual height. Its state is tracked
                    // under the BendingFan keys.
                    rSE.xRenderComponent.Unregister();
                    SoG.Program.game.xRenderMaster.RegisterBelowSorted(rSE.xRenderComponent);

                    //Copy for the Phase3 RC
                    lxAnims = new Dictionary<ushort, SoG.Animation>();
                    lxAnims.Add(10, new SoG.Animation(10, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/CrackShader"), new Vector2(30, 78), 4, 12, 59, 78, 0, 0, 16, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.CancelIfDifferentAndNotAlreadyPlaying, true, true, new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.StartAnim, 11))));
                    lxAnims.Add(11, new SoG.Animation(11, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/CrackShader"), new Vector2(30, 78), 4, 24, 59, 78, 0, 0, 16, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.CancelIfDifferentAndNotAlreadyPlaying, true, true, new SoG.AnimationInstruction[] { new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.HitStop, 13)), new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtEnd), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.StartAnim, 11)) }));
                    lxAnims.Add(12, new SoG.Animation(12, 2, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/CrackShader"), new Vector2(30, 78), 4, 32, 59, 78, 0, 0, 16, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.CancelIfDifferentAndNotAlreadyPlaying, true, true, new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.HitStop, 25))));

                    SoG.SortedAnimated rSE2 = SoG.SortedAnimated.CreateChameleon(v2PortalCenter, 10, lxAnims);
                    rSE2.bDestroyAtEnd = false;
                    SoG.Program.game._EffectMaster_AddEffect(rSE2);
                    rSE2.xRenderComponent.Unregister();
                    SoG.GoddessAdvancedRiftRC rAffected = new SoG.GoddessAdvancedRiftRC(v2PortalCenter, rSE2.xRenderComponent, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/Sky4"));
                    SoG.Program.game.xRenderMaster.RegisterBelowSorted(rAffected);
                    xVariables["RiftEffect"] = rAffected;
                    xVariables["RiftEffect_Stencil"] = rSE2;
                    xVariables["BendingFanCounter"] = 0;
                    xVariables["BendingFanState"] = 1;
                    xVariables["BendingFanEffect"] = rSE;

                    // Bending fans reserve 100 IDs and get their own Random, seeded with a value
                    // from 0 to 9999 drawn from RandomInLogic. The seed and start ID go out in
                    // instruction 24.
                    ushort uiFanStart = SoG.ISpellInstance.iIDPool;
                    xVariables["FanSpellIdStart"] = uiFanStart;
                    SoG.ISpellInstance.iIDPool += 100;
                    int iFanRandom = SoG.CAS.RandomInLogic.Next(10000);
                    Random rFanRand = new Random(iFanRandom);
                    xVariables["FanRand"] = rFanRand;
                    SendClientInstruction(24, new float[] { iFanRandom, uiFanStart });
                }
                else if(enAction == Action.Meta_Global_StopBendingSideFanSpawner)
                {
                    // Stopping only sets BendingFan_EndAfterNext, and only when BendingFanState
                    // exists. Otherwise nothing is stored or sent.
                    if(xVariables.ContainsKey("BendingFanState"))
                    {
                        xVariables["BendingFan_EndAfterNext"] = true;
                        SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                    }
                }
                else if(enAction == Action.Meta_Global_BeginPhase2)
                {
                    // Entering phase 2 drops any queued action groups.
                    iCurrentPhase = 2;
                    lenActionGroupQueue.Clear();
                    // The encounter is recorded only in RogueLike mode, outside replays and
                    // outside arena practice: a flag is added and a snapshot stored for the local
                    // player.
                    if(SoG.CAS.GameMode == SoG.StateMaster.GameModes.RogueLike && SoG.CAS.PlayingReplay == null && !SoG.CAS.RogueLikeSession.bInArenaPractice)
                    {
                        SoG.CAS.WorldRogueLikeData.henActiveFlags.Add(SoG.FlagCodex.FlagID.RogueLike_EncounterSeen_ElmevoP2);
                        SoG.Program.game.xGlobalData.xLocalRoguelikeData.AddSnapshotToBoss(SoG.CAS.LocalPlayer, SoG.RogueLikeMode.Room.BossEncounters.ElmevoP2, false);
                    }
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_Global_BeginPhase3)
                {
                    // Phase 3 only sets the phase and clears the group queue; no client message is
                    // sent.
                    iCurrentPhase = 3;
                    lenActionGroupQueue.Clear();
                }
                else if(enAction == Action.Meta_Global_Debug_SkipToPhase3)
                {
                    iCurrentPhase = 3;
                    lenActionGroupQueue.Clear();
                    // Every hand is moved to (325, 148) as background, with movement and combat
                    // collision off, and made untargetable.
                    foreach(ElmevoHandAI xHand in lxHandsALL)
                    {
                        xHand.RegisterAsBackground();
                        xHand.xOwner.xTransform.v2Pos = new Vector2(325, 148);
                        xHand.xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Movement);
                        xHand.xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
                        xHand.xOwner.xBaseStats.bUntargetable = true;
                    }
                    // Index 1 of each side is read before any removal, given a new resting point,
                    // and moved there. The removals below shift indices, so running these lines
                    // afterwards would reach different hands or run past the end.
                    lxHandsRight[1].v2DefaultRestingPos = new Vector2(532, 86);
                    lxHandsRight[1].MoveTo(new Vector2(532, 86), 30, false, ElmevoHandAI.Action.RegisterAsSorted);
                    lxHandsLeft[1].v2DefaultRestingPos = new Vector2(132, 120);
                    lxHandsLeft[1].MoveTo(new Vector2(132, 120), 30, false, ElmevoHandAI.Action.RegisterAsSorted);
                    // Indexes 0 and 2 on each side are used, so each side list needs at least
                    // three hands. These four hands are disabled, taken out of all three lists and
                    // flagged for destruction.
                    List<ElmevoHandAI> lxFriedChicken = new List<ElmevoHandAI>() { lxHandsLeft[0], lxHandsLeft[2], lxHandsRight[0], lxHandsRight[2] };
                    foreach(ElmevoHandAI xHand in lxFriedChicken)
                    {
                        xHand.xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                        xHand.xOwner.xBaseStats.bUntargetable = true;
                        xHand.xOwner.xBaseStats.bDamageIneffective = true;
                        // The loop runs over lxFriedChicken, a separate list, so removing from
                        // lxHandsALL and the side lists inside it does not disturb the iteration.
                        lxHandsALL.Remove(xHand);
                        lxHandsLeft.Remove(xHand);
                        lxHandsRight.Remove(xHand);
                        xHand.xOwner.bToBeDestroyed = true;
                    }
                }
                #region Action Modifiers
                // Modifiers form their own chain after the main one. Each stores a value for a
                // later action and informs clients; none changes enCurrentAction.
                if(enAction == Action.Meta_MODIFIER_EasyModifyNext)
                {
                    xVariables["EasyModifyNext"] = true;
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_MODIFIER_AutoRestore)
                {
                    // AutoRestore is consumed by the next player smash, position smash or triple
                    // smash that finds a hand.
                    xVariables["AutoRestore"] = true;
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_MODIFIER_Target_TopLeft || enAction == Action.Meta_MODIFIER_Target_TopMid || enAction == Action.Meta_MODIFIER_Target_TopRight || enAction == Action.Meta_MODIFIER_Target_TopFarthestCorner || enAction == Action.Meta_MODIFIER_Target_CantReachBot)
                {
                    // Stores the modifier action itself. SmashPlayer and Whirlslash read and
                    // remove it, and a newer modifier overwrites an older one that was never used.
                    xVariables["TargetModifier"] = enAction;
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_MODIFIER_AddDelay)
                {
                    // AddDelay accumulates, adding 1 per entry until an interlaced smash consumes
                    // it. Three entries therefore give 90 extra frames there.
                    if(xVariables.ContainsKey("AddDelay"))
                    {
                        xVariables["AddDelay"] = (int)xVariables["AddDelay"] + 1;
                    }
                    else
                    {
                        xVariables["AddDelay"] = 1;
                    }
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_MODIFIER_Plus1 || enAction == Action.Meta_MODIFIER_Plus2 || enAction == Action.Meta_MODIFIER_Plus3)
                {
                    // The stored count is the action's integer value minus 111, so a value of 112
                    // stores 1. Unlike AddDelay, a later Plus overwrites an earlier one instead of
                    // adding to it.
                    xVariables["Plus"] = (((int)enAction) - 112 + 1);   //0 = 111 = Plus1
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                else if(enAction == Action.Meta_MODIFIER_Fiery)
                {
                    // FireModifyNext is read by the air sword throw, which does not remove it.
                    xVariables["FireModifyNext"] = true;
                    SendClientInstruction((byte)AIMessAction.UpdateAIState, new float[] { (int)enAction });
                }
                #endregion
                #endregion
            }
        }
    }

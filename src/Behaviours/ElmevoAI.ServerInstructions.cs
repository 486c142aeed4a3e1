/*
 * Lets a client-side boss mirror decisions sent by the server. Each instruction arrives as an ID
 * plus a float array, and the switch turns those floats back into positions, enum actions, spell
 * ID bases, random seeds and entity IDs. Most cases either call EnterAction or write
 * enCurrentAction, iCounter and keys in the shared xVariables dictionary directly, which later
 * per-frame logic reads. Many cases also set iClientDelayToCover from the client's frame delay,
 * capped per case. Some cases depend on earlier ones: 39 needs the fist stored by 38, and 37 reads
 * the distance computed by 39.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Behaviours
{
    public partial class ElmevoAI : EnemyBehaviour
    {
        /// <summary>
        /// byInstructionID picks the case, and afParams carries every argument as a float, which
        /// each case truncates back to int, ushort or byte. An ID with no case, for example 48,
        /// matches nothing and changes no state apart from the reset just below.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Once Phase3Done is present, every instruction is dropped before the switch,
            // including 0 (death) and 45.
            if (xVariables.ContainsKey("Phase3Done"))
                return;
            // Cleared on every instruction that gets past the check above. Only case 11 sets it
            // again (to 100), so any later instruction removes a distance trigger left by case 11.
            fForceActionAtDistance = 0;

            // 0 : death
            // 1 : client delay present
            // 2 : update player target, float params: player number
            // 3 : start an action, float params: Action [, meta action]
            // 4 : start a fan throw, params: SpellID range start, action
            // 5 : start shockwave spam, params: SpellID range start, action
            // 6 : set by update, xy of where g'dea is on the server right now
            // 7 : weapon throws: params: SpellID range start, action
            // 8 : run, then do the queued action, param: action to do after running
            // 9 : special small counter attack, params: x, y, animation direction, action
            // 10: overhead (=270 jump attack), params: x, y, xytarget, frames to peak, animation direction
            // 11 : run fast at the player and do the overhead when close
            // 12 : cone blast for small version
            // 13 : small version spirit slash (dash at player, and sweep around it) case where dash is 10 frames away
            // 14 : small version spirit slash (dash at player, and sweep around it) case where dash is soon, will end at next action
            // 15 : lukewave stationary
            // 16 : big version : Phase1 fan starter
            // 17 : big version, telling client where it will land after sky high
            // 18 : big version, position for the dash, with landing / becoming small flags and the next meta action
            // 19 : big version, back to positioning for the dash
            // 20, 21, 22 : small counterattacks
            // 23 : small version, central laser blast method
            // 24 : fan,bending fan case
            // 25 : big version, bullethell state 1
            // 26, interlaced smash big hand
            // 27, pray corner small hand
            // 28, pray fan small hand
            // 29, pray self small hand
            // 30, pray firegun small hand
            // 31, end palm mode for small hand
            // 32, smash hand with the hand mode
            // 33, triple smash small hand
            // 34, palm end
            // 35, pattern : drop to the floor, smash, slide with the x to the side of the screen, make the other hand go and smash
            // 36, start big art phase 2
            // 37, update steps of big art phase 2 for server
            // 38, one of the first fists hitting floor, similar to phase 1 cases
            // 39, continuation fist in big art phase 2
            // 40, bullethell variant 2, state 2
            // 41, bullethell variant 2 (moving slowly with spirit slash)
            // 42, diving into space for phase three
            // 43, force set into a phase three
            // 44, sky high, spears from below
            // 45, kill elmevo in phase 3
            // 46, remove Spear from space
            // 47, small variant DELAYED laser because ripping from big

            switch (byInstructionID)
            {
                case 0:
                    Kill();
                    break;
                case 1:
                    // The server's frame delay arrives as a float and is truncated to int before
                    // being stored.
                    SetWorstClientDelay((int)afParams[0]);
                    break;
                case 2:
                    {
                        // If the server names a player number that has no view here, the local
                        // player is used instead, so the lock-on target is still set from a real
                        // view.
                        PlayerView xView = Program.game._Player_GetPlayerViewByNumber((byte)afParams[0], true);
                        if (xView == null)
                            xView = CAS.LocalPlayer;
                        xPlayerLockedOnto = xView.xEntity;
                        break;
                    }
                case 3:
                    {
                        // afParams[0] is truncated to int and cast to Action. With a second
                        // parameter, that value becomes the meta action.
                        Action enAction = (Action)(int)afParams[0];
                        // With only one parameter, an action whose value lies in 132 to 221
                        // inclusive resets the meta action to Chillin. Any other value keeps the
                        // old meta action, so 150 gives Chillin while 100 leaves it unchanged.
                        if (afParams.Length > 1)
                            enCurrentMetaAction = (Action)(int)afParams[1];
                        else if ((int)enAction >= 132 && (int)enAction <= 221)
                            enCurrentMetaAction = Action.Chillin;
                        EnterAction(enAction);
                        break;
                    }
                case 4:
                    // Here the spell ID base is written before EnterAction runs. Cases 5 and 7
                    // write their key after EnterAction returns, so during that call their key
                    // still holds the previous value.
                    xVariables["FanSpellIdStart"] = (ushort)afParams[0];
                    EnterAction((Action)(int)afParams[1]);
                    break;
                case 5:
                    {
                        ushort iSpellIDStart = (ushort)afParams[0];
                        // Reads enCurrentAction before EnterAction replaces it. Only when leaving
                        // Big_BlackBulletHell_End are the space overlays cleaned up and the camera
                        // viewport overridden.
                        if (enCurrentAction == Action.Big_BlackBulletHell_End)
                        {
                            CleanUpSpaceOverlays();
                            CAS.Camera.OverrideViewPort(new Vector2(320f, 180f), 0.5f);
                        }
                        EnterAction((Action)(int)afParams[1]);
                        xVariables["ShockwaveSpellIDStart"] = iSpellIDStart;
                        break;
                    }
                case 6:
                    // Snaps the boss's transform to the server's reported position. No
                    // interpolation is done here.
                    xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                    break;
                case 7:
                    EnterAction((Action)(int)afParams[1]);
                    xVariables["WeaponThrowSpellIdStart"] = (ushort)afParams[0];
                    break;
                case 8:
                    // Writes the action fields directly and does not call EnterAction, so whatever
                    // EnterAction does on entry is skipped. The queued action runs after the run,
                    // and the run target is reset to zero.
                    enCurrentAction = Action.Small_Run;
                    enQueuedAction = (Action)(int)afParams[0];
                    v2RunTarget = Vector2.Zero;
                    break;
                case 9:
                    {
                        // The counter and random move direction are reset before the pose is
                        // applied. The server supplies the position in afParams[0..1], the
                        // direction in afParams[2] and the action in afParams[3].
                        iCounter = 0;
                        enCurrentAction = (Action)(int)afParams[3];
                        v2RandMoveDir = Vector2.Zero;
                        xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                        byte byDirection = (byte)afParams[2];
                        // Animation ID is a base plus the direction byte: AttackA uses 20, AttackB
                        // 40 and AttackC 60. For example, AttackB with direction 2 plays 42, and
                        // any other action leaves the current animation unchanged.
                        if (enCurrentAction == Action.Small_AttackA)
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + byDirection));
                        else if (enCurrentAction == Action.Small_AttackB)
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(40 + byDirection));
                        else if (enCurrentAction == Action.Small_AttackC)
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(60 + byDirection));
                        break;
                    }
                case 10:
                    iCounter = 0;
                    enCurrentAction = Action.Small_Overhead;
                    xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                    // OverheadStart is read after SetBoth, so it holds the server's start position
                    // and not the client's old one. The target comes from afParams[2..3] and the
                    // jump end from afParams[4].
                    xVariables["OverheadStart"] = xOwner.xTransform.v2Pos;
                    v2RunTarget = new Vector2(afParams[2], afParams[3]);
                    xVariables["OverheadJumpEnd"] = (int)afParams[4];
                    xVariables["OverheadJumpProgress"] = 0;
                    // Here afParams[5] is the direction, added to SKYHIGH_CRASHDOWN_LOCK_AT to
                    // pick the animation. Cover delay is the client delay capped at 6, so a delay
                    // of 9 gives 6 and a delay of 4 gives 4.
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(SKYHIGH_CRASHDOWN_LOCK_AT + (byte)afParams[5]));
                    iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 6);
                    break;
                case 11:
                    // The queued overhead waits on the 100-unit distance trigger. This is the only
                    // case that leaves fForceActionAtDistance non-zero after the reset at the top.
                    iCounter = 0;
                    enCurrentAction = Action.Small_RunFast;
                    enQueuedAction = Action.Small_Overhead;
                    fForceActionAtDistance = 100f;
                    v2RunTarget = Vector2.Zero;
                    break;
                case 12:
                    // Unlike case 11, the run target comes from the server (afParams[0..1]) and
                    // the meta action is set too. afParams[2] is stored as the flame corner, and
                    // cover is capped at 10.
                    enCurrentAction = Action.Small_RunFast;
                    enQueuedAction = Action.Small_FireConeBlast;
                    enCurrentMetaAction = Action.Meta_Small_FireConeBlast;
                    v2RunTarget = new Vector2(afParams[0], afParams[1]);
                    xVariables["FlameCorner"] = (int)afParams[2];
                    iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 10);
                    break;
                case 13:
                    // Cases 13 and 14 differ only in SpiritSlash_EndAtNext, which 13 removes and
                    // 14 sets to true. In both, the direction byte in afParams[0] is turned into a
                    // vector.
                    enCurrentAction = Action.Small_SpiritSlash_DashSoon;
                    iCounter = 0;
                    iClientDelayToCover = Math.Min(10, CAS.ClientDelayInFrames);
                    xVariables["SpiritSlash_AttackDirection"] = Utility.AnimationDirectionToVector2((byte)afParams[0]);
                    xVariables.Remove("SpiritSlash_EndAtNext");
                    break;
                case 14:
                    enCurrentAction = Action.Small_SpiritSlash_DashSoon;
                    iCounter = 0;
                    xVariables["SpiritSlash_EndAtNext"] = true;
                    iClientDelayToCover = Math.Min(10, CAS.ClientDelayInFrames);
                    xVariables["SpiritSlash_AttackDirection"] = Utility.AnimationDirectionToVector2((byte)afParams[0]);
                    break;
                case 15:
                    {
                        // Delay = 50 + min(worst network delay, 10) − min(client delay, 10). With
                        // a worst delay of 14 and a client delay of 6 this gives 50 + 10 − 6 = 54.
                        // With non-negative delays it stays between 40 and 60.
                        int iDelay = 50 + Math.Min(iWorstNetworkDelay, 10);
                        iDelay -= Math.Min(CAS.ClientDelayInFrames, 10);
                        Vector2 v2Target = new Vector2(afParams[0], afParams[1]);
                        // The watcher and the sword below get the same iDelay, so the indicator
                        // and the sword's timing use one value.
                        Program.game._EntityMaster_AddWatcher(new Watchers.SpawnDalbedexShockwavesAfterIndicatorWatcher(v2Target, iDelay, xOwner.xBaseStats.iATK, xOwner, 4), true);
                        List<SwordSpawningDalbedexWaves> lxSwords;
                        // SwordList is created the first time it is needed and reused afterwards.
                        // Nothing in this method removes entries, so each case-15 instruction adds
                        // one more sword.
                        if (!xVariables.ContainsKey("SwordList"))
                        {
                            lxSwords = new List<SwordSpawningDalbedexWaves>();
                            xVariables["SwordList"] = lxSwords;
                        }
                        else
                        {
                            lxSwords = (List<SwordSpawningDalbedexWaves>)xVariables["SwordList"];
                        }
                        lxSwords.Add(new SwordSpawningDalbedexWaves(xOwner.xTransform.v2Pos, v2Target, iDelay));
                        // The boss is set to Chillin with a reset counter right away, rather than
                        // waiting for the wave.
                        enCurrentAction = Action.Chillin;
                        iCounter = 0;
                        break;
                    }
                case 16:
                    {
                        // Maps the meta fan-throw pattern to its big-version action. A pattern not
                        // listed here leaves StraightFanThrowPattern as it was, or absent if it
                        // was never set.
                        Action enPattern = (Action)(int)afParams[0];
                        if (enPattern == Action.Meta_Global_FanThrow_StraightFromRight)
                            xVariables["StraightFanThrowPattern"] = Action.Big_FanThrow_StraightFromRight;
                        else if (enPattern == Action.Meta_Global_FanThrow_StraightFromLeft)
                            xVariables["StraightFanThrowPattern"] = Action.Big_FanThrow_StraightFromLeft;
                        else if (enPattern == Action.Meta_Global_FanThrow_StraightFromBothSides_NoGap)
                            xVariables["StraightFanThrowPattern"] = Action.Big_FanThrow_StraightFromBothSides_NoGap;
                        else if (enPattern == Action.Meta_Global_FanThrow_StraightFromBothSides_NoGap_Slow)
                            xVariables["StraightFanThrowPattern"] = Action.Big_FanThrow_StraightFromBothSides_NoGap_Slow;

                        Vector2 v2CrackPos = new Vector2(320f, 104f);

                        // The crack and the stencil below are built from identical animation
                        // definitions and differ only in texture, so their frames advance in step.
                        Texture2D txCrack = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/Crack");
                        Dictionary<ushort, Animation> dixCrackAnimations = new Dictionary<ushort, Animation>();
                        // Animation 10 plays once and then starts 11 at its end. Animation 11
                        // jumps to frame 13 at its start and replays itself at its end, so it
                        // keeps looping from frame 13. Animation 12 starts at frame 25 and has no
                        // end instruction.
                        dixCrackAnimations.Add(10, new Animation(10, 2, txCrack, new Vector2(30f, 78f), 4, 12, 59, 78, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[]
                        {
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd, new float[0]), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[] { 11f }))
                        }));
                        dixCrackAnimations.Add(11, new Animation(11, 2, txCrack, new Vector2(30f, 78f), 4, 24, 59, 78, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[]
                        {
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart, new float[0]), new AnimInsEvent(AnimInsEvent.EventType.JumpToFrame, new float[] { 13f })),
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd, new float[0]), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[] { 11f }))
                        }));
                        dixCrackAnimations.Add(12, new Animation(12, 2, txCrack, new Vector2(30f, 78f), 4, 32, 59, 78, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[]
                        {
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart, new float[0]), new AnimInsEvent(AnimInsEvent.EventType.JumpToFrame, new float[] { 25f }))
                        }));
                        // The crack starts on animation 10. bDestroyAtEnd is false, so the effect
                        // is not removed when a clamped animation finishes.
                        SortedAnimated xCrackEffect = SortedAnimated.CreateChameleon(v2CrackPos, 10, dixCrackAnimations);
                        xCrackEffect.bDestroyAtEnd = false;
                        Program.game._EffectMaster_AddEffect(xCrackEffect);
                        // After being added to the effect master, the crack's render component is
                        // given virtual height -100, unregistered, and registered again in the
                        // below-sorted list so it draws there.
                        xCrackEffect.xRenderComponent.fVirtualHeight = -100f;
                        xCrackEffect.xRenderComponent.Unregister();
                        Program.game.xRenderMaster.RegisterBelowSorted(xCrackEffect.xRenderComponent);

                        Texture2D txCrackShader = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/CrackShader");
                        Dictionary<ushort, Animation> dixStencilAnimations = new Dictionary<ushort, Animation>();
                        dixStencilAnimations.Add(10, new Animation(10, 2, txCrackShader, new Vector2(30f, 78f), 4, 12, 59, 78, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[]
                        {
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd, new float[0]), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[] { 11f }))
                        }));
                        dixStencilAnimations.Add(11, new Animation(11, 2, txCrackShader, new Vector2(30f, 78f), 4, 24, 59, 78, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[]
                        {
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart, new float[0]), new AnimInsEvent(AnimInsEvent.EventType.JumpToFrame, new float[] { 13f })),
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd, new float[0]), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[] { 11f }))
                        }));
                        dixStencilAnimations.Add(12, new Animation(12, 2, txCrackShader, new Vector2(30f, 78f), 4, 32, 59, 78, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[]
                        {
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart, new float[0]), new AnimInsEvent(AnimInsEvent.EventType.JumpToFrame, new float[] { 25f }))
                        }));
                        SortedAnimated xStencilEffect = SortedAnimated.CreateChameleon(v2CrackPos, 10, dixStencilAnimations);
                        xStencilEffect.bDestroyAtEnd = false;
                        Program.game._EffectMaster_AddEffect(xStencilEffect);
                        // The stencil is unregistered and not registered again here. Its render
                        // component is handed to the rift render component, which is the object
                        // registered below the sorted layer.
                        xStencilEffect.xRenderComponent.Unregister();

                        GoddessAdvancedRiftRC xRift = new GoddessAdvancedRiftRC(v2CrackPos, xStencilEffect.xRenderComponent, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/Sky4"));
                        Program.game.xRenderMaster.RegisterBelowSorted(xRift);
                        // The rift, stencil and crack are kept in xVariables so later fan-throw
                        // logic can reach them. StraightFanCounter starts at 0 and
                        // StraightFanState at 1, and the fan spell base comes from afParams[1].
                        xVariables["RiftEffect"] = xRift;
                        xVariables["RiftEffect_Stencil"] = xStencilEffect;
                        xVariables["StraightFanCounter"] = 0;
                        xVariables["StraightFanState"] = 1;
                        xVariables["StraightFanEffect"] = xCrackEffect;
                        xVariables["FanSpellIdStart"] = (ushort)afParams[1];
                        break;
                    }
                case 17:
                    // Changes only the landing point, the counter and the cover delay. The current
                    // action is left alone, and the counter jumps straight to the crash-down lock
                    // frame.
                    xVariables["ClientCrashPos"] = new Vector2(afParams[0], afParams[1]);
                    iCounter = SKYHIGH_CRASHDOWN_LOCK_AT;
                    iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 10);
                    break;
                case 18:
                    {
                        // Parameter layout: 0–1 dash position, 2 land flag, 3 become-small flag, 4
                        // next meta action, 5 wait after, 6 starting counter. A flag counts as
                        // true only when it is exactly 1f, so 0.5f or 2f both give false.
                        Vector2 v2AirDashPos = new Vector2(afParams[0], afParams[1]);
                        bool bLandNext = afParams[2] == 1f;
                        bool bBecomeSmall = afParams[3] == 1f;
                        Action enNextMetaAction = (Action)(int)afParams[4];
                        int iWaitAfter = (int)afParams[5];
                        iCounter = (int)afParams[6];
                        enCurrentAction = Action.FlyTestB_PositionForDash;
                        xVariables["LandNext"] = bLandNext;
                        xVariables["BecomeSmall"] = bBecomeSmall;
                        xVariables["NextMetaAction"] = enNextMetaAction;
                        xVariables["WaitAfter"] = iWaitAfter;
                        xVariables["TargetLock"] = true;
                        xVariables["AirDashPos"] = v2AirDashPos;
                        // Only the collider's vertical offset follows the dash position, at its Y
                        // minus 35. The rectangle's size and horizontal extent are fixed.
                        BoxCollider xDashCollider = new BoxCollider(new Rectangle(147, 164, 346, 70), 0f);
                        xDashCollider.xLocalTransform.v2Pos.Y = (int)v2AirDashPos.Y - 35;
                        // The same collider drives a red warning indicator on the shadow layer and
                        // is stored under DashColliderIndicator, so later code can reach the area
                        // being warned about.
                        Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryHitboxWarningIndicatorEffectWatcher(xDashCollider, Color.Red, 0, 4f, 0.4f, 8f, 4, 0.15f, 8f, RenderMaster.SubRenderLayer.ShadowLayer), true);
                        iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 10);
                        xVariables["DashColliderIndicator"] = xDashCollider;
                        break;
                    }
                case 19:
                    // Restarts positioning with counter 0 and does not touch the LandNext,
                    // BecomeSmall or AirDashPos values stored by case 18.
                    enCurrentAction = Action.FlyTestB_PositionForDash;
                    iCounter = 0;
                    break;
                case 20:
                case 21:
                case 22:
                    {
                        Vector2 v2ServerPos = new Vector2(afParams[0], afParams[1]);
                        // The offset is the client's old position minus the server's position. For
                        // example, client (300, 200) and server (310, 190) give (-10, 10). It is
                        // kept in the field and set as the render offset before the transform
                        // snaps to the server.
                        v2ClientGhostMovement_SourceOffset = xOwner.xTransform.v2Pos - v2ServerPos;
                        xOwner.xRenderComponent.v2OffsetRenderPos = v2ClientGhostMovement_SourceOffset;
                        xOwner.xTransform.SetBoth(v2ServerPos);
                        v2RandMoveDir = new Vector2(afParams[2], afParams[3]);
                        // The instruction ID picks the attack: 20 gives AttackA, 21 AttackB, and
                        // 22 falls to AttackC. afParams[2..3] become the move direction and
                        // afParams[4] is the exact animation ID.
                        if (byInstructionID == 20)
                            enCurrentAction = Action.Small_AttackA;
                        else if (byInstructionID == 21)
                            enCurrentAction = Action.Small_AttackB;
                        else
                            enCurrentAction = Action.Small_AttackC;
                        iCounter = 0;
                        xOwner.xRenderComponent.SwitchAnimation((ushort)afParams[4]);
                        // Cover is 90% of the client delay, truncated and capped at 10. A delay of
                        // 7 gives 6.3, truncated to 6, and a delay of 20 gives 10.
                        iClientDelayToCover = (int)Math.Min(10f, CAS.ClientDelayInFrames * 0.9f);
                        break;
                    }
                case 23:
                    // Cases 23 and 47 enter the same meta action with a server seed and differ
                    // only in LaserSmash, which 23 removes and 47 sets to true. The seed is
                    // written after EnterAction returns.
                    EnterAction(Action.Meta_Small_CentralLaserBlast_Start);
                    xVariables["CentralLaserSeed"] = (int)afParams[0];
                    xVariables.Remove("LaserSmash");
                    iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 12);
                    break;
                case 24:
                    EnterAction(Action.Meta_Global_CreateBendingSideFanSpawner);
                    // Seeding Random with the server's value gives the same sequence of numbers
                    // for the same seed. BendingFanCounter starts at the client's delay in frames.
                    xVariables["FanRand"] = new Random((int)afParams[0]);
                    xVariables["FanSpellIdStart"] = (ushort)afParams[1];
                    xVariables["BendingFanCounter"] = CAS.ClientDelayInFrames;
                    break;
                case 25:
                    // Virtual height is set to 0 and the bullet-hell end action starts at State 1.
                    xOwner.xRenderComponent.fVirtualHeight = 0f;
                    enCurrentAction = Action.Big_BlackBulletHell_End;
                    iCounter = 0;
                    xVariables["State"] = 1;
                    break;
                case 26:
                    {
                        // Hand params are enemy IDs in dixEnemyList, and each case expects that
                        // entry to be a ElmevoHandAI.
                        ElmevoHandAI xFirstHand = Program.game.dixEnemyList[(ushort)afParams[0]].xBehaviour as ElmevoHandAI;
                        ElmevoHandAI xSecondHand = Program.game.dixEnemyList[(ushort)afParams[1]].xBehaviour as ElmevoHandAI;
                        int iSide = (int)afParams[2];
                        int iFirstHandParam = (int)afParams[3];
                        int iExtraDelay = (int)afParams[4];
                        // Side 0 smashes at x 196, and any other value smashes at x 446. The first
                        // hand gets the server's parameter while the second always gets 1, and the
                        // extra delay is stored only on the first hand.
                        Vector2 v2SmashPos = iSide == 0 ? new Vector2(196f, 124f) : new Vector2(446f, 124f);
                        xFirstHand.EnterInterlacedSmash(xSecondHand, v2SmashPos, iFirstHandParam);
                        xSecondHand.EnterInterlacedSmash(xFirstHand, v2SmashPos, 1);
                        xFirstHand.dsxVars["ExtraDelayBetween"] = iExtraDelay;
                        break;
                    }
                case 27:
                    {
                        ElmevoHandAI xHand = Program.game.dixEnemyList[(ushort)afParams[0]].xBehaviour as ElmevoHandAI;
                        xHand.EnterPalmMode_SoloHandCornerLaserBlast();
                        break;
                    }
                case 28:
                    {
                        ElmevoHandAI xHand = Program.game.dixEnemyList[(ushort)afParams[0]].xBehaviour as ElmevoHandAI;
                        xHand.PalmMode_FireFanLaser();
                        xHand.iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 10);
                        // EasyModifyNext is moved from the boss to the hand once. It is removed
                        // here, so the next fan laser does not inherit it.
                        if (xVariables.ContainsKey("EasyModifyNext"))
                        {
                            xVariables.Remove("EasyModifyNext");
                            xHand.hsSlask.Add("EasyModifyNext");
                        }
                        break;
                    }
                case 29:
                    {
                        ElmevoHandAI xHand = Program.game.dixEnemyList[(ushort)afParams[0]].xBehaviour as ElmevoHandAI;
                        xHand.EnterPalmMode_Self();
                        // The hand's target depends on its own facing: direction 1 goes to (178,
                        // 100), and any other direction goes to (468, 100).
                        xHand.v2TargetPos = xHand.xOwner.byAnimationDirection == 1 ? new Vector2(178f, 100f) : new Vector2(468f, 100f);
                        xHand.iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 10);
                        break;
                    }
                case 30:
                    {
                        ElmevoHandAI xHand = Program.game.dixEnemyList[(ushort)afParams[0]].xBehaviour as ElmevoHandAI;
                        // The finger gun aims at whatever entity case 2 last locked onto.
                        xHand.EnterFingerGun(xPlayerLockedOnto);
                        break;
                    }
                case 31:
                    {
                        ElmevoHandAI xHand = Program.game.dixEnemyList[(ushort)afParams[0]].xBehaviour as ElmevoHandAI;
                        // TargetModifier is removed whether or not it matches. Only
                        // Meta_MODIFIER_Target_CantReachBot becomes a tag on the hand.
                        if (xVariables.ContainsKey("TargetModifier"))
                        {
                            Action enModifier = (Action)xVariables["TargetModifier"];
                            if (enModifier == Action.Meta_MODIFIER_Target_CantReachBot)
                                xHand.hsSlask.Add("CantReachBot");
                            xVariables.Remove("TargetModifier");
                        }
                        // Dictionary.Remove returns true only if AutoRestore was present, so
                        // DragAfter is passed to the hand once and the flag is used up. Cases 32
                        // and 33 do the same.
                        if (xVariables.Remove("AutoRestore"))
                            xHand.hsSlask.Add("DragAfter");
                        break;
                    }
                case 32:
                    {
                        ElmevoHandAI xHand = Program.game.dixEnemyList[(ushort)afParams[0]].xBehaviour as ElmevoHandAI;
                        if (xVariables.Remove("AutoRestore"))
                            xHand.hsSlask.Add("DragAfter");
                        break;
                    }
                case 33:
                    {
                        ElmevoHandAI xHand = Program.game.dixEnemyList[(ushort)afParams[0]].xBehaviour as ElmevoHandAI;
                        // The hand's position is written straight to v2Pos rather than through
                        // SetBoth, which the boss's own position updates use. Its shockwave spell
                        // base is set before the smash starts.
                        xHand.xOwner.xTransform.v2Pos = new Vector2(afParams[1], afParams[2]);
                        xHand.iShockwaveSpellIDStart = (ushort)afParams[3];
                        xHand.EnterTripleSmash();
                        xHand.iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 10);
                        if (xVariables.Remove("AutoRestore"))
                            xHand.hsSlask.Add("DragAfter");
                        break;
                    }
                case 34:
                    // ID 34 is accepted but changes nothing beyond the reset at the top.
                    break;
                case 35:
                    enCurrentAction = Action.Giant_Pattern_SmashAndSlideSetup;
                    iCounter = 0;
                    // SmashRand is seeded from the server so the smash-and-slide pattern can draw
                    // the same random values.
                    xVariables["SmashRand"] = new Random((int)afParams[0]);
                    break;
                case 36:
                    EnterAction(Action.Meta_Giant_ExtendedPattern_FaceEyeLasers);
                    break;
                case 37:
                    {
                        // Reads the distance stored by case 39, so 39 must have run first, or the
                        // lookup throws. The counter is 60 minus the distance over 4, truncated:
                        // 100 gives 35 and 300 gives -15.
                        float fDistanceBetweenSafeSpots = (float)xVariables["BFLF_DistanceBetweenSafeSpots"];
                        xVariables["BLFL_State"] = 1;
                        iCounter = 60 - (int)(fDistanceBetweenSafeSpots / 4f);
                        break;
                    }
                case 38:
                    {
                        // The fist is tagged MoveFaster and becomes the current block fist that
                        // case 39 later moves to the previous slot.
                        ElmevoHandAI xFist = Program.game.dixEnemyList[(ushort)afParams[0]].xBehaviour as ElmevoHandAI;
                        xFist.hsSlask.Add("MoveFaster");
                        xVariables["BFLF_CurrentBlockFist"] = xFist;
                        break;
                    }
                case 39:
                    {
                        // Needs a current fist from case 38 or an earlier 39. The distance runs
                        // from the previous fist's present position to the next safe spot: (200,
                        // 100) to (260, 180) gives 100, which case 37 turns into counter 35.
                        ElmevoHandAI xPreviousFist = (ElmevoHandAI)xVariables["BFLF_CurrentBlockFist"];
                        xVariables["BFLF_PreviousBlockFist"] = xPreviousFist;
                        ElmevoHandAI xFist = Program.game.dixEnemyList[(ushort)afParams[0]].xBehaviour as ElmevoHandAI;
                        xFist.hsSlask.Add("MoveFaster");
                        xVariables["BFLF_CurrentBlockFist"] = xFist;
                        Vector2 v2NextSafeSpot = new Vector2(afParams[1], afParams[2]);
                        xVariables["BFLF_DistanceBetweenSafeSpots"] = Vector2.Distance(v2NextSafeSpot, xPreviousFist.xOwner.xTransform.v2Pos);
                        break;
                    }
                case 40:
                    // Cases 40 and 41 both pick bullet-hell variant 2 and differ only in State, 2
                    // or 3. Both reset the counter.
                    xVariables["BulletHellVariant"] = 2;
                    xVariables["State"] = 2;
                    iCounter = 0;
                    break;
                case 41:
                    xVariables["BulletHellVariant"] = 2;
                    xVariables["State"] = 3;
                    iCounter = 0;
                    break;
                case 42:
                    // Diving starts at State 1 with a reset counter.
                    enCurrentAction = Action.Giant_DivingIntoSpaceForPhase3;
                    iCounter = 0;
                    xVariables["State"] = 1;
                    break;
                case 43:
                    {
                        // The golden palette becomes the default and is applied at once. A wing
                        // remnant is destroyed if one exists, while the four wing keys below are
                        // read without a check and throw if absent.
                        GoddessRenderComponent xGoddessRC = xOwner.xRenderComponent as GoddessRenderComponent;
                        xGoddessRC.lcolDefaultPalette = GoddessRenderComponent.GoldenPalette;
                        xGoddessRC.ReturnToDefaultPalette(0);
                        if (xVariables.ContainsKey("WingRemnant"))
                            (xVariables["WingRemnant"] as SortedAnimated).bToBeDestroyed = true;
                        xOwner.xRenderComponent.SwitchAnimation(1007);
                        // bBlockCleanup is raised only while the render component is unregistered
                        // and registered again in the sorted list, then lowered.
                        xGoddessRC.bBlockCleanup = true;
                        xOwner.xRenderComponent.Unregister();
                        Program.game.xRenderMaster.RegisterSortedRenderComponent(xOwner.xRenderComponent);
                        xGoddessRC.bBlockCleanup = false;
                        ((SortedAnimated)xVariables["LeftWing"]).bToBeDestroyed = true;
                        ((SortedAnimated)xVariables["RightWing"]).bToBeDestroyed = true;
                        ((SortedAnimated)xVariables["LeftWingBig"]).bToBeDestroyed = true;
                        ((SortedAnimated)xVariables["RightWingBig"]).bToBeDestroyed = true;
                        iCurrentPhase = 3;
                        // Phase 3 progress is recorded only in a roguelike run that is not a
                        // replay and not arena practice.
                        if (CAS.GameMode == StateMaster.GameModes.RogueLike && CAS.PlayingReplay == null && !CAS.RogueLikeSession.bInArenaPractice)
                        {
                            CAS.WorldRogueLikeData.henActiveFlags.Add(FlagCodex.FlagID._Roguelike_ElmevoPhase3Reached);
                            Program.game.xGlobalData.xLocalRoguelikeData.AddSnapshotToBoss(CAS.LocalPlayer, RogueLikeMode.Room.BossEncounters.ElmevoP3, false);
                        }
                        // Phase 3 opens with the crash-down: the counter starts at the lock frame,
                        // and CrashDownFromPhase2 marks this entry. The shockwave count and spell
                        // base both come from the server.
                        ushort iSpellIDStart = (ushort)afParams[0];
                        int iShockwaveAmount = (int)afParams[1];
                        xVariables["CrashDownShockwaveAmount"] = iShockwaveAmount;
                        xVariables["ShockwaveSpellIDStart"] = iSpellIDStart;
                        enCurrentAction = Action.Big_Flying_SkyHigh_CrashDown;
                        iCounter = SKYHIGH_CRASHDOWN_LOCK_AT;
                        xVariables["CrashDownFromPhase2"] = true;
                        iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 10);
                        break;
                    }
                case 44:
                    enCurrentAction = Action.Big_Flying_SkyHigh_CameraDownBelow_BishopSpears;
                    iCounter = 0;
                    // The spear pattern's Random is seeded from afParams[0] and the spear spell
                    // base comes from afParams[1]. Cover is capped at 8.
                    xVariables["Random"] = new Random((int)afParams[0]);
                    xVariables["SpearSpellID"] = (ushort)afParams[1];
                    iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 8);
                    break;
                case 45:
                    DefeatPhaseThree();
                    break;
                case 46:
                    {
                        // The index refers to the client's SpearList, so both sides must keep the
                        // list in the same order. RemoveAt shifts every later spear down one
                        // index.
                        List<SpearFromSpace> lxSpears = (List<SpearFromSpace>)xVariables["SpearList"];
                        int iIndex = (int)afParams[0];
                        SortedAnimated xSpearEffect = lxSpears[iIndex].xSpearEffect;
                        // A ghost image copies the spear's render component at its position before
                        // the spear is flagged for destruction, so it fades out instead of
                        // vanishing at once.
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xSpearEffect.xRenderComponent.xTransform.v2Pos, xSpearEffect.xRenderComponent));
                        xSpearEffect.bToBeDestroyed = true;
                        lxSpears.RemoveAt(iIndex);
                        break;
                    }
                case 47:
                    EnterAction(Action.Meta_Small_CentralLaserBlast_Start);
                    xVariables["CentralLaserSeed"] = (int)afParams[0];
                    iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 12);
                    xVariables["LaserSmash"] = true;
                    break;
            }
        }
    }
}

/*
 * Sets the laser colours and fills the attack tables for this enemy when it is created. Each block
 * builds an ordered list of Action steps and stores it in denlenActionGroupCodex under an
 * ActionGroup key. It then appends that same key to one of three phase pools:
 * lenPhase1ActionGroupPool, lenPhase2ActionGroupPool or lenPhase3ActionGroupPool. The pools hold
 * only keys, so any group named in a pool must also be stored in the codex under that key. Across
 * the method, 31 groups are registered: 12 for phase 1, 9 for phase 2 and 10 for phase 3, each key
 * used once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Behaviours {
    public partial class ElmevoAI : EnemyBehaviour {
        /// <summary>
        /// Runs straight-line with no branching, so every group is registered on every call. Keys
        /// are added rather than assigned, and the method does nothing to remove entries left from
        /// an earlier call.
        /// </summary>
        public override void OnCreation() {
            // XNA Color(int, int, int) sets alpha to 255. The edge colour is the darker cyan, and
            // the centre colour below it is close to white.
            colLaserEdges = new Color(82, 240, 238);
            colLaserCenter = new Color(220, 254, 250);
            // One variable is reused for every group, but each block assigns a new List. The codex
            // stores the list reference, so clearing and refilling one list would change every
            // group already stored.
            List<Action> groupToAdd;
            // Spends 345 wait units in all (15 + 300 + 30) around a whirlslash at the top-middle
            // target and the black bullet hell. The Target_TopMid modifier is placed directly
            // before the whirlslash.
            groupToAdd = new List<Action> {
                Action.Meta_MODIFIER_Target_TopMid, Action.Meta_Big_Whirlslash, Action.Meta_Global_Wait15,
                Action.Meta_Big_BlackBulletHell,
                Action.Meta_Global_Wait300,
                Action.Meta_Big_SkyHigh_Recover,
                Action.Meta_Global_Wait30,
            };
            // The key passed here must match the key added to the pool on the next line. Otherwise
            // the pool names a group the codex does not hold.
            denlenActionGroupCodex.Add(ActionGroup.Big_BlackBulletHellA, groupToAdd);
            lenPhase1ActionGroupPool.Add(ActionGroup.Big_BlackBulletHellA);

            // Four identical Strike entries come between Begin and FinalPlunge. Adding or removing
            // one changes the hit count directly. The fixed waits total 420 (30 + 30 + 300 + 60).
            groupToAdd = new List<Action> {
                Action.Meta_Global_Wait30, Action.Meta_Small_SpiritSlash_Begin,
                Action.Meta_Global_Wait30,
                Action.Meta_Small_SpiritSlash_Strike, Action.Meta_Small_SpiritSlash_Strike,
                Action.Meta_Small_SpiritSlash_Strike, Action.Meta_Small_SpiritSlash_Strike,
                Action.Meta_Small_SpiritSlash_FinalPlunge,
                Action.Meta_Global_Wait300,
                Action.Meta_Small_SpiritSlash_Recover, Action.Meta_Global_Wait60
            };
            denlenActionGroupCodex.Add(ActionGroup.Small_SpiritSlash, groupToAdd);
            lenPhase1ActionGroupPool.Add(ActionGroup.Small_SpiritSlash);

            // The Fiery modifier sits between the first air dash and the second rebounding sword
            // throw, so it comes right before that second throw. The four air dashes are followed
            // by 240 units of waiting before EndRecovery.
            groupToAdd = new List<Action> {
                //MG-F-SideswordMirrored-Dashes*3
                Action.Meta_Big_QuickFly,
                Action.Meta_Big_AirSwordThrow_Rebounding, Action.Meta_Global_Wait15,
                Action.Meta_Big_AirDash_TargetPlayer,
                Action.Meta_MODIFIER_Fiery,
                Action.Meta_Big_AirSwordThrow_Rebounding,
                Action.Meta_Big_AirDash_TargetPlayer, Action.Meta_Big_AirDash_TargetPlayer,
                Action.Meta_Big_AirDash_TargetPlayer,
                Action.Meta_Global_Wait120, Action.Meta_Global_Wait60,
                Action.Meta_Global_Wait60, Action.Meta_Big_EndRecovery, Action.Meta_Global_Wait30
            };
            denlenActionGroupCodex.Add(ActionGroup.Big_DoubleReboundSwordAndAirDashes, groupToAdd);
            lenPhase1ActionGroupPool.Add(ActionGroup.Big_DoubleReboundSwordAndAirDashes);

            // The group holds two RaisedHandLaser entries separated by a teleport to the top
            // farthest corner. Its only explicit wait is the closing 30.
            groupToAdd = new List<Action> {
                //MG-D-Whirl-Laser-Proj, MG-D-Laser-Proj, MG-W-30
                Action.Meta_MODIFIER_Target_TopFarthestCorner, Action.Meta_Big_Whirlslash,
                Action.Meta_Big_RaisedHandLaser,
                Action.Meta_Big_TeleportTopFarthestCorner, Action.Meta_Big_RaisedHandLaser,
                Action.Meta_Global_Wait30
            };
            denlenActionGroupCodex.Add(ActionGroup.Big_RaisedHandLaserTwoTimesInRow, groupToAdd);
            lenPhase1ActionGroupPool.Add(ActionGroup.Big_RaisedHandLaserTwoTimesInRow);

            // Three consecutive player-targeted air dashes follow the slow two-sided fan throw.
            // The waits total 285 (60 + 60 + 15 + 60 + 60 + 30). EasyModifyNext is placed directly
            // before the fan throw.
            groupToAdd = new List<Action> {
                Action.Meta_MODIFIER_EasyModifyNext, Action.Meta_Global_FanThrow_StraightFromBothSides_NoGap_Slow,
                    Action.Meta_Global_Wait60, 
                //MG-F-SideswordMirrored-Dashes*3
                Action.Meta_Big_QuickFly,
                    Action.Meta_Global_Wait60, Action.Meta_Global_Wait15,
                Action.Meta_Big_AirDash_TargetPlayer, Action.Meta_Big_AirDash_TargetPlayer, Action.Meta_Big_AirDash_TargetPlayer,
                    Action.Meta_Global_Wait60, Action.Meta_Global_Wait60, Action.Meta_Big_EndRecovery, Action.Meta_Global_Wait30
            };
            denlenActionGroupCodex.Add(ActionGroup.Big_SideFansAndAirDashes, groupToAdd);
            lenPhase1ActionGroupPool.Add(ActionGroup.Big_SideFansAndAirDashes);

            // The swipes alternate direction: left-to-right, right-to-left, then left-to-right
            // again. EasyModifyNext is placed only before the third swipe. The two recovery parts
            // are separated and followed by 60 units each.
            groupToAdd = new List<Action> {
                Action.Meta_Big_BlackWingSwipeLeftToRight, Action.Meta_Big_BlackWingSwipeRightToLeft,
                Action.Meta_MODIFIER_EasyModifyNext, Action.Meta_Big_BlackWingSwipeLeftToRight,
                Action.Meta_Global_Wait120, Action.Meta_Global_Wait60, Action.Meta_Global_Wait60,
                Action.Meta_Big_BlackWingSwipeRecoverPT1, Action.Meta_Global_Wait60,
                Action.Meta_Big_BlackWingSwipeRecoverPT2, Action.Meta_Global_Wait60
            };
            denlenActionGroupCodex.Add(ActionGroup.Big_ThreeSimpleBlackwingSwipes, groupToAdd);
            lenPhase1ActionGroupPool.Add(ActionGroup.Big_ThreeSimpleBlackwingSwipes);

            // The bending side-fan spawner is created at the start and stopped only after the
            // central laser has run for 525 units (120 + 120 + 30 + 120 + 15 + 120). The Stop
            // entry must stay paired with the Create entry. Hair speed goes Faster, then Slower,
            // then Default, matching the laser's start, end and recovery. The waits total 930.
            groupToAdd = new List<Action> {
                Action.Meta_Global_CreateBendingSideFanSpawner,
                    Action.Meta_Global_Wait60,
                //MG-F-SideswordMirrored-Dash
                Action.Meta_Big_QuickFly,
                    Action.Meta_Big_AirDash_TargetPlayer, Action.Meta_Global_Wait15, 
                //MS-CharR-CastSC
                Action.Meta_Small_RecoverFromAttackC,
                Action.Meta_Small_CentralLaserBlast_Start, Action.ChangeHairSpeed_Faster,
                    Action.Meta_Global_Wait120, Action.Meta_Global_Wait120, Action.Meta_Global_Wait30,
                    Action.Meta_Global_Wait120, Action.Meta_Global_Wait15, Action.Meta_Global_Wait120,
                Action.Meta_Global_StopBendingSideFanSpawner, Action.Meta_Global_Wait60,
                    Action.ChangeHairSpeed_Slower, Action.Meta_Small_CentralLaserBlast_End,
                    Action.Meta_Global_Wait60, Action.Meta_Global_Wait60, Action.Meta_Global_Wait60,
                    Action.Meta_Global_Wait30, Action.Meta_Small_CentralLaserBlast_Recover, Action.Meta_Global_Wait30,
                    Action.ChangeHairSpeed_Default, 
                //MS-W-30
                Action.Meta_Global_Wait30,
            };
            denlenActionGroupCodex.Add(ActionGroup.Big_BendingSideFansAndCentralLaser, groupToAdd);
            lenPhase1ActionGroupPool.Add(ActionGroup.Big_BendingSideFansAndCentralLaser);

            // This is the shortest phase-one group by explicit waiting: 15 + 30 + 60 = 105. The
            // three air dashes are back to back with no gaps between them.
            groupToAdd = new List<Action> {
                Action.Meta_Big_TeleportTopMid,
                    Action.Meta_Global_Wait15, Action.Meta_Global_Wait30,
                Action.Meta_Big_QuickFly, Action.Meta_Big_AirDash_TargetPlayer, Action.Meta_Big_AirDash_TargetPlayer, Action.Meta_Big_AirDash_TargetPlayer,
                    Action.Meta_Big_EndRecovery, Action.Meta_Global_Wait60
            };
            denlenActionGroupCodex.Add(ActionGroup.Big_SimpleTripleAirDash, groupToAdd);
            lenPhase1ActionGroupPool.Add(ActionGroup.Big_SimpleTripleAirDash);

            // The chase and overhead attack lead straight into the fire cone blast. The 240 units
            // that follow (120 + 60 + 60) come before its recover step, and the waits total 330.
            groupToAdd = new List<Action> {
                Action.Meta_Global_Wait30,
                Action.Meta_Small_ChaseForThreeAttacks, Action.Meta_Small_DalbedexOverhead, Action.Meta_Small_FireConeBlast,
                    Action.Meta_Global_Wait120, Action.Meta_Global_Wait60, Action.Meta_Global_Wait60,
                Action.Meta_Small_FireConeBlast_Recover, Action.Meta_Global_Wait60
            };
            denlenActionGroupCodex.Add(ActionGroup.Small_MeleeThenFireConeBlast, groupToAdd);
            lenPhase1ActionGroupPool.Add(ActionGroup.Small_MeleeThenFireConeBlast);

            // Each ripple source is created immediately before an air dash, twice in all. The
            // dashes are followed by 240 units before EndRecovery.
            groupToAdd = new List<Action> {
                //MG-F-SideswordMirrored-Dash-Ripple*2, MG-W-240
                Action.Meta_Big_QuickFly,
                Action.Meta_Global_CreateRandomSourceOfDalbedexRipple,
                    Action.Meta_Big_AirDash_TargetPlayer,
                Action.Meta_Global_CreateRandomSourceOfDalbedexRipple,
                    Action.Meta_Big_AirDash_TargetPlayer, Action.Meta_Global_Wait120, Action.Meta_Global_Wait120,
                    Action.Meta_Big_EndRecovery, Action.Meta_Global_Wait30
            };
            denlenActionGroupCodex.Add(ActionGroup.Big_AirDashesWithRippleSwords, groupToAdd);
            lenPhase1ActionGroupPool.Add(ActionGroup.Big_AirDashesWithRippleSwords);

            // Four ripple sources are spawned while the central laser is active. The last two are
            // created back to back with no wait between them. The laser runs 480 units (60 + 120 +
            // 120 + 120 + 60) before End, and the waits total 765.
            groupToAdd = new List<Action> {
                //MS-F-withluke, MS-CharR-CastSC
                Action.Meta_Small_DalbedexOverhead, Action.Meta_Global_Wait15,
                Action.Meta_Small_CentralLaserBlast_Start, Action.ChangeHairSpeed_Faster,
                    Action.Meta_Global_Wait60,
                    Action.Meta_Global_CreateRandomSourceOfDalbedexRipple, Action.Meta_Global_Wait120,
                    Action.Meta_Global_CreateRandomSourceOfDalbedexRipple, Action.Meta_Global_Wait120,
                    Action.Meta_Global_CreateRandomSourceOfDalbedexRipple, Action.Meta_Global_CreateRandomSourceOfDalbedexRipple,
                    Action.Meta_Global_Wait120, Action.Meta_Global_Wait60,
                    Action.ChangeHairSpeed_Slower, Action.Meta_Small_CentralLaserBlast_End,
                    Action.Meta_Global_Wait60, Action.Meta_Global_Wait60, Action.Meta_Global_Wait60,
                    Action.Meta_Global_Wait30, Action.Meta_Small_CentralLaserBlast_Recover, Action.Meta_Global_Wait30,
                    Action.ChangeHairSpeed_Default, Action.Meta_Global_Wait30
            };
            denlenActionGroupCodex.Add(ActionGroup.Small_CentralLaserWithRippleSwords, groupToAdd);
            lenPhase1ActionGroupPool.Add(ActionGroup.Small_CentralLaserWithRippleSwords);

            // DalbedexOverheadRUNFIRST is the first entry, ahead of the sword throws. The two bishop
            // sword throws are 30 apart, followed by 60 before the chase.
            groupToAdd = new List<Action> {
                Action.Meta_Small_DalbedexOverheadRUNFIRST, Action.Meta_Small_ThrowBishopSwords,
                    Action.Meta_Global_Wait30, Action.Meta_Small_ThrowBishopSwords, Action.Meta_Global_Wait60,
                Action.Meta_Small_ChaseForThreeAttacks, Action.Meta_Global_Wait15,
                    //MS-F-FireConeBlast
                    Action.Meta_Small_FireConeBlast,
                    Action.Meta_Global_Wait120, Action.Meta_Global_Wait60,
                    Action.Meta_Global_Wait60, Action.Meta_Small_FireConeBlast_Recover, Action.Meta_Global_Wait60
            };
            // The fixed waits add up to 405 (30 + 60 + 15 + 120 + 60 + 60 + 60).
            denlenActionGroupCodex.Add(ActionGroup.Small_BishopSwordThrows, groupToAdd);
            lenPhase1ActionGroupPool.Add(ActionGroup.Small_BishopSwordThrows);

            // Left and right hand smashes alternate four times, each followed by 90 units and an
            // EndIfDefeated check. Two waits on all hands idling bracket the three bonus smashes
            // before the drag-across restore. The group holds six EndIfDefeated checks and 810
            // units of fixed waiting.
            groupToAdd = new List<Action> {
                Action.Meta_Giant_SmashPlayer_LeftHand, Action.Meta_Global_Wait60, Action.Meta_Global_Wait30, Action.Meta_Global_EndIfDefeated,
                Action.Meta_Giant_SmashPlayer_RightHand, Action.Meta_Global_Wait60, Action.Meta_Global_Wait30, Action.Meta_Global_EndIfDefeated,
                Action.Meta_Giant_SmashPlayer_LeftHand, Action.Meta_Global_Wait60, Action.Meta_Global_Wait30, Action.Meta_Global_EndIfDefeated,
                Action.Meta_Giant_SmashPlayer_RightHand, Action.Meta_Global_Wait60, Action.Meta_Global_Wait30, Action.Meta_Global_EndIfDefeated,
                Action.Meta_Global_WaitUntil_AllHandsAreIdling, Action.Meta_Global_Wait30, Action.Meta_Global_EndIfDefeated,
                Action.Meta_Giant_Smash_BonusSmashOne, Action.Meta_Global_Wait30,
                Action.Meta_Giant_Smash_BonusSmashOne, Action.Meta_Global_Wait30,
                Action.Meta_Giant_Smash_BonusSmashOne, Action.Meta_Global_Wait30,
                Action.Meta_Global_WaitUntil_AllHandsAreIdling, Action.Meta_Global_Wait30, Action.Meta_Giant_Smash_RestoreAllSmashIdleHands_DragAcross, Action.Meta_Global_EndIfDefeated,
                Action.Meta_Global_Wait60, Action.Meta_Global_Wait120, Action.Meta_Global_Wait120
            };
            denlenActionGroupCodex.Add(ActionGroup.Giga_SmashFour_ThenTripleBonusSmash, groupToAdd);
            // This is the first group placed in the phase-two pool. Every phase-two key refers to
            // a Giga_ group.
            lenPhase2ActionGroupPool.Add(ActionGroup.Giga_SmashFour_ThenTripleBonusSmash);

            // FingerGun_RestoreAllGuns appears twice: once before the right-hand smash and again
            // after all hands are idle. An EndIfDefeated check follows each attack step.
            groupToAdd = new List<Action> {
                Action.Meta_Giant_FingerGun_ShootAtPlayer_Left, Action.Meta_Global_Wait30,
                Action.Meta_Giant_FingerGun_ShootAtPlayer_Right, Action.Meta_Global_Wait30, Action.Meta_Global_EndIfDefeated,
                Action.Meta_Giant_SmashPlayer_LeftHand, Action.Meta_Global_Wait60, Action.Meta_Global_Wait30, Action.Meta_Global_EndIfDefeated,
                Action.Meta_Giant_FingerGun_RestoreAllGuns,
                    Action.Meta_Giant_SmashPlayer_RightHand, Action.Meta_Global_Wait60, Action.Meta_Global_Wait30,
                    Action.Meta_Global_EndIfDefeated,
                Action.Meta_Global_WaitUntil_AllHandsAreIdling, Action.Meta_Giant_FingerGun_RestoreAllGuns,
                    Action.Meta_Giant_Smash_RestoreAllSmashIdleHands_DragAcross, Action.Meta_Global_EndIfDefeated,
                Action.Meta_Global_Wait120, Action.Meta_Global_Wait60
            };
            denlenActionGroupCodex.Add(ActionGroup.Giga_FingerGunsAndSmashes, groupToAdd);
            lenPhase2ActionGroupPool.Add(ActionGroup.Giga_FingerGunsAndSmashes);

            // The Target_CantReachBot modifier is placed before the left-hand smash. The random
            // palm laser is followed by 240 units before the right-hand smash and the wait for
            // idle hands.
            groupToAdd = new List<Action> {
                Action.Meta_MODIFIER_Target_CantReachBot,
                Action.Meta_Giant_SmashPlayer_LeftHand, Action.Meta_Global_Wait15,
                Action.Meta_Giant_LaserPalm_LaserRandom, Action.Meta_Global_Wait120, Action.Meta_Global_Wait120,
                Action.Meta_Giant_SmashPlayer_RightHand, Action.Meta_Global_WaitUntil_AllHandsAreIdling,
                    Action.Meta_Global_EndIfDefeated,
                Action.Meta_Global_Wait30, Action.Meta_Giant_Smash_BonusSmashOne,
                    Action.Meta_Global_Wait30, Action.Meta_Giant_Smash_BonusSmashOne, Action.Meta_Global_Wait30,
                    Action.Meta_Global_EndIfDefeated,
                Action.Meta_Global_WaitUntil_AllHandsAreIdling, Action.Meta_Global_Wait30,
                    Action.Meta_Giant_Smash_RestoreAllSmashIdleHands_DragAcross,
                Action.Meta_Global_Wait120, Action.Meta_Global_Wait120
            };
            denlenActionGroupCodex.Add(ActionGroup.Giga_SmashThenLaserAcrossThenBonusSmashes, groupToAdd);
            lenPhase2ActionGroupPool.Add(ActionGroup.Giga_SmashThenLaserAcrossThenBonusSmashes);

            // This is the smallest phase-two group: one auto-restore triple smash across, then 240
            // units of waiting.
            groupToAdd = new List<Action> {
                Action.Meta_MODIFIER_AutoRestore,
                Action.Meta_Giant_Smash_TripleSmashAcross, Action.Meta_Global_Wait120, Action.Meta_Global_Wait120
            };
            denlenActionGroupCodex.Add(ActionGroup.Giga_OneQuickTripleSmashAcross, groupToAdd);
            lenPhase2ActionGroupPool.Add(ActionGroup.Giga_OneQuickTripleSmashAcross);

            // AutoRestore is placed at the very start, ahead of the quick left-hand smash. The
            // interlaced smash follows it after 60 units.
            groupToAdd = new List<Action> {
                Action.Meta_MODIFIER_AutoRestore,
                Action.Meta_Giant_SmashPlayer_LeftHand, Action.Meta_Global_Wait60,
                    Action.Meta_Giant_Smash_InterlacedSmash, Action.Meta_Global_Wait120, Action.Meta_Global_Wait120
            };
            denlenActionGroupCodex.Add(ActionGroup.Giga_QuickSmashThenInterlacedSmash, groupToAdd);
            lenPhase2ActionGroupPool.Add(ActionGroup.Giga_QuickSmashThenInterlacedSmash);

            // One extended face-eye laser pattern is followed by an EndIfDefeated check and then
            // 360 units of waiting.
            groupToAdd = new List<Action> {
                Action.Meta_Giant_ExtendedPattern_FaceEyeLasers,
                Action.Meta_Global_EndIfDefeated, Action.Meta_Global_Wait120, Action.Meta_Global_Wait120,
                Action.Meta_Global_Wait120
            };
            denlenActionGroupCodex.Add(ActionGroup.Giga_ExtendedLaserPattern, groupToAdd);
            lenPhase2ActionGroupPool.Add(ActionGroup.Giga_ExtendedLaserPattern);

            // Four AutoRestore and TripleSmashAcross pairs run in a row. The waits after them
            // shrink by 60 each time: 240, 180, 120, then none. A closing 540 follows.
            // EndIfDefeated is checked after the first three only.
            groupToAdd = new List<Action> {
                Action.Meta_MODIFIER_AutoRestore,
                    Action.Meta_Giant_Smash_TripleSmashAcross, Action.Meta_Global_Wait120, Action.Meta_Global_Wait120,
                Action.Meta_Global_EndIfDefeated,
                Action.Meta_MODIFIER_AutoRestore,
                    Action.Meta_Giant_Smash_TripleSmashAcross, Action.Meta_Global_Wait120, Action.Meta_Global_Wait60,
                Action.Meta_Global_EndIfDefeated,
                Action.Meta_MODIFIER_AutoRestore,
                    Action.Meta_Giant_Smash_TripleSmashAcross, Action.Meta_Global_Wait120,
                Action.Meta_Global_EndIfDefeated,
                Action.Meta_MODIFIER_AutoRestore,
                    Action.Meta_Giant_Smash_TripleSmashAcross,
                Action.Meta_Global_Wait300, Action.Meta_Global_Wait120, Action.Meta_Global_Wait120
            };
            denlenActionGroupCodex.Add(ActionGroup.Giga_WholeLotOfTripleSmashAcross, groupToAdd);
            lenPhase2ActionGroupPool.Add(ActionGroup.Giga_WholeLotOfTripleSmashAcross);

            // The group waits for all hands to idle before starting the smash-and-slide pattern.
            // It then restores the smash hands with the Harmless variant rather than DragAcross.
            groupToAdd = new List<Action> {
                Action.Meta_Global_WaitUntil_AllHandsAreIdling, Action.Meta_Giant_ExtendedPattern_SmashAndSlide,
                Action.Meta_Giant_Smash_RestoreAllSmashIdleHands_Harmless,
                Action.Meta_Global_Wait120, Action.Meta_Global_Wait120
            };
            denlenActionGroupCodex.Add(ActionGroup.Giga_ExtendedPattern_SmashAndSlide, groupToAdd);
            lenPhase2ActionGroupPool.Add(ActionGroup.Giga_ExtendedPattern_SmashAndSlide);

            // Each interlaced smash is preceded by one Plus1 and four AddDelay modifiers. The
            // first is forced right and the second forced left, with 90 units between them.
            groupToAdd = new List<Action> {
                Action.Meta_MODIFIER_Plus1,
                    Action.Meta_MODIFIER_AddDelay, Action.Meta_MODIFIER_AddDelay,
                    Action.Meta_MODIFIER_AddDelay, Action.Meta_MODIFIER_AddDelay,
                    Action.Meta_Giant_Smash_InterlacedSmash_ForceRight, Action.Meta_Global_Wait60, Action.Meta_Global_Wait30,
                Action.Meta_MODIFIER_Plus1,
                    Action.Meta_MODIFIER_AddDelay, Action.Meta_MODIFIER_AddDelay,
                    Action.Meta_MODIFIER_AddDelay, Action.Meta_MODIFIER_AddDelay,
                    Action.Meta_Giant_Smash_InterlacedSmash_ForceLeft,
                Action.Meta_Global_WaitUntil_AllHandsAreIdling, Action.Meta_Global_Wait120, Action.Meta_Global_Wait120
            };
            denlenActionGroupCodex.Add(ActionGroup.Giga_ExtendedPattern_InterlacedSmash, groupToAdd);
            lenPhase2ActionGroupPool.Add(ActionGroup.Giga_ExtendedPattern_InterlacedSmash);

            // Both laser palms move into corner positions first. Three bishop sword throws each
            // pair with a laser fan, and a fourth fan fires without a throw, each fan preceded by
            // EasyModifyNext. The laser hands are restored twice, 30 units apart, before the chase
            // and fire cone blast.
            groupToAdd = new List<Action> {
                Action.Meta_Giant_LaserPalm_MoveIntoCornerPosition_Left, Action.Meta_Giant_LaserPalm_MoveIntoCornerPosition_Right,
                Action.Meta_Small_ThrowBishopSwords, Action.Meta_MODIFIER_EasyModifyNext, Action.Meta_Giant_LaserPalm_FireLaserFan_Left, Action.Meta_Global_Wait30,
                Action.Meta_Small_ThrowBishopSwords, Action.Meta_MODIFIER_EasyModifyNext, Action.Meta_Giant_LaserPalm_FireLaserFan_Right, Action.Meta_Global_Wait30,
                Action.Meta_Small_ThrowBishopSwords, Action.Meta_MODIFIER_EasyModifyNext, Action.Meta_Giant_LaserPalm_FireLaserFan_Right,
                Action.Meta_MODIFIER_EasyModifyNext, Action.Meta_Giant_LaserPalm_FireLaserFan_Left, Action.Meta_Global_Wait60,
                Action.TurnToColor_Red, Action.Meta_Global_Wait30,
                Action.Meta_Giant_LaserPalm_RestoreAllLaserhands, Action.Meta_Global_Wait30, Action.Meta_Giant_LaserPalm_RestoreAllLaserhands,
                Action.Meta_Small_ChaseForThreeAttacks, Action.Meta_Global_Wait15, 
                //MS-F-FireConeBlast
                Action.Meta_Small_FireConeBlast, Action.Meta_Global_Wait120, Action.Meta_Global_Wait60,
                Action.Meta_Global_Wait60, Action.Meta_Small_FireConeBlast_Recover,Action.Meta_Global_Wait60,
            };
            denlenActionGroupCodex.Add(ActionGroup.Small_Phase3BishopsAndHandLasers, groupToAdd);
            // This is the first group placed in the phase-three pool. Phase three mixes Small_,
            // Big_ and hand-based steps within single groups.
            lenPhase3ActionGroupPool.Add(ActionGroup.Small_Phase3BishopsAndHandLasers);

            // The hands take the left and then the right smash position while the central laser
            // starts. Four bonus smashes follow with gaps alternating 60 and 120. The hands must
            // be idle before the drag-across restore.
            groupToAdd = new List<Action> {
                Action.Meta_Small_CentralLaserBlast_Start, Action.ChangeHairSpeed_Faster,
                    Action.Meta_Giant_SmashPosition_LeftSide,
                        Action.Meta_Global_Wait120,
                    Action.Meta_Giant_SmashPosition_RightSide, Action.Meta_Global_Wait120,
                Action.Meta_Giant_Smash_BonusSmashOne,Action.Meta_Global_Wait60,
                Action.Meta_Giant_Smash_BonusSmashOne,Action.Meta_Global_Wait120,
                Action.Meta_Giant_Smash_BonusSmashOne,Action.Meta_Global_Wait60,
                Action.Meta_Giant_Smash_BonusSmashOne,Action.Meta_Global_Wait120,
                Action.Meta_Global_WaitUntil_AllHandsAreIdling,
                Action.Meta_Giant_Smash_RestoreAllSmashIdleHands_DragAcross, Action.Meta_Global_Wait60,
                Action.ChangeHairSpeed_Slower, Action.Meta_Small_CentralLaserBlast_End,
                    Action.Meta_Global_Wait60, Action.Meta_Global_Wait60, Action.Meta_Global_Wait60,
                    Action.Meta_Global_Wait30, Action.Meta_Giant_FingerGun_RestoreAllGuns,
                    Action.Meta_Small_CentralLaserBlast_Recover, Action.Meta_Global_Wait30,
                    Action.ChangeHairSpeed_Default, Action.Meta_Global_Wait30
            };
            denlenActionGroupCodex.Add(ActionGroup.Small_CentralLaserWithSmashingHands, groupToAdd);
            lenPhase3ActionGroupPool.Add(ActionGroup.Small_CentralLaserWithSmashingHands);

            // The entries match the phase-one BlackBulletHellA group step for step. They are built
            // as a separate list stored under its own key, so editing one does not change the
            // other.
            groupToAdd = new List<Action> {
                Action.Meta_MODIFIER_Target_TopMid, Action.Meta_Big_Whirlslash, Action.Meta_Global_Wait15,
                Action.Meta_Big_BlackBulletHell,
                Action.Meta_Global_Wait300,
                Action.Meta_Big_SkyHigh_Recover,
                Action.Meta_Global_Wait30
            };
            denlenActionGroupCodex.Add(ActionGroup.Big_BlackBulletHellA_Phase3Ver, groupToAdd);
            lenPhase3ActionGroupPool.Add(ActionGroup.Big_BlackBulletHellA_Phase3Ver);
            // The group opens and closes as a flying group (QuickFly ... EndRecovery). In between,
            // it holds the CantReachBot smash, the random palm laser and one bonus smash, ending
            // with a single air dash.
            groupToAdd = new List<Action> {
                Action.Meta_Big_QuickFly, Action.Meta_Global_Wait30,
                Action.Meta_MODIFIER_Target_CantReachBot,
                    Action.Meta_Giant_SmashPlayer_LeftHand, Action.Meta_Global_Wait15,
                    Action.Meta_Giant_LaserPalm_LaserRandom, Action.Meta_Global_Wait120, Action.Meta_Global_Wait120,
                    Action.Meta_Giant_Smash_BonusSmashOne, Action.Meta_Global_WaitUntil_AllHandsAreIdling,
                        Action.Meta_Global_Wait30, Action.Meta_Giant_Smash_RestoreAllSmashIdleHands_DragAcross,
                Action.Meta_Big_AirDash_TargetPlayer, 
                    Action.Meta_Global_Wait60, Action.Meta_Global_Wait60,
                Action.Meta_Big_EndRecovery, Action.Meta_Global_Wait30

            };
            denlenActionGroupCodex.Add(ActionGroup.Big_Phase3_LaserHandPattern, groupToAdd);
            lenPhase3ActionGroupPool.Add(ActionGroup.Big_Phase3_LaserHandPattern);

            // The group teleports to the top middle, then runs launch, bishop strikes and crash
            // down with no waits between them. It then waits 300 units before recovering and 60
            // after.
            groupToAdd = new List<Action> {
                Action.Meta_Big_TeleportTopMid,
                    Action.Meta_Global_Wait30, 
                Action.Meta_Big_SkyHigh_Launch,
                Action.Meta_Big_SkyHigh_BishopStrikes,
                Action.Meta_Big_SkyHigh_CrashDown,
                Action.Meta_Global_Wait300,
                Action.Meta_Big_SkyHigh_Recover,
                    Action.Meta_Global_Wait30, Action.Meta_Global_Wait30,
            };
            denlenActionGroupCodex.Add(ActionGroup.Big_SkyHigh, groupToAdd);
            lenPhase3ActionGroupPool.Add(ActionGroup.Big_SkyHigh);

            // Three AutoRestore smash-position steps alternate left, right, left, each paired with
            // an air dash. The first two wait 60 before dashing, while the third dashes at once
            // and then waits 120.
            groupToAdd = new List<Action> {
                Action.Meta_MODIFIER_EasyModifyNext, Action.Meta_Global_FanThrow_StraightFromBothSides_NoGap_Slow,
                    Action.Meta_Global_Wait60,
                Action.Meta_Big_QuickFly, Action.Meta_Global_Wait30,
                Action.Meta_MODIFIER_AutoRestore, Action.Meta_Giant_SmashPosition_LeftSide,
                    Action.Meta_Global_Wait60,  
                        Action.Meta_Big_AirDash_TargetPlayer,
                Action.Meta_MODIFIER_AutoRestore,
                    Action.Meta_Giant_SmashPosition_RightSide, 
                        Action.Meta_Global_Wait60,  
                        Action.Meta_Big_AirDash_TargetPlayer,
                Action.Meta_MODIFIER_AutoRestore,
                    Action.Meta_Giant_SmashPosition_LeftSide, 
                        Action.Meta_Big_AirDash_TargetPlayer,
                    Action.Meta_Global_Wait60, Action.Meta_Global_Wait60,
                Action.Meta_Big_EndRecovery, Action.Meta_Global_Wait30
            };
            denlenActionGroupCodex.Add(ActionGroup.Big_SideFansAndAirDashes_Phase3Ver, groupToAdd);
            lenPhase3ActionGroupPool.Add(ActionGroup.Big_SideFansAndAirDashes_Phase3Ver);

            // Despite the key name, this group holds one both-hands raised laser after the
            // top-middle whirlslash, not two lasers.
            groupToAdd = new List<Action> {
                Action.Meta_MODIFIER_Target_TopMid, Action.Meta_Big_Whirlslash,
                Action.Meta_Big_RaisedHandLaser_BothHands, Action.Meta_Global_Wait30,
            };
            denlenActionGroupCodex.Add(ActionGroup.Big_RaisedHandLaserTwoTimesInRow_Phase3Ver, groupToAdd);
            lenPhase3ActionGroupPool.Add(ActionGroup.Big_RaisedHandLaserTwoTimesInRow_Phase3Ver);
            // The group has two halves mirrored by ForceLeft and then ForceRight triple smashes.
            // Each half throws a rebounding sword 15 units after the smash and waits 210 before
            // dashing. The first half ends with AirDash_TurnIntoIdle, and the second ends with
            // EndRecovery.
            groupToAdd = new List<Action> {
                Action.Meta_Big_QuickFly, Action.Meta_Global_Wait30,
                Action.Meta_MODIFIER_AutoRestore,
                    Action.Meta_Giant_Smash_TripleSmashAcross_ForceLeft,
                    Action.Meta_Global_Wait15,
                    Action.Meta_Big_AirSwordThrow_Rebounding,
                        Action.Meta_Global_Wait120,
                        Action.Meta_Global_Wait30, Action.Meta_Global_Wait30, Action.Meta_Global_Wait30,
                    Action.Meta_Big_AirDash_TargetPlayer,
                    Action.Meta_Big_AirDash_TurnIntoIdle,
                Action.Meta_Global_Wait30,
                Action.Meta_MODIFIER_AutoRestore,
                    Action.Meta_Giant_Smash_TripleSmashAcross_ForceRight,
                    Action.Meta_Global_Wait15,
                    Action.Meta_Big_AirSwordThrow_Rebounding,
                        Action.Meta_Global_Wait120,
                        Action.Meta_Global_Wait30, Action.Meta_Global_Wait30, Action.Meta_Global_Wait30,
                    Action.Meta_Big_AirDash_TargetPlayer,
                        Action.Meta_Global_Wait60, Action.Meta_Global_Wait60,
                Action.Meta_Big_EndRecovery, Action.Meta_Global_Wait30

            };
            denlenActionGroupCodex.Add(ActionGroup.Big_Phase3_TripleSmashesThrowsAndDashes, groupToAdd);
            lenPhase3ActionGroupPool.Add(ActionGroup.Big_Phase3_TripleSmashesThrowsAndDashes);

            // Six finger-gun shots alternate left and right while the central laser runs, with
            // gaps of 120, 120, 30, 120, 15 and 120. RestoreAllGuns appears once after the spawner
            // stops and again before the laser recovers.
            groupToAdd = new List<Action> {
                Action.Meta_Global_CreateBendingSideFanSpawner,
                    Action.Meta_Global_Wait60,
                //MG-F-SideswordMirrored-Dash
                Action.Meta_Big_QuickFly,
                    Action.Meta_Big_AirDash_TargetPlayer, Action.Meta_Global_Wait15, 
                //MS-CharR-CastSC
                Action.Meta_Small_RecoverFromAttackC,
                Action.Meta_Small_CentralLaserBlast_Start, Action.ChangeHairSpeed_Faster,
                //MG-F-Fingergun275
                Action.Meta_Giant_FingerGun_ShootAtPlayer_Left, 
                    Action.Meta_Global_Wait120,
                    Action.Meta_Giant_FingerGun_ShootAtPlayer_Right,
                    Action.Meta_Global_Wait120,
                    Action.Meta_Giant_FingerGun_ShootAtPlayer_Left, Action.Meta_Global_Wait30,
                    Action.Meta_Giant_FingerGun_ShootAtPlayer_Right, Action.Meta_Global_Wait120,
                    Action.Meta_Giant_FingerGun_ShootAtPlayer_Left, Action.Meta_Global_Wait15,
                    Action.Meta_Giant_FingerGun_ShootAtPlayer_Right,Action.Meta_Global_Wait120,
                Action.Meta_Global_StopBendingSideFanSpawner, 
                    Action.Meta_Giant_FingerGun_RestoreAllGuns, Action.Meta_Global_Wait60,
                    Action.ChangeHairSpeed_Slower, Action.Meta_Small_CentralLaserBlast_End,
                    Action.Meta_Global_Wait60, Action.Meta_Global_Wait60, Action.Meta_Global_Wait60,
                    Action.Meta_Global_Wait30, Action.Meta_Giant_FingerGun_RestoreAllGuns,
                    Action.Meta_Small_CentralLaserBlast_Recover, Action.Meta_Global_Wait30,
                    Action.ChangeHairSpeed_Default, 
                //MS-W-30
                Action.Meta_Global_Wait30,

            };
            denlenActionGroupCodex.Add(ActionGroup.Big_BendingSideFansAndCentralLaser_Phase3Ver, groupToAdd);
            lenPhase3ActionGroupPool.Add(ActionGroup.Big_BendingSideFansAndCentralLaser_Phase3Ver);

            // Despite the key name, five swipes alternate direction here, starting left-to-right.
            // EasyModifyNext is placed only before the fifth swipe.
            groupToAdd = new List<Action> {
                Action.Meta_Big_BlackWingSwipeLeftToRight,
                Action.Meta_Big_BlackWingSwipeRightToLeft,
                Action.Meta_Big_BlackWingSwipeLeftToRight,
                Action.Meta_Big_BlackWingSwipeRightToLeft,
                Action.Meta_MODIFIER_EasyModifyNext, Action.Meta_Big_BlackWingSwipeLeftToRight,
                Action.Meta_Global_Wait120, Action.Meta_Global_Wait60, Action.Meta_Global_Wait60,
                Action.Meta_Big_BlackWingSwipeRecoverPT1, Action.Meta_Global_Wait60,
                Action.Meta_Big_BlackWingSwipeRecoverPT2, Action.Meta_Global_Wait60
            };
            denlenActionGroupCodex.Add(ActionGroup.Big_ThreeSimpleBlackwingSwipes_Phase3Ver, groupToAdd);
            // This is the last registration. The phase-three pool ends with 10 keys, in the order
            // they were added.
            lenPhase3ActionGroupPool.Add(ActionGroup.Big_ThreeSimpleBlackwingSwipes_Phase3Ver);
        }
    }
}

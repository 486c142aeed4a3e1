/*
 * Chooses the sequence of attacks this boss runs next, and handles some client-side and
 * multiplayer upkeep. FillActions appends a fixed set of action groups for an anger level to
 * lenAvailableActionGroups. PrimeNewActionGroup draws groups from that pool at random and parks
 * each drawn group in lenActionGroupsOnCooldown until the pool is used up, then refills the pool
 * from it. CompareActionGroups keeps the draw from repeating the previous group. In berserk mode
 * the pool is bypassed for fixed sequences that alternate. CreateThrowTargetIndicator stores two
 * warning effects that AxeThrowHitGround later marks for destruction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public partial class DalbedexBattleAI : EnemyBehaviour
    {
        /// <summary>
        /// Marks both indicators from CreateThrowTargetIndicator for destruction. Each is
        /// null-checked because either may not have been created yet.
        /// </summary>
        public void AxeThrowHitGround()
        {
            if (xThrowTargetIndicator != null)
            {
                xThrowTargetIndicator.bToBeDestroyed = true;
            }
            if (xThrowTargetIndicator2 != null)
            {
                xThrowTargetIndicator2.bToBeDestroyed = true;
            }
        }

        public void CreateThrowTargetIndicator(Vector2 v2Target)
        {
            // Shared timing value in frames. Both effects are given num * 2 (60). Their ScaleOut
            // watchers get 30 and 60 respectively, so the two copies at the same point animate at
            // different rates.
            int num = 30;
            _Effect_MovingAnimated _Effect_MovingAnimated = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Target, SortedAnimated.SortedAnimatedEffects.Targeting_FireWarningA, Vector2.Zero, num * 2));
            _Effect_MovingAnimated.xRenderComponent.fAlpha = 0.7f;
            Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(_Effect_MovingAnimated.xRenderComponent, num, 1f, false, 0, _Effect_MovingAnimated), false);
            // The copy whose watcher got num (30) is stored as xThrowTargetIndicator2.
            xThrowTargetIndicator2 = _Effect_MovingAnimated;
            _Effect_MovingAnimated = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Target, SortedAnimated.SortedAnimatedEffects.Targeting_FireWarningA, Vector2.Zero, num * 2));
            _Effect_MovingAnimated.xRenderComponent.fAlpha = 0.7f;
            Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(_Effect_MovingAnimated.xRenderComponent, num * 2, 1f, false, 0, _Effect_MovingAnimated), false);
            // The copy whose watcher got num * 2 (60) is stored as xThrowTargetIndicator.
            xThrowTargetIndicator = _Effect_MovingAnimated;
        }

        /// <summary>
        /// With one player or fewer this returns at once, so neither the counter nor the flag
        /// changes. Otherwise it stores the frame count and sets the owner's freeze immunity flag.
        /// </summary>
        public void MakeFreezeImmune(int iFrames)
        {
            if (CAS.NumberOfPlayers <= 1)
            {
                return;
            }
            iEndFreezeImmunityIn = iFrames;
            xOwner.xBaseStats.bFreezeImmunity = true;
        }

        public override void OnClientUpdate()
        {
            // Ghost smoothing runs only while there is a network delay and a pending visual
            // offset. It slides the render offset from the source offset back to zero over
            // iWorstNetworkDelay frames and leaves a ghost image each frame.
            if (iWorstNetworkDelay > 0 && v2ClientGhostMovement_SourceOffset != Vector2.Zero)
            {
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, 0.03f, 0.4f, 0f));
                // The float cast is needed, since integer division would give 0 until the last
                // frame. With a delay of 4, the counter goes 0, 1, 2, 3 and the offset is 100%,
                // 75%, 50% and 25% of the source.
                xOwner.xRenderComponent.v2OffsetRenderPos = Vector2.Lerp(v2ClientGhostMovement_SourceOffset, Vector2.Zero, iClientGhostMovement_Counter / (float)iWorstNetworkDelay);
                iClientGhostMovement_Counter++;
                // When the counter reaches the delay, the smoothing is finished. The counter, the
                // source offset and the render offset are all reset, so the next frame skips this
                // block.
                if (iClientGhostMovement_Counter == iWorstNetworkDelay)
                {
                    iClientGhostMovement_Counter = 0;
                    v2ClientGhostMovement_SourceOffset = Vector2.Zero;
                    xOwner.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                }
            }
            OnUpdate();
            // To make up for lag, one extra OnUpdate runs per frame until iClientDelayToCover
            // reaches zero. bInCatchUpUpdate guards against re-entry, so the extra update cannot start yet
            // another one.
            if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                bInCatchUpUpdate = true;
                // Advances the render component once more so it keeps pace with the extra logic
                // update that follows.
                xOwner.xRenderComponent.Update();
                OnUpdate();
                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }

        /// <summary>
        /// Two groups match only if they have the same actions in the same order. A null on either
        /// side counts as no match, so the very first draw, with no previous group yet, never
        /// rejects anything. For example, [AttackA, AttackB] matches [AttackA, AttackB] but not
        /// [AttackB, AttackA].
        /// </summary>
        public bool CompareActionGroups(List<Action> a, List<Action> b)
        {
            if (a == null || b == null)
            {
                return false;
            }
            if (a.Count != b.Count)
            {
                return false;
            }
            for (int i = 0; i < a.Count; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Appends to the pool and does not clear it. The rebuild in PrimeNewActionGroup clears the
        /// lists before calling this. Level 0 adds 4 groups, levels 1 and 2 add 5 each, level 3
        /// adds 4, and any other level adds none.
        /// </summary>
        public void FillActions(int iLevel)
        {
            if (iLevel == 0)
            {
                lenAvailableActionGroups.Add(new List<Action>
				{
					Action.AttackA,
					Action.AttackB,
					Action.Overhead_RegularWithCooldown
				});
                lenAvailableActionGroups.Add(new List<Action>
				{
					Action.AttackA,
					Action.Overhead,
					Action.WhirlslashWithCooldown
				});
                lenAvailableActionGroups.Add(new List<Action>
				{
					Action.AttackB,
					Action.AttackB,
					Action.WhirlslashWithCooldown
				});
                lenAvailableActionGroups.Add(new List<Action>
				{
					Action.AttackB,
					Action.Overhead,
					Action.Overhead_RegularWithCooldown_RunFirst_ActionOnly
				});
            }
            else if (iLevel == 1)
            {
                lenAvailableActionGroups.Add(new List<Action>
				{
					Action.AttackB,
					Action.AttackB,
					Action.SmashBall_Impromptu,
					Action.WhirlslashWithCooldown
				});
                lenAvailableActionGroups.Add(new List<Action>
				{
					Action.AttackA,
					Action.AttackB,
					Action.AttackB,
					Action.WeaponThrow_Startup,
					Action.Overhead_RegularWithCooldown
				});
                lenAvailableActionGroups.Add(new List<Action>
				{
					Action.AttackA,
					Action.AttackB,
					Action.Overhead,
					Action.WhirlslashWithCooldown
				});
                lenAvailableActionGroups.Add(new List<Action>
				{
					Action.AttackA,
					Action.Overhead,
					Action.AttackB,
					Action.Overhead,
					Action.SmashBall_Impromptu_WithCooldown
				});
                lenAvailableActionGroups.Add(new List<Action>
				{
					Action.AttackA,
					Action.AttackB,
					Action.Overhead,
					Action.AttackB,
					Action.WhirlslashWithCooldown
				});
            }
            else if (iLevel == 2)
            {
                lenAvailableActionGroups.Add(new List<Action>
				{
					Action.AttackB,
					Action.AttackB,
					Action.AttackB,
					Action.SmashBall_Impromptu,
					Action.Overhead_SuperCharged_WithCooldown
				});
                lenAvailableActionGroups.Add(new List<Action>
				{
					Action.AttackB,
					Action.SmashBall_Impromptu,
					Action.AttackB,
					Action.WeaponThrow_Startup,
					Action.AttackB,
					Action.Overhead_RegularWithCooldown
				});
                lenAvailableActionGroups.Add(new List<Action>
				{
					Action.AttackB,
					Action.Overhead_InstaOppositeDirection,
					Action.Overhead_RunFirst_ActionOnly,
					Action.Whirlslash_Pattern_RandomFromRightMid,
					Action.AttackB,
					Action.SmashBall_Impromptu_WithCooldown
				});
                lenAvailableActionGroups.Add(new List<Action>
				{
					Action.AttackB,
					Action.Overhead,
					Action.SmashBall_SideFiesta,
					Action.Overhead_InstaOppositeDirection_WithCooldown
				});
                lenAvailableActionGroups.Add(new List<Action>
				{
					Action.Overhead,
					Action.WeaponThrow_Startup,
					Action.AttackB,
					Action.SmashBall_Impromptu,
					Action.Whirlslash_Pattern_RandomFromRightMidElectric,
					Action.Overhead_RegularWithCooldown_RunFirst_ActionOnly
				});
            }
            else if (iLevel == 3)
            {
                lenAvailableActionGroups.Add(new List<Action>
				{
					Action.AttackB,
					Action.AttackB,
					Action.SmashBall_Impromptu,
					Action.AttackB,
					Action.Overhead_InstaOppositeDirection,
					Action.SmashBall_Impromptu,
					Action.Overhead_SuperCharged_WithCooldown
				});
                lenAvailableActionGroups.Add(new List<Action>
				{
					Action.AttackB,
					Action.AttackB,
					Action.Whirlslash_Pattern_RandomFromRightMidElectric,
					Action.Overhead_SuperCharged_DoneInPlace,
					Action.AttackB,
					Action.SmashBall_Impromptu_WithCooldown
				});
                lenAvailableActionGroups.Add(new List<Action>
				{
					Action.SmashBall_Impromptu,
					Action.AttackB,
					Action.Overhead_InstaOppositeDirection,
					Action.Overhead_RunFirst_ActionOnly,
					Action.Whirlslash_Pattern_RandomFromRightMidElectric,
					Action.Overhead_RunFirst_ActionOnly,
					Action.Overhead_SuperCharged_DoneInPlace_WithCooldown
				});
                lenAvailableActionGroups.Add(new List<Action>
				{
					Action.AttackB,
					Action.SmashBall_Impromptu,
					Action.SmashBall_Impromptu,
					Action.AttackB,
					Action.SmashBall_Electric_A,
					Action.AttackB,
					Action.WhirlslashWithCooldown
				});
            }
            // Records the current AngerLevel, not iLevel, as the pattern level. At level 0
            // iCurrentPatternGroup is left unchanged.
            if (iLevel > 0)
            {
                iCurrentPatternGroup = AngerLevel;
            }
        }

        /// <summary>
        /// Picks the list of actions to run next. It uses the berserk sequences when berserk is
        /// active, and otherwise draws from the pool.
        /// </summary>
        public void PrimeNewActionGroup()
        {
            if (bActive)
            {
                UpdateTarget();
            }
            if (bBerserkActivated)
            {
                // The check runs before the counter is incremented. Below difficulty 3, the second
                // berserk call (counter 1) sets the HP floor to -1. At difficulty 3 or above, the
                // third call (counter 2) does.
                if ((iBerserksActionGroupsDone == 1 && CAS.DifficultySetting < 3) || (iBerserksActionGroupsDone == 2 && CAS.DifficultySetting >= 3))
                {
                    xOwner.xBaseStats.fHPCantGoBelow = -1f;
                }
                // Below difficulty 3 the two alternating sequences have 11 and 8 actions. At
                // difficulty 3 or above they grow to 15 and 14. An even counter picks the first
                // sequence and an odd counter the second.
                if (CAS.DifficultySetting < 3)
                {
                    if (iBerserksActionGroupsDone % 2 == 0)
                    {
                        lenCurrentActionGroup = new List<Action>
						{
							Action.AttackB,
							Action.AttackC,
							Action.SmashBall_Impromptu,
							Action.AttackB,
							Action.SmashBall_Impromptu,
							Action.SmashBall_Impromptu_Fire,
							Action.AttackC,
							Action.Overhead_InstaOppositeDirection,
							Action.Whirlslash_Pattern_RandomFromRightMidElectric,
							Action.Overhead_SuperCharged_DoneInPlace,
							Action.WhirlslashWithCooldown
						};
                    }
                    else if (iBerserksActionGroupsDone % 2 == 1)
                    {
                        lenCurrentActionGroup = new List<Action>
						{
							Action.SmashBall_Impromptu_Fire,
							Action.AttackB,
							Action.Overhead_InstaOppositeDirection,
							Action.Overhead_RunFirst_ActionOnly,
							Action.Whirlslash_Pattern_RandomFromRightMidElectric,
							Action.Overhead_RunFirst_ActionOnly,
							Action.Overhead_SuperCharged_DoneInPlace,
							Action.SmashBall_Impromptu_WithCooldown
						};
                    }
                }
                else if (iBerserksActionGroupsDone % 2 == 0)
                {
                    lenCurrentActionGroup = new List<Action>
					{
						Action.AttackB,
						Action.AttackC,
						Action.SmashBall_Impromptu,
						Action.AttackB,
						Action.SmashBall_Impromptu,
						Action.SmashBall_Impromptu_Fire,
						Action.AttackC,
						Action.Overhead_InstaOppositeDirection,
						Action.SmashBall_Impromptu,
						Action.Overhead_SuperCharged,
						Action.AttackB,
						Action.AttackB,
						Action.Whirlslash_Pattern_RandomFromRightMidElectric,
						Action.Overhead_SuperCharged_DoneInPlace,
						Action.WhirlslashWithCooldown
					};
                }
                else if (iBerserksActionGroupsDone % 2 == 1)
                {
                    lenCurrentActionGroup = new List<Action>
					{
						Action.SmashBall_Impromptu,
						Action.AttackB,
						Action.Overhead_InstaOppositeDirection,
						Action.Overhead_RunFirst_ActionOnly,
						Action.Whirlslash_Pattern_RandomFromRightMidElectric,
						Action.Overhead_RunFirst_ActionOnly,
						Action.Overhead_SuperCharged_DoneInPlace,
						Action.AttackB,
						Action.SmashBall_Impromptu,
						Action.SmashBall_Impromptu,
						Action.AttackB,
						Action.SmashBall_Electric_A,
						Action.AttackB,
						Action.WhirlslashWithCooldown
					};
                }
                iBerserksActionGroupsDone++;
                // Syncing the pattern level here means that when berserk ends, the anger check
                // below does not rebuild the pool for a level already reached.
                iCurrentPatternGroup = AngerLevel;
            }
            else
            {
                // On the first call this only creates an empty list. Because the rebuild is an
                // else-if, it is skipped on that call.
                if (lenCurrentActionGroup == null)
                {
                    lenCurrentActionGroup = new List<Action>();
                }
                else if (iCurrentPatternGroup < AngerLevel)
                {
                    lenAvailableActionGroups.Clear();
                    lenCurrentActionGroup.Clear();
                    lenActionGroupsOnCooldown.Clear();
                    FillActions(AngerLevel);
                }
                // If the pool is empty, as for a level FillActions has no groups for, the current
                // group is left as it is.
                if (lenAvailableActionGroups.Count > 0)
                {
                    int index;
                    // Rerolls while the pick equals the previous group. The Count > 1 condition
                    // stops the loop when only one group is left, where rerolling could never
                    // succeed.
                    for (index = CAS.RandomInLogic.Next(lenAvailableActionGroups.Count); CompareActionGroups(lenCurrentActionGroup_CopyForComparison, lenAvailableActionGroups[index]) && lenAvailableActionGroups.Count > 1; index = CAS.RandomInLogic.Next(lenAvailableActionGroups.Count))
                    {
                    }
                    // A copy is taken so that changes to the current group do not alter the pooled
                    // list.
                    lenCurrentActionGroup = lenAvailableActionGroups[index].ToList();
                    // Moving the drawn group to cooldown means each group is used once per cycle.
                    // With 4 groups there are 4 draws, then the pool is refilled.
                    lenActionGroupsOnCooldown.Add(lenAvailableActionGroups[index]);
                    lenAvailableActionGroups.RemoveAt(index);
                    if (lenAvailableActionGroups.Count == 0)
                    {
                        // The cooldown list becomes the new pool. The group just drawn is in it
                        // again, but the comparison above stops it being picked first unless it is
                        // the only one.
                        lenAvailableActionGroups = lenActionGroupsOnCooldown.ToList();
                        lenActionGroupsOnCooldown.Clear();
                    }
                }
                // The snapshot is what the next draw compares against. It stays fixed even if the
                // current group changes while it runs.
                lenCurrentActionGroup_CopyForComparison = lenCurrentActionGroup.ToList();
            }
        }
    }
}

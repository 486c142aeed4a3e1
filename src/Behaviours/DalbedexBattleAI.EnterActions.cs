/*
 * Chooses and starts the Dalbedex boss's next action, and mirrors each choice to clients.
 * EnterNextAction first handles the client role, game over, a pending death and a missing target.
 * It then takes the head of lenCurrentActionGroup and sets run targets, queued actions, random
 * seeds and reserved spell IDs. Next it calls EnterQueuedWithDefaultParameters or EnterQueued,
 * which pick the animation and make the queued action current. Most branches finish with
 * SendClientInstruction, passing a numeric code and the values a client needs to replay the
 * action. PrimeSmashBall, GetApproachDirection, UpdateTarget and HitWhileInBerserk handle
 * projectiles, facing, targeting and berserk damage.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
	public partial class DalbedexBattleAI : EnemyBehaviour
	{
		/// <summary>
		/// On a client the method only sets Chillin and returns, so the checks below run only in
		/// other network roles. The order of the checks matters: game over, then a pending death,
		/// then group refresh and berserk bookkeeping, then the null-target check, and only after
		/// that is an action consumed.
		/// </summary>
		private void EnterNextAction()
		{
			if(SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
			{
				enCurrentAction = Action.Chillin;
				return;
			}

			// Reset on every call so the cooldown flag belongs only to the action chosen below.
			// The WithCooldown branches set it again.
			bAddCooldownToCurrentAttack = false;

			// check for game over
			if(SoG.Program.game.xStateMaster.enPlayingState == SoG.StateMaster.GameplayStates.GameOverScreen)
			{
				// The boss runs to one of two fixed points, chosen by whether its X is below 886,
				// and then plays GameOverSequence. Branches with a fixed destination set
				// bRunHasLocked to true. Chasing branches set it to false and leave v2RunTarget at
				// zero.
				iCounter = 0;
				bRunHasLocked = true;
				enCurrentAction = Action.Run;
				enQueuedAction = Action.GameOverSequence;
				if(xOwner.xTransform.v2Pos.X < 886)
				{
					v2RunTarget = new Microsoft.Xna.Framework.Vector2(739, 279);
				}
				else
				{
					v2RunTarget = new Microsoft.Xna.Framework.Vector2(1070, 279);
				}
				// Each branch sends its own numeric code, so these codes must stay matched with
				// whatever reads the client instructions.
				SendClientInstruction(3);
				return;
			}
			// HitWhileInBerserk sets bGoDieNextBreak once HP is 10 or less. The death itself waits
			// until the next time an action is chosen.
			if(bGoDieNextBreak)
			{
				// end it all
				if(SoG.CAS.GameMode == SoG.StateMaster.GameModes.RogueLike || SoG.CAS.CurrentZone == SoG.Level.ZoneEnum.ArenaBossRefightBaseLevel)
				{
					if(SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
					{
						RogueKill();
					}
				}
				else
				{
					// Outside roguelike mode and the refight zone, death is staged: a fast run to
					// a fixed point, then DeadSmash. EnterQueued handles DeadSmash by destroying
					// xGlowWatcher.
					bRunHasLocked = true;
					enQueuedAction = Action.DeadSmash;
					enCurrentAction = Action.RunFast;
					v2RunTarget = new Microsoft.Xna.Framework.Vector2(1156, 277);
					SendClientInstruction(4);
				}
				return;
			}
			// When AngerLevel has moved past the current group index, the group is re-primed
			// before any action is taken from it.
			if(iCurrentPatternGroup < AngerLevel)
			{
				PrimeNewActionGroup();
			}
			if(bBerserkActivated)
			{
				// Each action chosen during berserk is counted, and a positive HP floor shrinks by
				// 10% per action. For example, 100 becomes 90 and then 81, so this step alone
				// never brings the floor to zero.
				iActionsDoneDuringBerserk++;
				if(xOwner.xBaseStats.fHPCantGoBelow > 0)
				{
					xOwner.xBaseStats.fHPCantGoBelow *= 0.9f;
				}
			}
			if(xPlayerLockedOnto == null)
			{
				// With no target, the boss idles for one action and asks for a target switch. This
				// return must come before the branches below, because they dereference
				// xPlayerLockedOnto.
				enCurrentAction = Action.Chillin;
				bSwitchTargetAtNextOpportunity = true;
				return;
			}

			// Reads index 0, so the group must be non-empty on entry. Refilling as soon as the
			// group empties keeps that true for the next call.
			Action enAction = lenCurrentActionGroup[0];
			lenCurrentActionGroup.RemoveAt(0);
			if(lenCurrentActionGroup.Count == 0)
			{
				PrimeNewActionGroup();
			}
			if(enAction == Action.AttackA)
			{
				// For AttackA, AttackB and AttackC the same rule applies. Within 30 units, the
				// attack starts in place and clients get the position and facing. Otherwise the
				// boss runs toward the target with the attack queued: AttackA at a normal run,
				// AttackB and AttackC at RunFast.
				if(Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos) <= 30)
				{
					enQueuedAction = Action.AttackA;
					// Clearing v2RandMoveDir stops any leftover drift from carrying into the
					// attack.
					v2RandMoveDir = Vector2.Zero;
					EnterQueued();
					SendClientInstruction(6, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, xOwner.byAnimationDirection);
				}
				else
				{
					bRunHasLocked = false;
					enCurrentAction = Action.Run;
					enQueuedAction = Action.AttackA;
					v2RunTarget = Microsoft.Xna.Framework.Vector2.Zero;
					SendClientInstruction(5);
				}
			}
			else if(enAction == Action.AttackB)
			{
				// lunge and big swipe
				if(Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos) <= 30)
				{
					enQueuedAction = Action.AttackB;
					v2RandMoveDir = Vector2.Zero;
					EnterQueued();
					SendClientInstruction(8, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, xOwner.byAnimationDirection);
				}
				else
				{
					bRunHasLocked = false;
					enCurrentAction = Action.RunFast;
					enQueuedAction = Action.AttackB;
					v2RunTarget = Microsoft.Xna.Framework.Vector2.Zero;
					SendClientInstruction(7);
				}
			}
			else if(enAction == Action.AttackC)
			{
				if(Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos) <= 30)
				{
					enQueuedAction = Action.AttackC;
					v2RandMoveDir = Vector2.Zero;
					EnterQueued();
					SendClientInstruction(10, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, xOwner.byAnimationDirection);
				}
				else
				{
					bRunHasLocked = false;
					enCurrentAction = Action.RunFast;
					enQueuedAction = Action.AttackC;
					v2RunTarget = Microsoft.Xna.Framework.Vector2.Zero;
					SendClientInstruction(9);
				}
			}
			else if(enAction == Action.Overhead)
			{
				enQueuedAction = Action.Overhead;
				enFromAction = Action.Chillin;
				EnterQueuedWithDefaultParameters();
				// The v2RunTarget and iOverheadJumpEnd values sent here are written by the
				// EnterQueuedWithDefaultParameters call just above, so the send must come after
				// that call.
				SendClientInstruction(11, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RunTarget.X, v2RunTarget.Y, iOverheadJumpEnd, xOwner.byAnimationDirection);
			}
			else if(enAction == Action.Overhead_RunFirst_ActionOnly)
			{
				bRunHasLocked = false;
				enCurrentAction = Action.RunFast;
				enQueuedAction = Action.Overhead;
				// Run-first variants start the overhead once within 100 units. EnterQueued resets
				// fForceActionAtDistance to 0 when the queued overhead actually begins.
				fForceActionAtDistance = 100;
				v2RunTarget = Microsoft.Xna.Framework.Vector2.Zero;
				SendClientInstruction(13);
			}
			else if(enAction == Action.Overhead_RegularWithCooldown)
			{
				enQueuedAction = Action.Overhead_RegularWithCooldown;
				bAddCooldownToCurrentAttack = true;
				EnterQueuedWithDefaultParameters();
				SendClientInstruction(12, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RunTarget.X, v2RunTarget.Y, iOverheadJumpEnd, xOwner.byAnimationDirection);
			}
			else if(enAction == Action.Overhead_RegularWithCooldown_RunFirst_ActionOnly)
			{
				bRunHasLocked = false;
				enCurrentAction = Action.RunFast;
				enQueuedAction = Action.Overhead_RegularWithCooldown;
				bAddCooldownToCurrentAttack = true;
				fForceActionAtDistance = 100;
				v2RunTarget = Microsoft.Xna.Framework.Vector2.Zero;
				SendClientInstruction(14);
			}
			else if(enAction == Action.Overhead_InstaOppositeDirection)
			{
				// The InstaOppositeDirection variants queue a plain Overhead and record their
				// origin only in enFromAction. This is how they are told apart from a regular
				// overhead.
				enQueuedAction = Action.Overhead;
				enFromAction = Action.Overhead_InstaOppositeDirection;
				EnterQueuedWithDefaultParameters();
				SendClientInstruction(15, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RunTarget.X, v2RunTarget.Y, iOverheadJumpEnd, xOwner.byAnimationDirection);
			}
			else if(enAction == Action.Overhead_InstaOppositeDirection_WithCooldown)
			{
				enQueuedAction = Action.Overhead;
				enFromAction = Action.Overhead_InstaOppositeDirection;
				bAddCooldownToCurrentAttack = true;
				EnterQueuedWithDefaultParameters();
				SendClientInstruction(16, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RunTarget.X, v2RunTarget.Y, iOverheadJumpEnd, xOwner.byAnimationDirection);
			}
			else if(enAction == Action.Overhead_QuadrupleOppositeDirection_DONTUSE)
			{
				enQueuedAction = Action.Overhead;
				enFromAction = Action.Overhead_QuadrupleOppositeDirection_DONTUSE;
				iActionState = 0;
				EnterQueuedWithDefaultParameters();
			}
			else if(enAction == Action.Overhead_QuadrupleOppositeDirection_WithCooldown_DONTUSE)
			{
				enQueuedAction = Action.Overhead;
				enFromAction = Action.Overhead_QuadrupleOppositeDirection_WithCooldown_DONTUSE;
				iActionState = 0;
				EnterQueuedWithDefaultParameters();
			}
			else if(enAction == Action.SmashBall_Impromptu)
			{
				enQueuedAction = Action.SmashBall_Impromptu;
				// Each smash-ball action draws a seed below 10000 for randSmash and reserves a
				// block of 20 IDs from the shared spell ID pool. PrimeSmashBall hands these IDs
				// out one by one through iSmashBallIDStart++. The seed and the block start are
				// both sent to clients.
				iRandSmashSeed = (ushort)SoG.CAS.RandomInLogic.Next(10000);
				iSmashBallIDStart = SoG.ISpellInstance.iIDPool;
				SoG.ISpellInstance.iIDPool += 20;
				EnterQueued();
				SendClientInstruction(17, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, iRandSmashSeed, xOwner.xRenderComponent.iActiveAnimation, iSmashBallIDStart);
			}
			else if(enAction == Action.SmashBall_Impromptu_Fire)
			{
				enQueuedAction = Action.SmashBall_Impromptu;
				enFromAction = Action.SmashBall_Impromptu_Fire;
				iRandSmashSeed = (ushort)SoG.CAS.RandomInLogic.Next(10000);
				iSmashBallIDStart = SoG.ISpellInstance.iIDPool;
				SoG.ISpellInstance.iIDPool += 20;
				EnterQueued();
				SendClientInstruction(18, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, iRandSmashSeed, xOwner.xRenderComponent.iActiveAnimation, iSmashBallIDStart);
			}
			else if(enAction == Action.SmashBall_Impromptu_WithCooldown)
			{
				enCurrentAction = Action.RunFast;
				enQueuedAction = Action.SmashBall_Impromptu;
				iRandSmashSeed = (ushort)SoG.CAS.RandomInLogic.Next(10000);
				iSmashBallIDStart = SoG.ISpellInstance.iIDPool;
				SoG.ISpellInstance.iIDPool += 20;
				EnterQueued();
				bAddCooldownToCurrentAttack = true;
				SendClientInstruction(19, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, iRandSmashSeed, xOwner.xRenderComponent.iActiveAnimation, iSmashBallIDStart);
			}
			else if(enAction == Action.WeaponThrow_Startup)
			{
				enQueuedAction = Action.WeaponThrow_Startup;
				EnterQueued();
				// Here the IDs are reserved after EnterQueued, but still before the instruction
				// that carries them is sent.
				iSmashBallIDStart = SoG.ISpellInstance.iIDPool;
				SoG.ISpellInstance.iIDPool += 20;
				SendClientInstruction(20, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, xOwner.xRenderComponent.iActiveAnimation, iSmashBallIDStart);
			}
			else if(enAction == Action.Whirlslash)
			{
				enQueuedAction = Action.Whirlslash;
				EnterQueued();
				SendClientInstruction(21, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
			}
			else if(enAction== Action.WhirlslashWithCooldown)
			{
				enQueuedAction = Action.Whirlslash;
				bAddCooldownToCurrentAttack = true;
				EnterQueued();
				SendClientInstruction(22, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
			}
			else if(enAction == Action.Overhead_SuperCharged)
			{
				enQueuedAction = Action.Overhead_SuperCharged;
				EnterQueued();
				// Overhead_SuperCharged goes straight to EnterQueued, so v2RunTarget is not
				// recomputed. The DoneInPlace variants go through the default-parameter path to
				// get their 4-unit offset.
				SendClientInstruction(23, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
			}
			else if(enAction == Action.Overhead_SuperCharged_DoneInPlace)
			{
				enQueuedAction = Action.Overhead_SuperCharged_DoneInPlace;
				EnterQueuedWithDefaultParameters();
				SendClientInstruction(24, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, xOwner.xRenderComponent.iActiveAnimation);
			}
			else if(enAction == Action.Overhead_SuperCharged_WithCooldown)
			{
				enQueuedAction = Action.Overhead_SuperCharged;
				bAddCooldownToCurrentAttack = true;
				EnterQueued();
				SendClientInstruction(25, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, xOwner.xRenderComponent.iActiveAnimation);
			}
			else if(enAction == Action.Overhead_SuperCharged_DoneInPlace_WithCooldown)
			{
				enQueuedAction = Action.Overhead_SuperCharged_DoneInPlace;
				EnterQueuedWithDefaultParameters();
				bAddCooldownToCurrentAttack = true;
				SendClientInstruction(26, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, xOwner.xRenderComponent.iActiveAnimation);
			}
			else if(enAction == Action.SmashBall_SideFiesta)
			{
				// SideFiesta and Electric_A each reserve a block of 100 IDs and run to a fixed
				// point. Because the destination is fixed, only the seed and the ID start are
				// sent. SideFiesta also turns off the Movement collider group.
				bRunHasLocked = true;
				enCurrentAction = Action.RunFast;
				enQueuedAction = Action.SmashBall_SideFiesta;
				iRandSmashSeed = (ushort)SoG.CAS.RandomInLogic.Next(10000);
				iSmashBallIDStart = SoG.ISpellInstance.iIDPool;
				SoG.ISpellInstance.iIDPool += 100;
				v2RunTarget = new Microsoft.Xna.Framework.Vector2(1167, 277);
				SendClientInstruction(27, iRandSmashSeed, iSmashBallIDStart);
				xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Movement);
			}
			else if(enAction == Action.SmashBall_Electric_A)
			{
				bRunHasLocked = true;
				enCurrentAction = Action.RunFast;
				enQueuedAction = Action.SmashBall_Electric_A;
				iRandSmashSeed = (ushort)SoG.CAS.RandomInLogic.Next(10000);
				iSmashBallIDStart = SoG.ISpellInstance.iIDPool;
				SoG.ISpellInstance.iIDPool += 100;
				v2RunTarget = new Microsoft.Xna.Framework.Vector2(891, 280);
				SendClientInstruction(28, iRandSmashSeed, iSmashBallIDStart);
			}
			else if(enAction == Action.Whirlslash_Pattern_RandomFromRightMid || enAction == Action.Whirlslash_Pattern_RandomFromRightMidElectric
				|| enAction == Action.Whirlslash_Pattern_RandomFromRightMidElectricWithCooldown || enAction == Action.Whirlslash_Pattern_RandomFromRightMidWithCooldown)
			{
				bRunHasLocked = true;
				enCurrentAction = Action.RunFast;
				enQueuedAction = Action.Whirlslash_Pattern;

				// byInstru tells clients which of the four variants was picked: 0 plain, 1
				// electric, 2 electric with cooldown, 3 plain with cooldown. The cooldown variants
				// are folded into their base action, so enFromAction ends up holding one of just
				// two values.
				byte byInstru = 0;

				if(enAction == Action.Whirlslash_Pattern_RandomFromRightMid)
				{
					byInstru = 0;
				}
				else if(enAction == Action.Whirlslash_Pattern_RandomFromRightMidElectric)
				{
					byInstru = 1;
				}
				else if(enAction == Action.Whirlslash_Pattern_RandomFromRightMidElectricWithCooldown)
				{
					enAction = Action.Whirlslash_Pattern_RandomFromRightMidElectric;
					bAddCooldownToCurrentAttack = true;
					byInstru = 2;
				}
				else if(enAction == Action.Whirlslash_Pattern_RandomFromRightMidWithCooldown)
				{
					enAction = Action.Whirlslash_Pattern_RandomFromRightMid;
					bAddCooldownToCurrentAttack = true;
					byInstru = 3;
				}

				enFromAction = enAction;
				iPatternSpinCounter = 0;
				// A random 0 or 1 picks ZigZagUp or ZigZagDown, and the choice is sent with
				// byInstru. The pattern runs from v2PatternSpinSource, which is also the run
				// target, toward v2PatternSpinTarget.
				int iDirection = SoG.CAS.RandomInLogic.Next(2);
				sSubAction = "ZigZagUp";
				if(iDirection == 1)
				{
					sSubAction = "ZigZagDown";
				}

				v2RunTarget = new Microsoft.Xna.Framework.Vector2(1128, 281);
				v2PatternSpinSource = v2RunTarget;
				v2PatternSpinTarget = new Microsoft.Xna.Framework.Vector2(683, 277);
				SendClientInstruction(29, byInstru, iDirection);
				xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Movement);
			}
			else
			{
				EnterQueued();
			}

			if(enCurrentAction == Action.RunFast)
			{
				// Cleared whenever this call leaves the boss in RunFast, so the flag starts fresh
				// for each new fast run.
				bPlayedFastRunBerserkSound = false;
			}

			FadeInTargetIndicator();
		}
		
		/// <summary>
		/// Computes v2RunTarget for the actions that need a destination, then always ends in
		/// EnterQueued. For Overhead, the landing point is 26 units above or below the target, or
		/// 30 units to either side, chosen by GetApproachDirection. For example, direction 1 with
		/// the target at (500,300) gives (470,300).
		/// </summary>
		private void EnterQueuedWithDefaultParameters()
		{
			if(enQueuedAction == Action.Overhead || enQueuedAction == Action.Overhead_RegularWithCooldown)
			{
				// The take-off point is recorded before the landing target is computed.
				v2OverheadStart = xOwner.xTransform.v2Pos;

				byte byApproachDirection = GetApproachDirection();
				if(byApproachDirection == 0)
				{
					v2RunTarget = xPlayerLockedOnto.xTransform.v2Pos + new Microsoft.Xna.Framework.Vector2(0, 26);
				}
				else if(byApproachDirection == 1)
				{
					v2RunTarget = xPlayerLockedOnto.xTransform.v2Pos + new Microsoft.Xna.Framework.Vector2(-30, 0);
				}
				else if(byApproachDirection == 2)
				{
					v2RunTarget = xPlayerLockedOnto.xTransform.v2Pos + new Microsoft.Xna.Framework.Vector2(0, -26);
				}
				else
				{
					v2RunTarget = xPlayerLockedOnto.xTransform.v2Pos + new Microsoft.Xna.Framework.Vector2(30, 0);
				}
			}
			else if(enQueuedAction == Action.SmashBall_SideFiesta)
			{
			}
			else if(enQueuedAction == Action.Overhead_SuperCharged_DoneInPlace)
			{
				// The in-place target is only 4 units away: +4 in X when the boss's X is below
				// 892, otherwise -4. EnterQueued uses the sign of that offset to choose animation
				// 151 or 153.
				if(xOwner.xTransform.v2Pos.X < 892)
				{
					v2RunTarget = xOwner.xTransform.v2Pos + new Microsoft.Xna.Framework.Vector2(4, 0);
				}
				else
				{
					v2RunTarget = xOwner.xTransform.v2Pos + new Microsoft.Xna.Framework.Vector2(-4, 0);
				}
			}

			EnterQueued();
		}

		/// <summary>
		/// Clears the force-action timer, the distance and iCounter. It then starts the animation
		/// for enQueuedAction and finally makes that action current. Directional attacks use a base
		/// animation ID plus GetApproachDirection; for example, AttackB with direction 2 gives 42.
		/// </summary>
		private void EnterQueued()
		{
			iForceActionIn = 0;
			fForceActionAtDistance = 0;
			iCounter = 0;
			byte byAnimDirection = GetApproachDirection();
			if(enQueuedAction == Action.AttackA)
			{
				xOwner.xRenderComponent.SwitchAnimation((UInt16)(20 + byAnimDirection));
			}
			else if(enQueuedAction == Action.AttackB)
			{
				// lunge and swipe
				xOwner.xRenderComponent.SwitchAnimation((UInt16)(40 + byAnimDirection));
			}
			else if(enQueuedAction == Action.AttackC)
			{
				// charge up and then piercing lunge. move slightly as well
				xOwner.xRenderComponent.SwitchAnimation((UInt16)(500 + byAnimDirection));
				iActionLoopCounter = 0;
			}
			else if(enQueuedAction == Action.Overhead)
			{
				xOwner.xRenderComponent.SwitchAnimation((UInt16)(60 + byAnimDirection));
				// The jump lasts 28 plus iWorstNetworkDelay, so a larger delay gives a longer
				// jump. The caller sends this value to clients.
				iOverheadJumpEnd = 28 + iWorstNetworkDelay;
				iOverheadJumpProgress = 0;
			}
			else if(enQueuedAction == Action.Overhead_RegularWithCooldown)
			{
				xOwner.xRenderComponent.SwitchAnimation((UInt16)(158 + byAnimDirection));
				iOverheadJumpEnd = 28 + iWorstNetworkDelay;
				iOverheadJumpProgress = 0;
			}
			else if(enQueuedAction == Action.Whirlslash)
			{
				bSpinSlowingDown = false;
				v2RandMoveDir = Vector2.Zero;
				if(xPlayerLockedOnto.xTransform.v2Pos.X > xOwner.xTransform.v2Pos.X)
				{
					xOwner.xRenderComponent.SwitchAnimation(81);
				}
				else
				{
					xOwner.xRenderComponent.SwitchAnimation(83);
				}
			}
			else if(enQueuedAction == Action.Whirlslash_Pattern)
			{
				bSpinSlowingDown = false;
				v2RandMoveDir = Vector2.Zero;
				xOwner.xRenderComponent.SwitchAnimation(83);
				// Only the electric whirlslash adds the lightning effect and sound. The electric
				// cooldown variant was already folded into this value in EnterNextAction.
				if(enFromAction == Action.Whirlslash_Pattern_RandomFromRightMidElectric)
				{
					SoG.Program.game._EffectMaster_AddEffect(
							new SoG.SortedAnimated(xOwner.xTransform.v2Pos,
							SoG.SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_GauntletLightningStrike,
							SoG.RenderMaster.SubRenderLayer.Unregistered,
							SoG.Level.WorldRegion.NotLoaded));
					SoG.Program.game.xSoundSystem.PlayCue("Dalbedex_LightningStrike", xOwner.xTransform.v2Pos);
				}
			}
			else if(enQueuedAction == Action.SmashBall_Impromptu)
			{
				if(xPlayerLockedOnto.xTransform.v2Pos.X > xOwner.xTransform.v2Pos.X)
				{
					xOwner.xRenderComponent.SwitchAnimation(121);
				}
				else
				{
					xOwner.xRenderComponent.SwitchAnimation(123);
				}
			}
			else if(enQueuedAction == Action.SmashBall_SideFiesta)
			{
				xOwner.xRenderComponent.SwitchAnimation(3);
				// randSmash is reseeded from iRandSmashSeed, so the sequence drawn from it matches
				// any peer given the same seed.
				randSmash = new Random(iRandSmashSeed);
				iActionState = 0;
				iCounter = 0;
			}
			else if(enQueuedAction == Action.SmashBall_Electric_A)
			{
				if(xOwner.byAnimationDirection == 1)
				{
					xOwner.xRenderComponent.SwitchAnimation(1);
				}
				else //left
				{
					xOwner.xRenderComponent.SwitchAnimation(3);
				}
				randSmash = new Random(iRandSmashSeed);
				iActionState = 0;
				iActionLoopCounter = 0;
				iCounter = 0;
			}
			else if(enQueuedAction == Action.WeaponThrow_Startup)
			{
				if(xPlayerLockedOnto.xTransform.v2Pos.X > xOwner.xTransform.v2Pos.X)
				{
					xOwner.xRenderComponent.SwitchAnimation(201);
				}
				else
				{
					xOwner.xRenderComponent.SwitchAnimation(203);
				}
			}
			else if(enQueuedAction == Action.WeaponThrow_WeaponThrown_GoingForPickup)
			{
				if(xThrownWeapon != null)
				{
					// The thrown weapon is destroyed and the queue is switched to
					// SmashBall_Impromptu. The assignment at the end of this method then makes
					// SmashBall_Impromptu the current action, not the pickup action.
					xThrownWeapon.bToBeDestroyed = true;
				}
				xThrownWeapon = null;
				if(xOwner.byAnimationDirection == 1)
				{
					xOwner.xRenderComponent.SwitchAnimation(125);
				}
				else
				{
					xOwner.xRenderComponent.SwitchAnimation(127);
				}
				enQueuedAction = Action.SmashBall_Impromptu;
				SendClientInstruction(38);
			}
			else if(enQueuedAction == Action.WeaponThrow_WeaponThrown_GoingForCallback)
			{
				// get going for callback
				if(xThrownWeapon.xTransform.v2Pos.X > xOwner.xTransform.v2Pos.X)
				{
					xOwner.xRenderComponent.SwitchAnimation(209);
				}
				else
				{
					xOwner.xRenderComponent.SwitchAnimation(211);
				}

				iCounter = 0;

				// prime orbit
				int iOrbitTrajectories = 8;
				float fReductionEach = MathHelper.TwoPi / iOrbitTrajectories;

				SoG.CAS.SoundSystem.PlayInterfaceCue("DalbedexPlotting");
				for(int i = 0; i < iOrbitTrajectories; i++)
				{
					// Eight balls are placed at radius 25 around the boss, one in each 45° sector
					// with a random offset inside it. Ball i lies between i·π/4 and (i+1)·π/4.
					float fAngle = fReductionEach * i + (float)randSmash.NextDouble() * fReductionEach;
					Vector2 v2Source = SoG.Utility.RadiansToVector2(fAngle);
					PrimeSmashBall(xOwner.xTransform.v2Pos + v2Source * 25);
				}
			}
			else if(enQueuedAction == Action.Overhead_SuperCharged)
			{
				iCounter = 0;
				SoG.Program.game._EffectMaster_AddEffect(
						new SoG.SortedAnimated(xOwner.xTransform.v2Pos,
						SoG.SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_GauntletLightningStrike,
						SoG.RenderMaster.SubRenderLayer.Unregistered,
						SoG.Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = -4;
				SoG.Program.game.xSoundSystem.PlayCue("Dalbedex_LightningStrike", xOwner.xTransform.v2Pos);
			}
			else if(enQueuedAction == Action.Overhead_SuperCharged_DoneInPlace)
			{
				// instantly jump into the air
				v2OverheadStart = xOwner.xTransform.v2Pos;
				enCurrentAction = Action.Overhead;
				enFromAction = Action.Overhead_SuperCharged;
				iCounter = 0;
				if(v2RunTarget.X > xOwner.xTransform.v2Pos.X)
				{
					xOwner.xRenderComponent.SwitchAnimation(151);
				}
				else
				{
					xOwner.xRenderComponent.SwitchAnimation(153);
				}
			}
			else if(enQueuedAction == Action.GameOverSequence)
			{
				// Faces the local player specifically, not xPlayerLockedOnto.
				if(xOwner.xTransform.v2Pos.X < SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos.X)
				{
					xOwner.xRenderComponent.SwitchAnimation(1);
				}
				else
				{
					xOwner.xRenderComponent.SwitchAnimation(3);
				}
				iCounter = 0;
			}
			else if(enQueuedAction == Action.DeadSmash)
			{
				if(xGlowWatcher != null)
				{
					xGlowWatcher.bToBeDestroyed = true;
				}
				xOwner.xRenderComponent.SwitchAnimation(3);
				iCounter = 0;
			}

			// Every branch reaches this line, so after the call enCurrentAction always equals
			// enQueuedAction, including any change made above.
			enCurrentAction = enQueuedAction;
		}
		
		public void PrimeSmashBall(Vector2 v2Position)
		{
			// Aims the ball outward from the boss through v2Position, which is how the orbit ring
			// sends balls away from the centre.
			PrimeSmashBall(v2Position, SoG.Utility.Normalize(v2Position - xOwner.xTransform.v2Pos));
		}
		public void PrimeSmashBall(Vector2 v2Position, Vector2 v2Direction)
		{
			SoG.Game1 game = SoG.Program.game;
			// Each ball takes the next ID from the block reserved in EnterNextAction. It is then
			// set up and held in lxSmashBallsWaiting.
			SoG._EnemySpells_DalbedexSmashBall enBall = (SoG._EnemySpells_DalbedexSmashBall)game
				._EntityMaster_AddSpellInstance(
					iSmashBallIDStart++, SoG.SpellCodex.SpellTypes._EnemySpells_DalbedexSmashBall, xOwner, v2Position, false, new float[]{});
			enBall.v2Direction = v2Direction;
			enBall.Setup();
			lxSmashBallsWaiting.Add(enBall);
			if(enCurrentAction == Action.SmashBall_SideFiesta)
			{
				// SideFiesta balls get a fixed recDontDestroyInside rectangle, and fire-variant
				// balls are set burning. All balls share the fixed stats below.
				enBall.recDontDestroyInside = new Microsoft.Xna.Framework.Rectangle(1007, 183, 239, 194);
			}
			if(enFromAction == Action.SmashBall_Impromptu_Fire)
			{
				enBall.bBurning = true;
			}

			enBall.xAttackPhaseEnemy.xStats.iBaseDamage = 140;
			enBall.xAttackPhaseEnemy.xStats.fStrengthVersusShields = 0.8f;
			enBall.xAttackPhaseEnemy.xStats.bKnockBackOwner = false;
			enBall.xAttackPhaseEnemy.xStats.bIsProjectile = true;
			enBall.xAttackPhaseEnemy.xStats.fKnockBack = 18;
			enBall.xAttackPhaseEnemy.xStats.fKnockBackOnPerfectGuard = 10;
			enBall.xAttackPhaseEnemy.xStats.enKnockbackShieldRedistribution = SoG.AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
			enBall.xAttackPhaseEnemy.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllButPerfectGuard;
		}

		public byte GetApproachDirection()
		{
			// Snaps the normalized vector from the boss to the target onto the nearest animation
			// direction byte. The result drives animation offsets and the overhead landing side.
			// Requires a non-null target.
			return SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(
				SoG.Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos));
		}

		public void UpdateTarget()
		{
			// Picks a random player using RandomInLogic and falls back to the local player when
			// none is returned. The player's server number goes out with code 2 so clients lock
			// onto the same entity.
			SoG.PlayerView xPlayer = SoG.Program.game._Players_GetRandomPlayer(false, SoG.CAS.RandomInLogic);
			if(xPlayer == null)
			{
				xPlayer = SoG.CAS.LocalPlayer;
			}
			xPlayerLockedOnto = xPlayer.xEntity;
			SendClientInstruction(2, xPlayer.xEntity.byPlayerNumberOnServer);
		}

		public void HitWhileInBerserk(int iDamage)
		{
			// Accumulates berserk damage and shrinks the HP floor by 1% per hit while it is above
			// 0.1. It then advances the HP-bar crack stage, and finally flags death at 10 HP or
			// less.
			iDamageTakenDuringBerserk += iDamage;
			int iCracks = 5;
			// Integer division sets the step. For example, iHPAtBerserk 1003 gives a step of 200,
			// so the thresholds fall at 1000, 800, 600, 400 and 200.
			int iWhereTheCracksSpawnAt = iHPAtBerserk / iCracks;
			int iCurrentHP = xOwner.xBaseStats.iHP;
			if(xOwner.xBaseStats.fHPCantGoBelow > 0.1f)
			{
				xOwner.xBaseStats.fHPCantGoBelow *= 0.99f;
			}

			// This cast assumes the owner is a Boss with a DalbedexBossHPRenderComponent. Any other
			// owner gives null here, and the first access fails.
			SoG.DalbedexBossHPRenderComponent xHPComponent = (xOwner as SoG.Boss).xHPRenderComponent as SoG.DalbedexBossHPRenderComponent;

			// The checks run in sequence, and each one needs the previous stage. One large hit can
			// therefore pass several stages in a single call: HP 750 with a step of 200 moves the
			// crack state from 0 through 1 to 2.
			if(iCurrentHP < iWhereTheCracksSpawnAt * 5 && xHPComponent.iCrackState == 0)
			{
				xHPComponent.iCrackState = 1;
				xHPComponent.SpawnCrackEffects(new Microsoft.Xna.Framework.Vector2(182, 11));
			}
			if(iCurrentHP < iWhereTheCracksSpawnAt * 4 && xHPComponent.iCrackState == 1)
			{
				xHPComponent.iCrackState = 2;
				xHPComponent.SpawnCrackEffects(new Microsoft.Xna.Framework.Vector2(91, 11));
			}
			if(iCurrentHP < iWhereTheCracksSpawnAt * 3 && xHPComponent.iCrackState == 2)
			{
				xHPComponent.iCrackState = 3;
				xHPComponent.SpawnCrackEffects(new Microsoft.Xna.Framework.Vector2(55, 11));
			}
			if(iCurrentHP < iWhereTheCracksSpawnAt * 2 && xHPComponent.iCrackState == 3)
			{
				xHPComponent.iCrackState = 4;
				xHPComponent.SpawnCrackEffects(new Microsoft.Xna.Framework.Vector2(138, 12));
			}
			if(iCurrentHP < iWhereTheCracksSpawnAt && xHPComponent.iCrackState == 4)
			{
				xHPComponent.iCrackState = 5;
				xHPComponent.SpawnCrackEffects(new Microsoft.Xna.Framework.Vector2(199, 11));
			}
			// Reads HP fresh and only sets the flag. The death itself happens at the next
			// EnterNextAction.
			if(xOwner.xBaseStats.iHP <= 10)
			{
				bGoDieNextBreak = true;
			}
		}
	}
}

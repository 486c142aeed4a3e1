/*
 * Applies one numbered instruction from the server to the boss AI's state. InstructionsFromServer
 * picks a branch by ID and reads that branch's float parameters by position. It then sets the
 * current and queued action, run targets, transform, animation and attack flags that the rest of
 * the partial class acts on. Some IDs only queue an attack behind a run, while others snap the
 * boss to a sent position and start the attack at once. After the branch, shared tail steps reset
 * the fast-run sound flag and, for IDs 5 to 30, set the client delay and fade in the target
 * indicator.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Lidgren.Network;
using Steamworks;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
	public partial class DalbedexBattleAI : EnemyBehaviour
	{

		/// <summary>
		/// afParams is indexed directly with no length check, so each ID needs at least as many
		/// values as its branch reads; ID 11, for example, reads six. An ID with no branch, such as
		/// 50, changes only fForceActionAtDistance and possibly bPlayedFastRunBerserkSound.
		/// </summary>
		public override void InstructionsFromServer( byte byInstructionID, params float[] afParams )
		{
			// Only IDs 5, 7, 9, 13 and 14 set this to true, so those five are the only ones in the
			// 5 to 30 range that skip the delay step at the end.
			bool bDalbedexIsDoingAttackAsClient = false;
			// Reset on every call, so the value of 100 set by IDs 13 and 14 is cleared by
			// whichever instruction arrives next.
			fForceActionAtDistance = 0;

			if ( byInstructionID == 0 )
			{
				// The position from parameters 2 and 3 is applied before Kill, so the kill happens
				// at the sent position; parameters 0 and 1 are passed to Kill as a separate
				// vector.
				xOwner.xTransform.SetBoth( new Vector2( afParams[2], afParams[3] ) );
				Kill( new Vector2( afParams[0], afParams[1] ) );
			}
			else if ( byInstructionID == 1 )
			{
				// The float is truncated toward zero by the cast, so 4.9 becomes 4.
				SetWorstClientDelay( (int)afParams[0] );
			}
			else if ( byInstructionID == 2 )
			{
				byte byPlayerNumber = (byte)afParams[0];

				// Parameter 0 is cast to byte to look up a player. If no view is found, the local
				// player is used, so xPlayerLockedOnto is never left holding a lookup miss.
				PlayerView pvLockedOnto = Program.game._Player_GetPlayerViewByNumber( byPlayerNumber, true );

				if ( pvLockedOnto == null )
				{
					pvLockedOnto = CAS.LocalPlayer;
				}

				xPlayerLockedOnto = pvLockedOnto.xEntity;
			}
			// BOSS ENTRANCE SEQUENCE 
			else if ( byInstructionID == 3 )
			{
				iCounter = 0;
				enCurrentAction = DalbedexBattleAI.Action.Run;
				enQueuedAction = DalbedexBattleAI.Action.GameOverSequence;
				bRunHasLocked = true;

				// The X position picks the run target; at X = 800 the target is (739, 279), and at
				// X = 886 or more it is (1070, 279).
				if (xOwner.xTransform.v2Pos.X < 886)
				{
					v2RunTarget = new Vector2(739, 279);
				} else
				{
					v2RunTarget = new Vector2(1070, 279);
				}
			}
			// DEAD SCENE SEQUENCE
			else if ( byInstructionID == 4 )
			{
				// Queues DeadSmash behind a locked fast run to a fixed point, with the counter
				// reset so the run starts fresh.
				iCounter = 0;
				enQueuedAction = DalbedexBattleAI.Action.DeadSmash;
				enCurrentAction = DalbedexBattleAI.Action.RunFast;
				v2RunTarget = new Vector2( 1156, 277 );
				bRunHasLocked = true;
			}

			// Attack A
			else if ( byInstructionID == 5 )
			{
				// Server-side variants (5, 7, 9, 13, 14) only queue the attack behind a run with a
				// zero target; they set bDalbedexIsDoingAttackAsClient so the trailing delay step is
				// skipped.
				iCounter = 0;
				// SERVER
				bRunHasLocked = false;	// Even though he's locked in now, we want to lock in again
				enCurrentAction = DalbedexBattleAI.Action.Run;
				enQueuedAction = DalbedexBattleAI.Action.AttackA;
				v2RunTarget = Vector2.Zero;

				byAttackDirectionLock = 4;	// Look at the Dalbedex sheet and you'll see where this is used

				bDalbedexIsDoingAttackAsClient = true;
			}
			else if ( byInstructionID == 6 )
			{
				iCounter = 0;
				// CLIENT
				enCurrentAction = DalbedexBattleAI.Action.AttackA;
				v2RandMoveDir = Vector2.Zero;
				iCounter = 0;
				xOwner.xTransform.SetBoth( new Vector2( afParams[0], afParams[1] ) );
				xOwner.xRenderComponent.SwitchAnimation( (ushort)( 20 + (byte)afParams[2] ) );
			}

			// Attack B
			else if ( byInstructionID == 7 )
			{
				iCounter = 0;
				// SERVER
				bRunHasLocked = false;	// Even though he's locked in now, we want to lock in again
				enCurrentAction = DalbedexBattleAI.Action.RunFast;
				enQueuedAction = DalbedexBattleAI.Action.AttackB;
				v2RunTarget = Vector2.Zero;
				bDalbedexIsDoingAttackAsClient = true;
			}
			else if ( byInstructionID == 8 )
			{
				iCounter = 0;
				// CLIENT
				enCurrentAction = DalbedexBattleAI.Action.AttackB;
				v2RandMoveDir = Vector2.Zero;
				iCounter = 0;
				xOwner.xTransform.SetBoth( new Vector2( afParams[0], afParams[1] ) );
				xOwner.xRenderComponent.SwitchAnimation( (ushort)( 40 + (byte)afParams[2] ) );
			}

			// Attack C
			else if ( byInstructionID == 9 )
			{
				iCounter = 0;
				// The spin target is cleared as well, so AttackC begins without a leftover target
				// from an earlier spin.
				v2SpinTarget = Vector2.Zero;
				// SERVER
				bRunHasLocked = false;	// Even though he's locked in now, we want to lock in again
				enCurrentAction = DalbedexBattleAI.Action.RunFast;
				enQueuedAction = DalbedexBattleAI.Action.AttackC;
				v2RunTarget = Vector2.Zero;
				bDalbedexIsDoingAttackAsClient = true;
			}
			else if ( byInstructionID == 10 )
			{
				iCounter = 0;
				v2SpinTarget = Vector2.Zero;
				v2RandMoveDir = Vector2.Zero;
				// SERVER
				enCurrentAction = DalbedexBattleAI.Action.AttackC;
				iCounter = 0;
				xOwner.xTransform.SetBoth( new Vector2( afParams[0], afParams[1] ) );
				xOwner.xRenderComponent.SwitchAnimation( (ushort)( 500 + (byte)afParams[2] ) );
				iActionLoopCounter = 0;
			}

			// Attack D
			else if ( byInstructionID == 11 )
			{
				iCounter = 0;
				// CLIENT and server
				enFromAction = DalbedexBattleAI.Action.Chillin;
				enCurrentAction = Action.Overhead;
				bAddCooldownToCurrentAttack = false;
				xOwner.xTransform.SetBoth( new Vector2( afParams[0], afParams[1] ) );
				v2OverheadStart = xOwner.xTransform.v2Pos;
				v2RunTarget = new Vector2( afParams[2], afParams[3] );
				iOverheadJumpEnd = (int)afParams[4];
				iOverheadJumpProgress = 0;
				xOwner.xRenderComponent.SwitchAnimation( (ushort)( 60 + (byte)afParams[5] ) );
			}

			// Attack E
			else if ( byInstructionID == 12 )
			{
				iCounter = 0;
				// CLIENT and server
				enFromAction = DalbedexBattleAI.Action.Chillin;
				// This differs from ID 11 in the action, the cooldown flag and the animation base
				// of 158.
				enCurrentAction = Action.Overhead_RegularWithCooldown;
				bAddCooldownToCurrentAttack = true;
				xOwner.xTransform.SetBoth( new Vector2( afParams[0], afParams[1] ) );
				v2OverheadStart = xOwner.xTransform.v2Pos;
				v2RunTarget = new Vector2( afParams[2], afParams[3] );
				iOverheadJumpEnd = (int)afParams[4];
				iOverheadJumpProgress = 0;
				xOwner.xRenderComponent.SwitchAnimation( (ushort)( 158 + (byte)afParams[5] ) );
			}

			// Attack D - With RunFast
			else if ( byInstructionID == 13 )
			{
				iCounter = 0;
				// SERVER
				bRunHasLocked = false;	// Even though he's locked in now, we want to lock in again
				enCurrentAction = DalbedexBattleAI.Action.RunFast;
				enQueuedAction = DalbedexBattleAI.Action.Overhead;
				bAddCooldownToCurrentAttack = false;
				// Set after the reset at the top of the method, so the value of 100 lasts until
				// the next instruction arrives.
				fForceActionAtDistance = 100;
				v2RunTarget = Vector2.Zero;
				bDalbedexIsDoingAttackAsClient = true;
			}

			// Attack E - With RunFast
			else if ( byInstructionID == 14 )
			{
				iCounter = 0;
				// SERVER
				bRunHasLocked = false;	// Even though he's locked in now, we want to lock in again
				enCurrentAction = DalbedexBattleAI.Action.RunFast;
				enQueuedAction = DalbedexBattleAI.Action.Overhead_RegularWithCooldown;
				bAddCooldownToCurrentAttack = true;
				fForceActionAtDistance = 100;
				v2RunTarget = Vector2.Zero;
				bDalbedexIsDoingAttackAsClient = true;
			}

			// Attack D - INSTA TURN AROUND
			else if ( byInstructionID == 15 )
			{
				iCounter = 0;
				// CLIENT and server
				enCurrentAction = Action.Overhead;
				enFromAction = Action.Overhead_InstaOppositeDirection;
				bAddCooldownToCurrentAttack = false;
				v2OverheadStart = xOwner.xTransform.v2Pos;
				v2RunTarget = new Vector2(afParams[2], afParams[3]);
				iOverheadJumpEnd = (int)afParams[4];
				iOverheadJumpProgress = 0;
				xOwner.xRenderComponent.SwitchAnimation((ushort)(60 + (byte)afParams[5]));
			}

			// Attack E - INSTA TURN AROUND
			else if ( byInstructionID == 16 )
			{
				iCounter = 0;
				// CLIENT and server
				enCurrentAction = Action.Overhead;
				enFromAction = Action.Overhead_InstaOppositeDirection;
				bAddCooldownToCurrentAttack = true;
				v2OverheadStart = xOwner.xTransform.v2Pos;
				v2RunTarget = new Vector2(afParams[2], afParams[3]);
				iOverheadJumpEnd = (int)afParams[4];
				iOverheadJumpProgress = 0;
				xOwner.xRenderComponent.SwitchAnimation((ushort)(60 + (byte)afParams[5]));
			}

			// Attack F - IMPROMPTO
			else if ( byInstructionID == 17 )
			{
				iCounter = 0;
				// Parameters: 0 and 1 give the position, 2 the smash seed, 3 the exact animation
				// ID with no base added, and 4 the first smash-ball ID. enFromAction is left as it
				// was, unlike ID 18.
				enCurrentAction = Action.SmashBall_Impromptu;
				bAddCooldownToCurrentAttack = false;
				xOwner.xTransform.SetBoth( new Vector2( afParams[0], afParams[1] ) );
				iRandSmashSeed = (ushort)afParams[2];
				xOwner.xRenderComponent.SwitchAnimation( (ushort)afParams[3] );
				iSmashBallIDStart = (ushort)afParams[4];;
			}

			// Attack F - IMPROMPTO - FIRE
			else if ( byInstructionID == 18 )
			{
				iCounter = 0;
				enCurrentAction = Action.SmashBall_Impromptu;
				// Marks the impromptu smash as the fire variant through enFromAction; otherwise
				// this matches ID 17.
				enFromAction = Action.SmashBall_Impromptu_Fire;
				bAddCooldownToCurrentAttack = false;
				xOwner.xTransform.SetBoth( new Vector2( afParams[0], afParams[1] ) );
				iRandSmashSeed = (ushort)afParams[2];
				xOwner.xRenderComponent.SwitchAnimation( (ushort)afParams[3] );
				iSmashBallIDStart = (ushort)afParams[4];;
			}
			// Attack G - IMPROMPTO COOLDOWN
			else if ( byInstructionID == 19 )
			{
				iCounter = 0;
				enCurrentAction = Action.SmashBall_Impromptu;
				// Same as ID 17 but with the cooldown flag set.
				bAddCooldownToCurrentAttack = true;
				xOwner.xTransform.SetBoth( new Vector2( afParams[0], afParams[1] ) );
				iRandSmashSeed = (ushort)afParams[2];
				xOwner.xRenderComponent.SwitchAnimation( (ushort)afParams[3] );
				iSmashBallIDStart = (ushort)afParams[4];;
			}

			// Attack J - WEAPON THROW
			else if ( byInstructionID == 20 )
			{
				iCounter = 0;
				enCurrentAction = DalbedexBattleAI.Action.WeaponThrow_Startup;
				// The seed is set to -1 until ID 32 supplies a real one. Parameter 2 is the
				// animation and parameter 3 the first smash-ball ID.
				iThrownWeaponRandSeed = -1;
				bAddCooldownToCurrentAttack = false;
				iSmashBallIDStart = (ushort)afParams[3];;
				xOwner.xTransform.SetBoth( new Vector2( afParams[0], afParams[1] ) );
				xOwner.xRenderComponent.SwitchAnimation( (ushort)afParams[2] );
			}

			// Attack Debugging - SPIN
			else if ( byInstructionID == 21 )
			{
				iCounter = 0;
				v2SpinTarget = Vector2.Zero;
				xOwner.xTransform.SetBoth( new Vector2( afParams[0], afParams[1] ) );
				enCurrentAction = DalbedexBattleAI.Action.Whirlslash;
				bSpinSlowingDown = false;
				bAddCooldownToCurrentAttack = false;
				v2RandMoveDir = Vector2.Zero;

				// Needs xPlayerLockedOnto to be set, as ID 2 does. Animation 81 is used when the
				// player is strictly to the right; an equal X picks 83.
				if ( xPlayerLockedOnto.xTransform.v2Pos.X > xOwner.xTransform.v2Pos.X )
					xOwner.xRenderComponent.SwitchAnimation( 81 );
				else
					xOwner.xRenderComponent.SwitchAnimation( 83 );

			}

			// Attack D - WITH SPIN
			else if ( byInstructionID == 22 )
			{
				iCounter = 0;
				v2SpinTarget = Vector2.Zero;
				xOwner.xTransform.SetBoth( new Vector2( afParams[0], afParams[1] ) );
				enCurrentAction = DalbedexBattleAI.Action.Whirlslash;
				bAddCooldownToCurrentAttack = true;
				bSpinSlowingDown = false;
				v2RandMoveDir = Vector2.Zero;

				// Same facing choice as ID 21, with the cooldown flag set.
				if ( xPlayerLockedOnto.xTransform.v2Pos.X > xOwner.xTransform.v2Pos.X )
					xOwner.xRenderComponent.SwitchAnimation( 81 );
				else
					xOwner.xRenderComponent.SwitchAnimation( 83 );
			}

			// OVERHEAD - AT CHARACTER
			else if ( byInstructionID == 23 )
			{
				iCounter = 0;
				xOwner.xTransform.SetBoth( new Vector2( afParams[0], afParams[1] ) );
				enCurrentAction = DalbedexBattleAI.Action.Overhead_SuperCharged;
				iCounter = 0;
				bAddCooldownToCurrentAttack = false;
				// The lightning effect is placed at the new position because SetBoth runs first.
				// No animation is switched here.
				SortedAnimated safLightning = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_GauntletLightningStrike, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				safLightning.xRenderComponent.fVirtualHeight = -4;
				Program.game.xSoundSystem.PlayCue( "Dalbedex_LightningStrike", xOwner.xTransform.v2Pos );
			}

			// OVERHEAD - AT CHARACTER DONE
			else if ( byInstructionID == 24 )
			{
				iCounter = 0;
				xOwner.xTransform.SetBoth( new Vector2( afParams[0], afParams[1] ) );
				v2OverheadStart = xOwner.xTransform.v2Pos;
				// Parameter 2 is the exact animation ID. enFromAction records the supercharged
				// overhead as the action this one came from.
				xOwner.xRenderComponent.SwitchAnimation( (ushort)afParams[2] );
				bAddCooldownToCurrentAttack = false;
				enCurrentAction = DalbedexBattleAI.Action.Overhead_SuperCharged_DoneInPlace;
				enFromAction = DalbedexBattleAI.Action.Overhead_SuperCharged;
				iCounter = 0;
			}

			// OVERHEAD - AT CHARACTER  (SAD)
			else if ( byInstructionID == 25 )
			{
				iCounter = 0;
				xOwner.xTransform.SetBoth( new Vector2( afParams[0], afParams[1] ) );
				// Identical to ID 23 except that the cooldown flag is true.
				bAddCooldownToCurrentAttack = true;
				enCurrentAction = DalbedexBattleAI.Action.Overhead_SuperCharged;
				iCounter = 0;
				SortedAnimated safLightning = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_GauntletLightningStrike, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				safLightning.xRenderComponent.fVirtualHeight = -4;
				Program.game.xSoundSystem.PlayCue( "Dalbedex_LightningStrike", xOwner.xTransform.v2Pos );
			}

			// OVERHEAD - AT CHARACTER DONE (SAD)
			else if ( byInstructionID == 26 )
			{
				iCounter = 0;
				xOwner.xTransform.SetBoth( new Vector2( afParams[0], afParams[1] ) );
				v2OverheadStart = xOwner.xTransform.v2Pos;
				xOwner.xRenderComponent.SwitchAnimation( (ushort)afParams[2] );
				// Identical to ID 24 except that the cooldown flag is true.
				bAddCooldownToCurrentAttack = true;
				enCurrentAction = DalbedexBattleAI.Action.Overhead_SuperCharged_DoneInPlace;
				enFromAction = DalbedexBattleAI.Action.Overhead_SuperCharged;
				iCounter = 0;
			}

			// RUN THEN OVERHEAD - BERSERK
			else if ( byInstructionID == 27 )
			{
				iCounter = 0;
				// SERVER
				bRunHasLocked = true;	// Important to lock him in when he's diving into a Berserk Smash Operation
				enCurrentAction = DalbedexBattleAI.Action.RunFast;
				enQueuedAction = DalbedexBattleAI.Action.SmashBall_SideFiesta;
				// The smash seed and first ball ID are stored now so the queued
				// SmashBall_SideFiesta can use them once the run to the fixed target ends.
				iRandSmashSeed = (ushort)afParams[0];
				iSmashBallIDStart = (ushort)afParams[1];
				v2RunTarget = new Vector2( 1167, 277 );
				bAddCooldownToCurrentAttack = false;
				// Turns off the owner's Movement collider group for this move; ID 28 leaves it on.
				xOwner.xCollisionComponent.DeactivateGroup( CollisionComponent.ColliderGroup.Movement );
			}


			// RUN THEN OVERHEAD 2 - BERSERK
			else if ( byInstructionID == 28 )
			{
				iCounter = 0;
				// SERVER
				bRunHasLocked = true;	// Important to lock him in when he's diving into a Berserk Smash Operation
				enCurrentAction = DalbedexBattleAI.Action.RunFast;
				enQueuedAction = DalbedexBattleAI.Action.SmashBall_Electric_A;
				iRandSmashSeed = (ushort)afParams[0];
				iSmashBallIDStart = (ushort)afParams[1];
				v2RunTarget = new Vector2( 891, 280 );
				bAddCooldownToCurrentAttack = false;
			}

			// RUN THEN SLASH WITH PATTERN
			else if ( byInstructionID == 29 )
			{
				iCounter = 0;

				bRunHasLocked = true;	// Important to lock him in when he's diving into a Berserk move
				enCurrentAction = DalbedexBattleAI.Action.RunFast;
				enQueuedAction = DalbedexBattleAI.Action.Whirlslash_Pattern;
				// Slash kind 0 is usual with no cooldown, 1 is electric with no cooldown, 2 is
				// electric with cooldown and 3 is usual with cooldown. Any other value leaves
				// enFromAction and the cooldown flag as they were before this call.
				byte byWhatKindOfSlash = (byte)afParams[0];
				int iPatternMode = (int)afParams[1];

				if ( byWhatKindOfSlash == 0 )	// Usual
				{
					enFromAction = DalbedexBattleAI.Action.Whirlslash_Pattern_RandomFromRightMid;
					bAddCooldownToCurrentAttack = false;
				}
				else if ( byWhatKindOfSlash == 1 )	// Electric
				{
					enFromAction = DalbedexBattleAI.Action.Whirlslash_Pattern_RandomFromRightMidElectric;
					bAddCooldownToCurrentAttack = false;
				}
				else if ( byWhatKindOfSlash == 2 )	// Electric + Cooldown
				{
					enFromAction = DalbedexBattleAI.Action.Whirlslash_Pattern_RandomFromRightMidElectric;
					bAddCooldownToCurrentAttack = true;
				}
				else if ( byWhatKindOfSlash == 3 )	// Usual
				{
					enFromAction = DalbedexBattleAI.Action.Whirlslash_Pattern_RandomFromRightMid;
					bAddCooldownToCurrentAttack = true;
				}

				iPatternSpinCounter = 0;

				// Pattern mode 1 selects ZigZagDown; every other value keeps ZigZagUp.
				sSubAction = "ZigZagUp";

				if ( iPatternMode == 1 )
				{
					sSubAction = "ZigZagDown";
				}


				v2RunTarget = new Vector2( 1128, 281 );
				// The pattern source is the run target, so the pattern spin starts where the run
				// ends and heads toward the second fixed point.
				v2PatternSpinSource = v2RunTarget;
				v2PatternSpinTarget = new Vector2( 683, 277 );
				xOwner.xCollisionComponent.DeactivateGroup( CollisionComponent.ColliderGroup.Movement );
			}

			else if ( byInstructionID == 30 ) // Roll paralysis
			{
				v2SpinTarget = new Vector2( afParams[0], afParams[1] );

				Vector2 v2Dir = Utility.Normalize( v2SpinTarget - xOwner.xTransform.v2Pos );

				// Each heart's velocity is the unit direction times i, so the hearts spread along
				// the line at speeds 0 through 9. ID 30 also falls in the 5 to 30 range, so it
				// gets the tail delay and indicator fade.
				for ( int i = 0; i < 10; i++ )
				{
					_Effect_MovingAnimated safHeart = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + new Vector2(0, -17), SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Heart, v2Dir * i, 24, 12, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
					safHeart.xRenderComponent.fScale = 0.4f;
				}

				Program.game.xSoundSystem.PlayCue( "DalbedexPlotting", xOwner.xTransform.v2Pos );
			}


			// Lightning strikes on client
			else if ( byInstructionID == 31 )
			{
				Vector2 v2BoltTarget = new Vector2( afParams[0], afParams[1] );

				_EnemySpells_ZhamlaDelayedLightningBolt dllbSpawned = (_EnemySpells_ZhamlaDelayedLightningBolt)Program.game._EntityMaster_AddNonReferentialSpellInstance( SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_DelayedLightningBolt, xOwner, v2BoltTarget );
				dllbSpawned.xAttackPhasePlayer.xStats.iBaseDamage = 150;
				dllbSpawned.xAttackPhasePlayer.xStats.bIgnoreShield = true;
				dllbSpawned.xAttackPhasePlayer.xStats.fKnockBack = 14;
				// The storm sound is attached only when the list count is a multiple of three, so
				// not every bolt carries it.
				if ( Program.game.xEntityMaster.lxNonReferentialSpellInstances.Count % 3 == 0 )
				{
					dllbSpawned.sSoundOnBlow = "ZhamlaBattle_LightningStorm";
				}
				dllbSpawned.iDelayBeforeCreation = 1;
				// iDelayBeforeGo comes from parameter 2 and is truncated to an int.
				dllbSpawned.iDelayBeforeGo = (int)afParams[2];
			}

			// Sets the weapon throw variables
			else if ( byInstructionID == 32 )
			{
				v2TargetForWeaponThrow = new Vector2( afParams[0], afParams[1] );
				// The seed replaces the -1 set by ID 20. ID 33 uses it to seed the shockwave
				// random.
				iThrownWeaponRandSeed = (int)afParams[2];

				CreateThrowTargetIndicator( v2TargetForWeaponThrow );

				// Seeding System.Random with the shared value lets every machine that receives it
				// draw the same sequence.
				randSmash = new System.Random( iThrownWeaponRandSeed );
			}
			else if ( byInstructionID == 33 )
			{
				bRunHasLocked = true;	// Important to lock him in when he's diving into a throw attack
				enCurrentAction = DalbedexBattleAI.Action.RunFast;
				enQueuedAction = DalbedexBattleAI.Action.WeaponThrow_WeaponThrown_GoingForCallback;
				v2RunTarget = new Vector2( afParams[0], afParams[1] );

				// The weapon is created only when none exists, so a repeated ID 33 changes the run
				// and the delay but does not spawn a second weapon.
				if ( xThrownWeapon == null )
				{
					// The spawn point is 10 units up, plus 15 units in the facing direction given
					// by byAnimationDirection.
					xThrownWeapon = (DalbedexWeaponThrow_Straight)Program.game._EntityMaster_AddNonReferentialSpellInstance( SpellCodex.SpellTypes._EnemySkill_DalbedexWeaponThrow_Straight, xOwner, xOwner.xTransform.v2Pos + new Vector2( 0, -10 ) + Utility.AnimationDirectionToVector2( xOwner.byAnimationDirection ) * 15 );
					xThrownWeapon.v2Source = xThrownWeapon.xTransform.v2Pos;

					// If ID 32 never set a target, the throw falls back to a point 15 units left
					// of and above the owner.
					if ( v2TargetForWeaponThrow == Vector2.Zero ) {
						v2TargetForWeaponThrow = xOwner.xTransform.v2Pos + new Vector2( -15, -15 );
					}
					xThrownWeapon.v2TargetPos = v2TargetForWeaponThrow;
					// The shockwave random uses iThrownWeaponRandSeed, which is still -1 if ID 32
					// has not arrived since ID 20.
					xThrownWeapon.randShockwavesRand = new System.Random( iThrownWeaponRandSeed );
					xThrownWeapon.iNumberOfShockwavesOnLand = 6;
					xThrownWeapon.xDalbedexAI = this;
					xThrownWeapon.bSpawnSmashBallsAtEnd = false;
					xThrownWeapon.fVelocity = 20f;

					if ( CAS.DebugAssert( true ) )	{
						CAS.AddChatMessage( "OMG FAKEYXA SKAPAD FÖR ATT UNDVIKA CRASH OMG?!!!" );
						xOwner.xRenderComponent.Unregister();
					}
				}
				// ID 33 is outside the 5 to 30 range, so its delay is set here. A delay of 8
				// frames gives 7.2, truncated to 7; 20 frames gives 18, capped at 10.
				iClientDelayToCover = (int)Math.Min( 10, CAS.ClientDelayInFrames * 0.9f );
			}

			// Berserker
			else if ( byInstructionID == 34 )
			{
				( ( ( ( xOwner as Boss ).xHPRenderComponent ) as DalbedexBossHPRenderComponent ).bInBerserk ) = true;
				// The cast chain above needs the owner to be a Boss whose HP component is a
				// DalbedexBossHPRenderComponent; otherwise an as-cast yields null and setting
				// bInBerserk throws.
				bBerserkActivated = true;
			}
			// If client is about to do an attack, has to wait
			// Client will always have some extra visibility so it's acceptable to add a little extra delay
			else if ( byInstructionID >= 35 && byInstructionID <= 37 )
			{
				// Spin direction
				
				Vector2 v2GhostMovement_SourcePos = new Vector2( afParams[0], afParams[1] );
				// The transform snaps to the server position while the render offset keeps the
				// sprite where it was drawn. From (100, 50) with source (90, 50), the offset is
				// (10, 0) and the sprite still draws at 100.
				v2ClientGhostMovement_SourceOffset = xOwner.xTransform.v2Pos - v2GhostMovement_SourcePos;
				xOwner.xRenderComponent.v2OffsetRenderPos = v2ClientGhostMovement_SourceOffset;
				xOwner.xTransform.SetBoth(v2GhostMovement_SourcePos);
				v2RandMoveDir = new Vector2( afParams[2], afParams[3] );

				// In each of the three branches, parameter 4 is the exact animation ID and the
				// counter restarts at zero.
				if ( byInstructionID == 35 )
				{
					enCurrentAction = DalbedexBattleAI.Action.AttackA;
					iCounter = 0;
					xOwner.xRenderComponent.SwitchAnimation( (ushort)afParams[4] );
				}
				else if ( byInstructionID == 36 )
				{
					enCurrentAction = DalbedexBattleAI.Action.AttackB;
					iCounter = 0;
					xOwner.xRenderComponent.SwitchAnimation( (ushort)afParams[4] );				
				}
				else if ( byInstructionID == 37 )
				{
					v2SpinTarget = Vector2.Zero;
					enCurrentAction = DalbedexBattleAI.Action.AttackC;
					iCounter = 0;
					xOwner.xRenderComponent.SwitchAnimation( (ushort)afParams[4] );
					iActionLoopCounter = 0;
				}

				// This uses the same capped delay as the tail step; the tail is not reached for
				// these IDs because they are above 30.
				iClientDelayToCover = (int)Math.Min( 10f, CAS.ClientDelayInFrames * 0.9f );
			}
			// On clients, this is already set to destroy... just need to make sure Dalbedex can appear animation wise afterward
			else if ( byInstructionID == 38 )
			{
				// Does nothing unless a thrown weapon exists. Clearing the reference lets a later
				// ID 33 create a new one.
				if ( xThrownWeapon != null )
				{
					xThrownWeapon.bToBeDestroyed = true;
					xThrownWeapon = null;

					// Facing direction 1 selects the forward standing animation; any other
					// direction selects the back-facing one.
					if ( xOwner.byAnimationDirection == 1 )
						xOwner.xRenderComponent.SwitchAnimation( (ushort)AnimationMaster.Dalbedex.Stand_Forward_S );
					else
						xOwner.xRenderComponent.SwitchAnimation( (ushort)AnimationMaster.Dalbedex.Stand_BackToMe_S );

					enCurrentAction = DalbedexBattleAI.Action.SmashBall_Impromptu;
					// Unlike the other branches, the full client delay is used here with no 0.9
					// factor and no cap of 10.
					iClientDelayToCover = CAS.ClientDelayInFrames;
				}
			}
			else if ( byInstructionID == 100 )
			{
				RogueKill();
				// Returning early skips both tail steps, so the sound flag and client delay are
				// not touched after RogueKill.
				return;
			}

			if ( enCurrentAction == Action.RunFast )
			{
				// This tests the resulting action, not the ID, so even ID 1 resets the flag if the
				// boss was already in a fast run.
				bPlayedFastRunBerserkSound = false;
			}

			// If client is about to do an attack, has to wait
			if (byInstructionID >= 5 && byInstructionID <= 30)
			{
				// With a delay of 5 frames this sets 4. The indicator fade on the line below runs
				// for every ID from 5 to 30, whether or not the flag is set.
				if (!bDalbedexIsDoingAttackAsClient)
				{
					// Client will always have some extra visibility so it's acceptable to add a little extra delay
					// In other instructions, this is taken care of by "CreateTarget"
					iClientDelayToCover = (int)Math.Min(10f, CAS.ClientDelayInFrames * 0.9f);
				}
				FadeInTargetIndicator();
			}
		}
	}
}

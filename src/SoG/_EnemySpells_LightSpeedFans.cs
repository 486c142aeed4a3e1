/*
 * Moves a boss fan along the nodes in lv2TargetPos, with iState as the index of the node being
 * approached. Each leg takes iTravelTime frames and ends in a two-phase wait. Phase 1 waits
 * iWaitBeforeTrailAppears, plays a cue, then spends 30 frames sliding a ground warning toward the
 * next node. Phase 2 waits iStandardWait, which shrinks by 5 after every leg down to 20. After the
 * final node the fan drifts at 1 px per frame while it shrinks and is destroyed. With an empty
 * list it never moves.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
	public class _EnemySpells_LightSpeedFans : ISpellInstance
	{
		public AttackPhase xAttackPhasePlayer;
		public int iDelayToCover = 0;
		private bool bInDelayUpdate = false;

		/// <summary>
		/// Added to iWaitBeforeTrailAppears at the end of each warning; it is 0 by default.
		/// </summary>
		public int iTrailWaitChange = 0;

		public int iCounter = 0;
		public int iState = 0;

		public int iStandardWait = 60;
		public int iStandardWaitChange = -5; // reduces no matter what
		public int iMinimumWait = 20; // Minimum time you have to wait before launching next fan
		public int iWaitBeforeTrailAppears = 30; // minimum time to wait before the RED TRAIL appears to warn the player

		public int iWaitCounter = 0;
		/// <summary>
		/// 0 means travelling, 1 the warning phase and 2 the pause before the next leg. It starts
		/// at 0, so the first leg begins at once.
		/// </summary>
		public int iWaitState = 0;

		public int iDestroyCounter = 0;

		public int iTravelTime = 20; // Traveltime is how long it takes for the fans to cross one node

		public List<Vector2> lv2TargetPos = new List<Vector2>();
		public Vector2 v2MoveDir = Vector2.Zero;


		public _EnemySpells_LightSpeedFans() : base()
		{
			bAutoDestructInNetwork = false;
			bSendNetworkUpdates = false;
		}

		public override void Init(InMessage msg, params float[] p_afInitFloats)
		{}

		/// <summary>
		/// While delay remains, the guarded recursion runs Update twice per call and uses one delay
		/// frame each time.
		/// </summary>
		public override void ClientUpdate()
		{
			// This machinery delays the execution of code on the client side because of lag
			if (iDelayToCover > 0 && !bInDelayUpdate)
			{
				bInDelayUpdate = true;

				iDelayToCover--;
				this.ClientUpdate();

				bInDelayUpdate = false;
			}

			this.Update();
		}

		private void CreateTrailFan()
		{
			if (this.xRenderComponent.fAlpha <= 0)
					return;

			int iLifeTime = 10;
			_Effect_MovingAnimated xEff = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TempleGuardian_Statue_FanTrail, Vector2.Zero, iLifeTime, iLifeTime, Vector2.Zero, RenderMaster.SubRenderLayer.Unregistered));
			xEff.xRenderComponent.fVirtualHeight -= 20;
			xEff.xRenderComponent.AsAnimated().fPassedTicks = this.xRenderComponent.fPassedTicks - 1;
			xEff.xRenderComponent.AsAnimated().Update();
			xEff.xRenderComponent.fAlpha = this.xRenderComponent.fAlpha;
			xEff.xRenderComponent.fScale = this.xRenderComponent.fScale;
		}

		public override void Update()
		{
			xAttackPhasePlayer.lxHitEntities.Clear();

			this.CreateTrailFan();

			xTransform.v2ServerPos = xTransform.v2Pos;

			if (iWaitState != 0)
			{
				iWaitCounter++;
				if (iWaitState == 1)
				{
					// Equality plays the cue once per leg.
					if (iWaitCounter == iWaitBeforeTrailAppears)
					{
						Program.game.xSoundSystem.PlayInterfaceCue("Priestess_GroundArrowsAppear");
					}

					if (iWaitCounter > iWaitBeforeTrailAppears)
					{
						int iShowTrailFor = 30;
						int iCounterVersus = iWaitCounter - iWaitBeforeTrailAppears;

						Vector2 v2TrailPosition = xTransform.v2Pos;
						float fTrailPercent = iCounterVersus / (float)iShowTrailFor;
						// iState already points at the next node here. The marker goes from the
						// fan's spot to that node, e.g. 15 of 30 frames places it halfway.
						v2TrailPosition = Vector2.Lerp(v2TrailPosition, lv2TargetPos[iState], fTrailPercent);

						SortedAnimated xWarning = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2TrailPosition + new Vector2(0, 4), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TempleGuardian_SmallGroundIndicator, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
						// The marker faces the travel direction, turned a further quarter turn.
						xWarning.xRenderComponent.fRotation = Utility.Vector2ToRadiansReverse(Utility.Normalize(lv2TargetPos[iState] - xTransform.v2Pos));
						xWarning.xRenderComponent.fRotation += MathHelper.PiOver2;

						if (iWaitCounter >= iWaitBeforeTrailAppears + iShowTrailFor)
						{
							this.iWaitCounter = 0;
							this.iWaitState = 2;
							// The trail wait changes once per leg, for the next node's warning.
							iWaitBeforeTrailAppears += iTrailWaitChange;
						}
					}

				}
				else if (iWaitState == 2)
				{
					if(iWaitCounter >= iStandardWait)
					{
						iWaitCounter = 0;
						iWaitState = 0;

						// 60, 55, 50 and so on reach the minimum of 20 after eight legs.
						iStandardWait += iStandardWaitChange; // This is how we increase the speed of light sped fans
						if (iStandardWait < iMinimumWait)
							iStandardWait = iMinimumWait;
					}
				}

				// While waiting, neither movement nor the destroy countdown runs, so the fan holds
				// still.
				return; // We can't move anywhere while waiting here.
			}
			
			iCounter++;

			if (iState < lv2TargetPos.Count)
			{
				if (v2MoveDir == Vector2.Zero)
					v2MoveDir = Utility.Normalize(lv2TargetPos[iState] - xTransform.v2Pos) * (Vector2.Distance(lv2TargetPos[iState], xTransform.v2Pos) / iTravelTime);

				if (iCounter == iTravelTime)
				{
					// On non-clients, the attack is registered at the end of the first leg, or of
					// any later leg if it is still unregistered.
					if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && !xAttackPhasePlayer.bRegistered)
						xAttackPhasePlayer.RegisterCurrent();

					iCounter = 0;
					// Only the last node skips the wait and starts the destroy countdown instead.
					if (iState < lv2TargetPos.Count - 1)
					{
						this.v2MoveDir = Vector2.Zero;
						this.iWaitState = 1;
						this.iWaitCounter = 0;
					}
					else
					{
						this.iDestroyCounter = 1;
						// Normalizing leaves the fan gliding 1 px per frame along its last
						// heading.
						v2MoveDir = Utility.Normalize(v2MoveDir);
					}

					iState++;
				}
			}

			xTransform.v2Pos += v2MoveDir;

			if(iDestroyCounter > 0)
			{
				iDestroyCounter++;

				if (iDestroyCounter % 2 == 0)
				{
					SortedAnimated xSmokeParticle = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.BurningParticle_Blue, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
					xSmokeParticle.xRenderComponent.xTransform = this.xTransform;

					xSmokeParticle.xRenderComponent.v2OffsetRenderPos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 15f;
				}

				// The scale falls from 0.93 at 2 to 0.3 at 20. Smoke appears on even frames and
				// follows the fan's transform.
				this.xRenderComponent.fScale = 0.3f + 0.7f * (1f - (iDestroyCounter / 20f));

				if (iDestroyCounter >= 20)
				{
					bToBeDestroyed = true;
				}
			}
		}

		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			if (byInstructionID == 0)
			{
				bToBeDestroyed = true;
			}
		}

		public override void UpdatePosition()
		{
			if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
				return;

			// Synchronism of fans
			xTransform.DoPush(1f);
		}

		public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
		{
			if (xBaseStats != null)
			{
				this.bDidHitMonster = true;
			}
		}

		public override void OnDestroy()
		{
			// Unregisters the attack before the base teardown.
			this.xAttackPhasePlayer.UnregisterCurrent();
			base.OnDestroy();
		}

	}
}

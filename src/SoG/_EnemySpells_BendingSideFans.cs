/*
 * Moves a boss fan projectile horizontally in the direction of iByteDir. Past fTurnAtX it reverses
 * X over iReAdjustTime frames while drifting in Y to fTargetY. After the turn it starts a 20-frame
 * shrink with smoke once it crosses fDestroyOnX, then marks itself destroyed. Each Update clears
 * the attack's hit list. Non-clients register the attack at counter 20, and OnDestroy unregisters
 * it. Clients catch up on delay through ClientUpdate.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
	public class _EnemySpells_BendingSideFans : ISpellInstance
	{
		public AttackPhase xAttackPhasePlayer;
		public int iDelayToCover = 0;
		private bool bInDelayUpdate = false;

		public int iCounter = 0;
		public int iState = 0;

		public Vector2 v2MoveDir = Vector2.Zero;

		public float fTargetY;

		public float fCurrentSpeed = 2f;
		public int iReAdjustTime = 45;

		public int iDestroyCounter = 0;

		public int iByteDir = 1;

		public float fDestroyOnX = 625;
		public float fTurnAtX = 550;


		public _EnemySpells_BendingSideFans()
			: base()
		{
			bAutoDestructInNetwork = false;
			bSendNetworkUpdates = false;
		}

		public override void Init(InMessage msg, params float[] p_afInitFloats)
		{}

		private void CreateTrailFan()
		{
			// An invisible fan leaves no trail. The trail copies its animation tick minus one and
			// then updates once, and it takes the fan's alpha and scale so it shrinks with it.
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


		/// <summary>
		/// The flag stops the nested call from recursing again. While delay remains, each call runs
		/// Update twice and uses up one delay frame, e.g. a delay of 3 gives two updates on each of
		/// the next three frames.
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

		public override void Update()
		{
			xAttackPhasePlayer.lxHitEntities.Clear();

			// A trail every sixth frame; the counter resets at the turn, so the rhythm restarts
			// there.
			if (iCounter % 6 == 0)
			{
				this.CreateTrailFan();
			}

			xTransform.v2ServerPos = xTransform.v2Pos;

			iCounter++;

			// Checked only at exactly 20. The counter resets at the turn and passes 20 again while
			// turning.
			if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && iCounter == 20)
			{
				if (!xAttackPhasePlayer.bRegistered)
					xAttackPhasePlayer.RegisterCurrent();
			}

			if (iState == 0)
			{
				if (iByteDir == 1)
				{
					v2MoveDir = new Vector2(1, 0);

					if (xTransform.v2Pos.X > fTurnAtX)
					{
						// Position moves by v2MoveDir × fCurrentSpeed, so dividing by speed leaves
						// a Y step of gap/45 per frame. The drift applies on this frame and on
						// counters 1 to 44, which is 45 frames in all. A gap of 90 therefore moves
						// 2 px a frame and lands on fTargetY.
						v2MoveDir.Y = (fTargetY - xTransform.v2Pos.Y) / iReAdjustTime / fCurrentSpeed;
						iState = 1;
						iCounter = 0;
					}
				}
				if (iByteDir == -1)
				{
					v2MoveDir = new Vector2(-1, 0);

					if (xTransform.v2Pos.X < fTurnAtX)
					{
						v2MoveDir.Y = (fTargetY - xTransform.v2Pos.Y) / iReAdjustTime / fCurrentSpeed;
						iState = 1;
						iCounter = 0;
					}
				}
			}
			else if (iState == 1)// Turning
			{
				float fEnd1 = 1;
				float fEnd2 = -1;

				if (iByteDir == -1)
				{
					fEnd1 = -1; fEnd2 = 1;
				}

				// X eases from one sign to the other, e.g. counter 9 gives 1 + (−2 × 0.2) = 0.6,
				// and it crosses 0 at 22.5.
				v2MoveDir.X = MathHelper.Lerp(fEnd1, fEnd2, iCounter / (float)iReAdjustTime);
				if (iCounter >= iReAdjustTime)
				{
					iState = 2;

					v2MoveDir.Y = 0;
				}
			}
			else if (iState == 2)
			{
				if (iByteDir == 1)
				{
					// After the turn the fan moves back, so the right-moving fan tests for being
					// left of fDestroyOnX.
					if (xTransform.v2Pos.X < fDestroyOnX)
					{
						this.iDestroyCounter = 1;
						iState = 3;
					}
				}
				else if (iByteDir == -1)
				{
					if (xTransform.v2Pos.X > fDestroyOnX)
					{
						this.iDestroyCounter = 1;
						iState = 3;
					}
				}
			}

			xTransform.v2Pos += v2MoveDir * fCurrentSpeed;

			if (iDestroyCounter > 0)
			{
				iDestroyCounter++;

				// Smoke appears every other frame and shares this transform, so it follows the
				// fan, offset up to 15 px. The scale runs from 0.93 at 2 down to 0.3 at 20.
				if (iDestroyCounter % 2 == 0)
				{
					SortedAnimated xSmokeParticle = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.BurningParticle_Blue, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
					xSmokeParticle.xRenderComponent.xTransform = this.xTransform;

					xSmokeParticle.xRenderComponent.v2OffsetRenderPos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 15f;
				}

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
			// Only clients push the transform.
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

/*
 * Flies a boss fan to a target point set by SetNewTarget and chooses a speed that covers the
 * distance in iReachTargetIn frames. After arrival it slows toward fSpeedWhenNotHoming, which the
 * constructor sets to 0, and it can shrink and destroy itself on arrival. A trail is left every
 * frame. Non-clients register the attack at counter 40, and OnDestroy unregisters it. Clients
 * catch up on delay through ClientUpdate, as the other fan spells do.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG
{
	public class _EnemySpells_HomingFans : ISpellInstance
	{
		public AttackPhase xAttackPhasePlayer;
		public int iDelayToCover = 0;
		private bool bInDelayUpdate = false;

		public int iCounter = 0;
		public int iState = 0;

		public Vector2 v2MoveDir = Vector2.Zero;
		public Vector2 v2WannaGoHere;

		public float fSpeedWhenHoming = 2f;
		public float fSpeedWhenNotHoming = 1f;
		public float fCurrentSpeed = 2f;
		public int iReachTargetIn = 30; // This is how long it should spend to go to the next target

		public bool bReachedTarget = false;
		public bool bDestroyAtArrival = false;
		public int iDestroyCounter = 0;
		public bool bFastStop = true;


		public _EnemySpells_HomingFans()
			: base()
		{
			bAutoDestructInNetwork = false;
			bSendNetworkUpdates = false;

			this.fSpeedWhenNotHoming = 0f;
		}

		/// <summary>
		/// Zeroing v2MoveDir makes the next Update recompute the direction and homing speed from
		/// the current position. fCurrentSpeed takes the previous homing speed until then.
		/// </summary>
		public void SetNewTarget(Vector2 v2NewTarget, int iReachTargetIn)
		{
			this.bReachedTarget = false;
			this.fCurrentSpeed = this.fSpeedWhenHoming;
			this.v2WannaGoHere = v2NewTarget;
			this.v2MoveDir = Vector2.Zero;
			this.iReachTargetIn = iReachTargetIn;

			// Covers 90% of the client delay, truncated, e.g. 10 frames gives 9.
			this.iDelayToCover = (int)(CAS.ClientDelayInFrames * 0.9f);
		}

		public override void Init(InMessage msg, params float[] p_afInitFloats)
		{}

		public override void ClientUpdate()
		{
			// This machinery delays the execution of code on the client side because of lag
			if (iDelayToCover > 0 && !bInDelayUpdate)
			{
				bInDelayUpdate = true;

				iDelayToCover--;
				// The guard flag keeps this nested call from recursing. While delay remains, each
				// call runs Update twice and uses up one delay frame.
				this.ClientUpdate();

				bInDelayUpdate = false;
			}

			this.Update();
		}

		private void CreateTrailFan()
		{
			// Copies the fan's animation tick, alpha and scale onto a 10-frame trail so it matches
			// the current look.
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

			iCounter++;

			// Checked only when the counter equals 40, so a fan whose attack is still unregistered
			// then gets no later attempt.
			if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && iCounter == 40)
			{
				if(!xAttackPhasePlayer.bRegistered)
					xAttackPhasePlayer.RegisterCurrent();
			}

			if (v2MoveDir == Vector2.Zero)
			{
				v2MoveDir = Utility.Normalize(v2WannaGoHere - xTransform.v2Pos);
				// For example, 120 px with iReachTargetIn 30 gives 4 px per frame.
				fSpeedWhenHoming = Vector2.Distance(v2WannaGoHere, xTransform.v2Pos) / iReachTargetIn;
			}

			float fVeryDesiredSpeed = this.fSpeedWhenHoming;

			if (bReachedTarget)
				fVeryDesiredSpeed = fSpeedWhenNotHoming;

			// A lower speed jumps straight up to the target speed, while a higher one decays, even
			// before arrival.
			if (fCurrentSpeed < fVeryDesiredSpeed)
				fCurrentSpeed = fVeryDesiredSpeed; // Speed up to give quick response time to person changing move dir
			else if (fCurrentSpeed > fVeryDesiredSpeed)
			{
				if (!this.bFastStop)
				{
					fCurrentSpeed = fCurrentSpeed * 0.96f;
				}
				else
				{
					// Fast stop caps the speed at 6 and then takes 10% off each frame, e.g. 4 →
					// 3.6 → 3.24. Otherwise it takes 4% off.
					if (fCurrentSpeed > 6f)
						fCurrentSpeed = 6f;

					fCurrentSpeed = fCurrentSpeed * 0.9f;

				}
			}// Slow down last bits so we never get too far into target

			xTransform.v2Pos += v2MoveDir * fCurrentSpeed;

			if (!bReachedTarget)
			{
				// Arrival counts once the fan is within one homing step, e.g. within 4 px at 4 px
				// per frame, and it is flagged only once.
				if(Vector2.Distance(xTransform.v2Pos, v2WannaGoHere) < fSpeedWhenHoming)
				{
					bReachedTarget = true;
					if (this.bDestroyAtArrival)
					{
						this.iDestroyCounter = 1;
					}
				}
			}

			if (iDestroyCounter > 0)
			{
				iDestroyCounter++;

				if (iDestroyCounter % 2 == 0)
				{
					SortedAnimated xSmokeParticle = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.BurningParticle_Blue, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
					xSmokeParticle.xRenderComponent.xTransform = this.xTransform;

					xSmokeParticle.xRenderComponent.v2OffsetRenderPos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 15f;
				}

				// Over 20 frames the scale goes from 0.93 at 2 to 0.3 at 20, with smoke on even
				// frames that follows this transform.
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

/*
 * Runs a coin spell instance linked to a MimicStageB_AI (xMimic) through a small state machine
 * held in iState. State 1 flies the coin from v2SpawnPos to v2TargetPos, state 2 lifts it upward
 * over iTimeUntilEat ticks, and state 3 is a short hop under gravity; states 0 and -1 are resting.
 * Bounce and MiniBounce are called from outside to enter states 2 and 3, and each resets iCounter,
 * the shared per-state clock. Update advances whichever state is active on each tick, and
 * ClientUpdate runs the same logic. Stasis freezes only state 2 by zeroing the render time warp
 * until OwnerExitStasis restores it.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace SoG
{
	public class _EnemySpells_MimicCoin : ISpellInstance
	{
		/// <summary>
		/// In the shown code, CoinType only changes the resting virtual height: Regular coins
		/// settle at -10 and every other type settles at 0.
		/// </summary>
		public enum CoinType
		{
			Regular,
			Shockwave,
			TimeSlow,
			Bombs,
			OLD_Shitfire,
			FireV2
		}
		
		/// <summary>
		/// Known values are 1 (flying), 0 (landed), 2 (rising), 3 (hop) and -1 (settled after a
		/// hop). Update has no branch for 0 or -1, so in those states only the counter advances.
		/// </summary>
		public int iState = 0;
		/// <summary>
		/// Negative values move the coin up, because a negative render offset Y draws it higher.
		/// </summary>
		float fYVelocity = 0;
		int iCounter;

		public AttackPhase xAttackPhasePlayer;

		public int iSpawnIndex = 0;
		public CoinType enCoinType = CoinType.Regular;

		public Behaviours.MimicStageB_AI xMimic;
		public StaticRenderComponent xShadow;

		/// <summary>
		/// iTimeUntilEat scales the rise in state 2, iTravelTime is the flight length in ticks, and
		/// fMaxHeight is the peak height of the flight arc in pixels.
		/// </summary>
		public int iTimeUntilEat;
		public int iTravelTime;
		public float fMaxHeight;

		public Microsoft.Xna.Framework.Vector2 v2SpawnPos;
		public Microsoft.Xna.Framework.Vector2 v2TargetPos;

		/// <summary>
		/// This flag is set only when stasis begins during state 2. While it is set, Update returns
		/// early, so the coin hangs in the air.
		/// </summary>
		public bool bStasisPause = false;
		/// <summary>
		/// Repeated calls are ignored. In any state other than 2 the coin is not paused and keeps
		/// updating.
		/// </summary>
		public void OwnerEnterStasis()
		{
			if (bStasisPause == true)
				return;

			if (iState == 2)
			{
				bStasisPause = true;
				this.xRenderComponent.fAnimationTimeWarp = 0;
				xRenderComponent.fPersistentTimeWarp = 0;
				
					
			}
		}

		/// <summary>
		/// The time warp is restored only if the coin is still in state 2. The flag is cleared
		/// either way.
		/// </summary>
		public void OwnerExitStasis()
		{
			if (bStasisPause == false)
				return;

			bStasisPause = false;

			if (iState == 2)
			{
				this.xRenderComponent.fAnimationTimeWarp = 1;
				xRenderComponent.fPersistentTimeWarp = 1;
			}
		}

		public override void Init(InMessage msg, params float[] p_afInitFloats)
		{
		}
		public override void ClientUpdate()
		{
			Update();
		}
		public override void Update()
		{
			if (bToBeDestroyed == true)
				return;
			
			if (bStasisPause == true)
				return;

			iCounter++;

			// The player attack is registered only on the landing tick, so this line switches it
			// off on the next update and the hit window lasts one tick.
			if (xAttackPhasePlayer.bRegistered == true)
				xAttackPhasePlayer.UnregisterCurrent();

			if (this.iState == 1)
			{
				if (iCounter < 20)
					iCounter++;
				// Example: with iTravelTime 40 and iCounter 20, fLerpValue is 0.5, which puts the
				// coin at the midpoint of the straight path. The height comes from
				// Percent_RealAndragrad scaled by fMaxHeight.
				float fLerpValue = iCounter / (float)this.iTravelTime;
				float fSin = Utility.Percent_RealAndragrad(fLerpValue);
				float fHeight = fSin * fMaxHeight;

				this.xTransform.v2Pos = Microsoft.Xna.Framework.Vector2.Lerp(this.v2SpawnPos, this.v2TargetPos, fLerpValue);
				this.xRenderComponent.v2OffsetRenderPos.Y = -fHeight;
				// The shadow shrinks with height. At 65 px up the scale is 1 - 65/130 = 0.5, and
				// from 78 px up it is clamped at 0.4.
				this.xShadow.fScale = 1 - -this.xRenderComponent.v2OffsetRenderPos.Y / 130;
				if (this.xShadow.fScale < 0.4f)
					this.xShadow.fScale = 0.4f;

				// Vector2.Lerp does not clamp, so on the last tick the position can sit slightly
				// past v2TargetPos.
				if (fLerpValue >= 1)
				{
					this.iState = 0;
					//Hit the ground
					this.xRenderComponent.SwitchAnimation((ushort)(this.xRenderComponent.iActiveAnimation / 10 * 10 + 2));
					this.xRenderComponent.v2OffsetRenderPos.Y = 0;
					if (this.enCoinType == CoinType.Regular)
						this.xRenderComponent.fVirtualHeight = -10;
					else
						this.xRenderComponent.fVirtualHeight = 0;
					this.xAttackPhasePlayer.RegisterCurrent();

					// Every effect within 14 px of the landing point is flagged for destruction.
					foreach (IEffect xEft in Program.game.lxEffects)
					{
						if (Microsoft.Xna.Framework.Vector2.Distance(xEft.xTransform.v2Pos, this.v2TargetPos) <= 14)
							xEft.bToBeDestroyed = true;
					}
					
						{
							Random rand = Program.GetTheGame().randomInVisual;
							// Each loop spawns two dust puffs. For i = 0 the angle falls in [0, π)
							// and for i = 1 in [π, 2π), so each pair spreads into opposite halves
							// of the circle.
							for (int i = 0; i < 2; i++)
							{
								float fAngle = (float)Math.PI * i + (float)(rand.NextDouble() * Math.PI);
								Microsoft.Xna.Framework.Vector2 v2DirPart = Utility.RadiansToVector2(fAngle);
								float fAlphaExistTime = (float)rand.NextDouble();
								_Effect_MovingAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xTransform.v2Pos + v2DirPart * 4, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall01,
                                    v2DirPart * (0.5f + ((float)(Program.GetTheGame().randomInVisual.NextDouble()) * 0.75f)), 20 + ((int)(5 * fAlphaExistTime)), 10, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
								// The puffs are lifted by the coin's landing virtual height so
								// they draw at the same depth.
								xEffect.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
								(xEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
								xEffect.fRotationMod = (((float)(rand.NextDouble()) * 0.5f) - 0.25f);
							}
							for (int i = 0; i < 2; i++)
							{
								float fAngle = (float)Math.PI * i + (float)(rand.NextDouble() * Math.PI);
								Microsoft.Xna.Framework.Vector2 v2DirPart = Utility.RadiansToVector2(fAngle);
								float fAlphaExistTime = (float)rand.NextDouble();
								_Effect_MovingAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xTransform.v2Pos + v2DirPart * 4, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall02,
                                    v2DirPart * (0.5f + ((float)(Program.GetTheGame().randomInVisual.NextDouble()) * 0.75f)), 20 + ((int)(5 * fAlphaExistTime)), 10, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
								
								xEffect.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
								(xEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
								xEffect.fRotationMod = (((float)(rand.NextDouble()) * 0.5f) - 0.25f);
							}
						}

				}
			}
			else if (this.iState == 2)
			{
				iCounter++;
				// Progress is scaled by 0.62, so when iCounter reaches iTimeUntilEat the input is
				// 0.62 rather than 1. The lift is that function's value times 37 px.
				float fSin = Utility.Percent_RealAndragrad((iCounter / (float)this.iTimeUntilEat) * 0.62f);
				this.xRenderComponent.v2OffsetRenderPos.Y = -fSin * 37;
				// The animation slows by 0.02 per tick until the time warp drops to about 0.2.
				if (this.xRenderComponent.fAnimationTimeWarp > 0.2f)
					this.xRenderComponent.fAnimationTimeWarp -= 0.02f;
				// The divisor here is 100 rather than 130, so the shadow shrinks faster per pixel
				// of height than it does in flight.
				this.xShadow.fScale = 1 - -this.xRenderComponent.v2OffsetRenderPos.Y / 100;
				if (this.xShadow.fScale < 0.4f)
					this.xShadow.fScale = 0.4f;

			}
			else if (this.iState == 3)
			{
				// Gravity adds 0.12 per tick. A launch at -3 peaks after 25 ticks at about 36 px
				// up, then falls until the offset reaches 0 and the state becomes -1.
				this.fYVelocity += 0.12f;
				this.xRenderComponent.v2OffsetRenderPos.Y += this.fYVelocity;
				if (this.xRenderComponent.v2OffsetRenderPos.Y >= 0)
				{
					this.iState = -1;
					this.xRenderComponent.v2OffsetRenderPos.Y = 0;
					if (this.enCoinType == CoinType.Regular)
						this.xRenderComponent.fVirtualHeight = -10;
					else
						this.xRenderComponent.fVirtualHeight = 0;
				}
			}
		}

		/// <summary>
		/// The virtual height becomes 10 unless the coin lies in animation direction 0 from the
		/// mimic's owner, in which case it is -5.
		/// </summary>
		public void Bounce(int iTimeUntilEat)
		{
			this.iTimeUntilEat = iTimeUntilEat;
			this.xShadow.fAlpha = 0.7f;
			this.iState = 2;
			this.iCounter = 0;
			this.xRenderComponent.v2OffsetRenderPos.Y = 0;
			this.xRenderComponent.SwitchAnimation((ushort)(this.xRenderComponent.iActiveAnimation / 10 * 10 + 1));
			this.xRenderComponent.fAnimationTimeWarp = 1.3f;
			byte byViewDir = Utility.ConvertV2DirectionToClosestAnimationDirection(this.xTransform.v2Pos - this.xMimic.xOwner.xTransform.v2Pos);
			if (byViewDir != 0)
				this.xRenderComponent.fVirtualHeight = 10;
			else
				this.xRenderComponent.fVirtualHeight = -5;
		}
		/// <summary>
		/// Hop strength falls linearly with distance from v2Source. At 50 px fMod is 0.75, giving a
		/// launch velocity of -2.25, and coins more than 200 px away are ignored.
		/// </summary>
		public void MiniBounce(Microsoft.Xna.Framework.Vector2 v2Source)
		{
			float fMod = 1 - (Microsoft.Xna.Framework.Vector2.Distance(xTransform.v2Pos, v2Source) / 200);
			if (fMod < 0)
				return;
			this.xRenderComponent.fVirtualHeight = 0;
			this.xShadow.fAlpha = 0.7f;
			this.iState = 3;
			this.iCounter = 0;
			this.xRenderComponent.v2OffsetRenderPos.Y = 0;
			this.fYVelocity = -fMod * 3f;
		}
		/// <summary>
		/// Only clients apply the push; on any other role the position is left alone.
		/// </summary>
		public override void UpdatePosition()
		{
			if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
				return;

			this.xTransform.DoPush(1f);
		}
		/// <summary>
		/// Any hit on something with stats marks the coin as having hit a monster.
		/// </summary>
		public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
		{
			if (xBaseStats != null)
				this.bDidHitMonster = true;
		}
		/// <summary>
		/// The shadow is a separate render component and must be unregistered here, or it would
		/// stay drawn.
		/// </summary>
		public override void OnDestroy()
		{
			this.xShadow.Unregister();
			base.OnDestroy();
		}
	}
}

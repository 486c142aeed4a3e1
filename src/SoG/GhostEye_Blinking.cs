/*
 * Animates a ghostly eye through a four-state blink cycle, with iCounter counting frames inside
 * each state. It waits 120 frames (0), shakes for 40 (1), holds open for at least 60 (2), then
 * waits 60 (3) before starting over. While it is open, it slows and damages twilight-mode players
 * standing inside a widening cone below it. From frame 80 of the wait onward and in states 1 and
 * 2, each frame adds a faint particle to the twilight mask.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
	public class GhostEye_Blinking : DynamicEnvironment
	{
		public override void Update()
		{
			this.iCounter++;
			bool bResetState = false;
			if (this.iState == 0)
			{
				if (this.iCounter >= 80)
				{
					bResetState = true;
				}
				if (this.iCounter >= 120)
				{
					this.iState = 1;
					this.iCounter = 0;
					this.xRenderComponent.SwitchAnimation(1);
				}
			}
			else if (this.iState == 1)
			{
				// iCounter / 3 % 2 flips every three frames, so the sprite jitters between +1 and
				// -1 pixel.
				this.xRenderComponent.v2OffsetRenderPos.X = (this.iCounter / 3 % 2 == 0) ? 1f : -1f;
				bResetState = true;
				if (this.iCounter >= 40)
				{
					this.iState = 2;
					this.iCounter = 0;
					this.xRenderComponent.SwitchAnimation(2);
				}
			}
			else if (this.iState == 2)
			{
				bResetState = true;
				bool bIsClient = CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client;
				Vector2 v2LeftEye = this.xTransform.v2Pos + new Vector2(-14f, 0f);
				Vector2 v2RightEye = this.xTransform.v2Pos + new Vector2(20f, 0f);
				// Clients skip the cone test and only draw. The test runs every 8th frame.
				if (!bIsClient && this.iCounter % 8 == 0)
				{
					bool bPlayerInCone = false;
					foreach (PlayerView playerView in Program.game.dixPlayers.Values)
					{
						if (playerView.xEntity.bInTwilightMode && playerView.xEntity.xTransform.v2Pos.Y >= this.xTransform.v2Pos.Y && !playerView.xViewStats.bIsDead)
						{
							float fDepth = playerView.xEntity.xTransform.v2Pos.Y - this.xTransform.v2Pos.Y;
							// The cone starts at the eye span and widens by one pixel per pixel of
							// depth. With the eye at (100,50) and a player at (60,80), depth is 30
							// and the bounds are 56..150, so the player is hit.
							float fConeLeft = v2LeftEye.X - fDepth;
							float fConeRight = v2RightEye.X + fDepth;
							if (playerView.xEntity.xTransform.v2Pos.X > fConeLeft && playerView.xEntity.xTransform.v2Pos.X < fConeRight)
							{
								bPlayerInCone = true;
								playerView.xEntity.xBaseStats.AddPercentageMoveSpeedDeBuff(new BaseStats.BuffFloat(4, 0.1f), false);
								// This is 5% of max HP, so 200 HP gives 10 before TakeDamage.
								int iRawDamage = playerView.xEntity.xBaseStats.iMaxHP / 20;
								Program.game._Player_TakeDamage(playerView, iRawDamage, 5);
							}
						}
					}
					if (bPlayerInCone)
					{
						// Putting the counter back four frames keeps the eye open longer. It also
						// lands the counter four frames short of the next multiple of 8.
						this.iCounter -= 4;
					}
				}
				if (this.iCounter >= 60)
				{
					this.iState = 3;
					this.iCounter = 0;
					this.xRenderComponent.SwitchAnimation(3);
				}
			}
			else if (this.iState == 3 && this.iCounter >= 60)
			{
				this.xRenderComponent.SwitchAnimation(0);
				this.iState = 0;
				this.iCounter = 0;
			}
			if (bResetState)
			{
				// The offset lies in X -14..18 and Y -6..2.
				SortedAnimated sortedAnimated = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos + new Vector2(-14 + CAS.RandomInVisual.Next(33), -6 + CAS.RandomInVisual.Next(9)), SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				sortedAnimated.xRenderComponent.fAlpha = 0.2f;
				sortedAnimated.xRenderComponent.fScale = 1.4f;
				sortedAnimated.xRenderComponent.Unregister();
				Program.game.xEntityMaster.xTwilightControl.lxTwilightMaskRendercomps.Add(sortedAnimated.xRenderComponent);
			}
		}

		public int iState;

		public int iCounter;
	}
}

/*
 * Plays a one-time freezing sequence that turns the area to winter and removes a blocking box
 * collider. While a flag is absent, OnAdd drops the zone's stored season, sets the first playfield
 * pass to standard and registers the collider. Instruction 0 sets iState to 1 and spawns a ring of
 * particles. Update then counts frames: at 60 it sends every particle toward one point, at 70 it
 * removes them, spawns an explosion and asks the first bagman to switch to winter, and 12 frames
 * into state 2 it switches the collider off.
 */
using System;
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Bagmen
{
	public class FreezeStuffInPillarMountainsBagman : Bagman
	{
		/// <summary>
		/// 0 is idle, 1 runs the particle timeline, 2 waits to disable the collider; iCounter
		/// restarts at 0 on each change.
		/// </summary>
		private int iState;
		private int iCounter;

		/// <summary>
		/// Filled by CreateEffect and never cleared; both Update and UpdateEffect mark its entries
		/// for destruction.
		/// </summary>
		private List<_Effect_MovingAnimated> lxEffectsLol = new List<_Effect_MovingAnimated>();

		private Vector2 v2EffectCenter = Vector2.Zero;
		private float fEffectRadius = 10;
		private float fEffectRotationOffset;

		/// <summary>
		/// Active from OnAdd until 12 frames into state 2.
		/// </summary>
		public Collider colBridgeAntiCollider = new BoxCollider(532, 625, 133, 34);

		public List<GiantCactus> lxCactus = new List<GiantCactus>();

		public DynamicEnvironment xSeasonChangeOrb;

		public override void OnAdd()
		{
			// When the flag is set, nothing is registered, so the later deactivation only touches
			// an unregistered collider.
			if(!SoG.Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.MtBloom_TelepoweredTreasure))
			{
				this.colBridgeAntiCollider.ibitLayers = (int)(Collider.BitMasks.BoxArea);

				SoG.Program.game.xGameSessionData.dSeasons.Remove(SoG.Level.ZoneEnum.FirstPillarMountainTop);
				RenderMaster.enPlayfieldPassOne = RenderMaster.PlayfieldRenderPass.Standard;

				SoG.Program.game.xCollisionMaster.RegisterStaticCollider(colBridgeAntiCollider);
			}
		}

		public override void Update()
		{
			if (iState == 1)
			{
				iCounter++;

				int iAnimTime = 60;
				int iMoveTime = 10;

				Vector2 v2EffectFinal = new Vector2(596, 647);

				if(iCounter == iAnimTime)
				{
					foreach(_Effect_MovingAnimated xAn in lxEffectsLol)
					{
						xAn.SetNewSpeedMod(new Vector2(1, 1));
						// The remaining gap is split into iMoveTime steps, e.g. a gap of (-40, 20)
						// gives (-4, 2) per step.
						Vector2 v2Speed = (v2EffectFinal - xAn.xTransform.v2Pos) / iMoveTime;

						xAn.SetNewDirSpeed(v2Speed);
					}
				}
				else if(iCounter == iAnimTime + iMoveTime)
				{
					foreach (_Effect_MovingAnimated xAn in lxEffectsLol)
					{
						xAn.bToBeDestroyed = true;
					}

					SoG.Program.game._EffectMaster_AddEffect(new SortedAnimated(v2EffectFinal, SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_EntranceIceBridge_Explode, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
					((SoG.Program.game.xEntityMaster.dbyxBagmen[0]) as SeasonChangeBagman).ChangeSeason(RenderMaster.PlayfieldRenderPass.Season_Winter, v2EffectFinal);
					iState = 2;
					iCounter = 0;
				}

			}
			else if (iState == 2)
			{
				this.iCounter++;

				int iWaitForColliderToBeGone = 12;

				// Equality means this fires once, since the counter keeps rising while the state
				// stays 2.
				if (this.iCounter == iWaitForColliderToBeGone)
				{
					this.colBridgeAntiCollider.bIsActive = false;
				}
			}
		}

		/// <summary>
		/// Steps the ring center 0.7 px toward a fixed end point. On arrival it destroys the
		/// particles, switches to winter and enters state 2. Otherwise it lays the particles evenly
		/// on a circle of radius up to 50. fRadiusMod is the distance travelled from the orb
		/// divided by the whole distance, passed through a Utility mapping. A value of 0 would
		/// rotate the ring by 0.15 rad per call and a value of 1 by 0.075 rad.
		/// </summary>
		private void UpdateEffect()
		{
			Vector2 v2EndCenter = new Vector2(459, 521);

			int iCount = lxEffectsLol.Count;

			float fCloseEnough = 0.7f;
			if (Vector2.Distance(v2EndCenter, this.v2EffectCenter) > fCloseEnough)
			{
				this.v2EffectCenter += Utility.Normalize(v2EndCenter - v2EffectCenter) * fCloseEnough;
			}
			else
			{
				for (int i = 0; i < iCount; i++)
				{
					lxEffectsLol[i].bToBeDestroyed = true;
				}

				((SoG.Program.game.xEntityMaster.dbyxBagmen[0]) as SeasonChangeBagman).ChangeSeason(RenderMaster.PlayfieldRenderPass.Season_Winter, v2EndCenter);
				iState = 2;
				iCounter = 0;

				return;
			}

			float fRadiusMod = Vector2.Distance(xSeasonChangeOrb.xTransform.v2Pos, this.v2EffectCenter) / Vector2.Distance(v2EndCenter, xSeasonChangeOrb.xTransform.v2Pos);
			fRadiusMod = Utility.Percent_RealAndragrad(fRadiusMod);

			fEffectRotationOffset += 0.15f * (0.5f + 0.5f * (1 - fRadiusMod));


			this.fEffectRadius = fRadiusMod * 50;

			for (int i = 0; i < iCount; i++)
			{
				// With 14 particles the spacing is 2π/14, about 0.449 rad.
				float fRadiant = fEffectRotationOffset + (i * MathHelper.TwoPi / iCount);

				lxEffectsLol[i].xTransform.v2Pos = this.v2EffectCenter + Utility.RadiansToVector2(fRadiant) * fEffectRadius;

				// Ghost images trail each particle only while the mapped value is below 0.95.
				if(fRadiusMod < 0.95f)
					SoG.Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(lxEffectsLol[i].xTransform.v2Pos, lxEffectsLol[i].xRenderComponent, 0.085f, 0.7f, 0f));
			}
		}

		/// <summary>
		/// Needs xSeasonChangeOrb set, since the ring center starts at its position. Each of the 14
		/// particles gets its own 2π/14 sector with a random angle inside it. Each starts 4 px
		/// above this bagman with a speed of 3 to 3.5. The lifetime argument is 500 plus (int)(5 ×
		/// fPercent), so 500 to 504.
		/// </summary>
		public void CreateEffect()
		{
			this.v2EffectCenter = xSeasonChangeOrb.xTransform.v2Pos;

			Random xRandom = Program.GetTheGame().randomInVisual;

			int iCount = 14;
			float fBasicRadiant = MathHelper.TwoPi / iCount;
			for (int i = 0; i < iCount; i++)
			{
				float fRadiant = fBasicRadiant * i + (float)xRandom.NextDouble() * fBasicRadiant;
				Vector2 v2Dir = Utility.RadiansToVector2(fRadiant);

				float fPercent = (float)xRandom.NextDouble();

				_Effect_MovingAnimated xNew = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xTransform.v2Pos + new Vector2(0, -4), SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_EntranceIceBridge_Particle, v2Dir * (3f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.5f), 500 + (int)(5 * fPercent), 15, 0.93f, RenderMaster.SubRenderLayer.Unregistered));
				xNew.xRenderComponent.fVirtualHeight = 500;

				lxEffectsLol.Add(xNew);
			}

			this.UpdateEffect();
		}

		public override void OnInstruction(byte byInstructionID, params float[] afParams)
		{
			// Any other instruction ID is ignored.
			if (byInstructionID == 0)
			{
				iState = 1;
				CreateEffect();
			}
		}

	}
}

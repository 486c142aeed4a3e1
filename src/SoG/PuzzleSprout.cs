/*
 * Drives a climbable sprout through its growth states. A hit during animation 0 switches to
 * animation 10 and broadcasts the hit. An animation event whose first value is 0 then activates
 * the object and registers a sphere collider. A network instruction of 0 runs GrowUp, while
 * InstaGrow jumps straight to animation 2 with the collider.
 */
using Microsoft.Xna.Framework;
using System;

namespace SoG
{
	public class PuzzleSprout : ClimbUp
	{
		public FlagCodex.FlagID enFlagID;
		public ShowExamineIconTrigger xExamineIcon;

		public DialogueInteractionTrigger xDialTrigger;
		public FlagInteractionTrigger xFlagTrigger;

		/// <summary>
		/// Zeroes the icon's fade hold and hitbox layers before cancelling it; a null icon is
		/// skipped.
		/// </summary>
		public void RemoveExamineIcon()
		{
			if (this.xExamineIcon != null)
			{
				this.xExamineIcon.iDontFade = 0;
				this.xExamineIcon.colHitbox.ibitLayers = 0;
				this.xExamineIcon.Cancel();
			}
		}

		public void GrowUp()
		{
			this.xRenderComponent.SwitchAnimation(1);
			if (this.xExamineIcon != null)
			{
				this.xExamineIcon.colHitbox.ibitLayers = 0;
			}
			// Only these four zones add a flag; in any other zone the sprout grows without one.
			if (CAS.CurrentZone == Level.ZoneEnum.FirstPillarMountainTop)
				CAS.Flags.Add(FlagCodex.FlagID._Puzzle_PillarMountainsSprout);
			else if (CAS.CurrentZone == Level.ZoneEnum.HalloweenForestWest)
				CAS.Flags.Add(FlagCodex.FlagID._Puzzle_HalloweenSprout);
			else if (CAS.CurrentZone == Level.ZoneEnum.WinterLand_Right)
				CAS.Flags.Add(FlagCodex.FlagID._Puzzle_WinterlandSprout);
			else if (CAS.CurrentZone == Level.ZoneEnum.FlyingTemple_LeftHub_OutsideBridge)
				CAS.Flags.Add(FlagCodex.FlagID._Puzzle_FlyingFortressSprout);

			if(xDialTrigger != null)
				xDialTrigger.colInteractCollider.bIsActive = false;
			if(xFlagTrigger != null)
				xFlagTrigger.colInteractCollider.bIsActive = false;
		}

		public void CreateTrollCollider()
		{
			// A sphere of radius 13 at offset (16, -15) from the sprout, on the sprout's current
			// collider layer; each call registers another one.
			Vector2 v = this.xTransform.v2Pos + new Vector2(16, -15);
			SphereCollider sphr = new SphereCollider(13, v, 0f);
			sphr.ibitLayers = this.xCollisionComponent.ibitCurrentColliderLayer;
			Program.game.xCollisionMaster.RegisterStaticCollider(sphr);
		}

		public void InstaGrow()
		{
			this.xRenderComponent.SwitchAnimation(2);
			CreateTrollCollider();
			this.bActive = true;
		}

		public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
		{
			if (this.xRenderComponent.iActiveAnimation == 0)
			{
				// NextDouble is in [0, 1), so the factor lies in [0.85, 1.15).
				this.xRenderComponent.SwitchAnimation(10, Animation.CancelOptions.RestartIfPlaying, 0.85f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.3f);

				Program.GetTheGame()._DynamicEnvironment_SendOnHit(this.iID);
			}
		}


		public override void OnAnimationCallback(AnimationInstruction xIns)
		{
			if (xIns.xEvent.afAlterableValues[0] == 0f)
			{
				this.bActive = true;

				CreateTrollCollider();
			}
		}

		public override void OnNetworkInstruction(params float[] p_af)
		{
			if (p_af[0] == 0f)
			{
				this.GrowUp();
			}
		}
	}
}

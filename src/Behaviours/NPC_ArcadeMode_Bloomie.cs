/*
 * Turns the owning enemy toward the local player by comparing X positions: animation 6 switches to
 * 22 when the player is to its left, and 7 switches to 23 when the player is to its right. Each
 * animation callback is passed on to xDummy as a hit with no attack data, when xDummy is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Behaviours.EnemyBehaviours;
using Behaviours;

namespace Behaviours
{
	public class NPC_ArcadeMode_Bloomie : EnemyBehaviour
	{
		int iCounter;

		bool bInited;

		public NPC_ArcadeMode_Bloomie(SoG.Enemy xEnemy)
		{
			xOwner = xEnemy;
			bRunClientUpdate = true;
		}

		public override void OnClientUpdate()
		{
		}

		public override void OnUpdate()
		{
			if (!bInited)
			{
				bInited = true;
			}

			// iCounter rises once per OnUpdate, so the check below passes on every 180th update.
			++iCounter;

			if (xOwner.xRenderComponent.iActiveAnimation == 6)
			{
				if (Program.game.xLocalPlayer.xEntity.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X)
				{
					xOwner.xRenderComponent.SwitchAnimation(22);
				}
			}
			if (xOwner.xRenderComponent.iActiveAnimation == 7)
			{
				if (Program.game.xLocalPlayer.xEntity.xTransform.v2Pos.X > xOwner.xTransform.v2Pos.X)
				{
					xOwner.xRenderComponent.SwitchAnimation(23);
				}
			}

			if (xOwner.xRenderComponent.iActiveAnimation == 6 ||
				xOwner.xRenderComponent.iActiveAnimation == 7)
			{
				if (iCounter % 180 == 0)
				{
					CAS.RandomInVisual.Next(3);
				}
			}
		}

		public HitStuff xDummy;
		public override void OnAnimationCallback(AnimationInstruction xIns)
		{
			if (xDummy != null)
			{
				xDummy.OnHitByAttack(null, null);
			}
		}
	}
}

/*
 * Follows a player and scatters small, medium and big flowers around them, spawning more often
 * while the player moves. Init reads the owner's player ID; with no match, xSpellOwner stays null
 * and Update does nothing. Each update runs one spawn tick plus up to five more, depending on how
 * far the owner moved, and each tick advances iExistTimer against three spawn intervals. The
 * instance is flagged for removal by an animation event, by server instruction 0, by Kill or when
 * the owner's connection leaves, and OnDestroy sends instruction 0 so client copies end too.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using Watchers;
using Watchers;

namespace SoG
{
	public class _Ridiculon_SpringFlowerCharm : IRidiculonInstance
	{
		public int iExistTimer = 0;
		public bool bDying = false;
		/// <summary>
		/// Owner position from the previous update. StartupAndRefresh resets it so a jump in
		/// position is not counted as movement.
		/// </summary>
		Vector2 v2OwnerPositionLastFrame = Vector2.Zero;

		public _Ridiculon_SpringFlowerCharm()
		{
			bSendOwnerID = true;
			bSendNetworkUpdates = false;
			bPersistent = true;
		}

		public override void Init(InMessage msg, params float[] p_afInitFloats)
		{
			// The owner ID is read first, and if no player matches it, the instance stays
			// ownerless and inert.
			long iSpellOwner = msg.ReadInt64();

			if (Program.GetTheGame().dixPlayers.ContainsKey(iSpellOwner))
			{
				xSpellOwner = Program.GetTheGame().dixPlayers[iSpellOwner].xEntity;
				StartupAndRefresh();
			}
		}
		/// <summary>
		/// Re-syncing the last position on refresh stops the gap since the last update from
		/// counting as travel.
		/// </summary>
		public override void RefreshPersistent()
		{
			if (xSpellOwner != null) StartupAndRefresh();
		}

		public void StartupAndRefresh()
		{
			v2OwnerPositionLastFrame = xSpellOwner.xTransform.v2Pos;
		}

		public override void OnAnimationCallback(AnimationInstruction xIns)
		{
			// Only an event whose first alterable value is 0 ends the instance.
			if (xIns.xEvent.afAlterableValues[0] == 0f)
			{
				bToBeDestroyed = true;
			}
		}

		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			// Instruction 0 is the one OnDestroy sends, so a client copy ends when the server copy
			// does.
			if (byInstructionID == 0)
			{
				bToBeDestroyed = true;
			}
		}

		public override void ClientUpdate()
		{
			Update();
		}

		public void Kill()
		{
			bToBeDestroyed = true;
		}

		public override void Update()
		{
			if (xSpellOwner != null)
			{
				// Once the owner's connection is gone the instance is flagged, though this update
				// still runs to its end.
				if (!Program.game.dixPlayers.ContainsKey((xSpellOwner as PlayerEntity).Owner.iConnectionIdentifier))
				{
					bToBeDestroyed = true;
				}
			}
			else return;

			// While locked, the last position is not refreshed, so after unlocking the whole
			// distance moved while locked counts at once, still capped.
			if ((xSpellOwner as PlayerEntity).bInLockedState) return;

			float fDistSinceLastFrame = Vector2.Distance(v2OwnerPositionLastFrame, xSpellOwner.xTransform.v2Pos);
			v2OwnerPositionLastFrame = xSpellOwner.xTransform.v2Pos;

			int iHearts = 1;
			// Half a pixel of travel adds one tick: moving 1.2 gives (int)2.4 = 2 extra, 3 ticks
			// in all, and the cap keeps it at 6.
			if (fDistSinceLastFrame > 0f) iHearts += (int)Math.Min(fDistSinceLastFrame / 0.5f, 5f);

			for (int i = 0; i < iHearts; i++)
			{
				iExistTimer++;


				int iCoolDown = 10;
				// Small flowers appear every 10 ticks, at a random distance of up to 7 from the
				// owner.
				if (iExistTimer % iCoolDown == 0)
				{
					Vector2 v2 = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 7.0f + xSpellOwner.xTransform.v2Pos;
					IEffect _F1 = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2, SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_SmallFlowers_Small_Random,
						RenderMaster.SubRenderLayer.Sorted));

					// Spawned flowers copy the owner's virtual height so they sort at the owner's
					// level.
					_F1.xRenderComponent.fVirtualHeight = (xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight;
					_F1.xRenderComponent.AsAnimated().SwitchAnimation(1);


					// The flower is handed to a watcher that fades it out and ends it, so nothing
					// here needs to remove it later.
					Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(_F1.xRenderComponent, 40, 60, _F1, 1f, 0f));
				}

				iCoolDown = 20;
				// Remainder 3 of 20 never falls on a multiple of 10, so medium flowers never spawn
				// on the same tick as small ones.
				if (iExistTimer % iCoolDown == 3)
				{
					Vector2 v2 = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 7.0f + xSpellOwner.xTransform.v2Pos;
					IEffect _F1 = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2, SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_SmallFlowers_Medium_Random,
						RenderMaster.SubRenderLayer.Sorted));

					_F1.xRenderComponent.fVirtualHeight = (xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight;
					_F1.xRenderComponent.AsAnimated().SwitchAnimation(1);

					Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(_F1.xRenderComponent, 40, 60, _F1, 1f, 0f));
				}

				iCoolDown = 40;
				// Every multiple of 40 is also a multiple of 10, so each big flower spawns on the
				// same tick as a small one, always exactly 7 from the owner.
				if (iExistTimer % iCoolDown == 0)
				{
					Vector2 v2 = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 7.0f + xSpellOwner.xTransform.v2Pos;
					IEffect _F1 = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2, SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_SmallFlowers_Big_Random,
						RenderMaster.SubRenderLayer.Sorted));

					_F1.xRenderComponent.fVirtualHeight = (xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight;
					_F1.xRenderComponent.AsAnimated().SwitchAnimation(1);

					Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(_F1.xRenderComponent, 40, 60, _F1, 1f, 0f));
				}
			}
		}
		public override void UpdatePosition()
		{
			xTransform.DoPush(1f);
		}
		public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
		{

		}
		public override void OnDestroy()
		{
			// Tells clients to run instruction 0 before the base teardown.
			SendClientInstruction(0);
			base.OnDestroy();
		}
	}
}

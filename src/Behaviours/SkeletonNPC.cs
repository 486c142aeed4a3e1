/*
 * Runs a skeleton enemy whose action state, locked-on player and death are driven by the server
 * and mirrored on clients through network messages and instruction 0. OnUpdate advances a shared
 * counter and handles an optional extra head. CreateAndAttachHead only raises a flag. The head
 * effect is created when the owner's rendered frame reaches 8, and the owner switches to animation
 * 110 39 updates later. From then on, each update places the head from a per-animation, per-frame
 * offset table. Kill runs once, guarded by bGonnaDie, whether it is reached from OnDeathOverride
 * or from the server instruction.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Behaviours.EnemyBehaviours;

namespace Behaviours
{
	public class SkeletonNPC : EnemyBehaviour
	{
		/// <summary>
		/// These values travel as int in SendAction and are cast back in OnAdvancedNetworkMessage,
		/// so server and clients must share this order.
		/// </summary>
		public enum Action : int
		{
			Chillin,
			Walkin,
			NormalAttack,
			TakingDamage,
			SpecialAttack,
		}

		/// <summary>
		/// distance in which you become agressive towards a player
		/// </summary>
		public float fAggroDistance = 200f;

		/// <summary>
		/// Incremented by each active OnUpdate and reset to 0 by network messages. A negative value
		/// together with sSubAction "Wait" holds the wait until the counter climbs back to 0.
		/// </summary>
		public int iCounter;
		Vector2 v2RandMoveDir = Vector2.Zero;

		/// <summary>
		/// Set once by Kill. It makes later Kill calls return early and ends OnUpdate right after
		/// the head handling.
		/// </summary>
		bool bGonnaDie;

		int iCurrentSpeed;

		/// <summary>
		/// Consumed by OnUpdate on the first update whose rendered frame is 8. That update creates
		/// the head and starts the 39-update countdown in iSwitchToBruleHeadAnimationIn.
		/// </summary>
		public bool bAttachBruleHeadAtNextOpportunity;
		public int iSwitchToBruleHeadAnimationIn;
		public SortedAnimated xHead;
		/// <summary>
		/// Keyed by the owner's active animation id, with one render offset per rendered frame.
		/// Every list holds 18 entries, so only frames 0 to 17 of a listed animation can be looked
		/// up.
		/// </summary>
		public Dictionary<ushort, List<Vector2>> dilv2HatOffsets = new Dictionary<ushort, List<Vector2>>();
		public string sSubAction = "";
		public Action enCurrentAction;

		List<int> liIdleGupp = new List<int>(new int[] {0,1,1,2,3,4,4,5,5,4,4,3,2,1,1,0,0});
		public SkeletonNPC(SoG.Enemy xEnemy)
		{
			xOwner = xEnemy;

			// Rogue-like mode starts at the same 1000 that MakeAgressive sets.
			if (Program.game.xStateMaster.enGameMode == SoG.StateMaster.GameModes.RogueLike)
			{
				fAggroDistance = 1000f;
			}

			dilv2HatOffsets[0] = new List<Vector2>(
				new Vector2[] { new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21),
				new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21),
				new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21),
				new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21)});
			
			dilv2HatOffsets[1] = new List<Vector2>(
				new Vector2[] { new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21),
				new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21),
				new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21),
				new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21)});
			
			dilv2HatOffsets[2] = new List<Vector2>(
				new Vector2[] { new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21),
				new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21),
				new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21),
				new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21)});

			dilv2HatOffsets[100] = new List<Vector2>(
				new Vector2[] { new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21),
				new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21),
				new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21),
				new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21)});

			dilv2HatOffsets[3] = new List<Vector2>(
				new Vector2[] { new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21),
				new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21),
				new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21),
				new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21), new Vector2(36, 21)});

			dilv2HatOffsets[4] = new List<Vector2>(
				new Vector2[] { new Vector2(45, 17), new Vector2(44, 19), new Vector2(44, 20), new Vector2(44, 20),
				new Vector2(48, 17), new Vector2(49, 17), new Vector2(49, 17), new Vector2(49, 17), new Vector2(50, 16),
				new Vector2(50, 16), new Vector2(51, 18), new Vector2(43, 20), new Vector2(44, 19), new Vector2(44, 19),
				new Vector2(44, 19), new Vector2(44, 19), new Vector2(44, 20), new Vector2(44, 18)});

			// Shifts each offset in place, e.g. the first entry (45, 17) + (-22, -8) becomes (23,
			// 9).
			for (int i = 0; i < dilv2HatOffsets[4].Count; ++i)
			{
				dilv2HatOffsets[4][i] += new Vector2(-22, -8);
			}

			dilv2HatOffsets[5] = new List<Vector2>(
				new Vector2[] { new Vector2(22, 16), new Vector2(23, 18), new Vector2(23, 19), new Vector2(23, 19),
				new Vector2(21, 15), new Vector2(20, 15), new Vector2(20, 15), new Vector2(20, 15), new Vector2(19, 14),
				new Vector2(18, 14), new Vector2(20, 14), new Vector2(28, 19), new Vector2(27, 20), new Vector2(27, 19),
				new Vector2(27, 19), new Vector2(27, 19), new Vector2(27, 20), new Vector2(25, 18)});
			for (int i = 0; i < dilv2HatOffsets[5].Count; ++i)
			{
				dilv2HatOffsets[5][i] += new Vector2(-5, -7);
			}

			dilv2HatOffsets[6] = new List<Vector2>(
				new Vector2[] { new Vector2(25, 10), new Vector2(25, 12), new Vector2(25, 13), new Vector2(24, 13),
				new Vector2(27, 10), new Vector2(28, 9), new Vector2(28, 9), new Vector2(28, 9), new Vector2(27, 8),
				new Vector2(26, 8), new Vector2(28, 7), new Vector2(27, 14), new Vector2(25, 16), new Vector2(25, 15),
				new Vector2(25, 15), new Vector2(25, 15), new Vector2(25, 16), new Vector2(25, 12)});

			dilv2HatOffsets[7] = new List<Vector2>(
				new Vector2[] { new Vector2(38, 19), new Vector2(37, 21), new Vector2(37, 22), new Vector2(37, 22),
				new Vector2(39, 18), new Vector2(40, 18), new Vector2(40, 18), new Vector2(40, 18), new Vector2(41, 17),
				new Vector2(42, 17), new Vector2(44, 18), new Vector2(31, 22), new Vector2(32, 23), new Vector2(32, 22),
				new Vector2(32, 22), new Vector2(32, 22), new Vector2(32, 23), new Vector2(35, 21)});
			for (int i = 0; i < dilv2HatOffsets[7].Count; ++i)
			{
				dilv2HatOffsets[7][i] += new Vector2(-19, -8);
			}
		}

		public override void MakeAgressive()
		{
			fAggroDistance = 1000;
		}

		public override void OnDeathOverride(AttackPhase xKillingAP)
		{
			// Only a non-client runs the death. Clients reach Kill through instruction 0 in
			// InstructionsFromServer.
			if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
			{
				Vector2 v2Momentum = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
				float fDamageModifier = xKillingAP.xStats.fDamageModifier;
				if (fDamageModifier > 1.5f)
				{
					fDamageModifier = 1.5f;
				}
				v2Momentum *= fDamageModifier;

				Kill();

				SendClientInstruction(0);
			}
		}

		/// <summary>
		/// Turns off combat colliders, makes movement colliders ghosts, cancels the current attack
		/// phase and stops taking animation and position from the server. Because of the guard, the
		/// server's call and the instruction path can both arrive without repeating the work.
		/// </summary>
		public void Kill()
		{
			if (bGonnaDie)
				return;

			xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
			xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

			xOwner.xAttackPhase.CancelPhase();

			xOwner.bSyncAnimationWithServer = false;
			xOwner.bSyncNetworkPosition = false;

			bGonnaDie = true;
		}
		#region Segmented Methods
		/// <summary>
		/// Clears sSubAction, so any sub-action has to be assigned after this call, as the type 1
		/// message handler does.
		/// </summary>
		private void ChangeAction(Action enChangeTo)
		{
			enCurrentAction = enChangeTo;
			sSubAction = "";
		}

		/// <summary>
		/// Only the server sends. The layout is byte 1, int action, string sub-action and bool
		/// reset, which must match the reading order of type 1 in OnAdvancedNetworkMessage.
		/// </summary>
		private void SendAction(bool bResetCounter)
		{
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				OutMessage xMsg = CreateMessage(false);
				xMsg.Write((byte)1);
				xMsg.Write((int)enCurrentAction);
				xMsg.Write(sSubAction);
				xMsg.Write(bResetCounter);
				SendMessage(xMsg);
			}
		}
		#endregion

		public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
		{
			// Shielded hits and disabled effects produce no impact effect.
			if (!xAtColData.bShielded && Program.game.bEffectsOn)
			{
				IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact,
					SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1,
					RenderMaster.SubRenderLayer.Unregistered,
					Level.WorldRegion.NotLoaded));
				// The effect's height is stacked on the owner's height. Its transform is replaced
				// by xBaseStats.xOwner's, so it follows that entity, drawn 10 pixels higher.
				xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
				xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
				xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
			}
		}

		/// <summary>
		/// Creation is deferred to OnUpdate, which waits for rendered frame 8 of the current
		/// animation.
		/// </summary>
		public void CreateAndAttachHead()
		{
			bAttachBruleHeadAtNextOpportunity = true;
		}
		public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
		{
			base.OnHitByAttack(xAtColData, xAtPhase);
			// A hit widens aggro to at least 500, keeping the 1000 given by MakeAgressive or rogue-like mode.
			fAggroDistance = Math.Max(fAggroDistance, 500f);
		}
		public override void OnAdvancedNetworkMessage(InMessage msg)
		{
			byte type = msg.ReadByte();

			if (type == 0)
			{
				// A null actor means no target, so the skeleton falls back to Chillin with a fresh
				// counter.
				xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);

				if (xPlayerLockedOnto == null)
				{
					ChangeAction(Action.Chillin);
					iCounter = 0;
				}
			}
			else if (type == 1)
			{
				Action enChangeTo = (Action)msg.ReadInt32();
				ChangeAction(enChangeTo);
				sSubAction = msg.ReadString();
				bool bResetCounter = msg.ReadBoolean();
				if (bResetCounter)
					iCounter = 0;
			}
		}
		
		/// <summary>
		/// Instruction 0 is the one sent by OnDeathOverride on the server.
		/// </summary>
		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			if (byInstructionID == 0)
			{
				Kill();
			}
		}

		public override void OnAnimationCallback(AnimationInstruction xIns)
		{
			float fType = xIns.xEvent.afAlterableValues[0];
		}

		public override void OnClientUpdate()
		{
			// Runs the normal update, then at most one extra render-and-update step per call while
			// a client delay remains.
			OnUpdate();
			// The bInCatchUpUpdate flag stops the extra catch-up update from nesting; each call spends one step
			// of iClientDelayToCover.
			if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
			{
				bInCatchUpUpdate = true;
				xOwner.xRenderComponent.Update();
				OnUpdate();
				iClientDelayToCover--;
				bInCatchUpUpdate = false;
			}
		}
		/// <summary>
		/// Steps run in this order: counter, head countdown, head creation and head placement, so
		/// the head keeps following the owner even after Kill; only the Wait handling is skipped
		/// once dying.
		/// </summary>
		public override void OnUpdate()
		{
			if (!bActive)
				return;

			++iCounter;

			if (iSwitchToBruleHeadAnimationIn > 0)
			{
				// Counts down from the 39 set at head creation and switches the owner to animation
				// 110 exactly when it reaches 0.
				if (--iSwitchToBruleHeadAnimationIn == 0)
					xOwner.xRenderComponent.SwitchAnimation(110);
			}

			if (bAttachBruleHeadAtNextOpportunity && xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 8)
			{
				Dictionary<ushort, Animation> z = new Dictionary<ushort, Animation>();
				// The head gets its own one-animation set under id 100, which CreateChameleon
				// starts with.
				z[100] = new Animation(100, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Ghost Ship/HeadlessSkeleton/HeadAdded"), new Vector2(31, 32),4,10,26,41, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] { });
				xHead = Program.game._EffectMaster_AddEffect( SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, 100, z));
				xHead.xRenderComponent.AsAnimated().TurnToTwilightOnly();
				xHead.xRenderComponent.fVirtualHeight = 8;
				bAttachBruleHeadAtNextOpportunity = false;
				iSwitchToBruleHeadAnimationIn = 39; // animation time for switch to brule head
			}

			// The offset undoes the owner's animation offset, then adds the table entry for the
			// current frame plus (5, 2) and the owner's vertical render offset. For animation 4,
			// frame 0 this gives (23, 9) + (5, 2) = (28, 11) before the undo.
			if (xHead != null && dilv2HatOffsets.ContainsKey(xOwner.xRenderComponent.iActiveAnimation))
			{
				Vector2 pos2 = dilv2HatOffsets[xOwner.xRenderComponent.iActiveAnimation][xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame];
				xHead.xTransform.v2Pos = xOwner.xTransform.v2Pos;
				// One unit above the owner so the head draws over the body.
				xHead.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1f;
				xHead.xRenderComponent.v2OffsetRenderPos = -xOwner.xRenderComponent.GetCurrentAnimation().v2PositionOffset;
				xHead.xRenderComponent.v2OffsetRenderPos += pos2 + new Vector2(5,2);
				xHead.xRenderComponent.v2OffsetRenderPos.Y += xOwner.xRenderComponent.v2OffsetRenderPos.Y;
				// The head's animation index follows the owner's facing direction.
				xHead.xRenderComponent.AsAnimated().SwitchAnimation(xOwner.byAnimationDirection);
				xHead.xRenderComponent.fAlpha = xOwner.xRenderComponent.fAlpha;
			}

            if (xOwner.xRenderComponent.iActiveAnimation == 100)
            {
                int iFrameApt = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
				int i = liIdleGupp.Count;
            }
			
			if (bGonnaDie)
				return;
			
			// Ends a Wait sub-action once the counter is no longer negative.
			if (sSubAction == "Wait" && iCounter >= 0)
				sSubAction = "";

			
		}
	}
}

/*
 * Runs the boss's action scheduling, network sync and hit reactions. Actions are read from a text
 * file into a list. GetNextAction takes the head of the server's queue, or on clients the dummy
 * actions the server sent through sub-instructions 3 and 4. GetWaitTimeOfAction turns meta wait
 * actions into counts that shrink on higher difficulty. The server pushes state through SendAction
 * and SendClientInstruction, and clients apply it in OnAdvancedNetworkMessage, reading fields in
 * the order they were written. Kill sets bGonnaDie, which then stops potion theft, the earth spike
 * animation and any further Kill.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Watchers;
using SoG;

namespace Behaviours
{
    public partial class ZhamlaFinalAI : EnemyBehaviour
    {
		/// <summary>
		/// Each line must be an Action member name, and Enum.Parse throws on an unknown name or a
		/// blank line. Any exception stops reading and stores its text in xOwner.sTag, but the
		/// lines parsed before it are still returned.
		/// </summary>
		public List<Action> LoadActionsFromFile(string sPath)
		{

			List<Action> lenNewQueue = new List<Action>();
			try
			{
				using (StreamReader xFile = new StreamReader(sPath))
				{
					while (!xFile.EndOfStream)
					{
						string sLine = xFile.ReadLine();
						Action enLine = (Action)Enum.Parse(typeof(Action), sLine);
						lenNewQueue.Add(enLine);
					}
				}
			}
			catch (Exception ex)
			{
				xOwner.sTag = ex.ToString();
			}

			return lenNewQueue;
		}

		public void FadeInTargetIndicator()
		{
			// Sharing the locked player's transform makes the indicator follow that player, while
			// the fade and scale watchers run together.
			xTargetIndicator.xRenderComponent.xTransform = xPlayerLockedOnto.xTransform;
			Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xTargetIndicator.xRenderComponent, 4, 1f), false);
			Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent(xTargetIndicator.xRenderComponent, 4, 1.4f, 0, ScaleInRenderComponent.DimensionToScale.Both, 1f), false);
		}

		public void FadeOutTargetIndicator()
		{
			// An indicator that is already invisible gets no fade-out watcher.
			if (xTargetIndicator.xRenderComponent.fAlpha > 0f)
			{
				Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xTargetIndicator.xRenderComponent, 4, 1f, 0f), true);
			}
		}

		public void RenderInfernoWindBackground(SpriteBatch spriteBatch)
		{
			for (int i = 0; i < lxInfernoWindBackgroundPieces.Count; i++)
			{

				// Pieces whose wind is marked for destruction are skipped but stay in the list.
				if (lxInfernoWindBackgroundPieces[i].xSourceWind.bToBeDestroyed) continue;

				Rectangle recSource = lxInfernoWindBackgroundPieces[i].xSourceWind.xRenderComponent.GetCurrentAnimation().recCurrentFrame;
				for (int j = 0; j < lxInfernoWindBackgroundPieces[i].lv2Offsets.Count; j++)
				{
					// Each offset redraws the wind's current frame in screen space (world position
					// minus camera top-left). The colour is multiplied by fScale, so a scale of
					// 0.5 also halves colour and alpha.
					spriteBatch.Draw(txInfernoWindBkgVer, lxInfernoWindBackgroundPieces[i].xSourceWind.xTransform.v2Pos + lxInfernoWindBackgroundPieces[i].xSourceWind.xRenderComponent.v2OffsetRenderPos + lxInfernoWindBackgroundPieces[i].lv2Offsets[j] - CAS.Camera.v2TopLeft, new Rectangle?(recSource), lxInfernoWindBackgroundPieces[i].xSourceWind.xRenderComponent.cColor * lxInfernoWindBackgroundPieces[i].xSourceWind.xRenderComponent.fScale, 0f, new Vector2(22f, 21f), 1f, SpriteEffects.None, 0f);
				}
			}
		}

		/// <summary>
		/// Clients keep no queue and return the last dummy actions received. The server reads its
		/// queue without changing it. With queue [Meta_ShortWait, X], skipping waits gives X and
		/// not skipping gives Meta_ShortWait. An empty queue, or one holding only skipped waits,
		/// gives Chillin.
		/// </summary>
		public Action GetNextAction(bool bSkipWaits)
		{
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
			{
				if (bSkipWaits)
				{
					return enClientNextDummyAction_NonWait;
				}
				return enClientNextDummyAction_Wait;
			}
			else
			{
				for (int i = 0; i < lenActionQueue.Count; i++)
				{
					if (bSkipWaits && IsWaitAction(lenActionQueue[i]))
					{
						continue;
					}
					return lenActionQueue[i];
				}

				return Action.Chillin;
			}
		}

		/// <summary>
		/// Any DifficultySetting above 0 shortens the wait, so ShortWait drops from 45 to 30.
		/// Meta_OpeningWait is 240 on every difficulty, and any non-wait action returns 0.
		/// </summary>
		public int GetWaitTimeOfAction(Action enAction)
		{
			int iReturn = 0;
			if (enAction == Action.Meta_ShortWait)
			{
				iReturn = 45;
				if (CAS.DifficultySetting > 0)
				{
					iReturn = 30;
				}
			}
			else if (enAction == Action.Meta_SuperShortWait)
			{
				iReturn = 30;
				if (CAS.DifficultySetting > 0)
				{
					iReturn = 20;
				}
			}
			else if (enAction == Action.Meta_MinimalWait)
			{
				iReturn = 16;
				if (CAS.DifficultySetting > 0)
				{
					iReturn = 10;
				}
			}
			else if (enAction == Action.Meta_MediumWait)
			{
				iReturn = 60;
				if (CAS.DifficultySetting > 0)
				{
					iReturn = 45;
				}
			}
			else if (enAction == Action.Meta_OpeningWait) iReturn = 240;

			return iReturn;
		}

		public void PlayerDrankHealthPotion(PlayerView xView)
		{
			if (bGonnaDie) return;

			bool bSkillActivation = true;
			// Theft is refused while a summon transition, another theft, a space jump, barrier
			// steal, elite echo or heal is under way. A clone spell smashes the potion instead.
			if (enMetaAction == Action.Meta_TransitionToSummonPhase ||
				dsoVariables.ContainsKey("PotionStealTarget") ||
				enCurrentAction == Action.Meta_SpaceJump_PostBraazlet || enMetaAction == Action.Meta_SpaceJump_PostBraazlet ||
				enMetaAction == Action.Meta_StealBarrier ||
				enMetaAction == Action.Meta_EliteEchoAttack ||
				enMetaAction == Action.Meta_Heal || enMetaAction == Action.Meta_SpaceJump
			   )
			{
				bSkillActivation = false;
			}

			if (bSkillActivation)
			{
				enCurrentAction = Action.StealHealthPot_Prepare;
				iCounter = 0;
				// Storing "PotionStealTarget" also blocks a second theft until it is removed.
				dsoVariables["PotionStealTarget"] = xView;
				dsoVariables["PotionStealRefreshCheck"] = 41;
				SendClientInstruction(68, new float[] { xView.xEntity.byPlayerNumberOnServer });
			}
			else
			{
				_EnemySpells_ZhamlaCloneHealthPotSmash xSpell = (_EnemySpells_ZhamlaCloneHealthPotSmash)Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_Zhamla_ShadowHealthPotionBreak, xOwner, Vector2.Zero);
				xSpell.xTarget = xView;
				xSpell.recHomeRectangle = recHomeRectangle;
				SendClientInstruction(69, new float[] { xView.xEntity.byPlayerNumberOnServer });
			}

			// The drinking player is locked in both branches.
			xView.xEntity.EnterLockedState();
		}

		public void GigaEarthSpikeCast()
		{
			// Does nothing during any potion-steal phase, so that animation is not overridden.
			if (bGonnaDie || enCurrentAction == Action.StealHealthPot_Go || enCurrentAction == Action.StealHealthPot_Prepare || enCurrentAction == Action.StealHealthPot_Recover) return;

			xOwner.xRenderComponent.SwitchAnimation(40);
			CAS.SoundSystem.PlayInterfaceCue("Zhamla_EarthFistBlastoff");
		}

		/// <summary>
		/// Relies on the declaration order of Action: every member between these two counts as a
		/// wait, so reordering the enum changes the result. IsAmaletAction works the same way.
		/// </summary>
		public bool IsWaitAction(Action enAction)
		{
			return enAction >= Action.Meta_ShortWait && enAction <= Action.Meta_MediumWait;
		}

		public bool IsAmaletAction(Action enAction)
		{
			return enAction >= Action.HelixWall && enAction <= Action.Meta_AmuletReqConfirm;
		}

		public void SetWorstClientDelay(int iDelay)
		{
			// Does nothing when the network role is the enum's default value. Delays above 10 are
			// cut to 10, with no lower bound, before being stored and sent.
			if (CAS.NetworkRole == default(NetworkHelperInterface.NetworkRole)) return;
			if (iDelay > 10) iDelay = 10;

			iWorstNetworkDelay = iDelay;
			SendClientInstruction(4, new float[] { iDelay });
			if (CAS.DebugAssert()) CAS.AddChatMessage("Delay Compensation: " + iDelay);
		}

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
			// Returns with no death while the bracelet is on or on a client. The push is the unit
			// vector from killer to boss, scaled by the damage modifier capped at 1.5: a modifier
			// of 2.0 gives length 1.5, and 0.8 gives 0.8.
			if (bBraceletIsOn || Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client) return;
			Vector2 v2PushDir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);

			float fMod = xKillingAP.xStats.fDamageModifier;
			if (fMod > 1.5f) fMod = 1.5f;
			v2PushDir *= fMod;

			Kill(v2PushDir);
			// The same vector goes to clients so they replay the death.
			SendClientInstruction(5, new float[] { v2PushDir.X, v2PushDir.Y });
        }

        public void Kill(Vector2 v2FlyDir)
        {
            // Repeat calls do nothing, but bGonnaDie is set only after all the setup below.
            if (bGonnaDie) return;

            enCurrentAction = Action.Dying_Start;
            iCounter = -4;
			Program.game.xStateMaster.iPauseFor = 2;
			xOwner.xRenderComponent.fAnimationTimeWarp = 0f;
			v2DeathPushDir = v2FlyDir;
			StopAmaletSound();
			CAS.Camera.SetShake(50);

			// A white 640×360 flash at 0.75 alpha with its own Camera, faded out by a watcher.
			RectangleRenderComponent xRec = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.White);
			xRec.xCamera = new Camera();
			xRec.fAlpha = 0.75f;
			Program.game.xRenderMaster.RegisterAboveSorted(xRec);
			float fAlpha = xRec.fAlpha;
			Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xRec, 4, fAlpha, 0f), true);

			if (xSpinEffect != null && !xSpinEffect.bToBeDestroyed) xSpinEffect.xRenderComponent.AsAnimated().SwitchAnimation(2);
			// Nine ghost images: for i=0 the fourth argument is 0.02 and the speed is 1× v2FlyDir;
			// for i=8 they are 0.06 and 6.2×.
			for (int i = 0; i < 9; i++)
			{
				VFX_GenericGhostImage xGhost = Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.White, 0.02f + 0.005f * i, 0.7f));
				Program.game._EffectMaster_AddEffect(new _Effect_GenericMoving(xGhost.xRenderComponent, v2FlyDir * (1f + i * 0.65f)));
			}

			// Combat collision is switched off, movement becomes ghost, the attack is cancelled
			// and animation and position stop syncing, so the death plays locally.
			xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
			xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
			xOwner.xAttackPhase.CancelPhase();
			xOwner.bSyncAnimationWithServer = false;
			xOwner.bSyncNetworkPosition = false;

			bGonnaDie = true;

			// Only non-clients tell the battle bagman (instruction 25).
			if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
			{
				Bagmen.EndGame_ZhamlaBattle xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_ZhamlaBattle>();
				if (xBagman != null) xBagman.OnInstruction(25, new float[] { });
			}
        }

		/// <summary>
		/// Clears sSubAction, so callers must set a sub-action after calling this.
		/// </summary>
		void ChangeAction(Action enChangeTo)
		{
			enCurrentAction = enChangeTo;
			sSubAction = "";
		}

		/// <summary>
		/// Layout is byte 1, int action, string sub-action, then bool. It must match branch 1 of
		/// OnAdvancedNetworkMessage.
		/// </summary>
		void SendAction(bool bResetCounter)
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

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
			// The impact effect uses the hit entity's transform so it follows that entity, raised
			// by the boss's virtual height.
			if (!xAtColData.bShielded && Program.game.bEffectsOn)
			{
				IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1));
				xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
				xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
				xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -10f);
			}
		}

		public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
		{
			// While the shield holds, it takes the full damage. The hit that brings it to zero or
			// below calls ShieldCrushed, and the base handler still runs afterwards.
			if (xOwner.xBaseStats.iShieldHP > 0)
			{
				xOwner.xBaseStats.TakeShieldDamage(xAtColData.iActualDamage);
				xOwner.xBaseStats.iDamageForReapersBlade = xAtColData.iActualDamage;
				xOwner.iHitEffect = 15;
				SendClientInstruction(72, new float[] { xAtColData.iActualDamage });

				if (xOwner.xBaseStats.iShieldHP <= 0)
				{
					ShieldCrushed();
				}
			}

			base.OnHitByAttack(xAtColData, xAtPhase);
			fAggroDistance = 500f;
		}

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
			// The first byte picks the sub-instruction, and unknown values are ignored.
			byte bySubInstruction = msg.ReadByte();

			if (bySubInstruction == 0) //PlayerLock-on
			{
				xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
				if (xPlayerLockedOnto == null)
				{
					ChangeAction(Action.Chillin);
					iCounter = 0;
				}
			}
			else if (bySubInstruction == 1)
			{
				// The int is narrowed to its low byte before becoming an Action.
				Action enOldAction = (Action)(byte)msg.ReadInt32();
				ChangeAction(enOldAction);
				sSubAction = msg.ReadString();

				bool bRestartCounter = msg.ReadBoolean();
				if (bRestartCounter)
				{
					iCounter = 0;
				}
			}
			else if (bySubInstruction == 2)
			{
				// Reads count, damage and delay step, then one UInt16 Y per bolt. Each bolt spans
				// the home rectangle's width, and a step of 10 gives delays 0, 10, 20.
				byte iNumberOfBolts = msg.ReadByte();
				byte byDamage = msg.ReadByte();
				byte byDelayDifference = msg.ReadByte();

				for (int i = 0; i < iNumberOfBolts; i++)
				{
					int iDelay = i * byDelayDifference;
					float fLeftY = msg.ReadUInt16();
					HelixLightning xBolt = new HelixLightning(new Vector2(recHomeRectangle.X, fLeftY), new Vector2(recHomeRectangle.Right, fLeftY), byDamage, iDelay);
					lxHelixLightnings.Add(xBolt);
				}

				// Bolt timing is offset by the client's delay in frames.
				iHelixLightningDelayCompensation = CAS.ClientDelayInFrames;
			}
			else if (bySubInstruction == 3)
			{
				// Branches 3 and 4 differ only in fading the indicator out or in. A player number
				// that is not found falls back to the main character.
				enClientNextDummyAction_NonWait = (Action)msg.ReadByte();
				enClientNextDummyAction_Wait = (Action)msg.ReadByte();
				PlayerView xView = Program.game._Player_GetPlayerViewByNumber(msg.ReadByte(), true);
				if (xView == null) xView = Program.game.xGameSessionData.xMainCharacter;
				xPlayerLockedOnto = xView.xEntity;
				FadeOutTargetIndicator();
			}
			else if (bySubInstruction == 4)
			{
				enClientNextDummyAction_NonWait = (Action)msg.ReadByte();
				enClientNextDummyAction_Wait = (Action)msg.ReadByte();
				PlayerView xView = Program.game._Player_GetPlayerViewByNumber(msg.ReadByte(), true);
				if (xView == null) xView = Program.game.xGameSessionData.xMainCharacter;
				xPlayerLockedOnto = xView.xEntity;
				FadeInTargetIndicator();
			}
        }
    }
}

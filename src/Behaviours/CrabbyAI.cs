/*
 * Runs a Crabby enemy as a frame-driven state machine. OnUpdate increments iCounter every update
 * and branches on enCurrentAction. Chillin picks a target and then starts a close lunge, a charge
 * or a short wander. A charge runs with a registered hitbox until it times out or bounces off
 * something. The server makes every decision and mirrors it through SendClientInstruction, which
 * clients replay in InstructionsFromServer, and OnClientUpdate runs extra updates so clients catch
 * up. Animation callbacks return attack, impact and stun states to Chillin. iCounter and
 * v2RandMoveDir are shared by all states, and each state reads them differently.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Behaviours
{
	/// <summary>
	/// Behaviour of the Crabby enemy.
	/// </summary>
	public class CrabbyAI : EnemyBehaviour
	{
		/// <summary>
		/// SendAction writes these values as ints and OnAdvancedNetworkMessage casts them back, so
		/// renumbering a member changes what server and client agree on.
		/// </summary>
		public enum Action
		{
			Chillin = 0,
			WalkinChill = 1,
			WalkinAttack = 2,
			NormalAttack = 3,
			TakingDamage = 4,
			ChargeStart = 5,
			ChargeRun = 6,
			ChargeImpact_NoStun = 7,
			Stunned = 8,
			Stunned_Recovering = 9,
			SpawningFromWater = 10,
			SpawningFromCeiling = 11,
		}

		/// <summary>
		/// Every state change resets this frame counter. A negative value acts as a delay, because
		/// Chillin only decides once it is 0 or more; for example, -50 after a wander gives 50 idle
		/// updates.
		/// </summary>
		public int iCounter;
		/// <summary>
		/// Compared against a random double in Chillin. It grows by 0.2 on each failed roll and on
		/// each hit taken, and it drops to 0 when an attack or charge starts.
		/// </summary>
		public float fAggressionChance;
		/// <summary>
		/// Kill sets this once. It makes Kill run only once, and it halts OnUpdate after the
		/// counter and sync-countdown steps.
		/// </summary>
		private bool bGonnaDie;
		private int iCurrentSpeed;
		/// <summary>
		/// Started by animation callback value 10. The charge-run start stops it and clears it.
		/// </summary>
		public SoundSystem.CueWrapper xChargeStartup;

		public CrabbyAI.Action enCurrentAction;

		/// <summary>
		/// xChargeAP is non-null only while a charge hitbox is registered. OnAttackHit and
		/// BounceBack use that to tell a charge hit from an ordinary one.
		/// </summary>
		private AttackPhase xChargeAP, xChargeAP_Enemy;

		/// <summary>
		/// Shadow used only by the ceiling drop. It starts invisible and grows as the Crabby falls,
		/// and it is unregistered on landing.
		/// </summary>
		private StaticRenderComponent rcShadow;
		/// <summary>
		/// OnUpdate decrements this every update and re-enables position and animation sync only
		/// when the value hits exactly 0. After that it goes negative and does not fire again.
		/// </summary>
		public int iResetNetworkSettingsIn;

		/// <summary>
		/// Meaning depends on the state. It is a unit wander or charge direction, a per-update
		/// lunge step in WalkinAttack that need not be unit length, the one-unit drift out of
		/// water, or the reversed slide after a bounce.
		/// </summary>
		private Vector2 v2RandMoveDir = Vector2.Zero;
		/// <summary>
		/// The value "Wait" makes OnUpdate return early until iCounter reaches 0. ChangeAction
		/// clears it, and SendAction sends it to clients.
		/// </summary>
		public string sSubAction = "";


		public CrabbyAI(Enemy xEnemy)
		{
			// The aggro radius starts at 1000, the same value MakeAgressive sets.
			xOwner = xEnemy;
			fAggroDistance = 1000;

			if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
			{
				fAggroDistance = 1000;
			}
		}


		public override void MakeAgressive()
		{
			fAggroDistance = 1000;
		}


		public override void OnDeathOverride(AttackPhase xKillingAP)
		{
			// Only the non-client side runs this. It kills locally and then sends instruction 0,
			// which InstructionsFromServer maps to Kill on clients.
			if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
			{
				Vector2 v2NormalizedDir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);

				float fPowerFactor = xKillingAP.xStats.fDamageModifier;
				if (fPowerFactor > 1.5f)
					fPowerFactor = 1.5f;

				v2NormalizedDir *= fPowerFactor;
				Kill();
				SendClientInstruction(0);
			}
		}


		public override void SpecialConditionsOnSpawn(float[] afValues)
		{
			// An empty array leaves a plain spawn. afValues[0] selects the entry: 0 is a jump out
			// of water and needs afValues[1] for the side, and 1 is a drop from the ceiling.
			if (afValues.Length > 0)
			{
				if (afValues[0] == 0)
				{
					int iWaterSide = (int)afValues[1];

					// All colliders are disabled and the Crabby is untargetable until OnUpdate
					// ends the spawn state.
					xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
					xOwner.xBaseStats.bUntargetable = true;

					Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_QuestMasterSplash,
						RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));

					Program.game.xSoundSystem.PlayCue("Crabby_JumpOutOfWater", xOwner.xTransform);

					enCurrentAction = Action.SpawningFromWater;
					// Side 1 drifts right with animation 85, and any other value drifts left with
					// 86. The drift is v2RandMoveDir applied once per update while
					// SpawningFromWater.
					if (iWaterSide == 1)
					{
						xOwner.xRenderComponent.SwitchAnimation(85);
						v2RandMoveDir = new Vector2(1, 0);
					}
					else
					{
						xOwner.xRenderComponent.SwitchAnimation(86);
						v2RandMoveDir = new Vector2(-1, 0);
					}
				}
				else if (afValues[0] == 1)
				{
					xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
					xOwner.xBaseStats.bUntargetable = true;

					Program.game.xSoundSystem.PlayCue("CrabbyFalling", xOwner, true, false);

					enCurrentAction = Action.SpawningFromCeiling;
					iCounter = 0;
					// The shadow starts at alpha 0. The sprite is lifted 110 pixels to match
					// iHeight in the SpawningFromCeiling branch, which lowers it.
					rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Statue/Jump/Shadow"), xOwner.xTransform);
					rcShadow.fScale = 0.25f;
					rcShadow.fAlpha = 0;
					Program.game.xRenderMaster.RegisterShadowLayer(rcShadow, 60);

					xOwner.xRenderComponent.SwitchAnimation(80);
					xOwner.xRenderComponent.v2OffsetRenderPos.Y = -110;
					Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xOwner.xRenderComponent, 8, 1, 0, 0), true);
				}
			}
		}


		public override void OnTaunted(WorldActor xTauntSource)
		{
			base.OnTaunted(xTauntSource);
			// Chillin's retargeting also prefers xTauntSource while it is within fAggroDistance,
			// so the taunt holds past this first lock.
			xPlayerLockedOnto = xTauntSource;
		}


		public void Kill()
		{
			// Repeat calls do nothing once the death sequence has started.
			if (bGonnaDie == true)
				return;

			// A stunned Crabby is destroyed at once, with no death animation or collider changes.
			if (enCurrentAction == Action.Stunned)
			{
				xOwner.bToBeDestroyed = true;
				return;
			}

			if (xChargeAP != null)
				xChargeAP.UnregisterCurrent();
			if (xChargeAP_Enemy != null)
				xChargeAP_Enemy.UnregisterCurrent();

			// Plays death animation 100, drops combat colliders and makes movement colliders
			// ghost. It stops network sync so each peer plays the death locally.
			xOwner.xRenderComponent.SwitchAnimation(100);
			xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
			xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
			xOwner.xAttackPhase.CancelPhase();
			xOwner.bSyncAnimationWithServer = false;
			xOwner.bSyncNetworkPosition = false;
			bGonnaDie = true;
		}

		#region Networking

		private void ChangeAction(CrabbyAI.Action enChangeTo)
		{
			// Clears sSubAction so a leftover "Wait" does not carry into the new action.
			enCurrentAction = enChangeTo;
			sSubAction = "";
		}

		private void SendAction(bool bResetCounter)
		{
			// Only the server sends. The write order is byte 1, action int, sub-action string,
			// reset flag, and it must match the reads for type 1 in OnAdvancedNetworkMessage.
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				OutMessage xMessage = CreateMessage(false);

				xMessage.Write((byte)1);
				xMessage.Write((int)enCurrentAction);
				xMessage.Write(sSubAction);
				xMessage.Write(bResetCounter);

				SendMessage(xMessage);
			}
		}

		#endregion

		public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
		{
			// Runs when this Crabby's attack lands. An unshielded hit spawns an impact effect tied
			// to the victim's transform, drawn 10 pixels up.
			if (xAtColData.bShielded == false)
			{
				if (Program.game.bEffectsOn == true)
				{
					IEffect atForwardSlash1 = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1,
						RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
					atForwardSlash1.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight + 0;
					atForwardSlash1.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
					atForwardSlash1.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
				}
			}
			else if (xBaseStats.PerfectGuardDeflectionActive == true && xChargeAP != null)
				BounceBack(true);

			// A charge that hits its locked target raises iCounter to at least 100, so the
			// 120-update timeout in ChargeRun arrives within 20 updates. Instruction 6 does the
			// same on clients, with half the client delay added.
			if (xChargeAP != null && xBaseStats.xOwner == xPlayerLockedOnto)
			{
				if (iCounter < 100)
					iCounter = 100;
				SendClientInstruction(6);
			}
		}

		public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
		{
			base.OnHitByAttack(xAtColData, xAtPhase);
			// Math.Max keeps a larger radius, such as the default 1000, and only raises smaller
			// ones to 500. Each hit also makes the next attack roll more likely.
			fAggroDistance = Math.Max(fAggroDistance, 500);
			fAggressionChance += 0.2f;
		}


		public override void OnMovementCollision(CollisionData xCollisionData)
		{
			IEntity xOtherBody = xCollisionData.xOtherEntity;

			// Only a charge running into an entity of type EntityShell can cause a bounce.
			if (enCurrentAction == Action.ChargeRun)
			{
				if (xOtherBody != null && xOtherBody.enEntityType == IEntity.EntityType.EntityShell)
				{
					float fDiffAngle, fDiffAngle2;
					fDiffAngle = Utility.Vector2ToRadians(v2RandMoveDir);
					fDiffAngle2 = Utility.Vector2ToRadians(Vector2.Normalize(xOtherBody.xTransform.v2Pos - xOwner.xTransform.v2Pos));
					// These last two assignments decide the test. They give the angle of the
					// reversed move direction and the angle of the collision normal.
					fDiffAngle = Utility.Vector2ToRadians(-v2RandMoveDir);
					fDiffAngle2 = Utility.Vector2ToRadians(xCollisionData.v2CollisionNormal);
					// The two angles are brought onto the same side of the 0/2π seam. For example,
					// 0.1 and 6.2 differ by 6.1, which is more than π, so 0.1 becomes 6.38 and the
					// gap is 0.18.
					if (MathHelper.Distance(fDiffAngle, fDiffAngle2) > MathHelper.Pi)
					{
						if (fDiffAngle2 < fDiffAngle)
							fDiffAngle2 = fDiffAngle2 + MathHelper.TwoPi;
						else
							fDiffAngle = fDiffAngle + MathHelper.TwoPi;
					}
					// A gap under 2π/5 (about 1.257 rad, 72°) counts as head-on and bounces. A
					// glancing contact with the normal 90° off the reversed direction does not.
					if (MathHelper.Distance(fDiffAngle, fDiffAngle2) < MathHelper.TwoPi / 5)
						BounceBack();
				}
			}
		}


		public void BounceBack(bool bWithStun = false)
		{
			// Bounces only from ChargeRun. This also keeps a repeated bounce instruction from
			// reversing the direction twice.
			if (enCurrentAction != Action.ChargeRun)
				return;

			// The reversed unit direction becomes the one-unit-per-update slide used by
			// ChargeImpact_NoStun and Stunned.
			v2RandMoveDir = new Vector2(-v2RandMoveDir.X, -v2RandMoveDir.Y);

			// Without stun, animation 24+direction plays and ChargeImpact_NoStun waits 60 updates.
			// With stun, animation 28+direction plays, the Crabby stays Stunned for 140 updates,
			// and defence is set to 0 until animation callback 1 restores it.
			if (bWithStun == false)
			{
				xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 24), Animation.CancelOptions.IgnoreIfPlaying);
				enCurrentAction = Action.ChargeImpact_NoStun;
				iCounter = 0;

				SendClientInstruction(2, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
			}
			else
			{
				xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 28), Animation.CancelOptions.IgnoreIfPlaying);
				enCurrentAction = Action.Stunned;
				iCounter = 0;

				SendClientInstruction(3, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);

				Program.game.xSoundSystem.PlayCue("Crabby_FlippedOver", xOwner.xTransform);

				xOwner.xBaseStats.fBaseDEFMultiplier = 0;
			}

			Program.GetTheGame().xCamera.SetShake(35);

			// The hitbox is removed so the Crabby stops dealing charge damage the moment it
			// bounces.
			if (xChargeAP != null)
			{
				xChargeAP.UnregisterCurrent();
				if (xChargeAP_Enemy != null)
					xChargeAP_Enemy.UnregisterCurrent();
			}

			xChargeAP = null;
			xChargeAP_Enemy = null;
		}

		public override void OnAdvancedNetworkMessage(InMessage msg)
		{
			byte byMessageType = msg.ReadByte();

			// Type 0 syncs the target. A null target drops the Crabby back to Chillin with no
			// delay.
			if (byMessageType == 0)
			{
				xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
				if (xPlayerLockedOnto == null)
				{
					ChangeAction(Action.Chillin);
					iCounter = 0;
				}
			}
			else if (byMessageType == 1)
			{
				CrabbyAI.Action enActionToChangeTo = (CrabbyAI.Action)msg.ReadInt32();
				// ChangeAction clears sSubAction first, and then the received string replaces it.
				ChangeAction(enActionToChangeTo);
				sSubAction = msg.ReadString();
				if (msg.ReadBoolean() == true)
					iCounter = 0;
			}
		}

		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			// The IDs match those sent from this class. ID 1 needs 4 params (position, direction)
			// and ID 4 needs 5 (position, lunge step, animation).
			if (byInstructionID == 0)//Death
				Kill();
			else if (byInstructionID == 1)//Charge run
			{
				xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
				v2RandMoveDir = new Vector2(afParams[2], afParams[3]);
				// The client runs one extra update per frame for 80% of the network delay, so its
				// charge catches up with the server. Sync is turned off so server corrections do
				// not pull the Crabby back mid-charge; the charge-end paths turn it on again.
				iClientDelayToCover = (int)(CAS.ClientDelayInFrames * 0.8f);
				xOwner.bSyncNetworkPosition = false;
				xOwner.bSyncAnimationWithServer = false;
				xOwner.bSyncTicksWithServerAnimation = false;

				if (xChargeStartup != null)
				{
					xChargeStartup.Stop();
					xChargeStartup = null;
				}
				Program.game.xSoundSystem.PlayCue("Crabby_Run", xOwner.xTransform);

				xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + xOwner.byAnimationDirection));
				enCurrentAction = Action.ChargeRun;
				iCounter = 0;
			}
			else if (byInstructionID == 2)//Bounce back w/o stun
			{
				xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
				BounceBack();
			}
			else if (byInstructionID == 3)//Bounce back w/ stun
			{
				xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
				BounceBack(true);
			}
			else if (byInstructionID == 4)//To attack right-away, networked
			{
				xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
				v2RandMoveDir = new Vector2(afParams[2], afParams[3]);
				xOwner.xRenderComponent.SwitchAnimation((ushort)afParams[4]);

				// A lunge only makes up half the delay.
				iClientDelayToCover = CAS.ClientDelayInFrames / 2;
				xOwner.bSyncNetworkPosition = false;
				xOwner.bSyncAnimationWithServer = false;
				xOwner.bSyncTicksWithServerAnimation = false;

				enCurrentAction = Action.WalkinAttack;
				iCounter = 0;

				if (bIsElite == true)
					xOwner.xRenderComponent.fAnimationTimeWarp = 1.5f;
			}
			else if (byInstructionID == 6)
			{
				// Same bump as in OnAttackHit, shifted by half the client delay so the client's
				// timeout lines up with the server's.
				if (iCounter < 100 + CAS.ClientDelayInFrames / 2)
					iCounter = 100 + CAS.ClientDelayInFrames / 2;
			}
		}

		public override void OnAnimationCallback(AnimationInstruction xIns)
		{
			// Value 0 returns to Chillin with a 20-update pause and the idle animation.
			if (xIns.xEvent.afAlterableValues[0] == 0)
			{
				enCurrentAction = Action.Chillin;
				iCounter = -20;
				xOwner.xRenderComponent.SwitchAnimation(2);
			}
			else if (xIns.xEvent.afAlterableValues[0] == 1)
			{
				// Like 0, but it also restores the defence that a stunning BounceBack set to 0.
				enCurrentAction = Action.Chillin;
				iCounter = -20;
				xOwner.xRenderComponent.SwitchAnimation(2);
				xOwner.xBaseStats.fBaseDEFMultiplier = 1;
			}
			else if (xIns.xEvent.afAlterableValues[0] == 2)
			{
				enCurrentAction = Action.Chillin;
				iCounter = -40;
				// Idles facing the current direction for 40 updates. Full sync comes back now, and
				// iResetNetworkSettingsIn re-asserts position and animation sync half a client
				// delay plus one update later.
				xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
				iResetNetworkSettingsIn = CAS.ClientDelayInFrames / 2 + 1;
				xOwner.bSyncNetworkPosition = true;
				xOwner.bSyncAnimationWithServer = true;
				xOwner.bSyncTicksWithServerAnimation = true;
			}
			else if (xIns.xEvent.afAlterableValues[0] == 10)
			{
				// The handle is kept so the charge-run start can stop this cue.
				xChargeStartup = Program.game.xSoundSystem.PlayCue("Crabby_ChargeUp", xOwner, true, false);
			}
		}


		public override void OnClientUpdate()
		{
			// A client normally runs one update per frame. While iClientDelayToCover is positive
			// it runs a second render and logic update each frame, so it catches up with a server
			// that is ahead by the network delay. The bInCatchUpUpdate flag stops the nested OnUpdate from doing
			// another catch-up step.
			OnUpdate();

			if (iClientDelayToCover > 0 && bInCatchUpUpdate == false)
			{
				bInCatchUpUpdate = true;
				xOwner.xRenderComponent.Update();
				OnUpdate();

				iClientDelayToCover -= 1;
				bInCatchUpUpdate = false;
			}
		}
		/// <summary>
		/// The gates run in this order: bActive, counter increment, sync countdown, death, then the
		/// "Wait" sub-action. Only after them does the state branch run.
		/// </summary>
		public override void OnUpdate()
		{
			if (bActive == false)
				return;

			iCounter++;

			if ((iResetNetworkSettingsIn -= 1) == 0)
			{
				xOwner.bSyncAnimationWithServer = true;
				xOwner.bSyncNetworkPosition = true;
			}

			if (bGonnaDie == true)
				return;

			if (sSubAction == "Wait")
			{
				if (iCounter >= 0)
					sSubAction = "";
				else
					return;
			}


			if (enCurrentAction == Action.SpawningFromWater)
			{
				xOwner.xTransform.v2Pos += v2RandMoveDir * 1;

				// The water spawn ends once the animation is an idle one (≤4) or the splash
				// reaches rendered frame 10. The -25 counter keeps the following Chillin check
				// from acting in the same update.
				if (xOwner.xRenderComponent.iActiveAnimation <= 4 ||
					xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 10)
				{
					enCurrentAction = Action.Chillin;
					iCounter = -25;
					xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
					xOwner.xBaseStats.bUntargetable = false;
				}
			}

			
			if (enCurrentAction == Action.Chillin && iCounter >= 0)
			{
				// Only the server or single player makes targeting and attack decisions. Clients
				// wait for instructions and messages.
				if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
					return;

				WorldActor xOldPlayerLockedOnto = xPlayerLockedOnto;
				float fDistance;
				xPlayerLockedOnto = FindTarget(TargetSearchParameters.Closest, fAggroDistance, out fDistance);
				if (xPlayerLockedOnto != null)
				{
					// Keeps the old target unless the new one is more than 70 closer. For example,
					// if the old target is 200 away and the new one is 150, then 130 < 150 and the
					// old target stays; at 120 the Crabby switches.
					if (xOldPlayerLockedOnto != null &&
						Vector2.Distance(xOldPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos) - 70 < fDistance)
						xPlayerLockedOnto = xOldPlayerLockedOnto;
					if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
						xPlayerLockedOnto = xTauntSource;
						

					// Each enemy in the returned list beyond the first lowers the chance by 0.25.
					// For example, a chance of 0.6 with three entries becomes 0.1.
					int iAggressionCounter = Program.game._Enemies_GetEnemiesByTarget(xPlayerLockedOnto).Count - 1;
					float fAggressionNeeded = fAggressionChance - iAggressionCounter * 0.25f;

					if (CAS.RandomInLogic.NextDouble() < fAggressionNeeded)
					{
						fAggressionChance = 0;
						bool bCloseAttack = false;
						// The close-attack range is 95 plus 10 per difficulty step. Beyond 65
						// units a coin flip can still force a charge.
						float fProximity = 95 + 10 * CAS.DifficultySetting;
						bCloseAttack = fDistance < fProximity;
						if (fDistance > 35 + 30 && CAS.RandomInLogic.Next(2) == 0)//chance of charge before close
							bCloseAttack = false;
						if (bCloseAttack == true)
						{
							// Aims at a point 32 units from the target, on the snapped direction
							// back toward the Crabby, with the vertical part scaled by 0.6.
							Vector2 v2DirToMe = Utility.AnimationDirectionToVector2(Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xOwner.xTransform.v2Pos - xPlayerLockedOnto.xTransform.v2Pos)));
							Vector2 v2Target = xPlayerLockedOnto.xTransform.v2Pos + v2DirToMe * 32 * new Vector2(1, 0.6f);

							int iDegrader = 28;
							if (bIsElite == true)
								iDegrader = 21;
							// The per-update lunge step is the distance over 28, or over 21 for
							// elites. For example, a point 84 away gives 3 units per update,
							// applied only while the attack animation shows frames 3 to 9.
							v2RandMoveDir = Utility.Normalize(v2Target - xOwner.xTransform.v2Pos) * (Vector2.Distance(xOwner.xTransform.v2Pos, v2Target) / iDegrader);
							enCurrentAction = Action.WalkinAttack;
							iCounter = 0;
							Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(8 + Utility.ConvertV2DirectionToClosestAnimationDirection(-v2DirToMe)));
							xOwner.xAttackPhase.xStats.v2AttackDirectionOverride = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);

							if (bIsElite == true)
								xOwner.xRenderComponent.fAnimationTimeWarp = 1.5f;

							// Sends the step and animation ID so the client plays the same lunge.
							SendClientInstruction(4, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RandMoveDir.X, v2RandMoveDir.Y, xOwner.xRenderComponent.iActiveAnimation);
						}
						else
						{
							Vector2 v2DirToPlayer = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
							xOwner.xRenderComponent.SwitchAnimation((ushort)(12 + Utility.ConvertV2DirectionToClosestAnimationDirection(v2DirToPlayer)));
							enCurrentAction = Action.ChargeStart;
							iCounter = 0;
						}
					}
					else
					{
						fAggressionChance += 0.2f;
						enCurrentAction = Action.WalkinChill;
						// Next(n) returns 0 to n-1, and the walk ends when iCounter reaches 30. A
						// wander therefore lasts 30 to 59 updates, or 30 to 44 for elites.
						iCounter = -CAS.RandomInLogic.Next(30 - (bIsElite ? 15 : 0));
						float fTriggerDistance = 70;
						// Within 70 units the Crabby backs away; otherwise it approaches. Either
						// way the heading is turned randomly by up to ±45°, while the walk
						// animation still faces the target.
						if (fDistance < fTriggerDistance)
						{
							v2RandMoveDir = Utility.RotateDirectionVector(Utility.Normalize(xOwner.xTransform.v2Pos - xPlayerLockedOnto.xTransform.v2Pos), (float)(CAS.RandomInLogic.NextDouble() - 0.5) * MathHelper.PiOver2);
						}
						else
						{
							v2RandMoveDir = Utility.RotateDirectionVector(Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos), (float)(CAS.RandomInLogic.NextDouble() - 0.5) * MathHelper.PiOver2);
						}
						xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos))));
					}
				}

			}
			else if (enCurrentAction == Action.WalkinChill)
			{
				xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
				// After the walk, the Crabby idles for 50 updates before the next decision.
				if (iCounter == 30)
				{
					v2RandMoveDir = Vector2.Zero;
					xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
					enCurrentAction = Action.Chillin;
					iCounter = -50;
				}
			}
			else if (enCurrentAction == Action.WalkinAttack)
			{
				// The cue plays on the update whose truncated tick equals 10 frames minus 12
				// warped ticks. For example, at 5 ticks per frame and no warp, that is tick 38.
				if ((int)xOwner.xRenderComponent.fPassedTicks == (int)(10 * xOwner.xRenderComponent.GetCurrentAnimation().iTicksPerFrame - 12 * xOwner.xRenderComponent.fAnimationTimeWarp * xOwner.xRenderComponent.fPersistentTimeWarp))
				{
					Program.game.xSoundSystem.PlayCue("Crabby_AttackP2A", xOwner, true, false);
				}


				if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 3 &&
					xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame <= 9)
				{
					xOwner.xTransform.v2Pos += v2RandMoveDir;
				}
			}
			else if (enCurrentAction == Action.SpawningFromCeiling)
			{
				int iHeight = 110;
				int limit1 = 30;
				int limit2 = limit1;
				// The fall progress runs from 0 to 1 over 30 updates. The offset starts at -100
				// and stops being adjusted once it is no longer negative, around update 28, and
				// landing snaps it to 0 at 30.
				float shadowLerpController = iCounter / (float)limit2;
				if (shadowLerpController > 1)
					shadowLerpController = 1;

				if (iCounter == limit1)
				{
					xOwner.xRenderComponent.SwitchAnimation(81);
				}
				if(xOwner.xRenderComponent.v2OffsetRenderPos.Y < 0)
				{
					xOwner.xRenderComponent.v2OffsetRenderPos.Y = -iHeight + (shadowLerpController * iHeight + 10);
					rcShadow.fAlpha = shadowLerpController;
					rcShadow.fScale = 0.2f + shadowLerpController * 0.8f;
				}

				if (iCounter == limit1)
				{
					if (rcShadow != null)
						rcShadow.Unregister();
					xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
				}

				// Colliders and targeting come back two updates before the visual landing.
				if (iCounter == limit1 - 2)
				{
					xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
					xOwner.xBaseStats.bUntargetable = false;
				}

				if (iCounter == limit1)
				{
					xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
					CAS.Camera.SetShake(30);
					Program.game.xSoundSystem.PlayCue("CrabbyLanding", xOwner, true, false);
				}
			}
			else if (enCurrentAction == Action.NormalAttack)
			{
				
			}
			else if (enCurrentAction == Action.ChargeStart)
			{
				// The wind-up lasts 100 updates, 40 fewer for elites and 10 fewer per difficulty
				// step, with a floor of 30. The animation speed is scaled to match; for example,
				// elite at difficulty 3 gives 30 updates and a warp of about 3.33.
				int iMaxCounter = 100;
				if (bIsElite)
					iMaxCounter -= 40;
				iMaxCounter -= CAS.DifficultySetting * 10;
				iMaxCounter = Math.Max(30, iMaxCounter);
				xOwner.xRenderComponent.fAnimationTimeWarp = 100.0f / iMaxCounter;
				// During the wind-up animations 16 to 19, the Crabby re-aims at the target. It
				// keeps the passed ticks so the animation continues from the same point.
				if (iCounter < iMaxCounter && xPlayerLockedOnto != null &&
					Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 16, 19))
				{
					float fPassedTicks = xOwner.xRenderComponent.fPassedTicks;
					Vector2 v2Dir = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
					ushort enAnimDir = (ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2Dir) + 16);
					if (enAnimDir != xOwner.xRenderComponent.iActiveAnimation)
					{
						xOwner.xRenderComponent.SwitchAnimation(enAnimDir);
						xOwner.xRenderComponent.fPassedTicks = fPassedTicks;
						xOwner.xRenderComponent.GetCurrentAnimation().Update(fPassedTicks);
					}
				}
				else if (iCounter >= iMaxCounter)
				{
					xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + xOwner.byAnimationDirection));

					enCurrentAction = Action.ChargeRun;
					iCounter = 0;
					// The charge direction is fixed here as a unit vector. Without a target it
					// uses the facing direction.
					if (xPlayerLockedOnto != null)
						v2RandMoveDir = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
					else
						v2RandMoveDir = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
					if (xChargeStartup != null)
					{
						xChargeStartup.Stop();
						xChargeStartup = null;
					}
					Program.game.xSoundSystem.PlayCue("Crabby_Run", xOwner.xTransform);

					// Clients start the same run from the server's position and direction.
					SendClientInstruction(1, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RandMoveDir.X, v2RandMoveDir.Y);
				}
			}
			else if (enCurrentAction == Action.ChargeRun)
			{
				// The charge speed multiplier is 5, plus 3 for elites, plus the difficulty; for
				// example, a normal Crabby at difficulty 1 moves at 6 times its movement speed.
				float fSpeedMult = 5;
				if (bIsElite)
					fSpeedMult += 3;
				fSpeedMult += CAS.DifficultySetting;
				xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed * fSpeedMult;

				// The hitbox is made once, on the third update of the run, by non-clients only. It
				// has radius 16, sits 5 units ahead, and crushes every guard except a perfect
				// guard, which OnAttackHit turns into a stunning bounce.
				if (iCounter == 3 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
				{
					xChargeAP = new AttackPhase(xOwner);
					xChargeAP.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
					xChargeAP.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);
					xChargeAP.lenLayers.Add(SoG.Collider.ColliderLayers.DynamicEnvironment);
					Vector2 v2AttackOffset = v2RandMoveDir * 5;
					SphereCollider xAtColi = new SphereCollider(16, v2AttackOffset, xOwner.xTransform, 10000.0f, xOwner);
					xChargeAP.lxCurrentColliders.Add(xAtColi);
					xAtColi.xAttackPhase = xChargeAP;
					xAtColi.bIsLarge = false;
					xAtColi.bIsFlying = false;
					xAtColi.ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
					xChargeAP.xStats.iBreakingPower = 9;
					xChargeAP.xStats.fKnockBack = 35;
					xChargeAP.xStats.v2SideKnockbackOverride = v2RandMoveDir * 0.7f;
					xChargeAP.xStats.iBaseDamage = 20 + xOwner.xBaseStats.iBaseATK;
					xChargeAP.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllButPerfectGuard;
					xChargeAP.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
					xChargeAP.xStats.enAttackType = SoG.AttackStats.Type.Physical;
					xChargeAP.xStats.bKnockbackShieldRedistribution = false;
					xChargeAP.xStats.sAttackHandle = "CrabbyCharge";
					xChargeAP.xStats.bNonDamaging = xOwner.bNonDamaging;
					xChargeAP.RegisterCurrent();
				}


				// Dust appears behind the Crabby every update, jittered by -3 to 3 in x and -1 to
				// 5 in y using randomInVisual.
				Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos - v2RandMoveDir * 10
					+ new Vector2(-3 + Program.GetTheGame().randomInVisual.Next(7), -3 + Program.GetTheGame().randomInVisual.Next(7) + 2), SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke,
					RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));

				if (iCounter >= 6)
				{
					// From update 6, an afterimage is added every second update.
					if (iCounter % 2 == 0)
					{
						Game1 xGame = Program.game;
						float fLife = 0.06f;
						IEffect xEffect = xGame._EffectMaster_AddEffect(
							new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, fLife, 0.7f, 0));
						xEffect.xRenderComponent.fVirtualHeight -= 5;
					}
				}

				// The charge times out at 120, or sooner after OnAttackHit raises the counter. The
				// hitbox is removed and the Crabby rests for 60 updates with full sync restored.
				if (iCounter >= 120)
				{
					if (xChargeAP != null)
					{
						xChargeAP.UnregisterCurrent();
						xChargeAP = null;

					}
					enCurrentAction = Action.Chillin;
					iCounter = -60;
					xOwner.xRenderComponent.SwitchAnimation((ushort)(40 + xOwner.byAnimationDirection));
					xOwner.bSyncNetworkPosition = true;
					xOwner.bSyncAnimationWithServer = true;
					xOwner.bSyncTicksWithServerAnimation = true;
				}
			}
			else if (enCurrentAction == Action.ChargeImpact_NoStun)
			{
				// Slides along the reversed direction during frames 0 to 8 of the impact
				// animation. At 60 updates it returns to Chillin with no extra delay.
				if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 24, 27) &&
					Utility.IsWithinRange(xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame, 0, 8))
				{
					xOwner.xTransform.v2Pos += v2RandMoveDir;
				}

				if (iCounter == 60)
				{
					enCurrentAction = Action.Chillin;
					iCounter = 0;
					xOwner.bSyncNetworkPosition = true;
					xOwner.bSyncAnimationWithServer = true;
					xOwner.bSyncTicksWithServerAnimation = true;
				}
			}
			else if (enCurrentAction == Action.Stunned)
			{
				// Slides during frames 0 to 5 of the flip animation. At 140 updates recovery
				// starts, and defence stays 0 until animation callback 1.
				if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 28, 31) &&
					Utility.IsWithinRange(xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame, 0, 5))
				{
					xOwner.xTransform.v2Pos += v2RandMoveDir;
				}

				if (iCounter == 140)
				{
					xOwner.bSyncNetworkPosition = true;
					xOwner.bSyncAnimationWithServer = true;
					xOwner.bSyncTicksWithServerAnimation = true;
					enCurrentAction = Action.Stunned_Recovering;
					iCounter = 0;
					xOwner.xRenderComponent.SwitchAnimation(38);
				}
			}
		}
	}
}

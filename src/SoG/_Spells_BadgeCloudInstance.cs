/*
 * A summoned cloud that trails its owning player and strikes nearby enemies with lightning. On the
 * server, Update runs each frame: it follows the owner, picks a target once the cooldown has
 * passed, chases it, and strikes. A strike registers the attack phase for ten frames, and at
 * charge level 4 it can start a barrage or chain to a second enemy in OnAttackHit. Visual effects
 * run locally and are mirrored to clients through instruction IDs 0–3, which
 * InstructionsFromServer handles. On clients, UpdatePosition eases the cloud toward the position
 * the server last reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace SoG
{
	public class _Spells_BadgeCloudInstance : ISummonInstance
	{
		/// <summary>
		/// Both the power and charge levels come from the second float. Charge 2 and above raises
		/// the sprite by 10 pixels. Charges 3 and 4 add 10 or 20 to every animation ID through
		/// iAnimPlus. If the player key read from the message is not in dixPlayers, xSpellOwner is
		/// left unchanged.
		/// </summary>
		public override void Init(InMessage msg, params float[] p_afInitFloats)
		{
			xRenderComponent.fVirtualHeight = p_afInitFloats[0];
			iPowerLevel = (iChargeLevel = (int)p_afInitFloats[1]);
			if (iChargeLevel >= 2)
			{
				xRenderComponent.v2OffsetRenderPos.Y -= 10f;
			}
			if (iChargeLevel == 3)
			{
				iAnimPlus = 10;
			}
			if (iChargeLevel == 4)
			{
				iAnimPlus = 20;
			}
			long key = msg.ReadInt64();
			if (Program.GetTheGame().dixPlayers.ContainsKey(key))
			{
				xSpellOwner = Program.GetTheGame().dixPlayers[key].xEntity;
			}
		}
		/// <summary>
		/// Both components are unregistered before registering again, so they are never registered
		/// twice. bRegistered is cleared so the sorted registration is accepted. Setting
		/// iCounterAtLastAttack to -300 makes the cooldown check pass at once, for example -300 +
		/// 35 &lt; 0.
		/// </summary>
		public override void RefreshPersistent()
		{
			Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xShadowComponent);
			Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xRenderComponent);
			xRenderComponent.bRegistered = false;
			Program.GetTheGame().xRenderMaster.RegisterShadowLayer(xShadowComponent, 60);
			Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);
			TeleportToOwner();
			iExistTimer = 0;
			iCounterAtLastAttack = -300;
			v2AmbientTravelDirection = Vector2.Zero;
			v2AmbientWantDirection = Vector2.Zero;
			xOverrideTarget = null;
		}
		/// <summary>
		/// Cooldown is counted in iExistTimer frames: 35, or 25 at charge 4. Until this runs, the
		/// field default of 70 applies.
		/// </summary>
		public void SetInfo()
		{
			iCooldown = 35;
			if (iChargeLevel == 4)
			{
				iCooldown -= 10;
			}
		}
		/// <summary>
		/// Instruction 1 makes clients snap as well. The owner's virtual height is copied so the
		/// cloud sits at the owner's elevation.
		/// </summary>
		public void TeleportToOwner()
		{
			SendClientInstruction(1, new float[0]);
			xTransform.SetBoth(xSpellOwner.xTransform.v2Pos);
			xRenderComponent.fVirtualHeight = (xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight;
		}
		public override void OnAnimationCallback(AnimationInstruction xIns)
		{
			// An animation event whose first alterable value is 0 ends the cloud. Instruction 3
			// tells clients to do the same.
			if (xIns.xEvent.afAlterableValues[0] == 0f)
			{
				bToBeDestroyed = true;
				SendClientInstruction_ThroughCutscene(3, new float[0]);
			}
		}
		/// <summary>
		/// IDs match the senders in this class: 0 lightning, 1 teleport, 2 chain effect with origin
		/// X/Y and target X/Y in that order, 3 destroy. Any other ID is ignored.
		/// </summary>
		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			if (byInstructionID == 0)
			{
				CreateLightningAt();
				return;
			}
			if (byInstructionID == 1)
			{
				TeleportToOwner();
				return;
			}
			if (byInstructionID == 2)
			{
				CreateEffect(new Vector2(afParams[0], afParams[1]), new Vector2(afParams[2], afParams[3]));
				return;
			}
			if (byInstructionID == 3)
			{
				bToBeDestroyed = true;
			}
		}
		/// <summary>
		/// Clients copy the owner's alpha so the cloud fades along with the player.
		/// </summary>
		public override void ClientUpdate()
		{
			if (xSpellOwner != null)
			{
				xRenderComponent.fAlpha = (xSpellOwner as PlayerEntity).xRenderComponent.fAlpha;
			}
		}
		/// <summary>
		/// Setting bDying makes Update return immediately. The death animation is 2, or 3 when the
		/// current animation's direction is 3, plus iAnimPlus. The attack phase is unregistered so
		/// a dying cloud deals no damage.
		/// </summary>
		public void Kill()
		{
			bDying = true;
			ushort iDeathAnimation = 2;
			if (xRenderComponent.GetCurrentAnimation().byAnimationDirection == 3)
			{
				iDeathAnimation = 3;
			}
			xRenderComponent.SwitchAnimation((ushort)(iDeathAnimation + iAnimPlus), Animation.CancelOptions.IgnoreIfPlaying);
			xAttackPhaseEnemy.UnregisterCurrent();
		}
		/// <summary>
		/// Per-frame order: mirror the owner, teleport checks, attack-phase countdown, effective
		/// cooldown, target handling or search, drift, movement, animation and bob, then publish
		/// v2ServerPos. The early returns after a strike or a rejected target skip movement and
		/// publishing for that frame.
		/// </summary>
		public override void Update()
		{
			if (bDying)
			{
				return;
			}
			PlayerEntity xOwner = xSpellOwner as PlayerEntity;
			// The attack collider takes the owner's current collision layer, so hits follow the
			// owner's layer.
			xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = (xSpellOwner as PlayerEntity).xCollisionComponent.ibitCurrentColliderLayer;
			if (xSpellOwner != null)
			{
				xRenderComponent.fAlpha = (xSpellOwner as PlayerEntity).xRenderComponent.fAlpha;
				xRenderComponent.fVirtualHeight = (xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight;
				xShadowComponent.fAlpha = xRenderComponent.fAlpha * 0.4f;
			}
			// While the owner is in teleport mode the cloud is invisible. When the mode ends it
			// snaps to the owner once.
			if ((xSpellOwner as PlayerEntity).bInTeleportMode)
			{
				xRenderComponent.fAlpha = 0f;
				xShadowComponent.fAlpha = xRenderComponent.fAlpha * 0.4f;
				bOwnerPhaseShifting = true;
			}
			else
			{
				if (bOwnerPhaseShifting)
				{
					TeleportToOwner();
					bOwnerPhaseShifting = false;
				}
			}
			// A zero vector in lv2CloudPositions, indexed by the owner's player number, means this
			// cutscene gives the cloud no spot.
			bool bFlyToCutscenePosition = Program.game.xCutsceneMaster.bInCutscene && Program.game.xCutsceneMaster.xActiveCutscene.lv2CloudPositions[xOwner.byPlayerNumberOnServer] != Vector2.Zero;
			// Phasing -1, or more than 400 units from the owner outside a cutscene flight, snaps
			// the cloud back.
			if (xOwner.iPhasing == -1 || (Vector2.Distance(xTransform.v2Pos, xOwner.xTransform.v2Pos) > 400f && !bFlyToCutscenePosition))
			{
				TeleportToOwner();
			}
			Game game = Program.GetTheGame();
			// A value of -1 means idle. After a strike the countdown is set to 10. When it reaches
			// 0 the attack phase closes, its hit list is cleared, and chaining is allowed again.
			if (iRemoveAPCountDown > 0)
			{
				iRemoveAPCountDown--;
				if (iRemoveAPCountDown == 0)
				{
					bChainOnCooldown = false;
					xAttackPhaseEnemy.UnregisterCurrent();
					xAttackPhaseEnemy.lxHitEntities.Clear();
				}
			}
			float fDistanceToOwner = Vector2.Distance(xTransform.v2Pos, xSpellOwner.xTransform.v2Pos);
			int iCurrentCooldown = iCooldown;
			// Cast speed shortens the cooldown by the converted percentage. Example: 35 with
			// factor 1.25 gives a gain of 35 − 28 = 7; at 50% that is 3.5, truncated to 3, so the
			// cooldown becomes 32.
			float fCooldownGain = iCurrentCooldown - iCurrentCooldown / (xSpellOwner as PlayerEntity).xBaseStats.fCastSPDFactor;
			fCooldownGain *= SpellVariable.Get(SpellVariable.Handle.Spells_CloudStrike_CSPDConvertedToASPDInPCT) / 100f;
			iCurrentCooldown -= (int)fCooldownGain;
			Vector2 v2Heading;
			// Normalizing a zero vector gives NaN, so a fixed rightward heading is used when the
			// cloud sits exactly on the owner.
			if (xTransform.v2Pos != xSpellOwner.xTransform.v2Pos)
			{
				v2Heading = Vector2.Normalize(xSpellOwner.xTransform.v2Pos - xTransform.v2Pos);
			}
			else
			{
				v2Heading = new Vector2(1f, 0f);
			}
			// The cloud stays passive when it is flagged passive, during any cutscene, when the
			// owner's enTargetable is nonzero, after more than 3000 frames without input, or when
			// the owner has no HP.
			bool bStayPassive = this.bPassive || Program.game.xCutsceneMaster.bInCutscene || (xSpellOwner.enEntityType == IEntity.EntityType.Player && (xSpellOwner as PlayerEntity).enTargetable != 0) || (xSpellOwner.enEntityType == IEntity.EntityType.Player && (xSpellOwner as PlayerEntity).iFramesWithoutInput > 3000) || xOwner.xBaseStats.iHP <= 0;
			if (xOverrideTarget != null)
			{
				// The target is dropped if the cloud has strayed beyond fMaxVelocityAtDistance
				// (120) from the owner, or if the target is destroyed, untargetable, or
				// twilight-only while the owner is not in twilight.
				if (fDistanceToOwner > fMaxVelocityAtDistance || xOverrideTarget.bToBeDestroyed || (xOverrideTarget as WorldActor).xBaseStats.bUntargetable || ((xOverrideTarget as WorldActor).xBaseStats.bUntargetableForNonTwilight && !(xSpellOwner as PlayerEntity).bInTwilightMode) || this.bPassive || bStayPassive)
				{
					xOverrideTarget = null;
				}
				else
				{
					if (xOverrideTarget.xTransform.v2Pos != xTransform.v2Pos)
					{
						v2Heading = Vector2.Normalize(xOverrideTarget.xTransform.v2Pos - xTransform.v2Pos);
					}
					// Strikes are tested only on frames where iExistTimer is a multiple of 10.
					// They also require a move-cancellable animation, unless a barrage or bNoChain
					// keeps strikes flowing.
					if ((xRenderComponent.GetCurrentAnimation().bIsMoveCancellable || iBarrageFiesta > 0 || this.bNoChain) && iExistTimer % 10 == 0)
					{
						Vector2 v2OtherItemPosition;
						if (xOverrideTarget.enEntityType == IEntity.EntityType.Enemy)
						{
							// If the enemy's first hitbox rejects the attack collider, the target
							// is dropped and the frame ends early.
							if (!(xOverrideTarget as Enemy).xCollisionComponent.lxHitboxColliders[0].ComparePrerequisites(xAttackPhaseEnemy.lxCurrentColliders[0]))
							{
								xOverrideTarget = null;
								return;
							}
							v2OtherItemPosition = (xOverrideTarget as Enemy).xCollisionComponent.GetClosestPositionToHitbox(xTransform.v2Pos);
						}
						else
						{
							v2OtherItemPosition = (xOverrideTarget as PlayerEntity).xCollisionComponent.GetClosestPositionToHitbox(xTransform.v2Pos);
						}
						float fDistanceToTarget = Vector2.Distance(v2OtherItemPosition, xTransform.v2Pos);
						// A strike happens within 5 units of the nearest point on the target's
						// hitbox.
						if (fDistanceToTarget < 5f)
						{
							bool bBarrageStrike = iBarrageFiesta > 0;
							if (iChargeLevel == 4)
							{
								// Barrage odds grow with each normal strike. With a count of 0,
								// Next(10) gives 8 or 9 in 2 of 10 cases. With a count of 5,
								// Next(15) gives 7 of 15 values above 7.
								if (!bBarrageStrike && CAS.RandomInLogic.Next(10 + iAttacksThatWereNotBarrage) > 7)
								{
									bBarrageStrike = true;
									iBarrageFiesta = 3;
									iAttacksThatWereNotBarrage = 0;
								}
								else
								{
									if (!bBarrageStrike)
									{
										iAttacksThatWereNotBarrage++;
									}
								}
							}
							// The counter goes 3→2 on the triggering strike, then 2→1 and 1→0, so
							// a barrage is three strikes. The last one counts as normal, which
							// records the cooldown and recoil, and clears bNoChain.
							if (bBarrageStrike)
							{
								iBarrageFiesta--;
								this.bNoChain = true;
								if (iBarrageFiesta == 0)
								{
									bBarrageStrike = false;
									this.bNoChain = false;
								}
							}
							// Only normal strikes restart the cooldown and set the recoil
							// direction used by the 20-frame knockback below.
							if (!bBarrageStrike)
							{
								v2KnaskDirection = v2Heading;
								iCounterAtLastAttack = iExistTimer;
							}
							CreateLightningAt();
							xAttackPhaseEnemy.RegisterCurrent();
							int iDamage = xOwner.xBaseStats.iHybridATK50;
							iSpellLvl = 1;
							// iSpellLvl is forced to 1, so damage is ATK × 1.02 × 0.4 + 2.
							// Example: 100 gives 40.8, truncated to 40, plus 2 = 42.
							iDamage = (int)(iDamage * (1f + 0.02f * iSpellLvl) * 0.4f) + iSpellLvl * 2;
							xAttackPhaseEnemy.xStats.iBaseDamage = iDamage;
							// The attack phase stays registered for 10 frames, then the countdown
							// above removes it.
							iRemoveAPCountDown = 10;
							xOverrideTarget = null;
							return;
						}
					}
				}
			}
			else
			{
				// The search runs only when the cloud is within 75 units of the owner
				// (fDistanceAtMove × 5) and the cooldown has elapsed. It searches 100 units around
				// the owner, not the cloud. Chickens and enemies whose hitboxes all reject the
				// collider are skipped.
				if (!bStayPassive && !this.bPassive && fDistanceToOwner < fDistanceAtMove * 5f && iCounterAtLastAttack + iCurrentCooldown < iExistTimer)
				{
					float fSearchRange = 100f;
					Enemy xClosestEnemyByDistanceToHitbox = Program.GetTheGame()._Enemies_GetClosestEnemyByDistanceToHitbox(xSpellOwner.xTransform.v2Pos, fSearchRange, xAttackPhaseEnemy.lxCurrentColliders[0], null);
					if (xClosestEnemyByDistanceToHitbox != null && xClosestEnemyByDistanceToHitbox.enType != EnemyCodex.EnemyTypes.Chicken && CheckColliderPrereqs(xClosestEnemyByDistanceToHitbox))
					{
						xOverrideTarget = xClosestEnemyByDistanceToHitbox;
					}
				}
			}
			Vector2 vTo;
			// In a cutscene, heading and distance point at the assigned spot, so the follow code
			// below flies there instead.
			if (bFlyToCutscenePosition)
			{
				vTo = Program.game.xCutsceneMaster.xActiveCutscene.lv2CloudPositions[xOwner.byPlayerNumberOnServer];
				fDistanceToOwner = Vector2.Distance(vTo, xTransform.v2Pos);
				v2Heading = Utility.Normalize(vTo - xTransform.v2Pos);
			}
			// Every 120 frames a new random drift direction is chosen. It is biased toward the
			// heading by half and normalized.
			if (iExistTimer % 120 == 1)
			{
				System.Random randomInLogic = Program.GetTheGame().randomInLogic;
				v2AmbientWantDirection = new Vector2((float)randomInLogic.NextDouble() * 2f - 1f, (float)randomInLogic.NextDouble() * 2f - 1f) + v2Heading / 2f;
				v2AmbientWantDirection.Normalize();
			}
			// Drift moves the cloud 0.2 of the travel direction each frame. That direction eases
			// 3% per frame toward the wanted one, starting from half of it when zero.
			xTransform.v2Pos += v2AmbientTravelDirection * 0.2f;
			if (v2AmbientTravelDirection == Vector2.Zero)
			{
				v2AmbientTravelDirection = v2AmbientWantDirection / 2f;
			}
			v2AmbientTravelDirection = Vector2.Lerp(v2AmbientTravelDirection, v2AmbientWantDirection, 0.03f);
			// Animation 4 faces right and 5 faces left, based on heading. In a cutscene the choice
			// instead depends on which side of the owner the cloud is.
			ushort iMoveAnimation = 4;
			if (v2Heading.X < 0f)
			{
				iMoveAnimation = 5;
			}
			if (bFlyToCutscenePosition)
			{
				iMoveAnimation = 4;
				if (xTransform.v2Pos.X > xSpellOwner.xTransform.v2Pos.X)
				{
					iMoveAnimation = 5;
				}
			}
			// Chase speed scales linearly from fDistanceAtMove up to half of
			// fMaxVelocityAtDistance, clamped between the min and max. Example at charge 1 (max
			// 2.5, min 1) and 40 units: 25/45 × 2.5 ≈ 1.39.
			if (xOverrideTarget != null)
			{
				float fDistanceToTarget = Vector2.Distance(xOverrideTarget.xTransform.v2Pos, xTransform.v2Pos);
				float fMaxSpeed = 1.5f;
				float fMinSpeed = 1f;
				if (iChargeLevel == 4)
				{
					fMaxSpeed = 2.5f;
					fMinSpeed = 1.5f;
				}
				else
				{
					if (iChargeLevel == 3)
					{
						fMaxSpeed = 2f;
						fMinSpeed = 1.25f;
					}
				}
				fMaxSpeed += 1f;
				float fChaseSpeed = (fDistanceToTarget - fDistanceAtMove) / (fMaxVelocityAtDistance / 2f - fDistanceAtMove) * fMaxSpeed;
				if (fChaseSpeed > fMaxSpeed)
				{
					fChaseSpeed = fMaxSpeed;
				}
				if (fChaseSpeed < fMinSpeed)
				{
					fChaseSpeed = fMinSpeed;
				}
				xTransform.v2Pos += v2Heading * fChaseSpeed;
			}
			else
			{
				if (fDistanceToOwner > fDistanceAtMove)
				{
					// Follow speed scales over 15–120 units, capped at 2.5, which is reached at
					// 146.25 units. Example: 120 units gives 2. In a cutscene it is capped at 1.
					float fFollowSpeed = (fDistanceToOwner - fDistanceAtMove) / (fMaxVelocityAtDistance - fDistanceAtMove) * 2f;
					if (fFollowSpeed > 2.5f)
					{
						fFollowSpeed = 2.5f;
					}
					if (bFlyToCutscenePosition && fFollowSpeed > 1f)
					{
						fFollowSpeed = 1f;
					}
					// For 20 frames after a normal strike, the cloud recoils along
					// v2KnaskDirection instead of following.
					if (iCounterAtLastAttack + 20 > iExistTimer)
					{
						xTransform.v2Pos += v2KnaskDirection * 0.4f;
					}
					else
					{
						xTransform.v2Pos += v2Heading * fFollowSpeed;
					}
				}
			}
			// The clock pauses during non-cancellable animations, unless a barrage is running.
			// This also holds back the cooldown and the strike checks.
			if (!xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
			{
				if (iBarrageFiesta > 0)
				{
					iExistTimer++;
				}
			}
			else
			{
				iExistTimer++;
				// The pendulum swings between −1 and 1 in steps of 0.03. Each frame it nudges the
				// render offset, which changes the bolt length measured in CreateLightningAt.
				fHeightPendulum += 0.03f * iHeightPendulumDirection;
				if (iHeightPendulumDirection == 1 && fHeightPendulum > 1f)
				{
					fHeightPendulum = 1f;
					iHeightPendulumDirection = -1;
				}
				else
				{
					if (iHeightPendulumDirection == -1 && fHeightPendulum < -1f)
					{
						fHeightPendulum = -1f;
						iHeightPendulumDirection = 1;
					}
				}
				xRenderComponent.v2OffsetRenderPos.Y -= fHeightPendulum * 0.1f;
				xRenderComponent.SwitchAnimation((ushort)(iMoveAnimation + iAnimPlus), Animation.CancelOptions.IgnoreIfPlaying);
			}
			// Clients smooth toward this value in UpdatePosition.
			xTransform.v2ServerPos = xTransform.v2Pos;
		}
		/// <summary>
		/// This only runs when no smooth push is active. The cloud snaps if within 3.15 units
		/// (fVelocity × 1.05), steps at fVelocity when under fMaximumAllowedLocalDistance, snaps
		/// when over 400 units, and otherwise steps 25% faster.
		/// </summary>
		public override void UpdatePosition()
		{
			v2Direction = Vector2.Normalize(xTransform.v2ServerPos - xTransform.v2Pos);
			if (xTransform.v2ServerPos != xTransform.v2Pos && xTransform.v2SmoothPush == Vector2.Zero)
			{
				float fDistanceToServerPos = Vector2.Distance(xTransform.v2ServerPos, xTransform.v2Pos);
				if (fDistanceToServerPos <= fVelocity * 1.05f)
				{
					xTransform.v2Pos = xTransform.v2ServerPos;
				}
				else
				{
					if (fDistanceToServerPos < fMaximumAllowedLocalDistance)
					{
						xTransform.v2Pos += v2Direction * fVelocity;
					}
					else
					{
						if (fDistanceToServerPos > 400f)
						{
							xTransform.v2Pos = xTransform.v2ServerPos;
						}
						else
						{
							xTransform.v2Pos += v2Direction * fVelocity * 1.25f;
						}
					}
				}
			}
			xTransform.DoPush(1f);
		}
		/// <summary>
		/// The bolt is laid in 24-unit segments, with the last one trimmed. Example: a length of 60
		/// gives segments at 0, 24 and 48, the last 12 wide. Ten sparks scatter from the target at
		/// speed 1–1.5, each with a random spin of ±0.1–0.2.
		/// </summary>
		public void CreateEffect(Vector2 v2Origin, Vector2 v2Target)
		{
			float fRemainingLength = Vector2.Distance(v2Origin, v2Target);
			Vector2 v2BoltDirection = Vector2.Normalize(v2Target - v2Origin);
			Program.GetTheGame().xSoundSystem.PlayCue("chain_lighting_zap", v2Target);
			float fBoltRotation = Utility.Vector2ToRadiansReverse(v2BoltDirection);
			float fSegmentOffset = 0f;
			while (fRemainingLength > 0f)
			{
				SortedAnimated xSegment = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Origin + v2BoltDirection * fSegmentOffset, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xSegment.xRenderComponent.fRotation = fBoltRotation;
				if (fRemainingLength < 24f)
				{
					(xSegment.xRenderComponent as AnimatedRenderComponent).dixAnimations[0].iCellRenderWidth = (int)fRemainingLength;
				}
				fRemainingLength -= 24f;
				fSegmentOffset += 24f;
			}
			for (int i = 0; i < 10; i++)
			{
				IEffect xSpark = new _Effect_MovingAnimated(v2Target, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent, Utility.RandomizeVector2Direction(Program.game.randomInVisual) * (1f + 0.5f * (float)Program.game.randomInVisual.NextDouble()), 60, 20, 1f, RenderMaster.SubRenderLayer.Unregistered);
				xSpark.xRenderComponent.fScale = 0.45f;
				float fSpin = 0.1f + 0.1f * (float)Program.game.randomInVisual.NextDouble();
				if (Program.game.randomInVisual.Next(2) == 0)
				{
					fSpin *= -1f;
				}
				(xSpark as _Effect_MovingAnimated).fRotationMod = fSpin;
				Program.game._EffectMaster_AddEffect(xSpark);
			}
			// Only the server forwards instruction 2. Clients that run this from the instruction
			// do not send it back.
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				SendClientInstruction(2, new float[]
				{
					v2Origin.X,
					v2Origin.Y,
					v2Target.X,
					v2Target.Y
				});
			}
		}
		/// <summary>
		/// Returns true if any hitbox accepts the cloud's attack collider. An empty hitbox list
		/// returns false.
		/// </summary>
		public bool CheckColliderPrereqs(WorldActor xTarget)
		{
			using (List<Collider>.Enumerator enumerator = xTarget.xCollisionComponent.lxHitboxColliders.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					if (enumerator.Current.ComparePrerequisites(xAttackPhaseEnemy.lxCurrentColliders[0]))
					{
						return true;
					}
				}
			}
			return false;
		}
		public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
		{
			if (xBaseStats == null)
			{
				return;
			}
			if (xBaseStats.xOwner is Enemy)
			{
				Enemy xHitEnemy = xBaseStats.xOwner as Enemy;
				float fChainRange = 125f;
				xHitEnemy.enHitEffectType = Enemy.HitEffectType.Electro;
				xHitEnemy.iHitEffect = 12;
				xHitEnemy.bOverrideHitEffect = true;
				// Chaining happens only at charge 4 outside a barrage, and at most once per
				// ten-frame attack window, because bChainOnCooldown is reset by the countdown in
				// Update.
				if (iChargeLevel == 4 && !bChainOnCooldown && iBarrageFiesta == 0)
				{
					bChainOnCooldown = true;
					WorldActor xFinalTarget = null;
					float fClosestDistance = 100000f;
					foreach (Enemy xEnemy in Program.game.dixEnemyList.Values)
					{
						if (xEnemy != xHitEnemy && !xEnemy.bToBeDestroyed && xEnemy.xBaseStats.iHP > 0 && !xEnemy.bDefeated)
						{
							// Enemies with no hitboxes pass this test. Otherwise their combat
							// group must be active and a hitbox must accept the collider.
							if (xEnemy.xCollisionComponent.lxHitboxColliders.Count <= 0 || (xEnemy.xCollisionComponent.IsGroupActive(CollisionComponent.ColliderGroup.Combat) && CheckColliderPrereqs(xEnemy)))
							{
								if (!xEnemy.xBaseStats.bUntargetable)
								{
									if (!xEnemy.xBaseStats.bUntargetableForNonTwilight || (xSpellOwner as PlayerEntity).bInTwilightMode)
									{
										float fDistance = Vector2.Distance(xEnemy.xTransform.v2Pos, xTransform.v2Pos);
										// The chain target is the nearest eligible enemy within
										// 125 units of the cloud, not of the hit enemy.
										if (fDistance < fChainRange && fDistance < fClosestDistance)
										{
											xFinalTarget = xEnemy;
											fClosestDistance = fDistance;
										}
									}
								}
							}
						}
					}
					if (xFinalTarget != null)
					{
						CreateEffect(xHitEnemy.xTransform.v2Pos, xFinalTarget.xTransform.v2Pos);
						if (xFinalTarget.enEntityType == IEntity.EntityType.Enemy)
						{
							// Chain damage is half the strike's base damage, adjusted by the
							// damage modifier and the wind and magic bonuses, then reduced by
							// defense with any extra armor penetration from the Echo card.
							int iChainDamage = xAttackPhaseEnemy.xStats.iBaseDamage / 2;
							float fExtraArmorPen = 0f;
							if ((xSpellOwner as PlayerEntity).Owner.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.TimeTemple_Echo))
							{
								fExtraArmorPen += SpellVariable.Get(SpellVariable.Handle.Card_Echo_ArPen);
							}
							iChainDamage = (int)(iChainDamage * Program.game._AttackStats_GetDamageModifier(xAttackPhaseEnemy, xFinalTarget.xBaseStats));
							iChainDamage = AttackStats.ApplyWindBonusDamage((xSpellOwner as PlayerEntity).Owner, xFinalTarget.xBaseStats, iChainDamage);
							iChainDamage = AttackStats.ApplyMagicalBonusDamage((xSpellOwner as PlayerEntity).Owner, xFinalTarget.xBaseStats, iChainDamage);
							// The handle is set only around this damage call and then cleared, so
							// the strike itself does not carry it.
							xAttackPhaseEnemy.xStats.sAttackHandle = "CloudCL";
							Program.game._Enemy_TakeArbitraryDamage(xFinalTarget as Enemy, Program.game._AttackStats_CalculateDefenseReduction(iChainDamage, xFinalTarget.xBaseStats, xAttackPhaseEnemy.xStats.fArmorPenetration + fExtraArmorPen, xAttackPhaseEnemy.xStats.bFlatArmorPenetration, false), 0, xAttackPhaseEnemy);
							xAttackPhaseEnemy.xStats.sAttackHandle = "";
							if (xFinalTarget.enEntityType == IEntity.EntityType.Enemy)
							{
								(xFinalTarget as Enemy).enHitEffectType = Enemy.HitEffectType.Electro;
								(xFinalTarget as Enemy).iHitEffect = 20;
							}
						}
					}
				}
			}
		}
		public override void OnDestroy()
		{
			// The shadow is registered by this class in RefreshPersistent, so it is removed here
			// before base cleanup.
			Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xShadowComponent);
			base.OnDestroy();
		}
		public void CreateLightningAt()
		{
			// Bolt height is the cloud's upward render offset, filled with 16-pixel sprites. A
			// remainder under 8 makes the last piece stretch, otherwise it shrinks. Example: 26
			// gives one full piece and a last piece scaled 0.625; 20 gives no full pieces and a
			// last piece scaled 1.25.
			int iBoltHeight = (int)(-xRenderComponent.v2OffsetRenderPos.Y);
			int iSpriteHeight = 16;
			int iRemainder = iBoltHeight % 16;
			int iFullSprites = iBoltHeight / iSpriteHeight;
			if (iRemainder < 8)
			{
				iFullSprites--;
			}
			for (int i = 0; i < iFullSprites; i++)
			{
				SortedAnimated xBoltPiece = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_Electric16A, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xBoltPiece.xRenderComponent.v2OffsetRenderPos.Y = xRenderComponent.v2OffsetRenderPos.Y + iSpriteHeight * (float)i;
				xBoltPiece.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight - 1f;
				// Sharing the cloud's render transform makes the pieces move with it. Virtual
				// height minus 1 draws them just under the cloud.
				xBoltPiece.xRenderComponent.xTransform = xRenderComponent.xTransform;
			}
			SortedAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_Electric16A, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			xEffect.xRenderComponent.v2OffsetRenderPos.Y = xRenderComponent.v2OffsetRenderPos.Y + (float)iSpriteHeight * iFullSprites;
			xEffect.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight - 1f;
			xEffect.xRenderComponent.xTransform = xRenderComponent.xTransform;
			if (iRemainder < 8)
			{
				xEffect.xRenderComponent.v2Scale = new Vector2(1f, 1f + iRemainder / (float)iSpriteHeight);
			}
			else
			{
				xEffect.xRenderComponent.v2Scale = new Vector2(1f, iRemainder / (float)iSpriteHeight);
			}
			// Attack animation 6, or 7 when the current direction is 3, plus iAnimPlus.
			ushort iAttackAnimation = 6;
			if (xRenderComponent.GetCurrentAnimation().byAnimationDirection == 3)
			{
				iAttackAnimation = 7;
			}
			xRenderComponent.SwitchAnimation((ushort)(iAttackAnimation + iAnimPlus), Animation.CancelOptions.IgnoreIfPlaying);
			xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricImpactSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			xEffect.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight + 5f;
			xEffect.xRenderComponent.xTransform = xRenderComponent.xTransform;
			xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_SmallHole, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			Program.GetTheGame().xSoundSystem.PlayCue("Cloud_attack", this.xTransform.v2Pos);
			// The server mirrors the strike visuals to clients with instruction 0.
			if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
			{
				SendClientInstruction(0, new float[0]);
			}
		}
		public Vector2 v2Direction = Vector2.Zero;
		/// <summary>
		/// Client smoothing: gaps below this distance are closed at fVelocity per frame.
		/// </summary>
		private float fMaximumAllowedLocalDistance = 10f;
		public float fVelocity = 3f;
		public Vector2 v2AmbientWantDirection = Vector2.Zero;
		public Vector2 v2AmbientTravelDirection = Vector2.Zero;
		/// <summary>
		/// Distance scale for chase and follow speed, and the leash beyond which a target is
		/// dropped.
		/// </summary>
		public float fMaxVelocityAtDistance = 120f;
		/// <summary>
		/// Distance from the owner below which the cloud stops following.
		/// </summary>
		public float fDistanceAtMove = 15f;
		public int iChargeLevel = 1;
		public int iHeightPendulumDirection = 1;
		public int iCooldown = 70;
		/// <summary>
		/// -1 means idle, and positive values count down the frames the attack phase stays
		/// registered.
		/// </summary>
		public int iRemoveAPCountDown = -1;
		public int iCounterAtLastAttack = -300;
		public int iExistTimer;
		public int iOwnerMATK;
		public int iSpellLvl;
		public float fHeightPendulum;
		public int iAttacksThatWereNotBarrage;
		/// <summary>
		/// Strikes left in the current barrage; nonzero also blocks chaining.
		/// </summary>
		public int iBarrageFiesta;
		public bool bNoChain;
		public bool bChainOnCooldown;
		public Vector2 v2KnaskDirection;
		public StaticRenderComponent xShadowComponent;
		public IEntity xOverrideTarget;
		public AttackPhase xAttackPhaseEnemy;
		public bool bDying;
		/// <summary>
		/// Offset added to every animation ID, chosen by charge level in Init.
		/// </summary>
		public ushort iAnimPlus;
		private bool bOwnerPhaseShifting;
	}
}

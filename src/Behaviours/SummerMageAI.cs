/*
 * Runs a ranged enemy that circles its target, fires aimed projectiles and, when its special
 * cooldown allows, rings the target's predicted position with damaging objects. OnUpdate counts
 * frames and re-decides only when iNextHardUpdate runs out and the current animation can be
 * cancelled by movement. In between it keeps moving along v2RandMoveDir. Attacks only start
 * animations, and OnAnimationCallback does the firing when animation events arrive, and only off
 * the client. Hits set a stagger counter that pauses decisions, and death runs Kill on the host
 * and sends instruction 2 so clients run it too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
namespace Behaviours
{
	public class SummerMageAI : EnemyBehaviour
	{
		/// <summary>
		/// Longest distance at which an attack may start. It becomes 1000 in RogueLike mode or
		/// after MakeAgressive.
		/// </summary>
		public float fFurthestAllowedDistance = 200f;

		/// <summary>
		/// Targets farther than this are ignored when picking whom to lock onto, and so is a taunt
		/// source.
		/// </summary>
		public float fAggroDistance = 250f;

		/// <summary>
		/// Frames since spawn. Cooldowns compare the last-attack stamps against it.
		/// </summary>
		private int iCounter;

		/// <summary>
		/// Frames left until the next decision. Animation event 2 and a finished attack zero it to
		/// force a decision on the next update.
		/// </summary>
		private int iNextHardUpdate;

		private float fMinAttackDistance = 20f;

		private int fRotDir = 1;

		/// <summary>
		/// Angle around the target used to place the circling point. It advances 0.15 radians per
		/// decision in the direction of fRotDir.
		/// </summary>
		public float fCurrentRotation;

		private bool bInited;

		private float fTargetDistance;

		private float fFleeDistance;

		/// <summary>
		/// Starts at -300 so the attack cooldown (275 frames at difficulty 0) is already over when
		/// decisions begin at frame 40.
		/// </summary>
		public int iLastOffensiveAction = -300;

		/// <summary>
		/// Stagger counter. While it is positive, movement and decisions stop, and it drops by one
		/// every 10 frames.
		/// </summary>
		private int iHoldYourHorses;

		private Vector2 v2TargetPos = Vector2.Zero;

		private Vector2 v2RandMoveDir = Vector2.Zero;

		/// <summary>
		/// Set by Kill; once true, OnUpdate does nothing and Kill refuses to run again.
		/// </summary>
		private bool bGonnaDie;

		/// <summary>
		/// Frames of circling left before attacks are allowed.
		/// </summary>
		private int iWannaCircleBaby;

		private int iLastSpecialAttackAt;

		public SummerMageAI (SoG.Enemy xEnemy)
		{
			this.fTargetDistance = 110f;
			this.fFleeDistance = 60f;
			int count = SoG.Program.game.GetEnemiesOfType (SoG.EnemyCodex.EnemyTypes.SeasonMage_Summer, true).Count;
			// Staggers the first specials among mages alive at spawn. With count 0 the stamp is
			// -450, so at difficulty 0 (cooldown 550) the special is ready once iCounter passes
			// 100. With count 2 the stamp is 50, so it is ready after frame 600.
			this.iLastSpecialAttackAt = -450 + 250 * count;
			this.xOwner = xEnemy;
			if (SoG.Program.game.xStateMaster.enGameMode == SoG.StateMaster.GameModes.RogueLike) {
				this.fFurthestAllowedDistance = 1000f;
			}
		}

		public override void MakeAgressive ()
		{
			this.fFurthestAllowedDistance = 1000f;
		}

		public override void OnTaunted (SoG.WorldActor xTauntSource)
		{
			base.OnTaunted (xTauntSource);
			this.xPlayerLockedOnto = xTauntSource;
		}

		public void Move (Vector2 v2MoveDir)
		{
			// Moves only while the animation ID is 7 or lower and the rendered frame lies in 1 to
			// 5.
			if (this.xOwner.xRenderComponent.GetCurrentAnimation ().iID > 7) {
				return;
			}
			int iRenderedFrame = this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
			if (SoG.Utility.IsWithinRange (iRenderedFrame, 1, 5)) {
				this.xOwner.xTransform.v2Pos += v2MoveDir * this.xOwner.xBaseStats.fMovementSpeed;
			}
		}

		public override void OnAttackHit (SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
		{
			if (!xAtColData.bShielded) {
				if (SoG.Program.GetTheGame ().bEffectsOn) {
					SoG.IEffect iEffect = SoG.Program.GetTheGame ()._EffectMaster_AddEffect (new SoG.SortedAnimated (xAtColData.v2PointOfImpact, SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
					iEffect.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
					iEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
					iEffect.xRenderComponent.v2OffsetRenderPos = new Vector2 (0f, -10f);
				}
			} else {
				// A shielded hit switches to the animation 12 above the facing direction, e.g.
				// direction 2 gives 14.
				this.xOwner.xRenderComponent.SwitchAnimation ((byte)(this.xOwner.byAnimationDirection + 12), SoG.Animation.CancelOptions.IgnoreIfPlaying);
			}
		}

		public void AddHitEffect ()
		{
			if (!SoG.Program.GetTheGame ().bEffectsOn) {
				return;
			}
			Random randomInVisual = SoG.Program.GetTheGame ().randomInVisual;
			Vector2 vector = this.xOwner.xTransform.v2Pos + new Vector2 (0f, -3f);
			for (int i = 0; i < 6; i++) {
				// Each particle gets a random direction from the unit square. A zero vector is
				// replaced before Normalize, which could not scale it to length 1. Speed ranges
				// from 0.5 to 2.5.
				Vector2 vector2 = new Vector2 (-1f + (float)randomInVisual.NextDouble () * 2f, -1f + (float)randomInVisual.NextDouble () * 2f);
				if (vector2 == Vector2.Zero) {
					vector2 = new Vector2 (1f, 0f);
				}
				vector2.Normalize ();
				float fT = (float)randomInVisual.NextDouble ();
				// One random fT sets both lifetime (35 to 59 frames) and animation speed (0.7 to
				// 1.3), so longer-lived particles also animate faster.
				SoG.SortedAnimated sortedAnimated = SoG.Program.GetTheGame ()._EffectMaster_AddEffect (new SoG._Effect_MovingAnimated (vector, SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle, vector2 * (0.5f + (float)SoG.Program.GetTheGame ().randomInVisual.NextDouble () * 2f), 35 + (int)(25f * fT), 25, 0.9f, SoG.RenderMaster.SubRenderLayer.Unregistered));
				sortedAnimated.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
				(sortedAnimated.xRenderComponent as SoG.AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fT * 0.6f;
			}
		}

		public override void InstructionsFromServer (byte byInstructionID, params float[] afParams)
		{
			// Instruction 0 plays the hit particles; instruction 2 is sent by OnDeathOverride and
			// runs Kill on clients; other IDs are ignored.
			if (byInstructionID == 0) {
				this.AddHitEffect ();
				return;
			}
			if (byInstructionID == 2) {
				this.Kill ();
				this.bRunClientUpdate = true;
			}
		}

		public override void OnHitByAttack (SoG.AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
		{
			base.OnHitByAttack (xAtColData, xAtPhase);
			if (xAtPhase.xStats.iBreakingPower >= 0) {
				// Stagger length by difficulty: 0 gives 5, 1 gives 4, and 2 or more gives 3 steps
				// of about 10 frames each.
				this.iHoldYourHorses = 5 - Math.Min (2, SoG.CAS.DifficultySetting);
			}
		}

		public override void OnClientUpdate ()
		{
			
		}

		public void FireProjectile (Vector2 v2Dir, Vector2 v2Offset)
		{
			// Difficulty 0 gives speed 3.2; difficulty 2 gives 3.6.
			float fSpeed = 3f + (SoG.CAS.DifficultySetting + 1) * 0.2f;
			Vector2 vector = new Vector2 (0f, -8f);
			// Spawn offset follows the facing: direction 1 gives (6,0), 2 gives (0,4), 3 gives
			// (-6,0), and any other gives (0,-8).
			if (this.xOwner.byAnimationDirection == 1) {
				vector = new Vector2 (6f, 0f);
			} else {
				if (this.xOwner.byAnimationDirection == 2) {
					vector = new Vector2 (0f, 4f);
				} else {
					if (this.xOwner.byAnimationDirection == 3) {
						vector = new Vector2 (-6f, 0f);
					}
				}
			}
			float fAccel = 1f;
			SoG._EnemySpells_SeasonMageProjectile _EnemySpells_SeasonMageProjectile = (SoG._EnemySpells_SeasonMageProjectile)SoG.Program.GetTheGame ()._EntityMaster_AddSpellInstance (SoG.SpellCodex.SpellTypes._EnemySkill_SummerMageProjectile, this.xOwner, this.xOwner.xTransform.v2Pos + vector + v2Offset, true, new float[] {
				fSpeed,
				fAccel,
				v2Dir.X,
				v2Dir.Y
			});
			// Speed, acceleration and direction are passed in the spawn parameters and also
			// written straight onto the returned spell.
			_EnemySpells_SeasonMageProjectile.xSpellOwner = this.xOwner;
			_EnemySpells_SeasonMageProjectile.fVelocity = fSpeed;
			_EnemySpells_SeasonMageProjectile.fAcceleration = fAccel;
			_EnemySpells_SeasonMageProjectile.v2Direction = v2Dir;
			(_EnemySpells_SeasonMageProjectile.xAttackPhasePlayer.lxCurrentColliders [0] as SoG.SphereCollider).fRadius = 8f;
			// The projectile takes the owner's movement collision layers, hits Players and
			// Neutrals, and deals the owner's ATK as base damage.
			_EnemySpells_SeasonMageProjectile.xAttackPhasePlayer.lxCurrentColliders [0].ibitLayers = this.xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
			_EnemySpells_SeasonMageProjectile.xAttackPhasePlayer.lenLayers.Add (SoG.Collider.ColliderLayers.Players);
			_EnemySpells_SeasonMageProjectile.xAttackPhasePlayer.lenLayers.Add (SoG.Collider.ColliderLayers.Neutrals);
			_EnemySpells_SeasonMageProjectile.xAttackPhasePlayer.xStats.fKnockBack = 10f;
			_EnemySpells_SeasonMageProjectile.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iATK;
			_EnemySpells_SeasonMageProjectile.xAttackPhasePlayer.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
			_EnemySpells_SeasonMageProjectile.xAttackPhasePlayer.xStats.enAttackType = SoG.AttackStats.Type.Physical;
			_EnemySpells_SeasonMageProjectile.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Dir;
			_EnemySpells_SeasonMageProjectile.xAttackPhaseEnvironment.lenLayers.Add (SoG.Collider.ColliderLayers.StaticEnvironment);
			_EnemySpells_SeasonMageProjectile.xAttackPhaseEnvironment.lxCurrentColliders [0].ibitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
			// The environment phase reacts only to special layers, and the static outline layer is
			// added, so only that outline stops the shot.
			_EnemySpells_SeasonMageProjectile.xAttackPhaseEnvironment.lxCurrentColliders [0].bReceiveSpecialOnly = true;
			_EnemySpells_SeasonMageProjectile.xAttackPhaseEnvironment.lxCurrentColliders [0].AddSpecialLayer (SoG.Collider.SpecialLayer.StaticOutlineCollider);
			_EnemySpells_SeasonMageProjectile.xRenderComponent.fVirtualHeight = this.xOwner.xRenderComponent.fVirtualHeight;
			_EnemySpells_SeasonMageProjectile.xRenderComponent.SwitchAnimation (0, SoG.Animation.CancelOptions.IgnoreIfPlaying);
		}

		public override void OnDeathOverride (SoG.AttackPhase xKillingAP)
		{
			if (SoG.Program.GetTheGame ().xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client) {
				this.Kill ();
				this.SendClientInstruction (2, new float[0]);
			}
		}

		public void Kill ()
		{
			// Both OnDeathOverride and instruction 2 call Kill, so this guard keeps a second call
			// from replaying the sound and animation.
			if (this.bGonnaDie) {
				return;
			}
			this.xOwner.ComboEnd (20);
			SoG.Program.GetTheGame ().xSoundSystem.PlayCue ("Wizard_Death", this.xOwner, true, false);
			this.xOwner.xRenderComponent.SwitchAnimation (16, SoG.Animation.CancelOptions.IgnoreIfPlaying);
			this.xOwner.xCollisionComponent.DeactivateGroup (SoG.CollisionComponent.ColliderGroup.Combat);
			this.xOwner.xCollisionComponent.SetPropertyInGroup (SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
			this.xOwner.xAttackPhase.CancelPhase ();
			// Stopping server sync of animation and position lets each machine play the death
			// locally.
			this.xOwner.bSyncAnimationWithServer = false;
			this.xOwner.bSyncNetworkPosition = false;
			this.bGonnaDie = true;
		}

		public override void OnAnimationCallback (SoG.AnimationInstruction xIns)
		{
			// The event's first value picks the action: 2 forces a decision next update, 0 spawns
			// the ring of damaging objects, and 1 fires a projectile.
			if (xIns.xEvent.afAlterableValues [0] == 2f) {
				this.iNextHardUpdate = 0;
			}
			if (xIns.xEvent.afAlterableValues [0] == 0f) {
				if (this.xPlayerLockedOnto == null || SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client) {
					return;
				}
				// Stamping the special here restarts the special cooldown from the moment the ring
				// actually spawns.
				this.iLastSpecialAttackAt = this.iCounter;
				Bagmen.SeasonChangeBagman seasonChangeBagman = null;
				if (SoG.Program.game.xEntityMaster.dbyxBagmen.ContainsKey (0)) {
					seasonChangeBagman = (SoG.Program.game.xEntityMaster.dbyxBagmen [0] as Bagmen.SeasonChangeBagman);
				}
				for (int i = 0; i < 24; i++) {
					// 24 steps of 0.2617994 radians cover a full circle. Points lie 50 units from
					// where the target is predicted to be 0.4 ahead, and points that overlap
					// static geometry within radius 8 are skipped.
					Vector2 v2Pos = this.xPlayerLockedOnto.GetBelievedPosition (0.4f) + SoG.Utility.RadiansToVector2 (0.2617994f * i) * 50f;
					if (!SoG.Program.game._CollisionMaster_CheckVsStatic (v2Pos, 8f, this.xPlayerLockedOnto.xCollisionComponent.ibitCurrentColliderLayer)) {
						SoG.DamagingCrateArchetype damagingCrateArchetype = (SoG.DamagingCrateArchetype)SoG.Program.game._EntityMaster_AddDynamicEnvironment ((SoG.DynamicEnvironmentCodex.ObjectTypes)40, v2Pos);
						// Each spawned object gets a 20 by 10 box attack phase and breaks after
						// one hit.
						damagingCrateArchetype.SetAttackPhase (new SoG.BoxCollider (20, 10, 0f, Vector2.Zero, damagingCrateArchetype.xTransform, 0f, damagingCrateArchetype), 30);
						damagingCrateArchetype.iTimesToHitBeforeDestroy = 1;
						if (seasonChangeBagman != null) {
							// Objects are handed to the bagman under key 0, when one exists, as
							// affected entities.
							seasonChangeBagman.AddAffectedEntity (damagingCrateArchetype);
						}
					}
				}
			}
			if (xIns.xEvent.afAlterableValues [0] == 1f && this.xPlayerLockedOnto != null && SoG.Program.GetTheGame ().xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client) {
				Vector2 v2ShotDir = SoG.Utility.Normalize (this.xPlayerLockedOnto.GetBelievedPosition (0.4f) - this.xOwner.xTransform.v2Pos);
				Vector2 v2Offset = Vector2.Zero;
				byte byTargetDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection (v2ShotDir);
				byte byFacingDir = this.xOwner.byAnimationDirection;
				// If the target's closest direction differs from the facing, the shot goes halfway
				// between the two direction vectors, so it never leaves the facing side entirely.
				if (byTargetDir != byFacingDir) {
					v2ShotDir = SoG.Utility.Normalize (SoG.Utility.AnimationDirectionToVector2 (byFacingDir) + SoG.Utility.AnimationDirectionToVector2 (byTargetDir));
				}
				// Muzzle offset: directions 0 and 2 use none, 1 uses (7,-4), and any other uses
				// (-7,-4).
				if (this.xOwner.byAnimationDirection != 0) {
					if (this.xOwner.byAnimationDirection != 1) {
						if (this.xOwner.byAnimationDirection != 2) {
							v2Offset = new Vector2 (-7f, -4f);
						}
					} else {
						v2Offset = new Vector2 (7f, -4f);
					}
				}
				this.FireProjectile (v2ShotDir, v2Offset);
			}
		}

		public override void OnUpdate ()
		{
			if (this.bGonnaDie) {
				return;
			}
			if (!this.bInited) {
				this.xOwner.xRenderComponent.SwitchAnimation (2, SoG.Animation.CancelOptions.UseAnimationDefault);
				this.bInited = true;
			}
			Random randomInLogic = SoG.Program.GetTheGame ().randomInLogic;
			// Movement runs every frame, not only on decisions, along the last chosen direction.
			if (this.v2RandMoveDir != Vector2.Zero && this.xOwner.xRenderComponent.GetCurrentAnimation ().bIsMoveCancellable && this.iHoldYourHorses <= 0) {
				this.xOwner.xTransform.v2Pos += this.xOwner.xBaseStats.fMovementSpeed * this.v2RandMoveDir;
			}
			this.iCounter++;
			this.iNextHardUpdate--;
			// The first 40 frames only move and count; no decisions or stagger countdown happen
			// then.
			if (this.iCounter < 40) {
				return;
			}
			if (this.iHoldYourHorses > 0) {
				if (this.iNextHardUpdate <= 0) {
					this.iHoldYourHorses--;
					this.iNextHardUpdate = 10;
				}
				// While staggered, the server position is still pinned to the local one before
				// returning early.
				this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
				return;
			}
			this.iWannaCircleBaby--;
			if (this.xOwner.xRenderComponent.GetCurrentAnimation ().bIsMoveCancellable && this.iNextHardUpdate <= 0) {
				this.iNextHardUpdate = 10;
				SoG.Game1 theGame = SoG.Program.GetTheGame ();
				Rectangle recCurrentBounds = SoG.Program.GetTheGame ().xLevelMaster.xCurrentLevel.recCurrentBounds;
				float fClosestDistance = 50000f;
				SoG.WorldActor worldActor = null;
				// Picks the closest candidate whose collision layers overlap the owner's and that
				// lies within fAggroDistance. A taunt source within range then overrides that
				// choice.
				List<SoG.WorldActor> list = theGame._Enemy_GetTargetList (this, true);
				using (List<SoG.WorldActor>.Enumerator enumerator = list.GetEnumerator ()) {
					while (enumerator.MoveNext ()) {
						SoG.WorldActor current = enumerator.Current;
						if (SoG.Utility.BitLayerOverlap (this.xOwner.xCollisionComponent.ibitCurrentColliderLayer, current.xCollisionComponent.ibitCurrentColliderLayer)) {
							float fDistance = Vector2.Distance (current.xTransform.v2Pos, this.xOwner.xTransform.v2Pos);
							if (fDistance < this.fAggroDistance && fDistance < fClosestDistance) {
								worldActor = current;
								fClosestDistance = fDistance;
							}
						}
					}
				}
				if (this.xTauntSource != null && Vector2.Distance (this.xTauntSource.xTransform.v2Pos, this.xOwner.xTransform.v2Pos) < this.fAggroDistance) {
					worldActor = this.xTauntSource;
				}
				if (worldActor == null) {
					this.xPlayerLockedOnto = null;
					this.iWannaCircleBaby = 0;
				}
				if (worldActor != null) {
					if (this.xPlayerLockedOnto == null) {
						this.xPlayerLockedOnto = worldActor;
						// The circling delay is set only once it has run out, so a fresh
						// lock after losing the target gets 60 to 289 frames of circling first.
						if (this.iWannaCircleBaby <= 0) {
							this.iWannaCircleBaby = 60 + randomInLogic.Next (230);
						}
						this.fRotDir = 1;
						if (randomInLogic.Next (2) == 0) {
							this.fRotDir = -1;
						}
						Vector2 vector = this.xPlayerLockedOnto.GetBelievedPosition (0.4f) - this.xOwner.xTransform.v2Pos;
						vector.Normalize ();
						// Angle measured from straight up: a target directly to the right, (1,0),
						// gives atan2(1,0) = π/2.
						this.fCurrentRotation = (float)Math.Atan2 (vector.X, (double)(-(double)vector.Y));
					}
					bool bAttacked = false;
					// Attack cooldown by difficulty: 0 gives 275 frames and 2 gives 225.
					int iAttackCooldown = 300 - 25 * (SoG.CAS.DifficultySetting + 1);
					float fDistanceToTarget = Vector2.Distance (this.xPlayerLockedOnto.GetBelievedPosition (0.4f), this.xOwner.xTransform.v2Pos);
					// An attack needs circling finished, a distance between fMinAttackDistance and
					// fFurthestAllowedDistance, and the cooldown past.
					if (this.iWannaCircleBaby <= 0 && fDistanceToTarget <= this.fFurthestAllowedDistance && fDistanceToTarget >= this.fMinAttackDistance && this.iLastOffensiveAction + iAttackCooldown < this.iCounter) {
						byte byAttackDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection (SoG.Utility.Normalize (this.xPlayerLockedOnto.GetBelievedPosition (0.4f) - this.xOwner.xTransform.v2Pos));
						int iSpecialCooldown = 600 - (SoG.CAS.DifficultySetting + 1) * 50;
						bool bSpecialReady = this.iLastSpecialAttackAt < this.iCounter - iSpecialCooldown;
						if (bSpecialReady) {
							// When this mage's special is ready, the other summer mages' special
							// stamps are pushed back in steps. With cooldown 550 and two others
							// the step is 550/2/2 = 137 in integer math, so they get +137 and
							// +274.
							List<SoG.Enemy> enemiesOfType = SoG.Program.game.GetEnemiesOfType (SoG.EnemyCodex.EnemyTypes.SeasonMage_Summer, true);
							enemiesOfType.Remove (this.xOwner);
							for (int i = 0; i < enemiesOfType.Count; i++) {
								(enemiesOfType [i].xBehaviour as SummerMageAI).iLastSpecialAttackAt += iSpecialCooldown / enemiesOfType.Count / 2 * (i + 1);
							}
						}
						// An elite with its special ready uses animations 4 to 7; otherwise the
						// same direction mapping is shifted to 8 to 11. Whether the special fires
						// depends on which event that animation raises.
						int iAnimOffset = (this.bIsElite && bSpecialReady) ? 0 : 4;
						if (byAttackDir == 1) {
							this.xOwner.xRenderComponent.SwitchAnimation ((ushort)(5 + iAnimOffset), SoG.Animation.CancelOptions.IgnoreIfPlaying);
							this.iLastOffensiveAction = this.iCounter;
							// A hold of 1 freezes decisions until the stagger branch counts it
							// down, giving the attack animation time to play.
							this.iHoldYourHorses = 1;
						} else {
							if (byAttackDir == 3) {
								this.xOwner.xRenderComponent.SwitchAnimation ((ushort)(7 + iAnimOffset), SoG.Animation.CancelOptions.IgnoreIfPlaying);
								this.iLastOffensiveAction = this.iCounter;
								this.iHoldYourHorses = 1;
							} else {
								if (byAttackDir == 2) {
									this.xOwner.xRenderComponent.SwitchAnimation ((ushort)(6 + iAnimOffset), SoG.Animation.CancelOptions.IgnoreIfPlaying);
									this.iLastOffensiveAction = this.iCounter;
									this.iHoldYourHorses = 1;
								} else {
									this.xOwner.xRenderComponent.SwitchAnimation ((ushort)(4 + iAnimOffset), SoG.Animation.CancelOptions.IgnoreIfPlaying);
									this.iLastOffensiveAction = this.iCounter;
									this.iHoldYourHorses = 1;
								}
							}
						}
						bAttacked = true;
						this.v2RandMoveDir = Vector2.Zero;
						this.iNextHardUpdate = 0;
					}
					if (!bAttacked) {
						// Re-decides every 5 frames while circling. The goal is a point
						// fTargetDistance (110) from the predicted target at the current angle.
						this.fCurrentRotation += fRotDir * 0.15f;
						this.iNextHardUpdate = 5;
						Vector2 vector2 = this.xPlayerLockedOnto.GetBelievedPosition (0.4f) - this.xOwner.xTransform.v2Pos;
						vector2.Normalize ();
						byte byFacingDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection (vector2);
						this.xOwner.xRenderComponent.SwitchAnimation (byFacingDir, SoG.Animation.CancelOptions.UseAnimationDefault);
						float fCos = (float)Math.Cos (fCurrentRotation);
						float fSin = (float)Math.Sin (fCurrentRotation);
						this.v2TargetPos = this.xPlayerLockedOnto.GetBelievedPosition (0.4f) + new Vector2 (fCos * this.fTargetDistance, fSin * this.fTargetDistance);
						// Within fFleeDistance (60) the mage runs straight away, and the angle is
						// reset to that direction so circling resumes from there.
						if (fDistanceToTarget < this.fFleeDistance) {
							this.v2RandMoveDir = -Microsoft.Xna.Framework.Vector2.Normalize (this.xPlayerLockedOnto.GetBelievedPosition (0.4f) - this.xOwner.xTransform.v2Pos);
							this.fCurrentRotation = SoG.Utility.Vector2ToRadians (this.v2RandMoveDir);
						} else {
							this.v2RandMoveDir = this.v2TargetPos - this.xOwner.xTransform.v2Pos;
							this.v2RandMoveDir.Normalize ();
						}
					}
				} else {
					// Without a target, a mage outside the level bounds heads for their center for
					// 70 to 109 frames.
					if (!recCurrentBounds.Contains ((int)this.xOwner.xTransform.v2Pos.X, (int)this.xOwner.xTransform.v2Pos.Y)) {
						this.iNextHardUpdate = 70 + randomInLogic.Next (40);
						this.v2RandMoveDir = new Vector2 (recCurrentBounds.Center.X, recCurrentBounds.Center.Y) - this.xOwner.xTransform.v2Pos;
						this.v2RandMoveDir.Normalize ();
						byte byReturnDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection (this.v2RandMoveDir);
						this.xOwner.xRenderComponent.SwitchAnimation (byReturnDir, SoG.Animation.CancelOptions.UseAnimationDefault);
					} else {
						// Inside the bounds: a 1 in 20 chance to wander in a random direction for
						// 45 frames. Otherwise, 9 in 10 stop for 10 frames, and the rest keep
						// moving and re-decide next frame.
						if (randomInLogic.Next (20) == 1) {
							this.iNextHardUpdate = 45;
							this.v2RandMoveDir = new Vector2 (-1f + (float)randomInLogic.NextDouble () * 2f, -1f + (float)randomInLogic.NextDouble () * 2f);
							this.v2RandMoveDir.Normalize ();
							byte byWanderDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection (this.v2RandMoveDir);
							this.xOwner.xRenderComponent.SwitchAnimation (byWanderDir, SoG.Animation.CancelOptions.UseAnimationDefault);
						} else {
							if (randomInLogic.Next (10) != 1) {
								this.iNextHardUpdate = 10;
								this.v2RandMoveDir = Vector2.Zero;
								this.xOwner.xRenderComponent.SwitchAnimation (xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection, SoG.Animation.CancelOptions.UseAnimationDefault);
							}
						}
					}
				}
			}
			this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
		}
	}
}

/*
 * Drives a telekinetically thrown object with a per-frame state machine in iState, where iCounter
 * counts frames within each state. A PrepareAttack overload builds the attack and starts the rise
 * (1). Update then hovers it (2) and calls GoForFly, which winds it up (25). Update flies it (3)
 * until a wall makes OnMovementCollision call Crash, which either bounces it (4, 5) or ends it. On
 * the server, PrepareAttack, GoForFly, Crash and Reflect each send a float array whose first value
 * tells OnNetworkInstruction which method clients should replay. An oil lamp turns into a
 * fire-spit spell instead of flying, and a splitting bubble bursts into bullets from its animation
 * callbacks.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
	public class TelekineticThing : DynamicEnvironment
	{
		public override void Setup()
		{
			base.Setup();
			// The shadow shares the object's transform so it follows every move. Update narrows it
			// as the object rises.
			this.xShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"));
			Program.game.xRenderMaster.RegisterShadowLayer(this.xShadow, 60);
			this.xShadow.xTransform = this.xTransform;
			this.xShadow.v2Offset = new Vector2(8f, 0f);
			// The bridge hides the normal shadow behind a null texture. It draws its own
			// silhouette through Render, registered below the sorted layer.
			if (this.enType == DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_Bridge)
			{
				this.xShadow.txTexture = RenderMaster.txNullTex;
				this.delRender = new DelegateRenderComponent(new DelegateRenderComponent.RenderDelegate(this.Render));
				Program.game.xRenderMaster.RegisterBelowSorted(this.delRender);
				this.delRender.xTransform = new TransformComponent(new Vector2(0f, -100f));
			}
			this.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
			this.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
		}

		/// <summary>
		/// Temporarily turns the main sprite into a black 35% alpha copy, 3 pixels lower and sized
		/// from the shadow's fScale (at least 0.4). It draws that copy, then writes back the fields
		/// it saved.
		/// </summary>
		public void Render(SpriteBatch spriteBatch)
		{
			Vector2 v2OffsetRenderPos = this.xRenderComponent.v2OffsetRenderPos;
			float fScale = this.xRenderComponent.fScale;
			Color cColor = this.xRenderComponent.cColor;
			float fAlpha = this.xRenderComponent.fAlpha;
			this.xRenderComponent.cColor = Color.Black;
			this.xRenderComponent.fAlpha = 0.35f;
			this.xRenderComponent.v2Scale = new Vector2(0.9f, 0.9f) * Math.Max(this.xShadow.fScale, 0.4f);
			this.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, 3f);
			this.xRenderComponent.Render(spriteBatch);
			this.xRenderComponent.cColor = cColor;
			this.xRenderComponent.fScale = fScale;
			this.xRenderComponent.fAlpha = fAlpha;
			this.xRenderComponent.v2OffsetRenderPos = v2OffsetRenderPos;
		}

		/// <summary>
		/// This is the homing setup. xTarget decides the drift in state 2 and the launch direction,
		/// which is read only at frame 40.
		/// </summary>
		public void PrepareAttack(IEntity xTarget, float fVelocity, int iDamage)
		{
			this.xTarget = xTarget;
			this.fVelocity = fVelocity;
			this.xAtPhase = new AttackPhase(this);
			// The 5-radius sphere rides on the object's transform and its current collider layer.
			SphereCollider sphereCollider = new SphereCollider(5f, Vector2.Zero, this.xTransform, 0f, this);
			sphereCollider.ibitLayers = this.xCollisionComponent.ibitCurrentColliderLayer;
			sphereCollider.xAttackPhase = this.xAtPhase;
			this.xAtPhase.lxCurrentColliders.Add(sphereCollider);
			this.xAtPhase.xStats.iBaseDamage = iDamage;
			this.xAtPhase.xStats.fStrengthVersusShields = 0.7f;
			this.iState = 1;
			this.iCounter = 0;
			this.xAtPhase.lenLayers.Add(Collider.ColliderLayers.Players);
			this.xAtPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
			// Clients receive only code 2. That restarts the rise, but their copy builds no attack
			// phase.
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				base.SendNetworkInstruction(new float[]
				{
					2f,
					fVelocity
				});
			}
		}

		/// <summary>
		/// This is the fixed-direction setup. v2Dir is kept in v2OverrideFlyDir and used in state 2
		/// while xTarget is null.
		/// </summary>
		public void PrepareAttack(Vector2 v2Dir, float fVelocity, int iDamage)
		{
			this.v2OverrideFlyDir = v2Dir;
			this.fVelocity = fVelocity;
			this.xAtPhase = new AttackPhase(this);
			if (this.enType == DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_Bridge)
			{
				// The bridge hits along a 71 by 10 box. It breaks every guard, perfect guard
				// included, and knocks back along v2Dir.
				BoxCollider boxCollider = new BoxCollider(71, 10, 0f, Vector2.Zero, this.xTransform, 0f, this);
				boxCollider.ibitLayers = this.xCollisionComponent.ibitCurrentColliderLayer;
				boxCollider.xAttackPhase = this.xAtPhase;
				this.xAtPhase.lxCurrentColliders.Add(boxCollider);
				this.xAtPhase.xStats.fKnockBack = 30f;
				this.xAtPhase.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
				this.xAtPhase.xStats.v2KnockbackDirectionOverride = v2Dir;
			}
			else
			{
				SphereCollider sphereCollider = new SphereCollider(5f, Vector2.Zero, this.xTransform, 0f, this);
				sphereCollider.ibitLayers = this.xCollisionComponent.ibitCurrentColliderLayer;
				sphereCollider.xAttackPhase = this.xAtPhase;
				this.xAtPhase.lxCurrentColliders.Add(sphereCollider);
				this.xAtPhase.xStats.fKnockBack = 20f;
			}
			this.xAtPhase.xStats.iBaseDamage = iDamage;
			this.xAtPhase.xStats.v2AttackDirectionOverride = v2Dir;
			this.iState = 1;
			this.iCounter = 0;
			this.xAtPhase.lenLayers.Add(Collider.ColliderLayers.Players);
			this.xAtPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				base.SendNetworkInstruction(new float[]
				{
					2f,
					fVelocity
				});
			}
		}

		/// <summary>
		/// Unregistering first stops the attack from hitting anything more after impact.
		/// </summary>
		public void Crash()
		{
			if (this.xAtPhase != null)
			{
				this.xAtPhase.UnregisterCurrent();
			}
			if (this.bSurvivesImpact)
			{
				this.iState = 4;
				this.iCounter = 0;
				CAS.Camera.SetShake(30);
				// A negative fYVelocity raises the sprite, because the render offset's negative Y
				// means up.
				this.fYVelocity = -1f;
				if (this.enType == DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_Bridge)
				{
					// Bridge: fVelocity 19 makes state 4 recoil at 19/8 = 2.375 per frame with a
					// bigger hop.
					this.fVelocity = 19f;
					this.xRenderComponent.SwitchAnimation(2);
					this.fYVelocity = -2.6f;
					Program.game.xSoundSystem.PlayCue("CapBones_PlankHitWallAndLand", this.xTransform);
				}
				else if (this.enType == DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_LivingSkull && CAS.CurrentZone == Level.ZoneEnum.GhostShip_F1BossRoom)
				{
					// Inside this Y band the skull falls at once rather than hopping. Its
					// direction is replaced, and since state 4 subtracts direction, X < 320 gives
					// (1,0) and moves it toward smaller X.
					if (this.xTransform.v2Pos.Y >= 329f && this.xTransform.v2Pos.Y <= 435f)
					{
						this.fYVelocity = 1f;
						if (this.xTransform.v2Pos.X < 320f)
						{
							this.v2Direction = new Vector2(1f, 0f);
						}
						else
						{
							this.v2Direction = new Vector2(-1f, 0f);
						}
					}
				}
				else if (this.enType == DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_Cannonball)
				{
					Program.game.xSoundSystem.PlayCue("SkeletonWizard_CannonBallHitsWall", this.xTransform);
				}
			}
			else
			{
				this.bToBeDestroyed = true;
				if (this.enType == DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_SplittingBubble)
				{
					// The splitting bubble stays alive in a state that no Update branch handles,
					// so only the counter runs. Animation 3 plays, and its callback value 1 later
					// sets bToBeDestroyed.
					this.iState = 124930;
					this.bToBeDestroyed = false;
					this.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
				}
				else
				{
					Animation animation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Impact"), new Vector2(24f, 24f), 4, 12, 49, 49, 0, 0, 100, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[0]);
					Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xTransform.v2Pos + this.xRenderComponent.v2OffsetRenderPos, animation));
				}
			}
			// Code 1 carries the impact position so clients crash at the same spot.
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				base.SendNetworkInstruction(new float[]
				{
					1f,
					this.xTransform.v2Pos.X,
					this.xTransform.v2Pos.Y
				});
			}
		}

		/// <summary>
		/// Starts the wind-up toward launch. Clients reach this only through instruction 0.
		/// </summary>
		public void GoForFly(Vector2 v2Dir)
		{
			this.xRenderComponent.v2OffsetRenderPos.Y = -15f;
			this.xRenderComponent.v2OffsetRenderPos.X = 0f;
			if (this.enType == DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_OilLampMolotov)
			{
				// Reads xTarget, so the lamp needs a target set. It becomes a lobbed fire spit
				// lasting 80 frames with a 120 arc height and destroys itself, so none of the
				// flight states follow.
				_EnemySpells_MimicFireSpit mimicFireSpit = (_EnemySpells_MimicFireSpit)Program.game._EntityMaster_AddSpellInstance(this.iSpellIDStart, SpellCodex.SpellTypes.GhostShip_OilLampMolotovSpit, this, this.xTransform.v2Pos, false, new float[0]);
				mimicFireSpit.v2Target = this.xTarget.xTransform.v2Pos;
				mimicFireSpit.v2Origin = this.xTransform.v2Pos;
				mimicFireSpit.iBurnDamage = 100;
				mimicFireSpit.iTravelTime = 80;
				mimicFireSpit.xAttackPhasePlayer.xStats.iBaseDamage = 100;
				mimicFireSpit.xAttackPhasePlayer.xStats.fKnockBack = 20f;
				mimicFireSpit.fMaxHeight = 120f;
				mimicFireSpit.bWithSound = true;
				if (mimicFireSpit.bWithSound)
				{
					mimicFireSpit.PlaySound();
				}
				mimicFireSpit.CreateTargetIndicator();
				mimicFireSpit.xRenderComponent.fVirtualHeight = 40f;
				this.bToBeDestroyed = true;
				return;
			}
			this.iState = 25;
			this.iCounter = 0;
			this.v2Direction = v2Dir;
			// Ten plotting particles leave along v2Dir at speeds 0 to 9, spreading into a line
			// that previews the path.
			for (int i = 0; i < 10; i++)
			{
				_Effect_MovingAnimated effect_MovingAnimated = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis, v2Dir * i, 24, 12, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
				effect_MovingAnimated.xRenderComponent.v2OffsetRenderPos = this.xRenderComponent.v2OffsetRenderPos + new Vector2(0f, -4f);
				effect_MovingAnimated.xRenderComponent.fScale = 0.6f;
			}
			Program.game.xSoundSystem.PlayCue("ProjectilePathPlotting", this.xTransform);
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				base.SendNetworkInstruction(new float[]
				{
					0f,
					this.xTransform.v2Pos.X,
					this.xTransform.v2Pos.Y,
					this.v2Direction.X,
					this.v2Direction.Y
				});
			}
		}

		/// <summary>
		/// Sends the projectile back toward enemies. It snaps to v2ReflectPos, reverses its
		/// direction and multiplies damage by 10, so 25 becomes 250.
		/// </summary>
		public void Reflect(Vector2 v2ReflectPos)
		{
			this.xTransform.SetBoth(v2ReflectPos);
			this.v2Direction *= -1f;
			if (this.xAtPhase != null)
			{
				// OnAttackHit reflects only while Players is in the list, so clearing it here
				// stops that path from reflecting the projectile twice.
				this.xAtPhase.lenLayers.Clear();
				this.xAtPhase.lenLayers.Add(Collider.ColliderLayers.Enemies);
				this.xAtPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
				this.xAtPhase.xStats.iBaseDamage *= 10;
			}
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				base.SendNetworkInstruction(new float[]
				{
					10f,
					v2ReflectPos.X,
					v2ReflectPos.Y
				});
			}
		}

		public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
		{
			// Reflects only when the hit was shielded with perfect-guard deflection and the attack
			// still targets players.
			if (xAtColData.bShielded && xBaseStats.PerfectGuardDeflectionActive && this.xAtPhase != null && this.xAtPhase.lenLayers.Contains(Collider.ColliderLayers.Players))
			{
				this.Reflect(this.xTransform.v2Pos);
			}
		}

		public override void OnNetworkInstruction(params float[] p_af)
		{
			// Codes: 0 GoForFly at a position, 1 Crash at a position, 2 start rising, 10 Reflect.
			// Those methods send only on the server, so replaying them on a client sends nothing.
			if (p_af[0] == 0f)
			{
				this.xTransform.SetBoth(new Vector2(p_af[1], p_af[2]));
				this.GoForFly(new Vector2(p_af[3], p_af[4]));
				return;
			}
			if (p_af[0] == 1f)
			{
				this.xTransform.SetBoth(new Vector2(p_af[1], p_af[2]));
				this.Crash();
				return;
			}
			if (p_af[0] == 2f)
			{
				this.iState = 1;
				this.iCounter = 0;
				this.fVelocity = p_af[1];
				return;
			}
			if (p_af[0] == 10f)
			{
				this.Reflect(new Vector2(p_af[1], p_af[2]));
			}
		}

		public override void OnMovementCollision(CollisionData xCollisionData)
		{
			// Clients never crash on their own. They wait for code 1 from the server.
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
			{
				return;
			}
			if (this.iState == 3)
			{
				this.Crash();
			}
		}

		public override void Update()
		{
			this.iCounter++;
			// fLift is the height in units of 8 pixels. At the hover offset -15 it is 1.875, which
			// makes the shadow 0.525 wide.
			float fLift = this.xRenderComponent.v2OffsetRenderPos.Y / -8f;
			this.xShadow.v2Scale = new Vector2(0.9f - 0.2f * fLift, 1f);
			// Below half width the shadow also shortens. At offset -20 it is 0.4 wide and 0.9
			// tall.
			if (this.xShadow.v2Scale.X < 0.5f)
			{
				this.xShadow.v2Scale.Y = 1f - (0.5f - this.xShadow.v2Scale.X);
			}
			if (this.iState == 1)
			{
				// Until the current animation allows cancelling, the counter is held at its value
				// and nothing rises.
				if (!this.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
				{
					this.iCounter--;
					return;
				}
				// The rise speed starts near 1 pixel per frame and loses 0.05 per frame. From
				// frame 18 it stays at the 0.1 floor, and the sailor hat rises 1.5 times as fast.
				float fRise = 1f - iCounter / 10f * 0.5f;
				if (fRise < 0.1f)
				{
					fRise = 0.1f;
				}
				if (this.enType == DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_SailorHat)
				{
					fRise *= 1.5f;
				}
				this.xRenderComponent.v2OffsetRenderPos.Y = this.xRenderComponent.v2OffsetRenderPos.Y - fRise;
				float fMaxHeight = -15f;
				if (this.enType == DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_SplittingBubble)
				{
					fMaxHeight = -15f;
				}
				// Passing -15 clamps the height and switches to hovering.
				if (this.xRenderComponent.v2OffsetRenderPos.Y < fMaxHeight)
				{
					this.xRenderComponent.v2OffsetRenderPos.Y = fMaxHeight;
					this.iState = 2;
					this.iCounter = 0;
					return;
				}
			}
			else if (this.iState == 2)
			{
				// The hover jitter covers X -1..1 and Y -16..-14.
				this.xRenderComponent.v2OffsetRenderPos = new Vector2(-1 + CAS.RandomInVisual.Next(3), -16 + CAS.RandomInVisual.Next(3));
				int iLaunchFrame = 40;
				int iImplodeFrames = 4;
				if (this.enType == DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_SailorHat)
				{
					iLaunchFrame = 30;
				}
				// It creeps back 0.25 per frame, away from the target or against the override
				// direction, like a recoil before the throw.
				if (this.xTarget != null)
				{
					this.xTransform.v2Pos -= Utility.Normalize(this.xTarget.xTransform.v2Pos - this.xTransform.v2Pos) * 0.25f;
				}
				else
				{
					this.xTransform.v2Pos -= this.v2OverrideFlyDir * 0.25f;
				}
				if (this.xEffectWatcher != null)
				{
					// The poltergeist effect spirals out until iImplodeFrames frames before launch, then
					// implodes over those iImplodeFrames frames.
					if (this.iCounter < iLaunchFrame - iImplodeFrames)
					{
						this.xEffectWatcher.fCurrentRotation += 0.1f;
						this.xEffectWatcher.fCurrentDistanceFromCenter += 0.2f;
					}
					else if (this.iCounter == iLaunchFrame - iImplodeFrames)
					{
						this.xEffectWatcher.Implode(iImplodeFrames);
					}
				}
				// It launches at frame 40, or 30 for the sailor hat. Only the non-client side
				// calls GoForFly, and clients follow through code 0.
				if (this.iCounter == iLaunchFrame)
				{
					if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
					{
						if (this.xTarget != null)
						{
							this.GoForFly(Utility.Normalize(this.xTarget.xTransform.v2Pos - this.xTransform.v2Pos));
						}
						else
						{
							this.GoForFly(this.v2OverrideFlyDir);
						}
					}
					this.xRenderComponent.v2OffsetRenderPos.Y = -15f;
					this.xRenderComponent.v2OffsetRenderPos.X = 0f;
					return;
				}
			}
			else if (this.iState == 25)
			{
				this.xTransform.v2Pos -= this.v2Direction * 0.25f;
				// The wind-up is shortened by three quarters of the client delay, so a delay of 4
				// frames gives 17. This lets clients, who start late, launch at about the same
				// moment.
				if (iCounter >= 20f - CAS.ClientDelayInFrames * 0.75f)
				{
					this.iState = 3;
					this.iCounter = 0;
					Program.game.xSoundSystem.PlayCue("SkeletonWizard_Send", this.xTransform);
					if (this.enType == DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_SplittingBubble)
					{
						this.xRenderComponent.SwitchAnimation(11);
					}
					else if (this.enType == DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_LivingSkull)
					{
						this.xRenderComponent.SwitchAnimation(11);
					}
					if (this.xAtPhase != null)
					{
						// The attack pushes along the flight direction. It is not registered
						// during cutscenes, so it cannot hit then.
						this.xAtPhase.xStats.v2AttackDirectionOverride = this.v2Direction;
						this.xAtPhase.xStats.v2SideKnockbackOverride = this.v2Direction;
						if (!Program.game.xCutsceneMaster.bInCutscene)
						{
							this.xAtPhase.RegisterCurrent();
						}
						// The movement collider stays off for the first frames of flight, so it
						// does not crash straight away at its start position.
						this.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
						this.xCollisionComponent.xMovementCollider.bIsActive = false;
						return;
					}
				}
			}
			else if (this.iState == 3)
			{
				// The collider turns back on at the fourth flight frame.
				if (this.iCounter == 4)
				{
					this.xCollisionComponent.xMovementCollider.bIsActive = true;
				}
				this.xTransform.v2Pos += this.v2Direction * this.fVelocity;
				// In flight its movement collider is a ghost, which the collision master tries
				// only against movers, never walls: once on, a wall crashes it here.
				if (this.xCollisionComponent.xMovementCollider.bIsActive && Program.game._CollisionMaster_CheckVsStatic(this.xCollisionComponent.xMovementCollider))
				{
					this.OnMovementCollision(null);
					return;
				}
				// A trailing ghost image is left every third frame.
				if (this.iCounter % 3 == 0)
				{
					Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xTransform.v2Pos, this.xRenderComponent));
					return;
				}
			}
			else if (this.iState == 4)
			{
				// Bounce: it drifts back at an eighth of the flight speed. Gravity adds 0.05 per
				// frame, plus 0.1 more after frame 35, until the offset reaches the ground at 0.
				this.xTransform.v2Pos -= this.v2Direction * (this.fVelocity / 8f);
				this.xRenderComponent.v2OffsetRenderPos.Y = this.xRenderComponent.v2OffsetRenderPos.Y + this.fYVelocity;
				this.fYVelocity += 0.05f;
				if (this.iCounter > 35)
				{
					this.fYVelocity += 0.1f;
				}
				if (this.xRenderComponent.v2OffsetRenderPos.Y >= 0f)
				{
					if (this.enType == DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_LivingSkull)
					{
						// Instantiation messages are switched off around the spawn, so this local
						// creation is not broadcast. The enemy reuses iSpellIDStart as its ID.
						ServerHelper.SendEnemyInstantiation = false;
						Enemy enemy = Program.game._EntityMaster_AddEnemy(this.iSpellIDStart, EnemyCodex.EnemyTypes.GhostShip_LivingSkull, this.xTransform.v2Pos, this.xCollisionComponent.ibitCurrentColliderLayer, 0f, Enemy.SpawnEffectType.MagicPurple, false, false, new float[0]);
						ServerHelper.SendEnemyInstantiation = true;
						enemy.xRenderComponent.SwitchAnimation(12);
						this.bToBeDestroyed = true;
						this.xRenderComponent.fAlpha = 0f;
						if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
						{
							Bagmen.BossRefightBagman.ScaleEnemy(enemy);
						}
						return;
					}
					if (this.enType == DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_Bridge)
					{
						// The bridge lands in state -1, which Update has no branch for, so it
						// rests there. It sends instruction 9 to the boss bagman if one exists.
						Bagmen.GhostShip_F1_BossBagman ghostShip_F1_BossBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.GhostShip_F1_BossBagman>();
						if (ghostShip_F1_BossBagman != null)
						{
							ghostShip_F1_BossBagman.OnInstruction(9, new float[0]);
						}
						this.xRenderComponent.fVirtualHeight = -200f;
						this.xRenderComponent.SwitchAnimation(4);
						this.iState = -1;
						this.xRenderComponent.v2OffsetRenderPos.Y = 0f;
						return;
					}
					this.CheckForWater();
					this.xRenderComponent.v2OffsetRenderPos.Y = 0f;
					// Other types make one more small hop in state 5 and collide as non-ghosts
					// again.
					this.iState = 5;
					this.fYVelocity = -1f;
					Program.game.xSoundSystem.PlayCue("SkeletonWizard_CannonBallLands", this.xTransform);
					this.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
					return;
				}
			}
			else if (this.iState == 5)
			{
				// Settling uses a sixteenth of the flight speed and extra gravity after frame 14.
				// Reaching the ground runs the water check again and leaves it inert in state 0.
				this.xTransform.v2Pos -= this.v2Direction * (this.fVelocity / 16f);
				this.xRenderComponent.v2OffsetRenderPos.Y = this.xRenderComponent.v2OffsetRenderPos.Y + this.fYVelocity;
				this.fYVelocity += 0.05f;
				if (this.iCounter > 14)
				{
					this.fYVelocity += 0.05f;
				}
				if (this.xRenderComponent.v2OffsetRenderPos.Y >= 0f)
				{
					this.CheckForWater();
					this.xRenderComponent.v2OffsetRenderPos.Y = 0f;
					this.iState = 0;
				}
			}
		}

		public void CheckForWater()
		{
			// Every water rectangle that contains the position marks the object destroyed and adds
			// its own splash.
			foreach (Rectangle rectangle in this.lrecHereIsWater)
			{
				if (rectangle.Contains(Utility.Vector2ToPoint(this.xTransform.v2Pos)))
				{
					this.bToBeDestroyed = true;
					Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_QuestMasterSplash, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				}
			}
		}

		public override void OnAnimationCallback(AnimationInstruction xIns)
		{
			// The animation's first alterable value picks the event: 0 is a ring effect, 1 the
			// bullet burst, 2 and 3 water drops.
			if (xIns.xEvent.afAlterableValues[0] == 0f)
			{
				Animation animation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Waterball/BigRing"), new Vector2(10f, 10f), 4, 12, 20, 17, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[0]);
				animation.txTwilightTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Waterball/Twilight/BigRing");
				SortedAnimated sortedAnimated = SortedAnimated.CreateChameleon(this.xTransform.v2Pos, animation);
				Program.game._EffectMaster_AddEffect(sortedAnimated);
				return;
			}
			if (xIns.xEvent.afAlterableValues[0] == 1f)
			{
				this.bToBeDestroyed = true;
				// 16 bullets, or 32 above difficulty 1, spread evenly around the circle; 16 gives
				// a 22.5° step.
				int iBullets = 16;
				if (CAS.DifficultySetting > 1)
				{
					iBullets = 32;
				}
				float fAngleStep = 6.2831855f / iBullets;
				float fBulletSpeed = 2f;
				for (int i = 0; i < iBullets; i++)
				{
					float radians = fAngleStep * i;
					Vector2 v2BulletDir = Utility.RadiansToVector2(radians);
					// Bullet IDs run from iSpellIDStart upward, one per bullet, which keeps the
					// IDs the same on every machine.
					_EnemySpells_GenericStraightBullet _EnemySpells_GenericStraightBullet = (_EnemySpells_GenericStraightBullet)Program.GetTheGame()._EntityMaster_AddSpellInstance((ushort)(this.iSpellIDStart + (ushort)i), SpellCodex.SpellTypes.Skeleton_SplittingBubbleRing, this, this.xTransform.v2Pos + new Vector2(0f, 0f), false, new float[]
					{
						fBulletSpeed,
						1f,
						v2BulletDir.X,
						v2BulletDir.Y
					});
					if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
					{
						_EnemySpells_GenericStraightBullet.CompensateClientDelay();
					}
					_EnemySpells_GenericStraightBullet.bRunRegularUpdateOnClient = true;
					_EnemySpells_GenericStraightBullet.xSpellOwner = this;
					_EnemySpells_GenericStraightBullet.fVelocity = fBulletSpeed;
					_EnemySpells_GenericStraightBullet.v2Direction = v2BulletDir;
					_EnemySpells_GenericStraightBullet.iDestroyAt = 200;
					_EnemySpells_GenericStraightBullet.fAcceleration = 1f;
					if (this.xAtPhase != null)
					{
						// Bullets deal 80% of the attack's damage, so 50 gives 40. After a
						// reflection they target enemies instead of players.
						_EnemySpells_GenericStraightBullet.xAttackPhasePlayer.xStats.iBaseDamage = (int)(xAtPhase.xStats.iBaseDamage * 0.8f);
						if (!this.xAtPhase.lenLayers.Contains(Collider.ColliderLayers.Players))
						{
							_EnemySpells_GenericStraightBullet.xAttackPhasePlayer.lenLayers.Clear();
							_EnemySpells_GenericStraightBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Enemies);
							_EnemySpells_GenericStraightBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
						}
					}
					_EnemySpells_GenericStraightBullet.xAttackPhasePlayer.xStats.fKnockBack = 12f;
					_EnemySpells_GenericStraightBullet.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
					_EnemySpells_GenericStraightBullet.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
					Program.game._EntityMaster_AddWatcher(new Watchers.DripsFromSmallWaterballs(_EnemySpells_GenericStraightBullet), true);
				}
				return;
			}
			if (xIns.xEvent.afAlterableValues[0] == 2f)
			{
				Vector2 v2Pos = this.xTransform.v2Pos + new Vector2(-10 + CAS.RandomInVisual.Next(20), 0f + this.xRenderComponent.v2OffsetRenderPos.Y + CAS.RandomInVisual.Next(4));
				Animation animation2 = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Waterball/Drop"), new Vector2(5f, 1f), 4, 14, 10, 24, 0, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[0]);
				animation2.txTwilightTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Waterball/Twilight/Drop");
				SortedAnimated sortedAnimated2 = SortedAnimated.CreateChameleon(v2Pos, animation2);
				sortedAnimated2.xRenderComponent.fVirtualHeight = 30f;
				Program.game._EffectMaster_AddEffect(sortedAnimated2);
				return;
			}
			if (xIns.xEvent.afAlterableValues[0] == 3f)
			{
				Vector2 v2Pos2 = this.xTransform.v2Pos + new Vector2(-8 + CAS.RandomInVisual.Next(16), 0f + this.xRenderComponent.v2OffsetRenderPos.Y + CAS.RandomInVisual.Next(4));
				Animation animation3 = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Waterball/Drop"), new Vector2(5f, 1f), 4, 14, 10, 24, 0, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[0]);
				animation3.txTwilightTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Waterball/Twilight/Drop");
				SortedAnimated sortedAnimated3 = SortedAnimated.CreateChameleon(v2Pos2, animation3);
				sortedAnimated3.xRenderComponent.fVirtualHeight = 30f;
				Program.game._EffectMaster_AddEffect(sortedAnimated3);
			}
		}

		public override void OnDestroy()
		{
			// The shadow was registered on its own, so it has to be unregistered here.
			if (this.xShadow != null)
			{
				this.xShadow.Unregister();
			}
			base.OnDestroy();
		}

		public Enemy xThrowingEnemy;

		public AttackPhase xAtPhase;

		public StaticRenderComponent xShadow;

		public Watchers.WizardTelekineticPoltergeistEffect xEffectWatcher;

		public IEntity xTarget;

		public Vector2 v2Direction;

		public float fVelocity;

		public int iState;

		/// <summary>
		/// Names for the iState values that Update compares as raw numbers. The splitting bubble's
		/// 124930 has no name.
		/// </summary>
		public enum States
		{
			Landed = -1,
			Inert = 0,
			Weightless = 1,
			Hovering = 2,
			Flying = 3,
			Bouncing = 4,
			Settling = 5,
			WindingUp = 25
		}

		public float fYVelocity;

		public int iCounter;

		/// <summary>
		/// Zero by default. It is used for drift and launch only when xTarget is null.
		/// </summary>
		public Vector2 v2OverrideFlyDir = Vector2.Zero;

		/// <summary>
		/// When false, Crash ends the object instead of bouncing it, apart from the splitting
		/// bubble's own path.
		/// </summary>
		public bool bSurvivesImpact = true;

		/// <summary>
		/// The areas where a landing object sinks, checked by CheckForWater.
		/// </summary>
		public List<Rectangle> lrecHereIsWater = new List<Rectangle>();

		/// <summary>
		/// The base ID for the molotov spell, the spawned skull enemy and the bubble bullets (base
		/// + i).
		/// </summary>
		public ushort iSpellIDStart;

		public DelegateRenderComponent delRender;
	}
}

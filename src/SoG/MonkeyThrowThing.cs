/*
 * Throwable level objects that monkey AI carriers pick up, hurl in an arc and drop, with three
 * specialised variants. A carrier first calls Monkey_FlagForPickup, then Monkey_Pickup, then
 * Monkey_Throw or Monkey_Release, and the enCurrentAction field records each step. Update drives
 * the flight each frame until the height offset returns to zero and then calls OnLand, which each
 * variant overrides. The breaking barrel shatters 30 frames after landing. The bouncing barrel
 * rolls, reverses off walls and hits, shares static lane tables and mirrors its state to network
 * peers. The key flies flat and fast and is collected when a player walks over it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bagmen;
using System;
using System.Collections.Generic;

namespace SoG
{
	public class MonkeyThrowThing : DynamicEnvironment, Behaviours.CanBePickedUp
	{
        /// <summary>
        /// Frame counter reset on throw and landing; subclasses time their post-landing behaviour
        /// from it.
        /// </summary>
        public int iCounter;
        public Vector2 v2ThrowTarget = Vector2.Zero;
		/// <summary>
		/// Initial vertical velocity of the render offset; negative values move the sprite up on
		/// screen.
		/// </summary>
		public float fThrowStartVelocity = -4.5f;
		/// <summary>
		/// Per-frame gravity added to the vertical velocity while airborne.
		/// </summary>
		public float fVelocityDerivate = 0.09f;
        /// <summary>
        /// After Monkey_Throw, holds the per-frame ground displacement toward the target rather
        /// than a unit direction.
        /// </summary>
        public Vector2 v2FlyDir = Vector2.Zero;
        public Behaviours.MonkeyAI xMonkeyForThrow;
		public StaticRenderComponent xThrowShadowRC;
		public float fYVelocity;
		public Action enCurrentAction;

		public enum Action
		{
			Chillin,
			MonkeyPickup_Waiting,
			MonkeyPickup_Idle,
			MonkeyPickup_Thrown,
			MonkeyPickup_Landed,
		}

		public override void Setup()
		{
			base.Setup();
			// The shadow is a separate render component on the same transform, so it follows the
			// object while the sprite's render offset rises and falls.
			this.xThrowShadowRC = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Statue/Jump/Shadow"), this.xTransform);
			Program.game.xRenderMaster.RegisterShadowLayer(this.xThrowShadowRC, 60);
			// Hidden until a throw starts; Monkey_Throw sets it visible and landing hides it
			// again.
			this.xThrowShadowRC.fAlpha = 0f;
		}

        // CanBePickedUp implementation
        public bool CanBePickedUp()
        {
			// Only a resting object can be claimed, so two carriers cannot take the same one at
			// once.
			return enCurrentAction == Action.Chillin;
        }
		public void Monkey_FlagForPickup(Behaviours.MonkeyAI xCarrier)
		{
			this.xMonkeyForThrow = xCarrier;
			enCurrentAction = Action.MonkeyPickup_Waiting;
		}
        public void Monkey_Pickup()
        {
            enCurrentAction = Action.MonkeyPickup_Idle;
			// Turns off every collider so the carried object neither blocks nor gets hit; OnLand
			// turns them back on.
			xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
        }
        public virtual void Monkey_Throw(Vector2 v2TargetPos)
        {
			// The object starts 30 units above ground and rises first, because the start velocity
			// is negative.
			fYVelocity = fThrowStartVelocity;
			xRenderComponent.v2OffsetRenderPos = new Vector2 (0f, -30f);
            enCurrentAction = Action.MonkeyPickup_Thrown;
			this.v2ThrowTarget = v2TargetPos;
			this.v2FlyDir = Utility.Normalize(v2ThrowTarget - xTransform.v2Pos);
			// Simulates the same velocity steps that Update applies, to count how many frames the
			// arc lasts before the offset reaches zero.
			int iFlightTime = 0; 
			float fYPos = this.xRenderComponent.v2OffsetRenderPos.Y;
			float fY = this.fThrowStartVelocity;
			while (fYPos < 0f)
			{
				fY += this.fVelocityDerivate;
				if (fY > 0f)
				{
					// Extra gravity once falling makes the descent faster than the climb.
					fY += 0.15f;
				}
				fYPos += fY;
				iFlightTime++; 
			}
			// Scales the unit direction so the object covers the whole distance in exactly
			// iFlightTime frames; for example, 120 units over 60 frames gives 2 units per frame,
			// and it lands on the target as the arc ends.
			v2FlyDir = v2FlyDir * Vector2.Distance(this.v2ThrowTarget, this.xTransform.v2Pos) / iFlightTime;
			this.iCounter = 0;
			xThrowShadowRC.fAlpha = 1f;
        }
		public void Monkey_Release()
		{
			// Dropping without a throw returns the object to rest without touching the colliders,
			// and it can then be picked up again.
			enCurrentAction = Action.Chillin;
			this.xMonkeyForThrow = null;
		}
		public override void Update()
		{
			this.iCounter++;
			if (enCurrentAction == Action.MonkeyPickup_Thrown)
			{
				// Same order as the simulation in Monkey_Throw: add gravity, add the falling
				// boost, then move; changing one without the other makes the object land off
				// target.
				this.fYVelocity += this.fVelocityDerivate;
				if (this.fYVelocity > 0f)
				{
					this.fYVelocity += 0.15f;
				}
                // Once the fall is fast (velocity 6 or more), a ghost-image trail is spawned on
                // every second frame.
                if (this.fYVelocity >= 6f)
                {
                    if (this.iCounter % 2 == 0)
                    {
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xTransform.v2Pos, this.xRenderComponent));
                    }
                }
				this.xRenderComponent.v2OffsetRenderPos.Y += this.fYVelocity;
				// The shadow shrinks with height: at offset -30 the scale is 1 - 30/200 = 0.85,
				// and at -140 or higher it clamps to 0.3.
				float shadowScale = 1f - (-(xRenderComponent.v2OffsetRenderPos.Y) / 200f);
				if (shadowScale > 1f)
				{
					shadowScale = 1f;
				}
				if (shadowScale < 0.3f)
				{
					shadowScale = 0.3f;
				}
				// The alpha is floored at 0.6, so the shadow never fades below that while in
				// flight.
				this.xThrowShadowRC.fAlpha = Math.Max(shadowScale, 0.6f);
				this.xThrowShadowRC.fScale = shadowScale;
                this.xTransform.v2Pos += this.v2FlyDir;
                // Landing is detected after moving, so the last frame of horizontal travel is
                // applied before OnLand runs.
                if (this.xRenderComponent.v2OffsetRenderPos.Y >= 0f)
                {
					xRenderComponent.v2OffsetRenderPos.Y = 0f;
					this.iCounter = 0;
					this.xThrowShadowRC.fAlpha = 0f;
					this.OnLand();					
                }
			}

		}
		/// <summary>
		/// Default landing makes the object pickable again and restores all of its colliders.
		/// </summary>
		public virtual void OnLand()
		{
			enCurrentAction = Action.Chillin;
			xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
		}
	}

	public class MonkeyThrowThing_Barrel : MonkeyThrowThing
	{	

		public override void OnLand()
		{
			// The Landed state keeps CanBePickedUp false, so a monkey cannot grab the barrel while
			// it waits to break.
			enCurrentAction = Action.MonkeyPickup_Landed;
			this.iCounter = 0;
			// Only movement colliders come back, so the barrel blocks movement but exposes no hit
			// colliders.
			this.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
			xCollisionComponent.xMovementCollider.bIsFlying = false;
		}
		public override void Update()
		{
			base.Update();
			if (enCurrentAction == Action.MonkeyPickup_Landed)
			{
				// iCounter was zeroed in OnLand and base.Update increments it each frame, so the
				// barrel breaks 30 frames after touching down.
				if (iCounter == 30)
				{
					this.bToBeDestroyed = true;
					Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.BarrelBreak_TaiMing_Old, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				}
			}
		}
	}
	public class MonkeyThrowThing_BouncingBarrel : MonkeyThrowThing
	{
		/// <summary>
		/// Static lane tables shared by every bouncing barrel: the key is a lane coordinate and a
		/// null value marks the lane as free. Destroy writes null back rather than removing the
		/// key.
		/// </summary>
		public static Dictionary<float, MonkeyThrowThing_BouncingBarrel> dfxLanesVertical = new Dictionary<float, MonkeyThrowThing_BouncingBarrel>();
		public static Dictionary<float, MonkeyThrowThing_BouncingBarrel> dfxLanesHorizontal = new Dictionary<float, MonkeyThrowThing_BouncingBarrel>();
		public static Enemy MonkeyGoingForBarrel = null;

		/// <summary>
		/// Returns the first free lane in enumeration order, or -1 when every lane is occupied or
		/// the table is empty, so -1 cannot serve as a lane key.
		/// </summary>
		public static float GetFreeLaneVertical()
        {
			foreach(KeyValuePair<float, MonkeyThrowThing_BouncingBarrel> kvp in dfxLanesVertical)
            {
				if (kvp.Value == null)
				{
					return kvp.Key;
				}
            }

			return -1f;
        }
		public static float GetFreeLaneHorizontal()
        {
			foreach(KeyValuePair<float, MonkeyThrowThing_BouncingBarrel> kvp in dfxLanesHorizontal)
            {
				if (kvp.Value == null)
				{
					return kvp.Key;
				}
            }

			return -1f;
        }

		public bool bIsRolling;
		public Vector2 v2RollDirection;
		/// <summary>
		/// Frames during which another wall bounce is ignored; see ChangeDirection.
		/// </summary>
		public int iDirectionChangeImmunity;
		/// <summary>
		/// Hit points; Setup overwrites this per difficulty and barrel type.
		/// </summary>
		public int iHP = 3;
		public float fSpeed = 2.0f;
		public SoundSystem.CueWrapper cueRollingNoise;
		public AttackPhase xAP;

        /// <summary>
        /// This private counter hides the inherited iCounter: base.Update advances the inherited
        /// one, while this class's own code, including OnLand, uses this one.
        /// </summary>
        private int iCounter;
		private int iTakeDamageCooldown;
		/// <summary>
		/// True when the last reversal came from an attack rather than from a wall or shell
		/// collision.
		/// </summary>
		private bool bLastDirChangeNotBecauseStaticCollision = true;
		/// <summary>
		/// Number of catch-up frames still owed after a network snap; Update runs one extra nested
		/// frame per frame until it reaches zero.
		/// </summary>
		private int iClientPredictFrames;

		private bool bInClientPredict;
		private int iShakeCounter;
		private int iShakeX;
		private bool bAllowDirectionChange
        {
            get
            {
				// A reversal is allowed once immunity has run out, or at any time when the
				// previous reversal was caused by an attack.
				return iDirectionChangeImmunity == 0 || bLastDirChangeNotBecauseStaticCollision;
            }
        }

		public override void OnLand()
		{
			enCurrentAction = Action.MonkeyPickup_Landed;
			this.iCounter = 0;
			this.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
			xCollisionComponent.xMovementCollider.bIsFlying = false;
            // The landing sound plays on every landing, but the rolling loop starts only once per
            // barrel.
            Program.game.xSoundSystem.PlayCue("Monkey_BarrelLand", xTransform.v2Pos);
            if (cueRollingNoise == null)
            {
                this.cueRollingNoise = Program.game.xSoundSystem.PlayCue("Monkey_BarrelRoll", xTransform);
            }


            // Picks the rolling animation from the throw direction: any leftward motion uses 11,
            // purely horizontal rightward motion uses 9, upward uses 8 and downward uses 10.
            if (v2FlyDir.X < 0f)
            {
                this.xRenderComponent.SwitchAnimation(11);
            }
            else if (v2FlyDir.Y == 0)
            {
                this.xRenderComponent.SwitchAnimation(9);
            }
            else if (v2FlyDir.Y < 0)
            {
                this.xRenderComponent.SwitchAnimation(8);
            }
            else
            {
				this.xRenderComponent.SwitchAnimation(10);
            }
		}
		

		public override void Setup()
		{
			base.Setup();
			// Replaces the default colliders with movement colliders set to ghost, so the barrel's
			// hit colliders are built only when it starts rolling.
			this.xCollisionComponent.UnregisterAll();
			this.xCollisionComponent.RegisterMovementColliders();
			this.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
			// For example, HP is 3 on the lowest difficulty and 5 on any higher one; the metal
			// variant gets a value large enough that hits effectively never break it.
			this.iHP = 3 + ((CAS.DifficultySetting > 0) ? 2 : 0);
			if (this.enType == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel_Metal)
            {
				iHP = 9000000;
            }
		}
		public override void Update()
		{
			// Client catch-up: the nested call sees bInClientPredict set and does not recurse, so
			// each real frame runs at most two simulation frames.
			if (!bInClientPredict && iClientPredictFrames > 0)
            {
				bInClientPredict = true;
				Update();
				iClientPredictFrames--;
				bInClientPredict = false;
            }
			base.Update();
			if (iShakeCounter > 0)
			{
				iShakeCounter--;
				if (iShakeCounter == 0)
				{
					iShakeX = 0;
				}
				else
				{
					// The shake alternates over pairs of frames: counters 7 and 6 give +1, 5 and 4
					// give -1, and so on, and it ends at 0 with no offset.
					iShakeX = ((iShakeCounter % 4 < 2) ? -1 : 1);
				}
				xRenderComponent.v2OffsetRenderPos.X = iShakeX;
			}
			this.iCounter++;
			if (enCurrentAction == Action.MonkeyPickup_Idle)
			{
				if (xMonkeyForThrow != null)
				{
                    // While carried, the barrel faces the same way as its carrier.
                    this.xRenderComponent.SwitchAnimation(xMonkeyForThrow.xOwner.byAnimationDirection);
                }
			}
			else if (enCurrentAction == Action.MonkeyPickup_Thrown)
			{
				this.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(v2FlyDir));
            }

			if (iDirectionChangeImmunity > 0)
			{
				iDirectionChangeImmunity--;
			}
			if (iTakeDamageCooldown > 0)
			{
				iTakeDamageCooldown--;
			}


			//Rolling time
			if (!bIsRolling && enCurrentAction == Action.MonkeyPickup_Landed)
			{
				// Runs once, on the first frame after landing, and turns the landed barrel into a
				// rolling hazard.
				bIsRolling = true;
				v2RollDirection = v2FlyDir.SafeNormalized();
				xAP = new AttackPhase(this);
				// The attack box is narrow and tall by default; when the animation direction index
				// is even it becomes wide and flat instead.
				int Width = 8;
				int Height = 19;
				iCounter = 0;

				if (xRenderComponent.GetCurrentAnimation().byAnimationDirection % 2 == 0)
				{
					Width = 27;
					Height = 13;
				}

				// The damage box sits 9 units ahead of the barrel in its rolling direction.
				BoxCollider xAttackCollider = new BoxCollider(Width, Height, 0f, v2RollDirection * 9, this.xTransform, 0f, this);
				xAttackCollider.xAttackPhase = xAP;
				xAttackCollider.ibitLayers = this.xCollisionComponent.ibitCurrentColliderLayer;
				xAP.xStats.fKnockBack = 40f;
				// Damage grows by 20 per difficulty step; at difficulty 2 it is 90, halved to 45
				// inside a rogue-like challenge room.
				xAP.xStats.iBaseDamage = 50  + 20 * CAS.DifficultySetting;
				xAP.xStats.bKnockBackOwner = false;
				xAP.lenLayers.Add(Collider.ColliderLayers.Players);
				xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
				xAP.lxCurrentColliders.Add(xAttackCollider);
                xAP.RegisterCurrent();
                if ((CAS.GameMode == StateMaster.GameModes.RogueLike) && (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter != RogueLikeMode.Room.ChallengeRooms.None))
                {
					xAP.xStats.iBaseDamage = xAP.xStats.iBaseDamage / 2;
                }

				// The hitbox is 4 units larger than the attack box on each axis, so for example
				// 8x19 becomes 12x23.
				BoxCollider xCol = new BoxCollider(Width + 4, Height + 4, 0f, Vector2.Zero, this.xTransform, 0f, this);
				xCol.ibitLayers = this.xCollisionComponent.ibitCurrentColliderLayer;
				this.xCollisionComponent.AddHitboxCollider(xCol, Collider.ColliderLayers.DynamicEnvironment);
				xCol.xBaseStats = xBaseStats;
			}
			if (bIsRolling)
			{
				// Clearing the hit list every frame lets the barrel damage the same target again
				// on later frames.
				this.xAP.lxHitEntities.Clear();
				this.xTransform.v2Pos = this.xTransform.v2Pos + this.v2RollDirection * this.fSpeed;
			}
		}

		public override void OnNetworkInstruction(params float[] p_af)
		{
			// Code 0 destroys the barrel locally, code 1 resyncs direction and position after a
			// reversal, and code 2 plays the hit shake and sound.
			if (p_af[0] == 0)
			{
				Destroy();
			}
			else if (p_af[0] == 1)
			{
				Vector2 v2PassedPosition = new Vector2(p_af[2], p_af[3]);
				v2RollDirection = Utility.AnimationDirectionToVector2((int)p_af[1]);
				// Estimates where the server's barrel appears on this client: with a delay of 10
				// frames, 8 frames at speed 2 puts it 16 units ahead of the passed position.
				int iClientDelayFrames = (int)(CAS.ClientDelayInFrames * 0.8f);
				Vector2 v2VisualPositionOnClient = v2PassedPosition + (v2RollDirection * iClientDelayFrames) * fSpeed;
				// Snaps only when the prediction is off by more than 6 units (three frames of
				// travel), then replays the delay frames through the catch-up path in Update.
				if (Vector2.Distance(v2VisualPositionOnClient, this.xTransform.v2Pos) > fSpeed * 3f)
				{
					this.xTransform.SetBoth(v2PassedPosition);
					this.iClientPredictFrames = iClientDelayFrames;
					if (xRenderComponent.iActiveAnimation == 1)
					{
						xRenderComponent.SwitchAnimation(9);
					}
					else if (xRenderComponent.iActiveAnimation == 3)
					{
						xRenderComponent.SwitchAnimation(11);
					}
				}
			}
			else if (p_af[0] == 2)
			{
				iShakeCounter = 8;
				Program.game.xSoundSystem.PlayCue("Hit_Punchy", this.xTransform);
            }
		}

		public void Destroy()
		{
			float fLaneToRelease = -1f;
			float fLaneV2ToRelease = -1f;
			// Finds which lane, if any, this barrel occupies in each table so that the lane can be
			// freed for another barrel.
			foreach (KeyValuePair<float, MonkeyThrowThing_BouncingBarrel> kvp in dfxLanesVertical)
			{
				if (kvp.Value == this)
				{
					fLaneToRelease = kvp.Key;
				}
			}
			foreach (KeyValuePair<float, MonkeyThrowThing_BouncingBarrel> kvp in dfxLanesHorizontal)
			{
				if (kvp.Value == this)
				{
					fLaneV2ToRelease = kvp.Key;
				}
			}
			if (fLaneToRelease != -1f)
			{
				dfxLanesVertical[fLaneToRelease] = null;
			}
			if (fLaneV2ToRelease != -1f)
			{
				dfxLanesHorizontal[fLaneV2ToRelease] = null;
			}
            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_BouncingBarrelBreak, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			bToBeDestroyed = true;
			if (xAP != null)
			{
				xAP.UnregisterCurrent();
			}
			if (xThrowShadowRC != null)
			{
				xThrowShadowRC.Unregister();
			}
			this.xCollisionComponent.UnregisterAll();
            Program.game.xSoundSystem.PlayCue("Destroy_Crate", xTransform);
			if (cueRollingNoise != null)
			{
				cueRollingNoise.Stop();
				cueRollingNoise = null;
			}

            // Only the server broadcasts the destroy code; clients reach Destroy through code 0
            // and do not resend it.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
				float[] af = { 0 };
				this.SendNetworkInstruction_ThroughCutscene(af);
            }
		}

		/// <summary>
		/// Tears the barrel down like Destroy but leaves the lane tables untouched and sends
		/// nothing over the network.
		/// </summary>
		public void MetalBreak()
		{
            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionGreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            this.xCollisionComponent.UnregisterAll();
            if (xAP != null)
            {
                xAP.UnregisterCurrent();
            }
            if (xThrowShadowRC != null)
            {
                xThrowShadowRC.Unregister();
            }
            if (cueRollingNoise != null)
            {
                cueRollingNoise.Stop();
                cueRollingNoise = null;
            }
			bToBeDestroyed = true;
        }

        private void ChangeDirection()
		{

			// Clients always follow the reversal, because the server's code 1 message corrects
			// their position and direction.
			if ((bAllowDirectionChange || CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client))
			{
				v2RollDirection = -1 * v2RollDirection;
				// This reads the flag before OnMovementCollision clears it, so the first wall hit
				// after an attack gets no immunity, but a wall hit following a wall hit starts 8
				// frames during which further wall hits are ignored.
				if (!bLastDirChangeNotBecauseStaticCollision)
				{
					iDirectionChangeImmunity = 8;
				}
				else
				{
					iDirectionChangeImmunity = 0;
				}
				// Maps each animation to the one facing the opposite way after the reversal.
				if (xRenderComponent.iActiveAnimation == 5)
				{
					xRenderComponent.SwitchAnimation(11);
				}
				else if (xRenderComponent.iActiveAnimation == 7)
				{
					xRenderComponent.SwitchAnimation(9);
				}
				else if (xRenderComponent.iActiveAnimation == 4)
				{
					xRenderComponent.SwitchAnimation(10);
				}
				else if (xRenderComponent.iActiveAnimation == 6)
				{
					xRenderComponent.SwitchAnimation(8);
				}

				if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    SendNetworkInstruction_ThroughCutscene(new float[]{ 1, Utility.ConvertV2DirectionToClosestAnimationDirection(v2RollDirection), xTransform.v2Pos.X, xTransform.v2Pos.Y });
                }
				// Moves the damage box to the new front: 9 units ahead, or 6 when rolling
				// downward.
				xAP.lxCurrentColliders[0].xLocalTransform.SetBoth(v2RollDirection * 9f);
				if (v2RollDirection.Y > 0f)
				{
					xAP.lxCurrentColliders[0].xLocalTransform.SetBoth(v2RollDirection * 6f);
				}
			}
		}

		public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
		{
			// Only attacks whose true owner is a player affect the barrel.
			if (xAtPhase.xOwner.GetTrueOwner() is PlayerEntity)
			{
				if (iTakeDamageCooldown <= 0)
				{
					if (xAtPhase != null)
					{
						//not if its a clone
						if (xAtPhase.xStats.sAttackHandle.Contains("ShadowClone"))
						{
							return;
						}
						// Each hit removes 1 HP plus any BreakingPower special-effect value plus
						// half the integer breaking power; with iBreakingPower 3, the half adds 1
						// for 2 HP in total.
						iHP--;
						if (xAtPhase.xStats.denxSpecialEffects.ContainsKey(AttackStats.SpecialEffect.EffectType.BreakingPower))
						{
							iHP -= (int)xAtPhase.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.BreakingPower].afAlterableValues[0];
						}
						iHP -= xAtPhase.xStats.iBreakingPower / 2;
					}
					if (iHP <= 0)
					{
						Destroy();
						return;
					}
				}
				// The cooldown, shake and sound apply even to hits landing during the cooldown,
				// which restart the 15-frame window without dealing damage.
				iTakeDamageCooldown = 15;
				iShakeCounter = 8;
				SendNetworkInstruction(2);
				Program.game.xSoundSystem.PlayCue("Hit_Punchy", this.xTransform);
				// Reverses only when the attacker lies in the direction the barrel is rolling, so
				// the barrel bounces back from whoever it is heading toward.
				if (Utility.ConvertV2DirectionToClosestAnimationDirection(xAtPhase.xOwner.xTransform.v2Pos - this.xTransform.v2Pos) == Utility.ConvertV2DirectionToClosestAnimationDirection(v2RollDirection))
				{
					bLastDirChangeNotBecauseStaticCollision = true;
					ChangeDirection();
				}
			}
		}

		public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
		{
			// A perfect guard breaks any non-metal barrel outright and tells peers to destroy it
			// as well.
			if (xBaseStats.PerfectGuardDeflectionActive && enType != DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel_Metal)
            {
				Destroy();
				float[] sad = new float[] { 0 };
				SendNetworkInstruction(sad);
				return;
            }
			byte byDirOffPlayer = xBaseStats.xOwner != null ? Utility.ConvertV2DirectionToClosestAnimationDirection(xBaseStats.xOwner.xTransform.v2Pos - this.xTransform.v2Pos) : (byte)0;
			byte byDirOfFall = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RollDirection);
			// When the barrel hits something with an owner, it reverses only if that target lies
			// ahead of it in the rolling direction; an ownerless target always causes a reversal.
			if (xBaseStats.xOwner != null && byDirOffPlayer != byDirOfFall)
			{
				return;
			}
			bLastDirChangeNotBecauseStaticCollision = true;
			this.ChangeDirection();
		}
		public override void OnMovementCollision(CollisionData xCollisionData)
		{
			// Static geometry (no entity) and entity shells both bounce the barrel, and the bounce
			// is marked as a wall bounce after ChangeDirection has used the old flag.
			if (xCollisionData.xOtherEntity == null)
			{
				this.ChangeDirection();
				bLastDirChangeNotBecauseStaticCollision = false;
			}
			else if (xCollisionData.xOtherEntity.enEntityType == IEntity.EntityType.EntityShell)
			{
				this.ChangeDirection();
				bLastDirChangeNotBecauseStaticCollision = false;
			}
		}
	}

	public class MonkeyThrowThing_Key : MonkeyThrowThing
	{
		/// <summary>
		/// Ground speed per frame along v2FlyDir; Monkey_Throw sets it to 10 and it decays after
		/// landing.
		/// </summary>
		public float fVelocity = 3f;
		private bool bDeathThrow;
		private bool bPassedTarget;
        private int iEstimatedTime;
        /// <summary>
        /// Distance the key must cover before its movement colliders switch back on, letting it
        /// leave the thrower's area without colliding.
        /// </summary>
        public float fMinimumTravelDistance;
		public float fDistanceTraveled;
        public bool bPerfectGuarded;
        public AttackPhase xAttackPhasePlayer;

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats.PerfectGuardDeflectionActive)
            {
				// A perfectly guarded key flies back at a quarter of its speed and starts
				// colliding again; the full flight state is sent as code 2 so that peers match it.
				bPerfectGuarded = true;
				this.v2FlyDir *= -1;
				this.fVelocity /= 4;
				xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
				SendNetworkInstruction(2, xTransform.v2Pos.X, xTransform.v2Pos.Y, v2FlyDir.X, v2FlyDir.Y, fVelocity, xRenderComponent.v2OffsetRenderPos.Y, iCounter);
            }
        }

        public override void Setup()
		{
			base.Setup();
			this.xAttackPhasePlayer = new AttackPhase(this);
			SphereCollider xCol = new SphereCollider(8, new Vector2(0, 0), xTransform, 0f, this);
			xCol.xAttackPhase = xAttackPhasePlayer;
			xCol.bIsLarge = false;
			xAttackPhasePlayer.lxCurrentColliders.Add(xCol);
			xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
			xAttackPhasePlayer.xStats.bIsProjectile = true;
			xAttackPhasePlayer.xStats.fKnockBack = 30;
			// Damage is 40 + (1 + d) * 10 + d * 10 for difficulty d: 50 at d = 0 and 80 at d = 2.
			xAttackPhasePlayer.xStats.iBaseDamage = 40 + (1 + CAS.DifficultySetting) * 10 + CAS.DifficultySetting * 10;
			xAttackPhasePlayer.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.OnlyOnPerfectGuard;
		}

		public override void OnLand()
		{
			bDeathThrow = false;
			enCurrentAction = Action.Chillin;
			this.iCounter = 0;
            // Below difficulty 3, landing ends the encounter's event state.
            if (CAS.DifficultySetting < 3)
            {
				TaiMing_Zone02_MonkeyKeyEncounter xBag = Program.game._EntityMaster_GetBagmanOfType<TaiMing_Zone02_MonkeyKeyEncounter>();
				if (xBag != null)
                {
					xBag.bInEvent = false;
                }
            }
			Program.game.xSoundSystem.PlayCue("BigKeyHittingFloor", this.xTransform);
			// The key stops being a projectile once it rests and turns solid (NonGhost) so that it
			// can be pushed against.
			xAttackPhasePlayer.UnregisterCurrent();
			this.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
			this.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
			xCollisionComponent.xMovementCollider.bIsFlying = false;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
				SendNetworkInstruction(1, xTransform.v2Pos.X, xTransform.v2Pos.Y);
            }
		}

		public override void Monkey_Throw(Vector2 v2TargetPos)
		{
			// A throw aimed at the carrier's own position uses the base arc and sets bDeathThrow,
			// so Update runs the base flight instead of the flat throw.
			if (v2TargetPos == xMonkeyForThrow.xOwner.xTransform.v2Pos)
            {
				base.Monkey_Throw(v2TargetPos);
				this.bDeathThrow = true;
				return;
            }
			this.xAttackPhasePlayer.RegisterCurrent();
			this.xAttackPhasePlayer.lxHitEntities.Clear();
			this.fVelocity = 10f;
			this.fDistanceTraveled = 0f;
			xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -15f);
			// Estimated airtime in frames at speed 10 plus 2; for example, 95 units gives 9 + 2 =
			// 11 frames.
			iEstimatedTime = (int)(Vector2.Distance(v2TargetPos, xTransform.v2Pos) / fVelocity) + 2;
            xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            enCurrentAction = Action.MonkeyPickup_Thrown;
            this.v2ThrowTarget = v2TargetPos;
            this.v2FlyDir = Utility.Normalize(v2ThrowTarget - xTransform.v2Pos);
			this.xAttackPhasePlayer.xStats.v2SideKnockbackOverride = v2FlyDir;
            this.iCounter = 0;
            xThrowShadowRC.fAlpha = 1f;
        }

        public override void OnMovementCollision(CollisionData xCollisionData)
        {
			if (enCurrentAction == Action.MonkeyPickup_Thrown)
            {
				// While flying, the key bounces along the collision normal and loses half its
				// speed on each hit.
				v2FlyDir = xCollisionData.v2CollisionNormal;
				fVelocity *= 0.5f;
			}
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
            // Code 0 removes the key, code 1 sets its resting position, and code 2 restores the
            // full flight state in the order that OnAttackHit packs it.
            if (p_af[0] == 0)
			{
				bToBeDestroyed = true;
			}
			else if (p_af[0] == 1)
			{
				xTransform.SetBoth(new Vector2(p_af[1], p_af[2]));
			}
			else if (p_af[0] == 2)
			{
				xTransform.SetBoth(new Vector2(p_af[1], p_af[2]));
				v2FlyDir = new Vector2(p_af[3], p_af[4]);
				fVelocity = p_af[5];
				xRenderComponent.v2OffsetRenderPos.Y = p_af[6];
				iCounter = (int)p_af[7];
			}
        }

        public override void Update()
		{
            if (bDeathThrow)
            {
                base.Update();
            }
            else
            {
				iCounter++;
				if (enCurrentAction == Action.MonkeyPickup_Thrown)
				{
					// Flat throw: the key moves at fVelocity along v2FlyDir while its height
					// offset sinks 0.2 per frame, faster once the estimated time has passed.
					this.xTransform.v2Pos += v2FlyDir * fVelocity;
					fDistanceTraveled += fVelocity;
					if (fDistanceTraveled >= this.fMinimumTravelDistance)
                    {
						xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                    }
					xRenderComponent.v2OffsetRenderPos.Y += 0.2f;
                    if (iCounter >= iEstimatedTime)
                    {
						xRenderComponent.v2OffsetRenderPos.Y += (iCounter - iEstimatedTime) * 0.1f;
                    }

					// Each grounded frame clamps the height, scrapes speed by 7% and adds ground
					// smoke; the key settles only once speed falls below 0.5.
					if (xRenderComponent.v2OffsetRenderPos.Y >= 0f)
					{
						fVelocity *= 0.93f;
						xRenderComponent.v2OffsetRenderPos.Y = 0f;
						xThrowShadowRC.fAlpha = 0f;
						xAttackPhasePlayer.UnregisterCurrent();
						Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4f * ((float)CAS.RandomInVisual.NextDouble()), SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
						if (fVelocity < 0.5f)
						{
							OnLand();
                        }
					}
					// After the estimated time speed also decays 3% per frame; before it, a faint
					// ghost image is spawned every frame, since any integer modulo 1 is 0.
					if (iCounter >= iEstimatedTime)
					{
						fVelocity *= 0.97f;
					}
					else if (iCounter % 1 == 0)
					{
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent, Color.White * 0.5f, 0.03f, 0.7f, 0f));
                    }
				}
			}
			// Pickup is decided by the authority only, and only for a resting key outside
			// cutscenes.
			if (!Program.game.xCutsceneMaster.bInCutscene && enCurrentAction == Action.Chillin && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
			{
				//foreach player, check if they touch the key
				foreach (PlayerView xView in Program.game.dixPlayers.Values)
				{
					if (Vector2.Distance(xView.xEntity.xTransform.v2Pos, this.xTransform.v2Pos) <= 12f)
					{
						TaiMing_Zone02_MonkeyKeyEncounter xBag = Program.game._EntityMaster_GetBagmanOfType<TaiMing_Zone02_MonkeyKeyEncounter>();
						if (xBag == null)
						{
							break;
						}
						// The instruction byte encodes which player collected the key: 0x0A plus
						// the player number, so player 1 gives 0x0B. Only the first player in
						// range counts.
						xBag.OnInstruction((byte)(0x0A + xView.xEntity.byPlayerNumberOnServer), new float[0]);
						this.bToBeDestroyed = true;
						float[] af = { 0 };
                        SendNetworkInstruction(af);
						break;
					}
				}
			}
			// A key in the Landed state returns to rest once its counter reaches 1.
			if (enCurrentAction == Action.MonkeyPickup_Landed)
			{
				if (iCounter >= 1)
				{
					enCurrentAction = Action.Chillin;
				}
			}
		}
	}
}

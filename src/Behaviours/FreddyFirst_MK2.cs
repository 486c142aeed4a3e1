/*
 * Drives an enemy that, once bActive is set, picks the nearest living player inside its aggro
 * radius and circles that target at a set radius. A player taunter within range takes priority
 * over the nearest player. When roughly lined up with the target on one axis, it lunges with one
 * of four directional attacks. OnUpdate applies the stored move direction and the knockback and
 * downed timers every frame. It only re-plans on a "hard update", which needs a move-cancellable
 * animation and iNextHardUpdate counted down to zero. The hit callbacks reset those timers and the
 * move direction, and Kill switches collision and the whole update loop off.
 */
namespace Behaviours
{
	public class FreddyFirst_MK2 : EnemyBehaviour
	{
		/// <summary>
		/// Frames counted while active; limits orbit-direction flips to one per 600 frames and
		/// forces a leftward move on hard updates in the first 20 frames.
		/// </summary>
		private int iCounter;
		/// <summary>
		/// Frames until the next re-plan: usually 10, 5 while orbiting, and 0 to re-plan on the
		/// very next frame.
		/// </summary>
		private int iNextHardUpdate;
		private float fAggroDistance = 800f;
		private float fFurthestAllowedDistance = 35f;
		private float fMinAttackDistance = 5f;
		private int iNumberOfPlayers = 1;
		private bool bInited;
		/// <summary>
		/// Orbit radius around the target: 50 by default, randomly dropped to 30 once the circling
		/// timer has run out, and put back to 50 after an attack.
		/// </summary>
		private float fTargetDistance = 50f;
		private int iLastDirectionChange;
		private int fRotDir = 1;
		private Microsoft.Xna.Framework.Vector2 v2TargetPos = Microsoft.Xna.Framework.Vector2.Zero;
		/// <summary>
		/// Direction added each frame, scaled by movement speed; Zero means standing still.
		/// </summary>
		private Microsoft.Xna.Framework.Vector2 v2RandMoveDir = Microsoft.Xna.Framework.Vector2.Zero;
		/// <summary>
		/// 0 means orbiting; 1 means standing and facing the target until the next hard update,
		/// which sets it back to 0.
		/// </summary>
		private int iPassiveAction;
		/// <summary>
		/// Frames of circling left before attacks are allowed; it drops every frame and may go
		/// negative.
		/// </summary>
		private int iWannaCircleBaby;
		private float fCurrentRotation;
		/// <summary>
		/// Frames of pushback left; each frame moves the owner one unit against its facing vector,
		/// so 3 gives 3 units over 3 frames.
		/// </summary>
		public int iShieldKnockLol;
		public int iDowned;
		
		public FreddyFirst_MK2(SoG.Enemy xEnemy)
		{
			this.xOwner = xEnemy;
			this.bActive = false;
		}
		
		/// <summary>
		/// Locks onto the taunter and keeps the aggro radius at 200 or more, so the distance checks
		/// in hard updates can still pick the taunter.
		/// </summary>
		public override void OnTaunted(SoG.WorldActor xTauntSource)
		{
			base.OnTaunted(xTauntSource);
			this.xPlayerLockedOnto = xTauntSource;
			if (this.fAggroDistance < 200f)
			{
				this.fAggroDistance = 200f;
			}
		}
		
		public override void OnUpdate()
		{
			if (this.bActive)
			{
				// One-time setup on the first active frame: picks a random animation 0 to 3 and
				// caches the player count, which scales the attack cooldown and the random rolls
				// below but is never refreshed.
				if (!this.bInited)
				{
					this.xOwner.xRenderComponent.SwitchAnimation((ushort)SoG.Program.GetTheGame().randomInLogic.Next(4), SoG.Animation.CancelOptions.UseAnimationDefault);
					this.bAggro = true;
					this.bInited = true;
					this.iNumberOfPlayers = SoG.Program.GetTheGame().dixPlayers.Count;
				}
				if (this.v2RandMoveDir != Microsoft.Xna.Framework.Vector2.Zero)
				{
					float fSpeedFactor = 1f;
					this.xOwner.xTransform.v2Pos += this.xOwner.xBaseStats.fMovementSpeed * this.v2RandMoveDir * fSpeedFactor;
				}
				if (this.iShieldKnockLol > 0)
				{
					this.iShieldKnockLol = (this.iShieldKnockLol - 1);
					Microsoft.Xna.Framework.Vector2 v = SoG.Utility.AnimationDirectionToVector2(this.xOwner.byAnimationDirection);
					this.xOwner.xTransform.v2Pos -= v;
				}
				if (this.iDowned > 0)
				{
					this.iDowned = (this.iDowned - 1);
					// The recovery animation depends on facing, and it is only switched on the
					// frame the counter reaches exactly zero.
					ushort iRecoverAnimation = 12;
					if (this.xOwner.byAnimationDirection == 3)
					{
						iRecoverAnimation = 13;
					}
					if (this.iDowned == 0)
					{
						this.xOwner.xRenderComponent.SwitchAnimation(iRecoverAnimation, SoG.Animation.CancelOptions.UseAnimationDefault);
					}
				}
				this.iCounter++;
				this.iNextHardUpdate--;
				this.iWannaCircleBaby--;
				// Steering and re-planning happen only while the current animation allows a move
				// cancel, so attacks and hit reactions play out untouched.
				if (this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
				{
					// While passive, turns every frame to face the target by choosing the
					// animation at direction + 4.
					if (this.iPassiveAction == 1)
					{
						Microsoft.Xna.Framework.Vector2 a = this.xPlayerLockedOnto.GetBelievedPosition(0.4f) - this.xOwner.xTransform.v2Pos;
						a.Normalize();
						byte byDirection = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(a);
						this.xOwner.xRenderComponent.SwitchAnimation((ushort)(byDirection + 4), SoG.Animation.CancelOptions.UseAnimationDefault);
					}
					if (this.iNextHardUpdate <= 0)
					{
						this.iNextHardUpdate = 10;
						SoG.Game1 theGame = SoG.Program.GetTheGame();
						System.Random randomInLogic = SoG.Program.GetTheGame().randomInLogic;
						Microsoft.Xna.Framework.Rectangle recCurrentBounds = SoG.Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;
						// 50000 serves as "nothing found"; only living players closer than
						// fAggroDistance can replace it.
						float fClosestDistance = 50000f;
						SoG.PlayerEntity playerEntity = null;
						if (this.bAggro)
						{
							foreach (SoG.PlayerView playerView in theGame.dixPlayers.Values)
							{
								if (!playerView.xViewStats.bIsDead)
								{
									float fDistance = Microsoft.Xna.Framework.Vector2.Distance(playerView.xEntity.xTransform.v2Pos, this.xOwner.xTransform.v2Pos);
									if (fDistance < this.fAggroDistance && fDistance < fClosestDistance)
									{
										playerEntity = playerView.xEntity;
										fClosestDistance = fDistance;
									}
								}
							}
						}
						if (this.xTauntSource != null && this.xTauntSource is SoG.PlayerEntity && Microsoft.Xna.Framework.Vector2.Distance(this.xTauntSource.xTransform.v2Pos, this.xOwner.xTransform.v2Pos) < this.fAggroDistance)
						{
							playerEntity = (this.xTauntSource as SoG.PlayerEntity);
						}
						// No target: stop, zero the circling timer so a fresh one is rolled later,
						// and switch to the animation indexed by the current facing byte.
						if (playerEntity == null)
						{
							this.iWannaCircleBaby = 0;
							this.iNextHardUpdate = 10;
							this.v2RandMoveDir = Microsoft.Xna.Framework.Vector2.Zero;
							this.xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection, SoG.Animation.CancelOptions.UseAnimationDefault);
						}
						else
						{
							this.xPlayerLockedOnto = playerEntity;
							// A new timer is rolled only when the value is exactly zero; Next(230)
							// gives 0 to 229, so the result is 60 to 289 frames.
							if (this.iWannaCircleBaby == 0)
							{
								this.iWannaCircleBaby = 60 + randomInLogic.Next(230);
							}
							this.fRotDir = 1;
							if (randomInLogic.Next(2) == 0)
							{
								this.fRotDir = -1;
							}
							Microsoft.Xna.Framework.Vector2 a2 = this.xPlayerLockedOnto.GetBelievedPosition(0.4f) - this.xOwner.xTransform.v2Pos;
							a2.Normalize();
							this.fCurrentRotation = (float)System.Math.Atan2(a2.X, (double)(-(double)a2.Y));
							float fPlayerDistance = Microsoft.Xna.Framework.Vector2.Distance(this.xPlayerLockedOnto.GetBelievedPosition(0.4f), this.xOwner.xTransform.v2Pos);
							if (fPlayerDistance >= 80f && this.xOwner.xBaseStats.fMovementSpeed != 0.75f)
							{
								this.SpeedUp();
							}
							else if (fPlayerDistance <= 50f && this.xOwner.xBaseStats.fMovementSpeed != 0.5f)
							{
								this.SlowDown();
							}
							bool bAttacked = false;
							// Attacks need circling over and a distance between 5 and 35. Owner
							// (100,200) and target (120,205) gives a distance of about 20.6 and a
							// Y gap of 5, which is under 10, with the owner to the left, so attack
							// 17 is used. If neither axis lines up, movement stops and
							// iNextHardUpdate = 0 re-plans next frame.
							if (this.iWannaCircleBaby <= 0 && fPlayerDistance <= this.fFurthestAllowedDistance && fPlayerDistance >= this.fMinAttackDistance)
							{
								if (Microsoft.Xna.Framework.MathHelper.Distance(this.xOwner.xTransform.v2Pos.Y, this.xPlayerLockedOnto.GetBelievedPosition(0.4f).Y) < 10f)
								{
									if (this.xOwner.xTransform.v2Pos.X < this.xPlayerLockedOnto.GetBelievedPosition(0.4f).X)
									{
										SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(this.xOwner, 17);
									}
									else
									{
										SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(this.xOwner, 19);
									}
									bAttacked = true;
								}
								else if (Microsoft.Xna.Framework.MathHelper.Distance(this.xOwner.xTransform.v2Pos.X, this.xPlayerLockedOnto.GetBelievedPosition(0.4f).X) < 10f)
								{
									// A smaller Y means the owner is above the target, which
									// selects 18; otherwise 16.
									if (this.xOwner.xTransform.v2Pos.Y < this.xPlayerLockedOnto.GetBelievedPosition(0.4f).Y)
									{
										SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(this.xOwner, 18);
									}
									else
									{
										SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(this.xOwner, 16);
									}
									bAttacked = true;
								}
								this.v2RandMoveDir = Microsoft.Xna.Framework.Vector2.Zero;
								this.iNextHardUpdate = 0;
							}
							if (!bAttacked)
							{
								// Orbit step: advance the angle 0.1 rad and aim at believed
								// position + radius·(cos, sin). If that point is over 20 units
								// away, the step is undone so the aim point does not run ahead.
								if (this.iPassiveAction == 0)
								{
									this.fCurrentRotation += fRotDir * 0.1f;
									this.iNextHardUpdate = 5;
									Microsoft.Xna.Framework.Vector2 a3 = (this.xPlayerLockedOnto.GetBelievedPosition(0.4f) - this.xOwner.xTransform.v2Pos);
									a3.Normalize();
									byte byOrbitDirection = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(a3);
									this.xOwner.xRenderComponent.SwitchAnimation((ushort)(byOrbitDirection + 8), SoG.Animation.CancelOptions.UseAnimationDefault);
									float fCos = (float)System.Math.Cos(fCurrentRotation);
									float fSin = (float)System.Math.Sin(fCurrentRotation);
									this.v2TargetPos = this.xPlayerLockedOnto.GetBelievedPosition(0.4f) + new Microsoft.Xna.Framework.Vector2(fCos * this.fTargetDistance, fSin * this.fTargetDistance);
									if (Microsoft.Xna.Framework.Vector2.Distance(this.v2TargetPos, this.xOwner.xTransform.v2Pos) > 20f)
									{
										this.fCurrentRotation -= fRotDir * 0.1f;
									}
									this.v2RandMoveDir = (this.v2TargetPos - this.xOwner.xTransform.v2Pos);
									this.v2RandMoveDir.Normalize();
								}
								else
								{
									this.iNextHardUpdate = 10;
									this.iPassiveAction = 0;
								}
							}
							else
							{
								// After an attack the cooldown is 240 − 40n frames: 200 with one
								// player, 80 with four.
								this.fTargetDistance = 50f;
								this.iWannaCircleBaby = 240 - 40 * this.iNumberOfPlayers;
							}
							// A 1-in-50 chance per hard update to reverse orbit direction, at most
							// once every 600 frames.
							if (randomInLogic.Next(50) == 0 && this.iLastDirectionChange + 600 < this.iCounter)
							{
								this.fRotDir *= -1;
								this.iLastDirectionChange = this.iCounter;
							}
							// Next(5 − n) gives a 1-in-4 chance with one player; with four,
							// Next(1) always returns 0.
							if (this.iWannaCircleBaby <= 0 && randomInLogic.Next(5 - this.iNumberOfPlayers) == 0)
							{
								this.fTargetDistance = 30f;
							}
							// While circling, a 1 in (25 + 3n) chance to pause 30 to 89 frames
							// facing the target.
							if (this.iWannaCircleBaby > 0 && randomInLogic.Next(25 + this.iNumberOfPlayers * 3) == 0)
							{
								this.iPassiveAction = 1;
								this.v2RandMoveDir = Microsoft.Xna.Framework.Vector2.Zero;
								this.iNextHardUpdate = 30 + randomInLogic.Next(60);
							}
							if (this.iCounter < 20)
							{
								this.v2RandMoveDir = new Microsoft.Xna.Framework.Vector2(-1f, 0f);
							}
						}
					}
				}
				// The server position is copied every frame, whether active or not.
				this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
			}
			else
			{
				this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
			}
		}
		
		public override void PlayerRemovedFromPlay(SoG.WorldActor xActor)
		{
			// The passive pause reads xPlayerLockedOnto every frame, so it is cancelled when that
			// actor leaves play.
			if (this.xPlayerLockedOnto == xActor)
			{
				this.iPassiveAction = 0;
			}
			base.PlayerRemovedFromPlay(xActor);
		}
		
		public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
		{
			// The first alterable event value turns the first hitbox's flying flag off when 0 and
			// on for any other value.
			if (xIns.xEvent.afAlterableValues[0] == 0f)
			{
				this.xOwner.xCollisionComponent.lxHitboxColliders[0].bIsFlying = false;
			}
			else
			{
				this.xOwner.xCollisionComponent.lxHitboxColliders[0].bIsFlying = true;
			}
		}
		
		public override void OnDeathOverride(SoG.AttackPhase xKillingAP)
		{
			this.Kill();
		}
		
		public void SpeedUp()
		{
		}
		
		public void SlowDown()
		{
		}
		
		/// <summary>
		/// Marks the enemy defeated, re-registers its movement collider as a ghost and turns combat
		/// colliders off. Clearing bActive leaves OnUpdate only copying the server position.
		/// </summary>
		public void Kill()
		{
			this.xOwner.bDefeated = true;
			SoG.Program.GetTheGame().xCollisionMaster.UnregisterMovementCollider(this.xOwner.xCollisionComponent.xMovementCollider);
			SoG.Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(this.xOwner.xCollisionComponent.xMovementCollider);
			this.xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
			this.bActive = false;
			this.xOwner.xRenderComponent.SwitchAnimation(20, SoG.Animation.CancelOptions.UseAnimationDefault);
		}
		
		public override void OnHitByAttack(SoG.AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
		{
			base.OnHitByAttack(xAtColData, xAtPhase);
			// Being hit stops movement, re-plans next frame, clears the downed and knockback
			// timers, and makes it circle 180 frames before attacking again.
			this.v2RandMoveDir = Microsoft.Xna.Framework.Vector2.Zero;
			this.iNextHardUpdate = 0;
			this.bAggro = true;
			this.iDowned = 0;
			this.iShieldKnockLol = 0;
			this.iWannaCircleBaby = 180;
		}
		
		public override void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
		{
			base.OnAttackHit(xAtColData, xBaseStats);
			if (xAtColData.bShielded)
			{
				// When its attack is shielded, plays the animation at facing + 22.
				this.xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection + 22), SoG.Animation.CancelOptions.UseAnimationDefault);
			}
		}
	}
}

/*
 * Runs a burrowing enemy through a state machine held in iMeriGoRoundLogic. State 0 waits until a
 * target comes within fActivationDistance. State 1 tunnels toward the target and surfaces when
 * close or after a timeout. State 2 stays up, attacks when near and burrows again after a quiet
 * spell. State 100 alternates two animations. OnUpdate runs these states on hard updates. On
 * non-client roles, animation callbacks 0 and 1 call Appear/Disappear and send them to clients as
 * instructions 0 and 1, and callback 2 fires a root projectile. While that projectile is alive,
 * OnUpdate only waits for it to be destroyed.
 */
namespace Behaviours
{
	public class HalloweedAI : EnemyBehaviour
	{
		private int iCounter;
		private int iNextHardUpdate;
		/// <summary>
		/// How close the target must be for a tunnelling Halloweed to surface; 22, or 7 when base
		/// difficulty is above 0.
		/// </summary>
		private float fUnburrowDistance = 22f;
		/// <summary>
		/// Target search radius: 300, widened to 1000 in RogueLike or by MakeAgressive, and to at
		/// least 700 after being hit.
		/// </summary>
		public float fFurthestAllowedDistance = 300f;
		public float fActivationDistance = 180f;
		private float fAttackDistance = 40f;
		private Microsoft.Xna.Framework.Vector2 v2RandMoveDir = Microsoft.Xna.Framework.Vector2.Zero;
		/// <summary>
		/// The last non-null target; it is kept when the target is lost and is used to turn toward
		/// it in state 2.
		/// </summary>
		private SoG.WorldActor xLastPlayerLookat;
		private bool bInited;
		public bool bAppeared;
		/// <summary>
		/// Both start at −10000 so the comparisons against iCounter begin already expired.
		/// </summary>
		private int iCounterAtBury = -10000;
		private int iCounterAtLastAgressiveAction = -10000;
		/// <summary>
		/// Set by FireRootProjectile; while it is non-null, OnUpdate does no AI.
		/// </summary>
		private SoG._EnemySpells_HalloweedRoot xRootProjectile;
		public int iMeriGoRoundLogic;
		public int iSubMeri;
		
		public HalloweedAI(SoG.Enemy xEnemy)
		{
			this.xOwner = xEnemy;
			this.bRunClientUpdate = true;
			// RogueLike mode gets the same wider radii that MakeAgressive sets.
			if (SoG.Program.game.xStateMaster.enGameMode == SoG.StateMaster.GameModes.RogueLike)
			{
				this.fFurthestAllowedDistance = 1000f;
			}
			if (SoG.Program.game.xStateMaster.enGameMode == SoG.StateMaster.GameModes.RogueLike)
			{
				this.fActivationDistance = 200f;
			}
		}
		
		public override void MakeAgressive()
		{
			this.fFurthestAllowedDistance = 1000f;
			this.fActivationDistance = 200f;
		}
		
		public override void OnTaunted(SoG.WorldActor xTauntSource)
		{
			base.OnTaunted(xTauntSource);
			this.xPlayerLockedOnto = xTauntSource;
		}
		
		public override void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
		{
			// When the target's perfect-guard deflection is active, the next re-plan is pushed
			// back by 30 frames.
			if (xBaseStats.PerfectGuardDeflectionActive)
			{
				this.iNextHardUpdate += 30;
			}
		}
		
		public override void OnClientUpdate()
		{
			// The client side starts hidden and, while animation 4 plays, adds a dig sound every
			// 50 frames and a dig effect every 8.
			if (!this.bInited)
			{
				this.bInited = true;
				this.bAggro = true;
				this.Disappear();
			}
			this.iCounter++;
			if (this.xOwner.xRenderComponent.iActiveAnimation == 4)
			{
				if (this.iCounter % 50 == 0)
				{
					SoG.Program.GetTheGame().xSoundSystem.PlayCue("Halloweed_Digging", this.xOwner, false, false);
				}
				if (this.iCounter % 8 == 0)
				{
					this.AddDigEffect();
				}
			}
		}
		
		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			// Instruction 0 calls Appear and 1 calls Disappear, matching the SendClientInstruction
			// calls in OnAnimationCallback; other IDs are ignored.
			if (byInstructionID == 0)
			{
				this.Appear();
				return;
			}
			if (byInstructionID != 1)
			{
				return;
			}
			this.Disappear();
		}
		
		public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
		{
			// Value 3 bursts 10 particles at radius 8 on every role. A zero vector is replaced by
			// (1,0) because normalizing zero yields NaN. Particles get speed 0.5 to 2.5, life 35
			// to 59 frames, and time warp 0.7 to 1.3.
			if (xIns.xEvent.afAlterableValues[0] == 3f)
			{
				for (int i = 0; i < 10; i++)
				{
					System.Random randomInVisual = SoG.Program.GetTheGame().randomInVisual;
					Microsoft.Xna.Framework.Vector2 a = new Microsoft.Xna.Framework.Vector2(-1f + (float)randomInVisual.NextDouble() * 2f, -1f + (float)randomInVisual.NextDouble() * 2f);
					if (a == Microsoft.Xna.Framework.Vector2.Zero)
					{
						a = new Microsoft.Xna.Framework.Vector2(1f, 0f);
					}
					a.Normalize();
					Microsoft.Xna.Framework.Vector2 position = this.xOwner.xTransform.v2Pos + a * 8f;
					float fRandom = (float)randomInVisual.NextDouble();
					SoG.SortedAnimated sortedAnimated = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(position, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Halloweed_UnburrowParticle, a * (0.5f + (float)SoG.Program.GetTheGame().randomInVisual.NextDouble() * 2f), 35 + (int)(25f * fRandom), 10, 0.92f, SoG.RenderMaster.SubRenderLayer.Unregistered));
					sortedAnimated.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
					(sortedAnimated.xRenderComponent as SoG.AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fRandom * 0.6f;
				}
			}
			// Clients stop here, so state changes and projectiles come only from non-client roles.
			if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Client)
			{
				return;
			}
			if (xIns.xEvent.afAlterableValues[0] == 0f)
			{
				this.Appear();
				this.SendClientInstruction(0, new float[0]);
				return;
			}
			if (xIns.xEvent.afAlterableValues[0] == 1f)
			{
				this.Disappear();
				this.SendClientInstruction(1, new float[0]);
				return;
			}
			if (xIns.xEvent.afAlterableValues[0] != 2f)
			{
				return;
			}
			if (this.xPlayerLockedOnto != null)
			{
				// Value 2 spawns from 34 units to the facing side (direction 1 means +X) and 5
				// down, aiming from that spawn point at the target's believed position.
				Microsoft.Xna.Framework.Vector2 v = this.xOwner.xTransform.v2Pos;
				Microsoft.Xna.Framework.Vector2 v2Offset = Microsoft.Xna.Framework.Vector2.Zero;
				if (this.xOwner.byAnimationDirection == 1)
				{
					v2Offset = new Microsoft.Xna.Framework.Vector2(34f, 5f);
				}
				else
				{
					v2Offset = new Microsoft.Xna.Framework.Vector2(-34f, 5f);
				}
				v += v2Offset;
				this.FireRootProjectile(Microsoft.Xna.Framework.Vector2.Normalize(this.xPlayerLockedOnto.GetBelievedPosition(0.4f) - v), v2Offset);
			}
		}
		
		public void FireRootProjectile(Microsoft.Xna.Framework.Vector2 v2Dir, Microsoft.Xna.Framework.Vector2 v2Offset)
		{
			// Builds the root: speed 3.5, radius-10 hit collider using the owner's movement
			// layers, hits players with no knockback, and collides with static environment. The
			// offsets mirror by facing, and storing the root pauses OnUpdate.
			float fVelocity = 3.5f;
			SoG._EnemySpells_HalloweedRoot halloweedRoot = SoG.Program.GetTheGame()._EntityMaster_AddSpellInstance(SoG.SpellCodex.SpellTypes._EnemySpells_HalloweedRoot, this.xOwner, this.xOwner.xTransform.v2Pos + v2Offset, true, new float[]
            {
                fVelocity,
                xOwner.byAnimationDirection
            }) as SoG._EnemySpells_HalloweedRoot;
			halloweedRoot.xSpellOwner = xOwner;
			halloweedRoot.fVelocity = fVelocity;
			halloweedRoot.v2Direction = v2Dir;
			(halloweedRoot.xAttackPhasePlayer.lxCurrentColliders[0] as SoG.SphereCollider).fRadius = 10f;
			halloweedRoot.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
			halloweedRoot.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
			halloweedRoot.xAttackPhasePlayer.xStats.fKnockBack = 0f;
			halloweedRoot.xAttackPhaseEnvironment.lenLayers.Add(SoG.Collider.ColliderLayers.StaticEnvironment);
			halloweedRoot.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = this.xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
			halloweedRoot.xRenderComponent.fVirtualHeight = this.xOwner.xRenderComponent.fVirtualHeight;
			halloweedRoot.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);
			if (this.xOwner.byAnimationDirection == 1)
			{
				halloweedRoot.v2Offset1 = new Microsoft.Xna.Framework.Vector2(-8f, 3f);
				halloweedRoot.v2Offset2 = new Microsoft.Xna.Framework.Vector2(6f, -2f);
			}
			else
			{
				halloweedRoot.v2Offset1 = new Microsoft.Xna.Framework.Vector2(8f, 3f);
				halloweedRoot.v2Offset2 = new Microsoft.Xna.Framework.Vector2(-6f, -2f);
			}
			this.xRootProjectile = halloweedRoot;
		}
		
		public void AddDigEffect()
		{
			System.Random randomInLogic = SoG.Program.GetTheGame().randomInLogic;
			// Jitters the dig effect up to 2 units on each axis around the owner.
			Microsoft.Xna.Framework.Vector2 v = new Microsoft.Xna.Framework.Vector2(-2f + (float)randomInLogic.NextDouble() * 4f, -2f + (float)randomInLogic.NextDouble() * 4f);
			SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG.SortedAnimated(this.xOwner.xTransform.v2Pos + v, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Halloweed_Dig, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
		}
		
		public override void OnUpdate()
		{
			System.Random randomInLogic = SoG.Program.GetTheGame().randomInLogic;
			// On first update, difficulty above 0 tightens the unburrow distance; if not yet
			// appeared, it hides and picks animation 0 or 1 at random.
			if (!this.bInited)
			{
				this.bInited = true;
				this.bAggro = true;
				if (SoG.GameSessionData.iBaseDifficulty > 0)
				{
					this.fUnburrowDistance = 7f;
				}
				if (!this.bAppeared)
				{
					this.Disappear();
					if (randomInLogic.Next(2) == 0)
					{
						this.xOwner.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);
					}
					else
					{
						this.xOwner.xRenderComponent.SwitchAnimation(1, SoG.Animation.CancelOptions.IgnoreIfPlaying);
					}
				}
			}
			// Once the projectile is marked for destruction, plays 30 or 31 by facing and clears
			// it, but still skips this frame.
			if (this.xRootProjectile != null)
			{
				if (this.xRootProjectile.bToBeDestroyed)
				{
					if (this.xOwner.byAnimationDirection == 1)
					{
						this.xOwner.xRenderComponent.SwitchAnimation(30, SoG.Animation.CancelOptions.IgnoreIfPlaying);
					}
					else
					{
						this.xOwner.xRenderComponent.SwitchAnimation(31, SoG.Animation.CancelOptions.IgnoreIfPlaying);
					}
					this.xRootProjectile = null;
				}
				return;
			}
			this.iCounter++;
			this.iNextHardUpdate--;
			// While animation 4 plays, it moves every frame and adds a dig effect every 8 −
			// difficulty frames; difficulty 3 gives one every 5 frames.
			if (this.xOwner.xRenderComponent.iActiveAnimation == 4)
			{
				if (this.v2RandMoveDir != Microsoft.Xna.Framework.Vector2.Zero)
				{
					this.xOwner.xTransform.v2Pos += this.v2RandMoveDir * this.xOwner.xBaseStats.fMovementSpeed;
				}
				if (this.iCounter % (8 - SoG.GameSessionData.iBaseDifficulty) == 0)
				{
					this.AddDigEffect();
				}
				if (this.iCounter % 50 == 0)
				{
					SoG.Program.GetTheGame().xSoundSystem.PlayCue("Halloweed_Digging", this.xOwner, false, false);
				}
			}
			if (this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && this.iNextHardUpdate <= 0)
			{
				SoG.Game1 theGame = SoG.Program.GetTheGame();
				Microsoft.Xna.Framework.Rectangle recCurrentBounds = SoG.Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;
				float fDistance = 50000f;
				SoG.WorldActor worldActor = null;
				// Keeps the nearest candidate inside fFurthestAllowedDistance, using 50000 as
				// "nothing found"; a taunter in range overrides the choice.
				System.Collections.Generic.List<SoG.WorldActor> lxTargets = theGame._Enemy_GetTargetList(this, true);
				if (this.bAggro)
				{
					foreach (SoG.WorldActor worldActor2 in lxTargets)
					{
						float fCandidateDistance = Microsoft.Xna.Framework.Vector2.Distance(worldActor2.GetBelievedPosition(0.4f), this.xOwner.xTransform.v2Pos);
						if (fCandidateDistance < this.fFurthestAllowedDistance && fCandidateDistance < fDistance)
						{
							worldActor = worldActor2;
							fDistance = fCandidateDistance;
						}
					}
				}
				if (this.xTauntSource != null && Microsoft.Xna.Framework.Vector2.Distance(this.xTauntSource.xTransform.v2Pos, this.xOwner.xTransform.v2Pos) < this.fFurthestAllowedDistance)
				{
					worldActor = this.xTauntSource;
				}
				// Losing every candidate clears xPlayerLockedOnto, but xLastPlayerLookat keeps the
				// old target.
				if (worldActor == null)
				{
					this.xPlayerLockedOnto = null;
				}
				else
				{
					this.xPlayerLockedOnto = (this.xLastPlayerLookat = worldActor);
				}
				if (this.iMeriGoRoundLogic == 0)
				{
					// After the first 60 frames, a target inside the activation radius starts the
					// bury animation (3 or 2 by facing), records the bury time and enters state 1.
					if (this.iCounter > 60 && worldActor != null && fDistance < this.fActivationDistance)
					{
						this.iNextHardUpdate = 10;
						this.iCounterAtBury = this.iCounter;
						if (this.xOwner.byAnimationDirection == 1)
						{
							this.xOwner.xRenderComponent.SwitchAnimation(3, SoG.Animation.CancelOptions.IgnoreIfPlaying);
						}
						else
						{
							this.xOwner.xRenderComponent.SwitchAnimation(2, SoG.Animation.CancelOptions.IgnoreIfPlaying);
						}
						this.iMeriGoRoundLogic = 1;
					}
				}
				else if (this.iMeriGoRoundLogic == 1)
				{
					// With no target, it plays 11 and moves to state 2 without attacking.
					if (this.xPlayerLockedOnto == null)
					{
						this.xOwner.xRenderComponent.SwitchAnimation(11, SoG.Animation.CancelOptions.IgnoreIfPlaying);
						this.iMeriGoRoundLogic = 2;
					}
					else if (fDistance < this.fUnburrowDistance || this.iCounter > this.iCounterAtBury + 300 + SoG.CAS.NumberOfPlayers * 60)
					{
						this.iMeriGoRoundLogic = 2;
						if (this.xPlayerLockedOnto.GetBelievedPosition(0.4f).X < this.xOwner.xTransform.v2Pos.X)
						{
							SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(this.xOwner, 11);
						}
						else
						{
							SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(this.xOwner, 10);
						}
					}
					else
					{
						// Otherwise it steers straight at the target, re-planning next frame.
						this.iNextHardUpdate = 1;
						this.v2RandMoveDir = Microsoft.Xna.Framework.Vector2.Normalize(this.xPlayerLockedOnto.GetBelievedPosition(0.4f) - this.xOwner.xTransform.v2Pos);
					}
				}
				else
				{
					if (this.iMeriGoRoundLogic == 2)
					{
						// State 2 re-plans every 30 frames, first turning toward the last target
						// (22 or 23) and returning early when it turns.
						this.iNextHardUpdate = 30;
						if (this.xLastPlayerLookat != null)
						{
							if (this.xLastPlayerLookat.xTransform.v2Pos.X < this.xOwner.xTransform.v2Pos.X && this.xOwner.xRenderComponent.iActiveAnimation == 6)
							{
								this.xOwner.xRenderComponent.SwitchAnimation(22, SoG.Animation.CancelOptions.IgnoreIfPlaying);
								return;
							}
							if (this.xLastPlayerLookat.xTransform.v2Pos.X > this.xOwner.xTransform.v2Pos.X && this.xOwner.xRenderComponent.iActiveAnimation == 7)
							{
								this.xOwner.xRenderComponent.SwitchAnimation(23, SoG.Animation.CancelOptions.IgnoreIfPlaying);
								return;
							}
						}
						if (this.xPlayerLockedOnto != null)
						{
							fDistance = Microsoft.Xna.Framework.Vector2.Distance(this.xPlayerLockedOnto.GetBelievedPosition(0.4f), this.xOwner.xTransform.v2Pos);
							if (fDistance < this.fAttackDistance)
							{
								// Attack cooldown is 160 − 25·players − 10·difficulty: two players
								// at difficulty 1 give 100 frames.
								this.iNextHardUpdate = 160 - 25 * SoG.Program.GetTheGame().dixPlayers.Count - 10 * SoG.GameSessionData.iBaseDifficulty;
								this.iCounterAtLastAgressiveAction = this.iCounter;
								if (this.xPlayerLockedOnto.GetBelievedPosition(0.4f).X < this.xOwner.xTransform.v2Pos.X)
								{
									SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(this.xOwner, 15);
								}
								else
								{
									SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(this.xOwner, 14);
								}
							}
							// After 300 frames without an attack and with the target out of reach,
							// it burrows again (state 1, animation 26/27) if any one of these
							// holds: the target is not a player, at most one enemy is on the
							// target, there are fewer than two effective players, or fewer than 4
							// targets plus a coin flip. Otherwise it plays 28/29 and waits 120
							// frames.
							if (this.iCounterAtLastAgressiveAction + 300 < this.iCounter && fDistance > this.fAttackDistance)
							{
								System.Collections.Generic.List<SoG.Enemy> lxEnemiesOnTarget = SoG.Program.GetTheGame()._Enemies_GetEnemiesByTarget(this.xPlayerLockedOnto);
								if (this.xPlayerLockedOnto.enEntityType != SoG.IEntity.EntityType.Player || lxEnemiesOnTarget.Count <= 1 || SoG.Program.game._Enemy_GetEffectivePlayerNumber() < 2 || (SoG.Program.GetTheGame()._Enemy_GetTargetList(this, true).Count < 4 && randomInLogic.Next(2) == 0))
								{
									this.iMeriGoRoundLogic = 1;
									this.iCounterAtBury = this.iCounter;
									if (this.xOwner.byAnimationDirection == 1)
									{
										this.xOwner.xRenderComponent.SwitchAnimation(26, SoG.Animation.CancelOptions.IgnoreIfPlaying);
									}
									else
									{
										this.xOwner.xRenderComponent.SwitchAnimation(27, SoG.Animation.CancelOptions.IgnoreIfPlaying);
									}
								}
								else
								{
									if (this.xOwner.byAnimationDirection == 1)
									{
										this.xOwner.xRenderComponent.SwitchAnimation(28, SoG.Animation.CancelOptions.IgnoreIfPlaying);
									}
									else
									{
										this.xOwner.xRenderComponent.SwitchAnimation(29, SoG.Animation.CancelOptions.IgnoreIfPlaying);
									}
									this.iNextHardUpdate = 120;
								}
							}
						}
					}
					else if (this.iMeriGoRoundLogic == 100)
					{
						this.iNextHardUpdate = 120;
						// iSubMeri swaps between animations 7 and 29 every 120 frames.
						if (this.iSubMeri == 0)
						{
							this.iSubMeri++;
							this.xOwner.xRenderComponent.SwitchAnimation(7, SoG.Animation.CancelOptions.IgnoreIfPlaying);
						}
						else
						{
							this.iSubMeri = 0;
							this.xOwner.xRenderComponent.SwitchAnimation(29, SoG.Animation.CancelOptions.IgnoreIfPlaying);
						}
					}
				}
			}
			this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
		}
		
		public void Appear()
		{
			// Surfacing turns on combat and solid movement and makes it targetable. The first
			// re-plan comes 76 frames later. The attack timestamp is backdated 150 frames, so the
			// 300-frame burrow check can fire 150 frames after surfacing.
			this.bAppeared = true;
			this.xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
			this.xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.NonGhost);
			this.iNextHardUpdate = 76;
			this.iCounterAtLastAgressiveAction = this.iCounter - 150;
			this.xOwner.xBaseStats.bUntargetable = false;
		}
		
		public void Disappear()
		{
			// Hiding reverses Appear. An elite whose active animation is 14 or higher, outside the
			// client role, leaves a dynamic environment object where it stood.
			this.xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
			this.xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
			this.xOwner.xBaseStats.bUntargetable = true;
			if (this.bIsElite && this.xOwner.xRenderComponent.iActiveAnimation >= 14 && SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
			{
				SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes.CactusPotHeavy, this.xOwner.xTransform.v2Pos);
			}
		}
		
		public override void OnHitByAttack(SoG.AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
		{
			base.OnHitByAttack(xAtColData, xAtPhase);
			// A hit brings the burrow check 100 frames closer and widens search to at least 700.
			this.iCounterAtLastAgressiveAction -= 100;
			this.fFurthestAllowedDistance = System.Math.Max(this.fFurthestAllowedDistance, 700f);
			this.bEngaged = true;
			// Fire hits during animations 6–7 restart the hit animation for the current facing and
			// free any live root; other hits only increment the root's force-cancel.
			if (xAtPhase.xStats.enAttackElement == SoG.AttackStats.Element.Fire && this.xOwner.xRenderComponent.iActiveAnimation >= 6 && this.xOwner.xRenderComponent.iActiveAnimation <= 7)
			{
				this.xOwner.xRenderComponent.SwitchAnimation(this.xOwner.aiHitAnimation[xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection], SoG.Animation.CancelOptions.RestartIfPlaying);
				if (this.xRootProjectile != null)
				{
					this.xRootProjectile.Free();
					return;
				}
			}
			else if (this.xRootProjectile != null)
			{
				this.xRootProjectile.IncrementForceCancel();
			}
		}
	}
}

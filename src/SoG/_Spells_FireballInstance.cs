/*
 * Runs a fireball spell on the server and on clients. Init either hands this instance's id and
 * active-table slot to a matching temporary fireball the local player already holds, or sets
 * speed, height, power and direction and plays a sound. Update moves the fireball and lays a
 * trail, slows it from tick 44, stops its attacks at tick 48 and ends it at tick 60 (40 at power
 * 5). Other clients mirror the movement in ClientUpdate and learn of hits or expiry through
 * InstructionsFromServer, and OnDestroy spawns an impact burst when a hit was recorded.
 */
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
	public class _Spells_FireballInstance : ISpellInstance
	{
		/// <summary>
		/// p_afInitFloats is read by position: 0 velocity, 1 virtual height, 2 power level, 3 owner
		/// id, 4 owner player number. An owner id of 255 skips the search for a temporary instance.
		/// </summary>
		public override void Init(InMessage msg, params float[] p_afInitFloats)
		{
			byte byOwnerId = (byte)p_afInitFloats[3];
			byte byOwnerPlayerNo = (byte)p_afInitFloats[4];
			ISpellInstance spellInstance = null;
			// Only on the owning player's machine is a temporary fireball looked up; if none is
			// found, this copy unregisters its render component and is marked for removal at once.
			if (byOwnerPlayerNo == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer && byOwnerId != 255)
			{
				spellInstance = Program.game._EntityMaster_GetTemporarySpellInstanceOfTypeAndOwner(SpellCodex.SpellTypes._Magic_Fire_Fireball, CAS.LocalPlayer.xEntity, byOwnerId);
				if (spellInstance == null)
				{
					this.xRenderComponent.Unregister();
					this.bToBeDestroyed = true;
					return;
				}
			}
			// Adoption path: this instance is dropped and the temporary fireball takes its id and
			// slot in dixActiveSpellInstances before leaving the temporary list. If the temporary
			// fireball is already marked for destruction, only this copy is marked and the table
			// is left untouched.
			if (spellInstance != null)
			{
				_Spells_FireballInstance xFBInst = spellInstance as _Spells_FireballInstance;
				if (xFBInst.bToBeDestroyed)
				{
					this.bToBeDestroyed = true;
					return;
				}
				this.xRenderComponent.Unregister();
				this.OnDestroy();
				xFBInst.iID = this.iID;
				Program.game.xEntityMaster.dixActiveSpellInstances[this.iID] = xFBInst;
				Program.game._EntityMaster_RemoveTemporarySpellInstance(spellInstance);
				xFBInst.iLatestUpdate = 2147483647u;
				return;
			}
			else
			{
				this.fVelocity = p_afInitFloats[0];
				this.xRenderComponent.fVirtualHeight = p_afInitFloats[1];
				this.iPowerLevel = (int)p_afInitFloats[2];
				this.v2Direction = Utility.AnimationDirectionToVector2(this.xRenderComponent.GetCurrentAnimation().byAnimationDirection);
				// Power below 4 plays the normal cue, and 4 or 5 the stronger one.
				if (this.iPowerLevel < 4)
				{
					Program.GetTheGame().xSoundSystem.PlayCue("Fireball", this, false, false);
				}
				else
				{
					Program.GetTheGame().xSoundSystem.PlayCue("Fireball_Max", this, false, false);
				}
				return;
			}
		}

		public override void Update()
		{
			if (this.bToBeDestroyed)
			{
				return;
			}
			base.xTransform.v2Pos += this.v2Direction * this.fVelocity;
			// The server position is copied from the local one each tick, so the two stay equal
			// while this side simulates.
			base.xTransform.v2ServerPos = base.xTransform.v2Pos;
			this.iExistTimer++;
			// From tick 44, speed decays by 2% a tick, e.g. 3, then 2.94, then about 2.88. An
			// animation in 0 to 11 switches to the same index plus 20, which lies outside that
			// range, so the switch happens once.
			if (this.iExistTimer >= 44)
			{
				if (Utility.IsWithinRange(xRenderComponent.iActiveAnimation, 0, 11))
				{
					ushort animIndex = (ushort)(base.xRenderComponent.iActiveAnimation + 20);
					base.xRenderComponent.SwitchAnimation(animIndex, Animation.CancelOptions.IgnoreIfPlaying);
				}
				this.fVelocity *= 0.98f;
			}
			// At tick 48, both attack phases unregister their colliders while the fireball keeps
			// flying and fading.
			if (this.iExistTimer == 48)
			{
				this.xAttackPhaseEnemy.UnregisterCurrent();
				this.xAttackPhaseEnvironment.UnregisterCurrent();
			}
			// Instruction 1 tells clients to mark their copy for removal without the hit flag, so
			// no impact burst follows.
			if (this.iExistTimer >= 60 || (this.iPowerLevel == 5 && this.iExistTimer >= 40))
			{
				this.bToBeDestroyed = true;
				base.SendClientInstruction(1, new float[0]);
			}
			// Trail puffs appear on ticks 9, 12 and so on up to 45. Each is placed 10 units behind
			// the centre with 3 units of jitter and drifts backwards. It is shifted 10 units
			// toward negative Y unless direction Y is exactly 1, and 2 more when direction Y is 0.
			if (this.iExistTimer % 3 == 0 && this.iExistTimer < 48 && this.iExistTimer > 8)
			{
				Vector2 v2PosOfEffect = base.xTransform.v2Pos + 3f * Utility.RandomizeVector2Direction(CAS.RandomInVisual) - this.v2Direction * 10f;
				if (this.v2Direction.Y != 1f)
				{
					v2PosOfEffect.Y -= 10f;
				}
				if (this.v2Direction.Y == 0f)
				{
					v2PosOfEffect.Y -= 2f;
				}
				_Effect_MovingAnimated afterTrail = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2PosOfEffect, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FireballTrail, -this.v2Direction, 100, 0, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
				afterTrail.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(CAS.RandomInVisual.Next(2) + 1));
			}
			// An owning client tests only the first collider of each attack phase; the environment
			// phase is checked only if the enemy phase found nothing.
			if (this.bClientIsOwner)
			{
				bool bDidAttackHi = Program.game._CollisionMaster_CheckForAttackCollision_SingleCollider(this.xAttackPhaseEnemy.lxCurrentColliders[0]) || Program.game._CollisionMaster_CheckForAttackCollision_SingleCollider(this.xAttackPhaseEnvironment.lxCurrentColliders[0]);
				if (bDidAttackHi)
				{
					this.bDidHitMonster = true;
					this.bToBeDestroyed = true;
				}
			}
		}

		public override void ClientUpdate()
		{
			// The owning client runs the full Update; other clients only mirror movement, slowdown
			// and trail.
			if (this.bClientIsOwner)
			{
				this.Update();
				return;
			}
			// Direction is re-read from the current animation each tick and both positions advance
			// by the same amount. Expiry and hits are not checked here and arrive through
			// InstructionsFromServer.
			Vector2 v2Dir = Utility.AnimationDirectionToVector2(base.xRenderComponent.GetCurrentAnimation().byAnimationDirection);
			this.v2Direction = v2Dir;
			base.xTransform.v2Pos += v2Dir * this.fVelocity;
			base.xTransform.v2ServerPos += v2Dir * this.fVelocity;
			this.iExistTimer++;
			// Slowdown starts at tick 44, as in Update.
			if (this.iExistTimer >= 44)
			{
				this.fVelocity *= 0.98f;
			}
			if (this.iExistTimer % 3 == 0 && this.iExistTimer < 48 && this.iExistTimer > 8)
			{
				Vector2 v2PosOfEffect = base.xTransform.v2Pos + 3f * Utility.RandomizeVector2Direction(CAS.RandomInVisual) - this.v2Direction * 10f;
				if (this.v2Direction.Y != 1f)
				{
					v2PosOfEffect.Y -= 10f;
				}
				if (this.v2Direction.Y == 0f)
				{
					v2PosOfEffect.Y -= 2f;
				}
				_Effect_MovingAnimated afterTrail = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2PosOfEffect, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FireballTrail, -v2Dir, 100, 0, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
				afterTrail.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(CAS.RandomInVisual.Next(2) + 1));
			}
		}

		/// <summary>
		/// Empty, so no extra position step runs; movement happens only in Update and ClientUpdate.
		/// </summary>
		public override void UpdatePosition()
		{
		}

		public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
		{
			// Power 5 ignores every hit, power 4 and above ignores dynamic environment, and bombs
			// are always ignored. A null xBaseStats skips the owner checks and counts as a hit,
			// and instruction 0 then makes clients show the impact too.
			if (this.iPowerLevel == 5)
			{
				return;
			}
			if (xBaseStats != null && xBaseStats.xOwner.enEntityType == IEntity.EntityType.DynamicEnvironment && this.iPowerLevel >= 4)
			{
				return;
			}
			if (xBaseStats != null && xBaseStats.xOwner is Bomb)
			{
				return;
			}
			this.bDidHitMonster = true;
			this.bToBeDestroyed = true;
			base.SendClientInstruction(0, new float[0]);
		}

		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			// Instruction 0 mirrors a hit, so OnDestroy draws the burst; 1 is a silent expiry, and
			// other ids are ignored.
			if (byInstructionID == 0)
			{
				this.bDidHitMonster = true;
				this.bToBeDestroyed = true;
			}
			if (byInstructionID == 1)
			{
				this.bToBeDestroyed = true;
			}
		}

		public override void OnDestroy()
		{
			// Attack colliders are unregistered before anything else, so a destroyed fireball
			// stops colliding even when no burst is drawn.
			this.xAttackPhaseEnemy.UnregisterCurrent();
			this.xAttackPhaseEnvironment.UnregisterCurrent();
			if (this.bDidHitMonster)
			{
				// The impact uses its Lv4 effect only at exactly power 4. It sits one and a half
				// steps of current speed ahead and 10 units higher, with three still particles
				// scattered within 10 units around it.
				this.v2Direction = Utility.AnimationDirectionToVector2(base.xRenderComponent.GetCurrentAnimation().byAnimationDirection);
				SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FireballImpact;
				if (this.iPowerLevel == 4)
				{
					enEffect = SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FireballImpactLv4;
				}
				SortedAnimated bangEffect = new SortedAnimated(base.xTransform.v2Pos + base.xRenderComponent.v2OffsetRenderPos, enEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
				bangEffect.xRenderComponent.fVirtualHeight = base.xRenderComponent.fVirtualHeight + 10f;
				bangEffect.xRenderComponent.xTransform.v2Pos += this.v2Direction * this.fVelocity * 1.5f;
				for (int i = 0; i < 3; i++)
				{
					Vector2 v2Pos = bangEffect.xRenderComponent.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 10f * (float)CAS.RandomInVisual.NextDouble();
					SortedAnimated particleEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FireballParticleA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
					particleEffect.xRenderComponent.AsAnimated().SwitchAnimation((ushort)CAS.RandomInVisual.Next(2));
					particleEffect.xRenderComponent.fVirtualHeight = base.xRenderComponent.fVirtualHeight;
				}
				for (int i = 0; i < 6; i++)
				{
					// Six moving particles get angle offsets between -π/8 and π/8 around the
					// direction and a speed from 0 up to 0.81 of the fireball's current speed.
					Vector2 v2RandomDir = Utility.RotateDirectionVector(this.v2Direction, -0.3926991f + 0.7853982f * (float)CAS.RandomInVisual.NextDouble());
					Vector2 v2Pos2 = bangEffect.xRenderComponent.xTransform.v2Pos;
					v2Pos2 += v2RandomDir * this.fVelocity;
					_Effect_MovingAnimated particleEffect2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos2, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FireballParticleA, v2RandomDir * this.fVelocity * 0.9f * (0.9f * (float)CAS.RandomInVisual.NextDouble()), 50, 5, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
					particleEffect2.xRenderComponent.AsAnimated().SwitchAnimation((ushort)CAS.RandomInVisual.Next(2));
					particleEffect2.xRenderComponent.fVirtualHeight = base.xRenderComponent.fVirtualHeight;
				}
				Program.GetTheGame()._EffectMaster_AddEffect(bangEffect);
			}
			base.OnDestroy();
		}

		public AttackPhase xAttackPhaseEnemy;

		public AttackPhase xAttackPhaseEnvironment;

		/// <summary>
		/// Ticks since spawn, counted by Update or ClientUpdate, and the clock for every timed
		/// step.
		/// </summary>
		public int iExistTimer;

		private bool bServerReportHit;

		public Vector2 v2Direction = Vector2.Zero;

		private float fMaximumAllowedLocalDistance = 10f;

		/// <summary>
		/// Distance per tick along v2Direction; it stays 3 unless Init's non-adopting path sets it.
		/// </summary>
		public float fVelocity = 3f;
	}
}

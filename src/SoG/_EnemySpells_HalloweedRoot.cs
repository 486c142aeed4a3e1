/*
 * Runs an enemy root spell that travels along v2Direction, leaving dig effects and sounds, and is
 * flagged for destruction after 70 updates unless it strikes a player. On a player hit it halts,
 * unregisters both attack phases, spawns a RootedPlayer environment object on that player and
 * sends clients instruction 2. Once that object is destroyed, the spell sets bReleaseOwner, flags
 * itself and sends instruction 1. In phase 0 clients show the same digging and steer their copy
 * toward the server position in UpdatePosition.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SoG
{
	public class _EnemySpells_HalloweedRoot : ISpellInstance
	{
		public AttackPhase xAttackPhasePlayer;

		public AttackPhase xAttackPhaseEnvironment;

		public int iForceCancel = 0;

		private int iInRootCounter = 0;

		public int iExistTimer = 0;

		public bool bReleaseOwner = false;

		public Vector2 v2Direction = Vector2.Zero;

		public Vector2 v2Offset1 = Vector2.Zero;

		public Vector2 v2Offset2 = Vector2.Zero;

		private float fMaximumAllowedLocalDistance = 5f;

		private RootedPlayer xRootedPlayer;

		public int iClientPhase = 0;

		public float fVelocity = 3f;

		public override void Init(InMessage msg, params float[] p_afInitFloats)
		{
			// p_afInitFloats[0] is the speed; [1], truncated to a byte, picks the offset layout.
			this.fVelocity = p_afInitFloats[0];
			byte enEquipSetting = (byte)p_afInitFloats[1];
			// Setting 1 mirrors both dig offsets horizontally; any other value uses the right-hand
			// layout.
			if (enEquipSetting == 1)
			{
				this.v2Offset1 = new Vector2(-8f, 3f);
				this.v2Offset2 = new Vector2(6f, -2f);
			}
			else
			{
				this.v2Offset1 = new Vector2(8f, 3f);
				this.v2Offset2 = new Vector2(-6f, -2f);
			}
		}

		public override void Update()
		{
			this.xTransform.v2Pos += this.v2Direction * fVelocity;
			this.xTransform.v2ServerPos = this.xTransform.v2Pos;
			if (this.iInRootCounter == 0)
			{
				// The sound plays at ticks 0, 20, 40 and 60, and the spell is flagged at 70.
				if (this.iExistTimer % 20 == 0)
				{
					Program.GetTheGame().xSoundSystem.PlayCue("Halloweed_SnareDig", this.xTransform);
				}
				this.iExistTimer++;
				if (this.iExistTimer >= 70)
				{
					this.bToBeDestroyed = true;
				}
				this.AddDigEffect(this.v2Offset1);
				this.AddDigEffect(this.v2Offset2);
			}
			else if (this.xRootedPlayer != null && this.xRootedPlayer.bToBeDestroyed)
			{
                // Once rooted, the spell only waits for the RootedPlayer to be destroyed and then
                // releases.
                this.FreePlayer();
			}
		}

        public void Free()
        {
            // Does nothing until a player has been rooted.
            if (xRootedPlayer != null)
                xRootedPlayer.Free();
        }
		public override void UpdatePosition()
		{
			// Only a client still in phase 0 corrects its position.
			if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client || this.iClientPhase != 0)
			{
				return;
			}
			this.v2Direction = Vector2.Normalize(this.xTransform.v2ServerPos - this.xTransform.v2Pos);
			if (this.xTransform.v2ServerPos != this.xTransform.v2Pos && this.xTransform.v2SmoothPush == Vector2.Zero)
			{
				float num = Vector2.Distance(this.xTransform.v2ServerPos, this.xTransform.v2Pos);
				// With speed 3 the copy snaps within 3.15, steps 3 up to a distance of 5, and
				// steps 3.75 beyond that to catch up.
				if (num <= this.fVelocity * 1.05f)
				{
					this.xTransform.v2Pos = this.xTransform.v2ServerPos;
				}
				else if (num < this.fMaximumAllowedLocalDistance)
				{
					this.xTransform.v2Pos += this.v2Direction * this.fVelocity;
				}
				else
				{
					this.xTransform.v2Pos += this.v2Direction * this.fVelocity * 1.25f;
				}
			}
			// Runs on every phase-0 client call, whether or not a correction was made.
			this.xTransform.DoPush(1f);
		}

		public override void ClientUpdate()
		{
			// Client-side visuals only; the 70-tick expiry is not counted here.
			if (this.iClientPhase == 0)
			{
				if (this.iExistTimer % 20 == 0)
				{
					Program.GetTheGame().xSoundSystem.PlayCue("Halloweed_SnareDig", this.xTransform);
				}
				this.iExistTimer++;
				this.AddDigEffect(this.v2Offset1);
				this.AddDigEffect(this.v2Offset2);
			}
			base.ClientUpdate();
		}

		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			// Instruction 0 is ignored, 1 releases the player, and 2 ends the digging phase.
			if (byInstructionID == 0)
			{
				return;
			}
			if (byInstructionID == 1)
			{
                this.FreePlayer();
				return;
			}
			if (byInstructionID == 2)
			{
				this.iClientPhase = 1;
			}
		}

		public void AddDigEffect(Vector2 v2StandOff)
		{
			Random randomInLogic = Program.GetTheGame().randomInLogic;
			Vector2 v2Pos = new Vector2(-2f + (float)randomInLogic.NextDouble() * 4f, -2f + (float)randomInLogic.NextDouble() * 4f);
			Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos + v2Pos + v2StandOff, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Halloweed_DigRoot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
		}

		public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
		{
			if (this.bToBeDestroyed)
			{
				return;
			}
			// Any hit that isn't on a player, null stats included, just destroys the spell.
			if (xBaseStats != null && xBaseStats.xOwner.enEntityType == IEntity.EntityType.Player)
			{
				this.bDidHitMonster = true;
			}
			else
			{
				this.bToBeDestroyed = true;
				return;
			}
			PlayerEntity playerEntity = xBaseStats.xOwner as PlayerEntity;
			// Unregistering both phases prevents further hits, zero velocity stops movement, and
			// iInRootCounter 1 switches Update to the rooted branch.
			this.xAttackPhasePlayer.UnregisterCurrent();
			this.xAttackPhaseEnvironment.UnregisterCurrent();
			this.fVelocity = 0f;
			this.iInRootCounter = 1;
			this.xRootedPlayer = (RootedPlayer)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._EnvironmentObject_RootedPlayer, playerEntity.xTransform.v2Pos);
			this.xRootedPlayer.SetPlayer(playerEntity);
			Program.GetTheGame();
			this.SendClientInstruction(2, new float[0]);
		}

		public override void OnAnimationCallback(AnimationInstruction xIns)
		{
			// An animation event whose first value is 1 ends the spell.
			if (xIns.xEvent.afAlterableValues[0] == 1f)
			{
				this.bToBeDestroyed = true;
			}
		}

		public void IncrementForceCancel()
		{
			this.iForceCancel++;
			// The threshold is 1, so the first call already frees any rooted player.
			if (this.iForceCancel >= 1)
			{
				Free();
            }
		}

		private void FreePlayer()
		{
			this.bReleaseOwner = true;
			this.bToBeDestroyed = true;
			this.SendClientInstruction(1, new float[0]);
		}

		public override void OnDestroy()
		{
			// Unregisters both attack phases before base cleanup, whether or not a hit already did
			// so.
			this.xAttackPhasePlayer.UnregisterCurrent();
			this.xAttackPhaseEnvironment.UnregisterCurrent();
			base.OnDestroy();
		}
	}
}

/*
 * Moves a wand projectile in a straight line, trails particles tinted with the owner's colors, and
 * applies badge and talent effects when it hits enemies. Init takes one of two paths. When the
 * second init float equals the local player's number, it hands its iID to the matching temporary
 * local instance and discards itself; otherwise it takes direction, animation and palette from the
 * owning player. Update runs for the server or the owning client, while ClientUpdate only moves
 * copies the client does not own. Server instructions 0, 1 and 2 mirror a hit, a destroy and the
 * +8 animation switch on clients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
 
namespace SoG
{
	public class _Spells_Wand_TwoHandBasicInstance : ISpellInstance
	{
		/// <summary>
		/// This stays zero until Init finds the owner, so an instance whose owner is not found
		/// never moves.
		/// </summary>
		public Vector2 v2Direction = Vector2.Zero;
		private float fMaximumAllowedLocalDistance = 10;
		public float fVelocity = 3;

		public AttackPhase xAttackPhaseEnemy;
		public AttackPhase xAttackPhaseEnvironment;

		public int iExistTimer = 0;

		public Collider colMovementCol;
		private bool bServerReportHit = false;
		public override void Init(InMessage msg, params float[] p_afInitFloats)
		{
			// Init floats: [0] is the owner number passed to the temporary lookup, [1] is compared
			// with player numbers, and [2] is the speed, read only on the non-temporary path.
			byte byOwnerNumber = (byte)p_afInitFloats[0];
			byte byProjectileID = (byte)p_afInitFloats[1];

			ISpellInstance xExistingTemporaryInstance = null;
			if (byProjectileID == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
			{
				xExistingTemporaryInstance = Program.game._EntityMaster_GetTemporarySpellInstanceOfTypeAndOwner(SpellCodex.SpellTypes._Magic_TwoHandProjectile_Basic, CAS.LocalPlayer.xEntity, byOwnerNumber);
				// If the local player has no matching temporary instance, this copy is dropped at
				// once.
				if (xExistingTemporaryInstance == null)
				{
					xRenderComponent.Unregister();
					bToBeDestroyed = true;
					return;
				}
			}
			// The temporary instance takes over this instance's iID and its slot in
			// dixActiveSpellInstances and leaves the temporary list. This object is torn down
			// through its own OnDestroy.
			if (xExistingTemporaryInstance != null)
			{
				_Spells_Wand_TwoHandBasicInstance xInsta = xExistingTemporaryInstance as _Spells_Wand_TwoHandBasicInstance;
				// If the local copy has already been destroyed, this one is destroyed too and
				// nothing is swapped.
				if (xInsta.bToBeDestroyed == true)
				{
					bToBeDestroyed = true;
					if (CAS.DebugAssert(true) == true)
						CAS.AddChatMessage("Wand projectile murdered!");
					return;
				}
				if (CAS.DebugAssert(true) == true)
					CAS.AddChatMessage("Wand projectile assimilated!");
				xRenderComponent.Unregister();
				OnDestroy();
				xInsta.iID = this.iID;
				Program.game.xEntityMaster.dixActiveSpellInstances[iID] = xInsta;
				Program.game._EntityMaster_RemoveTemporarySpellInstance(xExistingTemporaryInstance);
				xInsta.iLatestUpdate = int.MaxValue;
			}
			else
			{
				fVelocity =  p_afInitFloats[2];

				PlayerView xView = Program.game._Player_GetPlayerViewByNumber(byProjectileID, true);
				if (xView != null)
				{
					// The owner's facing at Init time sets both the travel vector and the
					// animation index.
					byte byDir = xView.xEntity.byAnimationDirection;

					v2Direction = Utility.AnimationDirectionToVector2(byDir);
					xRenderComponent.SwitchAnimation(byDir);
					xSpellOwner = xView.xEntity;
					Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent(xView, xRenderComponent);
				}
				else
					bToBeDestroyed = true;
			}

		}
		public override void Update()
		{
			xTransform.v2Pos += v2Direction * fVelocity;
			xTransform.v2ServerPos = xTransform.v2Pos;

			iExistTimer++;

			// At tick 24 both attack phases end and the animation switches to the same direction's
			// +8 variant. Once that animation reaches its end, the projectile is destroyed.
			if (iExistTimer == 24)
			{
				xAttackPhaseEnemy.UnregisterCurrent();
				xAttackPhaseEnvironment.UnregisterCurrent();
				xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.GetCurrentAnimation().byAnimationDirection + 8));
			}

			// A particle spawns every second tick while the rendered frame is below 3. It sits
			// within 4 px of a point 5 px behind the projectile, with random vertical jitter,
			// raised 4 px unless moving straight down and 2 px more when moving horizontally.
			if (iExistTimer % 2 == 0 && iExistTimer > 0 && xRenderComponent.GetCurrentAnimation().iRenderedFrame < 3)
			{
				Vector2 v2Pos = xTransform.v2Pos +
					Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4 - v2Direction * 5;
				v2Pos.Y += CAS.RandomInVisual.Next(16) - 8;
				if (v2Direction.Y != 1)
					v2Pos.Y -= 4;
				if (v2Direction.Y == 0)
					v2Pos.Y -= 2;

				_Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(
                    new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_Wand_OneHandedBasic,
                    -v2Direction, 100, 0, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
				// The owner's clothing colors are copied into a new array so the particle is
				// tinted to match. xSpellOwner must be a PlayerEntity here.
				Microsoft.Xna.Framework.Vector4[] av4ColorReplace = ((PlayerEntity)(xSpellOwner)).xRenderComponent.av4ClothingColors;
				xEffect.xRenderComponent.AsAnimated().av4ColorReplace = new Microsoft.Xna.Framework.Vector4[av4ColorReplace.Length];
				for (int i = 0; i < av4ColorReplace.Length; i++)
					xEffect.xRenderComponent.AsAnimated().av4ColorReplace[i] = av4ColorReplace[i];
			}
			if (xRenderComponent.GetCurrentAnimation().bAtEnd == true)
				bToBeDestroyed = true;
		}
		public override void ClientUpdate()
		{
			// Copies the client does not own move both positions by velocity but never end their
			// attack. The +8 switch on a wall hit reaches them through instruction 2.
			if (bClientIsOwner == true)
				Update();
			else
			{
				Vector2 v2Dir = v2Direction;
				xTransform.v2Pos += v2Dir * fVelocity;
				xTransform.v2ServerPos += v2Dir * fVelocity;

				iExistTimer++;

				if (iExistTimer % 2 == 0 && iExistTimer > 0 && xRenderComponent.GetCurrentAnimation().iRenderedFrame < 3)
				{
					Vector2 v2Pos = xTransform.v2Pos +
						Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4 - v2Direction * 5;
					v2Pos.Y += CAS.RandomInVisual.Next(8) - 4;
					if (v2Direction.Y != 1)
						v2Pos.Y -= 4;
					if (v2Direction.Y == 0)
						v2Pos.Y -= 2;

					_Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(
                        new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_Wand_OneHandedBasic,
                        -v2Direction, 100, 0, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
					Microsoft.Xna.Framework.Vector4[] av4ColorReplace = ((PlayerEntity)(xSpellOwner)).xRenderComponent.av4ClothingColors;
					xEffect.xRenderComponent.AsAnimated().av4ColorReplace = new Microsoft.Xna.Framework.Vector4[av4ColorReplace.Length];
					for (int i = 0; i < av4ColorReplace.Length; i++)
						xEffect.xRenderComponent.AsAnimated().av4ColorReplace[i] = av4ColorReplace[i];
				}
			}
		}
		public override void UpdatePosition()
		{
		}
		public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
		{
			// Only hits on entities of type Enemy do anything. Hits with no stats are ignored.
			if (xBaseStats == null)
				return;

			if (xBaseStats.xOwner.enEntityType == IEntity.EntityType.Enemy)
			{
				PlayerEntity xPlayer = GetTrueOwner() as PlayerEntity;
				if (xPlayer != null)
				{
					if (xAttackPhaseEnemy.lxHitEntities.Count == 1 && xPlayer.Owner.xEquipment.HasBadge(PinCodex.PinType.BasicAttacksAndWandProjectilesAddSpellCharges) == true)
					{
						float fSpellChargesAdd;
						if (xPlayer.dsfArbitraryTemporaryValues.TryGetValue("SpellCharges", out fSpellChargesAdd) == false)
							fSpellChargesAdd = 0;
						fSpellChargesAdd += 1;
						xPlayer.dsfArbitraryTemporaryValues["SpellCharges"] = fSpellChargesAdd;
					}

					if (xPlayer != null && xPlayer.Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Magic_SoulEater) > 0)
					{
						// EP per hit is the variable times the SoulEater level, truncated to an
						// int.
						float fPerHit = SpellVariable.Get(SpellVariable.Handle.Talent_SoulEater_EPPerHitEnemy) * xPlayer.Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Magic_SoulEater);
						xPlayer.xBaseStats.AddEP((int)fPerHit);
					}

					if (xPlayer != null && xPlayer.Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.MagicProjectilesCatchCubes) == true)
					{
						Program.game._Player_RollForMysteryCube(xPlayer.Owner, xBaseStats.xOwner as Enemy);
					}

					// The streak is counted per enemy under "WandReaperBladeStack". With a
					// threshold of 5, the fifth hit on a living enemy clears the count and casts
					// the death mark, and the next hit starts again at 1.
					if (xPlayer.Owner.xEquipment.HasBadge(PinCodex.PinType.ManyWandProjectilesInRowCauseDeathMark) == true)
					{
						Enemy ouch = xBaseStats.xOwner as Enemy;
						float fHitStreak;
						if (ouch.dsfArbitraryValues.TryGetValue("WandReaperBladeStack", out fHitStreak) == false)
							fHitStreak = 0;
						fHitStreak += 1;
						if (fHitStreak >= SpellVariable.GetInt(SpellVariable.Handle.Pin_WandProjectilesInRowCastsReapersBlade_NumberOfHits) && ouch.xBaseStats.iHP > 0)
						{
							ouch.dsfArbitraryValues.Remove("WandReaperBladeStack");
							_Spells_DeathMarkInstance.CreateArbitrary(ouch, xPlayer.Owner);
						}
						else
							ouch.dsfArbitraryValues["WandReaperBladeStack"] = fHitStreak;
					}
					// With this badge, the hit is also passed to the player's own hit handler.
					if (xPlayer.Owner.xEquipment.HasBadge(PinCodex.PinType.WandProjectilesCountAsMeleeAttacks) == true)
					{
						xPlayer.OnAttackHit(xAtColData, xBaseStats);
					}
				}
			}
		}
		/// <summary>
		/// On a movement collision both attacks stop, the animation switches to the +8 variant, and
		/// clients are told to switch too.
		/// </summary>
		public override void OnMovementCollision(CollisionData xCollisionData)
		{
			xAttackPhaseEnemy.UnregisterCurrent();
			xAttackPhaseEnvironment.UnregisterCurrent();
			xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.GetCurrentAnimation().byAnimationDirection + 8));
			SendClientInstruction(2);
		}	
		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			// Instruction 0 marks a hit and destroys, 1 only destroys, 2 switches the animation;
			// other ids are ignored.
			if (byInstructionID == 0)
			{
				bDidHitMonster = true;
				bToBeDestroyed = true;
			}
			if (byInstructionID == 1)
				bToBeDestroyed = true;
			if (byInstructionID == 2)
			{
				xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.GetCurrentAnimation().byAnimationDirection + 8));
			}
		}
		public override void OnDestroy()
		{
			xAttackPhaseEnemy.UnregisterCurrent();
			xAttackPhaseEnvironment.UnregisterCurrent();

			// The impact effect appears only after a monster hit, using the level 4 variant at
			// iPowerLevel 4. It is placed one movement step ahead and drawn 10 higher.
			if (bDidHitMonster == true)
			{
				SortedAnimated.SortedAnimatedEffects enEffect =
					SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FireballImpact;
				if (iPowerLevel == 4)
					enEffect = SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FireballImpactLv4;

				SortedAnimated xImpactEffect = new SortedAnimated(xTransform.v2Pos + xRenderComponent.v2OffsetRenderPos,
					enEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
				xImpactEffect.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight + 10;
				xImpactEffect.xRenderComponent.xTransform.v2Pos += v2Direction * fVelocity;
				Program.GetTheGame()._EffectMaster_AddEffect(xImpactEffect);
			}

			// The movement collider may be null, so it is unregistered only when present.
			if (colMovementCol != null)
				Program.game.xCollisionMaster.UnregisterMovementCollider(colMovementCol);

			// Instruction 1 tells clients to destroy their copies.
			SendClientInstruction(1);
			base.OnDestroy();
		}
	}
}

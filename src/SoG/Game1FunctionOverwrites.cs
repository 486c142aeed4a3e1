/*
 * Partial Game1 members that put cutscene entities into a given state, remove enemies in bulk,
 * send and receive actor references over the network, move pets and summoned clouds to one point,
 * and create two enemy spell instances. _EntityMaster_WriteActor and _EntityMaster_ReadActor form
 * a pair and must stay in step: the reader expects exactly the fields the writer emits, in the
 * same order. The bulk-removal methods and the pet mover all work on the shared entity lists held
 * by Game1 and xEntityMaster.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Game1 : Game
	{
		/// <summary>
		/// Moves the entity to the state's position and, for players, enemies and NPCs only,
		/// applies the state's animation and collider settings; other entity types get only the
		/// position reset.
		/// </summary>
		public void _Entity_SetToState(IEntity xEntity, Cutscene.EntityState xState)
		{
			// Setting the server position together with the local one stops any later correction
			// from pulling the entity back to where it was before the cutscene.
			xEntity.xTransform.v2Pos = xEntity.xTransform.v2ServerPos = xState.v2Pos;
			xEntity.xTransform.v2SmoothPush = Vector2.Zero;

			if (xEntity.enEntityType == IEntity.EntityType.Player || xEntity.enEntityType == IEntity.EntityType.NPC || xEntity.enEntityType == IEntity.EntityType.Enemy)
			{
				// An iAnimation of 65535 leaves the current animation untouched.
				if (xState.iAnimation != 65535)
				{
					_Entity_SwitchAnimationInUnknown(xState.iAnimation, xEntity);
				}

				// Clears every leftover movement and input on players, so that a held key or a
				// slide does not carry on after the jump to the new position.
				if (xEntity.enEntityType == IEntity.EntityType.Player)
				{
					(xEntity as PlayerEntity).xTransform.v2SmoothPush = Vector2.Zero;
					(xEntity as PlayerEntity).v2Slipping = Vector2.Zero;
					(xEntity as PlayerEntity).xJumpDown = null;
					(xEntity as PlayerEntity).xInput.Reset();
					
					if (xState.enColliderChange == Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision)
					{
						(xEntity as PlayerEntity).xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
					}
					else if (xState.enColliderChange == Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision)
					{
						(xEntity as PlayerEntity).xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
					}

					// A player caught in teleport mode is brought out of it: made fully visible,
					// unlinked from its mirror and unlocked.
					if ((xEntity as PlayerEntity).bInTeleportMode)
					{
						(xEntity as PlayerEntity).byLightShiftDir = 4;
						if ((xEntity as PlayerEntity).xLastMirror != null)
						{
							if ((xEntity as PlayerEntity).xLastMirror is PhaseBlockingRock_BackAndForth)
							{
								if (((xEntity as PlayerEntity).xLastMirror as PhaseBlockingRock_BackAndForth).xBarrelInfo != null)
								{
									((xEntity as PlayerEntity).xLastMirror as PhaseBlockingRock_BackAndForth).xBarrelInfo.bLocalPlayerInBarrel = false;
								}
							}

							// Stolen input is cleared only when this is the local player's own
							// entity.
							if (xEntity == CAS.LocalPlayer.xEntity)
							{
								Program.game.xStolenInput = null;
							}
						}
						(xEntity as PlayerEntity).xRenderComponent.fAlpha = 1f;
						(xEntity as PlayerEntity).xLastMirror = null;
						(xEntity as PlayerEntity).bInLockedState = false;
					}
					
					if (xState.bChangeColliderLayer)
					{
						(xEntity as PlayerEntity).xCollisionComponent.ChangeColliderLayer(xState.iColliderLayer);
					}
				}
				else if (xEntity.enEntityType == IEntity.EntityType.Enemy)
				{
					if (xState.enColliderChange == Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision)
					{
						(xEntity as Enemy).xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
					}
					else if (xState.enColliderChange == Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision)
					{
						(xEntity as Enemy).xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
					}

					if (xState.bChangeColliderLayer)
					{
						(xEntity as Enemy).xCollisionComponent.ChangeColliderLayer(xState.iColliderLayer);
					}
				}
				else if (xEntity.enEntityType == IEntity.EntityType.NPC)
				{
					if (xState.enColliderChange == Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision)
					{
						(xEntity as NPC).xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
					}
					else if (xState.enColliderChange == Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision)
					{
						(xEntity as NPC).xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
					}

					// NPCs also move their interaction collider to the new layer, so they can
					// still be talked to on that layer.
					if (xState.bChangeColliderLayer)
					{
						(xEntity as NPC).xCollisionComponent.ChangeColliderLayer(xState.iColliderLayer);
						(xEntity as NPC).colInteractCollider.ibitLayers = xState.iColliderLayer;
					}
				}
			}
		}

		/// <summary>
		/// Marks and destroys every active enemy that is not a chicken, then takes it out of the
		/// active list.
		/// </summary>
		public void _EntityMaster_DestroyAllEnemies()
		{
			for (int i = 0; i < xEntityMaster.lxActiveEnemies.Count; i++)
			{
				if (xEntityMaster.lxActiveEnemies[i].enType != EnemyCodex.EnemyTypes.Chicken)
				{
					xEntityMaster.lxActiveEnemies[i].bToBeDestroyed = true;
					_EntityMaster_DestroyEnemy(xEntityMaster.lxActiveEnemies[i].iID, false);
					// The post-decrement steps the index back after the removal, so the enemy that
					// shifts into slot i is still checked.
					xEntityMaster.lxActiveEnemies.RemoveAt(i--);
				}
			}
		}

		/// <summary>
		/// Same as _EntityMaster_DestroyAllEnemies, but keeps the enemies passed in, chickens
		/// included unless listed; with no arguments every active enemy is removed.
		/// </summary>
		public void _EntityMaster_DestroyAllEnemiesExcept(params Enemy[] ax)
		{
			HashSet<Enemy> xExceptSet = new HashSet<Enemy>();
			for (int i = 0; i < ax.Length; ++i) { xExceptSet.Add(ax[i]); }

			for (int i = 0; i < xEntityMaster.lxActiveEnemies.Count; i++)
			{
				if (!xExceptSet.Contains(xEntityMaster.lxActiveEnemies[i]))
				{
					xEntityMaster.lxActiveEnemies[i].bToBeDestroyed = true;
					_EntityMaster_DestroyEnemy(xEntityMaster.lxActiveEnemies[i].iID, false);
					xEntityMaster.lxActiveEnemies.RemoveAt(i--);
				}
			}
		}

		/// <summary>
		/// Writes a type byte, then an id that fits the type: a long connection identifier for
		/// players and a ushort iID for enemies and NPCs. A null actor writes only the byte 250,
		/// and any other type writes only its type byte.
		/// </summary>
		public void _EntityMaster_WriteActor(OutMessage om, WorldActor x)
		{
			if (x == null)
			{
				om.Write((byte)250);
				return;
			}

			om.Write((byte)x.enEntityType);
			if (x.enEntityType == IEntity.EntityType.Player)
			{
				om.Write((x as PlayerEntity).Owner.iConnectionIdentifier);
			}
			else if (x.enEntityType == IEntity.EntityType.Enemy)
			{
				om.Write((x as Enemy).iID);
			}
			else if (x.enEntityType == IEntity.EntityType.NPC)
			{
				om.Write((x as NPC).iID);
			}
		}

		/// <summary>
		/// Reads what _EntityMaster_WriteActor wrote. An id that is not in the matching dictionary,
		/// for example an enemy already destroyed on this side, yields null, as does any other
		/// type.
		/// </summary>
		public WorldActor _EntityMaster_ReadActor(InMessage msg)
		{
			WorldActor xOut = null;

			IEntity.EntityType xType = (IEntity.EntityType)msg.ReadByte();
			if (xType == IEntity.EntityType.NULL)
			{
				return null;
			}
			else if (xType == IEntity.EntityType.Player)
			{
				long iConnectionID = msg.ReadInt64();
				if (dixPlayers.ContainsKey(iConnectionID))
				{
					xOut = dixPlayers[iConnectionID].xEntity;
				}
			}
			else if (xType == IEntity.EntityType.Enemy)
			{
				ushort iID = msg.ReadUInt16();
				if (dixEnemyList.ContainsKey(iID))
				{
					xOut = dixEnemyList[iID];
				}
			}
			else if (xType == IEntity.EntityType.NPC)
			{
				ushort iID = msg.ReadUInt16();
				if (dixNPCList.ContainsKey(iID))
				{
					xOut = dixNPCList[iID];
				}
			}

			return xOut;
		}


		/// <summary>
		/// Teleports ice golem pets, PetAI pets and wind cloud spells to v2MoveTo, except those
		/// owned by a player in axExceptions; SetBoth moves the server position as well as the
		/// local one.
		/// </summary>
		public void MoveAllPetsExceptForOwnedBy(Vector2 v2MoveTo, params PlayerEntity[] axExceptions)
		{
			List<PlayerEntity> xExceptList = axExceptions.ToList();

			foreach (NPC xCurr in dixNPCList.Values)
			{
				if (xCurr.enType == NPCCodex.NPCTypes.CombatPet_IceGolemLv1 || xCurr.enType == NPCCodex.NPCTypes.CombatPet_IceGolemLv2 || xCurr.enType == NPCCodex.NPCTypes.CombatPet_IceGolemLv3)
				{
					if (!xExceptList.Contains((xCurr.xBehaviour as Behaviours.FrostyFriendBaseAI).xPetOwner))
					{
						xCurr.xTransform.SetBoth(v2MoveTo);
					}
				}

				if (xCurr.xBehaviour is Behaviours.PetAI)
				{
					if (!xExceptList.Contains((xCurr.xBehaviour as Behaviours.PetAI).xPlayerOwner))
					{
						xCurr.xTransform.SetBoth(v2MoveTo);
					}
				}
			}

			foreach(ISpellInstance xSpell in xEntityMaster.dixActiveSpellInstances.Values)
			{
				if (xSpell.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud)
				{
					if (!xExceptList.Contains((xSpell as _Spells_CloudInstance).xSpellOwner))
					{
						xSpell.xTransform.SetBoth(v2MoveTo);
					}
				}
			}
		}


		
		#region EnemySpells
		/// <summary>
		/// Public event wrappers over the delEnemyKilled and delEnemyDamaged delegate fields, so
		/// outside code can subscribe and unsubscribe but not invoke them.
		/// </summary>
		public event GenericEnemyEvent OnEnemyKilledEvent
		{
			add { delEnemyKilled += value; }
			remove { delEnemyKilled -= value; }
		}

		public event EnemyDamageRecall OnEnemyDamagedEvent
		{
			add { delEnemyDamaged += value; }
			remove { delEnemyDamaged -= value; }
		}
		#endregion

		/// <summary>
		/// Spawns a one-off circular damage spell at v2Position; all tuning is written straight
		/// into its attack phase after creation.
		/// </summary>
		public _EnemySpells_ArbitraryCircularExplosion _Spells_CreateArbitraryCircularExplosion(Vector2 v2Position, float fRadius, int iDamage, int iKnockback, IEntity xOwner = null, int ibitColliderLayer = 1, bool bHitDynamic = true)
		{
			_EnemySpells_ArbitraryCircularExplosion xInstance = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_ArbitraryCircularDamage, xOwner, v2Position, false);
			(xInstance.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = fRadius;
			if (xOwner != null) { xInstance.xAttackPhasePlayer.xOwner = xOwner; }

			// Adds or removes the dynamic environment layer, so bHitDynamic decides whether the
			// blast also hits breakable or moving scenery.
			if (bHitDynamic)
			{
				xInstance.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment); 
			}
			else
			{
				xInstance.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.DynamicEnvironment);
			}
			xInstance.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = ibitColliderLayer;
			// The owner is never pushed back by its own explosion.
			xInstance.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
			xInstance.xAttackPhasePlayer.xStats.iBaseDamage = iDamage;
			xInstance.xAttackPhasePlayer.xStats.fKnockBack = iKnockback;

			return xInstance;
		}

		/// <summary>
		/// Creates a mimic fire spit that arcs from v2Origin to v2Target over iTravelTime; on the
		/// server it also tells clients to create the same spell under the same iSpellID.
		/// </summary>
		public _EnemySpells_MimicFireSpit _Spells_CreateFireBomb(IEntity xSpellOwner, ushort iSpellID, Vector2 v2Origin, Vector2 v2Target, int iTravelTime, int iDamage, bool bSend = true)
		{
			_EnemySpells_MimicFireSpit xInstance = (_EnemySpells_MimicFireSpit)Program.game._EntityMaster_AddSpellInstance(iSpellID, SpellCodex.SpellTypes._EnemySkill_Mimic_FireSpit, xSpellOwner, v2Origin, false);
			xInstance.v2Target = v2Target;
			xInstance.v2Origin = v2Origin;
			xInstance.iBurnDamage = iDamage;
			xInstance.iTravelTime = iTravelTime;
			xInstance.xAttackPhasePlayer.xStats.iBaseDamage = iDamage;
			xInstance.xAttackPhasePlayer.xStats.fKnockBack = 20f;
			// The peak height is picked at random from 50 to 79.
			xInstance.fMaxHeight = 50 + CAS.RandomInVisual.Next(30);
			xInstance.CreateTargetIndicator();

            // Allows duplicate cues just for this call, so several bombs fired at once each play
            // their sound, then turns them off again.
            SoundSystem.AllowDuplicateCues = true;
            xInstance.PlaySound();
            SoundSystem.AllowDuplicateCues = false;

			// Only a server sends, and bSend lets callers that are already handling a received
			// message skip resending. Damage is not in the message.
			if (bSend && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				OutMessage om = _Network_CreateMessage((NetworkMessageType)255, false);
				om.Write((byte)46);
				om.Write(iSpellID);
				om.Write(v2Origin);
				om.Write(v2Target);
				om.Write(iTravelTime);
				_Network_SendMessage(om, SequenceChannel.Spells_14, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
			}

			return xInstance;
		}
    }
}

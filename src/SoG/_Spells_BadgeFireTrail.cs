/*
 * Lays a trail of burning ground behind a player. Each update measures how far the player has
 * moved from the last fire point and queues a new point for every step of three quarters of the
 * trail size. It then registers the instance for recall, and Recall spawns a burning-ground spell
 * at each queued point. Off-client, spawning also sets up the hit collider, burn effect and
 * lifetime; every role draws the flame visuals and sends instruction 0 with the position, and
 * clients redraw those visuals on receiving it. Instruction 2, sent by Kill, destroys the client
 * copies.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;

namespace SoG
{
	public class _Spells_BadgeFireTrail : ISpellInstance
	{
		public PlayerView xOwningPlayer;

		public Vector2 v2LastPositionWithFireSpawn;

		public int iBurnDamagePerSecond;

		public int iCounter;

		public override void Init(InMessage msg, params float[] p_afInitFloats)
		{
			float fRadiusOfCircle = p_afInitFloats[0];
		}

		/// <summary>
		/// Scans all active spell instances in turn. Returns the first fire trail whose owner
		/// matches, or null if there is none.
		/// </summary>
		public static _Spells_BadgeFireTrail GetInstanceOwnedByPlayer(PlayerView xView)
		{
			foreach (ISpellInstance inst in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
			{
				if (inst is _Spells_BadgeFireTrail && (inst as _Spells_BadgeFireTrail).xOwningPlayer == xView)
				{
					return inst as _Spells_BadgeFireTrail;
				}
			}

			return null;
		}

		/// <summary>
		/// Tells the clients to destroy their copies before flagging this one.
		/// </summary>
		public void Kill()
		{
			SendClientInstruction_ThroughCutscene(2);
			bToBeDestroyed = true;
		}

		/// <summary>
		/// Uses only the points gathered by the most recent Update, because Update clears the list
		/// before it adds new points.
		/// </summary>
		public override void Recall()
		{
			for (int i = 0; i < lv2SpawnHereOnRecall.Count; i++)
			{
				SpawnFire(lv2SpawnHereOnRecall[i]);
			}
		}

		public void SpawnFire(Vector2 v2Pos)
		{
			_Spells_MeteorBurnedGround fireSpawn = (_Spells_MeteorBurnedGround)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Spells_MeteorBurnedGround, xSpellOwner, v2Pos, false);
			// Clients skip this block and get only the visual and the instruction.
			if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
			{
				(fireSpawn.xAttackPhaseEnemy.lxCurrentColliders[0] as SphereCollider).fRadius = SpellVariable.Get(SpellVariable.Handle.Pin_FireTrail_BurnTrailSize);
				fireSpawn.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xOwningPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
				// The burn takes an apply chance of 1, a duration in frames and half the
				// per-second damage, using integer division. For example, 31 gives 15.
				fireSpawn.xAttackPhaseEnemy.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Burn] = new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Burn, new float[]
				{
					1, //apply chance
					(int)SpellVariable.Get(SpellVariable.Handle.Pin_FireTrail_BurnTimeDurationInFrames),
					iBurnDamagePerSecond/2//dps
				});

				fireSpawn.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
				if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
					fireSpawn.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);
				fireSpawn.xAttackPhaseEnemy.xStats.bNonDamaging = true;
				fireSpawn.xAttackPhaseEnemy.xStats.iBreakingPower = -1;
				fireSpawn.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Magical;

				// Converts seconds to frames at 60 per second. For example, 3.5 s gives 210
				// frames.
				fireSpawn.iDestroyAt = (int)(SpellVariable.Get(SpellVariable.Handle.Pin_FireTrail_GroundFireDurationInSeconds) * 60);
			}

			//create visual
			CreateBurningGroundEffect(v2Pos, SpellVariable.Get(SpellVariable.Handle.Pin_FireTrail_BurnTrailSize));

			//tell client about it
			SendClientInstruction(0, v2Pos.X, v2Pos.Y);
		}

		/// <summary>
		/// Places four flames, each in a random direction at a random distance up to fRadius from
		/// the center. Each flame picks one of three variants with equal odds: 0 gives A, 1 gives C
		/// and 2 gives B.
		/// </summary>
		public void CreateBurningGroundEffect(Vector2 v2PosCenter, float fRadius)
		{
			//create fire - 4 per tile
			for (int i = 0; i < 4; i++)
			{
				SortedAnimated.SortedAnimatedEffects enFireType = SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorGroundBurnA;
				int iFireVariant = CAS.RandomInVisual.Next(3);

				if (iFireVariant == 2)
					enFireType = SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorGroundBurnB;
				else if (iFireVariant == 1)
					enFireType = SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorGroundBurnC;
				Vector2 v2FirePlacement = v2PosCenter + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * fRadius;
				SortedAnimated fireThingy = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2FirePlacement, enFireType));

				Animation an = fireThingy.xRenderComponent.AsAnimated().dixAnimations[0];
				an.lxAnimationInstructions.Clear();

				fireThingy.xRenderComponent.fAlpha = 0.55f;

				Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(fireThingy.xRenderComponent, 8, 0, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both, 1), true);
				Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(fireThingy.xRenderComponent, 15, (int)(SpellVariable.Get(SpellVariable.Handle.Pin_FireTrail_GroundFireDurationInSeconds) * 60), fireThingy, fireThingy.xRenderComponent.fAlpha, 0), false);

				//so that pillars infront of the fire do not have it behind them
				fireThingy.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
			}
		}



		public override void ClientUpdate()
		{
		}

		public override void Update()
		{
			if (xOwningPlayer == null)
				return;

			// Drops the previous update's points, so that Recall sees only the points from this
			// update.
			lv2SpawnHereOnRecall.Clear();

			// Runs on the first update after creation or after RefreshPersistent. Burn damage is
			// iHybridATK50 times the percentage over 100; for example, 200 at 25 gives 50. The
			// trail restarts at the player, and recall is queued so that fire appears at the start
			// point.
			if (iCounter == 0)
			{
				iBurnDamagePerSecond = (int)(xOwningPlayer.xEntity.xBaseStats.iHybridATK50 * (SpellVariable.Get(SpellVariable.Handle.Pin_FireTrail_BurnDamagePerSecond_HybridPCT) / 100f));

				v2LastPositionWithFireSpawn = xOwningPlayer.xEntity.xTransform.v2Pos;
				lv2SpawnHereOnRecall.Add(v2LastPositionWithFireSpawn);
				Program.game.xEntityMaster.lxToRecall.Add(this);

			}
			iCounter++;

			//amount of flames per tile and the size of the tiles
			float fDesiredDist = SpellVariable.Get(SpellVariable.Handle.Pin_FireTrail_BurnTrailSize) * 0.75f;


			// Steps from the last point toward the player. Moving 100 units with a step of 30 adds
			// points at 30, 60 and 90, and the remaining 10 carries over to the next update. The
			// Contains check stops the instance from being queued twice.
			while (Vector2.Distance(v2LastPositionWithFireSpawn, xOwningPlayer.xEntity.xTransform.v2Pos) > fDesiredDist)
			{
				v2LastPositionWithFireSpawn += Utility.Normalize(xOwningPlayer.xEntity.xTransform.v2Pos - v2LastPositionWithFireSpawn) * fDesiredDist;
				lv2SpawnHereOnRecall.Add(v2LastPositionWithFireSpawn);
				if (!Program.game.xEntityMaster.lxToRecall.Contains(this))
					Program.game.xEntityMaster.lxToRecall.Add(this);
			}
		}

		/// <summary>
		/// Only clients copy the current position into the server position.
		/// </summary>
		public override void UpdatePosition()
		{
			if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
			{
				return;
			}
			xTransform.v2ServerPos = xTransform.v2Pos;
		}

		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			if (byInstructionID == 0)
			{
				CreateBurningGroundEffect(new Vector2(afParams[0], afParams[1]), SpellVariable.Get(SpellVariable.Handle.Pin_FireTrail_BurnTrailSize));
			}
			else if (byInstructionID == 2)
			{
				bToBeDestroyed = true;
			}
		}

		/// <summary>
		/// Any hit marks the trail for destruction. bDidHitMonster is set only when stats are
		/// supplied.
		/// </summary>
		public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
		{
			//destroy this 
			if (xBaseStats != null)
			{
				bDidHitMonster = true;
			}
			bToBeDestroyed = true;
		}

		public override void RefreshPersistent()
		{
			iCounter = 0;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
		}

		/// <summary>
		/// Filled by Update and consumed by Recall.
		/// </summary>
		public List<Vector2> lv2SpawnHereOnRecall = new List<Vector2>();
	}
}

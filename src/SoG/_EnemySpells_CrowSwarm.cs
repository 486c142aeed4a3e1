/*
 * Runs an enemy crow-swarm spell. SetOwner schedules a list of delayed crow spawns around the
 * swarm, and each Update ticks every live crow before spawning those whose delay has run out.
 * Crows marked as offensive in the schedule get an AttackPhase whose small sphere collider follows
 * that crow, damaging players and neutrals and slowing players. The server or host reports its
 * tick to clients every 40 ticks and clears the hit lists so a crow can hit again. ClientUpdate
 * uses those reports to run extra updates when it falls behind, and instruction 0 ends the spell
 * through SetToDie.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
	public class _EnemySpells_CrowSwarm : ISpellInstance
	{
		public Vector2 v2Direction = Vector2.Zero;
		private float fMaximumAllowedLocalDistance = 5f;
		/// <summary>
		/// Spawned crows in spawn order. Index 0 is xLeader, and liIndexesOfOffensiveBats is
		/// compared against these indexes.
		/// </summary>
		public System.Collections.Generic.List<Effect_SwarmingBat> lxBatEffects = new System.Collections.Generic.List<Effect_SwarmingBat>();
		/// <summary>
		/// Each offensive crow mapped to its registered AttackPhase, so the phases can be cleared
		/// every 40 ticks and unregistered when the spell ends.
		/// </summary>
		public System.Collections.Generic.Dictionary<Effect_SwarmingBat, AttackPhase> dxxAttackPhasesOnBats = new System.Collections.Generic.Dictionary<Effect_SwarmingBat, AttackPhase>();
		/// <summary>
		/// Parallel with lv2SpawnOffsets: entry i is the number of ticks before the crow at offset
		/// i spawns. Both lists must be appended to and removed from together.
		/// </summary>
		public System.Collections.Generic.List<int> liSpawnDelays = new System.Collections.Generic.List<int>();
		public System.Collections.Generic.List<Microsoft.Xna.Framework.Vector2> lv2SpawnOffsets = new System.Collections.Generic.List<Microsoft.Xna.Framework.Vector2>();
		/// <summary>
		/// Schedule indexes of the crows that get an attack phase, in ascending order. They are
		/// consumed from the front as those crows spawn.
		/// </summary>
		public System.Collections.Generic.List<int> liIndexesOfOffensiveBats = new System.Collections.Generic.List<int>();

		public int iHurtBoxExistFor = 6;

		public AttackPhase xAttackPhasePlayer;
		public AttackPhase xAttackPhaseEnvironment;

		public WorldActor xCenterActor;
		public Microsoft.Xna.Framework.Vector2 v2Target = Microsoft.Xna.Framework.Vector2.Zero;
		private Microsoft.Xna.Framework.Vector2 v2Origin = Microsoft.Xna.Framework.Vector2.Zero;

		public float fStartRotation;
		public int iSeed;

		private System.Collections.Generic.List<_EnemySpells_CrowSwarm.TimedAttackPhase> lxAttackPhases = new System.Collections.Generic.List<_EnemySpells_CrowSwarm.TimedAttackPhase>();

		public float fAttackPhaseRadius = 12f;
		/// <summary>
		/// SetOwner sets this to 40 before building the schedule, and every offensive delay is
		/// measured from it.
		/// </summary>
		public int iHurtBoxDelay = 15;
		public int iDelayBetweenPhases = 10;
		/// <summary>
		/// Overwritten by Init and copied onto each spawned crow.
		/// </summary>
		public int iStartup = 50;
		/// <summary>
		/// Length of the offensive trail in ticks. With iHurtBoxDelay at 40, it gives loop delays
		/// 40 to 96 and an iTrailEnd of 100.
		/// </summary>
		private int iTrailLengthOffensive = 60;
		public Effect_SwarmingBat xLeader;

		public System.Collections.Generic.List<Effect_SwarmingBat> lxDamagingBats;

		public bool bToDie;
		private int iCounter;
		private int iExistTimer;
		/// <summary>
		/// The last server-reported tick plus 40; a client keeps updating until its own timer
		/// reaches this value. The starting 60 lets a client run 60 ticks before any report
		/// arrives.
		/// </summary>
		private int iServerReportedTimer = 60;

		public _EnemySpells_CrowSwarm()
		{
		}

		/// <summary>
		/// Appending to both lists in one place keeps delay i and offset i referring to the same
		/// crow.
		/// </summary>
		private void AddDelayedSpawn(int iDelay, Microsoft.Xna.Framework.Vector2 v2SpawnOffset)
		{
			this.liSpawnDelays.Add(iDelay);
			this.lv2SpawnOffsets.Add(v2SpawnOffset);
		}

		/// <summary>
		/// The float payload is x, y, start rotation, seed and startup ticks. Rotation, seed and
		/// startup are stored before SetOwner, because SetOwner turns the rotation into v2Direction
		/// and spawned crows read the seed and startup.
		/// </summary>
		public override void Init(InMessage msg, params float[] p_afInitFloats)
		{
			this.fStartRotation = p_afInitFloats[2];
			this.iSeed = (int)p_afInitFloats[3];
			this.iStartup = (int)p_afInitFloats[4];
			this.SetOwner(new Microsoft.Xna.Framework.Vector2(p_afInitFloats[0], p_afInitFloats[1]));

			Program.game.xSoundSystem.PlayCue("Pumpking_SummonBats", this, true, false);
		}

		public void BatSpawnTimerUpdate()
		{
			if (this.liSpawnDelays.Count == 0)
				return;

			// Every pending delay drops by one per call, and a crow spawns on the call where its
			// delay reaches exactly 0. It appears at the swarm's current position plus its offset,
			// and entries due on the same tick spawn in schedule order.
			for (int i = 0; i < this.liSpawnDelays.Count; i++)
			{
				this.liSpawnDelays[i]--;

				if (this.liSpawnDelays[i] == 0)
				{
					Effect_SwarmingBat x = new Effect_SwarmingBat(this.iSeed, this.fStartRotation, this.xTransform.v2Pos + this.lv2SpawnOffsets[i], SortedAnimated.SortedAnimatedEffects.Crow);
					x.iStartup = this.iStartup;
					x.SetOwner(x.xTransform.v2Pos, 30);

					// The first crow ever spawned becomes the leader.
					if (this.lxBatEffects.Count == 0)
					{
						this.xLeader = x;
					}

					this.lxBatEffects.Add(x);

					// liIndexesOfOffensiveBats holds values taken as "Count - 1" at schedule time,
					// and they are compared against the index of the crow just spawned. This only
					// pairs up when crows spawn in schedule order. Delays are non-decreasing except
					// for the trailing iTrailEnd block, which comes after every offensive entry.
					// Example: if an offensive entry was the 21st scheduled (value 20), it fires
					// when the 21st crow is spawned.
					if (this.liIndexesOfOffensiveBats.Count > 0 && this.lxBatEffects.Count - 1 == this.liIndexesOfOffensiveBats[0])
					{
						this.AttachAttackPhase(x);
						this.liIndexesOfOffensiveBats.RemoveAt(0);
					}

					// Removing entry i from both lists and stepping i back makes the loop's next
					// pass read the entry that slid into slot i.
					this.lv2SpawnOffsets.RemoveAt(i);
					this.liSpawnDelays.RemoveAt(i--);
				}
			}
		}

		/// <summary>
		/// Builds the whole spawn schedule in one pass and hides the swarm's own render component,
		/// so only the crows show. With bLoneBats on, only entries outside the !bLoneBats blocks
		/// are added: 32 crows, 17 of them offensive. With it off there are 170 crows, still with
		/// 17 offensive.
		/// </summary>
		public void SetOwner(Microsoft.Xna.Framework.Vector2 v2CenterTarget)
		{
			this.v2Origin = v2CenterTarget;
			this.v2Target = v2CenterTarget;
			// With 40, the offensive crows are scheduled at ticks 30, 35, and then 40, 44 and so
			// on up to 96.
			this.iHurtBoxDelay = 40;
			this.v2Direction = Utility.RadiansToVector2(this.fStartRotation);

			this.xRenderComponent.fAlpha = 0f;

			bool bLoneBats = Program.game.xOptions.bLoneBats;

			// Due after one tick at the swarm position itself, this entry is always the first to
			// spawn, so it becomes the leader.
			this.AddDelayedSpawn(1, Microsoft.Xna.Framework.Vector2.Zero);

			this.AddDelayedSpawn(3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2f);
			this.AddDelayedSpawn(10, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2f);
			this.AddDelayedSpawn(15, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4f);
			this.AddDelayedSpawn(20, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);
			this.AddDelayedSpawn(23, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);
			this.AddDelayedSpawn(26, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);

			if (!bLoneBats)
			{
				this.AddDelayedSpawn(3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2f);
				this.AddDelayedSpawn(7, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);
				this.AddDelayedSpawn(10, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2f);
				this.AddDelayedSpawn(13, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5f);

				this.AddDelayedSpawn(15, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4f);

				this.AddDelayedSpawn(17, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 7f);
				this.AddDelayedSpawn(20, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);
				this.AddDelayedSpawn(20, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);
				this.AddDelayedSpawn(23, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);
				this.AddDelayedSpawn(23, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 7f);
				this.AddDelayedSpawn(23, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4f);
				this.AddDelayedSpawn(26, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);
				this.AddDelayedSpawn(26, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);

				// These three arrive at tick 28, just before the first offensive crow at 30.
				this.AddDelayedSpawn(this.iHurtBoxDelay - 12, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);
				this.AddDelayedSpawn(this.iHurtBoxDelay - 12, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5f);
				this.AddDelayedSpawn(this.iHurtBoxDelay - 12, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5f);
			}

			// Offensive crows always use a zero offset, so their colliders start at the swarm's
			// position at spawn time.
			this.AddDelayedSpawn(this.iHurtBoxDelay - 10, Microsoft.Xna.Framework.Vector2.Zero);
			this.liIndexesOfOffensiveBats.Add(this.liSpawnDelays.Count - 1);

			if (!bLoneBats)
			{
				this.AddDelayedSpawn(this.iHurtBoxDelay - 8, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);
				this.AddDelayedSpawn(this.iHurtBoxDelay - 8, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5f);
				this.AddDelayedSpawn(this.iHurtBoxDelay - 8, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8f);
				this.AddDelayedSpawn(this.iHurtBoxDelay - 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2f);
				this.AddDelayedSpawn(this.iHurtBoxDelay - 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4f);
				this.AddDelayedSpawn(this.iHurtBoxDelay - 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 6f);
				this.AddDelayedSpawn(this.iHurtBoxDelay - 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8f);
			}

			this.AddDelayedSpawn(this.iHurtBoxDelay - 5, Microsoft.Xna.Framework.Vector2.Zero);
			this.liIndexesOfOffensiveBats.Add(this.liSpawnDelays.Count - 1);

			if (!bLoneBats)
			{
				this.AddDelayedSpawn(this.iHurtBoxDelay - 2, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4f);
				this.AddDelayedSpawn(this.iHurtBoxDelay - 2, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5f);
				this.AddDelayedSpawn(this.iHurtBoxDelay - 2, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8f);
				this.AddDelayedSpawn(this.iHurtBoxDelay - 2, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 9f);
				this.AddDelayedSpawn(this.iHurtBoxDelay - 2, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 10f);
			}

			// Every 4 ticks from iHurtBoxDelay up to iHurtBoxDelay + iTrailLengthOffensive, this
			// schedules one offensive crow, plus six ordinary ones when bLoneBats is off. The
			// range 40 to 96 gives 15 steps.
			for (int i = this.iHurtBoxDelay; i < this.iHurtBoxDelay + this.iTrailLengthOffensive; i += 4)
			{
				if (!bLoneBats)
				{
					this.AddDelayedSpawn(i, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);
					this.AddDelayedSpawn(i, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4f);
					this.AddDelayedSpawn(i, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5f);
					this.AddDelayedSpawn(i, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 9f);
					this.AddDelayedSpawn(i, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 14f);
					this.AddDelayedSpawn(i, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2f);
				}

				this.AddDelayedSpawn(i, Microsoft.Xna.Framework.Vector2.Zero);
				this.liIndexesOfOffensiveBats.Add(this.liSpawnDelays.Count - 1);
			}

			// With these values iTrailEnd is 100. Every entry after this point spawns after the
			// last offensive crow and gets no attack phase.
			int iTrailEnd = this.iHurtBoxDelay + this.iTrailLengthOffensive;

			if (!bLoneBats)
			{
				this.AddDelayedSpawn(iTrailEnd + 1, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);
				this.AddDelayedSpawn(iTrailEnd + 1, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);
				this.AddDelayedSpawn(iTrailEnd + 1, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4f);
				this.AddDelayedSpawn(iTrailEnd + 1, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5f);
				this.AddDelayedSpawn(iTrailEnd + 1, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 10f);
				this.AddDelayedSpawn(iTrailEnd + 1, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 12f);
				this.AddDelayedSpawn(iTrailEnd + 3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);
				this.AddDelayedSpawn(iTrailEnd + 3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);
				this.AddDelayedSpawn(iTrailEnd + 3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4f);
				this.AddDelayedSpawn(iTrailEnd + 3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5f);
				this.AddDelayedSpawn(iTrailEnd + 3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 10f);
				this.AddDelayedSpawn(iTrailEnd + 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2f);
				this.AddDelayedSpawn(iTrailEnd + 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 1f);
				this.AddDelayedSpawn(iTrailEnd + 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 6f);
				this.AddDelayedSpawn(iTrailEnd + 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8f);
				this.AddDelayedSpawn(iTrailEnd + 7, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4f);
				this.AddDelayedSpawn(iTrailEnd + 7, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5f);
				this.AddDelayedSpawn(iTrailEnd + 7, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8f);

				this.AddDelayedSpawn(iTrailEnd + 10, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 7f);
				this.AddDelayedSpawn(iTrailEnd + 10, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 10f);
			}

			// The closing spawns run to tick 120. The last one lands at zero offset because its
			// direction is scaled by 0.
			this.AddDelayedSpawn(iTrailEnd + 3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8f);
			this.AddDelayedSpawn(iTrailEnd + 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4f);
			this.AddDelayedSpawn(iTrailEnd + 7, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 7f);
			this.AddDelayedSpawn(iTrailEnd + 10, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);
			this.AddDelayedSpawn(iTrailEnd + 13, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 12f);
			this.AddDelayedSpawn(iTrailEnd + 15, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 7f);
			this.AddDelayedSpawn(iTrailEnd + 18, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);
			this.AddDelayedSpawn(iTrailEnd + 20, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 0f);
		}

		/// <summary>
		/// Gives one crow its own AttackPhase: a sphere of radius fAttackPhaseRadius at offset (0,
		/// 8) that moves with the crow's transform. It hits the Players and Neutrals layers for 5
		/// base damage with no knockback. Once the spell is dying or destroyed, it returns without
		/// attaching anything.
		/// </summary>
		public void AttachAttackPhase(Effect_SwarmingBat x)
		{
			if (this.bToDie || this.bToBeDestroyed)
				return;

			AttackPhase xAttackPhase = new AttackPhase(this);

			SphereCollider xCollider = new SphereCollider(this.fAttackPhaseRadius, new Microsoft.Xna.Framework.Vector2(0f, 8f), x.xTransform, 0f, this);
			xCollider.xAttackPhase = xAttackPhase;
			xCollider.bIsLarge = false;
			xAttackPhase.lxCurrentColliders.Add(xCollider);

			xAttackPhase.xOwner = this;

			AttackStats xStats = new AttackStats();

			xStats.fKnockBack = 0f;
			xStats.iBreakingPower = -1;
			xStats.iBaseDamage = 5;
			xStats.bDontTriggerPlayerInvincibility = true;
			xStats.bFlatArmorPenetration = true;
			xAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
			xAttackPhase.lenLayers.Add(Collider.ColliderLayers.Neutrals);
			xAttackPhase.xStats = xStats;

			// Registering makes the phase active; SetToDie and OnDestroy unregister it.
			xAttackPhase.RegisterCurrent();

			// Assigning through the indexer replaces any phase already stored for this crow
			// instead of throwing on a duplicate key.
			this.dxxAttackPhasesOnBats[x] = xAttackPhase;
		}

		/// <summary>
		/// Lets a client catch up to the server's reported tick. For example, a report of 120
		/// stores 160; a client at 100 updates once (100 &lt; 160, now 101) and again because 120
		/// &gt; 101 + 6, ending at 102. With no newer report, it stops once its timer reaches 160.
		/// </summary>
		public override void ClientUpdate()
		{
			if (this.iExistTimer < this.iServerReportedTimer)
			{
				this.Update();
			}

			// This check reads iExistTimer after the first Update may have raised it, so a second
			// update runs only while the client is more than 6 ticks behind.
			if (this.iServerReportedTimer - 40 > this.iExistTimer + 6)
			{
				this.Update();
			}
		}

		public override void Update()
		{
			// Both counters rise on every call, including the extra catch-up calls from
			// ClientUpdate.
			this.iExistTimer++;
			this.iCounter++;

			if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
			{
				// Clearing each phase's hit list every 40 ticks lets a crow damage the same target
				// again.
				if (this.iExistTimer % 40 == 0)
				{
					this.SendClientInstruction(1, this.iExistTimer);

					foreach (AttackPhase xAttackPhase in this.dxxAttackPhasesOnBats.Values)
					{
						xAttackPhase.lxHitEntities.Clear();
					}
				}
			}

			// Crows are updated before the dying check, so they keep updating after SetToDie; only
			// the ambient cue and new spawns stop.
			for(int i = 0; i < this.lxBatEffects.Count; i++)
			{
				this.lxBatEffects[i].Update();
			}

			if (this.bToDie || this.bToBeDestroyed)
				return;

			// The ambient cue plays at ticks 150, 450, 750 and so on, from the first crow's
			// position.
			if (this.iExistTimer % 300 == 150 && this.lxBatEffects.Count > 0)
			{
				Program.game.xSoundSystem.PlayCue("Pumpking_BatsAmbient", this.lxBatEffects[0].xTransform);
			}

			this.BatSpawnTimerUpdate();
		}

		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			if (byInstructionID == 0)
			{
				this.SetToDie();
			}
			else if (byInstructionID == 1)
			{
				// The stored value only ever rises, so an older report arriving late cannot pull
				// the client's limit back.
				int iTimeReported = (int)afParams[0] + 40;

				if (this.iServerReportedTimer < iTimeReported)
				{
					this.iServerReportedTimer = iTimeReported;
				}
			}
		}

		/// <summary>
		/// Tells clients to end the spell, flags this spell and all its crows, and unregisters
		/// every attack phase. Because AttachAttackPhase also checks bToDie, no new phase is added
		/// afterwards.
		/// </summary>
		public void SetToDie()
		{
			this.SendClientInstruction(0);
			this.bToDie = true;

			for (int i = 0; i < this.lxBatEffects.Count; i++)
			{
				this.lxBatEffects[i].bToDie = true;
			}

			foreach (AttackPhase xAttackPhase in this.dxxAttackPhasesOnBats.Values)
			{
				xAttackPhase.UnregisterCurrent();
			}
		}

		/// <summary>
		/// Empty override, so this spell's transform is not moved through UpdatePosition.
		/// </summary>
		public override void UpdatePosition()
		{

		}

		/// <summary>
		/// Slows a player who is hit. Then, for any hit, it places a chew effect at the impact
		/// point shifted by a random direction vector and sends it to clients.
		/// </summary>
		public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
		{
			if (xBaseStats.xOwner is PlayerEntity)
			{
				xBaseStats.AddPercentageMoveSpeedDeBuff(new BaseStats.BuffFloat(4, 0.4f), false);
			}

			Vector2 v2Pos = xAtColData.v2PointOfImpact + Utility.RandomizeVector2Direction(CAS.RandomInVisual);

			SortedAnimated xHitAnimation = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_BatChew, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

			Program.game._EffectMaster_SendSortedAnimatedEffectToClient(xHitAnimation);
		}

		/// <summary>
		/// Unregisters every phase again on destruction, which also covers a destroy that arrives
		/// without SetToDie.
		/// </summary>
		public override void OnDestroy()
		{
			foreach (AttackPhase xAttackPhase in this.dxxAttackPhasesOnBats.Values)
			{
				xAttackPhase.UnregisterCurrent();
			}
		}

		/// <summary>
		/// Pairs a countdown with an attack phase; Cancel unregisters that phase. Nothing in this
		/// class decrements iTimeLeft.
		/// </summary>
		public class TimedAttackPhase
		{
			public int iTimeLeft;
			public AttackPhase xAP;

			public TimedAttackPhase(int iDuration, AttackPhase xAP)
			{
				this.iTimeLeft = iDuration;
				this.xAP = xAP;
			}

			public void Cancel()
			{
				this.xAP.UnregisterCurrent();
			}
		}
	}
}

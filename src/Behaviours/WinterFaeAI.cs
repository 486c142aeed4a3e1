/*
 * Drives a multiplayer boss as a state machine that advances one tick at a time. OnUpdate advances
 * a per-state frame counter. Whenever the boss is idle in Chillin, it takes the next command from
 * lenActionQueue, and StartQueuedAction turns that command into a state, a spawn or a wait. On the
 * server, an empty queue is refilled from ActionGroup patterns chosen by HP phase. Clients mirror
 * the fight through InstructionsFromServer, which replays the same state changes using the seeds
 * and entity ID blocks the server sent. Animation events in OnAnimationCallback start the tremor
 * bursts and spawn the ice spikes, while persistent wind walls run beside the queue on their own
 * lane-managed timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Microsoft.Xna.Framework.Graphics;
using Watchers;

namespace Behaviours
{
	/// <summary>
	/// All timing is counted in update ticks: each state branch in OnUpdate compares iCounter
	/// against fixed tick marks, so moving one mark shifts the rest of that attack's timeline with
	/// it.
	/// </summary>
	public class WinterFaeAI : EnemyBehaviour
	{
		//General
		public float fAggroDistance = 200f;
		/// <summary>
		/// Fly direction handed to Kill; OnHitByAttack zeroes it again unless the death sequence
		/// has already begun.
		/// </summary>
		Vector2 v2RandMoveDir = Vector2.Zero;
		/// <summary>
		/// State branch that OnUpdate runs each tick; Chillin is the idle state in which the next
		/// queued command is taken.
		/// </summary>
		public Action enCurrentAction;
		/// <summary>
		/// Ticks spent in the current state, incremented once per OnUpdate before any branch reads
		/// it. A negative value is how waits work: Chillin returns early until it climbs back to
		/// zero, so -60 means sixty idle ticks.
		/// </summary>
		private int iCounter;
		/// <summary>
		/// Stays 0 until the opening queue is built; after that UpdatePhase maps HP onto 1 to 4,
		/// and BugNetHit forces 4.
		/// </summary>
		public int iPhase;
		/// <summary>
		/// When set, UpdatePhase leaves iPhase alone and OnHitByAttack stops checking for bug-net
		/// hits; BugNetHit sets it.
		/// </summary>
		public bool bLockPhase;
		/// <summary>
		/// Set when the dying animation starts; from then on OnUpdate only keeps the sigil and
		/// sound timer going and returns early.
		/// </summary>
		public bool bReallyDead;
		/// <summary>
		/// Asks the server to pick a player target afresh on the next tick; it is raised after each
		/// ice spike is aimed.
		/// </summary>
		bool bUpdateTarget = true;
		private int iNextHardUpdate;
		/// <summary>
		/// Set once by Kill so that repeated kill calls do nothing and Chillin stops refilling the
		/// queue.
		/// </summary>
		bool bGonnaDie;

		private int iCurrentSpeed;
		int iCircleThornsLifeTime;

		int iTremorsDone;
		/// <summary>
		/// iExistCounter ticks on every active frame; the snapshot below it, taken at the start of
		/// a tremor action, lets later bursts shorten spike lifetimes by the time elapsed since
		/// then.
		/// </summary>
		int iExistCounter;
		int iExistCounterAtTremorStart;

		SoundSystem.CueWrapper xWindLoopCue;
		/// <summary>
		/// Ticks left until the spike-shatter sound plays, with 0 meaning none is pending; single
		/// tremors arm it, and removing spikes cancels it.
		/// </summary>
		int iPlayIceSpikeShatterIn;

		#region Attack Variables

		/// <summary>
		/// Secondary state string read by the attack branches, such as "Recover", "Single",
		/// "StayUp", "Wait" or a wind pattern name; ChangeAction clears it.
		/// </summary>
		public string sSubAction = "";
		/// <summary>
		/// Sigil effect that follows the boss while fist seeds are prepared; every dismissal
		/// switches it to animation 2 and then drops the reference.
		/// </summary>
		public SortedAnimated xIceSpikeSigil;

		//CircleAttack
		public int iCircleRandomSeed;
		/// <summary>
		/// Seeded from iCircleRandomSeed on server and clients alike, so ring gaps and spike jitter
		/// come out the same on every machine. It is reseeded when the cast begins so that the real
		/// thorns repeat the gaps of the warning markers.
		/// </summary>
		public System.Random randCircle;
		/// <summary>
		/// Real thorns from the cast phase, kept so that _RemoveCircleSpikes and instruction 5 can
		/// destroy them later.
		/// </summary>
		public List<DamagingCrateArchetype> lxCircleThorns = new List<DamagingCrateArchetype>();
		/// <summary>
		/// Warning markers from the buildup phase; they are flagged for destruction once the rings
		/// pass the farthest corner.
		/// </summary>
		public List<SortedAnimated> lxCircleTargetIndicators = new List<SortedAnimated>();

		//Wind
		public Action enPersistentWind;
		/// <summary>
		/// Ticks since the persistent wind pattern in enPersistentWind started; OnUpdate derives
		/// the spawn cadence from it modulo 240 or 180.
		/// </summary>
		public int iPersistentWindCounter;
		/// <summary>
		/// Every wind spawned here that is still alive; OnUpdate prunes the entries whose
		/// bToBeDestroyed flag is set.
		/// </summary>
		List<_EnemySpells_WinterElderIceWind> lxActiveWinds = new List<_EnemySpells_WinterElderIceWind>();
		/// <summary>
		/// Maps each persistent wind to its lane so that new winds avoid occupied lanes. Side lanes
		/// are 0 to 2 and top lanes are 0 to 5, or 4 to 9 when both directions blow at once.
		/// </summary>
		public Dictionary<_EnemySpells_WinterElderIceWind, int> dxiPersistentWindSlots = new Dictionary<_EnemySpells_WinterElderIceWind, int>();
		/// <summary>
		/// Set by StartWindCast; 6 selects the side-spawned layouts in UpdateWindCast and 4 the
		/// top-spawned ones.
		/// </summary>
		int iWindDirection = 0;

		//Tremor Attack

		ushort iTremorDynamicEnvironmentPool;
		/// <summary>
		/// Start of the spell ID block reserved for tremor spells; iTremorDynamicEnvironmentPool
		/// above does the same for spike and tremor environment IDs. The server reserves both
		/// blocks and sends their starts to clients, so every machine creates these objects under
		/// matching IDs.
		/// </summary>
		ushort iTremorSpellIDPool;
		/// <summary>
		/// Both generators receive the same seed; randTremors picks the burst start directions and
		/// the per-tremor seeds, and the mirror copy is drawn alongside it in the Prepare event.
		/// </summary>
		public System.Random randTremors;
		public System.Random randTremors_Mirror;
		public int iTremorsRandomSeed;
		/// <summary>
		/// Unit directions for the current burst, filled by the Prepare event and cleared when the
		/// burst ends.
		/// </summary>
		public List<Vector2> lv2TremorDirections = new List<Vector2>();
		/// <summary>
		/// Destination for Teleport and TremorsQuickCast; on clients it arrives through
		/// instructions 1 and 14.
		/// </summary>
		Vector2 v2TeleportTarget = Vector2.Zero;
		/// <summary>
		/// Client-side gate: a finished burst may not chain into the next quick teleport until
		/// instruction 14 has delivered its target.
		/// </summary>
		public bool bClientReceivedNextTremorTeleportTarget;
		/// <summary>
		/// Ten cells, in two rows of five, from which tremor hops choose; they are copied into
		/// lrecTremorTargetsLeft at the start of each fiesta.
		/// </summary>
		List<Rectangle> lrecSourceTremorTargets = new List<Rectangle>()
        {
            new Rectangle(68, 165, 99, 40),
            new Rectangle(167, 165, 99, 40),
            new Rectangle(267, 165, 99, 40),
            new Rectangle(367, 165, 99, 40),
            new Rectangle(468, 165, 99, 40),

            new Rectangle(68, 205, 99, 40),
            new Rectangle(167, 205, 99, 40),
            new Rectangle(267, 205, 99, 40),
            new Rectangle(367, 205, 99, 40),
            new Rectangle(468, 205, 99, 40),
        };
		/// <summary>
		/// Cells still unused in the current fiesta; the cell the boss stands in and each chosen
		/// target are removed, so no cell is used twice.
		/// </summary>
		List<Rectangle> lrecTremorTargetsLeft = new List<Rectangle>();


        /// <summary>
        /// Position of the locked-on player captured at the Cast event, used as the aim point for
        /// that cast's fist seeds.
        /// </summary>
        Vector2 v2IceSpikeTarget = Vector2.Zero;
        /// <summary>
        /// While set, the periodic wind timers stop spawning, and new winds appear only when
        /// bSpawnWindsNextFrame is raised.
        /// </summary>
        public bool bOnlySpawnWindsOnCommand;
        public bool bSpawnWindsNextFrame;
        /// <summary>
        /// Countdown to a forced wind spawn, armed 50 or 30 ticks ahead when a tremor action ends.
        /// </summary>
        public int iSpawnWindsIn;
        /// <summary>
        /// Next spell ID for fist seeds; SpawnFistSeed uses it and advances it.
        /// </summary>
        ushort iIceSpikeSpellIDPool;

		#endregion

		/// <summary>
		/// Pending commands, taken from the front one per tick while Chillin and not waiting. Kill
		/// fills it on every machine, while the pattern refills run on the server.
		/// </summary>
		public List<Action> lenActionQueue = new List<Action>();
		/// <summary>
		/// Last command taken from the queue, or on clients the variant the server sent; attack
		/// branches read it to pick timings and variants.
		/// </summary>
		public Action enActionFromQueue = Action.Walkin;

		public WinterFaeAI(Enemy xEnemy)
			: base()
		{
			this.xOwner = xEnemy;

			if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
			{
				fAggroDistance = 1000f;
			}
		}

		/// <summary>
		/// Server only: the direction from killer to boss is scaled by the killing attack's damage
		/// modifier, capped at 1.5, and passed to Kill and to clients as instruction 0. A modifier
		/// of 2.0, for example, is clipped, so the unit direction is scaled by 1.5.
		/// </summary>
		public override void OnDeathOverride(AttackPhase xKillingAP)
		{
			if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
			{
				Vector2 v2SendFlyDirection = Vector2.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
				float fSpeedMod = xKillingAP.xStats.fDamageModifier;
				if (fSpeedMod > 1.5f)
					fSpeedMod = 1.5f;
				v2SendFlyDirection *= fSpeedMod;
				Kill(v2SendFlyDirection);
				SendClientInstruction(0, v2SendFlyDirection.X, v2SendFlyDirection.Y);
			}
		}

		/// <summary>
		/// Starts the death sequence by replacing the queue with four commands run in order: clear
		/// every ice thorn, stop all wind, teleport to a fixed point, then play the dying animation
		/// that sets bReallyDead. Combat colliders go off and movement turns ghost at once. Clients
		/// run this too through instruction 0, and since taking commands from the queue is not
		/// limited to the server, they play the same sequence locally.
		/// </summary>
		public void Kill(Vector2 v2FlyDir)
		{
			if (bGonnaDie)
				return;
			iNextHardUpdate = 20000;
			lenActionQueue.Clear();
			lenActionQueue.Add(Action._RemoveALLSpikes);
			lenActionQueue.Add(Action._TurnOffWind);

			lenActionQueue.Add(Action._MidTeleportBeforeDeath);
			lenActionQueue.Add(Action._PlayDyingAnimation);
			xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
			xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
			v2RandMoveDir = v2FlyDir;
			xOwner.xAttackPhase.CancelPhase();
			xOwner.bSyncAnimationWithServer = false;
			xOwner.bSyncNetworkPosition = false;	
			bGonnaDie = true;
		}

		/// <summary>
		/// Scales health for co-op: each player past the first adds 75% of iMaxHP. With iMaxHP at
		/// 1000 and three players, the base maximum becomes 1000 + 1000 × 1.5 = 2500; current HP is
		/// then set from iMaxHP.
		/// </summary>
		public void StartBattle()
		{
			if (CAS.NumberOfPlayers > 1)
			{
				xOwner.xBaseStats.iBaseMaxHP = xOwner.xBaseStats.iMaxHP + (int)(xOwner.xBaseStats.iMaxHP * (0.75f * (CAS.NumberOfPlayers - 1)));
				xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
			}
		}

		/// <summary>
		/// Changing state through here also clears sSubAction, so a stale "Recover" or wind pattern
		/// name cannot carry over into the next state.
		/// </summary>
		void ChangeAction(Action enChangeTo)
		{
			enCurrentAction = enChangeTo;
			sSubAction = "";
		}

		/// <summary>
		/// The message layout must match type 1 in OnAdvancedNetworkMessage: the byte 1, the action
		/// as an int, the sub-action string, then whether to zero iCounter.
		/// </summary>
		void SendAction(bool bResetCounter)
		{
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				OutMessage msg = CreateMessage(false);
				msg.Write((byte)1);
				msg.Write((int)enCurrentAction);
				msg.Write(sSubAction);
				msg.Write(bResetCounter);
				SendMessage(msg);
			}
		}

		/// <summary>
		/// Entry into Teleport; clients receive the target as instruction 1. iCounter has to
		/// restart at 0 because the Teleport branch keys every step to ticks 1 through 22.
		/// </summary>
		void GoTeleport(Vector2 v2Target)
		{
			v2TeleportTarget = v2Target;
			enCurrentAction = Action.Teleport;
			iCounter = 0;
			Program.game.xSoundSystem.PlayCue("Winter_Teleport", xOwner.xTransform);
			SendClientInstruction(1, v2TeleportTarget.X, v2TeleportTarget.Y);
		}

		#region Update

		/// <summary>
		/// Runs on the server and, through OnClientUpdate, on clients, so each decision that must
		/// happen only once sits behind a network role check, while timers and visuals run
		/// everywhere.
		/// </summary>
		public override void OnUpdate()
		{
			if (!bActive)
			{
				xOwner.xBaseStats.bUntargetable = true;
				return;
			}
			iCounter++;
			iExistCounter++;
			iNextHardUpdate--;

			// The boss can be hit only at full scale, so the shrinking ticks of Teleport and
			// TremorsQuickCast leave it untargetable until the scale is back to exactly 1.
			if (xOwner.xRenderComponent.v2Scale == Vector2.One)
				xOwner.xBaseStats.bUntargetable = false;
			else
				xOwner.xBaseStats.bUntargetable = true;

			if (iPlayIceSpikeShatterIn > 0)
			{
				iPlayIceSpikeShatterIn--;
				if (iPlayIceSpikeShatterIn == 0)
					Program.game.xSoundSystem.PlayInterfaceCue("Winter_GroundSmash_SpikesDisappear");
			}

			// Fallback so that aiming code has a target before the server's first target search
			// runs.
			if (xPlayerLockedOnto == null)
				xPlayerLockedOnto = Program.game.xGameSessionData.xMainCharacter.xEntity;

			// The sigil trails the boss and copies its fade until it is switched to animation 2.
			if (xIceSpikeSigil != null && xIceSpikeSigil.xRenderComponent.AsAnimated().iActiveAnimation != 2)
			{
				xIceSpikeSigil.xRenderComponent.xTransform.v2Pos = xOwner.xTransform.v2Pos;
				xIceSpikeSigil.xRenderComponent.fAlpha = xOwner.xRenderComponent.fAlpha;
			}

			// After the dying animation starts, nothing below runs, including wind spawning and
			// the queue.
			if (bReallyDead)
				return;

			// Persistent winds
			if (enPersistentWind != Action.Chillin && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
			{
				// Wind cadence, server only. A test of counter % N == 1 fires on the first tick
				// after the pattern starts and then every N ticks, e.g. 1, 241 and 481 for side
				// winds. bOnlySpawnWindsOnCommand suppresses those, leaving only the forced spawn
				// that the iSpawnWindsIn countdown raises.
				iPersistentWindCounter++;
				if (iSpawnWindsIn > 0)
				{
					iSpawnWindsIn--;
					if (iSpawnWindsIn == 0)
						bSpawnWindsNextFrame = true;
				}

				if (enPersistentWind == Action._IntervalRandomWindFromRight)
				{
					if ((iPersistentWindCounter % 240 == 1 && !bOnlySpawnWindsOnCommand) || bSpawnWindsNextFrame)
					{
						bSpawnWindsNextFrame = false;
						SpawnSideWind(CAS.DifficultySetting == 0 ? 120 : 80);
					}
				}
				else if (enPersistentWind == Action._IntervalRandomWindFromTop)
				{
					if ((iPersistentWindCounter % 180 == 1 && !bOnlySpawnWindsOnCommand) || bSpawnWindsNextFrame)
					{
						bSpawnWindsNextFrame = false;
						SpawnTopWind(CAS.DifficultySetting == 0 ? 120 : 80, 0);
					}
				}
				else if (enPersistentWind == Action._IntervalRandomWindFromBothSides)
				{
					// In the two-sided pattern, one forced spawn fires both a side wind and a top
					// wind, because bSpawnWindsNextFrame is cleared only after the top check. Top
					// winds here start at lane 4, so their lanes 4 to 9 never share a number with
					// side lanes 0 to 2.
					int iStartup = CAS.DifficultySetting == 0 ? 140 : 100;
					if ((iPersistentWindCounter % 240 == 1 && !bOnlySpawnWindsOnCommand) || bSpawnWindsNextFrame)
					{
						SpawnSideWind(iStartup);
					}
					if ((iPersistentWindCounter % 180 == 1 && !bOnlySpawnWindsOnCommand) || bSpawnWindsNextFrame)
					{
						bSpawnWindsNextFrame = false;
						SpawnTopWind(iStartup, 4);
					}
				}
			}

			// Removal steps i back so that the element shifted into the removed index is not
			// skipped, and dropping the dictionary entry frees that lane for new winds.
			for (int i = 0; i < lxActiveWinds.Count; i++)
			{
				if (lxActiveWinds[i].bToBeDestroyed)
				{
					if (dxiPersistentWindSlots.ContainsKey(lxActiveWinds[i]))
						dxiPersistentWindSlots.Remove(lxActiveWinds[i]);
					lxActiveWinds.RemoveAt(i--);
				}
			}

			// A "Wait" sub-action holds everything below until iCounter reaches zero, then clears
			// itself.
			if (sSubAction == "Wait")
			{
				if (iCounter >= 0)
					sSubAction = "";
				else
					return;
			}

			if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
			{
				// Takes the first PlayerEntity from the target list and skips other actors; if
				// none is found, the previous target stays.
				if (xPlayerLockedOnto == null || bUpdateTarget)
				{
					bUpdateTarget = false;
					List<WorldActor> lxTargets = Program.game._Enemy_GetTargetList(this, true);
					foreach (WorldActor xActor in lxTargets)
					{
						if (xActor is PlayerEntity)
						{
							xPlayerLockedOnto = xActor as PlayerEntity;
							break;
						}
					}
				}
			}

			if (enCurrentAction == Action.Chillin)
			{
				// A negative iCounter is a pending wait.
				if (iCounter < 0)
					return;

				// Only the server builds patterns, and never once Kill has begun. Phase 0 queues a
				// fixed opening sequence, sets phase 1 without reading HP, and delays the first
				// command by 60 ticks.
				if (lenActionQueue.Count == 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
				{
					if (bGonnaDie)
						return;

					if (iPhase == 0)
					{
						FillActionQueue(ActionGroup.EasyHandSeeds);
						lenActionQueue.Add(Action._RandomTeleport);
						lenActionQueue.Add(Action._CheckForNewPhase);
						FillActionQueue(ActionGroup.EasyTremorsAndTeleports);
						lenActionQueue.Add(Action._CheckForNewPhase);
						FillActionQueue(ActionGroup.EasyWindWithTremorsAndHandseeds);
						lenActionQueue.Add(Action._CheckForNewPhase);
						FillActionQueue(ActionGroup.LabyrinthRandom);
						iPhase = 1;
						iCounter = -60;
						return;
					}

					// Later refills read HP first. Phase 1 teleports, runs one of two easy groups
					// chosen at random, then the easy wind group and a labyrinth.
					UpdatePhase();
					List<ActionGroup> lenGroups = new List<ActionGroup>();
					if (iPhase == 1)
					{
						lenGroups.Add(ActionGroup.EasyHandSeeds);
						lenGroups.Add(ActionGroup.EasyTremorsAndTeleports);
						lenActionQueue.Add(Action._RandomTeleport);
						FillActionQueue(lenGroups[CAS.RandomInLogic.Next(lenGroups.Count)]);
						FillActionQueue(ActionGroup.EasyWindWithTremorsAndHandseeds);
						FillActionQueue(ActionGroup.LabyrinthRandom);
					}
					else if (iPhase == 2 || iPhase == 3)
					{
						// Phases 2 and 3 shuffle their three groups by drawing them without
						// replacement and follow each with a phase check, so a drop in HP cuts the
						// rest of the pattern short.
						if (iPhase == 2)
						{
							lenGroups.Add(ActionGroup.TremorFiestaWithoutSeeds);
							lenGroups.Add(ActionGroup.RandomWindWithTremors);
							lenGroups.Add(ActionGroup.RandomWindWithHandSeeds);
						}
						else
						{
							lenGroups.Add(ActionGroup.TremorFiestaWithSeeds);
							lenGroups.Add(ActionGroup.RandomWindWithTremorsPLUSHandSeeds);
							lenGroups.Add(ActionGroup.UltimateWindSolo);
						}
						int iGroupCount = lenGroups.Count;
						for (int i = 0; i < iGroupCount; i++)
						{
							int iRand = CAS.RandomInLogic.Next(lenGroups.Count);
							FillActionQueue(lenGroups[iRand]);
							lenActionQueue.Add(Action._CheckForNewPhase);
							lenGroups.RemoveAt(iRand);
						}
						FillActionQueue(ActionGroup.LabyrinthRandom);
					}
					else
					{
						// Phase 4 is a fixed sequence without phase checks, since there is no
						// higher phase to move to.
						FillActionQueue(ActionGroup.TremorFiestaWithSeeds);
						FillActionQueue(ActionGroup.UltimateWindWithHandSeeds);
						FillActionQueue(ActionGroup.LabyrinthRandom);
						FillActionQueue(ActionGroup.RandomWindWithTremorsPLUSHandSeeds);
						FillActionQueue(ActionGroup.UltimateWindWithTremors);
						FillActionQueue(ActionGroup.LabyrinthRandom);
					}
				}

				// Commands that change no state, such as wind toggles or spike removals, leave the
				// boss in Chillin, so the next command is taken on the following tick; waits
				// instead make iCounter negative.
				if (lenActionQueue.Count > 0)
				{
					Action enAction = lenActionQueue[0];
					enActionFromQueue = enAction;
					lenActionQueue.RemoveAt(0);
					StartQueuedAction(enAction);
				}
			}
			else if (enCurrentAction == Action.CircleAttackBuildup)
			{
				// Buildup lays warning rings from tick 70, one every 5 ticks, with radius 85 + 70
				// × ring, skipping any ring that would pass the farthest corner. At tick 120 ring
				// 10 (radius 785) gets its last chance, then the cast starts with randCircle
				// reseeded, so each thorn ring draws the same gap positions as its marker ring
				// did.
				int iStartAt = 70;
				int iInterval = 5;
				if (iCounter >= iStartAt && iCounter % iInterval == 0)
				{
					int iRing = (iCounter - iStartAt) / iInterval;
					float fRadius = 85 + 70 * iRing;
					if (fRadius < DistanceToFarthestCorner())
						CircleThornSpawn(fRadius, true);
				}
				if (iCounter >= 120)
				{
					ChangeAction(Action.CircleAttackCast);
					randCircle = new System.Random(iCircleRandomSeed);
					xOwner.xRenderComponent.SwitchAnimation(7);
					iCounter = 0;
				}
			}
			else if (enCurrentAction == Action.CircleAttackCast)
			{
				// The cast replays the rings from tick 10 and shakes the camera on the first one.
				// From the left teleport point (113, 189) the farthest corner is about 496 away,
				// so rings 0 to 5 (radius 85 to 435) spawn at ticks 10 to 35, and ring 6 (radius
				// 505) at tick 40 ends the attack and clears the markers. The thorns themselves
				// stay until _RemoveCircleSpikes runs.
				int iStartAt = 10;
				int iInterval = 5;
				if (iCounter >= iStartAt && iCounter % iInterval == 0)
				{
					int iRing = (iCounter - iStartAt) / iInterval;
					if (iRing == 0)
						Program.game.xCamera.SetShake(40);
					float fRadius = 85 + 70 * iRing;
					if (fRadius >= DistanceToFarthestCorner())
					{
						ChangeAction(Action.Chillin);
						iCounter = 0;
						for (int i = 0; i < lxCircleTargetIndicators.Count; i++)
							lxCircleTargetIndicators[i].bToBeDestroyed = true;
					}
					else
					{
						CircleThornSpawn(fRadius, false);
					}
				}
			}
			else if (enCurrentAction == Action.IceSpikeCast)
			{
				// Cast length depends on the queued variant: 20 ticks for the quick cast, 60 (40
				// on higher difficulty) for the normal cast, and 80 (60) for the armageddon. The
				// spikes themselves spawn in the Cast animation event; this branch only times the
				// sigil, the shake and the recovery.
				int iCastTime = 20;
				if (enActionFromQueue == Action.IceSpikeCast)
				{
					iCastTime = 60;
					if (CAS.DifficultySetting > 0)
						iCastTime = 40;
				}
				else if (enActionFromQueue == Action._IceSpikeArmageddonCast)
				{
					iCastTime = 80;
					if (CAS.DifficultySetting > 0)
						iCastTime = 60;
				}

				if (sSubAction != "Recover")
				{
					// The quick cast keeps the sigil that was made or kept when it started, so
					// only the other variants create one on tick 1.
					if (enActionFromQueue != Action._IceSpikeQuickCast && iCounter == 1)
						CreateIceSpikeSigil();
					if (enActionFromQueue == Action._IceSpikeArmageddonCast && iCounter >= iCastTime / 2)
						Program.game.xCamera.SetShake(30);
					if (iCounter >= iCastTime)
					{
						xOwner.xRenderComponent.SwitchAnimation(11);
						sSubAction = "Recover";
						iCounter = 0;
					}
				}
				else if ((enActionFromQueue == Action.IceSpikeCast && iCounter >= iCastTime * 2 + 20)
					|| (enActionFromQueue == Action._IceSpikeQuickCast && iCounter >= 20)
					|| (enActionFromQueue == Action._IceSpikeArmageddonCast && iCounter >= iCastTime * 2 + 20))
				{
					// Recovery lasts twice the cast time plus 20, e.g. 140 ticks after a 60-tick
					// normal cast, but only 20 after a quick cast; the final -20 adds a short idle
					// before the next command.
					xOwner.xRenderComponent.SwitchAnimation(13);
					enCurrentAction = Action.Chillin;
					iCounter = -20;
					sSubAction = "";
				}
			}
			else if (enCurrentAction == Action.TremorsBuildup)
			{
				// Buildup only swaps animations; the move into TremorsCast comes from the Prepare
				// animation event in OnAnimationCallback.
				if (iCounter == 60)
					xOwner.xRenderComponent.SwitchAnimation(16, Animation.CancelOptions.IgnoreIfPlaying);
				if (iCounter == 120)
					xOwner.xRenderComponent.SwitchAnimation(18, Animation.CancelOptions.IgnoreIfPlaying);
			}
			else if (enCurrentAction == Action.TremorsCast)
			{
				UpdateTremorsCast();
			}
			else if (enCurrentAction == Action.TremorsRecovery)
			{
			}
			else if (enCurrentAction == Action.TremorsQuickCast)
			{
				// Hop between fiesta bursts, on the same shrink, move and regrow timeline as
				// Teleport, but with combat colliders left on and an impact sound 8 ticks before
				// the move. No branch here leaves this state; the next burst begins when the
				// Prepare event switches to TremorsCast.
				int iTeleportAt = 15;
				if (iCounter <= 10)
				{
					// The X scale goes from 1 to 0 over ticks 0 to 10 while the white flash rises;
					// tick 5, for example, gives a scale of 0.5 and a WhiteGrade of 0.5.
					xOwner.xRenderComponent.v2Scale = new Vector2(1f - iCounter / 10f, 1f);
					xOwner.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 10);
					xOwner.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = iCounter / 10f;
				}
				if (iCounter == 10)
				{
					TeleportSnowFlakeEffect();
					TeleportSnowFlakeEffect();
				}
				if (iCounter == iTeleportAt - 8)
					Program.game.xSoundSystem.PlayCue("Winter_GroundSmash", v2TeleportTarget);
				if (iCounter == iTeleportAt)
				{
					xOwner.xTransform.v2Pos = v2TeleportTarget;
					xOwner.xRenderComponent.SwitchAnimation(20, Animation.CancelOptions.RestartIfPlaying);
				}
				// Ticks 16 to 21 regrow the scale in fifths, so tick 21 lands on exactly 1 and the
				// boss becomes targetable again.
				if (iCounter >= 16 && iCounter <= 21)
				{
					if (iCounter == 16)
						TeleportSnowFlakeEffect();
					int iStep = iCounter - 16;
					xOwner.xRenderComponent.v2Scale = new Vector2(iStep / 5f, 1f);
					xOwner.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 10);
					xOwner.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 1f - iStep / 5f;
				}
			}
			else if (enCurrentAction == Action.WindCast)
			{
				UpdateWindCast();
			}
			else if (enCurrentAction == Action.MakeFloorIce)
			{
				// At tick 60, frosts the floor with a 26 × 13 grid of frost effects spaced 20 px
				// apart, each switching back after 800 ticks. A slippery surface with its own box
				// collider is added at the same time and dies after the same 800 ticks.
				if (iCounter == 40)
					xOwner.xRenderComponent.SwitchAnimation(7);
				if (iCounter == 60)
				{
					Vector2 v2FrostOrigin = new Vector2(73, 135);
					int iFrostDuration = 800;
					for (int x = 0; x < 26; x++)
					{
						for (int y = 0; y < 13; y++)
						{
							Vector2 v2FrostPos = v2FrostOrigin + new Vector2(x * 20, y * 20);
							Program.game._EntityMaster_AddWatcher(new PeriodicalAnimationSwitch(Program.game._EffectMaster_AddEffect(new SortedAnimated(v2FrostPos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Medium, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated(), 2, iFrostDuration), true);
							Program.game._EntityMaster_AddWatcher(new PeriodicalAnimationSwitch(Program.game._EffectMaster_AddEffect(new SortedAnimated(v2FrostPos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Medium, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated(), 2, iFrostDuration), true);
						}
					}
					SlipperySurface xSurface = (SlipperySurface)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironment.iIDPool++, DynamicEnvironmentCodex.ObjectTypes.SlipperySurface, Vector2.Zero, 0f, 1);
					xSurface.colDebuffCollider = new BoxCollider(new Rectangle(73, 134, 496, 300));
					xSurface.colDebuffCollider.ibitLayers = 1;
					xSurface.iDeath = iFrostDuration;
				}
				if (iCounter == 100)
					xOwner.xRenderComponent.SwitchAnimation(8);
				if (iCounter == 140)
				{
					enCurrentAction = Action.Chillin;
					iCounter = 0;
				}
			}
			else if (enCurrentAction == Action.Teleport)
			{
				// Full teleport: combat colliders go off at tick 1, the scale shrinks over ticks 0
				// to 10, the position jumps at tick 15, the scale regrows over ticks 16 to 21, and
				// at tick 22 the colliders return and the boss goes idle. Since OnUpdate makes the
				// boss untargetable whenever its scale differs from 1, it cannot be hit during the
				// hop.
				int iTeleportAt = 15;
				if (iCounter == 1)
					xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
				if (iCounter <= 10)
				{
					xOwner.xRenderComponent.v2Scale = new Vector2(1f - iCounter / 10f, 1f);
					xOwner.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 10);
					xOwner.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = iCounter / 10f;
				}
				if (iCounter == 10)
				{
					TeleportSnowFlakeEffect();
					TeleportSnowFlakeEffect();
				}
				if (iCounter == iTeleportAt)
					xOwner.xTransform.v2Pos = v2TeleportTarget;
				if (iCounter >= 16 && iCounter <= 21)
				{
					if (iCounter == 16)
						TeleportSnowFlakeEffect();
					int iStep = iCounter - 16;
					xOwner.xRenderComponent.v2Scale = new Vector2(iStep / 5f, 1f);
					xOwner.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 10);
					xOwner.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 1f - iStep / 5f;
				}
				if (iCounter == 22)
				{
					enCurrentAction = Action.Chillin;
					iCounter = 0;
					xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
				}
			}
			else if (enCurrentAction == Action.WaitingForDefeatedEnemies)
			{
				// Resumes once the active enemy list holds a single entry.
				if (Program.game.xEntityMaster.lxActiveEnemies.Count == 1)
				{
					enCurrentAction = Action.Chillin;
					iCounter = 0;
				}
			}
		}

		/// <summary>
		/// Turns one queued command into action. Attack commands set enCurrentAction, zero
		/// iCounter, reserve any ID blocks and seeds, and inform clients through
		/// SendClientInstruction; the rest are instant toggles or waits that leave the state alone.
		/// </summary>
		void StartQueuedAction(Action enAction)
		{
			if (enAction == Action._RandomTeleport)
			{
				GoTeleport(Utility.RandomizePositionInsideRectangle(new Rectangle(85, 151, 460, 90), CAS.RandomInLogic));
			}
			else if (enAction == Action._RandomTopTeleport)
			{
				GoTeleport(Utility.RandomizePositionInsideRectangle(new Rectangle(85, 147, 460, 25), CAS.RandomInLogic));
			}
			else if (enAction == Action._LeftTeleport)
			{
				GoTeleport(new Vector2(113, 189));
			}
			else if (enAction == Action._RightTeleport)
			{
				GoTeleport(new Vector2(526, 189));
			}
			else if (enAction == Action._TopTeleport)
			{
				GoTeleport(new Vector2(323, 165));
			}
			else if (enAction == Action._OutsideTeleport)
			{
				GoTeleport(new Vector2(320, -50));
			}
			else if (enAction == Action._MidTeleportBeforeDeath)
			{
				// The death teleport sets the state directly, without GoTeleport's sound or
				// network instruction, because every machine runs the death queue itself.
				enCurrentAction = Action.Teleport;
				v2TeleportTarget = new Vector2(325, 205);
				iCounter = 0;
			}
			else if (enAction == Action._PlayDyingAnimation)
			{
				// Animation 111 together with bReallyDead ends all further AI updates.
				enCurrentAction = Action.Chillin;
				xOwner.xRenderComponent.SwitchAnimation(111);
				bReallyDead = true;
				iCounter = 0;
			}
			else if (enAction == Action.TremorSingleCast || enAction == Action._TremorSingleCast_WithFistSeeds || enAction == Action._TremorSingleCast_StayUp)
			{
				// A single tremor reserves 400 environment IDs and 15 spell IDs, and seeds both
				// tremor generators from one logic draw, so clients given the same values through
				// instruction 10 build identical bursts. TremorSingleCast has no branch in
				// OnUpdate; the Prepare animation event moves it on.
				enCurrentAction = Action.TremorSingleCast;
				iCounter = 0;
				iTremorsDone = 0;
				xOwner.xRenderComponent.SwitchAnimation(21);
				iTremorDynamicEnvironmentPool = DynamicEnvironment.iIDPool;
				DynamicEnvironment.iIDPool += 400;
				iTremorSpellIDPool = ISpellInstance.iIDPool;
				ISpellInstance.iIDPool += 15;
				iTremorsRandomSeed = CAS.RandomInLogic.Next(1000);
				randTremors = new System.Random(iTremorsRandomSeed);
				randTremors_Mirror = new System.Random(iTremorsRandomSeed);
				if (enAction == Action._TremorSingleCast_StayUp)
					sSubAction = "StayUp";
				if (enAction == Action._TremorSingleCast_WithFistSeeds)
					CreateIceSpikeSigil();
				SendClientInstruction(10, iTremorDynamicEnvironmentPool, (int)enAction, iTremorsRandomSeed, iTremorSpellIDPool);
			}
			else if (enAction == Action._TremorFiesta || enAction == Action._TremorFiesta_WithFistSeeds)
			{
				// A fiesta reserves a larger block, 2000 environment IDs and 100 spell IDs, for
				// its chained bursts, refills the cell list, and forces "StayUp" so that spikes
				// get the long 800-tick lifetime.
				enCurrentAction = Action.TremorsBuildup;
				iCounter = 0;
				iTremorsDone = 0;
				iTremorDynamicEnvironmentPool = DynamicEnvironment.iIDPool;
				DynamicEnvironment.iIDPool += 2000;
				iTremorSpellIDPool = ISpellInstance.iIDPool;
				ISpellInstance.iIDPool += 100;
				iTremorsRandomSeed = CAS.RandomInLogic.Next(1000);
				randTremors = new System.Random(iTremorsRandomSeed);
				randTremors_Mirror = new System.Random(iTremorsRandomSeed);
				sSubAction = "StayUp";
				lrecTremorTargetsLeft.Clear();
				for (int i = 0; i < lrecSourceTremorTargets.Count; i++)
					lrecTremorTargetsLeft.Add(lrecSourceTremorTargets[i]);
				xOwner.xRenderComponent.SwitchAnimation(14);
				if (enAction == Action._TremorFiesta_WithFistSeeds)
					CreateIceSpikeSigil();
				SendClientInstruction(11, iTremorDynamicEnvironmentPool, (int)enAction, iTremorsRandomSeed, iTremorSpellIDPool);
			}
			else if (enAction == Action._TremorFiesta_Recover)
			{
				// The -80 gives an 80-tick idle after the fiesta's closing animation.
				enCurrentAction = Action.Chillin;
				iCounter = -80;
				xOwner.xRenderComponent.SwitchAnimation(19);
				SendClientInstruction(12);
			}
			else if (enAction == Action._LeftWind)
			{
				// Wind casts: direction 6 spawns from the side and 4 from the top, the string
				// picks a pattern in UpdateWindCast, and null leaves sSubAction as it is.
				StartWindCast(null, 6);
			}
			else if (enAction == Action._TopWind)
			{
				StartWindCast(null, 4);
			}
			else if (enAction == Action._TopMasterWind)
			{
				StartWindCast("TopMaster", 6);
			}
			else if (enAction == Action._LeftMasterWind)
			{
				StartWindCast("LeftMaster", 4);
			}
			else if (enAction == Action._RightMasterWind)
			{
				StartWindCast("RightMaster", 4);
			}
			else if (enAction == Action._IntervalRandomWindFromRight)
			{
				StartWindCast("Interval", 6);
			}
			else if (enAction == Action._IntervalRandomWindFromTop)
			{
				StartWindCast("Interval", 4);
			}
			else if (enAction == Action._IntervalRandomWindFromBothSides)
			{
				StartWindCast("Interval", 4);
			}
			else if (enAction == Action._WindManualSpawnON)
			{
				bOnlySpawnWindsOnCommand = true;
			}
			else if (enAction == Action._WindManualSpawnOFF)
			{
				bOnlySpawnWindsOnCommand = false;
			}
			else if (enAction == Action._ForceWindSpawn)
			{
				bSpawnWindsNextFrame = true;
			}
			else if (enAction == Action._TurnOffWind)
			{
				// The lists are not edited here; OnUpdate prunes them once the winds report
				// bToBeDestroyed, and clearing enPersistentWind stops the interval spawner.
				for (int i = 0; i < lxActiveWinds.Count; i++)
					lxActiveWinds[i].ForceDestroy();
				enPersistentWind = Action.Chillin;
			}
			else if (enAction == Action.IceSpikeCast || enAction == Action._IceSpikeQuickCast || enAction == Action._IceSpikeArmageddonCast)
			{
				// All three ice spike variants share the IceSpikeCast state and are told apart
				// through enActionFromQueue. Three spell IDs are reserved per cast, enough for one
				// seed plus the two extras on higher difficulty, and 60 for the armageddon, which
				// spawns up to 50 seeds.
				enCurrentAction = Action.IceSpikeCast;
				iCounter = 0;
				if (enAction == Action._IceSpikeQuickCast && xIceSpikeSigil == null)
					CreateIceSpikeSigil();
				xOwner.xRenderComponent.SwitchAnimation(9);
				iIceSpikeSpellIDPool = ISpellInstance.iIDPool;
				if (enAction != Action._IceSpikeArmageddonCast)
					ISpellInstance.iIDPool += 3;
				else
					ISpellInstance.iIDPool += 60;
				iCircleRandomSeed = CAS.RandomInLogic.Next(1000);
				// xPlayerLockedOnto must be a PlayerEntity here; its player number tells clients
				// whom to aim at.
				SendClientInstruction(3, (xPlayerLockedOnto as PlayerEntity).byPlayerNumberOnServer, iCircleRandomSeed, (int)enAction, iIceSpikeSpellIDPool);
			}
			else if (enAction == Action._CircleSpikes)
			{
				// The circle attack seeds randCircle from one logic draw and sends the seed as
				// instruction 2, so clients draw the same gaps.
				enCurrentAction = Action.CircleAttackBuildup;
				iCounter = 0;
				iCircleRandomSeed = CAS.RandomInLogic.Next(1000);
				randCircle = new System.Random(iCircleRandomSeed);
				xOwner.xRenderComponent.SwitchAnimation(5);
				SendClientInstruction(2, iCircleRandomSeed);
			}
			else if (enAction == Action._CircleSpikeRecover)
			{
				enCurrentAction = Action.Chillin;
				iCounter = -40;
				xOwner.xRenderComponent.SwitchAnimation(8);
				SendClientInstruction(4);
			}
			else if (enAction == Action._RemoveCircleSpikes)
			{
				// The shatter sound plays only when there was something to remove, and any pending
				// delayed shatter is cancelled so that it does not play a second time.
				if (lxCircleThorns.Count > 0)
					Program.game.xSoundSystem.PlayInterfaceCue("Winter_GroundSmash_SpikesDisappear");
				for (int i = 0; i < lxCircleThorns.Count; i++)
					lxCircleThorns[i].Destroy();
				lxCircleThorns.Clear();
				iPlayIceSpikeShatterIn = 0;
				SendClientInstruction(5);
			}
			else if (enAction == Action._RemoveALLSpikes)
			{
				bool bRemovedAny = false;
				// Sweeps every ice thorn of both types in the level, including tremor spikes, not
				// just those held in lxCircleThorns.
				foreach (DynamicEnvironment dyn in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
				{
					if (dyn.enType == DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_IceMice || dyn.enType == DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_IceMice_NoCollider)
					{
						(dyn as DamagingCrateArchetype).Destroy();
						bRemovedAny = true;
					}
				}
				lxCircleThorns.Clear();
				if (bRemovedAny)
					Program.game.xSoundSystem.PlayInterfaceCue("Winter_GroundSmash_SpikesDisappear");
				iPlayIceSpikeShatterIn = 0;
				SendClientInstruction(6);
			}
			else if (enAction == Action._RemoveIceSpikeSigil)
			{
				if (xIceSpikeSigil != null)
				{
					xIceSpikeSigil.xRenderComponent.AsAnimated().SwitchAnimation(2);
					xIceSpikeSigil = null;
				}
				SendClientInstruction(7);
			}
			else if (enAction == Action._KnightTime || enAction == Action._KnightTime_NearPlayer)
			{
				// Adds the boss to the recall list; the knight is spawned later in Recall, which
				// reads enActionFromQueue to pick the spot.
				Program.game.xEntityMaster.lxToRecall.Add(xOwner);
			}
			else if (enAction == Action._WaitUntilKnightsDefeated)
			{
				enCurrentAction = Action.WaitingForDefeatedEnemies;
				iCounter = 0;
			}
			else if (enAction == Action._WaitShort)
			{
				// Waits are measured in ticks and are shorter on higher difficulty: short is
				// 30/20, medium 60/40 and long 120/80.
				iCounter = CAS.DifficultySetting == 0 ? -30 : -20;
			}
			else if (enAction == Action._WaitMedium)
			{
				iCounter = CAS.DifficultySetting == 0 ? -60 : -40;
			}
			else if (enAction == Action._WaitLong)
			{
				iCounter = CAS.DifficultySetting == 0 ? -120 : -80;
			}
			else if (enAction == Action._CheckForNewPhase)
			{
				// Clearing the queue on a phase change makes the next Chillin tick build the new
				// phase's pattern.
				int iOldPhase = iPhase;
				UpdatePhase();
				if (iOldPhase != iPhase)
					lenActionQueue.Clear();
			}
		}

		/// <summary>
		/// Animation 38 is used for side winds and 36 for top winds, and the active animation is
		/// forwarded to clients as instruction 15.
		/// </summary>
		void StartWindCast(string sNewSubAction, int iDirection)
		{
			enCurrentAction = Action.WindCast;
			iCounter = 0;
			if (sNewSubAction != null)
				sSubAction = sNewSubAction;
			iWindDirection = iDirection;
			xOwner.xRenderComponent.SwitchAnimation((ushort)(iDirection == 6 ? 38 : 36));
			SendClientInstruction(15, xOwner.xRenderComponent.iActiveAnimation);
		}

		/// <summary>
		/// Runs one tremor burst per pass through TremorsCast: spikes appear at ticks 1 and 5,
		/// tremor spells at iTremorSpawnAt, and at iTremorEndAt the burst either ends the action or
		/// chains into TremorsQuickCast for the next burst.
		/// </summary>
		void UpdateTremorsCast()
		{
			// While the first burst runs, the snapshot follows iExistCounter, so its spikes get
			// the full lifetime. From the second burst on, the lifetime shrinks by the ticks
			// elapsed since then: a burst 120 ticks later gives 300 − 120 = 180, or 800 − 120 =
			// 680 under "StayUp".
			if (iTremorsDone == 0)
				iExistCounterAtTremorStart = iExistCounter;
			int iSpikesLiveFor = 300 - (iExistCounter - iExistCounterAtTremorStart);
			if (sSubAction == "Single")
			{
				// A lone tremor keeps its spikes a fifth as long, 60 ticks, and arms the shatter
				// sound 7 ticks before they vanish.
				iSpikesLiveFor /= 5;
				iPlayIceSpikeShatterIn = iSpikesLiveFor - 7;
			}
			if (sSubAction == "StayUp")
				iSpikesLiveFor = 800 - (iExistCounter - iExistCounterAtTremorStart);

			Vector2 v2SpikeOffset = new Vector2(-5, 10);
			int iTremorSpawnAt = 40;
			int iTremorEndAt = 70;
			if (CAS.DifficultySetting > 0)
			{
				iTremorSpawnAt = 30;
				iTremorEndAt = 40;
			}

			// Drops the cell the boss now stands in, so the next hop cannot land there.
			for (int i = 0; i < lrecTremorTargetsLeft.Count; i++)
			{
				if (lrecTremorTargetsLeft[i].Contains(Utility.Vector2ToPoint(xOwner.xTransform.v2Pos)))
				{
					lrecTremorTargetsLeft.RemoveAt(i);
					break;
				}
			}

			// True only for fiesta bursts still under the limit of 4, or 5 on higher difficulty.
			bool bMoreTremors = enActionFromQueue != Action.TremorSingleCast && enActionFromQueue != Action._TremorSingleCast_WithFistSeeds && enActionFromQueue != Action._TremorSingleCast_StayUp && sSubAction != "Single" && iTremorsDone < (CAS.DifficultySetting == 0 ? 4 : 5);

			// Spike creation is wrapped by clearing bClientCreationEnabled and restoring it
			// afterwards; each machine creates these spikes itself from the shared ID pool, with
			// networking turned off on each spike.
			DynamicEnvironmentCodex.bClientCreationEnabled = false;
			if (iCounter == 1)
			{
				// The server picks the next hop at tick 1, preferring cells that no player stands
				// in and falling back to all remaining cells if every one holds a player. The
				// chosen cell is removed, and a random point inside it becomes the target.
				if (bMoreTremors && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
				{
					List<Rectangle> lrecFreeTargets = new List<Rectangle>();
					for (int i = 0; i < lrecTremorTargetsLeft.Count; i++)
					{
						bool bFree = true;
						foreach (PlayerView xView in Program.game.dixPlayers.Values)
						{
							if (lrecTremorTargetsLeft[i].Contains(Utility.Vector2ToPoint(xView.xEntity.xTransform.v2Pos)))
								bFree = false;
						}
						if (bFree)
							lrecFreeTargets.Add(lrecTremorTargetsLeft[i]);
					}
					if (lrecFreeTargets.Count == 0)
						lrecFreeTargets = lrecTremorTargetsLeft;
					Rectangle recTarget = lrecFreeTargets[CAS.RandomInLogic.Next(lrecFreeTargets.Count)];
					for (int i = 0; i < lrecTremorTargetsLeft.Count; i++)
					{
						if (lrecTremorTargetsLeft[i] == recTarget)
						{
							lrecTremorTargetsLeft.RemoveAt(i);
							break;
						}
					}
					v2TeleportTarget = Utility.RandomizePositionInsideRectangle(recTarget, CAS.RandomInLogic);
				}
				Program.game.xCamera.SetShake(30);
				for (int i = 0; i < lv2TremorDirections.Count; i++)
				{
					// Spikes ring the boss at 15 px on tick 1 and at 24 px on tick 5, one per
					// direction, shifted by v2SpikeOffset.
					SpawnTremorSpike(lv2TremorDirections[i] * 15f + xOwner.xTransform.v2Pos + v2SpikeOffset, iSpikesLiveFor);
				}
			}
			if (iCounter == 5)
			{
				for (int i = 0; i < lv2TremorDirections.Count; i++)
				{
					SpawnTremorSpike(lv2TremorDirections[i] * 24f + xOwner.xTransform.v2Pos + v2SpikeOffset, iSpikesLiveFor);
				}
			}
			DynamicEnvironmentCodex.bClientCreationEnabled = true;

			// Each direction gets a tremor spell 29 px out with its own seed and a 60-ID slice of
			// the environment pool for the spikes it lays, so five directions take 300 IDs. The
			// server sends the next hop target at the same moment as instruction 14.
			if (iCounter == iTremorSpawnAt)
			{
				for (int i = 0; i < lv2TremorDirections.Count; i++)
				{
					Vector2 v2TremorPos = xOwner.xTransform.v2Pos + lv2TremorDirections[i] * 29f + v2SpikeOffset;
					_EnemySpells_WinterElderIceTremor xTremor = (_EnemySpells_WinterElderIceTremor)Program.game._EntityMaster_AddSpellInstance(iTremorSpellIDPool++, SpellCodex.SpellTypes.WinterBoss_IceTremor, xOwner, v2TremorPos, false);
					xTremor.iRandSeed = randTremors.Next(1000);
					xTremor.iDynamicIDPool = iTremorDynamicEnvironmentPool;
					iTremorDynamicEnvironmentPool += 60;
					xTremor.v2Dir = lv2TremorDirections[i];
					xTremor.fSpeed = 8f;
					xTremor.iSpikeBaseDamage = xOwner.xBaseStats.iATK + 40 + CAS.DifficultySetting * 15;
					xTremor.fSpawnOffsetMax = 16f;
					xTremor.iSpikesLiveFor = iSpikesLiveFor;
				}
				if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
					SendClientInstruction(14, v2TeleportTarget.X, v2TeleportTarget.Y);
			}

			// At the end of a burst the directions are cleared for the next Prepare event, and one
			// of three outcomes follows.
			if (iCounter >= iTremorEndAt)
			{
				iTremorsDone++;
				iCounter = 0;
				lv2TremorDirections.Clear();
				// A single cast idles for 80 ticks and schedules a forced wind 50 ticks later
				// while side winds blow, or 30 ticks later otherwise.
				if (enActionFromQueue == Action.TremorSingleCast || enActionFromQueue == Action._TremorSingleCast_WithFistSeeds || enActionFromQueue == Action._TremorSingleCast_StayUp)
				{
					enCurrentAction = Action.Chillin;
					iCounter = -80;
					xOwner.xRenderComponent.SwitchAnimation(19);
					if (xIceSpikeSigil != null)
						xIceSpikeSigil.xRenderComponent.AsAnimated().SwitchAnimation(2);
					if (enPersistentWind == Action._IntervalRandomWindFromRight)
						iSpawnWindsIn = 50;
					else
						iSpawnWindsIn = 30;
				}
				else if (sSubAction != "Single" && iTremorsDone < (CAS.DifficultySetting == 0 ? 4 : 5))
				{
					// Clients wait for the server's next teleport target
					if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || bClientReceivedNextTremorTeleportTarget)
					{
						// iCounter was zeroed above, so the quick-cast timeline starts from 0.
						enCurrentAction = Action.TremorsQuickCast;
						bClientReceivedNextTremorTeleportTarget = false;
					}
				}
				else
				{
					// After the last fiesta burst the boss idles, dismisses the sigil and
					// schedules a forced wind as single casts do; the closing animation comes
					// later, from _TremorFiesta_Recover.
					sSubAction = "";
					enCurrentAction = Action.Chillin;
					iCounter = 0;
					if (enPersistentWind == Action._IntervalRandomWindFromRight)
						iSpawnWindsIn = 50;
					else
						iSpawnWindsIn = 30;
					if (xIceSpikeSigil != null)
						xIceSpikeSigil.xRenderComponent.AsAnimated().SwitchAnimation(2);
				}
			}
		}

		/// <summary>
		/// Spikes take an explicit ID from the tremor pool and are set to update on clients, so
		/// each machine runs its own matching copy; iDestroyAt receives the lifetime worked out in
		/// UpdateTremorsCast.
		/// </summary>
		void SpawnTremorSpike(Vector2 v2Pos, int iLiveFor)
		{
			DamagingCrateArchetype xSpike = Program.game._EntityMaster_AddDynamicEnvironment(iTremorDynamicEnvironmentPool++, DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_IceMice_NoCollider, v2Pos, 0f, 1) as DamagingCrateArchetype;
			xSpike.DisableNetwork();
			xSpike.bRunRegularUpdateOnClient = true;
			xSpike.iDestroyAt = iLiveFor;
			xSpike.xAttackPhase.xStats.iBaseDamage = 40 + CAS.DifficultySetting * 15;
		}

		/// <summary>
		/// With no sub-action, one volley fires at tick 90: three side walls 90 px apart or six top
		/// walls 90 px apart, each with 60 ticks of startup and a duration of 300.
		/// </summary>
		void UpdateWindCast()
		{
			if (sSubAction == "")
			{
				if (iCounter == 90)
				{
					if (iWindDirection == 6)
					{
						Vector2 v2Direction = Utility.Normalize(new Vector2(-1, 0));
						for (int i = 0; i < 3; i++)
						{
							SpawnWind(new Vector2(601, 120 + 90 * i), v2Direction, 40f, 60, 300);
						}
					}
					else if (iWindDirection == 4)
					{
						Vector2 v2Direction = Utility.Normalize(new Vector2(0, 1));
						for (int i = 0; i < 6; i++)
						{
							SpawnWind(new Vector2(80 + 90 * i, 28), v2Direction, 40f, 60, 300);
						}
					}
				}
			}
			else if (sSubAction == "TopMaster")
			{
				// TopMaster fires a wave every 20 ticks from tick 50, since (iCounter − 10) % 20
				// == 0 holds at 50, 70, 90, 110 and 130, each wall 40 px lower than the one
				// before; tick 150 yields wave 5 and ends the cast.
				Vector2 v2Direction = Utility.Normalize(new Vector2(-1, 0));
				if (iCounter >= 50 && (iCounter - 10) % 20 == 0)
				{
					int iWave = (iCounter - 50) / 20;
					if (iWave < 5)
					{
						_EnemySpells_WinterElderIceWind xWind = SpawnWind(new Vector2(601, 120 + 40 * iWave), v2Direction, 40f, 85, 150);
						xWind.xAttackPhase.xStats.fStrengthVersusShields = 1.5f;
					}
					else
					{
						enCurrentAction = Action.Chillin;
						iCounter = 0;
					}
				}
			}
			else if (sSubAction == "LeftMaster" || sSubAction == "RightMaster")
			{
				// Left and right master patterns place eight walls 60 px apart, from x 60
				// rightward or from x 560 leftward, at ticks 50 to 190, and end at tick 210.
				// Earlier walls last longer: wave 0 lasts 120 + 80 = 200 ticks, wave 4 lasts 160
				// and wave 7 lasts 130.
				Vector2 v2Direction = Utility.Normalize(new Vector2(0, 1));
				int iDuration = 120;
				if (iCounter >= 50 && (iCounter - 10) % 20 == 0)
				{
					int iWave = (iCounter - 50) / 20;
					if (iWave < 8)
					{
						float fX = sSubAction == "LeftMaster" ? 60 + 60 * iWave : 560 - 60 * iWave;
						_EnemySpells_WinterElderIceWind xWind = SpawnWind(new Vector2(fX, 30), v2Direction, 60f, 85, iDuration);
						int iExtraDuration = (int)(80f * (1f - iWave / 8f));
						xWind.iDuration = iDuration + iExtraDuration;
						xWind.xAttackPhase.xStats.fStrengthVersusShields = 1.5f;
					}
					else
					{
						enCurrentAction = Action.Chillin;
						iCounter = 0;
					}
				}
			}
			else if (enActionFromQueue == Action._IntervalRandomWindFromRight || enActionFromQueue == Action._IntervalRandomWindFromTop || enActionFromQueue == Action._IntervalRandomWindFromBothSides)
			{
				// Interval patterns reach this branch because their sub-action is "Interval".
				// After 90 ticks the pattern is handed to the persistent spawner in OnUpdate,
				// which keeps spawning while the queue moves on.
				if (iCounter == 90)
				{
					enPersistentWind = enActionFromQueue;
					iPersistentWindCounter = 0;
					enCurrentAction = Action.Chillin;
					iCounter = 0;
				}
			}
		}

		/// <summary>
		/// Spawns one 900-tick wind from the right into a random free lane out of three. Lane 2,
		/// for example, starts at (595, 337) and is 95 wide, since the outer lanes shift 10 px
		/// outward and widen by 20. Picking an outer lane frees the middle lane if it is taken, and
		/// picking the middle lane frees one outer lane at random when both are taken.
		/// </summary>
		void SpawnSideWind(int iStartup)
		{
			List<int> liFreeSlots = new List<int>() { 0, 1, 2 };
			float fWidth = 75f;
			Vector2 v2Direction = Utility.Normalize(new Vector2(-1, 0));
			int iDuration = 900;
			foreach (int iUsedSlot in dxiPersistentWindSlots.Values)
				liFreeSlots.Remove(iUsedSlot);
			// The random index assumes that at least one lane is free.
			int iSlot = liFreeSlots[CAS.RandomInLogic.Next(liFreeSlots.Count)];
			Vector2 v2Origin = new Vector2(595, 177 + fWidth * iSlot);
			if (iSlot == 0)
			{
				v2Origin += new Vector2(0, -10);
				fWidth += 20;
				if (!liFreeSlots.Contains(1))
					DestroyWindsInSlot(1);
			}
			else if (iSlot == 1)
			{
				if (!liFreeSlots.Contains(0) && !liFreeSlots.Contains(2))
					DestroyWindsInSlot(CAS.RandomInLogic.Next(2) == 0 ? 0 : 2);
			}
			else if (iSlot == 2)
			{
				v2Origin += new Vector2(0, 10);
				fWidth += 20;
				if (!liFreeSlots.Contains(1))
					DestroyWindsInSlot(1);
			}
			_EnemySpells_WinterElderIceWind xWind = SpawnWind(v2Origin, v2Direction, fWidth, iStartup, iDuration);
			dxiPersistentWindSlots[xWind] = iSlot;
		}

		/// <summary>
		/// Top version with six 90-wide columns starting at x 94, so column 3 starts at (364, 26);
		/// iFirstSlot offsets the lane numbers so they can coexist with the side lanes. Edge
		/// columns free their one neighbour when it is taken, and inner columns free one of two
		/// only when both are taken.
		/// </summary>
		void SpawnTopWind(int iStartup, int iFirstSlot)
		{
			List<int> liFreeSlots = new List<int>();
			for (int i = 0; i < 6; i++)
				liFreeSlots.Add(iFirstSlot + i);
			float fWidth = 90f;
			Vector2 v2Direction = Utility.Normalize(new Vector2(0, 1));
			int iDuration = 900;
			foreach (int iUsedSlot in dxiPersistentWindSlots.Values)
				liFreeSlots.Remove(iUsedSlot);
			int iSlot = liFreeSlots[CAS.RandomInLogic.Next(liFreeSlots.Count)];
			int iColumn = iSlot - iFirstSlot;
			if (iColumn == 0)
			{
				if (!liFreeSlots.Contains(iSlot + 1))
					DestroyWindsInSlot(iSlot + 1);
			}
			else if (iColumn >= 1 && iColumn <= 4)
			{
				if (!liFreeSlots.Contains(iSlot - 1) && !liFreeSlots.Contains(iSlot + 1))
					DestroyWindsInSlot(CAS.RandomInLogic.Next(2) == 0 ? iSlot - 1 : iSlot + 1);
			}
			else if (iColumn == 5 && !liFreeSlots.Contains(iSlot - 1))
			{
				DestroyWindsInSlot(iSlot - 1);
			}
			Vector2 v2Origin = new Vector2(94 + fWidth * iColumn, 26);
			_EnemySpells_WinterElderIceWind xWind = SpawnWind(v2Origin, v2Direction, fWidth, iStartup, iDuration);
			dxiPersistentWindSlots[xWind] = iSlot;
		}

		/// <summary>
		/// Entries stay in the dictionary here, so the foreach never sees it change; OnUpdate
		/// removes them once each wind reports bToBeDestroyed.
		/// </summary>
		void DestroyWindsInSlot(int iSlot)
		{
			foreach (KeyValuePair<_EnemySpells_WinterElderIceWind, int> kvp in dxiPersistentWindSlots)
			{
				if (kvp.Value == iSlot)
					kvp.Key.ForceDestroy();
			}
		}

		/// <summary>
		/// The wind is owned by a fresh EntityShell rather than the boss, and its shape values go
		/// both into the spawn arguments and onto its fields. It hits players without triggering
		/// their invincibility, uses flat armour penetration and deals 14 + 8 × difficulty; it is
		/// tracked in lxActiveWinds for pruning.
		/// </summary>
		_EnemySpells_WinterElderIceWind SpawnWind(Vector2 v2Origin, Vector2 v2Direction, float fWidth, int iStartup, int iDuration)
		{
			_EnemySpells_WinterElderIceWind xWind = (_EnemySpells_WinterElderIceWind)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.WinterBoss_IceWind, new EntityShell(), v2Origin, true, v2Origin.X, v2Origin.Y, v2Direction.X, v2Direction.Y, fWidth, iStartup, iDuration);
			xWind.iDuration = iDuration;
			xWind.v2OriginPoint = v2Origin;
			xWind.iStartup = iStartup;
			xWind.fWidth = fWidth;
			xWind.v2Direction = v2Direction;
			xWind.xAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
			xWind.xAttackPhase.xStats.bDontTriggerPlayerInvincibility = true;
			xWind.xAttackPhase.xStats.bFlatArmorPenetration = true;
			xWind.xAttackPhase.xStats.iBreakingPower = -1;
			xWind.xAttackPhase.xStats.iBaseDamage = 14 + CAS.DifficultySetting * 8;
			xWind.xAttackPhase.xStats.v2AttackDirectionOverride = v2Direction;
			lxActiveWinds.Add(xWind);
			return xWind;
		}

		#endregion

		#region Network

		/// <summary>
		/// Clients run the full update, and the role checks inside OnUpdate keep server-only work
		/// off them.
		/// </summary>
		public override void OnClientUpdate()
		{
			OnUpdate();
		}

		public override void PlayerRemovedFromPlay(WorldActor xActor)
		{
        }

		/// <summary>
		/// Unshielded hits spawn a hit spark at the impact point when effects are on, raised by the
		/// boss's virtual height and drawn 10 px higher.
		/// </summary>
		public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
		{
			if (xAtColData.bShielded == false && Program.game.bEffectsOn)
			{
				IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
				xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
				xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
			}
		}
		
		/// <summary>
		/// Client side of SendClientInstruction, where each ID replays a server action with the
		/// values the server sent. The IDs are 0 Kill, 1 teleport, 2 circle attack, 3 ice spike, 4
		/// circle recovery, 5 and 6 spike removal, 7 sigil removal, 8 bug net, 10 and 11 tremors,
		/// 12 fiesta end, 13 one fist seed, 14 the next hop target and 15 an animation. Parameters
		/// arrive as floats, so IDs, seeds and actions are cast back to integers.
		/// </summary>
		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			if (byInstructionID == 0)
			{
				Kill(new Vector2(afParams[0], afParams[1]));
			}
			else if (byInstructionID == 1)
			{
                GoTeleport(new Vector2(afParams[0], afParams[1]));
			}
			else if (byInstructionID == 2) // Circle attack
			{
				iCircleRandomSeed = (int)afParams[0];
				randCircle = new System.Random(iCircleRandomSeed);
				enCurrentAction = Action.CircleAttackBuildup;
				iCounter = 0;
				xOwner.xRenderComponent.SwitchAnimation(5, Animation.CancelOptions.RestartIfPlaying);
			}
			else if (byInstructionID == 3) // Ice spike attack
			{
                // Clients aim at the player the server chose and reuse its seed and spell ID
                // block, so their spikes match.
                byte byPlayerNumberLockedOnto = (byte)afParams[0];
                xPlayerLockedOnto = Program.game._Player_GetPlayerViewByNumber(byPlayerNumberLockedOnto, true).xEntity;
				iCircleRandomSeed = (int)afParams[1];
				Action enSubAction = (Action)(int)afParams[2];
                iIceSpikeSpellIDPool = (ushort)afParams[3];

				enActionFromQueue = enSubAction;

				enCurrentAction = Action.IceSpikeCast;
				iCounter = 0;
				if (enSubAction == Action._IceSpikeQuickCast)
				{
					if (xIceSpikeSigil == null)
						CreateIceSpikeSigil();
				}
				xOwner.xRenderComponent.SwitchAnimation(9, Animation.CancelOptions.RestartIfPlaying);
			}
			else if (byInstructionID == 4) // Stop spikes
			{
				enCurrentAction = Action.Chillin;
				iCounter = -40;
				xOwner.xRenderComponent.SwitchAnimation(8, Animation.CancelOptions.RestartIfPlaying);
			}
			else if (byInstructionID == 5) // remove circle spikes
			{
				for (int i = 0; i < lxCircleThorns.Count; i++)
				{
					lxCircleThorns[i].Destroy();
				}
				Program.game.xSoundSystem.PlayInterfaceCue("Winter_GroundSmash_SpikesDisappear");
				iPlayIceSpikeShatterIn = 0;
				lxCircleThorns.Clear();
			}
			else if (byInstructionID == 6) // remove all spikes
			{

                foreach (DynamicEnvironment dyn in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
					if (dyn.enType == DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_IceMice || dyn.enType == DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_IceMice_NoCollider)
						(dyn as DamagingCrateArchetype).Destroy();
				Program.game.xSoundSystem.PlayInterfaceCue("Winter_GroundSmash_SpikesDisappear");
				iPlayIceSpikeShatterIn = 0;

				lxCircleThorns.Clear();
			}
			else if (byInstructionID == 7) // Remove ice spike sigil
			{
				if (xIceSpikeSigil != null)
				{
					xIceSpikeSigil.xRenderComponent.AsAnimated().SwitchAnimation(2);
					xIceSpikeSigil = null;
				}
			}
			else if (byInstructionID == 8) // BugNetHit
			{
				BugNetHit();
			}
			else if (byInstructionID == 9) // Knight
			{
			}
			else if (byInstructionID == 10) // Tremor single cast
			{
				iTremorDynamicEnvironmentPool = (ushort)afParams[0];
				Action enSubAction = (Action)(int)afParams[1];
				iTremorsRandomSeed = (int)afParams[2];
				iTremorSpellIDPool = (ushort)afParams[3];
				randTremors = new System.Random(iTremorsRandomSeed);
				randTremors_Mirror = new System.Random(iTremorsRandomSeed);
				enCurrentAction = Action.TremorSingleCast;
				enActionFromQueue = enSubAction;
				iCounter = 0;
				iTremorsDone = 0;
				xOwner.xRenderComponent.SwitchAnimation(21, Animation.CancelOptions.RestartIfPlaying);
				DynamicEnvironment.iIDPool += 100;
				if (enSubAction == Action._TremorSingleCast_StayUp)
				{
					sSubAction = "StayUp";
				}
				if (enSubAction == Action._TremorSingleCast_WithFistSeeds)
				{
					CreateIceSpikeSigil();
				}

			}
			else if (byInstructionID == 11) // Tremor Fiesta (quad cast)
			{
				iTremorDynamicEnvironmentPool = (ushort)afParams[0];
				Action enSubAction = (Action)(int)afParams[1];
				DynamicEnvironment.iIDPool += 1000;
				iTremorsRandomSeed = (int)afParams[2];
				iTremorSpellIDPool = (ushort)afParams[3];
				randTremors = new System.Random(iTremorsRandomSeed);
				randTremors_Mirror = new System.Random(iTremorsRandomSeed);
				enActionFromQueue = enSubAction;
				enCurrentAction = Action.TremorsBuildup;
				iCounter = 0;
				iTremorsDone = 0;
				sSubAction = "StayUp";
				lrecTremorTargetsLeft.Clear();
				for (int i = 0; i < lrecSourceTremorTargets.Count; i++)
					lrecTremorTargetsLeft.Add(lrecSourceTremorTargets[i]);
				xOwner.xRenderComponent.SwitchAnimation(14, Animation.CancelOptions.RestartIfPlaying);

				if (enSubAction == Action._TremorFiesta_WithFistSeeds)
				{
					CreateIceSpikeSigil();
				}
			}
			else if (byInstructionID == 12) // Tremors end
			{
				enCurrentAction = Action.Chillin;
				iCounter = -80;
				xOwner.xRenderComponent.SwitchAnimation(19, Animation.CancelOptions.RestartIfPlaying);
			}
			else if (byInstructionID == 13) // Ice cast target
            {
                iIceSpikeSpellIDPool = (ushort)afParams[2];
                Vector2 target = new Vector2(afParams[0], afParams[1]);
                int iDelay = 80;
                if (CAS.DifficultySetting > 0)
                    iDelay = 60;
                // Fist seed from the tremor Prepare event: clients place it at the server's target
                // with the server's spell ID and the same delay rule.
                SpawnFistSeed(new Vector2(-7, 0), 0, target, iDelay);
            }
			else if (byInstructionID == 14)
			{
				v2TeleportTarget = new Vector2(afParams[0], afParams[1]);
                bClientReceivedNextTremorTeleportTarget = true;
			}
			else if (byInstructionID == 15)
			{
				xOwner.xRenderComponent.SwitchAnimation((ushort)afParams[0]);
			}
		}

		/// <summary>
		/// Reads server messages: type 0 carries the locked-on actor, and an absent actor sends the
		/// boss idle, while type 1 follows the layout written by SendAction.
		/// </summary>
		public override void OnAdvancedNetworkMessage(InMessage msg)
		{
			byte Type = msg.ReadByte();
			if (Type == 0)
			{
				xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
				if (xPlayerLockedOnto == null)
				{
					ChangeAction(Action.Chillin);
					iCounter = 0;
				}
			}
			else if (Type == 1)
			{
                Action enNewAction = (Action)msg.ReadInt32();
				ChangeAction(enNewAction);
				sSubAction = msg.ReadString();
				if (msg.ReadBoolean())
				{
					iCounter = 0;
				}
			}
		}
		#endregion

		/// <summary>
		/// A bug-catch attack, or a physical hit from a player wearing the bug net, triggers
		/// BugNetHit and returns before the base hit handling. This can happen only once, because
		/// BugNetHit sets bLockPhase and the check is skipped afterwards.
		/// </summary>
		public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
		{
			if (bGonnaDie == false)
				v2RandMoveDir = Vector2.Zero;

			if (xOwner.xBaseStats.iHP > 0 && bLockPhase == false)
			{
				bool bSpooked = false;

				if (xAtPhase != null)
				{
					if (xAtPhase.xStats.denxSpecialEffects.ContainsKey(AttackStats.SpecialEffect.EffectType.BugCatch) == true)
						bSpooked = true;
					else if (xAtPhase.xOwner != null && xAtPhase.xOwner is PlayerEntity && (xAtPhase.xOwner as PlayerEntity).Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect._Unique_BugNet_BugCatcher) == true && xAtPhase.xStats.enAttackType == (int)AttackStats.Type.Physical)
						bSpooked = true;
				}
				if (bSpooked)
				{
					BugNetHit();
					return;
				}
			}
			base.OnHitByAttack(xAtColData, xAtPhase);
		}

		/// <summary>
		/// Forces phase 4 for good, and on the server swaps the queue for spike and wind cleanup
		/// plus the tremor wind group. The red chat bubble stays on the boss for 240 ticks; clients
		/// replay this through instruction 8.
		/// </summary>
		public void BugNetHit()
		{
			bLockPhase = true;
			iPhase = 4;
			if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
			{
				lenActionQueue.Clear();
				lenActionQueue.Add(Action._RemoveALLSpikes);
				lenActionQueue.Add(Action._TurnOffWind);
				FillActionQueue(ActionGroup.UltimateWindWithTremors);
			}
			ArbitraryChatBubble xChatBubble;
			int iLength = 240;
			bool bReallyForce = true;
			xChatBubble = new ArbitraryChatBubble(new Vector2(0, -30), "Winter_BugNet", true, 120, iLength, false, bReallyForce, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
			xChatBubble.cTextColor = Color.Red;
			xChatBubble.xAttachToThis = xOwner.xTransform;
			xOwner.iDamageNumberMainLoop = 150;
			Program.game._EntityMaster_AddWatcher(xChatBubble, true);
			SendClientInstruction(8);
		}

		#region Attacks

		/// <summary>
		/// Places points about every 10 px around an ellipse squashed to 70% height, keeps those
		/// inside a fixed rectangle, cuts gaps, then spawns warning markers or thorns. Radius 85
		/// gives 2π × 85 / 10 ≈ 53 points before filtering.
		/// </summary>
		public void CircleThornSpawn(float fRadius, bool bEffectOnly)
		{
			float fArcLength = fRadius * 2 * MathHelper.Pi;
			int iWantedDistance = 10;
			Vector2 v2Squeeze = new Vector2(1f, .7f);
			int iTileCount = (int)(fArcLength / iWantedDistance);
			List<Vector2> lv2TargetPositions = new List<Vector2>();

			for (int i = 0; i < iTileCount; i++)
			{
				// Point 0 sits at angle -π/2, and the rest follow evenly around the ring.
				float fRotationRadians = MathHelper.TwoPi * (i / (float)iTileCount) - MathHelper.PiOver2;
				Vector2 v2RotationVector = Utility.RadiansToVector2(fRotationRadians);
				Vector2 v2OriginPoint = xOwner.xTransform.v2Pos;
				Vector2 v2ResultPosition = v2OriginPoint + v2RotationVector * fRadius * v2Squeeze;
				if (new Rectangle(62, 144, 515, 222).Contains(Utility.Vector2ToPoint(v2ResultPosition)))
					lv2TargetPositions.Add(v2ResultPosition);
			}

			// The gap is 6 points wide on the lowest difficulty in phases 1 and 2, otherwise 4. A
			// ring of spread + 3 points or fewer is dropped whole; with fewer than 20 points, or
			// the boss far to one side, one gap is cut, and otherwise one gap is cut in each half.
			// Gaps start at index 3 or later, and a single gap ends no later than the
			// second-to-last point.
			bool bMorePointsLeft = xOwner.xTransform.v2Pos.X < 200 || xOwner.xTransform.v2Pos.X > 450;
			int iSpreadOutSpikes = (CAS.DifficultySetting == 0 && iPhase <= 2) ? 6 : 4;
			if (lv2TargetPositions.Count <= iSpreadOutSpikes + 3)
				lv2TargetPositions.Clear();
			else if (lv2TargetPositions.Count < 20 || bMorePointsLeft)
			{
				int iRandPos = randCircle.Next(lv2TargetPositions.Count - (iSpreadOutSpikes + 3)) + 3;
				for (int i = iRandPos; i < iRandPos + iSpreadOutSpikes; i++)
				{
					lv2TargetPositions.RemoveAt(iRandPos);
				}
			}
			else
			{
				// With 53 points and a 6-point gap, the first gap starts between 3 and 19, the
				// list drops to 47, and the second gap starts between 26 and 39.
				int iRandPos = randCircle.Next(lv2TargetPositions.Count / 2 - (iSpreadOutSpikes + 3)) + 3;
				for (int i = iRandPos; i < iRandPos + iSpreadOutSpikes; i++)
				{
					lv2TargetPositions.RemoveAt(iRandPos);
				}
				iRandPos = randCircle.Next(lv2TargetPositions.Count / 2 - (iSpreadOutSpikes + 3)) + 3 + lv2TargetPositions.Count / 2;
				for (int i = iRandPos; i < iRandPos + iSpreadOutSpikes; i++)
				{
					lv2TargetPositions.RemoveAt(iRandPos);
				}
			}
			for (int i = 0; i < lv2TargetPositions.Count; i++)
			{
				Vector2 v2Pos = lv2TargetPositions[i];

				if (bEffectOnly == false)
				{
					// Thorns come with their combat colliders off and layer mask {1, 30}, and are
					// tracked in lxCircleThorns for later removal.
					DynamicEnvironmentCodex.bClientCreationEnabled = false;
					DamagingCrateArchetype xThorn = (DamagingCrateArchetype)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_IceMice_NoCollider, v2Pos);
					xThorn.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
					xThorn.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(new int[2] { 1, 30 }));
					xThorn.xAttackPhase.xStats.iBaseDamage = 40 + CAS.DifficultySetting * 15;
					lxCircleThorns.Add(xThorn);
					DynamicEnvironmentCodex.bClientCreationEnabled = true;
				}
				else
				{
					SortedAnimated xTiming = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.Targeting_TimingCircle_Blue01, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
					xTiming.xRenderComponent.AsAnimated().GetCurrentAnimation().fInnateTimeWarp = 0.72f;
					lxCircleTargetIndicators.Add(xTiming);
				}


			}
		}

		/// <summary>
		/// Radius bound for the ring attacks: the largest distance from the boss to four fixed
		/// points. From (113, 189), the farthest of them is (577, 364), about 496 away.
		/// </summary>
		public float DistanceToFarthestCorner()
		{
			return (float)Math.Max(Math.Max(Vector2.Distance(xOwner.xTransform.v2Pos, new Vector2(62, 125)), Vector2.Distance(xOwner.xTransform.v2Pos, new Vector2(62, 359))),
				Math.Max(Vector2.Distance(xOwner.xTransform.v2Pos, new Vector2(579, 126)), Vector2.Distance(xOwner.xTransform.v2Pos, new Vector2(577, 364))));
		}

		/// <summary>
		/// Spawns one delayed ice spike at v2Target whose effect starts at the boss plus
		/// v2EffectOffset, at height fEffectHeight. It takes the next ID from iIceSpikeSpellIDPool,
		/// so callers must set that pool first, and it hits players and neutrals for 60 + 20 ×
		/// difficulty + the boss's attack, with knockback 30.
		/// </summary>
		public void SpawnFistSeed(Vector2 v2EffectOffset, float fEffectHeight, Vector2 v2Target, int iDelay)
		{
			Vector2 v2Target2 = v2Target;
			Vector2 v2SpikeEffectPosition = xOwner.xTransform.v2Pos + v2EffectOffset;
			{
                _EnemySpells_WinterElderIceSpike xIceSpike;
                ushort iNext;
                iIceSpikeSpellIDPool = (ushort)((iNext = iIceSpikeSpellIDPool) + 1);
                xIceSpike = (_EnemySpells_WinterElderIceSpike)Program.game._EntityMaster_AddSpellInstance(iNext, SpellCodex.SpellTypes.WinterBoss_IceSpike, xOwner, v2Target2, false, iDelay, v2SpikeEffectPosition.X, v2SpikeEffectPosition.Y, fEffectHeight);
				xIceSpike.iDelay = iDelay;
				xIceSpike.xAttackPhasePlayer.xStats.iBaseDamage = 60 + (CAS.DifficultySetting * 20) + xOwner.xBaseStats.iATK;
				xIceSpike.xAttackPhasePlayer.xStats.fKnockBack = 30f;
				xIceSpike.Setup(v2SpikeEffectPosition, fEffectHeight);
                xIceSpike.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                xIceSpike.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            }
		}

		/// <summary>
		/// Burst of 5 small, 3 medium and 2 big particles from the boss. Angles are π × i plus a
		/// random half turn, so consecutive particles alternate between halves of the circle, and
		/// bigger particles move slower: small ones at 3 to 3.75, big ones at 1.5 to 1.8. None of
		/// the draws come from CAS.RandomInLogic, so this effect does not shift the logic sequence.
		/// </summary>
		public void TeleportSnowFlakeEffect()
		{
			Random rand = CAS.RandomInVisual;
			float fSpeedModifier = 3f;
			for (int i = 0; i < 5; i++)
			{
				SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall;
				float fRot = MathHelper.Pi * i + (float)rand.NextDouble() * MathHelper.Pi;
				Vector2 v2Dir = Utility.RadiansToVector2(fRot);
				float fExtraSpeed = (float)rand.NextDouble();
				_Effect_MovingAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos, enEffect, v2Dir * (1f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.25f) * fSpeedModifier, 60 + (int)(5f * fExtraSpeed), 10, 0.95f, RenderMaster.SubRenderLayer.Unregistered));
				xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
				(xEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
				xEffect.xRenderComponent.v2OffsetRenderPos.Y = -25;
			}
			for (int i = 0; i < 3; i++)
			{
				SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium;
				float fRot = MathHelper.Pi * i + (float)rand.NextDouble() * MathHelper.Pi;
				Vector2 v2Dir = Utility.RadiansToVector2(fRot);
				float fExtraSpeed = (float)rand.NextDouble();
				_Effect_MovingAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos, enEffect, v2Dir * (.75f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.25f) * fSpeedModifier, 60 + (int)(5f * fExtraSpeed), 10, 0.95f, RenderMaster.SubRenderLayer.Unregistered));
				xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
				(xEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
				xEffect.xRenderComponent.v2OffsetRenderPos.Y = -25;
			}
			for (int i = 0; i < 2; i++)
			{
				SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig;
				float fRot = MathHelper.Pi * i + (float)rand.NextDouble() * MathHelper.Pi;
				Vector2 v2Dir = Utility.RadiansToVector2(fRot);
				float fExtraSpeed = (float)rand.NextDouble();
				_Effect_MovingAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos, enEffect, v2Dir * (.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * .1f) * fSpeedModifier, 60 + (int)(5f * fExtraSpeed), 10, 0.95f, RenderMaster.SubRenderLayer.Unregistered));
				xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
				(xEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
				xEffect.xRenderComponent.v2OffsetRenderPos.Y = -25;
			}
		}

		/// <summary>
		/// Any existing sigil is dismissed first, so xIceSpikeSigil never loses track of a live
		/// one.
		/// </summary>
		public void CreateIceSpikeSigil()
		{
			if (xIceSpikeSigil != null)
			{
				xIceSpikeSigil.xRenderComponent.AsAnimated().SwitchAnimation(2);
			}
			xIceSpikeSigil = new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_WinterElder_IceSpikeSigil, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
			Program.game._EffectMaster_AddEffect(xIceSpikeSigil);
		}

        #endregion

        #region Rogue-Like Patterns

        /// <summary>
        /// Appends one pattern's command sequence without clearing anything first, and
        /// LabyrinthRandom picks left or right by a coin flip. On the lowest difficulty, the
        /// labyrinth's six long waits hold its circle thorns for 720 ticks; higher difficulty adds
        /// five more, for 11 × 80 = 880.
        /// </summary>
        public void FillActionQueue(ActionGroup enGroup)
        {
            if (enGroup == ActionGroup.LabyrinthRandom)
            {
                if (CAS.RandomInLogic.Next(2) == 0)
                    enGroup = ActionGroup.LabyrinthLeft;
                else
                    enGroup = ActionGroup.LabyrinthRight;
            }

            if (enGroup == ActionGroup.EasyHandSeeds)
            {
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action.IceSpikeCast);
                lenActionQueue.Add(Action._WaitShort);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action.IceSpikeCast);
                lenActionQueue.Add(Action._WaitShort);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action.IceSpikeCast);
                lenActionQueue.Add(Action._WaitShort);
            }
            else if (enGroup == ActionGroup.EasyTremorsAndTeleports)
            {
                lenActionQueue.Add(Action.TremorSingleCast);
                lenActionQueue.Add(Action._RandomTopTeleport);
                lenActionQueue.Add(Action.TremorSingleCast);
                lenActionQueue.Add(Action._RandomTopTeleport);
                lenActionQueue.Add(Action.TremorSingleCast);
                lenActionQueue.Add(Action._RandomTopTeleport);

            }
            else if (enGroup == ActionGroup.EasyWindWithTremorsAndHandseeds)
            {
                // Interval winds keep blowing until the _TurnOffWind at the end, while the attacks
                // queued in between run.
                lenActionQueue.Add(Action._IntervalRandomWindFromRight);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action.IceSpikeCast);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._RandomTopTeleport);
                lenActionQueue.Add(Action.TremorSingleCast);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._TurnOffWind);
            }
            else if (enGroup == ActionGroup.LabyrinthLeft)
            {
                lenActionQueue.Add(Action._LeftTeleport);
                lenActionQueue.Add(Action._LeftMasterWind);
                lenActionQueue.Add(Action._WaitMedium);
                lenActionQueue.Add(Action._CircleSpikes);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitLong);
                if (CAS.DifficultySetting != 0)
                {
                    lenActionQueue.Add(Action._WaitLong);
                    lenActionQueue.Add(Action._WaitLong);
                    lenActionQueue.Add(Action._WaitLong);
                    lenActionQueue.Add(Action._WaitLong);
                    lenActionQueue.Add(Action._WaitLong);
                }
                lenActionQueue.Add(Action._CircleSpikeRecover);
                lenActionQueue.Add(Action._RemoveCircleSpikes);
            }
            else if (enGroup == ActionGroup.LabyrinthRight)
            {
                lenActionQueue.Add(Action._RightTeleport);
                lenActionQueue.Add(Action._RightMasterWind);
                lenActionQueue.Add(Action._WaitMedium);
                lenActionQueue.Add(Action._CircleSpikes);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitLong);
                if (CAS.DifficultySetting != 0)
                {
                    lenActionQueue.Add(Action._WaitLong);
                    lenActionQueue.Add(Action._WaitLong);
                    lenActionQueue.Add(Action._WaitLong);
                    lenActionQueue.Add(Action._WaitLong);
                    lenActionQueue.Add(Action._WaitLong);
                }
                lenActionQueue.Add(Action._CircleSpikeRecover);
                lenActionQueue.Add(Action._RemoveCircleSpikes);
            }
            else if (enGroup == ActionGroup.RandomWindWithHandSeeds)
            {
                if (CAS.RandomInLogic.Next(2) == 0)
                    lenActionQueue.Add(Action._IntervalRandomWindFromRight);
                else
                    lenActionQueue.Add(Action._IntervalRandomWindFromTop);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._IceSpikeQuickCast);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._IceSpikeQuickCast);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action._WaitMedium);
                lenActionQueue.Add(Action._IceSpikeQuickCast);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action._WaitShort);
                lenActionQueue.Add(Action._IceSpikeQuickCast);
                lenActionQueue.Add(Action._IceSpikeQuickCast);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action._IceSpikeQuickCast);
                lenActionQueue.Add(Action._IceSpikeQuickCast);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action._IceSpikeQuickCast);
                lenActionQueue.Add(Action._IceSpikeQuickCast);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action._IceSpikeArmageddonCast);
                lenActionQueue.Add(Action._TurnOffWind);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitShort);
            }
            else if (enGroup == ActionGroup.RandomWindWithTremors)
            {
                if (CAS.RandomInLogic.Next(2) == 0)
                    lenActionQueue.Add(Action._IntervalRandomWindFromRight);
                else
                    lenActionQueue.Add(Action._IntervalRandomWindFromTop);
                // Manual spawn mode ties wind walls to the end of each tremor, through the forced
                // spawn timer that UpdateTremorsCast arms.
                lenActionQueue.Add(Action._WindManualSpawnON);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action._WaitShort);
                lenActionQueue.Add(Action.TremorSingleCast);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action._WaitShort);
                lenActionQueue.Add(Action.TremorSingleCast);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action.TremorSingleCast);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action.TremorSingleCast);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action.TremorSingleCast);
                lenActionQueue.Add(Action._WaitMedium);
                lenActionQueue.Add(Action._TurnOffWind);
                lenActionQueue.Add(Action._WindManualSpawnOFF);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitShort);
            }
            else if (enGroup == ActionGroup.RandomWindWithTremorsPLUSHandSeeds)
            {
                if (CAS.RandomInLogic.Next(2) == 0)
                    lenActionQueue.Add(Action._IntervalRandomWindFromRight);
                else
                    lenActionQueue.Add(Action._IntervalRandomWindFromTop);
                lenActionQueue.Add(Action._WindManualSpawnON);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action._WaitShort);
                lenActionQueue.Add(Action._TremorSingleCast_WithFistSeeds);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action._WaitShort);
                lenActionQueue.Add(Action._TremorSingleCast_WithFistSeeds);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action._TremorSingleCast_WithFistSeeds);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action._TremorSingleCast_WithFistSeeds);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action._TremorSingleCast_WithFistSeeds);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action._TremorSingleCast_WithFistSeeds);
                lenActionQueue.Add(Action._WaitMedium);
                lenActionQueue.Add(Action._TurnOffWind);
                lenActionQueue.Add(Action._WindManualSpawnOFF);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitShort);
            }
            else if (enGroup == ActionGroup.TremorFiestaWithoutSeeds)
            {
                // The queue does not advance while the fiesta's states run, so these waits and
                // removals start only after the last burst returns to Chillin.
                lenActionQueue.Add(Action._TremorFiesta);
                lenActionQueue.Add(Action._WaitMedium);
                lenActionQueue.Add(Action._RemoveALLSpikes);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._RemoveALLSpikes);
                lenActionQueue.Add(Action._WaitMedium);
                lenActionQueue.Add(Action._TremorFiesta_Recover);
            }
            else if (enGroup == ActionGroup.TremorFiestaWithSeeds)
            {
                lenActionQueue.Add(Action._TremorFiesta_WithFistSeeds);
                lenActionQueue.Add(Action._WaitMedium);
                lenActionQueue.Add(Action._RemoveALLSpikes);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._RemoveALLSpikes);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitMedium);
                lenActionQueue.Add(Action._TremorFiesta_Recover);
            }
            else if (enGroup == ActionGroup.UltimateWindWithHandSeeds)
            {
                lenActionQueue.Add(Action._IntervalRandomWindFromBothSides);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._IceSpikeQuickCast);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._IceSpikeQuickCast);
                lenActionQueue.Add(Action._WaitMedium);
                lenActionQueue.Add(Action._IceSpikeQuickCast);
                lenActionQueue.Add(Action._WaitShort);
                lenActionQueue.Add(Action._IceSpikeQuickCast);
                lenActionQueue.Add(Action._IceSpikeQuickCast);
                lenActionQueue.Add(Action._IceSpikeQuickCast);
                lenActionQueue.Add(Action._IceSpikeQuickCast);
                lenActionQueue.Add(Action._IceSpikeQuickCast);
                lenActionQueue.Add(Action._IceSpikeQuickCast);
                lenActionQueue.Add(Action._IceSpikeArmageddonCast);
                lenActionQueue.Add(Action._TurnOffWind);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitShort);
            }
            else if (enGroup == ActionGroup.UltimateWindWithTremors)
            {
                // Manual spawn again ties the walls to the end of each tremor; this is also the
                // group BugNetHit queues.
                lenActionQueue.Add(Action._IntervalRandomWindFromBothSides);
                lenActionQueue.Add(Action._WindManualSpawnON);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action.TremorSingleCast);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action.TremorSingleCast);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action._WaitMedium);
                lenActionQueue.Add(Action.TremorSingleCast);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action._WaitShort);
                lenActionQueue.Add(Action.TremorSingleCast);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action.TremorSingleCast);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action.TremorSingleCast);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action.TremorSingleCast);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action.TremorSingleCast);
                lenActionQueue.Add(Action._RandomTeleport);
                lenActionQueue.Add(Action._TurnOffWind);
                lenActionQueue.Add(Action._WindManualSpawnOFF);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitShort);
            }
            else if (enGroup == ActionGroup.UltimateWindSolo)
            {
                // Winds blow alone while the boss stands at a fixed top point for two stretches of
                // three long waits.
                lenActionQueue.Add(Action._IntervalRandomWindFromBothSides);
                lenActionQueue.Add(Action._TopTeleport);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._TopTeleport);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._WaitLong);
                lenActionQueue.Add(Action._TurnOffWind);
                lenActionQueue.Add(Action._WaitShort);
            }
        }

        /// <summary>
        /// Named command patterns expanded by FillActionQueue; None adds nothing.
        /// </summary>
        public enum ActionGroup
        {
            None,
            LabyrinthLeft,
            LabyrinthRight,
            LabyrinthRandom,
            EasyHandSeeds,
            EasyTremorsAndTeleports,
            EasyWindWithTremorsAndHandseeds,
            RandomWindWithTremors,
            RandomWindWithHandSeeds,
            RandomWindWithTremorsPLUSHandSeeds,
            TremorFiestaWithoutSeeds,
            TremorFiestaWithSeeds,
            UltimateWindWithTremors,
            UltimateWindWithHandSeeds,
            UltimateWindSolo,
        }

        /// <summary>
        /// Knight summon reached through lxToRecall after the _KnightTime commands; it is skipped
        /// when more than three enemies are listed. The spot is a fixed point, a random point in a
        /// rectangle, or 25 px from the first enemy target, depending on the last queued command.
        /// </summary>
        public override void Recall()
        {
            if (Program.game.dixEnemyList.Count > 3)
                return;
            Vector2 v2TargetPos = new Vector2(326, 225);
            if (enActionFromQueue == Action._KnightTime)
            {
                v2TargetPos = Utility.RandomizePositionInsideRectangle(new Rectangle(68, 150, 503, 209), CAS.RandomInLogic);
            }
            else if (enActionFromQueue == Action._KnightTime_NearPlayer)
            {
                List<WorldActor> lxEnemyTargets = Program.game._Enemy_GetTargetList(this, true);
                if (lxEnemyTargets.Count > 0)
                    v2TargetPos = lxEnemyTargets[0].xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 25;
            }

            Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonKnight_Winter, v2TargetPos, 1, 0f, true, Enemy.SpawnEffectType.SummonFromRecallCrystal);
        }

        /// <summary>
        /// Phase from the share of HP: above 85% is phase 1, above 65% phase 2, above 40% phase 3,
        /// and anything lower phase 4. At 500 of 1000 HP the share is 0.5, giving phase 3.
        /// </summary>
        private void UpdatePhase()
        {
            if (bLockPhase)
                return;
            float fPercent = xOwner.xBaseStats.iHP / (float)xOwner.xBaseStats.iMaxHP;
            if (fPercent > .85f)
                iPhase = 1;
            else if (fPercent > .65f)
                iPhase = 2;
            else if (fPercent > .4f)
                iPhase = 3;
            else
                iPhase = 4;
        }

        /// <summary>
        /// Unprefixed values name states held in enCurrentAction, and underscore-prefixed values
        /// are commands that StartQueuedAction turns into state changes; IceSpikeCast and
        /// TremorSingleCast are also queued directly. Values travel as integers in network
        /// messages, so both ends need the same order.
        /// </summary>
        public enum Action
        {
            //Basic Actions
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage,

            //Attacks
            CircleAttackBuildup,
            CircleAttackCast,
            IceSpikeCast,
            TremorsBuildup,
            TremorsCast,
            TremorsRecovery,
            TremorsQuickCast,
            TremorSingleCast,
            MakeFloorIce,
            WindCast,
            Teleport,
            WaitingForDefeatedEnemies,

            _RandomTeleport,
            _RandomTopTeleport,
            _TopTeleport,
            _LeftTeleport,
            _RightTeleport,
            _OutsideTeleport,
            _MidTeleportBeforeDeath,
            _ClientTeleport,
            _PlayDyingAnimation,

            _RandomWind,
            _LeftWind,
            _TopWind,
            _TopMasterWind,
            _LeftMasterWind,
            _RightMasterWind,

            _IntervalRandomWindFromRight,
            _IntervalRandomWindFromTop,
            _IntervalRandomWindFromBothSides,

            _TurnOffWind,

            _TremorFiesta,
            _TremorFiesta_Recover,
            _TremorSingleCast_WithFistSeeds,
            _TremorFiesta_WithFistSeeds,
            _TremorSingleCast_StayUp,
            _IceSpikeQuickCast,
            _IceSpikeArmageddonCast,

            _CircleSpikes,
            _RemoveCircleSpikes,
            _CircleSpikeRecover,
            _RemoveALLSpikes,
            _RemoveIceSpikeSigil,

            _KnightTime,
            _KnightTime_NearPlayer,
            _WaitUntilKnightsDefeated,

            _CheckForNewPhase,
            _WaitShort,
            _WaitMedium,
            _WaitLong,

            _WindManualSpawnON,
            _WindManualSpawnOFF,
            _ForceWindSpawn,
        }

        #endregion

        #region Animation and Animation Callbacks

        /// <summary>
        /// Event value 0 (Prepare) builds the tremor directions and enters TremorsCast; value 1
        /// (Cast) spawns the ice spike seeds.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)//"Prepare" Event
            {
                // Extra alterable values mark a single tremor, which gets two more directions.
                // There are normally 5 rays, 6 on higher difficulty, so a single tremor on the
                // lowest difficulty fires 7 rays, 2π/7 apart, from a random start.
                bool bSingleTremor = xIns.xEvent.afAlterableValues.Length > 1;
                Vector2 v2Rand = Utility.RandomizeVector2Direction(randTremors);
                Vector2 v2Rand_Mirror = Utility.RandomizeVector2Direction(randTremors_Mirror);
                int iDirections = 5 + (CAS.DifficultySetting > 0 ? 1 : 0);
                if (bSingleTremor)
                {
                    iDirections += 2;
                }
                for (int i = 0; i < iDirections; i++)
                {
                    float f = iDirections;
                    lv2TremorDirections.Add(Utility.RotateDirectionVector(v2Rand, MathHelper.TwoPi * i / f));

                }
                // Restores full scale and clears the flash left by a quick teleport, which also
                // makes the boss targetable again.
                xOwner.xRenderComponent.v2Scale = Vector2.One;
                xOwner.xRenderComponent.ClearEffect();

                //Now do the actual attack
                enCurrentAction = Action.TremorsCast;
                iCounter = 0;
                if (bSingleTremor && enActionFromQueue != Action._TremorSingleCast_StayUp)
                {
                    sSubAction = "Single";
                }

                // The server aims a fist seed at the target's predicted position, reserves 3 spell
                // IDs and sends target and ID as instruction 13; bUpdateTarget makes the next tick
                // pick a target afresh.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && (enActionFromQueue == Action._TremorSingleCast_WithFistSeeds || enActionFromQueue == Action._TremorFiesta_WithFistSeeds))
                {
                    Vector2 v2SpikeTarget = xPlayerLockedOnto.GetBelievedPosition(0.25f);
                    Vector2 v2EffectOffset = new Vector2(-7, 0);
                    float fEffectHeight = 0f;
                    int iDelay = 80;

                    bUpdateTarget = true;
                    if (CAS.DifficultySetting > 0)
                        iDelay = 60;
                    iIceSpikeSpellIDPool = ISpellInstance.iIDPool;
                    ISpellInstance.iIDPool += 3;
                    SpawnFistSeed(v2EffectOffset, fEffectHeight, v2SpikeTarget, iDelay);
                    SendClientInstruction(13, v2SpikeTarget.X, v2SpikeTarget.Y, iIceSpikeSpellIDPool);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1) // "Cast" Event
            {
                // Reseeding here makes the server and clients, which were seeded through
                // instruction 3, draw the same spike positions.
                randCircle = new System.Random(iCircleRandomSeed);
                if (xIceSpikeSigil != null && enActionFromQueue != Action._IceSpikeQuickCast)
                {
                    xIceSpikeSigil.xRenderComponent.AsAnimated().SwitchAnimation(2);
                    xIceSpikeSigil = null;
                }
                if (xPlayerLockedOnto != null)
                {
                    v2IceSpikeTarget = xPlayerLockedOnto.GetBelievedPosition(0.25f);
                    bUpdateTarget = true;
                }
                if (enActionFromQueue == Action._IceSpikeArmageddonCast)
                {
                    List<Vector2> lv2AviableTargets = new List<Vector2>();
                    // This local iCounter is only the grid's x coordinate; it hides the state
                    // counter, which stays untouched.
                    int iCounter;
                    // The grid spans x 60 to 560 and y 140 to 340 in 20 px steps, 26 × 11 = 286
                    // cells. 30 cells, or 50 on higher difficulty, are drawn without repeats and
                    // jittered by a random direction times 5, with delays rising one tick per seed
                    // (81 to 110 on the lowest difficulty).
                    for (iCounter = 60; iCounter < 580; iCounter += 20)
                    {
                        for (int i = 140; i < 360; i += 20)
                            lv2AviableTargets.Add(new Vector2(iCounter, i));
                    }
                    int iDelay = 80;
                    if (CAS.DifficultySetting > 0)
                        iDelay = 60;
                    Vector2 v2SpikeTarget = v2IceSpikeTarget;
                    Vector2 v2EffectOffset = new Vector2(-7, 0);
                    float fEffectHeight = 60f;
                    for (int i = 0; i < ((CAS.DifficultySetting == 0) ? 30 : 50); i++)
                    {
                        iDelay++;
                        int iRand = randCircle.Next(lv2AviableTargets.Count);
                        v2SpikeTarget = lv2AviableTargets[iRand] + Utility.RandomizeVector2Direction(randCircle) * 5;
                        lv2AviableTargets.RemoveAt(iRand);
                        SpawnFistSeed(new Vector2(-7, 0), fEffectHeight, v2SpikeTarget, iDelay);
                    }
                }
                else
                {
                    int iDelay = 80;
                    if (CAS.DifficultySetting > 0)
                        iDelay = 60;
                    Vector2 v2SpikeTarget = v2IceSpikeTarget;
                    Vector2 v2EffectOffset = new Vector2(-7, 0);
                    float fEffectHeight = 60f;
                    SpawnFistSeed(v2EffectOffset, fEffectHeight, v2SpikeTarget, iDelay);

                    // On higher difficulty, unless winds blow from both sides, two extra seeds
                    // land within 40 px of the target 15 and 30 ticks after the first, giving
                    // delays of 60, 75 and 90.
                    if (CAS.DifficultySetting > 0)
                    {
                        if (enPersistentWind != Action._IntervalRandomWindFromBothSides) //Not ON DBTC
                        {
                            v2SpikeTarget = v2IceSpikeTarget + Utility.RandomizeVector2Direction(randCircle) * 40;
                            iDelay += 15;
                            SpawnFistSeed(v2EffectOffset, fEffectHeight, v2SpikeTarget, iDelay);

                            v2SpikeTarget = v2IceSpikeTarget + Utility.RandomizeVector2Direction(randCircle) * 40;
                            iDelay += 15;
                            SpawnFistSeed(v2EffectOffset, fEffectHeight, v2SpikeTarget, iDelay);
                        }
                    }
                }
            }
        }

        #endregion
    }
}

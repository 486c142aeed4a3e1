/*
 * Runs an enemy swarm spell. It builds a timed schedule of bug effects, hatches them one by one,
 * gives a subset damaging attack phases, drifts the whole formation toward a target, and disperses
 * and tears everything down at the end. Init reads the spawn parameters and calls SetOwner, which
 * fills the spawn schedule. After that, each Update advances the existence timer, syncs clients
 * every 40 ticks, updates every bat, and calls BatSpawnTimerUpdate to hatch bats whose delay has
 * run out. The host drives death through SetToDie and position through instruction 2. Clients pace
 * themselves against the timer the host reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_BugSwarm : ISpellInstance
    {
        // Communication
        public AttackPhase xAttackPhasePlayer;
        public AttackPhase xAttackPhaseEnvironment;

        public WorldActor xCenterActor;

		public int ibitLayer;

        public Vector2 v2Target;

        public Vector2 v2Direction = Vector2.Zero;

        public float fStartRotation;

        public int iSeed;

        public Effect_SwarmingBat xLeader;

        public SoundSystem.CueWrapper cueLoop = null;
        
		public List<Effect_SwarmingBat> lxBatEffects = new List<Effect_SwarmingBat>();
        public List<Effect_SwarmingBat> lxDamagingBats;
        public Dictionary<Effect_SwarmingBat, AttackPhase> dxxAttackPhasesOnBats = new Dictionary<Effect_SwarmingBat, AttackPhase>();
        /// <summary>
        /// Pending spawn delays, in ticks; this list runs parallel to lv2SpawnOffsets, so index i
        /// in both describes the same pending bat. Entries are added and removed from both lists
        /// together.
        /// </summary>
        public List<int> liSpawnDelays = new List<int>();
        /// <summary>
        /// Offset from the swarm's position at which the matching pending bat appears.
        /// </summary>
        public List<Vector2> lv2SpawnOffsets = new List<Vector2>();
        /// <summary>
        /// Entity that owns the 14-radius hitbox collider added for each offensive bat, on the
        /// Enemies layer.
        /// </summary>
        public DelegateEntity xHitboxEntity = new DelegateEntity();
		/// <summary>
		/// Ascending list of schedule indexes, each taken as liSpawnDelays.Count - 1 when it was
		/// added. BatSpawnTimerUpdate only compares the head of this list against the spawn-order
		/// position of each newly hatched bat.
		/// </summary>
		public List<int> liIndexesOfOffensiveBats = new List<int>();

        private float fMaximumAllowedLocalDistance = 5.0f;
        public bool bToDie = false;
        public int iHurtBoxExistFor = 6;
        int iCounter = 0;
        /// <summary>
        /// Tick count, taken from Init parameters, at which Update calls SetToDie(false) if the
        /// swarm is still alive.
        /// </summary>
        public int iAutoDestroyAt;
        public bool bByeBye = false;

        private Vector2 v2Origin = Vector2.Zero;
        /// <summary>
        /// Counts Update calls. The player-proximity check in Update can also advance it by 2,
        /// which brings iAutoDestroyAt closer.
        /// </summary>
        int iExistTimer = 0; // For unloading
        /// <summary>
        /// Radius of the damaging collider that AttachAttackPhase places 8 units below each
        /// offensive bat.
        /// </summary>
        public float fAttackPhaseRadius = 12.0f;
        /// <summary>
        /// SetOwner overwrites this with 40, and all the later schedule entries are derived from
        /// it.
        /// </summary>
        public int iHurtBoxDelay = 15;
        public int iDelayBetweenPhases = 10;
        /// <summary>
        /// Passed on to every hatched bat; Init overwrites it from its parameters.
        /// </summary>
        public int iStartup = 50;
        /// <summary>
        /// Length of the window after iHurtBoxDelay in which an offensive bat is scheduled every 4
        /// ticks. With 40 and 60 this gives ticks 40, 44, ..., 96, which is 15 bats.
        /// </summary>
        int iTrailLengthOffensive = 60;

        /// <summary>
        /// Client-side ceiling for the existence timer. It starts at 60, and instruction 1 raises
        /// it to the host's reported timer plus 40.
        /// </summary>
        int iServerReportedTimer = 60;
        List<TimedAttackPhase> lxAttackPhases = new List<TimedAttackPhase>();
        /// <summary>
        /// Appends one pending spawn to both parallel lists, which keeps their indexes aligned.
        /// </summary>
        private void AddDelayedSpawn(int iDelay, Vector2 v2SpawnOffset)
        {
            liSpawnDelays.Add(iDelay);
            lv2SpawnOffsets.Add(v2SpawnOffset);
        }

        /// <summary>
        /// Any incoming hit disperses the swarm. The bToDie guard makes SetToDie, and its client
        /// message, run only once.
        /// </summary>
        public void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (!bToDie)
            {
                SetToDie(true);
            }
        }

        /// <summary>
        /// Pairs an attack phase with a remaining tick count; Cancel unregisters the phase.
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
                xAP.UnregisterCurrent();
            }
        }
        /// <summary>
        /// Parameter layout: 0 and 1 are the centre position, 2 the start rotation, 3 the seed, 4
        /// the bat startup, 5 the auto-destroy tick. Rotation must be read before SetOwner, because
        /// SetOwner turns it into v2Direction.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            fStartRotation = p_afInitFloats[2];
            iSeed = (int)p_afInitFloats[3];
			iStartup = (int)p_afInitFloats[4];
            SetOwner(new Vector2(p_afInitFloats[0], p_afInitFloats[1]));
            iAutoDestroyAt = (int)p_afInitFloats[5];

            Program.game.xSoundSystem.PlayCue("SandRavenSwarmHatch", this, true, false);
        }
        /// <summary>
        /// Called once per live Update. It decrements every pending delay and hatches the bats
        /// whose delay hits exactly zero. A delay of 1 therefore hatches on the first call. Delays
        /// must be at least 1, since an entry starting at 0 would go negative and never hatch.
        /// </summary>
        public void BatSpawnTimerUpdate()
        {
            if (liSpawnDelays.Count == 0)
            {
                // Done
                return;
            }
            for (int i = 0; i < liSpawnDelays.Count; i++)
            {
                liSpawnDelays[i]--;
                if (liSpawnDelays[i] == 0)
                {

                    // Spawn point is the swarm's current position plus the scheduled offset.
                    Effect_SwarmingBat xEffect = new Effect_SwarmingBat(iSeed, fStartRotation, xTransform.v2Pos + lv2SpawnOffsets[i], SortedAnimated.SortedAnimatedEffects.CrowBug);
                    xEffect.iStartup = iStartup;
                    xEffect.SetOwner(xEffect.xTransform.v2Pos, 10);
                    xEffect.bChangeAnimationOnTurn = true;
                    // Difficulty setting 3 raises the bat's fast velocity from 4.5 to 5.5.
                    xEffect.fFastVelocity = 4.5f + (CAS.DifficultySetting == 3 ? 1 : 0);

                    // The first bat hatched becomes the leader. After every later hatch, the
                    // leader's render component is moved back into the above-sorted render group.
                    if (lxBatEffects.Count == 0)
                    {
                        xLeader = xEffect;
                    }
                    else
                    {
                        xLeader.xAnimasa.xRenderComponent.Unregister();
                        Program.game.xRenderMaster.RegisterAboveSorted(xLeader.xAnimasa.xRenderComponent);
                    }

                    lxBatEffects.Add(xEffect);

                    // Only the head index is tested, against this bat's position in hatch order.
                    // On a match, the bat gets an attack phase and the head is dropped, so the
                    // next offensive index becomes the one to wait for.
                    if (liIndexesOfOffensiveBats.Count > 0)
                    {
                        if (lxBatEffects.Count - 1 == liIndexesOfOffensiveBats[0])
                        {
                            AttachAttackPhase(xEffect);
                            liIndexesOfOffensiveBats.RemoveAt(0);
                        }
                    }

                    // Both parallel entries are removed, and i is stepped back so the entry that
                    // shifts into slot i is not skipped this tick.
                    lv2SpawnOffsets.RemoveAt(i);
                    liSpawnDelays.RemoveAt(i--);
                }
            }
        }

        /// <summary>
        /// Origin and target start equal, so the swarm stays in place until instruction 2 supplies
        /// a different target. The bLoneBats option only drops the entries inside the !bReduced
        /// blocks. The RandomInLogic entries, the zero-offset offensive entries and the final
        /// unconditional tail are always scheduled.
        /// </summary>
        public void SetOwner(Vector2 v2CenterTarget)
        {
            v2Origin = v2CenterTarget;
            v2Target = v2CenterTarget;

            // Setup attack patterns
            iHurtBoxDelay = 40 ;

            v2Direction = Utility.RadiansToVector2(fStartRotation);
            // The spell instance itself is invisible; only the hatched bats are drawn.
            xRenderComponent.fAlpha = 0.0f;

			bool bReduced = Program.game.xOptions.bLoneBats;
			
            AddDelayedSpawn(1, Vector2.Zero);
            AddDelayedSpawn(3, Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 2.0f);

            AddDelayedSpawn(5, Vector2.Zero);
            // Marks the bat just scheduled at delay 5 as offensive. The same Count - 1 pattern
            // follows every offensive entry below.
            liIndexesOfOffensiveBats.Add(liSpawnDelays.Count - 1);
            AddDelayedSpawn(5, Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 4.0f);
            AddDelayedSpawn(7, Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 3.0f);

            AddDelayedSpawn(9, Vector2.Zero);
            liIndexesOfOffensiveBats.Add(liSpawnDelays.Count - 1);
            AddDelayedSpawn(9, Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 3.0f);

            AddDelayedSpawn(11, Vector2.Zero);
            AddDelayedSpawn(11, Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 3.0f);
            liIndexesOfOffensiveBats.Add(liSpawnDelays.Count - 1);
            AddDelayedSpawn(13, Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 3.0f);
			if (!bReduced)
			{
				AddDelayedSpawn(3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2.0f);
			}
			if (!bReduced) {
				AddDelayedSpawn(7, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3.0f);

				AddDelayedSpawn(10, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2.0f);
				AddDelayedSpawn(13, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5.0f);
				AddDelayedSpawn(15, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4.0f);
				AddDelayedSpawn(17, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 7.0f);
				AddDelayedSpawn(20, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3.0f);
				AddDelayedSpawn(20, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3.0f);

				AddDelayedSpawn(23, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3.0f);
				AddDelayedSpawn(23, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 7.0f);
				AddDelayedSpawn(23, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4.0f);

				AddDelayedSpawn(26, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3.0f);
				AddDelayedSpawn(26, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3.0f);

				// With iHurtBoxDelay at 40, these blocks schedule bats at ticks 28, 30, 32, 35 and
				// 38, leading into the offensive trail.
				AddDelayedSpawn(iHurtBoxDelay - 12, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3.0f);
				AddDelayedSpawn(iHurtBoxDelay - 12, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5.0f);
				AddDelayedSpawn(iHurtBoxDelay - 12, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5.0f);
			}
			AddDelayedSpawn(iHurtBoxDelay - 10, Vector2.Zero);
            liIndexesOfOffensiveBats.Add(liSpawnDelays.Count - 1);
			if (!bReduced)
			{
				AddDelayedSpawn(iHurtBoxDelay - 8, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3.0f);
				AddDelayedSpawn(iHurtBoxDelay - 8, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5.0f);
				AddDelayedSpawn(iHurtBoxDelay - 8, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8.0f);

				AddDelayedSpawn(iHurtBoxDelay - 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2.0f);
				AddDelayedSpawn(iHurtBoxDelay - 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4.0f);
				AddDelayedSpawn(iHurtBoxDelay - 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 6.0f);
				AddDelayedSpawn(iHurtBoxDelay - 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8.0f);
			}
			AddDelayedSpawn(iHurtBoxDelay - 5, Vector2.Zero);
            liIndexesOfOffensiveBats.Add(liSpawnDelays.Count - 1);
			if (!bReduced)
			{
				AddDelayedSpawn(iHurtBoxDelay - 2, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4.0f);
				AddDelayedSpawn(iHurtBoxDelay - 2, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5.0f);
				AddDelayedSpawn(iHurtBoxDelay - 2, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8.0f);
				AddDelayedSpawn(iHurtBoxDelay - 2, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 9.0f);
				AddDelayedSpawn(iHurtBoxDelay - 2, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 10.0f);
			}

            // Every 4 ticks from 40 to 96, one zero-offset offensive bat is scheduled, plus six
            // scattered decorative bats unless the reduced option is on.
            for (int i = iHurtBoxDelay; i < iHurtBoxDelay + iTrailLengthOffensive; i += 4)
            {
				if (!bReduced)
				{
					AddDelayedSpawn(i, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3.0f);
					AddDelayedSpawn(i, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4.0f);
					AddDelayedSpawn(i, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5.0f);
					AddDelayedSpawn(i, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 9.0f);
					AddDelayedSpawn(i, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 14.0f);
					AddDelayedSpawn(i, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2.0f);
				}
				AddDelayedSpawn(i, Vector2.Zero);
                liIndexesOfOffensiveBats.Add(liSpawnDelays.Count - 1);
            }

            // With the values above, iEndTime is 100, and the trailing decorative bats hatch
            // between ticks 101 and 120.
            int iEndTime = iHurtBoxDelay + iTrailLengthOffensive;
			if (!bReduced)
			{
				AddDelayedSpawn(iEndTime + 1, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3.0f);
				AddDelayedSpawn(iEndTime + 1, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3.0f);
				AddDelayedSpawn(iEndTime + 1, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4.0f);
				AddDelayedSpawn(iEndTime + 1, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5.0f);
				AddDelayedSpawn(iEndTime + 1, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 10.0f);
				AddDelayedSpawn(iEndTime + 1, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 12.0f);

				AddDelayedSpawn(iEndTime + 3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3.0f);
				AddDelayedSpawn(iEndTime + 3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3.0f);
				AddDelayedSpawn(iEndTime + 3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4.0f);
				AddDelayedSpawn(iEndTime + 3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5.0f);
				AddDelayedSpawn(iEndTime + 3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 10.0f);

				AddDelayedSpawn(iEndTime + 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2.0f);
				AddDelayedSpawn(iEndTime + 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 1.0f);
				AddDelayedSpawn(iEndTime + 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 6.0f);
				AddDelayedSpawn(iEndTime + 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8.0f);

				AddDelayedSpawn(iEndTime + 7, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4.0f);
				AddDelayedSpawn(iEndTime + 7, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5.0f);
				AddDelayedSpawn(iEndTime + 7, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8.0f);

				AddDelayedSpawn(iEndTime + 10, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 7.0f);
				AddDelayedSpawn(iEndTime + 10, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 10.0f);
			}

            AddDelayedSpawn(iEndTime + 3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8.0f);
            AddDelayedSpawn(iEndTime + 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4.0f);
            AddDelayedSpawn(iEndTime + 7, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 7.0f);
            AddDelayedSpawn(iEndTime + 10, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3.0f);
            AddDelayedSpawn(iEndTime + 13, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 12.0f);
            AddDelayedSpawn(iEndTime + 15, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 7.0f);
            AddDelayedSpawn(iEndTime + 18, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3.0f);
            AddDelayedSpawn(iEndTime + 20, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 0.0f);
        }

        /// <summary>
        /// Does nothing once the swarm is dying or destroyed. Otherwise it adds two colliders that
        /// follow the bat's transform. One is a hitbox on xHitboxEntity in the Enemies layer. The
        /// other is a damaging sphere aimed at the Players and Neutrals layers, with 10 base damage
        /// and no knockback. The phase is stored per bat so Update, SetToDie and OnDestroy can
        /// reach it.
        /// </summary>
        public void AttachAttackPhase(Effect_SwarmingBat x)
        {
            if (bToDie || bToBeDestroyed)
            {
                return;
            }
            SphereCollider xCollider = new SphereCollider(14f, new Vector2(0, 0), x.xTransform, 0.0f, xHitboxEntity);
			xCollider.ibitLayers = ibitLayer;
            xHitboxEntity.xCollisionComponent.AddHitboxCollider(xCollider, Collider.ColliderLayers.Enemies);

            AttackPhase xAtPhase = new AttackPhase(this);

            SphereCollider xColTwo = new SphereCollider(fAttackPhaseRadius, new Vector2(0f, 8.0f), x.xTransform, 0.0f, this);
            xColTwo.xAttackPhase = xAtPhase;
            xColTwo.bIsLarge = false;
			xColTwo.ibitLayers = ibitLayer;
            xAtPhase.lxCurrentColliders.Add(xColTwo);

            xAtPhase.xOwner = this;

            AttackStats xAS = new AttackStats();
            xAS.fKnockBack = 0;
            xAS.iBreakingPower = -1;
            xAS.iBaseDamage = 10;
			xAS.bDontTriggerPlayerInvincibility = true;
			xAS.bFlatArmorPenetration = true;
            xAS.fStrengthVersusShields = 2.0f;

            xAtPhase.lenLayers.Add(Collider.ColliderLayers.Players);
            xAtPhase.lenLayers.Add(Collider.ColliderLayers.Neutrals);

            xAtPhase.xStats = xAS;

            xAtPhase.RegisterCurrent();

            dxxAttackPhasesOnBats[x] = xAtPhase;
        }

        /// <summary>
        /// The client runs one Update per tick only while it is below the ceiling the host allows.
        /// It runs a second Update when the host's raw reported timer is more than 6 ticks ahead.
        /// Example: a host report of 200 sets the ceiling to 240, so at local 150 the check 200
        /// &gt; 156 holds and two updates run; at local 195, 200 &gt; 201 fails and only one runs.
        /// </summary>
        public override void ClientUpdate()
        {
            if (iExistTimer < iServerReportedTimer)
            {
                Update();
            }

            // Host is sending updates very infrequently, check if we're behind, catch up
			if (iServerReportedTimer - 40 > iExistTimer + 6)
			{
                Update();
			}
        }

        public override void Update()
        {
            iExistTimer++;
            iCounter++;
            // Only the host and single-player side broadcast the timer, reset hit lists and set
            // attack direction.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (iExistTimer % 40 == 0)
                {
                    SendClientInstruction(1, iExistTimer);
					// Clearing the hit lists every 40 ticks lets each bat's phase hit the same
					// entity again.
					foreach (AttackPhase xAP in dxxAttackPhasesOnBats.Values)
					{
						xAP.lxHitEntities.Clear();
					}
                }
                foreach (AttackPhase xAP in dxxAttackPhasesOnBats.Values)
                {
					// Every attack phase reports the first-hatched bat's direction as its attack
					// direction.
					xAP.xStats.v2AttackDirectionOverride = lxBatEffects[0].v2Direction;
                }
			}
            for (int i = 0; i < lxBatEffects.Count; i++)
            {
                lxBatEffects[i].Update();
            }
            // While dying, every 20 ticks the code checks whether any bat is still inside the
            // level bounds. Once none are, the instance is flagged for destruction.
            if (bToDie && iExistTimer % 20 == 0)
            {
                bool bGone = true;
                for (int i = 0; i < lxBatEffects.Count; i++)
                {
                    if (Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds.Contains(Utility.Vector2ToPoint(lxBatEffects[i].xTransform.v2Pos)))
                    {
                        bGone = false;
                        break;
                    }
                }
                if (bGone)
                {
                    bToBeDestroyed = true;
                }
            }

            // Dying or destroyed swarms still update their bats above, but they no longer move,
            // spawn or check auto-destroy.
            if (bToDie || bToBeDestroyed)
            {
                return;
            }

            // Timing out ends the swarm without dispersal, so bats keep their own directions.
            if (iExistTimer >= iAutoDestroyAt)
            {
                SetToDie(false);
            }
            else
            {
                // While stationary, the host checks every 100 ticks whether any player stands
                // within 300 horizontally and 180 vertically of the origin. If none do, the timer
                // jumps ahead by 2 more ticks.
                if (v2Origin == v2Target)
                {
                    if (iExistTimer % 100 == 0)
                    {
                        int iWidth = 300;
                        int iHeight = 180;
                        Rectangle recTemp = new Rectangle((int)v2Origin.X - iWidth, ((int)v2Origin.Y - iHeight), iWidth + iWidth, iHeight + iHeight);
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            bool bCloseToAny = false;
                            foreach (PlayerView xPV in Program.game.dixPlayers.Values)
                            {
                                if (recTemp.Contains(Utility.Vector2ToPoint(xPV.xEntity.xTransform.v2Pos)))
                                {
                                    bCloseToAny = true;
                                    break;
                                }

                            }
                            if (!bCloseToAny)
                            {
                                // Speed it up
                                iExistTimer += 2;
                            }
                        }
                    }
                }
                else
                {
                    // While moving, the origin steps 1 unit per tick toward the target and snaps
                    // onto it when within 1. Each bat's target and position shift by the same
                    // step, so the formation translates as a whole.
                    float fMoveSpeed = 1f;
                    Vector2 v2DirNormalized = Utility.Normalize(v2Target - v2Origin);
                    if (Vector2.Distance(v2Origin, v2Target) <= fMoveSpeed)
                    {
                        v2Origin = v2Target;
                    }
                    else
                    {
                        v2Origin += (v2DirNormalized * fMoveSpeed);
                    }
                    foreach (Effect_SwarmingBat xBat in lxBatEffects)
                    {
                        xBat.v2Origin = v2Origin;
                        xBat.v2Target += v2DirNormalized * fMoveSpeed;
                        xBat.xTransform.v2Pos += v2DirNormalized * fMoveSpeed;
                    }
                }
                // The loop cue plays at tick 30 and follows the first-hatched bat.
                if (iExistTimer == 30)
                {
                    // Play audio cue
                    cueLoop = Program.game.xSoundSystem.PlayCue("Zhamla_SummonSwarm_LoopSTEREO", lxBatEffects[0].xTransform);
                }

                BatSpawnTimerUpdate();
            }
        }

        /// <summary>
        /// Instruction 0 disperses or stops the swarm, with 1.0 meaning disperse. Instruction 1
        /// carries the host's timer and only ever raises the client ceiling, so late or
        /// out-of-order reports cannot slow the client. Instruction 2 sets a new target, which
        /// switches Update into the moving branch.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                SetToDie(afParams[0] == 1.0f);
            }
            else if (byInstructionID == 1)
            {
                int iNewCounter = ((int)afParams[0]) + 40;
                if (iServerReportedTimer < iNewCounter)
                {
                    iServerReportedTimer = iNewCounter;
                }
            }
            else if (byInstructionID == 2)
            {
                v2Target = new Vector2(afParams[0], afParams[1]);
			}
        }

		/// <summary>
		/// Notifies clients, marks every bat as dying and, when dispersing, sends each one in a
		/// random direction. Unregistering every attack phase here means dying bats deal no more
		/// damage. Update then waits for all bats to leave the level bounds.
		/// </summary>
		public void SetToDie(bool bDisperse)
        {
            SendClientInstruction(0, (bDisperse ? 1 : 0));
            bToDie = true;
            for (int i = 0; i < lxBatEffects.Count; i++)
            {
                lxBatEffects[i].bToDie = true;
                if (bDisperse)
                {
                    lxBatEffects[i].v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                }
            }
            foreach (AttackPhase xAP in dxxAttackPhasesOnBats.Values)
            {
                xAP.UnregisterCurrent();
            }
            
        }

        /// <summary>
        /// Movement is applied directly to the origin and bats inside Update.
        /// </summary>
        public override void UpdatePosition()
        {
        }

        /// <summary>
        /// Players hit get a move-speed debuff. A chew effect is spawned at the impact point,
        /// jittered by a random unit vector, and sent to clients.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
			if (xBaseStats.xOwner is PlayerEntity)
			{
				xBaseStats.AddPercentageMoveSpeedDeBuff(new BaseStats.BuffFloat(4, 0.4f), false);
			}
            Vector2 v2Location = xAtColData.v2PointOfImpact + Utility.RandomizeVector2Direction(CAS.RandomInVisual);

            SortedAnimated x = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Location, SortedAnimated.SortedAnimatedEffects._HitEffect_BatChew,
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            Program.game._EffectMaster_SendSortedAnimatedEffectToClient(x);

        }

        /// <summary>
        /// Unregisters every attack phase, destroys every bat effect, and stops the loop cue if it
        /// is still playing.
        /// </summary>
        public override void OnDestroy()
        {
            foreach (AttackPhase xAP in dxxAttackPhasesOnBats.Values)
            {
                xAP.UnregisterCurrent();
            }
            foreach (IEffect xEffect in lxBatEffects)
            {
                (xEffect as Effect_SwarmingBat).Destroy();
            }
            if (cueLoop != null && cueLoop.IsPlaying)
            {
                cueLoop.Stop();
                cueLoop = null;
            }
        }
    }
}

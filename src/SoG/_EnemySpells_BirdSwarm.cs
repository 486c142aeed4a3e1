/*
 * Runs a swarm of bird effects as one enemy spell: Init reads the spawn point, heading, seed,
 * startup and lifetime from its float parameters, and SetOwner queues ten delayed bat spawns that
 * BatSpawnTimerUpdate releases from Update over the first thirteen updates. Three of those bats
 * are armed through AttachAttackPhase, which stores one attack phase per bat in
 * dxxAttackPhasesOnBats, so only they deal damage or carry a hurtbox. The non-client side moves
 * the shared origin toward v2Target and sends its frame counter to clients every 40 frames.
 * SetToDie ends the swarm when its lifetime runs out, when it is hit, or when a client is told to;
 * after that it stops spawning and moving and is destroyed once no bat is inside the level bounds,
 * with OnDestroy releasing phases, bats and the loop sound.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SoG
{
    public class _EnemySpells_BirdSwarm : ISpellInstance
    {
        /// <summary>
        /// Pairs an attack phase with a remaining-frame count set by the constructor; Cancel
        /// unregisters that phase.
        /// </summary>
        public class TimedAttackPhase
        {
            public int iTimeLeft;
            public AttackPhase xAP;
            public TimedAttackPhase(int iDuration, AttackPhase xAP)
            {
                iTimeLeft = iDuration;
                this.xAP = xAP;
            }

            public void Cancel()
            {
                xAP.UnregisterCurrent();
            }
        }
        
        public AttackPhase xAttackPhasePlayer;
        public AttackPhase xAttackPhaseEnvironment;

        public WorldActor xCenterActor;
        public int ibitLayer;

        public Vector2 v2Target;
        public float fStartRotation;
        public Vector2 v2Direction = Vector2.Zero;

        private float fMaximumAllowedLocalDistance = 5f;

        public int iSeed;
    public Effect_SwarmingBat xLeader;

        public SoundSystem.CueWrapper cueLoop;

        /// <summary>
        /// Every bat spawned, in spawn order; index 0 is the leader, whose transform carries the
        /// loop sound and whose heading sets the attack direction.
        /// </summary>
        public List<Effect_SwarmingBat> lxBatEffects = new List<Effect_SwarmingBat>();
        public List<Effect_SwarmingBat> lxDamagingBats;

        //Spawn
        public Dictionary<Effect_SwarmingBat, AttackPhase> dxxAttackPhasesOnBats = new Dictionary<Effect_SwarmingBat, AttackPhase>();
        /// <summary>
        /// Parallel to lv2SpawnOffsets: entry i is the updates left before the bat with offset i
        /// appears; both lists shrink together as bats spawn.
        /// </summary>
        public List<int> liSpawnDelays = new List<int>();
        public List<Vector2> lv2SpawnOffsets = new List<Vector2>();
        public bool bToDie = false;

        public DeligateEntity xHitboxEntity = new DeligateEntity();
        /// <summary>
        /// Spawn-order indexes of bats to arm, consumed from the front as each matching bat
        /// appears.
        /// </summary>
        public List<int> liIndexesOfOffensiveBats = new List<int>();
        private Vector2 v2Origin = Vector2.Zero;
        private int iCounter = 0;
        private List<TimedAttackPhase> lxAttackPhases = new List<TimedAttackPhase>();

        /// <summary>
        /// Frame at which Update ends the swarm without dispersing; set from Init's sixth float.
        /// </summary>
        public int iAutoDestroyAt = 0;
        public float fAttackPhaseRadius = 12f;
        public int iHurtBoxDelay = 15;
        public int iHurtBoxExistFor = 6;
        public int iDelayBetweenPhases = 10;
        public int iStartup = 50;

        public bool bByeBye = false;
        /// <summary>
        /// Frames this instance has updated; drives syncing, the loop sound start, the off-screen
        /// checks and the lifetime.
        /// </summary>
        private int iExistTimer;
        private int iTrailLengthOffensive = 60;
        /// <summary>
        /// Latest server timer reported plus 40; a client runs Update only while below it, and the
        /// starting 60 lets it run its first 60 frames before any report arrives.
        /// </summary>
        private int iServerReportedTimer = 60;

        public _EnemySpells_BirdSwarm()
        {
        }

        /// <summary>
        /// The first hit disperses all bats; later hits do nothing because bToDie is already set.
        /// </summary>
        public void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (!bToDie)
                SetToDie(true);
        }

        /// <summary>
        /// Floats 0 and 1 are the origin, 2 the start rotation in radians, 3 the seed, 4 the
        /// startup, 5 the lifetime frame; the rotation is read before SetOwner because SetOwner
        /// turns it into v2Direction.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            fStartRotation = p_afInitFloats[2];
            iSeed = (int)p_afInitFloats[3];
            iStartup = (int)p_afInitFloats[4];
            SetOwner(new Vector2(p_afInitFloats[0], p_afInitFloats[1]));

            iAutoDestroyAt = (int)p_afInitFloats[5];
            Program.game.xSoundSystem.PlayCue("SandRavenSwarmHatch", this);
        }


        public void BatSpawnTimerUpdate()
        {
            if (liSpawnDelays.Count == 0)
                return;

            // Each delay drops by one per call and its bat spawns at zero; removing entry i and
            // stepping i back keeps the next entry from being skipped, so entries with equal
            // delays spawn in the same update in list order.
            for (int i = 0; i < liSpawnDelays.Count; i++)
            {
                liSpawnDelays[i]--;
                if (liSpawnDelays[i] == 0)
                {
                    Effect_SwarmingBat xBat = new Effect_SwarmingBat(iSeed, fStartRotation, xTransform.v2Pos + lv2SpawnOffsets[i], SortedAnimated.SortedAnimatedEffects.CrowBird);
                    xBat.iStartup = iStartup;
                    xBat.SetOwner(xBat.xTransform.v2Pos, 10);
                    // Example: at DifficultySetting 3 the fast velocity is 5.5, otherwise 4.5.
                    xBat.fFastVelocity = 4.5f + (CAS.DifficultySetting == 3 ? 1 : 0);

                    if (lxBatEffects.Count == 0)
                        xLeader = xBat;

                    lxBatEffects.Add(xBat);

                    // Offensive indexes are compared with the index of the bat just added, so an
                    // index of n arms the (n+1)-th bat spawned. Entries must stay in ascending order
                    // because only the first is checked.
                    if (liIndexesOfOffensiveBats.Count > 0 && lxBatEffects.Count - 1 == liIndexesOfOffensiveBats[0])
                    {
                        AttachAttackPhase(xBat);
                        liIndexesOfOffensiveBats.RemoveAt(0);
                    }

                    lv2SpawnOffsets.RemoveAt(i);
                    liSpawnDelays.RemoveAt(i);
                    i--;
                }
            }
        }
        /// <summary>
        /// Origin and target start equal, so the swarm stays in place until v2Target changes; the
        /// spell's own render alpha is zeroed and the spawns are queued with either no offset or a
        /// random direction scaled by 2 to 4.
        /// </summary>
        public void SetOwner(Vector2 v2CenterTarget)
        {
            v2Origin = v2CenterTarget;
            v2Target = v2CenterTarget;
            iHurtBoxDelay = 40;
            v2Direction = Utility.RadiansToVector2(fStartRotation);
            xRenderComponent.fAlpha = 0f;
            bool bLoneBats = Program.game.xOptions.bLoneBats;
            AddDelayedSpawn(1, Vector2.Zero);


            AddDelayedSpawn(3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2f);

            AddDelayedSpawn(5, Vector2.Zero);
            // Count - 1 after adding the bat at delay 5 is 2, so the third bat spawned gets an
            // attack phase; the same rule gives the sixth and ninth bats below.
            liIndexesOfOffensiveBats.Add(liSpawnDelays.Count - 1);
            AddDelayedSpawn(5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4f);

            AddDelayedSpawn(7, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);

            AddDelayedSpawn(9, Vector2.Zero);
            liIndexesOfOffensiveBats.Add(liSpawnDelays.Count - 1);
            AddDelayedSpawn(9, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);

            AddDelayedSpawn(11, Vector2.Zero);
            AddDelayedSpawn(11, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);
            liIndexesOfOffensiveBats.Add(liSpawnDelays.Count - 1);
            AddDelayedSpawn(13, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f);
        }

        /// <summary>
        /// Keeps both spawn lists the same length, which BatSpawnTimerUpdate relies on when
        /// indexing both by i.
        /// </summary>
        private void AddDelayedSpawn(int iDelay, Vector2 v2SpawnOffset)
        {
            liSpawnDelays.Add(iDelay);
            lv2SpawnOffsets.Add(v2SpawnOffset);
        }

        /// <summary>
        /// Arms one bat: a radius-14 hurtbox on the enemy layer, owned by xHitboxEntity, lets the
        /// bat be struck, and a damage sphere of radius fAttackPhaseRadius, offset 8 on Y, follows
        /// the bat's transform and hits players and neutrals for 10 base damage with no knockback.
        /// Does nothing once the swarm is dying or destroyed.
        /// </summary>
        public void AttachAttackPhase(Effect_SwarmingBat x)
        {
            if (bToDie || bToBeDestroyed)
                return;

            SphereCollider xOffset = new SphereCollider(14, new Vector2(0, 0), x.xTransform, 0f, xHitboxEntity);
            xOffset.ibitLayers = ibitLayer;
            xHitboxEntity.xCollisionComponent.AddHitboxCollider(xOffset, Collider.ColliderLayers.Enemies);
            AttackPhase xAP = new AttackPhase(this);
            SphereCollider xLarge = new SphereCollider(fAttackPhaseRadius, new Vector2(0, 8), x.xTransform, 0f, this);
            xLarge.xAttackPhase = xAP;
            xLarge.bIsLarge = false;
            xLarge.ibitLayers = ibitLayer;
            xAP.lxCurrentColliders.Add(xLarge);
            xAP.xOwner = this;
            AttackStats xStats = new AttackStats();
            xStats.fKnockBack = 0f;
            xStats.iBreakingPower = -1;
            xStats.iBaseDamage = 10;
            xStats.bDontTriggerPlayerInvincibility = true;
            xStats.bFlatArmorPenetration = true;
            xStats.fStrengthVersusShields = 2f;

            xAP.lenLayers.Add(Collider.ColliderLayers.Players);
            xAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            
            xAP.xStats = xStats;
            xAP.RegisterCurrent();

            // Stored by bat so Update, SetToDie and OnDestroy can reach every registered phase.
            dxxAttackPhasesOnBats[x] = xAP;
        }

        /// <summary>
        /// Example: the server sends at 80, so iServerReportedTimer becomes 120; a client at 72
        /// updates to 73, then sees 80 greater than 79 and runs a second Update to catch up.
        /// </summary>
        public override void ClientUpdate()
        {
            if (iExistTimer < iServerReportedTimer)
                Update();

            if (iServerReportedTimer - 40 > iExistTimer + 6)
                Update(); //We have overshot and waited too much.
        }

        public override void Update()
        {
            iExistTimer++;

            iCounter++;
            // Only the non-client side broadcasts the timer and steers attack directions.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                //Occasionally sync.
                if (iExistTimer % 40 == 0)
                {
                    SendClientInstruction(1, new float[] { iExistTimer });
                    foreach (AttackPhase xAP in dxxAttackPhasesOnBats.Values)
                    {
                        // Clearing the hit lists every 40 frames lets each armed bat damage the
                        // same target again.
                        xAP.lxHitEntities.Clear();
                    }
                }

                foreach (AttackPhase xAP in dxxAttackPhasesOnBats.Values)
                {
                    // Every armed bat pushes targets along the first bat's heading rather than its
                    // own; the list is non-empty here because a phase exists only after the third
                    // bat spawns.
                    xAP.xStats.v2AttackDirectionOverride = this.lxBatEffects[0].v2Direction;
                }
            }
            for (int i = 0; i < lxBatEffects.Count; i++)
                lxBatEffects[i].Update();


            // While dying, every 20 frames, the instance is marked for destruction once no bat
            // position lies inside the current level bounds.
            if (bToDie && iExistTimer % 20 == 0)
            {
                bool bHasAnyOnscreen = false;
                for (int i = 0; i < lxBatEffects.Count; i++)
                {
                    if (Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds.Contains(Utility.Vector2ToPoint(this.lxBatEffects[i].xTransform.v2Pos)))
                    {
                        bHasAnyOnscreen = true;
                    }
                }

                if (!bHasAnyOnscreen)
                {
                    this.bToBeDestroyed = true;
                }
            }

            // A dying swarm stops moving, spawning and checking its lifetime.
            if (bToDie || bToBeDestroyed)
                return;

            if (iExistTimer >= iAutoDestroyAt)
            {
                SetToDie(false);
                return;
            }

            // The origin steps 1 unit per frame toward v2Target and snaps once within that step,
            // and each bat is shifted by the same vector so the swarm keeps its shape; example: a
            // target 3.5 units away is reached on the fourth frame by snapping.
            if (v2Origin != v2Target)
            {
                //Move the sucker every frame
                float fMove = 1; fMove *= 1f;
                Vector2 v2Normal = Utility.Normalize(v2Target - v2Origin);
                if (Vector2.Distance(v2Origin, v2Target) <= fMove)
                {
                    v2Origin = v2Target;
                }
                else
                {
                    v2Origin += v2Normal * fMove;
                }
                foreach (Effect_SwarmingBat xBat in lxBatEffects)
                {
                    xBat.v2Origin = v2Origin;
                    xBat.v2Target += v2Normal * fMove;
                    xBat.xTransform.v2Pos += v2Normal * fMove;
                }
            }
            else
            {
                // While stationary, every 100 frames the non-client side checks a 600 by 360 box
                // centred on the origin; if no player stands in it, two frames are added to
                // iExistTimer, bringing the lifetime end closer.
                if (iExistTimer % 100 == 0)
                {
                    Rectangle rec = new Rectangle((int)v2Origin.X - 300, (int)v2Origin.Y - 180, 600, 360);
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        bool bHasAnyOnscreen = false;
                        foreach (PlayerView pv in Program.game.dixPlayers.Values)
                        {
                            if (rec.Contains(Utility.Vector2ToPoint(pv.xEntity.xTransform.v2Pos)))
                            {
                                bHasAnyOnscreen = true;
                            }
                        }

                        if (!bHasAnyOnscreen)
                        {
                            this.iExistTimer += 2;
                        }
                    }
                }
            }

            // Spawns finish by frame 13, so by frame 30 the first bat exists to carry the loop
            // sound.
            if (iExistTimer == 30)
            {
                cueLoop = Program.game.xSoundSystem.PlayCue("SandRavenSwarmLoop", lxBatEffects[0].xTransform);
            }

            // Runs after the early returns, so no bat spawns once the swarm is dying or its
            // lifetime has ended.
            this.BatSpawnTimerUpdate(); //Update the spawn timer so bats spawn one at a time.

        }

        /// <summary>
        /// Instruction 0 ends the swarm, with afParams[0] of 1 meaning disperse; 1 reports the
        /// server timer; 2 sets a new target that the origin then walks toward.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {

            if (byInstructionID == 0)
            { //Destroy
                SetToDie(afParams[0] == 1);
                return;
            }
            else if (byInstructionID == 1)
            { //Time Check
                int iReportedTimer = (int)afParams[0] + 40; //40 frames in the future = the next message to check for
                // Only ever raised, so a late, older report cannot pull the client back.
                if (iServerReportedTimer < iReportedTimer)
                {
                    iServerReportedTimer = iReportedTimer;
                }
            }
            else if (byInstructionID == 2)
            {
                this.v2Target = new Vector2(afParams[0], afParams[1]);
            }
        }

        /// <summary>
        /// Tells clients to die as well, marks every bat dying and, when dispersing, gives each a
        /// random heading; unregistering the attack phases stops further damage while the bats fly
        /// off.
        /// </summary>
        public void SetToDie(bool bDisperse)
        {
            SendClientInstruction(0, bDisperse ? 1 : 0);

            bToDie = true;
            for (int i = 0; i < lxBatEffects.Count; i++)
            {
                lxBatEffects[i].bToDie = true;
                if (bDisperse)
                    lxBatEffects[i].v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
            }

            foreach (var xAP in dxxAttackPhasesOnBats.Values)
            {
                xAP.UnregisterCurrent();
            }
        }

        /// <summary>
        /// Does nothing; the swarm moves only through Update shifting the origin and the bats.
        /// </summary>
        public override void UpdatePosition()
        {
            return;
        }

        /// <summary>
        /// Slows a player struck by an armed bat with a move speed debuff and shows a chew effect
        /// near the impact point, also sent to clients.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            //Slow player
            if (xBaseStats.xOwner is PlayerEntity)
                xBaseStats.AddPercentageMoveSpeedDeBuff(new BaseStats.BuffFloat(4, .4f), false);

            Vector2 v2EffectPos = xAtColData.v2PointOfImpact + Utility.RandomizeVector2Direction(CAS.RandomInVisual);

            SortedAnimated sa = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2EffectPos, SortedAnimated.SortedAnimatedEffects._HitEffect_BatChew, RenderMaster.SubRenderLayer.Unregistered));

            Program.game._EffectMaster_SendSortedAnimatedEffectToClient(sa);
        }

        /// <summary>
        /// Unregisters every attack phase, destroys every bat effect and stops the loop sound if it
        /// is still playing.
        /// </summary>
        public override void OnDestroy()
        {
            foreach (var xAP in this.dxxAttackPhasesOnBats.Values)
            {
                xAP.UnregisterCurrent();
            }

            foreach (IEffect xBatEffect in lxBatEffects)
            {
                (xBatEffect as Effect_SwarmingBat).Destroy();
            }

            if (cueLoop != null)
            {
                // cueLoop is cleared only when it was still playing.
                if (cueLoop.IsPlaying)
                {
                    cueLoop.Stop();
                    cueLoop = null;
                }
            }
        }
    }
}

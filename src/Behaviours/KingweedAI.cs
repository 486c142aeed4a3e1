/*
 * Drives a burrowing boss as a tick-counted state machine held in iMeriGoRoundLogic. The server's
 * OnUpdate picks targets and starts attack animations. It also dives underground to resurface
 * beside the player, and runs a thorn-crate cycle that scatters crates on one round and detonates
 * them one by one on a later round. Animation callbacks handle appearing, vanishing, hitbox
 * placement and the start of a dive, and the server mirrors these to clients with numbered
 * SendClientInstruction calls that InstructionsFromServer decodes. Clients replay the dive path in
 * OnClientUpdate and rebuild explosion batches in OnAdvancedNetworkMessage. A live root projectile
 * in xRootInstance freezes the server state machine until it is flagged for destruction.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours {
    /// <summary>
    /// Server and client halves share these fields; on a client, iCounter and the dive fields
    /// advance only through OnClientUpdate and server instructions.
    /// </summary>
    public class KingweedAI : EnemyBehaviour {
        /// <summary>
        /// Maximum distance at which a hostile actor can become the locked target; rogue-like mode
        /// raises it to 1000, and being hit raises it to at least 700.
        /// </summary>
        public float fFurthestAllowedDistance = 300f;

        /// <summary>
        /// Target distance under which idle state 0 wakes the boss and enters battle.
        /// </summary>
        public float fActivationDistance = 180f;

        /// <summary>
        /// Tick counter that every timer here is measured against; on the server it stops advancing
        /// while a root projectile is alive.
        /// </summary>
        private int iCounter = 0;

        /// <summary>
        /// Countdown in ticks to the next decision pass, which also waits for a move-cancellable
        /// animation; other code adds to it or overwrites it to delay decisions.
        /// </summary>
        private int iNextHardUpdate = 0;

        /// <summary>
        /// Last target seen, kept after the lock clears so state 2 can still turn the boss toward
        /// it.
        /// </summary>
        private WorldActor xLastPlayerLookat = null;

        private bool bInited = false;

        /// <summary>
        /// Distance at which a burrowed boss surfaces under its target; set to 7 when base
        /// difficulty is above zero.
        /// </summary>
        private float fUnburrowDistance = 22f;

        /// <summary>
        /// Range for the close attack chosen in state 2.
        /// </summary>
        private float fAttackDistance = 40f;

        public bool bAppeared = false;

        /// <summary>
        /// Tick at which the boss last burrowed; state 1 forces it up 300 ticks plus 60 per hostile
        /// after this.
        /// </summary>
        private int iCounterAtBury = -10000;

        /// <summary>
        /// Ticks left in the current dive; the boss resurfaces when it reaches zero.
        /// </summary>
        private int iAppearAtTarget = -1;

        /// <summary>
        /// Point where the current dive ends.
        /// </summary>
        private Vector2 v2TargetToAppearAt = Vector2.Zero;

        /// <summary>
        /// Root projectile currently out; while it is non-null the server update skips every timer
        /// and decision.
        /// </summary>
        private _EnemySpells_HalloweedRoot xRootInstance;

        /// <summary>
        /// Tick of the last aggressive action; a dive needs more than 300 ticks since it, each hit
        /// pulls it back 100 and Appear sets it 150 ticks in the past.
        /// </summary>
        private int iCounterAtLastAgressiveAction = -10000;

        /// <summary>
        /// Tick of the last burrow start; the close attack is allowed within 600 ticks of it and a
        /// dive is forced once it is older than 600.
        /// </summary>
        private int iCounterAtLastDive = -10000;

        /// <summary>
        /// Tick at which the thorn wind-up (state 7) last began; the thorn and blow-up phases time
        /// themselves from it, and a new wind-up needs more than 800 ticks since it.
        /// </summary>
        private int iCounterAtLastThornSpawn = -10000;

        /// <summary>
        /// Thorn crates being tracked; blow-up drops destroyed ones from the front and detonates
        /// the rest, and OnDestruction destroys all of them.
        /// </summary>
        public List<DamagingCrateArchetype> lxThorns = new List<DamagingCrateArchetype>();

        /// <summary>
        /// Crates still to place in the current spawn round.
        /// </summary>
        private int iThornsToSpawn = 0;

        /// <summary>
        /// Length of the current dive in ticks, used as the divisor in the dig trail's
        /// interpolation.
        /// </summary>
        private int iDiveTime = 0;

        /// <summary>
        /// Boss state: 0 idle, 1 burrowed and chasing, 2 deciding, 5 diving, 6 thorn spawning or
        /// blow-up, 7 thorn wind-up, 100 alternating two animations.
        /// </summary>
        public int iMeriGoRoundLogic = 0;

        /// <summary>
        /// Toggle for state 100, flipping between animations 7 and 29.
        /// </summary>
        public int iSubMeri = 0;

        /// <summary>
        /// 0 means the next thorn phase spawns crates and 1 means it detonates them; it becomes 1
        /// after a spawn round finishes and returns to 0 after a blow-up.
        /// </summary>
        public int iBlowUpCycle = 0;

        /// <summary>
        /// Unit direction toward the locked target, set while burrowed and still chasing.
        /// </summary>
        private Vector2 v2RandMoveDir;

        /// <summary>
        /// Binds the owner and flags the behaviour for client updates; rogue-like mode widens both
        /// the lock range and the activation range.
        /// </summary>
        public KingweedAI(Enemy xEnemy) {
            xOwner = xEnemy;
            bRunClientUpdate = true;

            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike) {
                fFurthestAllowedDistance = 1000f;
            }
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike) {
                fActivationDistance = 200f;
            }
        }

        /// <summary>
        /// A perfect-guard deflection of this boss's hit pushes its next decision pass 30 ticks
        /// later.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats) {
            if (xBaseStats.PerfectGuardDeflectionActive) {
                iNextHardUpdate += 30;
            }
        }

        /// <summary>
        /// Client tick: marks the boss aggressive on first run and replays the dive set up by
        /// server instruction 2.
        /// </summary>
        public override void OnClientUpdate() {
            if (!bInited) {
                bInited = true;
                bAggro = true;
            }
            iCounter++;
            if (iMeriGoRoundLogic == 5) {
                iAppearAtTarget--;
                // Lerp from the target toward the current position with t = ticks left / dive
                // length, so the dig trail starts beside the boss and reaches the target on the
                // last tick; e.g. dive length 18 gives t = 17/18 on the first tick and 0 at the
                // end.
                Vector2 v2Dig = Vector2.Lerp(v2TargetToAppearAt, xOwner.xTransform.v2Pos, iAppearAtTarget / (float)iDiveTime);
                AddDigEffect(v2Dig);
                if (iAppearAtTarget <= 0) {
                    // Surfaces, moves onto the dive target, then faces the locked player: attack
                    // 11 if the player is to the left, otherwise 10.
                    Appear();
                    xOwner.xTransform.SetBoth(v2TargetToAppearAt);
                    ushort iDir = 0;
                    if (xPlayerLockedOnto != null && xPlayerLockedOnto.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X) {
                        iDir = 1;
                    }
                    Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(10 + iDir));
                    // Returns to the deciding state and gives animation control back to the
                    // server, which instruction 2 had taken away.
                    iMeriGoRoundLogic = 2;
                    xOwner.bSyncAnimationWithServer = true;
                }
            }
        }

        /// <summary>
        /// Instruction codes: 0 appear, 1 disappear, 2 start a dive with target X, Y and length, 3
        /// spawn a pumpkin at X, Y with an ID, 4 one explosion at X, Y with a spell ID, 5 enter
        /// battle; other codes are ignored.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams) {
            if (byInstructionID == 0) {
                Appear();
                return;
            }
            if (byInstructionID == 1) {
                Disappear();
                return;
            }
            if (byInstructionID == 2) {
                // Sets up the same dive the server computed and stops syncing the animation, so
                // the client plays the resurfacing locally.
                v2TargetToAppearAt = new Vector2(afParams[0], afParams[1]);
                iDiveTime = (int)afParams[2];
                iAppearAtTarget = iDiveTime;
                iMeriGoRoundLogic = 5;
                xOwner.bSyncAnimationWithServer = false;
                return;
            }
            if (byInstructionID == 3) {
                SpawnJumpkin(new Vector2(afParams[0], afParams[1]), (ushort)afParams[2]);
                return;
            }
            if (byInstructionID == 4) {
                CreateExplosion(new Vector2(afParams[0], afParams[1]), (ushort)afParams[2]);
                return;
            }
            if (byInstructionID == 5) {
                ((xOwner as Boss)).EnterBattle();
                return;
            }
        }

        /// <summary>
        /// Message 0 carries a starting spell ID, a count and that many compressed positions; other
        /// message IDs are ignored.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg) {
            byte msgID = msg.ReadByte();
            if (msgID == 0) {
                ushort iSpellIDStart = msg.ReadUInt16();
                ushort iAmount = msg.ReadUInt16();
                List<Vector2> lv2Positions = new List<Vector2>();
                for (int i = 0; i < iAmount; i++) {
                    lv2Positions.Add(msg.ReadCompressedVector2());
                }
                CreateExplosions(lv2Positions, iSpellIDStart);
            }
        }

        /// <summary>
        /// Spawns a pumpkin near the boss and has clients spawn the same one. The radius is 10 + 15
        /// × (iIDPool mod 4), from 10 to 55; e.g. a pool value of 6 gives 10 + 30 = 40. Random
        /// directions are retried until the point clears static collision at radius 5 on the boss's
        /// layer.
        /// </summary>
        public override void Recall() {
            Vector2 v2Random = xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * (10 + 15 * (Enemy.iIDPool % 4));
            while (Program.GetTheGame()._CollisionMaster_CheckVsStatic(v2Random, 5f, xOwner.xCollisionComponent.ibitCurrentColliderLayer)) {
                v2Random = xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * (10 + 15 * (Enemy.iIDPool % 4));
            }
            // The ID is read before the pool is incremented, and the same value is sent in
            // instruction 3, so server and clients register the pumpkin under one ID.
            ushort iID = Enemy.iIDPool;
            Enemy.iIDPool++;
            SpawnJumpkin(v2Random, iID);
            SendClientInstruction(3, new float[]
            {
                v2Random.X,
                v2Random.Y,
                iID
            });
        }

        /// <summary>
        /// Adds a pumpkin without loot and with fixed stats; the server calls it from Recall and
        /// clients call it from instruction 3.
        /// </summary>
        public void SpawnJumpkin(Vector2 v2Pos, ushort iID) {
            ServerHelper.SendEnemyInstantiation = false;
            Enemy xJumpkin = Program.GetTheGame()._EntityMaster_AddEnemy_NoLoot(iID, EnemyCodex.EnemyTypes.Pumpkin, v2Pos, xOwner.xCollisionComponent.ibitCurrentColliderLayer, xOwner.xRenderComponent.fVirtualHeight, false, Enemy.SpawnEffectType.RunParam, new float[]
                                                                                {
                                                                                    1f
                                                                                });
            // Max HP is 750 plus 150 per difficulty step, and current HP starts full; e.g.
            // difficulty 2 gives 1050.
            xJumpkin.xBaseStats.iHP = (xJumpkin.xBaseStats.iBaseMaxHP = 750 + CAS.DifficultySetting * 150);
            xJumpkin.xBaseStats.iBaseATK = 45;
            xJumpkin.xBaseStats.iBaseDEF = 20;
            ServerHelper.SendEnemyInstantiation = true;
        }

        /// <summary>
        /// The first alterable value of the event is a code. Code 3 spawns unburrow particles on
        /// every machine; codes 0, 1, 2 and 4 run only on the server, which forwards appear,
        /// disappear and dive to clients.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns) {
            if (xIns.xEvent.afAlterableValues[0] == 3f) {
                for (int i = 0; i < 10; i++) {
                    Random rand = Program.GetTheGame().randomInVisual;
                    // Random point in the square from -1 to 1, normalised into a direction; the
                    // zero check avoids normalising a zero vector.
                    Vector2 v2Rand = new Vector2(-1f + (float)rand.NextDouble() * 2f, -1f + (float)rand.NextDouble() * 2f);
                    if (v2Rand == Vector2.Zero) {
                        v2Rand = new Vector2(1f, 0f);
                    }
                    v2Rand.Normalize();
                    Vector2 v2Pos = xOwner.xTransform.v2Pos + v2Rand * 8f;
                    // One random value sets both the lifetime, 35 to 59 ticks, and the animation
                    // speed, 0.7 to 1.3, so longer-lived particles animate faster.
                    float fTWRand = (float)rand.NextDouble();
                    SortedAnimated xParticle = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Halloweed_UnburrowParticle, v2Rand * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f), 35 + (int)(25f * fTWRand), 10, 0.92f, RenderMaster.SubRenderLayer.Unregistered));
                    // Particles are lifted by the boss's virtual height so they render at its
                    // level.
                    xParticle.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    (xParticle.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fTWRand * 0.6f;
                }
            }
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client) {
                return;
            }
            if (xIns.xEvent.afAlterableValues[0] == 0f) {
                Appear();
                SendClientInstruction(0, new float[0]);
                return;
            }
            if (xIns.xEvent.afAlterableValues[0] == 1f) {
                Disappear();
                SendClientInstruction(1, new float[0]);
                return;
            }
            if (xIns.xEvent.afAlterableValues[0] == 2f) {
                // Code 2 places the first hitbox 18 units to the facing side: +18 for direction 1,
                // -18 otherwise.
                xOwner.xCollisionComponent.lxHitboxColliders[0].xLocalTransform.v2Pos.X = 18 * (xOwner.byAnimationDirection == 1 ? 1 : -1);
                return;
            }
            // Code 4 begins a dive that ends 7 units short of the locked player along the line
            // from the boss, or in place when nothing is locked.
            if (xIns.xEvent.afAlterableValues[0] == 4f) {
                if (xPlayerLockedOnto != null) {
                    v2TargetToAppearAt = xPlayerLockedOnto.xTransform.v2Pos - Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos) * 7f;
                } else {
                    v2TargetToAppearAt = xOwner.xTransform.v2Pos;
                }
                iMeriGoRoundLogic = 5;
                // Decisions are held off 80 ticks so the dive can play out.
                iNextHardUpdate = 80;
                // Dive length drops 2 ticks per difficulty step with a floor of 12: difficulty 0
                // gives 18, difficulty 3 gives 12, and difficulty 4 would give 10 but is clamped
                // to 12.
                iDiveTime = Math.Max(20 - (CAS.DifficultySetting + 1) * 2, 12);
                iAppearAtTarget = iDiveTime;
                SendClientInstruction(2, new float[]
                {
                    v2TargetToAppearAt.X,
                    v2TargetToAppearAt.Y,
                    iDiveTime
                });
            }
        }

        /// <summary>
        /// Creates a root spell moving at 3.5 along v2Dir from the boss plus v2Offset. It hits
        /// players with no knockback and collides with static environment on the boss's movement
        /// layers. Storing it in xRootInstance pauses the server state machine until the root is
        /// flagged for destruction.
        /// </summary>
        public void FireRootProjectile(Vector2 v2Dir, Vector2 v2Offset) {
            float fSpeed = 3.5f;
            _EnemySpells_HalloweedRoot xRoot = (_EnemySpells_HalloweedRoot)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.EnemySpells_HalloweedRoot, xOwner, xOwner.xTransform.v2Pos + v2Offset, true, new float[]
                {
                    fSpeed,
                    xOwner.byAnimationDirection
                });
            xRoot.xSpellOwner = xOwner;
            xRoot.fVelocity = fSpeed;
            xRoot.v2Direction = v2Dir;
            (xRoot.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 10f;
            xRoot.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
            xRoot.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xRoot.xAttackPhasePlayer.xStats.fKnockBack = 0f;
            xRoot.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
            xRoot.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
            xRoot.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
            xRoot.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            // Mirrors the root's two offsets by facing.
            if (xOwner.byAnimationDirection == 1) {
                xRoot.v2Offset1 = new Vector2(-8f, 3f);
                xRoot.v2Offset2 = new Vector2(6f, -2f);
            } else {
                xRoot.v2Offset1 = new Vector2(8f, 3f);
                xRoot.v2Offset2 = new Vector2(-6f, -2f);
            }
            xRootInstance = xRoot;
        }

        /// <summary>
        /// Dig particle jittered up to 2 units on each axis around the boss.
        /// </summary>
        public void AddDigEffect() {
            Random rand = Program.GetTheGame().randomInLogic;
            Vector2 v2Rand = new Vector2(-2f + (float)rand.NextDouble() * 4f, -2f + (float)rand.NextDouble() * 4f);
            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + v2Rand, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Halloweed_Dig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
        }

        /// <summary>
        /// Same jittered dig particle around a given point; the dive uses it to lay its trail.
        /// </summary>
        public void AddDigEffect(Vector2 v2Pos) {
            Random rand = Program.GetTheGame().randomInLogic;
            Vector2 v2Rand = new Vector2(-2f + (float)rand.NextDouble() * 4f, -2f + (float)rand.NextDouble() * 4f);
            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2Pos + v2Rand, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Halloweed_Dig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
        }

        /// <summary>
        /// Launches one fire-spit spell from the boss onto v2Pos under the given ID, so server and
        /// clients create matching spells, and shows a bomb explosion at v2Pos. Burn damage is 70%
        /// of ATK; e.g. 100 ATK gives 70.
        /// </summary>
        public void CreateExplosion(Vector2 v2Pos, ushort iSpellID) {
            Vector2 v2Target = v2Pos;
            Vector2 v2Origin = v2Pos;
            _EnemySpells_MimicFireSpit xSpell = (_EnemySpells_MimicFireSpit)Program.game._EntityMaster_AddSpellInstance(iSpellID, SpellCodex.SpellTypes.EnemySpells_MimicFireSpit, xOwner, xOwner.xTransform.v2Pos, false, new float[0]);
            xSpell.v2Target = v2Target;
            xSpell.v2Origin = v2Origin;
            xSpell.iBurnDamage = (int)(xOwner.xBaseStats.iATK * 0.7f);
            // Travel time is 40 + (ID mod 5) × 8 ticks, from 40 to 72; e.g. ID 7 gives 40 + 16 =
            // 56.
            xSpell.iTravelTime = 40 + iSpellID % 5 * 8;
            xSpell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            xSpell.xAttackPhasePlayer.xStats.fKnockBack = 20f;
            // Arc height is 50 to 79, drawn from the visual random.
            xSpell.fMaxHeight = 50 + CAS.RandomInVisual.Next(30);
            if (xOwner.byAnimationDirection != 0) {
                xSpell.xRenderComponent.fVirtualHeight = 40f;
            }
            xSpell.CreateTargetIndicator();
            // Duplicate cues are allowed only for this sound, so several explosions on one tick
            // all play; the flag is reset right after.
            SoundSystem.AllowDuplicateCues = true;
            xSpell.PlaySound();
            SoundSystem.AllowDuplicateCues = false;
            Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionBombA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
        }

        /// <summary>
        /// Gives each position the next ID after iSpellIDStart; e.g. a start of 40 with three
        /// positions uses 40, 41 and 42.
        /// </summary>
        public void CreateExplosions(List<Vector2> lv2Positions, ushort iSpellIDStart) {
            for (int i = 0; i < lv2Positions.Count; i++) {
                Vector2 v2Pos = lv2Positions[i];
                ushort iSpellID = iSpellIDStart;
                iSpellIDStart += 1;
                CreateExplosion(v2Pos, iSpellID);
            }
        }

        /// <summary>
        /// The server destroys every tracked thorn crate when the boss dies; clients skip this.
        /// </summary>
        public override void OnDestruction(AttackPhase xKillingAP) {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) {
                return;
            }
            foreach (DamagingCrateArchetype xCrate in lxThorns) {
                xCrate.Destroy();
            }
        }

        public override void ScaleForMultiplayer(int iNumberOfPlayers) {
            // HP scales by 0.25 + 0.75 per player: one player gives 1.0, two give 1.75 and four
            // give 3.25 times iMaxHP. HP is then refilled.
            xOwner.xBaseStats.iBaseMaxHP = (int)(xOwner.xBaseStats.iMaxHP * (0.25f + 0.75f * iNumberOfPlayers));
            xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
        }

        /// <summary>
        /// Makes the boss hittable and solid again. The next decision is 76 ticks away, and the
        /// aggressive-action tick is set 150 ticks back, so a dive needs 150 more ticks without
        /// aggression.
        /// </summary>
        public void Appear() {
            bAppeared = true;
            xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
            iNextHardUpdate = 76;
            iCounterAtLastAgressiveAction = iCounter - 150;
            xOwner.xBaseStats.bUntargetable = false;
        }

        /// <summary>
        /// Makes the boss a ghost with combat colliders off and untargetable, which is the state
        /// used while burrowed.
        /// </summary>
        public void Disappear() {
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xBaseStats.bUntargetable = true;
        }

        public override void OnUpdate() {
            Random rand = Program.GetTheGame().randomInLogic;

            // First server tick: the boss starts buried with one of two idle animations picked at
            // random.
            if (!bInited) {
                bInited = true;
                bAggro = true;

                if (GameSessionData.iBaseDifficulty > 0) {
                    fUnburrowDistance = 7f;
                }
                Disappear();
                if (rand.Next(2) == 0) {
                    xOwner.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                } else {
                    xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                }
            }

            // While a root exists, nothing below runs, counter and timer included. Once the root
            // is flagged for destruction, the boss plays recovery animation 30 or 31 by facing and
            // resumes on the next tick.
            if (xRootInstance != null) {
                if (xRootInstance.bToBeDestroyed) {
                    if (xOwner.byAnimationDirection == 1) {
                        xOwner.xRenderComponent.SwitchAnimation(30, Animation.CancelOptions.IgnoreIfPlaying);
                    } else {
                        xOwner.xRenderComponent.SwitchAnimation(31, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    xRootInstance = null;
                }
            } else {
                iCounter++;
                iNextHardUpdate--;
                // State 5 is the dive, handled as on the client except that animation sync is not
                // touched.
                if (iMeriGoRoundLogic == 5) {
                    iAppearAtTarget--;
                    Vector2 v2Dig = Vector2.Lerp(v2TargetToAppearAt, xOwner.xTransform.v2Pos, iAppearAtTarget / (float)iDiveTime);
                    AddDigEffect(v2Dig);
                    if (iAppearAtTarget <= 0) {
                        Appear();
                        xOwner.xTransform.SetBoth(v2TargetToAppearAt);
                        ushort iDir = 0;
                        if (xPlayerLockedOnto != null && xPlayerLockedOnto.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X) {
                            iDir = 1;
                        }
                        Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(10 + iDir));
                        iMeriGoRoundLogic = 2;
                    }
                } else {
                    if (iMeriGoRoundLogic == 6) {
                        if (iBlowUpCycle == 0) {
                            // Crates spawn only on even ticks while spawn animation 32 or 33
                            // plays; every fourth tick aims near the player's predicted position,
                            // and the other even ticks aim near the boss.
                            if (iCounter % 2 == 0 && (xOwner.xRenderComponent.iActiveAnimation == 32 || xOwner.xRenderComponent.iActiveAnimation == 33)) {
                                bool bNearPlayer = iCounter % 4 == 0;
                                Vector2 v2Target = Vector2.Zero;
                                int iIter = 0;
                                bool bSuccess = false;
                                Vector2 v2Area;
                                do {
                                    v2Area = xOwner.xTransform.v2Pos;
                                    if (bNearPlayer && xPlayerLockedOnto != null) {
                                        v2Area = xPlayerLockedOnto.GetBelievedPosition(0.4f);
                                    }
                                    // The offset is X in -150..149 and Y in -100..99; in
                                    // rogue-like mode the point is instead any spot in the current
                                    // room.
                                    v2Target = v2Area + new Vector2(-150 + CAS.RandomInLogic.Next(300), -100 + CAS.RandomInLogic.Next(200));
                                    if (CAS.GameMode == StateMaster.GameModes.RogueLike) {
                                        Rectangle recBounds = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds;
                                        v2Target = new Vector2(recBounds.Left + CAS.RandomInLogic.Next(recBounds.Width), recBounds.Top + CAS.RandomInLogic.Next(recBounds.Height));
                                    }
                                    // Up to 30 tries look for a point clear of static collision at
                                    // radius 8 on layer 1; if every try fails, the crate goes at
                                    // the boss.
                                    if (!Program.game._CollisionMaster_CheckVsStatic(v2Target, 8f, 1)) {
                                        bSuccess = true;
                                    }
                                    iIter++;
                                } while (!bSuccess && iIter < 30);
                                if (!bSuccess) {
                                    v2Target = xOwner.xTransform.v2Pos;
                                }
                                DamagingCrateArchetype xCarte = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.KingweedCrate, v2Target) as DamagingCrateArchetype;
                                // Each crate gets a 45-tick delay and 40 base damage.
                                xCarte.SetDelay(45);
                                xCarte.xAttackPhase.xStats.iBaseDamage = 40;
                                iThornsToSpawn--;
                                lxThorns.Add(xCarte);
                                // After the last crate, the next thorn phase will be a blow-up.
                                // The boss returns to state 2 and recovers, then waits 180 minus
                                // 10 per difficulty step ticks, floored at 80; e.g. 170 at
                                // difficulty 0.
                                if (iThornsToSpawn == 0) {
                                    iBlowUpCycle = 1;
                                    iMeriGoRoundLogic = 2;
                                    xOwner.xRenderComponent.SwitchAnimation((ushort)(30 + ((xOwner.byAnimationDirection == 3) ? 1 : 0)));
                                    iNextHardUpdate = Math.Max(180 - (CAS.DifficultySetting + 1) * 10, 80);
                                    // Resets the hitbox offset set by animation code 2.
                                    xOwner.xCollisionComponent.lxHitboxColliders[0].xLocalTransform.v2Pos.X = 0f;
                                }
                            }
                        } else {
                            // Blow-up timing counts from the wind-up start: exactly 130 ticks
                            // after it, every live crate switches to animation 100 and clients are
                            // told to do the same.
                            if (iCounter - 130 == iCounterAtLastThornSpawn) {
                                foreach (DamagingCrateArchetype current in lxThorns) {
                                    if (!current.bToBeDestroyed) {
                                        current.xRenderComponent.SwitchAnimation(100);
                                        current.SendNetworkInstruction(new float[]
                                        {
                                            9999f,
                                            100
                                        });
                                    }
                                }
                            }
                            // From 154 ticks on, one crate blows up every fourth tick. Destroyed
                            // crates are dropped from the front of the list, and the first live
                            // one is replaced by an explosion whose fresh spell ID is sent to
                            // clients.
                            if (iCounter - 154 >= iCounterAtLastThornSpawn && iCounter % 4 == 0) {
                                DamagingCrateArchetype xCrate3 = null;
                                while (lxThorns.Count > 0) {
                                    if (lxThorns[0].bToBeDestroyed) {
                                        lxThorns.RemoveAt(0);
                                        continue;
                                    }
                                    xCrate3 = lxThorns[0];
                                    break;
                                }
                                if (xCrate3 != null) {
                                    ushort iSpellID = ISpellInstance.iIDPool;
                                    ISpellInstance.iIDPool += 1;
                                    Vector2 v2Pos = xCrate3.xTransform.v2Pos;
                                    xCrate3.Destroy();
                                    CreateExplosion(v2Pos, iSpellID);
                                    SendClientInstruction(4, new float[]
                                    {
                                        v2Pos.X,
                                        v2Pos.Y,
                                        iSpellID
                                    });
                                } else {
                                    // No live crates remain: the next thorn phase spawns again,
                                    // and the boss recovers into state 2.
                                    iBlowUpCycle = 0;
                                    iMeriGoRoundLogic = 2;
                                    xOwner.xRenderComponent.SwitchAnimation((ushort)(30 + ((xOwner.byAnimationDirection == 3) ? 1 : 0)));
                                    iNextHardUpdate = Math.Max(180 - (CAS.DifficultySetting + 1) * 10, 80);
                                    xOwner.xCollisionComponent.lxHitboxColliders[0].xLocalTransform.v2Pos.X = 0f;
                                }
                            }
                        }
                    } else {
                        // State 7 is a 60-tick wind-up: every 14 ticks the boss is added to the
                        // recall list, and then it moves to state 6.
                        if (iMeriGoRoundLogic == 7) {
                            if (iCounter % 14 == 0) {
                                Program.game.xEntityMaster.lxToRecall.Add(xOwner);
                            }
                            if (iCounter - 60 >= iCounterAtLastThornSpawn) {
                                iMeriGoRoundLogic = 6;
                                // A spawn round places 16 crates plus 3 per difficulty modifier
                                // step; e.g. 22 at modifier 2.
                                iThornsToSpawn = 16 + CAS.DifficultyModifier * 3;
                                // Blow-up is kept only if a live crate lies within 75 of the
                                // locked player, or within 100 of the boss when nothing is locked;
                                // otherwise a new spawn round starts. Animation 28/29 starts
                                // spawning and 34/35 starts blow-up, chosen by facing 3.
                                bool bSpawning = false;
                                foreach (DamagingCrateArchetype xCrate4 in lxThorns) {
                                    if (!xCrate4.bToBeDestroyed) {
                                        if (xPlayerLockedOnto == null && Vector2.Distance(xOwner.xTransform.v2Pos, xCrate4.xTransform.v2Pos) < 100f) {
                                            bSpawning = true;
                                            break;
                                        }
                                        if (xPlayerLockedOnto != null && Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xCrate4.xTransform.v2Pos) < 75f) {
                                            bSpawning = true;
                                            break;
                                        }
                                    }
                                }
                                if (!bSpawning) {
                                    iBlowUpCycle = 0;
                                }
                                if (iBlowUpCycle == 0) {
                                    xOwner.xRenderComponent.SwitchAnimation((ushort)(28 + ((xOwner.byAnimationDirection == 3) ? 1 : 0)));
                                } else {
                                    xOwner.xRenderComponent.SwitchAnimation((ushort)(34 + ((xOwner.byAnimationDirection == 3) ? 1 : 0)));
                                }
                            }
                        }
                    }
                }
                // Decision pass: runs only when the timer has expired and the current animation
                // can be interrupted. The nearest hostile within the allowed distance becomes the
                // lock; with none, fDistance stays 50000 and the lock clears.
                if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && iNextHardUpdate <= 0) {
                    Game1 theGame = Program.GetTheGame();
                    float fDistance = 50000f;
                    WorldActor xNewTargetLock = null;
                    List<WorldActor> lxHostileFrames = theGame._Enemy_GetTargetList(this, true);
                    if (bAggro) {
                        foreach (WorldActor xFrame in lxHostileFrames) {
                            float fDis = Vector2.Distance(xFrame.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                            if (fDis < fFurthestAllowedDistance && fDis < fDistance) {
                                xNewTargetLock = xFrame;
                                fDistance = fDis;
                            }
                        }
                    }
                    if (xNewTargetLock == null) {
                        xPlayerLockedOnto = null;
                    } else {
                        xPlayerLockedOnto = (xLastPlayerLookat = xNewTargetLock);
                    }
                    // The idle state waits more than 60 ticks. Then, with a target within
                    // activation range, it attacks in a random direction, enters battle and tells
                    // clients to do the same.
                    if (iMeriGoRoundLogic == 0) {
                        if (iCounter > 60 && xNewTargetLock != null && fDistance < fActivationDistance) {
                            int iDir = CAS.RandomInLogic.Next(2);
                            Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(10 + iDir));
                            iMeriGoRoundLogic = 2;
                            (xOwner as Boss).EnterBattle();
                            SendClientInstruction(5, new float[0]);
                        }
                    } else {
                        // Burrowed: with no target the boss surfaces in place. Otherwise it
                        // surfaces facing the target once within unburrow distance, or after 300 +
                        // 60 per hostile ticks (e.g. 420 with two hostiles), and until then it
                        // rechecks every 4 ticks.
                        if (iMeriGoRoundLogic == 1) {
                            if (xPlayerLockedOnto == null) {
                                xOwner.xRenderComponent.SwitchAnimation(11, Animation.CancelOptions.IgnoreIfPlaying);
                                iMeriGoRoundLogic = 2;
                            } else {
                                if (fDistance < fUnburrowDistance || iCounter > iCounterAtBury + 300 + lxHostileFrames.Count * 60) {
                                    iMeriGoRoundLogic = 2;
                                    if (xPlayerLockedOnto.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X) {
                                        Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 11);
                                    } else {
                                        Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 10);
                                    }
                                } else {
                                    iNextHardUpdate = 4;
                                    v2RandMoveDir = Vector2.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                                }
                            }
                        } else {
                            // The deciding state rechecks every 30 ticks by default; more than 800
                            // ticks since the last wind-up starts a new one and ends the pass.
                            if (iMeriGoRoundLogic == 2) {
                                iNextHardUpdate = 30;
                                if (iCounterAtLastThornSpawn + 800 < iCounter) {
                                    iMeriGoRoundLogic = 7;
                                    iCounterAtLastThornSpawn = iCounter;
                                    xOwner.xRenderComponent.SwitchAnimation((ushort)(80 + ((xOwner.byAnimationDirection == 3) ? 1 : 0)));
                                    return;
                                }
                                // Turns the boss toward the last seen target: animation 6 with the
                                // target to the left plays 22, and animation 7 with it to the
                                // right plays 23.
                                if (xLastPlayerLookat != null) {
                                    if (xLastPlayerLookat.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X && xOwner.xRenderComponent.iActiveAnimation == 6) {
                                        xOwner.xRenderComponent.SwitchAnimation(22, Animation.CancelOptions.IgnoreIfPlaying);
                                        return;
                                    }
                                    if (xLastPlayerLookat.xTransform.v2Pos.X > xOwner.xTransform.v2Pos.X && xOwner.xRenderComponent.iActiveAnimation == 7) {
                                        xOwner.xRenderComponent.SwitchAnimation(23, Animation.CancelOptions.IgnoreIfPlaying);
                                        return;
                                    }
                                }
                                if (xPlayerLockedOnto != null) {
                                    // The close attack fires within attack range and within 600
                                    // ticks of the last dive. Its cooldown is 160 - 25 per player
                                    // - 10 per base difficulty; e.g. two players at difficulty 1
                                    // give 100.
                                    if (fDistance < fAttackDistance && iCounterAtLastDive + 600 >= iCounter) {
                                        iNextHardUpdate = 160 - 25 * Program.GetTheGame().dixPlayers.Count - 10 * GameSessionData.iBaseDifficulty;
                                        iCounterAtLastAgressiveAction = iCounter;
                                        if (xPlayerLockedOnto.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X) {
                                            Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 15);
                                        } else {
                                            Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 14);
                                        }
                                    }
                                    // A dive starts after more than 300 ticks without aggression
                                    // if the target is out of close range or the last dive is over
                                    // 600 ticks old; the boss burrows with animation 26 or 27 by
                                    // facing and enters state 1.
                                    if (iCounterAtLastAgressiveAction + 300 < iCounter && (fDistance > fAttackDistance || iCounterAtLastDive + 600 < iCounter)) {
                                        iCounterAtLastDive = iCounter;
                                        Program.GetTheGame()._Enemies_GetEnemiesByTarget(xPlayerLockedOnto);
                                        iMeriGoRoundLogic = 1;
                                        iCounterAtBury = iCounter;
                                        if (xOwner.byAnimationDirection == 1) {
                                            xOwner.xRenderComponent.SwitchAnimation(26, Animation.CancelOptions.IgnoreIfPlaying);
                                        } else {
                                            xOwner.xRenderComponent.SwitchAnimation(27, Animation.CancelOptions.IgnoreIfPlaying);
                                        }
                                    }
                                }
                            } else {
                                // State 100 alternates animations 7 and 29 every 120 ticks.
                                if (iMeriGoRoundLogic == 100) {
                                    iNextHardUpdate = 120;
                                    if (iSubMeri == 0) {
                                        iSubMeri++;
                                        xOwner.xRenderComponent.SwitchAnimation(7, Animation.CancelOptions.IgnoreIfPlaying);
                                    } else {
                                        iSubMeri = 0;
                                        xOwner.xRenderComponent.SwitchAnimation(29, Animation.CancelOptions.IgnoreIfPlaying);
                                    }
                                }
                            }
                        }
                    }
                }
                // The server position is copied on every tick the state machine runs.
                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase) {
            base.OnHitByAttack(xAtColData, xAtPhase);
            // Every hit brings the next dive 100 ticks closer.
            iCounterAtLastAgressiveAction -= 100;

            // Once hit, the boss keeps at least a 700-unit lock range for the rest of the fight.
            fFurthestAllowedDistance = Math.Max(fFurthestAllowedDistance, 700f);
            bEngaged = true;
            // A fire hit during animation 6 or 7 restarts the hit animation for the current facing
            // and frees any live root; other hits raise the root's force-cancel count instead.
            if (xAtPhase.xStats.enAttackElement == AttackStats.Element.Fire && xOwner.xRenderComponent.iActiveAnimation >= 6 && xOwner.xRenderComponent.iActiveAnimation <= 7) {
                xOwner.xRenderComponent.SwitchAnimation(xOwner.aiHitAnimation[xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection], Animation.CancelOptions.RestartIfPlaying);
                if (xRootInstance != null) {
                    xRootInstance.Free();
                }
            } else {
                if (xRootInstance != null) {
                    xRootInstance.IncrementForceCancel();
                }
            }
        }
    }
}

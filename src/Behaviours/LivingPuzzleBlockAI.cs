/*
 * Runs a block enemy that sleeps, wakes, then loops between short hops and periodic super jumps
 * toward a locked-on target, each landing ending in an attack, with super-jump landings spawning
 * linear shockwaves. The server picks actions in OnUpdate and in OnAnimationCallback, which
 * receives the prepare, end and attack phases of the jump animations. It sends numbered
 * instructions that InstructionsFromServer replays on clients, and clients run extra updates to
 * cover network delay. On defeat the block becomes a pushable object that trails smoke and, on
 * reaching v2FallDownAt, raises a puzzle flag.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// Collisions are switched off for the whole jump flight and restored by the attack phase of
    /// the animation callback.
    /// </summary>
    public class LivingPuzzleBlockAI : EnemyBehaviour
    {
        /// <summary>
        /// Only cleared when hit by an attack.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// The constructor overwrites this initial value with Sleeping.
        /// </summary>
        public Action enCurrentAction = Action.Chillin;
        /// <summary>
        /// Updates spent in the current action. It is reset to 0 on most transitions and set
        /// negative together with the "Wait" sub-action to add a pause after an attack.
        /// </summary>
        public int iCounter;
        private int iNextHardUpdate;
        public string sSubAction = "";
        /// <summary>
        /// Radius for picking a target and for accepting a taunt source; MakeAgressive and the
        /// roguelike mode raise it from 200 to 1000.
        /// </summary>
        public float fAggroDistance = 200f;
        private Item xTargetItem;
        private bool bGonnaDie;
        private int iCurrentSpeed;
        /// <summary>
        /// Position when smoke was last spawned while the defeated block is pushed; the next puffs
        /// appear once it has moved more than 1.5 from here.
        /// </summary>
        public Vector2 v2PositionAtLastSmokeSpawn = Vector2.Zero;
        public int ibitColliderLayerChangeAtDeath = 1;
        /// <summary>
        /// Zero means no fall-down spot; otherwise a defeated block pushed within 8 of it falls.
        /// </summary>
        public Vector2 v2FallDownAt = Vector2.Zero;
        /// <summary>
        /// Each travel update moves the block by one twenty-fourth of the gap between origin and
        /// target.
        /// </summary>
        private Vector2 v2JumpOrigin;
        private Vector2 v2JumpTarget;
        public bool bIncapacitated;
        public bool bSpawnedFromMimic;
        public bool bIsMoving;
        public SoundSystem.CueWrapper cuePushingSound;
        public bool bDojoVersion;
        /// <summary>
        /// First of the spell IDs used for the shockwaves; each wave uses this plus its index, so
        /// server and client spawn matching IDs.
        /// </summary>
        private ushort iShockwaveSpellID;
        /// <summary>
        /// Counts every update while not incapacitated, sleeping included, and serves as the clock
        /// for super-jump spacing.
        /// </summary>
        private int iExistCounter;
        private int iLastSuperJumpAt;

        /// <summary>
        /// Some members' numeric values double as animation indices: Walkin is 2, JumpPrepare 3 and
        /// JumpTraveling 4.
        /// </summary>
        public enum Action
        {
            Sleeping,
            Chillin,
            Walkin,
            JumpPrepare,
            JumpTraveling,
            JumpWaitForAttack,
            JumpAttack,
            SuperJumpPrepare,
            SuperJumpTraveling,
            SuperJumpWaitForAttack,
            SuperJumpAttack,
            TakingDamage,
            SpecialAttack
        }

        // SERVER
        public LivingPuzzleBlockAI(Enemy xEnemy)
        {
            // Every block starts asleep, and OnUpdate wakes it after 120 updates unless
            // SpecialConditionsOnSpawn skips this.
            enCurrentAction = Action.Sleeping;
            xOwner = xEnemy;
            xOwner.bEnableNetworkSynch_Server = false;      // Bloc's animations are too tied to game logics (e.g. alterable values) to be synched at behaviour level
            // In the roguelike mode the aggro radius is 1000 instead of 200.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                fAggroDistance = 1000;
        }

        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }

        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            // Locking onto the taunt source here makes the next jump aim at it.
            xPlayerLockedOnto = xTauntSource;
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            Kill();
        }

        public void Kill()
        {
            // The dojo block skips the pushable state: clients get instruction 6, which spawns the
            // same explosion and destroys their copy.
            if (bDojoVersion)
            {
                SendClientInstruction(6);
                Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionBombA, RenderMaster.SubRenderLayer.Unregistered,
                    Level.WorldRegion.NotLoaded));
                xOwner.bToBeDestroyed = true;
                return;
            }

            // The block now becomes a pushable object. Combat colliders go off, the movement
            // collider gets weight 30, and the smoke reference restarts at the current spot so
            // OnUpdate only trails smoke after a real push.
            xOwner.xRenderComponent.SwitchAnimation(9);
            bIncapacitated = true;
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.xMovementCollider.fWeight = 30;
            xOwner.xCollisionComponent.ChangeColliderLayer(ibitColliderLayerChangeAtDeath);
            v2PositionAtLastSmokeSpawn = xOwner.xTransform.v2Pos;

            // Position and behaviour sync are switched back on now that the block is no longer
            // driven by its animations.
            xOwner.bSyncNetworkPosition = true;     // This is to show it through the network that it is not together with a torch
            xOwner.bDefeated = true;
            xOwner.bEnableNetworkSynch_Server = true;

            // In the roguelike mode the wreck has no colliders at all; elsewhere only the movement
            // group stays on so players can push it.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            else
                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);

            // Clients get instruction 0 and run this same method, so a client never re-sends it.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                SendClientInstruction(0);
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                xOwner.xBaseStats.fMovementSpeed = 1f;
        }

        /// <summary>
        /// Same pushable end state as Kill, using animation 99. It has no collider layer change, no
        /// roguelike branch and no client instruction.
        /// </summary>
        public void InstaKill()
        {
            xOwner.xRenderComponent.SwitchAnimation(99);      // Destroyed with no animation
            bIncapacitated = true;
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.xMovementCollider.fWeight = 30;
            xOwner.bSyncNetworkPosition = true;
            xOwner.bDefeated = true;
            xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
            v2PositionAtLastSmokeSpawn = xOwner.xTransform.v2Pos;
            xOwner.bEnableNetworkSynch_Server = true;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                xOwner.xBaseStats.fMovementSpeed = 1f;
            // No further network synch necessary, case when the bloc is spawned after the Wizard zone is solved
        }

        /// <summary>
        /// HP grows by 40% per player above a 0.6 base. With 1 player the factor is 1.0; with 3
        /// players a 100 HP block gets 180 HP, and current HP is refilled to match.
        /// </summary>
        public override void ScaleForMultiplayer(int iNumberOfPlayers)
        {
            xOwner.xBaseStats.iBaseMaxHP = (int)(xOwner.xBaseStats.iBaseMaxHP * (0.6f + 0.4f * iNumberOfPlayers));
            xOwner.xBaseStats.iHP = xOwner.xBaseStats.iBaseMaxHP;
        }

        /// <summary>
        /// Clears the sub-action so a pending "Wait" does not carry into the new action.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        /// <summary>
        /// Message type 1 is written as action, sub-action and reset flag, in the order
        /// OnAdvancedNetworkMessage reads them back.
        /// </summary>
        private void SendAction(bool bResetCounter)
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
        /// A first value of exactly 1 skips the sleep: the block starts in Chillin with animation
        /// 2, the numeric value of Walkin.
        /// </summary>
        public override void SpecialConditionsOnSpawn(float[] afValues)
        {
            if (afValues.Length > 0)
                if (afValues[0] == 1f)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)Action.Walkin);
                    enCurrentAction = Action.Chillin;
                }
        }

        /// <summary>
        /// Unshielded hits draw a hit effect at the impact point. It is raised by this block's
        /// virtual height and attached to the transform of the owner of the passed stats, 10 units
        /// above it.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded && Program.game.bEffectsOn)
            {
                IEffect xAddedEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact,
                    SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xAddedEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight ;
                xAddedEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xAddedEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            }
        }

        // CLIENT
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Instruction IDs match the server calls: 0 Kill, 1 super-jump prepare, 2 fall
            // animation, 3 jump travel with target, 4 jump prepare, 5 super-jump travel with
            // target and spell ID, 6 dojo explosion.
            if (byInstructionID == 0)
                Kill();
            else if (byInstructionID == 1)
            {
                enCurrentAction = Action.SuperJumpPrepare;
                iCounter = 0;
                xOwner.xRenderComponent.SwitchAnimation(6);
            }
            else if (byInstructionID == 2)
                xOwner.xRenderComponent.SwitchAnimation(10);
            else if (byInstructionID == 3)
            {
                enCurrentAction = Action.JumpTraveling;
                iCounter = 0;
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                xOwner.xRenderComponent.SwitchAnimation((ushort)(Action.JumpTraveling));
                v2JumpOrigin = xOwner.xTransform.v2Pos;
                v2JumpTarget = new Vector2(afParams[0], afParams[1]);

                // The client starts the jump late, so OnClientUpdate runs one extra update per
                // frame for this many frames. With a delay of 10 frames, a normal jump gets 8
                // extra updates and a super jump gets 10.
                iClientDelayToCover = (int)(CAS.ClientDelayInFrames * 0.8f);
            }
            else if (byInstructionID == 4)
            {
                enCurrentAction = Action.JumpPrepare;
                iCounter = 0;
                xOwner.xRenderComponent.SwitchAnimation((ushort)(Action.JumpPrepare));
            }
            else if (byInstructionID == 5)
            {
                enCurrentAction = Action.SuperJumpTraveling;
                iCounter = 0;
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                xOwner.xRenderComponent.SwitchAnimation(7);
                v2JumpOrigin = xOwner.xTransform.v2Pos;
                v2JumpTarget = new Vector2(afParams[0], afParams[1]);
                // The server's reserved spell ID comes as a float, so the client's shockwaves get
                // the same IDs.
                iShockwaveSpellID = (ushort)afParams[2];

                iClientDelayToCover = (int)(CAS.ClientDelayInFrames * 1f);
            }
            else if (byInstructionID == 6)
            {
                Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionBombA, RenderMaster.SubRenderLayer.Unregistered,
                    Level.WorldRegion.NotLoaded));
                xOwner.bToBeDestroyed = true;
            }
        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byMessageType = msg.ReadByte();

            // Type 0 carries a new lock-on target; a null target drops the block back to Chillin
            // with a fresh counter.
            if (byMessageType == 0)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);

                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
            else if (byMessageType == 1)
            {
                // ChangeAction clears the sub-action, so the received one has to be read after it.
                Action enChangeTo = (Action)msg.ReadInt32();
                ChangeAction(enChangeTo);
                sSubAction = msg.ReadString();

                bool bResetCounter = msg.ReadBoolean();
                if (bResetCounter == true)
                    iCounter = 0;
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Once bGonnaDie is set, the random move direction is kept.
            if (!bGonnaDie)
            {
                v2RandMoveDir = Vector2.Zero;
            }

            base.OnHitByAttack(xAtColData, xAtPhase);
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
             // The level is 1 on difficulty setting 0. Elite blocks add 3 here, while OnUpdate
             // adds 4 for its own timings.
             int iDifficultyLevel = CAS.DifficultySetting + 1;
            if (bIsElite)
                iDifficultyLevel += 3;

            // The first animation value selects the jump kind (1 super, 0 normal) and the second
            // the phase (0 prepare, 1 end, 2 attack).
            if (xIns.xEvent.afAlterableValues[0] == 1)          // Super jump
            {
                if (xIns.xEvent.afAlterableValues[1] == 0)      // Prepare 
                {
                    // Only the server picks the target; clients start travel when instruction 5
                    // arrives.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                        return;

                    // Super-jump reach: difficulty setting 1 gives level 2, so the block jumps at
                    // most 110.
                    float fDistance = 70 + iDifficultyLevel * 20;
                    enCurrentAction = Action.SuperJumpTraveling;
                    iCounter = 0;
                    xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                    xOwner.xRenderComponent.SwitchAnimation(7);
                    v2JumpOrigin = xOwner.xTransform.v2Pos;

                    // The dojo block super-jumps in place.
                    if (bDojoVersion)
                        v2JumpTarget = xOwner.xTransform.v2Pos;
                    else
                    {
                        if (xPlayerLockedOnto == null)
                            v2JumpTarget = xOwner.xTransform.v2Pos + new Vector2(25, 25) * Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                        else
                        {
                            float fHeroDistance = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(0.4f));       // The jump cannot be more than fDistance
                            // Far targets are clamped to the reach along their direction. With a
                            // reach of 110 and a hero 200 away, the block lands 110 toward the
                            // hero; a hero 80 away is landed on directly.
                            if (fHeroDistance > fDistance)
                            {
                                Vector2 v2DirectionHero = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                                v2JumpTarget = v2JumpOrigin + v2DirectionHero * fDistance;
                            }
                            else
                                v2JumpTarget = xPlayerLockedOnto.GetBelievedPosition(0.4f);
                        }
                    }

                    // Ten IDs are reserved from the shared pool, which covers the at most 8
                    // shockwaves CreateShockwaves creates.
                    iShockwaveSpellID = ISpellInstance.iIDPool;
                    ISpellInstance.iIDPool += 10;

                    SendClientInstruction(5, v2JumpTarget.X, v2JumpTarget.Y, iShockwaveSpellID);
                }
                else if (xIns.xEvent.afAlterableValues[1] == 1)      // Jump end
                {
                    // OnUpdate may already have moved on after 24 travel updates; this check stops
                    // a late callback from resetting its counter.
                    if (enCurrentAction == Action.SuperJumpTraveling)           // Just to make sure that it had ended its traveling before switching attack
                    {
                        enCurrentAction = Action.SuperJumpWaitForAttack;
                        iCounter = 0;
                    }
                }
                else if (xIns.xEvent.afAlterableValues[1] == 2)     // Attack
                {
                    // Runs on server and clients alike, so each side spawns its own shockwaves
                    // with the same IDs.
                    Program.game.xCamera.SetShake(50);
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                    CreateShockwaves(iShockwaveSpellID);

                    // After landing, the server re-targets the closest actor within 300, and a
                    // taunt source inside the aggro radius takes precedence.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        float fDistance;
                        xPlayerLockedOnto = FindTarget(TargetSearchParameters.Closest, 300, out fDistance);
                        if (xTauntSource != null)
                        {
                            if (Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                                xPlayerLockedOnto = xTauntSource;
                        }
                    }
                }
            }

            if (xIns.xEvent.afAlterableValues[0] == 0)          // Normal jump
            {
                if (xIns.xEvent.afAlterableValues[1] == 0)      // Prepare 
                {
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                        return;
                    
                    // Hop reach is 50 plus 15 per level, or 50 plus 5 per level for a block
                    // spawned from a mimic. At level 1 that is 65 or 55.
                    float fDistance = 50 + iDifficultyLevel * 15;
                    if (bSpawnedFromMimic)
                        fDistance = 50 + iDifficultyLevel * 5;

                    enCurrentAction = Action.JumpTraveling;
                    iCounter = 0;
                    xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(Action.JumpTraveling));
                    v2JumpOrigin = xOwner.xTransform.v2Pos;

                    if (xPlayerLockedOnto == null)
                        v2JumpTarget = xOwner.xTransform.v2Pos + new Vector2(25, 25) * Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                    else
                    {
                        float fHeroDistance = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(0.4f));       // The jump cannot be more than fDistance
                        if (fHeroDistance > fDistance)
                        {
                            Vector2 v2DirectionHero = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                            v2JumpTarget = v2JumpOrigin + v2DirectionHero * fDistance;
                        }
                        else
                        {
                            v2JumpTarget = xPlayerLockedOnto.GetBelievedPosition(0.4f);
                        }
                    }

                    // Clients get the target coordinates so their flight matches the server's.
                    SendClientInstruction(3, v2JumpTarget.X, v2JumpTarget.Y);
                }
                else if (xIns.xEvent.afAlterableValues[1] == 1)      // Jump end
                {
                    if (enCurrentAction == Action.JumpTraveling)           // Just to make sure that it had ended its traveling before switching attack
                    {
                        enCurrentAction = Action.JumpWaitForAttack;
                        iCounter = 0;
                    }
                }
                else if (xIns.xEvent.afAlterableValues[1] == 2)     // Attack
                {
                    // The normal landing only restores collisions; it spawns no shockwaves.
                    Program.game.xCamera.SetShake(30);
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                }
            }
        }

        /// <summary>
        /// Waves leave the block's position in the four axis directions, plus four diagonals on
        /// difficulty setting 3 or for elites. They move at speed 3, or 4 on any setting above 0.
        /// </summary>
        public void CreateShockwaves(ushort iSpellIDStart)
        {
            int iWaves = 4;
            if (CAS.DifficultySetting == 3 || bIsElite)
                iWaves = 8;

            for (int i = 0; i < iWaves; i++)
            {
                float fIntialSpeed = 3 + (CAS.DifficultySetting > 0 ? 1 : 0);
                Vector2 v2Direction = new Vector2(-1,0);
                
                if (i == 0)
                    v2Direction = new Vector2(0,-1);
                else if (i == 1)
                    v2Direction = new Vector2(1, 0);
                else if (i == 2)
                    v2Direction = new Vector2(0, 1);
                else if (i == 3)
                    v2Direction = new Vector2(-1,0);
                else if (i == 4)
                    v2Direction = Utility.Normalize(new Vector2(0.5f, 0.5f));
                else if (i == 5)
                    v2Direction = Utility.Normalize(new Vector2(-0.5f, 0.5f));
                else if (i == 6)
                    v2Direction = Utility.Normalize(new Vector2(0.5f, -0.5f));
                else
                    v2Direction = Utility.Normalize(new Vector2(-0.5f, -0.5f));

                _EnemySpells_LinearShockwave xLWave;

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    xLWave = (_EnemySpells_LinearShockwave)Program.game._EntityMaster_AddSpellInstance((ushort)(iSpellIDStart + i),
                        SpellCodex.SpellTypes.EnemyLinearShockwave, xOwner, xOwner.xTransform.v2Pos, false,
                        fIntialSpeed, v2Direction.X, v2Direction.Y);
                else
                    xLWave = (_EnemySpells_LinearShockwave)Program.game._EntityMaster_AddSpellInstance((ushort)(iSpellIDStart + i),
                        SpellCodex.SpellTypes.EnemyLinearShockwave, xOwner, xOwner.xTransform.v2Pos, false,
                        fIntialSpeed, v2Direction.X, v2Direction.Y);

                // Each wave hits players and neutrals for the block's base attack times 1.5,
                // knocks back in its own travel direction, and breaks any guard short of a perfect
                // one.
                xLWave.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                xLWave.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                xLWave.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iBaseATK;
                xLWave.xAttackPhasePlayer.xStats.fDamageModifier = 1.5f;
                xLWave.xAttackPhasePlayer.xStats.fKnockBack = 30;
                xLWave.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Direction;
                xLWave.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                xLWave.v2Direction = v2Direction;
                xLWave.fVelocity = fIntialSpeed;
                // Network updates for the waves are off, and each machine moves its own copies
                // after spawning them from the attack callback.
                xLWave.bSendNetworkUpdates = false;
            }
        }

        public override void OnClientUpdate()
        {
            // Quick patch for the missing delay in animations
            OnUpdate();
            // On a client, one extra update is run per frame while iClientDelayToCover is above
            // zero. This catches the jump up by the network delay. The bInCatchUpUpdate flag stops the nested
            // OnUpdate call from running OnClientUpdate's catch-up again.
            if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                bInCatchUpUpdate = true;
                // The render component is advanced as well, so the animation, whose callbacks
                // drive the jump phases, keeps pace with the extra logic step.
                xOwner.xRenderComponent.Update();
                OnUpdate();
                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }

        public override void OnUpdate()
        {
            // A defeated block only handles push smoke and the fall-down check; the state machine
            // below no longer runs.
            if (bIncapacitated)
            {
                if (Vector2.Distance(xOwner.xTransform.v2Pos, v2PositionAtLastSmokeSpawn) > 1.5f)
                {
                    // The rock-moving sound starts again only when no cue is playing.
                    if (cuePushingSound == null || cuePushingSound.xCue.IsStopped)
                        cuePushingSound = Program.GetTheGame().xSoundSystem.PlayCue("PuzzleRockMove", xOwner.xTransform);

                    // Two puffs spawn 10 behind the block along its movement and are jittered
                    // sideways. Horizontal or diagonal movement shifts them in Y by -6 to 5, while
                    // purely vertical movement shifts them in X by -10 to 9.
                    Vector2 v2Diff = Utility.Normalize(xOwner.xTransform.v2Pos - v2PositionAtLastSmokeSpawn);
                    Vector2 v2Add = xOwner.xTransform.v2Pos - v2Diff * 10;
                    
                    if(v2Diff.X != 0)
                        v2Add.Y += -6 + CAS.RandomInVisual.Next(12);
                    else
                        v2Add.X += -10 + CAS.RandomInVisual.Next(20);

                    Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Add, SortedAnimated.SortedAnimatedEffects.Particle_SoftSmokeWhite,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                    v2Add = xOwner.xTransform.v2Pos - v2Diff * 10;

                    if (v2Diff.X != 0)
                        v2Add.Y += -6 + CAS.RandomInVisual.Next(12);
                    else
                        v2Add.X += -10 + CAS.RandomInVisual.Next(20);

                    Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Add, SortedAnimated.SortedAnimatedEffects.Particle_SoftSmokeWhite,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    v2PositionAtLastSmokeSpawn = xOwner.xTransform.v2Pos;
                }

                // Server only. The animation index check lets this fire once, since it switches to
                // 10; clients get instruction 2 for the same animation.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && v2FallDownAt != Vector2.Zero && xOwner.xRenderComponent.iActiveAnimation < 10
                    && Vector2.Distance(xOwner.xTransform.v2Pos, v2FallDownAt) < 8)
                {
                    xOwner.xRenderComponent.SwitchAnimation(10);
                    SendClientInstruction(2);
                    Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._Puzzle_008_WinterlandLivingBlockDefeated);
                }
                return;
            }

            // The counters advance before the bGonnaDie exit, so time still passes while the block
            // is about to die.
            iCounter++;
            iNextHardUpdate--;
            iExistCounter++;

            if (bGonnaDie)
                return;

            // A "Wait" holds all logic until iCounter climbs back to 0. A counter of -5 blocks
            // four updates and clears on the fifth.
            if (sSubAction == "Wait")
                if (iCounter >= 0)
                    sSubAction = "";
                else
                    return;

            int iDifficultyLevel = CAS.DifficultySetting + 1;
            if (bIsElite)
                iDifficultyLevel += 4;

            // The server wakes the block: animation 1 at 60 updates, then Chillin at 120.
            if (enCurrentAction == Action.Sleeping)
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;

                if (iCounter == 60)
                {
                    xOwner.xRenderComponent.SwitchAnimation(1);
                }
                else if (iCounter == 120)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = 0;
                }
            }
            else if (enCurrentAction == Action.Chillin)             // This includes all things before action
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;

                // A target is kept once found; only a taunt source within the aggro radius
                // replaces it.
                if (xPlayerLockedOnto == null)
                {
                    float fWho;
                    xPlayerLockedOnto = FindTarget(TargetSearchParameters.Closest, fAggroDistance, out fWho);
                }

                if (xTauntSource != null)
                {
                    if (Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                        xPlayerLockedOnto = xTauntSource;
                }

                // Idle time before the next jump: 45 updates at level 1, 25 for an elite on
                // setting 0 (level 5).
                int iWait = 50 - iDifficultyLevel * 5;

                if (iCounter >= iWait)
                {
                    // This always evaluates to 300. Because iLastSuperJumpAt starts at 0, the
                    // first super jump comes only once the block has existed for more than 300
                    // updates, and later ones at least 300 updates apart.
                    int iAllowNewSuperJump = (int)MathHelper.Max(300f, 140f);     // If a pair of blocks goes out of sync (e.g. one jumps to another one) they should not synch in taking super jumps

                    // The dojo block uses only super jumps.
                    if (iLastSuperJumpAt < iExistCounter - iAllowNewSuperJump || bDojoVersion)
                    {
                        SendClientInstruction(1);
                        enCurrentAction = Action.SuperJumpPrepare;
                        iCounter = 0;
                        xOwner.xRenderComponent.SwitchAnimation(6);
                        iLastSuperJumpAt = iExistCounter;
                    }
                    else
                    {
                        SendClientInstruction(4);
                        enCurrentAction = Action.JumpPrepare;
                        iCounter = 0;
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(Action.JumpPrepare));
                    }
                }
            }
            else if (enCurrentAction == Action.JumpTraveling)
            {
                // Travel is linear over 24 updates; the counter reaches 24 on the 24th step, when
                // the full gap has been covered.
                Vector2 v2Speed = (v2JumpTarget - v2JumpOrigin) / 24;
                xOwner.xTransform.v2Pos += v2Speed;

                if (iCounter >= 24)
                {
                    enCurrentAction = Action.JumpWaitForAttack;
                    iCounter = 0;
                }
            }
            else if (enCurrentAction == Action.JumpWaitForAttack)
            {
                // Landing pause: 13 updates at level 1, never fewer than 5.
                int iWaitHere = Math.Max(15 - iDifficultyLevel * 2,5);
                if (iCounter >= iWaitHere)
                {
                    enCurrentAction = Action.JumpAttack;
                    Program.game._Enemy_EnterAttackAnimation(xOwner, 5);
                    iCounter = 0;
                }
            }
            else if (enCurrentAction == Action.JumpAttack)
            {
                if (iCounter >= 10)                 // This is the cooldown of the attack
                {
                    // Cooldown is 5 per level, capped at 15.
                    int iAfterJumpCoolDown = 5 * iDifficultyLevel;
                    if(iAfterJumpCoolDown > 15)         // Not to spent too much time waiting, and not to try to attack the round the attack is in the middle of a combo. The normal cd is not few frames later that the attack enactment
                        iAfterJumpCoolDown = 15;

                    enCurrentAction = Action.Chillin;
                    // Level 1 sets the counter to -5 (a short "Wait"), level 2 to 0, and level 3
                    // or higher to 5, a head start toward the next jump.
                    iCounter = -10 + iAfterJumpCoolDown;   // This almost guarantees changes in behaviour after an attack, without adding anything to the attacking sequence as such
                    sSubAction = "Wait";
                }
            }
            else if (enCurrentAction == Action.SuperJumpTraveling)
            {
                Vector2 v2Speed = (v2JumpTarget - v2JumpOrigin) / 24;
                xOwner.xTransform.v2Pos += v2Speed;

                if (iCounter >= 24)
                {
                    enCurrentAction = Action.SuperJumpWaitForAttack;
                    iCounter = 0;
                }
            }
            else if (enCurrentAction == Action.SuperJumpWaitForAttack)
            {
                // Same landing pause as the normal jump.
                int iWaitHere = Math.Max(15 - iDifficultyLevel * 2, 5);
                if (iCounter >= iWaitHere)
                {
                    enCurrentAction = Action.SuperJumpAttack;
                    Program.game._Enemy_EnterAttackAnimation(xOwner, 8);
                    iCounter = 0;
                }
            }
            else if (enCurrentAction == Action.SuperJumpAttack)
            {
                if (iCounter >= 10)             // This is the cooldown of the attack
                {
                    enCurrentAction = Action.Chillin;
                    // After a super jump the block always waits 30 updates before counting toward
                    // its next jump.
                    iCounter = -30;
                    sSubAction = "Wait";
                }
            }
        }
    }
}

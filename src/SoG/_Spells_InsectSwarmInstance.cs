/*
 * Runs a summoned insect swarm whose health is also its remaining lifetime in frames. Init reads
 * the launch values and the owner, then SetInfo sizes that health and spawns a leader insect that
 * later followers flock to. Each Update moves the swarm, drains health, hides or restores insects
 * once health is below half, and tops up the flock every few frames. On the server only, Update
 * also seeks the nearest enemy, bites it on a rate-scaled counter and heals after kills. Clients
 * run the same Update without the server block, follow the server position through UpdatePosition
 * and apply numbered instructions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace SoG {
    public class _Spells_InsectSwarmInstance : ISummonInstance {
        /// <summary>
        /// Per-frame movement step before fVelocity scaling. The server points it at the target and
        /// scales it by 0.2 or 3, and decays it when idle. On clients, UpdatePosition overwrites
        /// it. Its X sign picks facing animation 4 or 5 for insects.
        /// </summary>
        public Vector2 v2Direction = Vector2.Zero;

        /// <summary>
        /// Client drift limit in UpdatePosition. Gaps below it close at normal speed, and larger
        /// gaps up to 400 close at 1.25 times speed.
        /// </summary>
        float fMaximumAllowedLocalDistance = 10f;

        /// <summary>
        /// Distance moved per frame along v2Direction. Insects get 1.5 times this as their maximum
        /// speed, or 3 times while the swarm rushes a target.
        /// </summary>
        public float fVelocity = 1f;

        public Vector2 v2AmbientWantDirection = Vector2.Zero;
        public Vector2 v2AmbientTravelDirection = Vector2.Zero;

        /// <summary>
        /// Frames since spawn, incremented near the start of each Update. It drives health drain,
        /// the spawn cadence, the 30-frame attack lock and the 60-frame retarget and idle delays.
        /// </summary>
        public int iExistTimer;

        public float fMaxVelocityAtDistance = 120f;
        public float fDistanceAtMove = 15f;

        public int iOwnerMATK;

        public int iSpellLvl;

        /// <summary>
        /// Starts at 300 so the first bite plays the attack cue. After each cue it must climb back
        /// to 100 frames before the next one.
        /// </summary>
        int iSoundCooldown = 300;

        /// <summary>
        /// Keeps the stalled-swarm death cue to a single play per swarm.
        /// </summary>
        bool bDeathSoundPlayed = false;

        public int iCooldown = 60;

        /// <summary>
        /// Rate factor. Idle drain is 1/f per frame, bloodlust drain is f per frame, and the bite
        /// counter grows by f per frame. Example: f = 2 drains 0.5 idle and 2 in bloodlust, and
        /// bites every 8 frames instead of 16. SetInfo adds it, rounded up, to the max health using
        /// its value at call time.
        /// </summary>
        public float fCSPDFactor = 1f;
        public float fCritMultiplier = 1f;

        /// <summary>
        /// Lifetime cap in frames. It is also the divisor for the kept-insect fraction and the base
        /// for kill heals.
        /// </summary>
        public int iSwarmMaxHealth = 300;
        /// <summary>
        /// Remaining lifetime in frames, fractional because of the 1/fCSPDFactor drain. At 0 or
        /// below, the server ends the swarm.
        /// </summary>
        public float fSwarmHealth = 300f;

        /// <summary>
        /// Gains fCSPDFactor each frame in bite range. One bite fires per 16 accumulated, and the
        /// remainder is kept.
        /// </summary>
        public float fAttackCounter = 0f;

        /// <summary>
        /// Limits the chew animation to one play per bite cycle; it is reset after each bite.
        /// </summary>
        bool bChewedThisRound = false;

        public int iCritBonusFlat;

        public int iRemoveAPCountDown = -1;

        /// <summary>
        /// Frame of the last kill; the target search waits 60 frames after it. Starting at -600
        /// lets the first search run at once.
        /// </summary>
        public int iCounterAtLastSwitch = -600;

        /// <summary>
        /// Last frame spent in bite range. Idle slowdown and the stall drain begin only 60 frames
        /// after it.
        /// </summary>
        public int iCounterAtLastAttack = 0;

        /// <summary>
        /// Number of hidden insects. Hiding takes the insect at index Count minus this minus one
        /// and then increments it, so hides move from the end of the list toward the leader at
        /// index 0. Random picks draw only from indices below Count minus this.
        /// </summary>
        public int iLostInsects = 0;

        /// <summary>
        /// Bites landed on the current target. It resets on retarget and scales the kill heal,
        /// where 6 bites give a full iMaxHP.
        /// </summary>
        public int iHitsOnCurrentTarget = 0;

        /// <summary>
        /// Current bite target. It changes only when the closest enemy differs from it, and nothing
        /// here sets it back to null.
        /// </summary>
        public WorldActor xOverrideTarget;

        /// <summary>
        /// Attack phase whose colliders the animation callback registers and places. Its stats
        /// carry the bite damage, category and crit bonus multiplier, and the callback indexes at
        /// least two colliders in it.
        /// </summary>
        public AttackPhase xAttackPhaseEnemy;

        public CollisionComponent xCollisionComponent = new CollisionComponent();

        /// <summary>
        /// Leader at index 0, with followers appended by AddButter. Hidden insects stay in the list
        /// with alpha 0.
        /// </summary>
        public List<AmbientFollowInsect> lxInsectSwarm = new List<AmbientFollowInsect>();

        /// <summary>
        /// Flock head that followers join; SpawnDemButters replaces it.
        /// </summary>
        AmbientFollowInsect xLeader;

        /// <summary>
        /// Spawn point for followers. SetInfo resets it to the current position, 15 lower at power
        /// 3 and up.
        /// </summary>
        public Vector2 v2StartPos;

        /// <summary>
        /// Reads four launch floats in order: virtual height, power level, speed and spell level.
        /// It then reads the owner's 64-bit id from the message. An id not in dixPlayers leaves
        /// xSpellOwner as it was. SetInfo runs last because its health formula needs the power and
        /// spell levels.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats) {
            v2StartPos = xTransform.v2Pos;
            xRenderComponent.fVirtualHeight = p_afInitFloats[0];
            iPowerLevel = (int)p_afInitFloats[1];
            fVelocity = p_afInitFloats[2];
            iSpellLvl = (int)p_afInitFloats[3];
            // Power 2 and up draw the swarm 10 units higher.
            if (iPowerLevel >= 2) {
                xRenderComponent.v2OffsetRenderPos.Y -= 10;
            }

            long iOwnerID = msg.ReadInt64();

            if (Program.GetTheGame().dixPlayers.ContainsKey(iOwnerID))
                xSpellOwner = Program.GetTheGame().dixPlayers[iOwnerID].xEntity;

            SetInfo();
            Program.game.xSoundSystem.PlayCue("insects_bzz", xTransform);
        }
        /// <summary>
        /// Sets lifetime to the power level's base seconds times 60, plus spell level times the
        /// per-level extra times 60, truncated. It then respawns the leader. Example: base 10,
        /// spell level 2, extra 0.5 gives 600 + 60 = 660 frames. Power levels outside 1 to 4 keep
        /// the current health values.
        /// </summary>
        public void SetInfo() {
            v2StartPos = xTransform.v2Pos;
            if (iPowerLevel >= 3) {
                v2StartPos.Y += 15;
            }
            if (iPowerLevel == 1) {
                iSwarmMaxHealth = SpellVariable.GetInt(SpellVariable.Handle.Spells_InsectSwarm_BaseDurationL1) * 60
                    + (int)(iSpellLvl * SpellVariable.Get(SpellVariable.Handle.Spells_InsectSwarm_AdditionalDuration) * 60f);
                fSwarmHealth = iSwarmMaxHealth;
            }
            else if (iPowerLevel == 2) {
                iSwarmMaxHealth = SpellVariable.GetInt(SpellVariable.Handle.Spells_InsectSwarm_BaseDurationL2) * 60
                    + (int)(iSpellLvl * SpellVariable.Get(SpellVariable.Handle.Spells_InsectSwarm_AdditionalDuration) * 60f);
                fSwarmHealth = iSwarmMaxHealth;
            }
            else if (iPowerLevel == 3) {
                iSwarmMaxHealth = SpellVariable.GetInt(SpellVariable.Handle.Spells_InsectSwarm_BaseDurationL3) * 60
                    + (int)(iSpellLvl * SpellVariable.Get(SpellVariable.Handle.Spells_InsectSwarm_AdditionalDuration) * 60f);
                fSwarmHealth = iSwarmMaxHealth;
            }
            else if (iPowerLevel == 4) {
                iSwarmMaxHealth = SpellVariable.GetInt(SpellVariable.Handle.Spells_InsectSwarm_BaseDurationL4) * 60
                    + (int)(iSpellLvl * SpellVariable.Get(SpellVariable.Handle.Spells_InsectSwarm_AdditionalDuration) * 60f);
                fSwarmHealth = iSwarmMaxHealth;
            }
            // Only the cap gets this bonus. With fCSPDFactor 1 the swarm starts one below its max,
            // which still counts as above half health.
            iSwarmMaxHealth += (int)Math.Ceiling(fCSPDFactor);
            SpawnDemButters();
        }
        /// <summary>
        /// Replaces the swarm with a single leader. Earlier insects are flagged for destruction and
        /// dropped. One insect of the power level's type then spawns at the current position and
        /// follows this summon's render component; power 1 and 2 use the level 1 type.
        /// </summary>
        public void SpawnDemButters() {
            foreach (DynamicEnvironment xEnv in lxInsectSwarm) {
                xEnv.bToBeDestroyed = true;
            }
            lxInsectSwarm.Clear();
            DynamicEnvironmentCodex.ObjectTypes enObjType = DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_Level1;
            if (iPowerLevel == 3)
                enObjType = DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_Level3;
            if (iPowerLevel == 4)
                enObjType = DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_Level4;
            xLeader = Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(enObjType, xTransform.v2Pos, 0, 1) as AmbientFollowInsect;
            xLeader.Follow(xRenderComponent, 8);
            xLeader.fMaxSpeed = fVelocity * 1.5f;
            if(enObjType == DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_Level3)
                xLeader.SetFlyBox(new Rectangle(0, 15, 28, 28));
            if (enObjType == DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_Level4)
                xLeader.SetFlyBox(new Rectangle(0, 15, 32, 32));
            // An X at or above zero, including standing still, picks animation 4; a negative X
            // picks 5.
            if (v2Direction.X >= 0)
                xLeader.xRenderComponent.SwitchAnimation(4);
            else
                xLeader.xRenderComponent.SwitchAnimation(5);
            lxInsectSwarm.Add(xLeader);
        }
        /// <summary>
        /// Spawns one follower at v2StartPos and hooks it to this render component and to the
        /// leader's flock. It is appended to the list, so it becomes the first candidate to hide.
        /// The xLeader parameter shadows the field, and Update passes the field.
        /// </summary>
        public void AddButter(DynamicEnvironmentCodex.ObjectTypes en, AmbientFollowInsect xLeader) {
            AmbientFollowInsect xNewInsect = Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(en, v2StartPos, 0, 1) as AmbientFollowInsect;
            // Default 20 by 20 fly box. Level 3 and 4 types replace it below with the same boxes
            // the leader gets.
            xNewInsect.SetFlyBox(new Rectangle(0, 0, 20, 20));
            xNewInsect.Follow(xRenderComponent, 8);
            xNewInsect.fMaxSpeed = fVelocity * 1.5f;
            xLeader.AddToFlock(xNewInsect);
            lxInsectSwarm.Add(xNewInsect);
            if (v2Direction.X >= 0)
                xNewInsect.xRenderComponent.SwitchAnimation(4);
            else
                xNewInsect.xRenderComponent.SwitchAnimation(5);

            if (en == DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_Level3)
                xNewInsect.SetFlyBox(new Rectangle(0, 15, 28, 28));
            if (en == DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_Level4)
                xNewInsect.SetFlyBox(new Rectangle(0, 15, 32, 32));
        }
        #region Override Methods
        /// <summary>
        /// Dispatches on the first event value. 0 destroys the summon, 1 registers the bite
        /// colliders, and 2 unregisters them and clears the hit list, so the next attack animation
        /// can hit the same targets again. Values 1 and 2 do nothing on clients.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns) {
            if (xIns.xEvent.afAlterableValues[0] == 0) {
                bToBeDestroyed = true;
                return;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1) {//time to attack
                if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                    return;

                xAttackPhaseEnemy.RegisterCurrent();

                // Animation 3 moves both colliders to x -7; otherwise they sit at x 10. The top
                // collider is at y -6, or -5 on the x 10 side, and the bottom one at y 9.
                if (xRenderComponent.iActiveAnimation == 3) {
                    xAttackPhaseEnemy.lxCurrentColliders[0].xLocalTransform.v2Pos = new Vector2(-7, -6);
                    xAttackPhaseEnemy.lxCurrentColliders[1].xLocalTransform.v2Pos = new Vector2(-7, 9);
                }
                else {
                    xAttackPhaseEnemy.lxCurrentColliders[0].xLocalTransform.v2Pos = new Vector2(10, -5);
                    xAttackPhaseEnemy.lxCurrentColliders[1].xLocalTransform.v2Pos = new Vector2(10, 9);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2) {//before hit, mostly resetting vars..
                if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                    return;

                xAttackPhaseEnemy.UnregisterCurrent();
                xAttackPhaseEnemy.lxHitEntities.Clear();
            }

        }
        /// <summary>
        /// Set by UpdatePosition when the client is more than 2 units off. It makes ClientUpdate
        /// re-face the insects once.
        /// </summary>
        bool bClientLook;
        /// <summary>
        /// Client side of SendClientInstruction. 0 adds a signed health delta (heals, and the -5
        /// stall drain), 1 starts the destroy countdown, 2 mirrors Kill, and 4 plays chew
        /// animations. 5 and 6 play the death and attack cues. Other ids are ignored.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams) {

            if (byInstructionID == 0)//adding spell hp from leeching the enemy
                fSwarmHealth += afParams[0];
            else if (byInstructionID == 1)
                iClientDestroyIn = 1;
            else if (byInstructionID == 2)
                fSwarmHealth = 1;
            else if (byInstructionID == 4) {
                // Picks three random visible insects, with repeats allowed. byAnimationDirection
                // below 2 selects animation 6, otherwise 7. Skipped when no insect is visible.
                if (lxInsectSwarm.Count - iLostInsects > 0) {
                    for (int i = 0; i < 3; i++) {
                        int iIndex = CAS.RandomInVisual.Next(lxInsectSwarm.Count - iLostInsects);
                        if(lxInsectSwarm[iIndex].byAnimationDirection < 2)
                            lxInsectSwarm[iIndex].xRenderComponent.SwitchAnimation(6);
                        else
                            lxInsectSwarm[iIndex].xRenderComponent.SwitchAnimation(7);
                    }
                }
            }
            else if (byInstructionID == 5)
                Program.game.xSoundSystem.PlayCue("insects_dead", xTransform);
            else if (byInstructionID == 6)
                Program.game.xSoundSystem.PlayCue("insects_attack", xTransform);
        }
        /// <summary>
        /// 0 means alive. Instruction 1 sets it to 1, and ClientUpdate counts it up, destroying the
        /// summon when it reaches 10, nine frames later.
        /// </summary>
        int iClientDestroyIn = 0;
        /// <summary>
        /// Runs the shared Update, which on a client moves, drains, hides or restores insects and
        /// spawns followers. When flagged, it then faces insects along v2Direction, leaving any
        /// playing animation 4 or above untouched.
        /// </summary>
        public override void ClientUpdate() {//client void..
            Update();

            if (v2Direction != Vector2.Zero && bClientLook) {
                byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2Direction);
                foreach (AmbientFollowInsect p_xInsect in lxInsectSwarm) {
                    if (p_xInsect.xRenderComponent.iActiveAnimation >= 4)
                        continue;
                    p_xInsect.xRenderComponent.SwitchAnimation(byDir);
                }
                bClientLook = false;
            }
            if (iClientDestroyIn > 0) {
                iClientDestroyIn++;
                if (iClientDestroyIn == 10)
                    bToBeDestroyed = true;
            }
        }

        public bool bDying = false;
        /// <summary>
        /// Cuts health to 1 here and on clients through instruction 2, instead of flagging
        /// destruction itself. Ending is left to the health check in Update.
        /// </summary>
        public void Kill() {
            fSwarmHealth = 1;
            SendClientInstruction(2);
        }

        /// <summary>
        /// Set when any enemy comes within 20 of the hitbox; nothing here clears it. Before it is
        /// set, the server only drifts and stalls. After it, drain becomes fCSPDFactor per frame
        /// and targeting runs.
        /// </summary>
        bool bBloodlust = false;

        public override void Update() {
            if (bDying)
                return;

            // Copies the owner's fade so the swarm fades with it. The cast expects a PlayerEntity
            // owner.
            if (xSpellOwner != null)
                xRenderComponent.fAlpha = (xSpellOwner as PlayerEntity).xRenderComponent.fAlpha;

            xTransform.v2Pos += v2Direction * fVelocity;

            iExistTimer++;
            iSoundCooldown++;

            // Drain starts on frame 1. Example: fCSPDFactor 1.25 drains 0.8 per frame before
            // bloodlust and 1.25 after.
            if(iExistTimer > 0)
                if (!bBloodlust)
                    fSwarmHealth -= 1f / fCSPDFactor;
                else
                    fSwarmHealth -= fCSPDFactor;

            // Maps health to the fraction of insects kept: full above half health, then linear
            // down to 0. Example: 13 insects at 25% health give 0.5, so (int)(0.5 * 13) = 6
            // insects should be hidden.
            float fInsectPercent = fSwarmHealth / iSwarmMaxHealth;
            if (fInsectPercent > 0.5f)
                fInsectPercent = 1;
            else
                fInsectPercent = fInsectPercent / 0.5f;

            // Changes at most one insect per frame toward the target hidden count, so losses and
            // regrowth play out over several frames.
            if ((int)((1 - fInsectPercent) * lxInsectSwarm.Count) > iLostInsects) {
                if (lxInsectSwarm.Count - iLostInsects - 1 >= 0) {
                    int iIndex = lxInsectSwarm.Count - iLostInsects - 1;
                    if (iIndex < 0)
                        iIndex = 0;
                    else if (iIndex >= lxInsectSwarm.Count)
                        iIndex = lxInsectSwarm.Count - 1;
                    AmbientFollowInsect xInsect = lxInsectSwarm[iIndex];
                    xInsect.xRenderComponent.fAlpha = 0;
                    _Effect_MovingAnimated xEffect;
                    // Power 1 and 2 share the level 1 death effect, 3 uses level 3, and 4 and
                    // above use level 4. The effect copies the insect's height and render offset
                    // so it appears where the insect was drawn.
                    if (iPowerLevel < 3)
                        xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xInsect.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Earth_InsectDeathLvl1,
                            new Vector2(0, 0.9f), 120));
                    else if (iPowerLevel == 3)
                        xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xInsect.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Earth_InsectDeathLvl3,
                            new Vector2(0, 0.9f), 120));
                    else
                        xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xInsect.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Earth_InsectDeathLvl4,
                            new Vector2(0, 0.9f), 120));
                    xEffect.xRenderComponent.fVirtualHeight = xInsect.xRenderComponent.fVirtualHeight;
                    xEffect.xRenderComponent.v2OffsetRenderPos = xInsect.xRenderComponent.v2OffsetRenderPos;
                    iLostInsects++;
                }
            }
            else if ((int)((1 - fInsectPercent) * lxInsectSwarm.Count) < iLostInsects) {
                if (lxInsectSwarm.Count > iLostInsects) {
                    if (lxInsectSwarm.Count - iLostInsects - 1 >= 0) {
                        int iIndex = lxInsectSwarm.Count - iLostInsects - 1;
                        if (iIndex < 0)
                            iIndex = 0;
                        else if (iIndex >= lxInsectSwarm.Count)
                            iIndex = lxInsectSwarm.Count - 1;
                        AmbientFollowInsect xInsect = lxInsectSwarm[iIndex];

                        xInsect.xRenderComponent.fAlpha = 1;
                        if (v2Direction.X >= 0)
                            xInsect.xRenderComponent.SwitchAnimation(4);
                        else
                            xInsect.xRenderComponent.SwitchAnimation(5);

                        SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xInsect.xTransform.v2Pos + xInsect.xRenderComponent.v2OffsetRenderPos, SortedAnimated.SortedAnimatedEffects.WaterLeafRings,
                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        xEffect.xRenderComponent.AsAnimated().fAnimationTimeWarp = 2;
                        xEffect.xRenderComponent.fVirtualHeight = xInsect.xRenderComponent.fVirtualHeight + 10;
                        iLostInsects--;
                    }
                }
            }

            // Only the server destroys the swarm on empty health and tells clients with
            // instruction 1. Clients wait for that instruction.
            if (fSwarmHealth <= 0) {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
                    bToBeDestroyed = true;
                    SendClientInstruction(1);
                }
            }

            #region getting new members
            // Adds two insects at a time: every 4 frames below 12 insects at power 1 and 2, and
            // every 8 frames below 6 at power 3 or below 5 at power 4. Starting from the leader
            // alone, this stops at 13, 7 and 5 insects. A larger Count also raises the hidden
            // target above.
            if (((iPowerLevel < 3 && lxInsectSwarm.Count < 12 && iExistTimer % 4 == 0) || (iPowerLevel == 3 && lxInsectSwarm.Count < 6 && iExistTimer % 8 == 0) || (iPowerLevel == 4 && lxInsectSwarm.Count < 5 && iExistTimer % 8 == 0))) {
                if (iPowerLevel == 1) {
                    AddButter(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_Level1, xLeader);
                    AddButter(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_Level1, xLeader);
                }
                else if(iPowerLevel == 2){
                    AddButter(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_Level1, xLeader);
                    AddButter(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_Level1, xLeader);
                }
                else if(iPowerLevel == 3) {
                    AddButter(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_Level3, xLeader);
                    AddButter(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_Level3, xLeader);
                }
                else if (iPowerLevel == 4) {
                    AddButter(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_Level4, xLeader);
                    AddButter(DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_Level4, xLeader);
                }
            }
            #endregion

            #region server Stuff
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
                // A dead owner triggers Kill. The rest of the frame is skipped, including the
                // v2ServerPos update.
                if ((xSpellOwner as PlayerEntity).Owner.xViewStats.bIsDead) {
                    Kill();
                    return;
                }

                // Before bloodlust the server only looks 20 units out. Finding an enemy takes
                // effect next frame, because this branch still runs to its return.
                if (!bBloodlust) {
                    Enemy xClose = Program.GetTheGame()._Enemies_GetClosestEnemyByDistanceToHitbox(xTransform.v2Pos, 20, xCollisionComponent.xMovementCollider);
                    if (xClose != null) {
                        bBloodlust = true;
                    }
                    #region stopping until another  enemy is spotted..
                    // 60 frames after the last in-range frame, the swarm slows 2% per frame, then
                    // stops with every insect holding still. Below speed 0.8 it also loses 5
                    // health per frame on top of normal drain, mirrored by instruction 0.
                    if (iExistTimer > iCounterAtLastAttack + 60) {
                        if (v2Direction.Length() > 0.1f) {
                            v2Direction *= 0.98f;
                        }
                        else {
                            v2Direction = Vector2.Zero;
                            foreach (AmbientFollowInsect p_xInsect in lxInsectSwarm) {
                                p_xInsect.bStayPut = true;
                            }
                        }
                        if (v2Direction.Length() < 0.8f) {
                            // Fires once, when the stalled swarm is under 360 health. At 6 per
                            // frame with fCSPDFactor 1, that leaves about 60 frames.
                            if (!bDeathSoundPlayed && fSwarmHealth < 360) {
                                bDeathSoundPlayed = true;
                                Program.game.xSoundSystem.PlayCue("insects_dead", xTransform);
                                SendClientInstruction(5);
                            }
                            float fLifeSteal = 5;
                            fSwarmHealth -= fLifeSteal;
                            SendClientInstruction(0, -fLifeSteal);
                        }
                    }
                    #endregion

                    // Clients track this position in UpdatePosition.
                    xTransform.v2ServerPos = xTransform.v2Pos;
                    return;
                }

                #region attacking stuffs

                Game1 xGame = Program.GetTheGame();

                // No bites during the first 30 frames, while passive, or while a player owner is
                // not fully targetable.
                bool bStopAttack = iExistTimer < 30 || (bPassive || xSpellOwner.enEntityType == IEntity.EntityType.Player && !((xSpellOwner as PlayerEntity).enTargetable == PlayerEntity.Targetable.Full));
                bool bAttacked = false;

                //step I: find target: using (accurate)hitbox
                #region StepI: Find Target
                if (!bStopAttack && !bPassive && iExistTimer > iCounterAtLastSwitch + 60) {
                    // Searches 150 units out, not within 60 frames of a kill, and ignores chickens
                    // and defeated enemies. A new closest enemy becomes the target and resets the
                    // hit count, and the frame ends there, so movement toward it starts next
                    // frame.
                    Enemy xClosestEnemy = Program.GetTheGame()._Enemies_GetClosestEnemyByDistanceToHitbox(xTransform.v2Pos, 150, xCollisionComponent.xMovementCollider);
                    if (xClosestEnemy != null) {
                        if (xClosestEnemy.enType != EnemyCodex.EnemyTypes.Chicken && !xClosestEnemy.bDefeated) {
                            if (xOverrideTarget != xClosestEnemy) {
                                xOverrideTarget = xClosestEnemy;
                                iHitsOnCurrentTarget = 0;
                                return;
                            }
                            #region just moving at the "creep" for simplicity's sake
                            // Direction is renormalized every frame before the 0.2 or 3 scaling
                            // below, so those factors never compound. For Titan bodies the
                            // distance is to the nearest hitbox point, divided by 4, so bite range
                            // 5 reaches 20 units from the edge.
                            v2Direction = Utility.Normalize(xOverrideTarget.xTransform.v2Pos - xTransform.v2Pos);
                            float fDist = Vector2.Distance(xOverrideTarget.xTransform.v2Pos, xTransform.v2Pos);
                            if (xOverrideTarget is Enemy && (xOverrideTarget as Enemy).xBaseStats.enSize == BaseStats.BodySize.Titan) {
                                fDist = Vector2.Distance(xOverrideTarget.xCollisionComponent.GetClosestPositionToHitbox(xTransform.v2Pos), xTransform.v2Pos);
                                fDist /= 4f;
                            }
                            #endregion

                            // Each in-range frame adds fCSPDFactor to the counter, and a bite
                            // fires at 16 with the remainder kept. Example: 1.5 per frame bites at
                            // frames 11, 22 and 32.
                            if (fDist < 5) {
                                //TARGET FOUND + YOU "HIT"~!!: do effect
                                bAttacked = true;
                                iCounterAtLastAttack = iExistTimer;

                                int iAttackDelay = 16;

                                fAttackCounter += fCSPDFactor;
                                // Power 3 and up play a chew animation on three random visible
                                // insects once per cycle, when the counter reaches 6. Clients
                                // replay it through instruction 4 with their own random picks.
                                if (iPowerLevel >= 3 && fAttackCounter >= iAttackDelay - 10 && !bChewedThisRound) {
                                    if (lxInsectSwarm.Count - iLostInsects > 0) {
                                        for (int i = 0; i < 3; i++) {
                                            int iIndex = CAS.RandomInVisual.Next(lxInsectSwarm.Count - iLostInsects);
                                            if (lxInsectSwarm[iIndex].xTransform.v2Pos.X < xOverrideTarget.xTransform.v2Pos.X)
                                                lxInsectSwarm[iIndex].xRenderComponent.SwitchAnimation(6);
                                            else
                                                lxInsectSwarm[iIndex].xRenderComponent.SwitchAnimation(7);
                                        }
                                    }
                                    bChewedThisRound = true;
                                    SendClientInstruction(4);

                                }
                                if (fAttackCounter >= iAttackDelay) {
                                    #region Attack EM

                                    if (xOverrideTarget is Enemy) {
                                        // Base damage is 17% of MATK plus up to 5% random, or
                                        // 22.5% or 24% plus up to 10% at power 3 or 4. Example:
                                        // MATK 200 at power 1 gives 34 plus 0 to 9.
                                        float fDamage = iOwnerMATK * 0.17f + CAS.RandomInLogic.Next((int)(iOwnerMATK * 0.05f));
                                        if (iPowerLevel == 3)
                                            fDamage = iOwnerMATK * 0.225f + CAS.RandomInLogic.Next((int)(iOwnerMATK * 0.1f));
                                        if (iPowerLevel == 4)
                                            fDamage = iOwnerMATK * 0.24f + CAS.RandomInLogic.Next((int)(iOwnerMATK * 0.1f));


                                        if (xSpellOwner is PlayerEntity) {
                                            fDamage = AttackStats.ApplyMagicalBonusDamage((xSpellOwner as PlayerEntity).Owner, xOverrideTarget.xBaseStats, (int)fDamage);
                                            fDamage = AttackStats.ApplyEarthBonusDamage((xSpellOwner as PlayerEntity).Owner, xOverrideTarget.xBaseStats, (int)fDamage);
                                        }

                                        bool bKillingBlow = false;

                                        // Crit chance starts as the caster's bonus, scaled by the
                                        // target's vulnerability multiplier and fCritMultiplier.
                                        // Flat target and swarm bonuses and the temporary spell
                                        // bonus are then added. A roll of 0 to 99 must fall below
                                        // that chance times 1 plus the phase bonus multiplier.
                                        // xClosestEnemy equals xOverrideTarget here.
                                        int iCritChance = 0;
                                        BaseStats xCasterStats = (xSpellOwner as WorldActor).xBaseStats;
                                        BaseStats xTargetStats = xClosestEnemy.xBaseStats;

                                        if (xCasterStats != null)
                                            iCritChance = xCasterStats.iCritChanceBonus;

                                        iCritChance = (int)(iCritChance * xTargetStats.fCritVulnerabilityMultiplier * fCritMultiplier);
                                        iCritChance += xTargetStats.iCritVulnerabilityFlat + iCritBonusFlat;

                                        #region Buffs
                                        //buffs: powersurge
                                        iCritChance += xCasterStats.iSpellTemporaryCritChanceBonus;
                                        #endregion

                                        if (CAS.RandomInLogic.Next(100) < iCritChance * (1 + xAttackPhaseEnemy.xStats.fBonusCritMultiplier)) {
                                            bKillingBlow = true;
                                        }

                                        // A crit multiplies damage by 1 plus CritDMG percent, for
                                        // example 1.5 at CritDMG 50. It is passed to the damage
                                        // call as byte 5 instead of 0.
                                        if (bKillingBlow) {
                                            float fCritModifier = 1f + (xCasterStats.GetStatByEnum(EquipmentInfo.StatEnum.CritDMG) / 100.0f);
                                            fDamage *= fCritModifier;
                                        }

                                        // Flat 0.7 scaling, applied after crit and before the
                                        // attack-phase modifier and defense reduction.
                                        fDamage *= 0.7f;

                                        
                                        // Armor penetration comes from the power level, plus the
                                        // Echo card if it is in the owner's album. Power 1 gets
                                        // none from its level.
                                        float fArmorPen = 0;
                                        if (iPowerLevel == 2)
                                            fArmorPen += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level2);
                                        if (iPowerLevel == 3)
                                            fArmorPen += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level3);
                                        if (iPowerLevel == 4)
                                            fArmorPen += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level4);
                                        if ((xSpellOwner as PlayerEntity).Owner.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.TimeTemple_Echo))
                                            fArmorPen += SpellVariable.Get(SpellVariable.Handle.Card_Echo_ArPen);

                                        fDamage = (int)(fDamage * (Program.game._AttackStats_GetDamageModifier(xAttackPhaseEnemy,
                                            (xOverrideTarget as Enemy).xBaseStats)));

                                        // The phase carries this bite's damage and the spell
                                        // category for the hit handling that follows.
                                        xAttackPhaseEnemy.xStats.iBaseDamage = (int)fDamage;
                                        xAttackPhaseEnemy.xStats.enAttackCategory = AttackStats.Category.Spell;
                                        xGame._Enemy_TakeArbitraryDamage(xOverrideTarget as Enemy,
                                            xGame._AttackStats_CalculateDefenseReduction((int)fDamage, (xOverrideTarget as
                                                Enemy).xBaseStats, fArmorPen, true), bKillingBlow ? (byte)5 :
                                            (byte)0, xAttackPhaseEnemy);

                                        Enemy xTaredE = xOverrideTarget as Enemy;

                                        // OnHitByAttack receives the damage before defense
                                        // reduction.
                                        xTaredE.OnHitByAttack(new AttackCollisionData(false, xTransform.v2Pos, (int)fDamage,
                                            false), xAttackPhaseEnemy);

                                        // Updates the owner's last-hit display for normal-category
                                        // enemies, using the override name when one is set.
                                        if (xTaredE.bDisplayNameOnHit && xTaredE.xEnemyDescription.enCategory == EnemyDescription.Category.Normal) {
                                            if (xTaredE.sOverrideName == "")
                                                (xSpellOwner as PlayerEntity).Owner.xGUIStuff.xLastMonsterHit.Set(xTaredE.xEnemyDescription.sFullName, xTaredE);
                                            else
                                                (xSpellOwner as PlayerEntity).Owner.xGUIStuff.xLastMonsterHit.Set(
                                                    xTaredE.sOverrideName, xTaredE);
                                        }
                                    }

                                    // The attack cue plays at most once per 100 frames and reaches
                                    // clients through instruction 6.
                                    if (iSoundCooldown >= 100) {
                                        Program.game.xSoundSystem.PlayCue("insects_attack", xTransform);
                                        SendClientInstruction(6);
                                        iSoundCooldown = 0;
                                    }

                                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual),
                                        SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered,
                                        Level.WorldRegion.NotLoaded));

                                    

                                    // Counted before the kill check, so the killing bite also adds
                                    // to the heal.
                                    iHitsOnCurrentTarget++;
                                    //CONDITION: IF ENEMY IS DEAD THEN YOU ARE HEALED!: do effect!
                                    if (xOverrideTarget.xBaseStats.iHP <= 0) {

                                        // Kill-heal cap: full max health up to frame 180, then
                                        // shrinking linearly to zero at frame 780, but never below
                                        // 60. Example: max 660 at frame 480 gives 330; 3 bites
                                        // heal 330 * 3/6 = 165, trimmed so health stays at or
                                        // under 330. Nothing is sent if health already exceeds the
                                        // cap.
                                        int iMaxHP = iSwarmMaxHealth;
                                        if (iExistTimer > 180)
                                            iMaxHP = (int)(iSwarmMaxHealth * (1f - ((iExistTimer - 180) / 600f)));
                                        if (iMaxHP < 60)
                                            iMaxHP = 60;

                                        iCounterAtLastSwitch = iExistTimer;
                                        float fHealAmount = iMaxHP * (iHitsOnCurrentTarget / 6f);
                                        if (fSwarmHealth + fHealAmount > iMaxHP)
                                            fHealAmount = iMaxHP - fSwarmHealth;
                                        if (fHealAmount > 0) {
                                            fSwarmHealth += fHealAmount;
                                            SendClientInstruction(0, fHealAmount);
                                        }
                                    }

                                    bChewedThisRound = false;
                                    fAttackCounter -= iAttackDelay;
                                    #endregion
                                }
                                // Biting slows the swarm to 0.2 of its step and sets insects back
                                // to 1.5 times speed. Out of range, the swarm rushes at 3 times
                                // with insects allowed 3 times.
                                v2Direction *= 0.2f;
                                for (int i = 0; i < lxInsectSwarm.Count; i++) {
                                    lxInsectSwarm[i].fMaxSpeed = fVelocity * 1.5f;
                                }

                            }
                            else {
                                v2Direction *= 3;
                                for (int i = 0; i < lxInsectSwarm.Count; i++) {
                                    lxInsectSwarm[i].fMaxSpeed = fVelocity * 3;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region StepII: Idle (mostly) if target not found.
                // Without a target, or while attacking is blocked, the swarm slows 5% per frame
                // from 60 frames after the last in-range frame, and stops below 0.2.
                if (bStopAttack || xOverrideTarget == null) {
                    if (iExistTimer > iCounterAtLastAttack + 60) {
                        if (v2Direction.Length() > 0.2f) {
                            v2Direction *= 0.95f;
                        }
                        else
                            v2Direction = Vector2.Zero;
                    }
                }
                #endregion

                if (v2Direction != Vector2.Zero) {
                    // Faces insects along the movement direction unless within 10 of the target,
                    // leaving any playing animation 4 or above untouched. Insects hold still on
                    // frames with an in-range hit.
                    if (xOverrideTarget == null || Vector2.Distance(xTransform.v2Pos, xOverrideTarget.xTransform.v2Pos) > 10) {
                        byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2Direction);
                        foreach (AmbientFollowInsect p_xInsect in lxInsectSwarm) {
                            if (p_xInsect.xRenderComponent.iActiveAnimation < 4)
                                p_xInsect.xRenderComponent.SwitchAnimation(byDir);
                            if (bAttacked)
                                p_xInsect.bStayPut = true;
                            else
                                p_xInsect.bStayPut = false;
                        }
                    }
                }

                #endregion
                xTransform.v2ServerPos = xTransform.v2Pos; //EXPLANATION: Position client stuff
            }
            #endregion
        }
        /// <summary>
        /// Skipped while a push is active. The client snaps to the server position within 1.05
        /// steps, steps normally below fMaximumAllowedLocalDistance, snaps beyond 400, and
        /// otherwise steps at 1.25 times. Example with fVelocity 2: 2.1 away snaps, 6 steps 2, 50
        /// steps 2.5, and 500 snaps.
        /// </summary>
        public override void UpdatePosition() {//update client view
            if (xTransform.v2ServerPos != xTransform.v2Pos && xTransform.v2SmoothPush == Vector2.Zero) {
                // Overwrites v2Direction, which the client's Update movement and re-facing also
                // read.
                v2Direction = Vector2.Normalize(xTransform.v2ServerPos - xTransform.v2Pos);
                float fDist = Vector2.Distance(xTransform.v2ServerPos, xTransform.v2Pos);

                #region if the insect is too far from the client positioning, it should be all noticeable.
                if (fDist > 2)
                    bClientLook = true;
                #endregion

                if (fDist <= fVelocity * 1.05f) //quick precision so client can really sync
                    xTransform.v2Pos = xTransform.v2ServerPos;
                else if (fDist < fMaximumAllowedLocalDistance) { //regular minor adjustment, client should not notice this happening
                    xTransform.v2Pos += v2Direction * fVelocity;
                }
                else if (fDist > 400) { //it could even just be that the client looks at a way too far off insect.. reset it.
                    xTransform.v2Pos = xTransform.v2ServerPos;
                }
                else { // warping adjustment, the client might notice it coming towards you..
                    xTransform.v2Pos += v2Direction * fVelocity * 1.25f;
                }
            }

            xTransform.DoPush(1f);
        }
        #endregion
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats) {
        }
        /// <summary>
        /// Unregisters colliders, then flags every insect for destruction, since the insects were
        /// added to the game as separate objects.
        /// </summary>
        public override void OnDestroy() {
            if (xCollisionComponent != null) {
                xCollisionComponent.UnregisterAll();
            }
            foreach (AmbientFollowInsect xInsect in lxInsectSwarm) {
                xInsect.bToBeDestroyed = true;
            }
            base.OnDestroy();
        }
    }
}

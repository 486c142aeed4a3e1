/*
 * Runs one head of a water boss as a per-frame state machine. enCurrentAction and the string
 * sSubAction select the step, and iCounter is that step's frame clock. The head rises from the
 * water, idles, picks a headbutt or a season-specific breath attack, lies stunned, then returns to
 * its rest point. The neck is a chain of HydraBall sprites, interpolated each frame between a
 * fixed root and the head, with a wiggle and a post-impact wobble applied as render offsets. The
 * non-client side makes the choices and sends them as small messages that clients replay through
 * OnAdvancedNetworkMessage and InstructionsFromServer, while clients still run OnUpdate for
 * movement and visuals. When the head's season differs from the current render pass, it uses the
 * animation set 100 IDs higher and only ever headbutts; xHydraBagman supplies dead-head counts,
 * orb lighting and headbutt exclusivity.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

using SoG;

namespace Behaviours
{
        /// <summary>
        /// One instance per head, so every counter and flag here is per head; facts shared by heads
        /// come from xHydraBagman. Most calls on xHydraBagman are null-guarded, but the death
        /// sequence and the autumn shot call it directly, so those paths need it assigned.
        /// </summary>
        public class SeasonHydraAI : EnemyBehaviour
        {
            #region Variables
            /// <summary>
            /// The constructor raises this to 1000 in the RogueLike game mode.
            /// </summary>
            public float fAggroDistance = 200.0f;
            /// <summary>
            /// iCounter is the frame clock of the current step: most transitions reset it to 0, and
            /// Underwater sets it negative to delay the rise. iExistCounter only grows; it drives
            /// wiggle phase and decision timing. iNextHardUpdate is decremented each update and set
            /// to 20000 by Kill.
            /// </summary>
            private int iCounter, iExistCounter, iNextHardUpdate;
            /// <summary>
            /// Set once by Kill. Later Kill calls do nothing, OnUpdate switches to the
            /// fall-and-explode sequence, and the breath and rise sections are skipped.
            /// </summary>
            private bool bGonnaDie;
            /// <summary>
            /// Receives the fly direction handed to Kill and is zeroed by hits while alive; the
            /// fall itself moves the head toward v2RootPosition.
            /// </summary>
            private Vector2 v2RandMoveDir = Vector2.Zero;
            public Bagmen.SeasonHydraBagman xHydraBagman;
            /// <summary>
            /// The numeric value of this is sent over the network and range-checked in AbortBreath,
            /// so the member order of Action is part of the protocol.
            /// </summary>
            public Action enCurrentAction;
            /// <summary>
            /// Holds the sub-step within an action: "Breath", "Recover", "AlmostGo", "Going" or
            /// "Done". ChangeAction clears it, but the places that assign enCurrentAction directly
            /// leave it unchanged.
            /// </summary>
            public string sSubAction = "";
            /// <summary>
            /// iTurning is 0 when idle and +1 or -1 while a turn ripples along the neck;
            /// iTurnCounter counts that turn's frames from 0.
            /// </summary>
            public int iTurning, iTurnCounter;
            /// <summary>
            /// iTimeInSeason and iLastOrbLightAt share one clock that the evolve beam resets.
            /// iLastActionAt and iLastBreathAt are stamped from iExistCounter. The parity of
            /// iBreathsDone picks the winter breath target and sweep path.
            /// </summary>
            public int iTimeInSeason, iLastOrbLightAt, iLastActionAt, iLastBreathAt, iBreathsDone;
            /// <summary>
            /// Any positive value runs the evolve flash in OnUpdate, which counts it up to 6 and
            /// then back to 0.
            /// </summary>
            public int iEvolveCounter;
            /// <summary>
            /// While positive, the attack decision is forced to a headbutt; OnUpdate lowers it by
            /// one per update.
            /// </summary>
            public int iCannotBreathFor;
            /// <summary>
            /// Cleared while a lunge or breath is aimed so the auto-turn cannot flip the head
            /// mid-attack, and set again once the head is back at rest.
            /// </summary>
            public bool bTurningAllowed = true;
            /// <summary>
            /// 1 faces toward larger X and -1 toward smaller X, as the auto-turn test shows; most
            /// animation pairs use the lower ID for 1.
            /// </summary>
            public int iDirection = 1;
            /// <summary>
            /// Never read or written in this class.
            /// </summary>
            private int iCurrentSpeed;
            /// <summary>
            /// 0 means no wobble. HeadbuttCollide sets it to 1 and the neck loop keeps raising it,
            /// so later balls start their lift later.
            /// </summary>
            public int iNeckPostHeadbuttWobbleCycle;
            /// <summary>
            /// Unit direction of the current lunge or breath, from the head root toward the target.
            /// HeadbuttCollide may re-aim it, and may scale its Y part without renormalising.
            /// </summary>
            public Vector2 v2AttackDirection;
            /// <summary>
            /// Head position at the moment a lunge or breath starts.
            /// </summary>
            public Vector2 v2AttackSourcePosition;
            /// <summary>
            /// Frost beam of the winter breath. It exists only from the first breath frame until
            /// the sweep finishes or AbortBreath fades it.
            /// </summary>
            public Effect_Beam xBeamEffect;
            /// <summary>
            /// Index of the winter sweep leg: 0 is the first straight move from the start point,
            /// and higher values index the goal points in turn.
            /// </summary>
            public int iIceBreathPart;
            public Vector2 v2IceBreathDirection = Vector2.Zero;
            /// <summary>
            /// Point the frost beam currently hits. It starts at one of the two fixed start points
            /// and moves 3 units per update along v2IceBreathDirection.
            /// </summary>
            public Vector2 v2IceBreathTarget = Vector2.Zero;
            /// <summary>
            /// Floor decal that follows v2IceBreathTarget 4 units lower; it is destroyed together
            /// with the beam.
            /// </summary>
            public SortedAnimated xBeamGroundEffect;
            /// <summary>
            /// Point where the neck leaves the water. Ball 0 stays here, and the head is pulled
            /// back toward it on death.
            /// </summary>
            public Vector2 v2RootPosition;
            /// <summary>
            /// Resting head position, lxBalls.Count × 14 units above the root. Every wind-up and
            /// breath offsets from it, and StunToNormal returns here.
            /// </summary>
            public Vector2 v2HeadRoot;
            /// <summary>
            /// True from the moment a headbutt is chosen until partway through the stun, and
            /// cleared by Kill.
            /// </summary>
            public bool bInHeadbutt;
            /// <summary>
            /// Attack phase of the current lunge. It exists only on the non-client side, between
            /// launch and impact.
            /// </summary>
            private AttackPhase xHeadbuttAP;
            /// <summary>
            /// Flat static collider placed where the stunned head lies. It is registered 30 frames
            /// into the stun and removed at recovery or in Kill.
            /// </summary>
            public SphereCollider colHeadOnGround = new SphereCollider(17.0f, Vector2.Zero, 0, null);
            /// <summary>
            /// Neck segments. Index 0 sits at the root, and higher indices sit closer to the head.
            /// </summary>
            public List<HydraBall> lxBalls = new List<HydraBall>();
            private SoundSystem.CueWrapper xBreathCue; //Set while a breath plays
            /// <summary>
            /// Drops to 0 during wind-ups and the rise, and ramps back to 1 over 30 frames in the
            /// Recover and Done steps.
            /// </summary>
            public float fWiggleGrade = 1.0f; //On which magnitude should the hydra wiggle. Used to smoothen.
            /// <summary>
            /// The water the heads stand in; a headbutt lands below its bottom edge, between its sides.
            /// </summary>
            public Rectangle recWaterRec = new Rectangle(168, 186, 304, 64);
            /// <summary>
            /// Animation direction the head faces while rising out of the water.
            /// </summary>
            public byte byDirOnRise = 1;
            /// <summary>
            /// The mirror version's winter head sweeps its frost breath along these paths (start
            /// point first), taking them in turn.
            /// </summary>
            public List<List<Vector2>> llv2WinterHeadPaths = new List<List<Vector2>>()
            {
                new List<Vector2>() { new Vector2(508, 220), new Vector2(508, 257), new Vector2(425, 307), new Vector2(352, 263), new Vector2(285, 312), new Vector2(220, 264), new Vector2(146, 311), new Vector2(90, 312), new Vector2(84, 225) },
                new List<Vector2>() { new Vector2(555, 220), new Vector2(555, 300), new Vector2(491, 314), new Vector2(425, 264), new Vector2(353, 308), new Vector2(286, 264), new Vector2(218, 309), new Vector2(144, 261), new Vector2(145, 225) },
            };
            /// <summary>
            /// Set by Mirrorify. It makes the winter sweep read llv2WinterHeadPaths instead of the
            /// hard-coded goal chain in OnUpdate.
            /// </summary>
            public bool bMirrorVersion = false;
            #endregion

            /// <summary>
            /// Starts asleep and unhittable. Something outside this class sets bActive; Underwater
            /// starts the rise.
            /// </summary>
            public SeasonHydraAI(Enemy xEnemy) : base()
            {
                bActive = false; //sleeping hydra
                xOwner = xEnemy;

                // The RogueLike game mode widens the aggro range to 1000.
                if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike) { fAggroDistance = 1000.0f; }
                // The head-on-ground collider is flat.
                colHeadOnGround.bIsFlatCollider = true;
                //while we're in the intro, we're unhittable:
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                // Together with the disabled Combat group, this keeps the head unhittable. Only
                // the NormalAttack step turns both back on, so the head can be struck from its
                // launch until StunToNormal brings it home.
                xOwner.xBaseStats.bUntargetable = true;
            }
            /// <summary>
            /// Stacks the already-created balls upward from the root and puts the head just above
            /// the top one. Call it after lxBalls is filled; OnUpdate later reads lxBalls[0] and
            /// the last ball, so at least one ball is needed.
            /// </summary>
            public void InitBallzAndStuff(Vector2 v2RootPosition)
            {
                this.v2RootPosition = v2RootPosition;

                for (int i = 0; i < lxBalls.Count; i++)
                {
                    // Each ball gets a fresh transform 14 units higher than the one before.
                    // Example: root (320,240) with 5 balls gives Y 240, 226, 212, 198 and 184.
                    lxBalls[i].xRC.xTransform = new TransformComponent(v2RootPosition + (new Vector2(0, -14) * i));
                    // Ball sprites are registered for rendering here; the death sequence
                    // unregisters them one by one.
                    Program.game.xRenderMaster.RegisterSortedRenderComponent(lxBalls[i].xRC);
                }
                // Continuing the example, the head root is (320,170). The per-frame lerp in
                // OnUpdate, at i/Count of the way from the root, reproduces the same 14-unit
                // spacing while the head rests.
                v2HeadRoot = (lxBalls.Count * new Vector2(0, -14)) + v2RootPosition;
                xOwner.xTransform.v2Pos = v2HeadRoot;
                // If the head's season is not the current render pass, it starts on animation 100,
                // in line with the +100 offset used for off-season animations elsewhere.
                if ((xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Winter && RenderMaster.enCurrentPass != RenderMaster.PlayfieldRenderPass.Season_Winter) ||
                    (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Autumn && RenderMaster.enCurrentPass != RenderMaster.PlayfieldRenderPass.Season_Fall) ||
                    (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Summer && RenderMaster.enCurrentPass != RenderMaster.PlayfieldRenderPass.Season_Summer))
                { xOwner.xRenderComponent.SwitchAnimation(100); }
            }
            /// <summary>
            /// Builds a new list of the balls' render components in neck order, root first.
            /// </summary>
            public override List<RenderComponent> GetAttachedRendercomponents()
            {
                List<RenderComponent> lReturnMeTootles = new List<RenderComponent>();
                for (int i = 0; i < lxBalls.Count; i++)
                {
                    lReturnMeTootles.Add(lxBalls[i].xRC);
                }
                return lReturnMeTootles;
            }

            /// <summary>
            /// Only the non-client side runs the death. It kills locally, then sends instruction 0
            /// with the same vector so clients call Kill with identical motion.
            /// </summary>
            public override void OnDeathOverride(AttackPhase xKillingAP)
            {
                if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // The vector points from the killer to this head, away from the blow.
                    Vector2 v2Dir = Vector2.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                    float fModifier = xKillingAP.xStats.fDamageModifier;
                    // The killer's damage modifier scales the vector and is capped at 1.5.
                    // Example: a modifier of 2.0 gives a vector of length 1.5, and 0.8 gives 0.8.
                    if (fModifier > 1.5f) { fModifier = 1.5f; }
                    v2Dir *= fModifier;
                    Kill(v2Dir);
                    SendClientInstruction(0, v2Dir.X, v2Dir.Y);
                    // Reported after Kill, so the bagman sees a head already marked bGonnaDie.
                    xHydraBagman.ReportFinalBlow(this);
                }
            }
            /// <summary>
            /// Switches the head to its dying state. The bGonnaDie guard makes repeat calls, such
            /// as the local kill plus a relayed instruction, harmless.
            /// </summary>
            public void Kill(Vector2 v2FlyDir)
            {
                if (bGonnaDie) { return; }
                // The ground collider is removed in case the head dies while lying stunned.
                Program.game.xCollisionMaster.UnregisterStaticCollider(colHeadOnGround);

                // The fall sequence in OnUpdate times itself from iCounter 0.
                iCounter = 0;
                bInHeadbutt = false;
                Program.game.xSoundSystem.PlayCue("Hydra_Death", xOwner.xTransform);
                StopBreathSound();
                iNextHardUpdate = 20000;
                // Animations 27 and 28 are chosen by the owner's animation direction.
                // IgnoreIfPlaying keeps an already-running death animation from restarting.
                if (xOwner.byAnimationDirection == 1)
                    xOwner.xRenderComponent.SwitchAnimation(27, Animation.CancelOptions.IgnoreIfPlaying);
                else
                    xOwner.xRenderComponent.SwitchAnimation(28, Animation.CancelOptions.IgnoreIfPlaying);
                // A mid-lunge death stops the headbutt hitbox from dealing damage.
                if (xHeadbuttAP != null) { xHeadbuttAP.UnregisterCurrent(); }
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                // Movement colliders become ghosts so the falling head no longer blocks anything.
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
                v2RandMoveDir = v2FlyDir;
                xOwner.xAttackPhase.CancelPhase(); //sucky but we really need this to go away.
                xOwner.bSyncAnimationWithServer = false; //Stop syncing animation
                xOwner.bSyncNetworkPosition = false; //Stop syncing position

                // Set last; nothing above reads it.
                bGonnaDie = true;
            }
            /// <summary>
            /// Every transition that needs a fresh sub-step goes through here, because the clients
            /// mirror both fields.
            /// </summary>
            private void ChangeAction(Action enChangeTo)
            {
                enCurrentAction = enChangeTo;
                sSubAction = "";
            }
            /// <summary>
            /// Message type 1 layout: action as int, sub-step string, then a flag telling clients
            /// to zero iCounter. OnAdvancedNetworkMessage reads the fields in exactly this order.
            /// Only the server sends.
            /// </summary>
            private void SendAction(bool bResetCounter)
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage xMsg = CreateMessage();
                    xMsg.Write((byte)1);
                    xMsg.Write((int)enCurrentAction);
                    xMsg.Write(sSubAction);
                    xMsg.Write(bResetCounter);
                    SendMessage(xMsg);
                }
            }
            /// <summary>
            /// Clients run the full OnUpdate. The decisions inside are gated on the network role,
            /// so the client only advances movement, timers and visuals for the action the server
            /// sent.
            /// </summary>
            public override void OnClientUpdate()
            {
                OnUpdate();
            }
            public override void PlayerRemovedFromPlay(WorldActor xActor)
            {
            }

            /// <summary>
            /// Called when this head's attack lands on something.
            /// </summary>
            public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
            {
                if (!xAtColData.bShielded)
                {
                    if (Program.game.bEffectsOn)
                    {
                        // An unshielded hit spawns a spark at the impact point. It shares the
                        // victim's transform so it moves with them, 10 units up and lifted by this
                        // head's virtual height.
                        IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                        xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                        xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10.0f);
                    }
                }
                else
                {
                    // A perfect guard stops the lunge as if it hit a wall. Clients get instruction
                    // 1 with this position so their HeadbuttCollide starts from the same spot.
                    if (xBaseStats.iPerfectGuardBonus > 0)
                    {
                        SendClientInstruction(1, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
                        HeadbuttCollide();
                    }
                }
            }

            /// <summary>
            /// Replays host-side events by ID: 0 kills with the given fly vector, 1 snaps to a
            /// position and runs the impact, 2 draws a flame effect toward a point.
            /// </summary>
            public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
            {
                if (byInstructionID == 0) //kill
                {
                    Kill(new Vector2(afParams[0], afParams[1]));
                }
                else if (byInstructionID == 1)
                {
                    // Both the position and v2ServerPos are set to the host's impact point before
                    // the impact runs.
                    xOwner.xTransform.v2Pos = xOwner.xTransform.v2ServerPos = new Vector2(afParams[0], afParams[1]);
                    HeadbuttCollide();
                }
                else if (byInstructionID == 2)
                {
                    SpawnFlameBreathEffect(new Vector2(afParams[0], afParams[1]));
                }
            }

            /// <summary>
            /// Max HP scales as 0.2 + 0.8 × players. Example: base 1000 gives 1000 for one player,
            /// 1800 for two and 2600 for three. HP is then refilled from iMaxHP.
            /// </summary>
            public override void ScaleForMultiplayer(int iNumberOfPlayers)
            {
                xOwner.xBaseStats.iBaseMaxHP = (int)(xOwner.xBaseStats.iMaxHP * (0.2f + (0.8f * iNumberOfPlayers)));
                xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
            }

            /// <summary>
            /// Dispatches on the first byte: 0 is a target request or reply, 1 is an action change,
            /// 2 is a state request or the full state reply.
            /// </summary>
            public override void OnAdvancedNetworkMessage(InMessage msg)
            {
                byte byType = msg.ReadByte();
                if (byType == 0) // Asking for target
                {
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        // The client takes the server's target. A null target returns the head to
                        // idle with a fresh counter.
                        xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                        if (xPlayerLockedOnto == null) { ChangeAction(Action.Chillin); iCounter = 0; }
                    }
                    else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        // A client asked for the target, so the server answers with a type 0
                        // message.
                        SendTarget();
                    }
                }
                else if (byType == 1) //Action from server
                {
                    // Reads the SendAction layout in the same order: action, sub-step, reset flag.
                    Action afAction = (Action)msg.ReadInt32();
                    ChangeAction(afAction);
                    sSubAction = msg.ReadString();
                    if (msg.ReadBoolean()) { iCounter = 0; }
                    // Without a target, the client aims at its local player for now and asks the
                    // server for the real one; the type 0 reply replaces it.
                    if (xPlayerLockedOnto == null)
                    {
                        xPlayerLockedOnto = CAS.LocalPlayer.xEntity;
                        OutMessage xMsg = CreateMessage();
                        xMsg.Write((byte)0); //Tell server we wanto the target.
                        SendMessage(xMsg);
                    }
                    // Clients never run the attack choice, so the side effects of starting a
                    // breath are repeated here. iBreathsDone is incremented to keep the winter
                    // target parity in step with the server.
                    if (afAction == Action.BreathAttack_Prepare)
                    {
                        if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Winter)
                        {
                            iBreathsDone++;
                            xOwner.xRenderComponent.SwitchAnimation(12);
                            // Even counts start at (508,220) and odd counts at (555,220), which
                            // match the first points of the two mirror paths.
                            if (iBreathsDone % 2 == 0) { v2IceBreathTarget = new Vector2(508, 220); }
                            else { v2IceBreathTarget = new Vector2(555, 220); }
                            v2IceBreathDirection = new Vector2(0, 1);
                        }
                        else if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Summer) //We're in summer.
                        {
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(iDirection == 1 ? 12 : 13));
                        }
                        else if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Autumn) //We're in fall
                        {
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(iDirection == 1 ? 25 : 26));
                            // The autumn head stays locked in its facing for the whole breath.
                            bTurningAllowed = false;
                        }
                    }
                }
                else if (byType == 2) //New enemy join, server transfers all enemy info.
                {
                    // The client applies a full snapshot in the order the server writes it below.
                    // Any field added on one side must be added at the same place on the other.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        xOwner.xTransform.v2Pos = xOwner.xTransform.v2ServerPos = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                        enCurrentAction = (Action)msg.ReadInt32();
                        iCounter = msg.ReadInt32();
                        sSubAction = msg.ReadString();
                        iBreathsDone = msg.ReadInt32();
                        xOwner.xBaseStats.iBaseMaxHP = msg.ReadInt32();
                        xOwner.xBaseStats.iHP = msg.ReadInt32();
                        xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                        bActive = msg.ReadBoolean();
                        // Only a live, active head is made visible, the head and each ball at
                        // alpha 1. Otherwise they stay as Underwater left them.
                        if (bActive && xOwner.xBaseStats.iHP > 0)
                        {
                            xOwner.xRenderComponent.fAlpha = 1.0f;
                            for (int i = 0; i < lxBalls.Count; i++)
                            {
                                lxBalls[i].xRC.fAlpha = 1.0f;
                            }
                        }
                    }
                    else
                    {
                        //Send out the details.
                        OutMessage xMsg = CreateMessage();
                        // The server answers a type 2 request with position, action, counter,
                        // sub-step, breath count, HP pair, target and active flag.
                        xMsg.Write((byte)2);
                        xMsg.Write(xOwner.xTransform.v2Pos.X);
                        xMsg.Write(xOwner.xTransform.v2Pos.Y);
                        xMsg.Write((int)enCurrentAction);
                        xMsg.Write(iCounter);
                        xMsg.Write(sSubAction);
                        xMsg.Write(iBreathsDone);
                        xMsg.Write(xOwner.xBaseStats.iBaseMaxHP);
                        xMsg.Write(xOwner.xBaseStats.iHP);
                        Program.game._EntityMaster_WriteActor(xMsg, xPlayerLockedOnto);
                        xMsg.Write(bActive);
                        SendMessage(xMsg);
                    }
                }
            }
            /// <summary>
            /// Being hit cancels any leftover fly direction, except during the death.
            /// </summary>
            public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
            {
                if (!bGonnaDie)
                {
                    v2RandMoveDir = Vector2.Zero;
                }
                base.OnHitByAttack(xAtColData, xAtPhase);
            }
            /// <summary>
            /// An animation event whose first value is 0 stops the breath sound; other values are
            /// ignored.
            /// </summary>
            public override void OnAnimationCallback(AnimationInstruction xIns)
            {
                if (xIns.xEvent.afAlterableValues[0] == 0) //Stop playing breath sound.
                {
                    StopBreathSound();
                }
            }

            /// <summary>
            /// Draws one frame of fire breath: a main stream with an impact, two extra streams, and
            /// smoke on even iCounter values. Clients get the same visuals through instruction 2.
            /// </summary>
            public void SpawnFlameBreathEffect(Vector2 v2Target)
            {
                float fRand1 = (float)CAS.RandomInVisual.NextDouble();
                float fRand2 = (float)CAS.RandomInVisual.NextDouble();

                // The mouth sits 8 units below the head's origin, and 5 units to the right when
                // the current animation faces direction 1.
                Vector2 v2Source = xOwner.xTransform.v2Pos + new Vector2(0,8);
                if (xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1) { v2Source.X += 5; }    

                // The target is jittered by up to 10 units, so repeated frames spray around the
                // aim point.
                v2Target += Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 10 * (float)CAS.RandomInVisual.NextDouble();
                Vector2 v2Dir = Utility.Normalize(v2Target - v2Source);
                _Effect_TargetedAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_TargetedAnimated(v2Source, v2Target, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_SummerFlameBreath, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_SummerFlameBreath_Impact01,5.0f));
                xEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 8;

                // Each extra stream jitters the previous source by up to 8 units and the target by
                // up to 10. The offsets add up, so the second extra stream spreads the widest.
                for (int i = 0; i < 2; i++ )
                {
                    v2Source += Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8 * (float)CAS.RandomInVisual.NextDouble();
                    v2Target += Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 10 * (float)CAS.RandomInVisual.NextDouble();
                    v2Dir = Utility.Normalize(v2Target - v2Source);
                    xEffect = Program.game._EffectMaster_AddEffect(new _Effect_TargetedAnimated(v2Source, v2Target, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_SummerFlameBreath, SortedAnimated.SortedAnimatedEffects.None, 5.0f));
                    xEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 8;
                }

                // The smoke puff starts at the last jittered source and drifts along the last
                // stream direction at speed 2, drawn 60 above the head in dark grey at 70% alpha.
                if (iCounter % 2 == 0)
                {
                    _Effect_MovingAnimated xEffect2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Source, SortedAnimated.SortedAnimatedEffects.Particle_SoftSmokeWhite, v2Dir * 2, 30, 5, new Vector2(0.98f, 1f), RenderMaster.SubRenderLayer.Unregistered));
                    xEffect2.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight + 60;
                    xEffect2.xRenderComponent.fAlpha = 0.7f;
                    xEffect2.xRenderComponent.cColor = Color.DarkSlateGray;
                }
            }
            /// <summary>
            /// Launches one loose flame particle from the mouth. fRand2 falls in [0.5, 1.4), so the
            /// rotation ranges from −0.005π to about +0.022π and the speed from 1.5 to 4.2.
            /// </summary>
            public void CreateSubEffect(Vector2 v2Direction)
            {
                float fRand1 = (float)CAS.RandomInVisual.NextDouble();
                float fRand2 = ((float)CAS.RandomInVisual.NextDouble() * 0.9f) + 0.5f;
                Vector2 v2Source = xOwner.xTransform.v2Pos + new Vector2(0, 8);
                Vector2 v2Dir = v2Direction;
                v2Dir = Utility.RotateDirectionVector(v2Dir, -(MathHelper.Pi * 0.02f) + (MathHelper.Pi * 0.03f * fRand2));

                _Effect_MovingAnimated xEffect2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Source, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_SummerFlameBreath, v2Dir * fRand2 * 3, 60, 0, 0.99f, RenderMaster.SubRenderLayer.Unregistered));
                xEffect2.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 8;
            }
            /// <summary>
            /// Cancels a breath in progress and sends the head home through StunToNormal; any other
            /// action is left alone.
            /// </summary>
            public void AbortBreath()
            {
                // Uses the enum values 8 to 10, BreathAttack_Prepare through BreathAttack_Recover,
                // so those three members must stay adjacent and in order.
                if ((int)enCurrentAction >= (int)Action.BreathAttack_Prepare && (int)enCurrentAction <= (int)Action.BreathAttack_Recover)
                {
                    if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Summer)
                    {
                        ChangeAction(Action.StunToNormal); iCounter = 0;
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(iDirection == 1 ? 20 : 21));  
                    }
                    else if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Winter)
                    {
                        ChangeAction(Action.StunToNormal); iCounter = 0;
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(iDirection == 1 ? 20 : 21));
                        // The winter head must fade its beam and floor decal here, or they would
                        // stay on screen with nothing updating them.
                        if (xBeamEffect != null) { xBeamEffect.Fade(); xBeamEffect = null; }
                        if (xBeamGroundEffect != null) { xBeamGroundEffect.bToBeDestroyed = true; xBeamGroundEffect = null; }
                    }
                    else if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Autumn)
                    {
                        // Autumn keeps its current animation and only changes state.
                        ChangeAction(Action.StunToNormal); iCounter = 0;
                    }
                }
            }
            /// <summary>
            /// Ends a lunge on impact: stops the hitbox, shakes the camera, plays the impact
            /// animation, steers the slide-back so it stays near the water, and bursts leaves or
            /// snow.
            /// </summary>
            public void HeadbuttCollide()
            {
                // Off-season heads use the animation set 100 IDs higher.
                bool bRgb = false;
                if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Winter && RenderMaster.enCurrentPass != RenderMaster.PlayfieldRenderPass.Season_Winter)
                    bRgb = true;
                if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Autumn && RenderMaster.enCurrentPass != RenderMaster.PlayfieldRenderPass.Season_Fall)
                    bRgb = true;
                if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Summer && RenderMaster.enCurrentPass != RenderMaster.PlayfieldRenderPass.Season_Summer)
                    bRgb = true;

                // The hitbox is cleared first, so a second impact in the same frame cannot deal
                // damage again.
                if (xHeadbuttAP != null) { xHeadbuttAP.UnregisterCurrent(); xHeadbuttAP = null; }
                Program.game.xSoundSystem.PlayCue("Hydra_AttackImpact", xOwner.xTransform);
                // Starting the wobble at 1 makes the neck loop in OnUpdate begin lifting the balls
                // from the next update.
                iNeckPostHeadbuttWobbleCycle = 1;
                Program.game.xCamera.SetShake(30);
                iCounter = 0;
                ChangeAction(Action.AttackToStun);
                ushort iAnimationToPlay = (ushort)(iDirection == 1 ? 10 : 11);
                if (bRgb) { iAnimationToPlay += 100; }
                xOwner.xRenderComponent.SwitchAnimation(iAnimationToPlay);
                // The slide after impact moves against v2AttackDirection, so this estimates the
                // resting point 60 units back.
                Vector2 v2ThudPosition = (xOwner.xTransform.v2Pos - (v2AttackDirection * 60));
                // If that point lands past the water's left edge, the direction is re-aimed so the
                // slide heads for just inside the bottom-left corner; the right edge does the same
                // on its side.
                if (v2ThudPosition.X < recWaterRec.Left) //Correct if we're going too far westwards.
                {
                    v2AttackDirection = Utility.Normalize(xOwner.xTransform.v2Pos - new Vector2(recWaterRec.Left + 7, recWaterRec.Bottom + 3));
                }
                else if (v2ThudPosition.X > recWaterRec.Right) //Correct if we're going too far eastwards.
                {
                    v2AttackDirection = Utility.Normalize(xOwner.xTransform.v2Pos - new Vector2(recWaterRec.Right - 2, recWaterRec.Bottom + 3));
                }
                // This check still uses the thud point from before any re-aim. Example: head at Y
                // 280 with direction Y 1 gives a thud at 220, above the bottom edge at 250; f1
                // becomes 30 / 60 = 0.5, so direction Y halves and the slide ends near the bottom
                // edge. If the head itself is above that edge, the Y part is flipped.
                if (v2ThudPosition.Y < recWaterRec.Bottom) //Correct if we're going too far up.
                {
                    v2ThudPosition.Y = recWaterRec.Bottom;
                    float f1 = MathHelper.Distance(v2ThudPosition.Y, xOwner.xTransform.v2Pos.Y); f1 /= 60.0f;
                    v2AttackDirection.Y *= f1;
                    if (xOwner.xTransform.v2Pos.Y < recWaterRec.Bottom) { v2AttackDirection.Y *= -1; }
                }

                //The cloud (if he hits the cloud) of Autumn Hydra leaves:
                Random x2 = Program.GetTheGame().randomInVisual;
                // Winter bursts snowflakes, autumn picks a leaf colour per particle, and every
                // other type uses the tumbling leaf.
                SortedAnimated.SortedAnimatedEffects enLeafType = SortedAnimated.SortedAnimatedEffects.Leaf_Tumbling_AboveSorted;
                if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Winter) { enLeafType = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_SnowFlakeA; }
                // Forty particles. Odd ones take a stepped angle of π/4 × i plus up to π/4 of
                // jitter, which wraps around the circle several times.
                for (int i = 0; i < 40; i++)
                {
                    float fRad = (0.25f * MathHelper.Pi * i) + (float)x2.NextDouble() * 0.25f * MathHelper.Pi;
                    // Even-numbered particles are sent backward along the headbutt direction,
                    // spread over a half circle, with odd-numbered particles spread in a ring.
                    if (i % 2 == 0) //Half go back...
                    {
                        // Even particles are re-aimed into a half circle around the reversed
                        // attack direction.
                        fRad = Utility.Vector2ToRadiansReverse(-v2AttackDirection);
                        fRad += -MathHelper.PiOver2 + ((float)x2.NextDouble() * MathHelper.Pi);
                    }
                    if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Autumn)
                    {
                        int r = CAS.RandomInVisual.Next(3);
                        if (r == 0) { enLeafType = SortedAnimated.SortedAnimatedEffects._GUIEffects_SeasonChange_AutumnLeafOrange; }
                        else if (r == 1) { enLeafType = SortedAnimated.SortedAnimatedEffects._GUIEffects_SeasonChange_AutumnLeafRed; }
                        else { enLeafType = SortedAnimated.SortedAnimatedEffects._GUIEffects_SeasonChange_AutumnLeafYellow; }
                    }

                    Vector2 v2Dir = Utility.RadiansToVector2(fRad);
                    float fSigga = (float)x2.NextDouble();
                    // Speed is 1.5 to 3.5 and lifetime is 40 to 44 updates. The shared visual
                    // random source keeps gameplay randomness untouched.
                    _Effect_MovingAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos, enLeafType, v2Dir * (1.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2.0f), 40 + (int)(5.0f * fSigga), 25, 0.975f, RenderMaster.SubRenderLayer.Unregistered));
                    (xEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
                    // Each particle spins at a random rate between −0.25 and +0.25.
                    xEffect.fRotationMod = ((float)x2.NextDouble() * 0.5f) - 0.25f;
                }
            }
            /// <summary>
            /// Server-only. Writes message type 0 with the locked actor, which the client reads in
            /// OnAdvancedNetworkMessage.
            /// </summary>
            public void SendTarget()
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage xMsg = CreateMessage();
                    xMsg.Write((byte)0);
                    Program.game._EntityMaster_WriteActor(xMsg, xPlayerLockedOnto);
                    SendMessage(xMsg);
                }
            }

            /// <summary>
            /// Stops the current breath cue if one was ever started. The reference is kept, so a
            /// second stop hits the same cue.
            /// </summary>
            public void StopBreathSound()
            {
                if (xBreathCue != null) { xBreathCue.Stop(); }
            }

            /// <summary>
            /// Stops the previous cue first so breath loops never stack. Only summer and winter
            /// have a breath cue; autumn plays none.
            /// </summary>
            public void PlayBreathSound()
            {
                StopBreathSound();
                if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Summer)
                {
                    xBreathCue = Program.game.xSoundSystem.PlayCue("Hydra_FireBreath_Breathe", xOwner.xTransform);
                }
                else if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Winter)
                {
                    xBreathCue = Program.game.xSoundSystem.PlayCue("Hydra_IceBreath_Breathe", xOwner.xTransform);
                }
            }

            /// <summary>
            /// Defaults to true, so the type 2 request goes out only after something else sets it
            /// false; the server answers with the full snapshot.
            /// </summary>
            public bool bInitRequestSent = true; // If the owner of the controller was spawned over the net.
            /// <summary>
            /// Per-frame driver. It requests init, bails if dead or asleep, advances timers, runs
            /// the evolve flash and orb lighting, picks a target, and lays out the neck. It then
            /// runs the passive motion and the attack choice, then each action step, then the
            /// season-specific breath, then the rise from the water.
            /// </summary>
            public override void OnUpdate()
            {
                if (!bInitRequestSent)
                {
                    OutMessage x = CreateMessage();
                    x.Write((byte)2);
                    SendMessage(x);
                    bInitRequestSent = true;
                }

                if (xOwner.bToBeDestroyed || !bActive) { return; } //Head died, halt all AI.
                // True when the head's season is not the current render pass. It selects +100
                // animations, blocks orb lighting and evolve effects, and removes every breath
                // option from the attack choice.
                bool bNotInRightSeason =   ((xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Autumn && RenderMaster.enCurrentPass != RenderMaster.PlayfieldRenderPass.Season_Fall) ||
                                            (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Summer && RenderMaster.enCurrentPass != RenderMaster.PlayfieldRenderPass.Season_Summer)  ||
                                            (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Winter && RenderMaster.enCurrentPass != RenderMaster.PlayfieldRenderPass.Season_Winter));
                int iDeadHeads = 0;
                // More dead heads shorten waits and stuns and make attacks more frequent below.
                if (xHydraBagman != null) { iDeadHeads = xHydraBagman.GetDeadHeads(); }
                iCounter++; iExistCounter++; iTimeInSeason++;
                iNextHardUpdate--;
                // iCannotBreathFor counts down but never below 0.
                if (iCannotBreathFor > 0) { iCannotBreathFor--; } //If this guy has to refrain from breathing...
                
                {//Important arpect: evolving.
                    // The flash runs one step per update from the current value up to 6. Example:
                    // starting at 1, it flashes on the steps with values 1 to 5 and clears on
                    // reaching 6.
                    if (iEvolveCounter > 0)
                    {
                        float fFixingWhiteGrade = 1;
                        // Integer division gives 0 for steps 1 to 3 and 1 for steps 4 and 5, so
                        // the beam effect spawns on both of those steps while in season.
                        int iGodDammit = iEvolveCounter / 4;

                        // The in-season beam also restarts the season clock, breath count and orb
                        // timer, so breath minimums and orb spacing count from this point.
                        if (iGodDammit == 1 && !bNotInRightSeason) //When in the visible season, spawn an awesomesoft beam of glory.
                        {
                            SortedAnimated xTotallyCreateAFixingThisWillBeGlorious = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_EvolveEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                            xTotallyCreateAFixingThisWillBeGlorious.xRenderComponent.xTransform = xOwner.xTransform;
                            iTimeInSeason = 0;
                            iBreathsDone = 0;
                            iLastOrbLightAt = 0;
                        }
                        // On step 4 the animation flips between the in-season and off-season set,
                        // 100 IDs apart. fPassedTicks is saved and restored so the new set
                        // continues at the same frame.
                        if (iEvolveCounter == 4)
                        {
                            float fDamnFixing = xOwner.xRenderComponent.fPassedTicks; //I fix you! Hold still!!! This is all as fixing as IsFixed's class!
                            if (!bNotInRightSeason) { xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xRenderComponent.iActiveAnimation - 100)); xOwner.xRenderComponent.fPassedTicks = fDamnFixing; xOwner.xRenderComponent.Update(); }
                            else { xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xRenderComponent.iActiveAnimation + 100)); xOwner.xRenderComponent.fPassedTicks = fDamnFixing; xOwner.xRenderComponent.Update(); }
                        }
                        if (iGodDammit == 5) { fFixingWhiteGrade = 0.5f; }
                        if (!bNotInRightSeason)
                        {
                            // In season, each step re-applies the white flash shader with a pale
                            // yellow tint; step 6 clears both.
                            xOwner.xRenderComponent.SetEffect(Program.game.dsxEffects["FlashWhite"], 10);
                            xOwner.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFixingWhiteGrade;
                            xOwner.xRenderComponent.cColor = new Color(255, 255, 207);
                        }

                        iEvolveCounter++;
                        if (iEvolveCounter == 6) { iEvolveCounter = 0; xOwner.xRenderComponent.ClearEffect(); xOwner.xRenderComponent.cColor = Color.White; }
                    }
                }

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && !bNotInRightSeason)
                {
                    // Orbs light once the head has spent 1200 updates in season, then at most
                    // every 900 more, and only while idle and not evolving. Example: idle
                    // throughout gives 1200, 2100, 3000.
                    if (iTimeInSeason >= 1200 && iTimeInSeason >= (iLastOrbLightAt + 900) && iEvolveCounter == 0 && enCurrentAction == (int)Action.Chillin)
                    {
                        if (xHydraBagman != null) { xHydraBagman.LightOrbs(); }
                        iLastOrbLightAt = iTimeInSeason;
                    }
                }

                // Only the non-client side picks targets. It takes the first player in the target
                // list and tells clients at once.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && xPlayerLockedOnto == null) //if we don't have an enemy locked on
                {
                    List<WorldActor> lxEntries = Program.game._Enemy_GetTargetList(this, true);
                    foreach (WorldActor xActor in lxEntries) //find a player
                    {
                        if (xActor is PlayerEntity)
                        {
                            xPlayerLockedOnto = xActor as PlayerEntity;
                            SendTarget(); // let the zailence know.
                            break;
                        }
                    }
                }

                {//Create a start position for the attackpattern.
                    // The neck aims at the head's position, lowered to match the sprite during the
                    // death animations.
                    Vector2 v2StartHeadPos = xOwner.xTransform.v2Pos;
                    // Animations 27 to 30 lower the anchor by 13. The death animations 31 and 32
                    // lower it by 9, 5 and 2 on frames 7, 8 and 9.
                    if (xOwner.xRenderComponent.iActiveAnimation >= 27 && xOwner.xRenderComponent.iActiveAnimation <= 30) { v2StartHeadPos.Y -= 13; } //Dead
                    else if (xOwner.xRenderComponent.iActiveAnimation >= 31 && xOwner.xRenderComponent.iActiveAnimation <= 32) //Death
                    {
                        if(xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 7){ v2StartHeadPos.Y -= 9; }
                        else if(xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 8){ v2StartHeadPos.Y -= 5; }
                        else if(xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 9){ v2StartHeadPos.Y -= 2; }
                    }

                    // Ball positions here are still last update's; the lerp below moves them
                    // afterwards.
                    for (int i = 0; i < lxBalls.Count; i++)
                    {
                        lxBalls[i].Update();
                        // Above ball 0, a ball's virtual height grows with how far it sits above
                        // ball 0, plus its index, so the sort order follows height.
                        if (i > 0) { lxBalls[i].xRC.fVirtualHeight = lxBalls[0].xRC.xTransform.v2Pos.Y - lxBalls[i].xRC.xTransform.v2Pos.Y + i; }
                        // Balls at or below the root sink into negative heights. Example: with 6
                        // balls, ball 2 at root Y + 5 gets −4 × 4 = −16, and at root Y + 12 it
                        // gets −4.
                        if (lxBalls[i].xRC.xTransform.v2Pos.Y >= v2RootPosition.Y + 10) { lxBalls[i].xRC.fVirtualHeight = -(lxBalls.Count - i); }
                        else if (lxBalls[i].xRC.xTransform.v2Pos.Y >= v2RootPosition.Y) { lxBalls[i].xRC.fVirtualHeight = - (lxBalls.Count - i) * 4; }
                    }
                    // The head sorts above the neck by its height over ball 0 plus Count + 10.
                    // Example: root Y 240 with the head at 170 and 5 balls gives 85.
                    xOwner.xRenderComponent.fVirtualHeight = lxBalls[0].xRC.xTransform.v2Pos.Y - v2StartHeadPos.Y + (lxBalls.Count + 10);
                    // A head below the root, as during the rise, sorts at height 0.
                    if (xOwner.xTransform.v2Pos.Y > v2RootPosition.Y) { xOwner.xRenderComponent.fVirtualHeight = 0; }

                    bool bSkipUpdatingHead = false;
                    #region Passive details and behaviour (independent of what the AI is going to do)
                    {//Move the upper (free) part of the hydra thatway.
                        // Ball 0 keeps the root position. Ball i is placed i/Count of the way to
                        // the head anchor, so the neck stretches and shrinks with the head.
                        for (int i = 1; i < lxBalls.Count; i++)
                        {
                            float fPerc = i / (float)lxBalls.Count;
                            lxBalls[i].xRC.xTransform.v2Pos = Vector2.Lerp(v2RootPosition, v2StartHeadPos, fPerc);
                        }
                    }
                    {//Create a sinusoidal wiggle in the finger of the hydra.
                        for (int i = 0; i < lxBalls.Count; i++)
                        {
                            // Each ball's sine phase is offset by i/Count of a turn, so a wave
                            // runs along the neck.
                            float fRad = (i / (float)lxBalls.Count);
                            fRad *= MathHelper.TwoPi;
                            // Adding the root's X offsets the phase per head. Example: root X 300
                            // with iExistCounter 45 gives (345 mod 90) / 90 ≈ 0.83 of a turn.
                            float fSigga = (((float)iExistCounter + (int)v2RootPosition.X) % 90) / 90.0f; //A period of 90 frames.
                            fRad += MathHelper.TwoPi * fSigga;
                            float fModifYall = (float)Math.Sin(fRad);
                            // Horizontal sway of up to 6 units, scaled by fWiggleGrade.
                            lxBalls[i].xRC.v2OffsetRenderPos.X = fModifYall * 6.0f * fWiggleGrade;

                            // After an impact, each ball gets a lift that rises and falls over a
                            // 160-step window. Balls nearer the root start later: window start =
                            // (Count − i) × 15.
                            if (iNeckPostHeadbuttWobbleCycle > 0) //Make the wiggle wiggle about 3 times (More complex than just a negative cosinus)
                            {
                                int iStartPoint = (lxBalls.Count - i) * 15; //It's evenly divided around the back, start progresing to the next step as lower balls pass.
                                int iLength = 145;
                                iLength = 160;
                                if (iNeckPostHeadbuttWobbleCycle >= iStartPoint && iNeckPostHeadbuttWobbleCycle <= iStartPoint + iLength)
                                {
                                    // The window progress passes through Float_PauseInMiddleFrang
                                    // and is then arched by sin(π·p), so the lift starts and ends
                                    // at 0.
                                    float fProgress = (iNeckPostHeadbuttWobbleCycle - iStartPoint) / (float)iLength;
                                    fProgress = Utility.Float_PauseInMiddleFrang(fProgress);
                                    fProgress = (float)Math.Sin(fProgress * MathHelper.Pi); //Arch the cosinus to come down to 0, then include the initial sinusoidal wiggle with evenly spaced things.
                                    float fSigma = ((i * 6) + 3); //Distance from the head
                                    // Balls nearer the head lift more: 6i + 3 units at the arch's
                                    // peak.
                                    lxBalls[i].xRC.v2OffsetRenderPos.Y = -(fSigma * fProgress);
                                }
                                // The counter is raised once per ball inside this loop, so it
                                // grows by Count per update, and each ball in a frame sees a
                                // slightly later value.
                                iNeckPostHeadbuttWobbleCycle++;
                            }
                        }
                    }
                    {//More details.
                        if (!bSkipUpdatingHead)
                        {
                            // A phase of one full turn gives the head the same sine value as ball
                            // 0, so the head and the neck base sway together.
                            float fRad = 1;
                            fRad *= MathHelper.TwoPi;
                            float fSigga = (((float)iExistCounter + (int)v2RootPosition.X) % 90) / 90.0f; //A period of 90 frames.
                            fRad += MathHelper.TwoPi * fSigga;
                            float fModifYall = (float)Math.Sin(fRad);
                            xOwner.xRenderComponent.v2OffsetRenderPos.X = fModifYall * 6.0f * fWiggleGrade;
                        }

                        {//Auto turning
                            // A 20-unit dead zone on either side of the head keeps the head from
                            // flipping back and forth when the player stands near its X.
                            if(bTurningAllowed)
                            {
                                if (iDirection == 1 && iTurning == 0 && xPlayerLockedOnto != null && xPlayerLockedOnto.GetBelievedPosition(0.4f).X < xOwner.xTransform.v2Pos.X - 20) { iTurning = -1; iTurnCounter = 0; }
                                else if (iDirection == -1 && iTurning == 0 && xPlayerLockedOnto != null && xPlayerLockedOnto.GetBelievedPosition(0.4f).X > xOwner.xTransform.v2Pos.X + 20) { iTurning = 1; iTurnCounter = 0; }
                            }
                        }
                        {//During the prepare action, make the ends of the neck blink; to let the player know when he's going to attack
                            // Outside a lunge, while the top ball still shows one of the bend
                            // animations 4 to 7, balls above the head's level switch to the
                            // matching 8 to 11 set.
                            if (enCurrentAction != Action.NormalAttack && Utility.IsWithinRange(lxBalls[lxBalls.Count - 1].xRC.iActiveAnimation, 4, 7))
                            {
                                byte byNewAttackState;
                                // Direction X above 0.2 maps to 0 and below −0.2 to 3. Negative
                                // values down to −0.2 map to 2, and 0 to 0.2 maps to 1. Example:
                                // (−0.1, 0.99) gives 2, so animation 10.
                                if (v2AttackDirection.X > 0.2f) { byNewAttackState = 0; }
                                else if (v2AttackDirection.X < -0.2f) { byNewAttackState = 3; }
                                else if (v2AttackDirection.X < -0) { byNewAttackState = 2; }
                                else { byNewAttackState = 1; }

                                for (int i = 0; i < lxBalls.Count; i++)
                                {
                                    // A ball switches only while the head sits more than 7 × i
                                    // units above the root; otherwise it keeps its current
                                    // animation.
                                    if (xOwner.xTransform.v2Pos.Y + (7 * i) < v2RootPosition.Y) { lxBalls[i].xRC.SwitchAnimation((ushort)(byNewAttackState + 8)); }
                                }
                            }
                        }
                        {//During the turning action; iterate the process from top to bottom, rumbling
                            // The turn ripples from ball 0 at the root up the neck, one ball every
                            // 2 updates, and the head turns last.
                            if (iTurning != 0 && iTurning != 0)
                            {
                                int iStep = 2;
                                // Example with 5 balls: balls turn at counts 0, 2, 4, 6 and 8; at
                                // 10 the head turns and, since 10 equals 2 × 5, the turn ends and
                                // iDirection flips.
                                int iStart = iTurnCounter / iStep;
                                if (iTurnCounter % iStep == 0)
                                {
                                    if (iStart < lxBalls.Count)
                                    {
                                        lxBalls[iStart].xRC.SwitchAnimation((ushort)(iTurning == 1 ? 2 : 3), Animation.CancelOptions.IgnoreIfPlaying);
                                    }
                                    else
                                    {
                                        // During a wind-up, the head's turn uses the IDs 4 higher
                                        // (6 or 7), and off-season adds 100.
                                        int iColorAdder = (enCurrentAction == Action.PrepareForAttack ? 4 : 0);
                                        ushort iAnimToUse = (ushort)(iTurning == 1 ? 2 + iColorAdder : 3 + iColorAdder);
                                        if (bNotInRightSeason) { iAnimToUse += 100; }
                                        xOwner.xRenderComponent.SwitchAnimation(iAnimToUse, Animation.CancelOptions.IgnoreIfPlaying);
                                    }
                                    int iMaxTurnCounter = iStep * lxBalls.Count; iMaxTurnCounter += 0;
                                    if (iTurnCounter == iMaxTurnCounter) { iTurning = 0; iDirection *= -1; }
                                }
                                iTurnCounter++;
                            }
                        }
                        // Death: the head slides toward the root for 30 updates, explodes at 60,
                        // then the balls pop from the top down every 10 updates before the owner
                        // is destroyed.
                        if(bGonnaDie) //Fall.
                        {
                            //Move towards the root
                            Vector2 v2Move = Utility.Normalize(v2RootPosition - xOwner.xTransform.v2Pos);
                            // Speed falls from 2 toward 0 over the first 30 updates, covering
                            // about 29 units in total.
                            float fMod = (1.0f - iCounter / 30.0f);
                            if (fMod > 0) { xOwner.xTransform.v2Pos += v2Move * 2.0f * fMod; }
                            // The head sprite is hidden at 60 and replaced by an explosion.
                            if (iCounter == 60)
                            {
                                xOwner.xRenderComponent.Unregister();
                                Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionBombA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                            }
                            if (iCounter > 60 && iCounter % 10 == 0)
                            {
                                // Example with 5 balls: counts 70 to 110 pop balls 4 down to 0. At
                                // 120 the index becomes −1, which destroys the owner and reports
                                // the death to the bagman.
                                int iBall = (iCounter - 70) / 10;
                                iBall = lxBalls.Count - iBall -1;
                                if (iBall >= 0)
                                {
                                    // The root ball's position is handed to the bagman just before
                                    // it pops.
                                    if (iBall == 0) { xHydraBagman.SetLastBallPos(lxBalls[iBall].xRC.xTransform.v2Pos); }
                                    lxBalls[iBall].xRC.Unregister();
                                    var x = Program.game._EffectMaster_AddEffect(new SortedAnimated(lxBalls[iBall].xRC.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionBombA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                    x.xRenderComponent.fVirtualHeight = 120;
                                    Program.game.xSoundSystem.PlayCue("Puzzle_reset_poof", lxBalls[iBall].xRC.xTransform.v2Pos);
                                }
                                else { xOwner.bToBeDestroyed = true; xHydraBagman.ReportHeadDeath(this); }
                            }
                        }
                        else
                        {
                            // Every 40 updates a ring spawns at the neck's base while the base
                            // ball is visible. It copies the base ball's sway offset so it lines
                            // up with the wiggle.
                            if (lxBalls[0].xRC.fAlpha != 0 && iExistCounter % 40 == 0)
                            {//Create a little waterish effect.
                                IEffect xTotallyBogus = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2RootPosition + new Vector2(0, 8), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_WaterRingBeneath, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                xTotallyBogus.xRenderComponent.v2OffsetRenderPos = lxBalls[0].xRC.v2OffsetRenderPos;
                            }

                            // Walkin, entered after the rise, lasts 240 updates and then becomes
                            // idle.
                            if (enCurrentAction == Action.Walkin && iCounter >= 4 * 60)
                            {
                                enCurrentAction = Action.Chillin; iCounter = 0;
                            }
                            // Attack choice: it runs only on the non-client side, only while idle
                            // (Action 0) and only with a target.
                            if (enCurrentAction == 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && xPlayerLockedOnto != null)
                            {
                                // Autumn and summer shift their decision frame within the period;
                                // winter uses frame 0.
                                int iTimeBetweenWaitings = 0;
                                if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Autumn) { iTimeBetweenWaitings = 20; }
                                if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Summer) { iTimeBetweenWaitings = 40; }
                                iTimeBetweenWaitings /= (iDeadHeads + 1);
                                // A choice is considered once per period of 100 / (dead heads + 1)
                                // updates, and the update ends here on every other frame. Example:
                                // summer with 2 dead heads decides when iExistCounter mod 33 is
                                // 13.
                                if (iExistCounter % (100 / (iDeadHeads + 1)) != iTimeBetweenWaitings) { return; } //Arbitrary testing value
                                int iCutBackTimes = 3;
                                iCutBackTimes -= iDeadHeads;
                                // Chance to act: 1 in 3 with no dead heads, 1 in 2 with one, and
                                // every time with two.
                                bool bDecideHeadbutt = (CAS.RandomInLogic.Next(iCutBackTimes) == 0);
                                if (iExistCounter - iLastActionAt > 5 * 60) { bDecideHeadbutt = true; } //If chillin too long, must do stuff :3

                                if(Program.game.xStateMaster.enPlayingState == StateMaster.GameplayStates.GameOverScreen)
                                {
                                    bDecideHeadbutt = false; //No more attacking after gameover
                                }

                                // Despite its name, bDecideHeadbutt means the head will act;
                                // bHeadbutt then picks a headbutt or a breath.
                                if (bDecideHeadbutt)
                                {
                                    bool bHeadbutt = true;
                                    // Every breath option below is gated on the season matching.
                                    // An off-season head keeps bHeadbutt true, because the later
                                    // rules only ever set it true.
                                    if (!bNotInRightSeason)
                                    {
                                        int iHeadbuttAdd = 0;
                                        int iMaxTime = 320; //Minimum time in frames between breath attacks.
                                        if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Autumn) { iMaxTime = 4 * 60; }
                                        else if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Summer) { iMaxTime = 400; }
                                            // With fewer than two dead heads, the breath cooldown
                                            // shrinks as time in season grows. Example: summer at
                                            // difficulty 1 after 900 in-season updates gives 400 −
                                            // 900 / 18 = 350.
                                            if (iDeadHeads  < 2)
                                            { iMaxTime -= iTimeInSeason / Math.Max(5, 20 - (CAS.DifficultySetting + 1) - (iDeadHeads * 5)); }
                                        if (iExistCounter - iLastBreathAt > iMaxTime * 2) { iHeadbuttAdd++; } //Later than minimum: 33% bigger chance to breathe.
                                        if (iExistCounter - iLastBreathAt > iMaxTime * 3) { iHeadbuttAdd++; } //Vastly later than minimum: chance to breathe quickly becomes big.
                                        // Headbutt odds are 2 in 3 with no bonus, 1 in 3 with one,
                                        // and 0 with two, since Next(3) never exceeds 2.
                                        bHeadbutt = (CAS.RandomInLogic.Next(3) > iHeadbuttAdd);
                                    }

                                    // As the last head, summer headbutts only once it has breathed
                                    // 4 times, or 6 above difficulty 0.
                                    if (iDeadHeads == 2 && xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Summer)
                                    {
                                        int iMaxBreaths = (CAS.DifficultySetting > 0 ? 6 : 4);
                                        if (iBreathsDone >= iMaxBreaths) { bHeadbutt = true; } //Breathe as last heads; because it's important to drain the player of resources. (makes it harder to evade). Last head "Cheats" compare to small intro.
                                    }

                                    // As the last head, winter headbutts only after 2 breaths.
                                    if (iDeadHeads == 2 && xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Winter)
                                    {
                                        if (iBreathsDone >= 2) { bHeadbutt = true; }
                                    }

                                    // An in-season autumn head turns a third of its headbutts into
                                    // breaths.
                                    if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Autumn && !bNotInRightSeason)
                                    {
                                        if (bHeadbutt) { bHeadbutt = (CAS.RandomInLogic.Next(3) != 0); }
                                    }

                                    if (!bNotInRightSeason)
                                    {
                                        // Breaths are allowed only once the season clock reaches
                                        // 400 − 60 × difficulty (280 at difficulty 2). After that,
                                        // each type is pushed to breathe until it reaches its
                                        // minimum count.
                                        int iBreathTimer = 400;
                                        iBreathTimer -= (CAS.DifficultySetting * 60);

                                        if(iTimeInSeason >= iBreathTimer)
                                        {
                                            if(xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Autumn)
                                            {
                                                if(iBreathsDone < 3)
                                                {
                                                    bHeadbutt = false;
                                                }
                                            }
                                            else if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Summer)
                                            {
                                                if (iBreathsDone < ((CAS.DifficultySetting > 0 ) ? 2 : 1))
                                                {
                                                    bHeadbutt = false; //Make sure we still breathe fire once.
                                                }
                                            }
                                            else if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Winter)
                                            {
                                                if (iBreathsDone < 2)
                                                {
                                                    bHeadbutt = false; //Make sure we still breathe ice twice.
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Before the breath timer, in season, the head always
                                            // headbutts.
                                            bHeadbutt = true;
        }
                                    }

                                    // A pending breath cooldown from outside overrides everything
                                    // above.
                                    if (iCannotBreathFor > 0) { bHeadbutt = true; }

                                    // Only one head lunges at a time. The early return skips
                                    // stamping iLastActionAt, so the overdue rule keeps pushing
                                    // this head to act.
                                    if (bHeadbutt && xHydraBagman != null && xHydraBagman.SomeoneIsHeadbutting()) { return; } //Do not start a headbutt when another hydra is headbutting

                                    iLastActionAt = iExistCounter;
                                    // The wind-up animation is 4 or 5 by facing, +100 off-season.
                                    // SendAction resets the clients' counter too.
                                    if (bHeadbutt)
                                    {
                                        bInHeadbutt = true;
                                        ChangeAction(Action.PrepareForAttack);
                                        ushort iAnimationToPlay = (ushort)(iDirection == 1 ? 4 : 5);
                                        if (bNotInRightSeason) { iAnimationToPlay += 100; }
                                        xOwner.xRenderComponent.SwitchAnimation(iAnimationToPlay);
                                        iCounter = 0;
                                        SendAction(true);
                                        return;
                                    }
                                    else
                                    {
                                        // Stamped before the type-specific setup so the breath
                                        // cooldown counts from this choice.
                                        iLastBreathAt = iExistCounter; iBreathsDone++;
                                        if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Summer)
                                        {
                                            ChangeAction(Action.BreathAttack_Prepare);
                                            xOwner.xRenderComponent.SwitchAnimation((ushort)(iDirection == 1 ? 12 : 13));
                                            iCounter = 0;
                                            SendAction(true);
                                            return;
                                        }
                                        else if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Autumn)
                                        {
                                            ChangeAction(Action.BreathAttack_Prepare);
                                            xOwner.xRenderComponent.SwitchAnimation((ushort)(iDirection == 1 ? 25 : 26));
                                            iCounter = 0;
                                            bTurningAllowed = false;
                                            SendAction(true);
                                            return;
                                        }
                                        else if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Winter)
                                        {
                                            // Winter uses animation 12 regardless of facing, aims
                                            // at one of two fixed start points by breath parity,
                                            // and starts its sweep straight down.
                                            ChangeAction(Action.BreathAttack_Prepare);
                                            xOwner.xRenderComponent.SwitchAnimation(12);
                                            if (iBreathsDone % 2 == 0) { v2IceBreathTarget = new Vector2(508, 220); }
                                            else { v2IceBreathTarget = new Vector2(555, 220); }
                                            v2IceBreathDirection = new Vector2(0, 1);
                                            iCounter = 0;
                                            SendAction(true);
                                            return;
                                        }
                                    }
                                }
                            }
                        
                            // Headbutt wind-up: over 60 updates the head draws back up to 30 units
                            // away from the player while its wiggle fades. It holds 30 more, then
                            // lunges at update 90.
                            if (enCurrentAction == Action.PrepareForAttack)
                            {
                                {//Pull back from the player, winding up the attack.
                                    int iPrepareCounter = 60;
                                    float fMovementSpeed = 30;
                                    float fPrepProg = iCounter / (float)iPrepareCounter;
                                    if (fPrepProg > 1.0f) { fPrepProg = 1.0f; }
                                    else
                                    {
                                        fWiggleGrade = 1.0f - fPrepProg;
                                    }

                                    // Needs a locked target. The aim is recomputed every frame, so
                                    // the lunge follows where the player is believed to be at
                                    // launch.
                                    Vector2 v2FrangDir = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - v2HeadRoot);
                                    Vector2 v2OffsetPos = v2FrangDir * fPrepProg * fMovementSpeed;
                                    xOwner.xTransform.v2Pos = v2HeadRoot - v2OffsetPos;

                                    // At launch the direction and start point are frozen, turning
                                    // is locked, and every ball shows the bend facing the lunge
                                    // direction.
                                    if (iCounter == iPrepareCounter + 30)
                                    {
                                        iCounter = 0;
                                        ChangeAction(Action.NormalAttack);
                                        v2AttackDirection = v2FrangDir;
                                        v2AttackSourcePosition = xOwner.xTransform.v2Pos;
                                        bTurningAllowed = false;
                                        ushort iAnimationToPlay = (ushort)(iDirection == 1 ? 8 : 9);
                                        if (bNotInRightSeason) { iAnimationToPlay += 100; }
                                        xOwner.xRenderComponent.SwitchAnimation(iAnimationToPlay);
                                        byte byNewAttackState;
                                        if (v2AttackDirection.X > 0.2f) { byNewAttackState = 0; }
                                        else if (v2AttackDirection.X < -0.2f) { byNewAttackState = 3; }
                                        else if (v2AttackDirection.X < -0) { byNewAttackState = 2; }
                                        else { byNewAttackState = 1; }

                                        for (int i = 0; i < lxBalls.Count; i++)
                                        {
                                            lxBalls[i].xRC.SwitchAnimation((ushort)(byNewAttackState + 4));
                                        }
                                        // The hitbox is built on the non-client side only and only
                                        // if none exists. Clients draw the lunge without dealing
                                        // damage.
                                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && xHeadbuttAP == null)
                                        {
                                            xHeadbuttAP = new AttackPhase(xOwner);
                                            xHeadbuttAP.lenLayers.Add(Collider.ColliderLayers.Players);
                                            xHeadbuttAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                                            xHeadbuttAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                                            // Radius-18 sphere riding on the head's transform,
                                            // linked back to this attack phase.
                                            SphereCollider xHeadbuttCollider = new SphereCollider(18.0f, new Vector2(0, 0), xOwner.xTransform, 10000.0f, xOwner);
                                            xHeadbuttAP.lxCurrentColliders.Add(xHeadbuttCollider);
                                            xHeadbuttCollider.xAttackPhase = xHeadbuttAP;
                                            // Hit entities are remembered so a single lunge
                                            // damages each one at most once.
                                            xHeadbuttAP.xStats.bRememberHitEntities = true;
                                            xHeadbuttAP.xStats.iBreakingPower = 9;
                                            xHeadbuttAP.xStats.fKnockBack = 35;
                                            // Knockback is forced along the lunge, with a side
                                            // push at 70% of it.
                                            xHeadbuttAP.xStats.v2AttackDirectionOverride = v2AttackDirection;
                                            xHeadbuttAP.xStats.v2SideKnockbackOverride = v2AttackDirection * 0.7f;
                                            // Example: ATK 30 with difficulty modifier 2 gives 50
                                            // + 30 + 8 = 88 base damage.
                                            xHeadbuttAP.xStats.iBaseDamage = 50 + xOwner.xBaseStats.iATK + (Program.game._Enemy_GetDifficultyModifier() * 4);
                                            // Any guard except a perfect one is crushed. A perfect
                                            // guard instead triggers the impact through
                                            // OnAttackHit.
                                            xHeadbuttAP.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                                            xHeadbuttAP.xStats.enAttackElement = AttackStats.Element.Neutral;
                                            xHeadbuttAP.xStats.enAttackType = AttackStats.Type.Physical;
                                            xHeadbuttAP.xStats.bKnockBackOwner = false;
                                            xHeadbuttAP.xStats.sAttackHandle = "HydraHeadbutt";
                                            xHeadbuttAP.RegisterCurrent();
                                            xHeadbuttAP.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer; //Let's defy precendent, shall we?
                                        }
                                    }
                                }
                            }
                            else if (enCurrentAction == Action.NormalAttack)
                            {
                                // The lunge is the only point where the head becomes hittable.
                                // StunToNormal turns it back off on arrival at the root.
                                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                                xOwner.xBaseStats.bUntargetable = false;
                                // Speed is 9 units per update plus the difficulty, so 11 at
                                // difficulty 2.
                                float fAttackSpeed = 9;
                                fAttackSpeed += CAS.DifficultySetting;

                                xOwner.xTransform.v2Pos += v2AttackDirection * fAttackSpeed;
                                
                                // Afterimages appear on even iExistCounter values during the
                                // lunge's first 20 updates, about ten in all.
                                if (iExistCounter % 2 == 0 && iCounter < 20) { Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent)); }
                                // Hitting static geometry within 20 units, under the layer mask
                                // built from 5, ends the lunge; HeadbuttCollide also runs on
                                // clients from their own check.
                                if (Program.game._CollisionMaster_CheckVsStatic(xOwner.xTransform.v2Pos, 20.0f, Utility.CreateIntMask(5)))
                                {
                                    HeadbuttCollide();
                                }
                            }
                            else if (enCurrentAction == Action.AttackToStun)
                            {
                                //The hydra is stunned and on the ground. Limit his moves.
                                //Hydra also moved over the ground, synce this is what should happen when you hit the player, right?
                                int iStun = Math.Max(250 - CAS.DifficultySetting * 40, 180);
                                // Stun length is 250 − 40 × difficulty, but at least 180, then cut
                                // to 90% or 80% with one or two dead heads. Example: difficulty 1
                                // gives 210, or 189 with one dead head.
                                if (iDeadHeads == 1) { iStun = (int)(iStun * 0.9f); }
                                else if (iDeadHeads == 2) { iStun = (int)(iStun * 0.8f); }
                                // The grounded head and neck sort flat for the whole stun.
                                xOwner.xRenderComponent.fVirtualHeight = 10;
                                foreach (HydraBall xBall in lxBalls)
                                    xBall.xRC.fVirtualHeight = 0;
                                float fMovementSpeed = 5;
                                // The head slides back against the attack direction for 30
                                // updates, slowing to 0: about 72 units for a unit direction.
                                if (iCounter < 30) //Move the hydra outwards over the damn ground.
                                {
                                    float fModifierBleh = (1 - ((float)iCounter / 30));
                                    xOwner.xTransform.v2Pos += fMovementSpeed * -v2AttackDirection * fModifierBleh;
                                }
                                // After the slide, the ground collider is placed where the head
                                // came to rest.
                                if (iCounter == 30)
                                {
                                    colHeadOnGround.xLocalTransform.v2Pos = xOwner.xTransform.v2Pos;
                                    Program.game.xCollisionMaster.RegisterStaticCollider(colHeadOnGround);
                                }
                                {
                                    // bInHeadbutt clears early, at the earlier of two times.
                                    // Example: difficulty 1 with one dead head gives a bonus of
                                    // 12, so 130 − 15 − 60 = 55, against 189 − 60 = 129; it clears
                                    // at 55.
                                    int iAllowTurnEarlyBonus = CAS.DifficultySetting + 1 + (iDeadHeads * 10);
                                    if (iCounter == Math.Min(130 - (CAS.DifficultySetting * 15) - (iAllowTurnEarlyBonus * 5), iStun - 60)) { bInHeadbutt = false; } //And early-turn-boss, also: accept player G input after a while. Also: I'd like to see it spawn here, but lack of animation tells me not to.
                                    // The get-up animation starts 60 updates before the stun ends.
                                    if (iCounter == iStun - 60)
                                    {
                                        ushort iAnimationToPlay = (ushort)(iDirection == 1 ? 22 : 23);
                                        if (bNotInRightSeason) { iAnimationToPlay += 100; }
                                        xOwner.xRenderComponent.SwitchAnimation(iAnimationToPlay);
                                        bInHeadbutt = false;
                                    }
                                    // Stun over: the collider is removed, the head heads home, and
                                    // the server drops its target so the next choice picks afresh.
                                    if (iCounter >= iStun)
                                    {
                                        Program.game.xCollisionMaster.UnregisterStaticCollider(colHeadOnGround);
                                        ChangeAction(Action.StunToNormal); iCounter = 0;
                                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                                            xPlayerLockedOnto = null; //force re-evaluation of what target is the best.
                                    }
                                }
                            }
                            else if (enCurrentAction == Action.StunToNormal)
                            {
                                // Recover lets the wiggle return over 30 updates before the head
                                // goes idle.
                                if (sSubAction == "Recover")
                                {
                                    fWiggleGrade = iCounter / 30.0f;
                                    if (iCounter > 30)
                                    {
                                        enCurrentAction = Action.Chillin; iCounter = 0; ChangeAction(Action.Chillin);
                                    }
                                }
                                else
                                {
                                    // The head moves home at 3 units per update. It snaps once
                                    // within 3 units, so it never overshoots.
                                    Vector2 v2Dir = Utility.Normalize(v2HeadRoot - xOwner.xTransform.v2Pos);
                                    float fSpeed = 3;

                                    // On arrival the head becomes unhittable and untargetable
                                    // again and may turn.
                                    if (Vector2.Distance(xOwner.xTransform.v2Pos, v2HeadRoot) < fSpeed) { xOwner.xTransform.v2Pos = v2HeadRoot; sSubAction = "Recover"; iCounter = 0; bTurningAllowed = true; xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat); xOwner.xBaseStats.bUntargetable = true; }
                                    else { xOwner.xTransform.v2Pos += v2Dir * fSpeed; }
                                }
                            }
                        }
                    }
                    #endregion //End of all passive details and behaviour
                    // A dying head skips the breath and rise logic; the fall above has already
                    // moved it this frame.
                    if (bGonnaDie) { return; }
                    #region Active behaviour: breathing of different kinds.
                    {
                        // Summer: wind up for 20 updates and hold 30. The head then steps out
                        // along the aim, and for 120 updates it breathes at the player, circling
                        // the root at 30 units.
                        if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Summer) //Summer Hydra: flame breath straight forwards.
                        {
                            if (enCurrentAction == Action.BreathAttack_Prepare)
                            {
                                // The pull-back is only 10 units, a third of the headbutt's.
                                int iPrepareCounter = 20;
                                float fMovementSpeed = 10; //Overshoot the end. Gives a sinusoid.
                                float fPrepProg = iCounter / (float)iPrepareCounter;
                                if (fPrepProg > 1.0f) { fPrepProg = 1.0f; }
                                else { fWiggleGrade = 1.0f - fPrepProg; }

                                // Needs a locked target; the aim follows the player until the
                                // breath starts at update 50.
                                Vector2 v2FrangDir = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - v2HeadRoot);
                                Vector2 v2OffsetPos = v2FrangDir * fPrepProg * fMovementSpeed;
                                xOwner.xTransform.v2Pos = v2HeadRoot - v2OffsetPos;

                                if (iCounter == iPrepareCounter + 30)
                                {
                                    iCounter = 0;
                                    ChangeAction(Action.BreathAttack_During);
                                    v2AttackDirection = v2FrangDir;
                                    v2AttackSourcePosition = xOwner.xTransform.v2Pos;
                                    bTurningAllowed = false;
                                }
                            }
                            else if (enCurrentAction == Action.BreathAttack_During)
                            {
                                // Head distance from its root while breathing.
                                float fLength = 30;
                                // The breathing animation starts 10 updates into the step-out,
                                // whichever sub-step it is in.
                                if (iCounter == 10 && sSubAction != "Breath")
                                {
                                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 16 : 17));
                                }

                                if (sSubAction == "Breath") //if done stepping:
                                {
                                    int iSpreadCounter = 4;
                                    int iLengthCounter = 240;
                                    iLengthCounter = 120;
                                    // Server-side projectiles spawn when iCounter mod 4 is 1:
                                    // counts 1, 5 … 117, 30 in a 120-update breath. The network is
                                    // disabled on them, since clients spawn only visuals here.
                                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && iCounter % iSpreadCounter == 1)
                                    {//Spawn a fireball. Also executed on the server during this SubAction. Which appears to be the correct frame to spawn the fireball.
                                        float fSpeed = 6.0f;
                                        // The projectile aims 4 units short of the player along
                                        // the line from the head.
                                        Vector2 v2EndTarget = xPlayerLockedOnto.GetBelievedPosition(0.4f) - Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos) * 4;
                                        _EnemySpells_SummerHydraFire xFireball = (_EnemySpells_SummerHydraFire)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_SummerHydraFireProjectile, xOwner, xOwner.xTransform.v2Pos, false, v2EndTarget.X, v2EndTarget.Y, fSpeed);
                                        xFireball.DisableNetwork(); //Handle that from the hydra AI instead.
                                        xFireball.fSpeed = fSpeed;
                                        xFireball.v2Target = v2EndTarget;
                                        xFireball.xRenderComponent.fAlpha = 0; //Invisible, just spawn the sparkles. Because it's a hell of a lot more annoying to dodge what you cannot see xD
                                        xFireball.xAttackPhase.xStats.iBaseDamage = 40;
                                        // In the boss refight zone, the head's ATK is added to the
                                        // fixed 40 damage.
                                        if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel) { xFireball.xAttackPhase.xStats.iBaseDamage += xOwner.xBaseStats.iATK; }
                                        xFireball.bSendNetworkUpdates = false;
                                    }
                                    // Flame visuals run every frame on every role, unlike the
                                    // projectiles.
                                    SpawnFlameBreathEffect(xPlayerLockedOnto.GetBelievedPosition(0.4f));
                                    Vector2 v2FrangDir = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                                    // The head sits 30 units from its root toward the player, so
                                    // it tracks the player around the root.
                                    xOwner.xTransform.v2Pos = v2HeadRoot + v2FrangDir * fLength;

                                    // Aim X of at least 0.35 uses animation 18 and faces 1. From
                                    // −0.35 up to 0.35 uses 24, also facing 1. Below that uses 19
                                    // and faces −1. Example: X 0.2 gives 24.
                                    if (v2FrangDir.X >= 0.35f)
                                    {
                                        xOwner.xRenderComponent.SwitchAnimation(18);
                                        iDirection = 1;
                                    }
                                    else if (v2FrangDir.X >= (-0.35f))
                                    {
                                        xOwner.xRenderComponent.SwitchAnimation(24);
                                        iDirection = 1;
                                    }
                                    else
                                    {
                                        xOwner.xRenderComponent.SwitchAnimation(19);
                                        iDirection = -1;
                                    }

                                    // The breath lasts 120 updates. The head then returns home
                                    // through StunToNormal and the server drops its target.
                                    if (iCounter >= iLengthCounter)
                                    {
                                        ChangeAction(Action.StunToNormal);
                                        iCounter = 0;
                                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                                            xPlayerLockedOnto = null; //force re-evaluation of what target is the best.

                                        xOwner.xRenderComponent.SwitchAnimation((ushort)(iDirection == 1 ? 20 : 21));
                                    }
                                }
                                else //Move out first.
                                {
                                    // Starting 10 units behind the root, the head moves 3 units
                                    // per update. The distance first exceeds 27 on update 13 (29
                                    // units), which starts the breath and its sound.
                                    float fMovementSpeed = 3;
                                    xOwner.xTransform.v2Pos += (v2AttackDirection * fMovementSpeed);
                                    if (Vector2.Distance(xOwner.xTransform.v2Pos, v2HeadRoot) > fLength - fMovementSpeed)
                                    {
                                        PlayBreathSound();
                                        sSubAction = "Breath";
                                        iCounter = 0;
                                    }
                                }
                            }
                        }
                        else if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Winter) //Winter Hydra: frozen waves a bunch
                        {
                            // Winter: the same wind-up and step-out as summer, but aimed at the
                            // fixed start point. The frost beam then sweeps a zigzag path across
                            // the arena.
                            if (enCurrentAction == Action.BreathAttack_Prepare)
                            {
                                int iPrepareCounter = 20;
                                float fMovementSpeed = 10; //Overshoot the end. Gives a sinusoid.
                                float fPrepProg = iCounter / (float)iPrepareCounter;
                                if (fPrepProg > 1.0f) { fPrepProg = 1.0f; }
                                else { fWiggleGrade = 1.0f - fPrepProg; }

                                // Aiming at v2IceBreathTarget instead of the player makes the
                                // winter breath ignore where the player stands.
                                Vector2 v2FrangDir = Utility.Normalize(v2IceBreathTarget - v2HeadRoot);
                                Vector2 v2OffsetPos = v2FrangDir * fPrepProg * fMovementSpeed;
                                xOwner.xTransform.v2Pos = v2HeadRoot - v2OffsetPos;

                                if (iCounter == iPrepareCounter + 30)
                                {
                                    iCounter = 0;
                                    ChangeAction(Action.BreathAttack_During);
                                    v2AttackDirection = v2FrangDir;
                                    v2AttackSourcePosition = xOwner.xTransform.v2Pos;
                                    bTurningAllowed = false;
                                }
                            }
                            else if (enCurrentAction == Action.BreathAttack_During)
                            {
                                float fLength = 30;
                                if (iCounter == 10 && sSubAction != "Breath")
                                {
                                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 16 : 17));
                                }

                                if (sSubAction == "Breath") //if done stepping:
                                {
                                    int iSpreadCounter = 4;
                                    // The beam point is read once at the top, so this frame's
                                    // projectile, beam and head all use the point from before this
                                    // frame's move.
                                    Vector2 v2Targetking = v2IceBreathTarget;
                                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && iCounter % iSpreadCounter == 1)
                                    {//Spawn a frost breath projectile. Also executed on the server during this SubAction.
                                        float fSpeed = 100.0f;
                                        Vector2 v2EndTarget = v2Targetking;
                                        // The post-increment takes the pool's current value as
                                        // this projectile's ID and advances the shared pool for
                                        // the next one.
                                        ushort iReserveID = DynamicEnvironment.iIDPool++; ushort iIDToReserve = iReserveID;
                                        _EnemySpells_WinterHydraBreath xFireball = (_EnemySpells_WinterHydraBreath)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_WinterHydraFrostBreath, xOwner, xOwner.xTransform.v2Pos, true, v2EndTarget.X, v2EndTarget.Y, iReserveID);
                                        xFireball.fSpeed = fSpeed;
                                        xFireball.v2Target = v2EndTarget;
                                        xFireball.iReservedID = iIDToReserve;
                                        xFireball.DisableNetwork(); //Handle that from the hydra AI instead.
                                        xFireball.xRenderComponent.fAlpha = 0; //Invisible, just spawn the sparkles. Because it's a hell of a lot more annoying to dodge what you cannot see xD
                                        xFireball.xAttackPhase.xStats.iBaseDamage = 40;
                                        if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel) { xFireball.xAttackPhase.xStats.iBaseDamage += xOwner.xBaseStats.iATK; }
                                    }
                                    Vector2 v2FrangDir = Utility.Normalize(v2Targetking - xOwner.xTransform.v2Pos);

                                    // Beam and floor decal are created on the first breath frame
                                    // and reused until the sweep ends.
                                    if (xBeamEffect == null)
                                    {
                                        xBeamEffect = Program.GetTheGame()._EffectMaster_AddEffect(new Effect_Beam(xOwner, null, xOwner.xRenderComponent.fVirtualHeight, 6, "Sprites/Monster/Bosses/Season Hydra/Winter/Beam/", false));
                                        xBeamEffect.v2OverrideTarget = v2IceBreathTarget;

                                        xBeamGroundEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_WinterFrostBreath_BeamFloorEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                        xBeamGroundEffect.xTransform.v2Pos = v2IceBreathTarget + new Vector2(0, 4);
                                    }
                                    // The beam runs from the head to the moving target each frame.
                                    xBeamEffect.v2OverrideSource = xOwner.xTransform.v2Pos;
                                    xBeamEffect.v2OverrideTarget = v2Targetking;
                                    xBeamGroundEffect.xTransform.v2Pos = v2Targetking + new Vector2(0, 4);
                                    Vector2 v2Offset = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                                    _Effect_MovingAnimated xSnowflake = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Targetking, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_SnowFlakeA, v2Offset * 0.5f, 30, 15, new Vector2(0.99f, 0.99f), RenderMaster.SubRenderLayer.Unregistered));
                                    xSnowflake.xRenderComponent.fAlpha = 1;
                                    xSnowflake.xRenderComponent.fVirtualHeight = -20;
                                    // Same facing thresholds as summer; sideways poses shift the
                                    // beam's start 10 units out and 4 down to the mouth.
                                    if (v2FrangDir.X >= 0.35f)
                                    {
                                        xOwner.xRenderComponent.SwitchAnimation(18);
                                        iDirection = 1;
                                        xBeamEffect.v2OverrideSource.X += 10;
                                        xBeamEffect.v2OverrideSource.Y += 4;
                                    }
                                    else if (v2FrangDir.X >= (-0.35f))
                                    {
                                        xOwner.xRenderComponent.SwitchAnimation(24);
                                        iDirection = 1;
                                    }
                                    else
                                    {
                                        xOwner.xRenderComponent.SwitchAnimation(19);
                                        iDirection = -1;
                                        xBeamEffect.v2OverrideSource.X -= 10;
                                        xBeamEffect.v2OverrideSource.Y += 4;
                                    }
                                    // The head leans 30 units from its root toward the beam point.
                                    xOwner.xTransform.v2Pos = v2HeadRoot + v2FrangDir * fLength;

                                    bool bSceneDone = false;
                                    // The beam point advances 3 units per update.
                                    float fIceBreathChangeTargetSpeed = 3;
                                    if (bMirrorVersion)
                                    {
                                        // The mirror head uses path iBreathsDone mod the path
                                        // count, matching the even/odd start points.
                                        List<Vector2> lv2Path = llv2WinterHeadPaths[iBreathsDone % llv2WinterHeadPaths.Count];
                                        // On the first breath frame the point snaps to the path
                                        // start and aims along the first leg.
                                        if (iIceBreathPart == 0)
                                        {
                                            v2IceBreathTarget = lv2Path[0];
                                            v2IceBreathDirection = Utility.Normalize(lv2Path[1] - lv2Path[0]);
                                            iIceBreathPart = 1;
                                        }
                                        v2IceBreathTarget += v2IceBreathDirection * fIceBreathChangeTargetSpeed;
                                        Vector2 v2GoalTarg = lv2Path[iIceBreathPart];
                                        // The direction turns 10% of the way toward the current
                                        // goal each update, giving curved legs.
                                        v2IceBreathDirection = Vector2.Lerp(v2IceBreathDirection, Utility.Normalize(v2GoalTarg - v2IceBreathTarget), 0.1f);
                                        // Reaching within 10 units of a goal advances to the next;
                                        // passing the last point ends the breath.
                                        if (Vector2.Distance(v2IceBreathTarget, v2GoalTarg) < 10)
                                        {
                                            iIceBreathPart++;
                                            if (iIceBreathPart >= lv2Path.Count) { bSceneDone = true; }
                                        }
                                    }
                                    else if (iIceBreathPart == 0)
                                    {
                                        // Non-mirror: the first leg runs straight down from the
                                        // start point. The end thresholds 257 and 300 equal the
                                        // second points of the two mirror paths.
                                        v2IceBreathTarget += v2IceBreathDirection * fIceBreathChangeTargetSpeed;
                                        if (iBreathsDone % 2 == 0)
                                        {
                                            if (v2IceBreathTarget.Y > 257) { iIceBreathPart++; }
                                        }
                                        else
                                        {
                                            if (v2IceBreathTarget.Y > 300) { iIceBreathPart++; }
                                        }
                                    }
                                    else if (iIceBreathPart >= 1)
                                    {
                                        // Later legs steer toward the same goal points as the
                                        // mirror paths, picked by breath parity.
                                        v2IceBreathTarget += v2IceBreathDirection * fIceBreathChangeTargetSpeed;
                                        Vector2 v2GoalTarg = Vector2.Zero;
                                        if (iBreathsDone % 2 == 0)
                                        {
                                            if (iIceBreathPart == 1) { v2GoalTarg = new Vector2(425, 307); }
                                            else if (iIceBreathPart == 2) { v2GoalTarg = new Vector2(352, 263); }
                                            else if (iIceBreathPart == 3) { v2GoalTarg = new Vector2(285, 312); }
                                            else if (iIceBreathPart == 4) { v2GoalTarg = new Vector2(220, 264); }
                                            else if (iIceBreathPart == 5) { v2GoalTarg = new Vector2(146, 311); }
                                            else if (iIceBreathPart == 6) { v2GoalTarg = new Vector2(90, 312); }
                                            else if (iIceBreathPart == 7) { v2GoalTarg = new Vector2(84, 225); }
                                        }
                                        else
                                        {
                                            if (iIceBreathPart == 1) { v2GoalTarg = new Vector2(491, 314); }
                                            else if (iIceBreathPart == 2) { v2GoalTarg = new Vector2(425, 264); }
                                            else if (iIceBreathPart == 3) { v2GoalTarg = new Vector2(353, 308); }
                                            else if (iIceBreathPart == 4) { v2GoalTarg = new Vector2(286, 264); }
                                            else if (iIceBreathPart == 5) { v2GoalTarg = new Vector2(218, 309); }
                                            else if (iIceBreathPart == 6) { v2GoalTarg = new Vector2(144, 261); }
                                            else if (iIceBreathPart == 7) { v2GoalTarg = new Vector2(145, 225); }
                                        }
                                        v2IceBreathDirection = Vector2.Lerp(v2IceBreathDirection, Utility.Normalize(v2GoalTarg - v2IceBreathTarget), 0.1f);
                                        // Legs 1 to 6 run westward and advance once the point's X
                                        // passes the goal's X.
                                        if (iIceBreathPart <= 6)
                                        {
                                            if (v2IceBreathTarget.X <= v2GoalTarg.X) { iIceBreathPart++; }
                                        }
                                        else
                                        {
                                            // The last goal lies above the earlier ones, so the
                                            // breath ends once the point rises to its Y.
                                            if (v2IceBreathTarget.Y <= v2GoalTarg.Y) { bSceneDone = true; }
                                        }
                                    }

                                    // Sweep done: return home, drop the target on the server, and
                                    // fade the beam and decal, which must be nulled for the next
                                    // breath.
                                    if (bSceneDone)
                                    {
                                        ChangeAction(Action.StunToNormal);
                                        iCounter = 0;
                                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                                            xPlayerLockedOnto = null; //force re-evaluation of what target is the best.

                                        xOwner.xRenderComponent.SwitchAnimation((ushort)(iDirection == 1 ? 20 : 21));

                                        xBeamEffect.Fade();
                                        xBeamEffect = null;
                                        xBeamGroundEffect.bToBeDestroyed = true;
                                        xBeamGroundEffect = null;
                                    }
                                }
                                else //Move out first.
                                {
                                    float fMovementSpeed = 3;
                                    xOwner.xTransform.v2Pos += (v2AttackDirection * fMovementSpeed);
                                    if (Vector2.Distance(xOwner.xTransform.v2Pos, v2HeadRoot) > fLength - fMovementSpeed)
                                    {
                                        PlayBreathSound();
                                        sSubAction = "Breath";
                                        iCounter = 0;
                                        // Each sweep restarts heading straight down from leg 0.
                                        v2IceBreathDirection = new Vector2(0, 1);
                                        iIceBreathPart = 0;
                                    }
                                }
                            }
                        }
                        else if (xOwner.enType == EnemyCodex.EnemyTypes.SeasonHydra_Autumn) //Autumn Hydra: 3 shot homing thingies
                        {
                            // Autumn: a 20-update wind-up held 10 more, then a step-out. One
                            // homing shot fires on the fourth breath update, and the breath ends
                            // on the twentieth.
                            if (enCurrentAction == Action.BreathAttack_Prepare)
                            {
                                int iPrepareCounter = 20;
                                float fMovementSpeed = 10; //Overshoot the end. Gives a sinusoid.
                                float fPrepProg = iCounter / (float)iPrepareCounter;
                                if (fPrepProg > 1.0f) { fPrepProg = 1.0f; }
                                else { fWiggleGrade = 1.0f - fPrepProg; }

                                Vector2 v2FrangDir = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - v2HeadRoot);
                                Vector2 v2OffsetPos = v2FrangDir * fPrepProg * fMovementSpeed;
                                xOwner.xTransform.v2Pos = v2HeadRoot - v2OffsetPos;

                                // Autumn launches after 30 updates, against 50 for the other two
                                // types.
                                if (iCounter == iPrepareCounter + 10)
                                {
                                    iCounter = 0;
                                    ChangeAction(Action.BreathAttack_During);
                                    v2AttackDirection = v2FrangDir;
                                    v2AttackSourcePosition = xOwner.xTransform.v2Pos;
                                    bTurningAllowed = false;
                                }
                            }
                            else if (enCurrentAction == Action.BreathAttack_During)
                            {
                                float fLength = 30;
                                if (sSubAction == "Breath") //if done stepping:
                                {
                                    // The non-client side fires once, at update 4 of the breath.
                                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && iCounter == 4)
                                    {//Spawn a homing shot. Also executed on the server during this SubAction.
                                        // Speed 1.4 plus 0.25 per base difficulty step, so 1.9 at
                                        // difficulty 2.
                                        float fSpeed = 1.4f + (GameSessionData.iBaseDifficulty * 0.25f);
                                        Vector2 v2EndTarget = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                                        Vector2 v2Fluck = new Vector2(8, 4);
                                        // The mouth offset (8,4) is mirrored in X when the owner's
                                        // animation direction is 3.
                                        if (xOwner.byAnimationDirection == 3) { v2Fluck.X *= -1; }
                                        _EnemySpells_AutumnHydraHomingShot xFireball = (_EnemySpells_AutumnHydraHomingShot)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_AutumnHydraLofLeafProjectile, xOwner, xOwner.xTransform.v2Pos + v2Fluck, true, fSpeed);
                                        xFireball.xSpellOwner = xOwner;
                                        xFireball.fVelocity = fSpeed;
                                        xFireball.v2Direction = v2EndTarget;
                                        xFireball.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                                        xFireball.xAttackPhasePlayer.xStats.fKnockBack = 10;
                                        xFireball.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                                        xFireball.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
                                        xFireball.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
                                        xFireball.xAttackPhasePlayer.RegisterCurrent();
                                        // Lifetime is 300 updates plus 15 per difficulty-modifier
                                        // step.
                                        xFireball.iDestroyAt = 5 * 60 + (Program.GetTheGame()._Enemy_GetDifficultyModifier() * 15);
                                        xFireball.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                                        xFireball.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                                        xFireball.xTargetActor = xPlayerLockedOnto;
                                        // The shot is registered with the season-change bagman so
                                        // season switches affect it too.
                                        xHydraBagman.xSeasonChangeBagman.AddAffectedEntity(xFireball);
                                    }
                                    // Twenty updates into the breath, the head returns home and
                                    // the server drops its target.
                                    if (iCounter == 20)
                                    {
                                        ChangeAction(Action.StunToNormal); iCounter = 0;
                                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                                            xPlayerLockedOnto = null; //force re-evaluation of what target is the best.
                                    }
                                }
                                else //Move out first.
                                {
                                    float fMovementSpeed = 3;
                                    xOwner.xTransform.v2Pos += (v2AttackDirection * fMovementSpeed);
                                    if (Vector2.Distance(xOwner.xTransform.v2Pos, v2HeadRoot) > fLength - fMovementSpeed)
                                    {
                                        // Autumn plays no breath sound when its breath starts.
                                        sSubAction = "Breath";
                                        iCounter = 0;
                                    }
                                }
                            }
                        }
                    }
                    #endregion //End of active aggressive breath details
                    #region Unstopable passive behaviour (that's overwritten in update function)
                    // The rise runs through "" (bubbles), "AlmostGo" (splashes), "Going" (the head
                    // emerges) and "Done" (the wiggle returns). It then hands over to Walkin.
                    if (enCurrentAction == Action.SpawnStart) //Hydra pops up from the the water, so that the rest of the chick can be dealt with: unimportant.
                    {
                        if (sSubAction == "Done")
                        {
                            // The wiggle grows back over 30 updates; the walk-in animation 31 then
                            // plays and turning is allowed.
                            fWiggleGrade = iCounter / 30.0f;
                            if (iCounter == 30)
                            {
                                xOwner.xRenderComponent.SwitchAnimation(31);
                                enCurrentAction = Action.Walkin; bTurningAllowed = true;
                                iCounter = 0;
                            }
                        }
                        else if (sSubAction == "Going")
                        {
                            // The render offset falls from 86 by 4 per update, and the balls copy
                            // it. After 22 updates it reaches −2, and the next update marks "Done"
                            // and starts the battle, which needs the owner to be a Boss.
                            if (xOwner.xRenderComponent.v2OffsetRenderPos.Y > 0)
                            {
                                xOwner.xRenderComponent.v2OffsetRenderPos.Y -= 4;
                                for (int i = 0; i < lxBalls.Count; i++)
                                {
                                    lxBalls[i].xRC.v2OffsetRenderPos = xOwner.xRenderComponent.v2OffsetRenderPos;
                                }
                            }
                            else { sSubAction = "Done"; iCounter = 0; ((Boss)xOwner).EnterBattle(); }

                            //Turn the balls back into existance piece for peace.
                            float fHeadStage = Vector2.Distance(v2RootPosition, xOwner.xTransform.v2Pos + xOwner.xRenderComponent.v2OffsetRenderPos);
                            // Scanning from the top ball down, the first still-transparent ball
                            // whose threshold, 13 × its rank from the top, lies below the rendered
                            // head's distance from the root turns opaque. At most one ball appears
                            // per update.
                            int iGonnaTurnBackBall = 0;
                            for (int i = lxBalls.Count - 1; i >= 0; i--)
                            {
                                iGonnaTurnBackBall++;
                                if (lxBalls[i].xRC.fAlpha != 1.0f)
                                {
                                    if (fHeadStage > iGonnaTurnBackBall * 13)
                                    {
                                        lxBalls[i].xRC.fAlpha = 1.0f;
                                        break;
                                    }
                                }
                            }
                        }
                        else if (sSubAction == "AlmostGo")
                        {
                            // The front splash comes 4 updates in; the head appears at 80.
                            if (iCounter == 4)
                            {
                                Program.game._EffectMaster_AddEffect(new SortedAnimated(v2RootPosition + new Vector2(0, 4), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_HeadAppearWaterFront, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                            }
                            if (iCounter == 80)
                            {
                                sSubAction = "Going";
                                iCounter = 0;
                                fWiggleGrade = 0;
                                Program.game._EffectMaster_AddEffect(new SortedAnimated(v2RootPosition + new Vector2(0, 4), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_HeadAppearWaterBack, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                // The rise animation is 27 or 28, chosen by byDirOnRise, and the
                                // head becomes visible at this point.
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(byDirOnRise == 1 ? 27 : 28));
                                xOwner.xRenderComponent.fAlpha = 1;
                            }
                        }
                        else
                        {
                            // A negative counter from Underwater's delay holds the head still
                            // until it counts up to 0.
                            if (iCounter < 0) { return; } //Boss waiting intro (to let the cutscene do it's initial dance
                            // Small bubbles rise every 30 updates. After 60, big ones come at
                            // counts 73, 87 and 101, and after 80 small ones at 85, 93, 101 and
                            // 109.
                            if (iCounter % 30 == 0)
                            {
                                Program.game._EffectMaster_AddEffect(new SortedAnimated(v2RootPosition + new Vector2(0, 4) + (Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 23.0f * (float)CAS.RandomInVisual.NextDouble()), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_PreAppearBubbleSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                            }
                            if (iCounter > 60 && iCounter % 14 == 3)
                            {
                                Program.game._EffectMaster_AddEffect(new SortedAnimated(v2RootPosition + new Vector2(0, 4) + (Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 23.0f * (float)CAS.RandomInVisual.NextDouble()), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_PreAppearBubbleBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                            }
                            if (iCounter > 80 && iCounter % 8 == 5)
                            {
                                Program.game._EffectMaster_AddEffect(new SortedAnimated(v2RootPosition + new Vector2(0, 4) + (Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 23.0f * (float)CAS.RandomInVisual.NextDouble()), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_PreAppearBubbleSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                            }

                            // After 110 updates of bubbles, the splash stage begins.
                            if (iCounter == 110)
                            {
                                sSubAction = "AlmostGo";
                                iCounter = 0;
                            }
                        }
                    }
                    #endregion
                }
            }
            /// <summary>
            /// Makes this head the mirror version: its winter breath follows llv2WinterHeadPaths.
            /// </summary>
            public void Mirrorify()
            {
                bMirrorVersion = true;
            }
            /// <summary>
            /// Hides the head and neck below the water and starts the rise sequence.
            /// </summary>
            public void Underwater(int iDelay = 0)
            {
                // iDelay adds quiet updates before the bubbles. Example: 60 gives 60 silent
                // updates, since the counter starts at −60.
                iCounter = -iDelay;
                xOwner.xRenderComponent.fAlpha = 0;
                for (int i = 0; i < lxBalls.Count; i++)
                {
                    lxBalls[i].xRC.fAlpha = 0;
                }
                // Sinks the head 86 units below its position; the "Going" step raises it back at 4
                // per update.
                xOwner.xRenderComponent.v2OffsetRenderPos = new Vector2(0, 86);
                bTurningAllowed = false;
                // Set directly, so sSubAction keeps its value; the rise starts at its first step
                // only while that value is empty.
                enCurrentAction = Action.SpawnStart;
            }
            #region StructsAndClasses
            /// <summary>
            /// One neck segment: an animated sprite with its own transform, placed by the AI each
            /// update.
            /// </summary>
            public class HydraBall
            {
                public AnimatedRenderComponent xRC;
                public HydraBall(String sSeason)
                {
                    // The shell at the origin only backs the component; InitBallzAndStuff replaces
                    // the transform.
                    xRC = new AnimatedRenderComponent(new EntityShell(Vector2.Zero));
                    xRC.v2ReflectionOffset = new Vector2(0, 15);
                    string sPreFix = "Sprites/Monster/";
                    // Textures come from the given season's Body/Turn and Body/Bend folders, so
                    // each season has its own neck art.
                    xRC.dixAnimations.Add(0, new Animation(0, 1, CAS.RegionContent.Load<Texture2D>(sPreFix + "Bosses/Season Hydra/" + sSeason + "/Body/Turn/Right"), new Vector2(13, 13), 4, 1, 27, 27, 81, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                    xRC.dixAnimations.Add(1, new Animation(1, 3, CAS.RegionContent.Load<Texture2D>(sPreFix + "Bosses/Season Hydra/" + sSeason + "/Body/Turn/Right"), new Vector2(13, 13), 4, 1, 27, 27, 81, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                    xRC.dixAnimations[1].enSpriteEffect = SpriteEffects.FlipHorizontally;
                    // The turn animations 2 and 3 chain at their end into 0 and 1, their unflipped
                    // and flipped rest poses.
                    xRC.dixAnimations.Add(2, new Animation(2, 1, CAS.RegionContent.Load<Texture2D>(sPreFix + "Bosses/Season Hydra/" + sSeason + "/Body/Turn/Right"), new Vector2(13, 13), 4, 3, 27, 27, 0, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0f)) }));
                    xRC.dixAnimations.Add(3, new Animation(3, 3, CAS.RegionContent.Load<Texture2D>(sPreFix + "Bosses/Season Hydra/" + sSeason + "/Body/Turn/Right"), new Vector2(13, 13), 4, 3, 27, 27, 0, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[1] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)) }));
                    xRC.dixAnimations[3].enSpriteEffect = SpriteEffects.FlipHorizontally;

                    xRC.dixAnimations.Add(4, new Animation(4, 1, CAS.RegionContent.Load<Texture2D>(sPreFix + "Bosses/Season Hydra/" + sSeason + "/Body/Bend/Right"), new Vector2(15, 14), 4, 6, 30, 29, 0, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                    // The attack bends 4 to 7 play in reverse. Their order — Right, Down, flipped
                    // Down, flipped Right — matches the direction states 0 to 3 chosen in
                    // OnUpdate.
                    xRC.dixAnimations[4].bReversePlayback = true; xRC.dixAnimations.Add(5, new Animation(5, 2, CAS.RegionContent.Load<Texture2D>(sPreFix + "Bosses/Season Hydra/" + sSeason + "/Body/Bend/Down"), new Vector2(15, 14), 4, 6, 30, 29, 0, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                    xRC.dixAnimations[5].bReversePlayback = true; xRC.dixAnimations.Add(6, new Animation(6, 2, CAS.RegionContent.Load<Texture2D>(sPreFix + "Bosses/Season Hydra/" + sSeason + "/Body/Bend/Down"), new Vector2(15, 14), 4, 6, 30, 29, 0, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                    xRC.dixAnimations[6].bReversePlayback = true; xRC.dixAnimations[6].enSpriteEffect = SpriteEffects.FlipHorizontally;
                    xRC.dixAnimations.Add(7, new Animation(7, 3, CAS.RegionContent.Load<Texture2D>(sPreFix + "Bosses/Season Hydra/" + sSeason + "/Body/Bend/Right"), new Vector2(15, 14), 4, 6, 30, 29, 0, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                    xRC.dixAnimations[7].bReversePlayback = true; xRC.dixAnimations[7].enSpriteEffect = SpriteEffects.FlipHorizontally;

                    // Animations 8 to 11 repeat the same textures and flips, played forward, for
                    // the blink before a lunge.
                    xRC.dixAnimations.Add(8, new Animation(8, 1, CAS.RegionContent.Load<Texture2D>(sPreFix + "Bosses/Season Hydra/" + sSeason + "/Body/Bend/Right"), new Vector2(15, 14), 4, 3, 30, 29, 90, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true)); xRC.dixAnimations.Add(9, new Animation(9, 2, CAS.RegionContent.Load<Texture2D>(sPreFix + "Bosses/Season Hydra/" + sSeason + "/Body/Bend/Down"), new Vector2(15, 14), 4, 3, 30, 29, 90, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                    xRC.dixAnimations.Add(10, new Animation(10, 2, CAS.RegionContent.Load<Texture2D>(sPreFix + "Bosses/Season Hydra/" + sSeason + "/Body/Bend/Down"), new Vector2(15, 14), 4, 3, 30, 29, 90, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                    xRC.dixAnimations[10].enSpriteEffect = SpriteEffects.FlipHorizontally;
                    xRC.dixAnimations.Add(11, new Animation(11, 3, CAS.RegionContent.Load<Texture2D>(sPreFix + "Bosses/Season Hydra/" + sSeason + "/Body/Bend/Right"), new Vector2(15, 14), 4, 3, 30, 29, 90, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                    xRC.dixAnimations[11].enSpriteEffect = SpriteEffects.FlipHorizontally;
                    // Every ball starts on the unflipped rest pose.
                    xRC.SwitchAnimation(0);
                }

                /// <summary>
                /// Advances the sprite's animation; OnUpdate calls it for every ball before
                /// repositioning.
                /// </summary>
                public void Update()
                {
                    xRC.Update();
                }
            }
            /// <summary>
            /// The values are sent as ints and AbortBreath tests a numeric range, so members must
            /// not be reordered. Chillin must stay 0, because the attack choice compares against 0.
            /// </summary>
            public enum Action
            {
                Chillin, Walkin, PrepareForAttack, NormalAttack, AttackToStun, Stunned, StunToNormal, TakingDamage,
                BreathAttack_Prepare, BreathAttack_During, BreathAttack_Recover,
                SpawnStart
            }
            #endregion StructsAndClasses
        }
    }

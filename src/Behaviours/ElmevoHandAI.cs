/*
 * Runs one hand of a boss as a state machine driven by a frame counter. OnUpdate adds one to
 * iCounter each active frame and runs the branch for enCurrentAction. The Enter* methods and
 * MoveTo pick a state, reset the counter and prime the labels in hsSlask and the values in dsxVars
 * that the branch then reads. Transitions that depend on timing, randomness or a target are
 * decided off the client and sent with SendClientInstruction. InstructionsFromServer replays the
 * same setup on clients, with the same spell ID blocks and random seeds, so both sides spawn the
 * same shockwaves. Hands act together through xTandemHand and the parent xElmevoAI, which supplies
 * resting positions, the list of all hands and the worst client delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using System.Windows.Forms;
using SoG;
using Watchers;
using Bagmen;

namespace Behaviours
{
    /// <summary>
    /// Each instance drives the Enemy given to its constructor. Many states move the partner hand's
    /// transform and state directly, so two instances can change each other within one update.
    /// </summary>
    public class ElmevoHandAI : EnemyBehaviour
    {
        /// <summary>
        /// Frame counter for the current state. OnUpdate adds one at the start of every active
        /// update, and most transitions set it back to 0, so a test like iCounter == N fires N
        /// updates after entry. Some entries start it elsewhere to stretch or shorten the wait: -30
        /// before a drag, -iDelayOfWorstClient before a spin smash, 28 before a delayed return to
        /// rest. Branches use == on it, so a start value past the tested frame skips that event.
        /// </summary>
        public int iCounter = 0;
        public int iHandIndex = 0;
        /// <summary>
        /// Set once by Kill. After that OnUpdate still advances iCounter but returns before any
        /// movement or state logic, and a second Kill call does nothing.
        /// </summary>
        private bool bGonnaDie = false;
        /// <summary>
        /// Per-frame velocity added to the hand's position at the top of every OnUpdate, before the
        /// state branch runs. MoveTo sets it to distance divided by duration so the hand covers the
        /// distance in exactly iTimeToMove updates. Drag and separate endings give it leftover
        /// momentum, which the decay block in OnUpdate shrinks while bMoveSmoothAtEnd is set.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Destination shared by many states: smash queueing and targeting, interlaced gathering,
        /// palm-mode leading, finger-gun positioning and the slide. It is also the point the clap
        /// locks onto. Each Enter method overwrites it, so its value is only meaningful for the
        /// state that set it.
        /// </summary>
        public Vector2 v2TargetPos;
        /// <summary>
        /// Length of the current MoveTo in updates. The Moving branch ends when iCounter equals it,
        /// so it must be positive, because MoveTo also divides the distance by it.
        /// </summary>
        public int iTimeToMove = 0;
        /// <summary>
        /// When true, the velocity left at the end of a move or drag is kept and decayed over
        /// following updates, so the hand coasts past its stop point. When false, the Moving branch
        /// zeroes the velocity as soon as the move's time is up.
        /// </summary>
        public bool bMoveSmoothAtEnd = false;
        private int iCurrentSpeed = 0;

        public Vector2 v2DefaultRestingPos = Vector2.Zero;
        /// <summary>
        /// Marks the standalone variant. It stops OnDeathOverride from forwarding the death to
        /// xElmevoAI, and adds a laser-sight sound when the finger gun locks.
        /// </summary>
        public bool bGundamVersion = false;
        /// <summary>
        /// Next spell ID to give a shockwave. SpawnShockwaves and the interlaced slam
        /// post-increment it per shockwave. The server takes a block from ISpellInstance.iIDPool
        /// first (8 per single smash, 50 per interlaced slam) and sends the start to clients, so
        /// both sides create shockwaves with the same IDs.
        /// </summary>
        public ushort iShockwaveSpellIDStart = 0;

        /// <summary>
        /// Shadow sprite bound to the hand's transform. Its alpha stays 0 until the "ShadowActive"
        /// label is added; after that the END block of OnUpdate scales and fades it by how high the
        /// hand is drawn.
        /// </summary>
        public StaticRenderComponent rcShadow = null;

        public Orientation enOrientation = Orientation.Left;

        public enum Orientation : int
        {
            Right = 0, Left
        }

        /// <summary>
        /// Every value except NULL and RegisterAsSorted is a state tested in OnUpdate or by
        /// IsIdling. RegisterAsSorted and RestoreToDefaultPositionSoon also serve as follow-ups in
        /// enRunOnMoveComplete. Actions travel over the network as Int32 casts of these values, so
        /// server and client must share the same order.
        /// </summary>
        public enum Action : int
        {
            NULL = 0, Chillin, RestoreToDefaultPositionSoon, Moving,
            SmashDownClosedFist_QueuedForTargeting, SmashDownClosedFist_TargetingPlayer, SmashDownClosedFist_TargetingPosition, SmashDownClosedFist_PreSlam, SmashDownClosedFist_SMASH, SmashDownClosedFist_PostSlam,
            SmashDownClosedFist_DragAcross, SmashDownClosedFist_DragAcross_Soon, SmashDownClosedFist_BonusSlam, SmashDownClosedFist_SlideAcross,
            TripleSmashDown_Prepare, TripleSmashDown_Execute, InterlacedSmash_Prepare, InterlacedSmash_OffHandLimbo, InterlacedSmash_Slam, InterlacedSmash_PostSlam,
            Clap_Prepare_TargetingPlayer, Clap_Prepare_TargetingPosition, Clap_Lock, Clap_CLAPPING, Clap_StuckTogether, Clap_Separating_MoveToSide,
            PalmsOpen_Eye_TransformingInto, PalmsOpen_Eye_MoveTo_Leading, PalmsOpen_Eye_MoveTo_Following, PalmsOpen_Eye_FiringLaser, PalmsOpen_Eye_FiringFanLaser, PalmsOpen_Eye_Idle, PalmsOpen_Eye_TransformingBack,
            Fingergun_Targeting_Player, Fingergun_Targeting_Position, Fingergun_Targeting_Locked, Fingergun_Firing, Fingergun_Idle,
            DiceRoll_TossUp, DiceRoll_Shake, DiceRoll_Throw,
            RegisterAsSorted, Falling
        }
        /// <summary>
        /// Other hands write this too: ExecuteClap, the interlaced slam and palm-mode leading set
        /// xTandemHand.enCurrentAction, so a state can change outside this hand's own OnUpdate.
        /// </summary>
        public Action enCurrentAction = Action.Chillin;
        /// <summary>
        /// Cleared by ChangeAction and replaced by the string in a network action message; the
        /// state branches here do not read it.
        /// </summary>
        public string sSubAction = "";
        /// <summary>
        /// Follow-up that the Moving branch applies once the move's time is up. Only
        /// RegisterAsSorted and RestoreToDefaultPositionSoon have an effect; NULL and other values
        /// leave the hand in Chillin.
        /// </summary>
        public Action enRunOnMoveComplete = Action.NULL;
        /// <summary>
        /// Some labels, such as "DragAfter", "DropAfterDrag", "CantReachBot", "WithSpin",
        /// "FireToss" and "EasyModifyNext", are only tested or removed in this class and are never
        /// added here. HashSet.Add and Remove return whether the set changed, and several branches
        /// use that return value as a one-shot test.
        /// </summary>
        public HashSet<string> hsSlask = new HashSet<string>(); //Labels (collection of variables that can be determined true or false by existing or not)
        /// <summary>
        /// Values are stored boxed as object, so each read must cast to the type that was written:
        /// int for State, SlamsDone and the countdowns, Vector2 for positions, List&lt;Vector2&gt;
        /// for triple-smash targets, and colliders or effects for handles. "State" is shared as the
        /// sub-state of several actions; each of those branches reads it at the top and writes it
        /// back at the end.
        /// </summary>
        public Dictionary<string, object> dsxVars = new Dictionary<string, object>(); //Variables
        /// <summary>
        /// Parent controller. Chillin, the returns to rest, EnterSmash and the laser code read it
        /// without a null check, so it must be set before those states run. The iDelayOfWorstClient
        /// property is the one reader that allows null.
        /// </summary>
        public ElmevoAI xElmevoAI = null;
        /// <summary>
        /// Partner hand for two-handed moves. EnterClap, EnterInterlacedSmash,
        /// EnterPalmMode_Interlaced and EnterSmash (when another hand targets the same actor) set
        /// it. EnterPalmMode_Self and the solo corner laser clear it, and palm mode checks for
        /// null.
        /// </summary>
        public ElmevoHandAI xTandemHand = null;
        /// <summary>
        /// Contact attack of the current move. Each drag, slide, finger-gun shot or clap makes a
        /// new one. The state branches register it at the end of the wind-up and unregister it on
        /// exit, or through the UnregisterMeleeAPIn countdown.
        /// </summary>
        public AttackPhase xMeleeAP = null;
        /// <summary>
        /// Frame delay of the slowest client. The server sets it through SetDelayOfWorstClient and
        /// clients receive it as instruction 12; reads go through iDelayOfWorstClient, which
        /// prefers the parent's value.
        /// </summary>
        public int iWorstNetworkDelay = 0;

        /// <summary>
        /// Only stores the owner; sprites, the shadow and every other resource are made later, in
        /// OnCreation.
        /// </summary>
        public ElmevoHandAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
            // In RogueLike mode the hand starts with the same 1000 aggro distance that
            // MakeAgressive gives.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                fAggroDistance = 1000f;
        }

        /// <summary>
        /// These four states count as settled. Apart from Chillin, none of them has a branch in
        /// OnUpdate, so a hand stays in PostSlam, Clap_StuckTogether or Fingergun_Idle until
        /// something else changes its state. xElmevoAI.AreAllHandsIdling, used by Chillin, depends
        /// on it.
        /// </summary>
        public bool IsIdling()
        {
            return enCurrentAction == Action.Chillin || enCurrentAction == Action.SmashDownClosedFist_PostSlam || enCurrentAction == Action.Clap_StuckTogether || enCurrentAction == Action.Fingergun_Idle;
        }

        /// <summary>
        /// The delay is in frames. The SMASH hold, the drag wind-up (30 plus three quarters of the
        /// delay) and the slide wind-up (20 plus half) stretch by it.
        /// </summary>
        public void SetDelayOfWorstClient(int iDelayOfWorstClient)
        {
            iWorstNetworkDelay = iDelayOfWorstClient;
            // Instruction 12 carries the delay as a float; InstructionsFromServer casts it back to
            // int, and values below 2^24 arrive exact.
            SendClientInstruction(12, new float[] { iDelayOfWorstClient });
        }

        /// <summary>
        /// Called once when the enemy is created; it makes and registers the shadow, which the END
        /// block of OnUpdate then reads every frame.
        /// </summary>
        public override void OnCreation()
        {
            rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Giga/Hands/Shadow"), xOwner.xTransform);
            // Hidden until the "ShadowActive" label is added, which happens when a move finishes
            // with RegisterAsSorted.
            rcShadow.fAlpha = 0f;
            Program.game.xRenderMaster.RegisterShadowLayer(rcShadow, 60);
        }
        /// <summary>
        /// Gives the same 1000 aggro distance as RogueLike mode. OnHitByAttack only raises it to at
        /// least 500.
        /// </summary>
        public override void MakeAgressive()
        {
            fAggroDistance = 1000f;
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // The standalone version does not forward its death to a ElmevoAI.
            if (!bGundamVersion)
                xElmevoAI.OnDeathOverride(xKillingAP);
        }

        /// <summary>
        /// Puts the hand out of play without destroying it: no combat hits, movement colliders made
        /// ghost, current attack cancelled, and network position and animation sync stopped. The
        /// server can also trigger it on clients with instruction 0.
        /// </summary>
        public void Kill()
        {
            // The guard makes repeated calls, for example a local call followed by instruction 0,
            // do nothing.
            if (bGonnaDie)
                return;
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            // Cancels the owner's own attack phase; xMeleeAP is a separate object and is not
            // touched here.
            xOwner.xAttackPhase.CancelPhase();

            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            // From here on OnUpdate returns right after counting the frame, so no state logic,
            // shadow update or velocity runs.
            bGonnaDie = true;
        }

        /// <summary>
        /// Unlike most transitions in OnUpdate, it does not reset iCounter; callers that need a
        /// reset do it themselves.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = CreateMessage();
                // Layout: byte 1, action as Int32, sub-action string, counter-reset flag.
                // OnAdvancedNetworkMessage reads the same fields in this order under instruction
                // 1.
                msg.Write((byte)1);
                msg.Write((Int32)enCurrentAction);
                msg.Write(sSubAction);
                msg.Write(bResetCounter);
                SendMessage(msg);
            }
        }

        /// <summary>
        /// Spawns a hit spark where an attack from this hand lands, unless the hit was shielded or
        /// effects are off.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded && Program.game.bEffectsOn)
            {
                IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1));
                // Adds the hand's own virtual height so the spark is drawn at the hand's visual
                // height rather than at ground level.
                xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                // Binds the effect to the transform of the xBaseStats owner, so the spark follows
                // that actor after spawning, 10 px above it.
                xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            // Math.Max only raises the distance: 1000 stays 1000, and a lower value such as 300
            // becomes 500.
            fAggroDistance = Math.Max(fAggroDistance, 500);
        }

        /// <summary>
        /// Handles two message kinds in the first byte: 0 sets the locked target, 1 sets the
        /// current action.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byInstruction = msg.ReadByte();
            if (byInstruction == 0)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
            else if (byInstruction == 1)
            {
                // Reads in the order SendAction writes: action as Int32, sub-action string, reset
                // flag.
                Action enChange = (Action)msg.ReadInt32();
                ChangeAction(enChange);
                // ChangeAction has just cleared sSubAction; the sent string replaces that value.
                sSubAction = msg.ReadString();
                bool bReset = msg.ReadBoolean();
                if (bReset)
                    iCounter = 0;

            }
        }

        /// <summary>
        /// Client side of every SendClientInstruction in this class: each ID rebuilds the same
        /// state the server entered, with afParams in the sender's order. IDs 0 and 11 are not sent
        /// from this class. Where a position is sent, the client snaps or smooths to it instead of
        /// trusting its own simulation.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Kill();
            }
            else if (byInstructionID == 1)
            {
                // The spell ID was sent as a float; floats hold integers up to 2^24 exactly, so
                // any ushort value comes back unchanged.
                iShockwaveSpellIDStart = (ushort)afParams[0];
                // Same seed as the server, so new Random(seed) in the slam impact gives the same
                // gap positions on both sides.
                dsxVars["RandSeed"] = (int)afParams[1];
                iCounter = 0;
                // Jumps straight to the rising sub-state, because the 12-frame wait in State 1 has
                // already passed on the server.
                dsxVars["State"] = 2;
                // Caps the extra catch-up updates OnClientUpdate runs. With a 20-frame client
                // delay and cap 12, 12 extra updates run, one per frame, before the client is back
                // in step.
                iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 12);
            }
            else if (byInstructionID == 2)
            {
                // The locked target is not sent; the client takes it from the parent controller
                // instead.
                xPlayerLockedOnto = xElmevoAI.xPlayerLockedOnto;
                enCurrentAction = Action.SmashDownClosedFist_QueuedForTargeting;
                v2TargetPos = new Vector2(afParams[0], afParams[1]);
                // Without removing it, a stale label from an earlier queue would make the hand
                // skip travelling to the new midpoint.
                hsSlask.Remove("Arrive");
            }
            else if (byInstructionID == 3)
            {
                // Mirrors the solo path of EnterSmash(WorldActor), using the server's spell ID
                // block.
                xPlayerLockedOnto = xElmevoAI.xPlayerLockedOnto;
                enCurrentAction = Action.SmashDownClosedFist_TargetingPlayer;
                iCounter = 0;
                iShockwaveSpellIDStart = (ushort)afParams[0];
                // Layer mask 2 is the layer EnterSmash uses while targeting; the slam impact sets
                // mask 1 again.
                xOwner.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(2));
                hsSlask.Remove("SmashLock");
                hsSlask.Remove("MoveFaster");
            }
            else if (byInstructionID == 4)
            {
                // Mirrors EnterSmash(Vector2); the target point and ID block come from the server.
                hsSlask.Remove("CantReachBot");
                hsSlask.Remove("WithSpin");
                enCurrentAction = Action.SmashDownClosedFist_TargetingPosition;
                iCounter = 0;
                v2TargetPos = new Vector2(afParams[0], afParams[1]);
                iShockwaveSpellIDStart = (ushort)afParams[2];
                xOwner.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(2));
                hsSlask.Remove("SmashLock");
                hsSlask.Remove("MoveFaster");
            }
            else if (byInstructionID == 5)
            {
                // Instruction 5 carries the server's position when it enters PreSlam; OnUpdate
                // eases the client toward it instead of jumping.
                Vector2 v2ServerPos = new Vector2(afParams[0], afParams[1]);
                dsxVars["ClientQuickSmooth"] = v2ServerPos;
                enCurrentAction = Action.SmashDownClosedFist_PreSlam;
                iCounter = 0;
                // The cap here is 8 catch-up frames, smaller than the 12 used for instruction 1.
                iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 8);
            }
            else if (byInstructionID == 6)
            {
                Vector2 v2ServerPos = new Vector2(afParams[0], afParams[1]);
                dsxVars["ClientQuickSmooth"] = v2ServerPos;
                enCurrentAction = Action.SmashDownClosedFist_SMASH;
                // Negative start holds the SMASH branch. With a delay of 6, the counter climbs
                // through -5 to -1 over five updates and the drop starts on the sixth, which gives
                // slow clients time to get this message first.
                iCounter = -iDelayOfWorstClient;
                xOwner.xRenderComponent.SwitchAnimation((ushort)((xOwner.byAnimationDirection == 1) ? 3004 : 3005));
                iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 10);
            }
            else if (byInstructionID == 7)
            {
                // Flag 1 means the drag should end with a delayed return to the resting position.
                EnterSmashDragAcross(afParams[0] == 1f);
                iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 8);
            }
            else if (byInstructionID == 8)
            {
                hsSlask.Remove("WithSpin");
                enCurrentAction = Action.SmashDownClosedFist_BonusSlam;
                iCounter = 0;
                iShockwaveSpellIDStart = (ushort)afParams[0];
                xOwner.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(2));
                iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 8);
            }
            else if (byInstructionID == 9)
            {
                // Mirrors the server's interlaced-slam start: the position is set first, then
                // shifted the same 16 px the server applied before sending.
                xOwner.xTransform.v2Pos = new Vector2(afParams[0], afParams[1]);
                enCurrentAction = Action.InterlacedSmash_Slam;
                iCounter = 0;
                xOwner.xRenderComponent.SwitchAnimation(3030);
                xOwner.xTransform.v2Pos.X += 16;
                dsxVars["State"] = 1;
                dsxVars["SlamsDone"] = 0;

                // Parks the partner at a far point and puts it in limbo; the slam's ending brings
                // it back beside this hand.
                xTandemHand.xOwner.xTransform.v2Pos = new Vector2(1000, 0);
                xTandemHand.enCurrentAction = Action.InterlacedSmash_OffHandLimbo;
            }
            else if (byInstructionID == 10)
            {
                // Snaps to the server's locked finger-gun spot and zeroes the vertical draw
                // offset, as the server does.
                xOwner.xTransform.v2Pos = new Vector2(afParams[0], afParams[1]);
                xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                enCurrentAction = Action.Fingergun_Targeting_Locked;
                iCounter = 0;
                iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 8);
            }
            else if (byInstructionID == 11)
            {
                // Makes the next TargetingPosition travel at 10 px per frame and shortens PreSlam
                // from 28 to 16 frames.
                hsSlask.Add("MoveFaster");
            }
            else if (byInstructionID == 12)
            {
                iWorstNetworkDelay = (int)afParams[0];
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            float fValue = xIns.xEvent.afAlterableValues[0];
        }

        /// <summary>
        /// Runs the normal update, then, while the delay debt lasts, a second update in the same
        /// frame. This moves the client two frames forward per real frame until iClientDelayToCover
        /// reaches 0.
        /// </summary>
        public override void OnClientUpdate()
        {
            OnUpdate();
            // The flag is raised only for the duration of the extra pass, so a nested call cannot
            // start another catch-up pass.
            if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                bInCatchUpUpdate = true;
                // The render component is advanced first so that animations stay in step with the
                // doubled logic update.
                xOwner.xRenderComponent.Update();
                OnUpdate();
                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }

        /// <summary>
        /// Lets the parent controller send an instruction through this hand's network channel,
        /// where this hand's InstructionsFromServer receives it.
        /// </summary>
        public void FromElmevo_SendInstruction(byte byInstruction, params float[] afParams)
        {
            SendClientInstruction(byInstruction, afParams);
        }

        /// <summary>
        /// Read wherever timing stretches for network delay: the SMASH hold, the drag and slide
        /// wind-ups, and the negative start of a spin smash.
        /// </summary>
        public int iDelayOfWorstClient
        {
            // When a ElmevoAI is attached, its value is used in place of this hand's own field.
            get { return (xElmevoAI == null) ? iWorstNetworkDelay : xElmevoAI.iWorstNetworkDelay; }
        }

        public override void OnUpdate()
        {
            if (!bActive)
                return;

            // The counter advances even for a dying hand, which the Falling descent and the
            // explosion timing at the end depend on.
            iCounter++;

            if (bGonnaDie)
                return;

            // Applied before the state branch, so MoveTo motion and coasting happen here; the
            // branch may then add to or overwrite the position.
            xOwner.xTransform.v2Pos += v2RandMoveDir;
            // Cooldown set to 150 by PlayLaserImpactSound. It is removed in the update where it
            // falls to 0, which is 150 updates after it was set, so impact sounds play at most
            // once per 150 updates.
            if (dsxVars.ContainsKey("LaserImpactSoundCooldown"))
            {
                int iLaserSFXCooldown = (int)dsxVars["LaserImpactSoundCooldown"] - 1;
                if (iLaserSFXCooldown <= 0)
                    dsxVars.Remove("LaserImpactSoundCooldown");
                else
                    dsxVars["LaserImpactSoundCooldown"] = iLaserSFXCooldown;
            }

            // Eases the client toward a position from the server. Each update closes 20% of the
            // gap: 10 px becomes 8, 6.4, 5.12 and so on, and once it is within 2 px the hand snaps
            // there and the key is dropped.
            if (dsxVars.ContainsKey("ClientQuickSmooth"))
            {
                Vector2 v2Smoothing = (Vector2)dsxVars["ClientQuickSmooth"];
                if (Vector2.Distance(xOwner.xTransform.v2Pos, v2Smoothing) > 2)
                    xOwner.xTransform.v2Pos = Vector2.Lerp(xOwner.xTransform.v2Pos, v2Smoothing, 0.2f);
                else
                {
                    xOwner.xTransform.v2Pos = v2Smoothing;
                    dsxVars.Remove("ClientQuickSmooth");
                }
            }

            if (xPlayerLockedOnto == null)
            {
                xPlayerLockedOnto = new WorldActor();
                xPlayerLockedOnto.xTransform.v2Pos = xOwner.xTransform.v2Pos;
            }

            // Coasting after a move or drag, skipped while Moving. Speed is clamped to 3,
            // multiplied by 0.94 each update and zeroed below 0.5, so any coast ends after about
            // 29 updates (3 × 0.94^29 < 0.5).
            if (bMoveSmoothAtEnd && enCurrentAction != Action.Moving)
            {
                if (v2RandMoveDir.Length() > 3)
                    v2RandMoveDir = Utility.Normalize(v2RandMoveDir) * 3f;
                v2RandMoveDir *= 0.94f;
                if (v2RandMoveDir.Length() < 0.5f)
                    v2RandMoveDir = Vector2.Zero;
            }

            // Countdown set to 4 by a slam impact. It is decremented before the state branch, so
            // the movement colliders come back on the fourth update after the impact, once the
            // hand has settled.
            if (dsxVars.ContainsKey("RegisterMoveColIn"))
            {
                int iPre = (int)dsxVars["RegisterMoveColIn"];
                iPre -= 1;
                if (iPre == 0)
                {
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                    dsxVars.Remove("RegisterMoveColIn");
                }
                else
                    dsxVars["RegisterMoveColIn"] = iPre;
            }
            // Same countdown pattern for the contact attack. A finger-gun shot sets 2 and a clap
            // sets 4, so the attack stays registered for that many updates.
            if (dsxVars.ContainsKey("UnregisterMeleeAPIn"))
            {
                int iPre = (int)dsxVars["UnregisterMeleeAPIn"];
                iPre -= 1;
                if (iPre == 0)
                {
                    xMeleeAP.UnregisterCurrent();
                    dsxVars.Remove("UnregisterMeleeAPIn");
                }
                else
                    dsxVars["UnregisterMeleeAPIn"] = iPre;
            }

            #region Chillin
            // Idle bob with a 90-frame period and a 3 px swing. Drifting back to rest happens only
            // while the hand is within x 0–640 and every hand reports IsIdling.
            if (enCurrentAction == Action.Chillin)
            {
                int iChillPeriod = 90;
                xOwner.xRenderComponent.v2OffsetRenderPos.Y = (float)Math.Sin((iCounter / (float)iChillPeriod) * MathHelper.TwoPi) * 3f;
                if (xOwner.xTransform.v2Pos.X > 0 && xOwner.xTransform.v2Pos.X < 640 && xElmevoAI.AreAllHandsIdling())
                {
                    Vector2 v2RestingPos = xElmevoAI.GetAdaptedRestingPositionOfHand(this);
                    float fDist = Vector2.Distance(v2RestingPos, xOwner.xTransform.v2Pos);
                    if (fDist > 1)
                    {
                        // Speed grows with distance, at least 0.5: 100 px away gives 2.5 px per
                        // frame, 10 px gives 0.5. The drift stops within 1 px of the resting
                        // position.
                        float fHurryUpSpeed = MathHelper.Max(0.5f, fDist * 0.025f);
                        Vector2 v2FrontlineMoveDir = Utility.Normalize(v2RestingPos - xOwner.xTransform.v2Pos);
                        xOwner.xTransform.v2Pos += v2FrontlineMoveDir * fHurryUpSpeed;
                    }
                }
            }
            #endregion
            #region Moving
            else if (enCurrentAction == Action.Moving)
            {
                // The move itself is done by v2RandMoveDir at the top of OnUpdate; this only ends
                // it. MoveTo reset the counter to 0, so this fires after exactly iTimeToMove
                // updates.
                if (iCounter == iTimeToMove)
                {
                    // Chillin is set first so that the follow-ups below can replace it.
                    enCurrentAction = Action.Chillin;
                    #region enRunOnMoveComplete
                    if (enRunOnMoveComplete != Action.NULL)
                    {
                        // Moves the render component into the sorted render list and turns the
                        // shadow on.
                        if (enRunOnMoveComplete == Action.RegisterAsSorted)
                        {
                            hsSlask.Add("ShadowActive");
                            if (xOwner.enType == EnemyCodex.EnemyTypes.Boss_ElmevoHAND)
                            {
                                (xOwner.xRenderComponent as GoddessRenderComponent).bBlockCleanup = true;
                                // bBlockCleanup is held true across Unregister for this hand type;
                                // the cast assumes its render component is a
                                // GoddessRenderComponent.
                                xOwner.xRenderComponent.Unregister();
                                Program.game.xRenderMaster.RegisterSortedRenderComponent(xOwner.xRenderComponent);
                                (xOwner.xRenderComponent as GoddessRenderComponent).bBlockCleanup = false;
                            }
                            else if (xOwner.enType == EnemyCodex.EnemyTypes.Boss_ElmevoHAND_GundamVer)
                            {
                                xOwner.xRenderComponent.Unregister();
                                Program.game.xRenderMaster.RegisterSortedRenderComponent(xOwner.xRenderComponent);
                            }
                        }
                        else if (enRunOnMoveComplete == Action.RestoreToDefaultPositionSoon)
                        {
                            enCurrentAction = Action.RestoreToDefaultPositionSoon;
                            // Starts the wait at 28 instead of 0, so the 30-frame check in
                            // RestoreToDefaultPositionSoon fires two updates later instead of
                            // thirty.
                            iCounter = 30 - 2;
                        }
                    }
                    #endregion
                    // Add returns true only the first time, so combat colliders and targeting are
                    // switched on once, after the first completed move.
                    if (hsSlask.Add("PostFirstMove"))
                    {
                        xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                        xOwner.xBaseStats.bUntargetable = false;
                    }
                    // Without smooth ending the hand stops exactly on the target; otherwise the
                    // decay block lets it coast.
                    if (!bMoveSmoothAtEnd)
                        v2RandMoveDir = Vector2.Zero;
                }
            }
            #endregion
            #region RestoreToDefaultPositionSoon
            else if (enCurrentAction == Action.RestoreToDefaultPositionSoon)
            {
                // Waits until the counter reaches 30, then sends the hand back to its adapted
                // resting position over 40 updates.
                if (iCounter == 30)
                {
                    iCounter = 0;
                    MoveTo(xElmevoAI.GetAdaptedRestingPositionOfHand(this), 40, false, Action.NULL);
                }
            }
            #endregion
            #region SmashDownClosedFist_QueuedForTargeting
            else if (enCurrentAction == Action.SmashDownClosedFist_QueuedForTargeting)
            {
                // Second hand of a shared smash. It walks at 2 px per frame to the midpoint
                // EnterSmash chose, then waits there until the partner is no longer in PreSlam or
                // TargetingPlayer.
                float fSpeed;
                if (!hsSlask.Contains("Arrive"))
                {
                    fSpeed = 2;
                    if (Vector2.Distance(v2TargetPos, xOwner.xTransform.v2Pos) > fSpeed)
                        xOwner.xTransform.v2Pos += Utility.Normalize(v2TargetPos - xOwner.xTransform.v2Pos) * fSpeed;
                    else
                    {
                        xOwner.xTransform.v2Pos = v2TargetPos;
                        hsSlask.Add("Arrive");
                        iCounter = 0;
                    }
                }
                else
                {
                    if (xTandemHand.enCurrentAction != Action.SmashDownClosedFist_PreSlam && xTandemHand.enCurrentAction != Action.SmashDownClosedFist_TargetingPlayer)
                    {
                        // Only a non-client calls EnterSmash again, and it checks all hands
                        // afresh. Clients follow through instruction 3 or 2.
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            EnterSmash(xPlayerLockedOnto);
                    }
                }
                // Lifts the drawn fist toward 60 px above the ground, closing 4% of the gap per
                // update: 0, -2.4, -4.7 and so on.
                float fAboveGround = -60;
                xOwner.xRenderComponent.v2OffsetRenderPos = new Vector2(0, MathHelper.Lerp(xOwner.xRenderComponent.v2OffsetRenderPos.Y, fAboveGround, 0.04f));
            }
            #endregion
            #region SmashDownClosedFist_TargetingPlayer
            else if (enCurrentAction == Action.SmashDownClosedFist_TargetingPlayer)
            {
                // Follows the live target at 3 px per frame while the fist rises toward -60.
                float fAboveGround = -60;
                xOwner.xRenderComponent.v2OffsetRenderPos = new Vector2(0, MathHelper.Lerp(xOwner.xRenderComponent.v2OffsetRenderPos.Y, fAboveGround, 0.04f));

                float fSpeed = 3;
                if (hsSlask.Contains("SmashLock"))
                    fSpeed = 3;

                Vector2 v2Target = xPlayerLockedOnto.xTransform.v2Pos;
                // "CantReachBot" clamps the target Y between the home rectangle's top and 36 px
                // above its bottom.
                if (hsSlask.Contains("CantReachBot"))
                    v2Target.Y = MathHelper.Clamp(v2Target.Y, recHomeRectangle.Top, recHomeRectangle.Bottom - 36);

                Vector2 v2MoveDir = Utility.Normalize(v2Target - xOwner.xTransform.v2Pos);
                if (Vector2.Distance(xOwner.xTransform.v2Pos, v2Target) > fSpeed)
                    xOwner.xTransform.v2Pos += v2MoveDir * fSpeed;
                else
                {
                    // Reaching the target within one step locks the smash.
                    hsSlask.Add("SmashLock");
                    xOwner.xTransform.v2Pos = v2Target;
                }

                // Locking, or 90 updates without locking, moves a non-client into PreSlam and
                // sends instruction 5 with the position. Clients wait for that message.
                if ((hsSlask.Contains("SmashLock") || iCounter >= 90) && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    enCurrentAction = Action.SmashDownClosedFist_PreSlam;
                    iCounter = 0;

                    byte iInstruction = 5;
                    float[] afParams = new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y };
                    SendClientInstruction(iInstruction, afParams);
                }
            }
            #endregion
            #region SmashDownClosedFist_TargetingPosition
            else if (enCurrentAction == Action.SmashDownClosedFist_TargetingPosition)
            {
                // Like TargetingPlayer but aimed at a fixed point, with optional spin and faster
                // travel.
                float fAboveGround = -60;
                xOwner.xRenderComponent.v2OffsetRenderPos.Y = MathHelper.Lerp(xOwner.xRenderComponent.v2OffsetRenderPos.Y, fAboveGround, 0.04f);
                if (hsSlask.Contains("WithSpin"))
                {
                    // Spin tilt grows with height: at -60 the ratio is 1 and the fist leans 10 px,
                    // flipped by facing; on the ground it is 0.
                    float fRatio = -xOwner.xRenderComponent.v2OffsetRenderPos.Y / 60f;
                    xOwner.xRenderComponent.v2OffsetRenderPos.X = fRatio * 10f * ((xOwner.byAnimationDirection == 1) ? -1 : 1);
                }

                float fSpeed = 3;
                if (hsSlask.Contains("SmashLock"))
                    fSpeed = 3;
                // Instruction 11 adds this label on clients.
                if (hsSlask.Contains("MoveFaster"))
                    fSpeed = 10;

                Vector2 v2Target = v2TargetPos;
                Vector2 v2MoveDir = Utility.Normalize(v2Target - xOwner.xTransform.v2Pos);
                if (Vector2.Distance(xOwner.xTransform.v2Pos, v2Target) > fSpeed)
                    xOwner.xTransform.v2Pos += v2MoveDir * fSpeed;
                else
                {
                    hsSlask.Add("SmashLock");
                    xOwner.xTransform.v2Pos = v2Target;
                }

                // The wait after locking is 150 divided by the speed: 50 updates at 3 px, 15 at 10
                // px.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    if (hsSlask.Contains("SmashLock") && iCounter >= 150f / fSpeed)
                    {
                        // A spin smash skips PreSlam and uses the delayed negative start that
                        // instruction 6 mirrors on clients.
                        if (hsSlask.Contains("WithSpin"))
                        {
                            enCurrentAction = Action.SmashDownClosedFist_SMASH;
                            iCounter = -iDelayOfWorstClient;
                            xOwner.xRenderComponent.SwitchAnimation((ushort)((xOwner.byAnimationDirection == 1) ? 3004 : 3005));

                            byte iInstruction = 6;
                            float[] afParams = new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y };
                            SendClientInstruction(iInstruction, afParams);
                        }
                        else
                        {
                            enCurrentAction = Action.SmashDownClosedFist_PreSlam;
                            iCounter = 0;

                            byte iInstruction = 5;
                            float[] afParams = new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y };
                            SendClientInstruction(iInstruction, afParams);
                        }
                    }
            }
            #endregion
            #region SmashDownClosedFist_PreSlam
            else if (enCurrentAction == Action.SmashDownClosedFist_PreSlam)
            {
                // Wind-up before the drop: 28 updates, or 16 with "MoveFaster". The fist rises 0.5
                // px per update during the first 19 updates (9.5 px), or the first 7 (3.5 px),
                // then holds.
                int iTimeToSlamDown = 28;
                if (hsSlask.Contains("MoveFaster"))
                    iTimeToSlamDown = 16;
                if (iCounter < iTimeToSlamDown - 8)
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y -= 0.5f;
                else if (iCounter == iTimeToSlamDown)
                {
                    enCurrentAction = Action.SmashDownClosedFist_SMASH;
                    iCounter = 0;

                    // Movement colliders stay off from the drop until four updates after impact.
                    xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                }
            }
            #endregion
            #region SmashDownClosedFist_SMASH
            else if (enCurrentAction == Action.SmashDownClosedFist_SMASH)
            {
                // Holds while the counter is negative, from a spin smash start.
                if (iCounter < 0)
                    return;
                if (iCounter == 1)
                    CAS.SoundSystem.PlayCue("Elmevo_Hands_TiltSmash", xOwner.xTransform.v2Pos);
                // Drops 10 px per update, so from -60 the fist reaches the ground in six updates.
                // The first update at or below 0 is the impact.
                if (((xOwner.xRenderComponent.v2OffsetRenderPos.Y += 10) >= 0))
                {
                    CAS.SoundSystem.PlayCue("MimicMini_Shockwave", xOwner.xTransform.v2Pos);
                    // Circular explosion at the fist, plus the eight shockwaves from
                    // SpawnShockwaves that use the IDs reserved when the smash began.
                    _EnemySpells_ArbitraryCircularExplosion xExplosion = Program.game._Spells_CreateArbitraryCircularExplosion(xOwner.xTransform.v2Pos, 20, 200, 30, null, 1, true);
                    (xExplosion.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).SetWarp(new Vector2(1.0f, 0.65f));
                    xExplosion.xAttackPhasePlayer.xStats.bIgnoreShield = true;
                    CAS.Camera.SetShake(30);

                    SpawnShockwaves();

                    xOwner.xRenderComponent.SwitchAnimation((ushort)(((xOwner.byAnimationDirection == 1) ? 3006 : 3007)));
                    // Movement colliders return four updates later, through the countdown near the
                    // top of OnUpdate.
                    dsxVars["RegisterMoveColIn"] = 4;
                    xOwner.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(1));
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    // Remove returns true only if "DragAfter" was set, which consumes the label
                    // and queues a drag 30 updates later.
                    if (hsSlask.Remove("DragAfter"))
                    {
                        enCurrentAction = Action.SmashDownClosedFist_DragAcross_Soon;
                        iCounter = -30;
                    }
                    else
                    {
                        enCurrentAction = Action.SmashDownClosedFist_PostSlam;
                        iCounter = 0;
                    }
                }
                // Recomputed each update, so the spin tilt shrinks to 0 as the fist lands.
                if (hsSlask.Contains("WithSpin"))
                {
                    float fRatio = -xOwner.xRenderComponent.v2OffsetRenderPos.Y / 60f;
                    xOwner.xRenderComponent.v2OffsetRenderPos.X = fRatio * 10f * ((xOwner.byAnimationDirection == 1) ? -1 : 1);
                }
            }
            #endregion
            #region SmashDownClosedFist_DragAcross_Soon
            else if (enCurrentAction == Action.SmashDownClosedFist_DragAcross_Soon)
            {
                // The counter starts at -30, so a non-client starts the drag 30 updates after the
                // slam. EnterSmashDragAcross then sends instruction 7, which clients follow.
                if (iCounter >= 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    EnterSmashDragAcross();
            }
            #endregion
            #region SmashDownClosedFist_DragAcross
            else if (enCurrentAction == Action.SmashDownClosedFist_DragAcross)
            {
                // Wind-up of 30 updates plus three quarters of the client delay, truncated: a
                // delay of 8 gives 36. During it the fist jitters ±2 px on alternate updates.
                int iTimeDelay = 30 + (int)(iDelayOfWorstClient * 0.75f);
                if (iCounter < iTimeDelay)
                    xOwner.xRenderComponent.v2OffsetRenderPos.X = (iCounter % 2 == 0) ? -2 : 2;
                else
                {
                    if (iCounter == iTimeDelay)
                    {
                        // The contact attack made in EnterSmashDragAcross goes live only now, when
                        // the drag starts moving.
                        xMeleeAP.RegisterCurrent();
                        CAS.SoundSystem.PlayCue("Elmevo_Hands_Slide", xOwner.xTransform);
                    }
                    float fVelocity = 10f;
                    // (direction + 2) % 4 is the opposite facing, so the fist slides backward at
                    // 10 px per update.
                    Vector2 v2Dir = Utility.AnimationDirectionToVector2((xOwner.byAnimationDirection + 2) % 4); //Walk Backwards
                    xOwner.xTransform.v2Pos += v2Dir * fVelocity;
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.White, 0.03f, 0.35f, 0f));

                    // Dust is only spawned inside the home rectangle, 10 puffs per update along
                    // the last 10 px.
                    if (recHomeRectangle.Contains(Utility.Vector2ToPoint(xOwner.xTransform.v2Pos)))
                        for (int i = 0; i < fVelocity; i++)
                        {
                            Vector2 v2PosBe = xOwner.xTransform.v2Pos - v2Dir * i;
                            v2PosBe.Y += -20 + 30f * (float)CAS.RandomInVisual.NextDouble();
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(v2PosBe, SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke));
                        }

                    // The exit test assumes facing 1 drags toward the left edge and facing 3
                    // toward the right.
                    if ((xOwner.byAnimationDirection == 1 && xOwner.xTransform.v2Pos.X < recHomeRectangle.Left) ||
                        (xOwner.byAnimationDirection == 3 && xOwner.xTransform.v2Pos.X > recHomeRectangle.Right))
                    {
                        // Picks the next state by one-shot labels: a delayed return to rest first,
                        // then falling, otherwise Chillin.
                        if (hsSlask.Remove("RestoreToDefaultAtEnd"))
                            enCurrentAction = Action.RestoreToDefaultPositionSoon;
                        else if (hsSlask.Remove("DropAfterDrag"))
                            enCurrentAction = Action.Falling;
                        else
                            enCurrentAction = Action.Chillin;
                        iCounter = 0;
                        // Leaves 9 px per update of momentum; the decay block clamps it to 3 and
                        // lets it die out.
                        v2RandMoveDir = v2Dir * fVelocity * 0.9f;
                        bMoveSmoothAtEnd = true;
                        xMeleeAP.UnregisterCurrent();
                        xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                    }
                }
            }
            #endregion
            #region SmashDownClosedFist_BonusSlam
            else if (enCurrentAction == Action.SmashDownClosedFist_BonusSlam)
            {
                // Raises the fist 2 px per update from its current height; from the ground it
                // reaches -60 after 30 updates and then runs a normal PreSlam.
                xOwner.xRenderComponent.v2OffsetRenderPos.Y -= 2;
                if (xOwner.xRenderComponent.v2OffsetRenderPos.Y <= -60)
                {
                    enCurrentAction = Action.SmashDownClosedFist_PreSlam;
                    iCounter = 0;
                }
            }
            #endregion
            #region SmashDownClosedFist_SlideAcross
            else if (enCurrentAction == Action.SmashDownClosedFist_SlideAcross)
            {
                // Wind-up of 20 updates plus half the client delay in integer division: a delay of
                // 5 gives 22.
                int iTimeDelay = 20 + iDelayOfWorstClient / 2;
                if (iCounter < iTimeDelay)
                    xOwner.xRenderComponent.v2OffsetRenderPos.X = (iCounter % 2 == 0) ? -2 : 2;
                else
                {
                    if (iCounter == iTimeDelay)
                        xMeleeAP.RegisterCurrent();
                    float fVelocity = 10f;
                    // Slides toward v2TargetPos, set by EnterSlideAcross on the far side of the
                    // home rectangle's centre.
                    Vector2 v2Dir = (v2TargetPos.X < recHomeRectangle.Center.X) ? new Vector2(-1, 0) : new Vector2(1, 0);
                    xOwner.xTransform.v2Pos += v2Dir * fVelocity;
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.White, 0.03f, 0.35f, 0f));

                    if (recHomeRectangle.Contains(Utility.Vector2ToPoint(xOwner.xTransform.v2Pos)))
                        for (int i = 0; i < fVelocity / 2; i++)
                        {
                            Vector2 v2PosBe = xOwner.xTransform.v2Pos - v2Dir * i;
                            v2PosBe.Y += -20 + 30f * (float)CAS.RandomInVisual.NextDouble();
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(v2PosBe, SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke));
                        }

                    // Stops once the fist passes the target X on its side of the centre, then
                    // drops its contact attack and restores movement colliders.
                    if ((v2TargetPos.X < recHomeRectangle.Center.X && xOwner.xTransform.v2Pos.X < v2TargetPos.X) ||
                        (v2TargetPos.X > recHomeRectangle.Center.X && xOwner.xTransform.v2Pos.X > v2TargetPos.X))
                    {
                        enCurrentAction = Action.SmashDownClosedFist_PostSlam;
                        xMeleeAP.UnregisterCurrent();
                        xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                    }
                }
            }
            #endregion
            #region TripleSmashDown_Prepare
            else if (enCurrentAction == Action.TripleSmashDown_Prepare)
            {
                // Bobs with a 34-update period and places one warning marker per target. The
                // markers appear at counters 33, 67 and 101, for targets 0, 1 and 2.
                int iPeriod = 34;
                float fProgress = iCounter % iPeriod / (float)iPeriod;
                xOwner.xRenderComponent.v2OffsetRenderPos.Y = fProgress * (float)Math.Sin(fProgress * MathHelper.TwoPi) * 15;
                if (iCounter % iPeriod == iPeriod - 1)
                {
                    List<Vector2> lxTriTargets = (List<Vector2>)dsxVars["TripleSmashTargets"];
                    int iWhichNext = iCounter / iPeriod;
                    // counter / period gives 0, 1, 2 at those frames. The switch at 119 comes
                    // before 135, which would index past the three targets.
                    Vector2 v2Target = lxTriTargets[iWhichNext];

                    SphereCollider xTarColl = new SphereCollider(20, v2Target, 0);
                    xTarColl.SetWarp(new Vector2(1.0f, 0.65f));
                    Program.game._EntityMaster_AddWatcher(new ArbitraryHitboxWarningIndicatorEffectWatcher(xTarColl, Color.Red, 0, 4f, 0.4f, 12f, 10 + iWhichNext, 0.15f, 8f, RenderMaster.SubRenderLayer.ShadowLayer));
                }
                // 34 × 3 + 17 = 119 updates of wind-up before the first hop.
                if (iCounter == iPeriod * 3 + iPeriod / 2)
                {
                    enCurrentAction = Action.TripleSmashDown_Execute;
                    iCounter = 0;
                    dsxVars["OriginPos"] = xOwner.xTransform.v2Pos;
                    dsxVars["State"] = 1;
                }
            }
            #endregion
            #region TripleSmashDown_Execute
            else if (enCurrentAction == Action.TripleSmashDown_Execute)
            {
                // State 1 hops to the next target and State 2 squashes on landing; three landings
                // in total, counted by "TripleSmashesDone".
                int iState = (int)dsxVars["State"];
                List<Vector2> lxTriTargets = (List<Vector2>)dsxVars["TripleSmashTargets"];
                int iDone = (int)dsxVars["TripleSmashesDone"];
                Vector2 v2OriginPos = (Vector2)dsxVars["OriginPos"];
                if (iState == 1)
                {
                    int iTravelTime = 34;
                    // A 34-update hop: position is a straight line from the last landing point to
                    // the target, and the height follows Percent_RealAndragrad scaled to 60 px.
                    float fProgWalk = iCounter / (float)iTravelTime;
                    float fOffsetY = -Utility.Percent_RealAndragrad(fProgWalk) * 60;
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y = fOffsetY;
                    xOwner.xTransform.v2Pos = Vector2.Lerp(v2OriginPos, lxTriTargets[iDone], fProgWalk);

                    if (iCounter == iTravelTime - 4)
                        CAS.SoundSystem.PlayCue("Elmevo_Hands_TiltSmash", xOwner.xTransform.v2Pos);
                    if (iCounter == iTravelTime)
                    {
                        CAS.SoundSystem.PlayCue("MimicMini_Shockwave", xOwner.xTransform.v2Pos);
                        SpawnShockwaves();

                        // The landing point becomes the origin of the next hop.
                        dsxVars["OriginPos"] = xOwner.xTransform.v2Pos;
                        iState = 2;
                        iCounter = 0;

                        // All colliders are active only on the ground; the next hop switches them
                        // off again.
                        xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                    }
                }
                else if (iState == 2)
                {
                    int iPeriod = 8;
                    float fAnimRatio = (float)Math.Sin(iCounter / (float)iPeriod * (float)Math.PI);
                    // Vertical squash over 8 updates, deepest at update 4 where sin is 1 and the
                    // scale is 0.8.
                    xOwner.xRenderComponent.v2Scale.Y = 1 - fAnimRatio * 0.2f;

                    if (iCounter >= iPeriod)
                    {
                        // iDone counts 0, 1, 2, so two more hops follow the first landing.
                        if (iDone < 2)
                        {
                            dsxVars["TripleSmashesDone"] = iDone + 1;
                            iCounter = 0;
                            iState = 1;
                            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                        }
                        else
                        {
                            // "DropAfterDrag" adds "Exploding" now; the drag later consumes it
                            // into Falling.
                            if (hsSlask.Contains("DropAfterDrag"))
                                hsSlask.Add("Exploding");
                            if (hsSlask.Remove("DragAfter"))
                            {
                                enCurrentAction = Action.SmashDownClosedFist_DragAcross_Soon;
                                iCounter = -30;
                            }
                            else
                            {
                                enCurrentAction = Action.SmashDownClosedFist_PostSlam;
                                iCounter = 0;
                            }
                        }
                    }
                }
                // Written back every update so that the next update and state changes read the
                // current sub-state.
                dsxVars["State"] = iState;
            }
            #endregion
            #region InterlacedSmash_Prepare
            else if (enCurrentAction == Action.InterlacedSmash_Prepare)
            {
                // Both hands slide in a straight line from their start to their targets over 30
                // updates. Only the facing-1 hand plays the gather sound and starts the slam, so
                // these happen once per pair.
                Vector2 v2Origin = (Vector2)dsxVars["OriginPos"];
                if (iCounter == 9 && xOwner.byAnimationDirection == 1)
                    CAS.SoundSystem.PlayInterfaceCue("Elmevo_Hands_DoubleGather");
                int iTravelTime = 30;
                float fProgWalk = iCounter / (float)iTravelTime;
                xOwner.xTransform.v2Pos = Vector2.Lerp(v2Origin, v2TargetPos, fProgWalk);

                if (iCounter == iTravelTime && xOwner.byAnimationDirection == 1)
                {
                    // The server runs the slam alone on this hand and parks the partner; clients
                    // wait in NULL for instruction 9.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        enCurrentAction = Action.InterlacedSmash_Slam;
                        iCounter = 0;
                        xOwner.xRenderComponent.SwitchAnimation(3030);
                        // The slam sprite is drawn 16 px to the right of the gather point.
                        xOwner.xTransform.v2Pos.X += 16;
                        dsxVars["State"] = 1;
                        dsxVars["SlamsDone"] = 0;

                        xTandemHand.xOwner.xTransform.v2Pos = new Vector2(1000, 0);
                        xTandemHand.enCurrentAction = ElmevoHandAI.Action.InterlacedSmash_OffHandLimbo;

                        byte iInstruction = 9;
                        float[] afParams = new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y };
                        SendClientInstruction(iInstruction, afParams);
                    }
                    else
                    {
                        enCurrentAction = Action.NULL;
                        iCounter = 0;
                    }
                }
            }
            #endregion
            #region InterlacedSmash_Slam
            else if (enCurrentAction == Action.InterlacedSmash_Slam)
            {
                // Sub-states: 1 waits, 2 rises, 3 drops, 4 lands and decides whether to repeat.
                // "SlamsToDo" comes from EnterInterlacedSmash.
                int iSlamsToDo = (int)dsxVars["SlamsToDo"];
                int iState = (int)dsxVars["State"];
                int iSlamsDone = (int)dsxVars["SlamsDone"];
                if (iState == 1)
                {
                    int iTimeToSlamDown = 12;
                    // After 12 updates the server reserves 50 spell IDs and a seed for this slam's
                    // shockwaves and sends both as instruction 1.
                    if (iCounter == iTimeToSlamDown && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        iState = 2;
                        iCounter = 0;
                        iShockwaveSpellIDStart = ISpellInstance.iIDPool;
                        ISpellInstance.iIDPool += 50;
                        int iRandomized = CAS.RandomInLogic.Next(10000);
                        dsxVars["RandSeed"] = iRandomized;

                        byte iInstruction = 1;
                        float[] afParams = new float[] { iShockwaveSpellIDStart, iRandomized };
                        SendClientInstruction(iInstruction, afParams);
                    }
                }
                else if (iState == 2)
                {
                    int iLength = 50;

                    // Rises at max(0.5, 5 - t/6) px until the last 12 updates: 72 px over updates
                    // 1–27 plus 5 px over 28–37, so about 77 px above ground.
                    float fOffsetMove = Math.Max(0.5f, 5 - iCounter / 6f);
                    if (iCounter >= iLength - 12)
                        fOffsetMove = 0;
                    if (iCounter == iLength - 8)
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, 0.03f, 0.65f, 0.032f));
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y -= fOffsetMove;

                    if (iCounter == iLength)
                    {
                        iState = 3;
                        iCounter = 0;
                    }
                }
                else if (iState == 3)
                {
                    // Drops 10 px per update with a trail; from about -77 it lands on the eighth
                    // update.
                    float fSpeedUp = 10;

                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y += fSpeedUp;
                    if (xOwner.xRenderComponent.v2OffsetRenderPos.Y >= 0)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(3031);
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;

                        CAS.Camera.SetShake(40);
                        iState = 4;
                        iCounter = 0;
                        CAS.SoundSystem.PlayCue("Elmevo_Hands_DoubleSmash", xOwner.xTransform.v2Pos);

                        dsxVars["SlamsDone"] = iSlamsDone + 1;
                        int iRandomized = (int)dsxVars["RandSeed"];
                        // Built from the shared seed so the gap layout below matches on server and
                        // clients.
                        Random rng = new Random(iRandomized);
                        // Only the non-client adds the ground shock around the fist.
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            _EnemySpells_ArbitraryCircularExplosion xGroundShock =
                            (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_OrbitBullet_Fat, xOwner, xOwner.xTransform.v2Pos);
                            (xGroundShock.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 60f;
                            // The shock takes the collider layer of the locked actor when one has
                            // a collision component, otherwise the hand's own layer.
                            if (xPlayerLockedOnto != null && xPlayerLockedOnto.xCollisionComponent != null)
                                xGroundShock.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xPlayerLockedOnto.xCollisionComponent.ibitCurrentColliderLayer;
                            else
                                xGroundShock.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                            xGroundShock.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                            xGroundShock.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                            xGroundShock.xAttackPhasePlayer.xStats.fKnockBack = 35f;
                        }

                        int iShockAmount = 40;
                        // Forty shockwaves spread over a quarter turn, π/2 / 40 apart, starting at
                        // angle 0, or at π and turning the other way when the fist is right of the
                        // centre.
                        float fShockSliceSegment = (float)Math.PI / 2 / iShockAmount;
                        int iShockGapLength = 2;
                        // The 2-wide gap starts at index 1–9 and the disabled run at 11–19, so the
                        // two never overlap. The run is 3 wide on difficulty 3 and up, else 4.
                        int iShockGapStart = 1 + rng.Next(9);
                        float fShockStart = 0;
                        int iShockDisabledLength = (CAS.DifficultySetting >= 3) ? 3 : 4;
                        int iShockDisabledStart = 11 + rng.Next(9);
                        Vector2 v2SpawnedAt = xOwner.xTransform.v2Pos;
                        if (xOwner.xTransform.v2Pos.X > recHomeRectangle.Center.X)
                        {
                            fShockStart = (float)Math.PI;
                            fShockSliceSegment *= -1;
                        }
                        int iRandVisual = CAS.RandomInVisual.Next(10000);
                        for (int i = 0; i < iShockAmount; i++)
                        {
                            if (!(i >= iShockGapStart &&
                                i < iShockGapStart + iShockGapLength))
                                if (!(i >= iShockDisabledStart &&
                                    i < iShockDisabledStart + iShockDisabledLength))
                                {
                                    // Shockwaves next to a gap are still spawned but flat: their
                                    // player collider layers are cleared, so they show without
                                    // hitting. With gap start 4 and disabled run 15–18, indices 4,
                                    // 5 and 15–18 are missing and 3, 6, 14 and 19 are flat.
                                    bool bFlat = (i == iShockGapStart - 1) || (i == iShockGapStart + iShockGapLength) || (i == iShockDisabledStart - 1) || (i == iShockDisabledStart + iShockDisabledLength);
                                    Vector2 v2NormalizedDir = Utility.RadiansToVector2(fShockStart + fShockSliceSegment * i);
                                    float fShockVelocity = 3;
                                    // Each spawned shockwave takes the next reserved ID. At most
                                    // 38 are used, within the 50 reserved.
                                    _EnemySpells_LinearShockwave xShockwave =
                                        (_EnemySpells_LinearShockwave)Program.game._EntityMaster_AddSpellInstance(iShockwaveSpellIDStart++, SpellCodex.SpellTypes._EnemySkill_AutumnMageProjectile,
                                        xOwner, v2SpawnedAt, false, fShockVelocity, v2NormalizedDir.X, v2NormalizedDir.Y);
                                    xShockwave.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                                    xShockwave.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                                    xShockwave.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iBaseATK;
                                    xShockwave.xAttackPhasePlayer.xStats.fDamageModifier = 1.5f;
                                    xShockwave.xAttackPhasePlayer.xStats.fKnockBack = 30;
                                    (xShockwave.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius -= 2;
                                    (xShockwave.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).xLocalTransform.v2Pos.Y -= 4;
                                    xShockwave.iDestroyAt = 500;
                                    xShockwave.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2NormalizedDir;
                                    xShockwave.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                                    if (bFlat)
                                        xShockwave.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 0;
                                    (xShockwave.xAttackPhaseEnvironment.lxCurrentColliders[0] as SphereCollider).fRadius = 2;
                                    xShockwave.xAttackPhaseEnvironment.lxCurrentColliders[0].bCollideWithFlat = true;
                                    xShockwave.bRandomizeEffectStartFrame = true;
                                    // Each shockwave gets its own Random from the same visual
                                    // seed.
                                    xShockwave.randVisualOffset = new Random(iRandVisual);
                                    xShockwave.xRenderComponent.cColor = Color.LightPink;
                                    xShockwave.v2Direction = v2NormalizedDir;
                                    xShockwave.fVelocity = fShockVelocity;
                                    // No network updates, because clients spawn the same
                                    // shockwaves themselves.
                                    xShockwave.bSendNetworkUpdates = false;
                                }
                        }
                    }
                }
                else if (iState == 4)
                {
                    // More slams wait 4 plus "ExtraDelayBetween" updates and go round again,
                    // reserving a new ID block each time.
                    if (iSlamsDone < iSlamsToDo)
                    {
                        if (iCounter == 4 + (int)dsxVars["ExtraDelayBetween"])
                        {
                            iState = 1;
                            iCounter = 0;
                        }
                    }
                    else
                    {
                        int iTimeToSlamDown = 30;
                        if (iCounter == iTimeToSlamDown - 16)
                            xOwner.xRenderComponent.SwitchAnimation(3032);
                        // After the last slam, at 30 the pair splits: the partner returns 12 px to
                        // the right and this hand moves 12 px left, and both MoveTo their resting
                        // positions over 40 updates.
                        if (iCounter == iTimeToSlamDown)
                        {
                            enCurrentAction = Action.Chillin;
                            iCounter = 0;

                            xTandemHand.xOwner.xRenderComponent.SwitchAnimation(3001);
                            xTandemHand.xOwner.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                            xTandemHand.xOwner.xTransform.v2Pos.Y = xOwner.xTransform.v2Pos.Y;
                            xTandemHand.xOwner.xTransform.v2Pos.X = xOwner.xTransform.v2Pos.X + 12;
                            xTandemHand.enCurrentAction = ElmevoHandAI.Action.Chillin;
                            xOwner.xRenderComponent.SwitchAnimation(3000);
                            xOwner.xTransform.v2Pos.X += -12;
                            MoveTo(xElmevoAI.GetAdaptedRestingPositionOfHand(this), 40, false, Action.NULL);
                            xTandemHand.MoveTo(xElmevoAI.GetAdaptedRestingPositionOfHand(xTandemHand), 40, false, Action.NULL);
                        }
                    }
                }
                dsxVars["State"] = iState;
            }
            #endregion
            #region Clap_Prepare_TargetingPlayer
            else if (enCurrentAction == Action.Clap_Prepare_TargetingPlayer)
            {
                // Hands slide sideways toward a fixed X per facing, closing 5% of the gap per
                // update, while matching the target's height.
                float fMeX = (xOwner.byAnimationDirection == 1) ? 152 : 491;
                float fOtherHandY = xPlayerLockedOnto.xTransform.v2Pos.Y;
                float fGauntGrabDist = 0.05f;

                float fTargetValue = xPlayerLockedOnto.xTransform.v2Pos.Y;
                float fCurrent = xOwner.xTransform.v2Pos.Y;
                float fDist = MathHelper.Distance(fCurrent, fTargetValue);
                // Vertical step is 5% of the gap, at least 2 px: a 100 px gap moves 5 px, a 20 px
                // gap moves 2.
                float fSpeed = Math.Max(2f, fDist * fGauntGrabDist);
                if (fDist > fSpeed)
                {
                    if (xOwner.xTransform.v2Pos.Y < xTandemHand.xOwner.xTransform.v2Pos.Y)
                        xOwner.xTransform.v2Pos.Y += fSpeed;
                    else
                        xOwner.xTransform.v2Pos.Y -= fSpeed;
                }
                else
                    xOwner.xTransform.v2Pos.Y = fOtherHandY;
                xOwner.xTransform.v2Pos.X = MathHelper.Lerp(xOwner.xTransform.v2Pos.X, fMeX, 0.05f);
                // After 40 updates the target's position is frozen into v2TargetPos for the lock.
                if (iCounter == 40)
                {
                    enCurrentAction = Action.Clap_Lock;
                    iCounter = 0;
                    v2TargetPos = xPlayerLockedOnto.xTransform.v2Pos;
                }
            }
            #endregion
            #region Clap_Lock
            else if (enCurrentAction == Action.Clap_Lock)
            {
                // Halves the height gap each update.
                xOwner.xTransform.v2Pos.Y = MathHelper.Lerp(xOwner.xTransform.v2Pos.Y, v2TargetPos.Y, 0.5f);
                // Draws back 0.5 px per update for 19 updates (9.5 px), then holds until 28 and
                // starts the clap.
                if (iCounter < 20)
                    xOwner.xTransform.v2Pos.X += (xOwner.byAnimationDirection == 1) ? -0.5f : 0.5f;
                else if (iCounter == 28)
                {
                    xOwner.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                    enCurrentAction = Action.Clap_CLAPPING;
                    iCounter = 0;
                }
            }
            #endregion
            #region Clap_CLAPPING
            else if (enCurrentAction == Action.Clap_CLAPPING)
            {
                // A heavy static box on the hand's transform is added once per clap and kept in
                // dsxVars. Separating or EnterPalmMode_Interlaced takes it out.
                if (!dsxVars.ContainsKey("ClapMoveCollider"))
                {
                    BoxCollider box = null;
                    Vector2 v2MoveRectOffset = (xOwner.byAnimationDirection == 1) ? new Vector2(-3f, -5f) : new Vector2(3f, -5f);
                    box = new BoxCollider(31, 40, 0, v2MoveRectOffset, xOwner.xTransform, 1000f);

                    Program.game.xCollisionMaster.RegisterStaticCollider(box);
                    dsxVars["ClapMoveCollider"] = box;
                }
                float fInnerBarrier = 24;
                float fClapVelocity = 14f;
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.White, 0.03f, 0.45f, 0f));
                // Moves 14 px per update until the hands are within 38 px (24 + 14).
                if (Vector2.Distance(xOwner.xTransform.v2Pos, xTandemHand.xOwner.xTransform.v2Pos) > fInnerBarrier + fClapVelocity)
                    xOwner.xTransform.v2Pos += Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * fClapVelocity;
                else
                {
                    // The clap resolves on the facing-1 hand whichever hand gets there first.
                    // ExecuteClap moves both hands to StuckTogether at once, so it runs once per
                    // clap.
                    if (xOwner.byAnimationDirection == 1)
                        ExecuteClap();
                    else
                        xTandemHand.ExecuteClap();
                }
            }
            #endregion
            #region Clap_StuckTogether

            #endregion
            #region Clap_Separating_MoveToSide
            else if (enCurrentAction == Action.Clap_Separating_MoveToSide)
            {
                // The clap's static box is removed four updates into the separation.
                if (iCounter == 4)
                {
                    if (dsxVars.ContainsKey("ClapMoveCollider"))
                    {
                        Collider xBox = (BoxCollider)dsxVars["ClapMoveCollider"];
                        Program.game.xCollisionMaster.UnregisterStaticCollider(xBox);
                        dsxVars.Remove("ClapMoveCollider");
                    }
                }

                // A local of the same name hides the field, so the field keeps its earlier value.
                Vector2 v2TargetPos = new Vector2((xOwner.byAnimationDirection == 1) ? 145 : 490, xOwner.xTransform.v2Pos.Y);

                float fTargetValue = v2TargetPos.X;
                float fCurrent = xOwner.xTransform.v2Pos.X;
                float fDist = MathHelper.Distance(fCurrent, fTargetValue);
                // Step is 5% of the remaining gap, at least 2 px, outward by facing.
                float fSpeed = Math.Max(2f, fDist * 0.05f);
                float fSpeedDir = fSpeed * ((xOwner.byAnimationDirection == 1) ? -1 : 1);
                if (fDist > fSpeed)
                    xOwner.xTransform.v2Pos.X += fSpeedDir;
                else
                {
                    // The last step becomes coasting momentum that the decay block fades.
                    v2RandMoveDir = new Vector2(fSpeedDir, 0);
                    bMoveSmoothAtEnd = true;
                    enCurrentAction = Action.Chillin;
                    iCounter = 0;
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                    xOwner.xRenderComponent.SwitchAnimation((ushort)((xOwner.byAnimationDirection == 1) ? 3000 : 3001));
                }
            }
            #endregion
            #region PalmsOpen_Eye_TransformingInto
            else if (enCurrentAction == Action.PalmsOpen_Eye_TransformingInto)
            {
                // Eases the drawn offset back to the ground while the palm opens.
                AdjustToZeroOffset();
                if (iCounter == 30)
                {
                    // A zero target means stay in place: the hand goes idle instead of leading.
                    if (v2TargetPos != Vector2.Zero)
                    {
                        // The facing-1 hand, or a solo hand, leads; the partner follows and does
                        // not advance on its own.
                        if (xOwner.byAnimationDirection == 1 || xTandemHand == null)
                        {
                            iCounter = 0;
                            enCurrentAction = Action.PalmsOpen_Eye_MoveTo_Leading;
                            if (xTandemHand != null)
                            {
                                xTandemHand.iCounter = 0;
                                xTandemHand.enCurrentAction = Action.PalmsOpen_Eye_MoveTo_Following;
                            }
                        }
                    }
                    else
                    {
                        iCounter = 0;
                        enCurrentAction = Action.PalmsOpen_Eye_Idle;
                    }
                }
            }
            #endregion
            #region PalmsOpen_Eye_MoveTo_Leading
            else if (enCurrentAction == Action.PalmsOpen_Eye_MoveTo_Leading)
            {
                // 2 px per update alone, 3 with a partner.
                float fMoveSpeed = 2;
                if (xTandemHand != null)
                    fMoveSpeed = 3;
                AdjustToZeroOffset();
                if (Vector2.Distance(xOwner.xTransform.v2Pos, v2TargetPos) > fMoveSpeed)
                    xOwner.xTransform.v2Pos += Utility.Normalize(v2TargetPos - xOwner.xTransform.v2Pos) * fMoveSpeed;
                else
                {
                    xOwner.xTransform.v2Pos = v2TargetPos;
                    // "ControlLaser" goes straight to firing; otherwise both hands go idle at the
                    // target.
                    if (hsSlask.Contains("ControlLaser"))
                    {
                        enCurrentAction = Action.PalmsOpen_Eye_FiringLaser;
                        iCounter = 0;
                        dsxVars["State"] = 1;
                    }
                    else
                    {
                        enCurrentAction = Action.PalmsOpen_Eye_Idle;
                        if (xTandemHand != null)
                            xTandemHand.enCurrentAction = Action.PalmsOpen_Eye_Idle;
                    }
                }
                // The partner is held 88 px to the right of the leader every update, so it does
                // not move on its own while following.
                if (xTandemHand != null)
                    xTandemHand.xOwner.xTransform.v2Pos = xOwner.xTransform.v2Pos + new Vector2(88, 0);
            }
            #endregion
            #region PalmsOpen_Eye_FiringLaser
            else if (enCurrentAction == Action.PalmsOpen_Eye_FiringLaser)
            {
                int iState = (int)dsxVars["State"];
                AdjustToZeroOffset();
                // Only the corner laser blast is handled here: State 1 creates the beam, State 2
                // charges and sweeps it, State 3 returns to rest.
                if (hsSlask.Contains("CornerLaserBlast"))
                {
                    int iBuildup = 50;
                    if (iState == 1)
                    {
                        iState = 2;
                        iCounter = 0;
                        dsxVars["OriginPos"] = xOwner.xTransform.v2Pos;
                        // π/2 is the straight-down beam direction, offset 3 px from the laser
                        // origin and 600 px long.
                        float fDegree = (float)Math.PI / 2f;
                        Vector2 v2Dir = Utility.RadiansToVector2(fDegree);

                        Vector2 v2Origin = GetLaserOrigin();
                        v2Origin += v2Dir * 3;

                        ArbitraryLaser xLaser = new ArbitraryLaser();
                        xLaser.xOwner = xOwner;
                        xLaser.v2Origin = v2Origin;
                        xLaser.v2Target = v2Origin + v2Dir * 600;
                        xLaser.ibitColliderLayerForAttackPhase = 1;
                        // The end effect changes once the parent's iCurrentPhase reaches 3.
                        xLaser.enEffectAtLaserEnd = (xElmevoAI.iCurrentPhase < 3) ? SortedAnimated.SortedAnimatedEffects.Boss_Elmevo_ZigzagGlowEffect :
                            SortedAnimated.SortedAnimatedEffects.Boss_Elmevo_ZigzagGlowEffect_Yellow;
                        xLaser.sPlayImpactSound = "";
                        xLaser.sPlaySoundOnFire = "BossFlower_SolarBeamStart";
                        xLaser.sPlayLoopSound = "BossFlower_SolarBeamLoop";
                        xLaser.enSpreadEffectBeforeLaserFire = SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterB_Heart;
                        xLaser.xFiringLaserStyle = new ArbitraryLaser.LaserStyle(15, 13, xElmevoAI.colLaserEdges, xElmevoAI.colLaserCenter);
                        xLaser.iDisappearCompleteAt = 10;
                        // The firing time is far longer than the sweep, so the beam lasts until
                        // State 2 calls Cancel.
                        xLaser.iLaserFiringTime = 10000;
                        xLaser.iBuildupEndAt = iBuildup;
                        xLaser.iCameraShake = 0;
                        xLaser.fStartupEffects_MinDistance = 10;
                        xLaser.fStartupEffects_MaxDistance = 25;
                        xLaser.bAboveSorted = false;
                        xLaser.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig);
                        xLaser.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium);
                        xLaser.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall);
                        xLaser.xAttackStats = new AttackStats();
                        xLaser.xAttackStats.iBreakingPower = 9;
                        xLaser.xAttackStats.fKnockBack = 35;
                        xLaser.xAttackStats.bForceShortStunTime = true;
                        xLaser.xAttackStats.v2SideKnockbackOverride = v2Dir * 0.7f;
                        // 100 plus base attack: a base attack of 30 gives 130.
                        xLaser.xAttackStats.iBaseDamage = 100 + xOwner.xBaseStats.iBaseATK;
                        xLaser.xAttackStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                        xLaser.xAttackStats.enAttackElement = AttackStats.Element.Neutral;
                        xLaser.xAttackStats.enAttackType = AttackStats.Type.Magical;
                        xLaser.xAttackStats.bKnockbackShieldRedistribution = false;
                        xLaser.xAttackStats.bNonDamaging = xOwner.bNonDamaging;

                        Program.game._EntityMaster_AddWatcher(xLaser);
                        // Stored so that State 2 can move and end this laser.
                        dsxVars["LaserWatcher"] = xLaser;
                    }
                    else if (iState == 2)
                    {
                        if (iCounter == 1)
                            CAS.SoundSystem.PlayCue("Elmevo_BigBlast_Charge", xOwner.xTransform);
                        // The animation switch comes 4 updates before the 50-update buildup ends.
                        if (iCounter == iBuildup - 4)
                            xOwner.xRenderComponent.SwitchAnimation((ushort)((xOwner.byAnimationDirection == 1) ? 3022 : 3023));
                        ArbitraryLaser xLaser = (ArbitraryLaser)dsxVars["LaserWatcher"];
                        int iDelayBefore = 60;
                        int iMoveTime = 120;
                        Vector2 v2PosOrigin = (Vector2)dsxVars["OriginPos"];
                        Vector2 v2PosTarget = (Vector2)dsxVars["TargetPosDuringLaser"];
                        // From update 60 the hand sweeps from its start to "TargetPosDuringLaser"
                        // over 120 updates, moving the beam each update.
                        if (iCounter >= iDelayBefore)
                        {
                            int iProgress = iCounter - iDelayBefore;
                            float fPercent = (float)iProgress / iMoveTime;
                            float fDegree = (float)(Math.PI / 2);
                            int iDirMod = (xOwner.byAnimationDirection == 1) ? -1 : 1;

                            List<Collider> lxAdd = new List<Collider>();
                            // Hands lying in PostSlam or SlideAcross get temporary box colliders
                            // on layer mask 10, the mask the raycast uses, so the beam stops on
                            // them. They are removed again in this same update after the raycast.
                            foreach (ElmevoHandAI xhand in xElmevoAI.lxHandsALL)
                                if (xhand.enCurrentAction == Action.SmashDownClosedFist_PostSlam || xhand.enCurrentAction == Action.SmashDownClosedFist_SlideAcross)
                                {
                                    Collider xRoof = new BoxCollider(60, 32, 0, Vector2.Zero, xhand.xOwner.xTransform);
                                    xRoof.ibitLayers = Utility.CreateIntMask(10);
                                    lxAdd.Add(xRoof);
                                    Program.game.xCollisionMaster.RegisterStaticCollider(xRoof);
                                    Collider xGround = new BoxCollider(74, 10, 0, new Vector2(0, 11), xhand.xOwner.xTransform);
                                    xGround.ibitLayers = Utility.CreateIntMask(10);
                                    lxAdd.Add(xGround);
                                    Program.game.xCollisionMaster.RegisterStaticCollider(xGround);
                                }
                            xOwner.xTransform.v2Pos = Vector2.Lerp(v2PosOrigin, v2PosTarget, fPercent);
                            Vector2 v2LaserDir = Utility.RadiansToVector2(fDegree);
                            xLaser.v2Origin = GetLaserOrigin();
                            xLaser.v2Origin += v2LaserDir * 3f;
                            Vector2 v2HitTargetPreliminary = xLaser.v2Origin + v2LaserDir * 400f;

                            bool bCollided;
                            // Casts against static colliders on mask 10 from the origin to a point
                            // 400 px down.
                            Vector2 v2RayCastReturn = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(out bCollided, xLaser.v2Origin, v2HitTargetPreliminary, 5f, 10, Utility.CreateIntMask(10));
                            // If the ray ended close to its own 400 px end point, draw the full 600
                            // px beam instead of stopping at that point.
                            if (Vector2.Distance(v2HitTargetPreliminary, v2RayCastReturn) < 10)
                                xLaser.v2Target = xLaser.v2Origin + v2LaserDir * 600f;
                            else
                                xLaser.v2Target = v2RayCastReturn;
                            xLaser.RecalculateHitbox();
                            // Only a real hit plays the sound, and the 150-update cooldown limits
                            // it.
                            if (bCollided)
                                PlayLaserImpactSound(v2RayCastReturn);
                            foreach (Collider xColl in lxAdd)
                                Program.game.xCollisionMaster.UnregisterStaticCollider(xColl);
                            // At progress 120 the sweep is done: the beam is cancelled and State 3
                            // waits 30 updates before the 60-update return to rest.
                            if (iProgress == iMoveTime)
                            {
                                xLaser.Cancel();
                                xOwner.xRenderComponent.SwitchAnimation((ushort)((xOwner.byAnimationDirection == 1) ? 3024 : 3025));
                                iState = 3;
                                iCounter = 0;
                            }
                        }
                    }
                    else if (iState == 3)
                    {
                        if (iCounter == 30)
                            MoveTo(xElmevoAI.GetAdaptedRestingPositionOfHand(this), 60, true, Action.NULL);
                    }
                }
                dsxVars["State"] = iState;
            }
            #endregion
            #region PalmsOpen_Eye_FiringFanLaser
            else if (enCurrentAction == Action.PalmsOpen_Eye_FiringFanLaser)
            {
                // State 1 spawns the eye effect and waits, State 2 fires the fan, State 3 closes
                // the eye and goes idle.
                int iState = (int)dsxVars["State"];
                Vector2 v2Origin = GetLaserOrigin();
                if (iState == 1)
                {
                    if (iCounter == 10)
                    {
                        Dictionary<ushort, Animation> dsxAnims = new Dictionary<ushort, Animation>();
                        dsxAnims[0] = new Animation(0, 1,
                            CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser/RedBig"),
                            new Vector2(33, 33), 4, 3, 67, 67,
                            0, 0, 11, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, 1)));
                        dsxAnims[1] = new Animation(1, 1,
                            CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser/RedBig"),
                            new Vector2(33, 33), 4, 5, 67, 67,
                            0, 0, 11, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySoundTillEnd, 4)),
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, 1)));
                        dsxAnims[2] = new Animation(2, 1,
                            CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser/RedBig"),
                            new Vector2(33, 33), 4, 11, 67, 67,
                            0, 0, 11, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySoundTillEnd, 6)));
                        // The eye is kept in dsxVars so that State 3 can switch it to its closing
                        // animation.
                        SortedAnimated xEye = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Origin, 0, dsxAnims));
                        xEye.xRenderComponent.fVirtualHeight = 0;
                        xEye.xRenderComponent.fScale = 0.25f;
                        dsxVars["LaserBallEffect"] = xEye;
                    }
                    if (iCounter == 30)
                    {
                        iState = 2;
                        iCounter = 0;
                    }
                }
                else if (iState == 2)
                {
                    // Eight slices over a quarter turn, or six with "EasyModifyNext".
                    int iShots = 8;
                    if (hsSlask.Contains("EasyModifyNext"))
                        iShots = 6;
                    float fPerSlice = (float)Math.PI / 2 / iShots;
                    int iBuildup = 50;
                    int iBetween = 6;
                    // Fires on counters 1, 7, 13, …. iWhich = counter / 6 gives 0, 1, 2, …, and
                    // the fan ends after firing index iShots. With 8 slices that makes nine beams
                    // from 0 to π/2 in 11.25° steps.
                    if (iCounter % iBetween == 1)
                    {
                        int iWhich = (iCounter / iBetween);
                        float fRad = fPerSlice * iWhich;
                        // Facing other than 1 mirrors the angle about π/2.
                        if (xOwner.byAnimationDirection != 1)
                            fRad = (float)Math.PI - fRad;
                        else
                            fRad = 0 + fRad;
                        ArbitraryLaser xLaser = new ArbitraryLaser();
                        xLaser.xOwner = xOwner;

                        Vector2 v2Dir = Utility.RadiansToVector2(fRad);
                        xLaser.v2Origin = v2Origin + v2Dir * 3;
                        xLaser.v2Target = v2Origin + v2Dir * 600;
                        xLaser.ibitColliderLayerForAttackPhase = 1;
                        xLaser.enSpreadEffectBeforeLaserFire = SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterB_Heart;
                        xLaser.xFiringLaserStyle = new ArbitraryLaser.LaserStyle(15, 13, xElmevoAI.colLaserEdges, xElmevoAI.colLaserCenter);
                        xLaser.iDisappearCompleteAt = 10;
                        // Short-lived beams: 12 updates of firing, with the hitbox dropped after 8
                        // and narrowed to 0.65 width.
                        xLaser.iLaserFiringTime = 12;
                        xLaser.iUnregisterAttackPhaseAfter = 8;
                        xLaser.iBuildupEndAt = iBuildup;
                        xLaser.sPlayImpactSound = "";
                        xLaser.sPlaySoundOnFire = "EvilEye_LaserFire_PassiveFromWall";
                        xLaser.iCameraShake = 0;
                        xLaser.fStartupEffects_MinDistance = 10;
                        xLaser.fStartupEffects_MaxDistance = 25;
                        xLaser.bAboveSorted = false;
                        xLaser.fHitboxWidthScaling = 0.65f;
                        xLaser.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig);
                        xLaser.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium);
                        xLaser.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall);
                        xLaser.xAttackStats = new AttackStats();
                        xLaser.xAttackStats.iBreakingPower = 9;
                        xLaser.xAttackStats.fKnockBack = 35;
                        xLaser.xAttackStats.bForceShortStunTime = true;
                        xLaser.xAttackStats.v2SideKnockbackOverride = v2Dir * 0.7f;
                        xLaser.xAttackStats.iBaseDamage = 100 + xOwner.xBaseStats.iBaseATK;
                        xLaser.xAttackStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                        xLaser.xAttackStats.enAttackElement = AttackStats.Element.Neutral;
                        xLaser.xAttackStats.enAttackType = AttackStats.Type.Magical;
                        xLaser.xAttackStats.bKnockbackShieldRedistribution = false;
                        xLaser.xAttackStats.bNonDamaging = xOwner.bNonDamaging;

                        Program.game._EntityMaster_AddWatcher(xLaser);
                        if (iWhich == iShots)
                        {
                            iState = 3;
                            iCounter = 0;
                        }
                    }
                }
                else if (iState == 3)
                {
                    // Removed here so the easier fan applies only to this one volley.
                    hsSlask.Remove("EasyModifyNext");
                    if (iCounter == 10)
                    {
                        SortedAnimated xBallEffect = (SortedAnimated)dsxVars["LaserBallEffect"];
                        xBallEffect.xRenderComponent.AsAnimated().SwitchAnimation(2);
                    }
                    if (iCounter == 40)
                    {
                        enCurrentAction = Action.PalmsOpen_Eye_Idle;
                        iCounter = 0;
                    }
                }
                dsxVars["State"] = iState;
            }
            #endregion
            #region Fingergun_Targeting_Player
            else if (enCurrentAction == Action.Fingergun_Targeting_Player)
            {
                AdjustToZeroOffset();
                // Aims from just outside the home rectangle on its own side, 33 px below the
                // target's Y.
                float fTargetX = (xOwner.byAnimationDirection == 1) ? recHomeRectangle.Left - 61 : recHomeRectangle.Right + 64;
                float fTargetY = xPlayerLockedOnto.xTransform.v2Pos.Y + 33;
                float fHandSpeed = 3f;
                // Each axis moves up to 3 px per update on its own, so the path is diagonal, then
                // straight.
                if (MathHelper.Distance(fTargetX, xOwner.xTransform.v2Pos.X) > fHandSpeed)
                    xOwner.xTransform.v2Pos.X += fHandSpeed * ((fTargetX > xOwner.xTransform.v2Pos.X) ? 1 : -1);
                else
                    xOwner.xTransform.v2Pos.X = fTargetX;
                if (MathHelper.Distance(fTargetY, xOwner.xTransform.v2Pos.Y) > fHandSpeed)
                    xOwner.xTransform.v2Pos.Y += fHandSpeed * ((fTargetY > xOwner.xTransform.v2Pos.Y) ? 1 : -1);
                else
                {
                    xOwner.xTransform.v2Pos.Y = fTargetY;
                    hsSlask.Add("GunLock");
                }
                // && binds tighter than ||, so this locks at 40 or later once "GunLock" is set, or
                // at 70 regardless; only off the client, which then sends instruction 10.
                if ((iCounter >= 40 && hsSlask.Contains("GunLock") || iCounter == 70) && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    enCurrentAction = Action.Fingergun_Targeting_Locked;
                    iCounter = 0;
                    byte iInstruction = 10;
                    float[] afParams = new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y };
                    SendClientInstruction(iInstruction, afParams);
                }
            }
            #endregion
            #region Fingergun_Targeting_Position
            else if (enCurrentAction == Action.Fingergun_Targeting_Position)
            {
                float fMoveSpeed = 3;
                AdjustToZeroOffset();
                if (Vector2.Distance(xOwner.xTransform.v2Pos, v2TargetPos) > fMoveSpeed)
                    xOwner.xTransform.v2Pos += Utility.Normalize(v2TargetPos - xOwner.xTransform.v2Pos) * fMoveSpeed;
                else
                {
                    xOwner.xTransform.v2Pos = v2TargetPos;
                    // "AutoFire" is one-shot: the server locks and fires, and a client does
                    // nothing more until instruction 10 arrives.
                    if (hsSlask.Remove("AutoFire"))
                    {
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                            enCurrentAction = ElmevoHandAI.Action.Fingergun_Targeting_Locked;
                            iCounter = 0;
                            byte iInstruction = 10;
                            float[] afParams = new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y };
                            SendClientInstruction(iInstruction, afParams);
                        }
                    }
                    else
                    {
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                        enCurrentAction = Action.Fingergun_Idle;
                        iCounter = 0;
                    }
                }
            }
            #endregion
            #region Fingergun_Targeting_Locked
            else if (enCurrentAction == Action.Fingergun_Targeting_Locked)
            {
                if (iCounter == 1)
                {
                    // Muzzle point 58 px forward and 33 px up from the hand.
                    Vector2 v2Origin = xOwner.xTransform.v2Pos + ((xOwner.byAnimationDirection == 1) ? new Vector2(58, -33) : new Vector2(-58, -33));
                    int iLaserHeight = 16;
                    // Warning strip spanning the home rectangle's width, 16 px tall and centred on
                    // the muzzle height.
                    Rectangle recAlmostScreenID = new Rectangle(recHomeRectangle.Left, (int)v2Origin.Y - iLaserHeight / 2, recHomeRectangle.Width, iLaserHeight);
                    BoxCollider xTargetZone = new BoxCollider(recAlmostScreenID);
                    // Kept so that the same box becomes the shot's hitbox at 40.
                    dsxVars["col"] = xTargetZone;
                    Program.game._EntityMaster_AddWatcher(new ArbitraryHitboxWarningIndicatorEffectWatcher(xTargetZone, Color.Red, 0, 4f, 0.4f, 8f, 4, 0.15f, 8f, RenderMaster.SubRenderLayer.ShadowLayer));
                    if (bGundamVersion)
                        CAS.SoundSystem.PlayCue("Gund4m_LaserSight", xOwner.xTransform);
                }
                int iEnableDamageIn = 40;
                if (iCounter == iEnableDamageIn - 4)
                    xOwner.xRenderComponent.SwitchAnimation((ushort)((xOwner.byAnimationDirection == 1) ? 3044 : 3045));
                // The shot lands 40 updates after locking, with the animation switched 4 updates
                // earlier.
                if (iCounter == iEnableDamageIn)
                {
                    xMeleeAP = new AttackPhase(xOwner);
                    CAS.Camera.SetShake(30);
                    Vector2 v2Origin = xOwner.xTransform.v2Pos + ((xOwner.byAnimationDirection == 1) ? new Vector2(62, -33) : new Vector2(-62, -33));
                    BoxCollider xShotZone = (BoxCollider)dsxVars["col"];
                    xMeleeAP.AddCollider(xShotZone);
                    Vector2 v2SideKb = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
                    xMeleeAP.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                    xMeleeAP.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                    xMeleeAP.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
                    xMeleeAP.xStats.v2SideKnockbackOverride = v2SideKb;
                    xMeleeAP.xStats.v2AttackDirectionOverride = v2SideKb;
                    xMeleeAP.xStats.fKnockBack = 40f;
                    xMeleeAP.lenLayers.Add(Collider.ColliderLayers.Players);
                    xMeleeAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                    xMeleeAP.RegisterCurrent();
                    // Keeps the hitbox active for two updates, through the countdown in OnUpdate.
                    dsxVars["UnregisterMeleeAPIn"] = 2;

                    Dictionary<ushort, Animation> dsxAnims = new Dictionary<ushort, Animation>();
                    dsxAnims[0] = new Animation(0, 0,
                            CAS.RegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/Card Room/EfeTest" + (CAS.RandomInVisual.Next(2) + 3)),
                            new Vector2(4, 2), 4, 1, 9, 100,
                            0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false);
                    SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(
                        SortedAnimated.CreateChameleon(v2Origin + new Vector2(0, (xOwner.byAnimationDirection == 1) ? 0 : -3), 0, dsxAnims));
                    Program.game.xRenderMaster.RegisterGUIRenderComponent(xEffect.xRenderComponent);
                    xEffect.xRenderComponent.cColor = new Color(255, 236, 133);
                    xEffect.xRenderComponent.cColor = Color.White;
                    Color cTarM = new Color(255, 236, 133);
                    Program.game._EntityMaster_AddWatcher(new LerpToColor(xEffect.xRenderComponent, cTarM, 6, -1, false));

                    float fTScale = 5;
                    // Rotates the muzzle effect to point along the facing, 3π/2 for facing 1 and
                    // π/2 otherwise.
                    xEffect.xRenderComponent.fRotation = ((xOwner.byAnimationDirection == 1) ? ((float)Math.PI + (float)Math.PI / 2) : ((float)Math.PI / 2));
                    Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xEffect.xRenderComponent, 8, 1f, 0f));
                    Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent(xEffect.xRenderComponent, 8, fTScale, true));

                    enCurrentAction = Action.Fingergun_Firing;
                    iCounter = 0;
                }
            }
            #endregion
            #region Fingergun_Firing
            else if (enCurrentAction == Action.Fingergun_Firing)
            {
                float fOffser = 0;
                float fScaleX = 1;
                // Recoil of 6 - t/4 px per update for 29 updates: 5.75 px at first, zero at 24,
                // then a slight pull forward, 65.25 px back overall.
                if (iCounter < 30)
                    fOffser = 6 - iCounter / 4f;
                // Width springs back from 0.7 to 1 over the first 12 updates.
                if (iCounter < 12)
                    fScaleX = 0.7f + iCounter / 12f * 0.3f;
                xOwner.xTransform.v2Pos.X += fOffser * ((xOwner.byAnimationDirection == 1) ? -1 : 1);

                xOwner.xRenderComponent.v2Scale = new Vector2(fScaleX, 1);
                if (iCounter == 30)
                {
                    xOwner.xRenderComponent.fScale = 1;
                    // "RestoreToDefaultAtEnd" sends the hand home over 40 updates; otherwise it
                    // stays as Fingergun_Idle.
                    if (hsSlask.Remove("RestoreToDefaultAtEnd"))
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)((xOwner.byAnimationDirection == 1) ? 3046 : 3047));
                        MoveTo(xElmevoAI.GetAdaptedRestingPositionOfHand(this), 40, false, Action.NULL);
                    }
                    else
                    {
                        enCurrentAction = Action.Fingergun_Idle;
                        iCounter = 0;
                    }
                }
            }
            #endregion
            #region DiceRoll_TossUp
            else if (enCurrentAction == Action.DiceRoll_TossUp)
            {
                // Sub-states: 1 winds down, 2 flicks up and spawns the dice, 3 tracks its rise and
                // fall, 4 bounces, 5 flicks again and throws, 6 settles and returns.
                int iState = (int)dsxVars["State"];
                if (iState == 1)
                {
                    int iPrepLong = 14;
                    if (iCounter < iPrepLong)
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y += 6 * (1f - iCounter / (float)iPrepLong);
                    if (iCounter == iPrepLong)
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, 0.03f, 0.7f, 0.05f));
                    if (iCounter == iPrepLong + 4)
                    {
                        iState = 2;
                        iCounter = 0;
                    }
                }
                else if (iState == 2)
                {
                    if (iCounter < 8)
                    {
                        // Snaps up 6 px per update for 7 updates, 42 px in all.
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y -= 6;
                        if (iCounter == 7)
                            xOwner.xRenderComponent.SwitchAnimation((ushort)((xOwner.byAnimationDirection == 1) ? 3050 : 3051));
                    }
                    if (iCounter == 8)
                    {
                        Animation xDiceAnim = new Animation(0, 0,
                            CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Giga/Hands/Dice"),
                            new Vector2(11, 11), 4, 6, 22, 23,
                            0, 0, 19, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false);
                        // The dice starts at the hand's drawn position and a further 30 px up.
                        SortedAnimated xDice = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos + xOwner.xRenderComponent.v2OffsetRenderPos, xDiceAnim);
                        xDice.xRenderComponent.fVirtualHeight = 50f;
                        xDice.xTransform.v2Pos.Y -= 30;
                        Program.game._EffectMaster_AddEffect(xDice);
                        dsxVars["DiceEffect"] = xDice;
                        iState = 3;
                        iCounter = 0;
                    }
                }
                else if (iState == 3)
                {
                    SortedAnimated xDice = (SortedAnimated)dsxVars["DiceEffect"];
                    if (iCounter < 12)
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y -= (1f - iCounter / 12f) * 6;
                    float iDenominator = 80;
                    // The dice height follows Percent_RealAndragrad over 80 updates, scaled to 120
                    // px.
                    float fPercent = iCounter / iDenominator;
                    float fTrueR = Utility.Percent_RealAndragrad(fPercent);
                    xDice.xRenderComponent.v2OffsetRenderPos.Y = -fTrueR * 120;
                    // Compares drawn screen heights of dice and hand: the catch is when the
                    // falling dice reaches the hand.
                    if (xDice.xTransform.v2Pos.Y + xDice.xRenderComponent.v2OffsetRenderPos.Y >= xOwner.xTransform.v2Pos.Y + xOwner.xRenderComponent.v2OffsetRenderPos.Y)
                    {
                        iState = 4;
                        iCounter = 0;
                        xDice.bToBeDestroyed = true;
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(((xOwner.byAnimationDirection == 1) ? 3000 : 3001)));
                    }
                }
                else if (iState == 4)
                {
                    int iBounceLong = 30;
                    int iCounterMod = iCounter % iBounceLong;
                    float fPercent = iCounterMod / (float)iBounceLong;
                    float bcRTrig = (float)Math.Sin(fPercent * MathHelper.TwoPi);
                    // The offset grows with a sine over a 30-update period, 6 px amplitude, and
                    // stops at 3 × 30 - 15 = 75 updates.
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y += bcRTrig * 6;
                    IEffect xAfter = Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, 0.03f, 0.25f, 0f));
                    // Trail images use a virtual height of -100.
                    xAfter.xRenderComponent.fVirtualHeight = -100;
                    if (iCounter == iBounceLong * 3 - iBounceLong / 2)
                    {
                        iState = 5;
                        iCounter = 0;
                    }
                }
                else if (iState == 5)
                {
                    if (iCounter < 8)
                    {
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y -= 6;
                        if (iCounter == 7)
                            xOwner.xRenderComponent.SwitchAnimation((ushort)((xOwner.byAnimationDirection == 1) ? 3050 : 3051));
                    }
                    if (iCounter == 8)
                    {
                        // "FireToss" spits fire at a random point in the home rectangle shrunk by
                        // 12 px on each side, with a new spell ID; otherwise it throws a dice that
                        // lands on the rectangle's centre.
                        if (hsSlask.Contains("FireToss"))
                        {
                            Rectangle recPotential = recHomeRectangle;
                            recPotential.Inflate(-12, -12);
                            Vector2 v2PotentialTarget = Utility.RandomizePositionInsideRectangle(recPotential, CAS.RandomInLogic);
                            ushort iID = ISpellInstance.iIDPool++;
                            SpitFire(v2PotentialTarget, iID);
                        }
                        else
                        {
                            Animation xDiceAnim = new Animation(0, 0,
                            CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Giga/Hands/Dice"),
                            new Vector2(11, 11), 4, 6, 22, 23,
                            0, 0, 19, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false);
                            SortedAnimated xDice = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos + xOwner.xRenderComponent.v2OffsetRenderPos, xDiceAnim);
                            xDice.xRenderComponent.fVirtualHeight = 50f;
                            Program.game._EffectMaster_AddEffect(xDice);
                            dsxVars["DiceEffect"] = xDice;

                            xDice.sTag = "hoho";
                            float fOffset = xOwner.xRenderComponent.v2OffsetRenderPos.Y;
                            WhateverFlyingInArcWatcher xFlying =
                                new WhateverFlyingInArcWatcher(xDice, xOwner.xTransform.v2Pos + xOwner.xRenderComponent.v2OffsetRenderPos, Utility.PointToVector2(recHomeRectangle.Center), 70, 50, ushort.MaxValue, 1f, fOffset);
                            // On landing CallBackLandedDice removes the dice and spawns an enemy.
                            xFlying.delRunOnEnd = CallBackLandedDice;
                            Program.game._EntityMaster_AddWatcher(xFlying, false);
                        }
                        iState = 6;
                        iCounter = 0;
                    }
                }
                else if (iState == 6)
                {
                    if (iCounter < 12)
                    {
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y -= (1f - iCounter / 12f) * 6;
                    }
                    // After 40 updates the offset closes 1 px per update toward zero; once there,
                    // "Pajs" is set.
                    if (iCounter > 40)
                    {
                        float fVelocity = 1;
                        if (xOwner.xRenderComponent.v2OffsetRenderPos.Length() > fVelocity)
                        {
                            Vector2 v2Dir = Utility.Normalize(Vector2.Zero - xOwner.xRenderComponent.v2OffsetRenderPos);
                            xOwner.xRenderComponent.v2OffsetRenderPos += v2Dir * fVelocity;
                        }
                        else
                        {
                            xOwner.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                            hsSlask.Add("Pajs");
                        }
                    }
                    // Returns home over 50 updates once the counter is at least 80 and the offset
                    // has reached zero, whichever is later.
                    if (iCounter >= 80)
                        if (hsSlask.Remove("Pajs"))
                        {
                            enCurrentAction = Action.Chillin;
                            iCounter = 0;
                            xOwner.xRenderComponent.SwitchAnimation((ushort)((xOwner.byAnimationDirection == 1) ? 3000 : 3001));
                            MoveTo(xElmevoAI.GetAdaptedRestingPositionOfHand(this), 50, false, Action.NULL);
                        }
                }
                dsxVars["State"] = iState;
            }
            #endregion

            #region END

            // Sinks at 0.3 + t/30 px per update, 1.3 at t = 30 and 10.3 at t = 300, about 1595 px
            // in all; destroyed at 300.
            if (enCurrentAction == Action.Falling)
            {
                xOwner.xTransform.v2Pos.Y += 0.3f + iCounter / 30f;
                if (iCounter >= 300)
                    xOwner.bToBeDestroyed = true;
            }
            // Puffs every 22 updates, or every 11 while falling, at random points over the enemy's
            // size.
            if (hsSlask.Contains("Exploding"))
                if (iCounter % 22 == 0 || (enCurrentAction == Action.Falling && iCounter % 22 == 11))
                {
                    Vector2 v2PosEffectEnds = xOwner.xTransform.v2Pos + xOwner.xEnemyDescription.RandomPositionOnSize(CAS.RandomInVisual);
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(v2PosEffectEnds, SortedAnimated.SortedAnimatedEffects.ExplosionGreen, RenderMaster.SubRenderLayer.AboveSorted));
                }
            if (hsSlask.Contains("ShadowActive"))
            {
                // Height ratio clamped to 0–1: on the ground the shadow is at scale 0.8 and alpha
                // 0.7; at -30 they are 0.6 and 0.625; at -60 or higher, 0.4 and 0.55.
                float fAnimRatio = Math.Min(1, Math.Max(0, -xOwner.xRenderComponent.v2OffsetRenderPos.Y / 60f));
                rcShadow.fScale = 0.8f - fAnimRatio * 0.4f;
                rcShadow.fAlpha = 0.7f - fAnimRatio * 0.15f;
            }
            else
                rcShadow.fAlpha = 0;
            #endregion
        }

        #region Random Actions
        /// <summary>
        /// Runs on the facing-1 hand, as chosen by the CLAPPING branch.
        /// </summary>
        public void ExecuteClap()
        {
            // Registers a contact attack on a box at the hand, and drops it four updates later.
            LoadMeleeAP(new BoxCollider(29, 26, 0, new Vector2(13, -11), xOwner.xTransform, 0, xOwner), true);
            dsxVars["UnregisterMeleeAPIn"] = 4;

            // Both hands change state together, so the partner does not start a second clap in the
            // same update.
            enCurrentAction = xTandemHand.enCurrentAction = Action.Clap_StuckTogether;
            iCounter = xTandemHand.iCounter = 0;
            // Snaps the partner 24 px to the right so that the two fists touch.
            xTandemHand.xOwner.xTransform.v2Pos = xOwner.xTransform.v2Pos + new Vector2(24, 0);
            CAS.Camera.SetShake(30);
            Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(11, 0), SortedAnimated.SortedAnimatedEffects.ExplosionMossSpore));
        }

        /// <summary>
        /// If another hand is already in TargetingPlayer on the same actor, this hand becomes its
        /// partner and queues at the midpoint (instruction 2). Otherwise it starts its own smash
        /// with a fresh block of 8 spell IDs (instruction 3).
        /// </summary>
        public void EnterSmash(WorldActor xTarget)
        {
            hsSlask.Remove("WithSpin");
            bool bVerse = false;
            List<ElmevoHandAI> lxPossibleVerse = xElmevoAI.lxHandsALL;
            foreach (ElmevoHandAI xhand in lxPossibleVerse)
                if (xhand != this && xhand.enCurrentAction == Action.SmashDownClosedFist_TargetingPlayer && xhand.xPlayerLockedOnto == xTarget)
                {
                    xTandemHand = xhand;
                    bVerse = true;
                    break;
                }
            xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
            if (bVerse)
            {
                xPlayerLockedOnto = xTarget;
                enCurrentAction = Action.SmashDownClosedFist_QueuedForTargeting;
                // Midpoint between the target and this hand's current position.
                v2TargetPos = (xPlayerLockedOnto.xTransform.v2Pos + xOwner.xTransform.v2Pos) / 2;
                hsSlask.Remove("Arrive");

                byte iInstruction = 2;
                float[] afParams = new float[] { v2TargetPos.X, v2TargetPos.Y };
                SendClientInstruction(iInstruction, afParams);
            }
            else
            {
                xPlayerLockedOnto = xTarget;
                enCurrentAction = Action.SmashDownClosedFist_TargetingPlayer;
                iCounter = 0;
                iShockwaveSpellIDStart = ISpellInstance.iIDPool;
                // Reserves exactly the 8 IDs SpawnShockwaves uses at impact.
                ISpellInstance.iIDPool += 8;
                xOwner.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(2));
                hsSlask.Remove("SmashLock");
                hsSlask.Remove("MoveFaster");

                byte iInstruction = 3;
                float[] afParams = new float[] { iShockwaveSpellIDStart };
                SendClientInstruction(iInstruction, afParams);
            }
        }
        /// <summary>
        /// Smashes a fixed point rather than an actor, sending the point and ID block as
        /// instruction 4.
        /// </summary>
        public void EnterSmash(Vector2 v2MoveTo)
        {
            hsSlask.Remove("CantReachBot");
            hsSlask.Remove("WithSpin");
            enCurrentAction = Action.SmashDownClosedFist_TargetingPosition;
            iCounter = 0;
            v2TargetPos = v2MoveTo;
            iShockwaveSpellIDStart = ISpellInstance.iIDPool;
            ISpellInstance.iIDPool += 8;
            xOwner.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(2));
            hsSlask.Remove("SmashLock");
            hsSlask.Remove("MoveFaster");

            byte iInstruction = 4;
            float[] afParams = new float[] { v2TargetPos.X, v2TargetPos.Y, iShockwaveSpellIDStart };
            SendClientInstruction(iInstruction, afParams);
        }
        /// <summary>
        /// Uses the default area; its centre is (324, 196) by integer half-sizes.
        /// </summary>
        public void EnterTripleSmash()
        {
            EnterTripleSmash(new Rectangle(207, 125, 234, 143));
        }
        /// <summary>
        /// Targets lie on the line from the hand through the area's centre: near edge, centre, far
        /// edge, scaled by the integer half-width and half-height. A hand directly left of the
        /// default area gives (207, 196), (324, 196) and (441, 196).
        /// </summary>
        public void EnterTripleSmash(Rectangle recAllowed)
        {
            enCurrentAction = Action.TripleSmashDown_Prepare;
            iCounter = 0;
            List<Vector2> lxTargetsToDo = new List<Vector2>();
            dsxVars["TripleSmashTargets"] = lxTargetsToDo;
            dsxVars["TripleSmashesDone"] = 0;
            Vector2 v2Center = Utility.PointToVector2(recAllowed.Center);
            Vector2 v2Diff = Utility.Normalize(v2Center - xOwner.xTransform.v2Pos);
            float fWidth = recAllowed.Width / 2;
            float fHeight = recAllowed.Height / 2;
            lxTargetsToDo.Add(v2Center - new Vector2(v2Diff.X * fWidth, v2Diff.Y * fHeight));
            lxTargetsToDo.Add(v2Center);
            lxTargetsToDo.Add(v2Center + new Vector2(v2Diff.X * fWidth, v2Diff.Y * fHeight));
        }
        /// <summary>
        /// Builds the drag's contact attack without registering it; the DragAcross branch registers
        /// it when the wind-up ends. Instruction 7 carries the restore flag.
        /// </summary>
        public void EnterSmashDragAcross(bool bRestoreToDefaultAtEnd = false)
        {
            if (bRestoreToDefaultAtEnd)
                hsSlask.Add("RestoreToDefaultAtEnd");
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
            xMeleeAP = new AttackPhase(xOwner);
            BoxCollider boxC = new BoxCollider(46, 24, 0, Vector2.Zero, xOwner.xTransform, 0, xOwner);
            xMeleeAP.AddCollider(boxC);
            // Knockback points the way the fist slides, opposite its facing.
            Vector2 v2Dir = Utility.AnimationDirectionToVector2((xOwner.byAnimationDirection + 2) % 4); //Walk Backwards
            xMeleeAP.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            xMeleeAP.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            xMeleeAP.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
            xMeleeAP.xStats.v2SideKnockbackOverride = v2Dir;
            xMeleeAP.xStats.v2AttackDirectionOverride = v2Dir;
            xMeleeAP.xStats.fKnockBack = 40f;
            xMeleeAP.lenLayers.Add(Collider.ColliderLayers.Players);
            xMeleeAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);

            enCurrentAction = Action.SmashDownClosedFist_DragAcross;
            iCounter = 0;

            byte iInstruction = 7;
            float[] afParams = new float[] { (bRestoreToDefaultAtEnd) ? 1 : 0 };
            SendClientInstruction(iInstruction, afParams);
        }
        /// <summary>
        /// Raises the fist again for another PreSlam and SMASH with a new block of 8 IDs, sent as
        /// instruction 8.
        /// </summary>
        public void EnterSmashBonusBounce()
        {
            hsSlask.Remove("WithSpin");
            enCurrentAction = Action.SmashDownClosedFist_BonusSlam;
            iCounter = 0;
            iShockwaveSpellIDStart = ISpellInstance.iIDPool;
            ISpellInstance.iIDPool += 8;
            xOwner.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(2));

            byte iInstruction = 8;
            float[] afParams = new float[] { iShockwaveSpellIDStart };
            SendClientInstruction(iInstruction, afParams);
        }
        /// <summary>
        /// Only the facing-1 hand moves, to a random point in a fixed area over 30 updates,
        /// coasting at the end. Other facings keep their state.
        /// </summary>
        public void GoFromSmashToIdle()
        {
            if (xOwner.byAnimationDirection == 1)
            {
                Rectangle recStandard = new Rectangle(54, 86, 112, 155);
                Vector2 v2Last = Utility.RandomizePositionInsideRectangle(recStandard, CAS.RandomInLogic);
                MoveTo(v2Last, 30, true, Action.NULL);
            }
        }

        /// <summary>
        /// Sets up the clap on the partner and the target actor; the Clap_Prepare branch moves in
        /// from here.
        /// </summary>
        public void EnterClap(ElmevoHandAI xOther, WorldActor xTarget)
        {
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
            enCurrentAction = Action.Clap_Prepare_TargetingPlayer;
            iCounter = 0;
            xTandemHand = xOther;
            xPlayerLockedOnto = xTarget;
            xOwner.xRenderComponent.SwitchAnimation((ushort)((xOwner.byAnimationDirection == 1) ? 3010 : 3011));
        }
        public void EnterClap(ElmevoHandAI xOther, Vector2 v2Target)
        {
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
            enCurrentAction = Action.Clap_Prepare_TargetingPosition;
            iCounter = 0;
            xTandemHand = xOther;
            v2TargetPos = v2Target;
            xOwner.xRenderComponent.SwitchAnimation((ushort)((xOwner.byAnimationDirection == 1) ? 3010 : 3011));
        }
        /// <summary>
        /// Starts the dice sequence at sub-state 1 with a fresh counter.
        /// </summary>
        public void EnterDiceToss()
        {
            dsxVars["State"] = 1;
            iCounter = 0;
            enCurrentAction = Action.DiceRoll_TossUp;
        }
        /// <summary>
        /// Each hand aims 12 px toward its own side of the shared point, so the two end 24 px
        /// apart. The start point, slam count and zero extra delay are stored for the Prepare and
        /// Slam branches.
        /// </summary>
        public void EnterInterlacedSmash(ElmevoHandAI xOther, Vector2 v2Target, int iSlamsToDo = 1)
        {
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
            enCurrentAction = Action.InterlacedSmash_Prepare;
            iCounter = 0;
            xTandemHand = xOther;
            v2TargetPos = v2Target + new Vector2((xOwner.byAnimationDirection == 1) ? -12 : 12, 0);
            dsxVars["OriginPos"] = xOwner.xTransform.v2Pos;
            dsxVars["SlamsToDo"] = iSlamsToDo;
            dsxVars["ExtraDelayBetween"] = 0;
        }
        public void EnterSlideAcross()
        {
            // Picks the far target X by which side of the home rectangle's centre the hand is on.
            v2TargetPos = new Vector2((xOwner.xTransform.v2Pos.X > recHomeRectangle.Center.X) ? 188 : 458, xOwner.xTransform.v2Pos.Y);
            enCurrentAction = Action.SmashDownClosedFist_SlideAcross;
            iCounter = 0;
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
            // The contact attack is built here and registered by the slide branch once the wind-up
            // ends.
            xMeleeAP = new AttackPhase(xOwner);
            BoxCollider boxC = new BoxCollider(46, 24, 0, Vector2.Zero, xOwner.xTransform, 0, xOwner);
            xMeleeAP.AddCollider(boxC);
            Vector2 v2SideKb = Utility.AnimationDirectionToVector2((xOwner.byAnimationDirection + 2) % 4); //Walk Backwards
            xMeleeAP.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            xMeleeAP.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            xMeleeAP.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
            xMeleeAP.xStats.v2SideKnockbackOverride = v2SideKb;
            xMeleeAP.xStats.v2AttackDirectionOverride = v2SideKb;
            xMeleeAP.xStats.fKnockBack = 40f;
            xMeleeAP.lenLayers.Add(Collider.ColliderLayers.Players);
            xMeleeAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
        }
        /// <summary>
        /// Aims at a live actor; the Fingergun_Targeting_Player branch tracks it.
        /// </summary>
        public void EnterFingerGun(WorldActor xTarget)
        {
            xPlayerLockedOnto = xTarget;
            xOwner.xRenderComponent.SwitchAnimation((ushort)((xOwner.byAnimationDirection == 1) ? 3040 : 3041));
            enCurrentAction = Action.Fingergun_Targeting_Player;
            iCounter = 0;
            hsSlask.Remove("GunLock");
        }
        /// <summary>
        /// Aims at a fixed point; the hand goes idle there, or locks if "AutoFire" is set.
        /// </summary>
        public void EnterFingerGun(Vector2 v2Target)
        {
            v2TargetPos = v2Target;
            xOwner.xRenderComponent.SwitchAnimation((ushort)((xOwner.byAnimationDirection == 1) ? 3040 : 3041));
            enCurrentAction = Action.Fingergun_Targeting_Position;
            iCounter = 0;
            hsSlask.Remove("GunLock");
        }
        /// <summary>
        /// Solo corner laser: the hand moves to one of two points and the beam sweeps to the other.
        /// </summary>
        public void EnterPalmMode_SoloHandCornerLaserBlast()
        {
            hsSlask.Add("ControlLaser");
            hsSlask.Add("CornerLaserBlast");
            xTandemHand = null;
            xOwner.xRenderComponent.SwitchAnimation((ushort)((xOwner.byAnimationDirection == 1) ? 3020 : 3021), Animation.CancelOptions.IgnoreIfPlaying);
            iCounter = 0;
            enCurrentAction = Action.PalmsOpen_Eye_MoveTo_Leading;
            v2TargetPos = (xOwner.xRenderComponent.iActiveAnimation == 1) ? new Vector2(178, 100) : new Vector2(468, 100);
            // The sweep end is the other point of the pair from the start set above.
            dsxVars["TargetPosDuringLaser"] = (xOwner.xRenderComponent.iActiveAnimation != 1) ? new Vector2(178, 100) : new Vector2(468, 100);
        }
        /// <summary>
        /// Solo palm mode: with v2TargetPos zero the hand goes idle after 30 updates, otherwise it
        /// leads to the target.
        /// </summary>
        public void EnterPalmMode_Self()
        {
            hsSlask.Remove("ControlLaser");
            hsSlask.Remove("CornerLaserBlast");
            hsSlask.Remove("DoFanLaserBlasts");
            enCurrentAction = Action.PalmsOpen_Eye_TransformingInto;
            iCounter = 0;
            xTandemHand = null;
            xOwner.xRenderComponent.SwitchAnimation((ushort)((xOwner.byAnimationDirection == 1) ? 3020 : 3021), Animation.CancelOptions.IgnoreIfPlaying);
        }
        /// <summary>
        /// Also cleans up any clap collider and restores movement colliders, since this mode can
        /// follow a clap directly.
        /// </summary>
        public void EnterPalmMode_Interlaced(ElmevoHandAI xTandem = null)
        {
            hsSlask.Remove("ControlLaser");
            hsSlask.Remove("CornerLaserBlast");
            if (dsxVars.ContainsKey("ClapMoveCollider"))
            {
                Collider xBox = (BoxCollider)dsxVars["ClapMoveCollider"];
                Program.game.xCollisionMaster.UnregisterStaticCollider(xBox);
                dsxVars.Remove("ClapMoveCollider");
            }
            xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
            enCurrentAction = Action.PalmsOpen_Eye_TransformingInto;
            iCounter = 0;
            xTandemHand = xTandem;
            xOwner.xRenderComponent.SwitchAnimation((ushort)((xOwner.byAnimationDirection == 1) ? 3020 : 3021), Animation.CancelOptions.IgnoreIfPlaying);
        }
        /// <summary>
        /// The fan starts at sub-state 1 with a fresh counter; the firing branch takes it from
        /// there.
        /// </summary>
        public void PalmMode_FireFanLaser()
        {
            enCurrentAction = Action.PalmsOpen_Eye_FiringFanLaser;
            iCounter = 0;
            dsxVars["State"] = 1;
        }

        #endregion
        #region Functions
        /// <summary>
        /// The cooldown key's presence blocks the sound; OnUpdate counts it down and removes it
        /// after 150 updates.
        /// </summary>
        public void PlayLaserImpactSound(Vector2 v2ImpactPos)
        {
            if (dsxVars.ContainsKey("LaserImpactSoundCooldown"))
                return;
            dsxVars["LaserImpactSoundCooldown"] = 150;
            CAS.SoundSystem.PlayCue("Elmevo_Hands_LaserImpact", v2ImpactPos);
        }
        /// <summary>
        /// Closes 5% of the drawn offset per update and snaps under 1 px: from -60 it reaches zero
        /// after about 80 updates.
        /// </summary>
        public void AdjustToZeroOffset()
        {
            xOwner.xRenderComponent.v2OffsetRenderPos = Vector2.Lerp(xOwner.xRenderComponent.v2OffsetRenderPos, Vector2.Zero, 0.05f);
            if (Vector2.Distance(xOwner.xRenderComponent.v2OffsetRenderPos, Vector2.Zero) < 1)
                xOwner.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
        }
        /// <summary>
        /// Laser origin 20 px above the hand, 1 px further right for facing 1.
        /// </summary>
        public Vector2 GetLaserOrigin()
        {
            Vector2 v2Origin;
            if (xOwner.byAnimationDirection == 1)
                v2Origin = xOwner.xTransform.v2Pos + new Vector2(1, -20);
            else
                v2Origin = xOwner.xTransform.v2Pos + new Vector2(0, -20);
            return v2Origin;
        }
        /// <summary>
        /// Runs when the arc ends: the dice is destroyed with an explosion and one of three enemy
        /// types is spawned at its landing point, without loot, then scaled.
        /// </summary>
        public void CallBackLandedDice()
        {
            SortedAnimated xDice = (SortedAnimated)dsxVars["DiceEffect"];
            xDice.bToBeDestroyed = true;
            Program.game._EffectMaster_AddEffect(new SortedAnimated(xDice.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionMeteorLike));

            List<EnemyCodex.EnemyTypes> lenPossible = new List<EnemyCodex.EnemyTypes>();
            lenPossible.Add(EnemyCodex.EnemyTypes.Boar);
            lenPossible.Add(EnemyCodex.EnemyTypes.Halloweed);
            lenPossible.Add(EnemyCodex.EnemyTypes.Desert_Cacute);
            EnemyCodex.EnemyTypes enSpawn = lenPossible[CAS.RandomInLogic.Next(lenPossible.Count)];

            Enemy xSpawn = Program.game._EntityMaster_AddEnemy_NoLoot(enSpawn, xDice.xTransform.v2Pos);

            BossRefightBagman.ScaleEnemy(xSpawn, 1, 25);
        }
        /// <summary>
        /// Lobs a fire projectile at the target, with a target indicator shown.
        /// </summary>
        public void SpitFire(Vector2 v2Target, ushort iSpellID)
        {
            Vector2 v2Traject = Utility.Normalize(v2Target - xOwner.xTransform.v2Pos);
            Vector2 v2Origin = xOwner.xTransform.v2Pos + new Vector2(8, -27);
            _EnemySpells_MimicFireSpit xSpit = (_EnemySpells_MimicFireSpit)Program.game._EntityMaster_AddSpellInstance(iSpellID, SpellCodex.SpellTypes._EnemySkill_CacuteProjectile, xOwner, xOwner.xTransform.v2Pos);
            xSpit.v2Target = v2Target;
            xSpit.v2Origin = v2Origin;
            // Burn damage is 1.25 times attack, truncated: an attack of 45 gives 56.
            xSpit.iBurnDamage = (int)(xOwner.xBaseStats.iATK * 1.25f);
            // Travel time of 60–89 updates from the logic RNG; the arc height of 50–79 uses the
            // visual RNG.
            xSpit.iTravelTime = 60 + CAS.RandomInLogic.Next(30);
            xSpit.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            xSpit.xAttackPhasePlayer.xStats.fKnockBack = 20;
            xSpit.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;
            xSpit.fMaxHeight = 50 + CAS.RandomInVisual.Next(30);
            xSpit.xRenderComponent.fVirtualHeight = 30;
            xSpit.iVersion = 0;
            xSpit.iBurnDurationOverride = 60 * 10;
            xSpit.CreateTargetIndicator();
            // The flag is raised only around this PlaySound call and lowered right after.
            SoundSystem.AllowDuplicateCues = true;
            xSpit.PlaySound();
            SoundSystem.AllowDuplicateCues = false;
            xSpit.bSharePositionToClient = true;

            // In the battle that has an EndGame_BishopBattleBagman, the spit's effects are added
            // to that bagman's fire list.
            Bagmen.Bagman xBkg = Program.game._EntityMaster_GetBagmanOfType<EndGame_BishopBattleBagman>();
            if (xBkg != null)
                xSpit.lxAddEffectsToThisList = (xBkg as EndGame_BishopBattleBagman).lxFirePyreFires;
        }
        /// <summary>
        /// Replaces xMeleeAP with a fresh attack on the given collider. Damage is attack times the
        /// multiplier, truncated: 45 × 1.5 gives 67.
        /// </summary>
        public void LoadMeleeAP(Collider col, bool bRegister = true, float fDamageMultiplier = 1f)
        {
            xMeleeAP = new AttackPhase(xOwner);
            xMeleeAP.AddCollider(col);
            xMeleeAP.xStats.iBaseDamage = (int)(xOwner.xBaseStats.iATK * fDamageMultiplier);
            xMeleeAP.lenLayers.Add(Collider.ColliderLayers.Players);
            xMeleeAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            if (bRegister)
                xMeleeAP.RegisterCurrent();
        }
        /// <summary>
        /// Eight shockwaves from the fist, four straight and four diagonal, each taking the next
        /// reserved ID. That is why every smash reserves exactly 8.
        /// </summary>
        public void SpawnShockwaves()
        {
            int iShockAmount = 8;
            Vector2 v2SpawnedAt = xOwner.xTransform.v2Pos;
            for (int i = 0; i < iShockAmount; i++)
            {
                float fShockVelocity = 3;
                Vector2 v2NormalizedDir;
                if (i == 0)
                    v2NormalizedDir = new Vector2(0, -1);
                else if (i == 1)
                    v2NormalizedDir = new Vector2(1, 0);
                else if (i == 2)
                    v2NormalizedDir = new Vector2(0, 1);
                else if (i == 3)
                    v2NormalizedDir = new Vector2(-1, 0);
                else if (i == 4)
                    v2NormalizedDir = Utility.Normalize(new Vector2(0.5f, 0.5f));
                else if (i == 5)
                    v2NormalizedDir = Utility.Normalize(new Vector2(-0.5f, 0.5f));
                else if (i == 6)
                    v2NormalizedDir = Utility.Normalize(new Vector2(0.5f, -0.5f));
                else
                    v2NormalizedDir = Utility.Normalize(new Vector2(-0.5f, -0.5f));
                _EnemySpells_LinearShockwave xShockwave =
                    (_EnemySpells_LinearShockwave)Program.game._EntityMaster_AddSpellInstance(iShockwaveSpellIDStart++, SpellCodex.SpellTypes._EnemySkill_AutumnMageProjectile,
                    xOwner, v2SpawnedAt, false, fShockVelocity, v2NormalizedDir.X, v2NormalizedDir.Y);
                xShockwave.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                xShockwave.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                xShockwave.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iBaseATK;
                xShockwave.xAttackPhasePlayer.xStats.fDamageModifier = 1.5f;
                xShockwave.xAttackPhasePlayer.xStats.fKnockBack = 30;
                // Destroyed at 300, shorter than the interlaced shockwaves' 500.
                xShockwave.iDestroyAt = 300;
                xShockwave.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2NormalizedDir;
                xShockwave.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                xShockwave.bRandomizeEffectStartFrame = true;
                xShockwave.v2Direction = v2NormalizedDir;
                xShockwave.fVelocity = fShockVelocity;
                xShockwave.xAttackPhaseEnvironment.lxCurrentColliders[0].bCollideWithFlat = true;
                // No network updates, because both sides spawn these from the same IDs.
                xShockwave.bSendNetworkUpdates = false;
            }
        }
        public void RegisterAsBackground()
        {
            xOwner.xRenderComponent.Unregister();
            Program.game.xRenderMaster.RegisterBackground(xOwner.xRenderComponent);
        }
        /// <summary>
        /// Sets up a timed straight move: the velocity is the direction times distance over
        /// duration, so 120 px over 40 updates is 3 px per update. The Moving branch ends it at the
        /// set time and applies the follow-up action.
        /// </summary>
        public void MoveTo(Vector2 v2MoveTo, int iTimeToMove, bool bSmoothAtEnd = false, Action enActionOnEnd = Action.NULL)
        {
            enCurrentAction = Action.Moving;
            iCounter = 0;
            v2TargetPos = v2MoveTo;
            this.iTimeToMove = iTimeToMove;
            v2RandMoveDir = Utility.Normalize(v2TargetPos - xOwner.xTransform.v2Pos) *
                (Vector2.Distance(v2TargetPos, xOwner.xTransform.v2Pos) / iTimeToMove);
            bMoveSmoothAtEnd = bSmoothAtEnd;
            enRunOnMoveComplete = enActionOnEnd;
        }
        #endregion
    }
}

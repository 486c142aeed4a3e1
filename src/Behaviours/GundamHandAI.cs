/*
 * Runs one hand of a two-handed boss as a per-frame state machine. From rest it picks a player
 * inside a fixed rectangle on its own side, rises while tracking that player's X, then drops in a
 * punch whose attack phase is released when the hand reaches Y 380 or is perfect-guarded. A joint
 * smash starts from the right hand, which checks and drives the left hand through the shared xHead
 * object. Animation callbacks then ground the hand, scatter debris and register a short-lived slam
 * phase, and StartEndOfSmash, LiftHand and EndSmash move it through the later smash states back to
 * v2StartPos. The host makes targeting and transition decisions and forwards them to clients as
 * advanced messages and numbered instructions, which clients replay, running extra updates to
 * catch up with network delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
    public class GundamHandAI : EnemyBehaviour
    {
        /// <summary>
        /// Only the states in the current branch of OnUpdate's state machine act each frame; the
        /// enum is also sent as an int in WriteInfo, so its order matters to ReadInfo.
        /// </summary>
        public enum GundamHandAction
        {
            Chillin,
            PreparingHit,
            InHit,
            HasHit,
            PerfectGuarded,

            Smash_Prepare,
            Smash_Slam,
            Smash_GroundIdle,
            Smash_GroundShake,
            Smash_Lift,
            Smash_AirShake,
            Smash_End,
            ReturnToStartPos,
        }

        /// <summary>
        /// Added to a base animation id to pick this hand's variant: the right hand uses the even
        /// id and the left the next one, for example prepare animation 2 for the right hand and 3
        /// for the left.
        /// </summary>
        private ushort HandAnimAdd
        {
            get
            {
                if ( bIsRightHand ) return 0;
                else return 1;
            }
        }

        /// <summary>
        /// Frames spent in the current state. OnUpdate increments it once per frame, and most
        /// transitions reset it to 0. The idle animation sync also reads it modulo 200.
        /// </summary>
        private int iCounter = 0;
        /// <summary>
        /// Countdown to the next target search while resting. It starts at 800, is set to 600 after
        /// each return to rest, to 120 when the host finds no target and to 100 on a client told
        /// there is none, and it drops faster when the hand is hit.
        /// </summary>
        private int iNextHardUpdate = 0;
        public float fAggroDistance = 250;
        private bool bInited = false;
        private float fMinAttackDistance = 35;
        /// <summary>
        /// Pixels moved per frame by whichever state is moving the hand: 3 at rest or returning
        /// from a punch, 1.2 + 0.2 × difficulty while aiming, and 10 during the punch.
        /// </summary>
        private float fLocalMoveSpeed = 2;
        private bool bInFastMode = false;
        private bool bGonnaDie = false;
        /// <summary>
        /// Only the right hand enters battle, starts the smash, syncs the idle animation of both
        /// hands and calls the head's BashDown and SmashIsDown.
        /// </summary>
        public bool bIsRightHand = true;
        /// <summary>
        /// Resting position. IsReadyForSmash compares it for exact equality, which holds because
        /// every return path snaps the hand onto it once it is within one step.
        /// </summary>
        public Vector2 v2StartPos;
        /// <summary>
        /// While non-zero, OnUpdate adds fLocalMoveSpeed times this vector every frame, but only
        /// when the current animation is move-cancellable.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Reset to 0 on death and incremented once per frame while this hand's HP is 0 or less.
        /// </summary>
        public int iTimeSinceDeath = 0;
        /// <summary>
        /// X lane the host reported for the coming punch; 0 means no report, so the client tracks
        /// the player itself.
        /// </summary>
        private float fReportedPunchPrepareOriginX = 0;
        /// <summary>
        /// Number of extra OnUpdate calls the client still owes. Instruction 0 sets it to 80% of
        /// the client delay, so a 10-frame delay gives 8 catch-up updates.
        /// </summary>
        private int iDelayToCover = 0;
        /// <summary>
        /// Set only while OnClientUpdate makes its nested call, so that call runs OnUpdate once
        /// instead of recursing again.
        /// </summary>
        private bool bInDelayUpdate = false;

        /// <summary>
        /// Punch attack phase. It is non-null only on the host between SetPunchSpeedAndAttackPhase
        /// and EndPunch.
        /// </summary>
        private AttackPhase xPunchAP;
        /// <summary>
        /// Slam attack phase. The host creates it in a landing callback and releases it on frame 5
        /// of Smash_GroundIdle.
        /// </summary>
        private AttackPhase xSlamAP;
        /// <summary>
        /// Created on the first OnUpdate. DisablePhasePlate and the landing callback dereference
        /// it, so they depend on that first update having run.
        /// </summary>
        private PhaseShiftPlate xThisPlate;
        public ushort iPhasePlateReservedDynamicID = 0;
        /// <summary>
        /// Must be set before the first update. Both hands reach the left hand through
        /// xHead.xLeftHand and check the head's HP to choose between normal and collapse
        /// animations.
        /// </summary>
        public GundamHeadAI xHead;
        /// <summary>
        /// The mirror version fights elsewhere: its phase plate stands at v2PhaseShiftPlatePos and
        /// its smash debris is shifted along with it.
        /// </summary>
        public bool bIsMirrorVersion = false;
        /// <summary>
        /// Compared against the default plate spots, (391,294) for the right hand and (250,295) for
        /// the left; the difference moves the smash stones by the same amount.
        /// </summary>
        public Vector2 v2PhaseShiftPlatePos;
        /// <summary>
        /// Ground line for Smash_Slam. The falling hand is clamped here until a landing callback
        /// moves it to Smash_GroundIdle.
        /// </summary>
        public float fStopHandAtY = 310;

        public GundamHandAction enCurrentAction = GundamHandAction.Chillin;

        /// <summary>
        /// Only the owner is stored here. The plate, the initial timer and entering battle are set
        /// up on the first OnUpdate.
        /// </summary>
        public GundamHandAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Restarts the death counter so it counts frames from the killing blow.
            this.iTimeSinceDeath = 0;
        }

        /// <summary>
        /// An unshielded hit spawns an impact flash when effects are enabled. A shielded hit
        /// matters only when it is a perfect guard during the punch's InHit state, which knocks the
        /// hand back.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
            {
                if (Program.GetTheGame().bEffectsOn)
                {
                    IEffect xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    // Raises the flash by the hand's own virtual height, so it is drawn at the
                    // height the hand is at.
                    xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    // Swaps the effect's transform for that of the actor owning the hit stats, so
                    // the flash follows that actor instead of staying at the spawn point.
                    xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
            else
            {
                // Hell yes
                if (xBaseStats.PerfectGuardDeflectionActive && this.enCurrentAction == GundamHandAction.InHit)
                {
                    // EndPunch sets HasHit and releases the punch phase, so the PerfectGuarded
                    // state has to be set after it or it would be overwritten.
                    this.EndPunch();
                    this.enCurrentAction = GundamHandAction.PerfectGuarded;

                    // Inform client
                    SendClientInstruction(3);
                }
            }
        }

        /// <summary>
        /// Client side of SendClientInstruction. Id 0 carries the host's punch lane X, 1 starts the
        /// smash, 2 starts the slam and 3 replays a perfect guard.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                this.fReportedPunchPrepareOriginX = afParams[0];
                // For example, a client delay of 10 frames gives (int)8.0 = 8 catch-up updates.
                this.iDelayToCover = (int)(.8f * SoG.CAS.ClientDelayInFrames);
            }
            else if (byInstructionID == 1)
            {
                OkLetsGoClient();
            }
            else if (byInstructionID == 2)
            {
                // Mirrors the host's Smash_Prepare to Smash_Slam switch, so the client does not
                // wait for its own timer.
                this.enCurrentAction = GundamHandAction.Smash_Slam;
                this.iCounter = 0;

                // Normal slam animation 8/9 while the head is alive, collapse animation 20/21 once
                // its HP reaches 0.
                if (this.xHead.xOwner.xBaseStats.iHP > 0) this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.HandAnimAdd + 8), Animation.CancelOptions.IgnoreIfPlaying);
                else this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.HandAnimAdd + 20), Animation.CancelOptions.IgnoreIfPlaying);

                if (this.bIsRightHand)
                {
                    this.xHead.BashDown();
                }
            }
            else if (byInstructionID == 3)
            {
                this.EndPunch();
                this.enCurrentAction = GundamHandAI.GundamHandAction.PerfectGuarded;
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Each hit brings the next target search forward by 5 frames per point of base damage,
            // so a 20-damage hit makes it 100 frames sooner. A negative value just makes the
            // search due at once.
            this.iNextHardUpdate -= xAtPhase.xStats.iBaseDamage * 5;
            base.OnHitByAttack(xAtColData, xAtPhase);
        }

        /// <summary>
        /// Snapshot of the hand's animation, state, counter and position; the order written must
        /// match the order ReadInfo reads.
        /// </summary>
        public void WriteInfo(OutMessage om)
        {
            om.Write(this.xOwner.xRenderComponent.iActiveAnimation);
            om.Write((int)enCurrentAction);
            om.Write(this.iCounter);
            om.Write(this.xOwner.xTransform.v2Pos.X);
            om.Write(this.xOwner.xTransform.v2Pos.Y);
        }

        public void ReadInfo(InMessage msg)
        {
            xOwner.xRenderComponent.SwitchAnimation(msg.ReadUInt16(), Animation.CancelOptions.IgnoreIfPlaying);
            this.enCurrentAction = (GundamHandAction)msg.ReadInt32();
            this.iCounter = msg.ReadInt32();
            // C# evaluates constructor arguments left to right, so X is read before Y, matching
            // the order in WriteInfo.
            this.xOwner.xTransform.v2Pos = new Vector2(msg.ReadSingle(), msg.ReadSingle());
        }

        /// <summary>
        /// Handles only the target message (purpose byte 0) on clients. Type 0 puts the hand at
        /// rest with a 100-frame wait, and type 1 reads the locked actor and starts PreparingHit.
        /// Any other type changes nothing.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            if (SoG.CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                byte byPurposeOrData = msg.ReadByte();
                if (byPurposeOrData == 0)
                {
                    // PreparePunch

                    byte type = msg.ReadByte();
                    if (type == 0)
                    {
                        // No target
                        this.xPlayerLockedOnto = null;
                        this.iNextHardUpdate = 100;
                        this.enCurrentAction = GundamHandAction.Chillin;
                    }
                    else if (type == 1)
                    {
                        this.xPlayerLockedOnto = SoG.Program.game._EntityMaster_ReadActor(msg);

                        if (this.xPlayerLockedOnto != null)
                        {
                           
                            // Same setup the host does when it picks a target in OnUpdate: prepare
                            // animation 2/3, counter reset and aim speed.
                            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(2 + this.HandAnimAdd), Animation.CancelOptions.IgnoreIfPlaying);
                            this.enCurrentAction = GundamHandAction.PreparingHit;
                            this.iCounter = 0;
                            this.SetAimSpeed();

                            // Clears any earlier lane, so the client tracks the player until the
                            // host's instruction 0 arrives.
                            this.fReportedPunchPrepareOriginX = 0;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// The first alterable value of the animation event picks the step. 0 is the first landing:
        /// 3 stones, 100 + ATK slam damage and a plate animation switch. 1 lifts the hand into
        /// Smash_Lift and disables the plate. 2 is a second landing: 5 stones, 75 + ATK damage and
        /// no plate switch.
        /// </summary>
        public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                // Draws the hand sunk into the ground and turns off all its colliders, so it
                // cannot be hit while buried.
                this.xOwner.xRenderComponent.fVirtualHeight = -30;
                this.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);

                Program.game.xCamera.SetShake(50);

                this.enCurrentAction = GundamHandAction.Smash_GroundIdle;
                this.iCounter = 0;

                // Draws 3 placement indices with bounds 0 and 6; each one picks a stone spawn
                // point in CreateSmashStone.
                List<int> l = Utility.GetListOfRandomNumbers(SoG.CAS.RandomInVisual, 0, 6, 3, false);
                for (int i = 0; i < l.Count; i++)
                {
                    this.CreateSmashStone(l[i]);
                }

                // Only the host builds the slam phase. The null check keeps a second landing from
                // registering another phase before Smash_GroundIdle releases the first.
                if (SoG.Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client && this.xSlamAP == null)
                {
                    this.xSlamAP = new AttackPhase(xOwner);
                    this.xSlamAP.lenLayers.Add(Collider.ColliderLayers.Enemies);
                    this.xSlamAP.lenLayers.Add(Collider.ColliderLayers.Players);
                    this.xSlamAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

                    // Hitbox of radius 24, offset 10 px below the hand, that moves with the hand's
                    // transform.
                    SphereCollider xSC = new SphereCollider(24, new Vector2(0, 1) * 10, xOwner.xTransform, 10000, xOwner);
                    this.xSlamAP.lxCurrentColliders.Add(xSC);
                    xSC.xAttackPhase = xSlamAP;

                    this.xSlamAP.xStats.iBreakingPower = 9;
                    this.xSlamAP.xStats.fKnockBack = 35;
                    // Knockback is forced straight down (+Y), whichever side the victim is on.
                    this.xSlamAP.xStats.v2SideKnockbackOverride = new Vector2(0, 1);
                    this.xSlamAP.xStats.iBaseDamage = 100 + xOwner.xBaseStats.iBaseATK;
                    // Unlike the punch, the slam crushes perfect guards too, so the OnAttackHit
                    // knock-back cannot trigger here.
                    this.xSlamAP.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                    this.xSlamAP.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
                    this.xSlamAP.xStats.enAttackType = SoG.AttackStats.Type.Physical;
                    this.xSlamAP.xStats.bKnockbackShieldRedistribution = false;

                    this.xSlamAP.xStats.sAttackHandle = "GundamSlam";

                    this.xSlamAP.RegisterCurrent();
                    // Collider layer bits are copied from the hand's collision component after
                    // registering.
                    this.xSlamAP.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;

                }

                // Top lid

                if (bIsRightHand)
                {
                    // Only the right hand tells the head that the smash has landed.
                    this.xHead.SmashIsDown();
                    xThisPlate.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else
                {
                    xThisPlate.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                }
                
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                // Hand drawn above ground and hittable again while it lifts.
                this.xOwner.xRenderComponent.fVirtualHeight = 12;
                this.xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                
                this.enCurrentAction = GundamHandAction.Smash_Lift;
                this.iCounter = 0;

                // Lifting off plays animation 4 on the plate, the same one it gets when it is
                // created.
                this.DisablePhasePlate();
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                // Second landing: same grounding steps as event 0, but with more stones, lower
                // damage and no plate switch.
                this.xOwner.xRenderComponent.fVirtualHeight = -30;
                this.xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.All);

                Program.game.xCamera.SetShake(50);

                this.enCurrentAction = GundamHandAction.Smash_GroundIdle;
                this.iCounter = 0;

                List<int> l = Utility.GetListOfRandomNumbers(SoG.CAS.RandomInVisual, 0, 6, 5, false);
                for (int i = 0; i < l.Count; i++)
                {
                    this.CreateSmashStone(l[i]);
                }

                if (SoG.Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client && this.xSlamAP == null)
                {
                    this.xSlamAP = new AttackPhase(xOwner);
                    this.xSlamAP.lenLayers.Add(Collider.ColliderLayers.Enemies);
                    this.xSlamAP.lenLayers.Add(Collider.ColliderLayers.Players);
                    this.xSlamAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

                    SphereCollider xSC = new SphereCollider(24, new Vector2(0, 1) * 10, xOwner.xTransform, 10000, xOwner);
                    this.xSlamAP.lxCurrentColliders.Add(xSC);
                    xSC.xAttackPhase = xSlamAP;

                    this.xSlamAP.xStats.iBreakingPower = 9;
                    this.xSlamAP.xStats.fKnockBack = 35;
                    this.xSlamAP.xStats.v2SideKnockbackOverride = new Vector2(0, 1);
                    // 25 less than the first landing's 100 + ATK.
                    this.xSlamAP.xStats.iBaseDamage = 75 + xOwner.xBaseStats.iBaseATK;
                    this.xSlamAP.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                    this.xSlamAP.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
                    this.xSlamAP.xStats.enAttackType = SoG.AttackStats.Type.Physical;
                    this.xSlamAP.xStats.bKnockbackShieldRedistribution = false;
                    this.xSlamAP.xStats.sAttackHandle = "GundamSlam";

                    this.xSlamAP.RegisterCurrent();
                    this.xSlamAP.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;

                }

                // Top lid
                if (bIsRightHand)
                {
                    // Informs the head as in event 0; the plate animation is left as it is.
                    this.xHead.SmashIsDown();
                }
            }
        }

        /// <summary>
        /// Animation 4 is the one the plate is given, at zero alpha, on creation.
        /// </summary>
        public void DisablePhasePlate()
        {
            this.xThisPlate.xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
        }

        /// <summary>
        /// Shared by the ground impact and both perfect-guard paths. It plays the end cue, shakes
        /// the camera, drops to chill speed and enters HasHit with animation 18/19.
        /// </summary>
        public void EndPunch()
        {
            SoG.Program.game.xSoundSystem.PlayCue("Gund4m_Punch_End", this.xOwner.xTransform);
            Program.game.xCamera.SetShake(60);
            this.SetChillSpeed();
            this.iCounter = 0;
            this.enCurrentAction = GundamHandAction.HasHit;
            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(18 + this.HandAnimAdd), Animation.CancelOptions.IgnoreIfPlaying);

            // Only the host ever holds a punch phase, so on clients nothing needs releasing.
            if (this.xPunchAP != null)
            {
                this.xPunchAP.UnregisterCurrent();
                this.xPunchAP = null;
            }
        }

        /// <summary>
        /// True only at rest and exactly on v2StartPos. The return states snap to that point, so
        /// float drift does not block the check.
        /// </summary>
        public bool IsReadyForSmash()
        {
            if (this.enCurrentAction == GundamHandAction.Chillin && this.xOwner.xTransform.v2Pos == this.v2StartPos)
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Host only. The right hand starts the smash only if the left hand is ready, the head's
        /// missile and laser counters are both 0 and the head is alive. Otherwise it returns with
        /// no state change.
        /// </summary>
        public void OkLetsGo()
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                // UNSANCTIONED OPERATION
                return;
            }
            else
            {
                if (this.bIsRightHand)
                {
                    if (this.xHead.xLeftHand.IsReadyForSmash() && this.xHead.iMissileCycle == 0 && this.xHead.iLaserPhaser == 0 && this.xHead.xOwner.xBaseStats.iHP > 0)
                    {
                        // Order matters: the head is primed, then the left hand is started through
                        // this same method before the right hand switches to animation 6.
                        this.xHead.PrepareForSmash();
                        
                        this.xHead.xLeftHand.OkLetsGo();

                        this.xOwner.xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.IgnoreIfPlaying);

                        ((xOwner as Boss).xHPRenderComponent as MiniBossHPRenderComponent).bForceClose = true;
                        // Instruction 1 makes clients run OkLetsGoClient.
                        SendClientInstruction(1);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // On the left hand, xHead.xLeftHand is this hand, so this plays animation 7 on
                    // itself.
                    this.xHead.xLeftHand.xOwner.xRenderComponent.SwitchAnimation(7, Animation.CancelOptions.IgnoreIfPlaying);
                }

                // Both hands reach this point only through the right hand's successful branch, and
                // each starts Smash_Prepare at counter 0.
                this.enCurrentAction = GundamHandAction.Smash_Prepare;
                this.iCounter = 0;
            }
        }

        /// <summary>
        /// Client replay of OkLetsGo without the readiness checks. It first snaps the hand to
        /// v2StartPos to clear any drift from the host.
        /// </summary>
        public void OkLetsGoClient()
        {
            this.xOwner.xTransform.v2Pos = this.v2StartPos;

            if (this.bIsRightHand)
            {
                this.xHead.PrepareForSmash();

                this.xHead.xLeftHand.OkLetsGoClient();

                this.xOwner.xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.IgnoreIfPlaying);

                ((xOwner as Boss).xHPRenderComponent as MiniBossHPRenderComponent).bForceClose = true;
            }
            else
            {
                this.xHead.xLeftHand.xOwner.xRenderComponent.SwitchAnimation(7, Animation.CancelOptions.IgnoreIfPlaying);
            }

            this.enCurrentAction = GundamHandAction.Smash_Prepare;
            this.iCounter = 0;
        }

        /// <summary>
        /// Starts Smash_GroundShake at half animation speed. OnUpdate then multiplies the warp by
        /// 1.008 per frame until it reaches 2, about 174 frames from 0.5.
        /// </summary>
        public void StartEndOfSmash()
        {
            this.enCurrentAction = GundamHandAction.Smash_GroundShake;
            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.HandAnimAdd + 10), Animation.CancelOptions.IgnoreIfPlaying);
            this.iCounter = 0;

            // Ultra Shake here
            this.xOwner.xRenderComponent.fAnimationTimeWarp = .5f;
        }

        /// <summary>
        /// Lift animation 12/13. For its first 3 rendered frames, OnUpdate returns before moving
        /// the hand.
        /// </summary>
        public void LiftHand()
        {
            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.HandAnimAdd + 12), Animation.CancelOptions.IgnoreIfPlaying);

            this.enCurrentAction = GundamHandAction.Smash_Lift;
            this.iCounter = 0;

            // Hole effect spawned 53 px left and 17 px up from the hand. The right hand switches
            // it to the effect's animation 1.
            SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xOwner.xTransform.v2Pos + new Vector2(-53, -17), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamSmash_FadingHole, SoG.RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            if (this.bIsRightHand)
            {
                xEffect.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }

        /// <summary>
        /// With the head alive, the hand returns to rest at aim speed via Smash_End. With the head
        /// dead, it goes back into Smash_Slam with the collapse animation, and the right hand
        /// bashes the head down again.
        /// </summary>
        public void EndSmash()
        {
            if (this.xHead.xOwner.xBaseStats.iHP > 0)
            {
                this.enCurrentAction = GundamHandAction.Smash_End;
                this.iCounter = 0;

                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.HandAnimAdd + 16), Animation.CancelOptions.IgnoreIfPlaying);

                this.SetAimSpeed();
            }
            else // Collapse lower
            {
                this.enCurrentAction = GundamHandAction.Smash_Slam;
                this.iCounter = 0;

                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.HandAnimAdd + 20), Animation.CancelOptions.IgnoreIfPlaying);

                if (this.bIsRightHand)
                {
                    this.xHead.BashDown();
                }
            }
        }

        public override void ScaleForMultiplayer(int iNumberOfPlayers)
        {
            // HP multiplier 0.35 + 0.65 × players: 1 player gives 1.0, 2 give 1.65 and 4 give
            // 2.95.
            float fScale = .35f + (.65f * iNumberOfPlayers);
            xOwner.xBaseStats.iBaseMaxHP = (int)(xOwner.xBaseStats.iMaxHP * fScale);

            // Refills current HP to the maximum after the base maximum is changed.
            xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
        }

        public void SetChillSpeed()
        {
            this.fLocalMoveSpeed = 3;
        }

        public void SetAimSpeed()
        {
            // Difficulty 0 gives 1.2 px per frame, and difficulty 3 gives 1.8.
            this.fLocalMoveSpeed = 1.2f + (.2f * SoG.CAS.DifficultySetting);
        }

        /// <summary>
        /// Punch speed is 10 px per frame. The host builds the punch phase once, and the null check
        /// prevents a second registration while one is active.
        /// </summary>
        public void SetPunchSpeedAndAttackPhase()
        {
            this.fLocalMoveSpeed = 10;

            SoG.Program.game.xSoundSystem.PlayCue("Gund4m_Punch_Mid", this.xOwner.xTransform);

            if (SoG.Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client && this.xPunchAP == null)
            {
                this.xPunchAP = new AttackPhase(xOwner);
                this.xPunchAP.lenLayers.Add(Collider.ColliderLayers.Players);
                this.xPunchAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                this.xPunchAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);

                // Radius 21, offset 10 px below the hand, and moving with it.
                SphereCollider xSC = new SphereCollider(21, new Vector2(0, 1) * 10, xOwner.xTransform, 10000, xOwner);
                this.xPunchAP.lxCurrentColliders.Add(xSC);
                xSC.xAttackPhase = xPunchAP;

                this.xPunchAP.xStats.bRememberHitEntities = false;
                this.xPunchAP.xStats.iBreakingPower = 9;
                this.xPunchAP.xStats.fKnockBack = 35;
                this.xPunchAP.xStats.v2SideKnockbackOverride = new Vector2(0, 1) * .7f;
                // For example, ATK 20 at difficulty 2 gives 50 + 20 + 8 = 78 base damage.
                this.xPunchAP.xStats.iBaseDamage = 50 + xOwner.xBaseStats.iBaseATK + SoG.CAS.DifficultySetting * 4;
                // Perfect guards are not crushed, which lets OnAttackHit see the shielded hit and
                // knock the hand back.
                this.xPunchAP.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                this.xPunchAP.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
                this.xPunchAP.xStats.enAttackType = SoG.AttackStats.Type.Physical;
                this.xPunchAP.xStats.bKnockBackOwner = false;
                this.xPunchAP.xStats.sAttackHandle = "GundamPunch";

                this.xPunchAP.RegisterCurrent();
                this.xPunchAP.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
            }
        }

        /// <summary>
        /// Spawns one debris stone flying outward from a centre point. Placements 0 to 6 look up a
        /// per-hand point stored at double scale. An index outside that range leaves the point at
        /// zero, so the stone appears at (0,70) plus any mirror shift.
        /// </summary>
        private void CreateSmashStone(int iPlacement)
        {
            // Centermost block
            Vector2 v2Origin = new Vector2(393, 324);
            Vector2 v2MirrorShift = Vector2.Zero;
            if (this.bIsMirrorVersion)
            {
                // The mirror shift is the plate's offset from this hand's default plate spot,
                // applied to both the origin and the stone.
                v2MirrorShift = this.v2PhaseShiftPlatePos - (this.bIsRightHand ? new Vector2(391, 294) : new Vector2(250, 295));
            }

            // Modifier
            Vector2 v2Out = Vector2.Zero;
            if (this.bIsRightHand)
            {
                if (iPlacement == 0) // Top
                {
                    v2Out = new Vector2(853, 481);
                }
                else if (iPlacement == 1) // TopRight
                {
                    v2Out = new Vector2(857, 544);
                }
                else if (iPlacement == 2) // Righttest
                {
                    v2Out = new Vector2(830, 563);
                }
                else if (iPlacement == 3) // Lowerright
                {
                    v2Out = new Vector2(801, 573);
                }
                else if (iPlacement == 4) // Bottommost
                {
                    v2Out = new Vector2(756, 573);
                }
                else if (iPlacement == 5) // Lefter
                {
                    v2Out = new Vector2(730, 552);
                }
                else if (iPlacement == 6) // Lefter
                {
                    v2Out = new Vector2(726, 522);
                }
            }
            else
            {
                // 685 Middle, 248 far left
                v2Origin = new Vector2(248, 324);

                if (iPlacement == 0) // Top
                {
                    v2Out = new Vector2(553, 510);
                }
                else if (iPlacement == 1) // TopRight
                {
                    v2Out = new Vector2(551, 553);
                }
                else if (iPlacement == 2) // Righttest
                {
                    v2Out = new Vector2(514, 583);
                }
                else if (iPlacement == 3) // Lowerright
                {
                    v2Out = new Vector2(477, 574);
                }
                else if (iPlacement == 4) // Bottommost
                {
                    v2Out = new Vector2(445, 557);
                }
                else if (iPlacement == 5) // Lefter
                {
                    v2Out = new Vector2(421, 540);
                }
                else if (iPlacement == 6) // Lefter
                {
                    v2Out = new Vector2(426, 500);
                }
            }

            // Halving and then adding 70 to Y maps the table values into world space. For example,
            // right placement 4 becomes (378, 286.5 + 70) = (378, 356.5).
            v2Out = new Vector2(v2Out.X / 2, v2Out.Y / 2);

            v2Out.Y += 70;
            v2Out += v2MirrorShift;
            v2Origin += v2MirrorShift;
            // From origin (393,324), right placement 4 gives (-15, 32.5), normalized to about
            // (-0.42, 0.91). Because Y is above 0.2 it becomes 0.66, flattening downward throws.
            Vector2 v2Dir = v2Out - v2Origin;
            v2Dir.Normalize();
            if (v2Dir.Y > .2f)
            {
                v2Dir.Y = v2Dir.Y - .25f;
            }

            SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamSmash_StoneB;
            // Even odds between the two stone sprites.
            if (SoG.CAS.RandomInVisual.Next(2) == 0)
            {
                enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamSmash_StoneA;
            }

            // Sets the stone's animation speed between 0.7 and 1.3 times normal.
            float fRand = (float)Program.game.randomInVisual.NextDouble();
           
            // Launch velocity is the direction times a random speed from 3.5 to 4.5.
            SortedAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Out, enEffect, v2Dir * (3.5f + (float)Program.game.randomInVisual.NextDouble() * 1f), 100 + SoG.CAS.RandomInVisual.Next(20), 25, .9f, RenderMaster.SubRenderLayer.Unregistered));
            // Stones take on the hand's virtual height, which is -30 at landing.
            xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            (xEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = .7f + fRand * .6f;
        }

        /// <summary>
        /// While catch-up frames remain, each client frame runs OnUpdate twice. The nested call
        /// sees bInDelayUpdate set and runs only OnUpdate, then the outer call runs it again. With
        /// 8 owed, 8 frames run double.
        /// </summary>
        public override void OnClientUpdate()
        {
            if (this.iDelayToCover > 0 && !this.bInDelayUpdate)
            {
                this.bInDelayUpdate = true;
                this.iDelayToCover--;
                this.OnClientUpdate();
                this.bInDelayUpdate = false;
            }

            this.OnUpdate();
        }

        /// <summary>
        /// Order each frame: guards, one-time setup, drift, death handling, counters, idle sync,
        /// the state machine, and finally the host's target search. An early return in Smash_Lift
        /// skips everything after it.
        /// </summary>
        public override void OnUpdate()
        {
            if (!this.bActive) return;

            if (this.xOwner.bToBeDestroyed) return;

            if (!this.bInited)
            {
                this.bInited = true;

                // Gives 800 frames before the first target search can start.
                this.iNextHardUpdate = 800;

                if (this.bIsRightHand)
                {
                    (this.xOwner as Boss).EnterBattle();

                    // The plate goes at the mirror position or the hand's default spot, starting
                    // invisible on animation 4.
                    this.xThisPlate = Program.game._EntityMaster_AddDynamicEnvironment(this.iPhasePlateReservedDynamicID, DynamicEnvironmentCodex.ObjectTypes._PhaseShiftPlate_GundamHand, this.bIsMirrorVersion ? this.v2PhaseShiftPlatePos : new Vector2(391, 294)) as PhaseShiftPlate;
                    this.xThisPlate.xRenderComponent.fAlpha = 0;
                    this.xThisPlate.xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else
                {
                    this.xThisPlate = Program.game._EntityMaster_AddDynamicEnvironment(this.iPhasePlateReservedDynamicID, DynamicEnvironmentCodex.ObjectTypes._PhaseShiftPlate_GundamHand, this.bIsMirrorVersion ? this.v2PhaseShiftPlatePos : new Vector2(250, 295)) as PhaseShiftPlate;
                    this.xThisPlate.xRenderComponent.fAlpha = 0;
                    this.xThisPlate.xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                }

            }

            if (this.v2RandMoveDir != Vector2.Zero && this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                this.xOwner.xTransform.v2Pos = this.xOwner.xTransform.v2Pos + this.fLocalMoveSpeed * this.v2RandMoveDir;
            }

            if (this.xOwner.xBaseStats.iHP <= 0)
            {
                // Runs every frame while the hand is dead. A dead right hand at rest starts a
                // smash, and OkLetsGo does nothing on clients.
                this.xHead.KillingBlowOnHands();

                this.iTimeSinceDeath++;

                if (this.bIsRightHand && this.IsReadyForSmash() == true)
                {
                    OkLetsGo();
                }
            }

            // Both counters advance before the state machine, so a state entered with counter 0
            // sees 1 on its first frame.
            this.iCounter++;
            this.iNextHardUpdate--;

            // When both hands are at rest, the right hand restarts idle animations 28 and 29 on
            // both at once every 200 frames (counter 180, 380, ...), keeping them in step.
            if (this.bIsRightHand && this.enCurrentAction == GundamHandAction.Chillin && this.xHead.xLeftHand.enCurrentAction == GundamHandAction.Chillin && this.iCounter % 200 == 180)
            {
                this.xOwner.xRenderComponent.SwitchAnimation(28, Animation.CancelOptions.RestartIfPlaying);
                this.xHead.xLeftHand.xOwner.xRenderComponent.SwitchAnimation(29, Animation.CancelOptions.RestartIfPlaying);
            }

            // BEHAVIOUR STATE MACHINE
            if (this.enCurrentAction == GundamHandAction.PreparingHit)
            {
                this.xOwner.xRenderComponent.fVirtualHeight = 0;

                // Track the player
                if (this.xPlayerLockedOnto != null)
                {
                    // A lane reported by the host takes priority over local tracking of the
                    // player.
                    if (this.fReportedPunchPrepareOriginX != 0)
                    {
                        // Turtle to the punch track

                        if (MathHelper.Distance(this.fReportedPunchPrepareOriginX, this.xOwner.xTransform.v2Pos.X) < this.fLocalMoveSpeed)
                        {
                            // This snaps to the reported X once the hand is within one step of
                            // it, so the hand settles on the host's lane.
                            this.xOwner.xTransform.v2Pos.X = this.fReportedPunchPrepareOriginX;
                        }
                        else if (this.fReportedPunchPrepareOriginX < xOwner.xTransform.v2Pos.X)
                        {
                            // Moving left is free for the left hand, but the right hand stops once
                            // X is 400 or less. Moving right is free for the right hand, but the
                            // left hand stops once X is 250 or more.
                            if (!this.bIsRightHand || this.xOwner.xTransform.v2Pos.X > 400) this.xOwner.xTransform.v2Pos.X -= this.fLocalMoveSpeed;
                        }
                        else
                        {
                            if (this.bIsRightHand || this.xOwner.xTransform.v2Pos.X < 250) this.xOwner.xTransform.v2Pos.X += this.fLocalMoveSpeed;
                        }
                    }
                    else if (this.iCounter < MathHelper.Max(60 - SoG.Program.game._Enemy_GetDifficultyModifier() * 10, 30))
                    {
                        // Look at the player
                        if (MathHelper.Distance(xPlayerLockedOnto.xTransform.v2Pos.X, this.xOwner.xTransform.v2Pos.X) < this.fLocalMoveSpeed)
                        {
                            this.xOwner.xTransform.v2Pos.X = xPlayerLockedOnto.xTransform.v2Pos.X;
                        }
                        else if (xPlayerLockedOnto.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X)
                        {
                            if (!this.bIsRightHand || this.xOwner.xTransform.v2Pos.X > 400) this.xOwner.xTransform.v2Pos.X -= this.fLocalMoveSpeed;
                        }
                        else
                        {
                            if (this.bIsRightHand  || this.xOwner.xTransform.v2Pos.X < 250) this.xOwner.xTransform.v2Pos.X += this.fLocalMoveSpeed;
                        }
                    }
                    else if (SoG.CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server && this.iCounter == MathHelper.Max(60 - SoG.Program.game._Enemy_GetDifficultyModifier() * 10, 30))
                    {
                        // Inform client of my turtle
                        SendClientInstruction(0, this.xOwner.xTransform.v2Pos.X);
                    }
                   
                }

                // Go up
                float fInDifference = 2.5f - (((float)this.iCounter) / 35 * (2.5f));
                if (fInDifference < 0.3f) fInDifference = 0.3f;
                if (this.xOwner.xTransform.v2Pos.Y > 250)
                {
                    this.xOwner.xTransform.v2Pos.Y -= fInDifference;
                }

                // Punch rooty punch
                if (this.iCounter >= MathHelper.Max(80 - SoG.Program.game._Enemy_GetDifficultyModifier() * 5, 55))
                {
                    if (SoG.CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // MEGACLAMP - Fix up any desyncs immediately before launching
                        if (!this.bIsRightHand && this.xOwner.xTransform.v2Pos.X > 400)
                        {
                            this.xHead.HandIsPissed(2);
                        }
                        else if (this.bIsRightHand && this.xOwner.xTransform.v2Pos.X < 250)
                        {
                            this.xHead.HandIsPissed(2);
                        }
                    }

                    this.enCurrentAction = GundamHandAction.InHit;
                    // Sets the punch speed of 10 px per frame that InHit uses to drop the hand.
                    this.SetPunchSpeedAndAttackPhase();
                }
            }
            else if (this.enCurrentAction == GundamHandAction.InHit)
            {
                // Falls 10 px per frame, leaving a ghost image each frame, until it passes Y 380.
                this.xOwner.xTransform.v2Pos.Y += this.fLocalMoveSpeed;

                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xOwner.xTransform.v2Pos, this.xOwner.xRenderComponent));

                if (this.xOwner.xTransform.v2Pos.Y > 380)
                {
                    // Clamped at the floor line before EndPunch, so the hit effect appears exactly
                    // at Y 380.
                    this.xOwner.xTransform.v2Pos.Y = 380;
                    this.EndPunch();

                    Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamPunch_HitEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }
            }
            else if (this.enCurrentAction == GundamHandAction.HasHit)
            {
                // For the first 25 frames, debris falls in a band from 125 px left to 124 px right
                // of the hand and from Y 100 to 174: a mini rock every 2nd frame and a small rock
                // every 12th.
                if (this.iCounter < 25)
                {
                    if (this.iCounter % 2 == 0)
                    {
                        Vector2 v2 = new Vector2(this.xOwner.xTransform.v2Pos.X - 125 + Program.game.randomInVisual.Next(250), 100 + Program.game.randomInVisual.Next(75));
                        _Effect_MovingAnimated xE = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockMini, new Vector2(0, 3 + (float)SoG.CAS.RandomInVisual.NextDouble() * 1), 55, 15, 1, RenderMaster.SubRenderLayer.Unregistered));
                        xE.SetFadeIn(15);
                    }
                    if (this.iCounter % 12 == 0)
                    {
                        Vector2 v2 = new Vector2(this.xOwner.xTransform.v2Pos.X - 125 + Program.game.randomInVisual.Next(250), 100 + Program.game.randomInVisual.Next(75));
                        _Effect_MovingAnimated xE = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockSmall, new Vector2(0, 3 + (float)SoG.CAS.RandomInVisual.NextDouble() * 1), 55, 15, 1, RenderMaster.SubRenderLayer.Unregistered));
                        xE.SetFadeIn(20);
                    }
                }

                // After 60 − 5 × modifier frames, for example 50 at modifier 2, the hand heads
                // back at chill speed.
                if (this.iCounter > 60 - SoG.Program.game._Enemy_GetDifficultyModifier() * 5)
                {
                    // The return animation 4/5 is applied only when the current animation id is 2
                    // or more.
                    if (this.xOwner.xRenderComponent.iActiveAnimation >= 2)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + this.HandAnimAdd), Animation.CancelOptions.IgnoreIfPlaying);
                    }

                    Vector2 v2Dir = Vector2.Normalize(this.v2StartPos - this.xOwner.xTransform.v2Pos);
                    this.xOwner.xTransform.v2Pos += v2Dir * this.fLocalMoveSpeed;

                    // Snaps onto v2StartPos once within one step, which keeps IsReadyForSmash's
                    // exact comparison reachable, and then waits 600 frames.
                    if (Vector2.Distance(xOwner.xTransform.v2Pos, v2StartPos) < this.fLocalMoveSpeed)
                    {
                        this.xOwner.xTransform.v2Pos = this.v2StartPos;
                        this.iNextHardUpdate = 600;
                        this.enCurrentAction = GundamHandAction.Chillin;
                    }
                }
            }
            else if (this.enCurrentAction == GundamHandAction.PerfectGuarded)
            {
                // For 20 frames the hand is pushed up by 10 × (1 − counter / 20): 10 px on frame 0
                // and 5 px on frame 10, about 105 px in all.
                if (this.iCounter < 20)
                {
                    // Knock directly back
                    this.xOwner.xTransform.v2Pos.Y -= (10) * (1 - ((float)(this.iCounter) / 20));
                }

                if (this.iCounter == 60)
                {
                    // The counter is not reset here, so HasHit starts at 61. That is past its
                    // 25-frame debris window and past the return threshold of at most 60, so the
                    // hand begins returning at once.
                    this.enCurrentAction = GundamHandAction.HasHit;
                }
            }
            else if (this.enCurrentAction == GundamHandAction.Smash_Prepare)
            {
                if (this.bIsRightHand)
                {
                    // Each hand slides toward the middle, right to X 387 and left to X 252, at 0.7
                    // + 0.1 × difficulty px per frame.
                    if (this.xOwner.xTransform.v2Pos.X > 387)
                    {
                        this.xOwner.xTransform.v2Pos.X -= (.7f + .1f * SoG.CAS.DifficultySetting);
                    }

                    // Counter 1 is the first frame of the state, because it was reset to 0 and
                    // then incremented.
                    if (this.iCounter == 1)
                    {
                        SoG.Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_Smash");
                    }
                }
                else
                {
                    if (this.xOwner.xTransform.v2Pos.X < 252)
                    {
                        this.xOwner.xTransform.v2Pos.X += (.7f + .1f * SoG.CAS.DifficultySetting);
                    }
                }

                if (this.xOwner.xTransform.v2Pos.Y <= 200)
                {
                    // Once high enough, the host slams after 60 − 5 × modifier frames, or at once
                    // if the head is dead. Each hand decides this on its own, and each sends
                    // instruction 2 for itself.
                    if (SoG.CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && (this.iCounter >= 60 - SoG.Program.game._Enemy_GetDifficultyModifier() * 5 ||  this.xHead.xOwner.xBaseStats.iHP <= 0))
                    {
                        this.enCurrentAction = GundamHandAction.Smash_Slam;
                        this.iCounter = 0;

                        if (this.xHead.xOwner.xBaseStats.iHP > 0) this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.HandAnimAdd + 8), Animation.CancelOptions.IgnoreIfPlaying);
                        else this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.HandAnimAdd + 20), Animation.CancelOptions.IgnoreIfPlaying);

                        if (this.bIsRightHand)
                        {
                            this.xHead.BashDown();
                        }

                        this.SendClientInstruction(2);
                    }
                }
                else
                {
                    // Rise speed 5 − counter / 7.75, clamped to 0.1: frame 31 rises 1 px, and from
                    // frame 38 on only 0.1 px.
                    float fInDifference = 5 - (iCounter / 15.5f * (2));
                    if (fInDifference < 0.1f) fInDifference = 0.1f;
                    this.xOwner.xTransform.v2Pos.Y -= fInDifference;
                }
            }
            else if (this.enCurrentAction == GundamHandAction.Smash_Slam)
            {
                // The hand drops 16 px per frame and is clamped at ground line fStopHandAtY.
                if (this.xOwner.xTransform.v2Pos.Y < this.fStopHandAtY)
                {
                    this.xOwner.xTransform.v2Pos.Y += 16;
                    if (this.xOwner.xTransform.v2Pos.Y > this.fStopHandAtY)
                    {
                        this.xOwner.xTransform.v2Pos.Y = this.fStopHandAtY;
                    }
                }
            }
            else if (this.enCurrentAction == GundamHandAction.Smash_GroundIdle)
            {
                // The slam phase is released on the host 5 frames after landing, so it can only
                // hurt during those first frames on the ground.
                if (this.iCounter == 5 && SoG.Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client && this.xSlamAP != null)
                {
                    this.xSlamAP.UnregisterCurrent();
                    this.xSlamAP = null;
                }

                // For 60 frames, debris falls across X 140 to 499 at the same rates as after a
                // punch.
                if (iCounter < 60)
                {
                    if (this.iCounter % 2 == 0)
                    {
                        Vector2 v2 = new Vector2(140 + Program.game.randomInVisual.Next(360), 100 + Program.game.randomInVisual.Next(75));
                        _Effect_MovingAnimated xE = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockMini, new Vector2(0, 3 + (float)SoG.CAS.RandomInVisual.NextDouble() * 1), 55, 15, 1, RenderMaster.SubRenderLayer.Unregistered));
                        xE.SetFadeIn(15);
                    }
                    if (this.iCounter % 12 == 0)
                    {
                        Vector2 v2 = new Vector2(140 + Program.game.randomInVisual.Next(360), 100 + Program.game.randomInVisual.Next(75));
                        _Effect_MovingAnimated xE = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockSmall, new Vector2(0, 3 + (float)SoG.CAS.RandomInVisual.NextDouble() * 1), 55, 15, 1, RenderMaster.SubRenderLayer.Unregistered));
                        xE.SetFadeIn(20);
                    }
                }

                // With the head dead, animations 24/25 and 22/23 alternate at counters 79, 83, 87,
                // 91, 93, 95, 97 and 99, with gaps shrinking from 4 to 2, and the final animation
                // 26/27 plays at 100.
                if (this.xHead.xOwner.xBaseStats.iHP <= 0)
                {
                    int iMod = 55;

                    if (iCounter == iMod + 24 || iCounter == iMod + 32 || iCounter == iMod + 38 || iCounter == iMod + 42)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(24 + this.HandAnimAdd), Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    if (iCounter == iMod + 28 || iCounter == iMod + 36 || iCounter == iMod + 40 || iCounter == iMod + 44)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(22 + this.HandAnimAdd), Animation.CancelOptions.IgnoreIfPlaying);
                    }

                    if (iCounter == iMod + 45)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(26 + this.HandAnimAdd), Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
            }
            else if (this.enCurrentAction == GundamHandAction.Smash_GroundShake)
            {
                // Ramps the shake animation by 0.8% per frame while it is playing, and stops once
                // the warp reaches 2.
                if (this.xOwner.xRenderComponent.iActiveAnimation == (ushort)(10 + this.HandAnimAdd) && this.xOwner.xRenderComponent.fAnimationTimeWarp < 2)
                {
                    this.xOwner.xRenderComponent.fAnimationTimeWarp *= 1.008f;
                }
            }
            else if (this.enCurrentAction == GundamHandAction.Smash_Lift)
            {
                // For the first 3 rendered frames of lift animation 12/13 this returns from
                // OnUpdate entirely, so the hand waits and no target search runs.
                if ( this.xOwner.xRenderComponent.iActiveAnimation == 12 || this.xOwner.xRenderComponent.iActiveAnimation == 13)
                {
                    if (this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame < 3) return;
                }

                // Lift speed 5 − counter / 7.5, or 4 − counter / 18 with the head dead, clamped to
                // 0.1. At counter 15 these give 3 and about 3.17.
                float fInDifference = 5 - (iCounter / 15f * (2));
                if (xHead.xOwner.xBaseStats.iHP <= 0)
                {
                    fInDifference = 4 - (iCounter / 18f);
                }
                if (fInDifference < 0.1f) fInDifference = 0.1f;

                if (this.bIsRightHand)
                {
                    // Lift target is (430,250) for the right hand and (210,250) for the left, 150
                    // px higher when the head is dead. The hand snaps onto it within one step so
                    // it stops exactly there.
                    Vector2 v2End = new Vector2(430, 250);
                    if (xHead.xOwner.xBaseStats.iHP <= 0)
                    {
                        v2End.Y -= 150;
                    }
   
                    if (v2End != this.xOwner.xTransform.v2Pos)
                    {
                        if (Vector2.Distance(v2End, this.xOwner.xTransform.v2Pos) < fInDifference)
                        {
                            this.xOwner.xTransform.v2Pos = v2End;
                        }
                        else
                        {
                            Vector2 v2 = Vector2.Normalize(v2End - this.xOwner.xTransform.v2Pos);
                            this.xOwner.xTransform.v2Pos += v2 * fInDifference;
                        }
                    }

                }
                else
                {
                    Vector2 v2End = new Vector2(210, 250);
                    if (xHead.xOwner.xBaseStats.iHP <= 0)
                    {
                        v2End.Y -= 150;
                    }
   
                    if (v2End != this.xOwner.xTransform.v2Pos)
                    {
                        if (Vector2.Distance(v2End, this.xOwner.xTransform.v2Pos) < fInDifference)
                        {
                            this.xOwner.xTransform.v2Pos = v2End;
                        }
                        else
                        {
                            Vector2 v2 = Vector2.Normalize(v2End - this.xOwner.xTransform.v2Pos);
                            this.xOwner.xTransform.v2Pos += v2 * fInDifference;
                        }
                    }
                }
            }
            else if (this.enCurrentAction == GundamHandAction.Smash_End || this.enCurrentAction == GundamHandAction.ReturnToStartPos)
            {
                // Returns toward v2StartPos at whatever speed is set, which is aim speed after
                // EndSmash. On arrival it rests, with chill speed, a 600-frame wait and virtual
                // height -100.
                Vector2 v2ToEnd = Vector2.Normalize(v2StartPos - this.xOwner.xTransform.v2Pos);
                this.xOwner.xTransform.v2Pos += v2ToEnd * this.fLocalMoveSpeed;

                if (Vector2.Distance(xOwner.xTransform.v2Pos, v2StartPos) < this.fLocalMoveSpeed)
                {
                    this.xOwner.xTransform.v2Pos = this.v2StartPos;
                    this.iNextHardUpdate = 600;
                    this.enCurrentAction = GundamHandAction.Chillin;
                    this.SetChillSpeed();
                    this.xOwner.xRenderComponent.fVirtualHeight = -100;
                }

            }

            // A new target is searched for only by the host, at rest, with the timer run out, and
            // while the hand is alive and below full HP. An undamaged hand therefore never starts
            // a punch.
            if (this.xOwner.xBaseStats.iHP > 0 && this.xOwner.xBaseStats.iHP < this.xOwner.xBaseStats.iMaxHP && this.iNextHardUpdate <= 0 && this.enCurrentAction == GundamHandAction.Chillin && SoG.CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Get the current ideal target
                Rectangle recTarArea;

                if (this.bIsRightHand)
                {
                    // Rectangle contains is inclusive at the top-left and exclusive at the far
                    // edges, so the right hand covers X 357 to 630 and the left X 11 to 282, both
                    // for Y 287 to 400.
                    recTarArea = new Rectangle(357, 287, 274, 114);
                }
                else
                {
                    recTarArea = new Rectangle(11, 287, 272, 114);
                }

                List<WorldActor> lValidTargets = Program.game._Enemy_GetTargetList(this, true);

                bool bHasTargetFound = false;
                // Cleared first so that finding no player leaves no stale lock for the message
                // below.
                xPlayerLockedOnto = null;

                foreach (WorldActor xTarget in lValidTargets)
                {
                    // The first listed target inside the rectangle is locked on and the search
                    // stops.
                    if (recTarArea.Contains(Utility.Vector2ToPoint(xTarget.xTransform.v2Pos)))
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(2 + this.HandAnimAdd), Animation.CancelOptions.IgnoreIfPlaying);

                        this.xPlayerLockedOnto = xTarget;
                        this.enCurrentAction = GundamHandAction.PreparingHit;
                        this.iCounter = 0;
                        this.SetAimSpeed();

                        bHasTargetFound = true;
                        break;
                    }
                }

                { 
                    OutMessage om;
                    // Only a server sends the result. The message is purpose byte 0, then type 0
                    // for no target (with a 120-frame wait) or type 1 followed by the actor,
                    // matching OnAdvancedNetworkMessage.
                    if (SoG.CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {

                        om = CreateMessage(false);
                        om.Write((byte)0);
                        if (this.xPlayerLockedOnto == null)
                        {
                            this.iNextHardUpdate = 120;
                            om.Write((byte)0);
                        }
                        else if (bHasTargetFound)
                        {
                            om.Write((byte)1);

                            Program.game._EntityMaster_WriteActor(om, this.xPlayerLockedOnto);
                        }
                        else
                        {
                            om.Write((byte)10);
                        }

                        SendMessage(om);
                    }
                }
            }

            // END OF BEHAVIOUR STATE MACHINE

        }
    }
}

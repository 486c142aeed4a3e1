/*
 * Runs a twilight-only boar enemy that walks at a target for a short-range attack, or winds up and
 * charges in a straight line with its own hitboxes. OnUpdate holds the decision logic.
 * SendClientInstruction messages let clients mirror it through InstructionsFromServer and
 * OnClientUpdate. The iNextHardUpdate countdown is shared by most states: when it reaches zero,
 * OnUpdate re-checks the target and picks the next action. A charge starts from an animation event
 * handled in OnAnimationCallback, arms two attack phases after 30 units of travel and ends after
 * 350 units, on a bounce-back or when the charge hits its locked target.
 */
using System;
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;

namespace Behaviours
{
    public class TwilightBoarAI : EnemyBehaviour
    {
        /// <summary>
        /// Each value is sent as a byte by SendClientInstruction and compared in
        /// InstructionsFromServer, so a member's byte is its position in this list, counting from
        /// 0.
        /// </summary>
        public enum InstructionIDs : byte
        {
            Die,
            EmitStop,
            InitiateCharge,
            InstantStop,
            UpdateAnimationSync,
            UpdateMovementSpeed,
            UpdatePositionAndBounceBack
        }

        /// <summary>
        /// OnUpdate and OnClientUpdate branch on this every frame. In OnUpdate, any state without
        /// its own branch, except Chillin, moves along v2RandMoveDir whenever the current animation
        /// is move-cancellable.
        /// </summary>
        public enum BoarAction
        {
            Chillin,
            Walkin,
            GoingForNormalAttack,
            ChargeUp,
            ChargeRun,
            ChargeStop,
            Dizzy
        }

        /// <summary>
        /// Frame counter used only to emit an ambient particle every 20th OnUpdate.
        /// </summary>
        int iCounter;
        /// <summary>
        /// Decision countdown: OnUpdate decrements it and re-plans once it is at or below zero, and
        /// OnClientUpdate also uses it as the client-side Dizzy timer.
        /// </summary>
        int iNextHardUpdate;

        /// <summary>
        /// False until the first OnUpdate seeds iNextHardUpdate with a random 30 to 89 frames.
        /// </summary>
        bool bInited;

        /// <summary>
        /// Units travelled in the current charge. Hitboxes arm above 30 and the charge stops above
        /// 350. A hit on the target raises it to 250, which leaves 100 units, about 34 frames at
        /// speed 3.
        /// </summary>
        float fDistanceTraveledInCharge;

        /// <summary>
        /// Set by Kill. It makes Kill run once and makes OnUpdate return immediately afterwards.
        /// </summary>
        bool bGonnaDie;

        /// <summary>
        /// Movement direction, multiplied by fMovementSpeed each frame. It is unit length at charge
        /// start, then decays by 0.9 per frame while stopping and is reversed and scaled to 0.8 by
        /// BounceBack.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// Charge hitboxes: xChargeAP hits players, neutrals and dynamic environment, and
        /// xChargeAP_Enemy hits enemies. They are created and cleared together, and several methods
        /// dereference xChargeAP_Enemy whenever xChargeAP is non-null.
        /// </summary>
        AttackPhase xChargeAP;
        AttackPhase xChargeAP_Enemy;

        public BoarAction enCurrentAction;

        /// <summary>
        /// Extra distance a client still has to add to its charge so it can catch up with the host,
        /// paid out 15% of the remainder per frame in OnClientUpdate.
        /// </summary>
        float fClientPingCompensate;
        /// <summary>
        /// Radius for picking a target and distance at which a walk-in attack gives up. It is 200
        /// by default and 600 in RogueLike, and becomes 500 after any hit on the boar.
        /// </summary>
        public float fFurthestAllowedDistance = 200;

        public TwilightBoarAI(Enemy xEnemy) : base()
        {
            xOwner = xEnemy;
            bUsesSmartTracking = true;

            // Larger acquisition radius in RogueLike mode.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fFurthestAllowedDistance = 600;
            }
        }

        /// <summary>
        /// Called when the boar's attack connects; xBaseStats belongs to the victim. BounceBack
        /// clears xChargeAP, so after a perfect-guard bounce the charge-shortening block below is
        /// skipped.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
            {
                if (Program.GetTheGame().bEffectsOn)
                {
                    IEffect xEff = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    // Adds the boar's virtual height so the spark is drawn at the boar's height,
                    // and attaches the effect to the victim's transform so it follows the victim.
                    xEff.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xEff.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEff.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
            else
            {
                if (xBaseStats.PerfectGuardDeflectionActive)
                {
                    if (xChargeAP != null)
                    {
                        BounceBack();
                    }
                }
            }

            // Only a hit on the locked target shortens the charge. Other victims are run through.
            if (xChargeAP != null && ReferenceEquals(xBaseStats.xOwner, xPlayerLockedOnto))
            {
                // Only raises the distance: a charge already past 250 keeps its value, while one
                // at 120 jumps to 250, leaving 100 units before the 350 stop.
                if (fDistanceTraveledInCharge < 250)
                {
                    fDistanceTraveledInCharge = 250;
                }

                SendClientInstruction((byte)InstructionIDs.EmitStop);
            }
        }

        /// <summary>
        /// Any hit fixes the acquisition radius at 500, which in RogueLike lowers it from 600. A
        /// hit while the active animation is in the 28 to 31 range also cancels the charge hitboxes
        /// and idles the boar.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            fFurthestAllowedDistance = 500;

            if (xChargeAP != null)
            {
                if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 28, 31))
                {
                    // Both phases are unregistered without a null check on xChargeAP_Enemy, which
                    // relies on the two being set together.
                    xChargeAP.UnregisterCurrent();
                    xChargeAP = null;

                    xChargeAP_Enemy.UnregisterCurrent();
                    xChargeAP_Enemy = null;

                    enCurrentAction = BoarAction.Chillin;
                }
            }
        }

        /// <summary>
        /// Client side of the protocol. Parameter layouts match what the host passes to
        /// SendClientInstruction.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == (byte)InstructionIDs.UpdateMovementSpeed)
            {
                // afParams[0] is the speed passed to ChangeSpeed on the host.
                xOwner.xBaseStats.fMovementSpeed = afParams[0];
            }
            else if (byInstructionID == (byte)InstructionIDs.UpdateAnimationSync)
            {
               
            }
            else if (byInstructionID == (byte)InstructionIDs.Die)
            {
                // Kill ignores a second call, so a repeated Die message is harmless.
                Kill();
            }
            else if (byInstructionID == (byte)InstructionIDs.InitiateCharge)
            {
                // Local simulation drives animation and position during the charge. Syncing comes
                // back on in OnClientUpdate when the stop decays out or the Dizzy timer ends.
                xOwner.bSyncAnimationWithServer = false;
                xOwner.bSyncNetworkPosition = false;

                // Layout is direction X, direction Y, start X, start Y, the same order the host
                // sends from OnAnimationCallback.
                v2RandMoveDir = new Vector2(afParams[0], afParams[1]);
                xOwner.xTransform.SetBoth(new Vector2(afParams[2], afParams[3]));
                fDistanceTraveledInCharge = 0;
                enCurrentAction = BoarAction.ChargeRun;
                // This speed formula matches the host's, so both sides charge at the same speed.
                // ChangeSpeed sends UpdateMovementSpeed as well.
                ChangeSpeed(3 + Program.GetTheGame()._Enemy_GetDifficultyModifier() * 0.5f);
                fDistanceTraveledInCharge = 0;
                // Same charge knockback resistance as the host. StopFromDistance drops it to 2.
                xOwner.xBaseStats.iKnockbackResistance = 5;

                // Speed times 70% of the client's frame delay. For example, at speed 3 with a
                // delay of 10 frames it is 21 units, of which OnClientUpdate adds 3.15 on the
                // first frame and 15% of what is left on each later frame.
                fClientPingCompensate = xOwner.xBaseStats.fMovementSpeed * (CAS.ClientDelayInFrames * 0.7f);

                // Same +40 charge animation offset the host uses when starting the charge.
                xOwner.xRenderComponent.SwitchAnimation((ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + 40), Animation.CancelOptions.IgnoreIfPlaying);
            }
            else if (byInstructionID == (byte)InstructionIDs.UpdatePositionAndBounceBack)
            {
                // A bounce that arrives after the client has already left ChargeRun is ignored.
                if (enCurrentAction == BoarAction.ChargeRun)
                {
                    // Snaps to the host's position at the moment of the bounce before reversing,
                    // so both sides drift back from the same point.
                    xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                    BounceBack();
                }
            }
            else if (byInstructionID == (byte)InstructionIDs.EmitStop)
            {
                // Mirrors the host's shortening in OnAttackHit on the client's own distance
                // counter.
                if (fDistanceTraveledInCharge < 250)
                {
                    fDistanceTraveledInCharge = 250;
                }
            }
            else if (byInstructionID == (byte)InstructionIDs.InstantStop)
            {
                // Skips the call when already stopping or idle, so the stop animation and hitbox
                // clearing are not repeated.
                if (enCurrentAction != BoarAction.ChargeStop && enCurrentAction != BoarAction.Chillin)
                {
                    StopFromDistance();
                }
            }
        }

        /// <summary>
        /// Host-only handler for animation events. The event's first value selects the action: 0
        /// launches the charge after the wind-up, and 1 zeroes the movement direction.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                // Target lost during the wind-up, so the boar returns to its idle animation
                // instead of charging.
                if (xPlayerLockedOnto == null)
                {
                    xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
                    enCurrentAction = BoarAction.Chillin;
                    return;
                }

                Vector2 v2Dir = Vector2.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);

                enCurrentAction = BoarAction.ChargeRun;
                v2RandMoveDir = v2Dir;
                ChangeSpeed(3 + Program.GetTheGame()._Enemy_GetDifficultyModifier() * 0.5f);
                fDistanceTraveledInCharge = 0;
                xOwner.xBaseStats.iKnockbackResistance = 5;

                // Sends direction and start position so that clients start the charge from the
                // same point.
                SendClientInstruction((byte)InstructionIDs.InitiateCharge, new float[] { v2RandMoveDir.X, v2RandMoveDir.Y, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y });
                xOwner.xRenderComponent.SwitchAnimation((ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2Dir) + 40), Animation.CancelOptions.IgnoreIfPlaying);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                v2RandMoveDir = Vector2.Zero;
            }
        }

        /// <summary>
        /// Picks the nearest PlayerEntity in twilight mode that is closer than
        /// fFurthestAllowedDistance and shares a collider layer with the boar. Ties keep the first
        /// one found because the comparison is strict. If none qualifies, xPlayerLockedOnto becomes
        /// null.
        /// </summary>
        public void CheckForNewTarget()
        {
            Game1 game = Program.GetTheGame();
            Rectangle recLevelBounds = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;

            // Starting bound for the nearest-distance search; any qualifying candidate is already
            // closer than fFurthestAllowedDistance.
            float fLowestDist = 50000;
            WorldActor xBestTarget = null;
            List<WorldActor> lxAllPossibleTargets = game._Enemy_GetTargetList(this, true);
            foreach (WorldActor xTargetObj in lxAllPossibleTargets)
            {
                if (xTargetObj is PlayerEntity)
                {
                    if ((xTargetObj as PlayerEntity).bInTwilightMode)
                    {
                        float fCurrentDist = Vector2.Distance(xTargetObj.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                        if (fCurrentDist < fFurthestAllowedDistance)
                        {
                            if (fCurrentDist < fLowestDist)
                            {
                                if (Utility.BitLayerOverlap(xTargetObj.xCollisionComponent.ibitCurrentColliderLayer, xOwner.xCollisionComponent.ibitCurrentColliderLayer))
                                {
                                    xBestTarget = xTargetObj;
                                    fLowestDist = fCurrentDist;
                                }
                            }
                        }
                    }
                }
            }

            xPlayerLockedOnto = xBestTarget;
        }

        /// <summary>
        /// Sets the speed locally and broadcasts it, so host and clients move at the same rate.
        /// </summary>
        public void ChangeSpeed(float fSpeed)
        {
            xOwner.xBaseStats.fMovementSpeed = fSpeed;
            SendClientInstruction((byte)InstructionIDs.UpdateMovementSpeed, new float[] { fSpeed });
        }

        /// <summary>
        /// Ends a charge. The boar enters ChargeStop, plays the +8 animation, drops both hitboxes,
        /// lowers knockback resistance to 2 and waits 60 frames before the next decision.
        /// v2RandMoveDir keeps its value and decays by 0.9 per frame, so a unit vector falls below
        /// 0.1 after 22 frames and the boar idles.
        /// </summary>
        public void StopFromDistance()
        {
            enCurrentAction = BoarAction.ChargeStop;
            xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 8), Animation.CancelOptions.IgnoreIfPlaying);
            if (xChargeAP != null)
            {
                xChargeAP.UnregisterCurrent();
                xChargeAP = null;
            }
            if (xChargeAP_Enemy != null)
            {                
                xChargeAP_Enemy.UnregisterCurrent();
                xChargeAP_Enemy = null;
            }
            xOwner.xBaseStats.iKnockbackResistance = 2;
            iNextHardUpdate = 60;

            SendClientInstruction((byte)InstructionIDs.InstantStop);
        }

        /// <summary>
        /// Client-side per-frame simulation of the states that turn network syncing off.
        /// </summary>
        public override void OnClientUpdate()
        {
            if (enCurrentAction == BoarAction.ChargeStop)
            {
                // Same 0.9 decay as the host. Once it falls below 0.1, syncing is turned back on
                // so the host's position and animation take over again.
                v2RandMoveDir *= 0.9f;

                if (v2RandMoveDir.Length() < 0.1f)
                {
                    v2RandMoveDir = Vector2.Zero;
                    enCurrentAction = BoarAction.Chillin;

                    xOwner.bSyncAnimationWithServer = true;
                    xOwner.bSyncNetworkPosition = true;
                }
            }
            else if (enCurrentAction == BoarAction.ChargeRun)
            {
                // Same per-frame step as the host, counted toward the 350-unit stop.
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                fDistanceTraveledInCharge += xOwner.xBaseStats.fMovementSpeed;

                if (fClientPingCompensate > 0)
                {
                    // Pays out 15% of the remaining compensation each frame, so the catch-up
                    // shrinks geometrically instead of jumping.
                    float fCompensate = fClientPingCompensate * 0.15f;

                    xOwner.xTransform.v2Pos += v2RandMoveDir * fCompensate;
                    fDistanceTraveledInCharge += fCompensate;
                    fClientPingCompensate -= fCompensate;
                }

                if (true)
                {
                    // Dust puff 10 units behind the boar along its heading, jittered by -3 to +3
                    // on X and +2 to +8 on Y.
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos - v2RandMoveDir * 10 + new Vector2(-3 + Program.GetTheGame().randomInVisual.Next(7), -3 + Program.GetTheGame().randomInVisual.Next(7) + 5), SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }

                // Uses the client's own count, which includes the compensation and any EmitStop
                // raise, so the client stops near the host's stop point.
                if (fDistanceTraveledInCharge > 350)
                {
                    StopFromDistance();
                }
            }

            // Dizzy on the client lasts for the iNextHardUpdate value set by BounceBack and drifts
            // along the reversed, shortened direction.
            if (enCurrentAction == BoarAction.Dizzy)
            {
                iNextHardUpdate--;

                if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
                {
                    xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                }

                if (iNextHardUpdate <= 0)
                {
                    xOwner.bSyncAnimationWithServer = true;
                    xOwner.bSyncNetworkPosition = true;
                    enCurrentAction = BoarAction.Chillin;
                    // +36 is the recovery animation, the same offset the host uses when Dizzy
                    // ends.
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 36), Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
        }

        /// <summary>
        /// Host-side frame. It emits ambient particles, advances the current state, keeps the
        /// charge hitboxes in step with the state, re-plans when the countdown expires and
        /// publishes the position as the server position.
        /// </summary>
        public override void OnUpdate()
        {
            if (!bInited)
            {
                bInited = true;
                // Next(60) gives 0 to 59, so the first decision comes after 30 to 89 frames.
                iNextHardUpdate = 30 + Program.GetTheGame().randomInLogic.Next(60);
            }

            // A dying boar also stops updating v2ServerPos and counting down.
            if (bGonnaDie)
            {
                return;
            }

            iCounter++;
            iNextHardUpdate--;

            if (iCounter % 20 == 0)
            {
                SortedAnimated xSA = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(-8 + CAS.RandomInVisual.Next(16), -1 * CAS.RandomInVisual.Next(20)), SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_ParticleA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // Particles are partly transparent for a local player who is not in twilight mode.
                if (!CAS.LocalPlayer.xEntity.bInTwilightMode)
                {
                    xSA.xRenderComponent.fAlpha = 0.8f;
                }
            }

            // The decay happens here, and the movement itself comes from the generic
            // move-cancellable branch below, so the boar slides to a halt.
            if (enCurrentAction == BoarAction.ChargeStop)
            {
                v2RandMoveDir *= 0.9f;

                if (v2RandMoveDir.Length() < 0.1f)
                {
                    v2RandMoveDir = Vector2.Zero;
                    enCurrentAction = BoarAction.Chillin;
                }
            }

            if (enCurrentAction == BoarAction.ChargeRun)
            {
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                fDistanceTraveledInCharge += xOwner.xBaseStats.fMovementSpeed;

                // Keeps the countdown from sitting at zero during a charge, which would let the
                // re-planning block below interrupt the run.
                if (iNextHardUpdate <= 0)
                {
                    iNextHardUpdate = 20;
                }


                if (true)
                {
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos - v2RandMoveDir * 10 + new Vector2(-3 + Program.GetTheGame().randomInVisual.Next(7), -3 + Program.GetTheGame().randomInVisual.Next(7) + 5), SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }

                // Hitboxes arm only after 30 units. At speed 3 that is the 11th frame, since 10
                // frames give exactly 30.
                if (fDistanceTraveledInCharge > 30)
                {
                    if (xChargeAP == null)
                    {
                        xChargeAP = new AttackPhase(xOwner);

                        xChargeAP.lenLayers.Add(Collider.ColliderLayers.Players);
                        xChargeAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                        xChargeAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

                        // Collider of radius 16, centred 5 units ahead along the heading.
                        Vector2 v2Offset = v2RandMoveDir * 5;

                        SphereCollider xSpehereColD = new SphereCollider(16, v2Offset, xOwner.xTransform, 10000, xOwner);
                        xChargeAP.lxCurrentColliders.Add(xSpehereColD);
                        xSpehereColD.xAttackPhase = xChargeAP;
                        xSpehereColD.bIsLarge = false;
                        xSpehereColD.bIsFlying = false;

                        xChargeAP.xStats.iBreakingPower = 9;
                        xChargeAP.xStats.fKnockBack = 35;
                        xChargeAP.xStats.v2SideKnockbackOverride = v2RandMoveDir * 0.7f;
                        xChargeAP.xStats.iBaseDamage = 20 + xOwner.xBaseStats.iBaseATK;
                        // A perfect guard is not crushed, which is the case OnAttackHit turns into
                        // a bounce-back.
                        xChargeAP.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                        xChargeAP.xStats.enAttackElement = AttackStats.Element.Neutral;
                        xChargeAP.xStats.enAttackType = AttackStats.Type.Physical;
                        xChargeAP.xStats.bKnockbackShieldRedistribution = false;
                        xChargeAP.xStats.sAttackHandle = "BoarCharge";

                        xChargeAP.xStats.bNonDamaging = xOwner.bNonDamaging;

                        xChargeAP.RegisterCurrent();


                        // Same shape and stats aimed only at enemies, with fDamageModifier 3 so
                        // the charge hits other enemies three times as hard.
                        xChargeAP_Enemy = new AttackPhase(xOwner);
                        xChargeAP_Enemy.lenLayers.Add(Collider.ColliderLayers.Enemies);

                        xSpehereColD = new SphereCollider(16, v2Offset, xOwner.xTransform, 10000, xOwner);
                        xChargeAP_Enemy.lxCurrentColliders.Add(xSpehereColD);
                        xSpehereColD.xAttackPhase = xChargeAP_Enemy;
                        xSpehereColD.bIsLarge = false;
                        xSpehereColD.bIsFlying = false;

                        xChargeAP_Enemy.xStats.iBreakingPower = 9;
                        xChargeAP_Enemy.xStats.fKnockBack = 35;
                        xChargeAP_Enemy.xStats.v2SideKnockbackOverride = v2RandMoveDir * 0.7f;
                        xChargeAP_Enemy.xStats.iBaseDamage = 20 + xOwner.xBaseStats.iBaseATK;
                        xChargeAP_Enemy.xStats.fDamageModifier = 3;
                        xChargeAP_Enemy.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                        xChargeAP_Enemy.xStats.enAttackElement = AttackStats.Element.Neutral;
                        xChargeAP_Enemy.xStats.enAttackType = AttackStats.Type.Physical;
                        xChargeAP_Enemy.xStats.bKnockbackShieldRedistribution = false;
                        xChargeAP_Enemy.xStats.sAttackHandle = "BoarCharge";

                        xChargeAP_Enemy.xStats.bNonDamaging = xOwner.bNonDamaging;

                        xChargeAP_Enemy.RegisterCurrent();
                    }
                }

                if (xChargeAP != null)
                {
                    // Copies the boar's current collider layer onto both hitboxes each frame so
                    // they only hit things on the boar's layer.
                    xChargeAP.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                    xChargeAP_Enemy.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                }

                if (fDistanceTraveledInCharge > 350)
                {
                    StopFromDistance();
                }
            }
            else if (enCurrentAction == BoarAction.GoingForNormalAttack)
            {
                // Walk-in attack, steered only while the current animation allows movement.
                if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
                {
                    if (xPlayerLockedOnto == null)
                    {
                        // Target lost, so the boar goes through the stop animation and waits 60
                        // frames before deciding again.
                        enCurrentAction = BoarAction.ChargeStop;
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 8), Animation.CancelOptions.IgnoreIfPlaying);
                        iNextHardUpdate = 60;
                        return;
                    }

                    byte byNewAnimDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Vector2.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos));
                    // Aims at a point 15 units past the target along the closest animation
                    // direction toward it, not at the target's centre.
                    v2RandMoveDir = Vector2.Normalize(Utility.AnimationDirectionToVector2(byNewAnimDir) * 15 + xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);

                    xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;

                    byte byAnimDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);

                    // +4 is the walking animation. The passed ticks are restored so that turning
                    // does not restart the walk cycle.
                    if (byAnimDir + 4 != xOwner.xRenderComponent.iActiveAnimation)
                    {
                        float fPreviousTime = xOwner.xRenderComponent.fPassedTicks;
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(byAnimDir + 4), Animation.CancelOptions.IgnoreIfPlaying);
                        xOwner.xRenderComponent.fPassedTicks = fPreviousTime;
                    }

                    float fDist = Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                    bool bAttacking = false;
                    // Attacks only within 30 units and when lined up within 9 units on X
                    // (animation 26 if the boar's Y is smaller than the target's, else 24) or on Y
                    // (25 if the boar's X is smaller, else 27).
                    if (fDist <= 30)
                    {
                        if (MathHelper.Distance(xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.xTransform.v2Pos.X) < 9)
                        {
                            if (xOwner.xTransform.v2Pos.Y < xPlayerLockedOnto.xTransform.v2Pos.Y)
                            {
                                Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 26);
                            }
                            else
                            {
                                Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 24);
                            }
                            bAttacking = true;
                        }
                        else if (MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.xTransform.v2Pos.Y) < 9)
                        {
                            if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.xTransform.v2Pos.X)
                            {
                                Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 25);
                            }
                            else
                            {
                                Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 27);
                            }
                            bAttacking = true;
                        }

                        if (bAttacking)
                        {
                            v2RandMoveDir = Vector2.Zero;
                            // Cooldown after the attack: for example, difficulty modifier 2 on an
                            // elite gives 200 - 40 - 100 = 60 frames.
                            iNextHardUpdate = 200 - Program.GetTheGame()._Enemy_GetDifficultyModifier() * 20 - (bIsElite ? 100 : 0);
                            enCurrentAction = BoarAction.Chillin;
                        }
                    }
                    else if (fDist > fFurthestAllowedDistance)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(8 + xOwner.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                        enCurrentAction = BoarAction.Chillin;
                        iNextHardUpdate = 140;
                        v2RandMoveDir = Vector2.Zero;
                        xPlayerLockedOnto = null;
                    }
                }
            }
            else if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                if (enCurrentAction != BoarAction.Chillin)
                {
                    xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                }
            }

            // Removes the hitboxes whenever the state is no longer ChargeRun, which catches any
            // path that leaves the charge without clearing them.
            if (enCurrentAction != BoarAction.ChargeRun)
            {
                if (xChargeAP != null)
                {
                    xChargeAP.UnregisterCurrent();
                    xChargeAP = null;

                    if (xChargeAP_Enemy != null)
                    {
                        xChargeAP_Enemy.UnregisterCurrent();
                        xChargeAP_Enemy = null;
                    }
                }
            }

            if (iNextHardUpdate <= 0)
            {
                bool bGetNewTarget = false;
                if (xPlayerLockedOnto == null)
                {
                    bGetNewTarget = true;
                }
                else if (Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos) > 130 || !(xPlayerLockedOnto as PlayerEntity).bInTwilightMode)
                {
                    bGetNewTarget = true;
                }

                if (bGetNewTarget)
                {
                    CheckForNewTarget();
                }

                // Ends Dizzy on the host. Math.Min caps the next wait at 60: difficulty 0 on a
                // non-elite gives min(130, 60) = 60, and difficulty 3 on an elite gives 130 - 30 -
                // 60 = 40.
                if (enCurrentAction == BoarAction.Dizzy)
                {
                    xOwner.xBaseStats.iKnockbackResistance = 2;
                    enCurrentAction = BoarAction.Chillin;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 36), Animation.CancelOptions.IgnoreIfPlaying);
                    iNextHardUpdate = Math.Min(130 - Program.GetTheGame()._Enemy_GetDifficultyModifier() * 10 - (bIsElite ? 60 : 0), 60);
                    return;
                }
                else if (xPlayerLockedOnto != null)
                {
                    // A boar already walking in always tries to charge. Otherwise Next(3) == 0
                    // gives a one-in-three chance.
                    if (enCurrentAction == BoarAction.GoingForNormalAttack || Program.GetTheGame().randomInLogic.Next(3) == 0)
                    {
                        // Charges only with a clear line to the target past static geometry.
                        // ChargeUp plays the +12 wind-up, and the run itself starts from the
                        // animation event handled in OnAnimationCallback.
                        bool bSomethingInWay = Program.GetTheGame()._CollisionMaster_RayCastVsStatic(xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos, 6, 5, xOwner.xCollisionComponent.ibitCurrentColliderLayer);

                        if (!bSomethingInWay)
                        {
                            enCurrentAction = BoarAction.ChargeUp;
                            byte byNewAnimDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Vector2.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos));
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(byNewAnimDir + 12), Animation.CancelOptions.IgnoreIfPlaying);
                            iNextHardUpdate = 180;
                        }
                        else
                        {
                            // Blocked line, so the boar walks in for a normal attack instead. For
                            // example, difficulty 2 on an elite gives 1.4 + 0.4 + 0.2 = 2.0.
                            ChangeSpeed(1.4f + 0.2f * Program.GetTheGame()._Enemy_GetDifficultyModifier() + (bIsElite ? 0.2f : 0));
                            enCurrentAction = BoarAction.GoingForNormalAttack;
                            iNextHardUpdate = 160;
                        }
                    }
                    else
                    {
                        ChangeSpeed(1.4f + 0.2f * Program.GetTheGame()._Enemy_GetDifficultyModifier() + (bIsElite ? 0.2f : 0));
                        enCurrentAction = BoarAction.GoingForNormalAttack;
                        iNextHardUpdate = 160;
                    }
                }
                else
                {
                    // With no target, only the speed changes. The state is left as it is.
                    ChangeSpeed(1);
                }
            }

            // The host publishes its position as the server position every frame.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Only the host kills the boar and sends Die; clients wait for that instruction.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Kill();
                SendClientInstruction((byte)InstructionIDs.Die);
            }
        }

        /// <summary>
        /// Runs once: it clears both hitboxes, plays the +32 death animation, disables combat
        /// colliders, makes movement colliders ghosts, cancels the owner's attack phase and turns
        /// off syncing so the death plays locally.
        /// </summary>
        public void Kill()
        {
            if (bGonnaDie)
            {
                return;
            }

            if (xChargeAP != null)
            {
                xChargeAP.UnregisterCurrent();
                xChargeAP = null;
                xChargeAP_Enemy.UnregisterCurrent();
                xChargeAP_Enemy = null;
            }

            Program.GetTheGame().xSoundSystem.PlayCue("Boar_Dead", xOwner, true, false);
            xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 32), Animation.CancelOptions.IgnoreIfPlaying);
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

            xOwner.xAttackPhase.CancelPhase();

            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;

            bGonnaDie = true;
        }

        /// <summary>
        /// Reverses the heading at 80% strength and makes the boar Dizzy. The duration is 240 - 30
        /// × difficulty, minus 100 for elites, floored at 100: difficulty 2 on a non-elite gives
        /// 180, and difficulty 3 on an elite gives 50, raised to 100.
        /// </summary>
        public void BounceBack()
        {
            v2RandMoveDir = new Vector2(-v2RandMoveDir.X, -v2RandMoveDir.Y) * 0.8f;
            iNextHardUpdate = 240 - 30 * Program.GetTheGame()._Enemy_GetDifficultyModifier() - (bIsElite ? 100 : 0);

            if (iNextHardUpdate < 100)
            {
                iNextHardUpdate = 100;
            }

            enCurrentAction = BoarAction.Dizzy;
            xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 16), Animation.CancelOptions.IgnoreIfPlaying);
            ChangeSpeed(1f);
            xOwner.xBaseStats.iKnockbackResistance = 8;
            Program.GetTheGame().xCamera.SetShake(35);

            // Sends the position along with the bounce so clients snap to it before reversing.
            SendClientInstruction((byte)InstructionIDs.UpdatePositionAndBounceBack, new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y });

            if (xChargeAP != null)
            {
                xChargeAP.UnregisterCurrent();
                xChargeAP_Enemy.UnregisterCurrent();
            }

            xChargeAP = null;
            xChargeAP_Enemy = null;
        }

        /// <summary>
        /// During a charge, hitting an entity of type EntityShell that lies roughly ahead makes the
        /// boar bounce back.
        /// </summary>
        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            IEntity xOtherEntity = xCollisionData.xOtherEntity;

            if (enCurrentAction != BoarAction.ChargeRun)
            {
                return;
            }

            if (xOtherEntity != null)
            {
                if (xOtherEntity.enEntityType == IEntity.EntityType.EntityShell)
                {
                    float fRad = Utility.Vector2ToRadians(v2RandMoveDir);
                    float fRad2 = Utility.Vector2ToRadians(Vector2.Normalize(xOtherEntity.xTransform.v2Pos - xOwner.xTransform.v2Pos));

                    // Shifting the second angle by 2π when the two angles are more than π apart
                    // handles angles on either side of the wraparound point.
                    if (fRad - fRad2 > MathHelper.Pi)
                    {
                        fRad2 += (float)(2 * Math.PI);
                    }
                    else if (fRad2 - fRad > MathHelper.Pi)
                    {
                        fRad2 -= (float)(2 * Math.PI);
                    }

                    // Accepts a shell within 0.6π (108°) either side of the heading. For example,
                    // a heading of 3.0 and a bearing of -3.0 differ by more than π, so the bearing
                    // becomes about 3.28, and the gap of 0.28 triggers the bounce.
                    if (MathHelper.Distance(fRad, fRad2) < MathHelper.Pi * 0.6f)
                    {
                        BounceBack();
                    }
                }
            }
        }
    }
}

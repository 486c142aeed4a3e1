/*
 * Controls a small eye enemy that is tied to a boss fight. SpawningFromWall lifts it with a
 * negative render offset and turns its colliders off. Animation event 3 then starts
 * Spawning_Falling, and OnUpdate accelerates the fall until the eye lands, bounces and rolls
 * downward as a ghost. A hit sets v2RollRoll through HitAndBounce. Animation event 1 either loops
 * the roll or switches to a slowing animation. The roll then decays in OnUpdate, or event 2 ends
 * it, and the eye rests in Chillin. Separately, iStartCountDownIn and iCountDownToBlow run to
 * iBlowAt and spawn a red explosion. The server mirrors deaths and bounces to clients with
 * instructions 0 and 1, and mirrors action changes with messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Watchers;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Bagmen;

namespace Behaviours
{
    public class MiniEyeRollingAI : EnemyBehaviour
    {
        /// <summary>
        /// Value bundle of a spawn position, a target position and a look direction; the
        /// constructor only copies the three arguments.
        /// </summary>
        public struct Template
        {
            public Vector2 v2SpawnPos;
            public Vector2 v2TargetPos;
            public float fLookDir;
            public Template(Vector2 v2SpawnPos, Vector2 v2TargetPos, float fLookDir)
            {
                this.v2SpawnPos = v2SpawnPos;
                this.v2TargetPos = v2TargetPos;
                this.fLookDir = fLookDir;
            }
        }
        /// <summary>
        /// Starts at 200, becomes 1000 in roguelike mode or after MakeAgressive, and any hit raises
        /// it to at least 500.
        /// </summary>
        public float fAggroDistance = 200;
        private Vector2 v2RandMoveDir = Vector2.Zero;

        //how often exactly has the ai been updated
        public int iCounter;
        /// <summary>
        /// Set once by Kill so a second call does nothing, for example a local death followed by
        /// the server's instruction 0.
        /// </summary>
        public bool bGonnaDie;
        private int iCurrentSpeed;
        public EvilEyePupilRenderComponent rcEye;
        public Vector2 v2JumpOrigin;
        public Vector2 v2JumpTarget;
        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage,
            WaitingForLaser,
            Rolling,
            RollingToInitialPosition,
            Rolling_SlowingDown,
            Spawning,
            Spawning_Falling
        }
        /// <summary>
        /// Zero means the blow countdown is inactive; once it is nonzero it grows by one per active
        /// update until it equals iBlowAt.
        /// </summary>
        public int iCountDownToBlow;
        /// <summary>
        /// Delay in updates before the blow countdown begins; when it goes from 1 to 0,
        /// iCountDownToBlow is set to 1.
        /// </summary>
        public int iStartCountDownIn;
        public EvilEyeAI xBossEye;
        /// <summary>
        /// Updates left before network position sync is switched back on; zero means no pending
        /// re-enable.
        /// </summary>
        public int iSyncPositionIn;
        public Action enCurrentAction;
        /// <summary>
        /// The countdown is set to 1 and incremented in the same update, so with 120 the explosion
        /// fires on the 119th update of the countdown, and the 60-update warning phase starts once
        /// the count passes 60.
        /// </summary>
        public int iBlowAt = 120;
        public float fLookDir = 0;
        public StaticRenderComponent rcShadow;
        public Vector2 v2FinalTarget;
        public string sSubAction = "";
        public int iPrepareForLaunchCountdown;
        public Vector2 v2InitialRollPosition = Vector2.Zero;
        /// <summary>
        /// Displacement added to the position every update; Vector2.Zero means the eye is not
        /// rolling.
        /// </summary>
        public Vector2 v2RollRoll;
        /// <summary>
        /// Upward (negative) speed of the current bounce; zero means the eye is not bouncing.
        /// </summary>
        public float fLastBouncePower;
        public float fCurrentBounceSpeed;
        public StaticRenderComponent rcExplosionIndicator;
        /// <summary>
        /// Scales the initial downward roll that starts on landing.
        /// </summary>
        public float fRollSpeedModifier = 1;
        public MiniEyeRollingAI(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000;
            }
        }
        public void JumpTo(Vector2 v2Pos)
        {
            // Records where the jump starts and ends and resets iCounter, so counting for the
            // Walkin action starts from zero.
            v2JumpOrigin = xOwner.xTransform.v2Pos;
            v2JumpTarget = v2Pos;

            iCounter = 0;
            enCurrentAction = Action.Walkin;
        }
        public override void OnCreation()
        {
            // A circle texture that is scaled and tinted red during the warning phase of the blow
            // countdown; it stays invisible with alpha 0 until then.
            rcExplosionIndicator = new StaticRenderComponent(RenderMaster.txCircleRad150, xOwner.xTransform);
            rcExplosionIndicator.fAlpha = 0;
            Program.game.xRenderMaster.RegisterBelowSorted(rcExplosionIndicator);
            xOwner.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(new int[] { 1 })); // Put to enemy layer


            // The HP bar is hidden and damage is marked ineffective, so hits only knock the eye
            // around.
            xOwner.rcRegularHPRenderComponent.Unregister();
            xOwner.xBaseStats.bDamageIneffective = true;

            // This rectangle is later handed to the explosion watcher as recAppearHere.
            this.recHomeRectangle = new Rectangle(117, 165, 364, 141);

            rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"),
                xOwner.xTransform);
            rcShadow.fAlpha = 0;

            // The shadow image moves to the twilight texture, and the regular texture becomes the
            // force-render null texture, so the shadow is drawn through the twilight path.
            rcShadow.txTwilightRender = rcShadow.txTexture;
            rcShadow.txTexture = RenderMaster.txNullTex_ForceRender;

            Program.game.xRenderMaster.RegisterBelowSorted(rcShadow);
            rcShadow.v2Offset = new Vector2(8, 1);




            // The eye is drawn as part of the owner's chain render list, so it follows the body's
            // render component.
            rcEye = new EvilEyePupilRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/JumpingEyes/Iris"),
                CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/JumpingEyes/Eye"),
                new Vector2(-12, -20), xOwner.xRenderComponent);

            xOwner.xRenderComponent.lxChainRender.Add(rcEye);

            // It is marked registered by hand because it is added to the chain list rather than
            // registered with the render master.
            rcEye.bRegistered = true;
            rcEye.fHalfWidth = 10;
            rcEye.fYBaseOffset = -5;
            rcEye.fYMaxAdjust = 2;
            rcEye.v2IrisOffset = new Vector2(6, 6);
            rcEye.v2EyeCenterOffset = new Vector2(0, -7);



        }
        public void SetLookDir(float fLookDir)
        {
            this.fLookDir = fLookDir;
            // The eye tracks a new transform placed 30 units away in the given direction; that
            // point is captured once and does not move with the body.
            rcEye.xToFollow = new TransformComponent(xOwner.xTransform.v2Pos + Utility.RadiansToVector2(fLookDir) * 30);
        }
        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }
        public void SpawningFromWall(Vector2 v2TargetPosition, float fHeight, float fRollSpeedModifier)
        {
            // The eye is hidden while the body plays animation 100. The height becomes a negative
            // render offset that the falling phase reduces to 0. All colliders stay off until
            // landing.
            rcEye.fAlpha = 0;
            xOwner.xRenderComponent.SwitchAnimation(100);

            // The landing point's Y later decides when the downward roll switches to slowing down.
            v2InitialRollPosition = v2TargetPosition;

            // render relative

            xOwner.xRenderComponent.v2OffsetRenderPos.Y = -fHeight;

            enCurrentAction = Action.Spawning;
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            this.fRollSpeedModifier = fRollSpeedModifier;
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Only a non-client decides the death; clients learn of it through instruction 0.
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2Rand = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);

                float fAmount = xKillingAP.xStats.fDamageModifier;
                if (fAmount > 1.5f)
                {
                    fAmount = 1.5f;
                }

                v2Rand *= fAmount;

                Kill();

                SendClientInstruction(0);
            }


        }
        public void Kill()
        {


            // Returns early when Kill has already run.
            if (bGonnaDie) return;
                // Combat collisions are dropped and movement becomes ghost. The attack is
                // cancelled and network syncing stops, so the eye cannot be hit or be pushed while
                // it is removed.
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
                xOwner.xAttackPhase.CancelPhase();
                xOwner.bSyncAnimationWithServer = false;
                xOwner.bSyncNetworkPosition = false;
                bGonnaDie = true;

                // Only a non-client reports the death to the boss bagman, and only if one exists,
                // through instruction 11.
                if(CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Ghostship_F3_EyeBossBagman bman = Program.game._EntityMaster_GetBagmanOfType<Ghostship_F3_EyeBossBagman>();
                    if (bman != null)
                    {
                        bman.OnInstruction(11);
                    }

                }

            

                xOwner.bToBeDestroyed = true;
                Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(xOwner.xTransform.v2Pos,
                    SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
        }
        /// <summary>
        /// Clears sSubAction, so any sub-action must be assigned after this call, as the network
        /// handler does.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";


        }
        /// <summary>
        /// Server only. Message layout: byte 1, action as int, sub-action string, reset flag.
        /// OnAdvancedNetworkMessage reads these in the same order.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage outmsg = CreateMessage(false);
                outmsg.Write((byte)1); //1 Update action
                outmsg.Write((int)enCurrentAction);
                outmsg.Write(sSubAction);
                outmsg.Write(bResetCounter);

                SendMessage(outmsg);

            }
        }

        public void HitAndBounce()
        {
            rcEye.fAlpha = 0;
            // Direction 0 maps to roll animation 4, 1 to 5, 2 to 6 and anything else to 7.
            // Animation event 1 later adds 4 to reach the slowing versions 8..11.
            byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RollRoll);

            // Landing left the movement collider as ghost, so being hit during the downward roll
            // makes it solid again.
            if (enCurrentAction == Action.RollingToInitialPosition)
            {
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
            }
 
            enCurrentAction = Action.Rolling;
            if (byDir == 0)
            {
                xOwner.xRenderComponent.SwitchAnimation(4);
            }
            else if (byDir == 1)
            {
                xOwner.xRenderComponent.SwitchAnimation(5);
            }
            else if (byDir == 2)
            {
                xOwner.xRenderComponent.SwitchAnimation(6);
            }
            else
            {
                xOwner.xRenderComponent.SwitchAnimation(7);
            }
                // Position sync stays off while rolling and comes back through iSyncPositionIn
                // after the eye stops.
                xOwner.bSyncNetworkPosition = false;
            
        }
        public override void OnRemoval()
        {
            // Only the shadow and the indicator were registered with the render master directly;
            // the eye lives in the owner's chain list.
            if (rcShadow != null)
            {
                rcShadow.Unregister();
            }
            if (rcExplosionIndicator != null)
            {
                rcExplosionIndicator.Unregister();
            }
            
        }
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Only unshielded hits create a spark, and only when effects are enabled.
            if (xAtColData.bShielded == false)
            {
                if (Program.game.bEffectsOn)
                {
                    IEffect xHitEffect = Program.game._EffectMaster_AddEffect(
                        new SortedAnimated(xAtColData.v2PointOfImpact,
                        SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));


                    xHitEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;

                    // The spark follows the struck target's transform and is drawn 10 units above
                    // it.
                    xHitEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xHitEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }

        }
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            fAggroDistance = Math.Max(fAggroDistance, 500);

            // A knockback needs an attacker, non-negative breaking power and an attack handle
            // other than "smash".
            if(xAtPhase != null && xAtPhase.xOwner != null && xAtPhase.xStats.iBreakingPower >=0 && xAtPhase.xStats.sAttackHandle != "smash")
            {

                float fDist = Vector2.Distance(xOwner.xTransform.v2Pos, xAtPhase.xOwner.xTransform.v2Pos);
                float fPowerDampFactor = Math.Max(1 - ((fDist - 10) / 40), 0.33f) * 1.2f;

                // The roll speed per update is 1 + 0.25 × breaking power: power 0 gives 1, and
                // power 2 gives 1.5. It is aimed from the attacker toward the eye.
                fPowerDampFactor = 1 + xAtPhase.xStats.iBreakingPower * 0.25f;

                v2RollRoll = Utility.Normalize(xOwner.xTransform.v2Pos - xAtPhase.xOwner.xTransform.v2Pos) * fPowerDampFactor;
                HitAndBounce();

                // Clients get the eye's position and roll vector so they restart the bounce from
                // the same spot.
                SendClientInstruction(1, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y,
                    v2RollRoll.X, v2RollRoll.Y);

            }
    
        }
        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            int ibits = xCollisionData.colOtherCollider.ibitLayers;
        }


        public override void OnAdvancedNetworkMessage(SoG.InMessage msg)
        {

            // Byte 0 updates the locked-on player, and a null player drops the eye back to
            // Chillin. Byte 1 is an action change written by SendAction.
            byte byAction = msg.ReadByte();
            if (byAction == 0)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
            else if (byAction == 1)
            {
                Action enNewAction = (Action)msg.ReadInt32();
                ChangeAction(enNewAction);
                // Read after ChangeAction because ChangeAction clears sSubAction.
                sSubAction = msg.ReadString();

                bool bResetCounter = msg.ReadBoolean();
                if (bResetCounter)
                {
                    iCounter = 0;
                }
            }

        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Kill();
            }
            else if(byInstructionID == 1)
            { //bounce async pos
                // Snaps to the server's position at the moment of the hit, then rolls with the
                // same vector.
                xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                v2RollRoll = new Vector2(afParams[2], afParams[3]);
                HitAndBounce();
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Animation event values: 1 is a roll loop point, 2 means the slowing animation has
            // finished, and 3 begins the fall after spawning.
            if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                //Flying now

                if (enCurrentAction == Action.Rolling)
                {
                    enCurrentAction = Action.Rolling_SlowingDown;
                    // Adding 4 switches from roll animation 4..7 to the slowing animation 8..11 in
                    // the same direction; for example, 5 becomes 9.
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xRenderComponent.iActiveAnimation + 4));
                }
                else if (enCurrentAction == Action.RollingToInitialPosition)
                {
                    // Y grows in the roll direction (0,1). With a target Y of 200, slowing starts
                    // once Y exceeds 150; before that, the roll animation restarts.
                    if (xOwner.xTransform.v2Pos.Y > v2InitialRollPosition.Y - 50)
                    {
                        enCurrentAction = Action.Rolling_SlowingDown;

                        xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);

                        xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xRenderComponent.iActiveAnimation + 4));
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.iActiveAnimation, Animation.CancelOptions.RestartIfPlaying);
                    }
                }
                else
                {
                    // In any other state, the roll animation restarts so the loop continues.
                    xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.iActiveAnimation, Animation.CancelOptions.RestartIfPlaying);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                // The eye is settled. Rolling stops, position sync returns after 4 updates, and
                // the starting eye angle is taken from which slowing animation 8..11 just played.
                enCurrentAction = Action.Chillin;

                v2RollRoll = Vector2.Zero;

                iSyncPositionIn = 4;

                if (xOwner.xRenderComponent.iActiveAnimation == 8)
                {
                    rcEye.fCurrentLookDir = -MathHelper.PiOver2;
                }
                else if (xOwner.xRenderComponent.iActiveAnimation == 9)
                {
                    rcEye.fCurrentLookDir = 0.6f;
                }
                else if (xOwner.xRenderComponent.iActiveAnimation == 10)
                {
                    rcEye.fCurrentLookDir = MathHelper.PiOver2;
                }
                else
                {
                    rcEye.fCurrentLookDir = MathHelper.Pi - 0.6f;
                }

                // After the eye reappears, it tracks the local player's transform.
                rcEye.xToFollow = CAS.LocalPlayer.xEntity.xTransform;

                rcEye.fAlpha = 1;
                xOwner.xRenderComponent.SwitchAnimation(0);
            }
            else if(xIns.xEvent.afAlterableValues[0] == 3)
            {
                // The fall begins. iCounter is reset because the falling phase uses it as elapsed
                // time to speed up the drop.
                enCurrentAction = Action.Spawning_Falling;
                xOwner.xRenderComponent.SwitchAnimation(6);
                iCounter = 0;

                Dictionary<ushort, Animation> dAnimationList = new Dictionary<ushort, Animation>();

                // Animation 0 plays once, clamped, and at its end triggers animation 1, which
                // plays Appear in reverse.
                dAnimationList[0] = new Animation(0, 0, 
                    CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/JumpingEyes/Popout/Closed"), new Vector2(15, -10), 4, 1, 30, 11, 0,
                    0, 20,
                    Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(
                             new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                             new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)));

                dAnimationList[1] = new Animation(1, 0, 
                    CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/JumpingEyes/Popout/Appear"), new Vector2(15, -4), 4, 2, 30, 22, 0,
                    0, 30);
                dAnimationList[1].bReversePlayback = true;

                SortedAnimated xEff = Program.game._EffectMaster_AddEffect(
                    SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, 0, dAnimationList));

                xEff.xRenderComponent.fVirtualHeight = -100;

                // Vector2 is a struct, so the effect copies the current offset and does not follow
                // the later fall.
                xEff.xRenderComponent.v2OffsetRenderPos = xOwner.xRenderComponent.v2OffsetRenderPos; //MATCH HIM!


            }
        }

        public override void OnClientUpdate()
        {
            //CLIENT SPECIAL
            OnUpdate();
            // Runs extra updates to catch up on network delay. bInCatchUpUpdate stops the nested OnUpdate from
            // recursing back in here.
            if (iClientDelayToCover > 0)
            {
                if (!bInCatchUpUpdate)
                {
                    bInCatchUpUpdate = true;
                    xOwner.xRenderComponent.Update();
                    OnUpdate();
                    // Only one catch-up update runs per client update, so a delay of N takes N
                    // client updates to cover.
                    iClientDelayToCover--;
                    bInCatchUpUpdate = false;
                }
            }
        }
        public override void OnUpdate()
        {


            // Inactive eyes skip everything, including the iCounter increment.
            if (!bActive) return;
            iCounter++;

            if (iSyncPositionIn > 0)
            {
                iSyncPositionIn--;
                if (iSyncPositionIn == 0)
                {
                    xOwner.bSyncNetworkPosition = true;
                }
            }

            // While the sub-action is "Wait", all later logic pauses until iCounter reaches 0; a
            // negative counter acts as a delay.
            if (sSubAction == "Wait")
            {
                if (iCounter >= 0)
                {
                    sSubAction = "";
                }
                else return;
            }

            if (iStartCountDownIn > 0)
            {
                iStartCountDownIn--;
                if (iStartCountDownIn == 0)
                {
                    iCountDownToBlow = 1;
                }
            }


            if (iCountDownToBlow > 0)
            {
                iCountDownToBlow++;

                // 62 updates, or 66 when DifficultySetting is above 0; this value feeds both the
                // indicator scale and the explosion watcher.
                float fGrowInTicks = 62 + ((CAS.DifficultySetting > 0) ? 4 : 0);
                // The tint moves from white to red: at count 60 of 120 it sits halfway.
                xOwner.xRenderComponent.cColor = Color.Lerp(Color.White, Color.Red, (iCountDownToBlow / (float)iBlowAt));
                
                Vector2 v2ScaleSpecial = new Vector2(1f, 0.86f);

                // The warning cue plays once, when the count reaches iBlowAt - 60.
                if(iCountDownToBlow == iBlowAt - 60)
                {
                    Program.game.xSoundSystem.PlayCue("EvilEye_ExplodingEyeIndicator", xOwner.xTransform);
              
                }

                if (iCountDownToBlow > iBlowAt - 60)
                {
                    // iI cycles 1..11 and then 0, so the alpha pulses between 0.2 and 0.475 every
                    // 12 updates.
                    int iI = (iCountDownToBlow - (iBlowAt - 60)) % 12;

                    rcExplosionIndicator.fAlpha = (iI / 12f) * 0.3f + 0.2f;

                
                    // Outside twilight mode, the indicator is dimmed to 35%. Every even count, an
                    // orb particle is moved from normal rendering into the twilight mask list.
                    if (!CAS.LocalPlayer.xEntity.bInTwilightMode)
                    {
                        rcExplosionIndicator.fAlpha *= 0.35f;

                        if (iCountDownToBlow % 2 == 0)
                        {
                            SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(
                                new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(-11 + CAS.RandomInVisual.Next(22), -17 + CAS.RandomInVisual.Next(22)),
                                SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                            xEffect.xRenderComponent.fAlpha = 0.2f;
                            xEffect.xRenderComponent.fScale = 1.4f;
                            xEffect.xRenderComponent.Unregister();
                            Program.game.xEntityMaster.xTwilightControl.lxTwilightMaskRendercomps.Add(xEffect.xRenderComponent);
                        }
                    }

                    rcExplosionIndicator.cColor = Color.Red;
                    // With 62 ticks, 62 × 1.05 / 150 gives a scale of about 0.434 on X and 0.373
                    // on Y after the 0.86 squash.
                    rcExplosionIndicator.v2Scale = new Vector2(0.006666667f * (fGrowInTicks * 1.05f)) * v2ScaleSpecial;

                    
                }
                
                

                if (iCountDownToBlow == iBlowAt)
                {
                    // At iBlowAt, a growing red explosion spawns at the eye's position, restricted
                    // to the home rectangle and to twilight, and the eye is destroyed.
                    GrowingExplosionWatcher xBP = (GrowingExplosionWatcher)Program.game._EntityMaster_AddWatcher(new GrowingExplosionWatcher(
                    xOwner.xTransform.v2Pos, fGrowInTicks, v2ScaleSpecial
                        , 10, 250, SortedAnimated.SortedAnimatedEffects.ExplosionRed,
                    Utility.CreateIntMask(11)), true);

                    xBP.recAppearHere = this.recHomeRectangle;

                    xBP.bOnlyTwilight = true;

                    xOwner.bToBeDestroyed = true;

                    Program.game.xSoundSystem.PlayCue("EvilEye_ExplodingEyeExplosion", xOwner.xTransform);
                }
            }

            // Gravity adds 0.12 per update. Each ground contact keeps 70% of the power only while
            // it is below -1, so a landing power of -2 gives bounces of 2, 1.4 and 0.98 and then
            // stops.
            if (fLastBouncePower != 0)
            {
                xOwner.xRenderComponent.v2OffsetRenderPos.Y += fCurrentBounceSpeed;
                fCurrentBounceSpeed += 0.12f;
                if (xOwner.xRenderComponent.v2OffsetRenderPos.Y >= 0)
                {
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    if (fLastBouncePower < -1)
                    {
                        fLastBouncePower *= 0.7f;
                        fCurrentBounceSpeed = fLastBouncePower;
                    }
                    else
                    {
                        fLastBouncePower = 0;
                    }
                }
            }






            // In Rolling_SlowingDown the roll keeps 95% per update. Starting from length 1, it
            // drops below 0.1 after 45 updates, and then the eye rests with sync due in 5 updates.
            if (v2RollRoll != Vector2.Zero)
            {
                if (enCurrentAction == Action.Rolling_SlowingDown)
                {
                    v2RollRoll *= 0.95f;
                    if (v2RollRoll.Length() < 0.1f)
                    {
                        enCurrentAction = Action.Chillin;
                        v2RollRoll = Vector2.Zero;
                        iSyncPositionIn = 5;

                    }
                }
                xOwner.xTransform.v2Pos += v2RollRoll;
            }

            if (enCurrentAction == Action.Spawning_Falling)
            {
                // The fall speed grows by 1/20 per update, so the drop after n updates is
                // n(n+1)/40; a height of 100 lands on update 63.
                float fFraction = iCounter / 20f;

                xOwner.xRenderComponent.v2OffsetRenderPos.Y += fFraction;

                // The shadow fades in as the eye descends: 0 at an offset of -100, 0.35 at -50,
                // and 0.7 on the ground.
                rcShadow.fAlpha = Math.Max(0, (100 + xOwner.xRenderComponent.v2OffsetRenderPos.Y) / 100f) * 0.7f;

                if (xOwner.xRenderComponent.v2OffsetRenderPos.Y >= 0)
                {
                    Program.game.xSoundSystem.PlayCue("EvilEye_ExplodingEyeBounce", xOwner.xTransform.v2Pos);

                    // Landing starts a bounce using the last fall step as power. The downward roll
                    // then begins, with all colliders on but movement kept ghost until the roll
                    // ends or a hit arrives.
                    fLastBouncePower = -fFraction;
                    fCurrentBounceSpeed = fLastBouncePower;
                    rcShadow.fAlpha = 0.7f;

                    xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    enCurrentAction = Action.RollingToInitialPosition;
                    iCounter = 0;
                    v2RollRoll = new Vector2(0, 1) * fRollSpeedModifier;
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                    xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
                }
            }
        }
    }
}

/*
 * Drives a small hopping eye enemy in an eye boss fight that moves toward v2FinalTarget in
 * 32-frame hops of up to 20 units, then takes part in a chained laser. HitByLaserTarget steps a
 * probe along the eye's look direction and passes the laser on to the first living eye it meets,
 * or stops at static collision. RenderLaser then draws the beam each frame according to
 * iLaserStage and the countdown fields. Death runs through Kill, which the server starts and
 * mirrors to clients as instruction 0. OnCreation must run before SetLookDir, RenderLaser or Kill,
 * because those use the render components it builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Microsoft.Xna.Framework.Content;
using Bagmen;

namespace Behaviours
{
    public class MiniBounceEyeLaserpartyAI : EnemyBehaviour
    {
        
        /// <summary>
        /// Groups a spawn position, a target position and a look angle in radians for setting up
        /// one eye.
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
        /// OnUpdate has per-frame logic only for Walkin (the hop arc) and WaitingForLaser
        /// (particles and laser hits); the other values get no handling there.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage,
            WaitingForLaser

        }
        /// <summary>
        /// Frame counter that OnUpdate increments; it drives hop progress from 0 to 32 and the
        /// two-frame blink in RenderLaser, and JumpTo and network messages reset it.
        /// </summary>
        public int iCounter;
        public bool bGonnaDie;
        /// <summary>
        /// Raised to 1000 in RogueLike mode or by MakeAgressive, and to at least 500 after a hit.
        /// </summary>
        public float fAggroDistance = 200f;
        private int iCurrentSpeed;
        public EvilEyePupilRenderComponent rcEye;
        /// <summary>
        /// Endpoints of the current hop, which OnUpdate interpolates between.
        /// </summary>
        public Vector2 v2JumpOrigin;
        public Vector2 v2JumpTarget;
        public int iCountDownToBlow;
        public EvilEyeAI xBossEye;
        public MiniBounceEyeLaserpartyAI.Action enCurrentAction = Action.Chillin;
        public float fLookDir;
        public StaticRenderComponent rcShadow;
        /// <summary>
        /// Point the chain of hops converges on; hopping stops once the eye is within 1 unit of it.
        /// </summary>
        public Vector2 v2FinalTarget;
        /// <summary>
        /// Set on the first landing, which is when the colliders activate and the eye becomes
        /// targetable.
        /// </summary>
        public bool bDoneFirstJump = false;
        /// <summary>
        /// Set when the laser chain reaches this eye; RenderLaser draws nothing while it is false.
        /// </summary>
        public bool bIsPrimedForLaser = false;
        /// <summary>
        /// True only for the last eye in a chain, whose beam ends at static collision rather than
        /// at another eye.
        /// </summary>
        public bool bThisEyeTargetsEndpoint = false;
        public Vector2 v2LaserEndPoint;
        /// <summary>
        /// Stage 1 draws a three-line aiming beam, stage 2 draws the thick beam, and any other
        /// value draws only the single base line.
        /// </summary>
        public int iLaserStage;
        /// <summary>
        /// Once set above zero, this counter increments on each rendered frame and thins the stage
        /// 2 beam from 12 to 3, then 2, then 1.
        /// </summary>
        public int iLaserFadeOutCounter = 0;
        /// <summary>
        /// Number of rendered frames that still spawn red heart particles along the beam.
        /// </summary>
        public int iPrepareForLaunchCountdown = 0;
        public DelegateRenderComponent delRender;
        private Vector2 v2RandMoveDir = Vector2.Zero;
        public string sSubAction = "";


        public MiniBounceEyeLaserpartyAI(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
            // RogueLike mode starts the eye with the same wide aggro range that MakeAgressive
            // sets.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                this.fAggroDistance = 1000f;
            }
        }
        /// <summary>
        /// Starts a hop from the current position; clearing iCounter makes OnUpdate's progress
        /// start again at 0.
        /// </summary>
        public void JumpTo(Vector2 v2Pos)
        {
            this.v2JumpOrigin = this.xOwner.xTransform.v2Pos;
            this.v2JumpTarget = v2Pos;
            this.iCounter = 0;
            this.enCurrentAction = Action.Walkin;
        }
        
        public override void OnCreation()
        {
            this.rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"), this.xOwner.xTransform);
            this.rcShadow.fAlpha = 0f;
            // The shadow's real texture moves to the twilight slot and the main slot gets the
            // force-render null texture; alpha stays 0 until the first hop sets it to 1.
            this.rcShadow.txTwilightRender = this.rcShadow.txTexture;
            this.rcShadow.txTexture = RenderMaster.txNullTex_ForceRender;
            Program.game.xRenderMaster.RegisterBelowSorted(this.rcShadow);
            this.rcShadow.v2Offset = new Vector2(8, 3);

            this.rcEye = new EvilEyePupilRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/JumpingEyes/Iris"), CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/JumpingEyes/Eye"), new Vector2(-12, -20), this.xOwner.xRenderComponent);
            // The pupil is chained onto the owner's render component so it is drawn along with the
            // body.
            this.xOwner.xRenderComponent.lxChainRender.Add(this.rcEye);
            this.rcEye.bRegistered = true;
            this.rcEye.fHalfWidth = 8f;
            this.rcEye.fYBaseOffset = -5;
            this.rcEye.fYMaxAdjust = 2f;
            this.rcEye.v2IrisOffset = new Vector2(6, 6);
            this.rcEye.v2EyeCenterOffset = new Vector2(0, -7);
            this.rcEye.fMaxRotationSpeed = 0.2f;

            // The laser is drawn through a delegate component that has its own transform at the
            // spawn position; Kill unregisters it.
            this.delRender = new DelegateRenderComponent(RenderLaser);
            this.delRender.xTransform = new TransformComponent(this.xOwner.xTransform.v2Pos);
            Program.game.xRenderMaster.RegisterSortedRenderComponent(this.delRender);
        }
        public void SetLookDir(float fLookDir)
        {
            this.fLookDir = fLookDir;
            // The pupil tracks a point 30 units out from the eye center along the look angle, so
            // the iris turns toward where the laser will fire.
            this.rcEye.xToFollow = new TransformComponent(this.xOwner.xTransform.v2Pos + this.rcEye.v2EyeCenterOffset + Utility.RadiansToVector2(fLookDir) * 30);
        }
        public void RenderLaser(SpriteBatch spriteBatch)
        {
            if (!bIsPrimedForLaser)
                return;

            // The beam runs from the pupil's last drawn position to 8 pixels above the stored end
            // point.
            Vector2 v2Start = rcEye.v2LastRenderPosition;
            Vector2 v2End = v2LaserEndPoint + new Vector2(0, -8);

            List<Vector2> lv2Points = Utility.BresenhamLine((int)v2End.X, (int)v2End.Y, (int)v2Start.X, (int)v2Start.Y);

            // The blink gives alpha 0.2 when iCounter mod 4 is 0 or 1, and 1.0 when it is 2 or 3.
            float fOverallAlpha = 0.2f + (iCounter % 4 < 2 ? 0f : 0.8f);

            if (iPrepareForLaunchCountdown > 0)
            {
                // Each frame of the countdown spawns three particles at random beam points, offset
                // by up to 8 units, drifting along the look direction at 0.5.
                for (int i = 0; i < 3; i++)
                {
                    Vector2 v2Pos = lv2Points[CAS.RandomInVisual.Next(lv2Points.Count)];
                    v2Pos += Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 8;
                    var fx = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterB_Heart, Utility.RadiansToVector2(fLookDir) * 0.5f, 20, 6, 0.98f, RenderMaster.SubRenderLayer.Unregistered));
                    fx.xRenderComponent.fScale = 0.6f;
                    
                    fx.xRenderComponent.cColor = Color.Red;
                }

                iPrepareForLaunchCountdown--;
            }

            // The base line is one pixel wide at 0.7 of the blink alpha and is drawn in every
            // stage.
            if (lv2Points.Count >= 1)
            {
                for (int l = 0; l < lv2Points.Count; l++)
                {
                    Color bColor = Color.Red;
                    spriteBatch.Draw(RenderMaster.txNoTex, lv2Points[l] - Program.game.xCamera.v2TopLeft, null, bColor * fOverallAlpha * 0.7f, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }
                
            }

            if (this.iLaserStage == 1)
            {
                // Stage 1 adds lines from one pixel above and one pixel below the start point to
                // the same end, so the beam is three pixels thick at the eye and narrows toward
                // the target.
                v2Start.Y--;
                lv2Points = Utility.BresenhamLine((int)v2End.X, (int)v2End.Y, (int)v2Start.X, (int)v2Start.Y);
                if (lv2Points.Count >= 1)
                {
                    for (int l = 0; l < lv2Points.Count; l++)
                    {
                        Color bColor = Color.Red;
                        spriteBatch.Draw(RenderMaster.txNoTex, lv2Points[l] - Program.game.xCamera.v2TopLeft, null, bColor * fOverallAlpha * 0.7f, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                    }
                }

                v2Start.Y += 2;
                lv2Points = Utility.BresenhamLine((int)v2End.X, (int)v2End.Y, (int)v2Start.X, (int)v2Start.Y);

                if (lv2Points.Count >= 1)
                {
                    for (int l = 0; l < lv2Points.Count; l++)
                    {
                        Color bColor = Color.Red;
                        spriteBatch.Draw(RenderMaster.txNoTex, lv2Points[l] - Program.game.xCamera.v2TopLeft, null, bColor * fOverallAlpha * 0.7f, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                    }
                    return;
                }

            }
            else if (this.iLaserStage == 2)
            {
                // Stage 2 blinks between 0.6 and 1.0, so the beam never dims as far as in the
                // earlier stages.
                fOverallAlpha = 0.6f + (iCounter % 4 < 2 ? 0f : 0.4f);
                v2Start.Y--;
                lv2Points = Utility.BresenhamLine((int)v2End.X, (int)v2End.Y, (int)v2Start.X, (int)v2Start.Y);

                if (lv2Points.Count >= 1)
                {
                    float fFadeOut = 1;
                    // The width is 12 before the fade starts; a fade counter of 1 to 4 gives 3, 5
                    // to 8 gives 2, and above 8 gives 1.
                    int iThickness = 12;

                    if (this.iLaserFadeOutCounter > 8)
                    {
                        iThickness = 1;
                    }
                    else if(this.iLaserFadeOutCounter > 4)
                    {
                        iThickness = 2;
                    }
                    else if (this.iLaserFadeOutCounter > 0)
                    {
                        iThickness = 3;
                    }

                    if (this.iLaserFadeOutCounter > 0)
                    {
                        // The fade advances only after something outside this method has started
                        // it.
                        this.iLaserFadeOutCounter++;
                    }

                    for (int l = 0; l < lv2Points.Count; l++)
                    {
                        // The alpha ramps up with the point index: index 0 gets 0, index 30 gets
                        // 0.5, and index 60 and beyond get full alpha.
                        fFadeOut = Math.Min(1, l / 60f);
                        // A red pass one unit wider than the width is drawn first, then a white
                        // core at the width, which gives the beam a red rim.
                        spriteBatch.Draw(RenderMaster.txNoTex, lv2Points[l] - Program.game.xCamera.v2TopLeft, null, Color.Red * fOverallAlpha * fFadeOut * 0.7f, 0f, Vector2.One / 2, iThickness + 1, SpriteEffects.None, 0f);
                    }
                    for (int l = 0; l < lv2Points.Count; l++)
                    {
                        fFadeOut = Math.Min(1, l / 60f);
                        spriteBatch.Draw(RenderMaster.txNoTex, lv2Points[l] - Program.game.xCamera.v2TopLeft, null, Color.White * fOverallAlpha * fFadeOut * 0.9f, 0f, Vector2.One / 2, iThickness, SpriteEffects.None, 0f);
                    }
                }
            }
        }
        /// <summary>
        /// The probe advances 10 units at a time from the eye. If a living eye is within 10 units
        /// of the probe, that eye is primed in turn through recursion and this beam ends on it.
        /// Otherwise the probe stops at the first static collision, and this eye becomes the
        /// chain's endpoint.
        /// </summary>
        public void HitByLaserTarget()
        {
            this.bIsPrimedForLaser = true;

            List<Enemy> laEyes = Program.game.GetEnemiesOfBehaviorType<MiniBounceEyeLaserpartyAI>(true);
            // Removing itself keeps the probe from stopping on the eye's own body at the first
            // step.
            laEyes.Remove(this.xOwner);

            float fStep = 10;

            Vector2 v2Dir = Utility.RadiansToVector2(this.fLookDir);

            Vector2 v2Test = this.xOwner.xTransform.v2Pos + v2Dir * fStep;

            while(!Program.game._CollisionMaster_CheckVsStatic(v2Test, 1))
            {
                foreach (Enemy en in laEyes)
                {
                    if (en.xBaseStats.iHP <= 0)
                        continue;
                    if(Vector2.Distance(en.xTransform.v2Pos, v2Test) < fStep)
                    {
                        ((en.xBehaviour as MiniBounceEyeLaserpartyAI)).HitByLaserTarget();
                        // The end point is set to the next eye's position so that the two beams
                        // join.
                        this.v2LaserEndPoint = en.xTransform.v2Pos;
                        return;
                    }
                }
                v2Test += v2Dir * 10;
            }

            this.v2LaserEndPoint = v2Test;
            this.bThisEyeTargetsEndpoint = true;
        }
        public void ResetLaserTracking()
        {
            // Clears both flags so that the next HitByLaserTarget starts a fresh chain.
            this.bIsPrimedForLaser = false;
            this.bThisEyeTargetsEndpoint = false;
        }
        public override void MakeAgressive()
        {
            this.fAggroDistance = 1000f;
        }
        /// <summary>
        /// Only the server or a local game runs Kill here; instruction 0 makes clients run Kill
        /// through InstructionsFromServer.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2Push = Utility.Normalize(this.xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fModifier = xKillingAP.xStats.fDamageModifier;
                
                if (fModifier > 1.5f)
                    fModifier = 1.5f;

                v2Push *= fModifier;

                Kill();
                SendClientInstruction(0);
            }
        }
        /// <summary>
        /// The bGonnaDie guard turns repeat calls into no-ops. The laser render is removed, combat
        /// colliders are turned off, movement colliders become ghosts, and network sync stops
        /// before the owner is flagged for destruction.
        /// </summary>
        public void Kill()
        {
            if (this.bGonnaDie)
                return;
            this.delRender.Unregister();
            this.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            this.xOwner.xAttackPhase.CancelPhase();
            this.xOwner.bSyncAnimationWithServer = false;
            this.xOwner.bSyncNetworkPosition = false;
            this.bGonnaDie = true;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Non-client roles tell the boss with instruction 11 that an eye has died.
                var boss = Program.game._EntityMaster_GetBagmanOfType<Ghostship_F3_EyeBossBagman>();
                if (boss != null)
                {
                    boss.OnInstruction(11);
                }
            }


            this.xOwner.bToBeDestroyed = true;

            Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered));
        }
        /// <summary>
        /// Each action change clears the sub-action.
        /// </summary>
        private void ChangeAction(MiniBounceEyeLaserpartyAI.Action enChangeTo)
        {
            this.enCurrentAction = enChangeTo;
            this.sSubAction = "";
        }
        /// <summary>
        /// Only the server sends. The layout is byte 1, then the action as int, the sub-action
        /// string and the reset flag, and it must match the read order in OnAdvancedNetworkMessage.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xMessage = base.CreateMessage(false);
                xMessage.Write((byte)1);
                xMessage.Write((int)this.enCurrentAction);
                xMessage.Write(this.sSubAction);
                xMessage.Write(bResetCounter);
                base.SendMessage(xMessage);
            }
        }
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
            {
                SortedAnimated boomEffect;
                if (Program.game.bEffectsOn)
                {
                    // Only unshielded hits spawn the effect, and only when effects are on. The
                    // effect is attached to the hit target's transform, raised 10 pixels and
                    // lifted by this eye's virtual height.
                    boomEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact,
                        SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered));
                    boomEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    boomEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    boomEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
        } 

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            // Max keeps a larger range such as 1000 from being lowered to 500.
            this.fAggroDistance = Math.Max(this.fAggroDistance, 500f);
        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte x = msg.ReadByte();
            if(x == 0)
            {
                // Message type 0 carries the locked-on player; a null player sends the eye back to
                // Chillin with a reset counter.
                this.xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if(this.xPlayerLockedOnto == null)
                {
                    this.ChangeAction(Action.Chillin);
                    this.iCounter = 0;
                }
            }
            else if(x == 1)
            {
                MiniBounceEyeLaserpartyAI.Action action = (MiniBounceEyeLaserpartyAI.Action)msg.ReadInt32();
                this.ChangeAction(action);
                // The sub-action is read after ChangeAction because ChangeAction clears it.
                this.sSubAction = msg.ReadString();

                bool bResetCounter = msg.ReadBoolean();
                if (bResetCounter)
                    this.iCounter = 0;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Instruction 0 is the death that the server sends from OnDeathOverride.
            if (byInstructionID == 0)
            {
                this.Kill();
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            float fJump = xIns.xEvent.afAlterableValues[0];
        }

        /// <summary>
        /// On clients, one extra update is run per frame while iClientDelayToCover is positive, to
        /// catch up with the server. The bInCatchUpUpdate flag keeps that extra OnUpdate from starting another
        /// catch-up.
        /// </summary>
        public override void OnClientUpdate()
        {
            OnUpdate();
            if (this.iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                this.bInCatchUpUpdate = true;
                // The render component is updated before the extra OnUpdate so the animation also
                // advances one frame.
                this.xOwner.xRenderComponent.Update();
                OnUpdate();
                this.iClientDelayToCover--;
                this.bInCatchUpUpdate = false;
            }
        }

        public override void OnUpdate()
        {
            // An inactive eye does nothing, and iCounter stays frozen.
            if (!this.bActive)
                return;

            this.iCounter++;

            // With the "Wait" sub-action, a negative iCounter works as a delay: all logic is held
            // until the counter reaches zero, and then the sub-action clears.
            if(this.sSubAction == "Wait")
            {
                if (this.iCounter >= 0)
                {
                    this.sSubAction = "";
                }
                else
                {
                    return;
                }
            }

            // Every hop takes 32 frames.
            int iJumpCounter = 32;
            if (this.enCurrentAction == Action.WaitingForLaser)
            {
                // An unprimed eye gives a warning by spawning glitter every fourth frame, moving
                // along its look direction at speed 2.
                if (!this.bIsPrimedForLaser && this.iCounter % 4 == 0)
                {
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.rcEye.v2LastRenderPosition, SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterA_Heart, Utility.RadiansToVector2(this.fLookDir) * 2, 30, 6, 0.98f, RenderMaster.SubRenderLayer.Unregistered));
                }
                // An endpoint eye in stage 2 spawns an explosion at the beam's end every fourth
                // frame. If that end point lies inside the fixed rectangle, the boss receives
                // HitWall.
                if (this.bIsPrimedForLaser && this.bThisEyeTargetsEndpoint && this.iLaserStage == 2 && this.iCounter % 4 == 0)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(this.v2LaserEndPoint, SortedAnimated.SortedAnimatedEffects.ExplosionRed, RenderMaster.SubRenderLayer.Unregistered));

                    if(new Rectangle(243, 134, 125, 36).Contains(Utility.Vector2ToPoint(this.v2LaserEndPoint)))
                    {
                        
                        var def02 = Program.game._EntityMaster_GetBagmanOfType<Ghostship_F3_EyeBossBagman>();
                        if (def02 != null)
                        {
                            def02.OnInstruction((byte)Ghostship_F3_EyeBossBagman.InstructionTypes.HitWall);
                        }
                    }
                }
            }

            if (this.enCurrentAction == Action.Walkin)
            {
                this.rcShadow.fAlpha = 1f;
                // The progress fraction runs from 0 to 1 over the hop; for example, frame 16 gives
                // 0.5, which puts the eye halfway along the line.
                float fPercentage = iCounter / ((float)iJumpCounter);

                float fHeightPercent = Utility.Percent_RealAndragrad(fPercentage);
                // The arc height from the curve is scaled by 15 and applied as an upward render
                // offset, so the collision position stays on the ground line.
                this.xOwner.xRenderComponent.v2OffsetRenderPos.Y = -fHeightPercent * 15;
                this.xOwner.xTransform.v2Pos = Vector2.Lerp(this.v2JumpOrigin, this.v2JumpTarget, fPercentage);
                // On frame 32 the progress is exactly 1, so the eye sits on v2JumpTarget.
                if (this.iCounter == iJumpCounter)
                {
                    if (!this.bDoneFirstJump)
                    {
                        this.bDoneFirstJump = true;

                        // The first landing switches on all colliders and makes the eye
                        // targetable.
                        this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.Active);
                        this.xOwner.xBaseStats.bUntargetable = false;
                    }

                    // Each hop covers at most 20 units; a target 50 units away takes hops of 20,
                    // 20 and 10, and the eye then lands within 1 unit and switches to Chillin.
                    float fRange = 20;

                    // Are we close enough yet?
                    if (Vector2.Distance(this.v2FinalTarget, this.xOwner.xTransform.v2Pos) < 1)
                    {
                        this.enCurrentAction = Action.Chillin;
                    }
                    else
                    {
                        this.JumpTo(this.xOwner.xTransform.v2Pos + Utility.Normalize(this.v2FinalTarget - this.xOwner.xTransform.v2Pos) * Math.Min(fRange, Vector2.Distance(this.xOwner.xTransform.v2Pos, this.v2FinalTarget)));
                    }

                    // This also clears the counter when the eye switches to Chillin; on the JumpTo
                    // path it has already been reset.
                    this.iCounter = 0;
                }
            }
        }
    }
}

/*
 * Runs a roaming cloud that drifts along a weaving path with a continuous beam underneath,
 * periodically stops to fire a fan of lasers and a lightning strike, and then resumes drifting.
 * Update is a state machine on iState with a per-state frame counter iCounter: -2 waits for the
 * spawn animation event, -1 leads into the first attack, 0 drifts with the beam, 1 attacks and 2
 * pauses. iExistTimer runs across all states and ends the cloud through Kill and bToBeDestroyed.
 * The non-client side decides when drifting and attacking end and relays position and direction
 * through SendClientInstruction. InstructionsFromServer applies these on clients, which otherwise
 * run the same Update via ClientUpdate.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_ZhamlaCloud : ISpellInstance
    {
        #region Variables

        /// <summary>
        /// Unregistered by Kill and OnDestroy when it is set; animation event 2 scales it.
        /// </summary>
        public StaticRenderComponent xShadowComponent;
        public AttackPhase xAttackPhase;
        /// <summary>
        /// Hit phase of the beam under the drifting cloud; it is registered when the beam appears
        /// and unregistered when the drift ends or Kill removes the beam.
        /// </summary>
        public AttackPhase xAttackPhase_ContinuousBeam;
        /// <summary>
        /// Overwritten with the cloud's position on every drift frame; the zero check in state 0
        /// treats Vector2.Zero as unset and captures v2OriginalMoveDir at that point.
        /// </summary>
        public Vector2 v2CentralPosition;
        /// <summary>
        /// Base drift direction before the sine weave; its components are reversed gradually at the
        /// bounds, and it is sent to clients when drifting resumes.
        /// </summary>
        public Vector2 v2GeneralMoveDir;
        /// <summary>
        /// False until the first strike, so the super-attack cue is skipped on the first laser fan
        /// and played on later ones.
        /// </summary>
        public bool bFirstLightningDone;

        /// <summary>
        /// Absolute values of the drift direction captured when drifting first starts; they set the
        /// per-axis step used when reversing at the bounds.
        /// </summary>
        private Vector2 v2OriginalMoveDir;

        /// <summary>
        /// Starts at -2, a state Update has no branch for, so the cloud idles until animation event
        /// 1 moves it to -1.
        /// </summary>
        public int iState = -2;
        public int iCounter;

        /// <summary>
        /// Bounds for the drift centre: X from 109 to 538 (Right) and Y from 285 to 467 (Bottom).
        /// Leaving them while heading outward starts a turn.
        /// </summary>
        public Rectangle recKeepWithin = new Rectangle(109, 285, 429, 182);
        /// <summary>
        /// A drifting cloud starts dying once iExistTimer reaches iDestroyAt - 30 (870 by default),
        /// and it is removed at iDestroyAt + 60 (960).
        /// </summary>
        public int iDestroyAt = 900;
        public int iExistTimer;
        public float fMoveSpeed = 1;

        /// <summary>
        /// Turn progress per axis: 0 means idle, 1 counting up to 40 means turning toward positive,
        /// and -1 counting down to -40 means turning toward negative.
        /// </summary>
        private int iXTurn;
        private int iYTurn;

        /// <summary>
        /// Drift frames left before the next attack; it is reset to 300 whenever drifting restarts.
        /// </summary>
        public int iTimeUntilNextFunFun = 300;
        private int iClientDelayToCover;

        /// <summary>
        /// Beam effect shown during drift; null when no beam is up, which the fade and Kill paths
        /// check before removing it.
        /// </summary>
        private SortedAnimated xBeamEffect;

        /// <summary>
        /// Lightning loop sound started by CreateLightningAt and stopped at frame 4 of the next
        /// attack or in OnDestroy.
        /// </summary>
        private SoundSystem.CueWrapper cueLightningLoop;

        #endregion

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {

        }

        public override void ClientUpdate()
        {
            Update();
        }

        public override void Update()
        {
            if (bToBeDestroyed)
                return;
            // The timer only grows by one per Update here, so an equality test is enough. The test
            // comes before the increment, so removal happens on the Update after the timer has
            // reached 960 by default.
            if (iExistTimer == iDestroyAt + 60)
            {
                bToBeDestroyed = true;
                return;
            }

            iCounter++;
            iExistTimer++;

            // Only a drifting cloud is ended by age here; in other states the timer keeps running
            // until the cloud is back in state 0 or the 960 limit arrives. Kill uses
            // IgnoreIfPlaying, so calling it again on later frames does not restart the death
            // animation.
            if (iExistTimer >= iDestroyAt - 30 && iState == 0)
            {
                Kill();
            }

            // The lead-in after spawning lasts 18 frames, then the cloud goes straight into an
            // attack, picking animation 10 or 11 by whether its facing direction is 1.
            if (iState == -1 && iCounter == 18)
            {
                iState = 1;
                iCounter = 0;

                xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1 ? 10 : 11));
            }
            if (iState == 0)
            {
                // First drift frame: the beam's hit phase is registered and a looping beam effect
                // is created. Both the effect and its renderer share the cloud's transform, so the
                // beam follows the cloud without per-frame updates; watchers fade it in from white
                // and widen it horizontally.
                if (iCounter == 1)
                {
                    xAttackPhase_ContinuousBeam.RegisterCurrent();
                    xBeamEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xTransform.v2Pos, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Zhamla/Cloudy/Attack/Beam"), new Vector2(15, 35), 4, 10, 30, 36, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, false, false)));
                    xBeamEffect.xRenderComponent.xTransform = xBeamEffect.xTransform = xTransform;
                    xBeamEffect.xRenderComponent.fVirtualHeight = -1;

                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xBeamEffect.xRenderComponent, 12), true);
                    Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xBeamEffect.xRenderComponent, 12, 0, enToScale: Watchers.ScaleInRenderComponent.DimensionToScale.OnlyHorizontal), true);
                }
                iTimeUntilNextFunFun -= 1;
                // Every 8th drift frame leaves a small hole effect, but only after frame 40 and
                // before iDestroyAt - 60; with the default 900 that covers frames 48 through 832.
                if (iCounter % 8 == 0)
                {
                    if (iCounter < iDestroyAt - 60 && iCounter > 40)
                        CreateHoleAt();
                }
                else
                    if (iCounter % 8 == 5)
                    {
                        // Five frames after each hole slot the beam's hit list is emptied, and the
                        // attack timer is checked only on these frames. With the default 300 the
                        // timer reaches 0 at frame 300, and since 300 % 8 is 4, the drift ends at
                        // frame 301.
                        xAttackPhase_ContinuousBeam.lxHitEntities.Clear();
                        if (iTimeUntilNextFunFun <= 0)
                        {
                            if (xBeamEffect != null)
                            {
                                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xBeamEffect.xRenderComponent, 30, 10, xBeamEffect), true);
                                Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(xBeamEffect.xRenderComponent, 30, 1), true);
                                xBeamEffect = null;
                            }
                            // Only the non-client side starts the attack and sends clients its
                            // exact position. A client instead parks in state 2 without resetting
                            // its counter (301 with the default timer), so the frame-30 check
                            // there has already passed and it waits for instruction 1.
                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            {
                                iState = 1;
                                iCounter = 0;
                                xAttackPhase_ContinuousBeam.UnregisterCurrent();

                                SendClientInstruction(1, xTransform.v2Pos.X, xTransform.v2Pos.Y);

                                xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1 ? 10 : 11));
                            }
                            else
                            {
                                iState = 2;
                            }
                        }
                    }

                // Because v2CentralPosition is set to the current position on every drift frame,
                // this only triggers again if that position is exactly zero.
                if (v2CentralPosition == Vector2.Zero)
                {
                    v2CentralPosition = xTransform.v2Pos;
                    v2OriginalMoveDir = new Vector2(Math.Abs(v2GeneralMoveDir.X), Math.Abs(v2GeneralMoveDir.Y));
                }

                // The heading weaves around v2GeneralMoveDir with an 80-frame sine period and up
                // to 45 degrees to either side: frame 20 gives sin(pi/2) = 1 and a +45 degree
                // turn, frame 40 gives 0, and frame 60 gives -45 degrees.
                int iArc = 80;
                float fMaxRad = MathHelper.PiOver4;
                float fDuringArc = (float)Math.Sin(MathHelper.TwoPi * (iCounter % iArc / (float)iArc));

                Vector2 v2MovingDir = Utility.RotateDirectionVector(v2GeneralMoveDir, fMaxRad * fDuringArc);

                // Animations 4 and 5 are swapped to match the horizontal sign of the drift; any
                // other active animation is left alone.
                if (v2GeneralMoveDir.X < 0)
                {
                    if (xRenderComponent.iActiveAnimation == 4)
                    {
                        xRenderComponent.SwitchAnimation(5);
                    }
                }
                else
                {
                    if (xRenderComponent.iActiveAnimation == 5)
                    {
                        xRenderComponent.SwitchAnimation(4);
                    }
                }

                xTransform.v2Pos += v2MovingDir * fMoveSpeed;
                v2CentralPosition = xTransform.v2Pos;

                // A turn starts only when the centre is past a bound, the drift still points
                // outward and no turn on that axis is running, so a cloud that stays slightly
                // outside does not restart its turn every frame.
                if (v2CentralPosition.X < recKeepWithin.X && iXTurn == 0 && v2GeneralMoveDir.X < 0)
                {
                    iXTurn = 1;
                }
                else
                    if (v2CentralPosition.X > recKeepWithin.Right && iXTurn == 0 && v2GeneralMoveDir.X > 0)
                    {
                        iXTurn = -1;
                    }
                if (v2CentralPosition.Y < recKeepWithin.Y && iYTurn == 0 && v2GeneralMoveDir.Y < 0)
                {
                    iYTurn = 1;
                }
                else
                    if (v2CentralPosition.Y > recKeepWithin.Bottom && iYTurn == 0 && v2GeneralMoveDir.Y > 0)
                    {
                        iYTurn = -1;
                    }

                // Each turning frame adds 2/40 of the original speed on that axis, and the counter
                // runs from 1 to 40, giving 40 steps and a total change of twice the original
                // magnitude. For example, X at -1 with an original magnitude of 1 moves by 0.05
                // per frame and reaches +1 when the counter hits 40 and resets to 0.
                float fTarDur = 40;
                if (iXTurn > 0)
                {
                    v2GeneralMoveDir.X += v2OriginalMoveDir.X * 2 / fTarDur;
                    if (iXTurn == fTarDur)
                    {
                        iXTurn = 0;
                    }
                    else
                        iXTurn += 1;
                }
                else
                    if (iXTurn < 0)
                    {
                        v2GeneralMoveDir.X -= v2OriginalMoveDir.X * 2 / fTarDur;
                        if (iXTurn == -fTarDur)
                        {
                            iXTurn = 0;
                        }
                        else
                            iXTurn -= 1;
                    }

                if (iYTurn > 0)
                {
                    v2GeneralMoveDir.Y += v2OriginalMoveDir.Y * 2 / fTarDur;
                    if (iYTurn == fTarDur)
                    {
                        iYTurn = 0;
                    }
                    else
                        iYTurn += 1;
                }
                else
                    if (iYTurn < 0)
                    {
                        v2GeneralMoveDir.Y -= v2OriginalMoveDir.Y * 2 / fTarDur;
                        if (iYTurn == -fTarDur)
                        {
                            iYTurn = 0;
                        }
                        else
                            iYTurn -= 1;
                    }
            }
            else
                if (iState == 1)
                {
                    // Shared by the laser build-up and the timeline below: lasers at frame 20,
                    // animation 14 or 15 at 66, lightning at 70, camera shake through frame 100,
                    // and the attack ends at 120.
                    int iSpawnTime = 50;

                    // Frame 4 stops any lightning loop still playing from the previous strike and
                    // marks the cloud's spot with a red targeting circle.
                    if (iCounter == 4)
                    {
                        if (cueLightningLoop != null)
                        {
                            cueLightningLoop.Stop();
                            cueLightningLoop = null;
                        }
                        var v = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Targeting_Circle_Red));
                        Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(v.xRenderComponent, 40, 1, false, 0, v), true);
                    }
                    else
                        if (iCounter >= iSpawnTime && iCounter == iSpawnTime)
                        {
                            // At frame 50 the render tint is set to white.
                            xRenderComponent.cColor = Color.White;
                        }
                    // Frame 20 fires the laser fan and returns, so none of the later frame checks
                    // run on this frame.
                    if (iCounter == 20)
                    {
                        if (bFirstLightningDone)
                        {
                            CAS.SoundSystem.PlayInterfaceCue("ZhamlaCloud_SuperAttack");
                        }
                        else
                        {
                            bFirstLightningDone = true;
                        }
                        // Adding one ray to 12 segments gives 13 rays at multiples of 1.75π/12
                        // (26.25 degrees), from 0 to 315 degrees, which leaves a 45-degree gap
                        // between 315 and 360.
                        int iRays = 12;
                        int iSegments = 12;
                        iRays += 1;
                        float fIncrement = MathHelper.Pi * 1.75f / iSegments;
                        for (int i = 0; i < iRays; i++)
                        {
                            float fMidRad = fIncrement * i;
                            Watchers.ArbitraryLaser xLaser = new Watchers.ArbitraryLaser();
                            xLaser.xOwner = this;
                            Vector2 v2MidUnit = Utility.RadiansToVector2(fMidRad);
                            xLaser.v2Origin = xTransform.v2Pos;
                            // Each ray ends 600 units from the cloud along its angle, and its
                            // build-up end is tied to iSpawnTime.
                            xLaser.v2Target = xTransform.v2Pos + v2MidUnit * 600;
                            xLaser.ibitColliderLayerForAttackPhase = 1;
                            xLaser.enSpreadEffectBeforeLaserFire = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_ParticleA;
                            xLaser.xFiringLaserStyle = new Watchers.ArbitraryLaser.LaserStyle(15, 13, new Color(58, 251, 103), new Color(254, 255, 249));
                            xLaser.iDisappearCompleteAt = 10;
                            xLaser.iLaserFiringTime = 30;
                            xLaser.iBuildupEndAt = iSpawnTime;
                            xLaser.iCameraShake = 20;
                            xLaser.sPlayImpactSound = "";
                            xLaser.sPlaySoundOnFire = "Elmevo_FanLaserShot";
                            xLaser.fStartupEffects_MinDistance = 10;
                            xLaser.fStartupEffects_MaxDistance = 25;
                            xLaser.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleMedium);
                            xLaser.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall);
                            xLaser.xAttackStats = new AttackStats();
                            xLaser.xAttackStats.iBreakingPower = 9;
                            xLaser.xAttackStats.fKnockBack = 35;
                            xLaser.xAttackStats.bForceShortStunTime = true;
                            // Side knockback points along the ray at 0.7 strength, and damage and
                            // the non-damaging flag are copied from xAttackPhase's stats.
                            xLaser.xAttackStats.v2SideKnockbackOverride = v2MidUnit * 0.7f;
                            xLaser.xAttackStats.iBaseDamage = xAttackPhase.xStats.iBaseDamage;
                            xLaser.xAttackStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                            xLaser.xAttackStats.enAttackElement = AttackStats.Element.Neutral;
                            xLaser.xAttackStats.enAttackType = AttackStats.Type.Magical;
                            xLaser.xAttackStats.bKnockbackShieldRedistribution = false;
                            xLaser.xAttackStats.bNonDamaging = xAttackPhase.xStats.bNonDamaging;
                            xLaser.xAttackStats.fArmorPenetration = 0.7f;
                            xLaser.bAboveSorted = false;
                            Program.game._EntityMaster_AddWatcher(xLaser, true);
                            xLaser.delRender.fVirtualHeight = -3;
                        }
                        return;
                    }
                    // Four frames before the strike the cloud switches to animation 14 or 15
                    // according to its facing.
                    if (iCounter == 20 + iSpawnTime - 4)
                    {
                        xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1 ? 14 : 15));
                    }
                    else
                        if (iCounter == 20 + iSpawnTime)
                        {
                            // Frame 70 strikes and shakes the camera; the last branch renews the
                            // shake at 40 on each frame from 71 through 100.
                            CreateLightningAt();
                            CAS.Camera.SetShake(40);
                        }
                        else
                            if (iCounter == 20 + iSpawnTime + 50)
                            {
                                // Frame 120 unregisters the main attack phase and enters the pause
                                // state.
                                xAttackPhase.UnregisterCurrent();
                                iState = 2;
                                iCounter = 0;
                            }
                            else
                                if (iCounter >= 20 + iSpawnTime && iCounter <= 20 + iSpawnTime + 30)
                                {
                                    CAS.Camera.SetShake(40);
                                }
                }
                else
                    if (iState == 2)
                    {
                        // After 30 frames of pause the direction is sent to clients, and only the
                        // non-client side resumes drifting here. Counter 0 means the next frame
                        // re-creates the beam, and the timer restarts at 300; clients resume
                        // through instruction 2 instead.
                        if (iCounter == 30)
                        {
                            SendClientInstruction(2, v2GeneralMoveDir.X, v2GeneralMoveDir.Y);
                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            {
                                iState = 0;
                                iCounter = 0;
                                iTimeUntilNextFunFun = 300;
                            }
                        }
                    }
        }
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Instruction 0 ends the cloud, 1 starts an attack at the sender's position, and 2
            // resumes drifting in the sender's direction; for 1 and 2, afParams has to hold two
            // values.
            if (byInstructionID == 0)
            {
                Kill();
            }
            else
                if (byInstructionID == 1)
                {
                    iState = 1;
                    iCounter = 0;
                    // The received position replaces the local one so the strike lands where the
                    // sender fired it. The beam is faded with shorter watcher values (8) than on
                    // the drift-end path (30).
                    xTransform.v2Pos = new Vector2(afParams[0], afParams[1]);
                    iClientDelayToCover = CAS.ClientDelayInFrames;
                    xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1 ? 10 : 11));

                    if (xBeamEffect != null)
                    {
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xBeamEffect.xRenderComponent, 8, xBeamEffect), true);
                        Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(xBeamEffect.xRenderComponent, 8, 1), true);
                        xBeamEffect = null;
                    }
                }
                else
                    if (byInstructionID == 2)
                    {
                        // If the active animation is 14 or above, it switches to 18 or 19
                        // according to facing before drifting resumes.
                        if (xRenderComponent.iActiveAnimation >= 14)
                        {
                            xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1 ? 18 : 19));

                        }
                        iState = 0;
                        iCounter = 0;
                        iTimeUntilNextFunFun = 300;
                        // The received heading replaces the local one, so both sides weave from
                        // the same base direction.
                        v2GeneralMoveDir = new Vector2(afParams[0], afParams[1]);
                        iClientDelayToCover = CAS.ClientDelayInFrames;
                    }
        }
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // The event's first value selects the action: 0 removes the cloud, 1 finishes
            // spawning, 2 scales the shadow and 3 picks a follow-up animation.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                bToBeDestroyed = true;
            }
            else
                if (xIns.xEvent.afAlterableValues[0] == 1)
                {
                    // A spawn effect plays at the cloud's spot, jumping to frame 21 at its start,
                    // with the cloud's render offset copied. The cloud then enters the 18-frame
                    // lead-in state -1.
                    SortedAnimated s = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xTransform.v2Pos, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Zhamla/Cloudy/Spawn/Right"), new Vector2(78, 69), 4, 24, 156, 104, 0, 0, 6, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 21)))));
                    s.xRenderComponent.v2OffsetRenderPos = xRenderComponent.v2OffsetRenderPos;
                    iState = -1;
                    iCounter = 0;
                }
                else
                    if (xIns.xEvent.afAlterableValues[0] == 2)
                    {
                        // The scale-in watcher is given the shadow's current scale and the event's
                        // second value.
                        Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xShadowComponent, 24, xShadowComponent.fScale, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both, xIns.xEvent.afAlterableValues[1]), true);
                    }
                    else
                        if (xIns.xEvent.afAlterableValues[0] == 3)
                        {
                            // During an attack this restarts 16 or 17; otherwise it switches to 18
                            // or 19. Each pair is chosen by whether the facing direction is 1.
                            if (iState == 1)
                            {
                                xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1 ? 16 : 17), Animation.CancelOptions.RestartIfPlaying);
                            }
                            else
                            {
                                xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1 ? 18 : 19));

                            }
                        }
        }

        public void CreateLightningAt()
        {
            // Only one loop cue runs at a time; the next attack's frame 4 or OnDestroy stops it.
            if (cueLightningLoop == null)
                cueLightningLoop = CAS.SoundSystem.PlayCue("ZhamlaCloud_LightningLoop", xTransform);
            // The effect library loads from the region content while this override is set, and it
            // is cleared to null at the end so the override does not persist.
            SpellAssets.SpellAssetLibrary.OverrideContentManager = CAS.RegionContent;
            const int iStackBonus = 16;
            // The bolt spans from the cloud's render height down to its base in 16-unit steps,
            // with the last segment scaled to the remainder. Offset -70 gives height 70, 4 full
            // steps and remainder 6; a remainder under 8 drops one step, so segments sit at -70,
            // -54 and -38, and a last one at -22 is scaled 1.375 (22 = 16 + 6). Offset -76 gives
            // remainder 12, four segments and a last one at -12 scaled 0.75.
            int iStack = (int)-xRenderComponent.v2OffsetRenderPos.Y;
            int iStackRest = iStack % iStackBonus;
            int iPreBonus = iStack / iStackBonus;
            if (iStackRest < iStackBonus / 2)
            {
                iPreBonus -= 1;
            }

            for (int i = 0; i < iPreBonus; i++)
            {
                SortedAnimated s = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_Electric16A));
                s.xRenderComponent.v2OffsetRenderPos.Y = xRenderComponent.v2OffsetRenderPos.Y + iStackBonus * i;
                s.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight - 1;
                // Segments share the cloud's transform so the bolt moves with it, and each sits
                // one virtual-height unit below the cloud.
                s.xRenderComponent.xTransform = xRenderComponent.xTransform;
            }
            SortedAnimated su = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_Electric16A));
            su.xRenderComponent.v2OffsetRenderPos.Y = xRenderComponent.v2OffsetRenderPos.Y + iStackBonus * iPreBonus;
            su.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight - 1;
            su.xRenderComponent.xTransform = xRenderComponent.xTransform;
            if (iStackRest < iStackBonus / 2)
            {
                su.xRenderComponent.v2Scale = new Vector2(1, 1 + (iStackRest / (float)iStackBonus));
            }
            else
            {
                su.xRenderComponent.v2Scale = new Vector2(1, iStackRest / (float)iStackBonus);
            }
            // Direction 3 uses animation 7 and any other direction uses 6; IgnoreIfPlaying keeps a
            // running strike animation from restarting.
            ushort usAnim = 6;
            if (xRenderComponent.GetCurrentAnimation().byAnimationDirection == 3)
                usAnim = 7;
            xRenderComponent.SwitchAnimation(usAnim, Animation.CancelOptions.IgnoreIfPlaying);
            // The impact effect sits above the cloud (virtual height +5) and follows its
            // transform, while the hole effect is placed once at the strike point.
            SortedAnimated ss = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricImpactSmall));
            ss.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight + 5;
            ss.xRenderComponent.xTransform = xRenderComponent.xTransform;

            SortedAnimated sss = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_SmallHole));

            SpellAssets.SpellAssetLibrary.OverrideContentManager = null;
        }
        public void CreateHoleAt()
        {
            // Follows the same override pattern as CreateLightningAt: set it, create the effect,
            // then clear it.
            SpellAssets.SpellAssetLibrary.OverrideContentManager = CAS.RegionContent;
            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_SmallHole));
            SpellAssets.SpellAssetLibrary.OverrideContentManager = null;
        }

        public void DestroyImmediately()
        {
            // Sends instruction 0 through the cutscene channel so clients run Kill via
            // InstructionsFromServer, then kills locally.
            SendClientInstruction_ThroughCutscene(0);
            Kill();
        }

        public void Kill()
        {
            // Death animation 3 plays for direction 3 and 2 for any other; IgnoreIfPlaying means
            // repeated calls do not restart it.
            ushort usAnimation = 2;
            if (xRenderComponent.GetCurrentAnimation().byAnimationDirection == 3)
                usAnimation = 3;
            xRenderComponent.SwitchAnimation(usAnimation, Animation.CancelOptions.IgnoreIfPlaying);

            if (xShadowComponent != null)
                xShadowComponent.Unregister();

            // A live beam is faded and its hit phase unregistered, and nulling it stops later
            // calls from repeating this.
            if (xBeamEffect != null)
            {
                xAttackPhase_ContinuousBeam.UnregisterCurrent();
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xBeamEffect.xRenderComponent, 30, 10, xBeamEffect), true);
                Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(xBeamEffect.xRenderComponent, 30, 1), true);
                xBeamEffect = null;
            }
            // Raising the timer to iDestroyAt - 30 leaves at most 90 more frames before Update
            // destroys the cloud (870 to 960 by default), unless animation event 0 does so
            // earlier. A timer already past that point is left as it is.
            if (iExistTimer < iDestroyAt - 30)
                iExistTimer = iDestroyAt - 30;
        }

        public override void UpdatePosition()
        {
            // Pushing runs only when the role is Client.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;
            xTransform.DoPush(1);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Non-null stats set bDidHitMonster.
            if (xBaseStats != null)
                bDidHitMonster = true;
        }

        public override void OnDestroy()
        {
            // Stops the lightning loop so the sound does not outlive the cloud, and unregisters
            // the shadow before the base cleanup.
            if (cueLightningLoop != null)
            {
                cueLightningLoop.Stop();
                cueLightningLoop = null;
            }

            if (xShadowComponent != null)
                xShadowComponent.Unregister();

            base.OnDestroy();
        }
    }
}

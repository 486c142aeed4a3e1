/*
 * Drives a mask enemy through a state machine kept in iState: 0 dormant, 1 waking, 2 orbiting an
 * ellipse around v2Center, 3 building up, 4 waiting on a client, 5 charging, 6 dashing, 7
 * returning, and -1 defeated. The server or host picks the target and dash direction. It sends
 * them to clients through SendClientInstruction, and InstructionsFromServer replays them on the
 * client side. A child mask with xParentMask set copies its parent's cooldown and angle every
 * frame, so a group dashes together. Flames come from Recall, through CreateFire and
 * CreateBurningGroundEffect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_DashingTwilightMask : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer;
        public Vector2 v2SquashFactor = new Vector2(1f, 0.7f);
        /// <summary>
        /// fHorizontalRadian is the orbit radius in world units, not an angle.
        /// fCurrentDistanceProgressToOrbit is the fraction of that radius reached, where 1 means on
        /// the ellipse.
        /// </summary>
        public float fCurrentIdleRadian = 0f, fHorizontalRadian = 185f, fOrbitSpeedInRadians = 0.1f,
            fCurrentDistanceProgressToOrbit = 0f;
        /// <summary>
        /// When left empty, the dash never queues the mask for recall, so it leaves no flames.
        /// </summary>
        public Rectangle recSpawnFlamesWithin = Rectangle.Empty;
        /// <summary>
        /// v2ClientLerpTarget is only used on clients. It is the orbit point the server reported
        /// when the build-up started.
        /// </summary>
        public Vector2 v2Center, v2ChosenDashDir, v2ClientLerpTarget;
        public int iCounter = 0;
        public int iState = 0;
        public bool bPuzzleMask = false;
        public bool bPuzzleMask_DontSwitchFromTwilight = false;
        /// <summary>
        /// Timers are counted in frames. iBurnDuration of 300 is five seconds at 60 updates per
        /// second.
        /// </summary>
        public int iTimeSinceIgnite = 0, iDashCooldown = 0, iBurnDuration = 60 * 5;
        public WorldActor xTargetToDashFor = null;
        public _EnemySpells_DashingTwilightMask xParentMask = null;
        public float fOffsetFromParent = 0;
        public bool bSpawnFire = true;
        public float fDashSpeed = 4f;
        public int iSetDashCooldownTo = 60 * 5;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {

        }

        /// <summary>
        /// Slows the orbit from the default 0.1 to 0.02 radians per frame, so a full circle takes
        /// about 314 frames.
        /// </summary>
        public void Setup(Vector2 v2Center, float fHorizontalRadian, Vector2 v2SquashFactor)
        {
            this.v2Center = v2Center;
            this.fHorizontalRadian = fHorizontalRadian;
            this.v2SquashFactor = v2SquashFactor;

            fOrbitSpeedInRadians = 0.02f;
        }

        /// <summary>
        /// Only spawns fire. The dash queues this instance in lxToRecall when it passes inside
        /// recSpawnFlamesWithin.
        /// </summary>
        public override void Recall()
        {
            if (bSpawnFire)
                CreateFire(xTransform.v2Pos);
        }

        public override void ClientUpdate()
        {
            // Clients run the same logic. The network-role checks inside Update keep targeting on
            // the server.
            Update();
        }

        public override void Update()
        {
            iCounter++;
            // A child mask shares the parent's cooldown, so it can only dash while the parent can.
            if (xParentMask != null)
                iDashCooldown = xParentMask.iDashCooldown;

            // The look depends on whether the local player is in twilight mode, so each machine
            // can show a different animation.
            if (iState >= 2 && iDashCooldown <= 0)
            {
                if (CAS.LocalPlayer.xEntity.bInTwilightMode)
                    xRenderComponent.SwitchAnimation(1);
                else
                    xRenderComponent.SwitchAnimation(4);
            }

            int iWaitFramesBeforeDash = 60, iWaitAfterBuildUp = 50, iReturnFrames = 30;
            // Puzzle masks use much shorter waits. For example, the build-up takes 12 frames
            // instead of 50.
            if (bPuzzleMask)
            {
                iWaitFramesBeforeDash = 4;
                iWaitAfterBuildUp = 12;
                iReturnFrames = 4;
            }
            if (iState == 2) // Orbiting
            {
                // Counts how long the mask has been ready, which gates the dash by
                // iWaitFramesBeforeDash.
                if (iDashCooldown == 0)
                    iTimeSinceIgnite++;

                if (xParentMask != null)
                    fCurrentIdleRadian = xParentMask.fCurrentIdleRadian - fOrbitSpeedInRadians + fOffsetFromParent;

                fCurrentIdleRadian += fOrbitSpeedInRadians;
                // Grows by 0.01 per frame, so the mask drifts out from the centre to the full
                // ellipse over about 100 frames.
                if (fCurrentDistanceProgressToOrbit < 1f)
                    fCurrentDistanceProgressToOrbit += 0.01f;

                // Scales the unit direction by radius and squash. With the defaults 185 and (1,
                // 0.7), the ellipse spans 185 units on x and 129.5 on y.
                xTransform.v2Pos = v2Center + Utility.RadiansToVector2(fCurrentIdleRadian) * fCurrentDistanceProgressToOrbit
                    * fHorizontalRadian * v2SquashFactor;

                if (iDashCooldown > 0)
                {
                    // The cooldown reaching zero on this exact frame restarts the ready timer and
                    // shows the charge-up effect once.
                    if (--iDashCooldown == 0)
                    {
                        iTimeSinceIgnite = 0;

                        Animation xA = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Mask/Idle/AngryCharge"), new Vector2(19, 28), 4, 9, 40, 47, 0, 0, 9,
                            Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        SortedAnimated xAnger = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xTransform.v2Pos, xA));
                        // The effect shares the mask's transform, so it follows the mask. It is
                        // moved to the above-sorted layer just behind the mask.
                        xAnger.xRenderComponent.xTransform = xTransform;
                        xAnger.xRenderComponent.v2OffsetRenderPos = xRenderComponent.v2OffsetRenderPos;
                        xAnger.xRenderComponent.Unregister();
                        Program.game.xRenderMaster.RegisterAboveSorted(xAnger.xRenderComponent);
                        Program.game.xRenderMaster.MoveAboveSortedBehind(xAnger.xRenderComponent, xRenderComponent);
                    }
                }

                // Only the server picks a target. The first player in twilight mode found in
                // dixPlayers wins because of the break.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    foreach (PlayerView xView in Program.game.dixPlayers.Values)
                    {
                        if (xView.xEntity.bInTwilightMode && iDashCooldown <= 0 && iTimeSinceIgnite > iWaitFramesBeforeDash)
                        {
                            iState = 3;
                            iCounter = 0;
                            Program.game.xSoundSystem.PlayCue("EvilMask_DashBuildup", xTransform);
                            xTargetToDashFor = xView.xEntity;

                            // Sends the orbit progress and angle, not a position, so the client
                            // rebuilds the same point against its own v2Center.
                            SendClientInstruction(1, fCurrentDistanceProgressToOrbit, fCurrentIdleRadian);
                            break;
                        }
                    }
                }
            }
            else if (iState == 3) // Target
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    xTransform.v2Pos = Vector2.Lerp(xTransform.v2Pos, v2ClientLerpTarget, 0.025f);

                // Shakes the mask by 2 units, flipping every 4 frames. Counter values 1 to 3 give
                // -2 and values 4 to 7 give 2.
                xRenderComponent.v2OffsetRenderPos.X = (iCounter / 4) % 2 == 0 ? -2 : 2;
                
                if (iCounter == iWaitAfterBuildUp)
                {
                    // The client snaps to the reported point and parks in state 4 until
                    // instruction 2 arrives with the direction.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        xTransform.v2Pos = v2ClientLerpTarget;
                        iState = 4;
                        iCounter = 0;
                    }

                    xRenderComponent.v2OffsetRenderPos.X = 0;

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // The direction is fixed from the target's position at this moment, so the
                        // dash does not track later movement.
                        v2ChosenDashDir = Utility.Normalize(xTargetToDashFor.xTransform.v2Pos - xTransform.v2Pos);
                        DoTargetEffect();

                        SendClientInstruction(2, v2ChosenDashDir.X, v2ChosenDashDir.Y);
                        iState = 5;
                        iCounter = 0;
                    }
                }
            }
            else if (iState == 4) { } // Target received state
            else if (iState == 5) // Charging
            {
                // On the server iCounter starts at 0 here, so the charge lasts 30 updates. Clients
                // start higher to make up for network delay.
                if (iCounter >= 30)
                {
                    iState = 6;
                    iCounter = 0;
                    Program.game.xSoundSystem.PlayCue("EvilMask_Dash", xTransform);
                    if (xAttackPhasePlayer != null)
                    {
                        xAttackPhasePlayer.RegisterCurrent();
                        // Clearing the hit list lets each new dash hit the same entities again.
                        xAttackPhasePlayer.lxHitEntities.Clear();
                    }
                }
            }
            else if (iState == 6) // Dash
            {
                if (iCounter % 2 == 0)
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent, 0.07f, 0.7f));

                // The distance is measured before and after the step. The mask counts as returning
                // once it was inside the ellipse or after 150 frames.
                fCurrentDistanceProgressToOrbit = ((xTransform.v2Pos - v2Center) / v2SquashFactor).Length() / fHorizontalRadian;
                bool bAlreadyReturning = fCurrentDistanceProgressToOrbit < 1f || iCounter >= 150;

                xTransform.v2Pos += v2ChosenDashDir * fDashSpeed;
                fCurrentDistanceProgressToOrbit = ((xTransform.v2Pos - v2Center) / v2SquashFactor).Length() / fHorizontalRadian;

                // The dash therefore stops when the mask crosses the ellipse again. Starting on
                // the ring at 1.0 and moving inward, the first step only brings it inside, and the
                // next frames carry it across to the far side.
                if (bAlreadyReturning && fCurrentDistanceProgressToOrbit >= 1f)
                {
                    iState = 7;
                    iCounter = 0;
                    fCurrentDistanceProgressToOrbit = 1f;
                    // Turns the stop point back into an orbit angle, so orbiting resumes from
                    // where the dash ended.
                    fCurrentIdleRadian = Utility.Vector2ToRadiansReverse((xTransform.v2Pos - v2Center) / v2SquashFactor);
                    xRenderComponent.SwitchAnimation(0);
                    iDashCooldown = iSetDashCooldownTo;

                    // Puzzle masks force the local player out of twilight mode after each dash,
                    // unless bPuzzleMask_DontSwitchFromTwilight is set.
                    if (CAS.LocalPlayer.xEntity.bInTwilightMode && bPuzzleMask && !bPuzzleMask_DontSwitchFromTwilight)
                        Program.game.ExitTwilightMode(CAS.LocalPlayer);

                    if (xAttackPhasePlayer != null)
                        xAttackPhasePlayer.UnregisterCurrent();
                }
                else if (iCounter % 2 == 0)
                    if (recSpawnFlamesWithin != Rectangle.Empty)
                        if (recSpawnFlamesWithin.Contains(Utility.Vector2ToPoint(xTransform.v2Pos)) && !Program.game._CollisionMaster_CheckVsStatic(xTransform.v2Pos, 5, 1))
                            Program.game.xEntityMaster.lxToRecall.Add(this);
            }
            else if (iState == 7) // Returning
            {
                // After iReturnFrames, which is 30 normally or 4 for puzzle masks, the mask goes
                // back to orbiting. Its cooldown was set when the dash ended.
                if (iCounter == iReturnFrames)
                {
                    iState = 2;
                    iCounter = 0;
                }
            }

            // Keeps the server position equal to the local one every frame.
            xTransform.v2ServerPos = xTransform.v2Pos;
        }

        public void CreateFire(Vector2 v2Pos)
        {
            float fWalkSpeed = fDashSpeed;
            // With the default fDashSpeed of 4, this gives 4 * 2 / 2 + 4 = 8.
            float fRadius = fWalkSpeed * 2 / 2 + 4;
            int iExistTime = iBurnDuration;

            // Only the server creates the damaging flame spell, with networking disabled on it.
            // Every machine draws the ground-burn visuals below.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                float fVelocity = 0.0f;
                float fVelocityMulti = 0f;
                int iDestroyAt = iExistTime;

                _EnemySpells_GasCloud xFireSpell = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.IndieLC_Puzzle_MaskFlesh_Flame, xSpellOwner, v2Pos, true,
                    iDestroyAt);
                xFireSpell.DisableNetwork();
                xFireSpell.fVelocity = fVelocity;
                xFireSpell.fVelocityMultiplier = fVelocityMulti;
                xFireSpell.iDestroyAt = iDestroyAt;
                (xFireSpell.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = fRadius;
                (xFireSpell.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).ibitLayers =
                    Utility.CreateIntMask((int)Collider.ColliderLayers.StaticEnvironment);
                xFireSpell.afCloudParameters = new float[] { xAttackPhasePlayer.xStats.iBaseDamage / 4, 2 * 60 };
                xFireSpell.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                xFireSpell.Setup();
            }
            // The visual patch is 7 units wider than the flame collider. With the default speed
            // its radius is 15.
            CreateBurningGroundEffect(v2Pos, fRadius + 7, iBurnDuration);
        }

        public void CreateBurningGroundEffect(Vector2 v2Pos, float fRadius, int iExistTime)
        {
            int iSquareDim = 13;

            int iBlockDimTotal = (int)(fRadius * 2);
            // The square is split into a grid of 13-unit cells. For radius 15, the side is 30,
            // giving 900 / 13 = 69 iterations at 2 per row.
            int iNumberOfBlocks = iBlockDimTotal * iBlockDimTotal / iSquareDim;
            int iNumberOfBlocksPerRow = iBlockDimTotal / iSquareDim;

            Vector2 v2TopLeft = v2Pos - new Vector2(fRadius, fRadius);
            for (int i = 0; i < iNumberOfBlocks; i++)
            {
                int iMod = i % iNumberOfBlocksPerRow;
                int iRow = i / iNumberOfBlocksPerRow;

                // Each cell is shifted back half a cell (6.5) and then jittered by 0 to 12 units,
                // so patches do not line up in a grid.
                Vector2 v2ForThisOne = v2TopLeft + new Vector2(iMod, iRow) * iSquareDim - new Vector2(iSquareDim, iSquareDim) / 2;

                v2ForThisOne += new Vector2(CAS.RandomInVisual.Next(iSquareDim), CAS.RandomInVisual.Next(iSquareDim));

                // Keeps the patches inside a circle around v2Pos. Cells whose jittered point lies
                // beyond fRadius, including the later rows in the example above, are skipped.
                if (Vector2.Distance(v2Pos, v2ForThisOne) > fRadius)
                    continue;

                SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_GhostShip_MaskGroundBurnA;
                // Picks one of three burn sprites, each with a one-in-three chance.
                int iRandom = CAS.RandomInVisual.Next(3);
                if (iRandom == 2)
                    enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_GhostShip_MaskGroundBurnB;
                else if (iRandom == 1)
                    enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_GhostShip_MaskGroundBurnC;
                SortedAnimated xOut = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2ForThisOne, enEffect));
                // A random start tick from 0 to 199 keeps neighbouring patches from animating in
                // step.
                xOut.xRenderComponent.AsAnimated().fPassedTicks = CAS.RandomInVisual.Next(200);

                Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(xOut.xRenderComponent, 15, 1f, false,
                    iExistTime, xOut), false);
                // The fourth argument grows with distance from the centre: 0 at the middle, 7 at
                // half the radius and 14 at the edge.
                Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xOut.xRenderComponent, 6, 0f,
                    (int)((Vector2.Distance(v2Pos, v2ForThisOne) / fRadius) * 14), Watchers.ScaleInRenderComponent.DimensionToScale.Both), false);

                xOut.xRenderComponent.fTwilight_TargetFadeOutAlpha = 0.3f;
                // Registers the patch with the twilight control so it fades to 0.3 alpha, as set
                // above.
                Program.game.xEntityMaster.xTwilightControl.AddRenderComponent(xOut.xRenderComponent);
            }
        }

        public void WakeUp()
        {
            // Only a dormant mask can wake. Orbiting starts later, from the wake-up animation's
            // callback.
            if (iState == 0)
            {
                Program.game.xSoundSystem.PlayCue("EvilMask_WakeUp", xTransform);
                iState = 1;
                xRenderComponent.SwitchAnimation(2);

                SendClientInstruction(0);
            }
        }

        public void Defeated()
        {
            // Any live state, including a dormant one, can be defeated. Setting -1 makes a second
            // call do nothing.
            if (iState >= 0)
            {
                Program.game.xSoundSystem.PlayCue("EvilMask_Death", xTransform);
                xRenderComponent.SwitchAnimation(3);
                iState = -1;
                iCounter = 0;
            }
        }

        public void DoTargetEffect()
        {
            for (int i = 0; i < 10; i++)
            {
                // Ten particles start at the mask, with speeds from 0 to 9 times the dash
                // direction, so they spread out along the line of the coming dash.
                _Effect_MovingAnimated xEff = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis,
                    v2ChosenDashDir * i, 12 * 2, 6 * 2, 0.9f));

                xEff.xRenderComponent.v2OffsetRenderPos = xRenderComponent.v2OffsetRenderPos + new Vector2(0f, -4f);
                xEff.xRenderComponent.fScale = 0.6f;
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Event value 0 marks the end of waking. The mask enters the orbit state and derives
            // its progress and angle from its current position, the inverse of the orbit formula.
            if (xIns.xEvent.afAlterableValues[0] == 0f)
            {
                Animation xA = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Mask/WakeUp/Down"), new Vector2(32, 33), 4, 30, 65, 61, 0, 0, 15,
                    Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 23)));
                IEffect xBehindEff = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xTransform.v2Pos, xA));
                xBehindEff.xRenderComponent.fVirtualHeight = -4;

                if (CAS.LocalPlayer.xEntity.bInTwilightMode)
                    xRenderComponent.SwitchAnimation(1);
                else
                    xRenderComponent.SwitchAnimation(0);

                iState = 2;
                iCounter = 0;
                iTimeSinceIgnite = 0;
                fCurrentDistanceProgressToOrbit = ((xTransform.v2Pos - v2Center) / v2SquashFactor).Length() / fHorizontalRadian;
                fCurrentIdleRadian = Utility.Vector2ToRadiansReverse((xTransform.v2Pos - v2Center) / v2SquashFactor);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1f)
            {
                // Event value 1 fires three green bursts that differ in their speed ranges.
                Program.game._EffectMaster_CreateParticleExplosion(xTransform.v2Pos, new List<SortedAnimated.SortedAnimatedEffects>()
                { SortedAnimated.SortedAnimatedEffects.BurningParticle_Green },
                8, 0, 1f, 0.5f, 1f, 0.9f, 45, 8, RenderMaster.SubRenderLayer.AboveSorted);
                Program.game._EffectMaster_CreateParticleExplosion(xTransform.v2Pos, new List<SortedAnimated.SortedAnimatedEffects>()
                { SortedAnimated.SortedAnimatedEffects.BurningParticle_Green },
                8, 0, 1f, 1.5f, 2.5f, 0.9f, 45, 8, RenderMaster.SubRenderLayer.AboveSorted);
                Program.game._EffectMaster_CreateParticleExplosion(xTransform.v2Pos, new List<SortedAnimated.SortedAnimatedEffects>()
                { SortedAnimated.SortedAnimatedEffects.BurningParticle_Green },
                8, 0, 1f, 2f, 3f, 0.85f, 45, 8, RenderMaster.SubRenderLayer.AboveSorted);
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
                WakeUp();
            else if (byInstructionID == 1)
            {
                fCurrentDistanceProgressToOrbit = afParams[0];
                fCurrentIdleRadian = afParams[1];
                v2ClientLerpTarget = v2Center + Utility.RadiansToVector2(fCurrentIdleRadian) * fCurrentDistanceProgressToOrbit
                    * fHorizontalRadian * v2SquashFactor;
                Program.game.xSoundSystem.PlayCue("EvilMask_DashBuildup", xTransform);

                iState = 3;
                iCounter = 0;
            }
            else if (byInstructionID == 2)
            {
                v2ChosenDashDir = new Vector2(afParams[0], afParams[1]);
                iState = 5;
                // Starting the counter at the client's delay shortens the 30-frame charge, so the
                // client dashes roughly when the server does.
                iCounter = CAS.ClientDelayInFrames;

                DoTargetEffect();
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }

        public override void OnDestroy()
        {
            // Unregisters the attack phase so the destroyed mask cannot keep dealing contact
            // damage.
            xAttackPhasePlayer.UnregisterCurrent();

            base.OnDestroy();
        }
    }
}

/*
 * Runs a charge-and-aim skill that ends in a thrown weapon projectile. Enter spawns a target
 * marker near the owner, plus colliders and effects that follow it. Update then moves the marker
 * from movement input, keeps it within fMaxRange, raises the charge level over time while EP
 * allows, and syncs the marker position over the network. EnterNewLevel changes range, glow,
 * animations and attached effects for each level. ExecuteSpellCallback builds the projectile from
 * the final level and marker position, charges EP and clears the owner's current charge. Release
 * and Abort tear down the registered colliders and render components.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// Charge state shared by the methods below: fMaxRange grows with level, xTargetEffect is the
    /// aim marker, and colCheckColliderAdjusted carries a copy of the marker position that the
    /// projectile is later aimed at.
    /// </summary>
    public class ThrowSpellCharge : TargetableSpellCharge
    {
        /// <summary>
        /// Tint applied while the level 3+ pulse runs; Detach compares the owner's color to it to
        /// decide whether the tint is still this charge's to remove.
        /// </summary>
        public Color cFlashCol = Color.LightGray;
        /// <summary>
        /// Current strength of the white flash shader; the level 3+ pulse keeps it between a
        /// minimum and maximum, and below level 3 it drains to zero.
        /// </summary>
        public float fFlashGrade;
        /// <summary>
        /// Direction of the pulse: 1 means fFlashGrade is rising, -1 means it is falling.
        /// </summary>
        public int iFlashDir = 1;

        /// <summary>
        /// Optional trail effect; when it is set, Update rotates it toward the marker and stretches
        /// its Y scale to the marker distance, and Release/Abort mark it for destruction.
        /// </summary>
        public SortedAnimated xTrailMos;


        public ItemCodex.ItemTypes enSwitchToWeapon = ItemCodex.ItemTypes.Null;
        /// <summary>
        /// Overwritten in Enter with the weapon taken from the equipment buffer, so the constructor
        /// value only lasts until the charge is entered.
        /// </summary>
        protected ItemCodex.ItemTypes enTrueWeapon = ItemCodex.ItemTypes.Null;
        /// <summary>
        /// Counts updates so the marker position is sent only on every fourth update.
        /// </summary>
        public int iNetworkCounter = 0;

        /// <summary>
        /// Sets the per-level EP costs, the base spell and the starting range of 120, then stores
        /// both weapon types.
        /// </summary>
        public ThrowSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier, ItemCodex.ItemTypes enSwitchToWeapon, ItemCodex.ItemTypes enTrueWeapon) : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Five costs indexed by charge level: Update reads liSPCosts[iChargeLevel] as the
            // price of the next level, and ExecuteSpellCallback reads liSPCosts[iChargeLevel - 1]
            // as the cost of casting at the current level; the trailing 0 fills the last index.
            this.liSPCosts = new List<int>() { SpellVariable.GetInt(SpellVariable.Handle.Spells_TitansThrow_EPL1), SpellVariable.GetInt(SpellVariable.Handle.Spells_TitansThrow_EPL2), SpellVariable.GetInt(SpellVariable.Handle.Spells_TitansThrow_EPL3), SpellVariable.GetInt(SpellVariable.Handle.Spells_TitansThrow_EPL4), 0 };

            enBaseSpell = SpellCodex.SpellTypes._Skill_TwoHanded_Throw;

            fMaxRange = 120;
            this.iMaxChargeLevel = iMaxChargeLevel;

            this.enSwitchToWeapon = enSwitchToWeapon;

            this.enTrueWeapon = enTrueWeapon;

            OnConstructed();
        }

        /// <summary>
        /// Applies the visual and range changes for reaching iLevel and then defers to the base
        /// class; each level only adds to what earlier levels set, e.g. level 5 leaves fMaxRange at
        /// the 180 set by level 4.
        /// </summary>
        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            // Level 2 switches the owner to the charged pose and slows animation to 0.7; Update
            // then raises it by 0.005 per update up to at least 1.1, which takes 80 updates from
            // 0.7.
            if (iLevel == 2)
            {
                if (bLocalOrServer)
                {
                    // The animation id is offset by the owner's current animation direction so the
                    // facing is kept.
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(658 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                // Set on every machine, while the pose switch above only happens locally or on the
                // server.
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;

                //Update animation of powerballs
                float _fPassedTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = _fPassedTicks;
            }
            else if (iLevel == 3)
            {
                if (bLocalOrServer)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(658 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }

                // Level 3 widens the throw range from 120 to 150 and adds the first glow stage.
                fMaxRange = 150;

                //Update animation of powerballs
                float _fPassedTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = _fPassedTicks;

                // The glow stages at levels 3, 4 and 5 differ only in their fourth argument (1, 2,
                // 3) and their SetExtraInfo values.
                GlowParameters xGP = new GlowParameters(Color.White, new Vector2(1f / 150, 1f / 150), 0.0f, 1, new float[] { 1.0f, 0.5f, 0.25f });
                xGP.SetExtraInfo(1.0f, 30, 10, 0.1f, 0.5f, 130);
                xGlowPartial = new GlowPartial(5, Color.LightGray, xGP);

                // The new glow is added to the owner each time a glowing level is entered.
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);


                (xTargetEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                // Makes the marker fully opaque from level 3 on.
                xTargetEffect.xRenderComponent.fAlpha = 1f;
            }
            else if (iLevel == 4)
            {
                // Level 4 extends the range to 180.
                fMaxRange = 180;

                // Unlike levels 2 and 3, the pose is only changed here while the owner's current
                // move can be cancelled.
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(658 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }

                GlowParameters xGP = new GlowParameters(Color.White, new Vector2(1f / 150, 1f / 150), 0.0f, 2, new float[] { 1.0f, 0.5f, 0.25f });
                xGP.SetExtraInfo(1.0f, 30, 20, 0.4f / 2, 0.5f, 105);
                xGlowPartial = new GlowPartial(5, Color.LightGray, xGP);

                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);

                //Update animation of powerballs
                float _fPassedTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = _fPassedTicks;


                // The buff effect shares the owner's transform so it follows the owner, and is
                // drawn one unit of virtual height above the owner.
                IEffect xNewEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Weapon, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                (xNewEffect as SortedAnimated).xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
                (xNewEffect as SortedAnimated).xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
                // Stored with the other attached effects, the same list the power balls are put
                // in.
                lxAttachedEffects.Add((xNewEffect as SortedAnimated));



            }
            else if (iLevel == 5)
            {
                // Level 5 changes only the glow; range and animations stay as level 4 left them.
                GlowParameters xGP = new GlowParameters(Color.White, new Vector2(1f / 150, 1f / 150), 0.0f, 3, new float[] { 1.0f, 0.5f, 0.25f });
                xGP.SetExtraInfo(1.0f, 30, 30, 0.3f, 0.6f, 80);
                xGlowPartial = new GlowPartial(5, Color.LightGray, xGP);

                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            // Runs last, after all level-specific changes are in place.
            base.EnterNewLevel(iLevel, bSend);
        }

        /// <summary>
        /// Server side of instruction 100, which Update sends with the marker's X and Y; the
        /// request is dropped unless two finite values are given, and the position is clamped to
        /// fMaxRange around the owner before it moves the marker.
        /// </summary>
        public override void RequestFromClient(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 100)
            {
                // NaN or infinite values would otherwise reach the distance and normalize steps
                // below.
                if (afParams == null || afParams.Length < 2 || !IsFinite(afParams[0]) || !IsFinite(afParams[1]))
                    return;

                Vector2 v2Requested = new Vector2(afParams[0], afParams[1]);
                Vector2 v2Owner = xOwnerView.xEntity.xTransform.v2Pos;
                // Example: owner at (0,0), fMaxRange 120, request (200,0): the distance 200
                // exceeds 120, so the target becomes (1,0)*120 + (0,0) = (120,0).
                if (Vector2.Distance(v2Requested, v2Owner) > fMaxRange)
                {
                    v2Requested = Vector2.Normalize(v2Requested - v2Owner) * fMaxRange + v2Owner;
                }

                // SetBoth is used here, where Update writes v2Pos directly.
                xTargetEffect.xTransform.SetBoth(v2Requested);
            }
        }

        /// <summary>
        /// True for any float that is neither NaN nor positive or negative infinity.
        /// </summary>
        private static bool IsFinite(float f)
        {
            return !float.IsNaN(f) && !float.IsInfinity(f);
        }

        /// <summary>
        /// Per-update charge logic: handle a pending release, steer and clamp the marker, face the
        /// owner toward it, sync it over the network, drive the flash, trail and collider, and
        /// level up when the timer and EP allow.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // A release flagged by the base class is carried out at the start of the next update.
            if (bReleaseHammer)
            {
                Release();
            }

            // Once casting has begun, nothing below runs, so the marker, level and flash are
            // frozen.
            if (bInCast)
                return;

            // Marker speed scales with attack speed, e.g. factor 1.2 gives 3.6 units per update on
            // each pressed axis, so diagonal input moves on both axes before the range clamp.
            float fSpeed = 3 * xOwnerView.xEntity.xBaseStats.fAttackSPDFactor;

            if (xOwnerView.xEntity.xInput.bMoveRight)
                xTargetEffect.xTransform.v2Pos.X += fSpeed;
            if (xOwnerView.xEntity.xInput.bMoveLeft)
                xTargetEffect.xTransform.v2Pos.X -= fSpeed;
            if (xOwnerView.xEntity.xInput.bMoveUp)
                xTargetEffect.xTransform.v2Pos.Y -= fSpeed;
            if (xOwnerView.xEntity.xInput.bMoveDown)
                xTargetEffect.xTransform.v2Pos.Y += fSpeed;

            // This distance is taken before clamping and is reused later as the trail length.
            float fDistance_Buffer = Vector2.Distance(xTargetEffect.xTransform.v2Pos, xOwnerView.xEntity.xTransform.v2Pos);
            // Same clamp as in RequestFromClient, applied locally each update.
            if (fDistance_Buffer > fMaxRange)
            {
                xTargetEffect.xTransform.v2Pos = Vector2.Normalize(xTargetEffect.xTransform.v2Pos - xOwnerView.xEntity.xTransform.v2Pos) * fMaxRange + xOwnerView.xEntity.xTransform.v2Pos;
            }

            Vector2 v2Direction = Vector2.Normalize(xTargetEffect.xTransform.v2Pos - xOwnerView.xEntity.xTransform.v2Pos);
            // The nearest animation direction to the owner-to-marker vector decides which way the
            // owner faces.
            byte byAnimDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2Direction);

            // The pose only changes when the facing changes: the charged pose (658 plus direction)
            // from level 2, otherwise the pre-charge pose (654 plus direction) once startup has
            // ended.
            if (bLocalOrServer && byAnimDir != xOwnerView.xEntity.byAnimationDirection)
            {
                if (iChargeLevel >= 2)
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(658 + byAnimDir), Animation.CancelOptions.IgnoreIfPlaying);
                else if (bStartupOver == true)
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(654 + byAnimDir), Animation.CancelOptions.IgnoreIfPlaying);
            }

            // Every fourth update sends instruction 100 with the marker position, which
            // RequestFromClient validates and applies.
            iNetworkCounter++;

            if (iNetworkCounter % 4 == 0)
            {
                SendServerRequest(100, new float[] { xTargetEffect.xTransform.v2Pos.X, xTargetEffect.xTransform.v2Pos.Y });
            }

            // This fade runs only below level 3, so it does not fight the level 3+ pulse below; any
            // leftover flash drains by 0.05 per update and the effect is cleared once it reaches zero.
            if (fFlashGrade > 0 && iChargeLevel < 3)
            {
                // Example: a leftover grade of 0.12 is lowered to 0.07, then 0.02, then -0.03, and
                // on that third step the effect is cleared.
                fFlashGrade -= 0.05f;
                // The shader is re-applied on each step so the WhiteGrade parameter below takes
                // effect.
                xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);

                xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;

                if (fFlashGrade <= 0)
                    xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }

            // Points the trail from the owner toward the marker, a quarter turn added to the
            // direction angle, and sets its length to the unclamped distance truncated to an
            // integer.
            if (xTrailMos != null)
            {
                float fRotation = Utility.Vector2ToRadiansReverse(Vector2.Normalize(xTargetEffect.xTransform.v2Pos - xOwnerView.xEntity.xTransform.v2Pos)) + (float)Math.PI / 2;

                xTrailMos.xRenderComponent.fRotation = fRotation;

                xTrailMos.xRenderComponent.v2Scale.Y = (int)(fDistance_Buffer);
            }

            // colCheckColliderAdjusted has its own transform, created in Enter, so it must be
            // copied from the marker each update; ExecuteSpellCallback aims at this copy.
            colCheckColliderAdjusted.xMountTransform.v2Pos = xTargetEffect.xTransform.v2Pos;

            // Level up when the timer passes 25 times the speed modifier (e.g. modifier 0.8 gives
            // more than 20 updates), the max level is not reached, this is the local or server
            // side, and the owner has at least the EP listed for the current level.
            if (iCounter > 25f * fChargeSpeedModifier && iChargeLevel < iMaxChargeLevel && bLocalOrServer && xOwnerView.xEntity.xBaseStats.iEP >= this.liSPCosts[this.iChargeLevel])
            {
                iChargeLevel++;
                iCounter = 0;

                // Passes true, where the mirrored call in InstructionsFromServer passes false.
                EnterNewLevel(iChargeLevel, true);

            }


            if (iChargeLevel >= 2 && xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
            {
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
            }

            // From level 3 the white flash pulses between 0.05 and a peak that rises with level:
            // 0.20 at level 3 by 0.01 per update, 0.30 at level 4 by 0.015, and 0.40 at level 5 by
            // 0.02.
            if (iChargeLevel >= 3)
            {
                float fClickGradeMax = 0.20f;
                float fClickGradeMin = 0.05f;
                float fClickGradeChange = 0.01f;


                // Level 4 keeps the 0.05 minimum but raises the peak and the step.
                if (iChargeLevel == 4)
                {
                    fClickGradeMax = 0.30f;
                    fClickGradeChange = 0.015f;
                }

                // Level 5 raises the peak and step again.
                if (iChargeLevel == 5)
                {
                    fClickGradeMax = 0.40f;
                    fClickGradeChange = 0.020f;
                }

                // Example at level 3 rising from 0.19: it goes to 0.20, then 0.21, which passes
                // the peak, so it is clamped to 0.20 and the direction turns down.
                if (iFlashDir == 1)
                {
                    fFlashGrade += fClickGradeChange;

                    if (fFlashGrade > fClickGradeMax)
                    {
                        iFlashDir = -1;
                        fFlashGrade = fClickGradeMax;
                    }
                }
                else
                {
                    fFlashGrade -= fClickGradeChange;


                    // On the way down, passing the 0.05 minimum clamps the grade there and turns
                    // the direction back up.
                    if (fFlashGrade < fClickGradeMin)
                    {
                        iFlashDir = 1;
                        fFlashGrade = fClickGradeMin;
                    }
                }


                // Tints the owner with cFlashCol so Detach can later recognise the tint as this
                // charge's.
                xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;
                xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);

                xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
            }
        }

        /// <summary>
        /// Client side of server instructions: 1 mirrors a release and 2 mirrors a level change
        /// with the level in afParams[0]. The local or server side skips both, since it already did
        /// that work itself.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);
            switch (byInstructionID)
            {
                case 1:
                    if (!bLocalOrServer)
                    {
                        Release();
                    }
                    break;

                case 2:
                    {
                        if (!bLocalOrServer)
                        {
                            EnterNewLevel((int)afParams[0], false);
                        }

                        break;
                    }


                default:
                    break;
            }
        }

        /// <summary>
        /// Unregisters the three colliders and the null-texture render component that Enter
        /// registered, and marks the trail for destruction, before the base class finishes the
        /// abort.
        /// </summary>
        public override void Abort()
        {
            Program.GetTheGame().xCollisionMaster.UnregisterCollider(colCheckCollider);
            Program.GetTheGame().xCollisionMaster.UnregisterCollider(colHeightMan);
            Program.GetTheGame().xCollisionMaster.UnregisterCollider(colCheckColliderAdjusted);

            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(rcTroll);

            if (xTrailMos != null)
                xTrailMos.bToBeDestroyed = true;

            base.Abort();
        }

        /// <summary>
        /// Removes the flash tint and shader only if the owner's color is still cFlashCol, so a
        /// different color set elsewhere, such as the white set in OnAnimationCallback, is left
        /// alone.
        /// </summary>
        public override void Detach()
        {
            base.Detach();

            if (xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
            {
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }

        /// <summary>
        /// Creates the marker, swaps in the buffered weapon, starts the charge pose and power
        /// balls, places the marker 20 units ahead of the owner, and registers the colliders and
        /// the sorting render component that follow it.
        /// </summary>
        public override void Enter(PlayerView xOwnerView)
        {
            // Only the owning local player keeps the marker visible; for other players its render
            // component is unregistered further down.
            bool bLocalPlayerIsOwnerThing = Program.GetTheGame().xLocalPlayer == xOwnerView;

            xTargetEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeTarget_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            // The displayed weapon is set on the owner's renderer before the equipped weapon is
            // replaced by the buffered one.
            Program.GetTheGame().xWeaponAssetLibrary.SetPRCWeapon(xOwnerView.xEntity.xRenderComponent, xOwnerView.xEquipment.DisplayWeapon.enItemType);
            xOwnerView.xEquipment.xWeapon = xOwnerView.xEquipment.xBufferWeapon;


            // Replaces the weapon type passed to the constructor.
            this.enTrueWeapon = xOwnerView.xEquipment.xWeapon.enItemType;

            base.Enter(xOwnerView);

            // Playback speed is 1 + (1 - fChargeSpeedModifier), e.g. a modifier of 0.8 plays the
            // startup at 1.2 speed.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(650 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1f + (1f - this.fChargeSpeedModifier));


            xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Weapon, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            // Sharing the owner's transform keeps the power balls on the owner without per-update
            // copying.
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;

            lxAttachedEffects.Add(xefPowerBalls);

            if (!bLocalPlayerIsOwnerThing)
                Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xTargetEffect.xRenderComponent);

            // The starting marker position is 20 units from the owner in the facing direction.
            xTargetEffect.xTransform = new TransformComponent(xOwnerView.xEntity.xTransform.v2Pos + (Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection) * 20));
            xTargetEffect.xRenderComponent.xTransform = xTargetEffect.xTransform;

            colCheckCollider = new SphereCollider(12, new Vector2(0f, 0f), xTargetEffect.xTransform, 0f, xTargetEffect);
            colCheckCollider.ibitLayers = xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;

            Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(colCheckCollider);

            Program.game.xCollisionMaster.RegisterHitboxCollider(colCheckCollider, Collider.ColliderLayers.HeighDifferenceIntercept, false);
            colCheckCollider.bReceiveSpecialOnly = true;
            colCheckCollider.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
            // If that start point overlaps static outlines, the marker is pulled back onto the
            // owner.
            if (Program.GetTheGame()._CollisionMaster_CheckVsStatic(colCheckCollider))
            {
                xTargetEffect.xTransform.SetBoth(xOwnerView.xEntity.xTransform.v2Pos);
            }

            // A separate transform, so this collider does not move with the marker by itself;
            // Update copies the position into it each update.
            TransformComponent _trComponent = new TransformComponent(xTargetEffect.xTransform.v2Pos);

            colCheckColliderAdjusted = new SphereCollider(6, new Vector2(0f, 0f), _trComponent, 0f, new IEntity());
            // A mask built with Utility.CreateIntMask(31).
            colCheckColliderAdjusted.ibitLayers = Utility.CreateIntMask(31);

            Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(colCheckColliderAdjusted);

            // Shares the marker's transform and the owner's current collider layer;
            // ExecuteSpellCallback copies its layers onto the projectile's colliders.
            colHeightMan = new SphereCollider(12, new Vector2(0f, 0f), xTargetEffect.xTransform, 0f, xTargetEffect);
            colHeightMan.ibitLayers = xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;

            Program.GetTheGame().xCollisionMaster.RegisterHitboxCollider(colHeightMan, Collider.ColliderLayers.HeighDifferenceIntercept, false);

            // Drawn with the null texture and follows the marker with height re-sorting;
            // ExecuteSpellCallback reads its fVirtualHeight for the projectile.
            rcTroll = new StaticRenderComponent(RenderMaster.txNullTex);

            rcTroll.xTransform = xTargetEffect.xTransform;
            rcTroll.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            rcTroll.bReSortHeight = true;
            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(rcTroll);

        }

        /// <summary>
        /// Ends the charge without casting if it has not cast yet: it leaves a fading marker
        /// effect, tells clients to release (instruction 1), plays the release animation at attack
        /// speed and aborts.
        /// </summary>
        public override void Release()
        {
            // Once ExecuteSpellCallback has set bCasted, a later release does nothing.
            if (bCasted)
            {
                return;
            }

            base.Release();

            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTargetEffect.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorSmallTargetFade, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            if (xTrailMos != null)
                xTrailMos.bToBeDestroyed = true;

            SendClientInstruction(1, new float[] { });

            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(240 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, xOwnerView.xEntity.xBaseStats.fAttackSPDFactor);


            Abort();
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {

            if (iChargeLevel >= 2)
            {
                xOwnerView.xEntity.SetWhateverFlash(10, 5);
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;

                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Weapons, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
        }

        /// <summary>
        /// Fires the throw: the physical-cast hook runs on every machine, but only the local or
        /// server side builds the projectile, sets its damage and collision, charges EP and closes
        /// the charge.
        /// </summary>
        public override void ExecuteSpellCallback()
        {
            xOwnerView.xEntity.bTwoHandDisabled = true;

            Program.game._Player_PhysicalSpellCast(xOwnerView, iChargeLevel, enBaseSpell);

            if (!bLocalOrServer)
                return;

            // Base speed 10, scaled by attack speed, e.g. factor 1.5 gives 15.
            float fVelocity = 10; //This is Titan's Throw

            fVelocity *= xOwnerView.xEntity.xBaseStats.fAttackSPDFactor;


            // Spawn offset from the owner by facing; directions other than 1, 2 and 3 use (0, -8).
            Vector2 v2OffsetModifier = new Vector2(0f, -8f);

            if (xOwnerView.xEntity.byAnimationDirection == 1)
                v2OffsetModifier = new Vector2(8f, -9f);
            else if (xOwnerView.xEntity.byAnimationDirection == 2)
                v2OffsetModifier = new Vector2(0f, 4f);
            else if (xOwnerView.xEntity.byAnimationDirection == 3)
                v2OffsetModifier = new Vector2(-6f, 3f);

            Vector2 v2Target = new Vector2(colCheckColliderAdjusted.xMountTransform.v2Pos.X, colCheckColliderAdjusted.xMountTransform.v2Pos.Y);

            // A target closer than 20 units is pushed out to exactly 20 along the same direction.
            if (Vector2.Distance(v2Target, xOwnerView.xEntity.xTransform.v2Pos) < 20)
            {
                v2Target = xOwnerView.xEntity.xTransform.v2Pos + (Utility.Normalize(v2Target - xOwnerView.xEntity.xTransform.v2Pos) * 20);
            }

            _Spells_ThrowInstance xPhysP;

            // Hosts create the networked instance with the full parameter list; a client creates a
            // temporary, local-only copy flagged as client-owned, tied to the server's by
            // byTemporaryClientID.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xPhysP = (_Spells_ThrowInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Skill_TwoHanded_Throw, xOwnerView.xEntity, xOwnerView.xEntity.xTransform.v2Pos + v2OffsetModifier, true, fVelocity, this.byClientIDForTemporarySpell, iChargeLevel, v2Target.X, v2Target.Y, (int)xOwnerView.xEquipment.DisplayWeapon.enItemType, xOwnerView.xEntity.byPlayerNumberOnServer);
            }
            else
            {
                xPhysP = (_Spells_ThrowInstance)Program.GetTheGame()._EntityMaster_AddTemporarySpellInstance(SpellCodex.SpellTypes._Skill_TwoHanded_Throw, xOwnerView.xEntity, xOwnerView.xEntity.xTransform.v2Pos + v2OffsetModifier);
                xPhysP.bClientIsOwner = true;
                xPhysP.bLocalOnly = true;
            }

            xPhysP.byTemporaryClientID = byClientIDForTemporarySpell;

            // Damage example: iATK 100 at level 3 gives 350, then spell level 2 gives (int)(350 *
            // 1.035) = 362, plus 2 * 3 = 368 max and 184 min. Levels other than 2, 3 and 4 keep
            // the 2.4 factor.
            int iMaxVal = (int)(xOwnerView.xEntity.xBaseStats.iATK * 2.4f);

            if (iChargeLevel == 2)
                iMaxVal = (int)(xOwnerView.xEntity.xBaseStats.iATK * 2.6f * 1.35f);

            if (iChargeLevel == 3)
                iMaxVal = (int)(xOwnerView.xEntity.xBaseStats.iATK * 3.5f);

            if (iChargeLevel == 4)
                iMaxVal = (int)(xOwnerView.xEntity.xBaseStats.iATK * 4f);

            iMaxVal = (int)(iMaxVal * (1f + 0.0175f * this.iSpellLevel));

            //Adding spell level
            iMaxVal += this.iSpellLevel * 3;

            xPhysP.iMinDamage = iMaxVal / 2;
            xPhysP.iMaxDamage = iMaxVal;

            xPhysP.fMaxDistance = fMaxRange;

            xPhysP.xSpellOwner = xOwnerView.xEntity;


            xPhysP.fVelocity = fVelocity;
            xPhysP.iPowerLevel = iChargeLevel;

            // Both attack phases take the layer bits of colHeightMan, which holds the owner's
            // collider layer from Enter.
            xPhysP.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xPhysP.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = colHeightMan.ibitLayers;

            xPhysP.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xPhysP.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            // Players are only hit when PvP is enabled in the session.
            if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
                xPhysP.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);


            xPhysP.xAttackPhaseEnemy.xStats.fKnockBack = 34;
            xPhysP.xAttackPhaseEnemy.xStats.iBaseDamage = iMaxVal;
            xPhysP.xAttackPhaseEnemy.xStats.iBreakingPower = 2;


            xPhysP.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Neutral;
            xPhysP.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Physical;
            xPhysP.xAttackPhaseEnemy.xStats.enAttackCategory = AttackStats.Category.Skill;

            xPhysP.fInitialDistance = Vector2.Distance(v2Target, xOwnerView.xEntity.xTransform.v2Pos);

            // Armor penetration is set only for levels 2, 3 and 4; at any other level it keeps
            // whatever value the projectile already has.
            if (iChargeLevel == 2)
                xPhysP.xAttackPhaseEnemy.xStats.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level2);
            if (iChargeLevel == 3)
                xPhysP.xAttackPhaseEnemy.xStats.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level3);
            if (iChargeLevel == 4)
                xPhysP.xAttackPhaseEnemy.xStats.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level4);

            xPhysP.xAttackPhaseEnemy.xStats.iBonusCritFlat = 0;

            // With combo starter active, flat crit bonus is the talent's extra chance times its
            // skill level; otherwise it stays 0.
            if (xOwnerView.xEntity.iComboStarterActive > 0)
            {
                int iCritBonus = (int)(SpellVariable.Get(SpellVariable.Handle.Talent_ComboStarter_ExtraCritChance) * xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Melee_ComboStarter));

                xPhysP.xAttackPhaseEnemy.xStats.iBonusCritFlat = iCritBonus;
            }

            // Runs after the base stats above are filled in, so it works on the final skill
            // values.
            Program.game._Player_AdjustAttackStatsOfSpellOrSkill(xOwnerView, iChargeLevel, xPhysP.xAttackPhaseEnemy.xStats, enBaseSpell);


            xPhysP.enWeapon = xOwnerView.xEquipment.DisplayWeapon.enItemType;



            // The environment phase hits static scenery with breaking power 5, where the enemy
            // phase uses 2.
            xPhysP.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
            xPhysP.xAttackPhaseEnvironment.xStats.iBreakingPower = 5;


            xPhysP.xRenderComponent.fVirtualHeight = this.rcTroll.fVirtualHeight;
            xPhysP.xRenderComponent.bReSortHeight = true;

            xPhysP.iChargeLevel = iChargeLevel;

            // At level 3 the projectile uses animation 2 and its enemy hit sphere grows by 5.
            if (iChargeLevel == 3)
            {
                xPhysP.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                (xPhysP.xAttackPhaseEnemy.lxCurrentColliders[0] as SphereCollider).fRadius += 5;
            }

            // The projectile records the same cost the host removes below; clients do not remove
            // EP themselves.
            xPhysP.iCastEPCost = this.liSPCosts[this.iChargeLevel - 1];

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xOwnerView.xEntity.xBaseStats.RemoveEP(this.liSPCosts[this.iChargeLevel - 1]);
            }

            // Set before the final steps so any later Release returns at once.
            bCasted = true;

            xPhysP.v2Target = v2Target;
            xPhysP.v2Direction = Vector2.Normalize(xPhysP.v2Target - xPhysP.xTransform.v2Pos);

            // Clearing the owner's current charge ends this charge, and instruction 255 is then
            // sent to clients.
            xOwnerView.xEntity.xCurrentSpellCharge = null;

            SendClientInstruction(255, new float[0]);
        }
    }
}

/*
 * Charges an earth spike spell. While the charge is held, movement input steers a target marker
 * that stays within 200 units of the owner, and a timer raises the charge level whenever the owner
 * has enough EP. Each new level swaps animations, glows and flash effects. Enter builds the
 * marker, the colliders and a render component, and later steps read their position and virtual
 * height. Update moves the marker, sends its position to the server every fourth update as
 * instruction 100, and raises levels. On a non-client, ExecuteSpellCallback spawns the spike
 * instance, sets its damage, layers and radius from the charge level, and spends that level's EP.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace SoG
{
    public class EarthSpikeSpellCharge : TargetableSpellCharge
    {
        /// <summary>
        /// Current white-flash strength, written to the "WhiteGrade" shader parameter. Below level
        /// 3 it fades by 0.05 per update. From level 3 it swings between a lower bound of 0.05 and
        /// an upper bound that depends on the level.
        /// </summary>
        public float fFlashGrade;
        /// <summary>
        /// Counts Update calls past the cast check. Whenever it is a multiple of 4, the marker
        /// position is sent with instruction 100.
        /// </summary>
        public int iNetworkCounter;
        /// <summary>
        /// Direction of the flash swing: 1 raises fFlashGrade and -1 lowers it.
        /// </summary>
        public int iFlashDir = 1;
        /// <summary>
        /// Tint put on the owner while flashing from level 3. Detach compares the owner's colour
        /// with it to decide whether the flash still needs clearing.
        /// </summary>
        public Color cFlashCol = Color.Green;

        /// <summary>
        /// liSPCosts is indexed by charge level. Update checks liSPCosts[iChargeLevel] before
        /// rising one level, and ExecuteSpellCallback charges liSPCosts[iChargeLevel - 1]. The cost
        /// checked on the way into a level is therefore the one paid when casting at it. For
        /// example, at level 1 Update needs EP of at least the EPL2 entry, and a level 2 cast
        /// removes that same entry. The fifth entry, 0, makes the step from level 4 to 5 and a
        /// level 5 cast free.
        /// </summary>
        public EarthSpikeSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier) : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            this.liSPCosts = new List<int>() {
                SpellVariable.GetInt(SpellVariable.Handle.Spells_EarthSpike_EPL1),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_EarthSpike_EPL2),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_EarthSpike_EPL3),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_EarthSpike_EPL4),
                0
            };
            this.enBaseSpell = SpellCodex.SpellTypes._Magic_Earth_EarthSpike;
            // Update pulls the marker back onto this radius around the owner whenever it strays
            // further.
            this.fMaxRange = 200;
            this.iMaxChargeLevel = iMaxChargeLevel;
            this.bIsMagicSpell = true;
            this.OnConstructed();
        }

        /// <summary>
        /// Applies the visuals for a newly reached level, then calls the base method last. Update
        /// calls it with bSend true when the level rises on the local or server copy. Remote copies
        /// get here through instruction 2 with bSend false.
        /// </summary>
        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            if (iLevel == 2)
            {
                // Only the local or server copy switches the owner's animation. The animation id
                // is 528 plus the facing direction at levels 2, 3 and 4.
                if (this.bLocalOrServer)
                    this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                // Slows the owner's animation. From level 2, Update adds 0.005 per update until it
                // passes 1.1.
                this.xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;
                // The tick count is read before the switch and written back after it, so the power
                // balls keep their phase instead of restarting the animation.
                float fTick = ((AnimatedRenderComponent)this.xefPowerBalls.xRenderComponent).fPassedTicks;
                ((AnimatedRenderComponent)this.xefPowerBalls.xRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                ((AnimatedRenderComponent)this.xefPowerBalls.xRenderComponent).fPassedTicks = fTick;
            }
            else if (iLevel == 3)
            {
                if (this.bLocalOrServer)
                    this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                float fTick = ((AnimatedRenderComponent)this.xefPowerBalls.xRenderComponent).fPassedTicks;
                ((AnimatedRenderComponent)this.xefPowerBalls.xRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                ((AnimatedRenderComponent)this.xefPowerBalls.xRenderComponent).fPassedTicks = fTick;

                // From level 3, each level adds a new lime-green glow to the owner through
                // AddSmallGlow. xGlowPartial keeps only the latest one. The effect type, from
                // penta to octo to hexadeca, and the extra values change per level.
                GlowParameters xParams = new GlowParameters(Color.White, new Vector2(1/150.0f, 1/150.0f), 0, (int)GlowParameters.GlowEffectType.PulsatingPenta, new float[] { 1.0f, 0.5f, 0.25f });
                xParams.SetExtraInfo(1.0f, 30, 10, 0.1f, 0.5f, 130);
                this.xGlowPartial = new GlowPartial(5, Color.LimeGreen, xParams);
                this.xOwnerView.xEntity.AddSmallGlow(this.xGlowPartial);

                ((AnimatedRenderComponent)this.xTargetEffect.xRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                // The target marker switches animation and becomes fully opaque from level 3.
                this.xTargetEffect.xRenderComponent.fAlpha = 1.0f;
            }
            else if (iLevel == 4)
            {
                if (this.bLocalOrServer)
                    this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                GlowParameters xParams = new GlowParameters(Color.White, new Vector2(1 / 150.0f, 1 / 150.0f), 0, (int)GlowParameters.GlowEffectType.PulsatingOctoot, new float[] { 1.0f, 0.5f, 0.25f });
                xParams.SetExtraInfo(1.0f, 30, 20, 0.2f, 0.5f, 105);
                this.xGlowPartial = new GlowPartial(5, Color.LimeGreen, xParams);
                this.xOwnerView.xEntity.AddSmallGlow(this.xGlowPartial);

                float fTick = ((AnimatedRenderComponent)this.xefPowerBalls.xRenderComponent).fPassedTicks;
                ((AnimatedRenderComponent)this.xefPowerBalls.xRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                ((AnimatedRenderComponent)this.xefPowerBalls.xRenderComponent).fPassedTicks = fTick;

                // This level 4 effect shares the owner's transform, so it follows the owner. It is
                // drawn one virtual height unit above the owner and is kept in lxAttachedEffects
                // like the power balls.
                SortedAnimated xBloat = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Earth));
                xBloat.xRenderComponent.xTransform = this.xOwnerView.xEntity.xTransform;
                xBloat.xRenderComponent.fVirtualHeight = this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;
                this.lxAttachedEffects.Add(xBloat);

            }
            else if (iLevel == 5)
            {
                // Level 5 only adds the strongest glow. Neither the owner's animation nor the
                // power balls change.
                GlowParameters xParams = new GlowParameters(Color.White, new Vector2(1 / 150.0f, 1 / 150.0f), 0, (int)GlowParameters.GlowEffectType.PulsatingHexadeca, new float[] { 1.0f, 0.5f, 0.25f });
                xParams.SetExtraInfo(1.0f, 30, 30, 0.3f, 0.6f, 80);
                this.xGlowPartial = new GlowPartial(5, Color.LimeGreen, xParams);
                this.xOwnerView.xEntity.AddSmallGlow(this.xGlowPartial);
            }

            base.EnterNewLevel(iLevel, bSend);
        }

        /// <summary>
        /// Instruction 100 carries a marker position as X and Y, sent from Update. The receiving
        /// side places its marker there directly. Other ids are ignored.
        /// </summary>
        public override void RequestFromClient(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 100)
            {
                this.xTargetEffect.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
            }
        }

        /// <summary>
        /// Runs once per tick. The marker is steered and clamped first, then the position is synced
        /// and the charge level may rise, and the flash visuals come last.
        /// </summary>
        public override void Update()
        {
            // Base number of updates per level before the speed modifier. With
            // fChargeSpeedModifier 0.8, for example, iCounter must exceed 28.
            float fCastTime = 35.0f;
            
            base.Update();

            // Once bInCast is set, nothing below runs, so the marker freezes and levels stop
            // rising.
            if (this.bReleaseHammer)
                this.Release();

            if (this.bInCast)
                return;

            // Each held direction moves the marker by 3 times the cast speed factor. A diagonal
            // moves both axes, so it travels about 1.41 times as far.
            float fAdjustedCastStep = 3.0f * this.xOwnerView.xEntity.xBaseStats.fCastSPDFactor;

            if (this.xOwnerView.xEntity.xInput.bMoveRight)
                this.xTargetEffect.xTransform.v2Pos.X += fAdjustedCastStep;
            if (this.xOwnerView.xEntity.xInput.bMoveLeft)
                this.xTargetEffect.xTransform.v2Pos.X -= fAdjustedCastStep;
            if (this.xOwnerView.xEntity.xInput.bMoveUp)
                this.xTargetEffect.xTransform.v2Pos.Y -= fAdjustedCastStep;
            if (this.xOwnerView.xEntity.xInput.bMoveDown)
                this.xTargetEffect.xTransform.v2Pos.Y += fAdjustedCastStep;

            // Clamp example: owner at (0,0) and marker at (300,0) gives distance 300 > 200, so the
            // marker moves to (200,0). A marker on top of the owner has distance 0 and is never
            // normalised.
            float fDistance = Vector2.Distance(this.xTargetEffect.xTransform.v2Pos, this.xOwnerView.xEntity.xTransform.v2Pos);

            if (fDistance > this.fMaxRange)
            {
                Vector2 xNewPosition = Vector2.Normalize(this.xTargetEffect.xTransform.v2Pos - this.xOwnerView.xEntity.xTransform.v2Pos) * this.fMaxRange + this.xOwnerView.xEntity.xTransform.v2Pos;
                this.xTargetEffect.xTransform.v2Pos = xNewPosition;
            }

            this.iNetworkCounter++;
            if (this.iNetworkCounter % 4 == 0)
            {
                this.SendServerRequest(100, new float[] { this.xTargetEffect.xTransform.v2Pos.X, this.xTargetEffect.xTransform.v2Pos.Y });
            }

            //Flash
            if (this.fFlashGrade > 0 && this.iChargeLevel < 3)
            {
                // Below level 3, a leftover flash grade fades by 0.05 per update, and the effect
                // is cleared once it reaches zero or less. From level 3 this block is skipped and
                // the swing further down takes over.
                this.fFlashGrade -= 0.05f;

                this.xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                this.xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = this.fFlashGrade;
                if (this.fFlashGrade <= 0)
                    this.xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }

            //Spawntransporter
            this.colCheckColliderAdjusted.xMountTransform.v2Pos = this.xTargetEffect.xTransform.v2Pos;

            // A level is gained when all of these hold: the counter is past the per-level time,
            // the level is below the maximum, this is the local or server copy, and EP covers the
            // next level's cost. Resetting iCounter makes every level take the full time again.
            if (this.iCounter > fCastTime * this.fChargeSpeedModifier && this.iChargeLevel < this.iMaxChargeLevel && this.bLocalOrServer && this.xOwnerView.xEntity.xBaseStats.iEP >= this.liSPCosts[this.iChargeLevel])
            {
                ++this.iChargeLevel;
                this.iCounter = 0;
                this.EnterNewLevel(this.iChargeLevel, true);
            }

            if (iChargeLevel >= 2 && this.xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
                this.xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;

            // fFlashMin is the upper turning point and fFlashMax the lower one. At level 3 the
            // grade climbs 0.01 per update to 0.2, is clamped and flips, then falls back to 0.05.
            // That is roughly 15 updates each way.
            if (iChargeLevel >= 3)
            {
                float fFlashMin = 0.2f;
                float fFlashMax = 0.05f;
                float fFlashSpeed = 0.01f;
                // Higher levels raise the peak of the swing and make it faster.
                if (iChargeLevel == 4)
                {
                   fFlashMin = 0.3f;
                   fFlashSpeed = 0.015f;
                }
                else if (iChargeLevel == 5)
                {
                   fFlashMin = 0.4f;
                   fFlashSpeed = 0.02f;
                }

                if (this.iFlashDir == 1)
                {
                    fFlashGrade += fFlashSpeed;
                    if (fFlashGrade > fFlashMin)
                    {
                        this.iFlashDir = -1;
                        this.fFlashGrade = fFlashMin;
                    }
                }
                else
                {
                    fFlashGrade -= fFlashSpeed;
                    if (fFlashGrade < fFlashMax)
                    {
                        this.iFlashDir = 1;
                        this.fFlashGrade = fFlashMax;
                    }
                }
                // The owner is re-tinted every update so that Detach can recognise the flash tint.
                this.xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;
                this.xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                this.xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;

            }
        }

        /// <summary>
        /// Instruction 1 comes from Release, and only remote copies act on it, because the sending
        /// side has already released. Instruction 2 carries the new level in afParams[0] and is
        /// applied with bSend false.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);
            
            if (byInstructionID == 1)
            {
                if (!this.bLocalOrServer)
                    Release();
            }
            else if (byInstructionID == 2 && !this.bLocalOrServer)
            {
                EnterNewLevel((int)afParams[0], false);
            }
        }

        /// <summary>
        /// Unregisters the colliders and the rcTroll render component that Enter registered, then
        /// runs the base abort.
        /// </summary>
        public override void Abort()
        {
            Program.GetTheGame().xCollisionMaster.UnregisterCollider(this.colCheckCollider);

            Program.GetTheGame().xCollisionMaster.UnregisterCollider(this.colCheckCollider);
            Program.GetTheGame().xCollisionMaster.UnregisterCollider(this.colHeightMan);
            Program.GetTheGame().xCollisionMaster.UnregisterCollider(this.colCheckColliderAdjusted);
            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(this.rcTroll);

            base.Abort();
        }

        /// <summary>
        /// The tint and shader effect are reset only while the tint still equals cFlashCol. A
        /// colour set elsewhere, such as the white from OnAnimationCallback, is left alone.
        /// </summary>
        public override void Detach()
        {
            base.Detach();

            if (this.xOwnerView.xEntity.xRenderComponent.cColor == this.cFlashCol)
            {
                this.xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                this.xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }

        public override void Enter(PlayerView xOwnerView)
        {
            // Only the local player sees the target marker. For any other owner, the marker's
            // render component is unregistered below.
            bool bLocal = Program.GetTheGame().xLocalPlayer == xOwnerView;

            this.xTargetEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeTarget_Small));

            base.Enter(xOwnerView);

            // Plays the charging animation, 520 plus the facing direction. Its speed is 2 minus
            // the modifier, so a modifier of 0.8 plays it at 1.2.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1.0f + (1.0f - this.fChargeSpeedModifier));

            // The power balls share the owner's transform and are drawn one unit above the owner.
            // EnterNewLevel switches their animation on levels 2 to 4.
            this.xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Earth));
            this.xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            this.xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;
            this.lxAttachedEffects.Add(this.xefPowerBalls);

            if (!bLocal)
                Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(this.xTargetEffect.xRenderComponent);

            // The marker starts 20 units ahead in the facing direction. It gets its own transform,
            // which its render component and the colliders below also use.
            this.xTargetEffect.xTransform = new TransformComponent(xOwnerView.xEntity.xTransform.v2Pos + Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection) * 20);
            this.xTargetEffect.xRenderComponent.xTransform = this.xTargetEffect.xTransform;

            // A small probe on the marker, on the owner's current collider layers, that receives
            // only special layers. If the start point overlaps a static outline, the marker is
            // moved back onto the owner.
            this.colCheckCollider = new SphereCollider(4, new Vector2(0, 0), this.xTargetEffect.xTransform, 0, this.xTargetEffect);
            this.colCheckCollider.ibitLayers = xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
            Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(this.colCheckCollider);

            Program.game.xCollisionMaster.RegisterHitboxCollider(this.colCheckCollider, Collider.ColliderLayers.HeighDifferenceIntercept, false);
            this.colCheckCollider.bReceiveSpecialOnly = true;
            this.colCheckCollider.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
            if (Program.GetTheGame()._CollisionMaster_CheckVsStatic(this.colCheckCollider))
                this.xTargetEffect.xTransform.SetBoth(xOwnerView.xEntity.xTransform.v2Pos);

            //Spawntransporter
	        TransformComponent xTestTransform = new TransformComponent( this.xTargetEffect.xTransform.v2Pos);
            // This collider has its own copy of the start position. Update copies the marker
            // position into its mount transform each update, and ExecuteSpellCallback spawns the
            // spike 3 units below that point.
            this.colCheckColliderAdjusted = new SphereCollider(6, new Vector2( 0, 0), xTestTransform, 0,  new IEntity() );
            this.colCheckColliderAdjusted.ibitLayers = Utility.CreateIntMask(new int[] { (int)Collider.ColliderLayers.DynamicEnvironmentGhosts });
            Program.GetTheGame().xCollisionMaster.RegisterGhostCollider( this.colCheckColliderAdjusted);

            // Its layers are later copied onto both attack colliders of the spawned spike.
            this.colHeightMan = new SphereCollider(12, new Vector2(0, 0), this.xTargetEffect.xTransform, 0, this.xTargetEffect);
            this.colHeightMan.ibitLayers = xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
            Program.GetTheGame().xCollisionMaster.RegisterHitboxCollider(this.colHeightMan, Collider.ColliderLayers.HeighDifferenceIntercept, false);


            // A render component with no texture that follows the marker and re-sorts its height.
            // Its fVirtualHeight, which starts at the owner's, becomes the spawned spike's height.
            this.rcTroll = new StaticRenderComponent(RenderMaster.txNullTex);
            this.rcTroll.xTransform = this.xTargetEffect.xTransform;
            this.rcTroll.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            this.rcTroll.bReSortHeight = true;
            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(this.rcTroll);
        }

        /// <summary>
        /// bCasted is set at the end of ExecuteSpellCallback, so calls after a cast return at once.
        /// </summary>
        public override void Release()
        {
            if (this.bCasted)
                return;

            base.Release();

            // Tells clients to release their copy. Clients handle this in InstructionsFromServer,
            // where only remote copies act on it.
            this.SendClientInstruction(1, new float[] { });

            // Plays the cast animation, 532 plus the facing direction, at the owner's cast speed.
            // Abort then tears down the colliders and rcTroll.
            this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(532 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, this.xOwnerView.xEntity.xBaseStats.fCastSPDFactor);

            this.Abort();
        }

        /// <summary>
        /// From level 2, any animation callback flashes the owner, resets its tint to white, and
        /// spawns back and front cast effects at the owner's position. The virtual height of those
        /// effects is raised by the owner's.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (this.iChargeLevel >= 2)
            {
                this.xOwnerView.xEntity.SetWhateverFlash(10, 5);
                this.xOwnerView.xEntity.xRenderComponent.cColor = Color.White;

                SortedAnimated xInductionBack = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Earth_Back));
                xInductionBack.xRenderComponent.fVirtualHeight += this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                SortedAnimated xInductionFront = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Earth_Front));
                xInductionFront.xRenderComponent.fVirtualHeight += this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
        }

        /// <summary>
        /// _Player_MagicalSpellCast runs in every role. A client stops after it, so only the host
        /// or a single-player game creates the spike and spends EP.
        /// </summary>
        public override void ExecuteSpellCallback()
        {
            Program.game._Player_MagicalSpellCast(this.xOwnerView, this.iChargeLevel, enBaseSpell);
            
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            Vector2 v2PosOffset;

            float CSPD_Factor = this.xOwnerView.xEntity.xBaseStats.fCastSPDFactor;

            // The spawn point is the adjusted collider's position, shifted 3 units down on the Y
            // axis.
            v2PosOffset = this.colCheckColliderAdjusted.xMountTransform.v2Pos + new Vector2(0, 3);

            _Spells_EarthSpikeInstance xInst = (_Spells_EarthSpikeInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Spells_EarthSpikeInstance, this.xOwnerView.xEntity, v2PosOffset, true, this.rcTroll.fVirtualHeight, this.iChargeLevel, CSPD_Factor);

            // Damage factor on MATK: 2 by default and at levels 1 and 5, 2.97 at level 2, 4.6 at
            // level 3 and 4.4 at level 4. It is then scaled by spell level. For example, MATK 100
            // at level 3 gives 460, and at spell level 5 that becomes 460 × 1.1 + 15 = 521.
            int iMATKBase = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 2.0f);

            if (this.iChargeLevel == 2)
                iMATKBase = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 2.2f * 1.35f);
            if (iChargeLevel == 3)
                iMATKBase = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 4.6f);
            else if (iChargeLevel == 4)
                iMATKBase = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 4.4f);

            iMATKBase = (int)(iMATKBase * (1 + 0.02f * iSpellLevel)) + iSpellLevel * 3;
            
            xInst.xSpellOwner = xOwnerView.xEntity;
            xInst.fCSPDFactor = CSPD_Factor;
            xInst.v2Direction = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);
            // Both attack colliders take colHeightMan's layers, which are the owner's collider
            // layers read in Enter.
            xInst.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xInst.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = this.colHeightMan.ibitLayers;

            xInst.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xInst.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            // Players become valid targets only when PvP is on.
            if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
                xInst.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);

            xInst.xAttackPhaseEnemy.xStats.fKnockBack = 7.0f;
            xInst.xAttackPhaseEnemy.xStats.iBaseDamage = iMATKBase;
            xInst.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Earth;
            xInst.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Magical;
            xInst.xAttackPhaseEnemy.xStats.enAttackCategory = AttackStats.Category.Spell;
            // Runs after the base damage, element, type and category are set, so its adjustments
            // apply to those values.
            Program.game._Player_AdjustAttackStatsOfSpellOrSkill(this.xOwnerView, this.iChargeLevel, xInst.xAttackPhaseEnemy.xStats, enBaseSpell);
            xInst.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xInst.xRenderComponent.fVirtualHeight = this.rcTroll.fVirtualHeight;
            xInst.xRenderComponent.bReSortHeight = true;

            xInst.iChargeLevel = this.iChargeLevel;

            // Adds the standard armour penetration for levels 2, 3 and 4. Other levels add none.
            if (iChargeLevel == 2)
            {
                xInst.xAttackPhaseEnemy.xStats.fArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level2);
            }
            if (iChargeLevel == 3)
            {
                xInst.xAttackPhaseEnemy.xStats.fArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level3);
            }
            else if (iChargeLevel == 4)
            {
                xInst.xAttackPhaseEnemy.xStats.fArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level4);
            }

            // Defaults are animation 0 and radius 14. Level 3 switches to animation 2 with radius
            // 19, and level 4 to animation 4 with radius 24.
            xInst.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying, CSPD_Factor);
            ((SphereCollider)xInst.xAttackPhaseEnemy.lxCurrentColliders[0]).fRadius = 14;

            if (iChargeLevel == 3)
            {
                xInst.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying, CSPD_Factor);
                ((SphereCollider)xInst.xAttackPhaseEnemy.lxCurrentColliders[0]).fRadius = 19;
            }
            if (iChargeLevel == 4)
            {
                xInst.xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying, CSPD_Factor);
                ((SphereCollider)xInst.xAttackPhaseEnemy.lxCurrentColliders[0]).fRadius = 24;
            }

            // Pays the cost of the level reached. A level 1 cast pays the EPL1 entry.
            this.xOwnerView.xEntity.xBaseStats.RemoveEP(this.liSPCosts[this.iChargeLevel - 1]);

            this.bCasted = true;
        }
    }
}

/*
 * Runs a chargeable meteor spell. While it charges, the owner's movement input steers a ground
 * target marker, which is clamped to fMaxRange around the owner and sent to the server on every
 * fourth update. The server clamps the target again. The charge level rises when enough time has
 * passed and the owner's EP covers the next level's cost, and each new level adds stronger glows,
 * animations and a pulsing white flash. Enter must run first, because it creates the target
 * effect, the three colliders and rcTroll that Update, Abort and ExecuteSpellCallback use. On
 * release, ExecuteSpellCallback spawns the meteor instance and scales its damage by charge level,
 * except on clients.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Steamworks;
namespace SoG
{
    public class MeteorSpellCharge : TargetableSpellCharge
    {
        #region Parameters
        /// <summary>
        /// Strength written to the "WhiteGrade" shader parameter. From charge level 3 it swings
        /// between a minimum and a maximum; below level 3 any remaining value fades by 0.05 per
        /// update.
        /// </summary>
        public float fFlashGrade;
        /// <summary>
        /// Counts updates made while not casting; every fourth one sends the target position to the
        /// server.
        /// </summary>
        public int iNetworkCounter;
        /// <summary>
        /// Direction of the flash swing: 1 while fFlashGrade rises, -1 while it falls.
        /// </summary>
        public int iFlashDir = 1;
        /// <summary>
        /// Tint applied during level 3+ flashing. Detach compares the owner's colour against it to
        /// decide whether the tint is still this charge's to clear.
        /// </summary>
        public Color cFlashCol = Color.PaleGoldenrod;
        #endregion


        #region Constructors and Initializers
        /// <summary>
        /// This Constructor initializes the Charger with the minimum level, s spell charge can have.
        /// </summary>
        /// <param name="iStartLevel"></param>
        public MeteorSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier) : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Indexed by charge level. Update checks liSPCosts[iChargeLevel] before raising the
            // level, and ExecuteSpellCallback removes liSPCosts[iChargeLevel - 1]. For example,
            // going from level 2 to 3 needs EP of at least the EPL3 entry, and a level 3 cast then
            // spends that same entry. The trailing 0 is the entry read at level 4 and spent at
            // level 5.
            this.liSPCosts = new List<int>()
            {
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Meteor_EPL1),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Meteor_EPL2),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Meteor_EPL3),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Meteor_EPL4),
                0
            };
            this.enBaseSpell = SpellCodex.SpellTypes._Magic_Fire_Meteor;

            // Radius around the owner, in world units, that the target may not leave. Both Update
            // and RequestFromClient clamp to it.
            this.fMaxRange = 200;

            // Cap checked in Update before each level-up.
            this.iMaxChargeLevel = iMaxChargeLevel;
            this.bIsMagicSpell = true;

            OnConstructed();
        }
        #endregion

        #region SpecificOverrides
        /// <summary>
        /// Applies the visuals for the level just reached, then hands over to the base class.
        /// Update calls it with bSend true for local level-ups, and InstructionsFromServer calls it
        /// with false on remote copies.
        /// </summary>
        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            if (iLevel == 2)
            {
                // Only the local owner or the server switches the owner's body animation. The time
                // warp below is set on every copy, and Update then raises it again.
                if(bLocalOrServer) xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                // Update adds 0.005 per update up to 1.1, so the animation speeds back up from 0.7
                // over about 80 updates.
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;
                // The tick count is carried across the switch so the new power-ball animation
                // continues from the same point as the old one.
                float fCopyTick = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fCopyTick;
            }
            else if (iLevel == 3)
            {
                if (bLocalOrServer) xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                float fCopyTick = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fCopyTick;


                // Level 3 glow. Levels 4 and 5 build the same red glow with larger values and each
                // add it to the owner again.
                GlowParameters xGlowParameters = new GlowParameters(Color.White, new Vector2(1.0f / 150, 1.0f / 150), 0.0f, 1, 1.0f, 0.5f, 0.25f);
                xGlowParameters.SetExtraInfo(1f, 30, 10, 0.1f, 0.5f, 130);
                this.xGlowPartial = new GlowPartial(5, Color.Red, xGlowParameters);
                this.xOwnerView.xEntity.AddSmallGlow(xGlowPartial);

                (xTargetEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                // Makes the target marker fully visible from level 3.
                xTargetEffect.xRenderComponent.fAlpha = 1.0f;
            }
            else if (iLevel == 4)
            {
                if (bLocalOrServer) xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);


                // Level 4 glow, stronger than level 3's.
                GlowParameters xGlowParameters = new GlowParameters(Color.White, new Vector2(1.0f / 150, 1.0f / 150), 0.0f, 2, 1.0f, 0.5f, 0.25f);
                xGlowParameters.SetExtraInfo(1f, 30, 20, 0.2f, 0.5f, 105);
                this.xGlowPartial = new GlowPartial(5, Color.Red, xGlowParameters);
                this.xOwnerView.xEntity.AddSmallGlow(xGlowPartial);

                float fCopyTick = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fCopyTick;
                // The red buff effect is spawned at zero and then bound to the owner's transform,
                // so it follows the owner. It sits one unit above the owner's virtual height.
                SortedAnimated xRedBuff = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Fire, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded) as IEffect)
                as SortedAnimated;
                xRedBuff.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
                xRedBuff.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;
                // Kept in the attached-effects list with the power balls.
                this.lxAttachedEffects.Add(xRedBuff);
            }
            else if (iLevel == 5)
            {
                // Level 5 adds only the strongest glow; it changes no animations.
                GlowParameters xGlowParameters = new GlowParameters(Color.White, new Vector2(1.0f / 150, 1.0f / 150), 0.0f, 3, 1.0f, 0.5f, 0.25f);
                xGlowParameters.SetExtraInfo(1f, 30, 30, 0.3f, 0.6f, 80);
                this.xGlowPartial = new GlowPartial(5, Color.Red, xGlowParameters);
                this.xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            // Runs after the level-specific visuals.
            base.EnterNewLevel(iLevel, bSend);

        }

        //Only for server
        public override void RequestFromClient(byte byInstructionID, params float[] afParams)
        {
            // Handles target updates that Update sends as instruction 100, with the X and Y
            // coordinates.
            switch (byInstructionID)
            {
                //Position of the target moving
                case 100:
                    // Ignores requests that lack two values.
                    if (afParams == null || afParams.Length < 2)
                    {
                        break;
                    }
                    // Ignores NaN or infinite coordinates, so they never reach the distance or
                    // normalise maths below.
                    if (float.IsNaN(afParams[0]) || float.IsNaN(afParams[1]) || float.IsInfinity(afParams[0]) || float.IsInfinity(afParams[1]))
                    {
                        break;
                    }

                    Vector2 v2RequestedTarget = new Vector2(afParams[0], afParams[1]);
                    Vector2 v2OwnerPos = xOwnerView.xEntity.xTransform.v2Pos;
                    // Clamps the same way Update does. For example, with the owner at (0,0) and a
                    // request for (300,400), the distance is 500, so the target becomes (0.6,0.8)
                    // × 200 = (120,160). A target exactly on the owner has distance 0 and is never
                    // normalised.
                    if (Vector2.Distance(v2RequestedTarget, v2OwnerPos) > this.fMaxRange)
                    {
                        v2RequestedTarget = (Vector2.Normalize(v2RequestedTarget - v2OwnerPos) * this.fMaxRange) + v2OwnerPos;
                    }

                    xTargetEffect.xTransform.SetBoth(v2RequestedTarget);
                    break;
            }
        }

        public override void Update()
        {
            // Update-count threshold for each level-up, scaled by fChargeSpeedModifier. A modifier
            // of 0.5 gives 15.
            float fMaxTime = 30.0f;

            // The base update runs before anything else each frame.
            base.Update();

            // When bReleaseHammer is set, Release runs here. Release returns at once if the spell
            // was already cast.
            if (bReleaseHammer) Release();

            // Once casting, the steps below stop: no steering, no network sends, no level-ups and
            // no flash changes.
            if (bInCast) return;


            // Each held direction moves the target 3 units, scaled by cast speed. A diagonal moves
            // it on both axes.
            float fSpeed = 3f * xOwnerView.xEntity.xBaseStats.fCastSPDFactor;

            if (xOwnerView.xEntity.xInput.bMoveRight)
            {
                xTargetEffect.xTransform.v2Pos.X += fSpeed;
            }
            if (xOwnerView.xEntity.xInput.bMoveLeft)
            {
                xTargetEffect.xTransform.v2Pos.X -= fSpeed;
            }
            if (xOwnerView.xEntity.xInput.bMoveUp)
            {
                // Y grows downward, so "up" lowers it.
                xTargetEffect.xTransform.v2Pos.Y -= fSpeed;
            }
            if (xOwnerView.xEntity.xInput.bMoveDown)
            {
                xTargetEffect.xTransform.v2Pos.Y += fSpeed;
            }

            float fDistance = Vector2.Distance(xTargetEffect.xTransform.v2Pos, xOwnerView.xEntity.xTransform.v2Pos);
            // Pulls the target back onto the fMaxRange circle around the owner along the same
            // line.
            if (fDistance > this.fMaxRange)
            {
                Vector2 v2AdjustedTarget = (Vector2.Normalize(xTargetEffect.xTransform.v2Pos - xOwnerView.xEntity.xTransform.v2Pos) * this.fMaxRange) + xOwnerView.xEntity.xTransform.v2Pos;
                xTargetEffect.xTransform.v2Pos = v2AdjustedTarget;
            }


            ++iNetworkCounter;

            // Sends on counts 4, 8, 12 and so on. The server validates and clamps the position
            // again.
            if (iNetworkCounter % 4 == 0)
            {
                SendServerRequest(100, xTargetEffect.xTransform.v2Pos.X, xTargetEffect.xTransform.v2Pos.Y);
            }


            // Fades a leftover flash while below level 3. For example, 0.2 takes about four
            // updates, and the effect is cleared once the value reaches zero or below.
            if (fFlashGrade > 0.0f && iChargeLevel < 3)
            {
                fFlashGrade -= 0.05f;
                xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;

                if (fFlashGrade <= 0.0f) xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
            // The adjusted collider follows the target on every update while charging.
            // ExecuteSpellCallback reads its position as the impact point.
            this.colCheckColliderAdjusted.xMountTransform.v2Pos = xTargetEffect.xTransform.v2Pos;
            // A level-up needs enough elapsed updates, room below iMaxChargeLevel, local or server
            // authority, and EP for the next level's cost. Because of the order of these checks,
            // the cost list is read only after the level cap check passes. The counter resets so
            // the next level needs the full interval again.
            if (iCounter > fMaxTime * fChargeSpeedModifier && iChargeLevel < iMaxChargeLevel && bLocalOrServer && xOwnerView.xEntity.xBaseStats.iEP >= liSPCosts[iChargeLevel])
            {
                iChargeLevel++;
                iCounter = 0;
                EnterNewLevel(iChargeLevel, true);
            }
            if (iChargeLevel >= 2)
            {
                if (xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f) xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
            }

            // Flash ranges by level: level 3 swings 0.05–0.2 in steps of 0.01, level 4 swings
            // 0.05–0.3 in steps of 0.015, and level 5 swings 0.05–0.4 in steps of 0.02. At level
            // 3, rising from 0.05 takes about 15 updates to reach the top, where the value is
            // clamped and the direction flips.
            if (iChargeLevel >= 3)
            {
                float fMaxFlashGrade = 0.2f;
                float fMinFlashGrade = 0.05f;
                float fFlashSpeed = 0.01f;
                if (iChargeLevel == 4)
                {
                    fMaxFlashGrade = 0.3f;
                    fFlashSpeed = 0.015f;
                }
                else if (iChargeLevel == 5)
                {
                    fMaxFlashGrade = 0.4f;
                    fFlashSpeed = 0.02f;
                }
                if (iFlashDir == 1)
                {
                    fFlashGrade += fFlashSpeed;
                    if (fFlashGrade > fMaxFlashGrade)
                    {
                        iFlashDir = -1;
                        fFlashGrade = fMaxFlashGrade;
                    }
                }
                else
                {
                    fFlashGrade -= fFlashSpeed;
                    if (fFlashGrade < fMinFlashGrade)
                    {
                        iFlashDir = 1;
                        fFlashGrade = fMinFlashGrade;
                    }
                    
                }
                // The tint is reapplied on every update, and Detach relies on this colour to
                // recognise it.
                xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;
                xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
            }

        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // The base class sees every instruction before the cases below.
            base.InstructionsFromServer(byInstructionID, afParams);
            switch (byInstructionID)
            {

                // Released
                case 1:
                    // Release instruction: it is acted on only on remote copies, since the local
                    // owner or server has already released.
                    if (!bLocalOrServer)
                    {
                        Release();
                    }
                    break;

                //EnterNewLevel
                case 2:
                    if (!bLocalOrServer)
                    {
                        // Remote copies replay the level change from the first parameter. Passing
                        // false here, unlike Update's true, keeps them from sending it on.
                        EnterNewLevel((int)afParams[0],false);
                    }
                    break;

            }
        }

        /// <summary>
        /// Unregisters the three colliders and rcTroll that Enter registered, then lets the base
        /// class finish.
        /// </summary>
        public override void Abort()
        {
            Program.GetTheGame().xCollisionMaster.UnregisterCollider(this.colCheckCollider);
            Program.GetTheGame().xCollisionMaster.UnregisterCollider(this.colHeightMan);
            Program.GetTheGame().xCollisionMaster.UnregisterCollider(this.colCheckColliderAdjusted);


            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(this.rcTroll);

            base.Abort();
        }


        public override void Detach()
        {
            base.Detach();
            // Resets the tint only if it is still the flash colour, so a colour set elsewhere
            // since then is left alone.
            if (xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
            {
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }
        /// <summary>
        /// Builds everything the charge needs. The target effect is created before base.Enter runs,
        /// and the charging animation's speed is 1 + (1 − fChargeSpeedModifier). For example, a
        /// modifier of 0.8 plays it at 1.2.
        /// </summary>
        public override void Enter(PlayerView xOwnerView)
        {
            bool bLocalPlayer =ReferenceEquals( Program.GetTheGame().xLocalPlayer, xOwnerView);
            this.xTargetEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeTarget_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded) as IEffect)
                                        as SortedAnimated;
            base.Enter(xOwnerView);
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1f + (1f - fChargeSpeedModifier));


            xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(
                Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Fire, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded) as IEffect)
                as SortedAnimated;

            // Binds the power balls to the owner's transform so they follow the owner, one unit
            // above the owner's height.
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;
            lxAttachedEffects.Add(xefPowerBalls);
            // Only the local player keeps the target marker rendered; other players' copies
            // unregister it.
            if (!bLocalPlayer)
            {
                Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(this.xTargetEffect.xRenderComponent);
            }
            // The target starts 20 units ahead of the owner in the direction they face.
            xTargetEffect.xTransform = new TransformComponent(xOwnerView.xEntity.xTransform.v2Pos + Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection) * 20);
            xTargetEffect.xRenderComponent.xTransform = xTargetEffect.xTransform;

            // Small 4-unit collider on the target that only receives the static-outline special
            // layer. It is used just below to test the starting spot against static geometry.
            this.colCheckCollider = new SphereCollider(4, new Vector2(0, 0), this.xTargetEffect.xTransform, 0, this.xTargetEffect);
            this.colCheckCollider.ibitLayers = xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
            
            Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(this.colCheckCollider);
            Program.game.xCollisionMaster.RegisterHitboxCollider(this.colCheckCollider, Collider.ColliderLayers.HeighDifferenceIntercept, false);
            colCheckCollider.bReceiveSpecialOnly = true;
            colCheckCollider.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
            
            
            // If the starting spot overlaps static geometry, the target snaps back onto the owner.
            if (Program.GetTheGame()._CollisionMaster_CheckVsStatic(colCheckCollider))
            {
                xTargetEffect.xTransform.SetBoth(xOwnerView.xEntity.xTransform.v2Pos);
            }

            // The adjusted collider gets its own transform, copied from the target once. Update
            // then moves it every frame, and ExecuteSpellCallback takes the impact point from it.
            TransformComponent xAdjTransform = new TransformComponent(xTargetEffect.xTransform.v2Pos);
            this.colCheckColliderAdjusted = new SphereCollider(6, new Vector2(0, 0), xAdjTransform, 0, new IEntity());
            colCheckColliderAdjusted.ibitLayers = Utility.CreateIntMask(31);
            Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(colCheckColliderAdjusted);

            
            // 12-unit collider on the target transform in the height-difference layer. Its layer
            // bits are later copied onto the meteor's attack colliders.
            this.colHeightMan = new SphereCollider(12.0f, new Vector2(0.0f, 0.0f), this.xTargetEffect.xTransform, 0, this.xTargetEffect);
            this.colHeightMan.ibitLayers = xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
            Program.GetTheGame().xCollisionMaster.RegisterHitboxCollider(colHeightMan, Collider.ColliderLayers.HeighDifferenceIntercept, false);

            // Invisible render component that rides on the target transform and starts at the
            // owner's virtual height with height resorting on. ExecuteSpellCallback passes its
            // height to the meteor instance.
            rcTroll = new StaticRenderComponent(RenderMaster.txNullTex);
            rcTroll.xTransform = this.xTargetEffect.xTransform;
            rcTroll.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            rcTroll.bReSortHeight = true;
            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(this.rcTroll);

        }





        public override void Release()
        {
            // Set by ExecuteSpellCallback, so a cast charge cannot be released a second time.
            if (bCasted)
            {
                return;
            }
            base.Release();
            // Leaves a fading marker where the target was.
            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTargetEffect.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorSmallTargetFade, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));



            // Instruction 1 makes remote copies run Release through InstructionsFromServer.
            SendClientInstruction(1);
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(532 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, xOwnerView.xEntity.xBaseStats.fCastSPDFactor);

            // Abort runs last, after the release animation has started.
            Abort();

        }

        /// <summary>
        /// From level 2, the cast animation callback flashes the owner, resets their tint to white,
        /// and plays back and front fire effects at the owner. Those effects are lifted by the
        /// owner's virtual height.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (iChargeLevel >= 2)
            {
                xOwnerView.xEntity.SetWhateverFlash(10, 5);
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                IEffect xCrashBack = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Fire_Back, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xCrashBack.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                IEffect xCrashFront = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Fire_Front, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xCrashFront.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                
            }
        }

        public override void ExecuteSpellCallback()
        {
            // Runs on every role; only non-clients go on to spawn the meteor.
            Program.game._Player_MagicalSpellCast(xOwnerView, iChargeLevel,enBaseSpell);
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client) return; 

            float fCSPD = xOwnerView.xEntity.xBaseStats.fCastSPDFactor;
            // The meteor lands 3 units below the adjusted collider's position.
            Vector2 v2FallTarget = this.colCheckColliderAdjusted.xMountTransform.v2Pos + new Vector2(0,3);
            _Spells_MeteorInstance xRef = (_Spells_MeteorInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Magic_Fire_Meteor, xOwnerView.xEntity, v2FallTarget,true, fCSPD, rcTroll.fVirtualHeight, iChargeLevel);
            // Base damage is iMATK × 3.2, raised to 4.0, 6.0 or 11.5 at charge levels 2, 3 and 4.
            // Other levels keep 3.2.
            int iBase = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 3.2f);
            int iFireDamage = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 5.0f);
            if (iChargeLevel == 2)
            {
                iBase = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 4.0f);

            }
            else if (iChargeLevel == 3)
            {
                iBase = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 6.0f);
            }
            else if (iChargeLevel == 4)
            {
                iBase = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 11.5f);
            }
            
            // Adds 2% per spell level plus 2 flat per level. For example, with iMATK 100 at level
            // 3 and spell level 5: 600 × 1.1 = 660, plus 10 = 670.
            iBase = (int)(iBase * (1 + (0.02f * iSpellLevel))) + iSpellLevel * 2;
            xRef.xSpellOwner = xOwnerView.xEntity;
            xRef.fCSPDFactor = xOwnerView.xEntity.xBaseStats.fCastSPDFactor;
            xRef.v2Direction = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);
            // Both attack phases use the owner's collider layer bits, as captured on colHeightMan
            // in Enter.
            xRef.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xRef.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = colHeightMan.ibitLayers;
            xRef.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xRef.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            // Players can be hit only with PvP on.
            if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
            {
                xRef.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);
            }
            xRef.xAttackPhaseEnemy.xStats.fKnockBack = 34;
            xRef.xAttackPhaseEnemy.xStats.iBaseDamage = iBase;
            xRef.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Fire;
            xRef.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Magical;
            xRef.xAttackPhaseEnemy.xStats.enAttackCategory = AttackStats.Category.Spell;
            // Breaking power is the charge level plus one, so level 1 gives 2.
            xRef.xAttackPhaseEnemy.xStats.iBreakingPower = iChargeLevel + 1;
            // Armor penetration is added after this adjustment, so the adjustment does not see it.
            Program.game._Player_AdjustAttackStatsOfSpellOrSkill(xOwnerView, iChargeLevel, xRef.xAttackPhaseEnemy.xStats, enBaseSpell);
            switch (iChargeLevel)
            {
                case 2: xRef.xAttackPhaseEnemy.xStats.fArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level2); break;
                case 3: xRef.xAttackPhaseEnemy.xStats.fArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level3); break;
                case 4: xRef.xAttackPhaseEnemy.xStats.fArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level4); break;
            }
            // The environment phase hits static environment with a fixed breaking power of 5.
            xRef.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
            xRef.xAttackPhaseEnvironment.xStats.iBreakingPower = 5;

            xRef.xRenderComponent.fVirtualHeight = this.rcTroll.fVirtualHeight;
            xRef.xRenderComponent.bReSortHeight = true;

            xRef.iChargeLevel = iChargeLevel;
            // From level 3 the meteor plays animation 2 and its enemy hit radius grows by 5, and
            // by 15 in total at level 4.
            if (iChargeLevel >= 3)
            {

                
                // Only at level 3, the epicenter phase is set up as a non-damaging hit that
                // applies burn, with its radius grown by 10. The burn's last argument is
                // iFireDamage / 20; for example, iMATK 100 gives 500 / 20 = 25.
                if (iChargeLevel == 3)
                {
                    xRef.xAttackPhaseEpicenter.xStats.enAttackCategory = AttackStats.Category.Spell;
                    xRef.xAttackPhaseEpicenter.xStats.enAttackType = AttackStats.Type.Magical;
                    xRef.xAttackPhaseEpicenter.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Burn] = new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Burn, 1,300, iFireDamage / 20);
                    xRef.xAttackPhaseEpicenter.lenLayers.Add(Collider.ColliderLayers.Enemies);
                    if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
                    {
                        xRef.xAttackPhaseEpicenter.lenLayers.Add(Collider.ColliderLayers.Players);
                    }
                    xRef.xAttackPhaseEpicenter.xStats.bNonDamaging = true;
                    xRef.xAttackPhaseEpicenter.xStats.iBreakingPower = -1;
                    (xRef.xAttackPhaseEpicenter.lxCurrentColliders[0] as SphereCollider).fRadius += 10;
                    xRef.xAttackPhaseEpicenter.lxCurrentColliders[0].ibitLayers = xRef.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers;
                }

                xRef.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                (xRef.xAttackPhaseEnemy.lxCurrentColliders[0] as SphereCollider).fRadius += 5;
                if (this.iChargeLevel == 4)
                {
                    (xRef.xAttackPhaseEnemy.lxCurrentColliders[0] as SphereCollider).fRadius += 10;
                }
            }
            // Pays the cost of the level reached, which Update checked before allowing that level.
            xOwnerView.xEntity.xBaseStats.RemoveEP(liSPCosts[iChargeLevel - 1]);
            // Blocks any later Release from running again.
            bCasted = true;

        }
        #endregion
    }
}

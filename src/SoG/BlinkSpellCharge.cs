/*
 * Runs the aiming phase of the blink spell: a target marker that the caster steers with movement
 * input, clamped to a maximum range around the caster. Enter places the marker by stepping a small
 * probe collider out from the caster until it hits static geometry, letting height and
 * layer-switch triggers adjust the probe on the way. Release plays the cast animation and sends
 * request 100 to the server. The animation callback then performs the actual blink for the local
 * player, charges EP and raises the repeat-cast counter. Update handles the charge-level flashing,
 * and Abort and Detach take down the colliders and visual effects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class BlinkSpellCharge : TargetableSpellCharge
    {
        public float fFlashGrade;
        public Color cFlashCol = Color.PaleGoldenrod;
        public int iFlashDir = 1;
        public int iNetworkCounter;

        public BlinkSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier)
            : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // EP cost per charge level, indexed by iChargeLevel. Slots 1 to 3 hold the base blink
            // cost, and slots 0 and 4 hold 0. Slot 0 is also read in OnAnimationCallback, where a
            // zero there makes the blink free.
            this.liSPCosts = new List<int>() { 0, SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BlinkBaseEPCost), SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BlinkBaseEPCost), SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BlinkBaseEPCost), 0 };
            this.enBaseSpell = SpellCodex.SpellTypes._Magic_Support_Blink;
            this.fMaxRange = SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BlinkMaxRange);
            this.iMaxChargeLevel = iMaxChargeLevel;
            bIsMagicSpell = true; // This charge is always considered a magic charge.
            // Called last, so it sees the costs, range and max level already set.
            this.OnConstructed();
        }

        public override void EnterNewLevel(int iLevel, bool bSend)
        {
        }

        public override void RequestFromClient(byte byInstructionID, params float[] afParams)
        {
            // Instruction 100 is what Release sends via SendServerRequest, so the server releases
            // the charge in step with the client.
            if (byInstructionID == 100)
            {
                Release();
            }
        }

        public override void Update()
        {
            base.Update();

            // In twilight mode the target check collider also collides with the NPC projectile
            // layer, and the flag is removed again otherwise.
            if (xOwnerView.xEntity.bInTwilightMode)
                colCheckCollider.ibitLayers = Utility.AddIntFlag(colCheckCollider.ibitLayers, (int)Collider.ColliderLayers.NPCProjectile);
            else
                colCheckCollider.ibitLayers = Utility.RemoveIntFlag(colCheckCollider.ibitLayers, (int)Collider.ColliderLayers.NPCProjectile);

            if (bReleaseHammer)
            {
                Release();
            }

            // Once casting has started, the marker no longer follows input.
            if (bInCast == true)
            {
                return;
            }

            // Each held direction moves the marker by 3 plus the speed modifier per frame, so
            // diagonals move along both axes at once.
            float fSpd = 3f + fChargeSpeedModifier;

            if (xOwnerView.xEntity.xInput.bMoveRight)
            {
                xTargetEffect.xTransform.v2Pos.X += fSpd;
            }
            if (xOwnerView.xEntity.xInput.bMoveLeft)
            {
                xTargetEffect.xTransform.v2Pos.X -= fSpd;
            }
            if (xOwnerView.xEntity.xInput.bMoveUp)
            {
                xTargetEffect.xTransform.v2Pos.Y -= fSpd;
            }
            if (xOwnerView.xEntity.xInput.bMoveDown)
            {
                xTargetEffect.xTransform.v2Pos.Y += fSpd;
            }

            float fDist = Vector2.Distance(xTargetEffect.xTransform.v2Pos, xOwnerView.xEntity.xTransform.v2Pos);

            // Pulls the marker back onto the range circle along the caster-to-marker line. For
            // example, with the caster at (0,0), a range of 100 and the marker at (120,0), the
            // marker ends at (100,0).
            if (fDist > fMaxRange)
            {
                Vector2 v2ToCentre = Vector2.Normalize(xTargetEffect.xTransform.v2Pos - xOwnerView.xEntity.xTransform.v2Pos);
                Vector2 v2CorrectPos = v2ToCentre * fMaxRange + xOwnerView.xEntity.xTransform.v2Pos;

                xTargetEffect.xTransform.v2Pos = v2CorrectPos;
            }

            iNetworkCounter++;

            // Make the caster flash white!
            if (fFlashGrade > 0.0f && iChargeLevel < 3)
            {
                fFlashGrade -= 0.05f;

                xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
                if (fFlashGrade <= 0.0f)
                {
                    xOwnerView.xEntity.xRenderComponent.ClearEffect();
                }
            }

            // On a first blink, the marker animation is forced back to 10 whenever it is past
            // animation 1.
            if (xOwnerView.xEntity.iSubsequentBlinkCasts == 0)
            {
                if (xTargetEffect.xRenderComponent.AsAnimated().iActiveAnimation > 1)
                {
                    xTargetEffect.xRenderComponent.AsAnimated().SwitchAnimation(10, Animation.CancelOptions.IgnoreIfPlaying);
                }
            }

            // The adjusted collider lives on its own transform and is not bound to the marker, so
            // it has to be moved here each frame.
            colCheckColliderAdjusted.xMountTransform.v2Pos = xTargetEffect.xTransform.v2Pos;

            // Level-up needs more than 40 times the speed modifier frames at the current level, a
            // level below the maximum, local or server authority, and enough EP for the cost slot
            // of the current level. The counter is then reset.
            if (iCounter > 40f * fChargeSpeedModifier && iChargeLevel < iMaxChargeLevel && bLocalOrServer == true && xOwnerView.xEntity.xBaseStats.iEP >= liSPCosts[iChargeLevel])
            {
                iChargeLevel++;
                iCounter = 0;

                EnterNewLevel(iChargeLevel, true);
            }

            if (iChargeLevel >= 2)
            {
                // From level 2 the caster animation speeds up by 0.005 per frame until it reaches
                // 1.1.
                if (xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
                {
                    xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
                }
                
            }

            if (iChargeLevel >= 3)
            {
                // Flash the ball!
                float fMaxAlpha = 0.2f;
                float fMinAlpha = 0.05f;
                float fAlphaStep = 0.01f;

                if (iChargeLevel == 4)
                {
                    fMaxAlpha = 0.3f;
                    fAlphaStep = 0.015f;
                }
                else if (iChargeLevel == 5)
                {
                    fMaxAlpha = 0.4f;
                    fAlphaStep = 0.02f;
                }

                // Ping-pongs the flash grade between fMinAlpha and fMaxAlpha. At level 3 the step
                // is 0.01 between 0.05 and 0.2, about 15 frames each way. Levels 4 and 5 raise
                // both the peak and the step.
                if (iFlashDir == 1)
                {
                    fFlashGrade += fAlphaStep;
                    if (fFlashGrade > fMaxAlpha)
                    {
                        iFlashDir = -1;
                        fFlashGrade = fMaxAlpha;
                    }
                }
                else
                {
                    fFlashGrade -= fAlphaStep;
                    if (fFlashGrade < fMinAlpha)
                    {
                        iFlashDir = 1;
                        fFlashGrade = fMinAlpha;
                    }
                }

                xOwnerView.xEntity.xRenderComponent.cColor = this.cFlashCol;
                xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
                
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);

            if (byInstructionID == 1) // Release from spell instance
            {
                if (bLocalOrServer == true)
                {
                    Release();
                }
            }
            else if (byInstructionID == 2)
            {
                // Level changes from the server are applied only on remote copies, since the local
                // or server side already entered that level itself.
                if (bLocalOrServer == false)
                {
                    EnterNewLevel((int)afParams[0], false);
                }
            }
        }

        public override void Abort()
        {
            // Unregisters everything that Enter registered before handing over to the base abort.
            Program.GetTheGame().xCollisionMaster.UnregisterCollider(this.colCheckCollider);
            Program.GetTheGame().xCollisionMaster.UnregisterCollider(this.colHeightMan);
            Program.GetTheGame().xCollisionMaster.UnregisterCollider(this.colCheckColliderAdjusted);
            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(this.rcTroll);

            base.Abort();
        }

        public override void Detach()
        {
            base.Detach();

            // Resets the colour and effect only if the caster still carries this charge's flash
            // colour, so a colour set by something else is left alone.
            if (xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol) // HAXX
            {
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }

        public override void Enter(PlayerView xOwnerView)
        {
            bool bLocal = Program.GetTheGame().xLocalPlayer == xOwnerView;

            // The marker effect is created before base.Enter runs.
            this.xTargetEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeTarget_Blink, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            base.Enter(xOwnerView);

            // The marker look depends on the repeat-cast count: animation 4 for two or more
            // earlier blinks, and 2 for exactly one.
            if (xOwnerView.xEntity.iSubsequentBlinkCasts > 1)
            {
                xTargetEffect.xRenderComponent.AsAnimated().SwitchAnimation(4);
            }
            else if (xOwnerView.xEntity.iSubsequentBlinkCasts > 0)
            {
                xTargetEffect.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }

            // Caster animation is 520 plus the facing direction. Its speed is 1 + (1 - modifier),
            // so a modifier below 1 plays it faster.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1f + (1f - fChargeSpeedModifier));

            this.xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Fire, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;
            lxAttachedEffects.Add(xefPowerBalls);

            // Only the local player sees the aiming marker, because its render component is
            // unregistered for other views.
            if (bLocal == false)
            {
                Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xTargetEffect.xRenderComponent);
            }

            // Initial marker position is 20 units in the facing direction. The probe below
            // replaces it.
            this.xTargetEffect.xTransform = new TransformComponent(xOwnerView.xEntity.xTransform.v2Pos + Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection) * 20f);
            this.xTargetEffect.xRenderComponent.xTransform = xTargetEffect.xTransform;

            this.colCheckCollider = new SphereCollider(5f, new Vector2(0, 0), xTargetEffect.xTransform, 0.0f, xTargetEffect);
            this.colCheckCollider.ibitLayers = xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
            Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(this.colCheckCollider);
            Program.game.xCollisionMaster.RegisterHitboxCollider(this.colCheckCollider, Collider.ColliderLayers.HeighDifferenceIntercept);


            // LOL HAX
            // Update and find placement
            float fRange = SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BlinkStartRange);

            Vector2 v2Dir = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);
            // A held diagonal overrides the facing direction with a normalized diagonal.
            if (xOwnerView.xEntity.xInput.bMoveDown && xOwnerView.xEntity.xInput.bMoveLeft)
            {
                v2Dir = Utility.Normalize(new Vector2(-1, 1));
            }
            else if (xOwnerView.xEntity.xInput.bMoveDown && xOwnerView.xEntity.xInput.bMoveRight)
            {
                v2Dir = Utility.Normalize(new Vector2(1, 1));
            }
            else if (xOwnerView.xEntity.xInput.bMoveUp && xOwnerView.xEntity.xInput.bMoveRight)
            {
                v2Dir = Utility.Normalize(new Vector2(1, -1));
            }
            else if (xOwnerView.xEntity.xInput.bMoveUp && xOwnerView.xEntity.xInput.bMoveLeft)
            {
                v2Dir = Utility.Normalize(new Vector2(-1, -1));
            }

            Vector2 v2StartPos = xOwnerView.xEntity.xTransform.v2Pos;
            // The probe is a radius-2 sphere on the caster's current collider layers that steps 4
            // units per iteration for fRange / 4 iterations. For example, a range of 60 allows 15
            // steps, or 60 units. If it hits static geometry after 5 steps, at 20 units, it backs
            // off one step to 16 and stops.
            SphereCollider scTest = new SphereCollider(2f, v2StartPos, 2f, null);
            scTest.ibitLayers = xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
            Program.GetTheGame().xCollisionMaster.RegisterHitboxCollider(scTest, Collider.ColliderLayers.HeighDifferenceIntercept);
            float fStep = 4f;
            for (int i = 0; i < fRange / fStep; i++)
            {
                if (Program.game._CollisionMaster_CheckVsStatic(scTest))
                {
                    scTest.xLocalTransform.v2Pos -= v2Dir*fStep;
                    break;
                }

                if (i % 1 == 0)
                {
                    // Running height triggers and layer-switch triggers against the probe lets it
                    // pick up layer changes on the way, such as on stairs. Those layers are then
                    // copied to the check and height colliders.
                    foreach (ITrigger xTrigger in Program.game.xLevelMaster.lxSceneTriggers)
                    {
                        if (xTrigger is HeightModifyTrigger)
                        {
                            xTrigger.Update();
                        }
                        else if (xTrigger is ColliderLayerSwitchTrigger)
                        {
                            (xTrigger as ColliderLayerSwitchTrigger).TrySingle(scTest);
                        }
                    }
                }

                scTest.xLocalTransform.v2Pos += v2Dir * fStep;
            }

            Vector2 v2Pos = scTest.xLocalTransform.v2Pos;
            Program.game.xCollisionMaster.UnregisterCombatCollider(scTest);

            this.xTargetEffect.xTransform.SetBoth(v2Pos);

            TransformComponent xTargetPosComponent = new TransformComponent(this.xTargetEffect.xTransform.v2Pos);

            this.colCheckCollider.ibitLayers = scTest.ibitLayers;
            // This collider sits on a separate transform at the final position, with a mask from
            // CreateIntMask(31).
            this.colCheckColliderAdjusted = new SphereCollider(6, new Vector2(0, 0), xTargetPosComponent, 0.0f, new IEntity());
            this.colCheckColliderAdjusted.ibitLayers = Utility.CreateIntMask(31);
            Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(this.colCheckColliderAdjusted);

            colHeightMan = new SphereCollider(6, new Vector2(0, 0), xTargetEffect.xTransform, 0.0f, xTargetEffect);
            colHeightMan.ibitLayers = scTest.ibitLayers;
            Program.game.xCollisionMaster.RegisterHitboxCollider(colHeightMan, Collider.ColliderLayers.HeighDifferenceIntercept);

            // rcTroll is an invisible sorted render component on the marker. Its re-sorted virtual
            // height is the height passed to the blink.
            rcTroll = new StaticRenderComponent(RenderMaster.txNullTex);
            rcTroll.xTransform = xTargetEffect.xTransform;
            rcTroll.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            rcTroll.bReSortHeight = true;

            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(rcTroll);

            Program.game.xSoundSystem.PlayCue("frosty_idle04", xOwnerView.xEntity.xTransform);
            
            
        }

        public override void Release()
        {
            // bCasted blocks a second release after the blink has gone off.
            if (bCasted == true)
            {
                return;
            }

            base.Release();

            if (this.xTargetEffect != null)
            {
                // Clears the destruction flag on the marker so it stays alive to play its release
                // animation: 20, 21 or 22 for zero, one, or more earlier blinks.
                xTargetEffect.bToBeDestroyed = false;

                if (xOwnerView.xEntity.iSubsequentBlinkCasts == 0)
                {
                    xTargetEffect.xRenderComponent.AsAnimated().SwitchAnimation(20);
                }
                else if (xOwnerView.xEntity.iSubsequentBlinkCasts == 1)
                {
                    xTargetEffect.xRenderComponent.AsAnimated().SwitchAnimation(21);
                }
                else
                {
                    xTargetEffect.xRenderComponent.AsAnimated().SwitchAnimation(22);
                }
            }

            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(532 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            // The caster may cancel the release animation with an attack, a flash or a spell.
            xOwnerView.xEntity.bAttackCancelable = true;
            xOwnerView.xEntity.bFlashCancelable = true;
            xOwnerView.xEntity.bSpellCancelable = true;

            SendServerRequest(100);
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Only the local player's copy performs the blink and charges EP. Every copy sets
            // bCasted.
            if (CAS.LocalPlayer == xOwnerView)
            {
                // Cost is (base - reduction per level * skill level + increase per cast * earlier
                // casts) * cost modifier. For example, with base 10, reduction 1, skill 3,
                // increase 5, two earlier casts and a modifier of 1, the cost is 17.
                int iMPCost = (int)((SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BlinkBaseEPCost) - SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BlinkBaseEPCostReductionPerLevel) * xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Support_Blink) + (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BlinkEPIncreasePerCast) * xOwnerView.xEntity.iSubsequentBlinkCasts)) * GetCostMod(xOwnerView));
                if (liSPCosts[0] == 0)
                    iMPCost = 0;

                Program.game._Player_PerformBlink(xOwnerView, xTargetEffect.xTransform.v2Pos, colCheckCollider.ibitLayers, rcTroll.fVirtualHeight, iMPCost);

                xOwnerView.xEntity.iSubsequentBlinkCasts++;
                // Converts the debuff duration from seconds to frames at 60 per second. When it
                // runs out, the repeat-cast counter is reset.
                xOwnerView.xEntity.iSubsequentBlinkCastResetIn = (int)(SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BlinkEPIncreaseDebuffDurationInSeconds) * 60f);

                Program.game._EntityMaster_AddWatcher(new Watchers.BlinkCooldownIndicatorControl(xOwnerView), true);   
            }

            bCasted = true;
        }

        public override void ExecuteSpellCallback()
        {
        }
    }
}

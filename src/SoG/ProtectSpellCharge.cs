/*
 * Drives one player's charge-up and cast of the light protect spell. Enter starts the owner's
 * charge animation and attaches a power-ball effect. Update then raises the charge level on a
 * timer while the owner has enough EP, and each EnterNewLevel call swaps ball animations and adds
 * glows and extra effects. From level 3 a white flash pulses on the owner, and it fades once
 * casting begins. Release plays the release animation and aborts; ExecuteSpellCallback buffs DEF
 * for nearby players, messages clients when hosting and removes EP by the level reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Lidgren.Network;

namespace SoG
{
    public class ProtectSpellCharge : SpellCharge
    {
        /// <summary>
        /// Strength passed to the FlashWhite shader as WhiteGrade. It pulses between bounds while
        /// charging at level 3 or above, and falls by 0.05 per update once casting.
        /// </summary>
        public float fFlashGrade;
        /// <summary>
        /// Pulse direction: 1 while fFlashGrade rises, -1 while it falls.
        /// </summary>
        public int iFlashDir = 1;

        /// <summary>
        /// Tint put on the owner during the pulse. Detach compares against it to tell whether the
        /// owner's colour is still the one this charge set.
        /// </summary>
        public Color cFlashCol = Color.Azure;

        public ProtectSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier) :
            base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Indexed by charge level minus one, so level 1 costs 10 EP and level 5 costs 30.
            // Update reads the next level's entry to decide whether to advance, and
            // ExecuteSpellCallback removes the reached level's entry.
            liSPCosts = new List<int>() { 10, 15, 20, 25, 30 };

            enBaseSpell = SpellCodex.SpellTypes._Magic_Light_Protect;

            this.iMaxChargeLevel = iMaxChargeLevel;
        }

        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            // Levels 2 to 4 switch the owner to the charged animation (528 plus facing direction).
            // This happens only when this copy is local or the server and the owner's current move
            // can be cancelled.
            if (iLevel == 2)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }

                // Slows the owner's animation to 0.7. Update then raises it by 0.005 per update
                // until it reaches 1.1, which takes about 80 updates.
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;
                
                
                // Reading fPassedTicks before SwitchAnimation and writing it back keeps the balls
                // at the same tick, so the next stage picks up mid-cycle instead of restarting.
                float fCurrentChargeTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fCurrentChargeTicks;
            }
            else if (iLevel == 3)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                
                float fCurrentChargeTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fCurrentChargeTicks;

                // Levels 3, 4 and 5 each add a lime green small glow. Its fourth GlowParameters
                // argument rises 1, 2, 3 across those levels, and the SetExtraInfo values change
                // with it.
                GlowParameters xGlow = new GlowParameters(Color.White, new Vector2(0.0066666666666666671f, 0.0066666666666666671f),
                    0f, 1, new float[] { 1f, 0.5f, 0.25f });
                xGlow.SetExtraInfo(1.0f, 30, 10, 0.1f, 0.5f, 130);

                xGlowPartial = new GlowPartial(5, Color.LimeGreen, xGlow);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            else if (iLevel == 4)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                GlowParameters xGlow = new GlowParameters(Color.White, new Vector2(0.0066666666666666671f, 0.0066666666666666671f),
                    0f, 2, new float[] { 1f, 0.5f, 0.25f });
                xGlow.SetExtraInfo(1.0f, 30, 20, 0.2f, 0.5f, 105);

                xGlowPartial = new GlowPartial(5, Color.LimeGreen, xGlow);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);

                //change ball animation to the last one!
                float fCurrentChargeTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fCurrentChargeTicks;

                // Only level 4 adds this red buff effect. Sharing the owner's transform makes it
                // follow the owner, and it sits one unit above the owner's virtual height.
                SortedAnimated xSA = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, 
                    SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff, 
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xSA.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
                xSA.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;

                lxAttachedEffects.Add(xSA);
            }
            else if (iLevel == 5)
            {
                GlowParameters xGlow = new GlowParameters(Color.White, new Vector2(0.0066666666666666671f, 0.0066666666666666671f),
                    0f, 3, new float[] { 1f, 0.5f, 0.25f });
                xGlow.SetExtraInfo(1.0f, 30, 30, 0.3f, 0.6f, 80);

                xGlowPartial = new GlowPartial(5, Color.LimeGreen, xGlow);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            // Base handling runs after the level-specific visuals and gets bSend unchanged. Remote
            // copies reach this method with bSend false.
            base.EnterNewLevel(iLevel, bSend);

        }

        public override void Update()
        {      
            base.Update();
            // Once bInCast is set, only the flash fade-out runs and charging stops. For example, a
            // grade of 0.4 drops by 0.05 per update and the effect is cleared after about eight
            // updates.
            if (bInCast)
            {
                if (fFlashGrade > 0)
                {
                    fFlashGrade -= 0.05f;

                    xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                    xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
                    
                    if (fFlashGrade <= 0)
                    {
                        xOwnerView.xEntity.xRenderComponent.ClearEffect();
                    }
                }

                return;
            }

            // Advances one level when four conditions hold: the counter passes 25 ×
            // fChargeSpeedModifier (25 at 1.0), the level is below the maximum, this copy is local
            // or the server, and EP covers the next level's cost. At level 2 that means
            // liSPCosts[2] = 20. EP is only checked here, not removed.
            if ((iCounter > 25 * fChargeSpeedModifier) && (iChargeLevel < iMaxChargeLevel) && bLocalOrServer && xOwnerView.xEntity.xBaseStats.iEP >= liSPCosts[iChargeLevel])
            {
                iChargeLevel++;
                iCounter = 0;

                EnterNewLevel(iChargeLevel, true);
            }

            if (iChargeLevel >= 2)
            {
                // Ramps the time warp back up from the 0.7 set at level 2, stopping once it is at
                // least 1.1.
                if (xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
                {
                    xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
                }
            }

            ///EXTRA - PROTECT - FLASH FROM NOW ON WITH LIGHT-EFFECT
            if (iChargeLevel >= 3)
            {
                // Pulse bounds by level: level 3 swings between 0.05 and 0.2 in steps of 0.01,
                // level 4 rises to 0.3 in steps of 0.015, and level 5 to 0.4 in steps of 0.02.
                // From 0.05 at level 3, the grade takes about 15 updates to reach the top and
                // turn.
                float max = 0.2f;
                float min = 0.05f;
                float speed = 0.01f;
                if (iChargeLevel == 4)
                {
                    max = 0.3f;
                    speed = 0.015f;
                }
                else if (iChargeLevel == 5)
                {
                    max = 0.4f;
                    speed = 0.02f;
                }

                if (iFlashDir == 1)
                {
                    fFlashGrade += speed;
                    // An overshoot is clamped to the bound and the direction flipped, so after the
                    // first turn the grade stays within min and max.
                    if (fFlashGrade > max)
                    {
                        iFlashDir = -1;
                        fFlashGrade = max;
                    }
                }
                else
                {
                    fFlashGrade -= speed;
                    if (fFlashGrade < min)
                    {
                        iFlashDir = 1;
                        fFlashGrade = min;
                    }
                }

                // Colour, effect and WhiteGrade are applied again on every update while charging
                // at level 3 or above.
                xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;
                xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);

            // Instruction 1 means release and is acted on only on remote copies (owner released).
            // Instruction 2 carries the new level in afParams[0] and is applied only on remote
            // copies, with bSend false so it is not sent again.
            if (byInstructionID == 1)
            {
                if (!bLocalOrServer)
                {
                    Release();
                }
            }
            else if (byInstructionID == 2)
            {
                if (!bLocalOrServer)
                {
                    EnterNewLevel((int)afParams[0], false);
                }
            }
        }

        public override void Abort()
        {
            base.Abort();
        }

        public override void Detach()
        {
            base.Detach();

            // Resets colour and effect only while the colour is still cFlashCol, leaving a colour
            // set by other code in place.
            if (xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
            {
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }
        public override void Enter(PlayerView xOwnerView)
        {
            base.Enter(xOwnerView);

            // Starts the charging animation (520 plus facing direction). The last argument is 2
            // minus fChargeSpeedModifier, so 1.0 passes 1 and 0.8 passes 1.2.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1 + (1 - fChargeSpeedModifier));
            // The power balls share the owner's transform so they follow it, and sit one unit
            // above its virtual height. They must exist before EnterNewLevel, which reads their
            // render component at levels 2 to 4.
            xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;

            lxAttachedEffects.Add(xefPowerBalls);
        }

        public override void Release()
        {
            // Does nothing once ExecuteSpellCallback has set bCasted.
            if (bCasted)
                return;

            base.Release();

            // Instruction 1 makes remote copies call Release through InstructionsFromServer.
            SendClientInstruction(1);

            //change animation to release
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(900 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

            Abort();
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Only charges of level 2 or more get the flash and the back and front support
            // effects. Both effects are placed at the owner's current position and raised by the
            // owner's virtual height.
            if (iChargeLevel >= 2)
            {
                xOwnerView.xEntity.SetWhateverFlash(10, 5);
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                IEffect xSAS = (Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos,
                                        SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Support_Back, RenderMaster.SubRenderLayer.Unregistered,
                                        Level.WorldRegion.NotLoaded)));
                xSAS.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                IEffect xSAS2 = (Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos,
                                        SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Support_Front, RenderMaster.SubRenderLayer.Unregistered,
                                        Level.WorldRegion.NotLoaded)));
                xSAS2.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
        }

        public override void ExecuteSpellCallback()
        {
            // The sound plays in every role. Clients stop right after it, so buffs, network
            // messages and the EP charge happen only in the other roles.
            Program.GetTheGame().xSoundSystem.PlayCue("Spells_Protect",
                                        xOwnerView.xEntity.xTransform);
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return; //stop here!

            // Targets are players within this distance of the caster, measured between transform
            // positions.
            float fRadius = 150.0f;

            ushort usDEFIncrease = 10;
            // DEF bonus: 10 at level 1, 15 at level 2 and 30 at level 3 and above. Each spell level
            // adds 2, so spell level 3 at charge 3 gives 36.
            if (iChargeLevel == 2)
            {
                usDEFIncrease = 15;
            }
            else if (iChargeLevel >= 3)
            {
                usDEFIncrease = 30;
            }
            usDEFIncrease += (ushort)(2 * iSpellLevel);

            int iDurationTimer = 15 * 60;

            Game1 game = Program.GetTheGame();

            List<PlayerView> lxPlayerViews = new List<PlayerView>();

            foreach (PlayerView xView in game.dixPlayers.Values)
            {
                // The caster is added without a distance check and skips the test, so it appears
                // in the list once.
                if (xView == xOwnerView)
                {
                    lxPlayerViews.Add(xView);
                    continue;
                }
                if (Vector2.Distance(xView.xEntity.xTransform.v2Pos, xOwnerView.xEntity.xTransform.v2Pos) <= fRadius)
                {
                    lxPlayerViews.Add(xView);
                }
            }
            //now all in radius are in!

            SortedAnimated xSA;
            // Each target gets three things: a fortify effect tied to its own render component and
            // transform, a timed status effect plus a DEF EBuffFloat of usDEFIncrease lasting 900,
            // and a glow.
            foreach (PlayerView xView in lxPlayerViews)
            {
                xSA = game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_BuffDEF_FortifyCast, RenderMaster.SubRenderLayer.Unregistered,
                    Level.WorldRegion.NotLoaded));

                xSA.xParentRC = xView.xEntity.xRenderComponent;
                xSA.xRenderComponent.xTransform = xView.xEntity.xTransform;

                xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Equipment, iDurationTimer);
                xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Equipment, new BaseStats.EBuffFloat(iDurationTimer, usDEFIncrease,
                     EquipmentInfo.StatEnum.DEF, false), true);

                // A missing or inactive glow is replaced by one with fixed parameters.
                if (xView.xEntity.xRenderComponent.xGlow == null || !xView.xEntity.xRenderComponent.xGlow.bIsActive)
                {
                    xView.xEntity.xRenderComponent.xGlow = new GlowParameters(Color.White, new Vector2(0.0066666666666666671f, 0.0066666666666666671f),
                        0,
                        3,
                        new float[] { 1, 0.5f, 0.25f });
                    xView.xEntity.xRenderComponent.xGlow.SetExtraInfo(1.0f, 30, 30, 0.5f, 1.0f, 120);
                }
                else //if their glow is already actve we only have to refresh the time
                {
                    xView.xEntity.xRenderComponent.xGlow.Refresh();
                }
            }

            // Runs only on the server. Each remote player gets a reliable ordered message on
            // channel 18: bytes 255 and 4, a one-byte target count, then each target's
            // iConnectionIdentifier. With three targets, that is the count 3 followed by three
            // identifiers.
            if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xOut;
                foreach (PlayerView player in game.dixPlayers.Values)
                {
                    if (player != game.xLocalPlayer)
                    {
                        xOut = game._Network_CreateMessage();
                        xOut.Write((byte)255);
                        xOut.Write((byte)4);
                        xOut.Write((byte)lxPlayerViews.Count);
                        foreach (PlayerView xView in lxPlayerViews)
                        {
                            xOut.Write(xView.iConnectionIdentifier);
                        }

                        game._Network_SendMessage(xOut, player, 18, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }

            // The EP cost follows the level reached, so level 3 removes liSPCosts[2] = 20.
            xOwnerView.xEntity.xBaseStats.RemoveEP(liSPCosts[iChargeLevel - 1]);

            bCasted = true;
        }
    }
}

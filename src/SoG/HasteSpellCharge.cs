/*
 * Runs a chargeable haste spell for its owner. While charging, Update advances the charge level,
 * and each new level goes through EnterNewLevel, which swaps the power-ball animation and adds
 * glows and effects. From level 3 the owner's sprite pulses through a FlashWhite shader. Release
 * tells remote copies to release, plays the cast animation and aborts. ExecuteSpellCallback plays
 * the sound and, except on a client, grants ASPD and CSPD buffs to the owner and to living players
 * within 150 units, reports who was buffed when acting as server, takes the EP and sets bCasted.
 * InstructionsFromServer mirrors releases and level changes on remote copies.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class HasteSpellCharge : SpellCharge
    {
        /// <summary>
        /// The WhiteGrade shader value. While charging at level 3 or higher it pulses between a low
        /// and a high bound. Once the cast starts it falls by 0.05 per Update, and the shader is
        /// cleared when it reaches zero.
        /// </summary>
        public float fFlashGrade;
        /// <summary>
        /// Pulse direction: 1 while fFlashGrade rises and -1 while it falls.
        /// </summary>
        public int iFlashDir = 1;
        /// <summary>
        /// The tint applied during the pulse. Detach compares the owner's colour with it to decide
        /// whether to restore White and clear the shader.
        /// </summary>
        public Color cFlashCol = Color.Azure;

        public HasteSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier)
            : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Indexed by charge level. Update checks liSPCosts[iChargeLevel] before each level-up,
            // and ExecuteSpellCallback removes liSPCosts[iChargeLevel - 1]. For example, going
            // from level 2 to 3 needs at least 20 EP, while casting at level 2 costs 15.
            liSPCosts = new List<int> { 10, 15, 20, 25, 30 };
            enBaseSpell = SpellCodex.SpellTypes._Magic_Support_Haste;
            this.iMaxChargeLevel = iMaxChargeLevel;
            this.bIsMagicSpell = true;
            this.OnConstructed();
        }

        /// <summary>
        /// Levels 2, 3 and 4 switch the owner to animation 528 plus its facing direction when that
        /// move can be cancelled locally or on the server. They also step the power balls to
        /// animation level minus 1. Levels 3, 4 and 5 each add another LimeGreen glow. Any other
        /// level only reaches the base call.
        /// </summary>
        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            if (iLevel == 2)
            {
                // Animate and skip to the next steps
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                // Slows the owner's animation to 0.7. Update then adds 0.005 per tick until it
                // passes 1.1, which is about 80 updates from 0.7.
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;
                // Saving fPassedTicks and restoring it after the switch keeps the orbs at the same
                // point in their cycle instead of restarting them.
                float fBackup = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fBackup;
            }
            else if (iLevel == 3)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                float fBackup = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fBackup;

                // The fourth GlowParameters argument is 1 here, 2 at level 4 and 3 at level 5.
                // xGlowPartial holds only the most recent glow, while every glow is added to the
                // owner.
                GlowParameters xGlowParams = new GlowParameters(Color.White, new Vector2(0.006666667f, 0.006666667f), 0, 1, new float[] { 1f, 0.5f, 0.25f });
                xGlowParams.SetExtraInfo(1f, 30, 10, 0.1f, 0.5f, 130);

                xGlowPartial = new GlowPartial(5, Color.LimeGreen, xGlowParams);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            else if (iLevel == 4)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                GlowParameters xGlowParams = new GlowParameters(Color.White, new Vector2(0.006666667f, 0.006666667f), 0, 2, new float[] { 1f, 0.5f, 0.25f });
                xGlowParams.SetExtraInfo(1f, 30, 20, 0.2f, 0.5f, 105);

                xGlowPartial = new GlowPartial(5, Color.LimeGreen, xGlowParams);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);

                float fBackup = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fBackup;

                // The red buff effect shares the owner's transform, so it moves with them. It is
                // drawn one unit above them and recorded in lxAttachedEffects next to the power
                // balls.
                SortedAnimated xNewEffect = Program.GetTheGame()._EffectMaster_AddEffect
                (
                new SortedAnimated
                (
                    Vector2.Zero,
                    SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff,
                    RenderMaster.SubRenderLayer.Unregistered,
                    Level.WorldRegion.NotLoaded
                )
                );
                xNewEffect.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
                xNewEffect.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1.0f;
                lxAttachedEffects.Add(xNewEffect);
            }
            else if (iLevel == 5)
            {
                GlowParameters xGlowParams = new GlowParameters(Color.White, new Vector2(0.006666667f, 0.006666667f), 0, 3, new float[] { 1f, 0.5f, 0.25f });
                xGlowParams.SetExtraInfo(1f, 30, 30, 0.3f, 0.6f, 80);

                xGlowPartial = new GlowPartial(5, Color.LimeGreen, xGlowParams);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }

            // The base call runs after the visuals, with bSend passed through unchanged.
            base.EnterNewLevel(iLevel, bSend);
        }

        public override void Update()
        {
            base.Update();

            // After casting begins, charging stops and only the flash fade runs. A grade of 0.2
            // reaches zero in 4 updates.
            if (bInCast)
            {
                if (fFlashGrade > 0.0f)
                {
                    fFlashGrade -= 0.05f;
                    xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                    xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
                    if (fFlashGrade <= 0.0f)
                    {
                        xOwnerView.xEntity.xRenderComponent.ClearEffect();
                    }
                }
                return;
            }

            // A level-up needs the counter to exceed 25 × fChargeSpeedModifier, which is more than
            // 25 ticks at 1.0 or more than 20 at 0.8. It also needs room below the maximum and
            // enough EP for the next level. Remote copies never level up here; instruction 2 in
            // InstructionsFromServer sets their levels.
            if (iCounter > 25f * fChargeSpeedModifier && iChargeLevel < iMaxChargeLevel && bLocalOrServer && xOwnerView.xEntity.xBaseStats.iEP >= liSPCosts[iChargeLevel])
            {
                iChargeLevel++;
                iCounter = 0;
                EnterNewLevel(iChargeLevel, true);
            }
            // This ramp continues for every update at level 2 or higher until the warp passes 1.1.
            if (iChargeLevel >= 2 && xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
            // The pulse runs from 0.05 up to 0.2 at 0.01 per tick on level 3, up to 0.3 at 0.015
            // on level 4, and up to 0.4 at 0.02 on level 5. On level 3, rising from 0.05
            // overshoots 0.2 on the 16th update, so the grade is clamped and turns downward.
            if (iChargeLevel >= 3)
            {
                float fHigh = 0.2f;
                float fLow = 0.05f;
                float fSpeed = 0.01f;

                if (iChargeLevel == 4)
                {
                    fHigh = 0.3f;
                    fSpeed = 0.015f;
                }
                else if (iChargeLevel == 5)
                {
                    fHigh = 0.4f;
                    fSpeed = 0.02f;
                }

                if (iFlashDir == 1)
                {
                    fFlashGrade += fSpeed;
                    if (fFlashGrade > fHigh)
                    {
                        iFlashDir = -1;
                        fFlashGrade = fHigh;
                    }
                }
                else
                {
                    fFlashGrade -= fSpeed;
                    if (fFlashGrade < fLow)
                    {
                        iFlashDir = 1;
                        fFlashGrade = fLow;
                    }
                }
                // The tint and shader are reapplied on every update, so a change made elsewhere
                // lasts at most one tick while pulsing.
                xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;
                xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);

            // Instruction 1 releases a remote copy, since the owning side has already released,
            // and instruction 2 mirrors a level change on a remote copy, taking the level from
            // afParams[0].
            if (byInstructionID == 1) // Remote release
            {
                // Release returns early once bCasted is set, so a repeated instruction does
                // nothing after the cast.
                if (!bLocalOrServer)
                    Release();
            }
            else if (byInstructionID == 2 && !bLocalOrServer)
            {
                // The level arrives as a float and is truncated to int.
                EnterNewLevel((int)afParams[0], false);
            }
        }

        public override void Abort()
        {
            base.Abort();
        }

        public override void Detach()
        {
            base.Detach();
            // The reset happens only when the tint is still cFlashCol. After OnAnimationCallback
            // has set White, the tint and shader are left alone.
            if (xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
            {
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }

        public override void Enter(PlayerView xOwnerView)
        {
            base.Enter(xOwnerView);
            // The third argument is 1 + (1 - fChargeSpeedModifier), so a modifier of 0.8 passes
            // 1.2.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1.0f + (1.0f - this.fChargeSpeedModifier));
            // xefPowerBalls is created here, and EnterNewLevel reads it. Enter must therefore come
            // before any level change. The balls follow the owner's transform one unit higher.
            xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect
            (
                new SortedAnimated
                (
                    Vector2.Zero,
                    SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls,
                    RenderMaster.SubRenderLayer.Unregistered,
                    Level.WorldRegion.NotLoaded
                )
            );
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1.0f;
            lxAttachedEffects.Add(xefPowerBalls);
        }

        /// <summary>
        /// Returns at once after ExecuteSpellCallback has set bCasted. Otherwise it sends
        /// instruction 1, plays animation 900 plus the facing direction, and aborts the charge.
        /// </summary>
        public override void Release()
        {
            if (bCasted)
                return;
            base.Release();

            SendClientInstruction(1);
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(900 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            Abort();
        }

        public override void OnAnimationCallback
        (
            AnimationInstruction xIns
        )
        {
            // Charges below level 2 get no flash, White tint or cast effects.
            if (iChargeLevel >= 2)
            {
                xOwnerView.xEntity.SetWhateverFlash(10, 5);
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                // Both cast effects are placed at the owner's current position, and the owner's
                // virtual height is added to their own.
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Support_Back, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Support_Front, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
        }

        public override void ExecuteSpellCallback()
        {
            Game1 xGame = Program.GetTheGame();
            xGame.xSoundSystem.PlayCue("Haste", xOwnerView.xEntity.xTransform);

            // A client only plays the sound. It skips the buffs and the EP removal, and it leaves
            // bCasted unset.
            if (xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            float fRange = 150.0f;

            SortedAnimated xAnim;

            List<PlayerView> lxPlayers = new List<PlayerView>();
            // Dead players are skipped, the owner included. Other living players count only within
            // 150 units of the owner.
            foreach (PlayerView xView in xGame.dixPlayers.Values)
            {
                if (!xView.xViewStats.bIsDead)
                {
                    if (xView == xOwnerView)
                    {
                        lxPlayers.Add(xView);
                    }
                    else if (Vector2.Distance(xView.xEntity.xTransform.v2Pos, xOwnerView.xEntity.xTransform.v2Pos) <= fRange)
                    {
                        lxPlayers.Add(xView);
                    }
                }
            }

            // Both buffs last 900 ticks.
            int iHasteTicks = 900;

            float fASPD = 2.0f;
            float fCSPD = 2.0f;
            // Level 2 raises each stat to 5 and level 3 and above raise it to 10; iSpellLevel is
            // then added to each stat.
            if (iChargeLevel == 2)
            {
                fASPD = 5.0f;
                fCSPD = 5.0f;
            }
            else if (iChargeLevel >= 3)
            {
                fASPD = 10.0f;
                fCSPD = 10.0f;
            }

            // Level 3 with iSpellLevel 4 gives 10 + 4 = 14 for each stat, and level 1 with
            // iSpellLevel 0 stays at 2.
            fASPD += iSpellLevel;
            fCSPD += iSpellLevel;

            foreach (PlayerView xView in lxPlayers)
            {
                xAnim = xGame._EffectMaster_AddEffect
                    (
                        new SortedAnimated
                        (
                            Vector2.Zero,
                            SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_BuffSPD_HasteCast,
                            RenderMaster.SubRenderLayer.Unregistered,
                            Level.WorldRegion.NotLoaded
                        )
                    );
                xAnim.xParentRC = xView.xEntity.xRenderComponent;
                xAnim.xRenderComponent.xTransform = xView.xEntity.xTransform;

                xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.AssistedBuff_ASPD, new BaseStats.EBuffFloat(iHasteTicks, fASPD, EquipmentInfo.StatEnum.ASPD, false), true);
                xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.AssistedBuff_CSPD, new BaseStats.EBuffFloat(iHasteTicks, fCSPD, EquipmentInfo.StatEnum.CSPD, false), true);

            }

            // Every player except the local one receives bytes 255 and 0, the buffed count as one
            // byte, and then each buffed player's connection identifier in list order.
            if (xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (PlayerView xView in xGame.dixPlayers.Values)
                {
                    if (xView == xGame.xLocalPlayer)
                        continue;
                    OutMessage xMessage;
                    xMessage = Program.game._Network_CreateMessage();
                    xMessage.Write((byte)255);
                    xMessage.Write((byte)0);
                    xMessage.Write((byte)lxPlayers.Count); // Amount of players who got buffed
                    foreach (PlayerView xOtherView in lxPlayers)
                    {
                        xMessage.Write(xOtherView.iConnectionIdentifier);
                    }
                    Program.game._Network_SendMessage(xMessage, xView, SequenceChannel.Spellcharges_18, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                }
            }

            // A level 3 cast removes liSPCosts[2], which is 20 EP.
            xOwnerView.xEntity.xBaseStats.RemoveEP(liSPCosts[iChargeLevel - 1]);

            bCasted = true;
        }
    }
}

/*
 * Runs the charge-up phase of the static touch spell. The constructor fills a per-level EP cost
 * table. Update then raises the charge level by one each time the counter passes its threshold and
 * the owner has enough EP. EnterNewLevel applies that level's animation, glow and attached
 * effects; remote copies get it through InstructionsFromServer. Once charged, ExecuteSpellCallback
 * upgrades or refills the owner's existing static touch instance, or creates a new one, then takes
 * the EP. Release plays the cast animation and aborts the charge, and also tells remote copies to
 * release.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class StaticTouchSpellCharge : SpellCharge
    {
        /// <summary>
        /// Shader "WhiteGrade" value. While charging it rises and falls between level-dependent
        /// bounds; once casting starts it fades to zero.
        /// </summary>
        public float fFlashGrade;
        /// <summary>
        /// Direction of the flash: +1 while rising, -1 while falling.
        /// </summary>
        public int iFlashDir = 1;
        /// <summary>
        /// Tint used while flashing. Detach compares the entity colour against it to tell whether
        /// the tint is still this charge's own.
        /// </summary>
        public Color cFlashCol = Color.Goldenrod;

        public StaticTouchSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier)
            : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Index i holds the EP needed to reach level i+1, because Update checks
            // liSPCosts[iChargeLevel] before raising the level. For example, at level 1 it checks
            // index 1 (EPL2). ExecuteSpellCallback deducts liSPCosts[iChargeLevel - 1]. The
            // trailing 0 keeps index 4 valid when a level-4 charge checks for level 5.
            liSPCosts = new System.Collections.Generic.List<int>() { SpellVariable.GetInt(SpellVariable.Handle.Spells_StaticTouch_EPL1),
            SpellVariable.GetInt(SpellVariable.Handle.Spells_StaticTouch_EPL2),
            SpellVariable.GetInt(SpellVariable.Handle.Spells_StaticTouch_EPL3),
            SpellVariable.GetInt(SpellVariable.Handle.Spells_StaticTouch_EPL4),
            0};

            enBaseSpell = SpellCodex.SpellTypes._Magic_Wind_StaticTouch;
            this.iMaxChargeLevel = iMaxChargeLevel;

            bIsMagicSpell = true;

            // Called only after the cost table, spell type and flags are set.
            OnConstructed();
        }

        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            #region charge effects and visuals
            // Levels 2 to 4 switch the owner to the charging animation 528 + direction. This
            // happens only on the local or server side, and only when the current move can be
            // cancelled.
            if (iLevel == 2)
            {
                if (bLocalOrServer)
                {
                    if (xOwnerView.xEntity.bMoveCancelable)
                        xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                // Slows the owner's animation; Update ramps it back up from here toward 1.1.
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;

                // Keeps the power balls on the same frame time when their animation changes, so
                // the swap shows no jump.
                float fOldTick = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fOldTick;
            }
            else if (iLevel == 3)
            {
                if (bLocalOrServer)
                {
                    if (xOwnerView.xEntity.bMoveCancelable)
                        xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }

                float fOldTick = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fOldTick;

                // Adds a yellow glow whose parameters grow with the level. Level 3 uses 1 and (30,
                // 10, 0.1, 0.5, 130), level 4 uses 2 and (30, 20, 0.2, 0.5, 105), and level 5 uses
                // 3 and (30, 30, 0.3, 0.6, 80).
                GlowParameters xGlowParam = new GlowParameters(Color.White, new Vector2(0.006666667f, 0.006666667f), 0f, 1, new float[] { 1f, 0.5f, 0.25f });
                xGlowParam.SetExtraInfo(1f, 30, 10, 0.1f, 0.5f, 130);
                xGlowPartial = new GlowPartial(5, Color.Yellow, xGlowParam);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            else if (iLevel == 4)
            {
                if (bLocalOrServer)
                {
                    if (xOwnerView.xEntity.bMoveCancelable)
                        xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }

                GlowParameters xGlowParam = new GlowParameters(Color.White, new Vector2(0.006666667f, 0.006666667f), 0f, 2, new float[] { 1f, 0.5f, 0.25f });
                xGlowParam.SetExtraInfo(1f, 30, 20, 0.2f, 0.5f, 105);
                xGlowPartial = new GlowPartial(5, Color.Yellow, xGlowParam);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);

                float fOldTick = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fOldTick;

                // Shares the owner's transform so the buff effect follows them, and sits one unit
                // of height above them so it draws in front.
                IEffect xNewEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Air, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xNewEffect.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
                xNewEffect.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
                // Tracked with the charge's other attached effects, next to the power balls added
                // in Enter.
                lxAttachedEffects.Add(xNewEffect);
            }
            else if (iLevel == 5)
            {
                // Level 5 changes only the glow; the owner's animation and the power balls stay as
                // they were at level 4.
                GlowParameters xGlowParam = new GlowParameters(Color.White, new Vector2(0.006666667f, 0.006666667f), 0f, 3, new float[] { 1f, 0.5f, 0.25f });
                xGlowParam.SetExtraInfo(1f, 30, 30, 0.3f, 0.6f, 80);
                xGlowPartial = new GlowPartial(5, Color.Yellow, xGlowParam);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            #endregion 

            // Runs after the visuals; bSend is passed through, so a level entered from a server
            // instruction isn't sent again.
            base.EnterNewLevel(iLevel, bSend);
        }

        /// <summary>
        /// Empty override, so the base idle behaviour is not run during this charge.
        /// </summary>
        public override void PlayIdle()
        {
            //do nothing
        }

        public override void Update()
        {
            base.Update();

            // During the cast, only the flash fades out, by 0.05 per tick. From the level-5 peak
            // of 0.4 it takes about 8 ticks, then the effect is cleared. Returning here stops any
            // further charging.
            if (bInCast)
            {
                if (fFlashGrade > 0f)
                {
                    fFlashGrade -= 0.05f;
                    xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                    xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;

                    if (fFlashGrade <= 0f)
                        xOwnerView.xEntity.xRenderComponent.ClearEffect();
                }
                return;
            }

            // The threshold scales with the speed modifier: at 0.8 the counter must pass 20, and
            // at 1.0 it must pass 25. The EP check uses the cost of the next level, and the
            // counter resets on each step.
            if (iCounter > 25f * fChargeSpeedModifier && iChargeLevel < iMaxChargeLevel && bLocalOrServer && xOwnerView.xEntity.xBaseStats.iEP >= liSPCosts[(iChargeLevel)])
            {
                iChargeLevel++;
                iCounter = 0;
                EnterNewLevel(iChargeLevel, true);
            }

            // Moves the warp set at level 2 from 0.7 up toward 1.1 by 0.005 per tick, which takes
            // about 80 ticks.
            if (iChargeLevel >= 2)
            {
                if (xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
                    xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
            }

            // Level 3 pulses between 0.05 and 0.2 in steps of 0.01. Level 4 raises the top to 0.3
            // with steps of 0.015, and level 5 to 0.4 with steps of 0.02.
            if (iChargeLevel >= 3)
            {
                float fOscillateOverPercent = 0.2f;
                float fOscillateAtBottom = 0.05f;
                float fOscillateStep = 0.01f;

                if (iChargeLevel == 4)
                {
                    fOscillateOverPercent = 0.3f;
                    fOscillateStep = 0.015f;
                }
                else if (iChargeLevel == 5)
                {
                    fOscillateOverPercent = 0.4f;
                    fOscillateStep = 0.02f;
                }

                // Ping-pong: the grade is clamped to the bound it crosses and the direction flips.
                // At level 3 it climbs 0.05, 0.06 … 0.2, then goes back down.
                if (iFlashDir == 1)
                {
                    fFlashGrade += fOscillateStep;
                    if (fFlashGrade > fOscillateOverPercent)
                    {
                        iFlashDir = -1;
                        fFlashGrade = fOscillateOverPercent;
                    }
                }
                else
                {
                    fFlashGrade -= fOscillateStep;
                    if (fFlashGrade < fOscillateAtBottom)
                    {
                        iFlashDir = 1;
                        fFlashGrade = fOscillateAtBottom;
                    }
                }

                // Applied every tick, because other code, such as OnAnimationCallback, may reset
                // the colour or effect.
                xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;
                xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);

            // Instruction 1 makes a remote copy release the charge; the local or server side has
            // already released.
            if (byInstructionID == 1) //freeloader aborted
            {
                if (!bLocalOrServer)
                    Release();
            }
            else if (byInstructionID == 2) //new charge level
            {
                // The new level travels in afParams[0]. Passing false keeps a remote copy from
                // sending it back.
                if (!bLocalOrServer)
                    EnterNewLevel((int)afParams[0], false);
            }
        }

        public override void Abort()
        {
            base.Abort();
        }

        /// <summary>
        /// Resets the colour and effect only while the tint is still cFlashCol, so a colour set
        /// elsewhere in the meantime is left alone.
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

        public override void Enter(PlayerView xOwnerView)
        {
            base.Enter(xOwnerView);

            // Plays the charge-start animation 520 + direction. A lower speed modifier makes it
            // faster: a modifier of 0.8 gives a speed of 1.2.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1f + (1f - fChargeSpeedModifier));

            // Spawns the power balls on the owner's transform, one unit above them. EnterNewLevel
            // later switches their animation per level.
            xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Air, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
            lxAttachedEffects.Add(xefPowerBalls);

        }

        public override void Release()
        {
            // After ExecuteSpellCallback has set bCasted, a late release does nothing.
            if (bCasted) return;
            base.Release();

            Program.game.xSoundSystem.PlayCue("StaticTouch_Refill", xOwnerView.xEntity.xTransform);

            // Instruction 1 makes remote copies run their own Release.
            SendClientInstruction(1);

            // Plays the cast animation 900 + direction at the owner's cast speed factor, then
            // aborts the charge.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(900 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, xOwnerView.xEntity.xBaseStats.fCastSPDFactor);
            Abort();
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Below level 2 the callback has no visible effect. From level 2 on, it flashes the
            // owner, resets their tint and spawns the back and front cast effects.
            if (iChargeLevel >= 2)
            {
                xOwnerView.xEntity.SetWhateverFlash(10, 5);
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;

                IEffect xEffB = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Air_Back, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // Adds the owner's height to the effect's own height, so it sits relative to the
                // owner.
                xEffB.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;

                IEffect xEff = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Air_Front, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xEff.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
        }

        public override void ExecuteSpellCallback()
        {
            // Runs on every role. A client stops right after it, so clients never create instances
            // or deduct EP.
            Program.game._Player_MagicalSpellCast(xOwnerView, iChargeLevel, enBaseSpell);

            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client) return;

            _Spells_StaticTouchInstance xOldInstance = null;

            // Scans all active instances; if several belong to this owner, the last one found is
            // used.
            foreach (ISpellInstance xInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xInstance.xSpellOwner == xOwnerView.xEntity && xInstance is _Spells_StaticTouchInstance)
                    xOldInstance = xInstance as _Spells_StaticTouchInstance;
            }

            if (xOldInstance != null)
            {
                // A stronger charge upgrades the existing instance. An equal or weaker one only
                // refills its orbs to this level.
                if (xOldInstance.iPowerLevel < iChargeLevel)
                    xOldInstance.Upgrade(iChargeLevel);
                else
                    xOldInstance.RefillOrbsBasedOnLevel(iChargeLevel, true);
            }
            else
            {
                // The charge level is also passed as the init float. Owner, power level and
                // details are then set directly before the first refill.
                _Spells_StaticTouchInstance xNewInstance = Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Magic_Wind_StaticTouch, xOwnerView.xEntity, xOwnerView.xEntity.xTransform.v2Pos, true, new float[] { iChargeLevel }) as _Spells_StaticTouchInstance;
                xNewInstance.iPowerLevel = iChargeLevel;
                xNewInstance.xSpellOwner = xOwnerView.xEntity;
                xNewInstance.UpdateDetails();
                xNewInstance.RefillOrbsBasedOnLevel(iChargeLevel, false);
                xNewInstance.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                xNewInstance.xRenderComponent.bReSortHeight = true;
                // Registers the instance's hurt handler with the game's player-damage callbacks.
                Program.game.lxCallOnPlayerDamage.Add(xNewInstance.OnPlayerHurt);

                xOwnerView.xEntity.xBaseStats.xStaticTouchInstance = xNewInstance;
            }
            // Level 3 deducts index 2, the EPL3 cost. bCasted then makes any later Release return
            // at once.
            xOwnerView.xEntity.xBaseStats.RemoveEP(liSPCosts[iChargeLevel - 1]);
            bCasted = true;
        }
    }
}

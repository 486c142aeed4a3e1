/*
 * Runs the charge-up, release and cast of the two-handed berserk skill. Enter starts the charge
 * animation and attaches a power-ball effect to the owner. Update raises the charge level on the
 * local or server side and calls EnterNewLevel, which swaps animations, glows and attached effects
 * for each level. Release reports the final level to clients, plays a cue chosen by level and
 * aborts the charge. ExecuteSpellCallback plays the cast visuals, applies the attack and defense
 * buffs, spawns the berserk spell instance and drains EP, but clients return before any stat
 * change. Server instructions 1 and 2 keep remote copies in step on release and on level changes.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class BerserkSpellCharge : SpellCharge
    {
        /// <summary>
        /// Current white-flash strength, written to the "WhiteGrade" shader parameter. While
        /// charging at level 3 or higher it swings between a minimum and a level-dependent maximum;
        /// while casting it decays by 0.05 per update until it reaches zero.
        /// </summary>
        public float fFlashGrade = 0f;
        /// <summary>
        /// +1 while fFlashGrade is rising and -1 while it is falling; Update flips it whenever the
        /// grade passes a bound.
        /// </summary>
        public int iFlashDir = 1;
        /// <summary>
        /// Tint put on the owner while flashing. Detach compares the entity colour against it to
        /// tell whether the flash is still applied before resetting the colour to white.
        /// </summary>
        public Color cFlashCol = Color.LightGray;

        public BerserkSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier)
            : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Before each level-up, Update compares EP against liSPCosts[iChargeLevel], so going
            // from level 2 to 3 needs at least 5 EP. The cost is only checked there; nothing in
            // this class deducts it.
            liSPCosts = new List<int>() { 5, 5, 5, 5, 5 };
            enBaseSpell = SpellCodex.SpellTypes._Skill_TwoHanded_BerserkMode;
            this.iMaxChargeLevel = iMaxChargeLevel;


            bStopReleaseForClients = true;

            OnConstructed();
        }

        /// <summary>
        /// Applies the visuals for a new charge level and then defers to the base. Only levels 2 to
        /// 5 have branches; any other value goes straight to base.EnterNewLevel. In each branch the
        /// owner's body animation is switched only on the local or server side and only while the
        /// move can be cancelled, but the glow and power-ball changes run on every side.
        /// </summary>
        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            if (iLevel == 2)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    // The animation id is a base value plus byAnimationDirection, so the clip
                    // matches the way the owner faces.
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(658 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                // Slows the owner's animations to 0.7; Update then raises the warp back up while
                // the charge level is 2 or higher.
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;

                // fPassedTicks is read before the power-ball animation switch and written back
                // after it, so the new variant keeps the old one's timing instead of starting
                // over. This reads xefPowerBalls, so Enter must already have run.
                float fMarkTicks = ((xefPowerBalls.xRenderComponent) as AnimatedRenderComponent).fPassedTicks;
                ((xefPowerBalls.xRenderComponent) as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                ((xefPowerBalls.xRenderComponent) as AnimatedRenderComponent).fPassedTicks = fMarkTicks;
            }
            else if (iLevel == 3)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(658 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }

                float fMarkTicks = ((xefPowerBalls.xRenderComponent) as AnimatedRenderComponent).fPassedTicks;
                ((xefPowerBalls.xRenderComponent) as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                ((xefPowerBalls.xRenderComponent) as AnimatedRenderComponent).fPassedTicks = fMarkTicks;

                // Level 3 adds the first small glow. Levels 4 and 5 build the same parameters with
                // the fourth argument set to 2 and 3 and larger SetExtraInfo values, and each
                // branch assigns a new object to xGlowPartial.
                GlowParameters gp = new GlowParameters(Color.White, new Vector2(1f / 150f, 1f / 150f), 0f, 1, new float[] { 1f, .5f, .25f });
                gp.SetExtraInfo(1f, 30, 10, 0.1f, 0.5f, 130);
                xGlowPartial = new GlowPartial(5, Color.LightGray, gp);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            else if (iLevel == 4)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(658 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }

                GlowParameters gp = new GlowParameters(Color.White, new Vector2(1f / 150f, 1f / 150f), 0f, 2, new float[] { 1f, .5f, .25f });
                gp.SetExtraInfo(1f, 30, 20, 0.2f, 0.5f, 105);
                xGlowPartial = new GlowPartial(5, Color.LightGray, gp);

                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);




                float fMarkTicks = ((xefPowerBalls.xRenderComponent) as AnimatedRenderComponent).fPassedTicks;
                ((xefPowerBalls.xRenderComponent) as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                ((xefPowerBalls.xRenderComponent) as AnimatedRenderComponent).fPassedTicks = fMarkTicks;




                // Adds a red buff effect that shares the owner's transform, so it follows the
                // owner, and is drawn one unit above the owner's height. It joins
                // lxAttachedEffects next to the power balls.
                IEffect ef = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                ef.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
                ef.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
                lxAttachedEffects.Add(ef);
            }
            else if (iLevel == 5)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    // Level 5 uses a different animation base than levels 2 to 4, still offset by
                    // facing direction.
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }

                GlowParameters gp = new GlowParameters(Color.White, new Vector2(1f / 150f, 1f / 150f), 0f, 3, new float[] { 1f, .5f, .25f });
                gp.SetExtraInfo(1f, 30, 30, 0.3f, 0.6f, 80);
                xGlowPartial = new GlowPartial(5, Color.LightGray, gp);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }


            // The base call comes after the level-specific visuals and gets bSend unchanged:
            // Update passes true, while server instruction 2 passes false.
            base.EnterNewLevel(iLevel, bSend);
        }

        public override void Update()
        {
            // Runs after the base update in both branches below.
            base.Update();

            if (bInCast)
            {
                // During the cast only a leftover flash is faded out. A grade of 0.4 clears after
                // 8 updates, and ClearEffect runs on the update that takes it to zero or below.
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
            }
            else
            {
                // The level-up threshold scales with fChargeSpeedModifier: at 1.0 the counter must
                // exceed 25, at 0.8 it must exceed 20. The counter is reset to 0 on each level-up.
                if (iCounter > 25f * fChargeSpeedModifier)
                {
                    // Only the local or server side raises the level here; clients enter new
                    // levels through server instruction 2.
                    if (iChargeLevel < iMaxChargeLevel && bLocalOrServer && xOwnerView.xEntity.xBaseStats.iEP >= liSPCosts[iChargeLevel])
                    {
                        iChargeLevel++;
                        iCounter = 0;
                        EnterNewLevel(iChargeLevel, true);
                    }
                }

                // From level 2 the warp rises by 0.005 per update; starting from the 0.7 set in
                // EnterNewLevel, it passes 1.1 after about 80 updates and then stops growing.
                if (iChargeLevel >= 2 && xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
                {
                    xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
                }



                if (iChargeLevel >= 3)
                {
                    // Level 3 pulses between 0.05 and 0.2 in steps of 0.01, which is about 15
                    // updates per sweep. Level 4 raises the maximum to 0.3 with steps of 0.015,
                    // and level 5 to 0.4 with steps of 0.02. When the grade crosses a bound it is
                    // clamped and the direction flips.
                    float fMaxFlash = 0.2f;
                    float fMinFlash = 0.05f;
                    float fStep = 0.01f;
                    if (iChargeLevel == 4)
                    {
                        fMaxFlash = 0.3f;
                        fStep = 0.015f;
                    }
                    else if (iChargeLevel == 5)
                    {
                        fMaxFlash = 0.4f;
                        fStep = 0.02f;
                    }

                    if (iFlashDir == 1)
                    {
                        fFlashGrade += fStep;
                        if (fFlashGrade > fMaxFlash)
                        {
                            iFlashDir = -1;
                            fFlashGrade = fMaxFlash;
                        }
                    }
                    else
                    {
                        fFlashGrade -= fStep;
                        if (fFlashGrade < fMinFlash)
                        {
                            iFlashDir = 1;
                            fFlashGrade = fMinFlash;
                        }
                    }

                    // Tint, shader and grade are written again on every update, so the flash is
                    // reapplied even if something else replaced the effect in between.
                    xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;
                    xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                    xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
                }
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);

            // The level is overwritten before Release, so the reported level is the one sent back
            // out and the one that picks the cue. Only the local or server side calls Release.
            if (byInstructionID == 1)//is sent when player releases button, but has the enters new level of max level (if currently charging), so the release comes with a final report for the new charge level
            {
                iChargeLevel = (int)afParams[0];

                if (bLocalOrServer)
                {
                    Release();
                }
            }
            else if (byInstructionID == 2)
            {
                // Only remote copies apply the level change here, because the local or server side
                // already entered the level in Update. bSend is passed as false.
                if (!bLocalOrServer)
                {
                    EnterNewLevel((int)afParams[0], false);//change in charge level
                }
            }
        }

        public override void Abort()
        {
            base.Abort();
        }

        public override void Detach()
        {
            // The colour and effect are reset only if the colour still equals cFlashCol; any other
            // colour set since then is left in place.
            base.Detach();

            if (xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
            {
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }

        public override void Enter(PlayerView xOwnerView)
        {
            // Must run before EnterNewLevel for levels 2 to 4, since those read xefPowerBalls
            // created below.
            base.Enter(xOwnerView);

            // The third argument is 1 + (1 - fChargeSpeedModifier): a modifier of 0.8 gives 1.2,
            // and 1.0 gives 1.0.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(650 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1f + (1f-fChargeSpeedModifier));

            // The power balls share the owner's transform, are drawn one unit higher and are
            // tracked in lxAttachedEffects with the other attached effects.
            xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Weapon, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
            lxAttachedEffects.Add(xefPowerBalls);
        }

        public override void Release()
        {
            // bCasted is set at the end of ExecuteSpellCallback, so once the cast has gone
            // through, later releases do nothing.
            if (bCasted)
            {
                return;
            }
            base.Release();

            SendClientInstruction(1, iChargeLevel);


            // Level 4 gets the plain cue and level 3 the silver one. Every other level, including
            // 5 and anything below 3, falls to the bronze cue.
            if (iChargeLevel == 4)
            {
                Program.game.xSoundSystem.PlayCue("BerserkerMode_Activated", xOwnerView.xEntity.xTransform);
            }
            else if (iChargeLevel == 3)
            {
                Program.game.xSoundSystem.PlayCue("BerserkerMode_Activated_Silver", xOwnerView.xEntity.xTransform);
            }
            else
            {
                Program.game.xSoundSystem.PlayCue("BerserkerMode_Activated_Bronze", xOwnerView.xEntity.xTransform);
            }

            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(900 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

            // Abort runs last, after the level is sent, the cue is played and the release
            // animation is started.
            Abort();
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {

        }

        /// <summary>
        /// Plays the cast visuals. From level 2 it adds a flash and a charge-cast effect at the
        /// owner's position. Every level then gets a demon effect that follows the owner, faces the
        /// owner's direction and is drawn 10 units up.
        /// </summary>
        public void TrollEffect()
        {
            if (iChargeLevel >= 2)//2+ levels get flash
            {
                xOwnerView.xEntity.SetWhateverFlash(10, 5);
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;

                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Weapons, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }


            // Levels 3 and 4 have their own demon variants; every other level, 5 included, uses
            // the Lv1 effect.
            SortedAnimated.SortedAnimatedEffects eff = SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_BerserkDemonLv1;
            if (iChargeLevel == 3)
            {
                eff = SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_BerserkDemonLv3;
            }
            else if (iChargeLevel == 4)
            {
                eff = SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_BerserkDemonLv4;
            }
            IEffect ie = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, eff, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            ie.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            ie.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;

            (ie as SortedAnimated).xRenderComponent.AsAnimated().SwitchAnimation(xOwnerView.xEntity.byAnimationDirection);
            ie.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
        }

        /// <summary>
        /// Visuals and the physical spell cast run on every side. The buff values are computed
        /// before the client check, but the stat changes, spell instance and EP drain happen only
        /// when the role is not client.
        /// </summary>
        public override void ExecuteSpellCallback()
        {
            Game1 xGame = Program.GetTheGame();

            

            TrollEffect();

            Program.game._Player_PhysicalSpellCast(xOwnerView, iChargeLevel, enBaseSpell);







            // The attack bonus uses the L1 value for levels 1 to 3 and L4 for level 4. The defense
            // reduction sums every tier up to the level, so level 3 gets L1 + L2 + L3. Any other
            // level leaves both at 0.
            float fAttackBonus = 0;
            float fDefenseReduction = 0;

            if (iChargeLevel == 1)
            {
                fAttackBonus = SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageBoostL1);
                fDefenseReduction = SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL1);
            }
            else if (iChargeLevel == 2)
            {
                fAttackBonus = SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageBoostL1);
                fDefenseReduction =  SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL2) + SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL1);
            }
            else if (iChargeLevel == 3)
            {
                fAttackBonus = SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageBoostL1);
                fDefenseReduction = SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL3) + SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL2) + SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL1);
            }
            else if (iChargeLevel == 4)
            {
                fAttackBonus = SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageBoostL4);
                fDefenseReduction = SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL4) + SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL3) + SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL2) + SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL1);
            }








            // Clients stop here; the server or local game applies the effects below.
            if (xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            




            // Level 2 gives 5 and level 3 gives 10; every other level keeps 2. iSpellLevel is then
            // added and the HP value doubled, so level 2 with iSpellLevel 3 gives HP 16 and EP 8.
            float fHPBoost = 2f;
            float fEPBoost = 2f;

            if (iChargeLevel == 2)
            {
                fHPBoost = 5f;
                fEPBoost = 5f;
            }
            else if (iChargeLevel == 3)
            {
                fHPBoost = 10f;
                fEPBoost = 10f;
            }




            fHPBoost += 1f * iSpellLevel;
            fEPBoost += 1f * iSpellLevel;


            fHPBoost *= 2;
            PlayerView pv = xOwnerView;
            // Turns percentages into fractions, so a variable of 20 becomes 0.2 before it goes
            // into the multiplier buffs.
            fAttackBonus /= 100f;
            fDefenseReduction /= 100f;
            pv.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.BerserkModeATK, new BaseStats.EBuffFloat(System.Int32.MaxValue, fAttackBonus, EquipmentInfo.StatEnum.ATKMultiplier, false), true);
            pv.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.BerserkModeDEF, new BaseStats.EBuffFloat(System.Int32.MaxValue, fDefenseReduction, EquipmentInfo.StatEnum.DamageResistance, false), true);

            pv.xEntity.xBaseStats.iBerserkMode = iChargeLevel;


            // The spell instance receives the charge level as its parameter and as its level and
            // power level.
            _Skills_BerserkInstance sp = (_Skills_BerserkInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Skill_TwoHanded_BerserkMode, xOwnerView.xEntity, Vector2.Zero, true, new float[] { iChargeLevel });
            

            sp.xPlayer = xOwnerView;
            sp.v2Dir = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);
            sp.iPowerLevel = sp.iLevel = iChargeLevel;

            // Max stacks come from L1 below level 3, from L3 at level 3 and from L4 at level 4;
            // level 5 assigns none here.
            if (iChargeLevel < 3)
            {
                sp.iBuffMaxStacks = SpellVariable.GetInt(SpellVariable.Handle.Spells_BerserkMode_BonusMaxStacksL1);
            }
            else if (iChargeLevel == 3)
            {
                sp.iBuffMaxStacks = SpellVariable.GetInt(SpellVariable.Handle.Spells_BerserkMode_BonusMaxStacksL3);
            }
            else if (iChargeLevel == 4)
            {
                sp.iBuffMaxStacks = SpellVariable.GetInt(SpellVariable.Handle.Spells_BerserkMode_BonusMaxStacksL4);
            }
            sp.xSpellOwner = xOwnerView.xEntity;
            sp.iPowerLevel = iChargeLevel;

            // Hooks the owner's attack hits to the spell instance so the instance reacts to each
            // hit.
            xOwnerView.xEntity.AttackHit += new PlayerEntity.OnAttackHitEvent(sp.OnOwnerAttackHit);

            // Drains EP by 1000 and sets bCasted, which makes any further Release return early.
            xOwnerView.xEntity.xBaseStats.RemoveEP(1000);
            bCasted = true;
        }
    }
}

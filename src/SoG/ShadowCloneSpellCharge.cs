/*
 * Runs the charge-up phase of a one-handed clone skill and, on the server, casts the clone spell
 * at the level reached. Enter aborts unless the buffered weapon is one-handed; otherwise it starts
 * the charge animation and creates the power-ball effect that later level changes re-animate, so
 * it must run before any level change. Each Update raises the charge level once the counter passes
 * a threshold and the owner has enough EP, and EnterNewLevel then adds animation and glow for that
 * level. Release tells clients the final level through instruction 1. ExecuteSpellCallback builds
 * the clone instance from tuned values and blocks EP, and Release and Detach undo the tint.
 */
using System;
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class ShadowCloneSpellCharge : SpellCharge
    {
        /// <summary>
        /// Current whiteness fed to the "FlashWhite" shader: it ping-pongs while charging and fades
        /// out by 0.05 per frame once casting.
        /// </summary>
        public float fFlashGrade = 0;
        /// <summary>
        /// +1 while the whiteness rises and -1 while it falls; it flips at the level's upper limit
        /// and at the 0.05 floor.
        /// </summary>
        public int iFlashDir = 1;
        /// <summary>
        /// Tint applied to the owner while flashing; Detach compares the owner's colour to it to
        /// tell whether this charge set the tint.
        /// </summary>
        public Color cFlashCol = Color.LightGray;
        public ItemCodex.ItemTypes enSwitchToWeapon = ItemCodex.ItemTypes.Null;
        protected ItemCodex.ItemTypes enTrueWeapon = ItemCodex.ItemTypes.Null;

        public ShadowCloneSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier,
            ItemCodex.ItemTypes enSwitchToWeapon, ItemCodex.ItemTypes enTrueWeapon)
            : base (iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Index n-1 is the EP blocked when casting at level n, and index n is the EP the owner
            // must hold to climb from level n to n+1. For example, at level 1 Update checks
            // liSPCosts[1] before climbing to 2, and a level-2 cast blocks liSPCosts[1] as well.
            // The trailing 0 makes the level 4 to 5 check always pass on EP and makes a level-5
            // cast block nothing.
            liSPCosts = new List<int>() {
            SpellVariable.GetInt(SpellVariable.Handle.Spells_ShadowClone_EPL1),
            SpellVariable.GetInt(SpellVariable.Handle.Spells_ShadowClone_EPL2),
            SpellVariable.GetInt(SpellVariable.Handle.Spells_ShadowClone_EPL3),
            SpellVariable.GetInt(SpellVariable.Handle.Spells_ShadowClone_EPL4),
            0};
            this.enBaseSpell = SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone;
            this.iMaxChargeLevel = iMaxChargeLevel;
            this.enSwitchToWeapon = enSwitchToWeapon;
            this.enTrueWeapon = enTrueWeapon;
            this.bStopReleaseForClients = true;
            OnConstructed();
        }

        /// <summary>
        /// Applies the visuals for a newly reached level and then hands the level to the base class
        /// along with bSend. Levels outside 2–5 add no visuals of their own.
        /// </summary>
        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            if (iLevel == 2)
            {
                // The owner's body animation restarts only where the charge is simulated locally
                // and the owner's move may be cancelled. The animation index is a base value plus
                // the facing direction.
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((UInt16)(558 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                // Level 2 slows the owner's animation to 0.7 speed. Update then adds 0.005 per
                // frame until it reaches 1.1, which takes about 80 frames.
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;
                // Keeping the passed ticks across the switch lets the power balls change animation
                // without restarting their frame timing; levels 3 and 4 do the same.
                var fOldTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fOldTicks;
            }
            else if (iLevel == 3)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((UInt16)(558 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }

                var fOldTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fOldTicks;

                // Levels 3, 4 and 5 each build a fresh glow whose fourth constructor argument
                // grows 1, 2, 3 and whose extra info differs. The new glow replaces the reference
                // held in xGlowPartial.
                GlowParameters xGParams = new GlowParameters(Color.White, new Vector2(20 / 3000f), 0, 1, new float[] { 1, 0.5f, 0.25f });
                xGParams.SetExtraInfo(1, 30, 10, 0.1f, 0.5f, 130);
                xGlowPartial = new GlowPartial(5, Color.LightGray, xGParams);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            else if (iLevel == 4)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((UInt16)(558 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                GlowParameters xGParams = new GlowParameters(Color.White, new Vector2(20 / 3000f), 0, 2, new float[] { 1, 0.5f, 0.25f });
                xGParams.SetExtraInfo(1, 30, 20, 0.2f, 0.5f, 105);
                xGlowPartial = new GlowPartial(5, Color.LightGray, xGParams);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);

                var fOldTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fOldTicks;

                // From level 4 a second effect follows the owner's transform and sits one unit
                // higher than the owner, so it draws above it. It is kept in lxAttachedEffects
                // like the power balls.
                SortedAnimated xSecondBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Weapon, RenderMaster.SubRenderLayer.Unregistered));
                xSecondBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
                xSecondBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;
                lxAttachedEffects.Add(xSecondBalls);
            }
            else if (iLevel == 5)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((UInt16)(558 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                GlowParameters xGParams = new GlowParameters(Color.White, new Vector2(20 / 3000f), 0, 3, new float[] { 1, 0.5f, 0.25f });
                xGParams.SetExtraInfo(1, 30, 30, 0.3f, 0.6f, 80);
                xGlowPartial = new GlowPartial(5, Color.LightGray, xGParams);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }

            // The base call comes after the visuals, so the level-specific changes are in place
            // before the base class handles the level.
            base.EnterNewLevel(iLevel, bSend);
        }

        /// <summary>
        /// While casting, this fades the remaining flash; while charging, it climbs levels, speeds
        /// up the animation and pulses the white flash.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (bInCast)
            {
                // The fade takes 0.05 per frame, so a leftover grade of 0.4 clears in 8 frames,
                // and the effect is removed once the grade reaches 0 or below.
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
                // At most one level is gained per frame, and the counter restarts at 0. With
                // fChargeSpeedModifier 1 the counter must exceed 15, and with 2 it must exceed 30.
                // Only the local owner or the server climbs, and EnterNewLevel is called with
                // bSend true.
                if (iCounter > 15f * fChargeSpeedModifier && iChargeLevel < iMaxChargeLevel &&
                    bLocalOrServer && xOwnerView.xEntity.xBaseStats.iEP >= liSPCosts[iChargeLevel])
                {
                    iChargeLevel += 1;
                    iCounter = 0;
                    EnterNewLevel(iChargeLevel, true);
                }
                if (iChargeLevel >= 2 && xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
                {
                    xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
                }
                // From level 3 the grade moves between 0.05 and a level-dependent limit. At level
                // 3 (limit 0.2, step 0.01) it rises from 0.05 to the limit in about 15 frames and
                // then falls back. Level 5 uses limit 0.4 and step 0.02.
                if (iChargeLevel >= 3)
                {
                    //ramping whiteness
                    float fLimit = 0.2f;
                    float fMinBase = 0.05f;
                    float fChangeSpeed = 0.01f;
                    if (iChargeLevel == 4)
                    {
                        fLimit = 0.3f;
                        fChangeSpeed = 0.015f;
                    }
                    else if (iChargeLevel == 5)
                    {
                        fLimit = 0.4f;
                        fChangeSpeed = 0.020f;
                    }
                    if (iFlashDir == 1)
                    {
                        fFlashGrade += fChangeSpeed;
                        if (fFlashGrade > fLimit)
                        {
                            iFlashDir = -1;
                            fFlashGrade = fLimit;
                        }
                    }
                    else
                    {
                        fFlashGrade -= fChangeSpeed;
                        if (fFlashGrade < fMinBase)
                        {
                            iFlashDir = 1;
                            fFlashGrade = fMinBase;
                        }
                    }
                    // Setting cColor to cFlashCol every frame marks the owner as tinted by this
                    // charge, which Detach checks before resetting the colour.
                    xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;
                    xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                    xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
                }
            }
        }

        /// <summary>
        /// Instruction 1 carries the final charge level and forces a release where the charge is
        /// simulated. Instruction 2 replays a level change on remote copies with bSend false, so
        /// the change is not sent on again.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);
            if (byInstructionID == 1) //Force release for server
            {
                iChargeLevel = (int)afParams[0];
                if (bLocalOrServer)
                {
                    Release();
                }
            }
            else if (byInstructionID == 2) //Level switch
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

        /// <summary>
        /// Colour and effect are reset only if the owner still wears cFlashCol, which leaves alone
        /// a tint set by something else.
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
        /// If the buffered weapon is missing or not one-handed, Abort runs and the early return
        /// skips base.Enter and the effect setup.
        /// </summary>
        public override void Enter(PlayerView xOwnerView)
        {
            if (xOwnerView.xEquipment.xBufferWeapon == null ||
                xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.OneHanded) //aborting cast
            {
                Abort(); return;
            }
            // The render weapon follows DisplayWeapon, while the weapon actually used is copied
            // from the buffer.
            Program.GetTheGame().xWeaponAssetLibrary.SetPRCWeapon(xOwnerView.xEntity.xRenderComponent, xOwnerView.xEquipment.DisplayWeapon.enItemType);
            xOwnerView.xEquipment.xWeapon = xOwnerView.xEquipment.xBufferWeapon;
            base.Enter(xOwnerView);
            // The third argument is 1 + (1 - fChargeSpeedModifier), so a modifier of 0.8 gives 1.2
            // and a modifier of 1 gives 1.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((UInt16)(550 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, (1 + (1 - fChargeSpeedModifier)));
            // EnterNewLevel casts this effect's render component to AnimatedRenderComponent, so
            // xefPowerBalls must exist before the first level change.
            xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Weapon, RenderMaster.SubRenderLayer.Unregistered));
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;
            lxAttachedEffects.Add(xefPowerBalls);
        }

        public override void Release()
        {
            // Once ExecuteSpellCallback has set bCasted, further releases do nothing.
            if (bCasted)
            {
                return;
            }
            base.Release();
            // Clients receive the level through instruction 1, and InstructionsFromServer applies
            // it before releasing.
            SendClientInstruction(1, new float[] { iChargeLevel });
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((UInt16)(574 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            Abort();
        }

        /// <summary>
        /// Gives clients the same ghost image and cloud the server spawns. Levels 1 and 2 share the
        /// Lv1 cloud, and at level 5 no branch matches, so no cloud appears.
        /// </summary>
        public void ClientStab()
        {
            Program.game._EffectMaster_AddEffect(new VFX_PlayerGhostImage_ShadowCloneCast(xOwnerView));
            if (iChargeLevel < 3)
            {
                Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv1, RenderMaster.SubRenderLayer.Unregistered))
                    .xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
            else if (iChargeLevel == 3)
            {
                Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv3, RenderMaster.SubRenderLayer.Unregistered))
                    .xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
            else if (iChargeLevel == 4)
            {
                Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv4, RenderMaster.SubRenderLayer.Unregistered))
                    .xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {

        }

        /// <summary>
        /// Only a charge of level 2 or more gets the flash, the white colour and the cast effect.
        /// </summary>
        public void TrollEffect()
        {
            if (iChargeLevel >= 2)
            {
                xOwnerView.xEntity.SetWhateverFlash(10, 5);
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Weapons, RenderMaster.SubRenderLayer.Unregistered))
                    .xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
        }

        public override void ExecuteSpellCallback()
        {
            TrollEffect();

            Program.game._Player_PhysicalSpellCast(xOwnerView, iChargeLevel, enBaseSpell);
            // Clients show only the visuals, while the server owns the clone instance and the EP
            // cost.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                ClientStab();
            }
            else
            {
                // Marking this player's earlier clone instances for destruction leaves at most one
                // live instance per player after the cast. Instances of other players are left
                // alone.
                foreach (ISpellInstance xInst in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                {
                    if (xInst.enType == SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone && (xInst as _Skills_ShadowCloneInstance).xPlayer == xOwnerView)
                    {
                        xInst.bToBeDestroyed = true;
                    }
                }

                Program.game._EffectMaster_AddEffect(new VFX_PlayerGhostImage_ShadowCloneCast(xOwnerView));

                if (iChargeLevel < 3)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv1, RenderMaster.SubRenderLayer.Unregistered))
                        .xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                }
                else if (iChargeLevel == 3)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv3, RenderMaster.SubRenderLayer.Unregistered))
                        .xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                }
                else if (iChargeLevel == 4)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv4, RenderMaster.SubRenderLayer.Unregistered))
                            .xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                }

                // The instance is spawned at level iChargeLevel and faces the owner's current
                // animation direction.
                _Skills_ShadowCloneInstance xInstance = Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone, xOwnerView.xEntity, Vector2.Zero, true, iChargeLevel) as _Skills_ShadowCloneInstance;
                xInstance.xPlayer = xOwnerView;
                xInstance.v2Dir = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);
                xInstance.iPowerLevel = xInstance.iLevel = iChargeLevel;
                // Each value is a base plus a per-skill-level amount times iSpellLevel. Clone one
                // gets an extra boost from charge level 2, and both clones and the proc chance get
                // another from level 4.
                xInstance.fClone01Penalty =
                    SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamageCloneOneBase) +
                    (SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamagePerSkillLvl) * iSpellLevel);
                if (iChargeLevel >= 2)
                {
                    xInstance.fClone01Penalty += SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamageCloneOneBronzeBoost);
                }
                xInstance.fClone02Penalty =
                    SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamageCloneTwoBase) +
                    (SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamagePerSkillLvl) * iSpellLevel);
                xInstance.fProcChance = SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_ProcApplyChanceBase) +
                    (SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_ProcApplyChancePerLvl) * iSpellLevel);
                if (iChargeLevel >= 4)
                {
                    xInstance.fClone01Penalty += SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamageBoostGold);
                    xInstance.fClone02Penalty += SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamageBoostGold);
                    xInstance.fProcChance += SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_ProcApplyBoostGold);
                }

                // The sums are divided by 100 into fractions, so a sum of 30 becomes 0.3.
                xInstance.fClone01Penalty /= 100;
                xInstance.fClone02Penalty /= 100;
                xInstance.fProcChance /= 100;
                xInstance.iSpellLevel = iSpellLevel;

                // Blocks the EP tied to the level cast, as explained at liSPCosts. Setting bCasted
                // afterwards makes any later Release return early.
                xOwnerView.xEntity.xBaseStats.AddSPBlock(liSPCosts[iChargeLevel - 1], enBaseSpell);
                bCasted = true;
            }
        }
    }
}

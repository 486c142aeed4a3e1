/*
 * Runs a charged one-handed stab skill for a player. Enter checks the buffered weapon and starts
 * the charge pose and orb effect. Update raises the charge level on a timer while enough EP
 * remains, and EnterNewLevel layers animations, glows and a buff effect onto each level. On
 * release, ExecuteSpellCallback builds the stab on the authoritative side, with damage, armor
 * penetration and EP cost taken from the charge level, and hands off to ClientStab elsewhere. The
 * authoritative side first sends a reserved spell-instance ID and attack speed factor as
 * instruction 5, while instructions 1 and 2 mirror release and level changes.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace SoG
{
    public class MillionStabsSpellCharge : SpellCharge
    {
        /// <summary>
        /// Current white-flash strength fed to the FlashWhite shader; oscillates while charging at
        /// level 3 or higher and decays by 0.05 per update once casting.
        /// </summary>
        public float fFlashGrade;
        /// <summary>
        /// Direction of the flash oscillation: 1 while fFlashGrade rises toward its peak, -1 while
        /// it falls toward 0.05.
        /// </summary>
        public int iFlashDir = 1;
        /// <summary>
        /// Tint applied during the flash; Detach compares the entity's colour against it to tell
        /// whether this charge still owns the tint before resetting it to white.
        /// </summary>
        public Color cFlashCol = Color.LightGray;

        public ItemCodex.ItemTypes enSwitchToWeapon = ItemCodex.ItemTypes.Null;
        protected ItemCodex.ItemTypes enTrueWeapon = ItemCodex.ItemTypes.Null;

        /// <summary>
        /// Set when instruction 5 arrives; a non-authoritative copy refuses to release until it is
        /// set.
        /// </summary>
        public bool bReceivedReservedID;
        public ushort iReservedID;
        /// <summary>
        /// Attack speed factor received with the reserved ID; ClientStab uses it instead of local
        /// stats on non-authoritative copies so stab timing matches the sender.
        /// </summary>
        float fClientReceivedASPDFactor = 1f;

        public MillionStabsSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier, ItemCodex.ItemTypes enSwitchToWeapon, ItemCodex.ItemTypes enTrueWeapon)
            : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Cost per charge level, read at index level minus one when cast; Update checks the
            // entry at the current level before advancing, which is the cost of the level being
            // entered. The fifth entry is 0.
            this.liSPCosts = new List<int>() { SpellVariable.GetInt(SpellVariable.Handle.Spells_BladeFlurry_EPL1), SpellVariable.GetInt(SpellVariable.Handle.Spells_BladeFlurry_EPL2), SpellVariable.GetInt(SpellVariable.Handle.Spells_BladeFlurry_EPL3), 
                SpellVariable.GetInt(SpellVariable.Handle.Spells_BladeFlurry_EPL4), 0};
            this.enBaseSpell = SpellCodex.SpellTypes._Skill_OneHanded_MillionStabs;
            this.iMaxChargeLevel = iMaxChargeLevel;
            this.enSwitchToWeapon = enSwitchToWeapon;
            this.enTrueWeapon = enTrueWeapon;
            OnConstructed();
        }

        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            // Levels 2 to 4 restart the charge pose only where this instance is local or
            // server-side and the move can still be cancelled.
            if (iLevel == 2)
            {
                if (bLocalOrServer)
                {
                    if (xOwnerView.xEntity.bMoveCancelable)
                    {
                        xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(558 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }

                // Slows the charge animation to 0.7; Update then raises it by 0.005 per update
                // until it reaches 1.1, so the pose speeds up over about 80 updates.
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;

                // The orb effect changes to animation 1 but keeps its elapsed ticks, so the new
                // loop continues from the same point instead of restarting; levels 3 and 4 repeat
                // this with animations 2 and 3.
                float fTempTimeStart = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fTempTimeStart;
            }
            else if (iLevel == 3)
            {
                if (bLocalOrServer)
                {
                    if (xOwnerView.xEntity.bMoveCancelable)
                    {
                        xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(558 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }

                float fTempTimeStart = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fTempTimeStart;

                // Levels 3, 4 and 5 each add a glow around the entity; the fourth argument and the
                // third extra value grow with the level (1/2/3 and 10/20/30).
                GlowParameters p = new GlowParameters(Color.White, new Vector2(0.006666667f, 0.006666667f), 0f, 1, 1f, 0.5f, 0.25f);
                p.SetExtraInfo(1f, 30, 10, 0.1f, 0.5f, 130);
                xGlowPartial = new GlowPartial(5, Color.LightGray, p);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            else if (iLevel == 4)
            {
                if (bLocalOrServer)
                {
                    if (xOwnerView.xEntity.bMoveCancelable)
                    {
                        xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(558 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }

                GlowParameters p = new GlowParameters(Color.White, new Vector2(0.006666667f, 0.006666667f), 0f, 2, 1f, 0.5f, 0.25f);
                p.SetExtraInfo(1f, 30, 20, 0.2f, 0.5f, 105);
                xGlowPartial = new GlowPartial(5, Color.LightGray, p);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);

                float fTempTimeStart = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fTempTimeStart;

                // Level 4 adds a buff effect that shares the entity's transform and draws one unit
                // above it, registered with the attached effects alongside the orb effect.
                IEffect BuffEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Weapon, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                BuffEffect.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
                BuffEffect.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
                this.lxAttachedEffects.Add(BuffEffect);
            }
            else if (iLevel == 5)
            {
                GlowParameters p = new GlowParameters(Color.White, new Vector2(0.006666667f, 0.006666667f), 0f, 3, 1f, 0.5f, 0.25f);
                p.SetExtraInfo(1f, 30, 30, 0.3f, 0.6f, 80);
                xGlowPartial = new GlowPartial(5, Color.LightGray, p);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }

            // Base handling runs after the visual changes; bSend is passed through, and
            // instruction 2 calls this with false.
            base.EnterNewLevel(iLevel, bSend);
        }

        public override void Update()
        {
            base.Update();

            // Once casting, only the flash fades out, 0.05 per update, so a grade of 0.4 clears in
            // 8 updates and then the shader effect is removed; no further charging happens.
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

            // Advances one level when the counter passes 13 times the speed modifier, the level is
            // below the max, this side is local or server, and EP covers liSPCosts at the current
            // level. Example: at level 1 with modifier 1, after the counter passes 13 with EP at
            // least the second cost, it moves to level 2, and casting at level 2 later removes
            // that same second cost.
            if (iCounter > (13f * fChargeSpeedModifier) && iChargeLevel < iMaxChargeLevel && bLocalOrServer && xOwnerView.xEntity.xBaseStats.iEP >= liSPCosts[iChargeLevel])
            {
                iChargeLevel++;
                iCounter = 0;
                this.EnterNewLevel(iChargeLevel, true);
            }

            if (iChargeLevel >= 2)
            {
                if (xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
                {
                    xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
                }
            }
            // From level 3 the flash bounces between 0.05 and a peak: 0.2 at speed 0.01 for level
            // 3, 0.3 at 0.015 for level 4, 0.4 at 0.02 for level 5. At level 3 one rise from 0.05
            // to 0.2 takes about 15 updates.
            if (iChargeLevel >= 3)
            {
                float fFlashSpd = 0.01f;
                float fMaxFlashGrade = 0.2f;
                float fMinFlashGrade = 0.05f;

                if (iChargeLevel == 4)
                {
                    fMaxFlashGrade = 0.3f;
                    fFlashSpd = 0.015f;
                }
                else if (iChargeLevel == 5)
                {
                    fMaxFlashGrade = 0.4f;
                    fFlashSpd = 0.02f;
                }

                if (iFlashDir == 1)
                {
                    fFlashGrade += fFlashSpd;
                    // Overshoot is clamped to the peak before reversing, so the shader never sees
                    // more than fMaxFlashGrade.
                    if (fFlashGrade > fMaxFlashGrade)
                    {
                        iFlashDir = -1;
                        fFlashGrade = fMaxFlashGrade;
                    }
                }
                else
                {
                    fFlashGrade -= fFlashSpd;
                    if (fFlashGrade < fMinFlashGrade)
                    {
                        iFlashDir = 1;
                        fFlashGrade = fMinFlashGrade;
                    }
                }
                // Writing cFlashCol each update marks the tint as owned by this charge for Detach.
                xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;

                xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);

            switch (byInstructionID)
            {
                // Instruction 1 mirrors the release: non-authoritative copies adopt the sender's
                // charge level, then run Release.
                case 1:
                    if (!bLocalOrServer)
                    {
                        this.iChargeLevel = (int)afParams[0];
                        this.Release();
                    }
                    break;
                // Instruction 2 mirrors a level change; passing false keeps the copy from sending
                // it back out.
                case 2:
                    if (!bLocalOrServer)
                    {
                        EnterNewLevel((int)afParams[0], false);
                    }
                    break;
                // Instruction 5 carries the reserved ID in afParams[0] and the attack speed factor
                // in afParams[1], the order AfterServerCreationMessageSent sends them in.
                case 5:
                    bReceivedReservedID = true;
                    fClientReceivedASPDFactor = afParams[1];
                    iReservedID = (ushort)afParams[0];
                    break;
            }
        }

        public override void Abort()
        {
            base.Abort();
        }

        public override void Detach()
        {
            base.Detach();

            // Resets the tint and shader only if the colour still equals cFlashCol, so a colour
            // set by something else in the meantime is left alone.
            if (xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
            {
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }

        public override void Enter(PlayerView xOwnerView)
        {
            // The skill proceeds only with a one-handed buffered weapon, which becomes the
            // equipped weapon before base.Enter runs; otherwise the charge aborts at once.
            if (xOwnerView.xEquipment.xBufferWeapon != null && xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory == WeaponInfo.WeaponCategory.OneHanded)
            {
                Program.GetTheGame().xWeaponAssetLibrary.SetPRCWeapon(xOwnerView.xEntity.xRenderComponent, xOwnerView.xEquipment.DisplayWeapon.enItemType);
                xOwnerView.xEquipment.xWeapon = xOwnerView.xEquipment.xBufferWeapon;
                base.Enter(xOwnerView);
                // Charge pose speed is 1 + (1 - fChargeSpeedModifier), so a modifier of 0.8 plays
                // it at 1.2.
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(550 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1f + (1f - this.fChargeSpeedModifier));

                // The orb effect follows the entity by sharing its transform and draws one unit
                // above it; EnterNewLevel later swaps its animation.
                xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Weapon, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
                xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
                this.lxAttachedEffects.Add(xefPowerBalls);
            }
            else
            {
                this.Abort();
            }
        }

        public override void AfterServerCreationMessageSent()
        {
            // Non-client sides take the next ID from the shared pool, store it, and send it with
            // the current attack speed factor as instruction 5.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                this.SendClientInstruction(5, this.iReservedID = ISpellInstance.iIDPool++, xOwnerView.xEntity.xBaseStats.fAttackSPDFactor);
            }
        }

        public override void Release()
        {
            // Ignored once the spell is cast or casting, so a repeated release does nothing.
            if (bCasted || bInCast)
            {
                return;
            }

            // A non-authoritative copy that never received the reserved ID only fades its effects
            // and stops here.
            if (!bLocalOrServer && !bReceivedReservedID)
            {
                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("Intercept!");
                }
                FadeOutBaseEffects();
                return;
            }
            // After base release, the charge level goes out as instruction 1 and the release pose
            // 562 plus direction starts.
            base.Release();

            this.SendClientInstruction(1, this.iChargeLevel);
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(562 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            Abort();
        }

        public void ClientStab()
        {
            // Non-authoritative copies use the attack speed factor received in instruction 5
            // rather than local stats.
            float fASPD = xOwnerView.xEntity.xBaseStats.fAttackSPDFactor;
            if (!bLocalOrServer)
            {
                fASPD = fClientReceivedASPDFactor;
            }

            // Levels 1 and 5 keep the defaults 30 and 0.95; levels 2 to 4 override them.
            int iStabDuration = 30;
            float fAnimationTimeWarp = 0.95f;

            if (iChargeLevel == 2)
            {
                iStabDuration = 35;
                fAnimationTimeWarp = 1.1f;
            }
            else if (iChargeLevel == 3)
            {
                iStabDuration = 30;
                fAnimationTimeWarp = 1.4f;
            }
            else if (iChargeLevel == 4)
            {
                iStabDuration = 20;
                fAnimationTimeWarp = 1.4f;
            }

            // Faster attacks shorten the stab and speed the animation: level 4 with factor 1.25
            // gives 20 / 1.25 = 16 ticks and warp 1.4 * 1.25 = 1.75. The int cast truncates, so 35
            // / 1.5 = 23.33 becomes 23.
            iStabDuration = (int)(iStabDuration / fASPD);
            fAnimationTimeWarp *= fASPD;

            _Skills_StabInstance xStab;

            // Uses the reserved ID when not a client, or when the owner is another player and the
            // ID arrived; otherwise the stab is a temporary instance.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || (xOwnerView != CAS.LocalPlayer && bReceivedReservedID))
            {
                xStab = (_Skills_StabInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(iReservedID, SpellCodex.SpellTypes._Skill_OneHanded_MillionStabs, xOwnerView.xEntity, Vector2.Zero, false);
            }
            else
            {
                xStab = (Program.GetTheGame()._EntityMaster_AddTemporarySpellInstance(SpellCodex.SpellTypes._Skill_OneHanded_MillionStabs, xOwnerView.xEntity, Vector2.Zero) as _Skills_StabInstance);
            }
            xStab.xPlayer = xOwnerView;
            xStab.v2Dir = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);
            xStab.iLevel = iChargeLevel;
            xStab.fASPDFactor = fASPD;

            // Charge levels below 4 use stab animation 124 plus direction, level 4 and above use
            // 136 plus direction; RestartIfPlaying replays it on every stab.
            if (iChargeLevel < 4)
            {
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(124 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, fAnimationTimeWarp);
            }
            else
            {
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(136 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, fAnimationTimeWarp);
            }
            xStab.iStabTime = iStabDuration;
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
        }

        /// <summary>
        /// From level 2, flashes the entity, resets its tint to white and spawns a cast effect at
        /// its position, raised by the entity's virtual height.
        /// </summary>
        public void TrollEffect()
        {
            if (iChargeLevel >= 2)
            {
                xOwnerView.xEntity.SetWhateverFlash(10, 5);
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;

                IEffect BuffEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Weapons, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                BuffEffect.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
        }

        public override void ExecuteSpellCallback()
        {
            TrollEffect();

            Program.game._Player_PhysicalSpellCast(xOwnerView, iChargeLevel, enBaseSpell);

            // Non-authoritative copies only build the stab through ClientStab and clean up; attack
            // phase, damage stats and EP cost are set only on the path below.
            if (!bLocalOrServer)
            {
                if (!bReceivedReservedID)
                {
                    if (!bLocalOrServer && CAS.DebugAssert(true))
                    {
                        CAS.AddChatMessage("No ID received for stab!");
                    }
                }
                ClientStab();
                CleanUp();
                return;
            }

            // Speed here comes from iAttackSPD as a percentage, so 125 gives 1.25; the same level
            // table and scaling as ClientStab follow.
            float fASPD = xOwnerView.xEntity.xBaseStats.iAttackSPD / 100f;

            int iStabDuration = 30;
            float fAnimationTimeWarp = 0.95f;

            if (iChargeLevel == 2)
            {
                iStabDuration = 35;
                fAnimationTimeWarp = 1.1f;
            }
            else if (iChargeLevel == 3)
            {
                iStabDuration = 30;
                fAnimationTimeWarp = 1.4f;
            }
            else if (iChargeLevel == 4)
            {
                iStabDuration = 20;
                fAnimationTimeWarp = 1.4f;
            }

            iStabDuration = (int)(iStabDuration / fASPD);
            fAnimationTimeWarp *= fASPD;

            _Skills_StabInstance xStab = (_Skills_StabInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(iReservedID, SpellCodex.SpellTypes._Skill_OneHanded_MillionStabs, xOwnerView.xEntity, Vector2.Zero, false);
            xStab.xPlayer = xOwnerView;
            xStab.v2Dir = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);
            xStab.iLevel = iChargeLevel;
            xStab.fASPDFactor = fASPD;
            xStab.bCastFromPerfectStance = bCastFromPerfectStance;

            if (iChargeLevel < 4)
            {
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(124 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, fAnimationTimeWarp);
                // Loading the attack phase for the same animation ID supplies the xStats that are
                // adjusted below.
                xOwnerView.xEntity.xAttackPhase.LoadAttackPhase("OneHanded", (ushort)(124 + xOwnerView.xEntity.byAnimationDirection));
            }
            else
            {
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(136 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, fAnimationTimeWarp);
                xOwnerView.xEntity.xAttackPhase.LoadAttackPhase("OneHanded", (ushort)(136 + xOwnerView.xEntity.byAnimationDirection));
            }

            // A cast from perfect stance raises breaking power to at least iPerfectBreakingPower,
            // never lowering a higher value.
            if (bCastFromPerfectStance && xOwnerView.xEntity.xAttackPhase.xStats.iBreakingPower < iPerfectBreakingPower)
            {
                xOwnerView.xEntity.xAttackPhase.xStats.iBreakingPower = iPerfectBreakingPower;
            }

            xStab.iSpellLevel = iSpellLevel;
            xStab.iStabTime = iStabDuration;

            AttackStats xStats = xOwnerView.xEntity.xAttackPhase.xStats;
            // Base damage is ATK plus spell level, floored at 1.
            xStats.iBaseDamage = xOwnerView.xEntity.xBaseStats.iATK + iSpellLevel;
            if (xStats.iBaseDamage < 1)
            {
                xStats.iBaseDamage = 1;
            }
            // Damage modifier is the weapon multiplier / 100, times 0.95, times 1 + 0.02 per spell
            // level above 1, then a charge-level factor. Example: multiplier 100, spell level 3,
            // charge level 3 gives 1.0 * 0.95 * 1.04 * 1.4 = 1.3832.
            xStats.fDamageModifier = xOwnerView.xEntity.Owner.xEquipment.xWeapon.iDamageMultiplier / 100f;
            xStats.fDamageModifier *= 0.95f;
            xStats.fDamageModifier *= 1f + 0.02f * (iSpellLevel - 1);
            xStats.enAttackCategory = AttackStats.Category.Skill;

            // Crit bonus is reset each cast, then set from the combo starter talent level while
            // that effect is active; the int cast truncates.
            xStats.iBonusCritFlat = 0;
            if (xOwnerView.xEntity.iComboStarterActive > 0)
            {
                int iExtra = (int)(SpellVariable.Get(SpellVariable.Handle.Talent_ComboStarter_ExtraCritChance) * xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Melee_ComboStarter));
                xStats.iBonusCritFlat = iExtra;
            }

            // Charge levels 2 to 4 set armor penetration from SpellVariable, and levels 3 and 4
            // also stop the attack from breaking ice; other levels keep the loaded values.
            xStats.bFlatArmorPenetration = true;
            if (iChargeLevel == 2)
            {
                xStats.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level2);
                xStats.fDamageModifier *= 1.05f;
            }
            else if (iChargeLevel == 3)
            {
                xStats.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level3);
                xStats.fDamageModifier *= 1.4f;

                xStats.bDoesNotBreakIce = true;
            }
            else if (iChargeLevel == 4)
            {
                xStats.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level4);
                xStats.fDamageModifier *= 1.75f;

                xStats.bDoesNotBreakIce = true;
            }

            // Player-wide adjustments run after all per-level stats are set.
            Program.game._Player_AdjustAttackStatsOfSpellOrSkill(xOwnerView, iChargeLevel, xStats, enBaseSpell);

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // EP is paid at cast on non-client sides at index charge level minus one, matching
                // the check in Update.
                xOwnerView.xEntity.xBaseStats.RemoveEP(this.liSPCosts[base.iChargeLevel - 1]);
            }

            bCasted = true;

            if (xStab != null)
            {
                // The stab records the base damage after the adjustments above.
                xStab.iInitialDamage = xStats.iBaseDamage;
            }
        }
    }
}

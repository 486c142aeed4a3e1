/*
 * Runs the Spirit Slash charge of a one-handed weapon. Holding the charge raises the level while
 * EP allows, and each level adds animations, glows and a pulsing white flash. Release plays the
 * stab and ends the charge. On a non-client, ExecuteSpellCallback spawns the slash spell instance,
 * sets its slash count and damage from the reached level, and charges EP for that level. The local
 * or server side drives level changes and release, and remote copies follow through
 * InstructionsFromServer IDs 1 and 2. liSPCosts is shared between the level-up check and the final
 * EP deduction, which index it differently.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace SoG
{
    public class SpiritSlashSpellCharge : SpellCharge
    {
        /// <summary>
        /// Intensity of the white flash shader. It pulses while charging and fades by 0.05 per
        /// update once the cast has begun.
        /// </summary>
        public float fFlashGrade;
        /// <summary>
        /// Created only for the local player, so it may stay null on other players' copies.
        /// </summary>
        private SortedAnimated xRangeIndicator;
        public int iFlashDir = 1;
        /// <summary>
        /// Color applied while the flash pulses. Detach uses it to tell whether the pulse last set
        /// the entity's color.
        /// </summary>
        public Color cFlashCol = Color.LightGray;
        public ItemCodex.ItemTypes enSwitchToWeapon = ItemCodex.ItemTypes.Null;
        protected ItemCodex.ItemTypes enTrueWeapon = ItemCodex.ItemTypes.Null;

        public SpiritSlashSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier, ItemCodex.ItemTypes enSwitchToWeapon, ItemCodex.ItemTypes enTrueWeapon)
            : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Index L is the EP needed to go from level L to L+1, and a cast at level L pays index
            // L−1. The trailing 0 makes the step from level 4 to 5 need no EP, and a cast at level
            // 5 costs nothing.
            liSPCosts = new List<int>
            {
                SpellVariable.GetInt(SpellVariable.Handle.Spells_SpiritSlash_EPL1),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_SpiritSlash_EPL2),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_SpiritSlash_EPL3),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_SpiritSlash_EPL4),
                0
            };
            enBaseSpell = SpellCodex.SpellTypes._Skill_OneHanded_SpiritSlash;
            this.iMaxChargeLevel = iMaxChargeLevel;
            this.enSwitchToWeapon = enSwitchToWeapon;
            this.enTrueWeapon = enTrueWeapon;
            // Called last, after all fields are set.
            OnConstructed();
        }

        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            if (iLevel == 2)
            {
                // Every level from 2 to 5 replays the charge-hold animation, 558 plus the facing
                // direction, on the local or server side, and only while the entity's move can be
                // cancelled.
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(558 + xOwnerView.xEntity.byAnimationDirection));
                // Slows the entity's animation to 0.7. Update then raises it by 0.005 per tick to
                // about 1.1, which takes roughly 80 updates.
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;

                // The current tick count is saved and restored around SwitchAnimation, so the
                // power-ball effect keeps its phase when it changes appearance.
                float fpTIcks = ((xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fpTIcks;
            }
            else if (iLevel == 3)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(558 + xOwnerView.xEntity.byAnimationDirection));

                float fpTIcks = ((xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fpTIcks;

                // Levels 3, 4 and 5 each replace xGlowPartial with a stronger glow. The fourth
                // GlowParameters argument goes 1, 2, 3 and the extra info grows with the level.
                GlowParameters xP = new GlowParameters(Color.White, new Vector2(0.15f / 22.5f, 0.15f / 22.5f), 0, 1, new float[] { 1, 0.5f, 0.25f });
                xP.SetExtraInfo(1, 30, 10, 0.1f, 0.5f, 130);
                xGlowPartial = new GlowPartial(5, Color.LightGray, xP);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            else if (iLevel == 4)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(558 + xOwnerView.xEntity.byAnimationDirection));

                GlowParameters xP = new GlowParameters(Color.White, new Vector2(0.15f / 22.5f, 0.15f / 22.5f), 0, 2, new float[] { 1, 0.5f, 0.25f });
                xP.SetExtraInfo(1, 30, 20, 0.2f, 0.5f, 105);
                xGlowPartial = new GlowPartial(5, Color.LightGray, xP);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);

                float fpTIcks = ((xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fpTIcks;

                // The red buff effect shares the owner's transform, so it follows the entity. It
                // is drawn one height unit above the entity, and adding it to lxAttachedEffects
                // ties its lifetime to the charge.
                SortedAnimated xInstance = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Weapon));
                xInstance.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
                xInstance.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;
                lxAttachedEffects.Add(xInstance);
            }
            else if (iLevel == 5)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(558 + xOwnerView.xEntity.byAnimationDirection));

                GlowParameters xP = new GlowParameters(Color.White, new Vector2(0.15f / 22.5f, 0.15f / 22.5f), 0, 3, new float[] { 1, 0.5f, 0.25f });
                xP.SetExtraInfo(1, 30, 30, 0.3f, 0.6f, 80);
                xGlowPartial = new GlowPartial(5, Color.LightGray, xP);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }

            // The base call runs after the level's visuals, passing on bSend.
            base.EnterNewLevel(iLevel, bSend);
        }

        public override void Update()
        {
            base.Update();

            if (bInCast)
            {
                if (fFlashGrade > 0)
                {
                    // During the cast, the flash only fades out. The entity's shader effect is
                    // cleared as soon as the grade reaches 0 or below, for example after about 8
                    // updates from 0.4.
                    fFlashGrade -= 0.05f;

                    xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                    xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
                    if (fFlashGrade <= 0f)
                    {
                        xOwnerView.xEntity.xRenderComponent.ClearEffect();
                    }
                }

                // Nothing below runs during a cast, so the level can no longer rise.
                return;
            }

            // Moves up one level once iCounter passes 15 × the speed modifier, the level is below
            // the maximum, and the owner holds the EP listed for the current level. Only the local
            // or server side decides this, and EnterNewLevel is told to send it.
            if (iCounter > 15 * fChargeSpeedModifier && iChargeLevel < iMaxChargeLevel && bLocalOrServer && xOwnerView.xEntity.xBaseStats.iEP >= liSPCosts[iChargeLevel])
            {
                // Incremented before EnterNewLevel, so that call receives the new level.
                iChargeLevel++;
                iCounter = 0;
                EnterNewLevel(iChargeLevel, true);
            }

            if (iChargeLevel >= 2)
            {
                if (xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
                    xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
            }

            if (iChargeLevel >= 3)
            {
                float fMax = 0.2f, fMin = 0.05f, fFlashSpd = 0.01f;
                // Level 3, and any level the other cases do not match, uses the level-3 values.
                // Higher levels pulse brighter and faster. For example, level 3 climbs from 0.05
                // to 0.2 at 0.01 per update, which takes 15 updates per half cycle.
                switch (iChargeLevel)
                {
                    case 3:
                    default:
                        fMax = 0.2f;
                        fFlashSpd = 0.01f;
                        break;
                    case 4:
                        fMax = 0.3f;
                        fFlashSpd = 0.015f;
                        break;
                    case 5:
                        fMax = 0.4f;
                        fFlashSpd = 0.02f;
                        break;
                }
                if (iFlashDir == 1)
                {
                    fFlashGrade += fFlashSpd;
                    if (fFlashGrade > fMax)
                    {
                        iFlashDir = -1;
                        fFlashGrade = fMax;
                    }
                }
                else
                {
                    fFlashGrade -= fFlashSpd;
                    if (fFlashGrade < fMin)
                    {
                        iFlashDir = 1;
                        fFlashGrade = fMin;
                    }
                }

                // Writing cFlashCol here is what Detach later checks before restoring white.
                xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;
                xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);

            // ID 1 releases the charge on copies that are not local or server. ID 2 applies a
            // level change with bSend set to false, so the copy does not send it on again.
            if (byInstructionID == 1)
            {
                if (!bLocalOrServer)
                    Release();
            }
            else if (byInstructionID == 2)
            {
                if (!bLocalOrServer)
                    EnterNewLevel((int)afParams[0], false);
            }
        }

        public override void Abort()
        {
            base.Abort();
            // Moves the range indicator into its closing animation after the base abort.
            CancelIndicatorEffect();
        }

        public override void Detach()
        {
            base.Detach();
            // Color and effect are reset only if the entity still carries the pulse color, so a
            // color set by something else is kept.
            if (xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
            {
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }

        public override void Enter(PlayerView xOwnerView)
        {
            // The charge needs a one-handed weapon in the buffer slot. Otherwise it aborts before
            // any state or effect is set up.
            if (xOwnerView.xEquipment.xBufferWeapon == null || xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.OneHanded)
            {
                Abort();
                return;
            }
            Program.GetTheGame().xWeaponAssetLibrary.SetPRCWeapon(xOwnerView.xEntity.xRenderComponent, xOwnerView.xEquipment.DisplayWeapon.enItemType);
            // Makes the buffered weapon the active one before base.Enter runs.
            xOwnerView.xEquipment.xWeapon = xOwnerView.xEquipment.xBufferWeapon;

            base.Enter(xOwnerView);

            if (xOwnerView == Program.game.xLocalPlayer)
            {
                xRangeIndicator = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_SpiritSlash_AOE_Lv1));
                xRangeIndicator.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            }

            // Plays the charge start animation, 550 plus the facing direction, at speed 1 + (1 −
            // modifier). A modifier of 1 gives normal speed, and 0.8 gives 1.2.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(550 + xOwnerView.xEntity.byAnimationDirection)
                , Animation.CancelOptions.IgnoreIfPlaying, 1 + (1 - fChargeSpeedModifier));

            // EnterNewLevel swaps this effect's animation on later levels, so it must exist before
            // any level-up.
            xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Weapon));
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;
            lxAttachedEffects.Add(xefPowerBalls);
        }

        void CancelIndicatorEffect()
        {
            if (xRangeIndicator != null)
            {
                // Switches to animation 2 only if the indicator has not already reached animation
                // 2 or later, so repeated aborts do not restart it.
                if (xRangeIndicator.xRenderComponent.AsAnimated().iActiveAnimation < 2)
                {
                    xRangeIndicator.xRenderComponent.AsAnimated().SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
        }

        public override void Release()
        {
            // bCasted guards against a second release after the spell has fired.
            if (bCasted)
                return;

            base.Release();
            // Instruction 1 makes remote copies call Release through InstructionsFromServer.
            SendClientInstruction(1);
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(562 + xOwnerView.xEntity.byAnimationDirection)
                , Animation.CancelOptions.IgnoreIfPlaying, xOwnerView.xEntity.xBaseStats.fAttackSPDFactor);
            // Ends the charge right after starting the stab animation, which also closes the range
            // indicator.
            Abort();
        }

        /// <summary>
        /// Plays the same stab animation as Release, for clients that stop early in
        /// ExecuteSpellCallback.
        /// </summary>
        public void ClientStab()
        {
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(562 + xOwnerView.xEntity.byAnimationDirection)
                , Animation.CancelOptions.IgnoreIfPlaying, xOwnerView.xEntity.xBaseStats.fAttackSPDFactor);
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {

        }

        public void TrollEffect()
        {
            // Only charges of level 2 or more get the flash and burst, and the burst is drawn at
            // the owner's current height.
            if (iChargeLevel >= 2)
            {
                xOwnerView.xEntity.SetWhateverFlash(10, 5);
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                SortedAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Weapons));
                xEffect.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
        }

        public override void ExecuteSpellCallback()
        {
            TrollEffect();
            // Runs on every side before the client check, so clients also go through the shared
            // cast handling.
            Program.game._Player_PhysicalSpellCast(xOwnerView, iChargeLevel, enBaseSpell);

            // Clients only play the stab. Damage, the spell instance and the EP cost are handled
            // only on non-clients.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                ClientStab();
                return;
            }

            // Slashes by level: 1 → 3, 2 → 5, 3 → 6, 4 → 8, and level 5 falls back to 3.
            int iSlashes = 3;
            if (iChargeLevel == 2)
                iSlashes += 2;
            else if (iChargeLevel == 3)
                iSlashes += 3;
            else if (iChargeLevel == 4)
                iSlashes += 5;
            int iRange = 55;

            // Damage per slash is ATK × 0.56, or × 0.48 at level 3 and × 0.59 at level 4, then
            // raised 2% and by 2 flat per spell level. For example, ATK 100 at level 4 with spell
            // level 5 gives 59, then (int)(59 × 1.1) = 64, plus 10 = 74.
            int iSlashDmg = (int)(xOwnerView.xEntity.xBaseStats.iATK * 0.56f);
            if (iChargeLevel == 3)
                iSlashDmg = (int)(xOwnerView.xEntity.xBaseStats.iATK * 0.48f);
            if (iChargeLevel == 4)
                iSlashDmg = (int)(xOwnerView.xEntity.xBaseStats.iATK * 0.59f);
            iSlashDmg = (int)(iSlashDmg * (1 + (0.02f * iSpellLevel))) + (iSpellLevel * 2);

            // The result of the as-cast is used without a null check, so the spell type created
            // must produce a _Skills_SpiritSlashInstance.
            _Skills_SpiritSlashInstance xSpellInstance = Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._TestSpell2, xOwnerView.xEntity, Vector2.Zero, true) as _Skills_SpiritSlashInstance;
            xSpellInstance.xPlayer = xOwnerView;
            xSpellInstance.v2Dir = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);
            xSpellInstance.iLevel = iChargeLevel;
            xSpellInstance.iPowerLevel = iChargeLevel;
            xSpellInstance.iBaseDamage = iSlashDmg;
            xSpellInstance.iSlashes = iSlashes;
            xSpellInstance.iRange = iRange;
            xSpellInstance.fASPDFactor = xOwnerView.xEntity.xBaseStats.fAttackSPDFactor;
            xSpellInstance.bCastFromPerfectStance = bCastFromPerfectStance;

            xSpellInstance.xAttackPhase = new AttackPhase(xOwnerView.xEntity);
            // Attack stats are adjusted after the attack phase exists, because the adjustment
            // writes into its xStats.
            Program.game._Player_AdjustAttackStatsOfSpellOrSkill(xOwnerView, iChargeLevel, xSpellInstance.xAttackPhase.xStats, enBaseSpell);

            // Pays the cost of the reached level, which is liSPCosts[level − 1]. Setting bCasted
            // afterwards blocks any later Release.
            xOwnerView.xEntity.xBaseStats.RemoveEP(liSPCosts[iChargeLevel - 1]);
            bCasted = true;
        }
    }
}

/*
 * Checks and starts the two-handed smash skill. It reports cost and eligibility, refuses
 * activation without a two-handed weapon, and on success installs a new smash charge whose maximum
 * level follows the skill level.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Skills_SmashActivation : ISpellActivation
    {

        public override ISpellActivation.PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            // SP Cost.
            SpellCharge xTemp = new SmashSpellCharge(0, 0, 0f, enSwitchToWeapon,
                enTrueWeapon);
            // A temporary charge supplies the first cost entry, scaled by the view's cost modifier
            // and truncated, so 20 × 0.75 gives 15. iSPCost is set before the weapon check, so it
            // is current even when the result is not eligible.
            xTemp.AdjustBaseCosts(xView);
            this.iSPCost = (int)(xTemp.liSPCosts[0] * xTemp.GetCostMod(xView));

            // Smash cannot charge without tw's equipped.
            if (xView.xEquipment.xBufferWeapon == null || 
                xView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.TwoHanded)
            {
                return ISpellActivation.PrereqConditionsMet.NotEligible_NeedTwoHand;
            }

            if (xView.xEntity.xBaseStats.iEP < iSPCost)
            {
                return ISpellActivation.PrereqConditionsMet.NotEnoughMana;
            }

            return ISpellActivation.PrereqConditionsMet.Eligible;
        }

        public override PrereqConditionsMet TryActivate()
        {
            // Unlike the prerequisite check, activation also fails when two-handed use is disabled
            // on the entity.
            if (xOwnerView.xEquipment.xBufferWeapon == null || xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.TwoHanded || 
                xOwnerView.xEntity.bTwoHandDisabled)
            {
                return ISpellActivation.PrereqConditionsMet.NotEligible_NeedTwoHand;
            }

            return base.TryActivate();
        }

        public override void SuccessfulActivation()
        {
            // Level 1 type.
            byte iLevel = 1;

            int iSmashLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Skill_TwoHanded_Smash);

            // Maximum charge level by skill level: below 5 gives 2, 5 to 9 gives 3, 10 to 14 gives
            // 4, and 15 or more gives 5. Charging always starts at level 1 at normal speed.
            byte iMaxChargeLevel = 2;
            if (iSmashLevel >= 15)
            {
                iMaxChargeLevel = 5;
            }
            else if (iSmashLevel >= 10)
            {
                iMaxChargeLevel = 4;
            }
            else if (iSmashLevel >= 5)
            {
                iMaxChargeLevel = 3;
            }

            float fChargeSpeedModifier = 1f;

            xOwnerView.xEntity.xCurrentSpellCharge =
                new SmashSpellCharge(iLevel, iMaxChargeLevel, fChargeSpeedModifier, enSwitchToWeapon, enTrueWeapon);

            // The new charge is assigned to the entity before Enter runs.
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }

        public override void AnimationActivationCallback(string leString)
        {
        }
    }
}

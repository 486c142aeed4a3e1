/*
 * Activates the Million Stabs skill for a one-handed weapon, checking the weapon and EP first. It
 * then starts a charge whose maximum level grows with the skill level.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _Skills_StabActivation : ISpellActivation
    {
        public _Skills_StabActivation() : base() { }

        public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            // A temporary charge is built only to read its adjusted level-1 EP cost, scaled by the
            // player's cost modifier, and the result is kept in iSPCost.
            SpellCharge xSpellCharge = new MillionStabsSpellCharge(0, 0, 0, enSwitchToWeapon, enTrueWeapon);
            xSpellCharge.AdjustBaseCosts(xView);
            iSPCost = (int)(xSpellCharge.liSPCosts[0] * xSpellCharge.GetCostMod(xView));
            // The weapon check comes before the EP check, so a player without a one-handed weapon
            // sees that reason even when also short on EP.
            if (xView.xEquipment.xBufferWeapon == null || xView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.OneHanded)
            {
                return PrereqConditionsMet.NotEligible_NeedOneHand;
            }
            if (xView.xEntity.xBaseStats.iEP < iSPCost)
            {
                return PrereqConditionsMet.NotEnoughMana;
            }
            return PrereqConditionsMet.Eligible;
        }

        public override PrereqConditionsMet TryActivate()
        {
            // Rechecks the weapon at activation, because it may have changed since the
            // prerequisites were compared.
            if (xOwnerView.xEquipment.xBufferWeapon == null || xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.OneHanded)
            {
                return PrereqConditionsMet.NotEligible_NeedOneHand;
            }

            return base.TryActivate();
        }

        public override void SuccessfulActivation()
        {
            byte byItemLevel = 1;
            int level = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Skill_OneHanded_MillionStabs);
            byte byMaxChargeLevel = 2;
            // Maximum charge level by skill level: below 5 → 2, 5–9 → 3, 10–14 → 4, 15 or more →
            // 5. For example, skill level 12 allows level 4.
            if (level >= 15)
                byMaxChargeLevel = 5;
            else if (level >= 10)
                byMaxChargeLevel = 4;
            else if (level >= 5)
                byMaxChargeLevel = 3;
            float fChargeSpeedMod = 1f;
            xOwnerView.xEntity.xCurrentSpellCharge = new MillionStabsSpellCharge(byItemLevel, byMaxChargeLevel, fChargeSpeedMod, enSwitchToWeapon, enTrueWeapon);
            // The new charge becomes the entity's current one before Enter, and the charge starts
            // at level 1.
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }

        public override void AnimationActivationCallback(string leString)
        {

        }
    }
}

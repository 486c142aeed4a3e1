/*
 * Checks whether the one-handed Spirit Slash skill can start and then starts its charge.
 * ComparePrerequisites builds a throwaway charge only to get the EP cost after adjustments. It
 * then requires a one-handed weapon and enough EP. TryActivate checks the weapon again before the
 * base activation, and SuccessfulActivation sets the maximum charge level from skill level before
 * entering a new charge.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Skills_SpiritSlashActivation : ISpellActivation
    {
        public _Skills_SpiritSlashActivation()
		{

		}

        public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            // Zero levels and speed are enough, because this charge is only read for its adjusted
            // first-level cost.
            SpellCharge dummy = new SpiritSlashSpellCharge(0, 0, 0.0f, enSwitchToWeapon, enTrueWeapon);
            dummy.AdjustBaseCosts(xView);
            iSPCost = (int)(dummy.liSPCosts[0] * dummy.GetCostMod(xView));

            // The weapon check runs before the mana check, so a player without a one-handed weapon
            // gets NeedOneHand even when EP is also short.
            if (xView.xEquipment.xBufferWeapon == null || xView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.OneHanded)
            {
                return PrereqConditionsMet.NotEligible_NeedOneHand;
            }
            if(xView.xEntity.xBaseStats.iEP < iSPCost)
            {
                return PrereqConditionsMet.NotEnoughMana;
            }

            return PrereqConditionsMet.Eligible;
        }

        public override PrereqConditionsMet TryActivate()
        {
            if ( xOwnerView.xEquipment.xBufferWeapon == null || xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.OneHanded)
            {
                return PrereqConditionsMet.NotEligible_NeedOneHand;
            }
            return base.TryActivate();
        }

        public override void SuccessfulActivation()
        {
            byte byStratLevel = 1;
            byte byMaxLevel = 2;
            // Skill levels 0–4 allow charge level 2, 5–9 allow 3, 10–14 allow 4, and 15 or more
            // allow 5.
            int iSkillLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Skill_OneHanded_SpiritSlash);
            if (iSkillLevel >= 15)
            {
                byMaxLevel = 5;
            }
            else if (iSkillLevel >= 10)
            {
                byMaxLevel = 4;
            }
            else if (iSkillLevel >= 5)
            {
                byMaxLevel = 3;
            }
            float fSpeedMod = 1.0f;
            // Charging starts at level 1. The charge is stored on the entity before Enter runs.
            xOwnerView.xEntity.xCurrentSpellCharge = new SpiritSlashSpellCharge(byStratLevel, byMaxLevel, fSpeedMod, enSwitchToWeapon, enTrueWeapon);
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }

        public override void AnimationActivationCallback(string leString)
        {
            //No ActivationCallback during Activation
        }
    }
}

/*
 * Decides whether the two-handed spin skill may be used and then starts it. ComparePrerequisites
 * builds a throwaway SpinSpellCharge only to work out the SP cost, stores that cost in iSPCost,
 * then checks the buffered weapon and the entity's EP. TryActivate repeats the weapon check, also
 * refusing while two-handing is disabled, before handing over to the base activation flow.
 * SuccessfulActivation picks a loop count from the skill rank and installs a fresh charge on the
 * entity.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class _Skills_SpinActivation : ISpellActivation
    {
        public _Skills_SpinActivation() : base()
        {
        }

        #region ISpellActivation Interface
        public override ISpellActivation.PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            SpellCharge xNewCharge = new SpinSpellCharge(0, 0, 0.0f, base.enSwitchToWeapon, base.enTrueWeapon);

            xNewCharge.AdjustBaseCosts(xView);
            // The cost is the first base cost times the cost modifier, truncated to int; for
            // example 10 times 1.25 gives 12. It is stored before any check, so iSPCost is
            // refreshed even when the result is ineligible.
            iSPCost = (int)((xNewCharge.liSPCosts[0]) * xNewCharge.GetCostMod(xView));

            // The weapon test runs first, so a player without a two-handed weapon gets NeedTwoHand
            // even if EP is also short.
            if (xView.xEquipment.xBufferWeapon == null || xView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.TwoHanded)
            {
                return ISpellActivation.PrereqConditionsMet.NotEligible_NeedTwoHand;
            }
            else if (xView.xEntity.xBaseStats.iEP < iSPCost)
                return ISpellActivation.PrereqConditionsMet.NotEnoughMana;

            return ISpellActivation.PrereqConditionsMet.Eligible;

        }

        public override ISpellActivation.PrereqConditionsMet TryActivate()
        {
            if (xOwnerView.xEquipment.xBufferWeapon == null || xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.TwoHanded || xOwnerView.xEntity.bTwoHandDisabled)
            {
                return ISpellActivation.PrereqConditionsMet.NotEligible_NeedTwoHand;
            }
            return base.TryActivate();
        }

        public override void SuccessfulActivation()
        {   
            byte byANIM_IN = 1;
            int iSkillRank = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Skill_TwoHanded_Spin);
            // Loop count by rank: below 5 gives 2, 5 to 9 gives 3, 10 to 14 gives 4, and 15 or
            // more gives 5; rank 12 yields 4.
            byte bySLASH_LOOP =2;

            if (iSkillRank >= 15)
            {
                bySLASH_LOOP = 5;
            }
            else if (iSkillRank >= 10)
            {
                bySLASH_LOOP = 4;
            }
            else if (iSkillRank >= 5)
            {
                bySLASH_LOOP = 3;
            }
            float fFinalTime = 1.0f;
            xOwnerView.xEntity.xCurrentSpellCharge = new SpinSpellCharge(byANIM_IN, bySLASH_LOOP, fFinalTime, base.enSwitchToWeapon, base.enTrueWeapon);
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }

        public override void AnimationActivationCallback(String leString)
        {
        }
        #endregion
    }
}

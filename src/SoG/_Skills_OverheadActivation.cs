/*
 * Activates the overhead skill, which needs a two-handed weapon. ComparePrerequisites works out
 * the SP cost and reports whether the player is eligible. TryActivate checks the weapon and the
 * entity's two-hand flag before handing off to the base class. SuccessfulActivation puts an
 * OverheadSpellCharge on the entity, with a repetition count set by skill level, and enters it.
 */
namespace SoG
{
    /// <summary>
    /// prereqs: needs to be 2h equipped.
    /// </summary>
    public class _Skills_OverheadActivation : ISpellActivation
    {
        public _Skills_OverheadActivation()
        {
            this.iCancelTier = 0;
        }
       
        /// <summary>
        /// Builds a throwaway charge only to get its adjusted cost. iSPCost is stored before the
        /// checks, so it is updated even when the result is not Eligible. The cast truncates: a
        /// base cost of 10 with a modifier of 0.75 gives 7.5, stored as 7, and then compared with
        /// iEP.
        /// </summary>
        public override ISpellActivation.PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            SpellCharge xCharge = new OverheadSpellCharge(0, 0, 0f, this.enSwitchToWeapon, this.enTrueWeapon);
            xCharge.AdjustBaseCosts(xView);
            this.iSPCost = (int)(xCharge.liSPCosts[0] * xCharge.GetCostMod(xView) );

            if (xView.xEquipment.xBufferWeapon == null || xView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.TwoHanded)
            {
                return PrereqConditionsMet.NotEligible_NeedTwoHand;
            }
            else if (xView.xEntity.xBaseStats.iEP < this.iSPCost)
            {
                return PrereqConditionsMet.NotEnoughMana;
            }

            return PrereqConditionsMet.Eligible;
        }
        public override PrereqConditionsMet TryActivate()
        {
            if (this.xOwnerView.xEquipment.xBufferWeapon != null 
                && this.xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.TwoHanded)
            {
                ItemCodex.ItemTypes enLast2H = this.xOwnerView.xEquipment.enLastTwoHand;
            }
            // Unlike ComparePrerequisites, this also refuses when bTwoHandDisabled is set, and it
            // does no SP check of its own here.
            if (this.xOwnerView.xEquipment.xBufferWeapon == null || 
                this.xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.TwoHanded
                || this.xOwnerView.xEntity.bTwoHandDisabled)
            {
                return PrereqConditionsMet.NotEligible_NeedTwoHand;
            }
            return base.TryActivate();
        }
        public override void SuccessfulActivation()
        {
            // Range and magnitude are fixed; only the repetition count grows with skill level:
            // levels below 5 give 2, 5–9 give 3, 10–14 give 4, and 15 or more give 5, so level 12
            // gives 4.
            byte byRange = 1;
            int iSkillLevel = this.xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Skill_TwoHanded_Overhead);
            byte byRep = 2;
            if (iSkillLevel >= 15)
                byRep = 5;
            else if (iSkillLevel >= 10)
                byRep = 4;
            else if (iSkillLevel >= 5)
                byRep = 3;
            float fMagnitude = 1f;
            Program.GetTheGame();
            // The charge is stored on the entity first and then entered with the owner view, using
            // the same switch and true weapon types that ComparePrerequisites costed.
            this.xOwnerView.xEntity.xCurrentSpellCharge = new OverheadSpellCharge(byRange, byRep, fMagnitude, this.enSwitchToWeapon, this.enTrueWeapon);
            this.xOwnerView.xEntity.xCurrentSpellCharge.Enter(this.xOwnerView);
        }

        public override void AnimationActivationCallback(string leString)
        {
        }
    }
}

/*
 * Checks and starts the two-handed throw skill. ComparePrerequisites builds a temporary
 * ThrowSpellCharge only to read its adjusted first cost, then checks for a two-handed weapon and
 * enough EP. TryActivate checks the weapon again, plus bTwoHandDisabled, before deferring to the
 * base. SuccessfulActivation creates the real charge, with its maximum range taken from skill
 * level, and enters it.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class _Spells_ThrowActivation : ISpellActivation
    {
        public _Spells_ThrowActivation():base()
        {

        }

        public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            SpellCharge xSpell = new ThrowSpellCharge(0, 0, 0f, enSwitchToWeapon, enTrueWeapon);//Lazy
            xSpell.AdjustBaseCosts(xView);
            // The cast to int truncates: a base cost of 10 with a modifier of 1.25 gives 12.
            iSPCost = (int)(xSpell.liSPCosts[0] * xSpell.GetCostMod(xView));

            // The weapon check comes before the EP check, so a player lacking both is told about
            // the weapon.
            if (xView.xEquipment.xBufferWeapon == null || xView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.TwoHanded)
            {
                return PrereqConditionsMet.NotEligible_NeedTwoHand;
            }

            if (xView.xEntity.xBaseStats.iEP < iSPCost)
            {
                return PrereqConditionsMet.NotEnoughMana;
            }

            return PrereqConditionsMet.Eligible;
        }

        public override PrereqConditionsMet TryActivate()
        {
            // Unlike ComparePrerequisites, this also refuses when the entity has two-handers
            // disabled.
            if (xOwnerView.xEquipment.xBufferWeapon == null || xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.TwoHanded || xOwnerView.xEntity.bTwoHandDisabled)
            {
                return PrereqConditionsMet.NotEligible_NeedTwoHand;
            }

            return base.TryActivate();
        }

        public override void SuccessfulActivation()
        {
            byte iStartRange = 1;
            int iSkillLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Skill_TwoHanded_Throw);
            byte iMaxRange = 2;
            // Skill levels 0 to 4 give a maximum range of 2, 5 to 9 give 3, 10 to 14 give 4 and 15
            // or more give 5. The range always starts at 1.
            if (iSkillLevel >= 15) { iMaxRange = 5; }
            else if (iSkillLevel >= 10) { iMaxRange = 4; }
            else if (iSkillLevel >= 5) { iMaxRange = 3; }

            float fChargeSpeedMod = 1f;

            Game1 xGame = Program.GetTheGame();

            xOwnerView.xEntity.xCurrentSpellCharge = new ThrowSpellCharge(iStartRange, iMaxRange, fChargeSpeedMod, enSwitchToWeapon, enTrueWeapon);
            // The new charge replaces the entity's current one and starts through Enter.
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }


        public override void AnimationActivationCallback(string leString)
        {
            Game1 xGame = Program.GetTheGame();
        }


    }
}

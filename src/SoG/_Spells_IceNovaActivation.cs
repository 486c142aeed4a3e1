/*
 * Checks and starts the Ice Nova cast. ComparePrerequisites prices the spell from a throwaway
 * charge and stores that price in iSPCost before comparing it with EP. SuccessfulActivation turns
 * the caster's Ice Nova skill level into a charge level and installs a new charge on the entity.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Spells_IceNovaActivation : ISpellActivation
    {
        public _Spells_IceNovaActivation() { }

        public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            SpellCharge xCharge = new IceNovaSpellCharge(0, 0, 0);
            xCharge.AdjustBaseCosts(xView);
            // The product is truncated toward zero: a first cost of 20 with a modifier of 0.85
            // gives 17.
            iSPCost = (int)(xCharge.liSPCosts[0] * xCharge.GetCostMod(xView));
            if (xView.xEntity.xBaseStats.iEP < iSPCost)
                return PrereqConditionsMet.NotEnoughMana;
            
            return PrereqConditionsMet.Eligible;
        }

        public override void SuccessfulActivation()
        {            
            byte SpecialID = 1; // Special charge
            int skillLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Ice_IceNova);

            // A skill level below 5 keeps 2, 5 to 9 gives 3, 10 to 14 gives 4, and 15 or more
            // gives 5, so level 12 lands on 4.
            byte chargeLevel = 2;
            if (skillLevel >= 15)
                chargeLevel = 5;
            else if (skillLevel >= 10)
                chargeLevel = 4;
            else if (skillLevel >= 5)
                chargeLevel = 3;
 

            float speedFactor = 1;

            xOwnerView.xEntity.xCurrentSpellCharge = new IceNovaSpellCharge(SpecialID, chargeLevel, speedFactor);
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);            
        }

        public override void AnimationActivationCallback(string leString)
        {
        }
    }
}

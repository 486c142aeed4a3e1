/*
 * Checks whether the caster has enough EP for the plant summon and, if so, starts a plant spell
 * charge whose highest reachable level grows with the summon-plant skill. ComparePrerequisites
 * builds a throwaway zero-level charge only to compute the cost and stores it in iSPCost.
 * SuccessfulActivation then installs a fresh charge on the owner entity and enters it.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Spells_PlantActivation : ISpellActivation
    {
        public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            SpellCharge xCharge = new PlantSpellCharge(0, 0, 0f);
            xCharge.AdjustBaseCosts(xView);
            // The cost is the charge's first base cost scaled by the view's cost modifier,
            // truncated toward zero; for example, a base of 20 and a modifier of 0.85 give 17.
            iSPCost = (int)(xCharge.liSPCosts[0] * xCharge.GetCostMod(xView));

            #region Eligible?
            if (xView.xEntity.xBaseStats.iEP < iSPCost)
            {
                bool bCost = false;
                if (!bCost)
                    return PrereqConditionsMet.NotEnoughMana;
            }
            #endregion

            return PrereqConditionsMet.Eligible;
        }

        public override void SuccessfulActivation()
        {
            byte byChargeLevel = 1;
            int iSpellLvl = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Earth_SummonPlant);
            byte byMaxLevel = 2;
            // Thresholds are tested from the top down, so the first match wins: skill below 5 caps
            // the charge at 2, 5–9 at 3, 10–14 at 4, and 15 or more at 5.
            if (iSpellLvl >= 15) byMaxLevel = 5;
            else if (iSpellLvl >= 10) byMaxLevel = 4;
            else if (iSpellLvl >= 5) byMaxLevel = 3;

            float fChargeSpeed = 1.0f;
            Program.GetTheGame();

            // The charge is assigned to the entity before Enter runs, so the entity already holds
            // it during Enter.
            xOwnerView.xEntity.xCurrentSpellCharge = new PlantSpellCharge(byChargeLevel, byMaxLevel, fChargeSpeed);
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }

        public override void AnimationActivationCallback(string leString)
        {

        }
    }
}

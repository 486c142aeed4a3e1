/*
 * Checks whether a player has enough mana for the heal or protect spell, then starts that spell's
 * charge on a successful cast. Both classes work the same way. The check prices a throwaway charge
 * built with zero arguments and stores the price in iSPCost. The cast reads the player's skill
 * level to choose the charge's top level and enters the new charge on the owner.
 */
namespace SoG
{
    /// <summary>
    /// Heal spell activation: priced from a throwaway charge and gated on mana; a cast enters a
    /// heal charge whose top charge level rises with the skill level.
    /// </summary>
    public class _Spells_HealActivation : ISpellActivation
    {
        public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            SpellCharge xCharge = new HealSpellCharge(0, 0, 0f);
            xCharge.AdjustBaseCosts(xView);
            // The base cost is scaled by the cost modifier and truncated. For example, 20 × 0.75
            // gives 15, and 20 × 0.7 gives 14.
            iSPCost = (int)(xCharge.liSPCosts[0] * xCharge.GetCostMod(xView));
            // Mana exactly equal to the cost is enough to cast.
            if (xView.xEntity.xBaseStats.iEP < iSPCost)
                return PrereqConditionsMet.NotEnoughMana;
            return PrereqConditionsMet.Eligible;
        }

        public override void SuccessfulActivation()
        {
            int iSpellLvl = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Light_Heal);
            // The top level depends on skill: 0–4 gives 2, 5–9 gives 3, 10–14 gives 4, and 15 or
            // more gives 5. For example, skill 12 gives 4.
            byte byMaxLevel = 2;
            if (iSpellLvl >= 15) byMaxLevel = 5;
            else if (iSpellLvl >= 10) byMaxLevel = 4;
            else if (iSpellLvl >= 5) byMaxLevel = 3;
            xOwnerView.xEntity.xCurrentSpellCharge = new HealSpellCharge(1, byMaxLevel, 1f);
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }
    }

    /// <summary>
    /// Protect spell activation, built the same way as the heal activation.
    /// </summary>
    public class _Spells_ProtectionActivation : ISpellActivation
    {
        public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            SpellCharge xCharge = new ProtectSpellCharge(0, 0, 0f);
            xCharge.AdjustBaseCosts(xView);
            // This is priced the same way as heal, but from a protect charge.
            iSPCost = (int)(xCharge.liSPCosts[0] * xCharge.GetCostMod(xView));
            if (xView.xEntity.xBaseStats.iEP < iSPCost)
                return PrereqConditionsMet.NotEnoughMana;
            return PrereqConditionsMet.Eligible;
        }

        public override void SuccessfulActivation()
        {
            int iSpellLvl = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Light_Protect);
            byte byMaxLevel = 2;
            // These are the same skill thresholds as heal, read from the protect skill.
            if (iSpellLvl >= 15) byMaxLevel = 5;
            else if (iSpellLvl >= 10) byMaxLevel = 4;
            else if (iSpellLvl >= 5) byMaxLevel = 3;
            xOwnerView.xEntity.xCurrentSpellCharge = new ProtectSpellCharge(1, byMaxLevel, 1f);
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }
    }
}

/*
 * Checks whether a player may cast Stasis and starts its charge. ComparePrerequisites prices the
 * spell from a throwaway StasisSpellCharge, then reports cooldown before mana shortage.
 * SuccessfulActivation gives the owner a new StasisSpellCharge with power 1, count 1 and modifier
 * 1, then calls Enter on it.
 */
namespace SoG
{
    public class _Spells_StasisActivation : ISpellActivation
    {
        public _Spells_StasisActivation()
        {
            
        }

        public override ISpellActivation.PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            // The cost is the first entry of liSPCosts times the owner's cost modifier, truncated.
            // For example, 20 × 0.9 gives 18, and the result is kept in iSPCost.
            SpellCharge xCharge = new StasisSpellCharge(0, 0, 0);
            xCharge.AdjustBaseCosts(xView);
            this.iSPCost = (int)(xCharge.liSPCosts[0] * xCharge.GetCostMod(xView));

            // Cooldown is checked first, so a spell that is both cooling down and unaffordable
            // reports OnCooldown.
            if (xView.xEntity.deniSpellsOnCooldown.ContainsKey(SpellCodex.SpellTypes._Magic_Support_Stasis))
                return PrereqConditionsMet.OnCooldown;
            else if (xView.xEntity.xBaseStats.iEP < iSPCost)
                return PrereqConditionsMet.NotEnoughMana;
            return PrereqConditionsMet.Eligible;
        }

        public override void SuccessfulActivation()
        {
            byte byPowerLevel = 1;
            byte bySpellLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Support_Stasis);
            byte byIntCount = 1;
            float fFinalMod = 1;

            xOwnerView.xEntity.xCurrentSpellCharge =
                new StasisSpellCharge(byPowerLevel, byIntCount, fFinalMod);
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }

        public override void AnimationActivationCallback(string leString)
        {
        }

    }
}

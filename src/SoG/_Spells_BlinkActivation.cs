/*
 * Decides whether blink can be started and, if so, starts the aiming charge. ComparePrerequisites
 * checks cooldown first and then EP against the current blink cost. SuccessfulActivation installs
 * a BlinkSpellCharge at level 1 with a maximum level of 1, writes the blink cost into its first
 * cost slot and enters it.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Spells_BlinkActivation : ISpellActivation
    {
        public _Spells_BlinkActivation()
            : base()
        {
        }

        public override ISpellActivation.PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            // A throwaway charge is made only so its cost modifier, after AdjustBaseCosts, can be
            // applied to the displayed cost.
            var xGizmos = new BlinkSpellCharge(0, 0, 0);
            xGizmos.AdjustBaseCosts(xView);
            this.iSPCost = (int)((SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BlinkBaseEPCost) - SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BlinkBaseEPCostReductionPerLevel) * xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Support_Blink) + (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BlinkEPIncreasePerCast) * xView.xEntity.iSubsequentBlinkCasts)) * xGizmos.GetCostMod(xView));

            // Cooldown is checked before mana, so a blink on cooldown reports OnCooldown even when
            // EP is short.
            if (xView.xEntity.deniSpellsOnCooldown.ContainsKey(SpellCodex.SpellTypes._Magic_Support_Blink))
            {
                return ISpellActivation.PrereqConditionsMet.OnCooldown;
            }
            if (xView.xEntity.xBaseStats.iEP < this.iSPCost)
            {
                return ISpellActivation.PrereqConditionsMet.NotEnoughMana;
            }

            return ISpellActivation.PrereqConditionsMet.Eligible;
        }

        public override void SuccessfulActivation()
        {
            byte byLevel = 1;
            int iSkillLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Support_Blink);
            byte byMaxLevel = 1;
            float fCostMod = 1f;
            Game1 theGame = Program.GetTheGame();
            var view = xOwnerView;
            xOwnerView.xEntity.xCurrentSpellCharge = new BlinkSpellCharge(byLevel, byMaxLevel, fCostMod);
            // Slot 0 gets the cost without the cost modifier. BlinkSpellCharge treats zero in that
            // slot as a free blink, so this must be set before Enter.
            xOwnerView.xEntity.xCurrentSpellCharge.liSPCosts[0] = (int)(SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BlinkBaseEPCost) - SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BlinkBaseEPCostReductionPerLevel) * view.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Support_Blink) + (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BlinkEPIncreasePerCast) * view.xEntity.iSubsequentBlinkCasts));
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }

        public override void AnimationActivationCallback(string leString)
        {
            NetworkHelperInterface.NetworkRole enRole = Program.GetTheGame().xNetworkInfo.enCurrentRole;
        }
    }
}

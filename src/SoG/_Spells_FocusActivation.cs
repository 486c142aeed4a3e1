/*
 * Activation for the Focus support spell. The prerequisite check builds a temporary
 * FocusSpellCharge to price the spell in SP and compares that against the entity's EP. A
 * successful activation installs a new FocusSpellCharge on the owner's entity and enters it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class _Spells_FocusActivation : ISpellActivation
    {
        public _Spells_FocusActivation() : base()
        {
        }

        public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            // The temporary charge exists only to compute the cost; it is adjusted to the viewer's
            // base costs before being read.
            SpellCharge xTempSpellCharge = new FocusSpellCharge(0,0,0);
            xTempSpellCharge.AdjustBaseCosts(xView);
            // The cost is the first base SP cost times the cost modifier, truncated by the int
            // cast. For example, 25 × 0.9 = 22.5 becomes 22.
            iSPCost = (int)(((FocusSpellCharge)xTempSpellCharge).liSPCosts[0] * xTempSpellCharge.GetCostMod(xView));
            
            // EP equal to the cost counts as enough.
            if (xView.xEntity.xBaseStats.iEP < iSPCost)
                return PrereqConditionsMet.NotEnoughMana;
            
            return PrereqConditionsMet.Eligible;
    	}

        public override void SuccessfulActivation()
        {         
            byte iAverageLevel = 1;
            xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Support_Focus);
            byte iPoorLevel = 1;
            float fTimeMod = 1f;
            Program.GetTheGame();
            
            // The new charge replaces the entity's current spell charge and is entered with the
            // owner view.
            xOwnerView.xEntity.xCurrentSpellCharge = new FocusSpellCharge(iAverageLevel, iPoorLevel, fTimeMod);
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }

        public override void AnimationActivationCallback(string leString)
        {
            switch (Program.GetTheGame().xNetworkInfo.enCurrentRole)
            {
                case NetworkHelperInterface.NetworkRole.Server:
                case NetworkHelperInterface.NetworkRole.LocalOnly:
                    return;
                case NetworkHelperInterface.NetworkRole.Client:
                    break;
            }
        }
    }
}

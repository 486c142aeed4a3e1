/*
 * Checks whether the owning player may cast the death-mark support spell and, once the cast goes
 * ahead, gives that player's entity a new death-mark charge. ComparePrerequisites builds a
 * throwaway charge only to work out the spell-point cost, stores it in iSPCost, and then reports
 * cooldown before mana. SuccessfulActivation replaces the entity's current spell charge and calls
 * Enter on it.
 */
using System.Windows.Forms;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace SoG
{
    public class _Spells_DeathMarkActivation : ISpellActivation
    {
        public _Spells_DeathMarkActivation()
        {
        }
        public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            // This charge is never installed; it exists only so its adjusted base cost and cost
            // modifier can be read.
            SpellCharge xDeathMarkCharge = new DeathMarkSpellCharge(0,0,0);
            xDeathMarkCharge.AdjustBaseCosts(xView);
            // The cost is the first base cost times the modifier, truncated toward zero: a base of
            // 30 with a modifier of 0.85 gives 25.5, stored as 25.
            iSPCost = (int)(xDeathMarkCharge.liSPCosts[0] * xDeathMarkCharge.GetCostMod(xView));
            // Cooldown is checked first, so a spell that is both on cooldown and unaffordable
            // reports OnCooldown.
            if (xView.xEntity.deniSpellsOnCooldown.ContainsKey(SpellCodex.SpellTypes._Magic_Support_DeathMark))
            {
                return PrereqConditionsMet.OnCooldown;
            }
            // EP equal to the cost passes.
            if (xView.xEntity.xBaseStats.iEP < iSPCost)
            {
                return PrereqConditionsMet.NotEnoughMana;            
            }
            return PrereqConditionsMet.Eligible;
        }
        public override void SuccessfulActivation()
        {
            byte byEPCostReduction = 1;
            float fSkillLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Support_DeathMark);
            byte byImpactsAddStack = 1;
            float fBonusDamageRatio = 1f;

            Game1 program = Program.GetTheGame();
            PlayerView xView = xOwnerView;
            xView.xEntity.xCurrentSpellCharge = new DeathMarkSpellCharge(byEPCostReduction, byImpactsAddStack, fBonusDamageRatio);
            xView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }
        public override void AnimationActivationCallback(string leString)
        {
            NetworkHelperInterface.NetworkRole enNetworkRole = Program.GetTheGame().xNetworkInfo.enCurrentRole;
        }
    }
}

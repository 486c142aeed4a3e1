/*
 * Prices a defense buff cast and then starts its charge on the caster. ComparePrerequisites stores
 * the adjusted cost in iSPCost before comparing it with the caster's mana, and
 * SuccessfulActivation creates the real charge and enters it on the owner's entity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    /// <summary>
    /// Defense buff spell: checks mana, then always casts with one target, count 1 and power 1.
    /// </summary>
    public class _Spells_BuffDEFActivation : ISpellActivation
    {
        public _Spells_BuffDEFActivation()
            : base()
        {

        }

        public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            // This zero-valued charge is never entered; it only lets AdjustBaseCosts and
            // GetCostMod report this caster's cost.
            SpellCharge xCharge = new BuffDEFSpellCharge(0, 0, 0.0f);
            // For example, a base cost of 10 with a modifier of 0.75 gives 7.5, stored as 7, so a
            // caster with 7 mana is eligible.
            xCharge.AdjustBaseCosts(xView);
            // The cost modifier result is truncated toward zero.
            iSPCost = (int)(xCharge.liSPCosts[0] * xCharge.GetCostMod(xView));


            // Equal mana is enough; only strictly less fails.
            if (xView.xEntity.xBaseStats.iEP < iSPCost)
            {
                return PrereqConditionsMet.NotEnoughMana;
            }
            return PrereqConditionsMet.Eligible;
        }

        public override void SuccessfulActivation()
        {
            byte iTargets = 1;
            int iSkillLevel;
            byte iCounter;
            float fPower = 1.0f;
            iSkillLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Support_BuffDEF);
            
            iCounter = 1;
            
            Program.GetTheGame();

            

            // Assigning overwrites whatever charge the entity held before, and Enter then runs on
            // the newly stored charge with the owner view.
            this.xOwnerView.xEntity.xCurrentSpellCharge = new BuffDEFSpellCharge(iTargets, iCounter, fPower);
            this.xOwnerView.xEntity.xCurrentSpellCharge.Enter(this.xOwnerView);
        }

        public override void AnimationActivationCallback(string leString)
        {
            NetworkHelperInterface.NetworkRole leRole = Program.GetTheGame().xNetworkInfo.enCurrentRole;

            
        }
    }
}

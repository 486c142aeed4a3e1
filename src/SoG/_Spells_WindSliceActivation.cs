/*
 * Checks whether the player can afford Wind Slice and, if so, starts its charge at level 1 with a
 * maximum level set by the skill level.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Spells_WindSliceActivation : ISpellActivation
    {
        public _Spells_WindSliceActivation() {}

        public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            // A temporary charge is built only to read the level-1 cost after AdjustBaseCosts and
            // the cost modifier, for example 20 × 0.5 giving 10.
            SpellCharge xCharge = new WindSliceSpellCharge(0, 0, 0);
            xCharge.AdjustBaseCosts(xView);
            iSPCost = (int)(xCharge.liSPCosts[0] * xCharge.GetCostMod(xView));

            if(xView.xEntity.xBaseStats.iEP < iSPCost)
                return PrereqConditionsMet.NotEnoughMana;

            return PrereqConditionsMet.Eligible;
        }

        public override void SuccessfulActivation()
        { 
            byte byBaseLevel = 1;
            int iSkillLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Wind_WindSlice);
            byte byMaxLevel = 2;
            // Skill 15 or more allows level 5, 10–14 allows 4, 5–9 allows 3, and below 5 allows 2.
            if(iSkillLevel >= 15) byMaxLevel = 5;
            else if(iSkillLevel >= 10) byMaxLevel = 4;
            else if(iSkillLevel >= 5) byMaxLevel = 3;
            float fSpeed = 1f;

            Game1 xGame = Program.GetTheGame();

            xOwnerView.xEntity.xCurrentSpellCharge = new WindSliceSpellCharge(byBaseLevel, byMaxLevel, fSpeed);
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }

        public override void AnimationActivationCallback(string leString)
        { 
        
        }
    }
}

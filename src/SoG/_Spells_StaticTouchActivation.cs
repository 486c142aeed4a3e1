/*
 * Checks whether a player has enough EP to cast Static Touch and, on success, gives their entity a
 * new StaticTouchSpellCharge scaled by skill level and enters it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class _Spells_StaticTouchActivation : ISpellActivation
    {
        public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            // An empty charge is built only to work out the cost: the first SP cost times the
            // player's cost modifier, truncated, so 20 × 0.85 gives 17.
            SpellCharge xCharge = new StaticTouchSpellCharge(0, 0, 0.0f);
            xCharge.AdjustBaseCosts(xView);
            iSPCost = (int)(xCharge.liSPCosts[0]*xCharge.GetCostMod(xView));


            // The cost is checked against the entity's iEP.
            if (xView.xEntity.xBaseStats.iEP < iSPCost)
            {
                return PrereqConditionsMet.NotEnoughMana;
            }
            else
            {
                return PrereqConditionsMet.Eligible;
            }
        }

        public override void SuccessfulActivation()
        {
            byte byProjectiles = 1;
            int iSkillLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Wind_StaticTouch);
            byte byStaticTime = 2;
            float fStaticPower;


            // Static time is 2 below level 5, 3 for 5–9, 4 for 10–14 and 5 from 15 up.
            if (iSkillLevel >= 15)
            {
                byStaticTime = 5;
            }
            else if (iSkillLevel >= 10)
            {
                byStaticTime = 4;
            }
            else if (iSkillLevel >= 5)
            {
                byStaticTime = 3;
            }

            fStaticPower = 1.0f;

            Program.GetTheGame();

            

            this.xOwnerView.xEntity.xCurrentSpellCharge = new StaticTouchSpellCharge(byProjectiles, byStaticTime, fStaticPower);
            // Enter is called only after the new charge is stored on the entity.
            this.xOwnerView.xEntity.xCurrentSpellCharge.Enter(this.xOwnerView);
        }

        public override void AnimationActivationCallback(string leString)
        {
            NetworkHelperInterface.NetworkRole leRole = Program.GetTheGame().xNetworkInfo.enCurrentRole;

            
        }
    }
}

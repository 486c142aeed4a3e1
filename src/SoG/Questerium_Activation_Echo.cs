/*
 * Checks whether a player can afford the attack buff spell and, once activation succeeds, puts a
 * new buff charge on the player's entity. ComparePrerequisites prices the spell using a temporary
 * charge and stores the price in iSPCost. SuccessfulActivation then builds the real charge with
 * level 1, tier 1 and a one-second charge time, and enters it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Windows.Forms;

namespace SoG
{
    class Test
    {
        public Test()
        {
        }
    }
    public class _Spells_BuffATKActivation : ISpellActivation
    {
        public _Spells_BuffATKActivation()
        {
        }

        #region Basic Spell Adding, Initialization Steps
        public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            SpellCharge scBuff = new BuffATKSpellCharge(0, 0, 0);
            scBuff.AdjustBaseCosts(xView);
            // The cost is the first entry of liSPCosts, multiplied by the view's cost modifier and
            // truncated by the int cast. For example, a base of 10 with a modifier of 0.85 gives
            // 8.
            iSPCost = (int)(scBuff.liSPCosts[0] * scBuff.GetCostMod(xView));

            // The spell is refused only when iEP is below the cost, so having exactly the cost is
            // enough.
            if (xView.xEntity.xBaseStats.iEP < iSPCost)
                return PrereqConditionsMet.NotEnoughMana;

            return PrereqConditionsMet.Eligible;
        }
        public override void SuccessfulActivation()
        {
            #region Get Skill Level
            byte bySkillLevel = 1;
            xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Support_BuffATK);
            #endregion

            #region Calculate Tier
            byte byTier = 1;
            #endregion

            #region Calculate Charge Time
            float fChargeTime = 1f;
            #endregion

            #region Apply And Enter Charge
            var theGame = Program.GetTheGame();
            xOwnerView.xEntity.xCurrentSpellCharge = new BuffATKSpellCharge(bySkillLevel, byTier, fChargeTime);
            // The charge is stored on the entity before Enter runs, so the entity already holds it
            // during entry.
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
            #endregion
        }

        public override void AnimationActivationCallback(string leString)
        {
            var theGame = Program.GetTheGame();
            NetworkHelperInterface.NetworkRole enRole = theGame.xNetworkInfo.enCurrentRole;

        }
        #endregion
    }
}

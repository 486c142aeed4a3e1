/*
 * Two spell activations, for Earth Spike and Meteor, share one pattern. ComparePrerequisites
 * prices a cast from a throwaway zero-valued charge and checks the price against the player's EP.
 * SuccessfulActivation builds the real charge from the caster's skill level, installs it as the
 * entity's current spell charge and calls Enter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.InteropServices;

namespace SoG
{
    /// <summary>
    /// A SpellCharge for the Earth Spike spell.
    /// </summary>
    public class _Spells_EarthSpikeActivation : ISpellActivation
    {
        public _Spells_EarthSpikeActivation()
        {
        }


        /// <summary>
        /// The cost is the first liSPCosts entry after AdjustBaseCosts, times GetCostMod, truncated
        /// to int and kept in iSPCost. For example, a base of 20 with a modifier of 0.75 gives 15;
        /// casting is refused only when iEP is below that.
        /// </summary>
        public override ISpellActivation.PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            SpellCharge xSpell = new EarthSpikeSpellCharge(0, 0, 0);
            xSpell.AdjustBaseCosts(xView);
            this.iSPCost = (int)(xSpell.liSPCosts[0] * xSpell.GetCostMod(xView));
            if (xView.xEntity.xBaseStats.iEP < this.iSPCost)
            {
                return ISpellActivation.PrereqConditionsMet.NotEnoughMana;
            }
            return ISpellActivation.PrereqConditionsMet.Eligible;
        }

        public override void SuccessfulActivation()
        {
            byte shTiers = 1;
            // Skill level sets byTotalPoints: below 5 gives 2, 5 to 9 gives 3, 10 to 14 gives 4,
            // and 15 or more gives 5. The tier count and SP modifier stay at 1.
            int iLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Earth_EarthSpike);
            byte byTotalPoints = 2;
            if (iLevel >= 15)
            {
                byTotalPoints = 5;
            }
            else if (iLevel >= 10)
            {
                byTotalPoints = 4;
            }
            else if (iLevel >= 5)
            {
                byTotalPoints = 3;
            }
            float fSPMod = 1f;
            Game game = Program.GetTheGame();
            // The new charge replaces whatever xCurrentSpellCharge held, and Enter runs only after
            // the assignment, with the owning view.
            xOwnerView.xEntity.xCurrentSpellCharge = new EarthSpikeSpellCharge(shTiers, byTotalPoints, fSPMod);
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }

        public override void AnimationActivationCallback(string leString)
        {
            Game1 xGame = Program.GetTheGame();
            _ = xGame.xNetworkInfo.enCurrentRole;
        }
    }

    /// <summary>
    /// A SpellCharge for the Meteor spell.
    /// </summary>
    public class _Spells_MeteorActivation : ISpellActivation
    {
        public _Spells_MeteorActivation()
        {
        }


        /// <summary>
        /// Same cost test as Earth Spike, priced from a zero-valued MeteorSpellCharge.
        /// </summary>
        public override ISpellActivation.PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            SpellCharge xSpell = new MeteorSpellCharge(0, 0, 0);
            xSpell.AdjustBaseCosts(xView);
            this.iSPCost = (int)(xSpell.liSPCosts[0] * xSpell.GetCostMod(xView));
            if (xView.xEntity.xBaseStats.iEP < this.iSPCost)
            {
                return ISpellActivation.PrereqConditionsMet.NotEnoughMana;
            }
            return ISpellActivation.PrereqConditionsMet.Eligible;
        }

        public override void SuccessfulActivation()
        {
            byte shTiers = 1;
            // Same level thresholds, read from the meteor skill: level 12, for instance, gives 4
            // points.
            int iLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Fire_Meteor);
            byte byTotalPoints = 2;
            if (iLevel >= 15)
            {
                byTotalPoints = 5;
            }
            else if (iLevel >= 10)
            {
                byTotalPoints = 4;
            }
            else if (iLevel >= 5)
            {
                byTotalPoints = 3;
            }
            float fSPMod = 1f;
            Game game = Program.GetTheGame();
            xOwnerView.xEntity.xCurrentSpellCharge = new MeteorSpellCharge(shTiers, byTotalPoints, fSPMod);
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }

        public override void AnimationActivationCallback(string leString)
        {
            Game1 xGame = Program.GetTheGame();
            _ = xGame.xNetworkInfo.enCurrentRole;
        }
    }
}

/*
 * Decides whether the ice spike spell can be cast, and starts its charge when it is. The
 * eligibility check prices the spell through a throwaway charge and compares the cost with the
 * caster's EP. Successful activation chooses how many rows the charge gets from the caster's skill
 * level and hands the new charge to the caster.
 */
using System.Windows;
using System.Windows.Media.Animation;

using System.IO.Compression;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Xact;
using Microsoft.Xna.Framework.Media;


namespace SoG
{
    public class _Spells_IceSpikeActivation : ISpellActivation
    {
        public _Spells_IceSpikeActivation()
        {
        }

                                                                                                                     
        #region Castability
        /// <summary>
        /// Checks whether the parent spell can be activated based on its prerequisites
        /// </summary>
        /// <param name="xView"> The character trying to cast the spell</param>
        /// <returns> The result of comparing the character's stats to the prerequisites, see PrereqConditionsMet </returns>
        public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            // The dummy charge exists only to run the same cost calculation as a real cast, so the
            // constructor arguments do not affect the price.
            SpellCharge xTestDummy = new IceSpikesSpellCharge(0, 0, 0);
            xTestDummy.AdjustBaseCosts(xView);
            //Test if we have enough EP to cast the spell
            this.iSPCost = (int)((xTestDummy.liSPCosts[0]) * xTestDummy.GetCostMod(xView));
            if (xView.xEntity.xBaseStats.iEP < this.iSPCost)
            {
                return PrereqConditionsMet.NotEnoughMana;
            }
            return PrereqConditionsMet.Eligible;
            
        } 
        #endregion

        public override void SuccessfulActivation()
        {
            byte byOriginalSpellLevel = 1;
            int iCurrentSLevel = this.xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Ice_IceSpikes);

            // Row count by skill level: 0 to 4 gives 2, 5 to 9 gives 3, 10 to 14 gives 4, and 15
            // or more gives 5. For example, level 12 gives 4 rows.
            byte byRows = 2;
            if (iCurrentSLevel >= 15)
            {
                byRows = 5;
            }
            else if (iCurrentSLevel >= 10)
            {
                byRows = 4;
            }
            else if (iCurrentSLevel >= 5)
            {
                byRows = 3;
            }

            float fExistTime = 1;
            Game1 game = Program.GetTheGame();
            // The new charge replaces the caster's current one and is entered with the owner's
            // view, which starts it.
            this.xOwnerView.xEntity.xCurrentSpellCharge = new IceSpikesSpellCharge(byOriginalSpellLevel, byRows, fExistTime);
            this.xOwnerView.xEntity.xCurrentSpellCharge.Enter(this.xOwnerView);
        }


        #region Animation Callback
        public override void AnimationActivationCallback(string leString)
        {
            Game1 game = Program.GetTheGame();
            
            switch (game.xNetworkInfo.enCurrentRole)
            {
                
            }
        }
        #endregion
    }
}

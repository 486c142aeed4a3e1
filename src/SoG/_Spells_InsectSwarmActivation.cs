/*
 * Checks whether a player can afford the insect swarm and starts its charge. Unlike the cloud
 * activation, it looks for no active instance, so a shortfall in EP always returns NotEnoughMana.
 */
namespace SoG
{
    public class _Spells_InsectSwarmActivation : ISpellActivation
    {
        public _Spells_InsectSwarmActivation() : base()
        {

        }

        public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            // A throwaway charge supplies the adjusted first-level cost: liSPCosts[0] times
            // GetCostMod.
            SpellCharge xCharge = new InsectSwarmSpellCharge(0, 0, 0.0f);
            xCharge.AdjustBaseCosts(xView);
            iSPCost = (int)(xCharge.liSPCosts[0] * xCharge.GetCostMod(xView));

            if (xView.xEntity.xBaseStats.iEP < iSPCost)
            {
                bool isstillsomesummoned = false;

                if (!isstillsomesummoned)
                {
                    return PrereqConditionsMet.NotEnoughMana;
                }
            }

            return PrereqConditionsMet.Eligible;
        }

        public override void SuccessfulActivation()
        {
            byte iStartLevel = 1;
            int skillLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Earth_InsectSwarm);
            byte maxChargeLevel = 2;
            // Same skill tiers as the cloud: below 5 caps charging at 2, and 15 or more at 5.
            if (skillLevel >= 15)
            {
                maxChargeLevel = 5;
            }
            else if (skillLevel >= 10)
            {
                maxChargeLevel = 4;
            }
            else if (skillLevel >= 5)
            {
                maxChargeLevel = 3;
            }


            float fChargeSpeedModifier = 1.0f;
            Game1 game = Program.GetTheGame();
            // Every successful activation replaces the owner's current charge with a new one
            // starting at level 1.
            xOwnerView.xEntity.xCurrentSpellCharge = new InsectSwarmSpellCharge(iStartLevel, maxChargeLevel, fChargeSpeedModifier);
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }

        public override void AnimationActivationCallback(string leString)
        {

        }
    }
}

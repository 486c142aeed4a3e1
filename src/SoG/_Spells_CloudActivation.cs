/*
 * Decides whether a player may activate the cloud summon, then starts a charge or dismisses the
 * existing cloud. ComparePrerequisites prices the spell with a throwaway charge. It still allows
 * activation without enough EP when the player already owns a cloud, because SuccessfulActivation
 * then dismisses that cloud instead of charging a new one.
 */
namespace SoG
{
    public class _Spells_CloudActivation : ISpellActivation
    {
        public _Spells_CloudActivation() : base()
        {

        }
        public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            Game1 game = Program.GetTheGame();
            // Built only to read the adjusted first-level cost: liSPCosts[0] scaled by GetCostMod.
            SpellCharge xCharge = new CloudSpellCharge(0, 0, 0.0f);
            xCharge.AdjustBaseCosts(xView);
            iSPCost = (int)(xCharge.liSPCosts[0] * xCharge.GetCostMod(xView));

            if (xView.xEntity.xBaseStats.iEP < iSPCost)
            {
                bool isstillsomesummoned = false;

                //disallow spawning another cloud while muting this ability!
                foreach (ISpellInstance xSI in game.xEntityMaster.dixActiveSpellInstances.Values)
                {
                    // The cast assumes every instance of the cloud type is a
                    // _Spells_CloudInstance.
                    if (xSI.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud &&
                        (xSI as _Spells_CloudInstance).xSpellOwner == xView.xEntity)
                    {
                        isstillsomesummoned = true;
                    }
                }

                if (!isstillsomesummoned)
                {
                    return PrereqConditionsMet.NotEnoughMana;
                }
            }

            return PrereqConditionsMet.Eligible;
        }

        public override void SuccessfulActivation()
        {
            Program.GetTheGame()._Trigger_HandleTriggerEvent(FlagCodex.FlagID.CloudAbilitySwitchOn);
            byte iStartLevel = 1;
            int skillLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Wind_SummonCloud);
            byte maxChargeLevel = 2;
            // Skill level sets the charge cap: below 5 gives 2, 5 to 9 gives 3, 10 to 14 gives 4,
            // and 15 or more gives 5. So skill 12 caps at 4.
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

            foreach (ISpellInstance xSI in game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xSI.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud &&
                    (xSI as _Spells_CloudInstance).xSpellOwner == xOwnerView.xEntity)
                {
                    // A client leaves the existing cloud alone and returns. Other roles kill it
                    // and lift the SP block, and no new charge starts.
                    if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                        return; //stop here!

                    (xSI as _Spells_CloudInstance).Kill();
                    xOwnerView.xEntity.xBaseStats.RemoveSPBlock(SpellCodex.SpellTypes._Magic_Wind_SummonCloud);
                    return;
                }
            }
            // Reached only when the owner has no active cloud.
            xOwnerView.xEntity.xCurrentSpellCharge = new CloudSpellCharge(iStartLevel, maxChargeLevel, fChargeSpeedModifier);
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }

        public override void AnimationActivationCallback(string leString)
        {

        }
    }
}

/*
 * Activates the Frosty Friend summon, or dismisses it when the caster already has one.
 * ComparePrerequisites lets a caster short on EP through if one of their Frosty Friend instances
 * is active, so recasting always works as a desummon. SuccessfulActivation fires the trigger
 * event, then looks for such an instance. If it finds one, clients stop there, while other roles
 * record the pet's HP fraction, desummon it and remove the SP block. Only when none exists does a
 * new charge start.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Spells_FrostyFriendActivation : ISpellActivation
    {
        public _Spells_FrostyFriendActivation()
        {
        }

        public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            // Throwaway charge used only to read the adjusted first-level cost.
            SpellCharge dummy = new FrostyFriendSpellCharge(0, 0, 0.0f);
            dummy.AdjustBaseCosts(xView);
            iSPCost = (int)(dummy.liSPCosts[0] * dummy.GetCostMod(xView));
            if (xView.xEntity.xBaseStats.iEP < iSPCost)
            {
                bool bExisting = false;
                // Scans every active spell instance for a Frosty Friend owned by this caster.
                foreach (ISpellInstance xInstance in Program.GetTheGame().xEntityMaster.dixActiveSpellInstances.Values)
                {
                    if (xInstance.enType == SpellCodex.SpellTypes._Magic_Ice_FrostyFriend && (xInstance as _Spells_FrostyFriendInstance).xSpellOwner == xView.xEntity)
                    {
                        bExisting = true;
                    }
                }
                if (!bExisting)
                {
                    return PrereqConditionsMet.NotEnoughMana;
                }
            }
            return PrereqConditionsMet.Eligible;
        }

        public override void SuccessfulActivation()
        {
            Game1 xRef = Program.GetTheGame();
            // Fires before the desummon check, so both summoning and dismissing trigger it.
            xRef._Trigger_HandleTriggerEvent(FlagCodex.FlagID._Event_Inserted_FrostyFriend);
            byte byStratLevel = 1;
            byte byMaxLevel = 2;
            // Same thresholds as the other charges: 5, 10 and 15 skill levels allow charge levels
            // 3, 4 and 5.
            int iSkillLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Ice_FrostyFriend);
            if (iSkillLevel >= 15)
            {
                byMaxLevel = 5;
            }
            else if (iSkillLevel >= 10)
            {
                byMaxLevel = 4;
            }
            else if (iSkillLevel >= 5)
            {
                byMaxLevel = 3;
            }
            float fSpeedMod = 1.0f;

            //Desummon Check
            foreach (ISpellInstance xInstance in xRef.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xInstance.enType == SpellCodex.SpellTypes._Magic_Ice_FrostyFriend)
                {
                    _Spells_FrostyFriendInstance xInst = xInstance as _Spells_FrostyFriendInstance;
                    if ( xInst.xSpellOwner == xOwnerView.xEntity)
                    {
                        // Clients leave the dismissal to the other side and start no charge.
                        if (xRef.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                        {
                            return;
                        }
                        // The HP fraction is recorded only for a living pet. For example, 30 of
                        // 120 HP registers 0.25.
                        if (xInst.xPet != null && xInst.xPet.xBaseStats.iHP > 0)
                        {
                            float fMaxHealthIndex = xInst.xPet.xBaseStats.iHP / (float)xInst.xPet.xBaseStats.iMaxHP;
                            ISummonInstance.RegisterSummonHP(xOwnerView, SpellCodex.SpellTypes._Magic_Ice_FrostyFriend, fMaxHealthIndex, true);
                            if (xInst.Desummon())
                            {
                                // The SP block is lifted only when Desummon reports success.
                                xOwnerView.xEntity.xBaseStats.RemoveSPBlock(SpellCodex.SpellTypes._Magic_Ice_FrostyFriend);
                            }
                        }
                        // Returns whenever an owned instance exists, even with no living pet, so
                        // no second summon is charged.
                        return;
                    }
                }
            }
            xOwnerView.xEntity.xCurrentSpellCharge = new FrostyFriendSpellCharge(byStratLevel, byMaxLevel, fSpeedMod);
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }

        public override void AnimationActivationCallback(string leString)
        {
            //No ActivationCallback during Activation
        }
    }
}

/*
 * Gates and starts the one-handed shadow clone skill. ComparePrerequisites builds a throwaway
 * ShadowCloneSpellCharge only to price the skill. When EP is short, it still allows activation if
 * the player already has a clone, which lets the clone be dismissed; otherwise it requires a
 * one-handed buffer weapon. SuccessfulActivation toggles: it kills the player's existing clone and
 * removes its SP block, or it starts a new charge whose maximum level comes from the skill level.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Skills_ShadowCloneActivation : ISpellActivation
    {
        public _Skills_ShadowCloneActivation() : base()
        {
        }

        public override ISpellActivation.PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            // This charge is never entered. It only supplies the first SP cost scaled by the
            // player's cost modifier, truncated to int; for example, a cost of 20 with a modifier
            // of 0.9 gives 18.
            SpellCharge xSpell = new ShadowCloneSpellCharge(0, 0, 0, enSwitchToWeapon, enTrueWeapon);
            xSpell.AdjustBaseCosts(xView);
            iSPCost = (int)(xSpell.liSPCosts[0] * xSpell.GetCostMod(xView));

            // With too little EP, the weapon check is skipped. An existing clone alone makes the
            // player eligible, so they can dismiss it.
            if (xView.xEntity.xBaseStats.iEP < iSPCost)
            {
                bool bIsSummoned = false;
                foreach (ISpellInstance xInstance in Program.GetTheGame().xEntityMaster.dixActiveSpellInstances.Values)
                {
                    if (xInstance.enType == SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone)
                    {
                        if ((xInstance as _Skills_ShadowCloneInstance).xPlayer == xView)
                        {
                            bIsSummoned = true;
                        }
                    }
                }
                if (!bIsSummoned)
                {
                    return ISpellActivation.PrereqConditionsMet.NotEnoughMana;
                }
                return ISpellActivation.PrereqConditionsMet.Eligible;
            }
            // With enough EP, eligibility depends only on having a one-handed buffer weapon.
            if (xView.xEquipment.xBufferWeapon == null || xView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.OneHanded)
                return ISpellActivation.PrereqConditionsMet.NotEligible_NeedOneHand;
            return ISpellActivation.PrereqConditionsMet.Eligible;
        }

        public override ISpellActivation.PrereqConditionsMet TryActivate()
        {
            return ComparePrerequisites(xOwnerView);
        }

        public override void SuccessfulActivation()
        {
            Program.GetTheGame()._Trigger_HandleTriggerEvent(FlagCodex.FlagID.UnlockedSkill_ShadowClone);//Just activation! For achievement purposes!

            byte iShadowLevel = 1;

            int iInitialSkillLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone);

            // Skill level below 5 gives 2, 5 to 9 gives 3, 10 to 14 gives 4, and 15 or more gives
            // 5.
            byte iChargeLevel = 2; // The maximum level of charge a user can attain

            if (iInitialSkillLevel >= 15)
                iChargeLevel = 5;
            else if (iInitialSkillLevel >= 10)
                iChargeLevel = 4;
            else if (iInitialSkillLevel >= 5)
                iChargeLevel = 3;

            float fChargeSpeedModifier = 1.0f;

            Game1 xGame = Program.GetTheGame();

            // If the player already has a clone, activation removes it instead of charging a new
            // one. On a client it returns without killing the clone or starting a charge.
            foreach (ISpellInstance xInstance in xGame.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xInstance.enType == SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone)
                {
                    if ((xInstance as _Skills_ShadowCloneInstance).xPlayer == xOwnerView)
                    {
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                        {
                            return;
                        }
                        (xInstance as _Skills_ShadowCloneInstance).Kill();
                        xOwnerView.xEntity.xBaseStats.RemoveSPBlock(SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone);
                        return;
                    }
                }
            }
            // The new charge starts at level 1, with the computed maximum and a speed modifier of
            // 1. Enter begins its animation and effects.
            xOwnerView.xEntity.xCurrentSpellCharge = new ShadowCloneSpellCharge(iShadowLevel, iChargeLevel, fChargeSpeedModifier, enSwitchToWeapon, enTrueWeapon);
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }

        public override void AnimationActivationCallback(string leString)
        {
        }
    }
}

/*
 * Activates the two-handed Berserk skill as a toggle. ComparePrerequisites lets an owner who
 * already has a Berserk instance running pass without weapon or EP checks; otherwise it requires a
 * two-handed buffer weapon. TryActivate checks the weapon before deferring to the base class.
 * SuccessfulActivation either ends the running instance, clears the Berserk status on a client, or
 * starts a BerserkSpellCharge whose maximum level grows with skill level.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace SoG
{
    public class _Spells_BerserkActivation : ISpellActivation
    {

        public _Spells_BerserkActivation()
        {
            // With a cost of 0, the EP check fails only if iEP is negative.
            this.iSPCost = 0;
        }

        #region checkprereqs
        //Checks skill and (in this case check if no other berserksphere instance is running and spellcost)
        public override ISpellActivation.PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            // Scans every active spell instance for a Berserk instance owned by this view's
            // entity.
            bool bAlreadyActivated = false;
            foreach (ISpellInstance xInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xInstance.enType == SpellCodex.SpellTypes._Skill_TwoHanded_BerserkMode)
                {
                    if ((xInstance as _Skills_BerserkInstance).xSpellOwner == xView.xEntity)
                        bAlreadyActivated = true;
                }
            }

            if (!bAlreadyActivated)
            {
                // The weapon and EP checks apply only when Berserk is not already running for this
                // owner.
                if (xView.xEquipment.xBufferWeapon == null || xView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.TwoHanded)
                    return ISpellActivation.PrereqConditionsMet.NotEligible_NeedTwoHand;
                else if (xView.xEntity.xBaseStats.iEP < this.iSPCost)
                    return ISpellActivation.PrereqConditionsMet.NotEnoughMana;
            }

            return ISpellActivation.PrereqConditionsMet.Eligible;
        }
        #endregion

        #region custom
        public override ISpellActivation.PrereqConditionsMet TryActivate()
        {
            // Unlike ComparePrerequisites, this weapon check makes no exception for an already
            // running instance.
            if (this.xOwnerView.xEquipment.xBufferWeapon == null || this.xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.TwoHanded)
                return ISpellActivation.PrereqConditionsMet.NotEligible_NeedTwoHand;

            return base.TryActivate();
        }
        #endregion

        #region Activation
        public override void SuccessfulActivation()
        {
            byte byChargeLevel = 1;
            // Maximum level by skill level: below 5 gives 2, 5 to 9 gives 3, 10 to 14 gives 4, and
            // 15 or more gives 5. For example, skill level 12 gives 4.
            int iAbilityLevel = this.xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Skill_TwoHanded_BerserkMode);
            byte byMaxLevel = 2;
            if (iAbilityLevel >= 15)
                byMaxLevel = 5;
            else if (iAbilityLevel >= 10)
                byMaxLevel = 4;
            else if (iAbilityLevel >= 5)
                byMaxLevel = 3;
            float fChargeSpeedModifier = 1.0f;

            Game1 xGame = Program.GetTheGame();

            //Check for toggling
            foreach (ISpellInstance xInstance in xGame.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xInstance.enType == SpellCodex.SpellTypes._Skill_TwoHanded_BerserkMode)
                {
                    if ((xInstance as _Skills_BerserkInstance).xSpellOwner == this.xOwnerView.xEntity)
                    {
                        // Toggling off: only a non-client kills the instance, but every role
                        // returns without starting a new charge.
                        if (xGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                            (xInstance as _Skills_BerserkInstance).Kill();

                        return;
                    }
                }
            }

            //Client efaces the busy servers berserk toggle
            if (xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                // A client whose owner has the Berserk status removes it locally and returns
                // without starting a charge.
                if (this.xOwnerView.xEntity.xBaseStats.denxActiveEffects.ContainsKey(BaseStats.StatusEffectSource.BerserkMode))
                {
                    this.xOwnerView.xEntity.xBaseStats.denxActiveEffects.Remove(BaseStats.StatusEffectSource.BerserkMode);
                    return;
                }
            }

            // Otherwise a new charge starts at level 1 with a speed modifier of 1.0 and is entered
            // on the owner.
            this.xOwnerView.xEntity.xCurrentSpellCharge = new BerserkSpellCharge(byChargeLevel, byMaxLevel, fChargeSpeedModifier);
            this.xOwnerView.xEntity.xCurrentSpellCharge.Enter(this.xOwnerView);
        }
        #endregion
    }
}

/*
 * Activation rules and effect for the Shortswing skill, which needs a one-handed weapon.
 * ComparePrerequisites prices the skill from a temporary ShortswingSpellCharge and checks the
 * weapon and EP; TryActivate rechecks the weapon and refuses during animations 112 to 115;
 * SuccessfulActivation starts a ShortswingSpellCharge whose maximum level grows with the
 * QuickCounter skill; AnimationActivationCallback spawns the ShortSwing spell and loads the
 * one-handed attack phase.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SoG
{
    public class _Skills_ShortswingActivation : ISpellActivation
    {
        public _Skills_ShortswingActivation()
        {
        }

        public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            // The charge here is made only to compute the cost; iSPCost is set before any check,
            // so it is updated even when the result is ineligible.
            SpellCharge xSpell = new ShortswingSpellCharge(0, 0, 0f, enSwitchToWeapon, enTrueWeapon);
            xSpell.AdjustBaseCosts(xView);
            // The cost is truncated: a base of 20 with a modifier of 0.8 gives 16.
            iSPCost = (int)(xSpell.liSPCosts[0] * xSpell.GetCostMod(xView));
            //if not using one handed
            if (xView.xEquipment.xBufferWeapon == null || xView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.OneHanded)
                return PrereqConditionsMet.NotEligible_NeedOneHand;
            //big cost, no sp
            if (xView.xEntity.xBaseStats.iEP < iSPCost)
                return PrereqConditionsMet.NotEnoughMana;

            //else OK
            return PrereqConditionsMet.Eligible;
        }

        public override PrereqConditionsMet TryActivate()
        {
            //if not using one handed
            if (xOwnerView.xEquipment.xBufferWeapon == null || xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.OneHanded)
                return PrereqConditionsMet.NotEligible_NeedOneHand;
            // 112 plus the facing direction is the animation the callback starts, so this refuses
            // activation while that swing is playing.
            if (Utility.IsWithinRange(xOwnerView.xEntity.xRenderComponent.iActiveAnimation, 112, 115))
                return PrereqConditionsMet.InvalidState;
            return base.TryActivate();
        }

        public override void SuccessfulActivation()
        {
            byte byChargeLevel = 1;
            //new talent inserted here
            int iOneHandLevel = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Skill_OneHanded_QuickCounter);
            // QuickCounter level sets the maximum charge: below 5 gives 2, 5 to 9 gives 3, 10 to
            // 14 gives 4, 15 or more gives 5.
            byte byMaximumChargeLevel = 2;
            if (iOneHandLevel >= 15)
            {
                byMaximumChargeLevel = 5;
            }
            else if (iOneHandLevel >= 10)
            {
                byMaximumChargeLevel = 4;
            }
            else if (iOneHandLevel >= 5)
            {
                byMaximumChargeLevel = 3;
            }
            //end talent
            float fMinimumChargeFraction = 1f;
            // The charge starts at level 1 with a minimum fraction of 1 and is entered at once for
            // the owner.
            xOwnerView.xEntity.xCurrentSpellCharge = new
            ShortswingSpellCharge(byChargeLevel, byMaximumChargeLevel, fMinimumChargeFraction, enSwitchToWeapon, enTrueWeapon);
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }

        public override void AnimationActivationCallback(string leString)
        {
                // When a switch weapon is set it is equipped for the duration of the attack setup
                // and enTrueWeapon is equipped back at the end.
                if (enSwitchToWeapon != ItemCodex.ItemTypes.Null)
                {
                    Program.GetTheGame()._Item_Equipped(enSwitchToWeapon, xOwnerView, false);
                }
                // The spell instance is cast to _Spells_StingerInstance, so the ShortSwing type
                // must create one.
                _Spells_StingerInstance STAB = (_Spells_StingerInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.ShortSwing, xOwnerView.xEntity, Vector2.Zero, false);
                STAB.xPlayer = xOwnerView;
                STAB.v2Dir = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(112 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying);
                xOwnerView.xEntity.xAttackPhase.LoadAttackPhase("OneHanded", (ushort)(112 + xOwnerView.xEntity.byAnimationDirection));
                AttackStats xStats = xOwnerView.xEntity.xAttackPhase.xStats;
                xStats.iBaseDamage = xOwnerView.xEntity.xBaseStats.iATK;
                // Damage starts from ATK with the weapon multiplier as a fraction times 1.5: a
                // multiplier of 120 gives 1.2 * 1.5 = 1.8.
                xStats.fDamageModifier = xOwnerView.xEntity.Owner.xEquipment.xWeapon.iDamageMultiplier / 100.0f;
                xStats.fDamageModifier *= 1.5f;
                if (enSwitchToWeapon != ItemCodex.ItemTypes.Null)
                {
                    Program.GetTheGame()._Item_Equipped(enTrueWeapon, xOwnerView, false);
                }
        }
    }
}

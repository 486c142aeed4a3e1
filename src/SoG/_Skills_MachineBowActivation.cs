/*
 * Runs activation for the machine-bow skill, which needs a bow in the buffer weapon slot.
 * TryActivate can first equip the last-used bow and record the weapon to switch back to. A
 * successful activation plays a bow animation scaled by attack speed. The animation callback,
 * skipped on network clients, spawns the skill instance and passes it the switch information.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Skills_MachineBowActivation : ISpellActivation
    {
        public _Skills_MachineBowActivation()
        {
            // With a zero cost, the mana check fails only if EP is negative.
            iSPCost = 0;
        }

        public override ISpellActivation.PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            if (xView.xEquipment.xBufferWeapon == null || xView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.Bow)
                return ISpellActivation.PrereqConditionsMet.NotEligible_NeedBow;

            if (xView.xEntity.xBaseStats.iEP < iSPCost)
                return ISpellActivation.PrereqConditionsMet.NotEnoughMana;

            return ISpellActivation.PrereqConditionsMet.Eligible;
        }

        public override ISpellActivation.PrereqConditionsMet TryActivate()
        {
            // The auto-switch needs a held non-bow weapon and a recorded last bow. With no buffer
            // weapon the switch is skipped, and the check below returns NotEligible_NeedBow.
            if (xOwnerView.xEquipment.xBufferWeapon != null && xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.Bow && xOwnerView.xEquipment.enLastBow != ItemCodex.ItemTypes.Null)
            {
                enSwitchToWeapon = xOwnerView.xEquipment.enLastBow;
                enTrueWeapon = xOwnerView.xEquipment.xBufferWeapon.enItemType;

                xOwnerView.xEquipment.enSwitchBackTo = xOwnerView.xEquipment.xBufferWeapon.enItemType; //update the switchback immediately

                // Equipping the bow changes xBufferWeapon, which the next check reads.
                Program.GetTheGame()._Item_Equipped(xOwnerView.xEquipment.enLastBow, xOwnerView, false);
            }

            if (xOwnerView.xEquipment.xBufferWeapon == null || xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.Bow)
                return ISpellActivation.PrereqConditionsMet.NotEligible_NeedBow;

            return base.TryActivate();
        }

        public override void SuccessfulActivation()
        {
            // An iAttackSPD of 120 gives a playback scale of 1.2.
            float fScale = xOwnerView.xEntity.xBaseStats.iAttackSPD / 100f;

            // The animation id is 308 plus the facing direction.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(308 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, fScale);

            base.SuccessfulActivation();
        }

        public override void AnimationActivationCallback(string leString)
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            // This must happen before the instance is created.
            xOwnerView.xEquipment.xWeapon = xOwnerView.xEquipment.xBufferWeapon; //just so the instances transform grabs the right projectile size

            _Skills_MachineBowInstance xBowInstance = (_Skills_MachineBowInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.Skills_MachineBow, xOwnerView.xEntity, Vector2.Zero, false, new float[0]);
            xBowInstance.xPlayer = xOwnerView;

            // These hold the values from the last TryActivate that switched weapons.
            xBowInstance.enSwitchToWeapon = enSwitchToWeapon;
            xBowInstance.enTrueWeapon = enTrueWeapon;
        }
    }

}

/*
 * Activation logic for a skill that needs a bow. ComparePrerequisites checks that a bow is held
 * and that EP covers the cost, which the constructor sets to 0. TryActivate may first equip the
 * remembered bow, recording the held weapon so it can be switched back, then checks again before
 * handing off to the base activation. A successful activation plays an animation whose speed
 * follows attack speed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Lidgren.Network;


namespace SoG
{
    public class _Skills_SplittingArrowActivation : ISpellActivation
    {
        public _Skills_SplittingArrowActivation()
        {
            iSPCost = 0;
        }

        public override ISpellActivation.PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            if (xView.xEquipment.xBufferWeapon == null || xView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.Bow)
            {
                return ISpellActivation.PrereqConditionsMet.NotEligible_NeedBow;
            }
            if (xView.xEntity.xBaseStats.iEP < iSPCost)
            {
                return ISpellActivation.PrereqConditionsMet.NotEnoughMana;
            }
            return ISpellActivation.PrereqConditionsMet.Eligible;
        }

        public override ISpellActivation.PrereqConditionsMet TryActivate()
        {
            // This here is necessary to retain switcheroo on a weird edge-case where bowskill is used without a bow equipped
            // that we need to make sure not to override. So do this only if we're sure we don't have a bow already.
            if (xOwnerView.xEquipment.xBufferWeapon != null &&
                xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.Bow &&
                xOwnerView.xEquipment.enLastBow != ItemCodex.ItemTypes.Null)
            {
                // Records the bow to switch to and the weapon actually held, then equips the last
                // bow so the check below passes.
                this.enSwitchToWeapon = xOwnerView.xEquipment.enLastBow;
                this.enTrueWeapon = xOwnerView.xEquipment.xBufferWeapon.enItemType;
                xOwnerView.xEquipment.enSwitchBackTo = xOwnerView.xEquipment.xBufferWeapon.enItemType;
                Program.GetTheGame()._Item_Equipped(xOwnerView.xEquipment.enLastBow, xOwnerView, false);
            }
            // Checked again after the possible swap: with no weapon, or with no remembered bow to
            // swap to, the activation fails here.
            if (xOwnerView.xEquipment.xBufferWeapon == null || xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.Bow)
            {
                return ISpellActivation.PrereqConditionsMet.NotEligible_NeedBow;
            }
            return base.TryActivate();
        }

        public override void SuccessfulActivation()
        {
            // Attack speed is a percentage, so 100 gives playback speed 1.0 and 150 gives 1.5.
            float lfSpeed = xOwnerView.xEntity.xBaseStats.iAttackSPD / 100f;

            // The animation ID is 308 plus the facing direction, so direction 2 plays 310.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(308 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, lfSpeed);

            base.SuccessfulActivation();
        }


        /// <summary>
        /// The animation callback has an empty body, so the animation triggers nothing further
        /// here.
        /// </summary>
        public override void AnimationActivationCallback(string leString)
        {
        }
    }
}

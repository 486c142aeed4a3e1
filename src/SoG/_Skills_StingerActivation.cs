/*
 * Activation logic for the one-handed Stinger skill. ComparePrerequisites works out the SP cost
 * from a probe StingerSpellCharge, stores it in iSPCost, and checks for a one-handed weapon and
 * enough EP. TryActivate repeats the weapon check, refuses during certain player animations and
 * otherwise defers to the base class. SuccessfulActivation starts the real charge with a hit count
 * scaled by skill level. AnimationActivationCallback spawns the stinger instance and sets up the
 * attack animation and damage, with enSwitchToWeapon equipped only around that setup.
 */
using Microsoft.Xna.Framework;
namespace SoG
{
    public class _Skills_StingerActivation : ISpellActivation
    {
        public _Skills_StingerActivation()
            : base()
        {
        }

        public override ISpellActivation.PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            // The probe charge is built with zero values and is only used to read the adjusted
            // base cost. Cost = liSPCosts[0] × GetCostMod, truncated; for example 20 × 0.85 = 17.
            SpellCharge stingerCostChaser = new StingerSpellCharge(0, 0, 0f, enSwitchToWeapon, enTrueWeapon);
            stingerCostChaser.AdjustBaseCosts(xView);
            iSPCost = (int)(stingerCostChaser.liSPCosts[0] * stingerCostChaser.GetCostMod(xView));

            if (xView.xEquipment.xBufferWeapon == null || xView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.OneHanded)
            {
                return ISpellActivation.PrereqConditionsMet.NotEligible_NeedOneHand;
            }
            if (xView.xEntity.xBaseStats.iEP < iSPCost)
            {
                return ISpellActivation.PrereqConditionsMet.NotEnoughMana;
            }
            return ISpellActivation.PrereqConditionsMet.Eligible;
        }

        public override ISpellActivation.PrereqConditionsMet TryActivate()
        {
            if (xOwnerView.xEquipment.xBufferWeapon == null || xOwnerView.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.OneHanded)
            {
                return ISpellActivation.PrereqConditionsMet.NotEligible_NeedOneHand;
            }
            // 112 plus the facing direction is the animation AnimationActivationCallback switches
            // to, so the first range covers the Stinger animation itself and stops it from being
            // started again.
            if (Utility.IsWithinRange(xOwnerView.xEntity.xRenderComponent.iActiveAnimation, 112, 115) || Utility.IsWithinRange(xOwnerView.xEntity.xRenderComponent.iActiveAnimation, 156, 159))
            {
                return ISpellActivation.PrereqConditionsMet.InvalidState;
            }
            return base.TryActivate();
        }

        public override void SuccessfulActivation()
        {
            byte by = 1;
            int num = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Skill_OneHanded_Stinger);
            byte byConnectiveHits = 2;
            // Hits by skill level: below 5 gives 2, 5 to 9 gives 3, 10 to 14 gives 4, and 15 or
            // more gives 5.
            if (num >= 15)
            {
                byConnectiveHits = 5;
            }
            else if (num >= 10)
            {
                byConnectiveHits = 4;
            }
            else if (num >= 5)
            {
                byConnectiveHits = 3;
            }
            float fTimeFactor = 1f;
            Program.GetTheGame();
            // The first argument and the time factor are fixed at 1; only the hit count depends on
            // skill level.
            xOwnerView.xEntity.xCurrentSpellCharge = new StingerSpellCharge(by, byConnectiveHits, fTimeFactor, enSwitchToWeapon, enTrueWeapon);
            xOwnerView.xEntity.xCurrentSpellCharge.Enter(xOwnerView);
        }

        public override void AnimationActivationCallback(string leString)
        {
            // The switch weapon is equipped before the instance and attack phase are set up and
            // swapped back to enTrueWeapon at the end, so the xWeapon read for the damage
            // multiplier happens between the two _Item_Equipped calls.
            if (enSwitchToWeapon != ItemCodex.ItemTypes.Null)
            {
                Program.GetTheGame()._Item_Equipped(enSwitchToWeapon, xOwnerView, false);
            }
            _Spells_StingerInstance xStinger = (_Spells_StingerInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Skill_OneHanded_StingerInstance, xOwnerView.xEntity, Vector2.Zero, false, new float[0]);
            xStinger.xPlayer = xOwnerView;
            xStinger.v2Dir = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(112 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying);
            xOwnerView.xEntity.xAttackPhase.LoadAttackPhase("OneHanded", (ushort)(112 + xOwnerView.xEntity.byAnimationDirection));
            AttackStats xStats = xOwnerView.xEntity.xAttackPhase.xStats;
            xStats.iBaseDamage = xOwnerView.xEntity.xBaseStats.iATK;
            // Damage starts from iATK with modifier = weapon multiplier / 100 × 1.5; a multiplier
            // of 120 gives 1.2 × 1.5 = 1.8.
            xStats.fDamageModifier = xOwnerView.xEntity.Owner.xEquipment.xWeapon.iDamageMultiplier / 100f;
            xStats.fDamageModifier *= 1.5f;
            if (enSwitchToWeapon != ItemCodex.ItemTypes.Null)
            {
                Program.GetTheGame()._Item_Equipped(enTrueWeapon, xOwnerView, false);
            }
        }
    }
}

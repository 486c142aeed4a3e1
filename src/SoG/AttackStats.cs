/*
 * Holds the tunable values of one attack: damage, knockback, shield interaction, crit bonuses,
 * element, type, category and keyed special effects. Several bool properties read or write the
 * finer enums, so some enum states can only be set directly. CopyStats copies most plain fields
 * from another instance, while CopySpecialEffects rebuilds the effect dictionary with its own
 * value arrays. The static Apply*BonusDamage helpers take a damage value and return it scaled by
 * the attacking player's talent and spell levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class AttackStats
    {
        /// <summary>
        /// bShieldCrush reads true only for AllIncludingPerfectGuard, so AllButPerfectGuard reads
        /// as false through the bool.
        /// </summary>
        public enum ShieldCrush
        {
            None,
            AllButPerfectGuard,
            AllIncludingPerfectGuard
        }

        /// <summary>
        /// The bNonDamaging setter maps true to True_NoHitStun; True_WithHitStun can only be set
        /// through the enum field.
        /// </summary>
        public enum NonDamaging
        {
            False,
            True_NoHitStun,
            True_WithHitStun
        }
        public enum Category
        {
            BasicAttack,
            Spell,
            Summon,
            Skill,
            EnemyAttack_Generic,
            Uncategorized
        }

        public enum DOT
        {
            Not,
            SemiDot,
            FullDot
        }
        public enum Element
        {
            Neutral,
            Ice,
            Fire,
            Wind,
            Earth
        }
        public enum Type
        {
            Physical,
            Magical,
            Bow
        }
        /// <summary>
        /// The bool setter picks only Always or NeverRedistribute; OnlyOnPerfectGuard must be set
        /// through the enum.
        /// </summary>
        public enum KnockbackShieldRedistribution
        {
            Always,
            OnlyOnPerfectGuard,
            NeverRedistribute
        }

        public class SpecialEffect
        {
            public enum EffectType
            {
                Freeze,
                Chill,
                Burn,
                BreakingPower,
                BugCatch
            }
            public EffectType enType;
            /// <summary>
            /// Stored as passed; CopySpecialEffects copies each array so the copies don't share
            /// values.
            /// </summary>
            public float[] afAlterableValues;

            public SpecialEffect(EffectType enType, params float[] afAlterableValues)
            {
                this.enType = enType;
                this.afAlterableValues = afAlterableValues;
            }
        }

        public string sAttackHandle = "";
        public AttackStats.NonDamaging enNonDamaging;
        public bool bNonFatal;
        public bool bDoesNotBreakIce;
        public bool bCantHurtChickens;
        /// <summary>
        /// The attack reaches dynamic environment objects only, and hurts nothing.
        /// </summary>
        public bool bCanHitDynamicButDealsNoDamage;
        public DOT enDotType;
        public float fDamageModifier = 1;
        public int iBaseDamage;
        public float fKnockBack;
        public float fArmorPenetration;
        public bool bBreakBarrier;
        public bool bIgnoreSmashBalls;
        public bool bFlatArmorPenetration;
        public bool bIsProjectile;
        public bool bDontTriggerPlayerInvincibility;
        public bool bForceShortStunTime;
        public bool bSuperShortStunTime;
        public bool bOnlyShieldAgainstOverrideDirection;
        public KnockbackShieldRedistribution enKnockbackShieldRedistribution;
        public float fKnockBackOnPerfectGuard = -1;
        public int iBreakingPower;
        public bool bHasHitSomething;
        public float fStrengthVersusShields = 1;
        public float fStrengthVersusPerfectGuard = 1;
        public bool bIgnoreShield;
        public ShieldCrush enShieldCrush;
        public bool bRememberHitEntities = true;
        public float fBonusCritMultiplier;
        public int iBonusCritFlat;
        public bool bKnockBackOwner = true;
        public float fSelfKnockback;
        public Vector2 v2KnockbackDirectionOverride = Vector2.Zero;
        public Vector2 v2AttackDirectionOverride = Vector2.Zero;
        public Vector2 v2SideKnockbackOverride = Vector2.Zero;
        /// <summary>
        /// -1 means no override, and iVisualBreakingPower then falls back to iBreakingPower.
        /// </summary>
        public int iVisualBreakingPowerOverride = -1;
        public Element enAttackElement;
        public Type enAttackType;
        public Category enAttackCategory = Category.Uncategorized;
        /// <summary>
        /// Keyed by effect type, so each type holds at most one effect.
        /// </summary>
        public Dictionary<SpecialEffect.EffectType, SpecialEffect> denxSpecialEffects = new Dictionary<SpecialEffect.EffectType, SpecialEffect>();

        /// <summary>
        /// Reads true for both True_ variants.
        /// </summary>
        public bool bNonDamaging
        {
            get
            {
                return enNonDamaging != NonDamaging.False;
            }
            set
            {
                enNonDamaging = value ? NonDamaging.True_NoHitStun : NonDamaging.False;
            }
        }

        public bool bKnockbackShieldRedistribution
        {
            set
            {
                if (value)
                {
                    enKnockbackShieldRedistribution = KnockbackShieldRedistribution.Always;
                }
                else
                {
                    enKnockbackShieldRedistribution = KnockbackShieldRedistribution.NeverRedistribute;
                }
            }
        }

        /// <summary>
        /// With iBreakingPower 3 and no override, this reads 3; writing 5 stores the override, and
        /// later reads give 5 whatever iBreakingPower is. Writing -1 restores the fallback.
        /// </summary>
        public int iVisualBreakingPower
        {
            get
            {
                if(iVisualBreakingPowerOverride == -1)
                    return iBreakingPower;
                else
                    return iVisualBreakingPowerOverride;
            }
            set
            {
                iVisualBreakingPowerOverride = value;
            }
        }

        /// <summary>
        /// Writing false sets None, not AllButPerfectGuard.
        /// </summary>
        public bool bShieldCrush
        {
            get { return enShieldCrush == ShieldCrush.AllIncludingPerfectGuard; }
            set
            {
                if (value)
                    enShieldCrush = ShieldCrush.AllIncludingPerfectGuard;
                else
                    enShieldCrush = ShieldCrush.None;
            }
        }

        public bool IsSpellOrSkill
        {
            get
            {
                return (enAttackCategory == Category.Spell || enAttackCategory == Category.Skill);
            }
        }

        /// <summary>
        /// Replaces the dictionary rather than clearing it, so any holder of the old dictionary
        /// keeps its old contents.
        /// </summary>
        public void CopySpecialEffects(AttackStats xSource)
        {
            denxSpecialEffects = new Dictionary<SpecialEffect.EffectType, SpecialEffect>();
            foreach (var v in xSource.denxSpecialEffects)
            {
                var afValues = v.Value.afAlterableValues.ToArray();
                denxSpecialEffects.Add(v.Key, new SpecialEffect(v.Key, afValues));
            }
        }

        /// <summary>
        /// These keep the target's own values: enNonDamaging, bCantHurtChickens, enDotType,
        /// bIsProjectile, bOnlyShieldAgainstOverrideDirection, bHasHitSomething,
        /// bRememberHitEntities and denxSpecialEffects.
        /// </summary>
        public void CopyStats(AttackStats xSource)
        {
            bIgnoreSmashBalls = xSource.bIgnoreSmashBalls;
            fDamageModifier = xSource.fDamageModifier;
            iBaseDamage = xSource.iBaseDamage;
            fKnockBack = xSource.fKnockBack;
            bKnockBackOwner = xSource.bKnockBackOwner;
            enKnockbackShieldRedistribution = xSource.enKnockbackShieldRedistribution;
            fSelfKnockback = xSource.fSelfKnockback;
            v2KnockbackDirectionOverride = xSource.v2KnockbackDirectionOverride;
            iBreakingPower = xSource.iBreakingPower;
            iVisualBreakingPowerOverride = xSource.iVisualBreakingPowerOverride;
            enShieldCrush = xSource.enShieldCrush;
            bIgnoreShield = xSource.bIgnoreShield;
            iBonusCritFlat = xSource.iBonusCritFlat;
            fBonusCritMultiplier = xSource.fBonusCritMultiplier;
            v2AttackDirectionOverride = xSource.v2AttackDirectionOverride;
            v2SideKnockbackOverride = xSource.v2SideKnockbackOverride;
            bNonFatal = xSource.bNonFatal;
            bDoesNotBreakIce = xSource.bDoesNotBreakIce;
            bCanHitDynamicButDealsNoDamage = xSource.bCanHitDynamicButDealsNoDamage;
            bDontTriggerPlayerInvincibility = xSource.bDontTriggerPlayerInvincibility;
            bForceShortStunTime = xSource.bForceShortStunTime;
            bSuperShortStunTime = xSource.bSuperShortStunTime;
            fArmorPenetration = xSource.fArmorPenetration;
            bFlatArmorPenetration = xSource.bFlatArmorPenetration;
            fStrengthVersusShields = xSource.fStrengthVersusShields;
            fStrengthVersusPerfectGuard = xSource.fStrengthVersusPerfectGuard;
            fKnockBackOnPerfectGuard = xSource.fKnockBackOnPerfectGuard;
            bBreakBarrier = xSource.bBreakBarrier;
            sAttackHandle = xSource.sAttackHandle;
            enAttackCategory = xSource.enAttackCategory;
            enAttackElement = xSource.enAttackElement;
            enAttackType = xSource.enAttackType;
        }

        public static int ApplyMagicalBonusDamage(PlayerView xView, BaseStats xTargetStats, int iInDamage)
        {
            return iInDamage;
        }

        /// <summary>
        /// Applies only when the player has the Specialist talent. The multiplier is 1 plus the
        /// summed fire spell levels times the talent level times the per-point percentage. With
        /// fire levels 3+1+0, talent 2 and a variable of 5, it is 1 + 4·2·5/100 = 1.4, so 100
        /// damage becomes 140.
        /// </summary>
        public static int ApplyFireBonusDamage(PlayerView xView, BaseStats xTargetStats, int iInDamage)
        {
            if (xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Magic_Specialist) > 0)
            {
                int iTotalFireSpellLevels = xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Fire_Fireball);
                iTotalFireSpellLevels += xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Fire_Meteor);
                iTotalFireSpellLevels += xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Fire_Flamethrower);

                float fDamageMultiplier = 1f + iTotalFireSpellLevels *
                    xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Magic_Specialist) *
                    SpellVariable.Get(SpellVariable.Handle.Talent_Specialist_IncreaseInPCTPerSpellPoint) / 100f;

                // The int cast truncates, so 99 × 1.4 = 138.6 gives 138.
                iInDamage = (int)(iInDamage * fDamageMultiplier);
            }
            return iInDamage;
        }

        /// <summary>
        /// Same formula as fire, summed over the three earth spells.
        /// </summary>
        public static int ApplyEarthBonusDamage(PlayerView xView, BaseStats xTargetStats, int iInDamage)
        {
            if (xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Magic_Specialist) > 0)
            {
                int iTotalEarthSpellLevels = xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Earth_EarthSpike);
                iTotalEarthSpellLevels += xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Earth_InsectSwarm);
                iTotalEarthSpellLevels += xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Earth_SummonPlant);

                float fDamageMultiplier = 1f + iTotalEarthSpellLevels *
                    xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Magic_Specialist) *
                    SpellVariable.Get(SpellVariable.Handle.Talent_Specialist_IncreaseInPCTPerSpellPoint) / 100f;

                iInDamage = (int)(iInDamage * fDamageMultiplier);
            }
            return iInDamage;
        }

        /// <summary>
        /// Same formula as fire, summed over the three wind spells.
        /// </summary>
        public static int ApplyWindBonusDamage(PlayerView xView, BaseStats xTargetStats, int iInDamage)
        {
            if (xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Magic_Specialist) > 0)
            {
                int iTotalWindSpellLevels = xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Wind_ChainLightning);
                iTotalWindSpellLevels += xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Wind_StaticTouch);
                iTotalWindSpellLevels += xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Wind_SummonCloud);

                float fDamageMultiplier = 1f + iTotalWindSpellLevels *
                    xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Magic_Specialist) *
                    SpellVariable.Get(SpellVariable.Handle.Talent_Specialist_IncreaseInPCTPerSpellPoint) / 100f;

                iInDamage = (int)(iInDamage * fDamageMultiplier);
            }
            return iInDamage;
        }

        /// <summary>
        /// Same formula as fire, summed over the three ice spells.
        /// </summary>
        public static int ApplyIceBonusDamage(PlayerView xView, BaseStats xTargetStats, int iInDamage)
        {
            if (xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Magic_Specialist) > 0)
            {
                int iTotalIceSpellLevels = xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Ice_FrostyFriend);
                iTotalIceSpellLevels += xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Ice_IceNova);
                iTotalIceSpellLevels += xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Ice_IceSpikes);

                float fDamageMultiplier = 1f + iTotalIceSpellLevels *
                    xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Magic_Specialist) *
                    SpellVariable.Get(SpellVariable.Handle.Talent_Specialist_IncreaseInPCTPerSpellPoint) / 100f;

                iInDamage = (int)(iInDamage * fDamageMultiplier);
            }

            return iInDamage;
        }

        /// <summary>
        /// Adds damage only when the talent is learned and the target is immobilized by any listed
        /// condition.
        /// </summary>
        public static int ApplyPhysicalBonusDamage(PlayerView xView, BaseStats xTargetStats, int iInDamage)
        {
            if (xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_InsultToInjury) > 0)
            {
                bool bFoeImmobilized = false;
                // The frozen check applies only when the owner is an Enemy; any other owner is
                // judged by its status durations alone.
                if (xTargetStats.deniStatusChangeDuration.ContainsKey(BaseStats.StatusEffectSource.Chilled) //Slowed
                || (xTargetStats.xOwner is Enemy && (xTargetStats.xOwner as Enemy).bFrozen) //Frozen
                || xTargetStats.deniStatusChangeDuration.ContainsKey(BaseStats.StatusEffectSource.Tied) //Tied
                || xTargetStats.deniStatusChangeDuration.ContainsKey(BaseStats.StatusEffectSource.Entrapped) //Entrapped
                || xTargetStats.deniStatusChangeDuration.ContainsKey(BaseStats.StatusEffectSource.Petrification)) //Petrification
                {
                    bFoeImmobilized = true;
                }

                if (bFoeImmobilized)
                {
                    // With talent level 3 and a variable of 10, 100 damage gains (int)(100 × 0.3)
                    // = 30 and becomes 130.
                    iInDamage += (int)(iInDamage * (SpellVariable.Get(SpellVariable.Handle.Talent_InsultToInjury_MeleeDamageIncrease) *
                        xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_InsultToInjury) / 100f));
                }
            }
            return iInDamage;
        }
    }
}

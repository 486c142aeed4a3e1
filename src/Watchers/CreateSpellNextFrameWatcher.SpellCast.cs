/*
 * A watcher that performs one delayed spell creation: the constructor stores a target actor, a
 * spell type and a positional float array, and the first Update marks the watcher for removal and
 * then branches on the spell type. Each branch reads afParams by index in its own layout. The
 * attack buffs forward duration and charge to CastArbitrary. Ice Nova builds and configures a
 * spell instance, including its hit layers, freeze and chill effects and visuals. Barrier either
 * refreshes this player's live barrier instances or creates a new one.
 */
using System;
using SoG;
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class CreateSpellNextFrameWatcher : Watcher
    {
        public WorldActor xTarget;
        public SpellCodex.SpellTypes enSpellType;
        public float[] afParams;

        public CreateSpellNextFrameWatcher(WorldActor xTarget, SpellCodex.SpellTypes enSpellType, params float[] afParams)
        {
            this.xTarget = xTarget;
            this.enSpellType = enSpellType;
            this.afParams = afParams;
        }

        public override void Update()
        {
            // Setting the flag before any branch runs means it is set even for spell types that no
            // branch handles, such as the empty Badge Nova branch.
            bToBeDestroyed = true;
            // xView stays null when the target is not a PlayerEntity, and the buff branches pass
            // that value on to CastArbitrary unchanged.
            PlayerEntity xEntity = xTarget as PlayerEntity;
            PlayerView xView = null;
            if (xEntity != null)
            {
                xView = xEntity.Owner;
            }

            if (enSpellType == SpellCodex.SpellTypes._Misc_BadgeLightningConduit)
            {
                _Spells_BadgeLightningConduit.SpawnArbitrary(xEntity.Owner, 240);
            }
            else if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffATK)
            {
                // Buff layout is [0] duration in frames and [1] charge, so afParams needs at least
                // two entries; the int casts truncate, so 300.9 becomes 300.
                int iDurationInFrames = (int)afParams[0];
                int iCharge = (int)afParams[1];
                _Spells_BuffATKInstance.CastArbitrary(xView, iCharge, iDurationInFrames);
            }
            else if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffSPD)
            {
                int iDurationInFrames = (int)afParams[0];
                int iCharge = (int)afParams[1];
                _Spells_BuffSPDInstance.CastArbitrary(xView, iCharge, iDurationInFrames);
            }
            else if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffDEF)
            {
                int iDurationInFrames = (int)afParams[0];
                int iCharge = (int)afParams[1];
                _Spells_BuffDEFInstance.CastArbitrary(xView, iCharge, iDurationInFrames);
            }
            else if (enSpellType == SpellCodex.SpellTypes._Magic_Ice_IceNova)
            {
                // Ice Nova layout is [0] charge level, [1] base damage and [2] the CSPD factor,
                // which is used both in the spawn call and on the instance.
                int iChargeLevel = (int)afParams[0];
                int iDamage = (int)afParams[1];
                float fCSPDFactor = afParams[2];
                
                //Cast the spell.
                _Spells_IceNovaInstance xIce = (_Spells_IceNovaInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Magic_Ice_IceNova, xEntity, xEntity.xTransform.v2Pos + new Vector2(0, 3), true, xEntity.byPlayerNumberOnServer, iChargeLevel, fCSPDFactor, 255);
                xIce.xSpellOwner = xEntity;
                xIce.fCSPDFactor = fCSPDFactor;
                // The nova's hit collider takes the caster's movement-collider layer bits, so it
                // works on the same collision layer as the caster.
                xIce.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xEntity.xCollisionComponent.xMovementCollider.ibitLayers;
                xIce.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
                xIce.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
                {
                    // Players are added to the hit layers only when the session has PvP enabled.
                    xIce.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);
                }
                xIce.xAttackPhaseEnemy.xStats.fKnockBack = 20;
                xIce.xAttackPhaseEnemy.xStats.iBaseDamage = iDamage;
                xIce.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Ice;
                xIce.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Magical;
                xIce.xAttackPhaseEnemy.xStats.fBonusCritMultiplier = -1f;
                xIce.iChargeLevel = iChargeLevel;

                //Apply freeze / chill
                float fProlongMod = 1f;
                // Owning the Blue Slime card lengthens both freeze and chill: a card value of 20
                // gives fProlongMod = 1 + 20/100 = 1.2.
                if (xEntity.Owner.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.BlueSlime))
                {
                    fProlongMod = 1f + SpellVariable.Get(SpellVariable.Handle.Card_BlueSlime_FreezeAndChillProlongedDuration) / 100.0f;
                }
                float fFreezeChance = SpellVariable.Get(SpellVariable.Handle.Spells_IceNova_FreezeChanceBase);
                float fFreezeDuration = SpellVariable.Get(SpellVariable.Handle.Spells_IceNova_FreezeDurationBase);

                //Talent
                if (xEntity.Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_CripplingBlast) > 0)
                {
                    // The talent scales the freeze chance by 1 + increase × level / 100; for
                    // example, an increase of 10 at level 2 multiplies the base chance by 1.2.
                    fFreezeChance *= 1f + (SpellVariable.Get(SpellVariable.Handle.Talent_CripplingBlast_DebuffChanceIncrease) * xEntity.Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_CripplingBlast)) / 100.0f;
                }

                // Freeze is added only for charge levels 0 to 3. Its duration is the base value ×
                // 60 × the card modifier.
                if (iChargeLevel < 4)
                {
                    xIce.xAttackPhaseEnemy.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Freeze] = new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Freeze, fFreezeChance, 60f * fFreezeDuration * fProlongMod);
                }
                // Chill is added at every charge level with chance 1. At charge 2 with no card,
                // the duration is 60 × (4 + 2) × 1 = 360 and the last argument is 2.15 + 0.25 × 2
                // = 2.65.
                xIce.xAttackPhaseEnemy.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Chill] =
                    new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Chill, 1f, 60 * (4 + iChargeLevel) * fProlongMod, 0.8f, 2.15f + 0.25f * iChargeLevel);
                
                ///Effects
                if (iChargeLevel < 3)
                {
                    // Charge levels below 3 get the normal top and bottom halos, each raised by
                    // the caster's virtual height. Level 4 and above get no halo.
                    SortedAnimated xHalo = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xIce.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNova_Top));
                    xHalo.xRenderComponent.fVirtualHeight += xEntity.xRenderComponent.fVirtualHeight;
                    xHalo = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xIce.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNova_Bot));
                    xHalo.xRenderComponent.fVirtualHeight += xEntity.xRenderComponent.fVirtualHeight;
                }
                else if (iChargeLevel == 3)
                {
                    // Charge level 3 uses the larger halo pair. It also doubles the hit sphere's
                    // radius and raises knockback from the 20 set earlier to 35.
                    SortedAnimated xHalo = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xIce.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNovaLvl3_Top));
                    xHalo.xRenderComponent.fVirtualHeight += xEntity.xRenderComponent.fVirtualHeight;
                    xHalo = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xIce.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNovaLvl3_Bot));
                    xHalo.xRenderComponent.fVirtualHeight += xEntity.xRenderComponent.fVirtualHeight;
                    (xIce.xAttackPhaseEnemy.lxCurrentColliders[0] as SphereCollider).fRadius *= 2;
                    xIce.xAttackPhaseEnemy.xStats.fKnockBack = 35;
                }
                // The nova itself is raised by the caster's virtual height, just as the halos are.
                xIce.xRenderComponent.fVirtualHeight += xEntity.xRenderComponent.fVirtualHeight;
                // Seven frost-path effects are placed at fixed offsets around the nova's position,
                // whatever the charge level.
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xIce.xTransform.v2Pos + new Vector2(3, 1), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova));
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xIce.xTransform.v2Pos + new Vector2(-5, -1), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova));
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xIce.xTransform.v2Pos + new Vector2(-1, -6), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova));
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xIce.xTransform.v2Pos + new Vector2(4, -6), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova));
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xIce.xTransform.v2Pos + new Vector2(7, -1), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova));
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xIce.xTransform.v2Pos + new Vector2(-1, 4), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova));
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xIce.xTransform.v2Pos + new Vector2(3, -9), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova));
                Program.GetTheGame().xSoundSystem.PlayCue("IceSpikesCast", xIce);
            }
            else if (enSpellType == SpellCodex.SpellTypes._Misc_BadgeNova)
            {
            }
            else if (enSpellType == SpellCodex.SpellTypes._Magic_Support_Barrier)
            {
                // Barrier layout is [0] amount, [1] stamina cost and [2] got-you-covered points.
                // This branch needs a PlayerEntity target, because it reads xView.xEntity.
                int iAmount = (int)afParams[0];
                int iStaminaCost = (int)afParams[1];
                byte bPlayerOwner = xView.xEntity.byPlayerNumberOnServer;
                int iGotYouCoveredPoints = (int)afParams[2];

                // If the player still has barrier HP, every live barrier instance owned by this
                // view is refreshed with the stamina cost, and no new instance is made.
                if (xView.xEntity.xBaseStats.iBarrierHP > 0)
                {
                    foreach (ISpellInstance xInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                    {
                        // Matches are found by comparing the xPlayer reference with this view.
                        // Instances already flagged for destruction are skipped.
                        if (xInstance is _Spells_BarrierInstance && (xInstance as _Spells_BarrierInstance).xPlayer == xView && !xInstance.bToBeDestroyed)
                        {
                            (xInstance as _Spells_BarrierInstance).Refresh(iStaminaCost);
                        }
                    }
                }
                else
                {
                    // A new barrier receives the values both as spawn arguments and as fields.
                    // Note that iGuardAmount takes the stamina cost and iPowerLevel takes the
                    // amount.
                    _Spells_BarrierInstance xInstance = (_Spells_BarrierInstance)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Magic_Support_Barrier, xView.xEntity, xView.xEntity.xTransform.v2Pos,
                                                                        true, iStaminaCost, bPlayerOwner, iAmount, iGotYouCoveredPoints);
                    xInstance.iGuardAmount = iStaminaCost;
                    xInstance.xPlayer = xView;
                    xInstance.iPowerLevel = iAmount;
                    xInstance.iGotYouCoveredPoints = iGotYouCoveredPoints;
                    // Spawn runs only after xPlayer and the other fields have been assigned.
                    xInstance.Spawn();
                }
            }
        }
    }
}

/*
 * After a four-frame delay, summons a spinning fan spell around the given player for one of two
 * pin types, then removes itself. The far variant orbits at 40 units clockwise (direction 1) and
 * the close variant at 20 units in the opposite direction (−1). Other pin types only end the
 * watcher. A limited effect gives the fan a desummon timer; otherwise none is set here.
 */
using System;
using Microsoft.Xna.Framework;
using SoG;

namespace Watchers
{
    public class InstantiatePinEffectAfterDelay : Watcher
    {
        public PinCodex.PinType enPinType;

        public PlayerView xView;

        /// <summary>
        /// When true, the spawned fan gets a desummon countdown of 3600.
        /// </summary>
        public bool bLimitedEffect;

        public int iCounter;

        public InstantiatePinEffectAfterDelay(PlayerView xView, PinCodex.PinType enPinType, bool bLimitedEffect = false)
        {
            this.bLimitedEffect = bLimitedEffect;
            this.xView = xView;
            this.enPinType = enPinType;
        }

        public override void Update()
        {
            this.iCounter++;
            if (this.iCounter == 4)
            {
                // The destroy flag is set before the spell is created, but the fan is still
                // spawned during this same Update.
                this.bToBeDestroyed = true;
                if (this.enPinType == PinCodex.PinType.PriestessFan_Far)
                {
                    float fDistance = 40f;
                    int iSpinDirection = 1;
                    // Player number, distance and spin direction go into the spell's float
                    // arguments and are also written straight onto the instance below, so the two
                    // must stay in step.
                    _Spells_BadgeSpinningFan xFan = (_Spells_BadgeSpinningFan)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.Badges_SpinningFan, this.xView.xEntity, this.xView.xEntity.xTransform.v2Pos, true, new float[]
                    {
                        this.xView.xEntity.byPlayerNumberOnServer,
                        fDistance,
                        iSpinDirection
                    });
                    xFan.fDistanceFromPlayer = fDistance;
                    xFan.xOwningPlayer = this.xView;
                    xFan.iSpinDirection = iSpinDirection;
                    if (this.bLimitedEffect)
                    {
                        xFan.iDesummonIn = 3600;
                    }
                    xFan.xAttackPhase.xStats.fKnockBack = 12f;
                    // Damage comes from the player's iHybridATK50 stat when the fan spawns, so
                    // later stat changes do not update it.
                    xFan.xAttackPhase.xStats.iBaseDamage = this.xView.xEntity.xBaseStats.iHybridATK50;
                    xFan.xAttackPhase.xStats.enAttackElement = AttackStats.Element.Neutral;
                    xFan.xAttackPhase.xStats.enAttackType = AttackStats.Type.Physical;
                    xFan.xAttackPhase.xStats.enAttackCategory = AttackStats.Category.Uncategorized;
                    xFan.xAttackPhase.xStats.bCantHurtChickens = true;
                    xFan.xRenderComponent.fVirtualHeight = 0f;
                    xFan.xRenderComponent.bReSortHeight = true;
                    float fTargetScale = 0.8f;
                    // The fan scales in from 0 to 0.8 over 12 frames.
                    Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent(xFan.xRenderComponent, 12, 0f, 0, ScaleInRenderComponent.DimensionToScale.Both, fTargetScale), true);
                    return;
                }
                // Same setup as the far fan, except for a shorter distance and the reversed spin.
                if (this.enPinType == PinCodex.PinType.PriestessFan_Close)
                {
                    float fDistance = 20f;
                    int iSpinDirection = -1;
                    _Spells_BadgeSpinningFan xFan = (_Spells_BadgeSpinningFan)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.Badges_SpinningFan, this.xView.xEntity, this.xView.xEntity.xTransform.v2Pos, true, new float[]
                    {
                        this.xView.xEntity.byPlayerNumberOnServer,
                        fDistance,
                        iSpinDirection
                    });
                    xFan.fDistanceFromPlayer = fDistance;
                    xFan.xOwningPlayer = this.xView;
                    xFan.iSpinDirection = iSpinDirection;
                    if (this.bLimitedEffect)
                    {
                        xFan.iDesummonIn = 3600;
                    }
                    xFan.xAttackPhase.xStats.fKnockBack = 12f;
                    xFan.xAttackPhase.xStats.iBaseDamage = this.xView.xEntity.xBaseStats.iHybridATK50;
                    xFan.xAttackPhase.xStats.enAttackElement = AttackStats.Element.Neutral;
                    xFan.xAttackPhase.xStats.enAttackType = AttackStats.Type.Physical;
                    xFan.xAttackPhase.xStats.enAttackCategory = AttackStats.Category.Uncategorized;
                    xFan.xAttackPhase.xStats.bCantHurtChickens = true;
                    xFan.xRenderComponent.fVirtualHeight = 0f;
                    xFan.xRenderComponent.bReSortHeight = true;
                    float fTargetScale2 = 0.8f;
                    Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent(xFan.xRenderComponent, 12, 0f, 0, ScaleInRenderComponent.DimensionToScale.Both, fTargetScale2), true);
                }
            }
        }
    }
}

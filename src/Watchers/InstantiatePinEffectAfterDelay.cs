using System;
using Microsoft.Xna.Framework;
using SoG;

namespace Watchers
{
    public class InstantiatePinEffectAfterDelay : Watcher
    {
        public PinCodex.PinType enPinType;

        public PlayerView xView;

        public bool bLimitedEffect;

        public int iCounter;

        public InstantiatePinEffectAfterDelay(PlayerView xView, PinCodex.PinType enPinType, bool bLimitedEffect = false)
        {
            this.bLimitedEffect = bLimitedEffect;
            this.xView = xView;
            this.enPinType = enPinType;
        }

        /// <summary>
        /// The effect fires once, on the 4th update, and the watcher then destroys itself. Later
        /// updates do nothing.
        /// </summary>
        public override void Update()
        {
            this.iCounter++;
            if (this.iCounter == 4)
            {
                this.bToBeDestroyed = true;
                // The far fan orbits at 40 units spinning one way, and the close fan orbits at 20
                // units spinning the other way. Both values are also passed in the spell's
                // argument array.
                if (this.enPinType == PinCodex.PinType.PriestessFan_Far)
                {
                    float num = 40f;
                    int num2 = 1;
                    _Spells_BadgeSpinningFan @object = (_Spells_BadgeSpinningFan)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.Badges_SpinningFan, this.xView.xEntity, this.xView.xEntity.xTransform.v2Pos, true, new float[]
                    {
                        this.xView.xEntity.byPlayerNumberOnServer,
                        num,
                        (float)num2
                    });
                    @object.fDistanceFromPlayer = num;
                    @object.xOwningPlayer = this.xView;
                    @object.iSpinDirection = num2;
                    // A limited fan desummons itself after 3600 frames. An unlimited one has no
                    // timer set here.
                    if (this.bLimitedEffect)
                    {
                        @object.iDesummonIn = 3600;
                    }
                    @object.xAttackPhase.xStats.fKnockBack = 12f;
                    // Damage is fixed from the owner's stats at the moment of summoning, so later
                    // stat changes do not affect an existing fan.
                    @object.xAttackPhase.xStats.iBaseDamage = this.xView.xEntity.xBaseStats.iHybridATK50;
                    @object.xAttackPhase.xStats.enAttackElement = AttackStats.Element.Neutral;
                    @object.xAttackPhase.xStats.enAttackType = AttackStats.Type.Physical;
                    @object.xAttackPhase.xStats.enAttackCategory = AttackStats.Category.Uncategorized;
                    @object.xAttackPhase.xStats.bCantHurtChickens = true;
                    @object.xRenderComponent.fVirtualHeight = 0f;
                    @object.xRenderComponent.bReSortHeight = true;
                    float fTargetScale = 0.8f;
                    // The fan scales in from 0 to 0.8 over 12 frames.
                    Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent(@object.xRenderComponent, 12, 0f, 0, ScaleInRenderComponent.DimensionToScale.Both, fTargetScale), true);
                    return;
                }
                if (this.enPinType == PinCodex.PinType.PriestessFan_Close)
                {
                    float num3 = 20f;
                    int num4 = -1;
                    _Spells_BadgeSpinningFan @object2 = (_Spells_BadgeSpinningFan)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.Badges_SpinningFan, this.xView.xEntity, this.xView.xEntity.xTransform.v2Pos, true, new float[]
                    {
                        this.xView.xEntity.byPlayerNumberOnServer,
                        num3,
                        (float)num4
                    });
                    @object2.fDistanceFromPlayer = num3;
                    @object2.xOwningPlayer = this.xView;
                    @object2.iSpinDirection = num4;
                    if (this.bLimitedEffect)
                    {
                        @object2.iDesummonIn = 3600;
                    }
                    @object2.xAttackPhase.xStats.fKnockBack = 12f;
                    @object2.xAttackPhase.xStats.iBaseDamage = this.xView.xEntity.xBaseStats.iHybridATK50;
                    @object2.xAttackPhase.xStats.enAttackElement = AttackStats.Element.Neutral;
                    @object2.xAttackPhase.xStats.enAttackType = AttackStats.Type.Physical;
                    @object2.xAttackPhase.xStats.enAttackCategory = AttackStats.Category.Uncategorized;
                    @object2.xAttackPhase.xStats.bCantHurtChickens = true;
                    @object2.xRenderComponent.fVirtualHeight = 0f;
                    @object2.xRenderComponent.bReSortHeight = true;
                    float fTargetScale2 = 0.8f;
                    Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent(@object2.xRenderComponent, 12, 0f, 0, ScaleInRenderComponent.DimensionToScale.Both, fTargetScale2), true);
                }
            }
        }
    }
}

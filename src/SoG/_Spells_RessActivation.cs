/*
 * Provides a spell activation with zero cost: its prerequisite check only compares the caster's EP
 * with that cost, and activation defers to the base class.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Spells_RessActivation : ISpellActivation
    {
        public PlayerView xTargetView;

        public _Spells_RessActivation()
        {
            iSPCost = 0;
        }

        public override PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            // With iSPCost at 0, this returns NotEnoughMana only when iEP is negative.
            if (xView.xEntity.xBaseStats.iEP < iSPCost)
                return PrereqConditionsMet.NotEnoughMana;

            return PrereqConditionsMet.Eligible;
        }

        public override void SuccessfulActivation()
        {
            base.SuccessfulActivation();
        }

        public override void AnimationActivationCallback(string leString)
        {
        }
    }
}

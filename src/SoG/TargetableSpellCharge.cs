/*
 * Base for charges that aim at a target: it marks the charge as targetable and locks the owner's
 * facing. It destroys the target marker on both release and abort, so xTargetEffect must be set
 * before either runs.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class TargetableSpellCharge : SpellCharge
    {
        public SortedAnimated xTargetEffect;
        public Collider colCheckCollider;
        public Collider colCheckColliderAdjusted;

        public Collider colHeightMan;

        public float fMaxRange;

        public bool bReleaseHammer;

        public RenderComponent rcTroll;

        public TargetableSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier)
            : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            bTargetable = true;

            bChangeDirectionAllowed = false;
        }

        public override void Release()
        {
            // A charge that has already been cast ignores release and leaves the marker alone.
            if (bCasted) return;
            base.Release();

            xTargetEffect.bToBeDestroyed = true;
        }

        public override void Abort()
        {
            base.Abort();
            xTargetEffect.bToBeDestroyed = true;
        }
    }
}

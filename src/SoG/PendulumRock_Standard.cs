/*
 * Swings a rock back and forth and turns its downward collider on only near the middle of the
 * swing. SetInfo must run first, because Update does nothing until colDownCollider is set. It
 * registers the collider as inactive and creates the rotating visual effect. Each tick, Update
 * eases the speed toward ±fMaxSpeed and adds it to the rotation. It flips direction past
 * ±fPendulumMax and copies the rotation onto the effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class PendulumRock_Standard : DynamicEnvironment
    {
        private int iDirection = 1;
        public Collider colDownCollider;
        public float fActiveWithin;
        public float fPendulumMax;
        public float fCurrentRotation;
        public float fCurrentSpeed;
        public float fMaxSpeed = 0.1f;
        public SortedAnimated xPendulumEffect;

        public void SetInfo(Collider col, float fActiveWithin, Vector2 v2PendulumPos)
        {
            this.colDownCollider = col;
            this.fActiveWithin = fActiveWithin;
            Program.game.xCollisionMaster.RegisterStaticCollider(this.colDownCollider);
            // Starts inactive; Update decides each tick whether the collider blocks.
            colDownCollider.bIsActive = false;
            this.xPendulumEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2PendulumPos, SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_PendulumRock, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xPendulumEffect.xRenderComponent.fVirtualHeight = 1000;
        }

        public override void Update()
        {
            if (colDownCollider != null)
            {
                if (fCurrentSpeed != fMaxSpeed * iDirection)
                {
                    // Eases 3% of the way each tick; with fMaxSpeed 0.1 and starting from 0, the
                    // first step reaches 0.003.
                    fCurrentSpeed = MathHelper.Lerp(fCurrentSpeed, fMaxSpeed * iDirection, .03f);
                    // Snaps to the target once it is within 3% of fMaxSpeed (0.003 for 0.1), so
                    // the lerp does not crawl forever.
                    if (MathHelper.Distance(fCurrentSpeed, fMaxSpeed * iDirection) < fMaxSpeed * .03f)
                        fCurrentSpeed = fMaxSpeed * iDirection;
                }
                fCurrentRotation += fCurrentSpeed;
                // The speed is still easing toward the new sign after a flip, so the rotation
                // overshoots fPendulumMax somewhat.
                if (iDirection == 1 && fCurrentRotation > fPendulumMax || iDirection == -1 && fCurrentRotation < fPendulumMax*-1)
                    iDirection *= -1;
                // Active only while the rotation is strictly within ±fActiveWithin.
                if (fCurrentRotation < fActiveWithin && fCurrentRotation > -fActiveWithin)
                    colDownCollider.bIsActive = true;
                else
                    colDownCollider.bIsActive = false;

                xPendulumEffect.xRenderComponent.fRotation = fCurrentRotation;
            }
        }
    }
}

/*
 * Plays a departure animation on a copy of a render component. Two snatched copies are registered,
 * one a unit above the other. Once the snatch succeeds, the copies shrink toward an 8×18-pixel
 * shape over 16 ticks and a white overlay fades in on the upper copy. A blast effect then plays,
 * and from tick 25 both copies rise 12 pixels per tick, leaving ghost trails. The effect ends
 * after tick 60.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class VFX_PetSaysBye : IEffect
    {
        public int iCounter;
        public bool bSnatchedTexture;
        public float fScaleChange;
        public SnatchRenderComponent xExtraSnatch;
        public override IEffect Clone()
        {
            return null;
        }

        public float fFadeSpeed = 0.03f;
        public VFX_PetSaysBye(Vector2 v2Pos, RenderComponent xParent)
        {
            xTransform = new TransformComponent(v2Pos);

            SnatchRenderComponent xSRC = new SnatchRenderComponent(xParent, xTransform);
            xRenderComponent = xSRC;
            xRenderComponent.fVirtualHeight = xParent.fVirtualHeight;
            xRenderComponent.v2OffsetRenderPos = xParent.v2OffsetRenderPos;

            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);

            xExtraSnatch = new SnatchRenderComponent(xParent, xTransform);
            // One unit above the main copy, so the overlay-tinted copy draws over it.
            xExtraSnatch.fVirtualHeight = xParent.fVirtualHeight + 1;
            xExtraSnatch.v2OffsetRenderPos = xParent.v2OffsetRenderPos;
            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xExtraSnatch);
        }
        public override void Update()
        {
            SnatchRenderComponent xSRCThis = xRenderComponent as SnatchRenderComponent;
            // Waits until the parent's image has been captured. Without that, the render target
            // used for scaling below would not hold the image, so the counter does not advance.
            if (xSRCThis.bSnatchedSuccessful == false)
            {
                return;
            }

            iCounter++;

            float fCountersToGo = 16;
            float fScaleMaxDistInPixels = 12;

            float fScaleProportion = (iCounter / fCountersToGo);
            if (fScaleProportion > 1) { fScaleProportion = 1; }
            // Per-axis ratio that makes the captured image 8×18 pixels. For example, a 32×36
            // target gives (0.25, 0.5), and at iCounter 8 (proportion 0.5) the lerp gives (0.625,
            // 0.75).
            Vector2 scaleTo18sec = (new Vector2(8, 18) / new Vector2(xSRCThis.rt2dRenderTarget.Width, xSRCThis.rt2dRenderTarget.Height));
            xSRCThis.v2Scale = xExtraSnatch.v2Scale = Vector2.Lerp(Vector2.One, scaleTo18sec, fScaleProportion);
            xExtraSnatch.cOverlayColor = Color.White * fScaleProportion;

            // Exact match, so the blast is spawned on one tick only.
            if (iCounter == fCountersToGo)
            {
                var ex1 = Program.game._EffectMaster_AddEffect(new SortedAnimated(xExtraSnatch.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionPetCatchBlastoff));
                // Raised by 4 so the blast sorts above both copies.
                ex1.xRenderComponent.fVirtualHeight += 4;
            }

            if (iCounter > fCountersToGo + 8)
            {
                // Two ghosts are spawned per tick, 6 pixels apart, with fade 0.06, so each lasts
                // about 12 ticks and forms a trail behind the rising copies.
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xExtraSnatch.xTransform.v2Pos, xExtraSnatch, 0.06f));
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xExtraSnatch.xTransform.v2Pos + new Vector2(0,6), xExtraSnatch, 0.06f));

                xSRCThis.v2OffsetRenderPos.Y -= fScaleMaxDistInPixels;
                xExtraSnatch.v2OffsetRenderPos.Y -= fScaleMaxDistInPixels;
            }

            if (iCounter > 60)
            {
                bToBeDestroyed = true;
                // The extra copy is not the effect's own xRenderComponent, so it is unregistered
                // here by hand.
                xExtraSnatch.Unregister();
            }
        }
    }
}

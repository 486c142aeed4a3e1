/*
 * Flickers a player's image in dark magenta while casting. The base ghost component and three
 * extra snatched copies of the player's render component are each given their own transform. On
 * every Update each one is moved to a random offset around the shared anchor xTransform. The
 * jitter radius rises from 0 to 3 pixels over 15 ticks and falls back over the next 15. Once the
 * counter reaches 30, the effect is flagged for destruction and the three extras are unregistered.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class VFX_PlayerGhostImage_ShadowCloneCast : VFX_PlayerGhostImage
    {
        float fTargetAlpha = 0.4f;
        int iDelay;
        int iShowFor;
        int iCounter;

        RenderComponent xRC2;
        RenderComponent xRC3;
        RenderComponent xRC4;

        public VFX_PlayerGhostImage_ShadowCloneCast(PlayerView xView) : base(xView)         
        {
            // Must be set before GoRenderReg runs, because each copy takes its starting position
            // from xTransform.
            xTransform = new TransformComponent(xView.xEntity.xTransform.v2Pos);

            xRC2 = GoRenderReg(xView);
            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xRC2);
            
            xRC3 = GoRenderReg(xView);
            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xRC3);

            xRC4 = GoRenderReg(xView);
            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xRC4);
            
            // A separate transform lets the jitter move this image without moving the anchor
            // xTransform that all offsets are measured from.
            xRenderComponent.xTransform = new TransformComponent(xTransform.v2Pos);
            xRenderComponent.cColor = Color.DarkMagenta;
            xRenderComponent.fAlpha = fTargetAlpha;
        }

        private RenderComponent GoRenderReg(PlayerView xView)
        {
            // Each copy gets its own TransformComponent, so the four images can be placed
            // independently each tick.
            return new SnatchRenderComponent(xView.xEntity.xRenderComponent, new TransformComponent(xTransform.v2Pos))
            {
                fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight,
                cColor = Color.DarkMagenta,
                fAlpha = fTargetAlpha
            };
        }

        public override void Update()
        {
            iCounter++;
            // Remains 1 on the final tick, when neither ramp branch runs, so the last frame still
            // jitters by up to a pixel.
            float fMAxPix = 1f;
            float counters = 15;
            float amp = 3f;

            if (iCounter < counters)
            {
                // Rising ramp: at iCounter 5 the radius is 5/15 × 3 = 1 pixel.
                fMAxPix = (iCounter) / counters;
                fMAxPix *= amp;
            }
            else if (iCounter < counters * 2)
            {
                // Falling ramp: at iCounter 20 the radius is (1 − 5/15) × 3 = 2 pixels.
                fMAxPix = 1f - (iCounter - (counters)) / counters;
                fMAxPix *= amp;
            }
            else
            {
                bToBeDestroyed = true;
                Program.game.xRenderMaster.UnregisterRenderComponenent(xRC2);
                Program.game.xRenderMaster.UnregisterRenderComponenent(xRC3);
                Program.game.xRenderMaster.UnregisterRenderComponenent(xRC4);
            }
            // A random direction scaled by the radius and a random factor in [0, 1), so each image
            // lands anywhere within the radius rather than on its edge.
            xRenderComponent.xTransform.v2Pos = xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * fMAxPix * (float)CAS.RandomInVisual.NextDouble();
            xRC2.xTransform.v2Pos = xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * fMAxPix * (float)CAS.RandomInVisual.NextDouble();
            xRC3.xTransform.v2Pos = xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * fMAxPix * (float)CAS.RandomInVisual.NextDouble();
            xRC4.xTransform.v2Pos = xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * fMAxPix * (float)CAS.RandomInVisual.NextDouble();
        }        
    }
}

/*
 * Stacks two textures at one position and drives their alpha from a frame counter that Update
 * advances: the second fades in over the first, both then stay opaque, then the first vanishes
 * while the second fades out. At iFadeOutEnd both components are unregistered from the render
 * master that the constructor registered them with, and the effect is flagged for destruction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input; 

namespace SoG
{
    public class Effect_CrossFadeFlash: IEffect
    {
        /// <summary>
        /// Frame thresholds compared against iCounter; Update expects iCrossFadeEnd &lt;=
        /// iFadeOutStart &lt; iFadeOutEnd.
        /// </summary>
        public int iCrossFadeEnd;
        public int iFadeOutStart;
        public int iFadeOutEnd;
        public StaticRenderComponent rcFirstTexture;
        public StaticRenderComponent rcSecondTexture;
        public int iCounter;

        public override IEffect Clone()
        {
            return null;
        }

        public Effect_CrossFadeFlash(Texture2D txFirst, Texture2D txSecond, Vector2 v2Position, int iCrossFadeEnd, int iFadeOutStart, int iFadeOutEnd)
        {
            xTransform = new TransformComponent(v2Position);
            rcFirstTexture = new StaticRenderComponent(txFirst, xTransform);
            rcSecondTexture = new StaticRenderComponent(txSecond, xTransform);
            xRenderComponent = rcFirstTexture;
            rcFirstTexture.fAlpha = 1.0f;
            rcSecondTexture.fAlpha = 0.0f;
            this.iCrossFadeEnd = iCrossFadeEnd;
            this.iFadeOutStart = iFadeOutStart;
            this.iFadeOutEnd = iFadeOutEnd;
            Program.GetTheGame().xRenderMaster.RegisterAboveSorted(rcFirstTexture);
            Program.GetTheGame().xRenderMaster.RegisterAboveSorted(rcSecondTexture);
        }

        public override void Update()
        {
            ++iCounter;

            // Thresholds are tested latest first, so each frame falls into exactly one phase.
            if (iCounter >= iFadeOutEnd)
            {
                bToBeDestroyed = true;
                Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(rcFirstTexture);
                Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(rcSecondTexture);
                return;
            }
            if (iCounter >= iFadeOutStart)
            {
                // Linear fade: with start 40, end 60 and counter 50, alpha is 1 - 10/20 = 0.5.
                rcSecondTexture.fAlpha = 1.0f - ((iCounter - iFadeOutStart) / (float)(iFadeOutEnd - iFadeOutStart));
                rcFirstTexture.fAlpha = 0.0f;
                return;
            }
            if (iCounter >= iCrossFadeEnd)
            {
                rcSecondTexture.fAlpha = 1.0f;
                rcFirstTexture.fAlpha = 1.0f;
                return;
            }

            // Reached only while iCounter is below iCrossFadeEnd, so alpha climbs toward 1 as the
            // first texture stays opaque.
            rcSecondTexture.fAlpha = iCounter / (float)iCrossFadeEnd;
        }
    }
}

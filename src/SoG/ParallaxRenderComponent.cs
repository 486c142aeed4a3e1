/*
 * Draws one texture as a parallax layer, and can swap in another texture per render pass or for
 * twilight. The screen position is the top-left minus the camera's top-left, where the camera is
 * first shifted by v2CameraOriginOffset and then scaled by the parallax factor.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class ParallaxRenderComponent : RenderComponent
    {
        public Texture2D txTexture = null; //literally the texture itself - could be an animation
        public Dictionary<RenderMaster.PlayfieldRenderPass, Texture2D> dentxAlternateTextures = new Dictionary<RenderMaster.PlayfieldRenderPass, Texture2D>();
        public Vector2 v2TopLeftPosition;
        public Vector2 v2CameraOriginOffset = Vector2.Zero;

        private Texture2D txToUse;
        public Texture2D txTwilightRender; //this is set after instantiation, as opposed to being auto set to an alternate texture.

        public ParallaxRenderComponent(Texture2D p_txTextre, Vector2 p_v2Pos, Vector2 p_v2ParallaxGrade)
        {
            this.txTexture = p_txTextre;
            this.enType = RenderComponent.ComponentType.StaticRenderComponent;
            this.v2TopLeftPosition = p_v2Pos;

            v2ParallaxFactor = p_v2ParallaxGrade;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            // The texture is chosen again on every call. The twilight texture wins while twilight
            // renders, then the alternate registered for the current pass, then txTexture.
            txToUse = txTexture;

            if (dentxAlternateTextures.ContainsKey(RenderMaster.enCurrentPass))
                txToUse = dentxAlternateTextures[RenderMaster.enCurrentPass];

            if (RenderMaster.NowRenderingTwilight)
                if (this.txTwilightRender != null)
                    txToUse = txTwilightRender;

            // With factor (0.5, 0.5), zero origin offset and the camera at (200, 100), the layer
            // is drawn (100, 50) up and left of its top-left, following half the camera's motion;
            // a zero factor pins it on screen.
            spriteBatch.Draw(txToUse, Utility.Vector2_ToInts(v2TopLeftPosition) - Utility.Vector2_ToInts((xCamera.v2TopLeft - v2CameraOriginOffset) * v2ParallaxFactor), null, cColor, 0.0f, Vector2.Zero, 1.0f, enSpriteEffect, 0.0f);
        }
    }
}

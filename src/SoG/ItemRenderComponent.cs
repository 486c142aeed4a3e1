using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Draws a dropped item: its shadow on the ground, then the sprite lifted by v2OffsetRenderPos.
    /// Items without a shadow of their own use the shared default shadow.
    /// </summary>
    public class ItemRenderComponent : StaticRenderComponent
    {
        public static Texture2D txDefaultShadow;

        public Texture2D txShadowTexture;
        public bool bUseCustomShadow = true;

        public static void Init(ContentManager Content)
        {
            txDefaultShadow = Content.Load<Texture2D>("Items/DropAppearance/hartass02");
        }

        public ItemRenderComponent(TransformComponent xTransform)
        {
            this.xTransform = xTransform;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            Texture2D txShadow = bUseCustomShadow ? txShadowTexture : txDefaultShadow;
            if (txShadow != null && txShadow != RenderMaster.txNullTex)
            {
                spriteBatch.Draw(txShadow, Utility.Vector2_ToInts(this.xTransform.v2Pos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), null, Color.White * this.fAlpha,
                    0f, Utility.PointToVector2(txShadow.Bounds.Center), 1f, SpriteEffects.None, 0f);
            }
            base.Render(spriteBatch);
        }
    }
}

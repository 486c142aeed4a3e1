/*
 * Keeps a shadow sprite under another entity, shrinking it as that entity's render offset rises,
 * until the entity is marked for destruction. OnAdd must run before Update, since Update uses the
 * shadow that OnAdd creates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Watchers
{
    public class AttachedShadow : Watcher
    {
        public IEntity xAttachedTo;
        public RenderComponent xAttachedRC;
        public StaticRenderComponent xShadow;
        public float fShadowAlpha = 1f;
        public float fShadowScale = 1f;

        public AttachedShadow(IEntity xAttachedEntity, RenderComponent xAttachedRC)
            : base()
        {
            this.xAttachedTo = xAttachedEntity;
            this.xAttachedRC = xAttachedRC;
        }

        public AttachedShadow(IEntity xAttachedEntity, RenderComponent xAttachedRC, float fShadowAlpha, float fShadowScale)
            : this(xAttachedEntity, xAttachedRC)
        {
            this.fShadowAlpha = fShadowAlpha;
            this.fShadowScale = fShadowScale;
        }

        public override void OnAdd()
        {
            xShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"));
            Program.game.xRenderMaster.RegisterShadowLayer(xShadow, 60);

            xShadow.xTransform = xAttachedRC.xTransform;
            xShadow.v2Offset = new Vector2(8, 3);
            xShadow.fAlpha = fShadowAlpha;
        }

        public override void Update()
        {
            if (this.xAttachedTo.bToBeDestroyed == true)
            {
                this.bToBeDestroyed = true;
                this.xShadow.Unregister();
                return;
            }

            // Progress counts how far the entity is lifted, in units of 8 upward: Y = -16 gives 2,
            // so the width becomes 0.9 - 0.4 = 0.5.
            float OffsetProgress = (this.xAttachedRC.v2OffsetRenderPos.Y) / (-8.0f);


            this.xShadow.v2Scale = new Vector2(0.9f - 0.2f * OffsetProgress, 1.0f);

            // Below half width the height shrinks too, to twice the width: Y = -20 gives width 0.4
            // and height 0.8, before fShadowScale is applied.
            if (this.xShadow.v2Scale.X < 0.5f)
            {
                this.xShadow.v2Scale.Y = 1.0f - 1.0f * (1.0f - (this.xShadow.v2Scale.X / 0.5f));
            }
            this.xShadow.v2Scale *= fShadowScale;
        }
    }
}

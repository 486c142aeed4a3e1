/*
 * Places forest props (trees, birches, rocks, signs, stumps) as static environment pieces. Each
 * public helper only picks a sprite name and a collider width and height, then hands off to
 * _TestLevel_AddForestProp. That method loads the sprite from the current region's content, ties
 * the sprite and an optional box collider to one shared transform, and registers the sprite for
 * sorted drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>The collider data of every attack, by category and animation id.</summary>
        public AttackPhaseCollection xAttackPhaseCollection = new AttackPhaseCollection();

        public void _TestLevel_AddTree(Vector2 v2Pos, string sTree, bool bCreateCollider)
        {
            _TestLevel_AddForestProp(v2Pos, sTree, bCreateCollider, 20, 10);
        }

        public void _TestLevel_AddTreeBirch(Vector2 v2Pos, string sTree, bool bCreateCollider)
        {
            _TestLevel_AddForestProp(v2Pos, sTree, bCreateCollider, 16, 8);
        }

        public void _TestLevel_AddRock(Vector2 v2Pos, string sRock, bool bCreateCollider)
        {
            _TestLevel_AddForestProp(v2Pos, sRock, bCreateCollider, 24, 14);
        }

        public void _TestLevel_AddSign(Vector2 v2Pos, bool bCreateCollider)
        {
            _TestLevel_AddForestProp(v2Pos, "Sign", bCreateCollider, 12, 6);
        }

        public void _TestLevel_AddStump(Vector2 v2Pos, bool bCreateCollider)
        {
            _TestLevel_AddForestProp(v2Pos, "TreeStump01", bCreateCollider, 20, 10);
        }

        public void _TestLevel_AddStumpBirch(Vector2 v2Pos, bool bCreateCollider)
        {
            _TestLevel_AddForestProp(v2Pos, "TreeStumpBirch01", bCreateCollider, 16, 8);
        }

        /// <summary>
        /// A forest sprite standing on v2Pos (its foot at the bottom middle), with an optional
        /// static box of iColW by iColH around its foot.
        /// </summary>
        private void _TestLevel_AddForestProp(Vector2 v2Pos, string sTexture, bool bCreateCollider, int iColW, int iColH)
        {
            StaticEnvironment xEnv = new StaticEnvironment();
            xEnv.xTransform = new TransformComponent(v2Pos);
            Texture2D tx = xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Forest/" + sTexture);
            xEnv.xRenderComponent = new StaticRenderComponent(tx);
            xEnv.xRenderComponent.fScale = 1f;
            // Integer division. For example, a 41x60 texture with iColH 10 gives an offset of (20,
            // 55), so an odd width drops its half pixel.
            xEnv.xRenderComponent.v2Offset = new Vector2(tx.Width / 2, tx.Height - iColH / 2);
            // The sprite reuses the prop's own transform, so moving xTransform moves the sprite
            // and the collider together.
            xEnv.xRenderComponent.xTransform = xEnv.xTransform;
            if (bCreateCollider)
            {
                xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(iColW, iColH, 0f, Vector2.Zero, xEnv.xTransform, 20f);
                xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                // When bCreateCollider is false, no collider is registered and the prop is only
                // drawn.
                xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
            }
            // The shared load-time height modifier is added whether or not a collider was made.
            xEnv.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
            xRenderMaster.RegisterSortedRenderComponent(xEnv.xRenderComponent);
        }
    }
}

/*
 * Draws one raindrop in screen space, with no camera offset. Its position scrolls with the in-game
 * frame count and wraps inside a 700 by 400 area. Nothing is drawn while the local player's X is
 * beyond 3000.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class RC_RainOverlay : RenderComponent
    {
        public Texture2D txTexturePath;
        public Vector2 v2StartPos;
        public int iCounter;
        public Vector2 v2ParallaxFactor;
        public override void Render(SpriteBatch spriteBatch)
        {
            if (Program.game.xLocalPlayer.xEntity.xTransform.v2Pos.X > 3000)
                return;

            // For example, at frame 100 with start (100, 50), the position becomes (400, 650),
            // wraps to (400, 250), and X is then mirrored to 300. Taking the frame count modulo
            // 10000 keeps the product bounded.
            Vector2 v2Additive = new Vector2(3, 6) * ((Program.game.xStateMaster.iInGameFrameUpdates) % 10000);
            Vector2 v2Pos = v2StartPos  + v2Additive;
            v2Pos.X = v2Pos.X % 700;
            v2Pos.Y = v2Pos.Y % 400;
            // Mirroring X makes the drops move left as frames increase while Y moves down.
            v2Pos.X = 700 - v2Pos.X;
            spriteBatch.Draw(txTexturePath, Utility.Vector2_ToInts(v2Pos), null, cColor * fAlpha * 0.8f, fRotation, Vector2.Zero, 1, SpriteEffects.None, 0);
        }

        public RC_RainOverlay(Vector2 v2ParallaxFactor)
        {
            this.v2ParallaxFactor = v2ParallaxFactor;
            enType = RenderComponent.ComponentType.StaticRenderComponent;
            
            iCounter = CAS.RandomInVisual.Next(3);
            txTexturePath = RenderMaster.contPlayerStuff.Load<Texture2D>("Bkg/Zone018_GhostShip/DalbedexBattle/raindrop");
        }
    }
}

/*
 * Draws a beam strip as a rendered component, animating it through four textures in a
 * back-and-forth cycle driven by how many times Render has run. Each Render ends the caller's
 * sprite batch and draws the beam with additive blending, or with alpha blending when the current
 * level is in the season temple region. It then restarts the batch with alpha blending so later
 * draws carry on. All four textures are loaded once in the constructor from the given asset path
 * prefix.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace SoG
{
    public class RC_BeamPart : RenderComponent
    {
        /// <summary>
        /// Height of the drawn source rectangle minus one: Render draws texture rows 0 through
        /// iLength.
        /// </summary>
        public int iLength;
        public Texture2D[] txTexturePaths = new Texture2D[4];
        public Texture2D txTexturePath;
        public Vector2 v2TargetScale = new Vector2(1f, 1f);
        public Vector2 v2StartPos;
        public float fProgress;
        public int iToFade;
        public bool bHidden =false;
        public RC_BeamPart(float fVirtualHeight,  float fBeamOffset, string sAssetPath)
        {
            enType = ComponentType.StaticRenderComponent;

            xTransform = new TransformComponent(Vector2.Zero);
            this.fVirtualHeight = fVirtualHeight + 5f; //Fake nudge

            // Set to the first frame so a texture is already assigned before the first Render
            // picks one.
            txTexturePath = RenderMaster.contPlayerStuff.Load<Texture2D>(sAssetPath + "beam01");
            txTexturePaths[0] = RenderMaster.contPlayerStuff.Load<Texture2D>(sAssetPath + "beam01");
            txTexturePaths[1] = RenderMaster.contPlayerStuff.Load<Texture2D>(sAssetPath + "beam02");
            txTexturePaths[2] = RenderMaster.contPlayerStuff.Load<Texture2D>(sAssetPath + "beam03");
            txTexturePaths[3] = RenderMaster.contPlayerStuff.Load<Texture2D>(sAssetPath + "beam04");
            // Vertical offset added to the screen position when drawing.
            v2OffsetRenderPos.Y = fBeamOffset;
        }
        public int iRenderCount;
        public override void Render(SpriteBatch spriteBatch)
        {
            // Counted even while hidden, so the animation phase keeps advancing when the beam is
            // not drawn.
            iRenderCount++;
            if (bHidden)
            {
                return;
            }
            v2StartPos = xTransform.v2Pos;
            // Frame index changes every 5 renders and runs 0,1,2,3,3,2,1,0 over 40 renders; for
            // example, iRenderCount 27 gives 5, and 5 folds to 7-5 = 2.
            int iProfitLack =iRenderCount / 5;
            iProfitLack = iProfitLack % 8;
            if (iProfitLack >= 4)
            {
                iProfitLack = 7 - iProfitLack;
            }
            txTexturePath = txTexturePaths[iProfitLack];


            // Blend state is fixed per Begin call, so the batch has to be ended before the beam
            // can use its own blending.
            spriteBatch.End();
            BlendState usedBlending = BlendState.Additive;
            if (Program.game.xLevelMaster.xCurrentLevel.enRegion == Level.WorldRegion.SeasonTemple)
            {
                usedBlending = BlendState.AlphaBlend;
            }
            spriteBatch.Begin(SpriteSortMode.Immediate, usedBlending, SamplerState.PointClamp, DepthStencilState.Default, null);
           
                            // Position is rounded to whole pixels and shifted by the camera's
                            // top-left; the source is 7 pixels wide and the origin (3,0) puts the
                            // pivot at the top centre for rotation.
                            spriteBatch.Draw(txTexturePath, Utility.Vector2_ToInts(v2StartPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft) + v2OffsetRenderPos, new Rectangle(0, 0, 7, iLength + 1), Color.White * fAlpha, fRotation, new Vector2(3f, 0f), v2Scale, SpriteEffects.None, 0);
           
            spriteBatch.End();
            // Restarts the batch with alpha blending so draws after this component run under that
            // state.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);


        }
    }
}

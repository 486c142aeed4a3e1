/*
 * Draws an animated crowd as a grid of 100-pixel tiles clipped to a stencil mask. Each Render
 * opens the stencil, picks one frame of the crowd sheet from the frame count, draws that frame
 * into every tile shifted by the camera, then closes the stencil.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Steamworks;

namespace SoG
{
    public class ArenaCrowdRC : RenderComponent
    {
        public Texture2D txStencilTextures;

        public int iCrowdTilesX = 11;
        public int iCrowdTilesY = 10;

        public Texture2D txCrowdTexture;

        /// <summary>
        /// The default arguments of 10 replace the field initializers, so a crowd built without
        /// sizes is 10 by 10, not 11 by 10.
        /// </summary>
        public ArenaCrowdRC(Texture2D txStencilTextures, Texture2D txCrowdTexture, int iCrowdTilesX = 10, int iCrowdTilesY = 10)
        {
            this.iCrowdTilesY = iCrowdTilesY;
            this.iCrowdTilesX = iCrowdTilesX;
            xTransform = new TransformComponent(Vector2.Zero);

            this.txCrowdTexture = txCrowdTexture;
            this.txStencilTextures = txStencilTextures;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            Program.game._RenderMaster_BeginStencil(txStencilTextures, Vector2.Zero, xCamera.v2TopLeft);

            int iSwitch = Program.game.iTrueFrameUpdates;
            // The frame advances every 5 true frame updates and wraps at 30, reading a 10-by-3
            // sheet of 100-pixel cells; at update 137, 137/5 = 27, giving column 7, row 2 and
            // source (700, 200).
            int iSwitchInt = iSwitch / 5 % 30;

            int iSwapsX = iSwitchInt % 10;
            int iSwapsY = iSwitchInt / 10;

            for (int i = 0; i < iCrowdTilesX; i++)
            {
                for (int ii = 0; ii < iCrowdTilesY; ii++)
                {
                    spriteBatch.Draw(txCrowdTexture, Utility.Vector2_ToInts(new Vector2(i * 100, ii * 100) - xCamera.v2TopLeft), new Rectangle (iSwapsX * 100, iSwapsY * 100, 100, 100), Color.White * 1f, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0f);
                }
            }

            Program.game._RenderMaster_EndStencil();
        }
    }
}

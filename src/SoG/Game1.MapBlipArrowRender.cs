#if !NO_STEAMWORKS
using Steamworks;
#endif
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SoG;

namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        private SpriteBatch spriteBatch;


        public void _InGameMenu_RenderMap_RenderArrow(float fScale, float fAlpha, Vector2 v2BlipPosition)
        {
            int iOffset = iTrueFrameUpdates % 60;
            int iPhase = iTrueFrameUpdates % 30;
            float fpc = (float)iPhase / 30;
            if (iOffset < 30) { iOffset = (int)((-fpc) * 5); } else { iOffset = (int)((-5) + fpc * 5); }
            spriteBatch.Draw(InGameMenu.txMap_Mark_Arrow,
                                    v2BlipPosition + new Vector2(iOffset - 8, 0),
                                    null,
                                    Color.White * fAlpha,
                                    0,
                                    new Vector2(12, 6),
                                    fScale,
                                    SpriteEffects.None,
                                    0);
        }
    }
}

/*
 * DebugZone_Update and DebugZone_Render both have empty bodies, so calling either one does
 * nothing.
 */
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Game1 : Game
    {
        public void DebugZone_Update()
        {
        }
        public void DebugZone_Render()
        {
        }
    }
}

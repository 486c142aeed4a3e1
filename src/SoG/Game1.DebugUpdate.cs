/*
 * DebugUpdate only calls ReleaseDebugUpdate, which returns whether or not bUseDebugInRelease is
 * set, so neither method has any effect.
 */
using System.Windows.Forms;
using Microsoft.Xna.Framework;

namespace SoG
{
    public partial class Game1 : Game
    {
        public void DebugUpdate()
        {
            ReleaseDebugUpdate();
        }
        public void ReleaseDebugUpdate()
        {
            if (!bUseDebugInRelease)
                return;
        }
    }
}

/*
 * DebugInitMonster has an empty body, so calling it has no effect.
 */
using System.Windows.Forms;
using Microsoft.Xna.Framework;

namespace SoG
{
    public partial class Game1 : Game
    {
        public void DebugInitMonster()
        {
        }
    }
}

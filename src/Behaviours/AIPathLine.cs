/*
 * An empty class with only a parameterless constructor; it holds no state.
 */
using Microsoft.Xna.Framework;

namespace Behaviours
{
    public class AIPathLine
    {
        public AIPathLine()
        {
        }
    }
}

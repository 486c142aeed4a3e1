/*
 * Enumerates puzzle identifiers; only one value, zero, is defined here.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class PuzzleCodex
    {
        public enum PuzzleEnum
        {
            FirstTestCave = 0, 
        }
    }
}

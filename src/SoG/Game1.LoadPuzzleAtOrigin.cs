/*
 * A three-argument overload is called with Vector2.Zero as the position, and the puzzle it returns
 * is passed back unchanged.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public partial class Game1 : Game
    {
        public IPuzzle _LevelLoading_LoadPuzzle(IPuzzle.PuzzleID enPuzzleID, bool bPuzzleOnly)
        { return _LevelLoading_LoadPuzzle(enPuzzleID, bPuzzleOnly, Vector2.Zero); }
    }
}

/*
 * Stores a position for one player's cloud in the active cutscene, indexed by player number, then
 * ends; that index must be valid in lv2CloudPositions.
 */
using Microsoft.Xna.Framework;
using SoG;

namespace CutsceneEvents
{
    public class SetCloudAnchor : CutsceneEvent
    {
        byte byPlayerNumber;
        Vector2 v2Pos;

        public SetCloudAnchor(byte byPlayerNumber, Vector2 v2Pos)
        {
            this.byPlayerNumber = byPlayerNumber;
            this.v2Pos = v2Pos;
        }

        public override void OnEnter()
        {
            Program.game.xCutsceneMaster.xActiveCutscene.lv2CloudPositions[byPlayerNumber] = v2Pos;
            bToBeDestroyed = true;
        }
    }
}

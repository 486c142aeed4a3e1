/*
 * Cutscene event that, on entering, sets the HP of every entry in the game's player dictionary to
 * that player's max HP.
 */
namespace CutsceneEvents
{
    public class FullHealthToAllPlayers : CutsceneEvent
    {
        public override void OnEnter()
        {
            foreach (SoG.PlayerView v in SoG.Program.GetTheGame().dixPlayers.Values)
            {
                v.xEntity.xBaseStats.iHP = v.xEntity.xBaseStats.iMaxHP;
            }
        }
    }
}

/*
 * Cutscene step that asks the game to preload assets for the given zone and region as soon as it
 * is entered. It then marks itself for removal, so it runs once.
 */
using Microsoft.Xna.Framework;
using SoG;

namespace CutsceneEvents
{
    /// <summary>
    /// Tells the game which zone to preload assets from
    /// </summary>
    public class BeginPreLoad : CutsceneEvent
    {
        public SoG.Level.ZoneEnum enZone;
        public SoG.Level.WorldRegion enRegion;

        public BeginPreLoad(SoG.Level.ZoneEnum enZone, SoG.Level.WorldRegion enRegion)
        {
            this.enZone = enZone;
            this.enRegion = enRegion;
        }

        public override void OnEnter()
        {
            Program.game._LevelLoading_PrePreLoadAssets(enZone, enRegion);
            bToBeDestroyed = true;
        }
    }
}

/*
 * Counts updates and, on the 50th, moves the bishop NPC to (285, 172), which is (320, 180) offset
 * by (-35, -8). It then spawns the bishop's appear-smoke effect at that spot with a virtual height
 * of 1.
 */
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class SpawnBishopForFloorBet : Watcher
    {
        private int iCounter;
        private SoG.NPC xBishop;

        public SpawnBishopForFloorBet(SoG.NPC xBishop)
        {
            this.xBishop = xBishop;
        }

        public override void Update()
        {
            iCounter++;

            if (iCounter == 50)
            {
                Vector2 v2Target = new Vector2(320, 180) + new Vector2(-35, -8);
                xBishop.xTransform.SetBoth(v2Target);

                SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xBishop.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_AppearSmokeA, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = 1f;
            }

        }
    }
}

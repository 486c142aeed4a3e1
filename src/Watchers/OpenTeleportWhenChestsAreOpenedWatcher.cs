/*
 * Polls a list of chests each frame. Once every chest reports opened, it spawns a teleport field
 * at a set position that leads to a given zone. It then flags itself for destruction, so the field
 * is created only once.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Watchers
{
    public class OpenTeleportWhenChestsAreOpenedWatcher : Watcher
    {
        public Vector2 v2TelePos;
        public SoG.Level.ZoneEnum enZoneTo;

        public List<SoG.BasicChest> lxChests;

        public OpenTeleportWhenChestsAreOpenedWatcher(Vector2 v2TelePos, SoG.Level.ZoneEnum enZoneTo, List<SoG.BasicChest> lxChests)
        {
            this.v2TelePos = v2TelePos;
            this.enZoneTo = enZoneTo;
            this.lxChests = lxChests;
        }

        public override void Update()
        {
            for (int i = 0; i < this.lxChests.Count; i++)
            {
                // Any unopened chest ends this frame's check. An empty list passes at once.
                if (!lxChests[i].bHasBeenOpened)
                {
                    return;
                }
            }

            SoG.TeleportField xTele = (SoG.TeleportField)SoG.Program.game._EntityMaster_AddDynamicEnvironment((SoG.DynamicEnvironmentCodex.ObjectTypes)415, v2TelePos);
            xTele.SetInfo(enZoneTo, 0, new SoG.PlayerView());
            bToBeDestroyed = true;
        }
    }
}

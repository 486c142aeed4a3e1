/*
 * Switches to a given zone after iZoneDelay Updates, passing the entry point and the special byte
 * to the level switch.
 */
using Microsoft.Xna.Framework;
using SoG;

namespace Watchers
{
    public class ZoneInXFrames : Watcher
    {
        public Level.ZoneEnum enZone;
        public byte byEntryPoint;
        public byte bySpecial;
        public int iZoneDelay;


        public ZoneInXFrames(Level.ZoneEnum enZone, byte byEntryPoint, byte bySpecial, int iZoneDelay)
        {
            this.enZone = enZone;
            this.iZoneDelay = iZoneDelay;
            this.bySpecial = bySpecial;
            this.byEntryPoint = byEntryPoint;
        }

        public override void Update()
        {
            // The decrement comes first, so a delay of 1 switches on the first Update. Removal is
            // flagged in the same step as the switch request.
            this.iZoneDelay--;
            if (this.iZoneDelay <= 0)
            {
                Program.game._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(this.enZone), this.byEntryPoint, this.bySpecial, -1, Level.ZoneEnum.None, false);
                bToBeDestroyed = true;
            }
        }
    }
}

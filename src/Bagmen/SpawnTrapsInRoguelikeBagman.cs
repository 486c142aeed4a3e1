/*
 * Spawns one trap of a set type at a random free point inside a rectangle every iInterval frames,
 * while the room's gates are closed and no cutscene is playing. Points come from the logic random
 * stream and are rerolled when they hit static collision.
 */
using Microsoft.Xna.Framework;

namespace Bagmen
{
    public class SpawnTrapsInRoguelikeBagman : Bagman
    {
        public OpenGatesAtRoomClear xRoomClear;
        public int iInterval = 0;
        public int iCounter = 0;

        public SoG.DynamicEnvironmentCodex.ObjectTypes enTrap = SoG.DynamicEnvironmentCodex.ObjectTypes.Null;
        public Rectangle recSpawnRec = Rectangle.Empty;

        public SpawnTrapsInRoguelikeBagman(OpenGatesAtRoomClear xRoomClearBag, SoG.DynamicEnvironmentCodex.ObjectTypes enTrap, Rectangle recSpawnRec, int iInterval)
        {
            this.xRoomClear = xRoomClearBag;

            this.enTrap = enTrap;
            this.recSpawnRec = recSpawnRec;
            this.iInterval = iInterval;
        }

        public override void Update()
        {
            if (SoG.Program.game.xCutsceneMaster.bInCutscene)
                return;

            if (xRoomClear.bOpened)
                return;

            this.iCounter++;

            // Spawns on frames that are multiples of iInterval, for example 120, 240 and 360 for
            // an interval of 120.
            if (this.iCounter > 0 && this.iCounter % iInterval == 0)
            {
                // Next(Width) returns 0 to Width-1, so a point never falls on the rectangle's
                // right or bottom edge.
                Vector2 spawnV = new Vector2(recSpawnRec.X + SoG.CAS.RandomInLogic.Next(recSpawnRec.Width), recSpawnRec.Y + SoG.CAS.RandomInLogic.Next(recSpawnRec.Height));

                int iMaxReps = 0;
                // The first point plus up to 31 rerolls are tested; if every one overlaps static
                // collision, this interval spawns nothing.
                while (SoG.Program.game._CollisionMaster_CheckVsStatic(spawnV, 10, 1))
                {
                    if (iMaxReps > 30)
                        return;   //Arrival spot out of bounds probably

                    //If wall was on top of target, it wouldn't arrive in a proper location in this spot since this would be freeze-locked (or valid pos isn't reached in 30 loops)
                    spawnV = new Vector2(recSpawnRec.X + SoG.CAS.RandomInLogic.Next(recSpawnRec.Width), recSpawnRec.Y + SoG.CAS.RandomInLogic.Next(recSpawnRec.Height));
                    iMaxReps++;
                }

                // Delayed ice thorns get base damage 20; replicating thorns get a replication
                // count of 4, or 5 when DifficultySetting is above 0, with 300 as the second
                // value; any other type spawns with its defaults.
                if (this.enTrap == SoG.DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_IceMice_Delayed)
                {
                    SoG.DamagingCrateArchetype t = (SoG.DamagingCrateArchetype)SoG.Program.game._EntityMaster_AddDynamicEnvironment(enTrap, spawnV);
                    t.xAttackPhase.xStats.iBaseDamage = 20;
                }
                else if(this.enTrap == SoG.DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_Spawner)
                {
                    SoG.ReplicatingThorn r = (SoG.ReplicatingThorn)SoG.Program.game._EntityMaster_AddDynamicEnvironment(enTrap, spawnV);
                    r.SetReplicationInfo(4 + (SoG.CAS.DifficultySetting > 0 ? 1 : 0), 300);
                }
                else
                    SoG.Program.game._EntityMaster_AddDynamicEnvironment(enTrap, spawnV);
            }
        }
    }
}

/*
 * Launches crow swarm spells from a fixed point at set intervals while a roguelike room is still
 * closed, and tells them to die once the room's gates open. Update does nothing during cutscenes
 * or on clients. Swarm angle and seed come from a Random seeded with the current room's seed, so
 * the same room gives the same sequence.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Bagmen
{
    public class SpawnBatsInRoguelikeBagman : Bagman
    {
        public OpenGatesAtRoomClear xRoomClear;
        public int iInterval = 0;
        public int iCounter = 0;
        bool bSwarmsDespawned = false;

        List<SoG._EnemySpells_CrowSwarm> lxActiveSwarms = new List<SoG._EnemySpells_CrowSwarm>();
        private int iParTime;
        public Random rand;

        public SpawnBatsInRoguelikeBagman(OpenGatesAtRoomClear xRoomClearBag, int iInterval, int iParTime)
        {
            this.xRoomClear = xRoomClearBag;            
            this.iInterval = iInterval;
            this.iParTime = iParTime;
            this.rand = new Random(SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed);
        }

        public override void Update()
        {
            if (SoG.Program.game.xCutsceneMaster.bInCutscene)
                return;

            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                return;

            if (xRoomClear.bOpened)
            {
                // Active swarms are told to die only once; after that every frame just returns.
                if (!bSwarmsDespawned)
                {
                    foreach (SoG._EnemySpells_CrowSwarm r in lxActiveSwarms)
                        r.SetToDie();
                    bSwarmsDespawned = true;
                }
                    
                return;
            }

            iCounter++;

            // Spawns when iCounter's remainder by iInterval is 60 and the counter is below
            // iParTime*2 - 200; interval 300 with par 600 spawns at 60, 360, 660 and 960, and an
            // interval of 60 or less never gives a remainder of 60.
            if(iCounter % iInterval == 60 && iCounter < iParTime * 2 - 200)
            {
                float f = (float)Math.PI * 2f * (float)rand.NextDouble();

                Vector2 spawnPos = new Vector2(320, 170);
                int iSeed = rand.Next(1000);
                int iStart = 50;

                // The spawn position, angle, seed and start delay go into the spell's float array
                // and are also set on the instance directly.
                SoG._EnemySpells_CrowSwarm xCrowSwarm = (SoG._EnemySpells_CrowSwarm)SoG.Program.game._EntityMaster_AddSpellInstance(SoG.SpellCodex.SpellTypes._EnemySpells_CrowSwarm,
                    this, spawnPos + new Vector2(0, -5), true, new float[] { spawnPos.X, spawnPos.Y, f, iSeed, iStart });
                xCrowSwarm.iSeed = iSeed;
                xCrowSwarm.iStartup = iStart;
                xCrowSwarm.fStartRotation = f;
                xCrowSwarm.SetOwner(spawnPos);

                lxActiveSwarms.Add(xCrowSwarm);
            }
        }
    }
}

/*
 * Spawns ambient lizards and tumbleweeds on tick-counted schedules, using lists of spawn points
 * filled through AddTumbleSpawn and AddLizardSpawn. Only a non-client runs Update. It frees lizard
 * slots whose lizard reached flee state 10. While fewer than iMaxNumberOfLizards are out, it waits
 * a random delay and then places a lizard at a random free slot away from players. It sends
 * instruction 0 so clients create the same lizard under the same ID. Tumbleweeds come either from
 * one shared timer that picks a random spawn point, or from one timer per point.
 */
using Microsoft.Xna.Framework;
using SoG;
using System;
using System.Collections.Generic;
using System.Linq;
using Watchers;


namespace Bagmen
{
    public class TumbleWeedAndLizardSpawnBagman : Bagman
    {
        /// <summary>
        /// One tumbleweed spawn point; iCounter counts Update ticks since the last Reset, and a
        /// spawn happens when it equals iNextSpawn.
        /// </summary>
        public class TumbleSpawn
        {
            public Vector2 v2SpawnPos;
            public int iMinInterval;
            public int iMaxInterval;
            public int ibitLayer;
            public float fVirtualHeight;

            public int iCounter;
            public int iNextSpawn;

            public TumbleSpawn(Vector2 v2SpawnPos, int iMinInterval, int iMaxInterval, int ibitLayer, float fVirtualHeight)
            {
                this.v2SpawnPos = v2SpawnPos;
                this.iMinInterval = iMinInterval;
                this.iMaxInterval = iMaxInterval;
                this.ibitLayer = ibitLayer;
                this.fVirtualHeight = fVirtualHeight;

                Reset();
            }

            public void Reset()
            {
                // The next delay is iMinInterval plus a random offset drawn with Next(iMaxInterval
                // - iMinInterval), and the tick count restarts at zero.
                iNextSpawn = iMinInterval + CAS.RandomInLogic.Next(iMaxInterval - iMinInterval);
                iCounter = 0;
            }
        }

        /// <summary>
        /// One lizard slot: a lizard appears at v2SpawnPos and heads for a random point inside
        /// recPossibleTargetLocs, and xCurrentLizard stays null while the slot is free.
        /// </summary>
        public class LizardSpawn
        {
            public Vector2 v2SpawnPos;
            public Rectangle recPossibleTargetLocs;
            public int ibitLayer;
            public float fVirtualHeight;

            public AmbientLizard xCurrentLizard;

            public LizardSpawn(Vector2 v2SpawnPos, Rectangle recPossibleTargetLocs, int ibitLayer, float fVirtualHeight = 0, AmbientLizard xCurrentLizard = null)
            {
                this.v2SpawnPos = v2SpawnPos;
                this.recPossibleTargetLocs = recPossibleTargetLocs;
                this.ibitLayer = ibitLayer;
                this.xCurrentLizard = xCurrentLizard;
                this.fVirtualHeight = fVirtualHeight;
            }
        }

        /// <summary>
        /// Cap on lizards out at once; Update counts occupied slots, so the number of lizard slots
        /// also limits it.
        /// </summary>
        public int iMaxNumberOfLizards = 2;
        /// <summary>
        /// Ticks counted toward iNextLizardSpawnDelay; it only advances while the count is below
        /// the cap.
        /// </summary>
        public int iLizardCounter;
        public int iMinLizardSpawnDelay = 300;
        public int iMaxLizardSpawnDelay = 600;
        public int iNextLizardSpawnDelay = 300;

        public List<LizardSpawn> lxLizardSpawns = new List<LizardSpawn>();

        /// <summary>
        /// When true, only lxTumbleSpawns[0] keeps time, so at least one tumble spawn must be added
        /// before Update runs.
        /// </summary>
        public bool bAllTumbleUseSameTimer = true;
        public List<TumbleSpawn> lxTumbleSpawns = new List<TumbleSpawn>();

        public void AddTumbleSpawn(TumbleSpawn x)
        {
            this.lxTumbleSpawns.Add(x);
        }

        public void AddLizardSpawn(LizardSpawn x)
        {
            this.lxLizardSpawns.Add(x);
        }

        public override void OnAdd()
        {

        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            //spawn new lizard on client as result of server spawn
            if (byInstructionID == 0)
            {
                // The parameter layout matches the server's call in Update: type, spawn X and Y,
                // target X and Y, layer, virtual height and entity ID.
                ushort usType = (ushort)afParams[0];
                Vector2 v2Initial = new Vector2(afParams[1], afParams[2]);
                Vector2 v2Target = new Vector2(afParams[3], afParams[4]);
                int ibitLayer = (int)afParams[5];
                float fVirtualHeight = afParams[6];
                ushort usID = (ushort)afParams[7];

                // Uses the server's ID so both sides address the same lizard.
                AmbientLizard ambientLizard0 = (AmbientLizard)Program.game._EntityMaster_AddDynamicEnvironment(usID, (DynamicEnvironmentCodex.ObjectTypes)usType, v2Initial, fVirtualHeight, ibitLayer); 
                ambientLizard0.SetInfo(v2Target, ibitLayer);
                ambientLizard0.xRenderComponent.fVirtualHeight = fVirtualHeight;
            }
        }


        public override void Update()
        {
            // Clients spawn nothing here; their lizards come only through instruction 0.
            if (CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                return;

            int iCount = 0;
            foreach (LizardSpawn x in lxLizardSpawns)
            {
                // A lizard in flee state 10 releases its slot and does not count toward the cap.
                if (x.xCurrentLizard != null && x.xCurrentLizard.iFleeState == 10)
                {
                    x.xCurrentLizard = null;
                }
                else if (x.xCurrentLizard != null)
                    iCount++;
            }

            if (iCount < iMaxNumberOfLizards)
            {
                iLizardCounter++;
                // With the default fields, the next delay is 300 plus an offset drawn with
                // Next(300), and the counter restarts from 0.
                if (iLizardCounter == iNextLizardSpawnDelay)
                {
                    iLizardCounter = 0;

                    iNextLizardSpawnDelay = iMinLizardSpawnDelay + CAS.RandomInLogic.Next(iMaxLizardSpawnDelay - iMinLizardSpawnDelay);

                    // Works on a copy so that dropping occupied slots leaves lxLizardSpawns
                    // intact; RemoveAt(i--) rechecks the element that slides into index i.
                    List<LizardSpawn> lxList = lxLizardSpawns.ToList();
                    for (int i = 0; i < lxList.Count; i++)
                    {
                        if (lxList[i].xCurrentLizard != null)
                        {
                            lxList.RemoveAt(i--);
                        }
                    }

                    // With no free slot, the method returns here, which also skips this tick's
                    // tumbleweed update.
                    if (lxList.Count == 0)
                        return;
                    LizardSpawn xChosenSpawn = lxList[CAS.RandomInLogic.Next(lxList.Count)];

                    Vector2 v2Target = Utility.RandomizePositionInsideRectangle(xChosenSpawn.recPossibleTargetLocs, CAS.RandomInLogic);

                    // If any player is within 85 of the spawn point or the target, nothing spawns;
                    // the counter is already reset, so the next try waits a full new delay.
                    if (Program.game._Player_CheckIfSomeoneIsCloseToPosition(xChosenSpawn.v2SpawnPos, 85) != null
                    || Program.game._Player_CheckIfSomeoneIsCloseToPosition(v2Target, 85) != null)
                    { }
                    else
                    {
                        DynamicEnvironmentCodex.ObjectTypes oType = DynamicEnvironmentCodex.ObjectTypes.AmbientLizard_Yellow;

                        // Red replaces yellow when RandomInVisual.Next(3) returns 0; this draw
                        // uses a different generator from the logic draws above.
                        if (CAS.RandomInVisual.Next(3) == 0)
                            oType = DynamicEnvironmentCodex.ObjectTypes.AmbientLizard_Red;

                        AmbientLizard ambientLizard0 = (AmbientLizard)Program.game._EntityMaster_AddDynamicEnvironment(oType, xChosenSpawn.v2SpawnPos);
                        ambientLizard0.SetInfo(v2Target, xChosenSpawn.ibitLayer);
                        ambientLizard0.xRenderComponent.fVirtualHeight = xChosenSpawn.fVirtualHeight;
                        // Recording the lizard marks the slot as taken until it reaches flee state
                        // 10.
                        xChosenSpawn.xCurrentLizard = ambientLizard0;

                        SendNetworkInstruction(0, (ushort)oType, xChosenSpawn.v2SpawnPos.X, xChosenSpawn.v2SpawnPos.Y, v2Target.X, v2Target.Y, xChosenSpawn.ibitLayer, ambientLizard0.xRenderComponent.fVirtualHeight, ambientLizard0.iID);
                    }
                }
            }

            if (bAllTumbleUseSameTimer)
            {
                // Shared timer: only entry 0's counter and delay are used, but the spawn point is
                // picked at random among all entries.
                lxTumbleSpawns[0].iCounter++;
                if (lxTumbleSpawns[0].iCounter == lxTumbleSpawns[0].iNextSpawn)
                {
                    int iChosen = CAS.RandomInLogic.Next(lxTumbleSpawns.Count);
                    Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientTumbleWeed, lxTumbleSpawns[iChosen].v2SpawnPos, lxTumbleSpawns[iChosen].fVirtualHeight, lxTumbleSpawns[iChosen].ibitLayer);

                    // Only entry 0 is reset, and no fade-in watcher is added here, unlike the
                    // per-point branch.
                    lxTumbleSpawns[0].Reset();
                    return;
                }
            }
            else
            {
                // Each point runs its own timer, so several points may spawn in the same tick.
                for (int i = 0; i < lxTumbleSpawns.Count; i++)
                {
                    lxTumbleSpawns[i].iCounter++;
                    if (lxTumbleSpawns[i].iCounter == lxTumbleSpawns[i].iNextSpawn)
                    {
                        DynamicEnvironment xTumble = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientTumbleWeed, lxTumbleSpawns[i].v2SpawnPos, lxTumbleSpawns[i].fVirtualHeight, lxTumbleSpawns[i].ibitLayer);
                        // Each tumbleweed from this branch gets a fade-in watcher on its render
                        // component.
                        Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xTumble.xRenderComponent, 12, 1, 0, 0), true);
                        lxTumbleSpawns[i].Reset();
                    }
                }
            }
        }
    }
}

/*
 * Spawns poison flower enemies at random points inside a spawn rectangle at a fixed frame
 * interval, on every machine except network clients. Update first waits out cutscenes, the active
 * flag and a start delay. It then counts frames and spawns one flower each time the counter
 * reaches a multiple of iSpawnEvery. In roguelike mode it switches itself off once the current
 * room is completed. Each flower drops no loot, is set to level zero, may get an overridden
 * attack, is kept inside a home rectangle and fades in.
 */
using Microsoft.Xna.Framework;
using SoG;
using Watchers;
using Microsoft.Xna.Framework.Graphics;
using CAS = SoG.CAS;


namespace Bagmen
{
    public class RogueSpawnExplodingFlowers : Bagman
    {
        public int iSpawnEvery = 60;
        private int iCounter = 0;
        public bool bActive = true;

        public int iATK = -1;

        public int iDelayBeforeSpawnStart = 0;

        public Rectangle recSpawnRectangle = new Rectangle(203, 133, 14 * 16 + 1, 9 * 16 + 5);
        public Rectangle recHomeRectangle = new Rectangle(152, 102, 329, 228);
        public override void Update()
        {
            if (Program.game.xCutsceneMaster.bInCutscene)
            {
                return;
            }
            if (!bActive)
            {
                return;
            }

            // Post-decrement means a delay of 3 skips exactly three updates (3, 2, 1 pass; 0 does
            // not). After that the value keeps falling below zero each frame.
            if (iDelayBeforeSpawnStart-->0)
            {
                return;
            }

            // Clients spawn nothing; the host's flowers stand.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                if (CAS.CurrentRoom.bCompleted)
                {
                    // Clearing the flag takes effect from the next update; this frame can still
                    // spawn one flower.
                    bActive = false;
                }
            }

            iCounter++;

            // With the default of 60, flowers appear on counted frames 60, 120 and so on.
            // iSpawnEvery must be nonzero.
            if (iCounter % iSpawnEvery == 0)
            {
                Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(recSpawnRectangle, CAS.RandomInLogic);
                Enemy xFlower = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower, v2Pos, 1);
                xFlower.bDropsAnyLoot = false;
                xFlower.xBaseStats.iLevel = 0;

                // The default of -1, or zero, leaves the enemy's own attack in place; only a
                // positive value replaces it.
                if (iATK > 0)
                {
                    xFlower.xBaseStats.iBaseATK = iATK;
                }

                if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                {
                    Program.game._Enemy_SendAdjustedRewardsToClients(xFlower);
                }
                xFlower.xBehaviour.recHomeRectangle = recHomeRectangle;

                Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xFlower.xRenderComponent, 20, 1, 0, 0), true);
            }
        }
    }
}

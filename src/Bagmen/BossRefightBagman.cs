/*
 * Runs one arena boss refight: enemies handed to AttachEnemy are tracked, and once every one of
 * them is defeated a teleport field back to the arena reception is spawned and the music stops.
 * Only a non-client instance decides when the fight ends. Its Update calls Finish, which sends
 * instruction 10 with the chosen spawn index, and clients replay Finish through OnInstruction. The
 * static helpers scale an enemy's HP and attack to the main character's level. They use a baseline
 * HP table and the "ArenaScaling" value stored on the local player entity: 0 turns scaling off and
 * 2 adds five levels and doubles the attack bonus.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using SoG;

namespace Bagmen
{
    public class BossRefightBagman : Bagman
    {
        public int iParTime = 0;

        /// <summary>
        /// Enemies whose defeat ends the fight. If the list is empty, bDone stays true, so the
        /// first eligible Update finishes at once.
        /// </summary>
        public List<Enemy> lxEnemiesToDie = new List<Enemy>();

        /// <summary>
        /// When false, Update never calls Finish, but an incoming instruction 10 still does.
        /// </summary>
        public bool bAllowFinish = true;

        public float fTeleportVirtualHeight;
        
        /// <summary>
        /// Spawn points for the teleport field: index 0 or any negative index picks A, and any
        /// positive index picks B.
        /// </summary>
        public Vector2 v2TeleportLocA, v2TeleportLocB;

        public void SetTeleportSpawnLocations(Vector2 v2A, Vector2 v2B)
        {
            this.v2TeleportLocA = v2A;
            this.v2TeleportLocB = v2B;
        }

        public void AddBlockadeEffect(SortedAnimated xSorted)
        {
        }

        public void AttachEnemy(Enemy xOst)
        {
            // Attached enemies have their exp flag set as already awarded and their loot turned
            // off before they are tracked.
            xOst.bExpAwarded = true;
            xOst.bDropsAnyLoot = false;
            lxEnemiesToDie.Add(xOst);
        }

        /// <summary>
        /// Layer bits given to the teleport field's interact collider.
        /// </summary>
        public int ibitTeleportLayer = 1;

        public bool bFinished;

        public void Finish(int iTeleportLocation)
        {
            // The guard makes Finish run only once, so a second local or network call never spawns
            // a second field.
            if (bFinished) return;

            bFinished = true;
        
            Vector2 v2TeleLoc = v2TeleportLocA;
            if (iTeleportLocation > 0) v2TeleLoc = v2TeleportLocB;

            // teleport field
            TeleportField xTele = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BackToArenaReception, v2TeleLoc) as TeleportField;
            xTele.SetInfo(Level.ZoneEnum.EvergrindArenaReception, 2, new PlayerView());
            xTele.colInteractCollider.ibitLayers = ibitTeleportLayer;
            xTele.xDistortedRC.fVirtualHeight = fTeleportVirtualHeight;

            // stop music
            CAS.SoundSystem.StopSong(true);

            // networking
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // The index travels as a float parameter, and OnInstruction casts it back to int.
                SendNetworkInstruction(true, 10, iTeleportLocation);
            }
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 10)
            {
                this.Finish((int)afParams[0]);
            }
        }

        public override void Update()
        {
            if (bFinished) return;

            // server-side only do logic
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) return;

            if (!bAllowFinish) return;

            bool bDone = true;
            foreach (Enemy xEnemy in lxEnemiesToDie)
            {
                // There is no early break, so every entry is checked; a single undefeated enemy
                // keeps the fight running.
                if (!xEnemy.bDefeated) bDone = false;
            }

            if (bDone)
            {
                // The field spawns away from the player: if the local player stands within 80
                // units of A (say 50 away), Finish(1) places it at B.
                if (Vector2.Distance(v2TeleportLocA, CAS.LocalPlayer.xEntity.xTransform.v2Pos) < 80)
                {
                    this.Finish(1);
                }

                else
                {
                    this.Finish(0);
                }
            }
        }

        /// <summary>
        /// Level 0 is treated as 1, and levels 1 to 32 read the table directly. Higher levels
        /// extend the last entry by 500 per level, so level 35 gives 65000 + 500 * 3 = 66500. The
        /// level is expected to be zero or more.
        /// </summary>
        public static int GetBossHPBaselineByLevel(int iLevel)
        {
            List<int> liArenaBaselines = new List<int>() { 
                50,    100,     200,     350,    500,    800,    1000,     1500,     2200 ,    3000,    3800,     4500,     6000,     8000, 
               11000, 15000, 21000, 28000, 35000, 40000, 45000, 50000, 52000, 54000, 56000, 58000, 60000, 61000, 62000, 63000,
               64000, 65000
            };

            if (iLevel == 0) iLevel = 1;
            if (liArenaBaselines.Count >= iLevel)
            {
                return liArenaBaselines[iLevel - 1];
            }

            return (liArenaBaselines[liArenaBaselines.Count - 1] + 500 * (iLevel - liArenaBaselines.Count));
        }

        /// <summary>
        /// The ArenaScaling key is read before the zero check, so it must exist even when scaling
        /// is off. Example: input 20, source level 4 and player level 15 at scaling 1. The bias
        /// becomes 4 + (10 - 4) / 2 = 7, the difference is 8, and the result is 20 + 40 = 60.
        /// </summary>
        public static int RecalculateATK(int iInput, int iSourceLevel)
        {
            int iArenaScaling = (int)CAS.LocalPlayer.xEntity.dsfArbitraryTemporaryValues["ArenaScaling"];
            int iCurrentBias = Program.game.xGameSessionData.xMainCharacter.xViewStats.iLevel;
            if (iArenaScaling == 0) return iInput;

            int iSourceBias = iSourceLevel;
            if (iSourceBias < 10) iSourceBias += ((10 - iSourceBias) / 2);

            if (iArenaScaling == 2)
            {
                iCurrentBias += 5;
            }

            // The difference is clamped to at least 1, so a source above the player's level still
            // gains 5 attack, or 10 at scaling 2.
            int iDiff = Math.Max(1, iCurrentBias - iSourceBias);
            iInput += (iDiff * 5);
            if (iArenaScaling == 2)
            {
                iInput += (iDiff * 5);
            }

            return iInput;
        }
        
        public static void ScaleEnemy(Enemy xEnemy)
        {
            int iScaling = (int)CAS.LocalPlayer.xEntity.dsfArbitraryTemporaryValues["ArenaScaling"];
            ScaleEnemy(xEnemy, iScaling);
        }

        /// <summary>
        /// Example for a Normal enemy at level 4 with target 12 and scaling 1: the source becomes
        /// 7, then (14 + 12) / 3 = 8. The ratio is baseline(12) / baseline(8) = 4500 / 1500 = 3, so
        /// base max HP triples. Attack gains (12 - 8) * 5 = 20, and the level becomes 12.
        /// </summary>
        public static void ScaleEnemy(Enemy xEnemy, int iScaling, int iOverrideTargetLevel = -1)
        {
            if (iScaling == 0)
            {
                xEnemy.xBaseStats.iHP = xEnemy.xBaseStats.iMaxHP;
                return;
            }

            float fA = 0;
            int iTargetLevel = Program.game.xGameSessionData.xMainCharacter.xViewStats.iLevel;
            if (iOverrideTargetLevel != -1)
                iTargetLevel = iOverrideTargetLevel;

            if (iScaling == 2)
            {
                iTargetLevel += 5;
            }

            int iSourceLevel = xEnemy.xBaseStats.iLevel;
            if (xEnemy.xEnemyDescription.enCategory == EnemyDescription.Category.Normal)
            {
                // Low-level normal enemies are lifted halfway toward 10, then pulled a third of
                // the way toward the target unless they are already near it or at 18 or above.
                if (iSourceLevel < 10) iSourceLevel += (10 - iSourceLevel) / 2;

                if (iSourceLevel < iTargetLevel + 3 && iSourceLevel < 18)
                {
                    iSourceLevel = ((iSourceLevel * 2) + iTargetLevel) / 3;
                }
            }

            fA = GetBossHPBaselineByLevel(iSourceLevel);
            float fB = GetBossHPBaselineByLevel(iTargetLevel);

            float fRatio = fB / fA;

            xEnemy.xBaseStats.iBaseMaxHP = (int)(xEnemy.xBaseStats.iBaseMaxHP * fRatio);
            // HP is refilled after the max HP changes, so the enemy starts at full health.
            xEnemy.xBaseStats.iHP = xEnemy.xBaseStats.iMaxHP;

            int iDiff = Math.Max(1, iTargetLevel - iSourceLevel);
            xEnemy.xBaseStats.iBaseATK += (iDiff * 5);
            if (iScaling == 2)
            {
                xEnemy.xBaseStats.iBaseATK += (iDiff * 5);
            }

            // The stored level is overwritten, so scaling the same enemy again starts from the new
            // level.
            xEnemy.xBaseStats.iLevel = iTargetLevel;
        }
    }
}

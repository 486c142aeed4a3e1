/*
 * Runs a two-boss fight each frame. It reads both bosses' HP as fractions of their maximum, scales
 * xGigaSlime's defence by player count, speeds it up as its HP drops, and flags itself for removal
 * when both reach zero. On the server it spawns six guarded Ghosty enemies once either boss is
 * down. After a combined-HP threshold it keeps adding Halloweeds, up to a cap set by the gap
 * between the two HP fractions. Network instructions open or close a gate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bagmen
{
    public class Troll_MegaBattleOfDestiny : Bagman
    {
        public SoG.Gate xGate;
        public SoG.Boss xGigaSlime;
        public SoG.Boss xVilya;
        /// <summary>
        /// Set once the combined HP fraction drops below 1.25; nothing here clears it.
        /// </summary>
        public bool bRageMode;
        /// <summary>
        /// Frames elapsed in rage mode; the Halloweed spawn timing is taken modulo an interval of
        /// this count.
        /// </summary>
        private int iCounter;

        public List<SoG.Enemy> lxHalloweeds = new List<SoG.Enemy>();
        /// <summary>
        /// Ghosts are only ever added, never removed, so the ghost spawn block runs at most once
        /// per instance.
        /// </summary>
        public List<SoG.Enemy> lxGhosts = new List<SoG.Enemy>();

        public Troll_MegaBattleOfDestiny(SoG.Boss xGigaSlime, SoG.Boss xVilya)
        {
            this.xVilya = xVilya;
            this.xGigaSlime = xGigaSlime;
        }

        public override void Update()
        {
            float fGigaSlimeHPPercent;
            // Float division: an iMaxHP of zero gives infinity or NaN rather than throwing.
            fGigaSlimeHPPercent = (xGigaSlime.xBaseStats.iHP / (float)this.xGigaSlime.xBaseStats.iMaxHP);
            float fVilyaHPPercent;
            fVilyaHPPercent = (xVilya.xBaseStats.iHP / (float)this.xVilya.xBaseStats.iMaxHP);

            int iNumberOfPlayers;
            iNumberOfPlayers = SoG.Program.game.dixPlayers.Count;
            // Defence is three per player in the session; four players give a defence of 12.
            this.xGigaSlime.xBaseStats.iBaseDEF = iNumberOfPlayers*3;

            // The thresholds stack: below 0.75 only the animation speed changes, and below 0.50
            // the move speed changes too. Neither is reset if HP rises again.
            if (fGigaSlimeHPPercent < 0.75f)
            {
                this.xGigaSlime.xRenderComponent.fAnimationTimeWarp = 1.3f;
            }
            if (fGigaSlimeHPPercent < 0.50f)
            {
                this.xGigaSlime.xBaseStats.fCurrentMoveSpeedMod = 1.5f;
            }

            // Fires only when both fractions together are zero or less.
            if (fGigaSlimeHPPercent + fVilyaHPPercent <= 0f)
            {
                this.bToBeDestroyed = true;
            }

            float iMaxHallowedCount;
            // The cap grows as the slime falls behind the other boss. With slime 0.4 and xVilya
            // 0.6 it is 3 − (−0.2 × 2) = 3.4, which truncates to 3, plus one, for up to 4
            // Halloweeds. With slime 1.0 and xVilya 0.0 it is 1, allowing up to 2.
            iMaxHallowedCount = 3f - ((fGigaSlimeHPPercent-fVilyaHPPercent)*2f);

            if (SoG.Program.game.xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                if (fGigaSlimeHPPercent <= 0f || fVilyaHPPercent <= 0f)
                {
                    // The check is on list size, so once six ghosts exist they are not replaced
                    // even after dying.
                    if (this.lxGhosts.Count == 0)
                    {
                        Random random;
                        random = SoG.Program.game.randomInLogic;
                        for (int i = 0; i < 6; i++)
                        {
                            int iSpawnX;
                            iSpawnX = random.Next(360) + 340; // 340 to 699
                            int iSpawnY;
                            iSpawnY = random.Next(300) + 304; // 304 to 603

                            SoG.Enemy newE;
                            newE = SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Ghosty,
                                new Microsoft.Xna.Framework.Vector2(iSpawnX, iSpawnY),
                                1, 0f, false, 0);
                            newE.xBaseStats.bUltimateGuard = true;
                            this.lxGhosts.Add(newE);
                        }
                    }
                }
            }

            if (!this.bRageMode)
            {
                // For example, 0.6 + 0.6 = 1.2 switches it on. Counting and spawning begin on the
                // next frame, because this is the non-rage branch.
                if (fGigaSlimeHPPercent + fVilyaHPPercent < 1.25f)
                {
                    this.bRageMode = true;
                    
                }
            }
            else
            {
                if (SoG.Program.game.xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    int iCheckInterval;
                    // Combined HP 1.2 gives 1800 frames, 0.5 gives 1100 and 0 gives 600, so the
                    // interval stays positive for non-negative HP. The check runs before the
                    // increment with a counter starting at 0, so the first rage frame can spawn
                    // immediately. The interval is recomputed every frame, so gaps between spawns
                    // need not equal any single interval.
                    iCheckInterval = (int)((1000f * (fGigaSlimeHPPercent + fVilyaHPPercent)) + 600f);
                    if (this.lxHalloweeds.Count < ((int)iMaxHallowedCount+1) && this.iCounter % iCheckInterval == 0)
                    {
                        Random random;
                        random = SoG.Program.game.randomInLogic;
                        int iSpawnX;
                        iSpawnX = random.Next(360) + 340; // 340 to 699
                        int iSpawnY;
                        iSpawnY = random.Next(300) + 304; // 304 to 603

                        SoG.Enemy newE;
                        newE = SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Halloweed,
                            new Microsoft.Xna.Framework.Vector2(iSpawnX, iSpawnY),
                            1, 0f, false, 0);
                        // Each spawned Halloweed is set to level 0 and drops no loot.
                        newE.xBaseStats.iLevel = 0;
                        newE.bDropsAnyLoot = false;
                        this.lxHalloweeds.Add(newE);
                    }
                }
                // Incremented on every role, though only the server's spawn check reads it.
                this.iCounter++;
            }

            // RemoveAt(i--) steps back one slot so the element that slides into slot i is checked
            // as well. This runs on every role and prunes destroyed Halloweeds, freeing room under
            // the cap.
            for (int i = 0; i < this.lxHalloweeds.Count; i++)
            {
                if (this.lxHalloweeds[i].bToBeDestroyed)
                {
                    this.lxHalloweeds.RemoveAt(i--);
                }
            }
        }

        /// <summary>
        /// Called when any client receives this Bagman instruction.
        /// If you're the server, you should send a corresponding instruction to each other client.
        /// </summary>
        /// <param name="byInstructionID">Identifies the instruction and helps decode params.</param>
        /// <param name="afParams">Any parameters that go along with the instruction.</param>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // xGate must be assigned before any instruction arrives. 0 and 2 both open it, 1
            // closes it, and other numbers are ignored.
            if (byInstructionID == 0)
            {
                xGate.Open();
            }

            if (byInstructionID == 1)
            {
                xGate.Close();
            }

            if (byInstructionID == 2)
            {
                xGate.Open();
            }
        }
    }
}

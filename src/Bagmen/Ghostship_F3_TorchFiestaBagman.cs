/*
 * Runs a torch puzzle over four rounds; after the last round it moves the torches into a final
 * layout and opens the fenced area. Update checks every tick whether all lxTorches are lit. If so,
 * the host increments iStage and calls CurrentSolved, and clients mirror this through instruction
 * 1. CurrentSolved queues the next round's target positions. Update then spends a 160-tick
 * transition spawning any extra torches, gliding every torch to its target and rearming them.
 * After round four, Complete (also sent as instruction 0) supplies six final positions, drops the
 * fences and colliders, defeats the mask and sets the cleared flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Watchers;

namespace Bagmen
{
    public class Ghostship_F3_TorchFiestaBagman : Bagman
    {
        /// <summary>
        /// Number of rounds solved: 0 until the first solve, 4 when all are done.
        /// </summary>
        public int iStage;
        public int iCounter;
        /// <summary>
        /// Ticks since the latest solve, starting at 1; 0 means no transition is running.
        /// </summary>
        public int iTimeSinceSolve;
        /// <summary>
        /// True from a solve until its transition ends, so the lit check cannot count the same
        /// round twice.
        /// </summary>
        public bool bWaitingForNextSetup = false;
        public List<Collider> lcolFightColliders = new List<Collider>();
        public List<SortedAnimated> lxSpears = new List<SortedAnimated>();
        /// <summary>
        /// Must be assigned before use: Update calls WakeUp at tick 180 of stage 0, and Complete
        /// calls Defeated.
        /// </summary>
        public _EnemySpells_DashingTwilightMask xMask;

        public List<GhostShipTorch> lxTorches = new List<GhostShipTorch>();

        int iSpearCounter;

        /// <summary>
        /// Torch positions captured when the move begins, index-aligned with lxTorches and
        /// lv2NextPatternPositions.
        /// </summary>
        public List<Vector2> lv2NextPatternSTARTPositions = new List<Vector2>();
        /// <summary>
        /// Targets for the next layout, index-aligned with lxTorches. The list is cleared when a
        /// normal round's move ends.
        /// </summary>
        public List<Vector2> lv2NextPatternPositions = new List<Vector2>();
        /// <summary>
        /// Value given to each torch's iSetLitCounterLMAO when a new round begins: 200 after round
        /// 1, and 350 after rounds 2 and 3.
        /// </summary>
        public int iNextPatternTorchTimer;

        /// <summary>
        /// Places the three starting torches in a row at y 201. All share a lit time of 60 but get
        /// different second SetInfo values. Then come the spear fences and two outline colliders.
        /// </summary>
        public override void OnAdd()
        {
            GhostShipTorch torch;

            int iLitTime = 60;

            torch =
                Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.GhostShipTorch,
                                                                 new Vector2(266f, 201f)) as GhostShipTorch;
            torch.SetInfo(iLitTime, 60);
            lxTorches.Add(torch);

            torch =
                Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.GhostShipTorch,
                                                                 new Vector2(314f, 201f)) as GhostShipTorch;
            torch.SetInfo(iLitTime, 90);
            lxTorches.Add(torch);

            torch =
                Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.GhostShipTorch,
                                                                 new Vector2(365f, 201f)) as GhostShipTorch;
            torch.SetInfo(iLitTime, 120);
            lxTorches.Add(torch);

            for (int i = 0; i < 3; i++)
            {
                lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(312 + 7 * i, 150f),
                                                                                     SortedAnimated.SortedAnimatedEffects
                                                                                         ._Blocks_SpearFence_Small,
                                                                                     RenderMaster.SubRenderLayer.
                                                                                         Unregistered,
                                                                                     Level.WorldRegion.NotLoaded)));
            }

            for (int i = 0; i < 5; i++)
            {
                // The middle three fences (i = 1..3) are shifted one pixel, to x 185.
                lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(
                                                                      new Vector2(184 + ((i >= 1 && i <= 3) ? 1 : 0),
                                                                                  197 + 5 * i),
                                                                      SortedAnimated.SortedAnimatedEffects
                                                                          ._Blocks_SpearFence,
                                                                      RenderMaster.SubRenderLayer.Unregistered,
                                                                      Level.WorldRegion.NotLoaded)));
            }

            BoxCollider col = new BoxCollider(294, 76, 50, 75);
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(col);
            lcolFightColliders.Add(col);

            col = new BoxCollider(33, 62, 156, 227);
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(col);
            lcolFightColliders.Add(col);
        }

        public bool bAllCompleted = false;
        public bool bMoveToComplete = false;

        /// <summary>
        /// Final step: the host runs it at tick 20 after the fourth solve, and clients run it
        /// through instruction 0. Its six targets get the same move as a normal round, and setting
        /// bMoveToComplete stops Update's early return from blocking that move. The end of the move
        /// staggers the torches' disappearance.
        /// </summary>
        public void Complete()
        {
            // Each target is shifted by (-1,-1), so the first one lands at (310,209).
            lv2NextPatternPositions.Add(new Vector2(311f, 210f) + new Vector2(-1f, -1f));
            lv2NextPatternPositions.Add(new Vector2(338f, 206f) + new Vector2(-1f, -1f));
            lv2NextPatternPositions.Add(new Vector2(358f, 247f) + new Vector2(-1f, -1f));
            lv2NextPatternPositions.Add(new Vector2(330f, 257f) + new Vector2(-1f, -1f));
            lv2NextPatternPositions.Add(new Vector2(310f, 254f) + new Vector2(-1f, -1f));
            lv2NextPatternPositions.Add(new Vector2(286f, 230f) + new Vector2(-1f, -1f));

            bMoveToComplete = true;

            foreach (SortedAnimated sAn in lxSpears)
            {
                sAn.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }

            foreach (Collider collider in lcolFightColliders)
            {
                Program.game.xCollisionMaster.UnregisterCollider(collider);
            }

            xMask.Defeated();

            CAS.Flags.Add(FlagCodex.FlagID.GhostShip_F3_SecondPuzzleCleared);
        }

        /// <summary>
        /// Starts a transition on both host and client. Lit counters of 400 keep every torch
        /// counted as lit while the transition runs, and Update resets them to 200 on each tick of
        /// the move.
        /// </summary>
        public void CurrentSolved()
        {
            Program.game.xSoundSystem.PlayInterfaceCue("puzzle_solved_fanfare");

            iTimeSinceSolve = 1;
            bWaitingForNextSetup = true;

            foreach (GhostShipTorch torch in lxTorches)
            {
                torch.iLitCounter = 400;
            }

            // Only targets are queued here; any target beyond the current torch count becomes a
            // new torch at tick 60. After round 1, the three torches gain a fourth at (245,253),
            // which spawns on its target and so stays put.
            if (iStage == 1)
            {
                iNextPatternTorchTimer = 200;

                lv2NextPatternPositions.Add(new Vector2(245f, 193f));
                lv2NextPatternPositions.Add(new Vector2(386f, 193f));
                lv2NextPatternPositions.Add(new Vector2(386f, 253f));
                lv2NextPatternPositions.Add(new Vector2(245f, 253f));
            }
            else if (iStage == 2)
            {
                // With four torches and six targets, two torches are added, at (385,225) and
                // (420,258).
                iNextPatternTorchTimer = 350;

                lv2NextPatternPositions.Add(new Vector2(235f, 258f));
                lv2NextPatternPositions.Add(new Vector2(270f, 225f));
                lv2NextPatternPositions.Add(new Vector2(305f, 197f));
                lv2NextPatternPositions.Add(new Vector2(350f, 197f));
                lv2NextPatternPositions.Add(new Vector2(385f, 225f));
                lv2NextPatternPositions.Add(new Vector2(420f, 258f));
            }
            else if (iStage == 3)
            {
                // Six torches and six targets, so no torch is added and the existing ones only
                // move.
                iNextPatternTorchTimer = 350;

                lv2NextPatternPositions.Add(new Vector2(294f, 186f));
                lv2NextPatternPositions.Add(new Vector2(264f, 222f));
                lv2NextPatternPositions.Add(new Vector2(298f, 260f));
                lv2NextPatternPositions.Add(new Vector2(337f, 260f));
                lv2NextPatternPositions.Add(new Vector2(369f, 221f));
                lv2NextPatternPositions.Add(new Vector2(336f, 187f));
            }
            else if (iStage == 4)
            {
                // No targets are queued here: Update waits 20 ticks, then Complete supplies them.
                bAllCompleted = true;
                xMask.bPuzzleMask_DontSwitchFromTwilight = true;
            }
        }

        public override void Update()
        {
            if (lxTorches.Count == 0)
                return;

            // Assumed solved until a dark torch, or the end of a normal round's move, clears it.
            bool bCompleted = true;

            if (iStage == 0)
            {
                iCounter++;

                if (iCounter == 180) //3 seconds
                {
                    xMask.WakeUp();
                }
            }

            if (iTimeSinceSolve > 0)
            {
                iTimeSinceSolve++;

                // After the fourth solve, the host calls Complete once, at tick 20, and tells
                // clients with instruction 0; clients return early and wait for that instruction.
                // Returning every tick here skips the lit check. Once the final move has ended,
                // this branch keeps the puzzle in its finished state.
                if (bAllCompleted && !bMoveToComplete)
                {
                    if (iTimeSinceSolve == 20)
                    {
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                            return;

                        Complete();
                        SendNetworkInstruction(0);
                    }
                    return;
                }

                int iTimeBeforeMove = 100; //these make all torches appear in position
                int iTimeForMove = 60; //these two bits make all torches move into their next locations

                // At tick 60, any missing torches are spawned directly on their targets, with
                // iLitCounter set to 200 before SetInfo.
                if (iTimeSinceSolve == iTimeBeforeMove-40)
                {
                    while (lxTorches.Count < lv2NextPatternPositions.Count)
                    {
                        GhostShipTorch extraTorch =
                            Program.game._EntityMaster_AddDynamicEnvironment(
                                DynamicEnvironmentCodex.ObjectTypes.GhostShipTorch,
                                lv2NextPatternPositions[lxTorches.Count]) as GhostShipTorch;

                        extraTorch.iLitCounter = 200;
                        extraTorch.SetInfo(100, 4);

                        lxTorches.Add(extraTorch);
                    }
                }

                // Start positions are captured once, at tick 100, after the extra torches exist,
                // so both lists line up with lxTorches.
                if (iTimeSinceSolve == iTimeBeforeMove)
                {
                    for (int i = 0; i < lxTorches.Count; i++)
                    {
                        lv2NextPatternSTARTPositions.Add(lxTorches[i].xTransform.v2Pos);
                    }
                }

                if (iTimeSinceSolve >= iTimeBeforeMove)
                {
                    // Runs from tick 100 to 160: 0 at 100, 0.5 at 130, and 1 at 160, where each
                    // torch sits exactly on its target. Later ticks never get here, because a
                    // normal round ends at 160 and the final one returns earlier.
                    float fPercentage = (iTimeSinceSolve-iTimeBeforeMove)/(float)iTimeForMove;

                    for (int i = 0; i < lxTorches.Count; i++)
                    {
                        lxTorches[i].xTransform.v2Pos = Vector2.Lerp(lv2NextPatternSTARTPositions[i],
                                                                     lv2NextPatternPositions[i],
                                                                     fPercentage);
                        lxTorches[i].iLitCounter = 200;
                    }
                }

                if (iTimeSinceSolve == iTimeBeforeMove+iTimeForMove)
                {
                    if (bAllCompleted)
                    {
                        bMoveToComplete = false;
                        int i = 0;
                        foreach (var torchFiestaUtil in lxTorches)
                        {
                            // Torches vanish 20 ticks apart (20, 40, 60 and so on). Each leaves a
                            // 16x10 static collider centred on where it stood.
                            torchFiestaUtil.iDisappearIn = 20 + (i*20);
                            i++;

                             Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(
                                 (int)torchFiestaUtil.xTransform.v2Pos.X - 8, (int)torchFiestaUtil.xTransform.v2Pos.Y - 5,
                                 16, 10));
                        }
                    }
                    else
                    {
                        // A normal round ends. Every torch is set to 1 and receives the next
                        // round's timer, and the target lists are emptied for the next
                        // CurrentSolved. Setting bCompleted to false stops the lit check below
                        // from solving the new round on this same tick.
                        bWaitingForNextSetup = false;
                        foreach (GhostShipTorch torch in lxTorches)
                        {
                            torch.iLitCounter = 1;
                            torch.iSetLitCounterLMAO = iNextPatternTorchTimer;
                        }
                        lv2NextPatternSTARTPositions.Clear();
                        lv2NextPatternPositions.Clear();

                        bCompleted = false;
                        iTimeSinceSolve = 0;
                    }
                }
            }

            // A single torch with iLitCounter at or below 0 is enough to leave the round unsolved.
            foreach (GhostShipTorch torch in lxTorches)
            {
                if (torch.iLitCounter <= 0)
                {
                    bCompleted = false;
                    break;
                }
            }

            if (!bWaitingForNextSetup)
            {
                if (bCompleted)
                {
                    // Only the host advances rounds. It sends the new iStage so clients run the
                    // same CurrentSolved.
                    if(CAS.NetworkRole!=NetworkHelperInterface.NetworkRole.Client)
                    {
                        iStage++;
                        CurrentSolved();
                        SendNetworkInstruction(1, iStage);
                    }
                }
            }
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                //start solved
                Complete();
            }
            else if (byInstructionID == 1)
            {
                // The stage arrives from the host as a float and is cast back to int before
                // CurrentSolved picks that round's targets.
                iStage = (int)afParams[0];
                CurrentSolved();
            }
        }
    }
}

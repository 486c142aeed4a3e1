/*
 * Runs a toy-train hazard for a rogue challenge, built on the train base class. After a 240-tick
 * countdown or instruction 6 it enters state 2, where Update sends five-car trains in from the
 * left and top edges and randomly flips track switches. Only the host or a single player advances
 * these timers. A server mirrors every spawn to clients through instructions 8 and 9, which call
 * the same spawn methods with the host's variant. OnInstruction also switches on the falling-bomb
 * bagman and sets the laser state and the "Event" connection guard.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen;

public class RogueToyTrainChallenge : ToyFactoryTrainStuffBagman
{
    /// <summary>
    /// Offset added to every hard-coded layout point; it works out to (264-167, 96-130) = (97,
    /// -34).
    /// </summary>
    private Vector2 v2Difference = new Vector2(264, 96) - new Vector2(167, 130);

    private int iCounter;
    private int iTrainLoops;

    private float fTrainSpeed = 4;

    private int iOffCounter;
    private int iPCounter;
    private int iPState;

    public int iState;
    private int iLaserState;

    public override void OnAdd()
    {
        Train xTrainer = new Train(Vector2.Zero, Vector2.Zero, 0f, Train.GraphicType.Cart01);
        xTrainer.xRenderComponent.Unregister();

        Train xTrainer2 = new Train(Vector2.Zero, Vector2.Zero, 0f, Train.GraphicType.Engine01);
        xTrainer2.xRenderComponent.Unregister();

        // With the offset, the first switch sits at (361+97, 183-34) = (458, 149).
        lxSwitches.Add(new SwitchRail(new Vector2(361, 183) + v2Difference, 1));
        lxSwitches.Add(new SwitchRail(new Vector2(361, 248) + v2Difference, 2));
        lxSwitches.Add(new SwitchRail(new Vector2(265, 314) + v2Difference, 2));
        lxSwitches.Add(new SwitchRail(new Vector2(170, 315) + v2Difference, 3));

        for (int i = 0; i < lxSwitches.Count; i++)
        {
            lxSwitches[i].bIsStatic = true;
        }
    }

    public override void Update()
    {
        base.Update();

        // Clients never run the timers, so they cannot spawn on their own; they get trains only
        // through instructions 8 and 9 from the server.
        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
        {
            return;
        }

        if (iState == -1)
        {
            iCounter++;

            // Once iCounter reaches 240, instruction 6 moves iState to 2, so this countdown fires
            // only once.
            if (iCounter >= 240) 
            {
                OnInstruction(6);
            }
        }
        switch (iState)
        {
            case -1:
                break;
            case 0:
                break;
            case 1:
                break;

            case 2:
                iCounter++;

                int iTrainVariant = iTrainLoops % 2;
                iTrainVariant = 0;

                // Both spawns use a 130-tick cycle: a top train on tick 1 of each cycle and a left
                // train on tick 85.
                if (iCounter % 130 == 1)
                {
                    // On difficulty 0, a spawn is skipped when the shared loop count hits the
                    // given remainder mod 4, which thins out the trains on the easiest setting.
                    if (CAS.DifficultySetting != 0 || iTrainLoops % 4 != 1)
                    {
                        SpawnTopTrain(iTrainVariant);
                    }
                }
                if (iCounter % 130 == 85)
                {
                    if (CAS.DifficultySetting != 0 || iTrainLoops % 4 != 3)
                    {
                        SpawnLeftTrain(iTrainVariant);
                    }
                }
                // Every 120 ticks each switch gets a coin flip. A switch only flips when no train
                // piece is within 35 units of it, so a switch never moves while a train is on it.
                if (iCounter % 120 == 0)
                {
                    for (int i = 0; i < lxSwitches.Count; i++)
                    {
                        if (CAS.RandomInLogic.Next(2) == 0)
                        {
                            bool bCol = false;
                            for (int t = 0; t < lxTrains.Count; t++)
                            {
                                if (Vector2.Distance(lxTrains[t].xTransform.v2Pos, lxSwitches[i].xTransform.v2Pos) < 35)
                                {
                                    bCol = true;
                                    break;
                                }
                            }

                            if (bCol == false)
                            {
                                lxSwitches[i].Switch();
                            }
                        }
                    }
                }
                break;
            case 3:
                break;
        }
    }

    public void SpawnLeftTrain(int iVariant)
    {
        // With variant 0 the engine starts at (97, 255-34) = (97, 221). The cars trail 20, 40, 60
        // and 80 units to its left, heading right.
        Vector2 v2Pos = new Vector2(0, 189) + v2Difference;
        if (iVariant == 0)
        {
            v2Pos.Y = 255 + v2Difference.Y;
        }

        lxTrains.Add(new Train(v2Pos, new Vector2(1, 0), fTrainSpeed, Train.GraphicType.Engine01));
        for (int i = 1; i < 5; i++)
        {
            lxTrains.Add(new Train(v2Pos + new Vector2(-20 * i, 0), new Vector2(1, 0), fTrainSpeed, Train.GraphicType.Cart01));
        }
        // The loop count is shared by both spawn methods, so the difficulty-0 skip test sees left
        // and top spawns together.
        iTrainLoops++;

        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
        {
            SendNetworkInstruction(8, iVariant);
        }
    }

    public void SpawnTopTrain(int iVariant)
    {
        // With variant 0 the engine starts at (176+97, 40-34) = (273, 6), heading down with its
        // cars stacked above it.
        Vector2 v2Pos = new Vector2(272, 40) + v2Difference;
        if (iVariant == 0)
        {
            v2Pos.X = 176f + v2Difference.X;
        }

        lxTrains.Add(new Train(v2Pos, new Vector2(0, 1), fTrainSpeed, Train.GraphicType.Engine01));
        for (int i = 1; i < 5; i++)
        {
            lxTrains.Add(new Train(v2Pos + new Vector2(0, -20 * i), new Vector2(0, 1), fTrainSpeed, Train.GraphicType.Cart01));
        }
        iTrainLoops++;

        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
        {
            SendNetworkInstruction(9, iVariant);
        }
    }

    public override void OnInstruction(byte byInstructionID, params float[] afParams)
    {
        if (byInstructionID == 0)
        {
            Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Add("Event");
            iLaserState = 1;
        }
        if (byInstructionID == 3)
        {
            iState = 2;
            iPState = 1;

            ToyFactoryFallingBombsBagman xBombs = Program.game._EntityMaster_GetBagmanOfType<ToyFactoryFallingBombsBagman>();
            xBombs.bActive = true;
        }
        // Instruction 4 only makes a server rebroadcast it; it changes no local state.
        if (byInstructionID == 4)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(4);
            }
        }
        if (byInstructionID == 6)
        {
            ToyFactoryFallingBombsBagman xBombs = Program.game._EntityMaster_GetBagmanOfType<ToyFactoryFallingBombsBagman>();
            xBombs.bActive = true;

            iState = 2;
            iPState = 10;
            iPCounter = 0;
        }
        if (byInstructionID == 7)
        {
            iLaserState = 2;
            iOffCounter = 0;
            // Removing "Event" undoes the guard added by instruction 0.
            Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Remove("Event");

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(7);
            }
        }
        if (byInstructionID == 8)
        {
            SpawnLeftTrain((int)afParams[0]);
        }
        if (byInstructionID == 9)
        {
            SpawnTopTrain((int)afParams[0]);
        }

        if (byInstructionID == 101)
        {
            iState = 0;
        }
    }
}

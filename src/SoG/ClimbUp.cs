/*
 * Starts a climb for a player who holds up inside a trigger rectangle for ten ticks in a row. The
 * host counts those ticks in Update and AddCounter, then locks the entity, points its xClimbUp at
 * this object and broadcasts the climb, which each client mirrors in OnAdvancedNetworkMessage. The
 * counts per player live in dxiPlayerTimers, and a player's count is dropped as soon as they stop
 * meeting the conditions, so only an unbroken hold reaches the limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class ClimbUp : DynamicEnvironment
    {
        public const byte DIRECTION_SOUTH = 2;
        public Rectangle recTriggerRec;
        public int ibitTargetLayer;
        public float fVirtualHeightDifference;
        public float fTargetY;
        public bool bActive = true;

        public byte byDirection = DIRECTION_SOUTH;

        public bool bIncreaseVirtualHeightGradually = false;
        public bool bRefocusCameraOnFinish = false;

        public Dictionary<PlayerView, int> dxiPlayerTimers = new Dictionary<PlayerView, int>();

        public override void Setup()
        {
            Program.game.xRenderMaster.RegisterBelowSorted(xRenderComponent);
        }

        private void AddCounter(PlayerView xView)
        {
            if (dxiPlayerTimers.ContainsKey(xView))
            {
                dxiPlayerTimers[xView]++;

                // The entry is created with 1 on the first qualifying tick, so reaching 10 takes
                // ten consecutive ticks. Removing it here makes any later climb count from
                // scratch.
                if (dxiPlayerTimers[xView] >= 10)
                {
                    dxiPlayerTimers.Remove(xView);

                    if (!xView.xViewStats.bIsDead)
                    {
                        xView.xEntity.xRenderComponent.SwitchAnimation(2303, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    xView.xEntity.xClimbUp = this;
                    xView.xEntity.EnterLockedState();
                    xView.xEntity.xInput.Reset();

                    // Spreads the height change over the remaining vertical distance. With
                    // fVirtualHeightDifference 32, Y 200 and fTargetY 170, the step is 32 / (200 -
                    // 170 + 2) = 1 per tick. The divisor stays positive only while Y exceeds
                    // fTargetY - 2.
                    if (bIncreaseVirtualHeightGradually)
                        xView.xEntity.fClimbingVirtualHeightDifferencePerTick =
                            fVirtualHeightDifference / (xView.xEntity.xTransform.v2Pos.Y - fTargetY + 2);

                    if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        // This layout is read back by OnAdvancedNetworkMessage: instruction byte
                        // 0, the climber's connection id, target layer, height difference and
                        // target Y.
                        OutMessage xMessage = CreateMessage();
                        xMessage.Write((byte)0);
                        xMessage.Write(xView.iConnectionIdentifier);
                        xMessage.Write(ibitTargetLayer);
                        xMessage.Write(fVirtualHeightDifference);
                        xMessage.Write(fTargetY);
                        SendMessage(xMessage);
                    }
                }
            }
            else
            {
                dxiPlayerTimers[xView] = 1;
            }
        }
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte iInstr = msg.ReadByte();

            if (iInstr == 0)//server -> clients
            {
                // Fields are read in the order the server wrote them. The received values
                // overwrite this object's own settings, so what the client uses afterwards matches
                // the host.
                long iAffected = msg.ReadInt64();
                int iNewBit = msg.ReadInt32();
                float fNewHeight = msg.ReadSingle();
                float fTargetY = msg.ReadSingle();

                if (Program.GetTheGame().dixPlayers.ContainsKey(iAffected))
                {
                    PlayerEntity xClimber = Program.GetTheGame().dixPlayers[iAffected].xEntity;

                    xClimber.xClimbUp = this;
                    ibitTargetLayer = iNewBit;
                    fVirtualHeightDifference = fNewHeight;
                    this.fTargetY = fTargetY;

                    // Unlike the host path, the client does not call EnterLockedState here. It
                    // switches off every collider group of the climber and clears its input.
                    xClimber.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                    xClimber.xInput.Reset();

                    // Same formula as the server, including the +2, so the per-tick height
                    // matches the server's.
                    if (bIncreaseVirtualHeightGradually)
                        xClimber.fClimbingVirtualHeightDifferencePerTick =
                            fVirtualHeightDifference / (xClimber.xTransform.v2Pos.Y - fTargetY + 2);

                    if (!xClimber.Owner.xViewStats.bIsDead)
                    {
                        xClimber.xRenderComponent.SwitchAnimation(2303, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }

            }
        }



        public void SetInfo(Rectangle recTriggerRec, int ibitTargetLayer, float fVirtualHeightDifference, float fTargetY, byte byDirection = DIRECTION_SOUTH)
        {
            this.recTriggerRec = recTriggerRec;
            this.ibitTargetLayer = ibitTargetLayer;
            this.fVirtualHeightDifference = fVirtualHeightDifference;
            this.byDirection = byDirection;
            this.fTargetY = fTargetY;
        }

        public override void Update()
        {
            // Only a non-client role decides when a climb starts; clients learn of it through
            // instruction 0.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;


            if (!bActive) return;

            foreach (PlayerView xView in Program.GetTheGame().dixPlayers.Values)
            {
                // All four conditions must hold on the same tick. Any tick that fails one removes
                // the player's count, so releasing up or leaving the rectangle restarts the
                // ten-tick hold. A player who is jumping down is never counted.
                if (recTriggerRec.Contains(Utility.Vector2ToPoint(xView.xEntity.xTransform.v2Pos))
                    && xView.xEntity.xInput.bMoveUp
                    && xView.xEntity.xJumpDown == null
                    && xView.xEntity.bMoveCancelable)
                {
                    AddCounter(xView);
                }
                else dxiPlayerTimers.Remove(xView);

            }
        }

    }

}

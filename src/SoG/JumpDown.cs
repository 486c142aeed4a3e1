/*
 * Lets the local player jump down from a ledge after holding down inside a trigger rectangle for
 * twenty ticks in a row, or fires a flag instead of jumping. Every role runs Update, but each
 * machine counts only its own local player. PlayerJumpDown locks the entity, points its xJumpDown
 * here and spreads the jump: a client sends instruction 1, the server applies it and rebroadcasts
 * instruction 0, and the other clients replay it at the jumper's position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class JumpDown : DynamicEnvironment
    {
        public const byte DIRECTION_SOUTH = 2;
        public Rectangle recTriggerRec;
        public int ibitTargetLayer;
        public float fVirtualHeightDifference;
        public float fTargetY;
        public FlagCodex.FlagID enTriggerFlagInstead;
        public FlagCodex.FlagID enTriggerFlagAsWell;
        public bool bSendFlagToServer = false;
        public bool bActive = true;

        public byte byDirection = DIRECTION_SOUTH;

        public Dictionary<PlayerView, int> dxiPlayerTimers = new Dictionary<PlayerView, int>();

        public override void Setup()
        {

        }

        private void PlayerJumpDown(PlayerView xView)
        {
            // Dropping the count here, together with setting xJumpDown, keeps Update from counting
            // this player again during the jump.
            dxiPlayerTimers.Remove(xView);

            if (!xView.xViewStats.bIsDead)
            {
                xView.xEntity.xRenderComponent.SwitchAnimation(85, Animation.CancelOptions.IgnoreIfPlaying);
            }
            xView.xEntity.xJumpDown = this;
            xView.xEntity.EnterLockedState();
            xView.xEntity.xInput.Reset();

            // Both messages carry the instruction byte, the jumper's connection id, then X and Y
            // of the position, and they are read back in that order.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // server tells this guy he jumped down
                OutMessage xMessage = CreateMessage();
                xMessage.Write((byte)0);
                xMessage.Write(xView.iConnectionIdentifier);
                xMessage.Write(xView.xEntity.xTransform.v2Pos.X);
                xMessage.Write(xView.xEntity.xTransform.v2Pos.Y);
                SendMessage(xMessage);
            }
            else if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                // client tells other clients he jumped down (which will then tell the server)
                if (xView == CAS.LocalPlayer)
                {
                    OutMessage xMessage = CreateMessage();
                    xMessage.Write((byte)1);
                    xMessage.Write(xView.iConnectionIdentifier);
                    xMessage.Write(xView.xEntity.xTransform.v2Pos.X);
                    xMessage.Write(xView.xEntity.xTransform.v2Pos.Y);
                    SendMessage(xMessage);
                }

            }
        }

        private void AddCounter(PlayerView xView)
        {
            if (dxiPlayerTimers.ContainsKey(xView))
            {
                dxiPlayerTimers[xView]++;

                // The first qualifying tick stores 1, so the limit is reached on the twentieth
                // consecutive tick.
                if (dxiPlayerTimers[xView] >= 20)
                {
                    // With no replacement flag set, the player jumps and enTriggerFlagAsWell fires
                    // as well. When bSendFlagToServer is set, a client forwards the flag to the
                    // server; otherwise the flag is handled on this machine.
                    if (enTriggerFlagInstead == FlagCodex.FlagID._None)
                    {
                        PlayerJumpDown(xView);
                        if (bSendFlagToServer && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                            Program.game._Trigger_SendFlagToServer(enTriggerFlagAsWell);
                        else Program.game._Trigger_HandleTriggerEvent(enTriggerFlagAsWell);
                    }
                    else
                    {
                        if (bSendFlagToServer && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                            Program.game._Trigger_SendFlagToServer(enTriggerFlagInstead);
                        else Program.game._Trigger_HandleTriggerEvent(enTriggerFlagInstead);
                        // Resetting to 0 instead of removing the entry keeps the player counted.
                        // Holding down therefore fires the replacement flag again every twenty
                        // ticks.
                        dxiPlayerTimers[xView] = 0;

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

            if (iInstr == 0)//to client
            {
                long iAffected = msg.ReadInt64();
                // A client already ran its own jump before sending instruction 1, so it skips the
                // server's echo of that jump.
                if (CAS.LocalPlayer.iConnectionIdentifier == iAffected)
                    return;
                if (Program.GetTheGame().dixPlayers.ContainsKey(iAffected))
                {
                    PlayerEntity xClimber = Program.GetTheGame().dixPlayers[iAffected].xEntity;
                    // C# evaluates arguments left to right, so the first float read is X and the
                    // second is Y, which matches the write order.
                    xClimber.xTransform.SetBoth(new Vector2(msg.ReadSingle(), msg.ReadSingle()));

                    PlayerJumpDown(xClimber.Owner);
                }

            }
            else if (iInstr == 1)//to server + clients
            {
                // On the server, PlayerJumpDown runs with the Server role, so it rebroadcasts this
                // jump to the clients as instruction 0.
                long iAffected = msg.ReadInt64();
                if (Program.GetTheGame().dixPlayers.ContainsKey(iAffected))
                {
                    PlayerEntity xClimber = Program.GetTheGame().dixPlayers[iAffected].xEntity;
                    xClimber.xTransform.SetBoth(new Vector2(msg.ReadSingle(), msg.ReadSingle()));
                    PlayerJumpDown(xClimber.Owner);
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
            if (!bActive) return;

            foreach (PlayerView xView in Program.GetTheGame().dixPlayers.Values)
            {
                // Only the local player is checked here; jumps by remote players arrive through
                // network messages.
                if (xView == CAS.LocalPlayer)
                {
                    if (recTriggerRec.Contains(Utility.Vector2ToPoint(xView.xEntity.xTransform.v2Pos))
                        && xView.xEntity.xInput.bMoveDown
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
}

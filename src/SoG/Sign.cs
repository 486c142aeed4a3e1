/*
 * A DynamicEnvironment that shows a chat bubble of text or a texture and refreshes it while the
 * local player stands in a small trigger area. SetSign must run before Update. Calling it again
 * unregisters the old bubble before registering the new one.
 */
using SoG;
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class Sign : DynamicEnvironment
    {
        public string sMessage;
        public ChatbubbleRendercomponent xChatBubble;
        public Rectangle recTrigger;

        public void SetSign(string sMessage, ChatbubbleRendercomponent.ChatTileSet enTileSet)
        {
            if (xChatBubble != null)
            {
                Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xChatBubble);
            }
            xChatBubble = new ChatbubbleRendercomponent(enTileSet, xTransform, sMessage);
            Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xChatBubble);
            // The trigger is fixed here at 30 by 20, centred on the sign's X and starting at its
            // Y. A sign at (200, 100) covers X 185 to 214 and Y 100 to 119, because
            // Rectangle.Contains excludes the right and bottom edges.
            recTrigger = new Rectangle((int)xTransform.v2Pos.X - 15, (int)xTransform.v2Pos.Y, 30, 20);
        }

        public void SetSign(Texture2D txMessage, ChatbubbleRendercomponent.ChatTileSet enTileSet)
        {
            if (xChatBubble != null)
            {
                Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xChatBubble);
            }
            xChatBubble = new ChatbubbleRendercomponent(enTileSet, xTransform, txMessage);
            Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xChatBubble);
            recTrigger = new Rectangle((int)xTransform.v2Pos.X - 15, (int)xTransform.v2Pos.Y, 30, 20);
        }

        public override void Update()
        {
            xChatBubble.Update();
            PlayerView pv = Program.GetTheGame().xLocalPlayer;
            if (recTrigger.Contains(Utility.Vector2ToPoint(pv.xEntity.xTransform.v2Pos)))
            {
                xChatBubble.RefreshBubble();
            }
        }
    }
}

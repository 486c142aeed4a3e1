/*
 * Draws a "Gather your friends X/Y" prompt at the entity's position, fading it in while at least
 * one player is gathered and out otherwise. The fade moves one step per Render call across seven
 * levels (0 to 6) held in iDisplay. Y is the player count unless iOverrideTargetCount is zero or
 * more. With bDisappearAtFull set, reaching Y also fades the prompt out. One of three textures and
 * text layouts is chosen by whether the position is near the level's right edge, near its top
 * edge, or elsewhere.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.Security.Cryptography;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Lidgren.Network;

namespace SoG
{
    /// <summary>
    /// Facility to show "Gather your friends X/Y" while players are gathering
    /// </summary>
    public class GatherFriendsRendercomponent : RenderComponent
    {
        /// <summary>
        /// The X shown in the prompt, which is also the value that decides whether it appears.
        /// </summary>
        public int iNumberOfGuys = 0;
        /// <summary>
        /// Fade step from 0 to 6, moved by one on each Render call.
        /// </summary>
        public int iDisplay = 0;

        //A facility to override the target count. Shows X/1 if this is 1, for instance.
        //iOverrideTargetCount -1 means don't override anything.
        public int iOverrideTargetCount = -1;

        /// <summary>
        /// When false, the prompt stays visible once the count reaches the target.
        /// </summary>
        public bool bDisappearAtFull = true;

        public Dictionary<RenderMaster.PlayfieldRenderPass, Texture2D> dentxAlternateTextures = new Dictionary<RenderMaster.PlayfieldRenderPass, Texture2D>();


        public override void Render(SpriteBatch spriteBatch)
        {
            float fAlpha = 1f;
            float fAlphaText = 1f;

            int _iTargetCount = CAS.NumberOfPlayers;
            if (iOverrideTargetCount >= 0) { _iTargetCount = iOverrideTargetCount; }
            // Example: with two players and iNumberOfGuys at 2, the test 2 < 2 fails when
            // bDisappearAtFull is set, so the prompt fades out.
            if (iNumberOfGuys > 0 && (!bDisappearAtFull || iNumberOfGuys < _iTargetCount)) //Appear, but not at full
            {
                if (iDisplay < 6) { iDisplay++; }
            }
            else
            {
                if (iDisplay > 0) { iDisplay--; }
            }

            // This local shadows the component's fAlpha and serves as the draw scale, growing from
            // 0.9 to 1.0; at iDisplay 3 the scale is 0.95 and the text opacity is 0.5.
            fAlpha = 0.9f + 0.1f * (iDisplay / 6f);
            fAlphaText = iDisplay / 6f;

            //Now render
            if (xTransform.v2Pos.X > xCamera.xCurLevel.recCurrentBounds.Right - 40)
            {
                //Right edge
                Vector2 _v2SIPos = Utility.Vector2_ToInts(xTransform.v2Pos - xCamera.v2TopLeft + new Vector2(-9, 0));
                // The right edge is tested first, so a position near both the right and the top
                // edge takes this layout. The negative text offsets place the label to the left of
                // the point, away from the edge.
                spriteBatch.Draw(HudRenderComponent.txWaitingGatherFriendsLeft, _v2SIPos, null, Color.White * fAlphaText, 0.0f, new Vector2(123, 27), new Vector2(fAlpha, fAlpha), SpriteEffects.None, 0.0f);
                spriteBatch.DrawString(HudRenderComponent.fontItemPickup, "Gather your friends", _v2SIPos + new Vector2(-116, -23), Color.White * fAlphaText, 0.0f, Vector2.Zero, new Vector2(fAlpha, fAlpha), SpriteEffects.None, 0.0f);
                spriteBatch.DrawString(HudRenderComponent.fontItemPickup, iNumberOfGuys + "/" + _iTargetCount, _v2SIPos + new Vector2(-12, -23), Color.White * fAlphaText, 0.0f, Vector2.Zero, new Vector2(fAlpha, fAlpha), SpriteEffects.None, 0.0f);
            }
            else if (xTransform.v2Pos.Y < xCamera.xCurLevel.recCurrentBounds.Top + 40)
            {
                //Top edge
                Vector2 _v2SIPos = Utility.Vector2_ToInts(xTransform.v2Pos - xCamera.v2TopLeft + new Vector2(4, 4));
                // Text offsets are positive on Y, so the label sits below the point, away from the
                // top edge.
                spriteBatch.Draw(HudRenderComponent.txWaitingGatherFriendsDown, _v2SIPos, null, Color.White * fAlphaText, 0.0f, new Vector2(12, 0), new Vector2(fAlpha, fAlpha), SpriteEffects.None, 0.0f);
                spriteBatch.DrawString(HudRenderComponent.fontItemPickup, "Gather your friends", _v2SIPos + new Vector2(-6, 9), Color.White * fAlphaText, 0.0f, Vector2.Zero, new Vector2(fAlpha, fAlpha), SpriteEffects.None, 0.0f);
                spriteBatch.DrawString(HudRenderComponent.fontItemPickup, iNumberOfGuys + "/" + _iTargetCount, _v2SIPos + new Vector2(99, 9), Color.White * fAlphaText, 0.0f, Vector2.Zero, new Vector2(fAlpha, fAlpha), SpriteEffects.None, 0.0f);
            }
            else
            {
                Vector2 _v2SIPos = Utility.Vector2_ToInts(xTransform.v2Pos - xCamera.v2TopLeft + new Vector2(9, 0));
                spriteBatch.Draw(HudRenderComponent.txWaitingGatherFriends, _v2SIPos, null, Color.White * fAlphaText, 0.0f, new Vector2(15, 27), new Vector2(fAlpha, fAlpha), SpriteEffects.None, 0.0f);
                spriteBatch.DrawString(HudRenderComponent.fontItemPickup, "Gather your friends", _v2SIPos + new Vector2(-10, -23), Color.White * fAlphaText, 0.0f, Vector2.Zero, new Vector2(fAlpha, fAlpha), SpriteEffects.None, 0.0f);
                spriteBatch.DrawString(HudRenderComponent.fontItemPickup, iNumberOfGuys + "/" + _iTargetCount, _v2SIPos + new Vector2(97, -23), Color.White * fAlphaText, 0.0f, Vector2.Zero, new Vector2(fAlpha, fAlpha), SpriteEffects.None, 0.0f);
            }
        }
    }
}

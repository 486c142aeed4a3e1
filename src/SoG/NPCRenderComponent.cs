/*
 * Draws an NPC's sprite and the quest marker floating above it. Update counts frames while the
 * owner has a quest update or an available quest, and resets the count to zero otherwise.
 * RenderQuestMark uses that count to play an appear strip for the first 44 frames, then a looping
 * strip, and to time a periodic gleam shader pass. The marker is drawn inline from Render, or by
 * another component such as NPCQuestMarkGUIRenderComponent calling RenderQuestMark directly.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quests;

namespace SoG
{
    public class NPCRenderComponent : AnimatedRenderComponent
    {
        public NPCRenderComponent(IEntity p_xOwnerObject) : base(p_xOwnerObject)
        {
            // The cast throws InvalidCastException if the owner is not an NPC.
            this.xOwner = (NPC)p_xOwnerObject;
        }

        public void RenderQuestMark(SpriteBatch spriteBatch)
        {
            // Nothing is drawn when the GUI is hidden, when the NPC has no quest to show, or when
            // it is a twilight ghost and the local player is not in twilight mode.
            if (Program.game.bDontRenderGUI || ((this.xOwner.enQuestUpdate == QuestCodex.QuestID.None && this.xOwner.enQuestAvailable == QuestCodex.QuestID.None) || (this.xOwner.bIsTwilightGhost && !CAS.LocalPlayer.xEntity.bInTwilightMode)))
            {
                return;
            }
            // Example: iCountMount 135 gives 15, inside the 30-frame gleam window. Below 120 the
            // C# remainder is negative (0 gives -120), so the gleam branch is also taken then.
            int iGleamTimer = (this.iCountMount - 120) % 300;
            float fGleamDuration = 30f;
            if (this.fAlpha <= 0f)
            {
                // 200 exceeds the 30-frame window, so a fully transparent marker skips both shader
                // batch restarts.
                iGleamTimer = 200;
            }
            if (iGleamTimer <= fGleamDuration)
            {
                // The current batch is ended so the marker can be drawn in a new batch using the
                // ShaderGleam effect. The check further down repeats the same test on the
                // unchanged iGleamTimer, so every Begin here is paired with a restore.
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ShaderGleam"].xEffect);
                float fGleamWidth = 0.08f;
                // The position sweeps from -0.16 at timer 0 to 1.0 at timer 30. For example, timer
                // 15 gives -0.16 + 0.5 * 1.16 = 0.42.
                float fGleamPosition = -fGleamWidth * 2f + iGleamTimer / fGleamDuration * (1f + fGleamWidth * 2f);
                Program.GetTheGame().dsxEffects["ShaderGleam"].xEffect.Parameters["foo"].SetValue(fGleamPosition);
                Program.GetTheGame().dsxEffects["ShaderGleam"].xEffect.Parameters["gleamWidth"].SetValue(fGleamWidth);
            }
            if (!Program.game.xCutsceneMaster.bInCutscene)
            {
                // When both are set, the update marker takes priority over the available marker.
                if (this.xOwner.enQuestUpdate != QuestCodex.QuestID.None)
                {
                    if (this.iCountMount < 44)
                    {
                        Texture2D txUpdateAppear = HudRenderComponent.txQuestIndicator_Update_Appear;
                        // Counts 0 to 43 give appear frames 0 to 10, each shown for 4 updates,
                        // from a 28x34 strip.
                        int iAppearFrame = iCountMount / 4;
                        // The mark sits 27 pixels above the NPC plus fQuestMarkYMod, in screen
                        // space. The origin is shifted by the owner's v2QuestIndicatorOffset.
                        spriteBatch.Draw(txUpdateAppear, Utility.Vector2_ToInts(this.xTransform.v2Pos + new Vector2(0f, -27f + this.fQuestMarkYMod)) - this.xCamera.v2TopLeft, new Rectangle?(new Rectangle(28 * iAppearFrame, 0, 28, 34)), Color.White * this.fAlpha, this.fRotation, new Vector2(14f, 35f) - this.xOwner.v2QuestIndicatorOffset, this.v2Scale, SpriteEffects.None, 0f);
                    }
                    else
                    {
                        Texture2D txUpdate = HudRenderComponent.txQuestIndicator_Update;
                        // The loop timer runs 0 to 189, and dividing by 5 gives a raw frame of 0
                        // to 37.
                        int iLoopTimer = (this.iCountMount + 56) % 190;
                        // Raw frames 0 to 8 play as they are. Raw frames 9 to 17 become 1 to 9.
                        // Raw frames 18 and up become 10 or more and are held at 0. For example,
                        // iCountMount 44 gives timer 100, raw frame 20, then 12, then 0.
                        int iLoopFrame = (int)(iLoopTimer / 50f * 10f);
                        if (iLoopFrame > 8)
                        {
                            iLoopFrame -= 8;
                        }
                        if (iLoopFrame >= 10)
                        {
                            iLoopFrame = 0;
                        }
                        // Loop frames are 26x31 cells, drawn with a different origin than the
                        // appear strip.
                        spriteBatch.Draw(txUpdate, Utility.Vector2_ToInts(this.xTransform.v2Pos + new Vector2(0f, -27f + this.fQuestMarkYMod)) - this.xCamera.v2TopLeft, new Rectangle?(new Rectangle(26 * iLoopFrame, 0, 26, 31)), Color.White * this.fAlpha, this.fRotation, new Vector2(13f, 31f) - this.xOwner.v2QuestIndicatorOffset, this.v2Scale, SpriteEffects.None, 0f);
                    }
                }
                else if (this.xOwner.enQuestAvailable != QuestCodex.QuestID.None)
                {
                    if (this.iCountMount < 44)
                    {
                        Texture2D txGetAppear = HudRenderComponent.txQuestIndicator_Get_Appear;
                        int iAppearFrame = iCountMount / 4;
                        spriteBatch.Draw(txGetAppear, Utility.Vector2_ToInts(this.xTransform.v2Pos + new Vector2(0f, -27f + this.fQuestMarkYMod)) - this.xCamera.v2TopLeft, new Rectangle?(new Rectangle(28 * iAppearFrame, 0, 28, 34)), Color.White * this.fAlpha, this.fRotation, new Vector2(14f, 35f) - this.xOwner.v2QuestIndicatorOffset, this.v2Scale, SpriteEffects.None, 0f);
                    }
                    else
                    {
                        Texture2D txGet = HudRenderComponent.txQuestIndicator_Get;
                        int iLoopTimer = (this.iCountMount + 56) % 190;
                        int iLoopFrame = (int)(iLoopTimer / 50f * 10f);
                        if (iLoopFrame > 8)
                        {
                            iLoopFrame -= 8;
                        }
                        if (iLoopFrame >= 10)
                        {
                            iLoopFrame = 0;
                        }
                        spriteBatch.Draw(txGet, Utility.Vector2_ToInts(this.xTransform.v2Pos + new Vector2(0f, -27f + this.fQuestMarkYMod)) - this.xCamera.v2TopLeft, new Rectangle?(new Rectangle(26 * iLoopFrame, 0, 26, 31)), Color.White * this.fAlpha, this.fRotation, new Vector2(13f, 31f) - this.xOwner.v2QuestIndicatorOffset, this.v2Scale, SpriteEffects.None, 0f);
                    }
                }
            }
            if (iGleamTimer <= fGleamDuration)
            {
                // This restores a plain alpha-blend batch without an effect, so later draws in the
                // same pass are not gleamed.
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            }
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            base.Render(spriteBatch);
            // When this flag is cleared, the marker is left to whatever component calls
            // RenderQuestMark directly.
            if (this.bRenderQuestMarkInPlayfield)
            {
                this.RenderQuestMark(spriteBatch);
            }
        }

        public override void Update()
        {
            base.Update();
            if (this.xOwner.enQuestUpdate == QuestCodex.QuestID.None && this.xOwner.enQuestAvailable == QuestCodex.QuestID.None)
            {
                // Resetting the count makes the appear animation replay whenever a marker shows up
                // again.
                this.iCountMount = 0;
                return;
            }
            this.iCountMount++;
        }

        public NPC xOwner;

        /// <summary>
        /// Frames elapsed since the current quest marker appeared. It drives both the appear and
        /// loop frames and the gleam timing.
        /// </summary>
        public int iCountMount;

        public float fQuestMarkYMod;

        public bool bRenderQuestMarkInPlayfield = true;
    }
}

/*
 * Draws the pet-catching minigame near the target entity each frame from the state held in a
 * CatchMode. Init loads every texture into static fields once, and Render reads them, so Init must
 * run before the first Render. During play, Render draws the background strip, target frame,
 * incoming arrows, graded old arrows, a survival progress bar and four fail marks. The Victory
 * phase fades in a flash-shader overlay, the prompt phases draw a yes/no menu with the enemy's
 * icon, and Losing tints the strip red and shakes it. Each shader pass ends and restarts the
 * SpriteBatch, so draw order is kept.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SoG
{
    public class PetCatchRenderCompontent : RenderComponent
    {
        /// <summary>
        /// Source of every value Render draws: phase, timers, arrow lists, fail count and catch
        /// choice; Render only reads it.
        /// </summary>
        public CatchMode xCatchMode;
        /// <summary>
        /// Textures are static and shared by all instances; each stays null until Init loads it.
        /// </summary>
        private static Texture2D txBackgroundStrip;
        private static Texture2D txArrow_Left_Green;
        private static Texture2D txArrow_Left_Red;
        private static Texture2D txArrow_Left_Yellow;
        private static Texture2D txArrow_Up_Green;
        private static Texture2D txArrow_Up_Red;
        private static Texture2D txArrow_Up_Yellow;
        private static Texture2D txArrow_Down_Green;
        private static Texture2D txArrow_Down_Red;
        private static Texture2D txArrow_Down_Yellow;
        private static Texture2D txArrow_Right_Green;
        private static Texture2D txArrow_Right_Red;
        private static Texture2D txArrow_Right_Yellow;
        private static Texture2D txArrow_Shield_Green;
        private static Texture2D txArrow_Shield_Red;
        private static Texture2D txArrow_Shield_Yellow;
        private static Texture2D txArrow_Sword_Green;
        private static Texture2D txArrow_Sword_Red;
        private static Texture2D txArrow_Sword_Yellow;
        private static Texture2D txTargetFrame;
        private static Texture2D txText_Miss;
        private static Texture2D txText_Nice;
        private static Texture2D txText_Great;
        private static Texture2D txText_Perfect;
        private static Texture2D txMenu_Background;
        private static Texture2D txMenu_Yes;
        private static Texture2D txMenu_No;
        private static Texture2D txFail;
        private static Texture2D txProgress;

        /// <summary>
        /// Loads every texture through the game's ContentManager into the static fields. Render
        /// draws them with no null checks, so Init has to run before any instance renders.
        /// </summary>
        public static void Init()
        {
            ContentManager content = Program.GetTheGame().Content;
            PetCatchRenderCompontent.txFail = content.Load<Texture2D>("GUI/MiniGames/Petcatching/fail");
            PetCatchRenderCompontent.txProgress = content.Load<Texture2D>("GUI/MiniGames/Petcatching/progress");
            PetCatchRenderCompontent.txMenu_Background = content.Load<Texture2D>("GUI/MiniGames/Petcatching/caught_bg");
            PetCatchRenderCompontent.txMenu_Yes = content.Load<Texture2D>("GUI/MiniGames/Petcatching/caught_yes");
            PetCatchRenderCompontent.txMenu_No = content.Load<Texture2D>("GUI/MiniGames/Petcatching/caught_no");
            PetCatchRenderCompontent.txBackgroundStrip = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gamebg");
            PetCatchRenderCompontent.txArrow_Left_Green = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gamearrow_left_green");
            PetCatchRenderCompontent.txArrow_Left_Red = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gamearrow_left_red");
            PetCatchRenderCompontent.txArrow_Left_Yellow = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gamearrow_left_yellow");
            PetCatchRenderCompontent.txArrow_Up_Green = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gamearrow_up_green");
            PetCatchRenderCompontent.txArrow_Up_Red = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gamearrow_up_red");
            PetCatchRenderCompontent.txArrow_Up_Yellow = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gamearrow_up_yellow");
            PetCatchRenderCompontent.txArrow_Down_Green = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gamearrow_down_green");
            PetCatchRenderCompontent.txArrow_Down_Red = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gamearrow_down_red");
            PetCatchRenderCompontent.txArrow_Down_Yellow = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gamearrow_down_yellow");
            PetCatchRenderCompontent.txArrow_Right_Green = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gamearrow_right_green");
            PetCatchRenderCompontent.txArrow_Right_Red = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gamearrow_right_red");
            PetCatchRenderCompontent.txArrow_Right_Yellow = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gamearrow_right_yellow");
            PetCatchRenderCompontent.txArrow_Shield_Green = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gamearrow_shield_green");
            PetCatchRenderCompontent.txArrow_Shield_Red = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gamearrow_shield_red");
            PetCatchRenderCompontent.txArrow_Shield_Yellow = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gamearrow_shield_yellow");
            PetCatchRenderCompontent.txArrow_Sword_Green = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gamearrow_sword_green");
            PetCatchRenderCompontent.txArrow_Sword_Red = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gamearrow_sword_red");
            PetCatchRenderCompontent.txArrow_Sword_Yellow = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gamearrow_sword_yellow");
            PetCatchRenderCompontent.txTargetFrame = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gameframe");
            PetCatchRenderCompontent.txText_Miss = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gametext_miss");
            PetCatchRenderCompontent.txText_Nice = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gametext_nice");
            PetCatchRenderCompontent.txText_Great = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gametext_great");
            PetCatchRenderCompontent.txText_Perfect = content.Load<Texture2D>("GUI/MiniGames/Petcatching/gametext_perfect");
        }

        public PetCatchRenderCompontent(CatchMode xCatchMode)
        {
            this.xCatchMode = xCatchMode;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            // Nothing is drawn while a RogueLike session is replaying.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike && CAS.RogueLikeSession.bInReplay)
            {
                return;
            }

            // The anchor is the entity's camera-relative position moved 59 pixels up and rounded
            // to whole pixels. Example: an entity at camera-relative (30, 50) gives (30, -9),
            // which the clamps below move to (80, 20).
            Vector2 v2_position = Utility.Vector2_ToInts(xCatchMode.xView.xEntity.xTransform.v2Pos - xCamera.v2TopLeft + new Vector2(0f, -59f));
            // Y is held at 20 or more, and X within 80 to 549.
            if (v2_position.Y < 20f)
            {
                v2_position.Y = 20f;
            }

            if (v2_position.X < 80f)
            {
                v2_position.X = 80f;
            }
            else if (v2_position.X > 549f)
            {
                v2_position.X = 549f;
            }

            // fVictoryAlpha stays 0 outside the Victory phase, and that zero is what lets the
            // grade texts draw below. bDrawUntouched decides whether the normal minigame layer is
            // drawn at all.
            float fVictoryAlpha = 0f;
            bool bDrawUntouched = true;
            // Opening fade-in over the first 10 counter ticks: at iCounter 5, fAlpha is 0.5 and
            // fScale is 1 + 0.5 * 0.3 = 1.15, shrinking to 1.
            if (xCatchMode.xGame.iCounter < 10)
            {
                fAlpha = (xCatchMode.xGame.iCounter / 10f);
                fScale = 1f + (1f - (xCatchMode.xGame.iCounter / 10f)) * 0.3f;
            }
            else
            {
                fScale = 1f;
            }

            // For the first 10 ticks of Victory, the flash overlay fades in on top of the
            // still-drawn minigame. After that, the minigame layer is dropped and the overlay
            // fades out over 30 ticks. At tick 25, fVictoryAlpha is 1 - 15 / 30 = 0.5; from tick
            // 40 on it is 0 or below, so nothing is drawn.
            if (xCatchMode.enPhase == CatchMode.Phase.Victory)
            {
                if (xCatchMode.iTimeSinceWinOrLose < 10)
                {
                    fVictoryAlpha = (xCatchMode.iTimeSinceWinOrLose / 10f);
                }
                else
                {
                    fVictoryAlpha = 1f - (float)((xCatchMode.iTimeSinceWinOrLose - 10) / 30f);
                    bDrawUntouched = false;
                }
            }
            else if (xCatchMode.enPhase == CatchMode.Phase.VictoryPrompt || xCatchMode.enPhase == CatchMode.Phase.VictoryPromptClose)
            {
                bDrawUntouched = false;

                // The opening prompt grows from scale 0.8 to 1 and fades in over 10 ticks; at tick
                // 5, the scale is 0.9 and the alpha 0.5.
                if (xCatchMode.enPhase == CatchMode.Phase.VictoryPrompt)
                {
                    if (xCatchMode.iTimeSinceWinOrLose < 10)
                    {
                        fScale = 0.8f + 0.2f * (xCatchMode.iTimeSinceWinOrLose / 10f);
                        fAlpha = (xCatchMode.iTimeSinceWinOrLose / 10f);
                    }
                    else
                    {
                        fScale = 1f;
                        fAlpha = 1f;
                    }
                }
                else
                {
                    // The closing prompt shrinks from scale 1 to 0.7 and fades out over 10 ticks;
                    // at tick 5, the scale is 0.85 and the alpha 0.5.
                    if (xCatchMode.iTimeSinceWinOrLose < 10)
                    {
                        fScale = 1f - 0.3f * (xCatchMode.iTimeSinceWinOrLose / 10f);
                        fAlpha = 1f - (xCatchMode.iTimeSinceWinOrLose / 10f);
                    }
                }


                // The menu anchors 88 pixels below the entity's camera-relative position, rounded
                // to whole pixels.
                Vector2 v2_menu_pos = Utility.Vector2_ToInts(xCatchMode.xView.xEntity.xTransform.v2Pos - xCamera.v2TopLeft + new Vector2(0f, 88f));
                if (v2_menu_pos.Y < 160f)
                {
                    v2_menu_pos.Y = 160f;
                }
                else if (v2_menu_pos.Y > 268f)
                {
                    // Above 268 the position is clamped to 268, keeping the menu near the entity.
                    v2_menu_pos.Y = 268f;
                }

                // X is held within 91 to 549, a floor 11 pixels higher than the minigame strip's
                // 80.
                if (v2_menu_pos.X < 91f)
                {
                    v2_menu_pos.X = 91f;
                }
                else if (v2_menu_pos.X > 549f)
                {
                    v2_menu_pos.X = 549f;
                }

                spriteBatch.Draw(txMenu_Background, v2_menu_pos, null, cColor * fAlpha, fRotation, Utility.PointToVector2(txMenu_Background), fScale, SpriteEffects.None, 0);
                // The icon is looked up from the caught enemy's type. Its extra origin Y of 58
                // draws it 58 pixels, times fScale, above the menu anchor.
                Texture2D txIcon = EnemyCodex.GetEnemyDisplayIcon(xCatchMode.xBehaviour.xOwner.xEnemyDescription.enType, Program.GetTheGame().Content, false);
                spriteBatch.Draw(txIcon, v2_menu_pos, null, cColor * fAlpha, fRotation, Utility.PointToVector2(txIcon) + new Vector2(0f, 58f), fScale, SpriteEffects.None, 0);
                Color color = Color.White;
                // iCatchChoise 0 highlights Yes and 1 highlights No; any other value leaves both
                // gray.
                if (xCatchMode.iCatchChoise != 0)
                {
                    color = Color.Gray;
                }
                // The origin offsets shift Yes 29 pixels left and No 29 pixels right of the
                // anchor, both 58 pixels below it.
                spriteBatch.Draw(txMenu_Yes, v2_menu_pos, null, color * fAlpha, fRotation, Utility.PointToVector2(txMenu_Yes) + new Vector2(29f, -58f), fScale, SpriteEffects.None, 0);
                if (xCatchMode.iCatchChoise == 1)
                {
                    color = Color.White;
                }
                else
                {
                    color = Color.Gray;
                }
                spriteBatch.Draw(txMenu_No, v2_menu_pos, null, color * fAlpha, fRotation, Utility.PointToVector2(txMenu_No) + new Vector2(-29f, -58f), fScale, SpriteEffects.None, 0);
            }
            else if (xCatchMode.enPhase == CatchMode.Phase.Losing)
            {
                // Losing fades the layer out over 30 ticks, with alpha 0.5 at tick 15. It also
                // tints it red and shakes the anchor by a random -2 to +2 pixels per axis each
                // frame, since Next(5) returns 0 to 4.
                fAlpha = 1f - (float)(xCatchMode.iTimeSinceWinOrLose / 30f);
                cColor = Color.Red;
                v2_position = v2_position + new Vector2(-2 + (float)Program.GetTheGame().randomInVisual.Next(5), -2 + (float)Program.GetTheGame().randomInVisual.Next(5));
            }

            if (bDrawUntouched)
            {
                // The strip is drawn at the anchor. The frame's origin is shifted by 25, which
                // moves it 25 pixels left, and the frame is drawn at 80% of the layer alpha.
                spriteBatch.Draw(txBackgroundStrip, v2_position, null, cColor * fAlpha, fRotation, Utility.PointToVector2(txBackgroundStrip), fScale, SpriteEffects.None, 0);
                spriteBatch.Draw(txTargetFrame, v2_position, null, (cColor * fAlpha) * 0.8f, fRotation, Utility.PointToVector2(txTargetFrame) + new Vector2(25f, 0f), fScale, SpriteEffects.None, 0);

                // Incoming arrows are all drawn yellow. An origin X of -78 + progress shifts an
                // arrow 78 - progress pixels right, so it slides left as progress grows: at
                // progress 0 it starts 78 pixels right, and at progress 103 it matches the frame's
                // 25-pixel left shift. It fades in over its first 14 progress units.
                for (int i = 0; i < xCatchMode.xGame.lxActiveArrows.Count; i++)
                {
                    CatchMode.Game.Arrow xArrow = xCatchMode.xGame.lxActiveArrows[i];
                    float fOpacity = 1f;
                    if (xArrow.fProgress < 14f)
                    {
                        fOpacity = xArrow.fProgress / 14f;
                    }
                    // Any type other than Up, Right, Down, Left or Sword gets the shield texture.
                    Texture2D txArrow;
                    if (xArrow.enType == CatchMode.Game.Arrow.ArrowType.Up)
                    {
                        txArrow = txArrow_Up_Yellow;
                    }
                    else if (xArrow.enType == CatchMode.Game.Arrow.ArrowType.Right)
                    {
                        txArrow = txArrow_Right_Yellow;
                    }
                    else if (xArrow.enType == CatchMode.Game.Arrow.ArrowType.Down)
                    {
                        txArrow = txArrow_Down_Yellow;
                    }
                    else if (xArrow.enType == CatchMode.Game.Arrow.ArrowType.Left)
                    {
                        txArrow = txArrow_Left_Yellow;
                    }
                    else if (xArrow.enType == CatchMode.Game.Arrow.ArrowType.Sword)
                    {
                        txArrow = txArrow_Sword_Yellow;
                    }
                    else
                    {
                        txArrow = txArrow_Shield_Yellow;
                    }

                    spriteBatch.Draw(txArrow, v2_position, null, (cColor * fAlpha) * fOpacity, fRotation, Utility.PointToVector2(txArrow) + new Vector2(-78 + (int)xArrow.fProgress, 0f), fScale, SpriteEffects.None, 0);
                }

                // Old arrows use the same progress-based offset and fade out between progress 141
                // and 154; at 147.5, the alpha is 1 - 6.5 / 13 = 0.5.
                for (int i = 0; i < xCatchMode.xGame.lxOldArrows.Count; i++)
                {
                    CatchMode.Game.Arrow xArrow = xCatchMode.xGame.lxOldArrows[i];
                    float fArrowAlpha = 1f;
                    if (xArrow.fProgress > 141f)
                    {
                        fArrowAlpha = 1f - ((xArrow.fProgress - 141f) / 13f);
                    }

                    Vector2 v2_offset = Vector2.Zero;
                    Texture2D txText;
                    Texture2D txArrow;
                    // A positive iCleared marks a hit, drawn as a green arrow with a grade text;
                    // any grade other than Nice or Great shows as Perfect. Anything else is a
                    // miss, drawn as a red arrow with the Miss text and a random jitter of -1 to
                    // +1 pixel per axis.
                    if (xArrow.iCleared > 0)
                    {
                        if (xArrow.enType == CatchMode.Game.Arrow.ArrowType.Up)
                        {
                            txArrow = txArrow_Up_Green;
                        }
                        else if (xArrow.enType == CatchMode.Game.Arrow.ArrowType.Right)
                        {
                            txArrow = txArrow_Right_Green;
                        }
                        else if (xArrow.enType == CatchMode.Game.Arrow.ArrowType.Down)
                        {
                            txArrow = txArrow_Down_Green;
                        }
                        else if (xArrow.enType == CatchMode.Game.Arrow.ArrowType.Left)
                        {
                            txArrow = txArrow_Left_Green;
                        }
                        else if (xArrow.enType == CatchMode.Game.Arrow.ArrowType.Sword)
                        {
                            txArrow = txArrow_Sword_Green;
                        }
                        else
                        {
                            txArrow = txArrow_Shield_Green;
                        }

                        if (xArrow.enClearGrade == CatchMode.Game.Arrow.ClearGrade.Nice)
                        {
                            txText = txText_Nice;
                        }
                        else if (xArrow.enClearGrade == CatchMode.Game.Arrow.ClearGrade.Great)
                        {
                            txText = txText_Great;
                        }
                        else
                        {
                            txText = txText_Perfect;
                        }
                    }
                    else
                    {
                        txText = txText_Miss;
                        if (xArrow.enType == CatchMode.Game.Arrow.ArrowType.Up)
                        {
                            txArrow = txArrow_Up_Red;
                        }
                        else if (xArrow.enType == CatchMode.Game.Arrow.ArrowType.Right)
                        {
                            txArrow = txArrow_Right_Red;
                        }
                        else if (xArrow.enType == CatchMode.Game.Arrow.ArrowType.Down)
                        {
                            txArrow = txArrow_Down_Red;
                        }
                        else if (xArrow.enType == CatchMode.Game.Arrow.ArrowType.Left)
                        {
                            txArrow = txArrow_Left_Red;
                        }
                        else if (xArrow.enType == CatchMode.Game.Arrow.ArrowType.Sword)
                        {
                            txArrow = txArrow_Sword_Red;
                        }
                        else
                        {
                            txArrow = txArrow_Shield_Red;
                        }

                        v2_offset = new Vector2(-1 + Program.GetTheGame().randomInVisual.Next(3), -1 + Program.GetTheGame().randomInVisual.Next(3));
                    }

                    spriteBatch.Draw(txArrow, v2_position + v2_offset, null, (cColor * fAlpha) * fArrowAlpha, fRotation, Utility.PointToVector2(txArrow) + new Vector2(-78 + (int)xArrow.fProgress, 0f), fScale, SpriteEffects.None, 0);
                    // Grade texts are hidden while fVictoryAlpha is nonzero, which covers the
                    // Victory overlay's fade-in.
                    if (fVictoryAlpha == 0f)
                    {
                        // The text fades out from iCleared 40 to 60 and rises iCleared / 2 pixels
                        // (integer division). Math.Abs makes a negative iCleared rise the same
                        // way. Example: iCleared 50 gives an alpha of 0.5 and a Y origin of 15 +
                        // 25 = 40.
                        float fTextAlpha = 1f;
                        if (xArrow.iCleared > 40)
                        {
                            fTextAlpha = 1f - (float)((xArrow.iCleared - 40) / 20f);
                        }
                        spriteBatch.Draw(txText, v2_position + v2_offset, null, (cColor * fAlpha) * fTextAlpha, fRotation, Utility.PointToVector2(txText) + new Vector2(25f, 15 + Math.Abs(xArrow.iCleared) / 2), fScale, SpriteEffects.None, 0);
                    }

                    // For iCleared 1 to 9 after a hit, the arrow and text are drawn again through
                    // the ShieldFlash effect, fading from 0.9 to 0.1. Ending the batch flushes
                    // earlier draws before the effect applies. The closing Begin leaves a plain
                    // batch open, as it was when Render was entered, since Render draws without
                    // calling Begin itself.
                    if (xArrow.iCleared > 0 && xArrow.iCleared < 10)
                    {
                        float fArrowFlash = 1f - (xArrow.iCleared / 10f);

                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ShieldFlash"].xEffect);

                        spriteBatch.Draw(txArrow, v2_position + v2_offset, null, (cColor * fAlpha) * fArrowFlash, fRotation, Utility.PointToVector2(txArrow) + new Vector2(-78 + (int)xArrow.fProgress, 0f), fScale, SpriteEffects.None, 0);

                        if (fVictoryAlpha == 0f)
                        {
                            float fTextAlpha = 1f;
                            if (xArrow.iCleared > 40)
                            {
                                fTextAlpha = 1f - (float)((xArrow.iCleared - 40) / 20f);
                            }
                            spriteBatch.Draw(txText, v2_position + v2_offset, null, (cColor * fAlpha) * fTextAlpha, fRotation, Utility.PointToVector2(txText) + new Vector2(25f, 15 + xArrow.iCleared / 2), fScale, SpriteEffects.None, 0);
                        }

                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                    }
                }

                // The survival bar's width is the elapsed share of iTimeToSurvive times 61 pixels,
                // capped at 61: iCounter 30 of 120 gives (int)15.25 = 15 pixels.
                int iDrawnPixels = (int)(61f * (xCatchMode.xGame.iCounter / (float)xCatchMode.xGame.iTimeToSurvive));
                if (iDrawnPixels > 61)
                {
                    iDrawnPixels = 61;
                }

                // The source rectangle (0, 0, width, 3) sets the bar's size from
                // RenderMaster.txNoTex. Origin (60, -20) starts the bar 60 pixels left of and 20
                // pixels below the anchor.
                spriteBatch.Draw(RenderMaster.txNoTex, v2_position, new Rectangle(0, 0, iDrawnPixels, 3), cColor * fAlpha, fRotation, new Vector2(60f, -20f), fScale, SpriteEffects.None, 0);

                spriteBatch.Draw(txProgress, Utility.Vector2_ToInts(v2_position), null, cColor * fAlpha, fRotation, Utility.Vector2_ToInts(Utility.PointToVector2(txProgress) + new Vector2(30f, -21f)), fScale, SpriteEffects.None, 0);


                // Four fail marks sit 15 pixels apart, starting 14 pixels right of and 21 pixels
                // below the anchor. Marks with an index below iFails are solid, and the rest are
                // drawn at 40% alpha. The mark at index iFails - 1 swells while iJustFailed is
                // positive: iJustFailed 5 gives a scale of 1.15.
                float fFailScale = 1f;
                for (int i = 0; i < 4; i++)
                {
                    fFailScale = 1f;
                    if (xCatchMode.xGame.iFails == i + 1 && xCatchMode.xGame.iJustFailed > 0)
                    {
                        fFailScale = 1f + 0.3f * (xCatchMode.xGame.iJustFailed / 10f);
                    }
                    if (xCatchMode.xGame.iFails > i)
                    {
                        spriteBatch.Draw(txFail, v2_position + new Vector2(14f + 15f * i, 21f), null, (cColor * fAlpha), fRotation, Utility.PointToVector2(txFail), fScale * fFailScale, SpriteEffects.None, 0);
                    }
                    else
                    {
                        spriteBatch.Draw(txFail, v2_position + new Vector2(14f + 15f * i, 21f), null, (cColor * fAlpha) * 0.4f, fRotation, Utility.PointToVector2(txFail), fScale * fFailScale, SpriteEffects.None, 0);
                    }
                }
            }

            // The Victory overlay redraws the strip and frame through ShieldFlash at fVictoryAlpha
            // in a batch of their own, then reopens a plain batch.
            if (fVictoryAlpha > 0f)
            {
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ShieldFlash"].xEffect);

                spriteBatch.Draw(txBackgroundStrip, v2_position, null, cColor * fVictoryAlpha, fRotation, Utility.PointToVector2(txBackgroundStrip), fScale, SpriteEffects.None, 0);
                spriteBatch.Draw(txTargetFrame, v2_position, null, cColor * fVictoryAlpha, fRotation, Utility.PointToVector2(txTargetFrame) + new Vector2(25f, 0f), fScale, SpriteEffects.None, 0);

                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            }
        }
    }
}

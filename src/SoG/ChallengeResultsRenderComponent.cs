/*
 * Draws the end-of-challenge score board: a three-piece board whose middle strip stretches with
 * the number of challenge records, a box and icon per record, and a localized title. Per-record
 * results and then a total grade are revealed as the stage counters on the shared results object
 * advance, and everything fades out once stage 5 is reached. Render only reads those counters and
 * never advances them. The textures are static and shared by every instance, so Init must run
 * before any Render or grade lookup, or those calls see null textures.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
namespace SoG
{
    public class ChallengeResultsRenderComponent : RenderComponent
    {
        /// <summary>
        /// Shared with whatever advances iStage, iSubStage and iCounter; Render reads them fresh on
        /// every frame.
        /// </summary>
        public Bagmen.ChallengeResults xChallengeResults;
        /// <summary>
        /// Static texture slots stay null until Init fills them, and every instance draws from the
        /// same set.
        /// </summary>
        public static Texture2D txSmallA;
        public static Texture2D txSmallAPlus;
        public static Texture2D txSmallB;
        public static Texture2D txSmallC;
        public static Texture2D txSmallD;
        public static Texture2D txSmallS;
        public static Texture2D txSmallSMinus;
        public static Texture2D txBigA;
        public static Texture2D txBigB;
        public static Texture2D txBigC;
        public static Texture2D txBigD;
        public static Texture2D txBigS;
        public static Texture2D txDamageTaken;
        public static Texture2D txTime;
        public static Texture2D txScoreBoardTop;
        public static Texture2D txScoreBoardMid;
        public static Texture2D txScoreBoardBot;
        public static Texture2D txListEntryBox;
        public static Texture2D txNew;
        /// <summary>
        /// Anchor for every offset below; offsets are added unscaled, so fScale only enlarges each
        /// sprite, not the spacing between them.
        /// </summary>
        private Vector2 v2TopLeft = new Vector2(208, 73);

        /// <summary>
        /// Loads every texture once from the content pipeline; it must be called before any
        /// instance renders.
        /// </summary>
        public static void Init(ContentManager Content)
        {
            txBigA = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/A_big");
            txBigB = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/B_big");
            txBigC = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/C_big");
            txBigD = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/d_big");
            txBigS = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/S_big");
            txSmallS = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/s");
            txSmallSMinus = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/sminus");
            txSmallA = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/a");
            txSmallAPlus = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/aplus");
            txSmallB = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/b");
            txSmallC = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/c");
            txSmallD = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/d");
            txDamageTaken = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/damagetaken");
            txTime = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/time");
            txScoreBoardTop = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/scoreboard_top");
            txScoreBoardMid = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/scoreboard_mid");
            txScoreBoardBot = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/scoreboard_bot");
            txListEntryBox = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/scorebox");
            txNew = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/new");
        }

        public ChallengeResultsRenderComponent(Bagmen.ChallengeResults xDataHolder)
        {
            // Keeps the reference, so stage changes made elsewhere show up on the next Render.
            this.xChallengeResults = xDataHolder;
            ContentManager content = Program.GetTheGame().Content;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            // Fade-out: at stage 5 or later alpha falls by one twentieth per counter tick, e.g.
            // iCounter 10 gives 0.5 and 20 gives 0; before stage 5 fAlpha keeps whatever value it
            // already had.
            if (xChallengeResults.iStage >= 5)
            {
                this.fAlpha = 1 - (float)xChallengeResults.iCounter / 20;
            }
            // Each record row is 25 pixels tall, so 4 records give a 100 pixel middle strip.
            int iScoreBoardMidLength = xChallengeResults.xDataHolder.lxChallengeRecords.Count * 25;

            // Fixed at 1, so multiplying colors and text scale by it leaves them unchanged.
            float fVerticalScaleRatio = 1;

            spriteBatch.Draw(txScoreBoardTop, v2TopLeft,
                null, Color.White * fAlpha * fVerticalScaleRatio, 0f, Vector2.Zero, this.fScale, SpriteEffects.None, 0);
            // The source rectangle crops the middle texture to 201 by iScoreBoardMidLength,
            // stretching the board with the record count; zero records gives an empty strip.
            spriteBatch.Draw(txScoreBoardMid, v2TopLeft + new Vector2(13, 62),
                new Rectangle(0, 0, 201, iScoreBoardMidLength), Color.White * fAlpha * fVerticalScaleRatio, 0f, Vector2.Zero, this.fScale, SpriteEffects.None, 0);
            // The bottom piece starts 3 pixels above the end of the middle strip: with length 100
            // the strip spans y 62 to 162 and the bottom starts at y 159.
            spriteBatch.Draw(txScoreBoardBot, v2TopLeft + new Vector2(4, 61 + iScoreBoardMidLength - 2),
                null, Color.White * fAlpha * fVerticalScaleRatio, 0f, Vector2.Zero, this.fScale, SpriteEffects.None, 0);

            // Boxes and type icons for all records are drawn from the first frame; a record whose
            // grade type is neither Time_LowerIsBetter nor DamageTaken gets an empty box.
            for (int i = 0; i < xChallengeResults.xDataHolder.lxChallengeRecords.Count; i++)
            {
                // Row i sits at y 61 + 25i, e.g. row 2 at 111, matching the 25 pixel pitch of the
                // middle strip.
                Vector2 v2EntryPos = v2TopLeft + new Vector2(17, 61 + 25 * i);
                spriteBatch.Draw(txListEntryBox, v2EntryPos,
                    null, Color.White * fAlpha * fVerticalScaleRatio, 0f, Vector2.Zero, this.fScale, SpriteEffects.None, 0);
                if (xChallengeResults.xDataHolder.lxChallengeRecords[i].enGradeType == ChallengeDataHolder.GradeType.Time_LowerIsBetter)
                {
                    spriteBatch.Draw(txTime, v2EntryPos + new Vector2(4, 8),
                        null, Color.White * fAlpha, 0f, Vector2.Zero, this.fScale, SpriteEffects.None, 0);
                }
                if (xChallengeResults.xDataHolder.lxChallengeRecords[i].enGradeType == ChallengeDataHolder.GradeType.DamageTaken)
                {
                    spriteBatch.Draw(txDamageTaken, v2EntryPos + new Vector2(4, 7),
                        null, Color.White * fAlpha, 0f, Vector2.Zero, this.fScale, SpriteEffects.None, 0);
                }
            }
            
            // The challenge type selects a description whose display-name key is localized from
            // the Menus library, and the font is chosen for that same key.
            string sTitleKey = ChallengeMenu.denxChallengeDescriptions[xChallengeResults.xDataHolder.enChallengeType].sDisplayName;
            string sTitle = CAS.GetLibraryText("Menus", sTitleKey);
            SpriteFont fontTitle = CAS.GetAppropriateFont("Menus", sTitleKey, FontManager.FontType.Bold8Spacing1);
            // The anchor is v2TopLeft + (115, 48), with half the measured text size rounded to
            // whole pixels passed as the offset argument.
            Program.GetTheGame()._RenderMaster_RenderTextWithOutline(fontTitle, sTitle, 
                v2TopLeft + new Vector2(115, 48),
                Utility.Vector2_ToInts(fontTitle.MeasureString(sTitle) / 2),
                fVerticalScaleRatio, Color.White * fAlpha * fVerticalScaleRatio, Color.Black * fAlpha * fVerticalScaleRatio * 0.6f, false);

            // From stage 2, results appear row by row: iSubStage caps how many rows show, e.g. 2
            // with 4 records shows rows 0 and 1, and the Count test stops a larger iSubStage from
            // indexing past the list.
            if (xChallengeResults.iStage >= 2)
            {
                for (int i = 0; i < xChallengeResults.xDataHolder.lxChallengeRecords.Count && i < xChallengeResults.iSubStage; i++)
                {
                    Vector2 v2EntryPos = v2TopLeft + new Vector2(17, 61 + 25 * i);
                    if (xChallengeResults.xDataHolder.lxChallengeRecords[i].enGradeType == ChallengeDataHolder.GradeType.Time_LowerIsBetter)
                    {
                        SpriteFont fontTime = InGameMenu.fontItemSorting;
                        // The record formats its own value; time text starts at x 42 in the row,
                        // and damage text further right at x 98.
                        string sTime = xChallengeResults.xDataHolder.lxChallengeRecords[i].ToString();
                        Program.GetTheGame()._RenderMaster_RenderTextWithOutline(fontTime, sTime,
                            v2EntryPos + new Vector2(42, 5),
                            Vector2.Zero,
                            fVerticalScaleRatio, Color.White * fAlpha, Color.Black * fAlpha * 0.3f, false);
                        // Both grade types place the small grade sprite at the same x 178, so
                        // grades line up in one column.
                        Texture2D txGrade = GradeToSmallTexture(xChallengeResults.xDataHolder.lxChallengeRecords[i].enGradeValue);
                        spriteBatch.Draw(txGrade, v2EntryPos + new Vector2(178, 12),
                            null, Color.White * fAlpha, 0f, 
                            Utility.PointToVector2(txGrade), 
                            this.fScale, SpriteEffects.None, 0);
                    }
                    if (xChallengeResults.xDataHolder.lxChallengeRecords[i].enGradeType == ChallengeDataHolder.GradeType.DamageTaken)
                    {
                        SpriteFont fontDamageTaken = InGameMenu.fontItemSorting;
                        string sDamageTaken = xChallengeResults.xDataHolder.lxChallengeRecords[i].ToString();
                        Program.GetTheGame()._RenderMaster_RenderTextWithOutline(fontDamageTaken, sDamageTaken,
                            v2EntryPos + new Vector2(98, 5),
                            Vector2.Zero, 
                            fVerticalScaleRatio, Color.White * fAlpha, Color.Black * fAlpha * 0.3f, false);
                        Texture2D txGrade = GradeToSmallTexture(xChallengeResults.xDataHolder.lxChallengeRecords[i].enGradeValue);
                        spriteBatch.Draw(txGrade, v2EntryPos + new Vector2(178, 12),
                            null, Color.White * fAlpha, 0f,
                            Utility.PointToVector2(txGrade), 
                            this.fScale, SpriteEffects.None, 0);
                    }
                    // lbBrokeRecord is indexed in parallel with lxChallengeRecords, so it needs an
                    // entry for every row shown.
                    if (xChallengeResults.xDataHolder.lbBrokeRecord[i])
                    {
                        spriteBatch.Draw(txNew, v2EntryPos + new Vector2(130, 7),
                            null, Color.White * fAlpha, 0f, Vector2.Zero, this.fScale, SpriteEffects.None, 0);
                    }
                }
            }
            // From stage 3, the total grade is drawn below the board; its y of 80 plus the strip
            // length moves it down as records are added.
            if (xChallengeResults.iStage >= 3)
            {
                Texture2D txGrade = GradeToBigTexture(xChallengeResults.xDataHolder.enTotalGrade);
                spriteBatch.Draw(txGrade, v2TopLeft + new Vector2(152, 80 + iScoreBoardMidLength),
                    null, Color.White * fAlpha, 0f, Utility.PointToVector2(txGrade), 
                    this.fScale, SpriteEffects.None, 0);
                if (xChallengeResults.xDataHolder.bBrokeTotalRecord)
                {
                    // Net offset is (167, 71 + iScoreBoardMidLength), placing the marker up and to
                    // the right of the total grade.
                    spriteBatch.Draw(txNew, v2TopLeft + new Vector2(155, 83 + iScoreBoardMidLength) + new Vector2(12, -12),
                        null, Color.White * fAlpha, 0f, Vector2.Zero, this.fScale, SpriteEffects.None, 0);
                }
            }
        }

        /// <summary>
        /// Only C, B and A have their own sprites; every other value falls back to the S sprite, so
        /// the S-minus and A-plus textures are never returned here.
        /// </summary>
        public static Texture2D GradeToSmallTexture(ChallengeDataHolder.Grade enGrade)
        {
            switch (enGrade)
            {
                case ChallengeDataHolder.Grade.C: return txSmallC;
                case ChallengeDataHolder.Grade.B: return txSmallB;
                case ChallengeDataHolder.Grade.A: return txSmallA;
                default: return txSmallS;
            }
        }

        /// <summary>
        /// Same mapping as the small version, with any grade other than C, B or A drawn as the big
        /// S.
        /// </summary>
        public static Texture2D GradeToBigTexture(ChallengeDataHolder.Grade enGrade)
        {
            switch (enGrade)
            {
                case ChallengeDataHolder.Grade.C: return txBigC;
                case ChallengeDataHolder.Grade.B: return txBigB;
                case ChallengeDataHolder.Grade.A: return txBigA;
                default: return txBigS;
            }
        }

        /// <summary>
        /// Arcade grades add D; any value not listed falls back to the small S sprite.
        /// </summary>
        public static Texture2D GradeToSmallTexture(GameSessionData.ArcadeGrade enGrade)
        {
            switch (enGrade)
            {
                case GameSessionData.ArcadeGrade.D: return txSmallD;
                case GameSessionData.ArcadeGrade.C: return txSmallC;
                case GameSessionData.ArcadeGrade.B: return txSmallB;
                case GameSessionData.ArcadeGrade.A: return txSmallA;
                default: return txSmallS;
            }
        }

        /// <summary>
        /// Big sprite counterpart of the arcade mapping, with D, C, B and A matched and everything
        /// else drawn as S.
        /// </summary>
        public static Texture2D GradeToBigTexture(GameSessionData.ArcadeGrade enGrade)
        {
            switch (enGrade)
            {
                case GameSessionData.ArcadeGrade.D: return txBigD;
                case GameSessionData.ArcadeGrade.C: return txBigC;
                case GameSessionData.ArcadeGrade.B: return txBigB;
                case GameSessionData.ArcadeGrade.A: return txBigA;
                default: return txBigS;
            }
        }
    }
}

/*
 * Shows a dialogue at the bottom of the screen and advances it on a timer, with no input. The
 * constructor takes the dialogue from the override collection when it has the region and ID, and
 * otherwise from the default one. OnAdd registers Render as a GUI draw delegate and loads the
 * first line through NextLine. Update reveals characters, waits a pause based on line length and
 * calls NextLine again. When the lines run out or the game-over screen starts, iClosing counts up
 * to 8 while Render fades out; then the watcher is flagged for removal and OnRemove unregisters
 * the delegate.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework.Audio;

using SoG;

namespace Watchers
{
    public class AutoDialogueDisplayWatcher : Watcher
    {
        public Dialogue xDialogue;
        public TextBatch xCurBatch;
        public DialogueLine xCL;

        public DialogueLineDisplay xCurLine;
        public DialogueCharacterData xCharData;

        /// <summary>
        /// Ticks since the line began. NextLine sets it to 8, so Render's fade-in cap iCounter / 8
        /// is already 1 on every line.
        /// </summary>
        public int iCounter;
        public int iLineNumber;
        public int iTextSpeed;
        public int iWaitAtEndOfLine;
        public int iAtEndCounter;
        /// <summary>
        /// Stays 0 while the dialogue shows. NextLine or the game-over check sets it to 1, and
        /// Update then raises it each tick until 8.
        /// </summary>
        public int iClosing;

        /// <summary>
        /// True only when the override collection supplied the dialogue; NextLine then takes the
        /// font from the Dialogue category.
        /// </summary>
        private bool bCurrentDialogueTranslated;

        public DelegateRenderComponent delRender;
	
	    /// <summary>
	    /// The default collection is read without ContainsKey checks, so the region and ID must
	    /// exist there whenever the override lacks them.
	    /// </summary>
	    public AutoDialogueDisplayWatcher(string sDialogueRegion, string sDialogueID)
        {
            DialogueGod xOverrideGod = Program.GetTheGame().xDialogueGod_Override;
            DialogueGod xDefaultGod = Program.GetTheGame().xDialogueGod_Default;

            bCurrentDialogueTranslated = false;
            if (xOverrideGod != null && xOverrideGod.dsxDialogueCollections.ContainsKey(sDialogueRegion) &&
                xOverrideGod.dsxDialogueCollections[sDialogueRegion].dsxDialogues.ContainsKey(sDialogueID))
            {
                xDialogue = xOverrideGod.dsxDialogueCollections[sDialogueRegion].dsxDialogues[sDialogueID];
                bCurrentDialogueTranslated = true;
            }
            else
            {
                xDialogue = xDefaultGod.dsxDialogueCollections[sDialogueRegion].dsxDialogues[sDialogueID];
            }
        }

        public override void OnAdd()
        {
            delRender = new DelegateRenderComponent(Render);
            Program.game.xRenderMaster.RegisterGUIRenderComponent(delRender);

            // One more character is revealed every 3 ticks.
            iTextSpeed = 3;


            iLineNumber = -1;


            NextLine();
        }

        public void Render(SpriteBatch spriteBatch)
        {
            float fAlphaCap = Math.Min(1f, iCounter / 8f);
            if(iClosing > 0)
            {
                // Fades out over the closing ticks: iClosing 4 gives 0.5.
                fAlphaCap = 1f - (iClosing / 8f);
            }

            Vector2 v2DefaultLocation = Vector2.Zero;

            int iShakeAmount = 0;
            // Centre of the text box: the middle of the screen horizontally, 50 px above the
            // bottom.
            Vector2 v2DrawPosition = new Vector2(Program.GetTheGame().xCamera.iScreenWidth * 0.5f, Program.GetTheGame().xCamera.iScreenHeight - 50);                    
            v2DrawPosition += v2DefaultLocation;

            if (iShakeAmount > 0)
            {
                int iShakeRange = iShakeAmount / 8;
                v2DrawPosition.X += -iShakeRange + Program.GetTheGame().randomInVisual.Next(iShakeRange * 2);
                v2DrawPosition.Y += -iShakeRange + Program.GetTheGame().randomInVisual.Next(iShakeRange * 2);
                iShakeAmount--;
            }
            // Top-left corner of the box, rounded to whole pixels. Every portrait, text and name
            // plate offset below is measured from here.
            Vector2 v2WhereToLine = v2DrawPosition - new Vector2(DialogueSystem.txBorderBottom.Width, DialogueSystem.txBorderBottom.Height) / 2f;
            v2WhereToLine = Utility.Vector2_ToInts(v2WhereToLine);


            // The origin is at the texture's centre, so the box is centred on v2DrawPosition.
            spriteBatch.Draw(DialogueSystem.txBorderBottom, Utility.Vector2_ToInts(v2DrawPosition), null, Color.White * fAlphaCap,
                0f, Utility.Vector2_ToInts(new Vector2(DialogueSystem.txBorderBottom.Width, DialogueSystem.txBorderBottom.Height) / 2f), 1f, SpriteEffects.None,
                0f);

            String sMood = xCL.sMood;
            // An empty or None mood means no portrait is drawn, and the text starts further left
            // (else branch).
            if (sMood != "" && sMood != "None")
            {
                string sEmotion = sMood;


                        // The mood must be a key in the speaker's expression table.
                        Texture2D txChar = xCharData.dstxExpressions[sEmotion];

                Color xColor = Color.White;

                if (xCurLine.bSilhouette)
                {
                    xColor = Color.Black;
                }

                // Anchored at its bottom centre, 55 px right and 72 px down from the box corner.
                spriteBatch.Draw(txChar, v2WhereToLine + new Vector2(55, 72), null, xColor * fAlphaCap,
                        0f, new Vector2(txChar.Width / 2, txChar.Height), 1f, SpriteEffects.None,
                        0f);

                // For these two assets a hair overlay matching the main character's hair colour is
                // drawn over the portrait.
                if (xCharData.sAssetName == "Charlotte" || xCharData.sAssetName == "YoungCharlotte")
                {
                    // Get the character's current hair color and what they look like.
                    PlayerView xMainCharacter = Program.game.xGameSessionData.xMainCharacter;

                    String sCurHairColor = "hair_";

                    // Hair colour values come in groups of three: 0–2 black, 3–5 white and so on
                    // up to 27–29 pink, so value 10 gives hair_brown. Above 29 the name stays
                    // hair_.
                    if ((byte)xMainCharacter.xEquipment.xClothingSet.enHairColor <= 2)
                    {
                        sCurHairColor += "black";
                    }
                    else if ((byte)xMainCharacter.xEquipment.xClothingSet.enHairColor <= 5)
                    {
                        sCurHairColor += "white";
                    }
                    else if ((byte)xMainCharacter.xEquipment.xClothingSet.enHairColor <= 8)
                    {
                        sCurHairColor += "red";
                    }
                    else if ((byte)xMainCharacter.xEquipment.xClothingSet.enHairColor <= 11)
                    {
                        sCurHairColor += "brown";
                    }
                    else if ((byte)xMainCharacter.xEquipment.xClothingSet.enHairColor <= 14)
                    {
                        sCurHairColor += "blonde";
                    }
                    else if ((byte)xMainCharacter.xEquipment.xClothingSet.enHairColor <= 17)
                    {
                        sCurHairColor += "green";
                    }
                    else if ((byte)xMainCharacter.xEquipment.xClothingSet.enHairColor <= 20)
                    {
                        sCurHairColor += "teal";
                    }
                    else if ((byte)xMainCharacter.xEquipment.xClothingSet.enHairColor <= 23)
                    {
                        sCurHairColor += "blue";
                    }
                    else if ((byte)xMainCharacter.xEquipment.xClothingSet.enHairColor <= 26)
                    {
                        sCurHairColor += "purple";
                    }
                    else if ((byte)xMainCharacter.xEquipment.xClothingSet.enHairColor <= 29)
                    {
                        sCurHairColor += "pink";
                    }
                    
                    String sAddPiece = "";

                    if (xCharData.sAssetName == "YoungCharlotte")
                    {                        
                        sAddPiece = "Young/";
                    }

                    // For example, value 7 on YoungCharlotte loads .../Charlotte/Young/hair_red.
                    // The overlay reuses the portrait's origin so both images line up.
                    Texture2D txChar2 = CAS.RegionContent.Load< Texture2D>("GUI/Dialogue/Portraits/Dad/Charlotte/" + sAddPiece + sCurHairColor);
                    spriteBatch.Draw(txChar2, v2WhereToLine + new Vector2(55, 72), null, Color.White * fAlphaCap,
                        0f, new Vector2(txChar.Width / 2, txChar.Height), 1f, SpriteEffects.None,
                         0f);
                }

                // Text moves 2 px lower when a Dialogue font category is loaded.
                int iSpeakerOverrideY = (FontManager.dsxCategoryFonts.ContainsKey("Dialogue")) ? 2 : 0;
                // Text starts 116 px right of the box corner, past the portrait column.
                xCurLine.xTextBatch.Render(spriteBatch, v2WhereToLine + new Vector2(4 + 4 + 108, 0 + 4 + iSpeakerOverrideY), fAlphaCap, TextBatch.TextAlignment.TopLeft,
                     1f);

                //Name plate
                Texture2D txNamePlate = DialogueSystem.txNamePlate;
                SpriteFont sfCurrentSpeakerNameFont = FontManager.Reg7;
               
                // A non-empty name override on the line wins over the character's own name.
                string sSpeakerNameToWrite = (xCurLine.sNameOverride != "") ? xCurLine.sNameOverride : xCharData.sName;

                // Translated names with an InMenuDescription font use the large plate. The 2 px
                // shift of v2WhereToLine also moves the plate and the name drawn after it.
                if (xCharData.bNameTranslated && FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription"))
                {
                    txNamePlate = DialogueSystem.txNamePlate_Large;
                    v2WhereToLine.Y += 2;
                    
                    sfCurrentSpeakerNameFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7); 
                }

                // Text width plus 12 px of padding, at least 50: a 30 px name gives 42 and is
                // widened to 50.
                int iWidthOfName = (int)sfCurrentSpeakerNameFont.MeasureString(sSpeakerNameToWrite).X + 8 + 4;
                if (iWidthOfName < 50)
                {
                    iWidthOfName = 50;
                }

                int iYOffset = 65;
                // Three-slice plate centred on x 55, the portrait's centre: a 4 px left cap, the 1
                // px column at x 5 stretched to width - 8, and a 4 px right cap taken from x 72.
                // For width 50 the pieces start at 30, 34 and 76, and 34 + 42 = 76, so they meet.
                spriteBatch.Draw(txNamePlate, v2WhereToLine + new Vector2(55 - iWidthOfName / 2, iYOffset), new Rectangle(0, 0, 4, txNamePlate.Height), Color.White * fAlphaCap,
                    0f, Vector2.Zero, 1f, SpriteEffects.None,
                    0f);
                spriteBatch.Draw(txNamePlate, v2WhereToLine + new Vector2(55 - iWidthOfName / 2 + 4, iYOffset), new Rectangle(5, 0, 1, txNamePlate.Height), Color.White * fAlphaCap,
                    0f, Vector2.Zero, new Vector2(iWidthOfName - 8, 1), SpriteEffects.None,
                    0f);
                spriteBatch.Draw(txNamePlate, v2WhereToLine + new Vector2(55 + iWidthOfName / 2 - 4, iYOffset), new Rectangle(72, 0, 4, txNamePlate.Height), Color.White * fAlphaCap,
                    0f, Vector2.Zero, 1f, SpriteEffects.None,
                    0f);

                
                // The name is centred on a point set by the plate texture's own size, not by
                // iWidthOfName, and uses the string's centre as its origin.
                Vector2 v2Center = Utility.Vector2_ToInts(new Vector2(txNamePlate.Width, txNamePlate.Height) / 2f);
                spriteBatch.DrawString(sfCurrentSpeakerNameFont,
                    sSpeakerNameToWrite,
                    v2WhereToLine + new Vector2(17, 66) + v2Center, Color.White * fAlphaCap,
                     0f, Utility.Vector2_ToInts(sfCurrentSpeakerNameFont.MeasureString(sSpeakerNameToWrite) / 2), 1f,
                    SpriteEffects.None,
                    0f);
            }
            else
            {
                // Without a portrait the text starts 11 px in from the box corner.
                xCurLine.xTextBatch.Render(spriteBatch, v2WhereToLine + new Vector2(4 + 7, 0 + 4), fAlphaCap, TextBatch.TextAlignment.TopLeft,
                    1f);
            }
        }

        /// <summary>
        /// Loads the next line: resets the end-of-line wait, builds a new display for its text with
        /// the chosen font and loads the speaker's data. Past the last line it starts closing
        /// instead.
        /// </summary>
        public void NextLine()
        {
            iLineNumber++;
            if (xDialogue.lxDialogueLines.Count > iLineNumber)
            {
                xCL = xDialogue.lxDialogueLines[iLineNumber];

                iAtEndCounter = 0;

                iCounter = 8;

                xCurLine = new DialogueLineDisplay();

                SpriteFont currentFont = FontManager.GetFont(FontManager.FontType.Bold10);
                if (bCurrentDialogueTranslated)
                {
                    currentFont = FontManager.GetFontByCategory("Dialogue", FontManager.FontType.Bold10);
                }
                

                xCurLine.SetNewLine(xCL.sUnparsedFullLine, currentFont);
                xCharData = DialogueCharacterLoading.GetCharacterData(xCL.sSpeaker, Level.WorldRegion.NotLoaded);
            }
            else
            {
                iClosing = 1;
            }
        }

	    public override void Update()
        {

            // Closing runs from iClosing 1 to 8. Returning here stops text and lines from
            // advancing during the fade.
            if (iClosing > 0)
            {
                iClosing++;
                if (iClosing == 8)
                {
                    bToBeDestroyed = true;
                }
                return;
            }

            // This only flags closing; the rest of this tick still runs, and the fade starts on
            // the next tick.
            if(Program.game.xStateMaster.enPlayingState == StateMaster.GameplayStates.GameOverScreen)
            {
                //Closing to make way for game over screen
                iClosing = 1;
            }


            iCounter++;

            // Reveals one character when iCounter is a multiple of iTextSpeed. Because the count
            // starts at 8, the first reveal comes at 9, then 12, 15 and so on.
            if (iCounter % iTextSpeed == 0 && !xCurLine.IsAtEnd())
            {
                xCurLine.iLinePosition++;

                xCurLine.xTextBatch.OverridePosition(xCurLine.iLinePosition);
            }

            if (xCurLine.IsAtEnd())
            {
                iAtEndCounter++;
                // The pause grows with line length: 60 ticks plus 1.5 per character, so a
                // 40-character line waits 120 ticks before NextLine.
                if (iAtEndCounter >= 60f + xCurLine.iLinePosition * 1.5f)
                {
                    NextLine();
                }
            }
	    }

	    /// <summary>
	    /// Removes the GUI draw delegate registered in OnAdd.
	    /// </summary>
	    public override void OnRemove()
        {
            delRender.Unregister();
	    }
    }
}

/*
 * Turns a string with brace tags into coloured text strips and draws them. The constructor walks
 * the tags left to right. Text before each tag goes to AddTextStrip, which splits it at newlines
 * into TextItem strips, each with a pixel offset. Colour tags change the colour used for the text
 * that follows. Width and height are then worked out from the strips. Render draws them with
 * alignment, scale, an outline or shadow, and, when OverridePosition is set, only the first
 * iTextPosition characters, which gives a typing effect. GetTotalLength, IsPositionAtEnd and
 * GetCurrentDisplayedCleanText count characters the same way Render does, with each line break
 * counted as one. MakeTextCentered can later rewrite the strips' X offsets.
 */
namespace SoG
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;

	/// <summary>
	/// Parses a string for color tags and splits it into colored text strips that are printed through a spriteBatch.
	/// 
	/// Sample of a Batch String:
	/// "All your {c=blue}base{/c} belong to {c=name}us."
	/// </summary>

	public class TextBatch
	{

		#region NEW!  iTextPosition and bUsePositionOverride
		/// <summary>
		/// The constructor sets this to the length of the source text, tag characters included, so
		/// the full text is covered before any override.
		/// </summary>
		private int iTextPosition;
		private bool bUsePositionOverride = false;

		#endregion
		public int iTextWidth, iTextHeight;

		#region Containers
		public List<TextItem> lxProcessedTexts = new List<TextItem>();
		public List<IconItem> lxProcessedIcons = new List<IconItem>();

		#endregion
		private string sOriginalText;
		private string sCleanText;
		public SpriteFont fontToUse;
		public Color cShadow = Color.Black * 0.4f;
		public Color cOutline = Color.Transparent;

		public void SetShadow(Color cShadowCol)
		{
			cShadow = cShadowCol;
		}

		public bool IsPositionAtEnd()
		{
			// With the override off the whole text is drawn, so it always counts as finished.
			if (!bUsePositionOverride || iTextPosition >= GetTotalLength())
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Length of the text we're printing, line breaks included.
		/// </summary>
		public int GetTotalLength()
		{
			int iReturn = 0;
			foreach (TextItem xIt in lxProcessedTexts)
			{
				iReturn += xIt.sText.Length;
				// Adds one for the "\n" that AddTextStrip removed from the end of this strip.
				if (xIt.bFromLineBreak) { iReturn++; }
			}
			return iReturn;
		}

		/// <summary>
		/// Limits rendering to the given number of characters.
		/// </summary>
		public void OverridePosition(int position)
		{
			bUsePositionOverride = true;
			iTextPosition = position;
		}

		public void CancelOverride()
		{
			bUsePositionOverride = false;
		}

		public TextBatch(SpriteFont font, string p_sSourceText) : this(font, p_sSourceText, Color.White)
		{
		}

		public TextBatch(SpriteFont font, string p_sSourceText, Color p_cMainColor, int iWidth = -1, params float[] p_afValues) // iWidth is the max sentence width, to be used with centering
		{
			fontToUse = font;
			string sTempText = p_sSourceText, sRebuiltText = sTempText;
			sOriginalText = p_sSourceText;
			bool bBatch = true;

			//Default values
			Color cKratosColor = new Color(245, 139, 139), cNameColor = new Color(77, 206, 254), cEnemyColor = new Color(242, 232, 116), cGoodNewsColor = new Color(242, 232, 116);
			Color cLocationColor = new Color(186, 126, 220), cButtonColor = new Color(77, 206, 254);

			// A first value of 1 switches every tag colour to the alternate palette.
			if (p_afValues.Length > 0 && p_afValues[0] == 1)
			{
				cKratosColor = new Color(225, 96, 96); cNameColor = new Color(81, 146, 196); cButtonColor = new Color(81, 146, 196);
				cEnemyColor = new Color(95, 170, 59); cGoodNewsColor = new Color(95, 170, 59); cLocationColor = new Color(162, 128, 191);
			}

			//Setting up defaults.
			Vector2 v2Offset = Vector2.Zero;
			Color cCurrentColor = p_cMainColor;
			int iTagStart, iTagEnd;
			string sIdentifier, sValue, sBefore;

			while (bBatch)
			{
				#region Get the closest { and trim the end
				// A missing "{" leaves iTagStart at -1, so the "}" search starts at index 0.
				// Either brace missing ends parsing, and the rest, stray braces included, becomes
				// the final strip.
				iTagStart = sTempText.IndexOf("{");
				iTagEnd = sTempText.IndexOf("}", iTagStart + 1);
				if (iTagStart == -1 || iTagEnd == -1) { break; }

				sBefore = (iTagStart > 0) ? sTempText.Substring(0, iTagStart) : "";
				if (sBefore != "")
				{
					AddTextStrip(sBefore, cCurrentColor, v2Offset, out v2Offset);
				}

				// The identifier is the single character after "{", and the value runs from there
				// up to "}". For "All your {c=blue}base{/c}", the first pass emits "All your ",
				// reads "c" and "=blue", and leaves "base{/c}".
				sIdentifier = sTempText.Substring(iTagStart + 1, 1);
				sValue = sTempText.Substring(iTagStart + 2, (iTagEnd - iTagStart - 2));
				// The tag is removed before the prefix; the tag lies after the prefix, so removing
				// it leaves the prefix in place.
				sTempText = sTempText.Remove(iTagStart, (iTagEnd - iTagStart) + 1);
				if (sBefore != "")
				{
					sTempText = sTempText.Remove(0, sBefore.Length);
				}

				#endregion

				#region Slice up the strings and order them as going processed 
				//Eg {c=red}
				#region Colors
				if (sIdentifier == "c")
				{
					// A colour value that matches none of these leaves the colour as it was.
					// Identifiers other than "c" and "/" drop their tag and change nothing.
					if (sValue == "=red") { cCurrentColor = Color.Red; }
					else if (sValue == "=blue") { cCurrentColor = Color.Blue; }
					else if (sValue == "=name") { cCurrentColor = cNameColor; }
					else if (sValue == "=location") { cCurrentColor = cLocationColor; }
					else if (sValue == "=enemy" || sValue == "=monster") { cCurrentColor = cKratosColor; }
					else if (sValue == "=goodnews") { cCurrentColor = cGoodNewsColor; }
					else if (sValue == "=item") { cCurrentColor = cEnemyColor; }
					else if (sValue == "=button") { cCurrentColor = cButtonColor; }
					else if (sValue == "=green") { cCurrentColor = new Color(28, 224, 47); }
				}
				else if (sIdentifier == "/")
				{
					cCurrentColor = p_cMainColor;
				}

				#endregion
				#endregion
			}

			// An empty strip is still added when nothing was produced, so the list is never empty;
			// the height step below indexes its last item.
			if (sTempText != "" || lxProcessedTexts.Count == 0)
			{
				AddTextStrip(sTempText, cCurrentColor, v2Offset, out v2Offset);
			}

			this.sCleanText = "";
			// sCleanText joins the strips without their newlines.
			for (int i = 0; i < lxProcessedTexts.Count; i++)
			{
				this.sCleanText += lxProcessedTexts[i].sText;

				// Width is the widest line end, counting each strip's X offset on its line.
				int iTempWidth = (int)(lxProcessedTexts[i].v2Offset.X + fontToUse.MeasureString(lxProcessedTexts[i].sText).X);
				if (iTempWidth > iTextWidth)
				{
					iTextWidth = iTempWidth;
				}
			}



			#region iTextHeight

			// Height is the last strip's Y plus its measured height. With LineSpacing 20, a
			// third-line strip sits at Y 40, so the height is 40 plus that strip's measured
			// height.
			var itextHeight = (int)lxProcessedTexts[lxProcessedTexts.Count - 1].v2Offset.Y + (int)fontToUse.MeasureString(lxProcessedTexts[lxProcessedTexts.Count - 1].sText).Y;
			iTextHeight = itextHeight;
			#endregion

			// A given width replaces the measured one; this is the width used for alignment.
			if (iWidth != -1)
			{
				iTextWidth = iWidth;
			}

			#region make iTextPosition be the end of the text box
			iTextPosition = sRebuiltText.Length;
			#endregion
		}

		public void Render(SpriteBatch spriteBatch, Vector2 p_v2Position, float p_fAlpha, TextAlignment p_enAlignment)
		{
			this.Render(spriteBatch, p_v2Position, p_fAlpha, p_enAlignment, 1f);
		}
		public void Render(SpriteBatch spriteBatch, Vector2 p_v2Position, float p_fAlpha, TextAlignment p_enAlignment, float p_fScale)
		{
			this.Render(spriteBatch, p_v2Position, p_fAlpha, p_enAlignment, p_fScale, Color.White, false);
		}
		public void Render(SpriteBatch spriteBatch, Vector2 p_v2Position, float p_fAlpha, TextAlignment p_enAlignment, float p_fScale, Color p_cOverrideColor)
		{
			this.Render(spriteBatch, p_v2Position, p_fAlpha, p_enAlignment, p_fScale, p_cOverrideColor, true);
		}

		private void Render(SpriteBatch spriteBatch, Vector2 p_v2Position, float p_fAlpha, TextAlignment p_enAlignment, float p_fScale, Color p_cOverrideColor, bool p_bUseOverride)
		{
			#region Setup
			SpriteFont fontUnder = fontToUse;
			Vector2 v2Align = Vector2.Zero;
			#endregion

			#region Align
			switch (p_enAlignment)
			{
				case TextAlignment.TopMid:
					v2Align = new Vector2(iTextWidth / 2f, 0); break;

				case TextAlignment.TopRight:
					v2Align = new Vector2(iTextWidth, 0); break;

				case TextAlignment.MidLeft:
					v2Align = new Vector2(0, iTextHeight / 2f); break;

				case TextAlignment.Center:
					v2Align = new Vector2(iTextWidth / 2f, iTextHeight / 2f); break;

				case TextAlignment.MidRight:
					v2Align = new Vector2(iTextWidth, iTextHeight / 2f); break;

				case TextAlignment.BotRight:
					v2Align = new Vector2(iTextWidth, iTextHeight); break;

				case TextAlignment.BotMid:
					v2Align = new Vector2(iTextWidth / 2f, iTextHeight); break;

				case TextAlignment.BotLeft:
					v2Align = new Vector2(0, iTextHeight); break;

				default: break;
			}
			// The alignment origin is rounded to whole pixels so text stays on pixel boundaries.
			v2Align = Utility.Vector2_ToInts(v2Align);
			#endregion

			#region NEW!  everything is rendered according to position (character limit based on time/player action)
			int counter = 0;
			for (int i = 0; i < lxProcessedTexts.Count; i++)
			{
				var text = lxProcessedTexts[i];
				string textToLength = text.sText;
				// counter holds the characters before this strip. For strips "Hello" (line break)
				// and "World" with position 7, the first is drawn whole and counter becomes 6. The
				// second is then cut to "W", and the loop stops at 7.
				if (bUsePositionOverride && iTextPosition < counter + textToLength.Length)
				{
					textToLength = textToLength.Substring(0, (iTextPosition - counter));
				}
				#region Render
				Vector2 v2ScaleOffset = Vector2.Zero;
				{
					// Adding offset × (scale − 1) to the offset scales it by p_fScale, so strips
					// spread apart with the glyphs. For example, X 50 at scale 2 lands at 100.
					float fTempScale = p_fScale - 1;
					v2ScaleOffset = text.v2Offset * (fTempScale);
				}

				//Draw outline or shadow
				if (cOutline.A > 0)
				{
					// The outline is four one-pixel shifts at half alpha, each drawn twice. The
					// shadow is drawn only when the outline colour is fully transparent.
					spriteBatch.DrawString(fontUnder, textToLength, Utility.Vector2_ToInts(text.v2Offset + p_v2Position + v2ScaleOffset) + new Vector2(-1, 0) * p_fScale, cOutline * p_fAlpha * 0.5f, 0, v2Align, p_fScale, SpriteEffects.None, 0);
					spriteBatch.DrawString(fontUnder, textToLength, Utility.Vector2_ToInts(text.v2Offset + p_v2Position + v2ScaleOffset) + new Vector2(0, -1) * p_fScale, cOutline * p_fAlpha * 0.5f, 0, v2Align, p_fScale, SpriteEffects.None, 0);
					spriteBatch.DrawString(fontUnder, textToLength, Utility.Vector2_ToInts(text.v2Offset + p_v2Position + v2ScaleOffset) + new Vector2(0, 1) * p_fScale, cOutline * p_fAlpha * 0.5f, 0, v2Align, p_fScale, SpriteEffects.None, 0);
					spriteBatch.DrawString(fontUnder, textToLength, Utility.Vector2_ToInts(text.v2Offset + p_v2Position + v2ScaleOffset) + new Vector2(1, 0) * p_fScale, cOutline * p_fAlpha * 0.5f, 0, v2Align, p_fScale, SpriteEffects.None, 0);

					spriteBatch.DrawString(fontUnder, textToLength, Utility.Vector2_ToInts(text.v2Offset + p_v2Position + v2ScaleOffset) + new Vector2(-1, 0) * p_fScale, cOutline * p_fAlpha * 0.5f, 0, v2Align, p_fScale, SpriteEffects.None, 0);
					spriteBatch.DrawString(fontUnder, textToLength, Utility.Vector2_ToInts(text.v2Offset + p_v2Position + v2ScaleOffset) + new Vector2(0, -1) * p_fScale, cOutline * p_fAlpha * 0.5f, 0, v2Align, p_fScale, SpriteEffects.None, 0);
					spriteBatch.DrawString(fontUnder, textToLength, Utility.Vector2_ToInts(text.v2Offset + p_v2Position + v2ScaleOffset) + new Vector2(0, 1) * p_fScale, cOutline * p_fAlpha * 0.5f, 0, v2Align, p_fScale, SpriteEffects.None, 0);
					spriteBatch.DrawString(fontUnder, textToLength, Utility.Vector2_ToInts(text.v2Offset + p_v2Position + v2ScaleOffset) + new Vector2(1, 0) * p_fScale, cOutline * p_fAlpha * 0.5f, 0, v2Align, p_fScale, SpriteEffects.None, 0);
				}
				else if (cShadow.A > 0)
				{
					spriteBatch.DrawString(fontUnder, textToLength, Utility.Vector2_ToInts(text.v2Offset + p_v2Position + v2ScaleOffset) + new Vector2(1, 1) * p_fScale, cShadow * p_fAlpha, 0, v2Align, p_fScale, SpriteEffects.None, 0);
				}

				// The override colour replaces every strip's own colour; the outline and shadow
				// keep their colours.
				if (p_bUseOverride == false)
				{
					spriteBatch.DrawString(fontUnder, textToLength, Utility.Vector2_ToInts(text.v2Offset + p_v2Position + v2ScaleOffset), text.cColor * p_fAlpha, 0, v2Align, p_fScale, SpriteEffects.None, 0);
				}
				else
				{
					spriteBatch.DrawString(fontUnder, textToLength, Utility.Vector2_ToInts(text.v2Offset + p_v2Position + v2ScaleOffset), p_cOverrideColor * p_fAlpha, 0, v2Align, p_fScale, SpriteEffects.None, 0);
				}
				counter += textToLength.Length;
				if (text.bFromLineBreak) { counter++; }
				if (bUsePositionOverride && counter >= iTextPosition) { break; }
				#endregion
			}
			#endregion

			#region Icon Render
			foreach (IconItem xIt in lxProcessedIcons)
			{
				// Icon positions are grid cells, with X in widths of "a" and Y in half line
				// heights. The origin adds the icon height, so the cell marks the icon's
				// bottom-left. Icons ignore the character limit.
				float yOff = fontUnder.MeasureString("\n").Y / 2;
				Vector2 v2IconPos = Utility.Vector2_ToInts(new Vector2(xIt.v2Pos.X * fontUnder.MeasureString("a").X, xIt.v2Pos.Y * yOff));
				spriteBatch.Draw(xIt.txIcon, v2IconPos + p_v2Position, null, Color.White * (p_fAlpha), 0, v2Align + new Vector2(0, xIt.txIcon.Height) + xIt.v2Offset, p_fScale, SpriteEffects.None, 0);
			}

			#endregion
		}

		#region Text Utility
		public class TextItem
		{
			public Vector2 v2Offset;
			public string sText;
			public Color cColor;
			/// <summary>
			/// Set on a strip that ended at a "\n", which counts as one extra character in position
			/// arithmetic.
			/// </summary>
			public bool bFromLineBreak;

			public TextItem(string p_sText, Color p_cColor, Vector2 v2Offset, bool bFromLineBreak)
				: this(p_sText, p_cColor, v2Offset)
			{
				this.bFromLineBreak = bFromLineBreak;
			}

			public TextItem(string p_sText, Color p_cColor, Vector2 v2Offset)
				: this(p_sText, p_cColor)
			{
				this.v2Offset = v2Offset;
			}

			public TextItem(string p_sText, Color p_cColor)
			{
				this.sText = p_sText;
				this.cColor = p_cColor;
			}
		}

		public class IconItem
		{
			public Texture2D txIcon;
			/// <summary>
			/// A cell position in the units Render converts, not pixels.
			/// </summary>
			public Point v2Pos;
			public Vector2 v2Offset;

			public IconItem(Texture2D txIcon, Point v2Pos, Vector2 v2Offset)
			{
				this.txIcon = txIcon;
				this.v2Pos = v2Pos;
				this.v2Offset = v2Offset;
			}
		}

		public enum TextAlignment
		{
			TopLeft, TopMid, TopRight,
			MidLeft, Center, MidRight,
			BotLeft, BotMid, BotRight
		}

		public bool IsSourceText(string p_sNewText)
		{
			return (p_sNewText == this.sOriginalText);
		}

		#region Offset
		/// <summary>
		/// X is the width of the text after the last newline, and Y is the newline count times
		/// LineSpacing. For "ab\ncd" that is the width of "cd" and one line down.
		/// </summary>
		public Vector2 GetOffset(string sText)
		{
			int iLastBreak = sText.LastIndexOf("\n");
			string sTrimmedText = sText;
			if (iLastBreak >= 0)
			{
				if (iLastBreak >= sText.Length - 1)
				{
					sTrimmedText = "";
				}
				else
				{
					sTrimmedText = sText.Substring(iLastBreak + 1);
				}
			}
			return new Vector2(this.fontToUse.MeasureString(sTrimmedText).X, this.String_FindAndCount(sText, "\n") * this.fontToUse.LineSpacing);
		}

		/// <summary>
		/// Counts non-overlapping matches; "a\n\nb" searched for "\n" gives 2. The loop stops early
		/// when a match sits at the last character.
		/// </summary>
		public int String_FindAndCount(string sToSearh, string sToFind)
		{
			int iPos = sToSearh.IndexOf(sToFind);
			int iReturn = 0;
			while (iPos > -1)
			{
				iReturn++;
				if (iPos >= sToSearh.Length - 1) { break; }
				iPos = sToSearh.IndexOf(sToFind, iPos + sToFind.Length);
			}
			return iReturn;
		}

		#endregion

		/// <summary>
		/// Centres each line inside iWidth; for iWidth 200 and a line 80 wide, its first strip's X
		/// becomes 60.
		/// </summary>
		public void MakeTextCentered(int iWidth)
		{
			int iCenter = iWidth / 2;
			this.iTextWidth = iWidth;

			float fLineY = float.NaN, fLineX = 0;
			foreach (TextItem xIt in lxProcessedTexts)
			{
				float fWidth = fontToUse.MeasureString(xIt.sText).X;
				// fLineY starts as NaN, which equals nothing, so the first strip always starts a
				// line. Each new Y recomputes the line width as the sum of the truncated widths of
				// all strips on that Y.
				if (xIt.v2Offset.Y != fLineY)
				{
					fLineY = xIt.v2Offset.Y;
					float fLineWidth = lxProcessedTexts.Where(x => x.v2Offset.Y == xIt.v2Offset.Y).Sum(x => (int)fontToUse.MeasureString(x.sText).X);
					fLineX = (int)(iCenter - fLineWidth / 2);
				}
				xIt.v2Offset.X = (int)fLineX;
				fLineX += (int)fWidth;
			}
		}
		/// <summary>
		/// Each piece before a "\n" becomes a strip flagged as a line break; Y then drops one
		/// LineSpacing and X returns to 0. The remainder becomes a strip, and X moves past it. For
		/// "ab\ncd" at (30,0) with LineSpacing 20, this gives "ab" at (30,0), then "cd" at (0,20),
		/// and hands back (width of "cd", 20).
		/// </summary>
		private void AddTextStrip(string sAdd, Color cColor, Vector2 v2Offset, out Vector2 v2OffsetOut)
		{
			int iLineBreak = sAdd.IndexOf("\n");
			while (iLineBreak >= 0)
			{
				lxProcessedTexts.Add(new TextItem(sAdd.Substring(0, iLineBreak), cColor, v2Offset, true));
				sAdd = sAdd.Remove(0, iLineBreak + 1);
				v2Offset.Y += fontToUse.LineSpacing;
				v2Offset.X = 0;
				iLineBreak = sAdd.IndexOf("\n");
			}

			lxProcessedTexts.Add(new TextItem(sAdd, cColor, v2Offset));
			v2Offset.X += (int)fontToUse.MeasureString(sAdd).X;
			v2OffsetOut = v2Offset;
		}
		#endregion


		public string GetLastString__()
		{
			return sCleanText;
		}

		/// <summary>
		/// Spends iTextPosition across the strips, charging one extra after a line-break strip
		/// because sCleanText has no newlines. For "Hello" (break) and "World" at position 7, 5
		/// goes to "Hello", 1 to the break, and 1 to "World", which returns "HelloW".
		/// </summary>
		public string GetCurrentDisplayedCleanText()
		{
			int iCount = 0, iLeft = iTextPosition;
			foreach (TextItem xIt in lxProcessedTexts)
			{
				if (iLeft <= xIt.sText.Length) { iCount += iLeft; break; }
				iCount += xIt.sText.Length;
				iLeft -= xIt.sText.Length;
				if (xIt.bFromLineBreak) { iLeft--; }
			}
			return sCleanText.Substring(0, Math.Min(sCleanText.Length, iCount));
		}
	}
}

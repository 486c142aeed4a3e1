/*
 * Draws the character select screen from the main menu state in xGlobalData.
 * _Menu_CharacterSelect_PreRenderCharacterBadge paints one save slot (nine in all, three per page)
 * into its own render target. _Menu_CharacterSelect_Render then places those targets as three
 * sliding pages of three rows, plus the Back and Delete buttons and any server reject notice.
 * Badges must be pre-rendered before Render runs, because Render only draws the finished targets.
 * _Menu_CharacterSelect_Render_Old draws a text list of every save straight to the screen instead,
 * with inline character creation and a shader-coloured body preview for each slot.
 */
using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SoundEfx = Microsoft.Xna.Framework.Audio.SoundEffect;

namespace SoG
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public partial class Game1 : Microsoft.Xna.Framework.Game
	{
		/// <summary>
		/// Paints the badge for slot iIndex into lxCharacterBadges[iIndex]. It binds the target,
		/// clears it to transparent and runs its own Begin/End pair, so the caller must not have a
		/// batch open. The device is left bound to this target on return, so the caller has to
		/// restore its own target before drawing elsewhere.
		/// </summary>
		public void _Menu_CharacterSelect_PreRenderCharacterBadge(SpriteBatch spriteBatch, int iIndex)
		{
			RenderTarget2D rt = this.xGlobalData.xMainMenuData.lxCharacterBadges[iIndex];

			GraphicsDevice.SetRenderTarget(rt);
			GraphicsDevice.Clear(Color.Transparent);
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
			#region Normal

			Color cColor = Color.White;
			Color cDark = Color.Gray * 0.8f;
			int x = iIndex;
			// Converts the page-relative selection into a slot index, for example page 1 with row
			// 2 selected gives 1 * 3 + 2 = 5. Values of iSelectedChar above 2 are the Back and
			// Delete buttons (3 and 4 in Render), so -1 stops any badge from being highlighted.
			int iTrueSelectedChar = this.xGlobalData.xMainMenuData.iCurrentCharSelectPage * 3 + this.xGlobalData.xMainMenuData.iSelectedChar;
			if (this.xGlobalData.xMainMenuData.iSelectedChar > 2)
			{
				iTrueSelectedChar = -1;
			}

			float fAlpha = 1;

			if (x == iTrueSelectedChar)
				cColor = Color.White;
			else
				cColor = cDark;

			// An empty name marks an unused slot; it gets only the frame, swapped for the
			// delete-mode variant while bInCharDelete is set.
			if (this.xGlobalData.lxCharacterSaves[x].sCharacterName == "")
			{
				Texture2D txSlot = this.xGlobalData.xMainMenuData.txEmptyslot;
				if (this.xGlobalData.xMainMenuData.bInCharDelete == true)
					txSlot = this.xGlobalData.xMainMenuData.txEmptyslot_Delete;
				spriteBatch.Draw(txSlot, Vector2.Zero, null, cColor * fAlpha, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
			}
			else
			{
				Texture2D txSlot = this.xGlobalData.xMainMenuData.txCharslot;
				if (this.xGlobalData.xMainMenuData.bInCharDelete == true)
					txSlot = this.xGlobalData.xMainMenuData.txCharslot_Delete;
				spriteBatch.Draw(txSlot, Vector2.Zero, null, cColor * fAlpha, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
				GlobalData.MainMenu.CharacterDisplay lxD = this.xGlobalData.xMainMenuData.lxCharacterDisplay[x];
				// The preview is drawn with origin (75,75), so its centre lands at (32,50) inside
				// the badge.
				spriteBatch.Draw(lxD.rt2dPreRender, new Vector2(32f, 50f), null, cColor * fAlpha, 0, new Vector2(75, 75), 1.0f, SpriteEffects.None, 0);



				Color cOut = new Color(40, 72, 120);
				string sFirst = this.xGlobalData.lxCharacterSaves[x].sCharacterName;
				string sSecond = "Lv. " + this.xGlobalData.lxCharacterSaves[x].iLevel;
				SpriteFont fntTiny = FontManager.GetFont(FontManager.FontType.Reg7);
				int iFirstStringW = (int)fntTiny.MeasureString(sFirst).X;
				int iSecondStringW = (int)fntTiny.MeasureString(sSecond).X;

				int ox = 1;
				int oy = 1;

				// Char name
				int iTotalWidth = 5 + iFirstStringW + 12 + 7 + 5 + iSecondStringW + 5;

				Vector2 v2Start = new Vector2((114 - (iTotalWidth / 2)), 11);
				spriteBatch.Draw(this.xGlobalData.xMainMenuData.txCharname_Left, v2Start + new Vector2(0, 0), null, cColor * fAlpha, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
				spriteBatch.Draw(this.xGlobalData.xMainMenuData.txCharname_Mid, v2Start + new Vector2(5, 0), new Rectangle(0, 0, iFirstStringW + 12, 11), cColor * fAlpha, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
				spriteBatch.Draw(this.xGlobalData.xMainMenuData.txCharname_Right, v2Start + new Vector2(5 + iFirstStringW + 12, 0), null, cColor * fAlpha, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);

				// Each text is drawn twice: first shifted by (ox,oy) at reduced alpha as a drop
				// shadow, then in full colour on top.
				spriteBatch.DrawString(fntTiny, sFirst, v2Start + new Vector2(10 + ox, -1 + oy), cOut * fAlpha * 0.35f);
				spriteBatch.DrawString(fntTiny, sFirst, v2Start + new Vector2(10, -1), cOut * fAlpha);

				// Saves flagged incompatible get no level plate and show a red outlined label
				// instead. The stats block below is also skipped for them.
				if (this.xGlobalData.lxCharacterSaves[x].bIncompatibleSave == false)
				{
					spriteBatch.Draw(this.xGlobalData.xMainMenuData.txCharname_Left, v2Start + new Vector2(5 + iFirstStringW + 12 + 7, 0), null, cColor * fAlpha, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
					spriteBatch.Draw(this.xGlobalData.xMainMenuData.txCharname_Mid, v2Start + new Vector2(5 + iFirstStringW + 12 + 7 + 5, 0), new Rectangle(0, 0, iSecondStringW, 11), cColor * fAlpha, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
					spriteBatch.Draw(this.xGlobalData.xMainMenuData.txCharname_Right, v2Start + new Vector2(5 + iFirstStringW + 12 + 7 + 5 + iSecondStringW, 0), null, cColor * fAlpha, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);

					spriteBatch.DrawString(fntTiny, sSecond, v2Start + new Vector2(5 + iFirstStringW + 12 + 7 + 5 + ox, -1 + oy), cOut * fAlpha * 0.35f);
					spriteBatch.DrawString(fntTiny, sSecond, v2Start + new Vector2(5 + iFirstStringW + 12 + 7 + 5, -1), cOut * fAlpha);
				}
				else
				{
					_RenderMaster_RenderTextWithOutline(FontManager.Bold8Spacing1, "FRONTLINE", new Vector2(90, 37), Vector2.Zero,
						1.0f, Color.IndianRed, Color.Black, false);
				}
				Color cSeafoam = new Color(24, 47, 81);

				// The stats are shown unless a delete confirmation is open for this very slot; in
				// that case the yes/no prompt replaces them.
				if (this.xGlobalData.xMainMenuData.iInCharDeleteConfirm == 0 ||
					this.xGlobalData.xMainMenuData.iSelectedChar + (this.xGlobalData.xMainMenuData.iCurrentCharSelectPage * 3) != x)
				{
					if (this.xGlobalData.lxCharacterSaves[x].bIncompatibleSave == false)
					{
						string sSavePoint = SavePoint.SavePointName(this.xGlobalData.lxWorldSaves[x].enSavePointID);
						spriteBatch.DrawString(fntTiny, "Savepoint: \nCompletion: \nTime Played:", new Vector2(63 + ox, 27 + oy), cSeafoam * fAlpha * 0.35f);
						spriteBatch.DrawString(fntTiny, "Savepoint: \nCompletion: \nTime Played:", new Vector2(63, 27), cSeafoam * fAlpha);

						spriteBatch.DrawString(fntTiny, sSavePoint, new Vector2(115 + ox, 27 + oy), cColor * fAlpha * 0.2f);
						spriteBatch.DrawString(fntTiny, sSavePoint, new Vector2(115, 27), cColor * fAlpha);

						spriteBatch.DrawString(fntTiny, this.xGlobalData.lxWorldSaves[x].iPercentageCleared + " %", new Vector2(120 + ox, oy + 38), cColor * fAlpha * 0.35f);
						spriteBatch.DrawString(fntTiny, this.xGlobalData.lxWorldSaves[x].iPercentageCleared + " %", new Vector2(120, 38), cColor * fAlpha);


						// The divisors imply 60 frames per second: 3600 frames per minute and
						// 216000 per hour. For example, 250000 frames gives 1 h, leaving 34000,
						// which gives 9 m (32400), leaving 1600, which gives 26 s.
						uint iTimePlayed = this.xGlobalData.lxCharacterSaves[x].iTimePlayedInFrames;
						uint iHours = iTimePlayed / 216000;
						iTimePlayed -= iHours * 216000;
						uint iMins = iTimePlayed / 3600;
						iTimePlayed -= iMins * 3600;
						uint iSecs = iTimePlayed / 60;

						spriteBatch.DrawString(fntTiny, iHours + "h " + iMins + "m " + iSecs + "s ", new Vector2(125 + ox, oy + 49), cColor * fAlpha * 0.35f);
						spriteBatch.DrawString(fntTiny, iHours + "h " + iMins + "m " + iSecs + "s ", new Vector2(125, 49), cColor * fAlpha);


						if (this.xGlobalData.xMainMenuData.iCharSelectFlash > 0)
						{
							if (this.xGlobalData.xMainMenuData.iSelectedChar + (this.xGlobalData.xMainMenuData.iCurrentCharSelectPage * 3) == x)
							{
								// The blink overlay shows on the first three of every six counter
								// values. A counter of 3 gives (3-1)%6 = 2 and is shown; a counter
								// of 6 gives 5 and is hidden.
								int iSeqIndex = (this.xGlobalData.xMainMenuData.iCharSelectFlash - 1) % 6;
								if (iSeqIndex <= 2)
								{
									spriteBatch.Draw(this.xGlobalData.xMainMenuData.txCharslot_Blink, Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
								}
							}
						}
					}
				}
				else
				{
					spriteBatch.Draw(this.xGlobalData.xMainMenuData.txCharslot_Delete_USure, new Vector2(90, 30), null,
						Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);

					// iInCharDeleteConfirm is 1 while Yes is highlighted and 2 while No is
					// highlighted; the option that is not chosen is drawn dark.
					if (this.xGlobalData.xMainMenuData.iInCharDeleteConfirm == 1)
						cColor = Color.White;
					else
						cColor = cDark;
					spriteBatch.Draw(this.xGlobalData.xMainMenuData.txOptions_Yes, new Vector2(100, 46), null, cColor * fAlpha, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
					if (this.xGlobalData.xMainMenuData.iInCharDeleteConfirm == 2)
						cColor = Color.White;
					else
						cColor = cDark;
					spriteBatch.Draw(this.xGlobalData.xMainMenuData.txOptions_No, new Vector2(132, 46), null, cColor * fAlpha, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
				}
			}
			spriteBatch.End();

			#endregion
		}

		/// <summary>
		/// Draws the nine pre-rendered badges as three pages laid out side by side, then the
		/// buttons. It expects a batch that is already begun.
		/// </summary>
		public void _Menu_CharacterSelect_Render(SpriteBatch spriteBatch)
		{
			float fMainMenuAlpha = this.xGlobalData.xMainMenuData.fCurrentMenuAlpha;
			Color cColor = Color.Gray * 0.8f;
			Color cDark = cColor;

			float fOffsetMod = 320f;

			float fMoveOffset = this.xGlobalData.xMainMenuData.fFloatingPageSelect;

			float fComplicatedMoveOffset = 260f;

			// fFloatingPageSelect is a fractional page position, and each page is 260 px wide. At
			// 1.0 the offset is -260, which puts the centre page at 320 + 260 - 260 = 320.
			int iMoveOffset = -((int)(fMoveOffset * fComplicatedMoveOffset));

			// A page fades by 0.25 per page of distance, but never below 0.75. At a position of
			// 0.5, pages 0 and 1 both get 0.875. The scale follows the opacity, but snaps to
			// exactly 1 when nearly there so the badges draw without resampling.
			float fPageOpacity = 1f - Math.Min(0.25f, 0.25f * (MathHelper.Distance(fMoveOffset, 0) / 1f));
			float fBadgeScale = fPageOpacity;
			if (fPageOpacity > 0.99f)
				fBadgeScale = 1;

			// Left most page
			for (int x = 0; x < 3; x++)
			{
				// Badge index is page * 3 + row, which matches the slot numbering used in
				// PreRenderCharacterBadge. Shifting the origin by 90 - 90x places the rows at y
				// 65, 155 and 245. Because the origin is scaled too, the rows pull toward 155 when
				// the page shrinks.
				spriteBatch.Draw(this.xGlobalData.xMainMenuData.lxCharacterBadges[x], new Vector2(320 + iMoveOffset, 155),
					null, Color.White * fMainMenuAlpha * fPageOpacity, 0, Utility.PointToVector2(this.xGlobalData.xMainMenuData.txEmptyslot.Bounds.Center) + new Vector2(0,90-90*x), fBadgeScale, SpriteEffects.None, 0);
			}

			fPageOpacity = 1f - Math.Min(0.25f, 0.25f * (MathHelper.Distance(fMoveOffset, 1) / 1f));
			fBadgeScale = fPageOpacity;
			if (fPageOpacity > 0.99f)
				fBadgeScale = 1;
			// Center page
			for (int x = 0; x < 3; x++)
			{
				spriteBatch.Draw(this.xGlobalData.xMainMenuData.lxCharacterBadges[x + 3], new Vector2(320 + fComplicatedMoveOffset * 1 + iMoveOffset, 155),
					null, Color.White * fMainMenuAlpha * fPageOpacity, 0, Utility.PointToVector2(this.xGlobalData.xMainMenuData.txEmptyslot.Bounds.Center) + new Vector2(0, 90 - 90 * x), fBadgeScale, SpriteEffects.None, 0);
			}

			fPageOpacity = 1f - Math.Min(0.25f, 0.25f * (MathHelper.Distance(fMoveOffset, 2) / 1f));
			fBadgeScale = fPageOpacity;
			if (fPageOpacity > 0.99f)
				fBadgeScale = 1;
			// Right page
			for (int x = 0; x < 3; x++)
			{
				spriteBatch.Draw(this.xGlobalData.xMainMenuData.lxCharacterBadges[x + 6], new Vector2(320 + fComplicatedMoveOffset * 2 + iMoveOffset, 155),
					null, Color.White * fMainMenuAlpha * fPageOpacity, 0, Utility.PointToVector2(this.xGlobalData.xMainMenuData.txEmptyslot.Bounds.Center) + new Vector2(0, 90 - 90 * x), fBadgeScale, SpriteEffects.None, 0);
			}

			if (this.xGlobalData.xMainMenuData.enCharSelectReason == GlobalData.MainMenu.CharSelectReason.MultiPlayerJoin &&
				this.xGlobalData.xMainMenuData.sServerRejectMessage != "")
			{
				 Vector2 v2Size = FontManager.GetFont(FontManager.FontType.Reg7).MeasureString(this.xGlobalData.xMainMenuData.sServerRejectMessage);


				// The notice is centred on 65 + 90 * iServerRejectPosition, which is the same y as
				// the badge row it refers to. The box pads the text by 4 px on each side.
				_Menu_RenderNotice(spriteBatch, 1f, new Rectangle(440, 65 - ((int)v2Size.Y / 2) - 4 + 90 * this.xGlobalData.xMainMenuData.iServerRejectPosition, (int)v2Size.X + 8, (int)v2Size.Y + 8), true);
				spriteBatch.DrawString(FontManager.GetFont(FontManager.FontType.Reg7), this.xGlobalData.xMainMenuData.sServerRejectMessage, new Vector2(444, 65 - (int)(v2Size.Y / 2) +  90 * this.xGlobalData.xMainMenuData.iServerRejectPosition), Color.White * fMainMenuAlpha);
			}

			// iSelectedChar 3 highlights Back. Delete is also highlighted while delete mode is
			// active, so the player can see the mode is on.
			if (this.xGlobalData.xMainMenuData.iSelectedChar == 3)
				cColor = Color.White;
			else
				cColor = cDark;

			Texture2D back = RenderMaster.xLocalizedTextures.txMainMenu_Back;
			Texture2D delete = RenderMaster.xLocalizedTextures.txMainMenu_Delete;
			int iBackWidth = back.Width + 16;
			int iDeleteWidth = delete.Width + 16;
			// Both buttons sit beside the screen centre at 320, offset by half of their texture
			// width plus 16 and a further 2 px, with Back on the left and Delete on the right.
			this._Menu_RenderButton(spriteBatch, new Vector2(fOffsetMod - iBackWidth / 2 - 2, 311), cColor * fMainMenuAlpha, RenderMaster.xLocalizedTextures.txMainMenu_Back);

			if (this.xGlobalData.xMainMenuData.iSelectedChar == 4 ||
				this.xGlobalData.xMainMenuData.bInCharDelete == true)
				cColor = Color.White;
			else
				cColor = cDark;

			this._Menu_RenderButton(spriteBatch, new Vector2(fOffsetMod + iDeleteWidth / 2 + 2, 311), cColor * fMainMenuAlpha, RenderMaster.xLocalizedTextures.txMainMenu_Delete);

			if (bShowSpawnInMenu)
				spriteBatch.DrawString(fontBase, "Current Spawn: " + this.xGlobalData.xMainMenuData.lenZonesToSpawnIn[this.xGlobalData.xMainMenuData.iSelectedSpawnPoint].ToString(), new Vector2(25, 340), Color.Black * fMainMenuAlpha);
		}

		/// <summary>
		/// Lists every save as rows 50 px apart, each with a body preview. It ends and restarts the
		/// caller's batch for each slot, and it leaves a plain AlphaBlend batch open for the caller
		/// to end.
		/// </summary>
		public void _Menu_CharacterSelect_Render_Old(SpriteBatch spriteBatch)
		{

			for (int i = 0; i < this.xGlobalData.lxCharacterSaves.Count; ++i)
			{
				bool bEmptySlot = false;
				if (this.xGlobalData.lxCharacterSaves[i].sCharacterName == "")
				{
					// While a new character is being created in this slot, the empty label is left
					// out so the creation fields can be drawn in its place.
					if (this.xGlobalData.xMainMenuData.iCreateNewChar != 0 &&
						this.xGlobalData.xMainMenuData.iSelectedChar == i)
					{
						// Nothing, it will be rendered later.
					}
					else
					{
						spriteBatch.DrawString(fontBase, "-Empty Slot-", new Vector2(105, 75 + 50 * i), Color.White);
						bEmptySlot = true;
					}
				}

				// iCreateNewChar steps through creation: 1 for the name, 2 for the hair, 3 for the
				// clothing colour set. The active step is drawn white and the others at half
				// alpha. The lines are drawn at the same position and stacked by their leading
				// newlines.
				if (!bEmptySlot && this.xGlobalData.xMainMenuData.iSelectedChar == i && this.xGlobalData.xMainMenuData.iCreateNewChar > 0)
				{
					Color cDark = Color.White * 0.5f;
					Color cDefault = cDark;

					if (this.xGlobalData.xMainMenuData.iCreateNewChar == 1)
					{
						cDefault = Color.White;
						spriteBatch.DrawString(fontBase, "Enter Name: " + this.xTextInputMaster.lxActiveInputs["EnterName"].sInput, new Vector2(105, 75 + 50 * i), cDefault);
						this.xTextInputMaster.lxActiveInputs["EnterName"].RenderMarker(spriteBatch, new Vector2(105 + fontBase.MeasureString("Enter Name: ").X, 75 + 50 * i), fontBase);
						cDefault = cDark;
					}
					else
					{
						spriteBatch.DrawString(fontBase, "Name: " + this.xGlobalData.lxCharacterSaves[i].sCharacterName, new Vector2(105, 75 + 50 * i), cDefault);
					}

					if (this.xGlobalData.xMainMenuData.iCreateNewChar == 2)
					{
						cDefault = Color.White;
					}
					spriteBatch.DrawString(fontBase, "\nHair: " + this.xGlobalData.xMainMenuData.lxCharacterDisplay[i].xHairdo.xItemDescription.sFullName, new Vector2(105, 75 + 50 * i), cDefault);
					cDefault = cDark;


					if (this.xGlobalData.xMainMenuData.iCreateNewChar == 3)
					{
						cDefault = Color.White;
					}
					// The body type index starts at 0, so the +1 shows it to the player counting
					// from 1.
					spriteBatch.DrawString(fontBase, "\n\nClothing Color Set: " + (this.xGlobalData.xMainMenuData.iCreationCurrentBodyType + 1), new Vector2(105, 75 + 50 * i), cDefault);
				}
				else if (!bEmptySlot)
				{
					spriteBatch.DrawString(fontBase,
						this.xGlobalData.lxCharacterSaves[i].sCharacterName + "\nLevel " + this.xGlobalData.lxCharacterSaves[i].iLevel +
						"\nItems: " + this.xGlobalData.lxCharacterSaves[i].iNumberOfItems,
						new Vector2(105, 75 + 50 * i), Color.White);

					spriteBatch.DrawString(fontBase, "\nSave Point: " + SavePoint.SavePointName(this.xGlobalData.lxWorldSaves[i].enSavePointID) +
						"\nCompletion: " + this.xGlobalData.lxWorldSaves[i].iPercentageCleared + " %", new Vector2(180, 75 + 50 * i), Color.White);




					// This uses the same frames-to-time split as the badge: 216000 frames per
					// hour, 3600 per minute and 60 per second.
					uint iTimePlayed = this.xGlobalData.lxCharacterSaves[i].iTimePlayedInFrames;
					uint iHours = iTimePlayed / 216000;
					iTimePlayed -= iHours * 216000;
					uint iMins = iTimePlayed / 3600;
					iTimePlayed -= iMins * 3600;
					uint iSecs = iTimePlayed / 60;

					spriteBatch.DrawString(fontBase,
						"\nTime Played: " + iHours + "h " + iMins + "m " +
						iSecs + "s ", new Vector2(400, 75 + 50 * i), Color.White);

				}

				GlobalData.MainMenu.CharacterDisplay lxDisplay = this.xGlobalData.xMainMenuData.lxCharacterDisplay[i];

				// SpriteBatch in Deferred mode queues sprites until End. The batch is therefore
				// closed before the shader parameters are changed, so that only this slot's body
				// uses this slot's clothing colours.
				spriteBatch.End();

				RenderMaster.ChangeClothingSetInShader(Program.GetTheGame().dsxEffects["ColorReplace"].xEffect, lxDisplay.av4ShaderFeed);

				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);

				{
					spriteBatch.Draw(lxDisplay.txBaseMaleTextures[0], new Vector2(88, 105 + 50 * i), null,  Color.White, 0, new Vector2(12, 30), 1.0f, SpriteEffects.None, 1);
				}

				spriteBatch.End();
				// Headgear is drawn without the colour-replace effect, so a plain batch is
				// reopened for it.
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);


				// The layers are drawn in order: facegear that sits under the hair, then the hair,
				// then facegear flagged abOverHair, then the hat. Direction index 2 is used for
				// every layer.
				if (lxDisplay.xFacegear != null && !lxDisplay.xFacegear.abOverHair[2])
				{
					// Subtracting (12,30), the body sprite's origin, lines the head items up with
					// the body's top-left corner before the frame 0 hat offset is added.
					Vector2 v2Position = new Vector2(88, 105 + 50 * i) + (HatAnimation.dixLibrary[2].av2Offsets[0]) - new Vector2(12, 30);
					spriteBatch.Draw(lxDisplay.xFacegear.atxTextures[2], Utility.Vector2_ToInts(v2Position), null, Color.White, 0,
						lxDisplay.xFacegear.av2RenderOffsets[2], 1f, SpriteEffects.None, 0);
				}

				if (lxDisplay.xHairdo != null)
				{
					Vector2 v2Position = new Vector2(88, 105 + 50 * i) + (HatAnimation.dixLibrary[2].av2Offsets[0]) - new Vector2(12, 30);
					spriteBatch.Draw(lxDisplay.xHairdo.atxTextures[2], Utility.Vector2_ToInts(v2Position), null, Color.White, 0,
						lxDisplay.xHairdo.av2RenderOffsets[2], 1f, SpriteEffects.None, 0);
				}

				if (lxDisplay.xFacegear != null && lxDisplay.xFacegear.abOverHair[2])
				{
					Vector2 v2Position = new Vector2(88, 105 + 50 * i) + (HatAnimation.dixLibrary[2].av2Offsets[0]) - new Vector2(12, 30);
					spriteBatch.Draw(lxDisplay.xFacegear.atxTextures[2], Utility.Vector2_ToInts(v2Position), null, Color.White, 0,
						lxDisplay.xFacegear.av2RenderOffsets[2], 1f, SpriteEffects.None, 0);
				}

				if (lxDisplay.xHat != null)
				{
					Vector2 v2Position = new Vector2(88, 105 + 50 * i) + (HatAnimation.dixLibrary[2].av2Offsets[0]) - new Vector2(12, 30);
					// The hat's texture set is chosen by the hairdo's item type, so this branch
					// reads xHairdo as well.
					spriteBatch.Draw(lxDisplay.xHat.GetCurrentSet(lxDisplay.xHairdo.enItemType).atxTextures[2], Utility.Vector2_ToInts(v2Position), null, Color.White, 0,
						lxDisplay.xHat.GetCurrentSet(lxDisplay.xHairdo.enItemType).av2RenderOffsets[2], 1f, SpriteEffects.None, 0);
				}
			}

			if (this.xNetworkInfo.enNetworkState == NetworkHelperInterface.NetworkState.ClientTryingToConnect)
			{
				spriteBatch.DrawString(fontBase, "KåNnnEkTing!!!", new Vector2(25, 300), Color.White);
			}
			else
			{
				spriteBatch.DrawString(fontBase, this.xNetworkInfo.sMessage, new Vector2(25, 300), Color.White);
			}
			spriteBatch.DrawString(fontBase, "Current Spawn: " + this.xGlobalData.xMainMenuData.lenZonesToSpawnIn[this.xGlobalData.xMainMenuData.iSelectedSpawnPoint].ToString(), new Vector2(25, 270), Color.White);
			// The pointer sits 5 px above each row, at 70 + 50 * index, to match the rows at 75 +
			// 50 * i.
			spriteBatch.Draw(txMainMenuPointer, new Vector2(45, 70 + 50 * this.xGlobalData.xMainMenuData.iSelectedChar), null, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
			spriteBatch.DrawString(fontBase, "Select or create a character with Z! Connect to server with X + Z! \nPress X + Shift to delete a character. Press Space for alternate spawn point.", new Vector2(25, 25), Color.White);
		}
	}
}

/*
 * Draws the arena challenge menu each frame from the state of the ChallengeMenu it was built with.
 * Render first works out a fade alpha and a scale from the menu's appear counter. It then may draw
 * the score panel, then the content frame, then one of four views: the category picker, the
 * challenge list, the boss grid, or the scaling picker for the chosen boss. The category and
 * challenge views pass wrapped description lines to RenderInfo. The challenge list uses
 * GetSmallGradeTexture to turn each stored record grade into an icon.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
	public class ChallengeMenuRenderComponent : RenderComponent
	{
		/// <summary>
		/// Keeps the menu whose fields drive every branch of Render, so it must be set before the
		/// first frame is drawn.
		/// </summary>
		public ChallengeMenuRenderComponent(ChallengeMenu xMenu)
		{
			this.xMenu = xMenu;
		}

		public override void Render(SpriteBatch spriteBatch)
		{
			// A positive counter fades in, a negative one fades out, and zero means fully shown;
			// magnitudes up to 10 map onto alpha 0..1. For example, counter 5 gives alpha 0.5 and
			// scale 0.9, and counter -3 gives alpha 0.7 and scale 0.94. Scale never drops below
			// 0.8 while alpha stays within 0..1.
			if (this.xMenu.iAppearCounter > 0)
			{
				this.fAlpha = xMenu.iAppearCounter / 10f;
				this.fScale = 0.8f + 0.2f * this.fAlpha;
			}
			else if (this.xMenu.iAppearCounter < 0)
			{
				this.fAlpha = 1f - (float)(-(float)this.xMenu.iAppearCounter) / 10f;
				this.fScale = 0.8f + 0.2f * this.fAlpha;
			}
			else
			{
				this.fAlpha = 1f;
				this.fScale = 1f;
			}
			// Unlike the menu counter, a zero score counter means the score panel is not drawn at
			// all, while nonzero values fade it using the same divide-by-10 rule.
			if (this.xMenu.iScoreMosAppear != 0)
			{
				Color cScoreText = new Color(69, 28, 3);
				float fScoreAlpha = 1f;
				if (this.xMenu.iScoreMosAppear < 0)
				{
					fScoreAlpha = 1f - (float)(-(float)this.xMenu.iScoreMosAppear) / 10f;
				}
				else if (this.xMenu.iScoreMosAppear > 0)
				{
					fScoreAlpha = xMenu.iScoreMosAppear / 10f;
				}
				// The panel fades with the menu, so it can never be more visible than the menu: a
				// panel alpha of 0.5 times a menu alpha of 0.8 gives 0.4.
				fScoreAlpha *= this.fAlpha;
				SpriteFont fontItemSorting = InGameMenu.fontItemSorting;
				spriteBatch.Draw(ChallengeMenu.txCurrentPoints, new Vector2(103f, 101f), null, Color.White * fScoreAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
				spriteBatch.Draw(ChallengeMenu.txNextReward, new Vector2(103f, 151f), null, Color.White * fScoreAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
				spriteBatch.Draw(ChallengeMenu.txPointTable, new Vector2(441f, 108f), null, Color.White * fScoreAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
				// The four reward thresholds are fixed at 100, 200, 300 and 400 and are drawn in
				// one column at x 498, on rows y 144, 166, 188 and 212.
				int iArenaScore_EasyThreshold = 100;
				string sNumber = iArenaScore_EasyThreshold.ToString();
				// The origin is half the measured string size snapped to whole pixels, which
				// centres each number on its position at any width.
				spriteBatch.DrawString(fontItemSorting, sNumber, new Vector2(498f, 144f), cScoreText * fScoreAlpha, 0f, Utility.Vector2_ToInts(fontItemSorting.MeasureString(sNumber) / 2f), this.fScale, SpriteEffects.None, 0f);
				int iArenaScore_NormalThreshold = 200;
				sNumber = iArenaScore_NormalThreshold.ToString();
				spriteBatch.DrawString(fontItemSorting, sNumber, new Vector2(498f, 166f), cScoreText * fScoreAlpha, 0f, Utility.Vector2_ToInts(fontItemSorting.MeasureString(sNumber) / 2f), this.fScale, SpriteEffects.None, 0f);
				int iArenaScore_HardThreshold = 300;
				sNumber = iArenaScore_HardThreshold.ToString();
				spriteBatch.DrawString(fontItemSorting, sNumber, new Vector2(498f, 188f), cScoreText * fScoreAlpha, 0f, Utility.Vector2_ToInts(fontItemSorting.MeasureString(sNumber) / 2f), this.fScale, SpriteEffects.None, 0f);
				int iArenaScore_NightmareThreshold = 400;
				sNumber = iArenaScore_NightmareThreshold.ToString();
				spriteBatch.DrawString(fontItemSorting, sNumber, new Vector2(498f, 212f), cScoreText * fScoreAlpha, 0f, Utility.Vector2_ToInts(fontItemSorting.MeasureString(sNumber) / 2f), this.fScale, SpriteEffects.None, 0f);
				// Shows the local player's current arena score, taken from the journal, centred at
				// (149, 137).
				sNumber = Program.GetTheGame().xLocalPlayer.xJournalInfo.iArenaScore.ToString();
				spriteBatch.DrawString(fontItemSorting, sNumber, new Vector2(149f, 137f), cScoreText * fScoreAlpha, 0f, Utility.Vector2_ToInts(fontItemSorting.MeasureString(sNumber) / 2f), this.fScale, SpriteEffects.None, 0f);
				// While the reward item is not in the local player's inventory, its point cost is
				// shown; once the item is owned, a check mark is drawn in the same spot.
				if (!CAS.LocalPlayer.xInventory.denxInventory.ContainsKey(this.xMenu.xReward.enItemType))
				{
					sNumber = this.xMenu.xReward.iRequiredPoints.ToString();
					spriteBatch.DrawString(fontItemSorting, sNumber, new Vector2(149f, 224f), cScoreText * fScoreAlpha, 0f, Utility.Vector2_ToInts(fontItemSorting.MeasureString(sNumber) / 2f), this.fScale, SpriteEffects.None, 0f);
				}
				else
				{
					spriteBatch.Draw(ChallengeMenu.txCheckMark, new Vector2(148f, 222f), null, Color.White * fScoreAlpha, 0f, Utility.PointToVector2(ChallengeMenu.txCheckMark), 1f, SpriteEffects.None, 0f);
				}
				// The reward item's picture is drawn centred just above the cost or check mark,
				// whichever case applies.
				Texture2D itemDescriptionTexture = ItemCodex.GetItemDescription(this.xMenu.xReward.enItemType).txDisplayImage;
				spriteBatch.Draw(itemDescriptionTexture, new Vector2(148f, 194f), null, Color.White * fScoreAlpha, 0f, Utility.PointToVector2(itemDescriptionTexture), 1f, SpriteEffects.None, 0f);
			}
			// The frame is centred on (319, 160) with fScale, so during a fade it shrinks toward
			// its own centre.
			spriteBatch.Draw(ChallengeMenu.txContent, new Vector2(319f, 160f), null, Color.White * this.fAlpha, 0f, Utility.PointToVector2(ChallengeMenu.txContent), this.fScale, SpriteEffects.None, 0f);
			// Outside the list, the two categories are shown side by side: 0 is challenges and 1
			// is bosses. The selected one is drawn white with the select frame and its
			// description, and the other is drawn gray.
			if (!this.xMenu.bInList)
			{
				if (this.xMenu.iSelectedCategory == 0)
				{
					spriteBatch.Draw(ChallengeMenu.txCategoryChallenges, new Vector2(274f, 165f), null, Color.White * this.fAlpha, 0f, Utility.PointToVector2(ChallengeMenu.txCategoryChallenges), this.fScale, SpriteEffects.None, 0f);
					spriteBatch.Draw(ChallengeMenu.txCategorySelectFrame, new Vector2(274f, 165f), null, Color.White * this.fAlpha, 0f, Utility.PointToVector2(ChallengeMenu.txCategorySelectFrame), this.fScale, SpriteEffects.None, 0f);
					string sDescription = CAS.GetLibraryText("Menus", "Arena_Challenges_Description");
					SpriteFont appropriateFont = CAS.GetAppropriateFont("Menus", "Arena_Challenges_Description", FontManager.FontType.Reg7);
					// The text is wrapped to 193 pixels in the chosen font and then split on
					// newlines; RenderInfo draws it only if this gives one or two lines.
					sDescription = Utility.String_CutToSize(sDescription, 193, appropriateFont);
					string[] strings = sDescription.Split(new char[]
					{
						'\n'
					});
					this.RenderInfo(spriteBatch, appropriateFont, strings);
				}
				else
				{
					spriteBatch.Draw(ChallengeMenu.txCategoryChallenges, new Vector2(274f, 165f), null, Color.Gray * this.fAlpha, 0f, Utility.PointToVector2(ChallengeMenu.txCategoryChallenges), this.fScale, SpriteEffects.None, 0f);
				}
				if (this.xMenu.iSelectedCategory == 1)
				{
					spriteBatch.Draw(ChallengeMenu.txCategoryBosses, new Vector2(364f, 165f), null, Color.White * this.fAlpha, 0f, Utility.PointToVector2(ChallengeMenu.txCategoryBosses), this.fScale, SpriteEffects.None, 0f);
					spriteBatch.Draw(ChallengeMenu.txCategorySelectFrame, new Vector2(364f, 165f), null, Color.White * this.fAlpha, 0f, Utility.PointToVector2(ChallengeMenu.txCategorySelectFrame), this.fScale, SpriteEffects.None, 0f);
					string sDescription = CAS.GetLibraryText("Menus", "Arena_Bosses_Description");
					SpriteFont appropriateFont = CAS.GetAppropriateFont("Menus", "Arena_Bosses_Description", FontManager.FontType.Reg7);
					sDescription = Utility.String_CutToSize(sDescription, 193, appropriateFont);
					string[] strings = sDescription.Split(new char[]
					{
						'\n'
					});
					this.RenderInfo(spriteBatch, appropriateFont, strings);
					// Returning here ends the frame with the bosses category selected. Any other
					// value draws the bosses tile gray below, so a value other than 0 or 1 leaves
					// both tiles gray with no description.
					return;
				}
				spriteBatch.Draw(ChallengeMenu.txCategoryBosses, new Vector2(364f, 165f), null, Color.Gray * this.fAlpha, 0f, Utility.PointToVector2(ChallengeMenu.txCategoryBosses), this.fScale, SpriteEffects.None, 0f);
				return;
			}
			else
			{
				// In list mode, category 0 shows the challenge list and any other category shows
				// the boss grid or the scaling picker; cColor starts white before the scroll bar
				// pieces are drawn.
				this.cColor = Color.White;
				if (this.xMenu.iSelectedCategory == 0)
				{
					spriteBatch.Draw(ChallengeMenu.txScrollBg, new Vector2(405f, 114f), null, this.cColor * this.fAlpha, 0f, Vector2.Zero, this.fScale, SpriteEffects.None, 0f);
					spriteBatch.Draw(ChallengeMenu.txScrollTop, new Vector2(405f, 120f), null, this.cColor * this.fAlpha, 0f, Vector2.Zero, this.fScale, SpriteEffects.None, 0f);
					// The middle segment is cut to 5 by 84 pixels, so it runs from y 121, just
					// under the top piece, down to 205, where the bottom piece starts.
					spriteBatch.Draw(ChallengeMenu.txScrollMid, new Vector2(405f, 121f), new Rectangle?(new Rectangle(0, 0, 5, 84)), this.cColor * this.fAlpha, 0f, Vector2.Zero, this.fScale, SpriteEffects.None, 0f);
					spriteBatch.Draw(ChallengeMenu.txScrollBot, new Vector2(405f, 205f), null, this.cColor * this.fAlpha, 0f, Vector2.Zero, this.fScale, SpriteEffects.None, 0f);
					// Every challenge is drawn with no scrolling, one row every 25 pixels starting
					// at y 126, so row 2 sits at y 176.
					for (int i = 0; i < ChallengeMenu.lenChallangesAsList.Count; i++)
					{
						ChallengeDataHolder.ChallangeType enChallengeType = ChallengeMenu.lenChallangesAsList[i];
						// The description under the list follows the selected row: an available
						// challenge shows its own text, and a locked one shows the shared locked
						// text.
						if (i == this.xMenu.iListSelection)
						{
							this.cColor = Color.White;
							if (this.xMenu.denbChallengeAvailable[enChallengeType])
							{
								string sDescriptionHandle = ChallengeMenu.denxChallengeDescriptions[enChallengeType].sDescriptionHandle;
								string sDescription = CAS.GetLibraryText("Menus", sDescriptionHandle);
								SpriteFont appropriateFont2 = CAS.GetAppropriateFont("Menus", sDescriptionHandle, FontManager.FontType.Reg7);
								sDescription = Utility.String_CutToSize(sDescription, 193, appropriateFont2);
								string[] strings2 = sDescription.Split(new char[]
								{
									'\n'
								});
								this.RenderInfo(spriteBatch, appropriateFont2, strings2);
							}
							else
							{
								string sLockedDescription = CAS.GetLibraryText("Menus", "Arena_Locked_Description");
								SpriteFont appropriateFont3 = CAS.GetAppropriateFont("Menus", "Arena_Locked_Description", FontManager.FontType.Reg7);
								sLockedDescription = Utility.String_CutToSize(sLockedDescription, 193, appropriateFont3);
								string[] strings3 = sLockedDescription.Split(new char[]
								{
									'\n'
								});
								this.RenderInfo(spriteBatch, appropriateFont3, strings3);
							}
						}
						else
						{
							this.cColor = Color.Gray;
						}
						// cColor was set above for this row, so the entry box, icon and grade icon
						// are all tinted white when selected and gray otherwise.
						spriteBatch.Draw(ChallengeMenu.txListEntryBox, new Vector2(317f, 126 + 25 * i), null, this.cColor * this.fAlpha, 0f, Utility.PointToVector2(ChallengeMenu.txListEntryBox), this.fScale, SpriteEffects.None, 0f);
						Texture2D texture2D = ChallengeMenu.denxChallengeDescriptions[enChallengeType].txIcon;
						// Locked challenges show the unknown icon in place of their own.
						if (!this.xMenu.denbChallengeAvailable[enChallengeType])
						{
							texture2D = ChallengeMenu.txIconUknown;
						}
						spriteBatch.Draw(texture2D, new Vector2(247f, 126 + 25 * i), null, this.cColor * this.fAlpha, 0f, Utility.PointToVector2(texture2D), this.fScale, SpriteEffects.None, 0f);
						// Only the selected row, the only one with white cColor, gets the light
						// name colour.
						Color cName = this.cLightName;
						if (this.cColor != Color.White)
						{
							cName = Color.Gray;
						}
						string sNameHandle = ChallengeMenu.denxChallengeDescriptions[enChallengeType].sDisplayName;
						string libraryText = CAS.GetLibraryText("Menus", sNameHandle);
						SpriteFont appropriateFont4 = CAS.GetAppropriateFont("Menus", sNameHandle, FontManager.FontType.Bold8Spacing1);
						// A locked challenge's name is replaced with "? ? ?", but the font is
						// still picked from the real name handle.
						if (!this.xMenu.denbChallengeAvailable[enChallengeType])
						{
							libraryText = "? ? ?";
						}
						this.xMenu.master._RenderMaster_RenderTextWithOutline(appropriateFont4, libraryText, new Vector2(319f, 126 + 25 * i), Utility.Vector2_ToInts(appropriateFont4.MeasureString(libraryText) / 2f), this.fScale, cName * this.fAlpha, Color.Black * 0.3f * this.fAlpha, false);
						// A challenge with no stored record shows the no-score icon; otherwise the
						// icon comes from the record's total grade.
						Texture2D texture2D2 = ChallengeMenu.txNoScore;
						if (this.xMenu.master.xLocalPlayer.xJournalInfo.denxChallengeRecords.ContainsKey(enChallengeType))
						{
							texture2D2 = this.GetSmallGradeTexture(this.xMenu.master.xLocalPlayer.xJournalInfo.denxChallengeRecords[enChallengeType].enTotalGrade);
						}
						spriteBatch.Draw(texture2D2, new Vector2(388f, 126 + 25 * i), null, this.cColor * this.fAlpha, 0f, Utility.PointToVector2(texture2D2), this.fScale, SpriteEffects.None, 0f);
					}
					return;
				}
				// The boss grid shows three cells per row and at most six cells, that is two rows,
				// starting at entry iScrollOffset * 3.
				if (!this.xMenu.bInScalingSelect)
				{
					int iCellsDrawn = 0;
					int iEntry = this.xMenu.iScrollOffset * 3;
					while (iEntry < ChallengeMenu.lenBossEncountersFullList.Count && iCellsDrawn < 6)
					{
						iCellsDrawn++;
						Texture2D texture2D3 = (iEntry == this.xMenu.iListSelection) ? ChallengeMenu.txSelectionBKG_Selected : ChallengeMenu.txSelectionBKG_NotSelected;
						// Column is entry % 3 and row is entry / 3 minus the scroll offset. With
						// offset 1, entry 4 is column 1 and row 0, so it lands at (287, 119).
						Vector2 v2CellPos = new Vector2(230 + iEntry % 3 * 57, 119 + (iEntry / 3 - this.xMenu.iScrollOffset) * 47);
						Color cCell = (iEntry == this.xMenu.iListSelection) ? Color.White : Color.Gray;
						spriteBatch.Draw(texture2D3, v2CellPos, null, cCell * this.fAlpha, 0f, Vector2.Zero, this.fScale, SpriteEffects.None, 0f);
						EnemyCodex.EnemyTypes enemyType = ChallengeMenu.lenBossEncountersFullList[iEntry];
						Texture2D texture2D4 = EnemyCodex.GetEnemyDisplayIcon(enemyType, CAS.RegionContent, false);
						EnemyDescription enemyDescription = EnemyCodex.GetEnemyDescription(enemyType);
						Vector2 v2IconPos = v2CellPos + new Vector2(28f, 20f);
						// A boss not yet in the available list counts as locked and gets the
						// locked objective icon in place of its own.
						bool bLocked = !this.xMenu.lenBossEncountersAvailable.Contains(enemyType);
						if (bLocked)
						{
							texture2D4 = InGameMenu.txJournal_Quests_Content_LockedObjective;
						}
						spriteBatch.Draw(InGameMenu.txJournal_Enemy_IconBackground, v2IconPos, null, cCell * this.fAlpha, 0f, Utility.PointToVector2(InGameMenu.txJournal_Enemy_IconBackground), this.fScale, SpriteEffects.None, 0f);
						spriteBatch.Draw(texture2D4, v2IconPos, null, cCell * this.fAlpha, 0f, Utility.PointToVector2(texture2D4), this.fScale, SpriteEffects.None, 0f);
						// The selected boss's icon is drawn again at (247, 235), with its name to
						// the right. The text origin has x 0, so the name is left-aligned and only
						// centred vertically.
						if (iEntry == this.xMenu.iListSelection)
						{
							Vector2 position = new Vector2(247f, 235f);
							spriteBatch.Draw(InGameMenu.txJournal_Enemy_IconBackground, position, null, cCell * this.fAlpha, 0f, Utility.PointToVector2(InGameMenu.txJournal_Enemy_IconBackground), this.fScale, SpriteEffects.None, 0f);
							spriteBatch.Draw(texture2D4, position, null, cCell * this.fAlpha, 0f, Utility.PointToVector2(texture2D4), this.fScale, SpriteEffects.None, 0f);
							SpriteFont appropriateFont5 = CAS.GetAppropriateFont("Enemies", enemyDescription.sNameLibraryHandle, FontManager.FontType.Bold8Spacing1);
							if (!bLocked)
							{
								Program.game._RenderMaster_RenderTextWithOutline(appropriateFont5, enemyDescription.sFullName, new Vector2(276f, 235f), Utility.Vector2_ToInts(new Vector2(0f, appropriateFont5.MeasureString(enemyDescription.sFullName).Y / 2f)), 1f, Color.White * this.fAlpha, Color.Black * this.fAlpha * 0.35f, false);
							}
							else
							{
								// The locked placeholder is drawn gray, but its vertical centring
								// uses the real name's height.
								Program.game._RenderMaster_RenderTextWithOutline(appropriateFont5, "? ? ?", new Vector2(276f, 235f), Utility.Vector2_ToInts(new Vector2(0f, appropriateFont5.MeasureString(enemyDescription.sFullName).Y / 2f)), 1f, Color.Gray * this.fAlpha, Color.Black * this.fAlpha * 0.35f, false);
							}
						}
						if (bLocked)
						{
							// After each locked cell the batch is flushed and begun again with
							// deferred sorting, alpha blend, point clamp sampling, default depth
							// and no culling. Every later draw in this call uses those states,
							// whatever the caller began the batch with.
							spriteBatch.End();
							spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
						}
						iEntry++;
					}
					// The bar's total row count is the boss count divided by 3, rounded up: 7
					// bosses give 3 rows and 6 give 2. The bar shows 2 rows at the current scroll
					// offset.
					Program.game._InGameMenu_RenderGenericScrollbar(new Vector2(401f, 114f), 1f, Color.White, this.fAlpha, 97, (ChallengeMenu.lenBossEncountersFullList.Count % 3 == 0) ? (ChallengeMenu.lenBossEncountersFullList.Count / 3) : (ChallengeMenu.lenBossEncountersFullList.Count / 3 + 1), 2, this.xMenu.iScrollOffset);
					return;
				}
				// The scaling picker uses iListSelection as an index into the full boss list, so
				// the selection must be a valid index there when this view opens.
				SpriteFont appropriateFont6 = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
				EnemyCodex.EnemyTypes enemyType2 = ChallengeMenu.lenBossEncountersFullList[this.xMenu.iListSelection];
				Texture2D enemyDisplayIcon = EnemyCodex.GetEnemyDisplayIcon(enemyType2, CAS.RegionContent, false);
				Vector2 v = new Vector2(267f, 130f);
				spriteBatch.Draw(ChallengeMenu.txScalingBKG, new Vector2(244f, 114f), null, Color.White * this.fAlpha, 0f, Vector2.Zero, this.fScale, SpriteEffects.None, 0f);
				spriteBatch.Draw(enemyDisplayIcon, v, null, Color.White * this.fAlpha, 0f, Utility.PointToVector2(enemyDisplayIcon), this.fScale, SpriteEffects.None, 0f);
				spriteBatch.Draw(RenderMaster.xLocalizedTextures.txArena_Difficulty, new Vector2(335f, 129f), null, Color.White, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txArena_Difficulty), 1f, SpriteEffects.None, 0f);
				// Rows 0, 1 and 2 are the original, scaled and overpowered options, centred at y
				// 157, 179 and 201. Every row except the selected one is dimmed by a 60% black 140
				// by 20 box.
				for (int j = 0; j < 3; j++)
				{
					string libraryText2 = CAS.GetLibraryText("Menus", "Arena_Scaling_Original");
					if (j == 1)
					{
						libraryText2 = CAS.GetLibraryText("Menus", "Arena_Scaling_Scaled");
					}
					else if (j == 2)
					{
						libraryText2 = CAS.GetLibraryText("Menus", "Arena_Scaling_Overpowered");
					}
					// The font is always picked from the original option's handle, whichever
					// option's text is drawn.
					SpriteFont appropriateFont7 = CAS.GetAppropriateFont("Menus", "Arena_Scaling_Original", FontManager.FontType.Bold8Spacing1);
					Program.game._RenderMaster_RenderTextWithOutline(appropriateFont7, libraryText2, new Vector2(329f, 157 + 22 * j), Utility.Vector2_ToInts(appropriateFont7.MeasureString(libraryText2) / 2f), 1f, Color.White * this.fAlpha, Color.Black * this.fAlpha * 0.35f, false);
					if (j != this.xMenu.iSelectedScaling)
					{
						spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(250, 146 + 22 * j, 140, 20), Color.Black * 0.6f);
					}
				}
				// The description follows iSelectedScaling, and any value other than 1 or 2 falls
				// back to the original text. It is centred at (319, 235).
				string libraryText3 = CAS.GetLibraryText("Menus", "Arena_Scaling_Original_Description");
				if (this.xMenu.iSelectedScaling == 1)
				{
					libraryText3 = CAS.GetLibraryText("Menus", "Arena_Scaling_Scaled_Description");
				}
				else if (this.xMenu.iSelectedScaling == 2)
				{
					libraryText3 = CAS.GetLibraryText("Menus", "Arena_Scaling_Overpowered_Description");
				}
				SpriteFont appropriateFont8 = CAS.GetAppropriateFont("Menus", "Arena_Scaling_Overpowered_Description", FontManager.FontType.Reg7);
				Program.game._RenderMaster_RenderTextWithOutline(appropriateFont8, libraryText3, new Vector2(319f, 235f), Utility.Vector2_ToInts(new Vector2(appropriateFont8.MeasureString(libraryText3).X / 2f, appropriateFont8.MeasureString(libraryText3).Y / 2f)), 1f, Color.White * this.fAlpha, Color.Black * this.fAlpha * 0.35f, false);
			}
		}

		/// <summary>
		/// Grades A, B and C get their matching icons, and every other grade value falls through to
		/// the S icon.
		/// </summary>
		public Texture2D GetSmallGradeTexture(ChallengeDataHolder.Grade enGrade)
		{
			if (enGrade == ChallengeDataHolder.Grade.A)
			{
				return ChallengeMenu.txSmallGradeA;
			}
			if (enGrade == ChallengeDataHolder.Grade.B)
			{
				return ChallengeMenu.txSmallGradeB;
			}
			if (enGrade == ChallengeDataHolder.Grade.C)
			{
				return ChallengeMenu.txSmallGradeC;
			}
			return ChallengeMenu.txSmallGradeS;
		}

		/// <summary>
		/// Only the super trials challenge has its own icon; every other challenge gets the null
		/// texture.
		/// </summary>
		public Texture2D GetChallengeTexture(ChallengeDataHolder.ChallangeType enChallenge)
		{
			if (enChallenge == ChallengeDataHolder.ChallangeType.Challenge01_SuperTrials)
			{
				return ChallengeMenu.txIconSlime;
			}
			return RenderMaster.txNullTex;
		}

		/// <summary>
		/// Draws each line twice: first a 50% black shadow offset by (1, 1), then the white text,
		/// both centred and faded with the menu. One line is centred at y 235. Two lines are
		/// centred at y 227 and 242. Zero lines or three or more draw nothing.
		/// </summary>
		public void RenderInfo(SpriteBatch spriteBatch, SpriteFont font, params string[] strings)
		{
			// Both midpoints are reassigned on every call, so the values here, not the field
			// initialisers, set where the lines go.
			this.v2DescMidPoint = new Vector2(321f, 235f);
			this.v2DescMidPoint2 = new Vector2(321f, 227f);
			if (strings.Length == 1)
			{
				spriteBatch.DrawString(font, strings[0], this.v2DescMidPoint + new Vector2(1f, 1f), Color.Black * 0.5f * this.fAlpha, 0f, Utility.Vector2_ToInts(font.MeasureString(strings[0]) / 2f), this.fScale, SpriteEffects.None, 0f);
				spriteBatch.DrawString(font, strings[0], this.v2DescMidPoint, Color.White * this.fAlpha, 0f, Utility.Vector2_ToInts(font.MeasureString(strings[0]) / 2f), this.fScale, SpriteEffects.None, 0f);
				return;
			}
			if (strings.Length == 2)
			{
				spriteBatch.DrawString(font, strings[0], this.v2DescMidPoint2 + new Vector2(1f, 1f), Color.Black * 0.5f * this.fAlpha, 0f, Utility.Vector2_ToInts(font.MeasureString(strings[0]) / 2f), this.fScale, SpriteEffects.None, 0f);
				spriteBatch.DrawString(font, strings[0], this.v2DescMidPoint2, Color.White * this.fAlpha, 0f, Utility.Vector2_ToInts(font.MeasureString(strings[0]) / 2f), this.fScale, SpriteEffects.None, 0f);
				spriteBatch.DrawString(font, strings[1], this.v2DescMidPoint2 + new Vector2(0f, 15f) + new Vector2(1f, 1f), Color.Black * 0.5f * this.fAlpha, 0f, Utility.Vector2_ToInts(font.MeasureString(strings[1]) / 2f), this.fScale, SpriteEffects.None, 0f);
				spriteBatch.DrawString(font, strings[1], this.v2DescMidPoint2 + new Vector2(0f, 15f), Color.White * this.fAlpha, 0f, Utility.Vector2_ToInts(font.MeasureString(strings[1]) / 2f), this.fScale, SpriteEffects.None, 0f);
			}
		}

		/// <summary>
		/// The menu whose selection, list, scroll and fade state Render reads every frame.
		/// </summary>
		public ChallengeMenu xMenu;

		/// <summary>
		/// Name colour for the selected challenge row only; unselected rows use gray.
		/// </summary>
		private Color cLightName = new Color(248, 224, 192);

		/// <summary>
		/// Overwritten at the start of every RenderInfo call before it is used.
		/// </summary>
		private Vector2 v2DescMidPoint = new Vector2(321f, 235f);

		private Vector2 v2DescMidPoint2 = new Vector2(321f, 224f);
	}
}

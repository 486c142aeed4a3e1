/*
 * Draws several in-game overlays: a pop-up announcing a newly gained key skill with an animated
 * preview, an arena pop-up listing upcoming rewards and the current score, the fishing minigame's
 * line and catch bar, a chicken-challenge timer and per-player counts, and a general notice box
 * with optional choices. Each class derives from RenderComponent or PopUpRenderComponent and does
 * its drawing in Render. The pop-ups and the notice box run their own open and close fades from
 * frame counters. GotSkillRenderComponent advances its counter in Update, while
 * ArenaScoreRenderComponent, FishingRenderCompontent and GenericNoticeRenderComponent advance
 * theirs inside Render.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Linq;
namespace SoG
{
	/// <summary>
	/// Pop-up for a gained key skill. Layout sizes are fixed in the constructor, and Render adds a
	/// short size bounce and fade-in driven by iCounter.
	/// </summary>
	public class GotSkillRenderComponent : PopUpRenderComponent
	{
		public string sSkillGotten;
		SpriteFont font;
		SpriteFont fontName;
		Texture2D txSkillPreviewFrame;
		Texture2D txSkillWindow;
		TextBatch xTextBatchTitle;
		TextBatch xTextBatchText;
		/// <summary>
		/// Pixel width used for the title and, plus 10, for the wrapped description. The
		/// constructor measures it and never lets it fall below 190.
		/// </summary>
		int iTitleLength;
		int iDescriptionHeight;
		int iCounter;

		/// <summary>
		/// Any skill name other than the three known ones falls back to the "Input" texture. The
		/// category fonts are used only when a translation key exists for the name or description.
		/// Otherwise the Bold7/Bold8 defaults stay.
		/// </summary>
		public GotSkillRenderComponent(string sSkillGotten)
		{
			this.sSkillGotten = sSkillGotten;
			fAlpha = 1f;
			if (sSkillGotten == "PhaseShift")
			{
				txSkillWindow = Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("GUI/HUD/Keyskills/Phaseshift");
			}
			else if (sSkillGotten == "SeasonChange")
			{
				txSkillWindow = Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("GUI/HUD/Keyskills/seasonchange");
			}
			else if (sSkillGotten == "TwilightShift")
			{
				txSkillWindow = Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("GUI/HUD/Keyskills/twilight");
			}
			else
			{
				txSkillWindow = Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Input");
			}
			txSkillPreviewFrame = Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("GUI/HUD/Keyskills/Frame");
			font = FontManager.Bold7Spacing1;
			fontName = FontManager.Bold8Spacing1;
			if (CAS.TranslationExists("Spells", sSkillGotten + "_GetName"))
			{
				fontName = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
			}
			if (CAS.TranslationExists("Spells", sSkillGotten + "_GetDescription"))
			{
				font = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Bold7Spacing1);
			}
			// The measured title width sets the width of the whole layout. A short title such as
			// one 120 px wide is raised to 190, so the description wraps at 200.
			iTitleLength = (int)fontName.MeasureString(Program.game.Dialogue_CleanString(Program.game.MiscTextLibrary_GetText("Spells", sSkillGotten + "_GetName"))).X;
			if (iTitleLength < 190)
			{
				iTitleLength = 190;
			}
			string sDescription = Program.game.MiscTextLibrary_GetText("Spells", sSkillGotten + "_GetDescription");
			sDescription = Program.game.String_ParseButtons(sDescription);
			iDescriptionHeight = (int)font.MeasureString(Utility.String_CutToSize(sDescription, iTitleLength + 10, font)).Y;
			xTextBatchTitle = new TextBatch(fontName, Utility.String_CutToSize(Program.game.MiscTextLibrary_GetText("Spells", sSkillGotten + "_GetName"), iTitleLength, font), Color.White, iTitleLength);
			xTextBatchText = new TextBatch(font, Utility.String_CutToSize(sDescription, iTitleLength + 10, font), Color.White, iTitleLength + 10);
		}

		/// <summary>
		/// Runs the close fade once something sets iCloseCounter above zero. The counter is read
		/// before it is incremented. With iOpenCounter under 10, iCloseCounter 3 gives alpha 0.7,
		/// and when the counter reaches 10 the pop-up is marked closed. If iOpenCounter is 10 or
		/// more, the first close tick closes it at once.
		/// </summary>
		public override void Update()
		{

			if (iCloseCounter > 0)
			{
				float fScaleAddition = 1;
				float fAlpha = 1;
				if (iOpenCounter < 10)
				{
					fScaleAddition = iCloseCounter / 10f;
				}
				iCloseCounter++;
				if (fScaleAddition != 1)
				{
					fAlpha = 1f - fScaleAddition;
				}
				else
				{
					// Leaves the counters at -1 and 0 with bIsClosed set, so later Updates skip
					// the fade block and Render returns early.
					iCloseCounter = 0; fAlpha = 0; iCloseCounter = -1; iOpenCounter = 0;
					bIsClosed = true;

				}
				fScale = 1;
				this.fAlpha = fAlpha;
			}
			iCounter++;
		}

		public override void Render(SpriteBatch spriteBatch)
		{
			if (bIsClosed == true)
			{
				return;
			}
			// Layout anchor is x = 320 (half of 640), y = 65. With iTitleLength 190: iBoxWidth
			// 200, iBoxHeight 240 (used as the outer box's width), iTextBoxWidth 220,
			// iTextBoxHeight 160 plus the description height.
			Vector2 v2DefaultPos = new Vector2(640 / 2, 65);

			int iBoxWidth = iTitleLength + 10;
			int iBoxHeight = iBoxWidth - 20 + 60;

			int iTextBoxWidth = iBoxWidth + 20;
			int iTextBoxHeight = 150 + iDescriptionHeight + 10;
			int iHeightOfTitleBarThing = 20;

			Vector2 v2PreviewLeft = new Vector2(v2DefaultPos.X - 91, v2DefaultPos.Y + 7);
			Vector2 v2SkillPreviewLeft = new Vector2(v2DefaultPos.X - 91 + 3, v2DefaultPos.Y + 7 + 3);
			Vector2 v2TitleMid = new Vector2(v2DefaultPos.X, v2DefaultPos.Y + 127);
			Vector2 v2TextBoxTopLeft = new Vector2(v2DefaultPos.X - iTextBoxWidth / 2, v2DefaultPos.Y + 142);

			if (sSkillGotten == "SeasonChange")
			{
				v2TitleMid.X = v2TitleMid.X - 2;
			}

			float fAlpha = this.fAlpha;
			// Intro bounce. Over frames 0 to 4 the outer box grows by iCounter pixels, then over
			// frames 5 to 9 it shrinks back by 5 to 1. Meanwhile alpha ramps as iCounter/10, and
			// after frame 9 it is left at the field value.
			if (iCounter < 5)
			{
				iBoxHeight += iCounter;
				iTextBoxHeight += iCounter;

				fAlpha = iCounter / 10f;
			}
			else if (iCounter < 10)
			{
				iBoxHeight += 5 - (iCounter - 5);
				iTextBoxHeight += 5 - (iCounter - 5);

				fAlpha = iCounter / 10f;
			}

			// The preview sheet is read as 10 columns by 4 rows of 170x100 cells, looping every 40
			// frames. The animation advances every 2 ticks, every 4 for SeasonChange and every 3
			// for TwilightShift. For example, iCounter 190 at divisor 2 gives frame 95, which
			// wraps to 15: row 1, column 5, source rectangle (850, 100, 170, 100).
			int iCurrentFrame = iCounter / 2;
			if (sSkillGotten == "SeasonChange")
			{
				iCurrentFrame = iCounter / 4;
			}
			else if (sSkillGotten == "TwilightShift")
			{
                iCurrentFrame = iCounter / 3;
			}
			iCurrentFrame %= 40;
			int iFrameRow = iCurrentFrame / 10;
			iCurrentFrame %= 10;
            // Every element is drawn at the product of the field alpha (close fade) and the local
            // alpha (intro fade).
            GUI.RenderBoxTypeA(spriteBatch, this.fAlpha * fAlpha, new Rectangle((int)v2DefaultPos.X - (iBoxHeight / 2), (int)v2DefaultPos.Y, iBoxHeight, iTextBoxHeight));
			spriteBatch.Draw(txSkillPreviewFrame, v2PreviewLeft, null, Color.White * this.fAlpha * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
			spriteBatch.Draw(txSkillWindow, v2SkillPreviewLeft, new Rectangle(170 * iCurrentFrame, 100 * iFrameRow, 170, 100), Color.White * this.fAlpha * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
			GUI.RenderBoxTypeC(spriteBatch, this.fAlpha * fAlpha, new Rectangle((int)v2DefaultPos.X - iBoxWidth / 2, (int)v2TitleMid.Y - (iHeightOfTitleBarThing / 2), iBoxWidth, iHeightOfTitleBarThing));
			GUI.RenderBoxTypeB(spriteBatch, this.fAlpha * fAlpha, new Rectangle((int)v2TextBoxTopLeft.X, (int)v2TextBoxTopLeft.Y, iTextBoxWidth, iDescriptionHeight));
			// The title moves down one pixel when a translated category font replaced the default
			// name font.
			if (fontName != FontManager.Bold8Spacing1)
			{
				v2TitleMid.Y = v2TitleMid.Y + 1;
			}
			xTextBatchTitle.Render(spriteBatch, v2TitleMid, (this.fAlpha * fAlpha), TextBatch.TextAlignment.Center, fScale);
			xTextBatchText.Render(spriteBatch, Utility.Vector2_ToInts(v2TextBoxTopLeft + new Vector2(iTextBoxWidth / 2, iDescriptionHeight / 2)), (this.fAlpha * fAlpha), TextBatch.TextAlignment.Center, fScale);
		}
	}
	/// <summary>
	/// Arena pop-up that lists upcoming rewards for the player's current arena score and shows the
	/// score itself. It starts fully transparent (fAlpha 0).
	/// </summary>
	public class ArenaScoreRenderComponent : PopUpRenderComponent
	{
		SpriteFont font;
		SpriteFont fontName;
		Texture2D txBackGround;
		List<ChallengeMenu.RewardListEntry> lxRewards;
		public int iCounter;
		PlayerView xView;
		Color cTextCol = new Color(69, 28, 3);
		public ArenaScoreRenderComponent(PlayerView xView, ContentManager Content)
		{
			fAlpha = 0f; this.xView = xView;
			txBackGround = Content.Load<Texture2D>("GUI/InGameMenu/Arena/rewards");
			font = FontManager.Reg7;
			fontName = InGameMenu.fontItemSorting;
			// The reward list is fetched once here, so a score change after construction is not
			// reflected in these rows.
			lxRewards = ChallengeMenu.GetNextRewards(3, xView.xJournalInfo.iArenaScore);
		}
		public override void Update()
		{
			base.Update();
		}
		/// <summary>
		/// iCounter is advanced here in Render, not in Update. Rows are 41 px apart, starting 58 px
		/// below the panel's top-left, which is 90x97 px up-left of the 640x360 centre.
		/// </summary>
		public override void Render(SpriteBatch spriteBatch)
		{
			if (bIsClosed == true)
			{
				return;
			}
			Vector2 v2CenterPos = new Vector2(640, 360) / 2;
			Vector2 v2RenderTopLeft = v2CenterPos - new Vector2(90, 97);
			iCounter++;
			spriteBatch.Draw(txBackGround, v2CenterPos, null, Color.White * fAlpha, 0f, Utility.PointToVector2(txBackGround), fScale, SpriteEffects.None, 0);
			for (int i = 0; i < lxRewards.Count; i++)
			{
				// Every row's label is this fixed text, centred by half its measured size.
				string sText = "Headgear";

				spriteBatch.DrawString(fontName, sText, v2RenderTopLeft + new Vector2(87, 41 * i + 58), cTextCol * fAlpha, 0f, Utility.Vector2_ToInts(fontName.MeasureString(sText) / 2), fScale, SpriteEffects.None, 0);
				// Items already in the player's inventory have their point cost blanked, and the
				// empty string is then used to choose the check mark instead of the number.
				if (xView.xInventory.denxInventory.ContainsKey(lxRewards[i].enItemType) == false)
				{
					sText = lxRewards[i].iRequiredPoints.ToString();
				}
				else
				{
					sText = "";
				}
				if (sText != "")
				{
					spriteBatch.DrawString(fontName, sText, v2RenderTopLeft + new Vector2(145, 41 * i + 58), cTextCol * fAlpha, 0f, Utility.Vector2_ToInts(fontName.MeasureString(sText) / 2), fScale, SpriteEffects.None, 0);
				}
				else
				{
					spriteBatch.Draw(ChallengeMenu.txCheckMark, v2RenderTopLeft + new Vector2(144, (41 * i + 58)), null, Color.White * fAlpha, 0f, Utility.PointToVector2(ChallengeMenu.txCheckMark), 1f, SpriteEffects.None, 0);
				}

				Texture2D txPreview = ItemCodex.GetItemDescription(lxRewards[i].enItemType).txDisplayImage;

				spriteBatch.Draw(txPreview, v2RenderTopLeft + new Vector2(31, 41 * i + 56), null, Color.White * fAlpha, 0f, Utility.PointToVector2(txPreview), fScale, SpriteEffects.None, 0);
			}
			{
				// Score text, centred near the bottom of the panel.
				string sText = xView.xJournalInfo.iArenaScore.ToString();
				spriteBatch.DrawString(fontName, sText, v2RenderTopLeft + new Vector2(131, 181), cTextCol * fAlpha, 0f, Utility.Vector2_ToInts(fontName.MeasureString(sText) / 2), fScale, SpriteEffects.None, 0);
			}
		}
	}
	/// <summary>
	/// Overlay for the fishing minigame. Any player's line is drawn whenever a plate and fishing
	/// player exist, and the catch bar is drawn only for the local player.
	/// </summary>
	public class FishingRenderCompontent : RenderComponent
	{
		public FishingPlate xPlate;
		public Texture2D txFishingBar;
		public Texture2D txFishingBar_GreenZone;
		public Texture2D txFishingBar_GreenZoneLeft;
		public Texture2D txFishingBar_GreenZoneMid;
		public Texture2D txFishingBar_GreenZoneRight;
		public Texture2D txOmfgUnderlay;
		public Texture2D txOmfgUnderlayMk2Start;
		public Texture2D txOmfgUnderlayMk2Loop;
		public Texture2D txFish;
		/// <summary>
		/// Frame counter for the bar's fade and slide-in. Phase 4 resets it and phases 5 and 10
		/// advance it, so each bar phase starts its entrance afresh.
		/// </summary>
		public int iCounterInMos;
		public FishingRenderCompontent(FishingPlate xFishPlate)
		{
			xPlate = xFishPlate;
			ContentManager Content = Program.GetTheGame().Content;
			txOmfgUnderlayMk2Start = Content.Load<Texture2D>("GUI/MiniGames/Fishing/Effect/Start");
			txOmfgUnderlayMk2Loop = Content.Load<Texture2D>("GUI/MiniGames/Fishing/Effect/Idle");
			txFishingBar = Content.Load<Texture2D>("GUI/MiniGames/Fishing/fishbar");
			txFishingBar_GreenZone = Content.Load<Texture2D>("GUI/MiniGames/Fishing/fishbar_greenzone");
			txOmfgUnderlay = Content.Load<Texture2D>("GUI/MiniGames/Fishing/omfg_underlay");
			txFish = Content.Load<Texture2D>("GUI/MiniGames/Fishing/fish");
			txFishingBar_GreenZoneLeft = Content.Load<Texture2D>("GUI/MiniGames/Fishing/ram_left");
			txFishingBar_GreenZoneMid = Content.Load<Texture2D>("GUI/MiniGames/Fishing/ram_mid");
			txFishingBar_GreenZoneRight = Content.Load<Texture2D>("GUI/MiniGames/Fishing/ram_right");
		}
		public override void Render(SpriteBatch spriteBatch)
		{
			// Nothing is drawn until the plate has a fishing player.
			if (xPlate == null || xPlate.xFishingPlayer == null)
			{
				return;
			}
			if (xPlate.enGameType != FishingPlate.FishingType.Festival)
			{
				// The line is drawn only in non-festival games, in phases 2 to 7 or 10. It also
				// needs a per-frame rod-tip offset for the player's current animation, and the
				// rendered frame index must fall inside that offset list.
				if ((xPlate.iPhase > 1 && xPlate.iPhase < 8) || xPlate.iPhase == 10)
				{
					if(FishingPlate.ddiv2LineOffset.ContainsKey(xPlate.xFishingPlayer.xEntity.xRenderComponent.iActiveAnimation) && 
						FishingPlate.ddiv2LineOffset[xPlate.xFishingPlayer.xEntity.xRenderComponent.iActiveAnimation].Count > xPlate.xFishingPlayer.xEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame)
					{
						// Rasterises a pixel line from just above the float, (+1, -3), to the
						// player's rounded position plus the rod-tip offset for the current
						// animation frame.
						List<Vector2> axFishingLine = Utility.BresenhamLine
						(
							(int)xPlate.xFloatTransform.v2Pos.X + 1,
							(int)xPlate.xFloatTransform.v2Pos.Y - 3,
							(int)Math.Round(xPlate.xFishingPlayer.xEntity.xTransform.v2Pos.X) - 1 + (int)FishingPlate.ddiv2LineOffset[xPlate.xFishingPlayer.xEntity.xRenderComponent.iActiveAnimation][xPlate.xFishingPlayer.xEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame].X,
							(int)Math.Round(xPlate.xFishingPlayer.xEntity.xTransform.v2Pos.Y) + (int)FishingPlate.ddiv2LineOffset[xPlate.xFishingPlayer.xEntity.xRenderComponent.iActiveAnimation][xPlate.xFishingPlayer.xEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame].Y
						);
						// Lines shorter than 5 points are skipped. Alpha runs from 0.3 at each end
						// to 0 at the midpoint, so with 11 points (mid 5) point 0 has 0.3, point 5
						// has 0 and point 10 has 0.3.
						if (axFishingLine.Count >= 5)
						{
							float fAlpha = 1f;
							int iMidPoint = (axFishingLine.Count / 2);
							for (int i = 0; i < axFishingLine.Count; i++)
							{
								if (i < iMidPoint)
								{
									fAlpha = .3f * (1f - (i / ((float)iMidPoint)));
								}
								else
								{
									fAlpha = .3f * (((i - iMidPoint) / (float)iMidPoint));
								}
								// Each point is a 1x1 draw of the blank texture, converted from
								// world to screen by subtracting the camera's top-left.
								spriteBatch.Draw(RenderMaster.txNoTex, axFishingLine[i] - xCamera.v2TopLeft, null, Color.Azure * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0);
							}
						}
					}
				}
			}
			// Only the local player's own catch bar is drawn.
			if (xPlate.xFishingPlayer != Program.GetTheGame().xLocalPlayer)
			{
				return;
			}

			Vector2 v2BarTopLeft = Vector2.Zero;
			// The bar's top-left offset depends on the facing value 0 to 3. Any other value leaves
			// it at zero.
			if (xPlate.byDirToLook == 0)
			{
				v2BarTopLeft = xPlate.xFishingPlayer.xEntity.xTransform.v2Pos + new Vector2(-56, -96);
			}
			else if (xPlate.byDirToLook == 1)
			{
				v2BarTopLeft = xPlate.xFishingPlayer.xEntity.xTransform.v2Pos + new Vector2(0, -59);
			}
			else if (xPlate.byDirToLook == 2)
			{
				v2BarTopLeft = xPlate.xFishingPlayer.xEntity.xTransform.v2Pos + new Vector2(-56, -50);
			}
			else if (xPlate.byDirToLook == 3)
			{
				v2BarTopLeft = xPlate.xFishingPlayer.xEntity.xTransform.v2Pos + new Vector2(-135, -59);
			}
			v2BarTopLeft = Utility.Vector2_ToInts(v2BarTopLeft);
			// Phase 3 draws no bar.
			if (xPlate.iPhase == 3)
			{
				return;
			}
			else if (xPlate.iPhase == 4)
			{
				iCounterInMos = 0;
			}
			else if (xPlate.iPhase == 5 || xPlate.iPhase == 10)
			{
				iCounterInMos++;
				// Over the first 15 frames the bar fades in and its origin runs from y = -6 toward
				// 0, which draws it up to 6 px lower so it slides up into place. At frame 5, for
				// example, fade is 1/3 and the offset is -4.
				float fFade = 1;
				if (iCounterInMos < 15)
				{
					fFade = iCounterInMos / 15f;
				}

				int iOffset = 0;
				if (iCounterInMos < 15)
				{
					iOffset = (int)((1f - iCounterInMos / 15f) * -6f);
				}

				spriteBatch.Draw(txFishingBar, v2BarTopLeft - xCamera.v2TopLeft, null, Color.White * fFade, 0f, new Vector2(0, iOffset), 1f, SpriteEffects.None, 0);
				// The green zone is built from three pieces: a left cap at iGreenZoneXPos, a
				// middle strip clipped to iGreenZoneWidth - 6 starting 3 px in, and a right cap 3
				// px from the zone's right end.
				spriteBatch.Draw(txFishingBar_GreenZoneLeft, v2BarTopLeft + new Vector2(xPlate.iGreenZoneXPos, 0) - xCamera.v2TopLeft, null, Color.White * fFade, 0f, new Vector2(0, iOffset), 1f, SpriteEffects.None, 0);
				spriteBatch.Draw(txFishingBar_GreenZoneMid, v2BarTopLeft + new Vector2(xPlate.iGreenZoneXPos + 3, 0) - xCamera.v2TopLeft, new Rectangle(0, 0, xPlate.iGreenZoneWidth - 6, 10), Color.White * fFade, 
					0f, new Vector2(0, iOffset), 1f, SpriteEffects.None, 0);
				spriteBatch.Draw(txFishingBar_GreenZoneRight, v2BarTopLeft + new Vector2(xPlate.iGreenZoneXPos + xPlate.iGreenZoneWidth - 3, 0) - xCamera.v2TopLeft, null, Color.White * fFade, 0f, 
					new Vector2(0, iOffset), 1f, SpriteEffects.None, 0);

				// The fish marker's x is fFishPos truncated to whole pixels, 1 px below the bar
				// top.
				spriteBatch.Draw(txFish, v2BarTopLeft + new Vector2((int)xPlate.fFishPos, 1) - xCamera.v2TopLeft, null, Color.White * fFade, 0f, new Vector2(0, iOffset), 1f, SpriteEffects.None, 0);
			}
			else if (xPlate.iPhase == 6)
			{
				// Phase 6 draws the underlay pulsing: its scale is 1 plus a tenth of the value
				// derived from the true frame count.
				float fScaleVar = Utility.Alpha_GetPartFromRange(Program.GetTheGame().iTrueFrameUpdates, 8, 8);
				spriteBatch.Draw(txOmfgUnderlay, v2BarTopLeft + new Vector2(75, 7) - xCamera.v2TopLeft, null, Color.White, 0f, Utility.PointToVector2(txOmfgUnderlay), 1 + (fScaleVar * .1f), SpriteEffects.None, 0);
			}
		}
	}
	/// <summary>
	/// Text overlay for the chicken challenge: remaining time, then one count row per named player.
	/// </summary>
	public class TempChickenRenderComponent : RenderComponent
	{
		public Bagmen.ChickenChallengeBagman peco;
		public TempChickenRenderComponent(Bagmen.ChickenChallengeBagman peco)
		{
			this.peco = peco;
		}
		public override void Render(SpriteBatch spriteBatch)
		{
			string sPlayer1 = Program.GetTheGame()._Dialogue_GetPlayerNameByNumber(0);
			string sPlayer2 = Program.GetTheGame()._Dialogue_GetPlayerNameByNumber(1);
			string sPlayer3 = Program.GetTheGame()._Dialogue_GetPlayerNameByNumber(2);
			string sPlayer4 = Program.GetTheGame()._Dialogue_GetPlayerNameByNumber(3);
			// Remaining time is 40 minus iCounter/60 in integer division, clamped at 0. For
			// example, iCounter 1250 shows "Time: 20".
			int iTiming = 40 - peco.iCounter / 60;
			if (iTiming < 0)
			{
				iTiming = 0;
			}
			string sTiming = "Time: " + iTiming;
			Program.GetTheGame()._RenderMaster_RenderTextWithOutline(InGameMenu.fontItemSorting, sTiming, new Vector2(14f, 90f), Vector2.Zero, 1f, Color.White, Color.Black * .6f);
			// Rows sit at fixed 20 px steps below the time. A player with an empty name skips
			// their row but keeps its slot, so later rows do not move up.
			if (sPlayer1 != "")
			{
				string s = sPlayer1 + ": " + peco.iCurrentChickenCount1;
				Program.GetTheGame()._RenderMaster_RenderTextWithOutline(InGameMenu.fontItemSorting, s, new Vector2(14f, 90f + 20), Vector2.Zero, 1f, Color.White, Color.Black * .6f);
			}
			if (sPlayer2 != "")
			{
				string s = sPlayer2 + ": " + peco.iCurrentChickenCount2;
				Program.GetTheGame()._RenderMaster_RenderTextWithOutline(InGameMenu.fontItemSorting, s, new Vector2(14f, 90f + 40), Vector2.Zero, 1f, Color.White, Color.Black * .6f);
			}
			if (sPlayer3 != "")
			{
				string s = sPlayer3 + ": " + peco.iCurrentChickenCount3;
				Program.GetTheGame()._RenderMaster_RenderTextWithOutline(InGameMenu.fontItemSorting, s, new Vector2(14f, 90f + 60), Vector2.Zero, 1f, Color.White, Color.Black * .6f);
			}
			if (sPlayer4 != "")
			{
				string s = sPlayer4 + ": " + peco.iCurrentChickenCount4;
				Program.GetTheGame()._RenderMaster_RenderTextWithOutline(InGameMenu.fontItemSorting, s, new Vector2(14f, 90f + 80), Vector2.Zero, 1f, Color.White, Color.Black * .6f);
			}
		}
	}
	/// <summary>
	/// Self-contained notice box with an optional row of choices. Its fades are driven from Render,
	/// since it has no Update of its own.
	/// </summary>
	public class GenericNoticeRenderComponent : RenderComponent
	{
		public enum BoxType { A, B, C }
		public BoxType enBoxType;
		public int iOpenCounter;
		public int iCloseCounter;
		public SpriteFont fontForMessage;
		public string sMessage;
		public Texture2D txTopTexture;
		public SpriteFont fontForOptions;
		public List<string> lsOptions = new List<string>();
		public int iSelectedOption;
		public Vector2 v2MidPosition;
		public int iTargetWidth;
		/// <summary>
		/// Set once the close fade finishes, after which Render draws nothing.
		/// </summary>
		public bool bReadyForDeregister;
		public GenericNoticeRenderComponent(BoxType enBoxType, Vector2 v2MidPosition, int iTargetWidth,
			SpriteFont fontForMessage, string sMessage)
		{
			this.enBoxType = enBoxType;
			this.v2MidPosition = v2MidPosition;
			this.fontForMessage = fontForMessage;
			this.sMessage = sMessage;
			this.iTargetWidth = iTargetWidth;
		}
		/// <summary>
		/// Adds a row of choices. iSelectedOption is the index drawn highlighted.
		/// </summary>
		public GenericNoticeRenderComponent(BoxType enBoxType, Vector2 v2MidPosition, int iTargetWidth,
			SpriteFont fontForMessage, string sMessage, SpriteFont fontForOptions, int iSelectedOption, params string[] asOptions)
		{
			this.enBoxType = enBoxType;
			this.v2MidPosition = v2MidPosition;
			this.fontForMessage = fontForMessage;
			this.sMessage = sMessage;
			this.iTargetWidth = iTargetWidth;
			this.fontForOptions = fontForOptions;
			this.iSelectedOption = iSelectedOption;
			lsOptions = asOptions.ToList<string>();
		}
		/// <summary>
		/// Restarts the open fade and registers the box with the render master's GUI components.
		/// </summary>
		public void Show()
		{
			iOpenCounter = 0;
			Program.game.xRenderMaster.RegisterGUIRenderComponent(this);
		}
		/// <summary>
		/// Only starts the close fade. Render runs it and then sets bReadyForDeregister.
		/// </summary>
		public void Close()
		{
			iCloseCounter = 1;
		}
		public override void Render(SpriteBatch spriteBatch)
		{
			if (bReadyForDeregister == true)
			{
				return;
			}
			// Opening fades in over 10 frames. Once closing starts, its alpha of 1 -
			// iCloseCounter/10 replaces the open alpha. The frame after iCloseCounter reaches 10
			// sets bReadyForDeregister with alpha 0.
			if (iOpenCounter < 10)
			{
				iOpenCounter++;
			}
			fAlpha = iOpenCounter / 10f;
			if (iCloseCounter > 0)
			{
				if (iCloseCounter < 10)
				{
					iCloseCounter++;
				}
				else
				{
					bReadyForDeregister = true;
				}
				fAlpha = iCloseCounter / 10f;
				fAlpha = 1 - fAlpha;
			}

			// The wrapped text is stored back into sMessage, so later frames wrap the already
			// wrapped text.
			sMessage = Utility.String_CutToSize(sMessage, iTargetWidth, fontForMessage);
			int iMessageWidth = (int)fontForMessage.MeasureString(sMessage).X;
			int iMessageHeight = (int)fontForMessage.MeasureString(sMessage).Y;
			int iOptionsHeight = 0;
			if (lsOptions.Count > 0)
			{
				// Option height comes from the first option's text plus 14 px of padding.
				iOptionsHeight = (int)fontForOptions.MeasureString(lsOptions[0]).Y + 14;
			}
			int iTotalHeight = iMessageHeight;
			if (lsOptions.Count > 0)
			{
				iTotalHeight += iOptionsHeight;
			}

			// The box is centred on v2MidPosition with 8 px side padding and 10 px extra height.
			// For example, a 100x20 message with one 14 px tall option row (28 with padding) gives
			// a total of 48 and a 116x58 box at mid - (58, 30).
			Rectangle xBoxRect = new Rectangle((int)v2MidPosition.X - iMessageWidth / 2 - 8, (int)v2MidPosition.Y - iTotalHeight / 2 - 6, iMessageWidth + 16, iTotalHeight + 10);
			if(enBoxType == BoxType.A)
			{
				GUI.RenderBoxTypeA(spriteBatch, fAlpha, xBoxRect);
			}
			else if(enBoxType == BoxType.B)
			{
				GUI.RenderBoxTypeB(spriteBatch, fAlpha, xBoxRect);
			}
			else if(enBoxType == BoxType.C)
			{
				GUI.RenderBoxTypeC(spriteBatch, fAlpha,	xBoxRect);
			}
			if (txTopTexture != null)
			{
				// The top texture's origin is its bottom centre, so it sits above the box's top
				// centre and overlaps it by 10 px.
				spriteBatch.Draw(txTopTexture, new Vector2(xBoxRect.X + xBoxRect.Width / 2, xBoxRect.Top + 10), null, Color.White * fAlpha, 0f, 
					new Vector2(txTopTexture.Width / 2, txTopTexture.Height), 1f, SpriteEffects.None, 0);
			}
			Program.game._RenderMaster_RenderTextAsSeparateCenteredLines(fontForMessage, sMessage, new Vector2(xBoxRect.Left + xBoxRect.Width / 2, xBoxRect.Top + 4 + iMessageHeight / 2), 1, Color.White * fAlpha, "top",
				fontForMessage == FontManager.Bold8Spacing1 ? -1 : 0);
			if (lsOptions.Count > 0)
			{
				// Options split the message width into equal slots, each centred in its slot. With
				// width 100 and two options, the step is 50 and the centres are at left + 8 + 25
				// and left + 8 + 75.
				int iStep = (int)(iMessageWidth / (float)(lsOptions.Count));
				for (int o = 0; o < lsOptions.Count; o++)
				{
					Color col;
					if(iSelectedOption == o)
					{
						col = Color.White;
					}
					else
					{
						col = Color.Gray;
					}
					Vector2 v2Pos = new Vector2(xBoxRect.Left + 8, xBoxRect.Bottom - iOptionsHeight / 2);
					v2Pos += new Vector2(o * iStep + iStep / 2, 0);
					
					// The selected option is white and the others gray. The outline uses alpha to
					// the eighth power, so it fades out faster than the text.
					Program.game._RenderMaster_RenderTextWithOutline(fontForOptions, lsOptions[o], v2Pos, Utility.Vector2_ToInts(fontForOptions.MeasureString(lsOptions[o]) / 2), 
						1f, col * fAlpha, Color.Black * (float)Math.Pow(fAlpha, 8));
				}
			}
		}
	}
}

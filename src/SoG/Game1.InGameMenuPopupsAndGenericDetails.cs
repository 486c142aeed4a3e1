/*
 * Draws in-game menu detail text and popup boxes through the shared spriteBatch, at fixed screen
 * coordinates. The two detail renderers draw a header above a width-limited body text, each
 * shifted by a caller offset, with a faint black copy drawn first as a shadow. The three popup
 * renderers fade in or out the same way, driven by a signed counter that scales alpha and size.
 * Two of them build the box from a top texture, a cropped middle texture and a bottom texture. The
 * upgrade and refund popups read the spell selected in the skill view and the local player's level
 * in that skill.
 */
#region Using Statements
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace SoG
{
	public partial class Game1 : Game
	{
		/// <summary>
		/// Fonts default to Bold8Spacing1 for the header and Reg7 for the body, and any non-null
		/// override replaces them. The header's origin is its own measured height, so its given
		/// position marks its bottom-left corner. The body's origin is zero, so it hangs below that
		/// point, starting at y 297 plus the offset.
		/// </summary>
		public void _InGameMenu_RenderGenericDetails(float fScale, float fAlpha, Color cThisCol, string sHeader, string sText, Vector2 v2TextOffset, 
			SpriteFont fontHeaderOverride = null, SpriteFont fontTextOverride = null)
		{
			SpriteFont fontHeader = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
			SpriteFont fontText = FontManager.GetFont(FontManager.FontType.Reg7);
			
			if (fontHeaderOverride != null)
			{ fontHeader = fontHeaderOverride; }
			if (fontTextOverride != null)
			{ fontText = fontTextOverride; }
			
			// The shadow pass comes first, one pixel right and down, at half of fAlpha, so the
			// coloured pass lands on top of it.
			spriteBatch.DrawString(fontHeader, sHeader, new Vector2(303f, 302f) + v2TextOffset, Color.Black * fAlpha * 0.5f, 0f, 
				new Vector2(0f, fontHeader.MeasureString(sHeader).Y), fScale, SpriteEffects.None, 0f);
			
			spriteBatch.DrawString(fontHeader, sHeader, new Vector2(302f, 301f) + v2TextOffset, cThisCol * fAlpha, 0f,
				new Vector2(0f, fontHeader.MeasureString(sHeader).Y), fScale, SpriteEffects.None, 0f);

			
			// The width limit shrinks by the horizontal offset so the right edge stays put. For
			// example, an offset X of 20 gives a width of 260 starting at x 322, which still ends
			// at 582.
			sText = Utility.String_CutToSize(sText, 280 - (int)v2TextOffset.X, fontText);
			
			spriteBatch.DrawString(fontText, sText, new Vector2(303f, 298f) + v2TextOffset, Color.Black * fAlpha * 0.5f, 0f,
				new Vector2(0f, 0f), fScale, SpriteEffects.None, 0f);

			spriteBatch.DrawString(fontText, sText, new Vector2(302f, 297f) + v2TextOffset, cThisCol * fAlpha, 0f,
				new Vector2(0f, 0f), fScale, SpriteEffects.None, 0f);
		}
		
		
		/// <summary>
		/// Takes separate header and body colours. The header sits two pixels lower than in the
		/// generic version, and only the header gets a shadow.
		/// </summary>
		public void _InGameMenu_RenderGenericDetails_BulletinTrophies(float fScale, float fAlpha, Color cHeaderCol, Color cTextCol, string sHeader, string sText, Vector2 v2TextOffset, 
			SpriteFont fontHeaderOverride = null, SpriteFont fontTextOverride = null)
		{
			SpriteFont fontHeader = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
			SpriteFont fontText = FontManager.GetFont(FontManager.FontType.Reg7);
			
			if (fontHeaderOverride != null)
			{ fontHeader = fontHeaderOverride; }
			if (fontTextOverride != null)
			{ fontText = fontTextOverride; }
			
			spriteBatch.DrawString(fontHeader, sHeader, new Vector2(303f, 304f) + v2TextOffset, Color.Black * fAlpha * 0.5f, 0f, 
				new Vector2(0f, fontHeader.MeasureString(sHeader).Y), fScale, SpriteEffects.None, 0f);
			
			spriteBatch.DrawString(fontHeader, sHeader, new Vector2(302f, 303f) + v2TextOffset, cHeaderCol * fAlpha, 0f,
				new Vector2(0f, fontHeader.MeasureString(sHeader).Y), fScale, SpriteEffects.None, 0f);
			
			// Unlike the generic version, the limit is a fixed 290 and does not shrink with the
			// offset.
			string sTextCut = Utility.String_CutToSize(sText, 290, fontText);
			
			spriteBatch.DrawString(fontText, sTextCut, new Vector2(302f, 300f) + v2TextOffset, cTextCol * fAlpha, 0f,
				Vector2.Zero, fScale, SpriteEffects.None, 0f);
		}
		
		
		/// <summary>
		/// A positive iFadeCounter fades in and a negative one fades out, both over six steps. For
		/// example, 3 gives a count of 0.5, so alpha halves and scale becomes 0.9 of its value. A
		/// counter of -6 gives alpha 0 and scale 0.8. Zero leaves both unchanged.
		/// </summary>
		public void _InGameMenu_RenderPopupA(Vector2 v2Mid, float fScale, float fAlpha, int iFadeCounter, int iSelected, params InGameMenu.PopupA.Options[] aenPopupOptions)
		{
			if (iFadeCounter != 0)
			{
				if (iFadeCounter > 0)
				{
					float fThisCount = iFadeCounter / 6f;
					fAlpha *= fThisCount;
					fScale *= (0.8f + (0.2f * fThisCount));
				}else if (iFadeCounter < 0)
				{
					float fThisCount = -iFadeCounter / 6f;
					fAlpha *= 1f - fThisCount;
					fScale *= (1f - (0.2f * fThisCount));
				}
			}
			
			
			// Rows are 19 scaled pixels apart, truncated to an int. At scale 1 with three options
			// this gives 19 and a height of 16 + 57 = 73.
			int iMoveDown = (int)(19f * fScale); 
			int RectHeight = (int)(16f * fScale) + (iMoveDown * aenPopupOptions.Length);
			
			int iMidCrop = (int)(9f * fScale); 
			int iBotCrop = (int)(22f * fScale); 
			
			// The box is 100 pixels wide, centred on v2Mid, and is not scaled. With a height of
			// 73, the top sits 36 above the middle because of integer division.
			Rectangle rectBoundsThis = new Rectangle( (int)v2Mid.X - 50, (int)v2Mid.Y - (RectHeight / 2), 100, RectHeight);
			
			spriteBatch.Draw(InGameMenu.txPopupA_Top, new Vector2(rectBoundsThis.Left, rectBoundsThis.Top),
				null, Color.White * fAlpha, 0f,new Vector2(0f),
				fScale, SpriteEffects.None, 0f);

			// The middle texture is cropped to RectHeight - iBotCrop rows of its source, 51 for
			// the example height of 73, and is placed 9 scaled pixels below the top. The bottom
			// texture then starts at top + 9 + 51.
			spriteBatch.Draw(InGameMenu.txPopupA_Mid, new Vector2(rectBoundsThis.Left, rectBoundsThis.Top + iMidCrop),
				new Rectangle(0,0,100, RectHeight - iBotCrop), Color.White * fAlpha, 0f,new Vector2(0f),
				fScale, SpriteEffects.None, 0f);
			
			spriteBatch.Draw(InGameMenu.txPopupA_Bot, new Vector2(rectBoundsThis.Left, rectBoundsThis.Top + iMidCrop + (RectHeight - iBotCrop)),
				null, Color.White * fAlpha, 0f,new Vector2(0f),
				fScale, SpriteEffects.None, 0f);


			// The first option's texture starts 6 pixels right of and 7 pixels below the box
			// corner, and these offsets are not scaled.
			Vector2 v2Start = new Vector2(6 + rectBoundsThis.X, 7 + rectBoundsThis.Y);
			
			for (int i = 0; i < aenPopupOptions.Length; i++)
			{
				
				Texture2D txCurrentOption;
				
				// Each option maps to its texture. Any option not listed here, including the
				// upgrade option, falls through to the upgrade texture.
				if (aenPopupOptions[i] == InGameMenu.PopupA.Options.EquipItem)
				{ txCurrentOption = InGameMenu.txPopupA_EquipItem; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.EquipSkill)
				{ txCurrentOption = InGameMenu.txPopupA_EquipSkill; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.Hide)
				{ txCurrentOption = InGameMenu.txPopupA_Hide; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.MoreInfo)
				{ txCurrentOption = InGameMenu.txPopupA_MoreInfo; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.Move)
				{ txCurrentOption = InGameMenu.txPopupA_Move; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.Rebind)
				{ txCurrentOption = InGameMenu.txPopupA_Rebind; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.Remove)
				{ txCurrentOption = InGameMenu.txPopupA_Remove; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.Show)
				{ txCurrentOption = InGameMenu.txPopupA_Show; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.CheckRecipes)
				{ txCurrentOption = InGameMenu.txPopupA_Recipes; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.EquipAccessoryA)
				{ txCurrentOption = InGameMenu.txPopupA_EquipSlot1; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.EquipAccessoryB)
				{ txCurrentOption = InGameMenu.txPopupA_EquipSlot2; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.Use)
				{ txCurrentOption = InGameMenu.txPopupA_UseItem; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.Quickslot)
				{ txCurrentOption = InGameMenu.txPopupA_Quickslot; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.EquipStyle)
				{ txCurrentOption = InGameMenu.txPopupA_EquipStyle; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.Perk_Equip01)
				{ txCurrentOption = RogueLikeUniqueResources.txRogueLike_Perkshop_PopupEquip1; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.Perk_Equip02)
				{ txCurrentOption = RogueLikeUniqueResources.txRogueLike_Perkshop_PopupEquip2; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.Perk_Equip03)
				{ txCurrentOption = RogueLikeUniqueResources.txRogueLike_Perkshop_PopupEquip3; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.Perk_Unequip)
				{ txCurrentOption = RogueLikeUniqueResources.txRogueLike_Perkshop_PopupUnequip; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.Perk_Unlock)
				{ txCurrentOption = RogueLikeUniqueResources.txRogueLike_Perkshop_Unlock; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.Refund)
				{ txCurrentOption = InGameMenu.txPopupA_Refund; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.Craft)
				{ txCurrentOption = InGameMenu.txPopupA_Craft; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.Track)
				{ txCurrentOption = InGameMenu.txPopupA_Track; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.UnTrack)
				{ txCurrentOption = InGameMenu.txPopupA_Untrack; }else if (aenPopupOptions[i] == InGameMenu.PopupA.Options.DropItem)
				{ txCurrentOption = InGameMenu.txPopupA_DropItem; }else
				{ txCurrentOption = InGameMenu.txPopupA_Upgrade; }
				
				
				
				Color cThisOption;
				
				// Only the row whose index equals iSelected is drawn white. An out-of-range
				// iSelected leaves every row gray at 0.7.
				if (iSelected == i)
				{ cThisOption = Color.White; }
				else
				{ cThisOption = Color.Gray * 0.7f; }
				

			// Each row is placed iMoveDown below the previous one, so rows line up with the height
			// reserved for them.
			spriteBatch.Draw(txCurrentOption, v2Start + new Vector2(0f, iMoveDown * i),
				null, cThisOption * fAlpha, 0f,new Vector2(0f),
				fScale, SpriteEffects.None, 0f);
				
				
			}
		}
		
		/// <summary>
		/// Uses the same fade and three-part frame as the option popup. The body holds a skill-up
		/// preview instead of option rows, and Yes/No choices are drawn below the box.
		/// </summary>
		public void _InGameMenu_RenderPopupUpgrade(Vector2 v2Mid, float fScale, float fAlpha, int iFadeCounter, int iSelected, int iLength)
		{
			if (iFadeCounter != 0)
			{
				if (iFadeCounter > 0)
				{
					float fThisCount = iFadeCounter / 6f;
					fAlpha *= fThisCount;
					fScale *= (0.8f + (0.2f * fThisCount));
				}else if (iFadeCounter < 0)
				{
					float fThisCount = -iFadeCounter / 6f;
					fAlpha *= 1f - fThisCount;
					fScale *= (1f - (0.2f * fThisCount));
				}
			}
			
			
			int iMoveDown = (int)(19f * fScale); 
			
			int iLengthIfAny = iMoveDown * iLength;
			
			// Reads the spell selected in the skill view, so that selection must be non-null. The
			// preview is built for the player's current level in that skill.
			string sPreview = xInGameMenu.xSkillView.xSelectedSpell.GetSkillupPreview(xLocalPlayer, 
				xLocalPlayer.xViewStats.GetSkillLevel(xInGameMenu.xSkillView.xSelectedSpell.enSpellType));
			
			// If the preview, measured with fontLeftInfo, plus 30 is taller than the reserved
			// rows, the height is replaced by the preview's height measured with
			// HudRenderComponent.fontHPMP plus 30, unscaled. For example, with iLength 2 at scale
			// 1 (38 pixels) and a 50-pixel preview, the height becomes 80.
			if (InGameMenu.fontLeftInfo.MeasureString(sPreview).Y + 30f > iLengthIfAny)
			{ iLengthIfAny = (int)HudRenderComponent.fontHPMP.MeasureString(sPreview).Y + 30; }
			
			int RectHeight = (int)(16f * fScale) + iLengthIfAny;
			
			int iMidCrop = (int)(9f * fScale); 
			int iBotCrop = (int)(22f * fScale); 
			
			Rectangle rectBoundsThis = new Rectangle( (int)v2Mid.X - 50, (int)v2Mid.Y - (RectHeight / 2), 100, RectHeight);
			
			spriteBatch.Draw(InGameMenu.txPopupA_Top, new Vector2(rectBoundsThis.Left, rectBoundsThis.Top),
				null, Color.White * fAlpha, 0f,new Vector2(0f),
				fScale, SpriteEffects.None, 0f);

			spriteBatch.Draw(InGameMenu.txPopupA_Mid, new Vector2(rectBoundsThis.Left, rectBoundsThis.Top + iMidCrop),
				new Rectangle(0,0,100, RectHeight - iBotCrop), Color.White * fAlpha, 0f,new Vector2(0f),
				fScale, SpriteEffects.None, 0f);
			
			spriteBatch.Draw(InGameMenu.txSkills_Popup_UpgradeBot, new Vector2(rectBoundsThis.Left, rectBoundsThis.Top + iMidCrop + (RectHeight - iBotCrop)),
				null, Color.White * fAlpha, 0f,new Vector2(0f),
				fScale, SpriteEffects.None, 0f);
			
			// The preview starts 30 pixels below the top, matching the 30 added to the height
			// above.
			TextBatch txtThis = new TextBatch(InGameMenu.fontLeftInfo, sPreview, Color.White);
			txtThis.Render(spriteBatch, new Vector2(rectBoundsThis.Left + 6, rectBoundsThis.Top + 30), fAlpha, TextBatch.TextAlignment.TopLeft, fScale);
			
			
			Vector2 v2Start = new Vector2(6 + rectBoundsThis.X, 7 + rectBoundsThis.Y);

			Color cThisOption = Color.White;
			
			// The header graphic is always drawn white, shifted 5 pixels left of the option start.
			spriteBatch.Draw(InGameMenu.txSkills_Popup_UpgradeTop, v2Start + new Vector2(-5,0f),
				null, cThisOption * fAlpha, 0f, new Vector2(0f), fScale, SpriteEffects.None, 0f);
			
			
			// An iSelected of 1 highlights Yes and 0 highlights No. Both choices sit 6 pixels
			// below the rectangle's bottom edge, so they fall over the bottom texture rather than
			// inside the computed box.
			if (iSelected != 1)
			{ cThisOption = Color.Gray * 0.7f; }
			

			spriteBatch.Draw(InGameMenu.txOptions_Yes, new Vector2(rectBoundsThis.Left + 21, rectBoundsThis.Bottom + 6),
				null, cThisOption * fAlpha, 0f,new Vector2(0f),
				fScale, SpriteEffects.None, 0f);
			
			
			
			if (iSelected == 0)
			{ cThisOption = Color.White; }
			else
			{ cThisOption = Color.Gray * 0.7f; }
				

			spriteBatch.Draw(InGameMenu.txOptions_No, new Vector2(rectBoundsThis.Left + 58, rectBoundsThis.Bottom + 6),
				null, cThisOption * fAlpha, 0f,new Vector2(0f),
				fScale, SpriteEffects.None, 0f);
		}
		
		
		public void _InGameMenu_RenderPopupRefund(Vector2 v2Mid, float fScale, float fAlpha, int iFadeCounter, int iSelected)
		{
			if (iFadeCounter != 0)
			{
				if (iFadeCounter > 0)
				{
					float fThisCount = iFadeCounter / 6f;
					fAlpha *= fThisCount;
					fScale *= (0.8f + (0.2f * fThisCount));
				}else if (iFadeCounter < 0)
				{
					float fThisCount = -iFadeCounter / 6f;
					fAlpha *= 1f - fThisCount;
					fScale *= (1f - (0.2f * fThisCount));
				}
			}
			
			
			string sPreview = xInGameMenu.xSkillView.xSelectedSpell.GetSkillupPreview(xLocalPlayer, 
				xLocalPlayer.xViewStats.GetSkillLevel(xInGameMenu.xSkillView.xSelectedSpell.enSpellType));
			
			spriteBatch.Draw(InGameMenu.txSkills_Refund_Box, new Vector2(426, 176),
				null, Color.White * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txSkills_Refund_Box),
				fScale, SpriteEffects.None, 0f);
			
			
			Color cWhiteOption = Color.White;
			// The selected button's label uses the yellow colour and its button stays white. An
			// unselected label uses brown and its button is tinted gray.
			Color cYellowOption = new Color(255, 221, 159);
			Color cBrownOption = new Color(126, 101, 71);
			Color cCurrentOption = cYellowOption;
			
			// The title's origin is half its measured size, converted with Utility.Vector2_ToInts,
			// so the text is placed around (429, 134). Its outline is black at half alpha.
			_RenderMaster_RenderTextWithOutline(FontManager.Bold8Spacing1, CAS.GetLibraryText("Menus", "InGameMenu_Skills_RefundAPoint"),
				new Vector2(429, 134), Utility.Vector2_ToInts(FontManager.Bold8Spacing1.MeasureString(
				CAS.GetLibraryText("Menus", "InGameMenu_Skills_RefundAPoint")) / 2),
				fScale, Color.White * fAlpha, Color.Black * 0.5f * fAlpha, false);
			
			
			string sCost = "";
			
			// An iSelected of 0 shows the cost of one level. Any other value multiplies that cost
			// by the current skill level, so a cost of 100 at level 4 shows 400, and level 0 shows
			// 0.
			int iRefundCost = _InGameMenu_Skills_GetRefundCost();
			
			//this == for one refund so just apply that
			if (iSelected == 0)
			{
				sCost = iRefundCost.ToString();
			}else
			{
				//otherwise do it for everything.
				iRefundCost = _InGameMenu_Skills_GetRefundCost() *
					xLocalPlayer.xViewStats.GetSkillLevel(xInGameMenu.xSkillView.xSelectedSpell.enSpellType);
				sCost = iRefundCost.ToString();
			}
			
			
			Color cThisOption;
			// The cost turns crimson only when it exceeds the player's money; an equal amount
			// stays white.
			if (iRefundCost > xLocalPlayer.xInventory.GetMoney())
			{ cThisOption = Color.Crimson; }else
			{ cThisOption = Color.White; }
			
			
			_RenderMaster_RenderTextWithOutline(FontManager.Bold8Spacing1, sCost,
				new Vector2(433, 174), Utility.Vector2_ToInts(FontManager.Bold8Spacing1.MeasureString(
				sCost) / 2),
				fScale, cThisOption * fAlpha, Color.Black * 0.5f * fAlpha, false);
			
			
			// The white and yellow starting values already fit the left button when it is
			// selected, so only the unselected case changes them here.
			if (iSelected != 0)
			{ cWhiteOption = Color.Gray; cCurrentOption = cBrownOption; }
			
			spriteBatch.Draw(InGameMenu.txSkills_Refund_Button, new Vector2(386, 206),
				null, cWhiteOption * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txSkills_Refund_Button),
				fScale, SpriteEffects.None, 0f);
			
			_RenderMaster_RenderTextWithOutline(FontManager.Verdana8, CAS.GetLibraryText("Menus", "InGameMenu_Skills_RefundOne"),
				new Vector2(386, 208), 
				Utility.Vector2_ToInts(FontManager.Verdana8.MeasureString(
				CAS.GetLibraryText("Menus", "InGameMenu_Skills_RefundOne")) / 2),
				fScale, cCurrentOption * fAlpha, Color.Black * 0.7f * fAlpha, false);
			
			
			// Both colours are set in both branches because the previous step may have left them
			// gray and brown.
			if (iSelected != 1)
			{ cWhiteOption = Color.Gray; cCurrentOption = cBrownOption; }else
			{ cWhiteOption = Color.White; cCurrentOption = cYellowOption; }
			
			
			spriteBatch.Draw(InGameMenu.txSkills_Refund_Button, new Vector2(467, 206),
				null, cWhiteOption * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txSkills_Refund_Button),
				fScale, SpriteEffects.None, 0f);
			
			_RenderMaster_RenderTextWithOutline(FontManager.Verdana8, CAS.GetLibraryText("Menus", "InGameMenu_Skills_RefundAll"),
				new Vector2(467, 208), 
				Utility.Vector2_ToInts(FontManager.Verdana8.MeasureString(
				CAS.GetLibraryText("Menus", "InGameMenu_Skills_RefundAll")) / 2),
				fScale, cCurrentOption * fAlpha, Color.Black * 0.7f * fAlpha, false);
			
		}
		
	}
}

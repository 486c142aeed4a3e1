/*
 * Draws the equipment page of the in-game menu: the gear and style slot grid, the quick-slot area,
 * a detail panel for the slot under the cursor, and any open popup. One method does all of it in a
 * fixed order. It reads menu state from xInGameMenu.xEquipmentView and item state from
 * xLocalPlayer.xEquipment, and it draws through the shared spriteBatch, so it has to be called
 * between that batch's Begin and End. cTint is reassigned in stages: first by whether the Equip
 * view is current, then by which group has focus, then by whether any group is entered. As a side
 * effect the method also sets the menu's left-info title and text IDs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Steamworks;
using Lidgren.Network;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
		#region _InGameMenu

		/// <summary>
		/// fScale scales the window and slot sprites, each drawn about its own center, and fAlpha
		/// fades the upper part of the page. Quick-slot frames, icons and keycaps are drawn with
		/// cTint alone, without fAlpha, at scale 1. The quick-slot box and its title are the
		/// exception and are still multiplied by fAlpha.
		/// </summary>
		public void _InGameMenu_RenderEquipment(float fScale, float fAlpha)
		{
			// cGreyed is the tint for parts that are not focused. XNA's Color-times-float scales
			// all four channels, alpha included, so Gray * fAlpha darkens the sprite and fades it
			// together.
			Color cGreyed = Color.Gray;
			Color cTint = Color.White;
			// The main content window is drawn full white only while Equip is the current base
			// view, and grey in every other view.
			if (this.xInGameMenu.enCurrentView == InGameMenu.BaseView.Equip)
			{
				cTint = Color.White;
			}
			else
			{
				cTint = cGreyed;
			}
			// Using the texture's bounds center as the origin makes (413, 203) the window's
			// center, so fScale grows or shrinks it about that point rather than about its
			// top-left corner.
			spriteBatch.Draw(InGameMenu.txWindow_MainContent, new Vector2(413f, 203f), default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txWindow_MainContent.Bounds.Center), fScale, SpriteEffects.None, 0f);
			// If an equip override is active, the item information window is forced to white.
			// Otherwise it keeps the tint chosen for the main window just above.
			if (this.xInGameMenu.xEquipmentView.enEquipOverride != InGameMenu.EquipmentView.EquipOverride.None)
			{
				cTint = Color.White;
			}
			spriteBatch.Draw(InGameMenu.txWindow_ItemInformation, new Vector2(413f, 306f), default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txWindow_ItemInformation.Bounds.Center), fScale, SpriteEffects.None, 0f);
			// v2Offset is zero, so subtracting it moves nothing. It is subtracted from most
			// positions in the gear area and on the quick-slot title, but not from the two main
			// windows or the quick-slot box. Changing it would therefore shift only the parts that
			// subtract it.
			Vector2 v2Offset = new Vector2(0f, 0f);
			// The gear and style boxes are lit only when group 0 has focus and the base view is
			// anything other than Main. The same tint then carries through every caption and cell
			// of the gear grid below.
			if ((this.xInGameMenu.xEquipmentView.iSelectedGroup == 0) && (this.xInGameMenu.enCurrentView != InGameMenu.BaseView.Main))
			{
				cTint = Color.White;
			}
			else
			{
				cTint = cGreyed;
			}
			spriteBatch.Draw(InGameMenu.txEquipment_GearBox, new Vector2(363f, 133f) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txEquipment_GearBox.Bounds.Center), fScale, SpriteEffects.None, 0f);
			spriteBatch.Draw(InGameMenu.txEquipment_StyleBox, new Vector2(519f, 133f), default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txEquipment_StyleBox.Bounds.Center), fScale, SpriteEffects.None, 0f);
			// The half-width of the localized title texture places the decorations on either side
			// of the title centered at x=363. For example, a 60-pixel title gives 30, which puts
			// the left decoration at 323 and the right one at 402. Integer division drops the odd
			// pixel of an odd width.
			int iGearTitleHalfWidth = RenderMaster.xLocalizedTextures.txInGameMenu_Equipment_Gear.GetRenderTexture().Width / 2;
			spriteBatch.Draw(InGameMenu.txEquipment_GearBox_LeftDecor, new Vector2((363 - iGearTitleHalfWidth) - 10, 85f) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txEquipment_GearBox_LeftDecor), fScale, SpriteEffects.None, 0f);
			spriteBatch.Draw(InGameMenu.txEquipment_GearBox_RightDecor, new Vector2((363 + iGearTitleHalfWidth) + 9, 85f) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txEquipment_GearBox_RightDecor), fScale, SpriteEffects.None, 0f);
			// The style title's decorations follow the same rule around x=519. Their right-side
			// offset (+8, y 86) differs slightly from the gear pair's (+9, y 85).
			int iStyleTitleHalfWidth = RenderMaster.xLocalizedTextures.txInGameMenu_Equipment_Style.GetRenderTexture().Width / 2;
			spriteBatch.Draw(InGameMenu.txEquipment_StyleBox_LeftDecor, new Vector2((519 - iStyleTitleHalfWidth) - 10, 85f) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txEquipment_StyleBox_LeftDecor), fScale, SpriteEffects.None, 0f);
			spriteBatch.Draw(InGameMenu.txEquipment_StyleBox_RightDecor, new Vector2((519 + iStyleTitleHalfWidth) + 8, 86f) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txEquipment_StyleBox_RightDecor), fScale, SpriteEffects.None, 0f);
			spriteBatch.Draw((Texture2D)RenderMaster.xLocalizedTextures.txInGameMenu_Equipment_Gear, new Vector2(363f, 85f) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txInGameMenu_Equipment_Gear.GetRenderTexture().Bounds.Center), fScale, SpriteEffects.None, 0f);
			spriteBatch.Draw((Texture2D)RenderMaster.xLocalizedTextures.txInGameMenu_Equipment_Style, new Vector2(519f, 85f) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txInGameMenu_Equipment_Style.GetRenderTexture().Bounds.Center), fScale, SpriteEffects.None, 0f);
			// A single Reg7 font is used for every slot caption, and each caption is centered on
			// its point by half of its measured size.
			SpriteFont fFont = FontManager.GetFont(FontManager.FontType.Reg7);
			string sCaption = "";
			// bEnglishCaptions is true when FontManager has a "SmallTitle" category font. In that
			// case every caption below comes from the English text library instead of the
			// localized one.
			bool bEnglishCaptions = FontManager.dsxCategoryFonts.ContainsKey("SmallTitle");
			// sCaption is assigned inside the argument list. C# evaluates arguments left to right,
			// so the MeasureString(sCaption) later in the same call already sees the new caption
			// and centers that text rather than the previous one.
			Program.GetTheGame()._RenderMaster_RenderTextWithOutline(fFont, sCaption = bEnglishCaptions ? this.MiscTextLibrary_GetText_English("Menus", "InGameMenu_LeftInfo_WeaponTitle") : this.MiscTextLibrary_GetText("Menus", "InGameMenu_LeftInfo_WeaponTitle"), new Vector2(283f, 100f), Utility.Vector2_ToInts(fFont.MeasureString(sCaption) / 2f), 1f, cTint * fAlpha, Color.Black * 0.5f * fAlpha, false);
			Program.GetTheGame()._RenderMaster_RenderTextWithOutline(fFont, sCaption = bEnglishCaptions ? this.MiscTextLibrary_GetText_English("Menus", "InGameMenu_LeftInfo_ShieldTitle") : this.MiscTextLibrary_GetText("Menus", "InGameMenu_LeftInfo_ShieldTitle"), new Vector2(336f, 100f), Utility.Vector2_ToInts(fFont.MeasureString(sCaption) / 2f), 1f, cTint * fAlpha, Color.Black * 0.5f * fAlpha, false);
			Program.GetTheGame()._RenderMaster_RenderTextWithOutline(fFont, sCaption = bEnglishCaptions ? this.MiscTextLibrary_GetText_English("Menus", "InGameMenu_LeftInfo_ArmorTitle") : this.MiscTextLibrary_GetText("Menus", "InGameMenu_LeftInfo_ArmorTitle"), new Vector2(387f, 100f), Utility.Vector2_ToInts(fFont.MeasureString(sCaption) / 2f), 1f, cTint * fAlpha, Color.Black * 0.5f * fAlpha, false);
			Program.GetTheGame()._RenderMaster_RenderTextWithOutline(fFont, sCaption = bEnglishCaptions ? this.MiscTextLibrary_GetText_English("Menus", "InGameMenu_LeftInfo_HatTitle") : this.MiscTextLibrary_GetText("Menus", "InGameMenu_LeftInfo_HatTitle"), new Vector2(439f, 100f), Utility.Vector2_ToInts(fFont.MeasureString(sCaption) / 2f), 1f, cTint * fAlpha, Color.Black * 0.5f * fAlpha, false);
			// The accessories caption sits at x=309, halfway between the two accessory cells at
			// 283 and 335, because one label covers both cells. The other lower captions sit over
			// their own cells at y=143.
			Program.GetTheGame()._RenderMaster_RenderTextWithOutline(fFont, sCaption = bEnglishCaptions ? this.MiscTextLibrary_GetText_English("Menus", "InGameMenu_Inventory_CategoryAccessories") : this.MiscTextLibrary_GetText("Menus", "InGameMenu_Inventory_CategoryAccessories"), new Vector2(309f, 143f), Utility.Vector2_ToInts(fFont.MeasureString(sCaption) / 2f), 1f, cTint * fAlpha, Color.Black * 0.5f * fAlpha, false);
			Program.GetTheGame()._RenderMaster_RenderTextWithOutline(fFont, sCaption = bEnglishCaptions ? this.MiscTextLibrary_GetText_English("Menus", "InGameMenu_Inventory_CategoryShoes") : this.MiscTextLibrary_GetText("Menus", "InGameMenu_Inventory_CategoryShoes"), new Vector2(387f, 143f), Utility.Vector2_ToInts(fFont.MeasureString(sCaption) / 2f), 1f, cTint * fAlpha, Color.Black * 0.5f * fAlpha, false);
			Program.GetTheGame()._RenderMaster_RenderTextWithOutline(fFont, sCaption = bEnglishCaptions ? this.MiscTextLibrary_GetText_English("Menus", "InGameMenu_Inventory_CategoryFacegear") : this.MiscTextLibrary_GetText("Menus", "InGameMenu_Inventory_CategoryFacegear"), new Vector2(439f, 143f), Utility.Vector2_ToInts(fFont.MeasureString(sCaption) / 2f), 1f, cTint * fAlpha, Color.Black * 0.5f * fAlpha, false);
			// The style box reuses the weapon, shield, hat and facegear title strings, placed over
			// the style cells at x≈497 and 542.
			Program.GetTheGame()._RenderMaster_RenderTextWithOutline(fFont, sCaption = bEnglishCaptions ? this.MiscTextLibrary_GetText_English("Menus", "InGameMenu_LeftInfo_WeaponTitle") : this.MiscTextLibrary_GetText("Menus", "InGameMenu_LeftInfo_WeaponTitle"), new Vector2(496f, 100f), Utility.Vector2_ToInts(fFont.MeasureString(sCaption) / 2f), 1f, cTint * fAlpha, Color.Black * 0.5f * fAlpha, false);
			Program.GetTheGame()._RenderMaster_RenderTextWithOutline(fFont, sCaption = bEnglishCaptions ? this.MiscTextLibrary_GetText_English("Menus", "InGameMenu_LeftInfo_ShieldTitle") : this.MiscTextLibrary_GetText("Menus", "InGameMenu_LeftInfo_ShieldTitle"), new Vector2(542f, 100f), Utility.Vector2_ToInts(fFont.MeasureString(sCaption) / 2f), 1f, cTint * fAlpha, Color.Black * 0.5f * fAlpha, false);
			Program.GetTheGame()._RenderMaster_RenderTextWithOutline(fFont, sCaption = bEnglishCaptions ? this.MiscTextLibrary_GetText_English("Menus", "InGameMenu_LeftInfo_HatTitle") : this.MiscTextLibrary_GetText("Menus", "InGameMenu_LeftInfo_HatTitle"), new Vector2(497f, 143f), Utility.Vector2_ToInts(fFont.MeasureString(sCaption) / 2f), 1f, cTint * fAlpha, Color.Black * 0.5f * fAlpha, false);
			Program.GetTheGame()._RenderMaster_RenderTextWithOutline(fFont, sCaption = bEnglishCaptions ? this.MiscTextLibrary_GetText_English("Menus", "InGameMenu_Inventory_CategoryFacegear") : this.MiscTextLibrary_GetText("Menus", "InGameMenu_Inventory_CategoryFacegear"), new Vector2(542f, 143f), Utility.Vector2_ToInts(fFont.MeasureString(sCaption) / 2f), 1f, cTint * fAlpha, Color.Black * 0.5f * fAlpha, false);
			// Upper gear row: cell i is drawn at x = 283 + 52·i, y=120, which gives 283, 335, 387
			// and 439 for the weapon, shield, armor and hat cells.
			float fUpperRowX = 283f;
			float fUpperColumnStep = 52f;
			float fUpperRowY = 120f;
			// iSelectedCell stays -1, meaning no highlight, unless group 0 is entered. The cursor
			// then indexes the cells as follows: 0–3 are the upper gear, 4–5 the upper style, 6–9
			// the lower gear and 10–11 the lower style. The detail switch and the popups further
			// down use the same numbering.
			int iSelectedCell = -1;
			if (this.xInGameMenu.xEquipmentView.bInGroup && (this.xInGameMenu.xEquipmentView.iSelectedGroup == 0))
			{
				iSelectedCell = this.xInGameMenu.xEquipmentView.iCursorPosition;
			}
			// Each cell draws its frame first and then its icon or silhouette, so the icon always
			// sits on top of the frame.
			for (int i = 0; i < 4; i++)
			{
				if (iSelectedCell == i)
				{
					spriteBatch.Draw(InGameMenu.txItemFrame_Selected, new Vector2(fUpperRowX + (fUpperColumnStep * i), fUpperRowY) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemFrame_Selected.Bounds.Center), fScale, SpriteEffects.None, 0f);
				}
				else
				{
					spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, new Vector2(fUpperRowX + (fUpperColumnStep * i), fUpperRowY) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0f);
				}
				if (i == 0)
				{
					// The weapon cell shows xBufferWeapon. An empty slot shows a silhouette in the
					// same place at full tint.
					if (this.xLocalPlayer.xEquipment.xBufferWeapon != null)
					{
						spriteBatch.Draw(this.xLocalPlayer.xEquipment.xBufferWeapon.xItemDescription.txDisplayImage, new Vector2(fUpperRowX + (fUpperColumnStep * i), fUpperRowY) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(this.xLocalPlayer.xEquipment.xBufferWeapon.xItemDescription.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);
					}
					else
					{
						spriteBatch.Draw(InGameMenu.txEquipment_Silhouette_Weapon, new Vector2(fUpperRowX + (fUpperColumnStep * i), fUpperRowY) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txEquipment_Silhouette_Weapon.Bounds.Center), fScale, SpriteEffects.None, 0f);
					}
				}
				else if (i == 1)
				{
					if (this.xLocalPlayer.xEquipment.xShield != null)
					{
						spriteBatch.Draw(this.xLocalPlayer.xEquipment.xShield.xItemDescription.txDisplayImage, new Vector2(fUpperRowX + (fUpperColumnStep * i), fUpperRowY) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(this.xLocalPlayer.xEquipment.xShield.xItemDescription.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);
					}
					else
					{
						spriteBatch.Draw(InGameMenu.txEquipment_Silhouette_Shield, new Vector2(fUpperRowX + (fUpperColumnStep * i), fUpperRowY) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txEquipment_Silhouette_Shield.Bounds.Center), fScale, SpriteEffects.None, 0f);
					}
				}
				else if (i == 2)
				{
					if (this.xLocalPlayer.xEquipment.xArmor != null)
					{
						spriteBatch.Draw(this.xLocalPlayer.xEquipment.xArmor.xItemDescription.txDisplayImage, new Vector2(fUpperRowX + (fUpperColumnStep * i), fUpperRowY) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(this.xLocalPlayer.xEquipment.xArmor.xItemDescription.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);
					}
					else
					{
						spriteBatch.Draw(InGameMenu.txEquipment_Silhouette_Armor, new Vector2(fUpperRowX + (fUpperColumnStep * i), fUpperRowY) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txEquipment_Silhouette_Armor.Bounds.Center), fScale, SpriteEffects.None, 0f);
					}
				}
				else if (i == 3)
				{
					// The hat icon is drawn at half strength while bHideHat is set. The silhouette
					// for an empty hat slot ignores that flag.
					float fHatAlpha = 1f;
					if (this.xLocalPlayer.xEquipment.xHat != null)
					{
						if (this.xLocalPlayer.xEquipment.bHideHat)
						{
							fHatAlpha = 0.5f;
						}
						spriteBatch.Draw(this.xLocalPlayer.xEquipment.xHat.xItemDescription.txDisplayImage, new Vector2(fUpperRowX + (fUpperColumnStep * i), fUpperRowY) - v2Offset, default(Rectangle?), ((cTint * fAlpha) * fHatAlpha), 0f, Utility.PointToVector2(this.xLocalPlayer.xEquipment.xHat.xItemDescription.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);
					}
					else
					{
						spriteBatch.Draw(InGameMenu.txEquipment_Silhouette_Headgear, new Vector2(fUpperRowX + (fUpperColumnStep * i), fUpperRowY) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txEquipment_Silhouette_Headgear.Bounds.Center), fScale, SpriteEffects.None, 0f);
					}
				}
			}
			// The two upper style cells are drawn outside the loop at fixed points. Cell 4, weapon
			// style, sits at (497, 120).
			Vector2 v2StylePos = new Vector2(497f, 120f);
			if (iSelectedCell == 4)
			{
				spriteBatch.Draw(InGameMenu.txItemFrame_Selected, v2StylePos - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemFrame_Selected.Bounds.Center), fScale, SpriteEffects.None, 0f);
			}
			else
			{
				spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, v2StylePos - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0f);
			}
			if (this.xLocalPlayer.xEquipment.xWeaponStyle != null)
			{
				float fWeaponStyleAlpha = 1f;
				// The weapon style icon is drawn at half strength when no weapon is equipped or
				// when its weapon category differs from the equipped weapon's category.
				if ((this.xLocalPlayer.xEquipment.xBufferWeapon == null) || (this.xLocalPlayer.xEquipment.xWeaponStyle.enWeaponCategory != this.xLocalPlayer.xEquipment.xBufferWeapon.enWeaponCategory))
				{
					fWeaponStyleAlpha = 0.5f;
				}
				spriteBatch.Draw(this.xLocalPlayer.xEquipment.xWeaponStyle.xItemDescription.txDisplayImage, v2StylePos - v2Offset, default(Rectangle?), ((cTint * fAlpha) * fWeaponStyleAlpha), 0f, Utility.PointToVector2(this.xLocalPlayer.xEquipment.xWeaponStyle.xItemDescription.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);
			}
			else
			{
				spriteBatch.Draw(InGameMenu.txEquipment_Silhouette_Weapon, v2StylePos - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txEquipment_Silhouette_Weapon.Bounds.Center), fScale, SpriteEffects.None, 0f);
			}
			// Cell 5, shield style, sits at (542, 120). Unlike the weapon style cell, its icon is
			// never dimmed.
			v2StylePos = new Vector2(542f, 120f);
			if (iSelectedCell == 5)
			{
				spriteBatch.Draw(InGameMenu.txItemFrame_Selected, v2StylePos - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemFrame_Selected.Bounds.Center), fScale, SpriteEffects.None, 0f);
			}
			else
			{
				spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, v2StylePos - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0f);
			}
			if (this.xLocalPlayer.xEquipment.xShieldStyle != null)
			{
				spriteBatch.Draw(this.xLocalPlayer.xEquipment.xShieldStyle.xItemDescription.txDisplayImage, v2StylePos - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(this.xLocalPlayer.xEquipment.xShieldStyle.xItemDescription.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);
			}
			else
			{
				spriteBatch.Draw(InGameMenu.txEquipment_Silhouette_Shield, v2StylePos - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txEquipment_Silhouette_Shield.Bounds.Center), fScale, SpriteEffects.None, 0f);
			}
			// Lower gear row: cell j (6–9) is drawn at x = 283 + 52·(j−6), y=163, so cell 8,
			// shoes, lands at 387.
			float fLowerRowX = 283f;
			float fLowerColumnStep = 52f;
			float fLowerRowY = 163f;
			for (int j = 6; j < 10; j++)
			{
				if (iSelectedCell == j)
				{
					spriteBatch.Draw(InGameMenu.txItemFrame_Selected, new Vector2(fLowerRowX + (fLowerColumnStep * (j - 6)), fLowerRowY) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemFrame_Selected.Bounds.Center), fScale, SpriteEffects.None, 0f);
				}
				else
				{
					spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, new Vector2(fLowerRowX + (fLowerColumnStep * (j - 6)), fLowerRowY) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0f);
				}
				if (j == 6)
				{
					if (this.xLocalPlayer.xEquipment.xAccessoryA != null)
					{
						spriteBatch.Draw(this.xLocalPlayer.xEquipment.xAccessoryA.xItemDescription.txDisplayImage, new Vector2(fLowerRowX + (fLowerColumnStep * (j - 6)), fLowerRowY) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(this.xLocalPlayer.xEquipment.xAccessoryA.xItemDescription.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);
					}
					else
					{
						spriteBatch.Draw(InGameMenu.txEquipment_Silhouette_Accessory, new Vector2(fLowerRowX + (fLowerColumnStep * (j - 6)), fLowerRowY) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txEquipment_Silhouette_Accessory.Bounds.Center), fScale, SpriteEffects.None, 0f);
					}
				}
				else if (j == 7)
				{
					if (this.xLocalPlayer.xEquipment.xAccessoryB != null)
					{
						spriteBatch.Draw(this.xLocalPlayer.xEquipment.xAccessoryB.xItemDescription.txDisplayImage, new Vector2(fLowerRowX + (fLowerColumnStep * (j - 6)), fLowerRowY) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(this.xLocalPlayer.xEquipment.xAccessoryB.xItemDescription.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);
					}
					else
					{
						spriteBatch.Draw(InGameMenu.txEquipment_Silhouette_Accessory, new Vector2(fLowerRowX + (fLowerColumnStep * (j - 6)), fLowerRowY) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txEquipment_Silhouette_Accessory.Bounds.Center), fScale, SpriteEffects.None, 0f);
					}
				}
				else if (j == 8)
				{
					if (this.xLocalPlayer.xEquipment.xShoes != null)
					{
						spriteBatch.Draw(this.xLocalPlayer.xEquipment.xShoes.xItemDescription.txDisplayImage, new Vector2(fLowerRowX + (fLowerColumnStep * (j - 6)), fLowerRowY) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(this.xLocalPlayer.xEquipment.xShoes.xItemDescription.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);
					}
					else
					{
						spriteBatch.Draw(InGameMenu.txEquipment_Silhouette_Shoes, new Vector2(fLowerRowX + (fLowerColumnStep * (j - 6)), fLowerRowY) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txEquipment_Silhouette_Shoes.Bounds.Center), fScale, SpriteEffects.None, 0f);
					}
				}
				else if (j == 9)
				{
					// Facegear dimming depends on the hat. If the equipped hat is double-slot, the
					// facegear icon follows bHideHat. Otherwise it follows bHideFacegear. The
					// popup for cell 9 below picks Show or Hide by the same rule.
					float fFacegearAlpha = 1f;
					if (this.xLocalPlayer.xEquipment.xFacegear != null)
					{
						if ((this.xLocalPlayer.xEquipment.xHat != null) && this.xLocalPlayer.xEquipment.xHat.bDoubleSlot)
						{
							if (this.xLocalPlayer.xEquipment.bHideHat)
							{
								fFacegearAlpha = 0.5f;
							}
						}
						else if (this.xLocalPlayer.xEquipment.bHideFacegear)
						{
							fFacegearAlpha = 0.5f;
						}
						spriteBatch.Draw(this.xLocalPlayer.xEquipment.xFacegear.xItemDescription.txDisplayImage, new Vector2(fLowerRowX + (fLowerColumnStep * (j - 6)), fLowerRowY) - v2Offset, default(Rectangle?), ((cTint * fAlpha) * fFacegearAlpha), 0f, Utility.PointToVector2(this.xLocalPlayer.xEquipment.xFacegear.xItemDescription.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);
					}
					else
					{
						spriteBatch.Draw(InGameMenu.txEquipment_Silhouette_Facegear, new Vector2(fLowerRowX + (fLowerColumnStep * (j - 6)), fLowerRowY) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txEquipment_Silhouette_Facegear.Bounds.Center), fScale, SpriteEffects.None, 0f);
					}
				}
			}
			// Cell 10, hat style, sits at (497, 163) and is dimmed by bHideHat, the same flag that
			// dims the hat itself.
			v2StylePos = new Vector2(497f, 163f);
			if (iSelectedCell == 10)
			{
				spriteBatch.Draw(InGameMenu.txItemFrame_Selected, v2StylePos - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemFrame_Selected.Bounds.Center), fScale, SpriteEffects.None, 0f);
			}
			else
			{
				spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, v2StylePos - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0f);
			}
			if (this.xLocalPlayer.xEquipment.xHatStyle != null)
			{
				float fStyleAlpha = 1f;
				if (this.xLocalPlayer.xEquipment.bHideHat)
				{
					fStyleAlpha = 0.5f;
				}
				spriteBatch.Draw(this.xLocalPlayer.xEquipment.xHatStyle.xItemDescription.txDisplayImage, v2StylePos - v2Offset, default(Rectangle?), ((cTint * fAlpha) * fStyleAlpha), 0f, Utility.PointToVector2(this.xLocalPlayer.xEquipment.xHatStyle.xItemDescription.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);
			}
			else
			{
				spriteBatch.Draw(InGameMenu.txEquipment_Silhouette_Headgear, v2StylePos - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txEquipment_Silhouette_Headgear.Bounds.Center), fScale, SpriteEffects.None, 0f);
			}
			// Cell 11, facegear style, sits at (542, 163) and is dimmed by bHideFacegear.
			v2StylePos = new Vector2(542f, 163f);
			if (iSelectedCell == 11)
			{
				spriteBatch.Draw(InGameMenu.txItemFrame_Selected, v2StylePos - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemFrame_Selected.Bounds.Center), fScale, SpriteEffects.None, 0f);
			}
			else
			{
				spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, v2StylePos - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0f);
			}
			if (this.xLocalPlayer.xEquipment.xFacegearStyle != null)
			{
				float fStyleAlpha = 1f;
				if (this.xLocalPlayer.xEquipment.bHideFacegear)
				{
					fStyleAlpha = 0.5f;
				}
				spriteBatch.Draw(this.xLocalPlayer.xEquipment.xFacegearStyle.xItemDescription.txDisplayImage, v2StylePos - v2Offset, default(Rectangle?), ((cTint * fAlpha) * fStyleAlpha), 0f, Utility.PointToVector2(this.xLocalPlayer.xEquipment.xFacegearStyle.xItemDescription.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);
			}
			else
			{
				spriteBatch.Draw(InGameMenu.txEquipment_Silhouette_Facegear, v2StylePos - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txEquipment_Silhouette_Facegear.Bounds.Center), fScale, SpriteEffects.None, 0f);
			}
			// Below this point, cTint tracks whether the quick slot group (group 1) is focused,
			// separately from the gear group above.
			if ((this.xInGameMenu.xEquipmentView.iSelectedGroup == 1) && (this.xInGameMenu.enCurrentView != InGameMenu.BaseView.Main))
			{
				cTint = Color.White;
			}
			else
			{
				cTint = cGreyed;
			}

			// The quick-slot box is centered at (416, 231) and its localized title at (416, 191).
			// Both use the group-1 tint just chosen.
			spriteBatch.Draw(InGameMenu.txEquipment_QuickslotBox, new Vector2(416f, 231f), default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txEquipment_QuickslotBox.Bounds.Center), fScale, SpriteEffects.None, 0f);
			spriteBatch.Draw((Texture2D)RenderMaster.xLocalizedTextures.txInGameMenu_Equipment_Quickslots, new Vector2(416f, 191f) - v2Offset, default(Rectangle?), cTint * fAlpha, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txInGameMenu_Equipment_Quickslots.GetRenderTexture().Bounds.Center), fScale, SpriteEffects.None, 0f);
			// The quick-slot layout depends on the game input's control mode. Keyboard gets a 2×5
			// grid, and Gamepad360 gets three four-cell diamonds. Any other mode draws no
			// quick-slot cells at all, only the box and the title.
			if (this.xInput_Game.enControlMode == LocalInputHelper.ControlMode.Keyboard)
			{
				// dixSlotsByCell maps a grid cell to the quick slot shown there. In keyboard mode
				// slot n goes to cell n−1, and slots whose type is Null are left out so that their
				// cells render an empty QuickSlot instead.
				Dictionary<int, Equipment.QuickSlot> dixSlotsByCell = new Dictionary<int, Equipment.QuickSlot>();
				List<string> lsKeyLabels = new List<string>();
				// The key label for cell k comes from Spell(k+1). This list must keep all ten
				// entries, because lsKeyLabels[k] is indexed for every cell.
				lsKeyLabels.Add(Program.GetTheGame().xInput_Game.Spell01.ToString());
				lsKeyLabels.Add(Program.GetTheGame().xInput_Game.Spell02.ToString());
				lsKeyLabels.Add(Program.GetTheGame().xInput_Game.Spell03.ToString());
				lsKeyLabels.Add(Program.GetTheGame().xInput_Game.Spell04.ToString());
				lsKeyLabels.Add(Program.GetTheGame().xInput_Game.Spell05.ToString());
				lsKeyLabels.Add(Program.GetTheGame().xInput_Game.Spell06.ToString());
				lsKeyLabels.Add(Program.GetTheGame().xInput_Game.Spell07.ToString());
				lsKeyLabels.Add(Program.GetTheGame().xInput_Game.Spell08.ToString());
				lsKeyLabels.Add(Program.GetTheGame().xInput_Game.Spell09.ToString());
				lsKeyLabels.Add(Program.GetTheGame().xInput_Game.Spell10.ToString());
				if (this.xLocalPlayer.xEquipment.xQuickSlot1.enType != Equipment.QuickSlot.Type.Null)
				{
					dixSlotsByCell.Add(0, this.xLocalPlayer.xEquipment.xQuickSlot1);
				}
				if (this.xLocalPlayer.xEquipment.xQuickSlot2.enType != Equipment.QuickSlot.Type.Null)
				{
					dixSlotsByCell.Add(1, this.xLocalPlayer.xEquipment.xQuickSlot2);
				}
				if (this.xLocalPlayer.xEquipment.xQuickSlot3.enType != Equipment.QuickSlot.Type.Null)
				{
					dixSlotsByCell.Add(2, this.xLocalPlayer.xEquipment.xQuickSlot3);
				}
				if (this.xLocalPlayer.xEquipment.xQuickSlot4.enType != Equipment.QuickSlot.Type.Null)
				{
					dixSlotsByCell.Add(3, this.xLocalPlayer.xEquipment.xQuickSlot4);
				}
				if (this.xLocalPlayer.xEquipment.xQuickSlot5.enType != Equipment.QuickSlot.Type.Null)
				{
					dixSlotsByCell.Add(4, this.xLocalPlayer.xEquipment.xQuickSlot5);
				}
				if (this.xLocalPlayer.xEquipment.xQuickSlot6.enType != Equipment.QuickSlot.Type.Null)
				{
					dixSlotsByCell.Add(5, this.xLocalPlayer.xEquipment.xQuickSlot6);
				}
				if (this.xLocalPlayer.xEquipment.xQuickSlot7.enType != Equipment.QuickSlot.Type.Null)
				{
					dixSlotsByCell.Add(6, this.xLocalPlayer.xEquipment.xQuickSlot7);
				}
				if (this.xLocalPlayer.xEquipment.xQuickSlot8.enType != Equipment.QuickSlot.Type.Null)
				{
					dixSlotsByCell.Add(7, this.xLocalPlayer.xEquipment.xQuickSlot8);
				}
				if (this.xLocalPlayer.xEquipment.xQuickSlot9.enType != Equipment.QuickSlot.Type.Null)
				{
					dixSlotsByCell.Add(8, this.xLocalPlayer.xEquipment.xQuickSlot9);
				}
				if (this.xLocalPlayer.xEquipment.xQuickSlot10.enType != Equipment.QuickSlot.Type.Null)
				{
					dixSlotsByCell.Add(9, this.xLocalPlayer.xEquipment.xQuickSlot10);
				}
				// iSelectedCell is reused for the quick-slot grid. It is set from the cursor only
				// when group 1 is entered, so a cursor left in the gear group highlights nothing
				// here.
				iSelectedCell = -1;
				if (this.xInGameMenu.xEquipmentView.bInGroup && (this.xInGameMenu.xEquipmentView.iSelectedGroup == 1))
				{
					iSelectedCell = this.xInGameMenu.xEquipmentView.iCursorPosition;
				}
				// Cell k is placed at column k%5 and row k/5, at (306 + 48·column, 200 + 34·row).
				// 0x30 is 48 and 0x22 is 34. For example, k=7 gives column 2 and row 1, which puts
				// the cell at (402, 234).
				for (int k = 0; k < 10; k++)
				{
					int iColumn = k % 5;
					int iRow = k / 5;
					Vector2 v2CellPos = new Vector2(306 + (0x30 * iColumn), 200 + (0x22 * iRow));
					if (iSelectedCell != k)
					{
						// The unselected frame is drawn with a zero origin. The selected frame
						// uses origin (1, 1), which places it one pixel up and to the left of the
						// same point.
						spriteBatch.Draw(InGameMenu.txSkillFrame_NotSelected, v2CellPos, default(Rectangle?), cTint, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
					}
					else
					{
						spriteBatch.Draw(InGameMenu.txSkillFrame_Selected, v2CellPos, default(Rectangle?), cTint, 0f, new Vector2(1f, 1f), 1f, SpriteEffects.None, 0f);
					}
					// The ghost cursor marks a second cell with the selected frame at half tint. A
					// negative value draws none, and it can coincide with the real cursor.
					if ((this.xInGameMenu.xEquipmentView.iGhostCursorPosition >= 0) && (this.xInGameMenu.xEquipmentView.iGhostCursorPosition == k))
					{
						spriteBatch.Draw(InGameMenu.txSkillFrame_Selected, v2CellPos, default(Rectangle?), cTint * 0.5f, 0f, new Vector2(1f, 1f), 1f, SpriteEffects.None, 0f);
					}
					// Every cell gets a pass with a final argument of 0, using a fresh empty
					// QuickSlot where nothing is assigned. Only assigned cells get the second pass
					// with 1. Both passes are drawn 15 pixels right and down from the cell's
					// corner.
					if (dixSlotsByCell.ContainsKey(k))
					{
						this.IngameMenuRender_QuickSlot(spriteBatch, v2CellPos + new Vector2(15f, 15f), dixSlotsByCell[k], this.xLocalPlayer, cTint, 0);
					}
					else
					{
						this.IngameMenuRender_QuickSlot(spriteBatch, v2CellPos + new Vector2(15f, 15f), new Equipment.QuickSlot(), this.xLocalPlayer, cTint, 0);
					}
					if (dixSlotsByCell.ContainsKey(k))
					{
						this.IngameMenuRender_QuickSlot(spriteBatch, v2CellPos + new Vector2(15f, 15f), dixSlotsByCell[k], this.xLocalPlayer, cTint, 1);
					}
					string sKeyText = lsKeyLabels[k];
					Vector2 v2KeyTextPos = v2CellPos + new Vector2(5f, 26f);
					// The keycap width is the text width plus 8, for 4-pixel end caps on each
					// side. The middle strip is stretched to iKeycapWidth-8 only when the text is not empty.
					// For example, a 10-pixel label gives iKeycapWidth=18, with a 10-pixel middle strip.
					int iKeycapWidth = ((int) HudRenderComponent.fontHPMP.MeasureString(sKeyText).X) + 8;
					// The keycap is centered on the label's x by subtracting half its width, using
					// integer division, and is raised 6 pixels. For an 18-pixel keycap the left
					// edge goes 9 pixels left of the label point, and the result is then snapped
					// to whole pixels.
					Vector2 v2KeycapPos = Utility.Vector2_ToInts(v2KeyTextPos + new Vector2(-iKeycapWidth / 2, -6f));
					spriteBatch.Draw(HudRenderComponent.txKeybindLeft, v2KeycapPos, default(Rectangle?), cTint, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
					if (iKeycapWidth > 8)
					{
						spriteBatch.Draw(HudRenderComponent.txKeybindMid, v2KeycapPos + new Vector2(4f, 0f), new Rectangle?(new Rectangle(0, 0, iKeycapWidth - 8, 11)), cTint, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
					}
					// The right cap starts 4 pixels before the keycap's end, so the left cap, the
					// stretched middle and the right cap butt together over exactly iKeycapWidth
					// pixels.
					spriteBatch.Draw(HudRenderComponent.txKeybindRight, v2KeycapPos + new Vector2(iKeycapWidth - 4, 0f), default(Rectangle?), cTint, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
					// The key text is drawn last, over the keycap, centered on v2KeyTextPos by
					// half its measured size.
					Program.GetTheGame()._RenderMaster_RenderTextWithOutline(HudRenderComponent.fontHPMP, sKeyText, v2KeyTextPos, Utility.Vector2_ToInts(HudRenderComponent.fontHPMP.MeasureString(sKeyText) / 2f), 1f, cTint, Color.Black * 0.5f, false);
				}
			}
			else if (this.xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360)
			{
				// The gamepad layout has 12 cells in three diamonds of four. The labels repeat X,
				// A, Y, B, matching iCell%4 (0 X, 1 A, 2 Y, 3 B), so lsKeyLabels[iCell] names the
				// face button for each diamond position.
				Dictionary<int, Equipment.QuickSlot> dixSlotsByCell = new Dictionary<int, Equipment.QuickSlot>();
				List<string> lsKeyLabels = new List<string>();
				lsKeyLabels.Add("X");
				lsKeyLabels.Add("A");
				lsKeyLabels.Add("Y");
				lsKeyLabels.Add("B");
				lsKeyLabels.Add("X");
				lsKeyLabels.Add("A");
				lsKeyLabels.Add("Y");
				lsKeyLabels.Add("B");
				lsKeyLabels.Add("X");
				lsKeyLabels.Add("A");
				lsKeyLabels.Add("Y");
				lsKeyLabels.Add("B");
				// The attack and shield buttons each pick a cell in the first diamond: A gives 1,
				// Y gives 2, B gives 3, and X or any other button gives 0. For example, Attack on
				// Y puts the weapon icon in cell 2, the top of the first diamond.
				int iAttackCell = 0;
				int iShieldCell = 0;
				if (this.xInput_Game.Attack.Button == Buttons.A)
				{
					iAttackCell = 1;
				}
				else if (this.xInput_Game.Attack.Button == Buttons.Y)
				{
					iAttackCell = 2;
				}
				else if (this.xInput_Game.Attack.Button == Buttons.B)
				{
					iAttackCell = 3;
				}
				if (this.xInput_Game.Shield.Button == Buttons.A)
				{
					iShieldCell = 1;
				}
				else if (this.xInput_Game.Shield.Button == Buttons.Y)
				{
					iShieldCell = 2;
				}
				else if (this.xInput_Game.Shield.Button == Buttons.B)
				{
					iShieldCell = 3;
				}
				// Quick slots 1 and 2 are placed in the first diamond by their Spell01 and Spell02
				// buttons, using the same mapping. Dictionary.Add throws when a key is already
				// present, so both resolving to the same cell would raise an ArgumentException
				// here.
				if (this.xLocalPlayer.xEquipment.xQuickSlot1.enType != Equipment.QuickSlot.Type.Null)
				{
					int iSpell01Cell = 0;
					if (this.xInput_Game.Spell01.Button == Buttons.A)
					{
						iSpell01Cell = 1;
					}
					else if (this.xInput_Game.Spell01.Button == Buttons.Y)
					{
						iSpell01Cell = 2;
					}
					else if (this.xInput_Game.Spell01.Button == Buttons.B)
					{
						iSpell01Cell = 3;
					}
					dixSlotsByCell.Add(iSpell01Cell, this.xLocalPlayer.xEquipment.xQuickSlot1);
				}
				if (this.xLocalPlayer.xEquipment.xQuickSlot2.enType != Equipment.QuickSlot.Type.Null)
				{
					int iSpell02Cell = 0;
					if (this.xInput_Game.Spell02.Button == Buttons.A)
					{
						iSpell02Cell = 1;
					}
					else if (this.xInput_Game.Spell02.Button == Buttons.Y)
					{
						iSpell02Cell = 2;
					}
					else if (this.xInput_Game.Spell02.Button == Buttons.B)
					{
						iSpell02Cell = 3;
					}
					dixSlotsByCell.Add(iSpell02Cell, this.xLocalPlayer.xEquipment.xQuickSlot2);
				}
				// Quick slots 3 through 10 have fixed cells: slot n goes to cell n+1, filling the
				// second and third diamonds (cells 4–11).
				if (this.xLocalPlayer.xEquipment.xQuickSlot3.enType != Equipment.QuickSlot.Type.Null)
				{
					dixSlotsByCell.Add(4, this.xLocalPlayer.xEquipment.xQuickSlot3);
				}
				if (this.xLocalPlayer.xEquipment.xQuickSlot4.enType != Equipment.QuickSlot.Type.Null)
				{
					dixSlotsByCell.Add(5, this.xLocalPlayer.xEquipment.xQuickSlot4);
				}
				if (this.xLocalPlayer.xEquipment.xQuickSlot5.enType != Equipment.QuickSlot.Type.Null)
				{
					dixSlotsByCell.Add(6, this.xLocalPlayer.xEquipment.xQuickSlot5);
				}
				if (this.xLocalPlayer.xEquipment.xQuickSlot6.enType != Equipment.QuickSlot.Type.Null)
				{
					dixSlotsByCell.Add(7, this.xLocalPlayer.xEquipment.xQuickSlot6);
				}
				if (this.xLocalPlayer.xEquipment.xQuickSlot7.enType != Equipment.QuickSlot.Type.Null)
				{
					dixSlotsByCell.Add(8, this.xLocalPlayer.xEquipment.xQuickSlot7);
				}
				if (this.xLocalPlayer.xEquipment.xQuickSlot8.enType != Equipment.QuickSlot.Type.Null)
				{
					dixSlotsByCell.Add(9, this.xLocalPlayer.xEquipment.xQuickSlot8);
				}
				if (this.xLocalPlayer.xEquipment.xQuickSlot9.enType != Equipment.QuickSlot.Type.Null)
				{
					dixSlotsByCell.Add(10, this.xLocalPlayer.xEquipment.xQuickSlot9);
				}
				if (this.xLocalPlayer.xEquipment.xQuickSlot10.enType != Equipment.QuickSlot.Type.Null)
				{
					dixSlotsByCell.Add(11, this.xLocalPlayer.xEquipment.xQuickSlot10);
				}
				iSelectedCell = -1;
				if (this.xInGameMenu.xEquipmentView.bInGroup && (this.xInGameMenu.xEquipmentView.iSelectedGroup == 1))
				{
					iSelectedCell = this.xInGameMenu.xEquipmentView.iCursorPosition;
				}
				// The trigger and default button help images are drawn at fixed points under the
				// diamonds. The trigger images sit under the second and third clusters.
				spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_Xbox_LT, new Vector2(384f, 251f), default(Rectangle?), cTint, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
				spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_Xbox_RT, new Vector2(468f, 251f), default(Rectangle?), cTint, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
				spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_Xbox_Default, new Vector2(286f, 251f), default(Rectangle?), cTint, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
				// Cells are placed in a diamond by iCell%4, and cluster iCell/4 is shifted right by 0
				// (cells 0-3), 83 (4-7) or 166 (8-11). All three loops below repeat this mapping
				// and must stay in step with each other.
				for (int iCell = 0; iCell < 12; iCell++)
				{
					Vector2 v2CellPos = Vector2.Zero;
					int iClusterPos = iCell % 4;
					// The diamond positions are: 0 on the left (299, 218), 1 at the bottom (321,
					// 239), 2 at the top (321, 197) and 3 on the right (343, 218). For example,
					// iCell 6 has position 2 in cluster 1, so it lands at (404, 197).
					if (iClusterPos == 0)
					{
						v2CellPos = new Vector2(299f, 218f);
					}
					else if (iClusterPos == 1)
					{
						v2CellPos = new Vector2(321f, 239f);
					}
					else if (iClusterPos == 2)
					{
						v2CellPos = new Vector2(321f, 197f);
					}
					else if (iClusterPos == 3)
					{
						v2CellPos = new Vector2(343f, 218f);
					}
					if ((iCell > 3) && (iCell < 8))
					{
						v2CellPos.X += 83f;
					}
					else if (iCell >= 8)
					{
						v2CellPos.X += 166f;
					}
					// The first loop draws only frames and ghost frames for all twelve cells, so
					// every icon drawn by the later loops sits above every frame.
					if (iSelectedCell != iCell)
					{
						spriteBatch.Draw(InGameMenu.txSkillFrame_NotSelected, v2CellPos, default(Rectangle?), cTint, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
					}
					else
					{
						spriteBatch.Draw(InGameMenu.txSkillFrame_Selected, v2CellPos, default(Rectangle?), cTint, 0f, new Vector2(1f, 1f), 1f, SpriteEffects.None, 0f);
					}
					if ((this.xInGameMenu.xEquipmentView.iGhostCursorPosition >= 0) && (this.xInGameMenu.xEquipmentView.iGhostCursorPosition == iCell))
					{
						spriteBatch.Draw(InGameMenu.txSkillFrame_Selected, v2CellPos, default(Rectangle?), cTint * 0.5f, 0f, new Vector2(1f, 1f), 1f, SpriteEffects.None, 0f);
					}
				}
				// The second loop draws icons and keycaps. The attack and shield cells are checked
				// first, so a quick slot that shares their cell gets no pass-0 draw, although the
				// third loop still draws its pass-1 layer.
				for (int iCell = 0; iCell < 12; iCell++)
				{
					Vector2 v2CellPos = Vector2.Zero;
					int iClusterPos = iCell % 4;
					if (iClusterPos == 0)
					{
						v2CellPos = new Vector2(299f, 218f);
					}
					else if (iClusterPos == 1)
					{
						v2CellPos = new Vector2(321f, 239f);
					}
					else if (iClusterPos == 2)
					{
						v2CellPos = new Vector2(321f, 197f);
					}
					else if (iClusterPos == 3)
					{
						v2CellPos = new Vector2(343f, 218f);
					}
					if ((iCell > 3) && (iCell < 8))
					{
						v2CellPos.X += 83f;
					}
					else if (iCell >= 8)
					{
						v2CellPos.X += 166f;
					}
					// bGearIconsLit keeps the weapon and shield icons at full strength while both
					// the cursor and the ghost cursor are at 3 or below (the first diamond, or
					// −1), or while group 0 has focus. Otherwise they drop to half. The value does
					// not depend on iCell.
					bool bGearIconsLit = ((this.xInGameMenu.xEquipmentView.iCursorPosition <= 3) && (this.xInGameMenu.xEquipmentView.iGhostCursorPosition <= 3)) || (this.xInGameMenu.xEquipmentView.iSelectedGroup == 0);
					if (iCell == iAttackCell)
					{
						// An attack cell with no buffered weapon draws nothing, not even an empty
						// quick slot, and the same applies to the shield cell below.
						float fWeaponAlpha = !bGearIconsLit ? 0.5f : 1f;
						if (this.xLocalPlayer.xEquipment.xBufferWeapon != null)
						{
							spriteBatch.Draw(this.xLocalPlayer.xEquipment.xBufferWeapon.xItemDescription.txDisplayImage, v2CellPos + new Vector2(15f, 15f), default(Rectangle?), cTint * fWeaponAlpha, 0f, Utility.PointToVector2(this.xLocalPlayer.xEquipment.xBufferWeapon.xItemDescription.txDisplayImage), 1f, SpriteEffects.None, 0f);
						}
					}
					else if (iCell == iShieldCell)
					{
						float fShieldAlpha = !bGearIconsLit ? 0.5f : 1f;
						if (this.xLocalPlayer.xEquipment.xShield != null)
						{
							spriteBatch.Draw(this.xLocalPlayer.xEquipment.xShield.xItemDescription.txDisplayImage, v2CellPos + new Vector2(15f, 15f), default(Rectangle?), cTint * fShieldAlpha, 0f, Utility.PointToVector2(this.xLocalPlayer.xEquipment.xShield.xItemDescription.txDisplayImage), 1f, SpriteEffects.None, 0f);
						}
					}
					else if (dixSlotsByCell.ContainsKey(iCell))
					{
						this.IngameMenuRender_QuickSlot(spriteBatch, v2CellPos + new Vector2(15f, 15f), dixSlotsByCell[iCell], this.xLocalPlayer, cTint, 0);
					}
					else
					{
						this.IngameMenuRender_QuickSlot(spriteBatch, v2CellPos + new Vector2(15f, 15f), new Equipment.QuickSlot(), this.xLocalPlayer, cTint, 0);
					}
					string sKeyText = lsKeyLabels[iCell];
					Vector2 v2KeyTextPos = v2CellPos + new Vector2(5f, 26f);
					int iKeycapWidth = ((int) HudRenderComponent.fontHPMP.MeasureString(sKeyText).X) + 8;
					Vector2 v2KeycapPos = Utility.Vector2_ToInts(v2KeyTextPos + new Vector2(-iKeycapWidth / 2, -6f));
					spriteBatch.Draw(HudRenderComponent.txKeybindLeft, v2KeycapPos, default(Rectangle?), cTint, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
					if (iKeycapWidth > 8)
					{
						spriteBatch.Draw(HudRenderComponent.txKeybindMid, v2KeycapPos + new Vector2(4f, 0f), new Rectangle?(new Rectangle(0, 0, iKeycapWidth - 8, 11)), cTint, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
					}
					spriteBatch.Draw(HudRenderComponent.txKeybindRight, v2KeycapPos + new Vector2(iKeycapWidth - 4, 0f), default(Rectangle?), cTint, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
					Program.GetTheGame()._RenderMaster_RenderTextWithOutline(HudRenderComponent.fontHPMP, sKeyText, v2KeyTextPos, Utility.Vector2_ToInts(HudRenderComponent.fontHPMP.MeasureString(sKeyText) / 2f), 1f, cTint, Color.Black * 0.5f, false);
				}
				// The third loop runs after every keycap is drawn. Pass-1 content for assigned
				// cells therefore layers over the keycaps and frames of all cells.
				for (int iCell = 0; iCell < 12; iCell++)
				{
					Vector2 v2CellPos = Vector2.Zero;
					int iClusterPos = iCell % 4;
					if (iClusterPos == 0)
					{
						v2CellPos = new Vector2(299f, 218f);
					}
					else if (iClusterPos == 1)
					{
						v2CellPos = new Vector2(321f, 239f);
					}
					else if (iClusterPos == 2)
					{
						v2CellPos = new Vector2(321f, 197f);
					}
					else if (iClusterPos == 3)
					{
						v2CellPos = new Vector2(343f, 218f);
					}
					if ((iCell > 3) && (iCell < 8))
					{
						v2CellPos.X += 83f;
					}
					else if (iCell >= 8)
					{
						v2CellPos.X += 166f;
					}
					if (dixSlotsByCell.ContainsKey(iCell))
					{
						this.IngameMenuRender_QuickSlot(spriteBatch, v2CellPos + new Vector2(15f, 15f), dixSlotsByCell[iCell], this.xLocalPlayer, cTint, 1);
					}
				}
			}
			// From here on, cTint tracks only whether any group is entered. It tints the detail
			// panels below.
			if (this.xInGameMenu.xEquipmentView.bInGroup)
			{
				cTint = Color.White;
			}
			else
			{
				cTint = cGreyed;
			}
			// sInfoTextID starts empty. In this method it is copied into sLeftInfoTextID only
			// inside the group-0 branch.
			string sInfoTextID = "";
			// Each gear slot sets the left panel's title and text IDs. Indices with no case leave
			// xEquipInfo null, so no item details are drawn.
			if ((this.xInGameMenu.xEquipmentView.iSelectedGroup == 0) && this.xInGameMenu.xEquipmentView.bInGroup)
			{
				EquipmentInfo xEquipInfo = null;
				// Each cursor index picks the equipped item and the left-panel IDs. The two
				// accessory cells share one pair of IDs, and shoes and facegear take their titles
				// from the inventory category keys. Case order does not matter, so cell 10 listed
				// before 6 has no effect.
				switch (this.xInGameMenu.xEquipmentView.iCursorPosition)
				{
					case 0:
						xEquipInfo = this.xLocalPlayer.xEquipment.xBufferWeapon;
						this.xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_WeaponTitle";
						sInfoTextID = "InGameMenu_LeftInfo_WeaponInfo";
						break;

					case 1:
						xEquipInfo = this.xLocalPlayer.xEquipment.xShield;
						this.xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_ShieldTitle";
						sInfoTextID = "InGameMenu_LeftInfo_ShieldInfo";
						break;

					case 2:
						xEquipInfo = this.xLocalPlayer.xEquipment.xArmor;
						this.xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_ArmorTitle";
						sInfoTextID = "InGameMenu_LeftInfo_ArmorInfo";
						break;

					case 3:
						xEquipInfo = this.xLocalPlayer.xEquipment.xHat;
						this.xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_HatTitle";
						sInfoTextID = "InGameMenu_LeftInfo_HatInfo";
						break;

					case 4:
						xEquipInfo = this.xLocalPlayer.xEquipment.xWeaponStyle;
						this.xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_WeaponStyleTitle";
						sInfoTextID = "InGameMenu_LeftInfo_WeaponStyleInfo";
						break;

					case 5:
						xEquipInfo = this.xLocalPlayer.xEquipment.xShieldStyle;
						this.xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_ShieldStyleTitle";
						sInfoTextID = "InGameMenu_LeftInfo_ShieldStyleInfo";
						break;

					case 10:
						xEquipInfo = this.xLocalPlayer.xEquipment.xHatStyle;
						this.xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_HatStyleTitle";
						sInfoTextID = "InGameMenu_LeftInfo_HatStyleInfo";
						break;

					case 6:
						xEquipInfo = this.xLocalPlayer.xEquipment.xAccessoryA;
						this.xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_AccessoryTitle";
						sInfoTextID = "InGameMenu_LeftInfo_AccessoryInfo";
						break;

					case 7:
						xEquipInfo = this.xLocalPlayer.xEquipment.xAccessoryB;
						this.xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_AccessoryTitle";
						sInfoTextID = "InGameMenu_LeftInfo_AccessoryInfo";
						break;

					case 8:
						xEquipInfo = this.xLocalPlayer.xEquipment.xShoes;
						this.xInGameMenu.sLeftInfoTitleID = "InGameMenu_Inventory_CategoryShoes";
						sInfoTextID = "InGameMenu_LeftInfo_ShoesInfo";
						break;

					case 9:
						xEquipInfo = this.xLocalPlayer.xEquipment.xFacegear;
						this.xInGameMenu.sLeftInfoTitleID = "InGameMenu_Inventory_CategoryFacegear";
						sInfoTextID = "InGameMenu_LeftInfo_FacegearInfo";
						break;

					case 11:
						xEquipInfo = this.xLocalPlayer.xEquipment.xFacegearStyle;
						this.xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_FacegearStyleTitle";
						sInfoTextID = "InGameMenu_LeftInfo_FacegearStyleInfo";
						break;
				}
				// When a preview pair exists, the equip preview is drawn at (132, 204) and both
				// left-info IDs are blanked. Item details below are still drawn for the slot.
				if (this.xInGameMenu.xPreviewPair != null)
				{
					this._InGameMenu_RenderEquipPreview(fScale, fAlpha, new Vector2(132f, 204f), false);
					this.xInGameMenu.sLeftInfoTitleID = "";
					sInfoTextID = "";
				}
				this.xInGameMenu.sLeftInfoTextID = sInfoTextID;
				// Details are drawn only for a real item, meaning a non-null entry whose type is
				// not Null, so empty slots leave the detail panel blank.
				if ((xEquipInfo != null) && (xEquipInfo.enItemType != ItemCodex.ItemTypes.Null))
				{
					this._InGameMenu_RenderItemDetails(fScale, fAlpha, cTint, xEquipInfo.enItemType, true, false);
				}
			}
			else if ((this.xInGameMenu.xEquipmentView.iSelectedGroup == 1) && this.xInGameMenu.xEquipmentView.bInGroup)
			{
				this.xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_SkillSetsTitle";
				sInfoTextID = "InGameMenu_LeftInfo_QuickslotInfo";
				// The cursor is converted by _InGameMenu_Equipment_GetAdjustedQuickslotSelection.
				// A result of −1 shows the buffered weapon's details, −2 shows the shield's, and
				// any other value is passed plus one to GetQuickSlotByNumber.
				int iQuickSlot = this._InGameMenu_Equipment_GetAdjustedQuickslotSelection(this.xInGameMenu.xEquipmentView.iCursorPosition);
				if (iQuickSlot == -1)
				{
					if (this.xLocalPlayer.xEquipment.xBufferWeapon != null)
					{
						this._InGameMenu_RenderItemDetails(fScale, fAlpha, cTint, this.xLocalPlayer.xEquipment.xBufferWeapon.enItemType, true, false);
					}
				}
				else if (iQuickSlot == -2)
				{
					if (this.xLocalPlayer.xEquipment.xShield != null)
					{
						this._InGameMenu_RenderItemDetails(fScale, fAlpha, cTint, this.xLocalPlayer.xEquipment.xShield.enItemType, true, false);
					}
				}
				else
				{
					this._InGameMenu_RenderQuickslotDetails(fScale, fAlpha, cTint, this.xLocalPlayer.xEquipment.GetQuickSlotByNumber(iQuickSlot + 1));
				}
			}
			// This runs after both group branches, so outside the Equip view these fixed IDs
			// replace whatever the branches set.
			if (this.xInGameMenu.enCurrentView != InGameMenu.BaseView.Equip)
			{
				this.xInGameMenu.sLeftInfoTitleID = "InGameMenu_EquipmentTitle";
				this.xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_EquipmentInfo";
			}
			// Popup variant 0 offers equip or remove, placed beside the focused gear slot. The
			// default position of x=358 is used for slot 0 and for any index not listed. Slot
			// offsets reuse fUpperColumnStep, the 52-pixel column step.
			if (this.xInGameMenu.xEquipmentView.xPopup.iPopupVariant == 0)
			{
				float fPopupX = 358f;
				Vector2 v2PopupPos = new Vector2(fPopupX, 120f);
				if (this.xInGameMenu.xEquipmentView.iCursorPosition == 1)
				{
					v2PopupPos = new Vector2(fPopupX + (fUpperColumnStep * 1f), 120f);
				}
				else if (this.xInGameMenu.xEquipmentView.iCursorPosition == 2)
				{
					v2PopupPos = new Vector2(fPopupX + (fUpperColumnStep * 2f), 120f);
				}
				else if (this.xInGameMenu.xEquipmentView.iCursorPosition == 4)
				{
					// The two style cells use fixed x values (424 and 470) instead of the column
					// step. Cursor 3, 9, 10 and 11 are not listed and so fall back to x=358 on row
					// y=120.
					v2PopupPos = new Vector2(424f, 120f);
				}
				else if (this.xInGameMenu.xEquipmentView.iCursorPosition == 5)
				{
					v2PopupPos = new Vector2(470f, 120f);
				}
				else if (this.xInGameMenu.xEquipmentView.iCursorPosition == 6)
				{
					v2PopupPos = new Vector2(fPopupX, 162f);
				}
				else if (this.xInGameMenu.xEquipmentView.iCursorPosition == 7)
				{
					v2PopupPos = new Vector2(fPopupX + (fUpperColumnStep * 1f), 162f);
				}
				else if (this.xInGameMenu.xEquipmentView.iCursorPosition == 8)
				{
					v2PopupPos = new Vector2(fPopupX + (fUpperColumnStep * 2f), 162f);
				}
				this._InGameMenu_RenderPopupA(v2PopupPos, fScale, fAlpha, this.xInGameMenu.xEquipmentView.xPopup.iPopupFade, this.xInGameMenu.xEquipmentView.xPopup.iPopupPosition, new InGameMenu.PopupA.Options[] { InGameMenu.PopupA.Options.EquipItem, InGameMenu.PopupA.Options.Remove });
			}
			else if (this.xInGameMenu.xEquipmentView.xPopup.iPopupVariant == 1)
			{
				// Variant 1 offers three options. The middle one is Show when the matching hide
				// flag is set and Hide otherwise. The final else covers cursor 11 and any other
				// unlisted index, placing the popup at (470, 162) and reading bHideFacegear.
				InGameMenu.PopupA.Options enOptionB = InGameMenu.PopupA.Options.Hide;
				Vector2 v2PopupPos;
				if (this.xInGameMenu.xEquipmentView.iCursorPosition == 3)
				{
					// 358 + 52·3 puts the hat popup at x=514, on row y=120. Cursor 10, the hat
					// style, also reads bHideHat, because both cells share that flag.
					v2PopupPos = new Vector2(358f + (fUpperColumnStep * 3f), 120f);
					if (this.xLocalPlayer.xEquipment.bHideHat)
					{
						enOptionB = InGameMenu.PopupA.Options.Show;
					}
				}
				else if (this.xInGameMenu.xEquipmentView.iCursorPosition == 10)
				{
					v2PopupPos = new Vector2(424f, 162f);
					if (this.xLocalPlayer.xEquipment.bHideHat)
					{
						enOptionB = InGameMenu.PopupA.Options.Show;
					}
				}
				else if (this.xInGameMenu.xEquipmentView.iCursorPosition == 9)
				{
					v2PopupPos = new Vector2(358f + (fUpperColumnStep * 3f), 162f);
					if ((this.xLocalPlayer.xEquipment.xHat != null) && this.xLocalPlayer.xEquipment.xHat.bDoubleSlot)
					{
						if (this.xLocalPlayer.xEquipment.bHideHat)
						{
							enOptionB = InGameMenu.PopupA.Options.Show;
						}
					}
					else if (this.xLocalPlayer.xEquipment.bHideFacegear)
					{
						enOptionB = InGameMenu.PopupA.Options.Show;
					}
				}
				else
				{
					v2PopupPos = new Vector2(470f, 162f);
					if (this.xLocalPlayer.xEquipment.bHideFacegear)
					{
						enOptionB = InGameMenu.PopupA.Options.Show;
					}
				}
				this._InGameMenu_RenderPopupA(v2PopupPos, fScale, fAlpha, this.xInGameMenu.xEquipmentView.xPopup.iPopupFade, this.xInGameMenu.xEquipmentView.xPopup.iPopupPosition, new InGameMenu.PopupA.Options[] { InGameMenu.PopupA.Options.EquipItem, enOptionB, InGameMenu.PopupA.Options.Remove });
			}
			else if (this.xInGameMenu.xEquipmentView.xPopup.iPopupVariant == 2)
			{
				Vector2 v2PopupPos = Vector2.Zero;
				// The popup position follows the menu input's control mode, while the option list
				// below follows the game input's mode. These are two separate helpers and are
				// checked independently.
				if (xInput_Menu.enControlMode == LocalInputHelper.ControlMode.Keyboard)
				{
					if (this.xInGameMenu.xEquipmentView.iCursorPosition < 4)
					{
						// Keyboard popup positions: cursor c from 0 to 3 goes to (399 + 48·c,
						// 218), 4 to (434, 218) and 9 to (434, 252), and any other index to (399 +
						// 48·(c−5), 252). For example, cursor 7 gives (495, 252).
						v2PopupPos = new Vector2(399 + (0x30 * this.xInGameMenu.xEquipmentView.iCursorPosition), 218f);
					}
					else if (this.xInGameMenu.xEquipmentView.iCursorPosition == 4)
					{
						v2PopupPos = new Vector2(434f, 218f);
					}
					else if (this.xInGameMenu.xEquipmentView.iCursorPosition == 9)
					{
						v2PopupPos = new Vector2(434f, 252f);
					}
					else
					{
						v2PopupPos = new Vector2(399 + (0x30 * (this.xInGameMenu.xEquipmentView.iCursorPosition - 5)), 252f);
					}
				}
				else
				{
					// For the gamepad, the popup is offset (82, 18) from the cell position the
					// helper returns. If that pushes it past x=550 it is pulled back 140, so 480
					// becomes 562 and then 422.
					v2PopupPos = this._InGameMenu_RenderEquipment_GetGamepadQuickSlotPosition(this.xInGameMenu.xEquipmentView.iCursorPosition);
					v2PopupPos.X += 82f;
					v2PopupPos.Y += 18f;
					if (v2PopupPos.X > 550f)
					{
						v2PopupPos.X -= 140f;
					}
				}
				// Rebind is offered only when the game input is in keyboard mode. Gamepad users
				// get the same list without it.
				if (xInput_Game.enControlMode == LocalInputHelper.ControlMode.Keyboard)
				{
					this._InGameMenu_RenderPopupA(v2PopupPos, fScale, fAlpha, this.xInGameMenu.xEquipmentView.xPopup.iPopupFade, this.xInGameMenu.xEquipmentView.xPopup.iPopupPosition, new InGameMenu.PopupA.Options[] { InGameMenu.PopupA.Options.EquipSkill, InGameMenu.PopupA.Options.EquipItem, InGameMenu.PopupA.Options.Move, InGameMenu.PopupA.Options.Rebind, InGameMenu.PopupA.Options.Remove });
				}
				else
				{
					this._InGameMenu_RenderPopupA(v2PopupPos, fScale, fAlpha, this.xInGameMenu.xEquipmentView.xPopup.iPopupFade, this.xInGameMenu.xEquipmentView.xPopup.iPopupPosition, new InGameMenu.PopupA.Options[] { InGameMenu.PopupA.Options.EquipSkill, InGameMenu.PopupA.Options.EquipItem, InGameMenu.PopupA.Options.Move, InGameMenu.PopupA.Options.Remove });
				}
			}
			else if (this.xInGameMenu.xEquipmentView.xPopup.iPopupVariant == 3)
			{
				// The key-rebind popup always uses the keyboard grid positions, the same mapping
				// as the keyboard case of variant 2.
				Vector2 v2PopupPos = Vector2.Zero;
				if (this.xInGameMenu.xEquipmentView.iCursorPosition < 4)
				{
					v2PopupPos = new Vector2(399 + (0x30 * this.xInGameMenu.xEquipmentView.iCursorPosition), 218f);
				}
				else if (this.xInGameMenu.xEquipmentView.iCursorPosition == 4)
				{
					v2PopupPos = new Vector2(434f, 218f);
				}
				else if (this.xInGameMenu.xEquipmentView.iCursorPosition == 9)
				{
					v2PopupPos = new Vector2(434f, 252f);
				}
				else
				{
					v2PopupPos = new Vector2(399 + (0x30 * (this.xInGameMenu.xEquipmentView.iCursorPosition - 5)), 252f);
				}
				this._InGameMenu_RenderPopupKeyRebind(v2PopupPos, fScale, fAlpha, this.xInGameMenu.xEquipmentView.xPopup.iPopupFade);
			}
			else if (this.xInGameMenu.xEquipmentView.xPopup.iPopupVariant == 4)
			{
				// Variant 4 uses the gamepad placement rule from variant 2 and offers Move as its
				// only option.
				Vector2 v2PopupPos = Vector2.Zero;
				v2PopupPos = this._InGameMenu_RenderEquipment_GetGamepadQuickSlotPosition(this.xInGameMenu.xEquipmentView.iCursorPosition);
				v2PopupPos.X += 82f;
				v2PopupPos.Y += 18f;
				if (v2PopupPos.X > 550f)
				{
					v2PopupPos.X -= 140f;
				}
				this._InGameMenu_RenderPopupA(v2PopupPos, fScale, fAlpha, this.xInGameMenu.xEquipmentView.xPopup.iPopupFade, this.xInGameMenu.xEquipmentView.xPopup.iPopupPosition, new InGameMenu.PopupA.Options[] { InGameMenu.PopupA.Options.Move });
			}
			// The cycle popup is drawn last, so while iEquippedCycle is positive it sits on top of
			// everything else on the page, including any other popup.
			if (this.xInGameMenu.iEquippedCycle > 0)
			{
				this._InGameMenu_RenderPopupCycle(fScale);
			}
		}

		#endregion
	}
}

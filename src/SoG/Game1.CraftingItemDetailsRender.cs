/*
 * Draws the details panel for one crafting item in the in-game menu: a frame, the item image, a
 * shadowed title and a shadowed, width-limited description. An item counts as known when the local
 * player's inventory dictionary has a key for its type. Known items show name, owned amount and
 * description; unknown ones keep placeholder text and get a black silhouette image. Fonts switch
 * to category fonts whenever the text being shown has a translation. The sprite batch must already
 * be begun; the silhouette branch ends and restarts it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG {
	public partial class Game1 : Microsoft.Xna.Framework.Game {
		public void _InGameMenu_RenderCraftingItemDetails(float fScale, float fAlpha, Color cThisCol, ItemDescription knark, bool bTargetItem, bool bCanMake) {
			string sTitle = "??????";
			string sDescription = MiscTextLibrary_GetText("Items", "UnknownDescription");
			// bKnown and bShowImage run the same inventory test, so the image is shown exactly
			// when the item is known.
			bool bKnown = this.xLocalPlayer.xInventory.denxInventory.ContainsKey(knark.enType);
			bool bShowImage = this.xLocalPlayer.xInventory.denxInventory.ContainsKey(knark.enType);
			SpriteFont fontTitle = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
			SpriteFont fontDescription = FontManager.GetFont(FontManager.FontType.Reg7);
			// For unknown items the placeholder strings are what appear, so their translation
			// decides the fonts.
			if (!bKnown && CAS.TranslationExists("Items", "UnknownDescription")) {
				fontDescription = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
			}
			if (!bKnown && CAS.TranslationExists("Items", "UnknownName")) {
				fontTitle = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
			}
			bool bCategoryTranslated = false;
			// A non-target unknown item falls through every branch and keeps "??????" with the
			// unknown description.
			if (bTargetItem) {
				if (bKnown) {
					if (CAS.TranslationExists("Items", knark.sNameLibraryHandle)) {
						fontTitle = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
					}
					if (CAS.TranslationExists("Items", knark.sDescriptionLibraryHandle)) {
						fontDescription = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
					}
					// The "own" label uses the translated library only when the item name has a
					// translation; otherwise the English text is used.
					string sOwnLabel = CAS.TranslationExists("Items", knark.sNameLibraryHandle)
						? MiscTextLibrary_GetText("Menus", "InGameMenu_Inventory_Own")
						: MiscTextLibrary_GetText_English("Menus", "InGameMenu_Inventory_Own");
					// The title is the full name, " - ", the label, a space, then the owned
					// amount, e.g. an amount of 3 ends the title with " 3".
					sTitle = string.Concat(new object[] {
						knark.sFullName,
						" - ",
						sOwnLabel,
						" ",
						this.xLocalPlayer.xInventory.GetAmount(knark.enType)
					});
					sDescription = knark.sDescription;
				} else {
					string sSeparator = " ";
					// The space is dropped only when the override exists, UnknownName is
					// translated and the dialogue override language is "custom", compared
					// case-insensitively.
					if (this.xMiscTextGod_Override != null && CAS.TranslationExists("Items", "UnknownName")
						 && this.xDialogueGod_Override.sLanguage.ToLower() == "custom") {
						sSeparator = "";
					}
					sTitle = MiscTextLibrary_GetText("Items", "UnknownName") + sSeparator
						+ ItemCodex.ItemCategoryToString(knark.lenCategory, out bCategoryTranslated, false);
					if (bCategoryTranslated) {
						fontTitle = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
					}
				}
			} else if (bKnown) {
				if (CAS.TranslationExists("Items", knark.sNameLibraryHandle)) {
					fontTitle = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
				}
				if (CAS.TranslationExists("Items", knark.sDescriptionLibraryHandle)) {
					fontDescription = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
				}
				string sOwnLabel = CAS.TranslationExists("Items", knark.sNameLibraryHandle)
					? MiscTextLibrary_GetText("Menus", "InGameMenu_Inventory_Own")
					: MiscTextLibrary_GetText_English("Menus", "InGameMenu_Inventory_Own");
				sTitle = string.Concat(new object[] {
					knark.sFullName,
					" - ",
					sOwnLabel,
					" ",
					this.xLocalPlayer.xInventory.GetAmount(knark.enType)
				});
				sDescription = knark.sDescription;
			}
			// Frame and image share the centre (275, 305) because each origin is its own texture's
			// centre, scaled by fScale.
			this.spriteBatch.Draw(InGameMenu.txItemFrame_Details, new Vector2(275f, 305f), null, cThisCol * fAlpha,
				0f, Utility.PointToVector2(InGameMenu.txItemFrame_Details.Bounds.Center), fScale,
				SpriteEffects.None, 0f);
			if (bShowImage) {
				this.spriteBatch.Draw(knark.txDisplayImage, new Vector2(275f, 305f), null, cThisCol * fAlpha, 0f,
					Utility.PointToVector2(knark.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);
			} else {
				// The batch is restarted with the RenderAsBlack effect to draw the silhouette,
				// then restarted again without it so later draws are unaffected.
				this.spriteBatch.End();
				this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
					DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["RenderAsBlack"].xEffect);
				this.spriteBatch.Draw(knark.txDisplayImage, new Vector2(275f, 305f), null, cThisCol * fAlpha,
					0f, Utility.PointToVector2(knark.txDisplayImage.Bounds.Center), fScale,
					SpriteEffects.None, 0f);
				this.spriteBatch.End();
				this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
					DepthStencilState.Default, RasterizerState.CullNone);
			}
			// Each string is drawn twice: a half-alpha black shadow one pixel right and down, then
			// the coloured text. The title origin is its measured height, so it sits above y 301.
			this.spriteBatch.DrawString(fontTitle, sTitle, new Vector2(303f, 302f), Color.Black * fAlpha * 0.5f, 0f,
				new Vector2(0f, fontTitle.MeasureString(sTitle).Y), fScale, SpriteEffects.None, 0f);
			this.spriteBatch.DrawString(fontTitle, sTitle, new Vector2(302f, 301f), cThisCol * fAlpha, 0f,
				new Vector2(0f, fontTitle.MeasureString(sTitle).Y), fScale, SpriteEffects.None, 0f);
			// The description is cut to 280 width once, before both draws, so shadow and text
			// match.
			sDescription = Utility.String_CutToSize(sDescription, 280, fontDescription);
			this.spriteBatch.DrawString(fontDescription, sDescription, new Vector2(303f, 298f), Color.Black * fAlpha * 0.5f, 0f,
				new Vector2(0f, 0f), fScale, SpriteEffects.None, 0f);
			this.spriteBatch.DrawString(fontDescription, sDescription, new Vector2(302f, 297f), cThisCol * fAlpha, 0f,
				new Vector2(0f, 0f), fScale, SpriteEffects.None, 0f);
		}
	}
}

/*
 * Draws the pet styling window of the shop menu in one pass of SpriteBatch calls. It draws the
 * background in three stacked sections, then the title, the current pet's image, its name and its
 * level badge. Last comes a two-column grid of six icon slots. Every element is anchored at the
 * same screen point (vMenuStart), and each is placed by its draw origin, so a larger origin moves
 * it up or left. fScale scales every element and fAlpha fades all of them together.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Steamworks;
using SoG;


namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
		// Render pet selection-menu.
		public void _ShopMenu_Render_StylePet(float fScale, float fAlpha)
		{
			// Shared Style variables
			Vector2 vMenuStart = new Vector2( 334, 180 );
			List<int> liMenuEntries = xShopMenu.liEntries;
			// Height of the middle background strip. It also sets vTitleOffset.Y (118/2+9 = 68),
			// so changing it moves every element placed relative to vTitleOffset.
			int iMidSectionHeight = ( 118 );
			Color cMenuTitleDisabled = new Color( 120, 120, 120 );
			Color cMenuTitleEnabled = Color.White;
			Vector2 vTitleOffset = new Vector2( 71, iMidSectionHeight/2+9);
			
			// Menu background: top, middle and bottom sections.
			spriteBatch.Draw( ShopMenu.txPreMenuTop, vMenuStart, null, Color.White * fAlpha, 0.0f, vTitleOffset, fScale, SpriteEffects.None, 0.0f );
			// The source rectangle crops the middle texture to 143 by iMidSectionHeight. The
			// origin, shifted by -9, draws it 9 pixels below the top section's origin.
			spriteBatch.Draw( ShopMenu.txPreMenuMid, vMenuStart, new Rectangle( 0, 0, 143, iMidSectionHeight ), Color.White * fAlpha, 0.0f, 
				vTitleOffset + new Vector2( 0, -9 ), fScale, SpriteEffects.None, 0.0f );
			// The origin is shifted by -9-118, so the bottom section starts right where the
			// cropped middle strip ends.
			spriteBatch.Draw( ShopMenu.txPreMenuBot, vMenuStart, null, Color.White * fAlpha, 0.0f, 
				vTitleOffset + new Vector2( 0, -9 - iMidSectionHeight ), fScale, SpriteEffects.None, 0.0f );
			

			// Origin (83, 68+62 = 130) puts the title well above the anchor point.
			spriteBatch.Draw( ShopMenu.txPetTitle, vMenuStart, null, Color.White * fAlpha, 0.0f, 
				new Vector2( 83,
						vTitleOffset.Y + 62
						), fScale, SpriteEffects.None, 0.0f );
					
			Texture2D txPetWindowName = null;
			// The image comes from the shop menu's pet info. When no image is returned, the draw
			// below is skipped.
			txPetWindowName = PetCodex.GetPetDisplayImage(xShopMenu.xPetMenu.xPetInfo);
						
			if (txPetWindowName != null )
			{
				spriteBatch.Draw( txPetWindowName, vMenuStart, null, Color.White * fAlpha, 0.0f, 
					new Vector2( 0, vTitleOffset.Y + 41 ) + Utility.PointToVector2(txPetWindowName), fScale, SpriteEffects.None, 0.0f );
			
			}

			// The name and level come from the local player's owned-pet record, looked up by the
			// pet menu's enNPCType rather than read from xPetInfo.
			PetInfo xNpc = xLocalPlayer.xJournalInfo.denxOwnedPets[xShopMenu.xPetMenu.enNPCType];
			{
				// Render NPC Name
				SpriteFont fontNPCName;
					fontNPCName = FontManager.GetFont( FontManager.FontType.Bold10 );
				// Adding half the measured string size to the origin centres the name horizontally
				// on the anchor. The outline is drawn at 70% of the fade alpha.
				_RenderMaster_RenderTextWithOutline( 
					fontNPCName,
					xNpc.sName,
					vMenuStart,
					new Vector2( 0, vTitleOffset.Y +10)
					+ Utility.Vector2_ToInts( fontNPCName.MeasureString( xNpc.sName )/2 ),
					fScale,
					InGameMenu.cCoffeeColorBase * fAlpha,
					InGameMenu.cCoffeeColorOutline * fAlpha*0.7f, false);

			
			
				
				// A negative X origin (-56) draws the level badge to the right of the anchor. The
				// level number below uses -58 and its own half size, so it sits centred on the
				// badge.
				spriteBatch.Draw( ShopMenu.txPetLevel, vMenuStart, null, Color.White * fAlpha, 0.0f,
					new Vector2(-56, vTitleOffset.Y + 13) + Utility.PointToVector2(ShopMenu.txPetLevel), fScale, SpriteEffects.None, 0.0f);

				_RenderMaster_RenderTextWithOutline( 
					InGameMenu.fontLabel,
					xNpc.iLevel.ToString(),
					vMenuStart,
					new Vector2( -58, vTitleOffset.Y+13)
						+ Utility.Vector2_ToInts( InGameMenu.fontLabel.MeasureString( xNpc.iLevel.ToString()) /2),
					fScale,
					Color.White*fAlpha,
					Color.Black * fAlpha * 0.75f, false);
			}
			
			
			// ------------------------------------------------------------------------
			// Numbered Menu Entries

		
			
			Color cMenuEntryColor;
				
				
			// The four selectable slots map iMenuSelection 0 to 3 onto top-left, top-right,
			// middle-left and middle-right. Origin X 30 places a slot left of the anchor and -30
			// places it right. Each slot is drawn white only when it is the current selection.
			cMenuEntryColor = _BoolBasedColorChange( Color.White, cMenuTitleDisabled, xShopMenu.xPetMenu.iMenuSelection == 0);
			spriteBatch.Draw( InGameMenu.txJournal_Character_IconBackground, vMenuStart, null, cMenuEntryColor * fAlpha, 0.0f,
					new Vector2(30, vTitleOffset.Y - 26 - 0) + Utility.PointToVector2(InGameMenu.txJournal_Character_IconBackground), fScale, SpriteEffects.None, 0.0f);
				
				// The second argument picks the style image and matches this slot's selection
				// index, so slot n shows the image for n.
				Texture2D imgMenu = PetCodex.GetPetDisplayImage(xShopMenu.xPetMenu.xPetInfo.enNPCType,0);

				spriteBatch.Draw( imgMenu, vMenuStart, null, cMenuEntryColor * fAlpha, 0.0f,
					new Vector2(30, vTitleOffset.Y - 26 - 0) + Utility.PointToVector2(imgMenu), fScale, SpriteEffects.None, 0.0f);
				

				// Same row, mirrored to the right column by the -30 origin.
				cMenuEntryColor = _BoolBasedColorChange( Color.White, cMenuTitleDisabled, xShopMenu.xPetMenu.iMenuSelection == 1);
				spriteBatch.Draw( InGameMenu.txJournal_Character_IconBackground, vMenuStart, null, cMenuEntryColor * fAlpha, 0.0f,
					new Vector2(-30, vTitleOffset.Y - 26 - 0) + Utility.PointToVector2(InGameMenu.txJournal_Character_IconBackground), fScale, SpriteEffects.None, 0.0f);
				imgMenu = PetCodex.GetPetDisplayImage(xShopMenu.xPetMenu.xPetInfo.enNPCType,1);

				spriteBatch.Draw( imgMenu, vMenuStart, null, cMenuEntryColor * fAlpha, 0.0f,
					new Vector2(-30, vTitleOffset.Y - 26 - 0) + Utility.PointToVector2(imgMenu), fScale, SpriteEffects.None, 0.0f);
									
				
				// The second row steps 39 pixels further down through the extra -39 in the origin
				// Y.
				cMenuEntryColor = _BoolBasedColorChange( Color.White, cMenuTitleDisabled, xShopMenu.xPetMenu.iMenuSelection == 2);
				spriteBatch.Draw( InGameMenu.txJournal_Character_IconBackground, vMenuStart, null, cMenuEntryColor * fAlpha, 0.0f,
					new Vector2(30, vTitleOffset.Y - 26 - 39) + Utility.PointToVector2(InGameMenu.txJournal_Character_IconBackground), fScale, SpriteEffects.None, 0.0f);
				
				imgMenu = PetCodex.GetPetDisplayImage(xShopMenu.xPetMenu.xPetInfo.enNPCType,2);
				spriteBatch.Draw( imgMenu, vMenuStart, null, cMenuEntryColor * fAlpha, 0.0f,
					new Vector2(30, vTitleOffset.Y - 26 - 39) + Utility.PointToVector2(imgMenu), fScale, SpriteEffects.None, 0.0f);
				
				cMenuEntryColor = _BoolBasedColorChange( Color.White, cMenuTitleDisabled, xShopMenu.xPetMenu.iMenuSelection == 3);
				spriteBatch.Draw( InGameMenu.txJournal_Character_IconBackground, vMenuStart, null, cMenuEntryColor * fAlpha, 0.0f,
					new Vector2(-30, vTitleOffset.Y - 26 - 39) + Utility.PointToVector2(InGameMenu.txJournal_Character_IconBackground), fScale, SpriteEffects.None, 0.0f);
				imgMenu = PetCodex.GetPetDisplayImage(xShopMenu.xPetMenu.xPetInfo.enNPCType,3);
				spriteBatch.Draw( imgMenu, vMenuStart, null, cMenuEntryColor * fAlpha, 0.0f,
					new Vector2(-30, vTitleOffset.Y - 26 - 39) + Utility.PointToVector2(imgMenu), fScale, SpriteEffects.None, 0.0f);
				

				// The third row (-78) is always drawn grey with the unknown icon. No
				// iMenuSelection value is checked for these two slots.
				cMenuEntryColor = cMenuTitleDisabled;
				spriteBatch.Draw( InGameMenu.txJournal_Character_IconBackground, vMenuStart, null, cMenuEntryColor * fAlpha, 0.0f,
					new Vector2(30, vTitleOffset.Y - 26 - 78) + Utility.PointToVector2(InGameMenu.txJournal_Character_IconBackground), fScale, SpriteEffects.None, 0.0f);
				spriteBatch.Draw(InGameMenu.txJournal_Cards_IconUnknown, vMenuStart, null, cMenuEntryColor * fAlpha, 0.0f,
					new Vector2(30, vTitleOffset.Y - 26 - 78) + Utility.PointToVector2(InGameMenu.txJournal_Cards_IconUnknown), fScale, SpriteEffects.None, 0.0f);
				cMenuEntryColor = cMenuTitleDisabled;
				spriteBatch.Draw( InGameMenu.txJournal_Character_IconBackground, vMenuStart, null, cMenuEntryColor * fAlpha, 0.0f,
					new Vector2(-30, vTitleOffset.Y - 26 - 78) + Utility.PointToVector2(InGameMenu.txJournal_Character_IconBackground), fScale, SpriteEffects.None, 0.0f);
				spriteBatch.Draw(InGameMenu.txJournal_Cards_IconUnknown, vMenuStart, null, cMenuEntryColor * fAlpha, 0.0f,
					new Vector2(-30, vTitleOffset.Y - 26 - 78) + Utility.PointToVector2(InGameMenu.txJournal_Cards_IconUnknown), fScale, SpriteEffects.None, 0.0f);
	
		}
    }

}

/*
 * Draws the shop menu's item comparison panels, the detail strips for shop items, pet food and
 * free text, and a generic scrollbar, and also dismisses an owner's Frosty Friend summons. The
 * render methods share the Game1 spriteBatch and read their content from xShopMenu: the preview
 * pair (equipped item, selected item, coloured stat lines), the optional secondary pair, the
 * current shop type, the focus flag and the pet menu selection. They draw with screen positions
 * written into the code, so only some anchors follow their parameters. All of them expect
 * spriteBatch to be inside Begin/End. The preview may end and restart the batch to apply the
 * RenderAsBlack effect taken from dsxEffects.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Variables

        /// <summary>
        /// Effects keyed by name. It starts out null, and the shop preview indexes it by
        /// "RenderAsBlack" through Program.GetTheGame(). The dictionary must therefore be filled
        /// and hold that key before a craft preview draws an item the player doesn't own, or the
        /// indexer throws.
        /// </summary>
        public Dictionary<string, SpriteEffectWrapper> dsxEffects = null;


        /// <summary>
        /// Read by every shop render method here for what to show: preview pairs, stat lines, shop
        /// type, whether focus is in the content window, and the pet menu selection.
        /// </summary>
        public ShopMenu xShopMenu;
        #endregion

        #region Rendering_Misc

        /// <summary>
        /// Draws the comparison box for xShopMenu.xPreviewPair: the equipped item frame, an arrow,
        /// the selected item frame, a "Stats" heading and one line per stat change. If
        /// xPreviewPairSecondary is set, it stacks a second box of the same layout below. Only the
        /// box background follows v2CategoryTopMid. Icons, arrow and text use fixed screen
        /// coordinates, shifted only by the secondary offset. xSelectedItem is used without a null
        /// check, so it must be set on every pair drawn.
        /// </summary>
        public void _ShopMenu_Render_Preview( float fScale, float fAlpha, Vector2 v2CategoryTopMid, bool bDrawBackgroundBox = true )
        {
            Color cColor = Color.White;

            // Height in texture pixels of the stretchable middle strip: 12 per stat line, matching
            // the 12 px line spacing below, plus 47 for the icons and heading. For example, 3 stat
            // changes give 3*12+47 = 83.
            int iMagicNumber_Y = (xShopMenu.xPreviewPair.lxStatChanges.Count * 12) + 47;

            if( bDrawBackgroundBox )
            {
                // The box is built from three pieces. Origin X 51 centres the 101-wide pieces on
                // v2CategoryTopMid. The middle starts 15 texture pixels below the top, and the
                // bottom starts 15 + iMagicNumber_Y below it. Origins are in texture pixels, so
                // fScale scales these gaps along with the art.
                spriteBatch.Draw( ShopMenu.txShopMenuPreviewTop, v2CategoryTopMid, null, cColor * fAlpha, 0, new Vector2( 51, 0 ), fScale, SpriteEffects.None, 0 );
                // The source rectangle takes only the top iMagicNumber_Y rows of the middle
                // texture, so the box grows with the number of stat lines.
                spriteBatch.Draw( ShopMenu.txShopMenuPreviewMid, v2CategoryTopMid, new Rectangle( 0, 0, 101, iMagicNumber_Y ), cColor * fAlpha, 0, new Vector2( 51, -15 ), fScale, SpriteEffects.None, 0 );
                spriteBatch.Draw( ShopMenu.txShopMenuPreviewBot, v2CategoryTopMid, null, cColor * fAlpha, 0, new Vector2( 51, -15-iMagicNumber_Y ), fScale, SpriteEffects.None, 0 );
            }

            //Draw main stuff
            spriteBatch.Draw( InGameMenu.txItemFrame_NotSelected, new Vector2( 542, 112 ), null, cColor * fAlpha, 0, Utility.PointToVector2( InGameMenu.txItemFrame_NotSelected.Bounds.Center ), fScale, SpriteEffects.None, 0 );
            // With nothing equipped, the left frame stays empty.
            if( xShopMenu.xPreviewPair.xEquippedItem != null )
                spriteBatch.Draw( xShopMenu.xPreviewPair.xEquippedItem.txDisplayImage, new Vector2( 542, 112 ), null, cColor * fAlpha, 0, Utility.PointToVector2( xShopMenu.xPreviewPair.xEquippedItem.txDisplayImage.Bounds.Center ), fScale, SpriteEffects.None, 0 );

            spriteBatch.Draw( InGameMenu.txItemFrame_NotSelected, new Vector2( 598, 112 ), null, cColor * fAlpha, 0, Utility.PointToVector2( InGameMenu.txItemFrame_NotSelected.Bounds.Center ), fScale, SpriteEffects.None, 0 );
            // On the crafting page, an item type absent from the local player's inventory is drawn
            // as a silhouette instead of its normal icon.
            if( xShopMenu.enCurrentMenu == ShopMenu.ShopType.Craft  &&  xLocalPlayer.xInventory.denxInventory.ContainsKey( xShopMenu.xPreviewPair.xSelectedItem.enType ) == false )
            {
                //Show because it's a craft page, in which case show RenderAsBlack() for an unknown item
                spriteBatch.End();
                // An effect can only be applied per Begin call, so the open batch is ended and a
                // new one started with the effect for this single icon.
                spriteBatch.Begin( SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects[ "RenderAsBlack" ].xEffect );
                spriteBatch.Draw( xShopMenu.xPreviewPair.xSelectedItem.txDisplayImage, new Vector2( 598, 112 ), null, cColor * fAlpha, 0, Utility.PointToVector2( xShopMenu.xPreviewPair.xSelectedItem.txDisplayImage.Bounds.Center ), fScale, SpriteEffects.None, 0 );
                spriteBatch.End();
                // The batch is reopened with these fixed settings and no effect, whatever settings
                // the caller began it with, so later drawing in this frame uses them.
                spriteBatch.Begin( SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone );
            }
            else
                spriteBatch.Draw( xShopMenu.xPreviewPair.xSelectedItem.txDisplayImage, new Vector2( 598, 112 ), null, cColor * fAlpha, 0, Utility.PointToVector2( xShopMenu.xPreviewPair.xSelectedItem.txDisplayImage.Bounds.Center ), fScale, SpriteEffects.None, 0 );
            
            // The arrow sits at x 570, midway between the equipped frame at 542 and the selected
            // frame at 598.
            spriteBatch.Draw( ShopMenu.txShopMenuPreviewArrow, new Vector2( 570, 112 ), null, cColor * fAlpha, 0, Utility.PointToVector2( ShopMenu.txShopMenuPreviewArrow.Bounds.Center ), fScale, SpriteEffects.None, 0 );

            // The origin is half the measured size rounded to whole pixels, so "Stats" is centred
            // on (570, 134) without landing on half pixels.
            _RenderMaster_RenderTextWithOutline( FontManager.Reg7, "Stats", new Vector2( 570, 134 ), Utility.Vector2_ToInts( FontManager.Reg7.MeasureString( "Stats" ) / 2 ), fScale, Color.White * fAlpha, Color.Black * 0.6f * fAlpha, false );

            for( int i = 0; i < xShopMenu.xPreviewPair.lxStatChanges.Count; i++ )
                _RenderMaster_RenderTextWithOutline( FontManager.Reg7, xShopMenu.xPreviewPair.lxStatChanges[ i ].sString, new Vector2( 530, 141 + (12*i) ), Vector2.Zero, fScale, xShopMenu.xPreviewPair.lxStatChanges[ i ].cColor * fAlpha, Color.Black * 0.7f * fAlpha, false );

            //Show darkness if not selected
            if( xShopMenu.bInContentWindow == false )
            {
                // When focus is outside the content window, the box outline is drawn again in 70%
                // black over the finished contents to dim it. This overlay ignores fAlpha.
                Color col = Color.Black * 0.7f;

                spriteBatch.Draw( ShopMenu.txShopMenuPreviewTop, v2CategoryTopMid, null, col, 0, new Vector2( 51, 0 ), fScale, SpriteEffects.None, 0 );
                spriteBatch.Draw( ShopMenu.txShopMenuPreviewMid, v2CategoryTopMid, new Rectangle( 0, 0, 101, iMagicNumber_Y ), col, 0, new Vector2( 51, -15 ), fScale, SpriteEffects.None, 0 );
                spriteBatch.Draw( ShopMenu.txShopMenuPreviewBot, v2CategoryTopMid, null, col, 0, new Vector2( 51, -15 - iMagicNumber_Y ), fScale, SpriteEffects.None, 0 );
            }

            //if a secondary box, do a second render
            if( xShopMenu.xPreviewPairSecondary != null )
            {
                // The second box starts below the first: middle height plus 35. With 3 stat lines
                // in the first box that is 83 + 35 = 118. The same offset is added to every fixed
                // Y coordinate below.
                int iYOffset = iMagicNumber_Y + 35;

                // v2CategoryTopMid is a struct parameter, so this shift only affects the rest of
                // this call.
                v2CategoryTopMid.Y += iYOffset;

                cColor = Color.White;

                // Recomputed from the secondary list, so the second box's height depends only on
                // its own stat lines. The dimming overlay below reuses this value.
                iMagicNumber_Y = (xShopMenu.xPreviewPairSecondary.lxStatChanges.Count * 12) + 47;

                // The second box background is drawn whether or not bDrawBackgroundBox is set.
                spriteBatch.Draw( ShopMenu.txShopMenuPreviewTop, v2CategoryTopMid, null, cColor * fAlpha, 0, new Vector2( 51, 0 ), fScale, SpriteEffects.None, 0 );
                spriteBatch.Draw( ShopMenu.txShopMenuPreviewMid, v2CategoryTopMid, new Rectangle( 0, 0, 101, iMagicNumber_Y ), cColor * fAlpha, 0, new Vector2( 51, -15 ), fScale, SpriteEffects.None, 0 );
                spriteBatch.Draw( ShopMenu.txShopMenuPreviewBot, v2CategoryTopMid, null, cColor * fAlpha, 0, new Vector2( 51, -15 - iMagicNumber_Y ), fScale, SpriteEffects.None, 0 );

                //Draw main stuff
                spriteBatch.Draw( InGameMenu.txItemFrame_NotSelected, new Vector2( 542, 112 + iYOffset ), null, cColor * fAlpha, 0, Utility.PointToVector2( InGameMenu.txItemFrame_NotSelected.Bounds.Center ), fScale, SpriteEffects.None, 0 );
                if( xShopMenu.xPreviewPairSecondary.xEquippedItem != null )
                    spriteBatch.Draw( xShopMenu.xPreviewPairSecondary.xEquippedItem.txDisplayImage, new Vector2( 542, 112 + iYOffset ), null, cColor * fAlpha, 0, Utility.PointToVector2( xShopMenu.xPreviewPairSecondary.xEquippedItem.txDisplayImage.Bounds.Center ), fScale, SpriteEffects.None, 0 );

                spriteBatch.Draw( InGameMenu.txItemFrame_NotSelected, new Vector2( 598, 112 + iYOffset ), null, cColor * fAlpha, 0, Utility.PointToVector2( InGameMenu.txItemFrame_NotSelected.Bounds.Center ), fScale, SpriteEffects.None, 0 );
                // Same silhouette rule as the first box, checked against the secondary selected
                // item's type.
                if( xShopMenu.enCurrentMenu == ShopMenu.ShopType.Craft && xLocalPlayer.xInventory.denxInventory.ContainsKey( xShopMenu.xPreviewPairSecondary.xSelectedItem.enType ) == false )
                {
                    //Show because it's a craft page, in which case show RenderAsBlack() for an unknown item
                    spriteBatch.End();
                    // Same End/Begin swap as above, for the secondary icon.
                    spriteBatch.Begin( SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects[ "RenderAsBlack" ].xEffect );
                    spriteBatch.Draw( xShopMenu.xPreviewPairSecondary.xSelectedItem.txDisplayImage, new Vector2( 598, 112 + iYOffset ), null, cColor * fAlpha, 0, Utility.PointToVector2( xShopMenu.xPreviewPairSecondary.xSelectedItem.txDisplayImage.Bounds.Center ), fScale, SpriteEffects.None, 0 );
                    spriteBatch.End();
                    // Restores the same fixed settings as the first box's swap.
                    spriteBatch.Begin( SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone );
                }
                else
                    spriteBatch.Draw( xShopMenu.xPreviewPairSecondary.xSelectedItem.txDisplayImage, new Vector2( 598, 112 + iYOffset ), null, cColor * fAlpha, 0, Utility.PointToVector2( xShopMenu.xPreviewPairSecondary.xSelectedItem.txDisplayImage.Bounds.Center ), fScale, SpriteEffects.None, 0 );
            
                spriteBatch.Draw( ShopMenu.txShopMenuPreviewArrow, new Vector2( 570, 112 + iYOffset ), null, cColor * fAlpha, 0, Utility.PointToVector2( ShopMenu.txShopMenuPreviewArrow.Bounds.Center ), fScale, SpriteEffects.None, 0 );

                _RenderMaster_RenderTextWithOutline( FontManager.Reg7, "Stats", new Vector2( 570, 134 + iYOffset ), Utility.Vector2_ToInts( FontManager.Reg7.MeasureString( "Stats" ) / 2 ), fScale, Color.White * fAlpha, Color.Black * 0.6f * fAlpha, false );

                // Secondary stat lines use the same 12 px spacing, shifted down by iYOffset.
                for( int i = 0; i < xShopMenu.xPreviewPairSecondary.lxStatChanges.Count; i++ )
                    _RenderMaster_RenderTextWithOutline( FontManager.Reg7, xShopMenu.xPreviewPairSecondary.lxStatChanges[ i ].sString, new Vector2( 530, 141 + (12*i) + iYOffset ), Vector2.Zero, fScale, xShopMenu.xPreviewPairSecondary.lxStatChanges[ i ].cColor * fAlpha, Color.Black * 0.7f * fAlpha, false );

                //Show darkness if not selected
                if( xShopMenu.bInContentWindow == false )
                {
                    Color col = Color.Black * 0.7f;

                    // The dimming overlay uses the shifted anchor and the secondary height, so it
                    // covers only the second box.
                    spriteBatch.Draw( ShopMenu.txShopMenuPreviewTop, v2CategoryTopMid, null, col, 0, new Vector2( 51, 0 ), fScale, SpriteEffects.None, 0 );
                    spriteBatch.Draw( ShopMenu.txShopMenuPreviewMid, v2CategoryTopMid, new Rectangle( 0, 0, 101, iMagicNumber_Y ), col, 0, new Vector2( 51, -15 ), fScale, SpriteEffects.None, 0 );
                    spriteBatch.Draw( ShopMenu.txShopMenuPreviewBot, v2CategoryTopMid, null, col, 0, new Vector2( 51, -15 - iMagicNumber_Y ), fScale, SpriteEffects.None, 0 );
                }
            }
        }
        /// <summary>
        /// Forwards to _InGameMenu_RenderItemDetails with the item's type and an offset of -(81,
        /// 10). That offset is the same one the feed variant below subtracts from its own
        /// positions.
        /// </summary>
        public void _ShopMenu_RenderItemDetails( float fScale, float fAlpha, Color cThisCol, ItemDescription knark )
        {
            _InGameMenu_RenderItemDetails( fScale, fAlpha, cThisCol, knark.enType, -new Vector2( 81, 10 ), true, true );
        }
        /// <summary>
        /// Draws the detail strip for a food item in the pet menu: frame, icon, name, wrapped
        /// description, and after the name the experience bonus for the stat chosen in the pet
        /// menu.
        /// </summary>
        public void _ShopMenu_RenderItemDetailsFeed( float fScale, float fAlpha, Color cThisCol, ItemDescription knark )
        {
            Vector2 v2TopLeft = new Vector2( 81, 10 );

            //Set up the fonts
            SpriteFont fontHeader = FontManager.GetFont( FontManager.FontType.Bold8Spacing1 );
            SpriteFont fontText = FontManager.GetFont( FontManager.FontType.Reg7 );
            // When a translation exists for the item's name or description handle, the fonts come
            // from the "SmallTitle" and "InMenuDescription" categories, with the default fonts as
            // fallback.
            if( CAS.TranslationExists( "Items", knark.sNameLibraryHandle ) == true )
                fontHeader = FontManager.GetFontByCategory( "SmallTitle", FontManager.FontType.Bold8Spacing1 );
            if( CAS.TranslationExists( "Items", knark.sDescriptionLibraryHandle ) == true )
                fontText = FontManager.GetFontByCategory( "InMenuDescription", FontManager.FontType.Reg7 );


            string sHeaderText = knark.sFullName + " - ";
            // The description is passed through String_CutToSize at width 280 with the same font
            // used to draw it, so measuring and drawing agree.
            string sItemText = Utility.String_CutToSize( knark.sDescription, 280, fontText );

            string sPetText = "HP Exp +";
            // Selection 1 to 4 picks SP, Damage, Crit or Speed. Index 0 and any other value keep
            // the HP label.
            if( xShopMenu.xPetMenu.iMenuSelection == 1 )
                sPetText = "SP Exp +";
            else if( xShopMenu.xPetMenu.iMenuSelection == 2 )
                sPetText = "Damage Exp +";
            else if( xShopMenu.xPetMenu.iMenuSelection == 3 )
                sPetText = "Crit Exp +";
            else if( xShopMenu.xPetMenu.iMenuSelection == 4 )
                sPetText = "Speed Exp +";

            // The bonus comes from PetCodex.denxFoodInfo keyed by item type; a type missing there
            // throws. For example, selection 1 and a bonus of 5 give "SP Exp +5".
            string text = sPetText + PetCodex.denxFoodInfo[ knark.enType ].iBonusValue;


            //background
            spriteBatch.Draw( InGameMenu.txItemFrame_Details, new Vector2( 275, 305 ) - v2TopLeft, null, cThisCol * fAlpha, 0, Utility.PointToVector2( InGameMenu.txItemFrame_Details.Bounds.Center ), fScale, SpriteEffects.None, 0 );
            // Icon and frame share the same centre point, so the icon sits in the middle of the
            // frame.
            spriteBatch.Draw( knark.txDisplayImage, new Vector2( 275, 305 ) - v2TopLeft, null, cThisCol * fAlpha, 0, Utility.PointToVector2( knark.txDisplayImage.Bounds.Center ), fScale, SpriteEffects.None, 0 );

            //Text shenanigans
            spriteBatch.DrawString( fontHeader, sHeaderText, new Vector2( 303, 302 ) - v2TopLeft, Color.Black * fAlpha * 0.5f, 0, new Vector2( 0, fontHeader.MeasureString( sHeaderText ).Y ), fScale, SpriteEffects.None, 0 );
            // Each string is drawn twice: first a 50% black shadow one pixel right and down, then
            // the real text. The header's origin Y is its measured height, so its bottom edge sits
            // on y 301.
            spriteBatch.DrawString( fontHeader, sHeaderText, new Vector2( 302, 301 ) - v2TopLeft, cThisCol * fAlpha, 0, new Vector2( 0, fontHeader.MeasureString( sHeaderText ).Y ), fScale, SpriteEffects.None, 0 );

            spriteBatch.DrawString( fontText, sItemText, new Vector2( 303, 298 ) - v2TopLeft, Color.Black * fAlpha * 0.5f, 0, new Vector2( 0, 0 ), fScale, SpriteEffects.None, 0 );
            // The description hangs from its top-left corner just below the header line.
            spriteBatch.DrawString( fontText, sItemText, new Vector2( 302, 297 ) - v2TopLeft, cThisCol * fAlpha, 0, new Vector2( 0, 0 ), fScale, SpriteEffects.None, 0 );


            //Set up the shadow color
            int iFontWidth = (int)fontHeader.MeasureString( sHeaderText ).X;
            // The bonus is turquoise, halved whenever the strip colour isn't plain white, so it
            // fades together with a tinted strip.
            Color cFontCol = Color.Turquoise;
            if( cThisCol != Color.White )
                cFontCol *= 0.5f;

            // The bonus starts right after the header's measured width, truncated to whole pixels.
            // It uses the header's height as origin, so both strings share a bottom edge.
            spriteBatch.DrawString( fontHeader, text, new Vector2( 303 + iFontWidth, 302 ) - v2TopLeft, Color.Black * fAlpha * 0.5f, 0, new Vector2( 0, fontHeader.MeasureString( sHeaderText ).Y ), fScale, SpriteEffects.None, 0 );
            spriteBatch.DrawString( fontHeader, text, new Vector2( 302 + iFontWidth, 301 ) - v2TopLeft, cFontCol * fAlpha, 0, new Vector2( 0, fontHeader.MeasureString( sHeaderText ).Y ), fScale, SpriteEffects.None, 0 );

        }

        /// <summary>
        /// Draws a detail strip with free header and body text. Either font can be overridden, and
        /// null keeps the default. The background is fixed at (335, 296), while the text is shifted
        /// by the local offset (128, 10).
        /// </summary>
        public void _ShopMenu_RenderGenericDetails( float fScale, float fAlpha, Color cThisCol, string sHeader, string sText, SpriteFont fontHeaderOverride = null, SpriteFont fontTextOverride = null )
        {
            Vector2 v2TopLeft = new Vector2( 128, 10 );

            //Set up the fonts
            SpriteFont fontHeader = FontManager.GetFont( FontManager.FontType.Bold8Spacing1 );
            SpriteFont fontText = FontManager.GetFont( FontManager.FontType.Reg7 );

            //Overridable!
            if( fontHeaderOverride != null )
                fontHeader = fontHeaderOverride;
            if( fontTextOverride != null )
                fontText = fontTextOverride;


            //background
            spriteBatch.Draw( InGameMenu.txWindow_ItemInformation, new Vector2( 335, 296 ), null, cThisCol * fAlpha, 0, Utility.PointToVector2( InGameMenu.txWindow_ItemInformation.Bounds.Center ), fScale, SpriteEffects.None, 0 );

            //Text shenanigans
            spriteBatch.DrawString( fontHeader, sHeader, new Vector2( 303, 302 ) - v2TopLeft, Color.Black * fAlpha * 0.5f, 0, new Vector2( 0, fontHeader.MeasureString( sHeader ).Y ), fScale, SpriteEffects.None, 0 );
            spriteBatch.DrawString( fontHeader, sHeader, new Vector2( 302, 301 ) - v2TopLeft, cThisCol * fAlpha, 0, new Vector2( 0, fontHeader.MeasureString( sHeader ).Y ), fScale, SpriteEffects.None, 0 );

            // The body is fitted to width 330 with the font that will draw it, after any override
            // has been applied.
            string sText2 = Utility.String_CutToSize( sText, 330, fontText );
            spriteBatch.DrawString( fontText, sText2, new Vector2( 303, 298 ) - v2TopLeft, Color.Black * fAlpha * 0.5f, 0, new Vector2( 0, 0 ), fScale, SpriteEffects.None, 0 );
            spriteBatch.DrawString( fontText, sText2, new Vector2( 302, 297 ) - v2TopLeft, cThisCol * fAlpha, 0, new Vector2( 0, 0 ), fScale, SpriteEffects.None, 0 );
        }
        /// <summary>
        /// Draws a vertical scrollbar into the batch passed in, not the Game1 field: background at
        /// v2TopLeft, then a three-piece thumb at v2OffsetToScrollBox from it. Thumb height is
        /// fPercentOfFieldVisible times iBoxBackgroundHeight. Its drop is fScrollOffsetInPercent
        /// times the same height. For example, height 200, 25% visible and 50% offset give a 50 px
        /// thumb starting 100 px down.
        /// </summary>
        public void _Menus_RenderGenericScrollbar( SpriteBatch spriteBatch, Vector2 v2TopLeft, Vector2 v2OffsetToScrollBox, Texture2D txScrollBarBackground, Texture2D txScrollBoxTop, Texture2D txScrollBoxMid, Texture2D txSrcollBoxBot, int iBoxBackgroundHeight, float fPercentOfFieldVisible, float fScrollOffsetInPercent, Color cThisCol, float fAlpha = 1.0f, float fScale = 1.0f )
        {
            spriteBatch.Draw( txScrollBarBackground, v2TopLeft, null, cThisCol * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0 );

            Vector2 v2TopLeft_ScrollBox = v2TopLeft + v2OffsetToScrollBox;
            // Both fractions are truncated to whole pixels by the int casts.
            int iHeight_ScrollBox = (int)(fPercentOfFieldVisible * iBoxBackgroundHeight);
            int iOffset_Pixels = (int)(iBoxBackgroundHeight * fScrollOffsetInPercent);

            v2TopLeft_ScrollBox.Y += iOffset_Pixels;

            spriteBatch.Draw( txScrollBoxTop, v2TopLeft_ScrollBox, null, cThisCol * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0 );
            // The middle piece fills whatever the end caps leave: thumb height minus the top and
            // bottom texture heights, taken from the top rows of the middle texture.
            spriteBatch.Draw( txScrollBoxMid, v2TopLeft_ScrollBox + new Vector2( 0, txScrollBoxTop.Height ), new Rectangle( 0, 0, txScrollBoxMid.Width, iHeight_ScrollBox - txScrollBoxTop.Height - txSrcollBoxBot.Height ), cThisCol * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0 );
            // The bottom cap is placed so its lower edge meets the thumb's full height.
            spriteBatch.Draw( txSrcollBoxBot, v2TopLeft_ScrollBox + new Vector2( 0, iHeight_ScrollBox - txSrcollBoxBot.Height ), null, cThisCol * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0 );
        }

        #endregion
        #region Spells
        
        /// <summary>
        /// Dismisses every living Frosty Friend summon owned by the given player. It records each
        /// one's remaining health first and frees the owner's SP block when the dismissal succeeds.
        /// </summary>
        public void _Spells_DesummonFrostyFriend( PlayerView xOwnerView )
        {
            // Clients return at once, so only a non-client role touches the spell instances.
            if( xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client )
                return;

            // Instances are matched by spell type, and the loop doesn't stop at the first match,
            // so each qualifying instance is processed.
            foreach( ISpellInstance xyz in xEntityMaster.dixActiveSpellInstances.Values )
                if( xyz.enType == SpellCodex.SpellTypes._Magic_Ice_FrostyFriend )
                {
                    // The enType check above decides the cast, so a matched instance is expected
                    // to be this type.
                    _Spells_FrostyFriendInstance xIceFriend = xyz as _Spells_FrostyFriendInstance;

                    // Only summons of this owner's entity that still have a pet with HP above zero
                    // are handled.
                    if( xIceFriend.xSpellOwner == xOwnerView.xEntity && xIceFriend.xPet != null && xIceFriend.xPet.xBaseStats.iHP > 0 )
                    {
                        // The float cast keeps this from being integer division. For example, 30
                        // of 120 HP gives 0.25 instead of 0.
                        float fHealthPercent = xIceFriend.xPet.xBaseStats.iHP / (float)xIceFriend.xPet.xBaseStats.iMaxHP;
                        // Stores the health fraction for this owner and spell type before the
                        // summon goes away.
                        ISummonInstance.RegisterSummonHP( xOwnerView, SpellCodex.SpellTypes._Magic_Ice_FrostyFriend, fHealthPercent, true );

                        // The SP block is only released when Desummon reports success.
                        if( ( xyz as _Spells_FrostyFriendInstance ).Desummon() )
                        {
                            //Free up the SP block!
                            xOwnerView.xEntity.xBaseStats.RemoveSPBlock( SpellCodex.SpellTypes._Magic_Ice_FrostyFriend );
                        }
                    }
                }
        }

        #endregion
    }
}

/*
 * Loads every texture the shop menu and its specialised sub-screens use (pet handling, potion
 * assignment, bishop challenges, dojo training, farm, lumber, transmute, seeds, pins, stylist, the
 * quantity popup and the main buy/sell/craft window) into static fields of the partial ShopMenu
 * class. A single static Init call does all the loading through the supplied ContentManager, one
 * Content.Load per field, in a fixed top-to-bottom order. Because the fields are static, every
 * ShopMenu instance shares them, and they hold nothing until Init has run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public partial class ShopMenu
    {
        #region Init
        /// <summary>
        /// Static, so it runs without a ShopMenu instance and fills fields shared by all instances.
        /// Each asset name is resolved relative to the manager's RootDirectory and given without a
        /// file extension. If an asset is missing, Content.Load throws, Init stops at that line,
        /// and every field after it keeps whatever value it had before the call. ContentManager
        /// caches assets by name, so calling Init again with the same manager reassigns the same
        /// texture instances rather than loading copies.
        /// </summary>
        public static void Init(ContentManager Content)
        {
            // These buttons live in the Pet Specials folder but are stored in general-purpose
            // fields, so other sub-screens can draw them too.
            txOK = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Pet Specials/button_ok");
            txBack = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Pet Specials/button_back");
            // This one comes from the HUD folder rather than the shop folders, so the asset is
            // shared with HUD code that loads the same name through this manager's cache.
            txQuickLevelBox = Content.Load<Texture2D>("GUI/HUD/quicklevel");
            #region Pet Select
            // Pet selection uses a portrait frame, a background and one entry image per selection
            // state.
            txPetSelect_Portrait = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Pet Specials/petselect_portrait");
            txPetSelect_Bkg = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Pet Specials/petselect_bg");
            // The unselected and selected entry states are two separate textures, not one image
            // tinted at draw time.
            txPetSelect_EntryNotSelected = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Pet Specials/petselect_ruta");
            txPetSelect_EntrySelected = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Pet Specials/petselect_ruta02");
            #endregion
            #region Pet Feed
            // The pet feed screen's title, level display, item list with its scroll bar, and name
            // bar and rename box all load from the same Pet Specials folder.
            txPetTitle = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Pet Specials/title");
            txPetLevel = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Pet Specials/level");
            txPetItemList = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Pet Specials/itemlist");
            txPetItemList_Scroll = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Pet Specials/scroll");
            txPetNameBar = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Pet Specials/namebar");
            txPetNewName = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Pet Specials/newname");
            // There is one stat image per pet stat: crit, damage, health, mana and speed.
            txPetFeed_Crit = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Pet Specials/stats_crit");
            txPetFeed_Damage = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Pet Specials/stats_damage");
            txPetFeed_Health = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Pet Specials/stats_health");
            txPetFeed_Mana = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Pet Specials/stats_mana");
            txPetFeed_Speed = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Pet Specials/stats_speed");
            #endregion
            #region Potions
            // The potion assignment screen is built from directional arrows, a lock overlay, a
            // main panel, a top panel and its separate title text.
            txPotionAssign_ArrowLeft = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Potions/arrow_left");
            txPotionAssign_ArrowRight = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Potions/arrow_right");
            txPotionAssign_ArrowUp = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Potions/arrow_up");
            txPotionAssign_Lock = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Potions/lock");
            txPotionAssign_Main = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Potions/main");
            txPotionAssign_Top = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Potions/top");
            txPotionAssign_Title = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Potions/toptext");
            // Each potion effect has its own icon, ten in total, each loaded into its own field.
            txPotionIcon_Arrow = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Potions/icon_arrow");
            txPotionIcon_Chicken = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Potions/icon_chicken");
            txPotionIcon_Crit = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Potions/icon_crit");
            txPotionIcon_Damage = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Potions/icon_damage");
            txPotionIcon_Gold = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Potions/icon_gold");
            txPotionIcon_Health = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Potions/icon_health");
            txPotionIcon_Loot = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Potions/icon_loot");
            txPotionIcon_Speed = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Potions/icon_speed");
            txPotionIcon_Spirit = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Potions/icon_spirit");
            txPotionIcon_Lightning = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Potions/icon_lightning");
            #endregion
            #region Bishop
            // The bishop challenge assets come from the roguelike HUD folder, not the shop
            // folders. There is one background plus one image per challenge.
            txBishopChallenges_Bkg = Content.Load<Texture2D>("GUI/HUD/Roguelike/Bishop/bkg");
            txBishopChallenges_Challenge_AllElites = Content.Load<Texture2D>("GUI/HUD/Roguelike/Bishop/elites");
            txBishopChallenges_Challenge_Blind = Content.Load<Texture2D>("GUI/HUD/Roguelike/Bishop/blind");
            txBishopChallenges_Challenge_NoLevels = Content.Load<Texture2D>("GUI/HUD/Roguelike/Bishop/nolevel");
            txBishopChallenges_Challenge_NoLevelsAllElites = Content.Load<Texture2D>("GUI/HUD/Roguelike/Bishop/elitelevel");
            txBishopChallenges_Challenge_SRankOrDie = Content.Load<Texture2D>("GUI/HUD/Roguelike/Bishop/timing");
            #endregion
            #region Dojo
            // The dojo screen uses a background, an entry backing, a lock and a star, followed by
            // one image per training challenge.
            txShieldTraining_Bkg = Content.Load<Texture2D>("GUI/HUD/Roguelike/Dojo/bkg");
            txShieldTraining_Entry = Content.Load<Texture2D>("GUI/HUD/Roguelike/Dojo/entrybkg");
            txShieldTraining_Lock = Content.Load<Texture2D>("GUI/HUD/Roguelike/Dojo/lock");
            txShieldTraining_Star = Content.Load<Texture2D>("GUI/HUD/Roguelike/Dojo/star");
            // Several challenges map onto numbered assets base01 to base08 in field order, and the
            // others map onto individually named files. Changing the order of these lines does not
            // change which file each field gets, because the mapping is set by the strings.
            txShieldTraining_Challenge_PillarMountains = Content.Load<Texture2D>("GUI/HUD/Roguelike/Dojo/base01");
            txShieldTraining_Challenge_DoubleBee = Content.Load<Texture2D>("GUI/HUD/Roguelike/Dojo/bee");
            txShieldTraining_Challenge_Evergrind = Content.Load<Texture2D>("GUI/HUD/Roguelike/Dojo/base02");
            txShieldTraining_Challenge_Halloween = Content.Load<Texture2D>("GUI/HUD/Roguelike/Dojo/base03");
            txShieldTraining_Challenge_Jacks = Content.Load<Texture2D>("GUI/HUD/Roguelike/Dojo/jack");
            txShieldTraining_Challenge_FlyingFortress = Content.Load<Texture2D>("GUI/HUD/Roguelike/Dojo/base04");
            txShieldTraining_Challenge_Seasonne = Content.Load<Texture2D>("GUI/HUD/Roguelike/Dojo/base05");
            txShieldTraining_Challenge_Marino = Content.Load<Texture2D>("GUI/HUD/Roguelike/Dojo/marino");
            txShieldTraining_Challenge_SmashieBashie = Content.Load<Texture2D>("GUI/HUD/Roguelike/Dojo/smash");
            txShieldTraining_Challenge_SeasonTemple = Content.Load<Texture2D>("GUI/HUD/Roguelike/Dojo/base06");
            txShieldTraining_Challenge_MtBloom = Content.Load<Texture2D>("GUI/HUD/Roguelike/Dojo/base07");
            txShieldTraining_Challenge_TaiMing = Content.Load<Texture2D>("GUI/HUD/Roguelike/Dojo/base08");
            #endregion
            #region Farm
            // The farm screens come as background and entry pairs: one pair for the buy/swap lure
            // list and one for the amount selector.
            txFarmBuySwapPetLure_Bkg = Content.Load<Texture2D>("GUI/HUD/Roguelike/Farm/Farm_PetFoodBkg");
            txFarmBuySwapPetLure_Entry = Content.Load<Texture2D>("GUI/HUD/Roguelike/Farm/Farm_PetFoodEntry");
            // Here the entry is loaded before the background, the reverse of the pair above. Order
            // matters only for which fields are already set if a load throws.
            txFarmSetAmount_Entry = Content.Load<Texture2D>("GUI/HUD/Roguelike/Farm/Farm_PetAmountEntry");
            txFarmSetAmount_Bkg = Content.Load<Texture2D>("GUI/HUD/Roguelike/Farm/Farm_PetAmountBkg");
            #endregion
            #region Lumber
            // The main lumber window and the owned window are separate background images.
            txLumberMainWindow = Content.Load<Texture2D>("GUI/InGameMenu/Shop/lumberBG");
            txLumberOwnedWindow = Content.Load<Texture2D>("GUI/InGameMenu/Shop/lumberBG02");
            #endregion

            #region Transmute
            // These are the transmute screen's arrow, skill point graphic and background.
            txTransmute_Arrow = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Transmute/Arrow");
            txTransmute_BlueSkillPoint = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Transmute/BlueSkillPoint");
            // This talent point image comes from the item drop appearance folder, not the shop
            // folder. Through the content cache it is the same texture instance as any other load
            // of that name by this manager.
            txTransmute_TalentPoint = Content.Load<Texture2D>("Items/DropAppearance/talentorb");
            txTransmute_Bkg = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Transmute/TransmuteBkg");
            #endregion
            #region Seeds
            // The seeds screen has a background, an entry image and a gold display panel.
            txSeeds_Bkg = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Seeds/BG");
            txSeeds_Entry = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Seeds/pot_cacute");
            txSeeds_Gold = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Seeds/yourmoney");
            #endregion
            #region Pins
            // The pin information backing is loaded from the HUD pins folder.
            txPins_Info = Content.Load<Texture2D>("GUI/HUD/Pins/InfoBgB");
            #endregion
            #region Stylist
            // The stylist screen has two content panels, one for haircuts and one for colour
            // swaps, each with its own title texture.
            txStylistMenuHaircutContent = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Stylist Specials/content");
            txStylistMenuColorSwapContent = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Stylist Specials/content2");
            txStylistHaircutTitle = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Stylist Specials/haircut");
            txStylistColorSwapTitle = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Stylist Specials/colorswap");
            txStylistFacebox = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Stylist Specials/facebox");
            // The face boxes and colour picks each have a base texture and a separate selected
            // frame texture.
            txStylistFaceboxSelected = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Stylist Specials/facebox_selectedframe");
            txStylistColorPick = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Stylist Specials/colorpick");
            txStylistColorPickSelected = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Stylist Specials/colorpick_selectedframe");
            txStylistPreviewBox = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Stylist Specials/previewbox");
            #endregion
            #region PreMenu & Quantity
            // These cover the quantity popup and the pre-menu box, which loads as top, middle and
            // bottom pieces rather than one fixed image.
            txShopMenuHowManyPopup = Content.Load<Texture2D>("GUI/InGameMenu/Shop/howmany");
            // The three pre-menu pieces are separate textures, so the box is not limited to a
            // single baked-in height.
            txPreMenuTop = Content.Load<Texture2D>("GUI/InGameMenu/Shop/premenu_boxtop");
            txPreMenuMid = Content.Load<Texture2D>("GUI/InGameMenu/Shop/premenu_boxmid");
            txPreMenuBot = Content.Load<Texture2D>("GUI/InGameMenu/Shop/premenu_boxbot");
            txShopMenuScrollBkg = Content.Load<Texture2D>("GUI/InGameMenu/Shop/shop_scroll");
            txPreMenuSellMisc_GoldIcon = Content.Load<Texture2D>("GUI/InGameMenu/Shop/icon_gold");
            txPreMenuSellMisc_ItemIcon = Content.Load<Texture2D>("GUI/InGameMenu/Shop/icon_miscitems");
            #endregion
            #region Shop
            // The main shop window uses a background, a gold box, a character image and a preview
            // arrow.
            txShopMenuBkg = Content.Load<Texture2D>("GUI/InGameMenu/Shop/mainbox");
            txShopMenuGoldBox = Content.Load<Texture2D>("GUI/InGameMenu/Shop/gold");
            txShopMenuPeng = Content.Load<Texture2D>("GUI/InGameMenu/Shop/peng");
            txShopMenuPreviewArrow = Content.Load<Texture2D>("GUI/InGameMenu/Shop/preview arrow");
            txShopMenuCategoryTop = Content.Load<Texture2D>("GUI/InGameMenu/Shop/category_top");
            txShopMenuPreviewTop = Content.Load<Texture2D>("GUI/InGameMenu/Shop/preview_top");
            // The preview top comes in three variants: with text, without text (preview_top2) and
            // transparent. Each keeps its own field, so switching variants at draw time needs no
            // reload.
            txShopMenuPreviewTop_NoText = Content.Load<Texture2D>("GUI/InGameMenu/Shop/preview_top2");
            txShopMenuPreviewMid = Content.Load<Texture2D>("GUI/InGameMenu/Shop/preview_mid");
            txShopMenuPreviewBot = Content.Load<Texture2D>("GUI/InGameMenu/Shop/preview_bot");
            // The transparent preview set repeats the top, middle and bottom split of the opaque
            // set, so the two can be swapped piece for piece.
            txShopMenuPreviewTop_Transparent = Content.Load<Texture2D>("GUI/InGameMenu/Shop/preview_top_transparent");
            txShopMenuPreviewMid_Transparent = Content.Load<Texture2D>("GUI/InGameMenu/Shop/preview_mid_transparent");
            txShopMenuPreviewBot_Transparent = Content.Load<Texture2D>("GUI/InGameMenu/Shop/preview_bot_transparent");
            // One title texture exists for each shop mode: buy, sell and craft. These are the last
            // loads, so they are the first fields left unassigned if an earlier load fails.
            txShopMenuBuyTitle = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Buy");
            txShopMenuSellTitle = Content.Load<Texture2D>("GUI/InGameMenu/Shop/Sell");
            txShopMenuCraftTitle = Content.Load<Texture2D>("GUI/InGameMenu/Shop/craft");
            #endregion
        }
        #endregion
    }
}

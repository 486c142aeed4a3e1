/*
 * Declares, as one part of the ShopMenu class, a large set of static Texture2D references followed
 * by per-instance fields. The static textures are single slots shared by every ShopMenu object,
 * while the instance fields hold the state of one menu object. No field has an initializer, so
 * each starts at its language default until it is assigned: null for textures and strings, false
 * for bools, 0 for ints, and the underlying value 0 for enums.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
public partial class ShopMenu
{
    /// <summary>
    /// These texture fields are static, so each slot holds one reference that serves every ShopMenu
    /// instance at once. Assigning a slot changes what all instances see, and a slot that is never
    /// assigned stays null.
    /// </summary>
    public static Texture2D txPreMenuTop;
    public static Texture2D txPreMenuMid;
    public static Texture2D txPreMenuBot;
    public static Texture2D txPreMenuSellMisc_GoldIcon;
    public static Texture2D txPreMenuSellMisc_ItemIcon;

    public static Texture2D txShopMenuBkg;
    public static Texture2D txShopMenuGoldBox;
    public static Texture2D txShopMenuPeng;
    public static Texture2D txShopMenuPreviewArrow;
    public static Texture2D txShopMenuCategoryTop;
    public static Texture2D txShopMenuPreviewTop_NoText;
    public static Texture2D txShopMenuPreviewTop;
    public static Texture2D txShopMenuPreviewMid;
    public static Texture2D txShopMenuPreviewBot;
    public static Texture2D txShopMenuPreviewTop_Transparent;
    public static Texture2D txShopMenuPreviewMid_Transparent;
    public static Texture2D txShopMenuPreviewBot_Transparent;
    public static Texture2D txShopMenuBuyTitle;
    public static Texture2D txShopMenuSellTitle;
    public static Texture2D txShopMenuCraftTitle;
    public static Texture2D txShopMenuScrollBkg;
    public static Texture2D txShopMenuHowManyPopup;

    public static Texture2D txStylistMenuHaircutContent;
    public static Texture2D txStylistMenuColorSwapContent;
    public static Texture2D txStylistHaircutTitle;
    public static Texture2D txStylistColorSwapTitle;
    public static Texture2D txStylistFacebox;
    public static Texture2D txStylistFaceboxSelected;
    public static Texture2D txStylistColorPick;
    public static Texture2D txStylistColorPickSelected;
    public static Texture2D txStylistPreviewBox;

    public static Texture2D txPetSelect_Portrait;
    public static Texture2D txPetSelect_Bkg;
    public static Texture2D txPetSelect_EntryNotSelected;
    public static Texture2D txPetSelect_EntrySelected;
    public static Texture2D txPetTitle;
    public static Texture2D txPetLevel;
    public static Texture2D txPetItemList;
    public static Texture2D txPetItemList_Scroll;
    public static Texture2D txPetNameBar;
    public static Texture2D txPetNewName;
    public static Texture2D txPetFeed_Crit;
    public static Texture2D txPetFeed_Damage;
    public static Texture2D txPetFeed_Health;
    public static Texture2D txPetFeed_Mana;
    public static Texture2D txPetFeed_Speed;

    public static Texture2D txPotionAssign_Main;
    public static Texture2D txPotionAssign_Top;
    public static Texture2D txPotionAssign_Title;
    public static Texture2D txPotionAssign_Lock;
    public static Texture2D txPotionAssign_ArrowUp;
    public static Texture2D txPotionAssign_ArrowLeft;
    public static Texture2D txPotionAssign_ArrowRight;
    public static Texture2D txPotionIcon_Health;
    public static Texture2D txPotionIcon_Spirit;
    public static Texture2D txPotionIcon_Arrow;
    public static Texture2D txPotionIcon_Crit;
    public static Texture2D txPotionIcon_Speed;
    public static Texture2D txPotionIcon_Damage;
    public static Texture2D txPotionIcon_Chicken;
    public static Texture2D txPotionIcon_Gold;
    public static Texture2D txPotionIcon_Loot;
    public static Texture2D txPotionIcon_Lightning;

    public static Texture2D txBishopChallenges_Bkg;
    public static Texture2D txBishopChallenges_Challenge_NoLevels;
    public static Texture2D txBishopChallenges_Challenge_AllElites;
    public static Texture2D txBishopChallenges_Challenge_NoLevelsAllElites;
    public static Texture2D txBishopChallenges_Challenge_Blind;
    public static Texture2D txBishopChallenges_Challenge_SRankOrDie;

    public static Texture2D txShieldTraining_Bkg;
    public static Texture2D txShieldTraining_Entry;
    public static Texture2D txShieldTraining_Lock;
    public static Texture2D txShieldTraining_Star;
    public static Texture2D txShieldTraining_Challenge_PillarMountains;
    public static Texture2D txShieldTraining_Challenge_DoubleBee;
    public static Texture2D txShieldTraining_Challenge_Evergrind;
    public static Texture2D txShieldTraining_Challenge_Halloween;
    public static Texture2D txShieldTraining_Challenge_Jacks;
    public static Texture2D txShieldTraining_Challenge_FlyingFortress;
    public static Texture2D txShieldTraining_Challenge_Seasonne;
    public static Texture2D txShieldTraining_Challenge_Marino;
    public static Texture2D txShieldTraining_Challenge_SmashieBashie;
    public static Texture2D txShieldTraining_Challenge_SeasonTemple;
    public static Texture2D txShieldTraining_Challenge_MtBloom;
    public static Texture2D txShieldTraining_Challenge_TaiMing;

    public static Texture2D txFarmBuySwapPetLure_Bkg;
    public static Texture2D txFarmBuySwapPetLure_Entry;

    public static Texture2D txFarmSetAmount_Entry;
    public static Texture2D txFarmSetAmount_Bkg;

    public static Texture2D txLumberMainWindow;
    public static Texture2D txLumberOwnedWindow;

    public static Texture2D txTransmute_Bkg;
    public static Texture2D txTransmute_BlueSkillPoint;
    public static Texture2D txTransmute_TalentPoint;
    public static Texture2D txTransmute_Arrow;

    public static Texture2D txSeeds_Bkg;
    public static Texture2D txSeeds_Entry;
    public static Texture2D txSeeds_Gold;

    /// <summary>
    /// Like the groups above, each of these is a single static slot. A group of one field is still
    /// shared across all instances.
    /// </summary>
    public static Texture2D txPins_Info;

    public static Texture2D txQuickLevelBox;

    public static Texture2D txOK;
    public static Texture2D txBack;

    /// <summary>
    /// The fields from here on are instance fields, so two ShopMenu objects keep separate values.
    /// Each bool below starts false.
    /// </summary>
    public bool bInMenu;
    public NPCCodex.NPCTypes enOwnerNPC;
    /// <summary>
    /// Starts at 0, as do the other int fields below, until assigned.
    /// </summary>
    public int iShopPosition;
    public bool bInContentWindow;
    public Inventory.DisplayItem xSelectedItem;
    public bool bPauseIfPossible;
    public bool bArchieShop;
    public bool bBuyBackShop;
    public int iQuickLevelSelection;
    public int iQuickLevelScroll_Skills;
    public int iQuickLevelScroll_Talents;
    public bool bIsPetMenu;
    public int iScrollOffset;
    public Inventory.PreviewPair xPreviewPair;
    public Inventory.PreviewPair xPreviewPairSecondary;
    /// <summary>
    /// Enum fields start at underlying value 0. That value may or may not be a named member of the
    /// enum.
    /// </summary>
    public InGameMenu.InventoryView.CategorySorting enSelectedCategory;
    public ShopType enCurrentMenu;
    public int iPreMenuPosition;
    public int iPreMenuSelection;
    /// <summary>
    /// Starts null rather than empty, as do the other string fields below, so any reader must
    /// handle null until a value is set.
    /// </summary>
    public string sPortrait;
    public string sPortraitMood;
    public TextBatch xTextBatch;
    public bool bWelcomeMessageTranslated;
    public string sWelcomeMessage;
    public string sTalkDialogue;
    /// <summary>
    /// Starts at 0 on every new instance, since it has no initializer.
    /// </summary>
    public int iOpenCloseCounter;
    /// <summary>
    /// Unlike the static textures above, this is an instance field, so each menu can hold its own
    /// reference. It starts null.
    /// </summary>
    public Texture2D txTitleBox;
    public bool bTalkOnExit;
    public DialogueCharacterData xCharData;
}
}

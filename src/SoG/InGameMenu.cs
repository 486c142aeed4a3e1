/*
 * Holds the in-game menu's state: one nested class per tab, the entries of the bottom help bar,
 * and a large set of static textures. Init runs with the game's ContentManager, fills the static
 * texture fields and creates the two shared content managers. It must come before any help bar
 * width is measured or any menu is opened or closed. Enter reports the opening to the other
 * networked side, calls Game1's three sorting methods for the menu, builds the player preview on
 * first use, and picks the map location and pin cursor from the current game state. Exit only
 * starts the close and locks input, while TrueExit reports the close, sends each tab back to its
 * top level and unloads both shared content managers. PopupA is the small popup with a fade in and
 * out, and several tabs each own one.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace SoG
{
    public class InGameMenu
    {
        /// <summary>Menu actions a client sends the host (first byte), and the rogue-like ones (second byte).</summary>
        public enum NetworkMenuCommands : byte { RogueLikeMenuCommand }
        /// <summary>
        /// Both enums are byte-based and have one member each, so each member's value is 0.
        /// </summary>
        public enum RogueLikeMenuCommands : byte { Arcadia_AddingPetsCredentialsFromViewOnly }

        /// <summary>
        /// These are static, so every InGameMenu instance and any other reader share the same two
        /// colours, and assigning a new value to either changes it for all of them.
        /// </summary>
        public static Color cCoffeeColorBase = new Color(255, 226, 169);
        public static Color cCoffeeColorOutline = new Color(45, 25, 3);

        /// <summary>
        /// The pulse value starts at zero with a direction of 1, and nothing in this class changes
        /// either one, so whoever animates them owns both.
        /// </summary>
        public float fPulseAlpha = 0f;
        public int iPulseAlphaDir = 1;

        /// <summary>
        /// Enter sets bInGameMenu to true and TrueExit sets it to false. Both set bJustChangedState
        /// to true, and nothing in this class sets it back, so it stays true until something
        /// outside clears it. Exit touches neither field.
        /// </summary>
        public bool bInGameMenu, bJustChangedState;
        public bool bBusyLoadingPlayerAssets = false;

        public int iSavedItemSelect;
        public bool bHasLeveled;
        public int iSubemenuSelection;
        public Texture2D txCharBackground;
        /// <summary>
        /// Built on the first Enter of this menu instance and reused after that. Later Enter calls
        /// only refresh its hairdo colours and give it a new Camera.
        /// </summary>
        public PlayerRenderComponent xPlayerPreview;
        /// <summary>
        /// Enter puts the ghost cursor back at Vector2.Zero each time the menu opens.
        /// </summary>
        public Vector2 v2GhostCursorPos;
        public Vector2 v2CurrentOnScreenCursorPos;
        public Inventory.PreviewPair xPreviewPair;
        public Inventory.PreviewPair xPreviewPairSecondary;

        /// <summary>
        /// Built when the menu object is constructed, so it captures whatever FontManager.Reg7
        /// holds at that moment. The font properties further down differ: they read FontManager
        /// again on every access.
        /// </summary>
        public TextBatch xHelpWindowTextBatch = new TextBatch(FontManager.Reg7, "", Color.White, -1);

        /// <summary>
        /// Both managers are static and created by Init, so every menu instance shares them.
        /// TrueExit unloads both each time the menu closes, so anything loaded through them lasts
        /// for one opening only.
        /// </summary>
        public static ContentManager contTempAssetManager;
        public static QueuableContentManager xQueueContent;

        /// <summary>
        /// Main is -1 so that the tabs themselves count up from 0: Character is 0, Equip is 1, and
        /// so on up to Pins at 8. Enter and TrueExit both put enCurrentView back to Main.
        /// </summary>
        public enum BaseView
        {
            Main = -1,
            Character,
            Equip,
            Inventory,
            Crafting,
            Skills,
            Journal,
            Map,
            System,
            Pins
        }

        /// <summary>
        /// The three left-panel strings start empty. The backing field _sLeftInfoTextID is public,
        /// and writing it directly skips the override reset that the property below performs.
        /// </summary>
        public string sLeftInfoTitleID = "";
        public string _sLeftInfoTextID = "";
        public string sLeftInfoTextOverride = "";
        /// <summary>
        /// Setting the ID always clears sLeftInfoTextOverride first, so an override only lasts
        /// until the next ID is set. For example, if an override is assigned and then a new ID, the
        /// override ends up empty. To show an override, set the ID first and the override after it.
        /// </summary>
        public string sLeftInfoTextID
        {
            get { return _sLeftInfoTextID; }
            set { sLeftInfoTextOverride = ""; _sLeftInfoTextID = value; }
        }

        public BaseView enCurrentView = BaseView.Main;

        #region SUBVIEWS
        /// <summary>
        /// TopView carries the opening and closing state of the whole menu. Enter sets bIsEntering,
        /// clears bIsExiting and puts fEntireMenuAppear back to 0. Exit sets bIsExiting and clears
        /// bIsEntering, and its early return on bIsExiting makes a second call do nothing.
        /// </summary>
        public TopView xTopView = new TopView();
        public class TopView
        {
            public BaseView enSelectedMainView;
            public float fEntireMenuAppear = 0.0f;
            public bool bIsExiting = false;
            public bool bIsEntering = false;

            public float fSelectProgressLol = 1f;
        }
        #endregion

        #region SUBVIEWS
        public InventoryView xInventoryView = new InventoryView();
        public class InventoryView
        {
            /// <summary>
            /// The values are fixed explicitly, from QuickSlot at 0 to ShieldStyle at 12, with None
            /// at -1. Because of that, stored or compared numbers keep their meaning if the members
            /// are reordered in the source. WeaponsStyle and ShieldStyle come after the accessories
            /// by number, even though they pair with Weapons and Shield.
            /// </summary>
            public enum EquipOverride
            {
                None = -1,
                QuickSlot = 0,
                Weapons = 1,
                Shield = 2,
                Armor = 3,
                Shoes = 4,
                Hat = 5,
                HatStyle = 6,
                Facegear = 7,
                FacegearStyle = 8,
                AccessoryA = 9,
                AccessoryB = 10,
                WeaponsStyle = 11,
                ShieldStyle = 12,
            }

            /// <summary>
            /// Levels run from Top (0) to ItemContext (4) in the order written. TrueExit returns
            /// the inventory tab to Top, so after a close the tab starts again at the top rather
            /// than inside a category, list or item menu.
            /// </summary>
            public enum MenuLevel
            {
                Top = 0,
                Category,
                Sorting,
                Inventory,
                ItemContext
            }

            public MenuLevel enMenuLevel;

            /// <summary>
            /// New is both the first member and the starting value of enSorting. Nothing in this
            /// class changes or resets the sort, so the player's choice is kept across menu closes.
            /// </summary>
            public enum ItemSorting
            {
                New,
                Best,
                ABC,
            }
            public ItemSorting enSorting = ItemSorting.New;

            /// <summary>
            /// These members match CraftingView.CategorySorting by number only from All to
            /// Accessories (0 to 10) and at Misc (12). Number 11 is KeyItems here but Furniture
            /// there, and the Furniture_ members from 13 upward have no counterpart there.
            /// Converting between the two enums by number therefore keeps the meaning only for
            /// those shared values.
            /// </summary>
            public enum CategorySorting
            {
                All,
                Consumables,
                Hats,
                Facegear,
                OneHanded,
                TwoHanded,
                AllWeapons,
                Shields,
                Armor,
                Shoes,
                Accessories,
                KeyItems,
                Misc,
                Furniture_BigStuff,
                Furniture_Carpets,
                Furniture_Chairs,
                Furniture_Decoration,
                Furniture_Floors,
                Furniture_Surfaces,
                Furniture_WallPapers,
                Furniture_WallDecor,
            }
            /// <summary>
            /// Starts at All (0), the enum's default value, and TrueExit does not reset it, so the
            /// last category picked is kept.
            /// </summary>
            public CategorySorting enSelectedCategory;

            /// <summary>
            /// Created empty along with the view. Nothing in this class replaces the list object
            /// itself.
            /// </summary>
            public List<Inventory.DisplayItem> lxSortedInventoryView = new List<Inventory.DisplayItem>();

            /// <summary>
            /// TrueExit resets none of these positions or offsets; it clears only bInRecipeLibrary.
            /// The inventory cursor and scroll therefore stay where the player left them across
            /// closes.
            /// </summary>
            public int iInventoryPosition;
            public int iScrollOffset = 0;
            public int iRecipeScrollOffset = 0;
            public bool bInRecipeLibrary = false;
            public int iInRecipePosition = 0;
            public int iInRecipeHorizontalPosition = 0;

            public List<Crafting.CraftSystem.DisplayRecipe> lxFoundRecipes = new List<Crafting.CraftSystem.DisplayRecipe>();

            /// <summary>
            /// TrueExit sets this back to None, so an equip choice started from the inventory does
            /// not carry into the next opening.
            /// </summary>
            public EquipOverride enEquipOverride = EquipOverride.None;
            /// <summary>
            /// TrueExit closes this popup by setting iPopupVariant to -1 directly. That shuts it at
            /// once, without the fade that ExitPopup would start, and leaves iPopupFade and
            /// iPopupPosition as they were.
            /// </summary>
            public PopupA xPopup = new PopupA();
        }

        /// <summary>
        /// Null is the starting item. Nothing in this class changes it or the list below.
        /// </summary>
        public ItemCodex.ItemTypes enSelectedItem = ItemCodex.ItemTypes.Null;
        public List<ItemCodex.ItemTypes> lxCurrentItemView = new List<ItemCodex.ItemTypes>();

        public EquipmentView xEquipmentView = new EquipmentView();
        public class EquipmentView
        {
            /// <summary>
            /// None is -1, so QuickSlotSpell gets 0 and QuickSlotItem gets 1, counting on from the
            /// member before.
            /// </summary>
            public enum EquipOverride
            {
                None = -1,
                QuickSlotSpell,
                QuickSlotItem
            }

            public EquipOverride enEquipOverride = EquipOverride.None;
            /// <summary>
            /// -1 means no ghost cursor. It is the starting value, and TrueExit sets it back.
            /// </summary>
            public int iGhostCursorPosition = -1;

            /// <summary>Values of iSelectedGroup: the gear (weapons first) and the quick slots.</summary>
            public enum EquipGroups { Weapons = 0, QuickSlots = 1 }

            /// <summary>
            /// TrueExit puts the group back to 0 (the Weapons group), clears bInGroup and sets
            /// iCursorPosition to 0. It leaves iLastGearRow and iLastGearColumn alone, so the last
            /// gear cell is remembered across closes.
            /// </summary>
            public int iSelectedGroup = 0;
            public bool bInGroup = false;
            public int iCursorPosition = 0;
            public bool bActionKeyReleased;
            public int iLastGearRow = 0;
            public int iLastGearColumn = 0;

            public string sFailedKeyBind = "";
            /// <summary>
            /// TrueExit closes this popup at once by setting iPopupVariant to -1, in the same way
            /// as the inventory popup.
            /// </summary>
            public PopupA xPopup = new PopupA();

            public List<Inventory.DisplayItem> lxSortedInventoryView = new List<Inventory.DisplayItem>();
        }

        public CharacterView xCharacterView = new CharacterView();
        public class CharacterView
        {
            /// <summary>
            /// TrueExit resets all three fields and starts the popup's fade-out. The character tab
            /// therefore reopens with box 0 selected and outside the stat box.
            /// </summary>
            public bool bInStatBox = false;
            public int iSelectedBox = 0;
            public int iCursorPosition = 0;
            public PopupA xPopup = new PopupA();
            /// <summary>
            /// True only when box 2 is selected. Because TrueExit sets iSelectedBox to 0, the pet
            /// is never selected at the start of a new opening.
            /// </summary>
            public bool bPetSelected
            {
                get { return iSelectedBox == 2; }
            }
        }
        

        public SkillView xSkillView = new SkillView();
        public class SkillView
        {
            /// <summary>
            /// None (-1) and SlotBot (0) are the only two values, and TrueExit puts enEquipOverride
            /// back to None.
            /// </summary>
            public enum EquipOverride
            {
                None = -1,
                SlotBot = 0,
            }
            /// <summary>
            /// MeleeSkills is both the first member and the starting category. TrueExit does not
            /// reset the category, so the last one picked is kept.
            /// </summary>
            public enum CategorySorting
            {
                MeleeSkills,
                MagicSkills,
                SupportSkills,
                GeneralTalents,
                MeleeTalents,
                MagicTalents,
                Unique
            }
            public CategorySorting enSelectedCategory = CategorySorting.MeleeSkills;

            public int iSelectedTree = 0;
            /// <summary>
            /// TrueExit sets this back to 0 on every close.
            /// </summary>
            public int iChargeUnlocked = 0;

            public int iInTreePosition = 0;
            public int iScrollOffset = 0;
            public int iScrollOffsetDetailContent = 0;
            public int iLolHeight = 0;
            public int iRememberPos = 0;
            public bool bInDetailsHehe = false;
            /// <summary>
            /// TrueExit returns the tab to Top and also clears bInDetailsHehe, so the skill tab
            /// never reopens inside a tree or on its details page. iSelectedTree and the scroll
            /// offsets are not reset there.
            /// </summary>
            public enum MenuLevel
            {
                Top = 0,
                Category,
                Tree,
                InTree
            }
            public MenuLevel enMenuLevel = MenuLevel.Top;
            public EquipOverride enEquipOverride = EquipOverride.None;

            /// <summary>
            /// -1 means no skill was just levelled. It starts there, and TrueExit puts it back.
            /// </summary>
            public int iJustLeveledSkill = -1;

            public SpellDescription xSelectedSpell = new SpellDescription();

            /// <summary>
            /// Only the constructor below fills these three lists, once for each SkillView. Nothing
            /// in this class adds to them or removes from them later.
            /// </summary>
            public List<SpellCodex.SpellTypes> lenGeneralTalentDisplayOrder = new List<SpellCodex.SpellTypes>();
            public List<SpellCodex.SpellTypes> lenMeleeTalentDisplayOrder = new List<SpellCodex.SpellTypes>();
            public List<SpellCodex.SpellTypes> lenMagicTalentDisplayOrder = new List<SpellCodex.SpellTypes>();

            /// <summary>
            /// TrueExit replaces this popup with a new PopupA instead of closing it. That drops the
            /// variant, fade, position and option list all at once, with no fade-out.
            /// </summary>
            public PopupA xPopup = new PopupA();
            /// <summary>
            /// Fills the three talent lists in the order of the Add calls, and that is the order
            /// each list keeps. The result is 21 general talents, 15 melee talents and 15 magic
            /// talents. Nothing here checks for a talent added twice or added to more than one
            /// list; it stays in the list as written.
            /// </summary>
            public SkillView()
            {
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Adaptable);
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Tenacious);
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_General_HealthInsurance);
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Endurance);
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_General_Metabolism);
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Surgeon);
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Brutality);
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_General_UtilityFlow);
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_General_GotYouCovered);
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_LastStand);
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_General_SteadyDefense);
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_General_LadyLuck);
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_General_QuickShot);
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_General_AmmoScavenger);
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Multitasking);
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_ShieldBearer);
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_General_KineticEnergy);
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_General_EfficientCounter);
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_QuickReflexes);
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_FineTaste);
                lenGeneralTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_General_Alchemist);

                lenMeleeTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Strength);
                lenMeleeTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Fencer);
                lenMeleeTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Brawler);
                lenMeleeTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_BurningWeapon);
                lenMeleeTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_ChillyTouch);
                lenMeleeTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_SecondWind);
                lenMeleeTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Melee_KnowledgeIsPower);
                lenMeleeTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Wit);
                lenMeleeTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_LastBreath);
                lenMeleeTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Backhander);
                lenMeleeTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_InsultToInjury);
                lenMeleeTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Melee_BloodThirst);
                lenMeleeTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Melee_ComboStarter);
                lenMeleeTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Melee_SuddenStrike);
                lenMeleeTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Melee_Riposte);

                lenMagicTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Intelligence);
                lenMagicTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Magic_FastTalker);
                lenMagicTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_ArcaneCharge);
                lenMagicTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Prismatic);
                lenMagicTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Battlemage);
                lenMagicTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Magic_Concentration);
                lenMagicTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Turtle);
                lenMagicTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Magic_SoulEater);
                lenMagicTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Magic_Specialist);
                lenMagicTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_LastSpark);
                lenMagicTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Magic_WandMaster);
                lenMagicTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_ArcaneCollar);
                lenMagicTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_CripplingBlast);
                lenMagicTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_Manaburn);
                lenMagicTalentDisplayOrder.Add(SpellCodex.SpellTypes._Talent_SnapCast);
            }

            public class SpellPreviewInfo
            {
                public string sBasicCompare;
                public string sManaCost;
                public string sSkillPointCost;
            }
        }
     
        public CraftingView xCraftingView = new CraftingView();
        public class CraftingView
        {
            /// <summary>
            /// This enum has a single Furniture member in place of the inventory's seven Furniture_
            /// members, and it has no KeyItems.
            /// </summary>
            public enum CategorySorting
            {
                All,
                Consumables,
                Hats,
                Facegear,
                OneHanded,
                TwoHanded,
                AllWeapons,
                Shields,
                Armor,
                Shoes,
                Accessories,
                Furniture,
                Misc
            }
            public CategorySorting enSelectedCategory;

            public enum ItemSorting
            {
                BestOfAll,
                BestCompleted,
                ABC,
            }
            /// <summary>
            /// BestCompleted is the starting sort, not the first member, BestOfAll. It is never
            /// reset in this class, so a changed sort lasts across closes.
            /// </summary>
            public ItemSorting enSorting = ItemSorting.BestCompleted;

            /// <summary>
            /// TrueExit puts the crafting tab back at Top and sets iInContentPosition to 0. It does
            /// not reset iScrollOffset or the selected category.
            /// </summary>
            public enum MenuLevel
            {
                Top = 0,
                Category,
                Sorting,
                Inventory,
                CraftPopup
            }
            public MenuLevel enMenuLevel;

            /// <summary>
            /// Starts false and is not reset on close, so the player's choice to hide discovered
            /// recipes is kept between openings.
            /// </summary>
            public bool bHideDiscovered = false;

            public int iInContentPosition = 0;
            public int iScrollOffset = 0;

            public int iCraftPopupPosition = 0;
            public int iCraftPopupHorizontal = 0;
            /// <summary>
            /// TrueExit sets fPopupAppear and fPopupAlpha to 0 but not fPopupScale, which keeps
            /// whatever value it last had (starting from 1).
            /// </summary>
            public float fPopupAppear = 0f;
            public float fPopupAlpha = 0f;
            public float fPopupScale = 1f;

            public List<Crafting.CraftSystem.DisplayRecipe> lxSortedCraftingView = new List<Crafting.CraftSystem.DisplayRecipe>();

            /// <summary>
            /// TrueExit calls ExitPopup on this popup, which only starts a fade-out. The popup
            /// keeps its variant until StandardUpdate has run five more times.
            /// </summary>
            public PopupA xPopup = new PopupA();
        }
     

        public JournalView xJournalView = new JournalView();
        public class JournalView
        {
            /// <summary>
            /// The selected category is not reset on close. TrueExit does, however, set the level
            /// to Top and all four positions and offsets below to 0.
            /// </summary>
            public enum Categories
            {
                ActiveQuests,
                CompletedQuests,
                Maps,
                CodexAchievements,
                CodexEnemies,
                CardAlbum,
            }
            public Categories enSelectedCategory;

            public enum MenuLevel
            {
                Top = 0,
                Category,
                Content,
                Details
            }
            public MenuLevel enMenuLevel = MenuLevel.Top;
            
            public int iInContentSubPosition = 0;
            public int iInContentPosition = 0;
            public int iScrollOffsetTopContent = 0;
            public int iScrollOffsetDetailContent = 0;

            /// <summary>
            /// Both start null. Enter creates the sprite on the first opening, gives it a Camera,
            /// and keeps it for later openings. The background texture is not set in this class.
            /// </summary>
            public AnimatedRenderComponent xEnemyCharSprite = null;
            public Texture2D xEnemyCharBackground = null;
            public List<NPCDescription> lxSortedNPCDescriptions = new List<NPCDescription>();
        }
        #endregion END OF SUBVIEWS
                
        public SystemView xSystemView = new SystemView();
        public class SystemView
        {
            public enum Categories
            {
                OptionsVideo, 
                OptionsAudio, 
                OptionsGame, 
                Controls, 
                SaveAndQuit,
                EndRun
            }
            public Categories enSelectedCategory;

            public enum MenuLevel
            {
                Top = 0,
                Category,
                Content
            }
            /// <summary>
            /// TrueExit resets the level to Top and iInContentPosition to 0. It keeps
            /// iInContentSubPosition, both scroll offsets and the selected category.
            /// </summary>
            public MenuLevel enMenuLevel = MenuLevel.Top;
            
            public int iInContentSubPosition = 0;
            public int iInContentPosition = 0;
            public int iScrollOffsetTopContent = 0;
            public int iScrollOffsetDetailContent = 0;

            /// <summary>
            /// Starts at 2, but Enter overwrites this field and enSelectedFullScreen with the
            /// current options every time the menu opens. The default only holds before the first
            /// Enter.
            /// </summary>
            public int iSelectedZoomLevel = 2;
            public Options.FullScreenOption enSelectedFullScreen;

            /// <summary>
            /// Neither field is set anywhere in this class, so both stay null here.
            /// </summary>
            public AnimatedRenderComponent xEnemyCharSprite = null;
            public Texture2D xEnemyCharBackground = null;
        }

        public MapView xMapView = new MapView();
        public class MapView
        {
            /// <summary>
            /// Eighteen locations, numbered from StartingTon (0) to PortTown (17). Enter picks one
            /// from the current zone number.
            /// </summary>
            public enum Locations
            {
                StartingTon,
                PillarMountains,
                EverelmeVost,
                EvergrindCity,
                EvergrindSouth,
                EvergrindWest,
                PumpkinWoods,
                MountBloom,
                FlyingTemple_Forest,
                FlyingTemple_Temple,
                Winterland,
                SantaFae,
                SeasonChangeTemple,
                TaiMing,
                ZhamlaRuins,
                Desert,
                GhostShip,
                PortTown
            }
            public Locations enSelectedLocation = Locations.StartingTon;

            public enum MenuLevel
            {
                Top = 0,
                Content
            }
            /// <summary>
            /// TrueExit puts the map back at Top. The selected location is not reset there, and the
            /// next Enter may overwrite it.
            /// </summary>
            public MenuLevel enMenuLevel = MenuLevel.Top;

            public int iMoveDirection = 0;
        }

        public PinView xPinView = new PinView();
        public class PinView
        {
            /// <summary>
            /// Enter rebuilds lxEquippedBadges and moves iCursorPosition only in RogueLike mode; in
            /// other modes both keep their old values. bInMenu is not touched in this class.
            /// </summary>
            public int iCursorPosition = 0;
            public List<Watchers.PlaceBadgeWatcher.BadgeRender> lxEquippedBadges = new List<Watchers.PlaceBadgeWatcher.BadgeRender>();
            public bool bInMenu = false;
        }


        /// <summary>
        /// Stores the array itself, not a copy, so a caller that passes its own array and edits it
        /// later changes the bar too. With no arguments, C# passes an empty array; passing null
        /// explicitly stores null.
        /// </summary>
        public void ChangeBotHelpBar(params HelpBarBotEntry[] axNewEntries)
        {
            axEntriesBot = axNewEntries;
        }
        /// <summary>
        /// Starts as an empty array rather than null, so a loop over it before the first
        /// ChangeBotHelpBar call simply finds no entries.
        /// </summary>
        public HelpBarBotEntry[] axEntriesBot = new HelpBarBotEntry[0];
        public class HelpBarBotEntry
        {
            public GameButton xButton;
            public string sAction;
            public string sKeyString;
            public bool bIsTranslated;
            /// <summary>
            /// sKeyString is taken from xButton.ToString() once, here, and never recomputed, so it
            /// keeps the text the button gave at construction. A null button throws a
            /// NullReferenceException at that call.
            /// </summary>
            public HelpBarBotEntry(GameButton xButton, string sAction, bool bIsTranslated)
            {
                this.xButton = xButton;
                this.sAction = sAction;
                this.sKeyString = xButton.ToString();
                this.bIsTranslated = bIsTranslated;
            }

            /// <summary>
            /// Returns the pixel width one entry needs in the help bar. When an icon or key texture
            /// is drawn, the width is the action text width plus 31 plus the texture width. When no
            /// key texture exists, it is the key text width plus the action text width plus 36. The
            /// textures are static fields loaded by Init; before Init they are null, and reading
            /// their Width throws.
            /// </summary>
            public float MeasureWidth(bool bGamepad, SpriteFont font)
            {
                // With a gamepad, the icon is chosen by button from ten cases, and any button not
                // named (a D-pad direction, for example) falls through to the LT icon. An action
                // text 40 pixels wide with a 16-pixel icon measures 40 + 30 + 1 + 16 = 87.
                if (bGamepad)
                {
                    Texture2D txIcon;
                    if (xButton.Button == Buttons.A)
                        txIcon = txWindow_HelpBarBot_Xbox_A;
                    else if (xButton.Button == Buttons.B)
                        txIcon = txWindow_HelpBarBot_Xbox_B;
                    else if (xButton.Button == Buttons.X)
                        txIcon = txWindow_HelpBarBot_Xbox_X;
                    else if (xButton.Button == Buttons.Y)
                        txIcon = txWindow_HelpBarBot_Xbox_Y;
                    else if (xButton.Button == Buttons.Start)
                        txIcon = txWindow_HelpBarBot_Xbox_Start;
                    else if (xButton.Button == Buttons.Back)
                        txIcon = txWindow_HelpBarBot_Xbox_Back;
                    else if (xButton.Button == Buttons.RightShoulder)
                        txIcon = txWindow_HelpBarBot_Xbox_RB;
                    else if (xButton.Button == Buttons.LeftShoulder)
                        txIcon = txWindow_HelpBarBot_Xbox_LB;
                    else if (xButton.Button == Buttons.RightTrigger)
                        txIcon = txWindow_HelpBarBot_Xbox_RT;
                    else
                        txIcon = txWindow_HelpBarBot_Xbox_LT;

                    float fWidth = txIcon.Width;
                    return font.MeasureString(sAction).X + 30 + 1 + fWidth;
                }

                // On a keyboard, a key that has its own texture is measured the same way as a
                // gamepad icon. Without one, the key's name text is measured instead: a key text 6
                // pixels wide and an action 40 pixels wide give 6 + 40 + 30 + 6 = 82.
                Texture2D txTexture = Utility.GetTextureFromKeyboardKey(xButton.Key);
                if (txTexture != null)
                {
                    return font.MeasureString(sAction).X + 30 + 1 + txTexture.Width;
                }
                else
                {
                    return font.MeasureString(sKeyString).X + font.MeasureString(sAction).X + 30 + 6;
                }
            }
        }

        #region DYNAMIC FONTS
        /// <summary>
        /// Each font property reads FontManager on every access instead of storing the font. If
        /// FontManager's fonts are replaced, the menu uses the new ones without being rebuilt.
        /// </summary>
        public static SpriteFont fontItemSorting
        {
            get { return FontManager.Bold8Spacing1; }
        }
        public static SpriteFont fontLeftInfo
        {
            get { return FontManager.Reg7; }
        }
        public static SpriteFont fontItemDescription
        {
            get { return FontManager.Reg7; }
        }
        public static SpriteFont fontLabel
        {
            get { return FontManager.Reg7Spacing1; }
        }
        public static SpriteFont fontBoldLabel
        {
            get { return FontManager.Bold7Spacing1; }
        }
        #endregion END OF DYNAMIC FONTS

        public StaticTextAsTexture txNameTextTexture;
        public StaticTextAsTexture txLevelTextTexture;

        /// <summary>
        /// Loads every static menu texture from the given ContentManager and creates the two shared
        /// content managers. It only writes static fields, so one call serves every InGameMenu
        /// instance. It must run before Enter, TrueExit or any HelpBarBotEntry.MeasureWidth call,
        /// since each of them reads what it sets. Content.Load throws when an asset is missing,
        /// which stops Init at that point and leaves all later fields unset.
        /// </summary>
        public static void Init(ContentManager Content)
        {
            // xQueueContent wraps the manager passed in. contTempAssetManager is a separate
            // manager that shares only its service provider and root directory, so the Unload that
            // TrueExit calls on it is kept apart from the main Content manager.
            xQueueContent = new QueuableContentManager(Content);
            contTempAssetManager = new Placeholders.BlankContentManager(Content.ServiceProvider, Content.RootDirectory);

            // Asset names are given relative to Content.RootDirectory and without a file
            // extension, as Content.Load expects. Each name must match a built content asset
            // exactly.
            InGameMenu.txSkills_Animation_TalentPoint = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Animation/Talent");
            InGameMenu.txSkills_Animation_GoldPoint = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Animation/Gold");
            InGameMenu.txSkills_Animation_SilverPoint = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Animation/Silver");
            //skill GRAF


            #region Skill talent page
            InGameMenu.txSkills_Refund_Box = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Refund_BG");
            InGameMenu.txSkills_Refund_Button = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Refund_Button");

            InGameMenu.txSkills_Talents_BoxGeneral = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/talentbox_general");
            InGameMenu.txSkills_Talents_BoxMelee = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/talentbox_melee");
            InGameMenu.txSkills_Talents_BoxMagic = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/talentbox_magic");

            InGameMenu.txSkills_Talents_IconBG = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/iconBG_default");
            InGameMenu.txSkills_Talents_IconBGMaxed = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/iconBG_maxed");
            InGameMenu.txSkills_Talents_Infobox = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/infobox_default");
            InGameMenu.txSkills_Talents_InfoboxMaxed = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/infobox_maxed");
            #endregion

            // Each pass loads one digit image of each of the three kinds by appending the loop
            // counter to the path. With i = 3, for example, it loads skillpoint_silver3,
            // skillpoint_gold3 and talentpoint_3 into index 3. The loop bound of 10 matches the 10
            // slots of each array.
            for (int i = 0; i < 10; i++)
            {
                atxSilverPointNumbers[i] = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Numbers/skillpoint_silver" + i);
                atxGoldPointNumbers[i] = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Numbers/skillpoint_gold" + i);
                atxTalentPointNumbers[i] = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Numbers/talentpoint_" + i);
            }
            // Six images, lvl_0 to lvl_5, fill the six slots of atxTalentLevel. If the count here
            // changes without the array size, some slots stay null or the loop throws
            // IndexOutOfRangeException.
            for (int i = 0; i < 6; i++)
            {
                atxTalentLevel[i] = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/lvl_" + i);
            }
            //equip GFX
            InGameMenu.txEquipment_StyleBox = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/contentbox_style");
            InGameMenu.txEquipment_StyleBox_Shine = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/contentbox_style_shine");

            //Inventory GRAF
            InGameMenu.tx1HIndicator = Content.Load<Texture2D>("GUI/InGameMenu/Inventory/1H");
            InGameMenu.tx2HIndicator = Content.Load<Texture2D>("GUI/InGameMenu/Inventory/2H");
            InGameMenu.txHousingIndicator = Content.Load<Texture2D>("GUI/InGameMenu/Inventory/icon_housing");
            InGameMenu.txRecipeIndicator = Content.Load<Texture2D>("GUI/InGameMenu/Inventory/receptikon");
            InGameMenu.txSnapeBarCoin = Content.Load<Texture2D>("GUI/InGameMenu/snapebar_coin");

            //World Map GRAF
            InGameMenu.txMap_MapNonFlying = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/map");
            // These whole-map images and the shadow images below are only loaded here; nothing in
            // this class chooses between them.
            InGameMenu.txMap_MapFlying = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/map_flying");
            InGameMenu.txMap_MapFlyingAndShip = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/map_flyingandghostship");
            InGameMenu.txMap_MapFull = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/map_full");
            InGameMenu.txMap_ShadowDesert = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/shadow_desert");
            InGameMenu.txMap_ShadowDesert_Less = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/shadow_desert_less");
            InGameMenu.txMap_ShadowEvergrindCity = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/shadow_evergrindcity");
            InGameMenu.txMap_ShadowEverelmeVost = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/shadow_everelmevost");
            InGameMenu.txMap_ShadowBotRight = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/shadow_botright");
            InGameMenu.txMap_ShadowBotRightCorner = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/shadow_botrightcorner");
            InGameMenu.txMap_ShadowEvergrindSouth = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/shadow_evergrindsouth");
            InGameMenu.txMap_ShadowEvergrindWest = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/shadow_evergrindwest");
            InGameMenu.txMap_ShadowZhamlaRuins = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/shadow_ruins");
            InGameMenu.txMap_ShadowBelowSeasonne = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/shadow_belowseasonne");
            InGameMenu.txMap_ShadowFlyingTemple = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/shadow_flyingtemple");
            InGameMenu.txMap_ShadowMtBloom = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/shadow_mtbloom");
            InGameMenu.txMap_ShadowDesertTown = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/shadow_deserttown");
            InGameMenu.txMap_ShadowPumpkinWoods = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/shadow_pumpkinwoods");
            InGameMenu.txMap_ShadowSeasonTemple = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/shadow_seasontemple");
            InGameMenu.txMap_ShadowSnowland = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/shadow_snowland");
            //New ZONE Map
            InGameMenu.txMap_DiscoveryTaiMing_Present = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/TaiMingPresent");
            InGameMenu.txMap_DiscoveryTaiMing_Past = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/TaiMingPast");

            InGameMenu.txMap_Mark_Area = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/mark_area");
            InGameMenu.txMap_Mark_Teleport = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/mark_teleport");
            InGameMenu.txMap_Mark_Arrow = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/mark_arrow");
            InGameMenu.txMap_MarkStar_Area = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/mark_star_area");
            InGameMenu.txMap_MarkStar_Teleport = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/mark_star_teleport");
            InGameMenu.txMap_CompletionLeft = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/completion_left");
            InGameMenu.txMap_CompletionBotRight = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/completion_botright");
            //HelpbarImages
            InGameMenu.txWindow_HelpBarBot_Xbox_Default = Content.Load<Texture2D>("GUI/InGameMenu/Xboxhelp/default");
            // MeasureWidth picks its icon from these ten button images, A through Back, and uses
            // LT for any button it does not name.
            InGameMenu.txWindow_HelpBarBot_Xbox_A = Content.Load<Texture2D>("GUI/InGameMenu/Xboxhelp/Button_A");
            InGameMenu.txWindow_HelpBarBot_Xbox_B = Content.Load<Texture2D>("GUI/InGameMenu/Xboxhelp/Button_B");
            InGameMenu.txWindow_HelpBarBot_Xbox_X = Content.Load<Texture2D>("GUI/InGameMenu/Xboxhelp/Button_X");
            InGameMenu.txWindow_HelpBarBot_Xbox_Y = Content.Load<Texture2D>("GUI/InGameMenu/Xboxhelp/Button_Y");
            InGameMenu.txWindow_HelpBarBot_Xbox_LB = Content.Load<Texture2D>("GUI/InGameMenu/Xboxhelp/Button_LB");
            InGameMenu.txWindow_HelpBarBot_Xbox_RB = Content.Load<Texture2D>("GUI/InGameMenu/Xboxhelp/Button_RB");
            InGameMenu.txWindow_HelpBarBot_Xbox_LT = Content.Load<Texture2D>("GUI/InGameMenu/Xboxhelp/Button_LT");
            InGameMenu.txWindow_HelpBarBot_Xbox_RT = Content.Load<Texture2D>("GUI/InGameMenu/Xboxhelp/Button_RT");
            InGameMenu.txWindow_HelpBarBot_Xbox_Start = Content.Load<Texture2D>("GUI/InGameMenu/Xboxhelp/Button_Start");
            InGameMenu.txWindow_HelpBarBot_Xbox_Back = Content.Load<Texture2D>("GUI/InGameMenu/Xboxhelp/Button_Back");


            //Options GRAF
            InGameMenu.txOptions_Difficulty = Content.Load<Texture2D>("GUI/InGameMenu/System/difficulty");
            InGameMenu.txOptions_Hard = Content.Load<Texture2D>("GUI/InGameMenu/System/hard");
            InGameMenu.txSkills_NewChargeUnlocked = Content.Load<Texture2D>("GUI/InGameMenu/Skills/chargelevel_unlock");

            //Trophies
            InGameMenu.txJournal_Trophies_Namebar = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/achievement_namebar");
            InGameMenu.txJournal_Trophies_EntryBox = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/achievementbox");
            InGameMenu.txJournal_Trophies_EntryBox_Selected = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/achievementbox_selected");
            InGameMenu.txJournal_Trophies_Frame = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/frame");
            InGameMenu.txJournal_Trophies_GoldCoin = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/coin");
            InGameMenu.txJournal_Trophies_Lock = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/lock");
            //Journal Maps
            InGameMenu.txJournal_Maps_BlueScroll = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Maps/scroll_blue");
            InGameMenu.txJournal_Maps_RedScroll = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Maps/scroll_red");
            InGameMenu.txJournal_Maps_GreenScroll = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Maps/scroll_green");
            InGameMenu.txJournal_Maps_BlueDone = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Maps/checkbox_blue");
            InGameMenu.txJournal_Maps_RedDone = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Maps/checkbox_red");
            InGameMenu.txJournal_Maps_GreenDone = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Maps/checkbox_green");
            InGameMenu.txJournal_Maps_TextFrame = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Maps/textframe");

            InGameMenu.txPopupA_Craft = Content.Load<Texture2D>("GUI/InGameMenu/popup_craft");
            InGameMenu.txPopupA_Track = Content.Load<Texture2D>("GUI/InGameMenu/popup_track");
            InGameMenu.txPopupA_Untrack = Content.Load<Texture2D>("GUI/InGameMenu/popup_untrack");
            InGameMenu.txPopupA_Refund = Content.Load<Texture2D>("GUI/InGameMenu/popup_refund");
            InGameMenu.txPopupA_UseItem = Content.Load<Texture2D>("GUI/InGameMenu/popup_useitem");
            InGameMenu.txPopupA_Recipes = Content.Load<Texture2D>("GUI/InGameMenu/popup_recipes");
            InGameMenu.txPopupA_EquipSlot2 = Content.Load<Texture2D>("GUI/InGameMenu/popup_equipitemslot2");
            InGameMenu.txPopupA_EquipSlot1 = Content.Load<Texture2D>("GUI/InGameMenu/popup_equipitemslot1");

            InGameMenu.txCrafting_Namebar = Content.Load<Texture2D>("GUI/InGameMenu/Crafting/namebar");
            InGameMenu.txCrafting_Infobar = Content.Load<Texture2D>("GUI/InGameMenu/Crafting/Recipe_Infobar");
            InGameMenu.txCrafting_Infobar_Selected = Content.Load<Texture2D>("GUI/InGameMenu/Crafting/Recipe_Infobar_selected");
            InGameMenu.txCrafting_MainItemBkg = Content.Load<Texture2D>("GUI/InGameMenu/Crafting/recipe_itembg");
            InGameMenu.txCrafting_MainItemBkgSelected = Content.Load<Texture2D>("GUI/InGameMenu/Crafting/recipe_itembg");

            InGameMenu.txItem_EquippedE = Content.Load<Texture2D>("GUI/InGameMenu/Inventory/EquippedE");
            InGameMenu.txJournal_Quests_Tracked = Content.Load<Texture2D>("GUI/InGameMenu/Journal/quest_tracked");

            #region Cards

            InGameMenu.txJournal_Cards_BonusTop = Content.Load<Texture2D>("GUI/InGameMenu/Journal/CardAlbum/cardbonus_top");
            InGameMenu.txJournal_Cards_BonusMid = Content.Load<Texture2D>("GUI/InGameMenu/Journal/CardAlbum/cardbonus_mid");
            InGameMenu.txJournal_Cards_BonusBot = Content.Load<Texture2D>("GUI/InGameMenu/Journal/CardAlbum/cardbonus_bot");

            InGameMenu.txJournal_Cards_Albumheader = Content.Load<Texture2D>("GUI/InGameMenu/Journal/CardAlbum/cardalbum");
            InGameMenu.txJournal_Cards_Bonusheader = Content.Load<Texture2D>("GUI/InGameMenu/Journal/CardAlbum/totalbonus");

            InGameMenu.txJournal_Cards_TotalCardsText = Content.Load<Texture2D>("GUI/InGameMenu/Journal/CardAlbum/totalcards");
            InGameMenu.txJournal_Cards_Frame = Content.Load<Texture2D>("GUI/InGameMenu/Journal/CardAlbum/cardframe");
            InGameMenu.txJournal_Cards_Divider = Content.Load<Texture2D>("GUI/InGameMenu/Journal/CardAlbum/divider");
            InGameMenu.txJournal_Cards_IconUnknown = Content.Load<Texture2D>("GUI/InGameMenu/Journal/CardAlbum/icon_unknown2");

            #endregion

            //Skill GRAF
            InGameMenu.txSkills_LevelUpReminder_Text = Content.Load<Texture2D>("GUI/InGameMenu/Skills/levelreminder_text");
            InGameMenu.txSkills_LevelUpReminder_Plus = Content.Load<Texture2D>("GUI/InGameMenu/ikon_skills_levelbig");

            InGameMenu.txSkills_Skillinfo_Tag_AttackModifier = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Skillinfo/AttackModifier");
            InGameMenu.txSkills_Skillinfo_Tag_BlocksEnergy = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Skillinfo/BlocksEnergy");
            InGameMenu.txSkills_Skillinfo_Tag_EaseOfUse = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Skillinfo/easeofuse");
            InGameMenu.txSkills_Skillinfo_Tag_Gimmicky = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Skillinfo/Gimicky");
            InGameMenu.txSkills_Skillinfo_Tag_HighDMG = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Skillinfo/HighDMGorDMGOverTime");
            InGameMenu.txSkills_Skillinfo_Tag_HighMobility = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Skillinfo/HighMobility");
            InGameMenu.txSkills_Skillinfo_Tag_HighSkill = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Skillinfo/HighSkill");
            InGameMenu.txSkills_Skillinfo_Tag_LongRange = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Skillinfo/LongRange");
            InGameMenu.txSkills_Skillinfo_Tag_PassiveEffect = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Skillinfo/passiveeffect");
            InGameMenu.txSkills_Skillinfo_Tag_ShortCharge = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Skillinfo/ShortCharge");
            InGameMenu.txSkills_Skillinfo_Tag_Slowing = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Skillinfo/Slowing");
            InGameMenu.txSkills_Skillinfo_Tag_Summon = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Skillinfo/Summon");
            InGameMenu.txSkills_Skillinfo_Tag_Surrounding = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Skillinfo/Surrounding");
            InGameMenu.txSkills_Skillinfo_Tag_Targeted = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Skillinfo/Targeted");
            InGameMenu.txSkills_Skillinfo_TagShadow = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Skillinfo/shadow");
            InGameMenu.txSkills_Skillinfo_CostGold = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Skillinfo/cost_gold");
            InGameMenu.txSkills_Skillinfo_CostSilver = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Skillinfo/cost_silver");
            InGameMenu.txSkills_Skillinfo_CostTalent = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Skillinfo/cost_orb");
            
            //GFX
            InGameMenu.txScrollArrowEnforcer = Content.Load<Texture2D>("GUI/InGameMenu/arrow");

            InGameMenu.txItemBackground = Content.Load<Texture2D>("GUI/InGameMenu/Inventory/bg");

            //Help fönstret längst ner
            InGameMenu.txWindow_HelpBarBot_KeyLeft = Content.Load<Texture2D>("GUI/InGameMenu/shortcutkey_left");
            InGameMenu.txWindow_HelpBarBot_KeyMid = Content.Load<Texture2D>("GUI/InGameMenu/shortcutkey_mid");
            InGameMenu.txWindow_HelpBarBot_KeyRight = Content.Load<Texture2D>("GUI/InGameMenu/shortcutkey_right");
            InGameMenu.txWindow_HelpBarBot = Content.Load<Texture2D>("GUI/InGameMenu/shortcutshit");
            InGameMenu.txWindow_HelpBarBot_Key_ArrowUp = Content.Load<Texture2D>("GUI/InGameMenu/shortcutkey_arrowup");
            InGameMenu.txWindow_HelpBarBot_Key_ArrowRight = Content.Load<Texture2D>("GUI/InGameMenu/shortcutkey_arrowright");
            InGameMenu.txWindow_HelpBarBot_Key_ArrowDown = Content.Load<Texture2D>("GUI/InGameMenu/shortcutkey_arrowdown");
            InGameMenu.txWindow_HelpBarBot_Key_ArrowLeft = Content.Load<Texture2D>("GUI/InGameMenu/shortcutkey_arrowleft");
            
            //Options
            //sliders
            InGameMenu.txOptions_Volumefill = Content.Load<Texture2D>("GUI/InGameMenu/System/volumefill");
            InGameMenu.txOptions_Volumebar = Content.Load<Texture2D>("GUI/InGameMenu/System/volumebar");

            InGameMenu.txOptions_1x = Content.Load<Texture2D>("GUI/InGameMenu/System/1x");
            InGameMenu.txOptions_2x = Content.Load<Texture2D>("GUI/InGameMenu/System/2x");
            InGameMenu.txOptions_3x = Content.Load<Texture2D>("GUI/InGameMenu/System/3x");
            InGameMenu.txOptions_Box_Top = Content.Load<Texture2D>("GUI/InGameMenu/System/box_top");
            InGameMenu.txOptions_Box_Mid = Content.Load<Texture2D>("GUI/InGameMenu/System/box_mid");
            InGameMenu.txOptions_Box_Bot = Content.Load<Texture2D>("GUI/InGameMenu/System/box_bot");
            InGameMenu.txOptions_Fast = Content.Load<Texture2D>("GUI/InGameMenu/System/fast");
            InGameMenu.txOptions_Fullscreen = Content.Load<Texture2D>("GUI/InGameMenu/System/fullscreen");
            InGameMenu.txOptions_ItemShare = Content.Load<Texture2D>("GUI/InGameMenu/System/itemshare");
            InGameMenu.txOptions_EachTake = Content.Load<Texture2D>("GUI/InGameMenu/System/eachtake");
            InGameMenu.txOptions_KeyConfig = Content.Load<Texture2D>("GUI/InGameMenu/System/keyconfig");
            InGameMenu.txOptions_Mentorship = Content.Load<Texture2D>("GUI/InGameMenu/System/mentorship");
            InGameMenu.txOptions_MessageSpeed = Content.Load<Texture2D>("GUI/InGameMenu/System/messagespeed");
            InGameMenu.txOptions_MusicVolume = Content.Load<Texture2D>("GUI/InGameMenu/System/musicvolume");
            InGameMenu.txOptions_Normal = Content.Load<Texture2D>("GUI/InGameMenu/System/normal");
            InGameMenu.txOptions_Options = Content.Load<Texture2D>("GUI/InGameMenu/System/options");
            InGameMenu.txOptions_RoundRobin = Content.Load<Texture2D>("GUI/InGameMenu/System/roundrobin");
            InGameMenu.txOptions_Slow = Content.Load<Texture2D>("GUI/InGameMenu/System/slow");
            InGameMenu.txOptions_SoundVolume = Content.Load<Texture2D>("GUI/InGameMenu/System/soundvolume");
            InGameMenu.txOptions_Zoom = Content.Load<Texture2D>("GUI/InGameMenu/System/zoom");
            InGameMenu.txOptions_Yes = Content.Load<Texture2D>("GUI/InGameMenu/System/yes");
            InGameMenu.txOptions_No = Content.Load<Texture2D>("GUI/InGameMenu/System/no");
            InGameMenu.txOptions_WindowFull = Content.Load<Texture2D>("GUI/InGameMenu/System/windowfull");

            //Character GRAF
            InGameMenu.txCharacter_Header = Content.Load<Texture2D>("GUI/InGameMenu/Character/header_character");
            InGameMenu.txCharacter_InfoBkg = Content.Load<Texture2D>("GUI/InGameMenu/Character/InfoBg");
            InGameMenu.txCharacter_MainBkg = Content.Load<Texture2D>("GUI/InGameMenu/Character/BG");
            InGameMenu.txCharacter_PetBkg = Content.Load<Texture2D>("GUI/InGameMenu/Character/PetBg");
            InGameMenu.txCharacter_StatBkg = Content.Load<Texture2D>("GUI/InGameMenu/Character/StatBg");
            
            //Character OLD GFX
            InGameMenu.txCharacter_TitlebarOLD = Content.Load<Texture2D>("GUI/InGameMenu/Character/OLD/titlebar");
            InGameMenu.txCharacter_GoldboxOLD = Content.Load<Texture2D>("GUI/InGameMenu/Character/OLD/goldbox");
            InGameMenu.txCharacter_PetboxOLD = Content.Load<Texture2D>("GUI/InGameMenu/Character/OLD/petbox");
            InGameMenu.txCharacter_Petbox_selectedOLD = Content.Load<Texture2D>("GUI/InGameMenu/Character/OLD/petbox_selected");
            InGameMenu.txCharacter_PetframeOLD = Content.Load<Texture2D>("GUI/InGameMenu/Character/OLD/petframe");
            InGameMenu.txCharacter_StatsboxOLD = Content.Load<Texture2D>("GUI/InGameMenu/Character/OLD/statsbox");
            InGameMenu.txCharacter_StatstextOLD = Content.Load<Texture2D>("GUI/InGameMenu/Character/OLD/statstext");

            //Skill
            InGameMenu.txSkills_GoldCrystal = Content.Load<Texture2D>("GUI/InGameMenu/Skills/crystal_gold");
            InGameMenu.txSkills_SilverCrystal = Content.Load<Texture2D>("GUI/InGameMenu/Skills/crystal_silver");
            InGameMenu.txSkills_BronzeCrystal = Content.Load<Texture2D>("GUI/InGameMenu/Skills/crystal_bronze");
            InGameMenu.txSkills_Popup_UpgradeTop = Content.Load<Texture2D>("GUI/InGameMenu/Skills/popup_upgradetop");
            InGameMenu.txSkills_Popup_UpgradeBot = Content.Load<Texture2D>("GUI/InGameMenu/Skills/popup_upgradebot");
            

            InGameMenu.txPopupA_Upgrade = Content.Load<Texture2D>("GUI/InGameMenu/popup_upgrade");
            InGameMenu.txPopupA_MoreInfo = Content.Load<Texture2D>("GUI/InGameMenu/popup_moreinfo");
            InGameMenu.txPopupA_EquipSkill = Content.Load<Texture2D>("GUI/InGameMenu/popup_equipskill");
            InGameMenu.txPopupA_Quickslot = Content.Load<Texture2D>("GUI/InGameMenu/popup_quickslot");
            InGameMenu.txPopupA_EquipItem = Content.Load<Texture2D>("GUI/InGameMenu/popup_equipitem");
            InGameMenu.txPopupA_DropItem = Content.Load<Texture2D>("GUI/InGameMenu/popup_dropitem");
            InGameMenu.txPopupA_Remove = Content.Load<Texture2D>("GUI/InGameMenu/popup_remove");
            InGameMenu.txPopupA_Move = Content.Load<Texture2D>("GUI/InGameMenu/popup_move");
            InGameMenu.txPopupA_Rebind = Content.Load<Texture2D>("GUI/InGameMenu/popup_rebind");
            InGameMenu.txPopupA_Hide = Content.Load<Texture2D>("GUI/InGameMenu/popup_hide");
            InGameMenu.txPopupA_Show = Content.Load<Texture2D>("GUI/InGameMenu/popup_show");
            
            InGameMenu.txPopupA_EquipStyle = Content.Load<Texture2D>("GUI/InGameMenu/popup_equipstyle");
            InGameMenu.txPopupA_Top = Content.Load<Texture2D>("GUI/InGameMenu/popupbox_top");
            InGameMenu.txPopupA_Mid = Content.Load<Texture2D>("GUI/InGameMenu/popupbox_mid");
            InGameMenu.txPopupA_Bot = Content.Load<Texture2D>("GUI/InGameMenu/popupbox_bot");


            InGameMenu.txPins_BKG = Content.Load<Texture2D>("GUI/InGameMenu/Pins/PinDisplayBkg");

            InGameMenu.txSkills_Details_PictureFrame = Content.Load<Texture2D>("GUI/InGameMenu/Skills/infopage_pictureframe");
            InGameMenu.txSkills_Details_TextboxTop = Content.Load<Texture2D>("GUI/InGameMenu/Skills/infopage_textbox_top");
            InGameMenu.txSkills_Details_TextboxMid = Content.Load<Texture2D>("GUI/InGameMenu/Skills/infopage_textbox_mid");
            InGameMenu.txSkills_Details_TextboxBot = Content.Load<Texture2D>("GUI/InGameMenu/Skills/infopage_textbox_bot");
            InGameMenu.txSkills_Details_ChargeBronze = Content.Load<Texture2D>("GUI/InGameMenu/Skills/charge_bronze");
            InGameMenu.txSkills_Details_ChargeSilver = Content.Load<Texture2D>("GUI/InGameMenu/Skills/charge_silver");
            InGameMenu.txSkills_Details_ChargeGold = Content.Load<Texture2D>("GUI/InGameMenu/Skills/charge_gold");
            InGameMenu.txSkills_Details_ChargeFinal = Content.Load<Texture2D>("GUI/InGameMenu/Skills/charge_final");


            InGameMenu.txSkillFrame_Details = Content.Load<Texture2D>("GUI/InGameMenu/Skills/skillinfo");

            InGameMenu.txSkills_Frame_CombatPassiveShine = Content.Load<Texture2D>("GUI/InGameMenu/Skills/frame_combatpassive_shine");
            InGameMenu.txSkills_Frame_TwoHandedShine = Content.Load<Texture2D>("GUI/InGameMenu/Skills/frame_twohanded_shine");
            InGameMenu.txSkills_Frame_OneHandedShine = Content.Load<Texture2D>("GUI/InGameMenu/Skills/frame_onehanded_shine");
            InGameMenu.txSkills_SkillFrame_Shine = Content.Load<Texture2D>("GUI/InGameMenu/Skills/circle_bustest");
            InGameMenu.txSkills_SkillPoint_Bronze = Content.Load<Texture2D>("GUI/InGameMenu/Skills/skillpoint_bronze");
            InGameMenu.txSkills_SkillPoint_Silver = Content.Load<Texture2D>("GUI/InGameMenu/Skills/skillpoint_silver");
            InGameMenu.txSkills_SkillPoint_Silver_3 = Content.Load<Texture2D>("GUI/InGameMenu/Skills/skillpoint_silver_utility");
            InGameMenu.txSkills_SkillPoint_Gold = Content.Load<Texture2D>("GUI/InGameMenu/Skills/skillpoint_gold");
            InGameMenu.txSkills_SkillPoint_Shine = Content.Load<Texture2D>("GUI/InGameMenu/Skills/skillpoint_shine");
            InGameMenu.txSkills_SkillPoint_Shine_3 = Content.Load<Texture2D>("GUI/InGameMenu/Skills/skillpoint_shine_3");
            InGameMenu.txSkills_SkillBar = Content.Load<Texture2D>("GUI/InGameMenu/Skills/skillbar");
            InGameMenu.txSkills_SkillBar_3 = Content.Load<Texture2D>("GUI/InGameMenu/Skills/skillbar_3");
            InGameMenu.txSkills_SkillFrame_Bronze = Content.Load<Texture2D>("GUI/InGameMenu/Skills/circle_bronze");
            InGameMenu.txSkills_SkillFrame_Silver = Content.Load<Texture2D>("GUI/InGameMenu/Skills/circle_silver");
            InGameMenu.txSkills_SkillFrame_Gold = Content.Load<Texture2D>("GUI/InGameMenu/Skills/circle_gold");
            InGameMenu.txSkills_Frame_Air = Content.Load<Texture2D>("GUI/InGameMenu/Skills/frame_air");
            InGameMenu.txSkills_Frame_Earth = Content.Load<Texture2D>("GUI/InGameMenu/Skills/frame_earth");
            InGameMenu.txSkills_Frame_Fire = Content.Load<Texture2D>("GUI/InGameMenu/Skills/frame_fire");
            InGameMenu.txSkills_Frame_Ice = Content.Load<Texture2D>("GUI/InGameMenu/Skills/frame_ice");
            InGameMenu.txSkills_Frame_MagicPassive = Content.Load<Texture2D>("GUI/InGameMenu/Skills/frame_magicpassive");
            InGameMenu.txSkills_Frame_CombatPassive = Content.Load<Texture2D>("GUI/InGameMenu/Skills/frame_combatpassive");
            InGameMenu.txSkills_Frame_OneHanded = Content.Load<Texture2D>("GUI/InGameMenu/Skills/frame_1h");
            InGameMenu.txSkills_Frame_TwoHanded = Content.Load<Texture2D>("GUI/InGameMenu/Skills/frame_2h");
            InGameMenu.txSkills_Frame_SupportBuffs = Content.Load<Texture2D>("GUI/InGameMenu/Skills/frame_buffs");
            InGameMenu.txSkills_Frame_SupportDefensive = Content.Load<Texture2D>("GUI/InGameMenu/Skills/frame_defensive");
            InGameMenu.txSkills_Frame_SupportOffensive = Content.Load<Texture2D>("GUI/InGameMenu/Skills/frame_offensive");


            //GameOver Menu 
            InGameMenu.txGameOver_GoodQuestion = Content.Load<Texture2D>("GUI/GameOver/goodquestion");
            InGameMenu.txGameOver_Bag = Content.Load<Texture2D>("GUI/GameOver/bag");
            InGameMenu.txGameOver_SpriteBg = Content.Load<Texture2D>("GUI/GameOver/bag_bg");
            InGameMenu.txGameOver_Continue = Content.Load<Texture2D>("GUI/GameOver/continue");
            InGameMenu.txGameOver_Frame_botright = Content.Load<Texture2D>("GUI/GameOver/frame_botright");
            InGameMenu.txGameOver_Frame_topleft = Content.Load<Texture2D>("GUI/GameOver/frame_topleft");
            InGameMenu.txGameOver_GameOver = Content.Load<Texture2D>("GUI/GameOver/GameOver");
            InGameMenu.txGameOver_Window = Content.Load<Texture2D>("GUI/GameOver/options_bg");
            InGameMenu.txGameOver_Quit = Content.Load<Texture2D>("GUI/GameOver/quit");
            InGameMenu.txGameOver_P1Marker = Content.Load<Texture2D>("GUI/GameOver/p1marker");
            InGameMenu.txGameOver_P2Marker = Content.Load<Texture2D>("GUI/GameOver/p2marker");
            InGameMenu.txGameOver_P3Marker = Content.Load<Texture2D>("GUI/GameOver/p3marker");
            InGameMenu.txGameOver_P4Marker = Content.Load<Texture2D>("GUI/GameOver/p4marker");
            InGameMenu.txGameOver_ContinueHeart = Content.Load<Texture2D>("GUI/GameOver/continueHeart");
            InGameMenu.txGameOver_Tip = Content.Load<Texture2D>("GUI/GameOver/tip");

            InGameMenu.txSelect = Content.Load<Texture2D>("GUI/Menus/Select");
            InGameMenu.txGhostSelect = Content.Load<Texture2D>("GUI/InGameMenu/ghostmarker");

            InGameMenu.txCategory_NotSelected = Content.Load<Texture2D>("GUI/InGameMenu/menyknapp_omarkerad");
            InGameMenu.txCategory_Selected = Content.Load<Texture2D>("GUI/InGameMenu/menyknapp_markerad");
            InGameMenu.txCategory_SelectedShine = Content.Load<Texture2D>("GUI/InGameMenu/menyknapp_markerad_shine");
            InGameMenu.txCategoryIcon_Equip = Content.Load<Texture2D>("GUI/InGameMenu/ikon_equip");
            InGameMenu.txCategoryIcon_Character = Content.Load<Texture2D>("GUI/InGameMenu/ikon_character");
            InGameMenu.txCategoryIcon_Items = Content.Load<Texture2D>("GUI/InGameMenu/ikon_items");
            InGameMenu.txCategoryIcon_Trunk = Content.Load<Texture2D>("GUI/InGameMenu/ikon_trunk");
            InGameMenu.txCategoryIcon_Skills = Content.Load<Texture2D>("GUI/InGameMenu/ikon_skills");
            InGameMenu.txCategoryIcon_Crafting = Content.Load<Texture2D>("GUI/InGameMenu/ikon_crafting");
            InGameMenu.txCategoryIcon_Pins = Content.Load<Texture2D>("GUI/InGameMenu/ikon_pins");
            InGameMenu.txCategoryIcon_Unknown = Content.Load<Texture2D>("GUI/InGameMenu/ikon_unknown");
            InGameMenu.txCategoryIcon_Journal = Content.Load<Texture2D>("GUI/InGameMenu/ikon_journal");
            InGameMenu.txCategoryIcon_System = Content.Load<Texture2D>("GUI/InGameMenu/ikon_system");
            InGameMenu.txCategoryIcon_Map = Content.Load<Texture2D>("GUI/InGameMenu/ikon_map");

            //--------------------------------------------------------------------------
            InGameMenu.txWindow_CategorySelect = Content.Load<Texture2D>("GUI/InGameMenu/Inventory/itemtypes_box");
            InGameMenu.txWindow_CharacterInfo_OLD = Content.Load<Texture2D>("GUI/InGameMenu/character_info");

            InGameMenu.txWindow_LeftInfo_CharBkg = Content.Load<Texture2D>("GUI/InGameMenu/Left Menu/characterbox");
            InGameMenu.txWindow_LeftInfo_NameBkgLeft = Content.Load<Texture2D>("GUI/InGameMenu/Left Menu/namelvl_left");
            InGameMenu.txWindow_LeftInfo_NameBkgMid = Content.Load<Texture2D>("GUI/InGameMenu/Left Menu/namelvl_mid");
            InGameMenu.txWindow_LeftInfo_NameBkgRight = Content.Load<Texture2D>("GUI/InGameMenu/Left Menu/namelvl_right");
            InGameMenu.txWindow_LeftInfo_CoinBkgLeft = Content.Load<Texture2D>("GUI/InGameMenu/Left Menu/goldbar_left");
            InGameMenu.txWindow_LeftInfo_CoinBkgMid = Content.Load<Texture2D>("GUI/InGameMenu/Left Menu/goldbar_mid");
            InGameMenu.txWindow_LeftInfo_CoinBkgRight = Content.Load<Texture2D>("GUI/InGameMenu/Left Menu/goldbar_right");
            InGameMenu.txWindow_LeftInfo_InfoBkg = Content.Load<Texture2D>("GUI/InGameMenu/Left Menu/infobox");
            InGameMenu.txWindow_ItemInformation = Content.Load<Texture2D>("GUI/InGameMenu/Inventory/itemdetail");

            InGameMenu.txWindow_MainContent = Content.Load<Texture2D>("GUI/InGameMenu/main_content");

            InGameMenu.txWindow_TitleBox_Inventory = Content.Load<Texture2D>("GUI/InGameMenu/Inventory/header_inventory");
            InGameMenu.txWindow_TitleBox_Inventory_ArcadeMode = Content.Load<Texture2D>("GUI/InGameMenu/Inventory/header_inventoryarcadia");
            InGameMenu.txWindow_TitleBox_Equipment = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/header_equipment");
            InGameMenu.txWindow_TitleBox_Skills = Content.Load<Texture2D>("GUI/InGameMenu/Skills/header_skills");
            InGameMenu.txWindow_TitleBox_Crafting = Content.Load<Texture2D>("GUI/InGameMenu/Crafting/header_crafting");
            InGameMenu.txWindow_TitleBox_Pins = Content.Load<Texture2D>("GUI/InGameMenu/Pins/header_pins");
            InGameMenu.txWindow_TitleBox_Journal = Content.Load<Texture2D>("GUI/InGameMenu/Journal/header_journal");
            InGameMenu.txWindow_TitleBox_System = Content.Load<Texture2D>("GUI/InGameMenu/System/header_system");
            InGameMenu.txWindow_TitleBox_Map = Content.Load<Texture2D>("GUI/InGameMenu/WorldMap/title_worldmap");

            InGameMenu.txSorting_NotSelected = Content.Load<Texture2D>("GUI/InGameMenu/Inventory/contentsortering_omarkerad");
            InGameMenu.txSorting_Selected = Content.Load<Texture2D>("GUI/InGameMenu/Inventory/contentsortering_markerad");


            InGameMenu.txCharacterInfo_ExpBar = Content.Load<Texture2D>("GUI/InGameMenu/Snapebar");
            InGameMenu.txCharacterInfo_Exp1px = Content.Load<Texture2D>("GUI/InGameMenu/Exp1px");

            InGameMenu.txCursor_Category = Content.Load<Texture2D>("GUI/InGameMenu/category_cursor");


            InGameMenu.txEquipment_QuickslotBox = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/contentbox_quickslots");
            InGameMenu.txEquipment_QuickslotBox_Shine = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/contentbox_quickslots_shine");
            InGameMenu.txEquipment_BeltBox = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/contentbox_belt");
            InGameMenu.txEquipment_GearBox = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/contentbox_gear");
            InGameMenu.txEquipment_GearBox_Shine = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/contentbox_gear_shine");
            InGameMenu.txEquipment_PetBox = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/contentbox_pet");
            InGameMenu.txEquipment_SkillsBox = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/contentbox_skills");

            InGameMenu.txEquipment_Silhouette_Accessory = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/silhouette_accessory");
            InGameMenu.txEquipment_Silhouette_Armor = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/silhouette_armor");
            InGameMenu.txEquipment_Silhouette_Belt = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/silhouette_belt");
            InGameMenu.txEquipment_Silhouette_Facegear = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/silhouette_facegear");
            InGameMenu.txEquipment_Silhouette_Headgear = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/silhouette_headgear");
            InGameMenu.txEquipment_Silhouette_Pet = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/silhouette_pet");
            InGameMenu.txEquipment_Silhouette_Shield = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/silhouette_shield");
            InGameMenu.txEquipment_Silhouette_Shoes = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/silhouette_shoes");
            InGameMenu.txEquipment_Silhouette_Skills = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/silhouette_skills");
            InGameMenu.txEquipment_Silhouette_Weapon = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/silhouette_weapon");

            InGameMenu.txEquipment_GearBox_LeftDecor = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/gearicon_left");
            InGameMenu.txEquipment_GearBox_RightDecor = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/gearicon_right");
            InGameMenu.txEquipment_StyleBox_LeftDecor = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/styleicon_left");
            InGameMenu.txEquipment_StyleBox_RightDecor = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/styleicon_right");
            InGameMenu.txEquipment_Quickslot_EmptyCircle = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/cirkel_emptyslot");

            InGameMenu.txSkillFrame_NotSelected = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/cirkel_unselected");
            InGameMenu.txSkillFrame_Selected = Content.Load<Texture2D>("GUI/InGameMenu/Equipment/cirkel_selected");
            InGameMenu.txSkills_CategoryBox = Content.Load<Texture2D>("GUI/InGameMenu/Skills/box_category");
            InGameMenu.txSkills_CategoryBox_Shine = Content.Load<Texture2D>("GUI/InGameMenu/Skills/box_category_shine");
            InGameMenu.txSkills_SkillpointBox = Content.Load<Texture2D>("GUI/InGameMenu/Skills/box_points");
            InGameMenu.txSkills_LayoutBox_Defense = Content.Load<Texture2D>("GUI/InGameMenu/Skills/defense_ram");
            InGameMenu.txSkills_LayoutBox_Offense = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Offense_ram");


            InGameMenu.txSkills_Icon_AttackDamage = Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_attackdamage");
            InGameMenu.txSkills_Icon_AttackSpeed = Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_attackspeed");
            InGameMenu.txSkills_Icon_CastSpeed = Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_castspeed");
            InGameMenu.txSkills_Icon_HealthBoost = Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_healthboost");
            InGameMenu.txSkills_Icon_MagicDamage = Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_magicdamage");
            InGameMenu.txSkills_Icon_ManaBoost = Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_manaboost");

            InGameMenu.txCrafting_ConfirmBox_Bot = Content.Load<Texture2D>("GUI/InGameMenu/Crafting/confirm_content_bot");
            InGameMenu.txCrafting_ConfirmBox_Mid = Content.Load<Texture2D>("GUI/InGameMenu/Crafting/confirm_content_mid");
            InGameMenu.txCrafting_ConfirmBox_Top = Content.Load<Texture2D>("GUI/InGameMenu/Crafting/confirm_content_top");

            InGameMenu.txCrafting_ConfirmBox_ProgressBar1px = Content.Load<Texture2D>("GUI/InGameMenu/Crafting/crafting_progressbar1px");
            InGameMenu.txCrafting_ConfirmBox_ProgressBar1px_Green = Content.Load<Texture2D>("GUI/InGameMenu/Crafting/crafting_progressbar1px_green");
            InGameMenu.txCrafting_ConfirmBox_ProgressBar1px_Yellow = Content.Load<Texture2D>("GUI/InGameMenu/Crafting/crafting_progressbar1px_yellow");
            InGameMenu.txCrafting_ConfirmBox_ProgressBar1px_Red = Content.Load<Texture2D>("GUI/InGameMenu/Crafting/crafting_progressbar1px_red");
            InGameMenu.txCrafting_ConfirmBox_ProgressBarFrame = Content.Load<Texture2D>("GUI/InGameMenu/Crafting/crafting_progress");
            InGameMenu.txCrafting_ConfirmButton_NotSelected = Content.Load<Texture2D>("GUI/InGameMenu/Crafting/confirm_unselected");
            InGameMenu.txCrafting_ConfirmButton_Selected = Content.Load<Texture2D>("GUI/InGameMenu/Crafting/confirm_selected");

            //JOURNAL GFX
            InGameMenu.txJournal_Category_Codex = Content.Load<Texture2D>("GUI/InGameMenu/Journal/codex");
            InGameMenu.txJournal_Category_Quests = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Quests");
            InGameMenu.txJournal_Category_Tutorials = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Tutorials");
            InGameMenu.txJournal_Category_Cards = Content.Load<Texture2D>("GUI/InGameMenu/Journal/cards");
            

            InGameMenu.txJournal_Character_Infobar = Content.Load<Texture2D>("GUI/InGameMenu/Journal/char_loc_infobar");
            InGameMenu.txJournal_Character_Infobar_selected = Content.Load<Texture2D>("GUI/InGameMenu/Journal/char_loc_infobar_selected");
            InGameMenu.txJournal_Character_Namebar = Content.Load<Texture2D>("GUI/InGameMenu/Journal/char_loc_namebar");
            InGameMenu.txJournal_Character_Quickinfo_text = Content.Load<Texture2D>("GUI/InGameMenu/Journal/char_content_text");
            

            InGameMenu.txJournal_Character_IconBackground = Content.Load<Texture2D>("GUI/InGameMenu/Journal/CharacterIcons/Background");
            InGameMenu.txJournal_Character_IconBackgroundFancy = Content.Load<Texture2D>("GUI/InGameMenu/Journal/CharacterIcons/Background2");

            InGameMenu.txJournal_Enemy_SeedIcon = Content.Load<Texture2D>("GUI/InGameMenu/Journal/seed_icon");
            InGameMenu.txJournal_Enemy_EmptyItem = Content.Load<Texture2D>("GUI/InGameMenu/Journal/emptyslot");
            
            InGameMenu.txJournal_Enemy_Infobar = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Enemy_Infobar");
            InGameMenu.txJournal_Enemy_Infobar_selected = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Enemy_Infobar_selected");
            InGameMenu.txJournal_Enemy_Namebar = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Enemy_namebar");
            
            InGameMenu.txJournal_Enemy_IconBackground = Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Background");
            InGameMenu.txJournal_Enemy_IconBackgroundFancy = Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Background02");    
            InGameMenu.txJournal_Enemy_IconBackground_ListSelected = Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/BackgroundBSel");
            InGameMenu.txJournal_Enemy_IconBackground_ListUnselected = Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/BackgroundB");

            InGameMenu.txJournal_Enemycontent_BGFrame = Content.Load<Texture2D>("GUI/InGameMenu/Journal/enemy_content_BGframe");
            InGameMenu.txJournal_Enemycontent_DescriptionBoxBot = Content.Load<Texture2D>("GUI/InGameMenu/Journal/enemy_content_contentboxbot");
            InGameMenu.txJournal_Enemycontent_DescriptionBoxMid = Content.Load<Texture2D>("GUI/InGameMenu/Journal/enemy_content_contentboxmid");
            InGameMenu.txJournal_Enemycontent_DescriptionBoxTop = Content.Load<Texture2D>("GUI/InGameMenu/Journal/enemy_content_contentboxtop");
            InGameMenu.txJournal_Enemycontent_Kantstreck = Content.Load<Texture2D>("GUI/InGameMenu/Journal/enemy_content_kantstreck");
            InGameMenu.txJournal_Enemycontent_Namebar = Content.Load<Texture2D>("GUI/InGameMenu/Journal/enemy_content_namebar");
            InGameMenu.txJournal_Enemycontent_Quickinfo = Content.Load<Texture2D>("GUI/InGameMenu/Journal/enemy_content_quickinfo");
            InGameMenu.txJournal_Enemycontent_Quickinfo_text = Content.Load<Texture2D>("GUI/InGameMenu/Journal/enemy_content_text");

            InGameMenu.txJournal_Quests_Infobar = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Quest_Infobar");
            InGameMenu.txJournal_Quests_Infobar_selected = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Quest_Infobar_selected");
            InGameMenu.txJournal_Quests_Namebar = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Quest_namebar");
            InGameMenu.txJournal_Quests_Progressbar = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Quest_progressbar");
            InGameMenu.txJournal_Quests_Star = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Quest_star");
            InGameMenu.txJournal_Quests_Star_empty = Content.Load<Texture2D>("GUI/InGameMenu/Journal/Quest_star_empty");
            InGameMenu.txJournal_Quests_Content_ActiveObjective = Content.Load<Texture2D>("GUI/InGameMenu/Journal/quest_content_active");
            InGameMenu.txJournal_Quests_Content_CompletedObjective = Content.Load<Texture2D>("GUI/InGameMenu/Journal/quest_content_completed");
            InGameMenu.txJournal_Quests_Content_HorizontalDivider = Content.Load<Texture2D>("GUI/InGameMenu/Journal/quest_content_dividerline_horizontal");
            InGameMenu.txJournal_Quests_Content_LockedObjective = Content.Load<Texture2D>("GUI/InGameMenu/Journal/quest_content_lock");
            InGameMenu.txJournal_Quests_Content_RewardBox = Content.Load<Texture2D>("GUI/InGameMenu/Journal/quest_content_rewardbox");
            InGameMenu.txJournal_Quests_Content_RewardEXP = Content.Load<Texture2D>("GUI/InGameMenu/Journal/quest_content_expreward_small");
            InGameMenu.txJournal_Quests_Content_RewardTalentOrb = Content.Load<Texture2D>("GUI/InGameMenu/Journal/quest_content_talentreward");
            InGameMenu.txJournal_Quests_Content_RewardTownUpgrade = Content.Load<Texture2D>("GUI/InGameMenu/Journal/quest_content_houseupgrade");
            InGameMenu.txJournal_Quests_Content_TypeBox = Content.Load<Texture2D>("GUI/InGameMenu/Journal/quest_content_typebox");
            InGameMenu.txJournal_Quests_Content_VerticalDivider1px = Content.Load<Texture2D>("GUI/InGameMenu/Journal/quest_content_dividerline_vertical");
            InGameMenu.txJournal_Quests_Content_ObjectiveboxTop = Content.Load<Texture2D>("GUI/InGameMenu/Journal/quest_content_objectiveboxtop");

            InGameMenu.txJournal_Quests_Icons_Main = Content.Load<Texture2D>("GUI/HUD/Quest/questtype_main");
            InGameMenu.txJournal_Quests_Icons_Hunting = Content.Load<Texture2D>("GUI/HUD/Quest/questtype_hunting");
            InGameMenu.txJournal_Quests_Icons_Delivery = Content.Load<Texture2D>("GUI/HUD/Quest/questtype_delivery");
            InGameMenu.txJournal_Quests_Icons_Collect = Content.Load<Texture2D>("GUI/HUD/Quest/questtype_collection");
            InGameMenu.txJournal_Quests_Icons_Bounty = Content.Load<Texture2D>("GUI/HUD/Quest/questtype_bounty");

            InGameMenu.txJournal_Quests_IconsSmall_Main = Content.Load<Texture2D>("GUI/HUD/Quest/questtypesmall_main");
            InGameMenu.txJournal_Quests_IconsSmall_Hunting = Content.Load<Texture2D>("GUI/HUD/Quest/questtypesmall_hunting");
            InGameMenu.txJournal_Quests_IconsSmall_Delivery = Content.Load<Texture2D>("GUI/HUD/Quest/questtypesmall_delivery");
            InGameMenu.txJournal_Quests_IconsSmall_Collect = Content.Load<Texture2D>("GUI/HUD/Quest/questtypesmall_collect");
            InGameMenu.txJournal_Quests_IconsSmall_Bounty = Content.Load<Texture2D>("GUI/HUD/Quest/questtypesmall_bounty");

            InGameMenu.txItemFrame_NotSelected = Content.Load<Texture2D>("GUI/InGameMenu/Inventory/itemsortering_omarkerad");
            InGameMenu.txItemFrame_Selected = Content.Load<Texture2D>("GUI/InGameMenu/Inventory/itemsortering_markerad");
            InGameMenu.txItemFrame_SelectedFrame = Content.Load<Texture2D>("GUI/InGameMenu/Inventory/itemsortering_ram");
            InGameMenu.txItemFrame_Details = Content.Load<Texture2D>("GUI/InGameMenu/Inventory/iteminfo");
            InGameMenu.txItemFrame2_NotSelected = Content.Load<Texture2D>("GUI/InGameMenu/Inventory/itemsortering2_omarkerad");
            InGameMenu.txItemFrame2_Selected = Content.Load<Texture2D>("GUI/InGameMenu/Inventory/itemsortering2_markerad");

            InGameMenu.txPopup_Equipped = Content.Load<Texture2D>("GUI/InGameMenu/equippedrutan");




            #region Full scroll bar
            InGameMenu.txMainContentScroll_BackgroundLong = Content.Load<Texture2D>("GUI/InGameMenu/scroller_bg_long");
            InGameMenu.txMainContentScroll_Background = Content.Load<Texture2D>("GUI/InGameMenu/scroller_bg");
            InGameMenu.txMainContentScroll_Top = Content.Load<Texture2D>("GUI/InGameMenu/scrollbar_top");
            InGameMenu.txMainContentScroll_Mid = Content.Load<Texture2D>("GUI/InGameMenu/scrollbar_mid");
            InGameMenu.txMainContentScroll_Bottom = Content.Load<Texture2D>("GUI/InGameMenu/scrollbar_bot");
            #endregion
        }
        //--------------------------------------------------------------------------

        public void Enter()
        {
            // A server sends two leading bytes, then its own connection identifier, then true, on
            // channel 7 with reliable ordered delivery. A client sends the same message without
            // the identifier. TrueExit sends the same messages with false in place of true.
            // Offline, neither branch runs and nothing is sent.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = Program.game._Network_CreateMessage();
                msg.Write((byte)255);
                msg.Write((byte)17);
                msg.Write(Program.game.xLocalPlayer.iConnectionIdentifier);
                msg.Write(true);
                Program.game._Network_SendMessage(msg, 7, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
            else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                OutMessage msg = Program.game._Network_CreateMessage();
                msg.Write((byte)255);
                msg.Write((byte)17);
                msg.Write(true);
                Program.game._Network_SendMessage(msg, 7, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }

            // Only the non-client side in RogueLike mode does this. During a run or arena practice
            // a remembered SaveAndQuit selection is turned into EndRun, and outside them a
            // remembered EndRun (not drawn there) back into SaveAndQuit.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                if (CAS.RogueLikeSession.bInRun || CAS.RogueLikeSession.bInArenaPractice)
                {
                    if (xSystemView.enSelectedCategory == SystemView.Categories.SaveAndQuit)
                    {
                        xSystemView.enSelectedCategory = SystemView.Categories.EndRun;
                    }
                }
                else if (xSystemView.enSelectedCategory == SystemView.Categories.EndRun)
                {
                    xSystemView.enSelectedCategory = SystemView.Categories.SaveAndQuit;
                }
            }

            v2GhostCursorPos = Vector2.Zero;
            // Game1's three sorting methods run on every opening, before the menu flags are set.
            // The lists the tabs read are therefore rebuilt from the current game state each time,
            // not carried over from the last opening.
            Game1 xGame = Program.GetTheGame();
            xGame._InGameMenu_SortInventoryView();
            xGame._InGameMenu_SortCraftingView();
            xGame._InGameMenu_SortEnemiesAndShit();
            // TrueExit guards ResumeCues with the same enCurrentRole == 0 test. A pause here is
            // therefore matched by a resume there, unless the role changes while the menu is open.
            if (xGame.xNetworkInfo.enCurrentRole == 0)
            {
                xGame.xSoundSystem.PauseCues();
            }

            // Marks the menu as open and entering, at the Main view, with fEntireMenuAppear back
            // at 0. Clearing bIsExiting cancels any close that was still in progress.
            bInGameMenu = true;
            bJustChangedState = true;
            xTopView.bIsEntering = true;
            enCurrentView = BaseView.Main;
            xTopView.fEntireMenuAppear = 0f;
            xTopView.bIsExiting = false;
            // The system tab starts each opening from the current zoom and fullscreen options, so
            // a choice left unapplied in an earlier opening is dropped.
            xSystemView.iSelectedZoomLevel = xGame.xOptions.iZoom;
            xSystemView.enSelectedFullScreen = xGame.xOptions.enFullScreen;

            // The shared rebind list is cleared before it is refilled, so repeated openings do not
            // stack duplicates. It then holds 17 buttons in a fixed order: the four directions,
            // Attack, Shield, L1, and Spell01 to Spell10.
            Program.game.xGlobalData.xMainMenuData.lxKeyboardButtonsToRebind.Clear();
            List<GameButton> lxRebindList = Program.game.xGlobalData.xMainMenuData.lxKeyboardButtonsToRebind;
            LocalInputHelper xInput = Program.game.xInput_Game;
            lxRebindList.Add(xInput.Up);
            lxRebindList.Add(xInput.Right);
            lxRebindList.Add(xInput.Down);
            lxRebindList.Add(xInput.Left);
            lxRebindList.Add(xInput.Attack);
            lxRebindList.Add(xInput.Shield);
            lxRebindList.Add(xInput.L1);
            lxRebindList.Add(xInput.Spell01);
            lxRebindList.Add(xInput.Spell02);
            lxRebindList.Add(xInput.Spell03);
            lxRebindList.Add(xInput.Spell04);
            lxRebindList.Add(xInput.Spell05);
            lxRebindList.Add(xInput.Spell06);
            lxRebindList.Add(xInput.Spell07);
            lxRebindList.Add(xInput.Spell08);
            lxRebindList.Add(xInput.Spell09);
            lxRebindList.Add(xInput.Spell10);

            // The bottom bar starts each opening with the same two entries, Select and Exit Menu,
            // whatever it showed when the menu last closed.
            ChangeBotHelpBar(new HelpBarBotEntry(xGame.xInput_Menu.Action, "Select", false), new HelpBarBotEntry(xGame.xInput_Menu.MenuButton, "Exit Menu", false));

            // Only the first Enter builds the preview. bAttackCancelable is read from the real
            // player entity before building and written back after, so whatever building and
            // updating the preview does to that flag is undone.
            if (xPlayerPreview == null)
            {
                bool bAttackCancelable = xGame.xLocalPlayer.xEntity.bAttackCancelable;
                xPlayerPreview = new PlayerRenderComponent(xGame.xLocalPlayer.xEntity);
                xPlayerPreview.av4ClothingColors = xPlayerPreview.xOwnerObject.xRenderComponent.av4ClothingColors;
                // The idle animation set is looked up as "Idle" for male characters and as
                // "IdleFemale" otherwise.
                string sGenderSuffix = "";
                if (!xPlayerPreview.xOwnerObject.Owner.xViewStats.bIsMale)
                {
                    sGenderSuffix = "Female";
                }
                // The animation is stored under key 2, and the SwitchAnimation call below selects
                // the same key, so the two must change together.
                xPlayerPreview.dixAnimations.Add(2, new PlayerAnimation(2, 2, xGame._Animations_GetAnimationSet(xPlayerPreview.xOwnerObject.Owner, "Idle" + sGenderSuffix, "Down", false, false, false, false), new Vector2(12f, 30f), 4, 1, 24, 32, 0, 0, 1, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, false, true));
                xPlayerPreview.xTransform = new TransformComponent(new Vector2(132f, 173f));
                xPlayerPreview.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying, 1f);
                // The current frame is set by hand to a rectangle at the sheet's origin before the
                // first Update call.
                xPlayerPreview.GetCurrentAnimation().recCurrentFrame = new Rectangle(0, 0, 24, 32);
                xPlayerPreview.Update();
                xGame.xLocalPlayer.xEntity.bAttackCancelable = bAttackCancelable;

                // The local player's VFX chain is copied link by link only when the preview is
                // built. Links the player gains later do not reach the preview on later openings.
                List<VFXChainLink> lxVFXChain = CAS.LocalPlayer.xEntity.xRenderComponent.GetVFXChain();
                for (int i = 0; i < lxVFXChain.Count; i++)
                {
                    xPlayerPreview.AddVFXChainLink(lxVFXChain[i], -1);
                }
            }
            // Runs on every opening and clears the local player's equip queue before the menu is
            // used.
            xGame.xLocalPlayer.xGUIStuff.ClearEquipQueue();
            // The clothing colours are set once, when the preview is built. The hairdo colours, by
            // contrast, are read from the player's render component on every opening.
            xPlayerPreview.av4HairdoColors = xPlayerPreview.xOwnerObject.xRenderComponent.av4HairdoColors;

            if (xJournalView.xEnemyCharSprite == null)
            {
                // The entity shell and the transform are both placed at (358, 160) times 2, which
                // is (716, 320).
                xJournalView.xEnemyCharSprite = new AnimatedRenderComponent(new EntityShell(new Vector2(358f, 160f) * 2f));
                xJournalView.xEnemyCharSprite.xCamera = new Camera();
                xJournalView.xEnemyCharSprite.xTransform = new TransformComponent(new Vector2(358f, 160f) * 2f);
            }
            // The preview gets a new Camera on every opening, replacing the one from the previous
            // opening.
            xPlayerPreview.xCamera = new Camera();

            // Picks the map location from the current zone number when a level is loaded; with no
            // level, the previous selection stays. The tests run in order and the first match
            // wins. Zone 9 gives PillarMountains, a zone from 500 to 510 gives Desert unless it is
            // Desert_PortTown, and a zone outside every range, such as 150, keeps the earlier
            // location.
            if (Program.game.xLevelMaster.xCurrentLevel != null)
            {
                int iZone = (int)Program.game.xLevelMaster.xCurrentLevel.enZone;
                if (iZone >= 106 && iZone <= 123)
                    xMapView.enSelectedLocation = MapView.Locations.FlyingTemple_Temple;
                else if (iZone >= 8 && iZone <= 10)
                    xMapView.enSelectedLocation = MapView.Locations.PillarMountains;
                else if (iZone >= 6 && iZone <= 7)
                    xMapView.enSelectedLocation = MapView.Locations.StartingTon;
                else if (iZone == 11)
                    xMapView.enSelectedLocation = MapView.Locations.EverelmeVost;
                else if (iZone == 13)
                    xMapView.enSelectedLocation = MapView.Locations.EvergrindWest;
                else if (iZone == 20)
                    xMapView.enSelectedLocation = MapView.Locations.ZhamlaRuins;
                else if (iZone == 12)
                    xMapView.enSelectedLocation = MapView.Locations.EvergrindSouth;
                else if (iZone >= 14 && iZone <= 100)
                    xMapView.enSelectedLocation = MapView.Locations.EvergrindCity;
                else if (iZone >= 200 && iZone <= 202)
                    xMapView.enSelectedLocation = MapView.Locations.Winterland;
                else if (iZone == 203)
                    xMapView.enSelectedLocation = MapView.Locations.SantaFae;
                else if (iZone >= 56 && iZone <= 74)
                    xMapView.enSelectedLocation = MapView.Locations.SeasonChangeTemple;
                else if (iZone >= 300 && iZone <= 303)
                    xMapView.enSelectedLocation = MapView.Locations.MountBloom;
                else if (iZone >= 101 && iZone <= 105)
                    xMapView.enSelectedLocation = MapView.Locations.PumpkinWoods;
                else if (iZone >= 400 && iZone <= 417)
                    xMapView.enSelectedLocation = MapView.Locations.TaiMing;
                else if (iZone >= 500 && iZone <= 510)
                {
                    // PortTown lies inside the 500 to 510 range, so it is told apart by its enum
                    // value within that branch rather than by a range of its own.
                    if (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.Desert_PortTown)
                        xMapView.enSelectedLocation = MapView.Locations.PortTown;
                    else
                        xMapView.enSelectedLocation = MapView.Locations.Desert;
                }
                else if (iZone >= 600 && iZone <= 699)
                    xMapView.enSelectedLocation = MapView.Locations.GhostShip;
            }

            // In RogueLike mode, the badge list is rebuilt from the equipped pins, with one
            // BadgeRender per slot, including slots that hold 0, and the cursor moves to the first
            // non-zero slot. With pins 0, 5 and 7, the list gets three entries and the cursor goes
            // to 1. If every slot holds 0, the cursor keeps its old position.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                bool bFoundEquippedPin = false;
                xPinView.lxEquippedBadges.Clear();
                for (int i = 0; i < xGame.xLocalPlayer.xEquipment.lenEquippedPins.Count; i++)
                {
                    xPinView.lxEquippedBadges.Add(new Watchers.PlaceBadgeWatcher.BadgeRender(CAS.LocalPlayer.xEquipment.lenEquippedPins[i]));
                    if (xGame.xLocalPlayer.xEquipment.lenEquippedPins[i] != 0 && !bFoundEquippedPin)
                    {
                        bFoundEquippedPin = true;
                        xPinView.iCursorPosition = i;
                    }
                }
            }
        }

        public void Exit()
        {
            // A repeated call while the menu is already closing returns here, so the input delay
            // is not applied twice. Exit leaves bInGameMenu true; TrueExit is what sets it to
            // false.
            if (xTopView.bIsExiting)
                return;

            xTopView.bIsExiting = true;
            xTopView.bIsEntering = false;
            // Locks both the menu and game inputs until the keys held are let go (a button seen up
            // drops its lock at once), so the press that closed the menu is not also handled by
            // the game, however long it is held.
            Program.game._Input_AddDelayToButtons(Program.game.xInput_Menu, Program.game.xInput_Game, int.MaxValue);
        }

        public void TrueExit()
        {
            // Sends the same messages as Enter, but ending in false instead of true.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = Program.game._Network_CreateMessage();
                msg.Write((byte)255);
                msg.Write((byte)17);
                msg.Write(Program.game.xLocalPlayer.iConnectionIdentifier);
                msg.Write(false);
                Program.game._Network_SendMessage(msg, 7, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
            else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                OutMessage msg = Program.game._Network_CreateMessage();
                msg.Write((byte)255);
                msg.Write((byte)17);
                msg.Write(false);
                Program.game._Network_SendMessage(msg, 7, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }

            // An options page of the system tab closed with the menu is left as its back key
            // leaves it: the picked video options are set and the settings written.
            if (xSystemView.enMenuLevel == SystemView.MenuLevel.Content)
                Program.game._InGameMenu_System_LeaveOptions();

            // Once the menu is marked closed, every tab goes back to its top level and the cursors
            // below go back to 0. Selected categories, sort orders and any scroll offsets not
            // named below carry over to the next opening.
            bInGameMenu = false;
            bJustChangedState = true;
            xSkillView.iChargeUnlocked = 0;
            xInventoryView.enMenuLevel = InventoryView.MenuLevel.Top;
            enCurrentView = BaseView.Main;
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == 0)
            {
                Program.GetTheGame().xSoundSystem.ResumeCues();
            }

            xInventoryView.enEquipOverride = InventoryView.EquipOverride.None;
            xInventoryView.bInRecipeLibrary = false;
            xInventoryView.xPopup.iPopupVariant = -1;
            xSkillView.enMenuLevel = SkillView.MenuLevel.Top;
            xJournalView.enMenuLevel = JournalView.MenuLevel.Top;
            xEquipmentView.iCursorPosition = 0;
            xEquipmentView.bInGroup = false;
            xEquipmentView.iSelectedGroup = 0;
            xEquipmentView.xPopup.iPopupVariant = -1;
            xEquipmentView.iGhostCursorPosition = -1;
            xEquipmentView.enEquipOverride = EquipmentView.EquipOverride.None;
            xJournalView.iInContentPosition = 0;
            xJournalView.iInContentSubPosition = 0;
            xJournalView.iScrollOffsetTopContent = 0;
            xJournalView.iScrollOffsetDetailContent = 0;
            xMapView.enMenuLevel = MapView.MenuLevel.Top;
            xSkillView.xPopup = new PopupA();
            xSkillView.bInDetailsHehe = false;
            xSkillView.iJustLeveledSkill = -1;
            xSkillView.enEquipOverride = SkillView.EquipOverride.None;
            xSystemView.enMenuLevel = SystemView.MenuLevel.Top;
            xSystemView.iInContentPosition = 0;
            xCraftingView.enMenuLevel = CraftingView.MenuLevel.Top;
            xCraftingView.iInContentPosition = 0;
            xCraftingView.xPopup.ExitPopup();
            xCharacterView.xPopup.ExitPopup();
            xCharacterView.iCursorPosition = 0;
            xCharacterView.iSelectedBox = 0;
            xCharacterView.bInStatBox = false;
            xCraftingView.fPopupAppear = 0f;
            xCraftingView.fPopupAlpha = 0f;
            // Setting iEquippedCycle to 0 ends any notice that SetNoticeText started; sEquipText
            // keeps its last text.
            iEquippedCycle = 0;

            // Both shared managers are emptied on every close, after all the state resets, so
            // anything loaded through them must be loaded again on the next opening. If Init has
            // not run, these static fields are still null and these calls throw.
            contTempAssetManager.Unload();
            xQueueContent.Unload();
        }

        /// <summary>
        /// Replaces the notice text and sets iEquippedCycle to 1 to start the notice. TrueExit
        /// later sets the cycle back to 0 but leaves the text in place.
        /// </summary>
        public void SetNoticeText(string sText)
        {
            sEquipText = sText;
            iEquippedCycle = 1;
        }

        /// <summary>
        /// "Equipped!" is the notice text until the first SetNoticeText call replaces it.
        /// </summary>
        public string sEquipText = "Equipped!";
        public int iEquippedCycle = 0;

        #region STATIC TEXTURE2D

        /// <summary>
        /// The static textures below are shared by every InGameMenu instance and stay null until
        /// Init assigns them.
        /// </summary>
        public static Texture2D txSkills_Animation_SilverPoint;
		public static Texture2D txSkills_Animation_GoldPoint;
		public static Texture2D txSkills_Animation_TalentPoint;

        //SYSTEM TEXTURES
        public static Texture2D txOptions_Difficulty, txOptions_Hard;

        //Skill Rocket
        public static Texture2D txSkills_NewChargeUnlocked;

        //Help fönstret längst ner
        public static Texture2D txWindow_HelpBarBot,
        txWindow_HelpBarBot_KeyLeft,
        txWindow_HelpBarBot_KeyMid,
        txWindow_HelpBarBot_KeyRight,

        txWindow_HelpBarBot_Key_ArrowLeft,
        txWindow_HelpBarBot_Key_ArrowUp,
        txWindow_HelpBarBot_Key_ArrowRight,
        txWindow_HelpBarBot_Key_ArrowDown,

        txWindow_HelpBarBot_Xbox_A,
        txWindow_HelpBarBot_Xbox_B,
        txWindow_HelpBarBot_Xbox_X,
        txWindow_HelpBarBot_Xbox_Y,
        txWindow_HelpBarBot_Xbox_LB,
        txWindow_HelpBarBot_Xbox_RB,
        txWindow_HelpBarBot_Xbox_LT,
        txWindow_HelpBarBot_Xbox_RT,
        txWindow_HelpBarBot_Xbox_Default,
        txWindow_HelpBarBot_Xbox_Start,
        txWindow_HelpBarBot_Xbox_Back;

        public static Texture2D txScrollArrowEnforcer, txSnapeBarCoin, txRecipeIndicator, tx1HIndicator, tx2HIndicator, txHousingIndicator;


        //Skills
        public static Texture2D txSkills_Talents_BoxGeneral, txSkills_Talents_BoxMelee, txSkills_Talents_BoxMagic;
        /// <summary>
        /// Each digit array has 10 slots, and Init's loop puts image i at index i.
        /// </summary>
        public static Texture2D[] atxSilverPointNumbers = new Texture2D[10];
        public static Texture2D[] atxGoldPointNumbers = new Texture2D[10];
        public static Texture2D[] atxTalentPointNumbers = new Texture2D[10];
        public static Texture2D txSkills_Talents_IconBG, txSkills_Talents_IconBGMaxed, txSkills_Talents_Infobox, txSkills_Talents_InfoboxMaxed;
        /// <summary>
        /// Six slots, holding lvl_0 to lvl_5 in index order.
        /// </summary>
        public static Texture2D[] atxTalentLevel = new Texture2D[6];
        public static Texture2D txSkills_Refund_Box, txSkills_Refund_Button;
        public static Texture2D txSkillFrame_NotSelected, txSkillFrame_Selected, txSkillFrame_Details;
        

        //Equipment
        public static Texture2D txEquipment_StyleBox;
        public static Texture2D txEquipment_StyleBox_Shine;


        //Shop And Inventory
        public static Texture2D  txItemBackground;
        public static Texture2D txItem_EquippedE;


        //World map
        public static Texture2D txMap_MapNonFlying, txMap_MapFlying, txMap_MapFlyingAndShip, txMap_MapFull, txMap_ShadowDesert, txMap_ShadowDesert_Less, txMap_ShadowEvergrindCity, txMap_ShadowEverelmeVost, txMap_ShadowBotRight, txMap_ShadowBotRightCorner, txMap_ShadowEvergrindSouth, txMap_ShadowEvergrindWest, txMap_ShadowZhamlaRuins, txMap_ShadowBelowSeasonne, txMap_ShadowFlyingTemple, txMap_ShadowMtBloom, txMap_ShadowDesertTown, txMap_ShadowPumpkinWoods, txMap_ShadowSeasonTemple, txMap_ShadowSnowland;
        public static Texture2D txMap_DiscoveryTaiMing_Present, txMap_DiscoveryTaiMing_Past;
             
        public static Texture2D txMap_Mark_Area, txMap_Mark_Teleport, txMap_MarkStar_Area, txMap_MarkStar_Teleport,txMap_Mark_Arrow;
        public static Texture2D txMap_CompletionLeft, txMap_CompletionBotRight;


        //System
        public static Texture2D txOptions_Volumebar, txOptions_Volumefill, txOptions_Yes, txOptions_No, txOptions_WindowFull, txOptions_1x, txOptions_2x, txOptions_3x, txOptions_Box_Top, txOptions_Box_Mid, txOptions_Box_Bot, txOptions_Fast, txOptions_Fullscreen, txOptions_ItemShare, txOptions_EachTake, txOptions_KeyConfig, txOptions_Mentorship, txOptions_MessageSpeed, txOptions_MusicVolume, txOptions_Normal, txOptions_Options, txOptions_RoundRobin, txOptions_Slow, txOptions_SoundVolume, txOptions_Zoom;

        //Trophies
        public static Texture2D txJournal_Trophies_Namebar;
        public static Texture2D txJournal_Trophies_EntryBox;
        public static Texture2D txJournal_Trophies_EntryBox_Selected;
        public static Texture2D txJournal_Trophies_Frame;
        public static Texture2D txJournal_Trophies_GoldCoin;
        public static Texture2D txJournal_Trophies_Lock;

        //Journal Maps
        public static Texture2D txJournal_Maps_BlueScroll;
        public static Texture2D txJournal_Maps_RedScroll;
        public static Texture2D txJournal_Maps_GreenScroll;
        
        public static Texture2D txJournal_Maps_BlueDone;
        public static Texture2D txJournal_Maps_RedDone;
        public static Texture2D txJournal_Maps_GreenDone;

        public static Texture2D txJournal_Maps_TextFrame;

        

        //Crafting
        public static Texture2D txCrafting_ConfirmBox_Top,
            txCrafting_ConfirmBox_Mid,
            txCrafting_ConfirmBox_Bot,
            txCrafting_ConfirmButton_Selected,
            txCrafting_ConfirmButton_NotSelected,
            txCrafting_ConfirmBox_ProgressBarFrame,
            txCrafting_ConfirmBox_ProgressBar1px,
            txCrafting_ConfirmBox_ProgressBar1px_Green,
            txCrafting_ConfirmBox_ProgressBar1px_Yellow,
            txCrafting_ConfirmBox_ProgressBar1px_Red;

        //Crafting Details
        public static Texture2D txCrafting_Namebar, txCrafting_Infobar, txCrafting_Infobar_Selected,
            txCrafting_MainItemBkg, txCrafting_MainItemBkgSelected;

        //Journal 
        public static Texture2D txJournal_Quests_Infobar,
            txJournal_Quests_Infobar_selected,
            txJournal_Quests_Namebar,
            txJournal_Quests_Progressbar,
            txJournal_Quests_Star,
            txJournal_Quests_Star_empty,

            txJournal_Quests_Content_ActiveObjective,
            txJournal_Quests_Content_CompletedObjective,
            txJournal_Quests_Content_LockedObjective,

            txJournal_Quests_Content_RewardBox,
            txJournal_Quests_Content_TypeBox,

            txJournal_Quests_Content_RewardEXP,
            txJournal_Quests_Content_RewardTalentOrb,
            txJournal_Quests_Content_RewardTownUpgrade,

            txJournal_Quests_Content_HorizontalDivider,
            txJournal_Quests_Content_VerticalDivider1px,

            txJournal_Quests_Content_ObjectiveboxTop;


        public static Texture2D txJournal_Quests_Icons_Main,
            txJournal_Quests_Icons_Bounty,
            txJournal_Quests_Icons_Collect,
            txJournal_Quests_Icons_Delivery,
            txJournal_Quests_Icons_Hunting;

        public static Texture2D txJournal_Quests_IconsSmall_Main,
            txJournal_Quests_IconsSmall_Bounty,
            txJournal_Quests_IconsSmall_Collect,
            txJournal_Quests_IconsSmall_Delivery,
            txJournal_Quests_IconsSmall_Hunting;

        public static Texture2D txJournal_Quests_Tracked;

        public static Texture2D txJournal_CharLoc_Infobar,
            txJournal_CharLoc_Infobar_selected;

        public static Texture2D txJournal_Character_IconBackground,
            txJournal_Character_IconBackgroundFancy;

        public static Texture2D txJournal_Enemy_IconBackground,
            txJournal_Enemy_IconBackgroundFancy,
            txJournal_Enemy_IconBackground_ListUnselected,
            txJournal_Enemy_IconBackground_ListSelected;

        public static Texture2D txJournal_Enemy_SeedIcon;

        public static Texture2D txJournal_Enemy_Infobar,
            txJournal_Enemy_Infobar_selected,
            txJournal_Enemy_Namebar,
            txJournal_Enemy_EmptyItem;

        public static Texture2D txJournal_Enemycontent_BGFrame,
            txJournal_Enemycontent_DescriptionBoxBot,
            txJournal_Enemycontent_DescriptionBoxMid,
            txJournal_Enemycontent_DescriptionBoxTop,
            txJournal_Enemycontent_Kantstreck,
            txJournal_Enemycontent_Namebar,
            txJournal_Enemycontent_Quickinfo,
            txJournal_Enemycontent_Quickinfo_text;

        public static Texture2D txJournal_Character_Namebar,
            txJournal_Character_Infobar,
            txJournal_Character_Infobar_selected,
            txJournal_Character_Quickinfo_text;

        //GameOver_Continue
        public static Texture2D txGameOver_Bag,
            txGameOver_SpriteBg,
            txGameOver_Continue,
            txGameOver_Frame_botright,
            txGameOver_Frame_topleft,
            txGameOver_GameOver,
            txGameOver_Window,
            txGameOver_Quit,
            txGameOver_GoodQuestion,

            txGameOver_P1Marker,
            txGameOver_P2Marker,
            txGameOver_P3Marker,
            txGameOver_P4Marker,

            txGameOver_ContinueHeart,
            txGameOver_Tip;

        public static Texture2D txSkills_Frame_Air;
        public static Texture2D txSkills_Frame_Earth;
        public static Texture2D txSkills_Frame_Fire;
        public static Texture2D txSkills_Frame_Ice;
        public static Texture2D txSkills_Frame_MagicPassive;
        public static Texture2D txSkills_Frame_CombatPassive;
        public static Texture2D txSkills_Frame_OneHanded;
        public static Texture2D txSkills_Frame_TwoHanded;
        public static Texture2D txSkills_Frame_SupportBuffs;
        public static Texture2D txSkills_Frame_SupportDefensive;
        public static Texture2D txSkills_Frame_SupportOffensive;

        public static Texture2D txSkills_SkillFrame_Bronze;
        public static Texture2D txSkills_SkillFrame_Silver;
        public static Texture2D txSkills_SkillFrame_Gold;
        public static Texture2D txSkills_SkillBar;
        public static Texture2D txSkills_SkillBar_3;

        public static Texture2D txSkills_SkillPoint_Bronze;
        public static Texture2D txSkills_SkillPoint_Silver;
        public static Texture2D txSkills_SkillPoint_Silver_3;
        public static Texture2D txSkills_SkillPoint_Gold;
        public static Texture2D txSkills_SkillPoint_Shine;
        public static Texture2D txSkills_SkillPoint_Shine_3;

        public static Texture2D txSkills_SkillFrame_Shine;
        public static Texture2D txSkills_Frame_OneHandedShine;
        public static Texture2D txSkills_Frame_TwoHandedShine;
        public static Texture2D txSkills_Frame_CombatPassiveShine;

        public static Texture2D txSkills_Details_PictureFrame;
        public static Texture2D txSkills_Details_TextboxTop;
        public static Texture2D txSkills_Details_TextboxMid;
        public static Texture2D txSkills_Details_TextboxBot;

        public static Texture2D txSkills_Details_ChargeBronze;
        public static Texture2D txSkills_Details_ChargeSilver;
        public static Texture2D txSkills_Details_ChargeGold;
        public static Texture2D txSkills_Details_ChargeFinal;

        public static Texture2D txSkills_Popup_UpgradeTop;
        public static Texture2D txSkills_Popup_UpgradeBot;

        public static Texture2D txSkills_BronzeCrystal;
        public static Texture2D txSkills_SilverCrystal;
        public static Texture2D txSkills_GoldCrystal;

        public static Texture2D txPopupA_Top;
        public static Texture2D txPopupA_Mid;
        public static Texture2D txPopupA_Bot;
        
        public static Texture2D txPopupA_Upgrade;
        public static Texture2D txPopupA_MoreInfo;
        public static Texture2D txPopupA_EquipSkill;
        public static Texture2D txPopupA_Quickslot;
        public static Texture2D txPopupA_EquipItem;
        public static Texture2D txPopupA_DropItem,
            txPopupA_Remove,
            txPopupA_Move,
            txPopupA_Rebind,
            txPopupA_Hide,
            txPopupA_Show,
            txPopupA_EquipSlot1,
            txPopupA_EquipSlot2,
            txPopupA_Recipes,
            txPopupA_UseItem,
            txPopupA_EquipStyle,
            txPopupA_Refund,
            txPopupA_Craft,
            txPopupA_Track,
            txPopupA_Untrack;


        public static Texture2D txTestPryl;

        public static Texture2D txCharacter_Header;
        public static Texture2D txCharacter_MainBkg;
        public static Texture2D txCharacter_StatBkg;
        public static Texture2D txCharacter_PetBkg;
        public static Texture2D txCharacter_InfoBkg;

        //Journal GFX Cards
        public static Texture2D txJournal_Cards_Albumheader;
        public static Texture2D txJournal_Cards_Bonusheader;

        public static Texture2D txJournal_Cards_TotalCardsText;

        public static Texture2D txJournal_Cards_Frame;
        public static Texture2D txJournal_Cards_Divider;
        public static Texture2D txJournal_Cards_IconUnknown;

        /*BONUS*/
        public static Texture2D txJournal_Cards_BonusTop;
        public static Texture2D txJournal_Cards_BonusMid;
        public static Texture2D txJournal_Cards_BonusBot;
        
        //Journal GFX Category Icons
        public static Texture2D txJournal_Category_Quests;
        public static Texture2D txJournal_Category_Codex;
        public static Texture2D txJournal_Category_Tutorials;
        public static Texture2D txJournal_Category_Cards;
        public static Texture2D txJournal_Category_TotalBonuses;


        public static Texture2D txSkills_LevelUpReminder_Plus;
        public static Texture2D txSkills_LevelUpReminder_Text;
        public static Texture2D txSkills_Skillinfo_Tag_AttackModifier;
        public static Texture2D txSkills_Skillinfo_Tag_BlocksEnergy;
        public static Texture2D txSkills_Skillinfo_Tag_EaseOfUse;
        public static Texture2D txSkills_Skillinfo_Tag_Gimmicky;
        public static Texture2D txSkills_Skillinfo_Tag_HighDMG;
        public static Texture2D txSkills_Skillinfo_Tag_HighMobility;
        public static Texture2D txSkills_Skillinfo_Tag_HighSkill;
        public static Texture2D txSkills_Skillinfo_Tag_LongRange;
        public static Texture2D txSkills_Skillinfo_Tag_PassiveEffect;
        public static Texture2D txSkills_Skillinfo_Tag_ShortCharge;
        public static Texture2D txSkills_Skillinfo_Tag_Slowing;
        public static Texture2D txSkills_Skillinfo_Tag_Summon;
        public static Texture2D txSkills_Skillinfo_Tag_Surrounding;
        public static Texture2D txSkills_Skillinfo_Tag_Targeted;
        public static Texture2D txSkills_Skillinfo_TagShadow;

        public static Texture2D txSkills_Skillinfo_CostGold;
        public static Texture2D txSkills_Skillinfo_CostSilver;
        public static Texture2D txSkills_Skillinfo_CostTalent;


        public static Texture2D txSkills_Icon_AttackDamage;
        public static Texture2D txSkills_Icon_AttackSpeed;
        public static Texture2D txSkills_Icon_CastSpeed;
        public static Texture2D txSkills_Icon_HealthBoost;
        public static Texture2D txSkills_Icon_MagicDamage;
        public static Texture2D txSkills_Icon_ManaBoost;

        public static Texture2D txCharacterInfo_ExpBar;
        public static Texture2D txCharacterInfo_Exp1px;

        public static Texture2D txPins_BKG;

        #region Full scroll bar
        public static Texture2D txMainContentScroll_Background, txMainContentScroll_BackgroundLong, txMainContentScroll_Top, txMainContentScroll_Mid, txMainContentScroll_Bottom;
        #endregion

        public static Texture2D txItemFrame_NotSelected, txItemFrame_SelectedFrame, txItemFrame_Selected, txItemFrame_Details;
        public static Texture2D txItemFrame2_NotSelected, txItemFrame2_Selected;

        
        public static Texture2D txCategory_NotSelected,
            txCategory_Selected,
            txCategory_SelectedShine,
            txSorting_NotSelected,
            txSorting_Selected,
            txCursor_Category,

            txCategoryIcon_Character,
            txCategoryIcon_Equip,
            txCategoryIcon_Items,
            txCategoryIcon_Trunk,
            txCategoryIcon_Skills,
            txCategoryIcon_Crafting,
            txCategoryIcon_Pins,
            txCategoryIcon_Unknown,
            txCategoryIcon_Journal,
            txCategoryIcon_System,
            txCategoryIcon_Map,

            txEquipment_QuickslotBox,
            txEquipment_QuickslotBox_Shine,
            txEquipment_GearBox,
            txEquipment_GearBox_Shine,

            txEquipment_SkillsBox,
            txEquipment_PetBox,
            txEquipment_BeltBox,

            txEquipment_GearBox_LeftDecor,
            txEquipment_GearBox_RightDecor,
            txEquipment_StyleBox_LeftDecor,
            txEquipment_StyleBox_RightDecor,

            txEquipment_Quickslot_EmptyCircle,

            txEquipment_Silhouette_Accessory,
            txEquipment_Silhouette_Armor,
            txEquipment_Silhouette_Belt,
            txEquipment_Silhouette_Facegear,
            txEquipment_Silhouette_Headgear,
            txEquipment_Silhouette_Pet,
            txEquipment_Silhouette_Shield,
            txEquipment_Silhouette_Shoes,
            txEquipment_Silhouette_Skills,
            txEquipment_Silhouette_Weapon,

            txSkills_CategoryBox, 
            txSkills_CategoryBox_Shine,
            txSkills_SkillpointBox,
            txSkills_LayoutBox_Defense,
            txSkills_LayoutBox_Offense,

            txCharacter_GoldboxOLD,
            txCharacter_PetboxOLD,
            txCharacter_Petbox_selectedOLD,
            txCharacter_PetframeOLD,
            txCharacter_StatsboxOLD,
            txCharacter_StatstextOLD,
            txCharacter_TitlebarOLD;



        public static Texture2D txWindow_MainContent, txWindow_CategorySelect, txWindow_ItemInformation, txWindow_CharacterInfo_OLD, txWindow_LeftInfo_CharBkg, txWindow_LeftInfo_NameBkgLeft, txWindow_LeftInfo_NameBkgMid, txWindow_LeftInfo_NameBkgRight, txWindow_LeftInfo_CoinBkgLeft, txWindow_LeftInfo_CoinBkgMid, txWindow_LeftInfo_CoinBkgRight, txWindow_LeftInfo_InfoBkg;

        public static Texture2D txWindow_TitleBox_Inventory,
            txWindow_TitleBox_Inventory_ArcadeMode,
            txWindow_TitleBox_Equipment,
            txWindow_TitleBox_Skills,
            txWindow_TitleBox_Crafting,
            txWindow_TitleBox_Pins,
            txWindow_TitleBox_Journal,
            txWindow_TitleBox_System,

            txWindow_TitleBox_Map;


        public static Texture2D txPopup_Equipped;

        /// <summary>
        /// The selector for the menu
        /// </summary>
        public static Texture2D txSelect, txGhostSelect;

        #endregion END OF STATIC TEXTURE2D

        /// <summary>
        /// A popup is closed while iPopupVariant is -1. iPopupFade counts the fade: 0 means idle, 1
        /// to 5 means fading in, and -1 to -5 means fading out.
        /// </summary>
        public class PopupA
        {
            /// <summary>
            /// Twenty-five members, numbered in source order from Upgrade (0) to DropItem (24).
            /// Inserting a member in the middle shifts every later number.
            /// </summary>
            public enum Options
            {
                Upgrade = 0,
                MoreInfo,
                EquipSkill,

                EquipItem,
                Quickslot,
                Remove,
                Move,
                Rebind,
                Show,
                Hide,
                Use,
                EquipAccessoryA,
                EquipAccessoryB,
                CheckRecipes,

                EquipStyle,

                Perk_Unlock,
                Perk_Equip01,
                Perk_Equip02,
                Perk_Equip03,
                Perk_Unequip,

                Refund,
                Track,
                UnTrack,

                Craft,

                DropItem
            }
            /// <summary>
            /// -1 means no popup is open. EnterPopup sets a variant, and the end of a fade-out in
            /// StandardUpdate sets it back to -1.
            /// </summary>
            public int iPopupVariant = -1;
            public int iPopupPosition;
            public int iPopupFade;
            /// <summary>
            /// Neither EnterPopup nor ExitPopup touches this list, so its options stay until the
            /// owner changes them.
            /// </summary>
            public List<Options> lxOptionsToShow = new List<Options>();

            /// <summary>
            /// Each call moves the fade one step. A positive fade counts up and drops to 0 on
            /// reaching 6, leaving the popup open. A negative fade counts down and, on reaching -6,
            /// drops to 0 and closes the popup by resetting variant and position. After EnterPopup,
            /// the fade runs 1, 2, 3, 4, 5, then 6 becomes 0 on the fifth call. After ExitPopup, it
            /// runs -1 to -5 and closes on the fifth call.
            /// </summary>
            public void StandardUpdate()
            {
                if (iPopupFade != 0)
                {
                    if (iPopupFade > 0)
                    {
                        iPopupFade++;

                        if (iPopupFade == 6)
                        {
                            iPopupFade = 0;
                        }
                    }
                    else if (iPopupFade < 0)
                    {
                        iPopupFade--;

                        if (iPopupFade == -6)
                        {
                            iPopupFade = 0;
                            iPopupVariant = -1;
                            iPopupPosition = 0;
                        }
                    }
                }
            }

            /// <summary>
            /// Opens at once with the given variant and restarts the fade-in at 1 and the position
            /// at 0, even if another popup was already showing or fading out.
            /// </summary>
            public void EnterPopup(int iVariant)
            {
                iPopupVariant = iVariant;
                iPopupFade = 1;
                iPopupPosition = 0;
            }
            /// <summary>
            /// Starts a fade-out from any fade at or above 0, including partway through a fade-in.
            /// A fade-out already running is left alone, so a second call does not restart it. On a
            /// closed popup, it still runs a five-step fade that ends by setting the variant to -1
            /// again.
            /// </summary>
            public void ExitPopup()
            {
                if (iPopupFade >= 0)
                {
                    iPopupFade = -1;
                }
            }
        }
    }
}

/*
 * Declares the state a HUD renderer keeps: a large set of static textures and fonts, plus
 * per-instance fields for quest and recipe tracking, quest update counters, bar appearance, HUD
 * fades, zone titles and gold additions. The static fields hold one reference each that every
 * HudRenderComponent shares, while the counters, flags and tracked objects belong to each
 * instance. As declared, reference fields start null, ints start at zero, the float at 0.0 and the
 * bools false. The view and Esc alpha fields carry no access modifier and so are private to the
 * class.
 */
using System;

//XNA
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public partial class HudRenderComponent : RenderComponent
    {
        // Constants
        public const int NewEquipDisplayTime = 360;

        // Variables
        PlayerView xView;
        // Gold sfx loop
        public SoundSystem.CueWrapper cueGoldLoop;
        // Quest Tracking Variables
        public Quests.Quest xTrackedQuest;
        /// <summary>
        /// The tracked recipe sits beside the tracked quest, so a quest and a recipe can be held at
        /// the same time.
        /// </summary>
        public Crafting.CraftSystem.DisplayRecipe xTrackedRecipe;
        /// <summary>
        /// This flag is a separate field from xTrackedRecipe, and nothing in these declarations
        /// keeps the two in step, so each must be set on its own.
        /// </summary>
        public Boolean bRecipeTracked;
        // Quest Update Variables
        public Quests.Quest xUpdatedQuest;
        /// <summary>
        /// Two counters describe one quest update, one for the update and one for its text, and
        /// both start at zero.
        /// </summary>
        public int iQuestUpdateCounter;
        /// <summary>
        /// The text counter is separate from iQuestUpdateCounter, so the two can hold different
        /// values.
        /// </summary>
        public int iQuestUpdateTextCounter;
        // Movement Tutorial Gamepad Icons
        public static Texture2D txHest;
        /// <summary>
        /// As static fields, the HP and MP textures are single references shared across all
        /// instances, not loaded per component.
        /// </summary>
        public static Texture2D txHP10First;
        public static Texture2D txMP10First;
        public static Texture2D txHP1px;
        /// <summary>
        /// The HP and MP textures come in matching pairs: a 10First texture and a 1px texture for
        /// each.
        /// </summary>
        public static Texture2D txMP1px;

        /// <summary>
        /// The keyboard variant is a separate static field from txHest, not a state of the same
        /// texture.
        /// </summary>
        public static Texture2D txHest_Keyboard;
        // Quickslot 
        public static Texture2D txQuickSlotCircle;

        // Keybind Backplates
        public static Texture2D txKeybindLeft;
        /// <summary>
        /// Keybind backplates are split into left, middle and right pieces.
        /// </summary>
        public static Texture2D txKeybindMid;
        public static Texture2D txKeybindRight;
        // PreReq Texture Displays (For Quickslotted Spells)
        public static Texture2D tx1HPreReq;
        /// <summary>
        /// One prerequisite texture each for one-handed and two-handed, per the names.
        /// </summary>
        public static Texture2D tx2HPreReq;
        // Enemy Battle Name Display Texture
        public static Texture2D txMonsterNameLeft;
        /// <summary>
        /// The enemy name plate uses the same left, middle and right split as the keybind
        /// backplates.
        /// </summary>
        public static Texture2D txMonsterNameMid;
        public static Texture2D txMonsterNameRight;
        // Large Enemy Battle Name Display Texture
        public static Texture2D txMonsterNameLeft_Large;
        /// <summary>
        /// The large and medium name plate sets repeat the same three-piece layout with a size
        /// suffix.
        /// </summary>
        public static Texture2D txMonsterNameMid_Large;
        public static Texture2D txMonsterNameRight_Large;
        // Medium Enemy Battle Name Display Texture
        public static Texture2D txMonsterNameLeft_Medium;
        public static Texture2D txMonsterNameMid_Medium;
        public static Texture2D txMonsterNameRight_Medium;
        // Gold Textures.
        public static Texture2D txGoldPickupLeft;
        // Item Name Textures.
        public static Texture2D txItemPickupBasicLeft;
        /// <summary>
        /// Item pickup plates cover three tiers (Basic, Good, Legendary) in three pieces each, so
        /// nine fields per size.
        /// </summary>
        public static Texture2D txItemPickupBasicMid;
        public static Texture2D txItemPickupBasicRight;
        public static Texture2D txItemPickupGoodLeft;
        public static Texture2D txItemPickupGoodMid;
        public static Texture2D txItemPickupGoodRight;
        public static Texture2D txItemPickupLegendaryLeft;
        public static Texture2D txItemPickupLegendaryMid;
        public static Texture2D txItemPickupLegendaryRight;
        // Item Name Textures - Large.
        public static Texture2D txItemPickupBasicLeft_Large;
        /// <summary>
        /// With the default, Large and Medium sizes, the item pickup plates total 27 static
        /// textures.
        /// </summary>
        public static Texture2D txItemPickupBasicMid_Large;
        public static Texture2D txItemPickupBasicRight_Large;
        public static Texture2D txItemPickupGoodLeft_Large;
        public static Texture2D txItemPickupGoodMid_Large;
        public static Texture2D txItemPickupGoodRight_Large;
        public static Texture2D txItemPickupLegendaryLeft_Large;
        public static Texture2D txItemPickupLegendaryMid_Large;
        public static Texture2D txItemPickupLegendaryRight_Large;
        // Item Name Textures - Medium.
        public static Texture2D txItemPickupBasicLeft_Medium;
        public static Texture2D txItemPickupBasicMid_Medium;
        public static Texture2D txItemPickupBasicRight_Medium;
        public static Texture2D txItemPickupGoodLeft_Medium;
        public static Texture2D txItemPickupGoodMid_Medium;
        public static Texture2D txItemPickupGoodRight_Medium;
        public static Texture2D txItemPickupLegendaryLeft_Medium;
        public static Texture2D txItemPickupLegendaryMid_Medium;
        public static Texture2D txItemPickupLegendaryRight_Medium;
        // Waiting For Friends indicator when all teleport stones are found.
        public static Texture2D txWaitingGatherFriends;
        /// <summary>
        /// The gather indicator has a base texture plus Down and Left variants, each a separate
        /// field.
        /// </summary>
        public static Texture2D txWaitingGatherFriendsDown;
        public static Texture2D txWaitingGatherFriendsLeft;
        // HP/MP Fonts
        public static SpriteFont fontHPMP;
        /// <summary>
        /// Both HUD fonts are static SpriteFonts, shared like the textures.
        /// </summary>
        public static SpriteFont fontItemPickup;
        // Zone Title Texture (To use lighting on bottom border)
        public static Texture2D txZoneLine;
        // HP/MP Bar Texture
        public static Texture2D txHPMPBarCombo;
        /// <summary>
        /// The shield and spell bars are held separately from the combined HP/MP bar texture.
        /// </summary>
        public static Texture2D txShieldBar;
        public static Texture2D txSpellBar;
        // Ghost Special Chat
        public static Texture2D txGhostCry;
        /// <summary>
        /// Four ghost chat textures: cry, angry, shout and flag.
        /// </summary>
        public static Texture2D txGhostAngry;
        public static Texture2D txGhostShout;
        public static Texture2D txGhostFlag;
        // Waiting For Players Text
        public static Texture2D txWaitingForPlayers;
        /// <summary>
        /// Two waiting-for-players textures are held, separate from the gather-friends indicator
        /// set.
        /// </summary>
        public static Texture2D txWaitingForPlayers2;
        // Tips System: Bag Character
        public static Texture2D txBagTipsTop_Trunk;
        /// <summary>
        /// The bag tips top piece has Trunk and Naniva variants plus a plain one, while the middle
        /// and bottom pieces are single fields.
        /// </summary>
        public static Texture2D txBagTipsTop_Naniva;
        public static Texture2D txBagTipsTop;
        public static Texture2D txBagTipsMid;
        public static Texture2D txBagTipsBot;
        // -- Bubble
        public static Texture2D txBagTipsBubbleTop;
        /// <summary>
        /// The speech bubble repeats the top, middle and bottom split of the tips frame.
        /// </summary>
        public static Texture2D txBagTipsBubbleMid;
        public static Texture2D txBagTipsBubbleBot;
        // --  Character Textures
        public static Texture2D txBagTalk;
        /// <summary>
        /// Each tips character has its own talk texture.
        /// </summary>
        public static Texture2D txTrunkTalk;
        public static Texture2D txNanivaTalk;
        // Quest Textures.
        public static Texture2D txQuestCompleted;
        /// <summary>
        /// Quest completion has a base texture plus flash and animation textures.
        /// </summary>
        public static Texture2D txQuestCompleted_Flash;
        public static Texture2D txQuestCompleted_Animation;
        // Level Up Indicator textures (Recipe Use)
        public static Texture2D txLevelReminder;
        // Super Level Challenge Effects (Recipe Use)
        public static Texture2D txSuperLevelEffect;
        // Quest Tracker
        public static Texture2D txQuestTracker_Unfinished;
        /// <summary>
        /// The quest tracker keeps unfinished and finished textures alongside its top, middle and
        /// bottom frame pieces.
        /// </summary>
        public static Texture2D txQuestTracker_Finished;
        public static Texture2D txQuestTracker_Top;
        public static Texture2D txQuestTracker_Mid;
        public static Texture2D txQuestTracker_Bot;
        // Quest Icon Indicators
        public static Texture2D txQuestIndicator_Get;
        /// <summary>
        /// Each quest indicator, Get and Update, pairs a base texture with an _Appear texture.
        /// </summary>
        public static Texture2D txQuestIndicator_Get_Appear;
        public static Texture2D txQuestIndicator_Update;
        public static Texture2D txQuestIndicator_Update_Appear;
        // Card Updates
        public static Texture2D txCardUpdate_AlbumAnimation;
        /// <summary>
        /// Card updates pair an album animation texture with a three-piece frame.
        /// </summary>
        public static Texture2D txCardUpdate_Top;
        public static Texture2D txCardUpdate_Mid;
        public static Texture2D txCardUpdate_Bot;
        // Weapon Cooldown Tracking Aids
        public static Texture2D txCooldownReference_360;
        /// <summary>
        /// Two cooldown references: a full 360 texture and a 180 split texture.
        /// </summary>
        public static Texture2D txCooldownReference_180split;
        // Equipment Buff Arrows
        public static Texture2D txBuffStartArrow;
        /// <summary>
        /// Buff start and end arrows are separate static textures.
        /// </summary>
        public static Texture2D txBuffEndArrow;
        // Timer frames
        public static Texture2D txBufftimerFrame;
        // Equipment Buffs
        public static Texture2D txBuffHaste;
        /// <summary>
        /// Two equipment buff textures: haste and protect.
        /// </summary>
        public static Texture2D txBuffProtect;
        // Potion Buffs
        public static Texture2D txBuffPot_Armor;
        /// <summary>
        /// Eight potion buff textures in all, from armor through crit.
        /// </summary>
        public static Texture2D txBuffPot_Mana;
        public static Texture2D txBuffPot_Speed;
        public static Texture2D txBuffPot_Damage;
        public static Texture2D txBuffPot_Chicken;
        public static Texture2D txBuffPot_Loot;
        public static Texture2D txBuffPot_Wealth;
        public static Texture2D txBuffPot_Crit;

        /// <summary>
        /// The berserk passive, berserk bonus and ATK up icons are declared apart from the potion
        /// set.
        /// </summary>
        public static Texture2D txBuff_BerserkPassive;
        public static Texture2D txBuff_BerserkBonus;
        public static Texture2D txBuff_ATKUp;
        // Charging Potions
        public static Texture2D txPotion_FillIndicator;
        /// <summary>
        /// The charging potion indicator has a base, a golden variant and a fill texture.
        /// </summary>
        public static Texture2D txPotion_FillIndicator_Golden;
        public static Texture2D txPotion_FillIndicator_Fill;
        // Achievements
        public static Texture2D txAchievementGet_Animation;
        /// <summary>
        /// The achievement display pairs an animation texture with a static one.
        /// </summary>
        public static Texture2D txAchievementGet;
        // Dropped Key
        public static Texture2D txKey;
        // Minimap
        public static Texture2D txMiniMap_MainBG;
        /// <summary>
        /// The minimap holds three backgrounds (main, unknown, explored) and nine room icons.
        /// </summary>
        public static Texture2D txMiniMap_UnknownBG;
        public static Texture2D txMiniMap_ExploredBG;
        public static Texture2D txMiniMap_IconBoss;
        public static Texture2D txMiniMap_IconTreasure;
        public static Texture2D txMiniMap_IconChallenge;
        public static Texture2D txMiniMap_IconPuzzle;
        public static Texture2D txMiniMap_IconNextLevel;
        public static Texture2D txMiniMap_IconShop;
        public static Texture2D txMiniMap_IconNurse;
        public static Texture2D txMiniMap_IconEvent;
        public static Texture2D txMiniMap_IconHealthorb;
        // Teleport
        public static Texture2D txTeleportUnlock;
        /// <summary>
        /// The teleport unlock, like the achievement display, pairs a static texture with an
        /// animation texture.
        /// </summary>
        public static Texture2D txTeleportUnlock_Animation;
        // Frosty Friend Menu
        public static Texture2D txFrostyFriend_Desummon;
        /// <summary>
        /// The Frosty Friend menu has seven textures, including a cancel variant of Defense and two
        /// locked directions.
        /// </summary>
        public static Texture2D txFrostyFriend_Defense;
        public static Texture2D txFrostyFriend_Defense_Cancel;
        public static Texture2D txFrostyFriend_Offense;
        public static Texture2D txFrostyFriend_Slam;
        public static Texture2D txFrostyFriend_LockedRight;
        public static Texture2D txFrostyFriend_LockedUp;
        // Buff Menu
        public static Texture2D txBuffGUIArrow_Up;
        /// <summary>
        /// The buff menu has one arrow texture per direction: up, right, down and left.
        /// </summary>
        public static Texture2D txBuffGUIArrow_Right;
        public static Texture2D txBuffGUIArrow_Down;
        public static Texture2D txBuffGUIArrow_Left;
        // Roguelike: Unlocks
        public static Texture2D txRoguelikeUnlocks;
        /// <summary>
        /// The roguelike unlocks pair a static texture with an animation.
        /// </summary>
        public static Texture2D txRoguelikeUnlocks_Animation;
        // Roguelike: Final Score
        public static Texture2D txRogueLike_ScoreBox_Box_Gamepad;
        /// <summary>
        /// The score box has gamepad and keyboard versions held as two fields.
        /// </summary>
        public static Texture2D txRogueLike_ScoreBox_Box_Keyboard;
        // HP/MP Bars
        public int iBarAppearCounter;
        // HUD Fade Outs 
        public int iHUDFadeCounter;
        /// <summary>
        /// The alpha is a float, unlike the int fade counter beside it, and starts at 0.0.
        /// </summary>
        public float fWaitingForPlayersAlpha;
        // Zone Titles
        public Texture2D txZoneTitle;
        /// <summary>
        /// Unlike the static textures, txZoneTitle is an instance field, so each component holds
        /// its own zone title texture with its own counter.
        /// </summary>
        public int iZoneTitleCounter;
        // Esc Press Counter
        int iPressEscAlphaTracker;
        // Esc Gold Display Variables
        public int iArcadiaGoldAddCounter;
        /// <summary>
        /// The gold addition keeps a counter and an amount as two ints, both zero at start.
        /// </summary>
        public int iArcadiaGoldAddAmount;
        // Waiting For Players
        public bool bWaitingForPlayers;

    }
}

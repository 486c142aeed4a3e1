/*
 * Holds the roguelike mode's interface and floor-title textures in public static fields, so any
 * code can draw them without passing references around. Init builds a content manager from the
 * service provider and root directory of a manager passed in. Load hands that manager to
 * ArcadeModeArenaMenu.Init and then assigns every texture field and digit array from fixed asset
 * paths. Unload calls Unload on the same manager. The three methods share only the static Content
 * field, so Init has to run before the other two, and each texture stays null until Load reaches
 * its assignment.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    /// <summary>
    /// A static holder with no instance state. Every member is static, so all callers see the same
    /// textures and the same manager for the whole process.
    /// </summary>
    public class RogueLikeUniqueResources
    {
        /// <summary>
        /// Null until Init assigns it. Load and Unload both call through this field, and because it
        /// is public, other code can also load assets through it. Those assets then share this
        /// manager's Unload call.
        /// </summary>
        public static ContentManager Content;

        /// <summary>
        /// Village, dojo, fishing, reminder and quiz textures. Each is assigned near the end of
        /// Load, so code that runs in the middle of a Load call can still see these as null.
        /// </summary>
        public static Texture2D txRogueLike_Village_GoldIcon;
        public static Texture2D txRogueLike_Village_GoldBox;
        public static Texture2D txRogueLike_Village_EssenceBox;
        public static Texture2D txRogueLike_Village_PerkActive;
        public static Texture2D txRogueLike_Village_PerkEmpty;
        public static Texture2D txRogueLike_Village_ActiveQuestBox;
        public static Texture2D txRogueLike_DojoVictoryShield;
        public static Texture2D txRogueLike_DojoDefeatShield;
        public static Texture2D txRogueLike_DojoLine;
        public static Texture2D txRogueLike_KeepStuff_SmallBox;
        public static Texture2D txRogueLike_NewFish;
        public static Texture2D txRogueLike_BetmanReminderBkg;
        public static Texture2D txRogueLike_Quiz_ItemBackground;
        public static Texture2D txRogueLike_Quiz_TimerHUD;

        /// <summary>
        /// Word, digit and flower pieces, loaded from the Bkg/ZoneX_RogueLike folder rather than
        /// the GUI folders. The digits are ten separate fields, not an array, so code that needs
        /// the texture for a digit value has to map the value to the field itself.
        /// </summary>
        public static Texture2D txFloorTitle_Floor;
        public static Texture2D txFloorTitle_0;
        public static Texture2D txFloorTitle_1;
        public static Texture2D txFloorTitle_2;
        public static Texture2D txFloorTitle_3;
        public static Texture2D txFloorTitle_4;
        public static Texture2D txFloorTitle_5;
        public static Texture2D txFloorTitle_6;
        public static Texture2D txFloorTitle_7;
        public static Texture2D txFloorTitle_8;
        public static Texture2D txFloorTitle_9;
        public static Texture2D txFloorTitle_FlowerLeft;
        public static Texture2D txFloorTitle_FlowerRight;

        /// <summary>
        /// One texture per character, loaded from challenge_failed_f through challenge_failed_dot,
        /// so each character is a separate image. Start and subtitle-line textures follow.
        /// </summary>
        public static Texture2D txRogueLike_ChallengeFailed_F;
        public static Texture2D txRogueLike_ChallengeFailed_A;
        public static Texture2D txRogueLike_ChallengeFailed_I;
        public static Texture2D txRogueLike_ChallengeFailed_L;
        public static Texture2D txRogueLike_ChallengeFailed_E;
        public static Texture2D txRogueLike_ChallengeFailed_D;
        public static Texture2D txRogueLike_ChallengeFailed_Period;
        public static Texture2D txRogueLike_ChallengeStart;
        public static Texture2D txRogueLike_ChallengeSubtitleLine;


        /// <summary>
        /// Floor-clear, boss-clear and room-clear panel textures. The single ScoreMini icons are
        /// grouped here, each loaded from a miniscore_ file in GUI/HUD/Roguelike.
        /// </summary>
        public static Texture2D txRogueLike_FloorClear_TitleBig;
        public static Texture2D txRogueLike_FloorClear_TitleSmall;
        public static Texture2D txRogueLike_FloorClear_RankBox;
        public static Texture2D txRogueLike_FloorClear_RoomScore;
        public static Texture2D txRogueLike_FloorClear_RoomScoreEmpty;
        public static Texture2D txRogueLike_FloorClear_RoomsClearedTitle;
        public static Texture2D txRogueLike_BossClear_Box_Badge;
        public static Texture2D txRogueLike_BossClear_Box;
        public static Texture2D txRogueLike_BossClear_Text;
        public static Texture2D txRogueLike_RoomClear_Box;
        public static Texture2D txRogueLike_RoomClear_Text;
        public static Texture2D txRogueLike_RoomClear_Text_Challenge;
        /// <summary>
        /// Loaded after the digit loop in Load, from the miniscoreoreange_plus path. That is the
        /// same file prefix as the orange digit array, with plus in place of a digit.
        /// </summary>
        public static Texture2D txRogueLike_ScoreMini_OrangeScore_Plus;
        public static Texture2D txRogueLike_ScoreMini_Challenge;
        public static Texture2D txRogueLike_ScoreMini_Kill;
        public static Texture2D txRogueLike_ScoreMini_BossDefeated;
        public static Texture2D txRogueLike_ScoreMini_RoomClear;
        public static Texture2D txRogueLike_ScoreMini_Item;
        public static Texture2D txRogueLike_ScoreMini_Card;
        public static Texture2D txRogueLike_ScoreMini_RankS;
        public static Texture2D txRogueLike_ScoreMini_RankA;
        public static Texture2D txRogueLike_ScoreMini_RankB;
        public static Texture2D txRogueLike_ScoreMini_RankC;

        /// <summary>
        /// Two all-clear textures from different folders: the miniscore one from GUI/HUD/Roguelike
        /// and the stamp one from its Floor Cleared subfolder.
        /// </summary>
        public static Texture2D txRogueLike_ScoreMini_AllClear;
        public static Texture2D txRogueLike_FloorClear_AllClear;

        /// <summary>
        /// Game-over screen textures, the only group loaded from GUI/GameOver/Roguelike rather than
        /// GUI/HUD.
        /// </summary>
        public static Texture2D txRogueLike_Gameover_Title;
        public static Texture2D txRogueLike_Gameover_Reward;
        public static Texture2D txRogueLike_Gameover_Scorebox;
        public static Texture2D txRogueLike_Gameover_NewBest;
        public static Texture2D txRogueLike_Gameover_SteamSubmitBox;
        public static Texture2D txRogueLike_Gameover_SteamSubmitYes;
        public static Texture2D txRogueLike_Gameover_SteamSubmitNo;

        /// <summary>
        /// The timer comes from the top of GUI/HUD/Roguelike. The three mold-essence textures share
        /// the Perks folder with the perk shop group below.
        /// </summary>
        public static Texture2D txRogueLike_ChallengeTimer;
        public static Texture2D txRogueLike_MoldEssence_Bg;
        public static Texture2D txRogueLike_MoldEssence_BoxSelected;
        public static Texture2D txRogueLike_MoldEssence_BoxUnselected;

        /// <summary>
        /// Perk shop textures. Three numbered equip popups are separate fields, loaded from
        /// popup_equip1 to popup_equip3, so a caller picks one by field rather than by index.
        /// </summary>
        public static Texture2D txRogueLike_Perkshop_Bg;
        public static Texture2D txRogueLike_Perkshop_PopupEquip1;
        public static Texture2D txRogueLike_Perkshop_PopupEquip2;
        public static Texture2D txRogueLike_Perkshop_PopupEquip3;
        public static Texture2D txRogueLike_Perkshop_PopupUnequip;
        public static Texture2D txRogueLike_Perkshop_Unlock;
        public static Texture2D txRogueLike_Perkshop_BoxSelected;
        public static Texture2D txRogueLike_Perkshop_BoxUnselected;
        public static Texture2D txRogueLike_Perkshop_Owned;
        public static Texture2D txRogueLike_Perkshop_Equipped;
        public static Texture2D txRogueLike_Perkshop_ManagePerksTitle;
        public static Texture2D txRogueLike_Perkshop_MoldEssenceTitle;

        /// <summary>
        /// Nurse window textures, all from the Nurse subfolder.
        /// </summary>
        public static Texture2D txNurse_Window;
        public static Texture2D txNurse_HPBar;
        public static Texture2D txNurse_LeftArrow;
        public static Texture2D txNurse_RightArrow;

        /// <summary>
        /// Cinema menu textures, all from the Cinema subfolder.
        /// </summary>
        public static Texture2D txRogueLike_Cinema_MainBkg;
        public static Texture2D txRogueLike_Cinema_MainTitle;
        public static Texture2D txRogueLike_Cinema_EntryBkg;
        public static Texture2D txRogueLike_Cinema_SharingPopout;
        
        /// <summary>
        /// Bank textures. The owned-essence field loads the essence_counter file.
        /// </summary>
        public static Texture2D txRogueLike_Bank_MainBuy;
        public static Texture2D txRogueLike_Bank_MainSell;
        public static Texture2D txRogueLike_Bank_OwnedEssence;

        /// <summary>
        /// Bulletin board backgrounds and scroll pieces. The scroll box is split into top, middle
        /// and bottom textures, loaded from scroll_top, scroll_mid and scroll_bot.
        /// </summary>
        public static Texture2D txRogueLike_BulletinBoard_HighScoreBg;
        public static Texture2D txRogueLike_BulletinBoard_StatsBg;
        public static Texture2D txRogueLike_BulletinBoard_TrophyBg;
        public static Texture2D txRogueLike_BulletinBoard_TrophySelected;
        public static Texture2D txRogueLike_BulletinBoard_TrophyNotSelected;
        public static Texture2D txRogueLike_BulletinBoard_ScrollBar;
        public static Texture2D txRogueLike_BulletinBoard_ScrollBoxTop;
        public static Texture2D txRogueLike_BulletinBoard_ScrollBoxMid;
        public static Texture2D txRogueLike_BulletinBoard_ScrollBoxBot;

        /// <summary>
        /// Build interface textures. Confirm and decline load button_confirm and button_cancel.
        /// </summary>
        public static Texture2D txRogueLike_Build_InterfaceBase;
        public static Texture2D txRogueLike_Build_InterfaceGold;
        public static Texture2D txRogueLike_Build_InterfaceConfirm;
        public static Texture2D txRogueLike_Build_InterfaceDecline;

        /// <summary>
        /// Treat and curse textures from the TreatsCurses subfolder.
        /// </summary>
        public static Texture2D txRogueLike_Treats_MuffinHeader;
        public static Texture2D txRogueLike_Treats_CandyHeader;
        public static Texture2D txRogueLike_Treats_Picker;
        public static Texture2D txRogueLike_Treats_TreatInfoFrame;
        public static Texture2D txRogueLike_Treats_Arrow;
        public static Texture2D txRogueLike_Treats_IncompatibleBubble;
        public static Texture2D txRogueLike_Treats_IncompatibleIcon;

        /// <summary>
        /// Buff-timer icons, the only textures loaded from GUI/HUD/Bufftimers. They are the first
        /// fields assigned in Load.
        /// </summary>
        public static Texture2D txShrineBuff_ATKUp;
        public static Texture2D txShrineBuff_ASPDUp;
        public static Texture2D txShrineBuff_MSPDUp;
        public static Texture2D txShrineBuff_ShieldUP;
        public static Texture2D txShrineBuff_EPRegUp;
        public static Texture2D txShrineBuff_KnockbackImmune;
        public static Texture2D txShrineBuff_SRankHeal;


        /// <summary>
        /// Takes only the ServiceProvider and RootDirectory of pContent. Assets already loaded
        /// through pContent are not shared with the new manager, and paths in Load resolve against
        /// that same root directory. Calling Init again replaces Content without unloading the
        /// previous manager, and textures loaded through the earlier manager stay referenced by the
        /// static fields.
        /// </summary>
        public static void Init(ContentManager pContent)
        {
            // The new manager is created from Placeholders.BlankContentManager and stored as a
            // ContentManager. Every Load call in this class and the later Unload go through this
            // instance.
            Content = new Placeholders.BlankContentManager(pContent.ServiceProvider, pContent.RootDirectory);
        }

        /// <summary>
        /// The five arrays are created when the class is initialised, so they are never null. Their
        /// ten slots stay null until Load fills them. Slot ii holds the texture for digit ii, so
        /// valid indices run 0 to 9; any other index throws IndexOutOfRangeException.
        /// </summary>
        public static Texture2D[] txRogueLike_ScoreMini_RedScore = new Texture2D[10];
        public static Texture2D[] txRogueLike_ScoreMini_OrangeScore = new Texture2D[10];
        public static Texture2D[] txRogueLike_ScoreMini_BlueScore = new Texture2D[10];
        public static Texture2D[] txRogueLike_ScoreMini_GreenScore = new Texture2D[10];
        public static Texture2D[] txRogueLike_ScoreMini_PinkScore = new Texture2D[10];

        /// <summary>
        /// Needs Init first, because every load goes through Content. The assignments run in order,
        /// so if one load throws, the fields assigned before it keep their new textures and those
        /// after it keep their previous values, which are null on the first call. Calling Load
        /// again reassigns every field through the same manager.
        /// </summary>
        public static void Load()
        {
            // Runs before any texture is assigned and passes the same manager. Anything
            // ArcadeModeArenaMenu loads through it shares its lifetime with these textures and is
            // covered by the same Unload call.
            ArcadeModeArenaMenu.Init(RogueLikeUniqueResources.Content);

            // Paths are relative to Content's root directory and name assets without a file
            // extension.
            txShrineBuff_ATKUp = Content.Load<Texture2D>("GUI/HUD/Bufftimers/arcadia_dmg");
            txShrineBuff_ASPDUp = Content.Load<Texture2D>("GUI/HUD/Bufftimers/arcadia_spd");
            txShrineBuff_MSPDUp = Content.Load<Texture2D>("GUI/HUD/Bufftimers/arcadia_haste");
            txShrineBuff_ShieldUP = Content.Load<Texture2D>("GUI/HUD/Bufftimers/arcadia_shield");
            txShrineBuff_EPRegUp = Content.Load<Texture2D>("GUI/HUD/Bufftimers/arcadia_EP");
            txShrineBuff_KnockbackImmune = Content.Load<Texture2D>("GUI/HUD/Bufftimers/arcadia_knockback");
            txShrineBuff_SRankHeal = Content.Load<Texture2D>("GUI/HUD/Bufftimers/arcadia_srank");

            // Treat and curse textures, loaded in the reverse of their field order; the order of
            // these assignments has no effect on the result.
            txRogueLike_Treats_IncompatibleIcon = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/incompatible_icon");
            txRogueLike_Treats_IncompatibleBubble = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/incompatible_bubble");
            txRogueLike_Treats_Arrow = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/Arrow");
            txRogueLike_Treats_TreatInfoFrame = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/iteminfo_treat");
            txRogueLike_Treats_Picker = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/picker");
            txRogueLike_Treats_CandyHeader = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/CandyHeader");
            txRogueLike_Treats_MuffinHeader = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/MuffinHeader");

            // Build interface textures, loaded from the build subfolder.
            txRogueLike_Build_InterfaceBase = Content.Load<Texture2D>("GUI/HUD/Roguelike/build/interface");
            txRogueLike_Build_InterfaceGold = Content.Load<Texture2D>("GUI/HUD/Roguelike/build/interface_gold");
            txRogueLike_Build_InterfaceConfirm = Content.Load<Texture2D>("GUI/HUD/Roguelike/build/button_confirm");
            txRogueLike_Build_InterfaceDecline = Content.Load<Texture2D>("GUI/HUD/Roguelike/build/button_cancel");

            // From here on the calls name RogueLikeUniqueResources.Content explicitly. Inside this
            // class that is the same static field the earlier unqualified Content calls used.
            txNurse_RightArrow = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Nurse/nurse_arrowright");
            txNurse_LeftArrow = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Nurse/nurse_arrowleft");
            
            txNurse_HPBar = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Nurse/nurse_hpbar");
            txNurse_Window = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Nurse/nurse_bg");

            // Bulletin board backgrounds, loaded from the trophies_, stats_ and highscore_ files.
            txRogueLike_BulletinBoard_TrophyNotSelected = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/BulletinBoard/trophies_unselected");
            txRogueLike_BulletinBoard_TrophySelected = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/BulletinBoard/trophies_selected");
            txRogueLike_BulletinBoard_TrophyBg = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/BulletinBoard/trophies_bg");
            txRogueLike_BulletinBoard_StatsBg = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/BulletinBoard/stats_bg");
            txRogueLike_BulletinBoard_HighScoreBg = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/BulletinBoard/highscore_bg");
            txRogueLike_BulletinBoard_ScrollBar = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/BulletinBoard/scroll_bg");
            // The scroll box is drawn from three pieces, so all three must load for the box to be
            // complete.
            txRogueLike_BulletinBoard_ScrollBoxTop = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/BulletinBoard/scroll_top");
            txRogueLike_BulletinBoard_ScrollBoxMid = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/BulletinBoard/scroll_mid");
            txRogueLike_BulletinBoard_ScrollBoxBot = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/BulletinBoard/scroll_bot");

            // Cinema textures: MainBkg loads menubkg, MainTitle loads topbkg and EntryBkg loads
            // entrybkg.
            txRogueLike_Cinema_MainBkg = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Cinema/menubkg");
            txRogueLike_Cinema_MainTitle = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Cinema/topbkg");
            txRogueLike_Cinema_EntryBkg = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Cinema/entrybkg");
            txRogueLike_Cinema_SharingPopout = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Cinema/SharingPopout");

            // Bank textures; OwnedEssence loads the essence_counter file.
            txRogueLike_Bank_MainBuy = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Bank/main_buy");
            txRogueLike_Bank_MainSell = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Bank/main_sell");
            txRogueLike_Bank_OwnedEssence = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Bank/essence_counter");
            
            // Mold-essence background and box textures. They come from the Perks folder even
            // though their fields are grouped separately from the perk shop fields.
            txRogueLike_MoldEssence_Bg = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/BG_mold");
            txRogueLike_MoldEssence_BoxUnselected = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/moldbox_unselected");
            txRogueLike_MoldEssence_BoxSelected = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/moldbox_selected");

            // The MoldEssence title field belongs to the perk shop group but loads BG_moldessence,
            // and ManagePerks loads BG_manageperks.
            txRogueLike_Perkshop_MoldEssenceTitle = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/BG_moldessence");
            txRogueLike_Perkshop_ManagePerksTitle = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/BG_manageperks");
            txRogueLike_Perkshop_Equipped = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/equipped");
            txRogueLike_Perkshop_Owned = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/owned");
            txRogueLike_Perkshop_Bg = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/BG");
            // The three equip popups load popup_equip1, popup_equip2 and popup_equip3 in field
            // order.
            txRogueLike_Perkshop_PopupEquip1 = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/popup_equip1");
            txRogueLike_Perkshop_PopupEquip2 = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/popup_equip2");
            txRogueLike_Perkshop_PopupEquip3 = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/popup_equip3");
            txRogueLike_Perkshop_PopupUnequip = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/popup_unequip");
            txRogueLike_Perkshop_Unlock = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/popup_unlock");
            txRogueLike_Perkshop_BoxSelected = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/box_selected");
            txRogueLike_Perkshop_BoxUnselected = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/box_unselected");

            // Challenge timer texture, loaded from the root of GUI/HUD/Roguelike.
            txRogueLike_ChallengeTimer = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/challenge_timer");
        

            // Game-over textures from GUI/GameOver/Roguelike.
            txRogueLike_Gameover_Scorebox = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/GameOver/Roguelike/scorebox");
            txRogueLike_Gameover_Title = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/GameOver/Roguelike/gameover");
            txRogueLike_Gameover_Reward = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/GameOver/Roguelike/reward");
            txRogueLike_Gameover_NewBest = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/GameOver/Roguelike/newbest");
            // The SteamSubmit fields load the newscore_box, newscore_yes and newscore_no files.
            txRogueLike_Gameover_SteamSubmitBox = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/GameOver/Roguelike/newscore_box");
            txRogueLike_Gameover_SteamSubmitYes = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/GameOver/Roguelike/newscore_yes");
            txRogueLike_Gameover_SteamSubmitNo = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/GameOver/Roguelike/newscore_no");


            // Rank letters map to lowercase file names. For example, RankS loads miniscore_ranks
            // and RankC loads miniscore_rankc.
            txRogueLike_ScoreMini_RankS = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/miniscore_ranks");
            txRogueLike_ScoreMini_RankA = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/miniscore_ranka");
            txRogueLike_ScoreMini_RankB = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/miniscore_rankb");
            txRogueLike_ScoreMini_RankC = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/miniscore_rankc");
            txRogueLike_ScoreMini_AllClear = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/miniscore_allclear");
            txRogueLike_ScoreMini_Card = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/miniscore_card");
            txRogueLike_ScoreMini_Item = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/miniscore_item");
            txRogueLike_ScoreMini_RoomClear = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/miniscore_roomclear");
            txRogueLike_ScoreMini_BossDefeated = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/miniscore_boss");
            txRogueLike_ScoreMini_Kill = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/miniscore_kill");
            txRogueLike_ScoreMini_Challenge = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/miniscore_challenge");

            // One pass per digit 0 to 9, filling the same slot in all five arrays. Each digit's
            // path is built by concatenating the int, so ii = 7 gives a path ending in _7.
            for (int ii = 0; ii < 10; ii++)
            {
                // The red array loads the orange file name with a b suffix. For ii = 3 the path is
                // GUI/HUD/Roguelike/miniscoreoreange_3b, while the orange array's slot 3 loads
                // miniscoreoreange_3.
                txRogueLike_ScoreMini_RedScore[ii] = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/miniscoreoreange_" + ii + "b");
                // The blue, pink and green paths below follow the same pattern, with the colour
                // word followed by an underscore and the digit.
                txRogueLike_ScoreMini_OrangeScore[ii] = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/miniscoreoreange_" + ii);
                txRogueLike_ScoreMini_BlueScore[ii] = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/miniscoreblue_" + ii);
                txRogueLike_ScoreMini_PinkScore[ii] = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/miniscorepink_" + ii);
                txRogueLike_ScoreMini_GreenScore[ii] = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/miniscoregreen_" + ii);
            }
            // Loaded once, outside the loop, since there is one plus sign rather than one per
            // digit.
            txRogueLike_ScoreMini_OrangeScore_Plus = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/miniscoreoreange_plus");

            // RoomClear_Text_Challenge loads challengeclear, while RoomClear_Text loads roomclear.
            // The boss-clear trio comes from the Arena subfolder, loading text, box and badge.
            txRogueLike_RoomClear_Text_Challenge = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/challengeclear");
            txRogueLike_RoomClear_Text = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/roomclear");
            txRogueLike_RoomClear_Box = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/roomclear_box");
            txRogueLike_BossClear_Text = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Arena/text");
            txRogueLike_BossClear_Box = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Arena/box");
            txRogueLike_BossClear_Box_Badge = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Arena/badge");
            // The Floor Cleared folder name contains a space, and the path string keeps it.
            txRogueLike_FloorClear_AllClear = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Floor Cleared/stamp_allclear");
            txRogueLike_FloorClear_RoomsClearedTitle = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Floor Cleared/roomsclear_title");
            txRogueLike_FloorClear_RoomScoreEmpty = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Floor Cleared/roomsclear_scorebox_empty");
            txRogueLike_FloorClear_RoomScore = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Floor Cleared/roomsclear_scorebox");
            txRogueLike_FloorClear_RankBox = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Floor Cleared/rankbox");
            txRogueLike_FloorClear_TitleSmall = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Floor Cleared/floorclear_title_small");
            txRogueLike_FloorClear_TitleBig = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Floor Cleared/floorclear_title");
            txRogueLike_ChallengeSubtitleLine = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/challenge_subtitleline");
            // The letter textures are loaded one per call in the order F, A, I, L, E, D, then the
            // period from challenge_failed_dot.
            txRogueLike_ChallengeFailed_F = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/challenge_failed_f");
            txRogueLike_ChallengeFailed_A = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/challenge_failed_a");
            txRogueLike_ChallengeFailed_I = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/challenge_failed_i");

            txRogueLike_ChallengeFailed_L = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/challenge_failed_l");
            txRogueLike_ChallengeFailed_E = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/challenge_failed_e");
            txRogueLike_ChallengeFailed_D = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/challenge_failed_d");
            txRogueLike_ChallengeFailed_Period = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/challenge_failed_dot");
            // ChallengeStart loads challenge_title.
            txRogueLike_ChallengeStart = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/challenge_title");

            // Village textures. GoldBox loads interface_gold and GoldIcon loads
            // interface_goldicon.
            txRogueLike_Village_GoldBox = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/interface_gold");
            txRogueLike_Village_GoldIcon = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/interface_goldicon");
            txRogueLike_Village_EssenceBox = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/interface_essence");

            txRogueLike_Village_PerkActive = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/interface_perkactive");
            txRogueLike_Village_PerkEmpty = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/interface_perkempty");

            txRogueLike_Village_ActiveQuestBox = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/interface_questbox");

            // Dojo shield and line textures, from the Dojo subfolder.
            txRogueLike_DojoDefeatShield = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Dojo/ShieldDefeat");
            txRogueLike_DojoVictoryShield = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Dojo/ShieldVictory");

            txRogueLike_DojoLine = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Dojo/textbkgline");

            // Small single textures. KeepStuff_SmallBox loads interface_smallbox and
            // BetmanReminderBkg loads betman_reminder.
            txRogueLike_NewFish = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/newfish");
            txRogueLike_KeepStuff_SmallBox = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/interface_smallbox");
            txRogueLike_BetmanReminderBkg = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/betman_reminder");
            txRogueLike_Quiz_ItemBackground = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Quiz/itembkg");
            txRogueLike_Quiz_TimerHUD = RogueLikeUniqueResources.Content.Load<Texture2D>("GUI/HUD/Roguelike/Quiz/timer");

            // Floor title pieces come from Bkg/ZoneX_RogueLike, not from the GUI folders used
            // above.
            txFloorTitle_FlowerLeft = RogueLikeUniqueResources.Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/flower_left");
            txFloorTitle_FlowerRight = RogueLikeUniqueResources.Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/flower_right");
            txFloorTitle_Floor = RogueLikeUniqueResources.Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/floor");
            // One assignment per digit field, each loading the file whose name is that digit. For
            // example, txFloorTitle_4 loads Bkg/ZoneX_RogueLike/4.
            txFloorTitle_0 = RogueLikeUniqueResources.Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/0");
            txFloorTitle_1 = RogueLikeUniqueResources.Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/1");
            txFloorTitle_2 = RogueLikeUniqueResources.Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/2");
            txFloorTitle_3 = RogueLikeUniqueResources.Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/3");
            txFloorTitle_4 = RogueLikeUniqueResources.Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/4");
            txFloorTitle_5 = RogueLikeUniqueResources.Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/5");
            txFloorTitle_6 = RogueLikeUniqueResources.Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/6");
            txFloorTitle_7 = RogueLikeUniqueResources.Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/7");
            txFloorTitle_8 = RogueLikeUniqueResources.Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/8");
            txFloorTitle_9 = RogueLikeUniqueResources.Content.Load<Texture2D>("Bkg/ZoneX_RogueLike/9");


            
        }

        /// <summary>
        /// Goes through the same manager that Init created and Load used, so it needs Init to have
        /// run. It does not reset any static field, so every field keeps referring to the texture
        /// object it was last given until Load assigns new ones.
        /// </summary>
        public static void Unload()
        {
            // Covers everything loaded through this manager, including any assets loaded by
            // ArcadeModeArenaMenu.Init through the manager Load passed to it.
            RogueLikeUniqueResources.Content.Unload();
        }
    }
}

/*
 * Loads the HUD's textures from the content pipeline into static fields and keeps per-view HUD
 * state for pending NPC presentations, buff-timer appearance counters and quest update notices.
 * Init is static, so the textures it loads are shared by every HudRenderComponent, while the
 * constructor only binds one component to its PlayerView. The buff-timer dictionary is written by
 * SetBufftimerLastUpdate and read back by GetBufftimeAppear, and GetBuffTexture picks the icon for
 * a status-effect source. SetQuestForUpdate either clears or arms the quest-update counters,
 * depending on whether the quest still has an objective group left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Quests;

namespace SoG
{
    public partial class HudRenderComponent : RenderComponent
    {
        /// <summary>
        /// Loads every HUD texture into static fields through the given ContentManager. Until this
        /// runs, those fields hold null. ContentManager.Load throws a ContentLoadException when an
        /// asset path is missing, so one bad path stops the whole method, and the fields after it
        /// stay unset.
        /// </summary>
        public static void Init(ContentManager Content)
        {
            // Builds the paths "Effects/Numbers/Crit/0" through "Effects/Numbers/Crit/9", so the
            // texture for digit d ends up at index d. txCritNumbers must already be an array of at
            // least ten slots, or the write throws IndexOutOfRangeException.
            for (int i = 0; i < 10; i++)
            {
                txCritNumbers[i] = Content.Load<Texture2D>("Effects/Numbers/Crit/" + i);
            }

            // Same digit-indexed scheme for the roguelike score box: index 3 holds
            // "GUI/HUD/Roguelike/score_3". The array needs at least ten slots.
            for (int i = 0; i < 10; i++)
            {
                txRogueLike_ScoreBox_Score[i] = Content.Load<Texture2D>("GUI/HUD/Roguelike/score_" + i);
            }

            // One texture per direction of the Frosty Friend controls, plus locked and cancel
            // variants for some directions.
            txFrostyFriend_Desummon = Content.Load<Texture2D>("GUI/HUD/Frosty Friend UI/down");
            txFrostyFriend_Defense = Content.Load<Texture2D>("GUI/HUD/Frosty Friend UI/left");
            txFrostyFriend_Defense_Cancel = Content.Load<Texture2D>("GUI/HUD/Frosty Friend UI/left_cancel");
            txFrostyFriend_Offense = Content.Load<Texture2D>("GUI/HUD/Frosty Friend UI/right");
            txFrostyFriend_Slam = Content.Load<Texture2D>("GUI/HUD/Frosty Friend UI/up");
            txFrostyFriend_LockedRight = Content.Load<Texture2D>("GUI/HUD/Frosty Friend UI/right_lock");
            txFrostyFriend_LockedUp = Content.Load<Texture2D>("GUI/HUD/Frosty Friend UI/up_lock");

            // One arrow texture per direction for the buff-cast display.
            txBuffGUIArrow_Up = Content.Load<Texture2D>("GUI/HUD/BuffCast UI/up");
            txBuffGUIArrow_Right = Content.Load<Texture2D>("GUI/HUD/BuffCast UI/right");
            txBuffGUIArrow_Down = Content.Load<Texture2D>("GUI/HUD/BuffCast UI/down");
            txBuffGUIArrow_Left = Content.Load<Texture2D>("GUI/HUD/BuffCast UI/left");


            // The score box has separate keyboard and gamepad frames, so each input mode gets its
            // own texture.
            txRogueLike_ScoreBox_Box_Keyboard = Content.Load<Texture2D>("GUI/HUD/Roguelike/scorebox_keyboard");
            txRogueLike_ScoreBox_Box_Gamepad = Content.Load<Texture2D>("GUI/HUD/Roguelike/scorebox_gamepad");
            txRoguelikeUnlocks = Content.Load<Texture2D>("GUI/HUD/roguelikeupdate");
            txRoguelikeUnlocks_Animation = Content.Load<Texture2D>("GUI/HUD/animation_hat");
            txTeleportUnlock = Content.Load<Texture2D>("GUI/HUD/teleportupdate");
            txTeleportUnlock_Animation = Content.Load<Texture2D>("GUI/HUD/animation_teleport");

            //MINIMAP
            txMiniMap_MainBG = Content.Load<Texture2D>("GUI/HUD/Minimaps/BG");
            txMiniMap_UnknownBG = Content.Load<Texture2D>("GUI/HUD/Minimaps/bg_unexplored");
            txMiniMap_ExploredBG = Content.Load<Texture2D>("GUI/HUD/Minimaps/bg_explored");
            txMiniMap_IconBoss = Content.Load<Texture2D>("GUI/HUD/Minimaps/icon_boss");
            txMiniMap_IconTreasure = Content.Load<Texture2D>("GUI/HUD/Minimaps/icon_treasure");
            txMiniMap_IconChallenge = Content.Load<Texture2D>("GUI/HUD/Minimaps/icon_challenge");
            txMiniMap_IconPuzzle = Content.Load<Texture2D>("GUI/HUD/Minimaps/icon_puzzle");
            txMiniMap_IconNextLevel = Content.Load<Texture2D>("GUI/HUD/Minimaps/icon_nextlevel");
            txMiniMap_IconShop = Content.Load<Texture2D>("GUI/HUD/Minimaps/icon_coin");
            txMiniMap_IconEvent = Content.Load<Texture2D>("GUI/HUD/Minimaps/icon_event");
            txMiniMap_IconNurse = Content.Load<Texture2D>("GUI/HUD/Minimaps/icon_nurse");
            txMiniMap_IconHealthorb = Content.Load<Texture2D>("GUI/HUD/Minimaps/icon_healthorb");
            //END OF MINIMAP


            txKey = Content.Load<Texture2D>("Items/DropAppearance/key");

            txAchievementGet = Content.Load<Texture2D>("GUI/HUD/achievementupdate");
            txAchievementGet_Animation = Content.Load<Texture2D>("GUI/HUD/animation_achievement");



            // Two separate cooldown reference textures, a full-circle one and a split one.
            txCooldownReference_360 = Content.Load<Texture2D>("GUI/HUD/cooldown_360");
            txCooldownReference_180split = Content.Load<Texture2D>("GUI/HUD/cooldown_180split");

            //Buff stuff
            txBuffPot_Damage = Content.Load<Texture2D>("GUI/HUD/Bufftimers/buffpot_damage");
            // These potion icons, with the frame and class buff icons below, are the ones
            // GetBuffTexture hands out. The shrine icons it returns come from
            // RogueLikeUniqueResources, not from here.
            txBuffPot_Speed = Content.Load<Texture2D>("GUI/HUD/Bufftimers/buffpot_speed");
            txBuffPot_Mana = Content.Load<Texture2D>("GUI/HUD/Bufftimers/buffpot_manareg");
            txBuffPot_Armor = Content.Load<Texture2D>("GUI/HUD/Bufftimers/buffpot_armor");
            txBuffPot_Chicken = Content.Load<Texture2D>("GUI/HUD/Bufftimers/buffpot_chikn");
            txBuffPot_Loot = Content.Load<Texture2D>("GUI/HUD/Bufftimers/buffpot_loot");
            txBuffPot_Wealth = Content.Load<Texture2D>("GUI/HUD/Bufftimers/buffpot_gold");
            txBuffPot_Crit = Content.Load<Texture2D>("GUI/HUD/Bufftimers/buffpot_crit");

            txBufftimerFrame = Content.Load<Texture2D>("GUI/HUD/Bufftimers/bufftimer_window");

            txBuffHaste = Content.Load<Texture2D>("GUI/HUD/Bufftimers/buffhaste");
            txBuffProtect = Content.Load<Texture2D>("GUI/HUD/Bufftimers/buffprotect");
            txBuff_BerserkBonus = Content.Load<Texture2D>("GUI/HUD/Bufftimers/berserkmode_bonus");
            txBuff_BerserkPassive = Content.Load<Texture2D>("GUI/HUD/Bufftimers/berserkmode_active");
            txBuff_ATKUp = Content.Load<Texture2D>("GUI/HUD/Bufftimers/dmgup");

            txBuffStartArrow = Content.Load<Texture2D>("GUI/HUD/Bufftimers/BuffStart");
            txBuffEndArrow = Content.Load<Texture2D>("GUI/HUD/Bufftimers/BuffEnd");
            //End buff stuff

            //Potion fill indicator
            txPotion_FillIndicator = Content.Load<Texture2D>("GUI/HUD/Potion/FillIndicatorLeft");
            // The potion fill indicator has a base, a fill layer and a golden variant, loaded as
            // three separate textures.
            txPotion_FillIndicator_Fill = Content.Load<Texture2D>("GUI/HUD/Potion/FillIndicatorLeft_Fill");
            txPotion_FillIndicator_Golden = Content.Load<Texture2D>("GUI/HUD/Potion/FillIndicatorLeft_Golden");

            //Quest trackers - bubbles and stuff
            txQuestIndicator_Get = Content.Load<Texture2D>("Effects/Emotes/QuestYellow2");
            // Each quest emote pairs a resting texture with an "Appear" texture.
            txQuestIndicator_Get_Appear = Content.Load<Texture2D>("Effects/Emotes/QuestYellowAppear");

            txQuestIndicator_Update = Content.Load<Texture2D>("Effects/Emotes/QuestBlue");
            txQuestIndicator_Update_Appear = Content.Load<Texture2D>("Effects/Emotes/QuestBlueAppear");



            //HUD

            //card
            txCardUpdate_AlbumAnimation = Content.Load<Texture2D>("GUI/HUD/animation_cardalbum");
            // The card update panel is split into top, mid and bottom pieces, a shape that lets a
            // frame be stretched by repeating its middle piece.
            txCardUpdate_Top = Content.Load<Texture2D>("GUI/HUD/cardupdate_top");
            txCardUpdate_Mid = Content.Load<Texture2D>("GUI/HUD/cardupdate_mid");
            txCardUpdate_Bot = Content.Load<Texture2D>("GUI/HUD/cardupdate_bot");

            // The quest tracker frame uses the same top/mid/bottom split, plus finished and
            // unfinished marks.
            txQuestTracker_Bot = Content.Load<Texture2D>("GUI/HUD/Quest/tracker_frame_bot");
            txQuestTracker_Mid = Content.Load<Texture2D>("GUI/HUD/Quest/tracker_frame_mid");
            txQuestTracker_Top = Content.Load<Texture2D>("GUI/HUD/Quest/tracker_frame_top");
            txQuestTracker_Finished = Content.Load<Texture2D>("GUI/HUD/Quest/tracker_finished");
            txQuestTracker_Unfinished = Content.Load<Texture2D>("GUI/HUD/Quest/tracker_unfinished");

            txSuperLevelEffect = Content.Load<Texture2D>("GUI/HUD/loltest");
            txLevelReminder = Content.Load<Texture2D>("GUI/HUD/levelreminder");

            txQuestCompleted = Content.Load<Texture2D>("GUI/HUD/Quest/Complete");
            txQuestCompleted_Flash = Content.Load<Texture2D>("GUI/HUD/Quest/Complete_flash");
            txQuestCompleted_Animation = Content.Load<Texture2D>("GUI/HUD/Quest/animation_quest");

            //Bagtips
            txNanivaTalk = Content.Load<Texture2D>("GUI/HUD/BagTips/Navi/Talk");
            txTrunkTalk = Content.Load<Texture2D>("GUI/HUD/BagTips/Trunk/Talk");
            txBagTalk = Content.Load<Texture2D>("GUI/HUD/BagTips/Talk");

            // Bag tip frames have a default top and a separate top for each of the two speakers,
            // with shared mid and bottom pieces and a matching three-part speech bubble.
            txBagTipsTop_Trunk = Content.Load<Texture2D>("GUI/HUD/BagTips/Bagtricks_top_trunk");
            txBagTipsTop_Naniva = Content.Load<Texture2D>("GUI/HUD/BagTips/Bagtricks_top_naniva");
            txBagTipsTop = Content.Load<Texture2D>("GUI/HUD/BagTips/Bagtricks_top");
            txBagTipsMid = Content.Load<Texture2D>("GUI/HUD/BagTips/Bagtricks_mid");
            txBagTipsBot = Content.Load<Texture2D>("GUI/HUD/BagTips/Bagtricks_bot");
            txBagTipsBubbleTop = Content.Load<Texture2D>("GUI/HUD/BagTips/BagtricksBubble_top");
            txBagTipsBubbleMid = Content.Load<Texture2D>("GUI/HUD/BagTips/BagtricksBubble_mid");
            txBagTipsBubbleBot = Content.Load<Texture2D>("GUI/HUD/BagTips/BagtricksBubble_bot");

            txGhostAngry = Content.Load<Texture2D>("GUI/HUD/SpellIcons/ghost_angry");
            txGhostShout = Content.Load<Texture2D>("GUI/HUD/SpellIcons/ghost_ress");
            txGhostCry = Content.Load<Texture2D>("GUI/HUD/SpellIcons/ghost_sad");
            txGhostFlag = Content.Load<Texture2D>("GUI/HUD/SpellIcons/ghost_flag");

            txSpellBar = Content.Load<Texture2D>("GUI/HUD/castbar");
            txShieldBar = Content.Load<Texture2D>("GUI/HUD/shieldbar");

            txHPMPBarCombo = Content.Load<Texture2D>("GUI/HUD/hpmpbar_combo");
            txZoneLine = Content.Load<Texture2D>("GUI/HUD/linje");

            tx1HPreReq = Content.Load<Texture2D>("GUI/HUD/1hreq_small");
            tx2HPreReq = Content.Load<Texture2D>("GUI/HUD/2hreq_small");



            txWaitingGatherFriends = Content.Load<Texture2D>("GUI/HUD/Gathershit");
            txWaitingGatherFriendsDown = Content.Load<Texture2D>("GUI/HUD/Gathershit02");
            txWaitingGatherFriendsLeft = Content.Load<Texture2D>("GUI/HUD/Gathershit_left");

            txHest = Content.Load<Texture2D>("GUI/HUD/hahahest");
            txQuickSlotCircle = Content.Load<Texture2D>("GUI/HUD/skillcircle");
            // HP and MP each get a first-segment texture and a one-pixel texture.
            txHP10First = Content.Load<Texture2D>("GUI/HUD/HP10first");
            txMP10First = Content.Load<Texture2D>("GUI/HUD/MP10first");
            txHP1px = Content.Load<Texture2D>("GUI/HUD/HP1px");
            txMP1px = Content.Load<Texture2D>("GUI/HUD/MP1px");

            txHest_Keyboard = Content.Load<Texture2D>("GUI/HUD/hahahest_keyboard_medexp");

            // Keybind labels are three-part (left, mid, right), so the middle can be stretched to
            // fit the text width.
            txKeybindLeft = Content.Load<Texture2D>("GUI/HUD/keybind_left");
            txKeybindMid = Content.Load<Texture2D>("GUI/HUD/keybind_mid");
            txKeybindRight = Content.Load<Texture2D>("GUI/HUD/keybind_right");


            //Monsterbox stuff
            //Large
            txMonsterNameLeft_Large = Content.Load<Texture2D>("GUI/HUD/MonsterName/LargeLeft");
            // The monster name plates come in large, medium and base sizes, each as a
            // left/mid/right triple.
            txMonsterNameMid_Large = Content.Load<Texture2D>("GUI/HUD/MonsterName/LargeMid");
            txMonsterNameRight_Large = Content.Load<Texture2D>("GUI/HUD/MonsterName/LargeRight");
            //Medium
            txMonsterNameLeft_Medium = Content.Load<Texture2D>("GUI/HUD/MonsterName/MediumLeft");
            txMonsterNameMid_Medium = Content.Load<Texture2D>("GUI/HUD/MonsterName/MediumMid");
            txMonsterNameRight_Medium = Content.Load<Texture2D>("GUI/HUD/MonsterName/MediumRight");
            //base
            txMonsterNameLeft = Content.Load<Texture2D>("GUI/HUD/MonsterName/Left");
            txMonsterNameMid = Content.Load<Texture2D>("GUI/HUD/MonsterName/Mid");
            txMonsterNameRight = Content.Load<Texture2D>("GUI/HUD/MonsterName/Right");

            //Items picked up 
            txGoldPickupLeft = Content.Load<Texture2D>("GUI/HUD/DropNotice/gold01");
            // Pickup notices come in three tiers (basic, good, legendary), each a left/mid/right
            // triple. Gold only gets its own left cap.
            txItemPickupBasicLeft = Content.Load<Texture2D>("GUI/HUD/DropNotice/basic01");
            txItemPickupBasicMid = Content.Load<Texture2D>("GUI/HUD/DropNotice/basic02");
            txItemPickupBasicRight = Content.Load<Texture2D>("GUI/HUD/DropNotice/basic03");

            txItemPickupGoodLeft = Content.Load<Texture2D>("GUI/HUD/DropNotice/01b");
            txItemPickupGoodMid = Content.Load<Texture2D>("GUI/HUD/DropNotice/02");
            txItemPickupGoodRight = Content.Load<Texture2D>("GUI/HUD/DropNotice/03");

            txItemPickupLegendaryLeft = Content.Load<Texture2D>("GUI/HUD/DropNotice/gear01");
            txItemPickupLegendaryMid = Content.Load<Texture2D>("GUI/HUD/DropNotice/gear02");
            txItemPickupLegendaryRight = Content.Load<Texture2D>("GUI/HUD/DropNotice/gear03");

            //Large
            txItemPickupBasicLeft_Large = Content.Load<Texture2D>("GUI/HUD/DropNotice/largebasic01");
            txItemPickupBasicMid_Large = Content.Load<Texture2D>("GUI/HUD/DropNotice/largebasic02");
            txItemPickupBasicRight_Large = Content.Load<Texture2D>("GUI/HUD/DropNotice/largebasic03");

            txItemPickupGoodLeft_Large = Content.Load<Texture2D>("GUI/HUD/DropNotice/large01b");
            txItemPickupGoodMid_Large = Content.Load<Texture2D>("GUI/HUD/DropNotice/large02");
            txItemPickupGoodRight_Large = Content.Load<Texture2D>("GUI/HUD/DropNotice/large03");

            txItemPickupLegendaryLeft_Large = Content.Load<Texture2D>("GUI/HUD/DropNotice/largegear01");
            txItemPickupLegendaryMid_Large = Content.Load<Texture2D>("GUI/HUD/DropNotice/largegear02");
            txItemPickupLegendaryRight_Large = Content.Load<Texture2D>("GUI/HUD/DropNotice/largegear03");

            //Medium
            txItemPickupBasicLeft_Medium = Content.Load<Texture2D>("GUI/HUD/DropNotice/mediumbasic01");
            txItemPickupBasicMid_Medium = Content.Load<Texture2D>("GUI/HUD/DropNotice/mediumbasic02");
            txItemPickupBasicRight_Medium = Content.Load<Texture2D>("GUI/HUD/DropNotice/mediumbasic03");

            txItemPickupGoodLeft_Medium = Content.Load<Texture2D>("GUI/HUD/DropNotice/medium01b");
            txItemPickupGoodMid_Medium = Content.Load<Texture2D>("GUI/HUD/DropNotice/medium02");
            txItemPickupGoodRight_Medium = Content.Load<Texture2D>("GUI/HUD/DropNotice/medium03");

            txItemPickupLegendaryLeft_Medium = Content.Load<Texture2D>("GUI/HUD/DropNotice/mediumgear01");
            txItemPickupLegendaryMid_Medium = Content.Load<Texture2D>("GUI/HUD/DropNotice/mediumgear02");
            txItemPickupLegendaryRight_Medium = Content.Load<Texture2D>("GUI/HUD/DropNotice/mediumgear03");



            txWaitingForPlayers = Content.Load<Texture2D>("GUI/HUD/waitingforotherdudes");
            txWaitingForPlayers2 = Content.Load<Texture2D>("GUI/HUD/waitingforotherdudes2");

            // Both fonts are given the reference that FontManager.Reg7 holds at this moment. If
            // FontManager has not set Reg7 before Init runs, these fields stay null.
            fontHPMP = FontManager.Reg7;
            fontItemPickup = FontManager.Reg7;
        }

        /// <summary>
        /// Both start at 100. The charge counterpart is private to this class.
        /// </summary>
        public int iCurrentSPDisplay = 100;
        int iCurrentSPDisplayCharge = 100;


        public bool bRenderQuickslots = true;
        public bool bRenderRightSide = true;



        /// <summary>
        /// True while at least one NPC type waits in lenNPCPresentationsPending.
        /// </summary>
        public bool NPCPresentationsPending { get { return lenNPCPresentationsPending.Count > 0; } }
        public List<NPCCodex.NPCTypes> lenNPCPresentationsPending = new List<NPCCodex.NPCTypes>();
        public Vector2 HESTPOS = new Vector2(10, 10);
        public Vector2 HESTPOS_KB = new Vector2(1, 5);
        /// <summary>
        /// Used to check how long ago a buff was shocked up.
        /// </summary>
        public Dictionary<BaseStats.StatusEffectSource, Cint> deniBufftimerAppear = new Dictionary<BaseStats.StatusEffectSource, Cint>();
        System.Collections.Generic.List<BaseStats.StatusEffectSource> lenLastFrameBuffs = new List<BaseStats.StatusEffectSource>();
        /// <summary>
        /// Appends the NPC type to the pending list. If FluffyFeathers is anywhere in the list,
        /// this moves it to the end. List.Remove drops only its first occurrence and Add puts it
        /// back last. So after adding X to [FluffyFeathers, Y], the list becomes [Y, X,
        /// FluffyFeathers]. This reorder runs on every call, not only when FluffyFeathers is the
        /// type being added.
        /// </summary>
        public void AddPendingNPCPresentation(NPCCodex.NPCTypes enType)
        {
            lenNPCPresentationsPending.Add(enType);
            if (lenNPCPresentationsPending.Contains(NPCCodex.NPCTypes.Pet_Arcadia_FluffyFeathers))
            {
                lenNPCPresentationsPending.Remove(NPCCodex.NPCTypes.Pet_Arcadia_FluffyFeathers);
                lenNPCPresentationsPending.Add(NPCCodex.NPCTypes.Pet_Arcadia_FluffyFeathers);
            }
            // Called with the current region's content, and its return value is discarded, so only
            // the call's side effects matter.
            NPCCodex.GetNPCDefaultAnimation(enType, CAS.RegionContent);
        }

        /// <summary>
        /// Reads the counter stored for the source, or 0 when the source was never set. Looking up
        /// with ContainsKey first avoids the KeyNotFoundException that the indexer would throw.
        /// </summary>
        public int GetBufftimeAppear(BaseStats.StatusEffectSource enType)
        {
            if (deniBufftimerAppear.ContainsKey(enType))
                return deniBufftimerAppear[enType].i;
            return 0;
        }
        public void SetBufftimerLastUpdate(BaseStats.StatusEffectSource enType)
        {
            // Replaces any existing counter for this source with a new Cint holding 14, so a
            // repeat call restarts the value instead of adding to it.
            deniBufftimerAppear[enType] = new Cint(14);
        }
        /// <summary>
        /// Dark brown, stored for bag-tip rendering.
        /// </summary>
        Color cBagTipsColor = new Color(54, 32, 8);
        public HudRenderComponent(PlayerView p_xView)
        {
            xView = p_xView;
        }

        /// <summary>
        /// Arms the quest-update notice for a quest, or clears it when the quest has no objective
        /// group left. For example, a quest with three objective groups whose
        /// byCurrentObjectiveGroup is 3 counts as past its last group: the notice state resets to
        /// null and zeros, and nothing else runs.
        /// </summary>
        public void SetQuestForUpdate(Quests.Quest xQuest)
        {
            // byCurrentObjectiveGroup indexes liObjectiveGroups, so any value at or beyond Count
            // means there is no current group to announce. Returning early also keeps the quest's
            // own timer untouched.
            if (xQuest.byCurrentObjectiveGroup >= xQuest.liObjectiveGroups.Count)
            {
                xUpdatedQuest = null;
                iQuestUpdateCounter = 0;
                iQuestUpdateTextCounter = 0;
                return;
            }
            xUpdatedQuest = xQuest;
            iQuestUpdateCounter = 1;
            iQuestUpdateTextCounter = 1;
            // Resets the quest's own update timer to 0 alongside the HUD counters.
            xQuest.iQuestUpdateTimer = 0;

            // When the updated quest is the one being tracked, the update counter starts at 50
            // instead of 1. The text counter still starts at 1.
            if (xTrackedQuest == xQuest)
                iQuestUpdateCounter = 50;

            // Two roguelike quests also queue a Trunk speech line, and only while a roguelike run
            // is active. The line is set through SetTrunkTalkOnRoomClear with the key
            // "TrunkBubbleFinishedQuest01", "QC" and 5.
            if (xQuest.enQuestID == QuestCodex.QuestID._RogueLikeQuest_CarpenterFirstHuntingQuest
                ||
                xQuest.enQuestID == QuestCodex.QuestID._RogueLikeQuest_DistressSignal
                )
            {
                if (CAS.RogueLikeSession.bInRun == true)
                {
                    CAS.RogueLikeSession.SetTrunkTalkOnRoomClear("TrunkBubbleFinishedQuest01", "QC", 5);
                }
            }

            
        }

        /// <summary>
        /// Maps a status-effect source to its buff icon by testing each case in turn. Any source
        /// not listed returns null, so callers must handle a missing icon. The class and potion
        /// icons come from fields that Init loads. The shrine icons come from
        /// RogueLikeUniqueResources, so they are whatever that class holds when this is called.
        /// </summary>
        public Texture2D GetBuffTexture(BaseStats.StatusEffectSource en)
        {
            Texture2D txReturn = null;
            if (en == BaseStats.StatusEffectSource.BuffSPD_ASPD) txReturn = txBuffHaste;
            else if (en == BaseStats.StatusEffectSource.BuffDEF_DEF) txReturn = txBuffProtect;
            else if (en == BaseStats.StatusEffectSource.DamagePotionATK) txReturn = txBuffPot_Damage;
            else if (en == BaseStats.StatusEffectSource.BerserkModeDMG) txReturn = txBuff_BerserkPassive;
            else if (en == BaseStats.StatusEffectSource.BerserkModeASPD) txReturn = txBuff_BerserkBonus;
            else if (en == BaseStats.StatusEffectSource.DefensePotion) txReturn = txBuffPot_Armor;
            else if (en == BaseStats.StatusEffectSource.ManaPotionB) txReturn = txBuffPot_Mana;
            else if (en == BaseStats.StatusEffectSource.SpeedPotionASPD) txReturn = txBuffPot_Speed;
            else if (en == BaseStats.StatusEffectSource.ChickenPotion) txReturn = txBuffPot_Chicken;
            else if (en == BaseStats.StatusEffectSource.CritPotion) txReturn = txBuffPot_Crit;
            else if (en == BaseStats.StatusEffectSource.LootPotion) txReturn = txBuffPot_Loot;
            else if (en == BaseStats.StatusEffectSource.WealthPotion) txReturn = txBuffPot_Wealth;
            else if (en == BaseStats.StatusEffectSource.BuffATK_ATK) txReturn = txBuff_ATKUp;

            else if (en == BaseStats.StatusEffectSource.ShrineBuffASPD_ASPD)        txReturn    = RogueLikeUniqueResources.txShrineBuff_ASPDUp;
            else if (en == BaseStats.StatusEffectSource.ShrineBuffATK_ATK)          txReturn    = RogueLikeUniqueResources.txShrineBuff_ATKUp;
            else if (en == BaseStats.StatusEffectSource.ShrineBuffEPReg)            txReturn    = RogueLikeUniqueResources.txShrineBuff_EPRegUp;
            else if (en == BaseStats.StatusEffectSource.ShrineBuffKnockback)        txReturn    = RogueLikeUniqueResources.txShrineBuff_KnockbackImmune;
            else if (en == BaseStats.StatusEffectSource.ShrineBuffMSPD)             txReturn    = RogueLikeUniqueResources.txShrineBuff_MSPDUp;
            else if (en == BaseStats.StatusEffectSource.ShrineBuffShield)           txReturn    = RogueLikeUniqueResources.txShrineBuff_ShieldUP;
            else if (en == BaseStats.StatusEffectSource.ShrineBuffSRankHeal)        txReturn  = RogueLikeUniqueResources.txShrineBuff_SRankHeal;

            // Null here means no case matched the source.
            return txReturn;
        }
    }
}

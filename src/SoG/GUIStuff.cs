/*
 * Holds one player's GUI state: countdown counters, queued notices and text slots that update and
 * drawing code reads elsewhere. Its setter methods mostly start a notice by setting a counter to 1
 * or to a fixed starting value, and they play an interface sound. Trophies and bag messages are
 * queued instead when a notice is already showing. Two BagOfTricks slots, xBag and xNaniva, share
 * one pipeline: the raw string is stored for duplicate checks, parsed for library text and
 * buttons, cut to a width of 123 with the chosen font, and shown for a time based on its length.
 * Showing text in either slot shortens the other slot's remaining time to at most 10, so only one
 * message is prominent at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SoG
{
    /// <summary>
    /// Contains client/host GUI-graphics stuff like counters.
    /// </summary>
    public class GUIStuff
    {
        public List<ItemPickupInfoDisplay> lxPickedUpItems = new List<ItemPickupInfoDisplay>();
        public LastMonsterHit xLastMonsterHit = new LastMonsterHit();

        public int iWaitingForPlayers;
        public int iWaitingForPlayersDisplay;
        public int iDisplayScreenName;
        public int iQuickLevelGo;
        public PlayerEntity.ResurrectAid xPetResurrect;
        public Quests.QuestCodex.QuestID enQuestToSkip = Quests.QuestCodex.QuestID.None;

        public int iLevelUpReminder = -1;
        public Vector2 v2CharacterScreenPosAtLevelUp = Vector2.Zero;

        public EnemyDescription xGotCard;
        public int iGotCardCounter;

        public short iToggleVillageGUIOnDarkness;
        public bool bShowVillageGUI = true;
        public bool bInsideHouse;

        /// <summary>
        /// Value RefreshGoldTimer restarts iTimerOfGold from; public, so callers can change it.
        /// </summary>
        public int iTimerOfGoldSetTo = 200;
        /// <summary>
        /// Restarts the gold timer at full length only when it has run out; while it is still
        /// running it restarts 30 lower. With the default of 200, an idle timer becomes 200 and a
        /// running one becomes 170.
        /// </summary>
        public void RefreshGoldTimer()
        {
            if (iTimerOfGold == 0)
            {
                iTimerOfGold = iTimerOfGoldSetTo;
            }
            else
            {
                iTimerOfGold = iTimerOfGoldSetTo - 30;
            }
        }

        public int iLowEPDisplay = 100;

        public int iNoShieldDelay = 100;

        public bool bCanQuickLevel = false;
        public List<ItemCodex.ItemTypes> lenNewEquips = new List<ItemCodex.ItemTypes>();
        /// <summary>
        /// Appends to the end of the queue; SetAutoEquippedNotice, by contrast, inserts at the
        /// front.
        /// </summary>
        public void AddToNewEquipQueue(ItemCodex.ItemTypes enEquipment)
        {
            lenNewEquips.Add(enEquipment);
        }
        /// <summary>
        /// When the previous notice was also an auto-equip, its entry at the front is removed
        /// first, so a run of auto-equips replaces the front entry instead of stacking. The notice
        /// runs from counter 140 with flag 1, and the slot index is 0 unless the slot is
        /// AccessoryB, which gives 1.
        /// </summary>
        public void SetAutoEquippedNotice(ItemCodex.ItemTypes enEquipment, Equipment.EquipSlot enSlot)
        {
            if (bNewEquipmentWasAutoEquipped)
            {
                if (lenNewEquips.Count > 0)
                {
                    lenNewEquips.RemoveAt(0);
                }
            }

            lenNewEquips.Insert(0, enEquipment);
            iNewEquipmentCounter = 140;
            iNewEquipmentEquippedNotice = 1;
            iNewEquipmentEquippedNoticeWhichSlot = 0;
            bNewEquipmentWasAutoEquipped = true;
            if (enSlot == Equipment.EquipSlot.AccessoryB)
            {
                iNewEquipmentEquippedNoticeWhichSlot = 1;
            }
        }
        /// <summary>
        /// Resets the equip queue together with the quick-level state and the level-up reminder,
        /// whose idle value is -1 as in its initializer.
        /// </summary>
        public void ClearEquipQueue()
        {
            iQuickLevelGo = 0;
            iLevelUpReminder = -1;

            lenNewEquips.Clear();

            iNewEquipmentCounter = 0;
            iNewEquipmentEquippedNotice = 0;
            bNewEquipmentWasAutoEquipped = false;
            bCanQuickLevel = false;
        }

        public string sTeleportUnlockAreaNameHandle = "";
        /// <summary>
        /// Starts the teleport-unlock notice at counter 1 and remembers which area's name handle it
        /// should show.
        /// </summary>
        public void SetTeleportUnlocked(string sAreaNameHandle)
        {
            Program.GetTheGame().xSoundSystem.PlayInterfaceCue("LevelUp");
            iTeleportUnlockCounter = 1;

            sTeleportUnlockAreaNameHandle = sAreaNameHandle;
        }

        public List<Trophies.Trophy> lxTrophyQueue = new List<Trophies.Trophy>();
        /// <summary>
        /// Shows one trophy at a time. The first trophy starts the display and plays the sound; any
        /// trophy that arrives while the counter is non-zero only goes to lxTrophyQueue, and this
        /// method never takes entries out of that queue.
        /// </summary>
        public void SetTrophyCompleted(Trophies.Trophy xTrophyAwarded)
        {
            if (iTrophyGetCounter == 0)
            {
                iTrophyGetCounter = 1;
                this.xTrophyAwarded = xTrophyAwarded;
                Program.GetTheGame().xSoundSystem.PlayInterfaceCue("LevelUp");
            }
            else
            {
                lxTrophyQueue.Add(xTrophyAwarded);
            }
        }

        public List<ItemCodex.ItemTypes> lenNewFromRogue = new List<ItemCodex.ItemTypes>();
        /// <summary>
        /// Starts the quest-completed notice at counter 1 with the quest's description looked up by
        /// ID, and clears both completion flags so the notice's follow-up steps run again for this
        /// quest. In RogueLike mode it also clears the session's bProtectedQuest flag.
        /// </summary>
        public void SetQuestCompleted(Quests.Quest xQuestInstance)
        {
            this.iQuestCompletedCounter = 1;
            this.xThisQuestDescription = Quests.QuestCodex.GetQuestDescription(xQuestInstance.enQuestID);
            this.xThisQuestInstance = xQuestInstance;
            this.bAlreadyCompleted = false;
            this.bQuestAddedToCompleted = false;

            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                CAS.RogueLikeSession.bProtectedQuest = false;
            }
        }
        /// <summary>
        /// Starts the card notice at counter 1 with that enemy's description; the sound is skipped
        /// for GhostShip_Obsession only.
        /// </summary>
        public void SetGotCard(EnemyCodex.EnemyTypes enType)
        {
            iGotCardCounter = 1;
            xGotCard = EnemyCodex.GetEnemyDescription(enType);
            if (enType != EnemyCodex.EnemyTypes.GhostShip_Obsession)
            {
                Program.GetTheGame().xSoundSystem.PlayInterfaceCue("LevelUp");
            }
        }
        /// <summary>
        /// Ends any card notice still showing when a zone completes.
        /// </summary>
        public void OnZoneComplete()
        {
            this.iGotCardCounter = 0;
        }

        /// <summary>
        /// Bag message for RogueLike mode only, skipped in arena practice and in replays. Text that
        /// is already queued is ignored, and the comparisons use the raw text, not the parsed text.
        /// </summary>
        public void SetTrunkOfTricks(string sString, bool bTranslated = false)
        {
            if (lsQueuedBagTricks.Contains(sString) || Program.game.xStateMaster.enGameMode != StateMaster.GameModes.RogueLike || CAS.RogueLikeSession.bInArenaPractice || CAS.RogueLikeSession.bInReplay)
            {
                return;
            }
            if (xNaniva.iDisplayTimeLeft > 10)
            {
                xNaniva.iDisplayTimeLeft = 10;
            }
            // A repeat of the text already shown only tops up its time, using the raw length. With
            // 20 characters, a remaining time below 430 is raised to 490, and time already at or
            // above 430 is left alone.
            if (xBag.sRawString == sString)
            {
                if (xBag.iDisplayTimeLeft < 390 + ((sString.Length) * 2))
                {
                    xBag.iDisplayTimeLeft = 450 + ((sString.Length) * 2);
                }
            }
            else
            {
                // Different text replaces the slot only when it is idle; otherwise the unparsed
                // string is queued and is parsed later when it is shown.
                if (xBag.iDisplayTimeLeft <= 0)
                {
                    SpriteFont lxFont = FontManager.GetFont(FontManager.FontType.Reg7);
                    if (bTranslated)
                    {
                        lxFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
                    }
                    // The raw form is stored before parsing so that later calls with the same
                    // input match the check above.
                    xBag.sRawString = sString;
                    sString = Program.game.String_ParseLibraryStrings(sString);
                    sString = Program.GetTheGame().String_ParseButtons(sString);
                    // The substitutions run after button parsing: [NOACHI] becomes the achievement
                    // threshold as a rounded percentage, and [PLAYER] becomes a gendered snippet.
                    sString = sString.Replace("[NOACHI]", (int)Math.Round(SpellVariable.Get(SpellVariable.Handle.Misc_Treat_AchievementDisabledThreshold) * 100) + "");
                    if (CAS.LocalPlayer.xViewStats.bIsMale)
                    {
                        sString = sString.Replace("[PLAYER]", CAS.GetLibraryText("DialogueSnippets", "TrunkBubble_GenderBoy"));
                    }
                    else
                    {
                        sString = sString.Replace("[PLAYER]", CAS.GetLibraryText("DialogueSnippets", "TrunkBubble_GenderGirl"));
                    }
                    // [PING] becomes the client delay turned from frames into seconds at 60 per
                    // second and rounded to two places, so 9 frames shows as 0.15.
                    sString = sString.Replace("[PING]", ((float)Math.Round(CAS.ClientDelayInFrames / 60f, 2)).ToString());
                    // The text is cut to width 123 in the font chosen above; translated text uses
                    // the menu-description font, and Reg7 is the fallback. The display time then
                    // uses the parsed, cut length, not the raw length.
                    sString = Utility.String_CutToSize(sString, 123, lxFont);
                    xBag.iDisplayTimeLeft = 450 + ((sString.Length) * 2);
                    xBag.sDisplayString = sString;
                    xBag.iFadeIn = 0;
                    xBag.bTranslated = bTranslated;
                    Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Itempickup");
                }
                else
                {
                    lsQueuedBagTricks.Add(sString);
                }
            }
        }
        /// <summary>
        /// Same flow as SetTrunkOfTricks but for every mode except RogueLike, with no arena or
        /// replay checks and no [NOACHI], [PLAYER] or [PING] substitution.
        /// </summary>
        public void SetBagOfTricks(string sString, bool bTranslated = false)
        {
            if (lsQueuedBagTricks.Contains(sString) || Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                return;
            }
            if (xNaniva.iDisplayTimeLeft > 10)
            {
                xNaniva.iDisplayTimeLeft = 10;
            }
            if (xBag.sRawString == sString)
            {
                if (xBag.iDisplayTimeLeft < 390 + ((sString.Length) * 2))
                {
                    xBag.iDisplayTimeLeft = 450 + ((sString.Length) * 2);
                }
            }
            else
            {
                if (xBag.iDisplayTimeLeft <= 0)
                {
                    SpriteFont lxFont = FontManager.GetFont(FontManager.FontType.Reg7);
                    if (bTranslated)
                    {
                        lxFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
                    }
                    xBag.sRawString = sString;
                    sString = Program.game.String_ParseLibraryStrings(sString);
                    sString = Program.GetTheGame().String_ParseButtons(sString);
                    sString = Utility.String_CutToSize(sString, 123, lxFont);
                    xBag.iDisplayTimeLeft = 450 + ((sString.Length) * 2);
                    xBag.sDisplayString = sString;
                    xBag.iFadeIn = 0;
                    xBag.bTranslated = bTranslated;
                    Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Itempickup");
                }
                else
                {
                    lsQueuedBagTricks.Add(sString);
                }
            }
        }

        /// <summary>
        /// Message for the xNaniva slot. Unlike the bag setters, it never queues and never checks
        /// the queue: new text replaces whatever is showing at once, and only a repeat of the same
        /// raw text just tops up its time, by the same 390/450 rule.
        /// </summary>
        public void SetHeyListen(string sString, bool bTranslated = false)
        {
            if (xBag.iDisplayTimeLeft > 10)
            {
                xBag.iDisplayTimeLeft = 10;
            }
            if (xNaniva.sRawString == sString)
            {
                if (xNaniva.iDisplayTimeLeft < 390 + ((sString.Length) * 2))
                {
                    xNaniva.iDisplayTimeLeft = 450 + ((sString.Length) * 2);
                }
            }
            else
            {
                SpriteFont lxFont = FontManager.GetFont(FontManager.FontType.Reg7);
                if (bTranslated)
                {
                    lxFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
                }
                xNaniva.sRawString = sString;
                sString = Program.game.String_ParseLibraryStrings(sString);
                sString = Program.GetTheGame().String_ParseButtons(sString);
                sString = Utility.String_CutToSize(sString, 123, lxFont);
                xNaniva.iDisplayTimeLeft = 450 + ((sString.Length) * 2);
                xNaniva.sDisplayString = sString;
                xNaniva.iFadeIn = 0;
                xNaniva.bTranslated = bTranslated;
                Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Itempickup");
            }
        }

        public BagOfTricks xBag = new BagOfTricks();
        public BagOfTricks xNaniva = new BagOfTricks();
        /// <summary>
        /// One on-screen message slot. iDisplayTimeLeft counts down elsewhere, and a value of 0 or
        /// below marks the slot as idle. sRawString is the unparsed input used for repeat checks,
        /// and sDisplayString is the parsed, cut text. The setters here reset iFadeIn to 0.
        /// </summary>
        public class BagOfTricks
        {
            public int iFadeIn;
            public int iDisplayTimeLeft;
            public string sRawString;
            public string sDisplayString;
            public TextBatch xDisplayString;
            public bool bTranslated;
        }
        /// <summary>
        /// Raw strings waiting for the bag slot. The setters add to it and check it for duplicates
        /// but never remove from it.
        /// </summary>
        public List<string> lsQueuedBagTricks = new List<string>();

        public int iArcadiaDisplayGold;
        public int iBagCommentOnNoCameraSubjectCooldown = 0;
        public int iDisplayGameOverGold;
        public int iDisplayScore;
        public List<ScoreDisplayPair> lxScoreDisplayPairs = new List<ScoreDisplayPair>();
        /// <summary>
        /// One score line shown on a results display, with animated height state that starts with
        /// current and target heights equal at 100.
        /// </summary>
        public class ScoreDisplayPair
        {
            public string sType;
            public int iScore;
            public Texture2D txDropIcon;
            public int iFramesExisted;
            public float fTargetHeight = 100;
            public float fCurrentHeight = 100;
            public int iFancyness = 1;

            public ScoreDisplayPair(string sType, int iScore)
            {
                this.sType = sType;
                this.iScore = iScore;
            }
        }
        /// <summary>
        /// Gold display timer that RefreshGoldTimer restarts; 0 means idle.
        /// </summary>
        public int iTimerOfGold;
        public int iDisplayGold;

        public int iRoomClearCounter;
        public RogueLikeMode.Room xRoomCleared;

        public Quests.QuestDescription xThisQuestDescription;
        public Quests.Quest xThisQuestInstance;
        public int iQuestCompletedCounter;
        public bool bQuestAddedToCompleted;
        public bool bAlreadyCompleted;

        public int iNewEquipmentCounter;
        public int iNewEquipmentEquippedNotice;
        public int iNewEquipmentEquippedNoticeWhichSlot;
        public bool bNewEquipmentWasAutoEquipped;

        public int iTrophyGetCounter;
        public Trophies.Trophy xTrophyAwarded;

        /// <summary>
        /// Counter for the notice about items listed in lenNewFromRogue.
        /// </summary>
        public int iNewFromRogueCounter;

        public int iTeleportUnlockCounter;

        public NPC xFrostyFriend;
        public int iFrostySummonLevel;

        public int iSummonMenu;
        public int iChosenSummonThing;
        public int iPotionMenu;
        public int iChosenPotion;
    }
}

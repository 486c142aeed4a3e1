/*
 * Holds part of the shop menu's state: sell settings, category lists and one state object per
 * sub-menu, each created once as a field of the shop. Most sub-menus have an InitAndRefresh or
 * Fill method that clears a list and rebuilds it from the local player's inventory, stats or pets,
 * or from replay files on disk. The cinema menu works in two steps. A Fill call loads and sorts
 * the entries, then queues delPreRender, so the next prerender pass draws every entry's display
 * once and takes itself off the queue. ClearList frees those prerendered targets before a list is
 * replaced. StartReplaySend packs a replay into a reliable ordered network message; on the server
 * it also resets the wait and tracking state for the send.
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
using Lidgren.Network;
using Steamworks;

namespace SoG
{
    public partial class ShopMenu
    {

        /// <summary>
        /// Shared static default of 0.5. Unlike fSellPenalty below, it belongs to the class rather
        /// than to one shop instance.
        /// </summary>
        public static float RogueLikeEquipmentSellPenalty = 0.5f;

        /// <summary>
        /// Per-instance sell penalty, 0.5 by default; it is kept apart from the static
        /// RogueLikeEquipmentSellPenalty.
        /// </summary>
        public float fSellPenalty = 0.5f;

        public List<Inventory.DisplayItem> lxItemsInShop = new List<Inventory.DisplayItem>();

        /// <summary>
        /// Starts at -1, a value no real count takes, until a caller sets it.
        /// </summary>
        public int iHowMany = -1;

        public ShopMenu.CatalystMenu xCatalystMenu = new ShopMenu.CatalystMenu();

        public class CatalystMenu
        {
            public CatalystMenu()
            {
            }
        }

        public ShopMenu.SeedMenu xSeedMenu = new ShopMenu.SeedMenu();

        public class SeedMenu
        {
            public SeedMenu()
            {
            }

            /// <summary>
            /// Rebuilds the seed list from scratch: the cursor goes back to the first slot and the
            /// old entries are dropped. One Seed is added, in lenAreSeeds order, for each seed type
            /// of which the local player holds at least one. With no seeds in the inventory the
            /// list ends up empty and iPlaceInList stays 0.
            /// </summary>
            public void InitAndRefresh()
            {
                this.iPlaceInList = 0;
                this.lxDisplayList.Clear();
                // The order of lenAreSeeds, not the inventory order, fixes the display order. If a
                // player holds only Moss and Cactus seeds, the list is [Cactus, Moss], because
                // Cactus comes first in lenAreSeeds.
                foreach (ItemCodex.ItemTypes enItemType in lenAreSeeds)
                {
                    if (CAS.LocalPlayer.xInventory.GetAmount(enItemType) > 0)
                    {
                        this.lxDisplayList.Add(new ShopMenu.SeedMenu.Seed(enItemType));
                    }
                }
                // Runs after every Seed constructor in the loop has asked xQueueContent for its
                // icon through GetTextureOrLoad.
                InGameMenu.xQueueContent.Update();
            }

            /// <summary>
            /// The 14 item types the seed menu treats as seeds. Each one has a matching branch in
            /// the single-argument Seed constructor, so an entry built from this list always gets a
            /// pot, a plant, a colour, an icon and a cost.
            /// </summary>
            public static List<ItemCodex.ItemTypes> lenAreSeeds = new List<ItemCodex.ItemTypes>()
            {
                ItemCodex.ItemTypes._Misc_PowerFlowerSeed,
                ItemCodex.ItemTypes._Misc_CactusSeed,
                ItemCodex.ItemTypes._Misc_SuperSaladSeed,
                ItemCodex.ItemTypes._Misc_MossSeed,
                ItemCodex.ItemTypes._Misc_JumpkinSeed,
                ItemCodex.ItemTypes._Misc_MotherPlantSeed,
                ItemCodex.ItemTypes._Misc_PoisonFlowerSeed,
                ItemCodex.ItemTypes._Misc_HalloweedSeed,
                ItemCodex.ItemTypes._Misc_BloomoSeed,
                ItemCodex.ItemTypes._Misc_OnionSeed,
                ItemCodex.ItemTypes._Misc_LettuceSeed,
                ItemCodex.ItemTypes._Misc_TomatoSeed,
                ItemCodex.ItemTypes._Misc_CarrotSeed,
                ItemCodex.ItemTypes._Misc_OneHandedWeaponSeed
            };

            /// <summary>
            /// Kept next to iNoSeedsShake as a separate per-menu counter; nothing in this type
            /// changes either of them.
            /// </summary>
            public int iCantAffordShake;

            public int iNoSeedsShake;

            /// <summary>
            /// Rebuilt by InitAndRefresh; iPlaceInList indexes into it and is reset to 0 whenever
            /// the list is rebuilt.
            /// </summary>
            public List<ShopMenu.SeedMenu.Seed> lxDisplayList = new List<ShopMenu.SeedMenu.Seed>();

            public int iPlaceInList;

            public class Seed
            {
                /// <summary>
                /// Sets only the three item types. The icon path stays empty, iCost stays 1 and
                /// cBkgCol keeps its default value, and no icon texture is requested.
                /// </summary>
                public Seed(ItemCodex.ItemTypes enSeed, ItemCodex.ItemTypes enPot, ItemCodex.ItemTypes enPlant)
                {
                    this.enSeed = enSeed;
                    this.enPot = enPot;
                    this.enPlant = enPlant;
                }

                /// <summary>
                /// Looks up the pot item, the grown-plant item, the background colour, the icon
                /// path and the cost for a seed through an if/else chain. For example,
                /// _Misc_CactusSeed gives the small-stuff unplanted and completed cactus items,
                /// colour (214,189,154) and a cost of 2500. A type that no branch matches keeps
                /// default pot and plant values, an empty icon path and a cost of 1.
                /// </summary>
                public Seed(ItemCodex.ItemTypes enSeed)
                {
                    this.enSeed = enSeed;
                    if (enSeed == ItemCodex.ItemTypes._Misc_PowerFlowerSeed)
                    {
                        this.enPot = ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_PowerFlower;
                        this.enPlant = ItemCodex.ItemTypes._Furniture_BigStuff_CompletedPlant_PowerFlower;
                        this.cBkgCol = new Color(214, 172, 237);
                        this.sResultIconPath = "GUI/InGameMenu/Shop/Seeds/icon_powerflower";
                        this.iCost = 10000;
                    }
                    else if (enSeed == ItemCodex.ItemTypes._Misc_CactusSeed)
                    {
                        this.enPot = ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_Cactus;
                        this.enPlant = ItemCodex.ItemTypes._Furniture_SmallStuff_CompletedPlant_Cactus;
                        this.cBkgCol = new Color(214, 189, 154);
                        this.sResultIconPath = "GUI/InGameMenu/Shop/Seeds/icon_cacute";
                        this.iCost = 2500;
                    }
                    else if (enSeed == ItemCodex.ItemTypes._Misc_MossSeed)
                    {
                        this.enPot = ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_Moss;
                        this.enPlant = ItemCodex.ItemTypes._Furniture_BigStuff_CompletedPlant_Moss;
                        this.cBkgCol = new Color(138, 181, 91);
                        this.sResultIconPath = "GUI/InGameMenu/Shop/Seeds/icon_moss";
                        this.iCost = 3000;
                    }
                    else if (enSeed == ItemCodex.ItemTypes._Misc_MotherPlantSeed)
                    {
                        this.enPot = ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_MotherPlant;
                        this.enPlant = ItemCodex.ItemTypes._Furniture_BigStuff_CompletedPlant_MotherPlant;
                        this.cBkgCol = new Color(156, 97, 61);
                        this.sResultIconPath = "GUI/InGameMenu/Shop/Seeds/icon_mama";
                        this.iCost = 5000;
                    }
                    else if (enSeed == ItemCodex.ItemTypes._Misc_PoisonFlowerSeed)
                    {
                        this.enPot = ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_PoisonFlower;
                        this.enPlant = ItemCodex.ItemTypes._Furniture_BigStuff_CompletedPlant_PoisonFlower;
                        this.cBkgCol = new Color(179, 214, 140);
                        this.sResultIconPath = "GUI/InGameMenu/Shop/Seeds/icon_poisonflower";
                        this.iCost = 2000;
                    }
                    else if (enSeed == ItemCodex.ItemTypes._Misc_SuperSaladSeed)
                    {
                        this.enPot = ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_SuperSalad;
                        this.enPlant = ItemCodex.ItemTypes._Furniture_SmallStuff_CompletedPlant_SuperSalad;
                        this.cBkgCol = new Color(169, 146, 199);
                        this.sResultIconPath = "GUI/InGameMenu/Shop/Seeds/icon_supersalad";
                        this.iCost = 4000;
                    }
                    else if (enSeed == ItemCodex.ItemTypes._Misc_JumpkinSeed)
                    {
                        this.enPot = ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_Jumpkin;
                        this.enPlant = ItemCodex.ItemTypes._Furniture_SmallStuff_CompletedPlant_Jumpkin;
                        this.cBkgCol = new Color(180, 185, 254);
                        this.sResultIconPath = "GUI/InGameMenu/Shop/Seeds/icon_jumpkin";
                        this.iCost = 1000;
                    }
                    else if (enSeed == ItemCodex.ItemTypes._Misc_BloomoSeed)
                    {
                        this.enPot = ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_Bloomo;
                        this.enPlant = ItemCodex.ItemTypes._Furniture_BigStuff_CompletedPlant_Bloomo;
                        this.cBkgCol = new Color(165, 193, 236);
                        this.sResultIconPath = "GUI/InGameMenu/Shop/Seeds/icon_bloomo";
                        this.iCost = 1500;
                    }
                    else if (enSeed == ItemCodex.ItemTypes._Misc_HalloweedSeed)
                    {
                        this.enPot = ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_Halloweed;
                        this.enPlant = ItemCodex.ItemTypes._Furniture_BigStuff_CompletedPlant_Halloweed;
                        this.cBkgCol = new Color(192, 172, 231);
                        this.sResultIconPath = "GUI/InGameMenu/Shop/Seeds/icon_halloweed";
                        this.iCost = 2000;
                    }
                    else if (enSeed == ItemCodex.ItemTypes._Misc_OnionSeed)
                    {
                        this.enPot = ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_Onion;
                        this.enPlant = ItemCodex.ItemTypes._Furniture_SmallStuff_CompletedPlant_Onion;
                        this.cBkgCol = new Color(212, 156, 101);
                        this.sResultIconPath = "GUI/InGameMenu/Shop/Seeds/icon_onion";
                        this.iCost = 500;
                    }
                    else if (enSeed == ItemCodex.ItemTypes._Misc_LettuceSeed)
                    {
                        this.enPot = ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_Lettuce;
                        this.enPlant = ItemCodex.ItemTypes._Furniture_SmallStuff_CompletedPlant_Lettuce;
                        this.cBkgCol = new Color(189, 145, 118);
                        this.sResultIconPath = "GUI/InGameMenu/Shop/Seeds/icon_lettuce";
                        this.iCost = 500;
                    }
                    else if (enSeed == ItemCodex.ItemTypes._Misc_TomatoSeed)
                    {
                        this.enPot = ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_Tomato;
                        this.enPlant = ItemCodex.ItemTypes._Furniture_SmallStuff_CompletedPlant_Tomato;
                        this.cBkgCol = new Color(162, 201, 106);
                        this.sResultIconPath = "GUI/InGameMenu/Shop/Seeds/icon_tomato";
                        this.iCost = 500;
                    }
                    else if (enSeed == ItemCodex.ItemTypes._Misc_CarrotSeed)
                    {
                        this.enPot = ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_Carrot;
                        this.enPlant = ItemCodex.ItemTypes._Furniture_SmallStuff_CompletedPlant_Carrot;
                        this.cBkgCol = new Color(237, 192, 138);
                        this.sResultIconPath = "GUI/InGameMenu/Shop/Seeds/icon_carrot";
                        this.iCost = 500;
                    }
                    else if (enSeed == ItemCodex.ItemTypes._Misc_OneHandedWeaponSeed)
                    {
                        this.enPot = ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_OneHandWeaponPlant;
                        this.enPlant = ItemCodex.ItemTypes._Furniture_SmallStuff_CompletedPlant_OneHandWeaponPlant;
                        this.cBkgCol = new Color(173, 203, 131);
                        this.sResultIconPath = "GUI/InGameMenu/Shop/Seeds/icon_sword";
                        this.iCost = 10000;
                    }
                    // The icon is loaded only when a branch set a path, so an unmatched seed type
                    // causes no content load.
                    if (this.sResultIconPath != "")
                    {
                        InGameMenu.xQueueContent.GetTextureOrLoad(this.sResultIconPath);
                    }
                }

                public ItemCodex.ItemTypes enSeed;

                public ItemCodex.ItemTypes enPot;

                public ItemCodex.ItemTypes enPlant;

                /// <summary>
                /// Stays empty unless a branch of the single-argument constructor sets it; the
                /// constructor tests for that to decide whether to load an icon.
                /// </summary>
                public string sResultIconPath = "";

                public Color cBkgCol;

                /// <summary>
                /// Defaults to 1 rather than 0, so a seed that no branch priced still has a nonzero
                /// cost.
                /// </summary>
                public int iCost = 1;
            }
        }

        public ShopMenu.TransmuteMenu xTransmuteMenu = new ShopMenu.TransmuteMenu();

        public class TransmuteMenu
        {
            public TransmuteMenu()
            {
            }

            /// <summary>
            /// Copies the local player's current silver skill points and talent points into the
            /// display fields and clears the locked cost. The menu then shows the values as they
            /// were when it was opened, not live stats.
            /// </summary>
            public void InitAndRefresh()
            {
                this.iDisplaySkillPoints = CAS.LocalPlayer.xViewStats.iSkillPointsSilver;
                this.iDisplayTalentOrbs = CAS.LocalPlayer.xViewStats.iTalentPoints;
                this.iLockedCost = 0;
            }

            public int iCantAffordShake;

            public int iDisplaySkillPoints;

            public int iDisplayTalentOrbs;

            public int iLockedCost;

            /// <summary>
            /// Kept next to iSkillIncreaseEffect as separate per-menu counters. InitAndRefresh does
            /// not reset either one.
            /// </summary>
            public int iTalentIncreaseEffect;

            public int iSkillIncreaseEffect;
        }

        public ShopMenu.PinMenu xPinMenu = new ShopMenu.PinMenu();

        public class PinMenu
        {
            public List<Watchers.PlaceBadgeWatcher.BadgeRender> lxBadgeRenders = new List<Watchers.PlaceBadgeWatcher.BadgeRender>();

            public PinMenu()
            {
            }

            /// <summary>
            /// Replaces the badge list with one BadgeRender per entry of PinCodex.SortedPinEntries,
            /// in the same order. Index i in lxBadgeRenders therefore lines up with index i in the
            /// sorted pin entries.
            /// </summary>
            public void InitAndRefresh()
            {
                this.lxBadgeRenders.Clear();
                for (int i = 0; i < PinCodex.SortedPinEntries.Count; i++)
                {
                    this.lxBadgeRenders.Add(new Watchers.PlaceBadgeWatcher.BadgeRender(PinCodex.SortedPinEntries[i]));
                }
            }
        }

        public ShopMenu.CinemaMenu xCinemaMenu = new ShopMenu.CinemaMenu();

        public class CinemaMenu
        {
            /// <summary>
            /// Emptied on the server each time StartReplaySend begins a send.
            /// </summary>
            public HashSet<PlayerView> hxPlayersWithReplay = new HashSet<PlayerView>();

            /// <summary>
            /// Compile-time constant of 18; it is not read anywhere in this code.
            /// </summary>
            public const int EntriesToDownloadPerCall = 18;

            /// <summary>
            /// Set to true only on the server, by StartReplaySend. Nothing in this code clears it.
            /// </summary>
            public bool bSendingReplay;

            public bool bFetchingOnlineReplays;

            public int iLowestSteamSearchResult;

            public byte byPlayerOwningReplay;

            public int iSelectedEntryOnStart;

            public bool bDownloadingEntryForFavorite;

            public bool bWaitingForEntryDownload;

            public bool bEndOfLeaderboardReached;

            /// <summary>
            /// The four entry lists that PreRender walks. lxGeneral holds either recent or
            /// high-score replays, depending on which Fill method ran last.
            /// </summary>
            public List<ShopMenu.CinemaMenu.CinemaMenuEntry> lxPublic = new List<ShopMenu.CinemaMenu.CinemaMenuEntry>();

            public List<ShopMenu.CinemaMenu.CinemaMenuEntry> lxFriends = new List<ShopMenu.CinemaMenu.CinemaMenuEntry>();

            public List<ShopMenu.CinemaMenu.CinemaMenuEntry> lxGeneral = new List<ShopMenu.CinemaMenu.CinemaMenuEntry>();

            public List<ShopMenu.CinemaMenu.CinemaMenuEntry> lxFavorites = new List<ShopMenu.CinemaMenu.CinemaMenuEntry>();

            /// <summary>
            /// Created by Init. The Fill methods add it to the prerender queue, and PreRender takes
            /// it off again after one pass.
            /// </summary>
            public DelegateRenderComponent delPreRender;

            public CinemaMenu()
            {
            }

            /// <summary>
            /// Linear scan of the favourites for the first entry whose replay file name equals
            /// sFileName. Returns null when nothing matches or the list is empty.
            /// </summary>
            public ShopMenu.CinemaMenu.CinemaMenuEntry GetFavorite_Offline(string sFileName)
            {
                ShopMenu.CinemaMenu.CinemaMenuEntry result = null;
                for (int i = 0; i < this.lxFavorites.Count; i++)
                {
                    if (this.lxFavorites[i].xAssociatedReplay.sFileNameIfAny == sFileName)
                    {
                        return this.lxFavorites[i];
                    }
                }
                return result;
            }

            /// <summary>
            /// Same linear scan as GetFavorite_Offline, but it matches on the Steam UGC handle and
            /// returns the first hit, or null.
            /// </summary>
            public ShopMenu.CinemaMenu.CinemaMenuEntry GetFavorite_Online(ulong iSteamUGCHandle)
            {
                ShopMenu.CinemaMenu.CinemaMenuEntry result = null;
                for (int i = 0; i < this.lxFavorites.Count; i++)
                {
                    if (this.lxFavorites[i].iSteamReplayUGCHandle == iSteamUGCHandle)
                    {
                        return this.lxFavorites[i];
                    }
                }
                return result;
            }

            /// <summary>
            /// Returns true at the first favourite whose replay file name matches, and false for an
            /// empty list or no match.
            /// </summary>
            public bool HasFavorite_Offline(string sFileName)
            {
                bool result = false;
                for (int i = 0; i < this.lxFavorites.Count; i++)
                {
                    if (this.lxFavorites[i].xAssociatedReplay.sFileNameIfAny == sFileName)
                    {
                        return true;
                    }
                }
                return result;
            }

            /// <summary>
            /// Works like HasFavorite_Offline, but compares Steam UGC handles instead of file
            /// names.
            /// </summary>
            public bool HasFavorite_Online(ulong iSteamUGCHandle)
            {
                bool result = false;
                for (int i = 0; i < this.lxFavorites.Count; i++)
                {
                    if (this.lxFavorites[i].iSteamReplayUGCHandle == iSteamUGCHandle)
                    {
                        return true;
                    }
                }
                return result;
            }

            /// <summary>
            /// Has to run before any Fill method. Otherwise delPreRender has not been created when
            /// the Fill method queues it.
            /// </summary>
            public void Init()
            {
                this.delPreRender = new DelegateRenderComponent(new DelegateRenderComponent.RenderDelegate(this.Render), new DelegateRenderComponent.PreRenderDelegate(this.PreRender));
            }

            /// <summary>
            /// Frees each entry's prerendered render target before the list is emptied, skipping
            /// entries whose sFullPathToReplay equals the empty string. The list object itself is
            /// cleared in place, and any other holder of that same list sees it become empty.
            /// </summary>
            public void ClearList(List<ShopMenu.CinemaMenu.CinemaMenuEntry> lxToClear)
            {
                foreach (ShopMenu.CinemaMenu.CinemaMenuEntry cinemaMenuEntry in lxToClear)
                {
                    if (cinemaMenuEntry.sFullPathToReplay != "")
                    {
                        cinemaMenuEntry.xDisplay.rt2dPreRender.Dispose();
                    }
                }
                lxToClear.Clear();
            }

            /// <summary>
            /// Loads the recent replays into lxGeneral, newest first, then queues a prerender of
            /// every list.
            /// </summary>
            public void FillFromRecent()
            {
                // The old general list is cleared and its render targets freed before the field is
                // pointed at the newly loaded list.
                this.ClearList(this.lxGeneral);
                this.lxGeneral = Program.game._RogueLike_Replays_CreateCinemaMenuEntriesFromDirectory(Program.game.sAppData + "Replays/Recent");
                // Sorts oldest first. The reverse copy below then gives newest first: times
                // t1<t2<t3 sort to [t1,t2,t3], and the copy is [t3,t2,t1].
                this.lxGeneral.Sort((ShopMenu.CinemaMenu.CinemaMenuEntry r1, ShopMenu.CinemaMenu.CinemaMenuEntry r2) => r1.timeOfCreation.CompareTo(r2.timeOfCreation));
                List<ShopMenu.CinemaMenu.CinemaMenuEntry> list = new List<ShopMenu.CinemaMenu.CinemaMenuEntry>();
                for (int i = this.lxGeneral.Count - 1; i >= 0; i--)
                {
                    list.Add(this.lxGeneral[i]);
                }
                this.lxGeneral = list;
                // Queues the delegate of the shop's own cinema menu through Program.game, not
                // through this instance.
                Program.game.xRenderMaster.AddToPrerenderQueue(Program.game.xShopMenu.xCinemaMenu.delPreRender);
            }

            /// <summary>
            /// Reloads the favourites from their directory and sorts them newest first in one step,
            /// using a reversed comparison of r2 against r1. It then queues a prerender.
            /// </summary>
            public void FillFromFavorites()
            {
                this.ClearList(this.lxFavorites);
                this.lxFavorites = Program.game._RogueLike_Replays_CreateCinemaMenuEntriesFromDirectory(Program.game.sAppData + "Replays/Favorites");
                this.lxFavorites.Sort((ShopMenu.CinemaMenu.CinemaMenuEntry r1, ShopMenu.CinemaMenu.CinemaMenuEntry r2) => r2.timeOfCreation.CompareTo(r1.timeOfCreation));
                Program.game.xRenderMaster.AddToPrerenderQueue(Program.game.xShopMenu.xCinemaMenu.delPreRender);
            }

            /// <summary>
            /// Fills lxGeneral from the high-score replay directory, sorted by score from highest
            /// to lowest. Scores 300, 1200 and 800 come out as 1200, 800, 300.
            /// </summary>
            public void FillFromHighScore()
            {
                this.ClearList(this.lxGeneral);
                this.lxGeneral = Program.game._RogueLike_Replays_CreateCinemaMenuEntriesFromDirectory(Program.game.sAppData + "Replays/Highscore");
                this.lxGeneral.Sort((ShopMenu.CinemaMenu.CinemaMenuEntry r1, ShopMenu.CinemaMenu.CinemaMenuEntry r2) => r2.iScore.CompareTo(r1.iScore));
                Program.game.xRenderMaster.AddToPrerenderQueue(Program.game.xShopMenu.xCinemaMenu.delPreRender);
            }

            /// <summary>
            /// Sends a replay and the network player number of its owner to the other side in one
            /// reliable ordered message. Nothing is sent if no ArcadiaBagman entity exists.
            /// </summary>
            public void StartReplaySend(Replay xReplay, PlayerView xReplayOwner)
            {
                Bagmen.ArcadiaBagman arcadiaBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
                if (arcadiaBagman == null)
                {
                    return;
                }
                // Only the server resets the bagman's cinema wait counter to 1, marks a send as in
                // progress and forgets which players already hold the replay. A client just sends
                // the message.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    arcadiaBagman.iCinemaWaitCounter = 1;
                    this.bSendingReplay = true;
                    this.hxPlayersWithReplay.Clear();
                }
                // Layout of the message: two leading bytes, 44 then 0, then the owner's player
                // number byte, then whatever xReplay.Write appends. A reader has to take the
                // fields in this same order.
                OutMessage outMessage = Program.game._Network_CreateMessage(NetworkMessageType.InGame, false);
                outMessage.Write((byte)44);
                outMessage.Write((byte)0);
                outMessage.Write(xReplayOwner.xEntity.byPlayerNumberOnServer);
                xReplay.Write(outMessage);
                // ReliableOrdered on the StateStuff_4 channel delivers this message once and in
                // order with the other messages on that channel.
                Program.game._Network_SendMessage(outMessage, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
            }

            /// <summary>
            /// An empty body; the delegate component needs a render callback, but all drawing
            /// happens in PreRender.
            /// </summary>
            private void Render(SpriteBatch spriteBatch)
            {
            }

            /// <summary>
            /// Prerenders the display of every entry in the public, friends, general and favourites
            /// lists, in that order. It then removes its own delegate from the queue, so each
            /// AddToPrerenderQueue call leads to exactly one pass.
            /// </summary>
            public void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
            {
                foreach (ShopMenu.CinemaMenu.CinemaMenuEntry cinemaMenuEntry in this.lxPublic)
                {
                    Program.game._RenderMaster_PrerenderDisplayView(cinemaMenuEntry.xDisplay);
                }
                foreach (ShopMenu.CinemaMenu.CinemaMenuEntry cinemaMenuEntry2 in this.lxFriends)
                {
                    Program.game._RenderMaster_PrerenderDisplayView(cinemaMenuEntry2.xDisplay);
                }
                foreach (ShopMenu.CinemaMenu.CinemaMenuEntry cinemaMenuEntry3 in this.lxGeneral)
                {
                    Program.game._RenderMaster_PrerenderDisplayView(cinemaMenuEntry3.xDisplay);
                }
                foreach (ShopMenu.CinemaMenu.CinemaMenuEntry cinemaMenuEntry4 in this.lxFavorites)
                {
                    Program.game._RenderMaster_PrerenderDisplayView(cinemaMenuEntry4.xDisplay);
                }
                Program.game.xRenderMaster.RemoveFromPrerenderQueue(this.delPreRender);
            }

            public class CinemaMenuEntry
            {
                /// <summary>
                /// Builds an entry from a local replay: it creates a new character display for it,
                /// copies the run's end-of-record spells, score, floor and character name, and
                /// keeps the replay for the favourite lookups. Neither constructor sets
                /// sFullPathToReplay or timeOfCreation.
                /// </summary>
                public CinemaMenuEntry(Replay xReplay)
                {
                    this.xDisplay = new GlobalData.MainMenu.CharacterDisplay(xReplay);
                    this.enMainSkill = xReplay.xArcadeRunData.enEndOfRecord_MainSpell;
                    this.enSecondarySkill = xReplay.xArcadeRunData.enEndOfRecord_SecondarySpell;
                    this.iScore = xReplay.xArcadeRunData.iEndOfRecord_Score;
                    this.byFloor = xReplay.xArcadeRunData.byEndOfRecord_Floor;
                    this.sCharacterName = xReplay.sCharacterName;
                    this.xAssociatedReplay = xReplay;
                }

                /// <summary>
                /// Builds an entry from a high-score record. It shares that record's display object
                /// instead of creating a new one, and it keeps the Steam UGC handle in place of a
                /// replay object.
                /// </summary>
                public CinemaMenuEntry(GlobalData.RogueLikePersistentData.HighScoreEntry xHiScoreEntry)
                {
                    this.xDisplay = xHiScoreEntry.xDisplay;
                    this.enMainSkill = xHiScoreEntry.enMainSpell;
                    this.enSecondarySkill = xHiScoreEntry.enSecondarySpell;
                    this.iScore = xHiScoreEntry.iScore;
                    // Narrowing cast from int to byte. In an unchecked context a floor over 255
                    // wraps, so 300 becomes 44.
                    this.byFloor = (byte)xHiScoreEntry.iFloorProgress;
                    this.sCharacterName = xHiScoreEntry.sCharacterName;
                    // Names are cut to 11 characters. A 14-character name keeps its first 11
                    // characters; a name of 11 characters or fewer is left as it is.
                    if (this.sCharacterName.Length > 11)
                    {
                        this.sCharacterName = this.sCharacterName.Substring(0, 11);
                    }
                    this.iSteamReplayUGCHandle = xHiScoreEntry.iSteamUGC;
                }

                public GlobalData.MainMenu.CharacterDisplay xDisplay;

                public SpellCodex.SpellTypes enMainSkill;

                public SpellCodex.SpellTypes enSecondarySkill;

                public int iScore;

                public byte byFloor;

                public string sFullPathToReplay;

                public string sCharacterName;

                public Replay xAssociatedReplay;

                public ulong iSteamReplayUGCHandle;

                /// <summary>
                /// Read by the sort comparisons in FillFromRecent and FillFromFavorites.
                /// </summary>
                public DateTime timeOfCreation;
            }
        }

        public ShopMenu.ArcadiaHatcheryMenu xArcadiaHatcheryMenu = new ShopMenu.ArcadiaHatcheryMenu();

        public class ArcadiaHatcheryMenu
        {
            public byte byEggSlot;

            /// <summary>
            /// Rebuilds lenOwnedEggs with each of eight egg types of which the local player holds
            /// at least one. The order is fixed by the checks below, not by the inventory, and the
            /// list is empty if the player holds no eggs.
            /// </summary>
            public void FillEggList()
            {
                this.lenOwnedEggs.Clear();
                Inventory xInventory = CAS.LocalPlayer.xInventory;
                if (xInventory.GetAmount(ItemCodex.ItemTypes._Egg_Chicken) > 0)
                {
                    this.lenOwnedEggs.Add(ItemCodex.ItemTypes._Egg_Chicken);
                }
                if (xInventory.GetAmount(ItemCodex.ItemTypes._Egg_MiniChicken) > 0)
                {
                    this.lenOwnedEggs.Add(ItemCodex.ItemTypes._Egg_MiniChicken);
                }
                if (xInventory.GetAmount(ItemCodex.ItemTypes._Egg_FluffyFeathers) > 0)
                {
                    this.lenOwnedEggs.Add(ItemCodex.ItemTypes._Egg_FluffyFeathers);
                }
                if (xInventory.GetAmount(ItemCodex.ItemTypes._Egg_GoldenLood) > 0)
                {
                    this.lenOwnedEggs.Add(ItemCodex.ItemTypes._Egg_GoldenLood);
                }
                if (xInventory.GetAmount(ItemCodex.ItemTypes._Egg_HealthLood) > 0)
                {
                    this.lenOwnedEggs.Add(ItemCodex.ItemTypes._Egg_HealthLood);
                }
                if (xInventory.GetAmount(ItemCodex.ItemTypes._Egg_TalentLood) > 0)
                {
                    this.lenOwnedEggs.Add(ItemCodex.ItemTypes._Egg_TalentLood);
                }
                if (xInventory.GetAmount(ItemCodex.ItemTypes._Egg_TreasureLood) > 0)
                {
                    this.lenOwnedEggs.Add(ItemCodex.ItemTypes._Egg_TreasureLood);
                }
                if (xInventory.GetAmount(ItemCodex.ItemTypes._Egg_PinLood) > 0)
                {
                    this.lenOwnedEggs.Add(ItemCodex.ItemTypes._Egg_PinLood);
                }
            }

            public List<ItemCodex.ItemTypes> lenOwnedEggs = new List<ItemCodex.ItemTypes>();
        }

        public ShopMenu.ArcadiaPetIncreaseDecreaseMenu xArcadiaPetIncreaseDecreaseMenu = new ShopMenu.ArcadiaPetIncreaseDecreaseMenu();

        public class ArcadiaPetIncreaseDecreaseMenu
        {
            public int iDecreaseFlash;

            public int iIncreaseFlash;

            public int iSelectFlash;

            /// <summary>
            /// Rebuilds three collections over a fixed set of 15 pet types. lenOwnedPetsAsList
            /// holds the owned types in the list's order. lenAllPetsAsList holds the same owned
            /// types first, followed by the unowned ones. deniNumberOfPetsOnEnter gets a count for
            /// every one of the 15 types.
            /// </summary>
            public void FillPetList()
            {
                this.lenAllPetsAsList.Clear();
                this.lenOwnedPetsAsList.Clear();
                this.deniNumberOfPetsOnEnter.Clear();
                List<NPCCodex.NPCTypes> list = new List<NPCCodex.NPCTypes>()
                {
                    NPCCodex.NPCTypes.Pet_Slime,
                    NPCCodex.NPCTypes.Pet_Rabby,
                    NPCCodex.NPCTypes.Pet_Bee,
                    NPCCodex.NPCTypes.Pet_Arcadia_RedSlime,
                    NPCCodex.NPCTypes.Pet_Arcadia_WhiteRabby,
                    NPCCodex.NPCTypes.Pet_Jumpkin,
                    NPCCodex.NPCTypes.Pet_Gift,
                    NPCCodex.NPCTypes.Pet_Chicken,
                    NPCCodex.NPCTypes.Pet_Arcadia_MiniChicken,
                    NPCCodex.NPCTypes.Pet_Arcadia_TalentLood,
                    NPCCodex.NPCTypes.Pet_Arcadia_TreasureLood,
                    NPCCodex.NPCTypes.Pet_Arcadia_GoldenLood,
                    NPCCodex.NPCTypes.Pet_Arcadia_HealthLood,
                    NPCCodex.NPCTypes.Pet_Arcadia_PinLood,
                    NPCCodex.NPCTypes.Pet_Arcadia_FluffyFeathers
                };
                // Checked once before the loop. A local player who has no entry in the town-pet
                // table gets a count of 0 for every owned pet instead of a failed lookup.
                bool flag = CAS.RogueLikeSession.dxdPetsInTown.ContainsKey(CAS.LocalPlayer);
                for (int i = 0; i < list.Count; i++)
                {
                    if (CAS.LocalRogueLikeData.deniPetsOwned.ContainsKey(list[i]))
                    {
                        this.lenOwnedPetsAsList.Add(list[i]);
                        this.lenAllPetsAsList.Add(list[i]);
                        // An owned pet takes its count from the local player's town pets, or 0
                        // when that player's table lacks the type. For example, owning Slime and
                        // Bee with two Slimes in town gives Slime 2 and Bee 0.
                        if (flag)
                        {
                            this.deniNumberOfPetsOnEnter[list[i]] = (CAS.RogueLikeSession.dxdPetsInTown[CAS.LocalPlayer].ContainsKey(list[i]) ? CAS.RogueLikeSession.dxdPetsInTown[CAS.LocalPlayer][list[i]] : (ushort)0);
                        }
                        else
                        {
                            this.deniNumberOfPetsOnEnter[list[i]] = 0;
                        }
                    }
                    else
                    {
                        this.deniNumberOfPetsOnEnter[list[i]] = 0;
                    }
                }
                // The second pass adds the unowned types after all owned ones. Owning only Bee
                // gives [Bee, Slime, Rabby, RedSlime, ...], where the unowned types keep the
                // list's relative order.
                for (int j = 0; j < list.Count; j++)
                {
                    if (!this.lenOwnedPetsAsList.Contains(list[j]))
                    {
                        this.lenAllPetsAsList.Add(list[j]);
                    }
                }
            }

            public List<NPCCodex.NPCTypes> lenOwnedPetsAsList = new List<NPCCodex.NPCTypes>();

            public List<NPCCodex.NPCTypes> lenAllPetsAsList = new List<NPCCodex.NPCTypes>();

            /// <summary>
            /// After FillPetList it has a key for each of the 15 listed types, unowned ones
            /// included with a value of 0, so an index lookup for any listed type does not fail.
            /// </summary>
            public Dictionary<NPCCodex.NPCTypes, ushort> deniNumberOfPetsOnEnter = new Dictionary<NPCCodex.NPCTypes, ushort>();
        }

        public ShopMenu.ArcadiaPetItemBuyAndSwitchMenu xArcadiaPetLureBuyAndSwitchMenu = new ShopMenu.ArcadiaPetItemBuyAndSwitchMenu();

        public partial class ArcadiaPetItemBuyAndSwitchMenu
        {
            public bool bWillBuy;
        }

        public ShopMenu.BankMenu xBankMenu = new ShopMenu.BankMenu();

        public ShopMenu.BishopChallengeMenu xBishopChallengeMenu = new ShopMenu.BishopChallengeMenu();

        public ShopMenu.DojoMenu xDojoMenu = new ShopMenu.DojoMenu();

        public ShopMenu.PotionAssignMenu xPotionAssignMenu = new ShopMenu.PotionAssignMenu();

        public ShopMenu.TreatCurseMenu xTreatCurseMenu = new ShopMenu.TreatCurseMenu();

        public ShopMenu.LumberMenu xLumberMenu = new ShopMenu.LumberMenu();

        public ShopMenu.HousingShop xHousingShop = new ShopMenu.HousingShop();

        public ShopMenu.ArcadeModeBulletinboardMenu xBulletinBoard = new ShopMenu.ArcadeModeBulletinboardMenu();

        public ShopMenu.NurseMenu xNurseMenu = new ShopMenu.NurseMenu();

        public ShopMenu.PetMenu xPetMenu = new ShopMenu.PetMenu();

        public ShopMenu.PerkMenu xPerkMenu = new ShopMenu.PerkMenu();

        public ShopMenu.HairStylistView xHairStylistView = new ShopMenu.HairStylistView();

        public ShopMenu.CraftingView xCraftingView = new ShopMenu.CraftingView();

        public List<Crafting.CraftSystem.DisplayRecipe> lxCraftInShop = new List<Crafting.CraftSystem.DisplayRecipe>();

        public List<Inventory.DisplayItem> lxDuplicatableItems = new List<Inventory.DisplayItem>();

        public List<Inventory.DisplayItem> lxCurrentDisplay = new List<Inventory.DisplayItem>();

        public List<InGameMenu.InventoryView.CategorySorting> lenDuplicateCategories = new List<InGameMenu.InventoryView.CategorySorting>();

        public List<InGameMenu.InventoryView.CategorySorting> lenAvailableCategories = new List<InGameMenu.InventoryView.CategorySorting>();

        /// <summary>
        /// The 12 inventory categories available when selling, starting with All.
        /// </summary>
        public List<InGameMenu.InventoryView.CategorySorting> lenSellCategories = new List<InGameMenu.InventoryView.CategorySorting>
        {
            InGameMenu.InventoryView.CategorySorting.All,
            InGameMenu.InventoryView.CategorySorting.Consumables,
            InGameMenu.InventoryView.CategorySorting.Hats,
            InGameMenu.InventoryView.CategorySorting.Facegear,
            InGameMenu.InventoryView.CategorySorting.OneHanded,
            InGameMenu.InventoryView.CategorySorting.TwoHanded,
            InGameMenu.InventoryView.CategorySorting.AllWeapons,
            InGameMenu.InventoryView.CategorySorting.Shields,
            InGameMenu.InventoryView.CategorySorting.Armor,
            InGameMenu.InventoryView.CategorySorting.Shoes,
            InGameMenu.InventoryView.CategorySorting.Accessories,
            InGameMenu.InventoryView.CategorySorting.Misc
        };

        /// <summary>
        /// Returns the value stored in the item's description, with no sell penalty applied.
        /// </summary>
        private static int GetItemValue(Inventory.DisplayItem entry)
        {
            return entry.xItemDescription.iValue;
        }

        /// <summary>
        /// Defaults to ShopType.Exit.
        /// </summary>
        public ShopMenu.ShopType enTransitionTo = ShopMenu.ShopType.Exit;

        public bool bCanSell = true;

        public List<int> liEntries = new List<int>();
    }
}

/*
 * Turns a roguelike room into a timed fishing room. When the room is added, it picks a weighted
 * catch table from the quest, floor, region and chaos mode, then places fishing plates at fixed
 * rectangles and subscribes to their start, exit and catch events. Each frame, Update counts time,
 * and past twice the par time it disables every plate and fades the ambient fish once the local
 * player is no longer fishing. A catch swaps that item out of every plate's table and may record
 * the fish in the player's aquarium, telling other peers when the session is networked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
    // Token: 0x02000152 RID: 338
    public class RogueLikeFishingMaster : OpenGatesAtRoomClear
    {
        // Token: 0x06000FA2 RID: 4002 RVA: 0x00114260 File Offset: 0x00112460
        public RogueLikeFishingMaster(GameSessionData.RogueLikeSession xCurrentSession)
        {
            this.xCurrentSession = xCurrentSession;
        }

        // Token: 0x06000FA3 RID: 4003 RVA: 0x00114410 File Offset: 0x00112610
        private void AddFishSpot(Rectangle rec, byte byDirToLook, FishingPlate.FishChance[] axFishChance)
        {
            FishingPlate fishingPlate = (FishingPlate)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Fishing_Plate, Vector2.Zero);
            fishingPlate.SetInfo(rec, byDirToLook, axFishChance);
            fishingPlate.FishCaughtEvent += FishCaught;
            fishingPlate.ExitEvent += EndFish;
            fishingPlate.LineThrownOutEvent += StartFish;
            lxFishingPlates.Add(fishingPlate);
        }

        // Token: 0x06000FA4 RID: 4004 RVA: 0x001144B8 File Offset: 0x001126B8
        private void FadeFish()
        {
            // The guard makes the fade run only once, whether the timeout reaches it from Update
            // or from EndFish.
            if (bFishFaded)
            {
                return;
            }
            bFishFaded = true;
            // Each AmbientFish among the dynamic environments gets a fade-out watcher for its
            // render component.
            foreach (DynamicEnvironment dynamicEnvironment in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
            {
                if (dynamicEnvironment is AmbientFish)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(dynamicEnvironment.xRenderComponent, 40, 1f, 0f), true);
                }
            }
        }

        public override void OnAdd()
        {
            // The room is marked open at once, so leaving it never waits on fishing.
            bOpened = true;
            // The counter resumes from the room's stored active time, so re-entering the room
            // keeps counting toward the timeout instead of starting again.
            iCounter = xCurrentSession.xCurrentRoom.iActiveTimeInRoom;
            // With no bait left, no plates are placed and the room has nothing to fish.
            if (iBaitUsed >= iBaitLeft) //No bait left.
            {
                return;
            }
            FishingPlate.FishChance[] array;
            // On floor 2 during the red fish quest, the table holds just the quest fish, so every
            // catch is that item.
            if (xCurrentSession.iCurrentFloor == 2 && Program.game.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_HaddockRedFishQuest)
            {
                array = new FishingPlate.FishChance[]
                {
                    new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_RedFatty_Token, ItemCodex.ItemTypes._Misc_Fish_RedFattyDisplay)
                };
            }
            else
            {
                ItemCodex.ItemTypes randomNiceTreasure = xCurrentSession.GetRandomNiceTreasure();
                ItemCodex.ItemTypes randomNormalTreasure = xCurrentSession.GetRandomNormalTreasure();
                List<FishingPlate.FishChance> list = new List<FishingPlate.FishChance>();
                // Each known region adds five fish at weight 10, some with a separate display
                // item. A region not listed here adds no fish.
                if (xCurrentSession.enCurrentRegion == Level.WorldRegion.PillarMountains)
                {
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Mes, ItemCodex.ItemTypes._Misc_Fish_Mes));
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Fishie, ItemCodex.ItemTypes._Misc_Fish_Fishie));
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Clam, ItemCodex.ItemTypes._Misc_Fish_Clam));
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Crabby, ItemCodex.ItemTypes._Misc_Fish_Crabby));
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Fatty, ItemCodex.ItemTypes._Misc_Fish_FattyDisplay));
                }
                else if (xCurrentSession.enCurrentRegion == Level.WorldRegion.EverelmeVost)
                {
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Mes, ItemCodex.ItemTypes._Misc_Fish_Mes));
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_FishieGreen, ItemCodex.ItemTypes._Misc_Fish_FishieGreen));
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_SeaHorse, ItemCodex.ItemTypes._Misc_Fish_SeaHorse));
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Moray, ItemCodex.ItemTypes._Misc_Fish_MorayDisplay));
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Eel, ItemCodex.ItemTypes._Misc_Fish_EelDisplay));
                }
                else if (xCurrentSession.enCurrentRegion == Level.WorldRegion.HalloweenForest)
                {
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_DeadFish, ItemCodex.ItemTypes._Misc_Fish_DeadFish));
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Ghostfish, ItemCodex.ItemTypes._Misc_Fish_Ghostfish));
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Vampirefish, ItemCodex.ItemTypes._Misc_Fish_Vampirefish));
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_FrankenFish, ItemCodex.ItemTypes._Misc_Fish_FrankenFishDisplay));
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Zombiefish, ItemCodex.ItemTypes._Misc_Fish_Zombiefish));
                }
                else if (xCurrentSession.enCurrentRegion == Level.WorldRegion.Winterland)
                {
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Icefish, ItemCodex.ItemTypes._Misc_Fish_Icefish));
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_SnowFish, ItemCodex.ItemTypes._Misc_Fish_SnowFish));
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Fishstick, ItemCodex.ItemTypes._Misc_Fish_Fishstick));
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Yetish, ItemCodex.ItemTypes._Misc_Fish_YetishDisplay));
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Penguish, ItemCodex.ItemTypes._Misc_Fish_PenguishDisplay));
                }
                else if (xCurrentSession.enCurrentRegion == Level.WorldRegion.MtBloom)
                {
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Rockfish, ItemCodex.ItemTypes._Misc_Fish_Rockfish));
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Anglerfish, ItemCodex.ItemTypes._Misc_Fish_AnglerfishDisplay));
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Crystalfish, ItemCodex.ItemTypes._Misc_Fish_Crystalfish));
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Goldfish, ItemCodex.ItemTypes._Misc_Fish_Goldfish));
                    list.Add(new FishingPlate.FishChance(10, ItemCodex.ItemTypes._Misc_Fish_Mossfish, ItemCodex.ItemTypes._Misc_Fish_Mossfish));
                }
                // Outside chaos mode, three extra entries are added. For a listed region the
                // weights add up to 5×10 + 5 + 10 + 15 = 80, so each fish comes up 10 times in 80
                // and essence 5 times in 80.
                if (!CAS.RogueLikeSession.bChaosMode)
                {
                    list.Add(new FishingPlate.FishChance(5, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, ItemCodex.ItemTypes._KeyItem_RoguelikeEssence));
                    list.Add(new FishingPlate.FishChance(10, randomNiceTreasure, randomNiceTreasure));
                    list.Add(new FishingPlate.FishChance(15, randomNormalTreasure, randomNormalTreasure));
                }
                else
                {
                    // In chaos mode, two random fish are dropped and one treasure is added. Five
                    // fish at weight 10 become three (30), plus either 10 for the nice treasure or
                    // 15 for the normal one, for a total of 40 or 45.
                    list.RemoveAt(RogueLikeMode.randLevelLoadStuff.Next(list.Count));
                    list.RemoveAt(RogueLikeMode.randLevelLoadStuff.Next(list.Count));
                    if (RogueLikeMode.randLevelLoadStuff.Next(2) == 0)
                    {
                        list.Add(new FishingPlate.FishChance(10, randomNiceTreasure, randomNiceTreasure));
                    }
                    else
                    {
                        list.Add(new FishingPlate.FishChance(15, randomNormalTreasure, randomNormalTreasure));
                    }
                }
                array = list.ToArray();
            }
            // Pillar Mountains shifts every spot by (5, -32). The first spot, for example, becomes
            // (275, 95, 27, 21).
            int x = 0;
            int y = 0;
            if (xCurrentSession.enCurrentRegion == Level.WorldRegion.PillarMountains)
            {
                x = 5;
                y = -32;
            }
            // Spots come in groups that share a look direction value of 2, 3, 0 or 1. Every spot
            // receives the same table array.
            AddFishSpot(new Rectangle(270 + x, 127 + y, 27, 21), 2, array);
            AddFishSpot(new Rectangle(298 + x, 126 + y, 27, 21), 2, array);
            AddFishSpot(new Rectangle(326 + x, 128 + y, 27, 21), 2, array);
            AddFishSpot(new Rectangle(326 + x, 128 + y, 27, 21), 2, array);
            AddFishSpot(new Rectangle(405 + x, 175 + y, 26, 17), 3, array);
            AddFishSpot(new Rectangle(405 + x, 193 + y, 26, 17), 3, array);
            AddFishSpot(new Rectangle(405 + x, 211 + y, 26, 17), 3, array);
            AddFishSpot(new Rectangle(303 + x, 260 + y, 17, 21), 0, array);
            AddFishSpot(new Rectangle(354 + x, 249 + y, 17, 21), 0, array);
            AddFishSpot(new Rectangle(333 + x, 254 + y, 17, 21), 0, array);
            AddFishSpot(new Rectangle(278 + x, 255 + y, 20, 21), 0, array);
            AddFishSpot(new Rectangle(217 + x, 160 + y, 26, 22), 1, array);
            AddFishSpot(new Rectangle(210 + x, 183 + y, 26, 21), 1, array);
            AddFishSpot(new Rectangle(209 + x, 205 + y, 26, 20), 1, array);
        }

        // Token: 0x06000FA7 RID: 4007 RVA: 0x001151A8 File Offset: 0x001133A8
        public override void Update()
        {
            // iTimeInRoom and the room's active time go up along with iCounter, so OnAdd can
            // resume from the stored value later.
            this.iCounter++;
            this.iTimeInRoom++;
            this.xCurrentSession.xCurrentRoom.iActiveTimeInRoom++;
            // The timeout fires once, on the first frame where iCounter passes twice iParTime
            // while still active. With a par of 600, that is when iCounter reaches 1201. Clearing
            // bActive keeps it from firing again.
            if (this.iCounter > this.iParTime * 2 && this.bActive)
            {
                this.bActive = false;
                this.iTimeSinceClear = 1;
                this.bFailed = true;
                this.NoFishAnymoreMan();
                // If the local player is mid-cast, the fade waits until EndFish sees bActive
                // false.
                if (!this.bInFish)
                {
                    this.FadeFish();
                }
            }
        }

        // Token: 0x06000FA9 RID: 4009 RVA: 0x00115440 File Offset: 0x00113640
        private void NoFishAnymoreMan()
        {
            // Setting each collider to Rectangle.Empty stops any plate from being used again.
            foreach (FishingPlate fishingPlate in this.lxFishingPlates)
            {
                fishingPlate.recCollider = Rectangle.Empty;
            }
            foreach (FishingPlate fishingPlate2 in this.lxFishingPlates)
            {
                // Only plates held by the local player in phase 4 or below are ended here, with
                // EndFishing(true).
                if (fishingPlate2.xFishingPlayer == CAS.LocalPlayer && fishingPlate2.iPhase <= 4)
                {
                    fishingPlate2.EndFishing(true);
                }
            }
        }

        // Token: 0x06000FAA RID: 4010 RVA: 0x00115500 File Offset: 0x00113700
        private void RemoveFishFromLists(ItemCodex.ItemTypes enItemToRemove)
        {
            // Each entry matching the caught item is rewritten to roguelike essence at weight 1,
            // and then the plate's total is summed again. Catching a Clam (weight 10) from an 80
            // table leaves 71. Catching the essence (weight 5) leaves 76.
            foreach(FishingPlate fishingPlate in lxFishingPlates)
            {
                for (int i = 0; i < fishingPlate.axFishProbs.Length; i++)
                {
                    if (fishingPlate.axFishProbs[i].enItemToDrop == enItemToRemove)
                    {
                        fishingPlate.axFishProbs[i].enItemToDrop = ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
                        fishingPlate.axFishProbs[i].enToDisplay = ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
                        fishingPlate.axFishProbs[i].iChance = 1;
                    }
                }
                fishingPlate.iTotalDropChance = 0;
                for (int j = 0; j < fishingPlate.axFishProbs.Length; j++)
                {
                    fishingPlate.iTotalDropChance += fishingPlate.axFishProbs[j].iChance;
                }
            }
        }

        // Token: 0x06000FAB RID: 4011 RVA: 0x001155DD File Offset: 0x001137DD
        public void StartFish(FishingPlate xPlate, EventArgs e)
        {
            // Only the local player's cast marks this room as in use, and that mark is what holds
            // back the fade in Update.
            if (xPlate.xFishingPlayer == CAS.LocalPlayer)
            {
                this.bInFish = true;
            }
        }

        // Token: 0x06000FAC RID: 4012 RVA: 0x001155F4 File Offset: 0x001137F4
        public void EndFish(FishingPlate xPlate, EventArgs e)
        {
            // Any plate's exit clears the flag. If the timeout has already passed, the fish are
            // faded now.
            this.bInFish = false;
            if (!this.bActive)
            {
                this.FadeFish();
            }
        }

        // Token: 0x06000FAD RID: 4013 RVA: 0x00115610 File Offset: 0x00113810
        public void FishCaught(FishingPlate xPlate, EventArgs e)
        {
            // The table is updated before any aquarium handling, so the same item is no longer
            // offered on any plate.
            RemoveFishFromLists(xPlate.enCurrentFish);

            // The aquarium counts as built when its flag is in either the world or the local
            // roguelike data.
            if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_AquariumBuilt) || CAS.LocalRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_AquariumBuilt)) //Aquarium built
            {
                ItemDescription id = ItemCodex.GetItemDescription(xPlate.enCurrentFish);
                // An item is recorded only if it is in the Fish category and the local data has
                // not logged it yet, so duplicates and treasures are skipped.
                if (id.lenCategory.Contains(ItemCodex.ItemCategories.Fish) && !CAS.LocalRogueLikeData.henFishesCaughtWithAquariumBuilt.Contains(xPlate.enCurrentFish))
                {
                    CAS.LocalRogueLikeData.henFishesCaughtWithAquariumBuilt.Add(xPlate.enCurrentFish);
                    // Each player's set is created the first time it is needed.
                    if (!CAS.RogueLikeSession.dxhenFishesInAquarium.ContainsKey(xPlate.xFishingPlayer))
                    {
                        CAS.RogueLikeSession.dxhenFishesInAquarium.Add(xPlate.xFishingPlayer, new HashSet<ItemCodex.ItemTypes>());
                    }
                    CAS.RogueLikeSession.dxhenFishesInAquarium[xPlate.xFishingPlayer].Add(xPlate.enCurrentFish);

                    Program.game._EntityMaster_AddWatcher(new Watchers.NewFishInAquariumWatcher(xPlate.enCurrentFish), true);

                    // When online, peers get the command byte, a 0 byte, the player's server
                    // number and the fish as an int, sent reliable and ordered.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.LocalOnly)
                    {
                        OutMessage outMessage = Program.game._Network_CreateMessage(NetworkMessageType.RoguelikeAuxMessage, true);
                        outMessage.Write((byte)RogueLikeMode.HostCommands._NewFishForAquarium);
                        outMessage.Write((byte)0);
                        outMessage.Write(xPlate.xFishingPlayer.xEntity.byPlayerNumberOnServer);
                        outMessage.Write((int)xPlate.enCurrentFish);
                        Program.game._Network_SendMessage(outMessage, SequenceChannel.StateStuff_4, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }

        // Token: 0x04000CE8 RID: 3304
        private bool bInFish;

        // Token: 0x04000CEA RID: 3306
        public int iCounter;

        // Token: 0x04000CEB RID: 3307
        public static int iBaitUsed;

        // Token: 0x04000CEC RID: 3308
        public int iBaitLeft = 4;

        // Token: 0x04000CED RID: 3309
        private bool bActive = true;

        // Token: 0x04000CEE RID: 3310
        public List<FishingPlate> lxFishingPlates = new List<FishingPlate>();

        // Token: 0x04000CEF RID: 3311
        private GameSessionData.RogueLikeSession xCurrentSession;

        // Token: 0x04000CF0 RID: 3312
        private bool bFishFaded;
    }
}

/*
 * Sets up a roguelike event room when it is loaded: one method reads the current room's event type
 * from the shared roguelike session and runs the matching setup block, and other event types do
 * nothing here. The blocks place scenery, static colliders, NPCs, enemies, watchers and Bagman
 * helpers through the game's entity, collision, effect and render masters. Several blocks read or
 * rewrite the room's bCompleted flag, so a revisited room can come back finished or re-armed.
 * Random choices (pillar layout, shrine buff, chest blessing, merchant stock and prices) come from
 * a Random seeded with the room's seed, so the order of draws decides the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bagmen;
using static SoG.BaseStats;
using static SoG.DynamicEnvironmentCodex;
using static SoG.EnemyCodex;
using static SoG.FlagCodex;
using static SoG.ItemCodex;
using static SoG.Level;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static SoG.NPCCodex;
using Quests;
using Watchers;
using Behaviours;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Dispatches on xCurrentRoom.enEvent through an if/else chain, so at most one setup block
        /// runs per call. All the state it works on comes from xGameSessionData, xGlobalData and
        /// CAS rather than from the parameters, and every block assumes the session's current room
        /// and the level's masters already exist.
        /// </summary>
        public void _RogueLike_InitEventRoom(Int32 iFloor, Int32 iRandSeed, Int32 iMidY, int iMidX, Int32 iTop, Int32 iBottom, Int32 iLeft, Int32 iRight)
        {
            // Fishing rooms share one pattern in each region: a pond backdrop, then three fishing
            // spots and a RogueLikeFishingMaster, but only while the room is not completed. A
            // region not listed below gets only the trunk chat.
            if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enEvent == RogueLikeMode.Room.EventTypes.Fishing)
            {
                // This completion check runs before the par-time reset further down. A room that
                // was marked completed but then gets re-armed by that reset still shows no chat on
                // this pass.
                if (!CAS.CurrentRoom.bCompleted)
                {
                    // The two bubble keys form the pool the chat helper picks from. The remaining
                    // arguments are passed through unchanged and their meaning lies in that
                    // helper.
                    Program.game._RogueLike_TryShowTrunkChat(new List<string>() { "TrunkBubbleFishingPond01", "TrunkBubbleFishingPond02" }, 80, false, "FshR", true, 15, -1);
                }

                // Only Pillar Mountains uses a different pond offset and moves its fishing spots.
                // The other four regions differ only in which lake texture they load.
                if (xGameSessionData.xRogueLikeSession.enCurrentRegion == WorldRegion.PillarMountains)
                {
                    // The anchor is half of 640x360, which is (320,180). Subtracting (100,82) puts
                    // the pond at (220,98). The other regions subtract (105,50) and get (215,130).
                    StaticEnvironment pond1 = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/lake_greengrass", (new Vector2(640f, 360f) / 2f) - new Vector2(100f, 82f), Vector2.Zero);
                    // The static is taken out of its default render registration and added again
                    // below the sorted layer, so the pond draws under players and props instead of
                    // being depth-sorted with them.
                    pond1.xRenderComponent.Unregister();
                    xRenderMaster.RegisterBelowSorted(pond1.xRenderComponent);

                    // The value is counted in frames. The same figure feeds both the reset
                    // threshold below and the fishing master.
                    var iParTime = 1000;// Frames...
                    // A room left after less than twice the par time (2000 frames) is re-opened.
                    // For example, 1500 active frames resets bCompleted to false, while 2500
                    // frames keeps a finished room finished.
                    if (xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom < (iParTime * 2))
                    {
                        // Writing false here is what lets the block below respawn the fishing
                        // spots and master on a later visit.
                        xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted = false;
                    }

                    // The fishing spots and the master are added only for an unfinished room, so a
                    // completed pond stays as scenery only.
                    if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                    {
                        // Each spot is shifted by (5,-32) to match this region's raised pond. The
                        // first spot lands at (288,150) instead of the (283,182) used elsewhere.
                        _SpecialConditions_AddFiskeStim((new Vector2(283f, 182f) + new Vector2(5f, -32f)), 0);
                        _SpecialConditions_AddFiskeStim((new Vector2(332f, 195f) + new Vector2(5f, -32f)), 0);
                        _SpecialConditions_AddFiskeStim((new Vector2(298f, 222f) + new Vector2(5f, -32f)), 0);

                        // The master is given the whole session object, and par time is set after
                        // construction but before it is registered with the entity master.
                        var xBagman = new RogueLikeFishingMaster(xGameSessionData.xRogueLikeSession);
                        xBagman.iParTime = iParTime;
                        _EntityMaster_AddBagman(xBagman);
                    }
                }
                else if (xGameSessionData.xRogueLikeSession.enCurrentRegion == WorldRegion.EverelmeVost)
                {
                    // Same layout as the other non-mountain regions, with the pond at (215,130)
                    // and the green-grass texture.
                    StaticEnvironment pond1 = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/lake_greengrass", (new Vector2(640f, 360f) / 2f) - new Vector2(105f, 50f), Vector2.Zero);
                    pond1.xRenderComponent.Unregister();
                    xRenderMaster.RegisterBelowSorted(pond1.xRenderComponent);
                    var iParTime = 1000;// Frames...
                    // Same 2000-frame rule as the Pillar Mountains branch: a short stay re-arms
                    // the room.
                    if (xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom < (iParTime * 2))
                    {
                        xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted = false;
                    }

                    if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                    {
                        // The fishing spots use the unshifted coordinates that match the (215,130)
                        // pond.
                        _SpecialConditions_AddFiskeStim((new Vector2(283f, 182f)), 0);
                        _SpecialConditions_AddFiskeStim((new Vector2(332f, 195f)), 0);
                        _SpecialConditions_AddFiskeStim((new Vector2(298f, 222f)), 0);

                        var xBagman = new RogueLikeFishingMaster(xGameSessionData.xRogueLikeSession);
                        xBagman.iParTime = iParTime;
                        _EntityMaster_AddBagman(xBagman);
                    }
                }
                else if (xGameSessionData.xRogueLikeSession.enCurrentRegion == WorldRegion.HalloweenForest)
                {
                    // The Halloween Forest branch differs from Everelme Vost only in the lake
                    // texture path.
                    StaticEnvironment pond1 = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/lake_halloween", (new Vector2(640f, 360f) / 2f) - new Vector2(105f, 50f), Vector2.Zero);
                    pond1.xRenderComponent.Unregister();
                    xRenderMaster.RegisterBelowSorted(pond1.xRenderComponent);
                    var iParTime = 1000;// Frames...
                    // Same re-arm check: fewer than 2000 active frames sets bCompleted back to
                    // false.
                    if (xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom < (iParTime * 2))
                    {
                        xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted = false;
                    }

                    if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                    {
                        _SpecialConditions_AddFiskeStim((new Vector2(283f, 182f)), 0);
                        _SpecialConditions_AddFiskeStim((new Vector2(332f, 195f)), 0);
                        _SpecialConditions_AddFiskeStim((new Vector2(298f, 222f)), 0);

                        var xBagman = new RogueLikeFishingMaster(xGameSessionData.xRogueLikeSession);
                        xBagman.iParTime = iParTime;
                        _EntityMaster_AddBagman(xBagman);
                    }
                }
                else if (xGameSessionData.xRogueLikeSession.enCurrentRegion == WorldRegion.Winterland)
                {
                    // The Winterland branch differs only in loading the winter lake texture.
                    StaticEnvironment pond1 = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/lake_winter", (new Vector2(640f, 360f) / 2f) - new Vector2(105f, 50f), Vector2.Zero);
                    pond1.xRenderComponent.Unregister();
                    xRenderMaster.RegisterBelowSorted(pond1.xRenderComponent);
                    var iParTime = 1000;// Frames...
                    // Same re-arm check as the other fishing regions.
                    if (xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom < (iParTime * 2))
                    {
                        xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted = false;
                    }

                    if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                    {
                        _SpecialConditions_AddFiskeStim((new Vector2(283f, 182f)), 0);
                        _SpecialConditions_AddFiskeStim((new Vector2(332f, 195f)), 0);
                        _SpecialConditions_AddFiskeStim((new Vector2(298f, 222f)), 0);

                        var xBagman = new RogueLikeFishingMaster(xGameSessionData.xRogueLikeSession);
                        xBagman.iParTime = iParTime;
                        _EntityMaster_AddBagman(xBagman);
                    }
                }
                else if (xGameSessionData.xRogueLikeSession.enCurrentRegion == WorldRegion.MtBloom)
                {
                    // The Mt Bloom branch differs only in loading the Mt Bloom lake texture.
                    StaticEnvironment pond1 = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/lake_mtbloom", (new Vector2(640f, 360f) / 2f) - new Vector2(105f, 50f), Vector2.Zero);
                    pond1.xRenderComponent.Unregister();
                    xRenderMaster.RegisterBelowSorted(pond1.xRenderComponent);
                    var iParTime = 1000;// Frames...
                    // Same re-arm check as the other fishing regions.
                    if (xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom < (iParTime * 2))
                    {
                        xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted = false;
                    }

                    if (!xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
                    {
                        _SpecialConditions_AddFiskeStim((new Vector2(283f, 182f)), 0);
                        _SpecialConditions_AddFiskeStim((new Vector2(332f, 195f)), 0);
                        _SpecialConditions_AddFiskeStim((new Vector2(298f, 222f)), 0);

                        var xBagman = new RogueLikeFishingMaster(xGameSessionData.xRogueLikeSession);
                        xBagman.iParTime = iParTime;
                        _EntityMaster_AddBagman(xBagman);
                    }
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enEvent == RogueLikeMode.Room.EventTypes.BuffShrine)
            {
                // If a room-clear gate helper is already present, it is marked opened so the
                // shrine room does not hold the player in. When none exists, nothing happens.
                var xOpenGateBagman = _EntityMaster_GetBagmanOfType<OpenGatesAtRoomClear>();
                if (xOpenGateBagman != null)
                {
                    xOpenGateBagman.bOpened = true;
                }

                // Seeding with the room's stored seed makes the pillar shuffle and the buff choice
                // the same every time this room is rebuilt. The shuffle consumes values before the
                // buff draw, so reordering these steps changes which buff a seed gives.
                var r = new Random(xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed);
                // Each offset is a corner position minus (320,170), which makes it relative to the
                // spawn centre. The four results are (-30,13), (33,13), (32,-14) and (-30,-14).
                var lv2PillarOffsets = new List<Vector2>() { new Vector2(290, 183) - new Vector2(320, 170), new Vector2(353, 183) - new Vector2(320, 170), new Vector2(352, 156) - new Vector2(320, 170), new Vector2(290, 156) - new Vector2(320, 170)  };
                // The shuffle decides which of the four pillar sprites stands at which corner. The
                // set of corners itself stays fixed.
                lv2PillarOffsets = Utility.RandomizeList(lv2PillarOffsets, r);
                // Everything in this block is placed relative to the centre of the room's spawn
                // rectangle rather than at fixed screen coordinates.
                var iSpawnSpot = Utility.PointToVector2(CAS.CurrentRoom.recSpawnRectangle.Center);

                // The last argument differs per sprite (6,9 / 8,16 / 6,10 / 6,20) because each
                // pillar piece has its own size and needs its own value there.
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Eventrooms/Buffshrines/pillarpiece01", iSpawnSpot + lv2PillarOffsets[0], new Vector2(6, 9));
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Eventrooms/Buffshrines/pillarpiece02", iSpawnSpot + lv2PillarOffsets[1], new Vector2(8, 16));
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Eventrooms/Buffshrines/pillarpiece03", iSpawnSpot + lv2PillarOffsets[2], new Vector2(6, 10));
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Eventrooms/Buffshrines/pillarpiece04", iSpawnSpot + lv2PillarOffsets[3], new Vector2(6, 20));

                // The shrine's 42x18 box is centred on the spawn point: it starts 21 px left and 9
                // px up.
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle((int)iSpawnSpot.X - 21, (int)iSpawnSpot.Y - 9, 42, 18)));//shrinecollision
                // Each pillar gets an 18x7 foot box that starts 8 px left and 3 px above its
                // shuffled position. Because it uses the same shuffled offset as the sprite, the
                // box follows the piece.
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle((int)(iSpawnSpot + lv2PillarOffsets[0]).X - 8, (int)(iSpawnSpot + lv2PillarOffsets[0]).Y - 3, 18, 7)));//colliders
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle((int)(iSpawnSpot + lv2PillarOffsets[1]).X - 8, (int)(iSpawnSpot + lv2PillarOffsets[1]).Y - 3, 18, 7)));
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle((int)(iSpawnSpot + lv2PillarOffsets[2]).X - 8, (int)(iSpawnSpot + lv2PillarOffsets[2]).Y - 3, 18, 7)));
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle((int)(iSpawnSpot + lv2PillarOffsets[3]).X - 8, (int)(iSpawnSpot + lv2PillarOffsets[3]).Y - 3, 18, 7)));


                // There are seven candidates. One is picked with the seeded Random after the
                // optional removal below, so the pick depends on both the seed and the current
                // quest or curse state.
                var lv2Buffs = new List<StatusEffectSource>() {
                    StatusEffectSource.ShrineBuffATK_ATK,
                    StatusEffectSource.ShrineBuffASPD_ASPD,
                    StatusEffectSource.ShrineBuffEPReg,
                    StatusEffectSource.ShrineBuffMSPD,
                    StatusEffectSource.ShrineBuffShield,
                    StatusEffectSource.ShrineBuffKnockback,
                    StatusEffectSource.ShrineBuffSRankHeal
                    };

                // The S-rank heal is withheld during the unfinished challenge quest or with the
                // no-health-orbs curse. Six buffs always remain, so the index below is never out
                // of range.
                if ((xGlobalData.WorldRelevantData.enActiveQuest == QuestCodex.QuestID._RogueLikeQuest_ElmevoChallenge02 &&
                   !xGameSessionData.xRogueLikeSession.bQuestCompletedDuringRun)
                   || xGlobalData.WorldRelevantData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Curse_NoHealthOrbs))
                {

                    // Remove takes out the single heal entry and leaves six candidates.
                    lv2Buffs.Remove(StatusEffectSource.ShrineBuffSRankHeal);
                }



                // r.Next(Count) returns a value from 0 to Count-1. With all seven buffs, index 6
                // picks the S-rank heal. With six buffs, the same index cannot occur.
                StatusEffectSource enSelectedBuff = lv2Buffs[r.Next(lv2Buffs.Count)];


                // The shrine Bagman gets the spawn point and the chosen buff. The second argument
                // is passed through as is.
                _EntityMaster_AddBagman(new BuffShrineInRoguelikeBagman(iSpawnSpot, enSelectedBuff), 2);

                // The trunk chat plays only while the room is unfinished, so finished shrine rooms
                // stay quiet on later visits.
                if (!CAS.CurrentRoom.bCompleted)
                {
                    Program.game._RogueLike_TryShowTrunkChat(new List<string>() { "TrunkBubbleShrineRoom_Elmevo01", "TrunkBubbleShrineRoom_Elmevo02", "TrunkBubbleShrineRoom_Elmevo03" }, 20, false, "GBlRo", true, 10, -1);
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enEvent == RogueLikeMode.Room.EventTypes.BlessingShrine)
            {
                // Same gate handling as the buff shrine: an existing room-clear gate helper is
                // opened at once.
                var xOpenGateBagman = _EntityMaster_GetBagmanOfType<OpenGatesAtRoomClear>();
                if (xOpenGateBagman != null)
                {
                    xOpenGateBagman.bOpened = true;
                }

                // This block also draws from the room-seeded Random: the shuffle first, then the
                // blessing pick, which only happens when the chest is unopened.
                var r = new Random(xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed);
                // Unlike the buff shrine, these are absolute room positions, so the layout assumes
                // a fixed room size with the shrine near (321,169).
                var lv2PillarOffsets = new List<Vector2>() { new Vector2(286, 152), new Vector2(356, 152), new Vector2(285, 186), new Vector2(359, 186)  };
                // The shuffle moves only the pillar sprites between the four corners. The
                // colliders below stay at the same four fixed corners, so whichever piece lands
                // there is still blocked.
                lv2PillarOffsets = Utility.RandomizeList(lv2PillarOffsets, r);

                // The sprite-specific last arguments differ slightly from the buff shrine's (for
                // example 8 and 11 instead of 9 and 10) because the pieces sit on absolute
                // coordinates here.
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Eventrooms/Buffshrines/pillarpiece01", lv2PillarOffsets[0], new Vector2(6, 8));
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Eventrooms/Buffshrines/pillarpiece02", lv2PillarOffsets[1], new Vector2(8, 17));
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Eventrooms/Buffshrines/pillarpiece03", lv2PillarOffsets[2], new Vector2(6, 11));
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Eventrooms/Buffshrines/pillarpiece04", lv2PillarOffsets[3], new Vector2(6, 20));

                // A single 69x30 box covers the shrine body between the pillars.
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(287, 153, 69, 30)));//shrinecollision
                // Four 17x7 boxes sit at the corners, in the order top-right, bottom-right,
                // bottom-left, top-left. That order does not follow the shuffled sprite list.
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(348, 148, 17, 7)));//colliders
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(350, 181, 17, 7)));
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(277, 181, 17, 7)));
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(278, 148, 17, 7)));


                // The cast assumes a chest-holder object is a ElmevoStatueChest.
                var shrine = (_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Chestholder, new Vector2(321, 169)) as ElmevoStatueChest);
                // Room position and floor number form the key for this chest. The same key is
                // checked against lv3OpenedChests, so the position and floor must be built the
                // same way wherever chests are recorded.
                shrine.v3FloorAndPosition = new Vector3(Utility.PointToVector2(CAS.CurrentRoom.v2Pos), xGameSessionData.xRogueLikeSession.iCurrentFloor);
                // The flag is set before the opened-state check, so it holds whether or not the
                // chest has already been opened.
                shrine.bGrantLocally = true;
                // A chest recorded as opened in this run is rebuilt in its open state and given no
                // drop.
                if (xGameSessionData.xRogueLikeSession.lv3OpenedChests.Contains(shrine.v3FloorAndPosition))
                {
                    shrine.bHasBeenOpened = true;
                    // Switching the category to General is done together with the open animation
                    // to mark the chest as spent.
                    shrine.enCategory = DynamicEnvironmentCodex.ObjectCategories.General;
                    // IgnoreIfPlaying keeps the open animation from restarting if it is already
                    // running.
                    shrine.xRenderComponent.SwitchAnimation(((ushort)DynamicEnvironmentCodex.AnimationStates._Open), Animation.CancelOptions.IgnoreIfPlaying);
                }
                else
                {
                    // There are five blessing candidates. The heal is removed under the same quest
                    // or curse condition as the buff shrine's S-rank heal, which leaves four.
                    var lv2AvailableDrops = new List<ItemTypes>() { ItemTypes._ArcadiaBlessings_TonsOfGold, ItemTypes._ArcadiaBlessings_ThreeTalents, ItemTypes._ArcadiaBlessings_Level, ItemTypes._ArcadiaBlessings_Heal, ItemTypes._ArcadiaBlessings_GoldSkillPoint };
                    if ((xGlobalData.WorldRelevantData.enActiveQuest == QuestCodex.QuestID._RogueLikeQuest_ElmevoChallenge02 &&
                       !xGameSessionData.xRogueLikeSession.bQuestCompletedDuringRun)
                       || xGlobalData.WorldRelevantData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Curse_NoHealthOrbs))
                    {

                        lv2AvailableDrops.Remove(ItemTypes._ArcadiaBlessings_Heal);
                    }
                    // The draw uses the list's current count. For example, r.Next(4) after removal
                    // can return 0 to 3, so only the non-heal blessings remain reachable.
                    shrine.enMainDrop = lv2AvailableDrops[r.Next(lv2AvailableDrops.Count)];

                    // When the debug flag is set, the seeded pick is overwritten with the heal
                    // blessing so that path can be tested. The random draw above has still been
                    // consumed.
                    if (CAS.IsDebugFlagSet("eventrooms"))
                    {
                        shrine.enMainDrop = ItemTypes._ArcadiaBlessings_Heal;
                    }
                    // A heal blessing offered at full health (HP percentage 1 or more) is swapped
                    // for a health potion, so it is not wasted. This check also applies to the
                    // debug-forced heal.
                    if (shrine.enMainDrop == ItemTypes._ArcadiaBlessings_Heal && xLocalPlayer.xEntity.xBaseStats.HPAsPercentage >= 1f)
                    {
                        shrine.enMainDrop = ItemCodex.ItemTypes._Consumable_HealthPotion;
                    }


                    // The chat is inside the unopened branch, so it plays only while the blessing
                    // is still available.
                    Program.game._RogueLike_TryShowTrunkChat(new List<string>() { "TrunkBubbleTreasureRoom_Elmevo01", "TrunkBubbleTreasureRoom_Elmevo02", "TrunkBubbleTreasureRoom_Elmevo03" }, 20, false, "GTrRo", true, 10, -1);
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enEvent == RogueLikeMode.Room.EventTypes.ShadierMerchant)
            {
                // The merchant room opens an existing room-clear gate right away, like the
                // shrines.
                var xOpenGateBagman = _EntityMaster_GetBagmanOfType<OpenGatesAtRoomClear>();
                if (xOpenGateBagman != null)
                {
                    xOpenGateBagman.bOpened = true;
                }

                // The Bagman returned by the add call is cast back to the merchant type so items
                // can be registered on it below. The second argument is passed through unchanged.
                var MerchantBagman = (ShadierMerchantInRoguelikeBagman)_EntityMaster_AddBagman(new ShadierMerchantInRoguelikeBagman(), 11);

                // Rooms whose bounds start lower than y=130 push the whole merchant layout down by
                // that amount. For example, bounds at Y=160 give 30, which moves the merchant to
                // (320,180) and the item row to (320,225).
                int iHeightDifference = 0;
                if (CAS.CurrentRoom.recBounds.Y > 130)
                {
                    iHeightDifference = CAS.CurrentRoom.recBounds.Y - 130;
                }

                var v2MerchantPos = new Vector2(320, 150 + iHeightDifference);
                Program.game._EntityMaster_AddNPC(NPCTypes.RogueLike_ShadierMerchant, v2MerchantPos);
                // The carpet is drawn at (-18,-13) from the merchant, and the two torches sit 30
                // px to each side. The trailing values (-40 and 0) are passed through to the
                // loader.
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Eventrooms/Shadiermerchant/Carpet_Merchant", v2MerchantPos + new Vector2(-18, -13), Vector2.Zero, -40);
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Eventrooms/Shadiermerchant/Torch", v2MerchantPos + new Vector2(-30, 3), new Vector2(4, 22), 0);
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Eventrooms/Shadiermerchant/Torch", v2MerchantPos + new Vector2(30, 3), new Vector2(4, 22), 0);
                var v2ItemsCenter = new Vector2(320, 195 + iHeightDifference);

                // The stock list starts empty. The loop below fills it with distinct, non-null
                // items.
                List<ItemTypes> items = new List<ItemTypes>();
                // This Random uses CAS.CurrentRoom's seed and serves the stock draws and the price
                // rolls below, so every r.Next call shifts later results.
                var r = new Random(CAS.CurrentRoom.iRandSeed);

                // The stock target is 2 or 3 items. This bounds the list to at most 3, which the
                // position layout below relies on.
                var iAmountOfStockedItems = 2 + r.Next(2);
                var iTriesTotal = 0;
                // Each pass rolls one category and may add one item. A pass that finds nothing, or
                // finds a duplicate, still counts toward the 100-try cap.
                while (items.Count < iAmountOfStockedItems)
                {
                    ItemTypes Item = ItemTypes.Null;

                    // A roll from 0 to 8 picks the category. Its 1-in-3 companion roll (value 1,
                    // or 0 otherwise) extends the upper floor of most treasure ranges by one.
                    int iT = r.Next(9);
                    int iFakeMultiplayerPushUp = 0;
                    if (r.Next(3) == 0) iFakeMultiplayerPushUp = 1;

                    // In debug mode, the first slot is forced to the melee-weapon category. Both
                    // rolls above are still consumed.
                    if (CAS.IsDebugFlagSet("eventrooms") && items.Count == 0)
                    {
                        iT = 1;
                    }

                    // Category 0 is the health potion. It is skipped under the unfinished
                    // challenge quest or the no-health-orbs curse.
                    if (iT == 0)
                    {
                        if (xGlobalData.WorldRelevantData.enActiveQuest == QuestCodex.QuestID._RogueLikeQuest_ElmevoChallenge02 &&
                            !xGameSessionData.xRogueLikeSession.bQuestCompletedDuringRun)
                        {

                            // This continue jumps back before the try counter increments, so
                            // rejected potion rolls do not use up the 100 tries.
                            continue;
                        }
                        if (xGlobalData.WorldRelevantData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Curse_NoHealthOrbs))
                        {
                            //if no health potions...
                            continue;
                        }

                        Item = ItemTypes._Consumable_HealthPotion;
                    }
                    else if (iT == 1)
                    {
                        //Sword with more attack...
                        List<ItemCodex.ItemTypes> items2 = xGameSessionData.xRogueLikeSession.GetNiceTreasuresFromFloors(xGameSessionData.xRogueLikeSession.iCurrentFloor, xGameSessionData.xRogueLikeSession.iCurrentFloor + 2 + (iFakeMultiplayerPushUp));
                        // The loop scans every nice treasure from the current floor to two floors
                        // ahead (three with the push-up) and keeps the last melee weapon whose ATK
                        // change beats its MATK change. The result is the last match in list
                        // order, not a random one.
                        for (int i = 0; i < items2.Count; i++)
                        {
                            WeaponInfo weaponInfo = WeaponCodex.GetWeaponInfo(items2[i]);
                            if (weaponInfo != null && weaponInfo.enWeaponCategory == WeaponInfo.WeaponCategory.Melee && weaponInfo.GetStatChange(EquipmentInfo.StatEnum.ATK) > weaponInfo.GetStatChange(EquipmentInfo.StatEnum.MATK))
                            {
                                Item = items2[i];
                            }
                        }
                        // If no nice treasure qualifies, the same scan runs over normal treasures
                        // for the same floor range.
                        if (Item == ItemTypes.Null)
                        {
                            items2 = xGameSessionData.xRogueLikeSession.GetNormalTreasuresFromFloors(xGameSessionData.xRogueLikeSession.iCurrentFloor, xGameSessionData.xRogueLikeSession.iCurrentFloor + 2 + (iFakeMultiplayerPushUp));
                            for (int i = 0; i < items2.Count; i++)
                            {
                                WeaponInfo weaponInfo = WeaponCodex.GetWeaponInfo(items2[i]);
                                if (weaponInfo != null && weaponInfo.enWeaponCategory == WeaponInfo.WeaponCategory.Melee && weaponInfo.GetStatChange(EquipmentInfo.StatEnum.ATK) > weaponInfo.GetStatChange(EquipmentInfo.StatEnum.MATK))
                                {
                                    Item = items2[i];
                                }
                            }
                        }
                    }
                    else if (iT == 2)
                    {
                        //STAVES?         
                        List<ItemCodex.ItemTypes> items2 = xGameSessionData.xRogueLikeSession.GetNiceTreasuresFromFloors(xGameSessionData.xRogueLikeSession.iCurrentFloor, xGameSessionData.xRogueLikeSession.iCurrentFloor + 2 + (iFakeMultiplayerPushUp));
                        // Category 2 applies the same last-match rule as category 1, but for
                        // two-handed weapons with ATK above MATK.
                        for (int i = 0; i < items2.Count; i++)
                        {
                            WeaponInfo weaponInfo = WeaponCodex.GetWeaponInfo(items2[i]);
                            if (weaponInfo != null && weaponInfo.enWeaponCategory == WeaponInfo.WeaponCategory.TwoHanded && weaponInfo.GetStatChange(EquipmentInfo.StatEnum.ATK) > weaponInfo.GetStatChange(EquipmentInfo.StatEnum.MATK))
                            {
                                Item = items2[i];
                            }
                        }
                        // The normal-treasure fallback applies here too when the nice list has no
                        // qualifying two-handed weapon.
                        if (Item == ItemTypes.Null)
                        {
                            items2 = xGameSessionData.xRogueLikeSession.GetNormalTreasuresFromFloors(xGameSessionData.xRogueLikeSession.iCurrentFloor, xGameSessionData.xRogueLikeSession.iCurrentFloor + 2 + (iFakeMultiplayerPushUp));
                            for (int i = 0; i < items2.Count; i++)
                            {
                                WeaponInfo weaponInfo = WeaponCodex.GetWeaponInfo(items2[i]);
                                if (weaponInfo != null && weaponInfo.enWeaponCategory == WeaponInfo.WeaponCategory.TwoHanded && weaponInfo.GetStatChange(EquipmentInfo.StatEnum.ATK) > weaponInfo.GetStatChange(EquipmentInfo.StatEnum.MATK))
                                {
                                    Item = items2[i];
                                }
                            }
                        }

                    }
                    else if (iT == 3)
                    {
                        //Weapons with crit chance
                        var lv2Treasures = xGameSessionData.xRogueLikeSession.GetNiceTreasuresFromFloors(xGameSessionData.xRogueLikeSession.iCurrentFloor, xGameSessionData.xRogueLikeSession.iCurrentFloor + 3 + (iFakeMultiplayerPushUp));

                        // Category 3 searches one floor further ahead (current to current+3, plus
                        // the push-up) for weapons that have a CRIT stat entry. There is no
                        // fallback list, so Item can stay Null and the pass adds nothing.
                        for (int i = 0; i < lv2Treasures.Count; i++)
                        {
                            var accInfo = WeaponCodex.GetWeaponInfo(lv2Treasures[i]);
                            if (accInfo != null)
                            {
                                // Only the presence of a CRIT key is tested, not its value. The
                                // last matching weapon in the list is kept.
                                if (accInfo.deniStatChanges.ContainsKey(EquipmentInfo.StatEnum.CRIT))
                                {
                                    Item = lv2Treasures[i];
                                }
                            }
                        }
                    }
                    else if (iT == 4)
                    {
                        //Top quality item from 2 floors advance...
                        var lv2Treasures = xGameSessionData.xRogueLikeSession.GetNiceTreasuresFromFloors(xGameSessionData.xRogueLikeSession.iCurrentFloor + 2, xGameSessionData.xRogueLikeSession.iCurrentFloor + 3 + (iFakeMultiplayerPushUp));
                        // Category 4 picks at random among nice treasures from two floors ahead up
                        // to three (four with the push-up). An empty list leaves Item as Null.
                        if (lv2Treasures.Count > 0)
                        {
                            Item = lv2Treasures[r.Next(lv2Treasures.Count)];
                        }
                    }
                    else if (iT == 5)
                    {
                        //Time shift orb
                        if (!(CAS.RogueLikeSession.bUsedTimeShiftCrystalOnThisFloor || CAS.RogueLikeSession.bHasTimeShiftCrystal))
                        {
                            Item = ItemTypes._KeyItem_TimeshiftCrystal;
                        }
                    }
                    else if (iT == 6)
                    {
                        //Item (normal)
                        var lv2Treasures = xGameSessionData.xRogueLikeSession.GetNiceTreasuresFromFloors(xGameSessionData.xRogueLikeSession.iCurrentFloor, xGameSessionData.xRogueLikeSession.iCurrentFloor + 1 + (iFakeMultiplayerPushUp));
                        // Category 6 uses the nearest range, current floor to one ahead (two with
                        // the push-up), and picks at random.
                        if (lv2Treasures.Count > 0)
                        {
                            Item = lv2Treasures[r.Next(lv2Treasures.Count)];
                        }
                    }
                    else if (iT == 7)
                    {
                        //Armor +2
                        var lv2Treasures = xGameSessionData.xRogueLikeSession.GetNiceTreasuresFromFloors(xGameSessionData.xRogueLikeSession.iCurrentFloor + 1, xGameSessionData.xRogueLikeSession.iCurrentFloor + 3 + (iFakeMultiplayerPushUp));
                        // Category 7 keeps the last item with armor info found between one and
                        // three floors ahead (four with the push-up). A weapon-only list yields
                        // nothing.
                        for (int i = 0; i < lv2Treasures.Count; i++)
                        {
                            var armorInfo = EquipmentCodex.GetArmorInfo(lv2Treasures[i]);
                            if (armorInfo != null)
                            {
                                Item = lv2Treasures[i];
                            }
                        }
                    }
                    else if (iT == 8)
                    {
                        //Top quality item from 3 floors advance...
                        var lv2Treasures = xGameSessionData.xRogueLikeSession.GetNiceTreasuresFromFloors(xGameSessionData.xRogueLikeSession.iCurrentFloor + 3, xGameSessionData.xRogueLikeSession.iCurrentFloor + 4 + (iFakeMultiplayerPushUp));
                        // Category 8 reaches furthest, three to four floors ahead (five with the
                        // push-up), with a random pick.
                        if (lv2Treasures.Count > 0)
                        {
                            Item = lv2Treasures[r.Next(lv2Treasures.Count)];
                        }
                    }

                    // Duplicates and empty results are dropped here. This is why a pass can end
                    // without progress.
                    if (!items.Contains(Item) && Item != ItemTypes.Null)
                    {
                        items.Add(Item);
                    }

                    iTriesTotal++;
                    // After 100 passes the loop stops even if the target was not reached, so a
                    // room with thin treasure pools may stock only one or two items.
                    if (iTriesTotal >= 100)
                    {
                        break;
                    }
                }

                // If the loop found nothing, a health potion is stocked as the fallback, so the
                // shop always has at least one item. This fallback ignores the quest and curse
                // rules applied in category 0.
                if (items.Count == 0)
                {
                    items.Add(ItemTypes._Consumable_HealthPotion);
                }

                var itemPositions = new List<Vector2>();
                // Items are spaced 30 px apart and centred on v2ItemsCenter. Two items sit at -15
                // and +15, three at -30, 0 and +30. There are exactly as many positions as items,
                // because the count is between 1 and 3.
                if (items.Count == 1)
                {
                    itemPositions.Add(v2ItemsCenter);
                }
                else if (items.Count == 2)
                {
                    itemPositions.Add(v2ItemsCenter + new Vector2(-15, 0));
                    itemPositions.Add(v2ItemsCenter + new Vector2(15, 0));
                }
                else if (items.Count == 3)
                {
                    itemPositions.Add(v2ItemsCenter + new Vector2(-30, 0));
                    itemPositions.Add(v2ItemsCenter + new Vector2(0, 0));
                    itemPositions.Add(v2ItemsCenter + new Vector2(30, 0));
                }

                for (int i = 0; i < items.Count; ++i)
                {
                    var v2ItemPos = itemPositions[i];
                    // Purchases are remembered by slot: "shm1" for the first slot, "shm2" for the
                    // second and so on. The flag therefore follows the slot index, not the item
                    // type.
                    var bAlreadyBought = xGameSessionData.hsActiveStringFlags.Contains("shm" + (i + 1));

                    var te = ItemCodex.GetItemDescription(items[i]);

                    // The item's associated floor is looked up with the bounds 1 and 12 and drives
                    // the base price.
                    var iFloorOfTreasure = xGameSessionData.xRogueLikeSession.GetAssociatedFloorOfItem(items[i], 1, 12);

                    // The base price is 2 + 5×floor plus a roll below 6+floor. For example, floor
                    // 4 gives 22 plus 0 to 9, so 22 to 31.
                    var iBasePrice = 2 + (iFloorOfTreasure * 5) + r.Next(6 + iFloorOfTreasure);

                    // Early floors are discounted and late floors marked up, with integer
                    // truncation. Floor 2 gives 12 to 19, scaled by 0.75 to 9 to 14. Floor 6 gives
                    // 32 to 43, scaled by 1.25 to 40 to 53.
                    if (iFloorOfTreasure < 3) iBasePrice = (int)(iBasePrice * 0.75f);
                    else if (iFloorOfTreasure > 5) iBasePrice = (int)(iBasePrice * 1.25f);

                    // A non-zero override value in the item description replaces the computed
                    // price. The random roll above has already been consumed, so the later draws
                    // are unaffected.
                    if (te.iOverrideBloodValue != 0)
                    {
                        iBasePrice = te.iOverrideBloodValue;
                    }
                    // Potions are priced from the run's current floor instead: 3×floor plus a roll
                    // below 4+floor. On floor 3 that gives 9 to 15.
                    if (te.enType == ItemTypes._Consumable_HealthPotion)
                    {
                        iBasePrice = (xGameSessionData.xRogueLikeSession.iCurrentFloor * 3) + r.Next(4 + xGameSessionData.xRogueLikeSession.iCurrentFloor);
                    }
                    if (te.enType == ItemTypes._KeyItem_TimeshiftCrystal)
                    {
                        // The crystal costs 5×floor + 3 plus a roll below 3+floor. On floor 3 that
                        // gives 18 to 23. This check runs last, so it wins over any override
                        // value.
                        iBasePrice = (xGameSessionData.xRogueLikeSession.iCurrentFloor * 5) + 3 + r.Next(3 + xGameSessionData.xRogueLikeSession.iCurrentFloor);
                    }

                    // The item is registered with its price, its bought state and its slot
                    // position, so an already-bought slot can be shown as such.
                    MerchantBagman.AddItem(items[i], iBasePrice, bAlreadyBought, v2ItemPos);
                    var v2MerchantItemPos = itemPositions[i];
                    // Each slot gets its own carpet sprite, Carpet01 to Carpet03, drawn 12 px left
                    // and 11 px up from the item.
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Eventrooms/Shadiermerchant/Carpet0" + (i + 1), v2MerchantItemPos + new Vector2(-12, -11), Vector2.Zero, -40);
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enEvent == RogueLikeMode.Room.EventTypes.FindCandy)
            {
                // The candy witch stands 20 px above the screen centre, at (320,160).
                var v2Pos = new Vector2(640f, 360f) / 2f + new Vector2(0f, -20f);
                var xRas = _EntityMaster_AddNPC(NPCTypes.Halloween_CandyWitch, v2Pos);
                xRas.xRenderComponent.SwitchAnimation((ushort)AnimationStates._HalloweenCandyWitch_Idle);
                // The pumpkin effect is placed from the NPC's actual transform position, 16 px
                // left and 2 px up, so it follows wherever the NPC ended up.
                _EffectMaster_AddEffect(new SortedAnimated(xRas.xTransform.v2Pos + new Vector2(-16, -2), SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_CandyFamiliarPumpkin));
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enEvent == RogueLikeMode.Room.EventTypes.Astrid_RedApple)
            {
                // The city witch is placed at the same raised centre point as the candy witch.
                var v2Pos = new Vector2(640f, 360f) / 2f + new Vector2(0f, -20f);
                var xRas = _EntityMaster_AddNPC(NPCTypes.Evergrind_CityWitch, v2Pos);
                // Raising the virtual height by 18 lifts her rendering, apparently so she appears
                // to stand on the stall sprite loaded next.
                xRas.xRenderComponent.fVirtualHeight += 18f;
                xRas.xRenderComponent.SwitchAnimation((ushort)AnimationStates._CityWitch_Idle);
                // The market stall is drawn 17 px below the witch, with (34,62) passed as its last
                // argument.
                _LoadObject_LoadArbitraryStatic("Sprites/Environment/Evergrind City/market_hag", v2Pos + new Vector2(0, 17), new Vector2(34, 62));
                // A 60x20 box starting 30 px left of the witch and at her y blocks the stall area.
                xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle((int)xRas.xTransform.v2Pos.X - 30, (int)xRas.xTransform.v2Pos.Y, 60, 20)));
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enEvent == RogueLikeMode.Room.EventTypes.Chix)
            {
                // The pet master stands at the exact screen centre, (320,180), with its idle
                // animation.
                var v2Pos = new Vector2(640f, 360f) / 2f;
                var xRas = _EntityMaster_AddNPC(NPCTypes.MtBloom_CavelingPetMaster, v2Pos);
                xRas.xRenderComponent.SwitchAnimation((ushort)AnimationStates._Idle);
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enEvent == RogueLikeMode.Room.EventTypes.SaveNPC_Tannie)
            {
                // A fresh enemy-clear gate helper is created and immediately opened, so the room's
                // gates start open.
                OpenGatesAtEnemyClear openGateBagman = new OpenGatesAtEnemyClear();
                _EntityMaster_AddBagman(openGateBagman);
                openGateBagman.bOpened = true;
                // Completion here is taken from the global saved-NPC flag, not from the room's
                // stored state. Once the NPC has been rescued, the room counts as finished on
                // every visit.
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_NPCSaved_Tannie_TM))
                {
                    CAS.CurrentRoom.bCompleted = true;
                }
                else { CAS.CurrentRoom.bCompleted = false; }

                if (!CAS.CurrentRoom.bCompleted)
                {
                    // The captive NPC cannot be interacted with during the rescue.
                    NPC xNpc = Program.game._EntityMaster_AddNPC(1000, NPCCodex.NPCTypes.TaiMing_Tannie, new Vector2(320, 110));
                    xNpc.bIsInteractable = false;
                    ((xNpc.xRenderComponent) as NPCRenderComponent).bRenderQuestMarkInPlayfield = false;
                    var xRC = new NPCQuestMarkGUIRenderComponent((xNpc.xRenderComponent) as NPCRenderComponent);
                    Program.game.xRenderMaster.RegisterAboveSorted(xRC);

                    bool _Play_Chiptune = true;
                    var iLength = 220;
                    // The intro bubble is anchored at the NPC and shows the room-specific dialogue
                    // key. The 120 and 220 values are passed through to the bubble.
                    Watchers.ArbitraryChatBubble xDialog = (ArbitraryChatBubble)_EntityMaster_AddWatcher(new ArbitraryChatBubble(xNpc.xTransform.v2Pos, "ArcadeMotePrisonerRoomEnter_Tannie", true, 120, iLength, false, _Play_Chiptune, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);

                    // The captive Bagman links the NPC to the gate helper and uses a small
                    // stone-block effect placed at (2,10) from the NPC.
                    var xBloom = new CapturedNPCInRoguelikeBagman(xNpc, openGateBagman, xNpc.xTransform.v2Pos + new Vector2(2, 10), null, null, SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall);

                    // Each enemy is placed at a fixed position, and the boolean argument differs
                    // per enemy.
                    xBloom.AddEnemyToEncounter(EnemyCodex.EnemyTypes.RedSlime, new Vector2(155, 140), true);
                    // More than two players swaps the single centre Rabbi for a Rabbi and a second
                    // Red Slime on the flanks. That makes four enemies instead of three.
                    if (CAS.RogueLikeSession.iPlayersInRun > 2)
                    {
                        xBloom.AddEnemyToEncounter(EnemyCodex.EnemyTypes.Rabbi, new Vector2(165, 270), true);
                        xBloom.AddEnemyToEncounter(EnemyCodex.EnemyTypes.RedSlime, new Vector2(470, 270), true);
                    }
                    else
                    {
                        xBloom.AddEnemyToEncounter(EnemyCodex.EnemyTypes.Rabbi, new Vector2(290, 290), true);
                    }
                    xBloom.AddEnemyToEncounter(EnemyCodex.EnemyTypes.Bee, new Vector2(480, 112), true);
                    // The captive Bagman is registered only after all its enemies have been added.
                    _EntityMaster_AddBagman(xBloom, 3);
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enEvent == RogueLikeMode.Room.EventTypes.SaveNPC_Pott)
            {
                // Same pattern as the Tannie room: the gates open at once and completion follows
                // the Pott saved flag.
                OpenGatesAtEnemyClear openGateBagman = new OpenGatesAtEnemyClear();
                _EntityMaster_AddBagman(openGateBagman);
                openGateBagman.bOpened = true;
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_NPCSaved_Pott_TM))
                {
                    CAS.CurrentRoom.bCompleted = true;
                }
                else { CAS.CurrentRoom.bCompleted = false; }

                if (!CAS.CurrentRoom.bCompleted)
                {
                    NPC xNpc = Program.game._EntityMaster_AddNPC(1000, NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott, new Vector2(320, 150));
                    xNpc.bIsInteractable = false;
                    // Pott switches to his rat-steering idle animation instead of the default one.
                    xNpc.xRenderComponent.SwitchAnimation((ushort)AnimationStates._PottSteeringRat_Idle);
                    ((xNpc.xRenderComponent) as NPCRenderComponent).bRenderQuestMarkInPlayfield = false;
                    var xRC = new NPCQuestMarkGUIRenderComponent((xNpc.xRenderComponent) as NPCRenderComponent);
                    Program.game.xRenderMaster.RegisterAboveSorted(xRC);

                    bool _Play_Chiptune = true;
                    var iLength = 220;
                    Watchers.ArbitraryChatBubble xDialog = (ArbitraryChatBubble)_EntityMaster_AddWatcher(new ArbitraryChatBubble(xNpc.xTransform.v2Pos, "ArcadeMotePrisonerRoomEnter_Pott", true, 120, iLength, false, _Play_Chiptune, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);

                    var xBloom = new CapturedNPCInRoguelikeBagman(xNpc, openGateBagman, xNpc.xTransform.v2Pos + new Vector2(2, 10), null, null, SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall);

                    // Pott's encounter is fixed at two enemies whatever the player count, with the
                    // boolean set differently for the boar and the rabbit.
                    xBloom.AddEnemyToEncounter(EnemyCodex.EnemyTypes.Boar, new Vector2(155, 112), true);
                    xBloom.AddEnemyToEncounter(EnemyCodex.EnemyTypes.RabbyWhite, new Vector2(480, 112), false);
                    _EntityMaster_AddBagman(xBloom, 3);
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enEvent == RogueLikeMode.Room.EventTypes.SaveNPC_LittleJ)
            {
                // Same pattern again, keyed on the Little Juny saved flag.
                OpenGatesAtEnemyClear openGateBagman = new OpenGatesAtEnemyClear();
                _EntityMaster_AddBagman(openGateBagman);
                openGateBagman.bOpened = true;
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_NPCSaved_LittleJuny))
                {
                    CAS.CurrentRoom.bCompleted = true;
                }
                else { CAS.CurrentRoom.bCompleted = false; }

                if (!CAS.CurrentRoom.bCompleted)
                {
                    // Every position in this room is shifted down by 20 px through v2AddY. The NPC
                    // ends up at (320,140).
                    var iAddY = 20;
                    var v2AddY = new Vector2(0, iAddY);


                    NPC xNpc = Program.game._EntityMaster_AddNPC(1000, NPCCodex.NPCTypes.Fields_LittleJohn, new Vector2(320, 120) + v2AddY);
                    xNpc.bIsInteractable = false;
                    xNpc.xRenderComponent.SwitchAnimation((ushort)AnimationStates._LittleJohnHeal_Idle);
                    ((xNpc.xRenderComponent) as NPCRenderComponent).bRenderQuestMarkInPlayfield = false;
                    var xRC = new NPCQuestMarkGUIRenderComponent((xNpc.xRenderComponent) as NPCRenderComponent);
                    Program.game.xRenderMaster.RegisterAboveSorted(xRC);

                    bool _Play_Chiptune = true;
                    var iLength = 220;
                    Watchers.ArbitraryChatBubble xDialog = (ArbitraryChatBubble)_EntityMaster_AddWatcher(new ArbitraryChatBubble(xNpc.xTransform.v2Pos, "ArcadeMotePrisonerRoomEnter_LittleJ", true, 120, iLength, false, _Play_Chiptune, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);

                    var xBloom = new CapturedNPCInRoguelikeBagman(xNpc, openGateBagman, xNpc.xTransform.v2Pos + new Vector2(2, 10), null, null, SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall);

                    // The two Blomma sit at y 207 after the shift. The Bee and the Green Slime sit
                    // at y 125.
                    xBloom.AddEnemyToEncounter(EnemyCodex.EnemyTypes.Blomma, new Vector2(263, 187) + v2AddY, false);
                    xBloom.AddEnemyToEncounter(EnemyCodex.EnemyTypes.Blomma, new Vector2(394, 187) + v2AddY, false);
                    xBloom.AddEnemyToEncounter(EnemyCodex.EnemyTypes.Bee, new Vector2(417, 105) + v2AddY, true);
                    xBloom.AddEnemyToEncounter(EnemyCodex.EnemyTypes.GreenSlime, new Vector2(219, 105) + v2AddY, true);
                    _EntityMaster_AddBagman(xBloom, 3);
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enEvent == RogueLikeMode.Room.EventTypes.SaveNPC_Winato)
            {
                // Same gate-and-flag pattern, keyed on the Winato saved flag.
                OpenGatesAtEnemyClear xOpenGates = new OpenGatesAtEnemyClear();
                _EntityMaster_AddBagman(xOpenGates);
                xOpenGates.bOpened = true;
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_NPCSaved_Winato))
                {
                    CAS.CurrentRoom.bCompleted = true;
                }
                else { CAS.CurrentRoom.bCompleted = false; }

                if (!CAS.CurrentRoom.bCompleted)
                {
                    NPC xNPC = Program.game._EntityMaster_AddNPC(1000, NPCCodex.NPCTypes.Fae_Winato, new Vector2(336, 180));
                    xNPC.bIsInteractable = false;
                    xNPC.xRenderComponent.SwitchAnimation((ushort)AnimationStates._Winato_Idle);
                    ((xNPC.xRenderComponent) as NPCRenderComponent).bRenderQuestMarkInPlayfield = false;
                    var xRC = new NPCQuestMarkGUIRenderComponent((xNPC.xRenderComponent) as NPCRenderComponent);
                    Program.game.xRenderMaster.RegisterAboveSorted(xRC);

                    bool _Play_Chiptune = true;
                    var iLength = 220;
                    Watchers.ArbitraryChatBubble xDialog = (ArbitraryChatBubble)_EntityMaster_AddWatcher(new ArbitraryChatBubble(xNPC.xTransform.v2Pos, "ArcadeMotePrisonerRoomEnter_Winato", true, 120, iLength, false, _Play_Chiptune, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);

                    var xBloom = new CapturedNPCInRoguelikeBagman(xNPC, xOpenGates, xNPC.xTransform.v2Pos + new Vector2(2, 10), null, null, SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall);

                    // The base encounter is one BrawlerBot and two Rift Crystals.
                    xBloom.AddEnemyToEncounter(EnemyCodex.EnemyTypes.BrawlerBot, new Vector2(318, 290), true);
                    xBloom.AddEnemyToEncounter(EnemyCodex.EnemyTypes.RiftCrystal, new Vector2(188, 287), false);
                    xBloom.AddEnemyToEncounter(EnemyCodex.EnemyTypes.RiftCrystal, new Vector2(432, 287), false);

                    // Each extra player past two adds a Rift Crystal. Two players face three
                    // enemies, three players four, and four players five.
                    if (CAS.RogueLikeSession.iPlayersInRun > 2) { xBloom.AddEnemyToEncounter(EnemyCodex.EnemyTypes.RiftCrystal, new Vector2(252, 290), false); }
                    if (CAS.RogueLikeSession.iPlayersInRun > 3) { xBloom.AddEnemyToEncounter(EnemyCodex.EnemyTypes.RiftCrystal, new Vector2(370, 290), false); }


                    // Both effect flags are set before the Bagman is registered.
                    xBloom.bFadeEffect = true;
                    xBloom.bFrontEffectOnly = true;
                    _EntityMaster_AddBagman(xBloom, 3);
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enEvent == RogueLikeMode.Room.EventTypes.SaveNPC_Mesido)
            {
                // Unlike the other rescue rooms, this gate helper is not opened first. It carries
                // the Mesido saved flag to trigger on completion and a par time of 3000.
                var xMesidoOpenGates = new OpenGatesAtEnemyClear();
                _EntityMaster_AddBagman(xMesidoOpenGates);
                xMesidoOpenGates.enRunTriggerOnCompletion = FlagID._Roguelike_NPCSaved_Mesido;
                xMesidoOpenGates.iParTime = 3000;

                // Mesido is spawned in every case but starts fully transparent (alpha 0). The
                // named-entity entry lets other code find him by his NPC type.
                NPC xNPC = Program.game._EntityMaster_AddNPC(1000, NPCCodex.NPCTypes.Fae_Mesido, new Vector2(91, 158));
                xNPC.bIsInteractable = false;
                xNPC.xRenderComponent.SwitchAnimation((ushort)AnimationStates._MesidoChild_Idle);
                xNPC.xRenderComponent.fAlpha = 0.0f;
                xLevelMaster.denxNamedEntities[NPCTypes.Fae_Mesido] = xNPC;

                IEffect xEffect = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(71, 133), SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_MesidoHiding));
                // The hiding-spot effect is stored under the GuestOrSign01 key, so later code can
                // reach the shrine effect by that key.
                xLevelMaster.denxNamedEntities[NPCTypes.GuestOrSign01] = xEffect;

                // As in the other rescue rooms, the global saved flag decides completion,
                // overriding the room's stored state.
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_NPCSaved_Mesido))
                {
                    CAS.CurrentRoom.bCompleted = true;
                }
                else { CAS.CurrentRoom.bCompleted = false; }


                // A finished room opens the gates, shows the shrine as opened and makes Mesido
                // interactable. He stays transparent here.
                if (CAS.CurrentRoom.bCompleted)
                {
                    xMesidoOpenGates.bOpened = true;
                    ((AnimatedRenderComponent)xEffect.xRenderComponent).SwitchAnimation((ushort)AnimationStates._MesidoShrineAKG_Off_Opened);
                    xNPC.bIsInteractable = true;
                }

                // An unfinished room shows the closed shrine and spawns six season enemies, a
                // knight and a mage for each of three seasons, all with gold enabled.
                if (!CAS.CurrentRoom.bCompleted)
                {
                    ((AnimatedRenderComponent)xEffect.xRenderComponent).SwitchAnimation((ushort)AnimationStates._MesidoShrineAKG_Off_Closed);
                    bool _gold = true;
                    Enemy xEnemy = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonKnight_Autumn, new Vector2(130, 204), 1, 0, _gold);
                    // Each enemy is attached to the gate helper, so clearing all six is what lets
                    // that helper complete.
                    xMesidoOpenGates.AttachEnemy(xEnemy);
                    _gold = true;
                    xEnemy = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonKnight_Summer, new Vector2(181, 201), 1, 0, _gold);
                    xMesidoOpenGates.AttachEnemy(xEnemy);
                    _gold = true;
                    xEnemy = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonKnight_Winter, new Vector2(151, 238), 1, 0, _gold);
                    xMesidoOpenGates.AttachEnemy(xEnemy);

                    _gold = true;
                    xEnemy = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonMage_Autumn, new Vector2(291, 178), 1, 0, _gold);
                    xMesidoOpenGates.AttachEnemy(xEnemy);
                    _gold = true;
                    xEnemy = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonMage_Summer, new Vector2(257, 235), 1, 0, _gold);
                    xMesidoOpenGates.AttachEnemy(xEnemy);
                    _gold = true;
                    xEnemy = _EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.SeasonMage_Winter, new Vector2(188, 283), 1, 0, _gold);
                    xMesidoOpenGates.AttachEnemy(xEnemy);

                    // Zoning is disabled so the players cannot leave until the encounter is
                    // resolved.
                    xLevelMaster.xZoningHelper.bDisallowZoning = true;
                    // The room seed modulo 3 picks the blockade variant. For example, a seed of 7
                    // gives 1. The gate helper is passed along with it.
                    _RogueLike_SeasonChangeSpearBlockades((xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 3), xMesidoOpenGates);
                }
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentRoom.enEvent == RogueLikeMode.Room.EventTypes.FindBiline)
            {
                // The room-clear gate is opened first, whichever path follows.
                var xOpenGateBagman = _EntityMaster_GetBagmanOfType<OpenGatesAtRoomClear>();
                if (xOpenGateBagman != null)
                {
                    xOpenGateBagman.bOpened = true;
                }

                // The Biline scene runs only in an unfinished room during a run whose quest is not
                // already completed.
                if (!CAS.CurrentRoom.bCompleted && !CAS.RogueLikeSession.bQuestCompletedDuringRun)
                {
                    if (!CAS.RogueLikeSession.bVavaniHasFled)
                    {
                        // Zoning is locked while the scene plays. Biline spawns at the top edge
                        // (320,0), invisible, with all colliders off and no interaction, and is
                        // registered by name for the watcher.
                        xLevelMaster.xZoningHelper.bDisallowZoning = true;
                        NPC xBiline = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Biline, new Vector2(320, 0));
                        xBiline.xRenderComponent.fAlpha = 0.0f;
                        xBiline.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                        xBiline.bIsInteractable = false;
                        xLevelMaster.denxNamedEntities[NPCTypes.Fae_Biline] = xBiline;

                        // The room is marked completed as soon as the scene starts, so a later
                        // visit does not replay it.
                        CAS.CurrentRoom.bCompleted = true;
                        // This lookup assumes Vavani was already registered under his NPC type
                        // when the level loaded. The direct dictionary index and cast need that
                        // entry to exist.
                        NPC xVavani = (NPC)xLevelMaster.denxNamedEntities[NPCTypes.Fae_Autumn_FrozenGuy_Vavani];
                        // Vavani's behaviour is swapped to a static one before the watcher takes
                        // over both NPCs.
                        xVavani.xBehaviour = new StaticBehaviour();

                        _EntityMaster_AddWatcher(new VavaniAndBilineWatcher(xVavani, xBiline), true);
                    }
                    else
                    {
                        // If Vavani has already fled, only a trunk chat plays, and the room stays
                        // unfinished.
                        Program.game._RogueLike_TryShowTrunkChat(new List<string>() { "TrunkBubbleNeedVavani01" }, 1, true, "T)nV", true, 30, -1);
                    }
                }
            }
        }
    }
}

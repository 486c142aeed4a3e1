/*
 * Builds the Arcadia hub zone when the loader reaches RogueLike_NewArcadia. It reads persistent
 * world flags, completed quests, session state and the local player's data, and from them decides
 * which NPCs, buildings, signs, decorations, colliders, triggers and bagmen to create. Most
 * building sections follow one pattern: when an improvement flag is set, they load the built
 * sprite file, collider file, statics and resident NPCs; otherwise they load the unbuilt pieces
 * and a flag sign where players can start that building. Every collider file feeds one shared
 * list, which is registered with the collision master after the interior furniture. The
 * ArcadiaBagman found or created at the start is the hub that later code uses: it receives the
 * return-state flags and references to the clock, farm gate, clock view and night torches. When a
 * building is in progress, the last block replaces any cutscene chosen earlier with that
 * building's cutscene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Does nothing for any zone other than RogueLike_NewArcadia. bStaticOnly is passed to
        /// every _LevelLoading_LoadElmevoSpriteFile call and also blocks the tutorial-spiel chain.
        /// The rest of the setup runs whatever its value: NPCs, triggers, colliders, bagmen and the
        /// flag and inventory changes.
        /// </summary>
        public void _LevelLoading_DoStuff_Arcadia(Level.ZoneEnum enLevel, bool bStaticOnly)
        {
            if (enLevel == Level.ZoneEnum.RogueLike_NewArcadia)
            {
                // Reuses the bagman the entity master already holds, if there is one, and
                // otherwise adds a new one under id 1. Either way, all later lines write to this
                // one instance: its return flags, clock, farm gate, torch list and clock view all
                // come from this load.
                Bagmen.ArcadiaBagman xArcadiaBagman = _EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>() ?? (Bagmen.ArcadiaBagman)_EntityMaster_AddBagman(new Bagmen.ArcadiaBagman(), 1);
                // Arcadia loaded while a run is on (the respawn after a death, a skipped quest) is
                // the return from that run, which the bagman ends on its first update; a death
                // through the menu's End Run is a return via End Run.
                xArcadiaBagman.bReturnFromRun = xGameSessionData.xRogueLikeSession.bInRun;
                xArcadiaBagman.bReturnedViaEndRun = xGameSessionData.xRogueLikeSession.bDiedThroughMenu;
                // Arcadia loaded during an arena practice is the return from it (its exits, its
                // game over), which the bagman also ends on its first update.
                xArcadiaBagman.bReturnedFromArenaThing = xGameSessionData.xRogueLikeSession.bInArenaPractice;
                // Entry point 2 is the one _RogueLike_ExitReplay leads to: the return from a replay.
                xArcadiaBagman.bReturnFromReplay = xLevelMaster.xZoningHelper.iEntryPoint == 2;

                // The gate out of town: once every player stands in it, its flag starts the run
                // (_Trigger_HandleTriggerEvent). No file here pins its place; it is put at the
                // south end of the road down from the square, 330 pixels below the arrival point.
                GroundFlagTrigger xRunGate = new GroundFlagTrigger(FlagCodex.FlagID._Roguelike_StartRunFromArcadia, new BoxCollider(new Rectangle(931, 556, 60, 12)));
                xRunGate.bCheckVsPlayers = true;
                xRunGate.bGatherFriends = true;
                xLevelMaster.lxSceneTriggers.Add(xRunGate);

                // A second bagman, id 50, apart from the Arcadia one. bInHousing is written on the
                // instance right after it has been added.
                Bagmen.SeasonChangeBagman xSeasonChangeBagman = new Bagmen.SeasonChangeBagman();
                _EntityMaster_AddBagman(xSeasonChangeBagman, 50);
                xSeasonChangeBagman.bInHousing = true;

                // The seed is the first entry of the run's floor-seed list, or 10 when the list is
                // empty. For example, liFloorSeeds starting with 482 gives iSeed 482. The candy
                // pumpkin, the photographer spot and the birds then come out the same on every
                // Arcadia load until that list changes.
                int iSeed;
                if (xGameSessionData.xRogueLikeSession.liFloorSeeds.Count > 0)
                    iSeed = xGameSessionData.xRogueLikeSession.liFloorSeeds[0];
                else
                    iSeed = 10;
                // Draws from this generator come in a fixed order: the candy spot (Next(4)), the
                // candy animation (Next(3)), then the photographer spot. The candy draws only
                // happen when the candy witch flag is set, so that flag changes which value the
                // photographer pick receives. Any new draw added before these shifts every later
                // result for a given seed.
                Random xRandomArcadiaContent = new Random(iSeed);


                // Picks the music tier. Step 1 plays while fewer than 5 buildings exist, or while
                // none of the three expansions (bottom trees, right trees, bridge) is done. Step 2
                // covers 5 to 16 buildings, and step 3 starts at 17. Examples: 20 buildings with
                // no expansion still play step 1; 10 buildings with the bridge play step 2; 17
                // buildings with the right trees cleared play step 3.
                if (xArcadiaBagman.GetTotalBuildings() < 5
                    || (!CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_BottomTreesCleared)
                    && !CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_RightTreesCleared)
                    && !CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_BridgeBuilt)))
                {
                    // Only queued here. The song is chosen from the building count and flags as
                    // they stand before anything below changes them.
                    xSoundSystem.QueueSong("ArcadiaStep1");
                }
                else if (xArcadiaBagman.GetTotalBuildings() < 17)
                {
                    xSoundSystem.QueueSong("ArcadiaStep2");
                }
                else
                {
                    xSoundSystem.QueueSong("ArcadiaStep3");
                }
                // CAS.Flags is rebuilt as a copy of the world-relevant flag set, so flags left
                // from the previous zone are dropped. Flags added to the world set after this
                // point (catalysts, spiels, potions) are not copied in here. The time-of-day flag
                // copied now is why the end of the method removes that flag from both sets.
                CAS.Flags.Clear();
                foreach (var v2 in xGlobalData.WorldRelevantData.henActiveFlags)
                    CAS.Flags.Add(v2);

                // Both key items are granted through the session flag set on every Arcadia load,
                // whatever the progress state.
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._KeyItem_FloaterSidecar);
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._KeyItem_ZoneMap);

                // The roof-visit flag is set from two conditions together: the stash spiel has
                // been heard and the matching score reward is owned. The Fields section further
                // down tests a flag of the same id before it spawns the NPC. The reward alone,
                // without the spiel flag, sets nothing here.
                if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_BurnStashSpiel) && CAS.WorldRogueLikeData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_NPC_RobinHood))
                    CAS.WorldRogueLikeData.henActiveFlags.Add(FlagCodex.FlagID._RogueLike_Roof_VisitedRobinHood);

                //papaguard NPC
                if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_BurnStashSpiel) && CAS.WorldRogueLikeData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_NPC_PapaGuard))
                    CAS.WorldRogueLikeData.henActiveFlags.Add(FlagCodex.FlagID._RogueLike_Roof_VisitedPapaGuard);

                // Marked as seen up front. The method queues HUD presentations only for NPCs
                // missing from henNPCSeen, and these two are spawned with no presentation check at
                // all.
                xGlobalData.WorldRelevantData.henNPCSeen.Add(NPCCodex.NPCTypes.Halloween_Bishop);
                xGlobalData.WorldRelevantData.henNPCSeen.Add(NPCCodex.NPCTypes.Evergrind_Carpenter);

                #region Adventure / Exploration

                // Stored under its own type in denxNamedEntities so other code can find it by NPC
                // type. Most NPCs below follow this spawn-then-store pattern.
                NPC xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Halloween_Bishop, new Vector2(1049, 211));
                xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Halloween_Bishop] = xNewNPC;


                //first visit to arcadia
                if (!xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_EnteredArcadiaFirstTime))
                {
                    // The first-visit trunk stands at (960,211) in animation 1. That is 34 pixels
                    // left of (994,211), where both later intro branches put it.
                    xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.RogueLike_Trunk, new Vector2(960, 211));
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.RogueLike_Trunk] = xNewNPC;

                    // The animation is switched on the returned NPC after it is stored, so the
                    // stored entry and this line refer to the same instance.
                    xNewNPC.xRenderComponent.SwitchAnimation(1);

                    // The gold prompt is offered only when there is accumulated score and the
                    // prompt flag is not yet set. With a score of 0, the flag is set at once and
                    // no later first visit offers the prompt. The score is read here, before it is
                    // zeroed a few lines down, so the two steps must stay in this order.
                    if (xGlobalData.xLocalRoguelikeData.iAccumulatedScore > 0 && !CAS.LocalRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_Roof_VisitedTrunk_GoldPrompt))
                    {
                        //This flag will persist for a couple runs. We'll see what makes sense.
                        xGameSessionData.hsActiveStringFlags.Add("showgoldprompt");
                    }
                    else
                        CAS.LocalRogueLikeData.henActiveFlags.Add(FlagCodex.FlagID._RogueLike_Roof_VisitedTrunk_GoldPrompt);

                    // Sets the cutscene for this load. A later assignment in the method can
                    // replace it: the catalyst branch can run on the same load, and so can the
                    // building-built block at the end.
                    xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_NewFirstArcadiaCutscene);

                    // Together, the two score resets and the quest-log clear start the first visit
                    // with no score, no active quests and no active roguelike quest.
                    xGlobalData.WorldRelevantData.iAccumulatedScore = 0;
                    xGlobalData.xLocalRoguelikeData.iAccumulatedScore = 0; //they're never connected to a server in this state
                    // Only the local player's quest log is cleared. Other players' logs are not
                    // touched here.
                    xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Clear();
                    CAS.WorldRogueLikeData.enActiveQuest = Quests.QuestCodex.QuestID.None;
                }


                // Becomes true only in the final-intro branch when the players have not just
                // returned from a run. When true, the overgrown sprite file replaces the carpenter
                // layout, four fence pieces are skipped, and most unbuilt-building signs are left
                // out.
                bool bOvergrown = false;

                //step 2 arcadia intro
                if ((xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_TrunkEnteredButHasntDoneCatalysts) && !xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_TrunkGotCatalyst))
                    || (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_TrunkEnteredButHasntDoneCatalysts2) && !xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_TrunkGotCatalyst2))
                    || (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_TrunkEnteredButHasntDoneCatalysts3) && !xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_TrunkGotCatalyst3)))
                {
                    // Reached when any of the three catalyst stages has been entered but its
                    // catalyst not yet received. The trunk waits at (994,211) in animation 3, and
                    // the return cutscene is set for this load.
                    xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.RogueLike_Trunk, new Vector2(994, 211));
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.RogueLike_Trunk] = xNewNPC;

                    // Animation 3 belongs to the catalyst hand-over. The first-return branch below
                    // uses 9 and the first visit uses 1.
                    xNewNPC.xRenderComponent.SwitchAnimation(3);

                    xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_GetCatalyst_OnArcadiaReturn);

                    //gift opened, this doesnt need to be saved to the run session or whatever
                    if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_TrunkEnteredButHasntDoneCatalysts))
                    {
                        // Each stage whose Entered flag is set gets its Got flag in both the world
                        // data and the local roguelike data. Only the Entered flags are tested, so
                        // a stage received on an earlier load is written again. Example: Entered1,
                        // Got1 and Entered2 set, Got2 missing: the branch runs because of stage 2,
                        // and both Got1 and Got2 are written.
                        xGlobalData.WorldRelevantData.henActiveFlags.Add(FlagCodex.FlagID._RogueLike_TrunkGotCatalyst);
                        xGlobalData.xLocalRoguelikeData.henActiveFlags.Add(FlagCodex.FlagID._RogueLike_TrunkGotCatalyst);
                    }
                    if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_TrunkEnteredButHasntDoneCatalysts2))
                    {
                        xGlobalData.WorldRelevantData.henActiveFlags.Add(FlagCodex.FlagID._RogueLike_TrunkGotCatalyst2);
                        xGlobalData.xLocalRoguelikeData.henActiveFlags.Add(FlagCodex.FlagID._RogueLike_TrunkGotCatalyst2);
                    }
                    if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_TrunkEnteredButHasntDoneCatalysts3))
                    {
                        xGlobalData.WorldRelevantData.henActiveFlags.Add(FlagCodex.FlagID._RogueLike_TrunkGotCatalyst3);
                        xGlobalData.xLocalRoguelikeData.henActiveFlags.Add(FlagCodex.FlagID._RogueLike_TrunkGotCatalyst3);
                    }
                }
                else if (!xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_RoguelikePlayerIntroPending)) //final step arcadia intro
                {
                    // Reached only when no catalyst is pending and the player-intro flag is
                    // absent. A return from a run plays the first-return cutscene with the trunk
                    // in animation 9. Any other load places the carpenter outside the house and
                    // switches the town to its overgrown layout.
                    if (xArcadiaBagman.bReturnFromRun)
                    {
                        // The same spot as the catalyst trunk, (994,211). The two branches are
                        // exclusive, so only one trunk comes from them.
                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.RogueLike_Trunk, new Vector2(994, 211));
                        xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.RogueLike_Trunk] = xNewNPC;

                        xNewNPC.xRenderComponent.SwitchAnimation(9);

                        // This assignment can replace the first-visit cutscene set above, because
                        // both branches can run on the same load.
                        xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FirstReturnToArcadia);
                    }
                    else
                    {
                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Evergrind_Carpenter, new Vector2(928, 313)); //directly outside house
                        xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Carpenter] = xNewNPC;
                        // Animation 3 here differs from the carpenter's usual animation 2 in the
                        // fixed-NPC section. That section is skipped when bOvergrown is true, so
                        // the carpenter is not spawned twice.
                        xNewNPC.xRenderComponent.SwitchAnimation(3);
                        // The only line that sets bOvergrown.
                        bOvergrown = true;
                    }
                }


                //test if the players just returned from a run
                if (xArcadiaBagman.bReturnFromRun && !bStaticOnly && xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_RoguelikePlayerIntroPending))
                {
                    // Adds one tutorial flag per qualifying return, in the order BurnStashSpiel,
                    // SoulGemRules, GearSpiel, and adds nothing once all three exist. Example: the
                    // first return after the intro adds BurnStashSpiel, the second SoulGemRules,
                    // the third GearSpiel. Static-only loads and loads that are not a return from
                    // a run add none.
                    if (!xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_BurnStashSpiel))
                        xGlobalData.WorldRelevantData.henActiveFlags.Add(FlagCodex.FlagID._RogueLike_BurnStashSpiel);
                    else if (!xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_SoulGemRules))
                        xGlobalData.WorldRelevantData.henActiveFlags.Add(FlagCodex.FlagID._RogueLike_SoulGemRules);
                    else if (!xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_GearSpiel))
                        xGlobalData.WorldRelevantData.henActiveFlags.Add(FlagCodex.FlagID._RogueLike_GearSpiel);
                }

                // Read after the spiel chain, so the load that adds GearSpiel already shows the
                // muffin NPC instead of the away sign.
                bool bHideARL = xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_GearSpiel);

                #endregion

                // Collects the colliders from every .col file loaded below. They are registered in
                // one pass after the interior furniture. The exceptions are the no-caveling
                // branches, which register and clear the list early so they can switch off some
                // colliders by position.
                List<Collider> liCollidersOut = new List<Collider>();
                int iSpriteCount;

                #region Fixed NPCs

                // An overgrown town loads one sprite file and no carpenter here. Otherwise the
                // carpenter is placed, and quest progress may move him.
                if (bOvergrown)
                {
                    // Passes Vector2.Zero as the offset, as do all sprite-file loads in this
                    // method, so the file's own coordinates are used.
                    Program.game._LevelLoading_LoadElmevoSpriteFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/arcadiarework_overgrown.gsf", bStaticOnly, Vector2.Zero, out iSpriteCount);
                }
                else
                {
                    // The carpenter's default spot is (914,198), in animation 2. xNewNPC keeps
                    // pointing at him through the nested branches, which move him with SetBoth
                    // instead of spawning another.
                    xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Evergrind_Carpenter, new Vector2(914, 198));
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Carpenter] = xNewNPC;

                    xNewNPC.xRenderComponent.SwitchAnimation(2);

                    //cannon
                    if (xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_FirstPlantBlackWidow))
                    {
                        //[OLD] cannon minigame delayed until after arcade mode complete
                        if (xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_ArcadeMode))
                        {
                            // With both BlackWidow and ArcadeMode completed, the carpenter moves
                            // beside the bulletin board at (1131,285) in animation 4. With the
                            // player house also built, he moves again to (925,513) in animation 5.
                            // With BlackWidow alone completed, the else branch puts him at
                            // (1094,271).
                            xNewNPC.xTransform.SetBoth(new Vector2(1131, 285));
                            xNewNPC.xRenderComponent.SwitchAnimation(4);

                            // The house check is nested inside the ArcadeMode branch. A built
                            // house without both quests completed leaves the carpenter where the
                            // outer branches put him, and the house sign static and its colliders
                            // are not created.
                            if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_PlayerHouse))
                            {
                                xNewNPC.xTransform.SetBoth(new Vector2(925, 513));
                                xNewNPC.xRenderComponent.SwitchAnimation(5);

                                // The sign static is placed at (889,527), beside the house site.
                                // The existing trailing comment applies to this position argument.
                                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/PlayerHouse_Sign", //png
                                        new Vector2(889, 527), //message: no need to multiply t he spot because not actually loading a level, just some assets
                                        new Vector2(15, 64),
                                        0);
                                // The sign's colliders are registered straight away, not through
                                // liCollidersOut: a radius-7 sphere at the sign's point, and an 18
                                // by 26 box from (905,499).
                                xCollisionMaster.RegisterStaticCollider(
                                    new SphereCollider(7, new Vector2(889, 527), 0, null)
                                    );
                                xCollisionMaster.RegisterStaticCollider(new BoxCollider(905, 499, 18, 26));
                            }


                            //unlock cannon minigame
                            _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/BulletinBoard", //png
                                new Vector2(1075, 281), //message: no need to multiply t he spot because not actually loading a level, just some assets
                                new Vector2(6, 32),
                                0);

                            // Three sign NPCs stand 20 pixels apart at x 1096, 1076 and 1116. Each
                            // has its interaction box narrowed to 20 wide, so the three boxes sit
                            // side by side along the board. The cast requires the interaction
                            // collider to be a BoxCollider; any other type gives null and the
                            // width assignment throws.
                            NPC xStasisHandler = _EntityMaster_AddNPC(NPCCodex.NPCTypes.GuestOrSign01, new Vector2(1096, 280));
                            (xStasisHandler.colInteractCollider as BoxCollider).iWidth = 20;

                            xStasisHandler = _EntityMaster_AddNPC(NPCCodex.NPCTypes.GuestOrSign01, new Vector2(1076, 280));
                            (xStasisHandler.colInteractCollider as BoxCollider).iWidth = 20;

                            xStasisHandler = _EntityMaster_AddNPC(NPCCodex.NPCTypes.GuestOrSign01, new Vector2(1116, 280));
                            (xStasisHandler.colInteractCollider as BoxCollider).iWidth = 20;

                            // A 60 by 7 strip from (1065,276) blocks walking through the board. It
                            // spans the same x range as the three sign NPCs.
                            xCollisionMaster.RegisterStaticCollider(
                                new BoxCollider(new Rectangle(1065, 276, 60, 7))
                                );

                            // The examine icon is drawn at (1094,245), above the board, and tied
                            // to a 55 by 34 area from (1068,278) that overlaps the board strip.
                            _SpecialConditions_AddExamineIcon(new Vector2(1094, 245),
                                new Rectangle(1068, 278, 55, 34), 1);
                        }
                        else
                        {
                            // Only BlackWidow is completed here: he waits at (1094,271), near
                            // where the board will later stand, still in animation 4.
                            xNewNPC.xTransform.SetBoth(new Vector2(1094, 271));
                            xNewNPC.xRenderComponent.SwitchAnimation(4);
                        }
                    }
                }

                #endregion

                // From here to the water effects, everything loads whether or not the town is
                // overgrown, except the four fence pieces inside the next if.
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/FenceBelowAlchemist", //png
                        new Vector2(723, 285),
                        new Vector2(19, 15),
                        0);

                //candy stand
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/CandyStandFront", //png
                        new Vector2(846, 213),
                        new Vector2(14, 82),
                        0);
                // The front and back candy pieces are separate statics at slightly different
                // points, (846,213) and (855,202), with different second vectors.
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/CandyStandBack", //png
                        new Vector2(855, 202),
                        new Vector2(6, 30),
                        0);


                //muffin stand
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/MuffinStand", //png
                            new Vector2(766, 210),
                            new Vector2(17, 89),
                            0);
                // Uses the same position and second vector as the stand itself. Only the last
                // argument differs (15 instead of 0), and the piece is loaded as its own static.
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/MuffinStand_Top", //png
                            new Vector2(766, 210),
                            new Vector2(17, 89),
                            15
                            );

                // These four fence pieces are left out of overgrown towns. Tavern_FenceBotLeft,
                // just after the block, is outside the check and loads in both.
                if (!bOvergrown)
                {
                    //house
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/PlayerHouse_FenceTop",
                        new Vector2(717, 412),
                        new Vector2(13, 25),
                        0);
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/PlayerHouse_FenceBot",
                        new Vector2(716, 517),
                        new Vector2(8, 25),
                        0);

                    //tavern
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/Tavern_FenceTopLeft",
                        new Vector2(994, 380),
                        new Vector2(5, 16),
                        0);
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/Tavern_FenceTopRight",
                        new Vector2(1165, 380),
                        new Vector2(6, 16),
                        0);
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/Tavern_FenceBotRight",
                        new Vector2(1166, 527),
                        new Vector2(21, 61),
                        0);
                }
                // Loads in every state, unlike the other three tavern fence pieces above.
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/Tavern_FenceBotLeft",
                    new Vector2(993, 527),
                    new Vector2(4, 61),
                    0);
                //statue
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/Statue_SmallPillar",
                    new Vector2(405, 425),
                    new Vector2(10, 30),
                    0);
                // The pillars come in mirrored pairs around x 431, where the built statue's big
                // pillar stands: the small ones at 405 and 458, the tall ones at 398 and 463.
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/Statue_SmallPillar",
                    new Vector2(458, 425),
                    new Vector2(10, 30),
                    0);
                // The tall pillars sit 36 pixels higher (y 389 instead of 425) than the small
                // ones.
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/Statue_TallPillar",
                    new Vector2(398, 389),
                    new Vector2(9, 37),
                    0);
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/Statue_TallPillar",
                    new Vector2(463, 389),
                    new Vector2(9, 37),
                    0);

                // Three water animations down the west side of the map, at y 267, 413 and 789.
                // They are added on every load, whatever the building state.
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(0, 267), SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_WaterTop, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(547, 413), SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_WaterMid, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(543, 789), SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_WaterBot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));



                #region Freeplay NPC

                // Reused for each unbuilt building's flag sign below. Each use spawns a new
                // trigger and configures it at once, so no sign depends on an earlier one.
                FlagInteractionTrigger xFlagInteractionSign;

                // Cavelings count as hired once the arena or the cinema exists. This gates the
                // three caveling NPCs, and also the signs for clearing the trees and building the
                // bridge.
                bool bCavelingsHired = xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Arena)
                    || xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Cinema);
                if (bCavelingsHired)
                {
                    #region Arcade Manager dudes

                    // Only the Blueprint caveling is looked up in henNPCSeen, and all three
                    // presentations are queued together, so the trio is introduced as a group.
                    if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.TaiMing_Caveling_Blueprint))
                    {
                        xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.TaiMing_Caveling_Blueprint);
                        xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.TaiMing_Caveling_StartRoom);
                        xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.TaiMing_Caveling_Plank);
                    }

                    // Each caveling's spot follows its job. While its improvement is not done, it
                    // stands at the work site. Once done, it moves to the +3000 block, the same
                    // offset as the tavern furniture near the end, if the tavern exists, and near
                    // the tavern site otherwise. Example: right trees cleared and no tavern puts
                    // Blueprint at (1179,457).
                    if (!xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_RightTreesCleared))
                    {
                        // The work site for the right trees, at (1226,324), next to where the
                        // right-trees sign plate goes (1240,322).
                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_Caveling_Blueprint, new Vector2(1226, 324));
                    }
                    else
                    {
                        if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Tavern))
                        {
                            // Inside the tavern block: (188,194) plus the 3000 offset gives
                            // (3188,3194).
                            xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_Caveling_Blueprint, new Vector2(188, 194) + new Vector2(3000, 3000));
                        }
                        else
                        {
                            // Near the tavern site, just above the tavern building static at
                            // (1124,463).
                            xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_Caveling_Blueprint, new Vector2(1179, 457));
                        }
                    }

                    // StartRoom is set to animation 2 in both branches. The tavern case sets it
                    // after the inner if.
                    if (!xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_BottomTreesCleared))
                    {
                        // The work site for the bottom trees, at (1045,577), beside the
                        // bottom-trees sign plate at (1055,587).
                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_Caveling_StartRoom, new Vector2(1045, 577));
                        xNewNPC.xRenderComponent.SwitchAnimation(2);
                    }
                    else
                    {
                        if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Tavern))
                        {
                            // In the tavern block, 20 pixels right of Blueprint's tavern spot.
                            xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_Caveling_StartRoom, new Vector2(208, 182) + new Vector2(3000, 3000));
                        }
                        else
                        {
                            // Near the tavern, 21 pixels right of and 10 pixels above Blueprint's
                            // non-tavern spot.
                            xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_Caveling_StartRoom, new Vector2(1066, 467));
                        }
                        xNewNPC.xRenderComponent.SwitchAnimation(2);
                    }

                    // Plank is tied to the bridge and keeps its default animation in all three
                    // cases.
                    if (!xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_BridgeBuilt))
                    {
                        // The work site for the bridge, at (631,432), above the bridge sign plate
                        // at (623,459).
                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_Caveling_Plank, new Vector2(631, 432));
                    }
                    else
                    {
                        if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Tavern))
                        {
                            // The third tavern-block spot, a further 29 pixels right at
                            // (3237,3178).
                            xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_Caveling_Plank, new Vector2(237, 178) + new Vector2(3000, 3000));
                        }
                        else
                        {
                            xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_Caveling_Plank, new Vector2(1087, 430));
                        }
                    }

                    #endregion
                }

                // Once GearSpiel has been heard, the muffin NPC runs the stand. Before that, an
                // animated away sign and a dialogue trigger take his place at nearly the same
                // point.
                if (bHideARL)
                {
                    #region Muffin

                    // The presentation is queued only if the muffin has not been seen. The NPC
                    // itself is spawned either way.
                    if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Winterland_Muffin))
                        xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Winterland_Muffin);

                    // Stands at (786,197), just behind the muffin stand static at (766,210).
                    xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_Muffin, new Vector2(786, 197));
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Winterland_Muffin] = xNewNPC;
                    // His virtual height is raised by 15 from its spawned value, matching the 15
                    // the away sign uses in the other branch.
                    xNewNPC.xRenderComponent.fVirtualHeight += 15;
                    (xNewNPC.xRenderComponent as NPCRenderComponent).bRenderQuestMarkInPlayfield = false;
                    // The quest mark is turned off in the playfield and drawn instead by a
                    // separate component registered above sorted rendering, built on the NPC's own
                    // render component.
                    Program.game.xRenderMaster.RegisterAboveSorted(new NPCQuestMarkGUIRenderComponent((xNewNPC.xRenderComponent as NPCRenderComponent)));
                    #endregion
                }
                else
                {
                    #region AFK sign

                    // _EffectMaster_AddEffect returns the effect it was given, which lets the
                    // virtual height of 15 be set in the same expression.
                    _EffectMaster_AddEffect(new SortedAnimated(
                        new Vector2(785, 196), SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_AFKSign,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = 15;

                    // The muffin sign is spawned at the origin, and SetInfo gives it a 32 by 18
                    // box at (771,211), over the stand. The as-cast must produce a
                    // DialogueInteractionTrigger, or SetInfo throws on null.
                    var d = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._MuffinSign, Vector2.Zero) as DialogueInteractionTrigger;
                    d.SetInfo(new BoxCollider(new Rectangle(771, 211, 32, 18)), "Muffin_AwayNotice01", 0, true, "");
                    #endregion
                }

                #region Arena
                // The candy witch and her pumpkin replace the kettle when her flag is set. Exactly
                // one of the two appears.
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_CandyWitchPresent))
                {
                    // Her presentation check comes before the spawn, like most NPCs here.
                    if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Halloween_CandyWitch))
                        xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Halloween_CandyWitch);
                    // She stands at (866,207), 2 pixels right of the kettle spot she replaces, in
                    // animation 100.
                    xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Halloween_CandyWitch, new Vector2(866, 207));
                    xNewNPC.xRenderComponent.SwitchAnimation(100);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Halloween_CandyWitch] = xNewNPC;
                    (xNewNPC.xRenderComponent as NPCRenderComponent).bRenderQuestMarkInPlayfield = false;
                    // The same quest-mark move as the muffin: hidden in the playfield and drawn by
                    // an above-sorted component.
                    Program.game.xRenderMaster.RegisterAboveSorted(new NPCQuestMarkGUIRenderComponent((xNewNPC.xRenderComponent as NPCRenderComponent)));

                    // Chooses the pumpkin spot. Values 0 and 1 give (889,164) or (852,163) with
                    // virtual height 50 or 55. Values 2 and 3 give (844,219) or (894,220) and
                    // leave the height as spawned. Example: Next(4) returning 1 places it at
                    // (852,163) with height 55.
                    int iIndirectCandyOptions = xRandomArcadiaContent.Next(4);
                    // Created at Vector2.Zero and moved afterwards with SetBoth, once the seeded
                    // choice is known.
                    SortedAnimated xCandy = _EffectMaster_AddEffect(
                    new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_CandyFamiliarPumpkin,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    Vector2 v2CandyPos;
                    if (iIndirectCandyOptions == 0)
                    {
                        v2CandyPos = new Vector2(889, 164);
                        xCandy.xRenderComponent.fVirtualHeight = 50;
                    }
                    else if (iIndirectCandyOptions == 1)
                    {
                        v2CandyPos = new Vector2(852, 163);
                        xCandy.xRenderComponent.fVirtualHeight = 55;
                    }
                    else if (iIndirectCandyOptions == 2)
                        v2CandyPos = new Vector2(844, 219);
                    else
                        v2CandyPos = new Vector2(894, 220);
                    // SetBoth is applied after the height so that both the spot and the height
                    // come from the same draw.
                    xCandy.xTransform.SetBoth(v2CandyPos);
                    // Animation 0, 1 or 2, also taken from the seeded generator, so a given seed
                    // always shows the same pumpkin state.
                    ushort usFriendState = (ushort)xRandomArcadiaContent.Next(3);
                    xCandy.xRenderComponent.AsAnimated().SwitchAnimation(usFriendState);
                }
                else
                {
                    #region kettle
                    // The kettle shows only when the candy witch is absent. It stands at
                    // (864,214).
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Kettle", //png
                                new Vector2(864, 214),
                                new Vector2(9, 17),
                                0);

                    #endregion
                }
                #endregion

                #region Fields

                // Tests the Robin Hood roof-visit flag, which the top of the method may have set
                // from the stash spiel and the owned reward.
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_Roof_VisitedRobinHood))
                {
                    if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Fields_RobinHood))
                        xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Fields_RobinHood);
                    // He stands at (1104,217) in animation 2.
                    xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Fields_RobinHood, new Vector2(1104, 217));
                    xNewNPC.xRenderComponent.SwitchAnimation(2);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fields_RobinHood] = xNewNPC;
                }

                // Same pattern for the guard; his presentation is queued before his position is
                // decided.
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_Roof_VisitedPapaGuard))
                {
                    if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.TaiMing_PapaGuard))
                        xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.TaiMing_PapaGuard);

                    //he only shows up after the run post-quest
                    if (!xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_KakamoraKabal))
                    {
                        // Before KakamoraKabal is completed, he stands at (987,198). After it, he
                        // stands at (623,501), near the bridge. Animation 3 and the named-entity
                        // entry are the same either way.
                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_PapaGuard, new Vector2(987, 198));
                        xNewNPC.xRenderComponent.SwitchAnimation(3);
                        xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_PapaGuard] = xNewNPC;
                    }
                    else
                    {
                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_PapaGuard,
                            new Vector2(623, 501));
                        xNewNPC.xRenderComponent.SwitchAnimation(3);
                        xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_PapaGuard] = xNewNPC;
                    }
                }

                //hadndful of arcadia NPCs
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_Cannon_FinalRange_Granted))
                {
                    // The photographer appears only once the final cannon range has been granted.
                    if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Evergrind_Photographer))
                        xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Evergrind_Photographer);

                    //[OLD] photographer spawns inside once buildings are complete
                    if (!xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_RockYourBody) ||
                        !xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_GlassMainDossier) ||
                        !xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_SolOP))
                    {
                        // He stays at (1080,206) in animation 10 until RockYourBody,
                        // GlassMainDossier and SolOP are all completed. The else branch needs all
                        // three.
                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Evergrind_Photographer, new Vector2(1080, 206));
                        xNewNPC.xRenderComponent.SwitchAnimation(10);
                        xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Photographer] = xNewNPC;
                    }
                    else
                    {
                        // The candidate spots are (980,442) always, plus one for each built
                        // improvement among fae tree, farm, park, clock tower and aquarium. The
                        // aquarium spot is in the +7000 block used for the aquarium furniture.
                        // Example: fae tree and park built gives three candidates, and Next(3)
                        // picks one.
                        List<Vector2> liv2Pos = new List<Vector2>();
                        liv2Pos.Add(new Vector2(980, 442));

                        // The Add order is part of the seeded result: for a given seed, reordering
                        // these lines moves him to a different spot.
                        if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_FaeTree))
                            liv2Pos.Add(new Vector2(248, 487));
                        if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Farm))
                            liv2Pos.Add(new Vector2(782, 792));
                        if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Park))
                            liv2Pos.Add(new Vector2(272, 658));

                        if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_ClockTower))
                            liv2Pos.Add(new Vector2(1190, 342));
                        // (319,198) plus 7000 gives (7319,7198), inside the aquarium block.
                        if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Aquarium))
                            liv2Pos.Add(new Vector2(319, 198) + new Vector2(7000, 7000));

                        // Spawned at the first candidate in animation 0, then moved to the seeded
                        // pick by writing v2Pos directly. With only one candidate, Next(1) returns
                        // 0 and he stays put.
                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Evergrind_Photographer, new Vector2(980, 442));
                        xNewNPC.xRenderComponent.SwitchAnimation(0);
                        xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Photographer] = xNewNPC;
                        xNewNPC.xTransform.v2Pos = liv2Pos[xRandomArcadiaContent.Next(liv2Pos.Count)];
                    }
                }
                // A built park brings this NPC to (911,386) in animation 1. The park's own section
                // further down handles the rest of the park.
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Park))
                {
                    if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.RogueLike_PinMaster))
                        xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.RogueLike_PinMaster);
                    xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.RogueLike_PinMaster, new Vector2(911, 386));
                    xNewNPC.xRenderComponent.SwitchAnimation(1);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.RogueLike_PinMaster] = xNewNPC;
                }

                #endregion

                #endregion

                #region Building Based NPCs

                // The built player house brings its collider file, the building static, a home key
                // for every player, the entrance mat trigger and four housing bagmen.
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_PlayerHouse))
                {
                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Built_PlayerHouse.col", liCollidersOut);

                    // The building static is anchored at (803,460), level with the top of the mat
                    // strip below.
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/PlayerHouse_Building", //png
                            new Vector2(803, 460),
                            new Vector2(85, 126),
                            0);


                    // Sets the key count to 1 for each entry in dixPlayers on every load while the
                    // house exists.
                    foreach (var v2 in dixPlayers.Values)
                    {
                        v2.xInventory.SetItemAmount(ItemCodex.ItemTypes._KeyItem_PlayerHomeKey, 1);
                    }
                    // The mat is a 35 by 5 strip at (787,460). It is tested only against the local
                    // player's movement collider, runs on clients without forwarding the flag, and
                    // stays enabled after it fires. Each player's own client therefore reacts
                    // every time that player steps on it.
                    BoxCollider colHitMat = new BoxCollider(new Rectangle(787, 460, 35, 5));
                    GroundFlagTrigger xFlagHandler = new GroundFlagTrigger(
                        FlagCodex.FlagID._RogueLike_PlayerHouse_EnterMat,
                        colHitMat,
                        new List<Collider>() { xLocalPlayer.xEntity.xCollisionComponent.xMovementCollider },
                        false);
                    xFlagHandler.bRunOnClients = true;
                    xFlagHandler.bForwardFlagAsClient = false;
                    xFlagHandler.bDisableOnTrigger = false;
                    xLevelMaster.lxSceneTriggers.Add(xFlagHandler);

                    // One housing bagman for each index 0 to 3, under ids 100 to 103. All four
                    // have the kick-out point (804,469), which is 4 pixels below the mat's lower
                    // edge (460 + 5) and near its middle (787 + 35/2 = 804.5). The second
                    // argument, 1, is the same for all four.
                    var xBagman = new Bagmen.HousingBagman(0);
                    _EntityMaster_AddBagman(xBagman, 100);
                    xBagman.SetKickOutPoint(new Vector2(804, 469), 1);

                    xBagman = new Bagmen.HousingBagman(1);
                    _EntityMaster_AddBagman(xBagman, 101);
                    xBagman.SetKickOutPoint(new Vector2(804, 469), 1);

                    xBagman = new Bagmen.HousingBagman(2);
                    _EntityMaster_AddBagman(xBagman, 102);
                    xBagman.SetKickOutPoint(new Vector2(804, 469), 1);

                    xBagman = new Bagmen.HousingBagman(3);
                    _EntityMaster_AddBagman(xBagman, 103);
                    xBagman.SetKickOutPoint(new Vector2(804, 469), 1);
                }
                else if (!bOvergrown)
                {
                    // Reached only when the house is not built and the town is not overgrown. An
                    // overgrown town without the house loads neither house collider file.
                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_PlayerHouse.col", liCollidersOut);

                    // Each unbuilt site gets this sign effect, paired with a flag plate placed
                    // close by.
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(806, 466), SortedAnimated.SortedAnimatedEffects.ArcadiaSign01,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                    // The sign is spawned at (941,299), but SetInfo gives its plate a 29 by 12 box
                    // at (792,462), on the house site near the sign effect at (806,466). The house
                    // plate carries _Roguelike_Improvement_PlayerHouse.
                    xFlagInteractionSign =
                        Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign, new Vector2(941, 299)) as FlagInteractionTrigger;

                    // Every building sign below is set up the same way: a box, 0, the improvement
                    // flag, 0, then bClientForwardOnly false and bIsPlate true.
                    xFlagInteractionSign.SetInfo(new BoxCollider(new Rectangle(792, 462, 29, 12)), 0, FlagCodex.FlagID._Roguelike_Improvement_PlayerHouse, 0);
                    xFlagInteractionSign.bClientForwardOnly = false;
                    xFlagInteractionSign.bIsPlate = true;
                }

                // The built tavern adds sprites and colliders, the building static, and three to
                // four residents in the +3000 block.
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Tavern))
                {
                    // The built tavern's sprite file is loaded alongside its collider file. The
                    // unbuilt tavern loads only a collider file.
                    Program.game._LevelLoading_LoadElmevoSpriteFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Built_Tavern.gsf", bStaticOnly, Vector2.Zero, out iSpriteCount);
                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Built_Tavern.col", liCollidersOut);

                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Tavern_Building", //png
                            new Vector2(1124, 463),
                            new Vector2(106, 140),
                            0);

                    //bartender npc
                    if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Evergrind_Bartender))
                        xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Evergrind_Bartender);
                    // The bartender is placed in the +3000 block, the same offset the tavern
                    // furniture uses near the end. (409,168) lands at (3409,3168), right at the
                    // bar overlay (3409,3179).
                    xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Evergrind_Bartender, new Vector2(409, 168) + new Vector2(3000, 3000));
                    xNewNPC.xRenderComponent.SwitchAnimation(2);
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Bartender] = xNewNPC;

                    //commentator
                    if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Evergrind_Commentator))
                        xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Evergrind_Commentator);
                    // The commentator stands at (3294,3171), just below the tavern fireplace at
                    // (3295,3154).
                    xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Evergrind_Commentator, new Vector2(294, 171) + new Vector2(3000, 3000));
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Commentator] = xNewNPC;
                    xNewNPC.xRenderComponent.SwitchAnimation(2);

                    // This extra resident needs the Cinema_Level4Mov1 flag.
                    if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_Cinema_Level4Mov1))
                    {
                        if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.FakeFather))
                            xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.FakeFather);
                        // He stands between the commentator and the bartender, at (3353,3175).
                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.FakeFather, new Vector2(353, 175) + new Vector2(3000, 3000));
                        xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.FakeFather] = xNewNPC;
                        xNewNPC.xRenderComponent.SwitchAnimation(2);
                    }
                }
                else
                {
                    // The unbuilt collider file loads even in an overgrown town; only the sign
                    // depends on bOvergrown. The well, alchemist, statue and dojo sections below
                    // do the same.
                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_Tavern.col", liCollidersOut);
                    if (!bOvergrown)
                    {
                        // Sign effect at (1127,450), next to the plate box from (1116,446).
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1127, 450), SortedAnimated.SortedAnimatedEffects.ArcadiaSign01,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                        xFlagInteractionSign =
                            Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign, new Vector2(1129, 449)) as FlagInteractionTrigger;

                        // The plate is a 25 by 11 box at (1116,446). The spawn position (1129,449)
                        // is shared by most signs below; the box given to SetInfo is what differs
                        // from sign to sign.
                        xFlagInteractionSign.SetInfo(new BoxCollider(new Rectangle(1116, 446, 25, 11)), 0, FlagCodex.FlagID._Roguelike_Improvement_Tavern, 0);
                        xFlagInteractionSign.bClientForwardOnly = false;
                        xFlagInteractionSign.bIsPlate = true;
                    }

                }

                // The built well adds sprites, colliders, two statics, and residents that depend
                // on progress.
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Well))
                {
                    // Uses the same bStaticOnly forwarding as every other sprite file.
                    Program.game._LevelLoading_LoadElmevoSpriteFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Built_Well.gsf", bStaticOnly, Vector2.Zero, out iSpriteCount);
                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Built_Well.col", liCollidersOut);

                    // The well and its poles are two statics 46 pixels apart vertically, at
                    // (935,303) and (928,349).
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Well_Well", //png
                            new Vector2(935, 303),
                            new Vector2(13, 56),
                            0);
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Well_Poles", //png
                            new Vector2(928, 349),
                            new Vector2(10, 32),
                            0);

                    //gardener
                    if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_Cinema_Level3))
                    {
                        if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Evergrind_Gardener))
                            xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Evergrind_Gardener);
                        // The gardener appears when the Cinema_Level3 flag is set in the roguelike
                        // world data. His virtual height is set to -4.
                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Evergrind_Gardener, new Vector2(1019, 336));
                        // A negative virtual height, unlike the positive values used elsewhere
                        // here.
                        xNewNPC.xRenderComponent.fVirtualHeight = -4;
                        xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Gardener] = xNewNPC;
                    }

                    // A completed GetYumaNecklace quest adds the friendly Bloomo at (833,334) and
                    // starts the water-gibbiet flag.
                    if (CAS.WorldRogueLikeData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_GetYumaNecklace))
                    {
                        _EntityMaster_AddNPC(NPCCodex.NPCTypes.RogueLike_FriendlyBloomo, new Vector2(833, 334));
                        // The flag and its room countdown of 74 are written only when the flag is
                        // absent. Loading Arcadia again while the flag is set does not restart the
                        // countdown.
                        if (!CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_Well_WaterGibbietPresent))
                        {
                            CAS.WorldRogueLikeData.henActiveFlags.Add(FlagCodex.FlagID._RogueLike_Well_WaterGibbietPresent);
                            CAS.WorldRogueLikeData.denbyFlagRoomCountdown[FlagCodex.FlagID._RogueLike_Well_WaterGibbietPresent] = 74;
                        }
                    }
                }
                else
                {
                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_Well.col", liCollidersOut);

                    if (!bOvergrown)
                    {
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(955, 301), SortedAnimated.SortedAnimatedEffects.ArcadiaSign01,
                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                        xFlagInteractionSign =
                            Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign, new Vector2(1129, 449)) as FlagInteractionTrigger;

                        xFlagInteractionSign.SetInfo(new BoxCollider(new Rectangle(942, 298, 26, 10)), 0, FlagCodex.FlagID._Roguelike_Improvement_Well, 0);
                        xFlagInteractionSign.bClientForwardOnly = false;
                        xFlagInteractionSign.bIsPlate = true;
                    }
                }

                // The built alchemist adds the wagon, the alchemist with an optional helper, and
                // raises the local player's potion slots.
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Alchemist))
                {
                    // The collider file name differs from the section's flag name; the path is
                    // used as written.
                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Built_Remedi.col", liCollidersOut);

                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Alchemist_Wagon", //png
                            new Vector2(620, 235),
                            new Vector2(14, 109),
                            0);

                    //remedi
                    if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Evergrind_Alchemist))
                        xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Evergrind_Alchemist);
                    // The alchemist stands at (681,221) in animation 40 with IgnoreIfPlaying, and
                    // his virtual height is set to 15.
                    xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Evergrind_Alchemist, new Vector2(681, 221));
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Alchemist] = xNewNPC;
                    xNewNPC.xRenderComponent.SwitchAnimation(40, Animation.CancelOptions.IgnoreIfPlaying);
                    xNewNPC.xRenderComponent.fVirtualHeight = 15;

                    //top hat potboy
                    if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_PotBoy_MoreDrinks_TopHatPossible))
                    {
                        // The helper with the top hat needs the TopHatPossible flag. He is placed
                        // at (723,259) and stored by type.
                        if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott))
                            xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott);

                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott, new Vector2(723, 259));
                        xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott] = xNewNPC;
                    }

                    // Potion slots go up in steps on the local player only. 0 becomes 1 and sets
                    // the first-drink trigger in both the world and session flags. Then, if the
                    // count is 1 and the second drink is possible, it becomes 2. Both checks run
                    // on the same load, so a player at 0 with SecondDrinkIsPossible ends at 2.
                    // Counts above 2 are left alone.
                    if (xLocalPlayer.xInventory.iMaxPotions == 0)
                    {
                        xLocalPlayer.xInventory.iMaxPotions = 1;
                        xGlobalData.WorldRelevantData.henActiveFlags.Add(FlagCodex.FlagID._RogueLike_PotBoy_FirstDrinkTrigger);
                        xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._RogueLike_PotBoy_FirstDrinkTrigger);
                    }
                    // Runs after the first check, so it sees the value the first check may have
                    // just set.
                    if (xLocalPlayer.xInventory.iMaxPotions == 1 && CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_PotBoy_MoreDrinks_SecondDrinkIsPossible))
                    {
                        xLocalPlayer.xInventory.iMaxPotions = 2;
                        xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._RogueLike_PotBoy_MoreDrinks_SecondDrinkIsPossible);
                    }
                }
                else
                {
                    // The unbuilt alchemist collider file and dirt static load in every state;
                    // only the sign depends on bOvergrown.
                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_Alchemist.col", liCollidersOut);


                    // The dirt patch sits at (632,220), under where the wagon static (620,235)
                    // goes once built.
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/Alchemist_Dirt", //png
                        new Vector2(632, 220),
                        new Vector2(26, 8),
                        0);

                    // The sign is left out of overgrown towns. Its plate is a 26 by 10 box at
                    // (668,238).
                    if (!bOvergrown)
                    {
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(681, 240), SortedAnimated.SortedAnimatedEffects.ArcadiaSign01,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                        xFlagInteractionSign =
                            Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign, new Vector2(1129, 449)) as FlagInteractionTrigger;

                        xFlagInteractionSign.SetInfo(new BoxCollider(new Rectangle(668, 238, 26, 10)), 0, FlagCodex.FlagID._Roguelike_Improvement_Alchemist, 0);
                        xFlagInteractionSign.bClientForwardOnly = false;
                        xFlagInteractionSign.bIsPlate = true;
                    }
                }

                // Only with the right trees cleared do the clock tower, arena and cinema sites
                // exist. The else branch loads the right forest instead.
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_RightTreesCleared))
                {
                    // The built clock tower adds sprites, colliders, the tower static, a preloaded
                    // night texture, the clock effect, and the residents kept in the +4000 block.
                    if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_ClockTower))
                    {
                        Program.game._LevelLoading_LoadElmevoSpriteFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Built_Clocktower.gsf", bStaticOnly, Vector2.Zero, out iSpriteCount);
                        LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Built_Clocktower.col", liCollidersOut);

                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/ClockTower_Tower", //png
                            new Vector2(1191, 257),
                            new Vector2(46, 151),
                            0);
                        // The returned texture is not kept. The call only makes the region content
                        // manager load the night parallax while the zone is loading.
                        CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/ArcadiaParallax_Night");


                        // The clock effect is stored on the bagman, which is how the bagman
                        // reaches it after loading.
                        xArcadiaBagman.xClockTowerClock = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1180, 190), SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_ClockTowerClock,
                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        // The high virtual height of 100 is set on the same effect the bagman
                        // holds.
                        xArcadiaBagman.xClockTowerClock.xRenderComponent.fVirtualHeight = 100;

                        //scarecrow
                        if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.TaiMing_ProfessorPine))
                            xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.TaiMing_ProfessorPine);
                        // Clock tower residents use the +4000 block, the same offset as the bell,
                        // curtain and poles loaded near the end. (395,197) lands at (4395,4197),
                        // beside the bell at (4320,4198).
                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_ProfessorPine, new Vector2(395, 197) + new Vector2(4000, 4000));
                        xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_ProfessorPine] = xNewNPC;
                        xNewNPC.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);

                        //scarecrow friend
                        bool bFriendExists = CAS.WorldRogueLikeData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_LastMinuteParty);
                        // The friend also appears while DistressSignal is active at objective
                        // group 1, even if LastMinuteParty is not completed. A null result,
                        // meaning the quest is not active, leaves the completed-quest answer as it
                        // was.
                        Quests.Quest xDistressSignal = xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._RogueLikeQuest_DistressSignal);
                        // The null check guards the field read; FindActiveQuestByEnum is only
                        // trusted to return null when the quest is not active.
                        if (xDistressSignal != null && xDistressSignal.byCurrentObjectiveGroup == 1)
                            bFriendExists = true;
                        if (bFriendExists)
                        {

                            if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.TaiMing_Tannie))
                                xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.TaiMing_Tannie);
                            // She stands 21 pixels right of and 14 pixels below the scarecrow, in
                            // the same block, and turns to the player when talked to.
                            xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_Tannie, new Vector2(416, 211) + new Vector2(4000, 4000));
                            xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Tannie] = xNewNPC;
                            xNewNPC.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                            xNewNPC.bLookAtPlayerAtInteraction = true;
                        }
                    }
                    else
                    {
                        LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_Clocktower.col", liCollidersOut);
                        Program.game._LevelLoading_LoadElmevoSpriteFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_Clocktower.gsf", bStaticOnly, Vector2.Zero, out iSpriteCount);

                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1192, 285), SortedAnimated.SortedAnimatedEffects.ArcadiaSign01,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                        xFlagInteractionSign =
                            Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign, new Vector2(1129, 449)) as FlagInteractionTrigger;

                        xFlagInteractionSign.SetInfo(new BoxCollider(new Rectangle(1179, 283, 26, 10)), 0, FlagCodex.FlagID._Roguelike_Improvement_ClockTower, 0);
                        xFlagInteractionSign.bClientForwardOnly = false;
                        xFlagInteractionSign.bIsPlate = true;
                    }

                    // The built arena adds colliders, the building, four torches, four ambient
                    // lights and a receptionist in the +5000 block.
                    if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Arena))
                    {
                        LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Built_Arena.col", liCollidersOut);

                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Arena_Building", //png
                            new Vector2(1389, 330),
                            new Vector2(82, 207),
                            0);

                        // Two pairs of torches flank the arena: x 1359 in animation 10 and x 1417
                        // in animation 11, each at y 353 and 378. The second list gives the right
                        // pair in reverse order.
                        List<Vector2> lv2Tiki = new List<Vector2>() { new Vector2(1359, 353), new Vector2(1359, 378) };
                        for (int i = 0; i < lv2Tiki.Count; i++)
                        {
                            SortedAnimated xTiki = _EffectMaster_AddEffect(new SortedAnimated(
                                lv2Tiki[i],
                                SortedAnimated.SortedAnimatedEffects._Unique_Festival_Torch,
                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                            // Each torch joins the bagman's list of torches that switch at night,
                            // so the bagman can reach them after loading.
                            xArcadiaBagman.lxTorchesThatSwitchAtNight.Add(xTiki);
                            xTiki.xRenderComponent.AsAnimated().SwitchAnimation(10);

                            // Each torch also gets a radius-7 sphere collider at its own point,
                            // registered at once with 1000 as the third argument. The farm torches
                            // near the end do the same.
                            SphereCollider xTikiLight = new SphereCollider(7, lv2Tiki[i], 1000, null);
                            xCollisionMaster.RegisterStaticCollider(xTikiLight);
                        }

                        lv2Tiki = new List<Vector2>() { new Vector2(1417, 378), new Vector2(1417, 353) };
                        for (int i = 0; i < lv2Tiki.Count; i++)
                        {
                            SortedAnimated xTiki = _EffectMaster_AddEffect(new SortedAnimated(
                                lv2Tiki[i],
                                SortedAnimated.SortedAnimatedEffects._Unique_Festival_Torch,
                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                            xArcadiaBagman.lxTorchesThatSwitchAtNight.Add(xTiki);
                            xTiki.xRenderComponent.AsAnimated().SwitchAnimation(11);

                            SphereCollider xTikiLight = new SphereCollider(7, lv2Tiki[i], 1000, null);
                            xCollisionMaster.RegisterStaticCollider(xTikiLight);
                        }

                        // Four ambient lights of strength 0.4 at the corners of a roughly 30 by 26
                        // area, x 1373 to 1403 and y 321 to 347. That area lies between the torch
                        // pairs and above them.
                        _DynamicLight_CreateAmbientLight(new Vector2(1374, 347), 0.4f);
                        _DynamicLight_CreateAmbientLight(new Vector2(1403, 347), 0.4f);
                        _DynamicLight_CreateAmbientLight(new Vector2(1403, 321), 0.4f);
                        _DynamicLight_CreateAmbientLight(new Vector2(1373, 321), 0.4f);

                        #region Stat Tracker

                        // The receptionist is in the +5000 block, shared with the two potted
                        // plants near the end.
                        Vector2 v2Receptionist = new Vector2(319, 143) + new Vector2(5000, 5000);
                        NPC xReceptionist = _EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_ReceptionistA, v2Receptionist);
                        // The interaction collider's local position is moved 10 pixels down after
                        // spawning. The cinema receptionist uses 13.
                        xReceptionist.colInteractCollider.xLocalTransform.v2Pos.Y += 10;

                        #endregion
                    }
                    else
                    {
                        // The unbuilt arena loads without any overgrown check: collider file,
                        // crates, ground piece and sign.
                        LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_Arena.col", liCollidersOut);

                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/Arena_TopLeftCrates", //png
                            new Vector2(1355, 297),
                            new Vector2(36, 39),
                            0);

                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/Arena_BotRightCrate", //png
                            new Vector2(1425, 345),
                            new Vector2(16, 33),
                            0);

                        // The ground piece uses a zero second vector and -20 as the last argument.
                        // The other ground pieces here use -10, -20 or -40.
                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/Arena_GroundStuff", //png
                            new Vector2(1357, 284),
                            new Vector2(0, 0),
                            -20);

                        // Sign effect at (1390,325); its plate box starts at (1378,323).
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1390, 325), SortedAnimated.SortedAnimatedEffects.ArcadiaSign01,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                        xFlagInteractionSign =
                            Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign, new Vector2(1129, 449)) as FlagInteractionTrigger;

                        xFlagInteractionSign.SetInfo(new BoxCollider(new Rectangle(1378, 323, 26, 10)), 0, FlagCodex.FlagID._Roguelike_Improvement_Arena, 0);
                        xFlagInteractionSign.bClientForwardOnly = false;
                        xFlagInteractionSign.bIsPlate = true;
                    }

                    //cinema
                    if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Cinema))
                    {
                        // The built cinema adds sprites, colliders, the building, two rope statics
                        // and three NPCs in the +8000 block. No other block in this method uses
                        // that offset.
                        Program.game._LevelLoading_LoadElmevoSpriteFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Built_Cinema.gsf", bStaticOnly, Vector2.Zero, out iSpriteCount);
                        LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Built_Cinema.col", liCollidersOut);

                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Cinema_Building", //png
                            new Vector2(1395, 523),
                            new Vector2(71, 132),
                            0);

                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Cinema_Ropes", //png
                            new Vector2(1325, 534),
                            new Vector2(28, 14),
                            0);


                        // The second rope static uses the same image and second vector, 117 pixels
                        // higher at y 417.
                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Cinema_Ropes", //png
                            new Vector2(1325, 417),
                            new Vector2(28, 14),
                            0);

                        // The offset is held in a local here rather than written inline as
                        // elsewhere; the sum is the same.
                        Vector2 v2Multiplier = new Vector2(8000, 8000);
                        NPC xReceptionist = _EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_ReceptionistB, new Vector2(402, 264) + v2Multiplier);
                        // The interaction collider is moved 13 pixels down after spawning, 3 more
                        // than the arena receptionist's.
                        xReceptionist.colInteractCollider.xLocalTransform.v2Pos.Y += 13;

                        // Two cavelings are placed inside the +8000 block at (8372,8086) and
                        // (8283,8184).
                        NPC xCutawayCave = _EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_Caveling_Wallpaper, new Vector2(372, 86) + v2Multiplier);
                        NPC xCaveTrader = _EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_Caveling_Phase, new Vector2(283, 184) + v2Multiplier);
                    }
                    else
                    {
                        // The unbuilt cinema has a sign regardless of bOvergrown, like the unbuilt
                        // arena and clock tower.
                        LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_Cinema.col", liCollidersOut);

                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1400, 477), SortedAnimated.SortedAnimatedEffects.ArcadiaSign01,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                        xFlagInteractionSign =
                            Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign, new Vector2(1129, 449)) as FlagInteractionTrigger;

                        xFlagInteractionSign.SetInfo(new BoxCollider(new Rectangle(1387, 475, 26, 10)), 0, FlagCodex.FlagID._Roguelike_Improvement_Cinema, 0);
                        xFlagInteractionSign.bClientForwardOnly = false;
                        xFlagInteractionSign.bIsPlate = true;
                    }
                }
                else
                {
                    // The right side is still forested: its collider file and forest sprites load
                    // in every state. A sign appears only once cavelings are hired and the town is
                    // not overgrown.
                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_TreesRight.col", liCollidersOut);

                    Program.game._LevelLoading_LoadElmevoSpriteFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/arcadiarework_rightforest.gsf", bStaticOnly, Vector2.Zero, out iSpriteCount);

                    if (!bOvergrown)
                    {
                        // With cavelings hired, the sign lets players clear the trees. Without
                        // them, the colliders around the sign spot are switched off instead.
                        if (bCavelingsHired)
                        {
                            _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1252, 325), SortedAnimated.SortedAnimatedEffects.ArcadiaSign01,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                            xFlagInteractionSign =
                                Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign, new Vector2(1129, 449)) as FlagInteractionTrigger;

                            // The plate is a 26 by 10 box at (1240,322), inside the rectangle the
                            // else branch clears.
                            xFlagInteractionSign.SetInfo(new BoxCollider(new Rectangle(1240, 322, 26, 10)), 0, FlagCodex.FlagID._Roguelike_Improvement_RightTreesCleared, 0);
                            xFlagInteractionSign.bClientForwardOnly = false;
                            xFlagInteractionSign.bIsPlate = true;
                        }
                        else
                        {
                            // Without hired cavelings, the list built so far is registered at once
                            // and cleared. That lets the pass below see these colliders, and keeps
                            // the final registration from adding them a second time. Colliders
                            // loaded after this point wait in the list until the end as usual.
                            for (int i = 0; i < liCollidersOut.Count; i++)
                                xCollisionMaster.RegisterStaticCollider(liCollidersOut[i]);
                            liCollidersOut.Clear();

                            // Walks backwards over the whole static list, which includes colliders
                            // registered earlier in this method, not just this file's. Only
                            // BoxColliders are tested. Any whose WorldPosition point lies in x
                            // 1236 to 1273, y 311 to 337 is switched off. That rectangle contains
                            // the right-trees sign plate's spot at (1240,322).
                            for (int i = xCollisionMaster.lxStaticColliders.Count - 1; i >= 0; i--)
                            {
                                Collider xCollider = xCollisionMaster.lxStaticColliders[i];
                                if (xCollider is BoxCollider)
                                {
                                    Rectangle xCloneRect = new Rectangle(
                                        1236, 311, 38, 27
                                        );
                                    // Rectangle.Contains counts the left and top edges as inside
                                    // and the right and bottom edges as outside. A point at x 1274
                                    // or y 338 is therefore not matched.
                                    if (xCloneRect.Contains(Utility.Vector2ToPoint(xCollider.WorldPosition)))
                                    {
                                        // The collider is switched off rather than removed, so the
                                        // list indexes stay valid during the loop.
                                        xCollider.bIsActive = false;
                                    }
                                }
                            }
                        }
                    }
                }

                //Bottom Forest
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_BottomTreesCleared))
                {
                    #region Farm

                    // The built farm adds fences, hay, houses, a gate, the farmer's trigger, and
                    // extra staff that depend on the pet level.
                    if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Farm))
                    {
                        LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Built_Farm.col", liCollidersOut);

                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Farm_FenceBot", //png
                                new Vector2(616, 829),
                                new Vector2(4, 15),
                                0);
                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Farm_FenceLeft", //png
                                new Vector2(625, 630),
                                new Vector2(13, 31),
                                0);
                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Farm_FenceRight", //png
                                new Vector2(851, 766),
                                new Vector2(3, 15),
                                0);
                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Farm_Hay", //png
                                new Vector2(634, 640),
                                new Vector2(0, 0),
                                0);
                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Farm_HouseLeft", //png
                                new Vector2(797, 676),
                                new Vector2(104, 121),
                                0);
                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Farm_HouseRight", //png
                                new Vector2(905, 762),
                                new Vector2(78, 205),
                                0);

                        // The gate effect is stored on the bagman at (656,630) with virtual height
                        // 2. The gate colliders below also go into the bagman's
                        // lcolFarmGateColliders, so the bagman holds the gate and its colliders
                        // together.
                        xArcadiaBagman.xFarmGate = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(656, 630), SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_FarmGate,
                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        xArcadiaBagman.xFarmGate.xRenderComponent.fVirtualHeight = 2;

                        Collider colGate;
                        // A closed gate is one 59 by 4 bar from (634,627) across the opening. An
                        // open gate switches the effect to animation 2 and adds two 10 by 23 posts
                        // at x 635 and 681, leaving 645 to 681 free between them.
                        if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_FarmGateClosed))
                        {
                            // Registered at once, not through liCollidersOut, so the collider is
                            // live and also referenced by the bagman.
                            colGate = new BoxCollider(634, 627, 59, 4);
                            xCollisionMaster.RegisterStaticCollider(colGate);
                            xArcadiaBagman.lcolFarmGateColliders.Add(colGate);
                        }
                        else
                        {
                            // The default animation shows the closed gate; only the open case
                            // switches animation.
                            xArcadiaBagman.xFarmGate.xRenderComponent.AsAnimated().SwitchAnimation(2);

                            colGate = new BoxCollider(635, 627, 10, 23);
                            xCollisionMaster.RegisterStaticCollider(colGate);
                            xArcadiaBagman.lcolFarmGateColliders.Add(colGate);

                            colGate = new BoxCollider(681, 627, 10, 23);
                            xCollisionMaster.RegisterStaticCollider(colGate);
                            xArcadiaBagman.lcolFarmGateColliders.Add(colGate);
                        }

                        // The gate plate covers 60 by 54 from (638,600), across the gate line at y
                        // 627. Direction is not enforced and bClientForwardOnly is true, unlike
                        // the building signs. It carries FarmGateClosed, with 4 where the building
                        // signs pass 0.
                        FlagInteractionTrigger xFarmTrigger =
                            _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign, Vector2.Zero) as FlagInteractionTrigger;
                        xFarmTrigger.SetInfo(new BoxCollider(new Rectangle(638, 600, 60, 54)), 4, FlagCodex.FlagID._Roguelike_FarmGateClosed, 0);
                        xFarmTrigger.bIsPlate = true;
                        xFarmTrigger.bEnforceDirection = false;
                        xFarmTrigger.bClientForwardOnly = true;

                        // The +10000 block holds the farm shop, where the farm crates and counter
                        // near the end are placed too.
                        Vector2 v2FarmInside = new Vector2(10000, 10000);

                        if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Fields_FarmerOak))
                            xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Fields_FarmerOak);
                        // (332,148) lands at (10332,10148), beside the farm counter static at
                        // (10310,10151). His interaction radius is raised to 30.
                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Fields_FarmerOak, new Vector2(332, 148) + v2FarmInside);
                        xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fields_FarmerOak] = xNewNPC;
                        (xNewNPC.colInteractCollider as SphereCollider).fRadius = 30;

                        // The pet level of the main character's connection decides the extra farm
                        // staff. The tests are cumulative: level 4 spawns the farmer girl, the pet
                        // manager and the farmer guy. Level 2 also adds the egg table and its
                        // three plates.
                        if (CAS.RogueLikeSession.dibyPetAmountLevel[xGameSessionData.xMainCharacter.iConnectionIdentifier] >= 2)
                        {
                            if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Fields_FarmerGirl))
                                xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Fields_FarmerGirl);
                            // The farmer girl stands at (10416,10154), just below the egg table,
                            // in animation 12.
                            xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Fields_FarmerGirl, new Vector2(416, 154) + v2FarmInside);
                            xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fields_FarmerGirl] = xNewNPC;
                            xNewNPC.xRenderComponent.SwitchAnimation(12);

                            // The egg table static goes to (10426,10118) with a zero second
                            // vector.
                            _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/FarmEggTableTrio", //png
                                    new Vector2(426, 118) + v2FarmInside,
                                    new Vector2(0, 0),
                                    0);

                            // Three egg plates, each 20 by 20, at x 10432, 10459 and 10486 (27
                            // apart) and y 10133. All carry EggInspect, with last arguments 0, 1
                            // and 2 to tell them apart. Direction is enforced on these, unlike the
                            // gate plate.
                            xFarmTrigger = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign, Vector2.Zero) as FlagInteractionTrigger;
                            xFarmTrigger.SetInfo(new BoxCollider(new Rectangle(10432, 10133, 20, 20)), 0, FlagCodex.FlagID._Roguelike_EggInspect, 0);
                            xFarmTrigger.bIsPlate = true;
                            xFarmTrigger.bEnforceDirection = true;
                            xFarmTrigger.bClientForwardOnly = false;

                            xFarmTrigger = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign, Vector2.Zero) as FlagInteractionTrigger;
                            xFarmTrigger.SetInfo(new BoxCollider(new Rectangle(10459, 10133, 20, 20)), 0, FlagCodex.FlagID._Roguelike_EggInspect, 1);
                            xFarmTrigger.bIsPlate = true;
                            xFarmTrigger.bEnforceDirection = true;
                            xFarmTrigger.bClientForwardOnly = false;

                            xFarmTrigger = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign, Vector2.Zero) as FlagInteractionTrigger;
                            xFarmTrigger.SetInfo(new BoxCollider(new Rectangle(10486, 10133, 20, 20)), 0, FlagCodex.FlagID._Roguelike_EggInspect, 2);
                            xFarmTrigger.bIsPlate = true;
                            xFarmTrigger.bEnforceDirection = true;
                            xFarmTrigger.bClientForwardOnly = false;

                            // A solid 111 by 39 box from (10414,10108) blocks the egg table. It is
                            // registered directly, so it does not go into liCollidersOut.
                            xCollisionMaster.RegisterStaticCollider(new BoxCollider(10414, 10108, 111, 39));
                        }
                        // At pet level 3 or above, the pet manager stands outdoors at (744,700),
                        // near the farm houses.
                        if (CAS.RogueLikeSession.dibyPetAmountLevel[xGameSessionData.xMainCharacter.iConnectionIdentifier] >= 3)
                        {
                            if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Fields_PetManager))
                                xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Fields_PetManager);
                            // Stored by type so it can be found later. No animation switch
                            // follows.
                            xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Fields_PetManager, new Vector2(744, 700));
                            xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fields_PetManager] = xNewNPC;
                        }
                        // Level 4 adds the farmer guy outdoors at (954,784).
                        if (CAS.RogueLikeSession.dibyPetAmountLevel[xGameSessionData.xMainCharacter.iConnectionIdentifier] >= 4)
                        {
                            if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Fields_FarmerGuy))
                                xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Fields_FarmerGuy);
                            xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Fields_FarmerGuy, new Vector2(954, 784));
                            xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fields_FarmerGuy] = xNewNPC;
                        }
                    }
                    else
                    {
                        // The unbuilt farm loads its collider and sprite files, two sticks, a
                        // ground piece and a sign, with no overgrown check.
                        LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_Farm.col", liCollidersOut);
                        Program.game._LevelLoading_LoadElmevoSpriteFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_Farm.gsf", bStaticOnly, Vector2.Zero, out iSpriteCount);

                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/Farm_Stick", //png
                                new Vector2(807, 633),
                                new Vector2(8, 19),
                                0);
                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/Farm_Stick", //png
                                new Vector2(750, 680),
                                new Vector2(8, 19),
                                0);
                        // A ground-level piece with -10 as the last argument, like the aquarium
                        // and bank ground pieces.
                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/Farm_GroundStuff", //png
                                new Vector2(739, 610),
                                new Vector2(0, 0),
                                -10);

                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(810, 682), SortedAnimated.SortedAnimatedEffects.ArcadiaSign01,
                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                        xFlagInteractionSign =
                            Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign, new Vector2(1129, 449)) as FlagInteractionTrigger;

                        xFlagInteractionSign.SetInfo(new BoxCollider(new Rectangle(798, 679, 26, 10)), 0, FlagCodex.FlagID._Roguelike_Improvement_Farm, 0);
                        xFlagInteractionSign.bClientForwardOnly = false;
                        xFlagInteractionSign.bIsPlate = true;
                    }
                    #endregion

                    #region Aquarium

                    // The built aquarium adds colliders, the building, a water roof, ten ambient
                    // fish, and residents in the +7000 block.
                    if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Aquarium))
                    {
                        // Built_Aquarium.col has no matching sprite file here; the building is one
                        // static.
                        LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Built_Aquarium.col", liCollidersOut);

                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Aquarium_Building", //png
                                new Vector2(1097, 762),
                                new Vector2(54, 205),
                                0);

                        //water
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1104, 566),
                            SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_WaterAquariumRoof, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = 200;

                        //fish
                        int iRows = 5;
                        // The fish rows split 90 pixels into 5 rows of 18. Row i gets y = 575 +
                        // 18i plus a random 0 to 17, so rows never overlap; row 2, for example,
                        // falls between 611 and 628. The spacing uses integer division: iRows 4
                        // would give 22 and leave 2 pixels unused.
                        int iOpenFishSpaceY = 90;
                        int iFishSpacingY = iOpenFishSpaceY / iRows;
                        for (int i = 0; i < iRows; i++)
                        {
                            // These draws use CAS.RandomInVisual, not the seeded generators, so
                            // the fish layout can differ between loads with the same seed.
                            int j = 575 + i * iFishSpacingY + CAS.RandomInVisual.Next(iFishSpacingY);
                            bool bLeft = true;

                            // In the first loop, fish start at x 1158 (1116 + 42) and SetInfo gets
                            // false. In the second loop they start at 1116 and get true. The cast
                            // requires the spawned object to be an AmbientFish.
                            AmbientFish xFish = (AmbientFish)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._AmbientFish,
                                new Vector2(1116 + (bLeft ? 42 : 0), j));
                            // Speed is 0.13 plus up to 0.04 from NextDouble, so every fish moves
                            // at between 0.13 and 0.17.
                            xFish.SetInfo(200, !bLeft, 0.13f + 0.04f * (float)CAS.RandomInVisual.NextDouble());
                            xFish.xRenderComponent.fVirtualHeight = 200;
                        }
                        // The same five rows again, each with its own random offset, so each row
                        // holds one fish from each loop.
                        for (int i = 0; i < iRows; i++)
                        {
                            int j = 575 + i * iFishSpacingY + CAS.RandomInVisual.Next(iFishSpacingY);
                            bool bLeft = false;

                            AmbientFish xFish = (AmbientFish)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._AmbientFish,
                                new Vector2(1116 + (bLeft ? 42 : 0), j));
                            xFish.SetInfo(200, !bLeft, 0.13f + 0.04f * (float)CAS.RandomInVisual.NextDouble());
                            xFish.xRenderComponent.fVirtualHeight = 200;
                        }

                        if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Evergrind_Haddock))
                            xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Evergrind_Haddock);
                        // (403,236) lands at (7403,7236), beside the aquarium counter static at
                        // (7389,7205). His interaction radius is raised to 35.
                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Evergrind_Haddock, new Vector2(403, 236) + new Vector2(7000, 7000));
                        xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Haddock] = xNewNPC;
                        xNewNPC.xRenderComponent.SwitchAnimation(110);
                        (xNewNPC.colInteractCollider as SphereCollider).fRadius = 35;

                        //fish
                        if (xArcadiaBagman.xBigAquarium.lxFishesInTank.Count > 0)
                        {
                            // The fisher girl comes only once the bagman's big aquarium holds at
                            // least one fish.
                            if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Winterland_FisherGirl))
                                xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Winterland_FisherGirl);
                            // She stands at (7413,7131), 105 pixels above the aquarium keeper, and
                            // turns to the player when talked to.
                            xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Winterland_FisherGirl, new Vector2(413, 131) + new Vector2(7000, 7000));
                            xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Winterland_FisherGirl] = xNewNPC;
                            xNewNPC.xRenderComponent.SwitchAnimation(2);
                            xNewNPC.bLookAtPlayerAtInteraction = true;
                        }
                    }
                    else
                    {
                        LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_Aquarium.col", liCollidersOut);
                        Program.game._LevelLoading_LoadElmevoSpriteFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_Aquarium.gsf", bStaticOnly, Vector2.Zero, out iSpriteCount);

                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/Aquarium_Crates", //png
                                new Vector2(1069, 670),
                                new Vector2(28, 37),
                                0);

                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/Aquarium_GroundStuff", //png
                                new Vector2(1062, 689),
                                new Vector2(0, 0),
                                -10);

                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1096, 699), SortedAnimated.SortedAnimatedEffects.ArcadiaSign01,
                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                        xFlagInteractionSign =
                            Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign, new Vector2(1129, 449)) as FlagInteractionTrigger;

                        xFlagInteractionSign.SetInfo(new BoxCollider(new Rectangle(1084, 696, 26, 10)), 0, FlagCodex.FlagID._Roguelike_Improvement_Aquarium, 0);
                        xFlagInteractionSign.bClientForwardOnly = false;
                        xFlagInteractionSign.bIsPlate = true;
                    }
                    #endregion

                    #region Bank

                    // The built bank adds colliders, the building, and three NPCs in the +6000
                    // block.
                    if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Bank))
                    {
                        LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Built_Bank.col", liCollidersOut);

                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Bank_Building", //png
                                new Vector2(1240, 763),
                                new Vector2(33, 206),
                                0);

                        // The bank NPCs use the +6000 block, shared with the bank furniture near
                        // the end. The two at x 6235 get interaction radius 40.
                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.RogueLike_MayorRich, new Vector2(320, 104) + new Vector2(6000, 6000));
                        xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.RogueLike_MayorRich] = xNewNPC;
                        xNewNPC.xRenderComponent.SwitchAnimation(2);

                        // (235,277) lands at (6235,6277). The third NPC stands 146 pixels above
                        // him at the same x.
                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.RogueLike_MayorHobo, new Vector2(235, 277) + new Vector2(6000, 6000));
                        xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.RogueLike_MayorHobo] = xNewNPC;
                        xNewNPC.xRenderComponent.SwitchAnimation(1);
                        (xNewNPC.colInteractCollider as SphereCollider).fRadius = 40;

                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.RogueLike_MayorMiddle, new Vector2(235, 131) + new Vector2(6000, 6000));
                        xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.RogueLike_MayorMiddle] = xNewNPC;
                        xNewNPC.xRenderComponent.SwitchAnimation(1);
                        (xNewNPC.colInteractCollider as SphereCollider).fRadius = 40;
                    }
                    else
                    {
                        // The unbuilt bank has a sign regardless of bOvergrown.
                        LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_Bank.col", liCollidersOut);
                        Program.game._LevelLoading_LoadElmevoSpriteFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_Bank.gsf", bStaticOnly, Vector2.Zero, out iSpriteCount);

                        // The ground piece is at (1283,650), near the sign effect at (1306,695).
                        _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/Bank_GroundStuff", //png
                                new Vector2(1283, 650),
                                new Vector2(0, 0),
                                -10);
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1306, 695), SortedAnimated.SortedAnimatedEffects.ArcadiaSign01,
                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                        xFlagInteractionSign =
                            Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign, new Vector2(1129, 449)) as FlagInteractionTrigger;

                        xFlagInteractionSign.SetInfo(new BoxCollider(new Rectangle(1294, 693, 26, 10)), 0, FlagCodex.FlagID._Roguelike_Improvement_Bank, 0);
                        xFlagInteractionSign.bClientForwardOnly = false;
                        xFlagInteractionSign.bIsPlate = true;
                    }
                    #endregion
                }
                else
                {
                    // The bottom side is still forested: its collider file and forest sprites load
                    // in every state. A sign appears only once cavelings are hired and the town is
                    // not overgrown.
                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_TreesBottom.col", liCollidersOut);

                    Program.game._LevelLoading_LoadElmevoSpriteFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/arcadiarework_bottomforest.gsf", bStaticOnly, Vector2.Zero, out iSpriteCount);

                    if (!bOvergrown)
                    {
                        // The same choice as on the right side: hired cavelings get a clearing
                        // sign, and otherwise nearby box colliders are switched off.
                        if (bCavelingsHired)
                        {
                            _EffectMaster_AddEffect(new SortedAnimated(new Vector2(1068, 590), SortedAnimated.SortedAnimatedEffects.ArcadiaSign01,
                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                            xFlagInteractionSign =
                                Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign,
                                    new Vector2(1129, 449)) as FlagInteractionTrigger;

                            xFlagInteractionSign.SetInfo(new BoxCollider(new Rectangle(1055, 587, 26, 10)), 0,
                                FlagCodex.FlagID._Roguelike_Improvement_BottomTreesCleared, 0);
                            xFlagInteractionSign.bClientForwardOnly = false;
                            xFlagInteractionSign.bIsPlate = true;
                        }
                        else
                        {
                            // The same early registration and clear as on the right side. Any
                            // collider files loaded between the two early passes are registered
                            // here rather than at the end.
                            for (int i = 0; i < liCollidersOut.Count; i++)
                                xCollisionMaster.RegisterStaticCollider(liCollidersOut[i]);
                            liCollidersOut.Clear();

                            // The same backward pass, for the rectangle x 1054 to 1083, y 581 to
                            // 596, which contains the bottom-trees sign plate's spot at
                            // (1055,587). Colliders switched off by the right-side pass are tested
                            // again and stay off.
                            for (int i = xCollisionMaster.lxStaticColliders.Count - 1; i >= 0; i--)
                            {
                                Collider xCollider = xCollisionMaster.lxStaticColliders[i];
                                if (xCollider is BoxCollider)
                                {
                                    Rectangle xCloneRect = new Rectangle(
                                        1054, 581, 30, 16
                                        );
                                    if (xCloneRect.Contains(Utility.Vector2ToPoint(xCollider.WorldPosition)))
                                    {
                                        xCollider.bIsActive = false;
                                    }
                                }
                            }
                        }
                    }
                }
                // When neither side is cleared, the combined forest sprites and colliders load in
                // addition to each side's own forest files.
                if (!xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_BottomTreesCleared)
                    && !xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_RightTreesCleared))
                {
                    // Runs after both side sections, so in the no-caveling case these colliders
                    // are still in the list and are only registered at the end, untouched by the
                    // deactivation passes.
                    Program.game._LevelLoading_LoadElmevoSpriteFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/arcadiarework_comboforest.gsf", bStaticOnly, Vector2.Zero, out iSpriteCount);

                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_TreesCombo.col", liCollidersOut);
                }

                //Bridge
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_BridgeBuilt))
                {
                    // The built bridge loads its colliders and three statics: a ground piece, plus
                    // an under and an over piece 35 pixels apart.
                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Built_Bridge.col", liCollidersOut);

                    // The bridge ground uses -20 as the last argument, like the unbuilt arena
                    // ground.
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Bridge_Ground", //png
                            new Vector2(501, 446),
                            new Vector2(0, 0),
                            -20);
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Bridge_Under", //png
                            new Vector2(529, 447),
                            new Vector2(13, 22),
                            0);
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Bridge_Over", //png
                            new Vector2(529, 482),
                            new Vector2(13, 23),
                            0);
                }
                else
                {
                    // The unbuilt bridge collider file and wreck statics load in every state; only
                    // the sign depends on bOvergrown and the cavelings.
                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_Bridge.col", liCollidersOut);
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/Bridge_whole", //png
                            new Vector2(528, 445),
                            new Vector2(12, 20),
                            0);

                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/Bridge_botright", //png
                            new Vector2(613, 480),
                            new Vector2(5, 21),
                            0);

                    // The same three-way choice as the tree sides: no sign when overgrown, a sign
                    // with cavelings, and the collider pass without them.
                    if (!bOvergrown)
                    {
                        if (bCavelingsHired)
                        {
                            _EffectMaster_AddEffect(new SortedAnimated(new Vector2(636, 461), SortedAnimated.SortedAnimatedEffects.ArcadiaSign01,
                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                            xFlagInteractionSign =
                                Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign, new Vector2(1129, 449)) as FlagInteractionTrigger;

                            xFlagInteractionSign.SetInfo(new BoxCollider(new Rectangle(623, 459, 26, 10)), 0, FlagCodex.FlagID._Roguelike_Improvement_BridgeBuilt, 0);
                            xFlagInteractionSign.bClientForwardOnly = false;
                            xFlagInteractionSign.bIsPlate = true;
                        }
                        else
                        {
                            // The same early registration and clear again, followed by the bridge
                            // rectangle.
                            for (int i = 0; i < liCollidersOut.Count; i++)
                                xCollisionMaster.RegisterStaticCollider(liCollidersOut[i]);
                            liCollidersOut.Clear();

                            for (int i = xCollisionMaster.lxStaticColliders.Count - 1; i >= 0; i--)
                            {
                                Collider xCollider = xCollisionMaster.lxStaticColliders[i];
                                if (xCollider is BoxCollider)
                                {
                                    // The rectangle covers x 627 to 646 and y 454 to 467. It
                                    // overlaps the bridge sign plate box from (623,459) that the
                                    // hired branch uses.
                                    Rectangle xCloneRect = new Rectangle(
                                        627, 454, 20, 14
                                        );
                                    if (xCloneRect.Contains(Utility.Vector2ToPoint(xCollider.WorldPosition)))
                                    {
                                        xCollider.bIsActive = false;
                                    }
                                }
                            }
                        }
                    }
                }

                // Assigned only when the high-score display is created below.
                StatuePlayerDisplayRC xStatueDisplay;
                // The built statue adds colliders, the pillar and bush statics, the stone cutter
                // and, after the FirstThaiChar quest, a player statue.
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Statue))
                {
                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Built_Statue.col", liCollidersOut);

                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Statue_BigPillar", //png
                        new Vector2(431, 364),
                        new Vector2(18, 42),
                        0);

                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Statue_BackBush", //png
                        new Vector2(391, 356),
                        new Vector2(19, 43),
                        0);


                    if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Evergrind_StoneCutter))
                        xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Evergrind_StoneCutter);
                    // The stone cutter starts at (424,381), in front of the big pillar at
                    // (431,364), in animation 1.
                    xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Evergrind_StoneCutter, new Vector2(424, 381));
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_StoneCutter] = xNewNPC;
                    xNewNPC.xRenderComponent.SwitchAnimation(1);


                    if (CAS.WorldRogueLikeData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_FirstThaiChar))
                    {
                        //statue #0 player
                        if (xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[0].iScore > 0 &&
                            xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[0].xDisplay != null)
                        {
                            // Shows high-score entry 0, created only when its score is positive
                            // and it has a display. The [0] index is read directly, so the list
                            // must hold at least one entry here. The display is drawn at
                            // (431,335), 29 pixels above the big pillar static, through the sorted
                            // render list.
                            xStatueDisplay = new StatuePlayerDisplayRC(
                                xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[0].xDisplay,
                                new Vector2(431, 335));
                            // A virtual height of 30, set before the component is registered.
                            xStatueDisplay.fVirtualHeight = 30;
                            xRenderMaster.RegisterSortedRenderComponent(xStatueDisplay);
                        }

                        // The stone cutter moves to (366,439) once the quest is completed, whether
                        // or not the statue display was created.
                        xNewNPC.xTransform.v2Pos = new Vector2(366, 439);
                    }
                }
                else
                {
                    // The unbuilt statue loads its collider file in every state; its sign is left
                    // out of overgrown towns.
                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_Statue.col", liCollidersOut);

                    if (!bOvergrown)
                    {
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(432, 372), SortedAnimated.SortedAnimatedEffects.ArcadiaSign01,
                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                        xFlagInteractionSign =
                            Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign, new Vector2(1129, 449)) as FlagInteractionTrigger;

                        xFlagInteractionSign.SetInfo(new BoxCollider(new Rectangle(420, 370, 26, 10)), 0, FlagCodex.FlagID._Roguelike_Improvement_Statue, 0);
                        xFlagInteractionSign.bClientForwardOnly = false;
                        xFlagInteractionSign.bIsPlate = true;
                    }
                }


                // The built fae tree adds the tree static, up to five fae NPCs (three of them
                // quest-gated), and five effects.
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_FaeTree))
                {
                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Built_FaeTree.col", liCollidersOut);

                    // The tree static's second vector (173,217) is the largest in this method.
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/FaeTree_Tree", //png
                        new Vector2(307, 380),
                        new Vector2(173, 217),
                        0);

                    if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Fae_Autumn_FrozenGuy_Vavani))
                        xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Fae_Autumn_FrozenGuy_Vavani);
                    // The fae residents share animation 2 and an interaction radius of 10. Each
                    // gets its own fPassedTicks start value (8, 16, 22, 28, 32), which offsets
                    // them from one another.
                    xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Autumn_FrozenGuy_Vavani, new Vector2(275, 406));
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Autumn_FrozenGuy_Vavani] = xNewNPC;
                    xNewNPC.bLookAtPlayerAtInteraction = true;
                    xNewNPC.xRenderComponent.SwitchAnimation(2);
                    // fPassedTicks is set after SwitchAnimation. Reversing the order could let the
                    // switch reset the value.
                    xNewNPC.xRenderComponent.fPassedTicks = 8;
                    (xNewNPC.colInteractCollider as SphereCollider).fRadius = 10;

                    // Each quest-gated fae is added only when its quest is completed. The one here
                    // needs DanceOffTunic.
                    if (xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_DanceOffTunic))
                    {
                        if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Fae_Biline))
                            xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Fae_Biline);

                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Biline, new Vector2(292, 407));
                        xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Biline] = xNewNPC;
                        xNewNPC.xRenderComponent.SwitchAnimation(2);
                        (xNewNPC.colInteractCollider as SphereCollider).fRadius = 10;
                        xNewNPC.xRenderComponent.fPassedTicks = 16;
                    }

                    // The spectator is always spawned with the tree. Its presentation check comes
                    // after the spawn, and the result is the same as checking first.
                    xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Autumn_Spectator, new Vector2(214, 401));
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Autumn_Spectator] = xNewNPC;
                    xNewNPC.bLookAtPlayerAtInteraction = true;
                    xNewNPC.xRenderComponent.SwitchAnimation(2);
                    (xNewNPC.colInteractCollider as SphereCollider).fRadius = 10;
                    xNewNPC.xRenderComponent.fPassedTicks = 22;
                    if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Fae_Autumn_Spectator))
                        xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Fae_Autumn_Spectator);

                    // Needs ParrotInWishingWell; this fae stands at (201,409), the far left of the
                    // group.
                    if (xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_ParrotInWishingWell))
                    {
                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Winato, new Vector2(201, 409));
                        xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Winato] = xNewNPC;
                        xNewNPC.bLookAtPlayerAtInteraction = true;
                        xNewNPC.xRenderComponent.SwitchAnimation(2);
                        (xNewNPC.colInteractCollider as SphereCollider).fRadius = 10;
                        xNewNPC.xRenderComponent.fPassedTicks = 28;
                        if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Fae_Winato))
                            xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Fae_Winato);
                    }

                    // Needs BigLovesHuts; this fae stands at (229,407), between the spectator and
                    // the first fae.
                    if (xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_BigLovesHuts))
                    {
                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Mesido, new Vector2(229, 407));
                        xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Mesido] = xNewNPC;
                        xNewNPC.bLookAtPlayerAtInteraction = true;
                        xNewNPC.xRenderComponent.SwitchAnimation(2);
                        (xNewNPC.colInteractCollider as SphereCollider).fRadius = 10;
                        xNewNPC.xRenderComponent.fPassedTicks = 32;
                        if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Fae_Mesido))
                            xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Fae_Mesido);
                    }

                    // Five effects on the tree. The three seasonal popups and the sleeping one use
                    // virtual height 1000; the broom one uses 25.
                    Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(new Vector2(335, 240), SortedAnimated.SortedAnimatedEffects._Unique_SantaFae_Popup_Autumn, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = 1000;

                    Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(new Vector2(199, 225), SortedAnimated.SortedAnimatedEffects._Unique_SantaFae_Popup_Winter, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = 1000;

                    Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(new Vector2(283, 191), SortedAnimated.SortedAnimatedEffects._Unique_SantaFae_Popup_Spring, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = 1000;

                    Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(new Vector2(175, 363), SortedAnimated.SortedAnimatedEffects._Unique_SantaFae_BroomFae, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = 25;

                    Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(new Vector2(344, 366), SortedAnimated.SortedAnimatedEffects._Unique_SantaFae_Sleeping, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = 1000;
                }
                else
                {
                    // The unbuilt fae tree shows its sprout, sign effect and plate in every state,
                    // with no overgrown check.
                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_FaeTree.col", liCollidersOut);

                    // The sprout sits at (243,389), 15 pixels below the sign effect at (243,374).
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Unbuilt/FaeTree_Sprout", //png
                            new Vector2(243, 389),
                            new Vector2(10, 11),
                            0);

                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(243, 374), SortedAnimated.SortedAnimatedEffects.ArcadiaSign01,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                    xFlagInteractionSign =
                        Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign, new Vector2(1129, 449)) as FlagInteractionTrigger;

                    xFlagInteractionSign.SetInfo(new BoxCollider(new Rectangle(230, 372, 26, 10)), 0, FlagCodex.FlagID._Roguelike_Improvement_FaeTree, 0);
                    xFlagInteractionSign.bClientForwardOnly = false;
                    xFlagInteractionSign.bIsPlate = true;
                }

                // The built dojo adds the building, two training statics, a dojo bagman and two
                // MasterJi NPCs in the +9000 area.
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Dojo))
                {
                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Built_Dojo.col", liCollidersOut);

                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Dojo_Building", //png
                            new Vector2(449, 656),
                            new Vector2(81, 203),
                            0);

                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Dojo_DummyOutside", //png
                            new Vector2(483, 682),
                            new Vector2(18, 36),
                            0);

                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Dojo_TargetOutside", //png
                            new Vector2(417, 683),
                            new Vector2(16, 32),
                            0);

                    // The dojo bagman is added under id 6.
                    _EntityMaster_AddBagman(new Bagmen.ArcadiaDojoBagman(), 6);

                    // (320,157) lands at (9320,9157). The counter box registered below spans this
                    // spot.
                    xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Evergrind_MasterJi, new Vector2(320, 157) + new Vector2(9000, 9000));
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_MasterJi] = xNewNPC;
                    xNewNPC.xRenderComponent.SwitchAnimation(100);
                    // He stands inside the counter's box, so he is talked to from across it, as
                    // the bank's mayors behind their table are.
                    (xNewNPC.colInteractCollider as SphereCollider).fRadius = 40;
                    // A 50 by 30 counter box from (9295,9143), registered directly rather than
                    // through liCollidersOut.
                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(9295, 9143, 50, 30));
                    // Runs exactly once (i = 0). It places a second MasterJi at (320,157) +
                    // (10000,9000), with network position and animation sync with the server
                    // turned off.
                    for (int i = 0; i < 1; i++)
                    {
                        xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Evergrind_MasterJi, new Vector2(320, 157) + new Vector2(9000 + (i + 1) * 1000, 9000));
                        xNewNPC.bSyncNetworkPosition = false;
                        xNewNPC.bSyncAnimationWithServer = false;
                        xNewNPC.xRenderComponent.SwitchAnimation(100);
                        xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou] = xNewNPC;
                    }
                }
                else
                {
                    // The unbuilt dojo loads its collider and sprite files in every state; its
                    // sign is left out of overgrown towns.
                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_Dojo.col", liCollidersOut);
                    Program.game._LevelLoading_LoadElmevoSpriteFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_Dojo.gsf", bStaticOnly, Vector2.Zero, out iSpriteCount);

                    if (!bOvergrown)
                    {
                        _EffectMaster_AddEffect(new SortedAnimated(new Vector2(451, 700), SortedAnimated.SortedAnimatedEffects.ArcadiaSign01,
                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                        xFlagInteractionSign =
                            Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign, new Vector2(1129, 449)) as FlagInteractionTrigger;

                        xFlagInteractionSign.SetInfo(new BoxCollider(new Rectangle(438, 698, 26, 10)), 0, FlagCodex.FlagID._Roguelike_Improvement_Dojo, 0);
                        xFlagInteractionSign.bClientForwardOnly = false;
                        xFlagInteractionSign.bIsPlate = true;
                    }
                }




                // The built park adds garden statics, the fountain with its sound, the old lady
                // and, after her quest, the birds. It is also the condition for the PinMaster near
                // the top.
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_Park))
                {
                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Built_Park.col", liCollidersOut);

                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Garden_BenchesBot", //png
                            new Vector2(223, 613),
                            new Vector2(5, 8),
                            0);
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Garden_BushBot", //png
                            new Vector2(248, 670),
                            new Vector2(13, 27),
                            0);
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Garden_BushTop", //png
                            new Vector2(274, 501),
                            new Vector2(39, 33),
                            0);
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Garden_BushTopLeft", //png
                            new Vector2(190, 539),
                            new Vector2(31, 29),
                            0);

                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Garden_FlowersBotRight", //png
                            new Vector2(325, 662),
                            new Vector2(11, 30),
                            0);
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Garden_FlowersTopLeft", //png
                            new Vector2(324, 515),
                            new Vector2(19, 33),
                            0);
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Garden_FlowersTopRight", //png
                            new Vector2(220, 521),
                            new Vector2(11, 26),
                            0);

                    // The sand path uses -40 as its last argument, the lowest value in this
                    // method.
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Garden_SandPath", //png
                            new Vector2(200, 651),
                            new Vector2(0, 0),
                            -40);

                    //extra world bleh
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Garden_BushBotLeftA", //png
                            new Vector2(178, 630),
                            new Vector2(19, 27),
                            0);
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Built/Garden_BushBotLeftB", //png
                            new Vector2(190, 641),
                            new Vector2(31, 38),
                            0);
                    // The tree static comes from a different sprite folder than the other park
                    // pieces.
                    _LoadObject_LoadArbitraryStatic("Sprites/Environment/Arcadia/tree02", //png
                            new Vector2(179, 595),
                            new Vector2(30, 67),
                            0);

                    // The fountain effect and its sound cue share the point (247,534).
                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(247, 534), SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_Fountain,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xSoundSystem.PlayCue("fountain_ambience", new Vector2(247, 534));

                    //girl npc
                    if (!xGlobalData.WorldRelevantData.henNPCSeen.Contains(NPCCodex.NPCTypes.Evergrind_OldLady))
                        xHUD.AddPendingNPCPresentation(NPCCodex.NPCTypes.Evergrind_OldLady);
                    // The old lady stands at (244,622) and is stored by type before her state is
                    // chosen.
                    xNewNPC = _EntityMaster_AddNPC(NPCCodex.NPCTypes.Evergrind_OldLady, new Vector2(244, 622));
                    xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_OldLady] = xNewNPC;
                    // Until ConfrontMayorInBunker is completed, she plays animation 100 and no
                    // birds are spawned. Afterwards she keeps her default animation and the birds
                    // appear.
                    if (!CAS.WorldRogueLikeData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID._RogueLikeQuest_ConfrontMayorInBunker))
                    {
                        xNewNPC.xRenderComponent.SwitchAnimation(100);
                    }
                    else
                    {
                        AmbientBird xBird;
                        // Two perched birds beside her, one brown and one white, with bDontFlyAway
                        // set. The casts require the spawned objects to be AmbientBirds.
                        xBird = (AmbientBird)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBird_Brown, new Vector2(233, 633));
                        // bDontFlyAway is set on these two only. The birds below use
                        // bReturnAfterFlyAway instead.
                        xBird.bDontFlyAway = true;
                        xBird.xRenderComponent.SwitchAnimation(0);
                        xBird = (AmbientBird)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBird_White, new Vector2(250, 633));
                        xBird.bDontFlyAway = true;
                        xBird.xRenderComponent.SwitchAnimation(1);

                        // A separate generator with the same seed. Bird colours and spots repeat
                        // for a given seed, whatever draws xRandomArcadiaContent made above.
                        Random xBirdRand = new Random(iSeed);
                        // Each group draws a fixed number of spots from its list without
                        // replacement, so no two birds in a group share a spot. The groups are 5
                        // of 13 town spots, 8 of 14 park spots, and 5 of 9 or 5 of 11 for the
                        // cleared areas. A group's loop count must not exceed its list size: once
                        // the list is empty, Next(0) returns 0 and indexing the list throws.
                        int iMaxBirds = 5;

                        List<Vector2> lv2BirdStart = new List<Vector2>();
                        lv2BirdStart.Add(new Vector2(976, 388));
                        lv2BirdStart.Add(new Vector2(1263, 533));
                        lv2BirdStart.Add(new Vector2(982, 418));
                        lv2BirdStart.Add(new Vector2(827, 262));
                        lv2BirdStart.Add(new Vector2(655, 295));
                        lv2BirdStart.Add(new Vector2(687, 324));
                        lv2BirdStart.Add(new Vector2(677, 532));
                        lv2BirdStart.Add(new Vector2(766, 528));
                        lv2BirdStart.Add(new Vector2(1044, 505));
                        lv2BirdStart.Add(new Vector2(1100, 287));
                        lv2BirdStart.Add(new Vector2(887, 342));
                        lv2BirdStart.Add(new Vector2(1036, 325));
                        lv2BirdStart.Add(new Vector2(1254, 458));

                        for (int i = 0; i < iMaxBirds; i++)
                        {
                            // The colour draw comes first, then the spot draw. Swapping them would
                            // change every bird for a given seed.
                            int iRand = xBirdRand.Next(2);
                            DynamicEnvironmentCodex.ObjectTypes envType = DynamicEnvironmentCodex.ObjectTypes.AmbientBird_Brown;
                            if (iRand == 1)
                                envType = DynamicEnvironmentCodex.ObjectTypes.AmbientBird_White;
                            // Next(Count) is always a valid index, since the list shrinks by one
                            // each pass.
                            int iSpot = xBirdRand.Next(lv2BirdStart.Count);
                            Vector2 v2Start = lv2BirdStart[iSpot];
                            xBird = (AmbientBird)_EntityMaster_AddDynamicEnvironment(envType, v2Start);
                            xBird.bReturnAfterFlyAway = true;
                            // Removing the used spot is what prevents two birds in the same group
                            // from sharing a point.
                            lv2BirdStart.RemoveAt(iSpot);
                        }

                        // The list is reused for the park group. The three extra birds here make 8
                        // draws from 14 spots.
                        lv2BirdStart.Clear();
                        lv2BirdStart.Add(new Vector2(413, 372));
                        lv2BirdStart.Add(new Vector2(449, 384));
                        lv2BirdStart.Add(new Vector2(412, 391));
                        lv2BirdStart.Add(new Vector2(292, 582));
                        lv2BirdStart.Add(new Vector2(310, 680));
                        lv2BirdStart.Add(new Vector2(155, 646));
                        lv2BirdStart.Add(new Vector2(369, 693));
                        lv2BirdStart.Add(new Vector2(430, 702));
                        lv2BirdStart.Add(new Vector2(190, 494));
                        lv2BirdStart.Add(new Vector2(228, 484));
                        lv2BirdStart.Add(new Vector2(191, 448));
                        lv2BirdStart.Add(new Vector2(237, 542));
                        lv2BirdStart.Add(new Vector2(222, 726));
                        lv2BirdStart.Add(new Vector2(273, 736));

                        // Uses iMaxBirds + 3, so raising iMaxBirds above 11 would exhaust this
                        // group's 14 spots.
                        for (int i = 0; i < iMaxBirds + 3; i++)
                        {
                            int iRand = xBirdRand.Next(2);
                            DynamicEnvironmentCodex.ObjectTypes envType = DynamicEnvironmentCodex.ObjectTypes.AmbientBird_Brown;
                            if (iRand == 1)
                                envType = DynamicEnvironmentCodex.ObjectTypes.AmbientBird_White;
                            int iSpot = xBirdRand.Next(lv2BirdStart.Count);
                            Vector2 v2Start = lv2BirdStart[iSpot];
                            xBird = (AmbientBird)_EntityMaster_AddDynamicEnvironment(envType, v2Start);
                            xBird.bReturnAfterFlyAway = true;
                            lv2BirdStart.RemoveAt(iSpot);
                        }

                        // The bottom-area group draws only when the bottom trees are cleared. It
                        // continues the same generator, so its picks depend on the two groups
                        // before it.
                        if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_BottomTreesCleared))
                        {
                            lv2BirdStart.Clear();
                            lv2BirdStart.Add(new Vector2(883, 809));
                            lv2BirdStart.Add(new Vector2(902, 821));
                            lv2BirdStart.Add(new Vector2(1020, 801));
                            lv2BirdStart.Add(new Vector2(1088, 790));
                            lv2BirdStart.Add(new Vector2(1022, 730));
                            lv2BirdStart.Add(new Vector2(1203, 570));
                            lv2BirdStart.Add(new Vector2(1420, 639));
                            lv2BirdStart.Add(new Vector2(1390, 707));
                            lv2BirdStart.Add(new Vector2(1345, 743));

                            for (int i = 0; i < iMaxBirds; i++)
                            {
                                int iRand = xBirdRand.Next(2);
                                DynamicEnvironmentCodex.ObjectTypes envType = DynamicEnvironmentCodex.ObjectTypes.AmbientBird_Brown;
                                if (iRand == 1)
                                    envType = DynamicEnvironmentCodex.ObjectTypes.AmbientBird_White;
                                int iSpot = xBirdRand.Next(lv2BirdStart.Count);
                                Vector2 v2Start = lv2BirdStart[iSpot];
                                xBird = (AmbientBird)_EntityMaster_AddDynamicEnvironment(envType, v2Start);
                                xBird.bReturnAfterFlyAway = true;
                                lv2BirdStart.RemoveAt(iSpot);
                            }
                        }

                        // The right-area group comes last. Its picks shift if the bottom group is
                        // skipped, because fewer draws come before it.
                        if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_Improvement_RightTreesCleared))
                        {
                            lv2BirdStart.Clear();
                            lv2BirdStart.Add(new Vector2(1494, 476));
                            lv2BirdStart.Add(new Vector2(1299, 429));
                            lv2BirdStart.Add(new Vector2(1301, 350));
                            lv2BirdStart.Add(new Vector2(1352, 384));
                            lv2BirdStart.Add(new Vector2(1423, 384));
                            lv2BirdStart.Add(new Vector2(1459, 366));
                            lv2BirdStart.Add(new Vector2(1231, 289));
                            lv2BirdStart.Add(new Vector2(1208, 289));
                            lv2BirdStart.Add(new Vector2(1169, 289));
                            lv2BirdStart.Add(new Vector2(1287, 206));
                            lv2BirdStart.Add(new Vector2(1505, 251));

                            for (int i = 0; i < iMaxBirds; i++)
                            {
                                int iRand = xBirdRand.Next(2);
                                DynamicEnvironmentCodex.ObjectTypes envType = DynamicEnvironmentCodex.ObjectTypes.AmbientBird_Brown;
                                if (iRand == 1)
                                    envType = DynamicEnvironmentCodex.ObjectTypes.AmbientBird_White;
                                int iSpot = xBirdRand.Next(lv2BirdStart.Count);
                                Vector2 v2Start = lv2BirdStart[iSpot];
                                xBird = (AmbientBird)_EntityMaster_AddDynamicEnvironment(envType, v2Start);
                                xBird.bReturnAfterFlyAway = true;
                                lv2BirdStart.RemoveAt(iSpot);
                            }
                        }
                    }
                }
                else
                {
                    // The unbuilt park shows its sign in every state, with no overgrown check.
                    LevelLoading.Loader.LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Arcadia/Moseditor/Unbuilt_Park.col", liCollidersOut);

                    _EffectMaster_AddEffect(new SortedAnimated(new Vector2(274, 572), SortedAnimated.SortedAnimatedEffects.ArcadiaSign01,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                    xFlagInteractionSign =
                        Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._RogueLike_ArcadiaFlagSign, new Vector2(1129, 449)) as FlagInteractionTrigger;

                    xFlagInteractionSign.SetInfo(new BoxCollider(new Rectangle(262, 569, 26, 10)), 0, FlagCodex.FlagID._Roguelike_Improvement_Park, 0);
                    xFlagInteractionSign.bClientForwardOnly = false;
                    xFlagInteractionSign.bIsPlate = true;
                }

                #endregion

                #region Houses

                // The interior furniture below loads on every Arcadia load, whether or not its
                // building exists. Each block has its own offset: +3000 tavern, +4000 bell tower,
                // +5000 potted plants, +6000 bank, +7000 aquarium, +9000 fence torches (also where
                // the dojo master stands), +10000 farm shop. NPCs placed above with the same
                // offsets share these blocks.
                Vector2 v2FurnitureMult = new Vector2(3000, 3000);

                //tavern layout stuff
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/TavernTableLeft", //png
                            new Vector2(202, 235) + v2FurnitureMult,
                            new Vector2(4, 14),
                            36);

                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/TavernTableRight", //png
                            new Vector2(387, 241) + v2FurnitureMult,
                            new Vector2(5, 15),
                            0);

                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/TavernBarOverlay", //png
                            new Vector2(409, 179) + v2FurnitureMult,
                            new Vector2(11, 24),
                            0);

                // Four chairs around the left table: the pair at x 196 is unflipped, and the pair
                // at x 230 is flipped horizontally to mirror them.
                _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/Chairs/Chairs_BasicWood02", //png
                            new Vector2(196, 269) + v2FurnitureMult,
                            new Vector2(8, 23),
                            0);
                _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/Chairs/Chairs_BasicWood02", //png
                            new Vector2(196, 247) + v2FurnitureMult,
                            new Vector2(8, 23),
                            0);
                // The returned StaticEnvironment is kept only to set the flip on its render
                // component.
                var saystaticbitches = _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/Chairs/Chairs_BasicWood02", //png
                            new Vector2(230, 247) + v2FurnitureMult,
                            new Vector2(8, 23),
                            0);
                saystaticbitches.xRenderComponent.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                saystaticbitches = _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/Chairs/Chairs_BasicWood02", //png
                            new Vector2(230, 269) + v2FurnitureMult,
                            new Vector2(8, 23),
                            0);
                saystaticbitches.xRenderComponent.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;

                // The stools and benches are placed in pairs on the right side of the room (x 395
                // to 427).
                _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/Chairs/Chairs_StoolWood", //png
                            new Vector2(397, 228) + v2FurnitureMult,
                            new Vector2(6, 5),
                            0);

                _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/Chairs/Chairs_StoolWood", //png
                            new Vector2(427, 267) + v2FurnitureMult,
                            new Vector2(6, 5),
                            0);

                _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/Chairs/Chairs_BenchWood02", //png
                            new Vector2(395, 268) + v2FurnitureMult,
                            new Vector2(4, 6),
                            0);
                _LoadObject_LoadArbitraryStatic("Sprites/Environment/PlayerHome/Chairs/Chairs_BenchWood02", //png
                            new Vector2(413, 229) + v2FurnitureMult,
                            new Vector2(4, 6),
                            0);

                // The fireplace effect lands at (3295,3154), just above where the commentator
                // stands.
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(295, 154) + v2FurnitureMult, SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_FireplaceInTavern,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                //INN

                v2FurnitureMult = new Vector2(4000, 4000);
                // The +4000 block holds the bell, curtain, time-change view and eight banner
                // poles.
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/BellHolder", //png
                            new Vector2(309, 221) + v2FurnitureMult,
                            new Vector2(12, 29),
                            0);

                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/BellTowerCurtain", //png
                            new Vector2(285, 62) + v2FurnitureMult,
                            new Vector2(0, 0),
                            0);

                // The bell must spawn as a TimeShiftBellInArcadia, or the cast throws.
                TimeShiftBellInArcadia xBell = (TimeShiftBellInArcadia)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._TimeShiftBell,
                    new Vector2(320, 198) + v2FurnitureMult);
                // bGatherFriends is set on the bell, as on the town gate.
                xBell.bGatherFriends = true;

                // A watcher centred on the bell with a 300-radius sphere and a 50-radius sphere,
                // each given a new EntityShell.
                _EntityMaster_AddWatcher(new Watchers.GatherFriendsPopupWatcher(new Vector2(320, 198) + v2FurnitureMult, new SphereCollider(300, new Vector2(320, 198) + v2FurnitureMult, 0, new EntityShell()),
                    new SphereCollider(50, new Vector2(320, 198) + v2FurnitureMult, 0, new EntityShell())), true);

                // The time-change view is stored on the bagman, placed at (4297,4063) near the
                // curtain at (4285,4062).
                xArcadiaBagman.xClockTowerView = _EffectMaster_AddEffect(new SortedAnimated(new Vector2(297, 63) + v2FurnitureMult, SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_ClockTowerTimeChange,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));


                // The four left poles load unflipped with second vector (10,31). The four right
                // poles are flipped and use (6,30).
                List<Vector2> lv2InnBannerPoleSpots = new List<Vector2>()
                {
                    //left
                    new Vector2(201, 214),
                    new Vector2(278, 304),
                    new Vector2(218, 170),
                    new Vector2(257, 147)
                };
                foreach (var v2 in lv2InnBannerPoleSpots)
                {
                    _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/BellTowerPole", //png
                        v2 + v2FurnitureMult,
                        new Vector2(10, 31),
                        0);
                }

                lv2InnBannerPoleSpots = new List<Vector2>()
                {
                    //right
                    new Vector2(383, 146),
                    new Vector2(422, 169),
                    new Vector2(439, 213),
                    new Vector2(362, 303),
                };
                // Each right pole is flipped horizontally after loading, through the returned
                // StaticEnvironment.
                foreach (var v2 in lv2InnBannerPoleSpots)
                {
                    StaticEnvironment xPoleFlip = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/BellTowerPole", //png
                        v2 + v2FurnitureMult,
                        new Vector2(6, 30),
                        0);
                    xPoleFlip.xRenderComponent.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                }


                // The +5000 block holds only two potted plants, 89 pixels apart at y 5270.
                v2FurnitureMult = new Vector2(5000, 5000);

                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/WhitePottedPlant", //png
                            new Vector2(275, 270) + v2FurnitureMult,
                            new Vector2(14, 32),
                            0);
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/WhitePottedPlant", //png
                            new Vector2(364, 270) + v2FurnitureMult,
                            new Vector2(14, 32),
                            0);


                // The +6000 block holds the bank furniture: bench, two couch pieces, water cooler
                // and plant.
                v2FurnitureMult = new Vector2(6000, 6000);

                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/Bank_BotBench", //png
                            new Vector2(213, 242) + v2FurnitureMult,
                            new Vector2(7, 14),
                            0);

                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/Bank_CouchBit", //png
                            new Vector2(412, 120) + v2FurnitureMult,
                            new Vector2(7, 19),
                            0);
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/Bank_CouchBit", //png
                            new Vector2(412, 266) + v2FurnitureMult,
                            new Vector2(7, 19),
                            0);

                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/Bank_WaterCooler", //png
                            new Vector2(320, 211) + v2FurnitureMult,
                            new Vector2(13, 34),
                            0);
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/Bank_WaterCooler", //png
                            new Vector2(320, 211) + v2FurnitureMult,
                            new Vector2(13, 34),
                            0);

                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/WhitePottedPlant", //png
                            new Vector2(224, 239) + v2FurnitureMult,
                            new Vector2(14, 32),
                            0);

                // The +7000 block holds the aquarium tanks, counter, glass pieces, overlay and
                // seaweed.
                v2FurnitureMult = new Vector2(7000, 7000);

                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/AquariumBigTank", //png
                            new Vector2(214, 145) + v2FurnitureMult,
                            new Vector2(5, 18),
                            0);

                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/AquariumCounterTop", //png
                            new Vector2(389, 205) + v2FurnitureMult,
                            new Vector2(12, 26),
                            0);

                // The glare and overlay share the point (7214,6996) and a zero second vector.
                // Their last arguments are 115 and 114.
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/AquariumGlassGlare", //png
                            new Vector2(214, -4) + v2FurnitureMult,
                            new Vector2(0, 0),
                            115);

                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/WhitePottedPlant", //png
                            new Vector2(289, 319) + v2FurnitureMult,
                            new Vector2(14, 32),
                            0);


                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/AquariumSmallTank", //png
                            new Vector2(230, 300) + v2FurnitureMult,
                            new Vector2(5, 19),
                            0);
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/AquariumSmallTank", //png
                            new Vector2(315, 300) + v2FurnitureMult,
                            new Vector2(5, 19),
                            0);



                // The overlay is kept so its alpha can be set after loading.
                StaticEnvironment xOverlay = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/AquariumOverlay", //png
                            new Vector2(214, -4) + v2FurnitureMult,
                            new Vector2(0, 0),
                            114);
                // Drawn at one-third opacity.
                xOverlay.xRenderComponent.fAlpha = 0.33f;

                // The glass top uses second vector (0,146) and is placed at (7209,7117).
                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/AquariumGlassTop", //png
                            new Vector2(209, 117) + v2FurnitureMult,
                            new Vector2(0, 146),
                            0);

                // Seaweed comes in three sizes, a mirrored pair of each. The small, medium and big
                // pairs are at y 90, 93 and 96.
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(252, 90) + v2FurnitureMult, SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BigAquarium_SeaweedSmall,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(386, 90) + v2FurnitureMult, SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BigAquarium_SeaweedSmall,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(238, 93) + v2FurnitureMult, SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BigAquarium_SeaweedMedium,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(399, 93) + v2FurnitureMult, SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BigAquarium_SeaweedMedium,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(227, 96) + v2FurnitureMult, SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BigAquarium_SeaweedBig,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(417, 96) + v2FurnitureMult, SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BigAquarium_SeaweedBig,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                // FARM

                v2FurnitureMult = new Vector2(9000, 9000);

                // Two columns of four torches 25 apart (y 440 to 515), at x 9278 and 9363. The
                // right column is set to animation 1.
                List<Vector2> lv2FenceTorches =
                    new List<Vector2>() { new Vector2(278, 440) + v2FurnitureMult,
                        new Vector2(278, 465) + v2FurnitureMult,
                        new Vector2(278, 490) + v2FurnitureMult,
                        new Vector2(278, 515) + v2FurnitureMult };
                for (int i = 0; i < lv2FenceTorches.Count; i++)
                {
                    _EffectMaster_AddEffect(new SortedAnimated(
                        lv2FenceTorches[i],
                        SortedAnimated.SortedAnimatedEffects._Unique_Festival_Torch,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    // Each torch gets a radius-7 sphere collider registered directly, like the
                    // arena torches. Unlike those, these are not added to the bagman's night list.
                    SphereCollider xTorchLight = new SphereCollider(7, lv2FenceTorches[i], 1000, null);
                    xCollisionMaster.RegisterStaticCollider(xTorchLight);
                }

                // The second column repeats the first at x 363, with an animation switch.
                lv2FenceTorches =
                    new List<Vector2>() { new Vector2(363, 440) + v2FurnitureMult,
                        new Vector2(363, 465) + v2FurnitureMult,
                        new Vector2(363, 490) + v2FurnitureMult,
                        new Vector2(363, 515) + v2FurnitureMult };
                for (int i = 0; i < lv2FenceTorches.Count; i++)
                {
                    SortedAnimated xTorch = _EffectMaster_AddEffect(new SortedAnimated(
                        lv2FenceTorches[i],
                        SortedAnimated.SortedAnimatedEffects._Unique_Festival_Torch,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xTorch.xRenderComponent.AsAnimated().SwitchAnimation(1);
                    SphereCollider xTorchLight = new SphereCollider(7, lv2FenceTorches[i], 1000, null);
                    xCollisionMaster.RegisterStaticCollider(xTorchLight);
                }


                // The +10000 block holds the farm shop furniture: two crate stacks and the
                // counter.
                v2FurnitureMult = new Vector2(10000, 10000);

                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/FarmCratesLeft", //png
                            new Vector2(254, 218) + v2FurnitureMult,
                            new Vector2(10, 24),
                            0);

                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/FarmCratesRight", //png
                            new Vector2(383, 258) + v2FurnitureMult,
                            new Vector2(7, 29),
                            0);

                _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Arcadia/Inside/FarmCounter", //png
                            new Vector2(310, 151) + v2FurnitureMult,
                            new Vector2(3, 14),
                            0);

                // Registers everything still in liCollidersOut: every file loaded after the last
                // early clear, or all of them if no early pass ran. Because this comes after every
                // section, a collider file loaded below this line would never be registered.
                for (int i = 0; i < liCollidersOut.Count; i++)
                    xCollisionMaster.RegisterStaticCollider(liCollidersOut[i]);
                #endregion

                #region Inhabitants and final touches

                // With no building in progress, the bagman checks for NPC notices. Otherwise, the
                // matching built cutscene replaces any cutscene chosen above.
                if (xGameSessionData.xRogueLikeSession.enBuildingInProgress == FlagCodex.FlagID.Null)
                {
                    xArcadiaBagman.CheckForNPCNotice();
                }
                else
                {
                    // The switch maps each improvement flag to its built cutscene.
                    CutsceneLibrary.CutsceneID enBuiltCutscene;
                    switch (xGameSessionData.xRogueLikeSession.enBuildingInProgress)
                    {
                        case FlagCodex.FlagID._Roguelike_Improvement_Aquarium:
                            enBuiltCutscene = CutsceneLibrary.CutsceneID._RogueLike_BuildingBuilt_Aquarium;
                            break;
                        case FlagCodex.FlagID._Roguelike_Improvement_Arena:
                            enBuiltCutscene = CutsceneLibrary.CutsceneID._RogueLike_BuildingBuilt_Arena;
                            break;
                        case FlagCodex.FlagID._Roguelike_Improvement_Bank:
                            enBuiltCutscene = CutsceneLibrary.CutsceneID._RogueLike_BuildingBuilt_Bank;
                            break;
                        case FlagCodex.FlagID._Roguelike_Improvement_BottomTreesCleared:
                            enBuiltCutscene = CutsceneLibrary.CutsceneID._RogueLike_BuildingBuilt_ClearTreesBot;
                            break;
                        case FlagCodex.FlagID._Roguelike_Improvement_BridgeBuilt:
                            enBuiltCutscene = CutsceneLibrary.CutsceneID._RogueLike_BuildingBuilt_Bridge;
                            break;
                        case FlagCodex.FlagID._Roguelike_Improvement_Cinema:
                            enBuiltCutscene = CutsceneLibrary.CutsceneID._RogueLike_BuildingBuilt_Cinema;
                            break;
                        case FlagCodex.FlagID._Roguelike_Improvement_ClockTower:
                            enBuiltCutscene = CutsceneLibrary.CutsceneID._RogueLike_BuildingBuilt_ClockTower;
                            break;
                        case FlagCodex.FlagID._Roguelike_Improvement_Dojo:
                            enBuiltCutscene = CutsceneLibrary.CutsceneID._RogueLike_BuildingBuilt_Dojo;
                            break;
                        case FlagCodex.FlagID._Roguelike_Improvement_FaeTree:
                            enBuiltCutscene = CutsceneLibrary.CutsceneID._RogueLike_BuildingBuilt_FaeTree;
                            break;
                        case FlagCodex.FlagID._Roguelike_Improvement_Farm:
                            enBuiltCutscene = CutsceneLibrary.CutsceneID._RogueLike_BuildingBuilt_Farm;
                            break;
                        case FlagCodex.FlagID._Roguelike_Improvement_Park:
                            enBuiltCutscene = CutsceneLibrary.CutsceneID._RogueLike_BuildingBuilt_Park;
                            break;
                        case FlagCodex.FlagID._Roguelike_Improvement_PlayerHouse:
                            enBuiltCutscene = CutsceneLibrary.CutsceneID._RogueLike_BuildingBuilt_PlayerHouse;
                            break;
                        case FlagCodex.FlagID._Roguelike_Improvement_RightTreesCleared:
                            enBuiltCutscene = CutsceneLibrary.CutsceneID._RogueLike_BuildingBuilt_ClearTreesRight;
                            break;
                        case FlagCodex.FlagID._Roguelike_Improvement_Statue:
                            enBuiltCutscene = CutsceneLibrary.CutsceneID._RogueLike_BuildingBuilt_Statue;
                            break;
                        case FlagCodex.FlagID._Roguelike_Improvement_Tavern:
                            enBuiltCutscene = CutsceneLibrary.CutsceneID._RogueLike_BuildingBuilt_Tavern;
                            break;
                        case FlagCodex.FlagID._Roguelike_Improvement_Well:
                            enBuiltCutscene = CutsceneLibrary.CutsceneID._RogueLike_BuildingBuilt_Well;
                            break;
                        // Any flag without a case, including _Roguelike_Improvement_Alchemist,
                        // falls through to the alchemist cutscene. A new improvement needs its own
                        // case here.
                        default:
                            enBuiltCutscene = CutsceneLibrary.CutsceneID._RogueLike_BuildingBuilt_Alchemist;
                            break;
                    }
                    // Overwrites any first-visit, catalyst or first-return cutscene set earlier on
                    // this load.
                    xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(enBuiltCutscene);
                    // Reset to Null so the built cutscene plays only once; the next load takes the
                    // notice path.
                    xGameSessionData.xRogueLikeSession.enBuildingInProgress = FlagCodex.FlagID.Null;
                }

                // The time-of-day flag is used once. It is removed from the world flags and from
                // CAS.Flags (copied from the world flags near the top) before the bagman changes
                // the time of day.
                if (xGlobalData.WorldRelevantData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLike_ChangeTimeOfDayOnLoad))
                {
                    xGlobalData.WorldRelevantData.henActiveFlags.Remove(FlagCodex.FlagID._RogueLike_ChangeTimeOfDayOnLoad);
                    CAS.Flags.Remove(FlagCodex.FlagID._RogueLike_ChangeTimeOfDayOnLoad);
                    // Called after all the torches, clock and clock view have been handed to the
                    // bagman, so the time change happens with them already in place.
                    xArcadiaBagman.ChangeTimeOfDay(true);
                }

                #endregion
            }
        }
    }
}

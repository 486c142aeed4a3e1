/*
 * Sets up the zone's scene when the Bagman is added, keeping two copies of the area: present
 * content at its raw coordinates and past content shifted down by 10000 on Y, as the paired
 * positions throughout show. It first spawns fixed dressing (exit overlay, wave effects, dam
 * shadows, wall overlays). It then sets sprinklers, quest emotes, gates, chests and lab props from
 * session and character flags. The last region branches on the waterfall-activated flag: if set it
 * applies the raised-water state and returns early, otherwise it hides the waterfall pieces. Lists
 * filled earlier, such as lxWaterDetailsNearDam and lxWaterParts, are read by that last branch, so
 * it must stay at the end.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Quests;
using FID = SoG.FlagCodex.FlagID;

namespace Bagmen
{
    public partial class TaiMing_Zone02 : Bagman
    {
        /// <summary>
        /// Most objects created here are kept in fields or lists so the flag branches further down,
        /// and other members of the class, can change their alpha, height or animation after
        /// creation.
        /// </summary>
        public override void OnAdd()
        {
            // Exit overlay
            if (!CAS.Flags.Contains(FID.BecauseTuki_ExitOverlaySeen))
            {
                // Loaded only while the character lacks the overlay-seen flag; placed at (75, 0)
                // with depth 1000.
                xExitOverlay = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone01_Present/endoverlay", new Vector2(75, 0), new Vector2(0, 0), 1000);
                // The render component is taken off its normal registration first and
                // re-registered above everything two lines down, so it belongs to only one render
                // list.
                xExitOverlay.xRenderComponent.Unregister();
                // Stored in the level's named-entity table under this key, so code that looks
                // entities up by that key gets the overlay.
                Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.MtBloom_CavelingPokerBrown] = xExitOverlay;
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xExitOverlay.xRenderComponent);
                // Starts fully transparent; registering it does not show it.
                xExitOverlay.xRenderComponent.fAlpha = 0;
            }

            // Water detail stuff
            List<Vector2> lFromLeftToRight = new List<Vector2>
            {
                new Vector2(511, 993), new Vector2(424, 1077), new Vector2(644, 1097), new Vector2(794, 1197), 
                new Vector2(1014, 1267), new Vector2(1094, 1087), new Vector2(1234, 917), new Vector2(1244, 757), 
                new Vector2(1364, 617), new Vector2(1404, 1007), new Vector2(494, 767), new Vector2(134, 557)
            };
            // Each list is paired with one wave direction in the loop below by its position: pass
            // 0 uses lFromLeftToRight, 1 this list, 2 lFromMiddleToLeft, 3 lFromRightToLeft.
            List<Vector2> lFromMiddleToRight = new List<Vector2>
            {
                new Vector2(452, 1094), new Vector2(392, 764), new Vector2(165, 577),
                new Vector2(1063, 1105), new Vector2(1283, 995), new Vector2(1371, 922), 
                new Vector2(1347, 597), new Vector2(1257, 467)
            };
            List<Vector2> lFromMiddleToLeft = new List<Vector2>
            {
                new Vector2(509, 788), new Vector2(329, 708), new Vector2(149, 748),
                new Vector2(399, 1218), new Vector2(409, 1118), new Vector2(809, 1166), 
                new Vector2(1252, 1012), new Vector2(1322, 882), new Vector2(1333, 632), 
                new Vector2(1293, 702), new Vector2(1353, 512)
            };
            List<Vector2> lFromRightToLeft = new List<Vector2>
            {
                new Vector2(178, 731), new Vector2(178, 531),
                new Vector2(568, 1101), new Vector2(738, 1081), new Vector2(992, 1285),
                new Vector2(1242, 988), new Vector2(1382, 1028), new Vector2(1202, 1108), 
                new Vector2(1272, 688), new Vector2(1274, 446), new Vector2(1344, 416)
            };
            // Tested against past positions (point plus 10000 on Y). It spans x 1215 to 1458 and y
            // 10872 to 11058, since XNA's Rectangle.Contains includes the left and top edges and
            // excludes the right and bottom.
            Rectangle rectColdWaterWithExtraDetails = new Rectangle(1215, 10872, 244, 187);
            // Tested against unshifted present positions; it spans x 1219 to 1432 and y 365 to
            // 793. Points inside it are not put in the low-water hide list.
            Rectangle rectColdWaterWithHideAtLowWater = new Rectangle(1219, 365, 214, 429);

            // Four passes, one per point list. The pass index also picks the wave effect, so list
            // order and effect order must match.
            for (int i = 0; i < 4; i++)
            {
                // Pass 0 keeps this default; the chain below replaces it only for passes 1 to 3.
                List<Vector2> lList = lFromLeftToRight;
                if (i == 1)
                    lList = lFromMiddleToRight;
                else if (i == 2)
                    lList = lFromMiddleToLeft;
                else if (i == 3)
                    lList = lFromRightToLeft;

                // Each point spawns two effects: a past copy 10000 below and a present copy at the
                // point itself.
                foreach (Vector2 vPoint in lList)
                {
                    // The effect is picked by adding the pass index to the first wave value, so
                    // pass 2 gives _Unique_TaiMing_Details_WaterWaves_ToLeft + 2. This needs the
                    // four wave values to be consecutive in the enum.
                    SortedAnimated.SortedAnimatedEffects enEffect = (SortedAnimated.SortedAnimatedEffects)
                        ((int)SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Details_WaterWaves_ToLeft + i);
                    // Reused for both the past and the present effect of the same point.
                    SortedAnimated sEffect;
                    // Water details
                    if (rectColdWaterWithExtraDetails.Contains(Utility.Vector2ToPoint(vPoint + new Vector2(0, 10000))))
                    {
                        // Past copies inside the dam rectangle go on the sorted layer and into
                        // lxWaterDetailsNearDam. For example (1234, 917) becomes (1234, 10917),
                        // which lies inside, while (1244, 757) becomes (1244, 10757), which is
                        // above y 10872 and so falls to the else branch.
                        sEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(vPoint + new Vector2(0, 10000), enEffect, RenderMaster.SubRenderLayer.Sorted));
                        // Effects in this list are not put in the low-water hide list; the
                        // waterfall branch at the end changes their height, alpha and offset
                        // instead.
                        lxWaterDetailsNearDam.Add(sEffect);

                    }
                    // Regular details
                    else
                    {
                        // Any other past copy goes on the unregistered layer.
                        sEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(vPoint + new Vector2(0, 10000), enEffect, RenderMaster.SubRenderLayer.Unregistered));
                        // The low-water test uses the unshifted point even for the past copy. For
                        // example (511, 993) lies outside the rectangle, so its render component
                        // is added; (1244, 757) lies inside, so it is not.
                        if (!rectColdWaterWithHideAtLowWater.Contains(Utility.Vector2ToPoint(vPoint)))
                            lrcHideWhenWaterIsLow.Add(sEffect.xRenderComponent);
                    }

                    // Present details
                    sEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(vPoint, enEffect, RenderMaster.SubRenderLayer.Unregistered));
                    // Present copy, at the raw point, same hide rule as the past copy: it is added
                    // unless the point lies inside the low-water rectangle.
                    if (!rectColdWaterWithHideAtLowWater.Contains(Utility.Vector2ToPoint(vPoint)))
                        lrcHideWhenWaterIsLow.Add(sEffect.xRenderComponent);
                }
            }

            // Substract shadows
            rcPastDamWaterShadows = new SuperDuperWaterRC(CAS.RegionContent.Load<Texture2D>("Bkg/Zone016_TimeTemple/Zone02_Past/Water/Shadows/Dam"), new Vector2(1211, 10868));
            // Each of the three dam shadow layers goes through the same steps: load texture,
            // register as sorted, clear the offset, set loop length 160 and wave width 40, then
            // add an update watcher.
            Program.game.xRenderMaster.RegisterSortedRenderComponent(rcPastDamWaterShadows);
            // Zero offset so the texture's top-left corner sits on the position passed to the
            // constructor, (1211, 10868).
            rcPastDamWaterShadows.v2Offset = Vector2.Zero;
            rcPastDamWaterShadows.fLoopLength = 160;
            rcPastDamWaterShadows.fWaveWidth = 40;
            // The watcher wraps this render component and is handed to the entity master.
            Program.game._EntityMaster_AddWatcher(new Watchers.UpdateRenderComponent(rcPastDamWaterShadows), true);
            // Middle shadow layer; same settings as the first, placed at (1389, 10902).
            rcPastDamWaterShadowsMid = new SuperDuperWaterRC(CAS.RegionContent.Load<Texture2D>("Bkg/Zone016_TimeTemple/Zone02_Past/Water/Shadows/DamMid"), new Vector2(1389, 10902));
            Program.game.xRenderMaster.RegisterSortedRenderComponent(rcPastDamWaterShadowsMid);
            rcPastDamWaterShadowsMid.v2Offset = Vector2.Zero;
            rcPastDamWaterShadowsMid.fLoopLength = 160;
            rcPastDamWaterShadowsMid.fWaveWidth = 40;
            Program.game._EntityMaster_AddWatcher(new Watchers.UpdateRenderComponent(rcPastDamWaterShadowsMid), true);
            // Bottom shadow layer; same settings, placed at (1410, 10951). The not-activated path
            // later hides all three and pushes them 32 down; the activated path lowers their
            // virtual height.
            rcPastDamWaterShadowsBot = new SuperDuperWaterRC(CAS.RegionContent.Load<Texture2D>("Bkg/Zone016_TimeTemple/Zone02_Past/Water/Shadows/DamBot"), new Vector2(1410, 10951));
            Program.game.xRenderMaster.RegisterSortedRenderComponent(rcPastDamWaterShadowsBot);
            rcPastDamWaterShadowsBot.v2Offset = Vector2.Zero;
            rcPastDamWaterShadowsBot.fLoopLength = 160;
            rcPastDamWaterShadowsBot.fWaveWidth = 40;
            Program.game._EntityMaster_AddWatcher(new Watchers.UpdateRenderComponent(rcPastDamWaterShadowsBot), true);
            
            // Past overlays for top right walls
            Program.game._LoadObject_LoadArbitraryBelowSorted("Bkg/Zone016_TimeTemple/Zone02_Past/Water/Shadows/Overlay_Tessen", new Vector2(392, 11065), new Vector2(0, 0));
            // Past wall overlays are drawn below the sorted layer, with zero draw offset.
            Program.game._LoadObject_LoadArbitraryBelowSorted("Bkg/Zone016_TimeTemple/Zone02_Past/Water/Shadows/Overlay_Miki", new Vector2(551, 10741), new Vector2(0, 0));
            Program.game._LoadObject_LoadArbitraryBelowSorted("Bkg/Zone016_TimeTemple/Zone02_Past/Water/Shadows/Overlay_Puzzle", new Vector2(385, 10701), new Vector2(0, 0));
            Program.game._LoadObject_LoadArbitraryBelowSorted("Bkg/Zone016_TimeTemple/Zone02_Past/Water/Shadows/Overlay_Embassy", new Vector2(211, 10511), new Vector2(0, 0));

            // Present overlays for top right walls
            Program.game._LoadObject_LoadArbitraryBelowSorted("Bkg/Zone016_TimeTemple/Zone02_Past/Water/Shadows/OverlayPresent_Tessen", new Vector2(392, 1065), new Vector2(0, 0));
            // Present counterparts of the overlays above, 10000 higher on Y; the Miki overlay sits
            // at x 553 here and x 551 in the past.
            Program.game._LoadObject_LoadArbitraryBelowSorted("Bkg/Zone016_TimeTemple/Zone02_Past/Water/Shadows/OverlayPresent_Miki", new Vector2(553, 741), new Vector2(0, 0));
            Program.game._LoadObject_LoadArbitraryBelowSorted("Bkg/Zone016_TimeTemple/Zone02_Past/Water/Shadows/OverlayPresent_Puzzle", new Vector2(385, 701), new Vector2(0, 0));
            Program.game._LoadObject_LoadArbitraryBelowSorted("Bkg/Zone016_TimeTemple/Zone02_Past/Water/Shadows/OverlayPresent_Embassy", new Vector2(211, 511), new Vector2(0, 0));
            
            // If player has the flag to control Bran Di, no need for the cutscene
            if (Program.game.xGameSessionData.henActiveFlags.Contains(FID.Secret_BranDiAwake))
                bBranDiAwake = true;

            // Lil' ball effect for waterfall stuff
            xBall = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(-100, -100), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Ball, RenderMaster.SubRenderLayer.Unregistered));
            // Left sprinkler
            xSprinklerLeft = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(227, 10658), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Sprinkler));
            // With the waterfall flag set, both sprinklers and the past vines switch to animation
            // 1; otherwise they keep the animation they spawned with.
            if (Program.game.xGameSessionData.henActiveFlags.Contains(FID.TaiMing_WaterfallActivated))
                xSprinklerLeft.xRenderComponent.AsAnimated().SwitchAnimation(1);
            // Right sprinkler
            xSprinklerRight = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(313, 10658), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Sprinkler));
            if (Program.game.xGameSessionData.henActiveFlags.Contains(FID.TaiMing_WaterfallActivated))
                xSprinklerRight.xRenderComponent.AsAnimated().SwitchAnimation(1);
            // Past grass thats on top of the puzzle house
            xVinesPast = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(239, 10645), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_VinesInThePast));
            if (Program.game.xGameSessionData.henActiveFlags.Contains(FID.TaiMing_WaterfallActivated))
                xVinesPast.xRenderComponent.AsAnimated().SwitchAnimation(1);
            // Raises the vines' virtual height to 10.
            xVinesPast.xRenderComponent.fVirtualHeight = 10;
            
            // Quest update emotes
            xDiaryPastQuestUpdate = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(4313, 10186), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_QuestUpdate));
            // Both diary emotes start hidden and are shown below only when the quest state
            // matches.
            xDiaryPastQuestUpdate.xRenderComponent.fAlpha = 0;
            xDiaryPresentQuestUpdate = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(4313, 186), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_QuestUpdate));
            xDiaryPresentQuestUpdate.xRenderComponent.fAlpha = 0;
            // The result is null when this main quest is not active; both emote checks below test
            // for null first.
            Quest qTaiMingFindTheulOrb = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_TaiMing_TheSecretsOfMana);
            // Shown when objective 0 is finished and objective 2 is not. Indexing objective 2
            // requires the quest to have at least three objectives.
            if (qTaiMingFindTheulOrb != null && !qTaiMingFindTheulOrb.lxObjectives[2].bFinished && qTaiMingFindTheulOrb.lxObjectives[0].bFinished)
            {
                // The present diary emote follows only the quest objectives; the past one below
                // also needs a session string flag to be absent.
                xDiaryPresentQuestUpdate.xRenderComponent.fAlpha = 1;

                // Until you find the diary from the boy in the past, this emote should be on
                if (!Program.game.xGameSessionData.hsActiveStringFlags.Contains("maD2"))
                    xDiaryPastQuestUpdate.xRenderComponent.fAlpha = 1;
            }
            // Boss quest emotes
            xGraveQuestUpdate = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(204, 206), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_QuestUpdate));
            // The grave emote starts hidden and has virtual height 20.
            xGraveQuestUpdate.xRenderComponent.fAlpha = 0;
            xGraveQuestUpdate.xRenderComponent.fVirtualHeight = 20;
            // Same pattern as the diary check, with objective 1 instead of 2: shown when objective
            // 0 is done and objective 1 is not.
            if (qTaiMingFindTheulOrb != null && !qTaiMingFindTheulOrb.lxObjectives[1].bFinished && qTaiMingFindTheulOrb.lxObjectives[0].bFinished)
                xGraveQuestUpdate.xRenderComponent.fAlpha = 1;

            // Latter part of the dam
            colTrollDamTransferBlock = new BoxCollider(1038, 10875, 186, 28);
            // This box collider is given layer bitmask 2; it is not registered with the collision
            // master here.
            colTrollDamTransferBlock.ibitLayers = 2;
            // Dam gate
            xDamGatePresent = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/Waterfall/Door_Present", new Vector2(1099, 803), new Vector2(4, 22), 0);
            // The collider is built in every case but registered only while the gate is shut.
            colDamGatePresent = new BoxCollider(1092, 798, 51, 7);
            // The layer mask comes from CreateIntMask with 2 and 9, unlike the single layer 2 used
            // for the troll dam block.
            colDamGatePresent.ibitLayers = Utility.CreateIntMask(2, 9);
            // An opened gate is shifted from x 1099 to 1134 and its virtual height becomes -3; its
            // collider is never registered, so the gap can be walked through.
            if (Program.game.xGameSessionData.henActiveFlags.Contains(FID.TaiMing_DamGateOpened))
            {
                xDamGatePresent.xTransform.SetBoth(new Vector2(1134, 802));
                xDamGatePresent.xRenderComponent.fVirtualHeight = -3;
            }
            else
                Program.game.xCollisionMaster.RegisterStaticCollider(colDamGatePresent);

            // Flask
            xFlaskInTavern = Program.game._LoadObject_LoadArbitraryStatic("Items/DropAppearance/Tai Ming/bottleA", new Vector2(8368, 127), new Vector2(5, 15), 0);
            // The flask emote sits 15 above the flask sprite and starts hidden.
            xFlaskQuestUpdate = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(8369, 112), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_QuestUpdate));
            xFlaskQuestUpdate.xRenderComponent.fAlpha = 0;

            // Shown only between talking to the past traveler and picking up the flask; once the
            // flask flag is set, the emote stays hidden and the tavern flask is made transparent.
            if (Program.game.xGameSessionData.henActiveFlags.Contains(FID.Tuki_SpokenToPastTraveler) && !Program.game.xGameSessionData.henActiveFlags.Contains(FID.BecauseTuki_FlaskAcquired))
                xFlaskQuestUpdate.xRenderComponent.fAlpha = 1;

            // Flask appearance
            if (Program.game.xGameSessionData.henActiveFlags.Contains(FID.BecauseTuki_FlaskAcquired))
                xFlaskInTavern.xRenderComponent.fAlpha = 0;

            // Chest stuff
            // Chest on the bottom of the cave
            xChestOnBottom = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Present/ChestInRubble", new Vector2(814, 1180), new Vector2(24, 24), -63);
            // Both bottom-chest sprites share one position; only their draw offsets differ, and
            // alpha decides which one shows.
            xChestOnBottom_Open = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Present/ChestInRubble_open", new Vector2(814, 1180), new Vector2(24, 30), -63);
            // The open sprite starts hidden; the chest-opened branch below swaps the pair.
            xChestOnBottom_Open.xRenderComponent.fAlpha = 0;

            // Floating chest
            xFloatingChest = (BasicChest)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._000340_Chest_Main, new Vector2(816, 1158));
            // Set to the bonsai item and the chest flag; that same flag is checked just below to
            // restore the opened state.
            xFloatingChest.enMainDrop = ItemCodex.ItemTypes._Furniture_Decoration_SakuraBonsai;
            xFloatingChest.enFlagID = FlagCodex.FlagID._Chest_00109_TaiMing_Zone02Floating;
            // Both the collision and interaction colliders go on layer 2, the same layer given to
            // the troll dam block.
            xFloatingChest.xCollisionComponent.ChangeColliderLayer(2);
            xFloatingChest.colInteractCollider.ibitLayers = 2;
            // Virtual height -63 matches the depth passed for the bottom-chest sprites.
            xFloatingChest.xRenderComponent.fVirtualHeight = -63;

            // Second Iggy fight stuff
            if (Program.game.xGameSessionData.henActiveFlags.Contains(xFloatingChest.enFlagID))
            {
                // When the chest flag is already set, the chest is shown as opened: general
                // category, animation 2, and the open bottom sprite replaces the closed one.
                xFloatingChest.bHasBeenOpened = true;
                xFloatingChest.enCategory = DynamicEnvironmentCodex.ObjectCategories.General;
                // IgnoreIfPlaying leaves animation 2 alone if it is already running.
                xFloatingChest.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                xChestOnBottom_Open.xRenderComponent.fAlpha = 1;
                xChestOnBottom.xRenderComponent.fAlpha = 0;
            }

            // Monkey head spawn
            Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(14424, 180, 14, 21));
            // Past copy of the collider above, 10000 lower; both are anonymous and registered
            // unconditionally.
            Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(14424, 10180, 14, 21));

            // Reconnected lab switch
            xLabSwitchPresent = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(14431, 186), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Lab_LeverPresent));
            // Once the lab is reconnected, the lever switches to animation 1 and no skeletons are
            // loaded.
            if (Program.game.xGameSessionData.henActiveFlags.Contains(FID.TaiMing_LabReconnected))
                xLabSwitchPresent.xRenderComponent.AsAnimated().SwitchAnimation(1);
            else  // Unreconnected Lab skeletons
            {
                // Both skeletons use one texture and draw offset; only their positions differ.
                xMonkeySkeletonA = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/Indoorstuff/Lab_Skeleton", new Vector2(14412, 155), new Vector2(15, 9), 0);
                xMonkeySkeletonB = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/Indoorstuff/Lab_Skeleton", new Vector2(14361, 147), new Vector2(15, 9), 0);
            }

            // Inner shrine gate
            xDoorQuestUpdate = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(608, 429), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_QuestUpdate));
            // The gate and its three emblems share one position and are layered; the gate's
            // virtual height is -4.
            xInnerShrineGate = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(578, 391), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_PresentDoor));
            xInnerShrineGate.xRenderComponent.fVirtualHeight = -4;
            xInnerShrineGate_EmblemRed = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(578, 391), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_PresentDoor_RedEmblem_Faith));
            xInnerShrineGate_EmblemGreen = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(578, 391), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_PresentDoor_GreenEmblem_Loyalty));
            xInnerShrineGate_EmblemBlue = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(578, 391), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_PresentDoor_BlueEmblem_Valor));
            // The gate collider covers 73 by 45 starting at (567, 413) and is registered only
            // while the door stays shut.
            colInnerShrineGate = new BoxCollider(567, 413, 73, 45);
            colInnerShrineGate.ibitLayers = Utility.CreateIntMask(2, 9);
            // When the door-open flag is missing, the collider blocks the way and each emblem
            // whose gem flag the character holds switches to animation 2; when the door is open,
            // only the gate itself switches to animation 2.
            if (!Program.game.xGameSessionData.henActiveFlags.Contains(FID.BecauseTuki_DoorToHaryaForestOpen))
            {
                Program.game.xCollisionMaster.RegisterStaticCollider(colInnerShrineGate);

                // The three emblem checks are independent, so any mix of the three emblems can
                // show.
                if (CAS.Flags.Contains(FID.Gem_Leisel_EmblemOfFaith_Teapot))
                    xInnerShrineGate_EmblemRed.xRenderComponent.AsAnimated().SwitchAnimation(2);
                if (CAS.Flags.Contains(FID.Gem_Leisel_EmblemOfLoyalty_Taffy))
                    xInnerShrineGate_EmblemGreen.xRenderComponent.AsAnimated().SwitchAnimation(2);
                if (CAS.Flags.Contains(FID.Gem_Leisel_EmblemOfValor_Macaroon))
                    xInnerShrineGate_EmblemBlue.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }
            else
                xInnerShrineGate.xRenderComponent.AsAnimated().SwitchAnimation(2);

            #region Past Waterfall
            // The waterfall colliders
            colMiddleWaterStairs = new BoxCollider(742, 11059, 100, 62);
            // Stair colliders are built for both eras but registered only in the
            // waterfall-activated branch below.
            colMiddleWaterStairs.ibitLayers = Utility.CreateIntMask(2, 9);

            // Left past stairs; the present copies below are the same boxes 10000 higher.
            colLeftWaterStairs = new BoxCollider(234, 10696, 72, 42);
            colLeftWaterStairs.ibitLayers = Utility.CreateIntMask(2, 9);

            colMiddleWaterStairs_Present = new BoxCollider(742, 1059, 100, 62);
            // Same two-layer mask as the past stairs.
            colMiddleWaterStairs_Present.ibitLayers = Utility.CreateIntMask(2, 9);

            colLeftWaterStairs_Present = new BoxCollider(234, 696, 72, 42);
            // Like the other three stair boxes, this one stays unregistered unless the waterfall
            // flag is set.
            colLeftWaterStairs_Present.ibitLayers = Utility.CreateIntMask(2, 9);

            // Past waterfall
            lxWaterfallParts_Past.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1268, 10857), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_WaterfallPiece)));
            // Past pieces are stacked down the fall: two full pieces 21 apart, then a short piece
            // at the bottom. The list keeps this top-to-bottom order, which the index-based code
            // in the activated branch relies on.
            lxWaterfallParts_Past.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1268, 10878), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_WaterfallPiece)));
            // Index 2 of the list; the activated branch sets its first animation's cell render
            // height to 11.
            lxWaterfallParts_Past.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1268, 10899), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_WaterfallPieceShort)));
            
            // Present waterfall
            lxWaterfallParts_Present.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1268, 857), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_WaterfallPiece)));

            // Vattenkanter top dam
            #region Vattenkanter
            lxVattenkanter.Add(Program.game._EffectMaster_AddEffect(
                new SortedAnimated(new Vector2(1210, 10867), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Vattenkant_Dam)));
            // The past dam and right-wall edges; both eras share the single lxVattenkanter list.
            lxVattenkanter.Add(Program.game._EffectMaster_AddEffect(
                new SortedAnimated(new Vector2(1388, 10897), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Vattenkant_RightWall)));
            #endregion
            // The present vattenkanter
            lxVattenkanter.Add(Program.game._EffectMaster_AddEffect(
                new SortedAnimated(new Vector2(1210, 867), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Vattenkant_Dam)));
            // Present edges, 10000 higher than the past ones.
            lxVattenkanter.Add(Program.game._EffectMaster_AddEffect(
                new SortedAnimated(new Vector2(1388, 897), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Vattenkant_RightWall)));

            // The foam at the end of the waterfall
            xWaterfallEndFoam = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1263, 10898), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_WaterfallEndFoam));
            // Past foam and rings sit near the foot of the past waterfall; the present pair sits
            // 10000 higher.
            xWaterfallRings = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1259, 10904), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_WaterfallRings));
            // Foam is given virtual height 30; the activated branch raises the past foam to 100.
            xWaterfallEndFoam.xRenderComponent.fVirtualHeight = 30;
            // Present foam and rings are made visible only in the activated branch.
            xWaterfallEndFoam_Present = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1263, 866), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_WaterfallEndFoam));
            xWaterfallRings_Present = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1259, 872), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_WaterfallRings));
            // The present foam gets the same virtual height of 30 as the past one.
            xWaterfallEndFoam_Present.xRenderComponent.fVirtualHeight = 30;

            // Waterfall block
            rcWaterfallBlock = new RectangleRenderComponent(new Rectangle(1266, 10904, 81, 71), new Color(101, 212, 250));
            // The transform is placed on the rectangle's top-left corner, (1266, 10904).
            rcWaterfallBlock.xTransform = new TransformComponent(new Vector2(1266, 10904));

            // Super tall parallaxes for past & present
            if (!CAS.Flags.Contains(FID.BecauseTuki_ExitOverlaySeen))  // Unless there is an exit overlay, load water for the past
                xBkgWithWater_Past = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone016_TimeTemple/Zone02_PastHighwater"),
                    new TransformComponent(new Vector2(0, 10000)));
            else
                xBkgWithWater_Past = new StaticRenderComponent(RenderMaster.txNullTex,
                    new TransformComponent(new Vector2(0, 10000)));
            // Both high-water backgrounds are full-size parallaxes with zero offset, past at y
            // 10000 and present at y 0, registered transparent; only the activated branch makes
            // them visible.
            xBkgWithWater_Past.v2Offset = Vector2.Zero;
            xBkgWithWater_Past.fAlpha = 0;
            // When the exit overlay has already been seen, the past background registered here
            // holds the render master's null texture instead of the high-water image.
            Program.game.xRenderMaster.RegisterParallax(xBkgWithWater_Past);
            xBkgWithWater_Present = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone016_TimeTemple/Zone02_PresentHighwater"),
                new TransformComponent(new Vector2(0, 0)));
            xBkgWithWater_Present.v2Offset = Vector2.Zero;
            xBkgWithWater_Present.fAlpha = 0;
            // The present high-water background is registered transparent, like the past one.
            Program.game.xRenderMaster.RegisterParallax(xBkgWithWater_Present);

            // The stuff near the bridge that covers the waterfall
            StaticEnvironment seEnvironment;
            // The variable is reused for each loaded piece; Wall01 and Wall02 start transparent
            // and are collected in lxWallParts.
            seEnvironment = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/Watertransition/Wall01", new Vector2(1391, 10927), new Vector2(7, 99), 0);
            seEnvironment.xRenderComponent.fAlpha = 0;
            lxWallParts.Add(seEnvironment);
            // Second wall piece, collected with the first.
            seEnvironment = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/Watertransition/Wall02", new Vector2(1419, 10976), new Vector2(15, 88), 0);
            seEnvironment.xRenderComponent.fAlpha = 0;
            lxWallParts.Add(seEnvironment);
            // Wall03 is loaded at depth 1000 and kept in the variable, but it is not added to
            // lxWallParts or faded out.
            seEnvironment = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/Watertransition/Wall03", new Vector2(1428, 10910), new Vector2(0, 0), 1000);
            // The overlays share the positions and draw offsets of Wall01 and Wall02 but use depth
            // 1000 and stay visible.
            Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/Watertransition/Wall01Overlay", new Vector2(1391, 10927), new Vector2(7, 99), 1000);
            Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/Watertransition/Wall02Overlay", new Vector2(1419, 10976), new Vector2(15, 88), 1000);
            // Present versions of the stuff
            Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/Watertransition/Wall01Overlay", new Vector2(1391, 927), new Vector2(7, 99), 1000);
            // Present overlay copies, 10000 higher on Y than the past ones.
            Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/Watertransition/Wall02Overlay", new Vector2(1419, 976), new Vector2(15, 88), 1000);

            // Water near the end of the waterfall
            seEnvironment = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/Watertransition/Water01", new Vector2(1210, 10900), new Vector2(0, 0), 0);
            // The three water pieces start transparent and go into lxWaterParts; the activated
            // branch shifts each of them 32 up.
            seEnvironment.xRenderComponent.fAlpha = 0;
            // Only the first water piece gets virtual height -100.
            seEnvironment.xRenderComponent.fVirtualHeight = -100;
            lxWaterParts.Add(seEnvironment);
            // The second piece is loaded with depth 30 instead of 0.
            seEnvironment = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/Watertransition/Water02", new Vector2(1210, 10930), new Vector2(0, 0), 30);
            seEnvironment.xRenderComponent.fAlpha = 0;
            lxWaterParts.Add(seEnvironment);
            // Third piece, 51 below the second.
            seEnvironment = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/Watertransition/Water03", new Vector2(1210, 10981), new Vector2(0, 0), 0);
            seEnvironment.xRenderComponent.fAlpha = 0;
            lxWaterParts.Add(seEnvironment);

            // Temporary past grass overlay
            xTemporaryGrassOverlay = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/Watertransition/grassoverlay", new Vector2(1206, 10857), new Vector2(0, 0), 1000);
            // Virtual height 0 for the grass overlay, which is loaded at depth 1000.
            xTemporaryGrassOverlay.xRenderComponent.fVirtualHeight = 0;

            // Make sure the bridge is removed (until waterfall is activated or something)
            RemoveGrannyBridge();

            // If Bran Di has been activated
            if (Program.game.xGameSessionData.henActiveFlags.Contains(FID.TaiMing_WaterfallActivated))
            {
                // Runs only with the waterfall flag set: sound starts, both bottom chests are
                // hidden, and the raised-water state is applied; the method returns at the end of
                // this block.
                StartWaterfallSound();
                // Remove chests that would try to spawn
                xChestOnBottom.xRenderComponent.fAlpha = 0;
                // Both bottom-chest sprites are hidden, whatever the chest flag set above.
                xChestOnBottom_Open.xRenderComponent.fAlpha = 0;

                // The bridge was removed just above; this field is set here instead of rebuilding
                // the bridge inside this method.
                bBuildGrannyBridgeOnCreate = true;
                xWaterfallEndFoam.xRenderComponent.fVirtualHeight = 100;
                // Past foam and rings are drawn 32 up, the same shift given to the water pieces
                // below.
                xWaterfallEndFoam.xRenderComponent.v2OffsetRenderPos.Y = -32;
                xWaterfallRings.xRenderComponent.v2OffsetRenderPos.Y = -32;
                
                // Add colliders
                Program.game.xCollisionMaster.RegisterStaticCollider(colLeftWaterStairs);
                // All four stair colliders are registered, past and present, left and middle.
                Program.game.xCollisionMaster.RegisterStaticCollider(colMiddleWaterStairs);
                Program.game.xCollisionMaster.RegisterStaticCollider(colLeftWaterStairs_Present);
                Program.game.xCollisionMaster.RegisterStaticCollider(colMiddleWaterStairs_Present);

                // Marks the raised-water state in the field.
                bWaterRaised = true;
                
                // Make sure the bkg with water is there
                xBkgWithWater_Past.fAlpha = 1;
                // Both high-water backgrounds become fully visible before HideWaterStuff runs.
                xBkgWithWater_Present.fAlpha = 1;
                // Runs after the wave effects and lists above are filled.
                HideWaterStuff();

                // Starts at index 1, so the top piece stays visible and every piece below it is
                // hidden; with three pieces, indices 1 and 2 are hidden.
                for (int i = 1; i < lxWaterfallParts_Past.Count; i++)
                {
                    // Only the lower pieces are made transparent here.
                    lxWaterfallParts_Past[i].xRenderComponent.fAlpha = 0;
                }
                // Release the waterfall like right on the bridge
                lxWaterfallParts_Past[1].xRenderComponent.AsAnimated().dixAnimations[0].iCellRenderHeight = 21;
                // Index 2 is the short piece; the line above sets index 1 to 21, which equals the
                // 21-pixel spacing between the pieces.
                lxWaterfallParts_Past[2].xRenderComponent.AsAnimated().dixAnimations[0].iCellRenderHeight = 11;
                // Raise water and delete old waterfall
                foreach (StaticEnvironment bwWater in lxWaterParts)
                    bwWater.xRenderComponent.v2OffsetRenderPos.Y = -32;
                // The waterfall block rectangle is made transparent in the raised state.
                rcWaterfallBlock.fAlpha = 0;

                // Foams appear
                iPostSpawnFoam = 1;

                // Present waterfall is there
                foreach (SortedAnimated bw in lxWaterfallParts_Present)
                    bw.xRenderComponent.fAlpha = 1;

                // New waterfall fall palace parts
                xWaterfallRings_Present.xRenderComponent.fAlpha = 1;
                // The present foam and rings become visible only in this branch.
                xWaterfallEndFoam_Present.xRenderComponent.fAlpha = 1;

                // Raised vattenkanters
                for (int i = 0; i < lxVattenkanter.Count; i++)
                {
                    // Every edge in lxVattenkanter, past and present, goes to virtual height -50.
                    lxVattenkanter[i].xRenderComponent.fVirtualHeight = -50;
                }

                // The deep water near the dam raises too
                foreach (SortedAnimated awDetail in lxWaterDetailsNearDam)
                    awDetail.xRenderComponent.fVirtualHeight = 0;

                // The top two dam shadows go to virtual height -60 and the bottom one to -140.
                rcPastDamWaterShadows.fVirtualHeight = -60;
                rcPastDamWaterShadowsMid.fVirtualHeight = -60;
                rcPastDamWaterShadowsBot.fVirtualHeight = -140;

                // Ends OnAdd here, so none of the code below runs once the waterfall is active.
                return;
            }


            // Stuff when bran di is still dead
            xFloatingChest.xRenderComponent.fAlpha = 0;

            // Reached only without the waterfall flag; the floating chest has just been hidden and
            // the waterfall pieces are hidden next.
            HideWaterfall();
            
            // Exta details allocs
            foreach (SortedAnimated saFalling in lxVattenkanter)
                saFalling.xRenderComponent.fAlpha = 0;
            // The near-dam wave details are hidden here and, a few lines down, pushed 32 down, the
            // opposite of the activated branch's 32-up shift.
            foreach (SortedAnimated awDetail in lxWaterDetailsNearDam)
                awDetail.xRenderComponent.fAlpha = 0;

            // All three dam shadows are hidden and shifted 32 down in this state.
            rcPastDamWaterShadows.fAlpha = 0;
            rcPastDamWaterShadowsMid.fAlpha = 0;
            rcPastDamWaterShadowsBot.fAlpha = 0;
            rcPastDamWaterShadows.v2OffsetRenderPos.Y = 32;
            rcPastDamWaterShadowsMid.v2OffsetRenderPos.Y = 32;
            rcPastDamWaterShadowsBot.v2OffsetRenderPos.Y = 32;
            // Second loop over the same list, this time for the offset, which matches the shadows'
            // 32.
            foreach (SortedAnimated awDetail in lxWaterDetailsNearDam)
                awDetail.xRenderComponent.v2OffsetRenderPos.Y = 32;

            // Side waterfall at dam start
            xWaterfallEndFoam.xRenderComponent.fAlpha = 0;
            // The past foam and rings are hidden too; in this state the present foam and rings
            // keep the alpha they were created with.
            xWaterfallRings.xRenderComponent.fAlpha = 0;
            #endregion
        }
    }
}

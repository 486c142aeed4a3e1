/*
 * Runs scripted Mount Bloom zone behaviour through overrides of Bagman. OnAdd prepares the
 * Poison03 zone: it loads collider sets from files, registers some of them at once, and sorts
 * nearby dynamic environments into start, mid and end groups by position. Update is called per
 * frame. It runs the frame counters and position checks for chicken herding, the birdie's idle
 * animation, Poison03 progress (kept in iPlace), the bishop's card-count visibility and the phase
 * lobby countdowns. OnInstruction applies numbered instructions, and some IDs repeat the changes
 * that Update makes before it passes those IDs to SendNetworkInstruction. OnAdd must fill the
 * collider and environment lists before instructions 100 and 101 can register or activate
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Watchers;
using Quests;
using Crafting;
using Bagmen;
using LevelLoading;

namespace Bagmen
{
    public class MtBloomBagman : Bagman
    {
        /// <summary>
        /// Instruction 2 switches this off by clearing bIsActive. Nothing in this class registers
        /// it.
        /// </summary>
        public SoG.Collider colBehindLurifix = new SoG.BoxCollider(63, 375, 48, 91);
        /// <summary>
        /// Shown or hidden by the server's card check in Update and by instruction 50. Update
        /// checks it for null, but instruction 50 dereferences it directly.
        /// </summary>
        public SoG.NPC xBishopByCards;
        /// <summary>
        /// Non-null exactly while the bishop is shown. The show and hide steps test it, so neither
        /// of them repeats the fade or the collider registration.
        /// </summary>
        public SoG.Collider colBishopCardCol;
        /// <summary>
        /// Starts at 1, so the card check in Update first runs when the player count moves away
        /// from one, for example when a second player joins.
        /// </summary>
        public int iNumberOfPlayersLastCheck = 1;
        /// <summary>
        /// The sign selects the mode. 0 is idle. Positive values count up from 1 (instruction 3)
        /// and fire events at 24 and 50. Negative values count down from -1 (instruction 14) and
        /// show the dialogue at -50. The positive count keeps rising after 50, so instruction 3
        /// cannot start it again because it needs 0.
        /// </summary>
        public int iPhaseLobbyCounter = 0;
        /// <summary>
        /// Set only by OnAdd's main Poison03 branch. It gates the iPlace progress checks in Update.
        /// </summary>
        public bool bInPoison3 = false;

        /// <summary>
        /// lcolPart1 to lcolPart6 are filled in OnAdd. Parts 1, 2 and 4 are registered there. Parts
        /// 3, 5 and 6 are only loaded and wait for instructions 100 and 101. On entry point 1, only
        /// part 6 is loaded.
        /// </summary>
        List<SoG.Collider> lcolPart1 = new List<SoG.Collider>();
        List<SoG.Collider> lcolPart2 = new List<SoG.Collider>();
        List<SoG.Collider> lcolPart3 = new List<SoG.Collider>();
        List<SoG.Collider> lcolPart4 = new List<SoG.Collider>();
        List<SoG.Collider> lcolPart5 = new List<SoG.Collider>();
        List<SoG.Collider> lcolPart6 = new List<SoG.Collider>();
        /// <summary>
        /// The start, mid and end groups are filled by independent position tests in OnAdd. Update
        /// and instructions 100 and 101 later switch each group's collisions on or off together.
        /// </summary>
        List<SoG.DynamicEnvironment> lxStartPointDynamicEnvironments = new List<SoG.DynamicEnvironment>();
        List<SoG.DynamicEnvironment> lxMidPointDynamicEnvironments = new List<SoG.DynamicEnvironment>();
        List<SoG.DynamicEnvironment> lxEndPointDynamicEnvironments = new List<SoG.DynamicEnvironment>();

        /// <summary>
        /// Does nothing outside MountBloom_Poison03, which leaves every list empty, so later
        /// RegisterList and UnregisterList calls have nothing to act on.
        /// </summary>
        public override void OnAdd()
        {
            if (SoG.Program.game.xLevelMaster.xCurrentLevel.enZone == SoG.Level.ZoneEnum.MountBloom_Poison03)
            {
                // Entry point 1 loads only the finale colliders and registers them at once.
                // bInPoison3 stays false here, so none of Update's Poison03 progress checks run.
                if (SoG.Program.game.xLevelMaster.xZoningHelper.iEntryPoint == 1)
                {
                    // The loop below walks Loader.lxCurrentSC, so that field must point at the
                    // same list passed to the loader for the loop to register what was loaded into
                    // it.
                    Loader.lxCurrentSC = lcolPart6;
                    Loader.LoadCollidersFromFile("Bkg/Zone015_MountBloom/PhasingChallengeFinale.col", lcolPart6, new Vector2(133, 2000));

                    foreach (SoG.Collider i in Loader.lxCurrentSC)
                    {
                        SoG.Program.game.xCollisionMaster.RegisterStaticCollider(i);
                    }
                }
                else
                {
                    // Every dynamic environment in the level is tested against fixed world
                    // rectangles. A point on a rectangle's right or bottom edge falls outside it,
                    // because Rectangle.Contains excludes those edges.
                    foreach (SoG.DynamicEnvironment dyn in SoG.Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                    {
                        if (new Rectangle(1170, 46, 722, 548).Contains(SoG.Utility.Vector2ToPoint(dyn.xTransform.v2Pos)))
                        {
                            lxStartPointDynamicEnvironments.Add(dyn);
                            // Crates in the start area lose their loot, and health crystals are
                            // exempt from this. The HealthCrystal test comes first, so a crystal
                            // is never touched even if it is a CrateArchetype.
                            if (dyn.enType != SoG.DynamicEnvironmentCodex.ObjectTypes.HealthCrystal && dyn is SoG.CrateArchetype)
                                (dyn as SoG.CrateArchetype).lxLootTable.Clear();
                        }
                        // The mid group spans two rectangles, and an object in either one joins
                        // the group.
                        if (new Rectangle(792, 746, 436, 466).Contains(SoG.Utility.Vector2ToPoint(dyn.xTransform.v2Pos)) ||
                            new Rectangle(1175, 1166, 693, 322).Contains(SoG.Utility.Vector2ToPoint(dyn.xTransform.v2Pos)))
                        {
                            lxMidPointDynamicEnvironments.Add(dyn);
                            // Without the Poison03Fights flag, mid objects start with collisions
                            // off until instruction 100 turns them on. Once instruction 101 has
                            // added the flag, a later OnAdd leaves them active.
                            if (!SoG.Program.game.xGameSessionData.henActiveFlags.Contains(SoG.FlagCodex.FlagID._MainStory_MountBloom_Poison03Fights))
                                dyn.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.All);

                            if (dyn.enType != SoG.DynamicEnvironmentCodex.ObjectTypes.HealthCrystal && dyn is SoG.CrateArchetype)
                                (dyn as SoG.CrateArchetype).lxLootTable.Clear();
                        }
                        // End objects keep their loot. Like the mid group, they start without
                        // collisions unless the flag is set, and instruction 101 activates them.
                        if (new Rectangle(611, 1488, 1257, 488).Contains(SoG.Utility.Vector2ToPoint(dyn.xTransform.v2Pos)))
                        {
                            lxEndPointDynamicEnvironments.Add(dyn);
                            if (!SoG.Program.game.xGameSessionData.henActiveFlags.Contains(SoG.FlagCodex.FlagID._MainStory_MountBloom_Poison03Fights))
                                dyn.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                        }
                    }

                    // Turns on the Poison03 progress checks in Update.
                    bInPoison3 = true;

                    // Parts 1, 2 and 4 block the level from the start and are registered right
                    // after loading.
                    Loader.lxCurrentSC = lcolPart1;
                    Loader.LoadCollidersFromFile("Bkg/Zone015_MountBloom/Giftgas03_Part01.col", Loader.lxCurrentSC, Vector2.Zero);

                    foreach (SoG.Collider i in Loader.lxCurrentSC)
                    {
                        SoG.Program.game.xCollisionMaster.RegisterStaticCollider(i);
                    }

                    Loader.lxCurrentSC = lcolPart2;
                    Loader.LoadCollidersFromFile("Bkg/Zone015_MountBloom/Giftgas03_Part02.col", Loader.lxCurrentSC, Vector2.Zero);

                    foreach (SoG.Collider i in Loader.lxCurrentSC)
                    {
                        SoG.Program.game.xCollisionMaster.RegisterStaticCollider(i);
                    }

                    Loader.lxCurrentSC = lcolPart4;
                    Loader.LoadCollidersFromFile("Bkg/Zone015_MountBloom/Giftgas03_Part04.col", Loader.lxCurrentSC, Vector2.Zero);

                    foreach (SoG.Collider i in Loader.lxCurrentSC)
                    {
                        SoG.Program.game.xCollisionMaster.RegisterStaticCollider(i);
                    }

                    // Parts 3, 5 and 6 are loaded but not registered. Instructions 100 and 101
                    // register them later through RegisterList.
                    Loader.lxCurrentSC = lcolPart3;
                    Loader.LoadCollidersFromFile("Bkg/Zone015_MountBloom/Giftgas03_Part03.col", Loader.lxCurrentSC, Vector2.Zero);

                    Loader.lxCurrentSC = lcolPart5;
                    Loader.LoadCollidersFromFile("Bkg/Zone015_MountBloom/Giftgas03_Part05.col", Loader.lxCurrentSC, Vector2.Zero);

                    Loader.lxCurrentSC = lcolPart6;
                    // Uses the same offset as the entry point 1 branch, so the finale colliders
                    // sit in the same place on either route.
                    Loader.LoadCollidersFromFile("Bkg/Zone015_MountBloom/PhasingChallengeFinale.col", Loader.lxCurrentSC, new Vector2(133, 2000));
                }
            }
        }

        /// <summary>
        /// Registers each collider as static. The list keeps its contents, so the same colliders
        /// can be registered again after UnregisterList.
        /// </summary>
        void RegisterList(List<SoG.Collider> cols)
        {
            foreach (SoG.Collider i in cols)
            {
                SoG.Program.game.xCollisionMaster.RegisterStaticCollider(i);
            }
        }

        /// <summary>
        /// Unregisters each collider but keeps the list. Update clears lcolPart1 and lcolPart5
        /// afterwards, so later RegisterList calls on those lists register nothing.
        /// </summary>
        void UnregisterList(List<SoG.Collider> cols)
        {
            foreach (SoG.Collider i in cols)
            {
                SoG.Program.game.xCollisionMaster.UnregisterCollider(i);
            }
        }

        /// <summary>
        /// Returns false as soon as any player's position lies inside rec. With no players at all,
        /// it returns true.
        /// </summary>
        bool NoOneHere(Rectangle rec)
        {
            foreach (SoG.PlayerView pv in SoG.Program.game.dixPlayers.Values)
            {
                if (rec.Contains(SoG.Utility.Vector2ToPoint(pv.xEntity.xTransform.v2Pos)))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// 0 means idle. Instruction 8 sets it to 1 when the local player has no pet chicken, and
        /// Update then counts it up each frame. It keeps counting past 200 with no further effect.
        /// </summary>
        public int iChickenCatchCounter = 0;
        /// <summary>
        /// Update reads it only when not a client. Instruction 5 dereferences it without a null
        /// check.
        /// </summary>
        public SoG.Enemy xChicken;
        /// <summary>
        /// Created by Update in MountBloom_TopRight when playing local only. While it is non-null,
        /// Update runs its idle animation.
        /// </summary>
        public SoG.NPC xBirdie;

        /// <summary>
        /// Values below 5 run the random blink loop. Instruction 7 sets 10, and 11 waits for
        /// animation 0 before returning to 0.
        /// </summary>
        public int iBirdieState = 0;
        /// <summary>
        /// A countdown decremented every frame while the birdie exists. The blink loop resets it to
        /// between 40 and 99.
        /// </summary>
        public int iBirdieCounter = 0;
        /// <summary>
        /// Raises the chance of a double blink each time a single blink is chosen.
        /// </summary>
        public int iBlinksSinceDoubleBlink = 0;
        /// <summary>
        /// When set, Update sends instruction 10 once. Instruction 10's client branch also requires
        /// it and clears it after applying the server's iPlace.
        /// </summary>
        public bool bClientConnected = false;
        bool bSentClientMessage = false;

        public override void Update()
        {
            // bSentClientMessage is never reset, so this request goes out at most once per
            // instance.
            if (bClientConnected && !bSentClientMessage)
            {
                SendNetworkInstruction(10);

                bSentClientMessage = true;
            }

            if (iChickenCatchCounter > 0)
            {
                iChickenCatchCounter++;
                // 1 plus 199 increments lands on 200, so this block runs once, 199 updates after
                // instruction 8.
                if (iChickenCatchCounter == 200)
                {
                    foreach (SoG.PlayerView pv in SoG.Program.game.dixPlayers.Values)
                    {
                        // Every player except the local one passes this test. The local player
                        // passes only without a pet chicken. Each remote player and a chickenless
                        // local player is forced through the same sequence.
                        if (pv != SoG.CAS.LocalPlayer || !pv.xJournalInfo.denxOwnedPets.ContainsKey(SoG.NPCCodex.NPCTypes.Pet_Chicken))
                        {
                            // Server player number 0, or any number above 3, uses GuestOrSign01,
                            // and numbers 1 to 3 map to GuestOrSign02 to 04. The dictionary lookup
                            // and the Enemy cast both require that entity to exist and to be an
                            // Enemy.
                            SoG.Enemy badBehaviour = (SoG.Enemy)SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.GuestOrSign01];

                            if (pv.xEntity.byPlayerNumberOnServer == 1)
                                badBehaviour = (SoG.Enemy)SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.GuestOrSign02];
                            else if (pv.xEntity.byPlayerNumberOnServer == 2)
                                badBehaviour = (SoG.Enemy)SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.GuestOrSign03];
                            else if (pv.xEntity.byPlayerNumberOnServer == 3)
                                badBehaviour = (SoG.Enemy)SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.GuestOrSign04];

                            // Borrows the entity's behaviour, marks the catch as won and jumps
                            // straight to VictoryPrompt with its timer reset.
                            pv.xEntity.xCatchMode.bCatchAnimationOverride = true;
                            pv.xEntity.xCatchMode.xBehaviour = badBehaviour.xBehaviour;

                            pv.xEntity.xCatchMode.Win();
                            pv.xEntity.xCatchMode.enPhase = SoG.CatchMode.Phase.VictoryPrompt;
                            pv.xEntity.xCatchMode.iTimeSinceWinOrLose = 0;

                            // Only the local player gets input redirected to the catch mode and
                            // its GUI component registered, so other machines are not taken over.
                            if (SoG.CAS.LocalPlayer == pv)
                            {
                                SoG.Program.game.xStolenInput = pv.xEntity.xCatchMode;
                                SoG.Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(pv.xEntity.xCatchMode.xRC);
                            }

                            if(SoG.CAS.DebugAssert(true))
                                SoG.CAS.AddChatMessage("TROLL");
                        }
                    }
                }
            }

            // Chicken goal checks run on the server or in local play. Each outcome sends
            // instruction 5 with a parameter (0, 1 or 2) that matches the branch OnInstruction
            // uses to repeat the same flag changes.
            if (xChicken != null && SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                if (SoG.Program.game.xLevelMaster.xCurrentLevel.enZone == SoG.Level.ZoneEnum.MountBloom_BotLeft)
                {
                    // MountBloom_BotLeft has two exit areas. This one moves the quest to BotRight
                    // and sends parameter 1. The next one moves it to TopRight, records FromLeft
                    // and sends parameter 0.
                    if (new Rectangle(1489, 1384, 20, 53).Contains(SoG.Utility.Vector2ToPoint(xChicken.xTransform.v2Pos)))
                    {
                        SoG.Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xChicken.xRenderComponent, 30, 1f, 0f), true);
                        SendNetworkInstruction(5, 1);

                        SoG.Program.game.xGameSessionData.henActiveFlags.Remove(SoG.FlagCodex.FlagID._SideQuest_MountBloom_ChickenBotLeft);
                        SoG.Program.game.xGameSessionData.henActiveFlags.Add(SoG.FlagCodex.FlagID._SideQuest_MountBloom_ChickenBotRight);

                        // Removes the chicken's collisions after it reaches an exit. The chicken
                        // reference itself is kept.
                        xChicken.xCollisionComponent.UnregisterAll();
                    }
                    else if (new Rectangle(1423, 926, 30, 101).Contains(SoG.Utility.Vector2ToPoint(xChicken.xTransform.v2Pos)))
                    {
                        SoG.Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xChicken.xRenderComponent, 30, xChicken, 1f, 0f), true);
                        SendNetworkInstruction(5, 0);

                        SoG.Program.game.xGameSessionData.henActiveFlags.Remove(SoG.FlagCodex.FlagID._SideQuest_MountBloom_ChickenBotLeft);
                        SoG.Program.game.xGameSessionData.henActiveFlags.Add(SoG.FlagCodex.FlagID._SideQuest_MountBloom_ChickenTopRight);
                        SoG.Program.game.xGameSessionData.henActiveFlags.Add(SoG.FlagCodex.FlagID._SideQuest_MountBloom_ChickenTopRight_FromLeft);

                        xChicken.xCollisionComponent.UnregisterAll();
                    }
                }
                else if(SoG.Program.game.xLevelMaster.xCurrentLevel.enZone == SoG.Level.ZoneEnum.MountBloom_BotRight)
                {
                    // The single MountBloom_BotRight exit leads to TopRight, records FromRight and
                    // sends parameter 2.
                    if (new Rectangle(631, 147, 44, 27).Contains(SoG.Utility.Vector2ToPoint(xChicken.xTransform.v2Pos)))
                    {
                        SoG.Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xChicken.xRenderComponent, 30, xChicken, 1f, 0f), true);
                        SendNetworkInstruction(5, 2);

                        SoG.Program.game.xGameSessionData.henActiveFlags.Remove(SoG.FlagCodex.FlagID._SideQuest_MountBloom_ChickenBotRight);
                        SoG.Program.game.xGameSessionData.henActiveFlags.Add(SoG.FlagCodex.FlagID._SideQuest_MountBloom_ChickenTopRight);
                        SoG.Program.game.xGameSessionData.henActiveFlags.Add(SoG.FlagCodex.FlagID._SideQuest_MountBloom_ChickenTopRight_FromRight);

                        xChicken.xCollisionComponent.UnregisterAll();
                    }
                }
                else if (SoG.Program.game.xLevelMaster.xCurrentLevel.enZone == SoG.Level.ZoneEnum.MountBloom_TopRight)
                {
                    // In local play, the birdie spawns once the chicken is above Y 675 and the
                    // local player is above Y 465. The xBirdie null test keeps this from happening
                    // twice.
                    if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.LocalOnly)
                    {
                        if (xBirdie == null && xChicken.xTransform.v2Pos.Y < 675 && SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos.Y < 465)
                        {
                            xBirdie = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.MtBloom_Fluffyfeathers, new Vector2(602, 272));
                            // Stored as a named entity so that code looking up
                            // MtBloom_Fluffyfeathers by type can find this instance.
                            SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.MtBloom_Fluffyfeathers] = xBirdie;

                            SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Objective_SpecialObjective.UniqueID._DoStuff_HerdChickenToChix, true);
                            SoG.Program.game._NPC_CheckForQuests();
                        }
                    }
                    else if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                    {
                        // On the server, this runs on every update for each player above Y 465. It
                        // advances the host's own objective and sends instruction 6 so clients
                        // advance theirs.
                        foreach (SoG.PlayerView pv in SoG.Program.game.dixPlayers.Values)
                        {
                            if (pv.xEntity.xTransform.v2Pos.Y < 465)
                            {
                                SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Objective_SpecialObjective.UniqueID._DoStuff_HerdChickenToChix, true);
                                SoG.Program.game._NPC_CheckForQuests();
                                SendNetworkInstruction(6);
                            }
                        }
                    }
                }
            }

            if (xBirdie != null)
            {
                // Decremented every frame in every state, so it can go below zero while state 10
                // or 11 is running.
                iBirdieCounter--;

                // State 10 first switches animation 3 to 5 and waits. Once the birdie is back on
                // animation 0, it plays animation 100 and moves to state 11.
                if (iBirdieState == 10)
                {
                    if (xBirdie.xRenderComponent.iActiveAnimation == 3)
                    {
                        xBirdie.xRenderComponent.SwitchAnimation(5);
                    }
                    else if (xBirdie.xRenderComponent.iActiveAnimation == 0)
                    {
                        xBirdie.xRenderComponent.SwitchAnimation(100);
                        iBirdieState = 11;
                    }
                }
                else if (iBirdieState == 11)
                {
                    // Returns to the idle blink loop when animation 100 has ended on animation 0.
                    if (xBirdie.xRenderComponent.iActiveAnimation == 0)
                        iBirdieState = 0;
                }
                else if (iBirdieState < 5 && iBirdieCounter <= 0)
                {
                    // Next(60) yields 0 to 59, so the next action comes 40 to 99 frames later.
                    iBirdieCounter = 40 + SoG.CAS.RandomInVisual.Next(60);

                    // The lower iMod goes, the more likely a double blink is. With 0 blinks since
                    // the last one the chance is 1 in 4, with 2 blinks it is 1 in 2, and with 3 or
                    // more it is certain, because Next(1) always returns 0.
                    int iMod = 4 - iBlinksSinceDoubleBlink;

                    if (iMod <= 0)
                        iMod = 1;

                    // One wait in six does nothing. Of the rest, one in four is a twitch and three
                    // in four are a blink.
                    if (SoG.CAS.RandomInVisual.Next(6) != 0)
                    {
                        if (SoG.CAS.RandomInVisual.Next(4) == 0)
                        {
                            // Twitch
                            if (xBirdie.xRenderComponent.iActiveAnimation == 0)
                                xBirdie.xRenderComponent.SwitchAnimation(2);
                            else
                                xBirdie.xRenderComponent.SwitchAnimation(5);
                        }
                        else
                        {
                            // A blink uses animation 1 from animation 0 and animation 4 otherwise.
                            // Adding 10 selects the double form, 11 or 14.
                            ushort iAnim;

                            if (xBirdie.xRenderComponent.iActiveAnimation == 0)
                                iAnim = 1;
                            else
                                iAnim = 4;

                            if (SoG.CAS.RandomInVisual.Next(iMod) == 0)
                            {
                                iAnim += 10;
                                iBlinksSinceDoubleBlink = 0;
                            }
                            else
                                iBlinksSinceDoubleBlink++;

                            // Blink
                            xBirdie.xRenderComponent.SwitchAnimation(iAnim);
                        }
                    }
                }
            }

            // iPlace tracks progress. 0 is the start, 1 means everyone has left the start area, 2
            // is set by instruction 100, 3 means the local player has reached the mid gate, 5 is
            // set by instruction 101, and 10 means everyone has left the whole area.
            if (bInPoison3)
            {
                // Fires once, when every player has left the start area. It removes and clears
                // part 1, turns off the start objects' collisions and unregisters parts 3, 4 and
                // 5.
                if (iPlace == 0 && NoOneHere(new Rectangle(1176, 35, 762, 559)))
                {
                    iPlace = 1;

                    UnregisterList(lcolPart1);

                    foreach (SoG.DynamicEnvironment dyn in lxStartPointDynamicEnvironments)
                    {
                        dyn.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                    }

                    lcolPart1.Clear();

                    UnregisterList(lcolPart3);
                    UnregisterList(lcolPart4);
                    UnregisterList(lcolPart5);
                }

                // Tests only the local player's position, so each machine opens parts 2 and 3 for
                // its own player.
                if (iPlace == 2)
                {
                    if (new Rectangle(1442, 1175, 272, 113).Contains(SoG.Utility.Vector2ToPoint(SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                    {
                        iPlace = 3;

                        UnregisterList(lcolPart2);
                        UnregisterList(lcolPart3);
                    }
                }

                // Clearing lcolPart5 makes this a one-shot step. It fires when no player remains
                // anywhere inside the large rectangle and sets iPlace to 10 whatever its previous
                // value. If the part 5 file loads no colliders, this step never runs.
                if (lcolPart5.Count > 0 && NoOneHere(new Rectangle(0, 0, 2006, 2440)))
                {
                    iPlace = 10;

                    UnregisterList(lcolPart2);
                    UnregisterList(lcolPart3);
                    UnregisterList(lcolPart4);
                    UnregisterList(lcolPart5);
                    lcolPart5.Clear();

                    foreach (SoG.DynamicEnvironment dyn in lxEndPointDynamicEnvironments)
                    {
                        dyn.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                    }

                    foreach (SoG.DynamicEnvironment dyn in lxMidPointDynamicEnvironments)
                    {
                        dyn.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                    }
                }
            }

            // Runs only on the server, and only on updates where the player count differs from the
            // last recorded one.
            if(xBishopByCards != null && SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                if(SoG.CAS.NumberOfPlayers != iNumberOfPlayersLastCheck)
                {
                    // The host's own card count is the baseline. For example, with the host on 20
                    // cards, a guest with 31 shows the bishop and a guest with 30 does not.
                    int iCardCount = SoG.CAS.LocalPlayer.xJournalInfo.henCardAlbum.Count;
                    bool bCollectedMore = false;

                    foreach (SoG.PlayerView pv in SoG.Program.game.dixPlayers.Values)
                    {
                        // Returns from Update entirely, skipping the phase lobby counters for this
                        // frame. Because iNumberOfPlayersLastCheck stays unchanged, the check
                        // repeats next frame.
                        if (!pv.bInitializedToServer)
                            return;
                        
                        if(pv.xJournalInfo.henCardAlbum.Count > iCardCount + 10)
                            bCollectedMore = true;
                    }

                    // Recorded only after every player is initialized, so a join is counted once
                    // the new player is ready.
                    iNumberOfPlayersLastCheck = SoG.CAS.NumberOfPlayers;

                    if (bCollectedMore)
                    {
                        // Shows the bishop only if it is hidden, then sends instruction 50 with 1
                        // so that clients do the same.
                        if (colBishopCardCol == null)
                        {
                            SoG.Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xBishopByCards.xRenderComponent, 12, 1f, 0f, 0), true);
                            colBishopCardCol = new SoG.BoxCollider(1072, 412, 66, 42);
                            SoG.Program.game.xCollisionMaster.RegisterStaticCollider_Outline(colBishopCardCol);

                            xBishopByCards.bIsInteractable = true;

                            SendNetworkInstruction(50, 1);
                        }
                    }
                    else
                    {
                        // Hides the bishop only if it is shown, then sends instruction 50 with 0.
                        if (colBishopCardCol != null)
                        {
                            SoG.Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xBishopByCards.xRenderComponent, 12, 1f, 0f), true);
                            SoG.Program.game.xCollisionMaster.UnregisterStaticCollider(colBishopCardCol);
                            colBishopCardCol = null;

                            xBishopByCards.bIsInteractable = false;

                            SendNetworkInstruction(50, 0);
                        }
                    }
                }
            }

            // Counting down from -1 reaches -50 after 49 more frames. The counter then returns to
            // 0 and the dialogue opens.
            if (iPhaseLobbyCounter < 0)
            {
                iPhaseLobbyCounter--;
                if (iPhaseLobbyCounter == -50)
                {
                    iPhaseLobbyCounter = 0;
                    SoG.Program.game._Dialogue_EnterWorldDialogue("BonusPhasing_CantOpen", false);
                }
            }

            if (iPhaseLobbyCounter > 0)
            {
                iPhaseLobbyCounter++;
                // Frame 24 fires stage 4 of whichever flag matches the zone and plays the keyboard
                // and screen sounds.
                if (iPhaseLobbyCounter == 24)
                {
                    if (SoG.Program.game.xLevelMaster.xCurrentLevel.enZone == SoG.Level.ZoneEnum.MountBloom_BonusPhasing_Lobby)
                        SoG.Program.game._Trigger_HandleTriggerEvent(SoG.FlagCodex.FlagID._MainStory_MountBloom_BonusPhasing_Opened, 4);
                    else
                        SoG.Program.game._Trigger_HandleTriggerEvent(SoG.FlagCodex.FlagID._MainStory_MountBloom_StartedPhaseShiftChallenge, 4);

                    SoG.Program.game.xSoundSystem.PlayInterfaceCue("Generator_Keyboardpress");
                    SoG.Program.game.xSoundSystem.PlayCue("Generator_ScreenStart", new Vector2(450, 100));
                }
                // Frame 50 fires stage 5. Outside the bonus lobby, it first adds the log trigger,
                // the examine icon and a fade-in for GuestOrSign05.
                if (iPhaseLobbyCounter == 50)
                {
                    if (SoG.Program.game.xLevelMaster.xCurrentLevel.enZone != SoG.Level.ZoneEnum.MountBloom_BonusPhasing_Lobby)
                    {
                        // The as cast yields null if the created object is not a
                        // DialogueInteractionTrigger, and SetInfo is then called on null.
                        SoG.DialogueInteractionTrigger diat = SoG.Program.game._EntityMaster_AddDynamicEnvironment((SoG.DynamicEnvironmentCodex.ObjectTypes)397, Vector2.Zero) as SoG.DialogueInteractionTrigger;
                        diat.SetInfo(new SoG.BoxCollider(new Rectangle(275, 98, 25, 56)), "PhasingChallengeComputers_Log01");

                        SoG.Program.game._SpecialConditions_AddExamineIcon(new Vector2(293, 102), new Rectangle(171, 72, 325, 143), 1);
                        SoG.Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(
                            (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.GuestOrSign05] as SoG.SortedAnimated).xRenderComponent,
                            60, 1f, 0f, 0), true);

                        SoG.Program.game._Trigger_HandleTriggerEvent(SoG.FlagCodex.FlagID._MainStory_MountBloom_StartedPhaseShiftChallenge, 5);
                    }
                    else
                    {
                        SoG.Program.game._Trigger_HandleTriggerEvent(SoG.FlagCodex.FlagID._MainStory_MountBloom_BonusPhasing_Opened, 5);
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches on the ID and ignores unknown IDs. Only instructions 5, 10 (on a client) and
        /// 50 read afParams, and 101 checks whether any were passed.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // Activate the zoning field to the flower challenge
                foreach (SoG.Level.ZoningField field in SoG.Program.game.xLevelMaster.xCurrentLevel.lxZoningFields)
                {
                    if (field.enZoneToLoad == SoG.Level.ZoneEnum.MountBloom_FlowerChallenge)
                        field.bActive = true;
                }
            }
            else if (byInstructionID == 1)
            {
                // Remove relics on entry to the Caveling Temple lower area
                SoG.Program.game.xLocalPlayer.xInventory.SetItemAmount(SoG.ItemCodex.ItemTypes._Special_CavelingRelic01, 0);
                SoG.Program.game.xLocalPlayer.xInventory.SetItemAmount(SoG.ItemCodex.ItemTypes._Special_CavelingRelic02, 0);
                SoG.Program.game.xLocalPlayer.xInventory.SetItemAmount(SoG.ItemCodex.ItemTypes._Special_CavelingRelic03, 0);
            }
            else if (byInstructionID == 2)
            {
                // Behind Lurifix the Crystal Collector
                colBehindLurifix.bIsActive = false;

                foreach (SoG.Level.ZoningField field in SoG.Program.game.xLevelMaster.xCurrentLevel.lxZoningFields)
                {
                    if (field.enZoneToLoad == SoG.Level.ZoneEnum.MountBloom_DecorativeRoom)
                        field.bActive = true;
                }
            }
            else if (byInstructionID == 3)
            {
                // Starts the count-up only when the counter is idle, so instructions 3 and 14
                // cannot run at the same time.
                if (iPhaseLobbyCounter == 0)
                    iPhaseLobbyCounter = 1;
            }
            else if (byInstructionID == 4)
            {
                // Spawns twelve puffs along a U-shaped curve, and SmokeParticle pushes each one
                // away from a shared centre.
                SmokeParticle(new Vector2(415, 113));
                SmokeParticle(new Vector2(415, 120));
                SmokeParticle(new Vector2(415, 127));
                SmokeParticle(new Vector2(417, 136));
                SmokeParticle(new Vector2(425, 139));
                SmokeParticle(new Vector2(432, 139));
                SmokeParticle(new Vector2(438, 139));
                SmokeParticle(new Vector2(445, 137));
                SmokeParticle(new Vector2(449, 134));
                SmokeParticle(new Vector2(450, 126));
                SmokeParticle(new Vector2(450, 120));
                SmokeParticle(new Vector2(450, 113));
            }
            else if (byInstructionID == 5)
            {
                // Parameters 0, 1 and 2 repeat Update's three chicken exits on this machine. Other
                // values do nothing, and every branch requires xChicken to be set.
                if (afParams[0] == 0)
                {
                    SoG.Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xChicken.xRenderComponent, 30, xChicken, 1f, 0f), true);
                    SoG.Program.game.xGameSessionData.henActiveFlags.Remove(SoG.FlagCodex.FlagID._SideQuest_MountBloom_ChickenBotLeft);
                    SoG.Program.game.xGameSessionData.henActiveFlags.Add(SoG.FlagCodex.FlagID._SideQuest_MountBloom_ChickenTopRight);
                    SoG.Program.game.xGameSessionData.henActiveFlags.Add(SoG.FlagCodex.FlagID._SideQuest_MountBloom_ChickenTopRight_FromLeft);

                    xChicken.xCollisionComponent.UnregisterAll();
                }
                else if (afParams[0] == 1)
                {
                    SoG.Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xChicken.xRenderComponent, 30, xChicken, 1f, 0f), true);
                    SoG.Program.game.xGameSessionData.henActiveFlags.Remove(SoG.FlagCodex.FlagID._SideQuest_MountBloom_ChickenBotLeft);
                    SoG.Program.game.xGameSessionData.henActiveFlags.Add(SoG.FlagCodex.FlagID._SideQuest_MountBloom_ChickenBotRight);

                    xChicken.xCollisionComponent.UnregisterAll();
                }
                else if (afParams[0] == 2)
                {
                    SoG.Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xChicken.xRenderComponent, 30, xChicken, 1f, 0f), true);
                    SoG.Program.game.xGameSessionData.henActiveFlags.Remove(SoG.FlagCodex.FlagID._SideQuest_MountBloom_ChickenBotRight);
                    SoG.Program.game.xGameSessionData.henActiveFlags.Add(SoG.FlagCodex.FlagID._SideQuest_MountBloom_ChickenTopRight);
                    SoG.Program.game.xGameSessionData.henActiveFlags.Add(SoG.FlagCodex.FlagID._SideQuest_MountBloom_ChickenTopRight_FromRight);

                    xChicken.xCollisionComponent.UnregisterAll();
                }
            }
            else if (byInstructionID == 6)
            {
                // Repeats the server's herding objective update for this machine's local player.
                SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Objective_SpecialObjective.UniqueID._DoStuff_HerdChickenToChix, true);
                SoG.Program.game._NPC_CheckForQuests();
            }
            else if (byInstructionID == 7)
            {
                // Starts the birdie's state 10 sequence in Update. It is ignored when no birdie
                // has spawned here.
                if (xBirdie != null)
                {
                    iBirdieState = 10;
                }
            }
            else if (byInstructionID == 8)
            {
                if (!SoG.CAS.LocalPlayer.xJournalInfo.denxOwnedPets.ContainsKey(SoG.NPCCodex.NPCTypes.Pet_Chicken))
                {
                    // We don't have the chicken. Troll.
                    iChickenCatchCounter = 1;
                }

                // The objective and flag changes below happen whether or not the catch sequence
                // was started, and they swap the TopRight flags for the reward flag.
                SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Objective_SpecialObjective.UniqueID._TalkTo_Chix, true);

                SoG.Program.game.xGameSessionData.henActiveFlags.Remove(SoG.FlagCodex.FlagID._SideQuest_MountBloom_ChickenTopRight_FromRight);
                SoG.Program.game.xGameSessionData.henActiveFlags.Remove(SoG.FlagCodex.FlagID._SideQuest_MountBloom_ChickenTopRight_FromLeft);
                SoG.Program.game.xGameSessionData.henActiveFlags.Remove(SoG.FlagCodex.FlagID._SideQuest_MountBloom_ChickenTopRight);
                SoG.Program.game.xGameSessionData.henActiveFlags.Add(SoG.FlagCodex.FlagID._SideQuest_MountBloom_ChickenReward);
            }
            else if (byInstructionID == 9)
            {
                // Each pickaxe object is handled only if it was assigned, so this instruction is
                // harmless when none exist.
                if (xPickaxeOnGround != null)
                    xPickaxeOnGround.bToBeDestroyed = true;

                if (xPickaxeQuestNotification != null)
                    xPickaxeQuestNotification.bToBeDestroyed = true;

                if (colPickaxe != null)
                    colPickaxe.bIsActive = false;
            }
            else if (byInstructionID == 10)
            {
                // A handshake: the server answers by sending 10 back with its iPlace. A client
                // waiting in bClientConnected applies that value once.
                if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                {
                    SendNetworkInstruction(10, iPlace);
                }
                else if (bClientConnected)
                {
                    // The place arrives as a float and is truncated to an int.
                    int iServerPlace = (int)afParams[0];
                    iPlace = iServerPlace;
                    // Replays the progress instructions the client missed. For example, a server
                    // place of 5 runs 100 and then 101. A replayed 101 passes no parameters, so
                    // the full start-area teardown runs too.
                    if (iServerPlace >= 2)
                        OnInstruction(100);
                    
                    if (iServerPlace >= 5)
                        OnInstruction(101);

                    bClientConnected = false;
                }
            }
            else if (byInstructionID == 11)
            {
                // Jones
                if(xJonesCrystal != null)
                    xJonesCrystal.xRenderComponent.AsAnimated().SwitchAnimation(1, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            }
            else if (byInstructionID == 12)
            {
                // The conversation objective counts only while the CrystalClear quest is active at
                // objective group 5. The chisel recipe and item are removed either way.
                Quest xQuest = SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._SideQuest_CrystalClear);

                if (xQuest != null && xQuest.byCurrentObjectiveGroup == 5)
                {
                    SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Objective_SpecialObjective.UniqueID._TalkTo_Katarina, true);
                }

                SoG.Program.game._NPC_CheckForQuests();

                CraftSystem.RemoveRecipe(SoG.ItemCodex.ItemTypes._KeyItem_CrystalChisel);
                SoG.CAS.LocalPlayer.xInventory.SetItemAmount(SoG.ItemCodex.ItemTypes._KeyItem_CrystalChisel, 0);

                // Tracking is cleared only when the HUD is tracking the chisel recipe. The null
                // test protects the member access that follows.
                if (SoG.Program.game.xHUD.xTrackedRecipe != null && SoG.Program.game.xHUD.xTrackedRecipe.xRecipe.xItemDescription.enType == SoG.ItemCodex.ItemTypes._KeyItem_CrystalChisel)
                {
                    SoG.Program.game.xHUD.xTrackedRecipe = null;
                    SoG.Program.game.xHUD.bRecipeTracked = false;
                }
            }
            else if (byInstructionID == 13)
            {
                // Jones
                if (xJonesCrystal != null)
                    xJonesCrystal.xRenderComponent.AsAnimated().SwitchAnimation(2, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            }
            else if (byInstructionID == 14)
            {
                if (iPhaseLobbyCounter == 0)
                    iPhaseLobbyCounter = -1;
            }
            else if (byInstructionID == 50)
            {
                // Only a parameter of exactly 1 shows the bishop, and any other value hides it.
                bool bWho = afParams[0] == 1;

                if (bWho)
                {
                    if (colBishopCardCol == null)
                    {
                        SoG.Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xBishopByCards.xRenderComponent, 12, 1f, 0f, 0), true);
                        colBishopCardCol = new SoG.BoxCollider(1072, 412, 66, 48);
                        SoG.Program.game.xCollisionMaster.RegisterStaticCollider_Outline(colBishopCardCol);

                        xBishopByCards.bIsInteractable = true;
                    }
                }
                else
                {
                    if (colBishopCardCol != null)
                    {
                        SoG.Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xBishopByCards.xRenderComponent, 12, 1f, 0f), true);
                        SoG.Program.game.xCollisionMaster.UnregisterStaticCollider(colBishopCardCol);
                        colBishopCardCol = null;

                        xBishopByCards.bIsInteractable = false;
                    }
                }
            }
            else if (byInstructionID == 100)
            {
                // Opens the mid section. It registers parts 3 and 4, activates the mid objects'
                // collisions and sets iPlace to 2.
                RegisterList(lcolPart3);
                RegisterList(lcolPart4);

                foreach (SoG.DynamicEnvironment dyn in lxMidPointDynamicEnvironments)
                {
                    dyn.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                }

                iPlace = 2;

                // Only the server or a local game spawns enemies, so clients replaying this
                // through instruction 10 do not add duplicates.
                if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    // Spawn the enemies for the other side... Use bloom enemies.
                    if (SoG.Program.game.xEntityMaster.dbyxBagmen.ContainsKey(11))
                    {
                        // The as cast yields null if the bagman stored under 11 is some other
                        // type, and the next line would then fail.
                        GenericDefeatAllEnemiesGauntletBagman bagGauntlet = SoG.Program.game.xEntityMaster.dbyxBagmen[11] as GenericDefeatAllEnemiesGauntletBagman;
                        bagGauntlet.bActive = true;
                        List<SoG.Enemy> lxEnemies = bagGauntlet.lxEnemiesToDefeat;

                        SoG.Enemy xLarva = SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.MtBloom_Larva, new Vector2(1456, 1332));
                        // The mask is built from layers 1 and 5, and only the larva gets this
                        // layer change.
                        xLarva.xCollisionComponent.ChangeColliderLayer(SoG.Utility.CreateIntMask(new int[] { 1, 5 }));
                        // Each enemy is added to the gauntlet's list, so that bagman can track
                        // them for defeat.
                        lxEnemies.Add(xLarva);
                        lxEnemies.Add(SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle, new Vector2(1686, 1406)));
                        lxEnemies.Add(SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.MtBloom_Shroom, new Vector2(1579, 1431)));
                        lxEnemies.Add(SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.MtBloom_Shroom, new Vector2(1469, 1359)));
                        lxEnemies.Add(SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.MtBloom_Shroom, new Vector2(1636, 1345)));
                    }
                }
            }
            else if (byInstructionID == 101)
            {
                // Opens the end section. It registers parts 2 to 6 and activates the end objects.
                // Part 1 is not registered here, and part 5 adds nothing once Update has cleared
                // it.
                RegisterList(lcolPart2);
                RegisterList(lcolPart3);
                RegisterList(lcolPart4);
                RegisterList(lcolPart5);
                RegisterList(lcolPart6);

                iPlace = 5;

                foreach (SoG.DynamicEnvironment dyn in lxEndPointDynamicEnvironments)
                {
                    dyn.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                }

                // Called with no parameters, 101 also removes the start objects, sets
                // GuestOrSign01's animation, adds the Poison03Fights flag and changes the camera
                // triggers. Any parameter skips all of this.
                if (afParams.Length == 0)
                {
                    foreach (SoG.DynamicEnvironment dyn in lxStartPointDynamicEnvironments)
                    {
                        dyn.xCollisionComponent.UnregisterAll();
                        dyn.xRenderComponent.Unregister();
                        dyn.bToBeDestroyed = true;
                    }

                    (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.GuestOrSign01] as SoG.DynamicEnvironment).xRenderComponent.SwitchAnimation(11);
                    // With this flag set, a later OnAdd leaves the mid and end objects' collisions
                    // on.
                    SoG.Program.game.xGameSessionData.henActiveFlags.Add(SoG.FlagCodex.FlagID._MainStory_MountBloom_Poison03Fights);

                    foreach (SoG.ITrigger thing in SoG.Program.game.xLevelMaster.lxSceneTriggers)
                    {
                        // Finds the existing camera trigger by its collider's debug ID and gives
                        // it a new target position and edge mode.
                        if (thing is SoG.SetCameraPositionTrigger && (thing as SoG.SetCameraPositionTrigger).colHitbox.sDebugID == "poison3")
                        {
                            (thing as SoG.SetCameraPositionTrigger).v2NewCameraPos = new Vector2(1439, 1053);
                            (thing as SoG.SetCameraPositionTrigger).iEdgeMode = 10;
                        }
                    }

                    // Adds a further camera trigger over a small rectangle. Every run of this
                    // branch adds another one.
                    SoG.SetCameraPositionTrigger roof = new SoG.SetCameraPositionTrigger(Vector2.Zero, false, new SoG.BoxCollider(new Rectangle(1491, 1231, 152, 39)), 40, 2f);
                    SoG.Program.game.xLevelMaster.lxSceneTriggers.Add(roof);
                }
            }
        }

        /// <summary>
        /// Launches one smoke puff that moves away from (433, 114). For (415, 113), the offset
        /// (-18, -1) normalizes to about (-0.998, -0.055), which gives a velocity near (-2.40,
        /// -0.13).
        /// </summary>
        void SmokeParticle(Vector2 v2Pos)
        {
            Vector2 v2Dest = new Vector2(433, 114);
            Vector2 v2Dir = SoG.Utility.Normalize(v2Pos - v2Dest);
            SoG._Effect_MovingAnimated eff = SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2Pos, SoG.SortedAnimated.SortedAnimatedEffects.Particle_SmokeBig01, v2Dir * 2.4f, 25, 15, 0.9f));
            // NextDouble is in [0, 1), so the rotation modifier falls between 0.1 and just under
            // 0.3.
            eff.fRotationMod = 0.1f + 0.2f * (float)SoG.CAS.RandomInVisual.NextDouble();
        }

        /// <summary>
        /// Instructions 11 and 13 switch its animation to 1 and 2 when it is set.
        /// </summary>
        public SoG.SortedAnimated xJonesCrystal;
        /// <summary>
        /// These three pickaxe fields are cleared by instruction 9 when set.
        /// </summary>
        public SoG.SortedAnimated xPickaxeOnGround;
        public SoG.SortedAnimated xPickaxeQuestNotification;
        public SoG.Collider colPickaxe;
        /// <summary>
        /// Read and written by Update's Poison03 checks and by instructions 10, 100 and 101. The
        /// server sends it to clients in its instruction 10 reply.
        /// </summary>
        public int iPlace = 0;
    }
}

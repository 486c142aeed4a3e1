/*
 * Runs the scripted events of one area, through per-frame timers and checks in Update and through
 * numbered instructions in OnInstruction; Update's NPC spawn also sends instruction 7 out. On
 * anything but a client, and only until all butterfly quests are done, OnAdd decides once whether
 * to watch for players entering the temple rectangle, which Update then polls. A countdown spawns
 * the chemist NPC when some player lacks the home key, then sends its entity ID with instruction 7
 * so the same NPC is added elsewhere. Instructions 5 and 6 toggle a loop of random shake, sound
 * and smoke bursts that also jiggles xAlchemistHouse.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;
using Watchers;
using Microsoft.Xna.Framework.Graphics;

// This class is named after its origin, although all logic contained within should now work offside and be server-friendly.

namespace Bagmen
{
    public class EverGrindBagman : Bagman
    {
        /// <summary>
        /// Counted down once per Update only while no dialogue is open, so time spent in dialogue
        /// does not use up the cooldown; it stops at zero.
        /// </summary>
        public int iEnterHouseCooldown = 0;

        // -- Remedi Quest Stuff
        private bool bTriggeredRemediReward = false;
        /// <summary>
        /// Instruction 1 unregisters the render components of these when it gives the reward;
        /// instruction 4 leaves them as they are.
        /// </summary>
        public List<StaticEnvironment> lxRemediBottles = new List<StaticEnvironment>();
        /// <summary>
        /// Set by instruction 2 when it finds a matching field and removed from the scene triggers
        /// by instruction 3; null until then.
        /// </summary>
        private GroundFlagTrigger xAlchemistApprenticeCutsceneTrigger;
        // --

        // -- Butterfly Spirits
        private bool bLookForButterflies = false;
        // --

        // -- Alchemist's House Stuff
        public StaticEnvironment xAlchemistHouse;
        /// <summary>
        /// Nonzero while the burst loop in Update runs; instruction 5 sets it to 1 and instruction
        /// 6 clears it.
        /// </summary>
        private int iAlchemistHouseShakeState = 0;
        /// <summary>
        /// Frames until the next burst. Instruction 6 resets it to 0, so after a later instruction
        /// 5 the first Update takes it to -1 and fires a burst at once.
        /// </summary>
        private int iAlchemistHouseShakeDelayUntilNext = 0;
        /// <summary>
        /// Strength of the current burst, 4 to 15 when picked; Update lowers it every frame and
        /// uses it as the wobble size, so it keeps falling even after the loop stops.
        /// </summary>
        private int iAlchemistHouseShakeInstance = 0;
        // --

        // -- Textable Kim
        public short byCheckForKimIn = 0;
        // --

        public override void OnAdd()
        {
            // Clients skip this, so bLookForButterflies stays false there and the temple check in
            // Update never runs on them.
            if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client && !CAS.Flags.Contains(FlagCodex.FlagID.Quest_Butterfly_AllDone))
            {
                // Check for Butterfly Spirits
                List<FlagCodex.FlagID> lenCheck = new List<FlagCodex.FlagID>() { FlagCodex.FlagID.Quest_Butterfly1, FlagCodex.FlagID.Quest_Butterfly2, FlagCodex.FlagID.Quest_Butterfly3, FlagCodex.FlagID.Quest_Butterfly4, FlagCodex.FlagID.Quest_Butterfly5, FlagCodex.FlagID.Quest_Butterfly6, FlagCodex.FlagID.Quest_Butterfly7, FlagCodex.FlagID.Quest_Butterfly8 };
                for (int i = 0; i < lenCheck.Count; i++)
                {
                    // A quest counts as open when its flag is set but the flag with the next ID is
                    // not; with Butterfly1 and Butterfly2 set and the flag one past Butterfly2
                    // unset, i = 1 matches.
                    if (CAS.Flags.Contains(lenCheck[i]) && !CAS.Flags.Contains(lenCheck[i] + 1))
                    {
                        bLookForButterflies = true;
                    }
                }
            }
        }

        public override void Update()
        {
            if (byCheckForKimIn > 0)
            {
                // The pre-decrement runs the check on the single frame the counter goes from 1 to
                // 0; a value of 0 or below never runs it.
                if (--byCheckForKimIn == 0)
                {
                    byte byCount = 0;
                    foreach (PlayerView xView in Program.game.dixPlayers.Values)
                    {
                        if (xView.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_PlayerHomeKey) >= 1)
                        {
                            byCount++;
                        }
                    }

                    // Spawns only while some player lacks the key: with two players of whom one
                    // holds it, 1 < 2 and the NPC is added.
                    if (byCount < CAS.NumberOfPlayers)
                    {
                        NPC xAdded = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.Evergrind_Scientist_Chemist, new Vector2(951.0f, 295.0f));
                        xAdded.ChangeColliderLayer(2);
                        xAdded.xRenderComponent.SwitchAnimation(100);
                        xAdded.xRenderComponent.fVirtualHeight = 45.0f;
                        Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xAdded.xRenderComponent, 8, 1.0f, 0.0f, 0), true);
                        Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Scientist_Chemist] = xAdded;
                        // Sends the new entity ID as the parameter of instruction 7, which builds
                        // the same NPC under that ID.
                        SendNetworkInstruction(7, xAdded.iID);
                    }
                }
            }

            if (iEnterHouseCooldown > 0 && !Program.game.xDialogueSystem.bInDialogue)
            {
                iEnterHouseCooldown--;
            }

            // Polled every 12th in-game frame; the rectangle spans x 73 to 377 and y 549 to 921.
            if (bLookForButterflies && Program.game.xStateMaster.iInGameFrameUpdates % 12 == 0)
            {
                Rectangle recTemple = new Rectangle(73, 549, 305, 373);
                foreach (PlayerView xView in Program.game.dixPlayers.Values)
                {
                    if (recTemple.Contains(Utility.Vector2ToPoint(xView.xEntity.xTransform.v2Pos)))
                    {
                        // Time to see what quest this was.
                        Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.Quest_Butterfly_Complete, xView.xEntity.byPlayerNumberOnServer);

                        // And now see if there are any remaining.
                        bLookForButterflies = false;
                        // Rechecked after the trigger event so any flags it changed are counted;
                        // polling stops only when no quest is open.
                        List<FlagCodex.FlagID> lenCheck = new List<FlagCodex.FlagID>() { FlagCodex.FlagID.Quest_Butterfly1, FlagCodex.FlagID.Quest_Butterfly2, FlagCodex.FlagID.Quest_Butterfly3, FlagCodex.FlagID.Quest_Butterfly4, FlagCodex.FlagID.Quest_Butterfly5, FlagCodex.FlagID.Quest_Butterfly6, FlagCodex.FlagID.Quest_Butterfly7, FlagCodex.FlagID.Quest_Butterfly8 };
                        for (int i = 0; i < lenCheck.Count; i++)
                        {
                            if (CAS.Flags.Contains(lenCheck[i]) && !CAS.Flags.Contains(lenCheck[i] + 1))
                            {
                                bLookForButterflies = true;
                            }
                        }
                        // Only the first player found inside fires the event on this pass.
                        break;
                    }
                }
            }

            if (iAlchemistHouseShakeState > 0)
            {
                iAlchemistHouseShakeDelayUntilNext--;
                if (iAlchemistHouseShakeDelayUntilNext <= 0)
                {
                    // The next burst comes 30 to 89 frames later, with a strength of 4 to 15.
                    iAlchemistHouseShakeDelayUntilNext = 30 + CAS.RandomInVisual.Next(60);
                    iAlchemistHouseShakeInstance = CAS.RandomInVisual.Next(12) + 4;

                    // Only strengths 9 to 15 shake the camera, by 27 to 45, and only when the
                    // local player stands in the rectangle x 524 to 809, y 770 to 1010.
                    if (iAlchemistHouseShakeInstance > 8)
                    {
                        Rectangle recSmithy = new Rectangle(524, 770, 286, 241);
                        if (recSmithy.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                        {
                            CAS.Camera.SetShake(iAlchemistHouseShakeInstance * 3);
                        }
                    }

                    // Strength 8 or more always brings smoke and sound; weaker bursts do so half
                    // the time.
                    if (iAlchemistHouseShakeInstance >= 8 || CAS.RandomInVisual.Next(2) == 0)
                    {
                        Rectangle recSmashPile = new Rectangle(657, 886, 6, 33);

                        int iNumSmokes = CAS.RandomInVisual.Next(2) + 2;
                        // Strengths below 8 get one fewer puff, 1 or 2 rather than 2 or 3, and the
                        // small sound; 8 counts as big here though it does not shake the camera.
                        if (iAlchemistHouseShakeInstance < 8)
                        {
                            iNumSmokes -= 1;
                            Program.game.xSoundSystem.PlayCue("RemediSmashShop_Small", new Vector2(657.0f, 900.0f));
                        }
                        else
                        {
                            Program.game.xSoundSystem.PlayCue("RemediSmashShop_Big", new Vector2(657.0f, 900.0f));
                        }

                        // At most one big puff per burst: each puff has a one-in-three chance to
                        // be big until one is.
                        bool bPlaceBigFirst = false;
                        for (int i = 0; i < iNumSmokes; i++)
                        {
                            Vector2 v2Loc = Utility.RandomizePositionInsideRectangle(recSmashPile, CAS.RandomInVisual);
                            SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Troll_SmokeSmall;
                            if (!bPlaceBigFirst && CAS.RandomInVisual.Next(3) == 0)
                            {
                                bPlaceBigFirst = true;
                                enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Troll_SmokeBig;
                            }

                            // Each puff gets a horizontal velocity of 2.0 to 3.5 and then an
                            // animation speed of 0.9 to 1.1.
                            _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Loc, enEffect, new Vector2(((float)CAS.RandomInVisual.NextDouble() * 1.5f) + 2.0f, 0.0f), 80, 12, 0.92f, RenderMaster.SubRenderLayer.Unregistered));
                            xEffect.xRenderComponent.AsAnimated().fPersistentTimeWarp = 0.9f + ((float)CAS.RandomInVisual.NextDouble() * 0.2f);
                        }
                    }
                }
            }

            if (iAlchemistHouseShakeInstance > 0)
            {
                iAlchemistHouseShakeInstance--;
                // The offset shrinks in steps of three frames: strength 14 gives scale 5, 3 gives
                // 1 and 0 gives 0, which leaves the house at rest.
                float fScale = (float)System.Math.Ceiling(iAlchemistHouseShakeInstance / 3.0f);
                xAlchemistHouse.xRenderComponent.v2OffsetRenderPos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * fScale;
            }
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            switch (byInstructionID)
            {
                case 0:
                { // Alchemist's Apprentice event starts
                    // Only the local player's quest log is updated.
                    Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._GetTo_GetToTheCity, true);
                    break;
                }
                case 1:
                { // Alchemist's Apprentice event ends
                    // The guard is shared with instruction 4: whichever of the two arrives first
                    // gives the reward, and the other then does nothing.
                    if (bTriggeredRemediReward == true)
                    {
                        break;
                    }

                    // Cleanup
                    foreach (StaticEnvironment xTrash in lxRemediBottles)
                    {
                        xTrash.xRenderComponent.Unregister();
                    }

                    Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.Quest_Remedi2_FinishedTrigger);
                    bTriggeredRemediReward = true;

                    // This should happen locally, but we call OnInstruction locally first before sending, maintaining a common flow.
                    Program.game.xLocalPlayer.xGUIStuff.SetBagOfTricks(CAS.GetLibraryText("NoticesAndTips", "BagTips_SecondPotion"), CAS.TranslationExists("NoticesAndTips", "BagTips_SecondPotion"));

                    // Award Item
                    foreach (PlayerView xView in Program.game.dixPlayers.Values)
                    {
                        // Each player in dixPlayers gets the potion item watcher.
                        Program.game._Item_CreateItemGetWatcher(xView, ItemCodex.ItemTypes._Usable_PotionSingleDISPLAY, 60, 0, false);
                    }
                    break;
                }
                case 2:
                { // Disable bell fake

                    // Find the scene phasing field matching its known position
                    LevelMaster xLevelMaster = Program.game.xLevelMaster;
                    Level.PhasingField xScene = null;
                    for (int i = 0; i < xLevelMaster.xCurrentLevel.lxPhasingFields.Count; i++)
                    {
                        // The first phasing field whose target X lies in 12000 to 12700 is taken;
                        // if none matches, no trigger is made and no field is disabled.
                        if (xLevelMaster.xCurrentLevel.lxPhasingFields[i].v2TargetPosition.X >= 12000.0f && xLevelMaster.xCurrentLevel.lxPhasingFields[i].v2TargetPosition.X <= 12700.0f)
                        {
                            xScene = xLevelMaster.xCurrentLevel.lxPhasingFields[i];
                            break;
                        }
                    }

                    if (xScene != null)
                    {
                        // Place the scene tripwire.
                        xAlchemistApprenticeCutsceneTrigger = new GroundFlagTrigger(FlagCodex.FlagID.Remedi_CutsceneTrigger, 1, new BoxCollider(xScene.recAreaBounds), null, true);
                        xAlchemistApprenticeCutsceneTrigger.bCheckVsPlayers = true;
                        xAlchemistApprenticeCutsceneTrigger.bGatherFriends = true;
                        xAlchemistApprenticeCutsceneTrigger.bRunOnClients = true;
                        xAlchemistApprenticeCutsceneTrigger.bDisableOnTrigger = true;
                        xLevelMaster.lxSceneTriggers.Add(xAlchemistApprenticeCutsceneTrigger);

                        // And disable the scene door.
                        xScene.bIsActive = false;
                    }
                    break;
                }
                case 3:
                { // Restore bell fake
                    // If instruction 2 never ran or found no field, this removes nothing, since
                    // List.Remove just returns false for an item it does not hold.
                    Program.game.xLevelMaster.lxSceneTriggers.Remove(xAlchemistApprenticeCutsceneTrigger);

                    Level.PhasingField xScene = null;
                    LevelMaster xLevelMaster = Program.game.xLevelMaster;
                    for (int i = 0; i < xLevelMaster.xCurrentLevel.lxPhasingFields.Count; i++)
                    {
                        // Uses the same X range as instruction 2, so the field it disabled is the
                        // one made active again.
                        if (xLevelMaster.xCurrentLevel.lxPhasingFields[i].v2TargetPosition.X >= 12000.0f && xLevelMaster.xCurrentLevel.lxPhasingFields[i].v2TargetPosition.X <= 12700.0f)
                        {
                            xScene = xLevelMaster.xCurrentLevel.lxPhasingFields[i];
                            xScene.bIsActive = true;
                            break;
                        }
                    }
                    break;
                }
                case 4:
                { // Remedi2 copy
                    if (bTriggeredRemediReward == true)
                    {
                        break;
                    }

                    bTriggeredRemediReward = true;
                    // Unlike instruction 1, this path leaves the bottles registered and shows no
                    // tip.
                    Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.Quest_Remedi2Copy_FinishedTrigger);

                    // Award Item
                    foreach (PlayerView xView in Program.game.dixPlayers.Values)
                    {
                        Program.game._Item_CreateItemGetWatcher(xView, ItemCodex.ItemTypes._Usable_PotionSingleDISPLAY, 60, 0, false);
                    }
                    break;
                }
                case 5:
                { // Remedi3, start alchemist house effect
                    iAlchemistHouseShakeState = 1;
                    break;
                }
                case 6:
                { // Remedi3, stop alchemist house effect
                    iAlchemistHouseShakeState = 0;
                    iAlchemistHouseShakeDelayUntilNext = 0;
                    // Update keeps rewriting this offset on each frame that
                    // iAlchemistHouseShakeInstance is still above zero.
                    xAlchemistHouse.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                    break;
                }
                case 7:
                { // Textable Kim, add Kim
                    // afParams[0] carries the entity ID sent by Update's spawn; this overload
                    // takes it so the NPC gets the same ID, and the rest mirrors that setup.
                    NPC xAdded = Program.game._EntityMaster_AddNPC(((ushort)afParams[0]), NPCCodex.NPCTypes.Evergrind_Scientist_Chemist, new Vector2(951.0f, 295.0f));
                    xAdded.ChangeColliderLayer(2);
                    xAdded.xRenderComponent.SwitchAnimation(100);
                    xAdded.xRenderComponent.fVirtualHeight = 45.0f;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xAdded.xRenderComponent, 8, 1.0f, 0.0f, 0), true);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Scientist_Chemist] = xAdded;
                    break;
                }
            }
        }
    }
}

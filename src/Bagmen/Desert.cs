/*
 * Runs two desert scene controllers, each built on Bagman, whose work flows through numbered
 * OnInstruction calls; a peer applies an instruction locally and mirrors it to others with
 * SendNetworkInstruction. DesertLeftBagman reads quest flags in OnAdd to place Morgan and
 * colliders, then uses instructions and per-frame counters to drive the Marino fight (blocks,
 * spear fences, shadow clones), a two-phase password choice, quest tracking and memory triggers.
 * DesertStatuePuzzleBagman lays out four pushable pieces on a grid in OnAdd. Off clients, its
 * Update checks their resting positions, and a frame counter then plays the gate-opening sequence.
 * Both poll state every frame in Update, and only non-client peers run the win and defeat checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SoG;
using Extensions;
using Items;
using SubClasses;
using GUI_Components;
using MusicTool;
using Quests;
using Bagmen;
using Behaviours;

namespace Bagmen
{
    /// <summary>
    /// Holds the state for the left desert area, shared between OnAdd, the per-frame Update and the
    /// numbered instructions.
    /// </summary>
    public class DesertLeftBagman : Bagman
    {
        /// <summary>
        /// Rebuilds the scene from flags when the bagman is added, so a reload after progress gets
        /// the same layout without replaying instructions.
        /// </summary>
        public override void OnAdd()
        {
            if (!CAS.Flags.Contains(FlagCodex.FlagID._MainQuest_Desert_MorganDefeated))
            {
                NPC xMorgan = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.Main_Tanken, new Vector2(341, 190));
                // Registering Morgan under Main_Tanken lets other code look him up by type in
                // denxNamedEntities.
                Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Tanken] = xMorgan;
                // Before the quest starts, Morgan stays at his spawn point and a static box blocks
                // the spot; that collider is kept so instruction 5 can turn it off. After the
                // start he is moved and no box is made, so colMorganCollider stays null.
                if (!CAS.Flags.Contains(FlagCodex.FlagID._MainQuest_Desert_Start))
                {
                    xMorgan.xRenderComponent.SwitchAnimation(2);
                    colMorganCollider = new BoxCollider(310, 169, 62, 19);
                    Program.game.xCollisionMaster.RegisterStaticCollider(colMorganCollider);
                }
                else
                {
                    xMorgan.xTransform.SetBoth(new Vector2(368, 193));
                    xMorgan.xRenderComponent.SwitchAnimation(3);
                }
            }
            if (!CAS.Flags.Contains(FlagCodex.FlagID._MainQuest_Desert_MarinoFightEnded))
            {
                // Registered as an outline collider only while the Marino fight flag is unset;
                // otherwise the field stays null.
                colMarinoAntiBlinkCollider = new BoxCollider(207, 942, 400, 197);
                Program.game.xCollisionMaster.RegisterStaticCollider_Outline(colMarinoAntiBlinkCollider);
            }
        }


        /// <summary>
        /// Spear fence effects spawned by Update; instruction 1 switches each to animation 2 rather
        /// than removing it.
        /// </summary>
        public List<SortedAnimated> lxSpears = new List<SortedAnimated>();
        /// <summary>
        /// Colliders created by instruction 0 and deactivated by instruction 1.
        /// </summary>
        public List<Collider> lxMarinoFightColliders = new List<Collider>();

        /// <summary>
        /// Makes instruction 0 run once, so a repeated or echoed instruction does not register a
        /// second set of blocks.
        /// </summary>
        public bool bCollidersSpawned = false;
        /// <summary>
        /// Count of shadow slots filled, 0 to 4. A slot spawns only while this is below slot+1, so
        /// a repeated slot is ignored, but a later slot sent first also blocks the earlier ones
        /// (slot 2 first sets 3, after which slot 0 needs below 1 and fails).
        /// </summary>
        public int iShadowsSpawned = 0;
        /// <summary>
        /// Spear spawn frame counter: 0 is idle, instruction 0 sets 1, and Update counts it up to
        /// 20 before resetting it.
        /// </summary>
        public int iSpawnSpears = 0;

        public Collider colMorganCollider = null;
        public Collider colMarinoAntiBlinkCollider = null;

        /// <summary>
        /// Choice state: -1 means nothing received, -2 means waiting to show or already shown, and
        /// any other value is a stored choice index.
        /// </summary>
        public int iMorganChoice = -1;
        /// <summary>
        /// Dots emote shown over a client's own character while it waits for the choice; destroyed
        /// when the answer is shown.
        /// </summary>
        public SortedAnimated xMainCharDots = null;

        /// <summary>
        /// Set by instruction 3 and cleared by instruction 4; Update checks for Marino's defeat
        /// only while it is true.
        /// </summary>
        public bool bInFight = false;
        public Enemy xMarino = null;

        /// <summary>
        /// Delay counter started by instruction 7 when a choice is already stored; Update counts it
        /// and replays the choice at 10.
        /// </summary>
        public int iCheckChoice = 0;

        public override void Update()
        {
            if (iSpawnSpears > 0)
            {
                // Spawns a pair of spears when (i-1)%4 is 0, so at i = 1, 5, 9, 13 and 17. Integer
                // division spaces them 7 apart: i=1 gives x 397 and 383, i=5 gives 404 and 390,
                // i=17 gives 425 and 411. That makes five pairs.
                if ((iSpawnSpears - 1) % 4 == 0)
                {
                    Vector2 pos = new Vector2(397 + iSpawnSpears / 4 * 7, 940);
                    lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(pos,
                        SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    pos = new Vector2(383 + iSpawnSpears / 4 * 7, 1107);
                    lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(pos,
                        SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
                iSpawnSpears++;
                // When i goes from 20 to 21 the counter drops to 0, which ends spawning until
                // instruction 0 sets it again.
                if (iSpawnSpears > 20)
                    iSpawnSpears = 0;
            }

            if (iCheckChoice > 0)
            {
                // Starting from 1, the pre-increment reaches 10 on the ninth Update, and only that
                // frame replays the choice.
                if (++iCheckChoice == 10)
                {
                    // The choice is copied before iMorganChoice is set to -2, because instruction
                    // 6 shows the bubble only when it finds -2.
                    float choice = iMorganChoice;
                    iMorganChoice = -2;
                    OnInstruction(6, choice);
                }
            }

            // Only non-client peers detect the defeat. They then apply it locally and send
            // instruction 4, which clears bInFight, so this block runs once per fight.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (bInFight)
                {
                    if (xMarino != null)
                    {
                        if (xMarino.bDefeated)
                        {
                            MarinoOneAI bevMarino = xMarino.xBehaviour as MarinoOneAI;
                            foreach (Enemy xShadow in bevMarino.lxLivingShadowClones)
                            {
                                // Each shadow clone still listed by Marino's behaviour is damaged
                                // through this call when Marino falls.
                                Program.game._Enemy_TakeArbitraryDamage(xShadow, 1, 4);
                            }

                            SendNetworkInstruction(4);
                            OnInstruction(4);
                        }
                    }
                }
            }
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Dispatches on the instruction ID; only IDs 2 and 6 read afParams, and both read
            // index 0.
            if (byInstructionID == 0) // turn on blocks
            {
                if (!bCollidersSpawned)
                {
                    bCollidersSpawned = true;

                    BoxCollider xBlock0 = new BoxCollider(370, 921, 90, 23);
                    Program.game.xCollisionMaster.RegisterStaticCollider(xBlock0);
                    xBlock0.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                    lxMarinoFightColliders.Add(xBlock0);

                    BoxCollider xBlock1 = new BoxCollider(350, 1105, 97, 44);
                    Program.game.xCollisionMaster.RegisterStaticCollider(xBlock1);
                    xBlock1.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                    lxMarinoFightColliders.Add(xBlock1);

                    BoxCollider xBlock2 = new BoxCollider(575, 923, 68, 230);
                    Program.game.xCollisionMaster.RegisterStaticCollider(xBlock2);
                    xBlock2.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                    lxMarinoFightColliders.Add(xBlock2);

                    // Starts the spear fence sequence that Update runs over the next twenty
                    // frames.
                    iSpawnSpears = 1;
                }
            }
            else if (byInstructionID == 1) // turn off blocks
            {                
                // Turning blocks off leaves spears and colliders in their lists; the spears change
                // animation and the colliders are only deactivated.
                foreach (SortedAnimated saSpear in lxSpears)
                {
                    saSpear.xRenderComponent.AsAnimated().SwitchAnimation(2);
                }
                foreach (Collider col in lxMarinoFightColliders)
                {
                    col.bIsActive = false;
                }
            }
            else if (byInstructionID == 2) // spawn shadows
            {
                // afParams[0] picks one of four clone slots, each with its own spawn point. Slot 0
                // also caches Marino from the named entities.
                if (afParams[0] == 0 && iShadowsSpawned < 1)
                {
                    Enemy xMarino = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Rival] as Enemy;
                    // Slots 1 to 3 use this cached Marino, which slot 0 or instruction 3 must have
                    // set.
                    this.xMarino = xMarino;
                    Enemy xShadow = Program.game._EntityMaster_AddEnemy(
                        EnemyCodex.EnemyTypes.MarinoShadowClone, new Vector2(369, 996));
                    (xMarino.xBehaviour as MarinoOneAI).lxLivingShadowClones.Add(xShadow);
                    // Clones start inactive and are only switched on by instruction 3.
                    xShadow.xBehaviour.bActive = false;
                    xShadow.xBaseStats.fMaxHPMultiplier = 0.6f;
                    // iHP is refilled from iMaxHP after the 0.6 multiplier is set, so each clone
                    // starts at its full adjusted health.
                    xShadow.xBaseStats.iHP = xShadow.xBaseStats.iMaxHP;

                    iShadowsSpawned = 1;
                }
                else if (afParams[0] == 1 && iShadowsSpawned < 2)
                {
                    Enemy xShadow = Program.game._EntityMaster_AddEnemy(
                        EnemyCodex.EnemyTypes.MarinoShadowClone, new Vector2(389, 986));
                    (xMarino.xBehaviour as MarinoOneAI).lxLivingShadowClones.Add(xShadow);
                    xShadow.xBehaviour.bActive = false;
                    xShadow.xBaseStats.fMaxHPMultiplier = 0.6f;
                    xShadow.xBaseStats.iHP = xShadow.xBaseStats.iMaxHP;

                    iShadowsSpawned = 2;
                }
                else if (afParams[0] == 2 && iShadowsSpawned < 3)
                {
                    Enemy xShadow = Program.game._EntityMaster_AddEnemy(
                        EnemyCodex.EnemyTypes.MarinoShadowClone, new Vector2(433, 986));
                    (xMarino.xBehaviour as MarinoOneAI).lxLivingShadowClones.Add(xShadow);
                    xShadow.xBehaviour.bActive = false;
                    xShadow.xBaseStats.fMaxHPMultiplier = 0.6f;
                    xShadow.xBaseStats.iHP = xShadow.xBaseStats.iMaxHP;

                    iShadowsSpawned = 3;
                }
                else if (afParams[0] == 3 && iShadowsSpawned < 4)
                {
                    Enemy xShadow = Program.game._EntityMaster_AddEnemy(
                        EnemyCodex.EnemyTypes.MarinoShadowClone, new Vector2(453, 996));
                    (xMarino.xBehaviour as MarinoOneAI).lxLivingShadowClones.Add(xShadow);
                    xShadow.xBehaviour.bActive = false;
                    xShadow.xBaseStats.fMaxHPMultiplier = 0.6f;
                    xShadow.xBaseStats.iHP = xShadow.xBaseStats.iMaxHP;

                    iShadowsSpawned = 4;
                }
            }
            else if (byInstructionID == 3) // begin fight
            {
                // Wakes Marino and every clone in his list, clears the anti-blink outline and
                // marks the fight running.
                Enemy xMarino = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Rival] as Enemy;
                this.xMarino = xMarino;
                MarinoOneAI bevMarino = xMarino.xBehaviour as MarinoOneAI;
                foreach (Enemy xShadow in bevMarino.lxLivingShadowClones)
                {
                    xShadow.xBehaviour.bActive = true;
                }
                xMarino.xBehaviour.bActive = true;
                this.colMarinoAntiBlinkCollider.bIsActive = false;

                bInFight = true;
                // The "boss" reason blocks teleporting until instruction 4 removes the same
                // string.
                Program.game.xLevelMaster.AddTeleportDisableReason("boss");
            }
            else if (byInstructionID == 4) // end fight
            {
                // The bInFight guard makes a duplicate end instruction do nothing; otherwise it
                // drops the blocks through instruction 1 and loads the defeat cutscene.
                if (bInFight)
                {
                    OnInstruction(1);

                    bInFight = false;
                    Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_Desert_DefeatMarino);

                    Program.game.xLevelMaster.RemoveTeleportDisableReason("boss");
                }
            }
            else if (byInstructionID == 5) // remove col
            {
                // Null when the quest had already started at OnAdd time, so nothing was
                // registered.
                if (colMorganCollider != null)
                {
                    colMorganCollider.bIsActive = false;
                }
            }
            else if (byInstructionID == 6) // ask choice
            {
                // Two-phase choice. With -1 the choice is only stored, to be shown later through
                // instruction 7. With -2 the answer bubble appears above Player01: 1 picks B, 2
                // picks C and any other value picks A.
                if (iMorganChoice == -1)
                {
                    iMorganChoice = (int)afParams[0];
                }
                else if (iMorganChoice == -2)
                {
                    if (xMainCharDots != null)
                        xMainCharDots.bToBeDestroyed = true;

                    // Clears bBreak on the cutscene master when the answer is shown.
                    Program.game.xCutsceneMaster.bBreak = false;
                    string sMsg = "Query_Answer_PasswordChoiceA";
                    if (afParams[0] == 1)
                        sMsg = "Query_Answer_PasswordChoiceB";
                    else if (afParams[0] == 2)
                        sMsg = "Query_Answer_PasswordChoiceC";

                    bool bUseChunks = true;
                    string sInbuiltName = "NoticesAndTips";
                    Watchers.ArbitraryChatBubble xBubble = new Watchers.ArbitraryChatBubble(
                        Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Player01].xTransform.v2Pos,
                        sMsg, true, 120, -1, false, bUseChunks, ChatbubbleRendercomponent.ChatTileSet.Regular, sInbuiltName);
                    Program.game._EntityMaster_AddWatcher(xBubble);

                    // The server relays the shown answer so other peers display the same bubble.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        SendNetworkInstruction(true, 6, afParams[0]);
                    }
                }
            }
            else if (byInstructionID == 7) // check if == -1
            {
                // If no choice has arrived, the state becomes -2 so the next instruction 6 shows
                // it at once, and clients show dots meanwhile. Otherwise the stored choice is
                // replayed after a delay. For example, 6 with 1 then 7 stores 1, starts
                // iCheckChoice, and nine Updates later shows ChoiceB.
                if (iMorganChoice == -1)
                {
                    iMorganChoice = -2;

                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        xMainCharDots = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                            Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform.v2Pos,
                            SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Dots,
                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        xMainCharDots.xRenderComponent.v2OffsetRenderPos = new Vector2(4, -30);
                        xMainCharDots.xRenderComponent.fVirtualHeight = 30;
                    }
                }
                else
                {
                    iCheckChoice = 1;
                }
            }
            else if (byInstructionID == 8)
            {
                // Points the HUD's tracked quest at whatever the active quest lookup returns.
                Quest quest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_Desert_AFarePrice);
                Program.game.xHUD.xTrackedQuest = quest;
            }
            else if (byInstructionID == 9)
            {
                Quest quest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_Desert_WhatFloatsYourBoat);
                Program.game.xHUD.xTrackedQuest = quest;
            }
            else if (byInstructionID == 10)
            {
                // If no choice has been made, this broadcasts choice 0, which shows the A answer.
                if (iMorganChoice == -1)
                {
                    SendNetworkInstruction(true, 6, 0);
                }
            }
            else if (byInstructionID == 11)
            {
                // Places a radius-6 flag trigger 7 units left of the named sword if its active
                // animation is 1, else 7 units right. The trigger tests against players and does
                // not run on clients.
                SortedAnimated saSword = Program.game.xLevelMaster.dsxNamedEntities["marinosword"] as SortedAnimated;
                if (saSword.xRenderComponent.AsAnimated().iActiveAnimation == 1)
                {
                    GroundFlagTrigger trigLeft = new GroundFlagTrigger(FlagCodex.FlagID._MainQuest_Desert_MarinoMemoryTracker,
                        new SphereCollider(6, new Vector2(-7, 0), new TransformComponent(saSword.xTransform.v2Pos), 0, null),
                        new List<Collider>(), false);
                    trigLeft.bCheckVsPlayers = true;
                    trigLeft.bRunOnClients = false;
                    trigLeft.bGatherFriends = false;
                    Program.game.xLevelMaster.lxSceneTriggers.Add(trigLeft);
                }
                else
                {
                    GroundFlagTrigger trigRight = new GroundFlagTrigger(FlagCodex.FlagID._MainQuest_Desert_MarinoMemoryTracker,
                        new SphereCollider(6, new Vector2(7, 0), new TransformComponent(saSword.xTransform.v2Pos), 0, null),
                        new List<Collider>(), false);
                    trigRight.bCheckVsPlayers = true;
                    trigRight.bRunOnClients = false;
                    trigRight.bGatherFriends = false;
                    Program.game.xLevelMaster.lxSceneTriggers.Add(trigRight);                    
                }
            }
            else if (byInstructionID == 12)
            {
                // Turns off the anti-blink outline without starting the fight.
                colMarinoAntiBlinkCollider.bIsActive = false;
            }
        }
    }

    /// <summary>
    /// Places the statue puzzle, watches for the solved layout and plays the gate-opening timeline.
    /// </summary>
    public class DesertStatuePuzzleBagman : Bagman
    {
        /// <summary>
        /// Places pieces at x = 250 + 35*column and y = 183 + 23*row. Unsolved: World (320,183),
        /// Sun (390,206), Moon (285,229), Dragon (250,183). Solved: World (320,206), Sun (250,206),
        /// Moon (390,206), Dragon (320,183). Each solved spot lies inside the matching rectangle
        /// checked in Update.
        /// </summary>
        public override void OnAdd()
        {
            int iStep = 35;
            int iCol = 23;
            Vector2 v2Origin = new Vector2(233, 183);

            bGateOpened = CAS.Flags.Contains(FlagCodex.FlagID._MainQuest_Desert_StatuePuzzleFinished);

            int iDragonRow = bGateOpened ? 1 : 0;
            GenericPushableThing xGenericObject = Program.game._EntityMaster_AddDynamicEnvironment(
                DynamicEnvironmentCodex.ObjectTypes._Puzzle_World_Dragon, v2Origin + new Vector2(0 + iStep * 2 + 17, 0 + iCol * iDragonRow)) as GenericPushableThing;
            // Each piece gets iStep and iCol, the same spacing used to place it.
            xGenericObject.SetInfo(iStep, iCol, "PuzzleRockMove", true);
            xWorld = xGenericObject;
            xGenericObject = Program.game._EntityMaster_AddDynamicEnvironment(
                DynamicEnvironmentCodex.ObjectTypes._Puzzle_World_Dragon + 1, v2Origin + new Vector2(0 + iStep * (bGateOpened ? 0 : 4) + 17, 0 + iCol)) as GenericPushableThing;
            xGenericObject.SetInfo(iStep, iCol, "PuzzleRockMove", true);
            xSun = xGenericObject;
            xSun.xRenderComponent.fVirtualHeight = 1;
            xGenericObject = Program.game._EntityMaster_AddDynamicEnvironment(
                DynamicEnvironmentCodex.ObjectTypes._Puzzle_World_Dragon + 2, v2Origin + new Vector2(0 + iStep * (bGateOpened ? 4 : 1) + 17, 0 + iCol * (bGateOpened ? 1 : 2))) as GenericPushableThing;
            xGenericObject.SetInfo(iStep, iCol, "PuzzleRockMove", true);
            xMoon = xGenericObject;
            xGenericObject = Program.game._EntityMaster_AddDynamicEnvironment(
                DynamicEnvironmentCodex.ObjectTypes._Puzzle_World_Dragon + 3, v2Origin + new Vector2(0 + iStep * (bGateOpened ? 2 : 0) + 17, 0 + iCol * 0)) as GenericPushableThing;
            xGenericObject.SetInfo(iStep, iCol, "PuzzleRockMove", true);
            xDragon = xGenericObject;

            xGate = Program.game._EntityMaster_AddDynamicEnvironment(
                DynamicEnvironmentCodex.ObjectTypes._Gate_Desert_DragonPuzzle, new Vector2(318, 142)) as Gate;
            xGate.xRenderComponent.fVirtualHeight = -100;
            // A finished puzzle reloads with the gate on animation 2 and every piece locked.
            if (bGateOpened)
            {
                xGate.xRenderComponent.SwitchAnimation(2);
                xWorld.bCantBePushed = true;
                xSun.bCantBePushed = true; 
                xMoon.bCantBePushed = true;
                xDragon.bCantBePushed = true;
            }

            BoxCollider col1 = new BoxCollider(216, 154, 219, 27);
            // Each box's mask holds only the _GiantObstacle layer, so these boxes collide only on
            // that layer.
            col1.ibitLayers = Utility.CreateIntMask(new int[]{ (int)ColliderLayer._GiantObstacle });
            Program.game.xCollisionMaster.RegisterStaticCollider(col1);
            BoxCollider col2 = new BoxCollider(411, 166, 42, 99);
            col2.ibitLayers = Utility.CreateIntMask(new int[] { (int)ColliderLayer._GiantObstacle });
            Program.game.xCollisionMaster.RegisterStaticCollider(col2);
            BoxCollider col3 = new BoxCollider(170, 254, 260, 26);
            col3.ibitLayers = Utility.CreateIntMask(new int[] { (int)ColliderLayer._GiantObstacle });
            Program.game.xCollisionMaster.RegisterStaticCollider(col3);
            BoxCollider col4 = new BoxCollider(192, 158, 36, 135);
            col4.ibitLayers = Utility.CreateIntMask(new int[] { (int)ColliderLayer._GiantObstacle });
            Program.game.xCollisionMaster.RegisterStaticCollider(col4);
        }

        public GenericPushableThing xDragon = null;
        public GenericPushableThing xWorld = null;
        public GenericPushableThing xMoon = null;
        public GenericPushableThing xSun = null;
        public Gate xGate = null;

        /// <summary>
        /// Timeline counter: 0 is idle, instruction 0 sets 1, and Update increments it every frame
        /// after that without resetting, so each event fires on one exact value.
        /// </summary>
        public int iOpenCounter = 0;
        public SortedAnimated xDragonFlash = null;
        public bool bGateOpened = false;

        /// <summary>
        /// Timeline values: 1, 3, 5 and 7 give ghost images of Moon, Sun, World and Dragon. At 20
        /// the twirl and fanfare play, at 40 the gate opens, and at 42 the last two ghosts appear.
        /// </summary>
        public override void Update()
        {
            if (iOpenCounter > 0)
                iOpenCounter++;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (!bGateOpened)
                {
                    if (iOpenCounter == 0)
                    {
                        // Each piece must be at rest, with iInTravel 0, and its position point
                        // must fall in its target rectangle. For example, Sun at (250,206) lies
                        // inside x 241–259 and y 199–210.
                        if (xDragon.iInTravel == 0 && xWorld.iInTravel == 0 && xMoon.iInTravel == 0 && xSun.iInTravel == 0)
                        {
                            if (new Rectangle(241, 199, 19, 12).Contains(Utility.Vector2ToPoint(xSun.xTransform.v2Pos)))
                            {
                                if (new Rectangle(311, 199, 19, 12).Contains(Utility.Vector2ToPoint(xWorld.xTransform.v2Pos)))
                                {
                                    if (new Rectangle(379, 198, 19, 12).Contains(Utility.Vector2ToPoint(xMoon.xTransform.v2Pos)))
                                    {
                                        if (new Rectangle(308, 174, 19, 12).Contains(Utility.Vector2ToPoint(xDragon.xTransform.v2Pos)))
                                        {
                                            // Applied locally before sending, so the host starts
                                            // its timeline in this same Update.
                                            OnInstruction(0);
                                            SendNetworkInstruction(0);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            int iDelay = 2;
            // With iDelay 2 and iDelExt 1, the four ghost images fire at 1, 3, 5 and 7.
            int iDelExt = 1;
            if (iOpenCounter == iDelExt)
            {
                IEffect xGhost = Program.game._EffectMaster_AddEffect(
                    new VFX_GenericGhostImage(xMoon.xTransform.v2Pos, xMoon.xRenderComponent, Color.White, 0.1f, 1.0f, 0));
                // Raised one step above the piece it copies.
                xGhost.xRenderComponent.fVirtualHeight++;
            }
            if (iOpenCounter == iDelExt + iDelay)
            {
                IEffect xGhost = Program.game._EffectMaster_AddEffect(
                    new VFX_GenericGhostImage(xSun.xTransform.v2Pos, xSun.xRenderComponent, Color.White, 0.1f, 1.0f, 0));
                xGhost.xRenderComponent.fVirtualHeight++;
            }
            if (iOpenCounter == iDelExt + iDelay * 2)
            {
                IEffect xGhost = Program.game._EffectMaster_AddEffect(
                    new VFX_GenericGhostImage(xWorld.xTransform.v2Pos, xWorld.xRenderComponent, Color.White, 0.1f, 1.0f, 0));
                xGhost.xRenderComponent.fVirtualHeight++;
            }
            if (iOpenCounter == iDelExt + iDelay * 3)
            {
                IEffect xGhost = Program.game._EffectMaster_AddEffect(
                    new VFX_GenericGhostImage(xDragon.xTransform.v2Pos, xDragon.xRenderComponent, Color.White, 0.1f, 1.0f, 0));
                xGhost.xRenderComponent.fVirtualHeight++;
            }

            int iTwirlDel = 20;
            if (iOpenCounter == iTwirlDel)
            {
                Animation twirl = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>(
                    @"Bkg/Zone017_Desert/Stuff/Ruin/DragonFinished"), new Vector2(27, 39), 4, 11, 51, 41, 0, 0, 11,
                    Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false);
                SortedAnimated sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(321, 153), twirl));
                sa.xRenderComponent.fVirtualHeight = 80;
                // Kept alive after its animation ends and stored in xDragonFlash, because value 42
                // copies its render component.
                sa.bDestroyAtEnd = false;
                xDragonFlash = sa;

                Program.game.xSoundSystem.PlayInterfaceCue("puzzle_solved_fanfare");
            }
            if (iOpenCounter == iTwirlDel + 24 - 2)
            {
                IEffect xGhost = Program.game._EffectMaster_AddEffect(
                    new VFX_GenericGhostImage(xDragon.xTransform.v2Pos, xDragon.xRenderComponent, 0.07f, 1.0f, 0.02f));
                xGhost.xRenderComponent.fVirtualHeight++;
                xGhost = Program.game._EffectMaster_AddEffect(
                    new VFX_GenericGhostImage(xDragonFlash.xTransform.v2Pos, xDragonFlash.xRenderComponent, 0.07f, 1.0f, 0.05f));
                xGhost.xRenderComponent.fVirtualHeight += 100;
            }
            if (iOpenCounter == iTwirlDel + 20)
            {
                Program.game.xSoundSystem.PlayInterfaceCue("DragonPuzzleOpenedDoor");

                // Setting bGateOpened stops the win check from starting the timeline again. The
                // flag, piece locks, quest objective and camera shake follow on each peer that
                // reaches 40.
                bGateOpened = true;

                xGate.Open();
                CAS.Flags.Add(FlagCodex.FlagID._MainQuest_Desert_StatuePuzzleFinished);

                xWorld.bCantBePushed = true;
                xSun.bCantBePushed = true;
                xMoon.bCantBePushed = true;
                xDragon.bCantBePushed = true;

                CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Objective_SpecialObjective.UniqueID._DoStuff_SolveDesertPuzzle, true);

                CAS.Camera.SetShake(30);
            }
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // 0 is the only ID handled; it starts the timeline and plays the finish cue.
            if (byInstructionID == 0)
            {
                iOpenCounter = 1;

                Program.game.xSoundSystem.PlayInterfaceCue("DragonPuzzleFinish");
            }
        }
    }
}

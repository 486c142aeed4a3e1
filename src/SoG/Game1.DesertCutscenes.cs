/*
 * Builds one Cutscene per desert scene ID through an if/else chain: the matching branch sets
 * timing and skip flags, queues events on the main track or numbered branches, and fills skip and
 * release lists, skip item grants and entity start and end states. Many branches read live state
 * while building, such as player positions, inventory, flags, quest progress, network role and
 * named entities, so the queue reflects the moment of the call. Release lists ending in
 * EnterAnotherCutscene chain scenes, such as the rival meeting into its boss name pause. An ID
 * with no branch throws before enID is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Steamworks;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using static SoG.SortedAnimated;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Builds a new Cutscene for the given ID, with its events, skip and release lists, and
        /// player start and end states. Most branches set bFadeOnSetup, iEndFrame and
        /// bRemoveAllMonsters explicitly rather than relying on defaults. An ID with no branch
        /// throws. Everything is read from live game state at build time, so build the scene right
        /// before it plays.
        /// </summary>
        public Cutscene _CutsceneMaster_GetCutsceneOfRegion_Desert(CutsceneLibrary.CutsceneID enID)
        {
            // Every branch writes into this one instance. Fields a branch does not touch keep
            // whatever the Cutscene constructor gave them, so bUnskippable, sPlayMusicOnEnd,
            // enZoneToAtEnd, iZoneSpawnPoint and the cloud slots change only in the branches that
            // name them. Anything a branch reads from the level or the players is copied into the
            // events at this point.
            Cutscene csReturn = new Cutscene();

            // The conditions are tested top to bottom with plain equality, and the first one that
            // matches is the only branch that runs. The Milk and Dairy purchase IDs share a single
            // condition further down, and the branch tells them apart again inside its body.
            if (enID == CutsceneLibrary.CutsceneID._MainStory_Desert_GiveCrownToDad)
            {
                csReturn.bFadeOnSetup = true;
                // 30000 is the end frame given to every long scene in this method. The three boss
                // name pauses use 42 instead, and each pins an EndCutscene event to that same
                // frame, so the short pauses are bounded by their end frame rather than by their
                // waits.
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;

                // The clouds sit 3000 to the right, matching this room's offset.
                csReturn.lv2CloudPositions[0] = new Vector2(416, 200) + new Vector2(3000, 0);
                csReturn.lv2CloudPositions[1] = new Vector2(416, 255) + new Vector2(3000, 0);
                csReturn.lv2CloudPositions[2] = new Vector2(461, 267) + new Vector2(3000, 0);
                // Each branch that places clouds writes exactly indexes 0 to 3, so
                // lv2CloudPositions must hold at least four entries. Here every slot carries the
                // same +3000 X shift as the start states at the bottom of this branch, which keeps
                // the clouds and the players in the same part of the map.
                csReturn.lv2CloudPositions[3] = new Vector2(509, 258) + new Vector2(3000, 0);

                // The opening runs in the order it is queued. The father takes animation 1, the
                // track pauses 30 frames, and then the first dialogue plays. The
                // WaitForDialogueEvent after it holds the track until that dialogue closes, and
                // this dialogue-then-wait pair repeats through the whole scene.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(1, NPCCodex.NPCTypes.Father));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_AfterTaiMing01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Player01 steps right at speed 1 for 15 frames. Read as speed times frames, the
                // same reading the Tanken end state relies on, that is about 15 units along X. The
                // two middle integers are passed exactly as written.
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(1, 0), 1f, 5, 0, 15));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(25));
                // The instruction is queued after a 25-frame wait, so it fires once the 15-frame
                // step has already run its course. The crown placement sound follows 8 frames
                // after the instruction.
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 60));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(8));
                csReturn.AddEvent(new CutsceneEvents.PlaySound("CrownPlacement"));
                // These three waits add up to 75 frames, 30 + 30 + 15, of stillness after the
                // placement sound and before the next dialogue.
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(15));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_AfterTaiMing01b"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Player01 switches to animation 3 and then backs off left at half speed for 30
                // frames, about 15 units. The father's question emote is queued with no wait in
                // between, so it starts alongside that backward step.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(3, NPCCodex.NPCTypes.Player01));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(15));
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(-1, 0), 0.5f, 7, 3, 30));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Question, NPCCodex.NPCTypes.Father, new Vector2(4, -35), 1f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));
                // After 30 frames the father walks right at 0.5 for 30 frames, roughly 15 units,
                // which is about the same distance Player01 moved left.
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Father, new Vector2(1, 0), 0.5f, 5, 1, 30));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_AfterTaiMing02"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Each emote here is attached at offset (4, -35) from the entity and followed by a
                // 60-frame pause, which gives the icon time to show before the next dialogue
                // opens.
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Question, NPCCodex.NPCTypes.Player01, new Vector2(4, -35), 1f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_AfterTaiMing03"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player01, new Vector2(4, -35), 1f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_AfterTaiMing04"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(8));
                // The father switches to animation 2 eight frames after the fourth dialogue
                // closes, and the last dialogue of the scene opens 20 frames later.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(2, NPCCodex.NPCTypes.Father));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(20));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_AfterTaiMing05"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // The quest is granted and its popup entered first. The special objective, the
                // boat-quest flag and the quest check are queued after it in this order, and the
                // release-time instruction follows them.
                csReturn.AddReleaseEvent(new CutsceneEvents.GetQuestAndEnterPopup(Quests.QuestCodex.QuestID._MainQuest_Desert_WhatFloatsYourBoat));
                csReturn.AddReleaseEvent(new CutsceneEvents.QuestSpecialObjective(Quests.Objective_SpecialObjective.UniqueID._TalkTo_Father));
                csReturn.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._MainStory_Desert_DadGaveBoatQuest, true));
                csReturn.AddReleaseEvent(new CutsceneEvents.CheckForQuestsEvent());

                // This instruction runs at release, after the quest and flag updates above.
                csReturn.AddReleaseEvent(new CutsceneEvents.BagmanInstructionEvent(0, 61));

                // These start states hold no collider change, unlike the Farma cave scenes.
                // Player01 starts at facing 3 and the other three at 0. Their X values around 3434
                // to 3474 sit inside the same +3000 area as the clouds above.
                csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(3467, 170), 3));
                csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(3474, 219), 0));
                csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(3434, 226), 0));
                csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(3452, 248), 0));
            }
            else if (enID == CutsceneLibrary.CutsceneID._MainStory_Desert_EnterMathCave)
            {
                // This scene sets no start or end states and no clouds, and it does not fade on
                // setup. Its only lasting effects are the flag and the viewport release queued at
                // its end.
                csReturn.bFadeOnSetup = false;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(25));
                
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Upset, NPCCodex.NPCTypes.Father, new Vector2(4, -35), 1f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                // The pan handle is kept so the dialogue can run while the camera is still moving.
                // It is waited on only after the dialogue.
                CutsceneEvents.CutsceneEvent ce_a = csReturn.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(320, 180), 2f, true, true, false));
                // The 120-frame wait and the dialogue both run while the camera pan toward (320,
                // 180) at speed 2 is still under way, because the pan is not awaited until after
                // the dialogue closes.
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(120));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_EnterMathCave01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                csReturn.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(ce_a));
                // This hands the camera back to the local player and holds the timeline until that
                // move arrives.
                csReturn.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(csReturn.AddEvent(new CutsceneEvents.MoveCameraEvent(CutsceneEvents.MoveCameraEvent.GetPosition.LocalPlayer, 2f, false, false))));

                // The viewport is released both on skip and at normal release, so the camera is
                // never left locked either way.
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.ReleaseCameraViewPortEvent());
                csReturn.AddReleaseEvent(new CutsceneEvents.ReleaseCameraViewPortEvent());
                // The watched flag is written at release, not during the scene, so it is set once,
                // after every queued event has been reached.
                csReturn.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._MainStory_Desert_MathPuzzleCutsceneWatched, true));
            }
            else if (enID == CutsceneLibrary.CutsceneID._MainStory_Desert_MeetMarino)
            {
                csReturn.bFadeOnSetup = true;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;
                // Co-op, or a save where a Player02 entity already exists, gets a fade with fixed
                // start and end spots. A lone player walks in unfaded and keeps their own X at the
                // end.
                bool doTransitionBasedOnZoningFlags = (CAS.NumberOfPlayers > 1 || xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.Player02));
                // This overrides the true set at line 117. Only this value counts.
                csReturn.bFadeOnSetup = doTransitionBasedOnZoningFlags;

                // These cloud positions use raw coordinates with no offset added. They sit around
                // X 315 to 449 and Y 1035 to 1083, near the spot where the rival enters and the
                // players end.
                csReturn.lv2CloudPositions[0] = new Vector2(349, 1035);
                csReturn.lv2CloudPositions[1] = new Vector2(315, 1042);
                csReturn.lv2CloudPositions[2] = new Vector2(449, 1068);
                csReturn.lv2CloudPositions[3] = new Vector2(447, 1083);

                // ReviveAllPlayers is the first event queued, ahead of every animation and move
                // that targets a player in this scene.
                csReturn.AddEvent(new CutsceneEvents.ReviveAllPlayers());

                // Instruction (0, 12) and the enemy purge are both queued before any player walks
                // in. The DestroyAllEnemiesExcept list names Main_Rival and Chicken only.
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 12));
                // The rival and chickens are kept. Every other enemy is removed before the
                // meeting.
                csReturn.AddEvent(new CutsceneEvents.DestroyAllEnemiesExcept(new NPCCodex.NPCTypes[] { NPCCodex.NPCTypes.Main_Rival, NPCCodex.NPCTypes.Chicken }));

                // Animation 6 is set on Player01 before the walk-ins. Facing 6 is also the value
                // in the co-op start states further down.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(6, NPCCodex.NPCTypes.Player01));
                // Collecting the four move handles lets one WaitUntilEventsFinished hold the track
                // until every walk-in ends. Player01 walks longest, 55 frames at speed 2, about
                // 110 units down. Player02 walks 50 frames, about 100 units.
                List<CutsceneEvents.CutsceneEvent> lxWaitTillMove = new List<CutsceneEvents.CutsceneEvent>();
                lxWaitTillMove.Add(csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(0, 1), 2f, 6, 10, 55)));
                lxWaitTillMove.Add(csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player02, new Vector2(0, 1), 2f, 6, 10, 50)));
                lxWaitTillMove.Add(csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player03, new Vector2(0, 1), 2f, 6, 10, 54)));
                lxWaitTillMove.Add(csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player04, new Vector2(0, 1), 2f, 6, 10, 52)));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));
                csReturn.AddEvent(new CutsceneEvents.StopSong(false));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MeetMarino01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // The dialogue can end before the players finish walking in. This waits for all
                // four moves.
                csReturn.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(lxWaitTillMove.ToArray()));

                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Question, NPCCodex.NPCTypes.Player01, new Vector2(4, -35), 1f));
                // Player01 settles to animation 0 right after its question emote. The others
                // follow 4 frames apart, so the settle spans 12 frames, and a 35-frame pause comes
                // before the camera moves.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(0, NPCCodex.NPCTypes.Player01));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(0, NPCCodex.NPCTypes.Player02));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(0, NPCCodex.NPCTypes.Player03));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(0, NPCCodex.NPCTypes.Player04));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(35));
                // The camera eases to (414, 1020) at speed 1 and is not awaited, so the rival's
                // song, placement and walk begin straight after it starts.
                csReturn.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(414, 1020), 1f, true, false, false));

                csReturn.AddEvent(new CutsceneEvents.PlaySong("MarinoTheme", false));
                // The rival is set at (411, 816) and walks down at speed 1 for 140 frames, about
                // 140 units to Y 956. The track waits 136 frames, so the next dialogue opens 4
                // frames before that walk ends.
                csReturn.AddEvent(new CutsceneEvents.SetPositionEvent(NPCCodex.NPCTypes.Main_Rival, new Vector2(411, 816)));
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Main_Rival, new Vector2(0, 1), 1f, 6, 2, 140));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(136));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MeetMarino02"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Dots, NPCCodex.NPCTypes.Main_Rival, new Vector2(4, -35), 1f));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));

                // The players edge forward at 0.75 for 58 to 66 frames, about 44 to 50 units each,
                // with their starts spaced 4 frames apart so they move as a ragged line.
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(0, 1), 0.75f, 6, 10, 66));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player02, new Vector2(0, 1), 0.75f, 6, 10, 62));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player03, new Vector2(0, 1), 0.75f, 6, 10, 58));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player04, new Vector2(0, 1), 0.75f, 6, 10, 60));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));
                // Animation 5020 goes on the rival just before a fast move down at speed 4. This
                // MoveEvent form takes 14 and 0.95 in place of the two integers and the frame
                // count used by the walk-ins.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(5020, NPCCodex.NPCTypes.Main_Rival));
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Main_Rival, new Vector2(0, 1), 4f, 14, 0.95f));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 0));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));

                // The exclamations are queued for Player01, Player02 and Player04 only. Player03
                // gets none at this point.
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player01, new Vector2(4, -35), 1f));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player02, new Vector2(4, -35), 1f));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player04, new Vector2(4, -35), 1f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(6));

                // A 14-frame wait sits between this dialogue and its WaitForDialogueEvent, unlike
                // most pairs in this method, where the wait is queued directly after the dialogue.
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MeetMarino03"));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(14));

                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));
                // The four players return to animation 0 in three steps 2 frames apart, with
                // Player02 and Player03 switching on the same frame.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(0, NPCCodex.NPCTypes.Player01));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(2));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(0, NPCCodex.NPCTypes.Player02));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(0, NPCCodex.NPCTypes.Player03));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(2));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(0, NPCCodex.NPCTypes.Player04));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MeetMarino03b"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.StopSong(false));

                // The song is stopped just before the rival's animation 5009. The clone sound
                // starts 12 frames later and plays for the 48-frame wait that follows it.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(5009, NPCCodex.NPCTypes.Main_Rival));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(12));
                csReturn.AddEvent(new CutsceneEvents.PlaySound("MarinoCutsceneClones", true));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(48));

                // The third argument counts 0, 1, 2 and 3 at steps 3 frames apart. The skip list
                // repeats these same four calls, so a skipped scene issues the same instruction
                // set.
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 2, 0f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(3));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 2, 1f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(3));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 2, 2f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(3));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 2, 3f));

                // The 60- and 4-frame waits give 64 frames in all before the battle song starts.
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));
                // MarinoBattle is started here and is named again by the name pause scene this one
                // chains into, both at that scene's frame 2 and as its end music.
                csReturn.AddEvent(new CutsceneEvents.PlaySong("MarinoBattle", true));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(20));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MeetMarino04"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // This chains straight into the boss name scene after release.
                csReturn.AddReleaseEvent(new CutsceneEvents.EnterAnotherCutscene(CutsceneLibrary.CutsceneID._MainStory_Desert_MarinoBossNamePause));

                // On skip, instruction (0, 0) and the four (0, 2, n) steps are replayed, matching
                // the instruction calls the watched scene makes.
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 0));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 2, 0f));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 2, 1f));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 2, 2f));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 2, 3f));
                // Speed 10000 snaps the camera to the framing the scene would have reached.
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.MoveCameraEvent(new Vector2(414, 1020), 10000f, true, false, false));

                // The four co-op start spots lie between X 389 and 436 and Y 927 and 949. All use
                // facing 6, the same value given to Player01's walk-in animation.
                if (doTransitionBasedOnZoningFlags)
                {
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(412, 948), 6));
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(389, 949), 6));
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(436, 947), 6));
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(397, 927), 6));
                }

                if (doTransitionBasedOnZoningFlags)
                {
                    // On the faded path Player01 ends at the fixed spot (410, 1101). Every player
                    // end state in this branch turns movement collision back on.
                    csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(410, 1101), 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                }
                else
                {
                    // With no fade the local player keeps their current X, so they are not snapped
                    // sideways. Only Y is forced to 1095, below the rival's end spot at 996.
                    csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(CAS.LocalPlayer.xEntity.xTransform.v2Pos.X, 1095), 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                }
                // Player02 to Player04 get fixed end spots on both paths, because only Player01's
                // entry depends on the bool.
                csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(389, 1095), 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(436, 1100), 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(397, 1076), 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));


                // The rival must end where the boss fight that follows expects it. Facing 14
                // matches the value passed to the charge MoveEvent.
                csReturn.denxEndState.Add(NPCCodex.NPCTypes.Main_Rival, new Cutscene.EntityState(new Vector2(411, 996), 14));
            }
            else if (enID == CutsceneLibrary.CutsceneID._MainStory_Desert_MarinoBossNamePause)
            {
                // No fade, unskippable, and an end frame of 42 make this a short fixed pause that
                // the rival meeting's release event enters.
                csReturn.bFadeOnSetup = false;
                csReturn.bUnskippable = true;
                csReturn.bRemoveAllMonsters = false;
                csReturn.iEndFrame = 42;

                // The flash event is built first and held in a local, so the same instance can be
                // queued at frame 10 and also named in the frame-20 wait.
                CutsceneEvents.CutsceneEvent ceWatchForDeath = new CutsceneEvents.StartBossNameFlash(EnemyCodex.EnemyTypes.MarinoV2, true);
                // The battle song is set to play on end as well as at frame 2.
                csReturn.sPlayMusicOnEnd = "MarinoBattle";

                // These AddEvent overloads pin events to exact frames: song at 2, name flash at
                // 10, and the wait on it at 20. The scene ends at frame 42, its iEndFrame.
                csReturn.AddEvent(2, new CutsceneEvents.PlaySong("MarinoBattle", true));
                csReturn.AddEvent(10, ceWatchForDeath);
                // Holds the timeline at frame 20 until the boss name flash finishes.
                csReturn.AddEvent(20, new CutsceneEvents.WaitUntilEventsFinished(ceWatchForDeath));
                // This 50-frame wait takes no frame number, unlike the pinned events around it.
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(50));
                // End is placed on iEndFrame itself, so changing iEndFrame moves the end event
                // with it.
                csReturn.AddEvent(csReturn.iEndFrame, new CutsceneEvents.EndCutscene());
                // This branch has no skip list. The scene is marked unskippable above, so release
                // is the only list that carries an instruction, (0, 3).
                csReturn.AddReleaseEvent(new CutsceneEvents.BagmanInstructionEvent(0, 3));
            }
            else if (enID == CutsceneLibrary.CutsceneID._MainStory_Desert_DefeatMarino)
            {
                csReturn.bFadeOnSetup = true;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;

                csReturn.bFadeOnSetup = false;
                // The players are revived before the song stops and before the rival is turned
                // toward them.
                csReturn.AddEvent(new CutsceneEvents.ReviveAllPlayers());

                csReturn.AddEvent(new CutsceneEvents.StopSong(false));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));
                // The rival is pointed at each of the four players in turn, with no wait between
                // the calls. Player04's entry is the last one queued.
                csReturn.AddEvent(new CutsceneEvents.LookAtOtherEntity(NPCCodex.NPCTypes.Main_Rival, NPCCodex.NPCTypes.Player01, 0));
                csReturn.AddEvent(new CutsceneEvents.LookAtOtherEntity(NPCCodex.NPCTypes.Main_Rival, NPCCodex.NPCTypes.Player02, 0));
                csReturn.AddEvent(new CutsceneEvents.LookAtOtherEntity(NPCCodex.NPCTypes.Main_Rival, NPCCodex.NPCTypes.Player03, 0));
                csReturn.AddEvent(new CutsceneEvents.LookAtOtherEntity(NPCCodex.NPCTypes.Main_Rival, NPCCodex.NPCTypes.Player04, 0));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                // The desert song starts 60 frames after the rival has been turned toward the
                // players, replacing the song that was stopped at the start.
                csReturn.AddEvent(new CutsceneEvents.PlaySong("Desert", true));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DefeatMarino01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(20));

                // Main_Rival must be in denxNamedEntities and must be an Enemy. Otherwise the
                // lookup or the cast throws while the scene is being built. Its facing is read
                // once here, not when the event runs.
                Enemy enMarino = (Enemy)xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Rival];
                // This check picks the pose from the rival's current direction. For example,
                // direction 1 queues animation 1002, and any other value, such as 3, queues 1003.
                if (enMarino.byAnimationDirection == 1)
                    csReturn.AddEvent(new CutsceneEvents.AnimationEvent(1002, NPCCodex.NPCTypes.Main_Rival));
                else
                    csReturn.AddEvent(new CutsceneEvents.AnimationEvent(1003, NPCCodex.NPCTypes.Main_Rival));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DefeatMarino02"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Animation 5002 holds for 80 frames before the rival drops back to animation 1.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(5002, NPCCodex.NPCTypes.Main_Rival));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(80));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(1, NPCCodex.NPCTypes.Main_Rival));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DefeatMarino03"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(8));
                // The rival must reach (412, 944) before the next dialogue starts.
                csReturn.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(csReturn.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Main_Rival, new Vector2(412, 944), 1f, 4, 2, true, false))));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DefeatMarino03b"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));

                // After animation 8, the rival moves up at speed 3 for 60 frames, about 180 units,
                // taking it from near Y 944 toward Y 764.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(8, NPCCodex.NPCTypes.Main_Rival));
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Main_Rival, new Vector2(0, -1), 3f, 60));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));

                // The camera pan starts now but is only awaited after the last dialogue, so the
                // two overlap.
                CutsceneEvents.CutsceneEvent ceMoveCamera = csReturn.AddEvent(new CutsceneEvents.MoveCameraEvent(CutsceneEvents.MoveCameraEvent.GetPosition.LocalPlayer, 1f, false, false));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DefeatMarino04"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                csReturn.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(ceMoveCamera));

                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.SetPositionEvent(NPCCodex.NPCTypes.Main_Rival, new Vector2(-100, -100)));

                // (-100, -100) moves the rival off the map, whether the scene is watched or
                // skipped.
                csReturn.AddReleaseEvent(new CutsceneEvents.SetPositionEvent(NPCCodex.NPCTypes.Main_Rival, new Vector2(-100, -100)));
                // At release, the defeat flag is set after the rival has been moved off the map,
                // and instruction 11 and the viewport release follow in that order.
                csReturn.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._MainStory_Desert_MarinoDefeated, true));
                csReturn.AddReleaseEvent(new CutsceneEvents.BagmanInstructionEvent(0, 11));
                csReturn.AddReleaseEvent(new CutsceneEvents.ReleaseCameraViewPortEvent());
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.ReleaseCameraViewPortEvent());
            }
            else if (enID == CutsceneLibrary.CutsceneID._MainStory_Desert_EnterPortMonnaie)
            {
                // The camera is placed and panned before any player moves. The walk-ins below
                // start while the pan is still running.
                csReturn.bFadeOnSetup = false;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;

                // The first move snaps the camera to (821, 510). The second pans up to (821, 253)
                // at speed 1, and its handle lets the scene wait for the pan.
                csReturn.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(821, 510), 10000f, false, false, false));
                CutsceneEvents.CutsceneEvent ce_a = csReturn.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(821, 253), 1f, false, false, false));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(80));
                // The zone title appears 80 frames into the pan, and the players start walking 20
                // frames after it.
                csReturn.AddEvent(new CutsceneEvents.ShowZoneTitleEvent());
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(20));
                // Each player walks down at speed 1 for 50 to 58 frames, from start spots near Y
                // 98 to 139. These moves are not collected, so only the camera pan is awaited.
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(0, 1), 1f, 6, 10, 58));
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player02, new Vector2(0, 1), 1f, 6, 10, 50));
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player03, new Vector2(0, 1), 1f, 6, 10, 54));
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player04, new Vector2(0, 1), 1f, 6, 10, 52));
                csReturn.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(ce_a));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(40));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_EnterPortMonnaie01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // ce_a is reused for the return pan. The earlier handle has already been waited on
                // at line 357.
                ce_a = csReturn.AddEvent(new CutsceneEvents.MoveCameraEvent(CutsceneEvents.MoveCameraEvent.GetPosition.LocalPlayer, 1f, false, false));
                csReturn.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(ce_a));

                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.ReleaseCameraViewPortEvent());
                csReturn.AddReleaseEvent(new CutsceneEvents.ReleaseCameraViewPortEvent());
                csReturn.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._MainStory_Desert_EnterPortMonnaieCutsceneWatched, true));

                // All four start spots use facing 6 and sit between X 800 and 836, just above the
                // path the walk-ins take downward.
                csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(819, 139), 6));
                csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(800, 123), 6));
                csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(836, 122), 6));
                csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(811, 98), 6));
            }
            else if (enID == CutsceneLibrary.CutsceneID._MainStory_Desert_MorganMoves)
            {
                // Instruction 7 follows the first dialogue and an indefinite wait follows it, so
                // the rest of this scene depends on that wait being ended elsewhere.
                csReturn.bFadeOnSetup = true;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MorganMove01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 7));

                // WaitIndefinitelyEvent holds the main track with no frame limit. Nothing queued
                // in this branch ends it.
                csReturn.AddEvent(new CutsceneEvents.WaitIndefinitelyEvent());

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(90));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Dots, NPCCodex.NPCTypes.Main_Tanken, new Vector2(4, -35), 1f));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(160));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MorganMove02"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(8));
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Main_Tanken, new Vector2(1, 0), 1f, 5, 3, 29));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(20));
                // Player01 takes animation 1 twenty frames into Tanken's 29-frame walk, so the
                // turn happens while Tanken is still moving.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(1, NPCCodex.NPCTypes.Player01));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                // The 10- and 70-frame waits give 80 frames before the last dialogue.
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(70));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MorganMove03"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Only the server adds this skip instruction.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    csReturn.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 10));
                }

                // Instruction 5 is queued for release on every role, while the skip-only
                // instruction 10 is added for the server alone.
                csReturn.AddReleaseEvent(new CutsceneEvents.BagmanInstructionEvent(0, 5));

                csReturn.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._MainStory_Desert_MorganMoved, true));
                csReturn.AddReleaseEvent(new CutsceneEvents.CheckForQuestsEvent());

                // bFadeOnSetup is set true above, so these start states are always added.
                if (csReturn.bFadeOnSetup)
                {
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(341, 224), 0));
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(321, 230), 0));
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(359, 231), 0));
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(343, 245), 0));
                }

                // The end spot is the current position plus 29 on X, which matches the 29-frame
                // move at speed 1 in direction (1, 0). A skipped scene ends where a watched one
                // does.
                csReturn.denxEndState.Add(NPCCodex.NPCTypes.Main_Tanken, new Cutscene.EntityState(xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Tanken].xTransform.v2Pos + new Vector2(29, 0), 3));
            }
            else if (enID == CutsceneLibrary.CutsceneID._MainStory_Desert_TalkToBlackFerrets)
            {
                // The clouds use the same (3000, 3000) offset as this scene's start states and as
                // the later return visit to this room.
                csReturn.bFadeOnSetup = true;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;

                csReturn.lv2CloudPositions[0] = new Vector2(299, 231) + new Vector2(3000, 3000);
                csReturn.lv2CloudPositions[1] = new Vector2(410, 209) + new Vector2(3000, 3000);
                csReturn.lv2CloudPositions[2] = new Vector2(410, 259) + new Vector2(3000, 3000);
                csReturn.lv2CloudPositions[3] = new Vector2(282, 193) + new Vector2(3000, 3000);

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(24));
                // This AnimationEvent overload takes the NPC first and the animation second, the
                // reverse of the form used for Player01 and the rival in the earlier scenes.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Fred, 102));

                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Fred, new Vector2(4, -30), 1f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_BlackFerrets_GetQuest01_a"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Teddy, 102));
                // Teddy's animation 102 and upset emote are queued together, mirroring Fred's 102
                // and exclamation at the start of the scene.
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Upset, NPCCodex.NPCTypes.Teddy, new Vector2(4, -30), 1f));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(40));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_BlackFerrets_GetQuest01_b"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Angry, NPCCodex.NPCTypes.Vilya, new Vector2(4, -20), 1f));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(40));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_BlackFerrets_GetQuest01_c"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Fred and Teddy switch to animation 103 on the same frame, 8 frames before
                // Player01's dots emote.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Fred, 103));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Teddy, 103));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(8));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Dots, NPCCodex.NPCTypes.Player01, new Vector2(4, -30), 1f));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(84));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_BlackFerrets_GetQuest01b"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Vilya, 101));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(44));
                // Each of the three punches follows one pattern: Vilya's animation 101, a 44-frame
                // wait, a shake of 40, the punch sound attached to Vilya, and then Fred and Teddy
                // switching to animation 101.
                csReturn.AddEvent(new CutsceneEvents.SetCameraShakeEvent(40));
                csReturn.AddEvent(new CutsceneEvents.PlayAttachedSound(NPCCodex.NPCTypes.Vilya, "Hit_Punchy"));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Fred, 101));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Teddy, 101));
                // From this point on, Fred's emotes use offset (-7, -25) while Teddy's stay at (4,
                // -30).
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Upset, NPCCodex.NPCTypes.Fred, new Vector2(-7, -25), 1f));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Teddy, new Vector2(4, -30), 1f));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(50));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_BlackFerrets_GetQuest02a"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_BlackFerrets_GetQuest02b"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Dots, NPCCodex.NPCTypes.Vilya, new Vector2(4, -20), 1f));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_BlackFerrets_GetQuest03"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(35));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_BlackFerrets_GetQuest03b"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Vilya, 101));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(44));
                csReturn.AddEvent(new CutsceneEvents.SetCameraShakeEvent(40));
                csReturn.AddEvent(new CutsceneEvents.PlayAttachedSound(NPCCodex.NPCTypes.Vilya, "Hit_Punchy"));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Fred, 101));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Teddy, 101));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Fred, new Vector2(-7, -25), 1f));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Upset, NPCCodex.NPCTypes.Teddy, new Vector2(4, -30), 1f));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(20));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_BlackFerrets_GetQuest04"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(40));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_BlackFerrets_GetQuest05"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Teddy, new Vector2(4, -30), 1f));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Fred, new Vector2(-7, -25), 1f));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_BlackFerrets_GetQuest06"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Vilya, 101));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(44));
                csReturn.AddEvent(new CutsceneEvents.SetCameraShakeEvent(40));
                csReturn.AddEvent(new CutsceneEvents.PlayAttachedSound(NPCCodex.NPCTypes.Vilya, "Hit_Punchy"));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Fred, 101));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Teddy, 101));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(80));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_BlackFerrets_GetQuest07"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // The special objective is completed before the new quest is granted. The flag,
                // instruction 8 and the quest check are queued after them.
                csReturn.AddReleaseEvent(new CutsceneEvents.QuestSpecialObjective(Quests.Objective_SpecialObjective.UniqueID._DoStuff_FindBlackFerrets));
                csReturn.AddReleaseEvent(new CutsceneEvents.GetQuestAndEnterPopup(Quests.QuestCodex.QuestID._MainQuest_Desert_AFarePrice));
                csReturn.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._MainStory_Desert_GotQuestFromBlackFerrets, true));
                csReturn.AddReleaseEvent(new CutsceneEvents.BagmanInstructionEvent(0, 8));
                csReturn.AddReleaseEvent(new CutsceneEvents.CheckForQuestsEvent());

                // bFadeOnSetup is true for this branch, so this block adds the four start spots
                // every time the scene is built.
                if (csReturn.bFadeOnSetup)
                {
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(357, 232) + new Vector2(3000f, 3000f), 0));
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(335, 243) + new Vector2(3000f, 3000f), 0));
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(378, 246) + new Vector2(3000f, 3000f), 0));
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(361, 260) + new Vector2(3000f, 3000f), 0));
                }
            }
            else if (enID == CutsceneLibrary.CutsceneID._MainStory_Desert_TakeTheRedSun)
            {
                csReturn.bFadeOnSetup = true;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;
                csReturn.bUnskippable = false;

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));
                // Animation 81 is the pose that other branches pair with ItemGetAnimationEvent.
                // Here it plays before the sign is placed above Player01.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player01));

                // The sign is hidden off the map, then faded in above Player01 from a height of
                // 200.
                csReturn.AddEvent(new CutsceneEvents.SetPositionEvent(NPCCodex.NPCTypes.GuestOrSign01, new Vector2(-100, -100)));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));
                csReturn.AddEvent(new CutsceneEvents.SetAlpha(0f, NPCCodex.NPCTypes.GuestOrSign01));
                csReturn.AddEvent(new CutsceneEvents.SetVirtualHeight(200f, NPCCodex.NPCTypes.GuestOrSign01));
                csReturn.AddEvent(new CutsceneEvents.SetPositionEvent(NPCCodex.NPCTypes.GuestOrSign01, new Vector2(0f, -10), NPCCodex.NPCTypes.Player01));
                csReturn.AddEvent(new CutsceneEvents.CreateFadeInWatcher(NPCCodex.NPCTypes.GuestOrSign01, 10));

                // The fade-in watcher runs while the sign rises at 0.75 for 18 frames, about 13.5
                // units upward.
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.GuestOrSign01, new Vector2(0f, -1f), 0.75f, 18));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_RockScene01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(20));

                // The boulder sound, the shake, instruction 8, the song stop and Player01's
                // animation 96 are queued with no wait between them, so they start together.
                csReturn.AddEvent(new CutsceneEvents.PlaySound("BoulderFallDown", true));
                csReturn.AddEvent(new CutsceneEvents.SetCameraShakeEvent(40));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 8));
                csReturn.AddEvent(new CutsceneEvents.StopSong(false));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(96, NPCCodex.NPCTypes.Player01));
                // The sign moves up 4 frames and back down 4 frames at speed 1, ending where it
                // started.
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.GuestOrSign01, new Vector2(0f, -1f), 1f, 4));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.GuestOrSign01, new Vector2(0f, 1f), 1f, 4));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));
                // The 4- and 20-frame waits give 24 frames before instruction 9.
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(20));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 9));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(42));

                // Instruction 0 and the Challenge song start together. Twenty frames later a shake
                // and animation 97 come with a speed-2 jolt of the sign, after which its height is
                // dropped to 10.
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 0));
                csReturn.AddEvent(new CutsceneEvents.PlaySong("Challenge", false));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(20));

                csReturn.AddEvent(new CutsceneEvents.SetCameraShakeEvent(40));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(97, NPCCodex.NPCTypes.Player01));
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.GuestOrSign01, new Vector2(0f, -1f), 2f, 4));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));
                csReturn.AddEvent(new CutsceneEvents.SetVirtualHeight(10f, NPCCodex.NPCTypes.GuestOrSign01));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 2));

                // The exclamations are queued for Player02 to Player04 only, since Player01 is the
                // one holding the pose.
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player02, new Vector2(4, -30), 1f));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player03, new Vector2(4, -30), 1f));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player04, new Vector2(4, -30), 1f));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(52));

                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(0, NPCCodex.NPCTypes.Player01));

                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Upset, NPCCodex.NPCTypes.Player01, new Vector2(4, -30), 1f));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_RockScene01b"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Release issues instruction 1, while the skip list issues instruction 4 and
                // restarts the Challenge song, so the two paths send different instructions.
                csReturn.AddReleaseEvent(new CutsceneEvents.BagmanInstructionEvent(0, 1));
                // The height is reset to 0 at release. During the scene it is raised to 200 and
                // later set to 10.
                csReturn.AddReleaseEvent(new CutsceneEvents.SetVirtualHeight(0f, NPCCodex.NPCTypes.GuestOrSign01));

                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 4));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.PlaySong("Challenge", true));

                // Player01's end state puts it on its start spot (320, 207), with facing changed
                // from 2 to 0.
                if (csReturn.bFadeOnSetup)
                {
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(320, 207), 2));
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(320, 236), 0));
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(297, 251), 0));
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(341, 251), 0));

                    csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(320, 207), 0));
                }
            }
            else if (enID == CutsceneLibrary.CutsceneID._MainStory_Desert_SolGemAppears)
            {
                // sPlayMusicOnEnd, the in-scene PlaySong and the skip PlaySong all name
                // BossBattle01.
                csReturn.bFadeOnSetup = false;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;
                csReturn.sPlayMusicOnEnd = "BossBattle01";

                csReturn.AddEvent(new CutsceneEvents.ReviveAllPlayers());
                // The rock's animation and camera are set before the slot assignment, which reads
                // the rock's current position.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(3, NPCCodex.NPCTypes.GuestOrSign01));
                csReturn.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(320, 902), 1f, false, false, false));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 10));

                // v2Pos is read once, at build time. Every slot distance, flee side and facing
                // below uses this single value. If GuestOrSign01 is not a key in
                // denxNamedEntities, the lookup fails and no scene is returned.
                Vector2 v2Pos = xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01].xTransform.v2Pos;
                // Five of the ten slots have X below 320 and five have X above it, all with Y
                // between 916 and 943.
                List<Vector2> lxPos = new List<Vector2>() { new Vector2(289, 916), new Vector2(302, 939), new Vector2(352, 916), new Vector2(338, 934), new Vector2(214, 932), new Vector2(394, 943), new Vector2(426, 916), new Vector2(196, 916), new Vector2(255, 917), new Vector2(379, 917) };
                Dictionary<NPCCodex.NPCTypes, Vector2> dixPos = new Dictionary<NPCCodex.NPCTypes, Vector2>();
                // This maps a player's NPC name to the side it flees toward, 1 or 3. Players in it
                // get neither an approach move nor an end state.
                Dictionary<NPCCodex.NPCTypes, byte> donotapprochrock = new Dictionary<NPCCodex.NPCTypes, byte>();
                // Each player takes the nearest free slot out of ten, so players standing near
                // each other spread out around the gem. Anyone within 18 units of the gem skips
                // the walk and flees to the side they stand on: direction 1 if left of the gem, 3
                // if right.
                foreach (PlayerView pView in dixPlayers.Values)
                {
                    // The starting distance of 100000 sits above any distance between these slots
                    // and a player in the room, so the first slot checked becomes the first
                    // candidate.
                    float fDistance = 100000; int iCloseIndex = -1;
                    float fDist;
                    Vector2 repPos = Vector2.Zero;
                    // Example: a player at (330, 905) next to a gem at (320, 902) is about 10.4
                    // units away, under 18. Since 330 > 320 the player gets direction 3 and is
                    // sent right.
                    if (Vector2.Distance(pView.xEntity.xTransform.v2Pos, v2Pos) < 18f)
                    {
                        if (pView.xEntity.xTransform.v2Pos.X < v2Pos.X)
                            donotapprochrock.Add(NPCCodex.NPCTypes.Player01 + pView.xEntity.byPlayerNumberOnServer, 1);
                        else
                            donotapprochrock.Add(NPCCodex.NPCTypes.Player01 + pView.xEntity.byPlayerNumberOnServer, 3);
                        continue;
                    }
                    // The strict < keeps the earlier slot on a tie, so list order breaks ties
                    // between equally near slots.
                    for (int i = 0; i < lxPos.Count; i++)
                    {
                        fDist = Vector2.Distance(lxPos[i], pView.xEntity.xTransform.v2Pos);
                        if (fDist < fDistance)
                        {
                            repPos = lxPos[i];
                            iCloseIndex = i;
                            fDistance = fDist;
                        }
                    }
                    // The slot is removed once taken, so two players never share one. With ten
                    // slots and at most four players the list cannot run out.
                    lxPos.RemoveAt(iCloseIndex);
                    // Add throws if two views share a player number, because the same key would be
                    // added twice.
                    dixPos.Add(NPCCodex.NPCTypes.Player01 + pView.xEntity.byPlayerNumberOnServer, repPos);
                }
                // Every one of Player01 to Player04 gets an entry, so the facing loops and
                // end-state lookups below never miss a key. An absent player gets their entity
                // position if it exists, otherwise zero.
                for (int i = 0; i < 4; i++)
                {
                    NPCCodex.NPCTypes eName = NPCCodex.NPCTypes.Player01 + i;
                    if (!dixPos.ContainsKey(eName))
                    {
                        if (xLevelMaster.denxNamedEntities.ContainsKey(eName))
                            dixPos[eName] = xLevelMaster.denxNamedEntities[eName].xTransform.v2Pos;
                        else
                            dixPos[eName] = Vector2.Zero;
                    }
                }

                foreach (KeyValuePair<NPCCodex.NPCTypes, Vector2> kvp in dixPos)
                {
                    // byState starts at 0, so a spot outside every box keeps facing 0.
                    byte byState = 0;
                    Point pPosLoc = Utility.Vector2ToPoint(kvp.Value);

                    // Contains excludes the right and bottom edges. The two 182-by-175 boxes cover
                    // X 109 to 290 and 351 to 532, both over Y 855 to 1029. For example, slot
                    // (289, 916) falls in the left box and gets 1, and (352, 916) falls in the
                    // right box and gets 3. The left box is tested first where it overlaps the
                    // middle box.
                    Rectangle rKeepOut = new Rectangle(109, 855, 182, 175);
                    if (rKeepOut.Contains(pPosLoc))
                        byState = 1;
                    else if (new Rectangle(351, 855, 182, 175).Contains(pPosLoc))
                        byState = 3;
                    else if (new Rectangle(285, 929, 74, 132).Contains(pPosLoc))
                        byState = 0;
                    // Fleeing players get no approach move. Their sideways dash is queued after
                    // the first sound instead.
                    if (!donotapprochrock.ContainsKey(kvp.Key))
                    {
                        // Filled-in players who never fled also get a move. One without an entity
                        // was given Vector2.Zero, so its move targets (0, 0).
                        csReturn.AddEvent(new CutsceneEvents.AdvancedMoveEvent(kvp.Key, kvp.Value, 2f, 4, byState, true, true));
                    }
                }

                csReturn.AddEvent(new CutsceneEvents.PlaySound("SolGemIntroSequenceA", true));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(64));

                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player01, new Vector2(4, -30), 1f));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player02, new Vector2(4, -30), 1f));
                // Only Player01, Player02 and Player04 get exclamations here.
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player04, new Vector2(4, -30), 1f));

                // The fleeing players' turn and dash are queued after the 64-frame wait that
                // follows the first sound, and 12 frames after the exclamations.
                foreach (KeyValuePair<NPCCodex.NPCTypes, byte> kvi in donotapprochrock)
                {
                    // The value 1 was stored for players left of the gem, so they turn and run in
                    // the negative X direction.
                    if (kvi.Value == 1)
                    {
                        csReturn.AddEvent(new CutsceneEvents.AnimationEvent(kvi.Key, 13));
                        // The dash runs 30 frames at speed 2 toward negative X. The trailing 0.91
                        // is passed as written.
                        csReturn.AddEvent(new CutsceneEvents.MoveEvent(kvi.Key, new Vector2(-1, 0), 2f, 30, 0.91f));
                    }
                    else
                    {
                        csReturn.AddEvent(new CutsceneEvents.AnimationEvent(kvi.Key, 15));
                        csReturn.AddEvent(new CutsceneEvents.MoveEvent(kvi.Key, new Vector2(1, 0), 2f, 30, 0.91f));
                    }
                }

                // The 112- and 40-frame waits give 152 frames before the question emotes, which go
                // to Player01 to Player03.
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(112));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(40));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Question, NPCCodex.NPCTypes.Player01, new Vector2(4, -30), 1f));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Question, NPCCodex.NPCTypes.Player02, new Vector2(4, -30), 1f));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Question, NPCCodex.NPCTypes.Player03, new Vector2(4, -30), 1f));
                csReturn.AddEvent(new CutsceneEvents.PlaySound("SolGemIntroSequenceB"));

                // The shake steps down from 40 to 35 to 30 at 10-frame intervals, and another 30
                // frames pass before the second rock entity is placed.
                csReturn.AddEvent(new CutsceneEvents.SetCameraShakeEvent(40));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                csReturn.AddEvent(new CutsceneEvents.SetCameraShakeEvent(35));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                csReturn.AddEvent(new CutsceneEvents.SetCameraShakeEvent(30));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));

                // GuestOrSign02 is placed at (320, 879), 23 units above the camera target (320,
                // 902), and is given animation 200.
                csReturn.AddEvent(new CutsceneEvents.SetPositionEvent(NPCCodex.NPCTypes.GuestOrSign02, new Vector2(320f, 879f)));

                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(200, NPCCodex.NPCTypes.GuestOrSign02));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(52));
                // Each player faces the gem from their assigned spot: direction 1 when the gem
                // lies to their right, 3 when it lies to their left.
                foreach (KeyValuePair<NPCCodex.NPCTypes, Vector2> kvi in dixPos)
                {
                    byte byState = 0;
                    // Equal X counts as the gem lying to the left. For example, a slot at X 320
                    // under a gem at X 320 gets 3 and animation 5021.
                    if (v2Pos.X > kvi.Value.X)
                        byState = 1;
                    else
                        byState = 3;
                    csReturn.AddEvent(new CutsceneEvents.AnimationEvent(kvi.Key, (ushort)(byState == 1 ? 5019 : 5021)));
                }
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(8));

                csReturn.AddEvent(new CutsceneEvents.PlaySong("BossBattle01", true));

                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Upset, NPCCodex.NPCTypes.Player01, new Vector2(4, -30), 1f));

                // This second shake run goes 40, 35, then 30 four times, each step 10 frames
                // apart, plus a final 30-frame wait: 90 frames in all.
                csReturn.AddEvent(new CutsceneEvents.SetCameraShakeEvent(40));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                csReturn.AddEvent(new CutsceneEvents.SetCameraShakeEvent(35));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                csReturn.AddEvent(new CutsceneEvents.SetCameraShakeEvent(30));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                csReturn.AddEvent(new CutsceneEvents.SetCameraShakeEvent(30));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                csReturn.AddEvent(new CutsceneEvents.SetCameraShakeEvent(30));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                csReturn.AddEvent(new CutsceneEvents.SetCameraShakeEvent(30));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));
                // This loop repeats the earlier facing test on the same dixPos and v2Pos, so each
                // player's second pose lines up with its first.
                foreach (KeyValuePair<NPCCodex.NPCTypes, Vector2> kvi in dixPos)
                {
                    byte byState = 0;
                    if (v2Pos.X > kvi.Value.X)
                        byState = 1;
                    else
                        byState = 3;
                    // This is the second pose pair, 5020 and 5022, matching the first pair 5019
                    // and 5021 at line 730.
                    csReturn.AddEvent(new CutsceneEvents.AnimationEvent(kvi.Key, (ushort)(byState == 1 ? 5020 : 5022)));

                    //also if we skip the cutscene, just make them stand idle:
                    csReturn.lxEventsOnSkip.Add(new CutsceneEvents.AnimationEvent(kvi.Key, byState));
                }
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(12));

                // Release enters the gem's boss name pause scene.
                csReturn.AddReleaseEvent(new CutsceneEvents.EnterAnotherCutscene(CutsceneLibrary.CutsceneID._MainStory_Desert_SolGemBossNamePause));

                // On skip the rock is parked off the map, the camera jumps to (320, 902) at speed
                // 100000, and instruction 5 and the boss song run.
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.SetPositionEvent(NPCCodex.NPCTypes.GuestOrSign01, new Vector2(-100, -100)));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.MoveCameraEvent(new Vector2(320, 902), 100000f, false, false, false));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 5));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.PlaySong("BossBattle01", true));

                // No end state is set for players who fled, so they stay wherever their dash left
                // them. Everyone else is set on their slot with collision turned back on.
                if (!donotapprochrock.ContainsKey(NPCCodex.NPCTypes.Player01))
                    csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(dixPos[NPCCodex.NPCTypes.Player01], 65535, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                // 65535 is the largest ushort value. It is passed as the facing for every
                // non-fleeing player end state in this branch.
                if (!donotapprochrock.ContainsKey(NPCCodex.NPCTypes.Player02))
                    csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(dixPos[NPCCodex.NPCTypes.Player02], 65535, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                if (!donotapprochrock.ContainsKey(NPCCodex.NPCTypes.Player03))
                    csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(dixPos[NPCCodex.NPCTypes.Player03], 65535, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                if (!donotapprochrock.ContainsKey(NPCCodex.NPCTypes.Player04))
                    csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(dixPos[NPCCodex.NPCTypes.Player04], 65535, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
            }
            else if (enID == CutsceneLibrary.CutsceneID._MainStory_Desert_SolGemBossNamePause)
            {
                // This has the same frame plan as the rival's name pause, but with no PlaySong at
                // frame 2 and no end music. The gem scene before it already names BossBattle01 as
                // its end music.
                csReturn.bFadeOnSetup = false;
                csReturn.bUnskippable = true;
                csReturn.bRemoveAllMonsters = false;
                csReturn.iEndFrame = 42;

                CutsceneEvents.CutsceneEvent ceWatchForDeath = new CutsceneEvents.StartBossNameFlash(EnemyCodex.EnemyTypes.Desert_SolemBossSolgem, true);

                csReturn.AddEvent(10, ceWatchForDeath);
                csReturn.AddEvent(20, new CutsceneEvents.WaitUntilEventsFinished(ceWatchForDeath));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(50));
                csReturn.AddEvent(csReturn.iEndFrame, new CutsceneEvents.EndCutscene());
                csReturn.AddReleaseEvent(new CutsceneEvents.BagmanInstructionEvent(0, 6));
            }
            else if (enID == CutsceneLibrary.CutsceneID._MainStory_Desert_TakeTheRedSunForRealsies)
            {
                csReturn.bFadeOnSetup = false;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;
                csReturn.bUnskippable = false;

                csReturn.AddEvent(new CutsceneEvents.ReviveAllPlayers());
                // The desert song is queued rather than played, and there is no StopSong ahead of
                // it in this scene.
                csReturn.AddEvent(new CutsceneEvents.QueueSong("Desert"));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player01));
                // The item is shown, then its count is set to 1. The later scene at line 838 sets
                // it back to 0.
                csReturn.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes._KeyItem_RedSunRuby, NPCCodex.NPCTypes.Player01, 0, 81));
                // The third argument is true here and also at the ruby's reset to 0 in the return
                // scene. The autograph release passes false.
                csReturn.AddEvent(new CutsceneEvents.SetItemAmount(ItemCodex.ItemTypes._KeyItem_RedSunRuby, 1, true));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_GetRedSun01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player01));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));

                // On skip Player01 is only set to animation 2. The item amount event on the main
                // track has no copy in the skip list.
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.AnimationEvent(2, NPCCodex.NPCTypes.Player01));

                csReturn.AddReleaseEvent(new CutsceneEvents.BagmanInstructionEvent(0, 7));
            }
            else if (enID == CutsceneLibrary.CutsceneID._MainStory_Desert_ReturnToBlackFerrets)
            {
                csReturn.bFadeOnSetup = true;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;

                csReturn.lv2CloudPositions[0] = new Vector2(299, 231) + new Vector2(3000, 3000);
                csReturn.lv2CloudPositions[1] = new Vector2(410, 209) + new Vector2(3000, 3000);
                csReturn.lv2CloudPositions[2] = new Vector2(410, 259) + new Vector2(3000, 3000);
                csReturn.lv2CloudPositions[3] = new Vector2(282, 193) + new Vector2(3000, 3000);

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_BlackFerrets_FinishQuest01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(8));

                // Both Vilya objectives are completed before the flag and the quest check, and the
                // ruby count is set to 0 last.
                csReturn.AddReleaseEvent(new CutsceneEvents.QuestSpecialObjective(Quests.Objective_SpecialObjective.UniqueID._TalkTo_Vilya));
                csReturn.AddReleaseEvent(new CutsceneEvents.QuestSpecialObjective(Quests.Objective_SpecialObjective.UniqueID._DoStuff_FinishVilyaRequest));
                csReturn.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._MainStory_Desert_FinishedBlackFerretMainQuest, true));
                csReturn.AddReleaseEvent(new CutsceneEvents.CheckForQuestsEvent());
                csReturn.AddReleaseEvent(new CutsceneEvents.BagmanInstructionEvent(0, 9));
                csReturn.AddReleaseEvent(new CutsceneEvents.SetItemAmount(ItemCodex.ItemTypes._KeyItem_RedSunRuby, 0, true));

                if (csReturn.bFadeOnSetup)
                {
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(357, 232) + new Vector2(3000f, 3000f), 0));
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(335, 243) + new Vector2(3000f, 3000f), 0));
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(378, 246) + new Vector2(3000f, 3000f), 0));
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(361, 260) + new Vector2(3000f, 3000f), 0));
                }
            }
            else if (enID == CutsceneLibrary.CutsceneID._MainStory_Desert_GetAutographFromPenn)
            {
                csReturn.bFadeOnSetup = true;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;
                csReturn.bUnskippable = false;

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_PennWryte_Autograph01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Each player gets animation 81 and the autograph item display, queued back to
                // back for all four with no waits between them.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player01));
                csReturn.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes._KeyItem_PennAutograph, NPCCodex.NPCTypes.Player01, 0, 81));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player02));
                csReturn.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes._KeyItem_PennAutograph, NPCCodex.NPCTypes.Player02, 0, 81));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player03));
                csReturn.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes._KeyItem_PennAutograph, NPCCodex.NPCTypes.Player03, 0, 81));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player04));
                csReturn.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes._KeyItem_PennAutograph, NPCCodex.NPCTypes.Player04, 0, 81));
                // The autograph is given only if the local player holds none, read at build time.
                // Release then sets the count to 1 regardless.
                if (CAS.LocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_PennAutograph) == 0)
                    csReturn.AddEvent(new CutsceneEvents.GiveItemEvent(ItemCodex.ItemTypes._KeyItem_PennAutograph));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_PennWryte_Autograph02"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Animation 82 follows 81 in every item display in this method, and here it is
                // given to all four players together.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player01));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player02));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player03));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player04));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Dots, NPCCodex.NPCTypes.PortTown_Author_PennWryte, new Vector2(4, -30), 1f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(3, NPCCodex.NPCTypes.Player01));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(3, NPCCodex.NPCTypes.Player02));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(3, NPCCodex.NPCTypes.Player03));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(3, NPCCodex.NPCTypes.Player04));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(40));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_PennWryte_Autograph03"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(20));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.PortTown_Author_PennWryte, new Vector2(4, -30), 1f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_PennWryte_Autograph04"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Skip sets every player to animation 3, the pose the watched scene reaches after
                // the item display.
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.AnimationEvent(3, NPCCodex.NPCTypes.Player01));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.AnimationEvent(3, NPCCodex.NPCTypes.Player02));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.AnimationEvent(3, NPCCodex.NPCTypes.Player03));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.AnimationEvent(3, NPCCodex.NPCTypes.Player04));

                csReturn.lxEventsAtRelease.Add(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._SideQuest_Desert_GotAutographFromPenn, true));
                csReturn.lxEventsAtRelease.Add(new CutsceneEvents.CheckForQuestsEvent());
                csReturn.lxEventsAtRelease.Add(new CutsceneEvents.SetItemAmount(ItemCodex.ItemTypes._KeyItem_PennAutograph, 1, false));

                // The start spots use the (3000, 3000) offset and facing 3. They are added
                // whatever the fade setting, unlike the later Penn request scene, which guards
                // them.
                csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(266f, 205f) + new Vector2(3000f, 3000f), 3));
                csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(279f, 221f) + new Vector2(3000f, 3000f), 3));
                csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(295f, 198f) + new Vector2(3000f, 3000f), 3));
                csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(307f, 225f) + new Vector2(3000f, 3000f), 3));
            }
            else if (enID == CutsceneLibrary.CutsceneID._MainStory_Desert_FadeToGhostShip)
            {
                // This branch has no dialogue. It queues a 12-frame wait, instruction 7 and a
                // 100-frame wait, and then the zone change set below.
                csReturn.bFadeOnSetup = false;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;
                csReturn.bUnskippable = true;

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(12));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 7));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(100));

                // Because enZoneToAtEnd is not None, the server broadcast helper returns right
                // after releasing the master, and no cutscene end message is sent for this scene.
                csReturn.enZoneToAtEnd = Level.ZoneEnum.GhostShip_F0OpenSea;
                // The custom zoning fade time of 4 is set in this branch only.
                csReturn.iCustomZoningFadeTime = 4;
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_JumpDownToFarma_START)
            {
                csReturn.bFadeOnSetup = false;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;
                csReturn.bUnskippable = false;

                // GuestOrSign02 is made fully opaque at the start and returned to alpha 0 at
                // release.
                csReturn.AddEvent(new CutsceneEvents.SetAlpha(1, NPCCodex.NPCTypes.GuestOrSign02));

                // The default of 100 is only overwritten for player numbers present in dixPlayers.
                // The branch loop below only reads the entries of players whose entity exists.
                List<int> ileX = new List<int>() { 100, 100, 100, 100 };
                foreach (PlayerView pView in dixPlayers.Values)
                {
                    // Target X is clamped to 961..971, so every jumper lines up over the same
                    // spot. Example: a player at X 950 gets a target of 961 and an offset of 11. A
                    // player at X 980 gets a target of 971 and an offset of -9.
                    int iToX = (int)System.Math.Min(System.Math.Max(pView.xEntity.xTransform.v2Pos.X, 961f), 971f);
                    // byPlayerNumberOnServer indexes this four-entry list, so a player number must
                    // fall between 0 and 3.
                    ileX[pView.xEntity.byPlayerNumberOnServer] = (int)(iToX - pView.xEntity.xTransform.v2Pos.X);
                }
                // The same 40 is both the divisor of the offset and the move length in frames.
                // Change both together or the sideways step changes size.
                float fMovementSpeedProxyForMoveDistance = 40f;
                List<CutsceneEvents.CutsceneEvent> ceNoojWhenAll = new List<CutsceneEvents.CutsceneEvent>();
                // Branch i holds Player01 + i, so Player01 runs in branch 0 and Player04 in branch
                // 3. A player with no named entity gets no branch at all.
                for (int i = 0; i < 4; i++)
                {
                    if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.Player01 + i))
                    {
                        // Each player runs in their own branch and starts 20 frames after the
                        // previous one: Player01 at frame 1, Player04 at frame 61.
                        csReturn.AddBranchEvent((byte)i, new CutsceneEvents.WaitEvent(1 + 20 * i));
                        csReturn.AddBranchEvent((byte)i, new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01 + i, 85));
                        // Movement collision is turned off before any move in the branch.
                        csReturn.AddBranchEvent((byte)i, new CutsceneEvents.ToggleMoveCollider(NPCCodex.NPCTypes.Player01 + i, false));
                        csReturn.AddBranchEvent((byte)i, new CutsceneEvents.WaitEvent(8));
                        // The per-frame step is the offset divided by 40, run for 40 frames at
                        // speed 1, so the player covers the whole offset. For example, an offset
                        // of 11 gives 0.275 per frame and 11 units in all.
                        csReturn.AddBranchEvent((byte)i, new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player01 + i, new Vector2(ileX[i] / fMovementSpeedProxyForMoveDistance, 0), 1f, (int)fMovementSpeedProxyForMoveDistance));
                        // The hop goes up at 1.5 for 30 frames, with 0.94 passed as written, and
                        // then the branch pauses 20 frames.
                        csReturn.AddBranchEvent((byte)i, new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player01 + i, new Vector2(0, -1), 1.5f, 30, 0.94f));
                        csReturn.AddBranchEvent((byte)i, new CutsceneEvents.WaitEvent(20));
                        // Only the downward fall of each branch is collected, so the main track
                        // waits until every present player has dropped.
                        ceNoojWhenAll.Add(csReturn.AddBranchEvent((byte)i, new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player01 + i, new Vector2(0, 1), 1f, 34, 1.07f)));
                        // The 34-frame wait matches the 34-frame fall, so the fade-out watcher
                        // starts once the fall has run its length.
                        csReturn.AddBranchEvent((byte)i, new CutsceneEvents.WaitEvent(34));
                        csReturn.AddBranchEvent((byte)i, new CutsceneEvents.CreateFadeOutWatcher(NPCCodex.NPCTypes.Player01 + i, 10));
                    }
                }
                // With no player entities the list is empty and nothing is waited on.
                csReturn.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(ceNoojWhenAll.ToArray()));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                
                // Skipping sets all four players to alpha 0, the state the fade-out watchers head
                // toward.
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.SetAlpha(0, NPCCodex.NPCTypes.Player01));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.SetAlpha(0, NPCCodex.NPCTypes.Player02));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.SetAlpha(0, NPCCodex.NPCTypes.Player03));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.SetAlpha(0, NPCCodex.NPCTypes.Player04));
                csReturn.lxEventsAtRelease.Add(new CutsceneEvents.SetAlpha(0, NPCCodex.NPCTypes.GuestOrSign02));

                // The flag decides whether the jump leads to the cave scene with the boss or to
                // the empty-cave variant.
                if (!CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_Desert_FarmaReleased))
                    csReturn.lxEventsAtRelease.Add(new CutsceneEvents.EnterAnotherCutscene(CutsceneLibrary.CutsceneID._SideQuest_Desert_JumpDownToFarma));
                else
                    csReturn.lxEventsAtRelease.Add(new CutsceneEvents.EnterAnotherCutscene(CutsceneLibrary.CutsceneID._SideQuest_Desert_JumpDownToFarmaEMPTYCAVE));
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_JumpDownToFarma)
            {
                // This scene and the empty-cave one place players around (4320, 4192) with
                // collision off. The player end states turn it back on.
                csReturn.bFadeOnSetup = true;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;
                csReturn.bUnskippable = false;

                // The song stop takes 70 here. Instruction 7 follows it, and then the camera is
                // placed.
                csReturn.AddEvent(new CutsceneEvents.StopSong(70));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 7));
                // A camera speed of 10000 makes the first move land at once, placing the view
                // before the players fade in.
                csReturn.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(320, 294) + new Vector2(4000f, 4000f), 10000f, false, false, false));

                // All four players are hidden at once. After 40 frames the fade-in watchers start
                // bringing them back over 20.
                csReturn.AddEvent(new CutsceneEvents.SetAlpha(0, NPCCodex.NPCTypes.Player01));
                csReturn.AddEvent(new CutsceneEvents.SetAlpha(0, NPCCodex.NPCTypes.Player02));
                csReturn.AddEvent(new CutsceneEvents.SetAlpha(0, NPCCodex.NPCTypes.Player03));
                csReturn.AddEvent(new CutsceneEvents.SetAlpha(0, NPCCodex.NPCTypes.Player04));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(40));
                csReturn.AddEvent(new CutsceneEvents.CreateFadeInWatcher(NPCCodex.NPCTypes.Player01, 20));
                csReturn.AddEvent(new CutsceneEvents.CreateFadeInWatcher(NPCCodex.NPCTypes.Player02, 20));
                csReturn.AddEvent(new CutsceneEvents.CreateFadeInWatcher(NPCCodex.NPCTypes.Player03, 20));
                csReturn.AddEvent(new CutsceneEvents.CreateFadeInWatcher(NPCCodex.NPCTypes.Player04, 20));

                // Speed 4 for 30 frames drops each player about 120 units. That is exactly the gap
                // between every player's start state and end state, such as Y 192 to 312 for
                // Player01.
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(0, 1), 4f, 30));
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player02, new Vector2(0, 1), 4f, 30));
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player03, new Vector2(0, 1), 4f, 30));
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player04, new Vector2(0, 1), 4f, 30));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(26));

                // The landing pose 87 comes 26 frames into the 30-frame drop, and instruction 5
                // follows 4 frames later.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 87));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player02, 87));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player03, 87));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player04, 87));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));

                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 5));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(50));

                // Players alternate animations 1 and 3, then swap after 40 frames, and then all
                // switch to 2 after another 40.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 1));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player02, 3));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player03, 1));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player04, 3));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(40));

                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 3));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player02, 1));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player03, 3));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player04, 1));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(40));

                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 2));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player02, 2));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player03, 2));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player04, 2));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));

                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player01, new Vector2(4, -30), 1f));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player02, new Vector2(4, -30), 1f));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player03, new Vector2(4, -30), 1f));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player04, new Vector2(4, -30), 1f));

                csReturn.AddEvent(new CutsceneEvents.PlaySong("Omen", false));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MeetFarma01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Instruction 8 fires as the players return to pose 0, and the camera starts a
                // speed-1 pan to (4320, 4230).
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 8));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 0));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player02, 0));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player03, 0));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player04, 0));
                csReturn.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(320, 230) + new Vector2(4000f, 4000f), 1f, false, false, false));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MeetFarma01b"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(20));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MeetFarma02"));

                // This handle is kept so branch 1 can wait for this dialogue to end while the main
                // track goes on to the camera pan and the instruction events.
                CutsceneEvents.CutsceneEvent ceForDialogueAfterFarmaConvinced = csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // This pan to (4320, 4270) is awaited only at the very end, after all eight
                // instruction steps.
                CutsceneEvents.CutsceneEvent ceForCameraMove = csReturn.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(320, 270) + new Vector2(4000f, 4000f), 1f, false, false, false));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Desert_Farmer_Master, 110));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(20));
                // Branch 1 runs alongside the main track. The players' look-around poses start
                // only 20 frames after the dialogue closes.
                csReturn.AddBranchEvent(1, new CutsceneEvents.WaitUntilEventsFinished(ceForDialogueAfterFarmaConvinced));
                csReturn.AddBranchEvent(1, new CutsceneEvents.WaitEvent(20));

                csReturn.AddBranchEvent(1, new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Upset, NPCCodex.NPCTypes.Player01, new Vector2(4, -30), 1f));

                csReturn.AddBranchEvent(1, new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 1));
                csReturn.AddBranchEvent(1, new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player02, 3));
                csReturn.AddBranchEvent(1, new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player03, 1));
                csReturn.AddBranchEvent(1, new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player04, 3));
                csReturn.AddBranchEvent(1, new CutsceneEvents.WaitEvent(35));

                csReturn.AddBranchEvent(1, new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 3));
                csReturn.AddBranchEvent(1, new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player02, 1));
                csReturn.AddBranchEvent(1, new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player03, 3));
                csReturn.AddBranchEvent(1, new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player04, 1));
                csReturn.AddBranchEvent(1, new CutsceneEvents.WaitEvent(35));

                csReturn.AddBranchEvent(1, new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 2));
                csReturn.AddBranchEvent(1, new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player02, 2));
                csReturn.AddBranchEvent(1, new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player03, 2));
                csReturn.AddBranchEvent(1, new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player04, 2));

                // The float argument counts 0 to 7 in steps 10 frames apart. The skip list replays
                // all eight values so a skipped scene ends in the same state.
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 0, 0f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 0, 1f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 0, 2f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));

                // The boss song is queued after the third of the eight instruction steps.
                csReturn.AddEvent(new CutsceneEvents.QueueSong("BossBattle01"));

                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 0, 3f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 0, 4f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 0, 5f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 0, 6f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 0, 7f));

                // The instruction steps span 70 frames, seven 10-frame waits, and 36 more frames
                // pass before the camera wait.
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(36));
                csReturn.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(ceForCameraMove));

                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 0, 0f));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 0, 1f));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 0, 2f));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 0, 3f));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 0, 4f));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 0, 5f));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 0, 6f));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 0, 7f));

                // Skip also issues instruction 8, which the watched path sends before the camera
                // pans.
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 8));
                // Speed 100000 snaps the camera to where the pan would have ended.
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.MoveCameraEvent(new Vector2(320, 270) + new Vector2(4000f, 4000f), 100000f, false, false, false));

                // Release chains into the Farma boss portrait scene.
                csReturn.AddReleaseEvent(new CutsceneEvents.EnterAnotherCutscene(CutsceneLibrary.CutsceneID._SideQuest_Desert_FarmaBossPortrait));
                // The start states use pose 86 with collision off. The end states place each
                // player 120 units lower, at facing 2 with collision back on, and pass a trailing
                // 1 as written.
                csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(320, 192) + new Vector2(4000f, 4000f), 86, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision));
                csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(300, 210) + new Vector2(4000f, 4000f), 86, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision));
                csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(330, 220) + new Vector2(4000f, 4000f), 86, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision));
                csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(315, 240) + new Vector2(4000f, 4000f), 86, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision));

                csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(320, 312) + new Vector2(4000f, 4000f), 2, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(300, 330) + new Vector2(4000f, 4000f), 2, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(330, 340) + new Vector2(4000f, 4000f), 2, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(315, 360) + new Vector2(4000f, 4000f), 2, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_FarmaBossPortrait)
            {
                // This has the same frame plan as the rival's name pause. Its release instruction
                // (0, 1) is added straight to lxEventsAtRelease.
                csReturn.bFadeOnSetup = false;
                csReturn.bUnskippable = true;
                csReturn.bRemoveAllMonsters = false;
                csReturn.iEndFrame = 42;

                CutsceneEvents.CutsceneEvent ceWatchForDeath = new CutsceneEvents.StartBossNameFlash(EnemyCodex.EnemyTypes.Desert_VegetableCardEntry, true);
                csReturn.sPlayMusicOnEnd = "BossBattle01";

                csReturn.AddEvent(2, new CutsceneEvents.PlaySong("BossBattle01", true));
                csReturn.AddEvent(10, ceWatchForDeath);
                csReturn.AddEvent(20, new CutsceneEvents.WaitUntilEventsFinished(ceWatchForDeath));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(50));
                csReturn.AddEvent(csReturn.iEndFrame, new CutsceneEvents.EndCutscene());
                csReturn.lxEventsAtRelease.Add(new CutsceneEvents.BagmanInstructionEvent(0, 1));
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_JumpDownToFarmaEMPTYCAVE)
            {
                csReturn.bFadeOnSetup = true;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;
                // This variant cannot be skipped, so it has no skip list to keep in step with the
                // scene.
                csReturn.bUnskippable = true;

                // The opening matches the boss variant: a camera snap, hidden players, fade-ins
                // and a 120-unit drop. It leaves out the song stop and instruction 7.
                csReturn.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(320, 294) + new Vector2(4000f, 4000f), 10000f, false, false, false));

                csReturn.AddEvent(new CutsceneEvents.SetAlpha(0, NPCCodex.NPCTypes.Player01));
                csReturn.AddEvent(new CutsceneEvents.SetAlpha(0, NPCCodex.NPCTypes.Player02));
                csReturn.AddEvent(new CutsceneEvents.SetAlpha(0, NPCCodex.NPCTypes.Player03));
                csReturn.AddEvent(new CutsceneEvents.SetAlpha(0, NPCCodex.NPCTypes.Player04));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(40));
                csReturn.AddEvent(new CutsceneEvents.CreateFadeInWatcher(NPCCodex.NPCTypes.Player01, 20));
                csReturn.AddEvent(new CutsceneEvents.CreateFadeInWatcher(NPCCodex.NPCTypes.Player02, 20));
                csReturn.AddEvent(new CutsceneEvents.CreateFadeInWatcher(NPCCodex.NPCTypes.Player03, 20));
                csReturn.AddEvent(new CutsceneEvents.CreateFadeInWatcher(NPCCodex.NPCTypes.Player04, 20));

                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(0, 1), 4f, 30));
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player02, new Vector2(0, 1), 4f, 30));
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player03, new Vector2(0, 1), 4f, 30));
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player04, new Vector2(0, 1), 4f, 30));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(26));

                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 87));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player02, 87));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player03, 87));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player04, 87));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));

                // Instruction 5 follows the landing as in the boss variant. After it, the camera
                // returns to the local player instead of the dialogue sequence.
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 5));
                CutsceneEvents.CutsceneEvent ceMoveCam = csReturn.AddEvent(new CutsceneEvents.MoveCameraEvent(CutsceneEvents.MoveCameraEvent.GetPosition.LocalPlayer, 1f, false, false));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(8));
                csReturn.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(ceMoveCam));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.ReleaseCameraViewPortEvent());
                csReturn.lxEventsAtRelease.Add(new CutsceneEvents.ReleaseCameraViewPortEvent());

                // The start and end states are the same as in the boss variant, so both cave
                // scenes end with the players on the same spots.
                csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(320, 192) + new Vector2(4000f, 4000f), 86, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision));
                csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(300, 210) + new Vector2(4000f, 4000f), 86, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision));
                csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(330, 220) + new Vector2(4000f, 4000f), 86, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision));
                csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(315, 240) + new Vector2(4000f, 4000f), 86, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision));

                csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(320, 312) + new Vector2(4000f, 4000f), 2, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(300, 330) + new Vector2(4000f, 4000f), 2, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(330, 340) + new Vector2(4000f, 4000f), 2, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(315, 360) + new Vector2(4000f, 4000f), 2, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_FarmaDefeated)
            {
                csReturn.bFadeOnSetup = false;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;
                csReturn.bUnskippable = false;

                // The song stop takes 50 here.
                csReturn.AddEvent(new CutsceneEvents.StopSong(50));
                // Each walk targets the same spot as that player's end state below, at facing 0.
                csReturn.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(304, 293) + new Vector2(4000f, 4000f), 1f, 4, 0, true, true));
                csReturn.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player02, new Vector2(283, 311) + new Vector2(4000f, 4000f), 1f, 4, 0, true, true));
                csReturn.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player03, new Vector2(329, 305) + new Vector2(4000f, 4000f), 1f, 4, 0, true, true));
                csReturn.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player04, new Vector2(265, 301) + new Vector2(4000f, 4000f), 1f, 4, 0, true, true));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DefeatedFarma01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Instruction (0, 3) is sent in the middle of the scene and again at release.
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 3));
                // Each of the three camera moves is awaited before the next step. The pans go to Y
                // 4237, then to Y 4181, and then back to the local player at speed 2.
                csReturn.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(csReturn.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(320, 237) + new Vector2(4000f, 4000f), 1f, false, false, false))));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(8));

                csReturn.AddEvent(new CutsceneEvents.QueueSong("Desert"));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DefeatedFarma02"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(12));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DefeatedFarma03"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                csReturn.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(csReturn.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(320, 181) + new Vector2(4000f, 4000f), 1f, false, false, false))));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(8));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DefeatedFarma04"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                csReturn.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(csReturn.AddEvent(new CutsceneEvents.MoveCameraEvent(CutsceneEvents.MoveCameraEvent.GetPosition.LocalPlayer, 2f, false, false))));

                csReturn.lxEventsAtRelease.Add(new CutsceneEvents.BagmanInstructionEvent(0, 3));
                csReturn.lxEventsAtRelease.Add(new CutsceneEvents.ReleaseCameraViewPortEvent());

                // These end states carry no collider change, unlike those of the cave entry
                // scenes.
                csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(304, 293) + new Vector2(4000f, 4000f), 0));

                csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(283, 311) + new Vector2(4000f, 4000f), 0));
                csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(329, 305) + new Vector2(4000f, 4000f), 0));
                csReturn.denxEndState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(265, 301) + new Vector2(4000f, 4000f), 0));
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_FarmaGetReward)
            {
                csReturn.bFadeOnSetup = false;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;
                csReturn.bUnskippable = false;

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_CarotteGiveReward01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // The item display loop covers all four player names whether or not each player
                // exists, and the later pose loop does the same.
                for (int i = 0; i < 4; i++)
                {
                    csReturn.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player01 + i));
                    csReturn.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes._KeyItem_VegetableTamingItem, NPCCodex.NPCTypes.Player01 + i, 0, 81));
                }
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_CarotteGiveReward02"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                for (int i = 0; i < 4; i++)
                {
                    csReturn.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player01 + i));
                }
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));

                csReturn.lxEventsAtRelease.Add(new CutsceneEvents.BagmanInstructionEvent(0, 6));
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_TheMuseumIsClosed_GetQuest)
            {
                csReturn.bFadeOnSetup = false;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;

                csReturn.lv2CloudPositions[0] = new Vector2(352, 201) + new Vector2(8000, 8000);
                csReturn.lv2CloudPositions[1] = new Vector2(447, 198) + new Vector2(8000, 8000);
                csReturn.lv2CloudPositions[2] = new Vector2(324, 217) + new Vector2(8000, 8000);
                csReturn.lv2CloudPositions[3] = new Vector2(344, 226) + new Vector2(8000, 8000);

                // The offset moves the four local slots into the +8000 area used by the clouds.
                Vector2 v2Offset = new Vector2(8000, 8000);
                List<Vector2> lxPos = new List<Vector2>()
                {
                    new Vector2(409, 220),
                    new Vector2(402, 240),
                    new Vector2(432, 240),
                    new Vector2(413, 257),
                };
                Dictionary<NPCCodex.NPCTypes, Vector2> dixPos = new Dictionary<NPCCodex.NPCTypes, Vector2>();
                foreach (PlayerView pView in dixPlayers.Values)
                {
                    // This is the same nearest-slot assignment as the gem scene, but with only
                    // four slots. The offset is added both when measuring and when storing, so
                    // dixPos holds world positions.
                    float fDistance = 100000; int iCloseIndex = -1;
                    float fDist;
                    Vector2 repPos = Vector2.Zero;
                    for (int i = 0; i < lxPos.Count; i++)
                    {
                        fDist = Vector2.Distance(lxPos[i] + v2Offset, pView.xEntity.xTransform.v2Pos);
                        if (fDist < fDistance)
                        {
                            repPos = v2Offset + lxPos[i];
                            iCloseIndex = i;
                            fDistance = fDist;
                        }
                    }
                    // Each view takes one of the four slots, so this needs no more than four
                    // player views. A fifth would find the list empty, iCloseIndex would stay -1,
                    // and RemoveAt would throw.
                    lxPos.RemoveAt(iCloseIndex);
                    dixPos.Add(NPCCodex.NPCTypes.Player01 + pView.xEntity.byPlayerNumberOnServer, repPos);
                }
                // Players with no slot are parked at zero.
                for (int i = 0; i < 4; i++)
                {
                    if (!dixPos.ContainsKey(NPCCodex.NPCTypes.Player01 + i))
                        dixPos[NPCCodex.NPCTypes.Player01 + i] = Vector2.Zero;
                }
                foreach (KeyValuePair<NPCCodex.NPCTypes, Vector2> kvp in dixPos)
                {
                    byte byState = 0;
                    Point pPosLoc = Utility.Vector2ToPoint(kvp.Value);

                    // 32 * 13 + 10 = 426, so the box covers X 426..486 and Y 175..210. A slot
                    // inside it gets facing 3, a slot in the second box gets 1, and any other slot
                    // gets 0.
                    Rectangle rKeepOut = new Rectangle(32 * 13 + 10, 175, 61, 36);
                    if (rKeepOut.Contains(pPosLoc))
                        byState = 3;
                    else if (new Rectangle(294, 162, 103, 53).Contains(pPosLoc))
                        byState = 1;
                    // Players without a slot also get a move, toward (0, 0).
                    csReturn.AddEvent(new CutsceneEvents.AdvancedMoveEvent(kvp.Key, kvp.Value, 1f, 4, byState, true, true));
                }

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(20));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_PoorieGiveQuest01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.RogueLike_MayorRich, new Vector2(1, -30), 1f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(70));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_PoorieGiveQuest02"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Which dialogue plays depends on whether the local player's quest log already
                // holds a finished _SideQuest_CrystalClear.
                if (CAS.LocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_CrystalClear) != null)
                    csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_PoorieGiveQuest03a"));
                else
                    csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_PoorieGiveQuest03b"));

                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                csReturn.AddReleaseEvent(new CutsceneEvents.GetQuestAndEnterPopup(Quests.QuestCodex.QuestID._SideQuest_TheMuseumIsClosed));
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_TheMuseumIsClosed_FinishCandyObjective)
            {
                csReturn.bFadeOnSetup = false;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;

                csReturn.lv2CloudPositions[0] = new Vector2(256, 165) + new Vector2(7500, 0);
                csReturn.lv2CloudPositions[1] = new Vector2(271, 206) + new Vector2(7500, 0);
                csReturn.lv2CloudPositions[2] = new Vector2(286, 167) + new Vector2(7500, 0);
                csReturn.lv2CloudPositions[3] = new Vector2(383, 163) + new Vector2(7500, 0);

                // Only a host or a solo game grants the item, both on skip and in the
                // GiveItemEvent below, so a client does not add it a second time.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    csReturn.lenItemGrantOnSkip.Add(ItemCodex.ItemTypes._KeyItem_KatarinaSunscreen);
                }

                // The slot offset (7500, 0) matches the clouds.
                Vector2 v2Offset = new Vector2(7500, 0);
                List<Vector2> lxPos = new List<Vector2>()
                {
                    new Vector2(340, 243),
                    new Vector2(367, 218),
                    new Vector2(309, 218),
                    new Vector2(340, 197),
                };
                Dictionary<NPCCodex.NPCTypes, Vector2> dixPos = new Dictionary<NPCCodex.NPCTypes, Vector2>();
                foreach (PlayerView pView in dixPlayers.Values)
                {
                    float fDistance = 100000; int iCloseIndex = -1;
                    float fDist;
                    Vector2 repPos = Vector2.Zero;
                    
                    for (int i = 0; i < lxPos.Count; i++)
                    {
                        fDist = Vector2.Distance(lxPos[i] + v2Offset, pView.xEntity.xTransform.v2Pos);
                        if (fDist < fDistance)
                        {
                            repPos = v2Offset + lxPos[i];
                            iCloseIndex = i;
                            fDistance = fDist;
                        }
                    }
                    lxPos.RemoveAt(iCloseIndex);
                    dixPos.Add(NPCCodex.NPCTypes.Player01 + pView.xEntity.byPlayerNumberOnServer, repPos);
                }
                // Players without a slot get (0, 0) here. Unlike the gem scene, there is no
                // fallback to the entity's position.
                for (int i = 0; i < 4; i++)
                {

                    if (!dixPos.ContainsKey(NPCCodex.NPCTypes.Player01 + i))
                        dixPos[NPCCodex.NPCTypes.Player01 + i] = Vector2.Zero;
                }
                // Facing is always 0 here. There are no keep-out boxes in this scene.
                foreach (KeyValuePair<NPCCodex.NPCTypes, Vector2> kvp in dixPos)
                {
                    byte byState = 0;

                    csReturn.AddEvent(new CutsceneEvents.AdvancedMoveEvent(kvp.Key, kvp.Value, 1f, 4, byState, true, true));
                }

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(20));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_CandyStatueQuest_FinishObjective01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // The first instruction argument is 1 here, as in the bridge repair scenes, rather
                // than the 0 used in the main story scenes.
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 3));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(180));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_CandyStatueQuest_FinishObjective02"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player01));
                // Only Player01 shows the sunscreen, with 0 passed where other item displays pass
                // 81.
                csReturn.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes._KeyItem_KatarinaSunscreen, NPCCodex.NPCTypes.Player01, 0, 0));
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    csReturn.AddEvent(new CutsceneEvents.GiveItemEvent(ItemCodex.ItemTypes._KeyItem_KatarinaSunscreen));
                }
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(90));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player01));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(24));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(0, NPCCodex.NPCTypes.Player01));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_CandyStatueQuest_FinishObjective03"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // At release the count is set to 1 on every role, including clients, for which the
                // grant above is left out.
                csReturn.AddReleaseEvent(new CutsceneEvents.SetItemAmount(ItemCodex.ItemTypes._KeyItem_KatarinaSunscreen, 1, true));
                csReturn.AddReleaseEvent(new CutsceneEvents.AnimationEvent(0, NPCCodex.NPCTypes.Player01));
                csReturn.AddReleaseEvent(new CutsceneEvents.QuestSpecialObjective(Quests.Objective_SpecialObjective.UniqueID._TalkTo_Candy));
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_TheMuseumIsClosed_FinishQuestP1)
            {
                csReturn.bFadeOnSetup = false;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;
                // Spawn point 2 goes with the Desert_PortTown zone change. Since a zone is set,
                // the server broadcast helper sends no end message for this scene.
                csReturn.enZoneToAtEnd = Level.ZoneEnum.Desert_PortTown;
                csReturn.iZoneSpawnPoint = 2;

                csReturn.lv2CloudPositions[0] = new Vector2(316, 208) + new Vector2(8000, 8000);
                csReturn.lv2CloudPositions[1] = new Vector2(290, 224) + new Vector2(8000, 8000);
                csReturn.lv2CloudPositions[2] = new Vector2(333, 192) + new Vector2(8000, 8000);
                csReturn.lv2CloudPositions[3] = new Vector2(293, 179) + new Vector2(8000, 8000);

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_Katarina_StatueQuestCompleted01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_TheMuseumIsClosed_FinishQuestP2)
            {
                csReturn.bFadeOnSetup = false;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;

                csReturn.lv2CloudPositions[0] = new Vector2(316, 208) + new Vector2(8000, 8000);
                csReturn.lv2CloudPositions[1] = new Vector2(290, 224) + new Vector2(8000, 8000);
                csReturn.lv2CloudPositions[2] = new Vector2(333, 192) + new Vector2(8000, 8000);
                csReturn.lv2CloudPositions[3] = new Vector2(293, 179) + new Vector2(8000, 8000);

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_Katarina_StatueQuestCompleted02"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // The hair ornament count is set to 0 at release, before the Katarina objective is
                // completed.
                csReturn.AddReleaseEvent(new CutsceneEvents.SetItemAmount(ItemCodex.ItemTypes._KeyItem_StatueHairOrnament, 0, true));
                csReturn.AddReleaseEvent(new CutsceneEvents.QuestSpecialObjective(Quests.Objective_SpecialObjective.UniqueID._TalkTo_Katarina_MuseumClosed));

                // The indexer is used instead of Add, so setting the same key again overwrites the
                // entry instead of throwing.
                csReturn.denxStartState[NPCCodex.NPCTypes.Player01] = new Cutscene.EntityState(new Vector2(327, 265) + new Vector2(8000, 8000), 1);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player02] = new Cutscene.EntityState(new Vector2(301, 244) + new Vector2(8000, 8000), 1);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player03] = new Cutscene.EntityState(new Vector2(283, 269) + new Vector2(8000, 8000), 1);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player04] = new Cutscene.EntityState(new Vector2(251, 255) + new Vector2(8000, 8000), 1);

                // Two NPCs get start states too: the stone cutter at X 8340 with facing 1, and the
                // mayor at X 8422 with facing 3.
                csReturn.denxStartState[NPCCodex.NPCTypes.Evergrind_StoneCutter] = new Cutscene.EntityState(new Vector2(340, 238) + new Vector2(8000, 8000), 1);
                csReturn.denxStartState[NPCCodex.NPCTypes.RogueLike_MayorRich] = new Cutscene.EntityState(new Vector2(422, 243) + new Vector2(8000, 8000), 3);
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_BridgeRepair_GetQuest)
            {
                csReturn.bFadeOnSetup = true;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;

                csReturn.lv2CloudPositions[0] = new Vector2(126, 580);
                csReturn.lv2CloudPositions[1] = new Vector2(118, 611);
                csReturn.lv2CloudPositions[2] = new Vector2(148, 629);
                csReturn.lv2CloudPositions[3] = new Vector2(170, 554);

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MalletWake01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.PortTown_Carpenter, 111));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.PortTown_Carpenter, new Vector2(13, -20), 1f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.PortTown_Carpenter, 112));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Angry, NPCCodex.NPCTypes.PortTown_Carpenter, new Vector2(4, -30), 1f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(40));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MalletWake02"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                csReturn.AddReleaseEvent(new CutsceneEvents.GetQuestAndEnterPopup(Quests.QuestCodex.QuestID._SideQuest_IceCreamRun));

                // Skip moves the carpenter to (229, 605) with animation 3. The watched scene sets
                // neither that spot nor that pose.
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.SetPositionEvent(NPCCodex.NPCTypes.PortTown_Carpenter, new Vector2(229, 605)));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.PortTown_Carpenter, 3));

                // The +0f terms leave the values unchanged. These four start spots are repeated in
                // the Fail and P1 scenes.
                csReturn.denxStartState[NPCCodex.NPCTypes.Player01] = new Cutscene.EntityState(new Vector2(201 + 0f, 604 + 0f), 1);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player02] = new Cutscene.EntityState(new Vector2(169, 588), 1);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player03] = new Cutscene.EntityState(new Vector2(178, 621), 1);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player04] = new Cutscene.EntityState(new Vector2(151 + 0f, 612 + 0f), 1);
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_BridgeRepair_FinishQuest_Fail)
            {
                csReturn.bFadeOnSetup = true;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;

                csReturn.lv2CloudPositions[0] = new Vector2(126, 580);
                csReturn.lv2CloudPositions[1] = new Vector2(118, 611);
                csReturn.lv2CloudPositions[2] = new Vector2(148, 629);
                csReturn.lv2CloudPositions[3] = new Vector2(170, 554);

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MalletIceCream01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Angry, NPCCodex.NPCTypes.PortTown_Carpenter, new Vector2(4, -30), 1f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MalletIceCream02Wrong"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // The fail path only sends instruction (1, 2) at release. It grants no quest and
                // sets no flag.
                csReturn.AddReleaseEvent(new CutsceneEvents.BagmanInstructionEvent(1, 2));

                csReturn.denxStartState[NPCCodex.NPCTypes.Player01] = new Cutscene.EntityState(new Vector2(201 + 0f, 604 + 0f), 1);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player02] = new Cutscene.EntityState(new Vector2(169, 588), 1);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player03] = new Cutscene.EntityState(new Vector2(178, 621), 1);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player04] = new Cutscene.EntityState(new Vector2(151 + 0f, 612 + 0f), 1);
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_BridgeRepair_FinishQuestP1)
            {
                csReturn.bFadeOnSetup = true;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;
                // Zoning to Desert_MidBot at the end means the server end broadcast is left out
                // for this scene as well.
                csReturn.enZoneToAtEnd = Level.ZoneEnum.Desert_MidBot;

                csReturn.lv2CloudPositions[0] = new Vector2(126, 580);
                csReturn.lv2CloudPositions[1] = new Vector2(118, 611);
                csReturn.lv2CloudPositions[2] = new Vector2(148, 629);
                csReturn.lv2CloudPositions[3] = new Vector2(170, 554);

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MalletIceCream01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Cute, NPCCodex.NPCTypes.PortTown_Carpenter, new Vector2(4, -30), 1f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MalletIceCream02Right"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Instructions (1, 3) and (1, 4) bracket the building sound 45 frames apart, and
                // 110 frames pass after the second.
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 3));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(45));
                csReturn.AddEvent(new CutsceneEvents.PlaySound("BuildingSequence", false));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 4));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(110));
                csReturn.denxStartState[NPCCodex.NPCTypes.Player01] = new Cutscene.EntityState(new Vector2(201 + 0f, 604 + 0f), 1);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player02] = new Cutscene.EntityState(new Vector2(169, 588), 1);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player03] = new Cutscene.EntityState(new Vector2(178, 621), 1);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player04] = new Cutscene.EntityState(new Vector2(151 + 0f, 612 + 0f), 1);
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_BridgeRepair_FinishQuestP2)
            {
                csReturn.bFadeOnSetup = false;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;

                csReturn.lv2CloudPositions[0] = new Vector2(187, 631);
                csReturn.lv2CloudPositions[1] = new Vector2(149, 628);
                csReturn.lv2CloudPositions[2] = new Vector2(152, 692);
                csReturn.lv2CloudPositions[3] = new Vector2(117, 686);

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MalletIceCream03"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.PortTown_Carpenter, 103));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(120));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MalletIceCream04"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Skip puts the carpenter at (239, 595) with animation 100, while its start state
                // places it at (264, 598).
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.SetPositionEvent(NPCCodex.NPCTypes.PortTown_Carpenter, new Vector2(239, 595)));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.PortTown_Carpenter, 100));

                csReturn.AddReleaseEvent(new CutsceneEvents.QuestSpecialObjective(Quests.Objective_SpecialObjective.UniqueID._TalkTo_Mallet));
                csReturn.AddReleaseEvent(new CutsceneEvents.CheckForQuestsEvent());

                csReturn.denxStartState[NPCCodex.NPCTypes.Player01] = new Cutscene.EntityState(new Vector2(210, 667), 1);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player02] = new Cutscene.EntityState(new Vector2(176, 656), 1);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player03] = new Cutscene.EntityState(new Vector2(177, 685), 1);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player04] = new Cutscene.EntityState(new Vector2(151, 669), 1);
                // 247 + 17 and 587 + 11 give the carpenter a start at (264, 598).
                csReturn.denxStartState[NPCCodex.NPCTypes.PortTown_Carpenter] = new Cutscene.EntityState(new Vector2(247 + 17, 587 + 11), 1);
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_BridgeRepair_StartIceCreamBuy_Milk || enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_BridgeRepair_StartIceCreamBuy_Dairy)
            {
                csReturn.bFadeOnSetup = true;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));
                NPCCodex.NPCTypes eType = NPCCodex.NPCTypes.PortTown_Dairy;
                // Both bools are read once at build time. A quest or flag that changes while the
                // scene runs does not change which lines were queued.
                bool isQuesting = CAS.IsQuestActive(Quests.QuestCodex.QuestID._SideQuest_IceCreamRun);
                // This can only be true while the quest is active, so the two-ice-cream line never
                // plays outside the quest.
                bool haveGotPoop = isQuesting && CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_TheRemedy_FarmaIsGrowingDesertRose);
                // The milk path queues its dialogue and sets eType but adds no wait. The dairy
                // path queues its dialogue and its own wait, so with the shared wait below it has
                // two dialogue waits in a row.
                if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_BridgeRepair_StartIceCreamBuy_Milk)
                {
                    csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MilkBuyMalletIceCream01"));
                    eType = NPCCodex.NPCTypes.PortTown_Milk;
                }
                else
                {
                    csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DairyBuyMalletIceCream01"));
                    csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                }
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                if (haveGotPoop)
                {
                    csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_BagTwoIceCreams01"));
                    csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                }

                // The bag's reminder line depends on whether the ice cream quest is active.
                if (isQuesting)
                    csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_BagRememberMalletIceCream01"));
                else
                    csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_BagRememberFarmaIceCream01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // When the flag is set, the cannot-afford dialogue of the shop owner plays.
                // Otherwise the instruction runs at release instead.
                if (CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_Desert_IceCreamRun_CantAffordIceCream))
                {
                    csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Dots, eType, new Vector2(4, -25), 1f));
                    csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));

                    // eType picks which shop owner speaks: PortTown_Milk for the milk ID, and
                    // PortTown_Dairy for the dairy ID.
                    if (eType == NPCCodex.NPCTypes.PortTown_Milk)
                        csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MilkCantAffordIceCream01"));
                    else
                        csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DairyCantAffordIceCream01"));
                    csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                }
                else
                    csReturn.AddReleaseEvent(new CutsceneEvents.BagmanInstructionEvent(0, 0));

                // The milk start spots lie between X 7234 and 7279, and the dairy ones between X
                // 7356 and 7413. All use facing 0.
                if (eType == NPCCodex.NPCTypes.PortTown_Milk)
                {
                    csReturn.denxStartState[NPCCodex.NPCTypes.Player01] = new Cutscene.EntityState(new Vector2(253 + 0f, 192 + 0f) + new Vector2(7000, 7000), 0);
                    csReturn.denxStartState[NPCCodex.NPCTypes.Player02] = new Cutscene.EntityState(new Vector2(234, 197) + new Vector2(7000, 7000), 0);
                    csReturn.denxStartState[NPCCodex.NPCTypes.Player03] = new Cutscene.EntityState(new Vector2(279, 208) + new Vector2(7000, 7000), 0);
                    csReturn.denxStartState[NPCCodex.NPCTypes.Player04] = new Cutscene.EntityState(new Vector2(261 + 0f, 223 + 0f) + new Vector2(7000, 7000), 0);
                }
                else
                {
                    csReturn.denxStartState[NPCCodex.NPCTypes.Player01] = new Cutscene.EntityState(new Vector2(384 + 0f, 196 + 0f) + new Vector2(7000, 7000), 0);
                    csReturn.denxStartState[NPCCodex.NPCTypes.Player02] = new Cutscene.EntityState(new Vector2(356, 203) + new Vector2(7000, 7000), 0);
                    csReturn.denxStartState[NPCCodex.NPCTypes.Player03] = new Cutscene.EntityState(new Vector2(369, 218) + new Vector2(7000, 7000), 0);
                    csReturn.denxStartState[NPCCodex.NPCTypes.Player04] = new Cutscene.EntityState(new Vector2(413 + 0f, 204 + 0f) + new Vector2(7000, 7000), 0);
                }
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_BridgeRepair_StartIceCreamBuy_Finished)
            {
                csReturn.bFadeOnSetup = false;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;
                csReturn.bUnskippable = true;

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));

                // The milk flag picks the milk confirmation, and without it the dairy line plays.
                if (CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_Desert_IceCreamRun_TalkToMilk))
                    csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MilkConfirmIceCream01"));
                else
                    csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DairyConfirmIceCream01"));

                // This waits indefinitely before the dialogue wait.
                csReturn.AddEvent(new CutsceneEvents.WaitIndefinitelyEvent());
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_EnterOptionalMathPuzzles)
            {
                csReturn.bFadeOnSetup = true;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;
                csReturn.bUnskippable = false;

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(50));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_OptionalMathEnter01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.lxEventsAtRelease.Add(new CutsceneEvents.BagmanInstructionEvent(0, 3));

                // These start spots use the +3000 offset and facing 0, and are added whatever the
                // fade setting.
                csReturn.denxStartState[NPCCodex.NPCTypes.Player01] = new Cutscene.EntityState(new Vector2(322f, 320f) + new Vector2(3000, 3000), 0);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player02] = new Cutscene.EntityState(new Vector2(302f, 330f) + new Vector2(3000, 3000), 0);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player03] = new Cutscene.EntityState(new Vector2(336f, 331f) + new Vector2(3000, 3000), 0);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player04] = new Cutscene.EntityState(new Vector2(286f, 303f) + new Vector2(3000, 3000), 0);
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_OpenEndlessMath)
            {
                csReturn.bFadeOnSetup = false;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;
                csReturn.bUnskippable = true;

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Inscription_OptionalMathCaveEnd01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Instruction (0, 2) runs during the scene and again at release.
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 2));
                csReturn.AddEvent(new CutsceneEvents.PlaySound("puzzle_solved_fanfare", false));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(90));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_OptionalMathEnd01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                csReturn.lxEventsAtRelease.Add(new CutsceneEvents.BagmanInstructionEvent(0, 2));
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_Cammy_GetFirstQuest)
            {
                csReturn.bFadeOnSetup = true;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;

                csReturn.lv2CloudPositions[0] = new Vector2(389, 705);
                csReturn.lv2CloudPositions[1] = new Vector2(361, 755);
                csReturn.lv2CloudPositions[2] = new Vector2(396, 768);
                csReturn.lv2CloudPositions[3] = new Vector2(406, 714);

                // The item is granted on skip only if the local player has none yet. This is the
                // same check that guards the GiveItemEvent below, so skipping never gives a second
                // one.
                if (CAS.LocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_Camera) == 0)
                    csReturn.lenItemGrantOnSkip.Add(ItemCodex.ItemTypes._KeyItem_Camera);

                // The photographer steps through animations 4, 5, 6 and 7 across the dialogues,
                // and skip resets it to 0.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Evergrind_Photographer, 4));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_CammeGiveQuestA01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(8));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Evergrind_Photographer, 5));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(40));

                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 5));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(40));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_CammeGiveQuestA02"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(8));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Evergrind_Photographer, 6));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_CammeGiveQuestA03"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(8));
                // All four players show the camera together. The give below uses the same local
                // inventory check as the skip grant.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player01));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player02));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player03));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player04));
                csReturn.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes._KeyItem_Camera, NPCCodex.NPCTypes.Player01, 0, 81));
                csReturn.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes._KeyItem_Camera, NPCCodex.NPCTypes.Player02, 0, 81));
                csReturn.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes._KeyItem_Camera, NPCCodex.NPCTypes.Player03, 0, 81));
                csReturn.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes._KeyItem_Camera, NPCCodex.NPCTypes.Player04, 0, 81));
                if (CAS.LocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_Camera) == 0)
                    csReturn.AddEvent(new CutsceneEvents.GiveItemEvent(ItemCodex.ItemTypes._KeyItem_Camera));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(120));

                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player01));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player02));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player03));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player04));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));

                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(3, NPCCodex.NPCTypes.Player01));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(3, NPCCodex.NPCTypes.Player02));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(3, NPCCodex.NPCTypes.Player03));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(3, NPCCodex.NPCTypes.Player04));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(8));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_CammeGiveQuestA04"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Dots, NPCCodex.NPCTypes.Player01, new Vector2(4, -30), 1f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(68));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_CammeGiveQuestA05"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Evergrind_Photographer, 7));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(40));
                
                csReturn.AddReleaseEvent(new CutsceneEvents.GetQuestAndEnterPopup(Quests.QuestCodex.QuestID._SideQuest_ForExposure));

                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Evergrind_Photographer, 0));

                // All four start spots use facing 3.
                csReturn.denxStartState[NPCCodex.NPCTypes.Player01] = new Cutscene.EntityState(new Vector2(339, 742), 3);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player02] = new Cutscene.EntityState(new Vector2(353, 759), 3);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player03] = new Cutscene.EntityState(new Vector2(359, 726), 3);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player04] = new Cutscene.EntityState(new Vector2(381, 716), 3);
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_Finder_GetQuest)
            {
                csReturn.bFadeOnSetup = true;
                csReturn.iEndFrame = 30000;
                // bRemoveAllMonsters is true only in the two Finder scenes.
                csReturn.bRemoveAllMonsters = true;

                csReturn.lv2CloudPositions[0] = new Vector2(608, 655);
                csReturn.lv2CloudPositions[1] = new Vector2(616, 700);
                csReturn.lv2CloudPositions[2] = new Vector2(797, 668);
                csReturn.lv2CloudPositions[3] = new Vector2(782, 719);

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_Finder_GetQuest01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(8));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player01));
                // Only Player01 shows the treasure map, and it returns to pose 0 after animation
                // 82.
                csReturn.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes._TreasureMap_001, NPCCodex.NPCTypes.Player01, 0, 81));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(90));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player01));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(0, NPCCodex.NPCTypes.Player01));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(8));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_Finder_GetQuest02"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                csReturn.AddReleaseEvent(new CutsceneEvents.GetQuestAndEnterPopup(Quests.QuestCodex.QuestID._SideQuest_FinderKeepsHers));

                // Both Finder scenes use these start spots, with facings 0, 1, 3 and 0.
                csReturn.denxStartState[NPCCodex.NPCTypes.Player01] = new Cutscene.EntityState(new Vector2(704, 695), 0);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player02] = new Cutscene.EntityState(new Vector2(663, 671), 1);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player03] = new Cutscene.EntityState(new Vector2(734, 671), 3);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player04] = new Cutscene.EntityState(new Vector2(714, 713), 0);
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_Finder_GiveItem)
            {
                csReturn.bFadeOnSetup = true;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = true;

                csReturn.lv2CloudPositions[0] = new Vector2(608, 655);
                csReturn.lv2CloudPositions[1] = new Vector2(616, 700);
                csReturn.lv2CloudPositions[2] = new Vector2(797, 668);
                csReturn.lv2CloudPositions[3] = new Vector2(782, 719);

                // If this lookup yields no quest, reading byCurrentObjectiveGroup below throws
                // while the scene is being built.
                Quests.Quest qFinderKeeps = CAS.GetQuestInstanceIfAny(Quests.QuestCodex.QuestID._SideQuest_FinderKeepsHers);
                // For example, objective group 4 matches neither test below and keeps these
                // first-find lines.
                string iDialogue = "Cutscene_Finder_FirstFound01";
                string iDialogue2 = "Cutscene_Finder_FirstFound02";
                // The objective group picks the dialogue: 3 gives the second find, 5 gives the
                // third, and any other group keeps the first-find lines.
                if (qFinderKeeps.byCurrentObjectiveGroup == 3)
                {
                    iDialogue = "Cutscene_Finder_SecondFound01";
                    iDialogue2 = "Cutscene_Finder_SecondFound02";
                }
                else if (qFinderKeeps.byCurrentObjectiveGroup == 5)
                {
                    iDialogue = "Cutscene_Finder_ThirdFound01";
                    // An empty second line marks the third find, which skips the map hand-over and
                    // the second dialogue below.
                    iDialogue2 = "";
                }

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent(iDialogue));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // The map hand-over plays only when a second dialogue exists, which is true for
                // the first and second finds.
                if (iDialogue2 != "")
                {
                    csReturn.AddEvent(new CutsceneEvents.WaitEvent(8));
                    csReturn.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player01));
                    csReturn.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes._TreasureMap_001, NPCCodex.NPCTypes.Player01, 0, 81));
                    csReturn.AddEvent(new CutsceneEvents.WaitEvent(90));
                    csReturn.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player01));
                    csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));
                    csReturn.AddEvent(new CutsceneEvents.AnimationEvent(0, NPCCodex.NPCTypes.Player01));
                    csReturn.AddEvent(new CutsceneEvents.WaitEvent(8));


                    csReturn.AddEvent(new CutsceneEvents.DialogueEvent(iDialogue2));
                    csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                }

                // The same Finder objective is completed at release whichever group chose the
                // lines.
                csReturn.AddReleaseEvent(new CutsceneEvents.QuestSpecialObjective(Quests.Objective_SpecialObjective.UniqueID._TalkTo_Finder));

                csReturn.denxStartState[NPCCodex.NPCTypes.Player01] = new Cutscene.EntityState(new Vector2(704, 695), 0);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player02] = new Cutscene.EntityState(new Vector2(663, 671), 1);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player03] = new Cutscene.EntityState(new Vector2(734, 671), 3);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player04] = new Cutscene.EntityState(new Vector2(714, 713), 0);
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_Job_GetQuest)
            {
                csReturn.bFadeOnSetup = false;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Job_QuestGive01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.PortTown_ShroomRecruiter_Job, new Vector2(4, -30), 1f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(120));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Job_QuestGive02"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                csReturn.AddReleaseEvent(new CutsceneEvents.GetQuestAndEnterPopup(Quests.QuestCodex.QuestID._SideQuest_CareerChange));
                csReturn.AddReleaseEvent(new CutsceneEvents.CheckForQuestsEvent());
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_Job_FinishQuest)
            {
                csReturn.bFadeOnSetup = true;
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;

                csReturn.lv2CloudPositions[0] = new Vector2(1276, 816);
                csReturn.lv2CloudPositions[1] = new Vector2(1243, 792);
                csReturn.lv2CloudPositions[2] = new Vector2(1202, 787);
                csReturn.lv2CloudPositions[3] = new Vector2(1268, 766);
                // Skipping still grants the slippers, which the scene otherwise hands out at line
                // 1992.
                csReturn.lenItemGrantOnSkip.Add(ItemCodex.ItemTypes._Shoes_MushroomSlippers);
                
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Job_CompleteQuest01"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // After the first dialogue the recruiter switches to animation 0, and 12 frames
                // later each player follows in turn, 4 frames apart.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.PortTown_ShroomRecruiter_Job, 0));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(12));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 0));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player02, 0));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player03, 0));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player04, 0));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 14));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(20));
                // The miner takes animation 200 as instructions 12 and 8 fire on the same frame.
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.MtBloom_Miner_Mushroom, 200));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 12));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 8));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(120));

                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.MtBloom_Miner_Mushroom, new Vector2(4, -30), 1f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(120));

                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.MtBloom_Miner_Mushroom, 207));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(12));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 3));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player02, 3));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player03, 3));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(4));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player04, 3));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(12));

                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.PortTown_ShroomRecruiter_Job, 3));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.MtBloom_Miner_Mushroom, 206));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 2));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(12));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player02, 2));

                // This dialogue is not awaited at once. The captain's entrance and walk run under
                // it, and its wait comes after instruction 15.
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Job_CompleteQuest02"));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(20));

                csReturn.AddEvent(new CutsceneEvents.SetPositionEvent(NPCCodex.NPCTypes.PortTown_ShroomCaptain, new Vector2(1148, 657)));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.PortTown_ShroomCaptain, 6));
                // The scene waits until the captain has reached (1162, 882) before the next
                // instruction.
                CutsceneEvents.CutsceneEvent ceAdvancedMove = csReturn.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.PortTown_ShroomCaptain, new Vector2(1162, 882), 1f, false, false));
                csReturn.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(ceAdvancedMove));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 15));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.PortTown_ShroomCaptain, 2));

                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));

                // The miner is hidden while the captain runs poses 100 to 104. It is shown again
                // with animation 210 after instruction 9.
                csReturn.AddEvent(new CutsceneEvents.SetAlpha(0, NPCCodex.NPCTypes.MtBloom_Miner_Mushroom));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.PortTown_ShroomCaptain, 100));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(40));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.PortTown_ShroomCaptain, 101));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.PortTown_ShroomCaptain, 102));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.PortTown_ShroomCaptain, 103));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(12));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Upset, NPCCodex.NPCTypes.MtBloom_Miner_Mushroom, new Vector2(4, -30), 1f));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(120));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Job_CompleteQuest03"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.PortTown_ShroomCaptain, 104));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(40));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 9));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.PortTown_ShroomCaptain, 6));

                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.MtBloom_Miner_Mushroom, 210));
                csReturn.AddEvent(new CutsceneEvents.SetAlpha(1, NPCCodex.NPCTypes.MtBloom_Miner_Mushroom));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player03, 2));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player04, 2));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(10));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.PortTown_ShroomRecruiter_Job, 2));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.PortTown_ShroomRecruiter_Job, 110));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(120));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.PortTown_ShroomRecruiter_Job, 120));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Job_CompleteQuest04"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // This list sets the order in which the slipper display, and later pose 82, go to
                // the players.
                List<NPCCodex.NPCTypes> lePlayerTypes = new List<NPCCodex.NPCTypes>() { NPCCodex.NPCTypes.Player01, NPCCodex.NPCTypes.Player02, NPCCodex.NPCTypes.Player03, NPCCodex.NPCTypes.Player04 };
                foreach (NPCCodex.NPCTypes eType in lePlayerTypes)
                {
                    csReturn.AddEvent(new CutsceneEvents.AnimationEvent(eType, 81));
                    csReturn.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes._Shoes_MushroomSlippers, eType, 0, 81));
                }
                // The slippers are given once here, with no role or inventory check. Skipping
                // grants them through lenItemGrantOnSkip.
                csReturn.AddEvent(new CutsceneEvents.GiveItemEvent(ItemCodex.ItemTypes._Shoes_MushroomSlippers));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(80));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Job_CompleteQuest05"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                foreach (NPCCodex.NPCTypes eType in lePlayerTypes)
                {
                    csReturn.AddEvent(new CutsceneEvents.AnimationEvent(eType, 82));
                }
                // The recruiter walks down and to the left at 1.4 for 200 frames, and nothing
                // waits on this move.
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.PortTown_ShroomRecruiter_Job, new Vector2(-0.3f, 1f), 1.4f, 6, 2, 200));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(120));
                csReturn.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(1055, 1104), 1f, false, false, false));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(81));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 11));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(210));

                csReturn.AddEvent(new CutsceneEvents.PlaySound("MushroomSailor_ShipSailsAway", true));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Evergrind_Jacobina, 1));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Evergrind_Jacobina, 2));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 12));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Evergrind_BridgeDadEzir, 1));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(30));

                // Each player is placed before moving down, so all four end near Y 1093..1134, the
                // same spots as the end states below.
                csReturn.AddEvent(new CutsceneEvents.SetPositionEvent(NPCCodex.NPCTypes.Player01, new Vector2(1168, 905)));
                // Player01 uses a plain MoveEvent for 215 frames at speed 1, about 215 units from
                // Y 905 to Y 1120, the Y of its end state.
                csReturn.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(0, 1), 1f, 6, 3, 215));

                csReturn.AddEvent(new CutsceneEvents.SetPositionEvent(NPCCodex.NPCTypes.Player02, new Vector2(1180, 920)));
                // The other three use AdvancedMoveEvent straight to their end-state spots.
                csReturn.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player02, new Vector2(1184, 1134), 1f, 4, 3, true, true));

                csReturn.AddEvent(new CutsceneEvents.SetPositionEvent(NPCCodex.NPCTypes.Player03, new Vector2(1198, 900)));
                csReturn.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player03, new Vector2(1197, 1114), 1f, 4, 3, true, true));

                csReturn.AddEvent(new CutsceneEvents.SetPositionEvent(NPCCodex.NPCTypes.Player04, new Vector2(1178, 875)));
                csReturn.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player04, new Vector2(1181, 1093), 1f, 4, 3, true, true));

                csReturn.AddEvent(new CutsceneEvents.WaitEvent(240));
                csReturn.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimatedEffects._GUIEffects_Emote_Dots, NPCCodex.NPCTypes.Player01, new Vector2(1, -28), 1f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(200));

                // The camera returns to the local player at speed 1 without being awaited, 60
                // frames before the last dialogue.
                csReturn.AddEvent(new CutsceneEvents.MoveCameraEvent(CutsceneEvents.MoveCameraEvent.GetPosition.LocalPlayer, 1f, false, true));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("Job_CompleteQuest06"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Skip sends instruction 10 and frees the viewport. Release sends 13 and frees it
                // as well.
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 10));
                csReturn.lxEventsOnSkip.Add(new CutsceneEvents.ReleaseCameraViewPortEvent());

                csReturn.AddReleaseEvent(new CutsceneEvents.BagmanInstructionEvent(0, 13));
                csReturn.AddReleaseEvent(new CutsceneEvents.ReleaseCameraViewPortEvent());
                csReturn.AddReleaseEvent(new CutsceneEvents.QuestSpecialObjective(Quests.Objective_SpecialObjective.UniqueID._TalkTo_Job));
                csReturn.AddReleaseEvent(new CutsceneEvents.CheckForQuestsEvent());

                csReturn.denxStartState[NPCCodex.NPCTypes.Player01] = new Cutscene.EntityState(new Vector2(1203, 861), 2);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player02] = new Cutscene.EntityState(new Vector2(1224, 847), 2);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player03] = new Cutscene.EntityState(new Vector2(1252, 872), 3);
                csReturn.denxStartState[NPCCodex.NPCTypes.Player04] = new Cutscene.EntityState(new Vector2(1246, 909), 3);

                // -2000 puts these characters off the map, so they are gone once the scene ends.
                csReturn.denxEndState[NPCCodex.NPCTypes.PortTown_ShroomRecruiter_Job] = new Cutscene.EntityState(new Vector2(-2000, 0), 0);
                csReturn.denxEndState[NPCCodex.NPCTypes.MtBloom_Miner_Mushroom] = new Cutscene.EntityState(new Vector2(-2000, 0), 0);
                csReturn.denxEndState[NPCCodex.NPCTypes.PortTown_ShroomCaptain] = new Cutscene.EntityState(new Vector2(-2000, 0), 0);

                // The player end states repeat the walk targets, all with facing 3.
                csReturn.denxEndState[NPCCodex.NPCTypes.Player01] = new Cutscene.EntityState(new Vector2(1168, 1120), 3);
                csReturn.denxEndState[NPCCodex.NPCTypes.Player02] = new Cutscene.EntityState(new Vector2(1184, 1134), 3);
                csReturn.denxEndState[NPCCodex.NPCTypes.Player03] = new Cutscene.EntityState(new Vector2(1197, 1114), 3);
                csReturn.denxEndState[NPCCodex.NPCTypes.Player04] = new Cutscene.EntityState(new Vector2(1181, 1093), 3);
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_Desert_PennWryte_EndingRequest)
            {
                // Only multiplayer fades. The fixed start positions at the end of this branch
                // depend on the same value.
                csReturn.bFadeOnSetup = (CAS.NumberOfPlayers > 1);
                csReturn.iEndFrame = 30000;
                csReturn.bRemoveAllMonsters = false;
                csReturn.bUnskippable = true;

                // Role 0 gets the single-player line, any other role gets the multiplayer line.
                if (CAS.NetworkRole == 0)
                    csReturn.AddEvent(new CutsceneEvents.DialogueEvent("PennWryte_FinalInspiration01"));
                else
                    csReturn.AddEvent(new CutsceneEvents.DialogueEvent("PennWryte_FinalInspiration01Multiplayer"));

                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("PennWryte_FinalInspiration03"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Instruction 17 comes right before an indefinite wait, and instruction 18 follows
                // that wait after 60 frames.
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 17));
                csReturn.AddEvent(new CutsceneEvents.WaitIndefinitelyEvent());
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(60));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 18));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(120));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("PennWryte_FinalInspiration04"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // The third argument steps from 0 to 1, 120 frames apart.
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 19, 0f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(120));
                csReturn.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 19, 1f));
                csReturn.AddEvent(new CutsceneEvents.WaitEvent(120));

                csReturn.AddEvent(new CutsceneEvents.DialogueEvent("PennWryte_FinalInspiration05"));
                csReturn.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Release sends instruction 20, sets the final-book flag, and then checks quests.
                csReturn.AddReleaseEvent(new CutsceneEvents.BagmanInstructionEvent(0, 20));
                csReturn.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._Event_GotFinalBookFromPenn, true));
                csReturn.AddReleaseEvent(new CutsceneEvents.CheckForQuestsEvent());
                
                if (csReturn.bFadeOnSetup)
                {
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(266f, 205f) + new Vector2(3000f, 3000f), 3));
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(279f, 221f) + new Vector2(3000f, 3000f), 3));
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(295f, 198f) + new Vector2(3000f, 3000f), 3));
                    csReturn.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(307f, 225f) + new Vector2(3000f, 3000f), 3));
                }
            }
            else
                throw new Exception("LOL bajsa ner dig föffan så lack försöker ladda kattscener som inte finns va lOLOLoll??!!");

            // The ID is stamped last, and only for IDs that did not throw.
            csReturn.enID = enID;
            // Each call returns a new instance, so nothing built here is shared between two plays
            // of the same scene.
            return csReturn;
        }

    }
}

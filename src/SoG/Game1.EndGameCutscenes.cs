/*
 * Turns a cutscene ID into a fully built Cutscene for the main-story end game and several end-game
 * side quests, as one method of the Game1 partial class. An if/else chain on the ID picks a
 * branch. Each branch sets the scene's flags, queues a timeline through AddEvent (in sequence, or
 * at fixed frames for the short boss portraits), and fills the skip list, the release events, item
 * grants and entity start and end states. Several branches read live game state while building:
 * CAS flags, the local inventory, the player count, the network role, each player's current
 * position, and one NPC's position and facing. The same ID can therefore produce different scenes
 * on different calls. Some scenes hand off to a follow-up through EnterAnotherCutscene on release,
 * so that follow-up ID needs its own branch here as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using ComponentBased;
using ComponentBased.ComponentTemplates;
using ComponentBased.ComponentTemplates.Basic;
using ComponentBased.ComponentTemplates.RenderComponent;
using ComponentBased.ComponentTemplates.RenderComponent.Effects;
using ComponentBased.ComponentTemplates.RenderComponent.LightingComponents;
using ComponentBased.ComponentTemplates.PhysicsComponents;
using ComponentBased.ComponentTemplates.UpdateComponent;
using ComponentBased.ComponentTemplates.UpdateComponent.VoidComponent;
using ComponentBased.ComponentTemplates.GeneralComponents;
using ComponentBased.ComponentTemplates.GeneralComponents.BulletActorTemplate;
using ComponentBased.ComponentTemplates.GeneralComponents.EnemyActorTemplate;
using ComponentBased.ComponentTemplates.GeneralComponents.NPC_ActorTemplates;
using ComponentBased.ComponentTemplates.GeneralComponents.PlayerActorTemplate;
using ComponentBased.ComponentTemplates.GeneralComponents.ProdderTemplates;
using ComponentBased.ComponentTemplates.GeneralComponents.WatcherActorTemplate;
using ComponentBased.ComponentTemplates.InventoryComponents;
using ComponentBased.ComponentTemplates.QuestComponents;


using Steamworks;

namespace SoG
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Builds the scripted scene for one end-game or side-quest cutscene ID. Each branch fills
        /// in the same kinds of data: the timeline of events, the events to run on skip, the
        /// release events, and the start and end states of the entities. Any ID without a branch
        /// reaches the final else and throws, so a new cutscene ID needs its own branch here before
        /// it can be loaded.
        /// </summary>
        public Cutscene _CutsceneMaster_GetCutsceneOfRegion_EndGame(CutsceneLibrary.CutsceneID enID)
        {
            // A fresh Cutscene is built on every call. The branches below that read flags,
            // inventory or player positions therefore reflect the game state at the moment the
            // scene is requested, not when the program started.
            Cutscene cutscene = new Cutscene();

            // This region's coordinates are all written as a local point plus (19000, 0). Camera
            // target (412, 527) becomes world (19412, 527). Keep the added offset in step with
            // every position in this branch, or the actors and camera will end up on different
            // screens.
            if (enID == CutsceneLibrary.CutsceneID._MainStory_EndGame_MeetMarino)
            {
                // Most long scenes in this method set iEndFrame to 30000 and pace themselves with
                // wait events. The three boss portrait branches set 42 instead. Branches that
                // never assign iEndFrame keep the value the Cutscene constructor gives it.
                // Examples are the Bishop battle start, the Remedi fight and defeat, the barn
                // spawn, the three Pine scenes and both letter scenes.
                cutscene.iEndFrame = 30000;
                // All 21 branches in this method set bRemoveAllMonsters to false. A scene that set
                // it true would be the only one of its kind here.
                cutscene.bRemoveAllMonsters = false;
                // bUnskippable is written false explicitly here. Only the three portrait branches
                // set it to true. Branches that never touch it use the constructor's value.
                cutscene.bUnskippable = false;
                // Here fading is a fixed true, unlike the Remedi, Pine and letter pickups, which
                // compute bFadeOnSetup from CAS.NumberOfPlayers. This branch also lists a start
                // state for every actor it moves, so the scripted walks below begin from those
                // written points.
                cutscene.bFadeOnSetup = true;

                // The four cloud positions use the same region offset as the rest of the branch.
                cutscene.lv2CloudPositions[0] = new Vector2(477f, 475f) + new Vector2(19000f, 0f);
                // lv2CloudPositions is only written by index 0 to 3, here and in every other
                // branch that sets clouds. It must already hold four entries before this method
                // runs, because no branch adds to it.
                cutscene.lv2CloudPositions[1] = new Vector2(340f, 476f) + new Vector2(19000f, 0f);
                cutscene.lv2CloudPositions[2] = new Vector2(314f, 523f) + new Vector2(19000f, 0f);
                cutscene.lv2CloudPositions[3] = new Vector2(507f, 526f) + new Vector2(19000f, 0f);

                // The four player walks are queued back to back with no wait between them, so they
                // start together. Only their last argument differs (120, 100, 110, 115), which
                // staggers when each one stops.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(0f, -1f), 1f, 4, 8, 120));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player02, new Vector2(0f, -1f), 1f, 4, 8, 100));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player03, new Vector2(0f, -1f), 1f, 4, 8, 110));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player04, new Vector2(0f, -1f), 1f, 4, 8, 115));

                // The rival walks along (0, 1), toward larger y, in the same frame the players
                // start up along (0, -1). He starts at y 331 and the players at y 567 to 621, so
                // the two groups close on each other. At speed 1 for 60 frames he covers 60 units.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Main_Rival, new Vector2(0f, 1f), 1f, 6, 2, 60));

                // A camera speed of 10000 is far above the other camera moves here, which use 1.
                // It places the camera at the start point at once. The move queued next, at speed
                // 1, is the visible pan up toward the rival.
                cutscene.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(412f, 527f) + new Vector2(19000f, 0f), 10000f, false, false, false));
                // This second move pans 150 units up, from the instant placement at y 527 to y
                // 377. Every fixed camera target in this branch keeps x at 19412. The only other
                // camera move returns to the local player.
                cutscene.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(412f, 377f) + new Vector2(19000f, 0f), 1f, false, false, false));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                // The (4, -29) offset is used for player and rival emotes in the main-story scenes
                // of this method. Later side-quest scenes use (0, -30) or (1, -30) for players.
                // Other characters get their own y values, such as -30 for Father, -34 for Ivy and
                // Quintus, -40 for Pine and Tannie, and -17 for Mr Bag.
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Main_Rival, new Vector2(4f, -29f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));
                // Each DialogueEvent is followed by WaitForDialogueEvent so that the next step
                // only runs once the player has finished the lines. Removing the wait would let
                // the script run on under the dialogue box.
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MarinoAfterGhostShip01"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));

                // The dots emote goes on Player01 only, and the song stop is queued in the same
                // frame. The 130-frame wait that follows separates the silence from the rival's
                // next step.
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Dots, NPCCodex.NPCTypes.Player01, new Vector2(4f, -29f), 1f));
                cutscene.AddEvent(new CutsceneEvents.StopSong(120));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(130));

                // At speed 0.125 for 40 frames the rival shifts only about 5 units up. That is a
                // small step next to his 60-unit entrance.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Main_Rival, new Vector2(0f, -1f), 0.125f, 6, 2, 40));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MarinoAfterGhostShip02"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Music in this scene runs as follows. StopSong(120) clears the area music early.
                // The battle song starts here once dialogue 02 closes. StopSong(150) ends it
                // before dialogue 04. EvergrindCity is queued near the end and again in the skip
                // list.
                cutscene.AddEvent(new CutsceneEvents.PlaySong("MarinoBattle", true));
                // The animation ID is cast to ushort here. Other AnimationEvent calls in this file
                // pass the NPC first and the ID second, so keep the argument order of the overload
                // you call.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(5200, NPCCodex.NPCTypes.Main_Rival));
                // Twelve frames after the rival's animation 5200, Player02 reacts with an
                // exclamation. Every other emote in this scene goes to Player01 or the rival.
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(12));
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player02, new Vector2(4f, -29f), 1f));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(90));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MarinoAfterGhostShip02b"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Two identical 10-unit steps toward the players (0.5 × 20), each followed by a
                // 24-frame wait and a dialogue. The fifth argument, 5202, sits next to the 5200
                // and 5201 animation IDs used on the rival. His other walks pass 2 or 6 in that
                // slot.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Main_Rival, new Vector2(0f, 1f), 0.5f, 20, 5202, 20));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(24));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MarinoAfterGhostShip03"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Main_Rival, new Vector2(0f, 1f), 0.5f, 20, 5202, 20));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(24));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MarinoAfterGhostShip03b"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(24));

                // Sets the flag trigger to 1 partway through the scene. The release event sets the
                // same flag to 2, so a skipped scene still ends with the later value.
                cutscene.AddEvent(new CutsceneEvents.ActivateFlagTrigger(FlagCodex.FlagID._MainStory_EndGame_MeetMarino, 1));

                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Dots, NPCCodex.NPCTypes.Main_Rival, new Vector2(4f, -29f), 1f));
                cutscene.AddEvent(new CutsceneEvents.StopSong(150));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MarinoAfterGhostShip04"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Animation 5201 plays on the rival once dialogue 04 closes. It is the second of
                // the three 52xx values that appear on him in this branch.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(5201, NPCCodex.NPCTypes.Main_Rival));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                // The four LookAtOtherEntity calls run in the same frame. The last one listed
                // wins, unless the event skips players who are not present.
                cutscene.AddEvent(new CutsceneEvents.LookAtOtherEntity(NPCCodex.NPCTypes.Main_Rival, NPCCodex.NPCTypes.Player01, 0));
                cutscene.AddEvent(new CutsceneEvents.LookAtOtherEntity(NPCCodex.NPCTypes.Main_Rival, NPCCodex.NPCTypes.Player02, 0));
                cutscene.AddEvent(new CutsceneEvents.LookAtOtherEntity(NPCCodex.NPCTypes.Main_Rival, NPCCodex.NPCTypes.Player03, 0));
                cutscene.AddEvent(new CutsceneEvents.LookAtOtherEntity(NPCCodex.NPCTypes.Main_Rival, NPCCodex.NPCTypes.Player04, 0));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));
                // A 17-unit side step to the left (0.5 × 34). The wait after it matches the 34
                // frames, so the next walk is queued as this one ends.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Main_Rival, new Vector2(-1f, 0f), 0.5f, 7, 6, 34));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(34));

                // The rival then walks 48 units down (0.5 × 96). The script waits 100 and then 60
                // frames, 64 frames beyond the walk's own length, before dialogue 05 opens.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Main_Rival, new Vector2(0f, 1f), 0.5f, 6, 2, 96));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(100));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_MarinoAfterGhostShip05"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // His exit walk covers up to 360 units (2 × 180). Only 30 frames pass before the
                // song is queued and the camera is sent back, so he is still leaving while the
                // camera returns. His end state then sets his position no matter where the walk
                // stopped.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Main_Rival, new Vector2(0f, 1f), 2f, 12, 6, 180));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(30));
                cutscene.AddEvent(new CutsceneEvents.QueueSong("EvergrindCity"));
                // The handle is kept so WaitUntilEventsFinished can hold the scene until the
                // camera has reached the local player. The scene then ends with the view already
                // back on the player and not mid-pan.
                CutsceneEvents.CutsceneEvent moveCamBack = cutscene.AddEvent(new CutsceneEvents.MoveCameraEvent(CutsceneEvents.MoveCameraEvent.GetPosition.LocalPlayer, 1f, false, false));
                // The 150-frame wait always runs in full first. WaitUntilEventsFinished then adds
                // time only if the camera move is still under way after those 150 frames.
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(150));
                cutscene.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(moveCamBack));

                // On skip, the queued city song and the camera release are the only timeline
                // effects that get repeated. The music state and free camera therefore match a
                // scene that was played to the end.
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.QueueSong("EvergrindCity"));
                // ReleaseCameraViewPortEvent is in both this skip list and the release events
                // below. A skipped scene therefore issues it from each list.
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.ReleaseCameraViewPortEvent());

                cutscene.AddReleaseEvent(new CutsceneEvents.ReleaseCameraViewPortEvent());
                cutscene.AddReleaseEvent(new CutsceneEvents.ActivateFlagTrigger(FlagCodex.FlagID._MainStory_EndGame_MeetMarino, 2));

                // Start states use Dictionary.Add, so listing the same NPC twice in one scene
                // throws. Collision is switched off at the start and back on in the end state, so
                // the scripted walks can pass through other bodies.
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(413f, 567f) + new Vector2(19000f, 0f), 4, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision, 1));
                // The second argument is 4 for each player and 6 for the rival, the same values
                // their MoveEvents pass as fourth argument. The end states pass 2 and 3 in that
                // slot. In this branch only the start states carry the trailing 1.
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(430f, 579f) + new Vector2(19000f, 0f), 4, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision, 1));
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(412f, 600f) + new Vector2(19000f, 0f), 4, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision, 1));
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(427f, 621f) + new Vector2(19000f, 0f), 4, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision, 1));
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Main_Rival, new Cutscene.EntityState(new Vector2(412f, 331f) + new Vector2(19000f, 0f), 6, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision, 1));

                // Each end state sits exactly one walk length above its start. Player01 goes from
                // 567 to 447, which is 120. Player02 goes from 579 to 479 (100), Player03 from 600
                // to 490 (110) and Player04 from 621 to 506 (115). These match the speed-1 walk
                // durations at the top of the timeline, so a skip puts players where a full play
                // would.
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(413f, 447f) + new Vector2(19000f, 0f), 2, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(430f, 479f) + new Vector2(19000f, 0f), 2, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(412f, 490f) + new Vector2(19000f, 0f), 2, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(427f, 506f) + new Vector2(19000f, 0f), 2, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                // The rival's end position is y 2000, well below the other actors (y 447 to 506).
                // This leaves him out of the play area once the scene ends, whether it was played
                // or skipped.
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Main_Rival, new Cutscene.EntityState(new Vector2(412f, 2000f) + new Vector2(19000f, 0f), 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
            }
            else if (enID == CutsceneLibrary.CutsceneID._MainStory_EndGame_DadIsEvil)
            {
                // Mr Bag is only created for this scene and destroyed at its end, so any
                // instruction aimed at him has to fall within this timeline.
                cutscene.iEndFrame = 30000;
                cutscene.bRemoveAllMonsters = false;
                cutscene.bUnskippable = false;
                cutscene.bFadeOnSetup = true;
                // MrBag must be listed in both lenCreateOnStart and lenDestroyAtEnd. Without the
                // destroy entry, the created copy would remain after the scene.
                cutscene.lenCreateOnStart.Add(NPCCodex.NPCTypes.MrBag);
                cutscene.lenDestroyAtEnd.Add(NPCCodex.NPCTypes.MrBag);

                // Every cloud, camera and actor position in this branch lies in the region offset
                // by (10000, 0). The one exception is the camera cut to the (30000, 0) region near
                // the end, which is later cut back.
                cutscene.lv2CloudPositions[0] = new Vector2(243f, 396f) + new Vector2(10000f, 0f);
                cutscene.lv2CloudPositions[1] = new Vector2(393f, 407f) + new Vector2(10000f, 0f);
                cutscene.lv2CloudPositions[2] = new Vector2(220f, 323f) + new Vector2(10000f, 0f);
                cutscene.lv2CloudPositions[3] = new Vector2(167f, 399f) + new Vector2(10000f, 0f);

                // Music arc for this scene: MasterIvy is queued first and stopped with
                // StopSong(28) before the time-warp sound. Crisis is queued after the slash,
                // StopSong(120) follows dialogue 16, Omen comes after the rumble, and
                // HQ_LastDefense comes after step 24. Neither the skip list nor the release events
                // touch music, so a skip leaves whichever song was last queued.
                cutscene.AddEvent(new CutsceneEvents.QueueSong("MasterIvy"));
                // This camera target is written as an absolute point (10320, 297). Other positions
                // in this branch are written as (10000, 0) plus a local point, and both forms
                // refer to the same region.
                cutscene.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(10320f, 297f), 10000f, false, false, false));
                // The first three players walk 60 units up (0.5 × 120) and Player04 only 40 (0.5 ×
                // 80). The 120-frame wait below matches the longest of these walks, so all four
                // have stopped before the appear sound.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(0f, -1f), 0.5f, 4, 0, 120));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player02, new Vector2(0f, -1f), 0.5f, 4, 0, 120));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player03, new Vector2(0f, -1f), 0.5f, 4, 0, 120));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player04, new Vector2(0f, -1f), 0.5f, 4, 0, 80));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));

                cutscene.AddEvent(new CutsceneEvents.PlaySound("Bag_Appear", false));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(32));
                // He is placed only after the appear sound and a 32-frame wait, so the sound leads
                // his arrival.
                cutscene.AddEvent(new CutsceneEvents.SetPositionEvent(NPCCodex.NPCTypes.MrBag, new Vector2(10000f, 0f) + new Vector2(329f, 380f)));
                // Mr Bag gets animation 11 in the same frame he is placed at (10329, 380). He
                // returns to animation 0 after his slide and the 30 + 30 frames of waits that
                // follow it.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(11, NPCCodex.NPCTypes.MrBag));

                // Moves 0.75 per frame for 28 frames, so he slides about 21 units left of where he
                // was placed.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.MrBag, new Vector2(-1f, 0f), 0.75f, 28));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(30));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(30));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(0, NPCCodex.NPCTypes.MrBag));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal01"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Ivy's animation IDs in this branch are 0, 2, 110 and values from 200 to 250.
                // Father's all lie between 100 and 121. Here 205 starts a 120-frame pause before
                // dialogue 02.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(205, NPCCodex.NPCTypes.Main_Collector_MasterIvy));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal02"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Animation 200 leads the table-slam sound by 16 frames. The four later slams
                // after animation 201 use the same 16-frame lead.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(200, NPCCodex.NPCTypes.Main_Collector_MasterIvy));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(16));
                // PlaySound is called here with a single argument. Most sounds in this method pass
                // false as a second argument, and two pass true: the Bishop reveal and the
                // catalyst sequence.
                cutscene.AddEvent(new CutsceneEvents.PlaySound("VilyaSlamTable"));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal03"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(0, NPCCodex.NPCTypes.Main_Collector_MasterIvy));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(30));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal03b"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Father's dots emote uses offset (4, -30), one unit higher than the -29 used for
                // the players. A 130-frame wait then leads into dialogue 04.
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Dots, NPCCodex.NPCTypes.Father, new Vector2(4f, -30f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(130));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal04"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Main_Collector_MasterIvy, new Vector2(4f, -34f), 1f));
                // Animation 2 starts in the same frame as Ivy's exclamation. The 30-frame wait
                // that follows leads into Quintus's upset emote.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(2, NPCCodex.NPCTypes.Main_Collector_MasterIvy));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(30));
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Upset, NPCCodex.NPCTypes.Main_Collector_Quintus, new Vector2(4f, -34f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(130));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal05"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // In this room the camera only moves along y. Targets at local x 320 go to y 286,
                // 316, 306, 326, 300, 340, 246 and 306, starting from the instant placement at
                // (10320, 297). This lasts until the cut to the 30000 region.
                cutscene.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(10000f, 0f) + new Vector2(320f, 286f), 0.5f, false, false, false));
                // These emotes are free effects at fixed world points, not attached to an NPC.
                // Their last argument rises 100, 150, 200, which gives the three emotes different
                // values in that argument.
                cutscene.AddEvent(new CutsceneEvents.EffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Upset, new Vector2(10000f, 0f) + new Vector2(301f, 200f), 100f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));
                cutscene.AddEvent(new CutsceneEvents.EffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Angry, new Vector2(10000f, 0f) + new Vector2(340f, 199f), 150f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(70));
                cutscene.AddEvent(new CutsceneEvents.EffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Dots, new Vector2(10000f, 0f) + new Vector2(321f, 186f), 200f));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal06"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(10000f, 0f) + new Vector2(320f, 316f), 1f, false, false, false));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                // Ivy's animation 110 is followed 4 frames later by the laugh sound. Another 120
                // frames pass before dialogue 07.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(110, NPCCodex.NPCTypes.Main_Collector_MasterIvy));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                cutscene.AddEvent(new CutsceneEvents.PlaySound("HQMaster_EvilLaugh", false));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal07"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Animation 201 leads four table slams. Counted from this event, the slams land at
                // 16, 40, 64 and 88 frames (16 plus three gaps of 24). A 60-frame pause then comes
                // before dialogue 08.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(201, NPCCodex.NPCTypes.Main_Collector_MasterIvy));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(16));
                cutscene.AddEvent(new CutsceneEvents.PlaySound("VilyaSlamTable"));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(24));
                cutscene.AddEvent(new CutsceneEvents.PlaySound("VilyaSlamTable"));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(24));
                cutscene.AddEvent(new CutsceneEvents.PlaySound("VilyaSlamTable"));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(24));
                cutscene.AddEvent(new CutsceneEvents.PlaySound("VilyaSlamTable"));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal08"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Question, NPCCodex.NPCTypes.Main_Collector_MasterIvy, new Vector2(4f, -34f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(140));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal09"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(10000f, 0f) + new Vector2(320f, 306f), 1f, false, false, false));
                // Father's animation 100, StopSong(28) and the camera move to y 306 share a frame.
                // 24 frames later the time-warp sound plays, and step 0 is sent 4 frames after
                // that.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(100, NPCCodex.NPCTypes.Father));
                cutscene.AddEvent(new CutsceneEvents.StopSong(28));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(24));

                cutscene.AddEvent(new CutsceneEvents.PlaySound("TimeWarpEffect_NoBuildup", false));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                // BagmanInstructionEvent sends a numbered instruction to a scene-specific handler.
                // The first argument selects the handler and the second the step. The step numbers
                // in this branch must match that handler, and several skip lists below repeat
                // exact steps so that a skip leaves the same state.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 0));
                // This AnimationEvent overload takes the NPC first and the ID second. The guards
                // get 101 and 103 here, and their end states later carry 105 and 107 in the slot
                // after position.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Evergrind_Guard01, 101));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Evergrind_Guard02, 103));
                // These MoveEvent overloads take a final 0.93 factor, a different overload from
                // the ones with animation arguments. The guards are pushed apart sideways and
                // slightly up.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Evergrind_Guard01, new Vector2(-1f, -0.1f), 4f, 60, 0.93f));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Evergrind_Guard02, new Vector2(1f, -0.1f), 4f, 60, 0.93f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));
                cutscene.AddEvent(new CutsceneEvents.PlaySound("ZhamlaBattle_Slash", false));
                // All four players get animation 12 in the frame of the slash sound, before the
                // push queued next.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 12));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player02, 12));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player03, 12));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player04, 12));
                // All four players are pushed downward in the same frame as the slash sound, in
                // the same way.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(0f, 1f), 2f, 40, 0.93f));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player02, new Vector2(0f, 1f), 2f, 40, 0.93f));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player03, new Vector2(0f, 1f), 2f, 40, 0.93f));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player04, new Vector2(0f, 1f), 2f, 40, 0.93f));

                // The chat bubble is positioned in world space, region offset included, so it
                // stays put when the camera moves.
                cutscene.AddEvent(new CutsceneEvents.CreateChatBubble(new Watchers.ArbitraryChatBubble(new Vector2(10000f, 0f) + new Vector2(308f, 393f), "DadRevealScene_Bag_IvyWatchOut", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets")));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(30));
                // Father's 101 and Ivy's 210 start together. The throw sound plays 16 frames
                // later, and 20 more frames pass before Father's attack animation.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(101, NPCCodex.NPCTypes.Father));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(210, NPCCodex.NPCTypes.Main_Collector_MasterIvy));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(16));
                cutscene.AddEvent(new CutsceneEvents.PlaySound("ZhamlaBattle_ThrowRetrieve", false));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));

                // Father's attack begins with animation 102. After a 6-frame gap, the swing sound,
                // a dash down at speed 4 for 24 frames with a 0.93 factor, and the ghost trail all
                // start in one frame.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(102, NPCCodex.NPCTypes.Father));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(6));
                cutscene.AddEvent(new CutsceneEvents.PlaySound("1HSwing01", false));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Father, new Vector2(0f, 1f), 4f, 24, 0.93f));
                // Ghost images are added in the same frame as the dash, so the trail follows this
                // movement.
                cutscene.AddEvent(new CutsceneEvents.CreateGhostImages(NPCCodex.NPCTypes.Father, 2, 12));
                // This camera move is queued in the same frame as the dash, and moves the view
                // down to local y 326 after Father.
                cutscene.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(10000f, 0f) + new Vector2(320f, 326f), 1f, false, false, false));

                // Ivy's hit animation 211 and the hit sound come right after the dash is queued,
                // with no wait between them. The knockback starts 2 frames later.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(211, NPCCodex.NPCTypes.Main_Collector_MasterIvy));
                cutscene.AddEvent(new CutsceneEvents.PlaySound("Hit_Slash", false));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(2));
                // Two moves are queued on the same NPC in one frame: one with a 0.94 factor over
                // 60 frames, and a short 4-frame push at the same speed.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Main_Collector_MasterIvy, new Vector2(-1f, 0f), 3f, 60, 0.94f));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Main_Collector_MasterIvy, new Vector2(-1f, 0f), 3f, 4));
                cutscene.AddEvent(new CutsceneEvents.CreateGhostImages(NPCCodex.NPCTypes.Main_Collector_MasterIvy, 2, 12));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                // The stinger hit effect is offset (4, -15) on Ivy, well below the -34 used for
                // her emotes. It appears 4 frames after the knockback starts.
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._HitEffect_Stinger_Left, NPCCodex.NPCTypes.Main_Collector_MasterIvy, new Vector2(4f, -15f), 1f));
                // Crisis is queued in the same frame as the hit effect. MasterIvy was stopped
                // earlier with StopSong(28), so no song was playing from the time-warp until now.
                cutscene.AddEvent(new CutsceneEvents.QueueSong("Crisis"));

                // Waits of 30 and 26 add up to 56 frames before Quintus steps in.
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(30));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(26));
                // Quintus's sideways moves in this branch, traced: 20 left here (0.5 × 40), 20
                // left again, 20 right, 10 right (0.5 × 20), then 50 left (1 × 50). Later he is
                // placed at (10368, 293) and steps 20 left, which ends at x 10348, his end-state
                // x.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Main_Collector_Quintus, new Vector2(-1f, 0f), 0.5f, 7, 3, 40));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal10"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Ivy repeats animation 213 three times, 12 frames apart. Another 60 frames pass
                // before Father's animation 103, and 120 more before dialogue 12.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(213, NPCCodex.NPCTypes.Main_Collector_MasterIvy));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(12));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(213, NPCCodex.NPCTypes.Main_Collector_MasterIvy));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(12));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(213, NPCCodex.NPCTypes.Main_Collector_MasterIvy));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(103, NPCCodex.NPCTypes.Father));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal12"));

                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Main_Collector_Quintus, new Vector2(-1f, 0f), 0.5f, 7, 3, 40));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(80));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal13"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(12));
                // Father's animation 120 leads his chat bubble by 4 frames.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(120, NPCCodex.NPCTypes.Father));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));

                // This bubble passes 125 where the other bubbles pass -1. The 147-frame wait that
                // follows is longer than both 120 and 125, so the bubble has run its course before
                // the dialogue opens.
                cutscene.AddEvent(new CutsceneEvents.CreateChatBubble(new Watchers.ArbitraryChatBubble(new Vector2(10000f, 0f) + new Vector2(320f, 305f), "DadRevealScene_Dad_DontLie", true, 120, 125, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets")));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(147));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal13b"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(14));
                // Animation 121 follows the 120 given before the bubble. 48 frames pass before
                // dialogue 13c.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(121, NPCCodex.NPCTypes.Father));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(48));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal13c"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(10000f, 0f) + new Vector2(320f, 300f), 0.5f, false, false, false));

                // Father's animation 104 comes 20 frames before step 1. Step 0 was sent much
                // earlier, at the time-warp sound.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(104, NPCCodex.NPCTypes.Father));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 1));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                cutscene.AddEvent(new CutsceneEvents.PlaySound("HalloweenWarpSound", false));
                // The same step 2 is sent with 1, 2, then 3 as its parameter, 20 frames apart.
                // Step 2 with 3 is sent again further down.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 2, new float[] { 1f }));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 2, new float[] { 2f }));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 2, new float[] { 3f }));
                // Quintus steps back right in the same frame as step 2 with parameter 3. 80 frames
                // pass before step 3.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Main_Collector_Quintus, new Vector2(1f, 0f), 0.5f, 7, 3, 40));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(80));

                // Steps 3, 4 and 5 go out 20 frames apart and carry no parameter array.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 3));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 4));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 5));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                // The camera moves further down to local y 340, 20 frames before Mr Bag's
                // animation 120.
                cutscene.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(10000f, 0f) + new Vector2(320f, 340f), 0.5f, false, false, false));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                // Mr Bag's animation 120 comes first. The repeat of step 2 with parameter 3
                // follows 60 frames later, and animation 121 60 frames after that, 120 frames
                // after animation 120.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(120, NPCCodex.NPCTypes.MrBag));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));

                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 2, new float[] { 3f }));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(121, NPCCodex.NPCTypes.MrBag));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));
                // Mr Bag's emote is offset (0, -17), much lower than the offsets for other
                // characters here.
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Upset, NPCCodex.NPCTypes.MrBag, new Vector2(0f, -17f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal14"));

                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Step 6 and the stab sound share a frame. 12 frames later, Quintus steps 10 units
                // right (0.5 × 20) in the same frame as step 16 and his animation 105.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 6));
                cutscene.AddEvent(new CutsceneEvents.PlaySound("FlurryStab02"));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(12));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Main_Collector_Quintus, new Vector2(1f, 0f), 0.5f, 20));
                // Steps are not sent in numeric order. Here 16 follows 6, 14 comes before 11 later
                // on, 20 before 19, and 24 before 23. The handler receives them in timeline order,
                // so keep the sequence when changing numbers.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 16));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(105, NPCCodex.NPCTypes.Main_Collector_Quintus));
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Upset, NPCCodex.NPCTypes.Main_Collector_Quintus, new Vector2(4f, -34f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal15"));

                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Ivy's animation 220 starts with her chat bubble. 56 frames pass before step 7
                // and the ice sound.
                cutscene.AddEvent(new CutsceneEvents.CreateChatBubble(new Watchers.ArbitraryChatBubble(new Vector2(10000f, 0f) + new Vector2(253f, 286f), "DadRevealScene_Ivy_Enough", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets")));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(220, NPCCodex.NPCTypes.Main_Collector_MasterIvy));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(56));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 7));
                cutscene.AddEvent(new CutsceneEvents.PlaySound("IceSpikesGold"));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));

                // The handle lets the next event block until Father reaches (10447, 353). The
                // later AdvancedMoveEvents for him are not waited on, so fixed waits cover those
                // instead.
                CutsceneEvents.CutsceneEvent waitUntilQuintusMoveFinished = cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Father, new Vector2(447f, 353f) + new Vector2(10000f, 0f), 5f, true, false));
                cutscene.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(waitUntilQuintusMoveFinished));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(25));
                // Ivy's 225 and Quintus's 106 start together, 25 frames after Father arrives. 12
                // frames later, step 8 and two sounds fire in one frame.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(225, NPCCodex.NPCTypes.Main_Collector_MasterIvy));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(106, NPCCodex.NPCTypes.Main_Collector_Quintus));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(12));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 8));
                cutscene.AddEvent(new CutsceneEvents.PlaySound("Rock_break"));
                cutscene.AddEvent(new CutsceneEvents.PlaySound("Fridge_DestroyTable"));
                // This return move to (10330, 359) is not waited on. The fixed waits of 20 and 25
                // that follow give it 45 frames before the next step.
                cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Father, new Vector2(330f, 359f) + new Vector2(10000f, 0f), 5f, true, false));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(25));

                // Animation 226, then 20 frames until step 9. Mr Bag's 21-unit hop down (0.75 ×
                // 28) is paired with the Pumpkin_Jump sound, as each of his four hops in this
                // branch is.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(226, NPCCodex.NPCTypes.Main_Collector_MasterIvy));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 9));
                cutscene.AddEvent(new CutsceneEvents.PlaySound("Pumpkin_Jump", false));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.MrBag, new Vector2(0f, 1f), 0.75f, 4, 0, 28));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));

                // Father heads to (10321, 202) while the camera pans up to local y 246 in the same
                // frame. 25 frames of waits follow, again without waiting on the move.
                cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Father, new Vector2(321f, 202f) + new Vector2(10000f, 0f), 5f, true, false));
                cutscene.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(10000f, 0f) + new Vector2(320f, 246f), 1f, false, false, false));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(5));

                // Ivy's animation 227 starts a dash right at speed 3 for 20 frames with a 0.95
                // factor, with a ghost trail. 60 frames later come animation 228 and step 10.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(227, NPCCodex.NPCTypes.Main_Collector_MasterIvy));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Main_Collector_MasterIvy, new Vector2(1f, 0f), 3f, 20, 0.95f));
                cutscene.AddEvent(new CutsceneEvents.CreateGhostImages(NPCCodex.NPCTypes.Main_Collector_MasterIvy, 2, 12));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(228, NPCCodex.NPCTypes.Main_Collector_MasterIvy));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 10));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(12));
                // The burst opens here. From this step 14 to step 15 below, the waits total 339
                // frames: 21 before the first loop (5 + 5 + 5 + 3 + 3), 264 across the five loops,
                // and 54 in the tail (8 + 16 + 22 + 8).
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 14));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 11));
                // Camera shake values rise and then fall across the burst: 20, 20, 20 and 30
                // before the loops, then 30, 40, 40, 30 and 20 in the five loops, and 10 in the
                // tail.
                cutscene.AddEvent(new CutsceneEvents.SetCameraShakeEvent(20));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(5));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 11));
                cutscene.AddEvent(new CutsceneEvents.SetCameraShakeEvent(20));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(5));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 11));
                cutscene.AddEvent(new CutsceneEvents.SetCameraShakeEvent(20));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(5));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 11));
                cutscene.AddEvent(new CutsceneEvents.SetCameraShakeEvent(30));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(3));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 11));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(3));

                // Shake-and-instruction burst. Each pass waits 3+3+3 = 9 frames, so this loop
                // lasts 6 × 9 = 54 frames. Later loops: 6 × 9 = 54, then 10 × 6 = 60, then 4 × 9 =
                // 36, then 4 × 15 = 60.
                for (int i = 0; i < 6; i++)
                {
                    cutscene.AddEvent(new CutsceneEvents.SetCameraShakeEvent(30));
                    cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 11));
                    cutscene.AddEvent(new CutsceneEvents.WaitEvent(3));
                    cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 12));
                    cutscene.AddEvent(new CutsceneEvents.WaitEvent(3));
                    cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 11));
                    cutscene.AddEvent(new CutsceneEvents.WaitEvent(3));
                }

                // In this loop every call in a pass is step 12, where the first loop alternates
                // 11, 12, 11 with a shake of 30 instead of 40.
                for (int i = 0; i < 6; i++)
                {
                    cutscene.AddEvent(new CutsceneEvents.SetCameraShakeEvent(40));
                    cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 12));
                    cutscene.AddEvent(new CutsceneEvents.WaitEvent(3));
                    cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 12));
                    cutscene.AddEvent(new CutsceneEvents.WaitEvent(3));
                    cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 12));
                    cutscene.AddEvent(new CutsceneEvents.WaitEvent(3));
                }

                // Here the shake is set at the top of each pass, with 2-frame waits. This is the
                // densest part of the burst.
                for (int i = 0; i < 10; i++)
                {
                    cutscene.AddEvent(new CutsceneEvents.SetCameraShakeEvent(40));
                    cutscene.AddEvent(new CutsceneEvents.WaitEvent(2));
                    cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 12));
                    cutscene.AddEvent(new CutsceneEvents.WaitEvent(2));
                    cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 11));
                    cutscene.AddEvent(new CutsceneEvents.WaitEvent(2));
                    cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 12));
                }

                // This loop repeats the first loop's pattern of steps, waits and shake strength,
                // with 4 passes instead of 6.
                for (int i = 0; i < 4; i++)
                {
                    cutscene.AddEvent(new CutsceneEvents.SetCameraShakeEvent(30));
                    cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 11));
                    cutscene.AddEvent(new CutsceneEvents.WaitEvent(3));
                    cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 12));
                    cutscene.AddEvent(new CutsceneEvents.WaitEvent(3));
                    cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 11));
                    cutscene.AddEvent(new CutsceneEvents.WaitEvent(3));
                }

                for (int i = 0; i < 4; i++)
                {
                    cutscene.AddEvent(new CutsceneEvents.SetCameraShakeEvent(20));
                    cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 11));
                    cutscene.AddEvent(new CutsceneEvents.WaitEvent(6));
                    cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 11));
                    cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                    cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 11));
                    cutscene.AddEvent(new CutsceneEvents.WaitEvent(5));
                }

                // The tail slows down. Waits of 8, 16, 22 and 8 separate the last three step 11
                // calls and step 15, and 60 frames follow before step 13.
                cutscene.AddEvent(new CutsceneEvents.SetCameraShakeEvent(10));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 11));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(16));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 11));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(22));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 11));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 15));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));

                // Two instruction calls run in the same frame with parameters 0 and 1, and later
                // two more with 2 and 3.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 13, new float[] { 0f }));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 13, new float[] { 1f }));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(30));
                // Waits of 30 and 60 put 90 frames between the two step 13 pairs. The second pair
                // is followed by 60 more frames before dialogue 16.
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 13, new float[] { 2f }));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 13, new float[] { 3f }));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal16"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // The song stop, step 17 and the indefinite hold below are queued without a wait
                // between them. This hold is the first of three in this branch.
                cutscene.AddEvent(new CutsceneEvents.StopSong(120));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 17));

                // The timeline holds here until the wait is ended from outside this builder. The
                // camera move after it only starts once the wait has ended.
                cutscene.AddEvent(new CutsceneEvents.WaitIndefinitelyEvent());
                cutscene.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(10000f, 0f) + new Vector2(320f, 306f), 0.5f, false, false, false));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));
                // Ivy's animations 240 and 245 are 70 frames apart, with 80 more frames before
                // dialogue 17.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(240, NPCCodex.NPCTypes.Main_Collector_MasterIvy));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(70));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(245, NPCCodex.NPCTypes.Main_Collector_MasterIvy));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(80));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal17"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));
                // Quintus, Player01 and Mr Bag all move in this block: Quintus 50 units left,
                // Player01 50 units up at speed 1, and Mr Bag 21 units up. 120 frames then pass
                // before dialogue 18.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Main_Collector_Quintus, new Vector2(-1f, 0f), 1f, 7, 3, 50));

                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(0f, -1f), 1f, 4, 0, 50));
                cutscene.AddEvent(new CutsceneEvents.PlaySound("Pumpkin_Jump", false));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.MrBag, new Vector2(0f, -1f), 0.75f, 4, 0, 28));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal18"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // The rumble sound leads three shakes of 40, placed 10 frames apart. 60 more
                // frames pass before Omen is queued.
                cutscene.AddEvent(new CutsceneEvents.PlaySound("InsideHQRumbleSecond"));

                cutscene.AddEvent(new CutsceneEvents.SetCameraShakeEvent(40));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(10));
                cutscene.AddEvent(new CutsceneEvents.SetCameraShakeEvent(40));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(10));
                cutscene.AddEvent(new CutsceneEvents.SetCameraShakeEvent(40));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                cutscene.AddEvent(new CutsceneEvents.QueueSong("Omen"));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal19"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Step 18, then waits of 60 and 20, 80 frames in all, before steps 20 and 19 go
                // out together.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 18));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));

                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 20));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 19));
                // 30000 is a different world offset from the 10000 used in the rest of this scene.
                // A speed of 10000 again makes the cut instant.
                cutscene.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(30000f, 0f) + new Vector2(320f, 223f), 10000f, false, false, false));
                // Step 21 is sent in the same frame as the instant cut to the 30000 region.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 21));
                // The two indefinite waits split the sequence, so steps 22 and 24 each start only
                // after the previous hold has been released.
                cutscene.AddEvent(new CutsceneEvents.WaitIndefinitelyEvent());
                // After the first hold here ends, 120 frames pass before step 22, and the next
                // hold follows at once.
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 22));
                cutscene.AddEvent(new CutsceneEvents.WaitIndefinitelyEvent());
                // Waits of 120 and 80 after this hold put 200 frames before step 24 and the last
                // queued song.
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(80));

                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 24));
                cutscene.AddEvent(new CutsceneEvents.QueueSong("HQ_LastDefense"));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(30));
                // Step 23 comes 30 frames after step 24, in the same frame as the instant cut back
                // to the 10000 region.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 23));
                // The camera is returned to the 10000 region at speed 100000, an instant cut.
                // Quintus is also placed directly in the same block.
                cutscene.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(10000f, 0f) + new Vector2(320f, 326f), 100000f, false, false, false));
                cutscene.AddEvent(new CutsceneEvents.SetPositionEvent(NPCCodex.NPCTypes.Main_Collector_Quintus, new Vector2(368f, 293f) + new Vector2(10000f, 0f)));
                // Step 19 is sent a second time here, so it goes out once at each camera cut
                // between regions.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 19));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal20"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal21"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(250, NPCCodex.NPCTypes.Main_Collector_MasterIvy));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));

                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Main_Collector_Quintus, new Vector2(-1f, 0f), 0.5f, 7, 3, 40));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal22"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                cutscene.AddEvent(new CutsceneEvents.PlaySound("Pumpkin_Jump", false));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.MrBag, new Vector2(0f, -1f), 0.75f, 4, 0, 28));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal23"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(24));
                cutscene.AddEvent(new CutsceneEvents.PlaySound("Pumpkin_Jump", false));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.MrBag, new Vector2(0f, -1f), 0.75f, 4, 0, 28));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal24"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // This call uses the NPC-first overload with 2, while the AnimationEvent calls
                // around it for Mr Bag use the ID-first form.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.MrBag, 2));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_DadReveal25"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Animation 23 and the disappear sound share a frame. 36 frames pass before the
                // camera is sent back toward the local player.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(23, NPCCodex.NPCTypes.MrBag));
                cutscene.AddEvent(new CutsceneEvents.PlaySound("Bag_Disappear", false));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(36));

                // The camera return handle is created before Mr Bag's exit move. The camera pan
                // and his 28-frame exit therefore run at once. The final wait keeps the scene open
                // until the pan is finished.
                CutsceneEvents.CutsceneEvent skipCameraBackToPlayer = cutscene.AddEvent(new CutsceneEvents.MoveCameraEvent(CutsceneEvents.MoveCameraEvent.GetPosition.LocalPlayer, 1f, false, false));
                // The exit walk goes along (0.7, 0.6) at speed 1 for 28 frames. The 28-frame wait
                // after it matches, so the reposition below comes as the walk ends.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.MrBag, new Vector2(0.7f, 0.6f), 1f, 28));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(28));
                // Mr Bag is parked at Vector2.Zero after his exit walk, out of view, until
                // lenDestroyAtEnd removes him.
                cutscene.AddEvent(new CutsceneEvents.SetPositionEvent(NPCCodex.NPCTypes.MrBag, Vector2.Zero));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));

                cutscene.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(skipCameraBackToPlayer));

                // On skip, step 26 is sent. The release events send step 25 in every case, so a
                // skip sends both.
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(1, 26));
                // The camera release is again listed in both the skip list and the release events,
                // as in the Marino scene.
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.ReleaseCameraViewPortEvent());

                cutscene.AddReleaseEvent(new CutsceneEvents.BagmanInstructionEvent(1, 25));
                // The tower flag and the new quest are granted as release events. They happen
                // whether the scene is watched or skipped.
                cutscene.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._MainStory_EndGame_TowerAppeared, true));
                cutscene.AddReleaseEvent(new CutsceneEvents.ReleaseCameraViewPortEvent());
                // The new quest is given with 0 as its second argument, the same value the Remedy
                // quest-giving scene passes.
                cutscene.AddReleaseEvent(new CutsceneEvents.GetQuestAndEnterPopup(Quests.QuestCodex.QuestID._MainQuest_EndGame_AscentIntoMadness, 0));

                // Start states here are written as absolute coordinates in the 10000 region, not
                // as offset plus local point. Only the four players get start states. The other
                // actors begin wherever they already stand, and Mr Bag appears only when
                // SetPositionEvent places him.
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(10330f, 440f), 4, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision, 1));
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(10360f, 448f), 4, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision, 1));
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(10269f, 443f), 4, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision, 1));
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(10340f, 454f), 4, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision, 1));

                // Each player ends facing 0 at its starting x. Player01 ends 83 units above where
                // it started (440 to 357), Player02 and Player03 33 units, and Player04 13 units.
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(10330f, 357f), 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(10360f, 415f), 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(10269f, 410f), 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(10340f, 441f), 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                // Father and Mr Bag get no end state in this branch. Mr Bag is instead removed
                // through lenDestroyAtEnd.
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Main_Collector_Quintus, new Cutscene.EntityState(new Vector2(10348f, 293f), 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                // The end state for Ivy carries 250 in the slot where other entries pass a facing
                // of 0 to 3. The same 250 is the last animation given to Ivy in the timeline.
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Main_Collector_MasterIvy, new Cutscene.EntityState(new Vector2(10296f, 294f), 250, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                // The guards' end states carry 105 and 107 in the slot after position, 4 above the
                // 101 and 103 they were given in the timeline. Both guards end at y 252.
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Evergrind_Guard01, new Cutscene.EntityState(new Vector2(10230f, 252f), 105, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Evergrind_Guard02, new Cutscene.EntityState(new Vector2(10407f, 252f), 107, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
            }
            else if (enID == CutsceneLibrary.CutsceneID._MainStory_EndGame_BishopBattleStart)
            {
                // Zero offset. It is kept so every position below can be moved as one group by
                // changing this vector.
                Vector2 offsetForLowerQuarter = new Vector2(0f, 0f);

                // This branch sets neither iEndFrame nor bUnskippable, so both keep the Cutscene
                // constructor's values. Its timeline ends by waiting on the boss name flash.
                cutscene.bRemoveAllMonsters = false;
                cutscene.bFadeOnSetup = false;

                // All four cloud points are the same, so every player's cloud appears at one spot.
                cutscene.lv2CloudPositions[0] = new Vector2(313f, 800f);
                cutscene.lv2CloudPositions[1] = new Vector2(313f, 800f);
                cutscene.lv2CloudPositions[2] = new Vector2(313f, 800f);
                cutscene.lv2CloudPositions[3] = new Vector2(313f, 800f);

                // 90 frames pass before the first of the four step 8 calls.
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(90));
                // Step 8 is sent with parameters 0 to 3, 4 frames apart. The skip list repeats the
                // same four calls, plus steps 6 and 7, so a skip leaves the same state.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 8, new float[] { 0f }));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 8, new float[] { 1f }));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 8, new float[] { 2f }));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 8, new float[] { 3f }));

                // The last step 8 call lands 102 frames in (90 + 4 + 4 + 4). 40 more frames pass
                // before Player01's question emote.
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Question, NPCCodex.NPCTypes.Player01, new Vector2(4f, -29f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));

                // Brief direction changes with staggered waits of 10, 4, 8 and 40 frames, repeated
                // three times in a different order each time.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 1));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(10));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player02, 3));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player03, 2));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player04, 0));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 3));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(10));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player02, 1));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player04, 3));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player03, 1));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 2));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player02, 0));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player03, 3));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player04, 1));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));
                // The three rounds of turning above take 176 frames: 62, 62, then 52 in the last
                // round, where Player01 and Player02 turn in the same frame. Step 6 goes out after
                // that.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 6));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(12));

                // Each player turns to 0 and gets an emote, 4 frames apart, from Player01 to
                // Player04. The 120-frame wait after Player04 leads into the dialogue.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 0));
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player01, new Vector2(4f, -29f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player02, 0));
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Upset, NPCCodex.NPCTypes.Player02, new Vector2(4f, -29f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player03, 0));
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player03, new Vector2(4f, -29f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player04, 0));
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Question, NPCCodex.NPCTypes.Player04, new Vector2(4f, -29f), 1f));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Bishop_BattleIntro02b"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Step 7 is sent with 0, then 12 frames later with 1, and 48 frames pass before
                // the boss name flash.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 7, new float[] { 0f }));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(12));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 7, new float[] { 1f }));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(48));

                // The boss name flash is waited on before release. The release then chains
                // straight into the portrait scene.
                CutsceneEvents.CutsceneEvent showBossName = cutscene.AddEvent(new CutsceneEvents.StartBossNameFlash(EnemyCodex.EnemyTypes.Boss_Bishop, false));
                cutscene.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(showBossName));

                // Skip thingamajig
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 6));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 7, new float[] { 0f }));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 7, new float[] { 1f }));
                // The skip list runs step 6, then both step 7 calls, then the four step 8 calls.
                // In the timeline the order is step 8 first, then 6, then 7.
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 8, new float[] { 0f }));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 8, new float[] { 1f }));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 8, new float[] { 2f }));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 8, new float[] { 3f }));

                // Chains into the portrait scene on release, whether the scene was played or
                // skipped.
                cutscene.AddReleaseEvent(new CutsceneEvents.EnterAnotherCutscene(CutsceneLibrary.CutsceneID._MainStory_EndGame_BishopBattleStart_BossPortrait));

                // Collision stays on at start here. Players stand in place and are not walked
                // through obstacles.
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(1319f, 800f) + offsetForLowerQuarter, 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                // offsetForLowerQuarter is zero, so these starts are exactly the written points.
                // All four players stand at y 800 and face 0.
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(1286f, 800f) + offsetForLowerQuarter, 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(1365f, 800f) + offsetForLowerQuarter, 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(1308f, 800f) + offsetForLowerQuarter, 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
            }
            else if (enID == CutsceneLibrary.CutsceneID._MainStory_EndGame_BishopBattleStart_BossPortrait)
            {
                cutscene.bFadeOnSetup = false;
                cutscene.bUnskippable = true;
                cutscene.bRemoveAllMonsters = false;

                // The portrait scene lasts only 42 frames and cannot be skipped. Its events use
                // explicit frame numbers (2, 10, 20) instead of running one after another.
                cutscene.iEndFrame = 42;

                // Bosspic shit
                CutsceneEvents.CutsceneEvent showBossName = new CutsceneEvents.StartBossNameFlash(EnemyCodex.EnemyTypes.GreenSlime, true);
                // sPlayMusicOnEnd names the same song started at frame 2, so the battle music
                // carries on after the portrait ends.
                cutscene.sPlayMusicOnEnd = "BishopBattle";

                // The name flash object is built before it is added, so the same reference can be
                // queued at frame 10 and then named by the wait at frame 20.
                cutscene.AddEvent(2, new CutsceneEvents.PlaySong("BishopBattle", false));
                cutscene.AddEvent(10, showBossName);
                // Unlike the Remedi and barn portraits, this one adds no camera shake, no
                // EndCutscene at iEndFrame and no lxEventsAtEnd step. Its follow-up step goes in
                // the release events instead.
                cutscene.AddEvent(20, new CutsceneEvents.WaitUntilEventsFinished(showBossName));
                // Step 5 is sent only on release, after the portrait has finished.
                cutscene.AddReleaseEvent(new CutsceneEvents.BagmanInstructionEvent(0, 5));
            }
            else if (enID == CutsceneLibrary.CutsceneID._MainStory_EndGame_BishopBattleVictory)
            {
                cutscene.bFadeOnSetup = false;
                cutscene.iEndFrame = 30000;
                cutscene.bRemoveAllMonsters = false;

                cutscene.lv2CloudPositions[0] = new Vector2(234f, 177f);
                cutscene.lv2CloudPositions[1] = new Vector2(251f, 215f);
                cutscene.lv2CloudPositions[2] = new Vector2(389f, 167f);
                cutscene.lv2CloudPositions[3] = new Vector2(382f, 218f);

                // Counts catalysts held before this scene. This scene's own flag is only set by a
                // release event, so a count of 0 means this is the first catalyst. The count
                // selects which comment line Mr Bag gives.
                int numCatalystsPreviouslyObtained = 0;
                // Each of the three other catalyst flags adds one, so the count can run from 0 to
                // 3.
                if (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_EndGame_CatalystOfAwakening))
                {
                    numCatalystsPreviouslyObtained++;
                }
                if (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_EndGame_CatalystOfEnergy))
                {
                    numCatalystsPreviouslyObtained++;
                }
                if (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_EndGame_CatalystOfGrowth))
                {
                    numCatalystsPreviouslyObtained++;
                }

                // The skip grant is added only when the local player has none of the item, so
                // skipping cannot give a second copy.
                if (CAS.LocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_CatalystOfPower) == 0)
                {
                    cutscene.lenItemGrantOnSkip.Add(ItemCodex.ItemTypes._KeyItem_CatalystOfPower);
                }

                // Move stuff to positions
                Vector2 offsetForLowerQuarter = new Vector2(0f, 0f);
                // Free slots for players other than Player01, who has a fixed slot. Each slot can
                // be claimed only once.
                List<Vector2> availablePositions = new List<Vector2>() { new Vector2(303f, 216f), new Vector2(351f, 215f), new Vector2(337f, 245f) };

                // Target positions are keyed by NPC type. Player01 always gets (328, 201), and the
                // other players are added by the nearest-slot loop below.
                Dictionary<NPCCodex.NPCTypes, Vector2> playerAndTargetPosition = new Dictionary<NPCCodex.NPCTypes, Vector2>();
                playerAndTargetPosition.Add(NPCCodex.NPCTypes.Player01, new Vector2(328f, 201f));

                // Get other players
                foreach (PlayerView other in Program.game.dixPlayers.Values)
                {
                    // Player number 0 is skipped because Player01's target is already set above.
                    if (other.xEntity.byPlayerNumberOnServer != 0)
                    {
                        // The starting distance of 100000 only has to be larger than any real
                        // distance on the map, so the first slot checked always wins the first
                        // comparison.
                        float dist = 100000f;
                        // indexToRemove starts at -1 and changes only when a slot is found. The
                        // list must still hold a slot for every player other than number 0; with
                        // more than three such players, RemoveAt(-1) throws.
                        int indexToRemove = -1;
                        Vector2 realPos = Vector2.Zero;
                        for (int i = 0; i < availablePositions.Count; i++)
                        {
                            // Distance is measured from each free slot to the player's current
                            // position. For a player at (340, 220), the three slots are about
                            // 37.2, 12.1 and 25.2 away, so (351, 215) is chosen. The strict <
                            // keeps the earlier slot on a tie.
                            float newDist = Vector2.Distance(availablePositions[i] + offsetForLowerQuarter, other.xEntity.xTransform.v2Pos);
                            if (newDist < dist)
                            {
                                realPos = offsetForLowerQuarter + availablePositions[i];
                                indexToRemove = i;
                                dist = newDist;
                            }
                        }
                        // Removing the chosen slot stops a later player from claiming it. Players
                        // met earlier in dixPlayers therefore get first pick.
                        availablePositions.RemoveAt(indexToRemove);
                        // The NPC type is worked out as Player01 plus the server player number.
                        // Player number 2, for example, maps to the enum value two past Player01.
                        playerAndTargetPosition.Add((NPCCodex.NPCTypes)((ushort)NPCCodex.NPCTypes.Player01 + other.xEntity.byPlayerNumberOnServer), realPos);
                    }
                }

                // Makes sure all four Player01 to Player04 keys exist, using Vector2.Zero for
                // absent players. This means the move events and end states below always cover
                // four players.
                for (int i = 0; i < 4; i++)
                {
                    if (!playerAndTargetPosition.ContainsKey((NPCCodex.NPCTypes)((ushort)NPCCodex.NPCTypes.Player01 + i)))
                    {
                        playerAndTargetPosition[(NPCCodex.NPCTypes)((ushort)NPCCodex.NPCTypes.Player01 + i)] = Vector2.Zero;
                    }
                }

                // Handles for all four walks, absent players included, are collected here so that
                // one wait can cover them.
                List<CutsceneEvents.CutsceneEvent> waitUntilAllMovesFinished = new List<CutsceneEvents.CutsceneEvent>();
                foreach (KeyValuePair<NPCCodex.NPCTypes, Vector2> kvp in playerAndTargetPosition)
                {
                    // Every player faces direction 0 on arrival.
                    ushort faceDirection = 0;
                    // Each move is kept so the wait below can block until every player, including
                    // those sent to Zero, has arrived.
                    waitUntilAllMovesFinished.Add(cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(kvp.Key, kvp.Value, 0.5f, 4, faceDirection, true, true)));
                }

                // The 30-frame wait always runs first. The all-moves wait then adds time only
                // while any of the four walks is still going.
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(30));
                cutscene.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(waitUntilAllMovesFinished.ToArray()));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Bishop_BattleEnd01"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // 31 + 100 is written as a sum and comes to animation 131.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Halloween_Bishop, 31 + 100));
                // The Bishop's animation 131 and the reveal sound share a frame. 40 frames later,
                // Player01's exclamation and step 15 go out together.
                cutscene.AddEvent(new CutsceneEvents.PlaySound("BishopDefeated_RevealCatalyst", true));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));

                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player01, new Vector2(4f, -29f), 1f));

                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 15));

                // After step 15: 76 frames to animation 133, 32 to step 10, then 8 to Player02's
                // question emote.
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(76));

                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Halloween_Bishop, 133));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(32));

                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 10));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Question, NPCCodex.NPCTypes.Player02, new Vector2(4f, -29f), 1f));

                // With more than one player, the scene gets 50 extra frames here.
                if (CAS.NumberOfPlayers > 1)
                {
                    cutscene.AddEvent(new CutsceneEvents.WaitEvent(50));
                }

                // 90 frames pass here, 140 with more than one player, before the Bishop is moved
                // off the map and Player01 walks up.
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(90));
                // Sends the Bishop to (-1000, 0), off the map. The end state keeps him off-map
                // with the x of -1000.
                cutscene.AddEvent(new CutsceneEvents.SetPositionEvent(NPCCodex.NPCTypes.Halloween_Bishop, new Vector2(-1000f, 0f)));

                // Player01 walks to (327, 154), the same point its end state is overwritten to
                // below. The script holds until it arrives.
                CutsceneEvents.CutsceneEvent waitUntilPlayer1Done = cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(327f, 154f), 0.5f, 4, 0, true, true));
                cutscene.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(waitUntilPlayer1Done));

                // Animation 81 plus an item-get with 81 starts the hold-up pose, and animation 82
                // later ends it. The same 81/82 pair brackets every item pose in this method.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player01));
                cutscene.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes.INVISIBLE, NPCCodex.NPCTypes.Player01, 0, 81)); // Item invisible so that sparkles appear.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 12));
                // The catalyst is given only if the local inventory does not hold it already. This
                // matches the check on the skip grant.
                if (!CAS.LocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._KeyItem_CatalystOfPower))
                {
                    cutscene.AddEvent(new CutsceneEvents.GiveItemEvent(ItemCodex.ItemTypes._KeyItem_CatalystOfPower));
                }

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));

                if (numCatalystsPreviouslyObtained == 0)
                {
                    // This DialogueEvent overload takes a set name, GhostShip, and a key. Most
                    // dialogue here passes a single key.
                    cutscene.AddEvent(new CutsceneEvents.DialogueEvent("GhostShip", "Bag_FirstCatalystComment"));
                }
                else if (numCatalystsPreviouslyObtained == 1)
                {
                    cutscene.AddEvent(new CutsceneEvents.DialogueEvent("GhostShip", "Bag_SecondCatalystComment"));
                }
                else if (numCatalystsPreviouslyObtained >= 2)
                {
                    // Any count of 2 or more picks the third comment, so each possible count from
                    // 0 to 3 gets a line.
                    cutscene.AddEvent(new CutsceneEvents.DialogueEvent("GhostShip", "Bag_ThirdCatalystComment"));
                }

                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player01));
                // Step 13 goes out with animation 82 as the pose ends. The timeline ends 40 frames
                // later.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 13));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));

                // Step 14 on skip and step 11 on release. The Awakening scene below uses the same
                // pair.
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 14));

                cutscene.AddReleaseEvent(new CutsceneEvents.BagmanInstructionEvent(0, 11));
                // Both flags are set on release, whether the scene is watched or skipped. The
                // catalyst count above reads only the other three catalyst flags, at build time.
                cutscene.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._MainStory_EndGame_BishopDefeated, true));
                cutscene.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._MainStory_EndGame_CatalystOfPower, true));

                // End states for all four players come from the same map as the walks. A skip
                // therefore places each player on their assigned slot.
                foreach (KeyValuePair<NPCCodex.NPCTypes, Vector2> kvp in playerAndTargetPosition)
                {
                    // End states follow the same map as the walks, including Vector2.Zero for
                    // absent players. Player01's entry is replaced just below.
                    cutscene.denxEndState.Add(kvp.Key, new Cutscene.EntityState(kvp.Value, 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                }
                // Overwrite player 1 to be closer to the catalyst
                cutscene.denxEndState[NPCCodex.NPCTypes.Player01] = new Cutscene.EntityState(new Vector2(327f, 154f), 2);

                // The end state keeps x at -1000 but uses y 876, where the timeline placed him at
                // y 0, and facing 3.
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Halloween_Bishop, new Cutscene.EntityState(new Vector2(-1000f, 876f), 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
            }
            else if (enID == CutsceneLibrary.CutsceneID._MainStory_EndGame_GetCardCatalyst_Awakening)
            {
                cutscene.bFadeOnSetup = false;
                cutscene.iEndFrame = 30000;
                cutscene.bRemoveAllMonsters = false;

                cutscene.lv2CloudPositions[0] = new Vector2(250f, 256f);
                cutscene.lv2CloudPositions[1] = new Vector2(216f, 291f);
                cutscene.lv2CloudPositions[2] = new Vector2(391f, 277f);
                cutscene.lv2CloudPositions[3] = new Vector2(430f, 306f);

                // Same count as in the Bishop scene. It is read before this scene's own flag is
                // set on release.
                int numCatalystsPreviouslyObtained = 0;
                // This count checks Power, Energy and Growth and leaves out Awakening itself. It
                // is the same rule as in the Bishop scene with the roles swapped.
                if (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_EndGame_CatalystOfPower))
                {
                    numCatalystsPreviouslyObtained++;
                }
                if (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_EndGame_CatalystOfEnergy))
                {
                    numCatalystsPreviouslyObtained++;
                }
                if (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_EndGame_CatalystOfGrowth))
                {
                    numCatalystsPreviouslyObtained++;
                }

                // Same guard as for the Catalyst of Power: the item is only granted on skip when
                // the local inventory holds none of it.
                if (CAS.LocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_CatalystOfAwakening) == 0)
                {
                    cutscene.lenItemGrantOnSkip.Add(ItemCodex.ItemTypes._KeyItem_CatalystOfAwakening);
                }

                // Move stuff to positions
                Vector2 offsetForLowerQuarter = new Vector2(0f, 0f);
                // Three free slots for non-host players, handed out nearest-first below.
                List<Vector2> availablePositions = new List<Vector2>() { new Vector2(288f, 273f), new Vector2(354f, 273f), new Vector2(320f, 294f) };

                Dictionary<NPCCodex.NPCTypes, Vector2> playerAndTargetPosition = new Dictionary<NPCCodex.NPCTypes, Vector2>();
                // Player01 always targets (320, 250), the point straight below its later walk-out
                // target (320, 174).
                playerAndTargetPosition.Add(NPCCodex.NPCTypes.Player01, new Vector2(320f, 250f));

                // Get other players
                foreach (PlayerView other in Program.game.dixPlayers.Values)
                {
                    // This is the same nearest-slot loop as in the Bishop scene. Player number 0
                    // keeps its fixed slot, and every other player claims the nearest of the three
                    // free slots in turn. More than three such players would leave RemoveAt with
                    // no slot.
                    if (other.xEntity.byPlayerNumberOnServer != 0)
                    {
                        float dist = 100000f;
                        int indexToRemove = -1;
                        Vector2 realPos = Vector2.Zero;
                        for (int i = 0; i < availablePositions.Count; i++)
                        {
                            float newDist = Vector2.Distance(availablePositions[i] + offsetForLowerQuarter, other.xEntity.xTransform.v2Pos);
                            if (newDist < dist)
                            {
                                realPos = offsetForLowerQuarter + availablePositions[i];
                                indexToRemove = i;
                                dist = newDist;
                            }
                        }
                        availablePositions.RemoveAt(indexToRemove);
                        playerAndTargetPosition.Add((NPCCodex.NPCTypes)((ushort)NPCCodex.NPCTypes.Player01 + other.xEntity.byPlayerNumberOnServer), realPos);
                    }
                }

                for (int i = 0; i < 4; i++)
                {
                    if (!playerAndTargetPosition.ContainsKey((NPCCodex.NPCTypes)((ushort)NPCCodex.NPCTypes.Player01 + i)))
                    {
                        playerAndTargetPosition[(NPCCodex.NPCTypes)((ushort)NPCCodex.NPCTypes.Player01 + i)] = Vector2.Zero;
                    }
                }

                List<CutsceneEvents.CutsceneEvent> waitUntilAllMovesFinished = new List<CutsceneEvents.CutsceneEvent>();
                foreach (KeyValuePair<NPCCodex.NPCTypes, Vector2> kvp in playerAndTargetPosition)
                {
                    ushort faceDirection = 0;
                    // Every walk faces 0 on arrival and is kept for the wait below, as in the
                    // Bishop scene.
                    waitUntilAllMovesFinished.Add(cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(kvp.Key, kvp.Value, 0.5f, 4, faceDirection, true, true)));
                }

                // The camera pans to (319, 109) while the players are still walking.
                cutscene.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(319f, 109f), 1f, false, false, false));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(30));
                cutscene.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(waitUntilAllMovesFinished.ToArray()));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));

                // Step 1 goes out 20 frames after all players have arrived and 20 frames before
                // the catalyst sound.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 1));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));

                cutscene.AddEvent(new CutsceneEvents.PlaySound("CardCatalyst_CatalystSequence", true));

                // Holds the timeline while the catalyst sequence runs. The walk-out below only
                // starts once the hold ends.
                cutscene.AddEvent(new CutsceneEvents.WaitIndefinitelyEvent());

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));


                // Player01 walks 76 units up, from (320, 250) to (320, 174). That point is also
                // its overwritten end state.
                CutsceneEvents.CutsceneEvent waitUntilPlayerWalkOut = cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(320f, 174f), 0.5f, 4, 0, true, true));
                cutscene.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(waitUntilPlayerWalkOut));

                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player01));
                cutscene.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes.INVISIBLE, NPCCodex.NPCTypes.Player01, 0, 81)); // Item invisible so that sparkles appear.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 12));
                // The give event is queued only when the key item is absent while this builder
                // runs. The skip grant above makes the same test through GetAmount.
                if (!CAS.LocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._KeyItem_CatalystOfAwakening))
                {
                    cutscene.AddEvent(new CutsceneEvents.GiveItemEvent(ItemCodex.ItemTypes._KeyItem_CatalystOfAwakening));
                }

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));

                if (numCatalystsPreviouslyObtained == 0)
                {
                    cutscene.AddEvent(new CutsceneEvents.DialogueEvent("GhostShip", "Bag_FirstCatalystComment"));
                }
                else if (numCatalystsPreviouslyObtained == 1)
                {
                    cutscene.AddEvent(new CutsceneEvents.DialogueEvent("GhostShip", "Bag_SecondCatalystComment"));
                }
                else if (numCatalystsPreviouslyObtained == 2)
                {
                    cutscene.AddEvent(new CutsceneEvents.DialogueEvent("GhostShip", "Bag_ThirdCatalystComment"));
                }

                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player01));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 13));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));

                // Step 15 comes last here, after the pose ends. The Bishop scene sends it early,
                // at the reveal.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 15));

                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 14));

                cutscene.AddReleaseEvent(new CutsceneEvents.BagmanInstructionEvent(0, 11));
                cutscene.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._MainStory_EndGame_CatalystOfAwakening, true));

                foreach (KeyValuePair<NPCCodex.NPCTypes, Vector2> kvp in playerAndTargetPosition)
                {
                    cutscene.denxEndState.Add(kvp.Key, new Cutscene.EntityState(kvp.Value, 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                }
                // Overwrite player 1 to be closer to the catalyst
                cutscene.denxEndState[NPCCodex.NPCTypes.Player01] = new Cutscene.EntityState(new Vector2(320f, 174f), 2, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1);
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_EndGame_BlackFerretsBackOnTrack)
            {
                cutscene.iEndFrame = 30000;
                cutscene.bRemoveAllMonsters = false;
                cutscene.bUnskippable = false;
                cutscene.bFadeOnSetup = true;

                // This scene sets no cloud positions and no end states. It fades on setup and
                // places players through start states only.
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("BlackFerrets_AfterShip01"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Stops the song 44 frames before the camera shake and the mini-boss song start.
                cutscene.AddEvent(new CutsceneEvents.StopSong(40));
                // Vilya's animation 110 starts with the song stop. 44 frames later, the shake, the
                // mini-boss song and a punch sound on Vilya fire in one frame, followed by Fred's
                // and Teddy's 110.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Vilya, 110));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(44));
                cutscene.AddEvent(new CutsceneEvents.SetCameraShakeEvent(40));

                cutscene.AddEvent(new CutsceneEvents.PlaySong("MiniBossBattle01", false));
                cutscene.AddEvent(new CutsceneEvents.PlayAttachedSound(NPCCodex.NPCTypes.Vilya, "Hit_Punchy", false));

                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Fred, 110));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Teddy, 110));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("BlackFerrets_AfterShip02"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // On skip, the three NPCs get animation 111, the pose that follows the scripted
                // 110.
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Fred, 111));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Teddy, 111));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Vilya, 111));

                // The flag and the return to EvergrindCity are release events, so a skip still
                // sets the flag and queues the city song.
                cutscene.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._Event_BlackFerretsReturnToForm, true));
                cutscene.AddReleaseEvent(new CutsceneEvents.QueueSong("EvergrindCity"));

                // These start states use the short constructor and pass no collider change.
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(288f, 387f) + new Vector2(13000f, 0f), 1));
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(247f, 391f) + new Vector2(13000f, 0f), 1));
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(263f, 427f) + new Vector2(13000f, 0f), 1));
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(203f, 419f) + new Vector2(13000f, 0f), 1));
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_EndGame_TheRemedy_GetQuest)
            {
                cutscene.bFadeOnSetup = false;
                cutscene.iEndFrame = 30000;
                cutscene.bRemoveAllMonsters = false;

                cutscene.lv2CloudPositions[0] = new Vector2(670f, 941f);
                cutscene.lv2CloudPositions[1] = new Vector2(783f, 904f);
                cutscene.lv2CloudPositions[2] = new Vector2(802f, 815f);
                cutscene.lv2CloudPositions[3] = new Vector2(770f, 937f);

                // Zero offset. The slots below are written as local points and added to it in the
                // loop.
                Vector2 offsetForLowerQuarter = new Vector2(0f, 0f);
                // Four slots, because every player, the host included, is assigned here.
                List<Vector2> availablePositions = new List<Vector2>() {
                        new Vector2(719f, 896f), new Vector2(750f, 878f), new Vector2(773f, 853f), new Vector2(731f, 910f) };

                // No entry is pre-filled here. Every player, number 0 included, claims the nearest
                // free slot.
                Dictionary<NPCCodex.NPCTypes, Vector2> playerAndTargetPosition = new Dictionary<NPCCodex.NPCTypes, Vector2>();

                // Get other players
                foreach (PlayerView other in Program.game.dixPlayers.Values)
                {
                    // Four slots serve up to four players. Each pick removes its slot, so a fifth
                    // player would find none.
                    float dist = 100000f;
                    int indexToRemove = -1;
                    Vector2 realPos = Vector2.Zero;
                    for (int i = 0; i < availablePositions.Count; i++)
                    {
                        float newDist = Vector2.Distance(availablePositions[i] + offsetForLowerQuarter, other.xEntity.xTransform.v2Pos);
                        if (newDist < dist)
                        {
                            realPos = offsetForLowerQuarter + availablePositions[i];
                            indexToRemove = i;
                            dist = newDist;
                        }
                    }
                    availablePositions.RemoveAt(indexToRemove);
                    playerAndTargetPosition.Add((NPCCodex.NPCTypes)((ushort)NPCCodex.NPCTypes.Player01 + other.xEntity.byPlayerNumberOnServer), realPos);
                }

                for (int i = 0; i < 4; i++)
                {
                    if (!playerAndTargetPosition.ContainsKey((NPCCodex.NPCTypes)((ushort)NPCCodex.NPCTypes.Player01 + i)))
                    {
                        playerAndTargetPosition[(NPCCodex.NPCTypes)((ushort)NPCCodex.NPCTypes.Player01 + i)] = Vector2.Zero;
                    }
                }

                foreach (KeyValuePair<NPCCodex.NPCTypes, Vector2> kvp in playerAndTargetPosition)
                {
                    ushort faceDirection = 0;

                    // The facing is chosen by which character's area the slot falls in.
                    // Rectangle.Contains includes the left and top edges but not the right and
                    // bottom. Examples: (719, 896) lies in the first area (x 667 to 747), so
                    // facing 0. (750, 878) lies just past it, inside the second area, so facing 3.
                    // Slots outside both keep 0.
                    Point checkPoint = Utility.Vector2ToPoint(kvp.Value);
                    Rectangle spengerArea = new Rectangle(667, 877, 81, 97);
                    Rectangle pottArea = new Rectangle(748, 821, 74, 107);
                    // Of the two slots not named in the comment above, (773, 853) lies inside
                    // pottArea (x 748 to 821, y 821 to 927) and gets 3. (731, 910) lies inside
                    // spengerArea and gets 0. Absent players target Vector2.Zero, which is inside
                    // neither, and keep 0.
                    if (spengerArea.Contains(checkPoint))
                    {
                        faceDirection = 0;
                    }
                    else if (pottArea.Contains(checkPoint))
                    {
                        faceDirection = 3;
                    }

                    // These walks are not waited on. The 20-frame wait and the dialogue follow
                    // while players may still be walking.
                    cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(kvp.Key, kvp.Value, 1f, 4, faceDirection, true, true));
                }

                // Only 20 frames pass before the first dialogue, because the walks are not waited
                // on.
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Pott_GiveFinalQuest_Give01"));

                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott, 106)); // Shifty look :)
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(80));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Pott_GiveFinalQuest_Give02"));

                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Player01's dots emote uses offset (1, -30) in this scene. 120 frames pass before
                // the third dialogue.
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Dots, NPCCodex.NPCTypes.Player01, new Vector2(1f, -30f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Pott_GiveFinalQuest_Give03"));

                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // The quest is given on release, so watching and skipping both grant it.
                cutscene.AddReleaseEvent(new CutsceneEvents.GetQuestAndEnterPopup(Quests.QuestCodex.QuestID._SideQuest_TheRemedy, 0));

                foreach (KeyValuePair<NPCCodex.NPCTypes, Vector2> kvp in playerAndTargetPosition)
                {
                    // Every player ends facing 3, even those that arrived facing 0 by the area
                    // test above. Absent players' entries still point at Vector2.Zero.
                    cutscene.denxEndState.Add(kvp.Key, new Cutscene.EntityState(kvp.Value, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                }
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_EndGame_TheRemedy_TryToBuyDesertRose)
            {
                // Region offset for this area. Every position here adds (3000, 3000): (292, 164)
                // becomes (3292, 3164).
                Vector2 offsetForRemedi = new Vector2(3000f, 3000f);

                cutscene.bRemoveAllMonsters = false;
                // Fading is used only in multiplayer. With one player, the player walks to the
                // counter. With more, the screen fades and everyone is placed by start states.
                // These start states are added only when fading, which is why they sit inside the
                // if below.
                cutscene.bFadeOnSetup = CAS.NumberOfPlayers > 1;

                // These four cloud points are repeated unchanged in the ice-cream scene, which
                // uses the same location and offset.
                cutscene.lv2CloudPositions[0] = new Vector2(327f, 149f) + offsetForRemedi;
                cutscene.lv2CloudPositions[1] = new Vector2(349f, 163f) + offsetForRemedi;
                cutscene.lv2CloudPositions[2] = new Vector2(347f, 189f) + offsetForRemedi;
                cutscene.lv2CloudPositions[3] = new Vector2(323f, 225f) + offsetForRemedi;

                if (!cutscene.bFadeOnSetup)
                {
                    // Solo only: Player01 walks to (3292, 3164) facing 3. The fade path's start
                    // state uses the same point and facing, so both paths begin the pose at one
                    // spot.
                    CutsceneEvents.CutsceneEvent moveLocalPlayer = cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(292f, 164f) + offsetForRemedi, 1f, 4, 3, true, true));
                    cutscene.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(moveLocalPlayer));
                }
                else
                {
                    // In the fade path a 60-frame wait replaces the walk, because the start states
                    // below already place the players.
                    cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                }
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player01));
                // INVISIBLE is used for the item-get animation here, so no item icon is shown.
                cutscene.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes.INVISIBLE, NPCCodex.NPCTypes.Player01, 0, 81));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Farma_RemediIngredient01Buy"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Animation 96 and the dots emote on Player01 open a chain of reactions, 8 frames
                // apart, through Player04. The chain's 32 frames and 120 more pass before the
                // second line.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(96, NPCCodex.NPCTypes.Player01));
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Dots, NPCCodex.NPCTypes.Player01, new Vector2(0f, -30f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Upset, NPCCodex.NPCTypes.Player02, new Vector2(0f, -30f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Angry, NPCCodex.NPCTypes.Player03, new Vector2(0f, -30f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_SweatDrop, NPCCodex.NPCTypes.Player04, new Vector2(0f, -30f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Farma_RemediIngredient01Buy2"));

                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Animation 82 ends the pose that began with 81 before the first dialogue.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player01));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(30));

                cutscene.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._SideQuest_TheRemedy_FarmaIsGrowingDesertRose, true));
                cutscene.AddReleaseEvent(new CutsceneEvents.CheckForQuestsEvent());
                // The flag is set first, then quests are checked, then the trigger is set to 0.
                cutscene.AddReleaseEvent(new CutsceneEvents.ActivateFlagTrigger(FlagCodex.FlagID._SideQuest_TheRemedy_FarmaIsGrowingDesertRose, 0));

                if (cutscene.bFadeOnSetup == true)
                {
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(292f, 164f) + offsetForRemedi, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(309f, 155f) + offsetForRemedi, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(316f, 173f) + offsetForRemedi, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(329f, 166f) + offsetForRemedi, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                }
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_EndGame_TheRemedy_GiveFarmaIceCream)
            {
                // Same region offset as the desert-rose purchase scene. The cloud, walk and
                // start-state points below match it point for point.
                Vector2 offsetForRemedi = new Vector2(3000f, 3000f);

                cutscene.bRemoveAllMonsters = false;
                cutscene.bFadeOnSetup = CAS.NumberOfPlayers > 1;

                // Only hosts and single players add the grant. Clients skip it on the skip path,
                // and skip the GiveItemEvent below as well.
                if(CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    cutscene.lenItemGrantOnSkip.Add(ItemCodex.ItemTypes._KeyItem_DesertRose);

                cutscene.lv2CloudPositions[0] = new Vector2(327f, 149f) + offsetForRemedi;
                cutscene.lv2CloudPositions[1] = new Vector2(349f, 163f) + offsetForRemedi;
                cutscene.lv2CloudPositions[2] = new Vector2(347f, 189f) + offsetForRemedi;
                cutscene.lv2CloudPositions[3] = new Vector2(323f, 225f) + offsetForRemedi;

                if (!cutscene.bFadeOnSetup)
                {
                    CutsceneEvents.CutsceneEvent moveLocalPlayer = cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(292f, 164f) + offsetForRemedi, 1f, 4, 3, true, true));
                    cutscene.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(moveLocalPlayer));
                }
                else
                {
                    cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                }
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Farma_RemediIngredient_BackWithIceCream01"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Step 5 is sent here in the timeline and again in the skip list.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 5));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player01));
                // Unlike the purchase scene, the item-get here shows the desert rose itself rather
                // than INVISIBLE.
                cutscene.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes._KeyItem_DesertRose, NPCCodex.NPCTypes.Player01, 0, 81));
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    cutscene.AddEvent(new CutsceneEvents.GiveItemEvent(ItemCodex.ItemTypes._KeyItem_DesertRose));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(80));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Farma_RemediIngredient_BackWithIceCream02"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player01));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(30));

                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(1, 5));

                // Release order: the flag trigger is set to 2, the special objective is sent, two
                // flags are cleared and one is set, and the ice cream is zeroed. Only then are
                // quests checked, after every earlier release event in this list has run.
                cutscene.AddReleaseEvent(new CutsceneEvents.ActivateFlagTrigger(FlagCodex.FlagID._SideQuest_TheRemedy_FarmaIsGrowingDesertRose, 2));
                cutscene.AddReleaseEvent(new CutsceneEvents.QuestSpecialObjective(Quests.Objective_SpecialObjective.UniqueID._Find_DesertRose));
                cutscene.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._SideQuest_TheRemedy_FarmaIsGrowingDesertRose, false));
                cutscene.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._SideQuest_TheRemedy_HasRightIceCream, false));
                cutscene.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._SideQuest_TheRemedy_GotDesertRoseFromFarma, true));
                // The ice cream is set to 0 when the scene is released.
                cutscene.AddReleaseEvent(new CutsceneEvents.SetItemAmount(ItemCodex.ItemTypes._KeyItem_GenericIceCream, 0, true));
                cutscene.AddReleaseEvent(new CutsceneEvents.CheckForQuestsEvent());

                if (cutscene.bFadeOnSetup == true)
                {
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(292f, 164f) + offsetForRemedi, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(309f, 155f) + offsetForRemedi, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(316f, 173f) + offsetForRemedi, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(329f, 166f) + offsetForRemedi, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                }
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_EndGame_TheRemedy_GiveStuff)
            {
                cutscene.bFadeOnSetup = false;
                cutscene.iEndFrame = 30000;
                cutscene.bRemoveAllMonsters = false;

                cutscene.lv2CloudPositions[0] = new Vector2(670f, 941f);
                cutscene.lv2CloudPositions[1] = new Vector2(783f, 904f);
                cutscene.lv2CloudPositions[2] = new Vector2(802f, 815f);
                cutscene.lv2CloudPositions[3] = new Vector2(770f, 937f);

                Vector2 offsetForLowerQuarter = new Vector2(0f, 0f);
                // Four slots for all players, handed out nearest-first as in the quest-giving
                // scene.
                List<Vector2> availablePositions = new List<Vector2>() { new Vector2(703f, 904f), new Vector2(717f, 896f), new Vector2(725f, 922f), new Vector2(748f, 908f) };

                // As in the quest-giving scene, no player is pre-assigned. The loop below fills
                // this map for all present players, and the fill loop adds Vector2.Zero for the
                // rest.
                Dictionary<NPCCodex.NPCTypes, Vector2> playerAndTargetPosition = new Dictionary<NPCCodex.NPCTypes, Vector2>();

                // Get other players
                foreach (PlayerView other in Program.game.dixPlayers.Values)
                {
                    float dist = 100000f;
                    int indexToRemove = -1;
                    Vector2 realPos = Vector2.Zero;
                    for (int i = 0; i < availablePositions.Count; i++)
                    {
                        float newDist = Vector2.Distance(availablePositions[i] + offsetForLowerQuarter, other.xEntity.xTransform.v2Pos);
                        if (newDist < dist)
                        {
                            realPos = offsetForLowerQuarter + availablePositions[i];
                            indexToRemove = i;
                            dist = newDist;
                        }
                    }
                    // Each pick removes its slot, and the four slots cover at most four players.
                    availablePositions.RemoveAt(indexToRemove);
                    playerAndTargetPosition.Add((NPCCodex.NPCTypes)((ushort)NPCCodex.NPCTypes.Player01 + other.xEntity.byPlayerNumberOnServer), realPos);
                }

                for (int i = 0; i < 4; i++)
                {
                    if (!playerAndTargetPosition.ContainsKey((NPCCodex.NPCTypes)((ushort)NPCCodex.NPCTypes.Player01 + i)))
                    {
                        playerAndTargetPosition[(NPCCodex.NPCTypes)((ushort)NPCCodex.NPCTypes.Player01 + i)] = Vector2.Zero;
                    }
                }

                foreach (KeyValuePair<NPCCodex.NPCTypes, Vector2> kvp in playerAndTargetPosition)
                {
                    // Every player faces 3 on arrival, so no area test is needed.
                    ushort faceDirection = 3;

                    // None of these walks is kept, so the 30-frame wait below is the only gap
                    // before the dialogue.
                    cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(kvp.Key, kvp.Value, 1f, 4, faceDirection, true, true));
                }

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(30));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Pott_FinalQuest_GiveStuff01"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Pott takes animation 5, walks to (711, 876), and switches to animation 3 once
                // that walk finishes.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott, 5));

                // Pott's end state uses the same (711, 876) as his walk, so a skip leaves him
                // where a full play would.
                CutsceneEvents.CutsceneEvent movePott = cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott, new Vector2(711f, 876f), 1f, true, true));
                cutscene.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(movePott));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott, 3));

                // The objective and the flag trigger value 10 are sent on release, so a skip still
                // sends both.
                cutscene.AddReleaseEvent(new CutsceneEvents.QuestSpecialObjective(Quests.Objective_SpecialObjective.UniqueID._TalkTo_Pott));
                cutscene.AddReleaseEvent(new CutsceneEvents.ActivateFlagTrigger(FlagCodex.FlagID._SideQuest_TheRemedy_TalkToPott, 10));

                foreach (KeyValuePair<NPCCodex.NPCTypes, Vector2> kvp in playerAndTargetPosition)
                {
                    cutscene.denxEndState.Add(kvp.Key, new Cutscene.EntityState(kvp.Value, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                }

                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott, new Cutscene.EntityState(new Vector2(711f, 876f), 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_EndGame_TheRemedy_FightRemedi)
            {
                // Region offset for the Remedi fight. The defeat scene uses the same (22000, 0).
                Vector2 offsetForRemedi = new Vector2(22000f, 0f);

                cutscene.bRemoveAllMonsters = false;
                cutscene.bFadeOnSetup = true;

                // Players are made transparent first, then given fade-in watchers of 30 frames, 4
                // frames later. They appear while walking in. The skip list sets alpha back to 1
                // so a skip cannot leave them hidden.
                cutscene.AddEvent(new CutsceneEvents.SetAlpha(0f, NPCCodex.NPCTypes.Player01));
                cutscene.AddEvent(new CutsceneEvents.SetAlpha(0f, NPCCodex.NPCTypes.Player02));
                cutscene.AddEvent(new CutsceneEvents.SetAlpha(0f, NPCCodex.NPCTypes.Player03));
                cutscene.AddEvent(new CutsceneEvents.SetAlpha(0f, NPCCodex.NPCTypes.Player04));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                // StopSong is called here with false, a different overload from the frame-count
                // calls elsewhere. The fade-in watchers are queued in the same frame.
                cutscene.AddEvent(new CutsceneEvents.StopSong(false));
                cutscene.AddEvent(new CutsceneEvents.CreateFadeInWatcher(NPCCodex.NPCTypes.Player01, 30));
                cutscene.AddEvent(new CutsceneEvents.CreateFadeInWatcher(NPCCodex.NPCTypes.Player02, 30));
                cutscene.AddEvent(new CutsceneEvents.CreateFadeInWatcher(NPCCodex.NPCTypes.Player03, 30));
                cutscene.AddEvent(new CutsceneEvents.CreateFadeInWatcher(NPCCodex.NPCTypes.Player04, 30));

                // Each player walks 80 frames at speed 1 to the left, which is 80 units. This
                // matches the end states: x 452 goes to 372.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(-1f, 0f), 1f, 7, 11, 80));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player02, new Vector2(-1f, 0f), 1f, 7, 11, 80));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player03, new Vector2(-1f, 0f), 1f, 7, 11, 80));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player04, new Vector2(-1f, 0f), 1f, 7, 11, 80));
                // The 80-frame wait matches the walks, and 12 more frames pass before the first
                // dialogue.
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(80));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(12));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_RemediFight01"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.SetAlpha(1f, NPCCodex.NPCTypes.Player01));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.SetAlpha(1f, NPCCodex.NPCTypes.Player02));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.SetAlpha(1f, NPCCodex.NPCTypes.Player03));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.SetAlpha(1f, NPCCodex.NPCTypes.Player04));

                // The portrait scene follows on release, played or skipped, as in the Bishop
                // scenes.
                cutscene.AddReleaseEvent(new CutsceneEvents.EnterAnotherCutscene(CutsceneLibrary.CutsceneID._SideQuest_EndGame_TheRemedy_FightRemedi_BossPortrait));

                // Each player's start x is exactly 80 more than its end x (452/372, 462/382,
                // 464/384, 473/393), with y unchanged, which matches the 80-unit walk. Collision
                // is switched off here and back on in the end states.
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(452f, 218f) + offsetForRemedi, 3, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision, 1));
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(462f, 208f) + offsetForRemedi, 3, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision, 1));
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(464f, 237f) + offsetForRemedi, 3, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision, 1));
                cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(473f, 224f) + offsetForRemedi, 3, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision, 1));

                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(372f, 218f) + offsetForRemedi, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(382f, 208f) + offsetForRemedi, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(384f, 237f) + offsetForRemedi, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(393f, 224f) + offsetForRemedi, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_EndGame_TheRemedy_FightRemedi_BossPortrait)
            {
                cutscene.bFadeOnSetup = false;
                cutscene.bUnskippable = true;
                cutscene.bRemoveAllMonsters = false;

                // Same 42-frame, unskippable portrait layout as the Bishop one.
                cutscene.iEndFrame = 42;

                // Bosspic shit
                CutsceneEvents.CutsceneEvent showBossName = new CutsceneEvents.StartBossNameFlash(EnemyCodex.EnemyTypes.BossTroll, true);
                cutscene.sPlayMusicOnEnd = "BossBattle01";

                // PlaySong passes true here and in the barn portrait. The Bishop portrait passes
                // false.
                cutscene.AddEvent(2, new CutsceneEvents.PlaySong("BossBattle01", true));
                cutscene.AddEvent(10, showBossName);
                cutscene.AddEvent(20, new CutsceneEvents.WaitUntilEventsFinished(showBossName));
                // This shake is added with the plain AddEvent, not at a fixed frame like the
                // events around it.
                cutscene.AddEvent(new CutsceneEvents.SetCameraShakeEvent(30));
                // An explicit EndCutscene is set at iEndFrame (42).
                cutscene.AddEvent(cutscene.iEndFrame, new CutsceneEvents.EndCutscene());

                // lxEventsAtEnd runs step 1 when the portrait ends.
                cutscene.lxEventsAtEnd.Add(new CutsceneEvents.BagmanInstructionEvent(1, 1));
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_EndGame_TheRemedy_RemediDefeated)
            {
                Vector2 offsetForRemedi = new Vector2(22000f, 0f);

                cutscene.bRemoveAllMonsters = false;
                // No fade and no start states: players walk from wherever they are to slots laid
                // out around TaiMing.
                cutscene.bFadeOnSetup = false;

                // Every position in this scene is relative to TaiMing's current position, so the
                // scene follows wherever that NPC stands.
                Enemy taiming = CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_AccessoryJin) as Enemy;
                Vector2 positionOfTaiMing = taiming.xTransform.v2Pos;
                // The x offset depends on which way TaiMing faces: 47 when direction is 1,
                // otherwise 29. The end state below picks +10 or -11 in the same way.
                Vector2 textPositionOfTaiMing = positionOfTaiMing + new Vector2(taiming.byAnimationDirection == 1 ? 47 : 29, 11);
                // Remedi's point is TaiMing plus (31, 6). For TaiMing at (22400, 200), for
                // example, it is (22431, 206).
                Vector2 postionOfRemedi = positionOfTaiMing + new Vector2(31, 6);

                // Slots go out by index, not by distance. Player01 takes slot 0 at T + (12, 47),
                // and so on up to Player04 at T + (-44, 15).
                List<Vector2> availableYourPlayerPositions = new List<Vector2>() { positionOfTaiMing + new Vector2(12, 47), positionOfTaiMing + new Vector2(-14, 43), positionOfTaiMing + new Vector2(37, 35), positionOfTaiMing + new Vector2(-44, 15) };

                // 30% of the way from the Remedi point toward slot 0. With Remedi at T + (31, 6)
                // and slot 0 at T + (12, 47), this gives T + (25.3, 18.3).
                Vector2 positionToPotionGiverTalkTo = Vector2.Lerp(postionOfRemedi, availableYourPlayerPositions[0], 0.3f);

                cutscene.AddEvent(new CutsceneEvents.StopSong(120));

                // Only the local player's walk is waited on. The others can still be moving when
                // the scene goes on.
                CutsceneEvents.CutsceneEvent moveLocalPlayer = cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player01, availableYourPlayerPositions[0], 1f, 4, 0, true, true));
                cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player02, availableYourPlayerPositions[1], 1f, 4, 0, true, true));
                cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player03, availableYourPlayerPositions[2], 1f, 4, 0, true, true));
                // Player04's slot lies left of TaiMing, and it faces 1 on arrival. The other three
                // face 0.
                cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player04, availableYourPlayerPositions[3], 1f, 4, 1, true, true));
                cutscene.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(moveLocalPlayer));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_RemediDefeated01"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // The city song starts before Pott is brought in, after the earlier StopSong(120)
                // has cleared the fight music.
                cutscene.AddEvent(new CutsceneEvents.PlaySong("EvergrindCity", true));

                // Pott is placed at an absolute spot in the Remedi region and faded in over 20
                // frames.
                cutscene.AddEvent(new CutsceneEvents.SetPositionEvent(NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott, offsetForRemedi + new Vector2(457, 218)));
                cutscene.AddEvent(new CutsceneEvents.CreateFadeInWatcher(NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott, 20));
                // Pott walks 30 units left (0.5 × 60) from local x 457 while the 20-frame fade-in
                // runs.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott, new Vector2(-1f, 0f), 0.5f, 7, 3, 60));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(90));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_RemediDefeated02"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Step 3 and a 100-frame wait come before Pott's next walk.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 3));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(100));

                // Pott's walk starts in the same frame as animation 7. The indefinite hold comes
                // before the wait on this walk, so both must finish before the dialogue.
                CutsceneEvents.CutsceneEvent movePott = cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott, textPositionOfTaiMing, 1f, 4, 3, true, true));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott, 7));
                cutscene.AddEvent(new CutsceneEvents.WaitIndefinitelyEvent());
                cutscene.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(movePott));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_RemediDefeated03"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Reusing movePott is fine for the waits. Each WaitUntilEventsFinished was given
                // the handle that was current when it was queued.
                movePott = cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott, postionOfRemedi, 0.5f, 4, 3, true, true));
                cutscene.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(movePott));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_RemediDefeated04"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // TaiMing's animations run 70 here and 71 later. Both possible end states give him
                // 72.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.TaiMing_AccessoryJin, 70));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_RemediDefeated05"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Upset, NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott, new Vector2(2f, -34f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));
                // Players 01 and 02 react in the same frame, 40 frames after Pott's upset emote.
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player01, new Vector2(0f, -30f), 1f));
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player02, new Vector2(0f, -30f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_RemediDefeated06"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.TaiMing_AccessoryJin, 71));

                // Pott's last walk goes to the Lerp point computed at the top, and his end state
                // uses the same point.
                movePott = cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott, positionToPotionGiverTalkTo, 0.5f, 4, 3, true, true));
                cutscene.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(movePott));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_RemediDefeated07"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));

                // Step 11 is sent just before every player takes the item-get pose with the
                // flasks.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 11));
                // The loop builds Player01 to Player04 as enum values, so each player plays the
                // item-get pose with the flasks.
                for (int i = 0; i < 4; i++)
                {
                    // Enum addition: Player01 + (ushort)i gives Player01 to Player04 for i = 0 to
                    // 3.
                    NPCCodex.NPCTypes enTarget = NPCCodex.NPCTypes.Player01 + (ushort)i;
                    cutscene.AddEvent(new CutsceneEvents.AnimationEvent(81, enTarget));
                    cutscene.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes._KeyItem_GildedFlasks, enTarget, 0, 81));
                }

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(100));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_RemediDefeated08"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // The same loop form closes all four poses with animation 82.
                for (int i = 0; i < 4; i++)
                {
                    NPCCodex.NPCTypes enTarget = NPCCodex.NPCTypes.Player01 + (ushort)i;
                    cutscene.AddEvent(new CutsceneEvents.AnimationEvent(82, enTarget));
                }

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(30));

                // Step 12 on skip and step 10 on release.
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(1, 12));

                cutscene.AddReleaseEvent(new CutsceneEvents.BagmanInstructionEvent(1, 10));
                cutscene.AddReleaseEvent(new CutsceneEvents.QuestSpecialObjective(Quests.Objective_SpecialObjective.UniqueID._TalkTo_Pott));

                // Every player ends at its index slot facing 2. These are the same slots as the
                // walks above.
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(availableYourPlayerPositions[0], 2, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(availableYourPlayerPositions[1], 2, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(availableYourPlayerPositions[2], 2, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(availableYourPlayerPositions[3], 2, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));

                // Where TaiMing ends up follows the same facing test used for the text position
                // above.
                if (taiming.byAnimationDirection == 1)
                {
                    cutscene.denxEndState.Add(NPCCodex.NPCTypes.TaiMing_AccessoryJin, new Cutscene.EntityState(positionOfTaiMing + new Vector2(10, 4), 72, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision, 1));
                }
                else
                {
                    cutscene.denxEndState.Add(NPCCodex.NPCTypes.TaiMing_AccessoryJin, new Cutscene.EntityState(positionOfTaiMing + new Vector2(-11, 4), 72, Cutscene.EntityState.MovementColliderChange.TurnOffMovementCollision, 1));
                }
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott, new Cutscene.EntityState(positionToPotionGiverTalkTo, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_EndGame_TheBarn_BossSpawn)
            {
                // Zero offset, used only on the camera target below.
                Vector2 offsetForBarn = new Vector2(0f, 0f);

                cutscene.bRemoveAllMonsters = false;
                cutscene.bFadeOnSetup = false;

                // Slots go out by index, and Player01 takes slot 0 at (316, 273).
                List<Vector2> availableYourPlayerPositions = new List<Vector2>() { new Vector2(316f, 273f), new Vector2(320f, 311f), new Vector2(284f, 290f), new Vector2(352f, 292f) };

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));

                // Only the local player's walk is waited on. The facings 2, 0, 1 and 3 turn each
                // player a different way on arrival.
                CutsceneEvents.CutsceneEvent moveLocalPlayer = cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player01, availableYourPlayerPositions[0], 1f, 4, 2, true, true));
                cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player02, availableYourPlayerPositions[1], 1f, 4, 0, true, true));
                cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player03, availableYourPlayerPositions[2], 1f, 4, 1, true, true));
                cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player04, availableYourPlayerPositions[3], 1f, 4, 3, true, true));
                cutscene.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(moveLocalPlayer));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(12));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("BarnCleared"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // The solo player walks 50 frames, not 30. At speed 1 from y 273, that ends at 323
                // alone and 303 in a group. These match the two end states below.
                int moveTime = 30;
                if (CAS.NumberOfPlayers == 1)
                {
                    moveTime = 50;
                }
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(0f, 1f), 1f, 6, 10, moveTime));
                // Players 02 to 04 walk 30 frames at speed 1, and the end states match the raw
                // direction vectors times 30. Player02 goes from (320, 311) to (320, 341).
                // Player03, with (0.4, 1), goes from (284, 290) to (296, 320). Player04, with
                // (-0.4, 1), goes from (352, 292) to (340, 322).
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player02, new Vector2(0f, 1f), 1f, 6, 10, 30));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player03, new Vector2(0.4f, 1f), 1f, 6, 10, 30));
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player04, new Vector2(-0.4f, 1f), 1f, 6, 10, 30));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(30));
                // Step 0 and the song stop go out together, 30 frames after the walks start.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 0));
                cutscene.AddEvent(new CutsceneEvents.StopSong(90));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));

                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.Player01, new Vector2(0f, -30f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(70));

                cutscene.AddEvent(new CutsceneEvents.PlaySong("MiniBossBattle03", true));
                // Each call sends a four-value parameter array. The last values, 20000 to 20007
                // and then 20020, differ in every call. The skip list repeats the same nine arrays
                // in the same order, so a skipped scene gets the same nine calls.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 4, new float[] { 1f, 275f, 206f, 20000f }));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 4, new float[] { 1f, 413f, 197f, 20001f }));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 4, new float[] { 2f, 224f, 233f, 20002f }));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 4, new float[] { 1f, 435f, 254f, 20003f }));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 4, new float[] { 3f, 400f, 233f, 20004f }));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 4, new float[] { 1f, 215f, 186f, 20005f }));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 4, new float[] { 1f, 368f, 208f, 20006f }));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                // The first eight calls run 4 frames apart, 28 frames from first to last.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 4, new float[] { 1f, 189f, 274f, 20007f }));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(10));
                // Each player turns to 0, 4 frames apart, before the ninth call.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 0));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player02, 0));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player03, 0));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player04, 0));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(4));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 4, new float[] { 0f, 320f, 185f, 20020f }));

                // The camera move is the only one in this file with true as its first flag.
                cutscene.AddEvent(new CutsceneEvents.MoveCameraEvent(offsetForBarn + new Vector2(320f, 221f), 1f, true, false, false));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));
                // Step 6 sits between two 40-frame waits. The boss name then flashes and the
                // camera returns to the local player before release.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 6));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));
                CutsceneEvents.CutsceneEvent showBossName = cutscene.AddEvent(new CutsceneEvents.StartBossNameFlash(EnemyCodex.EnemyTypes.Boss_MotherPlant, false));
                cutscene.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(showBossName));
                CutsceneEvents.CutsceneEvent moveBackCamera = cutscene.AddEvent(new CutsceneEvents.MoveCameraEvent(CutsceneEvents.MoveCameraEvent.GetPosition.LocalPlayer, 1f, false, false));
                cutscene.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(moveBackCamera));

                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 4, new float[] { 1f, 275f, 206f, 20000f }));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 4, new float[] { 1f, 413f, 197f, 20001f }));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 4, new float[] { 2f, 224f, 233f, 20002f }));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 4, new float[] { 1f, 435f, 254f, 20003f }));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 4, new float[] { 3f, 400f, 233f, 20004f }));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 4, new float[] { 1f, 215f, 186f, 20005f }));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 4, new float[] { 1f, 368f, 208f, 20006f }));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 4, new float[] { 1f, 189f, 274f, 20007f }));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 4, new float[] { 0f, 320f, 185f, 20020f }));

                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 6));
                // Step 0 is sent at the end of the skip list. In the timeline it comes before the
                // spawn calls.
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 0));

                // The camera is released before the portrait scene is entered, whether the scene
                // was played or skipped.
                cutscene.AddReleaseEvent(new CutsceneEvents.ReleaseCameraViewPortEvent());
                cutscene.AddReleaseEvent(new CutsceneEvents.EnterAnotherCutscene(CutsceneLibrary.CutsceneID._SideQuest_EndGame_TheBarn_BossSpawnPortrait));

                // The solo end position is 20 units lower, matching the longer solo walk above.
                if (CAS.NumberOfPlayers == 1)
                {
                    cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(316f, 323f), 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                }
                else
                {
                    cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(316f, 303f), 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                }

                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(320f, 341f), 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(296f, 320f), 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(340f, 322f), 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_EndGame_TheBarn_BossSpawnPortrait)
            {
                cutscene.bFadeOnSetup = false;
                cutscene.bUnskippable = true;
                cutscene.bRemoveAllMonsters = false;

                cutscene.iEndFrame = 42;

                // Bosspic shit
                CutsceneEvents.CutsceneEvent showBossName = new CutsceneEvents.StartBossNameFlash(EnemyCodex.EnemyTypes.GreenSlime, true);
                cutscene.sPlayMusicOnEnd = "MiniBossBattle03";

                // MiniBossBattle03 already started in the spawn scene. This PlaySong at frame 2
                // and sPlayMusicOnEnd both name it again.
                cutscene.AddEvent(2, new CutsceneEvents.PlaySong("MiniBossBattle03", true));
                cutscene.AddEvent(10, showBossName);
                cutscene.AddEvent(20, new CutsceneEvents.WaitUntilEventsFinished(showBossName));
                cutscene.AddEvent(new CutsceneEvents.SetCameraShakeEvent(30));
                cutscene.AddEvent(cutscene.iEndFrame, new CutsceneEvents.EndCutscene());

                // Step 3 runs when the portrait ends.
                cutscene.lxEventsAtEnd.Add(new CutsceneEvents.BagmanInstructionEvent(0, 3));
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_EndGame_PineTannie_GetTrap)
            {
                Vector2 offsetForLowerQuarter = new Vector2(0f, 0f);

                cutscene.bRemoveAllMonsters = false;
                cutscene.bFadeOnSetup = CAS.NumberOfPlayers > 1;

                // Clients get neither this skip grant nor the give event below, so the trap is
                // only given on roles other than Client.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    cutscene.lenItemGrantOnSkip.Add(ItemCodex.ItemTypes._KeyItem_GhostTrap);

                cutscene.lv2CloudPositions[0] = new Vector2(384f, 503f) + offsetForLowerQuarter;
                cutscene.lv2CloudPositions[1] = new Vector2(509f, 506f) + offsetForLowerQuarter;
                cutscene.lv2CloudPositions[2] = new Vector2(404f, 534f) + offsetForLowerQuarter;
                cutscene.lv2CloudPositions[3] = new Vector2(479f, 534f) + offsetForLowerQuarter;

                // Spengler is set to animation 2 before any walk or fade, so he holds that pose
                // from the first frame.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Evergrind_Scientist_DrSpengler, 2));

                if (!cutscene.bFadeOnSetup)
                {
                    // Solo: Player01 walks to (442, 500) facing 0, the same spot and facing as its
                    // start state in the fade path.
                    CutsceneEvents.CutsceneEvent moveLocalPlayer = cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(442f, 500f) + offsetForLowerQuarter, 1f, 4, 0, true, true));
                    cutscene.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(moveLocalPlayer));
                }
                else
                {
                    cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                }
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("SpenglerGhostTrapGive01"));

                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player01));
                // Unlike the catalyst scenes, the item-get here shows the ghost trap itself.
                cutscene.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes._KeyItem_GhostTrap, NPCCodex.NPCTypes.Player01, 0, 81));
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    cutscene.AddEvent(new CutsceneEvents.GiveItemEvent(ItemCodex.ItemTypes._KeyItem_GhostTrap));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(80));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("SpenglerGhostTrapGive02"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player01));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(30));

                cutscene.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._SideQuest_PineTannie_GotGhostTrap, true));

                if (cutscene.bFadeOnSetup == true)
                {
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(442f, 500f) + offsetForLowerQuarter, 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(421f, 505f) + offsetForLowerQuarter, 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(466f, 505f) + offsetForLowerQuarter, 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(452f, 521f) + offsetForLowerQuarter, 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                }
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_EndGame_PineTannie_TrapPine)
            {
                Vector2 offsetForLowerQuarter = new Vector2(0f, 0f);

                cutscene.bRemoveAllMonsters = false;
                // This scene always fades, so the start and end states in the if at the bottom are
                // always added. In the trap pickup, that test depends on the player count.
                cutscene.bFadeOnSetup = true;

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    cutscene.lenItemGrantOnSkip.Add(ItemCodex.ItemTypes._KeyItem_GhostTrapPine);

                cutscene.lv2CloudPositions[0] = new Vector2(384f, 503f) + offsetForLowerQuarter;
                cutscene.lv2CloudPositions[1] = new Vector2(509f, 506f) + offsetForLowerQuarter;
                cutscene.lv2CloudPositions[2] = new Vector2(404f, 534f) + offsetForLowerQuarter;
                cutscene.lv2CloudPositions[3] = new Vector2(479f, 534f) + offsetForLowerQuarter;

                // Twilight mode is switched on at the start. Neither the skip list nor the release
                // events of this scene switch it off.
                cutscene.AddEvent(new CutsceneEvents.ToggleTwilightMode(true));
                // The empty trap is set to 0 at the start of the scene. Its replacement, the trap
                // holding Pine, is given only later (or by the skip grant), and only on
                // non-clients.
                cutscene.AddEvent(new CutsceneEvents.SetItemAmount(ItemCodex.ItemTypes._KeyItem_GhostTrap, 0, true));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));
                // Written as 0 + 5043 and comes to animation 5043. The reunion scene uses 5044 in
                // the same way.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 0 + 5043));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));
                // Step 30 follows Player01's animation 5043 by 8 frames. The reunion scene sends
                // step 30 after 5044 with the same gap.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 30));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(70));

                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Question, NPCCodex.NPCTypes.GhostShip_Pine, new Vector2(3f, -40f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Pine_GetTrapped01"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));

                // Pine drifts 27 units left (0.5 × 54). Step 32 goes out after 50 frames, before
                // the drift ends.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.GhostShip_Pine, new Vector2(-1f, 0f), 0.5f, 54));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(50));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 32));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(30));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 31));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.GhostShip_Pine, new Vector2(3f, -40f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(130));

                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 33));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                // Player01 walks right at 0.5 for 60 frames, and the wait matches it before step
                // 34.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(1f, 0f), 0.5f, 5, 1, 60));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));

                // Step 34 is also this scene's only skip event, so a skipped scene still sends it.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 34));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player01));
                cutscene.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes._KeyItem_GhostTrapPine, NPCCodex.NPCTypes.Player01, 0, 81));
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    cutscene.AddEvent(new CutsceneEvents.GiveItemEvent(ItemCodex.ItemTypes._KeyItem_GhostTrapPine));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(80));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Pine_GetTrapped02"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player01));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(30));

                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 34));

                cutscene.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._SideQuest_PineTannie_TrappedPine, true));

                if (cutscene.bFadeOnSetup == true)
                {
                    // This branch uses the three-argument state constructor, with no trailing 1.
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(344f, 395f) + offsetForLowerQuarter, 1, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(385f, 432f) + offsetForLowerQuarter, 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(418f, 432f) + offsetForLowerQuarter, 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(406f, 449f) + offsetForLowerQuarter, 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.GhostShip_Pine, new Cutscene.EntityState(new Vector2(425f, 397f) + offsetForLowerQuarter, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));

                    // Only Player01 gets an end state, at (391, 395) facing 2.
                    cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(391f, 395f) + offsetForLowerQuarter, 2, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision));
                }
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_EndGame_PineTannie_Reunite)
            {
                Vector2 offsetForMtWurm = new Vector2(0f, 0f);

                cutscene.bRemoveAllMonsters = false;
                cutscene.bFadeOnSetup = true;

                cutscene.lv2CloudPositions[0] = new Vector2(363f, 1661f) + offsetForMtWurm;
                cutscene.lv2CloudPositions[1] = new Vector2(388f, 1645f) + offsetForMtWurm;
                cutscene.lv2CloudPositions[2] = new Vector2(397f, 1676f) + offsetForMtWurm;
                cutscene.lv2CloudPositions[3] = new Vector2(367f, 1694f) + offsetForMtWurm;

                cutscene.AddEvent(new CutsceneEvents.ToggleTwilightMode(true));
                // The pine trap given by the trapping scene is set to 0 at the start.
                cutscene.AddEvent(new CutsceneEvents.SetItemAmount(ItemCodex.ItemTypes._KeyItem_GhostTrapPine, 0, true));
                // A camera speed of 10000 cuts straight to the reunion spot before the player sets
                // the trap down.
                cutscene.AddEvent(new CutsceneEvents.MoveCameraEvent(new Vector2(265f, 1577f), 10000f, false, false, false));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 0 + 5044));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 30));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(90));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_TanniePineReunite01"));

                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Step 31, then Player01 walks to (275, 1678), the point of its end state. 50
                // frames later come step 35 and a hold.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 31));
                cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(275f, 1678f), 1f, 4, 0, true, true));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(50));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 35));

                cutscene.AddEvent(new CutsceneEvents.WaitIndefinitelyEvent());
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));

                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, NPCCodex.NPCTypes.TaiMing_Tannie, new Vector2(3f, -40f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(130));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_TanniePineReunite02"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(12));
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Dots, NPCCodex.NPCTypes.GhostShip_Pine, new Vector2(3f, -40f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));

                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.GhostShip_Pine, new Vector2(1f, 0f), 0.25f, 48));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));
                // Step 32 is sent with 1 here and with 3 after dialogue 03. The trapping scene
                // sends step 32 with no parameter.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 32, new float[] { 1f }));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(50));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_TanniePineReunite03"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 32, new float[] { 3f }));

                // A negative speed of -0.25 with direction (1, 0) moves Pine back left, reversing
                // the earlier drift of 0.25 × 48 = 12 units. 0.25 × 56 is 14 units, so Pine ends
                // slightly further left than where it started.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.GhostShip_Pine, new Vector2(1f, 0f), -0.25f, 56));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(70));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_TanniePineReunite04"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // Tannie moves 24 units right (0.5 × 48). 40 frames later come step 33 and a
                // second hold.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.TaiMing_Tannie, new Vector2(1f, 0f), 0.5f, 48));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 33));
                cutscene.AddEvent(new CutsceneEvents.WaitIndefinitelyEvent());

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(24));
                // After a 24-frame pause, Pine moves right at 1.5 for 56 frames with a 0.93
                // factor.
                cutscene.AddEvent(new CutsceneEvents.MoveEvent(NPCCodex.NPCTypes.GhostShip_Pine, new Vector2(1f, 0f), 1.5f, 56, 0.93f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_TanniePineReunite05"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(102, NPCCodex.NPCTypes.GhostShip_Pine));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));
                // Step 34 follows Pine's animation 102 by 40 frames.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 34));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_TanniePineReunite06"));

                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // This overload has no facing argument. Pine's and Tannie's targets are the points
                // their end states use. The 100-frame wait does not check that they arrived.
                cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.GhostShip_Pine, new Vector2(301f, 1636f), 0.5f, true, true));
                cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.TaiMing_Tannie, new Vector2(233f, 1640f), 0.5f, true, true));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(100));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Cutscene_TanniePineReunite07"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // On skip, Tannie's alpha goes back to 1, the camera is released and step 36 runs.
                // Step 37 runs in all cases through the release.
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.SetAlpha(1, NPCCodex.NPCTypes.TaiMing_Tannie));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.ReleaseCameraViewPortEvent());
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 36));

                cutscene.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._SideQuest_PineTannie_Reunited, true));
                cutscene.AddReleaseEvent(new CutsceneEvents.BagmanInstructionEvent(0, 37));

                if (cutscene.bFadeOnSetup == true)
                {
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(316f, 1641f) + offsetForMtWurm, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(354f, 1650f) + offsetForMtWurm, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(377f, 1638f) + offsetForMtWurm, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(334f, 1667f) + offsetForMtWurm, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                    // Tannie's start and end states carry 200 where other entries pass a facing of
                    // 0 to 3.
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.TaiMing_Tannie, new Cutscene.EntityState(new Vector2(226f, 1641f) + offsetForMtWurm, 200, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));

                    cutscene.denxEndState.Add(NPCCodex.NPCTypes.TaiMing_Tannie, new Cutscene.EntityState(new Vector2(233f, 1640f) + offsetForMtWurm, 200, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                    cutscene.denxEndState.Add(NPCCodex.NPCTypes.GhostShip_Pine, new Cutscene.EntityState(new Vector2(301f, 1636f) + offsetForMtWurm, 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                    cutscene.denxEndState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(275f, 1678f) + offsetForMtWurm, 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                }
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_EndGame_MamaCharlotteLetter_GetFromJoe)
            {
                Vector2 offsetForEvergrind = new Vector2(0f, 0f);

                cutscene.bRemoveAllMonsters = false;
                cutscene.bFadeOnSetup = CAS.NumberOfPlayers > 1;

                // Solo play only: Joe turns to direction 3 and the player walks over. In
                // multiplayer, a 10-frame wait stands in for the walk and the start states place
                // everyone.
                if (cutscene.bFadeOnSetup == false)
                {
                    cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.StarterTownOldMan01, 3));
                    // Player01 walks to (771, 698) facing 1, the same point and facing as its
                    // start state in the fade path.
                    CutsceneEvents.CutsceneEvent moveLocalPlayer = cutscene.AddEvent(new CutsceneEvents.AdvancedMoveEvent(NPCCodex.NPCTypes.Player01, new Vector2(771f, 698f), 1f, 4, 1, true, true));
                    cutscene.AddEvent(new CutsceneEvents.WaitUntilEventsFinished(moveLocalPlayer));
                }
                else
                {
                    cutscene.AddEvent(new CutsceneEvents.WaitEvent(10));
                }
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("OldMan_GiveCharlotteLetter01"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player01));
                // The letter is only shown here, with no GiveItemEvent.
                cutscene.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes._KeyItem_CharlottesLetter, NPCCodex.NPCTypes.Player01, 0, 81));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(120));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player01));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                // After the pose ends, Player01 turns with animation 1 before the second line.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(1, NPCCodex.NPCTypes.Player01));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("OldMan_GiveCharlotteLetter02"));

                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                // Step 12 goes out in the timeline, and step 11 on skip.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 12));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(100));

                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 11));

                // Chains into the reading scene on release, whether played or skipped.
                cutscene.AddReleaseEvent(new CutsceneEvents.EnterAnotherCutscene(CutsceneLibrary.CutsceneID._SideQuest_EndGame_MamaCharlotteLetter_ReadingIt));

                if (cutscene.bFadeOnSetup == true)
                {
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(771f, 698f), 1, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(750f, 678f), 1, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(745f, 716f), 1, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(728f, 687f), 1, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 1));
                }
            }
            else if (enID == CutsceneLibrary.CutsceneID._SideQuest_EndGame_MamaCharlotteLetter_ReadingIt)
            {
                Vector2 offsetForEvergrind = new Vector2(0f, 0f);

                cutscene.bRemoveAllMonsters = false;
                // This scene always fades, so the start states below are always added.
                cutscene.bFadeOnSetup = true;

                cutscene.lv2CloudPositions[0] = new Vector2(1045f, 244f);
                cutscene.lv2CloudPositions[1] = new Vector2(1068f, 272f);
                cutscene.lv2CloudPositions[2] = new Vector2(1059f, 300f);
                cutscene.lv2CloudPositions[3] = new Vector2(956f, 338f);

                // The pendant is granted on skip only if none is held. The GiveItemEvent below
                // uses the same test, so it is never doubled.
                if (CAS.LocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_CharlottesPendant) == 0)
                {
                    cutscene.lenItemGrantOnSkip.Add(ItemCodex.ItemTypes._KeyItem_CharlottesPendant);
                }

                // Virtual height is raised to 60 for all four players. Skip and release set
                // Player01 back to 40, and release sets Player02 to Player04 back to 40 as well.
                cutscene.AddEvent(new CutsceneEvents.SetVirtualHeight(60, NPCCodex.NPCTypes.Player01));
                cutscene.AddEvent(new CutsceneEvents.SetVirtualHeight(60, NPCCodex.NPCTypes.Player02));
                cutscene.AddEvent(new CutsceneEvents.SetVirtualHeight(60, NPCCodex.NPCTypes.Player03));
                cutscene.AddEvent(new CutsceneEvents.SetVirtualHeight(60, NPCCodex.NPCTypes.Player04));

                // Steps 13 and 10 go out in the same frame as the height changes.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 13));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 10));

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(50));
                // Player01 gets animation 5045 here and 5046 after the first hold.
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 5045));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));

                // Steps 0 and 1 go out together. After 60 frames come step 8 and a hold.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 0));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 1));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 8));
                cutscene.AddEvent(new CutsceneEvents.WaitIndefinitelyEvent());

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(20));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 5046));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(40));

                // A different first line is picked if the letter has already been read. The read
                // flag is only set on release, so a first reading gets the 01 line.
                if (!CAS.Flags.Contains(FlagCodex.FlagID._MainStory_EndGame_CharlottesLetterRead))
                {
                    cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Bag_ReadingCharlotteLetter01"));
                }
                else
                {
                    cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Bag_ReadingCharlotteLetter01b"));
                }

                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.AttachedEffectEvent(SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Dots, NPCCodex.NPCTypes.Player01, new Vector2(1f, -30f), 1f));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(140));
                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Bag_ReadingCharlotteLetter02"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));

                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(81, NPCCodex.NPCTypes.Player01));
                // The pose always shows the pendant. The give event is added only when the local
                // inventory held none while this builder ran.
                cutscene.AddEvent(new CutsceneEvents.ItemGetAnimationEvent(ItemCodex.ItemTypes._KeyItem_CharlottesPendant, NPCCodex.NPCTypes.Player01, 0, 81));
                if (CAS.LocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_CharlottesPendant) == 0)
                {
                    cutscene.AddEvent(new CutsceneEvents.GiveItemEvent(ItemCodex.ItemTypes._KeyItem_CharlottesPendant));
                }

                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));
                // Step 1 is sent again. Step 9 and a second hold come before the pose ends.
                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 1));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(60));

                cutscene.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 9));
                cutscene.AddEvent(new CutsceneEvents.WaitIndefinitelyEvent());
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(8));
                cutscene.AddEvent(new CutsceneEvents.AnimationEvent(82, NPCCodex.NPCTypes.Player01));
                cutscene.AddEvent(new CutsceneEvents.WaitEvent(50));

                cutscene.AddEvent(new CutsceneEvents.DialogueEvent("Bag_ReadingCharlotteLetter03"));
                cutscene.AddEvent(new CutsceneEvents.WaitForDialogueEvent());

                // The skip list resets only Player01's height, sends step 3 and sets animation 2.
                // The release events then reset all four heights.
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.SetVirtualHeight(40, NPCCodex.NPCTypes.Player01));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(0, 3));
                cutscene.lxEventsOnSkip.Add(new CutsceneEvents.AnimationEvent(NPCCodex.NPCTypes.Player01, 2));

                // The read flag is set first, then quests are checked and heights reset, all on
                // release.
                cutscene.AddReleaseEvent(new CutsceneEvents.ToggleFlagEvent(FlagCodex.FlagID._MainStory_EndGame_CharlottesLetterRead, true));
                cutscene.AddReleaseEvent(new CutsceneEvents.CheckForQuestsEvent());
                cutscene.AddReleaseEvent(new CutsceneEvents.SetVirtualHeight(40, NPCCodex.NPCTypes.Player01));
                cutscene.AddReleaseEvent(new CutsceneEvents.SetVirtualHeight(40, NPCCodex.NPCTypes.Player02));
                cutscene.AddReleaseEvent(new CutsceneEvents.SetVirtualHeight(40, NPCCodex.NPCTypes.Player03));
                cutscene.AddReleaseEvent(new CutsceneEvents.SetVirtualHeight(40, NPCCodex.NPCTypes.Player04));

                if (cutscene.bFadeOnSetup == true)
                {
                    // These start states end with 2, where the earlier scenes pass 1.
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player01, new Cutscene.EntityState(new Vector2(1002f, 261f), 2, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 2));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player02, new Cutscene.EntityState(new Vector2(979f, 284f), 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 2));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player03, new Cutscene.EntityState(new Vector2(1011f, 297f), 0, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 2));
                    cutscene.denxStartState.Add(NPCCodex.NPCTypes.Player04, new Cutscene.EntityState(new Vector2(1041f, 276f), 3, Cutscene.EntityState.MovementColliderChange.TurnOnMovementCollision, 2));
                }
            }
            else
            {
                // The message is never shown to the player. This branch is only reached when no
                // branch matches the requested ID.
                throw new Exception("LOL bajsa ner dig föffan så lack försöker ladda kattscener som inte finns va lOLOLoll??!!");
            }
            // The ID is stored only after a branch has built the scene. The thrown case never
            // returns a cutscene.
            cutscene.enID = enID;
            return cutscene;
        }
    }
}

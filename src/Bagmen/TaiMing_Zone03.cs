/*
 * A scene controller that runs per-frame screen effects for one zone and reacts to numbered
 * instructions from script. OnInstruction only sets counters, flags and render objects. Update
 * then advances those counters each frame to fade a screen flash, ramp desaturation and run a
 * distortion rift. The rift ends by teleporting players between two copies of the area. Fields are
 * public and shared between the two methods. Render objects must exist before the counters that
 * use them are started: xScreenEffect and rcOverlayColor before a flash, xDistortions (created by
 * instruction 0 or 2) before the rift runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SoG;
using Watchers;

namespace Bagmen
{
    public class TaiMing_Zone03 : Bagman
    {
        /// <summary>
        /// Birds read only by instruction 6, which sends each of them off.
        /// </summary>
        public List<AmbientBird> lxBirds = new List<AmbientBird>();

        /// <summary>
        /// Frames since the rift was opened; reset to 0 by instructions 0, 2 and 7.
        /// </summary>
        public int iRiftCounter;
        /// <summary>
        /// 0 means no rift is running. 1 shifts players +10000 on Y when the rift completes, 2
        /// shifts them back by -10000.
        /// </summary>
        public int iRiftState;

        /// <summary>
        /// Current distortion strength, pushed to the renderer every rift frame and then decayed by
        /// 10% per frame.
        /// </summary>
        public float fDistortGrade;

        /// <summary>
        /// Used by instruction 1 with parameter 0, so it must be assigned before that instruction
        /// arrives.
        /// </summary>
        public FallingLeafEmitter_ZhamlaCutscene xFallingBlossomEffect;

        #region Screen Flash stuff
        /// <summary>
        /// Update writes this alpha on every flash frame without a null check, so it must be set
        /// before iScreenFlashCounter becomes positive.
        /// </summary>
        public StaticEnvironment xScreenEffect;
        public OverlayRenderComponent rcOverlayColor;
        /// <summary>
        /// 0 means idle. Instruction 1 sets it to 1, and Update then counts it up until the flash
        /// ends and resets it to 0.
        /// </summary>
        public int iScreenFlashCounter;
        #endregion


        #region grayscale flashback stuff
        /// <summary>
        /// The sign picks the ramp direction: positive counts up toward 0.9, negative counts down
        /// toward 1.0. Both stop once they pass 120 frames.
        /// </summary>
        public int iDesaturateCounter;
        #endregion


        public override void Update()
        {
            #region grayscale flashback control
            // The counter is incremented before use, so the first frame after it is set to 1
            // already has iLocalCounter 1, never 0.
            if (iScreenFlashCounter > 0)
            {
                iScreenFlashCounter++;
                int iLocalCounter = iScreenFlashCounter - 1;

                float fSwell = 4.0f;  // 4
                float fFlat = 2.0f;  // 2
                float fDecay = 8.0f;  // 8

                float fStart = 0.2f;
                float fPeak = 0.5f;

                // Swell phase, local frames 1 to 3: alpha rises by 0.2*n/4, giving 0.05, 0.1 and
                // 0.15.
                if (iLocalCounter < fSwell)
                {
                    xScreenEffect.xRenderComponent.fAlpha = fStart * (iLocalCounter / fSwell);
                }
                else if (iLocalCounter < fSwell + fFlat)
                {
                    // Flat phase, local frames 4 and 5: grade is 0 then 0.5. Screen alpha goes 0.2
                    // then 0.35, and the overlay goes 0 then 0.25.
                    int iMyCounter = iLocalCounter - (int)fSwell;

                    // iMyCounter is divided by a float, so this is real division rather than
                    // integer division.
                    float fGrade = (iMyCounter / fFlat);
                    xScreenEffect.xRenderComponent.fAlpha = fStart + (fPeak - fStart) * fGrade;
                    rcOverlayColor.fAlpha = (0.5f) * fGrade;
                }
                else if (iLocalCounter < fSwell + fFlat + fDecay)
                {
                    // Decay phase, local frames 6 to 13: screen alpha starts at fPeak (0.5) and
                    // falls by 1/16 per frame to 0.0625. The overlay is held at 0.
                    int iMyCounter = iLocalCounter - (int)(fSwell + fFlat);

                    float fGrade = (iMyCounter / fDecay);
                    xScreenEffect.xRenderComponent.fAlpha = fPeak - fPeak * fGrade;
                    rcOverlayColor.fAlpha = 0;
                }
                else
                {
                    // Local frame 14 ends the flash, and both alpha and counter return to idle.
                    iScreenFlashCounter = 0;
                    xScreenEffect.xRenderComponent.fAlpha = 0;
                }
            }

            // Example: counter 60 gives 1 - 0.1*0.5 = 0.95. At 120 the value reaches 0.9, then the
            // counter becomes 121 and the ramp stops, leaving 0.9.
            if (iDesaturateCounter > 0 && iDesaturateCounter <= 120)
            {
                Program.game.xRenderMaster.fDesaturatePostProcess = 1f - 0.1f * (iDesaturateCounter / 120f);
                iDesaturateCounter++;
            }
            else if (iDesaturateCounter < 0 && iDesaturateCounter >= -120)
            {
                // Example: counter -60 gives 0.9 + 0.1*0.5 = 0.95. At -120 it reaches 1.0, then
                // -121 stops further updates.
                Program.game.xRenderMaster.fDesaturatePostProcess = 0.9f + 0.1f * (-1 * iDesaturateCounter / 120f);
                iDesaturateCounter--;
            }
            #endregion
            #region distortion effect control
            // States 1 and 2 run the same timeline and differ only in which way players are moved
            // at frame 160.
            if (iRiftState == 1 || iRiftState == 2) // state of active distortion
            {
                if (Program.game.xRenderMaster.xDistortions != null)
                {
                    Program.game.xRenderMaster.xDistortions.fDistortGrade = fDistortGrade;
                    // Decay example: a grade of 0.03 multiplied by 0.9 each frame drops under
                    // 0.001 after 33 frames and is then snapped to exactly 0, so the multiply
                    // never runs on forever.
                    if (fDistortGrade > 0f)
                    {
                        fDistortGrade *= 0.9f;
                        if (fDistortGrade < 0.001f) fDistortGrade = 0;
                    }

                    iRiftCounter++;

                    // Rips fire at frames 10, 40, 130 and 150 of the timeline. The state is
                    // cleared at frame 160, so a rift produces these four rips once.
                    int iMod = iRiftCounter % 600;
                    if (iMod == 10 || iMod == 40 || iMod == 130 || iMod == 150)
                    {
                        float fBaseGrade = 0.02f;
                        if (iRiftCounter > 200)
                        {
                            float fInterimGrade = ((iRiftCounter - 200) / 200f);
                            if (fInterimGrade > 1f) fInterimGrade = 1f;
                            fBaseGrade *= (1 - fInterimGrade);
                        }

                        // With the base at 0.02, the new grade lies in [0.02, 0.04). The random
                        // offset moves the distortion pattern for each rip.
                        fDistortGrade = (float)CAS.RandomInVisual.NextDouble() * 0.02f + fBaseGrade;
                        Program.game.xRenderMaster.xDistortions.fDistortionOffset = (float)CAS.RandomInVisual.NextDouble();

                        // Weaker rips (below 0.035) play the quieter cue; stronger ones play the
                        // full cue.
                        if (fDistortGrade < 0.035f)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Time_ScreenRip_Subtle");
                        }
                        else
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Time_ScreenRip");
                        }
                    }

                    // Frame 160 completes the time shift. The sequence is: swap colliders, move
                    // players, re-enter the partition under the new position, then change audio.
                    if (iMod == 160)
                    {
                        #region fade-out components
                        TaiMing_TimeChangeBag xBag = Program.game._EntityMaster_GetBagmanOfType<TaiMing_TimeChangeBag>();
                        if (iRiftState == 1)
                        {
                            xBag.ChangeColliders(true);

                            #region move players 10000 units along Y
                            // Every player entity is moved, not just the local one, so all players
                            // arrive in the other copy of the area together.
                            foreach (PlayerView xPV in Program.game.dixPlayers.Values)
                            {
                                xPV.xEntity.xTransform.v2Pos.Y += 10000;
                            }
                            #endregion
                            #region update level partition as if it was really the past area
                            // The partition is picked from the local player's new position. If
                            // several partitions contain that point, each is entered in list order
                            // and the last one's area becomes the current bounds.
                            foreach (Level.LevelPartition xLP in Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions)
                            {
                                if (xLP.recPhysicalArea.Contains(Utility.Vector2ToPoint(Program.game.xLocalPlayer.xEntity.xTransform.v2Pos)))
                                {
                                    Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = xLP.recPhysicalArea;
                                    Program.game._Level_EnterPartition(xLP);
                                }
                            }
                            #endregion
                            #region activate "past" sounds
                            // Only the forward shift queues a song; the return shift below adjusts
                            // music volume instead.
                            Program.game.xSoundSystem.QueueSong("DalbedexTheme");
                            #endregion
                        }
                        else
                        {
                            xBag.ChangeColliders(false);

                            #region move players back 10000 units along Y
                            foreach (PlayerView xPV in Program.game.dixPlayers.Values)
                            {
                                xPV.xEntity.xTransform.v2Pos.Y -= 10000;
                            }
                            #endregion
                            #region update level partition as if it was really the present area
                            foreach (Level.LevelPartition xLP in Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions)
                            {
                                if (xLP.recPhysicalArea.Contains(Utility.Vector2ToPoint(Program.game.xLocalPlayer.xEntity.xTransform.v2Pos)))
                                {
                                    Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = xLP.recPhysicalArea;
                                    Program.game._Level_EnterPartition(xLP);
                                }
                            }
                            #endregion
                            #region adjust music volume
                            // Sets the music volume modifier to 1.0 with a step of 0.005.
                            Program.game.xSoundSystem.AdjustMusicToSpecificVolumeMod(1.0f, 0.005f);
                            #endregion
                        }
                        #region change pixelation effect
                        // Both directions end with the same pixelation transition and warp sound.
                        Program.game.xRenderMaster.xPlayfieldPassTransition = new RenderMaster.PixelationTransition_TimeChange(10, 40, 15, 10000, 0);

                        Program.game.xSoundSystem.PlayInterfaceCue("TimeWarpEffect_Standard");
                        #endregion
                        #endregion
                        // Clearing the state stops this block on later frames. xDistortions is
                        // left in place until instruction 7 removes it.
                        iRiftState = 0;
                    }
                }
            }
            #endregion
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            #region 0: OPEN RIFT
            // Instruction 0 starts the forward rift: state 1, counter reset, and a fresh
            // distortion controller with grade 0 so nothing shows until the first rip.
            if (byInstructionID == 0)
            {
                iRiftState = 1;
                iRiftCounter = 0;

                Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest5") { fDistortGrade = 0, bAutoMoveOffset = false, bEffectOn = true };

                // A full 640x360 black haze area is attached to the new controller.
                OverlayRenderComponent xAreaHaze = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black) { };
                Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(xAreaHaze);
            }
            #endregion
            #region 1: screen flashes / flashback tease?
            else if (byInstructionID == 1)
            {
                #region SIZOU DEATH
                // afParams[0] picks the sub-action; calling this instruction with an empty array
                // throws IndexOutOfRangeException. Sub-action 0 starts the desaturation ramp
                // toward 0.9 and the screen flash in the same frame.
                if (afParams[0] == 0)
                {
                    xFallingBlossomEffect.SizouKill();

                    iDesaturateCounter = 1;

                    iScreenFlashCounter = 1;
                }
                #endregion
                #region crowd reactions
                else if (afParams[0] == 1)
                {
                    // Sub-actions 1 to 4 each place a 120-frame chat bubble 30 units above a named
                    // NPC. The first two are offset 4 units right and the last two 4 units left.
                    Program.game._EntityMaster_AddWatcher(
                        new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_QuestMaster].xTransform.v2Pos + new Vector2(4f, -30f),
                        "SizouDeathCrowdReaction01", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets")
                        , true);
                }
                else if (afParams[0] == 2)
                {
                    Program.game._EntityMaster_AddWatcher(
                        new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_CollectorCKrono].xTransform.v2Pos + new Vector2(4f, -30f),
                        "SizouDeathCrowdReaction02", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets")
                        , true);
                }
                else if (afParams[0] == 3)
                {
                    Program.game._EntityMaster_AddWatcher(
                        new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_EmbassyKid_Adult].xTransform.v2Pos + new Vector2(-4f, -30f),
                        "SizouDeathCrowdReaction03", false, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets")
                        , true);
                }
                else if (afParams[0] == 4)
                {
                    Program.game._EntityMaster_AddWatcher(
                        new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_PriestFeit].xTransform.v2Pos + new Vector2(-4f, -30f),
                        "SizouDeathCrowdReaction04", false, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets")
                        , true);
                }
                #endregion
            }
            #endregion
            #region 2: TIME CHANGE
            else if (byInstructionID == 2)
            {
                // Same setup as instruction 0 but with state 2, so frame 160 moves players back by
                // -10000.
                iRiftState = 2;
                iRiftCounter = 0;

                Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest5") { fDistortGrade = 0, bAutoMoveOffset = false, bEffectOn = true };

                OverlayRenderComponent xAreaHaze = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black) { };
                Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(xAreaHaze);
            }
            #endregion
            #region 3: music: stop Song, swap to Mixes
            else if (byInstructionID == 3)
            {
                // The mix is started only when it is not already playing, so repeated calls do not
                // restart it.
                if (!Program.game.xSoundSystem.AreTheseMixCuesPlaying("TaiMing_Present", "TaiMing_Past"))
                {
                    Program.game.xSoundSystem.PlayMixCues("TaiMing_Present", "TaiMing_Past");
                }
            }
            #endregion
            #region 4: grayscale on
            else if (byInstructionID == 4)
            {
                // Starts the reverse ramp, taking desaturation from 0.9 back up to 1.0 over 120
                // frames.
                iDesaturateCounter = -1;
            }
            #endregion
            #region 5: start birdsong
            else if (byInstructionID == 5)
            {
                // The bird-chirp bagman is registered under key 1, which instruction 6 relies on
                // to find it.
                Program.game._EntityMaster_AddBagman(new PlayCueOnIntervals("RandomBirdchirp", 170, 300), 1);
            }
            #endregion
            #region 6: instruct birdsong bagman, make birds be in a flock to fly away
            else if (byInstructionID == 6)
            {
                // The lookup on key 1 is guarded, so instruction 6 works even when instruction 5
                // never ran.
                if (Program.game.xEntityMaster.dbyxBagmen.ContainsKey(1))
                {
                    Program.game.xEntityMaster.dbyxBagmen[1].OnInstruction(0, new float[] { });
                }

                foreach (AmbientBird xBirb in lxBirds)
                {
                    // Birds left of X = 570 are turned to fly left before leaving; the rest keep
                    // their current direction.
                    if (xBirb.xTransform.v2Pos.X < 570)
                    {
                        xBirb.v2TravelDirection = new Vector2(-1, 0);
                    }
                    xBirb.FlyAway();
                }
            }
            #endregion
            #region 7: CLEAR RIFT
            else if (byInstructionID == 7)
            {
                iRiftCounter = 0;
                iRiftState = 0; // clear

                // Dropping the controller removes the distortion. Resetting the state also stops
                // Update from touching it.
                Program.game.xRenderMaster.xDistortions = null;
            }
            #endregion
            #region 9: grayscale ON, MIX ON
            else if (byInstructionID == 9)
            {
                CAS.Flags.Add(FlagCodex.FlagID.RiptH24_Looked);

                // Desaturation is set to 1 immediately, with no ramp, which also overrides any
                // ramp in progress until that ramp's next frame.
                Program.game.xRenderMaster.fDesaturatePostProcess = 1f;

                if (!Program.game.xSoundSystem.AreTheseMixCuesPlaying("TaiMing_Present", "TaiMing_Past"))
                {
                    Program.game.xSoundSystem.PlayMixCues("TaiMing_Present", "TaiMing_Past");
                }
                else if (Program.game.xSoundSystem.fMixTrackCrossfade > 0f)
                {
                    Program.game.xSoundSystem.iMixTrackFadeDirection = -1;
                }
            }
            #endregion
            #region 20: shrine flashback -- SIZODRIFT VO
            else if (byInstructionID == 20)
            {
            }
            #endregion
            #region 25: RELIC SHRINE REWARD - Shiidu
            else if (byInstructionID == 25)
            {
                // Gives the local player a shield item through an item-get watcher.
                Program.game._Item_CreateItemGetWatcher(CAS.LocalPlayer, ItemCodex.ItemTypes._Shield_Shiidu, 60, 0);
            }
            #endregion
            #region 30: SHRINE FLASHBACK
            else if (byInstructionID == 30)
            {
                // Shrine bubbles sit directly on each NPC's position with no offset. Unlike the
                // crowd bubbles, they pass true as the seventh argument.
                if (afParams[0] == 0)
                {
                    Program.game._EntityMaster_AddWatcher(
                        new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Halloween_Treat].xTransform.v2Pos,
                        "TaiMing_ShrineFlashback_Bubble01", true, 120, -1, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets")
                        , true);
                }
                else if (afParams[0] == 1)
                {
                    Program.game._EntityMaster_AddWatcher(
                        new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_PadawanAnkin].xTransform.v2Pos,
                        "TaiMing_ShrineFlashback_Bubble02", false, 120, -1, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets")
                        , true);
                }
                else if (afParams[0] == 2)
                {
                    Program.game._EntityMaster_AddWatcher(
                        new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Halloween_Trick].xTransform.v2Pos,
                        "TaiMing_ShrineFlashback_Bubble03", true, 120, -1, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets")
                        , true);
                }
                else if (afParams[0] == 3)
                {
                    Program.game._EntityMaster_AddWatcher(
                        new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Halloween_Treat].xTransform.v2Pos,
                        "TaiMing_ShrineFlashback_Bubble04", true, 120, -1, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets")
                        , true);
                }
                else if (afParams[0] == 4)
                {
                    Program.game._EntityMaster_AddWatcher(
                        new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_PadawanAnkin].xTransform.v2Pos,
                        "TaiMing_ShrineFlashback_Bubble05", true, 120, -1, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets")
                        , true);
                }
                else if (afParams[0] == 5)
                {
                    Program.game._EntityMaster_AddWatcher(
                        new ArbitraryChatBubble(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Halloween_Treat].xTransform.v2Pos,
                        "TaiMing_ShrineFlashback_Bubble06", true, 120, -1, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets")
                        , true);
                }
            }
            #endregion
        }
    }
}

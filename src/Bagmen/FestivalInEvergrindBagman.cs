/*
 * Scripts the festival level's ambient activity once per frame and reacts to numbered
 * instructions. Update plays or stops a background cue based on the level bounds. It then advances
 * several independent counter-driven sequences: a looping Biggs and Wedge scene, a photographer
 * countdown that can trigger a Steam screenshot, a repeating rooftop conversation, and a volcano
 * animation cycle. It also pulls players onto nearby fixed points. The *Says helpers fill chat
 * bubbles and return a frame count that the sequences use as their next wait. OnAdd,
 * CreateChatBubbles and the assignment of xBiggs, xWedge, xVolcano and both AI fields must all
 * happen before Update or OnInstruction use them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using SoG;
using Watchers;
using Achievements.Watchers;
using Tools;

namespace Bagmen
{
    public class FestivalInEvergrindBagman : Bagman
    {
        DelegateRenderComponent rcDel;
        public FestivalFishingGameBagman xFishingBag;
        public FestivalRunningGameBagman xRunningBag;
        public FestivalStrengthGameBagman xStrengthBag;

        /// <summary>
        /// Volcano cycle: state 0 waits 300 frames and then switches to animation 1, state 1 waits
        /// 120 frames and then switches to animation 3. State -1 is set once all three minigames
        /// are complete; neither branch handles it, so the cycle stops.
        /// </summary>
        public int iVolcanoState = 0;
        public int iVolcanoCounter = 0;

        /// <summary>
        /// Both AIs are switched on and off by instructions 0 and 1, and their photo spots are
        /// swapped by instructions 12 and 13.
        /// </summary>
        public Behaviours.DalbedexMarinoFestivalAI xMarinoAI;
        public Behaviours.DalbedexMarinoFestivalAI xDalbedexAI;

        /// <summary>
        /// Update dereferences this every frame, so it must be assigned before the first Update.
        /// </summary>
        public SortedAnimated xVolcano;

        /// <summary>
        /// Full-screen 640x360 overlay created once in OnAdd. It is reused as the black fade by
        /// instructions 8, 9, 10 and 16, and as the white flash when a photo is taken.
        /// </summary>
        OverlayRenderComponent rcDarkOverlay;

        ChatbubbleRendercomponent xChatBubbleBiggs;
        ChatbubbleRendercomponent xChatBubbleWedge;

        /// <summary>
        /// Update moves these two NPCs by writing v2Pos directly, then copies the result into
        /// v2ServerPos at the end of the scene code.
        /// </summary>
        public NPC xBiggs;
        public NPC xWedge;

        /// <summary>
        /// Non-null exactly while Update considers the ambience to be playing; it is set back to
        /// null when stopped so it can restart later.
        /// </summary>
        public SoundSystem.CueWrapper cueBackgroundAmbience;

        #region BiggsWedgeScene

        /// <summary>
        /// Even states 0, 2, 4 and 6 are dialogue stages whose counter counts down. Odd states 1,
        /// 3, 5 and 7 are walking stages whose counter counts up. The order 0→1→2→3→4→5→6→7→0 loops
        /// forever. State 100, set by instruction 6, matches no branch and freezes the scene.
        /// </summary>
        public int iBiggsWedgeState = 0;
        /// <summary>
        /// Within a dialogue stage, this is the index of the line being spoken; it is incremented
        /// each time the counter expires.
        /// </summary>
        public int iBiggsWedgeSubState = 0;
        public int iBiggsWedgeCounter = 0;
        /// <summary>
        /// Set at photo frame 85 only when the local player stands inside the photo area; it
        /// decides whether a screenshot is taken and whether the HUD is restored.
        /// </summary>
        public bool bGonnaTakePhoto = false;

        #endregion

        /// <summary>
        /// 0 is idle, 1 is the five-step countdown and 2 is the shot sequence; instruction 11 moves
        /// it from 0 to 1.
        /// </summary>
        public int iPhotoState = 0;
        public int iPhotoCounter = 0;
        /// <summary>
        /// Counts frames spent waiting for the screenshot; after 60 it clears the wait flag so the
        /// sequence cannot stall forever.
        /// </summary>
        public int iPhotoStuckCounter = 0;
        ChatbubbleRendercomponent xChatBubblePhoto;

        public int iTalkOnCafeRoofCounter = 0;
        public int iTalkOnCafeRoofState = 0; 

        ChatbubbleRendercomponent xChatBubbleMadeleine;
        ChatbubbleRendercomponent xChatBubbleSilvia;

        public FestivalInEvergrindBagman()
        {
            
        }

        /// <summary>
        /// Creates the shared overlay only on the first call, so later calls keep the instance that
        /// watchers and render layers may already hold.
        /// </summary>
        public override void OnAdd()
        {
            if (rcDarkOverlay == null)
            {
                rcDarkOverlay = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
            }

        }

        /// <summary>
        /// Builds five bubbles. Each one is anchored to the transform of a named entity looked up
        /// in denxNamedEntities and registered above sorted rendering, with popup 80, display 0 and
        /// width 120. The "Let's go!" text is replaced by the *Says methods before a line is shown.
        /// This must run after those entities exist and before Update, which calls Update on every
        /// bubble.
        /// </summary>
        public void CreateChatBubbles()
        {
            xChatBubbleWedge = new ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Collector_Wedge].xTransform, "Let's go!");
            Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xChatBubbleWedge);
            xChatBubbleWedge.xBubble.iPopupTimer = 80;
            xChatBubbleWedge.xBubble.iDisplayTimer = 0;
            xChatBubbleWedge.iMaxWidth = 120;
            // Only Wedge's bubble is nudged 4 pixels left.
            xChatBubbleWedge.v2OffsetRenderPos = new Vector2(-4.0f, 0f);

            xChatBubbleBiggs = new ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Collector_Biggs].xTransform, "Let's go!");
            Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xChatBubbleBiggs);
            xChatBubbleBiggs.xBubble.iPopupTimer = 80;
            xChatBubbleBiggs.xBubble.iDisplayTimer = 0;
            xChatBubbleBiggs.iMaxWidth = 120;

            xChatBubblePhoto = new ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Photographer].xTransform, "Let's go!");
            Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xChatBubblePhoto);
            xChatBubblePhoto.xBubble.iPopupTimer = 80;
            xChatBubblePhoto.xBubble.iDisplayTimer = 0;
            xChatBubblePhoto.iMaxWidth = 120;

            xChatBubbleMadeleine = new ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Madeleine].xTransform, "Let's go!");
            Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xChatBubbleMadeleine);
            xChatBubbleMadeleine.xBubble.iPopupTimer = 80;
            xChatBubbleMadeleine.xBubble.iDisplayTimer = 0;
            xChatBubbleMadeleine.iMaxWidth = 120;

            xChatBubbleSilvia = new ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Silvia].xTransform, "Let's go!");
            Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xChatBubbleSilvia);
            xChatBubbleSilvia.xBubble.iPopupTimer = 80;
            xChatBubbleSilvia.xBubble.iDisplayTimer = 0;
            xChatBubbleSilvia.iMaxWidth = 120;


            // Silvia's and the photographer's bubbles keep the default side.
            xChatBubbleMadeleine.bRenderOnLeft = true;
            xChatBubbleBiggs.bRenderOnLeft = true;
            xChatBubbleWedge.bRenderOnLeft = true;
        }

        /// <summary>
        /// Tests the local player's position against rectangles in order and decides whether
        /// WedgeSays and BiggsSays should hide their bubble; true means hide. Strip (17,293,811,49)
        /// gives true unless byAnimationDirection is 2. The regions (17,342,811,165),
        /// (17,507,717,38) and (17,418,710,125) give false. Box (734,507,134,58) gives true unless
        /// the direction is 3 or 0. Anywhere else gives true. Example: a player at (400,400) falls
        /// in the second region, so this returns false and the bubble shows.
        /// </summary>
        private bool ShouldBiggsChat()
        {
            bool bShouldChat = false;
            if (new Rectangle(17, 293, 811, 49).Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
            {
                if (CAS.LocalPlayer.xEntity.byAnimationDirection != 2)
                {
                    bShouldChat = true;
                }
            }
            else if (!new Rectangle(17, 342, 811, 165).Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
            {
                if (!new Rectangle(17, 507, 717, 38).Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                {
                    if (!new Rectangle(17, 418, 710, 125).Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                    {
                        if (new Rectangle(734, 507, 134, 58).Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                        {
                            if (CAS.LocalPlayer.xEntity.byAnimationDirection != 3 && CAS.LocalPlayer.xEntity.byAnimationDirection != 0)
                            {
                                bShouldChat = true;
                            }
                        }
                        else
                        {
                            bShouldChat = true;
                        }
                    }
                }
            }

            return bShouldChat;
        }

        /// <summary>
        /// Shows a rooftop line for Silvia and returns its display duration in frames. It returns 0
        /// and shows nothing when the local player is outside (933,600,443,348). The duration is
        /// the override if given; otherwise it is 60 plus 2 frames per character, or 8 per
        /// character when the text is translated and the "InMenuDescription" font category exists.
        /// Example: an untranslated 20-character line gives 60+40=100.
        /// </summary>
        public int SilviaSays(string sStringID, int iTimerOverride = -1)
        {
            if (!new Rectangle(933, 600, 443, 348).Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
            {
                return 0;
            }

            string sSay = CAS.GetLibraryText("DialogueSnippets", sStringID);
            bool bIsTranslated = CAS.TranslationExists("DialogueSnippets", sStringID);

            if (iTimerOverride != -1)
            {
                xChatBubbleSilvia.xBubble.iPopupTimer = iTimerOverride;
            }
            else
            {
                xChatBubbleSilvia.xBubble.iPopupTimer = 60 + sSay.Length * ((bIsTranslated && FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription") == true) ? 8 : 2);
            }

            xChatBubbleSilvia.xBubble.sMessage = sSay;
            xChatBubbleSilvia.bTranslated = bIsTranslated;
            // The message and translation flag are assigned before RefreshBubble so the refresh
            // works from the new text.
            xChatBubbleSilvia.RefreshBubble();

            return xChatBubbleSilvia.xBubble.iPopupTimer;
        }

        /// <summary>
        /// Same region gate and duration formula as SilviaSays, applied to Madeleine's bubble.
        /// </summary>
        public int MadeleineSays(string sStringID, int iTimerOverride = -1)
        {
            if (!new Rectangle(933, 600, 443, 348).Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
            {
                return 0;
            }

            string sSay = CAS.GetLibraryText("DialogueSnippets", sStringID);
            bool bIsTranslated = CAS.TranslationExists("DialogueSnippets", sStringID);

            if (iTimerOverride != -1)
            {
                xChatBubbleMadeleine.xBubble.iPopupTimer = iTimerOverride;
            }
            else
            {
                // Here the 8-per-character cost depends on both the font and whether the text
                // is translated.
                xChatBubbleMadeleine.xBubble.iPopupTimer = 60 + sSay.Length * ((bIsTranslated && FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription") == true) ? 8 : 2);
            }

            xChatBubbleMadeleine.xBubble.sMessage = sSay;
            xChatBubbleMadeleine.RefreshBubble();
            xChatBubbleMadeleine.bTranslated = bIsTranslated;

            return xChatBubbleMadeleine.xBubble.iPopupTimer;
        }

        /// <summary>
        /// Shows a photographer line with no position gate. With bDontUseLibrary the raw sStringID
        /// is shown as text and treated as untranslated; the countdown digits use this with a
        /// 40-frame override.
        /// </summary>
        public int PhotoSays(string sStringID, int iTimerOverride = -1, bool bDontUseLibrary = false)
        {
            string sSay = CAS.GetLibraryText("DialogueSnippets", sStringID);
            bool bIsTranslated = CAS.TranslationExists("DialogueSnippets", sStringID);

            if (bDontUseLibrary == true)
            {
                bIsTranslated = false;
                sSay = sStringID;
            }

            if (iTimerOverride != -1)
            {
                xChatBubblePhoto.xBubble.iPopupTimer = iTimerOverride;
            }
            else
            {
                xChatBubblePhoto.xBubble.iPopupTimer = 60 + sSay.Length * ((bIsTranslated && FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription") == true) ? 8 : 2);
            }

            xChatBubblePhoto.xBubble.sMessage = sSay;
            xChatBubblePhoto.RefreshBubble();
            xChatBubblePhoto.bTranslated = bIsTranslated;

            return xChatBubblePhoto.xBubble.iPopupTimer;
        }

        /// <summary>
        /// Shows Wedge's line unless it should be hidden, and returns the same duration either way
        /// so the scene's timing does not depend on visibility. Hiding happens when ShouldBiggsChat
        /// is true, during a cutscene or dialogue, or when the player is left of Biggs and more
        /// than 320 units from him. Biggs's position is used here even though Wedge speaks.
        /// Example: a hidden untranslated 25-character line still returns 60+50=110.
        /// </summary>
        public int WedgeSays(string sStringID, int iTimerOverride = -1, bool bDontUseLibrary = false)
        {
            string sSay = CAS.GetLibraryText("DialogueSnippets", sStringID);
            bool bIsTranslated = CAS.TranslationExists("DialogueSnippets", sStringID);

            if (bDontUseLibrary == true)
            {
                bIsTranslated = false;
                sSay = sStringID;
            }

            // ShouldBiggsChat is evaluated fresh each call, so visibility can change between
            // consecutive lines as the player moves.
            bool bBiggsShouldSayItInstead = ShouldBiggsChat();
            if (bBiggsShouldSayItInstead || 
                (Program.game.xCutsceneMaster.bInCutscene == true || Program.game.xDialogueSystem.bInDialogue == true ||
                (CAS.LocalPlayer.xEntity.xTransform.v2Pos.X < xBiggs.xTransform.v2Pos.X && Vector2.Distance(CAS.LocalPlayer.xEntity.xTransform.v2Pos, xBiggs.xTransform.v2Pos) > 320f)))
            {
                if (iTimerOverride == -1)
                {
                    return 60 + sSay.Length * ((bIsTranslated && FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription") == true) ? 8 : 2);
                }
                else
                {
                    return iTimerOverride;
                }
            }

            if (iTimerOverride != -1)
            {
                xChatBubbleWedge.xBubble.iPopupTimer = iTimerOverride;
            }
            else
            {
                xChatBubbleWedge.xBubble.iPopupTimer = 60 + sSay.Length * ((bIsTranslated && FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription") == true) ? 8 : 2);
            }

            xChatBubbleWedge.xBubble.sMessage = sSay;
            xChatBubbleWedge.RefreshBubble();
            xChatBubbleWedge.bTranslated = bIsTranslated;

            return xChatBubbleWedge.xBubble.iPopupTimer;
        }

        /// <summary>
        /// Identical hiding rules and return value as WedgeSays, but for Biggs's bubble and always
        /// with a library lookup.
        /// </summary>
        public int BiggsSays(string sStringID, int iTimerOverride = -1)
        {
            string sSay = CAS.GetLibraryText("DialogueSnippets", sStringID);
            bool bIsTranslated = CAS.TranslationExists("DialogueSnippets", sStringID);

            bool bBiggsShouldSayItInstead = ShouldBiggsChat();
            if (bBiggsShouldSayItInstead ||
                (Program.game.xCutsceneMaster.bInCutscene == true || Program.game.xDialogueSystem.bInDialogue == true ||
                (CAS.LocalPlayer.xEntity.xTransform.v2Pos.X < xBiggs.xTransform.v2Pos.X && Vector2.Distance(CAS.LocalPlayer.xEntity.xTransform.v2Pos, xBiggs.xTransform.v2Pos) > 320f)))
            {
                if (iTimerOverride == -1)
                {
                    return 60 + sSay.Length * ((bIsTranslated && FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription") == true) ? 8 : 2);
                }
                else
                {
                    return iTimerOverride;
                }
            }

            if (iTimerOverride != -1)
            {
                xChatBubbleBiggs.xBubble.iPopupTimer = iTimerOverride;
            }
            else
            {
                xChatBubbleBiggs.xBubble.iPopupTimer = 60 + sSay.Length * ((bIsTranslated && FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription") == true) ? 8 : 2);
            }

            xChatBubbleBiggs.xBubble.sMessage = sSay;
            xChatBubbleBiggs.RefreshBubble();
            xChatBubbleBiggs.bTranslated = bIsTranslated;

            return xChatBubbleBiggs.xBubble.iPopupTimer;
        }

        /// <summary>
        /// Runs every sequence once per frame in a fixed order: ambience, Biggs and Wedge scene,
        /// photographer, rooftop talk, volcano, and player snapping. The photo wait branch returns
        /// early, which skips everything after it for that frame.
        /// </summary>
        public override void Update()
        {
            // The cue starts once while the current level bounds begin left of X 19000 and is
            // stopped and cleared at or beyond it, so coming back restarts it. The barrier's
            // target in instructions 14 and 15 lies at X 19412, past this threshold.
            if (Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds.X < 19000)
            {
                if (cueBackgroundAmbience == null)
                {
                    cueBackgroundAmbience = Program.game.xSoundSystem.PlayTrackableInterfaceCue("FestivalAmbience");
                }
            }
            else if (cueBackgroundAmbience != null)
            {
                cueBackgroundAmbience.Stop();
                cueBackgroundAmbience = null;
            }


            // These two bubbles are updated every frame whatever the scene state is, including the
            // frozen state 100.
            xChatBubbleBiggs.Update();
            xChatBubbleWedge.Update();
            // Dialogue stage: when the counter reaches zero, the next line is shown and the
            // counter becomes its duration plus a pause. Because the counter starts at 0, the
            // first line fires on the first frame. Example: a 110-frame line plus 30 waits 140
            // frames. Substate 8 hands over to walking state 1.
            if (iBiggsWedgeState == 0)
            {
                iBiggsWedgeCounter--;

                if (iBiggsWedgeCounter <= 0)
                {
                    xChatBubbleBiggs.iMaxWidth = 90;
                    xChatBubbleWedge.iMaxWidth = 90;

                    iBiggsWedgeSubState++;
                    if (iBiggsWedgeSubState == 1)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeFirst01") + 30;
                    }
                    else if (iBiggsWedgeSubState == 2)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeFirst02") + 30;
                    }
                    else if (iBiggsWedgeSubState == 3)
                    {
                        iBiggsWedgeCounter = BiggsSays("FestivalBiggsWedgeFirst03") + 5;
                    }
                    else if (iBiggsWedgeSubState == 4)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeFirst04") + 60;
                    }
                    else if (iBiggsWedgeSubState == 5)
                    {
                        iBiggsWedgeCounter = BiggsSays("FestivalBiggsWedgeFirst05") + 30;
                    }
                    else if (iBiggsWedgeSubState == 6)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeFirst06") + 15;
                    }
                    else if (iBiggsWedgeSubState == 7)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeFirst07") + 30;
                    }
                    else if (iBiggsWedgeSubState == 8)
                    {
                        iBiggsWedgeCounter = 0;
                        iBiggsWedgeState = 1;
                        iBiggsWedgeSubState = 0;
                    }
                }
            }
            else if (iBiggsWedgeState == 1 || iBiggsWedgeState == 5)
            {
                iBiggsWedgeCounter++;

                if (iBiggsWedgeSubState == 0)
                {
                    if (iBiggsWedgeCounter >= 1)
                    {
                        if (xWedge.xTransform.v2Pos.X < 720)
                        {
                            xWedge.xRenderComponent.SwitchAnimation(105);
                            xWedge.xTransform.v2Pos.X += 2;

                            if (xWedge.xTransform.v2Pos.X >= 720)
                            {
                                xWedge.xRenderComponent.SwitchAnimation(109);
                                xBiggs.xRenderComponent.SwitchAnimation(2);
                            }
                        }
                        else
                        {
                            // The stage only advances after Wedge's active animation reads 1
                            // following the switch to 109. The increment turns state 1 into 2 and
                            // state 5 into 6, which is why both states can share this branch.
                            if (xWedge.xRenderComponent.iActiveAnimation == 1)
                            {
                                xWedge.xRenderComponent.SwitchAnimation(0);
                                iBiggsWedgeState++;
                                iBiggsWedgeSubState = 0;
                                iBiggsWedgeCounter = 0;

                                xChatBubbleBiggs.bRenderOnLeft = true;
                                xChatBubbleWedge.bRenderOnLeft = true;
                            }
                        }
                    }

                    // This runs after a possible state change in the same frame; the counter was
                    // just reset to 0, so Biggs is not moved on that frame.
                    if (iBiggsWedgeCounter >= 9)
                    {
                        if (xBiggs.xTransform.v2Pos.X < 725)
                        {
                            xBiggs.xRenderComponent.SwitchAnimation(105);
                            xBiggs.xTransform.v2Pos.X += 2.25f;

                            if (xBiggs.xTransform.v2Pos.X >= 725)
                            {
                                xBiggs.xRenderComponent.SwitchAnimation(109);
                            }
                        }
                        else
                        {
                            if (xBiggs.xRenderComponent.iActiveAnimation == 1)
                            {
                                xBiggs.xRenderComponent.SwitchAnimation(3);
                            }
                        }
                    }
                }
            }
            else if (iBiggsWedgeState == 2)
            {
                iBiggsWedgeCounter--;
                if (iBiggsWedgeSubState >= 12)
                {
                    xWedge.xRenderComponent.SwitchAnimation(107);
                    xWedge.xTransform.v2Pos.X -= 2;
                }

                if (iBiggsWedgeCounter <= 0)
                {
                    xChatBubbleBiggs.iMaxWidth = 120;
                    xChatBubbleWedge.iMaxWidth = 120;

                    iBiggsWedgeSubState++;
                    if (iBiggsWedgeSubState == 1)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeSecond01") + 30;
                    }
                    else if (iBiggsWedgeSubState == 2)
                    {
                        iBiggsWedgeCounter = BiggsSays("FestivalBiggsWedgeSecond02") + 10;
                    }
                    else if (iBiggsWedgeSubState == 3)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeSecond03") + 30;
                    }
                    else if (iBiggsWedgeSubState == 4)
                    {
                        iBiggsWedgeCounter = BiggsSays("FestivalBiggsWedgeSecond04") + 10;
                    }
                    else if (iBiggsWedgeSubState == 5)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeSecond05") + 40;
                    }
                    else if (iBiggsWedgeSubState == 6)
                    {
                        iBiggsWedgeCounter = BiggsSays("FestivalBiggsWedgeSecond06") + 15;
                    }
                    else if (iBiggsWedgeSubState == 7)
                    {
                        iBiggsWedgeCounter = BiggsSays("FestivalBiggsWedgeSecond07") + 10;
                    }
                    else if (iBiggsWedgeSubState == 8)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeSecond08") + 60;
                    }
                    else if (iBiggsWedgeSubState == 9)
                    {
                        // Substates 9 to 11 show the literal text "3", "2" and "1" for 15 frames
                        // each, with no pause between them.
                        iBiggsWedgeCounter = WedgeSays("3", 15, true);
                    }
                    else if (iBiggsWedgeSubState == 10)
                    {
                        iBiggsWedgeCounter = WedgeSays("2", 15, true);
                    }
                    else if (iBiggsWedgeSubState == 11)
                    {
                        iBiggsWedgeCounter = WedgeSays("1", 15, true);
                    }
                    else if (iBiggsWedgeSubState == 12)
                    {
                        // The line is shown, but the returned duration is discarded and the wait
                        // is fixed at 40 frames.
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeSecond09"); 
                        iBiggsWedgeCounter = 40;
                    }
                    else if (iBiggsWedgeSubState == 13)
                    {
                        iBiggsWedgeCounter = 40;
                        xBiggs.xRenderComponent.SwitchAnimation(3);
                        
                        WedgeSays("FestivalBiggsWedgeSecond10");
                    }
                    else if (iBiggsWedgeSubState == 14)
                    {
                        iBiggsWedgeCounter = 0;
                        iBiggsWedgeState = 3;
                        iBiggsWedgeSubState = 0;
                    }
                }
            }
            else if (iBiggsWedgeState == 3)
            {
                iBiggsWedgeCounter++;

                if (iBiggsWedgeSubState == 0)
                {
                    if (iBiggsWedgeCounter >= 0)
                    {
                        if (xWedge.xTransform.v2Pos.X > 140)
                        {
                            xWedge.xRenderComponent.SwitchAnimation(107);
                            xWedge.xTransform.v2Pos.X -= 2;

                            if (xWedge.xTransform.v2Pos.X <= 140)
                            {
                                xWedge.xRenderComponent.SwitchAnimation(111);
                                // Wedge's arrival also switches Biggs to animation 2. If Biggs is
                                // still moving, his walking branch sets 107 again on the next
                                // frame.
                                xBiggs.xRenderComponent.SwitchAnimation(2);
                            }
                        }
                        else
                        {
                            if (xWedge.xRenderComponent.iActiveAnimation == 3)
                            {
                                xWedge.xRenderComponent.SwitchAnimation(0);
                                iBiggsWedgeState = 4;
                                iBiggsWedgeSubState = 0;
                                iBiggsWedgeCounter = 0;
                            }
                        }
                    }

                    if (iBiggsWedgeCounter >= 0)
                    {
                        if (xBiggs.xTransform.v2Pos.X > 147)
                        {
                            xBiggs.xTransform.v2Pos.X -= 3;

                            if (xBiggs.xTransform.v2Pos.X <= 147)
                            {
                                xBiggs.xRenderComponent.SwitchAnimation(111);
                            }
                            else
                            {
                                xBiggs.xRenderComponent.SwitchAnimation(107);
                            }
                        }
                        else
                        {
                            if (xBiggs.xRenderComponent.iActiveAnimation == 3)
                            {
                                xBiggs.xRenderComponent.SwitchAnimation(1);
                            }
                        }
                    }
                }
            }
            else if (iBiggsWedgeState == 4)
            {
                iBiggsWedgeCounter--;

                if (iBiggsWedgeCounter <= 0)
                {
                    xChatBubbleBiggs.iMaxWidth = 90;
                    xChatBubbleWedge.iMaxWidth = 90;

                    iBiggsWedgeSubState++;
                    if (iBiggsWedgeSubState == 1)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeThird01") + 30;
                    }
                    else if (iBiggsWedgeSubState == 2)
                    {
                        iBiggsWedgeCounter = BiggsSays("FestivalBiggsWedgeThird02") + 10;
                    }
                    else if (iBiggsWedgeSubState == 3)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeThird03") + 15;
                    }
                    else if (iBiggsWedgeSubState == 4)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeThird04") + 30;
                    }
                    else if (iBiggsWedgeSubState == 5)
                    {
                        iBiggsWedgeCounter = BiggsSays("FestivalBiggsWedgeThird05") - 30;
                    }
                    else if (iBiggsWedgeSubState == 6)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeThird06") + 30;
                    }
                    else if (iBiggsWedgeSubState == 7)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeThird07") - 30;
                    }
                    else if (iBiggsWedgeSubState == 8)
                    {
                        iBiggsWedgeCounter = BiggsSays("FestivalBiggsWedgeThird07b");
                    }
                    else if (iBiggsWedgeSubState == 9)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeThird08") + 30;
                    }
                    else if (iBiggsWedgeSubState == 10)
                    {
                        iBiggsWedgeCounter = BiggsSays("FestivalBiggsWedgeThird09") + 30;
                    }
                    else if (iBiggsWedgeSubState == 11)
                    {
                        iBiggsWedgeCounter = 0;
                        iBiggsWedgeState = 5;
                        iBiggsWedgeSubState = 0;
                    }
                }
            }
            else if (iBiggsWedgeState == 6)
            {
                iBiggsWedgeCounter--;

                if (iBiggsWedgeCounter <= 0)
                {
                    iBiggsWedgeSubState++;
                    xChatBubbleBiggs.iMaxWidth = 120;
                    xChatBubbleWedge.iMaxWidth = 120;
                    
                    if (iBiggsWedgeSubState == 1)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeFourth01") + 30;
                    }
                    else if (iBiggsWedgeSubState == 2)
                    {
                        iBiggsWedgeCounter = BiggsSays("FestivalBiggsWedgeFourth02") + 10;
                    }
                    else if (iBiggsWedgeSubState == 3)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeFourth03") + 15;
                    }
                    else if (iBiggsWedgeSubState == 4)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeFourth04") + 30;
                    }
                    else if (iBiggsWedgeSubState == 5)
                    {
                        iBiggsWedgeCounter = BiggsSays("FestivalBiggsWedgeFourth05") + 30;
                    }
                    else if (iBiggsWedgeSubState == 6)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeFourth06") + 30;
                    }
                    else if (iBiggsWedgeSubState == 7)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeFourth07") + 30;
                    }
                    else if (iBiggsWedgeSubState == 8)
                    {
                        // The dots emote is given Biggs's own transform, so it follows him with a
                        // (4,-30) offset instead of staying where it spawned.
                        SortedAnimated xEmote = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Dots, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                        xEmote.xRenderComponent.xTransform = xBiggs.xTransform;
                        xEmote.xRenderComponent.v2OffsetRenderPos = new Vector2(4.0f, -30.0f);

                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeFourth08");
                    }
                    else if (iBiggsWedgeSubState == 9)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeFourth09") + 30;
                    }
                    else if (iBiggsWedgeSubState == 10)
                    {
                        iBiggsWedgeCounter = WedgeSays("FestivalBiggsWedgeFourth10");
                    }
                    else if (iBiggsWedgeSubState == 11)
                    {
                        xBiggs.xRenderComponent.SwitchAnimation(100);
                        iBiggsWedgeCounter = 80;
                    }
                    else if (iBiggsWedgeSubState == 12)
                    {
                        iBiggsWedgeCounter = 0;
                        iBiggsWedgeState = 7;
                        iBiggsWedgeSubState = 0;
                    }
                }
            }
            else if (iBiggsWedgeState == 7)
            {
                iBiggsWedgeCounter++;

                if (iBiggsWedgeSubState == 0)
                {
                    if (iBiggsWedgeCounter >= 0)
                    {
                        if (xWedge.xTransform.v2Pos.X > 140)
                        {
                            xWedge.xRenderComponent.SwitchAnimation(107);
                            xWedge.xTransform.v2Pos.X -= 2;

                            if (xWedge.xTransform.v2Pos.X <= 140)
                            {
                                xWedge.xRenderComponent.SwitchAnimation(111);
                                xBiggs.xRenderComponent.SwitchAnimation(2);
                            }
                        }
                        else
                        {
                            if (xWedge.xRenderComponent.iActiveAnimation == 3)
                            {
                                xWedge.xRenderComponent.SwitchAnimation(0);
                                iBiggsWedgeState = 0;
                                iBiggsWedgeSubState = 0;
                                iBiggsWedgeCounter = 0;
                            }
                        }
                    }

                    if (iBiggsWedgeCounter >= 20)
                    {
                        if (xBiggs.xTransform.v2Pos.X > 147)
                        {
                            xBiggs.xRenderComponent.SwitchAnimation(107);
                            xBiggs.xTransform.v2Pos.X -= 2.3f;

                            if (xBiggs.xTransform.v2Pos.X <= 147)
                            {
                                xBiggs.xRenderComponent.SwitchAnimation(111);
                            }
                        }
                        else
                        {
                            if (xBiggs.xRenderComponent.iActiveAnimation == 3)
                            {
                                xBiggs.xRenderComponent.SwitchAnimation(1);
                            }
                        }
                    }
                }
            }

            // The scene code only changed v2Pos, so both NPCs' v2ServerPos is copied from it every
            // frame.
            xWedge.xTransform.v2ServerPos = xWedge.xTransform.v2Pos;
            xBiggs.xTransform.v2ServerPos = xBiggs.xTransform.v2Pos;

            xChatBubblePhoto.Update();
            // Countdown: on counters 1, 61, 121, 181 and 241 it shows 5-counter/60, which gives
            // "5", "4", "3", "2" and "1". At 241 the counter has passed (5-1)*60=240, so the
            // photographer switches to animation 1 and the shot sequence begins.
            if (iPhotoState == 1)
            {
                iPhotoCounter++;

                int iCountdown = 5;
                if (iPhotoCounter % 60 == 1)
                {
                    PhotoSays((iCountdown - (iPhotoCounter / 60)).ToString(), 40, true);

                    if (iPhotoCounter >= (iCountdown - 1) * 60)
                    {
                        (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Photographer] as NPC).xRenderComponent.SwitchAnimation(1);
                        iPhotoState = 2;
                        iPhotoCounter = 0;
                    }
                }
            }
            else if (iPhotoState == 2)
            {
                iPhotoCounter++;

                if (iPhotoCounter == 60)
                {
                    // Next(3) yields 0 to 2, so one of three suffixes 01 to 03 is chosen.
                    int iChat = CAS.RandomInVisual.Next(3) + 1;
                    string sStringID = "FestivalPhotographer0" + iChat;
                    PhotoSays(sStringID, 50);
                }
                if (iPhotoCounter == 120)
                {
                    (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Photographer] as NPC).xRenderComponent.SwitchAnimation(3);
                }

                if (SteamworksMan.bUsingSteam)
                {
                    // Frame 85 decides whether the local player is inside (975,306,275,226). If
                    // so, the HUD fade counter is set to -1 and the stuck counter is reset before
                    // the screenshot.
                    if (iPhotoCounter == 85)
                    {
                        bGonnaTakePhoto = new Rectangle(975, 306, 275, 226).Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos));

                        if (bGonnaTakePhoto == true)
                        {
                            Program.game.xHUD.iHUDFadeCounter = -1;
                            iPhotoStuckCounter = 0;
                        }
                    }

                    // At frame 125 the screenshot is requested and the counter is pushed to 126.
                    // The wait branch below then drops it back to 125, so on later frames the ++
                    // lands on 126, this test fails, and the request is not repeated.
                    if (bGonnaTakePhoto == true && iPhotoCounter == 125)
                    {
                        SteamworksMan.xSteamData.bWaitingForScreenshot = true;
                        Steamworks.SteamScreenshots.TriggerScreenshot();

                        iPhotoCounter++;
                    }

                    // While the flag stays set, the photographer's animation ticks and the counter
                    // are both wound back each frame, which freezes the scene. The method also
                    // returns before the rooftop, volcano and snapping code. The stuck counter
                    // releases the freeze after 60 frames.
                    if (SteamworksMan.xSteamData.bWaitingForScreenshot)
                    {
                        (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Photographer] as NPC).xRenderComponent.fPassedTicks--;
                        iPhotoCounter--;

                        iPhotoStuckCounter++;
                        if (iPhotoStuckCounter >= 60)
                        {
                            iPhotoStuckCounter = 0;
                            SteamworksMan.xSteamData.bWaitingForScreenshot = false;
                        }

                        return;
                    }
                }

                // The flash happens whether or not a screenshot was taken. The overlay is
                // recoloured to 75% white, unregistered, and registered above sorted rendering
                // before a fade watcher with 5 and 1.0f is added.
                if (iPhotoCounter == 126)
                {
                    rcDarkOverlay.cColor = Color.White * 0.75f;
                    Program.game.xRenderMaster.UnregisterRenderComponenent(rcDarkOverlay);
                    Program.game.xRenderMaster.RegisterAboveSorted(rcDarkOverlay);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(rcDarkOverlay, 5, 1.0f, 0), true);
                }

                // The sequence ends at frame 150 with a random closing line held for 140 frames,
                // then returns to idle. The photographer is interactable again; if a photo was
                // taken, HUD alpha is zeroed and its fade counter set to 1.
                if (iPhotoCounter == 150)
                {
                    int iChat = CAS.RandomInVisual.Next(3) + 1;
                    string sStringID = "FestivalPhotographer_Done0" + iChat;
                    PhotoSays(sStringID, 140);

                    iPhotoState = 0;
                    iPhotoCounter = 0;
                    (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Photographer] as NPC).bIsInteractable = true;

                    if (bGonnaTakePhoto == true)
                    {
                        Program.game.fHUDRenderAlpha = 0;
                        Program.game.xHUD.iHUDFadeCounter = 1;
                        (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Photographer] as NPC).bIsInteractable = true;
                        bGonnaTakePhoto = false;
                    }
                }
            }

            xChatBubbleSilvia.Update();
            xChatBubbleMadeleine.Update();
            // The conversation only advances while both rooftop bubbles report a display timer of
            // zero or less, then waits 45 more frames per step. Outside the area, the *Says calls
            // show nothing, so the steps keep advancing silently.
            if (xChatBubbleMadeleine.xBubble.iDisplayTimer <= 0 && xChatBubbleSilvia.xBubble.iDisplayTimer <= 0)
            {
                iTalkOnCafeRoofCounter++;

                if (iTalkOnCafeRoofCounter >= 45)
                {
                    iTalkOnCafeRoofCounter = 0;
                    iTalkOnCafeRoofState++;

                    if (iTalkOnCafeRoofState == 1)
                    {
                        SilviaSays("FestivalCafeRoof01");
                    }
                    else if (iTalkOnCafeRoofState == 2)
                    {
                        SilviaSays("FestivalCafeRoof02");
                    }
                    else if (iTalkOnCafeRoofState == 3)
                    {
                        MadeleineSays("FestivalCafeRoof03");
                    }
                    else if (iTalkOnCafeRoofState == 4)
                    {
                        MadeleineSays("FestivalCafeRoof04");
                    }
                    else if (iTalkOnCafeRoofState == 5)
                    {
                        MadeleineSays("FestivalCafeRoof05");
                    }
                    else if (iTalkOnCafeRoofState == 6)
                    {
                        SilviaSays("FestivalCafeRoof06");
                    }
                    else if (iTalkOnCafeRoofState == 7)
                    {
                        if (!new Rectangle(933, 600, 443, 348).Contains(Utility.Vector2ToPoint(Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform.v2Pos)))
                        {
                            iTalkOnCafeRoofState = -6;
                        }
                    }
                    else if (iTalkOnCafeRoofState == 9)
                    {
                        SilviaSays("FestivalCafeRoof07");

                    }
                    else if (iTalkOnCafeRoofState == 10)
                    {
                        MadeleineSays("FestivalCafeRoof08");
                    }
                    else if (iTalkOnCafeRoofState == 11)
                    {
                        MadeleineSays("FestivalCafeRoof09");
                    }
                    else if (iTalkOnCafeRoofState == 12)
                    {
                        SilviaSays("FestivalCafeRoof10");

                    }
                    else if (iTalkOnCafeRoofState == 13)
                    {
                        SilviaSays("FestivalCafeRoof11");

                    }
                    else if (iTalkOnCafeRoofState == 14)
                    {
                        SilviaSays("FestivalCafeRoof12");

                        iTalkOnCafeRoofState = -7;
                    }
                }
            }

            if (iVolcanoState == 0)
            {
                // Post-increment compares the old value, so the switch happens on the 301st frame
                // in this state, and the counter then restarts at 0.
                if (iVolcanoCounter++ == 300)
                {
                    iVolcanoCounter = 0;
                    iVolcanoState = 1;

                    xVolcano.xRenderComponent.AsAnimated().SwitchAnimation(1);
                }
            }
            else if (iVolcanoState == 1)
            {
                if (iVolcanoCounter++ == 120)
                {
                    iVolcanoCounter = 0;
                    iVolcanoState = 0;

                    xVolcano.xRenderComponent.AsAnimated().SwitchAnimation(3);
                }
            }

            // The second point is the first shifted by (15,0), which is (1081,393). The list is
            // rebuilt every frame.
            List<Vector2> lv2Pos = new List<Vector2>() { new Vector2(1066, 393), new Vector2(1066, 393) + new Vector2(15, 0), new Vector2(1140, 383), new Vector2(1103, 362) };
            foreach (PlayerView pv in Program.game.dixPlayers.Values)
            {
                // Only players whose active animation is 2 are affected. For each, the first point
                // within 7 units wins. Within 1 unit the player snaps onto it exactly; otherwise
                // the player steps 1 unit toward it. Example: a player at (1070,393) is 4 from
                // (1066,393) and moves to (1069,393).
                if (pv.xEntity.xRenderComponent.iActiveAnimation == 2)
                {
                    for (int i = 0; i < lv2Pos.Count; i++)
                    {
                        float fDist = Vector2.Distance(pv.xEntity.xTransform.v2Pos, lv2Pos[i]);
                        if (fDist < 1.0f)
                        {
                            pv.xEntity.xTransform.v2Pos = lv2Pos[i];
                            break;
                        }
                        else if (fDist < 7.0f)
                        {
                            pv.xEntity.xTransform.v2Pos += Utility.Normalize(lv2Pos[i] - pv.xEntity.xTransform.v2Pos);
                            break;
                        }
                    }
                }
            } 
        }

        /// <summary>
        /// True only when all three minigame completion flags are present at once.
        /// </summary>
        public bool CheckIfAllCompleted()
        {
            if (Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_StrengthComplete) == true &&
                Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_RunningComplete) == true &&
                Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MainStory_PostSeasonChange_FishingComplete) == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Dispatches on byInstructionID. afParams is read only by 12 and 13, which need at least
        /// one element. Unknown IDs, and ID 2, do nothing.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // Deactivation also drops each AI's current target; reactivation under ID 1 does
                // not restore it.
                xMarinoAI.bActive = false;
                xDalbedexAI.bActive = false;
                xMarinoAI.LoseTarget();
                xDalbedexAI.LoseTarget();
            }
            else if (byInstructionID == 1)
            {
                xMarinoAI.bActive = true;
                xDalbedexAI.bActive = true;
            }
            else if (byInstructionID == 2)
            {
            }
            else if (byInstructionID == 3)
            {
                //Strength game completed

                Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._DoStuff_TryTheStrengthGame);
                // Each minigame branch adds its Complete flag and makes its JustDid flag the only
                // one of the three that is set. _NPC_CheckForQuests is called only after the flags
                // are updated. Finishing the last of the three sets iVolcanoState to -1, which
                // halts the volcano cycle.
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_StrengthComplete);

                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_JustDidStrength);
                Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID._MainStory_PostSeasonChange_JustDidRunning);
                Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID._MainStory_PostSeasonChange_JustDidFishing);
                Program.game._NPC_CheckForQuests();

                if (CheckIfAllCompleted())
                {
                    iVolcanoState = -1;
                }
            }
            else if (byInstructionID == 4)
            {
                //Running game completed
                
                Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._DoStuff_TryTheRunningGame);
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_RunningComplete);

                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_JustDidRunning);
                Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID._MainStory_PostSeasonChange_JustDidStrength);
                Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID._MainStory_PostSeasonChange_JustDidFishing);
                Program.game._NPC_CheckForQuests();

                if (CheckIfAllCompleted())
                {
                    iVolcanoState = -1;
                }
            }
            else if (byInstructionID == 5)
            {
                //Fishing game completed

                Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._DoStuff_TryTheFishingGame);
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_FishingComplete);

                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_JustDidFishing);
                Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID._MainStory_PostSeasonChange_JustDidStrength);
                Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID._MainStory_PostSeasonChange_JustDidRunning);
                Program.game._NPC_CheckForQuests();

                if (CheckIfAllCompleted())
                {
                    iVolcanoState = -1;
                }
            }
            else if (byInstructionID == 6)
            {
                // Parks both NPCs at fixed positions and sets state 100, which Update's scene code
                // does not handle, so they stay put until instruction 7.
                iBiggsWedgeState = 100;
                xBiggs.xTransform.SetBoth(new Vector2(78, 441));
                xBiggs.xRenderComponent.SwitchAnimation(2);

                xWedge.xTransform.SetBoth(new Vector2(78, 469));
                xWedge.xRenderComponent.SwitchAnimation(0);
            }
            else if (byInstructionID == 7)
            {
                // Restarts the scene from its beginning. With counter and substate at 0, the first
                // line is spoken on the next Update, starting from Wedge (120,500) and Biggs
                // (127,470).
                iBiggsWedgeState = 0;
                iBiggsWedgeCounter = 0;
                iBiggsWedgeSubState = 0;

                xBiggs.xTransform.SetBoth(new Vector2(127, 470));
                xBiggs.xRenderComponent.SwitchAnimation(2);

                xWedge.xTransform.SetBoth(new Vector2(120, 500));
                xWedge.xRenderComponent.SwitchAnimation(0);
            }
            else if (byInstructionID == 8)
            {
                // Fades the overlay out over a 120-step watcher, wherever it is currently
                // registered.
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(rcDarkOverlay, 120, 1.0f, 0), true);
            }
            else if (byInstructionID == 9)
            {
                // Moves the overlay above all render components as opaque black, which covers the
                // screen immediately.
                rcDarkOverlay.Unregister();
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcDarkOverlay);
                rcDarkOverlay.cColor = Color.Black;
                rcDarkOverlay.fAlpha = 1.0f;
            }
            else if (byInstructionID == 10)
            {
                rcDarkOverlay.Unregister();
            }
            else if (byInstructionID == 11)
            {
                // Starts the countdown from frame 0 and blocks interaction with the photographer
                // until state 2 re-enables it at frame 150.
                iPhotoCounter = 0;
                iPhotoState = 1;
                (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Photographer] as NPC).bIsInteractable = false;
            }
            else if (byInstructionID == 12)
            {
                // Moves Marino to spot afParams[0]. If Dalbedex already targets that spot and it
                // is positive, Dalbedex takes Marino's previous spot. Example: Marino at 2 and
                // Dalbedex at 3 with spot 3 gives Dalbedex 2 and Marino 3. A spot of 0 or less
                // skips the swap.
                int iSpot = (int)afParams[0];
                if (iSpot > 0 && xDalbedexAI.iTargetPhotoSpot == iSpot)
                {
                    xDalbedexAI.ChangePhotoSpot(xMarinoAI.iTargetPhotoSpot);
                }
                xMarinoAI.ChangePhotoSpot(iSpot);
            }
            else if (byInstructionID == 13)
            {
                // Mirror of instruction 12, moving Dalbedex and displacing Marino when their spots
                // clash.
                int iSpot = (int)afParams[0];
                if (iSpot > 0 && xMarinoAI.iTargetPhotoSpot == iSpot)
                {
                    xMarinoAI.ChangePhotoSpot(xDalbedexAI.iTargetPhotoSpot);
                }
                xDalbedexAI.ChangePhotoSpot(iSpot);
            }
            else if (byInstructionID == 14)
            {
                //Open the barrier into upper
                foreach (SoG.Level.PhasingField pf in Program.game.xLevelMaster.xCurrentLevel.lxPhasingFields)
                {
                    // Matches phasing fields by their target position (19412,572) and gives them a
                    // 61x13 entry area at (752,88). The guard is moved to (-100,0), and the quest
                    // and story flag are updated.
                    if (pf.v2TargetPosition == new Vector2(19000, 0) + new Vector2(412, 572))
                    {
                        pf.recAreaBounds = new Rectangle(752, 88, 61, 13);
                    }
                }

                Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Guard01].xTransform.SetBoth(new Vector2(-100, 0));
                Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._TalkTo_Father);
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_AllClearAndTalkedToDad);
            }
            else if (byInstructionID == 15)
            {
                //Close the barrier into upper
                foreach (SoG.Level.PhasingField pf in Program.game.xLevelMaster.xCurrentLevel.lxPhasingFields)
                {
                    if (pf.v2TargetPosition == new Vector2(19000, 0) + new Vector2(412, 572))
                    {
                        // A zero-sized area cannot contain any point, so the same fields become
                        // unreachable again while the guard returns to (783,88).
                        pf.recAreaBounds = Rectangle.Empty;
                    }
                }

                Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Guard01].xTransform.SetBoth(new Vector2(783, 88));
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_GivenBakingSodaToDad);
            }
            else if (byInstructionID == 16)
            {
                // Moves the overlay above all render components in black and adds a fade-in
                // watcher with 130 and 1.0f, the reverse of instruction 8.
                rcDarkOverlay.Unregister();
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcDarkOverlay);
                rcDarkOverlay.cColor = Color.Black;
                Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(rcDarkOverlay, 130, 1.0f, 0, 0), true);
            }
        }

        /// <summary>
        /// Draws nothing itself; everything this class shows comes from components registered with
        /// the render master.
        /// </summary>
        public void Render(SpriteBatch spriteBatch)
        {

        }
    }
}

/*
 * Runs one in-world conversation at a time: it picks a dialogue from an override or default
 * collection, steps through its lines, runs each line's scripts and draws the dialogue bar,
 * portrait, name plate and answer box. SetDialogue, SetCustomLineDialogue or
 * SetCurrentDialogueToLine load state and hand off to InitializeCurrentDialogue or
 * ProgressDialogue, which share iDialogueProgress, xCurrentLine and xCurrentDialogue. Each
 * ProgressDialogue call runs the old line's post-scripts, advances the index, then shows the new
 * line and runs its pre-scripts. Running out of lines calls EndDialogue, which only starts a
 * fade-out through iFadeCount; EndDialogueFinal does the real teardown. Init must load the static
 * textures before Render is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace SoG
{
    /// <summary>
    /// Controls the display of an in-world dialogue
    /// </summary>
    public class DialogueSystem
    {
        // Display
        public bool bInDialogue = false;
        /// <summary>
        /// Only cleared here, in EndDialogueFinal; no shown method sets it.
        /// </summary>
        public bool bInSkipMode = false;
        public DialogueLineDisplay xLineDisplay = new DialogueLineDisplay();
        /// <summary>
        /// When true, the next ProgressDialogue ends the dialogue instead of showing another line.
        /// SetDialogue resets it to false.
        /// </summary>
        public bool bEndOnNextProgress;

        public static Texture2D txBorderBottom;
        public static Texture2D txBorderTop;
        public static Texture2D txNamePlate;
        public static Texture2D txNamePlate_Large;
        public static Texture2D txAnswerTop;
        public static Texture2D txAnswerTopLeft;
        public static Texture2D txAnswerLeft;
        public static Texture2D txAnswerBotLeft;
        public static Texture2D txAnswerBot;
        public static Texture2D txYourAnswer;
        public static Texture2D txCursor;

        public static SpriteFont fontDefault
        {
            get { return FontManager.Bold10; }
        }
        /// <summary>
        /// Font handed to the line display for each new line. SetDialogue and SetCustomLineDialogue
        /// pick it: the plain Bold10 font for default dialogues, the "Dialogue" category font for
        /// translated or custom ones.
        /// </summary>
        public SpriteFont fontText;

        public bool bCantSkipCurrentLine = false;
        /// <summary>
        /// Counts down by one on each Render call. Divided by 8, it gives the shake radius in
        /// pixels, so any value below 8 gives no visible shake.
        /// </summary>
        public int iShakeFactor = 0;
        /// <summary>
        /// Fade state read by Render. A value from 1 to 5 fades in, a negative value fades out, and
        /// 0 or 6 and above draws fully opaque. InitializeCurrentDialogue sets it to 1, EndDialogue
        /// to -1 and EndDialogueFinal back to 0.
        /// </summary>
        public int iFadeCount = 0;
        public DialogueQuery xQuery = null;

        /// <summary>
        /// Pending special objective. It is reported to the local player's quest log at the next
        /// InitializeCurrentDialogue or EndDialogueFinal, whichever comes first, and then cleared
        /// to None so it is reported only once.
        /// </summary>
        public Quests.Objective_SpecialObjective.UniqueID enQuestObjectiveToUpdate = Quests.Objective_SpecialObjective.UniqueID.None;

        /// <summary>
        /// Static, so the offset moves the dialogue bar for every instance. It is added to the
        /// bottom-centre anchor in Render.
        /// </summary>
        public static Vector2 DialogueRenderOffset = Vector2.Zero;

        public PopUpRenderComponent xPopUpRenderComponent = null;
        /// <summary>
        /// While above zero, ProgressDialogue returns at once and nothing advances.
        /// SetPopUpDialogue sets it to 90; no shown method counts it down.
        /// </summary>
        public int iSkipDelayGuard = 0;

        /// <summary>
        /// When not empty, the next ProgressDialogue enters this world dialogue instead of
        /// advancing. SetDialogue clears it.
        /// </summary>
        public string sEnterThisDialogueOnNextProgress = "";

        // Dialogue
        public Dialogue xCurrentDialogue;
        /// <summary>
        /// Index into xCurrentDialogue.lxDialogueLines of the line on screen. It is -1 before the
        /// first line, which also stops the previous line's post-scripts from running.
        /// </summary>
        public int iDialogueProgress;
        public DialogueLine xCurrentLine;
        public bool bCurrentLineOnEnd;
        public string sPortrait;
        public DialogueCharacterData xCharData;
        public bool bCurrentDialogueTranslated;
        /// <summary>
        /// Collection key SetDialogue uses when no override set is passed.
        /// </summary>
        public string sCurrentSet = "";

        /// <summary>
        /// Shared dialogue used when SetDialogue gets an empty key. Init gives it one blank line,
        /// so ProgressDialogue shows that line instead of ending at once on an empty list.
        /// </summary>
        public static Dialogue xEmptyDialogue = new Dialogue();

        /// <summary>
        /// Loads the static textures shared by all instances. It must run before any Render call,
        /// because the draw calls use these fields directly.
        /// </summary>
        public static void Init(ContentManager Content)
        {
            txBorderBottom = Content.Load<Texture2D>("GUI/Dialogue/Pratruta");
            txBorderTop = Content.Load<Texture2D>("GUI/Dialogue/Pratruta");
            txNamePlate = Content.Load<Texture2D>("GUI/Dialogue/Namnbricka");
            txNamePlate_Large = Content.Load<Texture2D>("GUI/Dialogue/Namnbricka_Large");
            txAnswerTop = Content.Load<Texture2D>("GUI/Dialogue/Svar/Top");
            txAnswerTopLeft = Content.Load<Texture2D>("GUI/Dialogue/Svar/TopLeft");
            txAnswerLeft = Content.Load<Texture2D>("GUI/Dialogue/Svar/Left");
            txAnswerBotLeft = Content.Load<Texture2D>("GUI/Dialogue/Svar/BotLeft");
            txAnswerBot = Content.Load<Texture2D>("GUI/Dialogue/Svar/Bot");
            txYourAnswer = Content.Load<Texture2D>("GUI/Dialogue/Svar/YourReply");
            txCursor = Content.Load<Texture2D>("GUI/Dialogue/Svar/arrow");

            // Each call appends another blank line, so the shared empty dialogue gains one line
            // per Init call.
            xEmptyDialogue.lxDialogueLines.Add(new DialogueLine());
        }

        public void SetPopUpDialogue(PopUpRenderComponent xPop)
        {
            xPopUpRenderComponent = xPop;
            // Blocks ProgressDialogue until the guard reaches zero. While the pop-up is set,
            // Render draws only the pop-up.
            iSkipDelayGuard = 90;
        }

        /// <summary>
        /// Loads a specified dialogue (if it exists) to this class and starts displaying it
        /// </summary>
        /// <param name="sDialogueToBegin"></param>
        public void SetDialogue(string sDialogueToBegin, string sOverrideSet = "")
        {
            // Clears the redirect, query, translation flag and end flag first, so nothing from the
            // previous dialogue changes how the new one advances.
            this.sEnterThisDialogueOnNextProgress = "";
            this.xQuery = null;
            this.bCurrentDialogueTranslated = false;
            this.bEndOnNextProgress = false;

            // An empty sOverrideSet means the current set is used. For example, with sCurrentSet
            // "A" and override "B", the lookups use "B", but sCurrentSet stays "A".
            string sSet = this.sCurrentSet;
            if (sOverrideSet != "")
                sSet = sOverrideSet;

            this.fontText = FontManager.GetFont(FontManager.FontType.Bold10);
            if (sDialogueToBegin == "")
            {
                this.xCurrentDialogue = xEmptyDialogue;
            }
            else
            {
                DialogueGod xOverrides = Program.GetTheGame().xDialogueGod_Override;
                DialogueGod xDefaults = Program.GetTheGame().xDialogueGod_Default;

                // The override god is used only when it holds both the set and the key. Only that
                // path marks the dialogue as translated and switches to the "Dialogue" category
                // font.
                if (xOverrides != null && xOverrides.dsxDialogueCollections.ContainsKey(sSet) &&
                    xOverrides.dsxDialogueCollections[sSet].dsxDialogues.ContainsKey(sDialogueToBegin))
                {
                    this.xCurrentDialogue = xOverrides.dsxDialogueCollections[sSet].dsxDialogues[sDialogueToBegin];
                    this.bCurrentDialogueTranslated = true;
                    this.fontText = FontManager.GetFontByCategory("Dialogue", FontManager.FontType.Bold10);
                }
                else
                {
                    // The set and key are stored as extra error info before the default lookup and
                    // removed after it. If the lookup throws, the removal lines never run, so the
                    // keys are left behind to describe the failure.
                    DebugKing.dssExtraErrorInfo["DR"] = sSet;
                    DebugKing.dssExtraErrorInfo["DK"] = sDialogueToBegin;

                    this.xCurrentDialogue = xDefaults.dsxDialogueCollections[sSet].dsxDialogues[sDialogueToBegin];

                    DebugKing.dssExtraErrorInfo.Remove("DR");
                    DebugKing.dssExtraErrorInfo.Remove("DK");
                }
            }
            InitializeCurrentDialogue();
        }
        /// <summary>
        /// In the currently loaded dialogue, skips to a certain line indicated. This line will be the one rendered next when
        /// you call for the dialogue to progress
        /// </summary>
        /// <param name="iLine">Line to set the current dialogue to (last line has number of Lines - 1)</param>
        public void SetCurrentDialogueToLine(int iLine, int iFrameDelayOverride = -1)
        {
            this.iDialogueProgress = iLine - 1;
            this.ProgressDialogue();

            // A non-negative override wins. Otherwise the message delay option is mapped the same
            // way as in InitializeCurrentDialogue: option 1 gives 2, option 2 gives 0, and any
            // other value gives 3.
            if (iFrameDelayOverride >= 0)
            {
                xLineDisplay.iFrameDelay = iFrameDelayOverride;
            }
            // We set the frame delay to whatever equals to the speed of the dialogue text options
            else if (Program.game.xOptions.iMessageDelay == 1)
            {
                xLineDisplay.iFrameDelay = 2;
            }
            else if (Program.game.xOptions.iMessageDelay == 2)
            {
                xLineDisplay.iFrameDelay = 0;
            }
            else
            {
                xLineDisplay.iFrameDelay = 3;
            }
        }

        public void InitializeCurrentDialogue()
        {
            // Reports a pending objective before the new dialogue starts, then clears it so
            // EndDialogueFinal does not report it again.
            if (this.enQuestObjectiveToUpdate != Quests.Objective_SpecialObjective.UniqueID.None)
            {
                CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(this.enQuestObjectiveToUpdate, true);
                this.enQuestObjectiveToUpdate = Quests.Objective_SpecialObjective.UniqueID.None;
            }

            this.iDialogueProgress = -1;
            this.bInDialogue = true;
            this.ProgressDialogue();
            // Starts the fade-in; Render turns 1 into an alpha of 1/6.
            this.iFadeCount = 1;

            Game1 game = Program.GetTheGame();
            if (game.xOptions.iMessageDelay == 1)
            {
                xLineDisplay.iFrameDelay = 2;
            }
            else if (game.xOptions.iMessageDelay == 2)
            {
                xLineDisplay.iFrameDelay = 0;
            }
            else
            {
                xLineDisplay.iFrameDelay = 3;
            }

            // Clearing the pressed flag means an attack press still recorded this frame is not
            // seen by later input checks.
            game.xLocalPlayer.xInputHelper.Attack.bPressed = false;

            // Don't do this stuff with cutscenes
            if (!game.xCutsceneMaster.bInCutscene)
            {

                // Outside cutscenes, a host or single player makes the local player targetable
                // only by engaged enemies and reports the player as removed to the enemies. A
                // client instead sends generic message 0. EndDialogueFinal restores full
                // targetability and sends message 1.
                if (game.xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    game.xLocalPlayer.xEntity.enTargetable = PlayerEntity.Targetable.EngagedOnly;
                    game._Enemies_ReportWorldActorRemoval(Program.GetTheGame().xLocalPlayer.xEntity);
                }
                else
                {
                    game._Network_Client_SendGeneric(0, new float[0]);
                }
            }
        }

        public void SetCustomLineDialogue(string sLine)
        {
            this.xQuery = null;
            // Builds a fresh one-line dialogue, so the shared xEmptyDialogue ends up untouched. A
            // speaker of "None" makes ProgressDialogue use the no-speaker layout.
            this.xCurrentDialogue = xEmptyDialogue;
            this.xCurrentDialogue = new Dialogue();
            this.xCurrentDialogue.lxDialogueLines.Add(new DialogueLine());
            this.xCurrentDialogue.lxDialogueLines[0].sUnparsedFullLine = sLine;
            this.xCurrentDialogue.lxDialogueLines[0].sSpeaker = "None";
            this.bCurrentDialogueTranslated = true;
            // Custom lines are flagged as translated and use the "Dialogue" category font, unlike
            // default dialogues loaded by SetDialogue.
            this.fontText = FontManager.GetFontByCategory("Dialogue", FontManager.FontType.Bold10);
            this.InitializeCurrentDialogue();
        }
        public void SetCustomLineDialogue(string sLine, string sSpeaker, string sMood)
        {
            // Same as the one-argument overload, but the speaker picks the character data and the
            // mood becomes the portrait key that Render looks up.
            this.xQuery = null;
            this.xCurrentDialogue = xEmptyDialogue;
            this.xCurrentDialogue = new Dialogue();
            this.xCurrentDialogue.lxDialogueLines.Add(new DialogueLine());
            this.xCurrentDialogue.lxDialogueLines[0].sUnparsedFullLine = sLine;
            this.xCurrentDialogue.lxDialogueLines[0].sSpeaker = sSpeaker;
            this.xCurrentDialogue.lxDialogueLines[0].sMood = sMood;
            this.bCurrentDialogueTranslated = true;
            this.fontText = FontManager.GetFontByCategory("Dialogue", FontManager.FontType.Bold10);
            this.InitializeCurrentDialogue();
        }

        /// <summary>
        /// Read the current line of the current dialogue to see what to do (display the line, execute scripts, etc)
        /// </summary>
        public void ProgressDialogue()
        {
            // These three early returns run in priority order: the skip guard, then the pending
            // redirect, then an open pop-up. In every one of them, no scripts run and the line
            // index does not move.
            if (this.iSkipDelayGuard > 0)
                return;

            if (sEnterThisDialogueOnNextProgress != "")
            {
                Program.game._Dialogue_EnterWorldDialogue(sEnterThisDialogueOnNextProgress, false, "");
                return;
            }

            // Closing the pop-up uses up this progress call; the next call continues with the
            // dialogue.
            if (this.xPopUpRenderComponent != null)
            {
                this.xPopUpRenderComponent.Close();
                return;
            }

            this.bCantSkipCurrentLine = false;
            xPopUpRenderComponent = null;

            // Captures the current dialogue so the code can tell afterwards whether a script
            // switched to a different one.
            Dialogue prevDialogue = this.xCurrentDialogue;

            #region ProgressScript

            // Execute scripts relating to this line
            if (this.iDialogueProgress >= 0 && this.xCurrentLine != null && this.xCurrentLine.lsPostScripts != null)
            {
                foreach (string script in this.xCurrentLine.lsPostScripts)
                {
                    Program.GetTheGame()._Dialogue_ParseEvent(script);
                }
            }

            #endregion

            // If this dialogue is still the one we're showing, make it continue.
            // It's possible we've already switched dialogues b/c of an event call.
            if (xCurrentDialogue == prevDialogue)
            {
                this.iDialogueProgress++;
                bCurrentLineOnEnd = false;

                // Ends the dialogue when it is null, when the index has run past the last line, or
                // when bEndOnNextProgress is set. For example, a 3-line dialogue at index 2 moves
                // to index 3 and ends.
                if (this.xCurrentDialogue != null &&
                    this.iDialogueProgress < this.xCurrentDialogue.lxDialogueLines.Count &&
                    !bEndOnNextProgress)
                {
                    SpriteFont font = this.fontText;

                    #region AdvancingLine

                    this.xCurrentLine = this.xCurrentDialogue.lxDialogueLines[this.iDialogueProgress];

                    // "None" is the speaker value SetCustomLineDialogue uses for lines without a
                    // speaker; those lines are laid out without the name plate and portrait.
                    if (this.xCurrentLine.sSpeaker != "None")
                    {
                        this.xLineDisplay.SetNewLine(this.xCurrentLine.sUnparsedFullLine, font);
                    }
                    else
                    {
                        this.xLineDisplay.SetNewLineNoSpeaker(this.xCurrentLine.sUnparsedFullLine, font);
                    }

                    // Reset for every line before its pre-scripts run, so a silhouette from an
                    // earlier line does not carry over.
                    xLineDisplay.bSilhouette = false;

                    // Pre-scripts run after the text is set but before the character data and
                    // portrait are read, so they see the new line already on screen.
                    if (this.xCurrentLine.lsPreScripts != null)
                    {
                        foreach (string script in xCurrentLine.lsPreScripts)
                        {
                            Program.GetTheGame()._Dialogue_ParseEvent(script);
                        }
                    }

                    this.xCharData =
                        DialogueCharacterLoading.GetCharacterData(
                        xCurrentLine.sSpeaker, Level.WorldRegion.NotLoaded);

                    // The mood string is the portrait key. Render skips the portrait and name
                    // plate when it is empty or "None".
                    this.sPortrait = xCurrentLine.sMood;

                    if (xCurrentLine.sSpeaker == "GrandMaster")
                    {
                        // Change all his icons to be bandaged.
                        if (CAS.Flags.Contains(FlagCodex.FlagID.GruntGuard_Male__KilledXCastleGrunts))
                        {
                            // Copying the keys first lets the loop assign new values into the
                            // dictionary without enumerating it at the same time. Every expression
                            // of this speaker is then replaced by the same texture.
                            List<string> lsKeys = this.xCharData.dstxExpressions.Keys.ToList<string>();
                            foreach (string key in lsKeys)
                            {
                                this.xCharData.dstxExpressions[key] =
                                    CAS.RegionContent.Load<Texture2D>("GUI/Dialogue/Portraits/Evergrind City/Collectors/master_bandage");
                            }
                        }
                    }
                    #endregion
                }
                else
                {
                    // Only starts the fade-out; the dialogue stays active until EndDialogueFinal
                    // runs.
                    this.EndDialogue();
                }
            }
        }
        public void EndDialogue()
        {
            // Begin the reverse fade
            this.iFadeCount = -1;
        }
        public void EndDialogueFinal()
        {
            // A pending objective is reported even when no dialogue is active, because this check
            // comes before the bInDialogue early return.
            if (this.enQuestObjectiveToUpdate != Quests.Objective_SpecialObjective.UniqueID.None)
            {
                CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(this.enQuestObjectiveToUpdate, true);
                this.enQuestObjectiveToUpdate = Quests.Objective_SpecialObjective.UniqueID.None;
            }

            // Not in dialogue anymore
            if (!this.bInDialogue)
                return;

            this.bInDialogue = false;
            this.xPopUpRenderComponent = null;

            this.iFadeCount = 0;
            this.xQuery = null;
            this.bInSkipMode = false;
            this.iShakeFactor = 0;

            // Cutscene enabled dialogues will have their important stuff dealt with by the cutscene master,
            // so don't call these
            Game1 game = Program.GetTheGame();
            // Outside cutscenes, this ends the world dialogue, sends generic network message 1 and
            // restores full targetability. Unlike the start in InitializeCurrentDialogue, message
            // 1 is sent whatever the network role is.
            if (!game.xCutsceneMaster.bInCutscene)
            {
                game._Dialogue_EndWorldDialogue();

                // End the dialogue receiving session.
                game._Network_Client_SendGeneric(1, new float[0]);

                game.xLocalPlayer.xEntity.enTargetable = PlayerEntity.Targetable.Full;
            }
        }
        public void Render(SpriteBatch spriteBatch)
        {
            #region ParseFade

            // Fade alpha from iFadeCount. For example, 3 gives 3/6 = 0.5 while fading in. During
            // the fade-out, -2 gives 1 - 2/6, about 0.67, and -6 gives 0.
            float fAlpha = 1;
            if (this.iFadeCount > 0 && this.iFadeCount < 6)
            {
                fAlpha = this.iFadeCount / 6.0f;
            }
            else if (this.iFadeCount < 0)
            {
                fAlpha = 1 - -this.iFadeCount / 6.0f;
            }

            #endregion
            
            // When a pop-up is set, it replaces all of the dialogue drawing below.
            if (this.xPopUpRenderComponent == null)
            {
                #region MainRenderSection
                
                // Starting position on the screen for render
                Vector2 vStartingPos = new Vector2(Program.GetTheGame().xCamera.iScreenWidth / 2.0f,
                        Program.GetTheGame().xCamera.iScreenHeight - 50);

                vStartingPos += DialogueRenderOffset;

                // Shake everything if we're shaking
                if (this.iShakeFactor > 0)
                {
                    // The shake radius is iShakeFactor / 8. For example, 20 gives a level of 2,
                    // and each axis moves by -2 plus a random value of 0 to 3, so between -2 and 1
                    // pixels.
                    int iLevelOfShake = this.iShakeFactor / 8;
                    vStartingPos.X += -iLevelOfShake + Program.GetTheGame().randomInVisual.Next(iLevelOfShake * 2);
                    vStartingPos.Y += -iLevelOfShake + Program.GetTheGame().randomInVisual.Next(iLevelOfShake * 2);
                    this.iShakeFactor--;
                }

                #region // Dialogue Bar
                // Top-left corner of the bar, rounded to whole pixels. The portrait, text, name
                // plate and money box are all placed relative to this point.
                Vector2 vDialogRenderPosition =
                    vStartingPos - new Vector2(txBorderBottom.Width,
                        txBorderBottom.Height) / 2.0f;

                vDialogRenderPosition = Utility.Vector2_ToInts(vDialogRenderPosition);

                // Drawn at the anchor with its origin at half its size, so the bar is centred on
                // the anchor.
                spriteBatch.Draw(txBorderBottom,
                        Utility.Vector2_ToInts(vStartingPos), null,
                        Color.White * fAlpha, 0.0f,
                        Utility.Vector2_ToInts(new Vector2(txBorderBottom.Width,
                        txBorderBottom.Height) / 2.0f),
                    1.0f, SpriteEffects.None, 0);
                #endregion
                #region // Render Portrait
                // Render the portrait
                if (this.sPortrait != "" && this.sPortrait != "None")
                {
                    PlayerView xPlayer;

                    string sPortrait = this.sPortrait;

                    #region DetermineSkinColor
                    // These two characters get a skin-tone suffix on the portrait key. Skin
                    // colours c01 to c03 add "White", c05 and c06 add "Dark", and any other colour
                    // keeps the plain key.
                    if (xCharData.sAssetName == "Charlotte")
                    {
                        xPlayer = Program.game.xGameSessionData.xMainCharacter;

                        if (xPlayer.xEquipment.xClothingSet.enSkinColor == PlayerPalette.SkinColors.c01
                            || xPlayer.xEquipment.xClothingSet.enSkinColor == PlayerPalette.SkinColors.c02
                            || xPlayer.xEquipment.xClothingSet.enSkinColor == PlayerPalette.SkinColors.c03)
                        {
                            sPortrait += "White";
                        }

                        else if (xPlayer.xEquipment.xClothingSet.enSkinColor == PlayerPalette.SkinColors.c05
                            || xPlayer.xEquipment.xClothingSet.enSkinColor == PlayerPalette.SkinColors.c06)
                        {
                            sPortrait += "Dark";
                        }
                    }
                    else if (xCharData.sAssetName == "YoungCharlotte")
                    {
                        xPlayer = Program.game.xGameSessionData.xMainCharacter;

                        if (xPlayer.xEquipment.xClothingSet.enSkinColor == PlayerPalette.SkinColors.c01
                            || xPlayer.xEquipment.xClothingSet.enSkinColor == PlayerPalette.SkinColors.c02
                            || xPlayer.xEquipment.xClothingSet.enSkinColor == PlayerPalette.SkinColors.c03)
                        {
                            sPortrait += "White";
                        }
                        else if (xPlayer.xEquipment.xClothingSet.enSkinColor == PlayerPalette.SkinColors.c05
                            || xPlayer.xEquipment.xClothingSet.enSkinColor == PlayerPalette.SkinColors.c06)
                        {
                            sPortrait += "Dark";
                        }
                    }
                    #endregion

                    // If the expression key is missing, the character's fallback expression is
                    // used instead.
                    Texture2D txPortrait = RenderMaster.txNullTex;
                    if (xCharData.dstxExpressions.ContainsKey(sPortrait))
                    {
                        txPortrait = xCharData.dstxExpressions[sPortrait];
                    }
                    else
                        txPortrait = xCharData.txFallbackExpression;

                    Color ColorToRender = Color.White;
                    if (xLineDisplay.bSilhouette)
                        ColorToRender = Color.Black;

                    // Write the sprite
                    spriteBatch.Draw(txPortrait,
                        vDialogRenderPosition + new Vector2(55, 72), null,
                        ColorToRender * fAlpha, 0.0f,
                        new Vector2(txPortrait.Width / 2, txPortrait.Height),
                        1.0f, SpriteEffects.None, 0);


                    // The hair overlay uses the first colour band whose upper bound is not below
                    // the player's hair colour, which depends on the enum order. A value past
                    // pink03 matches no band and leaves the key as "hair_".
                    if (xCharData.sAssetName == "Charlotte" || xCharData.sAssetName == "YoungCharlotte")
                    {
                        xPlayer = Program.game.xGameSessionData.xMainCharacter;

                        string sHairColor = "hair_";
                        if (xPlayer.xEquipment.xClothingSet.enHairColor <= PlayerPalette.PonchoColors.black03)
                        {
                            sHairColor += "black";
                        }
                        else if (xPlayer.xEquipment.xClothingSet.enHairColor <= PlayerPalette.PonchoColors.white03)
                        {
                            sHairColor += "white";
                        }
                        else if (xPlayer.xEquipment.xClothingSet.enHairColor <= PlayerPalette.PonchoColors.red03)
                        {
                            sHairColor += "red";
                        }
                        else if (xPlayer.xEquipment.xClothingSet.enHairColor <= PlayerPalette.PonchoColors.brown03)
                        {
                            sHairColor += "brown";
                        }
                        else if (xPlayer.xEquipment.xClothingSet.enHairColor <= PlayerPalette.PonchoColors.yellow03)
                        {
                            sHairColor += "blonde";
                        }
                        else if (xPlayer.xEquipment.xClothingSet.enHairColor <= PlayerPalette.PonchoColors.green03)
                        {
                            sHairColor += "green";
                        }
                        else if (xPlayer.xEquipment.xClothingSet.enHairColor <= PlayerPalette.PonchoColors.teal03)
                        {
                            sHairColor += "teal";
                        }
                        else if (xPlayer.xEquipment.xClothingSet.enHairColor <= PlayerPalette.PonchoColors.blue03)
                        {
                            sHairColor += "blue";
                        }
                        else if (xPlayer.xEquipment.xClothingSet.enHairColor <= PlayerPalette.PonchoColors.purple03)
                        {
                            sHairColor += "purple";
                        }
                        else if (xPlayer.xEquipment.xClothingSet.enHairColor <= PlayerPalette.PonchoColors.pink03)
                        {
                            sHairColor += "pink";
                        }

                        string sYoung = "";
                        if (xCharData.sAssetName == "YoungCharlotte")
                            sYoung = "Young/";

                        // The "Young/" subfolder is added only for the young version of the
                        // character.
                        Texture2D txHair = CAS.RegionContent.Load<Texture2D>("GUI/Dialogue/Portraits/Dad/Charlotte/" + sYoung + sHairColor);

                        // Write the sprite
                        spriteBatch.Draw(txHair,
                        vDialogRenderPosition + new Vector2(55, 72), null,
                        Color.White * fAlpha, 0.0f,
                        new Vector2(txPortrait.Width / 2, txPortrait.Height),
                        1.0f, SpriteEffects.None, 0);
                    }
                    

                    // Moves the text down 2 pixels when a "Dialogue" category font is registered.
                    int iOffset = FontManager.dsxCategoryFonts.ContainsKey("Dialogue") ? 2 : 0;
                    // Write text
                    xLineDisplay.xTextBatch.Render(spriteBatch,
                        vDialogRenderPosition + new Vector2(116, 4 + iOffset), 
                        fAlpha, TextBatch.TextAlignment.TopLeft);

                    // render the name plate
                    Texture2D txNamePlateToUse = txNamePlate;
                    SpriteFont fontToUse = FontManager.Reg7;

                    // A name override set on the line display replaces the character's own name on
                    // the plate.
                    string sSpeaker = xLineDisplay.sNameOverride != "" ? xLineDisplay.sNameOverride : this.xCharData.sName;

                    // Translated names use the large plate and the category font. This also shifts
                    // vDialogRenderPosition down 2 pixels for the rest of Render, including where
                    // the money box is placed.
                    if (this.xCharData.bNameTranslated && FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription"))
                    {
                        txNamePlateToUse = txNamePlate_Large;
                        vDialogRenderPosition.Y += 2;
                        fontToUse = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
                    }

                    // Plate width is the name width plus 12, at least 50. For example, a 30-pixel
                    // name gives 42, which is raised to 50, and the plate spans 30 to 80 around
                    // the centre x of 55.
                    int iWidth = (int)fontToUse.MeasureString(sSpeaker).X + 12;
                    if (iWidth < 50)
                        iWidth = 50;
                    // The plate is built from three slices: a 4-pixel left cap, the 1-pixel column
                    // at x 5 stretched to iWidth - 8, and a 4-pixel right cap taken from x 72.
                    spriteBatch.Draw(txNamePlateToUse,
                            vDialogRenderPosition + new Vector2(55 - iWidth / 2, 65), new Rectangle(0, 0, 4, txNamePlateToUse.Height),
                        Color.White * fAlpha, 0.0f, Vector2.Zero,
                        1.0f, SpriteEffects.None, 0);
                    spriteBatch.Draw(txNamePlateToUse,
                            vDialogRenderPosition + new Vector2(55 - iWidth / 2 + 4, 65), new Rectangle(5, 0, 1, txNamePlateToUse.Height),
                        Color.White * fAlpha, 0.0f, Vector2.Zero,
                        new Vector2(iWidth - 8, 1), SpriteEffects.None, 0);
                    spriteBatch.Draw(txNamePlateToUse,
                            vDialogRenderPosition + new Vector2(55 + iWidth / 2 - 4, 65), new Rectangle(72, 0, 4, txNamePlateToUse.Height),
                        Color.White * fAlpha, 0.0f, Vector2.Zero,
                        1.0f, SpriteEffects.None, 0);

                    // The name is centred on half of the plate texture's size offset by (17, 66),
                    // not on the stretched width.
                    Vector2 vHalfSize = Utility.Vector2_ToInts(new Vector2(txNamePlateToUse.Width, txNamePlateToUse.Height) / 2);
                    spriteBatch.DrawString(fontToUse, sSpeaker,
                        vDialogRenderPosition + new Vector2(17, 66) + vHalfSize, Color.White * fAlpha, 0.0f,
                        Utility.Vector2_ToInts(fontToUse.MeasureString(sSpeaker) / 2), 1.0f, SpriteEffects.None, 0);

                }
                else
                {
                    // Write text
                    xLineDisplay.xTextBatch.Render(spriteBatch,
                        vDialogRenderPosition + new Vector2(11, 4), fAlpha, TextBatch.TextAlignment.TopLeft);
                }

                    #endregion
                #endregion
                #region QueryRenderSection
                // The answer box is drawn in both layouts, but not while a pop-up is shown.
                if (xQuery != null)
                {
                    SpriteFont fontToUse = FontManager.GetFont(FontManager.FontType.Bold10);
                    // If the sample answer string has a translation, the box uses the "Dialogue"
                    // category font.
                    if (CAS.TranslationExists("NoticesAndTips", "Query_Answer_Sure"))
                        fontToUse = FontManager.GetFontByCategory("Dialogue", FontManager.FontType.Bold10);

                    float fQAlpha = 1;
                    int iWidth = 0;

                    // Query alpha: a positive counter fades in over 20 steps. A counter below -30
                    // fades out over 10 steps; for example, -35 gives 1 - 5/10 = 0.5.
                    if (this.xQuery.iCounter > 0)
                    {
                        fQAlpha = xQuery.iCounter / 20.0f;
                    }
                    else if (xQuery.iCounter < -30)
                    {
                        fQAlpha = 1 - -(xQuery.iCounter + 30) / 10.0f;
                    }

                    // Box width is the widest answer plus 60 pixels of margin for the cursor and
                    // borders.
                    for (int i = 0; i < xQuery.lxAnswers.Count; i++)
                    {
                        if (fontToUse.MeasureString(xQuery.lxAnswers[i].sText).X + 60 > iWidth)
                            iWidth = (int)fontToUse.MeasureString(xQuery.lxAnswers[i].sText).X + 60;
                    }

                    // Row height comes from the first answer, so lxAnswers must not be empty. For
                    // example, a measured height of 14 gives 12.6, truncated to 12, and three
                    // answers give a box height of 12 × 3 + 22 = 58.
                    float iCHeight = (int)(Math.Round(fontToUse.MeasureString(xQuery.lxAnswers[0].sText).Y) * 0.9f);
                    int iHeight = (int)(iCHeight * xQuery.lxAnswers.Count + 22);

                    // The box's bottom-right corner is fixed at (495, 270) in screen coordinates;
                    // it does not follow the camera anchor or the shake.
                    Vector2 vPos = new Vector2(495 - iWidth, 270 - iHeight); 

                    // The frame is drawn in pieces. The top-left corner and left edge are drawn,
                    // then reused with FlipHorizontally for the right side. The top and bottom
                    // strips span the width between the corners, and the source rectangles are
                    // sized to each span.
                    spriteBatch.Draw(txAnswerTopLeft,
                            Utility.Vector2_ToInts(vPos), null,
                            Color.White * fQAlpha, 0.0f, Vector2.Zero,
                            1.0f, SpriteEffects.None, 0);

                    spriteBatch.Draw(txAnswerLeft,
                            Utility.Vector2_ToInts(vPos + new Vector2(0, 12)), new Rectangle(0, 0, 16, iHeight - 24),
                            Color.White * fQAlpha, 0.0f, Vector2.Zero,
                            1.0f, SpriteEffects.None, 0);

                    spriteBatch.Draw(txAnswerBotLeft,
                            Utility.Vector2_ToInts(vPos + new Vector2(0, iHeight - 12)), null,
                            Color.White * fQAlpha, 0.0f, Vector2.Zero,
                            1.0f, SpriteEffects.None, 0);

                    spriteBatch.Draw(txAnswerTop,
                            Utility.Vector2_ToInts(vPos + new Vector2(16, 0)), new Rectangle(0, 0, iWidth - 32, 12),
                            Color.White * fQAlpha, 0.0f, Vector2.Zero,
                            1.0f, SpriteEffects.None, 0);

                    spriteBatch.Draw(txAnswerBot,
                            Utility.Vector2_ToInts(vPos + new Vector2(14, iHeight - 12)), new Rectangle(0, 0, iWidth - 28, 12),
                            Color.White * fQAlpha, 0.0f, Vector2.Zero,
                            1.0f, SpriteEffects.None, 0);

                    spriteBatch.Draw(txAnswerTopLeft,
                            Utility.Vector2_ToInts(vPos + new Vector2(iWidth - 16, 0)), null,
                            Color.White * fQAlpha, 0.0f, Vector2.Zero,
                            1.0f, SpriteEffects.FlipHorizontally, 0);

                    spriteBatch.Draw(txAnswerBotLeft,
                            Utility.Vector2_ToInts(vPos + new Vector2(iWidth - 14, iHeight - 12)), null,
                            Color.White * fQAlpha, 0.0f, Vector2.Zero,
                            1.0f, SpriteEffects.FlipHorizontally, 0);

                    spriteBatch.Draw(txAnswerLeft,
                            Utility.Vector2_ToInts(vPos + new Vector2(iWidth - 16, 12)), new Rectangle(0, 0, 16, iHeight - 24),
                            Color.White * fQAlpha, 0.0f, Vector2.Zero,
                            1.0f, SpriteEffects.FlipHorizontally, 0);

                    // Solid fill for the inside of the box, between the borders.
                    spriteBatch.Draw(RenderMaster.txNoTex,
                            Utility.Vector2_ToInts(vPos + new Vector2(14, 12)), new Rectangle(0, 0, iWidth - 30, iHeight - 24),
                            new Color(133, 88, 47) * fQAlpha, 0.0f, Vector2.Zero,
                            1.0f, SpriteEffects.None, 0);

                    spriteBatch.Draw(RenderMaster.xLocalizedTextures.txNotices_YourReply,
                            Utility.Vector2_ToInts(vPos + new Vector2(iWidth / 2f, 0)), null,
                            Color.White * fQAlpha, 0.0f,
                            Utility.PointToVector2(RenderMaster.xLocalizedTextures.txNotices_YourReply), 1.0f, SpriteEffects.None, 0);

                    // A negative selection hides the cursor. Otherwise the cursor moves down one
                    // row height for each index.
                    if (xQuery.iSelection >= 0)
                    {
                        spriteBatch.Draw(txCursor,
                           Utility.Vector2_ToInts(vPos + new Vector2(8, 12 + iCHeight * xQuery.iSelection)), null,
                            Color.White * fQAlpha, 0.0f,
                            Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                    }

                    for (int i = 0; i < xQuery.lxAnswers.Count; i++)
                    {
                        if (xQuery.iSelection == i)
                        {
                            // While the counter is between -25 and 0, the selected answer is
                            // hidden on every other 5-step block. For example, -3 gives block 0
                            // and is hidden, while -7 gives block 1 and is drawn, so the answer
                            // blinks.
                            if (xQuery.iCounter < 0 && xQuery.iCounter > -25 && (-xQuery.iCounter / 5) % 2 == 0)
                            {
                            }
                            else
                            {
                                // Each answer is drawn twice: a 60% black shadow offset by 1
                                // pixel, then the text itself, white when selected and gray
                                // otherwise.
                                spriteBatch.DrawString(fontToUse, xQuery.lxAnswers[i].sText,
                                    Utility.Vector2_ToInts(vPos + new Vector2(33, 9 + iCHeight * i)), Color.Black * fQAlpha * 0.6f, 0.0f,
                                    Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                                spriteBatch.DrawString(fontToUse, xQuery.lxAnswers[i].sText,
                                    Utility.Vector2_ToInts(vPos + new Vector2(32, 8 + iCHeight * i)), Color.White * fQAlpha, 0.0f,
                                    Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                            }
                        }
                        else
                        {
                            spriteBatch.DrawString(fontToUse, xQuery.lxAnswers[i].sText,
                                    Utility.Vector2_ToInts(vPos + new Vector2(33, 9 + iCHeight * i)), Color.Black * fQAlpha * 0.6f, 0.0f,
                                    Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                            spriteBatch.DrawString(fontToUse, xQuery.lxAnswers[i].sText,
                                Utility.Vector2_ToInts(vPos + new Vector2(32, 8 + iCHeight * i)), Color.Gray * fQAlpha, 0.0f,
                                Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                        }
                    }

                    // The money box sits to the left of the answer box, sized to the amount plus 4
                    // pixels. It is built from a left cap, a middle strip stretched to that width
                    // and a right cap.
                    if (xQuery.bShowMoney)
                    {
                        string sMoney = CAS.LocalPlayer.xInventory.GetMoney().ToString();
                        SpriteFont font = FontManager.Reg7;
                        int moneywidth = (int)font.MeasureString(sMoney).X + 4;
                        // Its vertical position depends on the dialogue bar, including the 2-pixel
                        // shift from a large name plate, while its horizontal position depends on
                        // the answer box.
                        Vector2 vMoneyPos = new Vector2(vPos.X - 19 - moneywidth, vDialogRenderPosition.Y - 16);

                        spriteBatch.Draw(InGameMenu.txWindow_LeftInfo_CoinBkgLeft,
                            vMoneyPos, null,
                            Color.White * fQAlpha);
                        spriteBatch.Draw(InGameMenu.txWindow_LeftInfo_CoinBkgMid, vMoneyPos + new Vector2(16, 1),
                            new Rectangle(0, 0, moneywidth, 13), Color.White * fQAlpha);
                        spriteBatch.Draw(InGameMenu.txWindow_LeftInfo_CoinBkgRight, vMoneyPos + new Vector2(16 + moneywidth, 2),
                            Color.White * fQAlpha);

                        Program.game._RenderMaster_RenderTextWithOutline(font, sMoney, vMoneyPos + new Vector2(18, 1), Vector2.Zero, 1.0f,
                            new Color(255, 239, 132) * fQAlpha, Color.Black * fQAlpha * 0.5f, false);

                    }

                }
                #endregion
            }
            else
            {
                // While a pop-up is set, it draws itself; no fade alpha or shake is applied here.
                this.xPopUpRenderComponent.Render(spriteBatch);
            }
        }
        void RenderTextBatches(SpriteBatch spriteBatch)
        {
        }

    }
}

/*
 * Runs the in-world dialogue box: _Dialogue_Update advances the line display, any question and any
 * pop-up on each call, reads menu input, runs the current line's scripts once its text reaches the
 * end, and drives the fade counter that closes the box. Scripts are strings of the form "Command
 * args" that _Dialogue_ParseEvent dispatches to quests, effects, items, triggers, queries and
 * further dialogues. The two Enter methods open a dialogue after closing menus and shops and
 * marking input as already held; _Dialogue_EndWorldDialogue releases the lock and sets an
 * interaction cooldown. Locking depends on network role: non-clients change entities directly,
 * while clients send requests through _Player_ClientRequestLockedState. Dialogue_CleanString
 * expands library strings, variables and buttons, then strips tags to get displayable text.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;
using System;
using System.Collections.Generic;

namespace SoG
{
    public partial class Game1
    {
        /// <summary>
        /// Per call, this returns early when no dialogue is open. Otherwise it updates the
        /// sub-components and handles a closed pop-up, then runs the line-end scripts, then input
        /// or the query, and finally the fade. iFadeCount works as a signed timer: positive values
        /// count up (fade-in), negative values count down toward closing, and zero means the box is
        /// steady.
        /// </summary>
        public void _Dialogue_Update()
        {
            if (!this.xDialogueSystem.bInDialogue)
            {
                // An objective queued while the dialogue was open is applied only here, after the
                // dialogue has closed. It is then reset to None so that it fires a single time.
                if (this.xDialogueSystem.enQuestObjectiveToUpdate != Quests.Objective_SpecialObjective.UniqueID.None)
                {
                    this.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(this.xDialogueSystem.enQuestObjectiveToUpdate, true);
                    this.xDialogueSystem.enQuestObjectiveToUpdate = Quests.Objective_SpecialObjective.UniqueID.None;
                }
                // If a player is still flagged as locked after the dialogue has ended, they are
                // released here.
                if (this.xLocalPlayer.xEntity.bLockedDueToDialogue)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        this.xLocalPlayer.xEntity.ExitLockedState();
                    }
                    else //nudge a client that's been locked too long
                    {
                        // A client cannot unlock itself, so it counts calls and re-sends the
                        // unlock request every 60th call. For example, after 60 calls while still
                        // locked, the counter reaches 60, goes back to 0, and a request is sent.
                        this.xLocalPlayer.xEntity.iLockedWithoutDialogue++;
                        if (this.xLocalPlayer.xEntity.iLockedWithoutDialogue >= 60)
                        {
                            this.xLocalPlayer.xEntity.iLockedWithoutDialogue = 0;
                            this._Player_ClientRequestLockedState(false);
                        }
                    }
                }
                return;
            }
            if (this.xDialogueSystem.iSkipDelayGuard > 0)
            {
                // Counts down by one per call and stops at zero.
                this.xDialogueSystem.iSkipDelayGuard--;
            }
            this.xDialogueSystem.xLineDisplay.Update();
            if (this.xDialogueSystem.xQuery != null)
            {
                this.xDialogueSystem.xQuery.Update();
            }
            if (this.xDialogueSystem.xPopUpRenderComponent != null)
            {
                this.xDialogueSystem.xPopUpRenderComponent.Update();
                if (this.xDialogueSystem.xPopUpRenderComponent.bIsClosed)
                {
                    // On the server, a quest-accept pop-up for a quest this character has already
                    // completed, outside a cutscene, does not progress the dialogue. Instead the
                    // dialogue ends and is replaced with a single custom line offering to skip,
                    // and the quest ID is stored in enQuestToSkip.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server && this.xDialogueSystem.xPopUpRenderComponent is QuestAcceptRenderComponent)
                    {
                        QuestAcceptRenderComponent joe = this.xDialogueSystem.xPopUpRenderComponent as QuestAcceptRenderComponent;

                        if (CAS.LocalPlayer.xJournalInfo.xQuestLog.henQuestsCompletedOnThisCharacter.Contains(joe.xQuest.enQuestID) && !this.xCutsceneMaster.bInCutscene)
                        {
                            CAS.LocalPlayer.xGUIStuff.enQuestToSkip = joe.xQuest.enQuestID;

                            this.xDialogueSystem.EndDialogueFinal();
                            this._Dialogue_EnterCustomDialogueLine(CAS.GetLibraryText("NoticesAndTips", "QuestCanBeSkipped"));

                            // This is added after _Dialogue_EnterCustomDialogueLine has installed
                            // the new dialogue, so the script lands on the custom line. It runs
                            // through the line-end block below and opens the SkipQuest query.
                            this.xDialogueSystem.xCurrentDialogue.lxDialogueLines[0].lsOnScripts.Add("Query SkipQuest");

                            this.xDialogueSystem.xPopUpRenderComponent = null;
                            return;
                        }
                    }
                    this.xDialogueSystem.xPopUpRenderComponent = null;
                    // Closing a pop-up moves to the next line. If that move started the fade-out
                    // (iFadeCount below zero), the dialogue is finished at once instead of waiting
                    // for the fade.
                    this.xDialogueSystem.ProgressDialogue();
                    if (this.xDialogueSystem.iFadeCount < 0)
                    {
                        this.xDialogueSystem.EndDialogueFinal();
                    }
                }
            }
            // bCurrentLineOnEnd makes the scripts run once per line rather than on every call
            // while the text sits at its end. They also do not run during fade-out. Because the
            // scripts run after iDelayOverride is reset, a SetDelay script on this line still
            // wins.
            if (!this.xDialogueSystem.bCurrentLineOnEnd && this.xDialogueSystem.xLineDisplay.IsAtEnd() && this.xDialogueSystem.iFadeCount >= 0)
            {
                this.xDialogueSystem.bCurrentLineOnEnd = true;
                this.xDialogueSystem.xLineDisplay.iDelayOverride = -1; //in case some event still don't want to delay

                if (this.xDialogueSystem.xCurrentLine.lsOnScripts != null)
                {
                    foreach (String s in this.xDialogueSystem.xCurrentLine.lsOnScripts)
                    {
                        this._Dialogue_ParseEvent(s);
                    }
                }
            }
            if (this.xDialogueSystem.iFadeCount >= 0)
            {
                if (this.xDialogueSystem.xQuery == null)
                {
                    // Three inputs advance the dialogue: an Action press, skip mode while no
                    // pop-up is shown, or a held F9 in debug-in-release builds. F9 acts only on
                    // calls where iTrueFrameUpdates is a multiple of 30, so holding it steps
                    // through lines at a limited rate.
                    if (this.xInput_Menu.Action.bPressed || (this.xDialogueSystem.bInSkipMode && this.xDialogueSystem.xPopUpRenderComponent == null)
                        || (this.bUseDebugInRelease && this.xInput_Menu.KeyDown(Keys.F9) && this.iTrueFrameUpdates % 30 == 0) ) //progress dialogue
                    {
                        if (this.xDialogueSystem.xLineDisplay.IsAtEnd()) //if we're at the end of the line, progress the dialogue.
                        {
                            this.xDialogueSystem.ProgressDialogue();
                        }
                        else if (!this.xDialogueSystem.bCantSkipCurrentLine) //otherwise we jump to the end
                        {
                            // bCantSkipCurrentLine is set by the NoSkip script. On such a line,
                            // pressing Action before the text has finished does nothing.
                            this.xDialogueSystem.xLineDisplay.JumpToEnd();
                        }
                    }
                    else if (this.xInput_Menu.MenuButton.bPressed) //enter skip mode
                    {
                        // Skip mode is refused during cutscenes. The Query and ServerQuery scripts
                        // turn it off, so it does not run on past a question.
                        if (!this.xCutsceneMaster.bInCutscene)
                        {
                            this.xDialogueSystem.bInSkipMode = true;
                        }
                    }
                    else if (this.xDialogueSystem.xPopUpRenderComponent != null && this.xInput_Menu.MenuBack.bPressed)
                    {
                        // MenuBack can dismiss a shown pop-up by progressing, just as a closing
                        // pop-up does.
                        this.xDialogueSystem.ProgressDialogue();
                    }
                }
                else if (this.xDialogueSystem.xQuery.iCounter >= 0)
                {
                    // Selection wraps around in both directions. With 3 answers, Up from 0 gives
                    // 2, and Down from 2 gives 0.
                    if (this.xInput_Menu.Up.bPressed)
                    {
                        this.xSoundSystem.PlayInterfaceCue("Menu_Move");
                        this.xDialogueSystem.xQuery.iSelection--;
                        if (this.xDialogueSystem.xQuery.iSelection < 0)
                        {
                            this.xDialogueSystem.xQuery.iSelection = this.xDialogueSystem.xQuery.lxAnswers.Count - 1;
                        }
                    }
                    if (this.xInput_Menu.Down.bPressed)
                    {
                        this.xSoundSystem.PlayInterfaceCue("Menu_Move");
                        this.xDialogueSystem.xQuery.iSelection++;
                        if (this.xDialogueSystem.xQuery.iSelection > this.xDialogueSystem.xQuery.lxAnswers.Count - 1)
                        {
                            this.xDialogueSystem.xQuery.iSelection = 0;
                        }
                    }
                    // Confirming sets iCounter to -1, which ends selection input. This method does
                    // not change iCounter again, and the answer is executed only once iCounter
                    // falls below -40. Between those values neither branch runs.
                    if (this.xInput_Menu.Action.bPressed && this.xDialogueSystem.xQuery.iSelection >= 0)
                    {
                        this.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        this.xDialogueSystem.xQuery.iCounter = -1;
                    }
                }
                else if (this.xDialogueSystem.xQuery.iCounter < -40)
                {
                    // The chosen answer's command is run, then the query is cleared so that it
                    // runs only once.
                    this._Dialogue_AnswerQuery(this.xDialogueSystem.xQuery.lxAnswers[this.xDialogueSystem.xQuery.iSelection].sCommand);
                    this.xDialogueSystem.xQuery = null;
                }
            }
            // A fade-out that starts at -1 reaches -11 after 10 calls, and the dialogue then
            // finishes.
            if (this.xDialogueSystem.iFadeCount > 0)
            {
                this.xDialogueSystem.iFadeCount++; //fade in
            }
            else if (this.xDialogueSystem.iFadeCount < 0)
            {
                this.xDialogueSystem.iFadeCount--;
                if (this.xDialogueSystem.iFadeCount < -10)
                {
                    this.xDialogueSystem.EndDialogueFinal();
                }
            }
        }

        /// <summary>
        /// Draws the dialogue through the shared spriteBatch, and only while a dialogue is open.
        /// </summary>
        public void _Dialogue_Render()
        {
            if (!this.xDialogueSystem.bInDialogue)
            {
                return;
            }
            this.xDialogueSystem.Render(this.spriteBatch);
        }

        /// <summary>
        /// Splits the event at the first space into a command and its arguments. For example,
        /// "PauseAt 12 30" gives the command "PauseAt" and sLol "12 30". With no space, the whole
        /// string is the command and sLol is left unchanged. Commands with several arguments keep
        /// splitting sLol at the next space. Unknown commands do nothing. Most branches use
        /// Enum.Parse and the numeric Parse methods, which throw on malformed text.
        /// </summary>
        public void _Dialogue_ParseEvent(String sLol)
        {
            int iLength = sLol.IndexOf(' ');
            String sCommandToCall = "";
            if (iLength > -1)
            {
                sCommandToCall = sLol.Substring(0, iLength);
                sLol = sLol.Substring(sLol.IndexOf(' ') + 1);
            }
            else
            {
                sCommandToCall = sLol;
            }
            
            // Arguments are "<NPC type> <animation number>". The NPC must be present in
            // denxNamedEntities.
            if (sCommandToCall == "PlayAnimation")
            {
                String s = sLol.Substring(0, sLol.IndexOf(' '));
                sLol = sLol.Substring(sLol.IndexOf(' ') + 1);
                NPCCodex.NPCTypes enType = (NPCCodex.NPCTypes)Enum.Parse(typeof(NPCCodex.NPCTypes), s);
                ushort iAnimNo = ushort.Parse(sLol);

                this._Entity_SwitchAnimationInUnknown(iAnimNo, this.xLevelMaster.denxNamedEntities[enType]);
            }
            else if (sCommandToCall == "PlayAnimationLocal")
            {
                ushort iAnimNo = ushort.Parse(sLol);
                this._Entity_SwitchAnimationInUnknown(iAnimNo, this.xLocalPlayer.xEntity);             
            }
            else if (sCommandToCall == "JumpTextToPosition")
            {
                int iJump = int.Parse(sLol);
                this.xDialogueSystem.xLineDisplay.SetPosition(iJump);
            }
            else if (sCommandToCall == "BehaviourCallback")
            {
                String s = sLol.Substring(0, sLol.IndexOf(' '));

                NPCCodex.NPCTypes enType;
                // Parsing ignores case here, and an unknown name or an NPC that is not present
                // makes the event return silently. The entity is then cast to Enemy, and the
                // integer argument is passed to its behaviour.
                bool bValid = Enum.TryParse(s, true, out enType);
                if (!bValid || !this.xLevelMaster.denxNamedEntities.ContainsKey(enType))
                {
                    return;
                }

                sLol = sLol.Substring(sLol.IndexOf(' ') + 1);
                int iVal = int.Parse(sLol);

                (this.xLevelMaster.denxNamedEntities[enType] as Enemy).xBehaviour.OnGenericOutsideInstruction(iVal);
            }
            else if (sCommandToCall == "StartQuest")
            {
                // In RogueLike mode the checks run in this order: a player still connecting, a
                // protected quest, and an unfinished active quest (non-clients only). Each of
                // these stops with a message or prompt. For the active-quest case, the quest is
                // kept in enQuestSavedForQuery for the follow-up question.
                Quests.QuestCodex.QuestID enQuestID = (Quests.QuestCodex.QuestID)Enum.Parse(typeof(Quests.QuestCodex.QuestID), sLol);

                if (this.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                {
                    if (this.xNetworkInfo.xServerHelper.lxConnectingPlayers.Count > 0)
                    {
                        CAS.AddChatMessage("Cannot accept quests while a player is connecting!");
                        return;
                    }

                    if (this.xGameSessionData.xRogueLikeSession.bProtectedQuest)
                    {
                        this._Dialogue_EnterWorldDialogue("Prompt_QuestProtected");
                        return;
                    }

                    // Only the first active quest is checked for bResetInArcadia.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && this.xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Count > 0
                        && !this.xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests[0].bResetInArcadia) //if we've already done stuff in Arcadia, ask if we want to cancel and restart the quest
                    {
                        CAS.RogueLikeSession.enQuestSavedForQuery = enQuestID;

                        this._Dialogue_EnterWorldDialogue("Prompt_QuestWillCancel");
                        return;
                    }
                }

                Quests.Quest q = Quests.QuestCodex.GetQuestInstance(enQuestID);

                if (this.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                {
                    // After the instance is created, RogueLike mode also refuses quests on
                    // clients, quests whose minimum score multiplier is above the current one, and
                    // quests already completed remotely. Each of these opens a prompt and stops.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        this._Dialogue_EnterWorldDialogue("Prompt_ClientsCantTakeQuests");
                        return;
                    }

                    if (this.xGlobalData.WorldRelevantData.fScoreMultiplier < q.fMinMultiplier)
                    {
                        // The quest's required minimum is stored before the prompt opens.
                        this.xGameSessionData.xRogueLikeSession.fMultiplayerOstron = q.fMinMultiplier;
                        this._Dialogue_EnterWorldDialogue("Prompt_QuestScoreMultiplierTooLow");
                        return;
                    }

                    if (this.xGlobalData.xLocalRoguelikeData.lenRemoteCompletedQuests.Contains(enQuestID))
                    {
                        this.xGameSessionData.xRogueLikeSession.enQuestSavedForQuery = enQuestID;

                        this._Dialogue_EnterWorldDialogue("Prompt_QuestCompleted");
                        return;
                    }


                    // In RogueLike mode the new quest replaces any earlier one: the active list is
                    // cleared before _NPC_CheckForQuests runs and before AddQuest below.
                    this.xGlobalData.xLocalRoguelikeData.enActiveQuest = enQuestID;
                    this.xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Clear();
                    this._NPC_CheckForQuests();

                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        //server tells clients to accept quest
                        OutMessage xMessage = this._Network_CreateMessage();
                        // The message carries byte 80, then the quest ID as UInt16, then byte 1.
                        // It is sent with argument 4 and ReliableOrdered delivery, so clients
                        // receive these events in order.
                        xMessage.Write((byte)80);
                        xMessage.Write((UInt16)enQuestID);
                        xMessage.Write((byte)1);

                        this._Network_SendMessage(xMessage, 4, NetDeliveryMethod.ReliableOrdered);
                    }
                }

                // In every mode that reaches this point, the accept pop-up is shown and the quest
                // is added. Closing the pop-up is handled in _Dialogue_Update.
                this.xDialogueSystem.SetPopUpDialogue(new QuestAcceptRenderComponent(q, this.Content));
                this.xLocalPlayer.xJournalInfo.xQuestLog.AddQuest(q);
            }
            else if (sCommandToCall == "ClientUpdateQuest")
            {
                // Runs only on clients. For each OwnItems objective of the matching active quest,
                // the item count is rechecked, with the objective's list index passed as a byte.
                // Nothing happens if the quest is not active.
                if (this.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    Quests.QuestCodex.QuestID enQuestID = (Quests.QuestCodex.QuestID)Enum.Parse(typeof(Quests.QuestCodex.QuestID), sLol);
                    Quests.Quest q = this.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(enQuestID);
                    if (q != null)
                    {
                        for (int i = 0; i < q.lxObjectives.Count; i++)
                        {
                            if (q.lxObjectives[i].enObjectiveType == Quests.QuestObjective.ObjectiveTypes.OwnItems)
                            {
                                Quests.Objective_OwnItems o = q.lxObjectives[i] as Quests.Objective_OwnItems;
                                this.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_ItemCountChanged_Client(o.enTypeToGet, enQuestID, (byte)i);
                            }
                        }
                    }
                }
            }
            else if (sCommandToCall == "UpdateSpecialObjective")
            {
                String sObjID = sLol;
                Quests.Objective_SpecialObjective.UniqueID enID = (Quests.Objective_SpecialObjective.UniqueID)Enum.Parse(typeof(Quests.Objective_SpecialObjective.UniqueID), sObjID);
                // Applied immediately, unlike enQuestObjectiveToUpdate, which waits until the
                // dialogue closes.
                this.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(enID, true);
            }
            else if (sCommandToCall == "NextLine")
            {
                // Because scripts run when the text reaches its end, this makes the line advance
                // by itself without a button press.
                this.xDialogueSystem.ProgressDialogue();
            }
            else if (sCommandToCall == "NoSkip")
            {
                this.xDialogueSystem.bCantSkipCurrentLine = true;
            }
            else if (sCommandToCall == "SetDialogueShake")
            {
                int iShake = int.Parse(sLol);
                this.xDialogueSystem.iShakeFactor = iShake;
            }
            else if (sCommandToCall == "QueueSong")
            {
                this.xSoundSystem.QueueSong(sLol);
            }
            else if (sCommandToCall == "PlaySound")
            {
                this.xSoundSystem.PlayInterfaceCue(sLol);
            }
            else if (sCommandToCall == "AttachEffect")
            {
                String s = sLol.Substring(0, sLol.IndexOf(' '));
                sLol = sLol.Substring(sLol.IndexOf(' ') + 1);
                NPCCodex.NPCTypes enType = (NPCCodex.NPCTypes)Enum.Parse(typeof(NPCCodex.NPCTypes), s);

                SortedAnimated.SortedAnimatedEffects enType2 = (SortedAnimated.SortedAnimatedEffects)Enum.Parse(typeof(SortedAnimated.SortedAnimatedEffects), sLol);

                // The effect is created at Vector2.Zero and then given the entity's own transform,
                // so it follows that entity, drawn offset by (0, -30).
                SortedAnimated o = this._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, enType2, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                IEntity xEntity = this.xLevelMaster.denxNamedEntities[enType];
                o.xRenderComponent.xTransform = xEntity.xTransform;
                o.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -30);
            }
            else if (sCommandToCall == "AttachPositionedEffect")
            {
                // Arguments are "<NPC type> <effect> <x> <y>". For example, "... ... 0 -45" gives
                // an offset of (0, -45). If the NPC is not present, the event returns before any
                // effect is created.
                String s = sLol.Substring(0, sLol.IndexOf(' '));
                sLol = sLol.Substring(sLol.IndexOf(' ') + 1);
                String s2 = sLol.Substring(0, sLol.IndexOf(' '));
                sLol = sLol.Substring(sLol.IndexOf(' ') + 1);

                String s3 = sLol.Substring(0, sLol.IndexOf(' '));
                float f = float.Parse(s3);
                sLol = sLol.Substring(sLol.IndexOf(' ') + 1);
                float f2 = float.Parse(sLol);

                NPCCodex.NPCTypes enType = (NPCCodex.NPCTypes)Enum.Parse(typeof(NPCCodex.NPCTypes), s);

                if (!this.xLevelMaster.denxNamedEntities.ContainsKey(enType))
                {
                    return;
                }

                SortedAnimated.SortedAnimatedEffects enType2 = (SortedAnimated.SortedAnimatedEffects)Enum.Parse(typeof(SortedAnimated.SortedAnimatedEffects), s2);

                SortedAnimated o = this._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, enType2, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                IEntity xEntity = this.xLevelMaster.denxNamedEntities[enType];
                o.xRenderComponent.xTransform = xEntity.xTransform;
                o.xRenderComponent.v2OffsetRenderPos = new Vector2(f, f2);
            }
            else if (sCommandToCall == "OverrideName")
            {
                this.xDialogueSystem.xLineDisplay.sNameOverride = sLol;
            }
            else if (sCommandToCall == "Silhouette")
            {
                this.xDialogueSystem.xLineDisplay.bSilhouette = true;
            }
            else if (sCommandToCall == "PauseAt")
            {
                String s = sLol.Substring(0, sLol.IndexOf(' '));
                sLol = sLol.Substring(sLol.IndexOf(' ') + 1);

                int iLocation = int.Parse(s);
                int iPausesFor = int.Parse(sLol);

                // Arguments are "<text position> <pause length>". The pause is stored in the line
                // display keyed by position.
                this.xDialogueSystem.xLineDisplay.diiPauses[iLocation] = iPausesFor;
            }
            else if (sCommandToCall == "SetDelay")
            {
                int iDelay = int.Parse(sLol);
                this.xDialogueSystem.xLineDisplay.iDelayOverride = iDelay;
            }
            else if (sCommandToCall == "Query")
            {
                // An unknown query name gives null and leaves the dialogue unchanged.
                DialogueQuery q = DialogueQuery.GetQuery(sLol);
                if (q != null)
                {
                    this.xDialogueSystem.xQuery = q;
                    this.xDialogueSystem.bInSkipMode = false;
                }
            }
            else if (sCommandToCall == "ServerQuery")
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Same as Query, but ignored on clients, so the question is only asked on the
                    // server or in a single-player game.
                    DialogueQuery q = DialogueQuery.GetQuery(sLol);
                    if (q != null)
                    {
                        this.xDialogueSystem.xQuery = q;
                        this.xDialogueSystem.bInSkipMode = false;
                    }
                }
            }
            else if (sCommandToCall == "RunTrigger")
            {
                String s = sLol.Substring(0, sLol.IndexOf(' '));
                sLol = sLol.Substring(sLol.IndexOf(' ') + 1);
                // Arguments are "<flag ID> <byte value>", passed on to the trigger handler.
                byte bow = byte.Parse(sLol);

                FlagCodex.FlagID enID = (FlagCodex.FlagID)Enum.Parse(typeof(FlagCodex.FlagID), s);
                this._Trigger_HandleTriggerEvent(enID, bow);
            }
            else if (sCommandToCall == "ItemGetWatcher")
            {
                String s = sLol.Substring(0, sLol.IndexOf(' '));
                sLol = sLol.Substring(sLol.IndexOf(' ') + 1);
                ItemCodex.ItemTypes enItem = (ItemCodex.ItemTypes)Enum.Parse(typeof(ItemCodex.ItemTypes), s);
                ushort uNumber = ushort.Parse(sLol);

                this._Item_CreateItemGetWatcher(this.xLocalPlayer, enItem, uNumber, 0); //0 is animation number
            }
            else if (sCommandToCall == "ExitItemGet")
            {
                // Switches from animation 81 to 82 only when 81 is the active animation. Otherwise
                // nothing happens.
                if (this.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation == 81)
                {
                    this.xLocalPlayer.xEntity.xRenderComponent.SwitchAnimation(82, Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
            else if (sCommandToCall == "StartNewDialogue")
            {
                this._Dialogue_EnterWorldDialogue(sLol);
            }
            else if (sCommandToCall == "StartNewDialogueWatcher")
            {
                String s = sLol.Substring(0, sLol.IndexOf(' '));
                sLol = sLol.Substring(sLol.IndexOf(' ') + 1);
                ushort uDelay = ushort.Parse(sLol);

                // Arguments are "<dialogue name> <delay>". The watcher receives the delay first
                // and the name second.
                this._EntityMaster_AddWatcher(new Watchers.StartDialogueAfterDelayWatcher(uDelay, s), true);
            }
            else if (sCommandToCall == "GiveItem")
            {
                String s = sLol.Substring(0, sLol.IndexOf(' '));
                sLol = sLol.Substring(sLol.IndexOf(' ') + 1);
                ItemCodex.ItemTypes enItem = (ItemCodex.ItemTypes)Enum.Parse(typeof(ItemCodex.ItemTypes), s);
                ushort uNumber = ushort.Parse(sLol);

                // Arguments are "<item type> <count>". The items are picked up directly by the
                // local player.
                this._Item_PickUp(enItem, this.xLocalPlayer, uNumber);
            }
            else if (sCommandToCall == "CheckForQuests")
            {
                this._NPC_CheckForQuests();
            }
            else if (sCommandToCall == "Bagman")
            {
                // The parts are read as a bagman ID byte, an action byte, then any number of float
                // parameters. If the first part is not a byte, the command is skipped.
                List<String> lsSubStrings = this.GetSubStrings(sLol, 1000);

                byte iBagmanID;
                if(byte.TryParse(lsSubStrings[0],out iBagmanID))
                {
                    byte iActionID = byte.Parse(lsSubStrings[1]);
                    List<float> liParams = new List<float>();
                    for(int i = 2; i < lsSubStrings.Count; i++)
                    {
                        liParams.Add(float.Parse(lsSubStrings[i]));
                    }

                    // The bagman must already exist under that ID in dbyxBagmen.
                    this.xEntityMaster.dbyxBagmen[iBagmanID].OnInstruction(iActionID, liParams.ToArray());
                }
            }
        }

        /// <summary>
        /// Does nothing during a RogueLike replay outside a cutscene. It closes the in-game menu
        /// and shop and stops movement unless debug is set. If a dialogue was already open,
        /// iFadeCount is set to 0 so the new one appears without either fade running.
        /// </summary>
        public void _Dialogue_EnterWorldDialogue(String sDialogue, bool debug = false, string sOverrideSet = "")
        {
            if (CAS.GameMode == StateMaster.GameModes.RogueLike && !this.xCutsceneMaster.bInCutscene && this.xGameSessionData.xRogueLikeSession.bInReplay)
            {
                return;
            }

            this.xInGameMenu.TrueExit();
            this.xShopMenu.ExitShop();
            this.xInput_Game.MenuButton.bPressed = false;
            if (!debug)
            {
                this._Input_StopAllMovement();
            }

            bool bWasInDialoguealready = this.xDialogueSystem.bInDialogue;

            this.xDialogueSystem.SetDialogue(sDialogue, sOverrideSet);

            if (bWasInDialoguealready) //we were already tying up the previous dialogue
            {
                this.xDialogueSystem.iFadeCount = 0;
            }

            // Action, and Attack on keyboard, are marked as down, and the menu Action press is
            // cleared. This keeps the press that opened the dialogue from also counting as the
            // first advance in _Dialogue_Update.
            this.xInput_Game.Action.bDown = true;
            if (this.xInput_Game.enControlMode == LocalInputHelper.ControlMode.Keyboard)
            {
                this.xInput_Game.Attack.bDown = true;
            }
            this.xInput_Menu.Action.bPressed = false;
            this.xInput_Menu.Action.bDown = true;
        }

        /// <summary>
        /// Same steps as _Dialogue_EnterWorldDialogue, but it shows the given text as a single line
        /// and does not touch the menu Action button.
        /// </summary>
        public void _Dialogue_EnterCustomDialogueLine(String sLine, bool debug = false)
        {
            if (CAS.GameMode == StateMaster.GameModes.RogueLike && !this.xCutsceneMaster.bInCutscene && this.xGameSessionData.xRogueLikeSession.bInReplay)
            {
                return;
            }

            this.xInGameMenu.TrueExit();
            this.xShopMenu.ExitShop();
            this.xInput_Game.MenuButton.bPressed = false;
            if (!debug)
            {
                this._Input_StopAllMovement();
            }

            bool bWasInDialoguealready = this.xDialogueSystem.bInDialogue;

            this.xDialogueSystem.SetCustomLineDialogue(sLine);

            if (bWasInDialoguealready) //we were already tying up the previous dialogue
            {
                this.xDialogueSystem.iFadeCount = 0;
            }

            this.xInput_Game.Action.bDown = true;
            if (this.xInput_Game.enControlMode == LocalInputHelper.ControlMode.Keyboard)
            {
                this.xInput_Game.Attack.bDown = true;
            }
        }

        /// <summary>
        /// Flags the local player only if alive and resets the client's unlock counter. Clients
        /// stop there; the server and single player put every living player entity into the locked
        /// state.
        /// </summary>
        public void _Dialogue_LockPlayers()
        {
            if (!this.xLocalPlayer.xViewStats.bIsDead)
            {
                this.xLocalPlayer.xEntity.bLockedDueToDialogue = true;
                this.xLocalPlayer.xEntity.iLockedWithoutDialogue = 0;
            }
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            foreach (PlayerView x in this.dixPlayers.Values) //client will send message on update
            {
                if (!x.xViewStats.bIsDead)
                {
                    x.xEntity.EnterLockedState();
                }
            }
        }

        /// <summary>
        /// Releases the local player's dialogue lock, directly or through a client request, then
        /// re-reads the input state.
        /// </summary>
        public void _Dialogue_EndWorldDialogue()
        {
            if (this.xLocalPlayer.xEntity.bLockedDueToDialogue)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    this.xLocalPlayer.xEntity.ExitLockedState();
                }
                else
                {
                    this._Player_ClientRequestLockedState(false);
                }
            }

            //prevent player from interacting again with the same NPC immediately
            NPC.GlobalNPCInteractionCooldown = 10;
            this.xInput_Game.RecheckAll();
            // The held Action (and Attack on keyboard) keeps the closing press from acting in the
            // world. On a 360-style gamepad, the A button is cleared and given an exit lock of 8
            // instead.
            this.xInput_Game.Action.bDown = true;
            if (this.xInput_Game.enControlMode == LocalInputHelper.ControlMode.Keyboard)
            {
                this.xInput_Game.Attack.bDown = true;
            }
            else if (this.xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360)
            {
                GameButton b = this.xInput_Game.GetButtonOnThisGamepadSlot(Buttons.A);
                b.bPressed = b.bDown = false;
                b.iMenuExitLock = 8;
            }
        }

        /// <summary>
        /// Returns the nickname of the first player whose server number matches, or an empty string
        /// when none matches.
        /// </summary>
        public String _Dialogue_GetPlayerNameByNumber(byte iNum)
        {
            foreach (PlayerView p in this.dixPlayers.Values)
            {
                if (p.xEntity.byPlayerNumberOnServer == iNum)
                {
                    return p.sNetworkNickname;
                }
            }
            return "";
        }

        /// <summary>
        /// Expansion happens before stripping, so tags produced by library strings, variables or
        /// buttons are removed as well. The text is cut into chunks that each end with "{/}". Only
        /// those chunks are stripped, so text after the last "{/}" is kept as it is. For example,
        /// "a{c}b{/}c" becomes "ab" + "c" = "abc".
        /// </summary>
        public String Dialogue_CleanString(String p_sString)
        {
            p_sString = this.String_ParseLibraryStrings(p_sString);

            p_sString = this.Dialogue_ParseVariables(p_sString);

            //parse buttons
            p_sString = this.String_ParseButtons(p_sString);

            //remove color tags to get real length
            int i = 0;
            String sBuilder = "";
            String sBuilderReal = "";

            String sBuilder2 = "";
            String sBuilderReal2 = "";

            while (i < p_sString.Length)
            {
                String sTmp = p_sString.Substring(i);
                int iIdx = sTmp.IndexOf("{/}");
                String sAdd;
                if (iIdx == -1)
                {
                    sAdd = sTmp;
                }
                else
                {
                    // The chunk includes the three characters of "{/}".
                    sAdd = sTmp.Substring(0, iIdx + 3);
                }

                String sReal = sAdd;
                if (iIdx > -1)
                {
                    int iIdxMax = -1;
                    sReal = sReal.Replace("{/}", "");
                    do
                    {
                        // Repeatedly removes the first '{' through the first '}', so "{c}b"
                        // becomes "b".
                        iIdxMax = sReal.IndexOf('{');
                        if (iIdxMax >= 0)
                        {
                            int iIdxMin = sReal.IndexOf('}');
                            sReal = sReal.Remove(iIdxMax, iIdxMin - iIdxMax + 1);
                        }
                    }
                    while (iIdxMax >= 0);

                    // Only the first "[p" marker in a chunk is removed, and the removal takes
                    // the "]" with it. Example: "x[p5]y"
                    // becomes "xy".
                    iIdxMax = sReal.IndexOf("[p");
                    int iIdxMin2 = sReal.IndexOf("]", iIdxMax + 1);
                    if (iIdxMax >= 0)
                    {
                        sReal = sReal.Remove(iIdxMax, iIdxMin2 - iIdxMax + 1);
                    }
                }

                // The raw chunks and the stripped chunks are accumulated side by side. Only the
                // stripped text is returned.
                sBuilder = sBuilder2 + sAdd;
                sBuilderReal = sBuilderReal2 + sReal;

                i += sAdd.Length;

                sBuilder2 = sBuilder;
                sBuilderReal2 = sBuilderReal;
            }

            return sBuilderReal2;
        }
    }
}

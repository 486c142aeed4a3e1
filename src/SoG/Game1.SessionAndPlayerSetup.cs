using System;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// A game session starts (single player, or the host entering the lobby and starting): the
        /// host's own player joins dixPlayers under its connection ID (it gets its colliders and kept
        /// items at its first spawn in the world, in _Level_Load, after the start's own items).
        /// </summary>
        public void _State_OnNewSession()
        {
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client && !dixPlayers.ContainsKey(xLocalPlayer.iConnectionIdentifier))
            {
                _EntityMaster_AddPlayerView(xLocalPlayer.iConnectionIdentifier, xLocalPlayer);
            }
            xInGameMenu.txNameTextTexture = _InGameMenu_RemakeTextPlate(xInGameMenu.txNameTextTexture, xLocalPlayer.sNetworkNickname);
            xInGameMenu.txLevelTextTexture = _InGameMenu_RemakeTextPlate(xInGameMenu.txLevelTextTexture, xLocalPlayer.xViewStats.iLevel.ToString());
        }

        /// <summary>
        /// A new name or level plate for the in-game menu's character page; the old one is freed and
        /// taken out of the adapter-reset rebuild and the pre-render queue (it may not have drawn yet, as
        /// with two level-ups in one frame), and the new one put in.
        /// </summary>
        public StaticTextAsTexture _InGameMenu_RemakeTextPlate(StaticTextAsTexture xOld, string sText)
        {
            if (xOld != null)
            {
                xOld.FreeResources();
                xRenderMaster.lxRemakeOnAdapterReset.Remove(xOld);
                xRenderMaster.lxPreRenderQueue.Remove(xOld);
            }
            StaticTextAsTexture xNew = new StaticTextAsTexture(FontManager.FontType.Bold8Spacing1,
                Content.Load<Texture2D>("Fonts/gradients/darkerbrownie_bold8"), sText,
                StaticTextAsTexture.TextType.Outlined, new Color(84, 23, 3), 1f);
            xRenderMaster.lxRemakeOnAdapterReset.Add(xNew);
            return xNew;
        }

        /// <summary>
        /// Ends the session and returns to the main menu's top page. With iFadeOut frames the
        /// screen first fades to black (xStateMaster.xEndSessionFade, watched by _State_Update).
        /// </summary>
        public void _State_QuitSession(int iFadeOut = 0)
        {
            if (iFadeOut > 0)
            {
                xStateMaster.xEndSessionFade = xRenderMaster.xCurrentScreenFade = new ScreenFade(iFadeOut, true, false);
                return;
            }
            _Network_ShutDown();
            _UnloadSession();
            xStateMaster.enGameState = StateMaster.GameStates.MainMenu;

            GlobalData.MainMenu xMenu = xGlobalData.xMainMenuData;
            xMenu.pWaitForPlayerLoad = null;
            xMenu.bInPreGameThread = false;
            xMenu.bLockInput = false;
            xMenu.iCharSelectFlash = 0;
            xMenu.enTargetMenuLevel = GlobalData.MainMenu.MenuLevel.Null;
            xMenu.enMenuLevel = GlobalData.MainMenu.MenuLevel.TopMenu;
            xMenu.fCurrentMenuAlpha = 0f;
            _MainMenu_PopulateCharacterSelect();
            _Menu_CharacterSelect_Init();
        }

        /// <summary>
        /// Drops everything of the session (level, players, session data) so a new one can start:
        /// the local player is a fresh one and the camera follows it.
        /// </summary>
        public void _UnloadSession()
        {
            if (xLevelMaster.bLevelLoaded)
                _UnloadLevel();
            xLevelMaster.bLevelLoaded = false;
            xLevelMaster.xZoningHelper.iZoningStateProgress = 0;
            dixPlayers.Clear();
            xGenericMenu = null;
            xStolenInput = null;
            xLocalPlayer = new PlayerView();
            xHUD = new HudRenderComponent(xLocalPlayer);
            xCamera.SetNewMount(xLocalPlayer.xEntity.xTransform);
            xGameSessionData = new GameSessionData();
            xStateMaster.xEndSessionFade = null;
            xRenderMaster.xCurrentScreenFade = null;
            xStateMaster.xGameOverControl = new GameOverControl();
            xStateMaster.enPlayingState = StateMaster.GameplayStates.Playing;
        }

        /// <summary>
        /// Gives a player its render component (made once, following the entity's transform) and
        /// builds its animations from its current looks and gear, then faces it the way it looks.
        /// </summary>
        public void _Player_InitPlayerView(PlayerView xView)
        {
            PlayerEntity xEntity = xView.xEntity;
            if (xEntity.xRenderComponent == null)
                xEntity.xRenderComponent = new PlayerRenderComponent(xEntity);
            if (xEntity.xAttackPhase == null)
                xEntity.xAttackPhase = new AnimatedAttackPhase(xEntity.xRenderComponent, xEntity);
            xEntity.xRenderComponent.xTransform = xEntity.xTransform;
            xEntity.xRenderComponent.RefreshColorShader(xView.xEquipment.xClothingSet);
            _Animations_InitPlayerRendercomponent(xView, xEntity.xRenderComponent);
            xEntity.xRenderComponent.SwitchAnimation(xEntity.byAnimationDirection, Animation.CancelOptions.RestartIfPlaying);
            if (!xRenderMaster.CheckForRendercomponent(xEntity.xRenderComponent, RenderMaster.SubRenderLayer.Sorted))
                xRenderMaster.RegisterSortedRenderComponent(xEntity.xRenderComponent);
        }

        /// <summary>
        /// Builds the player's base animations: standing (0-3) and walking (4-7) per direction
        /// (up, right, down, left), the potions' drinks (2309-2319), the weapon and spell animations (_Animations_SetWeaponAnimations,
        /// _Animations_SetSpellAnimations), the catch poses (_Animations_AddCatchPoses), the item-get and fishing poses
        /// (_Animations_AddFishingPoses), then, unless bSkipShield, the shield set (_Animations_SetShield).
        /// </summary>
        public void _Animations_InitPlayerRendercomponent(PlayerView xPlayerView, PlayerRenderComponent xAnimlol, bool bSkipShield)
        {
            string[] asDirections = { "Up", "Right", "Down", "Left" };
            for (byte by = 0; by < 4; by++)
            {
                xAnimlol.dixAnimations[by] = new PlayerAnimation(by, by, _Animations_GetAnimationSet(xPlayerView, "Idle", asDirections[by], false, false, true, false),
                    new Vector2(12f, 30f), 4, 1, 24, 32, 0, 0, 1, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, true);
                xAnimlol.dixAnimations[(ushort)(4 + by)] = new PlayerAnimation((ushort)(4 + by), by, _Animations_GetAnimationSet(xPlayerView, "Walk/" + asDirections[by], asDirections[by], false, false, true, false),
                    new Vector2(12f, 30f), 4, 10, 24, 34, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, true);
            }
            // The potions' drinks: at their third frame those of the potion menu (_Player_UsePotion,
            // 2309-2318) apply the potion to drink (callback 10), the health potion's (_Item_Use,
            // 2319) heals and uses the potion up (callback 11), both by _Player_ActivatePotion; they
            // end standing the way the player faces. Sheet and frame count are plain picks: no file
            // gives them.
            for (ushort iID = 2309; iID <= 2319; iID++)
                xAnimlol.dixAnimations[iID] = new PlayerAnimation(iID, 2, _Animations_GetAnimationSet(xPlayerView, "Potion/Drink", "Down", false, false, true, false),
                    new Vector2(12f, 30f), 4, 6, 24, 32, 0, 0, 6, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 3), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, iID == 2319 ? 11 : 10)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimationOfWantedQuad, 0)));
            // The stuck poses of a freeze, a root and a tornado (FrozenPlayer, RootedPlayer,
            // TornadoedPlayer; ids in PlayerEntity.AzothAnimations), per direction: rooted
            // (2607-2610) holds until its root switches the player away; frozen or spun
            // (2600-2603) ends standing after 128 frames, past the ice's longest hold (its HP, 120),
            // as the ice that a hit on the player ends leaves the pose; a root's shake (2615-2618)
            // falls back to the rooted pose; the push a tornado throws with (1200-1203) ends
            // standing. None can be cancelled by moving. Sheets and frame counts are plain picks:
            // no file gives them.
            for (byte by = 0; by < 4; by++)
            {
                ushort iFrozen = (ushort)(PlayerEntity.AzothAnimations.RootedEnd + by), iRooted = (ushort)(iFrozen + 7), iShake = (ushort)(iFrozen + 15), iPush = (ushort)(PlayerEntity.AzothAnimations.PushingStart + by);
                xAnimlol.dixAnimations[iFrozen] = new PlayerAnimation(iFrozen, by, _Animations_GetAnimationSet(xPlayerView, "Frozen", asDirections[by], false, false, true, false),
                    new Vector2(12f, 30f), 4, 32, 24, 32, 0, 0, 32, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimationOfWantedQuad, 0)));
                xAnimlol.dixAnimations[iRooted] = new PlayerAnimation(iRooted, by, _Animations_GetAnimationSet(xPlayerView, "Rooted", asDirections[by], false, false, true, false),
                    new Vector2(12f, 30f), 4, 1, 24, 32, 0, 0, 1, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false, false);
                xAnimlol.dixAnimations[iShake] = new PlayerAnimation(iShake, by, _Animations_GetAnimationSet(xPlayerView, "Rooted/Shake", asDirections[by], false, false, true, false),
                    new Vector2(12f, 30f), 4, 3, 24, 32, 0, 0, 3, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimationOfWantedQuad, (float)PlayerEntity.AzothAnimations.RootedEnd + 7)));
                xAnimlol.dixAnimations[iPush] = new PlayerAnimation(iPush, by, _Animations_GetAnimationSet(xPlayerView, "Push", asDirections[by], false, false, true, false),
                    new Vector2(12f, 30f), 6, 4, 24, 32, 0, 0, 4, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimationOfWantedQuad, 0)));
            }
            _Animations_SetWeaponAnimations(xPlayerView, xAnimlol);
            _Animations_SetSpellAnimations(xPlayerView, xAnimlol);
            _Animations_AddCatchPoses(xPlayerView, xAnimlol);
            _Animations_AddFishingPoses(xPlayerView, xAnimlol);
            if (!bSkipShield)
                _Animations_SetShield(xPlayerView, xAnimlol);
        }

        /// <summary>
        /// Picks the player's stance from its movement input: idle (0-3) or walking (4-7) in the
        /// facing direction, and with a raised shield holding (20-23) or walking (28-31); a bow pose
        /// (320-339) whose bow is no longer ready (a shield press puts it away) gives way to idle or
        /// walking, as the first commit's recheck does. Other animations (attacks, casts, hits...)
        /// run to their end untouched.
        /// </summary>
        public void _IngameInput_AnimationHandling(PlayerView xView)
        {
            PlayerEntity xEntity = xView.xEntity;
            InputComponent xIn = xEntity.xInput;
            xEntity.byInputDirection = xIn.byLastDirectionPressed;
            bool bMoving = xIn.bMoveUp || xIn.bMoveRight || xIn.bMoveDown || xIn.bMoveLeft;
            if (bMoving && !xIn.bLockStrafe && !xIn.IsDirectionPressed(xEntity.byAnimationDirection))
                xEntity.byAnimationDirection = xIn.byLastDirectionPressed;

            ushort iActive = xEntity.xRenderComponent.iActiveAnimation;
            ushort iBase;
            if (iActive < 8)
                iBase = (ushort)(bMoving ? 4 : 0);
            else if (Utility.IsWithinRange(iActive, 20, 23) || Utility.IsWithinRange(iActive, 28, 31))
                iBase = (ushort)(bMoving ? 28 : 20);
            else if (Utility.IsWithinRange(iActive, 320, 339) && !xEntity.bBowReady)
                iBase = (ushort)(bMoving ? 4 : 0);
            else
                return;
            xEntity.xRenderComponent.SwitchAnimation((ushort)(iBase + xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
        }

        /// <summary>
        /// Replaces button tags such as "[R1BUTTON]" or "[ACTIONBUTTON]" (a button of
        /// LocalInputHelper, upper case, without a trailing "Button", then "BUTTON") with the key
        /// it is bound to, or with the gamepad button when a gamepad is used.
        /// </summary>
        public string String_ParseButtons(string sText)
        {
            if (sText.IndexOf('[') < 0)
                return sText;
            foreach (FieldInfo xField in typeof(LocalInputHelper).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (xField.FieldType != typeof(GameButton))
                    continue;
                string sName = xField.Name.EndsWith("Button") && xField.Name != "Button" ? xField.Name.Substring(0, xField.Name.Length - 6) : xField.Name;
                string sTag = "[" + sName.ToUpperInvariant() + "BUTTON]";
                if (!sText.Contains(sTag))
                    continue;
                GameButton xButton = (GameButton)xField.GetValue(xInput_Game);
                string sBound = xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360 ? xButton.Button.ToString() : xButton.ToString();
                sText = sText.Replace(sTag, sBound);
            }
            return sText;
        }

        static readonly Regex regexLibraryString = new Regex(@"\{lib=([^:}]+):([^}]+)\}");

        /// <summary>
        /// Replaces each "{lib=Category:ID}" with that text of the text library (itself parsed the
        /// same way).
        /// </summary>
        public string String_ParseLibraryStrings(string sText)
        {
            if (sText.IndexOf("{lib=", StringComparison.Ordinal) < 0)
                return sText;
            return regexLibraryString.Replace(sText, xMatch => MiscTextLibrary_GetText(xMatch.Groups[1].Value, xMatch.Groups[2].Value));
        }

        /// <summary>
        /// Pet messages (type 91, the type byte already read), then a sub-type byte. From a client
        /// to the host: 1 = its pet's new skin (byte); 2 = its new pet (int type, then PetInfo);
        /// 7 = pet hidden or shown (bool), passed on to the others as 7 = player ID (long) and bool.
        /// From the host: 2 = skin (byte) of the local player's pet of the type (int) that follows;
        /// 7 = player ID (long) and hidden (bool).
        /// </summary>
        public void _Pet_ParsePetMessage(InMessage msg)
        {
            byte bySubType = msg.ReadByte();
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                PlayerView xView = dixPlayers[msg.iConnectionIdentifier];
                if (bySubType == 1)
                {
                    byte bySkin = msg.ReadByte();
                    xView.xEquipment.xActivePet.bySkin = bySkin;
                    _Pet_ReSkin(_Pet_FindPetInstanceOfOwner(xView), bySkin);
                }
                else if (bySubType == 2)
                {
                    PetInfo xPet = new PetInfo(xView);
                    xPet.enNPCType = (NPCCodex.NPCTypes)msg.ReadInt32();
                    xPet.ReadFrom(msg);
                    xView.xEquipment.xActivePet = xPet;
                    _Pet_InstantiatePlayerPet(xView);
                }
                else if (bySubType == 7)
                {
                    bool bHide = msg.ReadBoolean();
                    xView.xEquipment.bHidePet = bHide;
                    foreach (PlayerView xOther in dixPlayers.Values)
                    {
                        if (xOther == xView || xOther == xLocalPlayer)
                            continue;
                        OutMessage om = _Network_CreateMessage();
                        om.Write(NetworkMessage.MessageTypes.PlayerPetActions);
                        om.Write((byte)7);
                        om.Write(xView.iConnectionIdentifier);
                        om.Write(bHide);
                        _Network_SendMessage(om, xOther);
                    }
                }
            }
            else
            {
                if (bySubType == 2)
                {
                    byte bySkin = msg.ReadByte();
                    NPCCodex.NPCTypes enType = (NPCCodex.NPCTypes)msg.ReadInt32();
                    if (xLocalPlayer.xEquipment.xActivePet != null && xLocalPlayer.xEquipment.xActivePet.enNPCType == enType)
                        xLocalPlayer.xEquipment.xActivePet.bySkin = bySkin;
                    _Pet_ReSkin(_Pet_FindPetInstanceOfTypeAndOwner(enType, xLocalPlayer), bySkin);
                }
                else if (bySubType == 7)
                {
                    long iID = msg.ReadInt64();
                    bool bHide = msg.ReadBoolean();
                    if (dixPlayers.ContainsKey(iID))
                        dixPlayers[iID].xEquipment.bHidePet = bHide;
                }
            }
        }

        /// <summary>
        /// A client's message 5: everything the host sent on joining has arrived. Its load counts
        /// as done only for a zoning the host is in when it comes (a zoning begun during the join,
        /// which the joining client does not report on); outside one a stored 100 would outlive
        /// into the lobby start, which keeps the reports, and pass the host's state-4 check before
        /// the client's own load.
        /// </summary>
        public void _Network_OnClientAllSynched(InMessage msg)
        {
            xNetworkInfo.sMessage = "Client synched!";
            if (xLevelMaster.xZoningHelper.IsZoning)
                xLevelMaster.xZoningHelper.ReportLoadInPlayer(msg.iConnectionIdentifier, 100);
        }
    }
}

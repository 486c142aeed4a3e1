/*
 * Grades one camera shot against the active photo quests, copies part of the rendered playfield
 * into a small render target, and shows it framed near the top-right corner for about 200 updates.
 * OnAdd does all the judging at once: it reads quest state, zone, and enemy and NPC animations and
 * positions, then fills recOverrideSource, picks a chat bubble and sets the success flag.
 * PreRender copies that area once, after any iDelayBeforeShot frames, and then leaves the
 * prerender queue. Render does nothing until that copy exists. Update advances iCounter, which
 * times the flash, slide-in, success event and fade-out, and ends the watcher at 200; OnRemove
 * frees the render target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SoG;
using Behaviours;

namespace Watchers
{
    public class PhotoTakenWatcher : Watcher
    {
        /// <summary>
        /// OnAdd registers this with both the prerender queue and the GUI render list. PreRender
        /// removes it from the first after the capture, and Update unregisters it at iCounter 200.
        /// </summary>
        public DelegateRenderComponent delRender;
        /// <summary>
        /// Holds the captured snapshot. Its 192 width sets the scale PreRender uses, and OnRemove
        /// disposes it and sets it to null, which makes Render return early.
        /// </summary>
        public RenderTarget2D rt2d;

        /// <summary>
        /// Frames since the watcher was added, advanced once per Update. Values below 12 give the
        /// white flash and slide-in, 160 fires the success event, 171 to 200 fade the photo out,
        /// and 200 ends the watcher.
        /// </summary>
        private int iCounter = 0;

        /// <summary>
        /// Set only after PreRender has drawn into rt2d, so Render never shows a target that has
        /// not been filled yet.
        /// </summary>
        private bool bPreRendered = false;
        /// <summary>
        /// Chooses the confirm or decline seal in Render, and gates the successful-photo event at
        /// iCounter 160.
        /// </summary>
        private bool bSuccessfulPhoto = false;
        /// <summary>
        /// Set when no exposure quest applies; Render then omits both seals and crops the frame.
        /// </summary>
        private bool bFreePhoto = false;

        /// <summary>
        /// Number of PreRender calls to skip before capturing. Each skipped call lowers it by one,
        /// and zero or less captures at once.
        /// </summary>
        public int iDelayBeforeShot;

        /// <summary>
        /// Set only by the roguelike pumpkin branch, where it moves the captured area 35 units
        /// against the player's facing direction.
        /// </summary>
        public Vector2 v2CameraOffset = Vector2.Zero;

        /// <summary>
        /// OnAdd's verdict. Success, NearSuccess, Fail and TotalFail are graded outcomes that pick
        /// a bubble. NoPhotoHere, NoPhotoAnywhere and MemoryRoom mark a finished objective, a quest
        /// in objective group 1, or a level with the "Memory" teleport disable.
        /// </summary>
        public enum SuccessGrade { Success, NearSuccess, Fail, TotalFail, NoPhotoHere, NoPhotoAnywhere, MemoryRoom }

        /// <summary>
        /// Source area in the playfield render target that PreRender scales into rt2d. If left
        /// Empty, the photo is solid black.
        /// </summary>
        private Rectangle recOverrideSource = Rectangle.Empty;

        /// <summary>
        /// The frame, confirm and decline textures are loaded once in OnAdd from the global content
        /// manager.
        /// </summary>
        private Texture2D txFrame;
        private Texture2D txConfirm;
        private Texture2D txDecline;
        
        /// <summary>
        /// Maps the active exposure side quest and the current zone or region to one of three photo
        /// objectives. ForExposure is checked first, then ForMoreExposure, then ForMostExposure, so
        /// the first active quest wins. For example, with ForMoreExposure active in
        /// FlyingTemple_BossRoom the result is _DoStuff_TakePhotoC, and any zone not named gives
        /// _DoStuff_TakePhotoB. With none of the three active it returns None, which OnAdd treats
        /// as a free photo.
        /// </summary>
        public static Quests.Objective_SpecialObjective.UniqueID GetQuestIDOfPhoto()
        {
            Quests.Objective_SpecialObjective.UniqueID questID = Quests.Objective_SpecialObjective.UniqueID.None;

            if (CAS.IsQuestActive(Quests.QuestCodex.QuestID._SideQuest_ForExposure))
            {
                // Any zone other than the two named ones falls through to TakePhotoB.
                if (CAS.CurrentZone == Level.ZoneEnum.WinterLand_FaeVillage)
                    questID = Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoA;
                else if (CAS.CurrentZone == Level.ZoneEnum.EvergrindCity_Main)
                    questID = Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoC;
                else
                    questID = Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoB;
            }
            else if (CAS.IsQuestActive(Quests.QuestCodex.QuestID._SideQuest_ForMoreExposure))
            {
                if (CAS.CurrentZone == Level.ZoneEnum.HalloweenForestEast)
                    questID = Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoA;
                else if (CAS.CurrentZone == Level.ZoneEnum.FlyingTemple_BossRoom)
                    questID = Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoC;
                else
                    questID = Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoB;
            }
            else if (CAS.IsQuestActive(Quests.QuestCodex.QuestID._SideQuest_ForMostExposure))
            {
                // Unlike the other two quests, the fallback here is TakePhotoA, and B is chosen by
                // the whole PillarMountains region rather than by one zone.
                if (CAS.CurrentZone == Level.ZoneEnum.FirstVillage_Outside)
                    questID = Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoC;
                else if (CAS.CurrentRegion == Level.WorldRegion.PillarMountains)
                    questID = Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoB;
                else
                    questID = Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoA;
            }

            return questID;
        }

        /// <summary>
        /// Runs once when the watcher is added and does the whole judgement up front. It registers
        /// rendering, loads textures, computes resultGrade and recOverrideSource from the game
        /// state of this frame, then picks the speech bubble. Everything PreRender and Render later
        /// show is fixed here.
        /// </summary>
        public override void OnAdd()
        {
            // Both delegates point at this instance. The prerender queue entry performs the
            // one-time capture, and the GUI registration draws the framed photo every frame until
            // Unregister.
            this.delRender = new DelegateRenderComponent(new DelegateRenderComponent.RenderDelegate(this.Render), new DelegateRenderComponent.PreRenderDelegate(this.PreRender));
            Program.game.xRenderMaster.lxPreRenderQueue.Add(this.delRender);
            Program.game.xRenderMaster.RegisterGUIRenderComponent(this.delRender);

            this.rt2d = new RenderTarget2D(Program.game.GraphicsDevice, 192, 108);          // A small frame offset of 6 pixels to each side is also included, so the frame's outer dimension is 204x120

            this.txFrame = CAS.GlobalContent.Load<Texture2D>("GUI/HUD/Roguelike/photoframe");
            this.txConfirm = CAS.GlobalContent.Load<Texture2D>("GUI/HUD/Roguelike/photoframe_yes");
            this.txDecline = CAS.GlobalContent.Load<Texture2D>("GUI/HUD/Roguelike/photoframe_no");

            // Stays TotalFail when no branch finds a subject, which leads to the all-wrong bubble
            // and a player-centred shot.
            PhotoTakenWatcher.SuccessGrade resultGrade = SuccessGrade.TotalFail;

            // In roguelike mode the quest checks below run in order, and only the first active
            // quest is judged.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                if (CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._RogueLikeQuest_ASmashingPhoto) != null)            // Papa Slime prepare
                {
                    // Each Papa Slime found resets the grade to Fail. With several of them, the
                    // last one scanned decides, unless an earlier one already succeeded and left
                    // the loop.
                    foreach (Enemy mon in Program.game.dixEnemyList.Values)
                    {
                        if (mon.enType == EnemyCodex.EnemyTypes.PapaSlime)
                        {
                            resultGrade = SuccessGrade.Fail;

                            // Since Papa Slime is knocked out by a cooking pot, we just check his anim/frame, and not his status effects... Apart from the knocked out stun.
                            int iVisibleWidth = 256;
                            int iVisibleHeight = 144;
                            // A 256x144 area centred on the slime and raised 28 units. PreRender
                            // scales it by 192/256 = 0.75 to fill the 192x108 target.
                            this.recOverrideSource = new Rectangle((int)mon.xTransform.v2Pos.X - iVisibleWidth / 2, (int)mon.xTransform.v2Pos.Y - iVisibleHeight / 2 - 28, iVisibleWidth, iVisibleHeight);

                            // Animations 4 to 7 give NearSuccess; only rendered frames 10 to 15 of
                            // them give Success.
                            if (Utility.IsWithinRange(mon.xRenderComponent.iActiveAnimation, 4, 7))
                            {
                                resultGrade = SuccessGrade.NearSuccess;

                                if (Utility.IsWithinRange(mon.xRenderComponent.GetCurrentAnimation().iRenderedFrame, 10, 15))
                                {
                                    resultGrade = SuccessGrade.Success;

                                    this.bSuccessfulPhoto = true;
                                    // Leaving the loop here keeps a later Papa Slime from setting
                                    // the grade back to Fail.
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._RogueLikeQuest_PumpkinMixer) != null)         // Pumpkin in apple trees
                {
                    // Any Pumpkin still in the enemy list makes this at least Fail. With no
                    // Pumpkin and no matching pose below, the grade stays TotalFail.
                    foreach (Enemy mon in Program.game.dixEnemyList.Values)
                    {
                        if (mon.enType == EnemyCodex.EnemyTypes.Pumpkin)
                            resultGrade = SuccessGrade.Fail;
                    }

                    bool bVisibleTarget = false;
                    // Only these two player animation ranges count as aiming the camera; any other
                    // pose skips the pumpkin-death check.
                    if (Utility.IsWithinRange(CAS.LocalPlayer.xEntity.xRenderComponent.iActiveAnimation, 112, 119) || Utility.IsWithinRange(CAS.LocalPlayer.xEntity.xRenderComponent.iActiveAnimation, 156, 163))
                    {
                        // The facing vector is negated and scaled by 35. If the helper returned
                        // (1, 0), the offset would be (-35, 0) and the capture below would move 35
                        // units left.
                        this.v2CameraOffset = -Utility.AnimationDirectionToVector2(CAS.LocalPlayer.xEntity.byAnimationDirection) * 35f;
                        bVisibleTarget = true;
                        resultGrade = SuccessGrade.Fail;
                        // The capture is a 192x108 area around the player, raised 8 and shifted by
                        // v2CameraOffset, so it is copied at scale 1.
                        int iVisibleWidth = 192;
                        int iVisibleHeight = 108;

                        // Seems pumpkin is visible to the camera... Or...
                        this.recOverrideSource = new Rectangle((int)CAS.LocalPlayer.xEntity.xTransform.v2Pos.X - iVisibleWidth / 2 + (int)this.v2CameraOffset.X, (int)CAS.LocalPlayer.xEntity.xTransform.v2Pos.Y - iVisibleHeight / 2 - 8 + (int)this.v2CameraOffset.Y, iVisibleWidth, iVisibleHeight);
                    }

                    if (bVisibleTarget)
                    {
                        // Is the splash result fine?
                        bool bFinal = false;

                        // Holds one entry per PumpkinDeath effect: the closest animation direction
                        // from the player to that effect. Only the count of entries is used here.
                        List<int> lxDirections = new List<int>();
                        foreach (IEffect effect in Program.game.lxEffects)                                                  // Right after being defeated, the Pumpkin monster still exists. Until the next Update() in EntitiyMaster at least
                        {
                            if (effect is SortedAnimated && (effect as SortedAnimated).enEffectType == SortedAnimated.SortedAnimatedEffects.PumpkinDeath)
                            {
                                lxDirections.Add(Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(effect.xRenderComponent.xTransform.v2Pos - CAS.LocalPlayer.xEntity.xTransform.v2Pos)));
                                // bFinal becomes true if any such effect is still below rendered
                                // frame 5.
                                if (effect.xRenderComponent.AsAnimated().GetCurrentAnimation().iRenderedFrame < 5)
                                    bFinal = true;
                            }
                        }

                        // Three or more deaths with at least one still early give Success; two or
                        // more give NearSuccess. For example, three effects all past frame 5 give
                        // NearSuccess. A Success here gets bSuccessfulPhoto from the speech
                        // section below.
                        if (lxDirections.Count >= 3 && bFinal != false)
                            resultGrade = SuccessGrade.Success;
                        else if (lxDirections.Count >= 2)
                            resultGrade = SuccessGrade.NearSuccess;
                    }

                }
                else if (CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._RogueLikeQuest_PumpkinMixer) != null)         // Pumpkin judging from above
                {
                    foreach (Enemy mon in Program.game.dixEnemyList.Values)
                    {
                        if (mon.enType == EnemyCodex.EnemyTypes.Pumpkin)
                            resultGrade = SuccessGrade.Fail;
                    }

                    bool bPerspectiveFromGI = false;
                    if (Utility.IsWithinRange(CAS.LocalPlayer.xEntity.xRenderComponent.iActiveAnimation, 208, 211) || Utility.IsWithinRange(CAS.LocalPlayer.xEntity.xRenderComponent.iActiveAnimation, 280, 283) || Utility.IsWithinRange(CAS.LocalPlayer.xEntity.xRenderComponent.iActiveAnimation, 284, 287))
                    {
                        bPerspectiveFromGI = true;
                        resultGrade = SuccessGrade.Fail;
                        int iVisibleWidth = 192;
                        int iVisibleHeight = 108;

                        // Seems pumpkin is visible to the camera... Or...
                        this.recOverrideSource = new Rectangle((int)CAS.LocalPlayer.xEntity.xTransform.v2Pos.X - iVisibleWidth / 2, (int)CAS.LocalPlayer.xEntity.xTransform.v2Pos.Y - iVisibleHeight / 2 - 8, iVisibleWidth, iVisibleHeight);
                    }

                    if (bPerspectiveFromGI)
                    {
                        // Is the splash result fine?
                        bool bFinal = false;

                        List<int> lxDirections = new List<int>();
                        foreach (IEffect effect in Program.game.lxEffects)                                                  // Right after being defeated, the Pumpkin monster still exists. Until the next Update() in EntitiyMaster at least
                        {
                            if (effect is SortedAnimated && (effect as SortedAnimated).enEffectType == SortedAnimated.SortedAnimatedEffects.PumpkinDeath)
                            {
                                lxDirections.Add(Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(effect.xRenderComponent.xTransform.v2Pos - CAS.LocalPlayer.xEntity.xTransform.v2Pos)));
                                if (effect.xRenderComponent.AsAnimated().GetCurrentAnimation().iRenderedFrame < 5)
                                    bFinal = true;
                            }
                        }
                        foreach (Enemy en in Program.game.xEntityMaster.lxActiveEnemies)
                        {
                            if (en.enType == EnemyCodex.EnemyTypes.Pumpkin && en.xBaseStats.iHP <= 0 && en.bDefeated == false)
                            {
                                lxDirections.Add(Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(en.xRenderComponent.xTransform.v2Pos - CAS.LocalPlayer.xEntity.xTransform.v2Pos)));
                            }
                        }

                        if ((lxDirections.Contains(0) && lxDirections.Contains(2)) || (lxDirections.Contains(1) && lxDirections.Contains(3)))
                        {
                            if (lxDirections.Count >= 3 && bFinal != false)
                                resultGrade = SuccessGrade.Success;
                            else
                                resultGrade = SuccessGrade.NearSuccess;
                        }
                        else if (lxDirections.Count >= 3)
                            resultGrade = SuccessGrade.NearSuccess;
                    }

                }
                else if (CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._RogueLikeQuest_BoringTheElder) != null)         // White Bunny at the May Tree
                {
                    // Every RabbyWhite scanned resets the grade to Fail, and there is no break, so
                    // the last bunny in the list decides the result.
                    foreach (Enemy mon in Program.game.dixEnemyList.Values)
                    {
                        if (mon.enType == EnemyCodex.EnemyTypes.RabbyWhite)
                        {
                            // Only check for close position, not exact splash circumstance
                            resultGrade = SuccessGrade.Fail;

                            int iVisibleWidth = 256;
                            int iVisibleHeight = 144;
                            // A 256x144 area centred on the bunny without any raise, scaled by
                            // 0.75 like the Papa Slime shot.
                            this.recOverrideSource = new Rectangle((int)mon.xTransform.v2Pos.X - iVisibleWidth / 2, (int)mon.xTransform.v2Pos.Y - iVisibleHeight / 2, iVisibleWidth, iVisibleHeight);

                            // bKilledByBoar gives NearSuccess. Animation 10002 or 10003 at
                            // rendered frame 7 or lower raises it to Success.
                            if (((mon.xBehaviour as WhiteBunnyAI).bKilledByBoar) == true)
                            {
                                resultGrade = SuccessGrade.NearSuccess;

                                if (mon.xRenderComponent.iActiveAnimation == 10002 || mon.xRenderComponent.iActiveAnimation == 10003)
                                {
                                    if (mon.xRenderComponent.GetCurrentAnimation().iRenderedFrame <= 7)
                                    {
                                        resultGrade = SuccessGrade.Success;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Default capture outside roguelike mode: 192x108 in screen space around the
                // player, raised 8. With the player at (500, 300) and the camera top-left at (200,
                // 100), it starts at (204, 138).
                this.recOverrideSource = new Rectangle((int)(CAS.LocalPlayer.xEntity.xTransform.v2Pos.X - CAS.Camera.v2TopLeft.X) - 192 / 2, (int)(CAS.LocalPlayer.xEntity.xTransform.v2Pos.Y - CAS.Camera.v2TopLeft.Y) - 108 / 2 - 8, 192, 108);
                // The camera view rectangle shrunk by 100 on the left and right and by 40 on the
                // top and bottom; most subjects must stand inside it. A view of (1000, 500, 640,
                // 360) becomes (1100, 540, 440, 280).
                Rectangle recCameraViewEdge = new Rectangle(CAS.Camera.recViewRec.Left + 100, CAS.Camera.recViewRec.Top + 40, CAS.Camera.recViewRec.Width - 200, CAS.Camera.recViewRec.Height - 80);

                Quests.Objective_SpecialObjective.UniqueID questID = PhotoTakenWatcher.GetQuestIDOfPhoto();            // Hordes' Exposure : 0 - Lalalanana, 1 - Blur, 2 - Potion_Boy

                // Filled by the assignments inside the conditions below with the first active
                // exposure quest in the chain.
                Quests.Quest activeQuest = null;

                // Tested before any quest, so the memory-room result takes priority over every
                // quest objective.
                if (Program.game.xLevelMaster.HasSpecificTeleportDisable("Memory"))
                {
                    resultGrade = SuccessGrade.MemoryRoom;              // Special speech subject (who are you? / this isn't it)
                }
                else if ((activeQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_ForExposure)) != null)
                {
                    // Objective group 1 of each quest means no photo is wanted anywhere, so
                    // judging stops there. NoPhotoAnywhere gets no bubble below.
                    if (activeQuest.byCurrentObjectiveGroup == 1)
                        resultGrade = SuccessGrade.NoPhotoAnywhere;
                    else if (questID == Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoA)
                    {
                        // Objective indexes 0, 1 and 2 pair with photos A, B and C. A finished
                        // objective gives NoPhotoHere.
                        if (activeQuest.lxObjectives[0].bFinished)
                            resultGrade = SuccessGrade.NoPhotoHere;
                        else
                        {
                            {
                                // Each Fae NPC of the three listed types is judged in turn.
                                foreach (NPC npc in Program.game.dixNPCList.Values)
                                {
                                    if (npc.enType == NPCCodex.NPCTypes.Fae_Lalala || npc.enType == NPCCodex.NPCTypes.Fae_Nanana || npc.enType == NPCCodex.NPCTypes.Fae_Dadida)
                                    {
                                        // Keeps a NearSuccess already found for an earlier NPC.
                                        // The same pattern in the later branches stops a later
                                        // subject from lowering the best grade found so far.
                                        if (resultGrade != SuccessGrade.NearSuccess)
                                            resultGrade = SuccessGrade.Fail;
                                        int iVisibleWidth = 192;
                                        int iVisibleHeight = 108;
                                        Rectangle recAbristler = new Rectangle(10288 - 9945, 873, 376, 228);
                                        // If the player stands outside recAbristler, the loop ends
                                        // at Fail with the default player-centred capture.
                                        if (!recAbristler.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                                            break;
                                        Vector2 v2PhotoLocation = new Vector2(572f, 1032f);
                                        // The capture centres on a fixed world point, converted to
                                        // screen space by subtracting the camera top-left.
                                        this.recOverrideSource = new Rectangle((int)(v2PhotoLocation.X - CAS.Camera.v2TopLeft.X) - iVisibleWidth / 2, (int)(v2PhotoLocation.Y - CAS.Camera.v2TopLeft.Y) - iVisibleHeight / 2, iVisibleWidth, iVisibleHeight);

                                        // The Sit_Up animation gives NearSuccess; the MusicSpit
                                        // frame range gives Success and ends the search.
                                        if (npc.xRenderComponent.iActiveAnimation == (int)NPCCodex.AnimationType.Sit_Up)
                                        {
                                            resultGrade = SuccessGrade.NearSuccess;

                                            if (Utility.IsWithinRange(npc.xRenderComponent.GetCurrentAnimation().iRenderedFrame, (int)NPCCodex.FirstVillage_NPCAnimFrames.NananaSitUp_MusicSpit_Start, (int)NPCCodex.FirstVillage_NPCAnimFrames.NananaSitUp_MusicSpit_End))
                                            {
                                                resultGrade = SuccessGrade.Success;

                                                this.bSuccessfulPhoto = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (questID == Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoB)
                    {
                        if (activeQuest.lxObjectives[1].bFinished)
                            resultGrade = SuccessGrade.NoPhotoHere;
                        else
                        {
                            // A yeti outside recCameraViewEdge can only produce Fail and leaves
                            // the capture unchanged.
                            foreach (Enemy mon in Program.game.dixEnemyList.Values)
                            {
                                if (mon.enType == EnemyCodex.EnemyTypes.Yeti)
                                {
                                    if (resultGrade != SuccessGrade.NearSuccess)
                                        resultGrade = SuccessGrade.Fail;

                                    if (recCameraViewEdge.Contains(Utility.Vector2ToPoint(mon.xTransform.v2Pos)))
                                    {
                                        int iVisibleWidth = 192;
                                        int iVisibleHeight = 108;
                                        // Centred on the yeti and raised 12; the last visible yeti
                                        // scanned sets the capture.
                                        this.recOverrideSource = new Rectangle((int)(mon.xTransform.v2Pos.X - CAS.Camera.v2TopLeft.X) - iVisibleWidth / 2, (int)(mon.xTransform.v2Pos.Y - CAS.Camera.v2TopLeft.Y) - iVisibleHeight / 2 - 12, iVisibleWidth, iVisibleHeight);

                                        // Animations 28 to 31 give NearSuccess; rendered frames 8
                                        // to 29 of them give Success.
                                        if (Utility.IsWithinRange(mon.xRenderComponent.iActiveAnimation, 28, 31))
                                        {
                                            resultGrade = SuccessGrade.NearSuccess;

                                            if (Utility.IsWithinRange(mon.xRenderComponent.GetCurrentAnimation().iRenderedFrame, 8, 29))
                                            {
                                                resultGrade = SuccessGrade.Success;

                                                this.bSuccessfulPhoto = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (questID == Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoC)
                    {
                        if (activeQuest.lxObjectives[2].bFinished)
                            resultGrade = SuccessGrade.NoPhotoHere;
                        else
                        {
                            foreach (NPC npc in Program.game.dixNPCList.Values)
                            {
                                // Same scheme for the potion NPC: inside the view edge, Talk_Left
                                // gives NearSuccess and the LeftTalk_ToLoad frame range gives
                                // Success. This capture is raised 20.
                                if (npc.enType == NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott)
                                {
                                    if (resultGrade != SuccessGrade.NearSuccess)
                                        resultGrade = SuccessGrade.Fail;

                                    if (recCameraViewEdge.Contains(Utility.Vector2ToPoint(npc.xTransform.v2Pos)))
                                    {
                                        int iVisibleWidth = 192;
                                        int iVisibleHeight = 108;
                                        this.recOverrideSource = new Rectangle((int)(npc.xTransform.v2Pos.X - CAS.Camera.v2TopLeft.X) - iVisibleWidth / 2, (int)(npc.xTransform.v2Pos.Y - CAS.Camera.v2TopLeft.Y) - iVisibleHeight / 2 - 20, iVisibleWidth, iVisibleHeight);
                                        if (npc.xRenderComponent.iActiveAnimation == (int)NPCCodex.AnimationType.Talk_Left)
                                        {
                                            resultGrade = SuccessGrade.NearSuccess;

                                            if (Utility.IsWithinRange(npc.xRenderComponent.GetCurrentAnimation().iRenderedFrame, (int)NPCCodex.Evergrind_NPCAnimFrames.LeftTalk_ToLoad_Start, (int)NPCCodex.Evergrind_NPCAnimFrames.LeftTalk_ToLoad_End))
                                            {
                                                resultGrade = SuccessGrade.Success;

                                                this.bSuccessfulPhoto = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if ((activeQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_ForMoreExposure)) != null)
                {
                    if (activeQuest.byCurrentObjectiveGroup == 1)
                        resultGrade = SuccessGrade.NoPhotoAnywhere;
                    else if (questID == Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoA)
                    {
                        if (activeQuest.lxObjectives[0].bFinished)
                            resultGrade = SuccessGrade.NoPhotoHere;
                        else
                        {
                            foreach (Enemy mon in Program.game.dixEnemyList.Values)
                            {
                                // A Ghosty counts only inside the view edge and at alpha 0.4 or
                                // more. A faded one is ignored entirely, so the grade can stay
                                // TotalFail.
                                if (mon.enType == EnemyCodex.EnemyTypes.Ghosty && recCameraViewEdge.Contains(Utility.Vector2ToPoint(mon.xTransform.v2Pos)) && !(mon.xRenderComponent.fAlpha < 0.4f))             // Test if ghosty's faded to "sleeping" mode or not...
                                {
                                    if (resultGrade != SuccessGrade.NearSuccess)
                                        resultGrade = SuccessGrade.Fail;
                                    int iVisibleWidth = 192;
                                    int iVisibleHeight = 108;
                                    this.recOverrideSource = new Rectangle((int)(mon.xTransform.v2Pos.X - CAS.Camera.v2TopLeft.X) - iVisibleWidth / 2, (int)(mon.xTransform.v2Pos.Y - CAS.Camera.v2TopLeft.Y) - iVisibleHeight / 2 - 12, iVisibleWidth, iVisibleHeight);
                                    // Two nested fixed areas: inside the larger gives NearSuccess,
                                    // and inside the smaller gives Success.
                                    Rectangle recGhostyLair = new Rectangle(10559 - 10289, 776, 678, 482);
                                    if (recGhostyLair.Contains(Utility.Vector2ToPoint(mon.xTransform.v2Pos)))
                                    {
                                        resultGrade = SuccessGrade.NearSuccess;

                                        recGhostyLair = new Rectangle(10918 - 10289, 946, 319, 185);
                                        if (recGhostyLair.Contains(Utility.Vector2ToPoint(mon.xTransform.v2Pos)))
                                        {
                                            resultGrade = SuccessGrade.Success;

                                            this.bSuccessfulPhoto = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (questID == Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoB)
                    {
                        if (activeQuest.lxObjectives[1].bFinished)
                            resultGrade = SuccessGrade.NoPhotoHere;
                        else
                        {
                            foreach (Enemy mon in Program.game.dixEnemyList.Values)
                            {
                                // For a Guardian, the CountdownBoom animation gives NearSuccess
                                // and its frame range gives Success.
                                if (mon.enType == EnemyCodex.EnemyTypes.Guardian)
                                {
                                    if (resultGrade != SuccessGrade.NearSuccess)
                                        resultGrade = SuccessGrade.Fail;

                                    if (recCameraViewEdge.Contains(Utility.Vector2ToPoint(mon.xTransform.v2Pos)))
                                    {
                                        int iVisibleWidth = 192;
                                        int iVisibleHeight = 108;
                                        this.recOverrideSource = new Rectangle((int)(mon.xTransform.v2Pos.X - CAS.Camera.v2TopLeft.X) - iVisibleWidth / 2, (int)(mon.xTransform.v2Pos.Y - CAS.Camera.v2TopLeft.Y) - iVisibleHeight / 2 - 12, iVisibleWidth, iVisibleHeight);

                                        if ((mon.xRenderComponent.iActiveAnimation) == (int)(BalloonGuardianAI.BalloonGuardian_AnimType.CountdownBoom))
                                        {
                                            resultGrade = SuccessGrade.NearSuccess;

                                            if (Utility.IsWithinRange(mon.xRenderComponent.GetCurrentAnimation().iRenderedFrame, (int)(BalloonGuardianAI.BalloonGuardian_AnimFrame.CountdownBoom_Start), (int)(BalloonGuardianAI.BalloonGuardian_AnimFrame.CountdownBoom_End)))
                                            {
                                                resultGrade = SuccessGrade.Success;

                                                this.bSuccessfulPhoto = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            // If no Guardian produced Success, crystal shield projectiles are
                            // judged as a second subject.
                            if (resultGrade != SuccessGrade.Success)
                            {
                                foreach (ISpellInstance inst in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                                {
                                    if (inst.enType == SpellCodex.SpellTypes._EnemySkill_Crystal_ShieldProjectile)
                                    {
                                        if (resultGrade != SuccessGrade.NearSuccess)
                                            resultGrade = SuccessGrade.Fail;

                                        if (recCameraViewEdge.Contains(Utility.Vector2ToPoint(inst.xTransform.v2Pos)))
                                        {
                                            resultGrade = SuccessGrade.NearSuccess;

                                            // The timer limit drops by 10 per difficulty level: 60
                                            // at iBaseDifficulty 0, 40 at 2. The capture moves to
                                            // the projectile only on Success; NearSuccess keeps
                                            // the earlier rectangle.
                                            if ((inst as _EnemySpells_CrystalShieldProjectile).iExistTimer <= 60 - GameSessionData.iBaseDifficulty * 10)
                                            {
                                                int iVisibleWidth = 192;
                                                int iVisibleHeight = 108;
                                                resultGrade = SuccessGrade.Success;
                                                this.recOverrideSource = new Rectangle((int)(inst.xTransform.v2Pos.X - CAS.Camera.v2TopLeft.X) - iVisibleWidth / 2, (int)(inst.xTransform.v2Pos.Y - CAS.Camera.v2TopLeft.Y) - iVisibleHeight / 2 - 12, iVisibleWidth, iVisibleHeight);

                                                this.bSuccessfulPhoto = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (questID == Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoC)
                    {
                        if (activeQuest.lxObjectives[2].bFinished)
                            resultGrade = SuccessGrade.NoPhotoHere;
                        else
                        {
                            // This objective needs no subject. Standing inside the fixed rectangle
                            // alone gives Success; anywhere else gives Fail.
                            resultGrade = SuccessGrade.Fail;
                            Rectangle recTalkAndTomato = new Rectangle(127, 267, 387, 127);
                            if (recTalkAndTomato.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                            {
                                Vector2 v2PhotoPos = new Vector2(320f, 291f);
                                int iVisibleWidth = 192;
                                int iVisibleHeight = 108;
                                // The capture centres on a fixed world point converted to screen
                                // space.
                                this.recOverrideSource = new Rectangle((int)(v2PhotoPos.X - CAS.Camera.v2TopLeft.X) - iVisibleWidth / 2, (int)(v2PhotoPos.Y - CAS.Camera.v2TopLeft.Y) - iVisibleHeight / 2, iVisibleWidth, iVisibleHeight);

                                resultGrade = SuccessGrade.Success;

                                this.bSuccessfulPhoto = true;

                                this.iDelayBeforeShot = 1;                                      // Since it's a black flash temporary cover screen, we delay it for a frame

                                // Every current effect is set fully transparent and gets a
                                // FadeInRenderComponent watcher. Because of the one-frame delay,
                                // the capture is taken after this change.
                                foreach (IEffect effect in Program.game.lxEffects)
                                {
                                    effect.xRenderComponent.fAlpha = 0f;
                                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(effect.xRenderComponent, 1, 1f, 0f, 60));
                                }
                            }
                        }
                    }
                }
                else if ((activeQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_ForMostExposure)) != null)
                {
                    if (activeQuest.byCurrentObjectiveGroup == 1)
                        resultGrade = SuccessGrade.NoPhotoAnywhere;
                    else if (questID == Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoA)
                    {
                        if (activeQuest.lxObjectives[0].bFinished)
                            resultGrade = SuccessGrade.NoPhotoHere;
                        else
                        {
                            // A boar counts only inside the view edge.
                            foreach (Enemy mon in Program.game.dixEnemyList.Values)
                            {
                                if (mon.enType == EnemyCodex.EnemyTypes.Boar && recCameraViewEdge.Contains(Utility.Vector2ToPoint(mon.xTransform.v2Pos)))
                                {
                                    if (resultGrade != SuccessGrade.NearSuccess)
                                        resultGrade = SuccessGrade.Fail;
                                    int iVisibleWidth = 192;
                                    int iVisibleHeight = 108;
                                    this.recOverrideSource = new Rectangle((int)(mon.xTransform.v2Pos.X - CAS.Camera.v2TopLeft.X) - iVisibleWidth / 2, (int)(mon.xTransform.v2Pos.Y - CAS.Camera.v2TopLeft.Y) - iVisibleHeight / 2 - 12, iVisibleWidth, iVisibleHeight);

                                    // A charging boar within 50 units of the player gives
                                    // NearSuccess. A positive iPhotoQuestObjectiveCounter on the
                                    // boar gives Success whether or not it is charging.
                                    if ((mon.xBehaviour as BoarAI).enCurrentAction == BoarAI.BoarAction.ChargeRun && Vector2.Distance(mon.xTransform.v2Pos, CAS.LocalPlayer.xEntity.xTransform.v2Pos) < 50f)
                                        resultGrade = SuccessGrade.NearSuccess;

                                    if ((mon.xBehaviour as BoarAI).iPhotoQuestObjectiveCounter > 0)
                                    {
                                        resultGrade = SuccessGrade.Success;

                                        this.bSuccessfulPhoto = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (questID == Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoB)
                    {
                        if (activeQuest.lxObjectives[1].bFinished)
                            resultGrade = SuccessGrade.NoPhotoHere;
                        else
                        {
                            const int minimumBees = 10;         // What it's supposed to be is 25, but the upper meadow have so many hostile ants, it's tragically impossible. So we bring it down a bit
                            // Five bees, half of minimumBees, is the NearSuccess threshold.
                            const int halfBees = minimumBees / 2;

                            foreach (Enemy mon in Program.game.dixEnemyList.Values)
                            {
                                if (mon.enType == EnemyCodex.EnemyTypes.Bee)
                                {
                                    // Reset for each visible bee, so each bee is tested in turn as
                                    // the centre of its own swarm.
                                    int iBeeCounter = 0;

                                    if (resultGrade != SuccessGrade.NearSuccess)
                                        resultGrade = SuccessGrade.Fail;

                                    if (recCameraViewEdge.Contains(Utility.Vector2ToPoint(mon.xTransform.v2Pos)))
                                    {
                                        int iVisibleWidth = 192;
                                        int iVisibleHeight = 108;
                                        this.recOverrideSource = new Rectangle((int)(mon.xTransform.v2Pos.X - CAS.Camera.v2TopLeft.X) - iVisibleWidth / 2, (int)(mon.xTransform.v2Pos.Y - CAS.Camera.v2TopLeft.Y) - iVisibleHeight / 2 - 12, iVisibleWidth, iVisibleHeight);

                                        // The screen-space capture becomes world coordinates again
                                        // by adding the camera top-left, so it can be compared
                                        // with bee positions.
                                        Rectangle recBeeSwarmCenter = new Rectangle(recOverrideSource.X + (int)CAS.Camera.v2TopLeft.X, recOverrideSource.Y + (int)CAS.Camera.v2TopLeft.Y, recOverrideSource.Width, recOverrideSource.Height);


                                        // The count includes the centre bee itself. For example, 7
                                        // bees inside gives NearSuccess, and 10 or more gives
                                        // Success and stops the search.
                                        foreach (Enemy monA in Program.game.dixEnemyList.Values)
                                        {
                                            if(monA.enType == EnemyCodex.EnemyTypes.Bee && recBeeSwarmCenter.Contains(Utility.Vector2ToPoint(monA.xTransform.v2Pos)))
                                            {
                                                iBeeCounter++;
                                            }
                                        }
                                        if (iBeeCounter >= halfBees)
                                        {
                                            resultGrade = SuccessGrade.NearSuccess;

                                            if (iBeeCounter >= minimumBees)
                                            {
                                                resultGrade = SuccessGrade.Success;

                                                this.bSuccessfulPhoto = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }


                            // Same projectile fallback as the Guardian photo, with the same
                            // difficulty-based timer limit.
                            if (resultGrade != SuccessGrade.Success)
                            {
                                foreach (ISpellInstance inst in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                                {
                                    if (inst.enType == SpellCodex.SpellTypes._EnemySkill_Crystal_ShieldProjectile)
                                    {
                                        if (resultGrade != SuccessGrade.NearSuccess)
                                            resultGrade = SuccessGrade.Fail;

                                        if (recCameraViewEdge.Contains(Utility.Vector2ToPoint(inst.xTransform.v2Pos)))
                                        {
                                            resultGrade = SuccessGrade.NearSuccess;

                                            if ((inst as _EnemySpells_CrystalShieldProjectile).iExistTimer <= 60 - GameSessionData.iBaseDifficulty * 10)
                                            {
                                                int iVisibleWidth = 192;
                                                int iVisibleHeight = 108;
                                                this.recOverrideSource = new Rectangle((int)(inst.xTransform.v2Pos.X - CAS.Camera.v2TopLeft.X) - iVisibleWidth / 2, (int)(inst.xTransform.v2Pos.Y - CAS.Camera.v2TopLeft.Y) - iVisibleHeight / 2 - 12, iVisibleWidth, iVisibleHeight);

                                                resultGrade = SuccessGrade.Success;

                                                this.bSuccessfulPhoto = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (questID == Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoC)
                    {
                        if (activeQuest.lxObjectives[2].bFinished)
                            resultGrade = SuccessGrade.NoPhotoHere;
                        else
                        {
                            // Fail unless the player stands inside recKidsArea; inside it the
                            // result is at least NearSuccess.
                            resultGrade = SuccessGrade.Fail;
                            Rectangle recKidsArea = new Rectangle(11160, 0, 640, 360);
                            if (recKidsArea.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                            {
                                // A fixed point inside that area, offset by the same 11160 at
                                // which the area starts.
                                Vector2 v2PhotoPos = new Vector2(416f, 215f) + new Vector2(11160f, 0f);
                                int iVisibleWidth = 192;
                                int iVisibleHeight = 108;
                                this.recOverrideSource = new Rectangle((int)(v2PhotoPos.X - CAS.Camera.v2TopLeft.X) - iVisibleWidth / 2, (int)(v2PhotoPos.Y - CAS.Camera.v2TopLeft.Y) - iVisibleHeight / 2, iVisibleWidth, iVisibleHeight);

                                resultGrade = SuccessGrade.NearSuccess;

                                // Kid1 is in the middle, if he's still there, until he dashes off screen.
                                NPC subjectNPC = CAS.GetNamedEntity(NPCCodex.NPCTypes.StarterTownKid01) as NPC;
                                // Success needs StarterTownKid01 to exist and to be on rendered
                                // frames 2 to 5 of its current animation. A null lookup leaves
                                // NearSuccess.
                                if (subjectNPC != null && Utility.IsWithinRange(subjectNPC.xRenderComponent.GetCurrentAnimation().iRenderedFrame, 2, 5))
                                {
                                    resultGrade = SuccessGrade.Success;
                                    this.bSuccessfulPhoto = true;
                                }
                            }
                        }
                    }
                }
            }

            // Now do speech?
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                // No roguelike branch sets the three special grades, so only the four graded
                // outcomes get a trunk bubble here.
                if (resultGrade == SuccessGrade.TotalFail)
                {
                    Program.game._RogueLike_TrunkChat_ShowBubble("PhotoTaken_Trunk_AllWrong01", 30, 160);
                    int iVisibleWidth = 256;
                    int iVisibleHeight = 144;
                    // A 256x144 area around the player, raised 8, replaces whatever capture was
                    // chosen.
                    this.recOverrideSource = new Rectangle((int)CAS.LocalPlayer.xEntity.xTransform.v2Pos.X - iVisibleWidth / 2, (int)CAS.LocalPlayer.xEntity.xTransform.v2Pos.Y - iVisibleHeight / 2 - 8, iVisibleWidth, iVisibleHeight);
                }
                else if (resultGrade == SuccessGrade.Fail)
                    Program.game._RogueLike_TrunkChat_ShowBubble("PhotoTaken_Trunk_BitWrong01", 30, 160);
                else if (resultGrade == SuccessGrade.NearSuccess)
                    Program.game._RogueLike_TrunkChat_ShowBubble("PhotoTaken_Trunk_AlmostRight01", 30, 160);
                else if (resultGrade == SuccessGrade.Success)
                {
                    Program.game._RogueLike_TrunkChat_ShowBubble("PhotoTaken_Trunk_Success01", 30, 160);

                    // Set here for every roguelike Success, including branches that did not set it
                    // themselves.
                    this.bSuccessfulPhoto = true;

                    Program.game.xSoundSystem.PlayInterfaceCue("DojoStarAppear");
                }
            }
            else
            {
                // Looked up again because the earlier questID was declared inside the else block
                // above and is out of scope here.
                Quests.Objective_SpecialObjective.UniqueID questID = PhotoTakenWatcher.GetQuestIDOfPhoto();
                if (questID == Quests.Objective_SpecialObjective.UniqueID.None)           // It's a slurry of the Free Photos that we added in 1.4.2
                {
                    // Returning here skips every bubble and leaves bSuccessfulPhoto false, so
                    // Render draws the cropped frame without a seal.
                    this.bFreePhoto = true;
                    return;
                }

                // NoPhotoAnywhere matches no branch in this chain, so it shows no bubble and keeps
                // the default capture.
                if (resultGrade == SuccessGrade.TotalFail)
                {
                    // The bag speaks only once the cooldown has reached zero; showing the bubble
                    // sets the cooldown to 1200.
                    if (CAS.LocalPlayer.xGUIStuff.iBagCommentOnNoCameraSubjectCooldown <= 0)
                    {
                        Program.game._BagChat_ShowBubble("PhotoTaken_Bag_AllWrong01", 30, 160, 120, true);
                        CAS.LocalPlayer.xGUIStuff.iBagCommentOnNoCameraSubjectCooldown = 1200;
                    }
                    int iVisibleWidth = 192;
                    int iVisibleHeight = 108;
                    // The same player-centred 192x108 capture as the default.
                    this.recOverrideSource = new Rectangle((int)(CAS.LocalPlayer.xEntity.xTransform.v2Pos.X - CAS.Camera.v2TopLeft.X) - iVisibleWidth / 2, (int)(CAS.LocalPlayer.xEntity.xTransform.v2Pos.Y - CAS.Camera.v2TopLeft.Y) - iVisibleHeight / 2 - 8, iVisibleWidth, iVisibleHeight);
                }
                else if (resultGrade == SuccessGrade.NoPhotoHere)
                    Program.game._BagChat_ShowBubble("PhotoTaken_Bag_PhotoAlreadyTaken01", 30, 160, 120, true);
                else if (resultGrade == SuccessGrade.Fail)
                    Program.game._BagChat_ShowBubble("PhotoTaken_Bag_BitWrong01", 60, 160, 120, true);
                else if (resultGrade == SuccessGrade.NearSuccess)
                    Program.game._BagChat_ShowBubble("PhotoTaken_Bag_AlmostRight01", 60, 160, 120, true);
                else if (resultGrade == SuccessGrade.Success)
                {
                    // The Success bubble depends on which quest is active. For example,
                    // ForMoreExposure with photo C shows Success03, while ForMostExposure with
                    // photo B shows Success01.
                    if (!CAS.IsQuestActive(Quests.QuestCodex.QuestID._SideQuest_ForMostExposure))
                    {
                        if (questID == Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoA)
                            Program.game._BagChat_ShowBubble("PhotoTaken_Bag_Success01", 60, 160, 120, true);
                        else if (questID == Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoB)
                            Program.game._BagChat_ShowBubble("PhotoTaken_Bag_Success02", 60, 160, 120, true);
                        else
                            Program.game._BagChat_ShowBubble("PhotoTaken_Bag_Success03", 60, 160, 120, true);
                    }
                    else
                    {
                        if (questID == Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoB)
                            Program.game._BagChat_ShowBubble("PhotoTaken_Bag_Success01", 60, 160, 120, true);
                        else if (questID == Quests.Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoC)
                            Program.game._BagChat_ShowBubble("PhotoTaken_Bag_Success02", 60, 160, 120, true);
                        else            // Note: A is no longer used, because this part is only accessed via Most Exposure - who doesn't need the unsuccessful Exposure A
                            Program.game._BagChat_ShowBubble("PhotoTaken_Bag_Success03", 60, 160, 120, true);
                    }

                    this.bSuccessfulPhoto = true;

                    Program.game.xSoundSystem.PlayInterfaceCue("DojoStarAppear");
                }
                else if (resultGrade == SuccessGrade.MemoryRoom)
                {
                    // Empty makes PreRender clear the target to black instead of copying the
                    // playfield.
                    this.recOverrideSource = Rectangle.Empty;
                    Program.game._BagChat_ShowBubble("PhotoTaken_Bag_MemoryRoom", 60, 160, 120, true);
                }
            }
        }

        /// <summary>
        /// Draws the snapshot in its frame near the top-right of the 640x360 GUI space, with the
        /// seal and the opening flash. Every draw is scaled by fAlphaMod.
        /// </summary>
        public void Render(SpriteBatch spriteBatch)
        {
            if (this.rt2d == null)
                return;

            if (this.bPreRendered == false)         // Do nothing until the prerender render target is being applied
                return;

            float fAlphaMod = 1f;
            // Fades out over the last 30 frames: at iCounter 185 the alpha is 1 - 15/30 = 0.5, and
            // at 200 it is 0.
            if (iCounter > 170)
                fAlphaMod = 1f - (iCounter - 170) / 30f;

            // At iCounter 0 the offset is 12, so the photo sits at (430, 17). It slides to its
            // final spot at (442, 5) by iCounter 12.
            int iSlopeOffsetX = System.Math.Max(0, 12 - iCounter);      // 12 units zoomed out effect, clamped at 0 minimum
            Vector2 v2PhotoPos = new Vector2(640 - (float)this.rt2d.Width - 6 - iSlopeOffsetX, 5 + iSlopeOffsetX);

            if (!bFreePhoto)
                spriteBatch.Draw(txFrame, v2PhotoPos + new Vector2(-4f, -3f), null, Color.White * fAlphaMod);
            else    // In the free photo, the frame is the same, minus the negative and check-mark seals. And the bottom 8 pixels of the frame are cut off - which was designed to accomodate for the check/cross.
                spriteBatch.Draw(txFrame, v2PhotoPos + new Vector2(-4f, -3f), new Rectangle(0, 0, txFrame.Width, txFrame.Height - 8), Color.White * fAlphaMod);

            spriteBatch.Draw(this.rt2d, v2PhotoPos, null, Color.White * fAlphaMod);

            if (!bFreePhoto)
            {
                // The seal sits at (81, 113), just below the 108-pixel-tall photo, in the frame's
                // bottom strip.
                if (this.bSuccessfulPhoto)
                    spriteBatch.Draw(txConfirm, v2PhotoPos + new Vector2(81f, 113f), null, Color.White * fAlphaMod);
                else
                    spriteBatch.Draw(txDecline, v2PhotoPos + new Vector2(81f, 113f), null, Color.White * fAlphaMod);
            }

            // A full-screen white flash that starts at 0.9 alpha and drops by 1/12 per frame; at
            // iCounter 6 it is 0.4.
            if (this.iCounter < 12)
                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(0, 0, 640, 360), Color.White * (0.9f - (this.iCounter / 12f)));
        }

        /// <summary>
        /// Takes the one snapshot from the playfield render target into rt2d, then leaves the
        /// prerender queue.
        /// </summary>
        public void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
        {
            // Each delayed call returns before touching the render target, so the delegate stays
            // queued and tries again next frame.
            if (this.iDelayBeforeShot > 0)
            {
                this.iDelayBeforeShot--;
                return;
            }

            graphics.SetRenderTarget(this.rt2d);

            if (this.recOverrideSource == Rectangle.Empty)
                graphics.Clear(Color.Black);
            else
            {
                // Cleared to transparent first, so any part of the target the draw does not cover
                // stays transparent.
                graphics.Clear(Color.Transparent);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, null, null);

                Rectangle recSource = new Rectangle(100, 60, 440, 240);
                if (this.recOverrideSource != Rectangle.Empty)
                    recSource = this.recOverrideSource;

                // The scale is rt2d width divided by source width and applies to both axes. It is
                // 192/192 = 1 for the usual capture, and 192/256 = 0.75 for the larger roguelike
                // ones, so 144 rows become 108.
                spriteBatch.Draw(RenderMaster.rt2dPlayfieldTarget, Vector2.Zero, recSource, Color.White, 0f, Vector2.Zero, (float)this.rt2d.Width / recSource.Width, SpriteEffects.None, 0f);
                spriteBatch.End();
            }

            // Removing the delegate makes this a single snapshot; bPreRendered then lets Render
            // show it.
            Program.game.xRenderMaster.lxPreRenderQueue.Remove(this.delRender);
            this.bPreRendered = true;
        }

        public override void Update()
        {
            this.iCounter++;

            // Fires only when iCounter equals exactly 160, so the event is raised once per photo.
            if (this.iCounter == 160 && bSuccessfulPhoto)
            {
                // Well, this is Exposure... and from host... And server players aren't allowed (yet...) so we just trief
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._Event_SuccessfulPhoto, 1);
                else
                    Program.game._Trigger_SendFlagToServer(SoG.FlagCodex.FlagID._Event_SuccessfulPhoto, (byte)(1 + CAS.LocalPlayer.xEntity.byPlayerNumberOnServer));
            }
            // By 200 the fade has reached zero, so the GUI delegate is unregistered and the
            // watcher is marked for destruction.
            if (this.iCounter >= 200)
            {
                delRender.Unregister();
                this.bToBeDestroyed = true;
            }
        }

        public override void OnRemove()
        {
            // Disposes the target only once. Setting the field to null also makes Render return
            // early.
            if (this.rt2d != null && !this.rt2d.IsDisposed)
            {
                this.rt2d.Dispose();
                this.rt2d = null;
            }
        }
    }
}

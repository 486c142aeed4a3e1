/*
 * Runs three scripts in one zone, all advanced by Update: a two-stage reaction by xMandarin as
 * pumpkins in lxPumpkinsAtTricks are destroyed, a stream of item notices for a candy kettle, and a
 * statue charge-up for a cutscene. OnAdd clears the session string flags ManD1 and ManD2. It
 * preloads the statue textures when the ghost-hunt quest is active and builds the circle sprite
 * used by the statue blast. OnInstruction starts the statue sequence, darkens the scene, fires the
 * cutscene flag event, starts the kettle, offers a side quest or plays a poof at the scarecrow.
 * The statue sequence steps iStatueSparkleState from 1 or 2 to 3, then 4, then 0, setting
 * iStatueCounter at each handoff.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Xna.Framework.Storage;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Bagmen
{
   
    public class PumpkinWoodsBagman : Bagman
    {
#region Fields
        #region State
        /// <summary>
        /// These are two sparkle emitters that start together and then move as mirror images during
        /// the charge, one drifting left while the other drifts right.
        /// </summary>
        public Vector2 v2SparklePosition = new Vector2(779, 918);
        public Vector2 v2SparklePosition2 = new Vector2(779, 918);
        /// <summary>
        /// 0 is idle, 1 the aura before the charge, 2 a wait before the charge, 3 the charge and 4
        /// the blast circle fading out.
        /// </summary>
        public int iStatueSparkleState;
        public int iStatueCounter;
        /// <summary>
        /// The sprite is built in OnAdd but is only registered for drawing at the blast. It is
        /// unregistered once its alpha reaches 0.
        /// </summary>
        public StaticRenderComponent xCircleMos;
        /// <summary>
        /// Instruction 0 sets this animation. It switches to animation 1 at frame 60 of state 1 and
        /// to animation 2 at frame 75 of state 3.
        /// </summary>
        public SortedAnimated xStatueEffect;
        #endregion
        /// <summary>
        /// Update reads this NPC's animation while the tricks block runs in HalloweenForestEast, so
        /// it must be assigned by then.
        /// </summary>
        public NPC xMandarin;
        #region Quest stuff
        public List<DynamicEnvironment> lxPumpkinsAtTricks = new List<DynamicEnvironment>();
        #endregion
        #region Candy Kettle/Halloween Cook
        /// <summary>
        /// 0 means idle. Instruction 3 sets it to 1, and Update then raises it by one each frame as
        /// the kettle timeline.
        /// </summary>
        public int iIngredientDropInCandyKettle;
        #endregion
        #endregion
        
        #region Event Handling
        public override void OnAdd()
        {
            // Clearing these string flags on each load restarts the mandarin reaction at its first
            // stage, unless the permanent tricks-done flag is already set.
            Program.game.xGameSessionData.hsActiveStringFlags.Remove("ManD1");
            Program.game.xGameSessionData.hsActiveStringFlags.Remove("ManD2");

            //if quest active -> load cutscene stuff
            if (Program.game.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._MainQuest_PumpkinWoods_GhostHunt) != null)
            {
                // The statue textures are loaded into region content ahead of the cutscene only
                // while the ghost-hunt quest is active.
                Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Halloween Forest/Statue_ChargeA");
                Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Halloween Forest/Statue_ChargeB");
                Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Halloween Forest/Statue_Wings");
            }
            xCircleMos = new StaticRenderComponent(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("transitioneffect_frame"),new TransformComponent(new Vector2(779, 930)));
        }
        public override void Update()
        {
            //mandarin centre tricks dialogue.
            if (CAS.CurrentZone == Level.ZoneEnum.HalloweenForestEast && !CAS.Flags.Contains(FlagCodex.FlagID._Flags_PumpkinWoods_MandarinTricksDone))
            {
                // The count is rebuilt from the list every frame by checking each pumpkin's
                // bToBeDestroyed flag.
                int iPumpkinsDestroyed = 0;
                foreach (DynamicEnvironment xPumpkin in lxPumpkinsAtTricks)
                {
                    if (xPumpkin.bToBeDestroyed)
                    { iPumpkinsDestroyed++; }
                }
                if (!Program.game.xGameSessionData.hsActiveStringFlags.Contains("ManD1"))
                {
                    // Stage one needs at least 2 destroyed pumpkins. It also waits until the NPC's
                    // current animation shows rendered frame 0 before switching to animation 2 and
                    // setting ManD1.
                    if (iPumpkinsDestroyed >= 2 && xMandarin.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 0)
                    {
                        xMandarin.xRenderComponent.SwitchAnimation(2);
                        Program.game.xGameSessionData.hsActiveStringFlags.Add("ManD1");
                    }
                }
                else if(iPumpkinsDestroyed >= 6)
                {
                    // Stage two runs once ManD1 is set and 6 pumpkins are destroyed. The permanent
                    // flag stops this whole block on later frames, and ManD2 plus an upset emote 4
                    // right and 10 up from the NPC mark the reaction.
                    CAS.Flags.Add(FlagCodex.FlagID._Flags_PumpkinWoods_MandarinTricksDone);
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xMandarin.xTransform.v2Pos + new Vector2(4,-10), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Upset, RenderMaster.SubRenderLayer.Unregistered));
                    Program.game.xGameSessionData.hsActiveStringFlags.Add("ManD2");
                }
            }
            //halloween cook
            if (iIngredientDropInCandyKettle > 0)
            {
                iIngredientDropInCandyKettle++;
                // A pumpkin-meat notice appears every third frame while the counter is below 80,
                // at counts 3, 6 … 78, for 26 notices. A single ectoplasm notice follows at 100.
                if (iIngredientDropInCandyKettle < 80 && iIngredientDropInCandyKettle % 3 == 0)
                {
                    ItemCodex.ItemTypes eItem = ItemCodex.ItemTypes._Misc_PumpkinMeat;
                    // The spawn X is 7789 + (0 to 2) + 50, so 7839 to 7841, at Y 138.
                    NoticeImage xNotice = Program.game._EffectMaster_AddEffect(new NoticeImage(new Vector2(7789 + CAS.RandomInVisual.Next(3), 138) + new Vector2(50, 0), eItem, NoticeImage.ItemNoticeType.Immediate));
                    xNotice.fMoveSpeed = 1.5f;
                    xNotice.iFadeFrame = 45;
                    xNotice.iStopFrame = 55;
                    xNotice.iFinishFrame = 60;
                    xNotice.iFadeInFinishFrame = 10;
                    xNotice.xRenderComponent.fVirtualHeight = 1000;
                    xNotice.bScaleAndFade = true;
                }
                if (iIngredientDropInCandyKettle == 100)
                {
                    ItemCodex.ItemTypes eItem = ItemCodex.ItemTypes._Misc_Ectoplasm;
                    // Same position and settings as the pumpkin-meat notices, with only the item
                    // changed.
                    NoticeImage xNotice = Program.game._EffectMaster_AddEffect(new NoticeImage(new Vector2(7789 + CAS.RandomInVisual.Next(3), 138) + new Vector2(50, 0), eItem, NoticeImage.ItemNoticeType.Immediate));
                    xNotice.fMoveSpeed = 1.5f;
                    xNotice.iFadeFrame = 45;
                    xNotice.iStopFrame = 55;
                    xNotice.iFinishFrame = 60;
                    xNotice.iFadeInFinishFrame = 10;
                    xNotice.xRenderComponent.fVirtualHeight = 1000;
                    xNotice.bScaleAndFade = true;
                }
            }
            
            //used before cutscene actually happens, these are auras, before charge
            if (iStatueSparkleState == 1)
            {
                iStatueCounter++;
                // Aura stage: the statue switches to animation 1 at frame 60, and at 90 the charge
                // begins with the counter at 20.
                if (iStatueCounter == 60)
                {
                    xStatueEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);
                }
                if (iStatueCounter == 90)
                {
                    // The charge block below is a separate if, not an else, so it runs in this
                    // same frame and raises the counter to 21 before using it.
                    iStatueSparkleState = 3;
                    iStatueCounter = 20;
                }
            }
            else if (iStatueSparkleState == 2)
            {
                iStatueCounter++;
                // This route into the charge waits 90 frames and then starts the charge with the
                // counter at 25.
                if (iStatueCounter == 90)
                {
                    iStatueSparkleState = 3; //Start charging
                    iStatueCounter = 25;
                }
            }
            //these are the "charge" effects
            if (iStatueSparkleState == 3)
            {
                iStatueCounter++;
                if (iStatueCounter == 75)
                {
                    xStatueEffect.xRenderComponent.AsAnimated().SwitchAnimation(2);
                }

                int iOscillationFrames = 50;
                // Integer division makes counter / 100 step in whole blocks. The modifier is 0.5
                // below 100, 0.85 from 100 and 1.2 from 200, and it is capped at 1.5.
                float fScaleModifier = iStatueCounter / (iOscillationFrames * 2) * 0.35f + 0.5f;
                if (fScaleModifier > 1.5f) { fScaleModifier = 1.5f; }
                int iOscillateHalfCycleCounter = iOscillationFrames / 2;
                // Within each 50-frame half cycle the step rises from 0 to a peak at frame 25 and
                // falls back. At counter 30: |30 − 25| = 5, the inverse is 20, and the step is 0.5
                // × 20/25 = 0.4.
                int iOscillateCounter = iStatueCounter % iOscillationFrames;
                int iOscillateAbsDiffFromEdge = Math.Abs(iOscillateCounter - iOscillateHalfCycleCounter); //0 at seam
                int iOscillateAbsDiffFromEdgeInv = iOscillateHalfCycleCounter - iOscillateAbsDiffFromEdge; //max at seam
                // In the first 50 frames of every 100, emitter one moves left and emitter two
                // moves right by the step. The next 50 frames reverse this, so the pair sways
                // apart and back.
                if ((iStatueCounter % (2 * iOscillationFrames)) < iOscillationFrames)
                {
                    v2SparklePosition.X -= fScaleModifier * (iOscillateAbsDiffFromEdgeInv / (float)iOscillateHalfCycleCounter);
                    v2SparklePosition2.X += fScaleModifier * (iOscillateAbsDiffFromEdgeInv / (float)iOscillateHalfCycleCounter);
                }
                else
                {
                    v2SparklePosition.X += fScaleModifier * (iOscillateAbsDiffFromEdgeInv / (float)iOscillateHalfCycleCounter);
                    v2SparklePosition2.X -= fScaleModifier * (iOscillateAbsDiffFromEdgeInv / (float)iOscillateHalfCycleCounter);
                }
                
                // Both emitters rise 0.6 per frame. From the starting Y of 926 they reach the
                // spawn cutoff of 882 after about 73 frames.
                v2SparklePosition2.Y -= 0.6f;
                v2SparklePosition.Y -= 0.6f;

                // Sparkles spawn every 4th frame, every 3rd frame once the counter passes 100 and
                // every 2nd frame once it passes 200.
                int iSparkleCycles = 4;
                if (iStatueCounter > 2 * 100)
                { iSparkleCycles = 2; }
                else if (iStatueCounter > 100)
                { iSparkleCycles = 3; }
                // Sparkles stop once the emitters rise to Y 882 (918 − 36). Each sparkle gets a
                // random 2-unit jitter.
                if (iStatueCounter % iSparkleCycles == 0 && v2SparklePosition.Y > 918-36)
                {
                    //sparkles
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2SparklePosition + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2, SortedAnimated.SortedAnimatedEffects.Card_GlitterB, Vector2.Zero, 40, 20, new Vector2(.93f, .97f), RenderMaster.SubRenderLayer.Unregistered));
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2SparklePosition2+Utility.RandomizeVector2Direction(CAS.RandomInVisual)*2, SortedAnimated.SortedAnimatedEffects.Card_GlitterB, Vector2.Zero, 40, 20, new Vector2(.93f, .97f), RenderMaster.SubRenderLayer.Unregistered));
                }
                // The fanfare plays 7 frames before the blast at frame 97.
                if (iStatueCounter == 90)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("puzzle_solved_fanfare");
                }
                if (iStatueCounter == 97)
                {
                    //final explosion
                    iStatueSparkleState = 4;
                    // The blast runs 32 passes. Each pass spawns a left and a right glitter from
                    // (775, 882) using the same random numbers, so the 64 particles form a
                    // mirrored spray. Directions are normalised from an X of 1.5 to 12.5 and a Y
                    // of −1.6 to −0.1, so the particles fly mostly sideways and up, at speeds of 5
                    // to 13.
                    for (int i = 0; i < 32; i++)
                    {
                        float fRandOne = (float)CAS.RandomInVisual.NextDouble();
                        float fRandTwo = (float)CAS.RandomInVisual.NextDouble();
                        float fRandStep = (float)CAS.RandomInVisual.NextDouble();
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(775, 882), SortedAnimated.SortedAnimatedEffects.LightShift_ReassembleGlitter, Utility.Normalize(new Vector2(-1.5f - fRandTwo * 11, -1.6f + fRandOne * 1.5f)) * (fRandStep * 8 + 5), 60, 20, new Vector2(.93f, .93f), RenderMaster.SubRenderLayer.Unregistered));
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(775, 882), SortedAnimated.SortedAnimatedEffects.LightShift_ReassembleGlitter, Utility.Normalize(new Vector2(1.5f  + fRandTwo * 11, -1.6f + fRandOne * 1.5f)) * (fRandStep * 8 + 5), 60, 20, new Vector2(.93f, .93f), RenderMaster.SubRenderLayer.Unregistered));
                    }
                    // The circle starts almost invisible at (778, 872), with scale 0.01 and alpha
                    // 0.55. State 4 then grows it and fades it out.
                    Program.game.xRenderMaster.RegisterAboveSorted(xCircleMos);
                    xCircleMos.xTransform.v2Pos = new Vector2(778, 872);
                    xCircleMos.fAlpha = 0.55f;
                    xCircleMos.fScale = 0.01f;
                    iStatueCounter = 0;
                }
            }
            else if (iStatueSparkleState == 4)
            {
                iStatueCounter++;
                // These are the same darkening watchers as instruction 1, added 5 frames into the
                // blast.
                if (iStatueCounter == 5)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.DarknessOverlayColorChange(new Color(6, 14, 32) * 0.6f, new Color(7, 18, 53) * 0.4f, 60), true);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutDistortions(0.001f), true);
                }

                // Alpha drops by 0.0175 per frame from 0.55 and reaches 0 after about 32 frames,
                // when the scale is about 2.4. The sprite is then unregistered and the sequence
                // ends in state 0.
                xCircleMos.fScale += 0.075f;
                xCircleMos.fAlpha -= 0.0175f;
                if (xCircleMos.fAlpha <= 0)
                {
                    xCircleMos.Unregister();
                    iStatueSparkleState = 0;
                }
            }
        }
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0) //do statue stuff, visual stuff for cutsceneman
            {
                // This creates the statue animation and starts the aura stage with both emitters
                // at (778, 926).
                xStatueEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(779, 923), SortedAnimated.SortedAnimatedEffects._Unique_HalloweenForest_StatueStuff, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                
                iStatueSparkleState = 1;
                iStatueCounter = 0;
                v2SparklePosition = new Vector2(778, 918 + 8);
                v2SparklePosition2 = new Vector2(778, 918 + 8);
                // Replaces the game's randomInVisual with a generator seeded with 14, so later
                // draws from it repeat the same sequence each time this instruction runs.
                Program.game.randomInVisual = new Random(14);
            }
            else if (byInstructionID == 1) //do statue stuff, visual stuff for cutsceneman, lights go off
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.DarknessOverlayColorChange(new Color(6, 14, 32) * 0.6f, new Color(7, 18, 53) * 0.4f, 60), true);
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutDistortions(0.001f), true);
            }
            else if (byInstructionID == 2)
            {
                // Fires the cutscene trigger event and sets the bishop NPC's enQuestUpdate to
                // None.
                Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._Main_PumpkinWoods_GhostHunt_Cutscene, 1);
                (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Halloween_Bishop] as NPC).enQuestUpdate = Quests.QuestCodex.QuestID.None;
            }
            else if (byInstructionID == 3)
            {
                iIngredientDropInCandyKettle = 1;
            }
            else if (byInstructionID == 4)
            {
                // The side quest is offered only when it is not already active. The code enters
                // world dialogue with empty arguments, shows the acceptance pop-up, adds the quest
                // to the log and rechecks NPC quests.
                if (!CAS.IsQuestActive(Quests.QuestCodex.QuestID._SideQuest_PhaseOff))
                {
                    Quests.Quest xQuest = Quests.QuestCodex.GetQuestInstance(Quests.QuestCodex.QuestID._SideQuest_PhaseOff);
                    Program.game._Dialogue_EnterWorldDialogue("", false, "");
                    Program.game.xDialogueSystem.SetPopUpDialogue(new QuestAcceptRenderComponent(xQuest, CAS.GlobalContent));
                    Program.game.xLocalPlayer.xJournalInfo.xQuestLog.AddQuest(xQuest);
                    Program.game._NPC_CheckForQuests();
                }
            }
            else if (byInstructionID == 5)
            {
                // Scarecrow poof: a half-scale pink poof is drawn 32 units up from the NPC,
                // followed by 20 small poofs alternating between two variants.
                NPC xNPC = CAS.GetNamedEntity(NPCCodex.NPCTypes.Halloween_Scarecrow) as NPC;
                SortedAnimated xAnim = Program.game._EffectMaster_AddEffect(new SortedAnimated(xNPC.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectA, RenderMaster.SubRenderLayer.Unregistered));
                xAnim.xRenderComponent.fScale = 0.5f;
                xAnim.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -32);
                xAnim.xRenderComponent.cColor = Color.LightPink;
                xAnim.xRenderComponent.fVirtualHeight = 2;
                int iEffects = 20;
                Vector2 v2NPCPos = xNPC.xTransform.v2Pos;
                for (int i = 0; i < iEffects; i++)
                {
                    SortedAnimated.SortedAnimatedEffects eColour = (i % 2 == 0) ? SortedAnimated.SortedAnimatedEffects.PoofSmallB : SortedAnimated.SortedAnimatedEffects.PoofSmallC;
                    Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    Vector2 v2Pos = v2NPCPos + v2Dir * 4;
                    // fYOffS is 32, so each small poof gets the same −32 render offset as the main
                    // poof.
                    float fYOffS = -xAnim.xRenderComponent.v2OffsetRenderPos.Y;
                    // Each small poof starts 4 units out in a random direction and moves along it
                    // at a speed of 1 to 2.
                    _Effect_MovingAnimated eff = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(v2Pos.X, v2Pos.Y), eColour, v2Dir * (1 + 1 * (float)CAS.RandomInVisual.NextDouble()), 70 + CAS.RandomInVisual.Next(20), 10, .94f, RenderMaster.SubRenderLayer.Unregistered));
                    eff.xRenderComponent.AsAnimated().GetCurrentAnimation().bIsMoveCancellable = true;
                    eff.xRenderComponent.v2OffsetRenderPos.Y = -fYOffS;
                    eff.iSlowFallVersion = 3;
                    eff.xRenderComponent.fVirtualHeight = 12;
                    // The animation time warp is random between 0.7 and 1.3, so the small poofs
                    // play out of step with each other.
                    eff.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.7f + (float)(0.6f * CAS.RandomInVisual.NextDouble());
                }
            }
        }
        #endregion
    }
}

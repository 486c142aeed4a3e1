/*
 * Runs a boss encounter through numbered instructions. Instructions 0 and 1 start a fade-to-black
 * transition that Update steps through frame by frame; while the screen is fully black it moves
 * the camera and the boss between the ground view and a sky position. Instruction 2 starts the
 * fight, 10 handles the boss's death with grading and score, and 11 ends the encounter and
 * restores the level. xElmevo, rcBackground and rcColorAtBack are not assigned here, so they must
 * be set before the instructions that use them run.
 */
using System;
using SoG;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG.Modding;
using Watchers;
using Microsoft.Xna.Framework.Audio;

namespace Bagmen
{
    public class ElmevoBattleBagman : Bagman
    {
        /// <summary>
        /// Reorganises the HUD for the fight. It is unregistered, then drawn in the sorted layer,
        /// with its middle and bottom parts split off as separate GUI components; instruction 11
        /// later registers it back as one GUI component.
        /// </summary>
        public void StartBattle()
        {
            bInBattle = true;
            Program.game.xLevelMaster.iTimeInCurrentZone = 0;
            Program.game.xHUD.Unregister();
            Program.game.xRenderMaster.RegisterBelowSorted(Program.game.xHUD);
            Program.game.xRenderMaster.RegisterGUIRenderComponent(Program.game.xHUD.SeparateIntoNewComponent_Mid());
            Program.game.xRenderMaster.RegisterGUIRenderComponent(Program.game.xHUD.SeparateIntoNewComponent_Bot());
            Program.game._RogueLike_StartOfRoomResetsAndChecks();
            // Reseeding the logic random generator from the current room's seed makes logic-side
            // random draws during the fight follow that seed.
            Program.game._randomInLogic = new Random(Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed);

            foreach (PlayerView player in Program.game.dixPlayers.Values)
                player.xEntity.TriggerHardRelocate();
        }
        public StaticRenderComponent rcBackground;
        public RectangleRenderComponent rcColorAtBack;
        public override void OnAdd()
        {
            // The full-screen black rectangle starts invisible above everything, and the
            // transition states raise and lower its alpha.
            rcBlackFade.fAlpha = 0.0f;
            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcBlackFade);
            rcBlackFade.xCamera = new Camera();
        }
        private RectangleRenderComponent rcBlackFade = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
        private bool bSpaceTransitionGoingUp;
        private int iSpaceTransitionState = 0;
        private int iSpaceTransitionCounter;
        public Behaviours.ElmevoAI xElmevo;
        public override void Update()
        {
            if (sTag == "")
                sTag = "inited";
            // State 0 means no transition. State 1 waits one frame, 2 fades to black, 3 holds
            // black and moves the scene, and 4 fades back.
            if (iSpaceTransitionState > 0)
            {
                // a is the fade length (16 frames) and b is the black hold (8 frames), so a full
                // transition takes 1 + 16 + 8 + 16 = 41 frames.
                int a = 1 * 16;
                int b = 8;

                iSpaceTransitionCounter++;

                if (iSpaceTransitionState == 1)
                {
                    if (iSpaceTransitionCounter >= 1)
                    {
                        iSpaceTransitionState = 2;
                        iSpaceTransitionCounter = 0;
                    }
                }
                else if (iSpaceTransitionState == 2)
                {
                    // Alpha climbs as the counter over 16, reaching 0.5 on frame 8 and full
                    // opacity on frame 16.
                    rcBlackFade.fAlpha = iSpaceTransitionCounter / (float)a;

                    if (iSpaceTransitionCounter == a)
                    {
                        iSpaceTransitionState = 3;
                        iSpaceTransitionCounter = 0;
                    }
                }
                else if (iSpaceTransitionState == 3)
                {
                    if (iSpaceTransitionCounter == b)
                    {
                        iSpaceTransitionState = 4;
                        iSpaceTransitionCounter = 0;
                        // This swap happens while the overlay is fully opaque, which hides the
                        // camera jump. Going up moves the view to x 1320 and places the boss at
                        // (1320, 460) with no render offset, in its sky action. Going down points
                        // the camera back near x 320 and returns the boss to Chillin.
                        if (bSpaceTransitionGoingUp)
                        {
                            Program.game.xCamera.OverrideViewPort(new Vector2(1320, 180), -1);
                            xElmevo.enCurrentAction = Behaviours.ElmevoAI.Action.Big_Flying_SkyHigh_InSpace;
                            xElmevo.iCounter = 0;
                            xElmevo.xOwner.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                            xElmevo.xOwner.xTransform.v2Pos = new Vector2(1320, 460);
                        }
                        else
                        {
                            Program.game.xCamera.OverrideViewPort(new Vector2(320, 140), -1);
                            Program.game.xCamera.OverrideViewPort(new Vector2(320, 180), 1);
                            xElmevo.enCurrentAction = Behaviours.ElmevoAI.Action.Chillin;
                            xElmevo.iCounter = 0;
                        }
                    }
                }
                else if (iSpaceTransitionState == 4)
                {
                    // The reverse fade uses alpha 1 - counter/16 and reaches 0 on frame 16, after
                    // which the transition is idle again.
                    rcBlackFade.fAlpha = 1 - iSpaceTransitionCounter / (float)a;

                    if (iSpaceTransitionCounter == a)
                    {
                        iSpaceTransitionState = 0;
                        iSpaceTransitionCounter = 0;
                    }
                }
            }
        }
        public bool bInBattle;
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                iSpaceTransitionState = 1;
                // Going up also sets a camera override before the fade starts; going down leaves
                // the camera to the swap in state 3.
                Program.game.xCamera.OverrideViewPort(new Vector2(320, 140), 2);
                bSpaceTransitionGoingUp = true;
            }
            else if (byInstructionID == 1)
            {
                iSpaceTransitionState = 1;
                bSpaceTransitionGoingUp = false;
            }
            else if (byInstructionID == 2)
            {
                (xElmevo.xOwner as Boss).EnterBattle();

                xElmevo.bActive = true;
                xElmevo.MakeTargetable();
                // Another bagman of the bazaar type, if present, is told about the fight through
                // its instruction 10.
                RogueLikeElmevoBazaarBagman bazaarBagman = Program.game._EntityMaster_GetBagmanOfType<RogueLikeElmevoBazaarBagman>();
                if (bazaarBagman != null)
                    bazaarBagman.OnInstruction(10);
                StartBattle();
                CAS.Flags.Add(FlagCodex.FlagID.RogueLike_Elmevo_Entered_1);
                // The entry flag goes into both the general flag set and the roguelike run's
                // active flags.
                CAS.WorldRogueLikeData.henActiveFlags.Add(FlagCodex.FlagID.RogueLike_Elmevo_Entered_1);

                ElmevoHPRenderComponent hp = (xElmevo.xOwner as Boss).xHPRenderComponent as ElmevoHPRenderComponent;
                // The boss HP bar starts with a 60-pixel vertical draw offset and its appear
                // counter set to 1.
                hp.v2OffsetRenderPos.Y = 60;
                hp.iAppearCounter = 1;

                // The fight moves into level partition 1, whose physical area becomes the level's
                // current bounds.
                Program.game._Level_EnterPartition(Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[1]);
                Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[1].recPhysicalArea;
                CAS.Camera.OverrideViewPort(new Vector2(320, 170), 1);
            }
            else if (byInstructionID == 10) //ELMEVO IS DEAD
            {
                // On death the mayor NPC is placed at (316, 117), the background turns black and
                // transparent over a white backing colour, and the HUD is removed.
                Vector2 v2MayorPos = new Vector2(316, 117);
                CAS.GetNamedEntity(NPCCodex.NPCTypes.RogueLike_MayorHobo).xTransform.SetBoth(v2MayorPos);
                rcBackground.cColor = Color.Black;
                rcBackground.fAlpha = 0.0f;
                rcColorAtBack.cColor = Color.White;
                Program.game.xHUD.Unregister();

                CAS.WorldRogueLikeData.henActiveFlags.Add(FlagCodex.FlagID.RogueLike_Elmevo_Dead);
                bInBattle = false;
                Program.game.xCutsceneMaster.bBreak = false;

                int iAvgBaseHP = Program.game._Player_CalculateBaseMaxHPOfLevel(CAS.LocalPlayer.xViewStats.iLevel);
                int iFactormaxBase = 4;
                iAvgBaseHP = iAvgBaseHP * iFactormaxBase;
                iAvgBaseHP *= Program.game.xGameSessionData.xRogueLikeSession.iPlayersInRun;
                float fPerc = 1.0f - (float)CAS.RogueLikeSession.iDamageTakenOnFloor / iAvgBaseHP;
                fPerc *= 4; //bla bla grade calculation
                if (fPerc < 0)
                    fPerc = 0;
                GameSessionData.ArcadeGrade arcadeGrade = (GameSessionData.ArcadeGrade)(byte)(int)(Math.Round(fPerc));
                // The final grade comes from hits taken on this floor: under 1 is S, under 5 is A,
                // under 15 is B, under 30 is C, and anything else is D. For example, 3 hits gives
                // A and 30 gives D.
                if (CAS.RogueLikeSession.fHitsTakenOnFloor < 1)
                    arcadeGrade = GameSessionData.ArcadeGrade.S;
                else if (CAS.RogueLikeSession.fHitsTakenOnFloor < 5)
                    arcadeGrade = GameSessionData.ArcadeGrade.A;
                else if (CAS.RogueLikeSession.fHitsTakenOnFloor < 15)
                    arcadeGrade = GameSessionData.ArcadeGrade.B;
                else if (CAS.RogueLikeSession.fHitsTakenOnFloor < 30)
                    arcadeGrade = GameSessionData.ArcadeGrade.C;
                else
                    arcadeGrade = GameSessionData.ArcadeGrade.D;
                int iTotalBonus = 500000;
                int iBaseScore = (int)(iTotalBonus * 0.4f);
                // Score is 200000 plus 75000 per unit of the grade's byte value, plus 200000 more
                // for S. A grade whose byte value is 2 earns 350000.
                int iForGrade = iBaseScore + (int)(iTotalBonus * 0.15f) * (byte)arcadeGrade;
                if (arcadeGrade == GameSessionData.ArcadeGrade.S)
                    iForGrade += 200000;
                Program.game._RogueLike_AddScore(iForGrade, "Boss Defeated");

                // Every parallax layer in the background list is made invisible.
                foreach (RenderComponent xComp in Program.game.xRenderMaster.lxBackground)
                    if (xComp is ParallaxRenderComponent)
                        xComp.fAlpha = 0;
            }
            else if (byInstructionID == 11)
            {
                CAS.SoundSystem.StopSong();
                bInBattle = false;
                // Instruction 11 marks the boss defeated and starts its HP bar's exit counter.
                xElmevo.xOwner.bDefeated = true;
                (((xElmevo.xOwner as Boss).xHPRenderComponent as ElmevoHPRenderComponent)).iByeByeCounter = 1;
                foreach (Level.ZoningField zf in Program.game.xLevelMaster.xCurrentLevel.lxZoningFields)
                    zf.bActive = true;
                foreach (RenderComponent xComp in Program.game.xRenderMaster.lxBackground)
                    if (xComp is ParallaxRenderComponent)
                        xComp.fAlpha = 0;
                Program.game.xCutsceneMaster.bBreak = false;
                // The HUD leaves the split battle setup made in StartBattle and is registered
                // again as a single GUI render component.
                Program.game.xHUD.Unregister();
                Program.game.xRenderMaster.RegisterGUIRenderComponent(Program.game.xHUD);
            }
        }
    }
}

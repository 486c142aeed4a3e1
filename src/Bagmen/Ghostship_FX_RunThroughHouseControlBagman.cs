/*
 * Runs the run-through-the-house sequence. When the local player enters a trigger area, their
 * speed drops while scheduled objects fade in or out one after another, the scene desaturates and
 * a clock speeds up. After that, xPapaAtEnd appears, walks, breaks down and fades, and speed and
 * clock then ease back. AddAppearingThing fills dixStuffToAppear with cumulative frame times;
 * Update moves each due entry into lxActiveAppearances and steps it through a collider change and
 * a fade, while iState and iCounter drive the timeline. In states 1–3 the local player's move
 * speed is sent every frame, and OnInstruction applies it to the other players. A separate room
 * area restores full speed and adds an examine icon after a long stay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SoG;

namespace Bagmen
{
    public class Ghostship_FX_RunThroughHouseControlBagman : Bagman
    {
        // 0 = Nothing
        // 1 = Player is running away
        // 2 = Papa appears and looks sad for a status
        // 3 = Effects are wrapping up

        public class AppearanceOrDisapperance
        {
            /// <summary>
            /// Frames since the entry became active; Update toggles the collider at 4, starts the
            /// fade at 30 and drops the entry at 60.
            /// </summary>
            public int iCounter;
            public RenderComponent rc;
            public Collider col;
            /// <summary>
            /// True fades the component in and enables the collider; false fades it out and
            /// disables the collider.
            /// </summary>
            public bool bAppearAtEnd;

            public AppearanceOrDisapperance(RenderComponent rc, Collider colCollider = null,bool bAppearAtEnd = true)
            {
                this.rc = rc;
                this.bAppearAtEnd = bAppearAtEnd;
                this.col = colCollider;
                // Things that will appear start invisible with collision off; things that will
                // disappear are left as they are.
                if (bAppearAtEnd) { rc.fAlpha = 0f;if (col != null) col.bIsActive = false; }
            }
        }

        /// <summary>
        /// Keyed by the state-1 frame on which each entry becomes active.
        /// </summary>
        public Dictionary<int, AppearanceOrDisapperance> dixStuffToAppear = new Dictionary<int, AppearanceOrDisapperance>();
        public List<AppearanceOrDisapperance> lxActiveAppearances = new List<AppearanceOrDisapperance>();

        /// <summary>
        /// Every scheduled component is desaturated and tinted each frame of state 1, whether or
        /// not it has appeared yet.
        /// </summary>
        public List<RenderComponent> lrcToDesaturate = new List<RenderComponent>();

        int iCounter;
        int iState;
        DelegateRenderComponent delRender;
        public Color RandomColor(Random rand)
        {
            int iColor = rand.Next(3);
            if (iColor == 0)
                return Color.Red;
            if (iColor == 1)
                return Color.Blue;
            return Color.Green;
        }
        public void AddAppearingThing(AppearanceOrDisapperance xThing, int iDelaySinceLast = 20)
        {
            // Times accumulate: three calls with the default delay schedule frames 20, 40 and 60,
            // leaving iLastApperanceAt at 60, which is the length of the desaturation ramp. A
            // delay of 0 reuses the previous key and replaces that entry, but its component stays
            // in the desaturation list.
            iLastApperanceAt += iDelaySinceLast;
            lrcToDesaturate.Add(xThing.rc);
            dixStuffToAppear[iLastApperanceAt] = xThing;
        }

        public override void OnAdd()
        {
            Program.game.xLevelMaster.xCurrentLevel.bUseUshortForClientPositions = true;
            delRender = new DelegateRenderComponent(Render);
            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(delRender);
            // The local player starts at normal speed before any slowdown.
            CAS.LocalPlayer.xEntity.xBaseStats.fCurrentMoveSpeedMod = 1f;
        }

        public void Render(SpriteBatch spriteBatch)
        {
            Random seed = new Random(iCounter / 4);
        }
        public override void Update()
        {
            // World-space origin of the room; xPapaAtEnd and the portrait are placed relative to
            // it.
            Vector2 v2Offset = new Vector2(35000, 0);
            // Render effects from active appearances, remove if needed.
            for (int i = 0; i < lxActiveAppearances.Count; i++)
            {
                // The fade starts 30 frames after activation and lasts 20 frames, or 60 for
                // animated components.
                if (lxActiveAppearances[i].iCounter == 30)
                {
                    int iTime = 20;
                    if (lxActiveAppearances[i].rc is AnimatedRenderComponent)
                    {
                        iTime = 60;
                    }

                    if (lxActiveAppearances[i].bAppearAtEnd)
                    {
                        Program.game._EntityMaster_AddWatcher(
                       new Watchers.FadeInRenderComponent(lxActiveAppearances[i].rc, iTime,
                           1f, 0f), true);
                    }
                    else
                    {
                        Program.game._EntityMaster_AddWatcher(
                       new Watchers.FadeOutRenderComponent(lxActiveAppearances[i].rc, iTime,
                           1f, 0f), true);
                    }
                }
                lxActiveAppearances[i].iCounter++;

                // Collision changes at frame 4, well before the visible fade at 30.
                if (lxActiveAppearances[i].iCounter == 4 && lxActiveAppearances[i].col != null)
                {
                    if (lxActiveAppearances[i].bAppearAtEnd)
                    {
                        lxActiveAppearances[i].col.bIsActive = true;
                    }
                    else
                    {
                        lxActiveAppearances[i].col.bIsActive = false;
                    }
                }


                if (lxActiveAppearances[i].iCounter == 60)
                {
                    // The entry is dropped at 60, and i-- stops the next entry, which shifts into
                    // slot i, from being skipped. Fades already started keep running as watchers.
                    lxActiveAppearances.RemoveAt(i--);
                }
            }


            if (iState == 0)
            {
                // State 0 waits for the local player to enter this area.
                Rectangle rcInside = new Rectangle(35165, 100, 331, 177);
                if (rcInside.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                {
                    iState = 1;
                }
            }

            if (iState == 1)
            {
                iCounter++;
                // Desaturation follows progress through the schedule and is capped at 0.75: with
                // iLastApperanceAt at 200, frame 100 gives 0.5 and frame 150 onward gives 0.75.
                // With nothing scheduled, the float division by 0 gives infinity, which the cap
                // also turns into 0.75.
                float fBW = iCounter / (float)iLastApperanceAt;
                if (fBW > 0.75f) fBW = 0.75f;
                // The clock animation speeds up by 0.007 per frame until its time warp reaches 2.
                if (xClock.xRenderComponent.AsAnimated().fAnimationTimeWarp < 2f)
                {
                    xClock.xRenderComponent.AsAnimated().fAnimationTimeWarp += 0.007f;
                }

                foreach (RenderComponent r in lrcToDesaturate)
                {
                    // Applied every frame; the tint moves from white toward grey by fBW * 0.2, so
                    // at most 0.15.
                    r.SetEffect(Program.game.dsxEffects["Desaturate"], 10);
                    r.dsfFloatShaderParameters["Desaturation"] = fBW;
                    r.cColor = Color.Lerp(Color.White, Color.Gray, fBW*0.2f);
                }

                if (dixStuffToAppear.ContainsKey(iCounter))
                {
                    lxActiveAppearances.Add(dixStuffToAppear[iCounter]);
                }

                // 120 frames after the last scheduled entry, state 2 begins. xPapaAtEnd is created
                // with three animations: 0 and 1 from the idle and walk sheets, and 2 from the
                // breakdown sheet, which plays the BannerBreakB sound at frame 12. It is kept
                // after its animation ends, faded in over 20 frames and given the current
                // desaturation.
                if (iCounter >= iLastApperanceAt + 120)
                {
                    iState = 2;
                    iCounter = 0;
                    Dictionary<ushort, Animation> dix = new Dictionary<ushort, Animation>();
                    dix[0] = new Animation(0, 0,
                        CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Idle/Up"),
                        new Vector2(10f, 34), 4, 1, 20, 38, 0, 0, 1);
                    dix[1] = new Animation(1, 0,
                        CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Walk/Up"),
              new Vector2(10f, 34), 7, 8, 20, 38, 0, 0, 100, Animation.LoopSettings.Looping);

                    dix[2] = new Animation(2, 0,
                        CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Psykosington/BreakDown/FullOnBreak"),
              new Vector2(12, 34), 6, 16, 28, 39, 0, 0, 16, Animation.LoopSettings.Reverse,
              new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX,
              12f), new AnimInsEvent(AnimInsEvent.EventType.FireArbitrarySoundEffect, "BannerBreakB")));
                    // Add papa
                    xPapaAtEnd = Program.game._EffectMaster_AddEffect(
                        SortedAnimated.CreateChameleon(
                       v2Offset + new Vector2(337 - 8, 179), 0, dix));
                    xPapaAtEnd.bDestroyAtEnd = false;
                    Program.game._EntityMaster_AddWatcher(
                        new Watchers.FadeInRenderComponent(xPapaAtEnd.xRenderComponent, 20,
                            1f, 0f), true);
                    xPapaAtEnd.xRenderComponent.SetEffect(Program.game.dsxEffects["Desaturate"], 10);
                    xPapaAtEnd.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = fBW;
                     xPapaAtEnd.xRenderComponent.cColor = Color.Lerp(Color.White, Color.Gray, fBW * 0.2f);
                }
                else
                {
                    // Until then, speed eases toward 0.038 by 8% of the gap each frame; starting
                    // from 1 it is about 0.923 after one frame.
                    CAS.LocalPlayer.xEntity.xBaseStats.fCurrentMoveSpeedMod =
                        MathHelper.Lerp(CAS.LocalPlayer.xEntity.xBaseStats.fCurrentMoveSpeedMod,
                        0.038f, 0.08f);
                }
            }
            else if (iState == 2)
            {
                // State 2 timeline from 0: walk at 60, a climb of 0.1 per frame over 60–160 (101
                // frames, about 10 units), idle at 160, breakdown at 190, the portrait at 256 and
                // state 3 at 370.
                iCounter++;
                int iBaseTime = 60;
                if (iCounter == iBaseTime)
                {
                    xPapaAtEnd.xRenderComponent.AsAnimated().SwitchAnimation(
                        1);
                }
                if (iCounter >= iBaseTime && iCounter <= iBaseTime + 100)
                {
                    xPapaAtEnd.xTransform.v2Pos.Y -= 0.1f;
                }
                if (iCounter == iBaseTime + 100)
                {
                    xPapaAtEnd.xRenderComponent.AsAnimated().SwitchAnimation(
                        0);
                }

                int iAppearHeadTime = iBaseTime + 100 + 30;
                if (iCounter == iAppearHeadTime)
                {
                    xPapaAtEnd.xRenderComponent.AsAnimated().SwitchAnimation(2);
                }
                if (iCounter == iAppearHeadTime + 16 * 4 + 2)
                {
                    Animation bannerHead = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Psykosington/BreakDown/Portrait"),
              new Vector2(0, 0), 4, 5, 24, 26, 0, 0, 16);
                    // The portrait is fixed at 0.75 desaturation and is kept after its animation
                    // ends.
                    SortedAnimated papabannerhead = Program.game._EffectMaster_AddEffect(
                        SortedAnimated.CreateChameleon(
                       v2Offset + new Vector2(337 - 20, 126 + 1), bannerHead));
                    papabannerhead.xRenderComponent.SetEffect(Program.game.dsxEffects["Desaturate"], 10);
                    papabannerhead.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.75f;
                    papabannerhead.xRenderComponent.cColor = Color.Lerp(Color.White, Color.Gray, 0.75f * 0.2f);
                    papabannerhead.bDestroyAtEnd = false;
                }
                if (iCounter == iAppearHeadTime + 60 * 3)
                {
                    iState = 3;
                    iCounter = 0;
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xPapaAtEnd.xRenderComponent, 30, 1f, 0f), true);
                }
            }
            else if (iState == 3)
            {
                // State 3 has no exit and its counter stays still. Speed returns toward 1 by 1% of
                // the gap each frame, and the clock slows by 0.056 per frame until its time warp
                // is no longer above 0, after which the clock is hidden.
                CAS.LocalPlayer.xEntity.xBaseStats.fCurrentMoveSpeedMod =
                    MathHelper.Lerp(CAS.LocalPlayer.xEntity.xBaseStats.fCurrentMoveSpeedMod,
                    1f, 0.01f);

                if (xClock.xRenderComponent.AsAnimated().fAnimationTimeWarp > 0f)
                {
                    xClock.xRenderComponent.AsAnimated().fAnimationTimeWarp -= 0.056f;
                }
                else
                {
                    xClock.xRenderComponent.fAlpha = 0f;
                }
            }

            // The local speed is sent every frame of states 1–3 so other machines can apply it
            // through instruction 0.
            if (iState >= 1 && iState <= 3)
            {
                SendNetworkInstruction(0, CAS.LocalPlayer.xEntity.byPlayerNumberOnServer, CAS.LocalPlayer.xEntity.xBaseStats.fCurrentMoveSpeedMod);
            }

            {
                // Runs in every state after the timeline, so a player inside this area gets speed
                // 1 even during the slowdown.
                Rectangle rcInside = new Rectangle(34000, 0, 640, 360);

                foreach (PlayerView xV in Program.game.dixPlayers.Values)
                {
                    if (rcInside.Contains(Utility.Vector2ToPoint(xV.xEntity.xTransform.v2Pos)))
                    {
                        xV.xEntity.xBaseStats.fCurrentMoveSpeedMod = 1f;
                    }
                }

                if (rcInside.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                {
                    if (!Program.game.xCutsceneMaster.bInCutscene)
                    {
                        // Counts only frames outside cutscenes; the icon is added once, on exactly
                        // frame 1200 inside the area.
                        iInsideBoyroomCounter++;
                    }

                    if (iInsideBoyroomCounter == 1200)
                    {
                        Program.game._SpecialConditions_AddExamineIcon(
                              new Vector2(355, 199) + new Vector2(34000f, 0f),
                              new Rectangle(34181, 158, 217, 127), 1);
                    }
                }
            }
        }
        int iInsideBoyroomCounter;

        public SortedAnimated xClock;
        public SortedAnimated xPapaAtEnd;
        int iLastApperanceAt;





        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID==0)
            {
                byte byPlayerID = (byte)afParams[0];
                float fSpeed = afParams[1];
                // The instruction is ignored for an unknown player and for the local player, whose
                // speed its own Update sets.
                PlayerView xView = Program.game._Player_GetPlayerViewByNumber(byPlayerID, true);
                if (xView == null || xView == CAS.LocalPlayer)
                    return;

                xView.xEntity.xBaseStats.fCurrentMoveSpeedMod = fSpeed;
                // The server re-sends the received value with the same arguments.
                if (CAS.NetworkRole ==
                            NetworkHelperInterface.NetworkRole.Server)
                {
                    SendNetworkInstruction(0, byPlayerID, fSpeed);
                }
            }
        }
    }
}

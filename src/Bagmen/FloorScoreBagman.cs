/*
 * Runs the floor-cleared results screen of the roguelike mode. When added, it grades the finished
 * floor on its room grades and on the damage taken, then records those grades and the related
 * stats. It then plays a frame-timed reveal: the title, a scoreboard with one slot per room, two
 * sub-grades and a combined rank. Update advances a counter that Render and ProcessInput both
 * read, and input can speed the counter up or switch to a faster skip mode. Render raises flags
 * when the all-clear badge and the total rank first show, and Update turns those flags into
 * one-time score awards and ends the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

using SoG;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Bagmen
{
    /// <summary>
    /// Grades one floor once when added, then plays a timed results sequence. As ICanHazInput it
    /// takes over menu input, so the player can speed up or skip the sequence.
    /// </summary>
    public class FloorScoreBagman : Bagman, ICanHazInput
    {
        /// <summary>
        /// Counted rooms that were completed, in the floor's room order. A room's position in this
        /// list sets when its grade appears on the scoreboard.
        /// </summary>
        List<SoG.RogueLikeMode.Room> lxRoomsCleared = new List<SoG.RogueLikeMode.Room>();
        /// <summary>
        /// Every overworld, nurse and boss room on the floor, completed or not. Its count sets the
        /// number of scoreboard slots, and "all clear" means both lists have the same count.
        /// </summary>
        List<SoG.RogueLikeMode.Room> lxRoomsTotal = new List<SoG.RogueLikeMode.Room>();

        /// <summary>
        /// These three grades are computed once in OnAdd; afterwards Render and ScoreForTotal only
        /// read them.
        /// </summary>
        GameSessionData.ArcadeGrade enAverageClearTime = GameSessionData.ArcadeGrade.None;
        GameSessionData.ArcadeGrade enDamageTaken = GameSessionData.ArcadeGrade.None;
        GameSessionData.ArcadeGrade enTotalRank = GameSessionData.ArcadeGrade.None;

        /// <summary>
        /// Counter value at which the sequence ended. The large starting value stops the input
        /// shortcuts that compare against it from firing before Update sets it.
        /// </summary>
        int iReachedEndAt = 900000;

        /// <summary>
        /// 1-based number of the next room slot whose appear cue should play; RenderRoomGrade
        /// advances it.
        /// </summary>
        int iRoomRanksAppeared = 1;

        /// <summary>
        /// Counter value at which a skipped sequence ended. Update leaves 60 counter units after
        /// it, so the starting value only triggers once the counter passes 100060.
        /// </summary>
        int iCounterAtEnded = 100000;
        /// <summary>
        /// Update sets this to the counter on the tick the total rank is awarded, so the end step
        /// fires on that same tick. The end step then pushes it back to 100000.
        /// </summary>
        int iCounterAtTotalAward = 100000;

        /// <summary>
        /// Counter that drives every timed step. Update adds 1 per tick, or 7 in skip mode, and
        /// ProcessInput adds 2 more while Action is held.
        /// </summary>
        int iCounter;
        RenderComponent xRenderFunction;


        /// <summary>
        /// Sum of active frames over the cleared counted rooms; OnAdd also adds it to the run's
        /// time played.
        /// </summary>
        int iTotalTime = 0;
        /// <summary>
        /// Damage taken on the floor, halved when the double-damage curse is equipped. The board
        /// shows this value as it is.
        /// </summary>
        int iDamage = 0;

        /// <summary>
        /// When positive, this replaces the default Y limit of 10 that Update checks after the
        /// sequence has ended.
        /// </summary>
        public float fYZoneOverride = 0.0f;

        /// <summary>
        /// The Appear flags are set by Render the first time the badge or rank is drawn. The
        /// Awarded flags make each score award happen once, whether it comes from Update or from
        /// OnZoneOut.
        /// </summary>
        bool bAllClearAppear = false;
        bool bAllClearAwarded = false;

        bool bTotalRankAppear = false;
        bool bTotalRankAwarded = false;



        /// <summary>
        /// Set by the menu button and never cleared. From then on Update adds 6 extra per tick,
        /// holding Action adds nothing, and the end step starts a 60-unit auto-exit.
        /// </summary>
        bool bWrathOfTheRagingSkip = false;

        /// <summary>
        /// Runs once when added. It hooks up rendering and input, hides parts of the HUD, and
        /// computes all three grades before any frame is drawn. It also records the grades in the
        /// session and in the stats.
        /// </summary>
        public override void OnAdd()
        {
            // Render is wrapped as a GUI render component, so it is called every frame during the
            // GUI pass.
            xRenderFunction = new DelegateRenderComponent(Render);
            Program.game.xRenderMaster.RegisterGUIRenderComponent(xRenderFunction);
            // Routing input here sends menu input to ProcessInput. The input is released on exit,
            // on a skip, or in OnZoneOut.
            Program.game.xStolenInput = this;
            Program.game.xHUD.bRenderRightSide = false;
            Program.game.xHUD.bRenderQuickslots = false;


            SoG.RogueLikeMode.Floor xFloor = Program.game.xGameSessionData.xRogueLikeSession.xCurrentFloor;

            Program.game.xGlobalData.xLocalRoguelikeData.xStats.iFloorsCleared++;

            // The local stat is always incremented; only a client also increments the counter in
            // CAS.WorldRogueLikeData.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                CAS.WorldRogueLikeData.xStats.iFloorsCleared++;
            }



            iDamage = Program.game.xGameSessionData.xRogueLikeSession.iDamageTakenOnFloor;
            // With Curse_TakeDoubleDamage equipped, the damage used for grading and display is
            // halved by integer division, so 75 becomes 37.
            if (CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Curse_TakeDoubleDamage) == true)
                iDamage /= 2;



            // The reference HP is the base max HP at level iCurrentFloor*2+2, multiplied by the
            // number of players in the run. For example, floor 3 uses level 8.
            int iFloorIndex = (Program.game.xGameSessionData.xRogueLikeSession.iCurrentFloor * 2 + 2);
            int iPossibleMaxHPOnFloor = Program.game._Player_CalculateBaseMaxHPOfLevel(iFloorIndex);
            iPossibleMaxHPOnFloor *= Program.game.xGameSessionData.xRogueLikeSession.iPlayersInRun;


            // Example: 30 damage against a reference of 100 gives (1 - 0.3) * 4 = 2.8, which
            // rounds to 3. fMod stays unrounded here because the total rank averages the raw value
            // later.
            float fMod = 1.0f - (iDamage / (float)iPossibleMaxHPOnFloor);
            fMod *= 4.0f;
            // Damage above the reference makes fMod negative, and it is clamped to 0. Scores in
            // [3.0, 3.8) are forced to exactly 3, so 3.5 cannot round up to 4; only 3.8 and above
            // reach 4.
            if (fMod < 0.0f)
                fMod = 0.0f;
            else if (fMod >= 3.0f && fMod < 3.8f)
                fMod = 3.0f;
            // The rounded score is cast straight to the grade enum, so the comparisons below rely
            // on the grades being ordered by their byte values.
            enDamageTaken = (GameSessionData.ArcadeGrade)((byte)Math.Round(fMod));





            // A floor with hits taken of at most 1.0 is lifted to at least A with the plus marker,
            // even if the damage score was lower. An A that was already earned keeps the plus when
            // hits stay under 1.25.
            if ((byte)enDamageTaken < (byte)GameSessionData.ArcadeGrade.A && Program.game.xGameSessionData.xRogueLikeSession.fHitsTakenOnFloor <= 1.0f)
            {
                iDamageRankMod = 1;
                enDamageTaken = GameSessionData.ArcadeGrade.A;
            }
            else if (enDamageTaken == GameSessionData.ArcadeGrade.A && Program.game.xGameSessionData.xRogueLikeSession.fHitsTakenOnFloor < 1.25f)
            {
                iDamageRankMod = 1;
            }









            int iTotalRankingNow = 0;

            // Only overworld, nurse and boss rooms count. Each goes into the total list. If it is
            // completed, or CAS.DebugAssert(true) returns true, it also goes into the cleared
            // list, and its active time and grade value are added to the sums.
            for (int i = 0; i < xFloor.lxRooms.Count; i++)
            {
                if (xFloor.lxRooms[i].enRoomType == RogueLikeMode.Room.RoomTypes.OverWorld ||
                    xFloor.lxRooms[i].enRoomType == RogueLikeMode.Room.RoomTypes.Nurse ||
                    xFloor.lxRooms[i].enRoomType == RogueLikeMode.Room.RoomTypes.Boss)
                {
                    lxRoomsTotal.Add(xFloor.lxRooms[i]);

                    if (xFloor.lxRooms[i].bCompleted == true || CAS.DebugAssert(true) == true)
                    {
                        lxRoomsCleared.Add(Program.game.xGameSessionData.xRogueLikeSession.xCurrentFloor.lxRooms[i]);
                        iTotalTime += xFloor.lxRooms[i].iActiveTimeInRoom;
                        iTotalRankingNow += (byte)Program.game.xGameSessionData.xRogueLikeSession.xCurrentFloor.lxRooms[i].enRoomGrade;
                    }
                }
            }
            // The floor's counted room time is added to the run's played time.
            Program.game.xGameSessionData.xRogueLikeSession.xCurrentRunMetaData.ui32TimePlayed += (uint)iTotalTime;




            // Average room grade value over the cleared rooms. For example, grades summing to 11
            // over 3 rooms give 3.67, which rounds to 4.
            float fMod2 = iTotalRankingNow / (float)lxRoomsCleared.Count;
            int iRoundRanking = (int)Math.Round(fMod2);


            enAverageClearTime = (GameSessionData.ArcadeGrade)((byte)iRoundRanking);

            // An average below 4.0 that still rounds to S sets iTimeRankMod to -1. Render then
            // draws the S-minus texture, and the A-plus promotion below is blocked.
            if (fMod2 < 4.0f && enAverageClearTime == GameSessionData.ArcadeGrade.S)
            {
                iTimeRankMod = -1;
            }







            // The total mixes the raw time average with the clamped damage score. For example,
            // 3.67 and 2.8 give 3.235, which rounds to 3.
            float fMod3 = (float)(fMod2 + fMod) / 2.0f;
            enTotalRank = (GameSessionData.ArcadeGrade)((byte)Math.Round(fMod3));


            
            // A rounded S needs a mean of at least 3.95. For example, 3.7 rounds to S but is
            // pushed down to A.
            if (enTotalRank == GameSessionData.ArcadeGrade.S && fMod3 < 3.95f)
            {
                enTotalRank = GameSessionData.ArcadeGrade.A;
            }
            

            
            // These overrides apply after the averaging. Two S sub-grades give S. A full S time
            // grade (not S-minus) paired with an A-plus damage grade also gives S.
            if (enAverageClearTime == GameSessionData.ArcadeGrade.S && enDamageTaken == GameSessionData.ArcadeGrade.S)
                enTotalRank = GameSessionData.ArcadeGrade.S;
            else if (enAverageClearTime == GameSessionData.ArcadeGrade.S && enDamageTaken == GameSessionData.ArcadeGrade.A &&
                iDamageRankMod == 1 && iTimeRankMod >= 0)
            {
                enTotalRank = GameSessionData.ArcadeGrade.S;
            }

            
            Program.game.xGameSessionData.xRogueLikeSession.lenFloorGrades.Add(enTotalRank);

            // Every grade other than S, A or B, including None, is counted as a C floor clear. An
            // S is also counted in the run's metadata.
            if(enTotalRank == GameSessionData.ArcadeGrade.S)
            {
                Program.game.xGlobalData.xLocalRoguelikeData.xStats.iSFloorClears++;
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRunMetaData.byFloorSRanks++;
            }
            else if (enTotalRank == GameSessionData.ArcadeGrade.A)
                Program.game.xGlobalData.xLocalRoguelikeData.xStats.iAFloorClears++;
            else if (enTotalRank == GameSessionData.ArcadeGrade.B)
                Program.game.xGlobalData.xLocalRoguelikeData.xStats.iBFloorClears++;
            else
                Program.game.xGlobalData.xLocalRoguelikeData.xStats.iCFloorClears++;
        }

        /// <summary>
        /// Draws one letter slice of the big title, recPart, shifted by recPart.X so the slices
        /// line up. The slice is hidden before fAppearAt, slides down from 170 px above its rest
        /// over 6 frames, flashes for 10 frames, and then stays still.
        /// </summary>
        public void RenderBokstav(SpriteBatch spriteBatch, Rectangle recPart, float fAppearAt)
        {
            float fMoveTime = 6.0f;
            float fShineTime = 10.0f;
            Vector2 v2Pos = new Vector2(154, 143);
            if (iCounter < fAppearAt)
            {
                return;
            }
            else if (iCounter < fAppearAt + fMoveTime)
            {
                // Three frames into the slide, the offset is -170 + 170 * 0.5 = -85.
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_FloorClear_TitleBig,
                    v2Pos + new Vector2(recPart.X, (-170 + 170 * ((iCounter - fAppearAt) / fMoveTime))), recPart, Color.White * 1.0f, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
            }
            else if (iCounter < fAppearAt + fMoveTime + fShineTime)
            {
                // This goes from 1 when the slide ends to 0 ten frames later, fading the flash
                // overlay out.
                float fNormalMod = 1.0f - (iCounter - fMoveTime - fAppearAt) / fShineTime;
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_FloorClear_TitleBig,
                    v2Pos + new Vector2(recPart.X, 0),
                    recPart, Color.White * 1.0f, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);

                {
                    // A SpriteBatch takes its effect at Begin. The batch is therefore ended, which
                    // flushes what was drawn, and restarted with the ShieldFlash effect.
                    // Afterwards it is restarted in the default state, so the caller's batch must
                    // already be begun and is still begun on return.
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null,
                        Program.GetTheGame().dsxEffects["ShieldFlash"].xEffect);
                }
                // The same slice is drawn again under the flash effect at fading opacity, on top
                // of the normal copy.
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_FloorClear_TitleBig,
                   v2Pos + new Vector2(recPart.X, 0),
                   recPart, Color.White * fNormalMod, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
                {
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                }
            }
            else
            {
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_FloorClear_TitleBig,
                    v2Pos + new Vector2(recPart.X, 0),
                    recPart, Color.White * 1.0f, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
            }
        }

        /// <summary>
        /// Draws the small grade texture for one scoreboard slot at v2Target, using the texture's
        /// PointToVector2() as origin. From fAppearAt it scales from 1.5 down to 1 over 6 frames
        /// under a fading flash overlay, then stays still. iIndex is the slot index, which sets the
        /// order of the appear cues.
        /// </summary>
        public void RenderRoomGrade(SpriteBatch spriteBatch, GameSessionData.ArcadeGrade enGrade,Vector2 v2Target,float fAppearAt,int iIndex)
        {
            float fAnimateTime = 6.0f;

            if (iCounter < fAppearAt)
            {
                return;
            }
            else
            {
                // iRoomRanksAppeared only matches one slot at a time. So each cue plays once, in
                // slot order, and the cue number stops at 12, which gives at most 12 distinct
                // cue names.
                if (iCounter >= fAppearAt && iRoomRanksAppeared == iIndex + 1)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("FloorCleared_SmallLetterAppear " + Math.Min(iRoomRanksAppeared, 12));
                    iRoomRanksAppeared++;
                }


                Texture2D xToRender = ChallengeResultsRenderComponent.GradeToSmallTexture(enGrade);

                if (iCounter < fAppearAt + fAnimateTime)
                {
                    // Example: three frames in, fNormalMod is 0.5, so the scale is 1.25 and the
                    // overlay is drawn at half alpha.
                    float fNormalMod = 1.0f - (iCounter - fAppearAt) / fAnimateTime;

                    spriteBatch.Draw(xToRender, v2Target, null, Color.White * 1.0f, 0.0f,
                        xToRender.PointToVector2(), 1.0f + fNormalMod * 0.5f, SpriteEffects.None, 0.0f);

                    {
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null,
                            Program.GetTheGame().dsxEffects["ShieldFlash"].xEffect);
                    }
                    spriteBatch.Draw(xToRender, v2Target, null, Color.White * fNormalMod, 0.0f,
                       xToRender.PointToVector2(), 1.0f + fNormalMod * 0.5f, SpriteEffects.None, 0.0f);

                    {
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                    }
                }
                else
                {
                    spriteBatch.Draw(xToRender, v2Target, null, Color.White * 1.0f, 0.0f,
                        xToRender.PointToVector2(), 1.0f, SpriteEffects.None, 0.0f);
                }
            }



        }

        /// <summary>
        /// Called every GUI frame. It recomputes the whole timeline from iCounter, so what is shown
        /// depends only on the counter and on the flags it sets itself.
        /// </summary>
        public void Render(SpriteBatch spriteBatch)
        {
            bool bAllClear = lxRoomsCleared.Count == lxRoomsTotal.Count;









            // Letters start at 10, thirteen of them 3 frames apart, each with a 6-frame slide and
            // a 10-frame shine, so the morph starts at 65. The big title holds until 75, moves
            // until 95, and the scoreboard appears at 125. Room grades start at 135 plus 10 per
            // cleared room; with 5 cleared that is 185, then the time rank at 205, damage at 225
            // and total at 245.
            float fAnimateTo = 6.0f;
            float fShine = 10.0f;
            int iLetterTimeBetween = 3;
            float fFloorClearMorphAt = 10.0f + iLetterTimeBetween * 13 + fAnimateTo + fShine;
            float fFloorClearMorphDone = fFloorClearMorphAt + 10.0f;
            float fAtSmall = fFloorClearMorphDone + 20.0f;
            float fAnimateSmallTo = fAtSmall + 10.0f;
            float fAtSmallDone = fAnimateSmallTo + 10.0f;
            float fRoomScoreAnimateTime = 6.0f;
            float fScoreBoardAppearAt = fAtSmallDone + 10.0f;
            float fRoomScoreApperExactlyAt = fScoreBoardAppearAt + 10.0f + 10 * lxRoomsCleared.Count;
            float fAllClearAppear = fRoomScoreApperExactlyAt;
            if (bAllClear)
            {
                fAllClearAppear += 0.0f;
            }
            float fDisplayTimeRank = fAllClearAppear + 20.0f;
            float fDisplayDamageRank = fDisplayTimeRank + 20.0f;
            float fDisplayTotalRank = fDisplayDamageRank + 20.0f;
            float fTimeRankMod = 10.0f;





            Vector2 v2FloorClearBig = new Vector2(154, 143);
            Vector2 v2FloorClearSmall = new Vector2(405, 35);

            // Each call takes one slice of the title texture. The rectangles are contiguous (each
            // X is the previous X plus its width), and each slice starts 3 frames after the one
            // before.
            if (iCounter < fFloorClearMorphAt)
            {
                RenderBokstav(spriteBatch, new Rectangle(0, 0, 22, 50), 10 + iLetterTimeBetween * 0);
                RenderBokstav(spriteBatch, new Rectangle(22, 0, 16, 50), 10 + iLetterTimeBetween * 1);
                RenderBokstav(spriteBatch, new Rectangle(38, 0, 30, 50), 10 + iLetterTimeBetween * 2);
                RenderBokstav(spriteBatch, new Rectangle(68, 0, 30, 50), 10 + iLetterTimeBetween * 3);
                RenderBokstav(spriteBatch, new Rectangle(98, 0, 24, 50), 10 + iLetterTimeBetween * 4);
                RenderBokstav(spriteBatch, new Rectangle(122, 0, 38, 50), 10 + iLetterTimeBetween * 5);
                RenderBokstav(spriteBatch, new Rectangle(160, 0, 17, 50), 10 + iLetterTimeBetween * 6);
                RenderBokstav(spriteBatch, new Rectangle(177, 0, 30, 50), 10 + iLetterTimeBetween * 7);
                RenderBokstav(spriteBatch, new Rectangle(207, 0, 29, 50), 10 + iLetterTimeBetween * 8);
                RenderBokstav(spriteBatch, new Rectangle(236, 0, 22, 50), 10 + iLetterTimeBetween * 9);
                RenderBokstav(spriteBatch, new Rectangle(258, 0, 30, 50), 10 + iLetterTimeBetween * 10);
                RenderBokstav(spriteBatch, new Rectangle(288, 0, 29, 50), 10 + iLetterTimeBetween * 11);
                RenderBokstav(spriteBatch, new Rectangle(317, 0, 15, 50), 10 + iLetterTimeBetween * 12);
            }
            else if (iCounter < fFloorClearMorphDone)
            {
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_FloorClear_TitleBig,
                v2FloorClearBig, null, Color.White * 1.0f, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
            }
            else if (iCounter < fAtSmall)
            {
                // fDonePercent runs from 0 to 1 over 20 frames, moving the title toward the small
                // position and shrinking it from scale 1 to 0.65. At 85, halfway, the scale is
                // 0.825.
                float fDonePercent = (iCounter - fFloorClearMorphDone) / (fAtSmall - fFloorClearMorphDone);
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_FloorClear_TitleBig,
                    Vector2.Lerp(v2FloorClearBig, v2FloorClearSmall, fDonePercent), null,
                    Color.White * 1.0f, 0.0f, Vector2.Zero, 1.0f - fDonePercent * 0.35f, SpriteEffects.None, 0.0f);
            }
            else
            {
                // Once the move is done, the small title texture replaces the scaled big one.
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_FloorClear_TitleSmall,
                   v2FloorClearSmall, null, Color.White * 1.0f, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
            }

            ///scoreboard    
            Rectangle recScoreBoard;
            // More than 10 slots split into two rows. The second row gets half the slots rounded
            // down and the first row gets the rest, so 13 rooms become 7 and 6. Ten or fewer stay
            // on one row.
            int iXOnRowTotal = lxRoomsTotal.Count;
            int iXOnRowExtra = 0;
            int iRowCount = 1;

            if (iXOnRowTotal > 10)
            {
                iRowCount = 2;
                iXOnRowExtra = iXOnRowTotal / 2;

                if (iXOnRowExtra * 2 < lxRoomsTotal.Count)
                    iXOnRowTotal = iXOnRowExtra + 1;
                else
                    iXOnRowTotal = iXOnRowExtra;
            }

            // Each slot is 23 px wide, plus 12 px of padding, with a 167 px minimum. Seven slots
            // give 173 px, and since the board is centred on x 513, its left edge is 427. Two rows
            // make it 77 tall instead of 54.
            int iOnRoomW = 23;
            int iTotalW = iOnRoomW * iXOnRowTotal;

            int iExtra = 6 + 6;

            int iRectW = iTotalW + iExtra;
            if (iRectW < 167)
                iRectW = 167;

            int iRectH = 54;

            if (iRowCount > 1)
            {
                iRectH = 77;
            }
            recScoreBoard = new Rectangle(512 + 1 - iRectW / 2, 86, iRectW, iRectH);
            // The cue fires at >= while the board is drawn only at >, so the sound plays one frame
            // before the board shows. The flag keeps the cue from repeating, since Render runs
            // every frame.
            if (iCounter >= fScoreBoardAppearAt && bSoundPlayed_ScoreBoard == false)
            {
                bSoundPlayed_ScoreBoard = true;
                Program.game.xSoundSystem.PlayInterfaceCue("FloorCleared_ScoreBoardAppear");
            }
            // The rank box and its label anchors drop 26 px when there is a second row.
            Vector2 v2RankBox = new Vector2(393, 150 + (iXOnRowExtra > 0 ? 26 : 0));
            Vector2 v2AverageClearTime = v2RankBox + new Vector2(13, 34);
            Vector2 v2DamageTaken = v2RankBox + new Vector2(13, 59);


            if (iCounter > fScoreBoardAppearAt)
            {


                GUI.RenderBoxTypeA(spriteBatch, 1.0f, recScoreBoard);

                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_FloorClear_RoomsClearedTitle,
                    new Vector2(441, 75), null, Color.White * 1.0f, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);

                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_FloorClear_RankBox,
                    v2RankBox, null,
                    Color.White * 1.0f, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);


                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txArcadeMode_Clear_AverageClearTime, v2AverageClearTime,
                    null, Color.White, 0.0f, new Vector2(0.0f, RenderMaster.xLocalizedTextures.txArcadeMode_Clear_AverageClearTime.GetBounds().Height / 2),
                    1.0f, SpriteEffects.None, 0.0f);


                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txArcadeMode_Clear_DamageTaken, v2DamageTaken, null, Color.White, 0.0f,
                   new Vector2(0.0f, RenderMaster.xLocalizedTextures.txArcadeMode_Clear_AverageClearTime.GetBounds().Height / 2),
                   1.0f, SpriteEffects.None, 0.0f);





                // iX is the centre of the first slot in row one. For 7 slots it is 513 - 80 + 11 =
                // 444, and later slots follow every 23 px. iX2 is the same for the second row.
                int iX = 512 + 1 - (iXOnRowTotal * iOnRoomW / 2) + iOnRoomW / 2;
                int iX2 = 512 + 1 - (iXOnRowExtra * iOnRoomW / 2) + iOnRoomW / 2;

                int iY1 = 117;
                int iY2 = iY1 + 27 - 1;
                // Completed slots get the score frame plus their grade; other slots get the empty
                // frame. The grade's appear time comes from the room's position in the cleared
                // list, so grades show 6 frames apart in cleared order, skipping empty slots.
                for (int i = 0; i < iXOnRowTotal; i++)
                {
                    if (lxRoomsTotal[i].bCompleted == true)
                    {
                        spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_FloorClear_RoomScore,
                        new Vector2(iX + i * iOnRoomW, iY1), null, Color.White * 1.0f, 0.0f, RogueLikeUniqueResources.txRogueLike_FloorClear_RoomScore.PointToVector2(),
                        1.0f, SpriteEffects.None, 0.0f);

                        RenderRoomGrade(spriteBatch, lxRoomsTotal[i].enRoomGrade, new Vector2(iX + i * iOnRoomW, iY1),
                            fRoomScoreApperExactlyAt + lxRoomsCleared.IndexOf(lxRoomsTotal[i]) * fRoomScoreAnimateTime, i);

                    }
                    else
                    {
                        spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_FloorClear_RoomScoreEmpty,
                        new Vector2(iX + i * iOnRoomW, iY1), null, Color.White * 1.0f, 0.0f, RogueLikeUniqueResources.txRogueLike_FloorClear_RoomScoreEmpty.PointToVector2(),
                        1.0f, SpriteEffects.None, 0.0f);
                    }
                }
                // Second-row slots continue the index after the first row, so slot i here is
                // lxRoomsTotal[iXOnRowTotal + i].
                for (int i = 0; i < iXOnRowExtra; i++)
                {
                    int iIndex = i + iXOnRowTotal;
                    if (lxRoomsTotal[iIndex].bCompleted == true)
                    {
                        spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_FloorClear_RoomScore,
                                 new Vector2(iX2 + i * iOnRoomW, iY2), null, Color.White * 1.0f, 0.0f, RogueLikeUniqueResources.txRogueLike_FloorClear_RoomScore.PointToVector2(),
                                 1.0f, SpriteEffects.None, 0.0f);

                        RenderRoomGrade(spriteBatch, lxRoomsTotal[iIndex].enRoomGrade, new Vector2(iX2 + i * iOnRoomW, iY2),
                            fRoomScoreApperExactlyAt + lxRoomsCleared.IndexOf(lxRoomsTotal[iIndex]) * fRoomScoreAnimateTime, iIndex);
                    }
                    else
                    {
                        spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_FloorClear_RoomScoreEmpty,
                                 new Vector2(iX2 + i * iOnRoomW, iY2), null, Color.White * 1.0f, 0.0f, RogueLikeUniqueResources.txRogueLike_FloorClear_RoomScoreEmpty.PointToVector2(),
                                 1.0f, SpriteEffects.None, 0.0f);
                    }
                }

                ///scoreboard
                if (iCounter < fAtSmallDone)
                {
                    float fBlinded = 1.0f - (iCounter - fScoreBoardAppearAt) / (fAtSmallDone - fScoreBoardAppearAt);

                    fBlinded *= 0.5f;

                    {
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null,
                            Program.GetTheGame().dsxEffects["ShieldFlash"].xEffect);
                    }
                    GUI.RenderBoxTypeA(spriteBatch, fBlinded, recScoreBoard);
                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_FloorClear_RoomsClearedTitle,
                        new Vector2(441, 75), null, Color.White * fBlinded, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);


                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_FloorClear_RankBox,
                       v2RankBox, null,
                       Color.White * fBlinded, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);



                    {
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                    }
                }
            }


            // The badge appears only when every counted room was cleared. Drawing it sets
            // bAllClearAppear, which Update turns into the all-clear award.
            if (bAllClear && iCounter >= fAllClearAppear && bSoundPlayed_AllClear == false)
            {
                bSoundPlayed_AllClear = true;
                Program.game.xSoundSystem.PlayInterfaceCue("FloorCleared_AllClear");
            }
            if (bAllClear && iCounter > fAllClearAppear)
            {
                bAllClearAppear = true;
                if (iCounter < fAllClearAppear + fAnimateTo)
                {
                    // The badge scales from 1.5 down to 1 over 6 frames.
                    float fAnimAt = 1.0f - (iCounter - fAllClearAppear) / fAnimateTo;
                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_FloorClear_AllClear, new Vector2(510, 111), null,
                        Color.White, 0.0f, RogueLikeUniqueResources.txRogueLike_FloorClear_AllClear.PointToVector2(),
                        1.0f + fAnimAt * 0.5f, SpriteEffects.None, 0.0f);
                }
                else
                {
                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_FloorClear_AllClear, new Vector2(510, 111), null,
                        Color.White, 0.0f, RogueLikeUniqueResources.txRogueLike_FloorClear_AllClear.PointToVector2(),
                        1.0f, SpriteEffects.None, 0.0f);
                }
            }


            if (iCounter >= fDisplayTimeRank && bSoundPlayed_TimeScore == false)
            {
                bSoundPlayed_TimeScore = true;
                Program.game.xSoundSystem.PlayInterfaceCue("FloorCleared_MediumLetterAppear1");
            }
            if (iCounter > fDisplayTimeRank)
            {
                SpriteFont xFont = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                // Average active frames per cleared room, formatted by
                // Utility.GetMinutesSecondsHundredsFromFrames. For example, 3600 frames over 3
                // rooms gives 1200.
                string sString = Utility.GetMinutesSecondsHundredsFromFrames(iTotalTime / lxRoomsCleared.Count);

                Program.game._RenderMaster_RenderTextWithOutline(xFont, sString,
                    v2AverageClearTime + new Vector2(RenderMaster.xLocalizedTextures.txArcadeMode_Clear_AverageClearTime.GetBounds().Width + 2, -8),
                    Vector2.Zero, 1.0f, Color.White * 1.0f, Color.Black * 0.55f, false);


                Texture2D xToRender = ChallengeResultsRenderComponent.GradeToSmallTexture(enAverageClearTime);


                // An iTimeRankMod of -1 swaps in the S-minus texture in place of the plain grade.
                if (iTimeRankMod == -1)
                    xToRender = ChallengeResultsRenderComponent.txSmallSMinus;



                // The 10-frame pop length is shared by all three rank displays. The scale goes
                // from 2 to 1 while the overlay fades.
                if (iCounter < fDisplayTimeRank + fTimeRankMod)
                {
                    float fNormalMod = 1.0f - (iCounter - fDisplayTimeRank) / fTimeRankMod;

                    {
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null,
                            Program.GetTheGame().dsxEffects["ShieldFlash"].xEffect);
                    }

                    spriteBatch.Draw(xToRender, new Vector2(612, 183), null, Color.White, 0.0f,
                        xToRender.PointToVector2(), 1.0f + fNormalMod, SpriteEffects.None, 0.0f);


                    spriteBatch.Draw(xToRender, new Vector2(612, 183), null, Color.White * fNormalMod, 0.0f,
                        xToRender.PointToVector2(), 1.0f + fNormalMod, SpriteEffects.None, 0.0f);

                    {
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                    }
                }
                else
                {
                    spriteBatch.Draw(xToRender, new Vector2(612, 183), null, Color.White, 0.0f,
                        xToRender.PointToVector2(), 1.0f, SpriteEffects.None, 0.0f);
                }
            }


            if (iCounter >= fDisplayDamageRank && bSoundPlayed_DamageScore == false)
            {
                bSoundPlayed_DamageScore = true;
                Program.game.xSoundSystem.PlayInterfaceCue("FloorCleared_MediumLetterAppear2");
            }
            if (iCounter > fDisplayDamageRank)
            {
                SpriteFont xFont = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                // The number shown is iDamage, including the halving for the curse.
                string sString = iDamage.ToString();

                Program.game._RenderMaster_RenderTextWithOutline(xFont, sString,
                    v2DamageTaken + new Vector2(RenderMaster.xLocalizedTextures.txArcadeMode_Clear_DamageTaken.GetBounds().Width + 2, -8),
                    Vector2.Zero, 1.0f, Color.White * 1.0f, Color.Black * 0.55f, false);


                Texture2D xToRender = ChallengeResultsRenderComponent.GradeToSmallTexture(enDamageTaken);
                // The A-plus texture is used whenever iDamageRankMod is 1.
                if (iDamageRankMod == 1)
                {
                    xToRender = ChallengeResultsRenderComponent.txSmallAPlus;
                }

                if (iCounter < fDisplayDamageRank + fTimeRankMod)
                {
                    float fNormalMod = 1.0f - (iCounter - fDisplayDamageRank) / fTimeRankMod;

                    {
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null,
                            Program.GetTheGame().dsxEffects["ShieldFlash"].xEffect);
                    }

                    spriteBatch.Draw(xToRender, new Vector2(612, 208), null, Color.White, 0.0f,
                        xToRender.PointToVector2(), 1.0f + fNormalMod, SpriteEffects.None, 0.0f);


                    spriteBatch.Draw(xToRender, new Vector2(612, 208), null, Color.White * fNormalMod, 0.0f,
                        xToRender.PointToVector2(), 1.0f + fNormalMod, SpriteEffects.None, 0.0f);

                    {
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                    }


                }
                else
                {
                    spriteBatch.Draw(xToRender, new Vector2(612, 208), null, Color.White, 0.0f,
                        xToRender.PointToVector2(), 1.0f, SpriteEffects.None, 0.0f);
                }
            }

            if (iCounter >= fDisplayTotalRank && bSoundPlayed_TotalScore == false)
            {
                bSoundPlayed_TotalScore = true;
                Program.game.xSoundSystem.PlayInterfaceCue("FloorCleared_BigLetterAppear");
            }
            if (iCounter > fDisplayTotalRank)
            {
                Texture2D xToRender = ChallengeResultsRenderComponent.GradeToBigTexture(enTotalRank);
                // Setting this lets Update award the total score on its next tick, which also ends
                // the sequence.
                bTotalRankAppear = true;

                if (iCounter < fDisplayTotalRank + fTimeRankMod)
                {
                    float fNormalMod = 1.0f - (iCounter - fDisplayTotalRank) / fTimeRankMod;

                    {
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null,
                            Program.GetTheGame().dsxEffects["ShieldFlash"].xEffect);
                    }

                    spriteBatch.Draw(xToRender, new Vector2(552, 251), null, Color.White, 0.0f,
                        xToRender.PointToVector2(), 1.0f + fNormalMod, SpriteEffects.None, 0.0f);


                    spriteBatch.Draw(xToRender, new Vector2(552, 251), null, Color.White * fNormalMod, 0.0f,
                        xToRender.PointToVector2(), 1.0f + fNormalMod, SpriteEffects.None, 0.0f);

                    {
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                    }

                }
                else
                {
                    spriteBatch.Draw(xToRender, new Vector2(552, 251), null, Color.White, 0.0f,
                        xToRender.PointToVector2(), 1.0f, SpriteEffects.None, 0.0f);
                }
            }
        }
        /// <summary>
        /// Instructions sent to this bagman are ignored.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
        }
        /// <summary>
        /// The menu button enters skip mode, and once the sequence has ended (iCounter past
        /// iReachedEndAt) it also leaves at once. Holding Action adds 2 per tick until skip mode
        /// starts; 60 units past the end it makes the cutscene skippable and leaves.
        /// </summary>
        public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
        {
            if (xMenuInput.MenuButton.bPressed)
            {
                bWrathOfTheRagingSkip = true;
                if (iCounter > iReachedEndAt)
                {
                    Program.game.xCutsceneMaster.SkipCutscene();
                    Program.game.xStolenInput = null;
                }
            }

            if (xMenuInput.Action.bDown && !bWrathOfTheRagingSkip)
            {
                iCounter += 2;

                if (iCounter > iReachedEndAt + 60)
                {
                    Program.game.xCutsceneMaster.xActiveCutscene.bUnskippable = false;
                    Program.game.xCutsceneMaster.SkipCutscene();
                    Program.game.xStolenInput = null;
                }
            }
        }

        /// <summary>
        /// A value of 1 marks an A-plus damage grade. OnAdd sets it, and the total-rank override
        /// and Render read it.
        /// </summary>
        int iDamageRankMod = 0;
        /// <summary>
        /// A value of -1 marks an S-minus time grade, which blocks the S promotion and selects the
        /// S-minus texture.
        /// </summary>
        int iTimeRankMod = 0;



        /// <summary>
        /// One-shot flags for the interface cues, needed because Render checks each cue every
        /// frame.
        /// </summary>
        bool bSoundPlayed_ScoreBoard = false;
        bool bSoundPlayed_TimeScore = false;
        bool bSoundPlayed_DamageScore = false;
        bool bSoundPlayed_TotalScore = false;
        bool bSoundPlayed_AllClear = false;


        /// <summary>
        /// Set once the total rank has been awarded. From then on Update checks the player's
        /// position.
        /// </summary>
        bool bEnded = false;

        public override void Update()
        {
            // The title cue plays on the first tick, while the counter is still 0.
            if (iCounter == 0)
            {
                Program.game.xSoundSystem.PlayInterfaceCue("FloorCleared_TextAppear");
            }





            iCounter += 1;

            if (bWrathOfTheRagingSkip)
                iCounter += 6;

            // When Render has drawn the total rank, its score is paid once. Storing the current
            // counter makes the end check below succeed on this same tick.
            if (bTotalRankAppear == true && bTotalRankAwarded == false)
            {
                ScoreForTotal();

                iCounterAtTotalAward = iCounter;
            }

            // The all-clear score is paid once, after Render has drawn the badge.
            if (bAllClearAppear == true && bAllClearAwarded == false)
            {
                ScoreForAllClear();
            }





            // The end step runs once. In skip mode it starts a 60-unit countdown to leaving;
            // otherwise it only makes the cutscene skippable. iReachedEndAt is recorded so
            // ProcessInput can leave afterwards.
            if (iCounter >= iCounterAtTotalAward)
            {
                if (bEnded == false)
                {
                    bEnded = true;
                    iCounterAtTotalAward = 100000;

                    if (bWrathOfTheRagingSkip == true)
                    {
                        iCounterAtEnded = iCounter;
                    }
                    else
                    {
                        Program.game.xCutsceneMaster.xActiveCutscene.bUnskippable = false;
                    }

                    iReachedEndAt = iCounter;
                }


            }

            // Example: a skip that ended at 300 leaves at 360, which takes about 9 ticks at 7
            // units per tick. The return stops any further work this tick.
            if (iCounter >= iCounterAtEnded + 60)
            {
                Program.game.xStolenInput = null;
                Program.game.xCutsceneMaster.xActiveCutscene.bUnskippable = false;
                Program.game.xCutsceneMaster.SkipCutscene();
                return;
            }



            {
                // After the end, a local player whose Y is below the limit (10, or fYZoneOverride
                // if positive) or above 380 sets xCutsceneMaster.bBreak to false.
                float fYZone = 10.0f;

                if (fYZoneOverride > 0.0f)
                    fYZone = fYZoneOverride;

                if (bEnded)
                {
                    if (Program.game.xLocalPlayer.xEntity.xTransform.v2Pos.Y < fYZone ||
                    Program.game.xLocalPlayer.xEntity.xTransform.v2Pos.Y > 380.0f)
                    {
                        Program.game.xCutsceneMaster.bBreak = false;
                    }
                }
            }
        }

        /// <summary>
        /// The base score by rank is 0 (RankD), 1000, 2000, 4000 or 8000. The award is the base
        /// plus 2000, both multiplied by the floor number, so floor 3 with A gives 18000 under
        /// "RankA". The flag is set first so the award is paid only once.
        /// </summary>
        private void ScoreForTotal()
        {
            bTotalRankAwarded = true;

            string sString = "RankD";
            int iBaseScore = 0;
            if (enTotalRank == GameSessionData.ArcadeGrade.C)
            {
                sString = "RankC";
                iBaseScore = 1000;
            }
            if (enTotalRank == GameSessionData.ArcadeGrade.B)
            {
                sString = "RankB";
                iBaseScore = 2000;
            }
            if (enTotalRank == GameSessionData.ArcadeGrade.A)
            {
                sString = "RankA";
                iBaseScore = 4000;
            }
            if (enTotalRank == GameSessionData.ArcadeGrade.S)
            {
                sString = "RankS";
                iBaseScore = 8000;
            }

            Program.game._RogueLike_AddScore(2000 * Program.game.xGameSessionData.xRogueLikeSession.iCurrentFloor +
                iBaseScore * Program.game.xGameSessionData.xRogueLikeSession.iCurrentFloor, sString);
        }




        /// <summary>
        /// Pays 2500 per floor number, so floor 3 gives 7500. The flag stops a second payment from
        /// OnZoneOut.
        /// </summary>
        private void ScoreForAllClear()
        {
            bAllClearAwarded = true;

            Program.game._RogueLike_AddScore(2500 * Program.game.xGameSessionData.xRogueLikeSession.iCurrentFloor, "All Clear");
        }



        /// <summary>
        /// Releases input only if this bagman still holds it, then restores the HUD. It pays any
        /// award not yet given, so leaving early still scores. All-clear is checked by comparing
        /// the list counts, not by whether the badge was shown.
        /// </summary>
        public override void OnZoneOut()
        {
            if (Program.game.xStolenInput == this)
            {
                Program.game.xStolenInput = null;
            }

            Program.game.xHUD.bRenderRightSide = true;
            Program.game.xHUD.bRenderQuickslots = true;

            if (lxRoomsCleared.Count == lxRoomsTotal.Count && bAllClearAwarded == false)
            {
                ScoreForAllClear();
            }
            if (bTotalRankAwarded == false)
            {
                ScoreForTotal();
            }
        }
    }
}

/*
 * Plays the end-game credits as a frame-counted state machine. OnAdd spawns the cameo entities off
 * screen and loads the credit codex, and unless it is a client it also seeds and shuffles the
 * credit list. Start, or instruction 1 or 2, registers Render above everything and enters the
 * first state. Update counts frames in iCounter, and the update helpers fade alphas, place cameos
 * and switch states, resetting the counter at each switch. Render draws the current state and,
 * during the roll, drops entries that have scrolled past the top and ends the roll, so drawing
 * also changes state. Sixty frames after being added, a server sends its seed to clients by
 * instruction 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bagmen
{
    public class EndGame_CreditRollBagman : Bagman
    {
        /// <summary>
        /// Credit entries in display order, walked by Render from iCountOffset. LoadCredits
        /// replaces the whole list, so on a client it stays empty until instruction 0 arrives, and
        /// an empty list ends the roll on its first drawn frame.
        /// </summary>
        public List<SoG.StateMaster.CreditsEntry> lxCreditEntries = new List<SoG.StateMaster.CreditsEntry>();
        /// <summary>
        /// Seed for the credit shuffle, drawn below 1 &lt;&lt; 24 (16,777,216) so it survives the
        /// trip through the float that instruction 0 carries: a float's 24-bit significand holds
        /// every integer up to 2^24 exactly.
        /// </summary>
        public int iRandSeed;

        /// <summary>
        /// Y of the entry at iCountOffset before fSubOffset is added. It starts at 360 and drops by
        /// the scroll speed on each BackersRoll frame, so all entries move up together.
        /// </summary>
        public float fStartRenderY = 360f;
        /// <summary>
        /// An entry whose y has reached -50 or less is dropped: iCountOffset moves past it and its
        /// advance moves into fSubOffset.
        /// </summary>
        private int iNextCountAtY = -50;
        /// <summary>
        /// Gap in pixels added below each entry in the scrolling roll.
        /// </summary>
        private int iBetween = 6;
        /// <summary>
        /// Pixels per frame the roll rises while neither Action nor Shield is held. OnAdd
        /// overwrites both speed initializers, with 0.5 and 3.
        /// </summary>
        public float fBaseSpeed = 2f;
        public float fQuickSpeed = 6f;

        /// <summary>
        /// Frames since this bagman began updating, counted even while Inactive; it only times the
        /// seed broadcast at frame 60.
        /// </summary>
        private int iExistTimer;

        /// <summary>
        /// Frames since the current state was entered. Every transition resets it to 0, and Update
        /// increments it before the state logic runs, so the first frame of a state sees 1.
        /// </summary>
        private int iCounter;

        /// <summary>
        /// States run in declaration order. Inactive is 0, so a new bagman stays inactive until
        /// Start.
        /// </summary>
        private enum State : int
        {
            Inactive,
            TheEnd,
            TheEndQuestionMark,
            TheEndFade,

            IxnoVia,
            OtherStuff,
            Backers,
            BackersRoll,

            PostCredit
        }

        /// <summary>
        /// Update returns early while this is Inactive, and Render only draws for the states it
        /// checks.
        /// </summary>
        private State enState;

        /// <summary>
        /// Alphas of the title texture and of the question mark drawn beside it.
        /// </summary>
        private float fTheEndAlpha, fQuestionAlpha;
        public float fOffset;
        /// <summary>
        /// Index of the first credit entry still drawn; entries before it have scrolled off. When
        /// it reaches the list count, the roll ends.
        /// </summary>
        private int iCountOffset;
        /// <summary>
        /// fSubOffset is the summed advance (height plus gap) of dropped entries. It is added back
        /// to fStartRenderY so the first remaining entry stays where it was when the one above it
        /// is dropped.
        /// </summary>
        private float fMainOffset, fSubOffset;

        private Texture2D txTheEnd, txQuestionMark, txTheBeginning;

        /// <summary>
        /// Cameo entities. OnAdd spawns them off screen, and the IxnoVia and OtherStuff states move
        /// them into view and fade them.
        /// </summary>
        private SoG.NPC xVilya, xTeddy, xFred, xQuamerel;
        private SoG.Enemy xMariusz;
        private SoG.NPC xRiley;

        /// <summary>
        /// Created in OnAdd and registered in Start, so Start must follow OnAdd. Its fAlpha is the
        /// shared fade level: the update helpers set it and Render multiplies it into text colors.
        /// </summary>
        public SoG.DelegateRenderComponent delRender;

        /// <summary>
        /// Called through delRender. Besides drawing, the BackersRoll branch advances iCountOffset
        /// and fSubOffset and moves to PostCredit, so the end of the roll is decided here rather
        /// than in Update.
        /// </summary>
        private void Render(SpriteBatch spriteBatch)
        {
            // Outline alpha as a fraction of the text alpha; a text alpha of 0.5 gives an outline
            // alpha of 0.2.
            float edgeStrength = 0.4f;

            string sThanks = "And a heartfelt thanks to:";
            bool scrollingVersion = true;

            if (enState == State.TheEnd || enState == State.TheEndQuestionMark || enState == State.TheEndFade)
            {
                spriteBatch.Draw(txTheEnd, new Vector2(320f,180f), null, Color.White * fTheEndAlpha, 0f, SoG.Utility.PointToVector2(txTheEnd), 1f, SpriteEffects.None, 0f);

                // The question mark's left edge sits 2 pixels past the title's right half-width,
                // and it is centered vertically at 180. A 200-pixel title puts it at x 422, and
                // because Width / 2 is integer division a 201-pixel title does too.
                spriteBatch.Draw(txQuestionMark, new Vector2(320f + txTheEnd.Width / 2 + 2, 180f), null, Color.White * fQuestionAlpha, 0f, new Vector2(0f, txQuestionMark.Height / 2), 1f, SpriteEffects.None, 0f);

                if (enState == State.TheEnd)
                {
                    fTheEndAlpha = Math.Min(1f, iCounter / 60f);
                }
                else if (enState == State.TheEndQuestionMark)
                {
                    fQuestionAlpha = Math.Min(1f, iCounter / 60f);
                }
            }
            else if (enState == State.IxnoVia)
            {
                SpriteFont fntUse = SoG.FontManager.Bold10;
                string sText = "A game made by:";
                // The heading uses a bottom-center origin, so it ends just above y 176, and the
                // name below uses a top-center origin 6 pixels lower, so the pair straddles that
                // line.
                Vector2 v2Measure = fntUse.MeasureString(sText);
                Vector2 v2Pos = new Vector2(320f, 176f);
                SoG.Program.game._RenderMaster_RenderTextWithOutline(fntUse, sText,
                    v2Pos, SoG.Utility.Vector2_ToInts(new Vector2(v2Measure.X / 2f, v2Measure.Y)),
                    1f, Color.White * delRender.fAlpha, Color.Black * delRender.fAlpha * edgeStrength);

                fntUse = SoG.FontManager.Verdana20;
                sText = "IxnoVia";
                v2Measure = fntUse.MeasureString(sText);
                SoG.Program.game._RenderMaster_RenderTextWithOutline(fntUse, sText,
                    v2Pos + new Vector2(0f, 6f), SoG.Utility.Vector2_ToInts(new Vector2(v2Measure.X / 2f, 0f)),
                    1f, Color.White * delRender.fAlpha, Color.Black * delRender.fAlpha * edgeStrength);
            }
            else if (enState == State.OtherStuff)
            {
                // Three heading-and-name pairs at y 100, 180 and 260, each laid out like the pair
                // in the state above: the heading ends at that y and the name starts 6 pixels
                // below.
                SpriteFont fntA = SoG.FontManager.Bold10;
                SpriteFont fntB = SoG.FontManager.Bold10;
                SpriteFont fntUse = fntA;
                string sText = "Music by:";
                Vector2 v2Measure = fntUse.MeasureString(sText);
                Vector2 v2Pos = new Vector2(320f, 100f);
                SoG.Program.game._RenderMaster_RenderTextWithOutline(fntUse, sText,
                    v2Pos, SoG.Utility.Vector2_ToInts(new Vector2(v2Measure.X / 2f, v2Measure.Y)),
                    1f, Color.White * delRender.fAlpha, Color.Black * delRender.fAlpha * edgeStrength);
                fntUse = fntB;
                sText = "Jordan Vale (Northwind Music)";
                v2Measure = fntUse.MeasureString(sText);
                SoG.Program.game._RenderMaster_RenderTextWithOutline(fntUse, sText,
                    v2Pos + new Vector2(0f, 6f), SoG.Utility.Vector2_ToInts(new Vector2(v2Measure.X / 2f, 0f)),
                    1f, Color.White * delRender.fAlpha, Color.Black * delRender.fAlpha * edgeStrength);

                fntUse = fntA;
                sText = "Sound Design by:";
                v2Measure = fntUse.MeasureString(sText);
                v2Pos = new Vector2(320f, 180f);
                SoG.Program.game._RenderMaster_RenderTextWithOutline(fntUse, sText,
                    v2Pos, SoG.Utility.Vector2_ToInts(new Vector2(v2Measure.X / 2f, v2Measure.Y)),
                    1f, Color.White * delRender.fAlpha, Color.Black * delRender.fAlpha * edgeStrength);
                fntUse = fntB;
                sText = "Sam 'Echo' Lindqvist (EchoWorks)";
                v2Measure = fntUse.MeasureString(sText);
                SoG.Program.game._RenderMaster_RenderTextWithOutline(fntUse, sText,
                    v2Pos + new Vector2(0f, 6f), SoG.Utility.Vector2_ToInts(new Vector2(v2Measure.X / 2f, 0f)),
                    1f, Color.White * delRender.fAlpha, Color.Black * delRender.fAlpha * edgeStrength);

                fntUse = fntA;
                sText = "Additional Sounds by:";
                v2Measure = fntUse.MeasureString(sText);
                v2Pos = new Vector2(320f, 260f);
                SoG.Program.game._RenderMaster_RenderTextWithOutline(fntUse, sText,
                    v2Pos, SoG.Utility.Vector2_ToInts(new Vector2(v2Measure.X / 2f, v2Measure.Y)),
                    1f, Color.White * delRender.fAlpha, Color.Black * delRender.fAlpha * edgeStrength);
                fntUse = fntB;
                sText = "Chris Novak (Tidewave Records)";
                v2Measure = fntUse.MeasureString(sText);
                SoG.Program.game._RenderMaster_RenderTextWithOutline(fntUse, sText,
                    v2Pos + new Vector2(0f, 6f), SoG.Utility.Vector2_ToInts(new Vector2(v2Measure.X / 2f, 0f)),
                    1f, Color.White * delRender.fAlpha, Color.Black * delRender.fAlpha * edgeStrength);
            }

            if (scrollingVersion)
            {
                if (enState == State.Backers)
                {
                    // Before the roll, the thanks heading is centered on (320, 180) and fades in
                    // with delRender.fAlpha.
                    SpriteFont fntUse = SoG.FontManager.Verdana20;

                    string sText = sThanks;
                    Vector2 v2Measure = fntUse.MeasureString(sText);
                    Vector2 v2Pos = new Vector2(320f, 180f);
                    SoG.Program.game._RenderMaster_RenderTextWithOutline(fntUse, sText,
                        v2Pos, SoG.Utility.Vector2_ToInts(new Vector2(v2Measure.X / 2f, v2Measure.Y / 2f)),
                        1f, Color.White * delRender.fAlpha, Color.Black * delRender.fAlpha * edgeStrength);
                }
                else if (enState == State.BackersRoll)
                {
                    SpriteFont fntUse = SoG.FontManager.Bold10;

                    // The heading stays fully opaque for the first 40 frames of the roll, then
                    // fades over 60 frames: at iCounter 70 it is 1 - 30/60 = 0.5, and from 100 on
                    // it is 0. It uses its own alpha rather than delRender.fAlpha.
                    float fAlphaBoost = 1f;
                    int iFadeInTime = 40;
                    if (iCounter > iFadeInTime)
                    {
                        fAlphaBoost = Math.Max(0f, 1f - ((iCounter - iFadeInTime) / (float)60));
                    }

                    fntUse = SoG.FontManager.Verdana20;
                    string sText = sThanks;
                    Vector2 v2Measure = fntUse.MeasureString(sText);
                    Vector2 v2Pos = new Vector2(320f, 180f);
                    SoG.Program.game._RenderMaster_RenderTextWithOutline(fntUse, sText,
                        v2Pos, SoG.Utility.Vector2_ToInts(new Vector2(v2Measure.X / 2f, v2Measure.Y / 2f)),
                        1f, Color.White * fAlphaBoost, Color.Black * fAlphaBoost * edgeStrength);

                    fntUse = SoG.FontManager.Bold10;
                    // Y of the first undropped entry. Each later entry is placed below the one
                    // before it by that entry's advance.
                    float fYCounter = fStartRenderY + fSubOffset;
                    for (int i = iCountOffset; i < lxCreditEntries.Count; i++)
                    {
                        // Rows whose y has reached 380 are not drawn. Since y only grows along the
                        // list, no later entry is drawn either.
                        if (fYCounter >= 380f) break;

                        Vector2 v2RenderPos = new Vector2(320f, (int)fYCounter);

                        if (lxCreditEntries[i].enType == SoG.StateMaster.CreditsEntry.Type.Text)
                        {
                            v2Measure = fntUse.MeasureString(lxCreditEntries[i].sText);
                            SoG.Program.game._RenderMaster_RenderTextWithOutline(fntUse, lxCreditEntries[i].sText,
                                v2RenderPos, SoG.Utility.Vector2_ToInts(new Vector2(v2Measure.X / 2f, 0f)),
                                1f, Color.White, Color.Black);

                            // A text entry advances by its measured height rounded to whole pixels
                            // plus iBetween. A height of 13.5 rounds away from zero to 14, giving
                            // 20.
                            float fAdvance = (int)Math.Round(v2Measure.Y, MidpointRounding.AwayFromZero) + iBetween;
                            // With fStartRenderY at 360 and fSubOffset at 0, the first entry drops
                            // once fStartRenderY reaches -50, after 410 / 0.5 = 820 frames at base
                            // speed. The loop still adds the advance to fYCounter, so later
                            // entries in the same frame keep their place and several can drop at
                            // once.
                            if (fYCounter <= iNextCountAtY)
                            {
                                iCountOffset++;
                                fSubOffset += fAdvance;
                            }
                            fYCounter += fAdvance;
                        }
                        else
                        {
                            // Non-text entries draw the texture from GetTexture, top-centered on
                            // the row, and advance by its height plus iBetween.
                            Texture2D txGet = lxCreditEntries[i].GetTexture();
                            spriteBatch.Draw(txGet, v2RenderPos, null, Color.White, 0f, SoG.Utility.Vector2_ToInts(new Vector2(txGet.Width / 2f, 0f)), 1f, SpriteEffects.None, 0f);

                            float fAdvance = txGet.Height + iBetween;
                            if (fYCounter <= iNextCountAtY)
                            {
                                iCountOffset++;
                                fSubOffset += fAdvance;
                            }
                            fYCounter += fAdvance;
                        }
                    }

                    // Every entry has scrolled off the top, so the roll ends here and PostCredit
                    // starts counting from 0.
                    if (iCountOffset >= lxCreditEntries.Count)
                    {
                        enState = State.PostCredit;
                        iCounter = 0;
                    }
                }
            }
            else
            {
                Vector2 v2BasePos = new Vector2(320f, 90f);

                if (enState == State.Backers)
                {
                    SpriteFont fntUse = SoG.FontManager.Verdana20;

                    string sText = sThanks;
                    Vector2 v2Measure = fntUse.MeasureString(sText);
                    Vector2 v2Pos = v2BasePos;
                    SoG.Program.game._RenderMaster_RenderTextWithOutline(fntUse, sText,
                        v2Pos, SoG.Utility.Vector2_ToInts(new Vector2(v2Measure.X / 2f, v2Measure.Y / 2f)),
                        1f, Color.White * delRender.fAlpha, Color.Black * delRender.fAlpha * edgeStrength);
                }
                else if (enState == State.BackersRoll)
                {
                    SpriteFont fntUse = SoG.FontManager.Bold10;

                    int iShow = 9;
                    int iBetween = 3;

                    float fAlphaBoost = 1f;
                    if (iCountOffset >= lxCreditEntries.Count)
                        fAlphaBoost = 1f - (iCounter / (float)60);

                    fntUse = SoG.FontManager.Verdana20;
                    string sText = sThanks;
                    Vector2 v2Measure = fntUse.MeasureString(sText);
                    Vector2 v2Pos = v2BasePos;
                    SoG.Program.game._RenderMaster_RenderTextWithOutline(fntUse, sText,
                        v2Pos, SoG.Utility.Vector2_ToInts(new Vector2(v2Measure.X / 2f, v2Measure.Y / 2f)),
                        1f, Color.White * fAlphaBoost, Color.Black * fAlphaBoost * edgeStrength);

                    float fAlphaTimeBoost = (1f);
                    int iForceHoldLength = 180;
                    if (iCounter < 25)
                        fAlphaTimeBoost = ((iCounter / (float)25));
                    else if (iCounter > iForceHoldLength - 25)
                        fAlphaTimeBoost = (1 - ((iCounter - (iForceHoldLength - 25)) / (float)25));

                    fntUse = SoG.FontManager.Bold10;
                    float fYCounter = 110f;
                    for (int i = iCountOffset; i < lxCreditEntries.Count && i < iCountOffset + iShow; i++)
                    {
                        if (fYCounter >= 380f) break;

                        Vector2 v2RenderPos = new Vector2(320f, (int)fYCounter);

                        if (lxCreditEntries[i].enType == SoG.StateMaster.CreditsEntry.Type.Text)
                        {
                            v2Measure = fntUse.MeasureString(lxCreditEntries[i].sText);
                            SoG.Program.game._RenderMaster_RenderTextWithOutline(fntUse, lxCreditEntries[i].sText,
                                v2RenderPos, SoG.Utility.Vector2_ToInts(new Vector2(v2Measure.X / 2f, 0f)),
                                1f, Color.White * fAlphaTimeBoost, Color.Black * fAlphaTimeBoost * edgeStrength);

                            float fAdvance = (int)Math.Round(v2Measure.Y, MidpointRounding.AwayFromZero) + iBetween;
                            if (fYCounter <= iNextCountAtY)
                            {
                                iCountOffset++;
                                fSubOffset += fAdvance;
                            }
                            fYCounter += fAdvance;
                        }
                        else
                        {
                            Texture2D txGet = lxCreditEntries[i].GetTexture();
                            spriteBatch.Draw(txGet, v2RenderPos, null, Color.White * fAlphaTimeBoost, 0f, SoG.Utility.Vector2_ToInts(new Vector2(txGet.Width / 2f, 0f)), 1f, SpriteEffects.None, 0f);

                            float fAdvance = txGet.Height + iBetween;
                            if (fYCounter <= iNextCountAtY)
                            {
                                iCountOffset++;
                                fSubOffset += fAdvance;
                            }
                            fYCounter += fAdvance;
                        }
                    }

                    if (iCountOffset < lxCreditEntries.Count)
                    {
                        if (iCounter >= iForceHoldLength)
                        {
                            iCountOffset += iShow;
                            iCounter = 0;
                        }
                    }
                    else if (fAlphaBoost <= 0f)
                    {
                        enState = State.PostCredit;
                        iCounter = 0;
                    }
                }
            }
        }

        public override void OnAdd()
        {
            // Each cameo is parked at (-100, 0) with a new Camera on its render component. The
            // cameo states later move it with SetBoth and fade it in and out with watchers.
            xVilya = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.PortTown_YoungVilya, new Vector2(-100f, 0f));
            xVilya.xRenderComponent.SwitchAnimation(0);
            xVilya.xRenderComponent.xCamera = new SoG.Camera();
            xTeddy = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.PortTown_YoungTeddy, new Vector2(-100f, 0f));
            xTeddy.xRenderComponent.SwitchAnimation(30); xTeddy.xRenderComponent.xCamera = new SoG.Camera();
            xFred = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.PortTown_YoungFreddy, new Vector2(-100f, 0f));
            xFred.xRenderComponent.SwitchAnimation(30); xFred.xRenderComponent.xCamera = new SoG.Camera();
            xQuamerel = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.Desert_Quamerel, new Vector2(-100f, 0f));
            xQuamerel.xRenderComponent.SwitchAnimation(112); xQuamerel.xRenderComponent.xCamera = new SoG.Camera();
            // The behaviour is cast to ChickenAI to turn off clucking and keep the entity in place
            // while it is shown.
            xMariusz = SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Chicken_Mariusz, new Vector2(-100f, 0f), 1, 0f, false, SoG.Enemy.SpawnEffectType.None);
            (xMariusz.xBehaviour as Behaviours.ChickenAI).bPlayClucks = false;
            (xMariusz.xBehaviour as Behaviours.ChickenAI).bStayPut = true;
            xMariusz.xRenderComponent.xCamera = new SoG.Camera();
            xRiley = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.PortTown_Riley, new Vector2(-100f, 0f));
            xRiley.xRenderComponent.xCamera = new SoG.Camera();

            txTheEnd = SoG.CAS.RegionContent.Load<Texture2D>("GUI/Credits/TheEnd");
            txQuestionMark = SoG.CAS.RegionContent.Load<Texture2D>("GUI/Credits/QuestionMark");
            txTheBeginning = SoG.CAS.RegionContent.Load<Texture2D>("GUI/Credits/TheBeginning");

            // These replace the field initializers 2 and 6, so the roll rises 0.5 pixels a frame
            // normally and 3 while sped up.
            fBaseSpeed = 0.5f;
            fQuickSpeed = 3f;

            // The codex is loaded before LoadCredits, which builds the list from it.
            SoG.StateMaster.CreditCodex.LoadAll(SoG.CAS.RegionContent);

            delRender = new SoG.DelegateRenderComponent(Render);

            // Clients skip this step and take the server's seed through instruction 0 instead.
            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                iRandSeed = SoG.CAS.RandomInVisual.Next(1 << 24);
                LoadCredits();
            }
        }

        private void LoadCredits() {
            // RandomizeWithinTiers is handed a Random built from iRandSeed, and its result
            // replaces the whole list. The server and its clients both call this with the same
            // seed.
            lxCreditEntries = SoG.StateMaster.CreditCodex.RandomizeWithinTiers(new Random(iRandSeed));
        }

        public void Start() {
            // Registers the render delegate created in OnAdd. The title state then counts from 0.
            SoG.Program.game.xRenderMaster.RegisterAboveAllRenderComponent(delRender);
            enState = State.TheEnd;
            iCounter = 0;
        }

        public override void Update()
        {
            // Counted before the Inactive check, so the seed broadcast fires 60 frames after the
            // bagman starts updating, whether or not Start has run.
            iExistTimer++;
            if (iExistTimer == 60)
            {
                // Only a server sends the seed, as a one-element float array; the value is exact
                // because it is below 2^24.
                if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                    SendNetworkInstruction(true, 0, new float[1] { iRandSeed });
            }

            if (enState == State.Inactive) return;

            // Incremented before the state logic, so after a reset to 0 the first check in a state
            // sees 1.
            iCounter++;

            bool scrollingVersion = true;

            BothVersionsUpdate();
            if (scrollingVersion)
                ScrollingVersionUpdate();
            else
                NonScollingVersionUpdate();
        }

        private void BothVersionsUpdate() {

            // 4 in roguelike mode and 3 otherwise. Only the value 3 gets the longer title hold and
            // the ending song below.
            int iTheEnd = SoG.CAS.GameMode == SoG.StateMaster.GameModes.RogueLike ? 4 : 3;

            if (enState == State.TheEnd)
            {
                // The title state lasts 120 + 180 = 300 frames, or 360 outside roguelike mode.
                int iLength = 120;
                int iEnd = iLength + 180;

                if (iTheEnd == 3)
                    iEnd += 60;

                // Fades the title in over 120 frames, for example to 0.5 at frame 60.
                fTheEndAlpha = iCounter / (float)iLength;

                // Outside roguelike mode the ending song starts at frame 360 - 234 = 126.
                // Auto-loop is disabled and the music-box theme is queued before PlaySong starts
                // the ending song without looping.
                if (iTheEnd == 3 && iCounter == iEnd - 234)
                {
                    SoG.CAS.SoundSystem.DisableAutoLoopForNext();
                    SoG.CAS.SoundSystem.PlayThisSongAfterNext("MainTheme_MusicBox");
                    SoG.CAS.SoundSystem.PlaySong("NormalEndingP3", false);
                }
                if (iCounter == iEnd)
                {
                    if (iTheEnd == 2)
                        SoG.CAS.SoundSystem.PlaySong("NormalEndingP3", false);

                    enState = State.TheEndQuestionMark;
                    iCounter = 0;
                }
            }
            else if (enState == State.TheEndQuestionMark)
            {
                // The question mark fades in over 60 frames and holds until frame 180.
                int iLength = 60;
                int iEnd = iLength + 120;

                fQuestionAlpha = iCounter / (float)iLength;

                if (iCounter == iEnd)
                {
                    enState = State.TheEndFade;
                    iCounter = 0;

                    if (iTheEnd == 1)
                        SoG.CAS.SoundSystem.PlaySong("NormalEndingP3", false);
                }
            }
            else if (enState == State.TheEndFade)
            {
                int iLength = 60;
                int iEnd = iLength + 60;

                // Both title alphas fall from 1 to 0 over 60 frames, for example to 0.25 at frame
                // 45, and the state ends at frame 120.
                fQuestionAlpha = fTheEndAlpha = 1f - (iCounter / (float)iLength);

                if (iCounter == iEnd)
                {
                    enState = State.IxnoVia;
                    iCounter = 0;
                    // The next state's text starts invisible and fades in from its own counter.
                    delRender.fAlpha = 0f;

                    if (iTheEnd == 1)
                        iCounter = -100;
                }
            }
            else if (enState == State.IxnoVia)
            {
                if (iCounter < 0) delRender.fAlpha = 0f;

                // Timeline for this state: the text fades in over frames 0 to 60, holds until 240,
                // fades over the next 90 frames, and the state ends at 240 + 90 + 30 = 360.
                int iLength = 60;
                int iPauseEnd = iLength + 180;
                int iChilloutForRandom = 90;

                // Full alpha by default, overridden inside the fade-in and fade-out windows; at
                // frame 285 it is 1 - 45/90 = 0.5.
                delRender.fAlpha = 1f;
                if (iCounter < iLength)
                {
                    delRender.fAlpha = iCounter / (float)iLength;
                } else if (iCounter > iPauseEnd)
                {
                    delRender.fAlpha = 1f - (iCounter - iPauseEnd) / (float)iChilloutForRandom;
                }

                // Frame 1 is the first frame this state sees after the reset, so the three cameos
                // are placed and given fade-in watchers exactly once. Instruction 2 repeats this
                // setup itself.
                if (iCounter == 1)
                {
                    xTeddy.xTransform.SetBoth(new Vector2(229, 202));
                    xFred.xTransform.SetBoth(new Vector2(416, 202));
                    xVilya.xTransform.SetBoth(new Vector2(214, 216));
                    SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xTeddy.xRenderComponent, 60, 1f, 0f), true);
                    SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xFred.xRenderComponent, 60, 1f, 0f, 8), true);
                    SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xVilya.xRenderComponent, 60, 1f, 0f, 16), true);
                }
                // The cameo fade-outs last iChilloutForRandom frames, the same as the text
                // fade-out.
                if (iCounter == iPauseEnd)
                {
                    SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xTeddy.xRenderComponent, iChilloutForRandom, 1f, 0f), true);
                    SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xFred.xRenderComponent, iChilloutForRandom, 8), true);
                    SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xVilya.xRenderComponent, iChilloutForRandom, 16), true);
                }
                // Switches to OtherStuff. Its three entities are placed and their fade-ins started
                // here, because that state has no frame-1 setup of its own.
                if (iCounter == iPauseEnd + iChilloutForRandom + 30)
                {
                    enState = State.OtherStuff;
                    iCounter = 0;
                    xRiley.xTransform.SetBoth(new Vector2(197, 120));
                    xQuamerel.xTransform.SetBoth(new Vector2(194, 206));
                    xMariusz.xTransform.SetBoth(new Vector2(164f, 280f));
                    SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xRiley.xRenderComponent, 60, 1f, 0f), true);
                    SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xQuamerel.xRenderComponent, 60, 1f, 0f, 8), true);
                    SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xMariusz.xRenderComponent, 60, 1f, 0f, 16), true);
                }
            }
            else if (enState == State.OtherStuff)
            {
                // The text fades in over 60 frames, holds until 300, fades over 60, and the state
                // ends at 300 + 60 + 30 = 390.
                int iLength = 60;
                int iPauseEnd = iLength + 240;
                int iChilloutForRandom = 60;

                delRender.fAlpha = 1f;

                if (iCounter < iLength)
                {
                    delRender.fAlpha = iCounter / (float)iLength;
                }
                else if (iCounter > iPauseEnd)
                {
                    delRender.fAlpha = 1f - (iCounter - iPauseEnd) / (float)iChilloutForRandom;
                }

                // Cameo fade-outs start together with the text fade-out.
                if (iCounter == iPauseEnd)
                {
                    SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xRiley.xRenderComponent, iChilloutForRandom, 1f, 0f), true);
                    SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xQuamerel.xRenderComponent, iChilloutForRandom, 8), true);
                    SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xMariusz.xRenderComponent, iChilloutForRandom, 16), true);
                }
                if (iCounter == iPauseEnd + iChilloutForRandom + 30)
                {
                    // Backers then fades in the thanks heading from frame 0.
                    enState = State.Backers;
                    iCounter = 0;
                }
            }
            else if (enState == State.PostCredit)
            {
                // Twenty frames after the roll ends, each of these bagmen that exists is sent an
                // instruction, and any lookup that returns null is skipped. This runs only once,
                // because iCounter equals 20 on a single frame.
                if (iCounter == 20)
                {
                    Bagmen.EndGame_DadFuneralBagman xDad = SoG.Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_DadFuneralBagman>();
                    if (xDad != null)
                        xDad.OnInstruction(4);
                    Bagmen.EndGame_ZhamlaDefeatCelebration xZhamla = SoG.Program.game._EntityMaster_GetBagmanOfType<EndGame_ZhamlaDefeatCelebration>();
                    if (xZhamla != null)
                        xZhamla.OnInstruction(6);

                    Bagmen.RogueLikeElmevoBazaarBagman xBazaar = SoG.Program.game._EntityMaster_GetBagmanOfType<RogueLikeElmevoBazaarBagman>();
                    if (xBazaar != null)
                        xBazaar.OnInstruction(22);
                }
            }
        }

        private void ScrollingVersionUpdate() {

            // The thanks heading fades in over 60 frames and stays 60 more before the roll starts
            // at frame 120.
            if (enState == State.Backers)
            {
                int iLength = 60;

                delRender.fAlpha = 1f;

                if (iCounter < iLength)
                {
                    delRender.fAlpha = iCounter / (float)iLength;
                }


                if (iCounter == iLength + 60)
                {
                    enState = State.BackersRoll;
                    iCounter = 0;
                }
            }
            else if (enState == State.BackersRoll)
            {
                // Holding the menu Action or Shield input speeds up the roll: rising 410 pixels
                // takes 820 frames at 0.5 but about 137 at 3.
                bool bQuick = SoG.Program.game.xInput_Menu.Action.bDown || SoG.Program.game.xInput_Menu.Shield.bDown;

                // Only the start position moves. Render works out every entry's y from it on each
                // frame.
                fStartRenderY -= (bQuick ? fQuickSpeed : fBaseSpeed);
            }
        }

        private void NonScollingVersionUpdate() {

            if (enState == State.Backers)
            {
                int iLength = 60;

                delRender.fAlpha = 1f;

                if (iCounter < iLength)
                {
                    delRender.fAlpha = iCounter / (float)iLength;
                }


                if (iCounter == iLength + 60)
                {
                    enState = State.BackersRoll;
                    iCounter = 0;
                }
            }
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Instruction 0 carries the shared seed, instruction 1 starts from the title, and
            // instruction 2 skips straight to the IxnoVia block.
            if (byInstructionID == 0)
            {
                // The seed arrives as a float and is cast back. Values below 2^24 convert exactly,
                // so the shuffle uses the sender's seed.
                iRandSeed = (int)afParams[0];
                LoadCredits();
            }
            else if (byInstructionID == 1)
            {
                Start();
            }
            else if (byInstructionID == 2)
            {
                // Start registers the render component and resets state. After that this
                // instruction jumps to IxnoVia and performs the cameo setup that would normally run
                // on frame 1, so the counter starts past that frame.
                Start();

                enState = State.IxnoVia;
                iCounter = 1;
                delRender.fAlpha = 0f;

                xTeddy.xTransform.SetBoth(new Vector2(229, 202));
                xFred.xTransform.SetBoth(new Vector2(416, 202));
                xVilya.xTransform.SetBoth(new Vector2(214, 216));
                SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xTeddy.xRenderComponent, 60, 1f, 0f), true);
                SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xFred.xRenderComponent, 60, 1f, 0f, 8), true);
                SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xVilya.xRenderComponent, 60, 1f, 0f, 16), true);
            }
        }
    }
}

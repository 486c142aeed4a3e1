/*
 * Shows a four-way target picker around the local player for a support spell and records which
 * directions get chosen. Each direction shows a player's portrait and, for barrier or buff spells,
 * that player's barrier time, cooldown or remaining buff time. OnAdd registers Render as a GUI
 * render callback and plays the appear cue, and OnRemove unregisters it. Update drives a shared
 * fade counter that Render reads through rc.fAlpha, and it advances the per-direction counters
 * that Choose starts, which Render turns into a slide-out and fade for that direction. Close or a
 * completing Choose makes the fade counter negative, and the watcher flags itself for destruction
 * once alpha reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using SoG;


namespace Watchers
{
    /// <summary>
    /// Setting the inherited bToBeDestroyed at the end of the fade-out is the only way this class
    /// ends itself.
    /// </summary>
    public class PlayerSpellTargetMenuWatcher : Watcher
    {
        /// <summary>
        /// Created in OnAdd, so it is null until then. Update and Render read and write its fAlpha,
        /// and OnRemove unregisters it, so none of them may run before OnAdd.
        /// </summary>
        public DelegateRenderComponent rc;

        /// <summary>
        /// Fade state shared by Update, Close and Choose. It runs 1 to 10 while fading in, stays at
        /// 10 while fully shown, and counts down from -1 to -10 while closing. Starting at 1 rather
        /// than 0 means the first Update already gives alpha 0.2.
        /// </summary>
        public int iAppearCounter = 1;

        /// <summary>
        /// True from the moment Close or a completing Choose sets the counter to -1, and true for
        /// the rest of the watcher's life because the counter only keeps falling.
        /// </summary>
        public bool Closing { get { return iAppearCounter < 0; } }

        /// <summary>
        /// Both bubble sheets are loaded through the global content manager each time an instance
        /// is constructed. Render cuts 48x54 frames out of them.
        /// </summary>
        public Texture2D txIdleBubble = CAS.GlobalContent.Load<Texture2D>("Sprites/Spells/Barrier/Idle");
        public Texture2D txBrokenBubble = CAS.GlobalContent.Load<Texture2D>("Sprites/Spells/Barrier/Disappear");
        /// <summary>
        /// Picks what Render shows with each portrait: barrier time or cooldown for the barrier
        /// spell, remaining buff time for the three buff spells, and nothing beyond arrow and
        /// portrait for any other value.
        /// </summary>
        public SpellCodex.SpellTypes enSpellType;

        /// <summary>
        /// Index of the most recent pick, or -1 when nothing has been picked.
        /// </summary>
        public int iChosenThing = -1;
        /// <summary>
        /// One counter per direction, indexed 0 to 3. A value of 0 means not chosen, Choose sets 1,
        /// and Update then adds 1 every frame with no upper cap. Render divides it by 20 to slide
        /// and fade that direction.
        /// </summary>
        private int[] aiChoiseCounters = new int[4];
        /// <summary>
        /// Directions in the order they were chosen. A direction appears at most once, because
        /// Choose rejects repeats through aiChoiseCounters.
        /// </summary>
        public List<int> liChosen = new List<int>();
        /// <summary>
        /// When set, the first successful Choose closes the menu. Otherwise the menu closes once as
        /// many directions are chosen as CAS.NumberOfPlayers.
        /// </summary>
        public bool bCloseOnChoise;

        /// <summary>
        /// Buff instances shown per direction: N is the local player at the top, S is player number
        /// 1 at the bottom, E is player number 2 on the right, and W is player number 3 on the
        /// left. They are filled only during the first Render and set back to null once their
        /// remaining time reaches zero.
        /// </summary>
        public ISpellInstance xSlotNComparer, xSlotEComparer, xSlotSComparer, xSlotWComparer;
        /// <summary>
        /// Becomes true at the end of the first Render, after which the comparer fields are never
        /// looked up again.
        /// </summary>
        private bool bFirstRenderDone;

        /// <summary>
        /// Must run before Update or Render, since both go through rc.
        /// </summary>
        public override void OnAdd()
        {
            rc = new DelegateRenderComponent(Render);
            // Hands Render to the GUI render pass. OnRemove undoes this through rc.Unregister.
            Program.game.xRenderMaster.RegisterGUIRenderComponent(rc);

            Program.game.xSoundSystem.PlayInterfaceCue("BuffMenuAppear");
        }
        /// <summary>
        /// Starts the fade-out. Calling it again while already closing does nothing, so this path
        /// plays the disappear cue at most once. Alpha is not changed here; the next Update moves
        /// the counter to -2 and alpha to 0.8.
        /// </summary>
        public void Close()
        {
            if (Closing) return;
            iAppearCounter = -1;

            Program.game.xSoundSystem.PlayInterfaceCue("BuffMenuDisappear");
        }
        /// <summary>
        /// Records a pick for direction iSelection, which must be 0 to 3 or the array access
        /// throws. Returns true only when this pick closes the menu. Example with bCloseOnChoise
        /// false and two players: Choose(0) returns false, a second Choose(0) returns false without
        /// adding anything, and Choose(2) then returns true.
        /// </summary>
        public bool Choose(int iSelection, bool bSuccess = true)
        {
            // A counter already running marks the direction as taken, which keeps liChosen free of
            // duplicates.
            if (aiChoiseCounters[iSelection] > 0) return false;

            liChosen.Add(iSelection);

            // Both this and the counter are set together, so whenever iChosenThing names a
            // direction, that direction's counter is already running.
            iChosenThing = iSelection;
            // Starts the per-direction fade that Update advances and Render draws.
            aiChoiseCounters[iSelection] = 1;

            // Closing here sets the counter directly, with neither the Closing check nor the
            // disappear cue that Close has.
            if (bCloseOnChoise || liChosen.Count == CAS.NumberOfPlayers)
            {
                iAppearCounter = -1;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs once per frame. While closing, alpha is 1 minus the counter's magnitude over 10, so
        /// -5 gives 0.5 and -10 gives 0. While opening, alpha is the counter over 10 until it
        /// reaches 10.
        /// </summary>
        public override void Update()
        {
            if (iAppearCounter < 0)
            {
                // The decrement comes before the alpha, so the first closing frame already shows
                // 0.8 rather than 0.9.
                iAppearCounter--;
                rc.fAlpha = 1 - -iAppearCounter / 10f;
                // At -10 alpha has reached 0, and the watcher flags itself for destruction.
                if (iAppearCounter <= -10)
                    bToBeDestroyed = true;
            }
            else if (iAppearCounter < 10)
            {
                // Once the counter reaches 10, neither branch runs, so alpha stays at 1 until
                // closing starts.
                iAppearCounter++;
                rc.fAlpha = iAppearCounter / 10f;
            }
            // Every started direction keeps counting, both after Render has fully faded it out at
            // 20 and while the whole menu is closing.
            for (int i = 0; i < aiChoiseCounters.Length; i++)
                if (aiChoiseCounters[i] > 0) aiChoiseCounters[i]++;
        }

        public override void OnRemove()
        {
            // Undoes the GUI registration made in OnAdd.
            rc.Unregister();
        }

        /// <summary>
        /// Draws the directions in a fixed order. The top one is for the local player; bottom,
        /// right and left follow for player numbers 1, 2 and 3 when those exist. Each direction
        /// draws an arrow and the player's portrait, then the spell status only while that
        /// direction is unchosen. Placement comes from the sprite origin: Draw subtracts the
        /// origin, so a positive Y in eiOffset moves a sprite up and a positive X moves it left.
        /// </summary>
        public void Render(SpriteBatch spriteBatch)
        {
            PlayerView xPlayer = CAS.LocalPlayer;
            // Screen position of the local player: world position minus the camera's top-left,
            // raised 6 pixels. Every direction, including those of other players, is laid out
            // around this one point.
            Vector2 v2ScreenPos = xPlayer.xEntity.xTransform.v2Pos -
                Program.game.xCamera.v2TopLeft +
                new Vector2(0, -6);

            // The menu-wide alpha set by Update, from 0 to 1. It scales every colour drawn below.
            float fAlpha = rc.fAlpha;

            float fScale = 1f;
            #region Render circle things
            
            // Full distance of each direction from the centre point.
            float iBaseOffset = 50f;
            // Scales with alpha, so directions slide out from the player while fading in and back
            // while fading out. For example, alpha 0.5 gives 25.
            float fOffset = iBaseOffset * fAlpha;

            float fActualOffset = fOffset;

            // Reused for every timer text below.
            string result = "";
            SpriteFont Font = FontManager.Bold8Spacing1;

            // Frames a chosen direction takes to fade: its counter divided by 20 is the fade
            // amount, so counter 20 is fully faded.
            float fHalfFade = 20;

            xPlayer = CAS.LocalPlayer;

            // Per-direction opacity multiplier. It stays exactly 1 until that direction is chosen,
            // and status is drawn only while it is 1.
            float fRealEnemyHealthAA = 1f;
            fActualOffset = iChosenThing == 0 ? iBaseOffset + (iBaseOffset - fOffset) / 2 : fOffset;
            // A chosen direction takes its distance from its own counter. Counter 10 gives fade
            // 0.5, opacity 0.5 and distance 50 + 25 = 75; counter 20 gives opacity 0 at distance
            // 100.
            if (aiChoiseCounters[0] > 0)
            {
                float fMod = aiChoiseCounters[0] / fHalfFade;
                fRealEnemyHealthAA = 1 - fMod;
                fActualOffset = iBaseOffset + iBaseOffset * fMod;
            }

            // Only the top direction is pulled 10 percent closer; the other three use the full
            // distance.
            fActualOffset *= 0.9f;

            // Positive Y in the origin places this direction above the player.
            Vector2 eiOffset = new Vector2(0, fActualOffset);

            // A direction is greyed while its player's barrier cooldown runs. This colour also
            // tints the portrait, the idle bubble and the buff frame and icon for that direction.
            Color cCol = xPlayer.xEntity.iBarrierCastCooldown > 0 ? Color.Gray : Color.White;
            cCol *= fRealEnemyHealthAA;
            spriteBatch.Draw(HudRenderComponent.txBuffGUIArrow_Up, v2ScreenPos, null, cCol * fAlpha, 0, new Vector2(13, 24) + eiOffset, fScale, SpriteEffects.None, 0f); 
            // Draws the entity's final frame from its render component as the portrait, with the
            // origin from Utility.PointToVector2 plus the direction offset.
            spriteBatch.Draw(xPlayer.xEntity.xRenderComponent.rt2dCurrentFrameFinal, v2ScreenPos, null, cCol * fAlpha, 0f, Utility.PointToVector2(xPlayer.xEntity.xRenderComponent.rt2dCurrentFrameFinal) + eiOffset, fScale, SpriteEffects.None, 0f);

            // Status disappears from the first frame after a pick, since even counter 1 gives 0.95
            // here.
            if (fRealEnemyHealthAA == 1f)
            {
                if (enSpellType == SpellCodex.SpellTypes._Magic_Support_Barrier)
                {
                    // Positive barrier HP takes precedence; the cooldown view is reached only when
                    // barrier HP is zero or less.
                    if (xPlayer.xEntity.xBaseStats.iBarrierHP > 0)
                    {
                        // The barrier instance is looked up fresh each frame, unlike the buff
                        // instances below. If none is active despite barrier HP, nothing is drawn
                        // for it.
                        _Spells_BarrierInstance inst = _Spells_BarrierInstance.GetActiveInstanceOfPlayer(xPlayer);
                        if (inst != null)
                        {
                            // Ten 48-pixel frames in a row, advancing every 4 in-game updates.
                            // Update 43 gives 43 / 4 = 10, and 10 % 10 = 0, the first frame.
                            int iFrame = (int)(Program.game.xStateMaster.iInGameFrameUpdates / 4) % 10;
                            spriteBatch.Draw(txIdleBubble, v2ScreenPos, new Rectangle(iFrame * 48, 0, 48, 54), cCol * fAlpha, 0f, eiOffset + new Vector2(24, 42), fScale, SpriteEffects.None, 0f);

                            // Remaining barrier time is the duration in seconds times 60, minus
                            // the frames existed, truncated to whole frames, turned back to
                            // seconds and rounded to one decimal. A 10-second duration with
                            // iExistTimer 150 gives 450 frames, shown as 7.5.
                            double dTime = Math.Round((int)(SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BarrierDurationInSeconds) * 60 - inst.iExistTimer) / 60f, 1);
                            // InvariantCulture keeps the decimal point a dot whatever the system
                            // locale.
                            result = dTime.ToString(CultureInfo.InvariantCulture) + "";
                            // Whole values print without a decimal, so one- or two-character
                            // results get ".0": 7 becomes 7.0 and 10 becomes 10.0, while 7.5
                            // already has length 3 and stays.
                            if (result.Length < 3) result += ".0";

                            // Centred by using half the measured text size as origin, 12 pixels
                            // above the anchor, and shifted by the same direction offset.
                            Program.game._RenderMaster_RenderTextWithOutline(Font, result, v2ScreenPos + new Vector2(0, -12), (Font.MeasureString(result) / 2).Vector2_ToInts() + eiOffset, fScale, Color.LightBlue * fAlpha, Color.Black * fAlpha, false);
                        }
                    }
                    else
                    if (xPlayer.xEntity.iBarrierCastCooldown > 0)
                    {
                        // Alternates between the second and third 48-pixel frames of the broken
                        // sheet every 8 updates; the first frame is not used here.
                        int iFrame = (int)(Program.game.xStateMaster.iInGameFrameUpdates / 8) % 2;
                        // Drawn in white at half strength rather than with cCol, so the grey tint
                        // does not apply to it.
                        spriteBatch.Draw(txBrokenBubble, v2ScreenPos, new Rectangle((1 + iFrame) * 48, 0, 48, 54), Color.White * fAlpha * 0.5f, 0f, eiOffset + new Vector2(24, 42), fScale, SpriteEffects.None, 0f);

                        // Cooldown frames turned into seconds: 90 frames shows 1.5.
                        double dTime = Math.Round(xPlayer.xEntity.iBarrierCastCooldown / 60f, 1);
                        result = dTime.ToString(CultureInfo.InvariantCulture) + "";
                        if (result.Length < 3) result += ".0";
                        // In RogueLike mode the number is replaced by X after formatting, so the
                        // padding above has no effect there.
                        if (CAS.GameMode == StateMaster.GameModes.RogueLike) result = "X";
                        Program.game._RenderMaster_RenderTextWithOutline(Font, result, v2ScreenPos + new Vector2(0, -12), (Font.MeasureString(result) / 2).Vector2_ToInts() + eiOffset, fScale, Color.OrangeRed * fAlpha, Color.Black * fAlpha, false);
                    }
                }
                else
                if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffATK ||
                    enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffDEF ||
                    enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffSPD)
                {
                    // Only the first Render captures the instance. Later frames reuse the stored
                    // reference and never see a buff started after the menu opened.
                    if (!bFirstRenderDone)
                    {
                        if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffATK)
                            xSlotNComparer = _Spells_BuffATKInstance.GetActiveInstanceOfPlayer(xPlayer);
                        else
                        if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffDEF)
                            xSlotNComparer = _Spells_BuffDEFInstance.GetActiveInstanceOfPlayer(xPlayer);
                        else
                        if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffSPD)
                            xSlotNComparer = _Spells_BuffSPDInstance.GetActiveInstanceOfPlayer(xPlayer);
                    }
                    // Null when the player had no active buff of this type on the first frame, or
                    // after the timer has run out.
                    if (xSlotNComparer != null)
                    {
                        // Fallbacks only; each of the three spell types in the enclosing branch
                        // overwrites both values below.
                        Texture2D txBuff = HudRenderComponent.txBuff_ATKUp;
                        int iDuration = 0;
                        if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffATK)
                        {
                            // Remaining buff time in frames is iDuration minus iExistTimer. For
                            // example, 1800 - 600 = 1200 frames shows as 20, padded to 20.0.
                            iDuration = (xSlotNComparer as _Spells_BuffATKInstance).iDuration - (xSlotNComparer as _Spells_BuffATKInstance).iExistTimer;
                            txBuff = HudRenderComponent.txBuff_ATKUp;
                        }
                        else
                        if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffSPD)
                        {
                            iDuration = (xSlotNComparer as _Spells_BuffSPDInstance).iDuration - (xSlotNComparer as _Spells_BuffSPDInstance).iExistTimer;
                            txBuff = HudRenderComponent.txBuffHaste;
                        }
                        else
                        if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffDEF)
                        {
                            iDuration = (xSlotNComparer as _Spells_BuffDEFInstance).iDuration - (xSlotNComparer as _Spells_BuffDEFInstance).iExistTimer;
                            txBuff = HudRenderComponent.txBuffProtect;
                        }

                        // Same seconds conversion and padding as the barrier timer, but from the
                        // buff's own duration.
                        double dTime = Math.Round(iDuration / 60f, 1);
                        result = dTime.ToString(CultureInfo.InvariantCulture) + "";
                        if (result.Length < 3) result += ".0";

                        // Measured once here and reused for the box, the text origin and the icon
                        // spacing.
                        Vector2 v2Measure = Font.MeasureString(result);

                        // A 35 percent black box cut from txNoTex at the measured text size, with
                        // its top-left at the centred text position and shifted by the same origin
                        // offset as the text.
                        spriteBatch.Draw
                        (
                            RenderMaster.txNoTex,
                            (v2ScreenPos + new Vector2(0, -12) - (v2Measure / 2)).Vector2_ToInts(),
                            new Rectangle(0, 0, (int)v2Measure.X, (int)v2Measure.Y),
                            Color.Black * fAlpha * 0.35f,
                            0f,
                            eiOffset,
                            fScale,
                            SpriteEffects.None, 0f
                        );
                        // White text drawn over the box, centred the same way as the box.
                        Program.game._RenderMaster_RenderTextWithOutline(Font, result, v2ScreenPos + new Vector2(0, -12), (v2Measure / 2).Vector2_ToInts() + eiOffset, fScale, Color.White * fAlpha, Color.Black * fAlpha, false);

                        // Timer frame and buff icon share one spot, left of the text by half its
                        // width plus 12 pixels, so longer text pushes them further out.
                        spriteBatch.Draw(HudRenderComponent.txBufftimerFrame, (v2ScreenPos + new Vector2(-v2Measure.X / 2f - 12, -12)).Vector2_ToInts(), null, cCol * fAlpha, 0, Utility.PointToVector2(HudRenderComponent.txBufftimerFrame) + eiOffset, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(txBuff, (v2ScreenPos + new Vector2(-v2Measure.X / 2f - 12, -12)).Vector2_ToInts(), null, cCol * fAlpha, 0, Utility.PointToVector2(HudRenderComponent.txBuffPot_Damage) + eiOffset, fScale, SpriteEffects.None, 0f);

                        // Clearing the reference stops the timer on later frames, and since the
                        // lookup never runs again it stays hidden for this menu.
                        if (iDuration <= 0)
                            xSlotNComparer = null;
                    }
                }
            }
            #endregion

            #region Render other players
            // Player number 1 takes the bottom direction, index 2. When no player view exists for
            // that number, the bottom direction is not drawn at all.
            xPlayer = Program.game._Player_GetPlayerViewByNumber(1, true);
            if (xPlayer != null)
            {
                // If this view is the local player, the session's main character is drawn instead.
                if (xPlayer == CAS.LocalPlayer)
                    xPlayer = Program.game.xGameSessionData.xMainCharacter;

                fRealEnemyHealthAA = 1f;
                fActualOffset = iChosenThing == 2 ? iBaseOffset + (iBaseOffset - fOffset) / 2 : fOffset;
                // Same counter-driven slide and fade as the top, keyed on index 2, so Choose(2)
                // picks this bottom direction.
                if (aiChoiseCounters[2] > 0)
                {
                    float fMod = aiChoiseCounters[2] / fHalfFade;
                    fRealEnemyHealthAA = 1 - fMod;
                    fActualOffset = iBaseOffset + iBaseOffset * fMod;
                }

                // Negative Y moves this direction below the player, and unlike the top it is not
                // scaled by 0.9.
                eiOffset = new Vector2(0, -fActualOffset);

                // Grey depends on this player's own barrier cooldown, not the local player's.
                cCol = xPlayer.xEntity.iBarrierCastCooldown > 0 ? Color.Gray : Color.White;
                cCol *= fRealEnemyHealthAA;
                // Down arrow with its own fixed origin of (13, 13).
                spriteBatch.Draw(HudRenderComponent.txBuffGUIArrow_Down, v2ScreenPos, null, cCol * fAlpha, 0, new Vector2(13, 13) + eiOffset, fScale, SpriteEffects.None, 0f);
                spriteBatch.Draw(xPlayer.xEntity.xRenderComponent.rt2dCurrentFrameFinal, v2ScreenPos, null, cCol * fAlpha, 0f, Utility.PointToVector2(xPlayer.xEntity.xRenderComponent.rt2dCurrentFrameFinal) + eiOffset, fScale, SpriteEffects.None, 0f);

                if (fRealEnemyHealthAA == 1f)
                {
                    if (enSpellType == SpellCodex.SpellTypes._Magic_Support_Barrier)
                    {
                        if (xPlayer.xEntity.xBaseStats.iBarrierHP > 0)
                        {
                            // Fetched again every frame for this player, so the bubble follows
                            // barriers cast while the menu is open.
                            _Spells_BarrierInstance inst = _Spells_BarrierInstance.GetActiveInstanceOfPlayer(xPlayer);
                            if (inst != null)
                            {
                                int iFrame = (int)(Program.game.xStateMaster.iInGameFrameUpdates / 4) % 10;
                                spriteBatch.Draw(txIdleBubble, v2ScreenPos, new Rectangle(iFrame * 48, 0, 48, 54), cCol * fAlpha, 0f, eiOffset + new Vector2(24, 42), fScale, SpriteEffects.None, 0f);

                                // Same frame arithmetic as the top direction, read from this
                                // player's barrier instance.
                                double dTime = Math.Round((int)(SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BarrierDurationInSeconds) * 60 - inst.iExistTimer) / 60f, 1);
                                result = dTime.ToString(CultureInfo.InvariantCulture) + "";
                                if (result.Length < 3) result += ".0";

                                Program.game._RenderMaster_RenderTextWithOutline(Font, result, v2ScreenPos + new Vector2(0, -12), (Font.MeasureString(result) / 2).Vector2_ToInts() + eiOffset, fScale, Color.LightBlue * fAlpha, Color.Black * fAlpha, false);
                            }
                        }
                        else
                        if (xPlayer.xEntity.iBarrierCastCooldown > 0)
                        {
                            // Broken bubble frames 2 and 3 again, switching every 8 updates.
                            int iFrame = (int)(Program.game.xStateMaster.iInGameFrameUpdates / 8) % 2;
                            spriteBatch.Draw(txBrokenBubble, v2ScreenPos, new Rectangle((1 + iFrame) * 48, 0, 48, 54), Color.White * fAlpha * 0.5f, 0f, eiOffset + new Vector2(24, 42), fScale, SpriteEffects.None, 0f);

                            double dTime = Math.Round(xPlayer.xEntity.iBarrierCastCooldown / 60f, 1);
                            result = dTime.ToString(CultureInfo.InvariantCulture) + "";
                            if (result.Length < 3) result += ".0";
                            if (CAS.GameMode == StateMaster.GameModes.RogueLike) result = "X";
                            // Cooldown text here is Red, whereas the local player's direction uses
                            // OrangeRed.
                            Program.game._RenderMaster_RenderTextWithOutline(Font, result, v2ScreenPos + new Vector2(0, -12), (Font.MeasureString(result) / 2).Vector2_ToInts() + eiOffset, fScale, Color.Red * fAlpha, Color.Black * fAlpha, false);
                        }
                    }
                    else
                    if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffATK ||
                        enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffDEF ||
                        enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffSPD)
                    {
                        // The first-frame lookup for player number 1 is stored in xSlotSComparer.
                        if (!bFirstRenderDone)
                        {
                            if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffATK)
                                xSlotSComparer = _Spells_BuffATKInstance.GetActiveInstanceOfPlayer(xPlayer);
                            else
                            if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffDEF)
                                xSlotSComparer = _Spells_BuffDEFInstance.GetActiveInstanceOfPlayer(xPlayer);
                            else
                            if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffSPD)
                                xSlotSComparer = _Spells_BuffSPDInstance.GetActiveInstanceOfPlayer(xPlayer);
                        }
                        if (xSlotSComparer != null)
                        {
                            Texture2D txBuff = HudRenderComponent.txBuff_ATKUp;
                            int iDuration = 0;
                            if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffATK)
                            {
                                // Remaining frames of this player's buff, from the stored
                                // instance.
                                iDuration = (xSlotSComparer as _Spells_BuffATKInstance).iDuration - (xSlotSComparer as _Spells_BuffATKInstance).iExistTimer;
                                txBuff = HudRenderComponent.txBuff_ATKUp;
                            }
                            else
                            if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffSPD)
                            {
                                iDuration = (xSlotSComparer as _Spells_BuffSPDInstance).iDuration - (xSlotSComparer as _Spells_BuffSPDInstance).iExistTimer;
                                txBuff = HudRenderComponent.txBuffHaste;
                            }
                            else
                            if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffDEF)
                            {
                                iDuration = (xSlotSComparer as _Spells_BuffDEFInstance).iDuration - (xSlotSComparer as _Spells_BuffDEFInstance).iExistTimer;
                                txBuff = HudRenderComponent.txBuffProtect;
                            }

                            double dTime = Math.Round(iDuration / 60f, 1);
                            result = dTime.ToString(CultureInfo.InvariantCulture) + "";
                            if (result.Length < 3) result += ".0";

                            // Width here decides how far left the icon sits for the bottom
                            // direction.
                            Vector2 v2Measure = Font.MeasureString(result);

                            spriteBatch.Draw
                            (
                                RenderMaster.txNoTex,
                                (v2ScreenPos + new Vector2(0, -12) - (v2Measure / 2)).Vector2_ToInts(),
                                new Rectangle(0, 0, (int)v2Measure.X, (int)v2Measure.Y),
                                Color.Black * fAlpha * 0.35f,
                                0f,
                                eiOffset,
                                fScale,
                                SpriteEffects.None, 0f
                            );
                            Program.game._RenderMaster_RenderTextWithOutline(Font, result, v2ScreenPos + new Vector2(0, -12), (v2Measure / 2).Vector2_ToInts() + eiOffset, fScale, Color.White * fAlpha, Color.Black * fAlpha, false);

                            spriteBatch.Draw(HudRenderComponent.txBufftimerFrame, (v2ScreenPos + new Vector2(-v2Measure.X / 2f - 12, -12)).Vector2_ToInts(), null, cCol * fAlpha, 0, Utility.PointToVector2(HudRenderComponent.txBufftimerFrame) + eiOffset, fScale, SpriteEffects.None, 0f);
                            spriteBatch.Draw(txBuff, (v2ScreenPos + new Vector2(-v2Measure.X / 2f - 12, -12)).Vector2_ToInts(), null, cCol * fAlpha, 0, Utility.PointToVector2(HudRenderComponent.txBuffPot_Damage) + eiOffset, fScale, SpriteEffects.None, 0f);

                            // Once this player's buff has run out, its timer is hidden for the
                            // rest of the menu.
                            if (iDuration <= 0)
                                xSlotSComparer = null;
                        }
                    }
                }
            }
            // Player number 2 takes the right direction, index 1.
            xPlayer = Program.game._Player_GetPlayerViewByNumber(2, true);
            if (xPlayer != null)
            {
                if (xPlayer == CAS.LocalPlayer)
                    xPlayer = Program.game.xGameSessionData.xMainCharacter;

                fRealEnemyHealthAA = 1f;
                fActualOffset = iChosenThing == 1 ? iBaseOffset + (iBaseOffset - fOffset) / 2 : fOffset;
                // Counter index 1 pairs with this right direction, so Choose(1) picks it.
                if (aiChoiseCounters[1] > 0)
                {
                    float fMod = aiChoiseCounters[1] / fHalfFade;
                    fRealEnemyHealthAA = 1 - fMod;
                    fActualOffset = iBaseOffset + iBaseOffset * fMod;
                }

                // Negative X in the origin moves this direction to the right of the player.
                eiOffset = new Vector2(-fActualOffset, 0);

                cCol = xPlayer.xEntity.iBarrierCastCooldown > 0 ? Color.Gray : Color.White;
                cCol *= fRealEnemyHealthAA;
                // Right arrow with origin (10, 15).
                spriteBatch.Draw(HudRenderComponent.txBuffGUIArrow_Right, v2ScreenPos, null, cCol * fAlpha, 0f, new Vector2(10, 15) + eiOffset, fScale, SpriteEffects.None, 0f);
                spriteBatch.Draw(xPlayer.xEntity.xRenderComponent.rt2dCurrentFrameFinal, v2ScreenPos, null, cCol * fAlpha, 0f, Utility.PointToVector2(xPlayer.xEntity.xRenderComponent.rt2dCurrentFrameFinal) + eiOffset, fScale, SpriteEffects.None, 0f);

                if (fRealEnemyHealthAA == 1f)
                {
                    if (enSpellType == SpellCodex.SpellTypes._Magic_Support_Barrier)
                    {
                        if (xPlayer.xEntity.xBaseStats.iBarrierHP > 0)
                        {
                            // Fresh barrier lookup for player number 2.
                            _Spells_BarrierInstance inst = _Spells_BarrierInstance.GetActiveInstanceOfPlayer(xPlayer);
                            if (inst != null)
                            {
                                int iFrame = (int)(Program.game.xStateMaster.iInGameFrameUpdates / 4) % 10;
                                spriteBatch.Draw(txIdleBubble, v2ScreenPos, new Rectangle(iFrame * 48, 0, 48, 54), cCol * fAlpha, 0f, eiOffset + new Vector2(24, 42), fScale, SpriteEffects.None, 0f);

                                // Remaining barrier seconds for this player, computed as in the
                                // top direction.
                                double dTime = Math.Round((int)(SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BarrierDurationInSeconds) * 60 - inst.iExistTimer) / 60f, 1);
                                result = dTime.ToString(CultureInfo.InvariantCulture) + "";
                                if (result.Length < 3) result += ".0";

                                Program.game._RenderMaster_RenderTextWithOutline(Font, result, v2ScreenPos + new Vector2(0, -12), (Font.MeasureString(result) / 2).Vector2_ToInts() + eiOffset, fScale, Color.LightBlue * fAlpha, Color.Black * fAlpha, false);
                            }
                        }
                        else
                        if (xPlayer.xEntity.iBarrierCastCooldown > 0)
                        {
                            // Broken bubble animation for a barrier still on cooldown.
                            int iFrame = (int)(Program.game.xStateMaster.iInGameFrameUpdates / 8) % 2;
                            spriteBatch.Draw(txBrokenBubble, v2ScreenPos, new Rectangle((1 + iFrame) * 48, 0, 48, 54), Color.White * fAlpha * 0.5f, 0f, eiOffset + new Vector2(24, 42), fScale, SpriteEffects.None, 0f);

                            double dTime = Math.Round(xPlayer.xEntity.iBarrierCastCooldown / 60f, 1);
                            result = dTime.ToString(CultureInfo.InvariantCulture) + "";
                            if (result.Length < 3) result += ".0";
                            if (CAS.GameMode == StateMaster.GameModes.RogueLike) result = "X";
                            // Red text, replaced by X in RogueLike mode.
                            Program.game._RenderMaster_RenderTextWithOutline(Font, result, v2ScreenPos + new Vector2(0, -12), (Font.MeasureString(result) / 2).Vector2_ToInts() + eiOffset, fScale, Color.Red * fAlpha, Color.Black * fAlpha, false);
                        }
                    }
                    else
                    if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffATK ||
                        enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffDEF ||
                        enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffSPD)
                    {
                        // The first-frame lookup for player number 2 is stored in xSlotEComparer.
                        if (!bFirstRenderDone)
                        {
                            if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffATK)
                                xSlotEComparer = _Spells_BuffATKInstance.GetActiveInstanceOfPlayer(xPlayer);
                            else
                            if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffDEF)
                                xSlotEComparer = _Spells_BuffDEFInstance.GetActiveInstanceOfPlayer(xPlayer);
                            else
                            if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffSPD)
                                xSlotEComparer = _Spells_BuffSPDInstance.GetActiveInstanceOfPlayer(xPlayer);
                        }
                        if (xSlotEComparer != null)
                        {
                            Texture2D txBuff = HudRenderComponent.txBuff_ATKUp;
                            int iDuration = 0;
                            if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffATK)
                            {
                                // Remaining ATK buff frames for the right direction.
                                iDuration = (xSlotEComparer as _Spells_BuffATKInstance).iDuration - (xSlotEComparer as _Spells_BuffATKInstance).iExistTimer;
                                txBuff = HudRenderComponent.txBuff_ATKUp;
                            }
                            else
                            if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffSPD)
                            {
                                iDuration = (xSlotEComparer as _Spells_BuffSPDInstance).iDuration - (xSlotEComparer as _Spells_BuffSPDInstance).iExistTimer;
                                txBuff = HudRenderComponent.txBuffHaste;
                            }
                            else
                            if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffDEF)
                            {
                                iDuration = (xSlotEComparer as _Spells_BuffDEFInstance).iDuration - (xSlotEComparer as _Spells_BuffDEFInstance).iExistTimer;
                                txBuff = HudRenderComponent.txBuffProtect;
                            }

                            double dTime = Math.Round(iDuration / 60f, 1);
                            result = dTime.ToString(CultureInfo.InvariantCulture) + "";
                            if (result.Length < 3) result += ".0";

                            // Measured size places the dark box and the icon for this direction.
                            Vector2 v2Measure = Font.MeasureString(result);

                            spriteBatch.Draw
                            (
                                RenderMaster.txNoTex,
                                (v2ScreenPos + new Vector2(0, -12) - (v2Measure / 2)).Vector2_ToInts(),
                                new Rectangle(0, 0, (int)v2Measure.X, (int)v2Measure.Y),
                                Color.Black * fAlpha * 0.35f,
                                0f,
                                eiOffset,
                                fScale,
                                SpriteEffects.None, 0f
                            );
                            Program.game._RenderMaster_RenderTextWithOutline(Font, result, v2ScreenPos + new Vector2(0, -12), (v2Measure / 2).Vector2_ToInts() + eiOffset, fScale, Color.White * fAlpha, Color.Black * fAlpha, false);

                            spriteBatch.Draw(HudRenderComponent.txBufftimerFrame, (v2ScreenPos + new Vector2(-v2Measure.X / 2f - 12, -12)).Vector2_ToInts(), null, cCol * fAlpha, 0, Utility.PointToVector2(HudRenderComponent.txBufftimerFrame) + eiOffset, fScale, SpriteEffects.None, 0f);
                            spriteBatch.Draw(txBuff, (v2ScreenPos + new Vector2(-v2Measure.X / 2f - 12, -12)).Vector2_ToInts(), null, cCol * fAlpha, 0, Utility.PointToVector2(HudRenderComponent.txBuffPot_Damage) + eiOffset, fScale, SpriteEffects.None, 0f);

                            // An expired buff clears xSlotEComparer so nothing more is drawn for
                            // it.
                            if (iDuration <= 0)
                                xSlotEComparer = null;
                        }
                    }
                }
            }
            // Player number 3 takes the left direction, index 3.
            xPlayer = Program.game._Player_GetPlayerViewByNumber(3, true);
            if (xPlayer != null)
            {
                if (xPlayer == CAS.LocalPlayer)
                    xPlayer = Program.game.xGameSessionData.xMainCharacter;

                fRealEnemyHealthAA = 1f;
                fActualOffset = iChosenThing == 3 ? iBaseOffset + (iBaseOffset - fOffset) / 2 : fOffset;
                // Counter index 3 drives this left direction's slide and fade.
                if (aiChoiseCounters[3] > 0)
                {
                    float fMod = aiChoiseCounters[3] / fHalfFade;
                    fRealEnemyHealthAA = 1 - fMod;
                    fActualOffset = iBaseOffset + iBaseOffset * fMod;
                }

                // Positive X in the origin moves this direction to the left of the player.
                eiOffset = new Vector2(fActualOffset, 0);

                cCol = xPlayer.xEntity.iBarrierCastCooldown > 0 ? Color.Gray : Color.White;
                cCol *= fRealEnemyHealthAA;
                // Left arrow with origin (21, 15).
                spriteBatch.Draw(HudRenderComponent.txBuffGUIArrow_Left, v2ScreenPos, null, cCol * fAlpha, 0f, new Vector2(21, 15) + eiOffset, fScale, SpriteEffects.None, 0f);
                spriteBatch.Draw(xPlayer.xEntity.xRenderComponent.rt2dCurrentFrameFinal, v2ScreenPos, null, cCol * fAlpha, 0f, Utility.PointToVector2(xPlayer.xEntity.xRenderComponent.rt2dCurrentFrameFinal) + eiOffset, fScale, SpriteEffects.None, 0f);

                if (fRealEnemyHealthAA == 1f)
                {
                    if (enSpellType == SpellCodex.SpellTypes._Magic_Support_Barrier)
                    {
                        if (xPlayer.xEntity.xBaseStats.iBarrierHP > 0)
                        {
                            // Fresh barrier lookup for player number 3.
                            _Spells_BarrierInstance inst = _Spells_BarrierInstance.GetActiveInstanceOfPlayer(xPlayer);
                            if (inst != null)
                            {
                                int iFrame = (int)(Program.game.xStateMaster.iInGameFrameUpdates / 4) % 10;
                                spriteBatch.Draw(txIdleBubble, v2ScreenPos, new Rectangle(iFrame * 48, 0, 48, 54), cCol * fAlpha, 0f, eiOffset + new Vector2(24, 42), fScale, SpriteEffects.None, 0f);

                                // Remaining barrier seconds, rounded to one decimal and padded
                                // below.
                                double dTime = Math.Round((int)(SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BarrierDurationInSeconds) * 60 - inst.iExistTimer) / 60f, 1);
                                result = dTime.ToString(CultureInfo.InvariantCulture) + "";
                                if (result.Length < 3) result += ".0";

                                Program.game._RenderMaster_RenderTextWithOutline(Font, result, v2ScreenPos + new Vector2(0, -12), (Font.MeasureString(result) / 2).Vector2_ToInts() + eiOffset, fScale, Color.LightBlue * fAlpha, Color.Black * fAlpha, false);
                            }
                        }
                        else
                        if (xPlayer.xEntity.iBarrierCastCooldown > 0)
                        {
                            // Frame index 1 or 2, alternating every 8 updates.
                            int iFrame = (int)(Program.game.xStateMaster.iInGameFrameUpdates / 8) % 2;
                            spriteBatch.Draw(txBrokenBubble, v2ScreenPos, new Rectangle((1+iFrame) * 48, 0, 48, 54), Color.White * fAlpha * 0.5f, 0f, eiOffset + new Vector2(24, 42), fScale, SpriteEffects.None, 0f);

                            double dTime = Math.Round(xPlayer.xEntity.iBarrierCastCooldown / 60f, 1);
                            result = dTime.ToString(CultureInfo.InvariantCulture) + "";
                            if (result.Length < 3) result += ".0";
                            if (CAS.GameMode == StateMaster.GameModes.RogueLike) result = "X";
                            // Cooldown text for the left direction, also X in RogueLike mode.
                            Program.game._RenderMaster_RenderTextWithOutline(Font, result, v2ScreenPos + new Vector2(0, -12), (Font.MeasureString(result) / 2).Vector2_ToInts() + eiOffset, fScale, Color.Red * fAlpha, Color.Black * fAlpha, false);
                        }
                    }
                    else
                    if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffATK ||
                        enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffDEF ||
                        enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffSPD)
                    {
                        // The first-frame lookup for player number 3 is stored in xSlotWComparer.
                        if (!bFirstRenderDone)
                        {
                            if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffATK)
                                xSlotWComparer = _Spells_BuffATKInstance.GetActiveInstanceOfPlayer(xPlayer);
                            else
                            if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffDEF)
                                xSlotWComparer = _Spells_BuffDEFInstance.GetActiveInstanceOfPlayer(xPlayer);
                            else
                            if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffSPD)
                                xSlotWComparer = _Spells_BuffSPDInstance.GetActiveInstanceOfPlayer(xPlayer);
                        }
                        if (xSlotWComparer != null)
                        {
                            Texture2D txBuff = HudRenderComponent.txBuff_ATKUp;
                            int iDuration = 0;
                            if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffATK)
                            {
                                // Remaining ATK buff frames for the left direction.
                                iDuration = (xSlotWComparer as _Spells_BuffATKInstance).iDuration - (xSlotWComparer as _Spells_BuffATKInstance).iExistTimer;
                                txBuff = HudRenderComponent.txBuff_ATKUp;
                            }
                            else
                            if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffSPD)
                            {
                                iDuration = (xSlotWComparer as _Spells_BuffSPDInstance).iDuration - (xSlotWComparer as _Spells_BuffSPDInstance).iExistTimer;
                                txBuff = HudRenderComponent.txBuffHaste;
                            }
                            else
                            if (enSpellType == SpellCodex.SpellTypes._Magic_Support_BuffDEF)
                            {
                                iDuration = (xSlotWComparer as _Spells_BuffDEFInstance).iDuration - (xSlotWComparer as _Spells_BuffDEFInstance).iExistTimer;
                                txBuff = HudRenderComponent.txBuffProtect;
                            }

                            double dTime = Math.Round(iDuration / 60f, 1);
                            result = dTime.ToString(CultureInfo.InvariantCulture) + "";
                            if (result.Length < 3) result += ".0";

                            // Half of this width sets both the text centring and the icon
                            // position.
                            Vector2 v2Measure = Font.MeasureString(result);

                            spriteBatch.Draw
                            (
                                RenderMaster.txNoTex,
                                (v2ScreenPos + new Vector2(0, -12) - (v2Measure / 2)).Vector2_ToInts(),
                                new Rectangle(0, 0, (int)v2Measure.X, (int)v2Measure.Y),
                                Color.Black * fAlpha * 0.35f,
                                0f,
                                eiOffset,
                                fScale,
                                SpriteEffects.None, 0f
                            );
                            Program.game._RenderMaster_RenderTextWithOutline(Font, result, v2ScreenPos + new Vector2(0, -12), (v2Measure / 2).Vector2_ToInts() + eiOffset, fScale, Color.White * fAlpha, Color.Black * fAlpha, false);

                            spriteBatch.Draw(HudRenderComponent.txBufftimerFrame, (v2ScreenPos + new Vector2(-v2Measure.X / 2f - 12, -12)).Vector2_ToInts(), null, cCol * fAlpha, 0, Utility.PointToVector2(HudRenderComponent.txBufftimerFrame) + eiOffset, fScale, SpriteEffects.None, 0f);
                            spriteBatch.Draw(txBuff, (v2ScreenPos + new Vector2(-v2Measure.X / 2f - 12, -12)).Vector2_ToInts(), null, cCol * fAlpha, 0, Utility.PointToVector2(HudRenderComponent.txBuffPot_Damage) + eiOffset, fScale, SpriteEffects.None, 0f);

                            // An expired buff clears xSlotWComparer.
                            if (iDuration <= 0)
                                xSlotWComparer = null;
                        }
                    }
                }
            }
            #endregion

            // Set only after every direction has had its one chance at the lookup. A direction
            // whose player did not exist on this first frame never gets a buff reference from this
            // method.
            bFirstRenderDone = true;
        }
    }
}

/*
 * Watcher behaviours that change render components a little on each frame: colour lerps, a combo
 * damage counter, visibility driven by distance or player position, a full-screen flash, periodic
 * animation restarts and a delayed chat bubble. Each class keeps its own frame counter, which
 * advances once per Update call. It writes alpha, scale, colour, position or animation onto a
 * render component it was given, and none of the classes share state with each other. A watcher
 * ends by setting bToBeDestroyed, and some also unregister their component. Several set
 * bCheckConflicts and override CheckConflict so that a watcher marks itself for destruction when a
 * matching watcher targets the same component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Watchers
{
    #region Building Flare
    //Lerping the color into another
    public class LerpToColor : Watcher
    {
        public RenderComponent rc;
        public Color cStart;
        public Color cEnd;
        public int iLerpTime;
        public bool bUnregisterAtEnd;

        /// <summary>
        /// iState is 0 while the colour lerps and 1 during the alpha phase; iCounter restarts at 0
        /// when the phase changes.
        /// </summary>
        int iState;
        int iCounter;
        public int iFadeOutAfter = -1;

        /// <summary>
        /// cStart is read from the component's colour at construction, so any colour set between
        /// construction and the first Update is overwritten by the lerp.
        /// </summary>
        public LerpToColor(RenderComponent rc, Color cEnd, int iLerpTime, int iFadeOutAfter=-1, bool bUnregisterAtEnd = true)
        {
            this.cStart = rc.cColor;
            this.iLerpTime = iLerpTime;
            this.rc = rc;
            this.cEnd = cEnd;
            this.iFadeOutAfter = iFadeOutAfter;
            this.bUnregisterAtEnd = bUnregisterAtEnd;
        }

        public override void Update()
        {
            iCounter++;
            if (iState == 0)
            {
                // Colour progress is iCounter/iLerpTime; with iLerpTime 10 the first Update moves
                // 10% of the way to cEnd and the tenth writes cEnd exactly.
                rc.cColor = Color.Lerp(cStart, cEnd, iCounter / (float)iLerpTime);

                if (iCounter == this.iLerpTime)
                {
                    // Only a positive iFadeOutAfter enters the alpha phase; otherwise the watcher
                    // ends here, bUnregisterAtEnd is not consulted and the component stays
                    // registered.
                    if (iFadeOutAfter > 0)
                    {
                        iCounter = 0;
                        iState = 1;
                    }
                    else
                    {
                        bToBeDestroyed = true;
                    }
                }
            }
            else
            {
                // Alpha is set to iCounter/iFadeOutAfter, climbing to 1 on the last frame; with 4
                // frames it writes 0.25, 0.5, 0.75, 1.
                rc.fAlpha = iCounter / (float)iFadeOutAfter;
                if (iCounter == iFadeOutAfter)
                {
                    bToBeDestroyed = true;
                    if (bUnregisterAtEnd)
                    {
                        rc.Unregister();
                    }
                }
            }
        }
    }
    #endregion

    #region Combo Numbers
    /// <summary>
    /// Gathers successive hits into one NoticeNumbers total near the parent. It spawns a small
    /// number for each extra hit and briefly enlarges the total, and it ends the combo after 60
    /// frames unless hits keep refreshing it.
    /// </summary>
    public class FakeCompositeDamageNumber : Watcher
    {
        public Vector2 v2DamageNumberPosOffset = Vector2.Zero;
        public Vector2 v2AnimationSpecificDamageNumberPosOffset = Vector2.Zero;
        /// <summary>
        /// Anchor for the combined number: parent position plus the parent renderer's render offset
        /// plus both adjustable offsets. It is re-read every frame, so the number follows the
        /// parent.
        /// </summary>
        public Vector2 v2DamageNumberPos { get { return this.xTransform.v2Pos + this.xRenderComponent.v2OffsetRenderPos + v2AnimationSpecificDamageNumberPosOffset + v2DamageNumberPosOffset; } }

        public Vector2 v2RegularDamageNumberOffset = new Vector2(0.0f, -12.0f);
        public NoticeNumbers xCurrentDamageNumber;
        /// <summary>
        /// iDamageNumberBumpLoop runs from 1 to 6 for the scale pop after each extra hit, and
        /// iDamageNumberMainLoop counts the combo's frames; 0 means idle for both.
        /// </summary>
        public int iDamageNumberBumpLoop;
        public int iDamageNumberMainLoop;
        public int iCurrentComboNumber;

        public int iOverrideDamageNumberWidth;

        public RenderComponent xRenderComponent;

        public FakeCompositeDamageNumber(TransformComponent xParentTransform, RenderComponent xParentRendercomponent)
        {
            this.xTransform = xParentTransform;
            this.xRenderComponent = xParentRendercomponent;
        }


        public void DamageDealt(byte byType, int iDamage)
        {
            // Types 0 and 3 share one path, and type 5 adds flash and shake; any other byType
            // value is ignored.
            if (byType == 0 || byType == 3)
            {
                if (this.xCurrentDamageNumber == null)
                {
                    iDamageNumberMainLoop = 1;
                    // The first hit creates the combined number 20 units below the anchor, and
                    // Update then slides it up toward anchor plus 8 over about ten frames.
                    this.xCurrentDamageNumber = Program.game._EffectMaster_AddEffect(new NoticeNumbers(this.v2DamageNumberPos + new Vector2(0.0f, 20.0f), iDamage, false, NoticeNumbers.NumberTileset.OldGrayNumbers, false));
                    this.xCurrentDamageNumber.bDontMove = true;
                    this.iCurrentComboNumber = 1;
                }
                else
                {
                    // Later hits still show their own mini number 12 units above the parent's
                    // position, at 0.72 alpha, while the amount is added to the running total.
                    DamageNumbers xNumber = Program.game._EffectMaster_AddEffect(new DamageNumbers(
                        this.xTransform.v2Pos + v2RegularDamageNumberOffset, iDamage, false,
                        NoticeNumbers.NumberTileset.GrayNumbersMini, true));
                    xNumber.xRenderComponent.fAlpha = 0.72f;
                    // Pulling the main counter back to at most 20 extends the combo: a hit at
                    // frame 50 leaves 40 more frames before the 60-frame end, and the slide stays
                    // finished because 20/10 is already past full.
                    if (iDamageNumberMainLoop > 20)
                    {
                        iDamageNumberMainLoop = 20;
                    }

                    this.iCurrentComboNumber++;
                    this.iDamageNumberBumpLoop = 1;
                    // SetNewNumber gets the old total plus this hit, so 12 then 7 shows 19;
                    // iCurrentComboNumber counts the hits that went into it.
                    this.xCurrentDamageNumber.SetNewNumber(this.xCurrentDamageNumber.iNumber + iDamage);
                }
            }
            else if (byType == 5)
            {
                if (this.xCurrentDamageNumber == null)
                {
                    iDamageNumberMainLoop = 1;
                    this.xCurrentDamageNumber = Program.game._EffectMaster_AddEffect(new NoticeNumbers(this.v2DamageNumberPos + new Vector2(0.0f, 20.0f), iDamage, false, NoticeNumbers.NumberTileset.OldGrayNumbers, false));
                    // Type 5 flashes and shakes the combined number on the first hit and again on
                    // every later one.
                    this.xCurrentDamageNumber.SetFlash(6);
                    this.xCurrentDamageNumber.SetShake(12);
                    this.xCurrentDamageNumber.bDontMove = true;
                    this.iCurrentComboNumber = 1;
                }
                else
                {
                    // Unlike the type 0/3 branch, this mini number keeps its default alpha.
                    DamageNumbers xNumber = Program.game._EffectMaster_AddEffect(new DamageNumbers(
                        this.xTransform.v2Pos + v2RegularDamageNumberOffset, iDamage, false,
                        NoticeNumbers.NumberTileset.GrayNumbersMini, true));
                    
                    if (iDamageNumberMainLoop > 20)
                    {
                        iDamageNumberMainLoop = 20;
                    }

                    this.iCurrentComboNumber++;
                    this.iDamageNumberBumpLoop = 1;
                    this.xCurrentDamageNumber.SetFlash(6);
                    this.xCurrentDamageNumber.SetShake(12);
                    this.xCurrentDamageNumber.SetNewNumber(this.xCurrentDamageNumber.iNumber + iDamage);
                }
            }
        }

        /// <summary>
        /// Ends the watcher and resets the combined number's scale in case a bump was under way; a
        /// combo of five or more hits also passes the number to a ComboHitEffect.
        /// </summary>
        public void ComboEnd()
        {
            this.bToBeDestroyed = true;
            if (this.xCurrentDamageNumber != null)
            {
                this.xCurrentDamageNumber.xRenderComponent.fScale = 1.0f;
                if (this.iCurrentComboNumber >= 5)
                {
                    Program.game._EffectMaster_AddEffect(new ComboHitEffect(this.xCurrentDamageNumber, iCurrentComboNumber));
                    this.iCurrentComboNumber = 0;
                }
            }
        }
        

        public override void Update()
        {
            // Once ComboEnd has run nothing more is animated, so the bump and slide stop where
            // they were.
            if (bToBeDestroyed)
            {
                return;
            }

            if (this.iDamageNumberBumpLoop > 0)
            {
                this.iDamageNumberBumpLoop++;
                if (this.xCurrentDamageNumber != null)
                {
                    // Scale pops to 1.1 on the first counted frame and drops by 0.025 per frame
                    // (1.1, 1.075, 1.05, 1.025), then returns to exactly 1.0 when the counter
                    // reaches 6.
                    this.xCurrentDamageNumber.xRenderComponent.fScale = 1.0f + 0.15f * (1.0f - (this.iDamageNumberBumpLoop / 6.0f));                        
                }
                if (this.iDamageNumberBumpLoop >= 6)
                {
                    this.iDamageNumberBumpLoop = 0;
                    if (this.xCurrentDamageNumber != null)
                    {
                        this.xCurrentDamageNumber.xRenderComponent.fScale = 1.0f;
                    }
                }
            }


            if (this.iDamageNumberMainLoop > 0)
            {
                this.iDamageNumberMainLoop++;
                // fLerpPower rises by 0.1 per frame and caps at 1, so the vertical offset falls
                // from 8 + 20*(1 - power) to a steady 8; at frame 2 it is 8 + 16 = 24.
                float fLerpPower = (iDamageNumberMainLoop / 10.0f);
                if (fLerpPower > 1.0f)
                {
                    fLerpPower = 1.0f;
                }

                this.xCurrentDamageNumber.xTransform.v2Pos = v2DamageNumberPos + new Vector2(0.0f, 8.0f) + (1.0f - fLerpPower) * new Vector2(0.0f, 20.0f);
                // iFrameCount is rewritten to 35 on every frame while the combo lives.
                this.xCurrentDamageNumber.iFrameCount = 35;

                // At frame 60 the combo closes through ComboEnd, which still reads
                // xCurrentDamageNumber, so the reference is cleared only afterwards.
                if (this.iDamageNumberMainLoop >= 60)
                {
                    this.iDamageNumberMainLoop = 0;
                    this.ComboEnd();
                    this.xCurrentDamageNumber = null;
                }
            }
        }
    }

    #endregion

    #region Proximity
    /// <summary>
    /// Sets a component's alpha, and optionally its scale, from the distance between two
    /// transforms. It fades linearly between fFullAlphaDistance and fNoAlphaDistance, in whichever
    /// order the two are given.
    /// </summary>
    public class ProximityBasedAlpha : Watcher
    {
        public int iCounter;
        public int iFadeOutEnd;
        public RenderComponent rc;
        public float fFullAlphaDistance;
        public float fNoAlphaDistance;
        public bool bScaleWithPerspective;
        public TransformComponent xTransformA;
        public TransformComponent xTransformB;
        /// <summary>
        /// A negative value turns the cut-off off; a zero or positive value forces alpha to 0
        /// beyond that distance, whatever the fade range says.
        /// </summary>
        public float fAlwaysNoAlphaIfFurtherThan = -1.0f;
        public float fAlphaMultiplier = 1.0f;
        public bool bScaleAsWell = true;

        public ProximityBasedAlpha(RenderComponent rcComponent, TransformComponent xTransformA, TransformComponent xTransformB, float fFullAlphaDistance, float fNoAlphaDistance, float fAlphaMultiplier = 1.0f, bool bScaleAsWell = true)
        {
            rc = rcComponent;
            this.bScaleAsWell = bScaleAsWell;
            this.xTransformA = xTransformA;
            this.xTransformB = xTransformB;
            this.fFullAlphaDistance = fFullAlphaDistance;
            this.fNoAlphaDistance = fNoAlphaDistance;
            this.fAlphaMultiplier = fAlphaMultiplier;
            this.bCheckConflicts = true;
        }

        /// <summary>
        /// When the watcher passed in is another ProximityBasedAlpha on the same component, this
        /// one marks itself for destruction, so two of them never compete over its alpha.
        /// </summary>
        public override void CheckConflict(Watcher xWatcherToAdd)
        {
            if (xWatcherToAdd is ProximityBasedAlpha)
            {
                if (rc == (xWatcherToAdd as ProximityBasedAlpha).rc)
                {
                    bToBeDestroyed = true;
                }
            }
        }

        public override void Update()
        {
            // The order of the two distances sets the direction: full below none means visible
            // when near, otherwise visible when far.
            bool bFullAlphaIsSmaller = fFullAlphaDistance < fNoAlphaDistance;

            float fAlpha = 1.0f;

            Vector2 v2DiffPosA = xTransformA.v2Pos;
            Vector2 v2DiffPosB = xTransformB.v2Pos;

            if (bScaleWithPerspective)
            {
                // Dividing Y by 0.56 stretches vertical separation, so a vertical gap of 28 counts
                // as 50 when bScaleWithPerspective is set.
                v2DiffPosA = v2DiffPosA / new Vector2(1.0f, 0.56f);
                v2DiffPosB = v2DiffPosB / new Vector2(1.0f, 0.56f);
            }

            float fDiff = Vector2.Distance(v2DiffPosA, v2DiffPosB);

            if (bFullAlphaIsSmaller)
            {
                if (fDiff <= fFullAlphaDistance)
                {
                    fAlpha = 1.0f;
                }
                else if (fDiff >= fNoAlphaDistance)
                {
                    fAlpha = 0.0f;
                }
                else
                {
                    // Near-visible case, for example full 32, none 64, distance 48: 1 - 16/32 =
                    // 0.5.
                    fAlpha = 1.0f - ((fDiff - fFullAlphaDistance) / (fNoAlphaDistance - fFullAlphaDistance));
                }
            }
            else
            {
                // Equal distances land in this branch, and its two comparisons cover every
                // distance, so the division below is never reached with a zero range.
                if (fDiff >= fFullAlphaDistance)
                {
                    fAlpha = 1.0f;
                }
                else if (fDiff <= fNoAlphaDistance)
                {
                    fAlpha = 0.0f;
                }
                else
                {
                    // Far-visible case, for example full 64, none 32, distance 48: 16/32 = 0.5.
                    fAlpha = (fDiff - fNoAlphaDistance) / (fFullAlphaDistance - fNoAlphaDistance);
                }
            }

            if (fAlwaysNoAlphaIfFurtherThan >= 0.0f)
            {
                if (fDiff > fAlwaysNoAlphaIfFurtherThan)
                {
                    fAlpha = 0.0f;
                }
            }

            // The multiplier affects only alpha; scale gets the raw fade value, so a fade of 0.5
            // with multiplier 0.6 gives alpha 0.3 and scale 0.5.
            rc.fAlpha = fAlpha * fAlphaMultiplier;

            if (bScaleAsWell)
            {
                rc.fScale = fAlpha;
            }
        }
    }

    /// <summary>
    /// Toggles a component between hidden and shown when the distance between two transforms
    /// crosses one threshold. It fades over iFadeTime frames instead of following the distance
    /// continuously.
    /// </summary>
    public class ProximityBasedAlpha_ToggleVersion : Watcher
    {

        public int iCounter;
        public int iFadeOutEnd;
        public RenderComponent rc;
        public float fDistanceThrehsold;
        public bool bScaleWithPerspective;
        /// <summary>
        /// iFadeCounter is positive while fading in, negative while fading out, and 0 when idle.
        /// </summary>
        public int iFadeCounter;
        public int iFadeTime;
        bool bShowWhenClose;
        bool bNowVisible;
        public TransformComponent xTransformA;
        public TransformComponent xTransformB;
        public float fAlwaysNoAlphaIfFurtherThan = -1.0f;
        public float fAlphaMultiplier = 1.0f;
        public bool bScaleAsWell = true;

        public ProximityBasedAlpha_ToggleVersion(RenderComponent rcComponent, TransformComponent xTransformA, TransformComponent xTransformB, float fAppearAtDistance,
            bool bShowWhenClose, int iFadeTime, float fAlphaMultiplier = 1.0f, bool bScaleAsWell = true)
        {
            this.rc = rcComponent;
            this.bShowWhenClose = bShowWhenClose;
            this.iFadeTime = iFadeTime;
            this.bScaleAsWell = bScaleAsWell;
            this.xTransformA = xTransformA;
            this.xTransformB = xTransformB;
            this.fDistanceThrehsold = fAppearAtDistance;
            this.fAlphaMultiplier = fAlphaMultiplier;
            // The starting visible state comes from the component's current alpha, so the first
            // Update fades only if the state has to change.
            this.bNowVisible = rcComponent.fAlpha > 0.0f;
            this.bCheckConflicts = true;
        }

        public override void CheckConflict(Watcher xWatcherToAdd)
        {
            if (xWatcherToAdd is ProximityBasedAlpha)
            {
                if (rc == (xWatcherToAdd as ProximityBasedAlpha).rc)
                {
                    bToBeDestroyed = true;
                }
            }
        }

        /// <summary>
        /// The bNowVisible guard stops repeated calls from restarting a fade. Reversing mid-fade
        /// restarts from the first step of the new direction, so with iFadeTime 4 a fade-in at 0.5
        /// switched to fade-out jumps to 0.75.
        /// </summary>
        void Appear()
        {
            if (bNowVisible)
            {
                return;
            }
            bNowVisible = true;
            this.iFadeCounter = 1;
        }

        void Disappear()
        {
            if (!bNowVisible) return;
            bNowVisible = false;
            this.iFadeCounter = -1;

        }

        public override void Update()
        {
            float fAlpha = 1.0f;

            Vector2 v2DiffPosA = xTransformA.v2Pos;
            Vector2 v2DiffPosB = xTransformB.v2Pos;

            if (this.bScaleWithPerspective)
            {
                v2DiffPosA = v2DiffPosA / new Vector2(1.0f, 0.56f);
                v2DiffPosB = v2DiffPosB / new Vector2(1.0f, 0.56f);
            }

            float fDiff = Vector2.Distance(v2DiffPosA, v2DiffPosB);

            // Both comparisons include equality: with bShowWhenClose the component shows at a
            // distance up to and including the threshold, otherwise at the threshold or beyond.
            if (bShowWhenClose)
            {
                if (fDiff <= this.fDistanceThrehsold)
                {
                    Appear();
                }
                else
                {
                    Disappear();
                }
            }
            else
            {
                if (fDiff >= this.fDistanceThrehsold)
                {
                    Appear();
                }
                else
                {
                    Disappear();
                }
            }

            bool bChanged = false;

            if (this.iFadeCounter > 0)
            {
                bChanged = true;
                // With iFadeTime 4 the fade-in alpha is 0.25, 0.5, 0.75, 1, after which the
                // counter returns to 0.
                fAlpha = iFadeCounter / (float)this.iFadeTime;
                this.iFadeCounter++;
                if (this.iFadeCounter > this.iFadeTime)
                {
                    this.iFadeCounter = 0;
                }
            }
            else if (this.iFadeCounter < 0)
            {
                bChanged = true;
                // The fade-out mirrors it: 0.75, 0.5, 0.25, 0.
                fAlpha = -this.iFadeCounter / (float)this.iFadeTime;
                fAlpha = 1.0f - fAlpha;
                this.iFadeCounter--;
                if (this.iFadeCounter < -this.iFadeTime)
                {
                    this.iFadeCounter = 0;
                }
            }

            if (fAlwaysNoAlphaIfFurtherThan >= 0.0f)
            {
                if (fDiff > fAlwaysNoAlphaIfFurtherThan)
                {
                    bChanged = true;
                    fAlpha = 0.0f;
                    // Beyond the cut-off the component is hidden at once with no fade, and
                    // bNowVisible is cleared so that coming back into range starts a fresh
                    // fade-in.
                    bNowVisible = false;
                    iFadeCounter = 0;
                }
            }

            // Nothing is written while idle, so alpha and scale set elsewhere stay in place until
            // the next fade.
            if (bChanged)
            {
                rc.fAlpha = fAlpha * fAlphaMultiplier;
                if (bScaleAsWell)
                {
                    rc.fScale = fAlpha;
                }
            }
        }
    }
    #endregion

    #region Player Presence Based
    /// <summary>
    /// Shows or hides a component, with alpha 1 or 0, according to whether any player, or only the
    /// local one, stands inside a rectangle; it checks every frame.
    /// </summary>
    public class HideOrShowRenderComponentBasedOnPlayerLocation : Watcher
    {
        public bool bOnlyLocalPlayer;
        public RenderComponent rc;
        public Rectangle recArea;
        public bool bShowWhenInsideArea = true;

        public HideOrShowRenderComponentBasedOnPlayerLocation(RenderComponent rc, Rectangle recArea, bool bShowWhenInsideArea = true, bool bOnlyLocalPlayer = false)
        {
            this.rc = rc;
            this.bOnlyLocalPlayer = bOnlyLocalPlayer;
            this.bShowWhenInsideArea = bShowWhenInsideArea;
            this.recArea = recArea;
        }

        public override void Update()
        {
            bool bOnePlayerInside = false;

            if (bOnlyLocalPlayer)
            {
                bOnePlayerInside = recArea.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos));
            }
            else
            {
                foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                {
                    // OR-ing over every entry in dixPlayers means one player inside is enough;
                    // with no players the result stays false.
                    bOnePlayerInside |= recArea.Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos));
                }
            }

            // bShowWhenInsideArea false inverts the mapping, so the component is hidden while
            // someone is inside.
            if (bOnePlayerInside)
            {
                rc.fAlpha = bShowWhenInsideArea ? 1 : 0;
            }
            else
            {
                rc.fAlpha = bShowWhenInsideArea ? 0 : 1;
            }
        }
    }

    #endregion

    #region FX
    /// <summary>
    /// Full-screen coloured overlay that fades in, holds and fades out over given frame counts,
    /// then unregisters itself.
    /// </summary>
    public class ScreenWideFlashOverlay : Watcher
    {
        public Color colFlash;
        public int iFadeOutTime;
        public int iFadeInTime;
        public int iFullOpacityTime;
        public float fFullAlpha;

        int iCounter;
        OverlayRenderComponent xRC;
        RenderMaster.SubRenderLayer enLayer;
        public ScreenWideFlashOverlay(Color colFlash, int iFadeInTime, int iFullOpacityTime, int iFadeOutTime, float fFullAlpha,
            RenderMaster.SubRenderLayer enLayer = RenderMaster.SubRenderLayer.AboveAll)
        {
            this.iFadeOutTime = iFadeOutTime;
            this.iFadeInTime = iFadeInTime;
            this.iFullOpacityTime = iFullOpacityTime;
            this.colFlash = colFlash;
            this.fFullAlpha = fFullAlpha;
            this.enLayer = enLayer;
        }

        public override void OnAdd()
        {
            // The overlay covers a fixed 640 by 360 rectangle and is created here, so OnAdd must
            // run before Update uses xRC.
            xRC = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), colFlash);
            xRC.fAlpha = 0.0f;
            if (iFadeInTime == 0)
            {
                xRC.fAlpha = 1.0f;
            }
            Program.game.xRenderMaster.RegisterComponent(enLayer, xRC);
        }

        public override void Update()
        {
            iCounter++;
            // Phases follow the running frame count: fade-in 10, hold 20, fade-out 10 and
            // fFullAlpha 0.8 give alpha 0.4 at frame 5 and 0.8 from frame 10 through 30. They give
            // 0.4 again at frame 35, and the overlay unregisters at frame 40.
            if (iCounter < iFadeInTime)
            {
                xRC.fAlpha = iCounter / (float)iFadeInTime;
            }
            else if (iCounter < iFadeInTime + iFullOpacityTime)
            {
                xRC.fAlpha = 1.0f;
            }
            else
            {
                // A zero fade-in or fade-out time skips that phase without ever dividing by it.
                if (iCounter < iFadeOutTime + iFullOpacityTime + iFadeInTime)
                {
                    int iAdvancedCounter = iCounter - (iFadeInTime+iFullOpacityTime);
                    xRC.fAlpha = (1.0f- iAdvancedCounter / (float)iFadeOutTime);
                }
                else
                {
                    xRC.Unregister();
                    bToBeDestroyed = true;
                }
            }

            // fFullAlpha scales every phase, so it sets the peak opacity.
            xRC.fAlpha *= fFullAlpha;

        }
    }
    #endregion

    #region Building Animation Related

    /// <summary>
    /// Replays an animation on a component every iInterval frames, plus an optional random extra.
    /// It can be limited to replay only while the active animation is listed in liOnlySwitchFrom.
    /// </summary>
    public class PeriodicalAnimationSwitch : Watcher
    {
        public int iCounter;
        public ushort iAnimationToPlay;

        public int iInterval;
        public int iRandomInterval;
        public int iBaseInterval;

        public AnimatedRenderComponent rc;

        /// <summary>
        /// An empty list allows switching from any animation.
        /// </summary>
        public List<ushort> liOnlySwitchFrom = new List<ushort>();

        public IEntity xDestroyAtEnd;

        public PeriodicalAnimationSwitch(AnimatedRenderComponent rcComponent, ushort iAnimationToPlay, int iInterval, 
            params ushort[] aiOnlySwitchFrom) 
        {
            this.bCheckConflicts = false;
            this.iAnimationToPlay = iAnimationToPlay;
            this.iBaseInterval = iInterval;
            rc = rcComponent;
            this.xTransform = rcComponent.xTransform;
            // Next(iRandomInterval + 1) yields 0 through iRandomInterval. In the overload that
            // takes a random part, iRandomInterval is still 0 here because it is set after this
            // body runs, so the first interval is just iBaseInterval.
            this.iInterval = iBaseInterval + CAS.RandomInVisual.Next(iRandomInterval + 1);

            if (aiOnlySwitchFrom.Length > 0)
            {
                liOnlySwitchFrom = aiOnlySwitchFrom.ToList();
            }
        }

        public PeriodicalAnimationSwitch(AnimatedRenderComponent rcComponent, ushort iAnimationToPlay, int iInterval, int iRandomComponent, 
            params ushort[] aiOnlySwitchFrom)
            : this(rcComponent, iAnimationToPlay, iInterval, aiOnlySwitchFrom)
        {
            this.iRandomInterval = iRandomComponent;
        }

        /// <summary>
        /// Restarts the animation even if it is already playing, then picks a new interval and
        /// resets the counter, so the next check is a full interval away.
        /// </summary>
        public void Trigger()
        {
            rc.SwitchAnimation(this.iAnimationToPlay, Animation.CancelOptions.RestartIfPlaying);
            iInterval = this.iBaseInterval + CAS.RandomInVisual.Next(iRandomInterval + 1);
            iCounter = 0;
        }

        public override void Update()
        {
            iCounter++;

            // When the active animation is not allowed, the counter keeps running, so the next
            // chance comes one interval later, at frame 200 after frame 100 for an interval of
            // 100.
            if (iCounter % iInterval == 0)
            {
                if (this.liOnlySwitchFrom.Count == 0 || this.liOnlySwitchFrom.Contains(this.rc.iActiveAnimation))
                {
                    Trigger();
                }
            }

            // The watcher retires once the component is no longer registered; this check runs
            // after any Trigger in the same frame.
            if (!this.rc.bRegistered)
            {
                bToBeDestroyed = true;
            }
        }
    }
    #endregion

    #region Trunk-Chats Because Timing

    /// <summary>
    /// Waits iDelay frames and then shows one trunk chat. Depending on bWaitForOtherBubble, it
    /// either waits until no ArbitraryChatBubble watcher remains or closes all of them first.
    /// </summary>
    public class RunTrunkChatBubbleAfterDelayWatcher : Watcher
    {
        string sChatID;
        int iCounter;
        int iDelay;
        bool bWaitForOtherBubble;

        public RunTrunkChatBubbleAfterDelayWatcher(string sChatID, int iDelay, bool bWaitForOtherBubble)
        {
            this.sChatID = sChatID;
            this.iDelay = iDelay;
            this.bWaitForOtherBubble = bWaitForOtherBubble;
        }

        public override void Update()
        {
            iCounter++;
            if (iCounter >= iDelay)
            {
                // Returning here leaves the watcher alive, so the bubble check repeats on every
                // later frame until none is found.
                if (bWaitForOtherBubble)
                {
                    foreach (Watcher xWatcher in Program.game.xEntityMaster.lxWatchers)
                    {
                        if (xWatcher is ArbitraryChatBubble)
                        {
                            return; 
                        }
                    }
                }
                else
                {
                    foreach (Watcher xWatcher in Program.game.xEntityMaster.lxWatchers)
                    {
                        if (xWatcher is ArbitraryChatBubble)
                        {
                            (xWatcher as ArbitraryChatBubble).Close();
                        }
                    }
                }
                // The chat id is passed as a one-item list, and the watcher ends after this single
                // attempt.
                Program.game._RogueLike_TryShowTrunkChat(new List<string>() { sChatID }, 4, true, "TCry2");
                this.bToBeDestroyed = true;
            }
        }
    }
    #endregion
}

/*
 * Builds and animates a floating number effect. The constructor picks a digit sheet and cell size
 * from a NumberTileset value, turns the number's decimal string into a list of source rectangles
 * on a render component, and registers that component once, either on the GUI list or through
 * RegisterAboveSorted. Each Update call then moves the number up one unit, steps an optional white
 * flash and shake, fades alpha from frame 40 to 65 and flags the effect for destruction after
 * that. SetNewNumber and ChangeTileSet rebuild the rectangle list in place on the already
 * registered component, reading the cell size the last setup left in iCellWidth and iCellHeight,
 * so both depend on the constructor having run first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    //Used to show critical and regular gray dmg numbers, green numbers for healing.
    public class NoticeNumbers : IEffect
    {
        public string sAsset;

        /// <summary>
        /// Counts Update calls since creation; the fade window and the destroy point in Update are
        /// measured against it.
        /// </summary>
        public int iFrameCount;

        public float fTargetYOffset;

        /// <summary>
        /// Flash progress counter: 0 means no flash, SetFlash sets it to 1, and each Update adds
        /// one until it reaches iFlashTarget, where the white effect is cleared.
        /// </summary>
        public int iFlash;
        /// <summary>
        /// Update count at which the flash ends; it is also the divisor for the falling white
        /// grade.
        /// </summary>
        public int iFlashTarget;

        /// <summary>
        /// Number as passed in, sign included; SetNewNumber and ChangeTileSet rebuild their digit
        /// cells from this value.
        /// </summary>
        public int iNumber;

        /// <summary>
        /// Remaining shake steps; Update counts it down and jitters the draw offset while it is
        /// above zero.
        /// </summary>
        public int iShake;

        /// <summary>
        /// Size of one digit cell in the current sheet. Digit d is read from x = d * iCellWidth,
        /// and the offset calculation also uses these values, so they must match the loaded
        /// texture.
        /// </summary>
        public int iCellWidth, iCellHeight;

        /// <summary>
        /// Chooses the sheet and cell size. OldCritNumbers uses a separate crit render component;
        /// GrayNumbersMini, GrayNumbersSmall and GrayNumbersLarge have their own cell sizes; every
        /// other value uses 16 by 24 cells.
        /// </summary>
        public enum NumberTileset { RedNumbers, GreenNumbers, OldGrayNumbers, GrayNumbersMedium, GrayNumbersSmall, GrayNumbersLarge, TealNumbers, OldCritNumbers, CritNumbers, CritNumbersB, CritNumbersSmall, GrayNumbersMini, PurpleNumbers }

        /// <summary>
        /// When true, Update leaves the position fixed instead of moving it up one unit per call.
        /// </summary>
        public bool bDontMove;


        /// <summary>
        /// Sets up a transform at v2Origin and a render component for the chosen tileset, then
        /// registers that component for drawing. bUseSign only matters in the mini and default
        /// branches, where a negative number forces it on. bDontUseGuiLayer picks
        /// RegisterAboveSorted instead of GUI registration.
        /// </summary>
        public NoticeNumbers(Vector2 v2Origin, int iNumber, bool bUseSign, NumberTileset enTileset, bool bDontUseGuiLayer = false)
        {
            // Stored before any sign flip below, so the field keeps a negative value while only
            // the local copy is made positive.
            this.iNumber = iNumber;
            if (enTileset == NumberTileset.GrayNumbersMini)
            {
                NumberRenderComponent xRenderComp = new NumberRenderComponent();
                // The transform instance is shared: the render component draws from the same
                // object that Update moves.
                this.xTransform = new TransformComponent(v2Origin);
                xRenderComp.xTransform = this.xTransform;

                bool bIsNegative = false;
                // A negative value turns the sign on and is made positive, so the digit loop only
                // sees digit characters and the sign cell carries the minus.
                if (iNumber < 0)
                {
                    bIsNegative = true;
                    bUseSign = true;
                    iNumber *= -1;
                }

                string sTileset = "SmallGrayNumbers";
                string sNumber = iNumber.ToString();

                // For the mini sheet the digit spacing equals the cell width, 8, with cells 8 by
                // 10.
                xRenderComp.iNumberWidth = 8;
                this.iCellWidth = 8;
                this.iCellHeight = 10;

                // ContentManager caches loaded assets by name, so many numbers built with the same
                // sheet share one texture.
                xRenderComp.txTileset = Program.GetTheGame().Content.Load<Texture2D>("Effects/Numbers/" + sTileset);
                // (8 - 8) / 2 is integer 0, and the vector (0, 10) halved gives (0, 5), then made
                // whole by Utility.Vector2_ToInts. Only the first component is integer-divided
                // before the halving.
                xRenderComp.v2Offset = Utility.Vector2_ToInts(new Vector2((iCellWidth - xRenderComp.iNumberWidth) / 2, iCellHeight) / 2);
                xRenderComp.fScale = 1f;

                if (bUseSign)
                {
                    // With a leading sign cell, the whole row is shifted 5 to the left.
                    xRenderComp.v2Offset.X -= 5;
                    if (bIsNegative)
                    {
                        // Sign cells sit right after the ten digits, at x 88 for a negative value
                        // and x 80 otherwise.
                        xRenderComp.lrecCellsToRender.Add(new Rectangle(88, 0, 8, 10));
                    }
                    else
                    {
                        xRenderComp.lrecCellsToRender.Add(new Rectangle(80, 0, 8, 10));
                    }
                }

                // Digit d maps to the cell at x = 8 * d on the top row; for 305 the cells are x
                // 24, 0 and 40. Characters that are not digits add nothing.
                for (int i = 0; i < sNumber.Length; i++)
                {
                    if (sNumber[i] == '0') { xRenderComp.lrecCellsToRender.Add(new Rectangle(0, 0, 8, 10)); }
                    else if (sNumber[i] == '1') { xRenderComp.lrecCellsToRender.Add(new Rectangle(8, 0, 8, 10)); }
                    else if (sNumber[i] == '2') { xRenderComp.lrecCellsToRender.Add(new Rectangle(16, 0, 8, 10)); }
                    else if (sNumber[i] == '3') { xRenderComp.lrecCellsToRender.Add(new Rectangle(24, 0, 8, 10)); }
                    else if (sNumber[i] == '4') { xRenderComp.lrecCellsToRender.Add(new Rectangle(32, 0, 8, 10)); }
                    else if (sNumber[i] == '5') { xRenderComp.lrecCellsToRender.Add(new Rectangle(40, 0, 8, 10)); }
                    else if (sNumber[i] == '6') { xRenderComp.lrecCellsToRender.Add(new Rectangle(48, 0, 8, 10)); }
                    else if (sNumber[i] == '7') { xRenderComp.lrecCellsToRender.Add(new Rectangle(56, 0, 8, 10)); }
                    else if (sNumber[i] == '8') { xRenderComp.lrecCellsToRender.Add(new Rectangle(64, 0, 8, 10)); }
                    else if (sNumber[i] == '9') { xRenderComp.lrecCellsToRender.Add(new Rectangle(72, 0, 8, 10)); }
                }
                // Stored on the effect so the registration below and later calls all use this one
                // component.
                this.xRenderComponent = xRenderComp;
            }
            else if (enTileset == NumberTileset.GrayNumbersSmall)
            {
                // This branch and the large one create a new render component and transform, as
                // the other branches do.
                NumberRenderComponent xRenderComp = new NumberRenderComponent();
                this.xTransform = new TransformComponent(v2Origin);
                xRenderComp.xTransform = this.xTransform;

                // Small and large sheets have no sign handling: for a negative number the '-'
                // character matches no digit and adds no cell, so only the magnitude is drawn.
                string sTileset = "GrayNumbers_Small";
                string sNumber = iNumber.ToString();

                xRenderComp.iNumberWidth = 9;
                this.iCellWidth = 14;
                this.iCellHeight = 20;

                xRenderComp.txTileset = Program.GetTheGame().Content.Load<Texture2D>("Effects/Numbers/" + sTileset);
                // (14 - 9) / 2 is integer 2, so the vector (2, 20) halved gives (1, 10).
                xRenderComp.v2Offset = Utility.Vector2_ToInts(new Vector2((iCellWidth - xRenderComp.iNumberWidth) / 2, iCellHeight) / 2);
                xRenderComp.fScale = 1f;

                // Digit d reads x = 14 * d; for 42 the cells are x 56 and 28.
                for (int i = 0; i < sNumber.Length; i++)
                {
                    if (sNumber[i] == '0') { xRenderComp.lrecCellsToRender.Add(new Rectangle(0, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '1') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '2') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 2, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '3') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 3, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '4') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 4, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '5') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 5, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '6') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 6, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '7') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 7, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '8') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 8, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '9') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 9, 0, iCellWidth, iCellHeight)); }
                }
                this.xRenderComponent = xRenderComp;
            }
            else if (enTileset == NumberTileset.GrayNumbersLarge)
            {
                NumberRenderComponent xRenderComp = new NumberRenderComponent();
                this.xTransform = new TransformComponent(v2Origin);
                xRenderComp.xTransform = this.xTransform;

                string sTileset = "GrayNumbers_Large";
                string sNumber = iNumber.ToString();

                // Digit spacing of 11 inside 17 by 26 cells.
                xRenderComp.iNumberWidth = 11;
                this.iCellWidth = 17;
                this.iCellHeight = 26;

                xRenderComp.txTileset = Program.GetTheGame().Content.Load<Texture2D>("Effects/Numbers/" + sTileset);
                // (17 - 11) / 2 is integer 3, so the vector (3, 26) halved gives (1.5, 13) before
                // Utility.Vector2_ToInts.
                xRenderComp.v2Offset = Utility.Vector2_ToInts(new Vector2((iCellWidth - xRenderComp.iNumberWidth) / 2, iCellHeight) / 2);
                xRenderComp.fScale = 1f;

                for (int i = 0; i < sNumber.Length; i++)
                {
                    // Digit d reads x = 17 * d; for 19 the cells are x 17 and 153.
                    if (sNumber[i] == '0') { xRenderComp.lrecCellsToRender.Add(new Rectangle(0, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '1') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '2') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 2, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '3') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 3, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '4') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 4, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '5') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 5, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '6') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 6, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '7') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 7, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '8') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 8, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '9') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 9, 0, iCellWidth, iCellHeight)); }
                }
                this.xRenderComponent = xRenderComp;
            }
            else if (enTileset == NumberTileset.OldCritNumbers)
            {
                // This branch uses CritNumberRenderComponent, which takes the whole number as a
                // string instead of a cell list; no sheet, cell size or sign handling is set here,
                // so iCellWidth and iCellHeight stay 0.
                CritNumberRenderComponent xRenderComp = new CritNumberRenderComponent();
                this.xTransform = new TransformComponent(v2Origin);
                xRenderComp.xTransform = this.xTransform;

                // The string keeps a leading '-' for negative input.
                xRenderComp.sNumbersAsString = iNumber.ToString();
                this.xRenderComponent = xRenderComp;
            }
            else
            {
                // Default branch for every remaining tileset, all sharing 16 by 24 cells and a
                // digit spacing of 10.
                NumberRenderComponent xRenderComp = new NumberRenderComponent();
                this.xTransform = new TransformComponent(v2Origin);
                xRenderComp.xTransform = this.xTransform;

                bool bIsNegative = false;
                if (iNumber < 0)
                {
                    bIsNegative = true;
                    bUseSign = true;
                    iNumber *= -1;
                }

                // RedNumbers is the starting choice; any value not matched below, RedNumbers and
                // GrayNumbersMedium included, keeps it.
                string sTileset = "RedNumbers";
                if (enTileset == NumberTileset.OldGrayNumbers)
                {
                    sTileset = "GrayNumbers";
                }
                else if (enTileset == NumberTileset.GreenNumbers)
                {
                    sTileset = "GreenNumbers";
                }
                else if (enTileset == NumberTileset.TealNumbers)
                {
                    sTileset = "TealNumbers";
                }
                else if (enTileset == NumberTileset.CritNumbers)
                {
                    sTileset = "CriticalNumbers";
                }
                else if (enTileset == NumberTileset.CritNumbersB)
                {
                    sTileset = "CriticalNumbersBig";
                }
                else if (enTileset == NumberTileset.CritNumbersSmall)
                {
                    sTileset = "CriticalNumbersSmall";
                }
                else if (enTileset == NumberTileset.PurpleNumbers)
                {
                    sTileset = "PurpleNumbers";
                }
                xRenderComp.iNumberWidth = 10;
                this.iCellWidth = 16;
                this.iCellHeight = 24;
                // Built after the sign flip, so the string holds digits only.
                string sNumber = iNumber.ToString();

                xRenderComp.txTileset = Program.GetTheGame().Content.Load<Texture2D>("Effects/Numbers/" + sTileset);
                // (16 - 10) / 2 is integer 3, so the vector (3, 24) halved gives (1.5, 12) before
                // whole-number conversion.
                xRenderComp.v2Offset = Utility.Vector2_ToInts(new Vector2((iCellWidth - xRenderComp.iNumberWidth) / 2, iCellHeight) / 2);
                xRenderComp.fScale = 1f;

                if (bUseSign)
                {
                    // The row moves 10 to the left when the sign cell is added in front of the
                    // digits.
                    xRenderComp.v2Offset.X -= 10;
                    if (bIsNegative)
                    {
                        // Sign cells follow the digits, at x 176 for a negative value and x 160
                        // otherwise.
                        xRenderComp.lrecCellsToRender.Add(new Rectangle(176, 0, 16, 24));
                    }
                    else
                    {
                        xRenderComp.lrecCellsToRender.Add(new Rectangle(160, 0, 16, 24));
                    }
                }

                // Digit d reads x = 16 * d; 305 gives cells x 48, 0 and 80, added after any sign
                // cell.
                for (int i = 0; i < sNumber.Length; i++)
                {
                    if (sNumber[i] == '0') { xRenderComp.lrecCellsToRender.Add(new Rectangle(0, 0, 16, 24)); }
                    else if (sNumber[i] == '1') { xRenderComp.lrecCellsToRender.Add(new Rectangle(16, 0, 16, 24)); }
                    else if (sNumber[i] == '2') { xRenderComp.lrecCellsToRender.Add(new Rectangle(32, 0, 16, 24)); }
                    else if (sNumber[i] == '3') { xRenderComp.lrecCellsToRender.Add(new Rectangle(48, 0, 16, 24)); }
                    else if (sNumber[i] == '4') { xRenderComp.lrecCellsToRender.Add(new Rectangle(64, 0, 16, 24)); }
                    else if (sNumber[i] == '5') { xRenderComp.lrecCellsToRender.Add(new Rectangle(80, 0, 16, 24)); }
                    else if (sNumber[i] == '6') { xRenderComp.lrecCellsToRender.Add(new Rectangle(96, 0, 16, 24)); }
                    else if (sNumber[i] == '7') { xRenderComp.lrecCellsToRender.Add(new Rectangle(112, 0, 16, 24)); }
                    else if (sNumber[i] == '8') { xRenderComp.lrecCellsToRender.Add(new Rectangle(128, 0, 16, 24)); }
                    else if (sNumber[i] == '9') { xRenderComp.lrecCellsToRender.Add(new Rectangle(144, 0, 16, 24)); }
                }
                this.xRenderComponent = xRenderComp;
            }

            // Registration happens only here, once; later calls change the same component in place
            // and never register again.
            if (!bDontUseGuiLayer)
            {
                Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(this.xRenderComponent);
            }
            else
            {
                // With bDontUseGuiLayer set, the component goes through RegisterAboveSorted
                // instead of the GUI list.
                Program.GetTheGame().xRenderMaster.RegisterAboveSorted(this.xRenderComponent);
            }
        }

        /// <summary>
        /// Starts a white flash that fades over iTarget - 1 Update calls: the FlashWhite effect is
        /// applied at full grade 1 and Update lowers it. With iTarget 10 the grade runs 0.8, 0.7
        /// and so on down to 0, when iFlash reaches 10 and the effect is cleared.
        /// </summary>
        public void SetFlash(int iTarget)
        {
            this.iFlashTarget = iTarget;
            this.iFlash = 1;
            this.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 10);
            this.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 1f;
        }

        /// <summary>
        /// Sets how many Update calls the number jitters; a later call replaces the remaining count
        /// rather than adding to it.
        /// </summary>
        public void SetShake(int iShake)
        {
            this.iShake = iShake;
        }

        /// <summary>
        /// The effect lives 66 Update calls: the counter is raised first, alpha stays 1 through
        /// frame 39, falls linearly over frames 40 to 65, and on frame 66 bToBeDestroyed is set.
        /// </summary>
        public override void Update()
        {
            this.iFrameCount++;
            
            if (!bDontMove)
            {
                // In XNA screen space y grows downward, so adding -1 to y moves the number up one
                // unit per call.
                this.xTransform.v2Pos += new Vector2(0f, -1f);
            }
            if (this.iFlash > 0)
            {
                this.iFlash++;
                // The float cast keeps the division from truncating to 0.
                float fGrade = 1f - (iFlash / (float)this.iFlashTarget);

                this.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fGrade;
                // Equality test: the effect is cleared exactly when the counter reaches the
                // target.
                if (this.iFlash == iFlashTarget)
                {
                    this.xRenderComponent.ClearEffect();
                }
            }

            if (this.iShake > 0)
            {
                // Counted down before the test, so SetShake(3) gives two jittered calls and then a
                // reset on the third.
                this.iShake--;
                // On the last step the render offset returns to zero so the number settles back;
                // other steps use a random direction from Utility.RandomizeVector2Direction scaled
                // by 2.
                if (this.iShake == 0)
                {
                    (this.xRenderComponent as NumberRenderComponent).v2OffsetRenderPos = Vector2.Zero;
                }
                else
                {
                    (this.xRenderComponent as NumberRenderComponent).v2OffsetRenderPos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2;
                }
            }

            // Fade window bounds in Update calls; between them alpha falls linearly, so frame 50
            // gives 1 - 10 / 25 = 0.6 and frame 65 gives 0.
            int iFadeDelay = 40;
            int iEnd = 65;
            if (this.iFrameCount >= iFadeDelay && this.iFrameCount <= iEnd)
            {
                this.xRenderComponent.fAlpha = 1f - ((this.iFrameCount - iFadeDelay) / (float)(iEnd - iFadeDelay));
            }
            else if (this.iFrameCount > iEnd)
            {
                // From frame 66 on the effect is only flagged; removal is left to whatever reads
                // bToBeDestroyed.
                this.bToBeDestroyed = true;
            }
            else
            {
                // Before frame 40 alpha is set back to 1 on each call.
                this.xRenderComponent.fAlpha = 1f;
            }
        }

        /// <summary>
        /// Replaces the shown number while keeping the current sheet, cell size and registration:
        /// the offset is recalculated from the stored cell size and the cell list rebuilt from the
        /// digit string. No sign cell is added here, so a negative value shows its digits without a
        /// minus.
        /// </summary>
        public void SetNewNumber(int iNumber)
        {
            this.iNumber = iNumber;
            NumberRenderComponent xRenderComp = (this.xRenderComponent as NumberRenderComponent);
            string sNumber = this.iNumber.ToString();

            // Recomputed so a shift applied for a sign cell in the constructor does not carry
            // over.
            xRenderComp.v2Offset = Utility.Vector2_ToInts(new Vector2((iCellWidth - xRenderComp.iNumberWidth) / 2, iCellHeight) / 2);

            // Cleared first; without it the new digits would be appended after the old ones.
            xRenderComp.lrecCellsToRender.Clear();
            for (int i = 0; i < sNumber.Length; i++)
            {
                // Digit d reads x = d * iCellWidth, the same positions the constructor used for
                // the current sheet.
                if (sNumber[i] == '0') { xRenderComp.lrecCellsToRender.Add(new Rectangle(0, 0, iCellWidth, iCellHeight)); }
                else if (sNumber[i] == '1') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth, 0, iCellWidth, iCellHeight)); }
                else if (sNumber[i] == '2') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 2, 0, iCellWidth, iCellHeight)); }
                else if (sNumber[i] == '3') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 3, 0, iCellWidth, iCellHeight)); }
                else if (sNumber[i] == '4') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 4, 0, iCellWidth, iCellHeight)); }
                else if (sNumber[i] == '5') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 5, 0, iCellWidth, iCellHeight)); }
                else if (sNumber[i] == '6') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 6, 0, iCellWidth, iCellHeight)); }
                else if (sNumber[i] == '7') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 7, 0, iCellWidth, iCellHeight)); }
                else if (sNumber[i] == '8') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 8, 0, iCellWidth, iCellHeight)); }
                else if (sNumber[i] == '9') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 9, 0, iCellWidth, iCellHeight)); }
            }
        }

        /// <summary>
        /// Switches the existing render component to another sheet and cell size and rebuilds the
        /// cells from iNumber, without creating or registering a new component. OldCritNumbers
        /// changes nothing. The small, large and medium gray choices load texture names ending in
        /// _shadow, unlike the constructor.
        /// </summary>
        public void ChangeTileSet(NumberTileset enTileset)
        {
            if (enTileset == NumberTileset.GrayNumbersMini)
            {
                // Reuses the registered component; its cells are replaced rather than a new
                // component being made.
                NumberRenderComponent xRenderComp = (this.xRenderComponent as NumberRenderComponent);

                string sTileset = "SmallGrayNumbers";
                string sNumber = this.iNumber.ToString();

                xRenderComp.iNumberWidth = 8;
                // Cell size is stored on the effect so a later SetNewNumber reads the new spacing.
                this.iCellWidth = 8;
                this.iCellHeight = 10;

                xRenderComp.txTileset = Program.GetTheGame().Content.Load<Texture2D>("Effects/Numbers/" + sTileset);
                xRenderComp.v2Offset = Utility.Vector2_ToInts(new Vector2((iCellWidth - xRenderComp.iNumberWidth) / 2, iCellHeight) / 2);
                xRenderComp.fScale = 1f;

                // Clearing drops all old cells, including any sign cell; the rebuilt list holds
                // digits only.
                xRenderComp.lrecCellsToRender.Clear();
                for (int i = 0; i < sNumber.Length; i++)
                {
                    if (sNumber[i] == '0') { xRenderComp.lrecCellsToRender.Add(new Rectangle(0, 0, 8, 10)); }
                    else if (sNumber[i] == '1') { xRenderComp.lrecCellsToRender.Add(new Rectangle(8, 0, 8, 10)); }
                    else if (sNumber[i] == '2') { xRenderComp.lrecCellsToRender.Add(new Rectangle(16, 0, 8, 10)); }
                    else if (sNumber[i] == '3') { xRenderComp.lrecCellsToRender.Add(new Rectangle(24, 0, 8, 10)); }
                    else if (sNumber[i] == '4') { xRenderComp.lrecCellsToRender.Add(new Rectangle(32, 0, 8, 10)); }
                    else if (sNumber[i] == '5') { xRenderComp.lrecCellsToRender.Add(new Rectangle(40, 0, 8, 10)); }
                    else if (sNumber[i] == '6') { xRenderComp.lrecCellsToRender.Add(new Rectangle(48, 0, 8, 10)); }
                    else if (sNumber[i] == '7') { xRenderComp.lrecCellsToRender.Add(new Rectangle(56, 0, 8, 10)); }
                    else if (sNumber[i] == '8') { xRenderComp.lrecCellsToRender.Add(new Rectangle(64, 0, 8, 10)); }
                    else if (sNumber[i] == '9') { xRenderComp.lrecCellsToRender.Add(new Rectangle(72, 0, 8, 10)); }
                }
                this.xRenderComponent = xRenderComp;
            }
            else if (enTileset == NumberTileset.GrayNumbersSmall)
            {
                NumberRenderComponent xRenderComp = (this.xRenderComponent as NumberRenderComponent);

                // Loads the _shadow variant of the small gray sheet; the cell size matches the
                // constructor's small branch.
                string sTileset = "GrayNumbers_Small_shadow";
                string sNumber = this.iNumber.ToString();

                xRenderComp.iNumberWidth = 9;
                this.iCellWidth = 14;
                this.iCellHeight = 20;

                xRenderComp.txTileset = Program.GetTheGame().Content.Load<Texture2D>("Effects/Numbers/" + sTileset);
                xRenderComp.v2Offset = Utility.Vector2_ToInts(new Vector2((iCellWidth - xRenderComp.iNumberWidth) / 2, iCellHeight) / 2);
                xRenderComp.fScale = 1f;

                // Cleared before rebuilding so cells from the previous sheet do not remain in
                // front of the new ones.
                xRenderComp.lrecCellsToRender.Clear();
                for (int i = 0; i < sNumber.Length; i++)
                {
                    if (sNumber[i] == '0') { xRenderComp.lrecCellsToRender.Add(new Rectangle(0, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '1') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '2') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 2, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '3') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 3, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '4') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 4, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '5') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 5, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '6') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 6, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '7') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 7, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '8') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 8, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '9') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 9, 0, iCellWidth, iCellHeight)); }
                }
                this.xRenderComponent = xRenderComp;
            }
            else if (enTileset == NumberTileset.GrayNumbersLarge)
            {
                NumberRenderComponent xRenderComp = (this.xRenderComponent as NumberRenderComponent);

                string sTileset = "GrayNumbers_Large_shadow";
                string sNumber = this.iNumber.ToString();

                // A spacing of 10 gives (17 - 10) / 2 = 3 in integer math, so the offset is (3,
                // 26) halved, the same (1.5, 13) as with 11.
                xRenderComp.iNumberWidth = 10;
                this.iCellWidth = 17;
                this.iCellHeight = 26;

                xRenderComp.txTileset = Program.GetTheGame().Content.Load<Texture2D>("Effects/Numbers/" + sTileset);
                xRenderComp.v2Offset = Utility.Vector2_ToInts(new Vector2((iCellWidth - xRenderComp.iNumberWidth) / 2, iCellHeight) / 2);
                xRenderComp.fScale = 1f;

                xRenderComp.lrecCellsToRender.Clear();
                for (int i = 0; i < sNumber.Length; i++)
                {
                    if (sNumber[i] == '0') { xRenderComp.lrecCellsToRender.Add(new Rectangle(0, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '1') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '2') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 2, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '3') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 3, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '4') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 4, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '5') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 5, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '6') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 6, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '7') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 7, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '8') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 8, 0, iCellWidth, iCellHeight)); }
                    else if (sNumber[i] == '9') { xRenderComp.lrecCellsToRender.Add(new Rectangle(iCellWidth * 9, 0, iCellWidth, iCellHeight)); }
                }
                this.xRenderComponent = xRenderComp;
            }
            else if (enTileset != NumberTileset.OldCritNumbers)
            {
                // Any value that reaches this branch uses 16 by 24 cells. Values not listed
                // below fall back to the RedNumbers texture.
                NumberRenderComponent xRenderComp = (this.xRenderComponent as NumberRenderComponent);

                // Same default mapping as the constructor, with GrayNumbersMedium here loading its
                // _shadow sheet.
                string sTileset = "RedNumbers";
                if (enTileset == NumberTileset.OldGrayNumbers)
                {
                    sTileset = "GrayNumbers";
                }
                else if (enTileset == NumberTileset.GrayNumbersMedium)
                {
                    sTileset = "GrayNumbers_shadow";
                }
                else if (enTileset == NumberTileset.GreenNumbers)
                {
                    sTileset = "GreenNumbers";
                }
                else if (enTileset == NumberTileset.TealNumbers)
                {
                    sTileset = "TealNumbers";
                }
                else if (enTileset == NumberTileset.CritNumbers)
                {
                    sTileset = "CriticalNumbers";
                }
                else if (enTileset == NumberTileset.CritNumbersB)
                {
                    sTileset = "CriticalNumbersBig";
                }
                else if (enTileset == NumberTileset.CritNumbersSmall)
                {
                    sTileset = "CriticalNumbersSmall";
                }
                else if (enTileset == NumberTileset.PurpleNumbers)
                {
                    sTileset = "PurpleNumbers";
                }
                xRenderComp.iNumberWidth = 10;
                this.iCellWidth = 16;
                this.iCellHeight = 24;
                string sNumber = this.iNumber.ToString();

                xRenderComp.txTileset = Program.GetTheGame().Content.Load<Texture2D>("Effects/Numbers/" + sTileset);
                // (16 - 10) / 2 is integer 3, giving (1.5, 12) before whole-number conversion.
                xRenderComp.v2Offset = Utility.Vector2_ToInts(new Vector2((iCellWidth - xRenderComp.iNumberWidth) / 2, iCellHeight) / 2);
                xRenderComp.fScale = 1f;

                xRenderComp.lrecCellsToRender.Clear();
                // For the value 70 this adds cells at x 112 and 0.
                for (int i = 0; i < sNumber.Length; i++)
                {
                    if (sNumber[i] == '0') { xRenderComp.lrecCellsToRender.Add(new Rectangle(0, 0, 16, 24)); }
                    else if (sNumber[i] == '1') { xRenderComp.lrecCellsToRender.Add(new Rectangle(16, 0, 16, 24)); }
                    else if (sNumber[i] == '2') { xRenderComp.lrecCellsToRender.Add(new Rectangle(32, 0, 16, 24)); }
                    else if (sNumber[i] == '3') { xRenderComp.lrecCellsToRender.Add(new Rectangle(48, 0, 16, 24)); }
                    else if (sNumber[i] == '4') { xRenderComp.lrecCellsToRender.Add(new Rectangle(64, 0, 16, 24)); }
                    else if (sNumber[i] == '5') { xRenderComp.lrecCellsToRender.Add(new Rectangle(80, 0, 16, 24)); }
                    else if (sNumber[i] == '6') { xRenderComp.lrecCellsToRender.Add(new Rectangle(96, 0, 16, 24)); }
                    else if (sNumber[i] == '7') { xRenderComp.lrecCellsToRender.Add(new Rectangle(112, 0, 16, 24)); }
                    else if (sNumber[i] == '8') { xRenderComp.lrecCellsToRender.Add(new Rectangle(128, 0, 16, 24)); }
                    else if (sNumber[i] == '9') { xRenderComp.lrecCellsToRender.Add(new Rectangle(144, 0, 16, 24)); }
                }
                this.xRenderComponent = xRenderComp;
            }
        }
    }
}

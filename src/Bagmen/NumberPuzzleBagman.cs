/*
 * Runs a pressure-plate arithmetic puzzle in one of two modes. In grid mode the player presses a
 * chain of adjacent plates from a Start plate to a Finish plate, and their numbers are summed. In
 * calculus mode number plates and sign plates are pressed in turn and applied left to right.
 * CreatePuzzle or CreatePuzzle_CalculusVersion sets the origin, the AddPuzzlePlate methods create
 * the plates, and RandomizeBitch sets the target; each press then reaches ButtonPressed, which
 * updates the total and calls ContinuePuzzle to raise the plates that may be pressed next. On the
 * non-client side, reaching Finish or using every number plate calls CheckSolution, which leads to
 * Victory (possibly an enemy summon before Open) or Fail. Render draws the numbers over goblets,
 * Update drives the timers, and OnInstruction replays the server's outcomes on clients.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SoG;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bagmen
{
    /// <summary>
    /// Grid mode keeps its plates in dv2xPressurePlates and calculus mode uses the four lxCalculus
    /// lists. Both modes share the total, the target, the goblets and the enemy-summon state.
    /// </summary>
    public class NumberPuzzleBagman : Bagman
    {
        /// <summary>
        /// Running result shown over the left goblet. It is a decimal, so calculus division keeps
        /// fractions: 3 / 4 gives 0.75.
        /// </summary>
        public decimal iTotalNumber;
        /// <summary>
        /// CheckSolution calls Victory only when the total equals this value. RandomizeBitch sets
        /// it, and Disable copies it into the total.
        /// </summary>
        public decimal iTargetNumber;
        /// <summary>
        /// Set by a Start press or by CreatePuzzle_CalculusVersion, and cleared when Finish is
        /// pressed. While false, ButtonPressed ignores every plate except Start.
        /// </summary>
        public bool bPuzzleActive;
        /// <summary>
        /// Open opens this gate when it is not null.
        /// </summary>
        public Gate xGateToOpen;
        /// <summary>
        /// Open adds this flag to CAS.Flags unless it is Null. When it is
        /// _SideQuest_Desert_OptionalMath_EndlessOpened, Victory also raises the endless
        /// difficulty.
        /// </summary>
        public FlagCodex.FlagID enFlagToSave;
        /// <summary>
        /// Open passes this to the trigger handler unless it is Null.
        /// </summary>
        public FlagCodex.FlagID enFlagToTrigger;
        /// <summary>
        /// Selects calculus mode in every method that branches on it; only
        /// CreatePuzzle_CalculusVersion sets it.
        /// </summary>
        public bool bCalculusVersion;
        /// <summary>
        /// The sign waiting for the next number. The value Start means a number was just used and a
        /// sign must come next. DepressAll sets it to Addition, so the first number of a run is
        /// added to a total of 0.
        /// </summary>
        public MathPressurePlate.MathType enCurrentCalculusModifier;

        /// <summary>
        /// Only stores the pixel origin for grid mode, so it must run before the AddPuzzlePlate
        /// calls that place plates relative to it. The puzzle becomes active only when the Start
        /// plate is pressed.
        /// </summary>
        public void CreatePuzzle(Vector2 v2TopLeft)
        {
            v2PuzzleTopLeft = v2TopLeft;
        }

        /// <summary>
        /// Calculus mode has no Start plate, so the puzzle is active at once. This must also run
        /// before any plates are added.
        /// </summary>
        public void CreatePuzzle_CalculusVersion(Vector2 v2TopLeft)
        {
            bCalculusVersion = true;
            v2PuzzleTopLeft = v2TopLeft;
            bPuzzleActive = true;
        }

        /// <summary>
        /// Grid-mode plates keyed by grid cell rather than by pixel. Enemy plates made by the enemy
        /// overload also go here in either mode, and Victory looks for them here.
        /// </summary>
        public Dictionary<Vector2, MathPressurePlate> dv2xPressurePlates = new Dictionary<Vector2, MathPressurePlate>();

        /// <summary>
        /// Calculus plates, filled by AddPuzzlePlate_Number and AddPuzzlePlate_Sign.
        /// </summary>
        public List<MathPressurePlate> lxCalculus_NumberPlates = new List<MathPressurePlate>();
        /// <summary>
        /// Plates used since the last DepressAll. ContinuePuzzle never raises a used plate again,
        /// and the answer is checked once every number plate is in the used list.
        /// </summary>
        public List<MathPressurePlate> lxCalculus_UsedNumberPlates = new List<MathPressurePlate>();
        public List<MathPressurePlate> lxCalculus_SignPlates = new List<MathPressurePlate>();
        public List<MathPressurePlate> lxCalculus_UsedSignPlates = new List<MathPressurePlate>();

        /// <summary>
        /// Pixel position of grid cell (0,0); each cell spans 34 by 21 pixels.
        /// </summary>
        public Vector2 v2PuzzleTopLeft;

        /// <summary>
        /// Read once in OnAdd as the sort Y of the digit renderer, so it must be set before the
        /// bagman is added.
        /// </summary>
        public float fFireSortYPosition;

        /// <summary>
        /// Flame clock for the left goblet. At 0 the total is hidden. Positive values count up each
        /// update from 1: 1 to 4 draw black at half size, 5 to 8 draw white, and higher values draw
        /// normally. Negative values count down from -1 as a fade-out and become 0 on reaching -12.
        /// </summary>
        public int iLeftFlameSpawnCounter;

        /// <summary>
        /// Enemies summoned after a victory that has enemy plates; when all are defeated, Update
        /// calls Open.
        /// </summary>
        public List<Enemy> lxSpawnedEnemies = new List<Enemy>();

        public DelegateRenderComponent delRender;

        /// <summary>
        /// The goblet positions are read in OnAdd to place the goblet sprites and in every Render
        /// call to place the digits.
        /// </summary>
        public Vector2 v2PosGobletCurrent;
        public Vector2 v2PosGobletTarget;
        /// <summary>
        /// Zero means there is no endless counter: Render skips the third number, and OnAdd neither
        /// loads the endless digits nor reads the level.
        /// </summary>
        public Vector2 v2PosGobletEndlessNumber = new Vector2(0, 0);

        /// <summary>
        /// Goblet under the running total. Its animation stays frozen until a Start press and is
        /// frozen again on failure.
        /// </summary>
        public SortedAnimated xLeftGoblet;
        /// <summary>
        /// Calculus failure delay, counted in updates. Fail sets it to 4 on the non-client side,
        /// any press while it runs resets it to 4, and when Update brings it to zero the plates are
        /// reset.
        /// </summary>
        public int iCalculusCompleteCooldown;

        /// <summary>
        /// Drawn as a three-digit number and recomputed from the session difficulty only in OnAdd.
        /// </summary>
        public int iEndlessLevel = 1;

        /// <summary>
        /// Enemy plates queued for summoning, in dictionary iteration order; a plate's index
        /// decides when it gets its beam.
        /// </summary>
        public List<MathPressurePlate> lxMonsterSpawnAt = new List<MathPressurePlate>();

        /// <summary>
        /// Beam sprites created for each queued plate; they switch to their closing animation when
        /// the enemies appear.
        /// </summary>
        public Dictionary<MathPressurePlate, List<SortedAnimated>> dxlxBeamEffects = new Dictionary<MathPressurePlate, List<SortedAnimated>>();
        /// <summary>
        /// Summon timeline clock: 0 means idle, 1 starts it, Update advances it, and it returns to
        /// 0 once the enemies appear.
        /// </summary>
        public int iMonsterSpawnCounter;

        /// <summary>
        /// Registers the digit renderer and creates both goblet sprites. The goblet positions, the
        /// sort Y and the endless position must all be set before this runs.
        /// </summary>
        public override void OnAdd()
        {
            delRender = new DelegateRenderComponent(Render);
            delRender.xTransform = new TransformComponent(new Vector2(1080, fFireSortYPosition));
            delRender._bResortHeight = true;
            Program.game.xRenderMaster.RegisterSortedRenderComponent(delRender);

            xLeftGoblet = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2PosGobletCurrent,
                new Animation(0, 1,
                CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Magic Numbers/Goblet"),
                new Vector2(11, 25), 4, 5, 23, 34, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault)));
            // Time warp 0 with no passed ticks holds the left goblet on its first frame until a
            // Start press sets the warp to 1.
            xLeftGoblet.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0;
            xLeftGoblet.xRenderComponent.AsAnimated().fPassedTicks = 0;

            // The target goblet is not kept in a field, so it animates from the start and is never
            // paused.
            Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2PosGobletTarget,
                new Animation(0, 1,
                CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Magic Numbers/Goblet"),
                new Vector2(11, 25), 4, 5, 23, 34, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault)));

            if (v2PosGobletEndlessNumber != Vector2.Zero)
            {
                for (int i = 0; i < 10; i++)
                {
                    // Loads each endless digit once at add time; the result is discarded, and
                    // Render loads the same paths again when drawing.
                    Texture2D _ = CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Magic Numbers/Endless/" + i);
                }
                // The cast applies to the stored value before the division, so the level is the
                // truncated difficulty halved with integer arithmetic: 7 gives 3.
                // IncreaseEndlessDifficulty adds 2 per win, which raises this by one the next time
                // OnAdd runs.
                iEndlessLevel = (int)Program.game.xGameSessionData.dsfArbitraryPersistentValues["CalculusDifficulty"] / 2;
            }

            // Loads the regular digits 0 to 9 the same way.
            for (int i = 0; i < 10; i++)
            {
                Texture2D _ = CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Magic Numbers/" + i);
            }
        }

        /// <summary>
        /// Sets iTargetNumber to a value reached by one random legal sequence of plates.
        /// CAS.RandomInLogic is used when no Random is passed, and a Random in the same state
        /// always yields the same target.
        /// </summary>
        public void RandomizeBitch(Random rand = null)
        {
            if (rand == null)
            {
                rand = CAS.RandomInLogic;
            }

            if (bCalculusVersion)
            {
                // Works on copies so the plate lists stay intact. Each chosen plate is removed
                // from its copy, so no plate is used twice.
                List<MathPressurePlate> lxSignPlates = lxCalculus_SignPlates.ToList();
                List<MathPressurePlate> lxNumberPlates = lxCalculus_NumberPlates.ToList();

                decimal dTotal = 0;

                // The first number seeds the total, and each sign then consumes one more distinct
                // number, applied left to right as ButtonPressed does. Example with numbers 2, 3,
                // 4 and signs plus and times: pick 3, times 4 gives 12, plus 2 gives 14.
                int iRand = rand.Next(lxNumberPlates.Count);
                dTotal += lxNumberPlates[iRand].byNumber;
                lxNumberPlates.RemoveAt(iRand);

                while (lxSignPlates.Count > 0)
                {
                    iRand = rand.Next(lxSignPlates.Count);
                    MathPressurePlate.MathType enType = lxSignPlates[iRand].enMathType;
                    lxSignPlates.RemoveAt(iRand);

                    iRand = rand.Next(lxNumberPlates.Count);
                    int iNumber = lxNumberPlates[iRand].byNumber;

                    if (enType == MathPressurePlate.MathType.Addition)
                    {
                        dTotal += iNumber;
                    }
                    else if (enType == MathPressurePlate.MathType.Subtraction)
                    {
                        dTotal -= iNumber;
                    }
                    else if (enType == MathPressurePlate.MathType.Division)
                    {
                        dTotal /= iNumber;
                    }
                    else if (enType == MathPressurePlate.MathType.Multiplication)
                    {
                        dTotal *= iNumber;
                    }

                    lxNumberPlates.RemoveAt(iRand);
                }

                iTargetNumber = dTotal;
            }
            else
            {
                // Builds the target by a random walk backwards from the Finish plate to the Start
                // plate, summing the numbers of the plates passed. The Finish and Start numbers
                // are not added, and the walk never revisits a cell.
                List<Vector2> lv2Positions = new List<Vector2>();
                iTargetNumber = 0;

                // If no Finish plate exists, the walk starts from cell (0,0).
                Vector2 v2CurrentPos = Vector2.Zero;
                foreach (KeyValuePair<Vector2, MathPressurePlate> kvpPair in dv2xPressurePlates)
                {
                    if (kvpPair.Value.enMathType == MathPressurePlate.MathType.Finish)
                    {
                        v2CurrentPos = kvpPair.Key;
                        break;
                    }
                }
                lv2Positions.Add(v2CurrentPos);

                while (true)
                {
                    List<MathPressurePlate> lxPlates = new List<MathPressurePlate>();
                    bool bStartFound = false;
                    // Checks the four cells given by directions 0 to 3. As soon as one holds the
                    // Start plate, Start becomes the only choice, so the walk ends as soon as
                    // Start is adjacent.
                    for (int i = 0; i < 4; i++)
                    {
                        Vector2 v2Pos = v2CurrentPos + Utility.AnimationDirectionToVector2(i);

                        if (!lv2Positions.Contains(v2Pos))
                        {
                            foreach (KeyValuePair<Vector2, MathPressurePlate> kvpPair in dv2xPressurePlates)
                            {
                                if (v2Pos == kvpPair.Key)
                                {
                                    lxPlates.Add(kvpPair.Value);

                                    if (kvpPair.Value.enMathType == MathPressurePlate.MathType.Start)
                                    {
                                        lxPlates.Clear();
                                        lxPlates.Add(kvpPair.Value);
                                        bStartFound = true;
                                        break;
                                    }

                                    break;
                                }
                            }
                        }

                        if (bStartFound)
                        {
                            break;
                        }
                    }

                    // A dead end: no unvisited neighbouring plate exists, so the walk is dropped
                    // and the whole randomization starts over with the target zeroed.
                    if (lxPlates.Count <= 0)
                    {
                        break;
                    }

                    // Example: Finish at (4,0), 5 at (3,0), 3 at (2,0), Start at (1,0). The walk
                    // adds 5, then 3 for a total of 8, then finds Start adjacent and returns with
                    // a target of 8.
                    MathPressurePlate xPlate = lxPlates[rand.Next(lxPlates.Count)];
                    if (xPlate.enMathType == MathPressurePlate.MathType.Start)
                    {
                        return;
                    }

                    iTargetNumber += xPlate.byNumber;
                    v2CurrentPos = xPlate.v2PuzzlePosition;
                    lv2Positions.Add(v2CurrentPos);
                }

                // Reached only after a dead end. It retries with the same Random, which has
                // advanced, so a different walk can be drawn.
                RandomizeBitch(rand);
            }
        }

        /// <summary>
        /// Draws up to three numbers as digit sprites: the running total over the left goblet, the
        /// target over the right goblet, and the zero-padded endless level when its position is
        /// set.
        /// </summary>
        public void Render(SpriteBatch spriteBatch)
        {
            // Five flame frames, each held for 4 in-game updates, cut from 14 by 24 pixel cells
            // laid side by side. The same source rectangle is used for every glyph.
            int iFrame = (int)(Program.game.xStateMaster.iInGameFrameUpdates / 4) % 5;
            Rectangle rec = new Rectangle(14 * iFrame, 0, 14, 24);

            float fWidth = 12;

            for (int i = 0; i < 3; i++)
            {
                // The total is hidden while the flame counter is 0, that is, before a Start press
                // or after a fade-out ends.
                if (iLeftFlameSpawnCounter == 0 && i == 0)
                {
                    continue;
                }

                if (i == 2 && v2PosGobletEndlessNumber == Vector2.Zero)
                {
                    continue;
                }

                float fAlpha = 1;
                float fScale = 1;
                Color cColor = Color.White;

                if (i == 0)
                {
                    if (iLeftFlameSpawnCounter < 0)
                    {
                        // Fade-out: a counter of -6 gives alpha 1 - 6/12 = 0.5 and scale 0.75,
                        // shrinking toward half size as the counter nears -12.
                        float fRealCounter = (-iLeftFlameSpawnCounter) / 12.0f;
                        fAlpha = 1 - fRealCounter;
                        fScale = 0.5f + 0.5f * fAlpha;
                    }
                    else if (iLeftFlameSpawnCounter <= 4)
                    {
                        // The first four updates after a start draw a half-size black silhouette.
                        cColor = Color.Black;
                        fScale = 0.5f;
                    }
                    else if (iLeftFlameSpawnCounter <= 8)
                    {
                        // Updates 5 to 8 restart the batch with the RenderAsWhite effect so the
                        // digits draw white. The matching End and plain Begin after the digit loop
                        // must stay paired with this, or later drawing would keep the effect.
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone,
                        Program.GetTheGame().dsxEffects["RenderAsWhite"].xEffect);
                    }
                }

                string sPath = "";
                string sDraw = "0";

                // The format 0.## shows at most two decimals: 14 appears as 14 and 1/3 as 0.33.
                // The display can therefore round while CheckSolution compares the full value.
                sDraw = iTotalNumber.ToString("0.##");

                Vector2 v2Position = v2PosGobletCurrent;

                if (i == 1)
                {
                    v2Position = v2PosGobletTarget;

                    sDraw = iTargetNumber.ToString("0.##");
                }
                else if (i == 2)
                {
                    v2Position = v2PosGobletEndlessNumber;

                    sDraw = iEndlessLevel.ToString();
                    // Pads to three digits, so level 7 is drawn as 007 using the endless digit set
                    // and the narrower 11-pixel spacing.
                    while (sDraw.Length < 3)
                        sDraw = "0" + sDraw;
                    sPath = "Endless/";
                    fWidth = 11;
                }

                // Centers the string on the goblet, 13 pixels up. With width 12, the two-character
                // 14 starts at 6 - 12 = -6. Each glyph is drawn with origin (7,24), the bottom
                // middle of its 14 by 24 cell.
                Vector2 v2DrawPos = v2Position + new Vector2(6 - fWidth * (sDraw.Length / 2.0f), -13);

                float fEditDotPos = 0;
                for (int j = 0; j < sDraw.Length; j++)
                {
                    char cReading = sDraw[j];
                    int iNumber;

                    // Each character is parsed on its own: digits map to their texture, and a
                    // minus sign to its own texture.
                    if (int.TryParse(cReading.ToString(), out iNumber))
                    {
                        spriteBatch.Draw(CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Magic Numbers/" + sPath + iNumber),
                            v2DrawPos + new Vector2(fWidth * j - fEditDotPos, 0) - CAS.Camera.v2TopLeft, rec,
                            cColor * fAlpha, 0, new Vector2(7, 24), fScale, SpriteEffects.None, 0);
                    }
                    else if (cReading == '-')
                    {
                        spriteBatch.Draw(CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Magic Numbers/Minus"),
                            v2DrawPos + new Vector2(fWidth * j - fEditDotPos, 0) - CAS.Camera.v2TopLeft, rec,
                            cColor * fAlpha, 0, new Vector2(7, 24), fScale, SpriteEffects.None, 0);
                    }
                    else
                    {
                        // Any other character, such as the decimal separator, draws the Dot
                        // texture 3 pixels left of its slot. Every glyph after it is pulled 6
                        // pixels left to close the gap.
                        spriteBatch.Draw(CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/MathPuzzle/Magic Numbers/Dot"),
                           v2DrawPos + new Vector2(fWidth * j - fEditDotPos - 3, 0) - CAS.Camera.v2TopLeft, rec,
                           cColor * fAlpha, 0, new Vector2(7, 24), fScale, SpriteEffects.None, 0);

                        fEditDotPos = 6;
                    }
                }

                if (i == 0)
                {
                    // Ends the white-effect batch opened above and restores plain alpha blending
                    // before the next number.
                    if (iLeftFlameSpawnCounter > 4 && iLeftFlameSpawnCounter <= 8)
                    {
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a grid plate at cell v2Position, 34 by 21 pixels per cell from v2PuzzleTopLeft,
        /// so cell (2,1) lands at v2PuzzleTopLeft + (68,21). Its collider is 24 by 13, inset by
        /// (6,7), on the given layer. Dictionary.Add throws if the cell already holds a plate.
        /// </summary>
        public void AddPuzzlePlate(Vector2 v2Position, MathPressurePlate.MathType enMathType, byte byNumber, int iCollisionLayer = 1)
        {
            MathPressurePlate xNew = (MathPressurePlate)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MathPressurePlate, v2PuzzleTopLeft + new Vector2(34, 21) * v2Position);
            Collider colNew = new BoxCollider((int)xNew.xTransform.v2Pos.X + 6, (int)xNew.xTransform.v2Pos.Y + 7, 24, 13);
            colNew.ibitLayers = iCollisionLayer;
            xNew.SetInfo(colNew, enMathType, byNumber);
            dv2xPressurePlates.Add(v2Position, xNew);
            xNew.xBag = this;
            xNew.v2PuzzlePosition = v2Position;

            // Every plate except Start begins pressed down and locked, so only Start can be used
            // until ContinuePuzzle raises neighbours.
            if (enMathType != MathPressurePlate.MathType.Start)
            {
                xNew.xRenderComponent.SwitchAnimation(2);
                xNew.xNumberEffect.xRenderComponent.AsAnimated().SwitchAnimation(4);
                xNew.bPressed = true;
            }
        }

        /// <summary>
        /// Enemy plate: holds an enemy type for Victory to summon, is stored in the grid
        /// dictionary, and is always created pressed down.
        /// </summary>
        public void AddPuzzlePlate(Vector2 v2Position, EnemyCodex.EnemyTypes enEnemyType, int iCollisionLayer = 1)
        {
            MathPressurePlate xNew = (MathPressurePlate)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MathPressurePlate, v2PuzzleTopLeft + new Vector2(34, 21) * v2Position);
            Collider colNew = new BoxCollider((int)xNew.xTransform.v2Pos.X + 6, (int)xNew.xTransform.v2Pos.Y + 7, 24, 13);
            colNew.ibitLayers = iCollisionLayer;
            xNew.SetInfo(colNew, enEnemyType);
            dv2xPressurePlates.Add(v2Position, xNew);
            xNew.xBag = this;
            xNew.v2PuzzlePosition = v2Position;

            xNew.xRenderComponent.SwitchAnimation(2);
            xNew.xNumberEffect.xRenderComponent.AsAnimated().SwitchAnimation(4);
            xNew.bPressed = true;
        }

        /// <summary>
        /// Calculus number plate, left in its default state and kept out of the grid dictionary.
        /// </summary>
        public void AddPuzzlePlate_Number(Vector2 v2Position, byte byNumber, int iCollisionLayer = 1)
        {
            MathPressurePlate xNew = (MathPressurePlate)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MathPressurePlate,
                v2PuzzleTopLeft + new Vector2(34, 21) * v2Position);
            Collider colNew = new BoxCollider((int)xNew.xTransform.v2Pos.X + 6, (int)xNew.xTransform.v2Pos.Y + 7, 24, 13);
            colNew.ibitLayers = iCollisionLayer;
            xNew.SetInfo(colNew, MathPressurePlate.MathType.Number, byNumber);
            lxCalculus_NumberPlates.Add(xNew);
            xNew.xBag = this;
            xNew.v2PuzzlePosition = v2Position;
        }

        /// <summary>
        /// Calculus sign plate with number 0. It starts pressed down because a number must come
        /// first.
        /// </summary>
        public void AddPuzzlePlate_Sign(Vector2 v2Position, MathPressurePlate.MathType enMathType, int iCollisionLayer = 1)
        {
            MathPressurePlate xNew = (MathPressurePlate)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.MathPressurePlate,
                v2PuzzleTopLeft + new Vector2(34, 21) * v2Position);
            Collider colNew = new BoxCollider((int)xNew.xTransform.v2Pos.X + 6, (int)xNew.xTransform.v2Pos.Y + 7, 24, 13);
            colNew.ibitLayers = iCollisionLayer;
            xNew.SetInfo(colNew, enMathType, 0);
            lxCalculus_SignPlates.Add(xNew);
            xNew.xBag = this;
            xNew.v2PuzzlePosition = v2Position;

            xNew.xRenderComponent.SwitchAnimation(2);
            xNew.xNumberEffect.xRenderComponent.AsAnimated().SwitchAnimation(4);
            xNew.bPressed = true;
        }

        /// <summary>
        /// Raises the plates that may be pressed next and locks the rest. In calculus mode it
        /// alternates between unused sign plates and unused number plates. In grid mode it offers
        /// the neighbours of v2Position whose number effect shows animation 4, and fails the run
        /// when there are none.
        /// </summary>
        public void ContinuePuzzle(Vector2 v2Position)
        {
            if (bCalculusVersion)
            {
                if (enCurrentCalculusModifier == MathPressurePlate.MathType.Start)
                {
                    // A number was just used: raise every unused sign and lock every number still
                    // up.
                    for (int i = 0; i < lxCalculus_SignPlates.Count; i++)
                    {
                        if (!lxCalculus_UsedSignPlates.Contains(lxCalculus_SignPlates[i]))
                        {
                            lxCalculus_SignPlates[i].bPressed = false;
                            lxCalculus_SignPlates[i].xRenderComponent.SwitchAnimation(3);
                            lxCalculus_SignPlates[i].xNumberEffect.xRenderComponent.AsAnimated().SwitchAnimation(3);
                        }
                    }

                    foreach (MathPressurePlate xPlate in lxCalculus_NumberPlates)
                    {
                        if (!xPlate.bPressed)
                        {
                            xPlate.bPressed = true;
                            xPlate.xRenderComponent.SwitchAnimation(2);
                            xPlate.xNumberEffect.xRenderComponent.AsAnimated().SwitchAnimation(4);
                        }
                    }
                }
                else
                {
                    // A sign is pending: raise every unused number and lock the signs.
                    for (int i = 0; i < lxCalculus_NumberPlates.Count; i++)
                    {
                        if (!lxCalculus_UsedNumberPlates.Contains(lxCalculus_NumberPlates[i]))
                        {
                            lxCalculus_NumberPlates[i].bPressed = false;
                            lxCalculus_NumberPlates[i].xRenderComponent.SwitchAnimation(3);
                            lxCalculus_NumberPlates[i].xNumberEffect.xRenderComponent.AsAnimated().SwitchAnimation(3);
                        }
                    }

                    foreach (MathPressurePlate xPlate in lxCalculus_SignPlates)
                    {
                        if (!xPlate.bPressed)
                        {
                            xPlate.bPressed = true;
                            xPlate.xRenderComponent.SwitchAnimation(2);
                            xPlate.xNumberEffect.xRenderComponent.AsAnimated().SwitchAnimation(4);
                        }
                    }
                }

                // Calculus mode never fails here; ButtonPressed checks the result once all numbers
                // are used.
                return;
            }

            List<MathPressurePlate> lxPlates = new List<MathPressurePlate>();
            bool bFinishFound = false;
            // An eligible Finish neighbour replaces every other choice, so the run must end there
            // as soon as Finish is adjacent.
            for (int i = 0; i < 4; i++)
            {
                Vector2 v2Pos = v2Position + Utility.AnimationDirectionToVector2(i);

                foreach (KeyValuePair<Vector2, MathPressurePlate> kvpPair in dv2xPressurePlates)
                {
                    if (v2Pos == kvpPair.Key)
                    {
                        if (kvpPair.Value.xNumberEffect.xRenderComponent.AsAnimated().iActiveAnimation == 4)
                        {
                            lxPlates.Add(kvpPair.Value);

                            if (kvpPair.Value.enMathType == MathPressurePlate.MathType.Finish)
                            {
                                lxPlates.Clear();
                                lxPlates.Add(kvpPair.Value);
                                bFinishFound = true;
                                break;
                            }
                        }

                        break;
                    }
                }

                if (bFinishFound)
                {
                    break;
                }
            }

            // Locks first and raises second: every other plate still up is pressed down before the
            // chosen plates are raised, so only the chosen plates stay up.
            foreach (MathPressurePlate xPlate in dv2xPressurePlates.Values)
            {
                if (!xPlate.bPressed && !lxPlates.Contains(xPlate))
                {
                    xPlate.bPressed = true;
                    xPlate.xRenderComponent.SwitchAnimation(2);
                    xPlate.xNumberEffect.xRenderComponent.AsAnimated().SwitchAnimation(4);
                }
            }

            foreach (MathPressurePlate xPlate in lxPlates)
            {
                xPlate.bPressed = false;
                xPlate.xRenderComponent.SwitchAnimation(3);
                xPlate.xNumberEffect.xRenderComponent.AsAnimated().SwitchAnimation(3);
            }

            // No eligible neighbour means the path is stuck, which fails the run.
            if (lxPlates.Count == 0)
            {
                Fail();
            }
        }

        /// <summary>
        /// Handles a press from any plate of this puzzle; during play this is the only place the
        /// total changes.
        /// </summary>
        public void ButtonPressed(MathPressurePlate xPlate)
        {
            // During the calculus failure delay every press is swallowed and restarts the delay,
            // so the reset waits until 4 updates pass with no press.
            if (iCalculusCompleteCooldown > 0)
            {
                iCalculusCompleteCooldown = 4;
                return;
            }

            // Set only inside PressButtons, so presses made there change no puzzle state.
            if (bIgnorePress)
                return;

            // Start works even when the puzzle is inactive. It seeds the total with its own
            // number, starts the goblet animation and the flame intro, and raises its neighbours.
            if (xPlate.enMathType == MathPressurePlate.MathType.Start)
            {
                xLeftGoblet.xRenderComponent.AsAnimated().fAnimationTimeWarp = 1;
                bPuzzleActive = true;
                iTotalNumber = xPlate.byNumber;
                iLeftFlameSpawnCounter = 1;
                xPlate.Press();
                ContinuePuzzle(xPlate.v2PuzzlePosition);
                return;
            }
            if (!bPuzzleActive)
            {
                return;
            }
            if (bCalculusVersion)
            {
                // The first number of a calculus run restarts the total at 0 and the flame intro.
                // DepressAll has set the pending sign to Addition, so that number is added to 0.
                if (lxCalculus_UsedNumberPlates.Count == 0)
                {
                    xLeftGoblet.xRenderComponent.AsAnimated().fAnimationTimeWarp = 1;
                    bPuzzleActive = true;
                    iTotalNumber = 0;
                    iLeftFlameSpawnCounter = 1;
                }
            }

            bool bPowered = false;
            if (!bCalculusVersion)
            {
                // Grid mode accepts the press only if at least one of the four neighbouring cells
                // holds a plate with bPressed set; otherwise it returns without pressing.
                for (int i = 0; i < 4; i++)
                {
                    Vector2 v2Pos = xPlate.v2PuzzlePosition + Utility.AnimationDirectionToVector2(i);

                    foreach (KeyValuePair<Vector2, MathPressurePlate> kvpPair in dv2xPressurePlates)
                    {
                        if (v2Pos == kvpPair.Key)
                        {
                            if (kvpPair.Value.bPressed)
                            {
                                bPowered = true;
                                break;
                            }

                            break;
                        }
                    }

                    if (bPowered)
                    {
                        break;
                    }
                }
            }
            else
            {
                bPowered = true;
            }

            if (!bPowered)
            {
                return;
            }

            // Finish ends the run. The outcome is decided only on the non-client side, and clients
            // learn it through OnInstruction.
            if (xPlate.enMathType == MathPressurePlate.MathType.Finish)
            {
                bPuzzleActive = false;
                xPlate.Press();
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    CheckSolution();
                }
                return;
            }

            xPlate.Press();

            if (bCalculusVersion)
            {
                // The pending sign is applied with this plate's number: total 12, pending Addition
                // and number 2 give 14. Start is then stored, so a sign is expected next.
                if (enCurrentCalculusModifier != MathPressurePlate.MathType.Start)
                {
                    if (enCurrentCalculusModifier == MathPressurePlate.MathType.Addition)
                    {
                        iTotalNumber += xPlate.byNumber;
                    }
                    else if (enCurrentCalculusModifier == MathPressurePlate.MathType.Multiplication)
                    {
                        iTotalNumber *= xPlate.byNumber;
                    }
                    else if (enCurrentCalculusModifier == MathPressurePlate.MathType.Division)
                    {
                        iTotalNumber /= xPlate.byNumber;
                    }
                    else if (enCurrentCalculusModifier == MathPressurePlate.MathType.Subtraction)
                    {
                        iTotalNumber -= xPlate.byNumber;
                    }

                    lxCalculus_UsedNumberPlates.Add(xPlate);
                    enCurrentCalculusModifier = MathPressurePlate.MathType.Start;
                }
                else
                {
                    // A sign plate only records the operation to apply to the next number.
                    enCurrentCalculusModifier = xPlate.enMathType;
                    lxCalculus_UsedSignPlates.Add(xPlate);
                }

                // With every number used the expression is complete. The check runs only on the
                // non-client side, and no plates are raised.
                if (lxCalculus_UsedNumberPlates.Count == lxCalculus_NumberPlates.Count)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        CheckSolution();
                    }
                    return;
                }
            }
            else
            {
                // Grid mode simply adds the plate's number.
                iTotalNumber += xPlate.byNumber;
            }

            ContinuePuzzle(xPlate.v2PuzzlePosition);
        }

        /// <summary>
        /// Returns the plates to their waiting state. In calculus mode every sign is locked down
        /// and every number is released for a fresh expression. In grid mode every plate except
        /// Start is locked down and Start is released.
        /// </summary>
        public void DepressAll()
        {
            if (bCalculusVersion)
            {
                foreach (MathPressurePlate xPlate in lxCalculus_SignPlates)
                {
                    // Keeps animation 2 if it is already showing; otherwise plays animation 1.
                    if (xPlate.xRenderComponent.iActiveAnimation != 2)
                    {
                        xPlate.xRenderComponent.SwitchAnimation(1);
                    }
                    xPlate.xNumberEffect.xRenderComponent.AsAnimated().SwitchAnimation(4);
                    xPlate.bPressed = true;
                }

                foreach (MathPressurePlate xPlate in lxCalculus_NumberPlates)
                {
                    xPlate.Depress();
                }
                // Clears usage so ContinuePuzzle and the completion count start from zero.
                lxCalculus_UsedNumberPlates.Clear();
                lxCalculus_UsedSignPlates.Clear();

                enCurrentCalculusModifier = MathPressurePlate.MathType.Addition;
            }
            else
            {
                foreach (MathPressurePlate xPlate in dv2xPressurePlates.Values)
                {
                    if (xPlate.enMathType != MathPressurePlate.MathType.Start)
                    {
                        if (xPlate.xRenderComponent.iActiveAnimation != 2)
                        {
                            xPlate.xRenderComponent.SwitchAnimation(1);
                        }
                        xPlate.xNumberEffect.xRenderComponent.AsAnimated().SwitchAnimation(4);
                        xPlate.bPressed = true;
                    }
                    else
                    {
                        xPlate.Depress();
                    }
                }
            }
        }

        /// <summary>
        /// True only while PressButtons runs.
        /// </summary>
        bool bIgnorePress;
        /// <summary>
        /// Presses the grid plates at the given cells as a scripted action, and any ButtonPressed
        /// call during the loop returns early. A cell with no plate throws KeyNotFoundException.
        /// </summary>
        public void PressButtons(params Vector2[] av2)
        {
            bIgnorePress = true;
            foreach (Vector2 v2 in av2)
            {
                dv2xPressurePlates[v2].Press();
            }
            bIgnorePress = false;
        }

        /// <summary>
        /// Exact decimal comparison. RandomizeBitch builds the target with the same operations, so
        /// pressing numbers and signs in that order reproduces it digit for digit. Another order
        /// may not: with numbers 1, 3, 3 and signs times and divide, 3 * 1 / 3 gives a target of 1,
        /// but 1 / 3 * 3 gives 0.9999999999999999999999999999 and fails.
        /// </summary>
        public void CheckSolution()
        {
            if (iTargetNumber == iTotalNumber)
            {
                Victory();
                return;
            }

            Fail();
        }

        /// <summary>
        /// Shows the puzzle as solved without running it. The flame counter is set well past the
        /// intro so the total draws normally, the total copies the target so both goblets match,
        /// and Start and calculus number plates are locked down.
        /// </summary>
        public void Disable()
        {
            iLeftFlameSpawnCounter = 100;
            iTotalNumber = iTargetNumber;
            xLeftGoblet.xRenderComponent.AsAnimated().fAnimationTimeWarp = 1;

            foreach (MathPressurePlate xPlate in dv2xPressurePlates.Values)
            {
                if (xPlate.enMathType == MathPressurePlate.MathType.Start)
                {
                    xPlate.xRenderComponent.SwitchAnimation(2);
                    xPlate.xNumberEffect.xRenderComponent.AsAnimated().SwitchAnimation(4);
                    xPlate.bPressed = true;
                }
            }

            foreach (MathPressurePlate xPlate in lxCalculus_NumberPlates)
            {
                xPlate.xRenderComponent.SwitchAnimation(2);
                xPlate.xNumberEffect.xRenderComponent.AsAnimated().SwitchAnimation(4);
                xPlate.bPressed = true;
            }
        }

        /// <summary>
        /// Raises the shared session difficulty by 2 on every machine. A client also raises its
        /// local player's stored value, but only while it matched the session value. The non-client
        /// side copies the session value to the local player, and a server sends instruction 4 so
        /// clients do the same.
        /// </summary>
        public void IncreaseEndlessDifficulty()
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client &&
                Program.game.xGameSessionData.dsfArbitraryPersistentValues["CalculusDifficulty"] == CAS.LocalPlayer.dsfArbitraryPersistentCharacterValues["CalculusDifficulty"])
            {
                CAS.LocalPlayer.dsfArbitraryPersistentCharacterValues["CalculusDifficulty"] += 2;
            }
            Program.game.xGameSessionData.dsfArbitraryPersistentValues["CalculusDifficulty"] += 2;
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                CAS.LocalPlayer.dsfArbitraryPersistentCharacterValues["CalculusDifficulty"] = Program.game.xGameSessionData.dsfArbitraryPersistentValues["CalculusDifficulty"];
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    SendNetworkInstruction(4);
                }
            }
        }

        /// <summary>
        /// On the endless puzzle, raises the difficulty first. Enemy plates whose number effect
        /// shows animation 1 are queued and the summon timeline starts; Open then waits for the
        /// summoned enemies to be defeated instead of running now.
        /// </summary>
        public void Victory()
        {
            if (enFlagToSave == FlagCodex.FlagID._SideQuest_Desert_OptionalMath_EndlessOpened)
            {
                IncreaseEndlessDifficulty();
            }

            bool bEnemiesIncoming = false;
            foreach (MathPressurePlate xPlate in dv2xPressurePlates.Values)
            {
                if (xPlate.enMathType == MathPressurePlate.MathType.Enemy && xPlate.xNumberEffect.xRenderComponent.AsAnimated().iActiveAnimation == 1)
                {
                    lxMonsterSpawnAt.Add(xPlate);
                    dxlxBeamEffects.Add(xPlate, new List<SortedAnimated>());
                    bEnemiesIncoming = true;
                    iMonsterSpawnCounter = 1;
                }
            }

            if (bEnemiesIncoming)
            {
                // Clients queue the same plates from instruction 2, so the beams play everywhere
                // while only the non-client side spawns enemies.
                SendNetworkInstruction(2);
                return;
            }

            Open();
        }

        /// <summary>
        /// Plays the fanfare, then opens the gate, saves the flag and fires the trigger, each only
        /// when set. A server forwards this to clients as instruction 0, and clients running it
        /// from that instruction do not forward it again.
        /// </summary>
        public virtual void Open()
        {
            Program.game.xSoundSystem.PlayInterfaceCue("puzzle_solved_fanfare");
            if (xGateToOpen != null)
            {
                xGateToOpen.Open();
            }
            if (enFlagToSave != FlagCodex.FlagID.Null)
            {
                CAS.Flags.Add(enFlagToSave);
            }
            if (enFlagToTrigger != FlagCodex.FlagID.Null)
            {
                Program.game._Trigger_HandleTriggerEvent(enFlagToTrigger);
            }
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(0);
            }
        }

        /// <summary>
        /// Grid mode resets at once: the plates return to waiting, the flame fades out, the goblet
        /// freezes and the total returns to 0. Calculus mode only starts the 4-update delay on the
        /// non-client side, and Update does the reset when it runs out.
        /// </summary>
        public virtual void Fail()
        {
            Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
            if (!bCalculusVersion)
            {
                DepressAll();
                iLeftFlameSpawnCounter = -1;
                xLeftGoblet.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0;
                xLeftGoblet.xRenderComponent.AsAnimated().fPassedTicks = 0;
                iTotalNumber = 0;
            }
            else
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    iCalculusCompleteCooldown = 4;
                }
            }
            // Clients replay the failure sound and the grid reset through instruction 1.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(1);
            }
        }

        /// <summary>
        /// Replays the server's decisions on a client: 0 opens, 1 fails, 2 queues the enemy summon
        /// as Victory does, 3 performs the calculus reset that Update does when the delay ends, and
        /// 4 raises the endless difficulty. Other IDs are ignored.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Open();
            }
            else if (byInstructionID == 1)
            {
                Fail();
            }
            else if (byInstructionID == 2)
            {
                foreach (MathPressurePlate xPlate in dv2xPressurePlates.Values)
                {
                    if (xPlate.enMathType == MathPressurePlate.MathType.Enemy && xPlate.xNumberEffect.xRenderComponent.AsAnimated().iActiveAnimation == 1)
                    {
                        lxMonsterSpawnAt.Add(xPlate);
                        iMonsterSpawnCounter = 1;
                        dxlxBeamEffects.Add(xPlate, new List<SortedAnimated>());
                    }
                }
            }
            else if (byInstructionID == 3)
            {
                DepressAll();
                iLeftFlameSpawnCounter = -1;
                xLeftGoblet.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0;
                xLeftGoblet.xRenderComponent.AsAnimated().fPassedTicks = 0;
            }
            else if (byInstructionID == 4)
            {
                IncreaseEndlessDifficulty();
            }
        }

        /// <summary>
        /// Runs once per update. It counts down the calculus failure delay, advances the summon
        /// timeline, steps the flame counter and, on the non-client side, watches the summoned
        /// enemies.
        /// </summary>
        public override void Update()
        {
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (iCalculusCompleteCooldown > 0)
                {
                    // Pre-decrement, so the reset runs on the update that brings the delay from 1
                    // to 0.
                    if (--iCalculusCompleteCooldown == 0)
                    {
                        DepressAll();
                        iLeftFlameSpawnCounter = -1;
                        xLeftGoblet.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0;
                        xLeftGoblet.xRenderComponent.AsAnimated().fPassedTicks = 0;
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            SendNetworkInstruction(3);
                        }
                    }
                }
            }

            if (iMonsterSpawnCounter > 0)
            {
                // The counter rises before the checks, so with 12 updates per step plate k gets
                // its beam at count 12k + 10: 10, 22, 34 and so on.
                iMonsterSpawnCounter++;
                int iDelay = 12;
                if (iMonsterSpawnCounter % iDelay == 10)
                {
                    // Count 22 gives index 22 / 12 = 1, the second queued plate.
                    int iReferenceIndex = iMonsterSpawnCounter / iDelay;

                    if (iReferenceIndex < lxMonsterSpawnAt.Count)
                    {
                        MathPressurePlate xPlate = lxMonsterSpawnAt[iReferenceIndex];

                        Dictionary<ushort, Animation> duhBeam1 = new Dictionary<ushort, Animation>();
                        duhBeam1[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Effects/Spawn/Math/BeamBot"), new Vector2(16, 5), 3, 8, 33, 8, 0, 0, 17, Animation.LoopSettings.Clamp
                            , Animation.CancelOptions.UseAnimationDefault,
                            true,
                            false,
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)));
                        duhBeam1[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Effects/Spawn/Math/BeamBot"), new Vector2(16, 5), 3, 2, 33, 8, 264, 0, 17, Animation.LoopSettings.Looping
                            , Animation.CancelOptions.UseAnimationDefault, true, false);
                        duhBeam1[2] = new Animation(2, 1, CAS.RegionContent.Load<Texture2D>("Effects/Spawn/Math/BeamBot"), new Vector2(16, 5), 3, 17, 33, 8, 0, 0, 17, Animation.LoopSettings.Clamp
                            , Animation.CancelOptions.UseAnimationDefault,
                            true,
                            false,
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 11)));

                        Dictionary<ushort, Animation> duhBeam2 = new Dictionary<ushort, Animation>();
                        duhBeam2[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Effects/Spawn/Math/Beam"), new Vector2(16, 29), 3, 8, 33, 29, 0, 0, 17, Animation.LoopSettings.Clamp
                            , Animation.CancelOptions.UseAnimationDefault,
                            true,
                            false,
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)));
                        duhBeam2[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Effects/Spawn/Math/Beam"), new Vector2(16, 29), 3, 2, 33, 29, 264, 0, 17, Animation.LoopSettings.Looping
                            , Animation.CancelOptions.UseAnimationDefault, true, false);
                        duhBeam2[2] = new Animation(2, 1, CAS.RegionContent.Load<Texture2D>("Effects/Spawn/Math/Beam"), new Vector2(16, 29), 3, 17, 33, 29, 0, 0, 17, Animation.LoopSettings.Clamp
                            , Animation.CancelOptions.UseAnimationDefault,
                            true,
                            false,
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 11)));

                        SortedAnimated xLeftBeamEnd = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xPlate.xTransform.v2Pos + new Vector2(18, 20), 0, duhBeam1));
                        xLeftBeamEnd.xRenderComponent.fVirtualHeight = 4;
                        dxlxBeamEffects[xPlate].Add(xLeftBeamEnd);

                        // Ten beam segments are stacked 29 pixels apart above the end piece, at
                        // offsets -5, -34 and so on up to -266.
                        for (int j = 0; j < 10; j++)
                        {
                            SortedAnimated xLeftBeam = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xPlate.xTransform.v2Pos + new Vector2(18, 20), 0, duhBeam2));
                            xLeftBeam.xRenderComponent.v2OffsetRenderPos.Y = -5 - 29 * j;
                            xLeftBeam.xRenderComponent.fVirtualHeight = 4;
                            dxlxBeamEffects[xPlate].Add(xLeftBeam);
                        }

                        Program.game.xSoundSystem.PlayCue("MathPuzzleSummonBeam", xPlate.xTransform.v2Pos + new Vector2(12, 15));
                    }
                }

                // Each plate's number effect switches to animation 10 sixteen updates after its
                // beam, at counts 26, 38, 50 and so on.
                int iMakeMonsterAppear = iMonsterSpawnCounter - 16;
                if (iMakeMonsterAppear > 0 && iMakeMonsterAppear % iDelay == 10)
                {
                    int iReferenceIndex = iMakeMonsterAppear / iDelay;

                    if (iReferenceIndex < lxMonsterSpawnAt.Count)
                    {
                        MathPressurePlate xPlate = lxMonsterSpawnAt[iReferenceIndex];
                        xPlate.xNumberEffect.xRenderComponent.AsAnimated().SwitchAnimation(10);
                    }
                }

                // From count 30, every 10 updates the camera shakes harder as more beams are up.
                // With 3 plates, count 30 gives 20 + 2 * 5 = 30 and count 60 gives 20 + 3 * 5 =
                // 35.
                if (iMonsterSpawnCounter % 10 == 0 && iMonsterSpawnCounter > 26)
                {
                    int iIndex = Math.Min(lxMonsterSpawnAt.Count, iMonsterSpawnCounter / iDelay);
                    CAS.Camera.SetShake((20 + iIndex * 5));
                }

                // The summon ends 50 updates after the last step: count 86 with 3 plates. Number
                // effects are hidden, beams switch to their closing animation, and the non-client
                // side spawns each enemy at the plate position plus (18,10).
                if (iMonsterSpawnCounter == iDelay * lxMonsterSpawnAt.Count + 50)
                {
                    foreach (MathPressurePlate xPlate in lxMonsterSpawnAt)
                    {
                        xPlate.xNumberEffect.xRenderComponent.fAlpha = 0;

                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            Enemy xEnemy = Program.game._EntityMaster_AddEnemy(xPlate.enEnemyToSpawn, (xPlate.xTransform.v2Pos + new Vector2(18, 10)));
                            lxSpawnedEnemies.Add(xEnemy);
                        }

                        foreach (SortedAnimated xBeam in dxlxBeamEffects[xPlate])
                        {
                            xBeam.xRenderComponent.AsAnimated().SwitchAnimation(2);
                        }
                    }

                    iMonsterSpawnCounter = 0;
                }
            }

            // The flame intro counts up without limit. The fade-out counts down from -1 and
            // becomes 0 on reaching -12, which hides the total.
            if (iLeftFlameSpawnCounter > 0)
            {
                iLeftFlameSpawnCounter++;
            }
            if (iLeftFlameSpawnCounter < 0)
            {
                if (--iLeftFlameSpawnCounter == -12)
                {
                    iLeftFlameSpawnCounter = 0;
                }
            }

            // Clients stop here and open through instruction 0 from the server.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            // Defeated enemies are removed with the index stepped back so the next one is not
            // skipped. Once the list empties the puzzle opens, and because the list stays empty
            // afterwards this runs once per summon.
            if (lxSpawnedEnemies.Count > 0)
            {
                for (int i = 0; i < lxSpawnedEnemies.Count; i++)
                {
                    if (lxSpawnedEnemies[i].bDefeated)
                    {
                        lxSpawnedEnemies.RemoveAt(i--);
                    }
                }

                if (lxSpawnedEnemies.Count == 0)
                {
                    Open();
                }
            }
        }
    }
}

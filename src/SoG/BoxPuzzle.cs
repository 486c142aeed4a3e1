/*
 * Runs a sliding-box puzzle on a grid of iPuzzleWidthInSquares by iPuzzleHeightInSquares cells,
 * with box positions kept in grid units. Each push goes onto a move stack through RecordMove, and
 * a push that exactly reverses the last one removes that entry instead of adding one. Reset
 * rewinds the stack one move at a time: it starts a reverse push and stores it in xCurrentBraidy,
 * and Update keeps calling Reset each frame until the box stops. PuzzleChanged tests every rune
 * cell for a resting box with the matching iKeyBlock, and Solve sets bSolved and fires xReward. On
 * network clients Update rebuilds grid positions from world positions.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class BoxPuzzle : IPuzzle
    {
        /// <summary>
        /// Valid X grid coordinates are 0 to width minus 1; IsSpotAvailable and GetBlockOnPosition
        /// reject anything outside that range.
        /// </summary>
        public int iPuzzleWidthInSquares;
        public int iPuzzleHeightInSquares;
        public Vector2 v2BlockSize;
        public List<PuzzleBox> lxBoxes = new List<PuzzleBox>();
        /// <summary>
        /// Maps a grid cell to the iKeyBlock value that a box resting there must carry for the
        /// puzzle to count as solved.
        /// </summary>
        public Dictionary<Vector2, int> dv2iRunePositions = new Dictionary<Vector2, int>();
        public Vector2 v2TopLeftCornerInWorld;
        public IPuzzleReward xReward;
        /// <summary>
        /// Key is an index into lxBoxes and value is that box's solved grid cell; SetAsSolved skips
        /// keys at or past the list's count.
        /// </summary>
        public Dictionary<int, Vector2> div2SolvedPositions = new Dictionary<int, Vector2>();
        /// <summary>
        /// Used as a stack: Reset always undoes the last entry first.
        /// </summary>
        public List<RecordedMove> lxRecordedMoves = new List<RecordedMove>();
        public BoxPuzzleAidRenderer xPuzzleAidRenderer;
        public Vector2[] neutralblocks;
        public Vector2[] stopblocks;
        public Vector2[] runeblocks;

        public class RecordedMove
        {
            public PuzzleBox xMovedBox;
            public Vector2 v2DirMoved;
            public RecordedMove(PuzzleBox xMovedBox, Vector2 v2DirMoved)
            {
                this.xMovedBox = xMovedBox;
                this.v2DirMoved = v2DirMoved;
            }
        }

        public BoxPuzzle()
        {
            xPuzzleAidRenderer = new BoxPuzzleAidRenderer(this);
            Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(xPuzzleAidRenderer);
            
        }

        /// <summary>
        /// Example: box A pushed by (1,0) and then by (-1,0) cancels out, so the second call pops
        /// the first entry and the stack ends as it was before both pushes.
        /// </summary>
        public void RecordMove(PuzzleBox xBox, Vector2 v2Dir)
        {
            //check if its undo
            if (lxRecordedMoves.Count > 0 && lxRecordedMoves[lxRecordedMoves.Count-1].xMovedBox == xBox && lxRecordedMoves[lxRecordedMoves.Count-1].v2DirMoved == -v2Dir)
            {
                //It's an undo
                lxRecordedMoves.RemoveAt(lxRecordedMoves.Count - 1);
                return;
            }

            
            lxRecordedMoves.Add(new RecordedMove(xBox, v2Dir));
        }

        /// <summary>
        /// Unlike Solve, this sets bSolved without calling xReward; it only snaps the listed boxes
        /// onto their solved cells.
        /// </summary>
        public override void SetAsSolved()
        {
            bSolved = true;

            //Set positions of boxes so that they are where they should be when solved
            foreach(KeyValuePair<int, Vector2> kvp in div2SolvedPositions)
            {
                if (lxBoxes.Count > kvp.Key)
                {
                    lxBoxes[kvp.Key].v2PosInPuzzle = kvp.Value;
                    lxBoxes[kvp.Key].AdjustPosition();

                    // Only boxes with a non-negative iKeyBlock switch to animation 2.
                    if (lxBoxes[kvp.Key].iKeyBlock >= 0)
                    {
                        lxBoxes[kvp.Key].xRenderComponent.SwitchAnimation(2);
                    }
                }
            }
        }

        /// <summary>
        /// Counts rewinds started while iResetCooldown was still running, and drives both the
        /// rewind speed and the ghost trail.
        /// </summary>
        public int iMovesInARow = 0;
        /// <summary>
        /// Set to 5 on every frame of a running rewind and counted down by Update; when it hits
        /// zero, iMovesInARow goes back to 0.
        /// </summary>
        public int iResetCooldown = 0;
        /// <summary>
        /// Does nothing once solved. When no rewind is running it starts reversing the top move and
        /// returns; when one is running it keeps the cooldown alive, draws the trail, and pops the
        /// move once the box stops.
        /// </summary>
        public override void Reset()
        {
            if (bSolved)
                return;
            if (lxRecordedMoves.Count > 0 )
            {
                if (xCurrentBraidy == null)
                {
                    //Get speed of braiding
                    float fSpeedIncrease = iMovesInARow * 0.25f;
                    // Speed is 1 + 0.25 per move in a row, with a jump past 2.5: 4 in a row gives
                    // 2, 10 gives 3.5, and 11 gives 2.75, which becomes 5, so speed 6.
                    if( fSpeedIncrease > 2.5f )
                        fSpeedIncrease = 5f;


                    // The entry stays on the stack until the box has stopped, which is why the pop
                    // happens in the else branch.
                    xCurrentBraidy = lxRecordedMoves[lxRecordedMoves.Count - 1];
                    xCurrentBraidy.xMovedBox.fMoveSpeed = 1f + fSpeedIncrease;
                    xCurrentBraidy.xMovedBox.StartPush(-xCurrentBraidy.v2DirMoved, false);

                    // A nonzero cooldown means the previous rewind ended less than 5 Update frames
                    // ago, so this one counts as part of a streak.
                    if (iResetCooldown > 0)
                    {
                        iMovesInARow++;
                    }

                    return;
                }
                else
                {
                    iResetCooldown = 5;
                    int iDelay = iMovesInARow;
                    if (iDelay > 4)
                        iDelay = 4;
                    
                    //Trail last moved box
                    if(iMovesInARow > 2 && Program.game.iTrueFrameUpdates % (7-iDelay) == 0 )
                    {
                       Program.game._EffectMaster_AddEffect(
                            new VFX_GenericGhostImage(xCurrentBraidy.xMovedBox.xTransform.v2Pos, xCurrentBraidy.xMovedBox.xRenderComponent, 0.04f, 0.5f, 0f));
                    }

                    // Once the box stops, the move is popped, the speed goes back to 0.5, and
                    // clearing xCurrentBraidy lets the next Reset start the next move.
                    if (!xCurrentBraidy.xMovedBox.IsInMovement())
                    {
                        lxRecordedMoves.RemoveAt(lxRecordedMoves.Count - 1);
                        xCurrentBraidy.xMovedBox.fMoveSpeed = 0.5f;
                        xCurrentBraidy = null;
                    }
                }
            }

            
        }

        /// <summary>
        /// False outside the grid or when any box has this cell as its v2PosInPuzzle or its
        /// v2BufferPosInPuzzle; true otherwise.
        /// </summary>
        public bool IsSpotAvailable(Vector2 v2PosInPuzzle)
        {
            if (v2PosInPuzzle.X >= iPuzzleWidthInSquares || v2PosInPuzzle.X < 0 ||
                v2PosInPuzzle.Y >= iPuzzleHeightInSquares || v2PosInPuzzle.Y < 0)
                return false;

            for (int i = 0; i < lxBoxes.Count; i++)
            {
                if (lxBoxes[i].v2PosInPuzzle == v2PosInPuzzle || lxBoxes[i].v2BufferPosInPuzzle == v2PosInPuzzle)
                {
                    // Side effect: a blocking box tagged "twil" spawns a faint, enlarged particle
                    // at a random offset (X from -10 to 9, Y from -6 to 2). The particle is moved
                    // out of normal rendering and into the twilight mask list.
                    if (lxBoxes[i].sTag == "twil")
                    {
                        SortedAnimated xVfx = Program.game._EffectMaster_AddEffect(
                            new SortedAnimated(lxBoxes[i].xTransform.v2Pos + new Vector2(-10 + CAS.RandomInVisual.Next(20), -6 + CAS.RandomInVisual.Next(9)),
                            SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                        xVfx.xRenderComponent.fAlpha = 0.3f;
                        xVfx.xRenderComponent.fScale = 1.8f;

                        xVfx.xRenderComponent.Unregister();
                        Program.game.xEntityMaster.xTwilightControl.lxTwilightMaskRendercomps.Add(xVfx.xRenderComponent);

                    }

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Unlike IsSpotAvailable, this matches only v2PosInPuzzle, so a box listed only through
        /// its buffer cell is not returned; the first match in list order wins.
        /// </summary>
        public PuzzleBox GetBlockOnPosition(Vector2 v2PosInPuzzle)
        {
            if (v2PosInPuzzle.X >= iPuzzleWidthInSquares || v2PosInPuzzle.X < 0 ||
                v2PosInPuzzle.Y >= iPuzzleHeightInSquares || v2PosInPuzzle.Y < 0)
                return null;

            for (int i = 0; i < lxBoxes.Count; i++)
            {
                if (lxBoxes[i].v2PosInPuzzle == v2PosInPuzzle)
                {
                    return lxBoxes[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Each rune cell is settled by the first box resting on it: a wrong key ends the search
        /// for that cell and a right key adds one. Boxes still moving are ignored, so a box sliding
        /// onto a rune does not count until it stops.
        /// </summary>
        public void PuzzleChanged()
        {
            if (bSolved)
                return;

            //Solved check
            int iCorrectRunes = 0;
            foreach (KeyValuePair<Vector2, int> kvp in this.dv2iRunePositions)
            {
                for (int i = 0; i < lxBoxes.Count; i++)
                {
                    bool bTrue = false;
                    if (lxBoxes[i].v2PosInPuzzle == kvp.Key && !lxBoxes[i].IsInMovement())
                    {
                        if (lxBoxes[i].iKeyBlock != kvp.Value)
                        {
                            break;
                        }
                        else
                        {
                            bTrue = true;
                            iCorrectRunes++;
                        }
                    }
                    if(bTrue) //go by next kvp
                    {
                        break;
                    }
                }
            }

            // The non-zero guard means a puzzle with no rune cells never solves itself here.
            if (iCorrectRunes == this.dv2iRunePositions.Count && iCorrectRunes != 0)
            {
                Solve();
            }
        }

        /// <summary>
        /// Non-null while a rewind is in progress; this is the move being reversed.
        /// </summary>
        public RecordedMove xCurrentBraidy;
        public override void Update()
        {
            // The countdown runs before Reset, so a rewind frame's reset to 5 is not decremented
            // until the next frame.
            if(iResetCooldown > 0)
            {
                iResetCooldown--;
                if(iResetCooldown == 0)
                {
                    iMovesInARow = 0;
                }
            }

            if (xCurrentBraidy != null)
            {
                Reset();
            }

            // Clients derive grid cells from the world positions they receive. Example with 32x32
            // blocks and corner (100,200): a box at (180,248) gives (80,48)/32 = (2.5,1.5),
            // truncated to cell (2,1).
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                for (int i = 0; i < lxBoxes.Count; i++)
                {
                    lxBoxes[i].v2PosInPuzzle = (lxBoxes[i].xTransform.v2Pos - v2TopLeftCornerInWorld) / v2BlockSize;
                    lxBoxes[i].v2PosInPuzzle.X = (int)lxBoxes[i].v2PosInPuzzle.X;
                    lxBoxes[i].v2PosInPuzzle.Y = (int)lxBoxes[i].v2PosInPuzzle.Y;
                }
            }
        }

        /// <summary>
        /// Later PuzzleChanged and Reset calls return early, so the reward fires at most once
        /// through these paths.
        /// </summary>
        public override void Solve()
        {
            bSolved = true;
            if(xReward != null)
            {
                xReward.OnSolve();
            }
        }

        /// <summary>
        /// Returns the cell's center: cell (2,1) with 32x32 blocks and corner (100,200) gives
        /// (100+64+16, 200+32+16) = (180,248).
        /// </summary>
        public Vector2 GetWorldPostionOfTile(Vector2 v2PosInPuzzle)
        {
            return v2TopLeftCornerInWorld + v2PosInPuzzle*v2BlockSize + v2BlockSize/2;
        }
    }
}

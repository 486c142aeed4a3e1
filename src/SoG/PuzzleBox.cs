/*
 * A grid-bound block owned by a BoxPuzzle, pushed by players and slid one cell at a time. On the
 * host, OnMovementCollision builds up v2PushFactor from a facing player. Once the factor passes ±1
 * and the owner reports the target cell free, StartPush records the move, sets the destination and
 * broadcasts instruction 2. Update then slides the block by fMoveSpeed per frame until one block
 * size is covered, snaps it with AdjustPosition, checks for a matching rune and calls the owner's
 * PuzzleChanged. Clients ignore pushes and replay instructions instead, queueing those that arrive
 * mid-slide. Blocks with a mirror direction also redirect the local player's light shift.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    /// <summary>
    /// The PuzzleBlock is the block used in the BoxPuzzle, and most likely
    /// it will be used in very many more puzzles. The block can be stubborn for a 
    /// moment, and then slide into position fairly fast.
    /// </summary>
    public class PuzzleBox : DynamicEnvironment
    {
        /// <summary>
        /// Second render component paired with xRenderComponent. When bUpSort turns on, its
        /// fVirtualHeight is set 10 above xRenderComponent's, and it is set back to equal when
        /// bUpSort turns off. Each mirror hit restarts animation 1 on both components.
        /// </summary>
        public AnimatedRenderComponent xFulkodsmannen;
        /// <summary>
        /// A push factor holds values between -1 and 1, where if it's at either of them the box is pushed in that direction.
        /// </summary>
        public Vector2 v2PushFactor = Vector2.Zero;
        /// <summary>
        /// Denotes the mirror direction
        /// 0 - horizontal
        /// 1 - vertical
        /// 2 - forward slash
        /// 3 - backwards slash
        /// 4 - none
        /// </summary>
        public byte byMirrorDirection = 4;
        /// <summary>
        /// Added to the base 6-unit radius within which a light-shifting local player is caught by
        /// this mirror.
        /// </summary>
        public float fAdditionalMirrorHitbox;
        /// <summary>
        /// This is the owner, and is REQUIRED for the puzzle box to function!
        /// </summary>
        public BoxPuzzle xOwnerPuzzle;

        /// <summary>
        /// When false, OnMovementCollision returns at once, so neither pushes nor redirected pushes
        /// can move the block.
        /// </summary>
        public bool bIsMovable = true;

        /// <summary>
        /// This is a number from 0 to the size of the box puzzle, and its purpose is for it
        /// to be recognized by the puzzle. What that means is that we tell the puzzle box
        /// range 0 is the key to the pattern, and the puzzle checks if put in the right place.
        /// </summary>
        public int iKeyBlock = -1;
        /// <summary>
        /// This vector represents the size of the block, which is normally the size of the texture on which puzzle box is mounted.
        /// </summary>
        public Vector2 v2BlockSize = new Vector2(40f, 30f);
        /// <summary>
        /// Because of the way puzzles are done (with -1, -1 to signify end of transition etc), speed of the movement must be saved
        /// </summary>
        public float fMoveSpeed = 0.5f;
        /// <summary>
        /// Marks "no move in progress" when stored in v2BufferPosInPuzzle. Because it is compared
        /// by value, the cell (-1,-1) can never act as a real destination.
        /// </summary>
        public Vector2 v2MinusMinus = new Vector2(-1f, -1f);
        /// <summary>
        /// Frame countdown for the ghost ship rune block's attack. It is set to 240 (4 × 60) when
        /// that block type starts a push while not already counting. The host decrements it in
        /// Update and fires the explosions when it reaches 0.
        /// </summary>
        public int iAttackWithTentaclesIn;
        /// <summary>
        /// Distance covered in the current slide. It is compared with v2BlockSize.X for horizontal
        /// moves and with v2BlockSize.Y for vertical ones.
        /// </summary>
        public float fMoveProgress;
        /// <summary>
        /// Unit direction of the current slide. It is not cleared when a slide ends, so it keeps
        /// the last direction while idle.
        /// </summary>
        public Vector2 v2MovementDirection;

        /// <summary>
        /// This holds the block that actually gets the push, such that the 3x3 pushbox does not move.
        /// You may however access this block, or create a new one to sidetrack the push in another matter.
        /// If this is at NULL, it will work fine and you won't have to make an explicint one for each block.
        /// </summary>
        public PuzzleBox xPushingActuallyPushesThis;

        /// <summary>
        /// This is the position of the block in the convention of the puzzle. E.g. (0,0) is top left.
        /// </summary>
        public Vector2 v2PosInPuzzle;
        /// <summary>
        /// Destination cell while sliding, or v2MinusMinus when idle. v2PosInPuzzle only takes this
        /// value when the slide completes or is reversed.
        /// </summary>
        public Vector2 v2BufferPosInPuzzle;
        /// <summary>
        /// Set when a facing player pushes and cleared at the end of the host's Update. It decides
        /// how fast v2PushFactor decays.
        /// </summary>
        public bool bPushedThisFrame;
        /// <summary>
        /// Set when the block settles on a rune whose value equals iKeyBlock, or on a client by
        /// instruction 0.
        /// </summary>
        public bool bSolved;
        /// <summary>
        /// Tracks whether xFulkodsmannen is drawn raised; every change of this flag is paired with
        /// the matching height change.
        /// </summary>
        public bool bUpSort;

        /// <summary>
        /// p_af[0] selects the instruction. 0 marks the block solved. 1 places it at (p_af[1],
        /// p_af[2]), as sent by Reset. 2 starts a slide in direction (p_af[1], p_af[2]) at speed
        /// p_af[3], as sent by StartPush. 3 sets the raised state from p_af[1] and replays the
        /// mirror animations.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0f)
            {
                this.bSolved = true;
                this.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
            }
            else
            {
                if (p_af[0] == 1f)
                {
                    Vector2 v2OldPos = this.xTransform.v2Pos;

                    this.xTransform.SetBoth(new Vector2(p_af[1], p_af[2]));

                    // Poof effects appear at both the old and new spots, but only if the block
                    // actually moved.
                    if (v2OldPos != this.xTransform.v2Pos)
                    {
                        Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectPuzzle, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2OldPos, SortedAnimated.SortedAnimatedEffects.PoofEffectPuzzle, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    }
                }
                else if (p_af[0] == 2f)
                {
                    // A slide is started only when idle. Starting mid-slide would overwrite the
                    // direction and destination, so later instructions wait in lxBufferedMoves.
                    // bRecord is false because only the pushing side records moves with the owner.
                    if (this.v2BufferPosInPuzzle == this.v2MinusMinus)
                    {
                        this.fMoveSpeed = p_af[3];
                        this.StartPush(new Vector2(p_af[1], p_af[2]), false);

                        // Starts the same 240-frame countdown that StartPush sets on the pushing
                        // side.
                        if (enType == DynamicEnvironmentCodex.ObjectTypes.PuzzleRuneBlock01_GhostShip && iAttackWithTentaclesIn <= 0)
                        {
                            this.iAttackWithTentaclesIn = 4 * 60;
                        }
                    }
                    else
                    {
                        this.lxBufferedMoves.Add(new ClientMove(new Vector2(p_af[1], p_af[2]), p_af[3]));
                    }
                }
                else if (p_af[0] == 3f)
                {
                    // A value of exactly 1 means raised; any other value means lowered.
                    bool bTemp = p_af[1] == 1;

                    if (!this.bUpSort && bTemp == true)
                    {
                        this.xFulkodsmannen.fVirtualHeight = this.xRenderComponent.fVirtualHeight + 10f;
                        this.bUpSort = true;
                    }
                    else if (this.bUpSort && bTemp == false)
                    {
                        this.xFulkodsmannen.fVirtualHeight = this.xRenderComponent.fVirtualHeight;
                        this.bUpSort = false;
                    }

                    this.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                    this.xFulkodsmannen.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                }
            }
        }

        /// <summary>
        /// One slide received from the network, kept until the current slide finishes.
        /// </summary>
        public class ClientMove
        {
            public Vector2 v2Dir;
            public float fSpeed;

            public ClientMove(Vector2 v2Dir, float fSpeed)
            {
                this.v2Dir = v2Dir;
                this.fSpeed = fSpeed;
            }
        }
        /// <summary>
        /// Queue in order of arrival, drained one entry per completed slide in the client branch of
        /// Update.
        /// </summary>
        public List<ClientMove> lxBufferedMoves = new List<ClientMove>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public PuzzleBox()
        {
            // Blocks start idle, so the first push is accepted without waiting for a slide to end.
            this.v2BufferPosInPuzzle = v2MinusMinus;
            this.bPuzzlePart = true;
            this.bNetworkSynchEnabled = true;
            this.enCategory = DynamicEnvironmentCodex.ObjectCategories.PuzzleBlock;
        }

        /// <summary>
        /// Is this block in the middle of a movement, i.o. transitioning from one puzzle
        /// square to another?
        /// </summary>
        /// <returns></returns>
        public bool IsInMovement()
        {
            // True from StartPush until Update finishes the slide and resets the destination to
            // v2MinusMinus.
            return (this.v2BufferPosInPuzzle != v2MinusMinus);
        }

        /// <summary>
        /// Clients never start moves here; they wait for instruction 2. Non-players, immovable
        /// blocks and key blocks of an already solved puzzle are also ignored.
        /// </summary>
        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            IEntity xEnt = xCollisionData.xOtherEntity;
            
            if (xEnt.enEntityType != IEntity.EntityType.Player || bIsMovable == false || 
                (xOwnerPuzzle.bSolved && iKeyBlock > -1) || 
                ( Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client))
            {
                return;
            }

            //--We Asssaaattt the way that makes things work.
            if (this.xPushingActuallyPushesThis != null && xCollisionData.xOtherEntity.sTag != "peDum")
            {
                // The dummy stands at the same offset from the target block as the real player
                // stands from this one, so the target computes the same push direction. The
                // "peDum" tag stops a second hand-off if the target also redirects, so a push goes
                // at most one hop. Facing state is copied so the target's facing check still
                // passes. The casts rely on the player check above.
                PlayerEntity peDum = PlayerEntity.CreateDummy();
                peDum.xTransform.v2Pos = xPushingActuallyPushesThis.xTransform.v2Pos +
                    (xCollisionData.xOtherEntity.xTransform.v2Pos - this.xTransform.v2Pos);
                xCollisionData.xOtherEntity = peDum;
                peDum.sTag = "peDum";
                peDum.bHasDirection = ((PlayerEntity)xEnt).bHasDirection;
                peDum.byAnimationDirection = ((PlayerEntity)xEnt).byAnimationDirection;
                xPushingActuallyPushesThis.OnMovementCollision(xCollisionData);
                return;
            }

            PlayerEntity player = xEnt as PlayerEntity;
            // Direction from the player toward the block. For example, a player standing left of
            // the block yields "right".
            byte byDirection = Utility.ConvertV2DirectionToClosestAnimationDirection(this.xTransform.v2Pos - xEnt.xTransform.v2Pos);
            //Halt - make sure we don't trample onto the destination space.
            Vector2 v2Dir = Utility.AnimationDirectionToVector2(byDirection);
            if (v2Dir == -this.v2MovementDirection)
            {
                // Example with the default 40×30 block sliding right from (2,1) to (3,1): when
                // fMoveProgress passes 20 and the player stands right of the block, the cell (4,1)
                // is checked. If it is not free, the slide turns back toward (2,1).
                if ((this.v2MovementDirection.X != 0 && this.fMoveProgress > this.v2BlockSize.X / 2) ||
                    (this.v2MovementDirection.X == 0 && this.fMoveProgress > this.v2BlockSize.Y / 2))
                {
                    //This assumes there is no invalid space between two squares, which shouldn't happen from the way the pattern is drawn.
                    if (!xOwnerPuzzle.IsSpotAvailable(this.v2PosInPuzzle + (this.v2MovementDirection * 2)))
                    {
                        //Reverse.
                        Reverse();
                    } 
                    
                }
            }

            // A push counts only when the player faces the block head-on with the shield down.
            // Otherwise the contact has no effect beyond the reversal check above.
            if (player.bHasDirection == false || player.bShieldUp || byDirection != player.byAnimationDirection)
            {
                return;
            }

            this.bPushedThisFrame = true;

            //--Otherwise, what direction is he hitting us in?
            Vector2 v2Push = Utility.AnimationDirectionToVector2(player.byAnimationDirection);

            // Each counted contact adds 0.04 in the facing direction. Crossing magnitude 1
            // therefore takes about 25 counted contacts, less any decay Update applies in between.
            this.v2PushFactor += v2Push * 0.04f;

            //--We are pushed enough to make a direction move. The pushfactor will be reset in Update()
            if (this.IsInMovement() == false)
            {
                // Checks run in the order left, right, up, down, and at most one triggers. The
                // factor is zeroed even when the target cell is taken, so a blocked push must
                // build up again from nothing.
                if (this.v2PushFactor.X < -1)
                {
                    //--Left
                    if (this.xOwnerPuzzle.IsSpotAvailable(this.v2PosInPuzzle + new Vector2(-1f, 0f)))
                    {
                        this.StartPush(new Vector2(-1f, 0f), true);
                    }
                    this.v2PushFactor = Vector2.Zero;

                }
                else if (this.v2PushFactor.X > 1)
                {
                    //--Right
                    if (this.xOwnerPuzzle.IsSpotAvailable(this.v2PosInPuzzle + new Vector2(1f, 0f)))
                    {
                        this.StartPush(new Vector2(1f, 0f), true);
                    }
                    this.v2PushFactor = Vector2.Zero;
                }
                else if (this.v2PushFactor.Y < -1)
                {
                    //--Up
                    if (this.xOwnerPuzzle.IsSpotAvailable(this.v2PosInPuzzle + new Vector2(0f, -1f)))
                    {
                        this.StartPush(new Vector2(0f, -1f), true);
                    }
                    this.v2PushFactor = Vector2.Zero;
                }
                else if (this.v2PushFactor.Y > 1)
                {
                    //--Down
                    if (this.xOwnerPuzzle.IsSpotAvailable(this.v2PosInPuzzle + new Vector2(0f, 1f)))
                    {
                        this.StartPush(new Vector2(0f, 1f), true);
                    }
                    this.v2PushFactor = Vector2.Zero;
                }
            }
        }

        /// <summary>
        /// Example with width 40 and progress 25 moving right from (2,1) to (3,1): the direction
        /// becomes left, the progress becomes 15, v2PosInPuzzle becomes (3,1) and the destination
        /// becomes (2,1). The reversed move is recorded with the owner like any other.
        /// </summary>
        private void Reverse()
        {
            this.v2MovementDirection *= -1;
            if (this.v2MovementDirection.X != 0)
            {
                this.fMoveProgress = this.v2BlockSize.X - this.fMoveProgress;
            }
            else
            {
                this.fMoveProgress = this.v2BlockSize.Y - this.fMoveProgress;
            }

            this.v2PosInPuzzle = this.v2BufferPosInPuzzle;
            this.v2BufferPosInPuzzle = this.v2PosInPuzzle + this.v2MovementDirection;

            this.xOwnerPuzzle.RecordMove(this, this.v2MovementDirection);
        }

        /// <summary>
        /// Starts the block moving in the given direction.
        /// </summary>
        /// <param name="v2Dir"></param>
        public void StartPush(Vector2 v2Dir, bool bRecord)
        {
            if (this.bSolved)
            {
                // A solved block shows animation 0 again once it starts moving.
                xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            }

            if (bRecord)
            {
                xOwnerPuzzle.RecordMove(this, v2Dir);

                if (enType == DynamicEnvironmentCodex.ObjectTypes.PuzzleRuneBlock01_GhostShip && iAttackWithTentaclesIn <= 0)
                {
                    this.iAttackWithTentaclesIn = 4 * 60;
                }
            }

            this.v2MovementDirection = v2Dir;
            this.v2BufferPosInPuzzle = this.v2PosInPuzzle + v2Dir;

            Program.GetTheGame().xSoundSystem.PlayCue("PuzzleRockMove", this.xTransform);

            base.SendNetworkInstruction(new float[] { 2f, v2Dir.X, v2Dir.Y, this.fMoveSpeed });
        }

        /// <summary>
        /// Runs one of two movement paths, one for clients and one for the host or local play.
        /// Mirror handling for the local player follows on every role.
        /// </summary>
        public override void Update()
        {
            if (this.xOwnerPuzzle == null)
            {
                throw new Exception("Oh No You DIDN'T!! You can't create a puzzlebox without a puzzle that owns it, silly!");
            }

            //--Clientside
            Vector2 v2Temp;

            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                // Clients slide the block themselves from the received direction and speed instead
                // of following server positions frame by frame.
                if (this.v2BufferPosInPuzzle != v2MinusMinus)
                {
                    //--Move along the direction
                    this.xTransform.v2Pos += this.v2MovementDirection * this.fMoveSpeed;
                    this.fMoveProgress += this.fMoveSpeed;

                    //--Ghost image
                    if (Program.game.iTrueFrameUpdates % 4 == 0 && this.fMoveSpeed > 1.2f)
                    {
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xTransform.v2Pos, this.xRenderComponent, 0.04f, 0.5f, 0f));
                    }

                    //--Check if we're done. If we are, we're done
                    if ((this.v2MovementDirection.X != 0 && this.fMoveProgress >= this.v2BlockSize.X) || 
                        (this.v2MovementDirection.X == 0 && this.fMoveProgress >= this.v2BlockSize.Y))
                    {
                        this.fMoveProgress = 0f;
                        this.v2PosInPuzzle = this.v2BufferPosInPuzzle;
                        this.v2BufferPosInPuzzle = v2MinusMinus;
                        // Snapping to the cell centre removes any overshoot when fMoveSpeed does
                        // not divide the block size evenly.
                        this.AdjustPosition();

                        //--If we have a buffered move, do it. This is a hackjob of the week.
                        if (this.lxBufferedMoves.Count > 0)
                        {
                            // The oldest queued move is taken first; when several are waiting they
                            // run in order of arrival.
                            ClientMove xMove = this.lxBufferedMoves[0];
                            this.lxBufferedMoves.RemoveAt(0);
                            // The queued speed replaces fMoveSpeed before StartPush runs, because
                            // StartPush re-sends whatever fMoveSpeed holds.
                            this.fMoveSpeed = xMove.fSpeed;
                            this.StartPush(xMove.v2Dir, false);
                        }
                    }

                    //--Smoke
                    if (Program.game.iTrueFrameUpdates % 4 == 0)
                    {
                        // Two smoke puffs appear 10 units behind the block every fourth frame.
                        // They scatter -6 to 5 units across horizontal slides and -10 to 9 units
                        // across vertical ones.
                        v2Temp = this.xTransform.v2Pos - this.v2MovementDirection * 10;
                        if (this.v2MovementDirection.X != 0)
                        {
                            v2Temp.Y += -6 + CAS.RandomInVisual.Next(12);
                        }
                        else
                        {
                            v2Temp.X += -10 + CAS.RandomInVisual.Next(20);
                        }
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Temp, 
                            SortedAnimated.SortedAnimatedEffects.Particle_SoftSmokeWhite, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                        v2Temp = this.xTransform.v2Pos - this.v2MovementDirection * 10;
                        if (this.v2MovementDirection.X != 0)
                        {
                            v2Temp.Y += -6 + CAS.RandomInVisual.Next(12);
                        }
                        else
                        {
                            v2Temp.X += -10 + CAS.RandomInVisual.Next(20);
                        }
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Temp,
                            SortedAnimated.SortedAnimatedEffects.Particle_SoftSmokeWhite, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    }
                }
                else if (Vector2.Distance(this.xTransform.v2Pos, this.xTransform.v2ServerPos) < this.fMoveSpeed)
                {
                    // While idle and within one step of v2ServerPos, the block jumps onto it.
                    this.xTransform.v2Pos = this.xTransform.v2ServerPos;
                }
                else
                {
                    //Quickfix to prevent pillar rockbottoms
                    Vector2 v2Dir = this.xTransform.v2ServerPos - this.xTransform.v2Pos;
                    v2Dir.Normalize();
                    // Otherwise the block glides toward v2ServerPos at fMoveSpeed per frame.
                    this.xTransform.v2Pos += v2Dir * this.fMoveSpeed;
                }
            }
            else
            {
                if (this.iAttackWithTentaclesIn > 0)
                {
                    // 2 × 22 = 44. Counting down from 240, animation runs at 4× speed from 84 +
                    // ClientDelayInFrames down to 45. At 84 the attack sound plays. At 44 the
                    // speed resets and, on non-clients, animation 10 starts. Checks run before the
                    // decrement.
                    const int iStartAnimationAt = 2 * 22;
                    if (iAttackWithTentaclesIn > iStartAnimationAt && iAttackWithTentaclesIn <= (iStartAnimationAt + 40 + CAS.ClientDelayInFrames))
                    {
                        this.xRenderComponent.fAnimationTimeWarp = 4; 
                    }
                    else if (this.iAttackWithTentaclesIn == iStartAnimationAt)
                    {
                        this.xRenderComponent.fAnimationTimeWarp = 1;

                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            this.xRenderComponent.SwitchAnimation(10);
                        }
                    }

                    if (this.iAttackWithTentaclesIn == (iStartAnimationAt + 40))
                    {
                        Program.game.xSoundSystem.PlayCue("GhostBlockAttack", this.xTransform);
                    }

                    if (--this.iAttackWithTentaclesIn == 0)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            // Four explosions are placed 20 units out along each of the four
                            // animation directions, with the vertical offset scaled to 0.6. The
                            // mask limits them to players.
                            Vector2 v2Pos = this.xTransform.v2Pos + (Utility.AnimationDirectionToVector2(i) * new Vector2(1f, 0.6f) * 20f);
                            Program.game._Spells_CreateArbitraryCircularExplosion(v2Pos, 10, 100, 30, this,
                                Utility.CreateIntMask(new int[] { (int)IEntity.EntityType.Player }), true);
                        }

                        this.xRenderComponent.fAnimationTimeWarp = 1f;
                    }
                }

                //--If we aren't idling
                if (this.v2BufferPosInPuzzle != v2MinusMinus)
                {
                    //--Simple, move along the direction
                    this.xTransform.v2Pos += this.v2MovementDirection * this.fMoveSpeed;
                    this.fMoveProgress += this.fMoveSpeed;

                    //--Smoke
                    if (Program.game.iTrueFrameUpdates % 4 == 0)
                    {
                        v2Temp = this.xTransform.v2Pos - this.v2MovementDirection * 10;
                        if (this.v2MovementDirection.X != 0)
                        {
                            v2Temp.Y += -6 + CAS.RandomInVisual.Next(12);
                        }
                        else
                        {
                            v2Temp.X += -10 + CAS.RandomInVisual.Next(20);
                        }
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Temp,
                            SortedAnimated.SortedAnimatedEffects.Particle_SoftSmokeWhite, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                        v2Temp = this.xTransform.v2Pos - this.v2MovementDirection * 10;
                        if (this.v2MovementDirection.X != 0)
                        {
                            v2Temp.Y += -6 + CAS.RandomInVisual.Next(12);
                        }
                        else
                        {
                            v2Temp.X += -10 + CAS.RandomInVisual.Next(20);
                        }
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Temp,
                            SortedAnimated.SortedAnimatedEffects.Particle_SoftSmokeWhite, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    }

                    //--Check if we're done. If we are, we're done
                    if ((this.v2MovementDirection.X != 0 && this.fMoveProgress >= this.v2BlockSize.X) ||
                        (this.v2MovementDirection.X == 0 && this.fMoveProgress >= this.v2BlockSize.Y))
                    {
                        this.fMoveProgress = 0f;
                        this.v2PosInPuzzle = this.v2BufferPosInPuzzle;
                        this.v2BufferPosInPuzzle = v2MinusMinus;
                        this.AdjustPosition();

                        // The owner's rune map gives the key expected at each cell, and the block
                        // is marked solved only on an exact match. PuzzleChanged runs after every
                        // completed slide, whether or not a rune matched.
                        if (this.xOwnerPuzzle.dv2iRunePositions.ContainsKey(this.v2PosInPuzzle) &&
                            this.xOwnerPuzzle.dv2iRunePositions[this.v2PosInPuzzle] == iKeyBlock)
                        {
                            this.bSolved = true;
                            xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                            // Instruction 0 tells clients to show the solved state.
                            this.SendNetworkInstruction(new float[1] {0f});
                        }

                        this.xOwnerPuzzle.PuzzleChanged();
                    }

                    // Keeps v2ServerPos tracking the block while it slides, so the client idle
                    // branch targets the current position.
                    this.xTransform.v2ServerPos = this.xTransform.v2Pos;
                }

                //--Not moving, but pushed.
                if (this.v2PushFactor != Vector2.Zero && !this.bPushedThisFrame)
                {
                    // Without contact this frame, the factor shrinks by 0.1 toward zero. While
                    // sliding, it shrinks by 0.02 even under contact. A factor smaller than the
                    // step flips sign instead of settling at zero.
                    this.v2PushFactor += (Vector2.Normalize(Vector2.Zero - this.v2PushFactor) * 0.1f);
                }
                else if (this.v2PushFactor != Vector2.Zero && this.IsInMovement())
                {
                    this.v2PushFactor += (Vector2.Normalize(Vector2.Zero - this.v2PushFactor) * 0.02f);
                }
                // Cleared so that the next frame's decay depends only on fresh contact.
                this.bPushedThisFrame = false;
            }

            // Mirror handling looks only at the local player, on every network role.
            PlayerEntity xPlayer = CAS.LocalPlayer.xEntity;

            // A value of 4 means this block is not a mirror.
            if (byMirrorDirection != 4)
            {
                // xLastMirror stops the same mirror from catching the player again on every frame
                // while the player overlaps it.
                if (xPlayer.InLightShift && Vector2.Distance(this.xTransform.v2Pos, xPlayer.xTransform.v2Pos) <= 6f + fAdditionalMirrorHitbox &&
                xPlayer.xLastMirror != this)
                {
                    // The block is raised for incoming direction 1 on a horizontal mirror, 3 on a
                    // vertical one, or 2 on either. Any other direction lowers it. Both changes
                    // apply only within 25 units.
                    if ((xPlayer.byLightShiftDir == 1 && byMirrorDirection == 0) ||
                                    (xPlayer.byLightShiftDir == 3 && byMirrorDirection == 1) ||
                                    (xPlayer.byLightShiftDir == 2))
                    {
                        if (!this.bUpSort && Vector2.Distance(xPlayer.xTransform.v2Pos, this.xTransform.v2Pos) < 25f)
                        {
                            this.xFulkodsmannen.fVirtualHeight = this.xRenderComponent.fVirtualHeight + 10f;
                            this.bUpSort = true;
                        }
                    }
                    else
                    {
                        if (this.bUpSort && Vector2.Distance(xPlayer.xTransform.v2Pos, this.xTransform.v2Pos) < 25f)
                        {
                            this.xFulkodsmannen.fVirtualHeight = this.xRenderComponent.fVirtualHeight;
                            this.bUpSort = false;
                        }
                    }

                    // The player is centred on the mirror before the new direction applies.
                    xPlayer.xTransform.v2Pos = this.xTransform.v2Pos;
                    xPlayer.xLastMirror = this;

                    //--Edit direction
                    if (byMirrorDirection == 0)
                    {
                        if (xPlayer.byLightShiftDir == 0)
                        {
                            xPlayer.ChangeLightShiftDir(1);
                        }
                        else if (xPlayer.byLightShiftDir == 1)
                        {
                            xPlayer.ChangeLightShiftDir(0);
                        }
                        else if (xPlayer.byLightShiftDir == 2)
                        {
                            xPlayer.ChangeLightShiftDir(3);
                        }
                        else if (xPlayer.byLightShiftDir == 3)
                        {
                            xPlayer.ChangeLightShiftDir(2);
                        }
                        this.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                        this.xFulkodsmannen.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                    }
                    else if (this.byMirrorDirection == 1)
                    {
                        if (xPlayer.byLightShiftDir == 0)
                        {
                            xPlayer.ChangeLightShiftDir(3);
                        }
                        else if (xPlayer.byLightShiftDir == 1)
                        {
                            xPlayer.ChangeLightShiftDir(2);
                        }
                        else if (xPlayer.byLightShiftDir == 2)
                        {
                            xPlayer.ChangeLightShiftDir(1);
                        }
                        else if (xPlayer.byLightShiftDir == 3)
                        {
                            xPlayer.ChangeLightShiftDir(0);
                        }
                        this.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                        this.xFulkodsmannen.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                    }

                    // Subtype byte 0 followed by bUpSort is the format OnAdvancedNetworkMessage
                    // reads.
                    if (CAS.NetworkRole != (int)NetworkHelperInterface.NetworkRole.LocalOnly)
                    {
                        OutMessage om = this.CreateMessage();
                        om.Write((byte)0);
                        om.Write(this.bUpSort);
                        this.SendMessage(om);
                    }
                }
            }
        }

        /// <summary>
        /// Applies a peer's raised state, replays the mirror animations, and on the server relays
        /// the same message onward.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            int i = msg.ReadByte();
            if (i == 0)
            {
                bool bTemp = msg.ReadBoolean();
                if (!this.bUpSort && bTemp == true)
                {
                    this.xFulkodsmannen.fVirtualHeight = this.xRenderComponent.fVirtualHeight + 10f;
                    this.bUpSort = true;
                }
                else if (this.bUpSort && bTemp == false)
                {
                    this.xFulkodsmannen.fVirtualHeight = this.xRenderComponent.fVirtualHeight;
                    this.bUpSort = false;
                }

                this.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                this.xFulkodsmannen.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);

                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage om = this.CreateMessage();
                    om.Write((byte)0);
                    om.Write(this.bUpSort);
                    this.SendMessage(om);
                }
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Only events whose first value is 0 spawn the attack effect. It is drawn at virtual
            // height 200 and uses this block's transform.
            if (xIns.xEvent.afAlterableValues[0] == 0f)
            {
                //--Spawn the black rune, flickering with a down animation. The hitbox over
                //  the rune itself causes it to be black.
                Animation xAnimation = new Animation(3, 3, 
                    CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/TwilightEffects/PuzzleBlock/AttackDown"), 
                    new Vector2(9, -1), 4, 22, 19, 51, 0, 0, 22,
                    Animation.LoopSettings.Clamp,
                    Animation.CancelOptions.IgnoreIfPlaying, true, true);
                SortedAnimated a = Program.game._EffectMaster_AddEffect(
                    SortedAnimated.CreateChameleon(this.xTransform.v2Pos, xAnimation));
                a.xRenderComponent.xTransform = this.xTransform;
                a.xRenderComponent.fVirtualHeight = 200f;
            }
        }

        public void AdjustPosition()
        {
            // Cell centre in world space is top-left + cell × size + size / 2. For example, cell
            // (2,1) with a 40×30 block lies at top-left + (100, 45).
            this.xTransform.v2Pos = this.xTransform.v2ServerPos = this.xOwnerPuzzle.v2TopLeftCornerInWorld +
                (this.v2PosInPuzzle * this.v2BlockSize) + this.v2BlockSize / 2f;
        }

        /// <summary>
        /// Cancels any slide and snaps the block back to v2PosInPuzzle. The push factor, queued
        /// moves and bSolved are left as they are.
        /// </summary>
        public void Reset()
        {
            this.v2BufferPosInPuzzle = v2MinusMinus;
            this.fMoveProgress = 0f;
            this.AdjustPosition();

            // Clients apply this as instruction 1, jumping to the same spot with poof effects if
            // the position changed.
            base.SendNetworkInstruction(new float[] { 1f, xTransform.v2Pos.X, xTransform.v2Pos.Y });
        }
    }
}

/*
 * Pans the camera to a target position, which is a fixed point, the local player or a named NPC,
 * resolved when the step is entered. OnEnter clamps the target to the level bounds, then either
 * snaps there at once or records the start point. Update then steps toward the target each frame
 * with optional ease-in and ease-out, and ends the step on arrival.
 */
using System;
using Microsoft.Xna.Framework;
using SoG;

namespace CutsceneEvents
{
    public class MoveCameraEvent : CutsceneEvent
    {
        public enum GetPosition
        {
            None, LocalPlayer
        }

        private Camera xCamera;
        private Vector2 v2TargetPos;
        private float fMoveSpeed, fStartMoveSpeed;

        private Vector2 v2CurrentPos;

        private GetPosition enSpecialPos;
        private NPCCodex.NPCTypes enCharacterID = NPCCodex.NPCTypes.NULL;

        private bool bSlowAtEnd, bSlowAtStart, bAllowBoundsShift;
        private int iCounter;

        /// <summary>
        /// The camera is captured here at construction, not when the step runs.
        /// </summary>
        public MoveCameraEvent(Vector2 v2TargetPos, float fSpeed, bool bSlowAtEnd = false, bool bSlowAtStart = false, bool bAllowBoundsShift = false)
        {
            xCamera = Program.GetTheGame().xCamera;
            this.v2TargetPos = v2TargetPos;
            this.fMoveSpeed = this.fStartMoveSpeed = fSpeed;
            this.bSlowAtEnd = bSlowAtEnd;
            this.bSlowAtStart = bSlowAtStart;
            this.bAllowBoundsShift = bAllowBoundsShift;
        }

        public MoveCameraEvent(GetPosition enSpecialPosition, float fSpeed, bool bSlowAtEnd = false, bool bSlowAtStart = false)
        {
            xCamera = Program.GetTheGame().xCamera;
            fMoveSpeed = this.fStartMoveSpeed = fSpeed;
            this.enSpecialPos = enSpecialPosition;
            this.bSlowAtEnd = bSlowAtEnd;
            this.bSlowAtStart = bSlowAtStart;
        }

        public MoveCameraEvent(NPCCodex.NPCTypes enCharacterID, float fSpeed, bool bSlowAtEnd = false, bool bSlowAtStart = false)
        {
            xCamera = Program.GetTheGame().xCamera;
            fMoveSpeed = this.fStartMoveSpeed = fSpeed;
            this.enCharacterID = enCharacterID;
            this.bSlowAtEnd = bSlowAtEnd;
            this.bSlowAtStart = bSlowAtStart;
        }

        public override void OnEnter()
        {
            xCamera.EndBoundOverride();

            if (enSpecialPos == GetPosition.LocalPlayer)
            {
                v2TargetPos = Program.GetTheGame().xLocalPlayer.xEntity.xTransform.v2Pos;
            }

            // The NPC must be a key in the named entities, since it is read without a check.
            if (enCharacterID != NPCCodex.NPCTypes.NULL)
            {
                v2TargetPos = Program.GetTheGame().xLevelMaster.denxNamedEntities[enCharacterID].xTransform.v2Pos;
            }

            // Keeps the target at least 320 across and 180 down from each edge of the current
            // bounds. With Left 0 and Right 1000, X 100 becomes 320 and X 900 becomes 680. If the
            // bounds are narrower than 640, say Right 400, X ends at 80 because the right-edge
            // check runs last.
            if (!bAllowBoundsShift)
            {
                if (v2TargetPos.X < xCamera.xCurLevel.recCurrentBounds.Left + 320)
                {
                    v2TargetPos.X = xCamera.xCurLevel.recCurrentBounds.Left + 320;
                }
                if (v2TargetPos.X > xCamera.xCurLevel.recCurrentBounds.Right - 320)
                {
                    v2TargetPos.X = xCamera.xCurLevel.recCurrentBounds.Right - 320;
                }
                if (v2TargetPos.Y < xCamera.xCurLevel.recCurrentBounds.Top + 180)
                {
                    v2TargetPos.Y = xCamera.xCurLevel.recCurrentBounds.Top + 180;
                }
                if (v2TargetPos.Y > xCamera.xCurLevel.recCurrentBounds.Bottom - 180)
                {
                    v2TargetPos.Y = xCamera.xCurLevel.recCurrentBounds.Bottom - 180;
                }
            }


            // A speed of 1000 or more means an instant cut. The view jumps to the target, the
            // first level partition containing that point becomes the current bounds and is
            // entered, and the camera is updated once.
            if (fMoveSpeed >= 1000)
            {
                xCamera.OverrideViewPort(v2TargetPos, -1);
                xCamera.v2ViewPort = v2TargetPos;
                bToBeDestroyed = true;

                System.Collections.Generic.List<SoG.Level.LevelPartition> lxParts = Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions;
                SoG.Level.LevelPartition lpHere = null;
                for (int i = 0; i < lxParts.Count; i++)
                {
                    if (lxParts[i].recPhysicalArea.Contains(Utility.Vector2ToPoint(xCamera.v2ViewPort)))
                    {
                        lpHere = lxParts[i];
                        break;
                    }
                }
                if (lpHere != null)
                {
                    Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = lpHere.recPhysicalArea;
                    Program.game._Level_EnterPartition(lpHere);
                }

                xCamera.Update();
            }
            else
            {
                // Easing in starts from a standstill, and Update ramps the speed back up.
                if (bSlowAtStart)
                {
                    fMoveSpeed = 0;
                }

                // Panning starts from the centre of what the camera shows now.
                v2CurrentPos = Utility.PointToVector2(xCamera.recViewRec.Center);
                xCamera.v2ViewPort = Utility.PointToVector2(xCamera.recViewRec.Center);
            }
        }

        public override void Update()
        {
            if (bToBeDestroyed) { return; }

            iCounter++;

            Vector2 v2Direction = Vector2.Normalize(v2TargetPos - v2CurrentPos);

            // Ease-in is a linear ramp over 18 updates: with a start speed of 4, the speed is 2
            // after 9 updates and 4 after 18.
            if (bSlowAtStart && fMoveSpeed < fStartMoveSpeed)
            {
                this.fMoveSpeed = MathHelper.Lerp(0, fStartMoveSpeed, iCounter / 18f);
                if (fMoveSpeed > fStartMoveSpeed)
                {
                    fMoveSpeed = fStartMoveSpeed;
                }
            }

            // Ease-out begins within fStartMoveSpeed times the whole part of eight times that
            // speed: a speed of 4 gives 4 × 32 = 128 units, while 0.1 gives 0 and never eases.
            // From then on the speed shrinks 5% per update down to a floor of 0.25, and ease-in is
            // switched off.
            if (bSlowAtEnd && Vector2.Distance(v2CurrentPos, v2TargetPos) <= fStartMoveSpeed * ((int)(fStartMoveSpeed * 8)))
            {
                bSlowAtStart = false;
                if (this.fMoveSpeed > 0.25)
                {
                    this.fMoveSpeed *= 0.95f;
                    if (fMoveSpeed < 0.25f)
                    {
                        fMoveSpeed = 0.25f; //otherwise there will be infinite approaches toward the target
                    }
                }
            }

            // The camera arrives when the remaining distance fits in one step, and the view is
            // then set exactly on the target instead of stepping past it.
            if (Vector2.Distance(v2CurrentPos, v2TargetPos) <= fMoveSpeed)
            {
                xCamera.OverrideViewPort(v2TargetPos, -1);
                OnDone();
            }
            else
            {
                v2CurrentPos += v2Direction * fMoveSpeed;
                xCamera.OverrideViewPort(v2CurrentPos, -1);
            }
        }

        public void OnDone()
        {
            bToBeDestroyed = true;
        }
    }
}

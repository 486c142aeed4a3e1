/*
 * Moves a duck inside recMoveRec using pulsed paddling speed, a slowly wandering vertical drift
 * and gradual turns. Each frame, Update adds the heading times fSpeed and fSpeedMod to the
 * position. fSpeedMod decays every frame and is pushed back up on certain animation frames.
 * Horizontal turns start only on early animation frames, either near an edge or when a random
 * countdown runs out. A turn then swings X between -1 and 1 over several frames.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// Duck that paddles back and forth inside an area
    /// </summary>
    public class AmbientDuck : DynamicEnvironment
    {
        public Vector2 v2TravelDirection = new Vector2(1, 0);

        public int iCounter = 0;
        public Rectangle recMoveRec;
        public float fSpeed = 0.15f;
        /// <summary>
        /// Stroke multiplier. It decays by 0.13 per frame, is floored at 1.7, and is boosted on
        /// animation frames 6 and up.
        /// </summary>
        public float fSpeedMod;

        /// <summary>
        /// Non-zero while a turn is in progress; iTurnMoll holds the turn's sign.
        /// </summary>
        public float fTurning;
        public int iTurnMoll;
        /// <summary>
        /// Countdown to an unprompted turn. It is decremented only on animation frames below 4.
        /// </summary>
        public int iSpontaneousTurn;

        public float fYTargetSpeed;
        public int iGetNewYSpeedAt;

        public void SetInfo(Rectangle recMoveRec, bool bSwimRight)
        {
            this.recMoveRec = recMoveRec;

            if (!bSwimRight)
            {
                v2TravelDirection.X = -1;
                xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }

        /// <summary>
        /// Next(600) gives 0 to 599, so the new countdown is 300 to 899 checked frames.
        /// </summary>
        void SetNewSpontTurn()
        {
            iSpontaneousTurn = 300 + Program.GetTheGame().randomInLogic.Next(600);
        }

        public override void Update()
        {
            // Uses the speed multiplier from the previous frame, before the adjustments below.
            xTransform.v2Pos += v2TravelDirection * fSpeed * fSpeedMod;

            fSpeedMod -= 0.13f;

            // Every 60 to 179 frames a new vertical target in [-1, 1) is drawn. Heading Y then
            // steps 0.01 per frame toward it.
            iGetNewYSpeedAt--;
            if (iGetNewYSpeedAt <= 0)
            {
                iGetNewYSpeedAt = Program.GetTheGame().randomInVisual.Next(120) + 60;
                fYTargetSpeed = (float)Program.GetTheGame().randomInVisual.NextDouble() * 2 - 1;
            }
            if (v2TravelDirection.Y < fYTargetSpeed)
            {
                v2TravelDirection.Y += 0.01f;
            }
            else
            {
                v2TravelDirection.Y -= 0.01f;
            }
            // Within 20 units of the top or bottom, the target is forced to point back inward
            // until the next random draw.
            if (xTransform.v2Pos.Y < recMoveRec.Top + 20)
            {
                fYTargetSpeed = 1;
            }
            else if (xTransform.v2Pos.Y > recMoveRec.Bottom - 20)
            {
                fYTargetSpeed = -1;
            }

            // The floor is applied before the boost. For example, from 1.7 on animation frame 6
            // the value becomes max(1.57, 1.7) + 0.05 + 0.2 = 1.95.
            if (fSpeedMod < 1.7f)
            {
                fSpeedMod = 1.7f;
            }
            if (fTurning == 0)
            {
                int iNewFrame = xRenderComponent.GetCurrentAnimation().iRenderedFrame;
                if (iNewFrame > 5)
                {
                    fSpeedMod += 0.05f;
                    if (iNewFrame < 8)
                    {
                        fSpeedMod += 0.2f;
                    }
                }
                else if (iNewFrame < 4)
                {
                    iSpontaneousTurn--;
                    if (v2TravelDirection.X < 0)
                    {
                        // The duck turns when it is within 40 units of the edge ahead or when the
                        // countdown expires.
                        if (xTransform.v2Pos.X - recMoveRec.Left < 40  || iSpontaneousTurn <= 0)
                        {
                            iTurnMoll = 1;
                            fTurning += 1;
                            xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                            SetNewSpontTurn();
                        }
                    }
                    else if (v2TravelDirection.X > 0)
                    {
                        if(recMoveRec.Right - xTransform.v2Pos.X < 40  || iSpontaneousTurn <= 0)
                        {
                            iTurnMoll = -1;
                            fTurning += 1;
                            xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                            SetNewSpontTurn();
                        }
                    }
                }
            }
            else
            {
                // X steps 0.05 per frame, so a full turn from -1 to 1 takes about 40 frames and
                // slows horizontal motion as X passes through zero. X is clamped to ±1 when the
                // turn finishes.
                v2TravelDirection.X += 0.05f * iTurnMoll;
                if (iTurnMoll == 1 && v2TravelDirection.X > 1)
                {
                    fTurning = 0;
                    v2TravelDirection.X = 1;
                }
                else if (iTurnMoll == -1 && v2TravelDirection.X < -1)
                {
                    fTurning = 0;
                    v2TravelDirection.X = -1;
                }
            }
        }
    }
}

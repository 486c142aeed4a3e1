/*
 * Swims a fish back and forth along a run lasting iMoveLength frames. Each time the counter passes
 * that length, it flips the heading and plays animation 2 or 3.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// Fish that swims back and forth
    /// </summary>
    public class AmbientFish : DynamicEnvironment
    {
        public Vector2 v2TravelDirection = new Vector2(-1, 0);

        public int iCounter = 0;
        public int iMoveLength = 0;
        public float fSpeed = 0.15f;

        public void SetInfo(int iMoveLength, bool bSwimRight, float fSpeed)
        {
            this.iMoveLength = iMoveLength;
            this.fSpeed = fSpeed;

            

            if (bSwimRight)
            {
                v2TravelDirection.X = 1;
                xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
            }

            // Gives the fish a random head start of 0 to iMoveLength/2 - 1 frames. The head start
            // is applied to both the counter and the position, so fish are out of step but follow
            // the same path.
            int iPreMoveOffset = Program.GetTheGame().randomInVisual.Next(iMoveLength/2);
            iCounter += iPreMoveOffset;
            xTransform.v2Pos.X += iPreMoveOffset * fSpeed * (bSwimRight ? 1 : -1);
        }


        public override void Update()
        {
            // While animation 2 or higher plays, the fish stays in place.
            if (xRenderComponent.iActiveAnimation < 2)
            {
                xTransform.v2Pos += v2TravelDirection * fSpeed;
            }
            iCounter++;

            // With iMoveLength of 100, the heading flips after 101 frames.
            if (iCounter > iMoveLength)
            {
                v2TravelDirection.X *= -1;
                iCounter = 0;
                if (v2TravelDirection.X == -1)
                {
                    xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else
                {
                    xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
        }
    }
}

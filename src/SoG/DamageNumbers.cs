/*
 * A floating number that drifts sideways at a fixed random rate, rises, slows and then falls,
 * fades out and flags itself for destruction about 60 frames in. A static counter gives each
 * instance an ID, so the count of instances spawned since then tells its age. With the dmgnumbers
 * release debug flag, that age caps the scale and alpha of older numbers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SoG
{
    public class DamageNumbers : NoticeNumbers
    {
        #region Fields (3) 

        public static ulong TotalSpawnedDamageNumbers = 0;
        public ulong iThisID;
        private float fAngle;

        #endregion Fields 

        #region Constructors (1) 

        public DamageNumbers(Vector2 v2Origin, int iNumber, bool bUseSign, NumberTileset enTileset, bool bDontUseGuiLayer = false)
            : base(v2Origin, iNumber, bUseSign, enTileset, bDontUseGuiLayer)
        {
            // Horizontal drift per frame, uniform between -0.3 and 0.3.
            fAngle = -0.3f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.6f;

            iThisID = TotalSpawnedDamageNumbers++;
            if (iNumber == 0)
            {
                // A zero is never shown: it is unregistered and flagged at once, though it still
                // takes an ID.
                bToBeDestroyed = true;
                xRenderComponent.Unregister();
            }
        }

        #endregion Constructors 

        #region Methods (1) 

        // Public Methods (1) 

        public override void Update()
        {
            int iFadeLength = 45;
            int iTransitionLength = 40;
            int iTotalWait = 60;
            float fRiseRate = 2f;

            if (iFlash > 0)
            {
                iFlash++;
                // White grade falls toward 0 as iFlash counts up to iFlashTarget, and the effect
                // is cleared when it gets there.
                float fAmount = 1f - iFlash / (float)iFlashTarget;
                xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fAmount;
                if (iFlash == iFlashTarget) { xRenderComponent.ClearEffect(); }
            }

            xRenderComponent.Update();

            // Vertical speed goes linearly from -2 at frame 0 through 0 at frame 40 to positive
            // values after that; at frame 20 it is -1.
            float fSpeed = -fRiseRate + iFrameCount / ((float)iTransitionLength) * fRiseRate;

            float fAlpha = 1f;
            if (iFrameCount > iFadeLength)
            {
                // After frame 45, alpha drops over 15 frames: at frame 52 it is 1 - 7/15, about
                // 0.53, and it reaches 0 at frame 60.
                fAlpha = 1f - (float)(iFrameCount - iFadeLength) / (iTotalWait - iFadeLength); ;
            }
            iFrameCount++;
            xTransform.v2Pos += new Vector2(fAngle, fSpeed);

            xRenderComponent.fAlpha = fAlpha;

            float fLowerBound = 0.2f;
            float fShrinkFactor = 1f;
            // The newest number has distance 1. Beyond 3, each step takes off 0.1, so distance 5
            // gives 0.8, and from distance 11 on the 0.2 floor holds.
            ulong iDistance = TotalSpawnedDamageNumbers - iThisID;
            if (iDistance > 3)
            {
                fShrinkFactor = 1f - ((float)iDistance - 3) / 10f;
            }
            if (fShrinkFactor < fLowerBound) { fShrinkFactor = fLowerBound; }
            if (CAS.IsDebugFlagSet_Release("dmgnumbers"))
            {
                if (xRenderComponent.fScale > fShrinkFactor) { xRenderComponent.fScale = fShrinkFactor; }
                if (xRenderComponent.fAlpha > fShrinkFactor) { xRenderComponent.fAlpha = fShrinkFactor; }
            }

            if (iFrameCount > iTotalWait)
            {
                bToBeDestroyed = true;
            }
        }

        #endregion Methods 
    }
}

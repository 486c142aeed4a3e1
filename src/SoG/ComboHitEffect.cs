/*
 * Shows a "N HITS!" label above a NoticeNumbers parent once that parent has run 30 frames. The
 * constructor registers a DelegateRenderComponent that calls Render. Update follows the parent's
 * position and animates v2Scale: the label widens in, holds, then flattens and flags itself for
 * destruction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class ComboHitEffect : IEffect
    {
        public DelegateRenderComponent rcDelegate;

        public int iCounter;
        public int iNumber;

        public Vector2 v2Scale = Vector2.Zero;

        public NoticeNumbers xDamageNumbers;

        public ComboHitEffect(NoticeNumbers xParent, int iHitNumbers)
            : base()
        {
            xDamageNumbers = xParent;
            iNumber = iHitNumbers;

            this.xTransform = new TransformComponent(Vector2.Zero);
            this.rcDelegate = new DelegateRenderComponent(this.Render);
            this.xRenderComponent = rcDelegate;
            Program.game.xRenderMaster.RegisterGUIRenderComponent(this.xRenderComponent);
        }
        #region Update
        public override void Update()
        {
            // Until the parent reaches frame 30, nothing moves or counts, and v2Scale keeps its
            // zero default.
            if (xDamageNumbers.iFrameCount < 30)
                return;

            this.xTransform.v2Pos = xDamageNumbers.xTransform.v2Pos + new Vector2(2, -24);
            
            iCounter++;

            // iCounter is already 1 on the first counted frame, so the width goes 0.2, 0.4, 0.6,
            // 0.8, then 1 at counter 5, and stays full through counter 40.
            if (iCounter < 5)
            {
                v2Scale = new Vector2(iCounter / 5.0f, 1);
            }
            if (iCounter == 5)
            {
                v2Scale = new Vector2(1, 1);
            }
            if (iCounter > 40)
            {
                // The height drops 0.2 per frame: counter 41 gives 0.8, and counter 45 gives 0,
                // which sets bToBeDestroyed.
                float fScale = (iCounter - 40) / 5.0f;
                fScale = 1-fScale;
                this.v2Scale = new Vector2(1, fScale);
                if (fScale <= 0)
                    bToBeDestroyed = true;
            }
           
         }
         #endregion

        public void Render(SpriteBatch spriteBatch)
       {
           string s = iNumber + " HITS!";
           // The origin is half the measured text size, so the label is centred on its position
           // and scales about its middle.
           Vector2 v2Origin = Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(s) / 2);
           Program.game._RenderMaster_RenderTextWithOutline(FontManager.Reg7, s, this.xTransform.v2Pos - Program.game.xCamera.v2TopLeft, v2Origin, v2Scale, Color.White, Color.Black * .4f, false);
       }

    }
}

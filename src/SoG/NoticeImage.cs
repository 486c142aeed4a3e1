/*
 * Shows an item image or a loaded texture that rises, fades in and out, and then flags itself for
 * destruction, all driven by frame thresholds. Each constructor builds a StaticRenderComponent,
 * sets the thresholds and move speed for its notice type, and registers the component with the
 * render master. Update advances iFrameCount and derives the render offset, the alpha and
 * optionally the scale from those thresholds. A pause threshold can hold the effect on one frame
 * until a watched render component's animation changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class NoticeImage : IEffect
    {
        public enum ItemNoticeType
        {
            None, 
            TreasureChest,
            Digging,
            Immediate,
            PhaseShiftShape
        }

        public string sAsset;
        /// <summary>
        /// This is the current frame; the threshold fields below are compared against it in Update,
        /// and some constructors start it above zero to shorten the timeline.
        /// </summary>
        public int iFrameCount;

        /// <summary>
        /// Alpha ramps from 0 at iFadeInFrame to 1 at iFadeInFinishFrame; when both stay 0, the
        /// image is fully opaque from the first update.
        /// </summary>
        public int iFadeInFrame;
        public int iFadeInFinishFrame;

        /// <summary>
        /// Alpha falls from 1 at iFadeFrame to 0 at iFinishFrame, and one frame past iFinishFrame
        /// the effect is destroyed.
        /// </summary>
        public int iFadeFrame = 40;
        public int iFinishFrame = 65;

        /// <summary>
        /// The render offset moves by fMoveSpeed only while iFrameCount is below this value;
        /// negative speeds move the image up the screen.
        /// </summary>
        public int iStopFrame = 65;

        public float fMoveSpeed = -1;

        ItemNoticeType enItemNoticeType;

        /// <summary>
        /// When this is set, the scale follows the alpha during the fade-out, so the image shrinks
        /// as it fades.
        /// </summary>
        public bool bScaleAndFade = false;

        public PlayerRenderComponent xPRC;

        public AnimatedRenderComponent xARC;

        /// <summary>
        /// This is compared with xARC's active animation, and the pause holds while they match.
        /// </summary>
        public ushort iCustomItemGetAnimationID;
      

        /// <summary>
        /// A negative value disables the pause. Only the Immediate branch of the player constructor
        /// sets it, and that branch also sets xPRC, which Update reads when xARC is null.
        /// </summary>
        public int iPauseFrame = -1;

        /// <summary>
        /// Loads sAsset through the content manager and keeps the default thresholds. The image
        /// rises 1 unit per frame until frame 65, fades out between frames 40 and 65, and is
        /// destroyed on frame 66.
        /// </summary>
        public NoticeImage(Vector2 v2Origin, string sAsset)
            : base()
        {
            StaticRenderComponent xRC = new StaticRenderComponent();

            xTransform = new TransformComponent(v2Origin);
            xRC.xTransform = xTransform;
            xRC.txTexture = Program.GetTheGame().Content.Load<Texture2D>(sAsset);
            xRC.v2Offset = Utility.PointToVector2(xRC.txTexture);

            xRenderComponent = xRC;
            Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(xRenderComponent);
        }

        /// <summary>
        /// Ties the image to a player render component. Only Immediate and PhaseShiftShape build a
        /// render component here, and enItemNoticeType keeps its default.
        /// </summary>
        public NoticeImage(PlayerRenderComponent xRC, ItemCodex.ItemTypes enItemType, ItemNoticeType enNoticeType)
        {
            if (enNoticeType == NoticeImage.ItemNoticeType.Immediate)
            {
                xPRC = xRC;
                StaticRenderComponent stRC = new StaticRenderComponent();

                xTransform = new TransformComponent(xRC.xTransform.v2Pos);
                stRC.xTransform = xTransform;
                stRC.txTexture = ItemCodex.GetItemDescription(enItemType).txDisplayImage;
                stRC.v2Offset = Utility.PointToVector2(stRC.txTexture);
                stRC.fScale = 1;
                stRC.v2OffsetRenderPos = new Vector2(0, -23);
                // Starting at 30 with the pause at 50, the image rises 0.35 per update over frames
                // 31 to 49. It then holds at 50 while the player's animation is either listed ID,
                // fades from 51 to 60 and is destroyed on 61.
                iFrameCount = 30;
                iFadeInFrame = 35;
                iFadeInFinishFrame = 50;

                iStopFrame = 50;
                iPauseFrame = 50;
                iFadeFrame = 51;
                iFinishFrame = 60;

                fMoveSpeed = -.35f;
                xRenderComponent = stRC;

                Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xRenderComponent);
            }
            else if (enNoticeType == NoticeImage.ItemNoticeType.PhaseShiftShape)
            {
                xPRC = xRC;
                StaticRenderComponent stRC = new StaticRenderComponent();

                xTransform = new TransformComponent(xRC.xTransform.v2Pos);
                stRC.xTransform = xTransform;
                stRC.txTexture = ItemCodex.GetItemDescription(enItemType).txDisplayImage;
                stRC.v2Offset = Utility.PointToVector2(stRC.txTexture);
                stRC.fScale = 1;
                stRC.v2OffsetRenderPos = new Vector2(0, -23);
                iFrameCount = 0;
                iFadeInFrame = 2;
                iFadeInFinishFrame = 8;
                iStopFrame = 8;

                iFadeFrame = 60;
                iFinishFrame = 80;
                // The image rises 3 per frame over frames 1 to 7 while fading in between frames 2
                // and 8, then stays opaque until it fades out over frames 60 to 80.
                fMoveSpeed = -3;
                xRenderComponent = stRC;
                // The component is redrawn at the player's own transform, so the shape follows the
                // player; the xTransform created above is no longer the one drawn.
                xRenderComponent.xTransform = xPRC.xTransform;
                Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xRenderComponent);
            }
        }

        /// <summary>
        /// Builds the image from an ItemCodex entry's display image. The three handled types differ
        /// in render offset, timeline and registration call: TreasureChest uses
        /// RegisterSortedRenderComponent, while Digging and Immediate use RegisterAboveSorted.
        /// </summary>
        public NoticeImage(Vector2 v2Origin, ItemCodex.ItemTypes enItemType, ItemNoticeType enNoticeType)
            : base()
        {
            this.enItemNoticeType = enNoticeType;

            if (enNoticeType == ItemNoticeType.TreasureChest)
            {
                StaticRenderComponent xRC = new StaticRenderComponent();

                xTransform = new TransformComponent(v2Origin);
                xRC.xTransform = xTransform;
                xRC.txTexture = ItemCodex.GetItemDescription(enItemType).txDisplayImage;
                xRC.v2Offset = Utility.PointToVector2(xRC.txTexture);
                xRC.fScale = 1;
                xRC.v2OffsetRenderPos = new Vector2(0, -18);
                
                // No fade-in thresholds are set, so the image is opaque at once. It rises until
                // frame 40, holds, fades from 70 to 80 and is destroyed on frame 81.
                iStopFrame = 40;
                
                iFadeFrame = 70;
                iFinishFrame = 80;

                fMoveSpeed = -.35f;

                xRenderComponent = xRC;
                Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);


            }
            else if(enNoticeType == ItemNoticeType.Digging)
            {
                StaticRenderComponent xRC = new StaticRenderComponent();

                xTransform = new TransformComponent(v2Origin);
                xRC.xTransform = xTransform;
                xRC.txTexture = ItemCodex.GetItemDescription(enItemType).txDisplayImage;
                xRC.v2Offset = Utility.PointToVector2(xRC.txTexture);
                xRC.fScale = 1;
                xRC.v2OffsetRenderPos = new Vector2(0, -10);

                // Because the fade-in starts at 40, alpha is zero or less through frame 40 while
                // the image is already rising.
                iFadeInFrame = 40;
                iFadeInFinishFrame = 50;
                iStopFrame = 50;

                iFadeFrame = 100;
                iFinishFrame = 110;

                fMoveSpeed = -.35f;

                xRenderComponent = xRC;
                Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xRenderComponent);
            }
            else if(enNoticeType == ItemNoticeType.Immediate)
            {
                StaticRenderComponent xRC = new StaticRenderComponent();
                xTransform = new TransformComponent(v2Origin);
                xRC.xTransform = xTransform;
                xRC.txTexture = ItemCodex.GetItemDescription(enItemType).txDisplayImage;
                xRC.v2Offset = Utility.PointToVector2(xRC.txTexture);
                xRC.fScale = 1.0f;
                xRC.v2OffsetRenderPos = new Vector2(0, -20);

                // Starting at 30 skips ten frames before the fade-in, so the image appears sooner
                // than a Digging notice, which uses the same later thresholds.
                iFrameCount = 30;
                iFadeInFrame = 40;
                iFadeInFinishFrame = 50;
                iStopFrame = 50;
                iFadeFrame = 100;
                iFinishFrame = 110;

                fMoveSpeed = -.35f;
                xRenderComponent = xRC;
                Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xRenderComponent);
            }
        }

        /// <summary>
        /// Uses the same three branches and timelines as the ItemTypes constructor, but draws the
        /// given texture instead of looking one up in ItemCodex.
        /// </summary>
        public NoticeImage(Vector2 v2Origin, Texture2D txTexture, ItemNoticeType enNoticeType)
            : base()
        {
            this.enItemNoticeType = enNoticeType;

            if (enNoticeType == ItemNoticeType.TreasureChest)
            {
                StaticRenderComponent xRC = new StaticRenderComponent();

                xTransform = new TransformComponent(v2Origin);
                xRC.xTransform = xTransform;
                xRC.txTexture = txTexture;
                xRC.v2Offset = Utility.PointToVector2(xRC.txTexture);
                xRC.fScale = 1;
                xRC.v2OffsetRenderPos = new Vector2(0, -18);

                iStopFrame = 40;

                iFadeFrame = 70;
                iFinishFrame = 80;

                fMoveSpeed = -.35f;

                xRenderComponent = xRC;
                Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);


            }
            else if (enNoticeType == ItemNoticeType.Digging)
            {
                StaticRenderComponent xRC = new StaticRenderComponent();

                xTransform = new TransformComponent(v2Origin);
                xRC.xTransform = xTransform;
                xRC.txTexture = txTexture;
                xRC.v2Offset = Utility.PointToVector2(xRC.txTexture);
                xRC.fScale = 1;
                xRC.v2OffsetRenderPos = new Vector2(0, -10);

                iFadeInFrame = 40;
                iFadeInFinishFrame = 50;
                iStopFrame = 50;

                iFadeFrame = 100;
                iFinishFrame = 110;

                fMoveSpeed = -.35f;

                xRenderComponent = xRC;
                Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xRenderComponent);
            }
            else if (enNoticeType == ItemNoticeType.Immediate)
            {
                StaticRenderComponent xRC = new StaticRenderComponent();
                xTransform = new TransformComponent(v2Origin);
                xRC.xTransform = xTransform;
                xRC.txTexture = txTexture;
                xRC.v2Offset = Utility.PointToVector2(xRC.txTexture);
                xRC.fScale = 1;
                xRC.v2OffsetRenderPos = new Vector2(0, -20);

                iFrameCount = 30;
                iFadeInFrame = 40;
                iFadeInFinishFrame = 50;
                iStopFrame = 50;
                iFadeFrame = 100;
                iFinishFrame = 110;

                fMoveSpeed = -.35f;
                xRenderComponent = xRC;
                Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xRenderComponent);
            }
        }

        public override void Update()
        {
            // While paused, iFrameCount and all visuals stay frozen. The pause ends once the
            // watched animation differs, checking xARC against iCustomItemGetAnimationID and
            // otherwise xPRC against two fixed IDs; that update still returns, so motion resumes
            // on the next one.
            if (iPauseFrame >= 0 && iFrameCount >= iPauseFrame)
            {
                if (xARC != null)
                {
                    if (xARC.iActiveAnimation != iCustomItemGetAnimationID)
                        iPauseFrame = -1;
                }
                else
                {
                    if (xPRC.iActiveAnimation != 81 &&
                        xPRC.iActiveAnimation != 83)
                        iPauseFrame = -1;
                }
                return;
            }

            iFrameCount++;

           if(iFrameCount < this.iStopFrame)
               this.xRenderComponent.v2OffsetRenderPos += new Vector2(0, fMoveSpeed);

           if (this.iFrameCount < this.iFadeInFinishFrame)
           {
               // For Digging, frame 45 gives (45 - 40) / 10 = 0.5; frames before iFadeInFrame give
               // zero or less.
               this.xRenderComponent.fAlpha = (this.iFrameCount - this.iFadeInFrame) / (float) (this.iFadeInFinishFrame - this.iFadeInFrame);
           }
           else
               this.xRenderComponent.fAlpha = 1;

            // This step runs after the fade-in, so it overrides that alpha. With a fade at 100 and
            // a finish at 110, frame 105 gives 1 - 5 / 10 = 0.5.
            if (this.iFrameCount >= this.iFadeFrame && this.iFrameCount <= this.iFinishFrame)
            {
                this.xRenderComponent.fAlpha = 1 - ((this.iFrameCount - this.iFadeFrame) / (float)(this.iFinishFrame - this.iFadeFrame));
                if(bScaleAndFade)
                    this.xRenderComponent.fScale = this.xRenderComponent.fAlpha;
            }
            else if (this.iFrameCount > this.iFinishFrame)
                bToBeDestroyed = true;

            
            
         }

        
        
      

    }
}

/*
 * Plays a screen-space ripple distortion centred on a world position. The constructor registers a
 * delegate render component above sorted content and queues it for prerendering. PreRenderParty
 * copies the current playfield, lightly greyed, into a private 640x360 render target and then
 * unqueues itself. The copy is therefore taken once, unless bUpdateSourceAllFrames re-queues it
 * every Update. RenderRipple draws that copy through the ForceFieldRipple shader with progress
 * iRippleCounter / iRippleTime. Update advances the counter and, once it passes iRippleTime,
 * unregisters the component and flags destruction; OnRemove then disposes the render target.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Watchers
{
    public class CreateVisualShockwave : Watcher
    {
        public RenderTarget2D rt2dSourceForRipple;
        public DelegateRenderComponent rcDelegate;
        public int iRippleCounter;
        public int iRippleTime = 60;
        public Vector2 v2RipplePosition;
        /// <summary>
        /// When true, Update re-queues the prerender each frame, so the ripple distorts a live copy
        /// of the playfield instead of the first captured frame.
        /// </summary>
        public bool bUpdateSourceAllFrames = false;
        public Color cTint = Color.White;

        /// <summary>
        /// A ripple whose redrawn playfield is tinted with the colour.
        /// </summary>
        public CreateVisualShockwave(Vector2 v2Center, Color cTint, int iRippleTime = 60) : this(v2Center, iRippleTime)
        {
            this.cTint = cTint;
        }

        public CreateVisualShockwave(Vector2 v2Center, int iRippleTime=60)
        {
            this.iRippleTime = iRippleTime;
            this.v2RipplePosition = v2Center;
            rcDelegate = new DelegateRenderComponent(RenderRipple,
                PreRenderParty);
            Program.game.xRenderMaster.RegisterAboveSorted(rcDelegate);
            // Starting at 1 lets the counter > 0 check in Update advance the ripple; a counter of
            // 0 would stay frozen.
            this.iRippleCounter++;
                rcDelegate.xTransform = new TransformComponent(new Vector2(321, 255) + new Vector2(0, 10000)); // make it so it doesn't render

                rt2dSourceForRipple = new RenderTarget2D(Program.game.GraphicsDevice, 640, 360);

                Program.game.xRenderMaster.AddToPrerenderQueue(rcDelegate);
        }

        public void PreRenderParty(SpriteBatch spriteBatch, GraphicsDevice graphics)
        {
            // Skips a prerender that arrives after OnRemove has disposed the target.
            if (rt2dSourceForRipple.IsDisposed)
            {
                return;
            }
            graphics.SetRenderTarget(this.rt2dSourceForRipple);
            graphics.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            spriteBatch.Draw(RenderMaster.rt2dPlayfieldTarget, Vector2.Zero, null, Color.White);
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(0, 0, 640, 360), Color.Gray * 0.08f);
            spriteBatch.End();

            Program.game.xRenderMaster.RemoveFromPrerenderQueue(rcDelegate);
        }

        public void RenderRipple(SpriteBatch spriteBatch)
        {
            Effect xEffect = Program.game.dsxEffects["ForceFieldRipple"].xEffect;
            Texture2D image = rt2dSourceForRipple;

            float progress = iRippleCounter / (float)iRippleTime;

            // Maps the ripple into 0..1 screen coordinates; a ripple 320,180 units right of and
            // below the camera's top-left gives 0.5,0.5.
            Vector2 v2RippleCenterCoordinate = (v2RipplePosition - this.rcDelegate.xCamera.v2TopLeft) / new Vector2(640, 360);

            xEffect.Parameters["progress"].SetValue(progress);

            xEffect.Parameters["wavewidth"].SetValue(.3f);
            xEffect.Parameters["displacement"].SetValue(.005f);

            xEffect.Parameters["v2RippleSourceCoord"].SetValue(v2RippleCenterCoordinate);

            // The shader can only be bound at Begin, so the caller's batch is ended here and a
            // plain Immediate batch is reopened afterwards for whatever renders next.
            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null, xEffect);
            spriteBatch.Draw(image, new Vector2(0, 0), new Rectangle(0, 0, 640, 360), cTint * 0.7f, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
            

            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null);
        }

        public override void Update()
        {
            
            if (iRippleCounter > 0)
            {
                this.iRippleCounter++;
                // With iRippleTime 60 the counter runs from 1 to 60 while progress climbs to 1,
                // and the watcher ends on the update where the counter reaches 61.
                if (iRippleCounter > iRippleTime)
                {
                    this.iRippleCounter = 0;
                    this.rcDelegate.Unregister();
                    this.bToBeDestroyed = true;
                }
            }

            if (bUpdateSourceAllFrames)
            {
                Program.game.xRenderMaster.AddToPrerenderQueue(rcDelegate);
            }
        }

        public override void OnRemove()
        {
            if (rt2dSourceForRipple != null && !rt2dSourceForRipple.IsDisposed)
            {
                rt2dSourceForRipple.Dispose();
            }
        }
    }
}

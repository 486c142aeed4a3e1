/*
 * Draws a light sprite through an AnimatedRenderComponent and can follow a mount entity by copying
 * its position plus an offset each frame. The scale and alpha given through the setters are kept
 * as origin values, because the destruction animations and the flicker compute every frame's
 * render values from them rather than from the render component's current values. Update first
 * advances the counter, then follows the mount or starts destruction once the mount is flagged. It
 * then runs the chosen destruction animation, and finally the flicker, which only runs while the
 * light is not being destroyed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace SoG
{
    public class DynamicLight : IEntity
    {
        static public ushort iIDPool;

        public ushort iID;
        public Vector2 v2Offset = Vector2.Zero;
        public IEntity xMountObject;
        /// <summary>
        /// Immediate flags the light for removal at once, Flash swells and then shrinks and fades
        /// over 50 frames, and Fade shrinks and fades over 30 frames.
        /// </summary>
        public enum DestructionType { Immediate, Flash, Fade };
        public DestructionType enDestructionType;

        /// <summary>
        /// The getter reads only the X component, while the setter writes the value to both axes,
        /// so a non-uniform origin scale is made uniform by setting this.
        /// </summary>
        public float fOriginScale { get { return v2OriginScale.X; } set { v2OriginScale = new Vector2(value, value); } }
        public Vector2 v2OriginScale = new Vector2(1, 1f);
        public float fOriginAlpha = 1f;
        public bool bInDestruction;
        /// <summary>
        /// Frame counter for the Flash and Fade animations, advanced once per Update while the
        /// light is being destroyed.
        /// </summary>
        public int iFlashDestroy;
        /// <summary>
        /// Fraction of the origin alpha that the flicker removes at its deepest point, and 0 turns
        /// flicker off; iFlickerInterval is the length in frames of each half of the flicker cycle.
        /// </summary>
        public float fFlicker;
        public int iFlickerInterval = 30;
        /// <summary>
        /// Frames since creation, advanced once per Update; subclasses can use it as a clock.
        /// </summary>
        public int iCounter;

        public AnimatedRenderComponent xRenderComponent;

        public DynamicLight()
        {
            xTransform = new TransformComponent(Vector2.Zero);
            xRenderComponent = new AnimatedRenderComponent(this);

            enEntityType = EntityType.DynamicLight;
        }

        /// <summary>
        /// Both setters store the value as the origin and also apply it to the render component, so
        /// the light looks right before any animation overwrites it.
        /// </summary>
        public void SetAlpha(float fAlpha)
        {
            fOriginAlpha = fAlpha;
            xRenderComponent.fAlpha = fAlpha;
        }
        public void SetScale(float fScale)
        {
            fOriginScale = fScale;
            xRenderComponent.fScale = fScale;
        }
        public void SetScale(Vector2 v2Scale)
        {
            v2OriginScale = v2Scale;
            xRenderComponent.v2Scale = v2Scale;
        }


        public override void Update()
        {
            iCounter++;
            // The Destroy call is guarded by bInDestruction so that a mount which stays flagged
            // across several frames does not restart the animation.
            if (xMountObject != null)
            {
                if (xMountObject.bToBeDestroyed)
                {
                    if (bInDestruction == false)
                        Destroy();
                }
                else
                    xTransform.v2Pos = xMountObject.xTransform.v2Pos + v2Offset;
            }

            if (bInDestruction)
            {
                if (enDestructionType == DestructionType.Flash)
                {
                    Vector2 v2ScaleTmp = new Vector2(1,1);
                    float fAlpha = 1;

                    // For example, with an origin scale of 1, frames 0 to 14 grow the scale
                    // towards 1.5 at full alpha. Frames 15 to 49 bring it from 1.5 down to 0.525
                    // while alpha falls from 1 to 0. Frame 50 and every later frame hold 0.525 at
                    // alpha 0 and flag the light.
                    Vector2 v2BigScale = v2OriginScale * 0.5f;

                    float fFlashIncTime = 15f;
                    float fShrinkTime = 50f;
                    if (iFlashDestroy < fFlashIncTime)
                        v2ScaleTmp = v2OriginScale + v2BigScale * (iFlashDestroy / fFlashIncTime);
                    else if (iFlashDestroy < fShrinkTime)
                    {
                        // The factor falls from 1 to 0.35 across the 35 frames after the peak, and
                        // alpha falls linearly over the same span.
                        v2ScaleTmp = (v2OriginScale + v2BigScale) * (1 - (iFlashDestroy - fFlashIncTime) / (fShrinkTime - fFlashIncTime) * 0.65f);
                        fAlpha = 1 - (iFlashDestroy - fFlashIncTime) / (fShrinkTime - fFlashIncTime);
                    }
                    else
                    {
                        v2ScaleTmp = (v2OriginScale + v2BigScale) * 0.35f;
                        fAlpha = 0;
                        bToBeDestroyed = true;
                    }

                    xRenderComponent.v2Scale = v2ScaleTmp;
                    xRenderComponent.fAlpha = fAlpha;
          
                    iFlashDestroy++;
                }
                else if(enDestructionType == DestructionType.Fade)
                {
                    // For example, with origin scale 1 and alpha 1, frame 15 gives scale 0.5 and
                    // alpha 0.5, and frame 30 sets both to zero and flags the light. Alpha drops
                    // by 1/30 per frame whatever the origin alpha is.
                    float fShrinkTime = 30;
                    float fScaleTmp = fOriginScale;
                    float fAlphaTmp = fOriginAlpha;

                    if (iFlashDestroy < fShrinkTime)
                    {
                        fScaleTmp = fOriginScale * (1 - (iFlashDestroy) / fShrinkTime);
                        fAlphaTmp = fOriginAlpha - (iFlashDestroy) / fShrinkTime;
                    }
                    else
                    {
                        fScaleTmp = 0;
                        fAlphaTmp = 0;
                        bToBeDestroyed = true;
                    }

                    xRenderComponent.fScale = fScaleTmp;
                    xRenderComponent.fAlpha = fAlphaTmp;

                    iFlashDestroy++;
                }
            }

            // Flicker is skipped during destruction so that it does not overwrite the alpha set by
            // the destruction animation.
            if (fFlicker > 0 && bInDestruction == false)
            {
                // The phase comes from the game's global in-game frame count rather than from
                // iCounter, so lights with the same interval flicker in step with each other.
                int iCount = (int)(Program.GetTheGame().xStateMaster.iInGameFrameUpdates % (iFlickerInterval * 2));

                // Alpha dips linearly and then recovers over 2 × iFlickerInterval frames. With
                // fFlicker 0.3, alpha 1 and an interval of 30, count 15 gives 0.85, count 30 gives
                // the minimum of 0.7, count 45 gives 0.85, and count 59 gives about 0.99.
                if (iCount < iFlickerInterval)
                    xRenderComponent.fAlpha = fOriginAlpha - fFlicker * fOriginAlpha * iCount / iFlickerInterval;
                else
                    xRenderComponent.fAlpha = fOriginAlpha - fFlicker * fOriginAlpha * (1 - (iCount - iFlickerInterval) / (float)iFlickerInterval);
            }
        }

        /// <summary>
        /// Only starts destruction. The Flash and Fade animations are stepped and finished by
        /// Update, and the entity is removed only once bToBeDestroyed is set.
        /// </summary>
        public void Destroy()
        {
            bInDestruction = true;
            if (enDestructionType == DestructionType.Immediate)
                bToBeDestroyed = true;
            else if (enDestructionType == DestructionType.Flash)
            {
                // Flash starts at frame 1 and takes the render component's current scale as the
                // origin, so the swell starts from the light's present size.
                iFlashDestroy = 1;

                fOriginScale = xRenderComponent.fScale;
            }
        }
    }
}

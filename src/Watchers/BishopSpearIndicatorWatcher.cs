/*
 * Draws a red telegraph line from an origin toward a target that grows over iTimeToComplete frames
 * after an optional delay. The constructor builds start and end sprites aimed along the direction.
 * OnAdd registers both sprites and starts fading the start sprite at once. Each Update turns the
 * elapsed frames into a distance travelled and spawns as many evenly spaced animated effects as
 * that distance has passed, moving the end sprite along with them. Every spawned piece gets its
 * own fade watcher, and the watcher flags itself for destruction once the end sprite's fade has
 * had time to finish.
 */
using System;
using SoG;
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class BishopSpearIndicatorWatcher : Watcher
    {
        public Vector2 v2Origin;
        public Vector2 v2Target;
        public int iTimeToComplete;
        /// <summary>
        /// Spacing in world units between spawned effects; it is also the step the end sprite
        /// advances by.
        /// </summary>
        public float fDistanceBetweenEffects;
        public Animation xAnimationToCreate;
        public int iFadeAfter = 30;
        public int iFadeTime = 12;

        public StaticRenderComponent xStart; // rotated towards direction based on target
        public StaticRenderComponent xEnd;

        public Vector2 v2Dir;
        /// <summary>
        /// Where the next effect spawns; it starts at the origin and moves one spacing step per
        /// effect.
        /// </summary>
        public Vector2 v2PreviousEffect;
        public int iCounter;
        /// <summary>
        /// Travel distance at which the next effect is due; it rises by fDistanceBetweenEffects for
        /// each effect spawned.
        /// </summary>
        float fNextEffect = 0f;

        public BishopSpearIndicatorWatcher( Vector2 v2Origin, Vector2 v2Target,
            int iTimeToComplete, float fDistanceBetweenEffects, Animation xAnimationToCreate,
            int iDelay=0)
        {
            // These override the field initializers, so every instance uses 22 and 10.
            this.iFadeAfter = 22;
            this.iFadeTime = 10;

            // A negative start makes Update return early for iDelay frames before the line begins
            // growing.
            this.iCounter = -iDelay;

            this.v2Origin = v2Origin;
            this.v2Target = v2Target;

            this.iTimeToComplete = iTimeToComplete;
            this.fDistanceBetweenEffects = fDistanceBetweenEffects;
            this.xAnimationToCreate = xAnimationToCreate;

            v2Dir = Utility.Normalize(v2Target - v2Origin);
            v2PreviousEffect = v2Origin;

            xStart = new StaticRenderComponent(CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Bishop/Javelin/Indicator/Start"),
                new TransformComponent(v2Origin));
            xStart.v2Offset = new Vector2(4, 8);
            xStart.fRotation = Utility.Vector2ToRadiansReverse(Utility.Normalize(v2Target - v2Origin));
            xStart.cColor = new Color(244, 50, 77);
            xStart.fAlpha = 0.7f;
            xStart.fVirtualHeight = -100f;

            xEnd = new StaticRenderComponent(CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Bishop/Javelin/Indicator/End"),
                new TransformComponent(v2Origin));
            xEnd.v2Offset = new Vector2(0, 8);
            xEnd.fRotation = Utility.Vector2ToRadiansReverse(Utility.Normalize(v2Target - v2Origin));
            xEnd.cColor = new Color(244, 50, 77);
            xEnd.fAlpha = 0.7f;
            xEnd.fVirtualHeight = -100f;

        }

        public override void OnAdd()
        {
            Program.game.xRenderMaster.RegisterSortedRenderComponent(xStart);
            Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xStart, iFadeTime, iFadeAfter, null, xStart.fAlpha, 0), true);

            Program.game.xRenderMaster.RegisterSortedRenderComponent(xEnd);
        }

        public override void OnRemove()
        {
            xStart.Unregister();
            xEnd.Unregister();
        }

        public override void Update()
        {
            iCounter++;
            if (iCounter < 0)
            {
                return;
            }
            
            // calculate how "far" we've travelled
            float fDistanceThisFrame = iCounter / (float)iTimeToComplete 
                * Vector2.Distance(v2Target, v2Origin);

            // check if any effects missed
            while (fDistanceThisFrame > fNextEffect)
            {
                // Spawning stops for good on the frame the full length is reached. Example: 100
                // units over 20 frames with spacing 10 covers 5 units per frame, so an effect
                // appears every second frame; with spacing 2 the loop spawns two or three per
                // frame to keep up.
                if (iCounter >= iTimeToComplete)
                {
                    break;
                }

                // spawn new effect at prev coords
                SortedAnimated xNewEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2PreviousEffect, xAnimationToCreate));

                // When the direction points right, the end sprite sits one step ahead of the
                // newest effect; otherwise it sits on the effect itself.
                if (v2Dir.X > 0)
                {
                    xEnd.xTransform.v2Pos = v2PreviousEffect + (v2Dir*fDistanceBetweenEffects);
                }
                else
                {
                    xEnd.xTransform.v2Pos = v2PreviousEffect;
                }
                
                // update prev coords
                v2PreviousEffect += v2Dir * fDistanceBetweenEffects;

                xNewEffect.xRenderComponent.fVirtualHeight = -100f;
                xNewEffect.xRenderComponent.fAlpha = 0.7f;
                fNextEffect += fDistanceBetweenEffects;

                xNewEffect.xRenderComponent.cColor = new Color(244, 50, 77);

                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xNewEffect.xRenderComponent, iFadeTime, iFadeAfter, null, xNewEffect.xRenderComponent.fAlpha, 0), true);
            }

            // The end sprite starts fading only once travel completes, whereas the start sprite
            // began fading in OnAdd.
            if (iCounter == iTimeToComplete)
            {
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xEnd, iFadeTime, iFadeAfter, null, xEnd.fAlpha, 0), true);
            }

            // Destruction waits for the end sprite's fade delay plus its fade time; with these
            // values that is 32 frames after completion.
            if (iCounter == iTimeToComplete + iFadeAfter + iFadeTime)
            {
                this.bToBeDestroyed = true;
            }
        }
    }
}

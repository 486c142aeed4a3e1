/*
 * Moves a sorted animated effect by a velocity each update, decays that velocity, spins it,
 * shrinks it after 30 updates and fades it out over its last frames. It marks itself for
 * destruction when its lifetime is reached. On its first update it also spawns one sand-fall
 * effect at its current position. Movement only happens while the current animation has
 * bIsMoveCancellable set. The velocity is multiplied by v2TravelDirSpeedFactor per axis before it
 * is applied.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _Effect_FallingAnimated : SortedAnimated
    {
        /// <summary>
        /// Added to the position each moving update, then multiplied by fSpeedMod every update.
        /// </summary>
        protected Vector2 v2TravelDirSpeed;
        /// <summary>
        /// Per-axis multiplier on the applied velocity; (1,0), for example, keeps only horizontal
        /// motion.
        /// </summary>
        public Vector2 v2TravelDirSpeedFactor = new Vector2(1f, 1f);
        /// <summary>
        /// A value of 1 keeps speed constant; 0.9 makes the velocity 10% smaller every update,
        /// moving or not.
        /// </summary>
        protected float fSpeedMod = 1f;
        /// <summary>
        /// Number of final updates over which alpha ramps down to zero.
        /// </summary>
        public int iFadeBeforeEnd;
        protected int iSurviveTime;
        protected int iCounter;
        /// <summary>
        /// Added to the render rotation every update.
        /// </summary>
        public float fRotationMod;

        public _Effect_FallingAnimated(Vector2 v2Position, SortedAnimatedEffects enEffect, Vector2 p_v2TravelDirSpeed, int p_iSurviveTime, int p_iFadeBeforeEnd, float p_fSpeedMod)
            : base(v2Position, enEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
        {
            
            this.v2TravelDirSpeed = p_v2TravelDirSpeed;
            this.iSurviveTime = p_iSurviveTime;
            this.iFadeBeforeEnd = p_iFadeBeforeEnd;
            this.fSpeedMod = p_fSpeedMod;
        }

        public _Effect_FallingAnimated(Vector2 v2Position, SortedAnimatedEffects enEffect, Vector2 p_v2TravelDirSpeed, int p_iSurviveTime)
            : base(v2Position, enEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
        {

            this.v2TravelDirSpeed = p_v2TravelDirSpeed;
            this.iSurviveTime = p_iSurviveTime;
        }

        public _Effect_FallingAnimated(SortedAnimatedEffects enEffect, Vector2 p_v2TravelDirSpeed, int p_iSurviveTime) :
            base(enEffect)
        {
            

            this.v2TravelDirSpeed = p_v2TravelDirSpeed;
            this.iSurviveTime = p_iSurviveTime;
        }

        /// <summary>
        /// Guards the sand spawn so it runs once per effect.
        /// </summary>
        private bool bAddedSand = false;

        public override void Update()
        {
         

            if ((xRenderComponent as AnimatedRenderComponent).GetCurrentAnimation().bIsMoveCancellable)
            {
                this.xTransform.v2Pos += v2TravelDirSpeed * v2TravelDirSpeedFactor;
            }

            //So it also adds some sand.
            if (!bAddedSand)
            {
                bAddedSand = true;
                Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, SortedAnimatedEffects._Unique_FlyingTemple_SandFallA,
                   RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            }
            this.iCounter++;
            v2TravelDirSpeed *= fSpeedMod;
            this.xRenderComponent.fRotation += fRotationMod;
            if (iCounter > 30)
            {
                // Compounding 0.993 per update roughly halves the scale 100 updates after frame 30
                // (0.993^100 ≈ 0.495).
                xRenderComponent.fScale *= 0.993f;
            }

            if (iCounter >= this.iSurviveTime)
            {
                // The rest of Update, including the fade and base.Update, still runs on the frame
                // the flag is set.
                this.bToBeDestroyed = true;
            }

            if (this.iCounter >= this.iSurviveTime - this.iFadeBeforeEnd)
            {
                int iTime = this.iSurviveTime - this.iCounter;
                // With survive 60 and fade 20, alpha is 1 at counter 40, 0.5 at 50 and 0 at 60.
                this.xRenderComponent.fAlpha = iTime / (float)this.iFadeBeforeEnd;
            }
            base.Update();
        }

        public override IEffect Clone()
        {
            // Built with the short constructor and then given the fade length; the clone takes the
            // current, already decayed velocity.
            return new _Effect_FallingAnimated(this.xTransform.v2Pos, this.enEffectType, this.v2TravelDirSpeed, this.iSurviveTime)
            {
                iFadeBeforeEnd = this.iFadeBeforeEnd
            };
        }
    }
}

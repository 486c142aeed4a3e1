/*
 * Drives one flying sprite through a startup spiral and then a loop of diving at a target and
 * swinging back out around an origin point. The constructor builds the sprite and a seeded Random.
 * SetOwner must then set the origin and target, the starting heading and a fade-in, and hand this
 * effect's transform to the sprite's render component. Each Update moves the position by direction
 * times velocity, then runs one state step: spiral, coast away, turn toward a fresh random aim
 * point near the origin, then dash. Setting bToDie stops the loop and schedules a fade-out and
 * destruction.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class Effect_SwarmingBat : IEffect
    {
        public int iTailHurtboxes = 5;
        public int iTailHurtboxDelay = 6;

        private Random randMos;
        public SortedAnimated xAnimasa;

        public Vector2 v2Origin = Vector2.Zero;
        public Vector2 v2Direction = Vector2.Zero;

        private float fMaximumAllowedLocalDistance = 5.0f;

        public float fVelocity = 6.0f;
        public float fFastVelocity = 6.0f;

        public int iDestroyAt = 100;

        public enum State
        {
            OriginCircling,
            FlyingToTarget,
            FlyingFromTarget,
            RecalibratingAim
        }
        public State enState;

        public int iCrossedTarget = -1;

        public bool bToDie;

        public bool bRecalibrateAim;

        private int iCounter;

        /// <summary>
        /// Frames of startup spiral. Each frame turns the heading by 0.2 radians, so the default 60
        /// frames turn 12 radians, nearly two full loops.
        /// </summary>
        public int iStartup = 60;

        /// <summary>
        /// Frames spent coasting in FlyingFromTarget before a new aim is picked, unless bToDie is
        /// set.
        /// </summary>
        public int iRubberBand = 40;

        public Vector2 v2Target;

        public float fCurDir;

        public int iInAttackFlight;

        /// <summary>
        /// Makes the sprite switch to the animation of the direction the bat is heading.
        /// </summary>
        public bool bChangeAnimationOnTurn;

        private int iExistTimer;

        public float fStartRotation;
        /// <summary>
        /// The seed feeds the Random used to pick aim points, so bats built with different seeds
        /// spread their dives differently.
        /// </summary>
        public Effect_SwarmingBat(int iSeed, float fStartRotation, Vector2 v2Pos, SortedAnimated.SortedAnimatedEffects enEfe = SortedAnimated.SortedAnimatedEffects.Crow)
        {
            this.fStartRotation = fStartRotation;
            this.randMos = new Random(iSeed);
            xAnimasa = new SortedAnimated(v2Pos, enEfe, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
            this.xTransform.SetBoth(v2Pos);
        }

        public void SetOwner(Vector2 v2CenterTarget, int iFadeIn = 30)
        {
            this.v2Origin = v2CenterTarget;
            this.v2Target = v2CenterTarget;
            // Velocity restarts at 1, and the spiral adds 0.1 per frame up to fFastVelocity,
            // reaching 6 after about 50 frames.
            fVelocity = 1.0f;
            fFastVelocity = 6.0f;
            iRubberBand = 40;

            v2Direction = Utility.RadiansToVector2(fStartRotation);
            Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(this.xAnimasa.xRenderComponent, iFadeIn, 1.0f, 0.0f), true);
            // Gives the render component this effect's transform, so the sprite is drawn at the
            // positions Update writes.
            this.xAnimasa.xRenderComponent.xTransform = this.xTransform;
        }

        public override void Update()
        {
            xAnimasa.Update();

            iExistTimer++;

            this.xTransform.v2Pos += v2Direction * fVelocity;
            // Server position is kept equal to the local position every frame.
            this.xTransform.v2ServerPos = xTransform.v2Pos;

            if (iStartup > 0)
            {
                iCounter++;
                if (iCounter < 60 && fVelocity < fFastVelocity)
                {
                    fVelocity += 0.1f;
                }
                float fDir = Utility.Vector2ToRadiansReverse(v2Direction);
                float fDeltaDir = 0.2f;
                fDir += fDeltaDir;
                v2Direction = Utility.RadiansToVector2(fDir);
                iStartup--;
                if (iStartup == 0)
                {
                    iCounter = 0;
                    // Coasting starts with the counter at 0, so the first aim happens iRubberBand
                    // frames after the spiral ends.
                    enState = State.FlyingFromTarget;
                }
            }
            else if (enState == State.FlyingToTarget)
            {
                iInAttackFlight++;
                if (fVelocity < fFastVelocity)
                {
                    fVelocity += 0.5f;
                }
                else
                {
                    fVelocity = fFastVelocity;
                }
                // Ends the dive when within two frames of travel of the target. It also ends it
                // when the heading and the unit vector to the target are more than 1 apart, which
                // means the angle between them exceeds 60 degrees and the bat has passed or missed
                // the target.
                if (Vector2.Distance(v2Target, xTransform.v2Pos) < fVelocity * 2 || Vector2.Distance(v2Direction, Utility.Normalize(v2Target - xTransform.v2Pos)) > 1.0f)
                {
                    enState = State.FlyingFromTarget;
                    iCounter = 0;
                }
            }
            else if (enState == State.FlyingFromTarget)
            {
                iCounter++;
                if (iCounter > iRubberBand && !bToDie)
                {
                    enState = State.RecalibratingAim;
                    // The new aim point is the origin offset by 50 times a direction from
                    // RandomizeVector2Direction, using the seeded Random.
                    v2Target = v2Origin + 50f * Utility.RandomizeVector2Direction(randMos);
                    iCounter = 0;
                    iInAttackFlight = 0;
                }
                if (bToDie)
                {
                    // While dying, the counter keeps rising because the aim transition is blocked.
                    // A 30-frame fade starts at 600, and the effect is flagged for destruction at
                    // 660, after the fade has run.
                    if (iCounter == 600)
                    {
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.xAnimasa.xRenderComponent, 30, 1.0f, 0.0f), true);
                    }
                    else if (iCounter == 660)
                    {
                        bToBeDestroyed = true;
                    }
                }
            }
            else if (enState == State.RecalibratingAim)
            {
                Vector2 v2 = MyExtensionMethods.SafeNormalized(v2Target - xTransform.v2Pos);

                float fNewDir = Utility.Vector2ToRadiansReverse(v2);

                float fCurrentDirection = Utility.Vector2ToRadiansReverse(v2Direction);

                float fClampedNewDir = fNewDir;
                // Both angles are shifted into 0 to 2π before comparing. For example, a new
                // direction of -0.1 becomes about 6.183, and against a current 6.2 the gap is
                // 0.017 instead of 6.3.
                if (fClampedNewDir < 0)
                {
                    fClampedNewDir = fClampedNewDir + (float)Math.PI * 2.0f;
                }

                float fClampedCurDir = fCurrentDirection;
                if (fClampedCurDir < 0)
                {
                    fClampedCurDir = fClampedCurDir + (float)Math.PI * 2.0f;
                }

                iCounter++;
                float fDeltaDir = 0.035f;
                // After 120 frames of turning, the turn rate grows by 1/300 radian per extra
                // frame, so at counter 150 it is 0.135 and the turn eventually finishes.
                if (iCounter > 120)
                {
                    fDeltaDir += ((iCounter - 120) / 300f);
                }
                bool bDone = false;


                float fDiffY = MathHelper.Distance(fClampedNewDir, fClampedCurDir);



                if (fDiffY <= fDeltaDir)
                {
                    bDone = true;
                    fCurrentDirection = fNewDir;
                }
                else
                {
                    // The heading only moves by adding fDeltaDir and is wrapped back into the
                    // range -π to π.
                    fCurrentDirection = fCurrentDirection + fDeltaDir;
                    if (fCurrentDirection > (float)Math.PI)
                    {
                        fCurrentDirection -= (float)Math.PI * 2;
                    }
                }

                this.v2Direction = Utility.RadiansToVector2(fCurrentDirection);

                // Slows by 0.1 while more than 45 degrees off the aim and speeds up by 0.2
                // otherwise, then clamps between 2 and fFastVelocity.
                if (fDiffY > MathHelper.PiOver4)
                {
                    fVelocity -= 0.1f;
                }
                else
                {
                    fVelocity += 0.2f;
                }

                if (fVelocity < 2.0f)
                {
                    fVelocity = 2.0f;
                }
                else if (fVelocity > fFastVelocity)
                {
                    fVelocity = fFastVelocity;
                }

                if (bDone)
                {
                    // Snaps the heading exactly onto the aim vector before the dash.
                    v2Direction = v2;
                    enState = State.FlyingToTarget;
                }
            }

            if (bChangeAnimationOnTurn)
            {
                xAnimasa.xRenderComponent.AsAnimated().SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(v2Direction));
            }
        }

        /// <summary>
        /// Unregisters the sprite's render component when the effect is destroyed.
        /// </summary>
        public override void Destroy()
        {
            if (xAnimasa != null)
            {
                this.xAnimasa.xRenderComponent.Unregister();
            }
        }
    }
}

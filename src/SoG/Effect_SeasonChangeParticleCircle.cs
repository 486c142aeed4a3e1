/*
 * Draws an expanding circle of season particles, leaves or snow or both, around a point. The
 * constructor picks sprite animations by the type string, wraps them in a ParticleRenderComponent
 * and registers that with the render master. The effect's Update then advances the component's
 * counter once per tick. Render rebuilds every ring from scratch each frame, using the counter for
 * radius and ring count and a fixed seed for angles and animation phase. Once the counter reaches
 * iDestroyAt the component flags itself, and the next effect Update unregisters it and marks the
 * effect for destruction.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;



namespace SoG
{
    public class Effect_SeasonChangeParticleCircle : IEffect
    {
        /// <summary>
        /// Draws up to iCircleLifespan rings of particles, one ring per elapsed update, all rebuilt
        /// each frame from the same seed.
        /// </summary>
        public class ParticleRenderComponent : RenderComponent
        {
            /// <summary>
            /// One entry per sprite type, and their order decides which angle slots each type takes
            /// around the ring. Render divides by the length, so at least one animation is
            /// required.
            /// </summary>
            public Animation[] axAnimations;

            public int iCircleLifespan = 60;
            public int iCircleFadeoutTime = 5;


            public int iLeavesPerCircle = 50;
            public int iDestroyAt = 120;
            /// <summary>
            /// Radius in pixels per update: 250 / 40 = 6.25, so after 40 updates the unshrunk
            /// radius is 250.
            /// </summary>
            public float fExpandSpeed = 250.0f / 40.0f;
            /// <summary>
            /// Counts updates since creation. Render reads it for radius, ring count and animation
            /// timing, so a Render before any Update draws no rings, because no ring index is below
            /// 0.
            /// </summary>
            public int iCounter;
            public ParticleRenderComponent(Vector2 v2Origin, params Animation[] axAnimations)
            {
                xTransform = new TransformComponent(v2Origin);
                this.enType = ComponentType.StaticRenderComponent;
                this.axAnimations = axAnimations;
            }
            

            /// <summary>
            /// Seeds the Random built in each Render. The loops make the same number of draws every
            /// frame, so each particle gets the same offsets every frame.
            /// </summary>
            public int iSeed;

            public bool bToBeDestroyed;
            public override void Render(SpriteBatch spriteBatch)
            {
                // Reseeding every frame gives the same random offsets each frame, so particles
                // stay in place rather than jitter.
                Random randMos = new Random(iSeed);

                int iByteTypes = 0;
                for (int a = 0; a < axAnimations.Length; a++)
                {
                    // Each type gets the counter plus its own random offset below 1000. Because
                    // the seed is fixed, that offset stays the same from frame to frame.
                    axAnimations[a].Update(iCounter + randMos.Next(1000));
                }
                // Integer division drops the remainder; 115 particles over 2 sprite types draws 57
                // each, 114 in total.
                int iPerType = iLeavesPerCircle / axAnimations.Length;
                // The sprite types take turns around the circle: particle c of type b sits at step
                // b + types * c, plus a random jitter under one step.
                float fAngleStep = ((float)Math.PI * 2) / iLeavesPerCircle;

                // The ring count grows by one per update until it reaches iCircleLifespan, so
                // there are 25 rings from update 25 on. Every ring uses the current counter, so
                // all rings grow together and differ only by the 0.99 factor: at update 40, ring
                // 24 gets 40 * 0.778 * 6.25, about 194.
                for (int a = 0; a < this.iCircleLifespan && a < iCounter; a++)
                {
                    float fR = iCounter;

                    // Older rings are smaller: ring a has radius iCounter * 0.99^(a+1) *
                    // fExpandSpeed, e.g. update 40, ring 0 gives about 247.5.
                    fR *= (float)Math.Pow(0.99f, a + 1);

                    float fOpacity = 1.0f;
                    for (int b = 0; b < axAnimations.Length; b++)
                    {
                        iByteTypes = b;
                        // The last rings fade: with lifespan 25 and fadeout 5, rings 21 to 24 get
                        // opacity 4/5 down to 1/5.
                        if (a > iCircleLifespan - iCircleFadeoutTime)
                        {
                            fOpacity = ((float)(iCircleLifespan - a) / iCircleFadeoutTime);
                        }
                        // How much of the circle is covered depends on the split. Fall's 3 types
                        // draw 38 each and fill steps 0 to 113 of 115, while mixed's 5 types draw
                        // 23 each and fill all 115.
                        for (int c = 0; c < iPerType; c++)
                        {
                            // The unit direction is scaled by the ring's shrunken counter and
                            // fExpandSpeed to give the offset from the origin.
                            Vector2 v2AddedAngle = Utility.RadiansToVector2(fAngleStep * b + fAngleStep * axAnimations.Length * c + fAngleStep * (float)randMos.NextDouble()) * fR * this.fExpandSpeed;

                            // The position is shifted by the camera's top-left times the parallax
                            // factor, passed through Utility.Vector2_ToInts. The tint is scaled by
                            // the ring opacity, and rotation, scale and flip come from the
                            // component's shared fields.
                            spriteBatch.Draw(axAnimations[iByteTypes].txTexture, xTransform.v2Pos + v2AddedAngle - Utility.Vector2_ToInts(xCamera.v2TopLeft * this.v2ParallaxFactor), axAnimations[iByteTypes].recCurrentFrame, cColor * fOpacity, fRotation, axAnimations[iByteTypes].v2PositionOffset, v2Scale, enSpriteEffect, 0.0f);

                        }
                    }
                }
            }

            public override void Update()
            {
                iCounter++;
                // Rings stop appearing after iCircleLifespan updates, and the effect ends at
                // iDestroyAt, 120 by default.
                if (iCounter >= iDestroyAt)
                {
                    this.bToBeDestroyed = true;
                }
            }
        }

        public override IEffect Clone()
        {
            return null;
        }
        /// <summary>
        /// Types not listed leave xRenderComponent unset, and Update then has nothing to update.
        /// </summary>
        public Effect_SeasonChangeParticleCircle(string sType, Vector2 v2Origin)
        {
            // Each branch is a separate exact, case-sensitive string check. Each one builds its
            // animations, creates and registers the renderer, then sets lifespan 25 and 115
            // leaves. Render reads these fields every frame, so setting them after registering
            // still takes effect.
            if (sType == "summer")
            {
                Animation xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Santa Fae/Navi/Particle Leaf/Rolling"), new Vector2(5, 5), 4, 5, 11, 10, 0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[0]);
                xRenderComponent = new ParticleRenderComponent(v2Origin, xAnimation);
                Program.game.xRenderMaster.RegisterAboveSorted(xRenderComponent);

                (xRenderComponent as ParticleRenderComponent).iCircleLifespan = 25;
                (xRenderComponent as ParticleRenderComponent).iLeavesPerCircle = 115;

            }
            if (sType == "spring")
            {
                Animation xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Santa Fae/Navi/Particle Leaf/Rolling"), new Vector2(5, 5), 4, 5, 11, 10, 0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[0]);
                xRenderComponent = new ParticleRenderComponent(v2Origin, xAnimation);
                Program.game.xRenderMaster.RegisterAboveSorted(xRenderComponent);

                (xRenderComponent as ParticleRenderComponent).iCircleLifespan = 25;
                (xRenderComponent as ParticleRenderComponent).iLeavesPerCircle = 115;
            }
            // Winter has two snow sprites, so each draws 57 particles in alternating slots.
            if (sType == "winter")
            {
                Animation xAnimationA = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Winterland/Yeti/Freeze/SnowA"), new Vector2(5, 5), 4, 1, 11, 11, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[0]);
                Animation xAnimationB = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Winterland/Yeti/Freeze/SnowB"), new Vector2(5, 5), 4, 1, 11, 11, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[0]);
                xRenderComponent = new ParticleRenderComponent(v2Origin, xAnimationA, xAnimationB);
                Program.game.xRenderMaster.RegisterAboveSorted(xRenderComponent);

                (xRenderComponent as ParticleRenderComponent).iCircleLifespan = 25;
                (xRenderComponent as ParticleRenderComponent).iLeavesPerCircle = 115;

            }
            if (sType == "fall")
            {
                Animation xAnimationA = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Effects/Particle Effects/RollingLeaf/Orange"), new Vector2(5, 5), 4, 5, 11, 10, 0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[0]);
                Animation xAnimationB = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Effects/Particle Effects/RollingLeaf/Red"), new Vector2(5, 5), 4, 5, 11, 10, 0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[0]);
                Animation xAnimationC = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Effects/Particle Effects/RollingLeaf/Yellow"), new Vector2(5, 5), 4, 5, 11, 10, 0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[0]);
                xRenderComponent = new ParticleRenderComponent(v2Origin, xAnimationA, xAnimationB, xAnimationC);
                Program.game.xRenderMaster.RegisterAboveSorted(xRenderComponent);

                (xRenderComponent as ParticleRenderComponent).iCircleLifespan = 25;
                (xRenderComponent as ParticleRenderComponent).iLeavesPerCircle = 115;

            }
            // Mixed combines five types, two leaf colours, two snow sprites and the rolling leaf,
            // so each draws 23 particles.
            if (sType == "mixed")
            {
                Animation xAnimationA = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Effects/Particle Effects/RollingLeaf/Orange"), new Vector2(5, 5), 4, 5, 11, 10, 0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[0]);
                Animation xAnimationB = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Effects/Particle Effects/RollingLeaf/Red"), new Vector2(5, 5), 4, 5, 11, 10, 0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[0]);
                Animation xSnowA = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Winterland/Yeti/Freeze/SnowA"), new Vector2(5, 5), 4, 1, 11, 11, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[0]);
                Animation xSnowB = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Winterland/Yeti/Freeze/SnowB"), new Vector2(5, 5), 4, 1, 11, 11, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[0]);
                Animation xAnimationG = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Santa Fae/Navi/Particle Leaf/Rolling"), new Vector2(5, 5), 4, 5, 11, 10, 0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[0]);
                xRenderComponent = new ParticleRenderComponent(v2Origin, xAnimationA, xAnimationB, xSnowA, xSnowB, xAnimationG);
                Program.game.xRenderMaster.RegisterAboveSorted(xRenderComponent);

                (xRenderComponent as ParticleRenderComponent).iCircleLifespan = 25;
                (xRenderComponent as ParticleRenderComponent).iLeavesPerCircle = 115;

            }
        }
        public float fFadeOutAtRadius = 1000.0f;

        /// <summary>
        /// Unregisters the renderer once its own counter says so, then marks the effect for
        /// removal.
        /// </summary>
        public override void Update()
        {
            // Covers type strings the constructor did not match, which leave no renderer to
            // update.
            if (this.xRenderComponent == null)
                return;
            this.xRenderComponent.Update();
            // The renderer's flag is separate from the effect's. Once it is set, the renderer is
            // unregistered first and the effect is then marked for removal.
            if ((this.xRenderComponent as ParticleRenderComponent).bToBeDestroyed)
            {
                this.xRenderComponent.Unregister();
                this.bToBeDestroyed = true;
            }
        }

    }
}

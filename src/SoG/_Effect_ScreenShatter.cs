/*
 * Plays a screen-shatter transition in two phases. In the first, a glowing copy of the playfield
 * target is shown under a brief white flash. After 60 updates the effect registers its delegate
 * renderer and enters the prerender queue. PreRender then copies the playfield into seven shard
 * targets taken from a static pool, which PrepareRendertargets must fill before construction.
 * After that, Update moves the shards under gravity and Render draws them, with a gleam shader on
 * three of them. At 300 updates past the prerender the effect removes itself, and Recall scatters
 * falling particles along fixed crack lines.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class _Effect_ScreenShatter : IEffect
    {
        public class Shard
        {
            /// <summary>
            /// Full-camera-size target holding this shard's cut of the playfield, borrowed from the
            /// static pool rather than owned.
            /// </summary>
            public RenderTarget2D rt2d;
            public Texture2D tx;
            public Vector2 v2Position;
            /// <summary>
            /// Rotation origin; it starts equal to v2Position, so an unmoved, unrotated shard lines
            /// up exactly with its place on screen.
            /// </summary>
            public Vector2 v2Offset;
            public float fRotation;
            public float fRotationVelocity;
            public Vector2 v2Velocity;
        }

        /// <summary>
        /// Shared pool of targets and shard textures, indexed 0 to 6 in the same order as the
        /// constructor's offsets.
        /// </summary>
        static List<RenderTarget2D> lrt2dPrePopulated = new List<RenderTarget2D>();
        public List<Shard> lxShards = new List<Shard>();

        static List<Texture2D> ltxShards = new List<Texture2D>();

        public static void PrepareRendertargets()
        {
            // Loads only when the pool is empty, so repeated calls do not create more targets.
            if (lrt2dPrePopulated.Count == 0)
            {
                for (int i = 0, iterTo = 7 /*hard coded number of shards*/ ; i < iterTo; i++)
                {
                    ltxShards.Add(CAS.GlobalContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/PuzzleHub/TransitionShards/Shard0" + (i + 1)));
                    lrt2dPrePopulated.Add(new RenderTarget2D(Program.game.GraphicsDevice, RenderMaster.CameraWidth, RenderMaster.CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8));
                }
            }
        }

        /// <summary>
        /// Disposes the pooled targets and empties the pool, so any live effect still drawing from
        /// them must be finished first.
        /// </summary>
        public static void ReleaseRendertargets()
        {
            for (int i = 0, iterTo = lrt2dPrePopulated.Count; i < iterTo; i++)
            {
                lrt2dPrePopulated[i].Dispose();
            }
            lrt2dPrePopulated.Clear();
        }

        FreezeRenderComponent rcFreeze;
        RectangleRenderComponent rcOverlay;

        public _Effect_ScreenShatter()
        {
            // Render is only used once the stage reaches Complete, and PreRender only runs while
            // the component is in the prerender queue.
            xRenderComponent = new DelegateRenderComponent(Render, PreRender);

            int sc = 7;
            for (int i = 0; i < sc; i++)
            {
                Shard shard = new Shard();
                // Rotation speed falls in [-0.025, 0.025) per update.
                shard.fRotationVelocity = (-1f + 2f * (float)CAS.RandomInVisual.NextDouble()) * 0.025f;
                shard.rt2d = lrt2dPrePopulated[i];
                shard.tx = ltxShards[i];
                // X is in [-1.5, 1.5) and Y in (-3, -1]. The Y value is then scaled to (-0.75,
                // -0.25], so shards start with a slight upward push before gravity takes over.
                shard.v2Velocity = new Vector2(-1.5f + 3f * (float)CAS.RandomInVisual.NextDouble(), -1f + -2f * (float)CAS.RandomInVisual.NextDouble());
                shard.v2Velocity.Y *= 0.25f;
                if (i == 0)
                {
                    shard.v2Position = shard.v2Offset = new Vector2(67, 41);
                }
                else if (i == 1)
                {
                    shard.v2Position = shard.v2Offset = new Vector2(274, 81);
                }
                else if (i == 2)
                {
                    shard.v2Position = shard.v2Offset = new Vector2(522, 83);
                }
                else if (i == 3)
                {
                    shard.v2Position = shard.v2Offset = new Vector2(71, 183);
                }
                else if (i == 4)
                {
                    shard.v2Position = shard.v2Offset = new Vector2(119, 310);
                }
                else if (i == 5)
                {
                    shard.v2Position = shard.v2Offset = new Vector2(326, 273);
                }
                else if (i == 6)
                {
                    shard.v2Position = shard.v2Offset = new Vector2(563, 245);
                }
                lxShards.Add(shard);
            }

            //Freeze render component
            StaticRenderComponent src = new StaticRenderComponent(RenderMaster.rt2dPlayfieldTarget, new TransformComponent(Vector2.Zero));
            // The freeze component gets its own Camera instead of the game camera.
            src.xCamera = new Camera();
            src.v2Offset = Vector2.Zero;
            rcFreeze = new FreezeRenderComponent(Vector2.Zero, src);
            rcFreeze.xCamera = src.xCamera;
            rcFreeze.fGleamTimeMultiplier = 0.75f;
            rcFreeze.xGlowParams = new GlowParameters(Color.White, new Vector2(1f / RenderMaster.rt2dPlayfieldTarget.Width, 1f / RenderMaster.rt2dPlayfieldTarget.Height), 0f, 2, new float[] { 1f, 0.5f, 0.25f });
            rcFreeze.xGlowParams.SetExtraInfo(1f, 30, 30, 0.3f, 0.6f, 80);
            rcFreeze.xGlowParams.fIntensity = 1f;
            Program.game.xRenderMaster.RegisterAboveSorted(rcFreeze);

            //Flow stuff
            iStage = (int)Stages.Freeze;
            iCounter = 0;
            // The half-transparent white overlay is the flash. It is unregistered at the second
            // update.
            rcOverlay = new RectangleRenderComponent(new Rectangle(0, 0, 640, 320), Color.White);
            rcOverlay.fAlpha = 0.5f;
            rcOverlay.xCamera = new Camera();
            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcOverlay);
        }

        /// <summary>
        /// True only after PreRender has filled the shard targets; Render and shard movement wait
        /// on it.
        /// </summary>
        bool bPreRenderComplete { get { return iStage >= (int)Stages.Complete; } }

        /// <summary>
        /// Only the order of these values matters, since bPreRenderComplete compares with &gt;=.
        /// </summary>
        enum Stages
        {
            Freeze = 1,
            PreShatter = 5,
            
            Complete = 10
        }

        /// <summary>
        /// Counts updates. It is reset to 0 in PreRender, so shatter timings such as the gleams and
        /// the 300 cutoff count from the moment the shards exist.
        /// </summary>
        public int iCounter;
        int iStage;

        public void Render(SpriteBatch spriteBatch)
        {
            if (!bPreRenderComplete)
            {
                return;
            }

            // Gleam duration in updates; shards 3 and 6 gleam at counts 3 to 29, shard 1 at 23 to
            // 49.
            int iShatterInThisTime = 28;

            for (int i = 0; i < lxShards.Count; i++ )
            {
                float fGleamTime = 0f;
                if (i == 1)
                {
                    fGleamTime = (float)((iCounter - 22) / (float)iShatterInThisTime);
                }
                else if (i == 3)
                {
                    fGleamTime = (float)((iCounter - 2) / (float)iShatterInThisTime);
                }
                else if (i == 6)
                {
                    fGleamTime = (float)((iCounter - 2) / (float)iShatterInThisTime);
                }

                if (fGleamTime > 0f && fGleamTime < 1f)
                {
                    //The gleam version
                    Effect xEffect = Program.game.dsxEffects["ShaderGleamV2"].xEffect;

                    float fGleamWidth = 0.1f;
                    // The gleam position sweeps from -0.2 to 1.0 as fGleamTime goes from 0 to 1.
                    // Example: iCounter 16 on shard 3 gives fGleamTime 14/28 = 0.5 and f = -0.2 +
                    // 0.5 * 1.2 = 0.4.
                    float f = -fGleamWidth * 2f + fGleamTime * (1f + fGleamWidth * 2f);
                    xEffect.Parameters["foo"].SetValue(f);
                    xEffect.Parameters["gleamWidth"].SetValue(fGleamWidth);

                    // The shard is first drawn plainly in the current batch, then again in a batch
                    // using the gleam shader. A plain batch with no effect is reopened after that
                    // for the remaining shards and the caller.
                    spriteBatch.Draw(lxShards[i].rt2d, lxShards[i].v2Position, null, Color.White * xRenderComponent.fAlpha, lxShards[i].fRotation, lxShards[i].v2Offset, 1f, SpriteEffects.None, 0f);
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, xEffect);
                    spriteBatch.Draw(lxShards[i].rt2d, lxShards[i].v2Position, null, Color.White * xRenderComponent.fAlpha, lxShards[i].fRotation, lxShards[i].v2Offset, 1f, SpriteEffects.None, 0f);
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, null);
                }
                else
                {
                    spriteBatch.Draw(lxShards[i].rt2d, lxShards[i].v2Position, null, Color.White * xRenderComponent.fAlpha, lxShards[i].fRotation, lxShards[i].v2Offset, 1f, SpriteEffects.None, 0f);
                }
            }
        }

        public void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
        {
            for (int i = 0; i < lxShards.Count; i++)
            {
                Shard shard = lxShards[i];

                //Draw the shard in its own rendertarget
                graphics.SetRenderTarget(shard.rt2d);
                graphics.Clear(Color.Transparent);

                spriteBatch.Begin();
                Program.game._RenderMaster_BeginStencil_CustomPartA();
                spriteBatch.Draw(shard.tx, Vector2.Zero, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                Program.game._RenderMaster_BeginStencil_CustomPartB(null);
                spriteBatch.Draw(RenderMaster.rt2dPlayfieldTarget, Vector2.Zero, Color.White);
                Program.game._RenderMaster_EndStencil();
                spriteBatch.End();
            }

            // Switching to Complete here enables shard drawing and movement, and resetting the
            // counter restarts timing from the shatter.
            iStage = (int)Stages.Complete;
            iCounter = 0;

            // Leaving the queue makes this copy happen once, from the playfield as it was on the
            // first prerender.
            Program.game.xRenderMaster.RemoveFromPrerenderQueue(xRenderComponent as DelegateRenderComponent);
        }

        public void ShatterTransition()
        {
        }

        public override void Update()
        {
            iCounter++;

            // Freeze stage: the glow and gleam of the frozen copy advance each update until count
            // 60.
            if (iStage == (int)Stages.Freeze)
            {
                rcFreeze.Update();
                rcFreeze.xGlowParams.Update();
                rcFreeze.iGleamCounter++;

                if (iCounter == 2)
                {
                    rcOverlay.Unregister();
                }
                if (iCounter == 60)
                {
                    iStage = (int)Stages.PreShatter;
                    CAS.Camera.SetShake(50);
                    // Queues the effect for Recall, which spawns the crack particles, at the
                    // moment the shatter starts.
                    Program.game.xEntityMaster.lxToRecall.Add(this);
                    Program.game.xRenderMaster.RegisterAboveSorted(xRenderComponent);
                    Program.game.xRenderMaster.AddToPrerenderQueue(xRenderComponent as DelegateRenderComponent);
                    rcFreeze.Unregister();
                }
            }

            if (!bPreRenderComplete)
            {
                return;
            }

            // Gravity added to each shard's vertical velocity every update after the prerender.
            float g = 0.45000002f;
            for (int i = 0; i < lxShards.Count; i++)
            {
                Shard shard = lxShards[i];
                shard.fRotation += shard.fRotationVelocity;
                shard.v2Position += shard.v2Velocity;
                shard.v2Velocity += new Vector2(0, g);
            }

            // Reached 300 updates after PreRender reset the counter; the renderer is removed and
            // the effect marked for destruction.
            if (iCounter == 300)
            {
                xRenderComponent.Unregister();
                bToBeDestroyed = true;
            }
        }

        public override void Recall()
        {
            // Each pair is the start and end of one crack segment in screen pixels.
            List<KeyValuePair<Vector2, Vector2>> lxPairs = new List<KeyValuePair<Vector2, Vector2>>();
            lxPairs.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(0, 119), new Vector2(102, 100)));
            lxPairs.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(102, 100), new Vector2(209, 0)));

            lxPairs.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(102, 101), new Vector2(163, 142)));

            lxPairs.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(164, 142), new Vector2(143, 239)));
            lxPairs.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(143, 239), new Vector2(2, 293)));

            lxPairs.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(142, 240), new Vector2(252, 357)));

            lxPairs.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(167, 162), new Vector2(243, 208)));
            lxPairs.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(243, 208), new Vector2(364, 152)));
            lxPairs.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(364, 152), new Vector2(366, 109)));
            lxPairs.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(366, 109), new Vector2(448, 79)));
            lxPairs.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(448, 79), new Vector2(459, 0)));

            lxPairs.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(349, 159), new Vector2(435, 193)));
            lxPairs.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(435, 193), new Vector2(521, 139)));
            lxPairs.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(521, 139), new Vector2(574, 164)));
            lxPairs.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(574, 164), new Vector2(635, 145)));

            lxPairs.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(436, 193), new Vector2(446, 247)));
            lxPairs.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(446, 247), new Vector2(492, 266)));
            lxPairs.Add(new KeyValuePair<Vector2, Vector2>(new Vector2(492, 266), new Vector2(483, 354)));

            // The segments are walked twice: with 25-pixel spacing for particle type 0, then with
            // 35-pixel spacing for type 1.
            float fDistInBetween = 25f;
            List<Vector2> lfoos = new List<Vector2>();
            foreach (KeyValuePair<Vector2, Vector2> result in lxPairs)
            {
                Vector2 foo = result.Key;
                Vector2 fooN = Utility.Normalize(result.Value - result.Key);

                // Each step places one particle between a quarter and three quarters of a step
                // ahead of the walker. Example: the first segment is about 103.75 long, so at
                // spacing 25 the walker stops at 0, 25, 50 and 75 and places 4 particles, each
                // 6.25 to 18.75 pixels past its stop.
                while (Vector2.Distance(foo, result.Value) > fDistInBetween)
                {
                    lfoos.Add(foo + fooN * (fDistInBetween / 4 + (float)CAS.RandomInVisual.NextDouble() * (fDistInBetween / 2)));
                    foo += fDistInBetween * fooN;
                }

                // Each segment end gets an extra particle with a 50 percent chance.
                if (CAS.RandomInVisual.Next(2) == 0)
                {
                    lfoos.Add(result.Value);
                }
            }
            foreach (Vector2 foop in lfoos)
            {
                TowerMirrorPuzzleTotem.CreateFallingParticle(foop, 0);
            }

            fDistInBetween = 35f;
            lfoos = new List<Vector2>();
            foreach (KeyValuePair<Vector2, Vector2> result in lxPairs)
            {
                Vector2 foo = result.Key;
                Vector2 fooN = Utility.Normalize(result.Value - result.Key);

                while (Vector2.Distance(foo, result.Value) > fDistInBetween)
                {
                    lfoos.Add(foo + fooN * (fDistInBetween / 4 + (float)CAS.RandomInVisual.NextDouble() * (fDistInBetween / 2)));
                    foo += fDistInBetween * fooN;
                }

                if (CAS.RandomInVisual.Next(2) == 0)
                {
                    lfoos.Add(result.Value);
                }
            }
            foreach (Vector2 foop in lfoos)
            {
                TowerMirrorPuzzleTotem.CreateFallingParticle(foop, 1);
            }
        }
    }
}

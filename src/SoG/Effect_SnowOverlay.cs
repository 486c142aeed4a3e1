/*
 * Scatters snow flakes over a 700 by 500 area and draws them as a drifting overlay. The
 * constructor fills a list of RC_SnowOverlay flakes row by row and registers one
 * DelegateRenderComponent whose Render draws every flake. Each Update moves each flake down half a
 * unit and sways it sideways along a 120-frame sine cycle. Each flake wraps its own screen
 * position against the camera, scaled by a parallax factor, so the field tiles endlessly as the
 * camera moves.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class Effect_SnowOverlay : IEffect
    {
        public List<RC_SnowOverlay> lxBeamParts = new List<RC_SnowOverlay>();
        private int iCounter;
        Vector2 v2ParallaxFactor;

        RenderMaster.SubRenderLayer enRenderLayer;

        public DelegateRenderComponent delRC;
        public bool bFirstIn;

        public override IEffect Clone()
        {
            return null;
        }

        /// <summary>
        /// The default overlay sits on the AboveSorted layer with parallax (1,1), so flakes shift
        /// one-to-one with the camera.
        /// </summary>
        public Effect_SnowOverlay():this(RenderMaster.SubRenderLayer.AboveSorted, new Vector2(1,1))
        {
        }

        public Effect_SnowOverlay(RenderMaster.SubRenderLayer enRenderLayer, Vector2 v2ParallaxFactor)
        {
            this.v2ParallaxFactor = v2ParallaxFactor;
            this.enRenderLayer = enRenderLayer;

            int sx = 0;
            int sy = 0;

            int DeltaX = 40;
            int DeltaY = 40;

            // Rows are 40 units apart from y 0 up to 480. Within a row, x grows by 40 to 79 before
            // each flake is placed, so the first flake lands at 40 to 79 and the last can
            // overshoot 700 by up to 78.
            while (sy < 500)
            {
                while (sx < 700)
                {
                    sx += Program.game.randomInVisual.Next(DeltaX) + DeltaX;
                    RC_SnowOverlay xPart = new RC_SnowOverlay(v2ParallaxFactor);
                    // 20000 is a multiple of 500, so it leaves the wrapped Y in Render unchanged.
                    // While the camera's scaled Y stays below it, the value under Math.Abs stays
                    // positive, so the downward drift isn't mirrored.
                    xPart.v2StartPos = new Vector2(sx, sy + Program.game.randomInVisual.Next(DeltaY) + 20000);
                    this.lxBeamParts.Add(xPart);
                }

                sx = 0;
                sy += DeltaY;
            }

            // Flakes are not registered one by one; this single delegate draws them all in list
            // order.
            delRC = new DelegateRenderComponent(Render);
            Program.GetTheGame().xRenderMaster.RegisterComponent(enRenderLayer, delRC);

            // Only the Sorted layer gets a transform at the world origin and a virtual height of
            // 1200; other layers leave both unset.
            if (enRenderLayer == RenderMaster.SubRenderLayer.Sorted)
            {
                delRC.xTransform = new TransformComponent(Vector2.Zero);
                delRC.fVirtualHeight = 1200;
            }
        }

        public void Render(SpriteBatch spriteBatch)
        {
            for (int a = 0; a < this.lxBeamParts.Count; a++)
            {
                this.lxBeamParts[a].Render(spriteBatch);
            }
        }

        public override void Update()
        {
            this.iCounter++;
            

            int iLoopCounter = 0;

            RC_SnowOverlay xPart;
            for (int a = 0; a < this.lxBeamParts.Count; a++)
            {
                xPart = this.lxBeamParts[a];
                xPart.iCounter++;

                

                // Each flake runs on its own counter, seeded randomly, so flakes sway out of
                // phase. Example: counter 30 gives sin(pi/2) = 1, a one-unit step right; counter
                // 90 gives one unit left.
                iLoopCounter = xPart.iCounter % 120;

                float f = (float)(Math.Sin((iLoopCounter / 120f) * (2 * Math.PI)));
                xPart.v2StartPos.X += f;
                xPart.v2StartPos.Y += 0.5f;
            }
        }
    }

    public class RC_SnowOverlay : RenderComponent
    {
        public Texture2D txTexturePath;
        public Vector2 v2StartPos;
        public Vector2 v2ParallaxFactor;
        public int iCounter;

        public override void Render(SpriteBatch spriteBatch)
        {
            // No flake is drawn while the local player's X is past 3000.
            if (Program.game.xLocalPlayer.xEntity.xTransform.v2Pos.X > 3000f)
                return;

            // X is wrapped into 700 and flipped, so a larger start X moves the flake left.
            // Example: start X 100 with camera X 0 gives 100 % 700 = 100 and -100 + 680 = 580. Y
            // is wrapped into 500 and shifted up 40. Example: 20010 % 500 = 10, giving -30.
            Vector2 v2FinalPos = new Vector2(-((int)(v2StartPos.X + xCamera.v2TopLeft.X * v2ParallaxFactor.X) % 700) + 680,
                                             (int)Math.Abs(v2StartPos.Y - xCamera.v2TopLeft.Y * v2ParallaxFactor.Y) % 500 - 40);

            // The alpha is fAlpha scaled by 0.8, and the rotation is the component's fRotation.
            spriteBatch.Draw(txTexturePath, Utility.Vector2_ToInts(v2FinalPos), null, Color.White * fAlpha * 0.8f, fRotation, Vector2.Zero, 1f, SpriteEffects.None, 0);
        }

        public RC_SnowOverlay(Vector2 v2ParallaxFactor)
        {
            this.v2ParallaxFactor = v2ParallaxFactor;
            enType = ComponentType.StaticRenderComponent;

            // Each flake picks one of the two snow textures with even odds.
            if (Program.game.randomInVisual.Next(2) == 0)
                txTexturePath = RenderMaster.contPlayerStuff.Load<Texture2D>("Effects/Freeze/Snow1");
            else
                txTexturePath = RenderMaster.contPlayerStuff.Load<Texture2D>("Effects/Freeze/Snow2");

            // A random start phase of 0 to 198 staggers the sway cycles set up in
            // Effect_SnowOverlay.Update.
            iCounter = Program.game.randomInVisual.Next(199);
        }
    }
}

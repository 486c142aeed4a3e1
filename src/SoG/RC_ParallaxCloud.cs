/*
 * Keeps a few drifting cloud sprites on a parallax layer, using textures from a pool that a cloud
 * holds until it leaves. InitClouds runs from the constructor and places two or three clouds at
 * random horizontal positions. Update moves each cloud by its travel vector, returns clouds that
 * left the area to the pool, and counts down to the next spawn. Render draws each cloud offset by
 * the camera times the parallax factor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace SoG
{
    public class RC_ParallaxCloud : RenderComponent
    {
        public Vector2 v2ParallaxFactor;
        public List<Cloud> lxClouds = new List<Cloud>();

        /// <summary>
        /// This is the pool of textures not on any cloud. The constructor stores the caller's list
        /// itself, so that list changes as clouds spawn and leave.
        /// </summary>
        public List<Texture2D> ltxUnusedTextures = new List<Texture2D>();

        /// <summary>
        /// Frames between spawns are iStandardSpawnInterval plus a random 0 to iRandomSpawnInterval
        /// - 1. Random.Next needs the random part to be non-negative.
        /// </summary>
        int iStandardSpawnInterval;
        int iRandomSpawnInterval;
        int iNextCloudSpawn;
        Rectangle recSpawnArea;

        /// <summary>
        /// Only their difference is used: it bounds how far below recSpawnArea.Top a cloud's top
        /// can land.
        /// </summary>
        int iMinHeight;
        int iMaxHeight;

        /// <summary>
        /// When this is non-zero, every cloud uses it instead of a random horizontal speed.
        /// </summary>
        Vector2 v2OverrideTravelDirection = Vector2.Zero;
                
        public RC_ParallaxCloud(List<Texture2D> p_txTextures, Vector2 p_v2ParallaxGrade, int p_iMinHeight, int p_iMaxHeight, int p_iStandardSpawnInterval, int p_iRandomSpawnInterval, Vector2 p_v2OverrideTravelDirection, Rectangle p_recSpawnArea)
        {
            iMinHeight = p_iMinHeight;
            iMaxHeight = p_iMaxHeight;
            iStandardSpawnInterval = p_iStandardSpawnInterval;
            iRandomSpawnInterval = p_iRandomSpawnInterval;
            v2OverrideTravelDirection = p_v2OverrideTravelDirection;

            this.ltxUnusedTextures = p_txTextures;
            this.v2ParallaxFactor = p_v2ParallaxGrade;

            recSpawnArea = p_recSpawnArea;

            InitClouds();
        }

        public override void Update()
        {
            // The countdown runs even with an empty pool; a spawn then waits until a texture is
            // returned.
            iNextCloudSpawn--;

            for (int i = 0; i < this.lxClouds.Count; i++)
            {
                Cloud xCloud = this.lxClouds[i];

                xCloud.v2Pos += xCloud.v2TravelDirection;

                // A cloud is retired once it is more than twice its width past the left edge or
                // beyond recSpawnArea.Right. The i-- keeps the index on the element that shifted
                // into the removed slot.
                if (xCloud.v2Pos.X < (float)-xCloud.txCloudTexture.Width * 2 || xCloud.v2Pos.X > recSpawnArea.Right)
                {
                    ltxUnusedTextures.Add(xCloud.txCloudTexture);
                    this.lxClouds.RemoveAt(i);
                    i--;
                }
            }

            if (iNextCloudSpawn <= 0 && ltxUnusedTextures.Count > 0)
            {
                Random random = Program.GetTheGame().randomInVisual;
                int iSafeRegionForCloud = iMaxHeight - iMinHeight;

                iNextCloudSpawn = iStandardSpawnInterval + random.Next(iRandomSpawnInterval);
                Texture2D txCloud = ltxUnusedTextures[random.Next(ltxUnusedTextures.Count)];

                ltxUnusedTextures.Remove(txCloud);

                // Say iMaxHeight - iMinHeight is 100 and the texture is 60 tall: iRange is 40 and
                // the top lands 0 to 39 pixels below recSpawnArea.Top. A texture as tall as the
                // region sits exactly at Top.
                int iRange = iSafeRegionForCloud - txCloud.Height;
                int iHeight = recSpawnArea.Top;
                if (iRange > 0)
                    iHeight = recSpawnArea.Top + random.Next(iRange);

                // Without an override, clouds spawned here enter at recSpawnArea.Right moving
                // left.
                int iX, iDirection = -1;
                Vector2 v2TravelDirection;

                if (v2OverrideTravelDirection != Vector2.Zero)
                {
                    v2TravelDirection = v2OverrideTravelDirection;

                    // A rightward override starts the cloud exactly two widths left of zero, which
                    // is the retirement bound. Its first move takes it inside that bound, so it is
                    // not removed at once.
                    if (v2TravelDirection.X > 0)
                        iX = -(int)((float)txCloud.Width * 2);
                    else
                        iX = recSpawnArea.Right;
                }
                else if (iDirection == 1)
                {
                    iX = -txCloud.Width;
                    v2TravelDirection = new Vector2(.25f + random.Next(4) * .25f, 0);
                }
                else
                {
                    iX = recSpawnArea.Right;
                    // random.Next(4) yields 0 to 3, so the speeds are -0.25, -0.5, -0.75 or -1.0
                    // pixels per frame.
                    v2TravelDirection = new Vector2(-.25f - random.Next(4) * .25f, 0);
                }

                this.lxClouds.Add(new Cloud(new Vector2(iX, iHeight), txCloud, v2TravelDirection));
            }            
        }
        public override void Render(SpriteBatch spriteBatch)
        {
            foreach (Cloud xCloud in this.lxClouds)
            {
                spriteBatch.Draw(xCloud.txCloudTexture, Utility.Vector2_ToInts(xCloud.v2Pos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), null, cColor, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
            }
        }
        /// <summary>
        /// Holds one cloud's state: its position, the texture taken from the pool, and the vector
        /// added to its position on each Update.
        /// </summary>
        public class Cloud
        {
            public Vector2 v2Pos;
            public Texture2D txCloudTexture;
            public Vector2 v2TravelDirection;

            public Cloud(Vector2 p_v2Pos, Texture2D p_txCloud, Vector2 p_v2TravelDir)
            {
                this.v2Pos = p_v2Pos;
                this.txCloudTexture = p_txCloud;
                this.v2TravelDirection = p_v2TravelDir;
            }
        }
        public void InitClouds()
        {
            Random random = Program.GetTheGame().randomInVisual;
            // Two or three clouds are added, fewer if the pool holds fewer textures.
            int iCloudsToAdd = 2 + random.Next(2);

            if (iCloudsToAdd > ltxUnusedTextures.Count)
                iCloudsToAdd = ltxUnusedTextures.Count;

            int iSafeRegionForCloud = iMaxHeight - iMinHeight;

            for (int i = 0; i < iCloudsToAdd; i++)
            {
                Texture2D txCloud = ltxUnusedTextures[random.Next(ltxUnusedTextures.Count)];

                ltxUnusedTextures.Remove(txCloud);

                int iRange = iSafeRegionForCloud - txCloud.Height;
                int iHeight = recSpawnArea.Top;
                if (iRange > 0)
                    iHeight = recSpawnArea.Top + random.Next(iRange);

                int iX, iDirection = -1;

                // The direction is picked at random here, giving a mix of leftward and rightward
                // clouds at start.
                if (random.Next(2) == 1)
                    iDirection = 1;

                Vector2 v2TravelDirection;

                if (v2OverrideTravelDirection != Vector2.Zero)
                {
                    v2TravelDirection = v2OverrideTravelDirection;

                    if (v2TravelDirection.X > 0) //its positive, so its moving to the right so put its x at the left
                        iX = -txCloud.Width;
                    else
                        iX = recSpawnArea.Right;

                }
                else if (iDirection == 1)
                {
                    iX = -txCloud.Width;
                    v2TravelDirection = new Vector2(.25f + random.Next(4) * .25f, 0);
                }
                else
                {
                    iX = recSpawnArea.Right;
                    v2TravelDirection = new Vector2(-.25f - random.Next(4) * .25f, 0);
                }

                // The starting X is random from 0 to recSpawnArea.Right - 1 instead of an edge, so
                // the layer begins already populated.
                this.lxClouds.Add(new Cloud(new Vector2(random.Next(recSpawnArea.Right), iHeight), txCloud, v2TravelDirection));
            }

            // Arms the first spawn countdown once the initial clouds are placed.
            iNextCloudSpawn = iStandardSpawnInterval + random.Next(iRandomSpawnInterval);
        }
    }
}

/*
 * Shows a falling-through-the-sky scene: a background image drifts slowly upward while cloud
 * sprites spawn along a low row and rise quickly until they leave the top. OnAdd must run first,
 * since it preloads the six cloud textures, registers the background and arms the first spawn.
 * Update then runs each frame to spawn, move and retire clouds, and every live cloud stays in
 * lxClouds until it is unregistered.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#region FallingThroughSkyBagman
namespace Bagmen
{
    public class FallingThroughSkyBagman : Bagman
    {
        /// <summary>
        /// Clouds currently registered for rendering; Update removes a cloud from here and from the
        /// render master at the same time.
        /// </summary>
        public List<SoG.StaticRenderComponent> lxClouds = new List<SoG.StaticRenderComponent>();

        public override void OnAdd()
        {
            SoG.CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeA");
            SoG.CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeB");
            SoG.CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeC");
            SoG.CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeD");
            SoG.CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeE");
            SoG.CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeF");

            this.xBGRC = new SoG.StaticRenderComponent(SoG.CAS.RegionContent.Load<Texture2D>("Bkg/StartVillage/Paralaxie"), new SoG.TransformComponent(new Vector2(0, 0)));
            this.xBGRC.v2Offset = Vector2.Zero;

            SoG.Program.game.xRenderMaster.RegisterBelowSorted(xBGRC);
            this.iNextCloud = 60;
        }

        int iCounter = 0;

        /// <summary>
        /// Number of clouds spawned so far; it decides which clouds draw in front and when a longer
        /// pause is added.
        /// </summary>
        int iCo = 0;
        private SoG.StaticRenderComponent xBGRC;

        private int iNextCloud;

        public override void Update()
        {
            this.iCounter++;
            
            this.iNextCloud--;
            if (this.iNextCloud <= 0)
            {
                //Spawn a cloud
                string sCloud = "Effects/Ambient/Clouds/Close/TypeA";
                // Next(6) gives 0 to 5; 0 keeps TypeA and each other value picks one of the five
                // other types.
                int iRange = SoG.CAS.RandomInVisual.Next(6);
                if (iRange == 1)
                    sCloud = "Effects/Ambient/Clouds/Close/TypeB";
                if (iRange == 2)
                    sCloud = "Effects/Ambient/Clouds/Close/TypeC";
                if (iRange == 3)
                    sCloud = "Effects/Ambient/Clouds/Close/TypeD";
                if (iRange == 4)
                    sCloud = "Effects/Ambient/Clouds/Close/TypeE";
                if (iRange == 5)
                    sCloud = "Effects/Ambient/Clouds/Close/TypeF";

                SoG.StaticRenderComponent xCloud = new SoG.StaticRenderComponent(SoG.CAS.RegionContent.Load<Texture2D>(sCloud), new SoG.TransformComponent(new Vector2(SoG.CAS.RandomInVisual.Next(640), 500)));
                this.iCo++;

                // Every fourth cloud (4th, 8th, ...) is registered above the sorted scene and
                // passes in front; the rest are drawn behind.
                if(this.iCo % 4 == 0)
                    SoG.Program.game.xRenderMaster.RegisterAboveSorted(xCloud);
                else
                    SoG.Program.game.xRenderMaster.RegisterBelowSorted(xCloud);

                lxClouds.Add(xCloud);
                // The next cloud comes 4 to 13 frames later, and after every twelfth cloud 60
                // frames are added (64 to 73), so clouds arrive in bursts.
                this.iNextCloud = 4 + SoG.CAS.RandomInVisual.Next(10);

                if (this.iCo % 12 == 0)
                    this.iNextCloud += 60;
            }

            this.xBGRC.v2OffsetRenderPos.Y -= 0.5f;

            for (int i = 0; i < lxClouds.Count; i++)
            {
                // A cloud spawned at y 500 is at -200 after 70 frames and is kept; at frame 71 it
                // reaches -210 and is removed.
                lxClouds[i].xTransform.v2Pos.Y -= 10;

                if (lxClouds[i].xTransform.v2Pos.Y < -200)
                {
                    SoG.Program.game.xRenderMaster.UnregisterRenderComponenent(lxClouds[i]);
                    // Decrementing i after RemoveAt keeps the index on the cloud that moved into
                    // this slot, so none is skipped.
                    lxClouds.RemoveAt(i--);
                }
            }
        }
    }
}
#endregion

/*
 * Makes the view appear to rise through the sky. A background image drifts slowly downward while
 * cloud sprites spawn above the top edge at random intervals, fall quickly, and are unregistered
 * once they pass the bottom. Every fourth cloud is drawn above the sorted layer and the rest below
 * it, giving some depth.
 */
using System;
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG.Modding;

namespace Bagmen
{
    public class RisingThroughSkyBagman : Bagman
    {
        private int iCounter;
        public List<StaticRenderComponent> lxClouds = new List<StaticRenderComponent>();
        private int iCo;
        private StaticRenderComponent xBGRC;

        public override void OnAdd()
        {
            // The six cloud textures are loaded when the bagman is added, before any cloud spawns.
            CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeA");
            CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeB");
            CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeC");
            CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeD");
            CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeE");
            CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeF");

            xBGRC = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/StartVillage/Paralaxie"), new TransformComponent(new Vector2(0, -200)));
            xBGRC.v2Offset = Vector2.Zero;
            Program.game.xRenderMaster.RegisterBelowSorted(xBGRC);
            // The first cloud appears 60 frames after OnAdd.
            iNextCloud = 60;
        }
        private int iNextCloud;
        public override void Update()
        {
            iCounter++;
            iNextCloud--;

            if (iNextCloud <= 0)
            {
                String sAsset = "Effects/Ambient/Clouds/Close/TypeA";
                // Next(6) yields 0 to 5; 0 keeps TypeA, and each other value picks one of TypeB to
                // TypeF.
                int iRand = CAS.RandomInVisual.Next(6);
                if (iRand == 1)
                    sAsset = "Effects/Ambient/Clouds/Close/TypeB";
                if (iRand == 2)
                    sAsset = "Effects/Ambient/Clouds/Close/TypeC";
                if (iRand == 3)
                    sAsset = "Effects/Ambient/Clouds/Close/TypeD";
                if (iRand == 4)
                    sAsset = "Effects/Ambient/Clouds/Close/TypeE";
                if (iRand == 5)
                    sAsset = "Effects/Ambient/Clouds/Close/TypeF";
                // Each cloud starts at a random x from 0 to 639, at y -140 above the view.
                StaticRenderComponent xNew = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(sAsset), new TransformComponent(new Vector2(CAS.RandomInVisual.Next(640), -140)));
                iCo++;
                if (iCo % 4 == 0)
                    Program.game.xRenderMaster.RegisterAboveSorted(xNew);
                else Program.game.xRenderMaster.RegisterBelowSorted(xNew);
                lxClouds.Add(xNew);

                // Clouds normally come 4 to 13 frames apart. Every twelfth cloud adds 60 frames,
                // so the gap after cloud 12 is 64 to 73 frames.
                iNextCloud = 4 + CAS.RandomInVisual.Next(10);
                if (iCo % 12 == 0)
                    iNextCloud += 60;
            }
            // The background drifts half a pixel per frame, far slower than the clouds, which
            // gives the parallax.
            xBGRC.v2OffsetRenderPos.Y += 0.5f;

            for (int i = 0; i < lxClouds.Count; i++)
            {
                lxClouds[i].xTransform.v2Pos.Y += 10;
                // At 10 pixels per frame from y -140, a cloud passes 560 after 71 frames.
                // Decrementing i after RemoveAt keeps the loop from skipping the next cloud.
                if (lxClouds[i].xTransform.v2Pos.Y > 560)
                {
                    Program.game.xRenderMaster.UnregisterRenderComponenent(lxClouds[i]);
                    lxClouds.RemoveAt(i--);
                }
            }
        }
    }
}

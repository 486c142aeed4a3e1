/*
 * Turns a sprite into scenery that burns away from a point outward. SetInfo loads the unburned
 * texture into the current animation, keeps a copy of its pixels and registers the burned texture
 * as animation 1. It must run before Burn, because CanBurn reads that pixel copy. Once Burn sets
 * the flag, Update counts ticks. After a delay, it places floor-fire effects along a growing
 * half-circle whose radius climbs from 0 to the texture height, keeping only points over opaque
 * pixels, while younger flames give off smoke. At delay plus burn time it switches to the burned
 * animation and then removes one flame per tick.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;

namespace SoG
{
    /// <summary>
    /// A piece of scenery that can be burned away
    /// </summary>
    public class BurnableEnvironment : DynamicEnvironment
    {
        public override void Setup()
        {
            base.Setup();
        }

        /// <summary>
        /// Row-major copy of the unburned texture, read at index x + y * iWidth. Only CanBurn uses
        /// it, to test whether a pixel is opaque.
        /// </summary>
        public Color[] acolPixels;
        public int iWidth, iHeight;
        /// <summary>
        /// Added to a flame's offset to turn it into texture pixel coordinates. It is also the
        /// render offset of both animations.
        /// </summary>
        public Vector2 v2Offset;
        /// <summary>
        /// Sizes both animations from the loaded texture. The burned texture is assumed to share
        /// the unburned texture's layout, since it is given the same width, height and offset.
        /// </summary>
        public void SetInfo(string sAsset, string sBurnedAsset, Vector2 v2Offset)
        {
            Animation xAnim = this.xRenderComponent.GetCurrentAnimation();
            Texture2D txTexture = CAS.RegionContent.Load<Texture2D>(sAsset);
            acolPixels = new Color[txTexture.Width * txTexture.Height];
            txTexture.GetData<Color>(acolPixels);
            iWidth = txTexture.Width;
            iHeight = txTexture.Height;
            this.v2Offset = v2Offset;
            xAnim.txTexture = txTexture;
            // One cell covering the whole texture, so the animation shows the full image.
            xAnim.iCellHeight = xAnim.iCellRenderHeight = iHeight;
            xAnim.iCellWidth = xAnim.iCellRenderWidth = iWidth;
            xAnim.v2PositionOffset = v2Offset;

            // Key 1 is the animation that FinishBurn switches to.
            this.xRenderComponent.dixAnimations.Add(1, new Animation(1, 1,
                 CAS.RegionContent.Load<Texture2D>(sBurnedAsset),
                 v2Offset,
                 4 ,
                1,
                txTexture.Width,
                txTexture.Height,
                0,
                0,
                1,
                Animation.LoopSettings.Clamp,
 Animation.CancelOptions.IgnoreIfPlaying
 ));

        }

        bool CanBurn(int x, int y)
        {
            // The x range check matters even though i is later checked too: x = iWidth, y = 0
            // gives i = iWidth, which is a valid index for pixel (0, 1) and would wrap onto the
            // next row.
            int i = x + y * iWidth;
            if (x < 0 || y < 0 || x >= iWidth || y >= iHeight)
            { return false; }
            if (i >= acolPixels.Length || i < 0)
            { return false; }
            if (acolPixels[i].A > 0)
            { return true; }
            return false;
        }

        /// <summary>
        /// Timings are counted in Update ticks while burning. With the defaults, flames spread
        /// during ticks 30 to 119 and burning finishes at tick 120.
        /// </summary>
        public int iDelayBeforeBurnStart = 30;
        public int iBurnTime = 90;
        public int iDelayBeforeBurnOver = 30;
        public int iBurnCounter;
        public bool bBurning;
        /// <summary>
        /// Kept in spawn order, so cleanup removes the oldest flames first.
        /// </summary>
        public List<SortedAnimated> lxFlames = new List<SortedAnimated>();
        /// <summary>
        /// Largest integer radius already populated. It starts at 0, so radius 0 never spawns
        /// flames.
        /// </summary>
        public int iPreviousRadiusSpawnedAt;
        public void Burn()
        {
            bBurning = true;
        }

         public void FinishBurn()
        {
            xRenderComponent.SwitchAnimation(1);
           
        }
        public override void Update()
        {
            if (bBurning)
            {
                iBurnCounter++;

                // Every 4th tick, flames are visited with a random stride of 4 to 15. Only flames
                // whose animation has run 60 ticks or fewer emit smoke, placed 15 above the flame
                // and 20 higher in virtual height.
                if (iBurnCounter % 4 == 0)
                {
                    for (int i = 0; i < lxFlames.Count; i+=4 + CAS.RandomInVisual.Next(12))
                    {
                        float fT = lxFlames[i].xRenderComponent.AsAnimated().fPassedTicks; 
                        if (fT > 60)
                        {
                            continue; 
                        }
                        
                        SortedAnimated xEff = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_SmokeDarkSmallOneshot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        xEff.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight +20;
                        xEff.xRenderComponent.v2OffsetRenderPos = lxFlames[i].xRenderComponent.v2OffsetRenderPos;
                        xEff.xRenderComponent.v2OffsetRenderPos += new Vector2(0, -15);
                    }
                }

                if (iBurnCounter >= iDelayBeforeBurnStart + iBurnTime)
                {
                    // This branch runs on every tick from here on, so the equality test makes
                    // FinishBurn run exactly once.
                    if (iBurnCounter == iDelayBeforeBurnStart + iBurnTime)
                    { FinishBurn(); }

                    // One flame is destroyed per tick. Clearing bBurning once the list is empty
                    // stops the counter and all further updates.
                    if (lxFlames.Count > 0)
                    {
                        lxFlames[0].bToBeDestroyed = true;
                        lxFlames.RemoveAt(0);
                    }
                    else
                    {
                        bBurning = false;
                    }
                }
                else
                {
                    if (iBurnCounter >= iDelayBeforeBurnStart)
                    {
                        //lerp between 0 and iHeight
                        int iT = iBurnCounter - iDelayBeforeBurnStart;
                        // Example with iHeight 45: at tick 60, iT = 30, fProg = 30 / 90 = 0.333
                        // and fRad = 15.
                        float fProg = iT / (float)(iBurnTime);
                        float fRad = iHeight * fProg;
                        int iRads = (int)(fRad);

                        // A new arc is drawn only when the integer radius grows. Each arc lies at
                        // the full current radius, so earlier arcs form the inner rings.
                        if (iRads > this.iPreviousRadiusSpawnedAt)
                        {
                            this.iPreviousRadiusSpawnedAt = iRads;
                            for (float fRotationAlongRadius = 0; fRotationAlongRadius < fRad; fRotationAlongRadius++)
                            {
                                // Candidates are taken every 5 steps, so fRad 15 tries steps 0, 5
                                // and 10. Their angles are step / fRad * Pi - Pi, here -Pi, -2Pi/3
                                // and -Pi/3, which always fall within [-Pi, 0).
                                if (((int)fRotationAlongRadius) % 5 == 0)
                                {
                                    float fRotationForFlame = (fRotationAlongRadius / (float)fRad);
                                    fRotationForFlame *= Microsoft.Xna.Framework.MathHelper.Pi;
                                    fRotationForFlame -= Microsoft.Xna.Framework.MathHelper.Pi;
                                    Vector2 v2Dir = Utility.RadiansToVector2(fRotationForFlame);
                                    // The opacity test uses texture space, adding v2Offset. The
                                    // effect is drawn at v2Dir * fRad relative to the entity,
                                    // without that offset.
                                    Vector2 v2Pos = v2Offset + v2Dir * fRad;
                                    if (CanBurn((int)v2Pos.X, (int)v2Pos.Y))
                                    {
                                        SortedAnimated xEff = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_SummerFlameBreath_FloorFire01, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                        xEff.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight + 1;
                                        xEff.xRenderComponent.v2OffsetRenderPos = v2Dir * fRad;
                                        lxFlames.Add(xEff);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

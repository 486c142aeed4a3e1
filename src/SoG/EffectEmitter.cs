using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// Spawns clones of xEffect in cycles: one main spawn, then in sub-spawn mode one or two more
    /// spaced 30 to 39 frames apart.
    /// </summary>
    public class EffectEmitter : DynamicEnvironment
    {
        int iCounter;               //counter increaed each update
        int iNextSpawn;             //next single spawn
        int iSubSpawnAmount = 0;    //the amount of clones we want to spawn +1
        int iSubSpawnInterval = 30; //how long until the next clone is spawned (in update counts)

        int iSpawnInterval;         //how long until next cycle
        int iRandomSpawnInterval;   //additional random component

        public bool bDoSubSpawn = true;     //multi-clone mode

        //this is what we want to instantianate during runtime
        public IEffect xEffect;

        Rectangle recRandomRec = Rectangle.Empty;

        public EffectEmitter(IEffect p_xEffect, int p_iSpawnInterval, int p_iRandomSpawnInterval)
            :base()
        {
            // Each peer spawns from its own visual random generator, so emitters are not kept in
            // step over the network.
            bNetworkSynchEnabled = false;
            iSpawnInterval = p_iSpawnInterval;
            iRandomSpawnInterval = p_iRandomSpawnInterval;
            iNextSpawn = iSpawnInterval;
            if (iRandomSpawnInterval > 0)
            {
                // First spawn is only random when iRandomSpawnInterval is positive; Next needs a
                // value above 0.
                iNextSpawn += Program.GetTheGame().randomInVisual.Next(iRandomSpawnInterval);
            }

            xEffect = p_xEffect;
        }

        public void SetEffect(IEffect p_xEffect)
        {
            xEffect = p_xEffect;
        }

        public void SetInfo(int iSpawnInterval, int iRandomSpawnInterval)
        {
            // The new timing takes effect only at the next main spawn; the one already set stays.
            this.iSpawnInterval = iSpawnInterval;
            this.iRandomSpawnInterval = iRandomSpawnInterval;
        }

        public void SetRandomRec(Rectangle recToUse)
        {
            this.recRandomRec = recToUse;
        }

        public override void Update()
        {
            iCounter++;

            //no clones to spawn
            if (iSubSpawnAmount <= 0)
            {
                //time to spawn a new one?
                if (iCounter >= iNextSpawn)
                {
                    //we spawned
                    iCounter = 0;

                    //calc timing info
                    iNextSpawn = iSpawnInterval;
                    //we want multiple clones
                    if (bDoSubSpawn)
                    {
                        //we need one or two more clones
                        iSubSpawnAmount = 1 + Program.GetTheGame().randomInVisual.Next(2);
                        // Spacing between clones is drawn again each cycle, 30 to 39 frames.
                        iSubSpawnInterval = 30 + Program.GetTheGame().randomInVisual.Next(10);

                        if (iRandomSpawnInterval > 0)
                        {
                            iNextSpawn += Program.GetTheGame().randomInVisual.Next(iRandomSpawnInterval);
                        }
                    }
                    else if (iRandomSpawnInterval > 0)
                    {
                        iNextSpawn += Program.GetTheGame().randomInVisual.Next(iRandomSpawnInterval);
                    }

                    //do the spawn
                    DoTheCloning();
                }
            }
            else
            {
                //spawn a clone
                if (iCounter >= iSubSpawnInterval)
                {
                    // Counter is reset so the time between clones counts from this spawn; the time
                    // to the next main spawn counts from the last clone.
                    iCounter = 0;
                    iSubSpawnAmount--;

                    //do the spawn
                    DoTheCloning();
                }
            }
        }

        //clone xEffect, set transform and add it to the game
        public void DoTheCloning()
        {
            IEffect xNewEffect = xEffect.Clone();
            // Server position is set too so the clone starts where the emitter is; a random
            // rectangle then overrides only v2Pos.
            xNewEffect.xTransform.v2Pos = xNewEffect.xTransform.v2ServerPos = this.xTransform.v2Pos;
            xNewEffect.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
            // Rectangle.Empty means no random area; otherwise the spot falls inside the rectangle,
            // its right and bottom edges left out.
            if (recRandomRec != Rectangle.Empty)
            {
                xNewEffect.xTransform.v2Pos = new Vector2(recRandomRec.X + Program.GetTheGame().randomInVisual.Next(recRandomRec.Width), recRandomRec.Y + Program.GetTheGame().randomInVisual.Next(recRandomRec.Height));
            }

            Program.GetTheGame()._EffectMaster_AddEffect(xNewEffect);
        }
    }
}

/*
 * Makes groups of bird sprites follow a recorded path, with each group trailing the newest point
 * by its own number of frames. Birds are queued with AddDelayedBird before Start and begin
 * invisible. Start locks the set of birds and clears the path history, after which each
 * RegisterPositionAndAnimation call pushes the newest position and animation to the front of the
 * history. Each Update fades in the group whose delay equals the frame counter and moves every
 * earlier group to the history entry at its delay. After FadeOut, Update fades out one delay group
 * per frame.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class Effect_CrowTrail : IEffect
    {
        public string sAsset;
        public int iFrameCount;
        public float fTargetYOffset;
        public Vector2 v2Start;

        public bool bStarted;

        public int iCounter;

        public int iFadeInTime = 10;
        /// <summary>
        /// -1 means no fadeout is running. Otherwise it is the delay key whose birds receive
        /// fade-out watchers on this Update, and it advances by one per Update.
        /// </summary>
        public int iFadeout = -1;

        /// <summary>
        /// Largest delay key added so far. It sets how many history entries are kept.
        /// </summary>
        public int iHighestDelay;

        public override IEffect Clone()
        {
            return null;
        }

        /// <summary>
        /// Maps a delay in frames to the birds that lag that many registrations behind the head of
        /// the path. Keys are only added before Start.
        /// </summary>
        public Dictionary<int, List<SortedAnimated>> dilxDelayedBirds = new Dictionary<int, List<SortedAnimated>>();

        /// <summary>
        /// Used for moving stuff
        /// </summary>
        public List<PositionAndAnimation> lxPositionsAndAnimations = new List<PositionAndAnimation>();

        public class PositionAndAnimation
        {
            public Vector2 v2Pos;
            public ushort iAnim;

            public PositionAndAnimation(Vector2 v2Position, ushort iAnim)
            {
                v2Pos = v2Position;
                this.iAnim = iAnim;
            }
        }

        /// <summary>
        /// The newest entry goes to index 0, so index k holds the sample from k registrations ago.
        /// The list is capped at iHighestDelay + 1 entries, the deepest index any group reads. For
        /// example, with iHighestDelay 8 it keeps indices 0–8, and a tenth registration drops the
        /// oldest. The byte animation is widened to ushort.
        /// </summary>
        public void RegisterPositionAndAnimation(Vector2 v2Pos, byte byAnim)
        {
            lxPositionsAndAnimations.Insert(0, new PositionAndAnimation(v2Pos, byAnim));
            if (lxPositionsAndAnimations.Count > iHighestDelay + 1)
            {
                lxPositionsAndAnimations.RemoveAt(lxPositionsAndAnimations.Count - 1);
            }
        }

        /// <summary>
        /// Starts the fadeout.
        /// </summary>
        public void FadeOut()
        {
            iFadeout = 0;
        }


        /// <summary>
        /// Returns the position recorded iDelay registrations ago, or Vector2.Zero while fewer than
        /// iDelay + 1 have been recorded.
        /// </summary>
        public Vector2 GetRegisteredDelay(int iDelay)
        {
            if (lxPositionsAndAnimations.Count > iDelay)
            {
                return this.lxPositionsAndAnimations[iDelay].v2Pos;
            }
            return Vector2.Zero;
        }

        /// <summary>
        /// The bird is created at Vector2.Zero on the unregistered layer, and Update later sets its
        /// position from the path. v2Offset only shifts where it is drawn. A random starting tick
        /// keeps the birds from flapping in step.
        /// </summary>
        public void AddDelayedBird(SortedAnimated.SortedAnimatedEffects enEffect, int iDelay, Vector2 v2Offset)
        {
            if (bStarted) { return; }
            SortedAnimated xAnimasa = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, enEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xAnimasa.xRenderComponent.v2OffsetRenderPos = v2Offset;
            xAnimasa.xRenderComponent.AsAnimated().fPassedTicks = CAS.RandomInVisual.Next(30);
            AddDelayedBird(xAnimasa, iDelay);
        }

        private void AddDelayedBird(SortedAnimated x, int iDelay)
        {
            if (bStarted) { return; }

            if (!dilxDelayedBirds.ContainsKey(iDelay))
            {
                dilxDelayedBirds[iDelay] = new List<SortedAnimated>();
            }

            dilxDelayedBirds[iDelay].Add(x);

            if (iDelay > iHighestDelay) { iHighestDelay = iDelay; }

            // Stays invisible until Update reaches its delay and starts the fade-in.
            x.xRenderComponent.fAlpha = 0.0f;
        }
        public void Start()
        {
            this.bStarted = true;
            // Replacing the list discards positions recorded before Start, so delays count from
            // the first registration after it.
            this.lxPositionsAndAnimations = new List<PositionAndAnimation>();
        }
        public void Destroy()
        {
            bToBeDestroyed = true;
            foreach (List<SortedAnimated> lxSortedAnimated in dilxDelayedBirds.Values)
            {
                foreach (SortedAnimated xAnimasa in lxSortedAnimated)
                {
                    xAnimasa.bToBeDestroyed = true;
                }
            }
        }


        public override void Update()
        {
            // A group fades in on the Update where iCounter equals its key. The first Update sees
            // counter 0, so a delay-5 group appears on the sixth Update.
            if (iCounter <= iHighestDelay && dilxDelayedBirds.ContainsKey(iCounter))
            {
                foreach (SortedAnimated xAnimasa in dilxDelayedBirds[iCounter])
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xAnimasa.xRenderComponent, iFadeInTime, 1.0f, 0.0f), false);
                }
            }
            // Fade-out runs in the same order as fade-in: the delay-0 group goes on the first
            // Update after FadeOut, delay 1 on the next, and so on. It reuses iFadeInTime as its
            // duration.
            if (iFadeout >= 0)
            {
                if (dilxDelayedBirds.ContainsKey(iFadeout))
                {
                    foreach (SortedAnimated xAnimasa in dilxDelayedBirds[iFadeout])
                    {
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xAnimasa.xRenderComponent, this.iFadeInTime, 1.0f, 0.0f), false);
                    }
                }
                iFadeout++;
            }
            foreach (KeyValuePair<int, List<SortedAnimated>> kvpBirds in dilxDelayedBirds)
            {
                // A group starts following only after its fade-in frame has passed. It reads the
                // history index equal to its delay, which creates the trailing look.
                if (kvpBirds.Key < iCounter)
                {
                    foreach (SortedAnimated xAnimasa in kvpBirds.Value)
                    {
                        // Assumes RegisterPositionAndAnimation has been called at least key + 1 times since Start;
                        // otherwise this index is out of range.
                        xAnimasa.xTransform.v2Pos = lxPositionsAndAnimations[kvpBirds.Key].v2Pos;
                        xAnimasa.xRenderComponent.AsAnimated().SwitchAnimation(lxPositionsAndAnimations[kvpBirds.Key].iAnim);
                    }
                }
            }

            iCounter++;
        }
    }
}

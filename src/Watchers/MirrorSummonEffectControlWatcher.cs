/*
 * Creates a mirror-summon effect, registers it with the effect master, then feeds it piece indices
 * one at a time on a timer. Both constructors build the ordered index list 0..TotalPieces-1.
 * Update walks that list, adding a mirror every iTimeBetweenMirrors frames, plus an extra one
 * every iDoubleSpawnEvery frames when that is set. It flags itself for destruction once every
 * index is used. Cancel unregisters all pieces and flags both the effect and the watcher at once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Watchers
{
    /// <summary>
    /// Controls the spawning of the mirror effect.
    /// </summary>
    public class MirrorSummonEffectControlWatcher : Watcher
    {
        public SoG.Effect_MirrorSummonEffect xSummonEffect;
        private List<int> liIndexes = new List<int>();

        private int iIndex;
        private int iTimeBetweenMirrors;

        /// <summary>
        /// Zero turns off the extra spawns. It can only be set after construction, because neither
        /// constructor takes it.
        /// </summary>
        public int iDoubleSpawnEvery;

        private int iCounter;

        public MirrorSummonEffectControlWatcher(Vector2 v2SpawnSource, Vector2 v2TopLeft, Texture2D txTexture, int iTimeBetweenMirrors)
        {
            this.iTimeBetweenMirrors = iTimeBetweenMirrors;

            xSummonEffect = new SoG.Effect_MirrorSummonEffect(txTexture, null, v2TopLeft, v2SpawnSource);

            SoG.Program.game._EffectMaster_AddEffect(xSummonEffect);

            int iSize = xSummonEffect.TotalPieces;
            for (int i = 0; i < iSize; i++)
            {
                liIndexes.Add(i);
            }
        }

        public MirrorSummonEffectControlWatcher(Vector2 v2SpawnSource, Vector2 v2TopLeft, SoG.AnimatedRenderComponent rcAnimated, int iTimeBetweenMirrors)
        {
            this.iTimeBetweenMirrors = iTimeBetweenMirrors;

            xSummonEffect = new SoG.Effect_MirrorSummonEffect(rcAnimated, null, v2TopLeft, v2SpawnSource);

            SoG.Program.game._EffectMaster_AddEffect(xSummonEffect);

            int iSize = xSummonEffect.TotalPieces;
            for (int i = 0; i < iSize; i++)
            {
                liIndexes.Add(i);
            }
        }

        /// <summary>
        /// Cancels the watcher and makes the summon effect exit as quick as possible.
        /// </summary>
        public void Cancel()
        {
            foreach (SoG.MirrorSummonPieceRC pRC in xSummonEffect.lxPieces)
            {
                pRC.Unregister();
            }

            xSummonEffect.bToBeDestroyed = true;
            bToBeDestroyed = true;
        }

        public override void Update()
        {
            if (bToBeDestroyed) { return; }

            iCounter++;

            // With 5 frames between mirrors, pieces are added on frames 5, 10, 15 and so on until
            // the list runs out.
            if (iCounter % iTimeBetweenMirrors == 0)
            {
                xSummonEffect.AddMirror(liIndexes[iIndex]);
                iIndex++;

                if (iIndex >= liIndexes.Count) { bToBeDestroyed = true; }
            }

            // bToBeDestroyed is checked again because the branch above may already have used the
            // last index this frame.
            if (!bToBeDestroyed && iDoubleSpawnEvery > 0 && iCounter % iDoubleSpawnEvery == 0)
            {
                xSummonEffect.AddMirror(liIndexes[iIndex]);
                iIndex++;

                if (iIndex >= liIndexes.Count) { bToBeDestroyed = true; }
            }
        }
    }
}

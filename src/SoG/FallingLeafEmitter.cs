using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Periodically spawns falling effects at random spawn points around an origin.
    /// </summary>
    public class FallingLeafEmitter : IEffect
    {
        /// <summary>
        /// The list of effects that can spawn.
        /// </summary>
        public List<SortedAnimated.SortedAnimatedEffects> lenEffects;
        /// <summary>
        /// The points that effects will spawn at, as relative to the vector passed during
        /// construction.
        /// </summary>
        public List<Vector2> lv2RelativeSpawnPoints;
        /// <summary>
        /// The number of ticks between each effect spawn.
        /// </summary>
        public int iInterval;
        /// <summary>
        /// Upper bound of the random number of ticks added to each interval.
        /// </summary>
        public int iRandomInterval;
        /// <summary>
        /// Speed of the effect to fall down in units per tick.
        /// </summary>
        public Vector2 v2FallSpeed;
        /// <summary>
        /// The default spawn position. Spawned effects are placed according to the relative
        /// offsets and then fall with the fall speed.
        /// </summary>
        public Vector2 v2OriginPos;
        int iThisInterval;
        int iCounter;
        /// <summary>
        /// Overall constructor for a FallingLeafEmitter.
        /// </summary>
        /// <param name="v2OriginPos">Default spawn position. Spawned effects are placed
        /// according to the relative offsets and then fall with the fall speed.</param>
        /// <param name="iInterval">Time between each spawn.</param>
        /// <param name="iRandomInterval">Variability in between each spawn.</param>
        /// <param name="v2FallSpeed">The speed to make things move in.</param>
        /// <param name="lenEffects">The range where the effects can sample from.</param>
        /// <param name="lv2RelativeSpawnPoints">The range where the effects can sample spawn
        /// positions from. The points to spawn at, relative to the spawn position passed
        /// in.</param>
        public FallingLeafEmitter(Vector2 v2OriginPos, int iInterval, int iRandomInterval,
            Vector2 v2FallSpeed, List<SortedAnimated.SortedAnimatedEffects> lenEffects,
            List<Vector2> lv2RelativeSpawnPoints)
        {
            this.iInterval = iInterval;
            this.iRandomInterval = iRandomInterval;
            this.v2FallSpeed = v2FallSpeed;
            this.lenEffects = lenEffects;
            this.lv2RelativeSpawnPoints = lv2RelativeSpawnPoints;
            this.v2OriginPos = v2OriginPos;

            // Random.Next(n) returns 0..n-1, so the extra delay never reaches iRandomInterval and
            // a value of 0 adds nothing.
            iThisInterval = iInterval + CAS.RandomInVisual.Next(iRandomInterval);
        }
        /// <summary>
        /// Reaction to a call from the update loop. Spawns a falling effect.
        /// </summary>
        public override void Recall()
        {
            // Both lists must be non-empty, otherwise indexing throws.
            SortedAnimated.SortedAnimatedEffects enType = lenEffects[CAS.RandomInVisual.Next(lenEffects.Count)];
            Vector2 v2Spawn = lv2RelativeSpawnPoints[CAS.RandomInVisual.Next(lv2RelativeSpawnPoints.Count)];
            // The effect starts at height v2Spawn.Y and lives -Y/speedY ticks, so it reaches the
            // ground as it dies. For example, Y -100 at speed -2 gives 50 ticks. A zero fall speed
            // divides by zero.
            _Effect_SnowFlakeAnimated eff1 =
                new _Effect_SnowFlakeAnimated(v2OriginPos, enType,
                v2Spawn.Y, v2FallSpeed.Y, (int)(-v2Spawn.Y / v2FallSpeed.Y), 0f, 100);
            eff1.fHorizontalSpeed = v2FallSpeed.X;
            eff1.xRenderComponent.v2OffsetRenderPos.X = v2Spawn.X;
            // Raised by one above its default height, apparently to sort above sibling effects.
            eff1.xRenderComponent.fVirtualHeight++;
            eff1.iFadeBeforeEnd = 15;
            Program.game._EffectMaster_AddEffect(eff1);
        }
        /// <summary>
        /// Main Update method for this effect.
        /// </summary>
        public override void Update()
        {
            iCounter++;
            if (iCounter >= iThisInterval)
            {
                iCounter = 0;
                iThisInterval = iInterval + CAS.RandomInVisual.Next(iRandomInterval);
                // Spawning is deferred through the recall list rather than done during Update.
                Program.game.xEntityMaster.lxToRecall.Add(this);
            }
        }
    }//Class Close
}//Namespace Close

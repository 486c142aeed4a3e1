/*
 * Spawns falling flakes around an origin and keeps every flake it spawns in a list, so it can
 * recolor them later. The constructor prefills twenty flakes. After that, Update counts ticks and,
 * each time the randomized interval runs out, queues this emitter in the recall list; Recall then
 * builds and registers one flake. Once SizouKill has been called, Update widens a circle around
 * the TaiMing_Sizou entity over 90 ticks and turns every tracked flake inside it crimson.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class FallingLeafEmitter_ZhamlaCutscene : IEffect
    {
        public List<SortedAnimated.SortedAnimatedEffects> lenEffects;
        public List<Vector2> lv2RelativeSpawnPoints;
        public int iInterval;
        public int iRandomInterval;
        public Vector2 v2FallSpeed;
        public Vector2 v2OriginPos;
        /// <summary>
        /// Zero while idle. SizouKill raises it to 1; Update then counts it up to 91, where it
        /// stops. Recall reads it to tint new flakes.
        /// </summary>
        public int iSizouIsKillCounter = 0;
        int iThisInterval;
        int iCounter;

        /// <summary>
        /// Recall appends every flake here and nothing removes them, so the crimson sweep checks
        /// all flakes ever spawned.
        /// </summary>
        public List<_Effect_SnowFlakeAnimated> lxSpawnedEffects = new List<_Effect_SnowFlakeAnimated>();

        public FallingLeafEmitter_ZhamlaCutscene(Vector2 v2OriginPos, int iInterval, int iRandomInterval,
            Vector2 v2FallSpeed, List<SortedAnimated.SortedAnimatedEffects> lenEffects,
            List<Vector2> lv2RelativeSpawnPoints)
        {
            this.iInterval = iInterval;
            this.iRandomInterval = iRandomInterval;
            this.v2FallSpeed = v2FallSpeed;
            this.lenEffects = lenEffects;
            this.lv2RelativeSpawnPoints = lv2RelativeSpawnPoints;
            this.v2OriginPos = v2OriginPos;

            // Random.Next(n) returns 0 to n-1, so with iInterval 30 and iRandomInterval 10 the
            // first spawn waits 30 to 39 ticks.
            iThisInterval = iInterval + CAS.RandomInVisual.Next(iRandomInterval);

            // Prefills the screen. Recall appends to the list, so the last entry is always the
            // flake it just made. Flake i starts i*10 units lower and lives i*10 fewer ticks: i=5
            // starts 50 lower with 1950 ticks.
            for (int i = 0; i < 20; i++)
            {
                Recall();
                lxSpawnedEffects[lxSpawnedEffects.Count - 1].xRenderComponent.v2OffsetRenderPos.Y = i * 10;
                lxSpawnedEffects[lxSpawnedEffects.Count - 1].iSurviveTime -= i * 10;
            }
        }

        public override void Recall()
        {
            SortedAnimated.SortedAnimatedEffects enType = lenEffects[CAS.RandomInVisual.Next(lenEffects.Count)];
            Vector2 v2Spawn = lv2RelativeSpawnPoints[CAS.RandomInVisual.Next(lv2RelativeSpawnPoints.Count)];
            _Effect_SnowFlakeAnimated eff1 =
                new _Effect_SnowFlakeAnimated(v2OriginPos, enType,
                v2Spawn.Y, v2FallSpeed.Y, (int)(-v2Spawn.Y / v2FallSpeed.Y), 0f, 100);
            eff1.xRenderComponent.fVirtualHeight = 10000f;
            eff1.fHorizontalSpeed = v2FallSpeed.X;
            eff1.xRenderComponent.v2OffsetRenderPos.X = v2Spawn.X;
            // Applied after the 10000 above, so the flake's height ends at 10001.
            eff1.xRenderComponent.fVirtualHeight++;
            eff1.iFadeBeforeEnd = 15;
            // Replaces the lifetime the constructor computed from spawn height and fall speed with
            // a fixed 2000 ticks.
            eff1.iSurviveTime = 2000;
            // The sweep leaves the counter at 91, so flakes spawned after it finishes are crimson
            // from the start.
            if (iSizouIsKillCounter >= 90) { eff1.xRenderComponent.cColor = Color.Crimson; }
            Program.game._EffectMaster_AddEffect(eff1);
            lxSpawnedEffects.Add(eff1);
        }
        public override void Update()
        {

            iCounter++;
            if (iSizouIsKillCounter > 0 && iSizouIsKillCounter <= 90)
            {
                iSizouIsKillCounter++;
                // The radius grows linearly: counter 45 gives 200 units, counter 90 gives 400.
                // Distance is measured from each flake's position plus its render offset to a
                // point 15 units above the named entity.
                float fBreachSize = 400 * (iSizouIsKillCounter / 90f);
                for (int i = 0; i < lxSpawnedEffects.Count; i++)
                {
                    if (Vector2.Distance(lxSpawnedEffects[i].xTransform.v2Pos + lxSpawnedEffects[i].xRenderComponent.v2OffsetRenderPos,
                        Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou].xTransform.v2Pos + new Vector2(0,-15f)) < fBreachSize)
                    {
                        lxSpawnedEffects[i].xRenderComponent.cColor = Color.Crimson;
                    }
                }
            }

            if (iCounter >= iThisInterval)
            {
                iCounter = 0;
                iThisInterval = iInterval + CAS.RandomInVisual.Next(iRandomInterval);
                Program.game.xEntityMaster.lxToRecall.Add(this);
            }
        }

        /// <summary>
        /// Starts the sweep that Update advances, and slows later spawns by setting the base
        /// interval to 70 ticks.
        /// </summary>
        public void SizouKill()
        {
            iSizouIsKillCounter++;
            iInterval = 70;
        }
    }//Class Close
}//Namespace Close

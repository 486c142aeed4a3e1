/*
 * Drifts an object around a small closed loop and spawns WaterLeafRings effects at random
 * intervals.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class FloatingThingy : DynamicEnvironment
    {
        public Vector2 v2TravelDirection = new Vector2(1, 0);

        public int iCounter;
        public int iNextCircleLol;

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
        }

        public override void Update()
        {
            iCounter++;

            // The phases end at counter 140, 240, 380 and 480. Their moves are -3.5, (-1, +1),
            // +3.5 and (+1, -1), which sum to zero, so the object returns to its start each cycle.
            // Counter 481 resets without moving.
            float fSpeedy = 0.5f;
            float fDistancy = 2f;
            if (iCounter <= 70 * fDistancy)
            {
                xTransform.v2Pos.X -= 0.05f * fSpeedy;
            }
            else if (iCounter <= 120 * fDistancy)
            {
                xTransform.v2Pos.X -= 0.02f * fSpeedy;
                xTransform.v2Pos.Y += 0.02f * fSpeedy;
            }
            else if (iCounter <= 190 * fDistancy)
            {
                xTransform.v2Pos.X += 0.05f * fSpeedy;
            }
            else if (iCounter <= 240 * fDistancy)
            {
                xTransform.v2Pos.X += 0.02f * fSpeedy;
                xTransform.v2Pos.Y -= 0.02f * fSpeedy;
            }
            else
            {
                iCounter = 0;
            }

            // The counter starts at 0, so the first Update spawns a ring; later rings come every
            // 120 to 179 frames.
            if (iNextCircleLol <= 0)
            {
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.WaterLeafRings, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                iNextCircleLol = 120 + Program.GetTheGame().randomInVisual.Next(60);
            }
            
            iNextCircleLol--;
        }
    }
}

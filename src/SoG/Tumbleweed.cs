/*
 * Rolls a tumbleweed to the right by one unit per frame until an attack or a movement collision
 * breaks it. Kill plays a poof, a sound and a burst of falling leaves, then marks the object for
 * destruction. On the server, Kill also sends code 0, and OnNetworkInstruction runs Kill for any
 * code it receives. The movement collider is made a ghost and kept off for the first 60 frames.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class Tumbleweed : DynamicEnvironment
    {
        public bool bInited = false;
        public int iCounter = 0;

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            Kill();
            SendNetworkInstruction(0);
        }

        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            // Only non-clients react to collisions; clients break the tumbleweed through the
            // server's instruction.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Kill();
            }
        }

        public void Kill()
        {
            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(0, -6), SortedAnimated.SortedAnimatedEffects.PoofEffectD_Desert, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            bToBeDestroyed = true;
            Program.game.xSoundSystem.PlayCue("TumbleWeedBreak", xTransform);
            // Next(2) gives 0 or 1, so there are 3 or 4 leaves. The first is dark, the second
            // light, and the rest are chosen 50/50.
            int iLeavesFalling = 3 + CAS.RandomInVisual.Next(2);
            for (int i = 0; i < iLeavesFalling; i++)
            {
                SortedAnimated.SortedAnimatedEffects saeFalling = SortedAnimated.SortedAnimatedEffects.FallingLeaf_TumbleWeedLight;
                if (i == 0)
                {
                    saeFalling = SortedAnimated.SortedAnimatedEffects.FallingLeaf_TumbleWeedDark;
                }
                else if (i == 1)
                {
                    saeFalling = SortedAnimated.SortedAnimatedEffects.FallingLeaf_TumbleWeedLight;
                }
                else if (CAS.RandomInVisual.Next(2) == 0)
                {
                    saeFalling = SortedAnimated.SortedAnimatedEffects.FallingLeaf_TumbleWeedDark;
                }

                // Each leaf spawns within 3 units of the centre and inherits the tumbleweed's
                // virtual height. It also gets a random start tick (0 to 29), a lifetime cut of 0
                // to 7, and a drift of up to 2 units whose downward part is halved.
                _Effect_SnowFlakeAnimated effLeaf = Program.GetTheGame()._EffectMaster_AddEffect(
                new _Effect_SnowFlakeAnimated(
                this.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 3,
                saeFalling,
                -10f, 0.25f, 75, 0.2f, 30));
                effLeaf.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
                effLeaf.iFadeBeforeEnd = 25;
                effLeaf.xRenderComponent.AsAnimated().fPassedTicks = CAS.RandomInVisual.Next(30);
                effLeaf.iSurviveTime -= CAS.RandomInVisual.Next(8);
                effLeaf.fRiseAtSpawn = 1.6f;
                effLeaf.v2MoveAtSpawn = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 2;
                if (effLeaf.v2MoveAtSpawn.Y > 0)
                {
                    effLeaf.v2MoveAtSpawn.Y *= 0.5f;
                }
            }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction_ThroughCutscene(0);
            }
        }

        public override void Update()
        {
            // One-time setup on the first Update: the movement collider becomes a ghost and stays
            // off until the counter reaches 60.
            if (!bInited)
            {
                bInited = true;
                xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
                xCollisionComponent.xMovementCollider.bIsActive = false;
            }
            iCounter++;
            if (iCounter == 60)
            {
                xCollisionComponent.xMovementCollider.bIsActive = true;
            }
            xTransform.v2Pos.X += 1;
        }

        /// <summary>
        /// The payload is not read, so every instruction breaks the tumbleweed.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            Kill();
        }
    }
}

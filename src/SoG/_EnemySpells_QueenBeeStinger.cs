/*
 * Drops a stinger onto v2Target over iTravelTime updates. The transform slides along the target's
 * height while the render offset carries the vertical difference. On the final step it registers
 * the attack once, spawns a red explosion and marks itself for destruction. A hit also ends it,
 * and destruction leaves ground smoke at the same visual offset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_QueenBeeStinger : ISpellInstance
    {
        public Vector2 v2Origin;
        public Vector2 v2Target;
        public int iTravelTime = 10;

        public AttackPhase xAttackPhasePlayer = null;

        public int iCounter = 0;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
        }

        public override void ClientUpdate()
        {
            Update();
        }

        public override void Update()
        {
            // The first update after destruction is flagged releases the attack phase before
            // returning.
            if (bToBeDestroyed == true)
            {
                xAttackPhasePlayer.UnregisterCurrent();
                return;
            }

            iCounter++;
            // Progress from 0 to 1: with the default 10 ticks, update 5 gives 0.5, halfway between
            // origin and target.
            float t = iCounter / (float)iTravelTime;

            Vector2 v2MidResult = Vector2.Lerp(v2Origin, v2Target, t);

            xTransform.v2Pos = new Vector2(v2MidResult.X, v2Target.Y);

            // Update the RenderOffsetPosition of the Shadow RenderComponent too!
            xRenderComponent.v2OffsetRenderPos.Y = v2MidResult.Y - v2Target.Y;

            // Reached on exactly the iTravelTime-th update.
            if (iCounter == iTravelTime)
            {
                if (xAttackPhasePlayer.bRegistered == false)
                {
                    xAttackPhasePlayer.RegisterCurrent();
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos,
                        SortedAnimated.SortedAnimatedEffects.ExplosionRed, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }

                bToBeDestroyed = true;
            }
        }

        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;

            xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
                bDidHitMonster = true;

            bToBeDestroyed = true;
        }

        public override void OnDestroy()
        {
            SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos,
                SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            // Copying the offset puts the smoke where the stinger is drawn rather than at its
            // ground position.
            xEffect.xRenderComponent.v2OffsetRenderPos = xRenderComponent.v2OffsetRenderPos;


            if (xAttackPhasePlayer != null)
                xAttackPhasePlayer.UnregisterCurrent();

            base.OnDestroy();
        }
    }
}

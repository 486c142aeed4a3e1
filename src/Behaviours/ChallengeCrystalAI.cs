/*
 * A stationary crystal enemy whose behaviour here is mostly visual feedback. When hit, it sprays
 * six glass particles, which become crystal particles once HP is at or below half. On a server it
 * also sends instruction 0 so that clients spray the same particles through
 * InstructionsFromServer. On death it switches to animation 1 and marks the owner defeated, and
 * animation callbacks add two teal explosions around it. Each update copies the local position
 * into the server position.
 */
using System;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public class ChallengeCrystalAI : EnemyBehaviour
    {
        //always 0, only here so the enemy.. has a standard entry as enemy is really complex at this point :/
        private int iCounter;

        // the enemy is heavy on CPU .. we must spread out the costing updates
        private int iNextHardUpdate;

        public float fFurthestAllowedDistance = 130;
        private float fAttackDistance = 30;

        private Vector2 v2RandMoveDir = Vector2.Zero;

        private Item xItemLockedOnto;

        private bool bInited;
        private bool bTotallyMad;

        public ChallengeCrystalAI(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
            xOwner.bDefeated = true;
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            for (int i = 0; i < 2; i++)
            {
                // Next(20) gives 0..19 and Next(40) gives 0..39, so each explosion lands between
                // -10 and 9 on X and between -34 and 5 on Y from the crystal's position.
                Vector2 v2ScrambleOffset = new Vector2(-10 + Program.game.randomInVisual.Next(20),
                    -34 + Program.game.randomInVisual.Next(40));

                Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + v2ScrambleOffset,
                    SortedAnimated.SortedAnimatedEffects.ExplosionTeal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            }
        }

        public void AddHitEffect()
        {
            // The early return also covers clients, because InstructionsFromServer reaches this
            // same method.
            if (!Program.GetTheGame().bEffectsOn)
            {
                return;
            }

            Random xRand = Program.GetTheGame().randomInVisual;

            Vector2 v2Center = xOwner.xTransform.v2Pos + new Vector2(0, -3);

            for (int i = 0; i < 6; i++)
            {
                Vector2 v2Dir = new Vector2(-1 + (float)xRand.NextDouble() * 2, -1 + (float)xRand.NextDouble() * 2);
                // NextDouble can yield an exact zero vector, and normalizing a zero Vector2
                // produces NaN components, so a fixed rightward direction is used instead.
                if (v2Dir == Vector2.Zero)
                {
                    v2Dir = new Vector2(1, 0);
                }
                v2Dir.Normalize();

                SortedAnimated.SortedAnimatedEffects eff = SortedAnimated.SortedAnimatedEffects._HitEffect_GlassParticle;

                // Integer division sets the threshold: with iMaxHP 100 the crystal particles start
                // at iHP 50, and with iMaxHP 5 they start at iHP 2.
                if (xOwner.xBaseStats.iHP <= xOwner.xBaseStats.iMaxHP / 2)
                {
                    eff = SortedAnimated.SortedAnimatedEffects._HitEffect_CrystalParticle;
                }

                float r = (float)xRand.NextDouble();

                // Speed falls between 0.5 and 2.5 per update, and the first number ranges over
                // 35..60 from r. The same r drives the animation time warp of 0.7..1.3.
                SortedAnimated xEff = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Center,
                    eff,
                    v2Dir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f),
                    35 + (int)(25 * r), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                // The particles are lifted to the crystal's own virtual height so they start at
                // its rendered position, not on the ground.
                xEff.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;

                (xEff.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + r * 0.6f; // 0.7-1.3f
            }

        }


        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                AddHitEffect();
            }

        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            fFurthestAllowedDistance = 500;
            
            AddHitEffect();

            // Only the server broadcasts the effect; clients play it when instruction 0 arrives.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendClientInstruction(0);
            }
        }

        
        public override void OnUpdate()
        {
            // Keeps the network position pinned to the local one each tick so that sync never
            // moves the crystal.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }
    }
}

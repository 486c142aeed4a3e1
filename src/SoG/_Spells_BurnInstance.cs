/*
 * Runs a damage-over-time burn on one actor. Init finds the target enemy by ID when the first init
 * float is 0. Every 10 ticks Update spawns burning particles on a visible enemy or player. Clients
 * stop there. On the server, every 30 ticks it deals damage and refreshes the Burning status. It
 * ends once the timer reaches iDestroyAt, the actor's HP reaches 0 or the actor has ultimate
 * guard, and Destroy then tells clients to drop their copies.
 */
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Spells_BurnInstance : ISpellInstance
    {
        /// <summary>
        /// Ticks since the burn started. It drives the particle interval (10), the damage interval
        /// (30) and the lifetime limit.
        /// </summary>
        public int iExistTimer;
        private float fMaximumAllowedLocalDistance = 10f;
        public float fVelocity = 3f;
        public int iDamage;
        public AttackPhase xDummyPhase;
        private bool bServerReportHit;
        /// <summary>
        /// With the default of 1000, damage falls on ticks 30, 60 … 990, which is 33 hits, before
        /// the burn ends at 1000.
        /// </summary>
        public int iDestroyAt = 1000;
        public WorldActor xBurningActor;

        /// <summary>
        /// Flags every burn-control instance on the given actor, not only the first one found.
        /// </summary>
        public static void RemoveBurnInstanceFromActor(WorldActor xActor)
        {
            foreach (ISpellInstance xInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xInstance.enType == SpellCodex.SpellTypes._Magic_Fire_BurnControlInstance && (xInstance as _Spells_BurnInstance).xBurningActor == xActor)
                    xInstance.bToBeDestroyed = true;
            }
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // When the first float is 0, the second float is the target's enemy ID. An unknown ID
            // flags the instance at once.
            if (p_afInitFloats[0] == 0) //from local player
            {
                ushort usTargetID = (ushort)p_afInitFloats[1];
                if (!Program.game.dixEnemyList.ContainsKey(usTargetID)) bToBeDestroyed = true;
                else
                {
                    xBurningActor = Program.game.dixEnemyList[usTargetID];
                }
            }
        }

        public void Destroy()
        {
            bToBeDestroyed = true;
            // Instruction 0 tells clients to flag their copy as well.
            SendClientInstruction(0);
        }

        public override void Update()
        {
            if (bToBeDestroyed) return;

            // A burn on an enemy in stasis pauses completely: no particles, no damage and no timer
            // advance.
            if (xBurningActor is Enemy && (xBurningActor as Enemy).bInStasis) return;

            // Applies the Burning status on the first tick, before any damage is dealt.
            if (iExistTimer == 0)
                xBurningActor.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Burning, 40);

            if (iExistTimer % 10 == 0)
            {
                if (xBurningActor.enEntityType == IEntity.EntityType.Enemy)
                {
                    Enemy xEnemy = xBurningActor as Enemy;

                    // Spawns particles only when the enemy is visible and has a real texture.
                    if (xEnemy.xRenderComponent.fAlpha > 0f && xEnemy.xRenderComponent.GetCurrentAnimation().txTexture != RenderMaster.txNullTex)
                    {
                        // Takes the top-left corner of the enemy's approximate box, then adds
                        // random amounts based on its size. For example, a size of (20, 30) with a
                        // mid offset of (0, -15) starts at (-10, -30).
                        Vector2 v2Pos = xEnemy.xEnemyDescription.v2ApproximateOffsetToMid - (xEnemy.xEnemyDescription.v2ApproximateSize / 2);
                        v2Pos.X += CAS.RandomInVisual.Next((int)xEnemy.xEnemyDescription.v2ApproximateSize.X);
                        v2Pos.Y += CAS.RandomInVisual.Next((int)xEnemy.xEnemyDescription.v2ApproximateSize.Y);

                        v2Pos += xEnemy.xRenderComponent.v2OffsetRenderPos;

                        SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.BurningParticle, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        // The particle follows the enemy's transform and uses the random point as
                        // its render offset, 5 units above the enemy.
                        xEffect.xRenderComponent.xTransform = xEnemy.xTransform;
                        xEffect.xRenderComponent.fVirtualHeight += xEnemy.xRenderComponent.fVirtualHeight + 5f;
                        xEffect.xRenderComponent.v2OffsetRenderPos = v2Pos;
                    }
                }
                else if (xBurningActor.enEntityType == IEntity.EntityType.Player)
                {
                    PlayerEntity xPlayerEnt = xBurningActor as PlayerEntity;
                    if (xPlayerEnt.xRenderComponent.fAlpha > 0f && xPlayerEnt.xRenderComponent.GetCurrentAnimation().txTexture != RenderMaster.txNullTex)
                    {
                        // Players have no size data, so the spread is fixed: X starts at -8 and Y
                        // at -25, plus random amounts.
                        Vector2 v2Pos = new Vector2(CAS.RandomInVisual.Next(16) - 8, CAS.RandomInVisual.Next(30) - 25);


                        SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.BurningParticle, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        xEffect.xRenderComponent.xTransform = xPlayerEnt.xTransform;
                        xEffect.xRenderComponent.fVirtualHeight += xPlayerEnt.xRenderComponent.fVirtualHeight + 5f;
                        xEffect.xRenderComponent.v2OffsetRenderPos = v2Pos;
                    }
                }
            }

            // The timer advances before the client return, so clients keep the same particle
            // timing as the server.
            iExistTimer++;

            // Clients stop here: damage, status refresh and the end checks run only on the server.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) return;

            if (iExistTimer % 30 == 0)
            {
                if (xBurningActor.enEntityType == IEntity.EntityType.Enemy)
                {
                    (xBurningActor as Enemy).enHitEffectType = Enemy.HitEffectType.Normal;
                    // Enemy damage first goes through the defense reduction, while players take
                    // the raw iDamage.
                    Program.game._Enemy_TakeArbitraryDamage(xBurningActor as Enemy, Program.game._AttackStats_CalculateDefenseReduction(iDamage, xBurningActor.xBaseStats, 0f, false, false), 0, xDummyPhase);
                }
                else if (xBurningActor.enEntityType == IEntity.EntityType.Player)
                {
                    Program.game._Player_TakeDamage((xBurningActor as PlayerEntity).Owner, iDamage, 5);
                }

                // Refreshes Burning at each damage tick, so it stays active while the burn lasts.
                xBurningActor.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Burning, 40);
            }

            // Checked after the damage tick, so the final hit still lands before the burn ends.
            if (iExistTimer >= iDestroyAt || xBurningActor.xBaseStats.iHP <= 0 || xBurningActor.xBaseStats.bUltimateGuard)
                Destroy();
        }

        public override void ClientUpdate()
        {
            // Clients run the same Update, which exits after the particle step.
            Update();
        }

        public override void UpdatePosition()
        {
            //do nothing, since my position is fixed in the world
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // The server sends instruction 0 from Destroy when the burn ends.
            if (byInstructionID == 0) //my enemy died
                bToBeDestroyed = true;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}

/*
 * Moves an ice breath projectile straight toward v2Target at fSpeed units per tick, then triggers
 * a one-tick hit and, during the winter season pass, leaves frost and a slippery patch. When the
 * projectile comes within fSpeed of the target, it snaps there. Non-client roles then register the
 * attack phase, set bInAttackPhase and hide the sprite. The next Update sees the flag, unregisters
 * the phase and marks the instance for destruction. Players struck are frozen and slowed for 300
 * ticks by OnAttackHit.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_WinterHydraBreath : ISpellInstance
    {
        /// <summary>
        /// This is both the step length and the arrival threshold: with 100, a projectile 80 away
        /// snaps to the target, while one 250 away moves 100 closer.
        /// </summary>
        public float fSpeed = 100;

        public AttackPhase xAttackPhase;

        public Vector2 v2Target;

        public float fBurningEffectRadius;
        public float fImpactRadius;

        /// <summary>
        /// Read from the third init float and used as the id of the slippery surface.
        /// </summary>
        public ushort iReservedID;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // Floats 0 and 1 are the target and float 2 is the reserved id, so at least three
            // floats are required.
            v2Target = new Vector2(p_afInitFloats[0], p_afInitFloats[1]);
            iReservedID = (ushort)p_afInitFloats[2];
        }

        public override void ClientUpdate()
        {
            Update();
        }

        public override void Recall()
        {
            // Don't die during loadings or transitions.
        }

        public override void Update()
        {
            if (bToBeDestroyed)
            {
                return;
            }
            // The phase stays registered for exactly the one tick after arrival.
            if (xAttackPhase != null && xAttackPhase.bInAttackPhase)
            {
                xAttackPhase.UnregisterCurrent();
                xAttackPhase.bInAttackPhase = false;
                bToBeDestroyed = true;
                return;
            }
            if (Vector2.Distance(v2Target, xTransform.v2Pos) < fSpeed)
            {
                xTransform.v2Pos = v2Target;
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xAttackPhase.RegisterCurrent();
                    xAttackPhase.bInAttackPhase = true;
                    xRenderComponent.Unregister();
                }


                // Frost and ice appear only when the first playfield pass is the winter season;
                // the effects last 15 * 60 = 900 ticks.
                if (RenderMaster.enPlayfieldPassOne == RenderMaster.PlayfieldRenderPass.Season_Winter)
                {
                    int iDuration = 15 * 60;
                    Bagmen.SeasonChangeBagman xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.SeasonChangeBagman>();

                    Vector2 v2Pos;
                    for(int i=0; i<4; i++) 
                    {
                        // Each of the four points lies in a random direction at a random distance
                        // of up to 22 from the landing spot, matching the radius of the slippery
                        // collider.
                        v2Pos = Utility.RandomizeVector2Direction(CAS.RandomInVisual)*22.0f*(float)CAS.RandomInVisual.NextDouble()+xTransform.v2Pos;
                        // Each point gets an above and a below frost layer, both handed to the
                        // season bagman.
                        xBagman.AddAffectedEntity(Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, 
                            SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Medium)).xRenderComponent.AsAnimated(),
                            2, iDuration), true));
                        xBagman.AddAffectedEntity(Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos,
                            SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Medium)).xRenderComponent.AsAnimated(),
                            2, iDuration), true));
                    }
                    SlipperySurface xSlip = (SlipperySurface)Program.game._EntityMaster_AddDynamicEnvironment(iReservedID,
                        DynamicEnvironmentCodex.ObjectTypes._EnemyInteractableTypes_Winter_Ice_CoverAreaSlippery,
                        xTransform.v2Pos);
                    // Collider radius is 22 on layer bit 1; iDeath uses the same 900 ticks.
                    xSlip.colDebuffCollider = new SphereCollider(22, Vector2.Zero, xSlip.xTransform, 0, xSlip);
                    xSlip.colDebuffCollider.ibitLayers = 1;
                    xSlip.iDeath = iDuration;
                    // The slippery surface is handed to the bagman only when bagman slot 0 exists
                    // and is a SeasonChangeBagman.
                    if (Program.game.xEntityMaster.dbyxBagmen.ContainsKey(0) && Program.game.xEntityMaster.dbyxBagmen[0] is Bagmen.SeasonChangeBagman)
                    {
                        xBagman.AddAffectedEntity(xSlip);
                    }

                    // Clients end the instance here; non-clients end it through the bInAttackPhase
                    // branch on the next tick.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        bToBeDestroyed = true;
                    }
                }
            }
            else
            {
                // A unit direction times fSpeed, so each step covers exactly fSpeed.
                xTransform.v2Pos += fSpeed * Utility.Normalize(v2Target - xTransform.v2Pos);
            }
        }

        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            xTransform.DoPush(1);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
            if (xBaseStats != null && xBaseStats.xOwner is PlayerEntity)
            {
                PlayerEntity xPlayer = xBaseStats.xOwner as PlayerEntity;
                // A FrozenPlayer object is added only if the player's current animation is outside
                // 2600 to 2603.
                if (!Utility.IsWithinRange(xPlayer.xRenderComponent.iActiveAnimation, 2600, 2603))
                {
                    FrozenPlayer xFrozenc = (FrozenPlayer)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._FrozenPlayer, xPlayer.xTransform.v2Pos);
                    xFrozenc.SetPlayer(xPlayer);
                }

                // Applies 300 ticks of freeze and slow status. The 0.7 move speed debuff is
                // skipped for slow-immune targets, while both status effects are added regardless.
                float fDuration = 60 * 5;
                float fSlowPercent = 0.7f;
                xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Freeze_PLAYERONLY, (int)fDuration);
                xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.StatusEffect_Slow, (int)fDuration);
                if (!xBaseStats.bSlowImmunity)
                {
                    xBaseStats.AddPercentageMoveSpeedDeBuff(
                    new BaseStats.BuffFloat((int)fDuration, fSlowPercent), false);
                }
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}

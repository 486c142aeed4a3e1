/*
 * Moves a fire projectile toward a target point at a fixed speed, strikes there for a single tick,
 * and then, on the non-client side, leaves a burning gas cloud. Init reads the target and the
 * speed. On arrival, non-clients register the attack phase, hide the sprite and queue a recall,
 * while clients just destroy the instance. The next Update sees the active phase, unregisters it
 * and ends the instance, and Recall spawns the cloud.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;

namespace SoG
{
    public class _EnemySpells_SummerHydraFire : ISpellInstance
    {
        public AttackPhase xAttackPhase;
        public Vector2 v2Target;
        public float fSpeed;
        public float fBurningEffectRadius;
        public float fImpactRadius;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            v2Target = new Vector2(p_afInitFloats[0], p_afInitFloats[1]);
            fSpeed = p_afInitFloats[2];
        }

        public override void ClientUpdate()
        {
            Update();
        }

        public override void Recall()
        {
            // The cloud is left only when the first playfield pass is Summer or Undefined.
            if (RenderMaster.enPlayfieldPassOne != RenderMaster.PlayfieldRenderPass.Season_Summer &&
                RenderMaster.enPlayfieldPassOne != RenderMaster.PlayfieldRenderPass.Undefined)
                return;

            Bagmen.SeasonChangeBagman seasons = null;
            // The season bagman is looked up under key 0, and the cloud is registered with it when
            // present.
            if (Program.game.xEntityMaster.dbyxBagmen.ContainsKey(0))
            {
                seasons = Program.game.xEntityMaster.dbyxBagmen[0] as Bagmen.SeasonChangeBagman;
            }
            float fInitV = 0;
            float fVMult = 0;
            int iDur = 6000;
            // The cloud is local only, starts still (speed and multiplier 0, so the random
            // direction has no effect) and lasts 6000 ticks.
            _EnemySpells_GasCloud xCloud = (_EnemySpells_GasCloud) Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_GasCloud_Burn, xSpellOwner, xTransform.v2Pos, true, iDur);
            xCloud.DisableNetwork();
            xCloud.fVelocity = fInitV;
            xCloud.fVelocityMultiplier = fVMult;
            xCloud.iDestroyAt = iDur;
            // Burn damage is a quarter of the attack's base damage by integer division (a base of
            // 30 gives 7), applied over 120 ticks.
            xCloud.afCloudParameters = new float[] { xAttackPhase.xStats.iBaseDamage / 4 , 120};
            xCloud.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
            // Setup is called here to add the floor-fire visuals for the Burn type.
            xCloud.Setup();

            if (seasons != null)
                seasons.AddAffectedEntity(xCloud);
        }

        public override void Update()
        {
            if (bToBeDestroyed)
                return;
            if (xAttackPhase != null && xAttackPhase.bInAttackPhase)
            {
                xAttackPhase.UnregisterCurrent(); 
                xAttackPhase.bInAttackPhase = false;
                bToBeDestroyed = true;
                return;
            }
            // Arrival counts once the target is within one step. The last step is not taken, so
            // the projectile can stop up to fSpeed short of the target.
            if (Vector2.Distance(v2Target, xTransform.v2Pos) < fSpeed)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xAttackPhase.RegisterCurrent();
                    xAttackPhase.bInAttackPhase = true;
                    xRenderComponent.Unregister();
                }

                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    bToBeDestroyed = true;
                    return;
                }
                Program.game.xEntityMaster.lxToRecall.Add(this);
                return;
            }

            xTransform.v2Pos += fSpeed * Utility.Normalize(v2Target - xTransform.v2Pos);
        }

        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;

            // everything is predefined. all we gotta do is adjust slightly if our position is off.
            xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}

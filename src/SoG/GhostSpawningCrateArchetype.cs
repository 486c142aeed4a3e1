/*
 * Implements a crate that launches twilight ghost skull spells from its own position. Every
 * iSpawnGhostEvery updates, on any network role, it spawns a skull that targets a random point on
 * a row starting at v2StartPos. Each skull is set to hit players and neutrals, is owned by the
 * crate, and is registered with the twilight control. It is faded when the local player is not in
 * twilight mode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class GhostSpawningCrateArchetype : CrateArchetype
    {

        public int iSpawnGhostEvery = 30;
        public int iMaxRandomWidthInSkulls = 10;




        public int iGhostSpawnCounter;

        public Vector2 v2StartPos;

        public GhostSpawningCrateArchetype(int p_iTimesToHitBeforeDestroy)
            : base(p_iTimesToHitBeforeDestroy)
        {

        }

        public override void Update()
        { 
            base.Update();


            this.iGhostSpawnCounter++;
            // iSpawnGhostEvery must be nonzero because it is a modulo divisor. With 30, skulls
            // spawn on frames 30, 60, 90, and so on.
            if (this.iGhostSpawnCounter % this.iSpawnGhostEvery == 0)
            {

                // The x offset is Next(10) × 20, giving 0, 20, … 180 pixels right of v2StartPos at
                // the same height.
                Vector2 v2TargetPos = v2StartPos + new Vector2(CAS.RandomInLogic.Next(this.iMaxRandomWidthInSkulls) * 20, 0f);


                Vector2 v2SourcePos = this.xTransform.v2Pos;
                _EnemySpells_TwilightGhostSkull xSkull = (_EnemySpells_TwilightGhostSkull)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.TwilightGhostSkull, null, v2SourcePos, false);

                xSkull.xAttackPhasePlayer.xStats.iBaseDamage = 65;

                xSkull.xAttackPhasePlayer.xStats.fKnockBack = 20f;
                xSkull.v2FlyDir = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                xSkull.v2TargetPos = v2TargetPos;
                xSkull.v2BulletDir = new Vector2(0, 1);
                xSkull.fFlyVelocity = 4f;
                xSkull.fBulletVelocity = 1.5f;
                xSkull.iTargetArriveTime = 60;

                xSkull.xRenderComponent.fVirtualHeight = 100;
                
                xSkull.xSpellOwner = this;

                xSkull.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                xSkull.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);

                // Puts the skull's first attack collider on the Twilight layer.
                xSkull.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.CreateIntMask((int)Collider.ColliderLayers.Twilight);

                xSkull.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;


                if (!CAS.LocalPlayer.xEntity.bInTwilightMode)
                    xSkull.xRenderComponent.fAlpha = xSkull.xRenderComponent.fTwilight_TargetFadeOutAlpha;

                Program.game.xEntityMaster.xTwilightControl.AddRenderComponent(xSkull.xRenderComponent);
            }



        }


    }
}

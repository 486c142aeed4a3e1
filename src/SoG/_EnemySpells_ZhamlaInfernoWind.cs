/*
 * Moves a fire projectile in a straight line until it strikes something, then swaps it for an
 * explosion effect and lets it drift briefly before removal. State 0 is flight at 10 units per
 * update. Impact switches to state 1, which moves at a quarter of that, and restarts the counter,
 * so the object is destroyed 180 updates after launch or after impact. Clients run the same
 * Update, but only clients test the static collider there.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace SoG
{
    public class _EnemySpells_ZhamlaInfernoWind : ISpellInstance
    {
        public Vector2 v2Dir;
        public AttackPhase xAttackPhasePlayer;
        public AttackPhase xAttackPhaseStatic;
        private int iState = 0;

        private int iCounter = 0;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
        }

        public override void ClientUpdate()
        {
            this.Update();
        }

        public override void Update()
        {
            if (this.bToBeDestroyed)
                return;
            float fSpeed = 10;
            if (this.iState == 0)
            {
                this.xTransform.v2Pos += this.v2Dir * fSpeed;

                // On a client, touching anything with the static collider during flight triggers
                // Impact directly.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && Program.game._CollisionMaster_CheckForAttackCollision_SingleCollider(this.xAttackPhaseStatic.lxCurrentColliders[0]))
                    Impact();
            }

            iCounter++;
            if (this.iState == 1)
            {
                this.xTransform.v2Pos += this.v2Dir * fSpeed * 0.25f;
            }
            // This is 180 updates counted from launch or, because Impact resets the counter, from
            // impact.
            if (this.iCounter >= 3 * 60)
                this.bToBeDestroyed = true;
        }

        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;
            this.xTransform.DoPush(1.0f);
        }

        /// <summary>
        /// A hit on anything with stats only sets bDidHitMonster and the projectile keeps flying; a
        /// hit without stats during flight triggers Impact.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                this.bDidHitMonster = true;
                return;
            }
            if (this.iState == 0)
            {
                Impact();
            }
        }

        /// <summary>
        /// Reached only from state 0, because both callers check it. It stops both attack phases
        /// and the sprite, then spawns a clamped explosion animation at the current position,
        /// rotated to v2Dir minus a quarter turn, and scales out the render component.
        /// </summary>
        private void Impact()
        {
            this.iState = 1;
            this.iCounter = 0;
            this.xAttackPhasePlayer.UnregisterCurrent();
            this.xAttackPhaseStatic.UnregisterCurrent();
            this.xRenderComponent.Unregister();
            Animation xAn = new Animation(0, 0,
                CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Special/Dragon/Fire/Explode"), new Vector2(15, 30),
                    4, 7,
                        48, 58,
                        0, 0, 10,
                        Animation.LoopSettings.Clamp);
            Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xTransform.v2Pos, xAn)).xRenderComponent.fRotation = Utility.Vector2ToRadians(this.v2Dir) - (float)Math.PI / 2;

            Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(this.xRenderComponent, 8, this.xRenderComponent.fScale,
                false, 0, this));
        }

        public override void OnDestroy()
        {
            if (this.xAttackPhasePlayer != null)
                this.xAttackPhasePlayer.UnregisterCurrent();
            if (this.xAttackPhaseStatic != null)
                this.xAttackPhaseStatic.UnregisterCurrent();
            base.OnDestroy();


        }
    }

}

/*
 * Enemy ice spike with a fixed timeline counted from its delay. Init reads the delay, the origin
 * and the start height; Setup shows a timing circle and a spawn ball lobbed from the origin to the
 * spike's position. Update may follow a lock-on target for the first half of the delay. At iDelay
 * the attack is registered for 6 updates, then a sphere collider on the Players layer stands until
 * iDelay + 60, and the spell flags itself for destruction at iDelay + 220. Clients ease their
 * position toward the server position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Lidgren.Network;


namespace SoG
{
    public class _EnemySpells_WinterElderIceSpike : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer, xAttackPhaseEnvironment;

        Collider colMoveCollider;

        public Vector2 v2Position;

        public int iCounter, iDelay, iLockFor;
        public WorldActor xLockOn;

        /// <summary>
        /// The layer mask is built from the Players layer alone and is given to the collider that
        /// is created after the attack.
        /// </summary>
        public int ibitColliderLayer = Utility.CreateIntMask(new int[] { (int)Collider.ColliderLayers.Players });

        /// <summary>
        /// Must be set before Init: Setup then zeroes the alpha and creates neither effect.
        /// </summary>
        public bool bInvisible;

        public _EnemySpells_WinterElderIceSpike () : base()
        {
            DisableNetwork();
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // Float layout: [0] delay in updates, [1] and [2] origin x and y, [3] start height of
            // the lob.
            iDelay = (int)p_afInitFloats[0]; 
            Setup(new Vector2(p_afInitFloats[1],p_afInitFloats[2]), p_afInitFloats[3]);
        }

        public void Setup(Vector2 v2EffectOrigin, float fStartHeight)
        {
            if (bInvisible)
            {
                xRenderComponent.fAlpha = 0f;
                return;
            }
            // Both divisions below use iDelay, so it needs to be positive. For example, iDelay 36
            // doubles the circle's time warp to 2, and a distance of 180 gives a velocity of 5.
            SortedAnimated xTargetEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Targeting_TimingCircle_BlueBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            (xTargetEffect.xRenderComponent.AsAnimated().GetCurrentAnimation()).fInnateTimeWarp = 72f / iDelay;

            float fOriginisTargetDistance = Vector2.Distance(v2EffectOrigin,xTransform.v2Pos);
            // Distance divided by the delay is a per-update speed that covers the distance in
            // iDelay updates.
            float fVelocity = fOriginisTargetDistance/this.iDelay;

            _Effect_TargetedAnimated xSpikeGrowing = Program.game._EffectMaster_AddEffect(new _Effect_TargetedAnimated(v2EffectOrigin, xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_WinterElder_IceSpikeSpawnBall, SortedAnimated.SortedAnimatedEffects.None, fVelocity));
            xSpikeGrowing.fLobPeakHeight = 150f;
            xSpikeGrowing.fLobStartHeight = fStartHeight;
        }

        public override void ClientUpdate()
        {
            Update();
        }
        public override void Update()
        {
            // Once flagged, the spell stops advancing its timeline.
            if (bToBeDestroyed)
                return;

            iCounter++;
            // The counter is incremented first, so the first update sees 1. Tracking lasts while
            // the counter is below iDelay/2 in integer division; with iDelay 35 that is counters 1
            // to 16.
            if (xLockOn != null && iCounter < iDelay/2)
            {
                xTransform.v2Pos = xLockOn.xTransform.v2Pos;
            }

            // The attack phase is live from iDelay until it is unregistered at iDelay + 6, and the
            // render switches to animation 1.
            if (iCounter == iDelay)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    xAttackPhasePlayer.RegisterCurrent();

                xRenderComponent.SwitchAnimation(1);
            }
            if (iCounter == iDelay + 6)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    xAttackPhasePlayer.UnregisterCurrent();

                // The collider radius is 14; it is registered as static and uses the Players mask.
                colMoveCollider = new SphereCollider(14f, xTransform.v2Pos, 1000f, this);
                colMoveCollider.bIsLarge = true;
                colMoveCollider.ibitLayers = ibitColliderLayer;
                Program.game.xCollisionMaster.RegisterStaticCollider(colMoveCollider);
            }
            // The collider is removed 54 updates after it was placed, and the render switches to
            // animation 2.
            if (iCounter == iDelay + 60)
            {
                xRenderComponent.SwitchAnimation(2);

                if (colMoveCollider != null)
                    Program.game.xCollisionMaster.UnregisterStaticCollider(colMoveCollider);
            }
            if (iCounter == iDelay + 220)
            {
                bToBeDestroyed = true;
            }

            xTransform.v2ServerPos = xTransform.v2Pos;
        }

        /// <summary>
        /// Runs only on clients, and only when no smooth push is pending. Within 2.1 units (2 ×
        /// 1.05) it snaps to the server position. Under 10 it steps 2 units toward it, and
        /// otherwise it steps 2.5. For example, a gap of 7 closes by 2 per update until it falls
        /// within 2.1.
        /// </summary>
        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;

            #region Bring Pos close to ServerPos

            float fMaxMoveDistance = 2f;

            // Then bring the Vector2 to the Server Location
            if (xTransform.v2ServerPos != xTransform.v2Pos && xTransform.v2SmoothPush == Vector2.Zero)
            {
                Vector2 v2ToServerPos = Utility.Normalize(xTransform.v2ServerPos - xTransform.v2Pos);
                float fDistToServer = Vector2.Distance(xTransform.v2ServerPos, xTransform.v2Pos);
                if (fDistToServer <= fMaxMoveDistance * 1.05f)
                {
                    xTransform.v2Pos = xTransform.v2ServerPos;
                }
                else
                {
                    if (fDistToServer < 10f)
                        xTransform.v2Pos = xTransform.v2Pos + v2ToServerPos * fMaxMoveDistance;
                    else
                        xTransform.v2Pos = xTransform.v2Pos + v2ToServerPos * fMaxMoveDistance * 1.25f;
                }
            }

            xTransform.DoPush(1f);

            #endregion
        }
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }
        /// <summary>
        /// Unregistering the collider here covers destruction before iDelay + 60.
        /// </summary>
        public override void OnDestroy()
        {
            if (xAttackPhasePlayer != null)
                xAttackPhasePlayer.UnregisterCurrent();
            if (xAttackPhaseEnvironment != null)
                xAttackPhaseEnvironment.UnregisterCurrent();

            if (colMoveCollider != null)
                Program.game.xCollisionMaster.UnregisterStaticCollider(colMoveCollider);

            base.OnDestroy();
        }
    }
}

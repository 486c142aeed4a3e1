/*
 * Plays an explosion that grows linearly from the centre to fMaxRadius over iExplosionTime
 * updates, with effects appearing along its edge. The constructor creates the damaging spell on
 * every role except Client, and Update widens the spell's sphere collider to the current radius.
 * The collider and the ring of effects are both stretched by v2SquishFactor. On clients xSpell
 * stays null, so only the visuals run there.
 */
namespace Watchers
{
using Microsoft.Xna.Framework;
    using SoG;
    using System;
    using System.Linq;

    public class GrowingExplosionWatcher : Watcher
    {
        public float fMaxRadius;
        public Vector2 v2SquishFactor;
        public int iExplosionTime;
        public _EnemySpells_ArbitraryCircularExplosion xSpell;
        public SortedAnimated.SortedAnimatedEffects enExplosionEffect;

        /// <summary>
        /// Rectangle.Empty means no clipping; any other rectangle limits ring effects to points
        /// inside it.
        /// </summary>
        public Rectangle recAppearHere = Rectangle.Empty;

        /// <summary>
        /// Starts at 1 so the first radius is already non-zero: with fMaxRadius 60 and
        /// iExplosionTime 30, the spell begins at 1/30 × 60 = 2.
        /// </summary>
        public int iCounter = 1;
        /// <summary>
        /// When set, each spawned ring effect is switched to twilight-only rendering.
        /// </summary>
        public bool bOnlyTwilight;

        public GrowingExplosionWatcher(Vector2 v2Position, float fMaxRadius, Vector2 v2SquishFactor, int iExplosionTime, int iDamage, SortedAnimated.SortedAnimatedEffects enExplosionEffect, int ibitLayers = 1)
        {
            this.enExplosionEffect = enExplosionEffect;
            this.fMaxRadius = fMaxRadius;
            this.xTransform.v2Pos = v2Position;
            this.iExplosionTime = iExplosionTime;
            this.v2SquishFactor = v2SquishFactor;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                this.xSpell = Program.game._Spells_CreateArbitraryCircularExplosion(v2Position, iCounter / (float)this.iExplosionTime * this.fMaxRadius, iDamage, 30, this);

             ((SphereCollider)this.xSpell.xAttackPhasePlayer.lxCurrentColliders[0]).v2Warp = v2SquishFactor;

                // The spell lasts exactly as long as the growth, so the hitbox ends when the
                // explosion finishes.
                this.xSpell.iExistFor = this.iExplosionTime;

                // Hits from this explosion break every guard except a perfect one.
                this.xSpell.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;

                this.xSpell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = ibitLayers;
            }
        }

        public override void Update()
        {
            this.iCounter++;

            // Radius grows in a straight line; with fMaxRadius 60 and iExplosionTime 30, update 15
            // gives 15/30 × 60 = 30.
            float fCircleRadius = iCounter / (float)this.iExplosionTime * this.fMaxRadius;
            if (this.xSpell != null)
            {
                ((SphereCollider)this.xSpell.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = fCircleRadius;
            }
            // Rings spawn on even updates and always on the final one, so the full-size ring is
            // drawn even when iExplosionTime is odd.
            if (iCounter % 2 == 0 || iCounter == iExplosionTime)
            {
                // One effect per two units of radius keeps spacing roughly even: radius 30 gives
                // 15 effects, spaced 2π/15 apart.
                int iIterations = (int)(fCircleRadius / 2);
                // A random starting angle in [0, π) rotates each ring so successive rings do not
                // line up.
                float fStart = (float)(CAS.RandomInVisual.NextDouble() * Math.PI);
                for (int i = 0; i < iIterations; i++)
                {
                    float fAngle = fStart + ((2 * MathHelper.Pi) * (i / (float)iIterations));
                    // The unit direction is scaled per axis by v2SquishFactor before radius,
                    // turning the circle into an ellipse matching the warped collider.
                    Vector2 v2Adding = this.xTransform.v2Pos + Utility.RadiansToVector2(fAngle) * v2SquishFactor * fCircleRadius;
                    if (this.recAppearHere == Rectangle.Empty || this.recAppearHere.Contains(Utility.Vector2ToPoint(v2Adding)))
                    {
                        SortedAnimated f = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Adding, this.enExplosionEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        if (bOnlyTwilight)
                        {
                            f.xRenderComponent.AsAnimated().TurnToTwilightOnly();
                        }
                    }
                }
            }
            if (iCounter == iExplosionTime)
            {
                this.bToBeDestroyed = true;
            }
        }
    }
}

/*
 * Small ambient object that is knocked into the air when hit and drifts until it lands. Setup
 * turns its movement collider into a ghost on its own layer, keeps it off while grounded and
 * attaches a shadow. Update switches the collider and shadow on only while the sprite's Y offset
 * is negative, meaning airborne, and moves the object by v2MoveDirSpeed on each of those frames.
 * The knockup itself is driven by a watcher added in BounceStraightUp or OnHitByAttack.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{ 
    public class BouncyAmbientThing : DynamicEnvironment
    {
        /// <summary>
        /// Per-frame movement while airborne: unit length after a hit, zero after BounceStraightUp.
        /// </summary>
        public Vector2 v2MoveDirSpeed;
        public StaticRenderComponent rcShadow;

        public override void Setup()
        { 
            Program.game.xRenderMaster.RegisterSortedRenderComponent(this.xRenderComponent);

            //makes collider ghost and clips in the air
            Program.game.xCollisionMaster.UnregisterCollider(this.xCollisionComponent.xMovementCollider);
            this.xCollisionComponent.RegisterMovementColliders();
            this.xCollisionComponent.xMovementCollider.ibitLayers = Utility.CreateIntMask(new int[] { 30 });
            this.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            this.xCollisionComponent.lxHitboxColliders[0].ibitLayers = Utility.CreateIntMask(new int[] { 19 });

            // Starts deactivated; Update activates it only while airborne.
            this.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);

            //Generic shadow
            this.rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Statue/Jump/Shadow"), this.xTransform);
            this.rcShadow.fScale = 0.5f;
            Program.game.xRenderMaster.RegisterShadowLayer(this.rcShadow, 60);
        }

        public override void Update()
        {
            //If I get hit up into the air, activate my collider
            if (this.xRenderComponent.v2OffsetRenderPos.Y < 0)
            {
                this.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                this.xTransform.v2Pos += this.v2MoveDirSpeed;

                // Shadow strength grows with height and is capped at 0.7. A Y offset of -10 gives
                // alpha 0.5 and scale 0.15, and anything above 14 pixels gives the cap.
                float fAlpha = (-this.xRenderComponent.v2OffsetRenderPos.Y) / 20.0f;
                if (fAlpha > 0.7f)
                {
                    fAlpha = 0.7f;
                }

                if (this.rcShadow != null)
                {
                    this.rcShadow.fAlpha = fAlpha;
                    this.rcShadow.fScale = fAlpha * 0.3f;
                }
            }
            else 
            {
                this.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                if (this.rcShadow != null)
                {
                    this.rcShadow.fAlpha = 0;
                }
            }
        }

        public void BounceStraightUp()
        {
            // Does nothing while already airborne, so a second bounce cannot start mid-flight.
            if (this.xRenderComponent.v2OffsetRenderPos.Y < 0)
            {
                return;
            }
            this.v2MoveDirSpeed = Vector2.Zero;
            // The launch value is -1 minus a random fraction, so it falls between -2 and -1.
            Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryRenderComponentKnockup(this.xRenderComponent, (-1.0f - (float)CAS.RandomInVisual.NextDouble()), 0.1f, 0.0f, 0.0f, ""));

        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Unit direction from the attacker to this object, so it drifts 1 unit per airborne
            // frame away from the attacker.
            this.v2MoveDirSpeed = Utility.Normalize(this.xTransform.v2Pos - xAtPhase.xOwner.xTransform.v2Pos);
            Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryRenderComponentKnockup(this.xRenderComponent, (-1.0f - (float)CAS.RandomInVisual.NextDouble()), 0.1f, 0.0f, 0.0f, ""));
        }
    }
}

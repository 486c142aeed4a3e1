/*
 * A homing projectile that lives in twilight: while bIsActive is set it moves each frame along
 * v2Direction at fVelocity, and every tenth frame it searches a rectangle for the nearest living,
 * targetable player who is in twilight mode. Finding one switches it to the angry state, which
 * makes it faster, changes its animation, leaves ghost images and steers it toward that player.
 * Finding none returns it to the calm state, in which it bounces off level outlines in
 * OnMovementCollision. Setup supplies the search rectangle and the movement collider. On clients,
 * UpdatePosition pulls the local position toward the server position and steps faster when it
 * falls far behind.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _EnemySpells_HomingTwilightSpark : ISpellInstance
    {
        /// <summary>
        /// The attackphase that does the damage.
        /// </summary>
        public AttackPhase xAttackPhasePlayer;

        /// <summary>
        /// The WorldActor this is currently targeting.
        /// </summary>
        public WorldActor xTargetActor;

        /// <summary>
        /// General direction of spark.
        /// </summary>
        public Vector2 v2Direction = Vector2.Zero;

        public CollisionComponent xCollisionComponent;

        /// <summary>
        /// Update does nothing while this is false.
        /// </summary>
        public bool bIsActive;
        /// <summary>
        /// Counts frames of active movement and drives both the 10-frame retarget cycle and the
        /// ghost-trail spacing.
        /// </summary>
        public int iExistTimer;
        public float fCurDir;
        /// <summary>
        /// A nonzero value runs an alpha fade in Update. A positive value counts up to 10 and fades
        /// in, a negative value counts down to -10 and fades out, and the counter then returns to
        /// 0.
        /// </summary>
        private int iFadeCounter;
        /// <summary>
        /// True while chasing a player. It speeds the spark up, adds ghost images and turns off
        /// wall deflection in OnMovementCollision.
        /// </summary>
        private bool bAngry;

        /// <summary>
        /// Sometimes, the state of the server's spark might lag vastly behind, if the distance becomes larger than this,
        /// the client will speed it up in order to catch back up.
        /// </summary>
        private float fMaximumAllowedLocalDistance = 5f;

        /// <summary>
        /// The base velocity of this projectile.
        /// </summary>
        public float fBaseVelocity = 2.5f;
        /// <summary>
        /// Reads as fBaseVelocity * fVelocityMultiplier, but assigning writes only fBaseVelocity,
        /// so with a multiplier of 2, setting 2.5 reads back as 5.
        /// </summary>
        public float fVelocity
        {
            get
            {
                return this.fBaseVelocity * fVelocityMultiplier;
            }
            set
            {
                fBaseVelocity = value;
            }
        }

        /// <summary>
        /// Multiplier applied to the base velocity.
        /// </summary>
        public float fVelocityMultiplier = 1f;

        /// <summary>
        /// When angry, this is multiplied with the fVelocity.
        /// </summary>
        public float fVelocityIncreaseWhileAngry = 1.5f;

        public int iDestroyAt = 1000000;

        /// <summary>
        /// Sets fVelocity.
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="p_afInitFloats">fVelo</param>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // The first init float is the base speed, so the array must hold at least one value.
            this.fVelocity = p_afInitFloats[0];
        }

        /// <summary>
        /// Initialize the spark. Starts the collisioncomponent, adds it to the TwilightControl.
        /// </summary>
        public void Setup(Rectangle recActiveArea)
        {
            // Update only considers players standing inside this rectangle.
            recOnlySearchForPlayersHere = recActiveArea;
            Program.game.xEntityMaster.xTwilightControl.lxAffectedThings.Add(this);

            this.xCollisionComponent = new CollisionComponent();

            // A radius-6 sphere centred on the spark's own transform.
            Collider xMovementCollider = new SphereCollider(6, Vector2.Zero, this.xTransform, 0, this);
            
            // The collider is limited to receiving the static outline special layer.
            xMovementCollider.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
            xMovementCollider.bReceiveSpecialOnly = true;
            xMovementCollider.bIsFlying = true;
            xMovementCollider.bIsLarge = false;
            this.xCollisionComponent.AddMovementCollider(xMovementCollider);

            this.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(30));
            this.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.Ghost);
        }

        public override void OnTwilightShift(bool bIntoTwilight)
        {
            
        }

        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            // Deflects only while calm, and only when the summed absolute differences between the
            // direction and the collision normal reach 2. For example, moving (1,0) into a normal
            // of (-1,0) gives 2 + 0 = 2, while glancing contacts with a smaller sum leave the
            // direction unchanged.
            if (!this.bAngry && MathHelper.Distance(this.v2Direction.X, xCollisionData.v2CollisionNormal.X) + MathHelper.Distance(this.v2Direction.Y, xCollisionData.v2CollisionNormal.Y) >= 2f)
            {
                //Determine angle of deflection
                float fRadians = Utility.Vector2ToRadiansReverse(-this.v2Direction);
                float fRadians2 = Utility.Vector2ToRadiansReverse(xCollisionData.v2CollisionNormal);

                float fRadianDifference = fRadians - fRadians2;
                // The new angle mirrors the reversed travel angle about the normal's angle, giving
                // normal − (reversed − normal). When the reversed travel already matches the
                // normal, the difference is 0 and the spark leaves along the normal.
                float fRadianTarget = fRadians2 - fRadianDifference;

                this.v2Direction = Utility.RadiansToVector2(fRadianTarget);
            }
        }

        /// <summary>
        /// Increases movement speed, switches to the angry animation and leaves a ghost image.
        /// </summary>
        public void GetAngry()
        {
            // Starts from the fixed value 2.5 rather than the current base, giving 2.5 × 1.5 =
            // 3.75 before fVelocityMultiplier is applied.
            this.fVelocity = 2.5f * this.fVelocityIncreaseWhileAngry;
            bAngry = true;
            this.xRenderComponent.SwitchAnimation(1);

            Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xTransform.v2Pos, this.xRenderComponent, 0.03f, 0.7f, 0.1f));
        }

        /// <summary>
        /// Throw in the towel, decreases velocity and switches back to the calm animation.
        /// </summary>
        public void GetHappy()
        {
            // Lerp steering while chasing can leave the direction shorter than unit length, so
            // normalizing here restores the full calm speed of 2.5.
            this.v2Direction = Utility.Normalize(this.v2Direction);
            this.fVelocity = 2.5f;
            bAngry = false;
            this.xRenderComponent.SwitchAnimation(0);
        }

        public override void Update()
        {
            if (!this.bIsActive)
            {
                return;
            }

            if (this.xTargetActor != null)
            {
                // A dead target is dropped and the spark skips movement for this frame. The next
                // 10-frame search may pick a new target.
                if (this.xTargetActor.xBaseStats.iHP <= 0)
                {
                    this.xTargetActor = null;
                    return;
                }
            }

            this.xTransform.v2Pos += this.v2Direction * fVelocity;
            // Keeps v2ServerPos equal to the simulated position after every step.
            this.xTransform.v2ServerPos = this.xTransform.v2Pos;

            this.iExistTimer++;
            float fInterpolationAmount = 0.2f;

            if (this.xTargetActor != null)
            {
                Vector2 v2DirectionToTarget = Vector2.Normalize(this.xTargetActor.xTransform.v2Pos - this.xTransform.v2Pos);
                // Turns partway toward the target each frame using a blend factor of (0.6 +
                // difficulty × 0.1) × 0.2, for example 0.12 at difficulty 0 and 0.16 at difficulty
                // 2. The result is not renormalized.
                this.v2Direction = Vector2.Lerp(this.v2Direction, v2DirectionToTarget, (0.6f + CAS.DifficultySetting * 0.1f) * fInterpolationAmount);
                // Hits use the current steered heading as their attack direction.
                this.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = this.v2Direction;
            }

            if (this.iFadeCounter > 0)
            {
                this.iFadeCounter++;
                // Fade-in raises alpha by 0.07 per frame, from 0.37 at a count of 1 to 1.0 at 10.
                this.xRenderComponent.fAlpha = 0.3f + (iFadeCounter / 10f) * 0.7f;
                if (iFadeCounter >= 10)
                    iFadeCounter = 0;
            }
            else if (this.iFadeCounter < 0)
            {
                this.iFadeCounter--;
                // Fade-out mirrors the fade-in, going from 0.93 at -1 down to 0.3 at -10.
                this.xRenderComponent.fAlpha = 1f - ((-iFadeCounter) / 10f) * 0.7f;
                if (iFadeCounter <= -10)
                    iFadeCounter = 0;
            }

            // Trail spacing shrinks as the multiplier grows. A multiplier of 1 gives an image
            // every 3 frames, 1.5 every 2 frames, and 2 every frame, since (int)1.5 is 1.
            if (this.bAngry && this.iExistTimer % (int)(3f / this.fVelocityMultiplier) == 0)
            {
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xTransform.v2Pos, this.xRenderComponent, 0.03f, this.xRenderComponent.fAlpha * 0.8f, 0));
            }


            if (this.iExistTimer % 10 == 0)
            {
                // Emptying lxHitEntities at the start of each 10-frame cycle resets which entities
                // this attack has already hit.
                this.xAttackPhasePlayer.lxHitEntities.Clear();
                PlayerView xTargetPlayer = null;
                // Players 1000 or more units away are never chosen.
                float fTargetDistance = 1000f;

                //Find the closest player.
                foreach (PlayerView pv in Program.game.dixPlayers.Values)
                {
                    // Skips players who are outside the search rectangle, not in twilight mode,
                    // dead or untargetable.
                    if (!recOnlySearchForPlayersHere.Contains(Utility.Vector2ToPoint(pv.xEntity.xTransform.v2Pos)) || 
                        !pv.xEntity.bInTwilightMode ||
                        pv.xEntity.xBaseStats.iHP <= 0 ||
                        pv.xEntity.xBaseStats.bUntargetable
                        )
                    {
                        continue;
                    }

                    float fDist = Vector2.Distance(pv.xEntity.xTransform.v2Pos, this.xTransform.v2Pos);
                    if (fDist < fTargetDistance)
                    {
                        xTargetPlayer = pv;
                        fTargetDistance = fDist;
                    }
                }

                //Either get angry if a player was found...
                if (xTargetPlayer != null)
                {
                    this.xTargetActor = xTargetPlayer.xEntity;
                    // The state only switches when it actually changes, so GetAngry's ghost image
                    // and animation switch are not repeated each cycle.
                    if (!this.bAngry)
                    {
                        this.GetAngry();
                    }
                }
                else
                {
                    //...or get happy, if no player was found.
                    this.xTargetActor = null;
                    if (this.bAngry)
                    {
                        this.GetHappy();
                    }
                }
            }
        }

        public Rectangle recOnlySearchForPlayersHere = Rectangle.Empty;

        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            // On clients the heading is recomputed every call to point at the last server
            // position.
            this.v2Direction = Vector2.Normalize(this.xTransform.v2ServerPos - this.xTransform.v2Pos);
            // Corrections wait while a smooth push is pending.
            if (this.xTransform.v2ServerPos != this.xTransform.v2Pos && this.xTransform.v2SmoothPush == Vector2.Zero)
            {
                float distServerPos = Vector2.Distance(this.xTransform.v2ServerPos, this.xTransform.v2Pos);
                // If the server position is within one step plus 5%, the spark snaps to it. At 2.5
                // speed that threshold is 2.625 units.
                if (distServerPos <= this.fVelocity * 1.05f)
                {
                    this.xTransform.v2Pos = this.xTransform.v2ServerPos;
                }
                else if (distServerPos < this.fMaximumAllowedLocalDistance)
                {
                    // Between that threshold and fMaximumAllowedLocalDistance (5), the spark moves
                    // one normal step toward the server position.
                    this.xTransform.v2Pos += this.v2Direction * this.fVelocity;
                }
                else
                {
                    // Further behind than that, it steps 25% faster to catch up.
                    this.xTransform.v2Pos += this.v2Direction * this.fVelocity * 1.25f;
                }
            }
            this.xTransform.DoPush(1);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }

        public override void OnDestroy()
        {
            // Unregisters the damaging attack phase before the base cleanup runs.
            this.xAttackPhasePlayer.UnregisterCurrent();
            base.OnDestroy();
        }
    }
}

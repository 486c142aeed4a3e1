/*
 * Runs a smash ball that waits in place until Smash launches it in a straight line at fVelocity
 * per Update; it damages players and ends when its movement collider reports a collision. Setup
 * must run before Smash and before any state 1 Update, because it builds the attack phase with the
 * two hit spheres and the movement collider they use. A perfect guard reflects the ball: its
 * heading turns, its damage is quadrupled, its layers switch toward enemies and the guarding
 * entity becomes its owner, and the server sends instruction 0 so clients repeat the turn. With
 * bBurning set, each moving Update queues the ball for Recall, which lays fire patches along the
 * step just taken, and the final collision adds a box-shaped fire from v2StartPos to v2EndPos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace SoG
{
    public class _EnemySpells_DalbedexSmashBall : ISpellInstance
    {
        /// <summary>
        /// A unit heading used for movement, particles, fire spacing and the reflect; it points
        /// along +X by default.
        /// </summary>
        public Vector2 v2Direction = new Vector2( 1, 0 );
        /// <summary>
        /// Distance moved per Update in state 1; the trailing hit sphere and the second ghost image
        /// sit half of this behind the ball.
        /// </summary>
        public float fVelocity = 16f;

        public AttackPhase xAttackPhaseEnemy;

        /// <summary>
        /// Lifetime handed to every ground fire patch and to the box fire.
        /// </summary>
        public int iBurnExistTime = 200;

        /// <summary>
        /// 0 waits in place, and 1 is in flight after Smash.
        /// </summary>
        public int iState = 0;
        public int iCounter = 0;

        /// <summary>
        /// Position at the start of the current Update, which Recall uses as the start of the fire
        /// trail.
        /// </summary>
        public Vector2 v2LastFramePosition;

        /// <summary>
        /// v2StartPos is set by Smash and v2EndPos by the movement collision; together they span
        /// the box fire.
        /// </summary>
        public Vector2 v2StartPos;
        public Vector2 v2EndPos;

        /// <summary>
        /// A burning ball leaves fire and cannot be perfect-guard reflected, so a shielded hit
        /// destroys it instead.
        /// </summary>
        public bool bBurning = false;

        public override void Init( InMessage msg, params float[] p_afInitFloats ) { }

        public void Setup()
        {
            xAttackPhaseEnemy = new AttackPhase( this );
            // First hit sphere, radius 10, set 2 units up from the transform.
            SphereCollider xSphere = new SphereCollider( 10, new Vector2( 0, -2 ), xTransform, 0, this );
            xSphere.xAttackPhase = xAttackPhaseEnemy;
            xSphere.bIsLarge = false;
            xAttackPhaseEnemy.lenLayers.Add( Collider.ColliderLayers.Players );
            xAttackPhaseEnemy.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
            xAttackPhaseEnemy.lenLayers.Add( Collider.ColliderLayers.StaticEnvironment );
            xAttackPhaseEnemy.lxCurrentColliders.Add( xSphere );
            // This is the value of v2Direction at setup; a later reflect assigns a new vector to
            // v2Direction, so PerfectGuardReflect sets the override again.
            xAttackPhaseEnemy.xStats.v2AttackDirectionOverride = v2Direction;

            // The second hit sphere starts at the same offset; Update keeps it half a step behind,
            // so spheres at 0 and −8 with radius 10 reach from 18 behind to 10 ahead and cover the
            // 16-unit jump between Updates.
            xSphere = new SphereCollider( 10, new Vector2( 0, -2 ), xTransform, 0, this );
            xSphere.xAttackPhase = xAttackPhaseEnemy;
            xSphere.bIsLarge = false;
            xAttackPhaseEnemy.lxCurrentColliders.Add( xSphere );

            // The movement collider is smaller, at radius 8, and stays inactive until Smash
            // activates every group; it receives only the static outline special layer.
            xSphere = new SphereCollider( 8, new Vector2( 0, -2 ), xTransform, 0, this );
            xSphere.bCollideWithFlat = false;
            xSphere.AddSpecialLayer( Collider.SpecialLayer.StaticOutlineCollider );
            xSphere.bReceiveSpecialOnly = true;
            xSphere.bIsActive = false;
            xCollisionComponent.AddMovementCollider( xSphere );
            xCollisionComponent.RegisterMovementColliders();
            xCollisionComponent.SetPropertyInGroup( CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost );
        }

        /// <summary>
        /// Rectangle.Empty has zero size and contains no point, so the exemption in OnAttackHit
        /// applies only once a real rectangle is assigned.
        /// </summary>
        public Rectangle recDontDestroyInside = Rectangle.Empty;

        public CollisionComponent xCollisionComponent = new CollisionComponent();

        public void Smash()
        {
            // Records where the flight starts; CreateBoxFire measures the fire from here.
            v2StartPos = xTransform.v2Pos;

            iState = 1;
            iCounter = 0;
            xAttackPhaseEnemy.RegisterCurrent();
            // Activating all groups also switches on the movement collider that Setup left
            // inactive.
            xCollisionComponent.SetPropertyInGroup( CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.Active );
        }

        public override void Recall()
        {
            // Patches are spaced 14 apart along v2Direction; a 16-unit step gives one patch at 14
            // plus the one at the current position.
            float fInterval = 14f;

            // The trail assumes the ball travelled straight along v2Direction since
            // v2LastFramePosition.
            float fDistance = Vector2.Distance( v2LastFramePosition, xTransform.v2Pos );

            Vector2 v2CurrentPos = v2LastFramePosition;

            // Patches stop before the current position; the extra CreateFire covers the exact
            // end point.
            while ( fDistance > fInterval )
            {
                fDistance -= fInterval;
                v2CurrentPos += v2Direction * fInterval;
                CreateFire( v2CurrentPos );
            }

            CreateFire( xTransform.v2Pos );
        }

        public void CreateBoxFire()
        {
            // This local fVelocity shadows the field, so the cloud gets 0, not the ball's 16.
            float fVelocity = 0f;
            float fMultiplier = 0f;

            int iTime = iBurnExistTime;
            _EnemySpells_GasCloud xFirePatch = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance( SpellCodex.SpellTypes._EnemySpells_GasCloud, this, xTransform.v2Pos, false, new float[] { iTime } );
            xFirePatch.DisableNetwork();
            xFirePatch.fVelocity = fVelocity;
            xFirePatch.fVelocityMultiplier = fMultiplier;
            xFirePatch.iDestroyAt = iTime;
            // Length runs from start to end less 4, and the centre is the midpoint nudged 3 toward
            // the end; from (0,0) to (100,0) that gives a 96 by 14 box centred at (53,0).
            float maxLength = Vector2.Distance( v2StartPos, v2EndPos ) - 4;
            float maxHeight = 14;
            BoxCollider xBoxCollider = new BoxCollider( (int)maxLength, (int)maxHeight, 0, Vector2.Zero, new TransformComponent( ( v2StartPos + v2EndPos ) / 2 + Utility.Normalize( v2EndPos - v2StartPos ) * 3 ), 0f, xSpellOwner );
            // Turns the box to lie along the flight line.
            xBoxCollider.fRotation = Utility.Vector2ToRadiansReverse( Utility.Normalize( v2EndPos - v2StartPos ) );
            xBoxCollider.xAttackPhase = xFirePatch.xAttackPhasePlayer;
            // The cloud's attack is unregistered before its first collider is swapped for the box
            // and registered again afterwards, so the box is what gets registered.
            xFirePatch.xAttackPhasePlayer.UnregisterCurrent();
            xFirePatch.xAttackPhasePlayer.lxCurrentColliders[0] = xBoxCollider;
            xFirePatch.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.CreateIntMask( 1 );
            xFirePatch.xAttackPhasePlayer.RegisterCurrent();
            xFirePatch.afCloudParameters = new float[] { 50, 120 };
            xFirePatch.Setup();
        }

        public void CreateFire( Vector2 v2Pos )
        {
            // Patches use radius 8 + 5 = 13.
            float fRadius = 8;
            CreateBurningGroundEffect( v2Pos, fRadius + 5, iBurnExistTime );
        }

        public void CreateBurningGroundEffect( Vector2 v2Pos, float fRadius, int iExistTime )
        {
            // Candidates lie on a 13-unit grid over the square around v2Pos. For fRadius 13,
            // iWidth is 26, which gives 26 × 26 / 13 = 52 candidates in rows of 26 / 13 = 2, and
            // any candidate beyond the radius is dropped.
            int iSpacing = 13;
            int iWidth = (int)( fRadius * 2 );

            int iSquareDimension = iWidth * iWidth / iSpacing;
            int iSquareWidth = iWidth / iSpacing;

            Vector2 v2TopLeft = v2Pos - new Vector2( fRadius, fRadius );

            for ( int i = 0; i < iSquareDimension; i++ )
            {
                int iX = i % iSquareWidth;
                int iY = i / iSquareWidth;

                // Subtracting half a spacing and then adding 0–12 of jitter on each axis spreads
                // each candidate about ±6 around its grid point.
                Vector2 v2V2Target = v2TopLeft + new Vector2( iX, iY ) * iSpacing - new Vector2( iSpacing, iSpacing ) / 2;
                v2V2Target += new Vector2( CAS.RandomInVisual.Next( iSpacing ), CAS.RandomInVisual.Next( iSpacing ) );

                // Dropping points beyond fRadius keeps the patch circular.
                if ( Vector2.Distance( v2Pos, v2V2Target ) > fRadius )
                {
                    continue;
                }

                SortedAnimated.SortedAnimatedEffects enAnimation = SortedAnimated.SortedAnimatedEffects._EnemyEffects_GhostShip_MaskGroundBurnA;
                // Next(3) returns 0, 1 or 2: 0 keeps A, 1 gives C and 2 gives B.
                int iRandom = CAS.RandomInVisual.Next( 3 );
                if ( iRandom == 2 )
                {
                    enAnimation = SortedAnimated.SortedAnimatedEffects._EnemyEffects_GhostShip_MaskGroundBurnB;
                }
                else if ( iRandom == 1 )
                {
                    enAnimation = SortedAnimated.SortedAnimatedEffects._EnemyEffects_GhostShip_MaskGroundBurnC;
                }

                SortedAnimated xSortedAnimated = Program.game._EffectMaster_AddEffect( new SortedAnimated( v2V2Target, enAnimation ) );
                // A random start tick up to 199 keeps neighbouring patches from animating in step.
                xSortedAnimated.xRenderComponent.AsAnimated().fPassedTicks = CAS.RandomInVisual.Next( 200 );
                Program.game._EntityMaster_AddWatcher( new Watchers.ScaleOutRenderComponent( xSortedAnimated.xRenderComponent, 15, 1, false, iExistTime, xSortedAnimated ), false );

                // The fourth watcher argument grows with distance, from 0 at the centre to 14 at
                // the rim; a patch 6.5 from a 13-radius centre gets 7.
                Program.game._EntityMaster_AddWatcher( new Watchers.ScaleInRenderComponent( xSortedAnimated.xRenderComponent, 6, 0, ( int )( Vector2.Distance( v2Pos, v2V2Target ) / fRadius * 14 ), Watchers.ScaleInRenderComponent.DimensionToScale.Both, 1 ), false );
                xSortedAnimated.xRenderComponent.fTwilight_TargetFadeOutAlpha = 1;
                Program.game.xEntityMaster.xTwilightControl.AddRenderComponent( xSortedAnimated.xRenderComponent );
            }
        }

        public void PerfectGuardReflect( Vector2 v2NewDir )
        {
            // v2Direction gets a new vector, so the attack's direction override has to be set
            // again from it.
            v2Direction = v2NewDir;
            xAttackPhaseEnemy.xStats.v2AttackDirectionOverride = v2Direction;
        }

        public override void OnMovementCollision( CollisionData xCollisionData )
        {
            // Any movement collision ends the ball; v2EndPos is recorded first because
            // CreateBoxFire needs it.
            bToBeDestroyed = true;
            Program.game._EffectMaster_AddEffect( new SortedAnimated( xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionSmashBall ) );

            v2EndPos = xTransform.v2Pos;

            if ( bBurning )
            {
                CreateBoxFire();
            }
        }

        public override void OnAttackHit( AttackCollisionData xAtColData, BaseStats xBaseStats )
        {
            // Hits taken while inside recDontDestroyInside are ignored entirely.
            if ( recDontDestroyInside.Contains( Utility.Vector2ToPoint( xTransform.v2Pos ) ) )
            {
                return;
            }

            // Only hits on entities with stats can reflect or break the ball.
            if ( xBaseStats == null )
            {
                return;
            }

            // Once a player owns the ball, for instance after reflecting it, further hits neither
            // reflect nor destroy it.
            if ( xSpellOwner is PlayerEntity )
            {
                return;
            }

            // A perfect guard needs a shielded hit, a positive guard bonus and a ball that is not
            // burning.
            if ( xAtColData.bShielded && xBaseStats.iPerfectGuardBonus > 0 && !bBurning )
            {
                if ( ( xSpellOwner as WorldActor ) is WorldActor && ( xSpellOwner as WorldActor ).xBaseStats.bDisableUltimateGuardOnPerfectGuard )
                {
                    ( xSpellOwner as WorldActor ).xBaseStats.bUltimateGuard = false;
                }

                Vector2 v2NewDir;

                // The owner checked here is the ball's current owner, before the reassignment
                // below; for an enemy, the new heading runs from the ball toward that owner.
                if ( xSpellOwner.GetTrueOwner().enEntityType == IEntity.EntityType.Enemy )
                {
                    //If enemy, casts ray from enemy to the spell. Note: unlike the Player shield, this shield is not in the center of the body, and is on the oppposite side of the face of the enemy
                    v2NewDir = xSpellOwner.GetTrueOwner().xTransform.v2Pos - xTransform.v2Pos;
                }
                else
                {
                    //If player, we copy the last movement direction of the smash ball.
                    v2NewDir = v2Direction * -1;
                }

                v2NewDir = Utility.Normalize( v2NewDir );

                // Clients get the position and the new heading as four floats, which
                // InstructionsFromServer reads back in the same order.
                SendClientInstruction(0, xTransform.v2Pos.X, xTransform.v2Pos.Y, v2NewDir.X, v2NewDir.Y );
                PerfectGuardReflect( v2NewDir );

                //set layers to both players and enemies
                xAttackPhaseEnemy.lenLayers.Remove( Collider.ColliderLayers.Players );
                // Players and Neutrals are removed and Enemies added, so the reflected ball can
                // hurt enemies; DynamicEnvironment was also added in Setup.
                xAttackPhaseEnemy.lenLayers.Remove( Collider.ColliderLayers.Neutrals );
                xAttackPhaseEnemy.lenLayers.Add( Collider.ColliderLayers.Enemies );
                xAttackPhaseEnemy.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );

                // Damage is quadrupled on every reflect, e.g. 10 becomes 40.
                xAttackPhaseEnemy.xStats.iBaseDamage = xAttackPhaseEnemy.xStats.iBaseDamage * 4;

                //Newly instituted patch fix here: if caster is player and victim is player and the caster is wielding wisp shield
                //logically, wisp shield would then make the damage from this reflect damage lower, but to maintain balance we increase the damage by that factor
                //again
                if ( xBaseStats.xOwner.enEntityType == IEntity.EntityType.Player && ( xBaseStats.xOwner as PlayerEntity ).Owner.xEquipment.lenActiveEquipmentEffects.Contains( EquipmentInfo.SpecialEffect.WispShield ) )
                {
                    // When the guarding player has the Wisp Shield effect, the quadrupled damage
                    // is scaled again by that spell variable.
                    xAttackPhaseEnemy.xStats.iBaseDamage = ( int )( xAttackPhaseEnemy.xStats.iBaseDamage * SpellVariable.Get( SpellVariable.Handle.Equipment_WispShield_ProjectileReflectDamageModifier ) );
                }

                //new version: the person shielding becomes specifically the caster of this mask
                xSpellOwner = xBaseStats.xOwner;

                // Returning here keeps the reflected ball alive.
                return;
            }

            // Any other shielded hit, including a perfect guard against a burning ball, destroys
            // the ball with the explosion effect.
            if ( xAtColData.bShielded )
            {
                bToBeDestroyed = true;
                Program.game._EffectMaster_AddEffect( new SortedAnimated( xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionSmashBall ) );
            }
        }

        public override void InstructionsFromServer( byte byInstructionID, params float[] afParams )
        {
            // Instruction 0 repeats the server's reflect on clients by moving and turning the ball
            // only; layers, damage and owner are not changed here.
            if ( byInstructionID == 0 )
            {
                xTransform.v2Pos = new Vector2( afParams[0], afParams[1] );
                PerfectGuardReflect( new Vector2( afParams[2], afParams[3] ) );
            }
        }

        public override void ClientUpdate()
        {
            Update();
        }

        public override void Update()
        {
            if ( bToBeDestroyed )
            {
                return;
            }

            // Stored before any movement, so Recall traces the trail from where this Update began.
            v2LastFramePosition = xTransform.v2Pos;

            iCounter++;
            if ( iState == 0 )
            {
                // On the tenth waiting Update only, ten heart particles are spawned with
                // v2Direction scaled by 0 through 9.
                if ( iCounter == 10 )
                {
                    for ( int i = 0; i < 10; i++ )
                    {
                        _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xTransform.v2Pos + new Vector2(0, -10), SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Heart, v2Direction * i, 24, 12, 0.9f));
                        xEffect.xRenderComponent.fScale = 0.4f;
                    }
                }

                if ( bBurning && iCounter % 4 == 0 )
                {
                    // Every fourth waiting Update, a burning particle is tied to the ball's own
                    // transform at an offset from −15 to 14 on each axis, so it follows the ball.
                    Vector2 v2Position = new Vector2( CAS.RandomInVisual.Next( 30 ) - 15, CAS.RandomInVisual.Next( 30 ) - 15 );
                    SortedAnimated xSortedAnimated = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.BurningParticle));
                    xSortedAnimated.xRenderComponent.xTransform = xTransform;
                    xSortedAnimated.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight + 5;
                    xSortedAnimated.xRenderComponent.v2OffsetRenderPos = v2Position;
                }
            }
            else if ( iState == 1 )
            {
                xTransform.v2Pos += fVelocity * v2Direction;

                // Keeps the second hit sphere half a step behind, so it covers the gap back to the
                // previous position.
                xAttackPhaseEnemy.lxCurrentColliders[1].xLocalTransform.v2Pos = -v2Direction * fVelocity / 2;

                Program.game._EffectMaster_AddEffect( new VFX_GenericGhostImage( xTransform.v2Pos, xRenderComponent, 0.03f, 0.5f, 0 ) );
                Program.game._EffectMaster_AddEffect( new VFX_GenericGhostImage( xTransform.v2Pos - v2Direction * fVelocity / 2, xRenderComponent, 0.03f, 0.5f, 0 ) );

                if ( bBurning )
                {
                    // Burning balls join the recall list on every moving Update; Recall is the
                    // method here that lays fire from v2LastFramePosition.
                    Program.game.xEntityMaster.lxToRecall.Add( this );
                }
            }

            xTransform.v2ServerPos = xTransform.v2Pos;
        }

        public override void UpdatePosition()
        {
            if ( Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client )
            {
                return;
            }

            // Only clients push the transform; every other role returns first.
            xTransform.DoPush( 1 );
        }

        public override void OnDestroy()
        {
            if ( xAttackPhaseEnemy != null )
            {
                xAttackPhaseEnemy.UnregisterCurrent();
            }

            // The movement colliders registered in Setup are released along with the attack phase
            // before the base teardown.
            xCollisionComponent.UnregisterAll();

            base.OnDestroy();
        }
    }
}

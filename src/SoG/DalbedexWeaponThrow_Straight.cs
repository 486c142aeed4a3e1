/*
 * Runs an axe thrown in a straight line at v2TargetPos, which lands, waits and is later called
 * back. Update moves it fVelocity per step and shrinks it near the target. On reaching the target
 * in state 0 it lands (state 1): it tells the Dalbedex AI, shakes the camera, briefly widens its
 * hit sphere and joins the recall list, and Recall sends eight smash balls outward through the AI.
 * FlyBack (state 2) and FlyBackInDefeat (state 3, homing on the owner at doubled speed) restart
 * movement from the landing point, and arriving in either state destroys the axe. xDalbedexAI must
 * be set before landing, defeat or a spawning Recall, since each of these calls it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class DalbedexWeaponThrow_Straight : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer;
        public float fVelocity = 3f;
        public Vector2 v2Source, v2TargetPos;

        /// <summary>
        /// Only Recall draws from this, to place each smash ball's angle inside its sector.
        /// </summary>
        public Random randShockwavesRand = new Random();

        public Behaviours.DalbedexBattleAI xDalbedexAI;
        public int iCounter;
        public int iState = 0;
        public SoundSystem.CueWrapper cueSpinSound;

        public int iNumberOfShockwavesOnLand = 3; //Doesn't do anything
        public bool bSpawnSmashBallsAtEnd = true;

        public override void Init( InMessage msg, params float[] p_afInitFloats )
        {
            // An axe set up through Init starts marked for destruction, so Update does nothing for
            // it.
            bToBeDestroyed = true;
        }

        public override void Recall()
        {
            if ( bSpawnSmashBallsAtEnd )
            {
                int iInitAngles = 8;
                // The circle is split into 8 sectors of 2π/8 ≈ 0.785 rad, and each gets exactly
                // one ball at a random angle inside it; e.g. i = 3 with a random 0.5 gives 3.5 ×
                // 0.785 ≈ 2.75 rad.
                float fPeakAngles = ( float )( Math.PI * 2 / iInitAngles );
                for ( int i = 0; i < iInitAngles; i++ )
                {
                    float fFinalAngle = fPeakAngles * i + ( ( float )randShockwavesRand.NextDouble() ) * fPeakAngles;
                    Vector2 v2FinalAngle = Utility.RadiansToVector2( fFinalAngle );
                    // Each ball starts 35 units from the axe along its angle and is aimed along
                    // that same angle, away from the axe.
                    xDalbedexAI.PrimeSmashBall( xTransform.v2Pos + v2FinalAngle * 35, v2FinalAngle );
                }
            }
        }

        public override void ClientUpdate()
        {
            Update();
        }

        public void FlyBack( Vector2 v2NewTarget )
        {
            iState = 2;
            iCounter = 0;

            // v2Source is reset to where the axe lies, so the heading and the shrink near the
            // target are measured from this point.
            v2Source = xTransform.v2Pos;
            v2TargetPos = v2NewTarget;
            xRenderComponent.SwitchAnimation(0);

            //play spin movement sound effect here
            cueSpinSound = Program.game.xSoundSystem.PlayCue( "Dalbedex_ThrowAxe_InAir", xTransform.v2Pos );
        }

        public void FlyBackInDefeat()
        {
            iState = 3;
            iCounter = 0;

            v2Source = xTransform.v2Pos;
            // This is only the first target; state 3 refreshes it from the owner on every Update.
            v2TargetPos = xDalbedexAI.xOwner.xTransform.v2Pos;
            xRenderComponent.SwitchAnimation(0);

            // Doubles the current speed each call, so the default 3 becomes 6 and a second call
            // gives 12.
            fVelocity *= 2;

            //play spin movement sound effect here
            cueSpinSound = Program.game.xSoundSystem.PlayCue( "Dalbedex_ThrowAxe_InAir", xTransform.v2Pos );
        }

        public override void Update()
        {
            if ( bToBeDestroyed )
            {
                return;
            }

            iCounter++;
            if ( iCounter % 2 == 0 )
            {
                Program.game._EffectMaster_AddEffect( new VFX_GenericGhostImage( xTransform.v2Pos, xRenderComponent, 0.06f, 0.6f, 0 ) );
            }

            if ( xAttackPhasePlayer != null && !xAttackPhasePlayer.bRegistered )
            {
                xAttackPhasePlayer.RegisterCurrent();
            }

            // Direction comes from v2Source to the target; state 3 recomputes it below from the
            // current position toward the moving owner.
            Vector2 v2Direction = Utility.Normalize( v2TargetPos - v2Source );

            // A landed axe (state 1) skips movement entirely.
            if ( iState != 1 )
            {
                if ( iState == 3 )
                {
                    v2TargetPos = xDalbedexAI.xOwner.xTransform.v2Pos;
                    v2Direction = Utility.Normalize( v2TargetPos - xTransform.v2Pos );
                }

                // A step is taken only while more than one step remains, otherwise the axe snaps
                // onto the target; with fVelocity 3, a remaining 2.5 ends the flight.
                if ( Vector2.Distance( xTransform.v2Pos, v2TargetPos ) > fVelocity )
                {
                    xTransform.v2Pos += v2Direction * fVelocity;

                    float fScale = 1f;

                    float fDistanceFromSource = Vector2.Distance( xTransform.v2Pos, v2Source );
                    float fDistanceFromTarget = Vector2.Distance( xTransform.v2Pos, v2TargetPos );
                    float fRange = 30f;

                    // Scale stays 1 until the axe is at least 30 from its source and within 30 of
                    // its target, then falls linearly toward 0.5 at the target; at 15 from the
                    // target it is 1 − 0.5 × (1 − 0.5) = 0.75.
                    if ( fDistanceFromSource >= fRange && fDistanceFromTarget < fRange )
                    {
                        fScale = 1f - 0.5f * ( 1 - fDistanceFromTarget / fRange );
                    }

                    xRenderComponent.fScale = fScale;
                }
                else
                {
                    xTransform.v2Pos = v2TargetPos;
                    // Arriving on a return flight destroys the axe and returns early, which skips
                    // the state 1 check and the v2ServerPos copy for this Update.
                    if ( iState == 2 || iState == 3 )
                    {
                        bToBeDestroyed = true;
                        Program.game.xSoundSystem.PlayCue( "Dalbedex_BrandishAxe", xTransform.v2Pos );
                        return;
                    }
                    else
                    {
                        // Arrival in state 0 is the landing.
                        xDalbedexAI.AxeThrowHitGround();

                        CAS.Camera.SetShake( 40 );

                        xRenderComponent.fVirtualHeight = 0;
                        xRenderComponent.SwitchAnimation(1);
                        iState = 1;

                        // The counter restarts so the widened sphere is shrunk on the third Update
                        // after landing, by the check below.
                        iCounter = 0;

                        xRenderComponent.fScale = 1f;

                        // The first attack collider must be a SphereCollider, or the as cast
                        // yields null and setting fRadius throws.
                        if ( xAttackPhasePlayer != null )
                        {
                            ( xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider ).fRadius = 20;
                        }

                        Program.game.xSoundSystem.PlayCue( "Dalbedex_ThrowAxe_MastImpact", xTransform.v2Pos );

                        // Only the FlyBack methods assign the cue in this class, so it can be null
                        // at the first landing.
                        if ( cueSpinSound != null )
                        {
                            cueSpinSound.Stop();
                        }

                        // Joining the recall list pairs with the Recall override above, which
                        // spawns the smash ball ring when bSpawnSmashBallsAtEnd is set.
                        Program.game.xEntityMaster.lxToRecall.Add( this );

                        //create the concentric circles
                        Animation xAnim = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>( @"Sprites/Heroes/TwoHanded/Throw/Level 4/Effect" ), new Vector2( 46, 45 ), 4, 5, 93, 91, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying );
                        SortedAnimated xAnimated = SortedAnimated.CreateChameleon( xTransform.v2Pos, xAnim );

                        Program.game._EffectMaster_AddEffect( xAnimated );
                    }
                }
            }

            // Restores radius 13 and unregisters the attack three Updates after landing.
            if ( iState == 1 && iCounter == 3 && xAttackPhasePlayer != null )
            {
                ( xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider ).fRadius = 13;
                xAttackPhasePlayer.UnregisterCurrent();
            }

            this.xTransform.v2ServerPos = this.xTransform.v2Pos;
        }

        public override void UpdatePosition()
        {
            // Only clients push the transform; every other role returns first.
            if ( Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client )
            {
                return;
            }

            xTransform.DoPush( 1 );
        }

        public override void OnAttackHit( AttackCollisionData xAtColData, BaseStats xBaseStats )
        {
            if ( xBaseStats != null )
            {
                bDidHitMonster = true;
            }
        }

        public override void OnDestroy()
        {
            if ( cueSpinSound != null )
            {
                // A return flight destroyed before arrival still has its cue playing.
                cueSpinSound.Stop();
            }

            base.OnDestroy();

            if ( xAttackPhasePlayer != null )
            {
                xAttackPhasePlayer.UnregisterCurrent();
            }
        }
    }
}

/*
 * Runs a thrown weapon that stays in flight until a timer runs out, then lands at v2EndPos or is
 * removed there. Update holds two states. In state 0 it starts a spin cue once, leaves a ghost
 * trail and counts flight time. On arrival it snaps to v2EndPos and then either destroys itself
 * (bCatchAtEnd) or lands, briefly enlarging its hit sphere and joining the recall list. In state
 * 1, three Updates after landing, the sphere shrinks back and the attack is unregistered. Update
 * only moves the weapon by that snap; clients push the transform in UpdatePosition.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class DalbedexWeaponThrow_Path : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer;
        public float fVelocity = 3f;
        public int iCounter;
        public int iState = 0;
        public SoundSystem.CueWrapper cueSpinSound;

        public int iPattern;
        public bool bCatchAtEnd;

        public int iFlightTime;
        public Vector2 v2EndPos;

        public override void Init( InMessage msg, params float[] p_afInitFloats )
        {
            // An instance set up through Init starts marked for destruction, so Update returns at
            // once for it; the flight runs only while bToBeDestroyed is false.
            bToBeDestroyed = true;
        }

        public override void ClientUpdate()
        {
            Update();
        }

        public void SetPattern( int iPattern )
        {
            this.iPattern = iPattern;

            // Only pattern 0 turns catching on; any other pattern leaves bCatchAtEnd as it was
            // instead of clearing it.
            if ( iPattern == 0 )
            {
                bCatchAtEnd = true;
            }
        }

        public override void Update()
        {
            if ( bToBeDestroyed )
            {
                return;
            }

            // The cue starts on the first live Update and is stopped either on arrival or in
            // OnDestroy.
            if ( cueSpinSound == null )
            {
                //play spin movement sound effect here
                cueSpinSound = Program.game.xSoundSystem.PlayCue( "SwordInAir", xTransform );
            }

            // In state 0 the counter is bumped again below, so it rises by two per Update during
            // flight; an iFlightTime of 120 is reached after 60 Updates.
            iCounter++;
            if ( iCounter % 2 == 0 )
            {
                Program.game._EffectMaster_AddEffect( new VFX_GenericGhostImage( xTransform.v2Pos, xRenderComponent, 0.06f, 0.6f, 0 ) );
            }

            // Checked every Update, so an unregistered attack phase is registered again on the
            // next Update in any state.
            if ( xAttackPhasePlayer != null && !xAttackPhasePlayer.bRegistered )
            {
                xAttackPhasePlayer.RegisterCurrent();
            }

            if ( iState == 0 )
            {
                iCounter++;

                // The flight branch runs only if iFlightTime is already above the counter, and
                // pattern 0 then pins it at 120; while iFlightTime is still 0, the first Update
                // goes straight to arrival.
                if ( iCounter < iFlightTime )
                {
                    if ( iPattern == 0 )
                    {
                        iFlightTime = 120;
                    }
                }
                else
                {
                    // The weapon is placed exactly on v2EndPos, whatever pushes moved it during
                    // flight.
                    xTransform.v2Pos = v2EndPos;

                    if ( !bCatchAtEnd )
                    {
                        xRenderComponent.fVirtualHeight = 0;
                        xRenderComponent.SwitchAnimation(1);
                        iState = 1;

                        iCounter = 0;

                        xRenderComponent.fScale = 1f;

                        // The first attack collider must be a SphereCollider, or the as cast
                        // yields null and setting fRadius throws; radius 20 widens the landing hit
                        // until state 1 sets it to 13.
                        if ( xAttackPhasePlayer != null )
                        {
                            ( xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider ).fRadius = 20;
                        }
                        Program.game.xEntityMaster.lxToRecall.Add( this );

                        //create the concentric circles
                        Animation xAnim = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>( @"Sprites/Heroes/TwoHanded/Throw/Level 4/Effect" ), new Vector2( 46, 45 ), 4, 5, 93, 91, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying );
                        SortedAnimated xAnimated = SortedAnimated.CreateChameleon( xTransform.v2Pos, xAnim );

                        Program.game._EffectMaster_AddEffect( xAnimated );
                    }
                    else
                    {
                        bToBeDestroyed = true;
                    }

                    //stop rotation sound effect here
                    cueSpinSound.Stop();
                }
            }

            // Landing resets iCounter to 0 and state 1 adds one per Update, so this runs on the
            // third Update after landing.
            if ( iState == 1 && iCounter == 3 && xAttackPhasePlayer != null )
            {
                ( xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider ).fRadius = 13;
                xAttackPhasePlayer.UnregisterCurrent();
            }

            this.xTransform.v2ServerPos = this.xTransform.v2Pos;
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

        public override void OnAttackHit( AttackCollisionData xAtColData, BaseStats xBaseStats )
        {
            // Only hits on something with stats set the flag.
            if ( xBaseStats != null )
            {
                bDidHitMonster = true;
            }
        }

        public override void OnDestroy()
        {
            //stop rotation sound effect here
            if ( cueSpinSound != null )
            {
                // The cue is still playing if the flight never reached its end.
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

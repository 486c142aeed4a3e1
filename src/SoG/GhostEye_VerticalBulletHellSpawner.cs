/*
 * Spawns waves of enemy bullets from a stationary ghost-ship eye. The host counts frames in
 * Update, and every iFireDelay frames it switches to the firing animation and calls SendFireStart.
 * That call reserves a run of spell IDs from ISpellInstance.iIDPool and sends the first ID to
 * clients. The firing animation's callback with value 0 then creates the bullets, each taking the
 * next ID from iSpellIDStart. Setup_Halfoom (type 0) and Setup_ShotShootingShots (type 1) pack
 * their arguments into afParams, and SendFireStart and OnAnimationCallback read that array by
 * index. Close, or network instruction 1 on clients, switches to animation 3, which halts Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SoG
{
    public class GhostEye_VerticalBulletHellSpawner : DynamicEnvironment
    {
        /*
         * 0) Shooting from the centre outwards
         * Particular: x bullets spread over an arc
         * 
         * 
         * 1) A shot that fires extra shots as it travels
         * Particular: extra bullets are fired in the given directions
         * 
         */
        public int iType = 0;
        public int iState;
        /// <summary>
        /// Frames counted by the host once the first extra delay has run out; Update uses it to
        /// time each volley.
        /// </summary>
        public int iCounter;

        /// <summary>
        /// iFireDelay is the gap in frames between volleys, while iFirstExtraDelay is spent once
        /// before counting starts. For example, with iFirstExtraDelay 3 the first volley comes on
        /// the fourth host frame.
        /// </summary>
        public int iFireDelay, iFirstExtraDelay; // extra delay for first "round"
        /// <summary>
        /// Holds the volley parameters as floats, so counts stored here are truncated back to int
        /// when read.
        /// </summary>
        public float[] afParams;
        /// <summary>
        /// First spell ID of the current volley; each bullet created takes it and then increments
        /// it.
        /// </summary>
        public ushort iSpellIDStart;

        /// <summary>
        /// Frames left in which the render component is advanced a second time per Update; clients
        /// set it when a volley starts.
        /// </summary>
        public int iClientDelayLol;

        // Half-Oom: Go oom oom oom oom oom oom oom
        public void Setup_Halfoom( int iFireDelay, int iFirstExtraDelay, int iAmount, float fSpeed, float fAngleMid, float fFullAngle = 2.5132742f )
        {
            iType = 0;
            this.iFirstExtraDelay = iFirstExtraDelay;
            this.iFireDelay = iFireDelay;
            afParams = new float[] { iAmount, fSpeed, fAngleMid, fFullAngle };
        }

        public void Setup_ShotShootingShots( int iFireDelay, int iFirstExtraDelay, float fDirection, float fSpeed, float fSubShotSpeed, float fSubShotFiringDelay, float fSubShotInitialDelay, params float[] afSubShotDirections )
        {
            iType = 1;
            this.iFirstExtraDelay = iFirstExtraDelay;
            this.iFireDelay = iFireDelay;
            List<float> lfParams = new List<float>() { fDirection, fSpeed, fSubShotSpeed, fSubShotFiringDelay, fSubShotInitialDelay };
            lfParams.Add( afSubShotDirections.Length );
            int i;
            for( i = 0; i < afSubShotDirections.Length; i++ )
            {
                lfParams.Add( afSubShotDirections[i] );
            }
            afParams = lfParams.ToArray();
        }

        public void Close()
        {
            // Switching to animation 3 stops Update at once, and instruction 1 makes clients do
            // the same; the entity is only flagged for destruction when a callback carries value
            // 1.
            xRenderComponent.SwitchAnimation(3);
            SendNetworkInstruction( 1f );
        }

        public override void Update()
        {
            if( xRenderComponent.iActiveAnimation == 3 )
                return;

            // Placed before the client return so that clients, which are the ones that set this
            // counter, still get the catch-up steps.
            if( iClientDelayLol > 0 )
            {
                --iClientDelayLol;
                // Advances the animation one extra step per frame while a client-side delay is pending.
                xRenderComponent.Update();
            }

            // Only roles other than client time volleys; clients wait for instruction 0.
            if( CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client )
                return;
            if( iFirstExtraDelay > 0 )
            {
                --iFirstExtraDelay;
                return;
            }

            ++iCounter;
            // Fires on counts 1, 1 + iFireDelay, 1 + 2 × iFireDelay and so on, e.g. counts 1, 61
            // and 121 for a delay of 60. iFireDelay must be at least 2: with 1 the remainder is
            // always 0 and nothing fires, and with 0 the modulo throws DivideByZeroException.
            if( iCounter % iFireDelay == 1)
            {
                xRenderComponent.SwitchAnimation( 2 );
                SendFireStart();
            }
        }

        public void SendFireStart()
        {
            // Records the pool value as this volley's first ID, then moves the pool past every ID
            // the volley will use.
            iSpellIDStart = ISpellInstance.iIDPool;
            SendNetworkInstruction( 0f, iSpellIDStart );

            if( iType == 0 )
            {
                int iNumber = (int)afParams[0]; // number of bullets
                // Type 0 uses one ID per bullet, e.g. 5 bullets starting at ID 300 take 300 to 304
                // and leave the pool at 305.
                ISpellInstance.iIDPool += (ushort)( iNumber ); // aslong as the number is not modified 
            }
            else if( iType == 1 )
            {
                float fSpeed = afParams[1];
                int fInitDelay = (int)afParams[3],
                    iNumberSubBullets = (int)afParams[5];
                // Same sub-shot count as FireCardinalExtraShotBullet, with afParams[3] as the
                // firing interval and the float result truncated. E.g. speed 2, interval 10 and 4
                // directions give 160 / 2 / 10 = 8, times 4 = 32. afParams[3] must not be 0.
                int iMain = (int)( (160 / fSpeed / fInitDelay) ) * iNumberSubBullets;


                // Adds two IDs per direction, e.g. 32 + 4 × 2 = 40, which covers the main bullet's
                // ID, the ID handed to SetInfo and the 32 sub-shots.
                ISpellInstance.iIDPool += (ushort)( iMain + iNumberSubBullets * 2 );
            }
        }

        public override void OnAnimationCallback( AnimationInstruction xIns )
        {
            if( xIns.xEvent.afAlterableValues[0] == 0f )
            {
                // barf  oom
                if( iType == 0 )
                {
                    int iNumber = (int)afParams[0]; // number of bullets
                    float fSpeed = afParams[1],
                          fAngleMid = afParams[2],
                          fFullAngle = afParams[3];

                    float fAngleStart = ( fAngleMid - fFullAngle / 2f );
                    // The arc is split into iNumber + 1 gaps and only the inner points are used,
                    // so no bullet lies on either edge. E.g. 3 bullets, mid 0 and full angle 2
                    // give start -1, step 0.5 and directions -0.5, 0 and 0.5.
                    float iRowIncrement = fFullAngle / (iNumber + 1);

                    for( int i = 0; i < iNumber; ++i )
                    {
                        float fDirection = (i + 1) * iRowIncrement + fAngleStart;
                        FireGenericBullet( Utility.RadiansToVector2( fDirection ), fSpeed, 1f );
                    }
                }
                else if( iType == 1 )
                {
                    float fDirection = afParams[0],
                          fSpeed = afParams[1],
                          fSecondarySpeed = afParams[2];
                    // afParams[3] goes to FireCardinalExtraShotBullet as iShootExtraBulletsEvery
                    // and afParams[4] as iStartDelay.
                    int fInitDelay = (int)afParams[3],
                        fDelay = (int)afParams[4],
                        iNumberSubBullets = (int)afParams[5];
                    List<float> names = new List<float>();
                    for( int i = 0; i < iNumberSubBullets; ++i )
                    {
                        names.Add( afParams[6+i] );
                    }
                    FireCardinalExtraShotBullet( Utility.RadiansToVector2( fDirection ), fSpeed, fInitDelay, fDelay, fSecondarySpeed, names );
                }
                
            }
            else if( xIns.xEvent.afAlterableValues[0] == 1f ) // destroy self
            {
                bToBeDestroyed = true;
            }
        }

        public void FireGenericBullet( Vector2 v2Direction, float fVelocity, float fAcceleration )
        {
            Game1 g = Program.GetTheGame();

            // The post-increment gives successive calls in one volley consecutive IDs.
            _EnemySpells_GenericStraightBullet xBullet = (_EnemySpells_GenericStraightBullet)g._EntityMaster_AddSpellInstance( iSpellIDStart++, SpellCodex.SpellTypes._GhostShipEye_BlueShotA, this, xTransform.v2Pos, false,
                fVelocity, fAcceleration, v2Direction.X, v2Direction.Y );

            xBullet.bSendNetworkUpdates = false;
            xBullet.bSendNetworkUpdates = false;
            xBullet.bHomeInOnReflect = true;

            xBullet.xSpellOwner = this;
            xBullet.fVelocity = fVelocity;
            xBullet.v2Direction = v2Direction;
            ( (SphereCollider)xBullet.xAttackPhasePlayer.lxCurrentColliders[0] ).fRadius = 3f;

            // The bullet copies the spawner's collision layers and targets Players and Neutrals.
            xBullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xCollisionComponent.xMovementCollider.ibitLayers;
            xBullet.xAttackPhasePlayer.lenLayers.Add( Collider.ColliderLayers.Players );
            xBullet.xAttackPhasePlayer.lenLayers.Add( Collider.ColliderLayers.Neutrals );

            xBullet.xAttackPhasePlayer.xStats.fKnockBack = 20f;
            // Damage grows by 2 per difficulty step, e.g. modifier 3 gives 46.
            xBullet.xAttackPhasePlayer.xStats.iBaseDamage = 40 + g._Enemy_GetDifficultyModifier() * 2;
            xBullet.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xBullet.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;

            xBullet.iDestroyAt = 600;
            xBullet.iRegisterAgainstStaticAt = 600;

            xBullet.fAcceleration = fAcceleration;

            xBullet.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying );
        }

        public void FireCardinalExtraShotBullet( Vector2 v2Direction, float fVelocity,
            int iShootExtraBulletsEvery, int iStartDelay, float fNewShotVelocity, List<float> lfDirections )
        {
            Game1 g = Program.GetTheGame();

            _EnemySpells_StraightBulletWithCardinalDirectionShots xBullet = (_EnemySpells_StraightBulletWithCardinalDirectionShots)g._EntityMaster_AddSpellInstance( iSpellIDStart++, SpellCodex.SpellTypes._GhostShipEye_BlueShotB, this, xTransform.v2Pos, false,
                fVelocity, 1f, v2Direction.X, v2Direction.Y );

            xBullet.bSendNetworkUpdates = false;
            xBullet.bSendNetworkUpdates = false;
            xBullet.bHomeInOnReflect = true;

            xBullet.xSpellOwner = this;
            xBullet.fVelocity = fVelocity;
            xBullet.v2Direction = v2Direction;
            ( (SphereCollider)xBullet.xAttackPhasePlayer.lxCurrentColliders[0] ).fRadius = 3f;

            xBullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xCollisionComponent.xMovementCollider.ibitLayers;
            xBullet.xAttackPhasePlayer.lenLayers.Add( Collider.ColliderLayers.Players );
            xBullet.xAttackPhasePlayer.lenLayers.Add( Collider.ColliderLayers.Neutrals );

            xBullet.xAttackPhasePlayer.xStats.fKnockBack = 20f;
            xBullet.xAttackPhasePlayer.xStats.iBaseDamage = 40 + g._Enemy_GetDifficultyModifier() * 2;
            xBullet.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xBullet.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;

            xBullet.iDestroyAt = 600;
            xBullet.iRegisterAgainstStaticAt = 600;

            // Same formula as SendFireStart, e.g. velocity 2, every 10 frames and 4 directions
            // give 32.
            int iNum = (int)( (160 / fVelocity / iShootExtraBulletsEvery) ) * lfDirections.Count;

            xBullet.SetInfo( iSpellIDStart++, iNum, iShootExtraBulletsEvery, iStartDelay, fNewShotVelocity, lfDirections );
            // SetInfo receives the ID after the main bullet's together with iNum, and
            // iSpellIDStart then skips iNum more IDs so that the range is not handed out again.
            iSpellIDStart += (ushort)iNum;

            xBullet.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying );
        }

        public override void OnNetworkInstruction( params float[] p_af )
        {
            if( p_af[0] == 0f ) // start
            {
                iSpellIDStart = (ushort)p_af[1];
                xRenderComponent.SwitchAnimation(1);
                // Clients adopt the host's first ID, play animation 1 and catch up for at least 8
                // frames, or for CAS.ClientDelayInFrames frames if that is larger.
                iClientDelayLol = Math.Max( CAS.ClientDelayInFrames, 8 );

                return;
            }
            if( p_af[0] == 1f ) // close
            {
                xRenderComponent.SwitchAnimation(3);
                return;
            }
        }
    }
}

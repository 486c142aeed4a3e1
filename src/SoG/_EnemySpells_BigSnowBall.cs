/*
 * Moves an enemy snowball in a straight ground line while its drawn height follows a thrown arc,
 * with a shadow on the shadow layer. Init reads the motion parameters, and the first Update builds
 * the arc. While the ball is within 4 px of the ground, both attack phases are unregistered. On
 * landing, the player phase is registered unless this is a client, and the ball is destroyed and a
 * shatter effect spawned. OnDestroy releases the shadow and both phases.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_BigSnowBall : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer;
        public AttackPhase xAttackPhaseEnvironment;

        public Vector2 v2Direction = Vector2.Zero;
        float fMaximumAllowedLocalDistance = 5;
        public float fVelocity = 3;
        int iGoDownAfter = 40;

        float fUpWardsMomentum = 0.5f;
        float fGravity = 0.05f;

        public StaticRenderComponent rcShadow;

        public int iExistTimer;

        /// <summary>
        /// The floats are read as velocity, direction X, direction Y and travel time in frames, so
        /// at least four are required.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            fVelocity = p_afInitFloats[0];
            v2Direction = new Vector2(p_afInitFloats[1], p_afInitFloats[2]);
            SetTravelTime((int)p_afInitFloats[3]);

            DisableNetwork();
        }
        public void SetTravelTime(int iTime)
        {
            // The arc's apex is placed at half the travel time; a time of 80 gives 40.
            iGoDownAfter = iTime / 2;
        }
        public override void ClientUpdate()
        {
            Update();
        }
        int iCounter;
        public override void Update()
        {
            if (bToBeDestroyed)
                return;

            // Setup runs only on the first update because iCounter starts at zero.
            if (iCounter == 0)
            {
                rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Winterland/Frostling Scoundrel/ShadowBig"), xTransform);
                Program.game.xRenderMaster.RegisterShadowLayer(rcShadow, 60);

                xRenderComponent.v2OffsetRenderPos.Y = -7;

                fUpWardsMomentum = 1.5f;
                // With iGoDownAfter 40, gravity is 0.039 and momentum is 1.461, which reaches the
                // apex after about 37 frames. The random factor of 1.5 to 2.5 scales both values
                // equally, so the apex frame stays the same while the peak height varies.
                fGravity = 0.039f*(40.0f / iGoDownAfter);
                fUpWardsMomentum -= fGravity;

                float fFac = 1.5f + (float)CAS.RandomInVisual.NextDouble();

                fUpWardsMomentum *= fFac;
                fGravity *= fFac;
            }

            iCounter++;

            xTransform.v2Pos += v2Direction * fVelocity;
            // A negative offset lifts the sprite, so subtracting the momentum raises the ball
            // until the momentum turns negative.
            xRenderComponent.v2OffsetRenderPos.Y -= fUpWardsMomentum;
            fUpWardsMomentum -= fGravity;

            // The ball starts at -7, so this applies only on the way down, every frame from -4
            // onward.
            if (xRenderComponent.v2OffsetRenderPos.Y >= -4)
            {
                if (xAttackPhaseEnvironment != null)
                {
                    xAttackPhaseEnvironment.UnregisterCurrent();
                }
                if (xAttackPhasePlayer != null)
                {
                    xAttackPhasePlayer.UnregisterCurrent();
                }
                
            }

            // Landing is detected once the offset passes 0.
            if (xRenderComponent.v2OffsetRenderPos.Y > 0)
            {
                if(CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    xAttackPhasePlayer.RegisterCurrent();
                bToBeDestroyed = true;
                Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.FrostlingScoundrelSnowballBigDestroy));
            }
        }
        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                xTransform.DoPush(1.0f);
            }
        }
        /// <summary>
        /// Any hit destroys the ball, but only a hit that carries stats sets bDidHitMonster.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
                bDidHitMonster = true;
            bToBeDestroyed = true;
        }
        public override void OnDestroy()
        {
            if (rcShadow != null)
            {
                rcShadow.Unregister();
            }
            xAttackPhasePlayer.UnregisterCurrent();
            xAttackPhaseEnvironment.UnregisterCurrent();
            
            base.OnDestroy();
        }
    }
}

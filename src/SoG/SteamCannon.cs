/*
 * A timed vent that alternates between idle and firing phases, driven by a per-update counter and
 * a two-value state. After iFireInterval idle updates, GoFire switches to the firing animation.
 * While firing it spews smoke puffs and, off clients, damaging shots, until iFireLength updates
 * pass and NoFire returns it to idle. The server broadcasts each switch as 0 or 1, and clients
 * apply it through OnNetworkInstruction, which calls the same two methods.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class SteamCannon : DynamicEnvironment
    {
        /// <summary>
        /// Updates since the last state change; GoFire and NoFire both reset it.
        /// </summary>
        public int iCounter;

        /// <summary>
        /// Idle updates before firing. It is compared by equality, so a value below 1 is never
        /// reached.
        /// </summary>
        public int iFireInterval;
        /// <summary>
        /// Length of the firing phase, counted from GoFire's reset.
        /// </summary>
        public int iFireLength;

        /// <summary>
        /// 0 means idle, 1 means firing.
        /// </summary>
        int iState;
        public override void Update()
        {
            iCounter++;

            if (iState == 0)
            {
                if (iCounter == iFireInterval)
                {
                    GoFire();
                }
            }
            else if (iState == 1)
            {
                // Spew out particles
                if (xRenderComponent.GetCurrentAnimation().bAtEnd)
                {
                    float fSpeedBase = 4.5f;
                    float fAccelBase = 0.975f;
                    Vector2 v2Choice = new Vector2(0, 1);
                    // Aim is (0,1) turned by a random amount in [-0.1, 0.1).
                    v2Choice = Utility.RotateDirectionVector(v2Choice, -0.1f + (float)CAS.RandomInLogic.NextDouble() * 0.2f);
                    // Every network role spawns the puff, 23 below the cannon's position.
                    _Effect_MovingAnimated particle = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xTransform.v2Pos + new Vector2(1, 23),
                        SortedAnimated.SortedAnimatedEffects.Particle_SmokeBig01, 
                        v2Choice * fSpeedBase, 
                        60,
                        20, 
                        fAccelBase, 
                        RenderMaster.SubRenderLayer.Unregistered));
                    particle.xRenderComponent.fAlpha = 0.8f;

                    // Only non-clients spawn the damaging shot, from an offset of 5 below the
                    // position.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        fSpeedBase = 4.5f;
                        fAccelBase = 0.98f;
                        v2Choice = new Vector2(0, 1);
                        v2Choice = Utility.RotateDirectionVector(v2Choice, -0.1f + (float)CAS.RandomInLogic.NextDouble() * 0.2f);
                        _EnemySpells_GenericStraightBullet damageShot = (_EnemySpells_GenericStraightBullet)(Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.CannonShotNeutral, this,
                            xTransform.v2Pos + new Vector2(1, 5),
                            false,
                            new float[] { fSpeedBase, fAccelBase, v2Choice.X, v2Choice.Y }));
                        damageShot.DisableNetwork();
                        damageShot.fVelocity = fSpeedBase;
                        damageShot.fAcceleration = fAccelBase;
                        damageShot.v2Direction = v2Choice;
                        damageShot.iDestroyAt = 60;
                        // Hits players and neutrals, and the knockback always pushes along (1,0)
                        // whatever the shot's own direction.
                        damageShot.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
                        damageShot.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                        damageShot.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                        damageShot.xAttackPhasePlayer.xStats.iBreakingPower = 10;
                        damageShot.xAttackPhasePlayer.xStats.iBaseDamage = 10;
                        damageShot.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = new Vector2(1, 0);
                        damageShot.xAttackPhasePlayer.xStats.fKnockBack = 60f;
                    }
                }

                if (iCounter == iFireLength)
                {
                    NoFire();
                }
            }
        }

        private void GoFire()
        {
            // The reset makes iFireLength count from this moment. Only the server broadcasts, and
            // 0 means fire.
            iCounter = 0;
            iState = 1;
            xRenderComponent.SwitchAnimation(1);

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                float[] arg = new float[1];
                SendNetworkInstruction(arg);
            }
        }

        private void NoFire()
        {
            iCounter = 0;
            iState = 0;
            xRenderComponent.SwitchAnimation(2);

            // 1 tells clients to stop. Clients reach this method through OnNetworkInstruction but
            // don't resend, because sending is limited to the server.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                float[] arg = new float[1];
                arg[0] = 1;
                SendNetworkInstruction(arg);
            }
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
            // Any value other than 0 or 1 is ignored.
            if (p_af[0] == 0)
            {
                GoFire();
            }
            else if (p_af[0] == 1)
            {
                NoFire();
            }
        }
    }
}

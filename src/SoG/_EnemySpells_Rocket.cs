/*
 * Flies a rocket in two phases. First it travels along v2Direction, trailing dust, until it is 100
 * units above the camera's view. Then it is moved 500 units back from v2EndTarget along
 * v2FireDirection, reversed, sped up threefold and flipped to come down on the target. When it
 * reaches the target's Y it snaps there, registers the player attack outside the client role,
 * spawns an explosion and a ring of 16 dust particles, and is destroyed. The target marker made on
 * the first Update is removed at impact and in OnDestroy. Clients run the same Update with
 * catch-up frames, and hits are ignored.
 */
using System;
using Microsoft.Xna.Framework;
using Lidgren.Network;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_Rocket : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer;
        public AttackPhase xAttackPhaseEnvironment;
        float fMaximumAllowedLocalDistance = 5f;
        /// <summary>
        /// Impact point, also where the target marker is drawn.
        /// </summary>
        public Vector2 v2EndTarget;
        /// <summary>
        /// Phase 1 travels along the negative of this.
        /// </summary>
        public Vector2 v2FireDirection;
        public int iPhase = 0;
        public int iDelayToCover = 0;
        bool bInDelayUpdate = false;
        public float fVelocity = 3f;

        /// <summary>
        /// Created lazily on the first Update; destroyed at impact or in OnDestroy, whichever
        /// happens.
        /// </summary>
        SortedAnimated xTargetMos = null;

        public Vector2 v2Direction = Vector2.Zero;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            this.bSendNetworkUpdates = false;
            this.bToBeDestroyed = true;
        }

        public override void ClientUpdate()
        {
            if (iDelayToCover > 0 && !bInDelayUpdate)
            {
                bInDelayUpdate = true;
                iDelayToCover--;
                this.ClientUpdate();
                bInDelayUpdate = false;
            }
            Update();
        }

        public override void Update()
        {
            if (xTargetMos == null)
            {
                xTargetMos = Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(v2EndTarget, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamRocketTarget,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            }
            this.xTransform.v2Pos += this.v2Direction * this.fVelocity;

            // The trail puff sits 23 units behind the rocket along its direction with 2 units of
            // random jitter, and gets virtual height 500.
            _Effect_MovingAnimated mosTrail = Program.game._EffectMaster_AddEffect(
                new _Effect_MovingAnimated(this.xTransform.v2Pos
                + -this.v2Direction * 23 + Utility.RandomizeVector2Direction(Program.game.randomInVisual) * 2f, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall01, Vector2.Zero, 20, 20, 0f, RenderMaster.SubRenderLayer.Unregistered));
            mosTrail.xRenderComponent.fVirtualHeight = 500f;

            // Switches to phase 1 once, when the rocket passes 100 units above the top of the
            // camera view.
            if (iPhase == 0 && xTransform.v2Pos.Y < Program.game.xCamera.recViewRec.Top - 100)
            {
                iPhase = 1;
                v2Direction = -v2FireDirection;
                
                fVelocity *= 3f;
                // With v2Direction now reversed, this places the rocket 500 units along
                // v2FireDirection from the target. E.g. fire direction (0,-1) and target (200,300)
                // give a start of (200,-200), moving down.
                xTransform.v2Pos = v2EndTarget - v2Direction * 500;

                xRenderComponent.fRotation += (float)Math.PI;
            }

            // Impact is detected by Y alone, which relies on phase 1 descending toward the target.
            if (iPhase == 1 && xTransform.v2Pos.Y >= v2EndTarget.Y)
            {
                Random random = Program.game.randomInVisual;
                xTransform.v2Pos = this.v2EndTarget;
                bToBeDestroyed = true;

                Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionOrange, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xAttackPhasePlayer.RegisterCurrent();
                }

                // 16 puffs at 22.5 degree steps with speed 1.6 times fDistModifier. The modifier
                // falls from 1 to 0.8 over i 0..4, rises back toward 1 over 4..7, and repeats.
                // E.g. i=2 and i=6 both give 0.9, flattening the ring at 90 and 270 degrees.
                for (int i = 0; i < 16; ++i)
                {
                    float fRad = MathHelper.TwoPi * (i / 16f);
                    Vector2 v2Dir = Utility.RadiansToVector2(fRad);
                    float fDistModifier = 1f;

                    float fMaxMod = 0.2f;
                    float fMinMod = 1f - fMaxMod;

                    if (i < 4)
                    {
                        fDistModifier = 1f - fMaxMod * ((float)i / 4);
                    }
                    else if (i < 8)
                    {
                        fDistModifier = fMinMod + fMaxMod * ((float)(i - 4) / 4);
                    }
                    else if (i < 12)
                    {
                        fDistModifier = 1f - fMaxMod * ((float)(i - 8) / 4);
                    }
                    else if (i < 16)
                    {
                        fDistModifier = fMinMod + fMaxMod * ((float)(i - 12) / 4);
                    }
                    random.NextDouble();
                    _Effect_MovingAnimated mos = Program.GetTheGame()._EffectMaster_AddEffect(
                        new _Effect_MovingAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall01,
                            v2Dir * 1.6f * fDistModifier, 40, 20, 0.93f, RenderMaster.SubRenderLayer.Unregistered));
                    mos.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                    (mos.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
                    // Random spin between -0.25 and 0.25.
                    mos.fRotationMod = (float)random.NextDouble() * 0.5f - 0.25f;
                    mos.xRenderComponent.cColor = Color.Brown;
                }

                xTargetMos.bToBeDestroyed = true;
            }


            // The server position is kept equal to the local one so client pushes do not pull the
            // rocket elsewhere.
            xTransform.v2ServerPos = xTransform.v2Pos;
        }

        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                this.xTransform.DoPush(1f);
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            return;
        }

        /// <summary>
        /// Null checks let OnDestroy run even when attack phases or the marker were never assigned.
        /// </summary>
        public override void OnDestroy()
        {
            Program.game.xSoundSystem.PlayCue("Gund4m_MissileExplosion_F", xTransform);
            if (xTargetMos != null)
            {
                xTargetMos.bToBeDestroyed = true;
            }
            if (xAttackPhasePlayer != null)
            {
                xAttackPhasePlayer.UnregisterCurrent();
            }
            if (xAttackPhaseEnvironment != null)
            {
                xAttackPhaseEnvironment.UnregisterCurrent();
            }

            base.OnDestroy();
        }
    }
}

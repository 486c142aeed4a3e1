/*
 * A laser beam drawn from a fixed origin to a tip that sweeps from v2TargetStart to v2TargetEnd
 * over iLaserBlastTime frames. Init reads seven floats and the owner's connection ID, then
 * registers the line renderer, a small ghost movement collider and the blast sound. Update runs on
 * both host and clients through ClientUpdate. It moves the tip, spawns impact explosions and
 * origin particles, and registers the damage phase at frame 1 only off the client. At
 * iLaserBlastTime - 4 it silences the sound, stops damage and freezes the tip, and the beam is
 * destroyed at iLaserBlastTime + 1. A movement collision freezes the tip early and jumps the
 * counter forward.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class _Spells_SolemShieldBeam : ISpellInstance
    {
        public AttackPhase xAttackPhaseEnemy;
        public DelegateRenderComponent delRender;
        public Collider colMovement;

        /// <summary>
        /// Frames elapsed. With the default blast time of 30, the beam freezes at 26 and is
        /// destroyed when the counter reaches 31.
        /// </summary>
        public int iCounter;
        public int iLaserBlastTime = 30;

        /// <summary>
        /// The origin stays fixed; only the tip at v2CurrentTarget moves.
        /// </summary>
        public Vector2 v2BeamOrigin;
        public Vector2 v2TargetStart;
        public Vector2 v2TargetEnd;

        public Vector2 v2CurrentTarget;
        public bool bStopMoving;

        public byte byDir;

        public SoundSystem.CueWrapper cueBlastSound;

        public _Spells_SolemShieldBeam()
        {
            // Init on a client reads the owner's connection ID, so the host sends it.
            bSendOwnerID = true;
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            delRender = new DelegateRenderComponent(RenderLine);

            // Float layout: 0 and 1 are the origin, 2 and 3 the sweep start, 4 and 5 the sweep
            // end, and 6 is byDir.
            v2BeamOrigin = new Vector2(p_afInitFloats[0], p_afInitFloats[1]);
            v2TargetStart = new Vector2(p_afInitFloats[2], p_afInitFloats[3]);
            v2TargetEnd = new Vector2(p_afInitFloats[4], p_afInitFloats[5]);

            byDir = (byte)p_afInitFloats[6];

            // grab owner, controllable, etc, relavent data
            long lKey = msg.ReadInt64();

            // If the ID is unknown, no owner is set, and the owner-based height and layer steps
            // are skipped.
            if (Program.game.dixPlayers.ContainsKey(lKey))
            {
                xSpellOwner = Program.game.dixPlayers[lKey].xEntity;
            }

            if (xSpellOwner != null)
            {
                delRender.fVirtualHeight = ((xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight + 0);
            }

            if (byDir == 0)
            {
                // Direction 0 draws depth-sorted with a transform at the beam origin; other
                // directions draw above all sorted components.
                Program.game.xRenderMaster.RegisterSortedRenderComponent(delRender);
                delRender.xTransform = new TransformComponent(v2BeamOrigin);
            }

            else
            {
                Program.game.xRenderMaster.RegisterAboveSorted(delRender);
            }

            v2CurrentTarget = v2TargetStart;

            AddMovementCol();
            cueBlastSound = Program.game.xSoundSystem.PlayCue("SolemLaserBlast", xTransform);
        }

        public void AddMovementCol()
        {
            // A radius-2 ghost collider sits on the spell's own transform, which Update moves
            // along the sweep.
            colMovement = new SphereCollider(2, Vector2.Zero, xTransform, 0, this);

            if (xSpellOwner != null)
            {
                // It uses the owner's current collider layer, so the tip collides with what the
                // owner collides with.
                colMovement.ibitLayers = (xSpellOwner as PlayerEntity).xCollisionComponent.ibitCurrentColliderLayer;
            }

            Program.game.xCollisionMaster.RegisterGhostCollider(colMovement);

            if (byDir != 0)
            {
                // Beams with a nonzero direction start with a burst of 10 particles at the origin.
                for (int j = 0; j < 10; j++)
                {
                    _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2BeamOrigin, SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 0.2f, 12));

                    // Rendering
                    if (xSpellOwner != null)
                    {
                        xEffect.xRenderComponent.fVirtualHeight = ((xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight + 20);
                    }
                }
            }
        }

        public override void ClientUpdate()
        {
            Update();
        }

        public override void Update()
        {
            if (bToBeDestroyed) return;

            if (!bStopMoving)
            {
                // The tip is linearly interpolated by frame: at counter 15 of 30 it sits halfway
                // between start and end.
                v2CurrentTarget = Vector2.Lerp(v2TargetStart, v2TargetEnd, iCounter / (float)iLaserBlastTime);
                xTransform.v2Pos = v2CurrentTarget;
            }

            if (iCounter == iLaserBlastTime - 4)
            {
                if (cueBlastSound != null && cueBlastSound.IsPlaying)
                {
                    cueBlastSound.Stop();
                }

                xAttackPhaseEnemy.UnregisterCurrent();
                bStopMoving = true;
            }

            // Explosions fire at counters 0, 4, ..., 24 at the tip, including while it is frozen
            // after a collision.
            if (iCounter % 4 == 0 && iCounter < iLaserBlastTime - 4)
            {
                CreateLaserEndExplosion(v2CurrentTarget);
            }

            // The modulo-1 test always passes, so one origin particle spawns on each frame from 0
            // to 21.
            if (iCounter % 1 == 0 && iCounter < iLaserBlastTime - 8)
            {
                _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2BeamOrigin, SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 0.2f, 12));

                // Rendering
                if (xSpellOwner != null)
                {
                    xEffect.xRenderComponent.fVirtualHeight = ((xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight + 20);
                }
            }

            // Only non-clients register the damage phase, because clients also run this Update.
            if (iCounter == 1 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xAttackPhaseEnemy.RegisterCurrent();
            }

            iCounter++;
            // The counter is incremented after all checks, so destruction happens on the update
            // after counter 30 is processed.
            if (iCounter == iLaserBlastTime + 1)
            {
                bToBeDestroyed = true;
            }
        }
        
        public void CreateLaserEndExplosion(Vector2 v2Pos)
        {
            Animation xAnim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Laser/Impact"), new Vector2(11, 39), 4, 4, 23, 40, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false);
            // The animation speed is randomized within (0.65, 1.05].
            xAnim.fInnateTimeWarp = 1.05f - (float)(CAS.RandomInVisual.NextDouble() * 0.4f);
            SortedAnimated xAnimEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, xAnim));
            xAnimEffect.xRenderComponent.fVirtualHeight = delRender.fVirtualHeight;

            // The local player's camera shakes at 20 within 75 units and at 15 within 125 units.
            if (Vector2.Distance(CAS.LocalPlayer.xEntity.xTransform.v2Pos, v2Pos) < 75)
            {
                CAS.Camera.SetShake(20);
            }

            else if (Vector2.Distance(CAS.LocalPlayer.xEntity.xTransform.v2Pos, v2Pos) < 125)
            {
                CAS.Camera.SetShake(15);
            }
        }

        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            bStopMoving = true;

            // The counter jumps to 20 (with the default of 30) unless it is already later, so the
            // beam still passes through the shutdown at 26 and destruction at 31.
            if (iCounter < iLaserBlastTime - 10)
            {
                iCounter = iLaserBlastTime - 10;
            }
        }

        public void RenderLine(SpriteBatch spriteBatch)
        {
            RenderLine(spriteBatch, v2CurrentTarget);
        }

        public void RenderLine(SpriteBatch spriteBatch, Vector2 v2Target, bool bOffCenterLaser = false)
        {
            Vector2 v2FinalPoint = v2BeamOrigin;

            float fOpacity = 0.2f + (iCounter % 4 < 2 ? 0.0f : 0.8f);

            List<Vector2> lv2Beams = Utility.BresenhamLine((int)v2Target.X, (int)v2Target.Y, (int)v2FinalPoint.X, (int)v2FinalPoint.Y);
            // Opacity pulses on a four-frame cycle: 0.6 for two frames, then 1.0 for two.
            fOpacity = 0.6f + (iCounter % 4 < 2 ? 0.0f : 0.4f);

            if (lv2Beams.Count >= 1)
            {
                float fEffectiveOpacity = 1f;

                // outer
                int iDrawRadius = 3;
                // Thickness narrows from 3 before counter 22, to 2 for counters 22 to 25, to 1
                // from 26 on.
                if (iCounter < iLaserBlastTime - 8)
                {
                    iDrawRadius = 3;
                }

                else if (iCounter < iLaserBlastTime - 4)
                {
                    iDrawRadius = 2;
                }

                else
                {
                    iDrawRadius = 1;
                }

                for (int i = 0; i < lv2Beams.Count; i++)
                {
                    // Vary outer opacity
                    fEffectiveOpacity = Math.Min(1.0f, i / 60f);

                    Color xColor = Color.Red;
                    // The red outer pass is one unit thicker than the white inner pass drawn after
                    // it, leaving a red rim.
                    spriteBatch.Draw(
                        RenderMaster.txNoTex, 
                        lv2Beams[i] - Program.game.xCamera.v2TopLeft, 
                        null, 
                        xColor * fOpacity * fEffectiveOpacity * 0.7f, 
                        0,
                        Vector2.One / 1,
                        iDrawRadius + 1,
                        SpriteEffects.None, 
                        0);
                }

                // inner
                for (int i = 0; i < lv2Beams.Count; i++)
                {
                    // Vary inner opacity
                    fEffectiveOpacity = Math.Min(1.0f, i / 60f);

                    spriteBatch.Draw(
                        RenderMaster.txNoTex,
                        lv2Beams[i] - Program.game.xCamera.v2TopLeft,
                        null,
                        Color.White * fOpacity * fEffectiveOpacity * 0.9f,
                        0,
                        Vector2.One / 1,
                        iDrawRadius,
                        SpriteEffects.None, 
                        0);
                }
            }
        }

        public override void UpdatePosition()
        {
            // The host returns here; only clients apply the push.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) return;

            xTransform.DoPush(1);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // ignore untouchable
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
        }

        public override void OnDestroy()
        {
            // Both checks allow OnDestroy to run even if Init never created these objects.
            if (delRender != null) delRender.Unregister();
            if (colMovement != null) Program.game.xCollisionMaster.UnregisterCollider(colMovement);
            base.OnDestroy();
        }
    }
}

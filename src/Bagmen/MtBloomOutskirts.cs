/*
 * Runs a scripted Mount Bloom outskirts sequence: a ring of particles gathers over a point,
 * bursts, switches the zone to winter, and an ice bridge comes back. OnAdd checks a session flag.
 * Without the flag, it drops the zone's season entry, sets the standard render pass and registers
 * a box collider over the bridge area. With the flag, it places the bridge effect in its second
 * animation. Instruction 0 spawns the particle ring and enters state 1, and Update then counts
 * frames through state 1 (camera, convergence, burst, season change) and state 2 (bridge effect,
 * blocker off, camera reset).
 */
using System;
using SoG;

namespace Bagmen
{
    public class MtBloomOutskirts : Bagman
    {
        /// <summary>
        /// Sequence state: 0 waits, 1 runs the particle convergence, 2 rebuilds the bridge.
        /// iCounter counts frames inside the current state and is reset to 0 when state 1 hands
        /// over to state 2.
        /// </summary>
        private int iState = 0;
        private int iCounter;

        /// <summary>
        /// Start point of the particle ring. CreateEffect and UpdateEffect read its position, so it
        /// has to be assigned before instruction 0 arrives.
        /// </summary>
        public DynamicEnvironment xSeasonChangeOrb;
        /// <summary>
        /// Particles spawned by CreateEffect. In this class they are only flagged for destruction
        /// and are never removed from the list.
        /// </summary>
        private System.Collections.Generic.List<_Effect_MovingAnimated> lxEffectsLol = new System.Collections.Generic.List<_Effect_MovingAnimated>();
        /// <summary>
        /// Current centre of the ring. It starts at the orb and is moved toward the target by
        /// UpdateEffect.
        /// </summary>
        private Microsoft.Xna.Framework.Vector2 v2EffectCenter = Microsoft.Xna.Framework.Vector2.Zero;
        /// <summary>
        /// Angle added to every particle's slot on the ring. It keeps growing with each
        /// UpdateEffect call.
        /// </summary>
        private float fEffectRotationOffset = 0.0f;
        private float fEffectRadius = 10;

        /// <summary>
        /// Blocks the bridge area. It is registered in OnAdd only when the flag is missing, and
        /// state 2 switches it off once the bridge effect is back.
        /// </summary>
        private Collider colBridgeAntiCollider = new BoxCollider(555, 195, 193, 97);

        public override void OnAdd()
        {
            if (!SoG.Program.game.xGameSessionData.henActiveFlags.Contains((SoG.FlagCodex.FlagID)(ushort)254))
            {
                // Removing the zone's season entry leaves the area without a stored season until
                // the sequence sets winter again.
                Program.game.xGameSessionData.dSeasons.Remove(SoG.Level.ZoneEnum.MountBloom_OutsideLeft);
                SoG.RenderMaster.enPlayfieldPassOne = SoG.RenderMaster.PlayfieldRenderPass.Standard;

                SoG.Program.game.xCollisionMaster.RegisterStaticCollider(this.colBridgeAntiCollider);
                return;
            }

            SortedAnimated sanWinter = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                        new Microsoft.Xna.Framework.Vector2(567, 191),
                        SoG.SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_EntranceIceBridge,
                        RenderMaster.SubRenderLayer.Unregistered));
            // With the flag set, the bridge effect is switched to animation 1. State 2 adds the
            // same effect without switching its animation.
            sanWinter.xRenderComponent.AsAnimated().SwitchAnimation(1);
        }

        public override void Update()
        {
            // State 1 timeline: on frame 60 the particles are aimed at v2Center, and on frame 70
            // (60 + 10) they are removed and the burst plays.
            int iIcing = 60;
            int iTransitionBuild = 10;
            Microsoft.Xna.Framework.Vector2 v2Center = new Microsoft.Xna.Framework.Vector2(636, 245);
            if (iState == 1)
            {
                this.iCounter++;

                // The camera is shifted 100 px up on the first frame, but only when the local
                // player stands inside this rectangle.
                if (this.iCounter == 1)
                {
                    if (new Microsoft.Xna.Framework.Rectangle(351, 94,
                        512, 417).Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                    {
                        Program.game.xCamera.SetAdjustment(new Microsoft.Xna.Framework.Vector2(0, -100), false, 2.5f);
                    }
                }

                if (this.iCounter == iIcing)
                {
                    for (int i = 0; i < this.lxEffectsLol.Count; i++)
                    {
                        this.lxEffectsLol[i].SetNewSpeedMod(new Microsoft.Xna.Framework.Vector2(1, 1));
                        // The remaining offset divided by iTransitionBuild gives a step of which
                        // ten span the distance. For example, a particle 50 px left of centre gets
                        // (5, 0).
                        Microsoft.Xna.Framework.Vector2 v2Change = ((v2Center - this.lxEffectsLol[i].xTransform.v2Pos) / iTransitionBuild);
                        this.lxEffectsLol[i].SetNewDirSpeed(v2Change);
                    }
                }
                else if (this.iCounter == iIcing + iTransitionBuild)
                {
                    for (int i = 0; i < this.lxEffectsLol.Count; i++)
                    {
                        this.lxEffectsLol[i].bToBeDestroyed = true;
                    }

                    // The burst and the winter switch both centre on v2Center. The season change
                    // goes through the bagman stored at key 0 of dbyxBagmen, cast to
                    // SeasonChangeBagman.
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Center,
                        SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_EntranceIceBridge_Explode,
                        RenderMaster.SubRenderLayer.Unregistered));
                    (Program.game.xEntityMaster.dbyxBagmen[0] as SeasonChangeBagman).ChangeSeason(RenderMaster.PlayfieldRenderPass.Season_Winter, v2Center);

                    // Resetting the counter here lets state 2 time its steps from the burst.
                    this.iState = 2;
                    iCounter = 0;
                }
            }
            else if (this.iState == 2)
            {
                this.iCounter++;

                // State 2 timeline: the bridge effect appears on frame 18, the blocker turns off
                // on frame 78, and the camera returns to no offset on frame 98.
                int iIceBack = 14 + 4;
                if (this.iCounter == iIceBack)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(new Microsoft.Xna.Framework.Vector2(567, 191),
                            SoG.SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_EntranceIceBridge,
                            RenderMaster.SubRenderLayer.Unregistered));
                }
                if (this.iCounter == iIceBack + 60)
                {
                    this.colBridgeAntiCollider.bIsActive = false;
                }
                if (this.iCounter == iIceBack + 60 + 20)
                {
                    Program.game.xCamera.SetAdjustment(new Microsoft.Xna.Framework.Vector2(0, 0), false, 1f);
                }
            }
        }

        /// <summary>
        /// Advances the ring by one step. It moves the centre up to 0.7 px toward (636, 232), then
        /// rotates and shrinks the ring by progress and leaves ghost images. Once the centre is
        /// within 0.7 px of the target, it destroys the particles, triggers winter and goes
        /// straight to state 2 instead.
        /// </summary>
        private void UpdateEffect()
        {
            Microsoft.Xna.Framework.Vector2 v2Center = new Microsoft.Xna.Framework.Vector2(636, 232);

            int iParticles = this.lxEffectsLol.Count;
            float fMaxSpeed = 0.7f;

            // The centre moves a fixed 0.7 px per call, so a 70 px trip takes 100 calls. The last
            // step lands in the else branch, which also avoids moving past the target.
            if (Microsoft.Xna.Framework.Vector2.Distance(v2Center, this.v2EffectCenter) > fMaxSpeed)
            {
                Microsoft.Xna.Framework.Vector2 v2Dir = Utility.Normalize(v2Center - this.v2EffectCenter);
                this.v2EffectCenter += v2Dir * fMaxSpeed;
            }
            else
            {
                for (int i = 0; i < iParticles; i++)
                {
                    this.lxEffectsLol[i].bToBeDestroyed = true;
                }

                (Program.game.xEntityMaster.dbyxBagmen[0] as SeasonChangeBagman).ChangeSeason(RenderMaster.PlayfieldRenderPass.Season_Winter, v2Center);
                this.iState = 2;
                iCounter = 0;
                return;
            }

            // This is the fraction of the orb-to-target path not yet covered: 1 at the start,
            // falling toward 0 near the target. For example, 30 px travelled out of 120 gives 0.75
            // before Percent_RealAndragrad reshapes it.
            float fWarpDistanceProgress = Microsoft.Xna.Framework.Vector2.Distance(this.xSeasonChangeOrb.xTransform.v2Pos,
                this.v2EffectCenter)
                / Microsoft.Xna.Framework.Vector2.Distance(v2Center, this.xSeasonChangeOrb.xTransform.v2Pos);

            fWarpDistanceProgress = Utility.Percent_RealAndragrad(fWarpDistanceProgress);

            float fMaxRotSpeed = 0.15f;
            int iProgressRotMultiplicator = 1;
            // Spin per call runs from 0.075 rad while progress is 1 up to 0.15 rad when it reaches
            // 0.
            this.fEffectRotationOffset += fMaxRotSpeed * (0.5f + 0.5f * (1 - fWarpDistanceProgress)) * iProgressRotMultiplicator;
            // The radius follows the same progress, from 50 px down to 0.
            this.fEffectRadius = fWarpDistanceProgress * 50f;

            
            for (int i = 0; i < iParticles; i++)
            {
                // Particles sit evenly around the ring, 2π/count apart, all turned by the shared
                // offset.
                float fRotForParticle = (this.fEffectRotationOffset +
                    (i)* (float)(2 * Math.PI) / iParticles);
                this.lxEffectsLol[i].xTransform.v2Pos = this.v2EffectCenter +
                    Utility.RadiansToVector2(fRotForParticle) * this.fEffectRadius;

                // Ghost images are only left while progress is below 0.95.
                if (fWarpDistanceProgress < 0.95f)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.lxEffectsLol[i].xTransform.v2Pos,
                        this.lxEffectsLol[i].xRenderComponent,
                        0.085f, 0.7f, 0.0f));
                }
            }
        }

        /// <summary>
        /// Spawns 14 particles just above this bagman's position, each with a jittered outward
        /// velocity, and stores them. It then runs one UpdateEffect step so they are placed on the
        /// ring around the orb right away.
        /// </summary>
        public void CreateEffect()
        {
            this.v2EffectCenter = this.xSeasonChangeOrb.xTransform.v2Pos;

            System.Random rand = Program.GetTheGame().randomInVisual;

            int iParticles = 14;
            float fDeltaRot = (float)(2 * Math.PI) / iParticles;
            for (int i = 0; i < iParticles; i++)
            {
                // Each particle gets a random angle inside its own 2π/14 sector, so no two share a
                // sector and directions stay spread around the circle.
                float fRotOffset = fDeltaRot * i + (float)rand.NextDouble() * fDeltaRot;
                Microsoft.Xna.Framework.Vector2 v2RotOffset = Utility.RadiansToVector2(fRotOffset);

                float fRand = (float)rand.NextDouble();

                // Speed ranges from 3 to 3.5 and lifetime from 500 to 505.
                _Effect_MovingAnimated effPart = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                    this.xTransform.v2Pos + new Microsoft.Xna.Framework.Vector2(0, -4),
                    SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_EntranceIceBridge_Particle,
                    v2RotOffset * (3 + (float)Program.game.randomInVisual.NextDouble() * (0.5f)),
                    (int)(500 + 5 * fRand),
                    15, 0.93f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                this.lxEffectsLol.Add(effPart);
            }

            this.UpdateEffect();
        }

        /// <summary>
        /// Only instruction 0 is handled. It enters state 1 before creating the effect, because
        /// CreateEffect's final UpdateEffect call may already set state 2.
        /// </summary>
        public override void OnInstruction(byte byInstructionID,
            params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                this.iState = 1;
                this.CreateEffect();
                return;
            }
        }
    }
}

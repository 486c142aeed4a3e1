/*
 * Moves a projectile in two phases. First it drifts along a slowing start vector, then it homes on
 * v2EndTarget at 8 units per frame, dragging xCubeEffect along and leaving a trail. On arrival,
 * Detonate plays a sound and spawns an explosion styled like the cube. It also stores a randomized
 * damage in iDamageReady without applying it. Init does nothing, so v2StartDirection, v2EndTarget
 * and xCubeEffect must be set before the first Update.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Spells_StaticTouchFake : ISpellInstance
    {
        public int iExistTimer;
        public Vector2 v2EndTarget;
        public Vector2 v2StartDirection;
        public int iTravelTime;
        public int iApproximateDummyDamage = 7000;
        public IEffect xCubeEffect;
        public int iPhase = 0;
        public int iDamageReady;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {

        }

        public void Detonate()
        {
            bToBeDestroyed = true;
            xCubeEffect.bToBeDestroyed = true;
            Program.game.xSoundSystem.PlayCue("Wisp_ProjectileHit", v2EndTarget);
            SortedAnimated e = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2EndTarget, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_StaticTouchOrbExplosion, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            e.xRenderComponent.v2OffsetRenderPos = xCubeEffect.xRenderComponent.v2OffsetRenderPos;
            e.xRenderComponent.cColor = xCubeEffect.xRenderComponent.cColor;
            e.xRenderComponent.fVirtualHeight = xCubeEffect.xRenderComponent.fVirtualHeight;
            (e.xRenderComponent.AsAnimated()).SwitchAnimation((ushort)(xCubeEffect.xRenderComponent.AsAnimated().iActiveAnimation / 10));

            // The damage is scaled by a factor in [0.95, 1.05), so 7000 gives values from 6650 up
            // to just under 7350, truncated to an int.
            int iDamage = (int)(iApproximateDummyDamage * (0.95f + 0.10f * (float)CAS.RandomInVisual.NextDouble()));
            iDamageReady = iDamage;
        }

        public override void Update()
        {
            if (bToBeDestroyed)
                return;
            iExistTimer++;
            if (iPhase == 0)
            {
                xTransform.v2Pos += v2StartDirection;
                // Speed shrinks by 3% per frame. A start length of 5 drops below 2.3 after 26
                // updates, which switches to homing and resets the timer.
                v2StartDirection *= 0.97f;

                if (v2StartDirection.Length() < 2.3f)
                {
                    iPhase = 1;
                    iExistTimer = 0;
                }
            }
            // This is not an else branch, so homing starts on the same frame that phase 0 ends.
            if (iPhase == 1)
            {
                float fMovePerFrame = 8.0f;
                // Within one step of the target it snaps there and detonates instead of
                // overshooting.
                if (Vector2.Distance(xTransform.v2Pos, v2EndTarget) < fMovePerFrame)
                {
                    xTransform.v2Pos = v2EndTarget;
                    Detonate();
                }
                else
                {
                    Vector2 v2Direction = Utility.Normalize(v2EndTarget - xTransform.v2Pos);
                    xTransform.v2Pos += v2Direction * fMovePerFrame;

                    // Each homing frame adds one trail puff near the projectile, drifting slightly
                    // forward and copying the cube's offset, colour and animation group.
                    _Effect_MovingAnimated moveanim = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual), SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_StaticTouchOrbTrail, v2Direction * 0.2f, 100));
                    moveanim.xRenderComponent.v2OffsetRenderPos = xCubeEffect.xRenderComponent.v2OffsetRenderPos;
                    moveanim.xRenderComponent.cColor = xCubeEffect.xRenderComponent.cColor;
                    moveanim.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(xCubeEffect.xRenderComponent.AsAnimated().iActiveAnimation / 10));
                }
            }
            // The cube follows the projectile in every phase.
            xCubeEffect.xTransform.v2Pos = xTransform.v2Pos;
        }

        public override void ClientUpdate()
        {
            // Clients run the same flight and detonation logic locally.
            Update();
        }

        public override void UpdatePosition()
        {

        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}

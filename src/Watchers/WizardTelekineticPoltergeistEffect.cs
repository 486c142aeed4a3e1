/*
 * Drives orbs around a telekinetic object before it is thrown. The first constructor starts in
 * state 0: OnAdd spawns a big orb that homes in on the item. On arrival, Update plays the lift
 * effects, prepares the item's attack, links the item to this watcher, spawns 12 small orbs and
 * moves to state 1. The second constructor starts in state 1, and its OnAdd does that attachment
 * directly. State 1 spreads the orbs into an orbit. Implode switches to state 2, which shrinks the
 * ring until the orbs and the watcher are destroyed and the hover cue stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using static SoG.SoundSystem;

namespace Watchers
{
    public class WizardTelekineticPoltergeistEffect : Watcher
    {
        public List<SortedAnimated> lxParticles = new List<SortedAnimated>();

        /// <summary>
        /// The homing orb of state 0; OnAdd sets it only when the first constructor was used.
        /// </summary>
        public SortedAnimated xFirstProjectile;
        SortedAnimated.SortedAnimatedEffects enSmallOrbEffect, enBigOrbEffect;

        public TelekineticThing xItem;
        WorldActor xAttackTarget;

        Vector2 v2SpawnPos;
        /// <summary>
        /// Sound started on arrival; it is stopped when the implosion finishes or in OnRemove.
        /// </summary>
        public CueWrapper cueHover;

        public float fCurrentRotation;
        /// <summary>
        /// Orbit radius in state 1; it is also the radius that Implode shrinks to zero.
        /// </summary>
        public float fCurrentDistanceFromCenter;
        /// <summary>
        /// When true, arrival makes the item fully visible and weightless and plays splash effects.
        /// </summary>
        public bool bOutOfWater;

        public Vector2 v2CurDir;
        public int iState;
        public int iCounter;

        /// <summary>
        /// Frame, counted from the Implode call, on which state 2 destroys everything.
        /// </summary>
        public int iShootOutAt;

        /// <summary>
        /// Launch direction passed to PrepareAttack when there is no attack target.
        /// </summary>
        public Vector2 v2OverrideLaunchDir = Vector2.Zero;

        /// <summary>
        /// Homing speed in state 0; Implode reuses it as the per-frame shrink of the orbit radius.
        /// </summary>
        public float fVelocity = 4;
        public int iDamage = 100;

        // state 0: projectile heading towards target

        public WizardTelekineticPoltergeistEffect(Vector2 v2SpawnPos, Vector2 v2StartDir, WorldActor xAttackTarget,
            TelekineticThing xItem,
                                                  SortedAnimated.SortedAnimatedEffects enBigOrbEffect,
                                                  SortedAnimated.SortedAnimatedEffects enSmallOrbEffect)
        {
            this.v2CurDir = v2StartDir;
            this.v2SpawnPos = v2SpawnPos;
            this.enSmallOrbEffect = enSmallOrbEffect;
            this.enBigOrbEffect = enBigOrbEffect;
            this.xItem = xItem;
            this.xAttackTarget = xAttackTarget;
        }

        public WizardTelekineticPoltergeistEffect(WorldActor xAttackTarget,
            TelekineticThing xItem,
            SortedAnimated.SortedAnimatedEffects enBigOrbEffect,
            SortedAnimated.SortedAnimatedEffects enSmallOrbEffect)
        {
            this.enSmallOrbEffect = enSmallOrbEffect;
            this.enBigOrbEffect = enBigOrbEffect;
            this.xItem = xItem;
            this.xAttackTarget = xAttackTarget;
            // Skips the homing projectile, so OnAdd attaches to the item at once.
            iState = 1;
            iCounter = 0;
        }

        public override void OnAdd()
        {
            if (xFirstProjectile != null)
            {
                Program.game.xSoundSystem.PlayCue("SkeletonWizard_BallLaunch", xFirstProjectile.xTransform);
            }
            if (iState == 0)
            {
                xItem.iState = -1;

                this.xFirstProjectile = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2SpawnPos, enBigOrbEffect));
            }
            else
            {
                // attach to item
                if (xAttackTarget != null)
                {
                    xItem.PrepareAttack(xAttackTarget, 7f, iDamage);
                }
                else
                {
                    xItem.PrepareAttack(v2OverrideLaunchDir, 7f, iDamage);
                }

                // Links the item back to this watcher, as the arrival path of state 0 also does.
                xItem.xEffectWatcher = this;

                // The twelve small orbs start on the item; state 1 in Update then places them
                // around it.
                for (int i = 0; i < 12; i++)
                {
                    lxParticles.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(xItem.xTransform.v2Pos, enSmallOrbEffect, RenderMaster.SubRenderLayer.Sorted)));
                }
            }
        }

        public void Implode(int iImplodeTime)
        {
            iShootOutAt = iImplodeTime;
            // Example: a radius of 16 with iImplodeTime 8 shrinks by 2 per frame and reaches 0 on
            // the frame iCounter equals 8, when state 2 destroys the orbs.
            this.fVelocity = fCurrentDistanceFromCenter / iImplodeTime;
            // The counter restarts here, so iShootOutAt is measured from this call.
            iCounter = 0;

            iState = 2;
        }

        public override void Update()
        {
            // state
            // 0 - first projectile heading towards target
            // 1 - attach to target at a radius and hover until you're sure of being out of water

            iCounter++;

            if (iState == 0) // heading at target
            {
                // always go towards the center enemy location
                if (Vector2.Distance(xItem.xTransform.v2Pos, xFirstProjectile.xTransform.v2Pos) > fVelocity) // hasn't reached enemy yet
                {
                    // Arrival is declared once the orb is within one fVelocity step of the item.
                    xFirstProjectile.xTransform.v2Pos += (v2CurDir * fVelocity);
                    
                    // For the first 19 frames the heading eases 7% per frame toward the item, so
                    // the orb curves in from v2StartDir. After that it aims straight at the item.
                    if (iCounter < 20)
                    {
                        v2CurDir = Vector2.Lerp(v2CurDir, Utility.Normalize(xItem.xTransform.v2Pos - xFirstProjectile.xTransform.v2Pos),
                                    0.07f);
                    }
                    else
                    {
                        v2CurDir = Utility.Normalize(xItem.xTransform.v2Pos - xFirstProjectile.xTransform.v2Pos);
                    }
                }
                else // reached enemy, destroy projectile
                {
                    xFirstProjectile.bToBeDestroyed = true;

                    if (bOutOfWater)
                    {
                        xItem.xRenderComponent.fAlpha = 1f;
                        xItem.xRenderComponent.SwitchAnimation((ushort)TelekineticThing.States.Weightless);
                        xItem.xShadow.fAlpha = 1f;

                        Program.game._EffectMaster_AddEffect(new SortedAnimated(xItem.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_QuestMasterSplash, RenderMaster.SubRenderLayer.Unregistered));

                        Program.game.xSoundSystem.PlayCue("CapBones_ThingOutOfWater", xItem.xTransform.v2Pos);

                        // The bridge gets two extra splashes, 20 units to each side of its centre.
                        if (xItem.enType == DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_Bridge)
                        {
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(xItem.xTransform.v2Pos + new Vector2(20, 0), 
                                SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_QuestMasterSplash, RenderMaster.SubRenderLayer.Unregistered));
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(xItem.xTransform.v2Pos + new Vector2(-20, 0),
                                SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_QuestMasterSplash, RenderMaster.SubRenderLayer.Unregistered));
                        }
                    }

                    // The cue is attached to the spent projectile's transform and kept so it can
                    // be stopped later.
                    cueHover = Program.game.xSoundSystem.PlayCue("HalloweenWarpSound", xFirstProjectile.xTransform);

                    if (xItem.enType == DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_OilLampMolotov)
                    {
                        xItem.xRenderComponent.fAlpha = 1f;
                        xItem.xShadow.fAlpha = 1f;
                    }

                    // attach to item
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Only a non-client prepares the attack. The link and the orbs below are
                        // set up on every network role.
                        if (xAttackTarget != null)
                        {
                            xItem.PrepareAttack(xAttackTarget, 7f, iDamage);
                        }
                        else
                        {
                            xItem.PrepareAttack(v2OverrideLaunchDir, 7f, iDamage);
                        }
                    }

                    xItem.xEffectWatcher = this;

                    for (int i = 0; i < 12; i++)
                    {
                        lxParticles.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(xFirstProjectile.xTransform.v2Pos, enSmallOrbEffect, RenderMaster.SubRenderLayer.Sorted)));
                    }

                    // Resetting the counter restarts the 12-frame spread-out in state 1.
                    iState = 1;
                    iCounter = 0;
                }
            }
            else if (iState == 1) // hovering + spiraling around in start
            {
                float fDistanceFromCenterOfThing = 16f;
                if (xItem.enType == DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_Bridge)
                {
                    // The bridge gets a wider orbit of 36 instead of 16.
                    fDistanceFromCenterOfThing = 36f;
                }

                // spread the orbs out over the first 12 frames from spawn in
                if (iCounter <= 12)
                {
                    // The radius grows linearly from 0 to full over frames 1 to 12, so frame 6
                    // gives 8 for the default 16; after that it stays fixed.
                    fCurrentDistanceFromCenter = MathHelper.Lerp(0, fDistanceFromCenterOfThing, iCounter / 12f);
                }
                
                // 0.2 radians per frame is about one full turn every 31 frames.
                fCurrentRotation += 0.2f;

                // Scales the vertical offset by 0.56, turning the circle into an ellipse.
                Vector2 v2OrbSquish = new Vector2(1, 0.56f);

                // With 12 orbs the spacing is 30 degrees.
                float fAngleSpacing = (MathHelper.Pi * 2) / lxParticles.Count;

                Vector2 v2ExtraOffset = new Vector2(0, -4);

                for (int i = 0; i < lxParticles.Count; i++)
                {
                    float fAngleToThisOrb = i * fAngleSpacing + fCurrentRotation;
                    
                    lxParticles[i].xTransform.v2Pos = xItem.xTransform.v2Pos + (fCurrentDistanceFromCenter * Utility.RadiansToVector2(fAngleToThisOrb) * v2OrbSquish);

                    // The orbs follow the item's vertical render offset, lifted 4 more units, so
                    // they rise and fall with it.
                    lxParticles[i].xRenderComponent.v2OffsetRenderPos.Y = xItem.xRenderComponent.v2OffsetRenderPos.Y + v2ExtraOffset.Y;
                }
            }
            else if (iState == 2) // what to do before being destroyed; slow spin down before bursting
            {
                // This state does not change fCurrentRotation, so the ring keeps its last angle
                // while it shrinks.
                fCurrentDistanceFromCenter -= fVelocity;

                Vector2 v2OrbSquish = new Vector2(1, 0.56f);

                float fAngleSpacing = (MathHelper.Pi * 2) / lxParticles.Count;

                Vector2 v2ExtraOffset = new Vector2(0, -4);

                for (int i = 0; i < lxParticles.Count; i++)
                {
                    float fAngleToThisOrb = i * fAngleSpacing + fCurrentRotation;

                    lxParticles[i].xTransform.v2Pos = xItem.xTransform.v2Pos + (fCurrentDistanceFromCenter * Utility.RadiansToVector2(fAngleToThisOrb) * v2OrbSquish);

                    lxParticles[i].xRenderComponent.v2OffsetRenderPos.Y = xItem.xRenderComponent.v2OffsetRenderPos.Y + v2ExtraOffset.Y;
                }

                if (iCounter == iShootOutAt)
                {
                    if (cueHover != null)
                    {
                        cueHover.Stop();
                        cueHover = null;
                    }

                    this.bToBeDestroyed = true;

                    for (int i = 0; i < lxParticles.Count; i++)
                    {
                        lxParticles[i].bToBeDestroyed = true;
                    }
                }
            }
        }

        public override void OnRemove()
        {
            // Stops the cue if the watcher is removed before the implosion finishes.
            if (cueHover != null)
            {
                cueHover.Stop();
                cueHover = null;
            }
        }
    }
}

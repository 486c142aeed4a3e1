/*
 * Drives the boss's amulet attacks as a per-tick state machine keyed on iAmuletBulletState and
 * advanced by iAmuletBulletCounter, which is reset to 0 whenever the state changes. A startup
 * state (any value whose remainder by 100 is 1) charges the flying amulet and attaches an orb
 * effect to it. After 80 ticks it adds one to reach an attack archetype: 2, 102, 202, 302 or 402.
 * Each archetype fires on a fixed cadence and then hands over to winddown (-1), which removes the
 * orb effect stored in dsoVariables and restores the amulet's defaults. The "CrownVersion" key in
 * dsoVariables makes every archetype denser or longer.
 */
using System;
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
    public partial class DadBossAI
    {
        /// <summary>
        /// Animation ids of the dad's amulet attacks.
        /// </summary>
        public static class Dad
        {
            public static class DadAnim
            {
                /// <summary>
                /// Used only by the laser sweep, which picks one of the two by the owner's
                /// byAnimationDirection.
                /// </summary>
                public const ushort attack_forward_h = 33;
                public const ushort attack_backward_h = 34;
            }
        }

        /// <summary>
        /// Must be called once per game tick, since every timing below counts calls rather than
        /// elapsed time.
        /// </summary>
        public void UpdateAmalet()
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && iClientDelayToCover_Amalet > 0 && !bInExtraUpdate_Amalet)
            {
                //Update() is not writing back its changes to the server, so unless it does modification that would completely break the game, it should be perfectly ok to cover up.
                bInExtraUpdate_Amalet = true;
                // bInExtraUpdate_Amalet stops the nested call from nesting again, so one call runs
                // at most one extra tick. A delay of 3 is therefore worked off over the next 3
                // calls, and the extra tick runs before this call's own tick.
                UpdateAmalet();
                iClientDelayToCover_Amalet--;
                bInExtraUpdate_Amalet = false;
            }

            // The counter is raised before any branch, so the first tick in a new state sees 1,
            // not 0. This is why every cadence check below tests for a remainder of 1.
            iAmuletBulletCounter++;

            // Matches 1, 101, 201, 301 and 401, so every archetype shares this startup, and the
            // hundreds digit picks which attack follows.
            if (iAmuletBulletState % 100 == 1)//Startup?
            {
                if (iAmuletBulletCounter == 1)
                {
                    xAmaletFlyW.v2CurrentOffsetFromDad = new Vector2(-6, -7); xAmaletFlyW.xArc.SwitchAnimation(1);
                    CAS.SoundSystem.PlayCue("Dad_AmaletStartup", xAmaletFlyW.RenderedPosition);
                }

                if (iAmuletBulletCounter == 4)
                {
                    //Create then attach animated located at xArtifact_Amulet, to xAmaletFlyW.xArc.delRenderBefore
                    var dicAnims = new Dictionary<ushort, SoG.Animation>();
                    // The frame duration of 12 matches the 12-tick scale-in watcher added below.
                    dicAnims[0] = new SoG.Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Braazlet/Orb"), new Vector2(10, 10), 4, 8, 21, 21, 0, 0, 12); //A tiny bit shy of total animation time minus the 12, but very close

                    // The effect is stored under "AmaletChargeEffect" further down because
                    // winddown looks it up again by that key, which only works after startup has
                    // reached tick 4.
                    var xChameleonEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xArtifact_Amulet.xTransform.v2Pos, 0, dicAnims));
                    
                    //This effect must be slightly above, and not below the artifact's rendercomponent to not be underneath completely
                    xChameleonEffect.xTransform = xChameleonEffect.xRenderComponent.xTransform = xArtifact_Amulet.xTransform;
                    // The render offset is copied once here, and the MatchRenderOffsetWatcher
                    // keeps it in step with the artifact afterwards.
                    xChameleonEffect.xRenderComponent.v2OffsetRenderPos = xArtifact_Amulet.xRenderComponent.v2OffsetRenderPos;
                    xChameleonEffect.xRenderComponent.fVirtualHeight = -5;
                    Program.game._EntityMaster_AddWatcher(new Watchers.MatchRenderOffsetWatcher(xArtifact_Amulet.xRenderComponent, xChameleonEffect.xRenderComponent), true);
                    Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xChameleonEffect.xRenderComponent, 12), true);

                    //Make it into RenderBefore from Dad
                    xChameleonEffect.xRenderComponent.Unregister();
                    // The component is unregistered first so it is drawn only once, by the flying
                    // amulet's own render pass, right before the amulet itself.
                    xAmaletFlyW.xArc.delRenderBefore = xChameleonEffect.xRenderComponent.Render;

                    dsoVariables["AmaletChargeEffect"] = xChameleonEffect;
                }

                if (iAmuletBulletCounter == 12)
                {
                    // From tick 12 to 80 the amulet moves at 0.35 speed without bobbing, raised to
                    // virtual height 100 for the charge.
                    xAmaletFlyW.fSpeedFactor = 0.35f;
                    xAmaletFlyW.bBobbing = false;
                    xAmaletFlyW.xArc.fVirtualHeight = 100;
                }

                if (iAmuletBulletCounter == 80)
                {
                    // Adding one turns the startup value into its archetype, for example 201
                    // becomes 202. The return skips any archetype branch on this tick.
                    iAmuletBulletState++;
                    iAmuletBulletCounter = 0;
                    return;
                }
            }
            else if (iAmuletBulletState == -1)//Winddown
            {
                // Fade and scale both run for 12 ticks, so the orb is gone by tick 24, before the
                // defaults are restored at 30.
                if (iAmuletBulletCounter == 12)
                {
                    var xEffect = (SortedAnimated)dsoVariables["AmaletChargeEffect"];
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xEffect.xRenderComponent, 12), true);
                    Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(xEffect.xRenderComponent, 12), true);

                    xAmaletFlyW.bBobbing = true;
                }

                if (iAmuletBulletCounter == 30)
                {
                    //Should be back at default offsets. Bobbing done here too.
                    xAmaletFlyW.bMatchDadMovementsPerfectly = false;
                    // Nothing here moves the state away from -1, so this branch stays active until
                    // other code sets a new startup value.
                    xAmaletFlyW.fSpeedFactor = 0.05f;
                    xAmaletFlyW.v2CurrentOffsetFromDad = xAmaletFlyW.v2DefaultOffset;
                    xAmaletFlyW.xArc.fVirtualHeight = 0;
                    if (xOwner.xRenderComponent.iActiveAnimation == 24 /*FairyKing Background*/) { xOwner.xRenderComponent.SwitchAnimation(29); /*set idle back*/}
                }
            }
            //Archetypes:
            //1. Fire projectiles
            else if (iAmuletBulletState == 2)
            {
                // Shots fire when counter % pause == 1 and the attack ends at pause × count. With
                // 15 and 3, shots land on ticks 1, 16 and 31, and winddown starts at 45. With the
                // crown values, 10 and 4, shots land on ticks 1, 11, 21 and 31, and it ends at 40.
                int iBaseShotCount = 3, iPauseBetweenShot = 15;
                if (dsoVariables.ContainsKey("CrownVersion"))
                {
                    iBaseShotCount = 4; iPauseBetweenShot = 10;
                }

                if (iAmuletBulletCounter % iPauseBetweenShot == 1)
                {
                    // The shot leaves from the amulet's rendered spot, which is its transform plus
                    // render offset, in a random direction drawn from the logic RNG.
                    FireMegaBullet(xAmaletFlyW.xArc.xTransform.v2Pos + xAmaletFlyW.xArc.v2OffsetRenderPos, Utility.RandomizeVector2Direction(CAS.RandomInLogic), 1f, 0.97f, 40);
                }

                if (iAmuletBulletCounter == (iPauseBetweenShot * iBaseShotCount))
                {
                    iAmuletBulletState = -1;
                    iAmuletBulletCounter = 0;
                    return;
                }
            }
            //Archetype: Longer volley
            else if (iAmuletBulletState == 102)
            {
                // Same scheme as the short volley, only longer. With 15 and 6 there are shots on
                // ticks 1 through 76 and the attack ends at 90. With the crown values, 10 and 8,
                // shots run from 1 through 71 and it ends at 80.
                int iBaseShotCount = 6, iPauseBetweenShot = 15;
                if (dsoVariables.ContainsKey("CrownVersion"))
                {
                    iBaseShotCount = 8; iPauseBetweenShot = 10;
                }

                if (iAmuletBulletCounter % iPauseBetweenShot == 1)
                {
                    FireMegaBullet(xAmaletFlyW.xArc.xTransform.v2Pos + xAmaletFlyW.xArc.v2OffsetRenderPos, Utility.RandomizeVector2Direction(CAS.RandomInLogic), 1f, 0.97f, 40);
                }

                if (iAmuletBulletCounter == (iPauseBetweenShot * iBaseShotCount))
                {
                    iAmuletBulletState = -1;
                    iAmuletBulletCounter = 0;
                    return;
                }
            }
            //Archetype: Delayed aimed bursts
            else if (iAmuletBulletState == 202)
            {
                // With 20 and 4 there are bursts on ticks 1, 21, 41 and 61, ending at 80. With the
                // crown values, 15 and 6, bursts run through tick 76 and it ends at 90.
                int iBaseBurstCount = 4, iPauseBetweenBurst = 20;
                if (dsoVariables.ContainsKey("CrownVersion"))
                {
                    iBaseBurstCount = 6; iPauseBetweenBurst = 15;
                }

                if (iAmuletBulletCounter % iPauseBetweenBurst == 1)
                {
                    Vector2 v2FireFrom = xAmaletFlyW.xArc.xTransform.v2Pos + xAmaletFlyW.xArc.v2OffsetRenderPos;

                    int iBulletCount = 8;
                    for (int iBullet = 0; iBullet < iBulletCount; iBullet++)
                    {
                        // The 8 bullets are spread evenly around a full circle, 45 degrees apart,
                        // starting at angle 0.
                        Vector2 v2Direction = Utility.RadiansToVector2(iBullet * ((float)Math.PI * 2 / iBulletCount));

                        // Each bullet is given the owner of the locked-on player entity, so
                        // xPlayerLockedOnto is cast to PlayerEntity here.
                        FireDelayedHomingBullet(
                            (xPlayerLockedOnto as PlayerEntity).Owner,
                            v2FireFrom,
                            v2Direction,
                            1f,
                            3f,
                            ushort.MaxValue
                            );
                    }
                }

                if (iAmuletBulletCounter == (iPauseBetweenBurst * iBaseBurstCount))
                {
                    iAmuletBulletState = -1;
                    iAmuletBulletCounter = 0;
                    return;
                }
            }
            //Archetype: Wispses
            else if (iAmuletBulletState == 302)
            {
                // With 30 and 3 there are wisps on ticks 1, 31 and 61, ending at 90. With the
                // crown values, 20 and 4, wisps come on ticks 1, 21, 41 and 61, ending at 80.
                int iBaseBurstCount = 3, iPauseBetweenBurst = 30;
                if (dsoVariables.ContainsKey("CrownVersion"))
                {
                    iBaseBurstCount = 4; iPauseBetweenBurst = 20;
                }

                if (iAmuletBulletCounter % iPauseBetweenBurst == 1)
                {
                    // The launch angle is drawn uniformly from 0 to 2π using the visual RNG.
                    FireWispProjectile((float)(CAS.RandomInVisual.NextDouble() * (float)Math.PI * 2));
                }

                if (iAmuletBulletCounter == (iPauseBetweenBurst * iBaseBurstCount))
                {
                    iAmuletBulletState = -1;
                    iAmuletBulletCounter = 0;
                    return;
                }
            }
            //Archetype: Laser sweeps
            else if (iAmuletBulletState == 402)
            {
                //Realistically, only the few peaks are shown in the animation. No need to make this to complicated.

                int iStartAt = 12;
                // The sweep ends when the laser index reaches iStartAt. Without the crown that is
                // 12 + 2 = 14, on tick 85. With the crown it is 16 × 3 + 2 = 50, on tick 301.
                int iBaseLaserCount = 12;
                if (dsoVariables.ContainsKey("CrownVersion"))
                {
                    iBaseLaserCount = 16;
                    iStartAt = (iBaseLaserCount * 3);
                }
                iStartAt += 2; //Sweep starts from apex for 1 more. ONLY COSMETIC.

                // Each laser turns by 7π/4 divided by the laser count. For 12 lasers that is
                // 7π/48, about 26.25 degrees, so index 14 sits at about 367.5 degrees.
                float fSweepPerLaser = (float)Math.PI * 7 / 4 / iBaseLaserCount;

                int iDelayBeforeSweep = 50;
                
                int iPauseBetweenLaser = 6;

                // Switches on tick 38. The first laser is created on tick 1 with iBuildupEndAt set
                // to the same 50.
                if (iAmuletBulletCounter == iDelayBeforeSweep - 12)//Go to attacking a bit early
                {
                    if (xOwner.byAnimationDirection == 1) { xOwner.xRenderComponent.SwitchAnimation(Dad.DadAnim.attack_forward_h); }else{ xOwner.xRenderComponent.SwitchAnimation(Dad.DadAnim.attack_backward_h); }
                }

                if (iAmuletBulletCounter % iPauseBetweenLaser == 1)
                {
                    // Lasers are made on ticks 1, 7, 13 and so on, so dividing the counter by 6
                    // gives indices 0, 1, 2 and so on.
                    int iLaserIndex = iAmuletBulletCounter / iPauseBetweenLaser;

                    //Nearby projectiles, they are weak though.
                    bool bBurstAtMainPeak = dsoVariables.ContainsKey("CrownVersion");
                    // With the crown, a burst fires at indices that are multiples of the count,
                    // which for 16 means 0, 16, 32 and 48. At difficulty 3 or higher it also fires
                    // halfway between them, at 8, 24 and 40.
                    bBurstAtMainPeak &= iLaserIndex % iBaseLaserCount == 0 || (CAS.DifficultySetting >= 3 && iLaserIndex % iBaseLaserCount == iBaseLaserCount / 2);
                    if (bBurstAtMainPeak)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            // Two shots per peak, each at speed 3 instead of the 1 used by the
                            // volleys.
                            FireMegaBullet(xAmaletFlyW.xArc.xTransform.v2Pos + xAmaletFlyW.xArc.v2OffsetRenderPos, Utility.RandomizeVector2Direction(CAS.RandomInLogic), 3f, 0.97f, 40);
                        }
                    }

                    // When byAnimationDirection is 1, the angle is taken as π minus the sweep,
                    // which mirrors it across the vertical axis. Otherwise it counts up from 0.
                    float fLaserAngle = fSweepPerLaser * iLaserIndex;

                    //Core logic starts here.
                    if (xOwner.byAnimationDirection == 1) { fLaserAngle = (float)Math.PI - fLaserAngle; }
                    else { fLaserAngle = 0 + fLaserAngle;  } 

                    var xLaser = new Watchers.ArbitraryLaser();
                    xLaser.xOwner = xOwner;
                    Vector2 v2Direction = Utility.RadiansToVector2(fLaserAngle);
                    xLaser.v2Origin = xAmaletFlyW.RenderedPosition;
                    // Each laser is a fixed 600-unit segment from the amulet's rendered position,
                    // captured when the laser is created.
                    xLaser.v2Target = xAmaletFlyW.RenderedPosition + v2Direction * 600;
                    xLaser.ibitColliderLayerForAttackPhase = 0b1;
                    xLaser.enSpreadEffectBeforeLaserFire = SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterB_Heart;
                    xLaser.xFiringLaserStyle = new Watchers.ArbitraryLaser.LaserStyle(15, 13, new Color(58, 251, 103), new Color(254, 255, 249)); //Dark opal and star white
                    xLaser.iDisappearCompleteAt = 10;
                    xLaser.iLaserFiringTime = 20;
                    // Each laser gets the same buildup end, so lasers created 6 ticks apart fire 6
                    // ticks apart.
                    xLaser.iBuildupEndAt = iDelayBeforeSweep;
                    xLaser.iCameraShake = 20;
                    xLaser.sPlayImpactSound = "";
                    xLaser.sPlaySoundOnFire = "Elmevo_FanLaserShot";
                    xLaser.fStartupEffects_MinDistance = 10;
                    xLaser.fStartupEffects_MaxDistance = 25;
                    xLaser.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig);
                    xLaser.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium);
                    xLaser.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall);
                    xLaser.xAttackStats = new AttackStats();
                    xLaser.xAttackStats.iBreakingPower = 9;
                    xLaser.xAttackStats.fKnockBack = 35;
                    xLaser.xAttackStats.bForceShortStunTime = true;
                    // The side knockback points along the beam at 0.7 of its unit length.
                    xLaser.xAttackStats.v2SideKnockbackOverride = v2Direction * 0.7f;
                    xLaser.xAttackStats.iBaseDamage = xOwner.xBaseStats.iBaseATK;
                    xLaser.xAttackStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                    xLaser.xAttackStats.enAttackElement = AttackStats.Element.Neutral;
                    xLaser.xAttackStats.enAttackType = AttackStats.Type.Magical;
                    xLaser.xAttackStats.bKnockbackShieldRedistribution = false;
                    // Copied from the owner when the laser is created, so a later change on the
                    // owner does not reach lasers already in flight.
                    xLaser.xAttackStats.bNonDamaging = xOwner.bNonDamaging;
                    xLaser.xAttackStats.fArmorPenetration = 0.7f;
                    xLaser.bAboveSorted = true;
                    Program.game._EntityMaster_AddWatcher(xLaser, true);

                    // The final laser is still created before winddown starts. With no return
                    // here, nothing else runs on this tick anyway.
                    if (iLaserIndex == iStartAt)
                    {
                        iAmuletBulletState = -1;
                        iAmuletBulletCounter = 0;
                    }
                }
            }
        }
    }
}

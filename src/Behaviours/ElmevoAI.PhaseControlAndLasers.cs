/*
 * Holds the Elmevo boss's helper routines for phase defeat, world freeze, cleanup, paired lasers,
 * hand bookkeeping, counter strikes and debris. Most state is shared through the string-keyed
 * xVariables store: sound cues, effects, overlays, lasers, fan states and phase flags are written
 * by one routine and read or torn down by another. The action queues and the hand lists are the
 * other shared state. EnterZaWarudo and ExitZaWarudo are a pair, as are MakeUntargetable and
 * MakeTargetable. Each freeze or targetability change must be undone by its partner. FireFaceLaser
 * and FireButterflyHandLaser store their lasers under the same keys, so code that reads them sees
 * whichever pair fired last.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Steamworks;
using Lidgren.Network;
using System.Windows.Forms;
using System.Linq;

using CAS = SoG.CAS;
using Color = Microsoft.Xna.Framework.Color;
using Watchers;

namespace Behaviours
{
    public partial class ElmevoAI : EnemyBehaviour
    {
        /// <summary>
        /// Stops the looping cue stored under "CentralLaserCue" and plays the end sound at the boss
        /// position. It removes the key so that a second call does nothing. The end sound plays
        /// only when a cue was actually stored.
        /// </summary>
        public void StopCentralLaserCue()
        {
            if (xVariables.ContainsKey("CentralLaserCue"))
            {
                var xCue = (SoundSystem.CueWrapper)xVariables["CentralLaserCue"];
                xCue.Stop();
                xVariables.Remove("CentralLaserCue");
                CAS.SoundSystem.PlayCue("Elmevo_TripleBeamEnd", xOwner.xTransform.v2Pos);
            }
        }
        /// <summary>
        /// Replaces a meta queue made up only of laugh-and-swipe intro actions with a single
        /// 15-tick global wait. Any other queue is left untouched.
        /// </summary>
        public void PrunePhaseTwoAfterDefeat()
        {
            // An empty queue returns here, so it is not turned into a wait.
            if(lenMetaActionQueue.Count == 0)
            {
                return;
            }
            bool bAllSmall = true;
            for (int i = 0; i < lenMetaActionQueue.Count; i++)
            {
                // The test relies on enum ordering: every action whose value lies in the inclusive
                // range from Small_LaughAndSwipe_Intro to Small_LaughAndSwipe_IntroChange counts
                // as small. One action outside that range keeps the whole queue.
                if(lenMetaActionQueue[i] < Action.Small_LaughAndSwipe_Intro || lenMetaActionQueue[i] > Action.Small_LaughAndSwipe_IntroChange)
                {
                    bAllSmall = false;
                }
            }
            if(bAllSmall)
            {
                lenMetaActionQueue.Clear();
                lenMetaActionQueue.Add(Action.Meta_Global_Wait15);
            }
         
        }
        /// <summary>
        /// Unregisters the overlay render components stored under "SwipeSpaceRC1" through
        /// "SwipeSpaceRC5" and skips any number that is absent. The keys stay in xVariables after
        /// their components are unregistered.
        /// </summary>
        public void CleanUpSpaceOverlays()
        {
            for (int i = 1; i <= 5; i++)
            {
                if (xVariables.ContainsKey("SwipeSpaceRC" + i))
                {
                    var rc = (RenderComponent)xVariables["SwipeSpaceRC" + i];
                    rc.Unregister();
                }
            }
        }
        /// <summary>
        /// Handles the final defeat. It ends the run, protects the players, whitens the boss,
        /// silences the audio, marks every phase done and moves to phase 4. Clients are then told
        /// through instruction 45.
        /// </summary>
        public void DefeatPhaseThree()
        {
            xVariables["Phase3Done"] = true;
            // Finish code 5 is recorded only in a live roguelike run, never during a replay or
            // arena practice.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike && CAS.PlayingReplay == null && !CAS.RogueLikeSession.bInArenaPractice)
            {
                CAS.RogueLikeSession.byRunFinishCode = 5;
            }
            CAS.SoundSystem.RegisterAsPausable(CAS.SoundSystem.PlayTrackableInterfaceCue("Elmevo_DeathStage3"));
            // Every player loses combat colliders, has effects cleared and is made death immune,
            // so nothing still in flight can hurt or kill them during the death sequence.
            foreach (PlayerView i in Program.game.dixPlayers.Values)
            {
                i.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                i.xEntity.xBaseStats.ClearEffects();
                i.xEntity.xBaseStats.bDeathImmune = true;
            }
            (xOwner.xRenderComponent as GoddessRenderComponent).LerpToPalette(GoddessRenderComponent.WhitePalette, 90);

            Program.game.xStateMaster.iPauseFor = 60;
            Program.game.xStateMaster.iPauseFor = 20;
            (xOwner.xRenderComponent as GoddessRenderComponent).fHairSpeed = 0;
            ((xOwner as Boss).xHPRenderComponent as ElmevoHPRenderComponent).iNewVersionEnterCounter = 1;
            
            // Song and sound effects are stopped after the stage-three death cue has been started
            // and registered as pausable.
            CAS.SoundSystem.StopSong();
            CAS.SoundSystem.StopAllSounds();
            xVariables["Phase3Done"] = true;
            xVariables["Phase2Done"] = true;
            xVariables["Phase1Done"] = true;
            // Phase 4 lies past every phase check in this class: the whiteness flash in
            // ExplodeElmevo needs a phase below 2, and the laser end effect switches at 3.
            iCurrentPhase = 4;
            iCounter = 0;
            // Keeps the boss updating while a cutscene runs, so the death sequence can advance.
            xOwner.bUpdateInCutscene = true;
            // Instruction 45 lets clients replay the same defeat steps locally.
            SendClientInstruction(45);
        }
        /// <summary>
        /// Undoes EnterZaWarudo: animations resume, cloud spells are re-enabled, regular updates
        /// restart and players are unlocked. Time warp is set to exactly 1 for every animated
        /// component rather than restored to earlier values.
        /// </summary>
        public void ExitZaWarudo()
        {
            
            foreach (var i in Program.game.xRenderMaster.lxSortedRenderComponents)
            {
                if (i is AnimatedRenderComponent)
                {
                    (i as AnimatedRenderComponent).fAnimationTimeWarp = 1f;
                }
            }
            foreach (var i in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (i is _Spells_CloudInstance)
                {
                    (i as _Spells_CloudInstance).bDisabled = false;
                }
            }
            // Clearing the whole list drops every forced entry, not only the boss that
            // EnterZaWarudo added.
            Program.game.xEntityMaster.lxForcedUpdateList.Clear();
            Program.game.xEntityMaster.bHaltRegularUpdates = false;
            foreach (var i in Program.game.dixPlayers.Values)
            {
                i.xEntity.ExitLockedState();
            }
        }
        /// <summary>
        /// Freezes the world around the boss. The boss is added to the forced update list before
        /// regular updates are halted, so it keeps running while everything else stops. Each call
        /// needs a matching ExitZaWarudo.
        /// </summary>
        public void EnterZaWarudo()
        {
            Program.game.xEntityMaster.lxForcedUpdateList.Add(xOwner);
            Program.game.xEntityMaster.bHaltRegularUpdates = true;
            // A time warp of 0 holds every sorted animated component on its current frame.
            foreach (var i in Program.game.xRenderMaster.lxSortedRenderComponents)
            {
                if (i is AnimatedRenderComponent)
                {
                    (i as AnimatedRenderComponent).fAnimationTimeWarp = 0;
                }
            }
            // Cloud spell instances are disabled so they don't act while time is stopped.
            foreach (var i in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (i is _Spells_CloudInstance)
                {
                    (i as _Spells_CloudInstance).bDisabled = true;
                }
            }
            Program.game.xEntityMaster.bHaltRegularUpdates = true;
            foreach (var i in Program.game.dixPlayers.Values)
            { 
                i.xEntity.EnterLockedState();
            }
        }
        /// <summary>
        /// Plays the boss's death burst. It spawns two particle explosions, adds a white screen
        /// flash in early phases, makes the boss untargetable, and breaks its sprite apart with two
        /// pixel-explosion watchers.
        /// </summary>
        public void ExplodeElmevo()
        {
            // An active animation id of 1000 or more is treated as phase three. That adds 10
            // particles to each explosion: 30 becomes 40 in the first and 40 becomes 50 in the
            // second.
            bool bPhase3 = xOwner.xRenderComponent.iActiveAnimation >= 1000;
            Program.game._EffectMaster_CreateParticleExplosion(xOwner.xTransform.v2Pos + new Vector2(0, -15),
                new List<SoG.SortedAnimated.SortedAnimatedEffects>() { SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium, SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig },
                    30 + (bPhase3 ? 10 : 0), 0, 0, 1f, 3f, 0.95f,
                    45, 8, RenderMaster.SubRenderLayer.Unregistered);
            // The flash only happens while iCurrentPhase is 0 or 1. A 640 by 360 white rectangle
            // is drawn above everything and faded out by a watcher over 20.
            if(iCurrentPhase < 2)
            {
                RectangleRenderComponent whiteness = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.White);
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(whiteness);
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(whiteness, 20, 0.37f), true);
            }
            // Turning off combat colliders and targeting first means the dissolving boss can no
            // longer be hit.
            MakeUntargetable();
            Watchers.FadeAwayInPixelExplosion fadeAwayInPixelExplosion = new FadeAwayInPixelExplosion(xOwner.xRenderComponent, 0, 9.5f, 0.94f, 5, 15, false);
            fadeAwayInPixelExplosion.bUseLegacy = true;
            // Adds seven consecutive effect ids starting at 15189 as the pieces the sprite breaks
            // into.
            for (int i = 0; i < 7; i++)
            {
                fadeAwayInPixelExplosion.lenEffects.Add((SortedAnimated.SortedAnimatedEffects)(15189 + i));
            }
            // This explosion reuses the watcher's seven-effect list, so it scatters the same
            // pieces as the dissolving sprite.
            Program.game._EffectMaster_CreateParticleExplosion(
                xOwner.xTransform.v2Pos + new Vector2(0, -15),
                fadeAwayInPixelExplosion.lenEffects,
                40 + (bPhase3 ? 10 : 0), 0, 0, 1f, 4.0f, 0.95f,
                120, 8, RenderMaster.SubRenderLayer.Unregistered);
            fadeAwayInPixelExplosion.fOverrideAppearChance = 0.25f;
            fadeAwayInPixelExplosion.iFadeOutAt = 120;
            // The direction runs from the local player to the boss, so fragments fly away from the
            // local player's viewpoint.
            fadeAwayInPixelExplosion.v2OverrideDirection = Utility.Normalize(xOwner.xTransform.v2Pos - CAS.LocalPlayer.xEntity.xTransform.v2Pos);
            // The phase-three sprite uses a lower appear chance, 0.08 instead of 0.25, so fewer
            // fragments spawn.
            if (xOwner.xRenderComponent.iActiveAnimation >= 1000)
            {
                fadeAwayInPixelExplosion.fOverrideAppearChance = 0.08f;
            }
            Program.game._EntityMaster_AddWatcher(fadeAwayInPixelExplosion, true);

            // The second watcher reuses the same render component with lower speed and decay, 4.5
            // and 0.92 instead of 9.5 and 0.94, giving a slower inner layer of fragments.
            fadeAwayInPixelExplosion = new FadeAwayInPixelExplosion(xOwner.xRenderComponent, 0, 4.5f, 0.92f, 5, 15, false);
            fadeAwayInPixelExplosion.bUseLegacy = true;
            for (int i = 0; i < 7; i++)
            {
                fadeAwayInPixelExplosion.lenEffects.Add((SortedAnimated.SortedAnimatedEffects)(15189 + i));
            }
            fadeAwayInPixelExplosion.fOverrideAppearChance = 0.25f;
            fadeAwayInPixelExplosion.iFadeOutAt = 120;
            fadeAwayInPixelExplosion.v2OverrideDirection = Utility.Normalize(xOwner.xTransform.v2Pos - CAS.LocalPlayer.xEntity.xTransform.v2Pos);
            if (xOwner.xRenderComponent.iActiveAnimation >= 1000)
            {
                fadeAwayInPixelExplosion.fOverrideAppearChance = 0.08f;
            }
            Program.game._EntityMaster_AddWatcher(fadeAwayInPixelExplosion, true);
        }

        /// <summary>
        /// Stops every ongoing boss activity before a cutscene. It empties all three action queues,
        /// ends the combo and clears effects. It then finishes or removes each effect, laser, fan,
        /// wing, melee phase and sword held in xVariables, and finally destroys spell instances.
        /// Each item is handled only if its key is present, so the method can run at any point in
        /// the fight.
        /// </summary>
        public void CancelAbsolutelyEverything()
        {
            lenActionQueue.Clear();
            lenActionGroupQueue.Clear();
            lenMetaActionQueue.Clear();
            xOwner.xBaseStats.ClearEffects();
            xOwner.xRenderComponent.ClearEffect();
            xOwner.ComboEnd(10);
            if (xVariables.ContainsKey("Shadow"))
            {
                (xVariables["Shadow"] as RenderComponent).Unregister();
            }
            // Switching the ball effects to animation 2 lets them play out rather than vanishing.
            // The ball effect and overlay keys are not removed here.
            if (xVariables.ContainsKey("LaserBallEffect"))
            {
                var eff = (SortedAnimated)xVariables["LaserBallEffect"];
                eff.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }

            // Checks the numbered ball effects "LaserBallEffect0" and "LaserBallEffect1" as well
            // as the unnumbered one above.
            for (int i = 0; i < 2; i++)
            {
                if (xVariables.ContainsKey("LaserBallEffect" + i))
                {
                    var eff = (SortedAnimated)xVariables["LaserBallEffect" + i];
                    eff.xRenderComponent.AsAnimated().SwitchAnimation(2);
                }
            }
            if (xVariables.ContainsKey("CentralLaser_BallEffect"))
            {
                var eff = (SortedAnimated)xVariables["CentralLaser_BallEffect"];
                eff.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }
            if (xVariables.ContainsKey("LaserOverlay"))
            {
                var eff = (OverlayRenderComponent)xVariables["LaserOverlay"];
                eff.Unregister();
            }
            CleanUpSpaceOverlays();
            xVariables.Remove("EasyModifyNext");
            // Fan states are kept but forced to 3 with their counters reset to 0, rather than
            // removed.
            if (xVariables.ContainsKey("BendingFanState"))
            {
                xVariables["BendingFanCounter"] = 0;
                xVariables["BendingFanState"] = 3;
            }
            if (xVariables.ContainsKey("StraightFanState"))
            {
                xVariables["StraightFanCounter"] = 0;
                xVariables["StraightFanState"] = 3;
            }
            // The wing effect is flagged for destruction and its key removed, so a later call
            // skips it.
            if (xVariables.ContainsKey("WingEffect"))
            {
                var iVariant = (int)xVariables["WingFlapCounter"];
                iVariant++;
                var xvfx = (SortedAnimated)xVariables["WingEffect"];
                xvfx.bToBeDestroyed = true;
                xVariables.Remove("WingEffect");
            }
            if (xVariables.ContainsKey("CentralLaser_Beams"))
            {
                var beams = (List<ArbitraryLaser>)xVariables["CentralLaser_LaserBeams"];
                // Beams at state 2 or below are put in state 2, with firing time set one past
                // their current counter. Beams already beyond state 2 are left as they are.
                for (int i = 0; i < beams.Count; i++)
                {
                    if (beams[i].iState <= 2)
                    {
                        beams[i].iState = 2;
                        beams[i].iLaserFiringTime = beams[i].iCounter + 1;

                    }

                }
                xVariables.Remove("CentralLaser_Beams");

            }

            AttackPhase xAP;
            // An in-progress melee attack phase unregisters whatever it currently has active.
            if(xVariables.TryGet("MeleeAP", out xAP))
            {
                xAP.UnregisterCurrent();
            }

            if (xVariables.ContainsKey("SwordList"))
            {
                var swordList = (List<SwordSpawningDalbedexWaves>)xVariables["SwordList"];
                for (int i = 0; i < swordList.Count; i++)
                {
                    // Each sword effect fades out over 8 through a watcher. The list is then
                    // emptied so the swords are not handled again.
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(swordList[i].xSwordEffect.xRenderComponent, 8, swordList[i].xSwordEffect));
                }
                swordList.Clear();
            }
            Program.game._EntityMaster_DestroyAllSpellInstances("Cutscene");
        }

        
        /// <summary>
        /// Fires two parallel lasers from points to either side of the boss at offsets (-20,-71)
        /// and (21,-71). Both share one angle. Each laser builds up for 50 ticks and has a firing
        /// time of 10000. Damage is 100 plus the boss's base ATK, with 0.7 armor penetration.
        /// </summary>
        public void FireFaceLaser(bool bStartFromRight)
        {
            if (bStartFromRight)
            {
                // The "BFLF_OnRight" flag records the starting side for code that reads it later;
                // it is removed when firing from the left.
                xVariables["BFLF_OnRight"] = true;
            }
            else
            {
                xVariables.Remove("BFLF_OnRight");
            }
            // The starting angle is 2π/32, which is π/16 or about 0.196 radians. Starting from the
            // left mirrors it to π − π/16 = 15π/16, about 2.945 radians. "BLFL_StartRadian" always
            // receives the unmirrored π/16.
            int iBuildUpTime = 50; float fMaxAngle = (float)Math.PI * 2f / 32f;
            xVariables["BLFL_StartRadian"] = fMaxAngle;
            if (!bStartFromRight)
            {
                fMaxAngle = (float)Math.PI - fMaxAngle;
            }
  
            for (int i = 0; i < 2; i++)
            {
                Vector2 v2LaserOrigin;
                if (i == 0)
                {
                    v2LaserOrigin = xOwner.xTransform.v2Pos + new Vector2(-20, -71);
                }
                else
                {
                    v2LaserOrigin = xOwner.xTransform.v2Pos + new Vector2(21, -71);
                }
                float fRadians = fMaxAngle;
                ArbitraryLaser xLaser = new ArbitraryLaser();
                xLaser.xOwner = this.xOwner;
                var v2Radians = Utility.RadiansToVector2(fRadians);
                // Each beam starts 3 units out along its direction and is aimed 600 units away.
                xLaser.v2Origin = v2LaserOrigin + v2Radians * 3f;
                xLaser.v2Target = v2LaserOrigin + v2Radians * 600.0f;
                xLaser.ibitColliderLayerForAttackPhase = 1;
                xLaser.enEffectAtLaserEnd = SoG.SortedAnimated.SortedAnimatedEffects.None;
                xLaser.sPlayImpactSound = "";
                xLaser.iImpactSoundCooldown = 110;
                xLaser.sPlaySoundOnFire = "BossFlower_SolarBeamStart";
                xLaser.sPlayLoopSound = "BossFlower_SolarBeamLoop";
                // Below phase 3 the laser end shows winter orb particles; from phase 3 on it shows
                // mirror streaks.
                xLaser.enEffectAtLaserEnd = iCurrentPhase < 3 ? SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium : SortedAnimated.SortedAnimatedEffects.Particle_MirrorStreakA;
                xLaser.enSpreadEffectBeforeLaserFire = SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterB_Heart;
                xLaser.xFiringLaserStyle = new ArbitraryLaser.LaserStyle(15, 13, colLaserEdges, colLaserCenter);
                xLaser.iDisappearCompleteAt = 10;
                xLaser.iLaserFiringTime = 10000;
                xLaser.iBuildupEndAt = iBuildUpTime;
                xLaser.iCameraShake = 0;
                xLaser.fStartupEffects_MinDistance = 10f;
                xLaser.fStartupEffects_MaxDistance = 25f;
                xLaser.bAboveSorted = false;
                xLaser.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig);
                xLaser.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium);
                xLaser.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall);
                xLaser.xAttackStats = new AttackStats();
                xLaser.xAttackStats.iBreakingPower = 9;
                xLaser.xAttackStats.fKnockBack = 35;
                xLaser.xAttackStats.bForceShortStunTime = true;
                // Side knockback pushes along the beam direction at 0.7 of its length.
                xLaser.xAttackStats.v2SideKnockbackOverride = v2Radians * 0.7f;
                xLaser.xAttackStats.iBaseDamage = 100 + this.xOwner.xBaseStats.iBaseATK;
                xLaser.xAttackStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                xLaser.xAttackStats.enAttackElement = AttackStats.Element.Neutral;
                xLaser.xAttackStats.enAttackType = AttackStats.Type.Magical;
                xLaser.xAttackStats.bKnockbackShieldRedistribution = false;
                xLaser.xAttackStats.bNonDamaging = this.xOwner.bNonDamaging;
                xLaser.xAttackStats.fArmorPenetration = 0.7f;
                Program.game._EntityMaster_AddWatcher(xLaser);
                // The first laser goes to "BLFL_LeftLaser" and the second to "BLFL_RightLaser".
                // This replaces any pair stored by FireButterflyHandLaser.
                if (i == 0)
                {
                    xVariables["BLFL_LeftLaser"] = xLaser;
                }
                else
                {
                    xVariables["BLFL_RightLaser"] = xLaser;
                }
            }
        }
        /// <summary>
        /// Works like FireFaceLaser, but the two beams start 18 units above the hands stored under
        /// "LeftHand" and "RightHand". They begin 7 units along the direction rather than 3. No
        /// fire or loop sound, impact cooldown, armor penetration or phase-based end effect is set.
        /// </summary>
        public void FireButterflyHandLaser(bool bStartFromRight)
        {
            var xLeftHand = (ElmevoHandAI)xVariables["LeftHand"];
            var xRightHand = (ElmevoHandAI)xVariables["RightHand"];
            if(bStartFromRight)
            {
                xVariables["BFLF_OnRight"] = true;
            }
            else
            {
                xVariables.Remove("BFLF_OnRight");
            }
            int iBuildUpTime = 50; float fMaxAngle = (float)Math.PI * 2f/32f;
            // Stores the same unmirrored start angle of π/16 as the face laser. The left-side
            // start is mirrored to 15π/16 as well.
            xVariables["BLFL_StartRadian"] = fMaxAngle;
            if (!bStartFromRight)
            {
                fMaxAngle = (float)Math.PI - fMaxAngle;
            }


            for (int i = 0; i < 2; i++)
            {
                Vector2 v2LaserOrigin;
                if (i == 0)
                {
                    v2LaserOrigin = xLeftHand.xOwner.xTransform.v2Pos + new Vector2(0, -18);
                }
                else
                {
                    v2LaserOrigin = xRightHand.xOwner.xTransform.v2Pos + new Vector2(0, -18);
                }
                float fRadians = fMaxAngle;
                ArbitraryLaser xLaser = new ArbitraryLaser();
                xLaser.xOwner = this.xOwner;
                var v2Radians = Utility.RadiansToVector2(fRadians);
                xLaser.v2Origin = v2LaserOrigin + v2Radians * 7f;
                xLaser.v2Target = v2LaserOrigin + v2Radians * 600.0f;
                xLaser.ibitColliderLayerForAttackPhase = 1;
                xLaser.enEffectAtLaserEnd = SoG.SortedAnimated.SortedAnimatedEffects.None;
                xLaser.sPlayImpactSound = "";
                xLaser.enSpreadEffectBeforeLaserFire = SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterB_Heart;
                xLaser.xFiringLaserStyle = new ArbitraryLaser.LaserStyle(15, 13, colLaserEdges, colLaserCenter);
                xLaser.iDisappearCompleteAt = 10;
                xLaser.iLaserFiringTime = 10000;
                xLaser.iBuildupEndAt = iBuildUpTime;
                xLaser.iCameraShake = 0;
                xLaser.fStartupEffects_MinDistance = 10f;
                xLaser.fStartupEffects_MaxDistance = 25f;
                xLaser.bAboveSorted = false;
                xLaser.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig);
                xLaser.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium);
                xLaser.lenStartupEffects.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall);
                xLaser.xAttackStats = new AttackStats();
                xLaser.xAttackStats.iBreakingPower = 9;
                xLaser.xAttackStats.fKnockBack = 35;
                xLaser.xAttackStats.bForceShortStunTime = true;
                xLaser.xAttackStats.v2SideKnockbackOverride = v2Radians * 0.7f;
                xLaser.xAttackStats.iBaseDamage = 100 + this.xOwner.xBaseStats.iBaseATK;
                xLaser.xAttackStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                xLaser.xAttackStats.enAttackElement = AttackStats.Element.Neutral;
                xLaser.xAttackStats.enAttackType = AttackStats.Type.Magical;
                xLaser.xAttackStats.bKnockbackShieldRedistribution = false;
                xLaser.xAttackStats.bNonDamaging = this.xOwner.bNonDamaging;
                Program.game._EntityMaster_AddWatcher(xLaser);
                if (i == 0)
                {
                    xVariables["BLFL_LeftLaser"] = xLaser;
                }
                else
                {
                    xVariables["BLFL_RightLaser"] = xLaser;
                }
            }
        }
        /// <summary>
        /// Registers a hand with the boss. Its index is the count before adding, so hands are
        /// numbered 0, 1, 2 in the order added. Left hands take animation 3000 and right hands
        /// 3001.
        /// </summary>
        public void AddHand(ElmevoHandAI xHand, bool bIsLeft)
        {
            xHand.iHandIndex = lxHandsALL.Count;
            xHand.xElmevoAI = this;
            lxHandsALL.Add(xHand);
            if (bIsLeft)
            {
                lxHandsLeft.Add(xHand);
                xHand.xOwner.xRenderComponent.SwitchAnimation(3000);
            }
            else
            {
                lxHandsRight.Add(xHand);
                xHand.xOwner.xRenderComponent.SwitchAnimation(3001);
            }
            xHand.recHomeRectangle = recHomeRectangle;
            // Damage dealt to the hand is redirected to the boss's stats. ATK and DEF are copied
            // once, so later changes to the boss's values do not reach the hand.
            xHand.xOwner.xBaseStats.xDealDamageToThisInstead = xOwner.xBaseStats;
            xHand.xOwner.xBaseStats.iBaseATK = xOwner.xBaseStats.iBaseATK;
            xHand.xOwner.xBaseStats.iBaseDEF = xOwner.xBaseStats.iBaseDEF;
        }
        /// <summary>
        /// Finds the rest slot for a hand by ranking it by height among hands on its own side. Any
        /// hand not in the left list is treated as a right hand. For example, left hands at Y 50,
        /// 80 and 120 give the hand at Y 80 one hand above it. So iPos is 1, and the resting
        /// position of the second hand in the left list is returned. Hands with equal Y share a
        /// rank.
        /// </summary>
        public Vector2 GetAdaptedRestingPositionOfHand(ElmevoHandAI xHand)
        {
            List<ElmevoHandAI> xRelevantHands = lxHandsLeft.Contains(xHand) ? lxHandsLeft : lxHandsRight;
            int iPos = 0;
            for (int i = 0; i < xRelevantHands.Count; i++)
            {
                if (xRelevantHands[i].xOwner.xTransform.v2Pos.Y < xHand.xOwner.xTransform.v2Pos.Y)
                {
                    iPos++;
                }
            }
            return xRelevantHands[iPos].v2DefaultRestingPos;
        }
        /// <summary>
        /// Returns true only when every registered hand is in the Chillin action. It also returns
        /// true when no hands are registered.
        /// </summary>
        public bool AreAllHandsIdling()
        {
            foreach (var i in lxHandsALL)
            {
                if (i.enCurrentAction != ElmevoHandAI.Action.Chillin)
                {
                    return false;
                }
            }
            return true;
        }
		/// <summary>
		/// Starts the taunt that waits for a counter strike, switches the boss to animation 100,
		/// and sends instruction 3 so clients show the same.
		/// </summary>
		public void SetUpCounterStrike()
		{
			this.ChangeAction(Action.Small_LaughingTaunt);
			xOwner.xRenderComponent.SwitchAnimation(100);
			SendClientInstruction(3);
		}

		/// <summary>
		/// Launches the counter strike against the actor that attacked. The server first sends
		/// message 12 with the target actor and attack direction. Every role then switches to the
		/// counter-attack action with its counter reset.
		/// </summary>
		public void TriggerCounterStrike(WorldActor xTargetActor, byte byAttackDir)
		{
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				var outmessage = CreateMessage(false);
				outmessage.Write((byte)12);
				Program.game._EntityMaster_WriteActor(outmessage, xTargetActor);
				outmessage.Write(byAttackDir);
				SendMessage(outmessage);
			}
			this.ChangeAction(Action.Small_LaughingTaunt_CounterAttack);
			this.iCounter = 0;
			byCounterStrikeDir = (byte)((byAttackDir + 2) % 4);
			byCounterStrikeDir = byAttackDir;
			xCounterStrikeTarget = xTargetActor;
			// Combat colliders are set inactive, so the boss cannot be hit during the counter.
			xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Combat, CollisionComponent.ColliderProperty.Inactive);

                // A shadow-clone cloud and a ghost image mark the spot, and alpha 0 hides the boss
                // itself.
                Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv1));
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                xOwner.xRenderComponent.fAlpha = 0;
        }
        /// <summary>
        /// Removes the boss from combat by deactivating its combat colliders, marking it
        /// untargetable and making damage against it ineffective. MakeTargetable reverses all
        /// three.
        /// </summary>
        public void MakeUntargetable()
        {
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xBaseStats.bUntargetable = true;
            xOwner.xBaseStats.bDamageIneffective = true;
        }
        public void MakeTargetable()
        {
            xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xBaseStats.bUntargetable = false;
            xOwner.xBaseStats.bDamageIneffective = false;
        }

        /// <summary>
        /// Spawns one flying debris piece at a position. Variant 2 uses DebrisC, variant 1 uses
        /// DebrisB, and any other value, including 0, uses DebrisA. A variant of -1 picks 0, 1 or 2
        /// from the visual random generator, so gameplay randomness is not consumed.
        /// </summary>
        public static void CreateDebris(Vector2 v2Position, int iVariant = -1)
        {
            if (iVariant == -1)
            {
                iVariant = CAS.RandomInVisual.Next(3);
            }
            // The piece starts 3 velocity lengths from the given position in a random direction
            // and keeps moving along that velocity.
            Vector2 v2Velocity = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
            Vector2 v2SpawnPos = v2Position + v2Velocity * 3;
            SortedAnimated xPiece;
            // DebrisC triggers its particle burst at frame 13; the other two variants trigger at
            // frame 9.
            if (iVariant == 2)
            {
                var xAnimation = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Particle/Debris/DebrisC"),
                    new Vector2(6, 32), 4, 15, 12, 35, 0, 0, 16, Animation.LoopSettings.Reset, Animation.CancelOptions.CantCancel, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 13),
                    new AnimInsEvent(AnimInsEvent.EventType.ParticleBurst, 0)));
                xPiece = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2SpawnPos, xAnimation, v2Velocity));
                // Turning off destroy-at-end leaves the piece in the world after its animation
                // ends. Each branch returns right after spawning, so only one piece is made per
                // call.
                xPiece.bDestroyAtEnd = false;
                return;
            }
            if (iVariant == 1)
            {
                var xAnimation = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Particle/Debris/DebrisB"),
                    new Vector2(4, 24), 4, 11, 9, 26, 0, 0, 16, Animation.LoopSettings.Reset, Animation.CancelOptions.CantCancel, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 9),
                    new AnimInsEvent(AnimInsEvent.EventType.ParticleBurst, 0)));
                xPiece = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2SpawnPos, xAnimation, v2Velocity));
                xPiece.bDestroyAtEnd = false;
                return;
            }
            {
                var xAnimation = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Particle/Debris/DebrisA"),
                    new Vector2(4, 17), 4, 11, 9, 20, 0, 0, 16, Animation.LoopSettings.Reset, Animation.CancelOptions.CantCancel, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 9),
                    new AnimInsEvent(AnimInsEvent.EventType.ParticleBurst, 0)));
                xPiece = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2SpawnPos, xAnimation, v2Velocity));
                xPiece.bDestroyAtEnd = false;
                return;
            }

        }
    }
}

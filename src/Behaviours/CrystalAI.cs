/*
 * Runs one crystal enemy as a state machine whose color picks its role: blue crystals shield
 * another enemy by way of a projectile, green crystals link to another green crystal with a
 * damaging beam, and purple crystals drop a slowing force field near a target. OnUpdate moves
 * enCurrentAction along once per tick, timed by iCounter and the countdown iNextHardUpdate.
 * Animation callbacks mark the moments a beam really starts firing, a shield projectile launches,
 * or everything is interrupted. Crystals read and write each other's fields directly, for example
 * a beaming crystal sets its partner to ReceivingBeam, and teardown scans the enemy list for other
 * beams aimed at the same crystal. Clients copy the visuals from numbered SendClientInstruction
 * messages and from a tag-plus-ID pair written at join by WriteNetworkInstanceInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Behaviours
{
    /// <summary>
    /// Behaviour bound to one enemy, xOwner, from the constructor. Every other crystal is reached
    /// through the game's enemy list by casting the xBehaviour of each Guardian-type enemy to
    /// CrystalAI.
    /// </summary>
    public class CrystalAI : EnemyBehaviour
    {
        /// <summary>
        /// Phases of the state machine. ChooseColor and Chillin are the idle phases that OnUpdate
        /// uses to pick the next action. The Startup phases wait for an animation event or a
        /// spawned object before the matching Active or Firing phase begins.
        /// </summary>
        public enum CrystalAction
        {
            ChooseColor,
            Chillin,
            Walkin,
            BeamStartup,
            BeamFiring,
            ReceivingBeam,
            ColorChange_Blue,
            ColorChange_Green,
            ColorChange_Purple,
            Shield_Startup,
            Shield_Active,
            Slow_Startup,
            Slow_Active,
        }
        /// <summary>
        /// The role of the crystal. ChangeColors maps the codes 0, 1 and 2 to Blue, Green and
        /// Purple in that order.
        /// </summary>
        public enum CrystalColor
        {
            Blue, Green, Purple
        }

        /// <summary>
        /// Tick counter, incremented once per OnUpdate and reset to 0 at most points where the
        /// crystal goes back to ChooseColor. It times the idle decisions, the beam timeout and the
        /// wander cycles.
        /// </summary>
        int iCounter;
        /// <summary>
        /// Countdown, decremented once per OnUpdate. ChangeColors sets it to 24, the green partner
        /// scan reloads it to 60 between tries, and the beam paths set it to 400 or 0.
        /// </summary>
        int iNextHardUpdate;
        public float fCurrentRotation;

        /// <summary>
        /// On the host it stays false until some target comes within 400 units, and the crystal
        /// does nothing until then. On a client it records that the state read from the network at
        /// join has been applied.
        /// </summary>
        bool bInited;
        float fHeightDif;

        public float fFurthestAllowedDistance = 200f;
        float fMinAttackDistance = 20f;

        /// <summary>
        /// Beam phase counter. It rises to 6 and holds there while the beam fires. Setting it to 7,
        /// through the timeout or instruction 4, lets it rise again, and when it reaches 12 the
        /// beam ends.
        /// </summary>
        int iBeamCounter;
        /// <summary>
        /// Ticks since CreateSlow, counted through both Slow_Startup and Slow_Active. The field is
        /// removed at 400.
        /// </summary>
        int iSlowCounter;

        int fRotDir = 1;
        public int iLastOffensiveAction = -300;

        /// <summary>
        /// Partner green crystal that this one beams to, or null when no beam is set up. StartBeam
        /// sets it on the host and instruction 2 or the join data sets it on a client.
        /// </summary>
        CrystalAI xConnectedBeamCrystal;
        Vector2 v2TargetPos = Vector2.Zero;
        float fTargetDistance = 150f;
        /// <summary>
        /// Visual beam that runs between this owner and the partner's owner. It is faded, not
        /// destroyed, when the beam ends.
        /// </summary>
        SoG.Effect_Beam xBeamEffect;

        /// <summary>
        /// Effect drawn on the shielded enemy. InterruptAll switches it to animation 2 rather than
        /// removing it.
        /// </summary>
        SoG.SortedAnimated xShieldEffect;
        /// <summary>
        /// Enemy picked for shielding. ProjectileHit sets its bUltimateGuard and InterruptAll
        /// clears it. ShieldedByAnotherCrystal reads this field on every crystal so that one enemy
        /// is not picked twice.
        /// </summary>
        SoG.Enemy xShieldedEnemy;
        SoG.SortedAnimated xColorChangeEffect;
        /// <summary>
        /// Spark effect spawned off-screen at (-100, -100) when a beam starts firing and flagged
        /// for destruction when the beam ends.
        /// </summary>
        SoG.SortedAnimated xSparkMos;

        /// <summary>
        /// Force field made by CreateSlow, or null when there is none.
        /// </summary>
        SoG.CrystalForceField xSlowThingy;

        /// <summary>
        /// Handle of the looping beam cue. When it is non-null the loop is playing, and
        /// StopBeamSound uses that to decide whether to play the end cue.
        /// </summary>
        SoG.SoundSystem.CueWrapper xBeamSoundWrapper;

        public CrystalColor enCrystalColor = CrystalColor.Green;
        public CrystalAction enCurrentAction;
        /// <summary>
        /// Set on the receiving crystal by StartBeam and cleared by SourceBeamShutDown once no beam
        /// still points at it.
        /// </summary>
        public bool bIsTargetedByCrystal;

        /// <summary>
        /// Per-NPC beam cooldown in firing ticks. A hit stores 20, each BeamFiring update lowers it
        /// by 1, and the entry is removed at 0, so the same NPC can be hit again after 20 ticks.
        /// </summary>
        Dictionary<SoG.NPC, int> dxiNPCHitByBeam = new Dictionary<SoG.NPC, int>();

        /// <summary>
        /// Ticks of hit stun, set to 240 by OnHitByAttack and lowered by 1 per update. Wandering in
        /// Slow_Active and Shield_Active pauses while it is above 0.
        /// </summary>
        public int iInHitStun;

        /// <summary>
        /// Set at death. OnUpdate returns at once when it is set, and a partner still in
        /// BeamStartup drops its link when it sees it.
        /// </summary>
        bool bGonnaDie;

        public CrystalAI(SoG.Enemy xEnemy)
        {
            xOwner = xEnemy;
        }
        /// <summary>
        /// Stops any loop still running before a new one starts, so each crystal holds at most one
        /// beam cue.
        /// </summary>
        void StartBeamSound()
        {
            if (xBeamSoundWrapper != null)
                xBeamSoundWrapper.Stop();
            xBeamSoundWrapper = SoG.Program.game.xSoundSystem.PlayCue("Guardian_LaserBeamMid", xOwner);
        }
        /// <summary>
        /// Plays the end cue only when a loop was running and then clears the handle, so a second
        /// call in a row plays nothing.
        /// </summary>
        void StopBeamSound()
        {
            if (xBeamSoundWrapper != null)
            {
                xBeamSoundWrapper.Stop();
                xBeamSoundWrapper = null;
                SoG.Program.game.xSoundSystem.PlayCue("Guardian_LaserBeamEnd", xOwner, true);
            }
        }
        /// <summary>
        /// Tears down every effect this crystal keeps up: beam sound, shield flag and effect, slow
        /// field, spark and beam link. enCurrentAction is left as it is.
        /// </summary>
        void InterruptAll()
        {
            StopBeamSound();
            if (xShieldedEnemy != null)
            {
                xShieldedEnemy.xBaseStats.bUltimateGuard = false;
                xShieldedEnemy = null;
            }
            // The shield effect is told to play animation 2 and is not removed here.
            if (xShieldEffect != null)
                (xShieldEffect.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(2, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            if (xSlowThingy != null)
                xSlowThingy.Disable();
            if (xSparkMos != null)
                xSparkMos.bToBeDestroyed = true;
            if (xConnectedBeamCrystal != null)
            {
                CrystalAI xCrystalAI = xConnectedBeamCrystal;
                // The link is cleared before the scan below, so this crystal does not count itself
                // as a green crystal that still beams into the partner.
                xConnectedBeamCrystal = null;

                //Find out if any have him in their beam, if not source turn off beam...
                bool bFound = false;
                // Looks for any other green crystal still linked to the old partner. The partner
                // is reset only when none is found, which keeps it receiving when a second beam
                // still ends on it.
                foreach (SoG.Enemy xEn in SoG.Program.GetTheGame().dixEnemyList.Values)
                {
                    if (xEn.enType == SoG.EnemyCodex.EnemyTypes.Guardian)
                    {
                        CrystalAI xBehv = xEn.xBehaviour as CrystalAI;
                        if (xBehv.enCrystalColor == CrystalColor.Green && xBehv.xConnectedBeamCrystal == xCrystalAI)
                        {
                            bFound = true;
                            break;
                        }
                    }
                }
                if (!bFound)
                    xCrystalAI.SourceBeamShutDown();
            }
        }
        /// <summary>
        /// bGonnaDie is set first so that OnUpdate stops and partners in BeamStartup let go. Then
        /// the effects are torn down, the combat colliders are switched off and death animation
        /// 10002 starts.
        /// </summary>
        public override void OnDeathOverride(SoG.AttackPhase xKillingAP)
        {
            bGonnaDie = true;
            InterruptAll();
            xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
            xOwner.xRenderComponent.SwitchAnimation(10002, SoG.Animation.CancelOptions.IgnoreIfPlaying);                
        }

        /// <summary>
        /// Spawns a hit spark at the point of impact only when the hit was not blocked by a shield
        /// and effects are on.
        /// </summary>
        public override void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
            {
                if (SoG.Program.GetTheGame().bEffectsOn)
                {
                    SoG.IEffect xEffect = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG.SortedAnimated(xAtColData.v2PointOfImpact, SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                    // The spark is raised by the crystal's own virtual height and then follows the
                    // victim's transform, 10 units above it.
                    xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
        }

        /// <summary>
        /// Wander direction, zero until first randomized. BeamFiring, Slow_Active, Shield_Active
        /// and ReceivingBeam move along it.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Bounces the wander direction off a wall. Nothing happens while the direction is zero.
        /// </summary>
        public override void OnMovementCollision(SoG.CollisionData xCollisionData)
        {
            if (v2RandMoveDir != Vector2.Zero)
            {
                // Component gaps between direction and normal that add up to 2 or more count as
                // heading into the wall. For example, direction (1,0) against normal (-1,0) gives
                // 2+0 and is reflected, while (-1,0) against (-1,0) gives 0, already moving away,
                // and is left as it is.
                if ((float)(MathHelper.Distance(v2RandMoveDir.X, xCollisionData.v2CollisionNormal.X) + MathHelper.Distance(v2RandMoveDir.Y, xCollisionData.v2CollisionNormal.Y)) >= 2f)
                {
                    float fDir = SoG.Utility.Vector2ToRadiansReverse(-v2RandMoveDir);
                    float fNormalDir = SoG.Utility.Vector2ToRadiansReverse(xCollisionData.v2CollisionNormal);
                    // Mirrors the angle of the reversed direction about the normal's angle: new =
                    // normal - (reversed - normal). When the reversed direction's angle equals the
                    // normal's, fDif is 0 and the new angle is the normal's, sending the crystal
                    // straight back out.
                    float fDif = fDir - fNormalDir;
                    float fNewDir = fNormalDir - fDif;
                    v2RandMoveDir = SoG.Utility.RadiansToVector2(fNewDir);
                }
            }
        }

        /// <summary>
        /// Client-side handler for the host's SendClientInstruction codes: 0 is a shield on an
        /// enemy ID, 1 a color change effect, 2 a beam to a crystal ID, 3 the end of a beam, 4 the
        /// start of beam wind-down, and 10 and 11 fast mode on and off.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // IDs travel as floats and are cast back to ushort. The instruction is ignored
                // when that enemy is no longer in the list.
                ushort usShieldEnemyID = (ushort)afParams[0];
                if (SoG.Program.GetTheGame().dixEnemyList.ContainsKey(usShieldEnemyID))
                {
                    xShieldedEnemy = SoG.Program.GetTheGame().dixEnemyList[usShieldEnemyID];
                    CreateShieldEffect();
                }
            }
            else if (byInstructionID == 1)
            {
                xColorChangeEffect = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG.SortedAnimated(Vector2.Zero, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Crystal_ChangeColor, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                xColorChangeEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1;
                xColorChangeEffect.xRenderComponent.xTransform = xOwner.xTransform;
            }
            else if (byInstructionID == 2)
            {
                ushort usBeamCrystalID = (ushort)afParams[0];
                if (SoG.Program.GetTheGame().dixEnemyList.ContainsKey(usBeamCrystalID))
                {
                    // Rebuilds the same beam state, spark, effect and sounds that the host makes
                    // in OnAnimationCallback code 0.
                    xConnectedBeamCrystal = SoG.Program.GetTheGame().dixEnemyList[usBeamCrystalID].xBehaviour as CrystalAI;
                    enCurrentAction = CrystalAction.BeamFiring;
                    iNextHardUpdate = 400; 
                    xSparkMos = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(-100, -100), SoG.SortedAnimated.SortedAnimatedEffects.FatSpark, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                    xSparkMos.xRenderComponent.fVirtualHeight += 20f;
                    
                    iBeamCounter = 0;
                    xBeamEffect = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG.Effect_Beam(xOwner, xConnectedBeamCrystal.xOwner, xOwner.xRenderComponent.fVirtualHeight, -27, "Sprites/Monster/Temple/Crystal/Beam/"));
                    StartBeamSound();
                    xConnectedBeamCrystal.StartBeamSound();
                }
            }
            else if (byInstructionID == 3)
            {
                // Ends the beam on the client by fading the effect, marking the spark for removal
                // and stopping the loop.
                enCurrentAction = CrystalAction.Chillin;
                if (xSparkMos != null)
                    xSparkMos.bToBeDestroyed = true;
                if (xBeamEffect != null)
                    xBeamEffect.Fade();
                StopBeamSound();
                
            }
            else if (byInstructionID == 4)
            {
                // 7 releases the hold at 6 in OnClientUpdate, so the client counts on to 12 and
                // ends its beam.
                iBeamCounter = 7;
            }
            else if (byInstructionID == 10)
            {
                SetFastMode(true);
            }
            else if (byInstructionID == 11)
            {
                SetFastMode(false);
            }
        }
        /// <summary>
        /// Join data is one tag byte, 0 for beam, 1 for shield or 100 for neither, followed by the
        /// partner's or shielded enemy's ID for tags 0 and 1. A beam link takes precedence over a
        /// shield.
        /// </summary>
        public override void WriteNetworkInstanceInfo(SoG.OutMessage om)
        {
            if (xConnectedBeamCrystal != null)
            {
                om.Write((byte)0);
                om.Write(xConnectedBeamCrystal.xOwner.iID);
            }
            else if (xShieldedEnemy != null)
            {
                om.Write((byte)1);
                om.Write(xShieldedEnemy.iID);
            }
            else //Probably just chillin
            {
                om.Write((byte)100);
            }
        }

        /// <summary>
        /// Defaults equal to the "neither" tag, so a client that read nothing restores nothing.
        /// </summary>
        byte byClientReadByte = 100;
        ushort iClientReadUshort = UInt16.MaxValue;
        /// <summary>
        /// Reads the ID only for tags other than 100, matching the layout WriteNetworkInstanceInfo
        /// writes.
        /// </summary>
        public override void ReadNetworkInstanceInfo(SoG.InMessage msg)
        {
            byClientReadByte = msg.ReadByte();
            if (byClientReadByte != 100)
                iClientReadUshort = msg.ReadUInt16();
        }

        public override void OnHitByAttack(SoG.AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
        {
            // 240 ticks of hit stun, then the base behaviour's hit handling.
            iInHitStun = 240;
            base.OnHitByAttack(xAtColData, xAtPhase);
        }

        /// <summary>
        /// Client update. The first call rebuilds the state sent at join: tag 0 restores the beam
        /// visuals and fast mode, and tag 1 restores the shield effect on the enemy with that ID.
        /// IDs missing from the enemy list are skipped.
        /// </summary>
        public override void OnClientUpdate()
        {
            if (!bInited)
            {
                byte byBehvType = byClientReadByte;
                ushort usltherID = iClientReadUshort;

                if (byBehvType == 0)
                {
                    if (SoG.Program.GetTheGame().dixEnemyList.ContainsKey(usltherID))
                    {
                        xConnectedBeamCrystal = SoG.Program.GetTheGame().dixEnemyList[usltherID].xBehaviour as CrystalAI;
                        enCurrentAction = CrystalAction.BeamFiring;
                        iNextHardUpdate = 400;
                        xSparkMos = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(-100, -100), SoG.SortedAnimated.SortedAnimatedEffects.FatSpark, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                        xSparkMos.xRenderComponent.fVirtualHeight += 20f;

                        iBeamCounter = 0;
                        xBeamEffect = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG.Effect_Beam(xOwner, xConnectedBeamCrystal.xOwner, xOwner.xRenderComponent.fVirtualHeight, -27, "Sprites/Monster/Temple/Crystal/Beam/"));
                        SetFastMode(true);
                    }
                }
                else if (byBehvType == 1)
                {
                    if (SoG.Program.GetTheGame().dixEnemyList.ContainsKey(usltherID))
                    {
                        xShieldedEnemy = SoG.Program.GetTheGame().dixEnemyList[usltherID];
                        xShieldEffect = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG.SortedAnimated(Vector2.Zero, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Crystal_ShieldEffect, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                        xShieldEffect.xRenderComponent.fVirtualHeight += xShieldedEnemy.xRenderComponent.fVirtualHeight;
                        xShieldEffect.xRenderComponent.xTransform = xShieldedEnemy.xTransform;
                    }
                }

                bInited = true;
            }

            // Mirrors the host's beam counter: it holds at 6 until instruction 4 sets 7, then
            // counts to 12, when the client goes to Chillin and drops the spark.
            if (enCurrentAction == CrystalAction.BeamFiring)
            {
                if (xConnectedBeamCrystal != null) 
                {
                    // The point used lies 3 units short of the partner, along the line from this
                    // crystal to it.
                    Vector2 v2NormalDiff = Vector2.Normalize(xConnectedBeamCrystal.xOwner.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                    Crystal_CreateEffectOnLines(xConnectedBeamCrystal.xOwner.xTransform.v2Pos - v2NormalDiff * 3);
                    if (iBeamCounter != 6)
                        iBeamCounter++;

                    if (iBeamCounter == 12)
                    {
                        enCurrentAction = CrystalAction.Chillin;
                        if (xSparkMos != null)
                        {
                            xSparkMos.bToBeDestroyed = true;
                            xSparkMos = null;
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Runs only on the host, because clients return at once. The animation event's first value
        /// picks the action: 0 starts the beam firing, 1 launches the shield projectile, 2 switches
        /// to the idle animation for the current color, and 3 interrupts everything.
        /// </summary>
        public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
        {
            SoG.NetworkHelperInterface.NetworkRole enCurrentRole = SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole;
	        if (enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                return;
            
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                // The event does nothing when the crystal has left BeamStartup, for example after
                // its partner was lost, so a cancelled startup never fires.
                if (enCurrentAction == CrystalAction.BeamStartup)
                {
                    enCurrentAction = CrystalAction.BeamFiring;
                    iNextHardUpdate = 400;
                    xSparkMos = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(-100, -100), SoG.SortedAnimated.SortedAnimatedEffects.FatSpark, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                    xSparkMos.xRenderComponent.fVirtualHeight += 20f;

                    iBeamCounter = 0;

                    // Sends the partner's ID so that clients can build their own beam through
                    // instruction 2.
                    SendClientInstruction(2, //do beam
                                                  new float[] { 
                                                  xConnectedBeamCrystal.xOwner.iID 
                                                 });

                    // Fresh wander direction for drifting while firing.
                    v2RandMoveDir = SoG.Utility.RandomizeVector2Direction(SoG.Program.GetTheGame().randomInLogic);

                    // iCounter restarts here, so the firing timeout of 240 + 30 × difficulty
                    // counts from the first firing tick.
                    iCounter = 0;
                    xBeamEffect = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG.Effect_Beam(xOwner, xConnectedBeamCrystal.xOwner, xOwner.xRenderComponent.fVirtualHeight, -27, "Sprites/Monster/Temple/Crystal/Beam/"));
                    SetFastMode(true);
                    StartBeamSound();
                    xConnectedBeamCrystal.StartBeamSound();
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                if (enCurrentAction == CrystalAction.Shield_Startup)
                {
                    // The projectile is fired only when the chosen enemy is still set and alive.
                    if (xShieldedEnemy != null && xShieldedEnemy.xBaseStats.iHP > 0)
                    {
                        FireShieldProjectile(xShieldedEnemy);
                    }
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                // Returns to the idle animation of the current color: 100 for blue, 0 for green
                // and 200 for purple.
                if (enCrystalColor == CrystalColor.Blue)
                {
                    xOwner.xRenderComponent.SwitchAnimation(100);
                }
                else if (enCrystalColor == CrystalColor.Green)
                {
                    xOwner.xRenderComponent.SwitchAnimation(0);
                }
                else if (enCrystalColor == CrystalColor.Purple)
                {
                    xOwner.xRenderComponent.SwitchAnimation(200);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                InterruptAll();
            }
        }

        /// <summary>
        /// Sets movement speed and tells clients through codes 10 and 11. Fast speed is 1.4 + 0.1 ×
        /// difficulty, so difficulty 2 gives 1.6, and normal speed is 1.
        /// </summary>
        public void SetFastMode(bool bOn)
        {
            if (bOn)
            {
                SendClientInstruction(10);
                xOwner.xBaseStats.fMovementSpeed = 1.4f + .1f * SoG.CAS.DifficultySetting;
            }
            else
            {
                SendClientInstruction(11);
                xOwner.xBaseStats.fMovementSpeed = 1f;
            }
        }
        /// <summary>
        /// Launches the shield projectile from 1 unit left of and 23 units above the crystal at
        /// speed 5, aimed at the chosen enemy. Until ProjectileHit or ShieldProjectileCanceled is
        /// called, OnUpdate does nothing in Shield_Startup.
        /// </summary>
        public void FireShieldProjectile(SoG.Enemy xEnemy)
        {
            float fVelocity = 5;
            Vector2 v2SpawnOffset = new Vector2(-1, -23);
            SoG._EnemySpells_CrystalShieldProjectile xSpell =
                (SoG._EnemySpells_CrystalShieldProjectile)SoG.Program.GetTheGame()._EntityMaster_AddSpellInstance(SoG.SpellCodex.SpellTypes._EnemySpells_CrystalShieldProjectile, this.xOwner, xOwner.xTransform.v2Pos + v2SpawnOffset, true, fVelocity);
            Vector2 v2NormalDiff = Vector2.Normalize(xEnemy.xTransform.v2Pos - xOwner.xTransform.v2Pos);

            // The start direction is at right angles to the line toward the target, on a side
            // picked at random. With the target due right, normal (1,0), it is (0,-1) or (0,1).
            if (SoG.Program.GetTheGame().randomInLogic.Next(2) == 0)
                xSpell.v2Direction = new Vector2(v2NormalDiff.Y, -v2NormalDiff.X);
            else
                xSpell.v2Direction = new Vector2(-v2NormalDiff.Y, v2NormalDiff.X);

            xSpell.xTargetActor = xEnemy;
            xSpell.xSpellOwner = xOwner;
            xSpell.fVelocity = fVelocity;
            
            // Raises the projectile 40 units above the crystal's own virtual height.
            xSpell.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight + 40f;

            xSpell.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);

        }
        /// <summary>
        /// Called on a receiving crystal when a source drops it. It returns to idle only when no
        /// green crystal's link still points here, so callers clear their own link before the call,
        /// or they would count themselves.
        /// </summary>
        public void SourceBeamShutDown()
        {
            //Find out if any have him in their beam, if not source turn off beam...
            bool bFound = false;
            foreach (SoG.Enemy xEn in SoG.Program.GetTheGame().dixEnemyList.Values)
            {
                if (xEn.enType == SoG.EnemyCodex.EnemyTypes.Guardian)
                {
                    CrystalAI xBehv = xEn.xBehaviour as CrystalAI;
                    if (xBehv.enCrystalColor == CrystalColor.Green && xBehv.xConnectedBeamCrystal == this)
                    {
                        bFound = true;
                        break;
                    }
                }
            }
            if (!bFound)
            {
                // Full reset of the receiver: normal speed, no longer targeted, Chillin, green
                // idle animation and the beam loop stopped.
                SetFastMode(false);
                bIsTargetedByCrystal = false;
                enCurrentAction = CrystalAction.Chillin;
                xOwner.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                StopBeamSound();

            }
        }

        /// <summary>
        /// Spawns the force field on the crystal's collider layer and enters Slow_Startup. If the
        /// spawned object is not a CrystalForceField the cast gives null, and the next update falls
        /// back to Chillin.
        /// </summary>
        public void CreateSlow(Vector2 v2Position)
        {
            xSlowThingy = SoG.Program.GetTheGame()._EntityMaster_AddDynamicEnvironment((SoG.DynamicEnvironmentCodex.ObjectTypes)378, v2Position, xOwner.xRenderComponent.fVirtualHeight, xOwner.xCollisionComponent.ibitCurrentColliderLayer) as SoG.CrystalForceField;
            xOwner.xRenderComponent.SwitchAnimation(201, SoG.Animation.CancelOptions.IgnoreIfPlaying);

            enCurrentAction = CrystalAction.Slow_Startup;
            iSlowCounter = 0;
        }

        /// <summary>
        /// Pairs this crystal as beam source with another green crystal. A crystal already firing
        /// drops to ChooseColor instead.
        /// </summary>
        public void StartBeam(CrystalAI xOtherCrystal)
        {
            if (enCurrentAction == CrystalAction.BeamFiring)
            {
                enCurrentAction = CrystalAI.CrystalAction.ChooseColor;
                return;
            }
            xConnectedBeamCrystal = xOtherCrystal;
            // The beam does not fire yet. Both crystals play animation 1, and the host's animation
            // event 0 turns BeamStartup into BeamFiring.
            iNextHardUpdate = 0;
            enCurrentAction = CrystalAction.BeamStartup;
            
            if (enCurrentAction != CrystalAction.BeamFiring)
                xOtherCrystal.enCurrentAction = CrystalAction.ReceivingBeam;

            xOwner.xRenderComponent.SwitchAnimation(1, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            xOtherCrystal.xOwner.xRenderComponent.SwitchAnimation(1, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            // The receiver is marked and given its own wander direction, which it follows while in
            // ReceivingBeam.
            xOtherCrystal.bIsTargetedByCrystal = true;
            xOtherCrystal.v2RandMoveDir = SoG.Utility.RandomizeVector2Direction(SoG.Program.GetTheGame().randomInLogic);
        }

        /// <summary>
        /// Codes 0, 1 and 2 ask for Blue, Green and Purple. A request for the current color, or any
        /// other code, only sets Chillin and spawns no effect.
        /// </summary>
        public void ChangeColors(int iColor)
        {
            // 24-tick countdown read by the color change branch of OnUpdate. It is set even when
            // the call only goes to Chillin, so a green crystal reaching Chillin that way waits 24
            // ticks before its first partner scan.
            iNextHardUpdate = 24;
            if (iColor == 0 && enCrystalColor != CrystalColor.Blue)
                enCurrentAction = CrystalAction.ColorChange_Blue;
            else if (iColor == 1 && enCrystalColor != CrystalColor.Green)
                enCurrentAction = CrystalAction.ColorChange_Green;
            else if (iColor == 2 && enCrystalColor != CrystalColor.Purple)
                enCurrentAction = CrystalAction.ColorChange_Purple;
            else
            {
                enCurrentAction = CrystalAction.Chillin;
                return;
            }

            // Instruction 1 makes clients spawn the same color change effect.
            SendClientInstruction(1);

            xColorChangeEffect = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG.SortedAnimated(Vector2.Zero, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Crystal_ChangeColor, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            xColorChangeEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1;
            xColorChangeEffect.xRenderComponent.xTransform = xOwner.xTransform;
            xColorChangeEffect.xTransform = xOwner.xTransform;
        }

        /// <summary>
        /// True when any Guardian-type crystal, this one included, already has the enemy as its
        /// shield target.
        /// </summary>
        bool ShieldedByAnotherCrystal(SoG.Enemy xEn)
        {
            foreach (SoG.Enemy xCrystal in SoG.Program.GetTheGame().dixEnemyList.Values)
            {
                if (xCrystal.enType == SoG.EnemyCodex.EnemyTypes.Guardian)
                {
                    var xBehv = xCrystal.xBehaviour as CrystalAI;
                    if (xBehv.xShieldedEnemy == xEn)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Leaves the shield attempt: drops the target, plays blue animation 100 and returns to
        /// ChooseColor.
        /// </summary>
        public void ShieldProjectileCanceled()
        {
            if (xShieldedEnemy != null)
            {
                xShieldedEnemy = null;
            }

            xOwner.xRenderComponent.SwitchAnimation(100, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            enCurrentAction = CrystalAction.ChooseColor;
            
        }


        /// <summary>
        /// Host logic, run once per tick. After the guards and counters, exactly one branch runs
        /// for the current action, and the new position is then copied to v2ServerPos.
        /// </summary>
        public override void OnUpdate()
        {
            if (xOwner.bToBeDestroyed || bGonnaDie)
                return;
            Random r = SoG.Program.GetTheGame().randomInLogic;

            // Dormant until any target is within 400 units. After that the check is never made
            // again.
            if (!bInited)
            {
                var list = SoG.Program.game._Enemy_GetTargetList(this, true);
                bool bPlayerNear = false;
                foreach (var ent in list)
                {
                    if (Vector2.Distance(ent.xTransform.v2Pos, xOwner.xTransform.v2Pos) < 400)
                    {
                        bPlayerNear = true;
                        break;
                    }
                }
                if (!bPlayerNear)
                    return;
                bInited = true;
            }

            iCounter++;
            iNextHardUpdate--;

            if (iInHitStun > 0)
                iInHitStun--;

            // Idle decision. The wait is 100 − 10 × difficulty ticks, so 100 at difficulty 0 and
            // 70 at difficulty 3.
            if (enCurrentAction == CrystalAction.ChooseColor)
            {
                //Amount of time before we do something offensive:
                if (iCounter >= 100 - SoG.CAS.DifficultySetting * 10)
                {
                    // Values 0–4 first try to pair up as green. A successful pair sets 11, which
                    // becomes 16 after the +5 and changes nothing more. A failed pair becomes 5–9.
                    int iChoice = r.Next(10);

                    var list = SoG.Program.GetTheGame().GetEnemiesOfType(SoG.EnemyCodex.EnemyTypes.Guardian, true);
                    if (iChoice <= 4)
                    {
                        // At least one other crystal is needed. The loop skips this owner and
                        // wants a partner within 400 + 40 × modifier that is idle in Chillin or
                        // ChooseColor. Both then ask for green.
                        if (list.Count > 1)
                        {
                            SoG.Utility.ShuffleList(list,SoG.CAS.RandomInLogic);
                            foreach (SoG.Enemy xEn in list)
                            {
                                if (xEn != xOwner && Vector2.Distance(xEn.xTransform.v2Pos, xOwner.xTransform.v2Pos) < 400 + 40 * SoG.Program.GetTheGame()._Enemy_GetDifficultyModifier())
                                {
                                    CrystalAI xBehv = xEn.xBehaviour as CrystalAI;
                                    if (xBehv.enCurrentAction == CrystalAction.Chillin || xBehv.enCurrentAction == CrystalAction.ChooseColor)
                                    {
                                        xBehv.ChangeColors(1);
                                        ChangeColors(1);
                                        iChoice = 11;
                                        break;
                                    }
                                }
                            }
                        }
                        iChoice += 5; //Make it something else :)
                    }

                    //Transform color
                    if (iChoice < 7)
                        ChangeColors(2);
                    else if (iChoice < 10)
                        ChangeColors(0);




                    iCounter = 0;
                }
            }
            else if (enCurrentAction == CrystalAction.Chillin)
            {
                // A blue crystal looks for a shield target every 60 ticks among enemies within 400
                // + 40 × modifier of its position.
                if (enCrystalColor == CrystalColor.Blue)
                {
                    if (iCounter % 60 == 0)
                    {
                        var list = SoG.Program.GetTheGame()._Enemies_GetEnemiesByDistanceToHitbox(xOwner.xTransform.v2Pos, 400 + 40 * SoG.Program.GetTheGame()._Enemy_GetDifficultyModifier(), false);

                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i].enType == SoG.EnemyCodex.EnemyTypes.TimeTemple_MimicStage3)
                                list.RemoveAt(i--); //no dice on the mimic, sorry.
                        }

                        SoG.Utility.ShuffleList(list,SoG.CAS.RandomInLogic);
                        foreach (SoG.Enemy xEnemy in list)
                        {
                            // A candidate must not be this crystal, must be alive and not flagged
                            // for destruction, and must not already be shielded by some crystal.
                            if (xEnemy != xOwner && !xEnemy.bToBeDestroyed && xEnemy.xBaseStats.iHP > 0 && ShieldedByAnotherCrystal(xEnemy) == false)
                            {                                
                                Vector2 v2IdealNormal = Vector2.Normalize(xEnemy.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                                Vector2 v2IdealFirstOffset = xOwner.xTransform.v2Pos + v2IdealNormal * 15f;
                                // Candidates are skipped when the static-geometry raycast from 15
                                // units toward them reports a hit.
                                if (SoG.Program.GetTheGame()._CollisionMaster_RayCastVsStatic(v2IdealFirstOffset, xEnemy.xTransform.v2Pos, 5, 3, xOwner.xCollisionComponent.ibitCurrentColliderLayer))
                                    continue;

                                // These range checks rely on the Turtle1–4 and MustacheSeeker1–4
                                // members being declared next to each other in EnemyTypes.
                                if (xEnemy.enType >= SoG.EnemyCodex.EnemyTypes.Generic_Turtle1 && xEnemy.enType <= SoG.EnemyCodex.EnemyTypes.Generic_Turtle4)
                                    continue;      
                                if (xEnemy.enType >= SoG.EnemyCodex.EnemyTypes.Generic_MustacheSeeker1 && xEnemy.enType <= SoG.EnemyCodex.EnemyTypes.Generic_MustacheSeeker4)
                                    continue;
                                // Blue crystals do not shield other blue crystals.
                                if (xEnemy.enType == SoG.EnemyCodex.EnemyTypes.Guardian)
                                {
                                    CrystalAI xBehv = xEnemy.xBehaviour as CrystalAI;
                                    if (xBehv.enCrystalColor == CrystalColor.Blue)
                                        continue;
                                }
                                // Only the first eligible candidate after shuffling is taken. The
                                // projectile itself is launched later, by animation event 1.
                                xShieldedEnemy = xEnemy;
                                enCurrentAction = CrystalAction.Shield_Startup;
                                xOwner.xRenderComponent.SwitchAnimation(101, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                                break;
                            }
                        }

                        // With no target set, the crystal goes back to choosing a color.
                        if (xShieldedEnemy == null)
                            enCurrentAction = CrystalAction.ChooseColor;
                    }
                }
                else if (enCrystalColor == CrystalColor.Purple)
                {
                    // A purple crystal acts only on the tick iCounter equals 60.
                    if (iCounter == 60)
                    {
                        // The area is the current battle box, or recHomeRectangle when there is
                        // none, and in roguelike mode a 100000-unit square.
                        Rectangle batRay = SoG.Program.GetTheGame().xLevelMaster.xCurrentLevel.FindCurrentBattleBox(xOwner.xTransform.v2Pos);
                        
                        if (batRay == Rectangle.Empty)
                        {
                            batRay = recHomeRectangle;
                        }

                        if (SoG.CAS.GameMode == SoG.StateMaster.GameModes.RogueLike)
                            batRay = new Rectangle(0, 0, 100000, 100000);

                        // With no area at all it goes back to ChooseColor with a fresh counter.
                        if (batRay == Rectangle.Empty)
                        {
                            enCurrentAction = CrystalAction.ChooseColor;
                            iCounter = 0;
                        }
                        else
                        {
                            List<SoG.WorldActor> lTargets = SoG.Program.GetTheGame()._Enemy_GetTargetList(this, true);
                            bool bTargetFound = false;
                            Vector2 v2TargetPos = Vector2.Zero;
                            foreach (SoG.WorldActor ent in lTargets)
                            {
                                // The first target inside the area and closer than 115 units is
                                // used.
                                if (batRay.Contains(SoG.Utility.Vector2ToPoint(ent.xTransform.v2Pos)) && Vector2.Distance(ent.xTransform.v2Pos, xOwner.xTransform.v2Pos) < 115f)
                                {
                                    bTargetFound = true;
                                    v2TargetPos = ent.xTransform.v2Pos;
                                    break;
                                }
                            }

                            if (bTargetFound)
                            {
                                // The field is kept 40 units inside the area. With Left 0 and
                                // Right 400, a target at x = 10 puts the field at x = 40.
                                v2TargetPos.X = MathHelper.Clamp(v2TargetPos.X, batRay.Left + 40, batRay.Right - 40);
                                v2TargetPos.Y = MathHelper.Clamp(v2TargetPos.Y, batRay.Top + 40, batRay.Bottom - 40);
                                CreateSlow(v2TargetPos);
                            }                            
                            else
                                iCounter = 30;
                        }
                    }
                    
                }
                else if (enCrystalColor == CrystalColor.Green)
                {
                    // A green crystal scans for a partner every 60 ticks.
                    if (iNextHardUpdate <= 0)
                    {
                        iNextHardUpdate = 60;

                        foreach (SoG.Enemy xEn in SoG.Program.GetTheGame().dixEnemyList.Values)
                        {
                            if (xEn != xOwner && !xEn.bToBeDestroyed && xEn.xBaseStats.iHP > 0)
                            {
                                if (xEn.enType == SoG.EnemyCodex.EnemyTypes.Guardian)
                                {
                                    // A partner must be another live Guardian-type crystal within
                                    // 400 + 40 × modifier that is green and not already firing.
                                    // The first one in list order gets the beam.
                                    if (Vector2.Distance(xEn.xTransform.v2Pos, xOwner.xTransform.v2Pos) < 400 + 40 * SoG.Program.GetTheGame()._Enemy_GetDifficultyModifier())
                                    {
                                        CrystalAI xBehv = xEn.xBehaviour as CrystalAI;
                                        if (xBehv.enCrystalColor == CrystalColor.Green && xBehv.enCurrentAction != CrystalAction.BeamFiring)
                                        {
                                            StartBeam(xBehv);
                                            break;
                                        }
                                    }

                                }
                            }
                        }
                        // With no partner found, there is a 50% chance to go back to choosing a
                        // color, and otherwise the crystal waits 60 more ticks.
                        if (enCurrentAction != CrystalAction.BeamStartup) //Didn't find another target to beam to...
                        {
                            if (r.Next(2) == 0)
                            {
                                enCurrentAction = CrystalAction.ChooseColor;
                                iCounter = 0;
                            }
                        }
                    }
                }


            }
            else if (enCurrentAction == CrystalAction.ColorChange_Blue || enCurrentAction == CrystalAction.ColorChange_Green || enCurrentAction == CrystalAction.ColorChange_Purple)
            {
                // ChangeColors set 24, and the decrement runs before this check. The new idle
                // animation plays 16 updates after the call, when the countdown reads 8, and the
                // color itself changes 24 updates after it.
                if (iNextHardUpdate == 8)
                {
                    if (enCurrentAction == CrystalAction.ColorChange_Blue)
                        xOwner.xRenderComponent.SwitchAnimation(100, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                    else if (enCurrentAction == CrystalAction.ColorChange_Purple)
                        xOwner.xRenderComponent.SwitchAnimation(200, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                    else if (enCurrentAction == CrystalAction.ColorChange_Green)
                        xOwner.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                }
                else if (iNextHardUpdate <= 0)
                {

                    if (enCurrentAction == CrystalAction.ColorChange_Blue) 
                        enCrystalColor = CrystalColor.Blue;
                    else if (enCurrentAction == CrystalAction.ColorChange_Purple) 
                        enCrystalColor = CrystalColor.Purple;
                    else if (enCurrentAction == CrystalAction.ColorChange_Green) 
                        enCrystalColor = CrystalColor.Green;


                    enCurrentAction = CrystalAction.Chillin;
                }
            }
            else if (enCurrentAction == CrystalAction.Slow_Startup)
            {
                // A null field, for example after a failed cast in CreateSlow, returns the crystal
                // to Chillin with the purple idle animation.
                if (xSlowThingy == null)
                {
                    enCurrentAction = CrystalAction.Chillin;
                    xOwner.xRenderComponent.SwitchAnimation(200, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                }
                else
                {
                    iSlowCounter++;
                    // The field becomes active once its own animation reaches 1.
                    if (xSlowThingy.xRenderComponent.iActiveAnimation == 1)
                    {
                        enCurrentAction = CrystalAction.Slow_Active;
                        xSlowThingy.bActivated = true;
                    }
                }

            }
            else if (enCurrentAction == CrystalAction.Slow_Active)
            {
                iSlowCounter++;
                // 400 ticks after CreateSlow the field is disabled and released, animation 203
                // plays and a new color choice begins.
                if (xSlowThingy != null && iSlowCounter >= 400)
                {
                    enCurrentAction = CrystalAction.ChooseColor;
                    xOwner.xRenderComponent.SwitchAnimation(203, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                    iCounter = 0;
                    xSlowThingy.Disable();
                    xSlowThingy = null;
                }

                // Wander cycle of 170 ticks: a new direction at tick 120, or 50 at difficulty
                // above 0, then movement for the rest of the cycle. That is 49 moving ticks at
                // offset 120 and 119 at offset 50, paused by hit stun.
                int iMovementOffset = 120;
                if (SoG.CAS.DifficultySetting > 0)
                    iMovementOffset = 50;

                if (iCounter % 170 == iMovementOffset)
                {
                    v2RandMoveDir = SoG.Utility.RandomizeVector2Direction(r);
                }
                if (iCounter % 170 > iMovementOffset && iInHitStun <= 0)
                {
                    xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                }
            }
            else if (enCurrentAction == CrystalAction.Shield_Startup)
            {

            }
            else if (enCurrentAction == CrystalAction.Shield_Active)
            {
                // Same wander rule as Slow_Active on a 180-tick cycle: 59 moving ticks at offset
                // 120 and 129 at offset 50.
                int iMovementOffset = 120;
                if (SoG.CAS.DifficultySetting > 0)
                    iMovementOffset = 50;


                if (iCounter % 180 == iMovementOffset)
                {
                    v2RandMoveDir = SoG.Utility.RandomizeVector2Direction(r);
                }
                if (iCounter % 180 > iMovementOffset && iInHitStun <= 0)
                {
                    xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                }
            }
            else if (enCurrentAction == CrystalAction.BeamStartup)
            {
                // A partner lost or dying before firing cancels the startup.
                if (xConnectedBeamCrystal == null || xConnectedBeamCrystal.bGonnaDie)
                {
                    enCurrentAction = CrystalAction.Chillin;
                    xConnectedBeamCrystal = null;
                }
                else
                {
                    // When the crystal's own animation has left 1 and 2, the link is dropped. The
                    // next update then takes the branch above and returns to Chillin, and
                    // OnAnimationCallback code 0 stops matching.
                    if (xOwner.xRenderComponent.iActiveAnimation != 2 && xOwner.xRenderComponent.iActiveAnimation != 1)
                    {
                        xConnectedBeamCrystal = null;
                    }
                }
            }
            else if (enCurrentAction == CrystalAction.BeamFiring)
            {
                // The link was cleared elsewhere, for example by InterruptAll, so the beam state,
                // spark, effect and sound are torn down and a new color choice begins.
                if (xConnectedBeamCrystal == null)
                {
                    enCurrentAction = CrystalAction.ChooseColor;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                    SetFastMode(false);
                    if (xSparkMos != null)
                    {
                        xSparkMos.bToBeDestroyed = true;
                        xSparkMos = null;
                    }
                    if (xBeamEffect != null)
                    {
                        xBeamEffect.Fade();
                        SendClientInstruction(3); //end beam
                    }

                    StopBeamSound();
                    return;
                }
                // The partner's owner is being removed, so this crystal tears down its own side
                // and goes to Chillin without resetting the partner.
                if (xConnectedBeamCrystal.xOwner.bToBeDestroyed)
                {
                    enCurrentAction = CrystalAction.Chillin;
                    xOwner.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                    xConnectedBeamCrystal = null;
                    SendClientInstruction(3); //end beam
                    SetFastMode(false);
                    StopBeamSound();
                    if (xSparkMos != null)
                    {
                        xSparkMos.bToBeDestroyed = true;
                        xSparkMos = null;
                    }
                    if (xBeamEffect != null)
                    {
                        xBeamEffect.Fade();
                        SendClientInstruction(3); //end beam
                    }

                    return;
                }
                // Timeout after 240 + 30 × difficulty firing ticks, 270 at difficulty 1. The <= 6
                // check makes it fire once. Clients get code 4 to start the same wind-down.
                if (iBeamCounter <= 6 && iCounter >= 240 + 30 * SoG.CAS.DifficultySetting)
                {
                    iBeamCounter = 7;
                    SendClientInstruction(4); //beam end instruction
                }

                // Drifts along the wander direction every firing tick, without a hit stun check.
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;

                Vector2 v2NormalDiff = Vector2.Normalize(xConnectedBeamCrystal.xOwner.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                Crystal_CreateEffectOnLines(xConnectedBeamCrystal.xOwner.xTransform.v2Pos - v2NormalDiff * 3);
                // Trace: a tick that sets 7 also raises it to 8, and the four ticks after that
                // reach 9, 10, 11 and 12, so the beam ends on the fifth tick of wind-down.
                if (iBeamCounter != 6)
                    iBeamCounter++;

                if (iBeamCounter == 12)
                {
                    enCurrentAction = CrystalAction.ChooseColor;
                    iCounter = 0;                    
                    xOwner.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);

                    if (xConnectedBeamCrystal != null)
                    {
                        CrystalAI xOldTarget = xConnectedBeamCrystal;
                        // Cleared before the call so that the partner's scan in SourceBeamShutDown
                        // does not find this crystal still linked.
                        xConnectedBeamCrystal = null; //Prevent a stackoverflow
                        xOldTarget.SourceBeamShutDown();
                    }
                    SetFastMode(false);

                    if (xSparkMos != null)
                    {
                        xSparkMos.bToBeDestroyed = true;
                        xSparkMos = null;
                    }
                    if (xBeamEffect != null)
                    {
                        xBeamEffect.Fade();
                        SendClientInstruction(3); //end beam
                    }

                    StopBeamSound();
                    return;
                }
                if (dxiNPCHitByBeam.Count > 0)
                {
                    // The keys are copied first because a Dictionary must not be changed while its
                    // Keys are being enumerated.
                    List<SoG.NPC> lKeys = new List<SoG.NPC>();
                    foreach (SoG.NPC xNPC in dxiNPCHitByBeam.Keys)
                        lKeys.Add(xNPC);
                    for (int i = 0; i < lKeys.Count; i++)
                    {
                        dxiNPCHitByBeam[lKeys[i]] -= 1;
                        if (dxiNPCHitByBeam[lKeys[i]] == 0)
                            dxiNPCHitByBeam.Remove(lKeys[i]);
                    }
                }

                var lTargets = SoG.Program.GetTheGame()._Enemy_GetTargetList(this, true);
                foreach (var ent in lTargets)
                {
                    // A target closer than 4 units to the segment between the two crystals is hit
                    // by the beam.
                    float fDist = SoG.Utility.DistanceFromPointToLineSegment(ent.xTransform.v2Pos, xOwner.xTransform.v2Pos, xConnectedBeamCrystal.xOwner.xTransform.v2Pos);
                    if (fDist < 4)
                    {
                        if (ent.enEntityType == SoG.IEntity.EntityType.Player)
                        {
                            SoG.PlayerEntity xEntity = ent as SoG.PlayerEntity;
                            // Players take 30 + 5 × modifier unless their post-hit invincibility
                            // is running, which keeps the beam from hitting them every tick.
                            if (xEntity.iPostHitInvincibility <= 0)
                                SoG.Program.GetTheGame()._Player_TakeDamage(xEntity.Owner, 30 + SoG.CAS.DifficultyModifier * 5, 0);
                        }
                        else if (ent.enEntityType == SoG.IEntity.EntityType.NPC)
                        {
                            SoG.NPC xNPC = ent as SoG.NPC;
                            // NPCs take the same damage and are then put on a 20-tick cooldown in
                            // dxiNPCHitByBeam.
                            if (!dxiNPCHitByBeam.ContainsKey(xNPC))
                            {
                                SoG.Program.GetTheGame()._NPC_TakeDamage(xNPC, 30 + SoG.CAS.DifficultyModifier * 5, 0, new SoG.AttackPhase(xOwner));
                                dxiNPCHitByBeam[xNPC] = 20;
                            }
                        }
                    }
                }
            }
            else if (enCurrentAction == CrystalAction.ReceivingBeam)
            {
                // A receiver drifts only at base difficulty above 0 and only while playing
                // animation 2.
                if (SoG.GameSessionData.iBaseDifficulty > 0 && xOwner.xRenderComponent.iActiveAnimation == 2)
                {
                    xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                }
            }
            // Copies the final position to the server position once per update.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        /// <summary>
        /// Attaches the shield effect to the shielded enemy's transform. The vertical render offset
        /// works out to v2ApproximateOffsetToMid.Y + 19, and the watcher keeps the render offset
        /// following the enemy.
        /// </summary>
        void CreateShieldEffect()
        {
            xShieldEffect = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG.SortedAnimated(Vector2.Zero, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Crystal_ShieldEffect, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            xShieldEffect.xRenderComponent.v2OffsetRenderPos.Y = -(-xShieldedEnemy.xEnemyDescription.v2ApproximateOffsetToMid.Y - 19);
            SoG.Program.game._EntityMaster_AddWatcher(new Watchers.TrackRenderOffsetWithEnemy(xShieldEffect.xRenderComponent, xShieldedEnemy), true);
            xShieldEffect.xRenderComponent.fVirtualHeight += xShieldedEnemy.xRenderComponent.fVirtualHeight;
            xShieldEffect.xRenderComponent.xTransform = xShieldedEnemy.xTransform;
            xShieldEffect.xTransform = xShieldedEnemy.xTransform;
        }
        /// <summary>
        /// Completes the shield: the target gets bUltimateGuard, the crystal plays animation 102
        /// and enters Shield_Active, and instruction 0 sends the target ID so that clients build
        /// the same effect.
        /// </summary>
        public void ProjectileHit()
        {
            xShieldedEnemy.xBaseStats.bUltimateGuard = true;                

            xOwner.xRenderComponent.SwitchAnimation(102, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            CreateShieldEffect();
            enCurrentAction = CrystalAction.Shield_Active;
            SendClientInstruction(0, 
                                                  new float[] { 
                                                  xShieldedEnemy.iID 
                                                 });
        }
        void Crystal_CreateEffectOnLines(Vector2 v2Friendly)
        {
        }
    }
}

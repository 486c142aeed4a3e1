/*
 * Drives a spinning beetle enemy that wanders while idle, periodically locks onto the closest
 * target, winds up and then spins in a straight line that reflects off walls, shields and attacks.
 * The server or a single-player game decides actions in OnUpdate, OnHitByAttack and the animation
 * callbacks. It pushes those decisions to clients through SendClientInstruction IDs 0 to 4 and
 * message type 1. Clients replay the movement in OnClientUpdate and apply the server's corrections
 * in InstructionsFromServer. v2RandMoveDir is shared by every state: it is the wander direction,
 * the spin direction and the death fling vector. Per-bounce numbering and saved positions let a
 * client compare its own bounces with the server's. Kill starts a one-way dying state that
 * MoveInDeath then plays out every frame.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Behaviours
{
    public class CrystalBeetleAI : EnemyBehaviour
    {
        //Instances
        private int iCounter;
		/// <summary>
		/// Countdown decremented once per OnUpdate; when it reaches zero while Chillin, the beetle
		/// re-picks its target and next move. It is set to 60 after a decision, 30 after picking a
		/// wander direction, 60 or 180 after a spin ends, and 20000 on death.
		/// </summary>
		private int iNextHardUpdate;
        private SoG.Item xTargetItem;
		/// <summary>
		/// Unit direction for wandering and spinning, zero while standing still. After Kill it
		/// instead holds the fling vector, whose length can reach 1.5, and MoveInDeath and the
		/// death shards use it as is.
		/// </summary>
		private Vector2 v2RandMoveDir = Vector2.Zero;
		/// <summary>
		/// Set once by Kill and never cleared here; while true, both update paths only run
		/// MoveInDeath.
		/// </summary>
		private bool bGonnaDie;
        /// <summary>
        /// When non-null, upward bounces whose path would cross y = 358 near the fixed x ranges
        /// around 284 and 356 are steered toward fixed points instead.
        /// </summary>
        public SoG.SpinsectChallengeCrystal xCrystal;
        /// <summary>
        /// Cues are kept so they can be stopped explicitly before being replaced or when the beetle
        /// dies or is removed.
        /// </summary>
        private SoG.SoundSystem.CueWrapper cueMovementSound;
        private SoG.SoundSystem.CueWrapper cueSpinSound;
        /// <summary>
        /// Remaining "super" bounces after the spin was struck by an attack; set to 4 in
        /// OnHitByAttack and lowered once per cooldown window on wall contact. While above zero,
        /// the beetle spins at top speed with a flat speed bonus and a ghost trail, and the spin
        /// keeps looping.
        /// </summary>
        private int iBounced = 0;
        private int iCurrentSpeed;

        // Current action state
        public enum Action { Chillin, Walkin, NormalAttack, TakingDamage, SpecialAttack };
        public Action enCurrentAction;
        /// <summary>
        /// Number of spin animation loops left; starts at 30 when a spin begins and drops by one at
        /// every loop-end callback, the spin ending once it and iBounced are both exhausted.
        /// </summary>
        public int iSpinsLeft = 0;
        /// <summary>
        /// Frames during which further wall contacts do not consume a super bounce, so one wall
        /// touched over several consecutive frames counts once; 20 after a wall, 30 after being
        /// struck.
        /// </summary>
        private int iSuperBounceCooldown;
        /// <summary>
        /// iCounter value at the last spin, used for the spin cooldown. The constructor overrides
        /// this initializer with -180.
        /// </summary>
        private int iCounterAtLastSpin = 180;
        /// <summary>
        /// Wall bounces since the last ResetBounceCount, sent with every server bounce so a client
        /// can match it against its own count; as a ushort it wraps after 65535.
        /// </summary>
        private ushort iNumberOfBounces = 0;
        /// <summary>
        /// Extra simulation steps a client still owes to catch up with its network delay, always
        /// capped at 10 where it is set.
        /// </summary>
        private int iExtraClientLoops = 0;
        /// <summary>
        /// Recursion guard so OnClientUpdate nests at most one extra step per frame, spreading the
        /// catch-up over several frames.
        /// </summary>
        private bool bInExtraLoop = false;
        private Vector2 v2LatestLocalBounce = Vector2.Zero;
        private Vector2 v2LatestServerBounce = Vector2.Zero;
        /// <summary>
        /// Client-side record of where each numbered bounce happened locally, pruned to about the
        /// last 15 bounces. It lets instruction 4 tell whether the client already reproduced a
        /// server bounce.
        /// </summary>
        private Dictionary<ushort, Vector2> div2SavedBouncePositions = new Dictionary<ushort, Vector2>();
        /// <summary>
        /// Flat speed bonus during super bounces; 2 by default, lowered by the server for slow
        /// clients in the spin-start callback and passed to clients in instruction 1.
        /// </summary>
        private float fMaxMoveSpeedFlatAdd = 2f;
        /// <summary>
        /// Client frames left before position and animation sync with the server are turned back on
        /// after a spin ends.
        /// </summary>
        private int iSyncPositionIn = 0;
        /// <summary>
        /// Clone of the spin attack that targets enemies and dynamic environment at 5× damage. It
        /// is registered only while super bouncing, so a struck beetle becomes a projectile against
        /// other enemies.
        /// </summary>
        public AttackPhase xAttackPhaseVSEnemies;

		public CrystalBeetleAI(SoG.Enemy xEnemy)
		{
            // With -180 and the normal 300-frame cooldown, the first spin becomes possible once
            // iCounter exceeds 120.
            iCounterAtLastSpin = -180;
            fAggroDistance = 300;
			xOwner = xEnemy;
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                // RogueLike mode makes the beetle aggressive from much farther away than the
                // default 300.
                fAggroDistance = 1000;
            }
		}

        // MESSAGE HANDLING

        public override void MakeAgressive()
        {
            // Same range the constructor uses for RogueLike mode.
            fAggroDistance = 1000;
        }

        public override void OnTaunted(SoG.WorldActor xTauntSource)
        {
            // Pulling the last-spin marker back 180 frames makes the next spin come 180 frames
            // sooner. With a 300-frame cooldown, a spin that was 200 frames away becomes due in
            // 20.
            base.OnTaunted(xTauntSource);
            xPlayerLockedOnto = xTauntSource;
            iCounterAtLastSpin -= 180;
        }

        public override void OnDeathOverride(SoG.AttackPhase xKillingAP)
        {
            // Only the authority computes the fling and then tells clients through instruction 0,
            // so every machine starts the death slide from the same vector.
            if (Program.game.xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                // The fling points away from the killer, scaled by the killing attack's damage
                // modifier capped at 1.5. For example, with a modifier of 2.0 and a direction of
                // (0.6, 0.8), the result is (0.9, 1.2).
                Vector2 v2FlyDir = SoG.Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fModProyectil = xKillingAP.xStats.fDamageModifier;
                if (fModProyectil > 1.5)
                {
                    fModProyectil = 1.5f;
                }
                v2FlyDir *= fModProyectil;
                Kill(v2FlyDir);
                SendClientInstruction(0, v2FlyDir.X, v2FlyDir.Y);
            }
        }
        /// <summary>
        /// Puts the beetle into its dying state. It silences sounds, detaches it from combat and
        /// the enemy-hitting attack, makes its movement collider ghost and stops network sync, so
        /// each machine slides the body locally with MoveInDeath.
        /// </summary>
        public void Kill(Vector2 v2FlyDir)
        {
            if (bGonnaDie)
            {
                return; //So it can't be called twice.
            }
            if (cueSpinSound != null)
            {
                //REALLY FINICKITY!
                cueSpinSound.Stop();
                cueSpinSound = null;
            }
            SoG.Program.GetTheGame().xSoundSystem.PlayCue("Spinsect_Death", xOwner, true);
            SoG.BlindingMushroom.AdditionalTriggers.Remove(xOwner.xTransform);
            if (xAttackPhaseVSEnemies != null)
            {
                xAttackPhaseVSEnemies.UnregisterCurrent();
            }
            // A huge countdown keeps the idle decision logic from firing again.
            iNextHardUpdate = 20000;
            xOwner.xRenderComponent.SwitchAnimation(100, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
            v2RandMoveDir = v2FlyDir;
            xOwner.xAttackPhase.CancelPhase();
            // Without disabling sync, server position and animation updates would overwrite the
            // local death slide.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            // Set last; the early return above relies on it to make a second call (for example,
            // the server's instruction 0 after a local kill) do nothing.
            bGonnaDie = true;
        }

        private void ChangeAction(Action enChangeTo)
        {
            // Every action change clears sSubAction, so callers that need a sub-action must write
            // it after calling this.
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }
		/// <summary>
		/// Only "Wait" is checked. It makes OnUpdate return early until iCounter climbs back to
		/// zero, so a negative counter acts as a delay.
		/// </summary>
		public string sSubAction = "";
        private void SendAction(bool bResetCounter)
        {
            // Only the server broadcasts; the field order written here must match what
            // OnAdvancedNetworkMessage type 1 reads back.
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SoG.OutMessage msg = CreateMessage();
                msg.Write((byte)1); // New action
                msg.Write((int)enCurrentAction);
                msg.Write(sSubAction);
                msg.Write(bResetCounter);
                SendMessage(msg);
            }
        }
        public override void OnMovementCollision(SoG.CollisionData xCollisionData)
        {
            // Wall bounces only matter while spinning; collisions in any other state are ignored
            // here.
            if (enCurrentAction != Action.SpecialAttack)
            {
                return;
            }
            SoG.IEntity xHitEntity = xCollisionData.xOtherEntity;
            if (xHitEntity != null)
            {
                // Creatures do not reflect the spin; only other colliders change its direction.
                if (xHitEntity is SoG.PlayerEntity || xHitEntity is SoG.NPC || xHitEntity is SoG.Enemy)
                {
                    return;
                }
            }
            // The summed component differences reach 2 only when the direction points into the
            // surface. For example, (0.6, 0.8) against normal (0, -1) gives 0.6 + 1.8 = 2.4 and
            // reflects. (0.6, -0.8) gives 0.6 + 0.2 = 0.8 and keeps moving away.
            if (v2RandMoveDir != Vector2.Zero && MathHelper.Distance(v2RandMoveDir.X, xCollisionData.v2CollisionNormal.X) + MathHelper.Distance(v2RandMoveDir.Y, xCollisionData.v2CollisionNormal.Y) >= 2)
            {
                float fAltInAngle = SoG.Utility.Vector2ToRadiansReverse(-v2RandMoveDir);
                float fSurfaceAngle = SoG.Utility.Vector2ToRadiansReverse(xCollisionData.v2CollisionNormal);
                float fDif = fAltInAngle - fSurfaceAngle;
                // Mirrors the reversed incoming direction about the normal (2·surface − incoming).
                // Moving (1, 0) into a normal of (-1, 0) makes the difference zero, so the beetle
                // leaves along (-1, 0).
                float fReturnAngle = fSurfaceAngle - fDif;
                v2RandMoveDir = SoG.Utility.RadiansToVector2(fReturnAngle);
            }
            // At most one super bounce is spent per 20-frame window. Clearing the hit list lets
            // the enemy-hitting attack strike the same enemies again after each bounce.
            if (iSuperBounceCooldown <= 0)
            {
                iBounced--;
                iSuperBounceCooldown = 20;
                if (xAttackPhaseVSEnemies != null)
                {
                    xAttackPhaseVSEnemies.lxHitEntities.Clear();
                }
            }
            // With no super bounces left (this includes ordinary spins, where iBounced is already
            // 0), the special attack handle, the enemy attack and the mushroom trigger are
            // dropped.
            if (iBounced <= 0)
            {
                if (xOwner.xAttackPhase != null)
                {
                    xOwner.xAttackPhase.xStats.sAttackHandle = "";
                    if (xAttackPhaseVSEnemies != null)
                    {
                        xAttackPhaseVSEnemies.UnregisterCurrent();
                    }
                    SoG.BlindingMushroom.AdditionalTriggers.Remove(xOwner.xTransform);
                }
            }
            else
            {
                Program.game.xSoundSystem.PlayCue("Spinsect_Wallbounce", xOwner);
                if (xCrystal != null && v2RandMoveDir.Y < 0)
                {
                    // Projects where the new path crosses y = 358. The vertical gap divided by
                    // |dy| is the path length, and the X after that length is the landing X. From
                    // (300, 458) heading (0.6, -0.8), the gap is 100, the length 125 and the
                    // landing X 375. That falls inside 356 to 390, so the beetle is re-aimed at
                    // (347, 358).
                    float fVerticalDif = xOwner.xTransform.v2Pos.Y - 358;
                    float distance = fVerticalDif / Math.Abs(v2RandMoveDir.Y);
                    float xLanding = v2RandMoveDir.X * distance + xOwner.xTransform.v2Pos.X;
                    float fSpace = 34;
                    if (xLanding >= 284 - fSpace && xLanding <= 284)
                    {
                        v2RandMoveDir = Utility.Normalize(new Vector2(290, 358) - xOwner.xTransform.v2Pos);
                    }
                    else if (xLanding >= 356 && xLanding <= 356 + fSpace)
                    {
                        v2RandMoveDir = Utility.Normalize(new Vector2(347, 358) - xOwner.xTransform.v2Pos);
                    }
                }
            }
            // Counted on every machine so client and server bounce numbers line up after a shared
            // ResetBounceCount.
            iNumberOfBounces++;
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                v2LatestLocalBounce = xOwner.xTransform.v2Pos;
                div2SavedBouncePositions[iNumberOfBounces] = v2LatestLocalBounce;
                // Keeps roughly the last 15 entries. At bounce 16 after a reset, 16 entries exist
                // and key 1 is removed.
                if (div2SavedBouncePositions.Count > 15)
                {
                    div2SavedBouncePositions.Remove((ushort)(iNumberOfBounces - 15));
                }
            }
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                // Instruction 4 carries the bounce position, the new direction and the bounce
                // number for client reconciliation.
                SendClientInstruction(4, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RandMoveDir.X, v2RandMoveDir.Y, iNumberOfBounces);
            }
        }
        public override void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
        {
            // Touching the crystal immediately ends any super-bounce run.
            if (xBaseStats.xOwner is SoG.DynamicEnvironment && xBaseStats.xOwner is SoG.SpinsectChallengeCrystal)
            {
                iBounced = 0;
            }
            // Everything below concerns players only; other victims get no effect or deflection.
            if (!(xBaseStats.xOwner is SoG.PlayerEntity))
            {
                return;
            }
            if (!xAtColData.bShielded)
            {
                if (SoG.Program.game.bEffectsOn)
                {
                    // The hit effect follows the player's transform, raised by the beetle's height
                    // and drawn 10 units up.
                    SoG.IEffect xPang = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xAtColData.v2PointOfImpact, SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                    xPang.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xPang.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xPang.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
            else
            {
                // A perfect guard stops the spin outright: screen shake, the stunned animation, a
                // 180-frame pause and a restarted spin cooldown.
                if (xBaseStats.iPerfectGuardBonus > 0)
                {
                    Program.game.xCamera.SetShake(30);
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + xOwner.byAnimationDirection));
                    xOwner.xBaseStats.iKnockbackResistance = -1;
                    EndSpin();
                    iNextHardUpdate = 180;
                    iCounterAtLastSpin = iCounter;
                    SoG.BlindingMushroom.AdditionalTriggers.Remove(xOwner.xTransform);
                }
                else
                {
                    SoG.PlayerEntity xBouncer = xBaseStats.xOwner as SoG.PlayerEntity;
                    if (v2RandMoveDir != Vector2.Zero)
                    {
                        Vector2 v2NewDir = Utility.AnimationDirectionToVector2(xBouncer.byAnimationDirection);
                        bool isResolved = false;
                        // For each iInShield value 0 to 3, one side relation (player at smaller Y,
                        // greater X, greater Y, smaller X) switches the reflecting surface from
                        // the player's facing to the direction from beetle to player.
                        if (xBaseStats.iInShield == 0 && xBaseStats.xOwner.xTransform.v2Pos.Y < xOwner.xTransform.v2Pos.Y)
                        {
                            isResolved = true;
                        }
                        else if (xBaseStats.iInShield == 1 && xBaseStats.xOwner.xTransform.v2Pos.X > xOwner.xTransform.v2Pos.X)
                        {
                            isResolved = true;
                        }
                        else if (xBaseStats.iInShield == 2 && xBaseStats.xOwner.xTransform.v2Pos.Y > xOwner.xTransform.v2Pos.Y)
                        {
                            isResolved = true;
                        }
                        else if (xBaseStats.iInShield == 3 && xBaseStats.xOwner.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X)
                        {
                            isResolved = true;
                        }
                        if (isResolved)
                        {
                            v2NewDir = Utility.Normalize(xBaseStats.xOwner.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                        }
                        float fAltInAngle = Utility.Vector2ToRadiansReverse(-v2RandMoveDir);
                        float fSurfaceAngle = Utility.Vector2ToRadiansReverse(v2NewDir);
                        float fDif = fAltInAngle - fSurfaceAngle;
                        float fReturnAngle = fSurfaceAngle - fDif;
                        v2RandMoveDir = Utility.RadiansToVector2(fReturnAngle);
                        // iBounced is sent without the +100 flag, so clients treat this as a
                        // wall-type bounce and play that sound.
                        SendClientInstruction(3, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RandMoveDir.X, v2RandMoveDir.Y, iBounced);
                    }
                }
            }
        }
        public override void OnAdvancedNetworkMessage(SoG.InMessage msg)
        {
            byte byInstructionType = msg.ReadByte();
            if (byInstructionType == 0)
            {
                // A null target sends the client beetle back to idle with its counter restarted.
                xPlayerLockedOnto = SoG.Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
            else if (byInstructionType == 1)
            {
                //New action and maybe counter reset
                Action enNewAction = (Action)msg.ReadInt32();
                ChangeAction(enNewAction);
                // Read after ChangeAction, because ChangeAction clears sSubAction.
                sSubAction = msg.ReadString();
                if (msg.ReadBoolean())
                {
                    iCounter = 0;
                }
            }
        }

        public void ResetBounceCount()
        {
            // Restarts bounce numbering and forgets saved positions; it is called wherever a new
            // trajectory starts, on both sides, so numbers stay comparable.
            div2SavedBouncePositions.Clear();
            iNumberOfBounces = 0;
        }

        public override void OnHitByAttack(SoG.AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
        {
            if (!bGonnaDie)
            {
                // A hit outside the spin stops any wandering movement.
                if (enCurrentAction != Action.SpecialAttack)
                {
                    v2RandMoveDir = Vector2.Zero;
                }
            }
            if (enCurrentAction == Action.SpecialAttack)
            {
                // Knockback resistance is 10 during the wind-up, 4 once spinning and -1 after the
                // spin, so during the spin an attack with breaking power 4 or more stops it.
                // Returning here skips the base hit handling.
                if (xAtPhase.xStats.iBreakingPower >= xOwner.xBaseStats.iKnockbackResistance)
                {
                    xOwner.xBaseStats.iKnockbackResistance = -1;
                    EndSpin();
                    SoG.BlindingMushroom.AdditionalTriggers.Remove(xOwner.xTransform);
                    iNextHardUpdate = 60;
                    return;
                }
                else if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 16, 19))
                {
                    // Weaker hits during the spin loop animations (16 to 19) redirect the beetle
                    // straight away from the attacker and start four super bounces. Negative
                    // breaking power, or a hit outside those animations, is ignored entirely
                    // without base handling.
                    if (xAtPhase.xStats.iBreakingPower >= 0)
                    {
                        Vector2 v2Origin = xAtPhase.xOwner.xTransform.v2Pos;
                        v2RandMoveDir = Utility.Normalize(xOwner.xTransform.v2Pos - v2Origin);
                        if (xCrystal != null && v2RandMoveDir.Y < 0)
                        {
                            float fVerticalDif = xOwner.xTransform.v2Pos.Y - 358;
                            float distance = fVerticalDif / Math.Abs(v2RandMoveDir.Y);
                            float xLanding = v2RandMoveDir.X * distance + xOwner.xTransform.v2Pos.X;
                            float fSpace = 60;
                            if (xLanding >= 284 - fSpace && xLanding <= 284)
                            {
                                v2RandMoveDir = Utility.Normalize(new Vector2(290, 358) - xOwner.xTransform.v2Pos);
                            }
                            else if (xLanding >= 356 && xLanding <= 356 + fSpace)
                            {
                                v2RandMoveDir = Utility.Normalize(new Vector2(347, 358) - xOwner.xTransform.v2Pos);
                            }
                        }
                        iBounced = 4;
                        iSuperBounceCooldown = 30;
                        if (xOwner.xAttackPhase != null)
                        {
                            xOwner.xAttackPhase.xStats.sAttackHandle = "SuperSpinsect";
                            xAttackPhaseVSEnemies.RegisterCurrent();
                            SoG.BlindingMushroom.AdditionalTriggers.Add(xOwner.xTransform);
                        }
                        Program.game.xSoundSystem.PlayCue("Spinsect_Hit", xOwner);
                        ResetBounceCount();
                        // Adding 100 flags this as a hit for the client, which strips the flag and
                        // plays the hit sound. 4 super bounces are sent as 104.
                        SendClientInstruction(3, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RandMoveDir.X, v2RandMoveDir.Y, (float)iBounced + 100);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            base.OnHitByAttack(xAtColData, xAtPhase);
        }
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Client side: IDs 0 to 4 mean kill, spin start, spin end, hit or deflection, and wall
            // bounce; each reads afParams in the order its sender wrote them.
            if (byInstructionID == 0)
            {
                Kill(new Vector2(afParams[0], afParams[1]));
                return;
            }
            else if (byInstructionID == 1)
            {
                // The client simulates the spin itself, so server position and animation sync are
                // off until EndSpin's countdown restores them.
                xOwner.bSyncNetworkPosition = false;
                xOwner.bSyncAnimationWithServer = false;
                iSpinsLeft = (int)afParams[0];
                v2RandMoveDir = new Vector2(afParams[1], afParams[2]);
                xOwner.xTransform.SetBoth(new Vector2(afParams[3], afParams[4]));
                fMaxMoveSpeedFlatAdd = afParams[5];
                Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(16 + xOwner.byAnimationDirection));
                enCurrentAction = Action.SpecialAttack;
                xOwner.xBaseStats.fCurrentMoveSpeedMod = 0;
                ResetBounceCount();
                // Catch-up steps equal the client delay in frames, capped at 10. The render
                // component is stepped that many times immediately so the spin animation starts in
                // phase.
                iExtraClientLoops = CAS.ClientDelayInFrames > 10 ? 10 : CAS.ClientDelayInFrames;
                for (int i = 0; i < iExtraClientLoops; i++)
                {
                    xOwner.xRenderComponent.Update();
                }
            }
            else if (byInstructionID == 2)
            {
                xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                EndSpin();
                xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + xOwner.byAnimationDirection));
            }
            else if (byInstructionID == 3)
            {
                xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                v2RandMoveDir = new Vector2(afParams[2], afParams[3]);
                iBounced = (int)afParams[4];
                ResetBounceCount();
                bool hitCrystal = false;
                // Values above 100 carry the hit flag. 104 becomes 4 bounces with the hit sound,
                // while a plain 0 from a shield deflection plays the wall sound.
                if (iBounced > 100)
                {
                    hitCrystal = true;
                    iBounced -= 100;
                }
                if (iBounced > 0)
                {
                    iSuperBounceCooldown = 30;
                }
                if (hitCrystal)
                {
                    Program.game.xSoundSystem.PlayCue("Spinsect_Hit", xOwner);
                }
                else
                {
                    Program.game.xSoundSystem.PlayCue("Spinsect_Wallbounce", xOwner);
                }
                iExtraClientLoops = CAS.ClientDelayInFrames > 10 ? 10 : CAS.ClientDelayInFrames;
            }
            else if (byInstructionID == 4)
            {
                // The existing comment covers this early exit.
                if (bGonnaDie) //If it's already gonna die then don't bother syncing, especially prevents unsync because it immediately stops syncing
                {
                    return;
                }
                // Bounce counts travel as floats; every ushort value fits in a float exactly, so
                // the cast back loses nothing.
                ushort iNewNumberOfBounces = (ushort)afParams[4];
                Vector2 v2ServerBouncePosition;
                if (iNewNumberOfBounces != iNumberOfBounces)
                {
                    #region Gigareset
                    v2ServerBouncePosition = new Vector2(afParams[0], afParams[1]);
                    // The client keeps its own result only if it recorded a bounce with this
                    // number at exactly the same position. Otherwise it snaps to the server's
                    // bounce and re-simulates the delay.
                    if (!div2SavedBouncePositions.ContainsKey(iNewNumberOfBounces) || div2SavedBouncePositions[iNewNumberOfBounces] != v2ServerBouncePosition)
                    {
                        v2RandMoveDir = new Vector2(afParams[2], afParams[3]);
                        v2LatestServerBounce = v2ServerBouncePosition;
                        xOwner.xTransform.SetBoth(v2ServerBouncePosition);
                        iExtraClientLoops = CAS.ClientDelayInFrames > 10 ? 10 : CAS.ClientDelayInFrames;
                        iNumberOfBounces = iNewNumberOfBounces;
                        CAS.DebugChat("Did gigareset!");
                        // Forgets the next nine locally numbered bounces, since they came from the
                        // diverged path and must not match later server bounces.
                        for (int i = iNewNumberOfBounces + 1; i < iNewNumberOfBounces + 10; i++)
                        {
                            div2SavedBouncePositions.Remove((ushort)i);
                        }
                    }
                    #endregion
                    return;
                }
                v2LatestServerBounce = new Vector2(afParams[0], afParams[1]);
                Vector2 v2CorrectedServerBouncePosition = new Vector2(afParams[2], afParams[3]);
                if (CAS.DebugAssert() && Vector2.Distance(v2CorrectedServerBouncePosition, v2RandMoveDir) > 1e-3)
                {
                    CAS.AddChatMessage("Course corrected from " + v2RandMoveDir + " to " + v2CorrectedServerBouncePosition);
                }
                // On matching bounce numbers the server's direction always wins; the message above
                // is only logged in debug builds.
                v2RandMoveDir = v2CorrectedServerBouncePosition;
                // A position gap of more than 5 units at the same bounce number snaps the client
                // to the server's bounce point.
                if (Vector2.Distance(v2LatestServerBounce, v2LatestLocalBounce) > 5)
                {
                    #region Minireset
                    v2RandMoveDir = new Vector2(afParams[2], afParams[3]);
                    xOwner.xTransform.SetBoth(v2LatestServerBounce);
                    iExtraClientLoops = CAS.ClientDelayInFrames > 10 ? 10 : CAS.ClientDelayInFrames;
                    iNumberOfBounces = iNewNumberOfBounces;
                    if (CAS.DebugAssert())
                    {
                        CAS.AddChatMessage("Position corrected from " + v2LatestLocalBounce + " to " + v2LatestServerBounce);
                    }
                    #endregion
                }
            }
        }
        public void UpdateSpinSpeed()
        {
            // Top speed modifier shrinks by 0.15 per player, with elites 0.4 faster. With two
            // players it is 1.85; starting from 0 and ramping by 0.025 per frame, it takes 74
            // frames to reach. A super bounce jumps straight to the top speed.
            float fMaxSpeed = 2.15f - CAS.NumberOfPlayers * 0.15f;
            if (bIsElite)
            {
                fMaxSpeed += 0.4f;
            }
            if (xOwner.xBaseStats.fCurrentMoveSpeedMod < fMaxSpeed)
            {
                xOwner.xBaseStats.fCurrentMoveSpeedMod += 0.025f;
            }
            if (iBounced > 0)
            {
                xOwner.xBaseStats.fCurrentMoveSpeedMod = fMaxSpeed;
            }
            if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 16, 19))
            {
                for (int q = 0; q < 1; q++)
                {
                    // Emits one dust puff per call while in the spin loop animations. The angle is
                    // random over half a turn, the speed 1.2 to 2.45 and the lifetime 20 to 25.
                    float fAngle = (float)Math.PI * q + (float)CAS.RandomInVisual.NextDouble() * (float)Math.PI;
                    Vector2 v2Dir = Utility.RadiansToVector2(fAngle);
                    float fRan1 = (float)CAS.RandomInVisual.NextDouble();
                    SoG._Effect_MovingAnimated xChunk = Program.GetTheGame()._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(xOwner.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall01, v2Dir * (1.2f + ((float)Program.GetTheGame().randomInVisual.NextDouble() * 1.25f)), 20 + (int)(5 * fRan1), 10, 0.9f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                    xChunk.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight - 10f;
                    (xChunk.xRenderComponent as SoG.AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
                    xChunk.fRotationMod = (float)CAS.RandomInVisual.NextDouble() * 0.5f - 0.25f;
                }
            }
        }
        public void EndSpin()
        {
            // Already idle means the spin is over, so repeated calls after the first do nothing.
            if (enCurrentAction == Action.Chillin)
            {
                return;
            }
            if (cueSpinSound != null)
            {
                //This one will not be immediately considered dead so we need to kill it ourselves
                cueSpinSound.Stop();
                cueSpinSound = null;
            }
            SetSpinColliders(false);
            // The client waits its delay plus 20 frames before accepting server position and
            // animation again, giving the server's end-of-spin state time to arrive.
            iSyncPositionIn = CAS.ClientDelayInFrames + 20;
            enCurrentAction = Action.Chillin;
            v2RandMoveDir = Vector2.Zero;
            iBounced = 0;
            // Restores normal walking speed after the spin ramp reset it to 0.
            xOwner.xBaseStats.fCurrentMoveSpeedMod = 1;
            if (xAttackPhaseVSEnemies != null)
            {
                xAttackPhaseVSEnemies.UnregisterCurrent();
            }
            // Instruction 2 sends the end position so clients stop at the same place.
            SendClientInstruction(2, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
        }

		public void SetSpinColliders(bool bInSpin)
		{
            // While spinning, the movement collider is ghost and receives only the
            // StaticOutlineCollider special layer, so the beetle passes other colliders and
            // reflects off static outlines.
            if (bInSpin)
			{
				xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
				xOwner.xCollisionComponent.xMovementCollider.bReceiveSpecialOnly = true;
				xOwner.xCollisionComponent.xMovementCollider.AddSpecialLayer(SoG.Collider.SpecialLayer.StaticOutlineCollider);
			}
			else
			{
				xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.NonGhost);
				xOwner.xCollisionComponent.xMovementCollider.bReceiveSpecialOnly = false;
			}
        }
        public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
        {
            // Dispatches on the event's first value: 0 starts the spin, 1 ends one spin loop, 5
            // starts walking, 200 ends the spin and 10 spawns death shards.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                #region startspin
                if (cueSpinSound != null)
                {
                    cueSpinSound.Stop();
                    cueSpinSound = null;
                }
                cueSpinSound = Program.game.xSoundSystem.PlayCue("Spinsect_SpinLoop", xOwner);

                // Only the authority sets up the attack and direction; clients get them through
                // instruction 1.
                if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    iSpinsLeft = 30;
                    Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(16 + xOwner.byAnimationDirection));
                    if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                    {
                        // In RogueLike mode the spin also hits neutrals and dynamic environment,
                        // not only players.
                        xOwner.xAttackPhase.lenLayers.Clear();
                        xOwner.xAttackPhase.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
                        xOwner.xAttackPhase.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);
                        xOwner.xAttackPhase.lenLayers.Add(SoG.Collider.ColliderLayers.DynamicEnvironment);
                    }
                    if (bIsElite)
                    {
                        xOwner.xAttackPhase.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllButPerfectGuard;
                    }
                    xAttackPhaseVSEnemies = xOwner.xAttackPhase.CloneCurrent();
                    xAttackPhaseVSEnemies.xStats.fDamageModifier = 5;
                    xAttackPhaseVSEnemies.lenLayers.Clear();
                    xAttackPhaseVSEnemies.lenLayers.Add(SoG.Collider.ColliderLayers.Enemies);
                    xAttackPhaseVSEnemies.lenLayers.Add(SoG.Collider.ColliderLayers.DynamicEnvironment);
                    // Speed starts at 0 so UpdateSpinSpeed ramps it up. Knockback resistance 4 is
                    // the threshold OnHitByAttack uses to break the spin.
                    xOwner.xBaseStats.fCurrentMoveSpeedMod = 0;
                    xOwner.xBaseStats.iKnockbackResistance = 4;

                    if (xPlayerLockedOnto != null)
                    {
                        v2RandMoveDir = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                    }
                    else
                    {
                        v2RandMoveDir = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                    }
                    ResetBounceCount();
                    float fSpeedAboveBase = xOwner.xBaseStats.fBaseMoveSpeed - 1.4f;
                    // Faster beetles lose part of their super-bounce bonus for laggy clients. With
                    // base speed 1.8 and a worst delay of 5 frames, the bonus is 2 − 0.5 × 0.4 =
                    // 1.8; any delay of 10 or more gives 1.6. Otherwise the previous value is
                    // kept.
                    if (fSpeedAboveBase > 0 && CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                    {
                        fMaxMoveSpeedFlatAdd = 2f - Math.Min(10, CAS.FrameDelayOfWorstClient) / 10f * fSpeedAboveBase;
                    }
                    // Parameter order is read back by instruction 1: spins left, direction,
                    // position, flat speed bonus.
                    SendClientInstruction(1, new float[] { iSpinsLeft, v2RandMoveDir.X, v2RandMoveDir.Y, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, fMaxMoveSpeedFlatAdd });
                }
                #endregion
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                #region endspin
                // Runs on every machine. The spin keeps looping while spins or super bounces
                // remain, and the spin collider setup in this class is applied here at each loop
                // end.
                if (iSpinsLeft > 0 || iBounced > 0)
                {
                    Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(16 + xOwner.byAnimationDirection));
                    if (iBounced > 0 && xOwner.xAttackPhase != null)
                    {
                        xOwner.xAttackPhase.xStats.sAttackHandle = "SuperSpinsect";
                    }
                    SetSpinColliders(true);
                }
                else
                {
                    // Spin finished: stunned animation, a 60-frame pause and a restarted spin
                    // cooldown.
                    xOwner.xBaseStats.iKnockbackResistance = -1;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + xOwner.byAnimationDirection));
                    EndSpin();
                    iNextHardUpdate = 60;
                    iCounterAtLastSpin = iCounter;
                    SoG.BlindingMushroom.AdditionalTriggers.Remove(xOwner.xTransform);
                }
                // Decremented in both branches, so after the last counted loop it may go below
                // zero while super bounces keep the spin going.
                iSpinsLeft--;
                #endregion
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5)
            {
                #region startmove
                if (cueMovementSound != null)
                {
                    cueMovementSound.Stop();
                    cueMovementSound = null;
                }
                cueMovementSound = Program.game.xSoundSystem.PlayCue("Spinsect_Move", xOwner);
                #endregion
            }
            else if (xIns.xEvent.afAlterableValues[0] == 200)
            {
                #region killimmediately
                EndSpin();
                #endregion
            }
            else if (xIns.xEvent.afAlterableValues[0] == 10)
            {
                #region deathsparks
                Vector2 v2Pos = xOwner.xTransform.v2Pos;
                // Five crystal shards fly out along v2RandMoveDir, which holds the fling vector
                // after Kill. The first goes straight at 3× scale, the others rotate by ±0.2 to
                // 0.6 and ±0.5 to 0.9 radians at 2×, each with a 0.6 to 1.0 speed factor. A zero
                // fling leaves them in place.
                _Effect_MovingAnimatedWithCollision xSparks1 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(v2Pos + new Vector2(0, -0), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Spinsect_DeathCrystal, v2RandMoveDir * 3 * (0.6f + ((float)CAS.RandomInVisual.NextDouble() * 0.4f)), 200, 0, 1));
                xSparks1.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
                xSparks1.xCollisionComponent.AddMovementCollider(new SoG.SphereCollider(5, Vector2.Zero, xSparks1.xTransform, 10f, xSparks1));
                xSparks1.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);
                xSparks1.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
                xSparks1.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + ((float)CAS.RandomInVisual.NextDouble() * 1.1f);
                _Effect_MovingAnimatedWithCollision xSparks2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(v2Pos + new Vector2(4, -2), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Spinsect_DeathCrystal, (Utility.RotateDirectionVector(v2RandMoveDir, 0.2f + 0.4f * (float)CAS.RandomInVisual.NextDouble())) * 2 * (0.6f + ((float)CAS.RandomInVisual.NextDouble() * 0.4f)), 200, 0, 1));
                xSparks2.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
                xSparks2.xCollisionComponent.AddMovementCollider(new SoG.SphereCollider(5, Vector2.Zero, xSparks2.xTransform, 10f, xSparks2));
                xSparks2.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);
                xSparks2.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
                xSparks2.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + ((float)CAS.RandomInVisual.NextDouble() * 1.1f);
                _Effect_MovingAnimatedWithCollision xSparks3 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(v2Pos + new Vector2(4, -2), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Spinsect_DeathCrystal, (Utility.RotateDirectionVector(v2RandMoveDir, -0.2f - 0.4f * (float)CAS.RandomInVisual.NextDouble())) * 2 * (0.6f + ((float)CAS.RandomInVisual.NextDouble() * 0.4f)), 200, 0, 1));
                xSparks3.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
                xSparks3.xCollisionComponent.AddMovementCollider(new SoG.SphereCollider(5, Vector2.Zero, xSparks3.xTransform, 10f, xSparks3));
                xSparks3.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);
                xSparks3.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
                xSparks3.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + ((float)CAS.RandomInVisual.NextDouble() * 1.1f);
                _Effect_MovingAnimatedWithCollision xSparks4 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(v2Pos + new Vector2(4, -2), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Spinsect_DeathCrystal, (Utility.RotateDirectionVector(v2RandMoveDir, 0.5f + 0.4f * (float)CAS.RandomInVisual.NextDouble())) * 2 * (0.6f + ((float)CAS.RandomInVisual.NextDouble() * 0.4f)), 200, 0, 1));
                xSparks4.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
                xSparks4.xCollisionComponent.AddMovementCollider(new SoG.SphereCollider(5, Vector2.Zero, xSparks4.xTransform, 10f, xSparks4));
                xSparks4.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);
                xSparks4.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
                xSparks4.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + ((float)CAS.RandomInVisual.NextDouble() * 1.1f);
                _Effect_MovingAnimatedWithCollision xSparks5 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(v2Pos + new Vector2(4, -2), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Spinsect_DeathCrystal, (Utility.RotateDirectionVector(v2RandMoveDir, -0.5f - 0.4f * (float)CAS.RandomInVisual.NextDouble())) * 2 * (0.6f + ((float)CAS.RandomInVisual.NextDouble() * 0.4f)), 200, 0, 1));
                xSparks5.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
                xSparks5.xCollisionComponent.AddMovementCollider(new SoG.SphereCollider(5, Vector2.Zero, xSparks5.xTransform, 10f, xSparks5));
                xSparks5.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);
                xSparks5.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
                xSparks5.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + ((float)CAS.RandomInVisual.NextDouble() * 1.1f);
                #endregion deathsparks
            }
        }
        /// <summary>
        /// Slide speed factor during death: 1 at first, 0.5 once frames 7 to 8 render, 0 from
        /// frames 9 to 10; it keeps the last value set.
        /// </summary>
        private float fDeathSpeed = 1f;
        public void MoveInDeath()
        {
            // Forces the death animation back on if anything switched it away, since the slide is
            // driven by its frames.
            if (xOwner.xRenderComponent.iActiveAnimation != 100)
            {
                xOwner.xRenderComponent.SwitchAnimation(100, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            }
            int iAnimationFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
            if (Utility.IsWithinRange(iAnimationFrame, 7, 8))
            {
                fDeathSpeed = 0.5f;
            }
            if (Utility.IsWithinRange(iAnimationFrame, 9, 10))
            {
                fDeathSpeed = 0f;
            }
            // For example, a fling of (0.9, 1.2) moves the body that far each frame until frame 7,
            // half that until frame 9, then it stops.
            xOwner.xTransform.v2Pos += fDeathSpeed * v2RandMoveDir;
        }

        public override void OnClientUpdate()
        {
            // The walking animations are 4 to 7; outside them a leftover movement cue is stopped.
            if (!Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 4, 7) && cueMovementSound != null)
            {
                //Just in case
                cueMovementSound.Stop();
                cueMovementSound = null;
            }
            if (iSyncPositionIn > 0)
            {
                iSyncPositionIn--;
                // Sync resumes only on the exact tick the countdown reaches zero.
                if (iSyncPositionIn == 0)
                {
                    xOwner.bSyncNetworkPosition = true;
                    xOwner.bSyncAnimationWithServer = true;
                }
            }
            if (bGonnaDie)
            {
                MoveInDeath();
                return;
            }
            else if (enCurrentAction == Action.SpecialAttack)
            {
                // Mirrors the spin branch of OnUpdate so the client moves the beetle itself
                // between server corrections.
                UpdateSpinSpeed();
                if (iBounced > 0)
                {
                    iSuperBounceCooldown--;
                    xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = fMaxMoveSpeedFlatAdd;
                    if (bIsElite)
                    {
                        xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd += fMaxMoveSpeedFlatAdd / 4.0f;
                    }
                    Program.game._EffectMaster_AddEffect(new SoG.VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                }
                else
                {
                    xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0;
                }
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
            }

            // Each frame spends at most one catch-up step. Static collisions are resolved first,
            // so a bounce caused by the snapped position or direction is applied before the extra
            // step.
            if (!bInExtraLoop && iExtraClientLoops > 0)
            {
                iExtraClientLoops--;
                bInExtraLoop = true;
                SoG.Program.game._CollisionMaster_HandleStaticCollisions_SingleCollider(xOwner.xCollisionComponent.xMovementCollider); //Velocity was changed. Time for collision shenanigans!
                OnClientUpdate();
                bInExtraLoop = false;
            }
        }
		public override void OnUpdate()
		{
            if (!Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 4, 7) && cueMovementSound != null)
            {
                //Just in case
                cueMovementSound.Stop();
                cueMovementSound = null;
            }

            // The dojo version decides immediately on its first update instead of waiting for the
            // countdown.
            if (bDojoVersion && iCounter == 0)
            {
                iNextHardUpdate = 0;
            }
            iCounter++;
            iNextHardUpdate--;
            // Attacks knock targets along the beetle's current movement direction whenever it is
            // moving.
            if (xOwner.xAttackPhase != null && v2RandMoveDir != Vector2.Zero)
            {
                xOwner.xAttackPhase.xStats.v2AttackDirectionOverride = v2RandMoveDir;
            }
			if (bGonnaDie)
			{
				MoveInDeath();
			}
			else
			{
                if (sSubAction == "Wait")
                {
                    // iCounter counts up every frame, so a negative counter set by the server acts
                    // as the wait length.
                    if (iCounter >= 0)
                    {
                        sSubAction = "";
                    }
                    else
                    {
                        return;
                    }
                }
                if (xOwner.xAttackPhase != null)
                {
                    xOwner.xAttackPhase.xStats.v2AttackDirectionOverride = v2RandMoveDir;
                }
                if (iBounced > 0)
                {
                    iSuperBounceCooldown--;
                    xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = fMaxMoveSpeedFlatAdd;
                    if (bIsElite)
                    {
                        xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd += fMaxMoveSpeedFlatAdd / 4.0f;
                    }
                    Program.game._EffectMaster_AddEffect(new SoG.VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                }
                else
                {
                    xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0;
                }

                if (enCurrentAction == Action.Chillin)
                {
                    #region seek for player to attack
                    // Decisions happen only when the countdown runs out, not every frame. With no
                    // target found, the beetle waits another 60 frames before searching again.
                    if (iNextHardUpdate <= 0)
                    {
                        iNextHardUpdate = 60;
                        float fPlayerDist;
                        xPlayerLockedOnto = FindTarget(EnemyBehaviour.TargetSearchParameters.Closest, fAggroDistance, true, out fPlayerDist);
                        // A taunter only takes priority while it is within aggro range.
                        if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)   // only taunt if close enough
                        {
                            xPlayerLockedOnto = xTauntSource;
                        }
                        if (xPlayerLockedOnto == null)
                        {
                            return;
                        }
                        int iAttackCooldown = 300;
                        if (bDojoVersion)
                        {
                            iAttackCooldown = 120;
                        }
                        // Spins need the cooldown (300 frames, 120 in the dojo) since the last
                        // spin. The wind-up animation (8 plus direction) then plays until its
                        // callback starts the actual spin.
                        if (iCounter > iCounterAtLastSpin + iAttackCooldown)
                        {
                            ChangeAction(Action.SpecialAttack);
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(8 + xOwner.byAnimationDirection));
                            v2RandMoveDir = Vector2.Zero;
                            xOwner.xBaseStats.iKnockbackResistance = 10;
                            iCounterAtLastSpin = iCounter;
                        }
                        else
                        {
                            // Next(5) yields 0 to 4, so the beetle stands still 3 times in 5 and
                            // otherwise wanders in a random direction for 30 frames.
                            if (CAS.RandomInLogic.Next(5) <= 2)
                            {
                                v2RandMoveDir = Vector2.Zero;
                                xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                            }
                            else
                            {
                                v2RandMoveDir = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                                iNextHardUpdate = 30;
                            }
                        }
                    }
                    if (v2RandMoveDir != Vector2.Zero)
                    {
                        // Walking animations are 4 plus the facing closest to the movement
                        // direction.
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + 4));
                        xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                    }
                    #endregion
                }
                else if (enCurrentAction == Action.SpecialAttack)
                {
                    UpdateSpinSpeed();
                    xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;

                    // Dropping to an idle animation (below 4) while still spinning returns to
                    // Chillin. iCounter restarts at 0 but iCounterAtLastSpin keeps its value, so
                    // the next spin waits until the counter passes it plus the cooldown.
                    if (xOwner.xRenderComponent.iActiveAnimation < 4)
                    {
                        enCurrentAction = Action.Chillin;
                        iCounter = 0;
                    }
                }
            }
		}
        public override void OnRemoval()
        {
            // Stops the spin loop cue if one is still held when the enemy is removed.
            if (cueSpinSound != null)
            {
                //REALLY FINICKITY!
                cueSpinSound.Stop();
                cueSpinSound = null;
            }
        }
    }
}

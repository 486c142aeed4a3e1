/*
 * Runs a summoned pet's AI on both network sides. OnUpdate is the server-side state machine: it
 * heals the pet, picks enemies or the owner as its target, walks, lines up and slashes, handles
 * death and resurrection, and sends byte instructions. InstructionsFromServer and OnClientUpdate
 * let a client mirror speed, health, death and revive, and run fading, cutscene walking and
 * invincibility flicker locally. Most choices depend on enCurrentAction and two frame counters:
 * iCounter, which starts negative as a spawn delay, and iNextHardUpdate, which limits how often a
 * new target is chosen. Kill and MoveInDeath make the pet drift and stop, after which healing,
 * sped up by a nearby owner, ends in Revive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// Pet AI built on FrostyFriendBaseAI and bound to one NPC by the constructor. xPetOwner must
    /// be set through SetOwner before any update runs, because OnUpdate and OnClientUpdate
    /// dereference it every frame and cast it to PlayerEntity.
    /// </summary>
    [Serializable]
    public class FrostyFriendLevelTwoAI : FrostyFriendBaseAI
    {
        /// <summary>
        /// Animation ids of the caster: blocks of four directions start at Cast and DeadIdle.
        /// </summary>
        public enum DirectionalCastIndexes : ushort
        {
            /// <summary>
            /// Base of a four-direction block: the resurrection code adds a player's
            /// byAnimationDirection to it, so ids from 20 upward are played as the helper's idle
            /// pose.
            /// </summary>
            DeadIdle = 20,
            /// <summary>
            /// Start of the cast block. The revive checks accept a helper whose active animation
            /// lies between Cast and CastFlipped or between 0 and 3, and they push the helper into
            /// Cast plus its direction while healing.
            /// </summary>
            Cast = 24,
            CastFlipped = 27,
            /// <summary>
            /// Kill plays Death when the fling direction has negative X and DeathFlipped otherwise.
            /// </summary>
            Death = 28,
            DeathFlipped = 29,
            /// <summary>
            /// While this animation is active, OnUpdate returns before healing, targeting and
            /// movement.
            /// </summary>
            RoarLight = 30
        }
        public enum DirectionalWalkIndexes : byte
        {
            /// <summary>
            /// Base of the walk block: the walk code adds the closest animation direction to it, so
            /// walk ids start at 4.
            /// </summary>
            North = 4
        }
        public enum DirectionalSlashIndexes : ushort
        {
            /// <summary>
            /// Slash ids. Every other swing adds 4 through iLastAttackType, so ids 16 to 19 are
            /// also played. The walk refresh also treats any active id below Up as always
            /// replaceable.
            /// </summary>
            Up = 12,
            Down = 13,
            Left = 14,
            Right = 15
        }

        #region Flags
        /// <summary>
        /// Server-side state of the pet, public so other code can read it for network sync.
        /// OnUpdate reads and writes it to pick between chilling, returning to the owner, chasing,
        /// post-swing cooldown and the forced chill set by an animation event.
        /// </summary>
        public enum FrostyFriendAction
        {
            Chillin, PostAttackChill, Walkin, Dashing, NormalAttack, TakingDamage, GoToPlayer, ForceChill
        }
        #endregion Flags

        #region Members

        //General
        private int iCounter = -120;
        /// <summary>
        /// 0 means slow and 1 means fast. ChangeSpeed compares against it, so asking for the
        /// current speed again sends no duplicate instruction.
        /// </summary>
        private int iCurrentSpeed = 0;
        /// <summary>
        /// Frames until the next target decision. OnUpdate lowers it by one each frame, reruns
        /// target selection when it is 0 or less, and then resets it to 20. Swings and ForceChill
        /// reuse it as a cooldown, Kill sets it far out, and Revive sets it to 0 for an immediate
        /// decision.
        /// </summary>
        private int iNextHardUpdate = 30;
        
        //Death
        private float fDeathSpeed = 1.0f;
        /// <summary>
        /// iCounter at the last swing. Out-of-combat healing starts once iCounter is more than 300
        /// frames past it.
        /// </summary>
        private int iCounterAtLastAttack;
        /// <summary>
        /// Movement direction shared by walking, lining up for swings, cutscene walking and the
        /// death drift. While dying it holds the scaled fling vector that MoveInDeath adds to the
        /// position every frame.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;

        //Attack
        private int iPursuitAnimationCooldown;
        /// <summary>
        /// +1 or -1, drawn at random each swing. It picks which side of the target PostAttackChill
        /// circles toward.
        /// </summary>
        private int iSlashDir = 1;
        /// <summary>
        /// Flips between 1 and -1 each swing. When it is 1, the slash id is offset by 4.
        /// </summary>
        private int iLastAttackType = 1;

        //Reaction
        private Vector2 v2KnockBackDir = Vector2.Zero;

        //Netcode
        public FrostyFriendAction enCurrentAction;

        /// <summary>
        /// Frames spent standing still in Chillin. It is reset to 0 when the pet arrives at its
        /// owner.
        /// </summary>
        private int iTimeChilling = 0;

        //Cutscene
        private Vector2 v2CurrentCutsceneTarget;
        /// <summary>
        /// Frames since the current cutscene target was set. After 90 frames the pet stops walking
        /// even if it is still more than 3 units away.
        /// </summary>
        private int iCurrentCutsceneCounter;

        //Teleport
        private int iNoColliderAfterTeleportCounter;

        #endregion Members

        #region (De)Constructors

        public FrostyFriendLevelTwoAI(NPC xEnemy)
        {
            this.xOwner = xEnemy;
        }

        #endregion (De)Constructors

        #region Methods

        public void SetOwner(WorldActor xOwner)
        {
            this.xPetOwner = xOwner;
        }

        /// <summary>
        /// Makes the movement colliders ghost for 40 frames. Both update methods count this timer
        /// down and restore NonGhost when it reaches zero, so the pet can pass through whatever it
        /// lands on.
        /// </summary>
        public override void OnTeleport()
        {
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            iNoColliderAfterTeleportCounter = 40;
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Clients return here and learn of the death through the Dead instruction instead.
            // Every other role runs the kill and broadcasts it.
            if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            { return; }

            // Unit vector from the killer to the pet, so the body is flung away from the attacker.
            Vector2 v2FlyDir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
            float fForceMod = xKillingAP.xStats.fDamageModifier;
            // The damage modifier scales the fling but is capped at 1.5. For example, 2.0 becomes
            // 1.5, and Kill multiplies by another 1.5, giving 2.25 units per frame at full death
            // speed.
            if (fForceMod > 1.5f) { fForceMod = 1.5f; }
            v2FlyDir *= fForceMod;
            Kill(v2FlyDir);
            SendClientInstruction((byte)InstructionToClient.Dead, v2FlyDir.X, v2FlyDir.Y);
            Program.game._Enemies_ReportWorldActorRemoval(xOwner);
        }

        /// <summary>
        /// Death entry shared by the server path and the Dead instruction. bGonnaDie blocks a
        /// second death, and network sync is switched off so each side plays the drift locally.
        /// </summary>
        public void Kill(Vector2 v2FlyDir)
        {
            if (bGonnaDie) { return; }

            // Pushes the next target decision far away so no targeting runs while dead. Revive
            // sets it back to 0.
            iNextHardUpdate = 900000;

            if (v2FlyDir.X < 0)
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)DirectionalCastIndexes.Death, Animation.CancelOptions.IgnoreIfPlaying);
            }
            else
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)DirectionalCastIndexes.DeathFlipped, Animation.CancelOptions.IgnoreIfPlaying);
            }
            // With combat colliders off the pet can neither hit nor be hit. Ghost movement
            // colliders let the body slide through obstacles during the drift.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            v2RandMoveDir = v2FlyDir * 1.5f;
            xOwner.xAttackPhase.CancelPhase();
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;

            CommonDeathLogic();
        }

        /// <summary>
        /// iDrive 0 sets base move speed 2, and any other value sets 3. Each real change is
        /// forwarded to clients, which apply it through the SlowDown and SpeedUp instructions.
        /// </summary>
        public void ChangeSpeed(int iDrive)
        {
            if (iDrive == iCurrentSpeed)
            { return; }

            iCurrentSpeed = iDrive;
            if (iDrive == 0)
            {
                xOwner.xBaseStats.fBaseMoveSpeed = 2.0f;
                SendClientInstruction((byte)InstructionToClient.SlowDown);
            }
            else
            {
                xOwner.xBaseStats.fBaseMoveSpeed = 3.0f;
                SendClientInstruction((byte)InstructionToClient.SpeedUp);
            }
        }

        /// <summary>
        /// The drift follows the death animation's rendered frame: full speed below frame 6, 0.85
        /// from 6 to 9, then 0. Once fDeathSpeed is 0 the early return keeps the body still, and
        /// both update methods use that zero as the signal to start resurrection handling. Revive
        /// sets it back to 1.
        /// </summary>
        public void MoveInDeath()
        {
            if (fDeathSpeed == 0)
            { return; }

            int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
            if (Utility.IsWithinRange(iFrame, 6, 9))
            {
                fDeathSpeed = 0.85f;
            }
            else if (iFrame > 9)
            {
                fDeathSpeed = 0.0f;
                // The stars are created once, and only on the machine whose local player owns the
                // pet.
                if (xDizzyStars == null && xPetOwner == CAS.LocalPlayer.xEntity)
                {
                    xDizzyStars = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Vilya_Stars, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xDizzyStars.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 2.0f;
                    xDizzyStars.xRenderComponent.v2OffsetRenderPos.Y = -10.0f;
                    // The star offset follows facing: direction 1 places them at -7 on X, any
                    // other direction at +7.
                    if (xOwner.byAnimationDirection == 1)
                    {
                        xDizzyStars.xRenderComponent.v2OffsetRenderPos.X = -7.0f;
                    }
                    else
                    {
                        xDizzyStars.xRenderComponent.v2OffsetRenderPos.X = 7.0f;
                    }
                    // Sharing the pet's transform makes the stars move with the body.
                    xDizzyStars.xRenderComponent.xTransform = xOwner.xTransform;
                }
            }

            xOwner.xTransform.v2Pos += fDeathSpeed * v2RandMoveDir;
            // Sync is off while dead, so the server position is kept equal to the local one by
            // hand.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }

        /// <summary>
        /// Client-side handler for the byte ids sent through SendClientInstruction. afParams
        /// carries floats, for example both components of a direction for KnockMeBack and Dead, or
        /// the new HP for UpdateHealth.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == (byte)InstructionToClient.KnockMeBack)
            {
                v2KnockBackDir = new Vector2(afParams[0], afParams[1]);
                xOwner.xRenderComponent.GetCurrentAnimation().bDisableAnimationMovement = true;
            }
            else if (byInstructionID == (byte)InstructionToClient.Revive)
            {
                Revive();
            }
            else if (byInstructionID == (byte)InstructionToClient.SlowDown)
            {
                ChangeSpeed(0);
            }
            else if (byInstructionID == (byte)InstructionToClient.SpeedUp)
            {
                ChangeSpeed(1);
            }
            else if (byInstructionID == (byte)InstructionToClient.Dead)
            {
                Kill(new Vector2(afParams[0], afParams[1]));
            }
            else if (byInstructionID == (byte)InstructionToClient.UpdateHealth)
            {
                // With no parameter, HP rises by one up to max. With a parameter, HP is set to the
                // sent value, which OnUpdate sends every 10 frames.
                if (afParams.Length == 0)
                {
                    if (xOwner.xBaseStats.iHP < xOwner.xBaseStats.iMaxHP)
                    {
                        xOwner.xBaseStats.iHP++;
                    }
                }
                else
                {
                    xOwner.xBaseStats.iHP = (int)(afParams[0]);
                }
            }
            else if (byInstructionID == (byte)InstructionToClient.ActivateDefensiveBuff)
            {
                base.ActivateDefensiveBuff();
            }
            else if (byInstructionID == (byte)InstructionToClient.ActivateOffensiveBuff)
            {
                base.ActivateOffenseBuff();
            }
            else if (byInstructionID == (byte)InstructionToClient.Teleport)
            {   
                TeleportToOwner();
            }
            else if (byInstructionID == (byte)InstructionToClient.TriggerInvincibility)
            {
                // Thirty frames of invincibility. OnClientUpdate flickers the pet until it runs
                // out.
                TriggerInvincibility(30);
            }
        }

        /// <summary>
        /// Any hit taken while alive stops the current movement. While dying, the fling drift is
        /// left untouched.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (!bGonnaDie)
            {
                v2RandMoveDir = Vector2.Zero;
            }

            base.OnHitByAttack(xAtColData, xAtPhase);
        }

        /// <summary>
        /// Animation events choose an action through their first alterable value: 0 switches
        /// colliders on, 1 destroys the pet and its stars, and 2 enters ForceChill. Any other value
        /// does nothing.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0.0f)
            {
                // During the spawn delay (negative iCounter), only combat colliders come on.
                // Movement colliders are switched on separately when iCounter reaches -60.
                if (iCounter >= 0)
                {
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                }
                else
                {
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1.0f)
            {
                xOwner.bToBeDestroyed = true;
                if (xDizzyStars != null)
                {
                    xDizzyStars.bToBeDestroyed = true;
                    xDizzyStars = null;
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2.0f)
            {
                enCurrentAction = FrostyFriendAction.ForceChill;
                // The spell variable is multiplied by 60 to get the frame count that ForceChill
                // waits before its next decision.
                iNextHardUpdate = (int)(SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_GuardNoAttackDuration) * 60);
                v2RandMoveDir = Vector2.Zero;
            }
        }

        public override void OnClientUpdate()
        {
            base.OnClientUpdate();

            if (iInvincibilityLeft > 0)
            {
                // Flicker cycle of 12 frames: the pet is hidden for frames 0 to 3 of each cycle
                // and shown for 4 to 11. When the timer ends, alpha and combat colliders are
                // restored.
                if (Program.GetTheGame().xStateMaster.iInGameFrameUpdates % 12 < 4)
                {
                    xOwner.xRenderComponent.fAlpha = 0.0f;
                }
                else
                {
                    xOwner.xRenderComponent.fAlpha = 1.0f;
                }
                iInvincibilityLeft--;
                if (iInvincibilityLeft == 0)
                {
                    xOwner.xRenderComponent.fAlpha = 1.0f;
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                }
            }
            // A desummoned pet runs only the base update and the invincibility timer above.
            if (bDesummoned)
            { return; }

            // Spawn delay counting up from -120, with movement colliders switched on at -60. On
            // the client, iCounter otherwise advances only during cutscene idling below.
            if (iCounter < 0)
            {
                iCounter++;
                if (iCounter == -60)
                {
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                }
            }

            if(iNoColliderAfterTeleportCounter > 0)
            {
                iNoColliderAfterTeleportCounter--;
                if (iNoColliderAfterTeleportCounter == 0)
                {
                    xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
                }
            }

            CheckFade();

            //Cutscene Logic!
            Vector2 v2InCutscene = Vector2.Zero;
            if (Program.game.xCutsceneMaster.bInCutscene)
            {
                // Cloud positions are indexed by the owner's server player number. A zero vector
                // means the pet has no cutscene spot.
                v2InCutscene = Program.game.xCutsceneMaster.xActiveCutscene.lv2CloudPositions[(xPetOwner as PlayerEntity).byPlayerNumberOnServer];
            }

            if (v2InCutscene != Vector2.Zero)
            {
                xOwner.bSyncAnimationWithServer = false;
                xOwner.bSyncNetworkPosition = false;

                // A new spot restarts the counter, giving it a fresh 90-frame walk window.
                if (v2CurrentCutsceneTarget != v2InCutscene)
                {
                    iCurrentCutsceneCounter = 0;
                    v2CurrentCutsceneTarget = v2InCutscene;
                }
                else
                {
                    iCurrentCutsceneCounter++;
                }


                // The pet walks while more than 3 units away and within 90 frames of the spot
                // being set. A spot it cannot reach is given up after 90 frames.
                if (Vector2.Distance(v2InCutscene, xOwner.xTransform.v2Pos) > 3.0f && iCurrentCutsceneCounter < 90)
                {
                    // Ghost movement colliders let the pet walk through obstacles on the way to
                    // its spot.
                    xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

                    v2RandMoveDir = Utility.Normalize(v2InCutscene - xOwner.xTransform.v2Pos);
                    xOwner.xRenderComponent.SwitchAnimation((ushort)((byte)DirectionalWalkIndexes.North + Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir)));
                    xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                }
                else
                {
                    // The pet switches to the idle pose only on the frame its movement stops.
                    if (v2RandMoveDir != Vector2.Zero)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                    }
                    v2RandMoveDir = Vector2.Zero;

                    iCounter++;

                    // Every 264 counted frames while parked, a random idle id from 0 to 3 plays.
                    if (iCounter % 264 == 0)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)CAS.RandomInVisual.Next(4));
                    }
                }
            }
            else if (!bGonnaDie)
            {
                xOwner.bSyncAnimationWithServer = true;
                xOwner.bSyncNetworkPosition = true;

                // Leaving a cutscene clears the spot and reuses the teleport timer, so movement
                // colliders return to NonGhost 10 frames later.
                if (v2CurrentCutsceneTarget != Vector2.Zero)
                {
                    v2CurrentCutsceneTarget = Vector2.Zero;
                    iNoColliderAfterTeleportCounter = 10;
                }
            }



            if (bGonnaDie)
            {
                MoveInDeath();

                // Resurrection tracking runs only on the owning player's machine, only once the
                // drift has stopped, and never in RogueLike mode. Here it only manages the
                // helper's animation, while OnUpdate does the healing.
                if (((xPetOwner as PlayerEntity).Owner == CAS.LocalPlayer) &&
                    fDeathSpeed == 0.0f &&
                    CAS.GameMode != StateMaster.GameModes.RogueLike)
                {
                    #region Resurrection

                    // A helper must stay within 26 units of the body.
                    float fReviveDistance = 26.0f;

                    if (xResurrectAid.xCurrentResurrector != null)
                    {
                        PlayerView xResurrector = xResurrectAid.xCurrentResurrector;
                        // The helper is dropped if dead, if its animation is neither 0 to 3 nor in
                        // the cast range, or if it is more than 26 units away. A living helper is
                        // returned to the DeadIdle block in its own direction.
                        if (xResurrector.xViewStats.bIsDead ||
                            (!Utility.IsWithinRange(xResurrector.xEntity.xRenderComponent.iActiveAnimation, 0, 3) && !Utility.IsWithinRange(xResurrector.xEntity.xRenderComponent.iActiveAnimation, (int)DirectionalCastIndexes.Cast, (int)DirectionalCastIndexes.CastFlipped)) ||
                            Vector2.Distance(xOwner.xTransform.v2Pos, xResurrector.xEntity.xTransform.v2Pos) > fReviveDistance)
                        {
                            if (!xResurrector.xViewStats.bIsDead)
                            {
                                xResurrector.xEntity.xRenderComponent.SwitchAnimation((ushort)((int)DirectionalCastIndexes.DeadIdle + xResurrector.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                            }
                            xResurrectAid.iCounter = 0;
                            xResurrectAid.xCurrentResurrector = null;
                        }
                        else
                        {
                            // While all conditions hold, the helper is kept in its cast animation.
                            xResurrector.xEntity.xRenderComponent.SwitchAnimation((ushort)((int)DirectionalCastIndexes.Cast + xResurrector.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                        }

                    }
                    else if(xPetOwner is PlayerEntity)
                    {
                        bool bCanStartReviveProcess = true;
                        // This local xOwner is the player, not the pet, which is why the distance
                        // check below uses this.xOwner for the pet's position.
                        PlayerView xOwner = (xPetOwner as PlayerEntity).Owner;
                        if (xOwner.xViewStats.bIsDead)
                        { bCanStartReviveProcess = false; }
                        if (!Utility.IsWithinRange(xOwner.xEntity.xRenderComponent.iActiveAnimation, 0, 3) && 
                            !Utility.IsWithinRange(xOwner.xEntity.xRenderComponent.iActiveAnimation, (int)DirectionalCastIndexes.Cast, (int)DirectionalCastIndexes.CastFlipped))
                        { bCanStartReviveProcess = false; }
                        if (Vector2.Distance(this.xOwner.xTransform.v2Pos, xOwner.xEntity.xTransform.v2Pos) > fReviveDistance)
                        { bCanStartReviveProcess = false; }

                        if(bCanStartReviveProcess)
                        {
                            // From the next frame on, the branch above handles this helper.
                            xResurrectAid.xCurrentResurrector = xOwner;
                        }
                    }

                    #endregion Resurrection
                }
            }
        }

        /// <summary>
        /// Brings a dying pet back: it clears the death state, restores all colliders and sync,
        /// clears the owner's resurrect GUI, drops motion, knockback and target, and sets
        /// GoToPlayer with an immediate decision. It returns at once when the pet is not dying, so
        /// the second revive check in OnUpdate does nothing after an assisted revive.
        /// </summary>
        public override void Revive()
        {
            if (!bGonnaDie)
            { return; }

            fDeathSpeed = 1.0f;
            xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
            bGonnaDie = false;
            CommonReviveLogic();
            xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
            xOwner.bSyncAnimationWithServer = true;
            xOwner.bSyncNetworkPosition = true;
            (xPetOwner as PlayerEntity).Owner.xGUIStuff.xPetResurrect = null;
            v2RandMoveDir = Vector2.Zero;
            v2KnockBackDir = Vector2.Zero;
            enCurrentAction = FrostyFriendAction.GoToPlayer;
            iNextHardUpdate = 0;
            xPlayerLockedOnto = null;
            if (xDizzyStars != null)
            {
                xDizzyStars.bToBeDestroyed = true;
                xDizzyStars = null;
            }
            SendClientInstruction((byte)InstructionToClient.Revive);
        }

        /// <summary>
        /// Server frame, in this order: timers; death and resurrection, which return early;
        /// healing; special actions; a target decision gated by iNextHardUpdate; movement; arrival
        /// at the owner; the idle and cutscene override; and finally the step for the current
        /// action. Later steps overwrite v2RandMoveDir and enCurrentAction set earlier in the same
        /// frame.
        /// </summary>
        public override void OnUpdate()
        {
            base.OnUpdate();

            if (iInvincibilityLeft > 0)
            {
                iInvincibilityLeft--;
                if (iInvincibilityLeft == 0)
                {
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                    xOwner.xRenderComponent.fAlpha = 1.0f;
                }
            }

            if (iNoColliderAfterTeleportCounter > 0)
            {
                iNoColliderAfterTeleportCounter--;
                if (iNoColliderAfterTeleportCounter == 0)
                {
                    xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
                }
            }

            // A desummoned pet runs only the base update and the two timers above.
            if (bDesummoned)
            { return; }

            CheckFade();

            // Checked before the increment below, so it fires on the frame iCounter goes from -60
            // to -59.
            if (iCounter == -60)
            {
                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
            }

            // The pet counts as idle during a cutscene, or when its owner has had no input for
            // more than 3000 frames.
            bool bIdle = Program.game.xCutsceneMaster.bInCutscene || (xPetOwner as PlayerEntity).iFramesWithoutInput > 3000;

            //Cutscene Logic!
            Vector2 v2InCutscene = Vector2.Zero;
            if (Program.game.xCutsceneMaster.bInCutscene)
            {
                v2InCutscene = Program.game.xCutsceneMaster.xActiveCutscene.lv2CloudPositions[(xPetOwner as PlayerEntity).byPlayerNumberOnServer];
            }

            // All three counters advance once per server frame, even while dead.
            iCounter++;
            iNextHardUpdate--;
            iPursuitAnimationCooldown--;

            if (bGonnaDie)
            {
                MoveInDeath();

                if (fDeathSpeed == 0.0f)
                {
                    #region Resurrection

                    if (xOwner.xBaseStats.iHP < xOwner.xBaseStats.iMaxHP)
                    {
                        // The heal per frame is MaxHP divided by the duration in frames. For
                        // example, MaxHP 100 over 10 seconds gives 100 / 600 = 0.166, which
                        // truncates to 0, so 1 HP is given instead every (int)(1 / 0.166) = 6
                        // frames. That adds up to about 100 HP over 600 frames.
                        float fTimeToHeal = SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_TimeToHealFullyFromDeath_Automatic) * 60;
                        int iHealAmount = (int)(xOwner.xBaseStats.iMaxHP / fTimeToHeal);
                        if (iHealAmount < 1)
                        {
                            int iFramesPerHeal = (int)(1.0f / (xOwner.xBaseStats.iMaxHP / fTimeToHeal));
                            if (iCounter % iFramesPerHeal == 0)
                            {
                                iHealAmount = 1;
                            }
                            else
                            {
                                iHealAmount = 0;
                            }
                        }

                        xOwner.xBaseStats.iHP += iHealAmount;
                        // Clamps HP to max when a multi-point heal overshoots.
                        if (xOwner.xBaseStats.iHP > xOwner.xBaseStats.iMaxHP)
                        {
                            xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
                        }
                    }

                    float fReviveDistance = 26.0f;

                    // The server mirrors the client's helper rules and does the healing.
                    if (xResurrectAid.xCurrentResurrector != null)
                    {
                        PlayerView xResurrector = xResurrectAid.xCurrentResurrector;
                        // The same conditions drop the helper: dead, not in an idle or cast
                        // animation, or more than 26 units away.
                        if (xResurrector.xViewStats.bIsDead ||
                            (!Utility.IsWithinRange(xResurrector.xEntity.xRenderComponent.iActiveAnimation, 0, 3) && !Utility.IsWithinRange(xResurrector.xEntity.xRenderComponent.iActiveAnimation, (int)DirectionalCastIndexes.Cast, (int)DirectionalCastIndexes.CastFlipped)) ||
                            Vector2.Distance(xOwner.xTransform.v2Pos, xResurrector.xEntity.xTransform.v2Pos) > fReviveDistance)
                        {
                            if (!xResurrector.xViewStats.bIsDead)
                            {
                                xResurrector.xEntity.xRenderComponent.SwitchAnimation((ushort)((int)DirectionalCastIndexes.DeadIdle + xResurrector.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                            }
                            xResurrectAid.xCurrentResurrector = null;
                        }
                        else
                        {
                            xResurrector.xEntity.xRenderComponent.SwitchAnimation((ushort)((int)DirectionalCastIndexes.Cast + xResurrector.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                            if (xOwner.xBaseStats.iHP < xOwner.xBaseStats.iMaxHP)
                            {
                                // Assisted healing uses its own duration and stacks on top of the
                                // automatic heal already applied this frame.
                                float fTimeToHeal = SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_TimeToHealFullyFromDeath_Assisted) * 60;
                                int iHealAmount = (int)(xOwner.xBaseStats.iMaxHP / fTimeToHeal);
                                if (iHealAmount < 1)
                                {
                                    int iFramesPerHeal = (int)(1.0f / (xOwner.xBaseStats.iMaxHP / fTimeToHeal));
                                    if (iCounter % iFramesPerHeal == 0)
                                    {
                                        iHealAmount = 1;
                                    }
                                    else
                                    {
                                        iHealAmount = 0;
                                    }
                                }

                                xOwner.xBaseStats.iHP += iHealAmount;
                                if (xOwner.xBaseStats.iHP > xOwner.xBaseStats.iMaxHP)
                                {
                                    xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
                                }
                            }
                            else
                            {
                                // When HP is already full during assisted healing, the pet
                                // revives, and the helper plays animation 508 plus its direction,
                                // started 12 ticks in.
                                Revive();
                                xResurrector.xEntity.xRenderComponent.SwitchAnimation((ushort)(508 + xResurrector.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                                xResurrector.xEntity.xRenderComponent.fPassedTicks = 12.0f;
                            }
                        }
                    }
                    else if (xPetOwner is PlayerEntity)
                    {
                        bool bCanStartReviveProcess = true;
                        PlayerView xPlayer = (xPetOwner as PlayerEntity).Owner;
                        if (xPlayer.xViewStats.bIsDead)
                        { bCanStartReviveProcess = false; }
                        if (!Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 0, 3) &&
                            !Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, (int)DirectionalCastIndexes.Cast, (int)DirectionalCastIndexes.CastFlipped))
                        { bCanStartReviveProcess = false; }
                        if (Vector2.Distance(xOwner.xTransform.v2Pos, xPlayer.xEntity.xTransform.v2Pos) > fReviveDistance)
                        { bCanStartReviveProcess = false; }

                        if (bCanStartReviveProcess)
                        {
                            xResurrectAid.xCurrentResurrector = xPlayer;
                        }
                    }

                    // While dead, HP is sent to clients every 10 frames as an absolute value.
                    if (iCounter % 10 == 0)
                    {
                        SendClientInstruction((byte)InstructionToClient.UpdateHealth, xOwner.xBaseStats.iHP);
                    }

                    // Full HP also revives the pet with no helper, so automatic healing alone
                    // brings it back.
                    if (xOwner.xBaseStats.iHP == xOwner.xBaseStats.iMaxHP && bGonnaDie)
                    {
                        Revive();
                    }

                    #endregion Resurrection
                }
                return;
            }

            if (xOwner.xRenderComponent.iActiveAnimation == (int)DirectionalCastIndexes.RoarLight)
            { return; }

            #region Heal

            // Out of combat means more than 300 frames since the last swing. Otherwise, only the
            // defensive stance below heals.
            if (iCounter > iCounterAtLastAttack + 300)
            {
                if (xOwner.xBaseStats.iHP < xOwner.xBaseStats.iMaxHP)
                {
                    float fTimeToHeal = SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_TimeToHealFullyOutOfCombat) * 60;
                    int iHealAmount = (int)(xOwner.xBaseStats.iMaxHP / fTimeToHeal);
                    if (iHealAmount < 1)
                    {
                        int iFramesPerHeal = (int)(1.0f / (xOwner.xBaseStats.iMaxHP / fTimeToHeal));
                        if (iCounter % iFramesPerHeal == 0)
                        {
                            iHealAmount = 1;
                        }
                        else
                        {
                            iHealAmount = 0;
                        }
                    }

                    xOwner.xBaseStats.iHP += iHealAmount;
                    if (xOwner.xBaseStats.iHP > xOwner.xBaseStats.iMaxHP)
                    {
                        xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
                    }
                }
            }
            else
            {

                #region Defensive Heal

                if (bInProtectChill)
                {
                    if (xOwner.xBaseStats.iHP < xOwner.xBaseStats.iMaxHP)
                    {
                        // The defensive stance uses its own heal duration with the same per-frame
                        // or every-N-frames scheme.
                        float fTimeToHeal = SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_TimeToHealFullyInDefensiveStance) * 60;
                        int iHealAmount = (int)(xOwner.xBaseStats.iMaxHP / fTimeToHeal);
                        if (iHealAmount < 1)
                        {
                            int iFramesPerHeal = (int)(1.0f / (xOwner.xBaseStats.iMaxHP / fTimeToHeal));
                            if (iCounter % iFramesPerHeal == 0)
                            {
                                iHealAmount = 1;
                            }
                            else
                            {
                                iHealAmount = 0;
                            }
                        }

                        xOwner.xBaseStats.iHP += iHealAmount;
                        if (xOwner.xBaseStats.iHP > xOwner.xBaseStats.iMaxHP)
                        {
                            xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
                        }
                    }
                }

                #endregion Defensive Heal
            }

            //Apply
            if (iCounter % 10 == 0)
            {
                // While alive, HP is also sent to clients every 10 frames.
                SendClientInstruction((byte)InstructionToClient.UpdateHealth, xOwner.xBaseStats.iHP);
            }

            // In the protect stance the pet neither moves nor decides. It syncs its position and
            // ends the frame.
            if (bInProtectChill)
            {
                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
                return;
            }

            #endregion Heal

            #region Special Actions

            // The pet waits out the duration set by the animation event. Then it returns to
            // Chillin if still locked on something other than its owner, or heads to the owner
            // otherwise. Every ForceChill frame ends here.
            if (enCurrentAction == FrostyFriendAction.ForceChill)
            {
                if (iNextHardUpdate <= 0)
                {
                    if (xPlayerLockedOnto != null && xPlayerLockedOnto != xPetOwner)
                    {
                        enCurrentAction = FrostyFriendAction.Chillin;
                        return;
                    }
                    else
                    {
                        enCurrentAction = FrostyFriendAction.GoToPlayer;
                        xPlayerLockedOnto = xPetOwner;
                        return;
                    }
                }
                else
                {
                    return;
                }
            }


            float fDistOwner = Vector2.Distance(xOwner.xTransform.v2Pos, xPetOwner.xTransform.v2Pos);
            // Outside cutscenes, beyond 250 units from its owner the pet runs back at fast speed.
            // From 250 up to 500 it walks, and shows an exclamation if it drops a non-owner
            // target. At 500 or more it teleports.
            if (fDistOwner > 250f && v2InCutscene == Vector2.Zero)
            {
                enCurrentAction = FrostyFriendAction.GoToPlayer;
                ChangeSpeed(1);

                if (fDistOwner < 500)
                {
                    if (xPlayerLockedOnto != null && xPlayerLockedOnto != xPetOwner)
                    {
                        // The exclamation shares the pet's transform, so it follows it.
                        SortedAnimated xEmote = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        xEmote.xRenderComponent.xTransform = xOwner.xTransform;
                        xEmote.xRenderComponent.v2OffsetRenderPos = new Vector2(8, -13.0f);
                        xEmote.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
                    }
                    xPlayerLockedOnto = xPetOwner;
                }
                else
                {
                    TeleportToOwner();
                }
            }
            else if (xPlayerLockedOnto != null)
            {
                // A target that is dead or untargetable is dropped.
                if (xPlayerLockedOnto.xBaseStats.iHP <= 0 || xPlayerLockedOnto.xBaseStats.bUntargetable)
                {
                    xPlayerLockedOnto = null;
                }
            }

            #endregion Special Actions

            // No decision runs during PostAttackChill. During GoToPlayer, decisions wait until the
            // pet is within 115 of its owner, so no enemy is picked while it returns from farther
            // away.
            if (enCurrentAction != FrostyFriendAction.PostAttackChill)
            {
                if (enCurrentAction != FrostyFriendAction.GoToPlayer || fDistOwner < 115)
                {
                    if (iNextHardUpdate <= 0)
                    {
                        //Perform Core Logic
                        WorldActor xTarget = Program.GetTheGame()._Enemies_GetClosestEnemyByDistanceToHitbox(xOwner.xTransform.v2Pos, 200f,  xOwner.xCollisionComponent.xMovementCollider);

                        float fTargetDistanceToOwner = 9999;
                        // An enemy counts only if it is within 200 of the pet's movement hitbox,
                        // within 300 of the owner, and not of type Chicken. 9999 stands in for "no
                        // target" in the owner distance.
                        if (xTarget != null)
                        {
                            fTargetDistanceToOwner = Vector2.Distance(xTarget.xTransform.v2Pos, xPetOwner.xTransform.v2Pos);
                            if (fTargetDistanceToOwner > 300 || (xTarget as Enemy).enType == EnemyCodex.EnemyTypes.Chicken)
                            {
                                xTarget = null;
                            }
                        }
                        

                        if (xTarget != null)
                        {
                            enCurrentAction = FrostyFriendAction.Walkin;
                        }
                        else if (xPlayerLockedOnto != xPetOwner && v2InCutscene == Vector2.Zero)
                        {
                            // With no enemy and no lock on the owner, a stale target stops
                            // movement. Within 55 of the owner the pet idles, and otherwise it
                            // heads back.
                            if (xPlayerLockedOnto != null)
                            {
                                v2RandMoveDir = Vector2.Zero;
                            }
                            if (fDistOwner < 55)
                            {
                                enCurrentAction = FrostyFriendAction.Chillin;
                            }
                            else
                            {
                                enCurrentAction = FrostyFriendAction.GoToPlayer;
                                xTarget = xPetOwner;
                            }
                        }

                        // The lock is updated unless the pet is already locked on its owner and
                        // found no enemy, which keeps a trip home going.
                        if (xPlayerLockedOnto != xPetOwner || xTarget != null)
                        {
                            xPlayerLockedOnto = xTarget;
                        }

                        // The next decision comes 20 frames later.
                        iNextHardUpdate = 20;
                    }
                }
            }

            // Movement applies only while the animation allows move-cancel. The walk animation is
            // refreshed at most every 15 frames, except when the active id is below Up (12), where
            // it is refreshed at once.
            if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && v2RandMoveDir != Vector2.Zero)
            {
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                if (iPursuitAnimationCooldown <= 0 || xOwner.xRenderComponent.iActiveAnimation < (int)DirectionalSlashIndexes.Up)
                {
                    float fAnimMod = 1.0f;
                    // Above movement speed 2, the walk animation plays 1.5 times as fast.
                    if (xOwner.xBaseStats.fMovementSpeed > 2.0f)
                    {
                        fAnimMod = 1.5f;
                    }

                    Vector2 v2RoughToLookingPos = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
                    // The chosen walk direction blends 80 percent movement direction with 20
                    // percent current facing, biasing the animation toward the way the pet already
                    // looks.
                    Vector2 v2Easing = Vector2.Lerp(v2RandMoveDir, v2RoughToLookingPos, 0.20f);

                    xOwner.xRenderComponent.SwitchAnimation((ushort)((byte)DirectionalWalkIndexes.North + Utility.ConvertV2DirectionToClosestAnimationDirection(v2Easing)), Animation.CancelOptions.IgnoreIfPlaying, fAnimMod);
                    iPursuitAnimationCooldown = 15;
                }
            }

            if (enCurrentAction == FrostyFriendAction.GoToPlayer)
            {
                #region Stuck Handling

                // Every 5 frames, moving less than 6 units counts as stuck. Thirty stuck checks in
                // a row, about 150 frames, teleport the pet to its owner.
                if (iCounter % 5 == 0)
                {
                    if (Vector2.Distance(v2LastPos, xOwner.xTransform.v2Pos) < 6)
                    {
                        iStuckCounter++;
                        if (iStuckCounter >= 30)
                        {
                            TeleportToOwner();
                        }
                    }
                    else
                    {
                        iStuckCounter = 0;
                    }
                    v2LastPos = xOwner.xTransform.v2Pos;
                }

                #endregion Stuck Handling

                // Arriving within 30 of the owner ends the trip: the pet idles, drops its lock,
                // slows down, and clears its movement and idle time.
                if (fDistOwner < 30)
                {
                    xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                    enCurrentAction = FrostyFriendAction.Chillin;
                    xPlayerLockedOnto = null;
                    ChangeSpeed(0);
                    v2RandMoveDir = Vector2.Zero;
                    iTimeChilling = 0;
                }
            }

            // Idling or a cutscene forces Chillin. An idle pet outside a cutscene that is already
            // returning to its owner keeps going.
            if ((bIdle && enCurrentAction != FrostyFriendAction.GoToPlayer) || v2InCutscene != Vector2.Zero)
            {
                enCurrentAction = FrostyFriendAction.Chillin;
                if (v2InCutscene != Vector2.Zero)
                {
                    if (v2CurrentCutsceneTarget != v2InCutscene)
                    {
                        iCurrentCutsceneCounter = 0;
                        v2CurrentCutsceneTarget = v2InCutscene;
                    }
                    else
                    {
                        iCurrentCutsceneCounter++;
                    }


                    // Unlike the client branch, position is not moved here. The direction set here
                    // is applied by the movement step of the next frame.
                    if (Vector2.Distance(v2InCutscene, xOwner.xTransform.v2Pos) > 3.0f && iCurrentCutsceneCounter < 90)
                    {
                        xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

                        v2RandMoveDir = Utility.Normalize(v2InCutscene - xOwner.xTransform.v2Pos);
                        xOwner.xRenderComponent.SwitchAnimation((ushort)((byte)DirectionalWalkIndexes.North + Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir)));
                    }
                    else
                    {
                        if (v2RandMoveDir != Vector2.Zero)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                        }
                        v2RandMoveDir = Vector2.Zero;
                    }
                }
                else
                {
                    v2RandMoveDir = Vector2.Zero;
                }
            }

            // During the last 10 frames of the swing cooldown, the pet circles: it aims at a point
            // 50 units to one side of the target, with iSlashDir choosing the side. When the
            // cooldown is over it returns to Chillin.
            if (enCurrentAction == FrostyFriendAction.PostAttackChill)
            {
                if (xPlayerLockedOnto != null && iNextHardUpdate < 10)
                {
                    // The target direction is rotated a quarter turn and then flipped or kept by
                    // iSlashDir.
                    Vector2 v2Left = Utility.RotateDirectionVector(Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos), (float)Math.PI / 2) * iSlashDir; ;
                    v2RandMoveDir = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos + v2Left * 50 - xOwner.xTransform.v2Pos);
                }
                if (iNextHardUpdate <= 0)
                {
                    enCurrentAction = FrostyFriendAction.Chillin;
                }
            }
            else if (xPlayerLockedOnto != null && !bIdle)
            {
                // Chasing anything other than its owner is done at slow speed.
                if (xPlayerLockedOnto != xPetOwner)
                {
                    ChangeSpeed(0);
                }

                if (enCurrentAction == FrostyFriendAction.Walkin || enCurrentAction == FrostyFriendAction.GoToPlayer)
                {
                    Vector2 v2ClosetPosOnInterestingHitbox = xPlayerLockedOnto.xCollisionComponent.GetClosestPositionToHitbox(xOwner.xTransform.v2Pos);
                    float fDistToClosestTargetPos = Vector2.Distance(v2ClosetPosOnInterestingHitbox, xOwner.xTransform.v2Pos);
                    float fDistanceToPerformAttack = 30.0f;
                    // The pet walks while more than 30 units from the target's hitbox. GoToPlayer
                    // always takes this walking branch, so the owner is never swung at.
                    if (fDistToClosestTargetPos > fDistanceToPerformAttack || enCurrentAction == FrostyFriendAction.GoToPlayer)
                    {
                        // Every 20 frames: if the static raycast returns true, a path is computed
                        // and adopted when the pet has none yet, or when the new path is shorter
                        // and lacks the current first node. Otherwise the path is dropped and the
                        // pet walks straight at the target.
                        if (iCounter % 20 == 0)
                        {
                            if (Program.game._CollisionMaster_RayCastVsStatic(xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos, 3, 3, Utility.CreateIntMask(30)))
                            {
                                List<PathFindingSystem.PFNode> xNewPath = Program.game.xLevelMaster.xPathFinding.FindPath(xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos);
                                if (xNewPath != null)
                                {
                                    if (lxPath == null || (!xNewPath.Contains(lxPath[0]) && PathFindingSystem.PathLengthSquared(lxPath) > PathFindingSystem.PathLengthSquared(xNewPath)))
                                    {
                                        lxPath = xNewPath;
                                    }
                                }
                            }
                            else
                            {
                                lxPath = null;
                            }
                        }

                        if (lxPath == null)
                        {
                            v2RandMoveDir = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                        }
                        else
                        {
                            // The direction eases 10 percent per frame toward the next node. A
                            // node is popped once it is within one frame's travel, and an emptied
                            // path becomes null.
                            v2RandMoveDir = Vector2.Lerp(v2RandMoveDir, Vector2.Normalize(lxPath[0].v2Position - xOwner.xTransform.v2Pos), 0.10f);

                            if (Vector2.Distance(lxPath[0].v2Position, xOwner.xTransform.v2Pos) <= xOwner.xBaseStats.fMovementSpeed)
                            {
                                lxPath.RemoveAt(0);
                                if (lxPath.Count == 0)
                                {
                                    lxPath = null;
                                }
                            }
                        }

                    }
                    else
                    {
                        // The pet is in range: it records the swing time, picks a circling side,
                        // and alternates the swing type.
                        iCounterAtLastAttack = iCounter;

                        byte byAddAnimationIndex = 0;
                        iSlashDir = CAS.RandomInLogic.Next(2) == 0 ? 1 : -1;
                        if (iLastAttackType == 1)
                        {
                            byAddAnimationIndex = 4;
                        }

                        //Attack
                        Vector2 v2ClosestPoint = xPlayerLockedOnto.xCollisionComponent.GetClosestPositionToHitbox(xOwner.xTransform.v2Pos);
                        iLastAttackType *= -1;
                        // The pet swings only when lined up within 7 units on X (vertical slash)
                        // or on Y (horizontal slash). Otherwise it steps along Y when the X gap is
                        // the smaller one, and along X otherwise, and swings on a later frame.
                        if (MathHelper.Distance(xOwner.xTransform.v2Pos.X, v2ClosestPoint.X) < 7)
                        {
                            enCurrentAction = FrostyFriendAction.PostAttackChill;
                            
                            // The cooldown starts at 60 frames.
                            iNextHardUpdate = 60;
                            
                            if (iFrenzyCounter > 0)
                            {
                                // Frenzy shortens the cooldown. For example, FrenzyASPD 50 gives
                                // (int)(60 / 1.5) = 40.
                                iNextHardUpdate = (int)(60 / (1 + SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_FrenzyASPD) / 100.0f));
                            }
                            // Part of the owner's cast speed then shortens the cooldown further.
                            // For example, with fCastSPDFactor 1.25 the gap is 40 - 40 / 1.25 = 8,
                            // and at 50 percent conversion 4 frames are removed, leaving 36.
                            float fOldSpeed = iNextHardUpdate - iNextHardUpdate / xPetOwner.xBaseStats.fCastSPDFactor;
                            fOldSpeed *= SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_CSPDConvertedToASPDInPCT) / 100.0f;
                            iNextHardUpdate = (int)(iNextHardUpdate - fOldSpeed);

                            // A pet with smaller Y than its target slashes Down, and otherwise Up.
                            if (xOwner.xTransform.v2Pos.Y < xPlayerLockedOnto.xTransform.v2Pos.Y)
                            {
                                Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(DirectionalSlashIndexes.Down + byAddAnimationIndex));
                                v2RandMoveDir = Vector2.Zero;
                            }
                            else
                            {
                                Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(DirectionalSlashIndexes.Up + byAddAnimationIndex));
                                v2RandMoveDir = Vector2.Zero;
                            }
                        }
                        else if (MathHelper.Distance(xOwner.xTransform.v2Pos.Y, v2ClosestPoint.Y) < 7)
                        {
                            enCurrentAction = FrostyFriendAction.PostAttackChill;
                            
                            // Like vertical swings, this branch gets the frenzy reduction and the
                            // cast speed conversion.
                            iNextHardUpdate = 60;
                            if (iFrenzyCounter > 0)
                            {
                                iNextHardUpdate = (int)(60 / (1 + SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_FrenzyASPD) / 100.0f));
                            }
                            float fOldSpeed = iNextHardUpdate - iNextHardUpdate / xPetOwner.xBaseStats.fCastSPDFactor;
                            fOldSpeed *= SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_CSPDConvertedToASPDInPCT) / 100.0f;
                            iNextHardUpdate = (int)(iNextHardUpdate - fOldSpeed);

                            // A pet left of its target (smaller X) slashes Right, and otherwise
                            // Left.
                            if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.xTransform.v2Pos.X)
                            {
                                Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(DirectionalSlashIndexes.Right + byAddAnimationIndex));
                                v2RandMoveDir = Vector2.Zero;
                            }
                            else
                            {
                                Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(DirectionalSlashIndexes.Left + byAddAnimationIndex));
                                v2RandMoveDir = Vector2.Zero;
                            }
                        }
                        else if (MathHelper.Distance(xOwner.xTransform.v2Pos.X, v2ClosestPoint.X) < MathHelper.Distance(xOwner.xTransform.v2Pos.Y, v2ClosestPoint.Y))
                        {
                            if (xOwner.xTransform.v2Pos.Y < v2ClosestPoint.Y)
                            {
                                v2RandMoveDir = new Vector2(0.0f, 1.0f);
                            }
                            else
                            {
                                v2RandMoveDir = new Vector2(0.0f, -1.0f);
                            }
                        }
                        else
                        {
                            if (xOwner.xTransform.v2Pos.X < v2ClosestPoint.X)
                            {
                                v2RandMoveDir = new Vector2(1.0f, 0.0f);
                            }
                            else
                            {
                                v2RandMoveDir = new Vector2(-1.0f, 0.0f);
                            }
                        }

                    }
                }
            }
            else if (enCurrentAction == FrostyFriendAction.Chillin)
            {
                // While standing still, the pet holds its facing idle for the first 180 frames.
                // After that, every 264th frame plays a random idle id from 0 to 3.
                if (v2RandMoveDir == Vector2.Zero)
                {
                    iTimeChilling++;
                    if (iTimeChilling < 180)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection); 
                    }
                    else if (iTimeChilling % 264 == 0)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)CAS.RandomInVisual.Next(4));
                    }
                }
            }

            // At the end of every frame that reaches this line, the server position is set to the
            // final local position.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        #endregion Methods
    }
}

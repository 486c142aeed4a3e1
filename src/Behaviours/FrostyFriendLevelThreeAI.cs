/*
 * Runs the behaviour of a level-three frosty pet that follows its owning player, fights nearby
 * enemies, falls when killed, heals and revives, and walks to its marked spot during cutscenes.
 * OnUpdate holds the decision logic and sends numbered instructions through SendClientInstruction,
 * and InstructionsFromServer decodes those on clients. OnClientUpdate handles the client side: it
 * blinks during invincibility, controls the cutscene walk and tracks a resurrecting player. Both
 * update paths share the same state: the enCurrentAction mode, the iNextHardUpdate countdown, the
 * v2RandMoveDir movement vector and the xPlayerLockedOnto target. Animation events arrive in
 * OnAnimationCallback, which turns colliders on, destroys the pet, pauses its attacks, builds the
 * short-lived slam attack phase or spawns slash effects.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// The base class supplies the pet owner, invincibility, buff, fade, teleport and resurrect-aid
    /// state. This class uses those members in its own update, death and revive logic.
    /// </summary>
    public class FrostyFriendLevelThreeAI : FrostyFriendBaseAI
    {
        /// <summary>
        /// Starts negative as a spawn delay. At -60 the movement colliders switch on, and while it
        /// is still below zero the collision animation event enables only the combat group. After
        /// that it counts every OnUpdate frame and drives all the modulo timers below. For example,
        /// -120 reaches -60 after 60 ticks.
        /// </summary>
        int iCounter = -120;
        /// <summary>
        /// A countdown that OnUpdate lowers by one each frame. When it reaches zero or below, the
        /// pet picks a new target or leaves a chill state. Target selection sets it to 20 and
        /// attacks or slams set it to about 60. Kill sets it to 900000 so it cannot run out while
        /// the pet lies dead.
        /// </summary>
        int iNextHardUpdate = 30;
        /// <summary>
        /// Holds 0 for the slow speed and 1 for the fast speed. It starts at 0, so an early
        /// ChangeSpeed(0) returns without sending anything.
        /// </summary>
        int iCurrentSpeed;
        /// <summary>
        /// Stores the iCounter value when the last attack started. Out-of-combat healing begins 300
        /// frames after it, and stuck detection while chasing waits 60 frames after it.
        /// </summary>
        int iCounterAtLastAttack;
        /// <summary>
        /// The unit direction the pet moves in each frame, scaled by its movement speed. After Kill
        /// it instead holds the scaled fly-away vector that MoveInDeath applies.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;
        public AttackPhase xAttackPhaseSlam = null;
        public AttackPhase xAttackPhaseEnvironmentTrample = null;
        /// <summary>
        /// Counts the frames the slam phase stays registered. The slam event sets it to 6, and
        /// OnUpdate unregisters the phase when it reaches 0.
        /// </summary>
        int iSlamAttackPhaseTimer = 0;
        /// <summary>
        /// Set to 1 or -1 at random for each attack. It chooses which side of the target the pet
        /// sidesteps to during PostAttackChill.
        /// </summary>
        int iSlashDir = 1;
        /// <summary>
        /// Flips between 1 and -1 with each attack. When it is 1 the attack animation index is
        /// shifted by 4, so the two animation rows alternate.
        /// </summary>
        int iLastAttackType = 1;
        Vector2 v2KnockBackDir = Vector2.Zero;
        /// <summary>
        /// Limits how often OnUpdate changes the walking animation: at most once every 15 frames
        /// unless the pet is idle.
        /// </summary>
        int iPursuitAnimationCooldown = 0;
        /// <summary>
        /// Works as the death-fall multiplier. It is 1 while the fall starts, 0.85 in the middle
        /// frames, and 0 once the pet has landed. A value of 0 enables healing, resurrection and
        /// the early return in MoveInDeath.
        /// </summary>
        float fDeathSpeed = 1.0f;
        public FrostyFriendAction enCurrentAction;
        /// <summary>
        /// Counts the frames spent idle in Chillin. For the first 180 frames it keeps resetting to
        /// the idle animation for the current facing, and after that it picks a random idle
        /// animation.
        /// </summary>
        int iTimeChilling;
        /// <summary>
        /// The cutscene position the pet is walking to, or Vector2.Zero when there is none. A new
        /// target resets iCurrentCutsceneCounter.
        /// </summary>
        Vector2 v2CurrentCutsceneTarget;
        /// <summary>
        /// Frames spent walking toward the current cutscene target. The walk stops after 90 frames
        /// even if the pet has not arrived.
        /// </summary>
        int iCurrentCutsceneCounter;
        /// <summary>
        /// Frames left during which movement colliders stay ghosted after a teleport or cutscene
        /// exit. Both update methods count it down and restore NonGhost when it reaches 0.
        /// </summary>
        int iNoColliderAfterTeleportCounter;
        /// <summary>
        /// The NPC given here becomes xOwner, the body that this AI moves, animates and damages.
        /// </summary>
        public FrostyFriendLevelThreeAI(NPC xEnemy)
        {
            this.xOwner = xEnemy;
        }

        /// <summary>
        /// OnUpdate and OnClientUpdate cast xPetOwner to PlayerEntity without checking, so it must
        /// be a PlayerEntity before either update runs.
        /// </summary>
        public void SetOwner(WorldActor xOwner)
        {
            this.xPetOwner = xOwner;
        }

        /// <summary>
        /// Ghosts the movement colliders so the pet can pass through whatever is at its arrival
        /// point. The counter set here makes either update method restore them after 40 frames.
        /// </summary>
        public override void OnTeleport()
        {
            xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
            this.iNoColliderAfterTeleportCounter = 40;
        }

        /// <summary>
        /// Clients only react to the instruction sent below, so the launch direction and removal
        /// report are worked out once here. The pet flies away from the attacker at a force equal
        /// to the killing hit's damage modifier, capped at 1.5. For example, a modifier of 2.0 with
        /// the attacker due west gives (1.5, 0).
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2Dir = Utility.Normalize(this.xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fForce = xKillingAP.xStats.fDamageModifier;

                if (fForce > 1.5f)
                {
                    fForce = 1.5f;
                }

                v2Dir *= fForce;

                // Kill multiplies the vector by 1.5 again. In the example above the pet starts the
                // fall moving 2.25 units per frame.
                this.Kill(v2Dir);

                // Instruction 4 passes the same vector, so clients call Kill with an identical fly
                // direction.
                this.SendClientInstruction(4, v2Dir.X, v2Dir.Y);
                Program.game._Enemies_ReportWorldActorRemoval(xOwner);
            }
        }

        /// <summary>
        /// Puts the pet into its dying state. The bGonnaDie guard makes a second call do nothing,
        /// for example when a client receives instruction 4 after dying locally. It picks animation
        /// 25 for a leftward fly direction and 27 otherwise. It also turns off combat collision and
        /// makes movement ghost so the falling body hits and blocks nothing.
        /// </summary>
        public void Kill(Vector2 v2FlyDir)
        {
            if (this.bGonnaDie)
            {
                return;
            }
            this.iNextHardUpdate = 900000;
            if (v2FlyDir.X < 0)
            {
                xOwner.xRenderComponent.SwitchAnimation(25, Animation.CancelOptions.IgnoreIfPlaying);
            }
            else
            {
                xOwner.xRenderComponent.SwitchAnimation(27, Animation.CancelOptions.IgnoreIfPlaying);
            }
            xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
            this.v2RandMoveDir = v2FlyDir * 1.5f;
            this.xOwner.xAttackPhase.CancelPhase();

            // Position and animation sync are turned off so the local fall driven by MoveInDeath
            // is not overwritten by server updates.
            this.xOwner.bSyncAnimationWithServer = false;
            this.xOwner.bSyncNetworkPosition = false;

            this.bGonnaDie = true;

            this.CommonDeathLogic();
        }

        /// <summary>
        /// Sets the chill mode speed to slow or fast
        /// </summary>
        /// <param name="iDrive">0 = slow, 1 = fast</param>
        public void ChangeSpeed(int iDrive)
        {
            // OnUpdate calls this on most frames. The early return keeps it from resending
            // instruction 2 or 3 and rewriting the base speed when nothing changed. Speed 0 sets
            // base move speed 2 and speed 1 sets 3. Clients get the matching instruction, which
            // runs this same method with the same value.
            if (iDrive == this.iCurrentSpeed)
            {
                return;
            }
            iCurrentSpeed = iDrive;
            if (iDrive == 0)
            {
                this.xOwner.xBaseStats.fBaseMoveSpeed = 2.0f;
                this.SendClientInstruction(2);
            }
            else
            {
                this.xOwner.xBaseStats.fBaseMoveSpeed = 3.0f;
                this.SendClientInstruction(3);
            }
        }

        /// <summary>
        /// Will help the fluffly fluff move in the direction it wants to on death.
        /// </summary>
        public void MoveInDeath()
        {
            // Moves the falling pet a little each frame, with a speed that depends on the death
            // animation's rendered frame. Frames up to 5 use the full vector. Frames in the 6 to 9
            // range use 85% of it. Any later frame stops the pet, and that zero speed unlocks the
            // healing and revive code. For example, a vector of (2.25, 0) moves 2.25 and then
            // 1.9125 units per frame.
            if(this.fDeathSpeed == 0.0f)
            {
                return;
            }
            int iFrame = this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;

            if (Utility.IsWithinRange(iFrame, 6, 9))
            {
                this.fDeathSpeed = 0.85f;
            }
            else if (iFrame > 9)
            {
                this.fDeathSpeed = 0.0f;

                // The dizzy stars are created only once, because xDizzyStars is then no longer
                // null. They are created only for the pet whose owner is the local player's
                // entity.
                if (this.xDizzyStars == null && xPetOwner == CAS.LocalPlayer.xEntity)
                {
                    this.xDizzyStars = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Vilya_Stars, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    this.xDizzyStars.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 2;
                    this.xDizzyStars.xRenderComponent.v2OffsetRenderPos.Y = -15;
                    if (this.xOwner.byAnimationDirection == 1)// left
                    {
                        this.xDizzyStars.xRenderComponent.v2OffsetRenderPos.X = -30;
                    }
                    else
                    {
                        this.xDizzyStars.xRenderComponent.v2OffsetRenderPos.X = 30;
                    }
                    // The stars share the pet's transform, so they follow it. The offsets set
                    // above are applied relative to the pet.
                    this.xDizzyStars.xRenderComponent.xTransform = this.xOwner.xTransform;
                }
            }
            // The server position is copied from the local position so the sync target matches the
            // fall.
            this.xOwner.xTransform.v2Pos += this.v2RandMoveDir * this.fDeathSpeed;
            this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }

        /// <summary>
        /// Dispatches the numbered instructions that the other side sends through
        /// SendClientInstruction. Each ID maps to the local method with the same effect, so both
        /// sides end up in the same state.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // Instruction 0 stores the knockback direction and turns off animation-driven
                // movement for the current animation.
                this.v2KnockBackDir = new Vector2(afParams[0], afParams[1]);
                this.xOwner.xRenderComponent.GetCurrentAnimation().bDisableAnimationMovement = true;
            }
            else if (byInstructionID == 1)
            {
                this.Revive();
            }
            else if(byInstructionID == 2)
            {
                this.ChangeSpeed(0);
            }
            else if(byInstructionID == 3)
            {
                this.ChangeSpeed(1);
            }
            else if(byInstructionID == 4)
            {
                this.Kill(new Vector2(afParams[0], afParams[1]));
            }
            else if (byInstructionID == 5)
            {

                // Instruction 5 without a value heals 1 HP, stopping at the maximum. With a value
                // it sets HP exactly, which is the form OnUpdate sends every 10 frames.
                if (afParams.Length == 0)
                {
                    if (this.xOwner.xBaseStats.iHP < this.xOwner.xBaseStats.iMaxHP)
                    {
                        this.xOwner.xBaseStats.iHP += 1;
                    }
                }
                else
                {
                    this.xOwner.xBaseStats.iHP = (int)afParams[0];
                }
            }
            else if (byInstructionID == 6)
            {
                this.ActivateDefensiveBuff();
            }
            else if (byInstructionID == 7)
            {
                this.ActivateOffenseBuff();
            }
            else if (byInstructionID == 8)
            {
                this.ActivateSlam();
            }
            else if (byInstructionID == 100)
            {
                this.TeleportToOwner();
            }
            else if (byInstructionID == 101)
            {
                this.TriggerInvincibility(30);
            }
        }

        /// <summary>
        /// Lowered by one each OnUpdate frame and allowed to go below zero, because it is only
        /// compared with zero. The damage sound therefore plays at most once every 45 frames.
        /// </summary>
        int iDamageSoundDelay = 0;
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (this.iDamageSoundDelay <= 0)
            {
                this.iDamageSoundDelay = 45;
                Program.game.xSoundSystem.PlayCue("frosty_lvl3_damage", this.xOwner.xTransform);
            }
            int iBreak = xAtPhase.xStats.iBreakingPower;
            int iBreakThreshold = xOwner.xBaseStats.iKnockbackResistance;

            // A hit stops the pet's current movement unless it is dying. This keeps the death fly
            // vector that MoveInDeath relies on.
            if (!this.bGonnaDie)
            {
                this.v2RandMoveDir = Vector2.Zero;
            }
            base.OnHitByAttack(xAtColData, xAtPhase);
        }

        /// <summary>
        /// The first alterable value on the animation event chooses the action. 0 turns collision
        /// on, 1 destroys the pet, 2 starts a no-attack pause, 10 builds the slam hitbox, and 20
        /// spawns a slash effect, with the second value choosing its variant.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0.0f) // Collision on
            {
                // During the negative spawn countdown only the combat group is enabled. This
                // matches the update methods, which enable movement colliders separately at -60.
                if (iCounter >= 0)
                {
                    xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                }
                else
                {
                    xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
                }

                if (this.xAttackPhaseEnvironmentTrample != null)
                {
                    this.xAttackPhaseEnvironmentTrample.RegisterCurrent();
                }
            }
            else if(xIns.xEvent.afAlterableValues[0] == 1.0f) // self egg
            {
                // Marks the pet for destruction and releases everything it owns: the stars and any
                // registered slam or trample phase. None of them stays alive after the body is
                // gone.
                this.xOwner.bToBeDestroyed = true;
                if (this.xDizzyStars != null)
                {
                    this.xDizzyStars.bToBeDestroyed = true;
                    this.xDizzyStars = null;
                }
                if (this.xAttackPhaseSlam != null)
                {
                    this.xAttackPhaseSlam.UnregisterCurrent();
                    this.xAttackPhaseSlam = null;
                }
                if (this.xAttackPhaseEnvironmentTrample != null)
                {
                    this.xAttackPhaseEnvironmentTrample.UnregisterCurrent();
                    this.xAttackPhaseEnvironmentTrample = null;
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2.0f) // prevent attacking for a wee while.
            {
                this.enCurrentAction = FrostyFriendAction.ForceChill;
                // The duration is in seconds and is multiplied by 60 to get frames. For example, 2
                // seconds gives 120 frames of ForceChill, after which OnUpdate sends the pet back
                // toward its owner.
                this.iNextHardUpdate = (int)((SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_GuardNoAttackDuration)) * 60);
                this.v2RandMoveDir = Vector2.Zero;
            }
            else if(xIns.xEvent.afAlterableValues[0] == 10.0f)
            {
                // The slam hitbox is built only off the client. Any previous slam phase is
                // unregistered first, so at most one is registered at a time. OnUpdate removes
                // this one after the 6 frames set below.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    if (this.xAttackPhaseSlam != null)
                    {
                        this.xAttackPhaseSlam.UnregisterCurrent();
                        this.xAttackPhaseSlam = null;
                    }
                    this.iSlamAttackPhaseTimer = 6;
                    this.xAttackPhaseSlam = new AttackPhase(xOwner);
                    this.xAttackPhaseSlam.lenLayers.Add(Collider.ColliderLayers.Enemies);
                    this.xAttackPhaseSlam.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                    if (CAS.PVPEnabled)
                    {
                        this.xAttackPhaseSlam.lenLayers.Add(Collider.ColliderLayers.Players);
                    }
                    // A sphere of radius 41 centred on the pet's transform, so it stays on the pet
                    // if the pet moves during the six frames.
                    SphereCollider yCol = new SphereCollider(41, new Vector2(0, 0), xOwner.xTransform, 10000, this.xOwner);
                    this.xAttackPhaseSlam.lxCurrentColliders.Add(yCol);
                    yCol.xAttackPhase = xAttackPhaseSlam;
                    // Each entity that was hit is remembered, so it takes the slam at most once
                    // even though the phase lasts several frames.
                    this.xAttackPhaseSlam.xStats.bRememberHitEntities = true;
                    this.xAttackPhaseSlam.xStats.iBreakingPower = 9;
                    this.xAttackPhaseSlam.xStats.fKnockBack = 50;
                    // The slam deals five times the pet's base attack. For example, a base ATK of
                    // 20 gives 100 base damage.
                    this.xAttackPhaseSlam.xStats.iBaseDamage = xOwner.xBaseStats.iBaseATK * 5;
                    this.xAttackPhaseSlam.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                    this.xAttackPhaseSlam.xStats.enAttackElement = AttackStats.Element.Ice;
                    this.xAttackPhaseSlam.xStats.enAttackType = AttackStats.Type.Magical;
                    this.xAttackPhaseSlam.xStats.bKnockBackOwner = false;
                    ((SoG.SphereCollider)this.xAttackPhaseSlam.lxCurrentColliders[0]).ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
                    this.xAttackPhaseSlam.xStats.enAttackCategory = AttackStats.Category.Summon;
                    this.xAttackPhaseSlam.RegisterCurrent();
                }
            }
            else if(xIns.xEvent.afAlterableValues[0] == 20.0f)
            {
                // Picks a position offset for the effect from the pet's facing (0 down, 1 left, 2
                // up, otherwise right). Variant 0 has four offsets, variant 1 has one for down and
                // one for everything else, and variant 2 has one for left and one for everything
                // else. The effect is drawn one unit higher than the pet.
                if (xIns.xEvent.afAlterableValues[1] == 0.0f)
                {
                    Vector2 v2Pos;
                    if (this.xOwner.byAnimationDirection == 0) // down
                    {
                        v2Pos = new Vector2(-4, -20);
                    }
                    else if (this.xOwner.byAnimationDirection == 1) // left
                    {
                        v2Pos = new Vector2(23, 0);
                    }
                    else if (this.xOwner.byAnimationDirection == 2) // up
                    {
                        v2Pos = new Vector2(9, 9);
                    }
                    else// right
                    {
                        v2Pos = new Vector2(-18, 1);
                    }

                    SortedAnimated yAddedEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + v2Pos, SortedAnimated.SortedAnimatedEffects.FrostyFriendAttackEffectA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                    yAddedEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1;
                }
                else if (xIns.xEvent.afAlterableValues[1] == 1.0f)
                {
                    Vector2 v2Pos;
                    if (this.xOwner.byAnimationDirection == 0) // down
                    {
                        v2Pos = new Vector2(4, -20);
                    }
                    else
                    {
                        v2Pos = new Vector2(-9, 9);
                    }

                    SortedAnimated yAddedEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + v2Pos, SortedAnimated.SortedAnimatedEffects.FrostyFriendAttackEffectA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    yAddedEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1;
                }
                else if (xIns.xEvent.afAlterableValues[1] == 2.0f)
                {
                    Vector2 v2Pos;
                    if (this.xOwner.byAnimationDirection == 1) // left
                    {
                        v2Pos = new Vector2(25, -4);
                    }
                    else //right
                    {
                        v2Pos = new Vector2(-21, -4);
                    }
                    SortedAnimated yAddedEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + v2Pos, SortedAnimated.SortedAnimatedEffects.FrostyFriendAttackEffectB, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    yAddedEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1;
                }
            }
        }
        /// <summary>
        /// Client-side frame update. It blinks the pet while invincible, runs the spawn and
        /// teleport collider countdowns, takes local control of movement in cutscenes, and, when
        /// the pet is dead, tracks which player is resurrecting it. Healing and the actual revive
        /// come from the server through instructions.
        /// </summary>
        public override void OnClientUpdate()
        {
            base.OnClientUpdate();

            if (iInvincibilityLeft > 0)
            {
                // Hides the pet for 4 of every 12 game frames to make it blink. When the countdown
                // ends it becomes fully visible and gets combat collision back.
                if (Program.game.xStateMaster.iInGameFrameUpdates % 12 < 4)
                {
                    xOwner.xRenderComponent.fAlpha = 0.0f;
                }
                else
                {
                    xOwner.xRenderComponent.fAlpha = 1.0f;
                }

                iInvincibilityLeft -= 1;
                if (iInvincibilityLeft == 0)
                {
                    xOwner.xRenderComponent.fAlpha = 1.0f;
                    xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
                }
            }

            if (bDesummoned)
            {
                return;
            }
            // On the client the spawn counter only advances while it is negative, and the cutscene
            // idle branch below moves it further.
            if (iCounter < 0)
            {
                iCounter++;
                if (iCounter == -60)
                {
                    xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.Movement);
                }
            }


            if (this.iNoColliderAfterTeleportCounter > 0)
            {
                this.iNoColliderAfterTeleportCounter -= 1;
                if (this.iNoColliderAfterTeleportCounter == 0)
                {
                    xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.NonGhost);
                }
            }

            this.CheckFade();

            Vector2 v2CutsceneTarget = Vector2.Zero;

            // Each player has a cloud position indexed by their server player number. Vector2.Zero
            // means no target, which the checks below rely on.
            if (Program.game.xCutsceneMaster.bInCutscene)
            {
                v2CutsceneTarget = Program.game.xCutsceneMaster.xActiveCutscene.lv2CloudPositions[((PlayerEntity)xPetOwner).byPlayerNumberOnServer];
            }

            if (v2CutsceneTarget != Vector2.Zero)
            {
                // During a cutscene the client moves the pet itself, so server sync is turned off
                // until the target goes away.
                xOwner.bSyncAnimationWithServer = false;
                xOwner.bSyncNetworkPosition = false;
                if (this.v2CurrentCutsceneTarget != v2CutsceneTarget)
                {
                    this.iCurrentCutsceneCounter = 0;
                    this.v2CurrentCutsceneTarget = v2CutsceneTarget;
                }
                else
                {
                    this.iCurrentCutsceneCounter += 1;
                }

                // The pet walks while it is more than 3 units from the target and for at most 90
                // frames (1.5 seconds). It then stops even if it was blocked. While walking it is
                // ghosted and uses walk animation 4 plus its direction.
                if (Vector2.Distance(v2CutsceneTarget, xOwner.xTransform.v2Pos) > 3 && this.iCurrentCutsceneCounter < 1.5f * 60)
                {
                    xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

                    v2RandMoveDir = Utility.Normalize(v2CutsceneTarget - xOwner.xTransform.v2Pos);
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir)));
                    xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                }
                else
                {
                    if (v2RandMoveDir != Vector2.Zero)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                    }

                    v2RandMoveDir = Vector2.Zero;
                    iCounter += 1;
                    // About every 4.4 seconds of standing still, it picks a random animation from
                    // 0 to 3, the same range the facing-based idle switch uses.
                    if (iCounter % (4.4 * 60) == 0)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)CAS.RandomInVisual.Next(4));
                    }
                }
            }
            else if (!bGonnaDie)
            {
                xOwner.bSyncAnimationWithServer = true;
                xOwner.bSyncNetworkPosition = true;

                // When the cutscene ends, sync is restored and a 10-frame ghost period lets the
                // pet leave any overlap at its cutscene spot.
                if(v2CurrentCutsceneTarget != Vector2.Zero)
                {
                    this.v2CurrentCutsceneTarget = Vector2.Zero;
                    this.iNoColliderAfterTeleportCounter = 10;
                }
            }

            if (bGonnaDie)
            {
                MoveInDeath();
                // Only the owner's own client does this, and only after the fall has ended, and
                // never in the RogueLike game mode. It tracks which player is resurrecting the pet
                // so that player's animation can be shown locally.
                if (((PlayerEntity)xPetOwner).Owner == CAS.LocalPlayer && this.fDeathSpeed == 0.0f && CAS.GameMode != StateMaster.GameModes.RogueLike)
                {
                    float maxReviveDist = 45f;

                    if (this.xResurrectAid.xCurrentResurrector != null)
                    {
                        PlayerView xVictim = this.xResurrectAid.xCurrentResurrector;

                        // The resurrector is dropped if they are dead, if their animation is
                        // outside the 0 to 3 and 512 to 515 ranges, or if they are more than 45
                        // units away. A live player is switched to animation 516 plus their
                        // direction, and the aid counter is reset.
                        if (xVictim.xViewStats.bIsDead || ((!Utility.IsWithinRange(xVictim.xEntity.xRenderComponent.iActiveAnimation, 0, 3) && !Utility.IsWithinRange(xVictim.xEntity.xRenderComponent.iActiveAnimation, 512, 515)) || Vector2.Distance(this.xOwner.xTransform.v2Pos, xVictim.xEntity.xTransform.v2Pos) > maxReviveDist))
                        {
                            if (!xVictim.xViewStats.bIsDead)
                            {
                                xVictim.xEntity.xRenderComponent.SwitchAnimation((ushort)(516 + xVictim.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                            }
                            this.xResurrectAid.iCounter = 0;
                            this.xResurrectAid.xCurrentResurrector = null;
                        }
                        else
                        {
                            xVictim.xEntity.xRenderComponent.SwitchAnimation((ushort)(512 + xVictim.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }
                    else if (xPetOwner is PlayerEntity)
                    {
                        // No one is resurrecting yet. The owner becomes the resurrector if they
                        // are alive, within 45 units and playing an animation in the 0 to 3 or 512
                        // to 515 range.
                        bool seesPlayer = true;
                        PlayerView xPlayer = ((PlayerEntity)xPetOwner).Owner;
                        if (xPlayer.xViewStats.bIsDead)
                        {
                            seesPlayer = false;
                        }
                        if (!Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 0, 3) && !Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 512, 515))
                        {
                            seesPlayer = false;
                        }
                        if (Vector2.Distance(this.xOwner.xTransform.v2Pos, xPlayer.xEntity.xTransform.v2Pos) > maxReviveDist)
                        {
                            seesPlayer = false;
                        }
                        if (seesPlayer)
                        {
                            this.xResurrectAid.xCurrentResurrector = xPlayer;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts the slam. On a client it always runs, because it only arrives there through
        /// instruction 8. Elsewhere it needs the slam cooldown below 15 frames. It stops the pet in
        /// ForceChill for 60 frames and plays animation 60, whose event 10 builds the slam hitbox.
        /// </summary>
        public override void ActivateSlam()
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client || this.iCooldownSlamSkill < 15)
            {
                // If the pet is in its defensive stance, it leaves it first (off-client) by
                // calling ActivateDefensiveBuff.
                if (this.bInProtectChill && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    this.ActivateDefensiveBuff();
                }

                // The cooldown is set in seconds and stored in frames. For example, 5 seconds
                // gives 300.
                this.iCooldownSlamSkill = (int)((SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_SmashCooldown)) * 60);
                this.enCurrentAction = FrostyFriendAction.ForceChill;
                this.iNextHardUpdate = 60;
                this.v2RandMoveDir = Vector2.Zero;

                this.SendClientInstruction(8);

                this.xOwner.xRenderComponent.SwitchAnimation(60);
            }
        }

        /// <summary>
        /// Reverses Kill. It does nothing unless the pet is dying. It resets the fall speed,
        /// restores all colliders, non-ghost movement and server sync, and clears the owner's
        /// pet-resurrect GUI entry. The pet goes back to GoToPlayer with iNextHardUpdate at 0, so
        /// the next OnUpdate picks a target straight away. Instruction 1 makes clients revive the
        /// same way.
        /// </summary>
        public override void Revive()
        {
            if (!this.bGonnaDie)
            {
                return;
            }
            this.fDeathSpeed = 1.0f;
            this.xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
            this.bGonnaDie = false;

            this.CommonReviveLogic();
            xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.All);
            xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.NonGhost);

            this.xOwner.bSyncAnimationWithServer = true;
            this.xOwner.bSyncNetworkPosition = true;

            ((PlayerEntity)xPetOwner).Owner.xGUIStuff.xPetResurrect = null;
            this.v2RandMoveDir = Vector2.Zero;
            this.v2KnockBackDir = Vector2.Zero;

            this.enCurrentAction = FrostyFriendAction.GoToPlayer;
            this.iNextHardUpdate = 0;
            this.xPlayerLockedOnto = null;

            if (this.xDizzyStars != null)
            {
                this.xDizzyStars.bToBeDestroyed = true;
                this.xDizzyStars = null;
            }

            this.SendClientInstruction(1);
        }

        /// <summary>
        /// The main per-frame logic. It runs timers, then death and healing (returning early while
        /// dying), then passive regeneration and HP sync. After that it handles the defensive
        /// stance and ForceChill, the leash to the owner, target selection, movement with walk
        /// animations, arrival and stuck checks, and cutscene control. Last come the attack
        /// approach or attack itself and the idle animations. The server position is copied from
        /// the local position at the end.
        /// </summary>
        public override void OnUpdate()
        {
            base.OnUpdate();
            this.iDamageSoundDelay -= 1;
            if (this.iNoColliderAfterTeleportCounter > 0)
            {
                this.iNoColliderAfterTeleportCounter -= 1;
                if (this.iNoColliderAfterTeleportCounter == 0)
                {
                    xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.NonGhost);
                }
            }

            // The slam phase lasts the 6 frames set by the animation event and is unregistered
            // here when it expires.
            if (this.iSlamAttackPhaseTimer > 0)
            {
                this.iSlamAttackPhaseTimer -= 1;
                if (this.iSlamAttackPhaseTimer == 0 && this.xAttackPhaseSlam != null)
                {
                    this.xAttackPhaseSlam.UnregisterCurrent();
                    this.xAttackPhaseSlam = null;
                }
            }
            // When invincibility runs out, combat collision and full visibility are restored.
            if (iInvincibilityLeft > 0)
            {
                this.iInvincibilityLeft -= 1;
                if (this.iInvincibilityLeft == 0)
                {
                    xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
                    xOwner.xRenderComponent.fAlpha = 1.0f;
                }
            }

            if (bDesummoned)
            {
                return;
            }

            // This is checked before the increment further down, so it fires on the frame the
            // counter stands at -60.
            if (iCounter == -60)
            {
                xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.Movement);
            }

            this.CheckFade();

            // Dumb mode applies during cutscenes or after the owner has gone more than 3000 frames
            // without input. In it the pet stops chasing enemies and falls back to Chillin.
            bool bInstantDumbMode = Program.game.xCutsceneMaster.bInCutscene || ((PlayerEntity)xPetOwner).iFramesWithoutInput > (120 * 25);

            Vector2 v2CutsceneTarget = Vector2.Zero;

            if (Program.game.xCutsceneMaster.bInCutscene)
            {
                v2CutsceneTarget = Program.game.xCutsceneMaster.xActiveCutscene.lv2CloudPositions[((PlayerEntity)xPetOwner).byPlayerNumberOnServer];
            }

            // Every timer advances once per OnUpdate frame here, so the modulo checks that follow
            // count OnUpdate frames.
            iCounter++;
            iNextHardUpdate--;
            iPursuitAnimationCooldown--;

            if (this.bGonnaDie)
            {
                // While dying, the pet only falls, heals and watches for a resurrector, then
                // returns. It does no targeting or movement.
                MoveInDeath();
                if (this.fDeathSpeed == 0.0f)
                {
                    if (this.xOwner.xBaseStats.iHP < this.xOwner.xBaseStats.iMaxHP)
                    {
                        // Per-frame healing is max HP divided by the heal time in frames. If that
                        // is below 1, the pet gains 1 HP every round(1 / rate) frames instead. For
                        // example, 100 max HP over 10 seconds (600 frames) rounds to 0 per frame,
                        // so it heals 1 every 6 frames. 1200 max HP over the same time heals 2 per
                        // frame.
                        float fTimeToHeal = SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_TimeToHealFullyFromDeath_Automatic) * 60;
                        int iIncreaseForFrameTick = (int)(this.xOwner.xBaseStats.iMaxHP / fTimeToHeal);
                        if (iIncreaseForFrameTick < 1)
                        {
                            int iTickFreqency = (int)(1 / (this.xOwner.xBaseStats.iMaxHP / fTimeToHeal));
                            if (iCounter % iTickFreqency == 0)
                            {
                                iIncreaseForFrameTick = 1;
                            }
                            else
                            {
                                iIncreaseForFrameTick = 0;
                            }
                        }
                        this.xOwner.xBaseStats.iHP += iIncreaseForFrameTick;
                        if (this.xOwner.xBaseStats.iHP > this.xOwner.xBaseStats.iMaxHP)
                        {
                            this.xOwner.xBaseStats.iHP = this.xOwner.xBaseStats.iMaxHP;
                        }
                    }

                    float maxReviveDist = 45f;
                    // While a valid resurrector stays close, the assisted heal rate is added on
                    // top of the automatic heal above. When HP is full, the pet revives at once
                    // and the helper plays animation 508 plus their direction, starting 12 ticks
                    // in.
                    if (this.xResurrectAid.xCurrentResurrector != null)
                    {
                        PlayerView xVictim = this.xResurrectAid.xCurrentResurrector;

                        // The same checks as on the client: a dead helper, one whose animation is
                        // outside the allowed ranges, or one more than 45 units away ends the
                        // resurrection.
                        if (xVictim.xViewStats.bIsDead || ((!Utility.IsWithinRange(xVictim.xEntity.xRenderComponent.iActiveAnimation, 0, 3) && !Utility.IsWithinRange(xVictim.xEntity.xRenderComponent.iActiveAnimation, 512, 515)) || Vector2.Distance(this.xOwner.xTransform.v2Pos, xVictim.xEntity.xTransform.v2Pos) > maxReviveDist))
                        {
                            if (!xVictim.xViewStats.bIsDead)
                            {
                                xVictim.xEntity.xRenderComponent.SwitchAnimation((ushort)(516 + xVictim.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                            }
                            this.xResurrectAid.xCurrentResurrector = null;
                        }
                        else
                        {
                            xVictim.xEntity.xRenderComponent.SwitchAnimation((ushort)(512 + xVictim.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                            if (this.xOwner.xBaseStats.iHP < this.xOwner.xBaseStats.iMaxHP)
                            {
                                float fTimeToHeal = SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_TimeToHealFullyFromDeath_Assisted) * 60;
                                int iIncreaseForFrameTick = (int)(this.xOwner.xBaseStats.iMaxHP / fTimeToHeal);
                                if (iIncreaseForFrameTick < 1)
                                {
                                    int iTickFreqency = (int)(1 / (this.xOwner.xBaseStats.iMaxHP / fTimeToHeal));
                                    if (iCounter % iTickFreqency == 0)
                                    {
                                        iIncreaseForFrameTick = 1;
                                    }
                                    else
                                    {
                                        iIncreaseForFrameTick = 0;
                                    }
                                }
                                this.xOwner.xBaseStats.iHP += iIncreaseForFrameTick;
                                if (this.xOwner.xBaseStats.iHP > this.xOwner.xBaseStats.iMaxHP)
                                {
                                    this.xOwner.xBaseStats.iHP = this.xOwner.xBaseStats.iMaxHP;
                                }
                            }
                            else
                            {
                                this.Revive();
                                xVictim.xEntity.xRenderComponent.SwitchAnimation((ushort)(508 + xVictim.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                                xVictim.xEntity.xRenderComponent.fPassedTicks = 12;
                            }
                        }
                    }
                    else if (xPetOwner is PlayerEntity)
                    {
                        bool seesPlayer = true;
                        PlayerView xPlayer = ((PlayerEntity)xPetOwner).Owner;
                        if (xPlayer.xViewStats.bIsDead)
                        {
                            seesPlayer = false;
                        }
                        else if (!Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 0, 3) && !Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 512, 515))
                        {
                            seesPlayer = false;
                        }
                        else if (Vector2.Distance(this.xOwner.xTransform.v2Pos, xPlayer.xEntity.xTransform.v2Pos) > maxReviveDist)
                        {
                            seesPlayer = false;
                        }

                        if (seesPlayer)
                        {
                            this.xResurrectAid.xCurrentResurrector = xPlayer;
                        }
                    }

                    // Sends the current HP to clients every 10 frames through instruction 5 with a
                    // value.
                    if (iCounter % 10 == 0)
                    {
                        this.SendClientInstruction(5, this.xOwner.xBaseStats.iHP);
                    }

                    // Reaching full HP revives the pet even if nobody helped.
                    if (this.xOwner.xBaseStats.iHP == this.xOwner.xBaseStats.iMaxHP && this.bGonnaDie)
                    {
                        this.Revive();
                    }
                }
                return;
            }

            // While animation 100 is active, everything below is skipped for this frame, including
            // regeneration, HP sync and the server position update.
            if (this.xOwner.xRenderComponent.iActiveAnimation == 100)
            {
                return;
            }

            // The trample hitbox uses the same collision layers as the movement collider.
            if (this.xAttackPhaseEnvironmentTrample != null)
            {
                ((SphereCollider)this.xAttackPhaseEnvironmentTrample.lxCurrentColliders[0]).ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
            }

            // The pet heals at the out-of-combat rate once 300 frames have passed since its last
            // attack. Otherwise it heals at the defensive-stance rate while in that stance. The
            // two rates never apply in the same frame.
            if (iCounter > iCounterAtLastAttack + 300)
            {
                if (this.xOwner.xBaseStats.iHP < this.xOwner.xBaseStats.iMaxHP)
                {
                    float fTimeToHeal = SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_TimeToHealFullyOutOfCombat) * 60;
                    int iIncreaseForFrameTick = (int)(this.xOwner.xBaseStats.iMaxHP / fTimeToHeal);
                    if (iIncreaseForFrameTick < 1)
                    {
                        int iTickFreqency = (int)(1 / (this.xOwner.xBaseStats.iMaxHP / fTimeToHeal));
                        if (iCounter % iTickFreqency == 0)
                        {
                            iIncreaseForFrameTick = 1;
                        }
                        else
                        {
                            iIncreaseForFrameTick = 0;
                        }
                    }
                    this.xOwner.xBaseStats.iHP += iIncreaseForFrameTick;
                    if (this.xOwner.xBaseStats.iHP > this.xOwner.xBaseStats.iMaxHP)
                    {
                        this.xOwner.xBaseStats.iHP = this.xOwner.xBaseStats.iMaxHP;
                    }
                }
            }
            else if (bInProtectChill && this.xOwner.xBaseStats.iHP < this.xOwner.xBaseStats.iMaxHP)
            {
                float fTimeToHeal = SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_TimeToHealFullyInDefensiveStance) * 60;
                int iIncreaseForFrameTick = (int)(this.xOwner.xBaseStats.iMaxHP / fTimeToHeal);
                if (iIncreaseForFrameTick < 1)
                {
                    int iTickFreqency = (int)(1 / (this.xOwner.xBaseStats.iMaxHP / fTimeToHeal));
                    if (iCounter % iTickFreqency == 0)
                    {
                        iIncreaseForFrameTick = 1;
                    }
                    else
                    {
                        iIncreaseForFrameTick = 0;
                    }
                }
                this.xOwner.xBaseStats.iHP += iIncreaseForFrameTick;
                if (this.xOwner.xBaseStats.iHP > this.xOwner.xBaseStats.iMaxHP)
                {
                    this.xOwner.xBaseStats.iHP = this.xOwner.xBaseStats.iMaxHP;
                }
            }

            if (iCounter % 10 == 0)
            {
                this.SendClientInstruction(5, this.xOwner.xBaseStats.iHP);
            }

            // In the defensive stance the pet stays in place and makes no decisions. Only its
            // server position is kept current.
            if (this.bInProtectChill)
            {
                this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
                return;
            }

            if (this.enCurrentAction == FrostyFriendAction.ForceChill)
            {
                // When the forced pause ends, a pet locked onto something other than its owner
                // goes to Chillin. Otherwise it locks onto the owner and heads back.
                if (this.iNextHardUpdate <= 0)
                {
                    if (this.xPlayerLockedOnto != null && this.xPlayerLockedOnto != xPetOwner)
                    {
                        this.enCurrentAction = FrostyFriendAction.Chillin;
                        return;
                    }
                    this.enCurrentAction = FrostyFriendAction.GoToPlayer;
                    this.xPlayerLockedOnto = this.xPetOwner;
                }
                return;
            }

            // A leash outside cutscenes. Beyond 250 units the pet heads for its owner at fast
            // speed. Below 500 units it shows an exclamation mark if it was locked onto an enemy.
            // At 500 units or more it teleports to the owner.
            float fPlayerDistance = Vector2.Distance(this.xOwner.xTransform.v2Pos, this.xPetOwner.xTransform.v2Pos);
            if (fPlayerDistance > 250 && v2CutsceneTarget == Vector2.Zero)
            {
                this.enCurrentAction = FrostyFriendAction.GoToPlayer;

                this.ChangeSpeed(1);

                if (fPlayerDistance < 500)
                {
                    if (this.xPlayerLockedOnto != null && this.xPlayerLockedOnto != xPetOwner)
                    {
                        SortedAnimated xAddedEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        xAddedEffect.xRenderComponent.xTransform = this.xOwner.xTransform;
                        xAddedEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(8, -13);
                        xAddedEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
                    }

                    this.xPlayerLockedOnto = this.xPetOwner;
                }
                else
                {
                    this.TeleportToOwner();
                }
            }
            else if (this.xPlayerLockedOnto != null)
            {
                // A target with no HP left or that cannot be targeted is dropped.
                if (this.xPlayerLockedOnto.xBaseStats.iHP <= 0 || this.xPlayerLockedOnto.xBaseStats.bUntargetable)
                {
                    this.xPlayerLockedOnto = null;
                }
            }

            // A new target is chosen only outside PostAttackChill. While heading to the owner, it
            // is chosen only once the pet is within 115 units.
            if (this.enCurrentAction != FrostyFriendAction.PostAttackChill && (this.enCurrentAction != FrostyFriendAction.GoToPlayer || fPlayerDistance < 115))
            {
                if (this.iNextHardUpdate <= 0)
                {
                    // Takes the enemy whose hitbox is closest within 200 units of the pet. It is
                    // ignored if it is more than 300 units from the owner or is a chicken, so the
                    // pet stays near its owner.
                    WorldActor xEnemyToAttack = Program.GetTheGame()._Enemies_GetClosestEnemyByDistanceToHitbox(this.xOwner.xTransform.v2Pos, 200, this.xOwner.xCollisionComponent.xMovementCollider, null);
                    float fDistanceFromPlayerToNearestEnemy = 9999;
                    if (xEnemyToAttack != null)
                    {
                        fDistanceFromPlayerToNearestEnemy = Vector2.Distance(xEnemyToAttack.xTransform.v2Pos, this.xPetOwner.xTransform.v2Pos);
                        if (fDistanceFromPlayerToNearestEnemy > 300 || ((Enemy)xEnemyToAttack).enType == EnemyCodex.EnemyTypes.Chicken)
                        {
                            xEnemyToAttack = null;
                        }
                    }

                    if (xEnemyToAttack != null)
                    {
                        this.enCurrentAction = FrostyFriendAction.Walkin;
                        //enemy lock here
                    }
                    else if (this.xPlayerLockedOnto != this.xPetOwner && v2CutsceneTarget == Vector2.Zero)
                    {
                        //enemy unlock here
                        if (this.xPlayerLockedOnto != null)
                        {
                            this.v2RandMoveDir = Vector2.Zero;
                        }
                        if (fPlayerDistance < 55)
                        {
                            this.enCurrentAction = FrostyFriendAction.Chillin;
                        }
                        else
                        {
                            this.enCurrentAction = FrostyFriendAction.GoToPlayer;
                            xEnemyToAttack = this.xPetOwner;
                        }
                    }
                    // When locked onto the owner and no enemy is found, the lock stays unchanged.
                    // In every other case the lock becomes the enemy found, the owner, or null.
                    // The check repeats every 20 frames.
                    if (this.xPlayerLockedOnto != this.xPetOwner || xEnemyToAttack != null)
                    {
                        this.xPlayerLockedOnto = xEnemyToAttack;
                    }
                    this.iNextHardUpdate = 20;
                }
            }

            // Movement is applied only while the current animation can be cancelled by movement.
            // The trample hit list is cleared every 30 frames, so the same objects can be hit
            // again.
            if (this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && v2RandMoveDir != Vector2.Zero)
            {
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;

                if (iCounter % 30 == 0 && xAttackPhaseEnvironmentTrample != null)
                {
                    this.xAttackPhaseEnvironmentTrample.lxHitEntities.Clear();
                }

                // The walk animation is refreshed only from animations below 8, and only every 15
                // frames unless the pet is idle. The direction is blended 30% toward the current
                // facing, so a small change in movement tends to keep the same facing. Fast
                // movement (speed above 2) plays the animation at 1.5 times speed.
                if (this.xOwner.xRenderComponent.iActiveAnimation < 8)
                {
                    if (this.iPursuitAnimationCooldown <= 0 || this.xOwner.xRenderComponent.iActiveAnimation < 4)
                    {
                        float fAnimSpeed = 1;
                        if (this.xOwner.xBaseStats.fMovementSpeed > 2)
                        {
                            fAnimSpeed = 1.5f;
                        }
                        Vector2 v2DirAnim = Utility.AnimationDirectionToVector2(this.xOwner.byAnimationDirection);
                        Vector2 v2DirJustMove = Vector2.Lerp(this.v2RandMoveDir, v2DirAnim, 0.3f);

                        xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + Utility.ConvertV2DirectionToClosestAnimationDirection(v2DirJustMove)), Animation.CancelOptions.IgnoreIfPlaying, fAnimSpeed);
                        this.iPursuitAnimationCooldown = 15;
                    }
                }
            }

            if (this.enCurrentAction == FrostyFriendAction.GoToPlayer)
            {
                // Every 5 frames, a move of less than 6 units counts as a stuck check. After 30
                // checks in a row (150 frames) the pet teleports to its owner.
                if (iCounter % 5 == 0)
                {
                    if (Vector2.Distance(v2LastPos, xOwner.xTransform.v2Pos) < 6.0f)
                    {
                        iStuckCounter += 1;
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
                // Within 50 units of the owner, the pet stops only on rendered frame 1 or 7 of its
                // walk. It then switches to slow idling and clears its target.
                if (fPlayerDistance < 50)
                {
                    if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 1 ||
                       xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 7)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                        this.enCurrentAction = FrostyFriendAction.Chillin;
                        this.xPlayerLockedOnto = null;
                        this.ChangeSpeed(0);
                        this.v2RandMoveDir = Vector2.Zero;
                        this.iTimeChilling = 0;
                    }
                }
            }

            // Cutscenes and dumb mode force Chillin. In a cutscene the pet faces its cloud spot
            // and walks there for up to 90 frames, using the movement step above on later frames.
            // Otherwise it stops moving.
            if ((bInstantDumbMode && this.enCurrentAction != FrostyFriendAction.GoToPlayer) || v2CutsceneTarget != Vector2.Zero)
            {
                this.enCurrentAction = FrostyFriendAction.Chillin;
                if (v2CutsceneTarget != Vector2.Zero)
                {
                    if (this.v2CurrentCutsceneTarget != v2CutsceneTarget)
                    {
                        this.iCurrentCutsceneCounter = 0;
                        this.v2CurrentCutsceneTarget = v2CutsceneTarget;
                    }
                    else
                    {
                        this.iCurrentCutsceneCounter += 1;
                    }

                    if (Vector2.Distance(v2CutsceneTarget, xOwner.xTransform.v2Pos) > 3 && this.iCurrentCutsceneCounter < 1.5f * 60)
                    {
                        xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

                        v2RandMoveDir = Utility.Normalize(v2CutsceneTarget - xOwner.xTransform.v2Pos);
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir)));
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
            // During the final 10 frames of the post-attack pause, the pet steers toward a point
            // 50 units to one side of its target, perpendicular to the line between them.
            // iSlashDir picks the side. When the pause ends it goes back to Chillin.
            if(this.enCurrentAction == FrostyFriendAction.PostAttackChill)
            {
                if (this.xPlayerLockedOnto != null && this.iNextHardUpdate < 10)
                {
                    Vector2 flankLandingPos = Utility.RotateDirectionVector(Utility.Normalize(this.xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos), (float)(Math.PI / 2)) * iSlashDir;
                    v2RandMoveDir = Utility.Normalize(this.xPlayerLockedOnto.xTransform.v2Pos + (flankLandingPos * 50) - xOwner.xTransform.v2Pos);
                }
                if (this.iNextHardUpdate <= 0)
                {
                    this.enCurrentAction = FrostyFriendAction.Chillin;
                }
            }
            else if (this.xPlayerLockedOnto != null && !bInstantDumbMode)
            {
                // The pet chases enemies at slow speed. Only travel to the owner uses the fast
                // speed set by the leash.
                if (this.xPlayerLockedOnto != this.xPetOwner)
                {
                    this.ChangeSpeed(0);
                }
                if (enCurrentAction == FrostyFriendAction.Walkin || enCurrentAction == FrostyFriendAction.GoToPlayer)
                {
                    Vector2 v2PlayerHitball = this.xPlayerLockedOnto.xCollisionComponent.GetClosestPositionToHitbox(this.xOwner.xTransform.v2Pos);
                    float fDistanceToTarget = Vector2.Distance(v2PlayerHitball, this.xOwner.xTransform.v2Pos);
                    // Attack range is 24 units from the closest point of the target's hitbox.
                    // Heading to the owner never attacks.
                    float fDistanceWhenReady = 16 + 8;
                    if (fDistanceToTarget > fDistanceWhenReady || this.enCurrentAction == FrostyFriendAction.GoToPlayer)
                    {
                        // Every 20 frames a ray is cast toward the target. When it returns true, a
                        // path is requested. When it returns false, the path is cleared and the
                        // pet moves straight at the target.
                        if (this.iCounter % 20 == 0)
                        {
                            if (Program.game._CollisionMaster_RayCastVsStatic(this.xOwner.xTransform.v2Pos, this.xPlayerLockedOnto.xTransform.v2Pos, 3, 3, Utility.CreateIntMask(30)))
                            {
                                var newPath = Program.game.xLevelMaster.xPathFinding.FindPath(this.xOwner.xTransform.v2Pos, this.xPlayerLockedOnto.xTransform.v2Pos);

                                if (newPath != null)
                                {
                                    if (this.lxPath == null)
                                    {
                                        this.lxPath = newPath;
                                    }
                                    else if (!(newPath.Contains(this.lxPath[0]) || (PathFindingSystem.PathLengthSquared(this.lxPath) <= PathFindingSystem.PathLengthSquared(newPath))))
                                    {
                                        this.lxPath = newPath;
                                    }
                                }
                            }
                            else
                            {
                                this.lxPath = null;
                            }
                        }


                        if (this.lxPath == null)
                        {
                            v2RandMoveDir = Utility.Normalize(this.xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                        }
                        else
                        {
                            // The pet steers 10% toward the next node each frame. A node is
                            // removed once it is within one frame of movement, and an empty path
                            // becomes null.
                            v2RandMoveDir = Vector2.Lerp(v2RandMoveDir, Vector2.Normalize(this.lxPath[0].v2Position - this.xOwner.xTransform.v2Pos), 0.1f);

                            if (Vector2.Distance(this.lxPath[0].v2Position, xOwner.xTransform.v2Pos) <= xOwner.xBaseStats.fMovementSpeed)
                            {
                                this.lxPath.RemoveAt(0);
                                if (this.lxPath.Count == 0)
                                {
                                    this.lxPath = null;
                                }
                            }
                        }

                        // When chasing an enemy, 14 stuck checks in a row (about 70 frames without
                        // moving 6 units per 5 frames) make the pet give up and return to its
                        // owner. The check waits 60 frames after an attack.
                        if (this.enCurrentAction != FrostyFriendAction.GoToPlayer && this.iCounterAtLastAttack < this.iCounter - 60)
                        {
                            if (iCounter % 5 == 0)
                            {
                                if (Vector2.Distance(v2LastPos, xOwner.xTransform.v2Pos) < 6.0f)
                                {
                                    iStuckCounter += 1;
                                    if (iStuckCounter >= 14)
                                    {
                                        this.enCurrentAction = FrostyFriendAction.GoToPlayer;
                                        this.iStuckCounter = 0;
                                        this.xPlayerLockedOnto = this.xPetOwner;
                                    }
                                }
                                else
                                {
                                    iStuckCounter = 0;
                                }
                                v2LastPos = xOwner.xTransform.v2Pos;
                            }
                        }
                    }
                    else
                    {
                        // In range. The pet attacks only when it is lined up with the target's
                        // closest hitbox point within 7 units on one axis. Otherwise it moves
                        // along the axis with the smaller gap to line up. For example, pet (100,
                        // 100) and point (103, 140): the X gap of 3 is under 7 and the pet's Y is
                        // smaller, so animation 10 plus the row offset plays.
                        this.iCounterAtLastAttack = iCounter;
                        byte iRowOffset = 0;

                        iSlashDir = (CAS.RandomInLogic.Next(2) == 0 ? 1 : -1);
                        if (iLastAttackType == 1)
                        {
                            iRowOffset = 4;
                        }

                        Vector2 v2VictimPos = this.xPlayerLockedOnto.xCollisionComponent.GetClosestPositionToHitbox(this.xOwner.xTransform.v2Pos);
                        iLastAttackType *= -1;

                        if (MathHelper.Distance(xOwner.xTransform.v2Pos.X, v2VictimPos.X) < 7)
                        {
                            this.enCurrentAction = FrostyFriendAction.PostAttackChill;
                            this.iNextHardUpdate = 60;
                            
                            if (this.iFrenzyCounter > 0)
                            {
                                this.iNextHardUpdate = (int)(60 / (1 + SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_FrenzyASPD)/100));
                            }
                            // The base pause of 60 frames is shortened by frenzy to 60 / (1 + ASPD
                            // / 100). For example, an ASPD of 50 gives 40. Part of the owner's
                            // cast speed is then added: with 60 frames and a factor of 1.2 the
                            // gain is 60 - 50 = 10, and at 50% conversion it drops to 55.
                            float extraBoost = this.iNextHardUpdate - (this.iNextHardUpdate / this.xPetOwner.xBaseStats.fCastSPDFactor);
                            extraBoost *=  SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_CSPDConvertedToASPDInPCT) / 100;
                            this.iNextHardUpdate = (int)(this.iNextHardUpdate - extraBoost);

                            if (xOwner.xTransform.v2Pos.Y < this.xPlayerLockedOnto.xTransform.v2Pos.Y)
                            {
                                Program.game._Enemy_EnterAttackAnimation(this.xOwner, (ushort)(10 + iRowOffset));
                                this.v2RandMoveDir = Vector2.Zero;
                            }
                            else
                            {
                                Program.game._Enemy_EnterAttackAnimation(this.xOwner, (ushort)(8 + iRowOffset));
                                this.v2RandMoveDir = Vector2.Zero;
                            }

                        }
                        else if (MathHelper.Distance(xOwner.xTransform.v2Pos.Y, v2VictimPos.Y) < 7)
                        {
                            this.enCurrentAction = FrostyFriendAction.PostAttackChill;
                            this.iNextHardUpdate = 60;
                            if (this.iFrenzyCounter > 0)
                            {
                                this.iNextHardUpdate = (int)(60 / (1 + SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_FrenzyASPD) / 100));
                            }
                            float extraBoost = this.iNextHardUpdate - (this.iNextHardUpdate / this.xPetOwner.xBaseStats.fCastSPDFactor);
                            extraBoost *=  SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_CSPDConvertedToASPDInPCT) / 100;
                            this.iNextHardUpdate = (int)(this.iNextHardUpdate - extraBoost);

                            // Lined up horizontally, the pet uses animation 9 when its X is
                            // smaller than the target's and 11 otherwise. Both are shifted by the
                            // row offset.
                            if (xOwner.xTransform.v2Pos.X < this.xPlayerLockedOnto.xTransform.v2Pos.X)
                            {
                                Program.game._Enemy_EnterAttackAnimation(this.xOwner, (ushort)(9 + iRowOffset));
                                this.v2RandMoveDir = Vector2.Zero;
                            }
                            else
                            {
                                Program.game._Enemy_EnterAttackAnimation(this.xOwner, (ushort)(11 + iRowOffset));
                                this.v2RandMoveDir = Vector2.Zero;
                            }
                        }
                        else if (MathHelper.Distance(this.xOwner.xTransform.v2Pos.X, v2VictimPos.X) < MathHelper.Distance(this.xOwner.xTransform.v2Pos.Y, v2VictimPos.Y))
                        {
                            // The vertical gap is larger, so the pet moves up or down to line up
                            // on that axis before trying again.
                            if (xOwner.xTransform.v2Pos.Y < v2VictimPos.Y)
                            {
                                this.v2RandMoveDir = new Vector2(0, 1);
                            }
                            else
                            {
                                this.v2RandMoveDir = new Vector2(0, -1);
                            }
                        }
                        else
                        {
                            if (xOwner.xTransform.v2Pos.X < v2VictimPos.X)
                            {
                                this.v2RandMoveDir = new Vector2(1, 0);
                            }
                            else
                            {
                                this.v2RandMoveDir = new Vector2(-1, 0);
                            }
                        }
                    }
                }
            }
            else if (this.enCurrentAction == FrostyFriendAction.Chillin && v2RandMoveDir == Vector2.Zero)
            {
                // For the first 180 idle frames the pet keeps the idle animation for its facing.
                // After that it switches to a random one of animations 0 to 3 about every 4.4
                // seconds.
                iTimeChilling += 1;
                if (iTimeChilling < 3 * 60)
                {
                    xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                }
                else if (iTimeChilling % (4.4 * 60) == 0)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)CAS.RandomInVisual.Next(4));
                }
            }

            // The server position is copied from the local position at the end of every full
            // frame, so sync uses this frame's result.
            this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
        }
        #region FrostyFriendAI

        /// <summary>
        /// The pet's behaviour modes. OnUpdate sets Chillin, PostAttackChill, Walkin, GoToPlayer
        /// and ForceChill, and the other classes can read the current value through
        /// enCurrentAction.
        /// </summary>
        public enum FrostyFriendAction : int
        {
            Chillin = 0,
            PostAttackChill = 1,
            Walkin = 2,
            Dashing = 3,
            NormalAttack = 4,
            TakingDamage = 5,
            GoToPlayer = 6,
            ForceChill = 7
        }
        #endregion
    }
}

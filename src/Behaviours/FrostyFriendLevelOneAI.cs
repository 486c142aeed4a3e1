/*
 * Drives a summoned ice pet NPC on both ends of a networked game. On the server, OnUpdate runs a
 * per-tick state machine over enCurrentAction: it heals, picks targets, chases by ray cast or
 * path, attacks, strafes, follows the owner and handles the downed and resurrection cycle. Results
 * reach clients through SendClientInstruction, and InstructionsFromServer applies them there,
 * while OnClientUpdate plays the local-only parts such as the invincibility blink, cutscene
 * walking, the death slide and the resurrect animations. Both loops share the countdown
 * iNextHardUpdate, the movement vector v2RandMoveDir, the decaying v2KnockBackDir and the
 * bGonnaDie flag. SetOwner has to run before the first update, since both update paths dereference
 * xPetOwner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Behaviours
{
    /// <summary>
    /// Pet AI for the first level of the spell, built on FrostyFriendBaseAI, which supplies the
    /// owner fields, invincibility, fade, teleport and resurrect helpers used here.
    /// </summary>
    public class FrostyFriendLevelOneAI : FrostyFriendBaseAI
    {
        /// <summary>
        /// Behaviour states the server loop switches between. Chillin, PostAttackChill, Walkin,
        /// GoToPlayer, TakingDamage and ForceChill are assigned in this file.
        /// </summary>
        public enum FrostyFriendAction
        {
            Chillin,
            PostAttackChill,
            Walkin,
            Dashing,
            NormalAttack,
            TakingDamage,
            GoToPlayer,
            ForceChill
        }

        /// <summary>
        /// Last speed tier passed to ChangeSpeed (-1, 0 or 1). Repeated requests for the same tier
        /// return early, so nothing is resent to clients.
        /// </summary>
        int iCurrentSpeed;
        /// <summary>
        /// Tick counter that both update loops advance. Starting at -120 pushes the first
        /// out-of-combat heal to iCounter 301, which is 421 ticks after creation.
        /// </summary>
        int iCounter = -120;

        /// <summary>
        /// Countdown to the next decision, decremented once per server tick. It gates target scans
        /// (reset to 20), stagger (16), post-attack strafing (60) and ForceChill; Kill parks it at
        /// 900000 so no decision fires while downed.
        /// </summary>
        int iNextHardUpdate = 30;
        /// <summary>
        /// Value of iCounter when the last attack was chosen. It drives both the 300-tick
        /// out-of-combat heal delay and the sword cooldown in PostAttackChill.
        /// </summary>
        int iCounterAtLastAttack = 0;
        /// <summary>
        /// Multiplier on the slide while downed. MoveInDeath lowers it to 0.85 and then to 0;
        /// Revive puts it back to 1.
        /// </summary>
        float fDeathSpeed = 1f;

        /// <summary>
        /// Per-tick movement direction while alive, and the death fly vector while bGonnaDie is
        /// set, which is why a hit does not clear it during death.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Cutscene cloud position last walked to; Vector2.Zero means no cutscene target.
        /// </summary>
        Vector2 v2CurrentCutsceneTarget;
        /// <summary>
        /// Ticks spent walking toward the same cutscene target; walking stops once it reaches 90.
        /// </summary>
        int iCurrentCutsceneCounter;

        /// <summary>
        /// Side (+1 or -1) of the target the pet strafes to after an attack, picked at random when
        /// each attack is chosen.
        /// </summary>
        int iSlashDir = 1;

        /// <summary>
        /// Recoil velocity, multiplied by 0.95 each tick and zeroed once shorter than 1. A start
        /// length of 3 lasts 22 ticks, because 3 × 0.95^22 ≈ 0.97.
        /// </summary>
        Vector2 v2KnockBackDir = Vector2.Zero;
        /// <summary>
        /// Ticks left before the movement collider leaves ghost mode, set after a teleport (40) or
        /// the end of a cutscene (10).
        /// </summary>
        int iNoColliderAfterTeleportCounter = 0;
        public FrostyFriendAction enCurrentAction;
        /// <summary>
        /// Ticks spent in Chillin since arriving at the owner; it picks between plain facing and
        /// random idle animations.
        /// </summary>
        int iTimeChilling = 0;

        /// <summary>
        /// Stores the controlled NPC; the pet's owner comes separately through SetOwner.
        /// </summary>
        public FrostyFriendLevelOneAI(SoG.NPC xEnemy) {
            this.xOwner = xEnemy;
        }
        public void SetOwner(SoG.WorldActor xOwner) {
            this.xPetOwner = xOwner;
        }
        /// <summary>
        /// A teleport can land the pet inside something solid, so movement collision stays ghost
        /// for 40 ticks and the update loops restore it.
        /// </summary>
        public override void OnTeleport() {
            this.xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
            this.iNoColliderAfterTeleportCounter = 40;
        }
        /// <summary>
        /// Only the server or a host decides the death. The killer's damage modifier, capped at
        /// 1.5, scales the fling away from the killer, and instruction 4 with two floats replays
        /// the same Kill on clients.
        /// </summary>
        public override void OnDeathOverride(SoG.AttackPhase xKillingAP) {
            if (SoG.Program.game.xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client) {
                // Direction from killer to pet, so the pet flies away from whatever struck it.
                Vector2 v2Dir = SoG.Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fMoveSpeed = xKillingAP.xStats.fDamageModifier;
                if (fMoveSpeed > 1.5f) {
                    fMoveSpeed = 1.5f;
                }
                v2Dir = v2Dir * fMoveSpeed;
                this.Kill(v2Dir);

                // Clients receive the final vector rather than recomputing it, so every machine
                // slides the pet the same way.
                this.SendClientInstruction(4, v2Dir.X, v2Dir.Y);

                SoG.Program.game._Enemies_ReportWorldActorRemoval(this.xOwner);
            }
        }
        /// <summary>
        /// Knocks the pet down instead of destroying it; later Revive undoes every step here. The
        /// bGonnaDie guard makes repeated calls, such as server and client both reaching it, do
        /// nothing.
        /// </summary>
        public void Kill(Vector2 v2FlyDir) {
            if (this.bGonnaDie) {
                return;
            }
            this.iNextHardUpdate = 900000;
            // Picks one of two fall animations by horizontal fly direction.
            if (v2FlyDir.X < 0) {
                this.xOwner.xRenderComponent.SwitchAnimation(25, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            }
            else {
                this.xOwner.xRenderComponent.SwitchAnimation(27, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            }
            iInvincibilityLeft = 0;
            this.xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
            this.xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
            // Kill scales the fly vector by a further 1.5, so a capped modifier of 1.5 gives a
            // per-tick slide of 2.25 times the unit direction at full death speed.
            v2RandMoveDir = v2FlyDir * 1.5f;
            this.xOwner.xAttackPhase.CancelPhase();
            // Position and animation sync are turned off so each machine plays the slide locally
            // without server corrections.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            this.bGonnaDie = true;
            this.CommonDeathLogic();
        }

        /// <summary>
        /// Maps tier -1, 0 and 1 to base move speeds 1.5, 2 and 3 and tells clients which tier
        /// applies. Any other value is stored in iCurrentSpeed but changes no speed and sends
        /// nothing.
        /// </summary>
        public void ChangeSpeed(int iDrive) {
            if (iDrive == iCurrentSpeed) {
                return;
            }
            iCurrentSpeed = iDrive;
            if (iDrive == -1) {
                this.xOwner.xBaseStats.fBaseMoveSpeed = 1.5f;
                // Instruction 4 with no parameters tells clients to apply the slow speed.
                this.SendClientInstruction(4);
                return;
            }
            if (iDrive == 0) {
                this.xOwner.xBaseStats.fBaseMoveSpeed = 2f;
                // Instruction IDs 2 and 3 here pair with ChangeSpeed(0) and ChangeSpeed(1) in
                // InstructionsFromServer.
                this.SendClientInstruction(2);
                return;
            }
            if (iDrive == 1) {
                this.xOwner.xBaseStats.fBaseMoveSpeed = 3f;
                this.SendClientInstruction(3);
                return;
            }
        }
        /// <summary>
        /// Advances the death slide by fDeathSpeed × v2RandMoveDir based on the fall animation's
        /// current frame. Full speed runs until frame 6, 0.85 applies over frames 6 to 9, and after
        /// that the speed is 0, so every later call returns at the first check.
        /// </summary>
        public void MoveInDeath() {
            if (fDeathSpeed == 0) {
                return;
            }
            int iCurrentFrame = this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
            // Frames 6 to 9 ease the slide down before it stops.
            if (SoG.Utility.IsWithinRange(iCurrentFrame, 6, 9)) {
                fDeathSpeed = 0.85f;
            }
            else if (iCurrentFrame > 9) {
                fDeathSpeed = 0f;
                // Dizzy stars are spawned once, and only when this pet belongs to the local
                // player's entity; they follow the pet because they share its transform.
                if (xDizzyStars == null && xPetOwner == SoG.CAS.LocalPlayer.xEntity) {
                    xDizzyStars = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xOwner.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Vilya_Stars, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                    xDizzyStars.xRenderComponent.fVirtualHeight = this.xOwner.xRenderComponent.fVirtualHeight + 2;
                    xDizzyStars.xRenderComponent.v2OffsetRenderPos.Y = -10;
                    xDizzyStars.xRenderComponent.xTransform = this.xOwner.xTransform;
                }
            }
            this.xOwner.xTransform.v2Pos += fDeathSpeed * v2RandMoveDir;
            // Server position is pinned to the local one so a later sync does not pull the pet
            // back.
            this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
        }

        /// <summary>
        /// Runs when the pet's own attack connects. During animations 12 to 15 the pet recoils away
        /// from the impact point with speed 3, freezes animation-driven movement, and drops the
        /// current attack phase so the attack cannot hit again. The zero check lets only the first
        /// hit start a recoil.
        /// </summary>
        public override void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats) {
            if (v2KnockBackDir == Vector2.Zero && SoG.Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 12, 15)) {
                Vector2 v2Dir = SoG.Utility.Normalize(xAtColData.v2PointOfImpact - xOwner.xTransform.v2Pos);
                // Negated so the push points away from the point of impact.
                v2Dir = v2Dir * -1;
                v2KnockBackDir = v2Dir * 3;
                // Instruction 0 gives clients the same recoil vector.
                SendClientInstruction(0, v2KnockBackDir.X, v2KnockBackDir.Y);
                xOwner.xRenderComponent.GetCurrentAnimation().bDisableAnimationMovement = true;
                xOwner.xAttackPhase.UnregisterCurrent();
            }
        }
        /// <summary>
        /// The IDs handled here must match those sent by SendClientInstruction elsewhere. 0 is
        /// knockback, 1 revive, 2 and 3 speed, 4 kill (slow speed when sent without parameters),
        /// 5 HP, 6 buff, 100 teleport and 101 invincibility.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams) {
            if (byInstructionID == 0) {
                // Applies the server's recoil vector; decay then runs in the client update.
                v2KnockBackDir = new Vector2(afParams[0], afParams[1]);
                xOwner.xRenderComponent.GetCurrentAnimation().bDisableAnimationMovement = true;
                return;
            }
            if (byInstructionID == 1) {
                this.Revive();
                return;
            }
            if (byInstructionID == 2) {
                this.ChangeSpeed(0);
                return;
            }
            if (byInstructionID == 3) {
                this.ChangeSpeed(1);
                return;
            }
            if (byInstructionID == 4) {
                // Two floats mean a kill with a fly vector; fewer mean the slow speed tier.
                if (afParams.Length < 2) {
                    this.ChangeSpeed(-1);
                    return;
                }
                this.Kill(new Vector2(afParams[0], afParams[1]));
                return;
            }
            if (byInstructionID == 5) {
                // With no value the pet gains 1 HP, capped at iMaxHP; with a value HP is
                // overwritten, and the server sends the current HP every 10 or 20 ticks.
                if (afParams.Length == 0) {
                    if (xOwner.xBaseStats.iHP < xOwner.xBaseStats.iMaxHP) {
                        ++xOwner.xBaseStats.iHP;
                    }
                }
                else {
                    xOwner.xBaseStats.iHP = (int)afParams[0];
                }
                return;
            }
            if (byInstructionID == 6) {
                this.ActivateDefensiveBuff();
                return;
            }
            if (byInstructionID == 100) {
                this.TeleportToOwner();
                return;
            }
            if (byInstructionID == 101) {
                this.TriggerInvincibility(30);
                return;
            }
        }
        /// <summary>
        /// A hit whose breaking power reaches the pet's knockback resistance staggers it for 16
        /// ticks. The walk direction is cleared only while alive, because during death the same
        /// field holds the fly vector.
        /// </summary>
        public override void OnHitByAttack(SoG.AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase) {
            if (xAtPhase.xStats.iBreakingPower >= this.xOwner.xBaseStats.iKnockbackResistance) {
                iNextHardUpdate = 16;
                enCurrentAction = FrostyFriendAction.TakingDamage;
            }
            if (!this.bGonnaDie) {
                v2RandMoveDir = Vector2.Zero;
            }
            base.OnHitByAttack(xAtColData, xAtPhase);
        }
        /// <summary>
        /// The first alterable value of the animation event picks the action. 0 turns every
        /// collider group back on, 1 destroys the pet and its dizzy stars, and 2 makes the pet
        /// stand still for GuardNoAttackDuration seconds, converted to ticks by ×60.
        /// </summary>
        public override void OnAnimationCallback(SoG.AnimationInstruction xIns) {
            if (xIns.xEvent.afAlterableValues[0] == 0) {
                xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                return;
            }
            if (xIns.xEvent.afAlterableValues[0] == 1) {
                this.xOwner.bToBeDestroyed = true;
                if (xDizzyStars != null) {
                    xDizzyStars.bToBeDestroyed = true;
                    xDizzyStars = null;
                }
                return;
            }

            if (xIns.xEvent.afAlterableValues[0] == 2) {
                enCurrentAction = FrostyFriendAction.ForceChill;
                // The ForceChill branch in OnUpdate waits out this countdown before it chooses
                // Chillin or GoToPlayer.
                this.iNextHardUpdate = (int)(SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_FrostyFriend_GuardNoAttackDuration) * 60);
                v2RandMoveDir = Vector2.Zero;
            }
        }

        /// <summary>
        /// Client-side tick. It renders locally what the server decides: blinking while invincible,
        /// walking to cutscene spots, the death slide, and the resurrect animation on the local
        /// player. Positions and animations otherwise come from server sync.
        /// </summary>
        public override void OnClientUpdate() {
            base.OnClientUpdate();

            if (iInvincibilityLeft > 0) {
                // Blink pattern: hidden for 4 of every 12 game frames while invincibility lasts.
                if (SoG.Program.GetTheGame().xStateMaster.iInGameFrameUpdates % 12 < 4) {
                    xOwner.xRenderComponent.fAlpha = 0;
                } else {
                    xOwner.xRenderComponent.fAlpha = 1;
                }
                
                --iInvincibilityLeft;

                // When invincibility ends the pet is made visible and its combat colliders return.
                if (iInvincibilityLeft == 0) {
                    xOwner.xRenderComponent.fAlpha = 1;
                    xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
                }
            }

            // A desummoned pet runs only the invincibility countdown above.
            if (bDesummoned) {
                return;
            }
            if (iNoColliderAfterTeleportCounter > 0) {
                --iNoColliderAfterTeleportCounter;
                if (iNoColliderAfterTeleportCounter == 0) {
                    this.xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.NonGhost);
                }
            }
            CheckFade();
            Vector2 v2CutsceneDest = Vector2.Zero;
            // Each player has a cloud position in the active cutscene, indexed by the owner's
            // server player number; a zero result is treated as no destination.
            if (SoG.Program.game.xCutsceneMaster.bInCutscene) {
                v2CutsceneDest = SoG.Program.game.xCutsceneMaster.xActiveCutscene.lv2CloudPositions[(xPetOwner as SoG.PlayerEntity).byPlayerNumberOnServer];
            }
            // Cutscene walking runs locally with sync off: one unit per tick in a straight line,
            // ghosting through obstacles, until within 3 units or 90 ticks on the same target.
            // After that the pet stands and plays a random idle animation every 264 ticks.
            if (v2CutsceneDest != Vector2.Zero) {
                xOwner.bSyncAnimationWithServer = false;
                xOwner.bSyncNetworkPosition = false;
                // A new target restarts the 90-tick walking budget.
                if (v2CurrentCutsceneTarget != v2CutsceneDest) {
                    iCurrentCutsceneCounter = 0;
                    v2CurrentCutsceneTarget = v2CutsceneDest;
                } else {
                    ++iCurrentCutsceneCounter;
                }
                if (Vector2.Distance(v2CutsceneDest, xOwner.xTransform.v2Pos) > 3 && iCurrentCutsceneCounter < 90) {
                    xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
                    v2RandMoveDir = SoG.Utility.Normalize(v2CutsceneDest - xOwner.xTransform.v2Pos);
                    // Walk animations are numbered 4 plus the closest facing direction.
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir)));
                    xOwner.xTransform.v2Pos += v2RandMoveDir;
                } else {
                    if (v2RandMoveDir != Vector2.Zero) {
                        xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                    }
                    v2RandMoveDir = Vector2.Zero;

                    iCounter++;
                    if (iCounter % 264 == 0) {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)SoG.CAS.RandomInLogic.Next(4));
                    }
                }
            } else {
                // Outside a cutscene sync comes back on, except while downed. Leaving a cutscene
                // keeps ghost collision for 10 more ticks so the pet can move off any obstacle it
                // walked through.
                if (!bGonnaDie) {
                    xOwner.bSyncAnimationWithServer = true;
                    xOwner.bSyncNetworkPosition = true;
                    if (v2CurrentCutsceneTarget != Vector2.Zero) {
                        v2CurrentCutsceneTarget = Vector2.Zero;
                        iNoColliderAfterTeleportCounter = 10;
                    }
                }
            }

            if (bGonnaDie) {
                MoveInDeath();
                // Only the machine whose local player owns the pet handles the resurrector, and
                // only once the slide has stopped and outside RogueLike mode. Unlike the server
                // loop this copy does not heal; it only keeps the resurrector's animation in step.
                if ((this.xPetOwner as SoG.PlayerEntity).Owner == SoG.CAS.LocalPlayer && fDeathSpeed == 0 && SoG.CAS.GameMode != SoG.StateMaster.GameModes.RogueLike) {
                    // A resurrector counts only while alive, in animation 0–3 or 512–515, and
                    // within 20 units of the pet.
                    float fMaxDist = 20;
                    if (xResurrectAid.xCurrentResurrector != null) {
                        SoG.PlayerView xResurrector = xResurrectAid.xCurrentResurrector;
                        // Breaking any condition ends the attempt: a living resurrector is
                        // switched to animation 516 plus its facing, and the progress counter
                        // resets.
                        if (xResurrector.xViewStats.bIsDead || (!SoG.Utility.IsWithinRange(xResurrector.xEntity.xRenderComponent.iActiveAnimation, 0, 3) && !SoG.Utility.IsWithinRange(xResurrector.xEntity.xRenderComponent.iActiveAnimation, 512, 515)
                            || Vector2.Distance(xOwner.xTransform.v2Pos, xResurrector.xEntity.xTransform.v2Pos) > fMaxDist)) {
                            if (xResurrector.xViewStats.bIsDead == false) {
                                xResurrector.xEntity.xRenderComponent.SwitchAnimation((ushort)(516 + xResurrector.xEntity.byAnimationDirection), SoG.Animation.CancelOptions.IgnoreIfPlaying);
                            }
                            this.xResurrectAid.iCounter = 0;
                            this.xResurrectAid.xCurrentResurrector = null;
                        } else {
                            // While the conditions hold, the resurrector keeps animation 512 plus
                            // its facing.
                            xResurrector.xEntity.xRenderComponent.SwitchAnimation((ushort)(512 + xResurrector.xEntity.byAnimationDirection), SoG.Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    } else {
                        // With no resurrector, the owning player becomes one once they meet the
                        // same three conditions.
                        if (this.xPetOwner is SoG.PlayerEntity) {
                            bool bValid = true;
                            SoG.PlayerView xOwnerView = (this.xPetOwner as SoG.PlayerEntity).Owner;
                            if (xOwnerView.xViewStats.bIsDead) {
                                bValid = false;
                            }
                            if (!SoG.Utility.IsWithinRange(xOwnerView.xEntity.xRenderComponent.iActiveAnimation, 0, 3) && !SoG.Utility.IsWithinRange(xOwnerView.xEntity.xRenderComponent.iActiveAnimation, 512, 515)) {
                                bValid = false;
                            }
                            if (Vector2.Distance(xOwner.xTransform.v2Pos, xOwnerView.xEntity.xTransform.v2Pos) > fMaxDist) {
                                bValid = false;
                            }
                            if (bValid) {
                                xResurrectAid.xCurrentResurrector = xOwnerView;
                            }
                        }
                    }
                }
            } else {
                // Recoil from OnAttackHit or instruction 0 decays here on the client; smoke is
                // spawned only while the active animation is below 4.
                if (v2KnockBackDir != Vector2.Zero) {
                    xOwner.xTransform.v2Pos += v2KnockBackDir;
                    v2KnockBackDir = v2KnockBackDir * 0.95f;
                    if (xOwner.xRenderComponent.iActiveAnimation < 4) {
                        SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(-7 + SoG.CAS.RandomInVisual.Next(14), -3 + SoG.CAS.RandomInVisual.Next(6)), SoG.SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                    }
                    if (v2KnockBackDir.Length() < 1) {
                        v2KnockBackDir = Vector2.Zero;
                    }
                }
            }
        }

        /// <summary>
        /// Reverses Kill: restores death speed, collision, sync and the facing animation, clears
        /// the owner's pet-resurrect GUI element, movement, knockback, target and dizzy stars, then
        /// sends the pet back to its owner at once by zeroing the decision countdown. It returns
        /// early unless the pet is down, so repeated calls do nothing.
        /// </summary>
        public override void Revive() {
            if (this.bGonnaDie == false) {
                return;
            }
            fDeathSpeed = 1f;
            xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
            this.bGonnaDie = false;
            this.CommonReviveLogic();
            xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.All);
            xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.NonGhost);
            xOwner.bSyncAnimationWithServer = true;
            xOwner.bSyncNetworkPosition = true;
            (this.xPetOwner as SoG.PlayerEntity).Owner.xGUIStuff.xPetResurrect = null;
            this.v2RandMoveDir = Vector2.Zero;
            this.v2KnockBackDir = Vector2.Zero;
            this.enCurrentAction = FrostyFriendAction.GoToPlayer;
            this.iNextHardUpdate = 0;
            this.xPlayerLockedOnto = null;
            if (xDizzyStars != null) {
                xDizzyStars.bToBeDestroyed = true;
                xDizzyStars = null;
            }

            // Instruction 1 runs Revive on clients.
            SendClientInstruction(1);
        }
        /// <summary>
        /// Server-side tick and the pet's decision loop. Its order matters: invincibility and ghost
        /// timers first, then the downed branch, which returns, then healing and the HP broadcast,
        /// stationary states that return early, owner distance, target scan, movement, arrival,
        /// idling, and finally attack or strafe. The server position is copied at the end so
        /// clients follow.
        /// </summary>
        public override void OnUpdate() {
            base.OnUpdate();
            // Same countdown as the client loop, but without the blink.
            if (iInvincibilityLeft > 0) {
                --iInvincibilityLeft;

                if (iInvincibilityLeft == 0) {
                    xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
                    xOwner.xRenderComponent.fAlpha = 1;
                }
            }

            if (bDesummoned) {
                return;
            }
            if (iNoColliderAfterTeleportCounter > 0) {
                --iNoColliderAfterTeleportCounter;
                if (iNoColliderAfterTeleportCounter == 0) {
                    this.xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.NonGhost);
                }
            }
            CheckFade();
            // The pet idles during a cutscene or after the owner has given no input for more than
            // 1800 ticks.
            bool bIdle = SoG.Program.game.xCutsceneMaster.bInCutscene || (this.xPetOwner as SoG.PlayerEntity).iFramesWithoutInput > 1800;


            Vector2 v2CutsceneDest = Vector2.Zero;
            if (SoG.Program.game.xCutsceneMaster.bInCutscene) {
                v2CutsceneDest = SoG.Program.game.xCutsceneMaster.xActiveCutscene.lv2CloudPositions[(xPetOwner as SoG.PlayerEntity).byPlayerNumberOnServer];
            }
            iCounter += 1;

            iNextHardUpdate -= 1;

            // Downed branch. After the slide stops, HP regenerates on its own, faster while a
            // valid resurrector stands by, and the pet revives when HP reaches max. The return
            // keeps every living behaviour from running.
            if (bGonnaDie) {
                MoveInDeath();
                if (fDeathSpeed == 0) {
                    if (this.xOwner.xBaseStats.iHP < this.xOwner.xBaseStats.iMaxHP) {
                        // Seconds for a full heal become ticks by ×60, and the heal per tick is
                        // iMaxHP divided by that. For example iMaxHP 600 over 5 s (300 ticks)
                        // gives 2 HP per tick.
                        float fTimeToFullyHeal = SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_FrostyFriend_TimeToHealFullyFromDeath_Automatic) * 60;
                        int iHealThisFrame = (int)(xOwner.xBaseStats.iMaxHP / fTimeToFullyHeal);
                        
                        // Below 1 HP per tick, 1 HP is given every N ticks instead. For example
                        // iMaxHP 150 over 5 s gives a rate of 0.5, so N = 2. This branch runs only
                        // when the rate is under 1, so N is at least 1.
                        if (iHealThisFrame < 1) {
                            int iDesiredThisFrameUpdates = (int)(1.0f / (xOwner.xBaseStats.iMaxHP / fTimeToFullyHeal));
                            if (iCounter % iDesiredThisFrameUpdates == 0) {
                                iHealThisFrame = 1;
                            } else {
                                iHealThisFrame = 0;
                            }
                        }

                        this.xOwner.xBaseStats.iHP += iHealThisFrame;
                        // Clamped because whole-number rounding can overshoot the maximum.
                        if (this.xOwner.xBaseStats.iHP > this.xOwner.xBaseStats.iMaxHP) {
                            this.xOwner.xBaseStats.iHP = this.xOwner.xBaseStats.iMaxHP;
                        }
                    }
                    float fMaxDist = 20;
                    if (xResurrectAid.xCurrentResurrector != null) {
                        SoG.PlayerView xResurrector = xResurrectAid.xCurrentResurrector;
                        // Same validity test as the client: the resurrector must be alive, in
                        // animation 0–3 or 512–515, and within 20 units.
                        if (xResurrector.xViewStats.bIsDead || (!SoG.Utility.IsWithinRange(xResurrector.xEntity.xRenderComponent.iActiveAnimation, 0, 3) && !SoG.Utility.IsWithinRange(xResurrector.xEntity.xRenderComponent.iActiveAnimation, 512, 515)
                            || Vector2.Distance(xOwner.xTransform.v2Pos, xResurrector.xEntity.xTransform.v2Pos) > fMaxDist)) {
                            if (xResurrector.xViewStats.bIsDead == false) {
                                xResurrector.xEntity.xRenderComponent.SwitchAnimation((ushort)(516 + xResurrector.xEntity.byAnimationDirection), SoG.Animation.CancelOptions.IgnoreIfPlaying);
                            }
                            // Here, unlike the client loop, only the resurrector is cleared.
                            xResurrectAid.xCurrentResurrector = null;
                        } else {
                            xResurrector.xEntity.xRenderComponent.SwitchAnimation((ushort)(512 + xResurrector.xEntity.byAnimationDirection), SoG.Animation.CancelOptions.IgnoreIfPlaying);

                            if (this.xOwner.xBaseStats.iHP < this.xOwner.xBaseStats.iMaxHP) {
                                // While assisted, healing uses the separate Assisted duration, on
                                // top of the automatic heal above in the same tick.
                                float fTimeToFullyHeal = SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_FrostyFriend_TimeToHealFullyFromDeath_Assisted) * 60;
                                int iHealThisFrame = (int)(xOwner.xBaseStats.iMaxHP / fTimeToFullyHeal);
                                if (iHealThisFrame < 1) {
                                    int iDesiredThisFrameUpdates = (int)(1.0f / (xOwner.xBaseStats.iMaxHP / fTimeToFullyHeal));
                                    if (iCounter % iDesiredThisFrameUpdates == 0) {
                                        iHealThisFrame = 1;
                                    } else {
                                        iHealThisFrame = 0;
                                    }
                                }

                                this.xOwner.xBaseStats.iHP += iHealThisFrame;
                                if (this.xOwner.xBaseStats.iHP > this.xOwner.xBaseStats.iMaxHP) {
                                    this.xOwner.xBaseStats.iHP = this.xOwner.xBaseStats.iMaxHP;
                                }
                            } else {
                                // A resurrector present at full HP revives the pet and is put into
                                // animation 508 plus its facing, with the animation advanced by 12
                                // ticks.
                                Revive();
                                xResurrector.xEntity.xRenderComponent.SwitchAnimation((ushort)(508 + xResurrector.xEntity.byAnimationDirection), SoG.Animation.CancelOptions.IgnoreIfPlaying);
                                xResurrector.xEntity.xRenderComponent.fPassedTicks = 12;
                            }
                        }
                    } else {
                        if (this.xPetOwner is SoG.PlayerEntity) {
                            bool bValid = true;
                            SoG.PlayerView xOwnerView = (this.xPetOwner as SoG.PlayerEntity).Owner;
                            if (xOwnerView.xViewStats.bIsDead) {
                                bValid = false;
                            }
                            if (!SoG.Utility.IsWithinRange(xOwnerView.xEntity.xRenderComponent.iActiveAnimation, 0, 3) && !SoG.Utility.IsWithinRange(xOwnerView.xEntity.xRenderComponent.iActiveAnimation, 512, 515)) {
                                bValid = false;
                            }
                            if (Vector2.Distance(xOwner.xTransform.v2Pos, xOwnerView.xEntity.xTransform.v2Pos) > fMaxDist) {
                                bValid = false;
                            }
                            if (bValid) {
                                xResurrectAid.xCurrentResurrector = xOwnerView;
                            }
                        }
                    }

                    // While downed, HP goes out to clients every 10 ticks, twice as often as when
                    // alive.
                    if (iCounter % 10 == 0) {
                        SendClientInstruction(5, this.xOwner.xBaseStats.iHP);
                    }
                    // The pet revives on reaching max HP even with no resurrector.
                    if (this.xOwner.xBaseStats.iHP == this.xOwner.xBaseStats.iMaxHP && bGonnaDie == true) {
                        this.Revive();
                    }
                }
                return;
            }
            // While animation 100 is active nothing below runs, including the server-position
            // copy.
            if (xOwner.xRenderComponent.iActiveAnimation == 100) {
                return;
            }

            // Out-of-combat healing starts 300 ticks after the last chosen attack. Otherwise
            // healing happens only in the defensive stance, at its own rate, using the same
            // per-tick or every-N-ticks scheme.
            if (iCounter > iCounterAtLastAttack + 300) {
                if (this.xOwner.xBaseStats.iHP < this.xOwner.xBaseStats.iMaxHP) {
                    float fTimeToFullyHeal = SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_FrostyFriend_TimeToHealFullyOutOfCombat) * 60;
                    int iHealThisFrame = (int)(xOwner.xBaseStats.iMaxHP / fTimeToFullyHeal);
                    if (iHealThisFrame < 1) {
                        int iDesiredThisFrameUpdates = (int)(1.0f / (xOwner.xBaseStats.iMaxHP / fTimeToFullyHeal));
                        if (iCounter % iDesiredThisFrameUpdates == 0) {
                            iHealThisFrame = 1;
                        } else {
                            iHealThisFrame = 0;
                        }
                    }

                    this.xOwner.xBaseStats.iHP += iHealThisFrame;
                    if (this.xOwner.xBaseStats.iHP > this.xOwner.xBaseStats.iMaxHP) {
                        this.xOwner.xBaseStats.iHP = this.xOwner.xBaseStats.iMaxHP;
                    }
                }
            } else if (bInProtectChill && this.xOwner.xBaseStats.iHP < this.xOwner.xBaseStats.iMaxHP) {
                float fTimeToFullyHeal = SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_FrostyFriend_TimeToHealFullyInDefensiveStance) * 60;
                int iHealThisFrame = (int)(xOwner.xBaseStats.iMaxHP / fTimeToFullyHeal);
                if (iHealThisFrame < 1) {
                    int iDesiredThisFrameUpdates = (int)(1.0f / (xOwner.xBaseStats.iMaxHP / fTimeToFullyHeal));
                    if (iCounter % iDesiredThisFrameUpdates == 0) {
                        iHealThisFrame = 1;
                    } else {
                        iHealThisFrame = 0;
                    }
                }

                this.xOwner.xBaseStats.iHP += iHealThisFrame;
                if (this.xOwner.xBaseStats.iHP > this.xOwner.xBaseStats.iMaxHP) {
                    this.xOwner.xBaseStats.iHP = this.xOwner.xBaseStats.iMaxHP;
                }
            }

            // Regular HP broadcast, applied by instruction 5 with a value.
            if (iCounter % 20 == 0) {
                SendClientInstruction(5, this.xOwner.xBaseStats.iHP);
            }

            // In the defensive stance the pet does not move or make decisions; only its server
            // position is pinned.
            if (bInProtectChill) {
                this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
                return;
            }

            // ForceChill holds the pet still until the countdown set by the animation callback
            // runs out. It then stays put if it was locked onto someone other than its owner, or
            // else heads back to the owner.
            if (enCurrentAction == FrostyFriendAction.ForceChill) {
                if (iNextHardUpdate <= 0) {
                    if (xPlayerLockedOnto != null && xPlayerLockedOnto != xPetOwner) {
                        enCurrentAction = FrostyFriendAction.Chillin;
                    } else {
                        this.enCurrentAction = FrostyFriendAction.GoToPlayer;
                        this.xPlayerLockedOnto = this.xPetOwner;
                    }
                }
                return;
            }

            // More than 250 units from the owner, outside a cutscene, the pet hurries back at the
            // fast tier. Between 250 and 500 units it runs back, showing an exclamation emote if
            // it drops another target; at 500 or more it teleports.
            float fDistToOwner = Vector2.Distance(this.xOwner.xTransform.v2Pos, xPetOwner.xTransform.v2Pos);
            if (fDistToOwner > 250 && v2CutsceneDest == Vector2.Zero) {
                this.enCurrentAction = FrostyFriendAction.GoToPlayer;
                this.ChangeSpeed(1);
                if (fDistToOwner < 500) {
                    if (this.xPlayerLockedOnto != null && this.xPlayerLockedOnto != this.xPetOwner) {
                        SoG.SortedAnimated xEffect = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(Vector2.Zero, SoG.SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                        xEffect.xRenderComponent.xTransform = this.xOwner.xTransform;
                        xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(8, -13);
                        xEffect.xRenderComponent.fVirtualHeight = this.xOwner.xRenderComponent.fVirtualHeight;
                    }
                    this.xPlayerLockedOnto = this.xPetOwner;
                } else {
                    this.TeleportToOwner();
                }
            } else {
                // A locked target that has died or become untargetable is dropped.
                if (this.xPlayerLockedOnto != null) {
                    if (this.xPlayerLockedOnto.xBaseStats.iHP <= 0 || this.xPlayerLockedOnto.xBaseStats.bUntargetable) {
                        this.xPlayerLockedOnto = null;
                    }
                }
            }

            // Target scans run only when the countdown has expired, never during PostAttackChill,
            // and during GoToPlayer only once within 115 units of the owner.
            if (enCurrentAction != FrostyFriendAction.PostAttackChill) {
                if (enCurrentAction != FrostyFriendAction.GoToPlayer || fDistToOwner < 115) {
                    if (iNextHardUpdate <= 0) {
                        // Closest enemy within 200 units of the pet, measured to hitboxes; one
                        // more than 300 units from the owner, or of type Chicken, is ignored.
                        SoG.WorldActor xEnemyInRange = SoG.Program.GetTheGame()._Enemies_GetClosestEnemyByDistanceToHitbox(this.xOwner.xTransform.v2Pos, 200, this.xOwner.xCollisionComponent.xMovementCollider, null);
                        float fDistOfEnemyToOwner = 9999;
                        if (xEnemyInRange != null) {
                            fDistOfEnemyToOwner = Vector2.Distance(xEnemyInRange.xTransform.v2Pos, xPetOwner.xTransform.v2Pos);
                            if (fDistOfEnemyToOwner > 300 || (xEnemyInRange as SoG.Enemy).enType == SoG.EnemyCodex.EnemyTypes.Chicken) {
                                xEnemyInRange = null;
                            }   
                        }
                        if (xEnemyInRange != null) {
                            this.enCurrentAction = FrostyFriendAction.Walkin;
                        } else {
                            // With no enemy, a pet not already heading to its owner outside a
                            // cutscene chills if within 55 units, and otherwise treats the owner
                            // as its target.
                            if (xPlayerLockedOnto != xPetOwner && v2CutsceneDest == Vector2.Zero) {
                                if (xPlayerLockedOnto != null)
                                    this.v2RandMoveDir = Vector2.Zero;
                                if (fDistToOwner < 55) {
                                    this.enCurrentAction = FrostyFriendAction.Chillin;
                                } else {
                                    this.enCurrentAction = FrostyFriendAction.GoToPlayer;
                                    xEnemyInRange = xPetOwner;
                                }
                            }
                        }
                        // The next scan comes 20 ticks later.
                        iNextHardUpdate = 20;

                        // A lock on the owner is kept when no enemy turns up; in every other case
                        // the lock becomes the scan result, which may be null.
                        if (this.xPlayerLockedOnto != xPetOwner || xEnemyInRange != null)
                            this.xPlayerLockedOnto = xEnemyInRange;
                    }
                }
            }
            // Movement applies only while the current animation can be cancelled by moving and no
            // recoil is active; recoil otherwise takes the place of walking.
            if (this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && v2KnockBackDir == Vector2.Zero && v2RandMoveDir != Vector2.Zero) {
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                if (xOwner.xRenderComponent.iActiveAnimation < 8) {
                    float fAnimationSpeed = 1;
                    // The walk animation plays at 1.5× once speed exceeds 2, which is the fast
                    // tier of 3.
                    if (xOwner.xBaseStats.fMovementSpeed > 2) {
                        fAnimationSpeed = 1.5f;
                    }
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir)), SoG.Animation.CancelOptions.IgnoreIfPlaying, fAnimationSpeed);
                }
            } else {
                if (v2KnockBackDir != Vector2.Zero) {
                    xOwner.xTransform.v2Pos += v2KnockBackDir;
                    v2KnockBackDir = v2KnockBackDir * 0.95f;
                    if (xOwner.xRenderComponent.iActiveAnimation < 4) {
                        SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(-7 + SoG.CAS.RandomInVisual.Next(14), -3 + SoG.CAS.RandomInVisual.Next(6)), SoG.SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                    }
                    if (v2KnockBackDir.Length() < 1) {
                        v2KnockBackDir = Vector2.Zero;
                    }
                }
            }

            // Stuck check while returning: every 5 ticks, moving less than 6 units counts once,
            // and 30 counts in a row (150 ticks) teleport the pet to its owner.
            if (enCurrentAction == FrostyFriendAction.GoToPlayer) {
                if (iCounter % 5 == 0) {
                    if (Vector2.Distance(v2LastPos, this.xOwner.xTransform.v2Pos) < 6) {
                        ++iStuckCounter;
                        if (iStuckCounter >= 30) {
                            this.TeleportToOwner();
                        }
                    } else {
                        iStuckCounter = 0;
                    }
                    v2LastPos = this.xOwner.xTransform.v2Pos;
                }

                // Within 30 units the pet has arrived: it faces its direction, chills at normal
                // speed and restarts the chill timer.
                if (fDistToOwner < 30) {
                    xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                    enCurrentAction = FrostyFriendAction.Chillin;
                    xPlayerLockedOnto = null;
                    ChangeSpeed(0);
                    v2RandMoveDir = Vector2.Zero;
                    iTimeChilling = 0;
                }
            }

            // When idle and not returning, the pet chills. In a cutscene it walks to its cloud
            // position under the same 3-unit and 90-tick limits as on the client; otherwise it
            // stops and drops its target.
            if (bIdle && enCurrentAction != FrostyFriendAction.GoToPlayer) {
                this.enCurrentAction = FrostyFriendAction.Chillin;
                if (v2CutsceneDest != Vector2.Zero) {
                    if (v2CurrentCutsceneTarget != v2CutsceneDest) {
                        iCurrentCutsceneCounter = 0;
                        v2CurrentCutsceneTarget = v2CutsceneDest;
                    } else {
                        ++iCurrentCutsceneCounter;
                    }
                    if (Vector2.Distance(v2CutsceneDest, xOwner.xTransform.v2Pos) > 3 && iCurrentCutsceneCounter < 90) {
                        xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
                        v2RandMoveDir = SoG.Utility.Normalize(v2CutsceneDest - xOwner.xTransform.v2Pos);
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir)));
                    } else {
                        if (v2RandMoveDir != Vector2.Zero) {
                            xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                        }
                        v2RandMoveDir = Vector2.Zero;
                    }
                } else {
                    v2RandMoveDir = Vector2.Zero;
                    this.xPlayerLockedOnto = null;
                    if (this.xOwner.xRenderComponent.iActiveAnimation > 3) {
                        this.xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                    }
                }
            }

            // Sword cooldown in PostAttackChill. CSPDConvertedToASPDInPCT percent of a 50-tick
            // base scales with the owner's cast speed factor. For example 40% gives a 20-tick
            // share and a 30-tick base; with a factor of 2 the share becomes 10, so the cooldown
            // is 40 ticks.
            if (enCurrentAction == FrostyFriendAction.PostAttackChill) {
                int iTimeBeforeNextSword = 50;//CSPD

                int iDiffCSPDTOASPD = (int)(iTimeBeforeNextSword * (SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_FrostyFriend_CSPDConvertedToASPDInPCT) / 100f));
                iTimeBeforeNextSword = iTimeBeforeNextSword - iDiffCSPDTOASPD;

                iDiffCSPDTOASPD = (int)(iDiffCSPDTOASPD / this.xPetOwner.xBaseStats.fCastSPDFactor);
                iTimeBeforeNextSword = iTimeBeforeNextSword + iDiffCSPDTOASPD;

                // After the cooldown the pet strafes toward a point 50 units to the iSlashDir side
                // of its target.
                if (xPlayerLockedOnto != null && iCounterAtLastAttack < iCounter - iTimeBeforeNextSword) {
                    Vector2 v2OwnerToAttack = SoG.Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                    Vector2 v2SideDirection = SoG.Utility.RotateDirectionVector(v2OwnerToAttack, MathHelper.PiOver2);
                    Vector2 vSideToMove = v2SideDirection * iSlashDir;
                    v2RandMoveDir = SoG.Utility.Normalize((xPlayerLockedOnto.xTransform.v2Pos + vSideToMove * 50) - xOwner.xTransform.v2Pos);
                }
                // After the 60 ticks set when the attack was chosen, the pet returns to Chillin.
                if (iNextHardUpdate <= 0) {
                    enCurrentAction = FrostyFriendAction.Chillin;
                }
            } else {
                // With a live target and not idle, the pet drops to normal speed unless following
                // its owner, then chases or attacks.
                if (xPlayerLockedOnto != null && !bIdle) {
                    if (xPlayerLockedOnto != this.xPetOwner)
                        ChangeSpeed(0);
                    if (enCurrentAction == FrostyFriendAction.Walkin || enCurrentAction == FrostyFriendAction.GoToPlayer) {
                        Vector2 v2ClosestHitPosition = xPlayerLockedOnto.xCollisionComponent.GetClosestPositionToHitbox(xOwner.xTransform.v2Pos);
                        float fDistanceToTarget = Vector2.Distance(v2ClosestHitPosition, xOwner.xTransform.v2Pos);

                        // The chase continues while the closest hitbox point is farther than 34
                        // units, and always during GoToPlayer.
                        float fAttackRange = 34;

                        if (fDistanceToTarget > fAttackRange || this.enCurrentAction == FrostyFriendAction.GoToPlayer) {
                            // Every 20 ticks a ray cast against static colliders (mask layer 30)
                            // checks the straight line. If it is blocked, a new path replaces the
                            // current one only when there is none, or when the new path skips the
                            // current first node and is shorter by squared length.
                            if (iCounter % 20 == 0) {
                                if (SoG.Program.game._CollisionMaster_RayCastVsStatic(this.xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos, 3, 3, SoG.Utility.CreateIntMask(new int[] { 30 }))) {
                                    List<SoG.PathFindingSystem.PFNode> lxMaybe = SoG.Program.game.xLevelMaster.xPathFinding.FindPath(this.xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos);
                                    if (lxMaybe != null) {
                                        if (lxPath == null || (!lxMaybe.Contains(lxPath[0]) && SoG.PathFindingSystem.PathLengthSquared(lxPath) > SoG.PathFindingSystem.PathLengthSquared(lxMaybe))) {
                                            lxPath = lxMaybe;
                                        }
                                    }
                                } else {
                                    lxPath = null;
                                }
                            }
                            if (lxPath == null) {
                                v2RandMoveDir = SoG.Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - this.xOwner.xTransform.v2Pos);
                            } else {
                                // The direction turns 10% per tick toward the next path node, and
                                // a node is dropped once within one movement step.
                                v2RandMoveDir = Vector2.Lerp(v2RandMoveDir, Vector2.Normalize(lxPath[0].v2Position - this.xOwner.xTransform.v2Pos), 0.1f);
                                if (Vector2.Distance(lxPath[0].v2Position, this.xOwner.xTransform.v2Pos) <= xOwner.xBaseStats.fMovementSpeed) {
                                    lxPath.RemoveAt(0);
                                    if (lxPath.Count == 0) {
                                        lxPath = null;
                                    }
                                }
                            }
                        } else {
                            // Recorded before alignment is checked, so lining up also resets the
                            // heal delay and the sword cooldown.
                            this.iCounterAtLastAttack = this.iCounter;
                            byte byAnimTemp = 0;
                            this.iSlashDir = SoG.CAS.RandomInLogic.Next(2) == 0 ? 1 : -1;
                            // Half of the time the attack uses the animation variant 4 higher.
                            if (SoG.CAS.RandomInLogic.Next(2) == 0) {
                                byAnimTemp = 4;
                            }
                            Vector2 v2ClosestPointOnTarget = xPlayerLockedOnto.xCollisionComponent.GetClosestPositionToHitbox(xOwner.xTransform.v2Pos);
                            // Within 7 units on X, a vertical attack is chosen: 10 when the pet's
                            // Y is smaller than the target's, otherwise 8.
                            if ((MathHelper.Distance(this.xOwner.xTransform.v2Pos.X, v2ClosestPointOnTarget.X) < 7)) {
                                this.enCurrentAction = FrostyFriendAction.PostAttackChill;
                                this.iNextHardUpdate = 60;
                                if (this.xOwner.xTransform.v2Pos.Y < this.xPlayerLockedOnto.xTransform.v2Pos.Y) {
                                    SoG.Program.game._Enemy_EnterAttackAnimation(this.xOwner, (ushort)(10 + byAnimTemp));
                                    this.v2RandMoveDir = Vector2.Zero;
                                } else {
                                    SoG.Program.game._Enemy_EnterAttackAnimation(this.xOwner, (ushort)(8 + byAnimTemp));
                                    this.v2RandMoveDir = Vector2.Zero;
                                }
                            } else if ((MathHelper.Distance(this.xOwner.xTransform.v2Pos.Y, v2ClosestPointOnTarget.Y) < 7)) {
                                this.enCurrentAction = FrostyFriendAction.PostAttackChill;
                                this.iNextHardUpdate = 60;
                                if (this.xOwner.xTransform.v2Pos.X < this.xPlayerLockedOnto.xTransform.v2Pos.X) {
                                    SoG.Program.game._Enemy_EnterAttackAnimation(this.xOwner, (ushort)(9 + byAnimTemp));
                                    this.v2RandMoveDir = Vector2.Zero;
                                } else {
                                    SoG.Program.game._Enemy_EnterAttackAnimation(this.xOwner, (ushort)(11 + byAnimTemp));
                                    this.v2RandMoveDir = Vector2.Zero;
                                }
                            } else if ((MathHelper.Distance(this.xOwner.xTransform.v2Pos.X, v2ClosestPointOnTarget.X) < MathHelper.Distance(this.xOwner.xTransform.v2Pos.Y, v2ClosestPointOnTarget.Y))) {
                                if (this.xOwner.xTransform.v2Pos.Y < v2ClosestPointOnTarget.Y) {
                                    this.v2RandMoveDir = new Vector2(0, 1);
                                } else {
                                    this.v2RandMoveDir = new Vector2(0, -1);
                                }
                            } else {
                                if (this.xOwner.xTransform.v2Pos.X < v2ClosestPointOnTarget.X) {
                                    this.v2RandMoveDir = new Vector2(1, 0);
                                } else {
                                    this.v2RandMoveDir = new Vector2(-1, 0);
                                }
                            }
                        }
                    }
                } else {
                    // Chilling with no target: the pet faces its direction for 180 ticks, then
                    // plays a random idle animation every 264 ticks.
                    if (this.enCurrentAction == FrostyFriendAction.Chillin) {
                        iTimeChilling++;
                        if (iTimeChilling < 180) {
                            this.xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                        } else {
                            if (iTimeChilling % 264 == 0) {
                                this.xOwner.xRenderComponent.SwitchAnimation((ushort)SoG.CAS.RandomInLogic.Next(4));
                            }
                        }
                    }
                }
            }

            // Clients are synced to the position reached this tick.
            this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
        }

    }
}

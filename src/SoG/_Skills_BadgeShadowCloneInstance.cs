/*
 * Replays a player's weapon attacks as delayed, weaker shadow-clone hits and draws a pulsing ghost
 * trail. On the server or in single play, Update queues a DelayedPhase copy of the player's attack
 * phase for each frame the player is attacking. Track A gets a 6-frame delay and, from level 3,
 * track B gets 13 frames. When a delay expires, the copy loses knockback, takes its reduced damage
 * and becomes the registered attack for one update. Kill starts a fade that waits for the next
 * 60-frame boundary and ends the spell 28 updates later.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG {
    public class _Skills_BadgeShadowCloneInstance : ISpellInstance {
        public int iLevel = 1;
        public int iSpellLevel = 1;
        public PlayerView xPlayer;
        public Vector2 v2Dir;
        public int iExistTimer;
        public int iExistFor;
        public int iCancelCounter;

        /// <summary>
        /// These are fractions of the player's base damage for each track. A base of 50 gives
        /// (int)(50*0.4)=20 on track A and (int)(50*0.2)=10 on track B. fProcChance is the chance
        /// that a copy also carries the player's special effects.
        /// </summary>
        public float fClone01Penalty = 0.4f;
        public float fClone02Penalty = 0.2f;
        public float fProcChance;

        /// <summary>
        /// For each track, xPrevPhase holds the copy chosen this update and xCurActivated the one
        /// registered last update. iPreviousAnimation records the animation the last copy came
        /// from.
        /// </summary>
        public AttackPhase xPrevPhaseA;
        AttackPhase xCurActivatedA;

        public AttackPhase xPrevPhaseB;
        AttackPhase xCurActivatedB;
        VFX_PlayerGhostTrailControl xGhostTrail;
        List<DelayedPhase> lxDelayedPhases = new List<DelayedPhase>();
        int iSpamMan;

        ushort iPreviousAnimationA; ushort iPreviousAnimationB;

        /// <summary>
        /// An unknown owner id ends the spell at once. The first init float sets both the skill
        /// level and the power level.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats) {
            long iOwnerID = msg.ReadInt64();
            if (Program.game.dixPlayers.ContainsKey(iOwnerID)) {
                xPlayer = Program.game.dixPlayers[iOwnerID];
                xSpellOwner = xPlayer.xEntity;
            }
            else {
                bToBeDestroyed = true;
            }
            iLevel = iPowerLevel = (int)p_afInitFloats[0];
        }
        /// <summary>
        /// Clients run the same Update, which draws the trail and the fades but never queues copies
        /// because of the network role check.
        /// </summary>
        public override void ClientUpdate() {
            Update();
        }

        public override void Update() {
            if (bToBeDestroyed) {
                return;
            }

            Color cShadow = new Color(193, 12, 128);
            if (xPlayer != null && xGhostTrail == null) {
                // The trail is built once a player is known, and built again after
                // RefreshPersistent discards it.
                xGhostTrail = new VFX_PlayerGhostTrailControl(xPlayer, 14);
                xGhostTrail.cShadowColor = cShadow;
                xGhostTrail.AddShowFrame(9);
            }

            iExistTimer++;
            // The copy registered last update is unregistered first, so each replayed phase is
            // active for exactly one update. If no copy was active, the remembered animation is
            // cleared so the next copy starts with a fresh hit list.
            if (xCurActivatedA != null) { xCurActivatedA.UnregisterCurrent(); xCurActivatedA = null; }
            else { iPreviousAnimationA = 0; }
            if (xCurActivatedB != null) { xCurActivatedB.UnregisterCurrent(); xCurActivatedB = null; }
            else { iPreviousAnimationB = 0; }

            // A copy picked in the previous update's loop is registered now. A phase queued at
            // update N with delay 6 reaches 0 at N+6 and is registered at N+7.
            if (xPrevPhaseA != null) { xPrevPhaseA.RegisterCurrent(); xCurActivatedA = xPrevPhaseA; xPrevPhaseA = null; }
            if (xPrevPhaseB != null) { xPrevPhaseB.RegisterCurrent(); xCurActivatedB = xPrevPhaseB; xPrevPhaseB = null; }

            // RemoveAt(i--) keeps the index on the entry that slides into the removed slot. If two
            // entries for the same track expire together, the later one replaces the earlier.
            for (int i = 0; i < lxDelayedPhases.Count; i++) {
                lxDelayedPhases[i].iDelay--;
                if (lxDelayedPhases[i].iDelay <= 0) {
                    if (lxDelayedPhases[i].iTrack == 0) {
                        xPrevPhaseA = lxDelayedPhases[i].xPhase;
                        xPrevPhaseA.xStats.fSelfKnockback = 0f;
                        xPrevPhaseA.xStats.iBaseDamage = lxDelayedPhases[i].iDamage;
                        xPrevPhaseA.xStats.fKnockBack = 0f;
                        xPrevPhaseA.xStats.iBreakingPower = -1;
                        // When the copy continues the same animation as the active copy, it shares
                        // that copy's hit list. Targets already struck by this swing are then not
                        // hit again each frame.
                        if (xCurActivatedA != null && lxDelayedPhases[i].iAnimation == iPreviousAnimationA) {
                            xPrevPhaseA.lxHitEntities = xCurActivatedA.lxHitEntities;
                        }

                        iPreviousAnimationA = lxDelayedPhases[i].iAnimation;
                    }
                    else if (lxDelayedPhases[i].iTrack == 1) {
                        xPrevPhaseB = lxDelayedPhases[i].xPhase;
                        xPrevPhaseB.xStats.fSelfKnockback = 0f;
                        xPrevPhaseB.xStats.iBaseDamage = lxDelayedPhases[i].iDamage;
                        xPrevPhaseB.xStats.fKnockBack = 0f;
                        xPrevPhaseB.xStats.iBreakingPower = -1;
                        if (xCurActivatedB != null && lxDelayedPhases[i].iAnimation == iPreviousAnimationB) {
                            xPrevPhaseB.lxHitEntities = xCurActivatedB.lxHitEntities;
                        }
                        iPreviousAnimationB = lxDelayedPhases[i].iAnimation;
                    }

                    lxDelayedPhases.RemoveAt(i--);
                }
            }

            if (xPlayer != null) {
                // The clone ends at once if the player dies or has negative maximum EP.
                if (xPlayer.xViewStats.bIsDead || xPlayer.xEntity.xBaseStats.iMaxEP < 0) {
                    bToBeDestroyed = true;
                    return;
                }

                float fOriginalAlpha = xPlayer.xEntity.xRenderComponent.fAlpha;
                float fShadowCloneAlpha = 0;
                float fSpriteAlpha = 1;

                int iClampedTimer = iExistTimer % 60; //the loop timer is clamped to 1 loop only.

                //begin cancelling fade out.
                if (iClampedTimer == 0 && iCancelCounter == 1) {
                    iCancelCounter = 2;
                }

                //strictly for display purposes. pulses between 0.2 and 0.5
                if (iClampedTimer < 30) {
                    // The pulse rises over frames 0 to 29 and falls over 30 to 59. Frame 0 gives
                    // 0.2, frame 30 gives 0.5 and frame 45 gives 0.35.
                    fShadowCloneAlpha = iClampedTimer / 30f;
                    fShadowCloneAlpha = fShadowCloneAlpha * 0.3f + 0.2f;
                }
                else {
                    fShadowCloneAlpha = 1f - (iClampedTimer - 30) / 30f;
                    fShadowCloneAlpha = fShadowCloneAlpha * 0.3f + 0.2f;
                }

                //reduce the alpha and die in 30 frames if cancelling.
                if (iCancelCounter > 1) {
                    // The counter reaches 2 at a loop boundary and becomes 3 here, so the sprite
                    // alpha starts at 0.9 and drops by 1/30 per update. The spell is destroyed
                    // when the counter reaches 30.
                    iCancelCounter++;

                    int t = iCancelCounter;

                    fShadowCloneAlpha = 1f - t / 30f;
                    fSpriteAlpha = fShadowCloneAlpha;
                    fShadowCloneAlpha *= 0.2f;

                    if (iCancelCounter >= 30) {
                        bToBeDestroyed = true;
                        return;
                    }
                }


                if (xGhostTrail != null) {
                    xGhostTrail.Update();
                    // The trail's target alpha follows both the cancel fade and the player's own
                    // alpha.
                    xGhostTrail.fTargetAlpha = 0.4f * fSpriteAlpha * fOriginalAlpha;
                }

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
                    if (xPlayer.xEntity.xAttackPhase != null) {
                        ushort iLastAnim = xPlayer.xEntity.xRenderComponent.iActiveAnimation;
                        // Copies are made only while the active animation falls in 100–107 or
                        // 200–207, as Utility.IsWithinRange checks, and only during the phase's
                        // attack window.
                        if (Utility.IsWithinRange(iLastAnim, 100, 107) || Utility.IsWithinRange(iLastAnim, 200, 207)) {
                            if (xPlayer.xEntity.xAttackPhase.bInAttackPhase) {
                                DelayedPhase xDPA = new DelayedPhase(6, iLastAnim, xPlayer.xEntity.xAttackPhase.CloneCurrent(), (int)(xPlayer.xEntity.xAttackPhase.xStats.iBaseDamage * fClone01Penalty), 0);
                                // On a proc, the copy keeps the player's special effects and is
                                // tagged ShadowCloneX. Otherwise it is tagged ShadowClone.
                                if (CAS.RandomInLogic.NextDouble() <= fProcChance) {
                                    xDPA.xPhase.xStats.CopySpecialEffects(xPlayer.xEntity.xAttackPhase.xStats);
                                    xDPA.xPhase.xStats.sAttackHandle = "ShadowCloneX";
                                }
                                else {
                                    xDPA.xPhase.xStats.sAttackHandle = "ShadowClone";
                                }

                                lxDelayedPhases.Add(xDPA);

                                if (iLevel >= 3) {
                                    DelayedPhase xDPB = new DelayedPhase(13, iLastAnim, xPlayer.xEntity.xAttackPhase.CloneCurrent(), (int)(xPlayer.xEntity.xAttackPhase.xStats.iBaseDamage * fClone02Penalty), 1);
                                    if (CAS.RandomInLogic.NextDouble() <= fProcChance) {
                                        xDPB.xPhase.xStats.CopySpecialEffects(xPlayer.xEntity.xAttackPhase.xStats);
                                        xDPB.xPhase.xStats.sAttackHandle = "ShadowCloneX";
                                    }
                                    else {
                                        xDPB.xPhase.xStats.sAttackHandle = "ShadowClone";
                                    }

                                    lxDelayedPhases.Add(xDPB);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Discards the trail so the next Update builds a new one.
        /// </summary>
        public override void RefreshPersistent() {
            if (xGhostTrail != null) {
                xGhostTrail.Destroy();
            }
            xGhostTrail = null;
        }
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams) {
            if (byInstructionID == 0) {
                Kill();
            }
        }

        /// <summary>
        /// Tells clients to cancel as well. The cancel is started only once, so calls made during a
        /// fade leave the counter as it is.
        /// </summary>
        public void Kill() {
            SendClientInstruction_ThroughCutscene(0);
            if (iCancelCounter == 0)
                iCancelCounter = 1;
        }

        public override void UpdatePosition() {

        }
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats) {

        }
        /// <summary>
        /// Unregisters any active copy, lifts the SP block tied to the one-handed shadow clone
        /// skill and removes the trail.
        /// </summary>
        public override void OnDestroy() {
            if (xCurActivatedA != null) { xCurActivatedA.UnregisterCurrent(); xCurActivatedA = null; }
            else { iPreviousAnimationA = 0; }
            if (xCurActivatedB != null) { xCurActivatedB.UnregisterCurrent(); xCurActivatedB = null; }
            else { iPreviousAnimationB = 0; }
            if (xPlayer != null) {
                xPlayer.xEntity.xBaseStats.RemoveSPBlock(SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone);
            }
            if (xGhostTrail != null) {
                xGhostTrail.Destroy();
            }
            base.OnDestroy();
        }

        /// <summary>
        /// A queued copy of one frame of the player's attack. It holds the frames left before it
        /// fires, the source animation, the cloned phase, the reduced damage and the track (0 for
        /// A, 1 for B).
        /// </summary>
        public class DelayedPhase {
            public int iDelay;
            public ushort iAnimation;
            public AttackPhase xPhase;
            public int iTrack;
            public int iDamage;

            public DelayedPhase(int iDelay, ushort iAnimation, AttackPhase xPhase, int iDamage, int iTrack) {
                this.iDelay = iDelay; this.iAnimation = iAnimation; this.xPhase = xPhase; this.iDamage = iDamage; this.iTrack = iTrack;
            }
        }
    }
}

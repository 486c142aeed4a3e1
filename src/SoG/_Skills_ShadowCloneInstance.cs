/*
 * Runs the one-handed shadow clone buff. On each tick the owner is in attack animation 100 to 107,
 * and on any role other than client, it clones the owner's current attack phase into a
 * reduced-damage copy on track A that fires 6 ticks later; from level 3 a second copy on track B
 * fires 13 ticks later. Update moves each copy from the delay list to a pending slot, registers it
 * for one tick, then unregisters it, sharing hit lists between consecutive copies of the same
 * animation. It also drives the ghost trail and the level 3 particles, and fades out after Kill at
 * the next 60 tick boundary. OnDestroy releases any live copy and the trail.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Skills_ShadowCloneInstance : ISpellInstance
    {
        /// <summary>
        /// Power level from the first init float: 2 adds a damage boost to the first clone, 3 adds
        /// the second clone, the extra trail frame and the particles, and 4 adds the gold damage
        /// and proc boosts.
        /// </summary>
        public int iLevel = 1;
        /// <summary>
        /// Cached skill level; the fractions below are recomputed only on ticks where the owner's
        /// skill level differs from this value.
        /// </summary>
        public int iSpellLevel = 1;
        public PlayerView xPlayer;
        public Vector2 v2Dir;
        /// <summary>
        /// Ticks since the first Update; drives the 36 tick particle cycle and the 60 tick fade
        /// cycle.
        /// </summary>
        public int iExistTimer = 0;
        public int iExistFor = 0;

        /// <summary>
        /// 0 while running, 1 once Kill has asked to stop, 2 and up while fading out.
        /// </summary>
        public int iCancelCounter = 0;

        /// <summary>
        /// Damage fractions for the first and second clone, and the chance that a clone copies the
        /// owner's special effects, each kept as a 0 to 1 fraction after division by 100.
        /// </summary>
        public float fClone01Penalty = 0.4f;
        public float fClone02Penalty = 0.2f;
        public float fProcChance = 0;

        /// <summary>
        /// Clones waiting to fire; each counts down once per Update.
        /// </summary>
        List<DelayedPhase> lxDelayedPhases = new List<DelayedPhase>();
        /// <summary>
        /// A cloned attack phase that waits iDelay more ticks before it is handed to track iTrack
        /// (0 for the first clone, 1 for the second), with the damage and animation captured when
        /// it was queued.
        /// </summary>
        public class DelayedPhase
        {
            public int iDelay;
            public ushort iAnimation;
            public AttackPhase xPhase;
            public int iTrack;
            public int iDamage;

            public DelayedPhase(int iDelay, ushort iAnimation, AttackPhase xPhase, int iDamage, int iTrack)
            {
                this.iDelay = iDelay;
                this.iAnimation = iAnimation;
                this.xPhase = xPhase;
                this.iDamage = iDamage;
                this.iTrack = iTrack;
            }
        }

        /// <summary>
        /// Pending phase for track A: set when its delay runs out and registered on the following
        /// Update.
        /// </summary>
        public AttackPhase xPrevPhaseA;
        /// <summary>
        /// Phase registered on track A during the current tick; it is unregistered at the start of
        /// the next Update, so each copy is live for one tick.
        /// </summary>
        AttackPhase xCurActivatedA;

        public AttackPhase xPrevPhaseB;
        AttackPhase xCurActivatedB;

        VFX_PlayerGhostTrailControl xGhostTrail;

        int iSpamMan;

        /// <summary>
        /// Animation of the last copy handed to each track; reset to 0 on a tick with no live copy,
        /// so a later copy starts with its own hit list.
        /// </summary>
        ushort iPreviousAnimationA = 0;
        ushort iPreviousAnimationB = 0;

        /// <summary>
        /// Reads the owner's 64-bit player id; an id not in dixPlayers marks the instance for
        /// destruction, so Update returns at once.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            long lId = msg.ReadInt64();
            if (Program.game.dixPlayers.ContainsKey(lId))
            {
                xPlayer = Program.game.dixPlayers[lId];
                xSpellOwner = xPlayer.xEntity;
            }
            else
            {
                bToBeDestroyed = true;
            }
            // The level is truncated from the float and stored both here and in iPowerLevel.
            iLevel = iPowerLevel = (int)p_afInitFloats[0];
        }

        public override void ClientUpdate()
        {
            Update();
        }

        public override void Update()
        {
            if (bToBeDestroyed)
            {
                return;
            }

            Color cLightGhost = new Color(93, 12, 228);
            if (xPlayer != null)
            {
                // The trail is built lazily, and rebuilt after RefreshPersistent nulls it; its
                // frames 6 and 13 equal the delays of the two clone tracks.
                if (xGhostTrail == null)
                {
                    xGhostTrail = new VFX_PlayerGhostTrailControl(xPlayer, 14);
                    xGhostTrail.cShadowColor = cLightGhost;
                    xGhostTrail.AddShowFrame(0);
                    xGhostTrail.AddShowFrame(6);

                    if (iLevel >= 3)
                    {
                        xGhostTrail.AddShowFrame(13);
                    }
                }
            }

            // Particles show only from level 3, and not while the owner is teleporting or fully
            // transparent.
            if (iLevel >= 3 && !(xSpellOwner as PlayerEntity).bInTeleportMode && (xSpellOwner as PlayerEntity).xRenderComponent.fAlpha > 0)
            {
                // Offsets 0 and 18 of the 36 tick cycle give one particle every 18 ticks,
                // alternating left and right of the owner by 0 to 5 units.
                if (iExistTimer % 36 == 0)
                {
                    SortedAnimated.SortedAnimatedEffects en = SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_ParticleA;
                    // Next(3) yields 0, 1 or 2, so the three particle variants are equally likely;
                    // 0 keeps variant A.
                    int r = CAS.RandomInVisual.Next(3);
                    if (r == 1)
                    {
                        en = SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_ParticleB;
                    }
                    else if (r == 2)
                    {
                        en = SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_ParticleC;
                    }

                    SortedAnimated xSort = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                        xPlayer.xEntity.xTransform.v2Pos - new Vector2(CAS.RandomInVisual.Next(6), 0),
                        en));
                    // The particle's virtual height is raised by the owner's height plus 3, and
                    // its Y offset is the owner's minus 0 to 7.
                    xSort.xRenderComponent.fVirtualHeight += xPlayer.xEntity.xRenderComponent.fVirtualHeight + 3;

                    xSort.xRenderComponent.v2OffsetRenderPos.Y = xPlayer.xEntity.xRenderComponent.v2OffsetRenderPos.Y - CAS.RandomInVisual.Next(8);
                }

                // Mirrors the block above on the opposite side, half a cycle later.
                if (iExistTimer % 36 == 18)
                {
                    SortedAnimated.SortedAnimatedEffects en = SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_ParticleA;
                    int r = CAS.RandomInVisual.Next(3);
                    if (r == 1)
                    {
                        en = SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_ParticleB;
                    }
                    else if (r == 2)
                    {
                        en = SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_ParticleC;
                    }

                    SortedAnimated xSort = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                        xPlayer.xEntity.xTransform.v2Pos + new Vector2(CAS.RandomInVisual.Next(6), 0),
                        en));
                    xSort.xRenderComponent.fVirtualHeight += xPlayer.xEntity.xRenderComponent.fVirtualHeight + 3;

                    xSort.xRenderComponent.v2OffsetRenderPos.Y = xPlayer.xEntity.xRenderComponent.v2OffsetRenderPos.Y - CAS.RandomInVisual.Next(8);
                }
            }

            iExistTimer++;
            // Ends last tick's copy first; when no copy is live, clearing the animation stops the
            // next copy from being chained to an older one.
            if (xCurActivatedA != null)
            {
                xCurActivatedA.UnregisterCurrent();
                xCurActivatedA = null;
            }
            else
            {
                iPreviousAnimationA = 0;
            }

            if (xCurActivatedB != null)
            {
                xCurActivatedB.UnregisterCurrent();
                xCurActivatedB = null;
            }
            else
            {
                iPreviousAnimationB = 0;
            }

            // The buff ends as soon as the owner's buffered weapon is missing or not one-handed.
            if (xPlayer.xEquipment.xBufferWeapon == null || xPlayer.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.OneHanded)
            {
                bToBeDestroyed = true;
                return;
            }

            //Spawn clones for both hands
            if (xPrevPhaseA != null)
            {
                // A copy left pending last tick goes live now and is remembered so it can be
                // unregistered next tick.
                xPrevPhaseA.RegisterCurrent();
                xCurActivatedA = xPrevPhaseA;
                xPrevPhaseA = null;
            }
            if (xPrevPhaseB != null)
            {
                xPrevPhaseB.RegisterCurrent();
                xCurActivatedB = xPrevPhaseB;
                xPrevPhaseB = null;
            }

            // Timeline: a copy queued on tick T with delay 6 reaches 0 on T+6, turns pending, is
            // registered on T+7 and unregistered on T+8. RemoveAt(i--) keeps the index on the next
            // entry.
            for (int i = 0; i < lxDelayedPhases.Count; i++)
            {
                lxDelayedPhases[i].iDelay--;
                if (lxDelayedPhases[i].iDelay <= 0)
                {
                    if (lxDelayedPhases[i].iTrack == 0)
                    {
                        xPrevPhaseA = lxDelayedPhases[i].xPhase;
                        // Clone hits push nothing and deal the damage fixed when the copy was
                        // queued; breaking power is set to -1.
                        xPrevPhaseA.xStats.fSelfKnockback = 0;
                        xPrevPhaseA.xStats.iBaseDamage = lxDelayedPhases[i].iDamage;
                        xPrevPhaseA.xStats.fKnockBack = 0;
                        xPrevPhaseA.xStats.iBreakingPower = -1;

                        // While the same swing animation continues, the new copy reuses the hit
                        // list of the copy live this tick, so targets already listed carry over
                        // from copy to copy.
                        if (xCurActivatedA != null && lxDelayedPhases[i].iAnimation == iPreviousAnimationA)
                        {
                            xPrevPhaseA.lxHitEntities = xCurActivatedA.lxHitEntities;
                        }
                        iPreviousAnimationA = lxDelayedPhases[i].iAnimation;
                    }
                    else if (lxDelayedPhases[i].iTrack == 1)
                    {
                        xPrevPhaseB = lxDelayedPhases[i].xPhase;
                        xPrevPhaseB.xStats.fSelfKnockback = 0;
                        xPrevPhaseB.xStats.iBaseDamage = lxDelayedPhases[i].iDamage;
                        xPrevPhaseB.xStats.fKnockBack = 0;
                        xPrevPhaseB.xStats.iBreakingPower = -1;

                        if (xCurActivatedB != null && lxDelayedPhases[i].iAnimation == iPreviousAnimationB)
                        {
                            xPrevPhaseB.lxHitEntities = xCurActivatedB.lxHitEntities;
                        }
                        iPreviousAnimationB = lxDelayedPhases[i].iAnimation;
                    }
                    lxDelayedPhases.RemoveAt(i--);
                }
            }

            if (xPlayer != null)
            {
                // Ends on owner death or when max EP is negative.
                if (xPlayer.xViewStats.bIsDead || xPlayer.xEntity.xBaseStats.iMaxEP < 0)
                {
                    bToBeDestroyed = true;
                    return;
                }

                float fFakeAlpha = xPlayer.xEntity.xRenderComponent.fAlpha;
                float fAlpha = 0;
                float fAlphaB = 1;
                // A stop requested by Kill only starts fading when this 60 tick cycle wraps to 0,
                // so it can wait up to a full cycle.
                int iTimerBoundRepeat = iExistTimer % 60;
                if(iTimerBoundRepeat == 0 && iCancelCounter == 1)
                {
                    iCancelCounter = 2;
                }
                if (iTimerBoundRepeat < 30)
                {
                    fAlpha = iTimerBoundRepeat / 30.0f;
                    fAlpha = fAlpha * 0.3f + 0.2f;
                }
                else
                {
                    fAlpha = 1 - (iTimerBoundRepeat - 30) / 30.0f;
                    fAlpha = fAlpha * 0.3f + 0.2f;
                }

                // The counter is incremented before use, so the first fading tick gives 1 - 3/30 =
                // 0.9, and the tick it reaches 30 destroys the instance, about 28 ticks in all.
                if (iCancelCounter > 1)
                {
                    iCancelCounter++;
                    fAlpha = 1 - (iCancelCounter / 30.0f); //get from 1 to 0
                    fAlphaB = fAlpha;
                    fAlpha *= 0.2f;

                    if (iCancelCounter >= 30)
                    {
                        bToBeDestroyed = true;
                        return;
                    }
                }

                if (xGhostTrail != null)
                {
                    xGhostTrail.Update();
                    // Trail opacity follows the owner's own alpha, scaled by 0.4 and by the fade
                    // factor.
                    xGhostTrail.fTargetAlpha = 0.4f * fAlphaB * fFakeAlpha;
                }

                // Damage fractions and new clones are computed only on roles other than client;
                // clients only run the visuals above.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    if(iSpellLevel != (xSpellOwner as PlayerEntity).Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone))
                    {
                        iSpellLevel = (xSpellOwner as PlayerEntity).Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone);

                        // Each value is a base plus a per-level amount times the skill level, with
                        // level-gated boosts; for example, a base of 30 with 5 per level at skill
                        // level 4 gives 50, stored as 0.5.
                        fClone01Penalty = SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamageCloneOneBase)
                            + SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamagePerSkillLvl) * iSpellLevel;
                        if(iLevel >= 2)
                        {
                            fClone01Penalty += SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamageCloneOneBronzeBoost);
                        }

                        fClone02Penalty = SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamageCloneTwoBase)
                            + SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamagePerSkillLvl) * iSpellLevel;

                        fProcChance = SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_ProcApplyChanceBase)
                            + SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_ProcApplyChancePerLvl) * iSpellLevel;
                        if (iLevel >= 4)
                        {
                            fClone01Penalty += SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamageBoostGold);
                            fClone02Penalty += SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamageBoostGold);
                            fProcChance += SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_ProcApplyBoostGold);
                        }

                        //compensate
                        fClone01Penalty /= 100;
                        fClone02Penalty /= 100;
                        fProcChance /= 100;
                    }

                    // Clones are queued on every tick that the owner's attack phase is active and
                    // the animation is in 100 to 107, so one swing yields a run of one-tick
                    // copies.
                    if (xPlayer.xEntity.xAttackPhase != null && 
                        Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 100, 107) && 
                        xPlayer.xEntity.xAttackPhase.bInAttackPhase)
                    {
                        // Damage is truncated: a base damage of 25 with a 0.4 fraction gives 10.
                        DelayedPhase xDelayedPhase = new DelayedPhase(6, 
                            xPlayer.xEntity.xRenderComponent.iActiveAnimation,
                            xPlayer.xEntity.xAttackPhase.CloneCurrent(),
                            (int)(xPlayer.xEntity.xAttackPhase.xStats.iBaseDamage * fClone01Penalty),
                            0);
                        // A roll at or below fProcChance copies the owner's special effects and
                        // tags the hit ShadowCloneX; otherwise the tag is ShadowClone.
                        if (CAS.RandomInLogic.NextDouble() <= fProcChance)
                        {
                            xDelayedPhase.xPhase.xStats.CopySpecialEffects(xPlayer.xEntity.xAttackPhase.xStats);
                            xDelayedPhase.xPhase.xStats.sAttackHandle = "ShadowCloneX";
                        }
                        else
                        {
                            xDelayedPhase.xPhase.xStats.sAttackHandle = "ShadowClone";
                        }

                        lxDelayedPhases.Add(xDelayedPhase);

                        // From level 3, a second clone follows on track B, 13 ticks after the
                        // swing tick, with its own roll.
                        if (iLevel >= 3)
                        {
                            xDelayedPhase = new DelayedPhase(13,
                                xPlayer.xEntity.xRenderComponent.iActiveAnimation,
                                xPlayer.xEntity.xAttackPhase.CloneCurrent(),
                                (int)(xPlayer.xEntity.xAttackPhase.xStats.iBaseDamage * fClone02Penalty),
                                1);
                            if (CAS.RandomInLogic.NextDouble() <= fProcChance)
                            {
                                xDelayedPhase.xPhase.xStats.CopySpecialEffects(xPlayer.xEntity.xAttackPhase.xStats);
                                xDelayedPhase.xPhase.xStats.sAttackHandle = "ShadowCloneX";
                            }
                            else
                            {
                                xDelayedPhase.xPhase.xStats.sAttackHandle = "ShadowClone";
                            }

                            lxDelayedPhases.Add(xDelayedPhase);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops the trail so that the next Update builds a fresh one.
        /// </summary>
        public override void RefreshPersistent()
        {
            if (xGhostTrail != null)
            {
                xGhostTrail.Destroy();
            }
            xGhostTrail = null;
        }

        /// <summary>
        /// Instruction 0 from the server stops the clone.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Kill();
            }
        }

        /// <summary>
        /// Forwards the stop to clients, then requests the fade; repeated calls leave a running
        /// fade untouched.
        /// </summary>
        public void Kill()
        {
            SendClientInstruction_ThroughCutscene(0);
            if (iCancelCounter == 0)
            {
                iCancelCounter = 1;
            }
        }

        public override void UpdatePosition()
        {
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }

        /// <summary>
        /// Releases whichever copies are live, removes the skill's SP block from the owner and
        /// destroys the trail before the base cleanup.
        /// </summary>
        public override void OnDestroy()
        {
            if (xCurActivatedA != null)
            {
                xCurActivatedA.UnregisterCurrent();
                xCurActivatedA = null;
            }
            else
            {
                iPreviousAnimationA = 0;
            }

            if (xCurActivatedB != null)
            {
                xCurActivatedB.UnregisterCurrent();
                xCurActivatedB = null;
            }
            else
            {
                iPreviousAnimationB = 0;
            }

            if (xPlayer != null)
            {
                xPlayer.xEntity.xBaseStats.RemoveSPBlock(SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone);
            }

            if (xGhostTrail != null)
            {
                xGhostTrail.Destroy();
            }

            base.OnDestroy();
        }
    }
}

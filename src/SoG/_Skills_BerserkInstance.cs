/*
 * Keeps a two-handed berserk state running on a player. Init finds the player from the message and
 * applies an attack multiplier with no practical end. Update then runs every frame to tick timers
 * and spawn particles, drains EP on the server, and ends the state when the player leaves, dies or
 * lacks a two-handed weapon. OnOwnerAttackHit handles the owner's hits: it refunds EP for the
 * 2HBasic attack and adds a stack. AddBuff turns the current stack count into ASPD and crit status
 * effects and sends the count to clients as instruction 1. Stacks decay one at a time once
 * iBuffTimer runs out, and OnDestroy strips the berserk status sources and detaches the hit
 * handler.
 */
namespace SoG
{
    using Microsoft.Xna.Framework;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class _Skills_BerserkInstance : ISpellInstance
    {
        /// <summary>
        /// Owning player, resolved in Init; Update returns early when Init failed to find it, and
        /// OnDestroy checks it for null.
        /// </summary>
        public PlayerView xPlayer;
        public Vector2 v2Dir;
        /// <summary>
        /// Frames since creation; drives the one-time glow at 60 and the particle cadence.
        /// </summary>
        public int iExistTimer;
        public int iExistFor;

        public int iCancelCounter;

        /// <summary>
        /// Frames left before another hit can add a stack; while above zero OnOwnerAttackHit
        /// returns without refunding EP or stacking.
        /// </summary>
        public int iProcCooldown;

        /// <summary>
        /// Counts down once per Update; when it reaches 1 on the server one stack is dropped. It is
        /// also the duration passed to the ASPD and crit effects in AddBuff.
        /// </summary>
        public int iBuffTimer;
        public int iBuffStacks;
        /// <summary>
        /// Full stack duration in frames after the last proc; Update compares iBuffTimer against it
        /// to detect the first 60 frames after a proc.
        /// </summary>
        public int iBuffTimerSet;
        /// <summary>
        /// Stacking stops once iBuffStacks reaches this value.
        /// </summary>
        public int iBuffMaxStacks;

        /// <summary>
        /// Frames during which Update skips EP drain entirely; counts down to zero.
        /// </summary>
        public int iPerfectGuardBonus;

        public int iLevel = 1;

        /// <summary>
        /// Carries fractional EP drain between frames so only whole points are removed.
        /// </summary>
        private float fEPCostFraction = 0f;

        public _Skills_BerserkInstance()
        {
            bPersistent = true;
        }

        public void OnOwnerAttackHit(AttackCollisionData xAtColData, BaseStats xTargetBaseStats, EventArgs e)
        {
            if (iProcCooldown > 0)
            {
                return;
            }

            // Converts the configured stack duration from seconds to frames at 60 per second, e.g.
            // 4 s gives 240; stored so Update can measure time since the last proc.
            iBuffTimerSet = (int)((float)(SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusStackDurationInSeconds)) * 60f);

            // Only hits from an attack phase whose handle is 2HBasic refund EP; other hits still
            // add stacks.
            if (xAtColData.xAttackPhaseOverride != null && xAtColData.xAttackPhaseOverride.xStats.sAttackHandle == "2HBasic")
            {
                int iEP = 0;
                // Power level 1 uses the L1 refund, 2 and 3 the L2 refund, and 4 or higher the L4
                // refund.
                if (iPowerLevel == 1)
                {
                    iEP = SpellVariable.GetInt(SpellVariable.Handle.Spells_BerserkMode_EPRecoveryPerHitL1);
                }
                else if (iPowerLevel < 4)
                {
                    iEP = SpellVariable.GetInt(SpellVariable.Handle.Spells_BerserkMode_EPRecoveryPerHitL2);
                }
                else
                {
                    iEP = SpellVariable.GetInt(SpellVariable.Handle.Spells_BerserkMode_EPRecoveryPerHitL4);
                }

                // When the phase has hit several entities, the refund is divided by twice the
                // count using integer division: 3 entities and a refund of 12 give 12 / 6 = 2.
                // Small refunds can round to 0, which the next check skips.
                if (xAtColData.xAttackPhaseOverride.lxHitEntities.Count > 1)
                {
                    iEP /= (xAtColData.xAttackPhaseOverride.lxHitEntities.Count - 1) * 2 + 2;
                }

                if (iEP > 0)
                {
                    xPlayer.xEntity.xBaseStats.AddEP(iEP);
                }
            }


            // The cooldown restarts on every proc that passes the early return, including when
            // stacks are already at maximum.
            iProcCooldown = (int)((float)(SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusStackGainCooldownInSeconds)) * 60f);

            if (iBuffStacks < iBuffMaxStacks)
            {
                iBuffStacks++;
            }

            // Each proc refreshes the full duration, so stacks only start decaying after
            // iBuffTimerSet frames without a proc.
            iBuffTimer = iBuffTimerSet;

            // Reapplies the effects so the new stack count and refreshed timer take hold.
            AddBuff();
        }

        public void AddBuff()
        {
            // Levels below 3 give ASPD only at the L1 rate. Level 3 adds crit using the L3 rates,
            // and level 4 uses the L4 rates. Levels above 4 add no effect but still send the stack
            // count. Each value is the per-hit bonus times iBuffStacks, e.g. 5 per hit at 3 stacks
            // gives 15.
            if (iPowerLevel < 3)
            {
                this.xPlayer.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.BerserkModeASPD, new BaseStats.EBuffFloat(iBuffTimer, SpellVariable.GetInt(SpellVariable.Handle.Spells_BerserkMode_BonusASPDPerHitL1) * iBuffStacks, EquipmentInfo.StatEnum.ASPD, false), true);
            }
            else if (iPowerLevel == 3)
            {
                this.xPlayer.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.BerserkModeASPD, new BaseStats.EBuffFloat(iBuffTimer, SpellVariable.GetInt(SpellVariable.Handle.Spells_BerserkMode_BonusASPDPerHitL3) * iBuffStacks, EquipmentInfo.StatEnum.ASPD, false), true);
                this.xPlayer.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.BerserkModeCRIT, new BaseStats.EBuffFloat(iBuffTimer, SpellVariable.GetInt(SpellVariable.Handle.Spells_BerserkMode_BonusCritPerHitL3) * iBuffStacks, EquipmentInfo.StatEnum.Crit, false), true);
            }
            else if (iPowerLevel == 4)
            {
                this.xPlayer.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.BerserkModeASPD, new BaseStats.EBuffFloat(iBuffTimer, SpellVariable.GetInt(SpellVariable.Handle.Spells_BerserkMode_BonusASPDPerHitL4) * iBuffStacks, EquipmentInfo.StatEnum.ASPD, false), true);
                this.xPlayer.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.BerserkModeCRIT, new BaseStats.EBuffFloat(iBuffTimer, SpellVariable.GetInt(SpellVariable.Handle.Spells_BerserkMode_BonusCritPerHitL4) * iBuffStacks, EquipmentInfo.StatEnum.Crit, false), true);
            }

            // InstructionsFromServer copies this parameter into iBuffStacks, so clients draw
            // particles at the same rate.
            SendClientInstruction(1, iBuffStacks);
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // The message starts with the owner's Int64 connection key; an unknown key destroys
            // the instance without applying anything.
            long id = msg.ReadInt64();
            if (Program.game.dixPlayers.ContainsKey(id))
            {
                xPlayer = Program.game.dixPlayers[id];
                xSpellOwner = xPlayer.xEntity;

                // The first init float is the power level, truncated to an int.
                iPowerLevel = (int)p_afInitFloats[0];

                float damage = 0f;
                // Levels 1 to 3 all read the L1 damage boost and level 4 reads L4; any other level
                // leaves the boost at 0.
                if (iPowerLevel == 1)
                {
                    damage = SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageBoostL1);
                }
                else if (iPowerLevel == 2)
                {
                    damage = SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageBoostL1);
                }
                else if (iPowerLevel == 3)
                {
                    damage = SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageBoostL1);
                }
                else if (iPowerLevel == 4)
                {
                    damage = SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageBoostL4);
                }

                // The boost is a percentage turned into a fraction, e.g. 20 becomes 0.2. Its
                // int.MaxValue duration keeps it until OnDestroy removes the BerserkModeDMG
                // source.
                xPlayer.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.BerserkModeDMG, new BaseStats.EBuffFloat(int.MaxValue, damage / 100f, EquipmentInfo.StatEnum.ATKMultiplier, false), true);
            }
            else
            {
                bToBeDestroyed = true;
            }
        }

        public override void ClientUpdate()
        {
            // Clients run the same frame logic; the server-only parts inside Update check the
            // network role themselves.
            Update();
        }

        public override void Update()
        {
            // Stops all ticking once destruction is pending, so the checks below do not run again
            // against a player that already failed them.
            if (bToBeDestroyed)
            {
                return;
            }

            iExistTimer++;

            // Fires once, 60 frames after creation, attaching a white glow to the player's render
            // component.
            if (iExistTimer == 60)
            {
                xPlayer.xEntity.xRenderComponent.xGlow = new GlowParameters(Color.White, new Vector2(0.15f / 22.5f, 0.15f / 22.5f), 0f, 2, new float[] { 1f, 0.5f, 0.25f });
                xPlayer.xEntity.xRenderComponent.xGlow.SetExtraInfo(1f, 30, 30, 0.3f, 0.6f, 120);
            }

            iBuffTimer--;

            if (iProcCooldown > 0)
            {
                iProcCooldown--;
            }

            if (iPerfectGuardBonus > 0)
            {
                iPerfectGuardBonus--;
            }

            // Particle spacing shrinks as stacks grow: 0 stacks spawn every 10 frames, 6 stacks
            // every 7, and 10 or more every 5, the floor set by Math.Max.
            int effectfreq = System.Math.Max(5, 10 - (this.iBuffStacks / 2));
            if (iExistTimer % effectfreq == 0)
            {
                SortedAnimated.SortedAnimatedEffects sae = (SortedAnimated.SortedAnimatedEffects)((CAS.RandomInVisual.Next(2)) == 0 ? 7029 : 7030);

                SortedAnimated anim = Program.game._EffectMaster_AddEffect(new SortedAnimated(xPlayer.xEntity.xTransform.v2Pos, sae, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                anim.xParentRC = xPlayer.xEntity.xRenderComponent;
                // Scatters the particle up to 16 units sideways and 20 units above the player;
                // xParentRC ties it to the player's render component.
                anim.xRenderComponent.v2OffsetRenderPos = new Vector2(-8 + CAS.RandomInVisual.Next(16), -(float)(CAS.RandomInVisual.Next(20)));
                // The BerserkParticleBack pick is raised 6 more units.
                if (sae == SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_BerserkParticleBack)
                {
                    anim.xRenderComponent.v2OffsetRenderPos.Y -= 6;
                }
            }

            // Stack decay and EP drain run only on the server; clients learn the new count through
            // instruction 1.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Checked at exactly 1 so decay fires once per expiry; the timer keeps decreasing
                // below it until a proc or decay resets it.
                if (iBuffTimer == 1)
                {
                    xPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BerserkModeCRIT);
                    xPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BerserkModeASPD);

                    // Losing a stack restarts the timer at the decay rate instead of the full
                    // duration, so the remaining stacks drop one per decay interval.
                    iBuffStacks--;

                    if (iBuffStacks > 0)
                    {
                        iBuffTimer = (int)((float)(SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusStackDecayRateInSeconds)) * 60f);
                        AddBuff();
                        CAS.DebugChat("New Power: " + iBuffStacks);
                    }
                }

                // EP is not drained while a cutscene plays.
                if (!Program.game.xCutsceneMaster.bInCutscene)
                {
                    // Per-frame drain is the per-second rate divided by 60, then divided by
                    // (EPRegen + 100) / 100. For example, 6 per second with 50 EPRegen gives 0.1 /
                    // 1.5 ≈ 0.067 per frame.
                    float fDec = (float)SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_EPDepletionPerSecond) / 60f;
                    fDec /= ((xPlayer.xEntity.xBaseStats.GetStatByEnum(EquipmentInfo.StatEnum.EPRegen) + 100) / 100f);

                    // Drain is halved during the first 60 frames after a proc, while iBuffTimer is
                    // still above iBuffTimerSet − 60. It is also halved while the owner has a
                    // spell charge in progress.
                    if (iBuffTimer > iBuffTimerSet - 60 || xPlayer.xEntity.xCurrentSpellCharge != null)
                    {
                        fDec /= 2f;
                    }

                    // An active perfect guard bonus overrides both cases and suspends drain.
                    if (this.iPerfectGuardBonus > 0)
                    {
                        fDec = 0;
                    }

                    this.fEPCostFraction += fDec;

                    // Only whole EP points are removed, and the remainder stays in
                    // fEPCostFraction; at 0.067 per frame one point goes roughly every 15 frames.
                    while (this.fEPCostFraction >= 1f)
                    {
                        this.xPlayer.xEntity.xBaseStats.RemoveEP(1);
                        fEPCostFraction -= 1f;
                    }
                }
            }

            // The instance ends when its player is gone from the player table, is dead, or has a
            // missing or non-two-handed buffer weapon; these checks also run on clients.
            if (!Program.game.dixPlayers.ContainsKey(xPlayer.iConnectionIdentifier))
            {
                this.bToBeDestroyed = true;
            }

            if (xPlayer.xViewStats.bIsDead)
            {
                bToBeDestroyed = true;
            }

            if (xPlayer.xEquipment.xBufferWeapon == null || xPlayer.xEquipment.xBufferWeapon.enWeaponCategory != WeaponInfo.WeaponCategory.TwoHanded)
            {
                bToBeDestroyed = true;
            }
        }

        public override void RefreshPersistent()
        {
            // Re-points the spell owner at the player's current entity object.
            xSpellOwner = xPlayer.xEntity;
        }

        public void Kill()
        {
            // Marks a cancel before destruction and sends instruction 0 to clients through
            // cutscenes.
            if (iCancelCounter == 0)
            {
                iCancelCounter = 1;
            }
            this.bToBeDestroyed = true;
            SendClientInstruction_ThroughCutscene(0);
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Instruction 0 ends the instance via Kill; instruction 1 sets the mirrored stack
            // count from the first parameter.
            if (byInstructionID == 0)
            {
                Kill();
            }
            else if (byInstructionID == 1)
            {
                this.iBuffStacks = (int)afParams[0];
            }
        }

        public override void UpdatePosition()
        {

        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {

        }

        public override void OnDestroy()
        {
            // Null when Init never found the player; in that case nothing was applied and nothing
            // here runs, including base.OnDestroy.
            if (xPlayer != null)
            {
                // Removes the berserk status sources, including DEF and ATK, which nothing in this
                // class adds.
                xPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BerserkModeCRIT);
                xPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BerserkModeASPD);
                xPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BerserkModeDEF);
                xPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BerserkModeDMG);
                xPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BerserkModeATK);

                // Clients also drop the DMG and DEF entries from their local buff tracker.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    xPlayer.xEntity.xBaseStats.denxClientBuffTracker.Remove(BaseStats.StatusEffectSource.BerserkModeDMG);
                    xPlayer.xEntity.xBaseStats.denxClientBuffTracker.Remove(BaseStats.StatusEffectSource.BerserkModeDEF);
                }

                // Clears the berserk flag on the stats and detaches OnOwnerAttackHit from the
                // entity's AttackHit event, so later hits no longer stack.
                xPlayer.xEntity.xBaseStats.iBerserkMode = 0;
                base.OnDestroy();
                xPlayer.xEntity.AttackHit -= this.OnOwnerAttackHit;
            }
        }
    }
}

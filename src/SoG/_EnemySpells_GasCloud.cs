/*
 * Drives a lingering gas cloud spell in several variants (Blind, Poison, Acid, Burn and others)
 * that drifts, fades near the end of its lifetime and applies a variant-specific effect to players
 * it hits. Init reads lifetime and motion from the init floats, Setup spawns the variant's
 * visuals, and the cloud registers with a season bagman if one exists. Update advances the
 * lifetime on the authoritative side and manages the attack phase, while ClientUpdate mirrors
 * motion and fade on clients. BlowAway, PrepareDestroy and ForceDestroy change the cloud locally
 * and send instructions 1, 2 and 0, which InstructionsFromServer replays.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;

namespace SoG
{
    public class _EnemySpells_GasCloud : ISpellInstance
    {
        public Vector2 v2Direction = Vector2.Zero;
        float fMaximumAllowedLocalDistance = 5;
        public float fVelocity = 3;
        public float fVelocityMultiplier = 1f;
        public int iDestroyAt = 300;
        public AttackPhase xAttackPhasePlayer;
        /// <summary>
        /// Animation switches that OnDestroy triggers and ends; Setup fills this list for Acid
        /// clouds.
        /// </summary>
        List<Watchers.PeriodicalAnimationSwitch> lxAnimationSwitchesOnDestroy = new List<Watchers.PeriodicalAnimationSwitch>();
        /// <summary>
        /// Watchers marked for destruction together with the cloud.
        /// </summary>
        List<IEntity> lxDestroyWithSpell = new List<IEntity>();
        public int iExistTimer = 0;
        public float fCurDir = 0;

        /// <summary>
        /// OnAttackHit ignores hits while iExistTimer is below this value.
        /// </summary>
        public int iEffectStartAt = 0;
        /// <summary>
        /// Set by the spawner before any hits arrive. Blind reads [0] and [1] as the two blindness
        /// values, while Acid and Burn read [0] as damage and [1] as duration in ticks.
        /// </summary>
        public float[] afCloudParameters;
        public HashSet<PlayerEntity> lxAffectThisTurn = new HashSet<PlayerEntity>();

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // Burn and Acid take only a lifetime from the first float. Other types read floats 0
            // to 4 as speed, per-tick speed multiplier, lifetime and a direction.
            if (enType == SpellCodex.SpellTypes._EnemySkill_GasCloud_Burn)
            {
                iDestroyAt = (int)p_afInitFloats[0];
            }
            else if (enType == SpellCodex.SpellTypes._EnemySkill_GasCloud_Acid)
            {
                iDestroyAt = ((int)p_afInitFloats[0]);
            }
            else
            {
                fVelocity = p_afInitFloats[0];
                fVelocityMultiplier = p_afInitFloats[1];
                iDestroyAt = (int)p_afInitFloats[2];
                v2Direction = new Vector2(p_afInitFloats[3], p_afInitFloats[4]);
            }
            Bagmen.SeasonChangeBagman xSCB = Program.game._EntityMaster_GetBagmanOfType<Bagmen.SeasonChangeBagman>();

            Setup();

            if (xSCB != null)
                xSCB.AddAffectedEntity(this);
        }

        /// <summary>
        /// Setup is public so a spawner that sets the fields directly, as the hydra fire does, can
        /// call it after configuring the cloud.
        /// </summary>
        public void Setup()
        {
            if (enType == SpellCodex.SpellTypes._EnemySkill_GasCloud_Burn)
            {
                // Burn floor fire is skipped in the Ghost Ship region, in the Bishop arena and in
                // one arena refight encounter.
                if (CAS.CurrentRegion != Level.WorldRegion.GhostShip && CAS.CurrentZone != Level.ZoneEnum.Endgame_BishopBattleArena)
                {
                    if (!(CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel && (int)CAS.LocalPlayer.xEntity.dsfArbitraryTemporaryValues["ArenaEncounter"] == 134))
                    {
                        SortedAnimated xEff = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_SummerFlameBreath_FloorFire01));
                        (Program.game._EntityMaster_AddWatcher(new Watchers.SpellAttachedEffectWatcher(this, xEff), true) as Watchers.SpellAttachedEffectWatcher).bFollowAlpha = false;

                        // Two more fires are scattered 3 and 5 units out and start 8 and 16 ticks
                        // into their animation, so the three fires are out of phase.
                        xEff = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_SummerFlameBreath_FloorFire01));
                        xEff.xRenderComponent.AsAnimated().fPassedTicks = 8;
                        (Program.game._EntityMaster_AddWatcher(new Watchers.SpellAttachedEffectWatcher(this, xEff), true) as Watchers.SpellAttachedEffectWatcher).bFollowAlpha = false;

                        xEff = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5f, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_SummerFlameBreath_FloorFire01));
                        xEff.xRenderComponent.AsAnimated().fPassedTicks = 16;
                        (Program.game._EntityMaster_AddWatcher(new Watchers.SpellAttachedEffectWatcher(this, xEff), true) as Watchers.SpellAttachedEffectWatcher).bFollowAlpha = false;
                    }
                }
            }
            else if (enType == SpellCodex.SpellTypes._EnemySkill_GasCloud_Acid)
            {

                // Acid clouds live at least 35 ticks; this runs after Init, so it overrides a
                // smaller init value.
                if (iDestroyAt < 35)
                    iDestroyAt = 35;

                // The puddle centre is a random point up to 3 units from the cloud, and both
                // puddle layers and the bubble rectangles use it.
                Vector2 v2EffPos = this.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f * (float)CAS.RandomInVisual.NextDouble();

                SortedAnimated xEff = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2EffPos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Larva_GroundAcidSmallAbove));
                SortedAnimated xEff2 = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2EffPos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Larva_GroundAcidSmallBelow));
                // The switches use period 2 and end at iDestroyAt; OnDestroy triggers them early
                // if the cloud ends first.
                lxAnimationSwitchesOnDestroy.Add(Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(xEff.xRenderComponent.AsAnimated(), 2, iDestroyAt), true) as Watchers.PeriodicalAnimationSwitch);
                lxAnimationSwitchesOnDestroy.Add(Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(xEff2.xRenderComponent.AsAnimated(), 2, iDestroyAt), true) as Watchers.PeriodicalAnimationSwitch);
                if (CAS.CurrentRegion == Level.WorldRegion.SeasonTemple)
                {
                    xEff.xRenderComponent.cColor = Color.Green;
                    xEff2.xRenderComponent.cColor = Color.Green;
                }

                // The bubble spawners cover a 16 by 8 rectangle centred on the puddle.
                lxDestroyWithSpell.Add(Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalEffectSpawner(SortedAnimated.SortedAnimatedEffects._EnemyEffects_Larva_GroundAcidBubbleBig, new Rectangle((int)v2EffPos.X - 8, (int)v2EffPos.Y - 4, 16, 8), 100, 150, iDestroyAt, xRenderComponent.fVirtualHeight), true));
                lxDestroyWithSpell.Add(Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalEffectSpawner(SortedAnimated.SortedAnimatedEffects._EnemyEffects_Larva_GroundAcidBubbleSmall, new Rectangle((int)v2EffPos.X - 8, (int)v2EffPos.Y - 4, 16, 8), 90, 45, iDestroyAt, xRenderComponent.fVirtualHeight), true));
            }
        }

        public void PrepareDestroy()
        {
            // Moves the timer halfway to iDestroyAt, which halves the time left: with iDestroyAt
            // 300 and iExistTimer 100, the timer jumps to 200 and 100 ticks remain.
            iExistTimer += (int)((((float)iDestroyAt) - iExistTimer) * 0.5f);
            SendClientInstruction(2);
        }


        public override void ClientUpdate()
        {
            // Same motion as Update: the speed is multiplied each tick and snaps to 0 once it
            // falls below 0.1.
            xTransform.v2Pos += v2Direction * fVelocity;
            fVelocity *= fVelocityMultiplier;
            if (fVelocity < 0.1f)
                fVelocity = 0;

            iExistTimer++;

            // Length of the fade window in ticks. Burn uses 0, so for Burn the fade branch is
            // reached only on the tick the cloud is destroyed.
            int ISub = 60;
            if (enType == SpellCodex.SpellTypes._EnemySkill_GasCloud_Burn)
                ISub = 0;

            if (iExistTimer >= (iDestroyAt - ISub))
            {
                // Alpha and scale fall linearly to 0 over the last ISub ticks: with iDestroyAt
                // 300, tick 270 gives 1 − 30/60 = 0.5. This branch only ever lowers alpha.
                float fNormalAlpha = 1f - (float)((iExistTimer - (iDestroyAt - ISub)) / (float)ISub);
                if (xRenderComponent.fAlpha > fNormalAlpha)
                    xRenderComponent.fAlpha = fNormalAlpha;

                xRenderComponent.fScale = fNormalAlpha;
            }
            else if (iExistTimer < 20)
            {
                // Scale grows from 0 to 1 over the first 20 ticks unless the fade window has
                // already started. With the Acid minimum of 35 ticks, the fade starts from tick 1.
                xRenderComponent.fScale = (iExistTimer / 20f);
            }

            if (iExistTimer >= iDestroyAt)
                bToBeDestroyed = true;

            // Keeps v2ServerPos equal to the locally moved position.
            xTransform.v2ServerPos = xTransform.v2Pos;
        }


        public override void Update()
        {
            xTransform.v2Pos += v2Direction * fVelocity;
            fVelocity *= fVelocityMultiplier;
            if (fVelocity < 0.1f)
                fVelocity = 0;

            xTransform.v2ServerPos = xTransform.v2Pos;

            iExistTimer++;
            // Stores the ticks left in afInitParams[0] on every tick.
            afInitParams[0] = iDestroyAt - iExistTimer;



            // Clears the attack's lxHitEntities on ticks 5, 10, 15 and so on, so the record of hit
            // entities restarts at that rate.
            if (xAttackPhasePlayer != null && iExistTimer % 5 == 0)
            {
                xAttackPhasePlayer.lxHitEntities.Clear();
            }

            int ISub = 60;
            if (enType == SpellCodex.SpellTypes._EnemySkill_GasCloud_Burn)
                ISub = 0;

            // The attack is unregistered once, on the exact tick the fade begins, so a fading
            // cloud stops attacking; for Burn that tick is the last one.
            if (iExistTimer == (iDestroyAt - ISub))
            {
                if (xAttackPhasePlayer != null)
                    xAttackPhasePlayer.UnregisterCurrent();
            }

            if (iExistTimer >= (iDestroyAt - ISub))
            {
                float fNormalAlpha = 1f - (float)((iExistTimer - (iDestroyAt - ISub)) / (float)ISub);
                if (xRenderComponent.fAlpha > fNormalAlpha)
                    xRenderComponent.fAlpha = fNormalAlpha;

                xRenderComponent.fScale = fNormalAlpha;
            }
            else if (iExistTimer < 20)
            {
                xRenderComponent.fScale = (iExistTimer / 20f);
            }

            if (iExistTimer >= iDestroyAt) 
                bToBeDestroyed = true;
        }

        public override void UpdatePosition()
        {
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // The instruction IDs match their senders: 0 comes from ForceDestroy, 1 from BlowAway
            // with the direction in afParams, and 2 from PrepareDestroy.
            if (byInstructionID == 0)
            {
                bToBeDestroyed = true;
                return;
            }

            if (byInstructionID == 1)
            {
                BlowAway(new Vector2(afParams[0], afParams[1]));
                return;
            }

            if (byInstructionID == 2)
                PrepareDestroy();
        }

        public void ForceDestroy()
        {
            SendClientInstruction(0);
            bToBeDestroyed = true;
        }

        public void BlowAway(Vector2 v2Dir)
        {
            v2Direction = v2Dir;
            // A blown cloud starts at 2.4 per tick and slows by a factor of 0.9 each tick. It
            // moves about 23 units over 31 ticks before the speed snaps to 0.
            fVelocity = 2.4f;
            fVelocityMultiplier = 0.9f;

            SendClientInstruction(1, v2Dir.X, v2Dir.Y);
        }

        public override void Recall()
        {
        }


        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (iExistTimer < iEffectStartAt)
                return;

            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }

            if (xBaseStats != null && xBaseStats.xOwner is PlayerEntity)
            {
                if (enType == SpellCodex.SpellTypes._EnemySkill_GasCloud_Blind)
                {
                    PlayerEntity xPlayer = xBaseStats.xOwner as PlayerEntity;

                    // The card and equipment buffs are applied only off-client, while the
                    // blindness below runs in every role.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && xPlayer.Owner.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.MtBloom_Shroom))
                    {
                        float CritReduction = SpellVariable.Get(SpellVariable.Handle.Card_Shroomie_CritChanceWhenBlinded);
                        xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Equipment, new BaseStats.EBuffFloat(10, CritReduction, EquipmentInfo.StatEnum.Crit), true);
                    }

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && xPlayer.Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.MushroomSlippers))
                    {
                        float fRegen = SpellVariable.Get(SpellVariable.Handle.Equipment_MushroomSlippers_EpRegBoost);

                        xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Equipment_MushroomSlippersEPRegIncrease, new BaseStats.EBuffFloat(10, fRegen, EquipmentInfo.StatEnum.EPRegen), true); 
                    }

                    // Both values are truncated to ushort for the network message. With the
                    // MtBloom_PoisonFlower card, iParamA is cut by the Card_ToxicTulip percentage:
                    // a value of 25 turns 200 into 150.
                    ushort iParamA = (ushort)afCloudParameters[0];
                    ushort iDurability = (ushort)afCloudParameters[1];

                    if (xPlayer.Owner.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower))
                    {
                        iParamA = (ushort)(iParamA * (1f - SpellVariable.Get(SpellVariable.Handle.Card_ToxicTulip_DebuffDurationReduction) / 100f));
                    }

                    // The local player gets the blind watcher directly. For a remote player, a
                    // (byte)107 message with the connection identifier and both values is sent
                    // with 11 and reliable ordered delivery.
                    if (xPlayer.Owner == CAS.LocalPlayer)
                    {
                        Program.game._EntityMaster_AddWatcher(new Watchers.PlayerBlinded(xPlayer.Owner, iParamA, iDurability), true);
                    }
                    else
                    {
                        OutMessage outmsg = Program.game._Network_CreateMessage();
                        outmsg.Write((byte)107);
                        outmsg.Write(xPlayer.Owner.iConnectionIdentifier);
                        outmsg.Write(iParamA);
                        outmsg.Write(iDurability);
                        Program.game._Network_SendMessage(outmsg, 11, NetDeliveryMethod.ReliableOrdered);
                    }
                }
                else if (enType == SpellCodex.SpellTypes._EnemySkill_GasCloud_Poison)
                {
                    PlayerEntity xPlayer = xBaseStats.xOwner as PlayerEntity;
                    // Poison adds a Poison status with value 30 directly, with no card scaling and
                    // no network step.
                    xPlayer.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Poison, 30);
                }
                else if (enType == SpellCodex.SpellTypes._EnemySkill_GasCloud_Acid)
                {
                    PlayerEntity xPlayer = xBaseStats.xOwner as PlayerEntity;

                    int iDmg = (int)afCloudParameters[0];
                    float fDura = afCloudParameters[1];

                    if (xPlayer.Owner.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower))
                    {
                        fDura *= (1f - SpellVariable.Get(SpellVariable.Handle.Card_ToxicTulip_DebuffDurationReduction) / 100f);
                    }

                    bool bPoison = true;
                    int iPassedTimer = 0;
                    // Looks for an acid instance already on this player. Its remaining damage
                    // counts the whole 30-tick periods left (integer division) and is compared
                    // with iDmg times the cloud's unreduced duration in 30-tick units.
                    foreach (ISpellInstance x in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                    {
                        if (x.enType == SpellCodex.SpellTypes._EnemySkill_AcidControlInstance)
                        {
                            if ((x as _Spells_AcidInstance).xAcidingActor == xPlayer)
                            {
                                _Spells_AcidInstance xAcidInstance = x as _Spells_AcidInstance;
                                int iEacDamage = xAcidInstance.iDamage * ((xAcidInstance.iDestroyAt - xAcidInstance.iExistTimer) / 30);
                                // Example: an existing iDamage of 5 with 200 ticks left gives 5 ×
                                // 6 = 30, while a cloud with iDmg 4 and duration 120 gives 16, so
                                // the existing acid is kept and no new one starts. Otherwise the
                                // old instance is destroyed and its position in the 30-tick cycle
                                // is carried over.
                                if (iEacDamage > iDmg * (afCloudParameters[1] / 30f))
                                {
                                    bPoison = false;
                                }
                                else
                                {
                                    iPassedTimer = xAcidInstance.iExistTimer % 30;
                                    xAcidInstance.Destroy();
                                }
                            }
                        }
                    }


                    if (bPoison)
                    {
                        // The replacement runs without network sync, starts at the carried-over
                        // tick phase and lasts the possibly reduced duration.
                        _Spells_AcidInstance xAcid = (_Spells_AcidInstance)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_AcidControlInstance, xSpellOwner, xTransform.v2Pos);
                        xAcid.DisableNetwork();
                        xAcid.iExistTimer = iPassedTimer;
                        xAcid.iDamage = iDmg;
                        xAcid.iDestroyAt = (int)fDura;
                        xAcid.xAcidingActor = xPlayer;
                    }
                }
                else if (enType == SpellCodex.SpellTypes._EnemySkill_GasCloud_Burn)
                {
                    PlayerEntity xPlayer = xBaseStats.xOwner as PlayerEntity;

                    int iDmg = (int)afCloudParameters[0];
                    float fDura = afCloudParameters[1];

                    if (xPlayer.Owner.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower))
                    {
                        fDura *= (1f - SpellVariable.Get(SpellVariable.Handle.Card_ToxicTulip_DebuffDurationReduction) / 100f);
                    }

                    bool bBurn = true;
                    int iPassedTimer = 0;
                    // Burn follows the same keep-or-replace rule as Acid, using burn control
                    // instances.
                    foreach (ISpellInstance x in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                    {
                        if (x.enType == SpellCodex.SpellTypes._Magic_Fire_BurnControlInstance)
                        {
                            if ((x as _Spells_BurnInstance).xBurningActor == xPlayer)
                            {
                                _Spells_BurnInstance xBurnInstance = x as _Spells_BurnInstance;
                                int iBurnDamage = xBurnInstance.iDamage * ((xBurnInstance.iDestroyAt - xBurnInstance.iExistTimer) / 30);
                                if (iBurnDamage > iDmg * (afCloudParameters[1] / 30f))
                                {
                                    bBurn = false;
                                }
                                else
                                {
                                    iPassedTimer = xBurnInstance.iExistTimer % 30;
                                    xBurnInstance.Destroy();
                                }
                            }
                        }
                    }


                    if (bBurn)
                    {
                        _Spells_BurnInstance xBurnInstance = (_Spells_BurnInstance)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Magic_Fire_BurnControlInstance, xSpellOwner, xTransform.v2Pos);
                        xBurnInstance.DisableNetwork();
                        xBurnInstance.iExistTimer = iPassedTimer;
                        xBurnInstance.iDamage = iDmg;
                        xBurnInstance.iDestroyAt = (int)fDura;
                        xBurnInstance.xBurningActor = xPlayer;
                    }
                }
            }
        }

        public override void OnDestroy()
        {
            // Removes the cloud from DebuffSporeBall.ActiveGasClouds, ends the Acid visuals and
            // spawners, and unregisters the attack before the base cleanup runs.
            DebuffSporeBall.ActiveGasClouds.Remove(this);

            for (int i = 0; i < lxAnimationSwitchesOnDestroy.Count; i++)
            {
                lxAnimationSwitchesOnDestroy[i].Trigger();
                lxAnimationSwitchesOnDestroy[i].bToBeDestroyed = true;
            }

            for (int i = 0; i < lxDestroyWithSpell.Count; i++)
            {
                lxDestroyWithSpell[i].bToBeDestroyed = true;
            }

            if (xAttackPhasePlayer != null)
            {
                xAttackPhasePlayer.UnregisterCurrent();
            }
            base.OnDestroy();
        }
    }
}

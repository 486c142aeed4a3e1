/*
 * Handles skill and talent leveling for one player view, plus a quick-slot lookup and a pass that
 * adjusts every enemy for difficulty. The replay-aware overload of _Skill_LevelUp checks replay
 * state and records the level-up. It then calls the bool overload to apply the level and stat
 * changes, and afterwards updates roguelike bookkeeping. _Skill_DeLeveled reuses that same
 * overload with a multiplier of -1, so each talent's stat change is reversed by the same code. Off
 * the client, it also tears down the persistent spell instances that the player owns in
 * xEntityMaster.dixActiveSpellInstances. Clients report level-ups and refunds to the server as
 * ReliableOrdered messages on the Spells_14 channel.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Reflection;
using System.Timers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;
using Steamworks;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Various 

        #region Variables
        #region ClassLinks



        /// <summary>
        /// Its xPlayingReplay and xRecordingReplay are what the level and refund methods check:
        /// playback blocks calls that are not replay-safe, and recording captures each spell
        /// leveled or refunded.
        /// </summary>
        public LocalInputHelper xInput_Game;

        // ############ 
        // Enemy


        public GlobalData xGlobalData;

        #endregion
        #endregion



        #endregion
        // ***************************************************************************************************
        // ***************************************************************************************************
        #region Client Skill and Talent GUI Functioning
        // Returns next EquipSlot that has a quick slot with MT null
        public Equipment.EquipSlot _Skill_LevelUp_TryFindEmptyQuickSlot()
        {
            // Auto is the result when all ten quick slots are taken; otherwise the first slot in
            // order 1 to 10 whose type is Null wins. For example, with slots 1 and 2 filled and 3
            // empty, QuickSlot3 is returned even if later slots are empty too.
            Equipment.EquipSlot enSlot = Equipment.EquipSlot.Auto;
            if (xLocalPlayer.xEquipment.xQuickSlot1.enType == Equipment.QuickSlot.Type.Null)
                enSlot = Equipment.EquipSlot.QuickSlot1;
            else if (xLocalPlayer.xEquipment.xQuickSlot2.enType == Equipment.QuickSlot.Type.Null)
                enSlot = Equipment.EquipSlot.QuickSlot2;
            else if (xLocalPlayer.xEquipment.xQuickSlot3.enType == Equipment.QuickSlot.Type.Null)
                enSlot = Equipment.EquipSlot.QuickSlot3;
            else if (xLocalPlayer.xEquipment.xQuickSlot4.enType == Equipment.QuickSlot.Type.Null)
                enSlot = Equipment.EquipSlot.QuickSlot4;
            else if (xLocalPlayer.xEquipment.xQuickSlot5.enType == Equipment.QuickSlot.Type.Null)
                enSlot = Equipment.EquipSlot.QuickSlot5;
            else if (xLocalPlayer.xEquipment.xQuickSlot6.enType == Equipment.QuickSlot.Type.Null)
                enSlot = Equipment.EquipSlot.QuickSlot6;
            else if (xLocalPlayer.xEquipment.xQuickSlot7.enType == Equipment.QuickSlot.Type.Null)
                enSlot = Equipment.EquipSlot.QuickSlot7;
            else if (xLocalPlayer.xEquipment.xQuickSlot8.enType == Equipment.QuickSlot.Type.Null)
                enSlot = Equipment.EquipSlot.QuickSlot8;
            else if (xLocalPlayer.xEquipment.xQuickSlot9.enType == Equipment.QuickSlot.Type.Null)
                enSlot = Equipment.EquipSlot.QuickSlot9;
            else if (xLocalPlayer.xEquipment.xQuickSlot10.enType == Equipment.QuickSlot.Type.Null)
                enSlot = Equipment.EquipSlot.QuickSlot10;

            return enSlot;
        }

        public void _Skill_LevelUp(PlayerView xView, SpellCodex.SpellTypes enType, double dReplaySafe = 0)
        {
            // Only an exact value of 1 counts as replay-safe; 0 (the default) or any other value
            // is treated as unsafe.
            bool bRelaySafe = (dReplaySafe == 1);

            // While a replay plays back, level-ups that are not replay-safe are ignored, so only
            // the replay's own recorded calls (passing 1) change levels.
            if (xInput_Game.xPlayingReplay != null && !bRelaySafe)
                return;

            // Recording here happens whether or not the call is replay-safe, and it happens before
            // the level is applied.
            if (xInput_Game.xRecordingReplay != null)
                xInput_Game.xRecordingReplay.RecordSpellLeveled(enType);

            // Always charges the cost, but the bool overload only deducts it for the local player.
            _Skill_LevelUp(xView, enType, true);


            // Added for Roguelike functionality
            if (xView == xLocalPlayer && CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                // Talents and ordinary skills are reported to separate roguelike counters. This
                // only happens after the level has been applied, and only for the local player.
                if (!SpellCodex.IsTalent(enType))
                    xGlobalData.xLocalRoguelikeData.SkillLeveled(enType);
                else
                    xGlobalData.xLocalRoguelikeData.TalentLeveled(enType);
            }
        }

        // Can be Server or Client
        // POST: Level is added and cost deducted
        public void _Skill_LevelUp(PlayerView xView, SpellCodex.SpellTypes enType, bool bCost, int iMultiPlier = 1)
        {
            // Cost is taken only from the local player's stats; levels applied to other views
            // never deduct anything here.
            if (xView == xLocalPlayer)
            {
                if (bCost)
                    xView.xViewStats.DeductSkillLevelCost(SpellCodex.GetSpellDescription(enType));
            }

            // Only a normal level-up (multiplier 1) raises the stored skill level; with -1 (a
            // refund) the level is left to the caller, while the talent stat changes below are
            // still reversed.
            if (iMultiPlier == 1)
                xView.xViewStats.AddSkillLevel(enType);


            // ## TALENTS
            // Brutality
            if (enType == SpellCodex.SpellTypes._Talent_Brutality)
                xView.xEntity.xBaseStats.iCritDamageModifier += (int)SpellVariable.Get(SpellVariable.Handle.Talent_Brutality_CritDamageIncreasePercentPL) * iMultiPlier;
            // Adaptable
            if (enType == SpellCodex.SpellTypes._Talent_Adaptable)
            {
                // Each Adaptable level adds the same percentage to both the ATK and MATK
                // multipliers; for example, a value of 5 adds 0.05 to each, and a refund with
                // multiplier -1 subtracts 0.05.
                xView.xEntity.xBaseStats.fBaseATKMultiplier += SpellVariable.Get(SpellVariable.Handle.Talent_Adaptable_ATKandMATKIncreasePL) / 100.0f * iMultiPlier;
                xView.xEntity.xBaseStats.fBaseMATKMultiplier += SpellVariable.Get(SpellVariable.Handle.Talent_Adaptable_ATKandMATKIncreasePL) / 100.0f * iMultiPlier;
            }
            // Strength
            if (enType == SpellCodex.SpellTypes._Talent_Strength)
                xView.xEntity.xBaseStats.fBaseATKMultiplier += SpellVariable.Get(SpellVariable.Handle.Talent_Strength_ATKIncrease) / 100.0f * iMultiPlier;
            // Intelligence
            if (enType == SpellCodex.SpellTypes._Talent_Intelligence)
                xView.xEntity.xBaseStats.fBaseMATKMultiplier += SpellVariable.Get(SpellVariable.Handle.Talent_Intelligence_MATKIncrease) / 100.0f * iMultiPlier;
            // Tenacious
            if (enType == SpellCodex.SpellTypes._Talent_Tenacious)
            {
                // The max HP is read before and after the multiplier change so the difference can
                // be added to current HP. For example, a max that reads 100 and then 110 moves HP
                // from 60 to 70.
                int iOldHP = xView.xEntity.xBaseStats.iMaxHP;
                xView.xEntity.xBaseStats.fMaxHPMultiplier += SpellVariable.Get(SpellVariable.Handle.Talent_Tenacious_HealthIncreasePercentPL) / 100.0f * iMultiPlier;
                // Current HP is captured before the adjustment so _ichkHPBalance can be moved by
                // exactly the net change made here.
                int iOldHPBalance = xView.xEntity.xBaseStats.iHP;
                // Gain any Missing Health
                xView.xEntity.xBaseStats.iHP += xView.xEntity.xBaseStats.iMaxHP - iOldHP;

                // On a refund the max shrinks and HP can drop to zero or below. For example, HP 5
                // with a max falling from 110 to 100 gives -5, which is raised to 1, so a refund
                // never kills.
                if (xView.xEntity.xBaseStats.iHP <= 0)
                    xView.xEntity.xBaseStats.iHP = 1;
                // Using the value after clamping keeps the check field in step with the real HP;
                // in the example above it moves by 1 - 5 = -4.
                xView.xEntity.xBaseStats._ichkHPBalance += xView.xEntity.xBaseStats.iHP - iOldHPBalance;
            }
            // SurgeonCrit
            else if (enType == SpellCodex.SpellTypes._Talent_Surgeon)
                xView.xEntity.xBaseStats.iCritChanceBonus += (int)SpellVariable.Get(SpellVariable.Handle.Talent_Surgeon_CritChanceIncreasePercentPL) * iMultiPlier;
            // Endurance
            else if (enType == SpellCodex.SpellTypes._Talent_Endurance)
            {
                // The check field _ichkBaseMaxEP moves by twice the per-level EP amount. For
                // example, a value of 10 adds 10 to iMaxEP and 20 to _ichkBaseMaxEP.
                xView.xEntity.xBaseStats.iMaxEP += (int)SpellVariable.Get(SpellVariable.Handle.Talent_Endurance_MaxEPIncreasePL) * iMultiPlier;
                xView.xEntity.xBaseStats._ichkBaseMaxEP += (int)SpellVariable.Get(SpellVariable.Handle.Talent_Endurance_MaxEPIncreasePL) * iMultiPlier * 2;
            }
            // Fencer
            else if (enType == SpellCodex.SpellTypes._Talent_Fencer)
                xView.xEntity.xBaseStats.iAttackSPD += (int)SpellVariable.Get(SpellVariable.Handle.Talent_Fencer_ASPDIncrease) * iMultiPlier;
            // # Bard Talents
            // Arcane Collar
            else if (enType == SpellCodex.SpellTypes._Talent_ArcaneCollar && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // The ArcaneCollar branch runs only off the client. It rebuilds the SP blocks of
                // the player's active cloud and frosty friend so their size reflects the view's
                // state after this level change.
                int iMaxEP = xView.xEntity.xBaseStats.iMaxEP;
                // Find Summon Instance
                _Spells_CloudInstance xCloud = null;
                // The scan keeps the last matching cloud owned by this entity; if there is none,
                // xCloud stays null and the cloud is left untouched.
                foreach(ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                    if (xInstance.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud &&
                        ((_Spells_CloudInstance)xInstance).xSpellOwner == xView.xEntity)                    
                        xCloud = (_Spells_CloudInstance)xInstance;
                

                // Same owner-filtered scan for the frosty friend instance; unlike the de-level
                // teardown, it does not check whether the pet is alive.
                _Spells_FrostyFriendInstance xIceElemental = null;
                foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                    if (xInstance.enType == SpellCodex.SpellTypes._Magic_Ice_FrostyFriend &&
                        ((_Spells_FrostyFriendInstance)xInstance).xSpellOwner == xView.xEntity)
                        xIceElemental = (_Spells_FrostyFriendInstance)xInstance;


                // The old block is removed first and then re-added at the recomputed size, so only
                // one block per spell type is left in place.
                if (xIceElemental != null)
                {
                    // Get Current SP Block
                    xView.xEntity.xBaseStats.RemoveSPBlock(SpellCodex.SpellTypes._Magic_Ice_FrostyFriend);
                    // FindReq
                    FrostyFriendSpellCharge xCharge = new FrostyFriendSpellCharge(xIceElemental.iPowerLevel);
                    // The owner must be set before GetCostMod is called, since the modifier is
                    // computed for this view.
                    xCharge.xOwnerView = xView;

                    // Every listed cost is scaled and truncated to int. For example, a cost of 40
                    // with a modifier of 0.8 becomes 32.
                    float fMod = xCharge.GetCostMod(xView);
                    for (int i = 0; i < xCharge.liSPCosts.Count; i++)
                        xCharge.liSPCosts[i] = (int)(xCharge.liSPCosts[i] * fMod);

                    // Power levels count from 1 while the list counts from 0, so power level 1
                    // reads index 0.
                    int iReq = xCharge.liSPCosts[xIceElemental.iPowerLevel - 1];
                    xView.xEntity.xBaseStats.AddSPBlock(iReq, SpellCodex.SpellTypes._Magic_Ice_FrostyFriend);
                    // AddEP receives the same amount as the new block.
                    xView.xEntity.xBaseStats.AddEP(iReq);
                }
                if (xCloud != null)
                {
                    // Get Current SP Block
                    xView.xEntity.xBaseStats.RemoveSPBlock(SpellCodex.SpellTypes._Magic_Wind_SummonCloud);
                    // FindReq
                    CloudSpellCharge xCharge = new CloudSpellCharge(xCloud.iPowerLevel);
                    // Same steps as for the frosty friend above, applied to the cloud's charge
                    // costs and power level.
                    xCharge.xOwnerView = xView;

                    float fMod = xCharge.GetCostMod(xView);
                    for (int i = 0; i < xCharge.liSPCosts.Count; i++)
                        xCharge.liSPCosts[i] = (int)(xCharge.liSPCosts[i] * fMod);

                    // The cloud's power level also counts from 1, so it is mapped to list index
                    // iPowerLevel - 1.
                    int iReq = xCharge.liSPCosts[xCloud.iPowerLevel - 1];
                    xView.xEntity.xBaseStats.AddSPBlock(iReq, SpellCodex.SpellTypes._Magic_Wind_SummonCloud);
                    xView.xEntity.xBaseStats.AddEP(iReq);


                }
            }
            // # Wizard Talents
            // Fast Talker
            else if (enType == SpellCodex.SpellTypes._Talent_Magic_FastTalker)
                xView.xEntity.xBaseStats.iCastSPD += (int)SpellVariable.Get(SpellVariable.Handle.Talent_FastTalker_CSPDIncrease) * iMultiPlier;
            // Concentration
            else if (enType == SpellCodex.SpellTypes._Talent_Magic_Concentration)
                xView.xEntity.xBaseStats.iSkillChargeGuardMax += (int)SpellVariable.Get(SpellVariable.Handle.Talent_Concentration_Increase) * iMultiPlier;
            // Metabolism
            else if (enType == SpellCodex.SpellTypes._Talent_General_Metabolism)
                xView.xEntity.xBaseStats.iEPRegenMultiplierInPCT += (int)SpellVariable.Get(SpellVariable.Handle.Talent_Metabolism_EPRegenIncrease) * iMultiPlier;
            // # Knight Talent
            // Knowledge is Power

            else if (enType == SpellCodex.SpellTypes._Talent_Melee_KnowledgeIsPower)
                xView.xEntity.xBaseStats.fMATKToATKConversionInPCT += SpellVariable.Get(SpellVariable.Handle.Talent_KnowledgeIsPower_ConvertedMATKInPCT) * iMultiPlier;

            // Hidden Things
            // MaxHP Penalty 1
            else if (enType == SpellCodex.SpellTypes._Hidden_MaxHPPenalty1)
            {
                // The hidden penalty lowers base max HP by one per application; a refund
                // (multiplier -1) gives the point back.
                xView.xEntity.xBaseStats.iBaseMaxHP -= iMultiPlier;
                // HP before clamping is stored so the check balance records only the amount
                // removed by the clamp.
                int iHPBalance = xView.xEntity.xBaseStats.iHP;
                // Current HP is cut down to the new max if it exceeds it. For example, a max that
                // falls to 40 with HP 45 leaves HP at 40 and lowers _ichkHPBalance by 5.
                if (xView.xEntity.xBaseStats.iHP > xView.xEntity.xBaseStats.iMaxHP)
                    xView.xEntity.xBaseStats.iHP = xView.xEntity.xBaseStats.iMaxHP;

                xView.xEntity.xBaseStats._ichkHPBalance += xView.xEntity.xBaseStats.iHP - iHPBalance;
            }
            else if (enType == SpellCodex.SpellTypes._Hidden_MaxHPPenalty10)
            {
                // Same as the single-point penalty, but ten points per application.
                xView.xEntity.xBaseStats.iBaseMaxHP -= 10 * iMultiPlier;
                // HP before clamping is stored so the check balance records only the amount
                // removed by the clamp.
                int iHPBalance = xView.xEntity.xBaseStats.iHP;
                // Clamping to the new max; HP already at or below it is left unchanged.
                if (xView.xEntity.xBaseStats.iHP > xView.xEntity.xBaseStats.iMaxHP)
                    xView.xEntity.xBaseStats.iHP = xView.xEntity.xBaseStats.iMaxHP;

                // The balance moves by the clamp amount, or by 0 when no clamp was needed.
                xView.xEntity.xBaseStats._ichkHPBalance += xView.xEntity.xBaseStats.iHP - iHPBalance;
            }

            // Persistent 
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Check Cost
                SpellDescription xDescription = SpellCodex.GetSpellDescription(enType);
                // Off the client, a persistent spell is cancelled whenever its stored level is a
                // multiple of 5, for example on reaching 5 or 10. A level of 0 also matches, and
                // refunds reach this check too, since they leave the stored level unchanged here.
                if (xDescription.IsPersistent() && xView.xViewStats.GetSkillLevel(enType) % 5 == 0)
                    _Skill_CancelPersistent(xView, enType);

            }



            // Send Message Server
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client && xNetworkInfo.xClientHelper.WorldSynched)
            {
                // Refunds go through here with multiplier -1 and are reported by
                // _Skill_DeLeveled's own message instead, so only real level-ups send this one.
                if (iMultiPlier == 1)
                {
                    // The message is a byte message type followed by the spell type as a UInt16.
                    const byte _flag = NetworkMessage.MessageTypes.PlayerLevelUpSpell;
                    // A message is created for this one report.
                    OutMessage xOutMessage = _Network_CreateMessage();
                    // The type byte comes first, followed by the spell type.
                    xOutMessage.Write(_flag);
                    // The spell type is narrowed to 16 bits for the wire.
                    xOutMessage.Write((UInt16)enType);
                    // ReliableOrdered on the shared Spells_14 channel keeps level-ups and refunds
                    // in the order the client made them.
                    _Network_SendMessage(xOutMessage, _channel: SequenceChannel.Spells_14,
                        _enmethod: NetDeliveryMethod.ReliableOrdered);
                }
            }
        }

        // Can be Server or Client
        // Refunds or removes Skill Based on enum from given player , bReplaySafe means can perform even if a replay is being used
        public void _Skill_DeLeveled(PlayerView xView, SpellCodex.SpellTypes enType, bool bReplaySafe = false)
        {
            // Cancel if running a replay
            if (xInput_Game.xPlayingReplay != null && !bReplaySafe)
                return;

            // Unlike level-ups, refunds are recorded only for calls that are not replay-safe.
            if (xInput_Game.xRecordingReplay != null && !bReplaySafe)
                xInput_Game.xRecordingReplay.RecordSpellRefunded(enType);



            // With no cost and a multiplier of -1, every talent stat change above is reversed; the
            // stored level and the level-up message are skipped.
            _Skill_LevelUp(xView, enType, false, -1);


            // Handle These specific spells
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Off the client, refunding a persistent spell tears down this player's live
                // instance, since the player no longer has the skill that keeps it going.
                if (enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud)
                {
                    // Every cloud this entity owns is killed, and its SP block is removed each
                    // time.
                    foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                        if (xInstance.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud &&
                            ((_Spells_CloudInstance)xInstance).xSpellOwner == xView.xEntity)
                        {
                            ((_Spells_CloudInstance)xInstance).Kill();
                            // Removes the SP block held for the cloud.
                            xView.xEntity.xBaseStats.RemoveSPBlock(SpellCodex.SpellTypes._Magic_Wind_SummonCloud);
                        }
                }
                else if (enType == SpellCodex.SpellTypes._Magic_Ice_FrostyFriend)
                {
                    // Kill Instances
                    foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                        if (xInstance.enType == SpellCodex.SpellTypes._Magic_Ice_FrostyFriend)
                        {
                            // Only a living pet is desummoned. Its health ratio is registered
                            // first, for example 30 of 120 HP gives 0.25.
                            _Spells_FrostyFriendInstance xCurrent = (_Spells_FrostyFriendInstance)xInstance;
                            if (xCurrent.xSpellOwner == xView.xEntity &&
                                xCurrent.xPet != null && xCurrent.xPet.xBaseStats.iHP > 0)
                            {
                                // Desummon
                                float fPercentHealth = (float)xCurrent.xPet.xBaseStats.iHP / xCurrent.xPet.xBaseStats.iMaxHP;

                                // Register for unlearn
                                ISummonInstance.RegisterSummonHP(xView, SpellCodex.SpellTypes._Magic_Ice_FrostyFriend, fPercentHealth);

                                // The SP block is released only when Desummon reports success.
                                if (xCurrent.Desummon())
                                    xView.xEntity.xBaseStats.RemoveSPBlock(SpellCodex.SpellTypes._Magic_Ice_FrostyFriend);
                            }
                        }
                }
                else if (enType == SpellCodex.SpellTypes._Skill_TwoHanded_BerserkMode)
                {
                    // Berserk instances are killed without removing any SP block, unlike the cloud
                    // and clone cases.
                    foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                        if (xInstance.enType == SpellCodex.SpellTypes._Skill_TwoHanded_BerserkMode &&
                            ((_Skills_BerserkInstance)xInstance).xSpellOwner == xView.xEntity)
                        {
                            ((_Skills_BerserkInstance)xInstance).Kill();
                        }
                }
                else if (enType == SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone)
                {
                    // Clone ownership is matched on the player view rather than on the entity.
                    foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                        if (xInstance.enType == SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone &&
                            ((_Skills_ShadowCloneInstance)xInstance).xPlayer == xView)
                        {
                            // This branch only runs off the client, so the clone is killed and its
                            // block released.
                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                                return;
                            else
                            {
                                ((_Skills_ShadowCloneInstance)xInstance).Kill();
                                // Removes the SP block held for the clone.
                                xView.xEntity.xBaseStats.RemoveSPBlock(SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone);
                            }

                            // The method ends after the first matching clone; the refund message
                            // below is client-only and so is not affected.
                            return;
                        }
                }
                else if (enType == SpellCodex.SpellTypes._Talent_ArcaneCollar)
                {
                    // Refunding ArcaneCollar runs the same SP block rebuild as the level-up. It
                    // happens after the talent has been reversed, so the charges reflect the
                    // reduced state.
                    int iMaxEP = xView.xEntity.xBaseStats.iMaxEP;
                    // Find Summon Instance
                    _Spells_CloudInstance xCloud = null;
                    // The scan keeps the last matching cloud owned by this entity.
                    foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                        if (xInstance.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud &&
                            ((_Spells_CloudInstance)xInstance).xSpellOwner == xView.xEntity)
                            xCloud = (_Spells_CloudInstance)xInstance;


                    // Same owner-filtered scan for the frosty friend instance.
                    _Spells_FrostyFriendInstance xIceElemental = null;
                    foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                        if (xInstance.enType == SpellCodex.SpellTypes._Magic_Ice_FrostyFriend &&
                            ((_Spells_FrostyFriendInstance)xInstance).xSpellOwner == xView.xEntity)
                            xIceElemental = (_Spells_FrostyFriendInstance)xInstance;


                    // The block is removed and re-added at the recomputed size.
                    if (xIceElemental != null)
                    {
                        // Get Current SP Block
                        xView.xEntity.xBaseStats.RemoveSPBlock(SpellCodex.SpellTypes._Magic_Ice_FrostyFriend);
                        // FindReq
                        FrostyFriendSpellCharge xCharge = new FrostyFriendSpellCharge(xIceElemental.iPowerLevel);
                        // The owner is set before computing the cost modifier.
                        xCharge.xOwnerView = xView;

                        // Each cost is scaled by the modifier and truncated to int.
                        float fMod = xCharge.GetCostMod(xView);
                        for (int i = 0; i < xCharge.liSPCosts.Count; i++)
                            xCharge.liSPCosts[i] = (int)(xCharge.liSPCosts[i] * fMod);

                        // Maps the power level (from 1) to the list index (from 0).
                        int iReq = xCharge.liSPCosts[xIceElemental.iPowerLevel - 1];
                        xView.xEntity.xBaseStats.AddSPBlock(iReq, SpellCodex.SpellTypes._Magic_Ice_FrostyFriend);
                        // AddEP is called with the same amount that was just blocked.
                        xView.xEntity.xBaseStats.AddEP(iReq);
                    }
                    // The cloud receives the same rebuild, using its own power level.
                    if (xCloud != null)
                    {
                        // Get Current SP Block
                        xView.xEntity.xBaseStats.RemoveSPBlock(SpellCodex.SpellTypes._Magic_Wind_SummonCloud);
                        // FindReq
                        CloudSpellCharge xCharge = new CloudSpellCharge(xCloud.iPowerLevel);
                        // The owner is set before computing the cost modifier.
                        xCharge.xOwnerView = xView;

                        // Each cost is scaled by the modifier and truncated to int.
                        float fMod = xCharge.GetCostMod(xView);
                        for (int i = 0; i < xCharge.liSPCosts.Count; i++)
                            xCharge.liSPCosts[i] = (int)(xCharge.liSPCosts[i] * fMod);

                        // Maps the power level (from 1) to the list index (from 0).
                        int iReq = xCharge.liSPCosts[xCloud.iPowerLevel - 1];
                        xView.xEntity.xBaseStats.AddSPBlock(iReq, SpellCodex.SpellTypes._Magic_Wind_SummonCloud);
                        // AddEP is called with the same amount that was just blocked.
                        xView.xEntity.xBaseStats.AddEP(iReq);


                    }
                }
            }
            // ################################
            // Info that's done after local or Server
            // Send Message Player Refund
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                // Clients report every refund that gets past the replay check, with no world-synch
                // condition, as a byte message type followed by a UInt16 spell type.
                const byte _flag = NetworkMessage.MessageTypes.PlayerDeLevelUpMessage;
                // A message is created for this one report.
                OutMessage xOutMessage = _Network_CreateMessage();
                // The type byte comes first, followed by the spell type.
                xOutMessage.Write(_flag);
                // The spell type is narrowed to 16 bits for the wire.
                xOutMessage.Write((UInt16)enType);
                // Uses the same channel and ordering as level-up messages.
                _Network_SendMessage(xOutMessage, _channel: SequenceChannel.Spells_14,
                    _enmethod: NetDeliveryMethod.ReliableOrdered);
            }

        }

        //Local - Returns true if Spell of enType is active
        public bool _Skill_PersistentIsActive(PlayerView xView, SpellCodex.SpellTypes enType)
        {
            // Only four spell types are checked; any other type falls through and returns false.
            if (enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud)
            {
                // The first cloud owned by this entity ends the search.
                foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                    if (xInstance.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud &&
                        ((_Spells_CloudInstance)xInstance).xSpellOwner == xView.xEntity)
                    {
                        // A cloud owned by this entity is live.
                        return true;
                    }
            }
            else if (enType == SpellCodex.SpellTypes._Magic_Ice_FrostyFriend)
            {
                // Unlike the cancel path, an owned frosty friend counts as active even when its
                // pet is missing or dead.
                foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                    if (xInstance.enType == SpellCodex.SpellTypes._Magic_Ice_FrostyFriend)
                    {
                        // Each frosty friend instance is cast so its owner can be compared.
                        _Spells_FrostyFriendInstance xCurrent = (_Spells_FrostyFriendInstance)xInstance;
                        if (xCurrent.xSpellOwner == xView.xEntity)
                        {
                            // An owned frosty friend instance is live.
                            return true;
                        }
                    }
            }
            else if (enType == SpellCodex.SpellTypes._Skill_TwoHanded_BerserkMode)
            {
                // Berserk counts as active while any instance owned by this entity exists.
                foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                    if (xInstance.enType == SpellCodex.SpellTypes._Skill_TwoHanded_BerserkMode &&
                        ((_Skills_BerserkInstance)xInstance).xSpellOwner == xView.xEntity)
                    {
                        // A berserk instance owned by this entity is live.
                        return true;
                    }
            }
            else if (enType == SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone)
            {
                // Clone ownership is matched on the player view, as in the teardown code.
                foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                    if (xInstance.enType == SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone &&
                        ((_Skills_ShadowCloneInstance)xInstance).xPlayer == xView)
                    {
                        // A clone owned by this view is live.
                        return true;
                    }
            }

            // No live instance of a checked type belongs to this view.
            return false;
        }

        // Can be Server or Client
        // Deactivates relative persistent spell if active, Doesn't remove any Talents that unlock persistant spellmod 
        public void _Skill_CancelPersistent(PlayerView xView, SpellCodex.SpellTypes enType)
        {

            // On a client this method does nothing; teardown happens where the role is not Client.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // The same teardown as in _Skill_DeLeveled, but without any stat reversal or
                // network message.
                if (enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud)
                {
                    // Every cloud this entity owns is killed, and its SP block is removed each
                    // time.
                    foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                        if (xInstance.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud &&
                            ((_Spells_CloudInstance)xInstance).xSpellOwner == xView.xEntity)
                        {
                            ((_Spells_CloudInstance)xInstance).Kill();
                            // Removes the SP block held for the cloud.
                            xView.xEntity.xBaseStats.RemoveSPBlock(SpellCodex.SpellTypes._Magic_Wind_SummonCloud);
                        }
                }
                else if (enType == SpellCodex.SpellTypes._Magic_Ice_FrostyFriend)
                {
                    // Kill Instances
                    foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                        if (xInstance.enType == SpellCodex.SpellTypes._Magic_Ice_FrostyFriend)
                        {
                            // Only a living pet is desummoned, and its health ratio is registered
                            // beforehand.
                            _Spells_FrostyFriendInstance xCurrent = (_Spells_FrostyFriendInstance)xInstance;
                            if (xCurrent.xSpellOwner == xView.xEntity &&
                                xCurrent.xPet != null && xCurrent.xPet.xBaseStats.iHP > 0)
                            {
                                // Desummon
                                float fPercentHealth = (float)xCurrent.xPet.xBaseStats.iHP / xCurrent.xPet.xBaseStats.iMaxHP;
                                // Register for unlearn
                                ISummonInstance.RegisterSummonHP(xView, SpellCodex.SpellTypes._Magic_Ice_FrostyFriend, fPercentHealth);

                                // The SP block is released only when Desummon reports success.
                                if (xCurrent.Desummon())
                                    xView.xEntity.xBaseStats.RemoveSPBlock(SpellCodex.SpellTypes._Magic_Ice_FrostyFriend);
                            }
                        }
                }
                else if (enType == SpellCodex.SpellTypes._Skill_TwoHanded_BerserkMode)
                {
                    // Berserk instances are killed without removing any SP block.
                    foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                        if (xInstance.enType == SpellCodex.SpellTypes._Skill_TwoHanded_BerserkMode &&
                            ((_Skills_BerserkInstance)xInstance).xSpellOwner == xView.xEntity)
                        {
                            ((_Skills_BerserkInstance)xInstance).Kill();
                        }
                }
                else if (enType == SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone)
                {
                    // Clone ownership is matched on the player view.
                    foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                        if (xInstance.enType == SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone &&
                            ((_Skills_ShadowCloneInstance)xInstance).xPlayer == xView)
                        {
                            // This branch only runs off the client, so the clone is killed and its
                            // block released.
                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                                return;
                            else
                            {
                                ((_Skills_ShadowCloneInstance)xInstance).Kill();
                                // Removes the SP block held for the clone.
                                xView.xEntity.xBaseStats.RemoveSPBlock(SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone);
                            }

                            // Stops after the first matching clone.
                            return;
                        }
                }
            }
        }
        #endregion
        // ***************************************************************************************************
        // ***************************************************************************************************


        // ***************************************************************************************************
        // ***************************************************************************************************
        #region Upgrade for Enemies
        public void _Enemy_AdjustForDifficultyForAll()
        {
            // Applies the per-enemy difficulty adjustment to each entry in dixEnemyList; an empty
            // list does nothing.
            foreach (Enemy xEnemy in dixEnemyList.Values)
                _Enemy_AdjustForDifficulty(xEnemy);            
        }
        #endregion
    }
}

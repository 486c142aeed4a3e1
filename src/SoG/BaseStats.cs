/*
 * Holds one entity's combat numbers (HP, EP, shield, barrier, attack, defense, speeds, crit and
 * move speed) and keeps them in step with timed effects, equipment and, when hosting, the other
 * players. Stat buffs enter through AddStatusEffect with an EBuffFloat and are grouped per
 * StatusEffectSource in an ActiveBuff or ActiveDebuff that keeps only the strongest value. Only
 * the change in that strongest value is written into the stats, by CalculateEffectChange. Timed
 * status flags, the three move-speed lists, shield and EP regeneration and spell-cast progress all
 * advance once per call to Update. As server, changes are pushed to each remote player with
 * reliable ordered messages, most of them as changes rather than absolute values, while a set of
 * _ichk counters moves with every change to HP, EP, max EP, ATK, MATK and DEF.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Lidgren.Network;

namespace SoG
{
    public class BaseStats
    {
        public enum BodySize
        {
            Tiny,
            Small,
            Medium,
            Large,
            Huge,
            Titan
        }
        /// <summary>
        /// Values are sent over the network as ushort and compared as numbers.
        /// CheckStatusEffectConflict depends on SlowLv1 to SlowLv5 being the first five members, 0
        /// to 4, in rising strength, so new members must not be inserted ahead of them.
        /// </summary>
        public enum StatusEffectSource : ushort
        {
            //BuffSystem
            SlowLv1, SlowLv2, SlowLv3, SlowLv4, SlowLv5, ProtectLv1, Freeze_PLAYERONLY, Chilled, ChilledCritDebuff, HasteASPD, HasteCSPD, 
            DamagePotionATK, DamagePotionMATK, SpeedPotionASPD, SpeedPotionCSPD, ManaPotionA, ManaPotionB, DefensePotion,
            CritPotion, WealthPotion, LootPotion, ChickenPotion,
            BerserkModeASPD, BerserkModeCRIT, BerserkModeDMG, BerserkModeDEF, 
            Slipping, Turtle,
            Talent_LastStand, Talent_LastBreath, Talent_LastSpark,
            Burning, Talent_Manaburn, Talent_SnapCast, Talent_Brawler, 
            Marked, FrostyFriendProtect, FrostyFriendFrenzy,
            Stunned,
            Poison, WeakPoison, Aciding,
            LarvaCard, LarvaCardCSPD, ShroomieCard,
            BuffATK_ATK, BuffATK_MATK, BuffSPD_ASPD, BuffSPD_CSPD, BuffDEF_DEF, BuffDEF_ShieldReg, BuffDEF_EPReg,
            Talent_BloodThirstASPDIncrease, Talent_BloodThirstMoveSpeedIncrease, Talent_ComboStarter,
            NewPotion_HEALTH, NewPotion_DAMAGE, NewPotion_ARROWS,
            ShrineBuffATK_ATK, ShrineBuffATK_MATK, ShrineBuffASPD_ASPD, ShrineBuffASPD_CSPD, ShrineBuffMSPD, ShrineBuffEPReg,
            ShrineBuffKnockback, ShrineBuffShield, ShrineBuffSRankHeal,
            Equipment_CameraLensCritIncrease, Equipment_MagicBatteryEPRegIncrease,
            Card_OrangeSlimeASPDIncrease,
            //PinCodex
            Badge_SPDWhenCastingSpell_ASPD, Badge_SPDWhenCastingSpell_CSPD, 
            Badge_CritDMGAfterBasicAttack, Badge_ASPDAfterBasicAttack,
            Badge_GoldToDamageATK, Badge_GoldToDamageMATK, Badge_GoldToSpeedASPD, Badge_GoldToSpeedCSPD, 
            Badge_PGIncreasesATKForRestOfRoom, Badge_PGIncreasesMATKForRestOfRoom,
            Badge_StrongerForOneFloorATK, Badge_StrongerForOneFloorMATK, Badge_StrongerForOneFloorDEF,
            Badge_MountingCircleDamage_ATK, Badge_MountingCircleDamage_MATK, 
            Badge_StrongerWhileFocused_ATK, Badge_StrongerWhileFocused_MATK, Badge_FasterWhileFocused_ASPD, Badge_FasterWhileFocused_CSPD,
            //
            Equipment_MushroomSlippersEPRegIncrease,
            PoisonGas, OnFire, _MiscSource_MimicBeam, Quickness, Tied, Entrapped, Petrification, BerserkModeATK, Ichor, IchorCritIncrease, PetManaRegen, PetDefense, PetSpeedAS, PetSpeedCS, PetDamageATK, PetDamageMATK, BuffShrine_ColdAttack, BuffShrine_FireAttack, BuffShrine_ShockAttack, BuffShrine_SpawnMummy, BuffShrine_SpawnSantassassin, BuffShrine_RestartCooldowns, PlaceboChicken, GrindstoneBonusOnMorethanHalf, AssistedBuff_ASPD, AssistedBuff_CSPD, DC57_PG_RaiseATKAndMien, DC58_PG_RaiseATKAndMien, SynchronousChilled, SynchronousUnseen, Equipment, ChillRecolor, DoT, Slow, StatusEffect_Slow, StatusEffect_ControlledByAcid, BerserkMode, NewPotion_DAMAGE_ATTACK, NewPotion_DAMAGE_MAGIC_ATTACK,
        }
        /// <summary>
        /// Progress of a timed cast, advanced by one per Update call; only the finish count is set
        /// on construction and progress starts at 0.
        /// </summary>
        public class SpellCast
        {
            public int iProgress;
            public int iFinish;
            public float fPercentageComplete;
            public bool bDone;
            public SpellCast(int iFinish)
            {
                this.iFinish = iFinish;
            }
        }
        /// <summary>
        /// The network senders read this as a PlayerEntity when its entity type is Player and as an
        /// Enemy otherwise. AddEP, RemoveEP and SendBlockAdjustmentToClient always read it as a
        /// PlayerEntity to get its owner's connection identifier.
        /// </summary>
        public IEntity xOwner;
        public bool bOwnerIsPlayer;

        public BaseStats( IEntity p_xOwner )
        {
            xOwner = p_xOwner;
        }

        public BaseStats xDealDamageToThisInstead;
        public int iHP = 10, iBaseMaxHP = 10;
        /// <summary>
        /// Math.Round rounds halves to even here: base 10 with multiplier 1.25 gives 12.5 and so
        /// 12, while 1.35 gives 13.5 and so 14.
        /// </summary>
        public int iMaxHP { get { return (int)Math.Round(iBaseMaxHP * fMaxHPMultiplier); } }
        public float HPAsPercentage { get { return iHP / (float)iMaxHP; } }
        public float fMaxHPMultiplier = 1;
		public Dictionary<IEntity, float> dxfModifiedResistanceVsTarget = new Dictionary<IEntity, float>();
		/// <summary>
		/// Is -1 by default.
		/// </summary>
		public float fHPCantGoBelow = -1;
		public float fMultiplyDamageOfAttackOnHit = 1;
        
        public BodySize enSize = BodySize.Small;
		
		public int iEP;
        /// <summary>
        /// Holds the fractional EP that RegenerateEP has gathered but not yet turned into whole
        /// points.
        /// </summary>
        public float fSPFraction;
        
		public int iMaxEP;
        /// <summary>
        /// Adds back what spell blocks have taken off iMaxEP. With iMaxEP 80 after a 20-point block
        /// and no client block, this gives 100. With no blocks at all it returns iMaxEP unchanged.
        /// </summary>
        public int iTrueMaxEP {
            get {
                if ( deniSpellBlocks.Count == 0 && iClientSpellBlockEP == 0 )
                    return iMaxEP;
                int iEffectiveMax = iMaxEP;
                foreach ( int iBlocked in deniSpellBlocks.Values )
                    iEffectiveMax += iBlocked;
                iEffectiveMax += iClientSpellBlockEP;
                return iEffectiveMax;
            }
        }
        /// <summary>
        /// Scales every new block in AddSPBlock before it is stored, so the stored amount is the
        /// amount that RemoveSPBlock gives back.
        /// </summary>
        public float fEPBlockMultiplier = 1;
        /// <summary>
        /// One entry per spell type, each holding the already scaled amount currently taken from
        /// iMaxEP.
        /// </summary>
        public Dictionary<SpellCodex.SpellTypes, int> deniSpellBlocks = new Dictionary<SpellCodex.SpellTypes, int>();
        /// <summary>
        /// Counted into iTrueMaxEP alongside the per-spell blocks; no method in this class writes
        /// it.
        /// </summary>
        public int iClientSpellBlockEP;
        /// <summary>
        /// Takes a scaled amount off both max EP and current EP for one spell type and tells remote
        /// players. The same type blocked twice replaces the first block rather than stacking.
        /// </summary>
        public void AddSPBlock( int iAmount, SpellCodex.SpellTypes enSource )
        {
            // Giving back the old block first keeps iMaxEP from losing both amounts when the same
            // source blocks again.
            if ( deniSpellBlocks.ContainsKey( enSource ) )
                RemoveSPBlock( enSource );
            // Truncates toward zero: 30 with a multiplier of 0.5 stores 15, and 5 with 0.3 stores
            // 1.
            iAmount = (int)(iAmount * fEPBlockMultiplier);
            deniSpellBlocks[enSource] = iAmount;
            iMaxEP -= iAmount;
            iEP -= iAmount;
            
            // health balance
            _ichkBaseEP -= iAmount*2;
            _ichkBaseMaxEP -= iAmount * 2;
            // Sent as a negative short when a block is added; RemoveSPBlock sends the positive
            // amount.
            SendBlockAdjustmentToClient( (short)(-iAmount) );
        }
        /// <summary>
        /// Restores max EP only. Current EP is not raised back, so it refills through normal
        /// regeneration. Unknown sources do nothing and send nothing.
        /// </summary>
        public void RemoveSPBlock( SpellCodex.SpellTypes enSource )
        {
            if ( deniSpellBlocks.ContainsKey( enSource ) )
            {
                iMaxEP += deniSpellBlocks[enSource];
                // health balance
                _ichkBaseMaxEP += deniSpellBlocks[enSource]*2;
                // The stored amount is read for the message before the entry is removed, since
                // removal discards it.
                SendBlockAdjustmentToClient( (short)(deniSpellBlocks[enSource]) );
                deniSpellBlocks.Remove( enSource );
            }
        }
        /// <summary>
        /// Only a server sends. Each remote player that has finished initialising gets the owner's
        /// connection identifier and the signed change.
        /// </summary>
        private void SendBlockAdjustmentToClient( short iValue )
        {
            Game1 TheGame = Program.GetTheGame();
            if ( TheGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server )
            {
                //iValue is negative when ADDING and positive when REMOVING
                foreach ( PlayerView xPlayer in TheGame.dixPlayers.Values )
                {
                    // Skips the local player, who already holds the change, and players not yet
                    // initialised to the server.
                    if ( xPlayer != TheGame.xLocalPlayer && xPlayer.bInitializedToServer)
                    {
                        OutMessage xMessage = TheGame._Network_CreateMessage();
                        xMessage.Write( (byte)PacketType.C_SPBLOCKCHANGE );
                        xMessage.Write( ( xOwner as PlayerEntity ).Owner.iConnectionIdentifier );
                        xMessage.Write( iValue );
                        TheGame._Network_SendMessage( xMessage, xPlayer, SequenceChannel.SignificantEvents_5, NetDeliveryMethod.ReliableOrdered );
                    }
                }
            }
        }

		public int iBarrierHP;

		public float fPoisonCounter;
		
		public int iShieldMaxHP;
		public float fShieldHPFraction;
        /// <summary>
        /// Truncates, so a shield at 99.7 reads as 99 and still counts as below a max of 100 for
        /// the regrowth in Update.
        /// </summary>
        public int iShieldHP { get { return (int)fShieldHPFraction; } }
        /// <summary>
        /// Applied per Update call once the cooldown ends: the first is a fraction of max shield,
        /// the second a flat amount, both scaled by fShieldHPRecoveryMultiplier.
        /// </summary>
        public float fShieldHPRecoveryPerTick = 0.003f; // if NONE BROKEN
        public float fShieldHPRecoveryFlatBonusPerTick = 0.02f; // if NONE BROKEN
        public float fShieldHPRecoveryMultiplier = 1;
        public int iShieldRecoveryCooldown;
        /// <summary>
        /// Frames of no regrowth after a hit. TakeShieldDamage divides it by the recovery
        /// multiplier.
        /// </summary>
        public int iShieldHitRecoveryTimeToSet = 120;
        public int iShieldBreakRecoveryTimeToSet;
        public bool CanUseShield { get { return true; } }
        public bool bShieldBreak;

		public int iArbitraryPoise;
        public int iSkillChargeGuardCounter;
        
        public int iBerserkMode;
        public bool bPerfectGuard;
        public int iPerfectGuardBonus;
        /// <summary>
        /// iPerfectGuardBonus counts down by one per Update call. If it is set to 90, stance lasts
        /// 90 calls while deflection (bonus over 60) lasts the first 30, unless the barrier
        /// countdown keeps deflection on.
        /// </summary>
        public bool bPerfectStance { get { return iPerfectGuardBonus > 0; } }
        public bool PerfectGuardDeflectionActive { get { return iPerfectGuardBonus > 60 || iBarrierPerfectGuardCountdown > 0; } }
        public int iSkillChargeGuardMax = 1;
        public int iBarrierPerfectGuardCountdown;
        public bool bPerfectGuardBonusActivated;
        public bool bPerfectGuardedThisFrame;
        public bool bStunImmune;

        public bool bCanBeKnockedUp;
        public bool bAllowKnockback = true;
        public bool bUntargetable;
        public bool bUntargetableForNonTwilight;
        public short iInShield = -1;
        public bool bStasisImmune;
        public bool bCanStasisDespiteUntargetable;
        public float fStasisModifier = 1;

        public bool bSlowImmunity;
        public bool bFreezeImmunity;
        public bool bChillImmunity;
        public _Spells_StaticTouchInstance xStaticTouchInstance;
        public SpellCast xSpellCast;
        
        public int iEPCooldown;
        public int iEPCooldownToSet = 8;
        public float fEPRecoveryRate = 0.1f;
        private int _iDefaultKnockbackResistance;
        private int _iKnockbackResistanceOverride = -1;
        /// <summary>
        /// An override of 0 or more wins over the default. Setting any negative value brings the
        /// default back, which CalculateEffectChange and SetDefaulKnockbackResistance adjust.
        /// </summary>
        public int iKnockbackResistance {
            get {
                if ( _iKnockbackResistanceOverride < 0 )
                    return _iDefaultKnockbackResistance;
                return _iKnockbackResistanceOverride;
            }
            set { _iKnockbackResistanceOverride = value; }
        }
        /// <summary>
        /// Changes only the default, so a set override still hides it.
        /// </summary>
        public void SetDefaulKnockbackResistance( int iResistance )
        {
            _iDefaultKnockbackResistance = iResistance;
        }

        public bool bSurvivedNonFatal;
        public bool bUltimateGuard;

        public int iLevel = 1;
        
		public bool bDamageIneffective;
        public bool bDisplayDamageAsShield;
        public bool bDamageImmune_ForwardOnHit;
        public bool bTauntImmune;
        public bool bAnnoyInsteadOfTaunt;
        public bool bDeathImmune;
        public bool bDisableUltimateGuardOnPerfectGuard;
        public int iEPRegenMultiplierInPCT;

        public int iDamageForReapersBlade;
        public bool bDontExecuteWithReapersBlade;

        public float fDamageResistance = 1;
        public Dictionary<AttackStats.Element, float> denfResistances = new Dictionary<AttackStats.Element, float>();

        // health balance
        public int _ichkBaseATK;
        public int _ichkBaseATKRandomAdd;
        public int _ichkBaseMATK;
        public int _ichkBaseMATKRandomAdd;
        public int _ichkBaseDEF;
        public int _ichkBaseDEFRandomAdd;
        public int _ichkBaseEP;
        public int _ichkBaseEPRandomAdd;
        public int _ichkBaseMaxEP;
        public int _ichkBaseMaxEPRandomAdd;
        public int _ichkArrows;
        public int _ichkArrowsRandomAdd;
        public int _ichkHPBalance;
        public int _ichkHPBalanceRandomAdd;

        public int iSpellTemporaryCritChanceBonus;
        public float fSpellTemporaryCritChanceBonusModifier = 1;
        public int iCritChanceBonus;
        public int iCritDamageModifier = 50;
        public int iBaseDEF;
        public float fBaseDEFMultiplier = 1;
        /// <summary>
        /// Truncates: 45 DEF with a multiplier of 1.1 gives 49.
        /// </summary>
        public int iDefense { get { return (int)(iBaseDEF * fBaseDEFMultiplier); } }
        public int iBaseATK;
        public float fBaseATKMultiplier = 1;
        /// <summary>
        /// Replaces the multiplier outright, so any ATKMultiplier change already added by
        /// CalculateEffectChange is overwritten.
        /// </summary>
        public void SetATKMultiplierByFloat( float fMultiplier )
        {
            fBaseATKMultiplier = fMultiplier;
        }
        public float fMATKToATKConversionInPCT;
        /// <summary>
        /// Adds a percentage of the derived MATK onto ATK before truncating: base 100 at 1.1 plus
        /// MATK 50 at 20 percent conversion gives 110 + 10 = 120.
        /// </summary>
        public int iATK {
            get {
                return (int)(iBaseATK * fBaseATKMultiplier + iMATK * (fMATKToATKConversionInPCT/100f));
            }
        }
        public int iBaseMATK;
        public float fBaseMATKMultiplier = 1;
        public int iMATK { get { return (int)(iBaseMATK * fBaseMATKMultiplier); } }
        /// <summary>
        /// Both use the derived ATK and MATK and truncate: ATK 121 and MATK 50 give 85 for the half
        /// version and 128 for the three-quarter one.
        /// </summary>
        public int iHybridATK50 { get { return (int)((this.iATK + this.iMATK) * 0.5f); } }
        public int iHybridATK75 { get { return (int)((this.iATK + this.iMATK) * 0.75f); } }
        public int iAttackSPD = 100;
        /// <summary>
        /// Speeds are stored as percentages, so 150 gives a factor of 1.5 and 100 the neutral 1.
        /// </summary>
        public float fAttackSPDFactor { get { return this.iAttackSPD / 100f; } }
        public int iCastSPD = 100;
        public float fCastSPDFactor { get { return this.iCastSPD / 100f; } }
        public int iCritVulnerabilityFlat;
        public float fCritVulnerabilityMultiplier = 1;
        /// <summary>
        /// Files one timed stat change under its source, lets that source's ActiveBuff or
        /// ActiveDebuff decide whether the strongest value moved, and applies only that difference
        /// to the stat. For a player owner on a server it then tells the clients the longest
        /// remaining duration for that source.
        /// </summary>
        public void AddStatusEffect( StatusEffectSource enType, EBuffFloat xEbuff, bool bSend = true )
        {
            // The kind of holder is fixed by the first effect to arrive for a source. Later
            // effects for the same source use it whatever their own bDeBuff says.
            if ( !denxActiveEffects.ContainsKey( enType ) )
            {
                if ( xEbuff.bDeBuff )
                    denxActiveEffects.Add( enType, new ActiveDebuff( xEbuff.enAffectedStat ) );
                else
                    denxActiveEffects.Add( enType, new ActiveBuff( xEbuff.enAffectedStat ) );
            }
            // With an ATK buff of 10 already held, adding 15 gives a change of 5 and iBaseATK
            // rises by 5. Adding 8 afterwards gives 0, so the stat stays put while the 8 is still
            // kept for when the 15 runs out.
            float fChange = denxActiveEffects[enType].AddAndCompare( xEbuff );

            if ( fChange != 0 )
                CalculateEffectChange( xEbuff.enAffectedStat, fChange, bSend );

            if ( bSend && xOwner.enEntityType == IEntity.EntityType.Player )
            {
                Game1 TheGame = Program.GetTheGame();

                if ( TheGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server )
                {
                    PlayerView xPlayer = ( xOwner as PlayerEntity ).Owner;
                    // The stat change above has already been applied when this returns; only the
                    // message is skipped for an owner not yet initialised.
                    if ( !xPlayer.bInitializedToServer )
                        return;

                    OutMessage xMessage = TheGame._Network_CreateMessage();
                    xMessage.Write( (byte)PacketType.C_ADDEBUFFCLIENT );
                    xMessage.Write( ( xOwner as PlayerEntity ).byPlayerNumberOnServer );
                    xMessage.Write( (ushort)enType );
                    // The duration is sent as a ushort taken from the longest of all effects held
                    // for this source, not from the one just added.
                    xMessage.Write( (ushort)denxActiveEffects[enType].GetLongestDuration() );
                    TheGame._Network_SendMessage( xMessage, SequenceChannel.SignificantEvents_5, NetDeliveryMethod.ReliableOrdered );
                }
            }
        }
        /// <summary>
        /// Purges every effect under the source, takes their combined value back off the stat,
        /// deletes the entry and sends a status-removed message. Returns false and sends nothing
        /// when the source is not held.
        /// </summary>
        public bool RemoveStatusEffect( StatusEffectSource enType )
        {
            if ( denxActiveEffects.ContainsKey( enType ) )
            {
                ActiveBuff xBuff = denxActiveEffects[enType];
                float fChange = xBuff.ForcePurge();
                if ( fChange != 0 )
                    CalculateEffectChange( xBuff.enAffectedStat, fChange );

                denxActiveEffects.Remove( enType );
                SendStatusChangeToClient( enType, false );
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Lists only tracker entries with a count above 0, in dictionary order and unsorted.
        /// </summary>
        private List<KeyValuePair<StatusEffectSource,int>> GetListOfActiveBuffs_Client()
        {
            // CLIENT version of the function below
            List<KeyValuePair<StatusEffectSource, int>> lxBuffEffects = new List<KeyValuePair<StatusEffectSource,int>>();
            foreach ( KeyValuePair<StatusEffectSource, HudRenderComponent.Cint> xPair in denxClientBuffTracker )
                if ( xPair.Value.i > 0 )
                    lxBuffEffects.Add( new KeyValuePair<StatusEffectSource, int>( xPair.Key, xPair.Value.i ) );
            return lxBuffEffects;
        }
        /// <summary>
        /// Host and single-player check the held effects for any remaining duration. A client only
        /// has the countdown tracker, so it checks that instead.
        /// </summary>
        public bool IsBuffActive( StatusEffectSource enSource ) {

            if ( CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client ) {
                if ( denxActiveEffects.ContainsKey( enSource ) ) {
                    if ( denxActiveEffects[enSource].GetLongestDuration() > 0 )
                        return true;
                }
            } else {
                if ( denxClientBuffTracker.ContainsKey( enSource ) && denxClientBuffTracker[enSource].i > 0 )
                    return true;
            }

            return false;
        }
        /// <summary>
        /// On a host the listing is sorted longest remaining duration first. Sources whose effects
        /// have all run out are left out, while their entries stay in the dictionary.
        /// </summary>
        public List<KeyValuePair<StatusEffectSource, int>> GetListOfActiveBuffs()
        {
            if ( Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client )
                return GetListOfActiveBuffs_Client();

            // Produces a listing of active buff effects, for the HUD
            List<KeyValuePair<StatusEffectSource, int>> lxBuffEffects = new List<KeyValuePair<StatusEffectSource, int>>();
            
            int iHighestDurLeft = 0;
            foreach ( KeyValuePair<StatusEffectSource, ActiveBuff> xPair in denxActiveEffects ) {
                // There's active duration (so the calculation isn't useless)
                if ( ( iHighestDurLeft = xPair.Value.GetLongestDuration() ) > 0 ) {
                    int i = 0;
                    for ( ; i < lxBuffEffects.Count; ++i ) {
                        if ( lxBuffEffects[i].Value < iHighestDurLeft ) {
                            // The first buff of lesser duration denotes the insertion index
                            break;
                        }
                    }
                    lxBuffEffects.Insert( i, new KeyValuePair<StatusEffectSource,int>( xPair.Key, iHighestDurLeft ) );
                }
            }

            return lxBuffEffects;
        }
        /// <summary>
        /// Returns 0 both for a source never added and for one whose effects have all expired.
        /// </summary>
        public int CheckDurationOnStatusEffect( StatusEffectSource enType )
        {
            if ( denxActiveEffects.ContainsKey( enType ) )
                return denxActiveEffects[enType].GetLongestDuration();
            return 0;
        }

        /// <summary>
        /// Entries are only removed by RemoveStatusEffect. Expiry and ClearEffects leave an empty
        /// holder under the key.
        /// </summary>
        public Dictionary<StatusEffectSource, ActiveBuff> denxActiveEffects = new Dictionary<StatusEffectSource, ActiveBuff>();
        /// <summary>
        /// Client-side countdowns, one per source, lowered by one per Update call until 0. This
        /// class only reads and decrements them.
        /// </summary>
        public Dictionary<StatusEffectSource, HudRenderComponent.Cint> denxClientBuffTracker = new Dictionary<StatusEffectSource, HudRenderComponent.Cint>();
        /// <summary>
        /// Adds a change to the stat it names. Integer stats take the change truncated toward zero,
        /// so 2.7 adds 2 and -2.7 takes 2. Stats not listed here are left alone, but when bSend is
        /// true the change is still sent to clients.
        /// </summary>
        public void CalculateEffectChange( EquipmentInfo.StatEnum enAffectedStat, float fChange, bool bSend = true  )
        {
            if ( enAffectedStat == EquipmentInfo.StatEnum.ATK )
            {
                // The cast happens before the doubling, so a change of 2.7 moves the counter by 4,
                // matching the 2 actually added.
                iBaseATK += (int)fChange;
                // health balance
                _ichkBaseATK += (int)fChange * 2;
            }
            else if ( enAffectedStat == EquipmentInfo.StatEnum.MATK  )
            {
                iBaseMATK += (int)fChange;
                // health balance
                _ichkBaseMATK += (int)fChange * 2;
            }
            else if ( enAffectedStat == EquipmentInfo.StatEnum.ASPD )
                iAttackSPD += (int)fChange;
            else if ( enAffectedStat == EquipmentInfo.StatEnum.CSPD  )
                iCastSPD += (int)fChange;
            else if ( enAffectedStat == EquipmentInfo.StatEnum.DEF  )
            {
                iBaseDEF += (int)fChange;
                // health balance
                _ichkBaseDEF += (int)fChange * 2;
            }
            else if ( enAffectedStat == EquipmentInfo.StatEnum.Crit )
                iCritChanceBonus += (int)fChange;
            else if ( enAffectedStat == EquipmentInfo.StatEnum.CritDMG )
                iCritDamageModifier += (int)fChange;
            else if ( enAffectedStat == EquipmentInfo.StatEnum.CritVulnerabilityFlat  )
                iCritVulnerabilityFlat += (int)fChange;
            else if ( enAffectedStat == EquipmentInfo.StatEnum.CritVulnerabilityMultiplier )
            {
                fCritVulnerabilityMultiplier += fChange;
                // Rounding to three decimals after each step keeps repeated add-and-remove cycles
                // from leaving float residue, so a buff added and later taken off returns the
                // multiplier to its exact earlier value.
                fCritVulnerabilityMultiplier = (float)Math.Round( fCritVulnerabilityMultiplier, 3 );
            }
            else if ( enAffectedStat == EquipmentInfo.StatEnum.DamageResistance )
            {
                fDamageResistance += fChange;
                fDamageResistance = (float)Math.Round( fDamageResistance, 3 );
            }
            else if ( enAffectedStat == EquipmentInfo.StatEnum.ATKMultiplier )
            {
                fBaseATKMultiplier += fChange;
                fBaseATKMultiplier = (float)Math.Round( fBaseATKMultiplier, 3 );
            }
            else if ( enAffectedStat == EquipmentInfo.StatEnum.MATKMultiplier )
            {
                fBaseMATKMultiplier += fChange;
                fBaseMATKMultiplier = (float)Math.Round( fBaseMATKMultiplier, 3 );
            }
            else if ( enAffectedStat == EquipmentInfo.StatEnum.DEFMultiplier )
            {
                fBaseDEFMultiplier += fChange;
                fBaseDEFMultiplier = (float)Math.Round( fBaseDEFMultiplier, 3 );
            }
            else if ( enAffectedStat == EquipmentInfo.StatEnum.EPRegen )
                iEPRegenMultiplierInPCT += (int)fChange;
            else if ( enAffectedStat == EquipmentInfo.StatEnum.ShldRegen )
                fShieldHPRecoveryMultiplier += fChange;
            else if ( enAffectedStat == EquipmentInfo.StatEnum.FlatMoveSpeed ) {
                fBaseMoveSpeed += fChange;
                // Move speed is rounded to two decimals instead of three.
                fBaseMoveSpeed = (float)Math.Round( fBaseMoveSpeed, 2 );
            } else if ( enAffectedStat == EquipmentInfo.StatEnum.KnockbackResistance )
                _iDefaultKnockbackResistance += (int)Math.Round( fChange );

            // Callers that are themselves applying a change received from the network pass false
            // so it is not sent back out.
            if ( bSend )
                SendStatChangeToClient( enAffectedStat, fChange );
        }

        /// <summary>
        /// Sets HP to a fraction of max HP, truncating, and never leaves the entity at 0: max 150
        /// at 0.25 gives 37, and 0.001 gives 1.
        /// </summary>
        public void Revive( float fHPPercentage )
        {
            int iOldHP = iHP;
            iHP = (int)(iMaxHP * fHPPercentage);
            if ( iHP <= 0 )
                iHP = 1;
            // health balance
            _ichkHPBalance += iHP - iOldHP;
        }
        /// <summary>
        /// Clears timed effects and resets shield break, perfect guard, the percentage move-speed
        /// modifier and the survived flag. The move-speed buff lists themselves are left as they
        /// are.
        /// </summary>
        public void ResetAll()
        {
            ClearEffects();
            bShieldBreak = false;
            bPerfectGuard = false;
            fCurrentMoveSpeedMod = 1;
            bSurvivedNonFatal = false;
        }
        /// <summary>
        /// Removes every timed effect in two ways. Stat buffs are purged and their value is taken
        /// off the stats. Status flags are unlisted, which also sends a removal for each.
        /// </summary>
        public void ClearEffects()
        {
            // The keys are copied first because UnlistStatusEffect removes from the dictionary,
            // and removing during enumeration of that dictionary would throw.
            List<StatusEffectSource> lenToRemove = new List<StatusEffectSource>();
            foreach ( StatusEffectSource enSource in deniStatusChangeDuration.Keys )
                lenToRemove.Add( enSource );
            // Purging only changes the holder's inner list and values, not the dictionary, so
            // enumerating its keys here is allowed.
            foreach ( StatusEffectSource enSource in denxActiveEffects.Keys )
            {
                float fChange = denxActiveEffects[enSource].ForcePurge();
                if ( fChange != 0 )
                    CalculateEffectChange( denxActiveEffects[enSource].enAffectedStat, fChange );
            }
            // Client countdowns are dropped entirely rather than set to 0.
            denxClientBuffTracker.Clear();
            for ( int i = 0; i < lenToRemove.Count; ++i )
                UnlistStatusEffect( lenToRemove[i] );
        }
        /// <summary>
        /// Returns true if a stronger slow is already active.
        /// </summary>
        private bool CheckStatusEffectConflict( StatusEffectSource enStatusChange )
        {
            // Only SlowLv1 to SlowLv5 take part. Scanning from Lv1 upward, the first held slow
            // decides. A weaker one is unlisted and the new slow goes ahead, while a stronger one
            // rejects the new slow.
            if ( (ushort)enStatusChange <= (ushort)StatusEffectSource.SlowLv5 )
            {
                ushort iNew = (ushort)enStatusChange;
                for ( ushort i = 0; i <= (ushort)StatusEffectSource.SlowLv5; ++i )
                {
                    if ( deniStatusChangeDuration.ContainsKey( (StatusEffectSource)i ) )
                    {
                        // Held Lv2 and new Lv4: index 1 is below 3, so Lv2 is unlisted and false
                        // lets Lv4 in. Held Lv4 and new Lv2: index 3 is above 1, so the check
                        // returns true and Lv2 is dropped.
                        if ( i < iNew )
                        {
                            UnlistStatusEffect( (StatusEffectSource)i );
                            return false;
                        }
                        if ( i > iNew )
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Adds a timed status flag counted in Update calls. A flag already held is only extended:
        /// holding 30 and adding 50 gives 50, adding 10 leaves 30, and neither case sends anything.
        /// </summary>
        public void AddStatusEffect( StatusEffectSource enStatusChange, int iDuration )
        {
            if ( deniStatusChangeDuration.ContainsKey( enStatusChange ) )
            {
                if ( deniStatusChangeDuration[enStatusChange].iDuration < iDuration )
                    deniStatusChangeDuration[enStatusChange].iDuration = iDuration;
                return;
            }
            // A weaker slow is turned away here before anything is listed or sent.
            if ( CheckStatusEffectConflict( enStatusChange ) )
                return;

            bool bNew = !deniStatusChangeDuration.ContainsKey( enStatusChange );
            ApplyStatusEffect( enStatusChange );
            deniStatusChangeDuration.Add( enStatusChange, new StatusEffectInstance( iDuration ) );
            if ( bNew )
                SendStatusChangeToClient( enStatusChange, true );
        }
        private void ApplyStatusEffect( StatusEffectSource enStatusChange )
        {
        }
        /// <summary>
        /// Removes a status flag and tells clients. Chilled on a player also restores the render
        /// overlay to fully transparent and the animation speed to normal. The removal message is
        /// sent even when the flag was not listed.
        /// </summary>
        public void UnlistStatusEffect( StatusEffectSource enStatusChange )
        {
            if ( enStatusChange == StatusEffectSource.Chilled && xOwner is PlayerEntity )
            {
                ( xOwner as PlayerEntity ).xRenderComponent.cOverlayColor = Color.White * 0f;
                ( xOwner as PlayerEntity ).xRenderComponent.fAnimationTimeWarp = 1f;
            }
            deniStatusChangeDuration.Remove( enStatusChange );
            SendStatusChangeToClient( enStatusChange, false );
        }
        
        /// <summary>
        /// Takes damage off HP, stopping at 0. Nothing happens while either damage flag is set.
        /// </summary>
        public void TakeBaseDamage( int iDamage )
        {
			if ( bDamageIneffective || bDamageImmune_ForwardOnHit ) return;
			
			// The counter drops only by the HP actually lost: with 30 HP, a 50 damage hit lowers
			// it by 30 and leaves HP at 0.
			_ichkHPBalance -= Math.Min( iDamage, iHP ); // health balance

            iHP -= iDamage;
            if ( iHP < 0 )
                iHP = 0;
        }
        /// <summary>
        /// Returns true if shield broke.
        /// </summary>
        public bool TakeShieldDamage( int iDamage )
        {
            // Takes damage off the shield and restarts its regrowth cooldown. Returns true only
            // when the damage goes past 0.
            fShieldHPFraction -= iDamage;
            // The hit cooldown shrinks with faster recovery and truncates: 120 frames with a
            // multiplier of 1.5 gives 80.
            iShieldRecoveryCooldown = (int)(iShieldHitRecoveryTimeToSet / fShieldHPRecoveryMultiplier);
            // Dropping to exactly 0 is not a break. Only going below 0 clamps the shield and
            // switches to the break cooldown.
            if ( fShieldHPFraction < 0 )
            {
                fShieldHPFraction = 0;
                iShieldRecoveryCooldown = iShieldBreakRecoveryTimeToSet;
                // While ShrineBuffShield appears in the active listing, the break cooldown is cut
                // to 4 calls. The listing on a client comes from the tracker.
                var lxBuffs = GetListOfActiveBuffs();
                for ( int i = 0; i < lxBuffs.Count; ++i )
                    if ( lxBuffs[i].Key == StatusEffectSource.ShrineBuffShield )
                        iShieldRecoveryCooldown = 4; //Will basically regrow immediately
                return true;
            }
            return false;
        }
        /// <summary>
        /// Barrier HP only falls here and is clamped at 0; nothing in this class refills it.
        /// </summary>
        public void TakeBarrierDamage( int iDamage )
        {
            iBarrierHP -= iDamage;
            if ( iBarrierHP < 0 )
                iBarrierHP = 0;
        }
        /// <summary>
        /// Heals HP up to max HP. The counter only gets the HP that fit: at 90 of 100, healing 25
        /// raises it by 10 and HP ends at 100.
        /// </summary>
        public void HealBaseDamage( int iDamage )
        {
			int iDamageToHeal = Math.Min( iDamage, iMaxHP - iHP ); // Important for health balance
			_ichkHPBalance += iDamageToHeal; // health balance

            iHP += iDamage;
            if ( iHP > iMaxHP )
                iHP = iMaxHP;
        }
        /// <summary>
        /// Adds to the shield's fractional value. Only going over max clamps it and clears
        /// bShieldBreak, so reaching exactly max leaves a break flag set.
        /// </summary>
        public void HealShieldDamage( float iDamage )
        {
            fShieldHPFraction += iDamage;
            if ( fShieldHPFraction > iShieldMaxHP )
            {
                fShieldHPFraction = iShieldMaxHP;
                bShieldBreak = false;
            }
        }
        /// <summary>
        /// Adds EP, clamps to max EP and, as server, sends the requested amount to each initialised
        /// remote player.
        /// </summary>
        public void AddEP( int iManaToAdd )
        {
            iEP += iManaToAdd;

            // health balance
            _ichkBaseEP += iManaToAdd * 2;

            // At 95 of 100, adding 10 first raises the counter by 20. The 5 that does not fit then
            // takes 10 back off, so the net is 10, twice the 5 actually gained.
            if ( iEP > iMaxEP )
            {
                int iDiff = iEP;
                iEP = iMaxEP;
                iDiff -= iEP;
                
                // health balance
                _ichkBaseEP -= iDiff*2; // because the actual formula will remove iManaToAdd*2, but some of the mana simply was overblown!
            }

            // The message carries the requested amount as a short, not the clamped gain.
            Game1 TheGame = Program.GetTheGame();
            if ( TheGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server )
            {
                foreach ( PlayerView xPlayer in TheGame.dixPlayers.Values )
                {
                    if ( xPlayer != TheGame.xLocalPlayer && xPlayer.bInitializedToServer)
                    {
                        OutMessage xMessage = TheGame._Network_CreateMessage();
                        xMessage.Write( (byte)PacketType.C_SYNCPLEASEHELPME );
                        xMessage.Write( ( xOwner as PlayerEntity ).Owner.iConnectionIdentifier );
                        xMessage.Write( (short)iManaToAdd );
                        TheGame._Network_SendMessage( xMessage, xPlayer, SequenceChannel.SignificantEvents_5, NetDeliveryMethod.ReliableOrdered );
                    }
                }
            }
        }

        /// <summary>
        /// Spends EP, clamps at 0, restarts the regeneration cooldown and, as server, sends the
        /// negated amount to each initialised remote player.
        /// </summary>
        public void RemoveEP( int iManaToRemove )
        {
            iEP -= iManaToRemove;

            // health balance
            _ichkBaseEP -= iManaToRemove * 2;

            // At 5 EP, removing 10 first takes 20 off the counter. iDiff is then -5, so 10 is
            // added back and the net is -10, twice the 5 actually spent.
            if ( iEP < 0 )
            {
                int iDiff = iEP;
                iEP = 0;
                iDiff -= iEP;
                
                // health balance
                _ichkBaseEP -= iDiff * 2;
            }
            // The cooldown is at least 1, so any spend pauses regeneration for at least one Update
            // call even if iEPCooldownToSet is 0 or negative.
            int iOldCooldown = iEPCooldownToSet;
            iEPCooldown = iOldCooldown;
            if ( iEPCooldown <= 0 )
                iEPCooldown = 1;
            // A negative removal is a gain, and it clears the cooldown so regeneration is not
            // paused.
            if ( iManaToRemove< 0)
                iEPCooldown = 0;

            Game1 TheGame = Program.GetTheGame();
            if ( TheGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server )
            {
                foreach ( PlayerView xPlayer in TheGame.dixPlayers.Values )
                {
                    if ( xPlayer != TheGame.xLocalPlayer && xPlayer.bInitializedToServer)
                    {
                        OutMessage xMessage = TheGame._Network_CreateMessage();
                        xMessage.Write( (byte)PacketType.C_SYNCPLEASEHELPME );
                        xMessage.Write( ( xOwner as PlayerEntity ).Owner.iConnectionIdentifier );
                        xMessage.Write( (short)(-iManaToRemove) );
                        TheGame._Network_SendMessage( xMessage, xPlayer, SequenceChannel.SignificantEvents_5, NetDeliveryMethod.ReliableOrdered );
                    }
                }
            }
        }
        /// <summary>
        /// Adds fractional regeneration and moves whole points into EP. It does not clamp; Update
        /// clamps right after calling it.
        /// </summary>
        public void RegenerateEP( float fFraction )
        {
            // Records whether EP was below max before this call, so the badge effect below only
            // starts on the call where max is first reached.
            bool bJustReachedMax = iEP < iMaxEP;
            fSPFraction += fFraction;
            // The test is strictly above 1, so a total of exactly 1.0 waits for the next call.
            // From 0.95, adding 0.1 gives 1.05, adds 1 EP and leaves 0.05.
            while ( fSPFraction > 1 )
            {
                iEP += (int)fSPFraction;

                // health balance
                _ichkBaseEP += (int)fSPFraction * 2;

                fSPFraction -= (int)fSPFraction;
            }
            
            // On reaching full EP with the CastingSpellOnFullEPDealExtraDamage badge equipped, one
            // orbit watcher is added for that player and badge, unless one already exists.
            if ( bJustReachedMax && iEP >= iMaxEP )
            {
                PlayerView xPlayer = ( xOwner as PlayerEntity ).Owner;
                if ( xPlayer.xEquipment.HasBadge( PinCodex.PinType.CastingSpellOnFullEPDealExtraDamage ) )
                {
                    Watchers.BadgeOrbitParticleEffectWatcher xExistingBadgeEffect = Watchers.BadgeOrbitParticleEffectWatcher.GetAssociated( xPlayer, PinCodex.PinType.CastingSpellOnFullEPDealExtraDamage );
                    if ( xExistingBadgeEffect == null )
                    {
                        xExistingBadgeEffect = (Watchers.BadgeOrbitParticleEffectWatcher)Program.game._EntityMaster_AddWatcher( new Watchers.BadgeOrbitParticleEffectWatcher( xPlayer, PinCodex.PinType.CastingSpellOnFullEPDealExtraDamage ), true );
                    }
                }
            }
        }

        /// <summary>
        /// Advances everything time-based by one step, in order: guard flags, EP, shield, client
        /// countdowns, stat buffs, move speed, status flags, then spell cast.
        /// </summary>
        public void Update()
        {
            // Both flags describe only the current step and are cleared first, before anything
            // else runs.
            bPerfectGuardedThisFrame = false;
            bPerfectGuardBonusActivated = false;
            if ( iPerfectGuardBonus > 0 )
                --iPerfectGuardBonus;

            float fRate;
            // Regeneration runs only with no cooldown and no berserk mode. A rate of 0.1 with a 50
            // percent bonus gives 0.15 per call, so one EP arrives about every seventh call.
            // Berserk with no cooldown neither regenerates nor counts down.
            if ( iEPCooldown == 0 && iBerserkMode == 0 )
            {
                fRate = fEPRecoveryRate;
                fRate *= ( 100 + iEPRegenMultiplierInPCT ) / 100f;
                RegenerateEP( fRate );
            }
            else if ( iEPCooldown > 0 )
                --iEPCooldown;
            // Catches EP pushed over max, by regeneration or by a lowered max. Twice the excess
            // comes off the counter.
            if ( iEP > iMaxEP )
            {
                int iDiff = iEP;
                iEP = iMaxEP;
                iDiff -= iEP;
                _ichkBaseEP -= iDiff*2;
            }


            // shield
            if ( iShieldHP < iShieldMaxHP )
            {
                // The cooldown counts down only while the shield reads below max.
                --iShieldRecoveryCooldown;
                if ( iShieldRecoveryCooldown <= 0 )
                {
                    if ( !bShieldBreak )
                    {
                        // With max shield 100 and a multiplier of 1, regrowth is 0.3 plus 0.02, so
                        // 0.32 per call. A broken shield instead regrows 0.55 per call, and the
                        // multiplier is not applied.
                        HealShieldDamage( fShieldHPRecoveryPerTick * iShieldMaxHP * fShieldHPRecoveryMultiplier );
                        HealShieldDamage( fShieldHPRecoveryFlatBonusPerTick * fShieldHPRecoveryMultiplier );
                    }
                    else
                        HealShieldDamage( iShieldMaxHP * 0.0055f );
                }
            }
            else if ( iShieldHP > iShieldMaxHP )
            {
                // Passes a negative amount to lower a shield above max: at 120.4 with max 100 it
                // adds -20, leaving 100.4, which the clamp then sets to 100 while clearing the
                // break flag.
                HealShieldDamage( iShieldMaxHP - iShieldHP );
            }

            // Update buff counters for use with denxClientBuffTracker
            foreach ( var xClientCounterPair in denxClientBuffTracker.Values ) {
                // The tracker holds reference objects, so decrementing through the values changes
                // the stored counters without altering the dictionary being enumerated.
                if ( xClientCounterPair.i > 0 )
                    xClientCounterPair.i--;
            }

            // Each holder drops its expired effects, and only a change in its strongest value
            // reaches the stats.
            foreach ( KeyValuePair<StatusEffectSource, ActiveBuff> xPair in denxActiveEffects )
            {
                ActiveBuff xBuff = xPair.Value;
                float fBuffChange = xBuff.Update();
                if ( fBuffChange != 0 ) {
                    CalculateEffectChange( xBuff.enAffectedStat, fBuffChange );

                    // Some effects run out, notify of it if so
                    if ( xBuff.GetLongestDuration() <= 0 ) {

                        // An expiry is reported only when the step that changed the value also
                        // left no time on the source. A recording replay logs it only for the
                        // local player's entity.
                        if ( CAS.RecordingReplay != null && xOwner == CAS.LocalPlayer.xEntity )
                            CAS.RecordingReplay.RecordBuffExpiredEvent( xPair.Key );

                        // Only the listed potion and shrine sources tell the game that a player's
                        // buff ran out; other sources expire silently.
                        if ( xOwner is PlayerEntity ) {
                            switch ( xPair.Key ) {
                                case StatusEffectSource.WealthPotion:
                                case StatusEffectSource.CritPotion:
                                case StatusEffectSource.LootPotion:
                                case StatusEffectSource.SpeedPotionASPD:
                                case StatusEffectSource.DamagePotionATK:
                                case StatusEffectSource.ShrineBuffShield:
                                case StatusEffectSource.ShrineBuffMSPD:
                                case StatusEffectSource.ShrineBuffKnockback:
                                case StatusEffectSource.ShrineBuffEPReg:
                                case StatusEffectSource.ShrineBuffATK_ATK:
                                case StatusEffectSource.ShrineBuffASPD_ASPD:
                                    Program.game._Player_PotionOrShrineBuffRanOut( ( xOwner as PlayerEntity ).Owner, xPair.Key ); break;
                            }
                        }
                    }
                }
            }

            // Each list keeps its strongest entry as the current value. Percentage buffs use the
            // highest factor with 1 as the floor, debuffs the lowest with 1 as the ceiling, and
            // flat buffs the highest with 0 as the floor.
            float fPrevMSPD = this.fCurrentMoveSpeedMod;
            for ( int i = 0; i < lfMoveSpeedModBuffs.Count; ++i )
            {
                lfMoveSpeedModBuffs[ i ].iDurationLeft--;
                if ( lfMoveSpeedModBuffs[ i ].iDurationLeft == 0 )
                {
                    // Only when the expiring entry was at or above the current value is the rest
                    // rescanned. With 1.3 and 1.2 held, 1.3 expiring gives 1.2 and sends -0.1.
                    if ( lfMoveSpeedModBuffs[ i ].fBuffFactor >= fCurrentMoveSpeedMod )
                    {
                        lfMoveSpeedModBuffs.RemoveAt( i-- );
                        fCurrentMoveSpeedMod = 1;
                        for ( int j = 0; j < lfMoveSpeedModBuffs.Count; ++j )
                            if ( lfMoveSpeedModBuffs[ j ].fBuffFactor > this.fCurrentMoveSpeedMod )
                                fCurrentMoveSpeedMod = lfMoveSpeedModBuffs[ j ].fBuffFactor;
                    }
                    else
                        lfMoveSpeedModBuffs.RemoveAt( i-- );
                }
            }
            // Clients receive the change in value tagged with the list type: 0 flat, 1 percentage
            // buff, 2 debuff.
            if ( fPrevMSPD != fCurrentMoveSpeedMod )
                SendNewMovespeedToClient( 1, fCurrentMoveSpeedMod - fPrevMSPD );

            fPrevMSPD = this.fCurrentMoveSpeedDebuff;
            for ( int i = 0; i < lfMoveSpeedModDeBuffs.Count; ++i )
            {
                lfMoveSpeedModDeBuffs[ i ].iDurationLeft--;
                if ( lfMoveSpeedModDeBuffs[ i ].iDurationLeft == 0 )
                {
                    // The debuff mirror: the expiring entry counts as current when it is at or
                    // below the current value, and the lowest of the remaining entries takes over.
                    if ( lfMoveSpeedModDeBuffs[ i ].fBuffFactor <= fCurrentMoveSpeedDebuff )
                    {
                        lfMoveSpeedModDeBuffs.RemoveAt( i-- );
                        fCurrentMoveSpeedDebuff = 1;
                        for ( int j = 0; j < lfMoveSpeedModDeBuffs.Count; ++j )
                            if ( lfMoveSpeedModDeBuffs[ j ].fBuffFactor < this.fCurrentMoveSpeedDebuff )
                                fCurrentMoveSpeedDebuff = lfMoveSpeedModDeBuffs[ j ].fBuffFactor;
                    }
                    else
                        lfMoveSpeedModDeBuffs.RemoveAt( i-- );
                }
            }
            if ( fPrevMSPD != fCurrentMoveSpeedDebuff )
                SendNewMovespeedToClient( 2, fCurrentMoveSpeedDebuff - fPrevMSPD );

            fPrevMSPD = this.fCurrentMoveSpeedFlatAdd;
            for ( int i = 0; i < lfMoveSpeedFlatBuffs.Count; ++i )
            {
                lfMoveSpeedFlatBuffs[ i ].iDurationLeft--;
                if ( lfMoveSpeedFlatBuffs[ i ].iDurationLeft == 0 )
                {
                    if ( lfMoveSpeedFlatBuffs[ i ].fBuffFactor >= fCurrentMoveSpeedFlatAdd )
                    {
                        lfMoveSpeedFlatBuffs.RemoveAt( i-- );
                        fCurrentMoveSpeedFlatAdd = 0;
                        for ( int j = 0; j < lfMoveSpeedFlatBuffs.Count; ++j )
                            if ( lfMoveSpeedFlatBuffs[ j ].fBuffFactor > fCurrentMoveSpeedFlatAdd )
                                fCurrentMoveSpeedFlatAdd = lfMoveSpeedFlatBuffs[ j ].fBuffFactor;
                    }
                    else
                        lfMoveSpeedFlatBuffs.RemoveAt( i-- );
                }
            }
            if ( fPrevMSPD != fCurrentMoveSpeedFlatAdd )
                SendNewMovespeedToClient( 0, fCurrentMoveSpeedFlatAdd - fPrevMSPD );

            // Durations are changed through the shared instance objects, which leaves the
            // dictionary unchanged during enumeration. Expired keys are gathered into a reused
            // list and unlisted after the loop.
            lenStatusEffectsToRemove.Clear();
            foreach ( StatusEffectSource enSource in deniStatusChangeDuration.Keys )
            {
                --deniStatusChangeDuration[enSource].iDuration;
                if ( deniStatusChangeDuration[enSource].iDuration <= 0 )
                    lenStatusEffectsToRemove.Add( enSource );
            }
            for ( int i = 0; i < lenStatusEffectsToRemove.Count; ++i )
                UnlistStatusEffect( lenStatusEffectsToRemove[i] );

            // spellcast check
            if ( xSpellCast != null )
            {
                xSpellCast.iProgress++;
                // With a finish of 30, progress 15 reports 0.5. Once progress reaches the finish,
                // the player's current spell activation, if any, gets its callback with an empty
                // string.
                if ( xSpellCast.iProgress >= xSpellCast.iFinish )
                {
                    xSpellCast.bDone = true;
                    xSpellCast.fPercentageComplete = 1;
                    PlayerEntity xPlayer = xOwner as PlayerEntity;
                    if ( xPlayer.xCurrentSpellActivation != null )
                        xPlayer.xCurrentSpellActivation.AnimationActivationCallback("");
                }
                else
                    xSpellCast.fPercentageComplete = xSpellCast.iProgress / (float)xSpellCast.iFinish;
            }
		}
        #region BuffStuff
        /// <summary>
        /// Buffs re-applied every frame while their source lasts; the value is the duration in
        /// frames, so each lapses one frame after the source stops.
        /// </summary>
        public enum BuffOrDebuffID
        {
            /// <summary>
            /// All three members share the value 2, so they compare equal to each other and each
            /// makes a two-call buff when passed to BuffFloat.
            /// </summary>
            HoneySlow = 2,
            GhostEyeFrozenMS = 2,
            StaffMonoSlowBuff = 2,
        }
        /// <summary>
        /// Damage types of _Enemy_TakeDamage: True (also Piercing) ignores a non-fatal attack and
        /// shows no number; Crit shows a critical number.
        /// </summary>
        public enum DamageType : byte
        {
            Normal = 0,
            True = 4,
            /// <summary>
            /// An alias: Piercing and True are the same value, 4.
            /// </summary>
            Piercing = True,
            Crit = 5,
        }
        /// <summary>
        /// One timed move-speed or stat entry. Its duration is counted in Update calls, and the
        /// entry is removed when a decrement lands exactly on 0.
        /// </summary>
        public class BuffFloat
        {
            public int iDurationLeft;
            public float fBuffFactor;
            public BuffFloat( int iDuration, float fBuffFactor)
            {
                this.iDurationLeft = iDuration;
                this.fBuffFactor = fBuffFactor; 
            }
            /// <summary>
            /// The enum's numeric value is used as the duration.
            /// </summary>
            public BuffFloat( BuffOrDebuffID enID, float fBuffFactor ) : this( (int)enID, fBuffFactor )
            {
            }
            /// <summary>
            /// With 1 left, the next decrement reaches 0 and whichever list holds the entry drops
            /// it on that step.
            /// </summary>
            public void CancelNextFrame()
            {
                iDurationLeft = 1;
            }
        }
        /// <summary>
        /// Adds the stat that the effect changes and whether it is a debuff. The flag matters only
        /// when its source has no holder yet.
        /// </summary>
        public class EBuffFloat : BuffFloat
        { 
            public EquipmentInfo.StatEnum enAffectedStat;
            public bool bDeBuff;
            public EBuffFloat( int iDuration, float fBuffFactor, EquipmentInfo.StatEnum enAffectedStat, bool bDeBuff = false )
                : base( iDuration, fBuffFactor )
            {
                this.enAffectedStat = enAffectedStat;
                this.bDeBuff = bDeBuff;    
            }
        }
        /// <summary>
        /// Keeps every effect for one source and exposes only the largest factor, never below 0, as
        /// fCurrentEffect. Each method that changes the list returns or leaves the difference for
        /// BaseStats to apply.
        /// </summary>
        public class ActiveBuff
        {
            public float fCurrentEffect;
            public EquipmentInfo.StatEnum enAffectedStat;
            protected List<EBuffFloat> lxBuffs = new List<EBuffFloat>();
            public ActiveBuff( EquipmentInfo.StatEnum enAffectedStat )
            {
                this.enAffectedStat = enAffectedStat;
            }
            /// <summary>
            /// Returns how much the strongest value rose: 0 when the new factor does not beat it,
            /// though the effect is still kept for later.
            /// </summary>
            public virtual float AddAndCompare( EBuffFloat xNew )
            {
                float fPrev = fCurrentEffect;
                // lxBuffs is not sorted!
                if ( xNew.fBuffFactor > fCurrentEffect )
                    fCurrentEffect = xNew.fBuffFactor;
                
                lxBuffs.Add( xNew );

                return this.fCurrentEffect - fPrev;
            }
            /// <summary>
            /// Rescans only when the removed factor was the current one; the scan starts from 0
            /// because the list is unsorted.
            /// </summary>
            public virtual void RemoveAndCompare( int iIndex )
            {
                float fBefore = lxBuffs[ iIndex ].fBuffFactor;
                lxBuffs.RemoveAt( iIndex );
                if ( fBefore >= fCurrentEffect )
                {
                    fCurrentEffect = 0;
                    for ( int i = 0; i < lxBuffs.Count; ++i )
                        if ( lxBuffs[ i ].fBuffFactor > this.fCurrentEffect )
                            fCurrentEffect = lxBuffs[ i ].fBuffFactor;
                }
            }
            /// <summary>
            /// Decrements every effect and removes those reaching 0. The index steps back after a
            /// removal so the shifted next entry is not skipped. Returns the overall change in the
            /// strongest value.
            /// </summary>
            public float Update()
            {
                float fPrev = fCurrentEffect;
                for ( int i = 0; i < lxBuffs.Count; ++i )
                {
                    lxBuffs[ i ].iDurationLeft--;
                    if ( lxBuffs[ i ].iDurationLeft == 0 )
                        RemoveAndCompare( i-- );
                }
                return this.fCurrentEffect - fPrev;
            }
            /// <summary>
            /// Returns the value of the buff lost during this process
            /// </summary>
            public float ForcePurge()
            {
                // The index goes to -1 and back to 0 after each removal, so entries are taken from
                // the front until none are left. Holding 10 and 15, the value stays 15 until the
                // 15 goes, and the method returns -15.
                float fPrev = fCurrentEffect;
                for ( int i = 0; i < lxBuffs.Count; ++i )
                    RemoveAndCompare( i-- );
                return fCurrentEffect - fPrev;
            }
            /// <summary>
            /// Returns 0 for an empty list.
            /// </summary>
            public int GetLongestDuration()
            {
                int iLongest = 0;
                for ( int i = 0; i < lxBuffs.Count; ++i )
                    if ( lxBuffs[ i ].iDurationLeft > iLongest )
                        iLongest = lxBuffs[ i ].iDurationLeft;
                return iLongest;
            }
        }
        /// <summary>
        /// The mirror for debuffs: the smallest factor, never above 0, is the current effect, so a
        /// factor of -20 on DEF lowers base DEF by 20.
        /// </summary>
        public class ActiveDebuff : ActiveBuff
        {
            public ActiveDebuff( EquipmentInfo.StatEnum enAffectedStat ) : base( enAffectedStat ) { }
            /// <summary>
            /// Only a factor below the current one moves it, and the returned change is then
            /// negative.
            /// </summary>
            public override float AddAndCompare( EBuffFloat xNew )
            {
                float fPrev = fCurrentEffect;
                
                if ( xNew.fBuffFactor < fCurrentEffect )
                    fCurrentEffect = xNew.fBuffFactor;
                lxBuffs.Add( xNew );

                return this.fCurrentEffect - fPrev;
            }
            /// <summary>
            /// Rescans from 0 for the new smallest factor when the removed one was at or below the
            /// current value.
            /// </summary>
            public override void RemoveAndCompare( int iIndex )
            {
                float fBefore = lxBuffs[ iIndex ].fBuffFactor;
                lxBuffs.RemoveAt( iIndex );
                if ( fBefore <= fCurrentEffect )
                {
                    fCurrentEffect = 0;
                    for ( int i = 0; i < lxBuffs.Count; ++i )
                        if ( lxBuffs[ i ].fBuffFactor < this.fCurrentEffect )
                            fCurrentEffect = lxBuffs[ i ].fBuffFactor;
                }
            }
        }
        #endregion
        /// <summary>
        /// A mutable duration for one status flag. Update and AddStatusEffect change it in place
        /// through the dictionary.
        /// </summary>
        public class StatusEffectInstance
        {
            public int iDuration;
            public StatusEffectInstance( int iDuration )
            {
                this.iDuration = iDuration;
            }
        }
        public Dictionary<StatusEffectSource, StatusEffectInstance> deniStatusChangeDuration = new Dictionary<StatusEffectSource, StatusEffectInstance>();
        /// <summary>
        /// Reused by Update on each call to collect expired flags, so no new list is made per step.
        /// </summary>
        private List<StatusEffectSource> lenStatusEffectsToRemove = new List<StatusEffectSource>();

        /// <summary>
        /// Every move-speed entry is kept, even ones weaker than the current value, so the next
        /// strongest can take over when the strongest expires or is removed.
        /// </summary>
        private List<BuffFloat> lfMoveSpeedFlatBuffs = new List<BuffFloat>();
        private List<BuffFloat> lfMoveSpeedModBuffs = new List<BuffFloat>();
        private List<BuffFloat> lfMoveSpeedModDeBuffs = new List<BuffFloat>();
        /// <summary>
        /// Current strongest value of each list. Update, the Change helpers and ResetAll are the
        /// only writers in this class.
        /// </summary>
        public float fCurrentMoveSpeedFlatAdd;
        public float fCurrentMoveSpeedMod = 1;
        public float fCurrentMoveSpeedDebuff = 1;

        /// <summary>
        /// As server, sends a move-speed change for a player or an enemy to each remote player.
        /// Zero changes and other entity types send nothing. With bIgnoreOwner, the player whose
        /// entity is the owner is skipped.
        /// </summary>
        private void SendNewMovespeedToClient( byte byType, float fChange, bool bIgnoreOwner = false )
        {
            if ( fChange == 0 ) return;

            Game1 TheGame = Program.GetTheGame();
            if ( TheGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Server ) return;
            if ( xOwner.enEntityType != IEntity.EntityType.Player && xOwner.enEntityType != IEntity.EntityType.Enemy ) return;
            foreach ( PlayerView xPlayer in TheGame.dixPlayers.Values )
            {
                if ( xPlayer != TheGame.xLocalPlayer )
                {
                    // Lets a change the owner's own client already made be kept from echoing back
                    // to it.
                    if ( bIgnoreOwner && this.xOwner == xPlayer.xEntity ) continue;

                    OutMessage xMessage = TheGame._Network_CreateMessage();
                    if ( xOwner.enEntityType == IEntity.EntityType.Player )
                    {
                        xMessage.Write( (byte)PacketType.DIR_DIRECTMESSAGE );
                        xMessage.Write( (byte)PacketType.C_DIR_PC_NEWMOVESPEED );
                        xMessage.Write( ( this.xOwner as PlayerEntity ).Owner.iConnectionIdentifier );
                        xMessage.Write( byType );
                        xMessage.Write( fChange );
                    }
                    else
                    {
                        xMessage.Write( (byte)PacketType.DIR_DIRECTMESSAGE );
                        xMessage.Write( (byte)PacketType.C_DIR_EN_NEWMOVESPEED );
                        xMessage.Write( ( this.xOwner as Enemy ).iID );
                        xMessage.Write( byType );
                        xMessage.Write( fChange );
                    }
                    TheGame._Network_SendMessage( xMessage, xPlayer, SequenceChannel.SignificantEvents_5, NetDeliveryMethod.ReliableOrdered );
                }
            }
        }

        /// <summary>
        /// Each helper stores the new value and sends only the difference from the old one, tagged
        /// with its list type.
        /// </summary>
        private void ChangeMoveSpeedFlatAdd( float fNewValue, bool bIgnoreOwner = false )
        {
            float fChange = fNewValue - fCurrentMoveSpeedFlatAdd;
            fCurrentMoveSpeedFlatAdd = fNewValue;
            SendNewMovespeedToClient( 0, fChange, bIgnoreOwner );
        }
        private void ChangeMoveSpeedMod( float fNewValue, bool bIgnoreOwner = false )
        {
            float fChange = fNewValue - fCurrentMoveSpeedMod;
            fCurrentMoveSpeedMod = fNewValue;
            SendNewMovespeedToClient( 1, fChange, bIgnoreOwner );
        }
        private void ChangeMoveSpeedDebuff( float fNewValue, bool bIgnoreOwner = false )
        {
            float fChange = fNewValue - fCurrentMoveSpeedDebuff;
            fCurrentMoveSpeedDebuff = fNewValue;
            SendNewMovespeedToClient( 2, fChange, bIgnoreOwner );
        }

        /// <summary>
        /// The entry is always kept, but the current value rises only when the new factor is
        /// higher.
        /// </summary>
        public void AddFlatMoveSpeedBuff( BuffFloat xBuff, bool bIgnoreOwnerInNetwork = false )
        {
            this.lfMoveSpeedFlatBuffs.Add( xBuff );
            if ( this.fCurrentMoveSpeedFlatAdd < xBuff.fBuffFactor )
                ChangeMoveSpeedFlatAdd( xBuff.fBuffFactor, bIgnoreOwnerInNetwork );
        }
        /// <summary>
        /// As with flat buffs, a lower factor is stored without changing the current modifier.
        /// </summary>
        public void AddPercentageMoveSpeedBuff( BuffFloat xBuff, bool bIgnoreOwnerInNetwork = false )
        {
            this.lfMoveSpeedModBuffs.Add( xBuff );
            if ( this.fCurrentMoveSpeedMod < xBuff.fBuffFactor )
                ChangeMoveSpeedMod( xBuff.fBuffFactor, bIgnoreOwnerInNetwork );
        }
        /// <summary>
        /// Except on a client, a player whose card album holds Desert_Bird has each new slow
        /// weakened first. The factor passed in is itself changed.
        /// </summary>
        public void AddPercentageMoveSpeedDeBuff( BuffFloat xDeBuff, bool bIgnoreOwnerInNetwork = false )
        {
            if ( CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && xOwner is PlayerEntity &&
                ( xOwner as PlayerEntity ).Owner.xJournalInfo.henCardAlbum.Contains( EnemyCodex.EnemyTypes.Desert_Bird ) ) {
                    // The slow's strength is cut by the card percentage: a factor of 0.6 with 25
                    // percent becomes 1 - 0.4 × 0.75 = 0.7.
                    xDeBuff.fBuffFactor = 1 - ( 1 - xDeBuff.fBuffFactor ) * ( 1 - (float)( SpellVariable.Get( SpellVariable.Handle.Card_SandRaven_SlowReductionInPCT ) / 100f ) );
            }
            this.lfMoveSpeedModDeBuffs.Add( xDeBuff );
            // A debuff becomes current only when it is lower, and so stronger, than the current
            // one.
            if ( this.fCurrentMoveSpeedDebuff > xDeBuff.fBuffFactor )
                ChangeMoveSpeedDebuff( xDeBuff.fBuffFactor, bIgnoreOwnerInNetwork );
        }

        /// <summary>
        /// Removes this exact entry from whichever list holds it, then rescans that list and sends
        /// a change only if the strongest value moved.
        /// </summary>
        public void RemoveTrackedMovespeedBuff( BuffFloat xBuff, bool bIgnoreOwnerInNetwork = false )
        {
            // List.Remove compares by reference here because BuffFloat does not override Equals,
            // so a different object with the same values is not removed.
            if ( this.lfMoveSpeedFlatBuffs.Remove( xBuff ) )
            {
                float fFound = 0;
                for ( int i = 0; i < lfMoveSpeedFlatBuffs.Count; ++i )
                    if ( lfMoveSpeedFlatBuffs[ i ].fBuffFactor > fFound )
                        fFound = lfMoveSpeedFlatBuffs[ i ].fBuffFactor;
                if ( fFound != fCurrentMoveSpeedFlatAdd )
                    ChangeMoveSpeedFlatAdd( fFound, bIgnoreOwnerInNetwork );
            }
            if ( this.lfMoveSpeedModBuffs.Remove( xBuff ) )
            {
                float fFound = 1;
                for ( int i = 0; i < lfMoveSpeedModBuffs.Count; ++i )
                    if ( lfMoveSpeedModBuffs[ i ].fBuffFactor > fFound )
                        fFound = lfMoveSpeedModBuffs[ i ].fBuffFactor;
                if ( fFound != fCurrentMoveSpeedMod )
                    ChangeMoveSpeedMod( fFound, bIgnoreOwnerInNetwork );
            }
            // With no debuffs left the scan ends at 1, which takes the modifier back to neutral.
            if ( this.lfMoveSpeedModDeBuffs.Remove( xBuff ) )
            {
                float fFound = 1;
                for ( int i = 0; i < lfMoveSpeedModDeBuffs.Count; ++i )
                {
                    if ( lfMoveSpeedModDeBuffs[ i ].fBuffFactor < fFound )
                        fFound = lfMoveSpeedModDeBuffs[ i ].fBuffFactor;
                }

                if ( fFound != fCurrentMoveSpeedDebuff )
                    ChangeMoveSpeedDebuff( fFound, bIgnoreOwnerInNetwork );
            }
        }
        #region NetworkMethods
        /// <summary>
        /// As server, tells each remote player that a status flag was applied or removed. Players
        /// are identified by connection identifier, any other owner by its Enemy id.
        /// </summary>
        private void SendStatusChangeToClient( StatusEffectSource enStatusEffect, bool bApply )
        {
            Game1 TheGame = Program.GetTheGame();
            if ( TheGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Server ) return;

            foreach ( PlayerView xPlayer in TheGame.dixPlayers.Values )
            {
                if ( xPlayer != TheGame.xLocalPlayer )
                {
                    OutMessage xMessage = TheGame._Network_CreateMessage();
                    if ( xOwner.enEntityType == IEntity.EntityType.Player )
                    {
                        xMessage.Write( (byte)PacketType.C_SENDBACKSTATUSEFFECTS );
                        xMessage.Write( ( xOwner as PlayerEntity ).Owner.iConnectionIdentifier );
                        xMessage.Write( (ushort)enStatusEffect );
                        xMessage.Write( bApply );
                    }
                    else
                    {
                        xMessage.Write( (byte)PacketType.C_SENDEBACKCONTROLLERSTATUSSFFECTS );
                        xMessage.Write( ( xOwner as Enemy ).iID );
                        xMessage.Write( (ushort)enStatusEffect );
                        xMessage.Write( bApply );
                    }
                    TheGame._Network_SendMessage( xMessage, xPlayer, SequenceChannel.SignificantEvents_5, NetDeliveryMethod.ReliableOrdered );
                }
            }
        }
        /// <summary>
        /// Sends a stat change as a stat byte and a float change to each remote player, using the
        /// player or enemy form of the message by the owner's entity type.
        /// </summary>
        private void SendStatChangeToClient( EquipmentInfo.StatEnum enStat, float fChange )
        {
            Game1 TheGame = Program.GetTheGame();
            if ( TheGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Server ) return;

            foreach ( PlayerView xPlayer in TheGame.dixPlayers.Values )
            {
                if ( xPlayer != TheGame.xLocalPlayer )
                {
                    OutMessage xMessage = TheGame._Network_CreateMessage();
                    if ( xOwner.enEntityType == IEntity.EntityType.Player )
                    {
                        xMessage.Write( (byte)PacketType.DIR_STATCHANGEPLAYERPLEASE );
                        xMessage.Write( ( xOwner as PlayerEntity ).Owner.iConnectionIdentifier );
                        xMessage.Write( (byte)enStat );
                        xMessage.Write( fChange );
                    }
                    else
                    {
                        xMessage.Write( (byte)PacketType.DIR_STATCHANGECONTROLLERPLEASE );
                        xMessage.Write( ( xOwner as Enemy ).iID );
                        xMessage.Write( (byte)enStat );
                        xMessage.Write( fChange );
                    }
                    TheGame._Network_SendMessage( xMessage, xPlayer, SequenceChannel.SignificantEvents_5, NetDeliveryMethod.ReliableOrdered );
                }
            }
        }
        #endregion

		/// <summary>
		/// Adds each stat the equipment lists; stat keys not handled here are ignored. Callers need
		/// to pair it with RemoveEquipmentBonus on the same item so the additions cancel.
		/// </summary>
		public void AddEquipmentBonus( EquipmentInfo p_xEquipToAdd )
		{
			foreach ( var xPair in p_xEquipToAdd.deniStatChanges )
			{
				if ( xPair.Key == EquipmentInfo.StatEnum.MaxHP )
				{
					// Compared before max HP changes, so a full-health entity can be kept full
					// after the roundoff below.
					bool bWasFullHealth = this.iMaxHP == this.iHP;

					// Save current % HP (before the boost!)
					float fCurrentHPPercent = iHP / (float)this.iMaxHP;

					// Do the actual adding of Max HP
					this.iBaseMaxHP += xPair.Value;


					// Now actually recalculate the current HP
					var iOldHP = this.iHP;
					// The HP percentage is kept: at 50 of 100, adding 20 max HP gives 0.5 × 120 =
					// 60.
					this.iHP = (int)Math.Round( this.iMaxHP * fCurrentHPPercent );



					// Rounding can leave HP one short of the new max, so full health is set back
					// to max exactly.
					if ( bWasFullHealth ) this.iHP = this.iMaxHP; // Roundoff corrections



					// Record the change
					int iChange = this.iHP - iOldHP;
					_ichkHPBalance += iChange;
				}
				else if ( xPair.Key == EquipmentInfo.StatEnum.EP )
				{
					// Only max EP grows; current EP is left for regeneration to fill.
					this.iMaxEP += xPair.Value;
					
					// Health balance
					_ichkBaseMaxEP += xPair.Value * 2;
				}
				else if ( xPair.Key == EquipmentInfo.StatEnum.ATK )
				{
                    int iAddition = xPair.Value;

                    // Equipment with this effect adds the per-card value for each card in the
                    // local player's album: 12 cards at 2 each add 24 ATK on top of the listed
                    // value.
                    if ( p_xEquipToAdd.lenSpecialEffects.Contains( EquipmentInfo.SpecialEffect.AngelsThirstATKAddition ) )
                    {
                        int iBonus = (int)( CAS.LocalPlayer.xJournalInfo.henCardAlbum.Count * SpellVariable.Get( SpellVariable.Handle.Equipment_AngelsThirst_ATKPerCard ) );
                        iAddition += iBonus;
                    }


					this.iBaseATK += iAddition;

					// Health balance
					_ichkBaseATK += iAddition * 2;
				}
                else if ( xPair.Key == EquipmentInfo.StatEnum.MATK )
                {
                    this.iBaseMATK += xPair.Value;
                    // Health balance
                    _ichkBaseMATK += xPair.Value * 2;
                }
				else if ( xPair.Key == EquipmentInfo.StatEnum.DEF )
				{
					this.iBaseDEF += xPair.Value;

					// Health balance
					_ichkBaseDEF += xPair.Value * 2;
				}
				else if ( xPair.Key == EquipmentInfo.StatEnum.ASPD )
				{
					this.iAttackSPD += xPair.Value;
				}
				else if ( xPair.Key == EquipmentInfo.StatEnum.CSPD )
				{
					this.iCastSPD += xPair.Value;
				}
				else if ( xPair.Key == EquipmentInfo.StatEnum.Crit )
				{
					this.iCritChanceBonus += xPair.Value;
				}
				else if ( xPair.Key == EquipmentInfo.StatEnum.CritDMG )
				{
					this.iCritDamageModifier += xPair.Value;
				}
				else if ( xPair.Key == EquipmentInfo.StatEnum.ShldHP )
				{
					this.iShieldMaxHP += xPair.Value;
				}
				else if ( xPair.Key == EquipmentInfo.StatEnum.EPRegen )
				{
					this.iEPRegenMultiplierInPCT += xPair.Value;
				}
                else if ( xPair.Key == EquipmentInfo.StatEnum.ShldRegen) {
                    // Equipment lists shield regeneration as a percentage, so 25 adds 0.25 to the
                    // multiplier.
                    fShieldHPRecoveryMultiplier += xPair.Value/100f;
                }
			}
		}
		/// <summary>
		/// Reverses AddEquipmentBonus stat by stat, keeping HP at the same percentage of max and EP
		/// within the lowered max.
		/// </summary>
		public void RemoveEquipmentBonus( EquipmentInfo p_xEquipToRemove )
		{
			foreach ( var xPair in p_xEquipToRemove.deniStatChanges )
			{
				if ( xPair.Key == EquipmentInfo.StatEnum.MaxHP )
				{
					// Save current % HP (before the change!)
					float fPercentNow = iHP / (float)this.iMaxHP;

					// Do the actual removing of Max HP
					this.iBaseMaxHP -= xPair.Value;

					// Now actually recalculate the current HP
					var iOldHP = this.iHP;
					// At 60 of 120, taking away 20 max HP gives 0.5 × 100 = 50.
					this.iHP = (int)Math.Round( this.iMaxHP * fPercentNow );


					// HP is kept within the new max and never left at 0 by taking equipment off.
					if ( this.iMaxHP < this.iHP ) this.iHP = this.iMaxHP;
					else if ( this.iHP <= 0 ) this.iHP = 1;

					// Health balance
					int iChange = this.iHP - iOldHP;
                    _ichkHPBalance += iChange;
				}
				else if ( xPair.Key == EquipmentInfo.StatEnum.EP )
				{
					this.iMaxEP -= xPair.Value;
					// Health balance
					_ichkBaseMaxEP -= xPair.Value * 2;


					// Current EP over the lowered max is cut down, and twice the loss comes off
					// the counter.
					if ( this.iMaxEP < this.iEP )
					{
						var iOldEP = this.iEP;
						this.iEP = this.iMaxEP;

						
						int iChange = this.iEP - iOldEP;
						_ichkBaseEP += iChange * 2;
					}
				}
				else if ( xPair.Key == EquipmentInfo.StatEnum.ATK )
				{
                    int iRemoval = xPair.Value;

                    if ( p_xEquipToRemove.lenSpecialEffects.Contains( EquipmentInfo.SpecialEffect.AngelsThirstATKAddition ) )
                    {
                        int iBonus = (int)( CAS.LocalPlayer.xJournalInfo.henCardAlbum.Count * SpellVariable.Get( SpellVariable.Handle.Equipment_AngelsThirst_ATKPerCard) );
                        iRemoval += iBonus;
                    }


					this.iBaseATK -= iRemoval;

					// Health balance
					_ichkBaseATK -= iRemoval * 2;
				}
                else if ( xPair.Key == EquipmentInfo.StatEnum.MATK )
                {
                    this.iBaseMATK -= xPair.Value;

                    // Health balance
                    _ichkBaseMATK -= xPair.Value * 2;
                }
				else if ( xPair.Key == EquipmentInfo.StatEnum.DEF )
				{
					this.iBaseDEF -= xPair.Value;

					// Health balance
					_ichkBaseDEF -= xPair.Value * 2;
				}
				else if ( xPair.Key == EquipmentInfo.StatEnum.ASPD )
				{
					this.iAttackSPD -= xPair.Value;
				}
				else if ( xPair.Key == EquipmentInfo.StatEnum.CSPD )
				{
					this.iCastSPD -= xPair.Value;
				}
				else if ( xPair.Key == EquipmentInfo.StatEnum.Crit )
				{
					this.iCritChanceBonus -= xPair.Value;
				}
				else if ( xPair.Key == EquipmentInfo.StatEnum.CritDMG )
				{
					this.iCritDamageModifier -= xPair.Value;
				}
				else if ( xPair.Key == EquipmentInfo.StatEnum.ShldHP )
				{
					this.iShieldMaxHP -= xPair.Value;
				}
				else if ( xPair.Key == EquipmentInfo.StatEnum.EPRegen )
				{
					this.iEPRegenMultiplierInPCT -= xPair.Value;
				}
                else if ( xPair.Key == EquipmentInfo.StatEnum.ShldRegen) {
                    fShieldHPRecoveryMultiplier -= xPair.Value / 100f;
                }
			}
		}

        /// <summary>
        /// Returns derived values, with multipliers and conversion already applied, for the listed
        /// stats. EP and MaxEP both give max EP, and any stat not listed gives 0.
        /// </summary>
        public int GetStatByEnum( EquipmentInfo.StatEnum enStat )
        {
            #region ATK
            #region ATK/MATK
            if ( enStat == EquipmentInfo.StatEnum.ATK )
                return this.iATK;
            if ( enStat == EquipmentInfo.StatEnum.DEF )
                return this.iDefense;
            if ( enStat == EquipmentInfo.StatEnum.MATK )
                return this.iMATK;
            #endregion
            if ( enStat == EquipmentInfo.StatEnum.Crit )
                return this.iCritChanceBonus;
            if ( enStat == EquipmentInfo.StatEnum.CritDMG )
                return this.iCritDamageModifier;
            if ( enStat == EquipmentInfo.StatEnum.ASPD )
                return this.iAttackSPD;
            if ( enStat == EquipmentInfo.StatEnum.CSPD )
                return this.iCastSPD;
            #region HealthBalance
            if ( enStat == EquipmentInfo.StatEnum.MaxHP )
                return this.iMaxHP;
            if ( enStat == EquipmentInfo.StatEnum.EP )
                return this.iMaxEP;
            if ( enStat == EquipmentInfo.StatEnum.MaxEP )
                return this.iMaxEP;
            #endregion
            if ( enStat == EquipmentInfo.StatEnum.ShldHP )
                return this.iShieldMaxHP;
            if ( enStat == EquipmentInfo.StatEnum.EPRegen )
                return this.iEPRegenMultiplierInPCT;
            #endregion
            return 0;
        }
        public float fBaseMoveSpeed;
        /// <summary>
        /// Flat additions count before the two factors: base 2, flat 0.5, buff 1.2 and slow 0.5
        /// give 2.5 × 1.2 × 0.5 = 1.5. Setting this writes only the base.
        /// </summary>
        public float fMovementSpeed {
            get { return ( this.fBaseMoveSpeed + this.fCurrentMoveSpeedFlatAdd ) * this.fCurrentMoveSpeedMod * this.fCurrentMoveSpeedDebuff; }
            set { fBaseMoveSpeed = value; }
        }
    }
}

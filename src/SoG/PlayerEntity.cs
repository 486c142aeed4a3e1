/*
 * Holds a player actor's combat, movement and phase-shift state and the derived values read from
 * its owning PlayerView. MovementModInCharge, MovementModInShield and the bow properties are
 * recomputed on every read from the owner's equipment effects, skill levels, card album and
 * personal flags. The public constructor sets the owner, catch mode and base stats, then calls
 * SetBaseStats, which writes each base stat beside a paired value offset by a stored random
 * addend. Spawned effects such as the focus ground effect and the book emote reuse this actor's
 * transform so they move with it. PhaseShiftCrash hides the actor, turns off its movement
 * colliders and sends a reassemble effect toward the light plate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Cue = Microsoft.Xna.Framework.Audio.Cue;

namespace SoG {
    public partial class PlayerEntity : WorldActor {
        #region Declarations

        /// <summary>
        /// Returns true once in every seven calls when the counter starts at zero, and resets it at
        /// that point. Example: counter 6 becomes 7, is set back to 0, and the call returns true;
        /// the next six calls return false.
        /// </summary>
        public bool ProgressLuckyNumberSeven() {
            iLuckyNumberSeventhCounter++;
            if (iLuckyNumberSeventhCounter == 7) {
                iLuckyNumberSeventhCounter = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hands out IDs 0 to 199 in rotation: the post-increment returns the current value and
        /// then advances it. Example: pool 199 returns 199 and leaves 200; the next call resets the
        /// pool to 0 and returns 0, so 200 and above never come from here.
        /// </summary>
        public byte GetNextClientSpellID() {
            if (byClientSpellIDPool >= 200) {
                byClientSpellIDPool = 0;
            }
            return byClientSpellIDPool++;
        }

        public ISpellActivation xCurrentSpellActivation;
        private SpellCharge _xCurrentSpellCharge;
        /// <summary>
        /// Replacing one live charge with another aborts the old one first. Assigning null only
        /// drops the reference without calling Abort, so a caller clearing the charge must end it
        /// some other way.
        /// </summary>
        public SpellCharge xCurrentSpellCharge {
            get { return _xCurrentSpellCharge; }
            set {
                if (_xCurrentSpellCharge != null && value != null) {
                    _xCurrentSpellCharge.Abort();
                }
                _xCurrentSpellCharge = value;
            }
        }

        public List<Watchers.BadgeOrbitParticleEffectWatcher> lxBadgeIndicatorsToDestroyOnSpellCast = new List<Watchers.BadgeOrbitParticleEffectWatcher>();
        public List<Watchers.BadgeOrbitParticleEffectWatcher> lxAssociatedBadgeIndicators = new List<Watchers.BadgeOrbitParticleEffectWatcher>();
        /// <summary>
        /// Filled through AddToPinVariable and emptied by SetBaseStats.
        /// </summary>
        public Dictionary<PinCodex.PinType, float> denfPinVariables = new Dictionary<PinCodex.PinType, float>();
        public List<Collider> lcolShieldHitBoxes = new List<Collider>();
        public Dictionary<string, float> dsfArbitraryTemporaryValues = new Dictionary<string, float>();
        public List<SortedAnimated> lxShieldingInAllDirectionsEffects = new List<SortedAnimated>();
        public Dictionary<string, PlayerEntity.MethodCountdown> dsxRunMethodAfterDelay = new Dictionary<string, PlayerEntity.MethodCountdown>();
        public List<SmashBall> lxSpawnedSmashBalls = new List<SmashBall>();
        public Dictionary<SpellCodex.SpellTypes, int> deniSpellsActiveOnDeath = new Dictionary<SpellCodex.SpellTypes, int>();
        public PlayerView Owner;
        /// <summary>
        /// Static, so one counter is shared by every player instance.
        /// </summary>
        public static byte iIDPool;

        public SpellCodex.SpellTypes enLastSpellCast;

        /// <summary>
        /// True while the transform counter is above zero; zero or a negative value both count as
        /// not transformed.
        /// </summary>
        public bool IsChicken {
            get {
                return iChickenTransformCounter > 0;
            }
        }
        public int iArcaneChargeLevelBonus = 0;
        /// <summary>
        /// Starting value of the charge modifier, and the value SetBaseStats restores through the
        /// MovementModInCharge setter.
        /// </summary>
        public const float DefaultChargeMovespeed = 0.4f;
        public const int StartingMaxHP = 100;
        public int iShowHealthCounter = 0;
        public int iShowHealthDisplayTime = 180;
        public int iChickenTransformCounter = 0;
        public int iChickenFleeCounter = 0;
        public Vector2 v2ChickenFleeDirection = Vector2.Zero;
        public byte byShowATKBuffWornOff = 0,
            byShowDEFBuffWornOff = 0,
            byShowSPDBuffWornOff = 0;
        public bool bInTwilightMode = false;
        public float fTwilightModeTransition = 0f;
        private int iTwilightModeTransitionCounter = 0;
        public int iTwilightModeJuice = 300, iTwilightModeJuiceMax = 300;
        public int iBlockTwilightTransitionsFor = 0;
        public int iTakePhotoCooldown = 10000;
        public const float DefaultShieldMovespeed = 0.4f;
        public int iFramesSinceLastBasicAttack = 0;
        public int iUtilityFlowCount = 0;
        public int iTimeInFocus = 0;
        public bool bShieldHitBoxesActive = false;
        public int iCacuteWeaponProjectileCount = 0;
        public int iSolemShieldSurviveCooldown = 0;
        public PlayerEntity.ResurrectAid xResurrectAid = new ResurrectAid();
        public int iOrangeSlimeCardStacks = 0;
        public int iOrangeSlimeCardDuration = 0;
        public int iLuckyNumberSeventhCounter = 0;
        public Behaviours.NPC_GhostShip_CaptainBonesSkull xSummonedBonesSkull = null;
        public int iComboStarterActive = 0;
        private byte byClientSpellIDPool = 0;
        /// <summary>
        /// 210 lies outside the 0 to 199 range that GetNextClientSpellID hands out, so this default
        /// can never equal a pooled ID.
        /// </summary>
        public byte byBufferedClientSpellIDForWand = 210;
        public SortedAnimated xBowChargeBalls = null;
        public int iBowCharge = 0;
        public int iBowCooldown = 0;
        public int iTryWandProjectileSpawnIn = 0;
        public int iCounterAtFullPoison = 0;
        public int iGreatDisparance = 0;
        public int iBuffNoticeMos = 0;
        public bool bCrabbyCardBonusApplied = false;
        public bool bSkeletonWizardCardBonusApplied = false;
        public PlayerRenderComponent xRenderComponent = null;
        public AnimatedAttackPhase xAttackPhase;
        public static bool DontSendPlayerDamage = false;
        public static bool UseForceSynching = false;
        public bool bSynchUp = false;
        public int iCancelPerfectGuardIn = 0;
        public bool bFullyTrustClientLocation = false;
        public byte byCurrentPhaseShiftShape = 0;
        public Inventory.EquippedPotion xPotionToDrink;
        public int iPotionRechargePool = 0;
        public int iClientDrinkCooldown = 0;
        public bool bRecoveredFromAttack;
        public bool bShieldUp;
        public bool bBowReady;
        public bool bIsPushing = false;
        public Vector2 v2ZoningOffset = Vector2.Zero;
        private float fDistanceModifierStart = 16f;
        private float fDistanceModifierHeavy = 24f;
        private float fMaximumAllowedLocalDistance = 70f;
        public PlayerEntity.RunningInShit xRunningInShit = new PlayerEntity.RunningInShit();
        public bool bMoveCancelable = true;
        public bool bAttackCancelable = true;
        public bool bSpellCancelable = true;
        public bool bFlashCancelable = true;
        public int iAttackBufferFrames = 0;
        /// <summary>
        /// A buffered attack is any positive number of remaining buffer frames.
        /// </summary>
        public bool AttackIsBuffered {
            get { return iAttackBufferFrames > 0; }
        }
        public FishingPlate xOnFishplate = null;
        public int iLightShiftPause = 0;
        public SortedAnimated xRestlessSpiritEmote = null;
        public SortedAnimated xInMenuEmote = null;
        private Microsoft.Xna.Framework.Vector2 v2PositionLastFrame = Microsoft.Xna.Framework.Vector2.Zero;
        public SortedAnimated xPosionDebuffEffect = null;
        public NoticeImage xPhaseShiftChangeEffect = null;
        /// <summary>
        /// Public backing field: reading it directly gives the base value without the card, talent
        /// and equipment changes applied by MovementModInCharge.
        /// </summary>
        public float _fMovementModInCharge = DefaultChargeMovespeed;
        /// <summary>
        /// Needs a non-null Owner, which the dummy from CreateDummy does not have. Multiplicative
        /// changes come first and additive ones after, and the result is capped at 1. Example with
        /// a base of 0.4: if the boar card value were 25, it gives 0.4 * 1.25 = 0.5; with
        /// Multitasking level 2 at 10 per level while charging, 0.5 * 1.2 = 0.6; then an additive
        /// bonus of 5 gives 0.65.
        /// </summary>
        public float MovementModInCharge {
            get {
                float fRet = _fMovementModInCharge;
                if (Owner.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.Boar)) {
                    fRet = fRet * (1f + SpellVariable.Get(SpellVariable.Handle.Card_Boar_ChargeMovementIncrease) / 100f);
                }
                // Multitasking applies only while a spell charge exists.
                if (xCurrentSpellCharge != null && Owner.xViewStats.GetSkillLevel( SpellCodex.SpellTypes._Talent_Multitasking ) > 0) {
                    fRet = fRet * (1 + Owner.xViewStats.GetSkillLevel( SpellCodex.SpellTypes._Talent_Multitasking ) * (SpellVariable.Get( SpellVariable.Handle.Talent_Multitasking_SpeedPenaltyReductionPL ) / 100f));
                }
                // While a spell is charging, RangerBoots quarter whatever the speed is at this
                // point.
                if (xCurrentSpellCharge != null && Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.RangerBoots)) {
                    fRet = fRet * 0.25f;
                }
                if (Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.SkaterGloves)) {
                    fRet += (float)(SpellVariable.Get(SpellVariable.Handle.Equipment_RollerBlades_FasterChargeMovementInPCT) / 100f);
                }
                if (Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.SailorHat)) {
                    fRet += (float)(SpellVariable.Get(SpellVariable.Handle.Equipment_SailorHat_FasterChargeMovementInPCT) / 100f);
                }
                if (fRet > 1f) {
                    fRet = 1f;
                }

                return fRet;
            }
            set {
                _fMovementModInCharge = value;
            }
        }
        /// <summary>
        /// Has no backing field and always starts from DefaultShieldMovespeed. ShieldBearer counts
        /// only while bShieldUp is set. SkaterGloves reuse the roller-blade charge handle, and the
        /// total is capped at 1. Example: 0.4 with ShieldBearer level 3 at 10 per level gives 0.4 *
        /// 1.3 = 0.52.
        /// </summary>
        public float MovementModInShield {
            get {
                float fRet = DefaultShieldMovespeed;
                if (bShieldUp && Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_ShieldBearer) > 0) {
                    fRet = fRet * (1 + Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_ShieldBearer) * (SpellVariable.Get(SpellVariable.Handle.Talent_ShieldBearer_SpeedPenaltyReductionPL) / 100f));
                }
                if (Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.SkaterGloves)) {
                    fRet += (float)(SpellVariable.Get(SpellVariable.Handle.Equipment_RollerBlades_FasterChargeMovementInPCT) / 100f);
                }
                if (Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.SailorHat)) {
                    fRet += (float)(SpellVariable.Get(SpellVariable.Handle.Equipment_SailorHat_FasterChargeMovementInPCT) / 100f);
                }
                if (fRet > 1f) {
                    fRet = 1f;
                }
                return fRet;
            }
        }
        /// <summary>
        /// False when the direction is 4 or in the range 10 to 99, true otherwise. Example: the
        /// default 4 gives false, 50 gives false, and 6 (set by PhaseShiftCrash) and 100 both give
        /// true.
        /// </summary>
        public bool bInTeleportMode {
            get {
                return (byLightShiftDir != 4 && (byLightShiftDir < 10 || byLightShiftDir >= 100));
            }
        }

        #endregion

        #region Declarations Part2

        public bool bTwoHandDisabled = false;
        private int iBasicAttacksHit = 0;
        public Enemy.HitEffectType enHitEffectType;
        public Targetable enTargetable;
        public int iFakeHitInvincibility = 0;
        public int iPostHitInvincibility = 0;
        public int iLevelUpEffectLoop = 0;
        public int iDeathLoop = 0;
        public int iFramesWithoutInput = 0;
        public uint iLastLightningGloveProcAt = 0;
        public byte byAnimationDirection = 0, byInputDirection = 0;
        public bool bHasDirection = false;
        public byte byPlayerNumberOnServer;
        public bool bCanPickupArrows = false;
        public int iArrowQueryDelay = 0;
        public int iPhasing = 0;
        public int iFrameUpdates = 0;
        private const float fPhaseShiftSpeed = 5f;
        public Vector2 v2MovingDirectionSpeed = Vector2.Zero;
        public Level.PhasingField xActivePhasingField;
        public PlayerEntity.EnvironmentSurface enCurrentSurface;
        public IEntity xLastMirror;
        #region Jumping and Climbing
        public PhaseShiftPlate xLightPlate;
        public Effect_Reassemble xLightShiftReassembleEffect;
        /// <summary>
        /// The default 4 keeps bInTeleportMode false.
        /// </summary>
        public byte byLightShiftDir = 4;
        public JumpDown xJumpDown;
        public ClimbUp xClimbUp;
        public float fClimbingVirtualHeightDifferencePerTick;
        public int iJumpOrClimbProgress = 0;

        #endregion
        #region Effects

        public SortedAnimated xFullFocusGroundEffect = null;

        #endregion
        #region Tutorial Stuff

        public int iBarrierCastCooldown = 0;
        public bool bBarrierBrokenInArcade = false;

        #endregion


        public Vector2 v2ExtraPhasingMovement = Vector2.Zero;
        public Vector2 v2Slipping = Vector2.Zero;
        public Color cCurrentGlowColor = Color.White;
        public Color cNextGlowColor = Color.White;
        private int iGlowPulseFullCycle = 60;
        public int iGlowPulseCounter = 0;
        public List<GlowPartial> lxSmallGlows = new List<GlowPartial>();

        #region Shield Piercing
        /// <summary>
        /// Maps a direction to the enemies granting shield leniency in that direction. An enemy can
        /// appear under several directions.
        /// </summary>
        private Dictionary<byte, HashSet<Enemy>> dbyxEnemyShieldTurnLeniency = new Dictionary<byte, HashSet<Enemy>>();
        /// <summary>
        /// Creates the set for a direction on first use. Adding the same enemy twice to one
        /// direction has no further effect, because HashSet ignores duplicates.
        /// </summary>
        public void AddShieldLeniency(byte byDirection, Enemy xEnemy) {
            if (!dbyxEnemyShieldTurnLeniency.ContainsKey(byDirection)) {
                dbyxEnemyShieldTurnLeniency.Add(byDirection, new HashSet<Enemy>());
            }
            dbyxEnemyShieldTurnLeniency[byDirection].Add(xEnemy);
        }
        /// <summary>
        /// Removes the enemy from every direction. Emptied sets stay in the dictionary, which is
        /// why DirectionHasShieldLeniency also checks Count.
        /// </summary>
        public void RemoveShieldLeniency(Enemy xEnemy) {
            foreach (HashSet<Enemy> lxHashs in dbyxEnemyShieldTurnLeniency.Values) {
                lxHashs.Remove(xEnemy);
            }
        }
        /// <summary>
        /// True only if the direction has a set holding at least one enemy. Unknown directions and
        /// emptied sets both give false.
        /// </summary>
        public bool DirectionHasShieldLeniency(byte byDir) {
            if (dbyxEnemyShieldTurnLeniency.ContainsKey(byDir) && dbyxEnemyShieldTurnLeniency[byDir].Count > 0) {
                return true;
            }
            return false;
        }
        public void ClearShieldLeniencyList() {
            dbyxEnemyShieldTurnLeniency.Clear();
        }
        #endregion

        public int iSubsequentBlinkCasts = 0;
        public int iSubsequentBlinkCastResetIn = 0;

        //Server information
        public int iServerIgnoreInput = 0;
        public int iTriedToUseShiiduCooldown = 0;
        #endregion

        public event OnAttackHitEvent AttackHit;

        public event GenericPlayerEvent HardRelocateEvent;

        /// <summary>Tells the listeners (pets, followers) that the player was moved at once, so they follow.</summary>
        public void TriggerHardRelocate()
        {
            if (this.HardRelocateEvent != null)
                this.HardRelocateEvent(this, this.e);
        }

        /// <summary>Set while a zone turns off the collision between players.</summary>
        public bool _bArbitraryPlayerOnPlayerCollisionDisable;

        public event OnHitByAttackEvent HitByAttack;
        public EventArgs e;

        /// <summary>
        /// Order matters: Owner must be set before CatchMode is built from it, and xBaseStats must
        /// exist before SetBaseStats writes into it.
        /// </summary>
        public PlayerEntity(PlayerView p_owner) {
            enEntityType = IEntity.EntityType.Player;
            Owner = p_owner;
            xCatchMode = new CatchMode(Owner);
            xBaseStats = new BaseStats(this);
            SetBaseStats();
        }

        /// <summary>
        /// Sets only the entity type; Owner, xBaseStats and xCatchMode stay null. Members that read
        /// Owner, such as the movement modifiers and bow properties, cannot be used on such an
        /// instance.
        /// </summary>
        private PlayerEntity() {
            enEntityType = IEntity.EntityType.Player;
        }

        public static PlayerEntity CreateDummy() {
            return new PlayerEntity();
        }

        /// <summary>
        /// Maps server player numbers 0, 1 and 2 to the first three player types. Every other
        /// number, including 3 and anything higher, gives Player04.
        /// </summary>
        public NPCCodex.NPCTypes GetNPCType() {
            if (byPlayerNumberOnServer == 0) {
                return NPCCodex.NPCTypes.Player01;
            } else if (byPlayerNumberOnServer == 1) {
                return NPCCodex.NPCTypes.Player02;
            } else if (byPlayerNumberOnServer == 2) {
                return NPCCodex.NPCTypes.Player03;
            }
            return NPCCodex.NPCTypes.Player04;
        }

        /// <summary>
        /// Does nothing while a focus ground effect already exists, so repeated calls do not stack
        /// effects. The new effect and its render component share this actor's transform, switch to
        /// animation 3 and get a ghost image spawned at the same position.
        /// </summary>
        public void EnterFullFocus() {
            if(xFullFocusGroundEffect == null) {
                SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_FocusGroundEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xEffect.xTransform = xEffect.xRenderComponent.xTransform = this.xTransform;
                xEffect.xRenderComponent.AsAnimated().SwitchAnimation( 3 );
                Program.game._EffectMaster_AddEffect( new VFX_GenericGhostImage( xEffect.xRenderComponent.xTransform.v2Pos, xEffect.xRenderComponent, 0.03f, 0.7f, 0.05f ) );

                xFullFocusGroundEffect = xEffect;
                Program.game.xSoundSystem.PlayCue( "PlaceEmblems_Single", this.xTransform );
            }
        }

        /// <summary>
        /// Adds flag 11 to the current collider layer through Utility.AddIntFlag; ExitTwilightMode
        /// removes the same flag.
        /// </summary>
        public void EnterTwilightMode() {
            bInTwilightMode = true;
                xCollisionComponent.ChangeColliderLayer( Utility.AddIntFlag(xCollisionComponent.ibitCurrentColliderLayer, 11 ) );
        }
        public void ExitTwilightMode() {
            bInTwilightMode = false;
            xCollisionComponent.ChangeColliderLayer( Utility.RemoveIntFlag( xCollisionComponent.ibitCurrentColliderLayer, 11 ) );
        }

        /// <summary>
        /// A missing key starts at fToAdd, the same as adding to zero. Example: adding 2 and then 3
        /// to a fresh key leaves 5.
        /// </summary>
        public void AddToPinVariable(PinCodex.PinType en, float fToAdd) {
            if (!denfPinVariables.ContainsKey(en)) {
                denfPinVariables[en] = fToAdd;
                return;
            }
            ( denfPinVariables[en] ) = ( denfPinVariables[en] ) + fToAdd;
        }

        public Dictionary<SpellCodex.SpellTypes, Utility.CInt> deniSpellsOnCooldown = new Dictionary<SpellCodex.SpellTypes, Utility.CInt>();
        public Dictionary<string, Utility.CInt> dsiArbitraryCooldowns = new Dictionary<string, Utility.CInt>();

        /// <summary>
        /// Overwrites both values instead of adding to them, so a second call replaces any running
        /// bonus.
        /// </summary>
        public void SetChargeBonus( int iBonus, int iDuration ) {
            iChargeBonus = iBonus;
            iChargeBonusDuration = iDuration;
        }

        /// <summary>
        /// Flags are checked from level 6 downward, so the highest flag held wins. Example: holding
        /// the level 2 and level 4 flags gives 4. With none of the flags from 2 to 6 the result is
        /// 1.
        /// </summary>
        public int BowLevel {
            get {
                int iRank = 1;
                if (Owner.xJournalInfo.henPersonalFlags.Contains(FlagCodex.FlagID.BowMasteryLevel_6)) {
                    iRank = 6;
                }
                else if (Owner.xJournalInfo.henPersonalFlags.Contains(FlagCodex.FlagID.BowMasteryLevel_5)) {
                    iRank = 5;
                }
                else if (Owner.xJournalInfo.henPersonalFlags.Contains(FlagCodex.FlagID.BowMasteryLevel_4)) {
                    iRank = 4;
                }
                else if (Owner.xJournalInfo.henPersonalFlags.Contains(FlagCodex.FlagID.BowMasteryLevel_3)) {
                    iRank = 3;
                }
                else if (Owner.xJournalInfo.henPersonalFlags.Contains(FlagCodex.FlagID.BowMasteryLevel_2)) {
                    iRank = 2;
                }
                return iRank;
            }
        }

        /// <summary>
        /// Level 6 gives 3 charges, levels 3 to 5 give 2, and anything lower gives 1. Example:
        /// holding only the level 4 flag gives 2.
        /// </summary>
        public int BowMaxCharge {
            get {
                int iRet = 1;

                if (Owner.xJournalInfo.henPersonalFlags.Contains(FlagCodex.FlagID.BowMasteryLevel_6)) {
                    iRet = 3;
                }
                else if (Owner.xJournalInfo.henPersonalFlags.Contains(FlagCodex.FlagID.BowMasteryLevel_5) || Owner.xJournalInfo.henPersonalFlags.Contains(FlagCodex.FlagID.BowMasteryLevel_4) || Owner.xJournalInfo.henPersonalFlags.Contains(FlagCodex.FlagID.BowMasteryLevel_3)) {
                    iRet = 2;
                }
                return iRet;
            }
        }

        /// <summary>
        /// Divides the base stretch time by 1 plus the QuickShot percentage times the skill level
        /// over 100, truncates to an int, and never goes below 1. Example: base 60, 10 percent per
        /// level, level 2 gives 60 / 1.2 = 50.
        /// </summary>
        public int BowStretchTime
        {
            get
            {
                return (int)Math.Max(1, SpellVariable.Get(SpellVariable.Handle.Equipment_Bow_StretchTime) / (1f + SpellVariable.Get(SpellVariable.Handle.Talent_QuickShot_FiringSpeedIncreaseInPCT) * Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_QuickShot) / 100f));
            }
        }

        /// <summary>
        /// Clears pin variables and resets HP, EP, MATK and ATK to their starting values. Each
        /// underscored field is paired with a random addend stored beside it, so the addend can be
        /// subtracted again. Example: if the random call returned 1234 for base EP, _ichkBaseEP
        /// becomes 200 + 1234 = 1434 and its addend field holds 1234.
        /// </summary>
        public void SetBaseStats() {
            denfPinVariables.Clear();

            this.xBaseStats.iHP = this.xBaseStats.iBaseMaxHP = StartingMaxHP;
            xBaseStats.iHP = StartingMaxHP;
            xBaseStats._ichkHPBalance = StartingMaxHP;
            xBaseStats._ichkHPBalanceRandomAdd = CAS.RandomInVisual.Next(5000);
            xBaseStats._ichkHPBalance += xBaseStats._ichkHPBalanceRandomAdd;

            xBaseStats.iEP = xBaseStats.iMaxEP = StartingMaxHP;
            // The EP and MATK paired values hold twice the stat, while the HP paired value holds
            // it once.
            xBaseStats._ichkBaseEP = xBaseStats.iEP*2;
            xBaseStats._ichkBaseEPRandomAdd = CAS.RandomInVisual.Next(5000);
            xBaseStats._ichkBaseEP += xBaseStats._ichkBaseEPRandomAdd;
            xBaseStats._ichkBaseMaxEP = xBaseStats.iEP*2;
            xBaseStats._ichkBaseMaxEPRandomAdd = CAS.RandomInVisual.Next(5000);
            xBaseStats._ichkBaseMaxEP += xBaseStats._ichkBaseMaxEPRandomAdd;

            this.xBaseStats.iCritChanceBonus = 1;
            this.xBaseStats.fEPBlockMultiplier = 1f;
            this.xBaseStats.iBaseMATK = 16;
            this.xBaseStats._ichkBaseMATK = 32;
            xBaseStats._ichkBaseMATKRandomAdd = CAS.RandomInVisual.Next(5000);
            xBaseStats._ichkBaseMATK += xBaseStats._ichkBaseMATKRandomAdd;

            this.xBaseStats.iBaseATK = 0;
            this.xBaseStats._ichkBaseATK = 0;
            xBaseStats._ichkBaseATKRandomAdd = CAS.RandomInVisual.Next(5000);
            xBaseStats._ichkBaseATK += xBaseStats._ichkBaseATKRandomAdd;

            xBaseStats._ichkBaseDEFRandomAdd = CAS.RandomInVisual.Next(5000);
            xBaseStats._ichkBaseDEF += xBaseStats._ichkBaseDEFRandomAdd;

            this.xBaseStats.fMovementSpeed = 2f;
            xBaseStats.bOwnerIsPlayer = true;

            // Goes through the setter, so only the base charge value is reset; the card and
            // equipment changes still apply when it is read.
            MovementModInCharge = DefaultChargeMovespeed;

            this.xBaseStats.iShieldBreakRecoveryTimeToSet = 230;
        }

        /// <summary>
        /// Requires xRenderComponent. With no active glow, the new glow's own parameters are used,
        /// or a default white glow if it has none. With a glow already active, it is replaced only
        /// by attached parameters of greater width; narrower or missing parameters leave it as is.
        /// </summary>
        public void AddSmallGlow(GlowPartial xGlow) {
            lxSmallGlows.Add(xGlow);

            if (!xRenderComponent.xGlow.bIsActive) {
                if (xGlow.xAttachedParams != null) {
                    xRenderComponent.xGlow = xGlow.xAttachedParams;
                } else {
                    xRenderComponent.xGlow = new GlowParameters(Color.White, new Vector2(1 / 150f, 1 / 150f), 0, 1, new float[]{
                        1f,
                        0.5f,
                        0.25f
                    });
                }
            } else {
                if (xGlow.xAttachedParams != null && xGlow.xAttachedParams.iWidth > xRenderComponent.xGlow.iWidth) {
                    //Replace
                    xRenderComponent.xGlow = xGlow.xAttachedParams;
                }
            }
        }

        /// <summary>
        /// Closes any open emote first, so at most one book emote is tracked. The emote shares this
        /// actor's transform, is drawn at a virtual height 10 above the player's and is shifted 2
        /// units right.
        /// </summary>
        public void OpenBookEmote()
        {
            CloseBookEmote();
            xInMenuEmote = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Book, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xInMenuEmote.xRenderComponent.xTransform = this.xTransform;
            xInMenuEmote.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight + 10;
            xInMenuEmote.xRenderComponent.v2OffsetRenderPos.X += 2;
        }

        /// <summary>
        /// Switches the emote to animation 2 instead of removing it, then drops the reference.
        /// Calling it with no open emote does nothing.
        /// </summary>
        public void CloseBookEmote()
        {
            if (xInMenuEmote != null)
            {
                xInMenuEmote.xRenderComponent.AsAnimated().SwitchAnimation(2);
                xInMenuEmote = null;
            }
        }

        /// <summary>
        /// Requires xLightPlate. When the vertical gap to the plate exceeds 5000, the TaiMing bag's
        /// return helper is triggered if both exist. Setting byLightShiftDir to 6 makes
        /// bInTeleportMode true. Shatter, fly and reassemble effects are picked by offsetting the
        /// blue enum entry by byCurrentPhaseShiftShape, so each shape value maps to consecutive
        /// entries. The actor is then made fully transparent and its movement colliders are turned
        /// off.
        /// </summary>
        public void PhaseShiftCrash() {
            if (MathHelper.Distance(this.xTransform.v2Pos.Y, xLightPlate.xTransform.v2Pos.Y) > 5000f) {
                Bagmen.TaiMing_TimeChangeBag bagTaiming = Program.game._EntityMaster_GetBagmanOfType<Bagmen.TaiMing_TimeChangeBag>();
                if (bagTaiming != null) {
                    if (bagTaiming.xPhaseShift_ReturnThroughTimeHelper != null) {
                        bagTaiming.xPhaseShift_ReturnThroughTimeHelper.Trigger();
                    }
                }
            }

            Program.game.xSoundSystem.PlayCue("PhaseShift_Break", this.xTransform.v2Pos);
            VFX_PlayerGhostImage xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new VFX_PlayerGhostImage_Grow(Owner, 0.05f));
            byLightShiftDir = 6;
            xEffect.fAlphaChange = 0.07f;

            //Break effect
            SortedAnimated.SortedAnimatedEffects enColor = SortedAnimated.SortedAnimatedEffects._PhaseShiftEffect_Shatter_Blue + byCurrentPhaseShiftShape;
            Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos + new Vector2(0, -4), enColor, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            Random xRandom = Program.GetTheGame().randomInVisual;
            int iParticleCount = 9;
            // Each particle gets its own slice of the circle plus a random offset inside it, which
            // spreads them evenly. Example: with 9 particles each slice is 40 degrees, so particle
            // 3 lands between 120 and 160 degrees.
            float fSlice = MathHelper.TwoPi / iParticleCount;
            for (int i = 0; i < iParticleCount; i++) {
                float fAngle = fSlice * i + (float)xRandom.NextDouble() * fSlice;
                Vector2 vDir = Utility.RadiansToVector2(fAngle);
                float fLifeRoll = (float)xRandom.NextDouble();
                // Speed is 2 to just under 5, and lifetime is 40 plus the truncated 5 * roll,
                // which gives 40 to 44.
                _Effect_MovingAnimated xMovingParticleEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xTransform.v2Pos + new Vector2(0, -4), (SortedAnimated.SortedAnimatedEffects._PhaseShiftEffect_Fly_Blue + byCurrentPhaseShiftShape), vDir * (2 + (float)Program.GetTheGame().randomInVisual.NextDouble() * 3), 40 + (int)(5f * fLifeRoll), 15, 0.97f, RenderMaster.SubRenderLayer.Unregistered));
                xMovingParticleEffect.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
                (xMovingParticleEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f;
            }

            List<SortedAnimated.SortedAnimatedEffects> lenListReassembly = new List<SortedAnimated.SortedAnimatedEffects>() { SortedAnimated.SortedAnimatedEffects._PhaseShiftEffect_Reassemble_Top_Blue + byCurrentPhaseShiftShape, SortedAnimated.SortedAnimatedEffects._PhaseShiftEffect_Reassemble_Left_Blue + byCurrentPhaseShiftShape };
            // The reassemble effect starts at a fresh transform holding the current position and
            // targets the light plate's transform.
            xLightShiftReassembleEffect = Program.GetTheGame()._EffectMaster_AddEffect(new Effect_Reassemble(new TransformComponent(this.xTransform.v2Pos), xLightPlate.xTransform, this.xRenderComponent.fVirtualHeight, lenListReassembly));

            this.xRenderComponent.fAlpha = 0f;
            xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
        }

        #region Client
        public InputComponent xInput = new InputComponent();
        public bool bLockedDueToDialogue = false;
        public int iLockedWithoutDialogue = 0;
        public bool bInLockedState = false;
        public bool bWhateverFlashFade = false;
        public int iWhateverFlash = 0;
        /// <summary>
        /// iChargeBonus and iChargeBonusDuration are written together by SetChargeBonus.
        /// </summary>
        public int iChargeBonus = 0,
            iChargeBonusDuration = 0,
            iAttackCooldown = 0;
        public CatchMode xCatchMode;


        # endregion
    }
}

/*
 * Defines the enemy world actor that the game ticks every frame. Update counts down per-frame
 * timers, animates the combo damage number, draws the chill tint or hit flash, advances the render
 * component unless frozen, and adds or fades the stun-stars watcher. OnHitByAttack applies the
 * attacker's equipment and badge procs and the freeze, chill and burn effects, but not on a
 * network client; on every role it then passes the hit to xBehaviour and the registered delegates.
 * AddHitToCombo, the damage-number size choice, Update's loops and ComboEnd share the combo
 * fields, and ComboEnd resets them. Most other callbacks forward to xBehaviour, which must be set
 * before any of them runs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Watchers;
using Microsoft.Xna.Framework.Content;
using Behaviours;


using static SoG.SpellVariable;

namespace SoG
{
    /// <summary>
    /// The constructor builds the render, transform and stats components. Enemy-specific logic is
    /// reached through xBehaviour, which this class reads but never assigns.
    /// </summary>
    public class Enemy : WorldActor
    {
        public static ushort iIDPool;
        public static int GlobalCritStarCooldown = 0;

        public bool bSuppressEliteDropBonus = false;
        public bool bHyperElite = false;

        /// <summary>
        /// Used for e.g. Drake Warrior
        /// </summary>
        public SortedAnimated xEliteEffect = null;

        /// <summary>
        /// See EnemyHPRenderComponent for purpose
        /// </summary>
        public RegularEnemyHPRenderComponent rcRegularHPRenderComponent = null;

        public string sOverrideName = "";
        public Vector2 v2DamageNumberPosOffset = Vector2.Zero;
        public Vector2 v2AnimationSpecificDamageNumberPosOffset = Vector2.Zero;
        /// <summary>
        /// Sits above the sprite's middle. With v2ApproximateSize.Y 20 and
        /// v2ApproximateOffsetToMid.Y -8, the last term is (0, -10 - 10 - 8) = (0, -28), added to
        /// the position, the render offset and both extra offsets.
        /// </summary>
        public Vector2 v2DamageNumberPos
        {
            get
            {
                return xTransform.v2Pos + xRenderComponent.v2OffsetRenderPos + v2AnimationSpecificDamageNumberPosOffset + v2DamageNumberPosOffset + new Vector2(0, -10 - xEnemyDescription.v2ApproximateSize.Y / 2 + xEnemyDescription.v2ApproximateOffsetToMid.Y);
            }
        }

        /// <summary>
        /// (for combat numbers)
        /// </summary>
        public NoticeNumbers xCurrentDamageNumber = null;
        /// <summary>
        /// Frame counter of the damage number's scale bump. Update advances it while it is above 0
        /// and clears it at 6, so 0 means no bump is running.
        /// </summary>
        public int iDamageNumberBumpLoop = 0;
        /// <summary>
        /// Frame counter of the damage number's slide and lifetime. Update advances it while it is
        /// above 0 and ends the combo once it reaches 60 and iExtraComboDuration is used up.
        /// </summary>
        public int iDamageNumberMainLoop = 0;
        public int iCurrentComboNumber = 0;
        public int iCurrentComboAccumulatedBreakingPower = 0;
        public int iDamageNumberFourStarCooldown = 0;
        /// <summary>
        /// Update lowers this by one each frame until it reaches 0, and ComboEnd zeroes it.
        /// </summary>
        public int iSpamAccumulation = 0;
        /// <summary>
        /// Frames that the combo's end is held past the main loop's 60. AddHitToCombo sets it, and
        /// Update spends one per frame after that point.
        /// </summary>
        public int iExtraComboDuration = 0;

        public int iAverageDamageInCombo = 0;
        public int iOverrideDamageNumberWidth = 0;

        /// <summary>
        /// Set on every frame the chill tint is drawn, so that Update can clear the tint exactly
        /// once when the Chilled status goes away.
        /// </summary>
        public bool bChillRecolorActive = false;
        /// <summary>
        /// Counts down one per frame. While it is above 0, OnHitByAttack scales down the chance to
        /// freeze.
        /// </summary>
        public int iFreezeReleaseCooldown = 0;
        public int iStunReleaseCooldown = 0;

        /// <summary>
        /// Weakens the visual feedback of hits: flash grades are multiplied by 0.4 and the electro
        /// flicker uses gray in place of black.
        /// </summary>
        public bool bSubtleHitEffects = false;
        public PlayerEntity xKilledByPlayer = null;

        public Dictionary<string, float> dsfArbitraryValues = new Dictionary<string, float>();
        /// <summary>
        /// True owners of the attacks that hit this enemy, recorded only off-client. Being a set,
        /// repeated hits by the same owner are stored once.
        /// </summary>
        public HashSet<IEntity> lxDamagedBy = new HashSet<IEntity>();

        public List<SortedAnimated.SortedAnimatedEffects> lenAssociatedEffects = new List<SortedAnimated.SortedAnimatedEffects>();
        public List<SpellCodex.SpellTypes> lenAssociatedSpells = new List<SpellCodex.SpellTypes>();

        public bool bDisplayDamageNumbers = true;
        public bool bDisplayNameOnHit = true;

        /// <summary>
        /// Central to this is that the following options are disabled as a goup by toggling bEnableNetworkSynch_Server
        /// </summary>
        public bool bEnableNetworkSynch_Server = true;
        /// <summary>
        /// Overridden by bEnableNetworkSynch_Server, requires the above
        /// </summary>
        public bool bInstantiateInNetwork = true;
        /// <summary>
        /// Overridden by bEnableNetworkSynch_Server, requires the above
        /// </summary>
        public bool bSyncNetworkPosition = true;
        /// <summary>
        /// Overridden by bEnableNetworkSynch_Server, requires the above
        /// </summary>
        public bool bSyncAnimationWithServer = true;
        /// <summary>
        /// Overridden by bEnableNetworkSynch_Server, requires the above
        /// </summary>
        public bool bSyncTicksWithServerAnimation = true;
        /// <summary>
        /// requires the above
        /// </summary>
        public HashSet<long> liNetwork_AnimationRestartSignals = new HashSet<long>();

        public bool bAutoSwitchToHitAnimation = true;
        public bool bDropsAnyLoot = true;
        public bool bDropsHealthOrbs = true;
        public float fMoneyMultiplier = 1f;
        public List<DropChance> lxLootTable = new List<DropChance>();

        /// <summary>
        /// While the active animation is in this list, UpdatePosition does not ease toward the
        /// server position.
        /// </summary>
        public List<ushort> liAnimationsWithAttackphase = new List<ushort>();

        /// <summary>
        /// Each delegate is invoked, in list order, at the very end of OnHitByAttack on every
        /// network role, after the behaviour has handled the hit.
        /// </summary>
        public List<DeligateEntity.OnHitByAttackDelegate> lxOnHitByAttackDelegates = new List<DeligateEntity.OnHitByAttackDelegate>();


        /// <summary>
        /// Queues a restart signal for every connected player by connection id. The set keeps one
        /// entry per player, however often this runs before the signals are consumed.
        /// </summary>
        public void SignalAnimationRestart()
        {
            foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
            {
                liNetwork_AnimationRestartSignals.Add(xPlayer.iConnectionIdentifier);
            }
        }

        /// <summary>
        /// Written into locked-state network messages and passed when the burn control spell is
        /// spawned on a hit.
        /// </summary>
        public ushort iID;
        public EnemyCodex.EnemyTypes enType;
        public Behaviours.EnemyBehaviour xBehaviour;

        public bool bCompleteDisable = false;
        public bool bInStasis = false;
        /// <summary>
        /// Stops the render component from updating in Update, and blocks new freezes and chills in
        /// OnHitByAttack.
        /// </summary>
        public bool bFrozen = false;
        /// <summary>
        /// True when the enemy is disabled, in stasis, or has begun being destroyed
        /// (iDestroyedSince above 0). Being frozen does not count.
        /// </summary>
        public bool DoNotUpdate
        {
            get
            {
                return bCompleteDisable || iDestroyedSince > 0 || bInStasis;
            }
        }

        public bool bDoNotOverwriteInNetwork = false;
        public bool bRunNetworkUpdatesInCutscenes = false;
        public bool bUpdateInCutscene = false;

        public ushort iLatestReceivedAnimation = 0;

        /// <summary>
        /// Distance between the local and server positions above which UpdatePosition moves at 1.5
        /// times the movement speed.
        /// </summary>
        protected float fMaximumAllowedLocalDistance = 16f;

        /// <summary>
        /// 1=Down
        /// 2=Left
        /// 3=Right    (according to angle systems)
        /// 0=Up
        /// (from EnemyBehaviour.byLastAttackUsedAnimationDirection
        /// </summary>
        public byte byAnimationDirection
        {
            // Read from the current animation, so the value changes whenever the animation
            // switches.
            get
            {
                return xRenderComponent.GetCurrentAnimation().byAnimationDirection;
            }

        }

        public ushort[] aiHitAnimation = new ushort[4];

        public SpawnEffectType enSpawnEffect = SpawnEffectType.Normal;
        public EnemyDescription xEnemyDescription;
        public bool bDontAutoKillAt0HP = false;

        /// <summary>
        /// While true, this enemy will not be able to hurt the player
        /// </summary>
        public bool bNonDamaging = false;
        public bool bDropsNoRegularLoot = false;
        public int iBonusMoney = 0;
        public bool bAllowSkipInRoguelike;

        public AnimatedRenderComponent xRenderComponent;
        public bool bDefeated = false;
        public bool bExpAwarded = false;
        public int iStunTimer = 0;
        public Watchers.StunStarsWatcher xStunStarsWatcher = null;
        public AnimatedAttackPhase xAttackPhase;
        public string sAttackPhaseCategory; // for automatic deactivation
        /// <summary>
        /// Any value above 0 makes DoNotUpdate true.
        /// </summary>
        public int iDestroyedSince = 0;
        public int iDeathCountdown = -1;
        public HitEffectType enHitEffectType = HitEffectType.Normal;
        /// <summary>
        /// Frames left of the hit visual. Update lowers it by one each frame, and a successful
        /// freeze sets it to 0.
        /// </summary>
        public int iHitEffect = 0;
        /// <summary>
        /// Frames of the normal hit flash (its strength is iHitEffect / kfHitEffectTimer).
        /// </summary>
        public const float kfHitEffectTimer = 12f;
        /// <summary>
        /// Applied when a Normal flash starts, unless the enemy has ultimate guard, which gets
        /// white instead.
        /// </summary>
        public Color cColOnHit = Color.Red;
        public int iFrameUpdates = 0;
        /// <summary>
        /// Read and then cleared by every OnHitByAttack. When it is set, that hit keeps the current
        /// enHitEffectType; otherwise the type goes back to Normal.
        /// </summary>
        public bool bOverrideHitEffect = false; // used for arrow hits
        public bool bHitSoundRestartOnHit = false;
        public bool bHitSoundIsNotVoice = false;
        public bool bInLockedState = false;
        public SortedAnimated.SortedAnimatedEffects enDeathEffect = SortedAnimated.SortedAnimatedEffects.NOTHING;
        public CatchMode xCatchMode = null;
        /// <summary>
        /// When neither a chill nor a hit visual is showing, Update forces the color to white every
        /// frame unless this is true.
        /// </summary>
        public bool bAllowColorChange;
        /// <summary>
        /// The transform is made after the render component and then handed to it, so both use the
        /// same TransformComponent.
        /// </summary>
        public Enemy()
        {
            xRenderComponent = new AnimatedRenderComponent(this);
            xTransform = new TransformComponent(Vector2.Zero);
            xRenderComponent.xTransform = xTransform;
            enEntityType = EntityType.Enemy;
            xBaseStats = new BaseStats(this);
        }
        /// <summary>
        /// The order of steps is timers first, then the combo damage number, then the chill or hit
        /// visuals, then the render update, then the stun stars.
        /// </summary>
        public override void Update()
        {

            // Drives the snowflake, which spawns on every 20th update while the enemy is chilled.
            iFrameUpdates++;

            iTimeSinceLatestNetworkUpdate++;
            if (iSpamAccumulation > 0)
            {
                iSpamAccumulation--;
            }

            if (iDamageNumberFourStarCooldown > 0)
            {
                iDamageNumberFourStarCooldown--;
            }
            if (iFreezeReleaseCooldown > 0)
            {
                iFreezeReleaseCooldown--;
            }
            if (iStunReleaseCooldown > 0)
            {
                iStunReleaseCooldown--;
            }

            // Bump example: a caller starts the loop at 1. The next frame makes it 2, giving a
            // scale of 1 + 0.15 × (1 − 2/6) = 1.1. At 6 the scale reaches 1, and the loop resets.
            if (iDamageNumberBumpLoop > 0)
            {
                iDamageNumberBumpLoop++;
                if (xCurrentDamageNumber != null)
                {
                    xCurrentDamageNumber.xRenderComponent.fScale = 1f + 0.15f * (1 - iDamageNumberBumpLoop / 6f);
                }
                if (iDamageNumberBumpLoop >= 6)
                {
                    iDamageNumberBumpLoop = 0;
                    if (xCurrentDamageNumber != null)
                    {
                        xCurrentDamageNumber.xRenderComponent.fScale = 1;
                    }
                }
            }

            // Progress is the loop count divided by 10, capped at 1. The number therefore slides
            // over 10 frames from 28 to 8 units down the Y axis from v2DamageNumberPos, then holds
            // there.
            if (iDamageNumberMainLoop > 0)
            {
                iDamageNumberMainLoop++;
                float fProgress = iDamageNumberMainLoop / 10f;
                if (fProgress > 1)
                {
                    fProgress = 1;
                }
                xCurrentDamageNumber.xTransform.v2Pos = v2DamageNumberPos + new Vector2(0, 8) + (1 - fProgress) * new Vector2(0, 20);
                // Pinned at 35 on every frame of the loop. ComboEnd later subtracts its extra
                // delay from this value.
                xCurrentDamageNumber.iFrameCount = 35;
                // From frame 60 on, each frame spends one unit of iExtraComboDuration. With 30
                // stored, the combo ends about 30 frames later, through ComboEnd.
                if (iDamageNumberMainLoop >= 60)
                {
                    if (iExtraComboDuration > 0)
                    {
                        iExtraComboDuration--;
                    }
                    else
                    {

                        iDamageNumberMainLoop = 0;
                        ComboEnd();
                    }
                }
            }

            // The chill has just run out. The tint is removed from the body and every attached
            // render component, and clearing the flag stops this block from running again.
            if (bChillRecolorActive && !xBaseStats.deniStatusChangeDuration.ContainsKey(BaseStats.StatusEffectSource.Chilled))
            {
                bChillRecolorActive = false;
                List<RenderComponent> lAttached = xBehaviour.GetAttachedRendercomponents();
                foreach (RenderComponent r in lAttached)
                {
                    r.ClearEffect();
                    r.cColor = Color.White;
                }
                xRenderComponent.ClearEffect();
                xRenderComponent.cColor = Color.White;
            }

            // Runs only when effects are enabled. A chilled enemy with effects off falls through
            // to the ordinary hit-flash branch below.
            if (Program.GetTheGame().bEffectsOn && xBaseStats.deniStatusChangeDuration.ContainsKey(BaseStats.StatusEffectSource.Chilled))
            {
                Color cChillColor = new Color(135, 230, 236);
                float fBaseGrade = 0.35f;
                // The overlay is installed only when no effect is present, at the base grade of
                // 0.35.
                if (xRenderComponent.xEffectWrapper == null)
                {
                    xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["ColorOverlay_IgnoreShadows"], 3);
                    xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fBaseGrade;
                }
                // The counter is lowered before it is used. For example, 12 becomes 11, and
                // fAdditive 1.1 tints fully toward red. The grade is capped at 0.75, scaled by 0.4
                // for subtle effects (giving 0.3), and then raised to the 0.35 floor.
                if (iHitEffect > 0)
                {
                    iHitEffect--;
                    float fAdditive = iHitEffect / 10f;
                    xRenderComponent.cColor = Color.Lerp(cChillColor, Color.Red, fAdditive);
                    if (fAdditive > 0.75f) { fAdditive = 0.75f; } if (bSubtleHitEffects) { fAdditive *= 0.4f; } if (fAdditive < fBaseGrade) { fAdditive = fBaseGrade; }
                                                                                                                                               
                    xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fAdditive;
                }
                else
                {
                    xRenderComponent.cColor = cChillColor;
                }
                // Refreshed to 3 on every chilled frame, the same value passed to SetEffect when
                // the overlay is installed.
                xRenderComponent.iEffectTimer = 3;
                bChillRecolorActive = true;
                List<RenderComponent> lAttached = xBehaviour.GetAttachedRendercomponents();
                foreach (RenderComponent r in lAttached)
                {
                    if (r.xEffectWrapper == null)
                    {
                        r.SetEffect(Program.GetTheGame().dsxEffects["ColorOverlay_IgnoreShadows"], 3);
                        r.dsfFloatShaderParameters["WhiteGrade"] = fBaseGrade;
                    }
                    // Uses the counter as already lowered above, and does not apply the
                    // subtle-effect scaling.
                    if (iHitEffect > 0)
                    {
                        float fAdditive = iHitEffect / 10f;
                        r.cColor = Color.Lerp(cChillColor, Color.Red, fAdditive);
                        if (fAdditive > 0.75f) { fAdditive = 0.75f; } if (fAdditive < fBaseGrade) { fAdditive = fBaseGrade; }
                                                                                    
                        r.dsfFloatShaderParameters["WhiteGrade"] = fAdditive;

                    }
                    else
                    {
                        r.cColor = cChillColor;
                    }
                    r.iEffectTimer = 3;
                }
                // The 0.8 time warp is set only on chilled frames. It goes back to 1 only in the
                // branch below where no hit visual is running.
                if (!xBaseStats.bSlowImmunity)
                {
                    xRenderComponent.fPersistentTimeWarp = 0.8f;
                }
                // Spawns the snowflake at a random point within the enemy's approximate size and
                // raises it by the enemy's own virtual height.
                if (iFrameUpdates % 20 == 0)
                {
                    _Effect_SnowFlakeAnimated xBubble = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_SnowFlakeAnimated(xTransform.v2Pos + xEnemyDescription.RandomPositionOnSize(CAS.RandomInVisual), SortedAnimated.SortedAnimatedEffects._StatusEffects_Chilled_SnowFlake, -20, 0.25f, 75, 0.2f));
                    xBubble.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
                    xBubble.iFadeBeforeEnd = 25;
                }
            }
            else
            {
                if (iHitEffect > 0)
                {
                    // FlashWhite is installed only when no other effect is present, so an existing
                    // effect is kept, though its grade is still set below.
                    if (enHitEffectType == HitEffectType.Normal)
                    {
                        if (xRenderComponent.xEffectWrapper == null)
                        {
                            xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                            if (!xBaseStats.bUltimateGuard)
                            {
                                xRenderComponent.cColor = cColOnHit;
                            }
                            else
                            {
                                xRenderComponent.cColor = Color.White;
                            }
                        }
                        // The grade is iHitEffect / 12, capped at 0.75 and then scaled for subtle
                        // effects. For example, 6 gives 0.5, or 0.2 when subtle.
                        float fGrade = iHitEffect / 12f;
                        if (fGrade > 0.75f) { fGrade = 0.75f; } if (bSubtleHitEffects) { fGrade *= 0.4f; }
                        xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fGrade;
                    }
                    else if (enHitEffectType == HitEffectType.Electro)
                    {
                        // Alternates every two frames: counter values 0 and 1 modulo 4 darken the
                        // enemy, and values 2 and 3 show white.
                        if (iHitEffect % 4 < 2)
                        {
                            if (bSubtleHitEffects)
                            {
                                xRenderComponent.cColor = Color.Gray;
                            }
                            else
                            {
                                xRenderComponent.cColor = Color.Black;
                            }
                        }
                        else
                        {
                            xRenderComponent.cColor = Color.White;
                        }
                    }
                    iHitEffect--;
                    // When the counter runs out, whatever effect is on the render component is
                    // cleared, not only the one installed by the flash.
                    if (iHitEffect == 0)
                    {
                        xRenderComponent.cColor = Color.White;
                        xRenderComponent.ClearEffect();
                    }
                }
                else
                {
                    if (!bAllowColorChange)
                    {
                        xRenderComponent.cColor = Color.White;
                    }
                    xRenderComponent.fPersistentTimeWarp = 1f;
                }
            }

            // While frozen the render component is not updated, so the animation holds on its
            // current frame.
            if (!bFrozen)
            {
                xRenderComponent.Update();
            }
            
            // Stars are added only while the enemy is stunned, visible and showing a real texture.
            // Once added, they fade only when iStunTimer drops to 0 or below.
            if (iStunTimer > 0 && xRenderComponent.fAlpha > 0f && xRenderComponent.GetCurrentAnimation().txTexture != RenderMaster.txNullTex)
            {
                if (xStunStarsWatcher == null)
                {
                    xStunStarsWatcher = (StunStarsWatcher)Program.game._EntityMaster_AddWatcher(new Watchers.StunStarsWatcher(this));
                }

            }
            if (xStunStarsWatcher != null && iStunTimer <= 0)
            {
                xStunStarsWatcher.FadeOut();
                xStunStarsWatcher = null;
            }


        }
        /// <summary>
        /// Eases the local position toward the position reported by the server. The easing is
        /// skipped while a smooth push is active, when syncing is off, or during an attack-phase
        /// animation. The push step at the end always runs.
        /// </summary>
        public void UpdatePosition()
        {
            if (xTransform.v2ServerPos != xTransform.v2Pos && xTransform.v2SmoothPush == Vector2.Zero && bSyncNetworkPosition && !liAnimationsWithAttackphase.Contains(xRenderComponent.iActiveAnimation))
            {
                float fDist = Vector2.Distance(xTransform.v2ServerPos, xTransform.v2Pos);
                // Within one movement step the enemy snaps to the server position. Otherwise the
                // lerp factor speed / distance moves it exactly fMovementSpeed units. For example,
                // with speed 2 and distance 10 the factor is 0.2, a move of 2; beyond 16 units, at
                // distance 40, the factor is 0.075, a move of 3.
                if (fDist < xBaseStats.fMovementSpeed)
                {
                    xTransform.v2Pos = xTransform.v2ServerPos;

                }
                else if (fDist < fMaximumAllowedLocalDistance)
                {
                    xTransform.v2Pos = Vector2.Lerp(xTransform.v2Pos, xTransform.v2ServerPos, xBaseStats.fMovementSpeed / fDist);
                }
                else
                {
                    xTransform.v2Pos = Vector2.Lerp(xTransform.v2Pos, xTransform.v2ServerPos, xBaseStats.fMovementSpeed * 1.5f / fDist);
                }
            }

            xTransform.DoPush(xBaseStats.fCurrentMoveSpeedMod);
        }


        public Rectangle Bounds
        {
            get
            {
                // A box of the approximate size centered on the position plus the mid offset, with
                // coordinates truncated to int. Example: position (100, 50), offset (0, -10) and
                // size (20, 30) give x = 90, y = 25, w = 20, h = 30.
                Rectangle rNewReturn = new Rectangle((int)(xTransform.v2Pos.X + xEnemyDescription.v2ApproximateOffsetToMid.X - xEnemyDescription.v2ApproximateSize.X / 2), (int)(xTransform.v2Pos.Y + xEnemyDescription.v2ApproximateOffsetToMid.Y - xEnemyDescription.v2ApproximateSize.Y / 2), (int)xEnemyDescription.v2ApproximateSize.X, (int)xEnemyDescription.v2ApproximateSize.Y);
                return rNewReturn;
            }
        }

        /// <summary>
        /// Damage-number option 2 always gives small numbers. Otherwise, large needs either a combo
        /// of at least 10 hits with breaking power of at least 10, or breaking power of at least
        /// 15; power of 5 or more gives medium. For example, 12 hits with power 7 gives medium.
        /// </summary>
        public NoticeNumbers.NumberTileset GetDamageNumberTextSizeBasedOnComboAndBreakingPower()
        {
            NoticeNumbers.NumberTileset enTileSizeToUse = NoticeNumbers.NumberTileset.GrayNumbersSmall;
            if (Program.game.xOptions.byDamageNumbers == 2)
            {
                enTileSizeToUse = NoticeNumbers.NumberTileset.GrayNumbersSmall;
            }
            else
            {
                // Bosses need the current number to exceed half their max HP for this rule.
                // xCurrentDamageNumber is read only when the enemy is a boss.
                if (iCurrentComboNumber >= 10 && iCurrentComboAccumulatedBreakingPower >= 10 && (xEnemyDescription.enCategory != EnemyDescription.Category.Boss || xCurrentDamageNumber.iNumber > xBaseStats.iMaxHP / 2))
                {
                    enTileSizeToUse = NoticeNumbers.NumberTileset.GrayNumbersLarge;
                }
                else if (iCurrentComboAccumulatedBreakingPower >= 15)
                {
                    enTileSizeToUse = NoticeNumbers.NumberTileset.GrayNumbersLarge;
                }
                else if (iCurrentComboAccumulatedBreakingPower >= 5)
                {
                    enTileSizeToUse = NoticeNumbers.NumberTileset.GrayNumbersMedium;
                }
            }

            return enTileSizeToUse;
        }
        /// <summary>
        /// Sets how long the combo's end is held. A hit with power 3 lifts the hold to 30 frames. A
        /// later hit with power 2 cannot raise it, so it drops by 10 to 20, then a power-1 hit
        /// takes it to 10. The hold never goes below 0.
        /// </summary>
        public void AddHitToCombo(int iBreakingPower)
        {
            // The breaking power total is reset here on the first hit, not by ComboEnd.
            if (iCurrentComboNumber == 0)
            {
                iCurrentComboAccumulatedBreakingPower = 0;
            }
            if(iExtraComboDuration < iBreakingPower * 10)
            {
                iExtraComboDuration = iBreakingPower * 10;
            }
            else
            {
                iExtraComboDuration -= 10;
            }
            if(iExtraComboDuration < 0)
            {
                iExtraComboDuration = 0;
            }
            iCurrentComboAccumulatedBreakingPower += iBreakingPower;
            iCurrentComboNumber++;
        }

        /// <summary>
        /// Does nothing when no damage number is active. Otherwise it shortens that number's
        /// remaining frame count by iExtraDelay, resets the scale and combo fields, and releases
        /// the number. Combos of 5 or more hits first get a ComboHitEffect.
        /// </summary>
        public void ComboEnd(int iExtraDelay = 0)
        {
            if (xCurrentDamageNumber != null)
            {
                xCurrentDamageNumber.iFrameCount -= iExtraDelay;
                xCurrentDamageNumber.xRenderComponent.fScale = 1f;
                iAverageDamageInCombo = 0;
                iSpamAccumulation = 0;
                iExtraComboDuration = 0;
                iDamageNumberMainLoop = 0;

                if (iCurrentComboNumber >= 5)
                {
                    Program.game._EffectMaster_AddEffect(new ComboHitEffect(xCurrentDamageNumber, iCurrentComboNumber));
                }
                iCurrentComboNumber = 0;
                xCurrentDamageNumber = null;
            }
        }
        public override void Recall()
        {
            xBehaviour.Recall();
        }
        /// <summary>
        /// Returns the enemy itself, so attacks it makes are credited to it.
        /// </summary>
        public override IEntity GetTrueOwner()
        {
            return this;
        }
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            xBehaviour.OnAttackHit(xAtColData, xBaseStats);
        }


        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Procs and status effects are decided only on non-client roles. Clients skip to the
            // behaviour and delegate calls below.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Game1 game = Program.GetTheGame();
                // Resolves projectiles and spells to the entity that owns them, so player items
                // apply to hits made by player spells too.
                IEntity xTrueAttacker = xAtPhase.xOwner.GetTrueOwner();
                lxDamagedBy.Add(xTrueAttacker);
                if (xTrueAttacker is PlayerEntity)
                {
                    PlayerView xView = (xTrueAttacker as PlayerEntity).Owner;
                    if (xView.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.Equipment_ProcLightningOnMeleeHit))
                    {
                        // The glove procs only on a living, unguarded, targetable enemy, and only
                        // once more than the cooldown's frames have passed since its last proc.
                        if (xBaseStats.iHP > 0 && !xBaseStats.bUltimateGuard && !xBaseStats.bUntargetable && ((Program.game.xStateMaster.iInGameFrameUpdates - (int)SpellVariable.Get(SpellVariable.Handle.Equipment_LightningGlove_CooldownInFrames)) > xView.xEntity.iLastLightningGloveProcAt))
                        {
                            xView.xEntity.iLastLightningGloveProcAt = Program.game.xStateMaster.iInGameFrameUpdates;
                            _Spells_ChainLightningInstance.SimulateEffect(xTrueAttacker.xTransform.v2Pos + new Vector2(0, -15), xTransform.v2Pos + new Vector2(0, -10), true, true, 0, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent);

                            // The damage is the attacker's MATK times the glove ratio, reduced by
                            // defense, times the attack's damage modifier, then rolled between 0.9
                            // and 1.1 times. For example, 40 becomes 36 to 44.
                            int iLightningBaseDamage = game._AttackStats_CalculateDefenseReduction((int)(xView.xEntity.xBaseStats.iMATK * SpellVariable.Get(SpellVariable.Handle.Equipment_LightningGlove_MATKRatio)), xBaseStats, 0.3f, false, false);
                            iLightningBaseDamage = (int)(iLightningBaseDamage * game._AttackStats_GetDamageModifier(xAtPhase, xBaseStats));

                            iLightningBaseDamage = (int)(iLightningBaseDamage * (0.9f + 0.2f * (float)CAS.RandomInLogic.NextDouble()));

                            game._Enemy_TakeArbitraryDamage(this, iLightningBaseDamage, 0);
                        }
                    }
                    // Each arrow badge the player has fires on its own, so several spells can be
                    // queued at the point of impact by one hit.
                    if (xAtPhase.xStats.sAttackHandle == "Arrow")
                    {
                        if (xView.xEquipment.HasBadge(PinCodex.PinType.ArrowsCastIceNovaOnHit))
                        {
                            game._EntityMaster_AddWatcher(new SpawnSpellNextFrame_FromArrow(SpellCodex.SpellTypes._Magic_Ice_IceNova, xAtColData.v2PointOfImpact, xView.xEntity, xAtPhase.xOwner as _Spells_ArrowInstance, xView));
                        }
                        if (xView.xEquipment.HasBadge(PinCodex.PinType.ArrowsCastMeteorOnHit))
                        {
                            game._EntityMaster_AddWatcher(new SpawnSpellNextFrame_FromArrow(SpellCodex.SpellTypes._Magic_Fire_Meteor, xAtColData.v2PointOfImpact, xView.xEntity, xAtPhase.xOwner as _Spells_ArrowInstance, xView));
                        }
                        if (xView.xEquipment.HasBadge(PinCodex.PinType.ArrowsCastSpiritSlashOnHit))
                        {
                            game._EntityMaster_AddWatcher(new SpawnSpellNextFrame_FromArrow(SpellCodex.SpellTypes._Skill_OneHanded_SpiritSlash, xAtColData.v2PointOfImpact, xView.xEntity, xAtPhase.xOwner as _Spells_ArrowInstance, xView));
                        }
                        if (xView.xEquipment.HasBadge(PinCodex.PinType.ArrowsFillReapersBladeQuickly))
                        {
                            // Sets the stored value to 5 times the arrow's base damage rather than
                            // adding to it.
                            xBaseStats.iDamageForReapersBlade = xAtPhase.xStats.iBaseDamage * 5;
                        }
                        // Adding the damage back gives the HP before the hit. Example: max 1000,
                        // 900 left after a 90 hit gives 990 / 1000 = 0.99, so the mark is applied.
                        if(xView.xEquipment.HasBadge(PinCodex.PinType.ArrowsDeathMarkFullHPEnemies) && (xBaseStats.iHP + xAtColData.iActualDamage) / (float)xBaseStats.iMaxHP >= 0.98f)
                        {
                            _Spells_DeathMarkInstance.CreateArbitrary(this, xView);
                        }
                    }
                    if (xAtColData.bCrit)
                    {
                        if (xView.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.Equipment_RefreshMagicOnCrit))
                        {
                            bool bExecute = true;
                            // Hits from a cloud instance never trigger the battery.
                            if (xAtPhase.xOwner is _Spells_CloudInstance)
                            {
                                bExecute = false;
                            }
                            if (bExecute)
                            {
                                int iRestoreAmount = SpellVariable.GetInt(SpellVariable.Handle.Equipment_MagicBattery_EPRegBoost);
                                // Converts seconds to frames at 60 per second, then scales the
                                // duration for semi and full damage-over-time attacks.
                                int iDurationInFrames = (int)(SpellVariable.Get(SpellVariable.Handle.Equipment_MagicBattery_EPRegDurationInSeconds) * 60);
                                if (xAtPhase.xStats.enDotType == AttackStats.DOT.SemiDot)
                                {
                                    iDurationInFrames = (int)(iDurationInFrames * SpellVariable.Get(SpellVariable.Handle.Equipment_MagicBattery_EPRegDurationMultiplierForHalfDots));
                                }
                                else if (xAtPhase.xStats.enDotType == AttackStats.DOT.FullDot)
                                {
                                    iDurationInFrames = (int)(iDurationInFrames * SpellVariable.Get(SpellVariable.Handle.Equipment_MagicBattery_EPRegDurationMultiplierForFullDots));
                                }
                                // Removing the buff first means a new crit replaces it with a
                                // fresh duration rather than stacking it.
                                xView.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.Equipment_MagicBatteryEPRegIncrease);
                                xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Equipment_MagicBatteryEPRegIncrease, new BaseStats.EBuffFloat(iDurationInFrames, iRestoreAmount, EquipmentInfo.StatEnum.EPRegen));
                            }
                        }

                        // The cooldown key's presence in dsiArbitraryCooldowns blocks the proc,
                        // and the key is written with the cooldown in frames.
                        if (xView.xEquipment.HasBadge(PinCodex.PinType.CritSpawnsLightningConduit) && !xView.xEntity.dsiArbitraryCooldowns.ContainsKey("CritConduit"))
                        {
                            game._EntityMaster_AddWatcher(new CreateSpellNextFrameWatcher(xView.xEntity, SpellCodex.SpellTypes._Misc_BadgeLightningConduit));
                            xView.xEntity.dsiArbitraryCooldowns["CritConduit"] = new Utility.CInt(SpellVariable.GetInt(SpellVariable.Handle.Pin_LightningConduitOnCrit_CooldownInFrames));

                        }
                        if (xView.xEquipment.HasBadge(PinCodex.PinType.CritsRestoreEP) && !xView.xEntity.dsiArbitraryCooldowns.ContainsKey("CritEPRestore"))
                        {
                            xView.xEntity.xBaseStats.AddEP(SpellVariable.GetInt(SpellVariable.Handle.Pin_EPOnCrit_RestoreAmount));
                            xView.xEntity.dsiArbitraryCooldowns["CritEPRestore"] = new Utility.CInt(SpellVariable.GetInt(SpellVariable.Handle.Pin_EPOnCrit_CooldownInFrames));
                            // The local player gets the glimmer effect spawned directly. Any other
                            // player is sent a SpawnedEffect message.
                            if (xView == CAS.LocalPlayer)
                            {
                                IEffect xEf = game._EffectMaster_AddEffect(new SortedAnimated(xView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PotionEffect_DefenseGlimmer, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                xEf.xRenderComponent.xTransform = xView.xEntity.xTransform;
                            }
                            else
                            {
                                OutMessage xOut = game._Network_CreateMessage(NetworkMessageType.SpawnedEffect);
                                xOut.Write((byte)12);
                                game._Network_SendMessage(xOut, xView, SequenceChannel.SpawnedEffects_9, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                            }
                        }

                    }

                }
                if (xAtPhase.xStats.denxSpecialEffects.ContainsKey(AttackStats.SpecialEffect.EffectType.Freeze))
                {
                    // Passes unless the enemy is defeated while its HP is still above 0.
                    if (!bDefeated || xBaseStats.iHP <= 0)
                    {
                        if (!xBaseStats.bFreezeImmunity && !bFrozen)
                        {
                            float fChanceOfFreeze = xAtPhase.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Freeze].afAlterableValues[0];
                            float fDurationOfFreeze = xAtPhase.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Freeze].afAlterableValues[1];

                            if (xBaseStats.deniStatusChangeDuration.ContainsKey(BaseStats.StatusEffectSource.Chilled))
                            {
                                fChanceOfFreeze *= SpellVariable.Get(SpellVariable.Handle.Spells_Ice_FreezeProbabilityModifierWhenChilled);
                            }
                            // Freeze chances are reduced just after a release. With a 5-second
                            // window (300 frames) and 150 frames left, the multiplier is 1 − (0.5
                            // × 0.7 + 0.3) = 0.35. It is 0 right after release and approaches 0.7
                            // as the cooldown drains.
                            if (iFreezeReleaseCooldown > 0)
                            {

                                float fMultiplier = (iFreezeReleaseCooldown / (60f * Get(SpellVariable.Handle.Spells_Ice_FreezeReducedProbabilityAfterEnemyReleaseInSeconds)));
                                fMultiplier = (fMultiplier * 0.7f) + 0.3f;
                                fMultiplier = 1f - fMultiplier;
                                fChanceOfFreeze *= fMultiplier;
                            }
                            if (game.randomInLogic.NextDouble() < fChanceOfFreeze)
                            {
                                // Each freeze consumes a new spell id from ISpellInstance.iIDPool.
                                game._Enemy_Freeze(this, (ushort)fDurationOfFreeze, ISpellInstance.iIDPool++);
                                // Lowers the freeze chance stored on the attack's own stats, so
                                // later freezes from that same attack become less likely.
                                xAtPhase.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Freeze].afAlterableValues[0] *= Get(SpellVariable.Handle.Spells_Ice_FreezeProbabilityModifierForConsecutiveFreezes);
                                iHitEffect = 0;
                            }
                        }
                    }
                }
                if (xAtPhase.xStats.denxSpecialEffects.ContainsKey(AttackStats.SpecialEffect.EffectType.Chill))
                {
                    if (!bFrozen)
                    {
                        if (!xBaseStats.bChillImmunity)
                        {
                            float fChanceOfChill = xAtPhase.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Chill].afAlterableValues[0];
                            float fDurationOfChill = xAtPhase.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Chill].afAlterableValues[1];
                            float fPercentageMoveSpeedIncrease = xAtPhase.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Chill].afAlterableValues[2];
                            if (game.randomInLogic.NextDouble() < fChanceOfChill)
                            {
                                // A chill always adds Ichor for the same duration, and also a
                                // movement-speed debuff unless the enemy is immune to slows.
                                xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Chilled, (int)fDurationOfChill);
                                xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Ichor, (int)fDurationOfChill);
                                if (!xBaseStats.bSlowImmunity)
                                {
                                    xBaseStats.AddPercentageMoveSpeedDeBuff(new BaseStats.BuffFloat(((int)fDurationOfChill), fPercentageMoveSpeedIncrease));
                                }
                                // A fourth value is optional. When present, it adds crit
                                // vulnerability for the chill's duration.
                                if (xAtPhase.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Chill].afAlterableValues.Length >= 4)
                                {
                                    xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.IchorCritIncrease, new BaseStats.EBuffFloat((int)fDurationOfChill, xAtPhase.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Chill].afAlterableValues[3], EquipmentInfo.StatEnum.CritVulnerabilityMultiplier));


                                }
                            }
                        }
                    }
                }


                if (xAtPhase.xStats.denxSpecialEffects.ContainsKey(AttackStats.SpecialEffect.EffectType.Burn))
                {
                    float fChanceOfBurn = xAtPhase.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Burn].afAlterableValues[0];
                    float fDurationOfBurn = xAtPhase.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Burn].afAlterableValues[1];
                    float fDamageOfBurn = xAtPhase.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Burn].afAlterableValues[2];
                    if (game.randomInLogic.NextDouble() < fChanceOfBurn)
                    {
                        bool bCreateNewBurn = true;
                        // Looks for a burn already on this enemy. Its remaining damage is iDamage
                        // × ((iDestroyAt − iExistTimer) / 30), using integer division. An old burn
                        // of 10 per tick with 90 frames left gives 30. A new burn of 8 lasting 180
                        // frames gives 8 × (6 − 1) = 40, so the old burn is destroyed and
                        // replaced.
                        foreach (ISpellInstance xSpell in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                        {
                            if (xSpell.enType == SpellCodex.SpellTypes._Magic_Fire_BurnControlInstance)
                            {
                                _Spells_BurnInstance xBurn = xSpell as _Spells_BurnInstance;
                                if (xBurn.xBurningActor == this)
                                {
                                    int iCurrentTotalDamage = xBurn.iDamage * ((xBurn.iDestroyAt - xBurn.iExistTimer) / 30);
                                    if (iCurrentTotalDamage < fDamageOfBurn * ((int)(fDurationOfBurn / 30f) - 1))
                                    {
                                        xBurn.Destroy();
                                    }
                                    else
                                    {
                                        bCreateNewBurn = false;
                                    }
                                }
                            }
                        }
                        if (bCreateNewBurn)
                        {
                            // The new burn control is owned by the attack's owner, spawned at the
                            // enemy with this enemy's iID. Its per-tick damage and end frame come
                            // from the effect's values.
                            _Spells_BurnInstance xSim = (_Spells_BurnInstance)game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Magic_Fire_BurnControlInstance, xAtPhase.xOwner, xTransform.v2Pos, true, 0, iID);

                            xSim.iDamage = (int)fDamageOfBurn;
                            xSim.iDestroyAt = (int)fDurationOfBurn;
                            xSim.xBurningActor = this;
                        }
                    }
                }
            }


            // Runs on every role, after any procs, and marks the behaviour as engaged.
            xBehaviour.OnHitByAttack(xAtColData, xAtPhase);
            xBehaviour.bEngaged = true;
            if (!bOverrideHitEffect)
            {
                enHitEffectType = HitEffectType.Normal;
            }
            bOverrideHitEffect = false;

            foreach (DeligateEntity.OnHitByAttackDelegate xDelegate in lxOnHitByAttackDelegates)
            {
                xDelegate(xAtColData, xAtPhase);
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            xBehaviour.OnAnimationCallback(xIns);
        }
        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            xBehaviour.OnMovementCollision(xCollisionData);
        }
        public override void OnTwilightShift(bool bIntoTwilight)
        {
            xBehaviour.OnTwilightShift(bIntoTwilight);
        }
        /// <summary>
        /// Keeps the enemy in the world but out of combat. It gets a very large movement weight,
        /// its combat colliders are turned off, it is made untargetable and it is reported as
        /// removed. The server then tells every initialized remote player, sending the id and true.
        /// </summary>
        public void EnterLockedState()
        {
            bInLockedState = true;
            xCollisionComponent.xMovementCollider.fWeight = 10000; // very high, but not infinite due to applications such as death markers
            xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xBaseStats.bUntargetable = true;
            Game1 game = Program.GetTheGame();
            game._Enemies_ReportWorldActorRemoval(this);
            if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                byte byType = (byte)NetworkMessageType.SetEnemyToLockedState;
                foreach (PlayerView xPlayer in game.dixPlayers.Values)
                {
                    if (xPlayer != game.xLocalPlayer && xPlayer.bInitializedToServer)
                    {
                        OutMessage xOut = game._Network_CreateMessage();
                        xOut.Write(byType);
                        xOut.Write(iID);
                        xOut.Write(true);
                        game._Network_SendMessage(xOut, xPlayer, SequenceChannel.SignificantEvents_5, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }


        }
        /// <summary>
        /// Undoes the locked state and broadcasts false from the server. The movement weight is set
        /// to 10, whatever it was before locking.
        /// </summary>
        public void ExitLockedState()
        {
            bInLockedState = false;
            xCollisionComponent.xMovementCollider.fWeight = 10f;
            xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
            xBaseStats.bUntargetable = false;
            Game1 game = Program.GetTheGame();
            if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                byte byType = (byte)NetworkMessageType.SetEnemyToLockedState;
                foreach (PlayerView xPlayer in game.dixPlayers.Values)
                {
                    if (xPlayer != game.xLocalPlayer && xPlayer.bInitializedToServer)
                    {
                        OutMessage xOut = game._Network_CreateMessage();
                        xOut.Write(byType);
                        xOut.Write(iID);
                        xOut.Write(false);
                        game._Network_SendMessage(xOut, xPlayer, SequenceChannel.SignificantEvents_5, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }
        /// <summary>
        /// Normal uses the FlashWhite overlay graded by iHitEffect. Electro flickers the color
        /// between dark and white.
        /// </summary>
        public enum HitEffectType : int
        {
            Normal = 0,
            Electro = 1
        }
        /// <summary>
        /// Animation ids shared by enemies: blocks of four directions (Up, Down, Left, Right) with
        /// idle at 0, walking at 4, getting hit at 8 and attacking at 12; death is 16.
        /// </summary>
        public enum AnimationCatalogue : ushort
        {
            Shroom_WalkDown_BlownUp = 4,
            Shroom_WalkLeft = 6,
            Shroom_WalkRight = 7,
            Shroom_SwitchToAttack = 12,
            Shroom_SwitchToDeathAnim = 16
        }
        /// <summary>
        /// The frostlings' attacks, as their attack category ("FrostlingRogue") has them: 8 up, 9
        /// right, 10 down, 11 left.
        /// </summary>
        public enum EnemyDirectionAnimations : ushort
        {
            Ice_Enemy_Attack_Up = 8,
            Ice_Enemy_Attack_Down = 10,
            Ice_Enemy_Attack_Left = 11,
            Ice_Enemy_Attack_Right = 9
        }
        /// <summary>
        /// Clearing the status durations also ends the chill, since the chill tint in Update checks
        /// for that entry. The HP render component and the behaviour are each released only if
        /// present.
        /// </summary>
        public virtual void OnRemoval()
        {
            xBaseStats.deniStatusChangeDuration.Clear();
            if (rcRegularHPRenderComponent != null)
            {
                rcRegularHPRenderComponent.Unregister();
            }
            if (xBehaviour != null)
            {
                xBehaviour.OnRemoval();
            }
        }
        /// <summary>
        /// Members after FadeIn count on from 4, so FadeOut is 5 and MagicPurple is 43. The type is
        /// a byte, and inserting a member shifts every later value.
        /// </summary>
        public enum SpawnEffectType : byte
        {
            Normal = 0,
            None = 1,
            HorizontalFold = 2,
            VerticalFold = 3,
            FadeIn = 4,
            FadeOut,
            Enwall,
            Flash,
            MysticEffect,
            FromFuture,
            NoEffect,
            Dig,
            Awesome,
            Poof,
            Zoom,
            Immediate,
            Random,
            Teleport,
            Regular,
            Instant,
            _EnemySelfRndr_SpawnTeleport,
            Trap,
            LightningBolt,
            Blink,
            Default,
            TimeCrumble,
            Absorb,
            Large,
            Wind_Puff,
            Quick,
            LeapOut,
            Emerge,
            RunParam,
            ToBattleMap,
            Burrow,
            RecallEffect,
            Standard,
            SummonFromRecallCrystal,
            SpinningEdges,
            Digging,
            Flicker,
            ClientSpawner,
            VeteranBorder,
            MagicPurple
        }
        /// <summary>
        /// An extra hitbox actor attached to a parent enemy. It takes the parent's xBaseStats and
        /// keeps its own position and collider.
        /// </summary>
        public class EnemyPart : WorldActor
        {
            public Collider colHitbox;
            public Enemy xParentEnemy;
            public EnemyPart(Enemy xParent, Vector2 v2Position, Collider colHitbox)
            {
                this.colHitbox = colHitbox;
                xTransform = new TransformComponent(v2Position);
                xParentEnemy = xParent;
                xBaseStats = xParent.xBaseStats;
            }
            /// <summary>
            /// Flags the part for destruction and removes it from the entity master's list of
            /// additional enemy parts.
            /// </summary>
            public void Destroy()
            {
                bToBeDestroyed = true;
                Program.game.xEntityMaster.lxAdditionalEnemyParts.Remove(this);
            }
        }
    }
}

/*
 * Holds three spell instances that share one pattern: they mark themselves with bToBeDestroyed,
 * and the server tells clients to do the same by sending instruction 0, which each
 * InstructionsFromServer handles. _Spells_StingerPostDamage waits, then strikes one actor at a
 * fixed interval. Every peer plays the hit visuals, but only the server rolls and applies damage
 * and decides when the strikes end. _Ridiculon_Template is a persistent object tied to a player.
 * It reads its owner from the init message, copies the owner's transparency on clients and removes
 * itself once that player leaves. The Zhamla bolt counts down two delays, then keeps its attack
 * registered for one update.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace SoG
{
    /// <summary>
    /// Repeated strikes on one target after an initial delay. Clients run the same timer for
    /// visuals, while the server handles damage, the hit count and destruction.
    /// </summary>
    public class _Spells_StingerPostDamage : ISpellInstance
    {
        /// <summary>
        /// Starts negative through SetDelay and rises by one each Update. Strikes fall on
        /// non-negative multiples of iHitDelay. With a delay of 5, the fifth Update brings the
        /// timer to 0, which is the first strike, and the next strikes come at 8, 16 and so on.
        /// </summary>
        public int iExistTimer;
        /// <summary>
        /// Overwritten by Init from the third init float. Only the server lowers it, once per
        /// strike, and it destroys the instance when the count reaches 0 or below.
        /// </summary>
        public int iNumberOfHits = 4;
        /// <summary>
        /// Base damage before bonuses. It is not assigned in this class, so the creator must set it
        /// before the first server-side strike.
        /// </summary>
        public int iDamage;
        /// <summary>
        /// Also feeds the damage modifier, the crit roll and the armor penetration, and is passed
        /// on to the enemy damage call. It must be set before any strike on the server.
        /// </summary>
        public AttackPhase xDummyPhase; //defines stats for attack
        /// <summary>
        /// Update assigns 8 before any modulo check, so strikes are 8 updates apart whatever this
        /// starts as.
        /// </summary>
        public int iHitDelay = 10;

        private bool bServerReportHit;

        public WorldActor xTargetActor;

        /// <summary>
        /// Reads the init floats as a target kind (0 enemy, 1 player), a target id, a hit count and
        /// a delay. If the enemy or player view cannot be found, the instance marks itself
        /// destroyed and returns, so Update does nothing.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            if (p_afInitFloats[0] == 0) //enemy
            {
                // The float id is cast back to the ushort key of dixEnemyList, and the key is
                // checked before the indexer so a missing enemy cannot throw.
                ushort us = (ushort)p_afInitFloats[1];
                if (!Program.game.dixEnemyList.ContainsKey(us))
                {
                    bToBeDestroyed = true;
                    return;
                }
                xTargetActor = Program.game.dixEnemyList[us];
                iNumberOfHits = (int)p_afInitFloats[2];
                SetDelay((int)p_afInitFloats[3]);
            }
            else if (p_afInitFloats[0] == 1) //player
            {
                byte by = (byte)p_afInitFloats[1];
                PlayerView view = Program.game._Player_GetPlayerViewByNumber(by, true);
                if (view == null)
                {
                    bToBeDestroyed = true;
                    return;
                }
                xTargetActor = view.xEntity;
                iNumberOfHits = (int)p_afInitFloats[2];
                SetDelay((int)p_afInitFloats[3]);
            }

        }

        /// <summary>
        /// Stores the delay as a negative count, so Update's early return holds off strikes for
        /// iDelay updates.
        /// </summary>
        public void SetDelay(int iDelay)
        {
            iExistTimer = -iDelay;
        }

        /// <summary>
        /// The instruction 0 sent here is what InstructionsFromServer turns into destruction on
        /// clients.
        /// </summary>
        public void Destroy()
        {
            bToBeDestroyed = true;
            SendClientInstruction(0);
        }

        public override void Update()
        {
            if (bToBeDestroyed) return;
            iExistTimer++;
            if (iExistTimer < 0) return;
            iHitDelay = 8;

            // This block runs on every peer and picks its rotation from CAS.RandomInVisual, while
            // the damage roll below uses CAS.RandomInLogic. The rotation falls in the range 0 to
            // 2π.
            if (iExistTimer % iHitDelay == 0)
            {
                Program.game.xSoundSystem.PlayCue("Hit_Slash", xTargetActor.xTransform.v2Pos);
                SortedAnimated a = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTargetActor.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_Sword01_Left));
                a.xRenderComponent.fRotation = (float)(CAS.RandomInVisual.NextDouble()) * 2 * (float)Math.PI;
            }
            
            // Clients also return before the HP check, so on clients only instruction 0 ends the
            // instance.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) return; //rest is server only!
            if (iExistTimer % iHitDelay == 0)
            {
                // Damage pipeline: physical bonus, then up to 10% random extra, then the phase
                // modifier, then crit, then defense reduction for enemies. Each cast truncates.
                // For example, 100 with a roll of 0.5 gives 105; a modifier of 1.2 gives 126; a
                // crit with CritDMG 50 gives 189.
                int iDmg = AttackStats.ApplyPhysicalBonusDamage(((PlayerEntity)xSpellOwner).Owner, xTargetActor.xBaseStats, iDamage);
                iDmg = (int)(iDmg + iDmg * 0.1f * CAS.RandomInLogic.NextDouble());
                // Extra armor penetration applies only when the owner's card album contains the
                // TimeTemple_Echo card. It is added to the phase's own value only on the enemy
                // path.
                var taCard = 0f;
                if (((PlayerEntity)xSpellOwner).Owner.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.TimeTemple_Echo))
                {
                    taCard += SpellVariable.Get(SpellVariable.Handle.Card_Echo_ArPen);
                }
                iDmg = (int)(iDmg * Program.game._AttackStats_GetDamageModifier(xDummyPhase, xTargetActor.xBaseStats));
                bool bCrit = Program.game._Enemy_DecideArbitraryCrit((WorldActor)xSpellOwner, xDummyPhase.xStats, xTargetActor, xTargetActor.xBaseStats);
                if (bCrit)
                {
                    // CritDMG is read as a percentage, so 50 gives a multiplier of 1.5.
                    float fCritMult = 1f + ((WorldActor)xSpellOwner).xBaseStats.GetStatByEnum(EquipmentInfo.StatEnum.CritDMG) / 100f;
                    iDmg = (int)(iDmg * fCritMult);
                }
                if (xTargetActor.enEntityType == IEntity.EntityType.Enemy)
                {
                    Enemy xE = (Enemy)xTargetActor;

                    xE.enHitEffectType = Enemy.HitEffectType.Normal;
                    // Crit hits pass 5 and other hits pass 0 as the byte argument. Defense
                    // reduction uses the phase armor penetration plus the card bonus.
                    Program.game._Enemy_TakeArbitraryDamage(xE, Program.game._AttackStats_CalculateDefenseReduction(iDmg, xTargetActor.xBaseStats, xDummyPhase.xStats.fArmorPenetration + taCard), bCrit ? (byte)5 : (byte)0, xDummyPhase);

                }
                else if (xTargetActor.enEntityType == IEntity.EntityType.Player)
                {
                    // Player targets take iDmg directly, with no defense reduction or card armor
                    // penetration applied here.
                    Program.game._Player_TakeDamage(((PlayerEntity)xTargetActor).Owner, iDmg, 5);
                }
                // Each strike can also detonate the owner's static touch orb at the target, but
                // only when that instance exists and its cooldown has run out.
                if (((PlayerEntity)xSpellOwner).xBaseStats.xStaticTouchInstance != null)
                {
                    if (((PlayerEntity)xSpellOwner).xBaseStats.xStaticTouchInstance.iCurrentCooldown <= 0)
                    {
                        ((PlayerEntity)xSpellOwner).xBaseStats.xStaticTouchInstance.DetonateOrb_Delayed(xTargetActor.xBaseStats, xTargetActor.xTransform.v2Pos);
                    }
                }
                iNumberOfHits--;
                if (iNumberOfHits <= 0) Destroy();
            }

            // Ends the strikes early as soon as the target's HP is 0 or below, even if hits
            // remain.
            if (xTargetActor.xBaseStats.iHP <= 0)
            {
                Destroy();
            }
        }

        /// <summary>
        /// Runs the shared Update, whose role check stops clients after the visuals.
        /// </summary>
        public override void ClientUpdate()
        {
            Update();
        }

        public override void UpdatePosition()
        {
            //no offset or movement
        }

        /// <summary>
        /// 0 is the only instruction handled, and it matches the one Destroy sends.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                bToBeDestroyed = true;
            }
        }



        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
    //Ridiculon Template does nothing, but contains the template for a ridiculon instance
    //it's here so that this doesn't have to be copied 50 times

    public class _Ridiculon_Template : IRidiculonInstance
    {
        public int iExistTimer;
        public bool bDying;
        /// <summary>
        /// The owner entity cast with as, so it is null if the owner is not a PlayerEntity.
        /// </summary>
        public PlayerEntity xPlayer;

        public _Ridiculon_Template()
        {
            bSendOwnerID = true;
            bSendNetworkUpdates = false;
            bPersistent = true; //required for players to be able to see them
        }

        /// <summary>
        /// Expects the message to start with the owner's Int64 id. If that id is not in dixPlayers,
        /// xSpellOwner stays null and StartupAndRefresh is skipped.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            long bOwner = msg.ReadInt64(); //read owner id
            if (Program.GetTheGame().dixPlayers.ContainsKey(bOwner))
            {
                xSpellOwner = Program.GetTheGame().dixPlayers[bOwner].xEntity;
                xPlayer = xSpellOwner as PlayerEntity;
                StartupAndRefresh();
            }
        }

        /// <summary>
        /// Routes refreshes through the same method as Init, so any setup placed in
        /// StartupAndRefresh runs on both creation and refresh.
        /// </summary>
        public override void RefreshPersistent()
        {
            StartupAndRefresh();
        }

        public void StartupAndRefresh()
        {

        }


        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // An animation event whose first alterable value is 0 ends the instance.
            if (xIns.xEvent.afAlterableValues[0] == 0f) //death marker
            {
                bToBeDestroyed = true;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                bToBeDestroyed = true;
            }
        }

        public override void ClientUpdate()
        {
            //transparency has to be set locally
            if (xSpellOwner != null)
            {
                // Copied on every client update, so the object fades along with its owner.
                xRenderComponent.fAlpha = ((PlayerEntity)xSpellOwner).xRenderComponent.fAlpha; //transparency win
            }
        }

        /// <summary>
        /// Only sets the flag. The message to clients is sent by OnDestroy.
        /// </summary>
        public void Kill()
        {
            bToBeDestroyed = true;
        }

        public override void Update()
        {



            if (xSpellOwner != null)
            {
                // The owner is looked up by connection identifier, the same key Init used. The
                // instance removes itself once that player has left dixPlayers.
                if (!Program.game.dixPlayers.ContainsKey(((PlayerEntity)xSpellOwner).Owner.iConnectionIdentifier))
                {
                    bToBeDestroyed = true;
                }
            }
        }

        public override void UpdatePosition()
        {
            xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }

        public override void OnDestroy()
        {
            // Tells clients to destroy their copy before the base teardown runs.
            SendClientInstruction(0);
            base.OnDestroy();
        }


    }
    /// <summary>
    /// A telegraphed ground strike. It waits one delay before showing a marker, waits a second
    /// delay before the blow, registers the attack on the first active frame and ends on the
    /// second. A nonzero iDalbedexVersion switches it to shockwave visuals.
    /// </summary>
    public class _EnemySpells_ZhamlaDelayedLightningBolt : ISpellInstance
    {
        /// <summary>
        /// Registered on the blow's first update and unregistered on the second. For shockwave
        /// versions, its first collider's radius is reduced by 1 when the marker appears.
        /// </summary>
        public AttackPhase xAttackPhasePlayer;
        public int iExistTimer;
        /// <summary>
        /// Counts down to -1, and the marker is created on the update that reaches -1. Starting
        /// from 3, that happens on the fourth Update, which then goes on into the iDelayBeforeGo
        /// countdown.
        /// </summary>
        public int iDelayBeforeCreation;
        /// <summary>
        /// Also sets the marker's animation speed as 116 divided by this value, so 58 gives a time
        /// warp of 2.
        /// </summary>
        public int iDelayBeforeGo;
        /// <summary>
        /// Only when true does the server send the marker position to clients.
        /// </summary>
        public bool bTargetsPlayer;
        /// <summary>
        /// Null until the marker exists. InstructionsFromServer uses this to choose between moving
        /// now and deferring the move.
        /// </summary>
        public SortedAnimated xTarget;
        public string sSoundOnBlow;
        public bool bSoundIsInterface;

        /// <summary>
        /// 0 plays the lightning strike. Any higher value adds smoke and the shockwave visuals.
        /// Below 3 uses Dalbedex debris and 3 or more uses TrollBoss debris. Version 2 also adds a
        /// lightning strike half the time.
        /// </summary>
        public int iDalbedexVersion;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {

        }


        public override void ClientUpdate()
        {
            Update();
        }

        /// <summary>
        /// Instruction 0 carries x and y. If the marker already exists, both transforms move;
        /// otherwise the position is stored until the marker is created.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                if (xTarget != null)
                {
                    xTransform.v2Pos = new Vector2(afParams[0], afParams[1]);
                    xTarget.xTransform.v2Pos = new Vector2(afParams[0], afParams[1]);
                }
                else
                {
                    v2ClientAdjustWaiting = new Vector2(afParams[0], afParams[1]);
                }
            }
        }

        /// <summary>
        /// Vector2.Zero means no position is waiting.
        /// </summary>
        Vector2 v2ClientAdjustWaiting = Vector2.Zero;


        public override void Update()
        {
            if (bToBeDestroyed) return;
            if (iDelayBeforeCreation >= 0)
            {
                iDelayBeforeCreation--;
                if (iDelayBeforeCreation == -1)
                {
                    SortedAnimated.SortedAnimatedEffects _a = SortedAnimated.SortedAnimatedEffects.Targeting_Lightning;
                    if (iDalbedexVersion > 0)
                    {
                        SortedAnimated anim = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_EvilEye_Slide_SmokeSmall));
                        anim.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                        _a = SortedAnimated.SortedAnimatedEffects.Targeting_DalbedexSmashShockwaveV2;
                        if (xAttackPhasePlayer != null)
                        {
                            if (xAttackPhasePlayer.lxCurrentColliders.Count > 0)
                                ((SphereCollider)xAttackPhasePlayer.lxCurrentColliders[0]).fRadius--;
                        }
                    }
                    Vector2 v2Pos = xTransform.v2Pos;
                    { //slam phase
                        SortedAnimated anim = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, _a));
                        anim.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                        Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(anim.xRenderComponent, 12, 1f, false,
                            iDelayBeforeGo, anim));
                        // Shockwave markers are set fully opaque.
                        if (iDalbedexVersion > 0)
                            anim.xRenderComponent.fAlpha = 1;
                        float animSpeed = (116f) / iDelayBeforeGo;
                        anim.xRenderComponent.AsAnimated().fAnimationTimeWarp = animSpeed;
                        xTarget = anim;

                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            if (bTargetsPlayer)
                            {
                                SendClientInstruction(0, new float[] { xTransform.v2Pos.X, xTransform.v2Pos.Y });
                            }
                        }

                        // Applies a position that arrived before the marker existed, so a client's
                        // marker ends up where the server placed it.
                        if (v2ClientAdjustWaiting != Vector2.Zero)
                        {
                            xTransform.v2Pos = v2ClientAdjustWaiting;
                            xTarget.xTransform.v2Pos = v2ClientAdjustWaiting;
                        }
                    }
                }
                else return;
            }

            // The blow starts on the update after this reaches 0. With 2 left after the marker
            // appears, it lands two updates later.
            if (iDelayBeforeGo > 0)
            {
                iDelayBeforeGo--;
                return;
            }
            iExistTimer++;

            if (iExistTimer == 1)
            {
                if (iDalbedexVersion == 0)
                {
                    SortedAnimated anim = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_LightningStrike));
                    // The lightning is narrowed horizontally, and half the time it switches to
                    // animation 1.
                    anim.xRenderComponent.v2Scale = new Vector2(0.65f, 1f);
                    if (CAS.RandomInVisual.Next(2) == 1)
                    {
                        anim.xRenderComponent.AsAnimated().SwitchAnimation(1);
                    }
                }
                else
                {
                    // Chooses one of four shockwave sheets with equal chance. The B sheets use
                    // different origin and size arguments from the A sheets.
                    int iDefn = CAS.RandomInVisual.Next(4);
                    Animation xAnim;
                    if (iDefn == 0)
                    {
                        xAnim = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Shockwave/ShockwaveA")
                                    , new Vector2(13, 78), 4, 13, 27, 81, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else if (iDefn == 1)
                    {
                        xAnim = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Shockwave/ShockwaveA2")
                                    , new Vector2(13, 78), 4, 13, 27, 81, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else if (iDefn == 2)
                    {
                        xAnim = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Shockwave/ShockwaveB")
                                    , new Vector2(13, 93), 4, 15, 27, 94, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else
                    {
                        xAnim = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Shockwave/ShockwaveB2")
                                    , new Vector2(13, 93), 4, 15, 27, 94, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    SortedAnimated chamelSho = SortedAnimated.CreateChameleon(xTransform.v2Pos, xAnim);
                    Program.game._EffectMaster_AddEffect(chamelSho);
                    if (iDalbedexVersion < 3)
                        Behaviours.DalbedexBattleAI.CreateDebris(xTransform.v2Pos, -1);
                    else
                        Behaviours.TrollBossAI.CreateDebris(xTransform.v2Pos, -1);

                    if (iDalbedexVersion == 2)
                    {
                        if (CAS.RandomInVisual.Next(2) == 0)
                        {
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_LightningStrike));
                        }
                    }
                }
                if (sSoundOnBlow != null)
                {
                    if (!bSoundIsInterface)
                        Program.game.xSoundSystem.PlayCue(sSoundOnBlow, xTransform.v2Pos);
                    else
                        Program.game.xSoundSystem.PlayInterfaceCue(sSoundOnBlow);
                }
                // Only non-client roles register the attack.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xAttackPhasePlayer.RegisterCurrent();
                }
            }

            // Ending on the second update keeps the attack registered for exactly one update.
            if (iExistTimer == 2)
            {
                xAttackPhasePlayer.UnregisterCurrent();
                bToBeDestroyed = true; //success
            }


        }

        public override void UpdatePosition()
        {
            // Only clients push the transform; the server returns first.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;
            xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Any hit that reports stats sets the flag.
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}

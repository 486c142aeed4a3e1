/*
 * Drives the hit window of a player's smash attack and what it does to what it hits. Update keeps
 * the instance alive only while the player is alive and in animations 260 to 279. At rendered
 * frame 5 it registers both attack phases and places two colliders on the player's facing side,
 * and at frame 6 it unregisters them. Hits arrive through OnAttackHit, also reached from the
 * player's AttackHit event through OnOwnerAttackHit. An enemy that can be knocked back is handed
 * to a new _Spells_SmashTravelInstance that carries it, other enemies may take 1 true damage, and
 * a SmashBall is launched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace SoG
{
    public class _Spells_SmashInstance : ISpellInstance
    {
        public AttackPhase xAttackPhaseEnemy;
        public AttackPhase xAttackPhaseEnvironment;
        public PlayerView xPlayer;
        /// <summary>
        /// Charge sets the slow-down time to twice its value, adds bonus effects at 3 and up, and
        /// at 4 makes the carried hit non-fatal.
        /// </summary>
        public int iChargeLevel = 1;
        public List<Enemy> lxEnemiesHit = new List<Enemy>();
        /// <summary>
        /// Shared by the enemy and SmashBall branches, so the hit sound plays once per instance.
        /// </summary>
        public bool bSmashSoundPlayed = false;

        bool bActive = false;
        public int iExistTimer = 0;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // Marks the instance for destruction at once; Update returns immediately while this
            // flag is set.
            bToBeDestroyed = true;
        }

        public override void ClientUpdate()
        {
        }

        public override void Update()
        {
            if (bToBeDestroyed)
            {
                return;
            }
            iExistTimer++;

            // Any other animation, a missing player or a dead one ends the instance.
            if (xPlayer != null && !xPlayer.xViewStats.bIsDead && Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 260, 279))
            {
                if (xPlayer.xEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 5)
                {
                    // bActive makes the registration happen once even if frame 5 lasts several
                    // updates.
                    if (!bActive)
                    {
                        bActive = true;
                        xAttackPhaseEnemy.RegisterCurrent();
                        xAttackPhaseEnvironment.RegisterCurrent();
                    }

                    // The two colliders sit 6 or 12 units apart on the facing side: at negative Y
                    // for direction 0, positive X for 1, positive Y for 2 and negative X for 3.
                    if (xPlayer.xEntity.byAnimationDirection == 0)
                    {
                        xAttackPhaseEnemy.lxCurrentColliders[0].xLocalTransform.v2Pos = new Vector2(-3, -16);
                        xAttackPhaseEnemy.lxCurrentColliders[1].xLocalTransform.v2Pos = new Vector2(+3, -16);
                    }
                    else if (xPlayer.xEntity.byAnimationDirection == 1)
                    {
                        xAttackPhaseEnemy.lxCurrentColliders[0].xLocalTransform.v2Pos = new Vector2(+16, -7);
                        xAttackPhaseEnemy.lxCurrentColliders[1].xLocalTransform.v2Pos = new Vector2(+16, +5);
                    }
                    else if (xPlayer.xEntity.byAnimationDirection == 2)
                    {
                        xAttackPhaseEnemy.lxCurrentColliders[0].xLocalTransform.v2Pos = new Vector2(-3, +16);
                        xAttackPhaseEnemy.lxCurrentColliders[1].xLocalTransform.v2Pos = new Vector2(+3, +16);
                    }
                    else if (xPlayer.xEntity.byAnimationDirection == 3)
                    {
                        xAttackPhaseEnemy.lxCurrentColliders[0].xLocalTransform.v2Pos = new Vector2(-16, -7);
                        xAttackPhaseEnemy.lxCurrentColliders[1].xLocalTransform.v2Pos = new Vector2(-16, +5);
                    }
                }
                // Frame 6 closes the hit window opened at frame 5.
                if (xPlayer.xEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 6)
                {
                    xAttackPhaseEnemy.UnregisterCurrent();
                    xAttackPhaseEnvironment.UnregisterCurrent();
                }
            }
            else
            {
                bToBeDestroyed = true;
            }
        }

        public override void UpdatePosition()
        {
        }

        /// <summary>
        /// Handler for the player's AttackHit event, removed again in OnDestroy.
        /// </summary>
        public void OnOwnerAttackHit(AttackCollisionData xAtColData, BaseStats xTargetBaseStats, EventArgs e)
        {
            OnAttackHit(xAtColData, xTargetBaseStats);
        }

        public void CreateBonusEffect(Vector2 v2Pos, float fRotation)
        {
            // Two particles, or four at charge 4; even indices use particle B and odd ones A, so
            // the kinds alternate B, A, B, A.
            int iPieces = 2;
            if (iChargeLevel == 4)
            {
                iPieces = 4;
            }
            for (int i = 0; i < iPieces; i++)
            {
                Vector2 v2Vel = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                SortedAnimated.SortedAnimatedEffects saaeType = SortedAnimated.SortedAnimatedEffects._HitEffect_SmashStarParticleA;
                if (i % 2 == 0)
                {
                    saaeType = SortedAnimated.SortedAnimatedEffects._HitEffect_SmashStarParticleB;
                }
                _Effect_MovingAnimated xBonusEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, saaeType, v2Vel * 2f, 120, 0, 0.95f));
            }
            if (iChargeLevel == 4)
            {
                // Charge 4 adds a trail recolored with the player's palette and turned to the
                // given rotation.
                SortedAnimated xSA = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_SmashOnHitTrailL4));
                Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent(xPlayer, xSA.xRenderComponent.AsAnimated());
                xSA.xRenderComponent.fRotation = fRotation;
            }

            // A server repeats the effect to clients as message 115, reliable and ordered:
            // position, charge and, only at charge 4, rotation and player number.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xOut = Program.game._Network_CreateMessage();
                xOut.Write((byte)115);
                xOut.Write(v2Pos.X);
                xOut.Write(v2Pos.Y);
                xOut.Write((byte)iChargeLevel);
                if (iChargeLevel == 4)
                {
                    xOut.Write(fRotation);
                    xOut.Write(xPlayer.xEntity.byPlayerNumberOnServer);
                }
                Program.game._Network_SendMessage(xOut, SequenceChannel.SpawnedEffects_9, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Hits without stats or without an owner are ignored; only Enemy and SmashBall owners
            // are handled.
            if (xBaseStats != null && xBaseStats.xOwner != null)
            {
                if (xBaseStats.xOwner is Enemy)
                {
                    if(!bSmashSoundPlayed)
                    {
                        bSmashSoundPlayed = true;
                        Program.game.xSoundSystem.PlayCue("Smash_Hit", xBaseStats.xOwner.xTransform.v2Pos);
                        Program.game._SoundSystem_SendSoundToClients(SoundSystem.SendableSound.Hit_TwoHandSmash, xBaseStats.xOwner.xTransform.v2Pos);
                    }

                    (xSpellOwner as PlayerEntity).CreateHitEffect(xAttackPhaseEnemy.enEffectEvent, xAttackPhaseEnemy.enEffectModifier, xAtColData.v2PointOfImpact, xBaseStats.xOwner);

                    Enemy xEnemy = xBaseStats.xOwner as Enemy;

                    // Enemies that are Large or bigger, that disallow knockback, or whose
                    // knockback resistance exceeds the breaking power are not moved; they take 1
                    // true damage only when bSurvivedNonFatal is set.
                    if ((int)xEnemy.xBaseStats.enSize >= (int)BaseStats.BodySize.Large || !xEnemy.xBaseStats.bAllowKnockback || xAttackPhaseEnemy.xStats.iBreakingPower < xBaseStats.iKnockbackResistance)
                    {
                        if (xEnemy.xBaseStats.bSurvivedNonFatal)
                        {
                            Program.game._Enemy_TakeDamage(xEnemy, 1, (int)BaseStats.DamageType.True, xAttackPhaseEnemy);
                        }
                    }
                    else
                    {
                        Vector2 v2KnockbackDir = Vector2.Zero;

                        // Starts from the direction from the smash to the enemy, then flips the
                        // component that points against the facing: facing 0 with (0.6, 0.8)
                        // becomes (0.6, -0.8), so the enemy moves toward the facing side.
                        v2KnockbackDir = Utility.DirectionBetweenVectors(xTransform.v2Pos, xEnemy.xTransform.v2Pos);
                        if (xPlayer.xEntity.byAnimationDirection == 0 && v2KnockbackDir.Y > 0)
                        {
                            v2KnockbackDir.Y = v2KnockbackDir.Y * -1;
                        }
                        else if (xPlayer.xEntity.byAnimationDirection == 2 && v2KnockbackDir.Y < 0)
                        {
                            v2KnockbackDir.Y = v2KnockbackDir.Y * -1;
                        }
                        else if (xPlayer.xEntity.byAnimationDirection == 1 && v2KnockbackDir.X < 0)
                        {
                            v2KnockbackDir.X = v2KnockbackDir.X * -1;
                        }
                        else if (xPlayer.xEntity.byAnimationDirection == 3 && v2KnockbackDir.X > 0)
                        {
                            v2KnockbackDir.X = v2KnockbackDir.X * -1;
                        }

                        // Any travel instance already carrying this enemy is flagged for
                        // destruction, so only the new one moves it.
                        foreach (ISpellInstance xActiveInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                        {
                            if (xActiveInstance is _Spells_SmashTravelInstance)
                            {
                                if ((xActiveInstance as _Spells_SmashTravelInstance).xTravelingEntity == xEnemy)
                                {
                                    xActiveInstance.bToBeDestroyed = true;
                                }
                            }
                        }

                        // For charge levels 1 to 4 the Min gives 9, then attack speed is averaged
                        // in: fAttackSPDFactor 0.5 gives 9 * 1.5 / 2 = 6.75.
                        float fSpeed = Math.Min(9 + iChargeLevel, 9);
                        fSpeed *= (1f + xPlayer.xEntity.xBaseStats.fAttackSPDFactor) / 2f;

                        // Slow-down time is twice the charge, adjusted by body size and the
                        // smashball tag: charge 2 on a Small enemy gives 4 + 1 = 5.
                        int iTimeToSlowDown = iChargeLevel * 2;
                        if (xEnemy.xBaseStats.enSize == BaseStats.BodySize.Small)
                        {
                            iTimeToSlowDown = iTimeToSlowDown + 1;
                        }
                        if (xEnemy.xBaseStats.enSize == BaseStats.BodySize.Large)
                        {
                            iTimeToSlowDown = iTimeToSlowDown - 2;
                        }
                        if (xEnemy.xBaseStats.enSize == BaseStats.BodySize.Huge)
                        {
                            iTimeToSlowDown = iTimeToSlowDown - 4;
                        }
                        if (xEnemy.sTag == "smashball")
                        {
                            iTimeToSlowDown = iTimeToSlowDown + 1;
                        }

                        // At charge 3 and up, bonus particles spawn at the impact point, angled
                        // from the knockback direction.
                        if (iChargeLevel >= 3)
                        {
                            CreateBonusEffect(xAtColData.v2PointOfImpact, Utility.Vector2ToRadiansReverse(v2KnockbackDir));
                        }

                        // The travel instance is created with knockback, timing and enemy data as
                        // init floats; its fields are then filled in directly below.
                        _Spells_SmashTravelInstance xInstance = Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Spells_SmashTravel, xSpellOwner, xTransform.v2Pos, true, xPlayer.xEntity.byPlayerNumberOnServer, 0, xEnemy.iID, v2KnockbackDir.X, v2KnockbackDir.Y, iTimeToSlowDown, fSpeed, xEnemy.xTransform.v2Pos.X, xEnemy.xTransform.v2Pos.Y) as _Spells_SmashTravelInstance;

                        xEnemy.iHitEffect = 0;
                        // Switches the enemy to animation 40000 plus its facing direction.
                        xEnemy.xRenderComponent.SwitchAnimation((ushort)(40000 + xEnemy.byAnimationDirection));
                        
                        // Damage at collision is base times modifier, while the carried enemy's
                        // attack deals three times that: base 10 with modifier 1.2 gives 12 and
                        // 36.
                        xInstance.iDamageAtCollide = (int)(xAttackPhaseEnemy.xStats.iBaseDamage * xAttackPhaseEnemy.xStats.fDamageModifier);
                        xInstance.iChargeLevel = iChargeLevel;
                        xInstance.xTravelingEntity = xEnemy;
                        xInstance.xPlayer = xPlayer;
                        xInstance.xAttackPhaseEnemy.xStats.v2SideKnockbackOverride = v2KnockbackDir;
                        xInstance.xAttackPhaseEnemy.xStats.fKnockBack = 16f;
                        xInstance.xAttackPhaseEnemy.lxHitEntities.Add(xEnemy);
                        xInstance.xAttackPhaseEnemy.xStats.iBaseDamage = (int)(xAttackPhaseEnemy.xStats.iBaseDamage * 3 * xAttackPhaseEnemy.xStats.fDamageModifier);
                        // Both travel colliders reuse the layers of this smash's first collider
                        // and follow the carried enemy's transform.
                        xInstance.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xInstance.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers;
                        xInstance.xAttackPhaseEnemy.lxCurrentColliders[0].xMountTransform = xInstance.xTravelingEntity.xTransform;
                        if (iChargeLevel == 4)
                        {
                            xInstance.xAttackPhaseEnemy.xStats.bNonFatal = true;
                        }

                        // Hit effect by charge: SmashLv3 for 3, SmashLv4 for 4, Smash for any
                        // other level.
                        HitEffectMap.HitEffectEvent enHitEvent = HitEffectMap.HitEffectEvent.Smash;
                        if (iChargeLevel == 3)
                        {
                            enHitEvent = HitEffectMap.HitEffectEvent.SmashLv3;
                        }
                        else if (iChargeLevel == 4)
                        {
                            enHitEvent = HitEffectMap.HitEffectEvent.SmashLv4;
                        }
                        xInstance.xAttackPhaseEnemy.enEffectEvent = enHitEvent;

                        xInstance.colMoveCollider.ibitLayers = xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers;
                        xInstance.colMoveCollider.xMountTransform = xInstance.xTravelingEntity.xTransform;
                        // A sphere movement collider makes the ghost collider 2 units wider than
                        // the enemy's; other shapes keep its default radius.
                        if (xEnemy.xCollisionComponent.xMovementCollider is SphereCollider)
                        {
                            xInstance.colMoveCollider.fRadius = ((xEnemy.xCollisionComponent.xMovementCollider as SphereCollider).fRadius + 2f);
                        }
                        Program.game.xCollisionMaster.RegisterGhostCollider(xInstance.colMoveCollider);

                        xInstance.v2TravelDir = v2KnockbackDir;
                        xInstance.fSpeed = fSpeed;
                        xInstance.iSlowDownAfter = iTimeToSlowDown;
                    }
                }
                else if (xBaseStats.xOwner is SmashBall)
                {
                    if (!bSmashSoundPlayed)
                    {
                        bSmashSoundPlayed = true;
                        Program.game.xSoundSystem.PlayCue("Smash_Hit", xBaseStats.xOwner.xTransform.v2Pos);
                        Program.game._SoundSystem_SendSoundToClients(SoundSystem.SendableSound.Hit_TwoHandSmash, xBaseStats.xOwner.xTransform.v2Pos);
                    }

                    (xSpellOwner as PlayerEntity).CreateHitEffect(xAttackPhaseEnemy.enEffectEvent, xAttackPhaseEnemy.enEffectModifier, xAtColData.v2PointOfImpact, xBaseStats.xOwner);

                    SmashBall xBall = xBaseStats.xOwner as SmashBall;

                    Vector2 v2Dir = Vector2.Zero;

                    // A SmashBall gets the same facing flip and speed as an enemy, but no travel
                    // instance: the ball launches itself.
                    v2Dir = Utility.DirectionBetweenVectors(xTransform.v2Pos, xBall.xTransform.v2Pos);
                    if (xPlayer.xEntity.byAnimationDirection == 0 && v2Dir.Y > 0)
                    {
                        v2Dir.Y = v2Dir.Y * -1;
                    }
                    else if (xPlayer.xEntity.byAnimationDirection == 2 && v2Dir.Y < 0)
                    {
                        v2Dir.Y = v2Dir.Y * -1;
                    }
                    else if (xPlayer.xEntity.byAnimationDirection == 1 && v2Dir.X < 0)
                    {
                        v2Dir.X = v2Dir.X * -1;
                    }
                    else if (xPlayer.xEntity.byAnimationDirection == 3 && v2Dir.X > 0)
                    {
                        v2Dir.X = v2Dir.X * -1;
                    }

                    float fSpeed = Math.Min(9 + iChargeLevel, 9);
                    fSpeed *= (1f + xPlayer.xEntity.xBaseStats.fAttackSPDFactor) / 2f;

                    if (iChargeLevel >= 3)
                    {
                        CreateBonusEffect(xAtColData.v2PointOfImpact, Utility.Vector2ToRadiansReverse(v2Dir));
                    }

                    float fModifier = 1.25f;//to counter the increased pvp damage
                    // Ball damage is base times modifier times 1.25, truncated: 10 * 1 * 1.25 =
                    // 12.5 gives 12.
                    xBall.Launch(v2Dir, fSpeed, iChargeLevel, (xSpellOwner as PlayerEntity).byPlayerNumberOnServer, (int)(xAttackPhaseEnemy.xStats.iBaseDamage * xAttackPhaseEnemy.xStats.fDamageModifier * fModifier));
                }
            }
        }

        public override void OnDestroy()
        {
            if (xPlayer != null)
            {
                // Unsubscribes OnOwnerAttackHit from the player's AttackHit event, so a destroyed
                // instance receives no more hits.
                xPlayer.xEntity.AttackHit -= new PlayerEntity.OnAttackHitEvent(OnOwnerAttackHit);
            }
            // Both phases are null-checked, so OnDestroy works when they were never assigned.
            if (xAttackPhaseEnemy != null)
            {
                xAttackPhaseEnemy.UnregisterCurrent();
            }
            if (xAttackPhaseEnvironment != null)
            {
                xAttackPhaseEnvironment.UnregisterCurrent();
            }

            base.OnDestroy();
        }
    }

}

/*
 * Runs a ball that players launch up to three times, each launch dealing more damage, before it
 * explodes. SpawnBall creates the ball, and Setup builds its colliders and attack phases. Each
 * Launch arms the ball and sets its direction and speed, and Update then moves it every frame,
 * slows it down and eventually disarms it. OnMovementCollision, OnHitByAttack and OnAttackHit
 * change its direction when it bounces off walls, attacks, enemies and other balls. The server
 * keeps clients in step by sending numbered instructions, which OnNetworkInstruction applies, and
 * Destroy ends the ball with a circular explosion spell.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace SoG
{
    /// <summary>
    /// A dynamic environment entity whose state runs in a cycle: idle, launched and damaging,
    /// slowing and harmless, then relaunched or destroyed. Whether it is damaging is decided by
    /// bCanDamage, which switches both the collider used for movement and whether the attack phases
    /// stay registered.
    /// </summary>
    public class SmashBall : DynamicEnvironment
    {
        /// <summary>Animation IDs: 13 is played for every launch after the first.</summary>
        public static class AnimationHandles { public const ushort Spin = 13; }

        /// <summary>
        /// The player whose SpawnBall call created the ball. Attacks from this player's entity can
        /// knock the idle ball around (see OnHitByAttack).
        /// </summary>
        public PlayerView xBallOwner;
        /// <summary>
        /// The player behind the most recent Launch. Launch falls back to the main character if the
        /// lookup fails, and this player's crit stats and palette are used for hits.
        /// </summary>
        public PlayerView xSmashingPlayer;

        /// <summary>
        /// Hits enemies and dynamic environment. On non-clients its first collider has radius 14
        /// and is mounted on the ball; its hit list also stops the ball from hitting itself or the
        /// entity being carried by a travelling smash.
        /// </summary>
        public AttackPhase xAttackPhaseEnemy;
        /// <summary>
        /// Second attack phase, with a radius 12 collider that ignores flat colliders. It shares
        /// collider layers with the enemy phase.
        /// </summary>
        public AttackPhase xAttackPhaseEnvironment;
        /// <summary>
        /// Movement collider used while the ball is damaging. Once it stops damaging, the
        /// component's own movement collider is used instead (see the movement loop in Update).
        /// </summary>
        public SphereCollider colMoveCollider;

        /// <summary>
        /// Unit direction of travel. Collisions and hits overwrite it with a normal, a rotated
        /// direction or a direction away from an enemy.
        /// </summary>
        public Vector2 v2TravelDir = Vector2.Zero;
        public int iDistanceLeft;

        /// <summary>
        /// Distance moved per frame, split in Update into steps of at most 3 units.
        /// </summary>
        public float fSpeed = 5.0f;
        /// <summary>
        /// Passed on unchanged to the travel instances that carry enemies.
        /// </summary>
        public int iDamageAtCollide = 10;

        /// <summary>
        /// Smash level, from 1 to 4. It sets the damage multiplier, breaking power, hit effect and
        /// explosion offset, and at level 4 it enables carrying enemies and relaunching other
        /// balls.
        /// </summary>
        public int iChargeLevel = 1;
        /// <summary>
        /// Frames since the last Launch. Update treats 0 as the first frame after a launch, and
        /// OnMovementCollision ignores the first four frames.
        /// </summary>
        public int iExistTimer;

        /// <summary>
        /// Frames after a launch before speed starts to decay.
        /// </summary>
        public int iSlowDownAfter = 12;

        /// <summary>
        /// Launches used so far. When it equals afDamageModifiers.Length (3), the ball is on its
        /// last flight: a wall or a blocking enemy recalls it, and Launch refuses to fire it again.
        /// </summary>
        public int iHitNumber;
        public float[] afDamageModifiers;

        /// <summary>
        /// True from Launch until the speed drops below 0.5. While it is set, other balls cannot
        /// knock this one, and the server skips its periodic position updates.
        /// </summary>
        private bool bInSmash;
        /// <summary>
        /// Position the server reported through instruction 5. Vector2.Zero means no correction is
        /// pending, and Update glides the ball toward any other value.
        /// </summary>
        private Vector2 v2ReportedChillPos = Vector2.Zero;
        /// <summary>
        /// True while the ball can deal damage. SpawnBall clears it so a new ball starts harmless,
        /// and Launch sets it.
        /// </summary>
        private bool bCanDamage = true;

        public SmashBall() : base() { }

        /// <summary>
        /// Returns null, and does nothing else, when the owner number matches no player.
        /// </summary>
        public static SmashBall SpawnBall(
            ushort iID, Vector2 v2Position, int ibitColliderLayers, float fVirtualHeight, byte byOwnerPlayer)
        {
            PlayerView xPlayer =
                Program.game._Player_GetPlayerViewByNumber(byOwnerPlayer);

            if (xPlayer == null)
                return null;

            //Creating DynamicEnvironments is server-only EXCEPT for SmashBalls which the client can create
            //because they spawn based on a spell instance predictively
            DynamicEnvironmentCodex.bClientCreationEnabled = false;

            // The AddDynamicEnvironment call is wrapped by the client-creation flag, which is set
            // back to true once the entity exists.
            SmashBall xSmashBall = (SmashBall)
                Program.game._EntityMaster_AddDynamicEnvironment(iID,
                    DynamicEnvironmentCodex.ObjectTypes.SmashBall, v2Position, fVirtualHeight, ibitColliderLayers);

            //Set smash ball owner
            xSmashBall.xBallOwner = xPlayer;
            // The new ball moves on the owner's current collider layer, so it starts on the same
            // floor as the player.
            xSmashBall.colMoveCollider.ibitLayers = xPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
            xSmashBall.bCanDamage = false;

            DynamicEnvironmentCodex.bClientCreationEnabled = true;

            //Send the network-creation message to all clients. 
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // The server sends a creation message carrying the same arguments, in order, over
                // a reliable ordered channel. Clients therefore receive it after any earlier
                // messages on that channel.
                OutMessage xMessage = Program.game._Network_CreateMessage();
                xMessage.Write((byte)255);
                xMessage.Write((byte)25);

                xMessage.Write(iID);
                xMessage.Write(v2Position);
                xMessage.Write(ibitColliderLayers);
                xMessage.Write(fVirtualHeight);
                xMessage.Write(byOwnerPlayer);

                Program.game._Network_SendMessage(xMessage, SequenceChannel.DynamicAdvanced_13, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }

            // The owner keeps a list of its balls. Destroy removes the ball from this list again.
            if (xSmashBall != null)
                xPlayer.xEntity.lxSpawnedSmashBalls.Add(xSmashBall);

            return xSmashBall;
        }

        /// <summary>
        /// Puts an existing ball back at its first hit and moves it to a new place, layer and
        /// height, then tells the other side through instruction 4. OnNetworkInstruction sends that
        /// instruction back into this method.
        /// </summary>
        public void Relocate(Vector2 v2NewPosition, int ibitNewColliderLayer, float fNewVirtualHeight)
        {
            // Resetting first clears the hit count, so the relocated ball has all three launches
            // available again.
            Reset();

            this.xTransform.SetBoth(v2NewPosition);
            this.xCollisionComponent.ChangeColliderLayer(ibitNewColliderLayer);
            this.colMoveCollider.ibitLayers = ibitNewColliderLayer;
            this.xRenderComponent.fVirtualHeight = fNewVirtualHeight;

            this.SendNetworkInstruction(4, v2NewPosition.X, v2NewPosition.Y, ibitNewColliderLayer, fNewVirtualHeight);
        }

        /// <summary>
        /// Undoes the visual and hit-count changes made by Launch, showing animation 0 in white. It
        /// does not change speed, direction or the damage state.
        /// </summary>
        public void Reset()
        {
            iHitNumber = 0;
            this.xRenderComponent.cColor = Color.White;
            this.xRenderComponent.SwitchAnimation(0);
        }

        /// <summary>
        /// Runs once per frame. It links new launches to any active smash travel instances, lets
        /// speed decay after the delay, draws trails while the ball is damaging, moves the ball in
        /// steps of at most 3 units, and applies network position corrections.
        /// </summary>
        public override void Update()
        {
            // A destroyed ball does nothing more, even before it is removed.
            if (bToBeDestroyed)
                return;

            // Only on the first frame after a launch: the ball and each active smash travel
            // instance add each other to their hit lists, so neither damages the other.
            if(iExistTimer==0)
            {
                //Look for an attack instance and add a reference to the ball!
                foreach (ISpellInstance xInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                {
                    //Must be a travelling instance of smash
                    if (xInstance.enType == SpellCodex.SpellTypes._Skill_TwoHanded_Smash_TravelInstance)
                    {
                        //Add a reference
                        (((_Spells_SmashTravelInstance)xInstance)).xAttackPhaseEnemy.lxHitEntities.Add(this);
                        // Assumes each matching instance is a _Spells_SmashTravelInstance, since
                        // it is cast directly.
                        xAttackPhaseEnemy.lxHitEntities.Add(((_Spells_SmashTravelInstance)xInstance).xTravelingEntity);
                    }
                }
            }

            iExistTimer++;

            // Example with fSpeed 5 and the default delay of 12: the speed decays at frames 13 to
            // 16 (4.8, 4.608, 4.424, 4.247), and at frame 17 it is below 4.4, so the ball stops
            // damaging.
            if (iExistTimer > iSlowDownAfter)
            {
                // Disarming below 4.4 happens only once, because bCanDamage is cleared here. The
                // ball goes back to its normal movement collider and its enemy attack phase is
                // unregistered.
                if (fSpeed < 4.4f)
                {
                    if (bCanDamage)
                    {
                        Program.game.xCollisionMaster.UnregisterMovementCollider(colMoveCollider);
                        xCollisionComponent.xMovementCollider.bIsActive = true;
                        bCanDamage = false;

                        if (xAttackPhaseEnemy != null)
                            xAttackPhaseEnemy.UnregisterCurrent();

                        // If this was the ball's last flight, slowing below the threshold ends it.
                        if (iHitNumber == afDamageModifiers.Length)
                        {
                            Destroy();
                        }
                    }
                }

                // After the third launch the decay is skipped, so the ball keeps its speed until a
                // collision, a hit or the disarm check above stops it. Otherwise it loses 4% per
                // frame while damaging and 12% per frame once harmless.
                if (iHitNumber < afDamageModifiers.Length)
                {
                    if (bCanDamage)
                        fSpeed *= 0.96f;
                    else
                        fSpeed *= 0.88f;
                }

                // Below 0.5 the ball comes to a full stop and bInSmash clears, so other balls and
                // the owner's attacks can knock it again.
                if (fSpeed < 0.5f)
                {
                    bInSmash = false;
                    fSpeed = 0.0f;
                }
            }

            {
                // While the ball is damaging, it leaves a ghost image and three smoke puffs a
                // little behind its direction of travel every frame.
                if (bCanDamage)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent));

                    // On the last flight it also leaves an explosion effect every third frame.
                    if (iExistTimer % 3 == 0 && iHitNumber == afDamageModifiers.Length)
                    {
                        IEffect xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos - v2TravelDir*10 + new Vector2(-3 + Program.GetTheGame().randomInVisual.Next(7), -3 + Program.GetTheGame().randomInVisual.Next(7) + 5), SortedAnimated.SortedAnimatedEffects.ExplosionSmash, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        xEffect.xRenderComponent.v2OffsetRenderPos.Y -= 24; 
                    }

                    for (int i = 0; i < 3; i++)
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos - v2TravelDir * 10 + new Vector2(-3 + Program.GetTheGame().randomInVisual.Next(7), -3 + Program.GetTheGame().randomInVisual.Next(7) + 5 - 10), SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }
           
                // Example: at speed 7 the ball moves 3, then 3, then 1 units, with static
                // collisions checked after each step so it cannot pass through thin walls.
                float fMoveAmount = fSpeed;

                while (fMoveAmount > 0.0f)
                {
                    float fSingleMoveAmount = fMoveAmount;

                    if (fSingleMoveAmount > 3.0f)
                        fSingleMoveAmount = 3.0f;

                    xTransform.v2Pos += v2TravelDir * fSingleMoveAmount;
                    fMoveAmount -= fSingleMoveAmount;

                    // The collider checked depends on bCanDamage: colMoveCollider while damaging,
                    // the component's own movement collider once harmless.
                    Collider colMoveCollider = this.colMoveCollider;
                    if (!bCanDamage)
                        colMoveCollider = this.xCollisionComponent.xMovementCollider;

                    Program.game._CollisionMaster_HandleStaticCollisions_SingleCollider(colMoveCollider);
                }

                // The server and single-player send the position every 30 frames, but only when
                // the ball is not in a smash. Clients get it as instruction 5.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && !bInSmash && iExistTimer%30==0)
                    this.SendNetworkInstruction(5.0f, xTransform.v2Pos.X, xTransform.v2Pos.Y);

                // A correction from instruction 5 is applied 1 unit per frame. Within 1 unit the
                // ball snaps to the reported position and the correction is cleared.
                if (v2ReportedChillPos != Vector2.Zero)
                {
                    float fTotalReportedSpeed = 1.0f;
                    if (Vector2.Distance(v2ReportedChillPos, xTransform.v2Pos) < fTotalReportedSpeed)
                    {
                        xTransform.v2Pos = v2ReportedChillPos;
                        v2ReportedChillPos = Vector2.Zero;
                    }
                    else
                        xTransform.v2Pos += Utility.DirectionBetweenVectors(
                        xTransform.v2Pos, v2ReportedChillPos) * fTotalReportedSpeed;
                }

                // The server position always mirrors the local one after movement.
                xTransform.v2ServerPos = xTransform.v2Pos;
            }
        }

        /// <summary>
        /// Builds the two attack phases and the movement colliders. Attack colliders are created
        /// only when this instance is not a network client, which is why the non-client branches
        /// elsewhere can index lxCurrentColliders[0].
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            xRenderComponent.bReSortHeight = true;

            xAttackPhaseEnemy = new AttackPhase(this);
            xAttackPhaseEnvironment = new AttackPhase(this);
            xAttackPhaseEnvironment.xStats.bKnockBackOwner = xAttackPhaseEnemy.xStats.bKnockBackOwner = false;
            // Sphere collider of radius 8 centred on the ball, used for movement while the ball is
            // damaging.
            colMoveCollider = new SphereCollider(8, new Vector2(0, 0), xTransform, 10, this);
            colMoveCollider.bIsLarge = false;

            Program.game.xCollisionMaster.RegisterHitboxCollider(
                colMoveCollider, Collider.ColliderLayers.HeighDifferenceIntercept, false);
            Program.game.xCollisionMaster.RegisterHitboxCollider(
                xCollisionComponent.xMovementCollider, Collider.ColliderLayers.HeighDifferenceIntercept, false);

            // The component's movement collider is moved from the static colliders to the moving
            // ones, so it moves with the ball instead of acting as an obstacle.
            Program.game.xCollisionMaster.UnregisterStaticCollider(xCollisionComponent.xMovementCollider);
            Program.game.xCollisionMaster.RegisterMovementCollider(xCollisionComponent.xMovementCollider);

            SphereCollider xAttackPhaseCollider;

            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xAttackPhaseCollider = new SphereCollider(14, new Vector2(0, 0), xTransform, 0, this);
                xAttackPhaseCollider.xAttackPhase = xAttackPhaseEnemy;
                xAttackPhaseCollider.bIsLarge = false;

                xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
                xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                xAttackPhaseEnemy.lxCurrentColliders.Add(xAttackPhaseCollider);

                //Environment Attack
                xAttackPhaseCollider = new SphereCollider(12, new Vector2(0, 0), xTransform, 0, this);
                xAttackPhaseCollider.xAttackPhase = xAttackPhaseEnvironment;
                xAttackPhaseCollider.bCollideWithFlat = false;
                xAttackPhaseEnvironment.lxCurrentColliders.Add(xAttackPhaseCollider);
            }

            // Three entries, so the ball can be launched at most three times. Each launch's damage
            // is scaled by the entry at its hit index.
            this.afDamageModifiers = new float[] { 0.65f, 1.05f, 1.5f };
        }

        /// <summary>
        /// Ends the ball; bToBeDestroyed makes repeat calls do nothing. It plays an explosion,
        /// unregisters every collider, drops the ball from the owner's list and tells the other
        /// side with instruction 2. On non-clients it also spawns a circular explosion spell.
        /// </summary>
        public void Destroy()
        {
            if (bToBeDestroyed)
                return;

            Program.game.xSoundSystem.PlayCue("Explode2a", this.xTransform.v2Pos);

            xCollisionComponent.UnregisterAll();

            xAttackPhaseEnemy.UnregisterCurrent();
            xAttackPhaseEnvironment.UnregisterCurrent();

            IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionSmashBall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            // The explosion visual uses the ball's virtual height, so it shows on the same level
            // as the ball.
            xEffect.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
            
            bToBeDestroyed = true;
            Program.game.xCollisionMaster.UnregisterMovementCollider(colMoveCollider);

            if (xBallOwner != null)
                xBallOwner.xEntity.lxSpawnedSmashBalls.Remove(this);

            this.SendNetworkInstruction(2.0f);

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                float fRadius = 30;

                // The explosion belongs to the smashing player when there is one, otherwise to the
                // ball.
                IEntity xOwner = this;
                if (xSmashingPlayer != null)
                    xOwner = xSmashingPlayer.xEntity;

                _EnemySpells_ArbitraryCircularExplosion xExplosion = (_EnemySpells_ArbitraryCircularExplosion)
                    Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpell_ArbitraryCircularExplosion, xOwner, xTransform.v2Pos, false);

                // The spell's attack is unregistered before its stats and collider are changed,
                // and registered again at the end, so it is registered with the final layers,
                // radius and mount.
                xExplosion.xAttackPhasePlayer.UnregisterCurrent();
                // Example at level 4: damage modifier copied from the enemy phase, collider raised
                // by 6 + 2*4 = 14 units, radius 30 squashed to 0.8 vertically, active for 8
                // frames. Below level 4 the modifier stays at 1.
                xExplosion.iExistFor = 8;
                xExplosion.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers;
                xExplosion.xAttackPhasePlayer.xStats.iBreakingPower = 3;
                xExplosion.xAttackPhasePlayer.xStats.iBaseDamage = xAttackPhaseEnemy.xStats.iBaseDamage;
                xExplosion.xAttackPhasePlayer.xStats.fDamageModifier = 1;
                if (iChargeLevel == 4)
                    xExplosion.xAttackPhasePlayer.xStats.fDamageModifier = xAttackPhaseEnemy.xStats.fDamageModifier;
                xExplosion.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                xExplosion.xAttackPhasePlayer.xStats.fKnockBack = 30;
                xExplosion.xAttackPhasePlayer.lxCurrentColliders[0].xMountTransform = xTransform;
                xExplosion.xAttackPhasePlayer.lxCurrentColliders[0].xLocalTransform.v2Pos = new Vector2(0, -6 - 2 * iChargeLevel);
                ((SphereCollider)xExplosion.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = fRadius;
                ((SphereCollider)xExplosion.xAttackPhasePlayer.lxCurrentColliders[0]).SetWarp(new Vector2(1.0f, 0.8f));
                // The explosion hits enemies only, not players or neutrals.
                xExplosion.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Enemies);
                xExplosion.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Players);
                xExplosion.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Neutrals);

                // Entities the ball has already hit this flight are pre-added to the explosion's
                // hit list, so the explosion does not hit them again.
                foreach (IEntity xEnt in xAttackPhaseEnemy.lxHitEntities)
                    xExplosion.xAttackPhasePlayer.lxHitEntities.Add(xEnt);

                xExplosion.xAttackPhasePlayer.RegisterCurrent();
            }
        }

        /// <summary>
        /// Returns the ball itself, not the player who spawned or launched it.
        /// </summary>
        public override IEntity GetTrueOwner()
        {
            return this;
        }

        /// <summary>
        /// Starts one flight. It resets the timer and hit lists, switches to the ghost movement
        /// collider, sets damage from the smash level and the hit count, and uses up one hit.
        /// Clients get the same arguments through instruction 0 with base damage 0, and skip the
        /// damage setup.
        /// </summary>
        public void Launch(Vector2 v2Dir, float fSpeed, int iSmashLevel, byte bySmashingPlayer, int iBaseDamage)
        {
            // No more launches once all modifiers are used.
            if (iHitNumber >= afDamageModifiers.Length)
                return;

            iExistTimer = 0;
            bInSmash = true;
            xSmashingPlayer = Program.game._Player_GetPlayerViewByNumber(bySmashingPlayer);

            if (xSmashingPlayer == null)
                xSmashingPlayer = Program.game.xGameSessionData.xMainCharacter;

            iChargeLevel = iSmashLevel;

            this.fSpeed = fSpeed;
            v2TravelDir = v2Dir;

            //Hit entities
            xAttackPhaseEnemy.lxHitEntities.Clear();
            xAttackPhaseEnvironment.lxHitEntities.Clear();

            Program.game.xCollisionMaster.RegisterGhostCollider(colMoveCollider);
            xCollisionComponent.xMovementCollider.bIsActive = false;

            // Damage multiplier by level: 3, 3.3, 4 or 5. Levels outside 2 to 4 use 3.
            float fDamageModifier = 3;
            if (iChargeLevel == 2)
                fDamageModifier = 3.3f;
            else if (iChargeLevel == 3)
                fDamageModifier = 4;
            else if (iChargeLevel == 4)
                fDamageModifier = 5;

            iChargeLevel = iSmashLevel;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xAttackPhaseEnemy.xOwner = this;
                xAttackPhaseEnemy.xStats.v2SideKnockbackOverride = v2TravelDir;
                xAttackPhaseEnemy.xStats.fKnockBack = 30;
                // Breaking power is the level plus 1. Levels 1 and 2, with power 2 or 3, also get
                // a BreakingPower special effect of 1.0.
                xAttackPhaseEnemy.xStats.iBreakingPower = 1 + iChargeLevel;
                if (xAttackPhaseEnemy.xStats.iBreakingPower <= 3)
                    xAttackPhaseEnemy.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.BreakingPower]
                        = new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.BreakingPower, 1.0f);

                // The ball is put in its own hit list, since the enemy phase targets dynamic
                // environment.
                xAttackPhaseEnemy.lxHitEntities.Add(this);

                // Example: base 20, level 2, first launch: 20 * 3.3 * 0.65 = 42.9, truncated to
                // 42. The index is capped at the last modifier.
                int iDamage = (int)(iBaseDamage * fDamageModifier * afDamageModifiers[Math.Min(
                       afDamageModifiers.Length - 1, iHitNumber)]);

                // Crits follow the stats of the launching player.
                this.xBaseStats.iCritChanceBonus = xSmashingPlayer.xEntity.xBaseStats.iCritChanceBonus;
                this.xBaseStats.iCritDamageModifier = xSmashingPlayer.xEntity.xBaseStats.iCritDamageModifier;

                xAttackPhaseEnemy.xStats.iBaseDamage = iDamage;

                // Both attack colliders take the launching player's current collider layer.
                xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = xSmashingPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer;

                xAttackPhaseEnemy.lxCurrentColliders[0].xMountTransform = xTransform;

                //Re-register collider to force recalculation of AABB
                xAttackPhaseEnemy.RegisterCurrent();
                xAttackPhaseEnvironment.RegisterCurrent();
            }

            // Damage is switched on even on clients, where it controls trails and which movement
            // collider is used.
            bCanDamage = true;

            if (iChargeLevel == 4)
                xAttackPhaseEnemy.xStats.bNonFatal = true;

            HitEffectMap.HitEffectEvent enEffectEvent = HitEffectMap.HitEffectEvent.Smash;
            if (iChargeLevel == 3)
                enEffectEvent = HitEffectMap.HitEffectEvent.SmashLv3;
            else if (iChargeLevel == 4)
                enEffectEvent = HitEffectMap.HitEffectEvent.SmashLv4;
            
            xAttackPhaseEnemy.enEffectEvent = enEffectEvent;

            v2TravelDir = v2Dir;
            this.fSpeed = fSpeed;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // On the ball's last launch the attack radii grow by 2 and 4. The speed parameter,
                // scaled by 1.25, only affects the instruction sent below; this.fSpeed was already
                // set.
                if (iHitNumber == afDamageModifiers.Length - 1)
                {
                    fSpeed *= 1.25f;
                    ((SphereCollider)xAttackPhaseEnemy.lxCurrentColliders[0]).fRadius += 2;
                    ((SphereCollider)xAttackPhaseEnvironment.lxCurrentColliders[0]).fRadius += 4;
                }


                this.SendNetworkInstruction(0, xTransform.v2Pos.X, xTransform.v2Pos.Y, v2Dir.X, v2Dir.Y, fSpeed, iSmashLevel, bySmashingPlayer);
            }

            // A level 4 first launch skips the middle hit, so the next launch uses the 1.5
            // modifier and is the last.
            iHitNumber++;

            if (iHitNumber == 1 && iChargeLevel == 4)
                iHitNumber++;

            // The first launch shows animation 12, and every later launch shows Spin (13).
            if (iHitNumber == 1)
                xRenderComponent.SwitchAnimation(12);
            else
                xRenderComponent.SwitchAnimation(13);
        }

        /// <summary>
        /// A recalled ball explodes right away. Balls added to lxToRecall end up here.
        /// </summary>
        public override void Recall()
        {
            this.Destroy();
        }
        
        /// <summary>
        /// Bounces the ball off walls and entities by replacing its direction with the collision
        /// normal. On its last flight it is queued for recall instead.
        /// </summary>
        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            // Collisions in the first four frames after a launch are ignored.
            if (iExistTimer < 4)
                return;

            if (bToBeDestroyed)
                return;

            // Crates that still have hitboxes and need three or fewer hits are ignored, so the
            // ball keeps going.
            if (xCollisionData.xOtherEntity != null && xCollisionData.xOtherEntity is CrateArchetype)
            {
                CrateArchetype xAsCrate = (CrateArchetype)xCollisionData.xOtherEntity;
                if (xAsCrate.xCollisionComponent.lxHitboxColliders.Count > 0 && xAsCrate.iTimesToHitBeforeDestroy <= 3)
                    return;
            }

            if (iHitNumber == afDamageModifiers.Length)
            {
                Program.game.xEntityMaster.lxToRecall.Add(this);
            }

            v2TravelDir = xCollisionData.v2CollisionNormal;

            // The bounce sound plays only for a fast, damaging ball that still has launches left.
            if(bCanDamage && iHitNumber < afDamageModifiers.Length && fSpeed > 2.5f)
                Program.game.xSoundSystem.PlayCue("Spinsect_Wallbounce", this);
        }

        /// <summary>
        /// Lets attacks push an idle ball. The owner's own attacks push it away from the attacker,
        /// and other balls deflect it at 45 degrees. Attacks with the "smash" handle are ignored.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (xAtPhase.xStats.sAttackHandle == "smash")
                return;

            if (xAtPhase.xOwner != null && xAtPhase.xOwner.GetTrueOwner() == xBallOwner.xEntity && !xAtPhase.xStats.bIgnoreSmashBalls)
            {
                // Example: breaking power 2 gives speed 5. This applies only if it is faster than
                // the current speed and the ball is neither damaging nor in a smash.
                int iBreakingPower = xAtPhase.xStats.iBreakingPower;

                float fNewSpeed = 3.0f + iBreakingPower;
                if (fNewSpeed > fSpeed && !bCanDamage && !bInSmash)
                {
                    //Go flying using the dagger or spin attack
                    fSpeed = fNewSpeed;
                    v2TravelDir = Utility.Normalize(this.xTransform.v2Pos - xAtPhase.xOwner.xTransform.v2Pos);
                    this.SendNetworkInstruction(1, xTransform.v2Pos.X, xTransform.v2Pos.Y,
                        v2TravelDir.X, v2TravelDir.Y, fSpeed);
                }
            }
            else
            {
                // Any other attack does nothing unless its owner is another SmashBall.
                if (xAtPhase.xOwner is SmashBall)
                {
                    if (bInSmash)
                        return;

                    SmashBall xFlyBackInstigator = (SmashBall)xAtPhase.xOwner;

                    // Two choices: the other ball's direction turned by 45 degrees, or the
                    // opposite of that. The one whose endpoint from the other ball lies closer to
                    // this ball is picked.
                    Vector2 v2HitDir = Utility.RotateDirectionVector(xFlyBackInstigator.v2TravelDir, (float)(Math.PI / 4));
                    Vector2 v2AltDir = v2HitDir * -1;

                    //Check which fits best
                    Vector2 v2ChosenDir;
                    if (Vector2.Distance(xFlyBackInstigator.xTransform.v2Pos + v2HitDir,
                        this.xTransform.v2Pos) < Vector2.Distance(xFlyBackInstigator.xTransform.v2Pos + v2AltDir,
                        this.xTransform.v2Pos))
                            v2ChosenDir = v2HitDir;
                        else
                            v2ChosenDir = v2AltDir;

                    // The direction changes even when the speed check below fails and the ball
                    // keeps its current speed.
                    this.v2TravelDir = v2ChosenDir;

                    float fNewSpeed = 5.0f;
                    if (fNewSpeed > fSpeed && !bCanDamage && !bInSmash)
                    {
                        fSpeed = fNewSpeed;
                        this.SendNetworkInstruction(1, xTransform.v2Pos.X, xTransform.v2Pos.Y,
                            v2TravelDir.X, v2TravelDir.Y, fSpeed);
                    }
                }
            }
        }
            
        /// <summary>
        /// Runs on the server and in single-player when this ball's attack hits something. Against
        /// enemies it bounces off heavy ones, and at level 4 carries light ones in a travel
        /// instance. At level 4 it also relaunches other balls.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            if (bToBeDestroyed)
                return;

            if (xBaseStats != null)
            {
                if (xBaseStats.xOwner == null)
                    return;

                if (xBaseStats.xOwner is Enemy)
                {
                    // The four listed enemy types reverse the size rule. A listed enemy blocks the
                    // ball when it is Medium or smaller, and a listed enemy larger than Medium can
                    // be carried.
                    List<EnemyCodex.EnemyTypes> lBosses = new List<EnemyCodex.EnemyTypes>()
                    {
                        EnemyCodex.EnemyTypes.PyroPumpkin,
                        EnemyCodex.EnemyTypes.QueenBee, EnemyCodex.EnemyTypes.TimeTemple_Monkey, EnemyCodex.EnemyTypes.LivingPuzzleBlock
                    };
                    
                    // The ball bounces when the enemy blocks it by size or does not allow
                    // knockback.
                    if ((xBaseStats.enSize > BaseStats.BodySize.Medium && !lBosses.Contains(((Enemy)xBaseStats.xOwner).enType))
                        || (xBaseStats.enSize <= BaseStats.BodySize.Medium && lBosses.Contains(((Enemy)xBaseStats.xOwner).enType))
                        || !xBaseStats.bAllowKnockback)
                    {
                        if (iHitNumber == afDamageModifiers.Length)
                        {
                            Program.game.xEntityMaster.lxToRecall.Add(this);
                        }
                        else
                        {

                            // The ball bounces straight away from the enemy's centre and tells
                            // clients with instruction 3, which also plays the sound there.
                            v2TravelDir = Utility.DirectionBetweenVectors(xBaseStats.xOwner.xTransform.v2Pos, xTransform.v2Pos);
                            fSpeed *= 0.75f; //Lose a little bit of speed to make our destruction less acceleratory
                            this.SendNetworkInstruction(3, xTransform.v2Pos.X, xTransform.v2Pos.Y,
                                v2TravelDir.X, v2TravelDir.Y, fSpeed);
                            Program.game.xSoundSystem.PlayCue("Spinsect_Wallbounce", this);
                        }

                        // A level 4 hit is non-fatal. If the enemy survived such a hit, it takes
                        // one extra point of piercing damage.
                        if (xAttackPhaseEnemy.xStats.bNonFatal && xBaseStats.bSurvivedNonFatal)
                            Program.game._Enemy_TakeDamage((Enemy)xBaseStats.xOwner, 1,
                                (byte)BaseStats.DamageType.Piercing, xAttackPhaseEnemy);
                    }
                    else if (iChargeLevel == 4 && xBaseStats.xOwner is Enemy)
                    {
                        //Create hit effect
                        this.xSmashingPlayer.xEntity.CreateHitEffect(
                            xAttackPhaseEnemy.enEffectEvent, xAttackPhaseEnemy.enEffectModifier, xAtColData.v2PointOfImpact, xBaseStats.xOwner);

                        // From here the ball is at level 4 and hit an enemy that can be carried.
                        Enemy xEnemy = (Enemy)xBaseStats.xOwner;
                        Vector2 v2Dir = Vector2.Zero;
                        v2Dir = Utility.DirectionBetweenVectors(xTransform.v2Pos, xEnemy.xTransform.v2Pos);

                        //Remove travel instances already carrying this enemy
                        foreach (ISpellInstance xInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                        {
                            // Any older travel instance carrying this enemy is destroyed, so only
                            // the new one moves it.
                            if (xInstance is _Spells_SmashTravelInstance && ((_Spells_SmashTravelInstance)xInstance).xTravelingEntity == xEnemy)
                                xInstance.bToBeDestroyed = true;
                        }

                        int iSlowDownAfter = 0;

                        // At level 4 this is min(13, 9) = 9.
                        float fSpeed = Math.Min(9 + iChargeLevel, 9);

                        // Example at level 4: 8 frames before slowing. Small enemies get 9, Large
                        // 6 and Huge 4.
                        iSlowDownAfter = iChargeLevel * 2;
                        if (xEnemy.xBaseStats.enSize == BaseStats.BodySize.Small)
                            iSlowDownAfter++;
                        else if (xEnemy.xBaseStats.enSize == BaseStats.BodySize.Large)
                            iSlowDownAfter -= 2;
                        else if (xEnemy.xBaseStats.enSize == BaseStats.BodySize.Huge)
                            iSlowDownAfter -= 4;

                        // The travel instance is added without the ball's own settings, which are
                        // filled in below.
                        _Spells_SmashTravelInstance xNewBall = (_Spells_SmashTravelInstance)
                            Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Skill_TwoHanded_Smash_TravelInstance,
                            this.xSmashingPlayer.xEntity, this.xTransform.v2Pos, true,
                            xSmashingPlayer.xEntity.byPlayerNumberOnServer,
                            0f, xEnemy.iID, v2Dir.X, v2Dir.Y, iSlowDownAfter, fSpeed,
                            xEnemy.xTransform.v2Pos.X, xEnemy.xTransform.v2Pos.Y);

                        xEnemy.iHitEffect = 0;
                        xEnemy.xRenderComponent.SwitchAnimation((ushort)(40000 + xEnemy.byAnimationDirection));

                        xNewBall.iDamageAtCollide = iDamageAtCollide;
                        xNewBall.iChargeLevel = iChargeLevel;
                        xNewBall.xTravelingEntity = xEnemy;
                        xNewBall.xPlayer = xSmashingPlayer;

                        // The new instance inherits the hit list of any attack phase override, so
                        // already hit entities are not hit again.
                        if (xAtColData.xAttackPhaseOverride != null)
                        {
                            xNewBall.xAttackPhaseEnemy.lxHitEntities.Add(xAtColData.xAttackPhaseOverride.xOwner);

                            for (int i = 0; i < xAtColData.xAttackPhaseOverride.lxHitEntities.Count; i++)
                                xNewBall.xAttackPhaseEnemy.lxHitEntities.Add(xAtColData.xAttackPhaseOverride.lxHitEntities[i]);
                        }

                        if (iChargeLevel == 4)
                            xNewBall.xAttackPhaseEnemy.xStats.bNonFatal = true;

                        xNewBall.xAttackPhaseEnemy.xStats.v2SideKnockbackOverride = v2Dir;
                        xNewBall.xAttackPhaseEnemy.xStats.fKnockBack = 16;
                        xNewBall.xAttackPhaseEnemy.lxHitEntities.Add(xEnemy);
                        xNewBall.xAttackPhaseEnemy.xStats.iBaseDamage = xAttackPhaseEnemy.xStats.iBaseDamage;

                        xNewBall.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers
                            = xNewBall.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers
                            = xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers;

                        // The instance's attack and movement colliders are mounted on the carried
                        // enemy, so they move with it.
                        xNewBall.xAttackPhaseEnemy.lxCurrentColliders[0].xMountTransform = xNewBall.xTravelingEntity.xTransform;
                        xNewBall.xAttackPhaseEnemy.enEffectEvent = HitEffectMap.HitEffectEvent.Smash;

                        xNewBall.colMoveCollider.ibitLayers = xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers;
                        xNewBall.colMoveCollider.xMountTransform = xNewBall.xTravelingEntity.xTransform;

                        // The movement collider is 2 units wider than the enemy's own sphere
                        // collider, if it has one.
                        if (xEnemy.xCollisionComponent.xMovementCollider is SphereCollider)
                            xNewBall.colMoveCollider.fRadius = ((SphereCollider)xEnemy.xCollisionComponent.xMovementCollider).fRadius + 2;

                        Program.game.xCollisionMaster.RegisterGhostCollider(xNewBall.colMoveCollider);

                        xNewBall.v2TravelDir = v2Dir;
                        xNewBall.fSpeed = fSpeed;
                        xNewBall.iSlowDownAfter = iSlowDownAfter;
                    }

                    // Every enemy hit shows a wall-hit effect at the enemy, coloured with the
                    // smashing player's palette.
                    SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                        xBaseStats.xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_SmashOnHitWall01,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent(xSmashingPlayer, xEffect.xRenderComponent.AsAnimated());
                }
                else
                {
                    if (xBaseStats.xOwner is SmashBall)
                    {
                        // Only a level 4 ball relaunches another ball it hits.
                        if (iChargeLevel < 4)
                            return;

                        SmashBall xCollidingBall = (SmashBall)xBaseStats.xOwner;

                        // A ball already in a smash is left alone, and so is any hit on this
                        // ball's first frame.
                        if (xCollidingBall.bInSmash || iExistTimer == 0)
                            return;

                        //Create hit effect
                        this.xSmashingPlayer.xEntity.CreateHitEffect(
                            xAttackPhaseEnemy.enEffectEvent, xAttackPhaseEnemy.enEffectModifier, xAtColData.v2PointOfImpact, xBaseStats.xOwner);

                        Vector2 v2Dir = Vector2.Zero;
                        v2Dir = Utility.DirectionBetweenVectors(xTransform.v2Pos, xCollidingBall.xTransform.v2Pos);
                        float fSpeed = Math.Min(9 + iChargeLevel, 9);

                        // The other ball is launched one level lower, at speed 9, away from this
                        // ball, with this ball's enemy-phase base damage as the base.
                        xCollidingBall.Launch(v2Dir, fSpeed, iChargeLevel - 1, xSmashingPlayer.xEntity.byPlayerNumberOnServer, xAttackPhaseEnemy.xStats.iBaseDamage);
                    }
                }

            }
        }

        /// <summary>
        /// Applies the other side's instructions. p_af[0] selects the action: 0 launch, 1 redirect,
        /// 2 destroy, 3 enemy bounce with sound, 4 relocate, 5 position correction. The remaining
        /// entries follow the order used by the matching sender in this class.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
            {
                xTransform.SetBoth(new Vector2(p_af[1], p_af[2]));
                // Base damage 0 is passed because clients skip the damage setup in Launch.
                this.Launch(new Vector2(p_af[3], p_af[4]), p_af[5], (int)p_af[6], (byte)p_af[7], 0);
                return;
            }

            if (p_af[0] == 1)
            {
                xTransform.SetBoth(new Vector2(p_af[1], p_af[2]));

                v2TravelDir = new Vector2(p_af[3], p_af[4]);
                this.fSpeed = p_af[5];

                return;
            }

            if (p_af[0] == 2)
            {
                this.Destroy();
                return;
            }

            if (p_af[0] == 3)
            {
                xTransform.SetBoth(new Vector2(p_af[1], p_af[2]));

                v2TravelDir = new Vector2(p_af[3], p_af[4]);
                this.fSpeed = p_af[5];

                Program.game.xSoundSystem.PlayCue("Spinsect_Wallbounce", this);

                return;
            }

            if (p_af[0] == 4)
            {
                this.Relocate(new Vector2(p_af[1], p_af[2]), (int)p_af[3], p_af[4]);
            }

            if (p_af[0] == 5)
            {
                Vector2 v2Pos = new Vector2(p_af[1], p_af[2]);

                // Reports within 1 unit are ignored. Larger gaps are corrected gradually by
                // Update.
                if(Vector2.Distance(v2Pos, xTransform.v2Pos) > 1.0f)
                    v2ReportedChillPos = v2Pos;
            }
        }
    }
}

/*
 * Moves a struck enemy along a straight line, frame by frame, and decides what happens when it
 * meets obstacles or other enemies. Init resolves the owning player and the enemy from the init
 * floats, places the enemy and registers a ghost movement collider. Update then pushes the enemy
 * in steps of at most 3 units, slows it after iSlowDownAfter frames and ends the instance when it
 * stalls. OnMovementCollision handles static obstacles, and InstructionsFromServer lets clients
 * follow server redirects. OnAttackHit handles the travelling phase striking things; at charge
 * level 4 it launches the struck enemy as a new instance. OnDestroy unregisters the phase and
 * collider and moves the enemy out of its smash animation.
 */
namespace SoG
{
    using Microsoft.Xna.Framework;
    using System;
    using System.Linq;

    public class _Spells_SmashTravelInstance : ISpellInstance
    {
        /// <summary>
        /// Player whose palette colors the impact effects; set in Init from the player number and
        /// copied into chained instances.
        /// </summary>
        public PlayerView xPlayer;
        /// <summary>
        /// The entity being moved; Update assumes it was resolved by Init or set by the instance
        /// that spawned this one.
        /// </summary>
        public WorldActor xTravelingEntity;
        public Vector2 v2TravelDir = Vector2.Zero;

        /// <summary>
        /// Attack phase carried by the travelling entity. Its hit list holds entities it must not
        /// strike. It is registered on frame 3 and unregistered once damage stops or the instance
        /// ends.
        /// </summary>
        public AttackPhase xAttackPhaseEnemy;
        public AttackPhase xAttackPhaseEnvironment;

        /// <summary>
        /// Units moved per Update; reduced only after iSlowDownAfter frames.
        /// </summary>
        public float fSpeed = 5f;

        /// <summary>
        /// Base damage for obstacle impacts and non-entity hits, scaled by the phase's damage
        /// modifier.
        /// </summary>
        public int iDamageAtCollide = 10;
        /// <summary>
        /// Only level 4 chains into another enemy, and chained instances get one level less.
        /// </summary>
        public int iChargeLevel = 1;

        public int iDistanceLeft;
        public int iExistTimer;

        /// <summary>
        /// Frame count after which deceleration starts.
        /// </summary>
        public int iSlowDownAfter = 12;
        /// <summary>
        /// Cleared once speed first falls below 4.4 after slowdown. This stops the trail effects,
        /// switches a smashball to the faster decay and unregisters the attack phase.
        /// </summary>
        bool bCanDamage = true;

        /// <summary>
        /// Ghost collider mounted on the travelling entity, 2 units wider than its movement sphere,
        /// used for the static collision passes in Update.
        /// </summary>
        public SphereCollider colMoveCollider;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // Init floats come in the order OnAttackHit passes them: player number, a mode value
            // where 0 means an enemy, enemy id, direction X and Y, slow-down frame, speed, then
            // start X and Y.
            xPlayer = Program.game._Player_GetPlayerViewByNumber((byte)p_afInitFloats[0], true);
            if (p_afInitFloats[1] == 0)
            {
                // An enemy id no longer in the enemy table destroys the instance before anything
                // is set up.
                if (Program.game.dixEnemyList.ContainsKey((ushort)p_afInitFloats[2]))
                {
                    xTravelingEntity = Program.game.dixEnemyList[(ushort)p_afInitFloats[2]];
                }
                else
                {
                    bToBeDestroyed = true;
                    return;
                }
                v2TravelDir = new Vector2(p_afInitFloats[3], p_afInitFloats[4]);
                iSlowDownAfter = (int)p_afInitFloats[5];
                fSpeed = p_afInitFloats[6];

                // Snaps the entity's transform to the start point sent in the init floats.
                xTravelingEntity.xTransform.Both = new Vector2(p_afInitFloats[7], p_afInitFloats[8]);

                // Layers 29, 30 and 31 set what the mover collides with.
                colMoveCollider.ibitLayers = Utility.CreateIntMask(new int[] { 30, 31, 29 });

                colMoveCollider.xMountTransform = xTravelingEntity.xTransform;
                if (xTravelingEntity.xCollisionComponent.xMovementCollider is SphereCollider)
                {
                    colMoveCollider.fRadius = (xTravelingEntity.xCollisionComponent.xMovementCollider as SphereCollider).fRadius + 2f;
                }

                Program.game.xCollisionMaster.RegisterGhostCollider(colMoveCollider);
            }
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

            // On the first frame, this instance and every other smash traveller or SmashBall add
            // each other's entities to their enemy phases' hit lists, so objects smashed together
            // do not strike each other.
            if (iExistTimer == 0)
            {
                foreach (ISpellInstance sp in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                {
                    if (sp != this && sp.enType == SpellCodex.SpellTypes._Skill_TwoHanded_Smash_TravelInstance)
                    {
                        (sp as _Spells_SmashTravelInstance).xAttackPhaseEnemy.lxHitEntities.Add(this.xTravelingEntity);
                        xAttackPhaseEnemy.lxHitEntities.Add((sp as _Spells_SmashTravelInstance).xTravelingEntity);
                    }
                }

                foreach (DynamicEnvironment dye in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                {
                    if (dye.enType == DynamicEnvironmentCodex.ObjectTypes.SmashBall)
                    {
                        (dye as SmashBall).xAttackPhaseEnemy.lxHitEntities.Add(this.xTravelingEntity);
                        xAttackPhaseEnemy.lxHitEntities.Add(dye);
                    }
                }
            }

            iExistTimer++;

            // The enemy phase becomes active on the server only from the third update; clients
            // never register it.
            if (iExistTimer == 3 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (xAttackPhaseEnemy != null)
                {
                    xAttackPhaseEnemy.RegisterCurrent();
                }
            }

            if (iExistTimer > iSlowDownAfter)
            {
                // The first time speed falls below 4.4 after slowdown, damage ends. An enemy
                // flagged bSurvivedNonFatal then takes 1 more damage and the instance ends. At
                // speed 9 with 0.88 decay this happens on the sixth slowed frame (9 → 7.92 → 6.97
                // → 6.13 → 5.40 → 4.75 → 4.18).
                if (fSpeed < 4.4f && bCanDamage)
                {
                    if (xTravelingEntity.xBaseStats.bSurvivedNonFatal && xTravelingEntity is Enemy)
                    {
                        Program.game._Enemy_TakeDamage(xTravelingEntity as Enemy, 1, 4, xAttackPhaseEnemy);
                        bToBeDestroyed = true;
                    }

                    bCanDamage = false;

                    if (xAttackPhaseEnemy != null)
                    {
                        xAttackPhaseEnemy.UnregisterCurrent();
                    }
                }

                // A smashball that can still damage loses 4% speed per frame and keeps rolling
                // longer; everything else loses 12%.
                if (xTravelingEntity.sTag == "smashball" && bCanDamage)
                {
                    fSpeed *= 0.96f;
                }
                else
                {
                    fSpeed *= 0.88f;
                }

                // Below 0.5 the move ends; from speed 9 at 0.88 per frame that takes 23 slowed
                // frames (9 × 0.88^23 ≈ 0.48).
                if (fSpeed < 0.5f)
                {
                    bToBeDestroyed = true;
                }
            }

            if (bCanDamage)
            {
                // While damaging, enemies leave a ghost image and three puffs of ground smoke 10
                // units behind them, jittered by up to 3 units.
                if (xTravelingEntity is Enemy)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTravelingEntity.xTransform.v2Pos, (xTravelingEntity as Enemy).xRenderComponent));
                }

                for (int i = 0; i < 3; i++)
                {
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTravelingEntity.xTransform.v2Pos - (this.v2TravelDir * 10f) + new Vector2(-3 + (float)Program.GetTheGame().randomInVisual.Next(7), -3 + (float)Program.GetTheGame().randomInVisual.Next(7) + 5f), SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }
            }

            // Moves in slices of at most 3 units with a static collision pass after each, so
            // collisions are checked along the path rather than only at its end; speed 7 moves 3,
            // 3, then 1.
            float fMoveDistLeft = fSpeed;
            while (fMoveDistLeft > 0)
            {
                float amount = fMoveDistLeft;
                if (amount > 3)
                {
                    amount = 3;
                }
                xTravelingEntity.xTransform.v2Pos += v2TravelDir * amount;
                fMoveDistLeft -= amount;

                Collider c = colMoveCollider;
                Program.game._CollisionMaster_HandleStaticCollisions_SingleCollider(c);
            }
            // The server position is set to the final position each frame.
            xTravelingEntity.xTransform.v2ServerPos = xTravelingEntity.xTransform.v2Pos;
        }

        public override void UpdatePosition()
        {

        }

        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            // Collisions before the fourth update, or after destruction is pending, are ignored.
            if (iExistTimer < 4)
            {
                return;
            }

            if (bToBeDestroyed)
            {
                return;
            }

            // Dynamic environment objects do not stop the travel.
            if (xCollisionData.xOtherEntity != null && xCollisionData.xOtherEntity is DynamicEnvironment)
            {
                return;
            }

            // Clients end the travel at once and play only the shake and impact effect; damage is
            // applied in the server branch below.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                bToBeDestroyed = true;
                if (xTravelingEntity is Enemy)
                {
                    Enemy en = xTravelingEntity as Enemy;

                    if (Program.game.xCamera.recViewRec.Contains(Utility.Vector2ToPoint(xTravelingEntity.xTransform.v2Pos)))
                    {
                        // Shake is 5 plus 15 per step of the BodySize enum value, and only when
                        // the enemy is inside the camera view.
                        Program.game.xCamera.SetShake(5 + ((int)en.xBaseStats.enSize * 15));
                    }


                    SortedAnimated am = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTravelingEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_SmashOnHitWall01, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent(xPlayer, am.xRenderComponent.AsAnimated());
                }

                return;
            }

            // A smashball bounces instead of stopping, taking the collision normal as its new
            // direction.
            if (xTravelingEntity.sTag == "smashball")
            {
                this.v2TravelDir = xCollisionData.v2CollisionNormal;
                return;
            }

            if (xTravelingEntity is Enemy)
            {
                Enemy en = xTravelingEntity as Enemy;

                // Obstacle impacts double the scaled damage before defense reduction, twice what a
                // non-entity hit in OnAttackHit deals. For example, 10 base at modifier 1.5 gives
                // 15, then 30 before defense.
                int dmg = iDamageAtCollide;
                dmg = (int)(dmg * Program.game._AttackStats_GetDamageModifier(xAttackPhaseEnemy, en.xBaseStats));

                Program.game._Enemy_TakeArbitraryDamage(en, Program.game._AttackStats_CalculateDefenseReduction(dmg * 2, en.xBaseStats, 0f, false, false), 0, xAttackPhaseEnemy);

                if (Program.game.xCamera.recViewRec.Contains(Utility.Vector2ToPoint(xTravelingEntity.xTransform.v2Pos)))
                {
                    Program.game.xCamera.SetShake(5 + ((int)en.xBaseStats.enSize * 15));
                }

                SortedAnimated am = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTravelingEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_SmashOnHitWall01, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent(xPlayer, am.xRenderComponent.AsAnimated());

                bToBeDestroyed = true;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // Instruction 0 carries a start point and a new direction. The client keeps its
                // travelled distance but places the entity on the new line: start (0,0), direction
                // (1,0) and entity at (3,4) give distance 5 and position (5,0).
                Vector2 v2Start = new Vector2(afParams[0], afParams[1]);
                Vector2 v2Dir = new Vector2(afParams[2], afParams[3]);

                float dist = Vector2.Distance(xTravelingEntity.xTransform.v2Pos, v2Start);

                v2Start += v2Dir * dist;

                xTravelingEntity.xTransform.SetBoth(v2Start);
                this.xTransform.SetBoth(v2Start);
                this.v2TravelDir = v2Dir;
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Hit reactions run only on the server; clients follow through instruction 0 and their
            // own collisions.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            if (bToBeDestroyed)
            {
                return;
            }

            // A hit with no stats or owner ends the travel; a travelling enemy takes the scaled
            // damage without the doubling used for obstacle impacts.
            if (xBaseStats == null || xBaseStats.xOwner == null)
            {
                bToBeDestroyed = true;

                if (xTravelingEntity is Enemy)
                {
                    Enemy en = xTravelingEntity as Enemy;

                    int dmg = iDamageAtCollide;
                    dmg = (int)(dmg * Program.game._AttackStats_GetDamageModifier(xAttackPhaseEnemy, en.xBaseStats));

                    Program.game._Enemy_TakeArbitraryDamage(en, Program.game._AttackStats_CalculateDefenseReduction(dmg, en.xBaseStats, 0f, false, false), 0, xAttackPhaseEnemy);

                    if (Program.game.xCamera.recViewRec.Contains(Utility.Vector2ToPoint(xTravelingEntity.xTransform.v2Pos)))
                    {
                        Program.game.xCamera.SetShake(5 + ((int)en.xBaseStats.enSize * 15));
                    }

                    return;
                }
            }
            else if (xBaseStats.xOwner is Enemy)
            {
                // A larger enemy turns the travel straight away from itself, and clients are sent
                // the current position and new direction.
                if (xBaseStats.enSize > xTravelingEntity.xBaseStats.enSize)
                {
                    v2TravelDir = Utility.DirectionBetweenVectors(xBaseStats.xOwner.xTransform.v2Pos, xTravelingEntity.xTransform.v2Pos);
                    SendClientInstruction(0, xTravelingEntity.xTransform.v2Pos.X, xTravelingEntity.xTransform.v2Pos.Y, v2TravelDir.X, v2TravelDir.Y);
                }
                else if (this.iChargeLevel == 4 && xBaseStats.xOwner is Enemy)
                {
                    (this.xSpellOwner as PlayerEntity).CreateHitEffect(xAttackPhaseEnemy.enEffectEvent, xAttackPhaseEnemy.enEffectModifier, xAtColData.v2PointOfImpact, xBaseStats.xOwner);

                    // At charge level 4, an enemy that is not larger is launched as its own travel
                    // instance along the line from this instance to it. Any travel already moving
                    // that enemy is ended first, so only one instance moves it.
                    Enemy en = xBaseStats.xOwner as Enemy;
                    Vector2 v2Dir = Vector2.Zero;
                    v2Dir = Utility.DirectionBetweenVectors(xTransform.v2Pos, en.xTransform.v2Pos);

                    foreach (ISpellInstance insp in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                    {
                        if (insp is _Spells_SmashTravelInstance && (insp as _Spells_SmashTravelInstance).xTravelingEntity == en)
                        {
                            insp.bToBeDestroyed = true;
                        }
                    }

                    // Slow-down frames are charge level × 2, then +1 for Small, −2 for Large and
                    // −4 for Huge bodies: charge 4 on a Large enemy gives 8 − 2 = 6.
                    int iTimer = 0;

                    // Only charge level 4 reaches here, giving Min(13, 9) = 9.
                    float fSpeed = System.Math.Min(9f + iChargeLevel, 9f);
                    iTimer = iChargeLevel * 2;
                    if (en.xBaseStats.enSize == BaseStats.BodySize.Small)
                    {
                        iTimer += 1;
                    }

                    if (en.xBaseStats.enSize == BaseStats.BodySize.Large)
                    {
                        iTimer -= 2;
                    }

                    if (en.xBaseStats.enSize == BaseStats.BodySize.Huge)
                    {
                        iTimer -= 4;
                    }

                    // Spawned with init floats in the order Init reads them; fields are then set
                    // directly so the chained instance mirrors this one.
                    _Spells_SmashTravelInstance xTravel = Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Skill_TwoHanded_Smash_TravelInstance, xSpellOwner, xTransform.v2Pos, true, xPlayer.xEntity.byPlayerNumberOnServer, 0f, en.iID, v2Dir.X, v2Dir.Y, iTimer, fSpeed, en.xTransform.v2Pos.X, en.xTransform.v2Pos.Y) as _Spells_SmashTravelInstance;
                    en.iHitEffect = 0;

                    // Switches the enemy to animation 40000 plus its facing direction; OnDestroy
                    // moves enemies still in that range to the id 4 higher.
                    en.xRenderComponent.SwitchAnimation((ushort)(40000 + en.byAnimationDirection));

                    xTravel.iDamageAtCollide = this.iDamageAtCollide;
                    // One charge level lower, so a chained instance cannot chain again.
                    xTravel.iChargeLevel = this.iChargeLevel - 1;
                    xTravel.xTravelingEntity = en;
                    xTravel.xPlayer = this.xPlayer;

                    // The new phase skips the attacker, everything the attacking phase already
                    // struck, and the launched enemy itself.
                    if (xAtColData.xAttackPhaseOverride != null)
                    {
                        xTravel.xAttackPhaseEnemy.lxHitEntities.Add(xAtColData.xAttackPhaseOverride.xOwner);
                        for (int i = 0; i < xAtColData.xAttackPhaseOverride.lxHitEntities.Count; i++)
                        {
                            xTravel.xAttackPhaseEnemy.lxHitEntities.Add(xAtColData.xAttackPhaseOverride.lxHitEntities[i]);
                        }
                    }

                    if (iChargeLevel == 4)
                    {
                        // Marks the chained phase non-fatal.
                        xTravel.xAttackPhaseEnemy.xStats.bNonFatal = true;
                    }

                    // Knockback follows the launch direction with strength 16.
                    xTravel.xAttackPhaseEnemy.xStats.v2SideKnockbackOverride = v2Dir;
                    xTravel.xAttackPhaseEnemy.xStats.fKnockBack = 16f;

                    xTravel.xAttackPhaseEnemy.lxHitEntities.Add(en);
                    xTravel.xAttackPhaseEnemy.xStats.iBaseDamage = xAttackPhaseEnemy.xStats.iBaseDamage;

                    // The chained phases and the mover collider take this phase's collision layers
                    // and mount on the launched enemy.
                    xTravel.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xTravel.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers;
                    xTravel.xAttackPhaseEnemy.lxCurrentColliders[0].xMountTransform = xTravel.xTravelingEntity.xTransform;
                    xTravel.xAttackPhaseEnemy.enEffectEvent = HitEffectMap.HitEffectEvent.Smash;

                    xTravel.colMoveCollider.ibitLayers = this.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers;
                    xTravel.colMoveCollider.xMountTransform = xTravel.xTravelingEntity.xTransform;
                    // Mover radius is the enemy's sphere radius plus 2, as in Init.
                    if (en.xCollisionComponent.xMovementCollider is SphereCollider)
                    {
                        xTravel.colMoveCollider.fRadius = (en.xCollisionComponent.xMovementCollider as SphereCollider).fRadius + 2f;
                    }

                    Program.game.xCollisionMaster.RegisterGhostCollider(xTravel.colMoveCollider);

                    xTravel.v2TravelDir = v2Dir;
                    xTravel.fSpeed = fSpeed;
                    xTravel.iSlowDownAfter = iTimer;
                }

                {
                    // Every hit on an enemy owner plays the impact effect at that enemy, tinted
                    // with the player's palette.
                    SortedAnimated am = Program.game._EffectMaster_AddEffect(new SortedAnimated(xBaseStats.xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_SmashOnHitWall01, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent(xPlayer, am.xRenderComponent.AsAnimated());
                }

            }
        }

        public override void OnDestroy()
        {
            // Unregistering both the phase and the mover collider removes this traveller from
            // collision checks.
            if (xAttackPhaseEnemy != null)
            {
                xAttackPhaseEnemy.UnregisterCurrent();
            }

            if (colMoveCollider != null)
            {
                Program.game.xCollisionMaster.UnregisterCollider(colMoveCollider);
            }

            // A surviving enemy still in animations 40000 to 40003, as Utility.IsWithinRange
            // checks it, is moved to the id 4 higher for its direction.
            if (xTravelingEntity is Enemy && (xTravelingEntity as Enemy).xBaseStats.iHP > 0)
            {
                ushort anim = (xTravelingEntity as Enemy).xRenderComponent.iActiveAnimation;
                if (Utility.IsWithinRange(anim, 40000, 40000 + 3))
                {
                    (xTravelingEntity as Enemy).xRenderComponent.SwitchAnimation((ushort)(40000 + 4 + (xTravelingEntity as Enemy).byAnimationDirection));
                }
            }

            base.OnDestroy();
        }
    }
}

/*
 * A summoned plant that stays in place, attacks nearby enemies and expires when its life runs out.
 * Init reads its height, charge level and owner; SetInfo then derives cooldown, damage, hit radius
 * and lifetime from the charge level and skill level. Each Update counts down the plant's life,
 * kills it on timeout or when the owner dies, and dispatches by charge level: levels 1–2 swing at
 * close enemies, level 3 shoots seeds, and level 4 only tracks its entourage. Animation events
 * time the actual hits, seed launches and teleport moves, so behaviour depends on the animation
 * indices staying in step with the code.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Spells_PlantInstance : ISummonInstance
    {
        public Vector2 v2Direction = Vector2.Zero;

        private float fMaximumAllowedLocalDistance = 10f;
        public float fVelocity = 3f;

        public Vector2 v2AmbientWantDirection = Vector2.Zero;
        public Vector2 v2AmbientTravelDirection = Vector2.Zero;

        public float fMaxVelocityAtDistance = 120f;
        public float fDistanceAtMove = 15f;

        /// <summary>
        /// Ranges over 1–4 and picks the behaviour branch, the animation set and the SetInfo
        /// tuning.
        /// </summary>
        public int iChargeLevel = 1;
        /// <summary>
        /// Minimum number of iExistTimer ticks between attacks.
        /// </summary>
        public int iCooldown = 60;
        public int iExistTimer = 0;
        public int iToLive = 7 * 60;

        /// <summary>
        /// Counts down once per Bronze update while positive; -1 means no countdown is running.
        /// </summary>
        public int iRemoveAPCountDown = -1;

        /// <summary>
        /// Starts far in the past so the first attack is allowed at once: with a cooldown of 60,
        /// -300 + 60 is already below the first tick of 1.
        /// </summary>
        public int iCounterAtLastAttack = -(5 * 60);

        public List<_Spells_PlantInstance> lxEntourage = new List<_Spells_PlantInstance>();

        /// <summary>
        /// Collider layer bits that the plant's targets and seeds must overlap.
        /// </summary>
        public int iBitCurrentLayer;

        /// <summary>
        /// Vector2.Zero stands for "no teleport pending" in both fields, so a target at exactly
        /// (0,0) cannot be told apart from none.
        /// </summary>
        public Vector2 v2TeleportWhenAble = Vector2.Zero;
        public Vector2 v2GoingToTeleport = Vector2.Zero;

        public int iOwnerMATK;
        public int iSpellLvl;

        public Vector2 v2KnaskDirection;

        public StaticRenderComponent xShadowComponent;

        public IEntity xOverrideTarget;

        public AttackPhase xAttackPhaseEnemy;

        public bool bDying;
        /// <summary>
        /// Animation offset for the charge level (0, 5, 10 or 17), added to the base index for
        /// attack (3, 4) and death (2) animations.
        /// </summary>
        public ushort iAnimPlus;

        /// <summary>
        /// Set by the Silver branch and consumed by Recall, which fires one seed at it and clears
        /// it.
        /// </summary>
        public WorldActor xShootTarget;
        /// <summary>
        /// Guards Empower so its bonuses apply only once, and switches Update to the empowered
        /// lifetime rule.
        /// </summary>
        public bool bEmpowered;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // Float 0 is the render height and float 1 the charge level.
            xRenderComponent.fVirtualHeight = p_afInitFloats[0];
            iChargeLevel = (int)p_afInitFloats[1];

            if (iChargeLevel == 3)
            {
                xRenderComponent.SwitchAnimation(10, Animation.CancelOptions.IgnoreIfPlaying);
                iAnimPlus = 10;
            }


            // The owner's player ID follows in the message; an ID not in the player table leaves
            // xSpellOwner unchanged.
            long lPlayerID = msg.ReadInt64();

            if (Program.GetTheGame().dixPlayers.ContainsKey(lPlayerID))
            {
                xSpellOwner = Program.GetTheGame().dixPlayers[lPlayerID].xEntity;
            }
        }

        //One time settings that are dependent on charge level, are also used by Gold for default settings.
        public void SetInfo()
        {
            iCooldown = 70 - iSpellLvl * 2;
            if (iChargeLevel == 3) iCooldown = 200 - iSpellLvl * 4;

            // Part of the cooldown that cast speed saves is converted into a shorter attack
            // cooldown. For example, a cooldown of 50 and a cast factor of 1.25 save 50 − 40 = 10;
            // if the spell variable were 50 percent, the cooldown would become 45.
            float fCSPDConversionToAPD = iCooldown - (iCooldown / ((PlayerEntity)xSpellOwner).xBaseStats.fCastSPDFactor);
            fCSPDConversionToAPD *= SpellVariable.Get(SpellVariable.Handle.Spells_SummonPlant_CSPDConvertedToASPDInPCT) / 100f;
            iCooldown = (int)(iCooldown - fCSPDConversionToAPD);

            xAttackPhaseEnemy.xStats.iBaseDamage = (int)(iOwnerMATK * 1.00f) + iSpellLvl;
            xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Earth;
            xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Magical;
            xAttackPhaseEnemy.xStats.enAttackCategory = AttackStats.Category.Summon;

            float fLifeFactor = 1.0f;
            if (xSpellOwner is PlayerEntity && ((PlayerEntity)xSpellOwner).Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.LordOfTerra))
                fLifeFactor += 0.25f;

            // Base lifetime of 220 ticks; the charge-level blocks below replace or extend it.
            iToLive = 20 * 11;
            // Levels 1 and 2 get a wider melee reach on both colliders; level 3 gets a smaller
            // widening below, and level 4 keeps the default.
            if (iChargeLevel <= 2)
            {
                ((SphereCollider)xAttackPhaseEnemy.lxCurrentColliders[0]).fRadius += 8;
                ((SphereCollider)xAttackPhaseEnemy.lxCurrentColliders[1]).fRadius += 8;
            }

            if (iChargeLevel == 2)
            {
                iAnimPlus = 5;
                xRenderComponent.SwitchAnimation(5, Animation.CancelOptions.IgnoreIfPlaying);
                // Level 2 lives half again as long: 220 + 110 = 330.
                iToLive += iToLive / 2;
            }

            if (iChargeLevel == 3)
            {
                xAttackPhaseEnemy.xStats.iBaseDamage = (int)(iOwnerMATK * 0.55f) + iSpellLvl;
                // Level 3 attacks far more often for less damage: at skill 10, 160 / 6 truncates
                // to 26 ticks at 55% MATK.
                iCooldown = iCooldown / 6;
                iToLive = 20 * 20;
                iAnimPlus = 10;
                xRenderComponent.SwitchAnimation(10, Animation.CancelOptions.IgnoreIfPlaying);

                ((SphereCollider)xAttackPhaseEnemy.lxCurrentColliders[0]).fRadius += 3;
                ((SphereCollider)xAttackPhaseEnemy.lxCurrentColliders[1]).fRadius += 3;
            }

            if (iChargeLevel == 4)
            {
                // int.MaxValue makes level 4 effectively endless; the < 100000 guard below keeps
                // the life factor from scaling it.
                iToLive = int.MaxValue;
                iAnimPlus = 17;
                xRenderComponent.SwitchAnimation(17, Animation.CancelOptions.IgnoreIfPlaying);
            }

            if (iToLive < 100000)
                iToLive = (int)(iToLive * fLifeFactor);
        }


        public void TeleportTo(Vector2 v2Target)
        {
            // Clears any queued teleport, stores the destination and plays the charge level's exit
            // animation (base + 2). The move itself happens in OnAnimationCallback; receivers
            // replay the call through instruction 1.
            v2TeleportWhenAble = Vector2.Zero;
            v2GoingToTeleport = v2Target;

            if (iChargeLevel == 1)
                xRenderComponent.SwitchAnimation(2);
            else if (iChargeLevel == 2)
                xRenderComponent.SwitchAnimation(7);
            else if (iChargeLevel == 3)
                xRenderComponent.SwitchAnimation(12);
            else if (iChargeLevel == 4)
                xRenderComponent.SwitchAnimation(19);

            SendClientInstruction(1, v2Target.X, v2Target.Y);
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Event value 0 ends the exit animation. Kill plays the same animation index as
            // TeleportTo, so with a teleport pending the plant moves and returns to its base
            // animation; with none pending it is destroyed.
            if (xIns.xEvent.afAlterableValues[0] == 0f)
            {
                if (v2GoingToTeleport == Vector2.Zero)
                {
                    bToBeDestroyed = true;
                    return;
                }

                xTransform.v2Pos = xTransform.v2ServerPos = v2GoingToTeleport;
                v2GoingToTeleport = Vector2.Zero;

                if (iChargeLevel == 1)
                    xRenderComponent.SwitchAnimation(0);
                else if (iChargeLevel == 2)
                    xRenderComponent.SwitchAnimation(5);
                else if (iChargeLevel == 3)
                    xRenderComponent.SwitchAnimation(10);
                else if (iChargeLevel == 4)
                    xRenderComponent.SwitchAnimation(17);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1f && Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Values 1–3 act only off the client role. Value 1 opens the melee hit; animations
                // 3 and 8 are the left-facing swings for levels 1 and 2, so the colliders move to
                // the left side, otherwise to the right.
                xAttackPhaseEnemy.RegisterCurrent();
                if (xRenderComponent.iActiveAnimation == 3 || xRenderComponent.iActiveAnimation == 8)
                {
                    xAttackPhaseEnemy.lxCurrentColliders[0].xLocalTransform.v2Pos = new Vector2(-10f, -6f);
                    xAttackPhaseEnemy.lxCurrentColliders[1].xLocalTransform.v2Pos = new Vector2(-10f, 9f);
                }
                else
                {
                    xAttackPhaseEnemy.lxCurrentColliders[0].xLocalTransform.v2Pos = new Vector2(10f, -5f);
                    xAttackPhaseEnemy.lxCurrentColliders[1].xLocalTransform.v2Pos = new Vector2(10f, 9f);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2f && Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Clearing the hit list lets the next swing hit the same enemies again.
                xAttackPhaseEnemy.UnregisterCurrent();
                xAttackPhaseEnemy.lxHitEntities.Clear();
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3f && Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Value 3 queues the plant for Recall, which launches the pending seed.
                Program.game.xEntityMaster.lxToRecall.Add(this);
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 1)
            {
                TeleportTo(new Vector2(afParams[0], afParams[1]));
            }
        }

        public override void ClientUpdate()
        {
            if (xSpellOwner != null)
                xRenderComponent.fAlpha = ((PlayerEntity)xSpellOwner).xRenderComponent.fAlpha;
        }

        /// <summary>
        /// Launches one seed projectile at xShootTarget from a point offset by facing: direction 0
        /// offsets up (0,-5), 1 right (10,0), 3 left (-10,0), and anything else down (0,5). The
        /// seed copies the plant's layer bits and base damage, hits enemies (and players under
        /// PvP), and is destroyed after 60 ticks.
        /// </summary>
        public override void Recall()
        {
            if (xShootTarget != null)
            {
                float fSeedSpeed = 5f;
                float fSeedAceleration = 1f;
                int iSeedLife = 1 * 60;

                Vector2 v2SeedOffset = new Vector2(0, 5);
                if (xRenderComponent.GetCurrentAnimation().byAnimationDirection == 0)
                    v2SeedOffset = new Vector2(0, -5f);
                else if (xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1)
                    v2SeedOffset = new Vector2(10f, 0);
                else if (xRenderComponent.GetCurrentAnimation().byAnimationDirection == 3)
                    v2SeedOffset = new Vector2(-10f, 0);

                Vector2 v2SeedDirection = Utility.Normalize((xShootTarget.xTransform.v2Pos) - (xTransform.v2Pos + v2SeedOffset));
                Utility.ConvertV2DirectionToClosestAnimationDirection(v2SeedDirection);

                _Spells_PlantInstance_SeedShot xSeed = (_Spells_PlantInstance_SeedShot)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Magic_Earth_SummonPlant_SeedShot, this, xTransform.v2Pos + v2SeedOffset, true, fSeedSpeed, fSeedAceleration, v2SeedDirection.X, v2SeedDirection.Y);

                xSeed.xSpellOwner = xSpellOwner;
                xSeed.fVelocity = fSeedSpeed;
                xSeed.v2Direction = v2SeedDirection;


                ((SphereCollider)xSeed.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3;
                xSeed.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = iBitCurrentLayer;
                xSeed.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Enemies);
                if (Program.game.xGameSessionData.bPvPEnabled) xSeed.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                xSeed.xAttackPhasePlayer.xStats.fKnockBack = 20f;
                xSeed.xAttackPhasePlayer.xStats.iBaseDamage = xAttackPhaseEnemy.xStats.iBaseDamage;
                xSeed.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
                xSeed.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Magical;
                xSeed.xAttackPhasePlayer.xStats.enAttackCategory = AttackStats.Category.Summon;
                xSeed.xAttackPhasePlayer.xStats.bIsProjectile = true;
                xSeed.xAttackPhasePlayer.xStats.iBreakingPower = -1;
                xSeed.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2SeedDirection;
                xSeed.iDestroyAt = iSeedLife;
                xSeed.fAcceleration = fSeedAceleration;

                xSeed.xAttackPhasePlayer.xStats.fArmorPenetration =
                    SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level3);

                xSeed.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                xSeed.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);

                // Clearing the target lets UpdateSilver pick a new one after the next cooldown.
                xShootTarget = null;
            }
        }

        public override void OnGameStateInterrupt(StateMaster.StateInterruptReason byInterruptType)
        {
            if (byInterruptType == StateMaster.StateInterruptReason.SaveAndQuit)
            {
                // On save-and-quit, leaves a death-smoke effect at the plant's spot; its animation
                // index is the charge level minus 1.
                SortedAnimated xSmoke = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Earth_PlantDeath, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xSmoke.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(this.iChargeLevel - 1));
            }
        }

        public void Kill()
        {
            // bDying stops further Update processing, and the melee hitbox is withdrawn at once.
            bDying = true;
            xRenderComponent.SwitchAnimation((ushort)(2 + iAnimPlus), Animation.CancelOptions.IgnoreIfPlaying);
            xAttackPhaseEnemy.UnregisterCurrent();
        }

        public void Empower()
        {
            if (bEmpowered)
                return;

            // For example, a 25% leader bonus turns a cooldown of 40 into 40 / 1.25 = 32. Endless
            // (level 4) lifetimes are not scaled.
            iCooldown = (int)(iCooldown / (1.0f +
                (SpellVariable.Get(SpellVariable.Handle.Spells_SummonPlant_LeaderASPDIncrease) / 100f)));

            if (iToLive < 100000)
                iToLive = (int)(iToLive * (1.0f +
                    (SpellVariable.Get(SpellVariable.Handle.Spells_SummonPlant_LeaderLifeProlongWholePct) / 100f)));

            bEmpowered = true;
        }

        public void UpdateBronze()
        {
            Game1 xGame = Program.GetTheGame();

            // Withdraws the hitbox when the countdown reaches zero and clears hits so later swings
            // count again.
            if (iRemoveAPCountDown > 0)
            {
                iRemoveAPCountDown--;
                if (iRemoveAPCountDown == 0)
                {
                    xAttackPhaseEnemy.UnregisterCurrent();
                    xAttackPhaseEnemy.lxHitEntities.Clear();
                }
            }

            // A queued teleport takes priority over attacking but waits until the current
            // animation can be cancelled.
            if (v2TeleportWhenAble != Vector2.Zero && xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                TeleportTo(v2TeleportWhenAble);
                return;
            }

            float fDist = Vector2.Distance(this.xTransform.v2Pos, xSpellOwner.xTransform.v2Pos);

            // The plant holds still while passive or while its player owner is not fully
            // targetable.
            bool bIsImmobilized = bPassive || (xSpellOwner.enEntityType == IEntity.EntityType.Player && ((PlayerEntity)xSpellOwner).enTargetable != PlayerEntity.Targetable.Full);

            // Uses a strict comparison, so with a cooldown of 50 and a last attack at tick 100 the
            // next swing can start at tick 151.
            if (!bIsImmobilized && !bPassive && (iCounterAtLastAttack + iCooldown < iExistTimer))
            {
                float fHitRange = 27;

                Enemy xClosestEnemy = xGame._Enemies_GetClosestEnemyByDistanceToHitbox(this.xTransform.v2Pos, fHitRange, xAttackPhaseEnemy.lxCurrentColliders[0], null);
                // Skips enemies that share no collider layer bit with the owner, and skips
                // chickens.
                if (xClosestEnemy != null && (xClosestEnemy.xCollisionComponent.ibitCurrentColliderLayer & ((PlayerEntity)xSpellOwner).xCollisionComponent.ibitCurrentColliderLayer) != 0 && xClosestEnemy.enType != EnemyCodex.EnemyTypes.Chicken)
                {
                    xOverrideTarget = xClosestEnemy;
                    Vector2 v2OT;
                    if (xOverrideTarget.enEntityType == IEntity.EntityType.Enemy)
                    {
                        // An enemy whose first hitbox rejects the plant's collider cancels this
                        // tick's attack.
                        if (!((Enemy)xOverrideTarget).xCollisionComponent.lxHitboxColliders[0].ComparePrerequisites(xAttackPhaseEnemy.lxCurrentColliders[0]))
                        {
                            xOverrideTarget = null;
                            return;
                        }

                        v2OT = ((Enemy)xOverrideTarget).xCollisionComponent.GetClosestPositionToHitbox(this.xTransform.v2Pos);
                    }
                    else
                        v2OT = ((PlayerEntity)xOverrideTarget).xCollisionComponent.GetClosestPositionToHitbox(this.xTransform.v2Pos);

                    float fHitboxRange = Vector2.Distance(v2OT, this.xTransform.v2Pos);
                    if (fHitboxRange < fHitRange)
                    {
                        // Faces right (animation 4 + offset) when the enemy lies to the right,
                        // otherwise left (3 + offset). The hit itself opens only when the
                        // animation raises event 1.
                        bool bFlip = xOverrideTarget.xTransform.v2Pos.X > xTransform.v2Pos.X;

                        if (bFlip)
                            xRenderComponent.SwitchAnimation((ushort)(4 + iAnimPlus), Animation.CancelOptions.IgnoreIfPlaying);
                        else
                            xRenderComponent.SwitchAnimation((ushort)(3 + iAnimPlus), Animation.CancelOptions.IgnoreIfPlaying);

                        iCounterAtLastAttack = iExistTimer;
                        xOverrideTarget = null;
                    }
                }
            }
        }

        public void UpdateSilver()
        {
            Game1 xGame = Program.GetTheGame();

            if (v2TeleportWhenAble != Vector2.Zero && xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                TeleportTo(v2TeleportWhenAble);
                return;
            }

            // Unlike Bronze, this check is inclusive, so the shot is ready exactly when the
            // cooldown has elapsed.
            if (iExistTimer >= iCounterAtLastAttack + iCooldown)
            {
                if (xShootTarget == null)
                {
                    float fRange = SpellVariable.Get(SpellVariable.Handle.Spells_SummonPlant_SilverChargeRange);
                    List<Enemy> lxEnemies = xGame._Enemies_GetEnemiesByDistanceToHitbox(this.xTransform.v2Pos, fRange, true);
                    // Stepping i back after RemoveAt keeps the loop from skipping the element that
                    // shifts into the removed slot.
                    for (int i = 0; i < lxEnemies.Count; i++)
                    {
                        if (lxEnemies[i].enType == EnemyCodex.EnemyTypes.Chicken || !Utility.BitLayerOverlap(iBitCurrentLayer, lxEnemies[i].xCollisionComponent.ibitCurrentColliderLayer))
                        {
                            lxEnemies.RemoveAt(i);
                            i--;
                        }
                    }

                    // The target is drawn at random from the qualifying enemies; an empty list
                    // leaves the plant idle this tick.
                    if (lxEnemies.Count > 0)
                        xShootTarget = lxEnemies[CAS.RandomInLogic.Next(lxEnemies.Count)];
                }

                if (xShootTarget != null)
                {
                    iCounterAtLastAttack = iExistTimer;

                    Vector2 v2C = Utility.Normalize(xShootTarget.xTransform.v2Pos - this.xTransform.v2Pos);

                    byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2C);

                    // Directional shoot animations start at index 13; the seed is launched later,
                    // from Recall after event 3.
                    xRenderComponent.SwitchAnimation((ushort)(byDir + 13));
                }
            }
        }

        public void UpdateGold()
        {
            // Removes entourage members flagged for destruction, stepping i back after each
            // removal so none are skipped.
            for (int i = 0; i < lxEntourage.Count; i++)
            {
                if (lxEntourage[i].bToBeDestroyed)
                {
                    lxEntourage.RemoveAt(i);
                    i--;
                }
            }

            if (v2TeleportWhenAble != Vector2.Zero && xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                TeleportTo(v2TeleportWhenAble);
            }
        }

        public override void Update()
        {
            // Nothing ticks while a teleport is under way or while the level's base animation (0,
            // 5, 10 or 17) plays, so neither the timers nor the life count advance then.
            if (v2GoingToTeleport != Vector2.Zero)
                return;

            if (xRenderComponent.iActiveAnimation == 0 || xRenderComponent.iActiveAnimation == 5 || xRenderComponent.iActiveAnimation == 10 || xRenderComponent.iActiveAnimation == 17)
                return;

            if (bDying)
                return;

            if (xSpellOwner != null)
                xRenderComponent.fAlpha = ((PlayerEntity)xSpellOwner).xRenderComponent.fAlpha;

            iExistTimer++;
            // Life drains every tick within a cooldown window after an attack (or, once empowered,
            // after iExistTimer passes 1.27 × iToLive); otherwise it drains only on ticks where
            // iExistTimer % 5 is 0 or 3. An idle plant with 220 life therefore lasts about 550
            // ticks.
            if ((iCounterAtLastAttack > iExistTimer - iCooldown && !bEmpowered) || (bEmpowered && iExistTimer > iToLive * 1.27f)) //After attacking, or going into life limbo until owner uses spell
                iToLive--;
            else
                if (iExistTimer % 5 == 0 || iExistTimer % 5 == 3) iToLive--;

            // Timeout death waits for a move-cancellable animation, whereas the owner's death
            // below kills at once.
            if (iToLive < 0 && xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                this.Kill();
                return;
            }

            if (((PlayerEntity)xSpellOwner).Owner.xViewStats.bIsDead)
            {
                this.Kill();
                return;
            }


            if (iChargeLevel <= 2)
                UpdateBronze();
            else if (iChargeLevel == 3)
                UpdateSilver();
            else
                UpdateGold();

            // Keeps the server position equal to the local one, so UpdatePosition on this side has
            // nothing to chase.
            xTransform.v2ServerPos = this.xTransform.v2Pos;
        }

        public override void UpdatePosition()
        {
            // Moves the local position toward the server position. It snaps within 1.05 × velocity
            // (3.15 units), steps 3 when closer than 10, snaps when farther than 400, and
            // otherwise steps 3.75. The computed direction is used only when the two positions
            // differ, and the whole step is skipped while a smooth push is active.
            v2Direction = Vector2.Normalize(xTransform.v2ServerPos - xTransform.v2Pos);
            if (xTransform.v2ServerPos != xTransform.v2Pos && xTransform.v2SmoothPush == Vector2.Zero)
            {
                float fDist = Vector2.Distance(xTransform.v2ServerPos, xTransform.v2Pos);
                if (fDist <= fVelocity * 1.05f)
                {
                    xTransform.v2Pos = xTransform.v2ServerPos;
                }
                else if (fDist < fMaximumAllowedLocalDistance)
                {
                    xTransform.v2Pos += v2Direction * fVelocity;
                }
                else if (fDist > 400)
                {
                    xTransform.v2Pos = xTransform.v2ServerPos;
                }
                else
                {
                    xTransform.v2Pos += v2Direction * fVelocity * 1.25f;
                }
            }

            xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (iChargeLevel >= 2 && !xBaseStats.bSlowImmunity)
            {
                // From charge level 2 up, a hit slows targets that are not immune, with a duration
                // of 120 and a value of 0.75 − 0.075 × iPowerLevel; for example, power level 2
                // gives 0.6.
                xBaseStats.AddPercentageMoveSpeedDeBuff(new BaseStats.BuffFloat(120, 0.75f - iPowerLevel * 0.075f), false);
            }
        }

        public override void OnDestroy()
        {
            // The shadow is registered separately from the main render component, so it is
            // unregistered here before base cleanup.
            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xShadowComponent);
            base.OnDestroy();
        }
    }
}

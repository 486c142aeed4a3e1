/*
 * Runs a multi-hit skill. It gathers a capped set of enemies near the player once, then lands a
 * series of slashes on randomly chosen ones from that set, following a frame schedule. Update
 * drives the skill: the first active frame gathers targets, scales damage and makes the opening
 * slash, later frames advance iExistTimer and call DoSlash whenever a slash is due, and CanSlash
 * drops targets that have become invalid. Each slash either deals damage inside DoSlash or, for
 * the strongest finisher, queues this instance for Recall, which spawns a circular explosion.
 * Images are drawn through CreateImage and mirrored to clients by numbered instructions that
 * InstructionsFromServer replays, since the client copy does no per-frame work of its own.
 */
namespace SoG
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Collections.Generic;

    public class _Skills_SpiritSlashInstance : ISpellInstance
    {
        /// <summary>
        /// Skill level; Update sets the target cap from it as 3 + 2 × iLevel, so level 1 allows at
        /// most 5 targets and level 3 at most 9.
        /// </summary>
        public int iLevel = 1;
        /// <summary>
        /// Attack speed divisor for the slash schedule and the pause before the last slash; values
        /// above 1 shorten them, e.g. 2 halves the 10-frame first delay to 5.
        /// </summary>
        public float fASPDFactor = 1f;
        public PlayerView xPlayer;
        public Vector2 v2Dir;
        /// <summary>
        /// Counts active frames. It stays 0 until the opening frame has gathered targets, does not
        /// advance while iPause runs, and once it passes 120 the instance ends.
        /// </summary>
        public int iExistTimer;
        /// <summary>
        /// Damage per slash. It is rescaled once by target count on the opening frame and
        /// multiplied by 4 for a power level 3 finisher, and Recall's explosion deals five times
        /// its value at that moment.
        /// </summary>
        public int iBaseDamage;
        /// <summary>
        /// Slashes still to come after the opening one; it is decremented before each scheduled
        /// DoSlash, so reaching 0 marks the finisher.
        /// </summary>
        public int iSlashes;
        public int iRange;
        /// <summary>
        /// While left at Vector2.Zero, the player's position is the gathering center; any other
        /// value replaces it.
        /// </summary>
        public Vector2 v2OverrideOrigin = Vector2.Zero;
        /// <summary>
        /// Frames to freeze the whole schedule; while it is above zero Update only counts it down,
        /// so iExistTimer and every later slash shift back.
        /// </summary>
        private int iPause;
        /// <summary>
        /// Slashes made so far; while it is 0, DoSlash aims the image from the player straight at
        /// the target.
        /// </summary>
        private int iSlashesDone;
        /// <summary>
        /// Finisher target position stored by DoSlash and used by Recall as the explosion center.
        /// </summary>
        private Vector2 v2ExplosionPos;
        public AttackPhase xAttackPhase;
        /// <summary>
        /// Candidates gathered on the opening frame; DoSlash removes entries that fail CanSlash,
        /// and the instance ends when the list empties.
        /// </summary>
        public List<WorldActor> lxTargetsHit;
        /// <summary>
        /// Target of the explosion finisher; when it is set, Recall gives the explosion collider
        /// that target's current layer bits.
        /// </summary>
        private WorldActor xTargetForExplosion;

        /// <summary>
        /// Reads nothing from the message or the floats, so the client copy acts only on later
        /// instructions.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
        }

        /// <summary>
        /// Empty: the client copy never schedules slashes itself and only reacts to
        /// InstructionsFromServer.
        /// </summary>
        public override void ClientUpdate()
        {
        }

        /// <summary>
        /// DoSlash adds this instance to lxToRecall for a power level 4 finisher; this builds that
        /// finisher's explosion at the stored position under the spell owner.
        /// </summary>
        public override void Recall()
        {
            _EnemySpells_ArbitraryCircularExplosion explosion = (_EnemySpells_ArbitraryCircularExplosion) Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_ArbitraryCircularExplosion, this.xSpellOwner, this.v2ExplosionPos, false, new float[0]);
            // The layer list is cleared and refilled so the explosion tests only the Enemies and
            // DynamicEnvironment layers.
            explosion.xAttackPhasePlayer.lenLayers.Clear();
            explosion.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Enemies);
            explosion.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            explosion.iDelay = 0x12;
            // The explosion becomes a physical skill hit at five times the current per-slash
            // damage (e.g. 40 per slash gives 200), with knockback 30, breaking power 5, level 4
            // armor penetration and a 37 radius.
            explosion.xAttackPhasePlayer.xStats.iBreakingPower = 5;
            explosion.xAttackPhasePlayer.xStats.iBaseDamage = this.iBaseDamage * 5;
            explosion.xAttackPhasePlayer.xStats.fKnockBack = 30f;
            explosion.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            explosion.xAttackPhasePlayer.xStats.enAttackCategory = AttackStats.Category.Skill;
            explosion.xAttackPhasePlayer.xStats.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level4);
            (explosion.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 37f;
            // Crit bonuses are copied from this skill's attack phase, the same fields DoSlash uses
            // for its own crit rolls.
            explosion.xAttackPhasePlayer.xStats.fBonusCritMultiplier = this.xAttackPhase.xStats.fBonusCritMultiplier;
            explosion.xAttackPhasePlayer.xStats.iBonusCritFlat = this.xAttackPhase.xStats.iBonusCritFlat;
            // With a recorded target, the collider's layer bits are replaced by that target's
            // current layer bits.
            if (this.xTargetForExplosion != null)
            {
                explosion.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xTargetForExplosion.xCollisionComponent.ibitCurrentColliderLayer;
            }
        }

        /// <summary>
        /// Replays what the sending side issued. Instruction 0 redraws a slash image from seven
        /// floats in the order DoSlash writes them, 1 marks this copy for removal as sent from
        /// OnDestroy, and 2 shows the miss effect at a point raised by the given virtual height.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                this.CreateImage(new Vector2(afParams[0], afParams[1]), new Vector2(afParams[2], afParams[3]), new Vector2(afParams[4], afParams[5]), (int) afParams[6]);
            }
            else if (byInstructionID == 1)
            {
                this.bToBeDestroyed = true;
            }
            else if (byInstructionID == 2)
            {
                Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(afParams[0], afParams[1]), SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_SpiritSlash_CloneWat, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight += afParams[2];
            }
        }

        /// <summary>
        /// Per frame it waits out iPause, gathers targets on the first active frame, then advances
        /// iExistTimer and fires slashes on schedule until they run out, the player is missing or
        /// dead, or 120 frames pass.
        /// </summary>
        public override void Update()
        {
            if (!this.bToBeDestroyed)
            {
                if (this.iPause > 0)
                {
                    this.iPause--;
                }
                else
                {
                    if (this.iExistTimer == 0)
                    {
                        // Target cap and search center; e.g. iLevel 2 allows 7 targets.
                        int iMaxTargets = 3 + (this.iLevel * 2);
                        float fRange = this.iRange;
                        Vector2 v2Position = this.xPlayer.xEntity.xTransform.v2Pos;
                        if (this.v2OverrideOrigin != Vector2.Zero)
                        {
                            v2Position = this.v2OverrideOrigin;
                        }
                        // Coarse candidates within fRange; the sphere built below, carrying the
                        // player's layer bits, then does the exact hitbox tests.
                        List<Enemy> lxEnemies = Program.game._Enemies_GetEnemiesByDistanceToHitbox(v2Position, fRange, true);
                        this.lxTargetsHit = new List<WorldActor>();
                        List<Enemy.EnemyPart> lxAdditionalEnemyParts = Program.game.xEntityMaster.lxAdditionalEnemyParts;
                        SphereCollider checkcollider = new SphereCollider(fRange, v2Position, 0f, this);
                        checkcollider.ibitLayers = this.xPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
                        checkcollider.bIsLarge = false;
                        // Extra enemy parts are checked first, so they take slots under the cap
                        // before whole enemies do.
                        for (int i = 0; (i < lxAdditionalEnemyParts.Count) && (this.lxTargetsHit.Count < iMaxTargets); i++)
                        {
                            if (Program.game.xCollisionMaster.TryCollision(checkcollider, lxAdditionalEnemyParts[i].colHitbox))
                            {
                                this.lxTargetsHit.Add(lxAdditionalEnemyParts[i]);
                            }
                        }
                        for (int j = 0; (j < lxEnemies.Count) && (this.lxTargetsHit.Count < iMaxTargets); j++)
                        {
                            // Enemies on layers the player does not share are skipped.
                            if (!Utility.BitLayerOverlap(lxEnemies[j].xCollisionComponent.ibitCurrentColliderLayer, this.xPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer))
                            {
                                continue;
                            }
                            // When any extra parts exist, an enemy must also touch the sphere with
                            // its first hitbox before the tests below.
                            if ((lxAdditionalEnemyParts.Count > 0) && !Program.game.xCollisionMaster.TryCollision(checkcollider, lxEnemies[j].xCollisionComponent.lxHitboxColliders[0]))
                            {
                                continue;
                            }
                            List<Collider> hitboxes = lxEnemies[j].xCollisionComponent.lxHitboxColliders;
                            bool inRange;
                            // An enemy with no hitboxes counts as in range; the two ghost types go
                            // through a longer test that also reads a second hitbox.
                            if ((lxEnemies[j].enType == EnemyCodex.EnemyTypes.GhostShip_Hauntie) || (lxEnemies[j].enType == EnemyCodex.EnemyTypes.Ghosty))
                            {
                                inRange = (hitboxes.Count <= 0) || Program.game.xCollisionMaster.TryCollision(checkcollider, hitboxes[0]) || (hitboxes.Count <= 1) || Program.game.xCollisionMaster.TryCollision(checkcollider, hitboxes[1]);
                            }
                            else
                            {
                                inRange = (hitboxes.Count <= 0) || Program.game.xCollisionMaster.TryCollision(checkcollider, hitboxes[0]);
                            }
                            if (inRange)
                            {
                                this.lxTargetsHit.Add(lxEnemies[j]);
                            }
                        }
                        // Nothing found: a miss effect appears 30 units from the center in a
                        // random direction at the player's virtual height, clients get it through
                        // instruction 2, and the instance ends without slashing.
                        if (this.lxTargetsHit.Count == 0)
                        {
                            Vector2 v2EffectPos = v2Position + (30f * Utility.RandomizeVector2Direction(CAS.RandomInVisual));
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(v2EffectPos, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_SpiritSlash_CloneWat, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight += this.xPlayer.xEntity.xRenderComponent.fVirtualHeight;
                            base.SendClientInstruction(2, new float[] { v2EffectPos.X, v2EffectPos.Y, this.xPlayer.xEntity.xRenderComponent.fVirtualHeight });
                            this.bToBeDestroyed = true;
                            return;
                        }
                        // Damage scales with the target count, capped at four: the factor is 0.7 +
                        // 0.15 per target, so 1 target gives 0.85, 2 give 1.0, and 4 or more give
                        // 1.3.
                        this.iBaseDamage = (int) (this.iBaseDamage * (0.7f + (Math.Min(this.lxTargetsHit.Count, 4) * 0.15f)));
                        // Slashes carry no knockback and zero breaking power by default. A cast
                        // from perfect stance raises breaking power to the minimum, and power
                        // levels 2 to 4 pick their standard armor penetration.
                        this.xAttackPhase.xStats.bKnockBackOwner = false;
                        this.xAttackPhase.xStats.bKnockbackShieldRedistribution = false;
                        this.xAttackPhase.xStats.fKnockBack = 0f;
                        this.xAttackPhase.xStats.fSelfKnockback = 0f;
                        this.xAttackPhase.xStats.iBreakingPower = 0;
                        if (this.bCastFromPerfectStance)
                        {
                            this.xAttackPhase.xStats.iBreakingPower = SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard);
                        }
                        if (this.iPowerLevel == 2)
                        {
                            this.xAttackPhase.xStats.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level2);
                        }
                        else if (this.iPowerLevel == 3)
                        {
                            this.xAttackPhase.xStats.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level3);
                        }
                        else if (this.iPowerLevel == 4)
                        {
                            this.xAttackPhase.xStats.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level4);
                        }
                        // The opening slash happens on this same frame; if every candidate failed
                        // CanSlash, DoSlash has already ended the instance.
                        if (!this.DoSlash())
                        {
                            return;
                        }
                    }
                    // iExistTimer becomes 1 right after the opening slash, so the schedule below
                    // counts from there.
                    this.iExistTimer++;
                    if (this.xPlayer != null)
                    {
                        if (this.xPlayer.xViewStats.bIsDead)
                        {
                            this.bToBeDestroyed = true;
                            return;
                        }
                    }
                    else
                    {
                        this.bToBeDestroyed = true;
                    }
                    // Hard cap of 120 counted frames; paused frames do not count.
                    if (this.iExistTimer > 120)
                    {
                        this.bToBeDestroyed = true;
                    }
                    else
                    {
                        // The first slash after the opening comes iFirstSlashDelay frames in, then one every
                        // iSlashInterval frames; e.g. power level 3 at speed 1 gives 10 then every 10. iSlashInterval
                        // is at least 1 so the modulo never divides by zero.
                        int iFirstSlashDelay = (int) (10f / this.fASPDFactor);
                        int iSlashInterval = 0x10 - (this.iPowerLevel * 2);
                        iSlashInterval = Math.Max(1, (int) (iSlashInterval / this.fASPDFactor));
                        // Example with power level 2 at speed 1: the delay is 10 and the interval
                        // 12, so slashes fall on iExistTimer 10, 22, 34 and so on while iSlashes
                        // lasts.
                        if (((this.iExistTimer >= iFirstSlashDelay) && (((this.iExistTimer - iFirstSlashDelay) % iSlashInterval) == 0)) && (this.iSlashes > 0))
                        {
                            this.iSlashes--;
                            // Before the last slash, power levels 3 and 4 hold for 10 or 4 frames,
                            // scaled by attack speed. At other levels iPause stays 0, because
                            // Update only reaches this point once iPause has run out.
                            if (this.iSlashes == 1)
                            {
                                if (this.iPowerLevel == 3)
                                {
                                    this.iPause = 10;
                                }
                                else if (this.iPowerLevel == 4)
                                {
                                    this.iPause = 4;
                                }
                                this.iPause = (int) (this.iPause / this.fASPDFactor);
                            }
                            // A power level 3 finisher gets knockback 40, breaking power 4 and
                            // four times the damage; DoSlash also draws it as a level 2 image.
                            if ((this.iSlashes == 0) && (this.iPowerLevel == 3))
                            {
                                this.xAttackPhase.xStats.fKnockBack = 40f;
                                this.xAttackPhase.xStats.iBreakingPower = 4;
                                this.iBaseDamage *= 4;
                            }
                            this.DoSlash();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A target is rejected when it is untargetable, is untargetable outside twilight while the
        /// owner is not in twilight mode, is being destroyed, or has 0 HP or less. In the RogueLike
        /// game mode's RogueLike_NewArcadia zone, targets with ultimate guard are rejected as well.
        /// </summary>
        public bool CanSlash(WorldActor xTarget)
        {
            bool bCanSlash = true;
            if ((((xTarget.xBaseStats.bUntargetableForNonTwilight && !(this.xSpellOwner as PlayerEntity).bInTwilightMode) || xTarget.xBaseStats.bUntargetable) || xTarget.bToBeDestroyed) || (xTarget.xBaseStats.iHP <= 0))
            {
                bCanSlash = false;
            }
            if (((CAS.GameMode == StateMaster.GameModes.RogueLike) && (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia)) && xTarget.xBaseStats.bUltimateGuard)
            {
                bCanSlash = false;
            }
            return bCanSlash;
        }

        /// <summary>
        /// Picks a random valid target, deals or queues the hit and draws the image. It returns
        /// false only when no valid target remains, after marking the instance for removal.
        /// </summary>
        public bool DoSlash()
        {
            WorldActor target = this.lxTargetsHit[CAS.RandomInLogic.Next(this.lxTargetsHit.Count)];
            // Invalid picks are dropped from the list for good, so later slashes never draw them
            // again.
            while (!this.CanSlash(target))
            {
                this.lxTargetsHit.Remove(target);
                if (this.lxTargetsHit.Count == 0)
                {
                    this.bToBeDestroyed = true;
                    return false;
                }
                target = this.lxTargetsHit[CAS.RandomInLogic.Next(this.lxTargetsHit.Count)];
            }
            // Image level is 1 for ordinary slashes, 2 for a power level 3 finisher and 3 for a
            // power level 4 finisher; only level 3 goes to the explosion instead of direct damage.
            int level = 1;
            if ((this.iPowerLevel == 3) && (this.iSlashes == 0))
            {
                level = 2;
            }
            if ((this.iPowerLevel == 4) && (this.iSlashes == 0))
            {
                level = 3;
            }
            if (level < 3)
            {
                if ((target is Enemy) || (target is Enemy.EnemyPart))
                {
                    // A hit on an extra part is charged to its parent enemy's stats.
                    Enemy enemy = (target is Enemy) ? (target as Enemy) : (target as Enemy.EnemyPart).xParentEnemy;
                    float fArmorPen = 0f;
                    // Having the TimeTemple_Echo card in the journal album adds extra armor
                    // penetration to this hit.
                    if (this.xPlayer.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.TimeTemple_Echo))
                    {
                        fArmorPen += SpellVariable.Get(SpellVariable.Handle.Card_Echo_ArPen);
                    }
                    int iBaseDMG = AttackStats.ApplyPhysicalBonusDamage(this.xPlayer, enemy.xBaseStats, this.iBaseDamage);
                    iBaseDMG = (int) (iBaseDMG * Program.game._AttackStats_GetDamageModifier(this.xAttackPhase, enemy.xBaseStats));
                    bool bCrit = false;
                    int iCritChance = 0;
                    BaseStats statsSpellOwner = (this.xSpellOwner as WorldActor).xBaseStats;
                    BaseStats statsTarget = enemy.xBaseStats;
                    if (statsSpellOwner != null)
                    {
                        iCritChance = statsSpellOwner.iCritChanceBonus;
                    }
                    // Crit chance is the owner's bonus times the target's vulnerability multiplier
                    // times (1 + bonus multiplier), plus the flat terms and any combo starter
                    // bonus. The roll below applies (1 + bonus multiplier) once more; e.g. a bonus
                    // of 10, vulnerability 1, multiplier 0 and no flat terms gives a 10 in 100
                    // chance.
                    iCritChance = (int) (iCritChance * statsTarget.fCritVulnerabilityMultiplier * (1f + this.xAttackPhase.xStats.fBonusCritMultiplier));
                    iCritChance += statsTarget.iCritVulnerabilityFlat + this.xAttackPhase.xStats.iBonusCritFlat;
                    if ((this.xSpellOwner is PlayerEntity) && ((this.xSpellOwner as PlayerEntity).iComboStarterActive > 0))
                    {
                        int skillLevel = (this.xSpellOwner as PlayerEntity).Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Melee_ComboStarter);
                        int iComboCrit = (int) (SpellVariable.Get(SpellVariable.Handle.Talent_ComboStarter_ExtraCritChance) * skillLevel);
                        iCritChance += iComboCrit;
                    }
                    if (CAS.RandomInLogic.Next(100) < (iCritChance * (1f + this.xAttackPhase.xStats.fBonusCritMultiplier)))
                    {
                        bCrit = true;
                    }
                    // With that equipment effect, every seventh slash is a forced crit. The count
                    // is kept on the owner across slashes: going from 6 to 7 resets it to 0 and
                    // crits.
                    if ((this.xSpellOwner as PlayerEntity).Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.CriticalHitPowerUpEachLevel))
                    {
                        (this.xSpellOwner as PlayerEntity).iLuckyNumberSeventhCounter++;
                        if ((this.xSpellOwner as PlayerEntity).iLuckyNumberSeventhCounter >= 7)
                        {
                            (this.xSpellOwner as PlayerEntity).iLuckyNumberSeventhCounter = 0;
                            bCrit = true;
                        }
                    }
                    if (bCrit)
                    {
                        // CritDMG is read as a percentage bonus; e.g. 50 multiplies the damage by
                        // 1.5.
                        float fCritMultiplier = 1f + (statsSpellOwner.GetStatByEnum(EquipmentInfo.StatEnum.CritDMG) / 100f);
                        iBaseDMG = (int) (iBaseDMG * fCritMultiplier);
                    }
                    // A random bonus from 0 to a tenth of the damage is added before defense, e.g.
                    // 100 gains 0 to 10; flag 5 marks the damage as a crit.
                    int iDamage = Program.game._AttackStats_CalculateDefenseReduction(iBaseDMG + CAS.RandomInLogic.Next(1 + (iBaseDMG / 10)), enemy.xBaseStats, this.xAttackPhase.xStats.fArmorPenetration + fArmorPen, false, false);
                    Program.game._Enemy_TakeArbitraryDamage(enemy, iDamage, (byte) (bCrit ? 5 : 0), this.xAttackPhase, target.xTransform.v2Pos);
                    // Normal enemies that show their name on hit update the player's last-hit
                    // display, using the override name when one is set.
                    if (enemy.bDisplayNameOnHit && (enemy.xEnemyDescription.enCategory == EnemyDescription.Category.Normal))
                    {
                        if (enemy.sOverrideName == "")
                        {
                            this.xPlayer.xGUIStuff.xLastMonsterHit.Set(enemy.xEnemyDescription.sFullName, enemy);
                        }
                        else
                        {
                            this.xPlayer.xGUIStuff.xLastMonsterHit.Set(enemy.sOverrideName, enemy);
                        }
                    }
                    // A static touch instance whose cooldown has run out detonates its orb on the
                    // hit enemy.
                    if ((this.xPlayer.xEntity.xBaseStats.xStaticTouchInstance != null) && (this.xPlayer.xEntity.xBaseStats.xStaticTouchInstance.iCurrentCooldown <= 0))
                    {
                        this.xPlayer.xEntity.xBaseStats.xStaticTouchInstance.DetonateOrb_Delayed(enemy.xBaseStats, enemy.xTransform.v2Pos);
                    }
                }
            }
            else
            {
                // The finisher is handed to Recall through the recall list, with its target and
                // position kept for it.
                this.v2ExplosionPos = target.xTransform.v2Pos;
                this.xTargetForExplosion = target;
                Program.game.xEntityMaster.lxToRecall.Add(this);
            }
            // Later images take a random direction, flipped vertically when it maps to animation
            // direction 0; the first image instead runs from the player straight at the target.
            Vector2 direction = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
            if (Utility.ConvertV2DirectionToClosestAnimationDirection(direction) == 0)
            {
                direction.Y *= -1f;
            }
            if (this.iSlashesDone == 0)
            {
                direction = Utility.Normalize(target.xTransform.v2Pos - this.xPlayer.xEntity.xTransform.v2Pos);
            }
            // Later images start 30 units back from the target along the direction; the first
            // starts at the player.
            Vector2 origin = target.xTransform.v2Pos - (direction * 30f);
            if (this.iSlashesDone == 0)
            {
                origin = this.xPlayer.xEntity.xTransform.v2Pos;
            }
            Vector2 createSlashAt = target.xTransform.v2Pos;
            this.CreateImage(origin, direction, createSlashAt, level);
            // The seven floats match the order InstructionsFromServer reads for instruction 0, so
            // clients draw the same image.
            base.SendClientInstruction(0, new float[] { origin.X, origin.Y, direction.X, direction.Y, createSlashAt.X, createSlashAt.Y, level });
            this.iSlashesDone++;
            return true;
        }

        /// <summary>
        /// Draws one slash image: a moving clone sprite at every level, plus sounds and a hit
        /// effect for levels 1 and 2. From level 2 up, the clone is forced to move straight left or
        /// right through the target point.
        /// </summary>
        public void CreateImage(Vector2 v2Origin, Vector2 v2SlashDir, Vector2 v2CreateSlashAt, int iLevel = 1)
        {
            if (iLevel < 3)
            {
                Program.game.xSoundSystem.PlayCue("SpiritSlashAttackA", v2CreateSlashAt);
                Program.game.xSoundSystem.PlayCue("Hit_Slash", v2CreateSlashAt);
            }
            // Direction 2 picks the down sprite, 3 the left sprite, and any other value the right
            // sprite.
            byte byDirection = Utility.ConvertV2DirectionToClosestAnimationDirection(v2SlashDir);
            SortedAnimated.SortedAnimatedEffects enPiece = SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_SpiritSlash_CloneRight;
            if (byDirection == 2)
            {
                enPiece = SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_SpiritSlash_CloneDown;
            }
            else if (byDirection == 3)
            {
                enPiece = SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_SpiritSlash_CloneLeft;
            }
            _Effect_MovingAnimated effect = null;
            if (iLevel == 1)
            {
                // The level 1 clone moves along the slash direction at 8 per step with duration
                // 60, half transparent.
                effect = new _Effect_MovingAnimated(v2Origin, enPiece, v2SlashDir * 8f, 60);
                effect.xRenderComponent.fAlpha = 0.5f;
                Program.game._EffectMaster_AddEffect(effect);
            }
            else if (iLevel == 2)
            {
                // Level 2 uses the Level3 sprites, starting 40 units to one side of the target and
                // gliding horizontally; an X of exactly zero counts as left.
                if (v2SlashDir.X <= 0f)
                {
                    v2SlashDir = new Vector2(-1f, 0f);
                    v2Origin = v2CreateSlashAt - (v2SlashDir * 40f);
                    enPiece = SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_SpiritSlash_CloneLevel3Left;
                }
                else
                {
                    enPiece = SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_SpiritSlash_CloneLevel3Right;
                    v2SlashDir = new Vector2(1f, 0f);
                    v2Origin = v2CreateSlashAt - (v2SlashDir * 40f);
                }
                effect = new _Effect_MovingAnimated(v2Origin, enPiece, v2SlashDir * 8f, 60, 1, 0.87f, RenderMaster.SubRenderLayer.Unregistered);
                effect.xRenderComponent.fAlpha = 0.5f;
                Program.game._EffectMaster_AddEffect(effect);
            }
            else
            {
                // Level 3 and above use the Level4 sprites and start 55 units to the side.
                if (v2SlashDir.X <= 0f)
                {
                    v2SlashDir = new Vector2(-1f, 0f);
                    v2Origin = v2CreateSlashAt - (v2SlashDir * 55f);
                    enPiece = SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_SpiritSlash_CloneLevel4Left;
                }
                else
                {
                    enPiece = SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_SpiritSlash_CloneLevel4Right;
                    v2SlashDir = new Vector2(1f, 0f);
                    v2Origin = v2CreateSlashAt - (v2SlashDir * 55f);
                }
                effect = new _Effect_MovingAnimated(v2Origin, enPiece, v2SlashDir * 8f, 60, 1, 0.87f, RenderMaster.SubRenderLayer.Unregistered);
                effect.xRenderComponent.fAlpha = 0.5f;
                Program.game._EffectMaster_AddEffect(effect);
            }
            if (iLevel < 3)
            {
                // The hit effect follows the clone: a horizontally flipped clone picks the
                // left-handed entry, and the effect is rotated to match the slash direction.
                HitEffectMap.HitEffectEvent neutralOneHandedSlashEffect = HitEffectMap.HitEffectEvent.OneHandedRight;
                if (effect.xRenderComponent.enSpriteEffect == SpriteEffects.FlipHorizontally)
                {
                    neutralOneHandedSlashEffect = HitEffectMap.HitEffectEvent.OneHandedLeft;
                }
                HitEffectMap.Entry hiteffectinformation = HitEffectMap.GetEntry(neutralOneHandedSlashEffect, HitEffectMap.Modifier.Default);
                SortedAnimated.SortedAnimatedEffects effectToMake = hiteffectinformation.enEffect;
                SortedAnimated hiteffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2CreateSlashAt, effectToMake, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                hiteffect.xRenderComponent.fRotation = Utility.Vector2ToRadians(v2SlashDir);
            }
        }

        public override void UpdatePosition()
        {
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }

        /// <summary>
        /// Sends instruction 1 so clients remove their copies, then runs the base cleanup.
        /// </summary>
        public override void OnDestroy()
        {
            base.SendClientInstruction(1, new float[0]);
            base.OnDestroy();
        }
    }
}

/*
 * Runs a chain-lightning spell that, on the server, jumps from enemy to enemy on a fixed beat and
 * ends after a set number of hits or when nothing is left to jump to. Each jump scores every live
 * enemy by distance plus biases, checks separate enemy parts only when no whole enemy qualifies,
 * deals spell damage with its own crit roll, and moves the bolt to the struck target. CreateEffect
 * draws each jump locally and, on a server, sends its endpoints to clients. Clients replay those
 * visuals through InstructionsFromServer and end their copy on a timer. PreCheck runs the same
 * target filter without changing state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace SoG
{
    public class _Spells_ChainLightningInstance : ISpellInstance
    {
        /// <summary>
        /// Reads the spawn floats in order: velocity, virtual render height, power level (truncated
        /// to int) and, if a fourth float is present, a silent flag set whatever its value. At
        /// least three floats are required or indexing throws.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            fVelocity = p_afInitFloats[0];
            xRenderComponent.fVirtualHeight = p_afInitFloats[1];
            // Power level 4 or more drops the facing-arc limit on the first jump, and exactly 4
            // adds the return-to-first-target pull and the fat bolt sprite.
            iPowerLevel = (int)p_afInitFloats[2];
                // Only the count of floats matters here, so a fourth float of 0 still silences the
                // spell.
                if(p_afInitFloats.Length >= 4)
                {
                    bSilent = true;
                }
        }
        /// <summary>
        /// Assigned from the first spawn float.
        /// </summary>
        public float fVelocity = 3f;
        /// <summary>
        /// Added to fAttackCounter each server tick, so larger values make jumps come sooner.
        /// </summary>
        public float fCSPDFactor = 1f;
        /// <summary>
        /// Suppresses the zap sound in CreateEffect and the no-target cue in Update.
        /// </summary>
        public bool bSilent;
        /// <summary>
        /// Search radius around the bolt's current position, tested on the raw distance before any
        /// score bias is added.
        /// </summary>
        public float fMaxDistance = 150f;
        public float fMaxBounceDistance = 100f;
        /// <summary>
        /// Multiplies iFullDamage after each of the first two hits only, so damage runs 100, 80,
        /// 64, 64 for a base of 100.
        /// </summary>
        public float fReductionPerHit = 0.8f;
        /// <summary>
        /// Other chain instances whose current previous hit is skipped on this bolt's first jump,
        /// so several bolts cast together spread to different enemies.
        /// </summary>
        public List<_Spells_ChainLightningInstance> lxAvoidFirstShot = new List<_Spells_ChainLightningInstance>();
        /// <summary>
        /// The first enemy this bolt damaged; it gets flat armour penetration and, at power level
        /// 4, is pulled back toward on even hit counts.
        /// </summary>
        public WorldActor xFirstHit;
        /// <summary>
        /// Scales the owner's crit chance bonus before flat crit bonuses are added.
        /// </summary>
        public float fCritMultiplier = 1f;
        /// <summary>
        /// The bolt is destroyed once iHits reaches this count.
        /// </summary>
        public int iMaxHits = 4;
        /// <summary>
        /// Tests the given angle against this bolt's own facing byte.
        /// </summary>
        public bool IsWithinArc(float fRadians)
        {
            return IsWithinArc(byDir, fRadians);
        }
        /// <summary>
        /// True when fRadians lies strictly within a quarter turn of the facing, which gives a
        /// 180-degree cone in front. The difference is folded across the wrap-around so angles near
        /// 0 and near 2π count as close. For example, with facing 0.2 and target 6.0 the raw
        /// difference is 5.8, which folds to about 0.48, so the result is true.
        /// </summary>
        public static bool IsWithinArc(byte byDir, float fRadians)
        {
            float fArc = (float)Math.PI/2f;
            float fDirection = Utility.Vector2ToRadians(Utility.AnimationDirectionToVector2(byDir));
            // Folding only works if both angles share one full-turn range, so that the raw
            // difference never exceeds 2π.
            float fDiff1 = (float)Math.Abs(fRadians - fDirection);
            if (fDiff1 > Math.PI)
            {
                fDiff1 = (float)(2 * Math.PI) - fDiff1;
            }

            // The comparison is strict, so a target exactly 90 degrees to the side is outside the
            // arc.
            if (fDiff1 < fArc)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// True if any hitbox collider of the target passes the prerequisites of the first current
        /// collider of the enemy attack phase. That phase must have at least one current collider,
        /// or the index throws. A target with no hitbox colliders yields false here.
        /// </summary>
        public bool CheckColliderPrereqs(WorldActor xTarget)
        {
            foreach (Collider xCol in xTarget.xCollisionComponent.lxHitboxColliders)
            {
                if (xCol.ComparePrerequisites(xAttackPhaseEnemy.lxCurrentColliders[0]))
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Returns the enemy or enemy part that a jump from the current position would pick, or
        /// null if none qualifies. Unlike Update, it adds no owner-facing bias, no elite bonus and
        /// no first-hit pull, and it changes no state.
        /// </summary>
        public WorldActor PreCheck()
        {
            WorldActor fastestEntity = null;
            // Sentinel larger than any distance that can pass the fMaxDistance test, so the first
            // candidate that passes always replaces it.
            float fFastestDistance = 100000;

            List<WorldActor> lxAllTargets = new List<WorldActor>();
            foreach (Enemy xEnemy in Program.game.dixEnemyList.Values)
            {
                lxAllTargets.Add(xEnemy);
            }
            foreach (WorldActor xTarget in lxAllTargets)
            {
                // Before the first hit, enemies that another linked bolt is currently on are
                // excluded.
                if (this.iHits == 0)
                {
                    bool bMatch = false;
                    for(int i = 0; i < lxAvoidFirstShot.Count; i++)
                    {
                        if (lxAvoidFirstShot[i].xPreviousHit == xTarget)
                        {
                            bMatch = true;
                        }
                    }
                    if(bMatch)
                    {
                        continue;
                    }
                }

                // Never picks the same target twice in a row.
                if (xTarget != xPreviousHit)
                {
                    if (!xTarget.bToBeDestroyed)
                    {
                        // A target with no hitbox colliders is accepted; otherwise its combat
                        // collider group must be active and pass the attack's prerequisites.
                        if (xTarget.xCollisionComponent.lxHitboxColliders.Count <= 0
                            || (xTarget.xCollisionComponent.IsGroupActive(CollisionComponent.ColliderGroup.Combat) && CheckColliderPrereqs(xTarget)))
                        {
                            // Targets marked untargetable for non-twilight players are allowed
                            // only while the owner is in twilight mode. The owner is cast to
                            // PlayerEntity here.
                            if (!xTarget.xBaseStats.bUntargetable
                                && (!xTarget.xBaseStats.bUntargetableForNonTwilight || ((this.xSpellOwner as PlayerEntity).bInTwilightMode)))
                            {
                                if (xTarget.xBaseStats.iHP > 0)
                                {
                                    if (!(xTarget is Enemy) || !((Enemy)xTarget).bDefeated)
                                    {
                                        float fDistance = Vector2.Distance(xTarget.xTransform.v2Pos, xTransform.v2Pos);
                                        if (fDistance < fMaxDistance)
                                        {
                                            // Already struck enemies score 50 units worse, so
                                            // fresh enemies within that margin win.
                                            if (dxiHitEntities.ContainsKey(xTarget))
                                            {
                                                fDistance += 50;
                                            }
                                            if (fDistance < fFastestDistance)
                                            {
                                                // The facing cone limits only the first jump of a
                                                // bolt below power level 4. Later jumps may go in
                                                // any direction.
                                                if (iPowerLevel >= 4 || iHits > 0 || IsWithinArc(Utility.Vector2ToRadians(Vector2.Normalize(xTarget.xTransform.v2Pos - xTransform.v2Pos))))
                                                {
                                                    fastestEntity = xTarget;
                                                    fFastestDistance = fDistance;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Enemy parts are considered only when no whole enemy qualified.
            if (fastestEntity == null)
            {
                // Parts are filtered through their parent enemy for avoid lists, hit counts and
                // HP. The ultimate guard flag takes the place of the untargetable flags checked
                // for whole enemies.
                foreach (Enemy.EnemyPart xPart in Program.game.xEntityMaster.lxAdditionalEnemyParts)
                {
                    Enemy xEnemy = xPart.xParentEnemy;

                    if (this.iHits == 0)
                    {
                        bool bMatch = false;
                        for (int i = 0; i < lxAvoidFirstShot.Count; i++)
                        {
                            if (lxAvoidFirstShot[i].xPreviousHit == xEnemy)
                            {
                                bMatch = true;
                            }
                        }
                        if (bMatch)
                        {
                            continue;
                        }
                    }

                    if (xPart != xPreviousHit)
                    {
                        if (!xPart.bToBeDestroyed)
                        {
                            // A part without a hitbox passes; otherwise its hitbox must meet the
                            // attack collider's prerequisites.
                            if (xPart.colHitbox == null || xPart.colHitbox.ComparePrerequisites(xAttackPhaseEnemy.lxCurrentColliders[0]))
                            {
                                if (!xEnemy.xBaseStats.bUltimateGuard && xEnemy.xBaseStats.iHP > 0)
                                {
                                    if (xEnemy == null || !xEnemy.bDefeated)
                                    {
                                        float fDistance = Vector2.Distance(xPart.xTransform.v2Pos, xTransform.v2Pos);
                                        if (fDistance < fMaxDistance)
                                        {
                                            if (dxiHitEntities.ContainsKey(xEnemy))
                                            {
                                                fDistance += 50;
                                            }
                                            if (fDistance < fFastestDistance)
                                            {
                                                if (iPowerLevel >= 4 || iHits > 0 || IsWithinArc(Utility.Vector2ToRadians(Vector2.Normalize(xPart.xTransform.v2Pos - xTransform.v2Pos))))
                                                {
                                                    fastestEntity = xPart;
                                                    fFastestDistance = fDistance;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return fastestEntity;
        }
        /// <summary>
        /// On the server, tries to jump once each time fAttackCounter reaches 7. On a jump it
        /// scores candidates, moves the bolt onto the chosen target and damages it. With nothing in
        /// reach, it arcs back to the owner once, and it is destroyed if that already happened or
        /// no hits remain. It also advances the existence timer and copies the position to the
        /// server position each tick.
        /// </summary>
        public override void Update()
        {
            if (bToBeDestroyed)
            {
                return;
            }
            // With fCSPDFactor 1 a jump is attempted every 7 ticks. With 2 the counter goes 2, 4,
            // 6, 8 and a jump comes on the fourth tick; the leftover over 7 is discarded by the
            // reset.
            this.fAttackCounter += fCSPDFactor;
            if (this.fAttackCounter >= 7)
            {
                fAttackCounter = 0;
                // Lower score wins: raw distance plus the biases below. Ties keep the candidate
                // found first.
                WorldActor fastestEntity = null;
                float fFastestDistance = 100000;

                List<WorldActor> lxAllTargets = new List<WorldActor>();
                foreach (Enemy xEnemy in Program.game.dixEnemyList.Values)
                {
                    lxAllTargets.Add(xEnemy);
                }
                foreach (WorldActor xTarget in lxAllTargets)
                {
                    // Same candidate filter as PreCheck; only the scoring differs.
                    if (this.iHits == 0)
                    {
                        bool bMatch = false;
                        for (int i = 0; i < lxAvoidFirstShot.Count; i++)
                        {
                            if (lxAvoidFirstShot[i].xPreviousHit == xTarget)
                            {
                                bMatch = true;
                            }
                        }
                        if (bMatch)
                        {
                            continue;
                        }
                    }

                    if (xTarget != xPreviousHit)
                    {
                        if (!xTarget.bToBeDestroyed)
                        {
                            if (xTarget.xCollisionComponent.lxHitboxColliders.Count <= 0
                                || (xTarget.xCollisionComponent.IsGroupActive(CollisionComponent.ColliderGroup.Combat)
                                && CheckColliderPrereqs(xTarget)))
                            {
                                if (!xTarget.xBaseStats.bUntargetable
                                && (!xTarget.xBaseStats.bUntargetableForNonTwilight || ((this.xSpellOwner as PlayerEntity).bInTwilightMode)))
                                {
                                    if (xTarget.xBaseStats.iHP > 0)
                                    {
                                        if (!(xTarget is Enemy) || !((Enemy)xTarget).bDefeated)
                                        {
                                            // fMaxDistance is tested on this unbiased distance,
                                            // and the biases only reorder candidates that are
                                            // already in range.
                                            float fDistance = Vector2.Distance(xTarget.xTransform.v2Pos, xTransform.v2Pos);
                                            if (fDistance < fMaxDistance)
                                            {
                                                if (dxiHitEntities.ContainsKey(xTarget))
                                                {
                                                    fDistance += 50;
                                                }
                                                // On the first jump, enemies in front of the owner
                                                // are favoured. The distance between two unit
                                                // vectors ranges from 0 (same direction) to 2
                                                // (opposite), so the penalty runs from 0 to 160. A
                                                // target at right angles adds about 1.414 × 80 ≈
                                                // 113.
                                                if (xPreviousHit == null)
                                                {
                                                    Vector2 v2OwnerFacing = Utility.AnimationDirectionToVector2(byDir);
                                                    // Measured from the owner, not from the bolt
                                                    // position used for the raw distance.
                                                    Vector2 v2Distance = Utility.Normalize(xTarget.xTransform.v2Pos - xSpellOwner.xTransform.v2Pos);
                                                    fDistance += Vector2.Distance(v2OwnerFacing, v2Distance) * 80;

                                                    // Non-Normal category enemies get a small 10-unit
                                                    // preference on the first jump.
                                                    if (xTarget is Enemy)
                                                    {
                                                        if (((Enemy)xTarget).xEnemyDescription.enCategory != EnemyDescription.Category.Normal)
                                                        {
                                                            fDistance -= 10;
                                                        }
                                                    }
                                                }

                                                // At power level 4, on even hit counts (0, 2, ...),
                                                // the first enemy hit scores 200 lower, which
                                                // usually draws the bolt back to it. The bonus can
                                                // push the score below zero.
                                                if (iPowerLevel == 4 && iHits % 2 == 0 && xFirstHit == xTarget)
                                                {
                                                    fDistance -= 200;
                                                }

                                                if (fDistance < fFastestDistance)
                                                {
                                                    // The facing arc uses the direction from the bolt,
                                                    // while the bias above uses the direction from the
                                                    // owner.
                                                    if (iPowerLevel >= 4 || iHits > 0 || IsWithinArc(Utility.Vector2ToRadians(Vector2.Normalize(xTarget.xTransform.v2Pos - xTransform.v2Pos))))
                                                    {
                                                        fastestEntity = xTarget;
                                                        fFastestDistance = fDistance;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Part fallback, identical to PreCheck's; parts get no facing or first-hit bias.
                if (fastestEntity == null)
                {
                    foreach (Enemy.EnemyPart xPart in Program.game.xEntityMaster.lxAdditionalEnemyParts)
                    {
                        // xEnemy is dereferenced for its stats before the bDefeated check below.
                        Enemy xEnemy = xPart.xParentEnemy;

                        if (this.iHits == 0)
                        {
                            bool bMatch = false;
                            for (int i = 0; i < lxAvoidFirstShot.Count; i++)
                            {
                                if (lxAvoidFirstShot[i].xPreviousHit == xEnemy)
                                {
                                    bMatch = true;
                                }
                            }
                            if (bMatch)
                            {
                                continue;
                            }
                        }

                        if (xPart != xPreviousHit)
                        {
                            if (!xPart.bToBeDestroyed)
                            {
                                if (xPart.colHitbox == null || xPart.colHitbox.ComparePrerequisites(xAttackPhaseEnemy.lxCurrentColliders[0]))
                                {
                                    if (!xEnemy.xBaseStats.bUltimateGuard && xEnemy.xBaseStats.iHP > 0)
                                    {
                                        if (xEnemy == null || !xEnemy.bDefeated)
                                        {
                                            float fDistance = Vector2.Distance(xPart.xTransform.v2Pos, xTransform.v2Pos);
                                            if (fDistance < fMaxDistance)
                                            {
                                                if (dxiHitEntities.ContainsKey(xEnemy))
                                                {
                                                    fDistance += 50;
                                                }
                                                if (fDistance < fFastestDistance)
                                                {
                                                    if (iPowerLevel >= 4 || iHits > 0 || IsWithinArc(Utility.Vector2ToRadians(Vector2.Normalize(xPart.xTransform.v2Pos - xTransform.v2Pos))))
                                                    {
                                                        fastestEntity = xPart;
                                                        fFastestDistance = fDistance;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // A target was found: move onto it, record the hit and, for enemies, deal damage.
                if (fastestEntity != null)
                {
                    if (dxiHitEntities.ContainsKey(fastestEntity))
                    {
                        if (!(fastestEntity is Enemy) || ((Enemy)fastestEntity).xEnemyDescription.enCategory == EnemyDescription.Category.Normal)
                        {
                            fFastestDistance -= 50;
                        }
                    }

                    Vector2 v2PosOfHit = fastestEntity.xTransform.v2Pos + new Vector2(0, 1);
                    // The bolt lands one unit from the target's centre, on the side it came from:
                    // the owner for the first jump, otherwise the previous target.
                    if (xPreviousHit == null)
                    {
                        v2PosOfHit = fastestEntity.xTransform.v2Pos + Utility.Normalize(xSpellOwner.xTransform.v2Pos - fastestEntity.xTransform.v2Pos);
                    }
                    else
                    {
                        v2PosOfHit = fastestEntity.xTransform.v2Pos + Utility.Normalize(xPreviousHit.xTransform.v2Pos - fastestEntity.xTransform.v2Pos);
                    }
                    // Stores the part itself, not its parent, so the next jump can still reach the
                    // parent enemy or a sibling part.
                    xPreviousHit = fastestEntity;

                    // The bolt is drawn from the old position before the position is moved.
                    CreateEffect(xTransform.v2Pos, fastestEntity.xTransform.v2Pos);

                    xTransform.v2Pos = v2PosOfHit;
                    // A struck part is recorded with count 1, then damage and hit counting
                    // continue on its parent enemy.
                    if (fastestEntity is Enemy.EnemyPart)
                    {
                        dxiHitEntities[fastestEntity] = 1;
                        fastestEntity = ((Enemy.EnemyPart)fastestEntity).xParentEnemy;
                    }
                    // The per-enemy hit count feeds the +50 revisit penalty in later scoring.
                    if (dxiHitEntities.ContainsKey(fastestEntity))
                    {
                        dxiHitEntities[fastestEntity] = dxiHitEntities[fastestEntity] + 1;
                    }
                    else
                    {
                        dxiHitEntities[fastestEntity] = 1;
                    }

                    if (fastestEntity.enEntityType == IEntity.EntityType.Enemy)
                    {
                        // Set once, on the first enemy damaged.
                        if (xFirstHit == null)
                        {
                            xFirstHit = fastestEntity;
                        }
                        float fReductionMultiplier = 0.1f;
                        if (((Enemy)fastestEntity).xEnemyDescription.enCategory != EnemyDescription.Category.Normal)
                        {
                            fReductionMultiplier = 0.05f;
                        }
                        float fReduction = fReductionMultiplier * (dxiHitEntities[fastestEntity] - 1);
                        if (dxiHitEntities[fastestEntity] > 2)
                        {
                            fReduction += fReductionMultiplier * (dxiHitEntities[fastestEntity] - 2);
                        }
                        if (fReduction > 0.75f)
                        {
                            fReduction = 0.75f;
                        }
                        fReduction = 0;
                        // iFullDamage becomes the attack's base damage for this hit.
                        xAttackPhaseEnemy.xStats.iBaseDamage = (int)(iFullDamage * (1f - fReduction));

                        // Owners whose card album holds the Echo card get extra armour penetration
                        // from the spell variable table, for this bolt's hits only.
                        float fAdditionalArmorPenetration = 0f;

                        if (((PlayerEntity)xSpellOwner).Owner.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.TimeTemple_Echo))
                        {
                            fAdditionalArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Card_Echo_ArPen);
                        }

                        int iDamage = xAttackPhaseEnemy.xStats.iBaseDamage;
                        // Applies the game's attacker-versus-target damage modifier to the base
                        // damage.
                        iDamage = (int)(iDamage * Program.game._AttackStats_GetDamageModifier(xAttackPhaseEnemy, fastestEntity.xBaseStats));

                        bool bIsCrit = false;

                        int iCritMod = 0;
                        BaseStats xStats1 = ((WorldActor)xSpellOwner).xBaseStats;
                        BaseStats xStats2 = fastestEntity.xBaseStats;
                        if (xStats1 != null)
                        {
                            iCritMod = xStats1.iCritChanceBonus;
                        }

                        // Crit chance in percent: the owner's crit bonus times the target's
                        // vulnerability multiplier times fCritMultiplier, truncated, plus flat
                        // bonuses. For example, bonus 10 × 1.5 × 1 = 15, plus flat 5 gives 20;
                        // with a bonus crit multiplier of 0.5 the roll needs Next(100) < 30, a 30%
                        // chance.
                        iCritMod = (int)(iCritMod * xStats2.fCritVulnerabilityMultiplier * fCritMultiplier);

                        iCritMod += xStats2.iCritVulnerabilityFlat + iCritBonusFlat;
                        iCritMod += xStats1.iSpellTemporaryCritChanceBonus;

                        // The roll draws from the logic random source rather than the visual one
                        // used for sparks.
                        if (CAS.RandomInLogic.Next(100) < iCritMod * (1f + xAttackPhaseEnemy.xStats.fBonusCritMultiplier))
                        {
                            bIsCrit = true;
                        }
                        // With the Risk of Rage effect, every seventh hit counted on the owner's
                        // counter is forced to crit, and the counter resets to 0.
                        if (((PlayerEntity)xSpellOwner).Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.RiskOfRage))
                        {
                            ((PlayerEntity)xSpellOwner).iLuckyNumberSeventhCounter++;
                            if (((PlayerEntity)xSpellOwner).iLuckyNumberSeventhCounter >= 7)
                            {
                                ((PlayerEntity)xSpellOwner).iLuckyNumberSeventhCounter = 0;
                                bIsCrit = true;
                            }
                        }
                        // Crit damage scales by the owner's CritDMG stat in percent; a value of 50
                        // gives 1.5 times damage.
                        if (bIsCrit)
                        {
                            float fCritDMGFactor = 1f + xStats1.GetStatByEnum(EquipmentInfo.StatEnum.CritDMG) / 100f;
                            iDamage = (int)(iDamage * fCritDMGFactor);
                        }

                        xAttackPhaseEnemy.xStats.enAttackCategory = AttackStats.Category.Spell;
                        xAttackPhaseEnemy.xStats.sAttackHandle = "cl";
                        // The first enemy hit is flagged for flat armour penetration in the
                        // defence calculation.
                        if (fastestEntity == xFirstHit)
                        {
                            xAttackPhaseEnemy.xStats.bFlatArmorPenetration = true;
                        }
                        // Defence reduction is applied to the already crit-scaled damage. The flag
                        // byte is 0x05 for a crit and 0x00 otherwise, and the hit position is the
                        // landing point next to the target.
                        Program.game._Enemy_TakeArbitraryDamage((Enemy)fastestEntity,
                            Program.game._AttackStats_CalculateDefenseReduction(iDamage, fastestEntity.xBaseStats, xAttackPhaseEnemy.xStats.fArmorPenetration + fAdditionalArmorPenetration, xAttackPhaseEnemy.xStats.bFlatArmorPenetration, false), (byte)(bIsCrit ? 0x05 : 0x00), xAttackPhaseEnemy, v2PosOfHit);
                        // Clearing the phase's hit list lets the same attack phase damage an enemy
                        // it already struck on a later jump.
                        xAttackPhaseEnemy.lxHitEntities.Clear();

                        // Sets the electric hit effect for 20 on the struck enemy.
                        if (fastestEntity.enEntityType == IEntity.EntityType.Enemy)
                        {
                            ((Enemy)fastestEntity).enHitEffectType = Enemy.HitEffectType.Electro;
                            ((Enemy)fastestEntity).iHitEffect = 20;
                        }
                    }
                    // Counts jumps that found a target; returns to the owner are not counted.
                    iHits += 1;
                    // Damage decays only after hits 1 and 2, then holds steady.
                    if (iHits < 3) { iFullDamage = (int)(iFullDamage * fReductionPerHit); }
                    if (iHits >= iMaxHits)
                    {
                        bToBeDestroyed = true;
                    }
                }
                else
                {
                    // The no-target cue plays only if the bolt found nothing on its very first
                    // jump, and clients are told to play it too.
                    if (iHits == 0 && !bSilent)
                    {
                        Program.game.xSoundSystem.PlayCue("Chain_Lightning_NoTarget", xTransform.v2Pos);
                        SendClientInstruction(0x03);
                    }

                    // The bolt arcs back to the owner once. Setting xPreviousHit to the owner
                    // means a second empty search destroys it, while finding a target from the
                    // owner's position resumes the chain. Hitting the hit limit also ends it here.
                    if (xPreviousHit != xSpellOwner && iHits < iMaxHits)
                    {
                        CreateEffect(xTransform.v2Pos, xSpellOwner.xTransform.v2Pos);
                        // Because xPreviousHit is no longer null, a chain resumed from the owner
                        // skips the first-jump facing bias.
                        xPreviousHit = (PlayerEntity)xSpellOwner;
                        ((PlayerEntity)xSpellOwner).enHitEffectType = Enemy.HitEffectType.Electro;
                        ((PlayerEntity)xSpellOwner).iFakeHitInvincibility = 20;
                        // Later jumps are measured from the owner's position.
                        xTransform.v2Pos = xSpellOwner.xTransform.v2Pos;

                        // Tells clients which player to flash, by server player number.
                        SendClientInstruction(0x04, ((PlayerEntity)xSpellOwner).byPlayerNumberOnServer);
                    }
                    else
                    {
                        bToBeDestroyed = true;
                    }
                }
            }

            // Runs every tick, not just on jumps.
            this.iExistTimer++;
            xTransform.v2ServerPos = xTransform.v2Pos;
        }
        /// <summary>
        /// Draws one bolt from origin to target as a row of 24-unit segments, each rotated to the
        /// bolt's direction. It then bursts ten sparks at the target and, on a server, sends both
        /// endpoints to clients as instruction 0x02. Clients replay it through
        /// InstructionsFromServer, and since they are not servers they do not resend.
        /// </summary>
        public void CreateEffect(Vector2 v2Origin, Vector2 v2Target)
        {
            float fDistance = Vector2.Distance(v2Origin, v2Target);
            Vector2 v2Diff = Vector2.Normalize(v2Target - v2Origin);

            if(!bSilent)
                Program.GetTheGame().xSoundSystem.PlayCue("chain_lighting_zap", v2Target);
            float fRotation = Utility.Vector2ToRadiansReverse(v2Diff);
            float fCounter = 0;
            // For a distance of 60, segments are placed at 0, 24 and 48, and the last is cropped
            // to 12 wide. A zero distance places no segments.
            while (fDistance > 0)
            {
                SortedAnimated.SortedAnimatedEffects enType = SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent;
                //is upgraded sprite
                if(this.iPowerLevel == 4 && this.iHits < 4)
                {
                    // Power level 4 uses the thick sprite for its first four jumps. iHits is still
                    // the pre-hit count when this is drawn.
                    enType = SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent_Fat;
                }
                SortedAnimated x = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Origin + v2Diff * fCounter, enType, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                x.xRenderComponent.fRotation = fRotation;
                // Only the final partial segment is cropped, so the bolt ends exactly at the
                // target.
                if (fDistance < 24)
                {
                    ((AnimatedRenderComponent)x.xRenderComponent).dixAnimations[0].iCellRenderWidth = (int)fDistance;
                }
                fDistance -= 24;
                fCounter += 24;
            }

            // Ten sparks fly from the target at random angles with speeds between 1 and 1.5. Each
            // spins 0.1 to 0.2 per step in a random direction, using the visual random source so
            // game logic rolls stay unaffected.
            for (int i = 0; i < 10; i++)
            {
                IEffect effect = new _Effect_MovingAnimated(v2Target, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent,
                    Utility.RandomizeVector2Direction(Program.game.randomInVisual) * (1f + 0.5f * (float)Program.game.randomInVisual.NextDouble()), 60, 20, 1.0f, RenderMaster.SubRenderLayer.Unregistered);
                effect.xRenderComponent.fScale = 0.45f;
                float fAdjustRotation = 0.1f + 0.1f * (float)Program.game.randomInVisual.NextDouble();
                if (Program.game.randomInVisual.Next(2) == 0)
                {
                    fAdjustRotation *= -1f;
                }
                ((_Effect_MovingAnimated)effect).fRotationMod = fAdjustRotation;
                Program.game._EffectMaster_AddEffect(effect);
            }


            // Only the server broadcasts, so clients drawing from instruction 0x02 do not echo it
            // back.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendClientInstruction(0x02, v2Origin.X, v2Origin.Y, v2Target.X, v2Target.Y);
            }
        }
        /// <summary>
        /// Static copy of CreateEffect for callers with no instance. It adds virtual height and a
        /// sprite choice, and if networked sends its own message id 0x14 with the sound flag.
        /// Returns the bolt segments it drew.
        /// </summary>
        public static List<SortedAnimated> SimulateEffect(Vector2 v2Origin, Vector2 v2Target, bool bWithSound,
            bool bUseNetwork = true, float fVirtualHeight = 0, SortedAnimated.SortedAnimatedEffects enType = SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent)
        {
            // Same segment layout as CreateEffect, with the sprite type and virtual height taken
            // from parameters.
            float fDistance = Vector2.Distance(v2Origin, v2Target);
            Vector2 v2Diff = Vector2.Normalize(v2Target - v2Origin);

            if (bWithSound)
                Program.GetTheGame().xSoundSystem.PlayCue("chain_lighting_zap", v2Target);
            float fRotation = Utility.Vector2ToRadiansReverse(v2Diff);
            float fCounter = 0;
            List<SortedAnimated> lxSegments = new List<SortedAnimated>();
            while (fDistance > 0)
            {
                SortedAnimated x = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Origin + v2Diff * fCounter, enType, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // Segments are collected so the caller can change or remove them after drawing.
                lxSegments.Add(x);
                x.xRenderComponent.fRotation = fRotation;
                // Lifts each segment to the given render height; the sparks below get the same
                // height.
                x.xRenderComponent.fVirtualHeight = fVirtualHeight;
                if (fDistance < 24)
                {
                    ((AnimatedRenderComponent)x.xRenderComponent).dixAnimations[0].iCellRenderWidth = (int)fDistance;
                }
                fDistance -= 24;
                fCounter += 24;
            }

            for (int i = 0; i < 10; i++)
            {
                IEffect effect = new _Effect_MovingAnimated(v2Target, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent,
                    Utility.RandomizeVector2Direction(Program.game.randomInVisual) * (1f + 0.5f * (float)Program.game.randomInVisual.NextDouble()), 60, 20, 1.0f, RenderMaster.SubRenderLayer.Unregistered);
                effect.xRenderComponent.fScale = 0.45f;
                effect.xRenderComponent.fVirtualHeight = fVirtualHeight;
                float fAdjustRotation = 0.1f + 0.1f * (float)Program.game.randomInVisual.NextDouble();
                if (Program.game.randomInVisual.Next(2) == 0)
                {
                    fAdjustRotation *= -1f;
                }
                ((_Effect_MovingAnimated)effect).fRotationMod = fAdjustRotation;
                Program.game._EffectMaster_AddEffect(effect);
            }

            // Passing bUseNetwork false draws only locally, even on a server.
            if (bUseNetwork && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // Message payload order: id 0x14, origin X and Y, target X and Y, then the sound
                // flag.
                OutMessage xMessage = Program.game._Network_CreateMessage((NetworkMessageType)255, true);
                xMessage.Write((byte)0x14);
                xMessage.Write(v2Origin.X);
                xMessage.Write(v2Origin.Y);
                xMessage.Write(v2Target.X);
                xMessage.Write(v2Target.Y);
                xMessage.Write(bWithSound);
                Program.game._Network_SendMessage(xMessage, SequenceChannel.Spells_14, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
            // The list holds bolt segments only, not the sparks.
            return lxSegments;
        }
        /// <summary>
        /// Client copies never jump; they only age and end themselves after more than 180 ticks,
        /// even if no destroy instruction arrives.
        /// </summary>
        public override void ClientUpdate()
        {
            if (++iExistTimer > 180)
            {
                this.bToBeDestroyed = true;
            }
        }
        /// <summary>
        /// Position is moved directly in Update, so no per-tick motion is applied here.
        /// </summary>
        public override void UpdatePosition()
        {

        }
        /// <summary>
        /// Damage is dealt directly in Update rather than through collision callbacks, so hits do
        /// nothing here.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }
        /// <summary>
        /// Handles server messages on a client copy by id: 0 marks a monster hit and destroys, 1
        /// destroys, 2 draws a bolt from four floats, 3 plays the no-target cue, and 4 flashes a
        /// player. The ids are tested independently, not as a chain.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                bDidHitMonster = true;
                bToBeDestroyed = true;
            }
            if (byInstructionID == 0x01)
            {
                bToBeDestroyed = true;
            }
            // The four floats are origin X, origin Y, target X and target Y, as sent by
            // CreateEffect.
            if (byInstructionID == 0x02)
            {
                CreateEffect(new Vector2(afParams[0], afParams[1]), new Vector2(afParams[2], afParams[3]));
            }
            if (byInstructionID == 0x03)
            {
                Program.game.xSoundSystem.PlayCue("Chain_Lightning_NoTarget", xTransform.v2Pos);
            }
            // The float holds the server player number sent when the bolt returned to its owner.
            // An unknown number is ignored.
            if (byInstructionID == 0x04)
            {
                PlayerView x = Program.game._Player_GetPlayerViewByNumber((byte)afParams[0], true);
                if (x != null)
                {
                    x.xEntity.enHitEffectType = Enemy.HitEffectType.Electro;
                    x.xEntity.iFakeHitInvincibility = 20;
                }
            }
        }
        /// <summary>
        /// Flat crit chance added after the vulnerability multipliers.
        /// </summary>
        public int iCritBonusFlat;
        /// <summary>
        /// Damage for the next hit before modifiers; lowered by fReductionPerHit after the first
        /// two hits.
        /// </summary>
        public int iFullDamage;
        /// <summary>
        /// Count of jumps that reached a target; drives the hit limit, damage decay, first-jump
        /// rules and the power-level-4 pull.
        /// </summary>
        public int iHits;
        /// <summary>
        /// Hit count per struck enemy; parts are stored with a count of 1.
        /// </summary>
        public Dictionary<WorldActor, int> dxiHitEntities = new Dictionary<WorldActor, int>();
        /// <summary>
        /// What the bolt last jumped to: an enemy, an enemy part or the owner, or null before the
        /// first jump.
        /// </summary>
        public WorldActor xPreviousHit;
        /// <summary>
        /// Unregisters both attack phases. If instruction 0 marked a monster hit, it spawns an
        /// impact effect at the render-offset position 10 units higher.
        /// </summary>
        public override void OnDestroy()
        {
            xAttackPhaseEnemy.UnregisterCurrent();
            xAttackPhaseEnvironment.UnregisterCurrent();

            if (bDidHitMonster)
            {
                SortedAnimated x = new SortedAnimated(xTransform.v2Pos + xRenderComponent.v2OffsetRenderPos,
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FireballImpact, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
                x.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight + 10;
                Program.GetTheGame()._EffectMaster_AddEffect(x);
            }
            
            base.OnDestroy();
        }
        /// <summary>
        /// Attack phase whose stats are rewritten on each hit and whose first current collider
        /// gates which hitboxes can be targeted.
        /// </summary>
        public AttackPhase xAttackPhaseEnemy;
        public AttackPhase xAttackPhaseEnvironment;
        /// <summary>
        /// Facing as an animation direction byte, used by the first-jump arc and owner-facing bias.
        /// </summary>
        public byte byDir;
        /// <summary>
        /// Ticks since spawn; on clients it ends the copy after 180.
        /// </summary>
        public int iExistTimer = 0;
        /// <summary>
        /// Accumulates fCSPDFactor per tick; a jump is attempted at 7 and the counter resets to 0.
        /// </summary>
        private float fAttackCounter;
    }
}

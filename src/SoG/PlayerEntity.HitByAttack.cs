/*
 * Reacts when the player entity is hit by an attack. The work runs only on a non-client, which
 * computes the result and sends messages to clients when it is the server. A hit blocked by the
 * shield runs the guard-triggered badges, equipment effects, buffs and talents, with stronger or
 * extra results on a perfect guard. An unshielded hit while barrier HP remains may break the
 * barrier instead. Card and perfect-guard effects follow, and HitByAttack is raised last. Many
 * branches read xBaseStats.bPerfectGuardedThisFrame and keep per-entity state in
 * dsfArbitraryTemporaryValues, dsiArbitraryCooldowns and deniSpellsOnCooldown, while
 * CreateHitEffect spawns hit visuals and forwards them from the server to other players.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    /// <summary>
    /// This is the player entity while she's seen somewhere in the game world.
    /// If you want the entity while you're in menus, look at PlayerView.
    /// </summary>
    public partial class PlayerEntity : WorldActor
    {
        /// <summary>
        /// Event signature taking only the player and event arguments.
        /// </summary>
        public delegate void GenericPlayerEvent(PlayerEntity x, EventArgs e);
        /// <summary>
        /// Matches the four arguments that OnHitByAttack passes to HitByAttack as its last step:
        /// the player, the collision data, the attack phase and the event arguments.
        /// </summary>
        public delegate void OnHitByAttackEvent(PlayerEntity x, AttackCollisionData xAtColData, AttackPhase xAtPhase, EventArgs e);
        /// <summary>
        /// Signature for reacting to one of this player's attacks landing, with the target's stats.
        /// </summary>
        public delegate void OnAttackHitEvent(AttackCollisionData xAtColData, BaseStats xTargetBaseStats, EventArgs e);
        
        public enum Targetable
        {
            Full = 0,
            EngagedOnly = 1,
            Untargetable = 2
        }

        public enum EnvironmentSurface
        {
            Normal = 0,
            Water = 1,
            Snow = 2,
            Wet = 3
        }

        /// <summary>
        /// Holds three independent tick counters, one per kind of ground the player can be running
        /// through; each counter is set elsewhere and counts itself down in Update.
        /// </summary>
        public class RunningInShit
        {
            public int iRunningInHoney = 0;
            public int iRunningInGreenSlime = 0;
            public int iRunningInRedSlime = 0;

            /// <summary>
            /// True while any of the three counters is above zero. For example, honey 0, green
            /// slime 2 and red slime 0 give a sum of 2, so the player still counts as running in
            /// it.
            /// </summary>
            public bool IsRunningInShit
            {
                get
                {
                    return (iRunningInGreenSlime + iRunningInHoney + iRunningInRedSlime) > 0;
                }
            }

            /// <summary>
            /// Each call lowers every positive counter by exactly one and leaves zero counters at
            /// zero. A counter set to 3 therefore keeps IsRunningInShit true for three calls and is
            /// at zero after the third.
            /// </summary>
            public void Update()
            {
                if (iRunningInGreenSlime > 0)
                    iRunningInGreenSlime--;
                if (iRunningInRedSlime > 0)
                    iRunningInRedSlime--;
                if (iRunningInHoney > 0)
                    iRunningInHoney--;
            }
        }

        /// <summary>
        /// Pairs a delegate with a countdown value; this class only stores the two values and never
        /// decrements or invokes anything itself.
        /// </summary>
        public class MethodCountdown
        {
            public Utility.BaseFunction method;
            public int iCountDown;

            public MethodCountdown(Utility.BaseFunction method, int iCountDown)
            {
                this.method = method;
                this.iCountDown = iCountDown;
            }
        }

        /// <summary>
        /// Tracks resurrection progress: who is currently resurrecting, the accumulated counter,
        /// the tick threshold (200 by default) and a handle to the meter sound.
        /// </summary>
        public class ResurrectAid
        {
            public PlayerView xCurrentResurrector = null;
            public int iCounter = 0;
            public int iResurrectTick = 200;
            public SoundSystem.CueWrapper xResurrectMeterSound = null;

            /// <summary>
            /// Clears the resurrector and progress only; iResurrectTick and the sound handle keep
            /// their values across resets.
            /// </summary>
            public void Reset()
            {
                xCurrentResurrector = null;
                iCounter = 0;
            }

        }

        /// <summary>
        /// Sends a custom event. "getters" for the actual event, so to speak.
        /// </summary>
        /// <param name="xAtColData">The collision data instance that was detected.</param>
        /// <param name="xAtPhase">Contains information about the attack. This is not guaranteed to be of value for all attacks.</param>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Clients leave immediately, so none of the effects below run and HitByAttack is not
            // raised on a client. The server or a local game computes everything, and server-only
            // branches send the results out.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            var cus = Program.game;

            // Only a shield block counts here; a block made by a barrier is excluded. An
            // unshielded hit is handled by the else-if further down only while barrier HP is above
            // zero, and a shielded barrier hit takes neither branch.
            if (xAtColData.bShielded == true && xAtColData.bByBarrier == false)
            {
                if (Owner.xEquipment.HasBadge(PinCodex.PinType.ShieldDamageGiveKineticCharges))
                {
                    // A perfect guard doubles the charge gained, so a blocked hit of 30 actual
                    // damage adds 60 charges instead of 30.
                    int iDamageToAdd = xAtColData.iActualDamage * (xBaseStats.bPerfectGuardedThisFrame ? 2 : 1);

                    float fThisCharges;
                    // The first charge starts from 0 when no entry exists yet. Later hits keep
                    // adding to the same float under "KineticCharges", so charges build up over
                    // many blocks.
                    if (dsfArbitraryTemporaryValues.TryGetValue("KineticCharges", out fThisCharges) == false)
                        fThisCharges = 0;

                    (fThisCharges) += iDamageToAdd;
                    dsfArbitraryTemporaryValues["KineticCharges"] = fThisCharges;

                    // Looks up the orbit effect already tied to this badge and creates one only if
                    // none is found, so repeated blocks never stack duplicate orbit watchers.
                    var xOrbit = Watchers.BadgeOrbitParticleEffectWatcher.GetAssociated(Owner, PinCodex.PinType.ShieldDamageGiveKineticCharges);
                    if (xOrbit == null)
                        xOrbit = (Watchers.BadgeOrbitParticleEffectWatcher)cus._EntityMaster_AddWatcher(new Watchers.BadgeOrbitParticleEffectWatcher(Owner, PinCodex.PinType.ShieldDamageGiveKineticCharges), true);
                }

                if (xBaseStats.bPerfectGuardedThisFrame)
                {
                    // The "PGAddHP" entry works as a one-shot flag that is set elsewhere. Removing
                    // it here means only the first perfect guard while the flag exists raises max
                    // HP.
                    if (dsfArbitraryTemporaryValues.ContainsKey("PGAddHP"))
                    {
                        dsfArbitraryTemporaryValues.Remove("PGAddHP");

                        // Max HP is sampled before and after iBaseMaxHP is raised, and current HP
                        // grows by the difference iMaxHP actually shows. For example, 200 before
                        // and 215 after adds 15 HP. The same amount goes into _ichkHPBalance so
                        // both stay in step.
                        int iPreviousMaxHP = xBaseStats.iMaxHP;
                        xBaseStats.iBaseMaxHP += SpellVariable.GetInt(SpellVariable.Handle.Pin_MaxHPIncreaseOnPerfectGuard_MaxHPIncrease);
                        AddToPinVariable(PinCodex.PinType.FirstPGEachRoomRaisesMaxHP, SpellVariable.GetInt(SpellVariable.Handle.Pin_MaxHPIncreaseOnPerfectGuard_MaxHPIncrease));
                        int iChange = xBaseStats.iMaxHP - iPreviousMaxHP;
                        xBaseStats.iHP += iChange;
                        xBaseStats._ichkHPBalance += iChange;
                        // Only the server tells clients about the max-HP change; a local game
                        // needs no message.
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            var om = cus._Network_CreateMessage((NetworkMessageType)129);
                            om.Write((byte)120);
                            om.Write(Owner.xEntity.byPlayerNumberOnServer);
                            cus._Network_SendMessage(om, SequenceChannel.EquipmentChangesOrItemUse_3, NetDeliveryMethod.ReliableOrdered);
                        }

                        Watchers.BadgeOrbitParticleEffectWatcher.Detonate(Owner, PinCodex.PinType.FirstPGEachRoomRaisesMaxHP);
                        // The buff-arrow visual is added only when the owner is the local player.
                        if (Owner == CAS.LocalPlayer)
                            cus._EntityMaster_AddWatcher(new Watchers.BuffArrowsAppearFromGroundEffectWatcher(Owner, "MintGreen", 5), true);
                    }

                    if (Owner.xEquipment.HasBadge(PinCodex.PinType.PerfectGuardIncreasesATKAndMATKForRestOfRoom))
                    {
                        // Each perfect guard adds 0.05 to a running total that persists in
                        // dsfArbitraryTemporaryValues. After three perfect guards the total is
                        // 0.15, and both multiplier effects are added with that whole total rather
                        // than with the 0.05 step.
                        const float fBonusPerLevel = 0.05f;

                        float fThisBonus;
                        if (dsfArbitraryTemporaryValues.TryGetValue("PGAddATKMATK", out fThisBonus) == false)
                            fThisBonus = 0;

                        (fThisBonus) += fBonusPerLevel;
                        dsfArbitraryTemporaryValues["PGAddATKMATK"] = fThisBonus;

                        xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.DC57_PG_RaiseATKAndMien, new BaseStats.EBuffFloat(100000, fThisBonus, EquipmentInfo.StatEnum.ATKMultiplier, false));
                        xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.DC58_PG_RaiseATKAndMien, new BaseStats.EBuffFloat(100000, fThisBonus, EquipmentInfo.StatEnum.MATKMultiplier, false));
                        var xOrbit = Watchers.BadgeOrbitParticleEffectWatcher.GetAssociated(Owner, PinCodex.PinType.PerfectGuardIncreasesATKAndMATKForRestOfRoom);
                        if (xOrbit == null)
                            xOrbit = (Watchers.BadgeOrbitParticleEffectWatcher)cus._EntityMaster_AddWatcher(new Watchers.BadgeOrbitParticleEffectWatcher(Owner, PinCodex.PinType.PerfectGuardIncreasesATKAndMATKForRestOfRoom), true);
                        // The displayed value is the total times 20, so each 0.05 stack adds one
                        // to it.
                        xOrbit.SetOverrideValue((int)(fThisBonus * 20));
                    }

                    // Uses the attack's true owner, so an enemy that fired a projectile can be
                    // marked as well. The enemy must be targetable, and in non-twilight mode it
                    // must also be targetable outside twilight.
                    if (Owner.xEquipment.HasBadge(PinCodex.PinType.PGCastsDeathMark)
                        && xAtPhase.xOwner.GetTrueOwner() is Enemy && (xAtPhase.xOwner.GetTrueOwner() as Enemy).xBaseStats.bUntargetable == false
                        && (bInTwilightMode == true || (xAtPhase.xOwner.GetTrueOwner() as Enemy).xBaseStats.bUntargetableForNonTwilight == false))
                    {
                        Enemy xTargetEnemy = xAtPhase.xOwner.GetTrueOwner() as Enemy;

                        _Spells_DeathMarkInstance xOldInstance = _Spells_DeathMarkInstance.GetActiveInstanceOfEnemy(xTargetEnemy);
                        if (xOldInstance != null)
                            if (xOldInstance.iDetonationCounter == 0) // else wait a split second til this instance wins over the old one, and old one's nice effects don't get temporarily undone by the new DM being temporarily in progress, etc.
                                xOldInstance.Detonate();

                        // Damage is (ATK + MATK) times the base percentage plus twice the
                        // per-level percentage. With ATK 100, MATK 50, base 100 and per level 50,
                        // this gives 150 + 150 = 300.
                        int iPowerLevel = 3;
                        int iDamage = (int)((Owner.xEntity.xBaseStats.iATK + Owner.xEntity.xBaseStats.iMATK) * (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkMaxDamage_MultiplierOfATKAndMATKInPCTBase) / 100f));
                        iDamage += (int)((Owner.xEntity.xBaseStats.iATK + Owner.xEntity.xBaseStats.iMATK) * (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkMaxDamage_MultiplierOfATKAndMATKInPCTPerLevel) / 100f) * 2f);

                        // The float array passes damage, enemy ID and power level. The same values
                        // are also written straight into the instance's fields before Spawn is
                        // called, so they are in place when it starts.
                        var xDM = (_Spells_DeathMarkInstance)cus._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Utility_DeathMark, Owner.xEntity, xTargetEnemy.xTransform.v2Pos, true, new float[] { iDamage, xTargetEnemy.iID, iPowerLevel });
                        xDM.iMaxAmount = iDamage;
                        xDM.xEnemy = xTargetEnemy;
                        xDM.iPowerLevel = iPowerLevel;
                        xDM.Spawn();
                    }
                } //end if guarded

                // An active sun-shield instance is told whether the block was perfect or normal;
                // without an active instance nothing happens.
                if (Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect._CN17_SunShield))
                {
                    var xRunner = _Spells_SunShieldSun.GetActiveInstanceOfPlayer(Owner);
                    if (xRunner != null)
                    {
                        if (xBaseStats.bPerfectGuardedThisFrame)
                        {
                            xRunner.OnPerfectGuard();
                        }
                        else
                        {
                            xRunner.OnNormalGuard();
                        }
                    }
                }

                // The EP gain depends on whether the block was perfect. A "cog" cooldown entry
                // marks a window of reduced gain.
                if (Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect._GearShield))
                {
                    int iEPGain;
                    if (xBaseStats.bPerfectGuardedThisFrame)
                        iEPGain = SpellVariable.GetInt(SpellVariable.Handle.Equipment_CogShield_EpRegOnPerfectGuard);
                    else
                        iEPGain = SpellVariable.GetInt(SpellVariable.Handle.Equipment_CogShield_EpRegOnRegularGuard);

                    // While the window is open, the gain is quartered by integer division, so 10
                    // becomes 2. Later blocks inside the window do not restart it.
                    if (dsiArbitraryCooldowns.ContainsKey("cog"))
                    {
                        iEPGain /= 4;
                    }
                    else
                    {
                        // With no window open, the full gain applies and a window starts, with its
                        // length converted from seconds to 60 ticks per second.
                        dsiArbitraryCooldowns["cog"] = new Utility.CInt((int)(SpellVariable.Get(SpellVariable.Handle.Equipment_CogShield_DiminishedGainDurationInSeconds) * 60));
                    }

                    xBaseStats.AddEP(iEPGain);

                    // The glimmer effect is only drawn for the local player.
                    if (Owner == CAS.LocalPlayer)
                    {
                        var xEffect = cus._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PotionEffect_DefenseGlimmer, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        xEffect.xRenderComponent.xTransform = xTransform; // static component is rendered centered to the TransformComponent, so no more offsets needed
                    }
                }

                // Gift-box shield blocks burst into confetti from just in front of the player.
                if (Owner.xEquipment.DisplayShield.enItemType == ItemCodex.ItemTypes._Shield_GiftBoxShield)
                {
                    Vector2 dir = Utility.AnimationDirectionToVector2(byAnimationDirection);
                    Vector2 start = this.xTransform.v2Pos + new Vector2(0, 5);
                    // The start point is shifted 5 units by facing direction: X moves for
                    // directions 1 and 3, Y moves for direction 2, and direction 0 keeps the base
                    // offset only.
                    if (byAnimationDirection == 1)
                        start.X += 5;
                    else if (byAnimationDirection == 3)
                        start.X -= 5;
                    else if (byAnimationDirection == 2)
                        start.Y -= 5;

                    // 7 particles for a normal block and 20 for a perfect guard.
                    int iCount = 7;
                    if (xBaseStats.bPerfectGuardedThisFrame)
                        iCount = 20;

                    for (int j = 0; j < iCount; j++)
                    {
                        var fx = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Red;
                        // Next(5) gives 0 to 4. Values 0 to 3 pick blue, green, pink or yellow,
                        // and 4 keeps red, so each of the five colours has a one-in-five chance.
                        int iCol = CAS.RandomInVisual.Next(5);
                        if (iCol == 0)
                            fx = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Blue;
                        if (iCol == 1)
                            fx = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Green;
                        if (iCol == 2)
                            fx = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Pink;
                        if (iCol == 3)
                            fx = SortedAnimated.SortedAnimatedEffects._HitEffect_ConfettiParticle_Yellow;
                        // Each particle leaves within ±0.9 radians of the facing direction. Its
                        // speed is 2.2 times a factor between 0.2 and 1.0, so from 0.44 to 2.2.
                        // Visual random is used, so the confetti has no effect on logic
                        // randomness.
                        var ret = Utility.RotateDirectionVector(dir, -.9f + ((float)CAS.RandomInVisual.NextDouble() * 1.8f));
                        var anim = cus._EffectMaster_AddEffect(new _Effect_MovingAnimated(start, fx, ret * 2.2f * (0.2f + 0.8f * (float)CAS.RandomInVisual.NextDouble()), 30, 5, 0.95f, RenderMaster.SubRenderLayer.Unregistered));
                        anim.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                    }

                    // The server forwards the confetti event and the perfect-guard flag to
                    // clients, which skipped this method, so they can show it too.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        OutMessage om = cus._Network_CreateMessage();
                        om.Write((byte)255); // cid
                        om.Write((byte)8); // spell event
                        om.Write((byte)1); // gift box shield success
                        om.Write(xBaseStats.bPerfectGuardedThisFrame);
                        om.Write(Owner.iConnectionIdentifier);
                        cus._Network_SendMessage(om, 9, NetDeliveryMethod.ReliableOrdered);
                    }
                }

                // Checks the shield item's own special effects rather than the active-effect list,
                // and triggers only on normal blocks.
                if (Owner.xEquipment.xShield.lenSpecialEffects.Contains(EquipmentInfo.SpecialEffect._DC13_MushroomSnipper) && !xBaseStats.bPerfectGuardedThisFrame)
                {
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                        return;

                    double dub = CAS.RandomInLogic.NextDouble();
                    cus.xSoundSystem.PlayCue("Hydra_SporeCloudExplodes", xTransform.v2Pos);
                    List<Vector2> places = new List<Vector2>();
                    int lowbit = xCollisionComponent.ibitCurrentColliderLayer;
                    // Tries to place up to 6 spore spots. Each spot gets up to 8 random attempts 5
                    // to 20 units from the player. An attempt is rejected if it lies within 12
                    // units of an accepted spot or hits static collision within radius 5 on the
                    // player's current layer.
                    for (int i = 0; i < 6; i++)
                    {
                        int attempts = 0;
                        Vector2 pos = Vector2.Zero;
                        while (attempts < 8)
                        {
                            Vector2 attempt = xTransform.v2Pos + Vector2.Zero + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * (5 + 15 * (float)CAS.RandomInLogic.NextDouble());
                            bool crowded = false;
                            for (int j = 0; j < places.Count; j++)
                                crowded |= Vector2.Distance(places[j], attempt) < 12f; // 16=my spore cloud radius, so tht two (nearly) touch at max
                            if (!crowded && !(cus._CollisionMaster_CheckVsStatic(attempt, 5f, lowbit)))
                            {
                                pos = attempt;
                                break;
                            }
                            attempts++;
                        }
                        // Vector2.Zero serves as the "nothing found" marker, so a spot whose 8
                        // attempts all fail is dropped, and fewer than 6 mushrooms may grow.
                        if (pos != Vector2.Zero)
                            places.Add(pos);
                    }
                    cus._EntityMaster_AddWatcher(new Watchers.GrowSomeDamnMushrooms_MtBloom(xTransform.v2Pos, places, xCollisionComponent.ibitCurrentColliderLayer, xRenderComponent.fVirtualHeight, 400, 20), true);
                }

                // Spiked shield recoil needs a melee attack whose direct owner is an enemy that is
                // targetable under the same twilight rules as above.
                if (Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect._DC20_SpikedShield)
                    && xAtPhase.xStats.bIsProjectile == false
                    && xAtPhase.xOwner is Enemy
                    && (xAtPhase.xOwner as Enemy).xBaseStats.bUntargetable == false
                    && (bInTwilightMode == true || (xAtPhase.xOwner as Enemy).xBaseStats.bUntargetableForNonTwilight == false))
                {
                    // Recoil equals the attack's base damage, halved by integer division on a
                    // normal block, so 25 becomes 12. The enemy's defense is then applied. The
                    // AttackPhase has breaking power -1.
                    int iDamagePortionRecoil = xAtPhase.xStats.iBaseDamage;
                    if (xBaseStats.bPerfectGuardedThisFrame == false)
                        iDamagePortionRecoil /= 2;
                    Program.game._Enemy_TakeArbitraryDamage(xAtPhase.xOwner as Enemy, Program.game._AttackStats_CalculateDefenseReduction(iDamagePortionRecoil, (xAtPhase.xOwner as Enemy).xBaseStats), 0, new AttackPhase(this) { xStats = { iBreakingPower = -1 } } );
                }

                // Shrine shield recoil uses the same formula but also allows projectiles and skips
                // the targetability checks. It is independent of the spiked shield, so both can
                // fire on one block.
                if (Owner.xEntity.xBaseStats.IsBuffActive(BaseStats.StatusEffectSource.ShrineBuffShield) && xAtPhase != null && xAtPhase.xOwner is Enemy)
                {
                    int iDamagePortionRecoil = xAtPhase.xStats.iBaseDamage;
                    if (xBaseStats.bPerfectGuardedThisFrame == false)
                        iDamagePortionRecoil /= 2;
                    Program.game._Enemy_TakeArbitraryDamage(xAtPhase.xOwner as Enemy, Program.game._AttackStats_CalculateDefenseReduction(iDamagePortionRecoil, (xAtPhase.xOwner as Enemy).xBaseStats), 0, new AttackPhase(this) { xStats = { iBreakingPower = -1 } });
                }

                if (Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_KineticEnergy) > 0)
                {
                    // EP per blocked hit is the per-level value times the talent level, truncated
                    // to an int.
                    int iEPPerShieldHit = (int)(SpellVariable.Get(SpellVariable.Handle.Talent_KineticEnergy_EPRegPerShieldHit) * Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_KineticEnergy));
                    xBaseStats.AddEP(iEPPerShieldHit);
                }
            }
            else if (xAtColData.bShielded == false && xBaseStats.iBarrierHP > 0)
            {
                // The barrier breaks only when the attack's breaking power is at or above the
                // configured threshold; weaker hits leave it standing.
                if (xAtPhase.xStats.iBreakingPower >= SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BarrierMaxBreakingPowerBeforeBreak))
                {
                    var xRunner = _Spells_BarrierInstance.GetActiveInstanceOfPlayer(Owner);
                    if (xRunner != null)
                    {
                        xRunner.Break();
                    }
                }
            }

            // The thorn worm card works on any hit, blocked or not, as long as the attacker is a
            // targetable enemy and the attack is melee.
            if (Owner.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.TimeTemple_Worm)
                && xAtPhase.xStats.bIsProjectile == false
                && xAtPhase.xOwner is Enemy
                && (xAtPhase.xOwner as Enemy).xBaseStats.bUntargetable == false
                && (bInTwilightMode == true || (xAtPhase.xOwner as Enemy).xBaseStats.bUntargetableForNonTwilight == false))
            {
                // The percentage is turned into a 0 to 1 chance, so 15 means a roll of 0.15 or
                // below procs.
                if (CAS.RandomInLogic.NextDouble() <= SpellVariable.Get(SpellVariable.Handle.Card_ThornWorm_ProcChancePct) / 100f)
                {
                    int iDamage = xBaseStats.iATK + xBaseStats.iMATK;
                    iDamage = (int)(iDamage * SpellVariable.Get(SpellVariable.Handle.Card_ThornWorm_ATKandMATKRatio));

                    // Damage is capped at the attacker's base damage. For ATK 80, MATK 40 and
                    // ratio 0.5, the result of 60 is lowered to 45 if the attack's base damage is
                    // 45.
                    if (iDamage > xAtPhase.xStats.iBaseDamage)
                        iDamage = xAtPhase.xStats.iBaseDamage;

                    Program.game._Enemy_TakeArbitraryDamage(xAtPhase.xOwner as Enemy, Program.game._AttackStats_CalculateDefenseReduction(iDamage, (xAtPhase.xOwner as Enemy).xBaseStats), 0, new AttackPhase(this) { xStats = { iBreakingPower = -1 } });
                }
            }

            // Effects triggered by any perfect guard, whether or not the shield branch above ran.
            if (xBaseStats.bPerfectGuardedThisFrame)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    if (xBaseStats.xStaticTouchInstance != null)
                        xBaseStats.xStaticTouchInstance.AddOrbs(SpellVariable.GetInt(SpellVariable.Handle.Spells_StaticTouch_BallsPerPG), true);

                    if (xAtPhase.xOwner is Enemy)
                    {
                        Enemy xOwnerAsEnemy = xAtPhase.xOwner as Enemy;
                        BaseStats xTargetBaseStats = xOwnerAsEnemy.xBaseStats;

                        // This must come before the riposte and camera shield checks, because both
                        // read bUltimateGuard and should see it already cleared.
                        if (xOwnerAsEnemy.xBaseStats.bDisableUltimateGuardOnPerfectGuard)
                            xOwnerAsEnemy.xBaseStats.bUltimateGuard = false;

                        // talent: riposte
                        if (xTargetBaseStats.bUltimateGuard == false && Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Melee_Riposte) > 0)
                        {
                            // The percentage is the per-level value times the talent level divided
                            // by 100. At 20 per level and level 2, ATK 150 deals 60 before the
                            // enemy's defense is applied.
                            float fPct = SpellVariable.Get(SpellVariable.Handle.Talent_Riposte_DamageInPCTOfATK) * Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Melee_Riposte) / 100f;
                            int iDamage = (int)(xBaseStats.iATK * fPct);

                            iDamage = Program.game._AttackStats_CalculateDefenseReduction(iDamage, xTargetBaseStats);
                            Program.game._Enemy_TakeArbitraryDamage(xOwnerAsEnemy, iDamage, 0, new AttackPhase(this));


                            // The effect is placed at the point on the enemy's first hitbox
                            // closest to the player, or at the enemy's position if it has no
                            // hitbox.
                            Vector2 hitpoint = xOwnerAsEnemy.xTransform.v2Pos;
                            if (xOwnerAsEnemy.xCollisionComponent.lxHitboxColliders.Count > 0)
                            {
                                hitpoint = xOwnerAsEnemy.xCollisionComponent.lxHitboxColliders[0].GetClosestPoint(xTransform.v2Pos);
                            }
                            CreateHitEffect(HitEffectMap.HitEffectEvent.OneHandedRight, HitEffectMap.Modifier.Default, hitpoint, xOwnerAsEnemy);
                        }

                        if (Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect._DC17_CameraLens))
                        {
                            // The duration is given in seconds and converted at 60 ticks per
                            // second.
                            int iCritIncreaseBoost = SpellVariable.GetInt(SpellVariable.Handle.Equipment_CameraLens_CritIncreaseBoost);
                            int iDuration = (int)(SpellVariable.Get(SpellVariable.Handle.Equipment_CameraLens_CritIncreaseDurationInSeconds) * 60);

                            // we overwrite the old instance of this buff
                            xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.Equipment_CameraLensCritIncrease);
                            xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Equipment_CameraLensCritIncrease, new BaseStats.EBuffFloat(iDuration, iCritIncreaseBoost, EquipmentInfo.StatEnum.Crit, false));
                        }

                        if (Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect._DC18_CameraShield)
                            && xAtPhase.xStats.bIsProjectile == false)
                        {
                            // A short circular flash is placed by facing direction. Only direction
                            // 0 keeps the default virtual height; the other directions lift it to
                            // 5.
                            TransformComponent xTrans = new TransformComponent(xTransform.v2Pos);
                            StaticRenderComponent xStat = new StaticRenderComponent(RenderMaster.txCircleRad25, xTrans);

                            if (byAnimationDirection == 0)
                                xTrans.v2Pos += new Vector2(0, -9);
                            else if (byAnimationDirection == 1)
                                xTrans.v2Pos += new Vector2(7, -8);
                            else if (byAnimationDirection == 2)
                                xTrans.v2Pos += new Vector2(1, -6);
                            else if (byAnimationDirection == 3)
                                xTrans.v2Pos += new Vector2(-7, -8);
                            if (byAnimationDirection != 0)
                                xStat.fVirtualHeight = 5f;
                            var xEffect = new _Effect_GenericFadeOut(xStat, 0, .05f, 0.4f);
                            Program.game._EffectMaster_AddEffect(xEffect);

                            // The stun is skipped against ultimate guard or stun immunity, and its
                            // tick count is narrowed to ushort.
                            if (xTargetBaseStats.bUltimateGuard == false && xTargetBaseStats.bStunImmune == false)
                            {
                                float iDurationInTicks = SpellVariable.Get(SpellVariable.Handle.Equipment_CameraShield_StunDurationInSeconds) * 60;
                                Program.game._Enemy_Stun(xAtPhase.xOwner as Enemy, (ushort)iDurationInTicks);
                            }
                        }

                        // The beam fires only when no cooldown entry exists. The entry is added
                        // before the beam spawns, so further perfect guards are ignored until it
                        // is removed elsewhere.
                        if (Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect._DC19_SolemShield)
                            && deniSpellsOnCooldown.ContainsKey(SpellCodex.SpellTypes._SolemShield_Beam) == false)
                        {
                            deniSpellsOnCooldown.Add(SpellCodex.SpellTypes._SolemShield_Beam, new Utility.CInt(15));

                            Vector2 v2BackFire = xTransform.v2Pos;
                            // The beam sweeps along the facing direction from 15 to 130 units out,
                            // and its visible origin is shifted per direction.
                            Vector2 v2Start = xTransform.v2Pos + Utility.AnimationDirectionToVector2(byAnimationDirection) * 15f;
                            Vector2 v2End = xTransform.v2Pos + Utility.AnimationDirectionToVector2(byAnimationDirection) * 130f;

                            if (byAnimationDirection == 0)
                                v2BackFire += new Vector2(0, -9);
                            else if (byAnimationDirection == 1)
                                v2BackFire += new Vector2(10, -4);
                            else if (byAnimationDirection == 2)
                                v2BackFire += new Vector2(4, 1);
                            else if (byAnimationDirection == 3)
                                v2BackFire += new Vector2(-10, -4);

                            // The positions, direction and height go into the float array and are
                            // also written into the instance's fields directly.
                            _Spells_SolemShieldBeam xBeam = (_Spells_SolemShieldBeam)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._SolemShield_Beam, this, v2Start, true, new float[] { v2BackFire.X, v2BackFire.Y, v2Start.X, v2Start.Y, v2End.X, v2End.Y, byAnimationDirection, xRenderComponent.fVirtualHeight });
                            xBeam.v2BeamOrigin = v2BackFire;
                            xBeam.v2TargetEnd = v2End;
                            xBeam.v2TargetStart = v2Start;
                            xBeam.v2CurrentTarget = v2Start;
                            xBeam.byDir = byAnimationDirection;
                            xBeam.xAttackPhaseEnemy.xStats.v2KnockbackDirectionOverride = Utility.AnimationDirectionToVector2(xBeam.byDir);
                            xBeam.xAttackPhaseEnemy.xStats.v2SideKnockbackOverride = (Utility.AnimationDirectionToVector2(xBeam.byDir) * .35f);
                            // Beam damage is ATK + MATK. The collider layer is copied from the
                            // player so the beam hits on the player's current layer.
                            xBeam.xAttackPhaseEnemy.xStats.iBaseDamage = xBaseStats.iATK + xBaseStats.iMATK;
                            xBeam.xAttackPhaseEnemy.xStats.fKnockBack = 5f;
                            xBeam.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xCollisionComponent.ibitCurrentColliderLayer;

                            xBeam.cueBlastSound = Program.game.xSoundSystem.PlayCue("SolemLaserBlast", xBeam.xTransform);

                            xBeam.delRender = new DelegateRenderComponent(xBeam.RenderLine);
                            // Direction 0 registers the line in the sorted layer, anchored at the
                            // origin; other directions draw above the sorted layer.
                            if (byAnimationDirection != 0)
                                Program.game.xRenderMaster.RegisterAboveSorted(xBeam.delRender);
                            else
                            {
                                Program.game.xRenderMaster.RegisterSortedRenderComponent(xBeam.delRender);
                                xBeam.delRender.xTransform = new TransformComponent(v2BackFire);
                            }
                            xBeam.AddMovementCol();
                        }

                        if (xTargetBaseStats.bChillImmunity == false && Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect._DC7_WardenBlock))
                        {
                            // All Warden Block effects last 3 seconds, which is 180 ticks.
                            float iFreezeOrbsTimeInTicks = 3 /*seconds*/* 60 /*ticks*/;
                            float iSlowGrade = SpellVariable.Get(SpellVariable.Handle.Equipment_WintersGuard_SlowGrade);
                            float iFreezeChance = SpellVariable.Get(SpellVariable.Handle.Equipment_WintersGuard_FreezeChance);

                            // The chilled check runs before chill is applied here, so the first
                            // proc rolls with the base chance and later procs against an already
                            // chilled enemy use the modified chance.
                            if (xTargetBaseStats.deniStatusChangeDuration.ContainsKey(BaseStats.StatusEffectSource.SynchronousChilled))
                                iFreezeChance *= SpellVariable.Get(SpellVariable.Handle.Spells_Ice_FreezeProbabilityModifierWhenChilled);

                            xTargetBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.SynchronousChilled, (int)iFreezeOrbsTimeInTicks);
                            xTargetBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.SynchronousUnseen, (int)iFreezeOrbsTimeInTicks);

                            if (xTargetBaseStats.bSlowImmunity == false)
                                xTargetBaseStats.AddPercentageMoveSpeedDeBuff(new BaseStats.BuffFloat((int)iFreezeOrbsTimeInTicks, iSlowGrade), false);

                            // The freeze roll only happens against enemies that are not
                            // freeze-immune, and each freeze takes a fresh ID from the pool.
                            if (xTargetBaseStats.bFreezeImmunity == false && CAS.RandomInLogic.NextDouble() < iFreezeChance)
                                Program.game._Enemy_Freeze(xAtPhase.xOwner as Enemy, (ushort)iFreezeOrbsTimeInTicks, ISpellInstance.iIDPool++);
                        }
                    }
                }
            }

            // Subscribers are notified only after every effect above has run, so they see the
            // updated stats. It is never raised on clients because of the early return.
            if (HitByAttack != null)
                HitByAttack(this, xAtColData, xAtPhase, e);
        }

        /// <summary>
        /// Creates a new hit effect based on the player shooting the effect. The owner of the effect is the player, but the effect itself is meant to be a reaction
        /// to the thing that was hit (and the thing that receives the proper network command later on). The position is the actual point of impact where the attack
        /// would appear to hit, not the actual center of the receiver, so that "basic hits" can appear in the center and bigger attacks sort of be gradient across the
        /// width of the enemy.
        /// </summary>
        /// <param name="enEvent">The event that happened in relation to the hit that should be displayed.</param>
        /// <param name="v2PointOfImpact">The world position of the effect</param>
        /// <param name="xThingHit">The entity that was hit and will receive a network command later.</param>
        public void CreateHitEffect(HitEffectMap.HitEffectEvent enEvent, HitEffectMap.Modifier enModifier, Vector2 v2PointOfImpact, IEntity xThingHit)
        {
            // The map entry for this event and modifier chooses the animation and the flags
            // applied below.
            var ent = HitEffectMap.GetEntry(enEvent, enModifier);
            SortedAnimated.SortedAnimatedEffects effect = ent.enEffect;
            var fx = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2PointOfImpact, effect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            // Follow attaches the effect to the hit entity's transform and keeps the impact point
            // as an offset. An impact at (110,50) on an entity at (100,50) gives an offset of
            // (10,0), so the effect moves with the entity.
            if ((ent.enSpecialFlags & HitEffectMap.Entry.SpecialFlags.Follow) == HitEffectMap.Entry.SpecialFlags.Follow)
            {
                fx.xRenderComponent.xTransform = xThingHit.xTransform;
                fx.xRenderComponent.v2OffsetRenderPos = v2PointOfImpact - fx.xRenderComponent.xTransform.v2Pos;
            }
            if ((ent.enSpecialFlags & HitEffectMap.Entry.SpecialFlags.RotateTowards) == HitEffectMap.Entry.SpecialFlags.RotateTowards)
            {
                // Points the effect along the line from this player to the impact, plus π/2. An
                // impact straight to the right gives atan2 0 + π/2.
                Vector2 pete = (v2PointOfImpact - xTransform.v2Pos);
                pete.Normalize();
                float andy = (float)Math.Atan2(pete.Y, pete.X) + (float)(Math.PI / 2.0);
                fx.xRenderComponent.fRotation += andy;
            }

            if ((ent.enSpecialFlags & HitEffectMap.Entry.SpecialFlags.RotateRandomly) == HitEffectMap.Entry.SpecialFlags.RotateRandomly)
            {
                // Adds a random turn between 0 and 2π on top of any rotation set above.
                fx.xRenderComponent.fRotation += (float)(CAS.RandomInVisual.NextDouble()) * 2 * (float)Math.PI;
            }
            
            // The player's virtual height is added so the effect appears at the attacker's
            // elevation.
            fx.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;

            // Enemies flagged for subtle hit effects get the effect at 70% scale and alpha.
            if (xThingHit is Enemy && (xThingHit as Enemy).bSubtleHitEffects)
            {
                fx.xRenderComponent.fScale = .7f;
                fx.xRenderComponent.fAlpha = .7f;
            }

            Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent(Owner, fx.xRenderComponent as AnimatedRenderComponent);

            // Only the server forwards hit effects, and only for enemy targets. It sends one
            // message to each player other than the local one, with the impact coordinates
            // truncated to ushort.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                var cus = Program.GetTheGame();
                if (xThingHit.enEntityType == IEntity.EntityType.Enemy)
                {
                    Enemy xEnemyHit = xThingHit as Enemy;
                    foreach (PlayerView other in cus.dixPlayers.Values)
                        if (other != cus.xLocalPlayer)
                        {
                            OutMessage om = Program.game._Network_CreateMessage();
                            om.Write((byte)54);
                            om.Write(Owner.iConnectionIdentifier);
                            om.Write(xEnemyHit.iID);
                            om.Write((byte)(ushort)enEvent);
                            om.Write((byte)enModifier);
                            om.Write((ushort)v2PointOfImpact.X);
                            om.Write((ushort)v2PointOfImpact.Y);
                            Program.game._Network_SendMessage(om, other, 9, NetDeliveryMethod.ReliableOrdered);
                        }
                }
            }
        }

        /// <summary>
        /// The player is its own true owner, so lookups such as the death-mark check above stop at
        /// this entity.
        /// </summary>
        public override IEntity GetTrueOwner()
        {
            return this;
        }
    }
}

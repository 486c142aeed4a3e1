/*
 * Handles damage, death, healing, crowd control and targeting for enemies, damage for players and
 * NPCs, and the per-frame collision pass that turns attack overlaps into hits, all on shared Game1
 * state such as dixPlayers, dixEnemyList, xEntityMaster and xCollisionMaster.
 * _CollisionMaster_HandleCollisions separates movement colliders and, unless this instance is a
 * client, tries every attackbox. Each hit goes through _CollisionMaster_ResolveAttackHit, which
 * applies defense, damage modifiers and crit before handing the result to _NPC_TakeDamage,
 * _Enemy_TakeDamage or _Player_TakeDamage. An enemy brought to 0 HP reaches _Enemy_HandleDeath,
 * which grants experience, tells every enemy the actor is gone and lets the behaviour play its
 * death. When this instance is the server, most of these changes are repeated to every initialized
 * remote player as ReliableOrdered messages, and clients apply damage without killing anything
 * themselves.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Lidgren.Network;
using Behaviours;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Enemy Methods
        public void _Enemy_EnterAttackAnimation(Enemy xEnemy, ushort iAnimation)
        {
            // RestartIfPlaying replays the animation from its first frame even when the enemy is
            // already in it, so a repeated attack starts over.
            xEnemy.xRenderComponent.SwitchAnimation(iAnimation, Animation.CancelOptions.RestartIfPlaying);
            // Enemies without an attack phase category only switch animation; no phase is loaded
            // for them.
            if (!string.IsNullOrEmpty(xEnemy.sAttackPhaseCategory))
            {
                xEnemy.xAttackPhase.LoadAttackPhase(xEnemy.sAttackPhaseCategory, iAnimation);
            }
            // Only a server sends, and only for enemies with both sync flags set; any other enemy
            // plays the animation locally only.
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server && xEnemy.bEnableNetworkSynch_Server && xEnemy.bSyncAnimationWithServer)
            {
                foreach (PlayerView xPlayer in dixPlayers.Values)
                {
                    // The local player is the server itself and already has the change, and
                    // players not yet initialized to the server are skipped; every broadcast in
                    // this file filters the same way.
                    if (xPlayer != xLocalPlayer && xPlayer.bInitializedToServer)
                    {
                        OutMessage xOut = _Network_CreateMessage();
                        // The message is written as a message byte, the enemy id as a short, the
                        // current in-game frame count as an int and the animation as a short, in
                        // this order.
                        xOut.Write((byte)14);
                        xOut.Write((short)xEnemy.iID);
                        xOut.Write((int)xStateMaster.iInGameFrameUpdates);
                        xOut.Write((short)iAnimation);
                        _Network_SendMessage(xOut, xPlayer, SequenceChannel.MonsterStuff_5, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }

        /// <summary>
        /// Living, targetable players, followed (if asked) by the extra NPC targets of the level.
        /// </summary>
        public List<WorldActor> _Enemy_GetTargetList(EnemyBehaviour xBehaviour, bool bIncludeNPCTargets = true)
        {
            // Built fresh on every call, so callers may change the returned list.
            List<WorldActor> lxTargets = new List<WorldActor>();
            foreach (PlayerView xView in dixPlayers.Values)
            {
                // Dead players, untargetable ones and entities already flagged for destruction are
                // never targets.
                if (xView.xViewStats.bIsDead || xView.xEntity.xBaseStats.bUntargetable || xView.xEntity.bToBeDestroyed)
                {
                    continue;
                }
                lxTargets.Add(xView.xEntity);
            }
            if (bIncludeNPCTargets)
            {
                foreach (WorldActor xActor in xEntityMaster.lxNPCTargets)
                {
                    // The Contains check keeps an NPC target from appearing twice when it is also
                    // in the player list.
                    if (!xActor.bToBeDestroyed && !lxTargets.Contains(xActor))
                    {
                        lxTargets.Add(xActor);
                    }
                }
            }
            return lxTargets;
        }

        public WorldActor _Enemy_GetClosestTarget(EnemyBehaviour xBehaviour, bool bIncludeNPCTargets = true, float fMaxDistance = 99999f, bool bRayCast = true)
        {
            WorldActor xClosest = null;
            // The search starts at fMaxDistance, so a target at or beyond it never wins and the
            // result is null when nothing qualifies.
            float fClosest = fMaxDistance;
            foreach (WorldActor xTarget in _Enemy_GetTargetList(xBehaviour, bIncludeNPCTargets))
            {
                // The target must share at least one current collider layer bit with the searching
                // enemy; a bitwise AND of 0 means they can't interact.
                if ((xTarget.xCollisionComponent.ibitCurrentColliderLayer & xBehaviour.xOwner.xCollisionComponent.ibitCurrentColliderLayer) == 0)
                {
                    continue;
                }
                float fDist = Vector2.Distance(xTarget.xTransform.v2Pos, xBehaviour.xOwner.xTransform.v2Pos);
                // The ray cast runs only for a target already nearer than the best so far, and a
                // true result means statics block the line, so that target is passed over. Because
                // the test is strict, of two equally distant targets the first in list order wins.
                if (fDist < fClosest && (!bRayCast || !_CollisionMaster_RayCastVsStatic(xBehaviour.xOwner.xTransform.v2Pos, xTarget.xTransform.v2Pos, 3f, 3, Utility.CreateIntMask(new int[] { 30 }))))
                {
                    xClosest = xTarget;
                    fClosest = fDist;
                }
            }
            return xClosest;
        }

        /// <summary>
        /// The difficulty step enemies scale by: the base difficulty, raised by one in RogueLike mode
        /// while below 3.
        /// </summary>
        public int _Enemy_GetDifficultyModifier()
        {
            // For example, a base difficulty of 1 in RogueLike gives 2 and a base of 2 gives 3,
            // while 3 stays 3 and any higher value passes through unchanged.
            int iDifficulty = GameSessionData.iBaseDifficulty;
            if (CAS.GameMode == StateMaster.GameModes.RogueLike && iDifficulty < 3)
            {
                iDifficulty++;
            }
            return iDifficulty;
        }

        public int _Enemy_GetEffectivePlayerNumber()
        {
            // In RogueLike the count comes from the run, so it can differ from the number of
            // players connected right now.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                return xGameSessionData.xRogueLikeSession.iPlayersInRun;
            }
            // Outside RogueLike every entry of dixPlayers counts, the local player included.
            return dixPlayers.Count;
        }

        public void _Enemy_TakeArbitraryDamage(Enemy xEnemy, int iDamage, byte byDamageType = 0, AttackPhase xAtPhase = null)
        {
            // A missing phase is replaced by one owned by a fresh EntityShell, so
            // _Enemy_TakeDamage always receives a phase.
            if (xAtPhase == null)
            {
                xAtPhase = new AttackPhase(new EntityShell());
            }
            _Enemy_TakeDamage(xEnemy, iDamage, byDamageType, xAtPhase);
        }

        /// <summary>
        /// Takes HP off the enemy, shows the damage number, tells clients and kills the enemy at 0 HP.
        /// See BaseStats.DamageType for the damage types.
        /// </summary>
        public void _Enemy_TakeDamage(Enemy xEnemy, int iDamage, byte byDamageType, AttackPhase xAtPhase)
        {
            // Null enemies and enemies already defeated take nothing, so hits landing after a
            // death can't kill or count twice.
            if (xEnemy == null || xEnemy.bDefeated)
            {
                return;
            }
            // Damage goes to the stats named by xDealDamageToThisInstead when they are set, so
            // enemies that share stats share one HP pool. The ultimate guard below is still read
            // from the enemy's own stats.
            BaseStats xStats = xEnemy.xBaseStats.xDealDamageToThisInstead ?? xEnemy.xBaseStats;
            // An enemy under ultimate guard takes no damage (its hit flash stays white; the rooms
            // that guard enemies lift the guard before they kill them).
            if (iDamage < 0 || xEnemy.xBaseStats.bUltimateGuard)
            {
                iDamage = 0;
            }
            xStats.TakeBaseDamage(iDamage);
            // Subscribers hear of every hit, including one cut to 0 by the guard or by negative
            // input.
            delEnemyDamaged?.Invoke(xEnemy, iDamage, byDamageType);
            // The floor is a share of the max HP (the eye's 0.2 on its wall, Dalbedex's 0.22).
            if (xStats.fHPCantGoBelow >= 0 && xStats.iHP < xStats.fHPCantGoBelow * xStats.iMaxHP)
            {
                // With fHPCantGoBelow 0.2 and iMaxHP 500, an HP of 80 is raised back to 100; a
                // negative fHPCantGoBelow switches this floor off.
                xStats.iHP = (int)(xStats.fHPCantGoBelow * xStats.iMaxHP);
            }
            // A non-fatal attack leaves 1 HP instead of killing, unless the damage type is True.
            // It runs after the HP floor, so either one can keep the enemy alive.
            if (xAtPhase != null && xAtPhase.xStats.bNonFatal && xStats.iHP <= 0 && byDamageType != (byte)BaseStats.DamageType.True)
            {
                xStats.iHP = 1;
                xStats.bSurvivedNonFatal = true;
            }
            // A boss's bar shakes at each hit; Dalbedex's also counts the hits of his berserk.
            MiniBossHPRenderComponent xBossBar = (xEnemy as Boss)?.xHPRenderComponent as MiniBossHPRenderComponent;
            if (xBossBar is DalbedexBossHPRenderComponent xDalbedexBar)
                xDalbedexBar.OnHit(iDamage);
            else
                xBossBar?.OnHit();
            // Without a phase the breaking power is 0; it feeds both the combo and the broadcast
            // below.
            int iBreakingPower = xAtPhase != null ? xAtPhase.xStats.iBreakingPower : 0;
            // The hit flash restarts on every hit, except while an enemy with bOverrideHitEffect
            // still has a flash running.
            if (!xEnemy.bOverrideHitEffect || xEnemy.iHitEffect <= 0)
            {
                xEnemy.iHitEffect = (int)Enemy.kfHitEffectTimer;
            }
            // Numbers appear only for non-True damage above 0 on enemies that display them, and
            // only while the damage number option is 2 or lower.
            if (byDamageType != (byte)BaseStats.DamageType.True && xEnemy.bDisplayDamageNumbers && iDamage > 0 && xOptions.byDamageNumbers <= 2)
            {
                // A negative breaking power counts as 0 in the combo.
                xEnemy.AddHitToCombo(Math.Max(iBreakingPower, 0));
                NoticeNumbers.NumberTileset enTileset = byDamageType == (byte)BaseStats.DamageType.Crit ? NoticeNumbers.NumberTileset.CritNumbers : NoticeNumbers.NumberTileset.OldGrayNumbers;
                // A number still on screen is added to rather than replaced: 40 shown, then a hit
                // of 25, reads 65. A crit keeps the crit tileset; other hits take a size chosen
                // from the combo and breaking power.
                if (xEnemy.xCurrentDamageNumber == null)
                {
                    xEnemy.xCurrentDamageNumber = _EffectMaster_AddEffect(new NoticeNumbers(xEnemy.v2DamageNumberPos, iDamage, false, enTileset));
                }
                else
                {
                    xEnemy.xCurrentDamageNumber.SetNewNumber(xEnemy.xCurrentDamageNumber.iNumber + iDamage);
                    if (byDamageType != (byte)BaseStats.DamageType.Crit)
                    {
                        enTileset = xEnemy.GetDamageNumberTextSizeBasedOnComboAndBreakingPower();
                    }
                    xEnemy.xCurrentDamageNumber.ChangeTileSet(enTileset);
                }
                xEnemy.iDamageNumberMainLoop = 1;
                xEnemy.iDamageNumberBumpLoop = 1;
            }
            // Every hit with an owner records the attacker. A player's true owner is saved as the
            // killer on each hit, so the kill goes to the last player who hit even when the final
            // blow has no player owner.
            if (xAtPhase != null && xAtPhase.xOwner != null)
            {
                xEnemy.xBehaviour.xLastAttackedBy = xAtPhase.xOwner;
                xEnemy.xBehaviour.bHasBeenAttacked = true;
                if (xAtPhase.xOwner.GetTrueOwner() is PlayerEntity)
                {
                    xEnemy.xKilledByPlayer = xAtPhase.xOwner.GetTrueOwner() as PlayerEntity;
                }
            }
            // Clients get the hit as it was applied here, after the clamp to 0 but before the HP
            // floor and non-fatal rules, which each side runs again for itself.
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (PlayerView xPlayer in dixPlayers.Values)
                {
                    if (xPlayer != xLocalPlayer && xPlayer.bInitializedToServer)
                    {
                        OutMessage xOut = _Network_CreateMessage();
                        xOut.Write((byte)12);
                        xOut.Write((short)xEnemy.iID);
                        // Breaking power is sent as a byte offset by 10, so a breaking power of -2
                        // goes out as 8.
                        xOut.Write((byte)(iBreakingPower + 10));
                        xOut.Write(iDamage);
                        xOut.Write(byDamageType);
                        _Network_SendMessage(xOut, xPlayer, SequenceChannel.MonsterStuff_5, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
            // Stats shared by two enemies (the summer and autumn fae's, set by their bagman) belong
            // to the first: once it lies defeated, a blow that takes them to 0 fells the one hit
            // (else the autumn fae, its death sent to the fallen summer fae, never fell).
            Enemy xDying = xStats.xOwner is Enemy xStatsOwner && !xStatsOwner.bDefeated ? xStatsOwner : xEnemy;
            // Only a server or local game kills; on a client the enemy sits at 0 HP until the
            // server reports its death. bDontAutoKillAt0HP is read on the enemy that would die,
            // which can be the owner of shared stats.
            if (xStats.iHP <= 0 && !xDying.bDontAutoKillAt0HP && !xStats.bDeathImmune && xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                _Enemy_HandleDeath(xDying, xAtPhase, true);
            }
        }

        /// <summary>
        /// Marks the enemy as dying: hands out experience, takes it out of targeting and lets its
        /// behaviour play its death (or removes it at once when the behaviour has no death of its own).
        /// </summary>
        public void _Enemy_HandleDeath(Enemy xEnemy, AttackPhase xKillingAP, bool bSendToClients)
        {
            // The bDefeated guard stops a second call from granting the kill and journal entries
            // again.
            if (xEnemy.bDefeated)
            {
                return;
            }
            // bDefeated is set before the delegate and the callbacks below run, so any re-entry
            // into _Enemy_TakeDamage or this method returns early.
            xEnemy.bDefeated = true;
            delEnemyKilled?.Invoke(xEnemy);
            // Host and client alike count the kill in the local player's journal, which lists the
            // enemy from then on (and the card chance of _Enemy_DropLoot grows with the count).
            if (xLocalPlayer != null)
            {
                // Runs wherever a local player exists, host or client, so each machine keeps its
                // own journal.
                xLocalPlayer.xJournalInfo.AddKillCount(xEnemy.enType);
                xLocalPlayer.xJournalInfo.henKnownEnemies.Add(xEnemy.enType);
            }
            if (xKillingAP != null && xKillingAP.xOwner != null && xKillingAP.xOwner.GetTrueOwner() is PlayerEntity)
            {
                xEnemy.xKilledByPlayer = xKillingAP.xOwner.GetTrueOwner() as PlayerEntity;
            }
            // OnDestruction and OnDeathOverride always get a phase: without a killing phase one is
            // made, owned by the killer player if known, else by the enemy itself.
            if (xKillingAP == null)
            {
                xKillingAP = new AttackPhase(xEnemy.xKilledByPlayer != null ? xEnemy.xKilledByPlayer : xEnemy);
            }
            // bExpAwarded is separate from bDefeated because a feigned death below resets
            // bDefeated; a later real death then grants no experience a second time.
            if (!xEnemy.bExpAwarded && xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xEnemy.bExpAwarded = true;
                foreach (PlayerView xView in dixPlayers.Values)
                {
                    // Every player view gets experience, dead or alive, scaled by the enemy's
                    // level and category.
                    _Player_GrantEXPToPlayer(xView, xEnemy.xBaseStats.iLevel, xEnemy.xEnemyDescription.enCategory);
                }
            }
            xEnemy.ComboEnd();
            // Every enemy drops this one as a target before its death plays out.
            _Enemies_ReportWorldActorRemoval(xEnemy);
            if (bSendToClients && xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // 255 is sent when no player is recorded as the killer.
                byte byPlayerNr = xEnemy.xKilledByPlayer != null ? xEnemy.xKilledByPlayer.byPlayerNumberOnServer : (byte)255;
                foreach (PlayerView xPlayer in dixPlayers.Values)
                {
                    if (xPlayer != xLocalPlayer && xPlayer.bInitializedToServer)
                    {
                        OutMessage xOut = _Network_CreateMessage();
                        xOut.Write((byte)iSaveFileIteration);
                        // The enemy id goes out here as a full int, not the short used in the
                        // damage and animation messages.
                        xOut.Write(xEnemy.iID);
                        xOut.Write(byPlayerNr);
                        _Network_SendMessage(xOut, xPlayer, SequenceChannel.MonsterStuff_5, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
            xEnemy.xBehaviour.OnDestruction(xKillingAP);
            // Reflection finds the most derived public OnDeathOverride; if it is declared anywhere
            // but the base EnemyBehaviour, the behaviour plays its own death instead of being
            // removed at once.
            if (xEnemy.xBehaviour.GetType().GetMethod("OnDeathOverride").DeclaringType != typeof(EnemyBehaviour))
            {
                xEnemy.xBehaviour.OnDeathOverride(xKillingAP);
                // A death its behaviour only feigns, leaving it death-immune at 1 HP, does not
                // defeat it (Dalbedex rises in his berserk; his RogueKill fells him for good).
                if (xEnemy.xBaseStats.bDeathImmune)
                    xEnemy.bDefeated = false;
            }
            else if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Only a server or local game flags the enemy for removal; a client's enemy with
                // no death of its own stays until the server removes it.
                xEnemy.bToBeDestroyed = true;
            }
            // The quest log counts only enemies already flagged for removal, so a behaviour death
            // that has not set bToBeDestroyed when OnDeathOverride returns is not counted here.
            if (xLocalPlayer != null && xEnemy.bToBeDestroyed)
            {
                xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_EnemyKilled(xEnemy.enType);
            }
        }

        public void _Enemy_Heal(Enemy xEnemy, int iAmount)
        {
            // Nothing here checks bDefeated or caps the amount; HealBaseDamage decides how much HP
            // is restored.
            xEnemy.xBaseStats.HealBaseDamage(iAmount);
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (PlayerView xPlayer in dixPlayers.Values)
                {
                    if (xPlayer != xLocalPlayer && xPlayer.bInitializedToServer)
                    {
                        OutMessage xOut = _Network_CreateMessage();
                        // Sent as a message byte, then the enemy id and the amount, both as ints.
                        xOut.Write((byte)95);
                        xOut.Write(xEnemy.iID);
                        xOut.Write(iAmount);
                        _Network_SendMessage(xOut, xPlayer, SequenceChannel.MonsterStuff_5, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }

        public void _Enemy_Stun(Enemy xEnemy, ushort iDuration, bool bSendToClients = true)
        {
            // Null and stun-immune enemies are ignored entirely, so their attacks are not
            // cancelled either.
            if (xEnemy == null || xEnemy.xBaseStats.bStunImmune)
            {
                return;
            }
            // The timer is only ever raised: a stun of 60 on an enemy with 90 frames left keeps
            // 90.
            if (xEnemy.iStunTimer < iDuration)
            {
                xEnemy.iStunTimer = iDuration;
            }
            // The current attack is cancelled on every stun, even when the timer was not raised.
            xEnemy.xAttackPhase.CancelPhase();
            if (bSendToClients && xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (PlayerView xPlayer in dixPlayers.Values)
                {
                    if (xPlayer != xLocalPlayer && xPlayer.bInitializedToServer)
                    {
                        OutMessage xOut = _Network_CreateMessage();
                        xOut.Write((byte)113);
                        xOut.Write(xEnemy.iID);
                        xOut.Write(iDuration);
                        _Network_SendMessage(xOut, xPlayer, SequenceChannel.MonsterStuff_5, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }

        public void _Enemy_Freeze(Enemy xEnemy, ushort iDuration, ushort iSpellID)
        {
            // An enemy that is already frozen is left alone, so a second freeze does not lengthen
            // the first.
            if (xEnemy == null || xEnemy.bFrozen || xEnemy.xBaseStats.bFreezeImmunity)
            {
                return;
            }
            // The enemy id and duration go into the spell instance's creation data, which is where
            // its Init reads them.
            ISpellInstance xFreeze = _EntityMaster_AddSpellInstance(iSpellID, SpellCodex.SpellTypes._Magic_Ice_FreezeControlInstance, xEnemy, xEnemy.xTransform.v2Pos, true, xEnemy.iID, iDuration);
            // The freeze finds its enemy and freezes it in Init, from the floats the clients get
            // with its creation; the host starts it the same way.
            xFreeze.Init(null, xFreeze.afInitParams);
        }

        public void _Enemy_KnockUp(Enemy xEnemy, float fKnockupSpeed, float fSpeedModifier, bool bSendToClients = false)
        {
            if (xEnemy == null || !xEnemy.xBaseStats.bCanBeKnockedUp)
            {
                return;
            }
            // The watcher added here carries out the knock-up from the two speeds.
            _EntityMaster_AddWatcher(new Watchers.EnemyKnockupWatcher(xEnemy, fKnockupSpeed, fSpeedModifier), true);
            // The knock-up animation id is 40000 plus the facing direction; IgnoreIfPlaying keeps
            // a knock-up already in progress from restarting.
            xEnemy.xRenderComponent.SwitchAnimation((ushort)(xEnemy.byAnimationDirection + 40000), Animation.CancelOptions.IgnoreIfPlaying);
            xEnemy.xBehaviour.OnKnockupStart();
            // Unlike the stun, this broadcast is off by default and is sent only when the caller
            // asks for it.
            if (bSendToClients && xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (PlayerView xPlayer in dixPlayers.Values)
                {
                    if (xPlayer != xLocalPlayer && xPlayer.bInitializedToServer)
                    {
                        OutMessage xOut = _Network_CreateMessage();
                        // The knock-up travels as a SpecialTactics message with sub-type 7,
                        // followed by the enemy id and both speeds.
                        xOut.Write((byte)NetworkMessageType.SpecialTactics);
                        xOut.Write((byte)7);
                        xOut.Write(xEnemy.iID);
                        xOut.Write(fKnockupSpeed);
                        xOut.Write(fSpeedModifier);
                        _Network_SendMessage(xOut, xPlayer, SequenceChannel.MonsterStuff_5, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }

        /// <summary>
        /// Turns the enemy into an elite; the attached glow is left out when bCreateEffect is false.
        /// </summary>
        public void _Enemy_MakeElite(Enemy xEn, bool bCreateEffect = true)
        {
            // Making an enemy elite twice does nothing, so the stat changes below apply once.
            if (xEn.xBehaviour.bIsElite)
            {
                return;
            }
            xEn.xBehaviour.bIsElite = true;
            Bagmen.OpenGatesAtEnemyClear xBag = null;
            // The gate bagman is looked up only in RogueLike while a room is current; outside that
            // the RogueLike adjustments are never made.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike && xGameSessionData.xRogueLikeSession.xCurrentRoom != null)
            {
                xBag = _EntityMaster_GetBagmanOfType<Bagmen.OpenGatesAtEnemyClear>();
            }
            // The RogueLike adjustments run when the bagman exists and either a glow is wanted or
            // one is already attached; otherwise only the plain glow below can be made.
            if (xBag != null && (bCreateEffect || xEn.xEliteEffect != null))
            {
                _Enemy_ArcadeModeStandardEliteAdjustements(xEn, xGameSessionData.xRogueLikeSession.xCurrentRoom, xBag, bCreateEffect);
            }
            else if (bCreateEffect)
            {
                SortedAnimated xEffect = _EffectMaster_AddEffect(new SortedAnimated(xEn.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.BuffEffectEliteEnemy, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // The glow shares the enemy's render transform, so it moves with the enemy without
                // being positioned each frame.
                xEffect.xRenderComponent.xTransform = xEn.xRenderComponent.xTransform;
                xEn.xEliteEffect = xEffect;
                _EntityMaster_AddWatcher(new Watchers.EnemyAttachedEffectWatcher(xEn, xEffect), true);
            }
            if (xEn.enType == EnemyCodex.EnemyTypes.TimeTemple_Statue)
            {
                // The statue's attack is multiplied by 1.5 and truncated (40 becomes 60). Its HP
                // multiplier is set to 1.5 rather than multiplied, and HP is refilled from iMaxHP
                // read afterwards.
                xEn.xBaseStats.iBaseATK = (int)(xEn.xBaseStats.iBaseATK * 1.5f);
                xEn.xBaseStats.fMaxHPMultiplier = 1.5f;
                xEn.xBaseStats.iHP = xEn.xBaseStats.iMaxHP;
            }
        }

        /// <summary>
        /// A random player; with bOnlyLiving, a random living one while any lives.
        /// </summary>
        public PlayerView _Players_GetRandomPlayer(bool bOnlyLiving, Random rand)
        {
            // Players are taken in player number order, so the pick depends only on the state of
            // rand and not on dictionary order.
            List<PlayerView> lxPlayers = _Players_GetPlayersSortedByNumber();
            // When every player is dead the dead stay in, so a player is still returned.
            if (bOnlyLiving && lxPlayers.Exists(xView => !xView.xViewStats.bIsDead))
            {
                lxPlayers.RemoveAll(xView => xView.xViewStats.bIsDead);
            }
            // With no players at all the index is out of range and the call throws.
            return lxPlayers[rand.Next(lxPlayers.Count)];
        }

        public List<Enemy> GetEnemiesOfType(EnemyCodex.EnemyTypes enType, bool includeFrozenEnemies = false)
        {
            List<Enemy> lxEnemies = new List<Enemy>();
            foreach (Enemy xEnemy in dixEnemyList.Values)
            {
                // Defeated enemies and enemies flagged for removal never match; frozen or stasis
                // enemies match only when includeFrozenEnemies is set.
                if (xEnemy.enType == enType && !xEnemy.bToBeDestroyed && !xEnemy.bDefeated && (includeFrozenEnemies || !(xEnemy.bFrozen || xEnemy.bInStasis)))
                {
                    lxEnemies.Add(xEnemy);
                }
            }
            return lxEnemies;
        }

        public List<Enemy> GetEnemiesInsideRectangle(Rectangle recArea)
        {
            List<Enemy> lxEnemies = new List<Enemy>();
            foreach (Enemy xEnemy in dixEnemyList.Values)
            {
                // The position is truncated to whole pixels, and XNA's Rectangle.Contains counts
                // the left and top edges but not the right and bottom. Frozen enemies are included
                // here.
                if (!xEnemy.bToBeDestroyed && !xEnemy.bDefeated && recArea.Contains((int)xEnemy.xTransform.v2Pos.X, (int)xEnemy.xTransform.v2Pos.Y))
                {
                    lxEnemies.Add(xEnemy);
                }
            }
            return lxEnemies;
        }

        public List<Enemy> GetEnemiesOfBehaviorType<T>(bool includeFrozenEnemies = false) where T : class
        {
            List<Enemy> lxEnemies = new List<Enemy>();
            foreach (Enemy xEnemy in dixEnemyList.Values)
            {
                // The is-test also matches behaviours derived from T.
                if (xEnemy.xBehaviour is T && !xEnemy.bToBeDestroyed && !xEnemy.bDefeated && (includeFrozenEnemies || !(xEnemy.bFrozen || xEnemy.bInStasis)))
                {
                    lxEnemies.Add(xEnemy);
                }
            }
            return lxEnemies;
        }

        /// <summary>
        /// Tells every enemy that the actor left play, so none keeps it as target or taunt source.
        /// </summary>
        public void _Enemies_ReportWorldActorRemoval(WorldActor xActor)
        {
            // Every enemy in dixEnemyList is told, defeated ones included; enemies without a
            // behaviour are skipped.
            foreach (Enemy xEnemy in dixEnemyList.Values)
            {
                if (xEnemy.xBehaviour != null)
                {
                    xEnemy.xBehaviour.PlayerRemovedFromPlay(xActor);
                }
            }
        }

        public List<Enemy> _Enemies_GetEnemiesByTarget(WorldActor xTarget)
        {
            List<Enemy> lxEnemies = new List<Enemy>();
            // Only active enemies are searched, and the target is matched by reference.
            foreach (Enemy xEnemy in xEntityMaster.lxActiveEnemies)
            {
                if (xEnemy.xBehaviour != null && xEnemy.xBehaviour.xPlayerLockedOnto == xTarget && !xEnemy.bDefeated)
                {
                    lxEnemies.Add(xEnemy);
                }
            }
            return lxEnemies;
        }

        private bool _Enemies_IsHittable(Enemy xEnemy)
        {
            // Beyond being alive and targetable, an enemy in a locked state can't be hit.
            return !xEnemy.bToBeDestroyed && !xEnemy.bDefeated && xEnemy.xBaseStats.iHP > 0 && !xEnemy.xBaseStats.bUntargetable && !xEnemy.bInLockedState;
        }

        /// <summary>
        /// Hittable enemies whose closest hitbox lies within fRange of the position, nearest first
        /// when bSortByDistance is set.
        /// </summary>
        public List<Enemy> _Enemies_GetEnemiesByDistanceToHitbox(Vector2 v2Pos, float fRange, bool bSortByDistance)
        {
            List<Enemy> lxEnemies = new List<Enemy>();
            // Distances are kept per enemy so the sort compares stored values instead of measuring
            // again.
            Dictionary<Enemy, float> dxfDistances = new Dictionary<Enemy, float>();
            foreach (Enemy xEnemy in xEntityMaster.lxActiveEnemies)
            {
                if (!_Enemies_IsHittable(xEnemy))
                {
                    continue;
                }
                // Distance is measured to the nearest point of the enemy's hitbox, not to its
                // position, so a large enemy counts as close sooner.
                float fDist = Vector2.Distance(v2Pos, xEnemy.xCollisionComponent.GetClosestPositionToHitbox(v2Pos));
                // The range is exclusive: an enemy exactly fRange away is left out.
                if (fDist < fRange)
                {
                    lxEnemies.Add(xEnemy);
                    dxfDistances[xEnemy] = fDist;
                }
            }
            if (bSortByDistance)
            {
                // List.Sort is not stable, so enemies at equal distances may come back in either
                // order.
                lxEnemies.Sort((a, b) => dxfDistances[a].CompareTo(dxfDistances[b]));
            }
            return lxEnemies;
        }

        /// <summary>
        /// The hittable enemy with the nearest hitbox within fRange that shares a layer with the
        /// searching collider, skipping the exempted ones.
        /// </summary>
        public Enemy _Enemies_GetClosestEnemyByDistanceToHitbox(Vector2 v2Pos, float fRange, Collider xSearcher, List<Enemy> lxExempt = null)
        {
            Enemy xClosest = null;
            // Starting at fRange makes the range exclusive and returns null when no enemy is
            // nearer.
            float fClosest = fRange;
            foreach (Enemy xEnemy in xEntityMaster.lxActiveEnemies)
            {
                if (!_Enemies_IsHittable(xEnemy) || (lxExempt != null && lxExempt.Contains(xEnemy)))
                {
                    continue;
                }
                // With no searcher the layer test is skipped; otherwise the searcher's layers must
                // share a bit with the enemy's current layer.
                if (xSearcher != null && (xSearcher.ibitLayers & xEnemy.xCollisionComponent.ibitCurrentColliderLayer) == 0)
                {
                    continue;
                }
                float fDist = Vector2.Distance(v2Pos, xEnemy.xCollisionComponent.GetClosestPositionToHitbox(v2Pos));
                if (fDist < fClosest)
                {
                    xClosest = xEnemy;
                    fClosest = fDist;
                }
            }
            return xClosest;
        }
        /// <summary>
        /// Arbitrary damage that also lands as a hit at the given point, so the enemy's on-hit
        /// reactions (freeze, burn, behaviour) run.
        /// </summary>
        public void _Enemy_TakeArbitraryDamage(Enemy xEnemy, int iDamage, byte byDamageType, AttackPhase xAtPhase, Vector2 v2PointOfImpact)
        {
            if (xAtPhase == null)
            {
                xAtPhase = new AttackPhase(new EntityShell());
            }
            _Enemy_TakeDamage(xEnemy, iDamage, byDamageType, xAtPhase);
            // The hit is built as unshielded and marks a crit only when the damage type is Crit,
            // and it reaches OnHitByAttack after the damage has been applied.
            xEnemy.OnHitByAttack(new AttackCollisionData(false, v2PointOfImpact, xAtPhase, iDamage, byDamageType == (byte)BaseStats.DamageType.Crit), xAtPhase);
        }

        public List<WorldActor> _Enemy_GetAllLivingTargets()
        {
            // Includes the level's NPC targets; dead, untargetable or to-be-destroyed players are
            // left out by _Enemy_GetTargetList.
            return _Enemy_GetTargetList(null, true);
        }

        /// <summary>
        /// Rolls a critical hit of a player attacker from its crit chance bonuses.
        /// </summary>
        public bool _Enemy_DecideArbitraryCrit(WorldActor xAttacker, AttackStats xStats, WorldActor xTarget, BaseStats xTargetStats)
        {
            // Only player entities with stats can crit; every other attacker returns false.
            if (!(xAttacker is PlayerEntity) || xAttacker.xBaseStats == null)
            {
                return false;
            }
            // For example, a bonus of 10, a spell bonus of 20 times 0.5 (10), a flat attack bonus
            // of 5 and no target vulnerability give 25; the spell part is truncated before it is
            // added.
            int iChance = xAttacker.xBaseStats.iCritChanceBonus + (int)(xAttacker.xBaseStats.iSpellTemporaryCritChanceBonus * xAttacker.xBaseStats.fSpellTemporaryCritChanceBonusModifier) + xStats.iBonusCritFlat + xTargetStats.iCritVulnerabilityFlat;
            // With a multiplier of 1, a chance of 25 succeeds when Next(100) gives 0 to 24, one
            // time in four. Each call draws from the shared randomInLogic.
            return randomInLogic.Next(100) < iChance * xTargetStats.fCritVulnerabilityMultiplier;
        }

        /// <summary>
        /// Scales a normal enemy's max HP to the effective number of players (bosses, minibosses and
        /// enemies with their own ScaleForMultiplayer are left alone), keeping its HP share.
        /// </summary>
        public void _Enemy_AdjustForDifficulty(Enemy xEnemy)
        {
            // As with OnDeathOverride, a behaviour that declares its own ScaleForMultiplayer is
            // left to scale itself.
            if (xEnemy.xBehaviour == null || xEnemy.xEnemyDescription.enCategory != EnemyDescription.Category.Normal || xEnemy.xBehaviour.GetType().GetMethod("ScaleForMultiplayer").DeclaringType != typeof(EnemyBehaviour))
            {
                return;
            }
            // The HP share is taken before the multiplier changes; an enemy with no max HP is
            // treated as full.
            float fHPShare = xEnemy.xBaseStats.iMaxHP > 0 ? xEnemy.xBaseStats.HPAsPercentage : 1f;
            int iPlayers = Math.Max(1, _Enemy_GetEffectivePlayerNumber());
            // One player gives a multiplier of 1.0 and three give 0.3 + 2.1 = 2.4. The multiplier
            // is set rather than multiplied, so calling this again gives the same result.
            xEnemy.xBaseStats.fMaxHPMultiplier = 0.3f + 0.7f * iPlayers;
            // A 200 HP enemy at half health scaled to 480 max HP comes back with 240; at least 1
            // HP always remains.
            xEnemy.xBaseStats.iHP = Math.Max(1, (int)(xEnemy.xBaseStats.iMaxHP * fHPShare));
        }
        #endregion

        #region Player and NPC Damage
        /// <summary>
        /// Barrier HP takes the damage first, then HP; at 0 HP the server or a local game kills the
        /// player. The server tells the clients (message 21).
        /// </summary>
        public void _Player_TakeDamage(PlayerView xView, int iDamage, int iDamageType = 0)
        {
            if (xView == null || xView.xViewStats.bIsDead)
            {
                return;
            }
            // The hit is told to lxCallOnPlayerDamage (no-damage challenges fail on it) even when
            // it deals nothing: the dodge rooms' enemies have their attack lowered below 0.
            foreach (PlayerDamageRecall xCall in lxCallOnPlayerDamage)
                xCall(xView, iDamage, (byte)iDamageType);
            // Nothing else happens for 0 or less: no barrier loss, numbers, broadcast or death.
            if (iDamage <= 0)
            {
                return;
            }
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                // The double-damage curse doubles a hit (on the host or a local game: a client is
                // told the doubled hit), and the floor's grade counts what is taken (its
                // FloorScoreBagman halves the count again under the curse) and the hits (one a
                // hit: a pick; at one or none it lifts the damage grade to A, and the Elmevo
                // battle grades by them alone).
                if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client && CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Curse_TakeDoubleDamage))
                    iDamage *= 2;
                xGameSessionData.xRogueLikeSession.iDamageTakenOnFloor += iDamage;
                xGameSessionData.xRogueLikeSession.fHitsTakenOnFloor += 1f;
            }
            BaseStats xStats = xView.xEntity.xBaseStats;
            // The barrier soaks first: with 15 barrier HP, a hit of 40 takes 15 from the barrier
            // and 25 from HP.
            int iToBarrier = Math.Min(xStats.iBarrierHP, iDamage);
            xStats.TakeBarrierDamage(iToBarrier);
            int iToHP = iDamage - iToBarrier;
            xStats.TakeBaseDamage(iToHP);
            // Unlike the enemy floor, this one is an absolute HP value, not a share of max HP: 1
            // keeps the player at 1 HP or more.
            if (xStats.fHPCantGoBelow >= 0 && xStats.iHP < xStats.fHPCantGoBelow)
            {
                xStats.iHP = (int)xStats.fHPCantGoBelow;
            }
            // Any damage that gets this far brings the health display back up, even when the
            // barrier took all of it.
            xView.xEntity.iShowHealthCounter = xView.xEntity.iShowHealthDisplayTime;
            // Only the part that reached HP is shown, so a hit soaked fully by the barrier shows
            // no number.
            if (iToHP > 0 && xOptions.byDamageNumbers <= 2)
            {
                _EffectMaster_AddEffect(new NoticeNumbers(xView.xEntity.xTransform.v2Pos + new Vector2(0, -30), iToHP, false, NoticeNumbers.NumberTileset.RedNumbers));
            }
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (PlayerView xPlayer in dixPlayers.Values)
                {
                    if (xPlayer != xLocalPlayer && xPlayer.bInitializedToServer)
                    {
                        OutMessage xOut = _Network_CreateMessage();
                        xOut.Write((byte)21);
                        xOut.Write(xView.iConnectionIdentifier);
                        // The full damage is sent, after the curse doubling, so a client applies
                        // the same amount.
                        xOut.Write(iDamage);
                        xOut.Write((byte)iDamageType);
                        _Network_SendMessage(xOut, xPlayer, SequenceChannel.PlayerStuff_7, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
            // Only a server or local game kills; a client's player waits at 0 HP for the server.
            if (xStats.iHP <= 0 && !xStats.bDeathImmune && xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                _Player_KillPlayer(xView);
            }
        }

        /// <summary>
        /// Like _Enemy_TakeDamage for NPCs (message 84 to clients); at 0 HP the NPC's behaviour
        /// plays its death, or the NPC is removed.
        /// </summary>
        public void _NPC_TakeDamage(NPC xNPC, int iDamage, byte byDamageType, AttackPhase xAtPhase)
        {
            if (xNPC == null || xNPC.bDefeated || xNPC.bToBeDestroyed)
            {
                return;
            }
            // Negative damage counts as 0. NPCs have no HP floor, non-fatal rule or damage
            // numbers.
            xNPC.xBaseStats.TakeBaseDamage(Math.Max(iDamage, 0));
            // The hit flash restarts on every hit, even one of 0 damage.
            xNPC.iHitEffect = (int)Enemy.kfHitEffectTimer;
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (PlayerView xPlayer in dixPlayers.Values)
                {
                    if (xPlayer != xLocalPlayer && xPlayer.bInitializedToServer)
                    {
                        OutMessage xOut = _Network_CreateMessage();
                        xOut.Write((byte)84);
                        xOut.Write((short)xNPC.iID);
                        xOut.Write(iDamage);
                        xOut.Write(byDamageType);
                        _Network_SendMessage(xOut, xPlayer, SequenceChannel.MonsterStuff_5, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
            if (xNPC.xBaseStats.iHP <= 0 && !xNPC.bDontAutoKillAt0HP && !xNPC.xBaseStats.bDeathImmune && xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // bDefeated is set before the behaviour's death runs, so hits during it are
                // ignored.
                xNPC.bDefeated = true;
                // The same reflection test as for enemies decides between the behaviour's own
                // death and plain removal.
                if (xNPC.xBehaviour.GetType().GetMethod("OnDeathOverride").DeclaringType != typeof(EnemyBehaviour))
                {
                    // Without a killing phase the NPC's death gets a phase owned by the NPC
                    // itself.
                    xNPC.xBehaviour.OnDeathOverride(xAtPhase ?? new AttackPhase(xNPC));
                }
                else
                {
                    xNPC.bToBeDestroyed = true;
                }
            }
        }
        #endregion

        #region AttackStats Methods
        /// <summary>
        /// Damage left after the target's defense: each point of defense (less armor penetration,
        /// a fraction unless flat) takes off a share, and the target's damage resistance applies.
        /// Never below 1 for positive damage.
        /// </summary>
        public int _AttackStats_CalculateDefenseReduction(int iDamage, BaseStats xTarget, float fArmorPenetration = 0f, bool bFlatArmorPenetration = false, bool bIgnoreResistance = false)
        {
            float fDefense = xTarget.iDefense;
            if (bFlatArmorPenetration)
            {
                fDefense -= fArmorPenetration;
            }
            else
            {
                // A fractional penetration is clamped to 0..1, so 0.3 leaves 70% of the defense
                // and values above 1 count as 1.
                fDefense *= 1f - MathHelper.Clamp(fArmorPenetration, 0f, 1f);
            }
            // Defense can't go below 0, so penetration never pushes damage above what no defense
            // would give.
            if (fDefense < 0)
            {
                fDefense = 0;
            }
            // For example, 50 damage against 100 defense with 0.3 penetration (or a flat 30) gives
            // 50 × 100 / 170 ≈ 29.41; a resistance of 0.8 then gives 23.5, truncated to 23.
            float fResult = iDamage * 100f / (100f + fDefense);
            if (!bIgnoreResistance)
            {
                fResult *= xTarget.fDamageResistance;
            }
            int iResult = (int)fResult;
            // Only positive damage is raised to 1; 0 stays 0, and negative damage passes through.
            if (iResult < 1 && iDamage > 0)
            {
                iResult = 1;
            }
            return iResult;
        }

        /// <summary>
        /// The attack's damage modifier times the target's resistance to the attack element, the
        /// target's per-attacker resistance and its on-hit multiplier.
        /// </summary>
        public float _AttackStats_GetDamageModifier(AttackPhase xAtPhase, BaseStats xTarget)
        {
            float fModifier = xAtPhase.xStats.fDamageModifier;
            float fResistance;
            // An element missing from the target's resistances leaves the modifier unchanged.
            if (xTarget.denfResistances.TryGetValue(xAtPhase.xStats.enAttackElement, out fResistance))
            {
                fModifier *= fResistance;
            }
            // The per-attacker resistance is looked up by the true owner, so summons and
            // projectiles count as their owner.
            if (xAtPhase.xOwner != null && xTarget.dxfModifiedResistanceVsTarget.TryGetValue(xAtPhase.xOwner.GetTrueOwner(), out fResistance))
            {
                fModifier *= fResistance;
            }
            // For example, a modifier of 1.2 against a fire resistance of 0.5, with no
            // per-attacker entry and an on-hit multiplier of 1, gives 0.6.
            return fModifier * xTarget.fMultiplyDamageOfAttackOnHit;
        }
        #endregion

        public ISpellInstance _EntityMaster_AddSpellInstance(SpellCodex.SpellTypes enSpellType, IEntity xOwner, Vector2 p_v2Pos)
        {
            // Forwards to the overload with true added as its fourth argument.
            return _EntityMaster_AddSpellInstance(enSpellType, xOwner, p_v2Pos, true);
        }

        public ISpellInstance _EntityMaster_AddSpellInstance(ushort iSpellID, SpellCodex.SpellTypes enSpellType, IEntity xOwner, Vector2 p_v2Pos)
        {
            // Forwards to the overload with true added as its fifth argument.
            return _EntityMaster_AddSpellInstance(iSpellID, enSpellType, xOwner, p_v2Pos, true);
        }

        public DynamicEnvironment _EntityMaster_AddDynamicEnvironment(ushort iObjectID, DynamicEnvironmentCodex.ObjectTypes enType, Vector2 p_v2Pos)
        {
            // A height bonus of 0 and a final argument of 1 are filled in.
            return _EntityMaster_AddDynamicEnvironment(iObjectID, enType, p_v2Pos, 0f, 1);
        }

        public DynamicEnvironment _EntityMaster_AddDynamicEnvironment(ushort iObjectID, DynamicEnvironmentCodex.ObjectTypes enType, Vector2 p_v2Pos, float p_fHeightBonus)
        {
            return _EntityMaster_AddDynamicEnvironment(iObjectID, enType, p_v2Pos, p_fHeightBonus, 1);
        }

        #region CollisionMaster Methods
        public Vector2 _CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(Vector2 v2Source, Vector2 v2Target)
        {
            // The radius defaults to 3; the remaining arguments are left to the overload being
            // called.
            return _CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(v2Source, v2Target, 3f);
        }

        /// <summary>
        /// As the overload without bCollided, also telling whether a static collider stopped the ray.
        /// </summary>
        public Vector2 _CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(out bool bCollided, Vector2 v2Source, Vector2 v2Target, float fRadius, int iIntervals = 3, int ibitColliderLayer = 1)
        {
            bCollided = false;
            // A ray of zero length returns its start without any check.
            if (v2Source == v2Target)
                return v2Source;
            Vector2 v2ReturnContent = v2Source;
            // v2Source itself becomes the probe point and moves along this unit step.
            Vector2 v2Increment = Vector2.Normalize(v2Target - v2Source);
            // The step count is the distance divided by iIntervals, truncated, and the loop checks
            // iSteps - 1 points. At a distance of 10 with intervals of 3 it checks the start and
            // the point 3 along; a ray under 6 long checks nothing and returns the start.
            for (int iSteps = (int)(Vector2.Distance(v2Source, v2Target) / iIntervals), i = 1; i < iSteps; i++)
            {
                // The probe is checked before it moves, so a start already inside a static returns
                // the start with bCollided set.
                if (_CollisionMaster_CheckVsStatic(v2Source, fRadius, ibitColliderLayer))
                {
                    bCollided = true;
                    return v2ReturnContent;
                }
                // Only a point that passed the check becomes the return value, so the result is
                // the last free point before the blocked one.
                v2ReturnContent = v2Source;
                v2Source += v2Increment * iIntervals;
            }
            return v2ReturnContent;
        }

        public bool _CollisionMaster_CheckVsStatic(Vector2 v2Pos, float fRadius, int ibitColliderLayer = 1)
        {
            // A short-lived sphere probe with no owner, placed at the position and given only the
            // requested layers.
            SphereCollider xProbe = new SphereCollider(fRadius, Vector2.Zero, new TransformComponent(v2Pos), 0f, null);
            xProbe.ibitLayers = ibitColliderLayer;
            return _CollisionMaster_CheckVsStatic(xProbe);
        }

        public bool _CollisionMaster_CheckVsStatic(Collider xCollider)
        {
            for (int i = 0; i < xCollisionMaster.lxStaticColliders.Count; i++)
            {
                // The collider is skipped against itself, so a registered static can be tested
                // too; the loop stops at the first overlap.
                if (xCollisionMaster.lxStaticColliders[i] != xCollider && xCollisionMaster.TryCollision(xCollider, xCollisionMaster.lxStaticColliders[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds every static collider the given one overlaps to lxCollided; true if there was any.
        /// </summary>
        public bool _CollisionMaster_CheckVsStatic(Collider xCollider, List<Collider> lxCollided)
        {
            bool bHit = false;
            for (int i = 0; i < xCollisionMaster.lxStaticColliders.Count; i++)
            {
                // Unlike the overload above, this one keeps going to collect every overlap, and it
                // appends to lxCollided without clearing it.
                if (xCollisionMaster.lxStaticColliders[i] != xCollider && xCollisionMaster.TryCollision(xCollider, xCollisionMaster.lxStaticColliders[i]))
                {
                    lxCollided.Add(xCollisionMaster.lxStaticColliders[i]);
                    bHit = true;
                }
            }
            return bHit;
        }

        /// <summary>
        /// Like CheckVsStatic, but ledge outlines do not stop a spell target.
        /// </summary>
        public bool _CollisionMaster_CheckVsStatic_SpellTarget(Collider xCollider)
        {
            for (int i = 0; i < xCollisionMaster.lxStaticColliders.Count; i++)
            {
                Collider xStatic = xCollisionMaster.lxStaticColliders[i];
                // Colliders marked as static outlines are skipped, so only the other statics
                // block.
                if (xStatic.hsSpecialLayers != null && xStatic.hsSpecialLayers.Contains(Collider.SpecialLayer.StaticOutlineCollider))
                {
                    continue;
                }
                if (xStatic != xCollider && xCollisionMaster.TryCollision(xCollider, xStatic))
                {
                    return true;
                }
            }
            return false;
        }

        public void _CollisionMaster_SendPlayerPushback(PlayerEntity xPlayer, Vector2 v2Push)
        {
            // Only a server sends, and nothing is applied locally here;
            // _CollisionMaster_ApplyAndSendPlayerPushback does both.
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (PlayerView xView in dixPlayers.Values)
                {
                    if (xView != xLocalPlayer && xView.bInitializedToServer)
                    {
                        OutMessage xOut = _Network_CreateMessage();
                        xOut.Write((byte)17);
                        // The player is named by its connection identifier, followed by the push's
                        // X and Y as floats.
                        xOut.Write(xPlayer.Owner.iConnectionIdentifier);
                        xOut.Write(v2Push.X);
                        xOut.Write(v2Push.Y);
                        _Network_SendMessage(xOut, xView, SequenceChannel.PlayerStuff_7, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }

        public void _CollisionMaster_ApplyAndSendPlayerPushback(PlayerEntity xPlayer, Vector2 v2Push)
        {
            // The push is set on the local transform first, then sent to the clients.
            xPlayer.xTransform.v2SmoothPush = v2Push;
            _CollisionMaster_SendPlayerPushback(xPlayer, v2Push);
        }

        /// <summary>
        /// One frame of collision work: movement colliders are pushed out of statics and out of each
        /// other (by weight), ghosts report touches, and every active attackbox is tried against the
        /// hitboxes of its layers.
        /// </summary>
        public void _CollisionMaster_HandleCollisions()
        {
            List<Collider> lxMovers = xCollisionMaster.lxMovementColliders;
            // Active movers are pushed out of statics first, so pairs below are resolved from
            // positions already clear of walls.
            for (int i = 0; i < lxMovers.Count; i++)
            {
                if (lxMovers[i].bIsActive)
                {
                    _CollisionMaster_HandleStaticCollisions_SingleCollider(lxMovers[i]);
                }
            }
            Vector2 v2Normal;
            for (int i = 0; i < lxMovers.Count; i++)
            {
                // Starting j at i + 1 tests each pair once.
                for (int j = i + 1; j < lxMovers.Count; j++)
                {
                    Collider col1 = lxMovers[i];
                    Collider col2 = lxMovers[j];
                    // Colliders of the same owner never push each other.
                    if (col1.xOwnerObject != null && col1.xOwnerObject == col2.xOwnerObject)
                    {
                        continue;
                    }
                    if (!xCollisionMaster.TryCollision(col1, col2, out v2Normal))
                    {
                        continue;
                    }
                    Vector2 v2Resolution = xCollisionMaster.ResolveMovementCollision(col1, col2);
                    // The heavier collider moves less: with weights 1 and 3, the first takes 3/4
                    // of the resolution and the second 1/4.
                    float fShare1 = col2.fWeight / (col1.fWeight + col2.fWeight);
                    // A transform being synced up does not move, and its share is not passed to
                    // the other collider.
                    if (!col1.xMountTransform.bInSynchUp)
                        col1.xMountTransform.v2Pos += v2Resolution * fShare1;
                    if (!col2.xMountTransform.bInSynchUp)
                        col2.xMountTransform.v2Pos -= v2Resolution * (1f - fShare1);
                    if (col1.xOwnerObject != null)
                        col1.xOwnerObject.OnMovementCollision(new CollisionData(col2.xOwnerObject, col1, col2, v2Normal));
                    // Each side is told of the collision, with the normal flipped for the second.
                    if (col2.xOwnerObject != null)
                        col2.xOwnerObject.OnMovementCollision(new CollisionData(col1.xOwnerObject, col2, col1, -v2Normal));
                }
            }
            // Ghost colliders push nothing; they only report overlaps with movers of other owners
            // to their own owner, and ghosts without an owner are skipped.
            for (int i = 0; i < xCollisionMaster.lxGhostColliders.Count; i++)
            {
                Collider colGhost = xCollisionMaster.lxGhostColliders[i];
                if (colGhost.xOwnerObject == null)
                {
                    continue;
                }
                for (int j = 0; j < lxMovers.Count; j++)
                {
                    if (lxMovers[j].xOwnerObject != colGhost.xOwnerObject && xCollisionMaster.TryCollision(colGhost, lxMovers[j], out v2Normal))
                    {
                        colGhost.xOwnerObject.OnMovementCollision(new CollisionData(lxMovers[j].xOwnerObject, colGhost, lxMovers[j], v2Normal));
                    }
                }
            }
            // Clients stop here; attack hits are resolved only on the server or in a local game.
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            // The attackbox list is copied, so colliders added or removed while hits resolve do
            // not disturb this loop.
            List<Collider> lxAttackboxes = new List<Collider>(xCollisionMaster.lxAttackboxColliders);
            for (int i = 0; i < lxAttackboxes.Count; i++)
            {
                _CollisionMaster_CheckForAttackCollision_SingleCollider(lxAttackboxes[i]);
            }
        }

        /// <summary>
        /// Tries one attack collider against the hitboxes on its phase's layers and resolves every
        /// new hit. True if anything was hit.
        /// </summary>
        public bool _CollisionMaster_CheckForAttackCollision_SingleCollider(Collider colAttack)
        {
            AttackPhase xPhase = colAttack.xAttackPhase;
            if (xPhase == null || !colAttack.bIsActive)
            {
                return false;
            }
            bool bHit = false;
            // An attack on the players meets their priority hitboxes (Quick Counter's hop) first.
            List<Collider.ColliderLayers> lenLayers = new List<Collider.ColliderLayers>(xPhase.lenLayers);
            if (lenLayers.Contains(Collider.ColliderLayers.Players) && !lenLayers.Contains(Collider.ColliderLayers.Players_Priority))
                lenLayers.Insert(lenLayers.IndexOf(Collider.ColliderLayers.Players), Collider.ColliderLayers.Players_Priority);
            for (int l = 0; l < lenLayers.Count; l++)
            {
                List<Collider> lxHitboxes;
                if (!xCollisionMaster.dexHitboxColliders.TryGetValue(lenLayers[l], out lxHitboxes))
                {
                    continue;
                }
                for (int h = 0; h < lxHitboxes.Count; h++)
                {
                    Collider colHit = lxHitboxes[h];
                    IEntity xTarget = colHit.xOwnerObject;
                    // An attack never hits its own owner, an ownerless hitbox or an entity flagged
                    // for removal.
                    if (xTarget == null || xTarget == xPhase.xOwner || xTarget.bToBeDestroyed)
                    {
                        continue;
                    }
                    // With bRememberHitEntities an entity is hit once per phase. Without it, an
                    // entity whose several hitboxes all overlap can be hit more than once in a
                    // frame.
                    if (xPhase.xStats.bRememberHitEntities && xPhase.lxHitEntities.Contains(xTarget))
                    {
                        continue;
                    }
                    if (!xCollisionMaster.TryCollision(colAttack, colHit))
                    {
                        continue;
                    }
                    // Every hit entity is recorded, whether or not the phase remembers them.
                    xPhase.lxHitEntities.Add(xTarget);
                    bHit = true;
                    bool bShielded = false;
                    List<Collider> lxArmorboxes;
                    // A hit counts as shielded when an armorbox of the same target on the same
                    // layer also overlaps the attack; bIgnoreShield skips this test.
                    if (!xPhase.xStats.bIgnoreShield && xCollisionMaster.dexArmorboxColliders.TryGetValue(lenLayers[l], out lxArmorboxes))
                    {
                        foreach (Collider colArmor in lxArmorboxes)
                        {
                            if (colArmor.xOwnerObject == xTarget && xCollisionMaster.TryCollision(colAttack, colArmor))
                            {
                                bShielded = true;
                                break;
                            }
                        }
                    }
                    _CollisionMaster_ResolveAttackHit(xPhase, colAttack, colHit, xTarget, bShielded);
                }
            }
            return bHit;
        }

        /// <summary>
        /// Works out the damage of one hit and hands it to the target. A shielded hit wears down
        /// the target's shield instead of its HP, or, guarded perfectly, nothing.
        /// </summary>
        private void _CollisionMaster_ResolveAttackHit(AttackPhase xPhase, Collider colAttack, Collider colHit, IEntity xTarget, bool bShielded)
        {
            // Phases that may only touch dynamic environment do nothing at all to other targets,
            // not even an on-hit call.
            if (xPhase.xStats.bCanHitDynamicButDealsNoDamage && !(xTarget is DynamicEnvironment))
            {
                return;
            }
            // The impact point is the midpoint between the two colliders' world positions.
            Vector2 v2Impact = (colAttack.WorldPosition + colHit.WorldPosition) / 2f;
            WorldActor xActor = xTarget as WorldActor;
            // Non-actor targets use the stats held by their hitbox and may have none, in which
            // case no damage is worked out.
            BaseStats xTargetStats = xActor != null ? xActor.xBaseStats : colHit.xBaseStats;
            // A directional shield also blocks: when iInShield is 0 or more and the attack comes
            // from that animation direction, the hit counts as shielded.
            bShielded = bShielded || (!xPhase.xStats.bIgnoreShield && xTargetStats != null && xTargetStats.iInShield >= 0 && Utility.ConvertV2DirectionToClosestAnimationDirection(colAttack.WorldPosition - colHit.WorldPosition) == xTargetStats.iInShield);
            int iDamage = 0;
            bool bCrit = false;
            if (!xPhase.xStats.bNonDamaging && !xPhase.xStats.bCanHitDynamicButDealsNoDamage && xTargetStats != null)
            {
                // A base damage of 0 or less falls back to the attacker's ATK. For example, ATK 50
                // against 100 defense and a resistance of 1 gives 25; a modifier of 1.2 gives 30;
                // a crit with a crit damage modifier of 50 and no bonus gives 45.
                iDamage = xPhase.xStats.iBaseDamage;
                WorldActor xAttacker = xPhase.xOwner as WorldActor;
                if (iDamage <= 0 && xAttacker != null && xAttacker.xBaseStats != null)
                {
                    iDamage = xAttacker.xBaseStats.iATK;
                }
                iDamage = _AttackStats_CalculateDefenseReduction(iDamage, xTargetStats, xPhase.xStats.fArmorPenetration, xPhase.xStats.bFlatArmorPenetration, false);
                iDamage = (int)(iDamage * _AttackStats_GetDamageModifier(xPhase, xTargetStats));
                if (xAttacker != null && _Enemy_DecideArbitraryCrit(xAttacker, xPhase.xStats, xActor, xTargetStats))
                {
                    bCrit = true;
                    // Crit damage adds the attacker's iCritDamageModifier percent and the phase's
                    // bonus multiplier to 1.
                    iDamage = (int)(iDamage * (1f + xAttacker.xBaseStats.iCritDamageModifier / 100f + xPhase.xStats.fBonusCritMultiplier));
                }
            }
            AttackCollisionData xData = new AttackCollisionData(bShielded, v2Impact, xPhase, iDamage, bCrit);
            if (bShielded)
            {
                // A shield raised just before the hit (bPerfectGuard, which the raise animation
                // holds for its first frames) guards perfectly, unless the attack crushes that
                // too: the shield takes nothing and the perfect stance starts (deflecting while
                // the bonus is over 60; the 90 frames are picked).
                if (xTargetStats != null && xTargetStats.bPerfectGuard && xPhase.xStats.enShieldCrush != AttackStats.ShieldCrush.AllIncludingPerfectGuard)
                {
                    xTargetStats.bPerfectGuardedThisFrame = true;
                    xTargetStats.iPerfectGuardBonus = 90;
                    xSoundSystem.PlayCue("PerfectGuard", xTarget.xTransform.v2Pos);
                }
                else if (xTargetStats != null && !xPhase.xStats.bNonDamaging)
                {
                    // Shield damage is scaled by the phase's strength against shields, and
                    // bShieldBreak, once true, stays true.
                    xTargetStats.bShieldBreak = xTargetStats.TakeShieldDamage((int)(iDamage * xPhase.xStats.fStrengthVersusShields)) || xTargetStats.bShieldBreak;
                }
                // A shielded hit still counts as a hit and still calls both callbacks, but it
                // deals no damage and gives no knockback.
                xPhase.xStats.bHasHitSomething = true;
                xTarget.OnHitByAttack(xData, xPhase);
                if (xPhase.xOwner != null && xTargetStats != null)
                {
                    xPhase.xOwner.OnAttackHit(xData, xTargetStats);
                }
                return;
            }
            // Knockback points from the attacker to the target unless the phase sets its own
            // direction.
            Vector2 v2Direction = xPhase.xStats.v2KnockbackDirectionOverride != Vector2.Zero ? xPhase.xStats.v2KnockbackDirectionOverride : Utility.Normalize(xTarget.xTransform.v2Pos - xPhase.xOwner.xTransform.v2Pos);
            if (xTarget is NPC)
            {
                if (!xPhase.xStats.bNonDamaging)
                {
                    _NPC_TakeDamage(xTarget as NPC, iDamage, bCrit ? (byte)BaseStats.DamageType.Crit : (byte)BaseStats.DamageType.Normal, xPhase);
                }
            }
            else if (xTarget is Enemy)
            {
                Enemy xEnemy = xTarget as Enemy;
                if (!xPhase.xStats.bNonDamaging)
                {
                    _Enemy_TakeDamage(xEnemy, iDamage, bCrit ? (byte)BaseStats.DamageType.Crit : (byte)BaseStats.DamageType.Normal, xPhase);
                    // A player's weapon hit fires a ready Static Touch orb at the enemy, as the
                    // skills' own hits do (Stinger, Spirit Slash).
                    PlayerEntity xHitter = xPhase.xOwner as PlayerEntity;
                    if (xHitter != null && xHitter.xBaseStats.xStaticTouchInstance != null && xHitter.xBaseStats.xStaticTouchInstance.iCurrentCooldown <= 0)
                        xHitter.xBaseStats.xStaticTouchInstance.DetonateOrb_Delayed(xEnemy.xBaseStats, xEnemy.xTransform.v2Pos);
                }
                // Knockback needs breaking power of at least the enemy's knockback resistance: 2
                // against 3 gives none. Frozen enemies are never pushed.
                if (xPhase.xStats.iBreakingPower >= xEnemy.xBaseStats.iKnockbackResistance && xEnemy.xBaseStats.bAllowKnockback && !xEnemy.bFrozen)
                {
                    xEnemy.xTransform.v2SmoothPush = v2Direction * xPhase.xStats.fKnockBack;
                    // The hit animation cancels the enemy's attack only while it still has HP and
                    // the phase does not skip hit stun.
                    if (xEnemy.bAutoSwitchToHitAnimation && xPhase.xStats.enNonDamaging != AttackStats.NonDamaging.True_NoHitStun && xEnemy.xBaseStats.iHP > 0)
                    {
                        xEnemy.xAttackPhase.CancelPhase();
                        xEnemy.xRenderComponent.SwitchAnimation(xEnemy.aiHitAnimation[xEnemy.byAnimationDirection], Animation.CancelOptions.RestartIfPlaying);
                    }
                }
            }
            else if (xTarget is PlayerEntity)
            {
                PlayerEntity xPlayer = xTarget as PlayerEntity;
                if (!xPhase.xStats.bNonDamaging)
                {
                    // Players always take damage type 0 here, so a crit is not passed on to the
                    // player damage path.
                    _Player_TakeDamage(xPlayer.Owner, iDamage, 0);
                }
                // Only a positive knockback pushes a player, and the push is sent to clients as
                // well.
                if (xPhase.xStats.fKnockBack > 0 && xPlayer.xBaseStats.bAllowKnockback)
                {
                    _CollisionMaster_ApplyAndSendPlayerPushback(xPlayer, v2Direction * xPhase.xStats.fKnockBack);
                }
            }
            // Every unshielded hit ends with the same callbacks, whatever the target type.
            xPhase.xStats.bHasHitSomething = true;
            xTarget.OnHitByAttack(xData, xPhase);
            if (xPhase.xOwner != null && xTargetStats != null)
            {
                xPhase.xOwner.OnAttackHit(xData, xTargetStats);
            }
        }
        #endregion
    }
}

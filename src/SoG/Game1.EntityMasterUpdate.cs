/*
 * Advances every live game object by one frame and provides helpers that register watchers,
 * bagmen, player views and items. _EntityMaster_Update runs the work in a fixed order: forced
 * updates, then, unless regular updates are halted, the HUD, players, items, enemies, NPCs,
 * dynamic environments, lights and spells. A host-only AI pass follows, and the frame ends with
 * watchers, bagmen, puzzles and recalls. The network role splits the work: a client runs
 * client-side behaviour and local movement, while the host or an offline game runs AI, stun and
 * death countdowns and server positions. In RogueLike mode, while a replay is being recorded or
 * played, collections are walked in ID order. Objects flagged bToBeDestroyed are gathered during
 * each loop and removed after it, so no dictionary changes while it is being enumerated.
 */
#region Using Statements

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Media;
using Lidgren.Network;
using System.Runtime;

#endregion

namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Set just before Crash() in the spell loop's catch, either to the caught exception or to
        /// a new one that names the last spells.
        /// </summary>
        System.Exception exceptionFatalError = null;

        public HudRenderComponent xHUD;
        /// <summary>
        /// Used only for the size of an item's rotation speed in _EntityMaster_AddItem. The other
        /// values drawn there come from randomInLogic.
        /// </summary>
        public System.Random randomInVisual;
        /// <summary>
        /// Gets and sets go straight to _randomInLogic. _EntityMaster_AddItem draws fTargetYOffset
        /// and the flip of the rotation sign from it.
        /// </summary>
        public System.Random randomInLogic { get { return _randomInLogic; } set { _randomInLogic = value; } }

        #region Updates

        /// <summary>
        /// Runs one frame of entity updates. Every non-forced step sits below the
        /// bHaltRegularUpdates check. Enemy and NPC removal is left to
        /// _EntityMaster_CheckForDestruction, which reacts to the bToBeDestroyed flags set by the
        /// death countdowns further down.
        /// </summary>
        public void _EntityMaster_Update()
        {
            //Movement calculations must always be done except in the case of cutscenes.
            //Otherwise, enemy status effects will never revert, if hit while cutscene starts >_<
            if (!xCutsceneMaster.bInCutscene)
            {
                foreach (PlayerView v in dixPlayers.Values)
                {
                    // On a client the local player is skipped here, because it is moved by
                    // UpdatePositionLocal further down instead.
                    if (v != xLocalPlayer || xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        v.xEntity.UpdatePosition(xNetworkInfo.enCurrentRole);
                    }
                }
            }

            // Forced updates come before the halt check, so they still run on frames where every
            // regular update is halted.
            for (int i = 0; i < xEntityMaster.lxForcedUpdateList.Count; i++)
            {
                xEntityMaster.lxForcedUpdateList[i].Update();
            }

            // A halt returns at once and skips everything below, including the HUD, items, spells,
            // the destruction queues and the puzzle flags.
            if (xEntityMaster.bHaltRegularUpdates)
                return;

            if (xHUD != null)
                xHUD.Update();

            foreach (PlayerView p in dixPlayers.Values)
            {
                p.xEntity.Update();
                _Player_UpdateResurrectAid(p);

                // A phasing player, with iPhasing above zero, still gets Update and resurrect aid,
                // but its render component and attack phase are frozen.
                if (p.xEntity.iPhasing <= 0)
                {
                    p.xEntity.xRenderComponent.Update();
                    p.xEntity.xAttackPhase.Update();
                }
            }

            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client && !xCutsceneMaster.bInCutscene)
            {
                // Runs after every player's Update, and only outside cutscenes, matching the skip
                // of the local client player at the top.
                xLocalPlayer.xEntity.UpdatePositionLocal();
            }

            foreach (Item i in dixItemList.Values)
                i.UpdatePosition();
            foreach (Item i in dixLocalItemList.Values)
                i.UpdatePosition();

            _Item_UpdatePostFall();

            // Counts down by one each regular frame and stops at zero.
            if (Enemy.GlobalCritStarCooldown > 0)
            {
                Enemy.GlobalCritStarCooldown--;
            }

            // Typed as a plain IEnumerable so it can hold either a dictionary's value collection
            // or a sorted list. The same variable is reused for every later category.
            System.Collections.IEnumerable npxEnemyCollection = dixEnemyList.Values;
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                if (CAS.RecordingReplay != null || CAS.PlayingReplay != null)
                {
                    // Sorting by ID gives the same iteration order each time a replay is recorded
                    // or played, so updates that depend on order happen in the same sequence.
                    npxEnemyCollection = Utility.ListSortedByID<Enemy>(dixEnemyList);
                }
            }

            foreach (Enemy e in npxEnemyCollection)
            {
                // Clients run the stasis update here. The host and offline game run it in the AI
                // pass below.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    if (e.bInStasis || e.bFrozen)
                    {
                        e.xBehaviour.UpdateInStasis();
                    }
                }

                // A DoNotUpdate enemy skips all other updates. If it is in stasis and showing a
                // damage number, that number's frame count is capped, so 60 becomes 52 while 40
                // stays 40.
                if (e.DoNotUpdate == true)
                {
                    if (e.bInStasis == true && e.xCurrentDamageNumber != null)
                    {
                        if (e.xCurrentDamageNumber.iFrameCount > 52)
                        {
                            e.xCurrentDamageNumber.iFrameCount = 52;
                        }
                    }

                    continue;
                }

                e.Update();

                // During a cutscene only enemies with bUpdateInCutscene get stats, movement and
                // attack-phase updates.
                if (!xCutsceneMaster.bInCutscene || e.bUpdateInCutscene == true)
                {
                    e.xBaseStats.Update();

                    // Outside a cutscene the enemy moves in full. Inside one, only DoPush runs,
                    // scaled by the current move speed modifier.
                    if (!xCutsceneMaster.bInCutscene)
                        e.UpdatePosition();
                    else
                        e.xTransform.DoPush(e.xBaseStats.fCurrentMoveSpeedMod);

                    // A frozen enemy, or one with stun frames left, skips its behaviour update.
                    // On a client the stun timer loses one frame here whenever this branch is
                    // reached. The host AI pass further down counts it on the host or offline.
                    bool bCannotUpdate = e.bFrozen;
                    if (e.iStunTimer > 0)
                    {
                        bCannotUpdate = true;
                        if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                            e.iStunTimer--;
                    }

                    // Only the client calls a behaviour update here. On the host an unblocked
                    // enemy's behaviour runs in the AI pass below.
                    if (!bCannotUpdate)
                    {
                        if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                        {
                            e.xBehaviour.OnClientUpdate();
                        }
                    }
                    else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        // On a client, a frozen or stunned EchoOfMadnessAI still updates its
                        // sword.
                        if (e.xBehaviour is Behaviours.EchoOfMadnessAI)
                        {
                            (e.xBehaviour as Behaviours.EchoOfMadnessAI).UpdateSword();
                        }
                    }

                    // The attack phase advances even when the enemy is frozen or stunned.
                    e.xAttackPhase.Update();
                }
            }

            // The enemy-named variable is reused here for NPCs.
            npxEnemyCollection = dixNPCList.Values;
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                if (CAS.RecordingReplay != null || CAS.PlayingReplay != null)
                {
                    npxEnemyCollection = Utility.ListSortedByID<NPC>(dixNPCList);
                }
            }

            foreach (NPC n in npxEnemyCollection)
            {
                // The NPC render component updates before the cutscene check, so it also runs
                // during cutscenes.
                n.xRenderComponent.Update();

                if (!xCutsceneMaster.bInCutscene || n.bUpdateInCutscene == true)
                {
                    n.UpdatePosition();
                    n.xAttackPhase.Update();
                    
                    if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        n.xBehaviour.OnClientUpdate();
                    }
                }
            }

            #region DynEnv
            // Dynamic environments flagged during the loop are gathered here and destroyed after
            // it.
            List<DynamicEnvironment> xDestroyedDynamicEnvList = new List<DynamicEnvironment>();

            npxEnemyCollection = xEntityMaster.dixDynamicEnvironment.Values;
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                if (CAS.RecordingReplay != null || CAS.PlayingReplay != null)
                {
                    npxEnemyCollection = Utility.ListSortedByID<DynamicEnvironment>(xEntityMaster.dixDynamicEnvironment);
                }
            }

            foreach (DynamicEnvironment d in npxEnemyCollection)
            {
                d.Update();

                d.xRenderComponent.Update();

                if (d.bToBeDestroyed)
                    xDestroyedDynamicEnvList.Add(d);
            }

            int iIndex;
            // OnDestroy runs first, then the object is destroyed by its iID.
            for (iIndex = 0; iIndex < xDestroyedDynamicEnvList.Count; iIndex++)
            {
                xDestroyedDynamicEnvList[iIndex].OnDestroy();
                _EntityMaster_DestroyDynamicEnvironment(xDestroyedDynamicEnvList[iIndex].iID);
            }

            // This list has no ID lookup, so items are removed in place. RemoveAt(iIndex--) steps
            // the index back so the element that shifts into the freed slot is not skipped. For
            // example, removing index 2 leaves iIndex at 1, and the loop's ++ returns it to 2.
            for (iIndex = 0; iIndex < xEntityMaster.lxNonReferentialDynamicEnvironments.Count; iIndex++)
            {
                xEntityMaster.lxNonReferentialDynamicEnvironments[iIndex].Update();
                xEntityMaster.lxNonReferentialDynamicEnvironments[iIndex].xRenderComponent.Update();

                if (xEntityMaster.lxNonReferentialDynamicEnvironments[iIndex].bToBeDestroyed)
                {
                    xEntityMaster.lxNonReferentialDynamicEnvironments[iIndex].OnDestroy();
                    // There is no ID-based destroy call for these objects, so their render and
                    // collision registrations are removed by hand here.
                    xRenderMaster.UnregisterRenderComponenent(xEntityMaster.lxNonReferentialDynamicEnvironments[iIndex].xRenderComponent);
                    xEntityMaster.lxNonReferentialDynamicEnvironments[iIndex].xCollisionComponent.UnregisterAll();
                    xEntityMaster.lxNonReferentialDynamicEnvironments.RemoveAt(iIndex--);
                }
            }
            #endregion

            #region DynLi
            List<DynamicLight> xDestroyedDynLi = new List<DynamicLight>();

            // An exception in the light loop ends the loop and is discarded. Lights gathered
            // before it are still destroyed below.
            try
            {
                foreach (DynamicLight l in xEntityMaster.dixDynamicLights.Values)
                {
                    l.Update();
                    l.xRenderComponent.Update();

                    if (l.bToBeDestroyed)
                        xDestroyedDynLi.Add(l);
                }
            }
            catch { }

            for (int i = 0; i < xDestroyedDynLi.Count; i++)
            {
                _DynamicLight_DestroyDynamicLight(xDestroyedDynLi[i].iID);
            }
            #endregion

            #region Spells
            List<ISpellInstance> xDestroyedSpellList = new List<ISpellInstance>();

            npxEnemyCollection = xEntityMaster.dixActiveSpellInstances.Values;
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                if (CAS.RecordingReplay != null || CAS.PlayingReplay != null)
                {
                    npxEnemyCollection = Utility.ListSortedByID<ISpellInstance>(xEntityMaster.dixActiveSpellInstances);
                }
            }
            // Holds the type of the last spell that was not flagged for destruction, so the crash
            // message can name it.
            SpellCodex.SpellTypes enLastType = SpellCodex.SpellTypes.NULL;

            try
            {
                foreach (ISpellInstance s in npxEnemyCollection)
                {
                    // A flagged spell gets no further updates this frame and is destroyed after
                    // the temporary spells are processed.
                    if (s.bToBeDestroyed)
                    {
                        xDestroyedSpellList.Add(s);
                        continue;
                    }
                    else 
                        enLastType = s.enType;

                    // The host or offline game runs the full Update, and a client runs
                    // ClientUpdate. Both then run UpdatePosition.
                    if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                        s.Update();
                    else
                        s.ClientUpdate();
                    s.UpdatePosition();

                    // A spell may have no render component, so it is null-checked before its
                    // Update.
                    if (s.xRenderComponent != null)
                        (s.xRenderComponent).Update();
                }
            }
            catch (System.Exception e)
            {
                string sLastSpell = "N/A";
                // When "MoveNext" appears in the exception text, the failure came from the
                // enumeration itself rather than from a spell. The crash message then names the
                // last spell created, taken from the debug strings or "N/A", and the last spell
                // updated.
                if (e.ToString().Contains("MoveNext"))
                {
                    if (DebugKing.dssArbitraryDebugStrings.ContainsKey("LastSpell"))
                    {
                        sLastSpell = DebugKing.dssArbitraryDebugStrings["LastSpell"];
                    }

                    exceptionFatalError = new System.Exception("Spell forloop broken! LastSpellCreated: " + sLastSpell + ", LastUpdated: " + enLastType.ToString());
                    Crash();
                }
                else
                {                    
                    // Any other exception is passed on to Crash unchanged.
                    this.exceptionFatalError = e;
                    Crash();
                }
            }

            // Temporary spells always use ClientUpdate, whatever the network role. Flagged ones
            // unregister their render component before OnDestroy and are removed in place with the
            // index stepped back.
            for (int i = 0; i < xEntityMaster.lxTemporarySpellInstances.Count; i++)
            {
                if (xEntityMaster.lxTemporarySpellInstances[i].bToBeDestroyed)
                {
                    xEntityMaster.lxTemporarySpellInstances[i].xRenderComponent.Unregister();
                    xEntityMaster.lxTemporarySpellInstances[i].OnDestroy();
                    xEntityMaster.lxTemporarySpellInstances.RemoveAt(i--);
                }
                else
                {
                    xEntityMaster.lxTemporarySpellInstances[i].ClientUpdate();
                    xEntityMaster.lxTemporarySpellInstances[i].UpdatePosition();

                    if (xEntityMaster.lxTemporarySpellInstances[i].xRenderComponent != null)
                        (xEntityMaster.lxTemporarySpellInstances[i].xRenderComponent).Update();
                }
            }

            // The second argument passes true for each spell instance destroyed here.
            for (int i = 0; i < xDestroyedSpellList.Count; i++)
            {
                _EntityMaster_DestroySpellInstance(xDestroyedSpellList[i].iID, true);
            }

            // Non-referential spells use Update on every role and get no UpdatePosition call. A
            // render component is unregistered only if it exists.
            for (int i = 0; i < xEntityMaster.lxNonReferentialSpellInstances.Count; i++)
            {
                if (xEntityMaster.lxNonReferentialSpellInstances[i].bToBeDestroyed)
                {
                    if (xEntityMaster.lxNonReferentialSpellInstances[i].xRenderComponent != null)
                        xEntityMaster.lxNonReferentialSpellInstances[i].xRenderComponent.Unregister();

                    xEntityMaster.lxNonReferentialSpellInstances[i].OnDestroy();
                    xEntityMaster.lxNonReferentialSpellInstances.RemoveAt(i--);
                }
                else
                {
                    xEntityMaster.lxNonReferentialSpellInstances[i].Update();

                    if (xEntityMaster.lxNonReferentialSpellInstances[i].xRenderComponent != null)
                        (xEntityMaster.lxNonReferentialSpellInstances[i].xRenderComponent).Update();
                }
            }
            #endregion

            // Authority pass for the host or offline game: enemy and NPC AI, stun timers, server
            // positions and death countdowns.
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                npxEnemyCollection = dixEnemyList.Values;
                if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                {
                    if (CAS.RecordingReplay != null || CAS.PlayingReplay != null)
                    {
                        npxEnemyCollection = Utility.ListSortedByID<Enemy>(dixEnemyList);
                    }
                }

                foreach (Enemy e in npxEnemyCollection)
                {
                    // Runs before the skip check below, so enemies in stasis still get their
                    // stasis update.
                    if (e.bInStasis || e.bFrozen)
                    {
                        e.xBehaviour.UpdateInStasis();
                    }

                    // Destroyed, fully disabled or stasis enemies also skip the server position
                    // copy and the death countdown.
                    if (e.bToBeDestroyed || e.bCompleteDisable || e.bInStasis)
                        continue;

                    bool bCannotUpdate = e.bFrozen;
                    // On the host the stun timer is counted here, so iStunTimer 3 blocks OnUpdate
                    // for three frames.
                    if (e.iStunTimer > 0)
                    {
                        bCannotUpdate = true;
                        e.iStunTimer--;
                    }

                    // The else branch also catches an unblocked enemy during a cutscene, so an
                    // EchoOfMadnessAI still updates its sword then.
                    if ((!xCutsceneMaster.bInCutscene || e.bUpdateInCutscene == true) && !bCannotUpdate)
                    {
                        e.xBehaviour.OnUpdate();
                    }
                    else if (e.xBehaviour is Behaviours.EchoOfMadnessAI)
                    {
                        (e.xBehaviour as Behaviours.EchoOfMadnessAI).UpdateSword();
                    }

                    // Copies the current position as the server position every frame for each
                    // enemy that gets this far.
                    e.xTransform.v2ServerPos = e.xTransform.v2Pos;

                    // A countdown of 2 becomes 1, then 0 on the next frame, which flags the enemy.
                    // The local player's quest log counts the kill only for enemies with
                    // bDropsAnyLoot.
                    if (e.iDeathCountdown > 0)
                    {
                        e.iDeathCountdown--;
                        if (e.iDeathCountdown == 0)
                        {
                            e.bToBeDestroyed = true;
                            if (e.bDropsAnyLoot)
                                xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_EnemyKilled(e.enType);
                        }
                    }
                }

                npxEnemyCollection = dixNPCList.Values;
                if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                {
                    if (CAS.RecordingReplay != null || CAS.PlayingReplay != null)
                    {
                        npxEnemyCollection = Utility.ListSortedByID<NPC>(dixNPCList);
                    }
                }

                foreach (NPC n in npxEnemyCollection)
                {
                    // NPCs have no cutscene or stun check here, so OnUpdate runs for every NPC not
                    // flagged for destruction.
                    if (n.bToBeDestroyed)
                        continue;

                    n.xBehaviour.OnUpdate();

                    n.xTransform.v2ServerPos = n.xTransform.v2Pos;

                    if (n.iDeathCountdown > 0)
                    {
                        n.iDeathCountdown--;
                        if (n.iDeathCountdown == 0)
                        {
                            n.bToBeDestroyed = true;
                        }
                    }
                }
            }

            int i2;
            // A disabled enemy stays in dixEnemyList while its iDestroyedSince counts up one per
            // frame. It is removed once the count reaches 60.
            for (i2 = 0; i2 < xEntityMaster.lxDisabledEnemies.Count; i2++)
            {
                xEntityMaster.lxDisabledEnemies[i2].iDestroyedSince++;
                if (xEntityMaster.lxDisabledEnemies[i2].iDestroyedSince >= 60)
                {
                    dixEnemyList.Remove(xEntityMaster.lxDisabledEnemies[i2].iID);
                    xEntityMaster.lxDisabledEnemies.RemoveAt(i2--);
                }
            }

            for (i2 = 0; i2 < xEntityMaster.lxWatchers.Count; i2++)
            {
                // A flagged watcher gets OnRemove and leaves the conflict list and the main list.
                // The index steps back so the next watcher is not skipped.
                if (xEntityMaster.lxWatchers[i2].bToBeDestroyed)
                {
                    xEntityMaster.lxWatchers[i2].OnRemove();
                    xEntityMaster.lxWatchersToCheckForConflicts.Remove(xEntityMaster.lxWatchers[i2]);

                    xEntityMaster.lxWatchers.RemoveAt(i2--);
                    continue;
                }

                xEntityMaster.lxWatchers[i2].Update();
            }

            npxEnemyCollection = xEntityMaster.dbyxBagmen.Values;
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                if (CAS.RecordingReplay != null || CAS.PlayingReplay != null)
                {
                    npxEnemyCollection = Utility.ListSortedByID<Bagmen.Bagman>(xEntityMaster.dbyxBagmen);
                }
            }

            foreach (Bagmen.Bagman b in npxEnemyCollection)
            {
                b.Update();
            }
            // Puzzles run in dictionary order even during replays.
            foreach (IPuzzle p in xEntityMaster.dexPuzzles.Values)
            {
                p.Update();
            }

            // Flags queued during the frame fire their solve events once per queued entry. The
            // list is then cleared so none fire again.
            foreach (FlagCodex.FlagID en in xEntityMaster.lenPuzzleFlags)
            {
                _Puzzles_EventOnSolve(en);
            }
            xEntityMaster.lenPuzzleFlags.Clear();

            // Each queued object is recalled once, and the queue is then emptied.
            for (i2 = 0; i2 < xEntityMaster.lxToRecall.Count; i2++)
            {
                xEntityMaster.lxToRecall[i2].Recall();
            }
            xEntityMaster.lxToRecall.Clear();
        }
        /// <summary>
        /// Invokes the final-update delegates in list order. The list is not cleared, so each
        /// delegate runs every time this is called.
        /// </summary>
        public void _EntityMaster_FinalUpdates()
        {
            for (int i = 0; i < xEntityMaster.lxFinalUpdateDelegates.Count; i++)
            {
                xEntityMaster.lxFinalUpdateDelegates[i].Invoke();
            }
        }
        #endregion

        #region Watchers
        /// <summary>
        /// When both the watcher and the caller ask for it, every conflict-checked watcher first
        /// checks the new one. After that, a watcher flagged bToBeDestroyed is returned without
        /// being added or getting OnAdd.
        /// </summary>
        public Watchers.Watcher _EntityMaster_AddWatcher(Watchers.Watcher xWatcher, bool bCheckConflicts = true)
        {
            if (xWatcher.bCheckConflicts)
            {
                if (bCheckConflicts == true)
                {
                    for (int i = 0; i < xEntityMaster.lxWatchersToCheckForConflicts.Count; i++)
                    {
                        xEntityMaster.lxWatchersToCheckForConflicts[i].CheckConflict(xWatcher);
                    }
                }
            }

            if (!xWatcher.bToBeDestroyed)
            {
                xEntityMaster.lxWatchers.Add(xWatcher);
                // A watcher joins the conflict list only when both the argument and its own
                // bCheckConflicts are true.
                if (bCheckConflicts && xWatcher.bCheckConflicts)
                    xEntityMaster.lxWatchersToCheckForConflicts.Add(xWatcher);

                xWatcher.OnAdd();
            }

            return xWatcher;
        }
        #endregion

        #region Bagmen
        public Bagmen.Bagman _EntityMaster_AddBagman(Bagmen.Bagman xBagman, byte byID)
        {
            // A duplicate ID posts a chat message when DebugAssert(true) returns true, and the old
            // bagman is then overwritten anyway. OnAdd runs before byID is assigned.
            if (CAS.DebugAssert(true) && xEntityMaster.dbyxBagmen.ContainsKey(byID))
            {
                CAS.AddChatMessage("Two bagmen was added with the same key! (#" + byID + ")");
            }
            xEntityMaster.dbyxBagmen[byID] = xBagman;

            xBagman.OnAdd();
            xBagman.byID = byID;
            return xBagman;
        }

        /// <summary>
        /// Returns the first match in dictionary order, or default(T) when none match. The cast
        /// goes through object because a Bagman can't be cast straight to an unconstrained T.
        /// </summary>
        public T _EntityMaster_GetBagmanOfType<T>()
        {
            foreach (Bagmen.Bagman b in xEntityMaster.dbyxBagmen.Values)
            {
                if (b is T)
                {
                    return (T)(object)(b);
                }
            }
            return default(T);
        }

        /// <summary>
        /// The same search as above, but the result stays typed as Bagman, and null is returned
        /// when none match.
        /// </summary>
        public Bagmen.Bagman _EntityMaster_GetBagmanOfTypeAsGeneric<T>()
        {
            foreach (Bagmen.Bagman b in xEntityMaster.dbyxBagmen.Values)
            {
                if (b is T)
                {
                    return b;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns default(T) when the ID is missing or the stored bagman is not a T.
        /// </summary>
        public T _EntityMaster_GetBagmanOfIDAndType<T>(byte byID)
        {
            if (xEntityMaster.dbyxBagmen.ContainsKey(byID) && xEntityMaster.dbyxBagmen[byID] is T)
                return (T)Convert.ChangeType(xEntityMaster.dbyxBagmen[byID], typeof(T));

            return default(T);
        }
        #endregion

        #region MP member addition/removal
        public void _EntityMaster_AddPlayerView(long iPlayerID, PlayerView p_xView)
        {
            // Dictionary.Add throws if a view with the same ID is already present.
            dixPlayers.Add(iPlayerID, p_xView);
        }


        public void _EntityMaster_RemovePlayerView(long iPlayerID)
        {
            // During replay playback the view is removed from the saved replay players instead of
            // the live dictionary.
            var p = dixPlayers;
            if (CAS.PlayingReplay != null)
                p = xNetworkInfo.dixReplayOverride_SavedPlayers;

            // The indexer throws KeyNotFoundException when the ID is absent. The emote and the
            // render and collision registrations are released before the entry is removed.
            p[iPlayerID].xEntity.CloseBookEmote();
            xRenderMaster.UnregisterRenderComponenent(p[iPlayerID].xEntity.xRenderComponent);
            p[iPlayerID].xEntity.xCollisionComponent.UnregisterAll();
            p.Remove(iPlayerID);
        }
        #endregion

        public void _EntityMaster_CheckForDestruction()
        {
            // Only the host or an offline game destroys entities here, and clients return at once.
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            int i;
            for (i = 0; i < xEntityMaster.lxActiveEnemies.Count; i++)
            {
                // A flagged enemy is marked defeated, drops its loot and is destroyed, in that
                // order, and is then removed in place with the index stepped back.
                if (xEntityMaster.lxActiveEnemies[i].bToBeDestroyed)
                {
                    xEntityMaster.lxActiveEnemies[i].bDefeated = true;
                    _Enemy_DropLoot(xEntityMaster.lxActiveEnemies[i]);
                    _EntityMaster_DestroyEnemy(xEntityMaster.lxActiveEnemies[i].iID, true);
                    xEntityMaster.lxActiveEnemies.RemoveAt(i--);
                }
            }

            // The IDs are gathered first so that no NPC is destroyed while dixNPCList is still
            // being enumerated.
            List<ushort> xToRemove = new List<ushort>();
            foreach (NPC n in dixNPCList.Values)
            {
                if (n.bToBeDestroyed)
                {
                    xToRemove.Add(n.iID);
                }
            }
            for (i = 0; i < xToRemove.Count; i++)
            {
                _EntityMaster_DestroyNPC(xToRemove[i], false, false);
            }
        }
        /// <returns>Returns the item added based on the inputted parameters.</returns>
        public Item _EntityMaster_AddItem(ItemCodex.ItemTypes enItemType, Vector2 p_v2Pos, float p_fVirtualHeight, int p_iColliderLayer, Vector2 p_v2Dir)
        {
            // The post-increment takes the current pool value and then advances it. Because the
            // pool is a ushort, the next ID after 65535 wraps to 0 in an unchecked context.
            ushort shiItemID = Item.iIDPool++;

            return _EntityMaster_AddItem(shiItemID, enItemType, p_v2Pos, p_fVirtualHeight, p_iColliderLayer, p_v2Dir);
        }
        public Item _EntityMaster_AddItem(ushort iItemID, ItemCodex.ItemTypes enItemType, Vector2 p_v2Pos, float p_fVirtualHeight, int p_iColliderLayer, Vector2 p_v2Dir, bool bUseNetwork = true)
        {
            // With UseLocalLoot the item goes into the local dictionary, and the network send
            // below is skipped.
            var dix = dixItemList;
            if (EntityMaster.UseLocalLoot)
                dix = dixLocalItemList;

            Item xItem = ItemCodex.GetItemInstance(enItemType);
            // The offset is set to the texture's centre so the sprite is drawn around its
            // position.
            xItem.xRenderComponent.v2Offset = Utility.PointToVector2(xItem.xRenderComponent.txTexture.Bounds.Center);
            xItem.xTransform.v2Pos = p_v2Pos;
            xItem.iID = iItemID;

            xItem.v2TravelDir = p_v2Dir;
            // Next(20) gives 0 to 19, so the offset falls between 30 and 49.
            xItem.fTargetYOffset = randomInLogic.Next(20) + 30;
            // The multiplier runs from -3 to 3, and the last factor is -1 or 1. For example, draws
            // of 5 and 0 give 0.13962634 × 2 × -1. A draw of 3 gives zero, which is replaced by
            // the base step.
            xItem.fRotationSpeed = 0.13962634f * (randomInVisual.Next(7) - 3) * (-1 + 2 * randomInVisual.Next(2));
            if (xItem.fRotationSpeed == 0)
                xItem.fRotationSpeed = 0.13962634f;

            // A second draw, from the logic random, may flip the sign again.
            if (randomInLogic.Next(2) == 1)
                xItem.fRotationSpeed *= -1;

            // Only interactable items join the sorted render list, and only orbs skip the ghost
            // collider.
            if (xItem.enInstanceType == Item.ItemInstanceType.Interactable)
            {
                xRenderMaster.RegisterSortedRenderComponent(xItem.xRenderComponent);
            }
            if (xItem.enInstanceType != Item.ItemInstanceType.Orb)
            {
                xCollisionMaster.RegisterGhostCollider(xItem.xCollisionComponent.xMovementCollider);
            }
            xItem.xCollisionComponent.ChangeColliderLayer(p_iColliderLayer);
            xItem.xRenderComponent.fVirtualHeight = p_fVirtualHeight;
            // The indexer assignment replaces any item already stored under the same ID.
            dix[iItemID] = xItem;

            // Only a server that is not using local loot, and only when bUseNetwork is true, tells
            // each remote player about the item. The message type byte comes first, then the
            // fields in a fixed order and width.
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server && !EntityMaster.UseLocalLoot)
            {
                if (bUseNetwork)
                    foreach (PlayerView p in dixPlayers.Values)
                    {
                        if (p != xLocalPlayer)
                        {
                            OutMessage m = this._Network_CreateMessage();
                            m.Write((byte)9);
                            // The ushort ID is written as a short, so IDs above 32767 go out as
                            // negative numbers.
                            m.Write((short)iItemID);
                            m.Write((int)enItemType);
                            m.Write(xItem.xTransform.v2Pos.X);
                            m.Write(xItem.xTransform.v2Pos.Y);
                            m.Write(xItem.v2TravelDir.X);
                            m.Write(xItem.v2TravelDir.Y);
                            m.Write(xItem.xRenderComponent.fVirtualHeight);
                            m.Write(xItem.xCollisionComponent.ibitCurrentColliderLayer);
                            // Each message goes reliable and ordered on the significant-events
                            // channel, one per remote player.
                            this._Network_SendMessage(m, p, SequenceChannel.SignificantEvents_5, NetDeliveryMethod.ReliableOrdered);
                        }
                    }
            }

            return xItem;
        }
    }


}

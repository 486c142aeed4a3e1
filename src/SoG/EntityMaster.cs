using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Per-level registry of enemies, spells, environments, lights, puzzles and watchers; Unload
    /// empties it when a level is left.
    /// </summary>
    public class EntityMaster
    {
        public bool bHaltRegularUpdates;


        public List<Enemy> lxActiveEnemies = new List<Enemy>();
        public List<Enemy> lxDisabledEnemies = new List<Enemy>();
        public List<Utility.BaseFunction> lxFinalUpdateDelegates = new List<Utility.BaseFunction>();

        /// <summary>
        /// This list is simply checked before every frame update, allowing for things like StatusEffects to choose
        /// to update outside of updateing their own player
        /// </summary>
        public List<IEntity> lxForcedUpdateList = new List<IEntity>();

        /// <summary>
        /// This is a list of entitys to re-appear on rl level change
        /// Specifically used for rogue minions and mimics, otherwise should be cleared after
        /// </summary>
        public List<IEntity> lxToRecall = new List<IEntity>();

        public TwilightControl xTwilightControl = new TwilightControl();


        public List<ISpellInstance> lxNonReferentialSpellInstances = new List<ISpellInstance>();
        public Dictionary<ushort, ISpellInstance> dixActiveSpellInstances = new Dictionary<ushort, ISpellInstance>();
        public List<ISpellInstance> lxTemporarySpellInstances = new List<ISpellInstance>();
        public List<DynamicEnvironment> lxNonReferentialDynamicEnvironments = new List<DynamicEnvironment>();
        public Dictionary<ushort, DynamicEnvironment> dixDynamicEnvironment = new Dictionary<ushort, DynamicEnvironment>();
        public Dictionary<ushort, DynamicLight> dixDynamicLights = new Dictionary<ushort, DynamicLight>();
        public List<Watchers.Watcher> lxWatchersToCheckForConflicts = new List<Watchers.Watcher>();
        public List<Watchers.Watcher> lxWatchers = new List<Watchers.Watcher>();

        public Dictionary<byte, Bagmen.Bagman> dbyxBagmen = new Dictionary<byte, Bagmen.Bagman>();

        /// <summary>
        /// This will contain additional enemy parts for mounts.
        /// ALL OF THESE OBJECTS MUST BE CREATED BY Enemy.EnemyPart()
        /// </summary>
        public List<Enemy.EnemyPart> lxAdditionalEnemyParts = new List<Enemy.EnemyPart>();
        
        public Dictionary<string, Bagmen.Bagman> dsxSnapshotBagmen = new Dictionary<string, Bagmen.Bagman>();
        public Dictionary<IPuzzle.PuzzleID, IPuzzle> dexPuzzles = new Dictionary<IPuzzle.PuzzleID, IPuzzle>();

        public List<DescriptionSquare> lxDescriptionSquares = new List<DescriptionSquare>();

        public List<FlagCodex.FlagID> lenPuzzleFlags = new List<FlagCodex.FlagID>();

        /// <summary>
        /// There are cases where barriers are erected around the player or what not, so
        /// we need a way to identify (by reference) objects to use as a target for NPCs
        /// that are not at the player
        /// </summary>
        public List<WorldActor> lxNPCTargets = new List<WorldActor>();


        #region Class Methods

        /// <summary>
        /// Ignores a delegate that is already present, so each one appears in the list at most
        /// once.
        /// </summary>
        public void AddFinalUpdateDelegate(Utility.BaseFunction x)
        {
            if (!lxFinalUpdateDelegates.Contains(x))
            {
                lxFinalUpdateDelegates.Add(x);
            }
        }

        public void RemoveFinalUpdateDelegate(Utility.BaseFunction x)
        {
            lxFinalUpdateDelegates.Remove(x);
        }

        /// <summary>
        /// True only in the RogueLike game mode.
        /// </summary>
        public static bool UseLocalLoot
        {
            get
            {
                return (CAS.GameMode == StateMaster.GameModes.RogueLike);
            }
        }

        public void AddEnemy(Enemy xEnemy)
        {
            lxActiveEnemies.Add(xEnemy);
        }

        /// <summary>
        /// Spells are pruned before the spell lists are cleared, so non-persistent spells get
        /// OnDestroy and lose their render component first. Bagmen get OnZoneOut and watchers get
        /// OnRemove before their collections are emptied.
        /// </summary>
        public void Unload()
        {
            lxAdditionalEnemyParts.Clear();
            lxActiveEnemies.Clear();
            lxDisabledEnemies.Clear();

            PruneSpellInstances();
            dixDynamicEnvironment.Clear();
            dexPuzzles.Clear();
            dixDynamicLights.Clear();
            lxDescriptionSquares.Clear();
            lxNonReferentialDynamicEnvironments.Clear();
            lxNonReferentialSpellInstances.Clear();
            lxTemporarySpellInstances.Clear();
            xTwilightControl.Clear();

            DebuffSporeBall.ActiveGasClouds.Clear();

            foreach (Bagmen.Bagman xBag in this.dbyxBagmen.Values)
                xBag.OnZoneOut();

            dbyxBagmen.Clear();

            this.lxNPCTargets.Clear();

            for (int i = 0; i < this.lxWatchers.Count; i++)
            {
                this.lxWatchers[i].OnRemove();
            }
            this.lxWatchers.Clear();
            this.lxWatchersToCheckForConflicts.Clear();
            this.lxToRecall.Clear();
        }

        /// <summary>
        /// This method will simply erase every spell in the world prior to the spell type
        /// being cleared via ISpellInstance.OnDestroy().
        /// </summary>

        public void PruneSpellInstances()
        {
            List<ushort> lunKeys = new List<ushort>();
            for (int i = 0; i < this.lxTemporarySpellInstances.Count; i++)
            {
                this.lxTemporarySpellInstances[i].OnDestroy();
            }
            this.lxTemporarySpellInstances.Clear();
            foreach (ushort item in dixActiveSpellInstances.Keys)
            {
                lunKeys.Add(item);
            }

            //Spell objects must be unhooked from other entitys in the world, for example 
            //objects that cast long durration spells like SeaTruth, or need physics based
            //collision detection.
            for (int i = 0; i < lunKeys.Count; i++)
            {
                if (!dixActiveSpellInstances[lunKeys[i]].bPersistent)
                {
                    Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(dixActiveSpellInstances[lunKeys[i]].xRenderComponent);
                    dixActiveSpellInstances[lunKeys[i]].OnDestroy();
                    dixActiveSpellInstances.Remove(lunKeys[i]);
                }
            }
        }

        /// <summary>
        /// This method creates a new dictionary of all active persistent spells
        /// and reupdates the ID's of each persistent spell. Mainaing several persistant
        /// spells for a while eventualy throws an object of 9000 keys exception when no...
        /// </summary>
        public void RefreshPersistantSpells()
        {
            List<ushort> iActiveSpells = new List<ushort>();
            foreach (ISpellInstance xIns in this.dixActiveSpellInstances.Values)
            {
                // RefreshPersistent runs before the ID is read, so the value collected is the ID
                // held after the refresh.
                xIns.RefreshPersistent();
                iActiveSpells.Add(xIns.iID);
            }
            if (iActiveSpells.Count > 0)
            {
                iActiveSpells.Sort();
                Dictionary<ushort, ISpellInstance> dNewSpellInstances = new Dictionary<ushort, ISpellInstance>();
                // A ushort counter is fine here because spell IDs are ushort keys.
                for (ushort i = 0; i < iActiveSpells.Count; i++)
                {
                    dNewSpellInstances[i] = this.dixActiveSpellInstances[iActiveSpells[i]];
                    dNewSpellInstances[i].iID = i;
                }
                this.dixActiveSpellInstances = dNewSpellInstances;
            }
            // Also runs when there are no spells, which resets the pool to 1.
            ISpellInstance.iIDPool = (ushort)(iActiveSpells.Count +1);
        }

        #endregion //Class Methods
    }

    /// <summary>
    /// Integer state plus a counter. Changing the state resets the counter to 0 unless told
    /// otherwise.
    /// </summary>
    public class StateAndCounter
    {
        public int iState;
        public int iCounter;

        public void ChangeState(int iNewState, bool bResetCounter = true)
        {
            iState = iNewState;

            if (bResetCounter)
                iCounter = 0;
        }
    }
}

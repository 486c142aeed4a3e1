/*
 * Holds level-loading state: flags for the load and unload phases, per-region content managers,
 * the current level, zoning progress, pathfinding, scene triggers and named-entity lookups.
 * contRegionContent chooses the content manager: the game's main Content when
 * NeverUnloadNeverSurrender is set, otherwise the current level's region manager, or
 * CAS.GlobalContent when there is no level. PreContentLoader queues LoadObject items, and each one
 * loads one kind of asset through DoTheLoad. ZoningHelper tracks zoning progress, per-player load
 * reports, and the three sync messages that must all arrive before Ready. Teleport-disable reasons
 * live in a static set shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Lidgren.Network;
using Behaviours.BattlePhases;

namespace SoG
{
    /// <summary>
    /// Class for controlling, keeping track of and loading levels etc.
    /// </summary>
    public class LevelMaster
    {
        public bool bInContentLoad = false;
        public Level.WorldRegion enRegionPreloading;

        public bool bInPreContentLoad;
        public bool bPleaseExitPreContentLoading;

        public bool bUnloadingLevel = false;
        public bool bLevelLoaded = false;
        public int iTimeInCurrentZone;

        public Vector2 v2ForceLocalSpawnPosition = Vector2.Zero; 
         
        /// <summary>
        /// ThreadStatic gives each thread its own copy. The initializer does not run on other
        /// threads, but they still default to false, which matches it.
        /// </summary>
        [ThreadStatic]
        public static bool IsPreLoaderThread = false;

        /// <summary>
        /// Static, so it is shared by all instances and threads.
        /// </summary>
        public static float PreLoadProgress = 0f;

        public static bool NeverUnloadNeverSurrender = false;

        /// <summary>
        /// Round-robin pool used by GetNextReserveContentManager; it must hold at least one manager
        /// before that is called.
        /// </summary>
        public List<ContentManager> lxReserveManagers = new List<ContentManager>();
        private int iCurrentReserveManager = 0;

        public ContentManager GetNextReserveContentManager()
        {
            // The counter is taken before the increment, so with three managers the calls return
            // indexes 0, 1, 2, 0, and so on.
            return lxReserveManagers[(iCurrentReserveManager++) % lxReserveManagers.Count];
        }

        /// <summary>
        /// Keyed by region. _contRegionContent looks up the current level's region here, so that
        /// region needs an entry.
        /// </summary>
        public Dictionary<Level.WorldRegion, ContentManager> denxRegionContent = new Dictionary<Level.WorldRegion, ContentManager>();
        public ContentManager contRegionContent
        {
            get
            {
                // This flag overrides everything and returns the game's main ContentManager.
                if (LevelMaster.NeverUnloadNeverSurrender)
                {
                    return Program.game.Content;
                }
                else
                {
                    return _contRegionContent;
                }
            }
        }
        public ContentManager _contRegionContent
        {
            get
            {
                // xCurrentLevel is given a test level at construction, so the global branch is
                // reached only if it is later set to null.
                if (xCurrentLevel == null)
                {
                    return CAS.GlobalContent;
                }
                else
                {
                    return denxRegionContent[xCurrentLevel.enRegion];
                }
            }
        }

        public const float FADETIME = 25f;
        /// <summary>
        /// A placeholder level so that xCurrentLevel is never null from the start.
        /// </summary>
        public Level xCurrentLevel = new Level(new Rectangle(-1280, 0, 2560, 720), Level.ZoneEnum.TestZone01);
        public LevelBlueprint xLevelToLoad;

        public ZoningHelper xZoningHelper = new ZoningHelper();
        public PathFindingSystem xPathFinding = new PathFindingSystem();

        public List<ITrigger> lxSceneTriggers = new List<ITrigger>();

        /// <summary>
        /// Named entities are looked up two ways, by NPC type and by string key; GetEntityName
        /// scans the first dictionary.
        /// </summary>
        public Dictionary<NPCCodex.NPCTypes, IEntity> denxNamedEntities = new Dictionary<NPCCodex.NPCTypes, IEntity>();
        public Dictionary<string, IEntity> dsxNamedEntities = new Dictionary<string, IEntity>();

        public bool bIsUnloading;
        public static int FADETIMEOVERRIDE = -1;

        /// <summary>
        /// Holds the target ContentManager and an ordered list of loads. iLoadedIndex starts at 0
        /// and is not advanced by anything in this class.
        /// </summary>
        public class PreContentLoader
        {
            public ContentManager cont;
            public List<LoadObject> lxStuffToLoad;
            public int iLoadedIndex = 0;

            public PreContentLoader(ContentManager cont)
            {
                this.cont = cont;

                lxStuffToLoad = new List<LoadObject>();
            }

            public abstract class LoadObject
            {
                /// <summary>
                /// Each subclass does its loading in DoTheLoad; the protected constructor limits
                /// creation to subclasses.
                /// </summary>
                public abstract void DoTheLoad();

                protected LoadObject() { }
            }
            public class LoadObject_Texture: LoadObject
            {
                string sTexture;
                ContentManager cont;
                public LoadObject_Texture(string sTexturePath, ContentManager cont)
                {
                    this.cont = cont;
                    sTexture = sTexturePath;
                }

                public override void DoTheLoad()
                {
                    // Loads into the ContentManager passed at construction, not into the region
                    // manager.
                    cont.Load<Texture2D>(sTexture);
                }
            }
            public class LoadObject_DialoguePortraits : LoadObject
            {
                Level.WorldRegion enRegion;
                string[] portraits;
                public LoadObject_DialoguePortraits(Level.WorldRegion enRegion, params string[] asPortraits)
                {
                    this.enRegion = enRegion;
                    portraits = asPortraits;
                }

                public override void DoTheLoad()
                {
                    // Loading is handed off to DialogueCharacterLoading.PreLoadMany with the
                    // region and every portrait name.
                    DialogueCharacterLoading.PreLoadMany(enRegion, portraits);
                }
            }
            public class LoadObject_Enemy : LoadObject
            {
                EnemyCodex.EnemyTypes enType;
                Level.WorldRegion enRegion;
                ContentManager cont;
                public LoadObject_Enemy(Level.WorldRegion enRegion, EnemyCodex.EnemyTypes enType)
                {
                    this.enType = enType;
                    this.enRegion = enRegion;

                    // The region's manager is fetched when the item is created, so the region must
                    // already be in denxRegionContent at queue time, not only at load time.
                    cont = Program.game.xLevelMaster.denxRegionContent[enRegion];
                }

                public override void DoTheLoad()
                {
                    // Creates a throwaway enemy instance, preloads its drops into cont, then
                    // constructs its death effect (unless None), each associated effect, and each
                    // associated spell at level 1. Every one of these objects is discarded after
                    // construction.
                    Enemy inst = EnemyCodex.GetEnemyInstance(enType, enRegion);
                    EnemyCodex.PreLoadDrops(inst, cont);
                    if (inst.enDeathEffect != SortedAnimated.SortedAnimatedEffects.None)
                        new SortedAnimated(Vector2.Zero, inst.enDeathEffect, RenderMaster.SubRenderLayer.BelowSorted, enRegion);

                    for (int i = 0; i < inst.lenAssociatedEffects.Count; i++)
                    {
                        new SortedAnimated(Vector2.Zero, inst.lenAssociatedEffects[i], RenderMaster.SubRenderLayer.BelowSorted, enRegion);
                    }
                    for (int i = 0; i < inst.lenAssociatedSpells.Count; i++)
                    {
                        SpellCodex.GetSpellInstance(inst.lenAssociatedSpells[i], 1, enRegion);
                    }
                }
            }
            public class LoadObject_NPC : LoadObject
            {
                NPCCodex.NPCTypes enType;
                Level.WorldRegion enRegion;

                public LoadObject_NPC(Level.WorldRegion enRegion, NPCCodex.NPCTypes enType)
                {
                    this.enType = enType;
                    this.enRegion = enRegion;
                }

                public override void DoTheLoad()
                {
                    // The NPC, dynamic-object and effect loaders all work the same way: they
                    // construct one instance for the region and discard it.
                    NPCCodex.GetNPCInstance(enType, enRegion);
                }
            }
            public class LoadObject_DynEnvironment : LoadObject
            {
                DynamicEnvironmentCodex.ObjectTypes enType;
                Level.WorldRegion enRegion;

                public LoadObject_DynEnvironment(Level.WorldRegion enRegion, DynamicEnvironmentCodex.ObjectTypes enType)
                {
                    this.enType = enType;
                    this.enRegion = enRegion;
                }

                public override void DoTheLoad()
                {
                    DynamicEnvironmentCodex.GetObjectInstance(enType, enRegion);
                }
            }
            public class LoadObject_Effect : LoadObject
            {
                SortedAnimated.SortedAnimatedEffects enType;
                Level.WorldRegion enRegion;

                public LoadObject_Effect(Level.WorldRegion enRegion, SortedAnimated.SortedAnimatedEffects enType)
                {
                    this.enType = enType;
                    this.enRegion = enRegion;
                }

                public override void DoTheLoad()
                {
                    new SortedAnimated(Vector2.Zero, enType, RenderMaster.SubRenderLayer.BelowSorted, enRegion);
                }
            }

            
        }
        public class ZoningHelper
        {
            


            /// <summary>
            /// Any non-zero value counts as zoning, negatives included.
            /// </summary>
            public int iZoningStateProgress = 0;
            public bool IsZoning
            {
                get { return iZoningStateProgress != 0; }
            }
            public ScreenFade xScreenFadeHandle;
            public bool bDisallowZoning = false;
            public Cutscene xCutsceneOnLoad;
            public int iEntryPoint;
            public byte bySpecial;

            /// <summary>
            /// Holds one progress value per player id; a later report overwrites an earlier one.
            /// </summary>
            private Dictionary<long, int> diiReportedLoads = new Dictionary<long, int>();

            public void ClearLoadReports()
            {
                this.diiReportedLoads.Clear();
            }
            public void ReportLoadInPlayer(long iID, int iProgress)
            {
                this.diiReportedLoads[iID] = iProgress;
            }
            public int GetLoadInPlayer(long iID)
            {
                // An id that has never reported reads as 0.
                if (diiReportedLoads.ContainsKey(iID))
                    return this.diiReportedLoads[iID];
                else
                    return 0;
            }

            public InMessage xDynamicObjectMessage;
            public InMessage xQuestSyncMessage;
            public InMessage xPersistantSyncMessage;
            public bool Ready()
            {
                // Ready is true only once all three sync messages are non-null, and they can
                // arrive in any order.
                if (xDynamicObjectMessage == null || xQuestSyncMessage == null || xPersistantSyncMessage == null)
                    return false;
                return true;
            }
            public void Reset()
            {
                // Reset clears the messages and bDisallowZoning only; load reports, progress
                // counters and tips are left as they are.
                xDynamicObjectMessage = null;
                xPersistantSyncMessage = null;
                xQuestSyncMessage = null;
                bDisallowZoning = false;
            }
           
            public List<string> lsLoadingTips = new List<string>();            
            public int iInThreadLoadProgress = 0;
            public int iReportedLoadProgress = 0;
            public bool bCurrentLoadingTipTranslated;

              
        }

        #region Teleportation disable

        /// <summary>
        /// Static, so reasons added through one LevelMaster affect every instance. Being a set, a
        /// handle added twice is still removed by a single Remove.
        /// </summary>
        private static HashSet<string> lsGoodReasonsWhyTeleportationShouldBeOutlawed = new HashSet<string>();

        public void AddTeleportDisableReason(string sReasonHandle)
        {
            lsGoodReasonsWhyTeleportationShouldBeOutlawed.Add(sReasonHandle);
        }
        public void RemoveTeleportDisableReason(string sReasonHandle)
        {
            lsGoodReasonsWhyTeleportationShouldBeOutlawed.Remove(sReasonHandle);
        }
        /// <summary>
        /// If true, teleportation is not allowed because someone added a reason. If false it is allowed. Read-Only
        /// </summary>
        public static bool TeleportingDisabled
        {
            // Teleporting stays disabled while at least one reason handle is present.
            get { return lsGoodReasonsWhyTeleportationShouldBeOutlawed.Count > 0; }
        }
        public void ResetTeleportDisables()
        {
            lsGoodReasonsWhyTeleportationShouldBeOutlawed.Clear();
        }
        public bool HasSpecificTeleportDisable(string s)
        {
            return lsGoodReasonsWhyTeleportationShouldBeOutlawed.Contains(s);
        }
        /// <summary>
        /// Can be expensive, use with care.
        /// </summary>
        public NPCCodex.NPCTypes GetEntityName(IEntity xEntity)
        {
            // Linear scan that compares references and returns the first match in dictionary
            // order, or NPCTypes.NULL when nothing matches.
            foreach (KeyValuePair<NPCCodex.NPCTypes, IEntity> kvp in denxNamedEntities)
            {
                if (kvp.Value == xEntity)
                    return kvp.Key;
            }
            return NPCCodex.NPCTypes.NULL;
        }
        #endregion
    }
}

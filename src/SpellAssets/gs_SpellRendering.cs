/*
 * Loads and unloads spell textures per spell type so they stay in memory only while needed.
 * SpellAssetLibrary maps each spell type to an ISpellContentManager subclass that owns its own
 * content manager and asset list. LoadAssets queues the whole list on a thread-pool thread. Until
 * that finishes, GetTexture2DByString hands out RenderMaster.txNullTex. Each Update, a loaded
 * manager counts down while no player has its spell in a quick slot, then unloads once no effect
 * or active spell instance of that type remains. Static switches override this: an override
 * manager, the NeverUnloadNeverSurrender mode using global content, a pause on unloading, and a
 * set of types treated as always equipped.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using System.Threading;

using SoG;

namespace SpellAssets
{
    public class SpellAssetLibrary
    {
        /// <summary>
        /// While true, CheckUnloading returns at once, so loaded spells neither count down nor
        /// unload.
        /// </summary>
        public static bool StopUnloadUntilZone = false;

        /// <summary>
        /// While set, spell textures are loaded from this manager instead of the spell's own.
        /// </summary>
        public static ContentManager OverrideContentManager;

        /// <summary>
        /// Forcefully keep these textures loaded, maybe for a debug test or a test within a controlled environment.
        /// </summary>
        public static HashSet<SpellCodex.SpellTypes> henOverrideLoading = new HashSet<SpellCodex.SpellTypes>();

        /// <summary>
        /// Only the twenty types added in the constructor have entries. Every other type counts as
        /// ready in IsNullOrLoaded and gets the null texture from GetTexture2DByString unless an
        /// override applies.
        /// </summary>
        protected Dictionary<SpellCodex.SpellTypes, ISpellContentManager> denxSpellContentManagers = new Dictionary<SpellCodex.SpellTypes, ISpellContentManager>();

        /// <summary>
        /// Returns false only when the type has a manager that hasn't finished loading. bLoaded is
        /// set last on the loader thread.
        /// </summary>
        public bool IsNullOrLoaded(SpellCodex.SpellTypes en)
        {
            return !denxSpellContentManagers.ContainsKey(en) || denxSpellContentManagers[en].bLoaded;
        }
        /// <summary>
        /// Returns false as soon as one listed type is registered but not loaded; an empty list
        /// returns true.
        /// </summary>
        public bool IsNullOrLoaded(params SpellCodex.SpellTypes[] aen)
        {
            foreach (var en in aen)
            {
                if (denxSpellContentManagers.ContainsKey(en) && !denxSpellContentManagers[en].bLoaded)
                {
                    return false;
                }    
            }
            return true;
        }

        public void LoadAssets(SpellCodex.SpellTypes en)
        {
            // In this mode nothing loads per spell, because GetTexture2DByString reads from
            // CAS.GlobalContent instead.
            if (LevelMaster.NeverUnloadNeverSurrender)
                return;

            if (!denxSpellContentManagers.ContainsKey(en))//Some content doesn't actually have managers anymore.
                return;

            // An already loaded spell doesn't get here, so a call from this path never reaches the
            // unload-timer refresh in ISpellContentManager.LoadAssets.
            if (!denxSpellContentManagers[en].bLoaded && !denxSpellContentManagers[en].bThreadWorking)
            {
                this.denxSpellContentManagers[en].LoadAssets();
            }
        }
        /// <summary>
        /// Sources are checked in order: the override manager, then global content, then the
        /// spell's own manager once loaded. Otherwise the null texture is returned, so callers draw
        /// a placeholder while a background load is running.
        /// </summary>
        public Texture2D GetTexture2DByString(SpellCodex.SpellTypes en, string sAssetToLoad)
        {
            if (OverrideContentManager != null)
                return OverrideContentManager.Load<Texture2D>(sAssetToLoad);

            if (LevelMaster.NeverUnloadNeverSurrender)
                return CAS.GlobalContent.Load<Texture2D>(sAssetToLoad);

            if (denxSpellContentManagers.ContainsKey(en) && denxSpellContentManagers[en].bLoaded)
            {
                return denxSpellContentManagers[en].contSpellContent.Load<Texture2D>(sAssetToLoad);
            }
            else
            {
                return RenderMaster.txNullTex;
            }
        }

        /// <summary>
        /// Each manager uses the shared Content only for its service provider and root directory.
        /// Dictionary.Add throws if a type is added twice.
        /// </summary>
        public SpellAssetLibrary(ContentManager Content)
        {
            denxSpellContentManagers.Add(SpellCodex.SpellTypes._Magic_Earth_EarthSpike, new EarthSpikeSpellContent(Content));
            denxSpellContentManagers.Add(SpellCodex.SpellTypes._Magic_Earth_Plant, new EarthPlantSpellContent(Content));

            denxSpellContentManagers.Add(SpellCodex.SpellTypes._Magic_Fire_Fireball, new FireBallSpellContent(Content));
            denxSpellContentManagers.Add(SpellCodex.SpellTypes._Magic_Fire_Meteor, new MeteorSpellContent(Content));
            denxSpellContentManagers.Add(SpellCodex.SpellTypes._Magic_Fire_Flamethrower, new FlamethrowerSpellContent(Content));
            
            denxSpellContentManagers.Add(SpellCodex.SpellTypes._Magic_Ice_IceSpikes, new IceSpikeSpellContent(Content));
            denxSpellContentManagers.Add(SpellCodex.SpellTypes._Magic_Ice_IceNova, new IceNovaSpellContent(Content));

            denxSpellContentManagers.Add(SpellCodex.SpellTypes._Magic_White_Heal, new HealSpellContent(Content));

            denxSpellContentManagers.Add(SpellCodex.SpellTypes._Magic_Wind_WindCloud, new WindCloudSpellContent(Content));
            denxSpellContentManagers.Add(SpellCodex.SpellTypes._Magic_Wind_ChainLightning, new ChainLightningSpellContent(Content));
            denxSpellContentManagers.Add(SpellCodex.SpellTypes._Magic_Wind_WindSlice, new WindSliceSpellContent(Content));
            denxSpellContentManagers.Add(SpellCodex.SpellTypes._Magic_Wind_StaticTouch, new StaticTouchSpellContent(Content));

            denxSpellContentManagers.Add(SpellCodex.SpellTypes._Buff_Haste, new HasteSpellContent(Content));
            denxSpellContentManagers.Add(SpellCodex.SpellTypes._Buff_Fortify, new FortifySpellContent(Content));
            denxSpellContentManagers.Add(SpellCodex.SpellTypes._Buff_Empower, new EmpowerSpellContent(Content));

            denxSpellContentManagers.Add(SpellCodex.SpellTypes._Skill_Toss, new TwoHandedThrowSpellContent(Content));
            denxSpellContentManagers.Add(SpellCodex.SpellTypes._Skill_Smash, new TwoHandedSmashSpellContent(Content));

            denxSpellContentManagers.Add(SpellCodex.SpellTypes._Buff_Focus, new FocusSpellContent(Content));
            denxSpellContentManagers.Add(SpellCodex.SpellTypes._Buff_Taunt, new TauntSpellContent(Content));
            denxSpellContentManagers.Add(SpellCodex.SpellTypes._Buff_Blink, new BlinkSpellContent(Content));
        }
        /// <summary>
        /// Each call advances every manager's unload check by one tick.
        /// </summary>
        public void Update()
        {
            foreach (var pair in denxSpellContentManagers)
            {
                pair.Value.Update();
            }
        }
    }
    /// <summary>
    /// Base for per-spell loaders. Subclass constructors must set enType and asAssets, because
    /// CheckIfEquipped and TryUnload match on enType and LoadAssets loads asAssets.
    /// </summary>
    public abstract class ISpellContentManager
    {
        protected SpellCodex.SpellTypes enType;
        /// <summary>
        /// The countdown length, counted in Update ticks during which no player has the spell
        /// equipped.
        /// </summary>
        protected int iBaseUnloadTimer = 120;
        public int iUntilUnload;

        public bool bLoaded;
        public ContentManager contSpellContent;

        /// <summary>
        /// Thread is currently loading this. If it is, no new loading attempts!
        /// </summary>
        public bool bThreadWorking;

        public string[] asAssets;

        public ISpellContentManager(ContentManager Content)
        {
            // A separate manager built on the same service provider and root directory, so this
            // spell's assets are cached and unloaded apart from other content.
            this.contSpellContent =new Placeholders.BlankContentManager(Content.ServiceProvider, Content.RootDirectory);
            // This clears only the local parameter.
            Content = null;
        }

        protected void SetUnloadTimer()
        {
            iUntilUnload = iBaseUnloadTimer;
        }

        /// <summary>
        /// True if the type is in henOverrideLoading or any entry in dixPlayers holds it in quick
        /// slots 1 to 10. The loop stops at the first match.
        /// </summary>
        protected bool CheckIfEquipped()
        {
            var dixPlayer = Program.GetTheGame().dixPlayers;
            bool bAnyoneHasEquipped = false;

            if (SpellAssetLibrary.henOverrideLoading.Contains(enType))
                bAnyoneHasEquipped = true;

            foreach (var xPlayer in dixPlayer.Values)
            {
                if (xPlayer.xEquipment.xQuickSlot1.GetSpellTypeIfAny() == enType
                    || xPlayer.xEquipment.xQuickSlot2.GetSpellTypeIfAny() == enType
                    || xPlayer.xEquipment.xQuickSlot3.GetSpellTypeIfAny() == enType
                    || xPlayer.xEquipment.xQuickSlot4.GetSpellTypeIfAny() == enType
                    || xPlayer.xEquipment.xQuickSlot5.GetSpellTypeIfAny() == enType
                    || xPlayer.xEquipment.xQuickSlot6.GetSpellTypeIfAny() == enType
                    || xPlayer.xEquipment.xQuickSlot7.GetSpellTypeIfAny() == enType
                    || xPlayer.xEquipment.xQuickSlot8.GetSpellTypeIfAny() == enType
                    || xPlayer.xEquipment.xQuickSlot9.GetSpellTypeIfAny() == enType
                    || xPlayer.xEquipment.xQuickSlot10.GetSpellTypeIfAny() == enType)
                {
                    bAnyoneHasEquipped = true;
                    break;
                }
            }

            return bAnyoneHasEquipped;
        }

        /// <summary>
        /// Unloading is refused while any effect or active spell instance still has this type. A
        /// refusal leaves bLoaded set and the timer at or below zero, so every later tick retries
        /// until nothing uses the type.
        /// </summary>
        protected bool TryUnload()
        {
            var list = Program.GetTheGame().lxEffects;
            
            foreach (var entity in list)
            {
                if (entity.enSpellType == enType)
                    return false;
            }

            var dixDyna = Program.GetTheGame().xEntityMaster.dixActiveSpellInstances;

            foreach (var ent in dixDyna.Values)
            {
                if (ent.enType == enType)
                    return false;
            }

            //We can unload.
            contSpellContent.Unload();
            bLoaded = false;
            return true;
        }

        /// <summary>
        /// The unload check runs only when the spell is fully loaded and no load is in flight.
        /// </summary>
        public void Update()
        {
            if (bThreadWorking)
                return;

            if (!bLoaded) //Don't need to continue checking unloading.
                return;

            CheckUnloading();
        }
        protected void CheckUnloading()
        {
            if (SpellAssetLibrary.StopUnloadUntilZone)
                return;

            // Equipping the spell pauses the countdown but doesn't restore it. Example: unequipped
            // with 50 ticks left, then re-equipped, the spell resumes from 50 when it is next
            // unequipped. Only a load or load request resets it to 120.
            if (!CheckIfEquipped())
            {
                iUntilUnload--;

                if (iUntilUnload <= 0)
                {
                    TryUnload();
                }
            }
        }

        /// <summary>
        /// A load request on a loaded spell just restarts its unload countdown.
        /// </summary>
        public void LoadAssets()
        {
            if(bThreadWorking)
                return;

            if (bLoaded)
            {
                SetUnloadTimer();
                return;
            }

            // The flag is raised before queueing, so repeat requests and Update calls do nothing
            // until the worker finishes.
            bThreadWorking = true;
            ThreadPool.QueueUserWorkItem(new WaitCallback(LoadBatch), asAssets);
        }

        /// <summary>
        /// Runs on the pool thread. The barrier orders the texture loads and the timer write ahead
        /// of bLoaded. bThreadWorking is cleared last, so Update resumes unload checks only after
        /// loading is complete. An exception from Load leaves before either flag changes.
        /// </summary>
        protected void LoadBatch(object knoe)
        {
            LoadBatch(knoe as string[]);
            SetUnloadTimer();
            Thread.MemoryBarrier();
            bLoaded = true;
            bThreadWorking = false;
        }

        /// <summary>
        /// Loads each path as a Texture2D into this spell's manager, in list order.
        /// </summary>
        protected void LoadBatch(params string[] slol)
        {
            foreach (string asset in slol)
            {
                contSpellContent.Load<Texture2D>(asset);
            }
        }
    }

    #region Spells
    public class IceSpikeSpellContent : ISpellContentManager
    {
        public IceSpikeSpellContent(ContentManager Content) : base(Content)
        {
            Content = contSpellContent; //for safety.
            // enType is set after the base constructor runs; every match against equipped slots
            // and live spells uses it.
            enType = SpellCodex.SpellTypes._Magic_Ice_IceSpikes;
            // Forty-two frost spike textures: start and end frames for types A to G in both
            // facings, plus the Level 3, Frost and Level 4 variants.
            this.asAssets = new string[]
            {
                "Sprites/Spells/Frost Spike/TypeA/Start/Right",
                "Sprites/Spells/Frost Spike/TypeA/End/Right",
                "Sprites/Spells/Frost Spike/TypeA/Start/Left",
                "Sprites/Spells/Frost Spike/TypeA/End/Left",

                "Sprites/Spells/Frost Spike/TypeB/Start/Right",
                "Sprites/Spells/Frost Spike/TypeB/End/Right",
                "Sprites/Spells/Frost Spike/TypeB/Start/Left",
                "Sprites/Spells/Frost Spike/TypeB/End/Left",

                "Sprites/Spells/Frost Spike/TypeC/Start/Right",
                "Sprites/Spells/Frost Spike/TypeC/End/Right",
                "Sprites/Spells/Frost Spike/TypeC/Start/Left",
                "Sprites/Spells/Frost Spike/TypeC/End/Left",

                "Sprites/Spells/Frost Spike/TypeD/Start/Right",
                "Sprites/Spells/Frost Spike/TypeD/End/Right",
                "Sprites/Spells/Frost Spike/TypeD/Start/Left",
                "Sprites/Spells/Frost Spike/TypeD/End/Left",

                "Sprites/Spells/Frost Spike/TypeE/Start/Right",
                "Sprites/Spells/Frost Spike/TypeE/End/Right",
                "Sprites/Spells/Frost Spike/TypeE/Start/Left",
                "Sprites/Spells/Frost Spike/TypeE/End/Left",

                "Sprites/Spells/Frost Spike/TypeF/Start/Right",
                "Sprites/Spells/Frost Spike/TypeF/End/Right",
                "Sprites/Spells/Frost Spike/TypeF/Start/Left",
                "Sprites/Spells/Frost Spike/TypeF/End/Left",

                "Sprites/Spells/Frost Spike/TypeG/Start/Right",
                "Sprites/Spells/Frost Spike/TypeG/End/Right",
                "Sprites/Spells/Frost Spike/TypeG/Start/Left",
                "Sprites/Spells/Frost Spike/TypeG/End/Left",

                "Sprites/Spells/Frost Spike/Level 3/TypeA/Start/Right",
                "Sprites/Spells/Frost Spike/Level 3/TypeA/End/Right",
                "Sprites/Spells/Frost Spike/Level 3/TypeB/Start/Right",
                "Sprites/Spells/Frost Spike/Level 3/TypeB/End/Right",
                "Sprites/Spells/Frost Spike/Level 3/TypeC/Start/Right",
                "Sprites/Spells/Frost Spike/Level 3/TypeC/End/Right",

                "Sprites/Spells/Frost Spike/Frost/TypeA/Start",
                "Sprites/Spells/Frost Spike/Frost/TypeA/End",
                "Sprites/Spells/Frost Spike/Frost/TypeB/Start",
                "Sprites/Spells/Frost Spike/Frost/TypeB/End",

                "Sprites/Spells/Frost Spike/Level 4/TypeA/Start/Right",
                "Sprites/Spells/Frost Spike/Level 4/TypeA/End/Right",
                "Sprites/Spells/Frost Spike/Level 4/TypeB/Start/Right",
                "Sprites/Spells/Frost Spike/Level 4/TypeB/End/Right"
            };
        }
    }

    public class EarthSpikeSpellContent : ISpellContentManager
    {
        public EarthSpikeSpellContent(ContentManager Content) : base(Content)
        {
            Content = contSpellContent; //for safety.
            enType = SpellCodex.SpellTypes._Magic_Earth_EarthSpike;
            // A shared folder prefix for the eight earth spike paths below.
            string a = "Sprites/Spells/";
            this.asAssets = new string[]
            {
                a+"Earth Spike/Level 1-2/Start",
                a+"Earth Spike/Level 1-2/End",

                a+"Earth Spike/Level 3/Start",
                a+"Earth Spike/Level 3/End",

                a+"Earth Spike/Level 4/Start",
                a+"Earth Spike/Level 4/End",

                a+"Earth Spike/Particle/Dirt1",
                a+"Earth Spike/Particle/Dirt2"
            };
        }
    }

    public class MeteorSpellContent : ISpellContentManager
    {
        public MeteorSpellContent(ContentManager Content) : base(Content)
        {
            Content = contSpellContent; //for safety.
            enType = SpellCodex.SpellTypes._Magic_Fire_Meteor;
            string a = "Sprites/Spells/";
            this.asAssets = new string[]
            {
                a+"Meteor/Level 1-2/Meteor",
                a+"Meteor/Level 1-2/Impact",
                a+"Meteor/Level 1-2/Explosion",
                "Effects/Explosions/Mushroom/Orange",

                a+"Meteor/Level 3/Meteor",

                a+"Meteor/Level 4/Meteor",
                a+"Meteor/Level 4/Debris",
                a+"Meteor/Level 4/Explosion",
                a+"Meteor/Level 4/Impact",
                a+"Meteor/Level 4/Ground/FireA",
                a+"Meteor/Level 4/Ground/FireB",
                a+"Meteor/Level 4/Ground/FireC",
                a+"Meteor/Level 4/Ground/Smoke"
            };
        }
    }

    public class FlamethrowerSpellContent : ISpellContentManager
    {
        public FlamethrowerSpellContent(ContentManager Content) : base(Content)
        {
            Content = contSpellContent; //for safety.
            enType = SpellCodex.SpellTypes._Magic_Fire_Flamethrower;
            // Flamethrower textures come from the hero skill folder, not Sprites/Spells.
            string a = "Sprites/Heroes/Skills/Flame Cone/";
            this.asAssets = new string[]
            {
                a+"Projectile/Mid",
                a+"Projectile/MidEnd",

                a+"Projectile/Small",
                a+"Projectile/SmallEnd",

                a+"Projectile/BigBlue",
                a+"Projectile/BigBlueEnd",

                a+"Projectile/MidBlue",
                a+"Projectile/MidBlueEnd",
                
                a+"Projectile/MovingMid",
                a+"Projectile/MovingMidEnd",
                
                a+"Projectile/MovingSmall",
                a+"Projectile/MovingSmallEnd"
            };
        }
    }
    #endregion
}

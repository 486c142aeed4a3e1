using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace WeaponAssets
{
    /// <summary>
    /// Tracks one WeaponContentManager per weapon item type. It creates them on request and drops
    /// them once no player is using the weapon.
    /// </summary>
    public class WeaponAssetLibrary
    {
        #region(Setup)
        /// <summary>
        /// At most one manager per item type, because both LoadAssets overloads check the key
        /// before adding.
        /// </summary>
        protected Dictionary<SoG.ItemCodex.ItemTypes, WeaponContentManager> denxWeaponContentManagers = new Dictionary<SoG.ItemCodex.ItemTypes, WeaponContentManager>();

        public WeaponAssetLibrary(ContentManager Content)
        {
            //Create content manager we'll use to spawn smaller content managers for individual weapons
            contMainContent = new Placeholders.BlankContentManager(Content.ServiceProvider, Content.RootDirectory);
        }
        #endregion



        #region(Asking Questions )

        private ContentManager contMainContent;

        /// <summary>
        /// Returns null for a type that has no manager, instead of throwing.
        /// </summary>
        public WeaponContentManager this[SoG.ItemCodex.ItemTypes en]
        {
            get
            {
                if (denxWeaponContentManagers.ContainsKey(en))
                    return denxWeaponContentManagers[en];
                else
                    return null;
            }
        }

        /// <summary>
        /// Returns false if this asset library is not keeping track of this item type or is currently in the process of loading the asset. 
        /// Otherwise returns true.
        /// </summary>
        public bool IsNullOrLoaded(SoG.ItemCodex.ItemTypes en)
        {
            // Non-weapons never get a manager, so they count as ready.
            if (!ItemCodex.GetItemDescription(en).lenCategory.Contains(SoG.ItemCodex.ItemCategories.Weapon))
                return true;

            if (denxWeaponContentManagers.ContainsKey(en) && denxWeaponContentManagers[en].bLoaded)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns false if this asset library is not keeping track of any of these item types or is currently in the process of loading the assets. 
        /// Otherwise returns true.
        /// </summary>
        public bool IsNullOrLoaded(params SoG.ItemCodex.ItemTypes[] aen)
        {
            // The result is true only if every type is a non-weapon or a loaded weapon. An empty
            // array gives true.
            bool bComplete = false;
            for (int index = 0; index < aen.Length; index++)
            {
                //This item type not loaded if it's not null and not loaded
                if (IsNullOrLoaded(aen[index]) == false)
                    bComplete = true;
            }

            if (bComplete)
            {
                return false;
            }
            return true;
        }
        #endregion

        public void LoadAssets(SoG.ItemCodex.ItemTypes enTypeToLoad)
        {
            // Null and non-weapon types are ignored.
            if ((enTypeToLoad == SoG.ItemCodex.ItemTypes.Null) || (!ItemCodex.GetItemDescription(enTypeToLoad).lenCategory.Contains(SoG.ItemCodex.ItemCategories.Weapon)))
                return;

            // Creating the manager starts its background load. A type that already has a manager
            // is left as is, so repeated calls do not load twice.
            if (!denxWeaponContentManagers.ContainsKey(enTypeToLoad))
                denxWeaponContentManagers.Add(enTypeToLoad, new WeaponContentManager(contMainContent, enTypeToLoad));
        }

        /// <summary>
        /// Creates content managers to aggregate weapon assets
        /// </summary>
        public void LoadAssets(params SoG.ItemCodex.ItemTypes[] aenTypeToLoad)
        {
            for (int iIterator = 0; iIterator < aenTypeToLoad.Length; iIterator++)
            {
                if ((aenTypeToLoad[iIterator] != SoG.ItemCodex.ItemTypes.Null) && (ItemCodex.GetItemDescription(aenTypeToLoad[iIterator]).lenCategory.Contains(SoG.ItemCodex.ItemCategories.Weapon)))
                {
                    if (!denxWeaponContentManagers.ContainsKey(aenTypeToLoad[iIterator]))
                        denxWeaponContentManagers.Add(aenTypeToLoad[iIterator], new WeaponContentManager(contMainContent, aenTypeToLoad[iIterator]));
                }
            }
        }

        public void SetPRCWeapon(PlayerRenderComponent PRC, SoG.ItemCodex.ItemTypes enType)
        {
            // While loading is still under way, or the type has no manager, the renderer gets the
            // null texture. A later call is needed to put in the real one.
            if (denxWeaponContentManagers.ContainsKey(enType) && denxWeaponContentManagers[enType].bLoaded) //If you need it, it's already loaded, so you don't have to wait.
            {
                denxWeaponContentManagers[enType].InsertIntoPRC(PRC);
            }
            else
            {
                WeaponAssetLoader.SetPRCWeaponToNullTex(PRC);
            }
        }

        #region(Asking Questions)

        /// <summary>
        /// Returns a copy of the keys, so the caller can iterate it while Update removes managers.
        /// </summary>
        public List<SoG.ItemCodex.ItemTypes> GetActiveManagertypes()
        {
            List<SoG.ItemCodex.ItemTypes> lenToReturn = new List<SoG.ItemCodex.ItemTypes>();

            foreach (SoG.ItemCodex.ItemTypes en in denxWeaponContentManagers.Keys)
            {
                lenToReturn.Add(en);
            }

            return lenToReturn;
        }

        #endregion

        #region(Load Management)

        /// <summary>
        /// Counts calls to Update. Unloading is checked once every 300 calls.
        /// </summary>
        int iNextCheckAt = 300;

        public void Update()
        {
            iNextCheckAt--;
            if (iNextCheckAt <= 0)
            {
                iNextCheckAt = 300;

                // Keys are collected first and removed afterwards, because changing a Dictionary
                // during foreach over it throws.
                List<SoG.ItemCodex.ItemTypes> lenKeysToRemove = new List<SoG.ItemCodex.ItemTypes>();

                foreach (WeaponContentManager xManager in denxWeaponContentManagers.Values)
                {
                    xManager.Update();
                    if (xManager.bHasBeenUnloaded)
                        lenKeysToRemove.Add(xManager.enType);
                }

                for (int i = 0; i < lenKeysToRemove.Count; i++)
                {
                    // Once removed, a type can be loaded again later through LoadAssets, which
                    // creates a new manager and reloads its textures.
                    denxWeaponContentManagers.Remove(lenKeysToRemove[i]);
                }
            }
        }
        #endregion
    }
}

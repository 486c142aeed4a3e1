/*
 * Loads one weapon type's textures on a thread-pool thread, places them in a player's render
 * animations, and unloads them once no player holds the weapon. The constructor queues LoadBatch
 * with a key-to-path dictionary from WeaponAssetLoader.GetLoaderTemplate. LoadBatch fills
 * ditxWeaponTextures, then sets bLoaded. WeaponAssetLibrary calls InsertIntoPRC only once bLoaded
 * is true, and calls Update periodically. Update scans every player's equipment and, if none
 * refers to enType, unloads the content manager and sets bHasBeenUnloaded so the library drops
 * this manager.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using System.Threading;

namespace WeaponAssets
{
    public class WeaponContentManager
    {
        #region(Setup)

        public SoG.ItemCodex.ItemTypes enType = SoG.ItemCodex.ItemTypes.Null;

        //View loaded assets through this as you normally would through a content manager
        public Dictionary<ushort, Texture2D> ditxWeaponTextures;
        public ContentManager contWeaponContent;


        public WeaponContentManager(ContentManager Content, SoG.ItemCodex.ItemTypes p_enType)
        {
            enType = p_enType;

            // A private content manager, so unloading this weapon releases only its own textures.
            contWeaponContent = new Placeholders.BlankContentManager(Content.ServiceProvider, Content.RootDirectory);
            Content = null;
            ditxWeaponTextures = new Dictionary<ushort, Texture2D>();

            // Loading starts here, so a new manager reports bThreadWorking until LoadBatch
            // finishes.
            System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(LoadBatch), WeaponAssetLoader.GetLoaderTemplate(p_enType));
        }

        #endregion

        public void InsertIntoPRC(PlayerRenderComponent PRC)
        {
            foreach (KeyValuePair<ushort, Texture2D> kvp in ditxWeaponTextures)
            {
                // Replaces the weapon texture of the animation whose key matches each loaded
                // texture.
                PRC.dixAnimations[kvp.Key].xTextureSet.txWeapon = kvp.Value;
            }
        }



        #region(Content Management)

        public bool bHasBeenUnloaded = false;
        public bool bLoaded = false;

        /// <summary>
        /// Simply the inverse of bLoaded, so after TryUnload clears bLoaded, Update keeps returning
        /// early.
        /// </summary>
        public bool bThreadWorking { get { return !bLoaded; } }

        protected bool CheckIfEquipped()
        {
            Dictionary<long, PlayerView> dixPlayers = Program.GetTheGame().dixPlayers;

            // A local that hides the field of the same name; it only records whether a match was
            // found.
            bool bLoaded = false;

            foreach (PlayerView xView in dixPlayers.Values)
            {
                Equipment xEquipment = xView.xEquipment;

                //ItemCheck 1: Equipped Weapons
                if ((xEquipment.xBufferWeapon != null && xEquipment.xBufferWeapon.enItemType == enType) ||
                    (xEquipment.xWeapon != null && xEquipment.xWeapon.enItemType == enType) ||
                    (xEquipment.xWeaponStyle != null && xEquipment.xWeaponStyle.enItemType == enType) ||
                    //ItemCheck 2: Items in quickslots and weapons equipped firing tick
                    (xEquipment.xQuickSlot1.IsSpecificItem(enType) || xEquipment.xQuickSlot2.IsSpecificItem(enType) || xEquipment.xQuickSlot3.IsSpecificItem(enType) || xEquipment.xQuickSlot4.IsSpecificItem(enType) || xEquipment.xQuickSlot5.IsSpecificItem(enType) || xEquipment.xQuickSlot6.IsSpecificItem(enType) || xEquipment.xQuickSlot7.IsSpecificItem(enType) || xEquipment.xQuickSlot8.IsSpecificItem(enType) || xEquipment.xQuickSlot9.IsSpecificItem(enType) || xEquipment.xQuickSlot10.IsSpecificItem(enType) ||
                    (xEquipment.enLastBow == enType || xEquipment.enLastOneHand == enType || xEquipment.enLastTwoHand == enType)))
                {
                    // The first player whose equipment matches is enough, so the scan stops there.
                    bLoaded = true;
                    break;
                }
            }
            return bLoaded;
           
        }

        /// <summary>
        /// Unloads all the assets and the content manager; the owning library will then remove this manager
        /// </summary>
        protected bool TryUnload()
        {
            // Cleared before unloading, so the library's bLoaded check stops handing out textures
            // that are about to be released.
            bLoaded = false;
            contWeaponContent.Unload();
            bHasBeenUnloaded = true;
            return true;
        }

        /// <summary>
        /// Sets bHasBeenUnloaded if unloaded. The man ticking needs to see that and then update its dictionaries
        /// </summary>

        public void Update()
        {
            if (bThreadWorking)
                return;

            CheckUnloading();
        }

        protected void CheckUnloading()
        {
            if (!CheckIfEquipped())
            {
                TryUnload();
            }
        }

        #endregion

        #region(Asset Loading)
        protected void LoadBatch(object knoe)
        {
            LoadBatch(knoe as Dictionary<ushort, string>);

            // Set only after every entry has been tried; a failed load does not stop the batch.
            bLoaded = true;
        }

        protected void LoadBatch(Dictionary<ushort, string> dis)
        {
            foreach (KeyValuePair<ushort, string> kvp in dis)
            {
                try
                {
                    ditxWeaponTextures.Add(kvp.Key, contWeaponContent.Load<Texture2D>(kvp.Value));
                }
                catch
                {
                    Program.GetTheGame().Log("Failed to load weapon texture at: " + kvp.Value);
                    // A path that fails to load still gets an entry, the null texture, so every
                    // template key ends up in the dictionary.
                    ditxWeaponTextures[kvp.Key] = RenderMaster.txNullTex;
                }
            }
        }
        #endregion
    }
}

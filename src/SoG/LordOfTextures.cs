/*
 * Keeps three texture pools keyed by ManagerID. Each pool is a ContentWrapper: a ContentManager
 * plus a dictionary of the textures it has loaded, by asset name. Init must run before any other
 * call, because every lookup indexes denxManagers directly. Global wraps the game's own
 * ContentManager, while Region and TemporaryMenu wrap BlankContentManager instances built from its
 * service provider and root directory. LoadTexture2D reuses a texture already held by the
 * requested pool or by Global before loading into the requested pool, and UnloadManager empties
 * pools.
 */
using System.Collections.Generic;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
namespace SoG
{
    public class LordOfTextures
    {
        private Dictionary<ManagerID, ContentWrapper> denxManagers = new Dictionary<ManagerID, ContentWrapper>();

        private Dictionary<string, Texture2D> txLoadedTextures = new Dictionary<string, Texture2D>();

        public LordOfTextures()
        {
        }

        /// <summary>
        /// All unloads Region and TemporaryMenu; asking for Global returns without unloading
        /// anything, so Global textures stay loaded. Called before Init, the dictionary lookups
        /// throw KeyNotFoundException.
        /// </summary>
        public void UnloadManager(ManagerID p_enManagerID)
        {
            if (p_enManagerID == ManagerID.All)
            {
                denxManagers[ManagerID.Region].Unload();
                denxManagers[ManagerID.TemporaryMenu].Unload();
                return;
            }
            if (p_enManagerID == ManagerID.Global)
            {
                return;
            }
            denxManagers[p_enManagerID].Unload();
        }

        public Texture2D LoadTexture2D(string p_sAssetName, ManagerID p_enManagerID)
        {
            // A texture already loaded in the requested pool or in Global is returned from there.
            // Global is never unloaded, so its textures are safe to share with any pool.
            foreach (ManagerID enID in new ManagerID[] { p_enManagerID, ManagerID.Global })
            {
                ContentWrapper xVal = denxManagers[enID];
                if (xVal.dsxLoadedTextures.ContainsKey(p_sAssetName))
                {
                    return xVal.dsxLoadedTextures[p_sAssetName];
                }
            }
            // On a miss in both pools, the texture is loaded through the requested pool's manager
            // and recorded there, so the next UnloadManager on that pool drops it.
            return denxManagers[p_enManagerID].LoadTexture2D(p_sAssetName);
        }

        public void Init(ContentManager Content)
        {
            denxManagers.Add(ManagerID.Global, new ContentWrapper(Content));
            denxManagers.Add(ManagerID.Region, new ContentWrapper(new Placeholders.BlankContentManager(Content.ServiceProvider, Content.RootDirectory)));
            denxManagers.Add(ManagerID.TemporaryMenu, new ContentWrapper(new Placeholders.BlankContentManager(Content.ServiceProvider, Content.RootDirectory)));
        }

        /// <summary>
        /// Init registers no pool under All, so passing All to LoadTexture2D throws
        /// KeyNotFoundException; All only has meaning in UnloadManager.
        /// </summary>
        public enum ManagerID
        {
            All,

            TemporaryMenu,

            Region,

            Global
        }

        /// <summary>
        /// Pairs one ContentManager with the textures loaded through it, so LoadTexture2D can see
        /// what a pool already holds without asking the manager.
        /// </summary>
        public class ContentWrapper
        {
            private ContentManager xManager;

            public Dictionary<string, Texture2D> dsxLoadedTextures = new Dictionary<string, Texture2D>();

            public ContentWrapper(ContentManager p_xManager)
            {
                xManager = p_xManager;
                dsxLoadedTextures = new Dictionary<string, Texture2D>();
            }

            public void Unload()
            {
                xManager.Unload();
                // Clearing the dictionary keeps it in step with the manager, whose Unload disposes
                // its assets; otherwise the lookup in LoadTexture2D would hand out disposed
                // textures.
                dsxLoadedTextures.Clear();
            }

            public Texture2D LoadTexture2D(string p_sAssetName)
            {
                Texture2D val = xManager.Load<Texture2D>(p_sAssetName);
                // Add throws on a duplicate name. LoadTexture2D checks the requested pool first, so a
                // duplicate can only come from calling this method directly.
                dsxLoadedTextures.Add(p_sAssetName, val);
                return val;
            }
        }


    }

}

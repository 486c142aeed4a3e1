/*
 * Maps NPC types from NPCCodex.NPCTypes to journal textures loaded through the caller's XNA
 * ContentManager. Both methods are static lookups built as chains of equality checks, where the
 * first matching type returns the requested asset and nothing is stored on the class. Because
 * ContentManager caches assets by name, repeated calls for the same NPC return the same Texture2D
 * instance rather than reloading it from disk. The two methods differ in what unlisted types get:
 * the location lookup gives null while the icon lookup gives a shared placeholder texture, so
 * callers must handle the two results differently.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace SoG
{
    public partial class NPCCodex
    {
        #region public Texture2D GetNPCLocationPicture(NPCTypes enType, ContentManager Content)
        /// <summary>
        /// Get the Texture of where a given NPC resides in the world
        /// </summary>
        /// <param name="enType">The NPC we wish to get the location from</param>
        /// <param name="Content">ContentManager holding all textures</param>
        /// <returns>The Texture2D holding the NPC location or null if none found</returns>
        public static Texture2D GetNPCLocationPicture(NPCCodex.NPCTypes enType, ContentManager Content)
        {
            // Each listed type maps to the same hillside background, so adding another NPC here
            // only needs another equality check with that path. The order of checks has no effect
            // because each type is tested once. Content is used only after a match, so an
            // unmatched type returns without touching it even when Content is null.
            if (enType == NPCCodex.NPCTypes.Father)
            {
                // Load throws ContentLoadException if this asset name is missing from the built
                // content, so a wrong path fails at the call rather than returning null.
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/journalBG_Hillsides");
            }
            if (enType == NPCCodex.NPCTypes.MrBag)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/journalBG_Hillsides");
            }
            if (enType == NPCCodex.NPCTypes.Slimy)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/journalBG_Hillsides");
            }
            if (enType == NPCCodex.NPCTypes.StarterTownOldMan01)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/journalBG_Hillsides");
            }
            if (enType == NPCCodex.NPCTypes.Chicken)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/journalBG_Hillsides");
            }
            // Types not listed above end here, including every pet and the named characters that
            // have an icon in GetNPCDisplayIcon but no entry in this method, such as TaiMing_Igor.
            // Callers must check for null before drawing the result.
            return null;
        }
        #endregion

        #region public Texture2D GetNPCDisplayIcon(NPCTypes enType, ContentManager Content)
        /// <summary>
        /// Get the Texture for the icon representing a NPC
        /// </summary>
        /// <param name="enType">The NPC we wish to get the display icon from</param>
        /// <param name="Content">ContentManager holding all textures</param>
        /// <returns>The Texture2D holding the NPC icon or RenderMaster.txNullTex if none found</returns>
        public static Texture2D GetNPCDisplayIcon(NPCCodex.NPCTypes enType, ContentManager Content)
        {
            // Asset names are relative to the ContentManager's root directory and carry no file
            // extension. Characters come from the CharacterIcons folder, and creatures mostly come
            // from EnemyIcons.
            if (enType == NPCCodex.NPCTypes.Father)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/CharacterIcons/daddie");
            }
            if (enType == NPCCodex.NPCTypes.MrBag)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/CharacterIcons/poos");
            }
            if (enType == NPCCodex.NPCTypes.Slimy)
            {
                // Slimy reuses the green slime enemy icon, which is the same asset Pet_Slime
                // returns further down, so both entries share one cached texture.
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/GreenSlime");
            }
            if (enType == NPCCodex.NPCTypes.StarterTownOldMan01)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/CharacterIcons/oldie");
            }
            if (enType == NPCCodex.NPCTypes.Chicken)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/CharacterIcons/chicken");
            }
            if (enType == NPCCodex.NPCTypes.TaiMing_Igor)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/CharacterIcons/igor");
            }
            if (enType == NPCCodex.NPCTypes.TaiMing_BranDi)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/CharacterIcons/brandi");
            }
            if (enType == NPCCodex.NPCTypes.TaiMing_TessenYoung)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/CharacterIcons/tessen");
            }
            if (enType == NPCCodex.NPCTypes.MtBloom_Miner_Mushroom)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/CharacterIcons/steve");
            }
            if (enType == NPCCodex.NPCTypes.Winterland_Santa)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/CharacterIcons/santa");
            }
            if (enType == NPCCodex.NPCTypes.Main_Collector_MasterIvy)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/CharacterIcons/ivy");
            }
            if (enType == NPCCodex.NPCTypes.Evergrind_Gardener)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/CharacterIcons/luigi");
            }

            //== Pets
            if (enType == NPCCodex.NPCTypes.Pet_Arcadia_FluffyFeathers)
            {
                // The pet types follow. Most of them use EnemyIcons assets, while FluffyFeathers
                // and MiniChicken use CharacterIcons.
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/CharacterIcons/fluffyfeathers");
            }
            if (enType == NPCCodex.NPCTypes.Pet_Arcadia_MiniChicken)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/CharacterIcons/minichicken");
            }
            if (enType == NPCCodex.NPCTypes.Pet_Arcadia_RedSlime)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/RedSlime");
            }
            if (enType == NPCCodex.NPCTypes.Pet_Arcadia_WhiteRabby)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/WhiteRabbi");
            }
            if (enType == NPCCodex.NPCTypes.Pet_Bee)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/MrBee");
            }
            if (enType == NPCCodex.NPCTypes.Pet_Chicken)
            {
                // Pet_Chicken loads EnemyIcons/Chicken, a different asset from the
                // CharacterIcons/chicken returned for the Chicken NPC type, so changing one icon
                // does not change the other.
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Chicken");
            }
            if (enType == NPCCodex.NPCTypes.Pet_Gift)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/gift");
            }
            if (enType == NPCCodex.NPCTypes.Pet_Jumpkin)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Jumpkin");
            }
            if (enType == NPCCodex.NPCTypes.Pet_Rabby)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Rabbi");
            }
            if (enType == NPCCodex.NPCTypes.Pet_Slime)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/GreenSlime");
            }
            if (enType == NPCCodex.NPCTypes.Pet_Arcadia_TalentLood)
            {
                // The five Lood pets each map to their own Lood_ asset, so a new Lood variant
                // needs its own branch and its own asset.
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Lood_Talent");
            }
            if (enType == NPCCodex.NPCTypes.Pet_Arcadia_TreasureLood)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Lood_Item");
            }
            if (enType == NPCCodex.NPCTypes.Pet_Arcadia_HealthLood)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Lood_Health");
            }
            if (enType == NPCCodex.NPCTypes.Pet_Arcadia_GoldenLood)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Lood_Gold");
            }
            if (enType == NPCCodex.NPCTypes.Pet_Arcadia_PinLood)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Lood_Pin");
            }
            if (enType == NPCCodex.NPCTypes.Pet_Vegetable)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Vegetables");
            }
            if (enType == NPCCodex.NPCTypes.Pet_Wisp)
            {
                return Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/wisp");
            }

            // Unlike GetNPCLocationPicture, this method does not return null for unlisted types.
            // Every type listed in GetNPCLocationPicture also has an icon above, so this fallback
            // is reached only by types absent from both methods.
            return RenderMaster.txNullTex;
        }
        #endregion
    }
}

/*
 * Holds every known crafting recipe in one static table keyed by the item type each recipe
 * produces, and turns recipes into display entries scored against a player's inventory.
 * InitCraftSystem must run before any other static method, because it creates RecipeCollection and
 * fills it through AddRecipe and MakeKVP. Each CraftingRecipe keeps required amounts per
 * ingredient description plus a set of ingredient types. ItemIsCraftingIngredient and
 * FindRecipesByIngredient search that set. FindRecipesByIngredient sends each match through
 * CraftToDisplayRecipe, which computes a completion fraction and may return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SoG;

namespace Crafting
{
    public class CraftSystem
    {
        /// <summary>
        /// One recipe: the description of the produced item, how many units of each ingredient it
        /// needs, and a type index over those ingredients.
        /// </summary>
        public class CraftingRecipe
        {
            public ItemDescription xItemDescription;
            /// <summary>
            /// Ingredient description mapped to required count. Dictionary.Add throws if an equal
            /// key is passed twice, so a recipe cannot list the same ingredient in two pairs.
            /// </summary>
            public Dictionary<ItemDescription, UInt16> dxiIngredientList = new Dictionary<ItemDescription, UInt16>();
            /// <summary>
            /// Holds the same ingredients as dxiIngredientList, reduced to their item types, so
            /// type-based searches can use a set lookup instead of walking the descriptions.
            /// </summary>
            public HashSet<ItemCodex.ItemTypes> henIngredientIndex = new HashSet<ItemCodex.ItemTypes>();
            /// <summary>
            /// Copies the pairs in argument order into both the count dictionary and the type set;
            /// with no pairs, both stay empty.
            /// </summary>
            public CraftingRecipe(ItemDescription p_enTargetItem, params KeyValuePair<ItemDescription,UInt16>[] p_kvpIngredient)
            {
                xItemDescription = p_enTargetItem;
                for (int i = 0; i < p_kvpIngredient.Length; i++)
                {
                    dxiIngredientList.Add(p_kvpIngredient[i].Key, p_kvpIngredient[i].Value);
                    henIngredientIndex.Add(p_kvpIngredient[i].Key.enType);
                }
            }
        }

        /// <summary>
        /// A recipe prepared for showing to a player, with progress as a fraction from 0 to 1 of
        /// required units held.
        /// </summary>
        public class DisplayRecipe
        {
            public float fFinishPercentage;
            public CraftingRecipe xRecipe;

            /// <summary>
            /// Starts true; CraftToDisplayRecipe sets it false when at least one ingredient is
            /// neither held nor present as a key in the player's inventory dictionary.
            /// </summary>
            public bool bAllIngredientsKnown = true;
            /// <summary>
            /// Filled by CraftToDisplayRecipe in the ingredient dictionary's enumeration order;
            /// CraftRecipesToDisplayRecipes leaves it empty.
            /// </summary>
            public List<ItemDescription> lxIngredientsAsList = new List<ItemDescription>();

            public DisplayRecipe(CraftingRecipe p_xRecipe, float p_fFinishPercentage)
            {
                xRecipe = p_xRecipe;
                fFinishPercentage = p_fFinishPercentage;
            }
        }

        /// <summary>
        /// Keyed by the produced item type, so there is at most one recipe per target; null until
        /// InitCraftSystem assigns it.
        /// </summary>
        public static Dictionary<ItemCodex.ItemTypes,CraftingRecipe> RecipeCollection;

        /// <summary>
        /// Dictionary.Remove on a missing key returns false and changes nothing, so removing an
        /// unknown target is harmless.
        /// </summary>
        public static void RemoveRecipe(ItemCodex.ItemTypes p_enTargetItem)
        {
            RecipeCollection.Remove(p_enTargetItem);
        }

        /// <summary>
        /// The first recipe registered for a target wins; a later call for the same target returns
        /// silently and its ingredients are discarded.
        /// </summary>
        public static void AddRecipe(ItemCodex.ItemTypes p_enTargetItem, params KeyValuePair<ItemDescription, UInt16>[] p_kvpIngredient)
        {
            if (RecipeCollection.ContainsKey(p_enTargetItem))
            {
                return;
            }

            ItemDescription xTargetDesc = ItemCodex.GetItemDescription(p_enTargetItem);

            RecipeCollection.Add(p_enTargetItem, new CraftingRecipe(xTargetDesc, p_kvpIngredient));
        }

        /// <summary>
        /// Pairs an item's description with a count, in the form AddRecipe's params array expects.
        /// </summary>
        public static KeyValuePair<ItemDescription, UInt16> MakeKVP(ItemCodex.ItemTypes p_enType, UInt16 p_iAmount)
        {
            return new KeyValuePair<ItemDescription,ushort>(ItemCodex.GetItemDescription(p_enType),p_iAmount);
        }

        /// <summary>
        /// Assigns a fresh dictionary before adding, so calling this again rebuilds the table
        /// instead of hitting the duplicate-target check. Any recipes added or removed at run time
        /// are lost on that rebuild.
        /// </summary>
        public static void InitCraftSystem()
        {
            RecipeCollection = new Dictionary<ItemCodex.ItemTypes, CraftingRecipe>();

            AddRecipe(ItemCodex.ItemTypes._Hat_AppleHat,
                MakeKVP(ItemCodex.ItemTypes._Hat_Strawboater, 1), MakeKVP(ItemCodex.ItemTypes.Apple, 60));

            AddRecipe(ItemCodex.ItemTypes._OneHanded_Stinger,
                MakeKVP(ItemCodex.ItemTypes._OneHanded_WoodenSword, 1), MakeKVP(ItemCodex.ItemTypes._Misc_Stinger, 20), MakeKVP(ItemCodex.ItemTypes._Misc_Honey, 10));

            AddRecipe(ItemCodex.ItemTypes._TwoHanded_Lantern,
                MakeKVP(ItemCodex.ItemTypes._TwoHanded_Stick, 1), MakeKVP(ItemCodex.ItemTypes._Misc_Lantern, 20), MakeKVP(ItemCodex.ItemTypes._Misc_Hay, 10));

            AddRecipe(ItemCodex.ItemTypes._Hat_Garland_BluePetals,
                MakeKVP(ItemCodex.ItemTypes._Misc_PetalBlue, 20), MakeKVP(ItemCodex.ItemTypes._Misc_Root, 10));
            AddRecipe(ItemCodex.ItemTypes._Hat_Garland_PurplePetals,
                MakeKVP(ItemCodex.ItemTypes._Misc_PetalPurple, 20), MakeKVP(ItemCodex.ItemTypes._Misc_Root, 10));

            AddRecipe(ItemCodex.ItemTypes._Hat_Ushanka,
                MakeKVP(ItemCodex.ItemTypes._Hat_Strawboater, 1), MakeKVP(ItemCodex.ItemTypes._Misc_Fur, 40));

            AddRecipe(ItemCodex.ItemTypes._Armor_Vest,
                MakeKVP(ItemCodex.ItemTypes._Armor_AdventureShirt, 1), MakeKVP(ItemCodex.ItemTypes._Misc_Fur, 30));

            AddRecipe(ItemCodex.ItemTypes._Armor_Shirt,
                MakeKVP(ItemCodex.ItemTypes._Armor_AdventureShirt, 1), MakeKVP(ItemCodex.ItemTypes._Misc_Fabric, 35), MakeKVP(ItemCodex.ItemTypes._Misc_Button, 10));

            // The vest is both a craftable result and an ingredient here and in the spinsect armor
            // recipe. FindRecipesByIngredient for the vest therefore returns both of these armors.
            AddRecipe(ItemCodex.ItemTypes._Armor_SlimeArmor,
                MakeKVP(ItemCodex.ItemTypes._Armor_Vest, 1), MakeKVP(ItemCodex.ItemTypes.StickyMucus, 50));

            AddRecipe(ItemCodex.ItemTypes._Accessory_VoodooDoll,
                MakeKVP(ItemCodex.ItemTypes._Misc_Hay, 30), MakeKVP(ItemCodex.ItemTypes._Misc_Button, 2));

            AddRecipe(ItemCodex.ItemTypes._Shield_Crystal,
                MakeKVP(ItemCodex.ItemTypes._Shield_WoodenShield, 1), MakeKVP(ItemCodex.ItemTypes._Misc_CrystalCrumbs, 20), MakeKVP(ItemCodex.ItemTypes._Misc_GuardianCrystal, 2));

            AddRecipe(ItemCodex.ItemTypes._OneHanded_LaserSword,
                MakeKVP(ItemCodex.ItemTypes._Misc_EmitterMatrix, 1), MakeKVP(ItemCodex.ItemTypes._Misc_CrystalCrumbs, 30), MakeKVP(ItemCodex.ItemTypes._Misc_GuardianCrystal, 2));
            AddRecipe(ItemCodex.ItemTypes._OneHanded_RedLaserSword,
                MakeKVP(ItemCodex.ItemTypes._Misc_RedEmitterMatrix, 1), MakeKVP(ItemCodex.ItemTypes._Misc_CrystalCrumbs, 50), MakeKVP(ItemCodex.ItemTypes._Misc_GuardianCrystal, 2));

            AddRecipe(ItemCodex.ItemTypes._TwoHanded_SlimeHammer,
                MakeKVP(ItemCodex.ItemTypes._Misc_SlimeCube, 1), MakeKVP(ItemCodex.ItemTypes.StickyMucus, 80), MakeKVP(ItemCodex.ItemTypes._TwoHanded_Stick,1));

            AddRecipe(ItemCodex.ItemTypes._TwoHanded_RedSlimeHammer,
                MakeKVP(ItemCodex.ItemTypes._Misc_RedSlimeCube, 1), MakeKVP(ItemCodex.ItemTypes._Misc_RedGoo, 40), MakeKVP(ItemCodex.ItemTypes._TwoHanded_Stick,1));

            AddRecipe(ItemCodex.ItemTypes._Usable_PhaseReSequencer,
                MakeKVP(ItemCodex.ItemTypes._Misc_PhaseResequencer_Part1, 1), MakeKVP(ItemCodex.ItemTypes._Misc_PhaseResequencer_Part2, 1), MakeKVP(ItemCodex.ItemTypes._Misc_PhaseResequencer_Part3, 1));

            AddRecipe(ItemCodex.ItemTypes._Shield_Wisp,
                MakeKVP(ItemCodex.ItemTypes._Misc_PowerCore, 2), MakeKVP(ItemCodex.ItemTypes._Misc_MetalPiece, 10), MakeKVP(ItemCodex.ItemTypes._Misc_GuardianCrystal, 1));

            AddRecipe(ItemCodex.ItemTypes._TwoHanded_Icicle,
                MakeKVP(ItemCodex.ItemTypes._Misc_Icicle, 60));

            AddRecipe(ItemCodex.ItemTypes._Shield_WintersGuard,
                MakeKVP(ItemCodex.ItemTypes._Misc_Season_ShieldPiece, 5), MakeKVP(ItemCodex.ItemTypes._Misc_Season_SeasonShard, 10), MakeKVP(ItemCodex.ItemTypes._Misc_Season_EmblemWinter, 1));

            AddRecipe(ItemCodex.ItemTypes._Shoes_SummerGreaves,
                MakeKVP(ItemCodex.ItemTypes._Misc_Season_BrokenGreave, 5), MakeKVP(ItemCodex.ItemTypes._Misc_Season_SeasonShard, 10), MakeKVP(ItemCodex.ItemTypes._Misc_Season_EmblemSummer, 1));

            AddRecipe(ItemCodex.ItemTypes._Armor_ArmorOfAutumn,
                MakeKVP(ItemCodex.ItemTypes._Misc_Season_ArmorScrap, 5), MakeKVP(ItemCodex.ItemTypes._Misc_Season_SeasonShard, 10), MakeKVP(ItemCodex.ItemTypes._Misc_Season_EmblemAutumn, 1));

            AddRecipe(ItemCodex.ItemTypes._Hat_MushroomMulti,
                MakeKVP(ItemCodex.ItemTypes._Misc_MtBloom_SmallMushroom, 40), MakeKVP(ItemCodex.ItemTypes._Misc_MtBloom_CaveMoss, 10));
            AddRecipe(ItemCodex.ItemTypes._Hat_Crystal,
                MakeKVP(ItemCodex.ItemTypes._Misc_MtBloom_LargeCrystal, 1), MakeKVP(ItemCodex.ItemTypes._Misc_Root,5));
            AddRecipe(ItemCodex.ItemTypes._Hat_CrystalMulti,
                MakeKVP(ItemCodex.ItemTypes._Hat_LeatherCap,1), MakeKVP(ItemCodex.ItemTypes._Misc_MtBloom_LargeCrystal, 15), MakeKVP(ItemCodex.ItemTypes._Misc_MtBloom_CaveMoss, 5));

            AddRecipe(ItemCodex.ItemTypes._Armor_SpinsectArmor,
                MakeKVP(ItemCodex.ItemTypes._Armor_Vest,1), MakeKVP(ItemCodex.ItemTypes._Misc_MtBloom_SpinsectCarapacePart, 30), MakeKVP(ItemCodex.ItemTypes._Misc_MtBloom_SpinsectLeg, 20));

            AddRecipe(ItemCodex.ItemTypes._Hat_BananaHat,
                MakeKVP(ItemCodex.ItemTypes._Misc_TaiMing_Banana, 30));
            AddRecipe(ItemCodex.ItemTypes._OneHanded_BambooSword,
                MakeKVP(ItemCodex.ItemTypes._OneHanded_WoodenSword,1),MakeKVP(ItemCodex.ItemTypes._Misc_Bamboo, 50));
            AddRecipe(ItemCodex.ItemTypes._TwoHanded_BladeOfEchoes,
                MakeKVP(ItemCodex.ItemTypes._TwoHanded_Broadsword,1), MakeKVP(ItemCodex.ItemTypes._Misc_TaiMing_SwordPiece, 10));
            AddRecipe(ItemCodex.ItemTypes._Shield_ThornWormShield,
                MakeKVP(ItemCodex.ItemTypes._Shield_WoodenShield,1), MakeKVP(ItemCodex.ItemTypes._Misc_TaiMing_WormThorn, 30), MakeKVP(ItemCodex.ItemTypes._Misc_TaiMing_WormTeeth, 20));

            AddRecipe(ItemCodex.ItemTypes._OneHanded_BestOfEggstraDeliciousRecipes,
                MakeKVP(ItemCodex.ItemTypes._Misc_Desert_RecipePage, 50), MakeKVP(ItemCodex.ItemTypes._Misc_Honey, 1));
            AddRecipe(ItemCodex.ItemTypes._TwoHanded_CactusClub,
                MakeKVP(ItemCodex.ItemTypes._Misc_Desert_CactusFlesh,20), MakeKVP(ItemCodex.ItemTypes._Misc_Desert_CactusNeedle,25), MakeKVP(ItemCodex.ItemTypes._Misc_Desert_CactusFlower,1));

            AddRecipe(ItemCodex.ItemTypes._Furniture_BigStuff_FlyingFortressWisp,
                MakeKVP(ItemCodex.ItemTypes._Misc_PowerCore,2), MakeKVP(ItemCodex.ItemTypes._Misc_MetalPiece,15), MakeKVP(ItemCodex.ItemTypes._Misc_CrystalCrumbs,10));
            AddRecipe(ItemCodex.ItemTypes._Furniture_BigStuff_AncientStatue,
                MakeKVP(ItemCodex.ItemTypes._Hat_StatueMask,1), MakeKVP(ItemCodex.ItemTypes._Misc_TaiMing_MagicalCore,2), MakeKVP(ItemCodex.ItemTypes._Misc_TaiMing_AncientRocks,20));
            AddRecipe(ItemCodex.ItemTypes._Furniture_BigStuff_SeasonOrb,
                MakeKVP(ItemCodex.ItemTypes._Misc_HeartOfSeasons,1), MakeKVP(ItemCodex.ItemTypes._Misc_Season_SeasonShard,6), MakeKVP(ItemCodex.ItemTypes._Misc_CrystalCrumbs,10));

            // These three recipes share one ingredient at the same count, so a search by that
            // shell piece yields all three.
            AddRecipe(ItemCodex.ItemTypes._Armor_CrabbyArmor,
                MakeKVP(ItemCodex.ItemTypes._Misc_GhostShip_CrabbyShellPiece, 250));
            AddRecipe(ItemCodex.ItemTypes._Hat_CrabHelm,
                MakeKVP(ItemCodex.ItemTypes._Misc_GhostShip_CrabbyShellPiece, 250));
            AddRecipe(ItemCodex.ItemTypes._Shield_CrabShield,
                MakeKVP(ItemCodex.ItemTypes._Misc_GhostShip_CrabbyShellPiece, 250));

            AddRecipe(ItemCodex.ItemTypes._Armor_WizardArmor,
                MakeKVP(ItemCodex.ItemTypes._Misc_GhostShip_WizardCloth, 30), MakeKVP(ItemCodex.ItemTypes._Misc_GhostShip_HauntieTwilightCore, 1));
            AddRecipe(ItemCodex.ItemTypes._Armor_WarriorArmor,
                MakeKVP(ItemCodex.ItemTypes._Misc_GhostShip_WarriorCloth, 30), MakeKVP(ItemCodex.ItemTypes._Misc_GhostShip_HauntieTwilightCore, 1));

            AddRecipe(ItemCodex.ItemTypes._Facegear_SpectralBlindfold,
                MakeKVP(ItemCodex.ItemTypes._Misc_GhostShip_HauntieTwilightCore, 2), MakeKVP(ItemCodex.ItemTypes._Misc_GhostShip_HauntiePurpleEctoplasm, 10),MakeKVP(ItemCodex.ItemTypes._Misc_GhostShip_HauntieFabric, 25));
        }

        /// <summary>
        /// Wraps each recipe with progress 0 without reading any inventory. bAllIngredientsKnown
        /// stays true and the ingredient list stays empty, unlike entries built by
        /// CraftToDisplayRecipe.
        /// </summary>
        public static List<DisplayRecipe> CraftRecipesToDisplayRecipes(List<CraftingRecipe> lxCraftRecipes, PlayerView xView)
        {
            List<DisplayRecipe> lx = new List<DisplayRecipe>();

            for (int i = 0; i < lxCraftRecipes.Count; i++)
            {
                CraftingRecipe xRecipe = lxCraftRecipes[i];
                lx.Add(new DisplayRecipe(xRecipe, 0.0f));
            }

            return lx;
        }

        /// <summary>
        /// Linear scan over every recipe's type set; returns false when no recipe uses the type,
        /// including when the table is empty.
        /// </summary>
        public static bool ItemIsCraftingIngredient(ItemCodex.ItemTypes enType)
        {
            foreach (KeyValuePair <ItemCodex.ItemTypes, CraftingRecipe> kvp in RecipeCollection)
            {
                if (kvp.Value.henIngredientIndex.Contains(enType))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns one entry per recipe that uses the type, built against the given player's
        /// inventory. An entry can be null when CraftToDisplayRecipe decides the recipe is not
        /// shown, so callers must check.
        /// </summary>
        public static List<DisplayRecipe> FindRecipesByIngredient(ItemCodex.ItemTypes enType, PlayerView xLocalPlayer)
        {
            List<DisplayRecipe> lx = new List<DisplayRecipe>();

            foreach (KeyValuePair<ItemCodex.ItemTypes, CraftingRecipe> kvp in RecipeCollection)
            {
                if (kvp.Value.henIngredientIndex.Contains(enType))
                {
                    lx.Add(CraftToDisplayRecipe(kvp.Value, xLocalPlayer));
                }
            }

            return lx;
        }

        /// <summary>
        /// Progress is the sum of held units, each capped at its requirement, divided by the sum of
        /// requirements. For example, the apple hat needs 1 straw boater and 60 apples. Holding 1
        /// boater and 90 apples gives (1+60)/61 = 1.0. Holding no boater and 30 apples gives 30/61,
        /// about 0.49.
        /// </summary>
        public static DisplayRecipe CraftToDisplayRecipe(CraftingRecipe xThisRecipe, PlayerView xLocalPlayer)
        {
            DisplayRecipe xThisDR = null;
            float fFinishedPercentage;

            int iTotalMatCount = 0;
            int iProgressCount = 0;

            bool bShowDisplayRecipe = false;
            bool bAllKnown = true;

            foreach (KeyValuePair<ItemDescription, UInt16> kvp in xThisRecipe.dxiIngredientList)
            {
                iTotalMatCount += kvp.Value;

                int iCurrCount = xLocalPlayer.xInventory.GetAmount(kvp.Key.enType);
                // The cap stops a surplus of one ingredient from making up for a shortage of
                // another.
                if (iCurrCount > kvp.Value) { iCurrCount = kvp.Value; }

                iProgressCount += iCurrCount;

                //Set bool
                if (iCurrCount == 0 && xLocalPlayer.xInventory.denxInventory.ContainsKey(kvp.Key.enType) == false)
                {
                    // An ingredient counts as unknown only if none is held and its type is not a
                    // key in denxInventory. An entry kept in the dictionary at zero still counts
                    // as known.
                    bAllKnown = false;
                }
                else
                {
                    // Any single held or known ingredient is enough to make the recipe visible.
                    bShowDisplayRecipe = true;
                }
            }

            // With no ingredients, this is 0 divided by 0.0f, which gives NaN. NaN fails the > 0
            // test below, so such a recipe yields null.
            fFinishedPercentage = iProgressCount / (float)iTotalMatCount;

            // A recipe with nothing held and no ingredient known falls through and returns null.
            if (bShowDisplayRecipe || fFinishedPercentage > 0)
            {
                xThisDR = new DisplayRecipe(xThisRecipe, fFinishedPercentage);
                xThisDR.bAllIngredientsKnown = bAllKnown;
                foreach (ItemDescription kvp in xThisRecipe.dxiIngredientList.Keys)
                {
                    xThisDR.lxIngredientsAsList.Add(kvp);
                }
            }

            // Null when the recipe is hidden; otherwise a new entry with the ingredient
            // descriptions copied out.
            return xThisDR;
        }
    }
}

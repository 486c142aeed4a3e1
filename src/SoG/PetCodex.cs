/*
 * Converts between pet, egg, taming-item and enemy type values, loads the journal icon for a pet
 * skin, and keeps a static table of foods and the stat bonus each gives a pet. Each converter is a
 * chain of equality checks that either returns a mapped value or, in most cases, throws for an
 * unknown input; EnemyTypeToNPC instead returns NPCTypes.NULL. GetPetDisplayImage reads the
 * current level's region content manager, so it needs the game and its level master to exist.
 * denxFoodInfo stays empty until Init runs, and Init writes through the indexer, so a second call
 * replaces entries rather than adding duplicates.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG {
    /// <summary>
    /// Codex for pets, graphically and logically (Foods)
    /// </summary>
    public class PetCodex {

        /// <summary>
        /// Total number of pets
        /// </summary>
        public const int NumberOfPets = 8;

        /// <summary>
        /// Unpacks a PetInfo into its NPC type and skin byte and defers to the overload below, so
        /// both overloads return the same texture for the same pet.
        /// </summary>
        public static Texture2D GetPetDisplayImage(PetInfo xInfo) {
            return GetPetDisplayImage(xInfo.enNPCType, xInfo.bySkin);
        }
        /// <summary>
        /// Picks an icon path by pet type first and skin second; eight pet types are handled, each
        /// with skins 0 to 3. Any other type, or a skin above 3, falls through to the null texture,
        /// e.g. Pet_Slime with variant 2 loads BlueSlime, while Pet_Slime with variant 4 returns
        /// RenderMaster.txNullTex.
        /// </summary>
        public static Texture2D GetPetDisplayImage(NPCCodex.NPCTypes enType, byte byVariant) {
            // Fallback that is returned unchanged when no branch below matches, so callers always
            // receive a texture reference rather than a missing value.
            Texture2D img = RenderMaster.txNullTex;
            // Textures come from the region content manager of the active level, so this
            // dereferences Program.GetTheGame().xLevelMaster and needs it to be set before the
            // first call.
            Microsoft.Xna.Framework.Content.ContentManager CM = Program.GetTheGame().xLevelMaster.contRegionContent;
            if (enType == NPCCodex.NPCTypes.Pet_Rabby) {
                // Rabby skins in order 0 to 3; the skin byte doubles as the index into this chain,
                // so reordering branches changes which saved skin shows which icon.
                if (byVariant == 0) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Rabbi");
                else if (byVariant == 1) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/WhiteRabbi");
                else if (byVariant == 2) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/DarkBrownRabbi");
                else if (byVariant == 3) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/PinkRabbi");
            }
            else if (enType == NPCCodex.NPCTypes.Pet_Slime) {
                // Slime skins 0 to 3, following the same index-to-icon order as every other pet
                // block.
                if (byVariant == 0) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/GreenSlime");
                else if (byVariant == 1) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/RedSlime");
                else if (byVariant == 2) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/BlueSlime");
                else if (byVariant == 3) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/WhiteSlime");
            }
            else if (enType == NPCCodex.NPCTypes.Pet_Jumpkin) {
                // Jumpkin skins 0 to 3; a skin value outside this range is not clamped and yields
                // the null texture.
                if (byVariant == 0) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Jumpkin");
                else if (byVariant == 1) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/PurpleJumpkin");
                else if (byVariant == 2) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/RedJumpkin");
                else if (byVariant == 3) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/GreenJumpkin");
            }
            else if (enType == NPCCodex.NPCTypes.Pet_Gift) {
                // Gift skins 0 to 3; the asset names here are lower case, and content loading uses
                // them exactly as written.
                if (byVariant == 0) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/gift");
                else if (byVariant == 1) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/present");
                else if (byVariant == 2) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/gift_skin1");
                else if (byVariant == 3) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/gift_skin2");
            }
            else if (enType == NPCCodex.NPCTypes.Pet_Bee) {
                // Bee skins 0 to 3, each loaded from its own journal icon asset.
                if (byVariant == 0) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/MrBee");
                else if (byVariant == 1) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/MrBee_red");
                else if (byVariant == 2) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/MrBee_ice");
                else if (byVariant == 3) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/MrBee_green");
            }
            else if (enType == NPCCodex.NPCTypes.Pet_Chicken) {
                // Chicken skins 0 to 3; Pet_Chicken is also one of the types that NPCTypeToItem
                // turns into an egg.
                if (byVariant == 0) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Chicken");
                else if (byVariant == 1) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Chicken_Gold");
                else if (byVariant == 2) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Chicken_Green");
                else if (byVariant == 3) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Chicken_Pink");
            }
            else if (enType == NPCCodex.NPCTypes.Pet_Wisp) {
                // Wisp skins 0 to 3, loaded from asset names in lower case.
                if (byVariant == 0) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/wisp");
                else if (byVariant == 1) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/wisp_blue");
                else if (byVariant == 2) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/wisp_yellow");
                else if (byVariant == 3) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/wisp_red");
            }
            else if (enType == NPCCodex.NPCTypes.Pet_Vegetable) {
                // Vegetable skins 0 to 3 are four different vegetables sharing the one
                // Pet_Vegetable NPC type, so the skin byte alone decides which vegetable is shown.
                if (byVariant == 0) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Carrot");
                else if (byVariant == 1) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Lettuce");
                else if (byVariant == 2) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Onion");
                else if (byVariant == 3) img = CM.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Tomato");
            }

            // Either a loaded icon or the null texture; Pet_Arcadia types, such as the ones
            // EnemyTypeToNPC returns for RabbyWhite and RedSlime, have no branch above and land
            // here with the null texture.
            return img;
        }

        /// <summary>
        /// Convert a pet npc to its proper pet egg
        /// </summary>
        public static ItemCodex.ItemTypes NPCTypeToItem(NPCCodex.NPCTypes enNPC) {
            // Every path below either overwrites this value or throws, so Null is never actually
            // returned by this method.
            ItemCodex.ItemTypes enType = ItemCodex.ItemTypes.Null;
            // Only Pet_Chicken and seven Pet_Arcadia types have eggs; any other pet, such as
            // Pet_Rabby, reaches the final else and throws.
            if (enNPC == NPCCodex.NPCTypes.Pet_Chicken) {
                enType = ItemCodex.ItemTypes._Egg_Chicken;
            }
            else if (enNPC == NPCCodex.NPCTypes.Pet_Arcadia_FluffyFeathers) {
                enType = ItemCodex.ItemTypes._Egg_FluffyFeathers;
            }
            else if (enNPC == NPCCodex.NPCTypes.Pet_Arcadia_MiniChicken) {
                enType = ItemCodex.ItemTypes._Egg_MiniChicken;
            }
            else if (enNPC == NPCCodex.NPCTypes.Pet_Arcadia_TalentLood) {
                enType = ItemCodex.ItemTypes._Egg_TalentLood;
            }
            else if (enNPC == NPCCodex.NPCTypes.Pet_Arcadia_TreasureLood) {
                enType = ItemCodex.ItemTypes._Egg_TreasureLood;
            }
            else if (enNPC == NPCCodex.NPCTypes.Pet_Arcadia_GoldenLood) {
                enType = ItemCodex.ItemTypes._Egg_GoldenLood;
            }
            else if (enNPC == NPCCodex.NPCTypes.Pet_Arcadia_HealthLood) {
                enType = ItemCodex.ItemTypes._Egg_HealthLood;
            }
            else if (enNPC == NPCCodex.NPCTypes.Pet_Arcadia_PinLood) {
                enType = ItemCodex.ItemTypes._Egg_PinLood;
            }
            else
                throw new Exception("Tried to get the Egg of an NPC that doesn't have an egg");
            // Always one of the eight _Egg_ item types at this point.
            return enType;
        }
        /// <summary>
        /// Convert a pet egg item into its proper pet npc
        /// </summary>
        public static NPCCodex.NPCTypes ItemTypeToNPC(ItemCodex.ItemTypes enItem) {
            // Exact inverse of NPCTypeToItem over the same eight pairs, so
            // ItemTypeToNPC(NPCTypeToItem(x)) returns x for each of those eight NPC types.
            NPCCodex.NPCTypes enType = NPCCodex.NPCTypes.NULL;
            // Order of checks does not matter here, since each branch tests a distinct item value.
            if (enItem == ItemCodex.ItemTypes._Egg_Chicken) {
                enType = NPCCodex.NPCTypes.Pet_Chicken;
            }
            else if (enItem == ItemCodex.ItemTypes._Egg_FluffyFeathers) {
                enType = NPCCodex.NPCTypes.Pet_Arcadia_FluffyFeathers;
            }
            else if (enItem == ItemCodex.ItemTypes._Egg_MiniChicken) {
                enType = NPCCodex.NPCTypes.Pet_Arcadia_MiniChicken;
            }
            else if (enItem == ItemCodex.ItemTypes._Egg_TalentLood) {
                enType = NPCCodex.NPCTypes.Pet_Arcadia_TalentLood;
            }
            else if (enItem == ItemCodex.ItemTypes._Egg_TreasureLood) {
                enType = NPCCodex.NPCTypes.Pet_Arcadia_TreasureLood;
            }
            else if (enItem == ItemCodex.ItemTypes._Egg_GoldenLood) {
                enType = NPCCodex.NPCTypes.Pet_Arcadia_GoldenLood;
            }
            else if (enItem == ItemCodex.ItemTypes._Egg_HealthLood) {
                enType = NPCCodex.NPCTypes.Pet_Arcadia_HealthLood;
            }
            else if (enItem == ItemCodex.ItemTypes._Egg_PinLood) {
                enType = NPCCodex.NPCTypes.Pet_Arcadia_PinLood;
            }
            else
                throw new Exception("Tried to get the NPC of an egg that isn't an egg");
            // Never NPCTypes.NULL here, because unmatched items throw above instead of falling
            // through.
            return enType;
        }
        /// <summary>
        /// Enemy type to taming item
        /// </summary>
        public static ItemCodex.ItemTypes EnemyTypeToItem(EnemyCodex.EnemyTypes enEnemy) {
            // Unlike the egg converters, this one has two inputs that succeed without an item, so
            // a Null result is a valid answer, not a failure.
            ItemCodex.ItemTypes enType = ItemCodex.ItemTypes.Null;
            // Each tameable enemy has its own taming key item, except the vegetables, which share
            // one.
            if (enEnemy == EnemyCodex.EnemyTypes.Rabbi) {
                enType = ItemCodex.ItemTypes._KeyItem_GoldenCarrot;
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.GreenSlime) {
                enType = ItemCodex.ItemTypes._KeyItem_JuicyApple;
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.RedSlime) {
                enType = ItemCodex.ItemTypes._KeyItem_CursedRedApple;
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.RabbyWhite) {
                enType = ItemCodex.ItemTypes._KeyItem_WhiteCarrot;
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Pumpkin) {
                enType = ItemCodex.ItemTypes._KeyItem_CandyCane;
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.GiftBoxMelee) {
                enType = ItemCodex.ItemTypes._KeyItem_GiftBand;
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Bee) {
                enType = ItemCodex.ItemTypes._KeyItem_BeeTamingFlower;
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Chicken) {
                // Chicken has no taming item and returns ItemTypes.Null instead of throwing.
                enType = ItemCodex.ItemTypes.Null;
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Wisp) {
                // Wisp likewise returns ItemTypes.Null; callers must check for Null rather than
                // relying on an exception.
                enType = ItemCodex.ItemTypes.Null;
            }
            else if (enEnemy >= EnemyCodex.EnemyTypes.Desert_VegetableCarrot &&
                enEnemy <= EnemyCodex.EnemyTypes.Desert_VegetableTomato) {
                // The range test depends on enum ordering: every enemy value numerically between
                // Desert_VegetableCarrot and Desert_VegetableTomato maps to this one item, so
                // inserting a new enemy value between them would silently include it.
                enType = ItemCodex.ItemTypes._KeyItem_VegetableTamingItem;
            }
            else {
                // Any enemy not listed, including ones with a pet NPC elsewhere, ends here.
                throw new Exception("Tried to convert enemy type into a non-existing item type");
            }
            return enType;
        }
        /// <summary>
        /// Convert a possible taming item into its enemy type
        /// </summary>
        public static EnemyCodex.EnemyTypes ItemTypeToEnemy(ItemCodex.ItemTypes enItem) {
            // Reverse of EnemyTypeToItem, but not a full inverse: the Chicken and Wisp cases have
            // no item to come back from, and the shared vegetable item resolves to a single enemy.
            EnemyCodex.EnemyTypes enEnemy = EnemyCodex.EnemyTypes.Null;
            // Seven items map back to exactly the enemy that EnemyTypeToItem mapped them from.
            if (enItem == ItemCodex.ItemTypes._KeyItem_GoldenCarrot) {
                enEnemy = EnemyCodex.EnemyTypes.Rabbi;
            }
            else if (enItem == ItemCodex.ItemTypes._KeyItem_JuicyApple) {
                enEnemy = EnemyCodex.EnemyTypes.GreenSlime;
            }
            else if (enItem == ItemCodex.ItemTypes._KeyItem_CursedRedApple) {
                enEnemy = EnemyCodex.EnemyTypes.RedSlime;
            }
            else if (enItem == ItemCodex.ItemTypes._KeyItem_WhiteCarrot) {
                enEnemy = EnemyCodex.EnemyTypes.RabbyWhite;
            }
            else if (enItem == ItemCodex.ItemTypes._KeyItem_CandyCane) {
                enEnemy = EnemyCodex.EnemyTypes.Pumpkin;
            }
            else if (enItem == ItemCodex.ItemTypes._KeyItem_GiftBand) {
                enEnemy = EnemyCodex.EnemyTypes.GiftBoxMelee;
            }
            else if (enItem == ItemCodex.ItemTypes._KeyItem_BeeTamingFlower) {
                enEnemy = EnemyCodex.EnemyTypes.Bee;
            }
            else if (enItem == ItemCodex.ItemTypes._KeyItem_VegetableTamingItem) {
                // All vegetable enemies collapse to Carrot, e.g.
                // EnemyTypeToItem(Desert_VegetableTomato) gives _KeyItem_VegetableTamingItem, and
                // converting that back here gives Desert_VegetableCarrot, not Tomato.
                enEnemy = EnemyCodex.EnemyTypes.Desert_VegetableCarrot;
            }
            else {
                // Any item that is not one of the eight taming items throws, including
                // ItemTypes.Null itself.
                throw new Exception("Tried to convert non-existing taming item into an enemy type");
            }
            // Always a real enemy type here; Null is only the placeholder set before the checks.
            return enEnemy;
        }
        /// <summary>
        /// Convert an enemy type into an NPC type
        /// </summary>
        public static NPCCodex.NPCTypes EnemyTypeToNPC(EnemyCodex.EnemyTypes enEnemyType) {
            // The only converter here that does not throw: an enemy with no pet form leaves enNPC
            // as NPCTypes.NULL, so callers must test for NULL.
            NPCCodex.NPCTypes enNPC = NPCCodex.NPCTypes.NULL;
            // White rabby and red slime become Pet_Arcadia types, while the base rabby and green
            // slime become the ordinary pet types handled by GetPetDisplayImage.
            if (enEnemyType == EnemyCodex.EnemyTypes.Rabbi) {
                enNPC = NPCCodex.NPCTypes.Pet_Rabby;
            }
            else if (enEnemyType == EnemyCodex.EnemyTypes.RabbyWhite) {
                enNPC = NPCCodex.NPCTypes.Pet_Arcadia_WhiteRabby;
            }
            else if (enEnemyType == EnemyCodex.EnemyTypes.GreenSlime) {
                enNPC = NPCCodex.NPCTypes.Pet_Slime;
            }
            else if (enEnemyType == EnemyCodex.EnemyTypes.RedSlime) {
                enNPC = NPCCodex.NPCTypes.Pet_Arcadia_RedSlime;
            }
            else if (enEnemyType == EnemyCodex.EnemyTypes.Pumpkin) {
                enNPC = NPCCodex.NPCTypes.Pet_Jumpkin;
            }
            else if (enEnemyType == EnemyCodex.EnemyTypes.GiftBoxMelee) {
                enNPC = NPCCodex.NPCTypes.Pet_Gift;
            }
            else if (enEnemyType == EnemyCodex.EnemyTypes.Bee) {
                enNPC = NPCCodex.NPCTypes.Pet_Bee;
            }
            else if (enEnemyType == EnemyCodex.EnemyTypes.Chicken) {
                // Chicken and Wisp do get pet NPC types here, even though EnemyTypeToItem gives
                // them no taming item.
                enNPC = NPCCodex.NPCTypes.Pet_Chicken;
            }
            else if (enEnemyType == EnemyCodex.EnemyTypes.Wisp) {
                enNPC = NPCCodex.NPCTypes.Pet_Wisp;
            }
            else if (enEnemyType >= EnemyCodex.EnemyTypes.Desert_VegetableCarrot &&
                enEnemyType <= EnemyCodex.EnemyTypes.Desert_VegetableTomato) {
                // Same enum range as in EnemyTypeToItem; every vegetable enemy becomes the one
                // Pet_Vegetable type, and which vegetable it was is not carried into the result.
                enNPC = NPCCodex.NPCTypes.Pet_Vegetable;
            }
            // NPCTypes.NULL for any enemy not matched above.
            return enNPC;
        }


        /// <summary>
        /// One row of the food table: which pet stat a food raises and by how much.
        /// </summary>
        public class FoodInfo {
            /// <summary>
            /// The stat that eating this food raises, taken from PetInfo.PetBonus.
            /// </summary>
            public PetInfo.PetBonus enBonusType;
            /// <summary>
            /// Size of the raise in the shown table runs from 1 to 60; nothing here bounds it.
            /// </summary>
            public int iBonusValue;

            /// <summary>
            /// Stores both values as given; fields stay public and writable, so a change to a row
            /// held in denxFoodInfo changes the table for every reader.
            /// </summary>
            public FoodInfo(PetInfo.PetBonus enBonusType, int iBonusValue) {
                this.enBonusType = enBonusType;
                this.iBonusValue = iBonusValue;
            }
        }
        /// <summary>
        /// Keyed by item type; an item with no entry is not a pet food. The Dictionary indexer
        /// throws KeyNotFoundException for a missing key, so reads should go through TryGetValue or
        /// ContainsKey. Static and shared, and empty until Init fills it.
        /// </summary>
        public static Dictionary<ItemCodex.ItemTypes, FoodInfo> denxFoodInfo = new Dictionary<ItemCodex.ItemTypes, FoodInfo>();

        /// <summary>
        /// Initialization of pet foods in the game
        /// </summary>
        public static void Init() {
            // Assignment by indexer replaces any existing row for that key, so running Init twice
            // leaves the same table instead of failing on duplicate keys.
            denxFoodInfo[ItemCodex.ItemTypes.Carrot] = new FoodInfo(PetInfo.PetBonus.Speed, 1);
            // Apple and Hay both raise HP, at 1 and 4; several items share a stat and differ only
            // in amount.
            denxFoodInfo[ItemCodex.ItemTypes.Apple] = new FoodInfo(PetInfo.PetBonus.HP, 1);
            denxFoodInfo[ItemCodex.ItemTypes._Consumable_Berries] = new FoodInfo(PetInfo.PetBonus.SP, 3);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_PumpkinMeat] = new FoodInfo(PetInfo.PetBonus.Damage, 1);
            // Seeds give five times the damage bonus of the pumpkin meat on the line above.
            denxFoodInfo[ItemCodex.ItemTypes._Misc_PumpkinSeeds] = new FoodInfo(PetInfo.PetBonus.Damage, 5);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Root] = new FoodInfo(PetInfo.PetBonus.Crit, 3);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Hay] = new FoodInfo(PetInfo.PetBonus.HP, 4);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Turkey] = new FoodInfo(PetInfo.PetBonus.HP, 20);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_PeckoFeather] = new FoodInfo(PetInfo.PetBonus.Speed, 7);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_PowerCore] = new FoodInfo(PetInfo.PetBonus.SP, 12);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_IcyGoo] = new FoodInfo(PetInfo.PetBonus.Crit, 3);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Pinecone] = new FoodInfo(PetInfo.PetBonus.Speed, 3);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_CandyCane] = new FoodInfo(PetInfo.PetBonus.SP, 4);
            // Among the non-fish foods, this and the Tai Ming magical core are the largest SP
            // bonuses, 20 and 40.
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Season_MagicalSeasoning] = new FoodInfo(PetInfo.PetBonus.SP, 20);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_MtBloom_SpinsectLeg] = new FoodInfo(PetInfo.PetBonus.Speed, 10);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_MtBloom_SmallMushroom] = new FoodInfo(PetInfo.PetBonus.SP, 5);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_MtBloom_MushroomSpores] = new FoodInfo(PetInfo.PetBonus.Crit, 10);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_MtBloom_LarvaBall] = new FoodInfo(PetInfo.PetBonus.Damage, 25);
            // The Tai Ming foods cover all five bonus stats, with values from 15 to 40.
            denxFoodInfo[ItemCodex.ItemTypes._Misc_TaiMing_Lettuce] = new FoodInfo(PetInfo.PetBonus.HP, 20);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_TaiMing_Dandelion] = new FoodInfo(PetInfo.PetBonus.Damage, 15);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_TaiMing_MossFlower] = new FoodInfo(PetInfo.PetBonus.Crit, 25);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_TaiMing_Banana] = new FoodInfo(PetInfo.PetBonus.Speed, 20);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_TaiMing_MagicalCore] = new FoodInfo(PetInfo.PetBonus.SP, 40);
            // Five foods dedicated to pets each give 3; the defense food raises HP, since PetBonus
            // has no separate defense stat in this table.
            denxFoodInfo[ItemCodex.ItemTypes._Misc_DamagePetFood] = new FoodInfo(PetInfo.PetBonus.Damage, 3);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_DefensePetFood] = new FoodInfo(PetInfo.PetBonus.HP, 3);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_ManaPetFood] = new FoodInfo(PetInfo.PetBonus.SP, 3);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_SpeedPetFood] = new FoodInfo(PetInfo.PetBonus.Speed, 3);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_CritPetFood] = new FoodInfo(PetInfo.PetBonus.Crit, 3);
            // Fish give the larger bonuses in the table, from 10 up to 60.
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Mes] = new FoodInfo(PetInfo.PetBonus.Crit, 10);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Crabby] = new FoodInfo(PetInfo.PetBonus.Speed, 10);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_DeadFish] = new FoodInfo(PetInfo.PetBonus.SP, 10);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Icefish] = new FoodInfo(PetInfo.PetBonus.SP, 20);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Mossfish] = new FoodInfo(PetInfo.PetBonus.Speed, 20);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Fishie] = new FoodInfo(PetInfo.PetBonus.HP, 30);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_FishieGreen] = new FoodInfo(PetInfo.PetBonus.SP, 30);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Clam] = new FoodInfo(PetInfo.PetBonus.Crit, 30);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_SeaHorse] = new FoodInfo(PetInfo.PetBonus.Speed, 30);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Ghostfish] = new FoodInfo(PetInfo.PetBonus.Crit, 30);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Zombiefish] = new FoodInfo(PetInfo.PetBonus.Damage, 30);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Vampirefish] = new FoodInfo(PetInfo.PetBonus.Damage, 30);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_SnowFish] = new FoodInfo(PetInfo.PetBonus.Damage, 30);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Fishstick] = new FoodInfo(PetInfo.PetBonus.Speed, 30);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Rockfish] = new FoodInfo(PetInfo.PetBonus.HP, 30);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Shrimp] = new FoodInfo(PetInfo.PetBonus.HP, 30);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Starfish] = new FoodInfo(PetInfo.PetBonus.Crit, 30);
            // Goldfish, Crystalfish and Cactish step up to 35 in crit, SP and damage respectively.
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Goldfish] = new FoodInfo(PetInfo.PetBonus.Crit, 35);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Crystalfish] = new FoodInfo(PetInfo.PetBonus.SP, 35);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Cactish] = new FoodInfo(PetInfo.PetBonus.Damage, 35);
            // The 50-point fish cover HP, damage, SP and speed, with two of them raising speed.
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Fatty] = new FoodInfo(PetInfo.PetBonus.HP, 50);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_FrankenFish] = new FoodInfo(PetInfo.PetBonus.Damage, 50);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Penguish] = new FoodInfo(PetInfo.PetBonus.Speed, 50);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Eel] = new FoodInfo(PetInfo.PetBonus.SP, 50);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_SandShark] = new FoodInfo(PetInfo.PetBonus.Speed, 50);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Yetish] = new FoodInfo(PetInfo.PetBonus.Crit, 60);
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Anglerfish] = new FoodInfo(PetInfo.PetBonus.Damage, 60);
            // Last row; Yetish, Anglerfish and Stingray share the top value of 60, spread over
            // crit, damage and SP.
            denxFoodInfo[ItemCodex.ItemTypes._Misc_Fish_Stingray] = new FoodInfo(PetInfo.PetBonus.SP, 60);
        }
    }
}

using System.Collections.Generic;

namespace SoG
{
    public partial class ItemCodex
    {
        /// <summary> The categories of the gear, coin, orb and usable kinds, by the kind an item type's name starts with (_Hat_, _Shield_, _Coin_, _Orb_, _Usable_, _Consumable_ ...). </summary>
        private static readonly Dictionary<string, ItemCategories[]> dsaenGearCategories = new Dictionary<string, ItemCategories[]>
        {
            { "Hat", new[] { ItemCategories.Hat } },
            { "Facegear", new[] { ItemCategories.Facegear } },
            { "OneHanded", new[] { ItemCategories.Weapon, ItemCategories.OneHandedWeapon } },
            { "TwoHanded", new[] { ItemCategories.Weapon, ItemCategories.TwoHandedWeapon } },
            { "Bow", new[] { ItemCategories.Weapon, ItemCategories.Bow, ItemCategories.DontRemoveOnUse } },
            { "Shield", new[] { ItemCategories.Shield } },
            { "Armor", new[] { ItemCategories.Armor } },
            { "Shoes", new[] { ItemCategories.Shoes } },
            { "Accessory", new[] { ItemCategories.Accessory } },
            { "Coin", new[] { ItemCategories.Coin } },
            { "Orb", new[] { ItemCategories.HealthOrb } },
            { "Usable", new[] { ItemCategories.Usable } },
            { "Consumable", new[] { ItemCategories.Usable } },
        };

        /// <summary>
        /// The catalogue entry of an item type, built once and then served from the cache; gear
        /// with no category of its own gets the one its kind names (the potion flasks, _Usable_PotionSingle
        /// ..., also Potion, which their quick slots are found by: _Player_GetPotionFlask), and a coin (_Coin_SmallSilver ...)
        /// the value that the spell variables give its kind (Misc_CoinValue_SmallSilver ...), and a pet food
        /// (PetCodex.denxFoodInfo) the PetFood category. The bow's arrows (_Bow_Arrows), its ammunition,
        /// which the bow code reads as a count, get none of the bow kind's.
        /// </summary>
        public static ItemDescription GetItemDescription(ItemTypes enType)
        {
            ItemDescription xDesc = GetItemDescription_PostSpecial(enType);
            if (xDesc.lenCategory.Count == 0)
            {
                string[] asParts = enType.ToString().Split('_');
                if (asParts.Length > 2 && dsaenGearCategories.ContainsKey(asParts[1]) && enType != ItemTypes._Bow_Arrows)
                    xDesc.lenCategory.UnionWith(dsaenGearCategories[asParts[1]]);
                if (asParts.Length > 2 && asParts[1] == "Usable" && asParts[2].StartsWith("Potion"))
                    xDesc.lenCategory.Add(ItemCategories.Potion);
                SpellVariable.Handle enCoinValue;
                if (asParts.Length > 2 && asParts[1] == "Coin" && System.Enum.TryParse("Misc_CoinValue_" + asParts[2], out enCoinValue))
                    xDesc.iValue = SpellVariable.GetInt(enCoinValue);
            }
            // The pet menu's feed list (ShopMenu.FeedListAndSelection.cs) lists the items of this category.
            if (PetCodex.denxFoodInfo.ContainsKey(enType))
                xDesc.lenCategory.Add(ItemCategories.PetFood);
            return xDesc;
        }
    }
}

/*
 * Maps each enemy type to the content path of its card-album illustration by appending one asset
 * name to a fixed journal folder. Every type without its own branch gets a placeholder image. The
 * class has only static members, so callers use it without creating an instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class CardCodex //just holds bunch of static functions for managing the menu
    { 
        public static void AddCard(EnemyCodex.EnemyTypes enEnemy, PlayerView xView)
        {
        }

        /// <summary>
        /// Builds the result in two steps: it starts from the shared card folder, then appends the
        /// asset name from the first branch whose enemy type equals enEnemy. For example,
        /// GreenSlime gives "GUI/InGameMenu/Journal/CardAlbum/Cards/slime_green". The returned
        /// string has no file extension, and the method only builds the path; it loads nothing.
        /// </summary>
        public static string GetIllustrationPath(EnemyCodex.EnemyTypes enEnemy)
        {
            // The trailing slash is needed because every branch appends a bare name with no
            // separator.
            string path = "GUI/InGameMenu/Journal/CardAlbum/Cards/";

            // Each branch tests one enum value and no value appears twice, so the order of
            // branches does not change the result. A new enemy that needs a card must get its own
            // branch above the final else, or it falls through to the placeholder.
            if (enEnemy == EnemyCodex.EnemyTypes.GreenSlime)
            {
                path += "slime_green";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.RedSlime)
            {
                path += "redslime";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Rabbi)
            {
                // Names are appended exactly as written, including the capitals here and in
                // "GUN-D4M", so the asset file name must match this string character for
                // character.
                path += "Rabby";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Bee)
            {
                path += "bee";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Blomma)
            {
                path += "bloomi";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Boar)
            {
                path += "boar";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Ghosty)
            {
                path += "ghosty";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Halloweed)
            {
                path += "halloweed";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.PyroPumpkin)
            {
                // Several asset names differ from their enum names, as PyroPumpkin maps to "jacko"
                // and Pumpkin to "jumpkin". The mapping can only be read from these branches, not
                // derived from the enum.
                path += "jacko";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Pumpkin)
            {
                path += "jumpkin";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Scarecrow)
            {
                path += "scarecrow";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.PapaSlime)
            {
                path += "gigaslime";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.BrawlerBot)
            {
                path += "brawler";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Guardian)
            {
                path += "guardian";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.GundamMain)
            {
                path += "GUN-D4M";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Pecko)
            {
                path += "pecko";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.PhaseMan)
            {
                path += "phaseman";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Wisp)
            {
                path += "wisp";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.FrostlingRogue)
            {
                path += "frostling_rogue";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Yeti)
            {
                path += "yeti";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.GiftBoxRanged)
            {
                path += "present";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.FrostlingScoundrel)
            {
                path += "frostling_scoundrel";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.GiftBoxMelee)
            {
                path += "gift";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.BlueSlime)
            {
                path += "slime_blue";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.SeasonKnight_CardEntry)
            {
                path += "season_knight";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.SeasonMage_CardEntry)
            {
                path += "season_mage";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.MtBloom_Shroom)
            {
                path += "mushroom";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle)
            {
                path += "spinsect";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.MtBloom_Larva)
            {
                path += "caterpillar";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower)
            {
                path += "poisonflower";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.TimeTemple_Worm)
            {
                path += "thornworm";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.TimeTemple_Statue)
            {
                path += "ancientstatue";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.TimeTemple_Moss)
            {
                path += "plantaehostilis";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.TimeTemple_Echo)
            {
                path += "echo";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.TimeTemple_Monkey)
            {
                path += "monkey";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Desert_Bird)
            {
                path += "birdy";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Desert_Cacute)
            {
                path += "cacute";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Desert_OrangeSlime)
            {
                path += "slime_orange";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Desert_VegetableCardEntry)
            {
                // Desert_VegetableCardEntry maps to the single asset "veggies".
                path += "veggies";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.Desert_Solem)
            {
                path += "solem";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.GhostShip_Crabby)
            {
                path += "crabby";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.GhostShip_Hauntie)
            {
                path += "hauntie";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.GhostShip_Skeleton)
            {
                path += "skeletonwarrior";
            }
            else if (enEnemy == EnemyCodex.EnemyTypes.GhostShip_Wizard)
            {
                path += "skeletonmage";
            }
            else
            {
                // Any enum value not listed above lands here, so the method never returns null.
                // Every result stays inside the card folder, even for types that have no art.
                path += "placeholder";
            }

            // The path is returned as built, with no check that an asset exists under that name.
            return path;
        }
    }
}

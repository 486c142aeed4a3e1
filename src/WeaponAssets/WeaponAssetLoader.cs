/*
 * Builds, for one weapon item type, a map from animation ID numbers to sprite resource paths under
 * that weapon's folder, and can also point the weapon texture of a fixed set of player animations
 * at the null texture. GetLoaderTemplate looks up the weapon's info, picks a fill routine by its
 * category and returns the filled map. The one-handed and two-handed routines add fixed key and
 * path pairs, while the bow routine adds nothing. SetPRCWeaponToNullTex works on a render
 * component on its own, walking a hardcoded ID list that covers every key the two fill routines
 * add, plus 220, 222, 224, 226, 228 and 230.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Microsoft.Xna.Framework;


namespace WeaponAssets
{
    /// <summary>
    /// Holds only static members, so callers use it without creating an instance and no state is
    /// kept between calls.
    /// </summary>
    public class WeaponAssetLoader
    {
        /// <summary>
        /// A fresh map is built on each call, so the caller owns the result and can change it
        /// without affecting later calls.
        /// </summary>
        public static Dictionary<ushort, string> GetLoaderTemplate(ItemCodex.ItemTypes enType)
        {
            Dictionary<ushort, string> map = new Dictionary<ushort, string>();
            // The weapon's category decides which set of animation keys is filled, and its
            // resource name becomes the folder segment inside every path.
            WeaponInfo weapInfo = WeaponCodex.GetWeaponInfo(enType);
            // There is no final else, so a category other than these three falls through and an
            // empty map is returned.
            if (weapInfo.enWeaponCategory == WeaponInfo.WeaponCategory.OneHanded)
            {
                OneHandedDictionaryFill(map, weapInfo.sResourceName);
            }
            else if (weapInfo.enWeaponCategory == WeaponInfo.WeaponCategory.TwoHanded)
            {
                TwoHandedDictionaryFill(map, weapInfo.sResourceName);
            }
            else if (weapInfo.enWeaponCategory == WeaponInfo.WeaponCategory.Bow)
            {
                BowDictionaryFill(map, weapInfo.sResourceName);
            }
            // For a bow this map is also empty, because BowDictionaryFill adds no entries.
            return map;
        }

        /// <summary>
        /// Adds entries in groups of four keys whose paths end Up, Right, Down, Right, so the
        /// fourth key of each group reuses the Right sprite. With a resource name of X, key 101
        /// maps to "Sprites/Heroes/OneHanded/AttackA/Weapons/X/Right". Keys must stay unique within
        /// one fill, since Dictionary.Add throws on a repeated key.
        /// </summary>
        private static void OneHandedDictionaryFill(Dictionary<ushort, string> dict, string sWeaponName)
        {
            //Normal
            dict.Add(100, "Sprites/Heroes/OneHanded/AttackA/Weapons/" + sWeaponName + "/Up");
            dict.Add(101, "Sprites/Heroes/OneHanded/AttackA/Weapons/" + sWeaponName + "/Right");
            dict.Add(102, "Sprites/Heroes/OneHanded/AttackA/Weapons/" + sWeaponName + "/Down");
            // Key 103 points at the same Right path as key 101.
            dict.Add(103, "Sprites/Heroes/OneHanded/AttackA/Weapons/" + sWeaponName + "/Right");

            dict.Add(104, "Sprites/Heroes/OneHanded/AttackB/Weapons/" + sWeaponName + "/Up");
            dict.Add(105, "Sprites/Heroes/OneHanded/AttackB/Weapons/" + sWeaponName + "/Right");
            dict.Add(106, "Sprites/Heroes/OneHanded/AttackB/Weapons/" + sWeaponName + "/Down");
            dict.Add(107, "Sprites/Heroes/OneHanded/AttackB/Weapons/" + sWeaponName + "/Right");

            //Million Stab
            dict.Add(132, "Sprites/Heroes/OneHanded/MillionStab/Finish/Weapons/" + sWeaponName + "/Up");
            // The finish at 132-135 and the Level 4 finish at 144-147 sit in different folders,
            // and keys 136-143 are left unset.
            dict.Add(133, "Sprites/Heroes/OneHanded/MillionStab/Finish/Weapons/" + sWeaponName + "/Right");
            dict.Add(134, "Sprites/Heroes/OneHanded/MillionStab/Finish/Weapons/" + sWeaponName + "/Down");
            dict.Add(135, "Sprites/Heroes/OneHanded/MillionStab/Finish/Weapons/" + sWeaponName + "/Right");

            dict.Add(144, "Sprites/Heroes/OneHanded/MillionStab/Level 4/Finish/Weapons/" + sWeaponName + "/Up");
            dict.Add(145, "Sprites/Heroes/OneHanded/MillionStab/Level 4/Finish/Weapons/" + sWeaponName + "/Right");
            dict.Add(146, "Sprites/Heroes/OneHanded/MillionStab/Level 4/Finish/Weapons/" + sWeaponName + "/Down");
            dict.Add(147, "Sprites/Heroes/OneHanded/MillionStab/Level 4/Finish/Weapons/" + sWeaponName + "/Right");

            //Charge
            dict.Add(550, "Sprites/Heroes/Charge/OneHand/Start/Weapons/" + sWeaponName + "/Up");
            dict.Add(551, "Sprites/Heroes/Charge/OneHand/Start/Weapons/" + sWeaponName + "/Right");
            dict.Add(552, "Sprites/Heroes/Charge/OneHand/Start/Weapons/" + sWeaponName + "/Down");
            dict.Add(553, "Sprites/Heroes/Charge/OneHand/Start/Weapons/" + sWeaponName + "/Right");

            // Keys 554-557 and 558-561 both point into the same Fladder folder, so the two groups
            // get identical paths in the same order.
            dict.Add(554, "Sprites/Heroes/Charge/OneHand/Fladder/Weapons/" + sWeaponName + "/Up");
            dict.Add(555, "Sprites/Heroes/Charge/OneHand/Fladder/Weapons/" + sWeaponName + "/Right");
            dict.Add(556, "Sprites/Heroes/Charge/OneHand/Fladder/Weapons/" + sWeaponName + "/Down");
            dict.Add(557, "Sprites/Heroes/Charge/OneHand/Fladder/Weapons/" + sWeaponName + "/Right");

            dict.Add(558, "Sprites/Heroes/Charge/OneHand/Fladder/Weapons/" + sWeaponName + "/Up");
            dict.Add(559, "Sprites/Heroes/Charge/OneHand/Fladder/Weapons/" + sWeaponName + "/Right");
            dict.Add(560, "Sprites/Heroes/Charge/OneHand/Fladder/Weapons/" + sWeaponName + "/Down");
            dict.Add(561, "Sprites/Heroes/Charge/OneHand/Fladder/Weapons/" + sWeaponName + "/Right");

            //Shadow Clone
            dict.Add(574, "Sprites/Heroes/OneHanded/Shadow Clone/Weapons/" + sWeaponName + "/Up");
            // The Shadow Clone and Samurai Slash groups follow the same Up, Right, Down, Right
            // pattern on consecutive keys 574-581.
            dict.Add(575, "Sprites/Heroes/OneHanded/Shadow Clone/Weapons/" + sWeaponName + "/Right");
            dict.Add(576, "Sprites/Heroes/OneHanded/Shadow Clone/Weapons/" + sWeaponName + "/Down");
            dict.Add(577, "Sprites/Heroes/OneHanded/Shadow Clone/Weapons/" + sWeaponName + "/Right");

            //Samurai Slash III
            dict.Add(578, "Sprites/Heroes/OneHanded/Samurai Slash/Weapons/" + sWeaponName + "/Up");
            dict.Add(579, "Sprites/Heroes/OneHanded/Samurai Slash/Weapons/" + sWeaponName + "/Right");
            dict.Add(580, "Sprites/Heroes/OneHanded/Samurai Slash/Weapons/" + sWeaponName + "/Down");
            dict.Add(581, "Sprites/Heroes/OneHanded/Samurai Slash/Weapons/" + sWeaponName + "/Right");
            
        }

        /// <summary>
        /// Keys are not added in ascending order: 212-215 come before 204-207. That order does not
        /// matter to a Dictionary, but each key may appear only once. Unlike the other groups, the
        /// spin groups end with a Left path instead of repeating Right.
        /// </summary>
        private static void TwoHandedDictionaryFill(Dictionary<ushort, string> dict, string sWeaponName)
        {

            //Big Swing
            dict.Add(200, "Sprites/Heroes/TwoHanded/AttackA/Weapons/" + sWeaponName + "/Up");
            dict.Add(201, "Sprites/Heroes/TwoHanded/AttackA/Weapons/" + sWeaponName + "/Right");
            dict.Add(202, "Sprites/Heroes/TwoHanded/AttackA/Weapons/" + sWeaponName + "/Down");
            dict.Add(203, "Sprites/Heroes/TwoHanded/AttackA/Weapons/" + sWeaponName + "/Right");

            //Stab
            dict.Add(212, "Sprites/Heroes/TwoHanded/AttackB/Weapons/" + sWeaponName + "/Up");
            dict.Add(213, "Sprites/Heroes/TwoHanded/AttackB/Weapons/" + sWeaponName + "/Right");
            dict.Add(214, "Sprites/Heroes/TwoHanded/AttackB/Weapons/" + sWeaponName + "/Down");
            dict.Add(215, "Sprites/Heroes/TwoHanded/AttackB/Weapons/" + sWeaponName + "/Right");

            //Overhead
            dict.Add(204, "Sprites/Heroes/TwoHanded/Overhead/Weapons/" + sWeaponName + "/Up");
            dict.Add(205, "Sprites/Heroes/TwoHanded/Overhead/Weapons/" + sWeaponName + "/Right");
            dict.Add(206, "Sprites/Heroes/TwoHanded/Overhead/Weapons/" + sWeaponName + "/Down");
            // Keys 204-207 and the later keys 216-219 both point into the Overhead folder with the
            // same directions.
            dict.Add(207, "Sprites/Heroes/TwoHanded/Overhead/Weapons/" + sWeaponName + "/Right");

            //Spin_1-2
            dict.Add(208, "Sprites/Heroes/TwoHanded/Spin/Level 1-2/Weapons/" + sWeaponName + "/Up");
            dict.Add(209, "Sprites/Heroes/TwoHanded/Spin/Level 1-2/Weapons/" + sWeaponName + "/Right");
            dict.Add(210, "Sprites/Heroes/TwoHanded/Spin/Level 1-2/Weapons/" + sWeaponName + "/Down");
            // Key 211 uses the Left sprite, whereas the fourth key of most other groups reuses
            // Right.
            dict.Add(211, "Sprites/Heroes/TwoHanded/Spin/Level 1-2/Weapons/" + sWeaponName + "/Left");

            //Spin_3
            dict.Add(280, "Sprites/Heroes/TwoHanded/Spin/Level 3/Weapons/" + sWeaponName + "/Up");
            dict.Add(281, "Sprites/Heroes/TwoHanded/Spin/Level 3/Weapons/" + sWeaponName + "/Right");
            dict.Add(282, "Sprites/Heroes/TwoHanded/Spin/Level 3/Weapons/" + sWeaponName + "/Down");
            dict.Add(283, "Sprites/Heroes/TwoHanded/Spin/Level 3/Weapons/" + sWeaponName + "/Left");
            // Level 3 spin fills 280-287 by running Up, Right, Down, Left twice, so key 284 gets
            // the same path as 280, and 287 the same as 283.
            dict.Add(284, "Sprites/Heroes/TwoHanded/Spin/Level 3/Weapons/" + sWeaponName + "/Up");
            dict.Add(285, "Sprites/Heroes/TwoHanded/Spin/Level 3/Weapons/" + sWeaponName + "/Right");
            dict.Add(286, "Sprites/Heroes/TwoHanded/Spin/Level 3/Weapons/" + sWeaponName + "/Down");
            dict.Add(287, "Sprites/Heroes/TwoHanded/Spin/Level 3/Weapons/" + sWeaponName + "/Left");

            //Infinity
            //Down
            dict.Add(216, "Sprites/Heroes/TwoHanded/Overhead/Weapons/" + sWeaponName + "/Up");
            // Keys 216-219 reuse the Overhead sprites rather than a folder of their own.
            dict.Add(217, "Sprites/Heroes/TwoHanded/Overhead/Weapons/" + sWeaponName + "/Right");
            dict.Add(218, "Sprites/Heroes/TwoHanded/Overhead/Weapons/" + sWeaponName + "/Down");
            dict.Add(219, "Sprites/Heroes/TwoHanded/Overhead/Weapons/" + sWeaponName + "/Right");

            //Side
            dict.Add(221, "Sprites/Heroes/TwoHanded/Overhead/Weapons/" + sWeaponName + "/Right");
            // Only the odd keys from 221 to 235 are added here, each pointing at the Overhead
            // Right sprite. The even keys 220-230 have no entry in this map, but
            // SetPRCWeaponToNullTex still resets them.
            dict.Add(223, "Sprites/Heroes/TwoHanded/Overhead/Weapons/" + sWeaponName + "/Right");

            //Diag
            dict.Add(225, "Sprites/Heroes/TwoHanded/Overhead/Weapons/" + sWeaponName + "/Right");
            dict.Add(227, "Sprites/Heroes/TwoHanded/Overhead/Weapons/" + sWeaponName + "/Right");
            dict.Add(229, "Sprites/Heroes/TwoHanded/Overhead/Weapons/" + sWeaponName + "/Right");
            dict.Add(231, "Sprites/Heroes/TwoHanded/Overhead/Weapons/" + sWeaponName + "/Right");

            //Diag Sides
            dict.Add(233, "Sprites/Heroes/TwoHanded/Overhead/Weapons/" + sWeaponName + "/Right");
            dict.Add(235, "Sprites/Heroes/TwoHanded/Overhead/Weapons/" + sWeaponName + "/Right");

            //Smash
            dict.Add(260, "Sprites/Heroes/TwoHanded/Smash/Weapons/" + sWeaponName + "/Up");
            dict.Add(261, "Sprites/Heroes/TwoHanded/Smash/Weapons/" + sWeaponName + "/Right");
            dict.Add(262, "Sprites/Heroes/TwoHanded/Smash/Weapons/" + sWeaponName + "/Down");
            dict.Add(263, "Sprites/Heroes/TwoHanded/Smash/Weapons/" + sWeaponName + "/Right");

            //Charge
            dict.Add(650, "Sprites/Heroes/Charge/TwoHand/Start/Weapons/" + sWeaponName + "/Up");
            // The two-handed charge keys sit 100 above the one-handed ones (650-661 against
            // 550-561) and follow the same layout, with 654-657 and 658-661 sharing the Fladder
            // folder.
            dict.Add(651, "Sprites/Heroes/Charge/TwoHand/Start/Weapons/" + sWeaponName + "/Right");
            dict.Add(652, "Sprites/Heroes/Charge/TwoHand/Start/Weapons/" + sWeaponName + "/Down");
            dict.Add(653, "Sprites/Heroes/Charge/TwoHand/Start/Weapons/" + sWeaponName + "/Right");

            dict.Add(654, "Sprites/Heroes/Charge/TwoHand/Fladder/Weapons/" + sWeaponName + "/Up");
            dict.Add(655, "Sprites/Heroes/Charge/TwoHand/Fladder/Weapons/" + sWeaponName + "/Right");
            dict.Add(656, "Sprites/Heroes/Charge/TwoHand/Fladder/Weapons/" + sWeaponName + "/Down");
            dict.Add(657, "Sprites/Heroes/Charge/TwoHand/Fladder/Weapons/" + sWeaponName + "/Right");

            dict.Add(658, "Sprites/Heroes/Charge/TwoHand/Fladder/Weapons/" + sWeaponName + "/Up");
            dict.Add(659, "Sprites/Heroes/Charge/TwoHand/Fladder/Weapons/" + sWeaponName + "/Right");
            dict.Add(660, "Sprites/Heroes/Charge/TwoHand/Fladder/Weapons/" + sWeaponName + "/Down");
            dict.Add(661, "Sprites/Heroes/Charge/TwoHand/Fladder/Weapons/" + sWeaponName + "/Right");

        }

        /// <summary>
        /// The body is empty, so GetLoaderTemplate returns an empty map for bows.
        /// </summary>
        private static void BowDictionaryFill(Dictionary<ushort, string> dict, string sWeaponName)
        {

        }

        /// <summary>
        /// Sets the weapon texture of each listed animation on the given component to
        /// RenderMaster.txNullTex. It touches only the weapon texture, and it works on this fixed
        /// list rather than on any map from GetLoaderTemplate.
        /// </summary>
        public static void SetPRCWeaponToNullTex(PlayerRenderComponent PRC)
        {
            // This list must name an existing entry in dixAnimations for each ID. It includes the
            // even IDs 220-230, which the two-handed fill never maps, so those get reset as well.
            ushort[] animationIDs = {
                                100, 101, 102, 103, 104, 105, 106, 107, 132, 133, 134, 135, 144, 145, 146, 147, 200, 201, 
                                202, 203, 204, 205, 206, 207, 208, 209, 210, 211, 212, 213, 214, 215, 216, 217, 218, 219, 
                                220, 221, 222, 223, 224, 225, 226, 227, 228, 229, 230, 231, 233, 235, 260, 261, 262, 263, 280, 281, 
                                282, 283, 284, 285, 286, 287, 550, 551, 552, 553, 554, 555, 556, 557, 558, 559, 560, 561, 
                                574, 575, 576, 577, 578, 579, 580, 581, 650, 651, 652, 653, 654, 655, 656, 657, 658, 659, 
                                660, 661
                            };
            
            for (int i = 0; i < animationIDs.Length; i++)
            {
                Texture2D nullTex = RenderMaster.txNullTex;
                // The texture set is read into a local, changed and written back. If
                // PlayerAnimationTextureSet is a value type, changing only the local would never
                // reach the stored animation, which is why the assignment that follows must stay.
                PlayerAnimationTextureSet nullset = PRC.dixAnimations[animationIDs[i]].xTextureSet;
                nullset.txWeapon = nullTex;
                PRC.dixAnimations[animationIDs[i]].xTextureSet = nullset;
            }
        }

    }
}

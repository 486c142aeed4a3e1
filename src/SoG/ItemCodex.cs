/*
 * Builds, caches and returns the display data (name, description, image, category flags and a few
 * numeric fields) for one ItemTypes value. GetItemDescription_PostSpecial first looks in the
 * shared denxLoadedDescriptions dictionary and returns any stored entry unchanged. On a miss it
 * creates an ItemDescription and fills it in stages. A long if/else chain matches single types or
 * numeric ranges. A second, independent chain handles town upgrades, two NPC rewards and
 * INVISIBLE. A furniture pass adds categories by ID range and a generic description key. A text
 * pass turns library keys into strings through CAS.GetLibraryText. A bag texture fills any missing
 * image, and the result is stored under enType before it is returned.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class ItemCodex
    {
        /// <summary>
        /// Returns the description for enType and builds it at most once while its cache entry
        /// exists. Every later caller gets the same ItemDescription object, so a caller that edits
        /// a field changes what all other callers see. Building needs Program.GetTheGame() to
        /// supply a game whose Content manager can load textures. A type that no branch names still
        /// gets a description: the defaults of a new ItemDescription, any range-based furniture
        /// categories and description key, and the bag image.
        /// </summary>
        public static ItemDescription GetItemDescription_PostSpecial(ItemCodex.ItemTypes enType)
        {
            //Have we already grabbed this item?
            if (denxLoadedDescriptions.ContainsKey(enType) == true)
            {
                // On a cache hit the stored object is returned as it is, with no texture loads and
                // no text lookups. Text that CAS.GetLibraryText would return differently later is
                // not picked up for a type that is already cached.
                return denxLoadedDescriptions[enType];
            }

            //Manual Strings
            ItemDescription NextItem = new ItemDescription();
            // The ContentManager is fetched once for each build. XNA's ContentManager keeps each
            // loaded asset by its name, so branches that share a path, such as the token,
            // moneybag, talentorb and map images, get the same Texture2D instance rather than
            // separate copies.
            ContentManager Content = Program.GetTheGame().Content;
            // enType is written before any branching, so it is set even on descriptions for types
            // that no branch below matches.
            NextItem.enType = enType;
            // At most one branch of this chain runs. Equality tests and numeric range tests share
            // the same chain, so order decides which one wins. A type matched by an earlier
            // equality never reaches a later range test. A new special case whose number falls
            // inside one of the ranges further down must therefore sit above that range test, or
            // the range branch will claim it.
            if (enType == ItemCodex.ItemTypes._SpecialPickup_DiggingToken)
            {
                // This branch writes the visible name as a literal and sets no library key. The
                // literal survives to the end because the text pass only overwrites sFullName when
                // sNameLibraryHandle is non-empty.
                NextItem.sFullName = "Treasure Token";
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/token");
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                // sCategory is a plain string copied onto the description. Branches below use
                // values such as "Accessory", "Misc", "PetLure", "Weapon: One Handed", "Consumable
                // - HP" and the empty string. Branches that do not set it keep whatever a new
                // ItemDescription starts with.
                NextItem.sCategory = "Accessory";
                NextItem.iInternalLevel = 18;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Misc_Fish_RedFatty_Token)
            {
                // Name and description come from library keys rather than literals. The keys are
                // turned into text by the lookup pass near the end, with one CAS.GetLibraryText
                // call each against the "Items" library.
                NextItem.SetNameHandle("RedFatfishName");
                NextItem.SetDescHandle("RedFatFishDescription");

                // Load takes an asset name relative to the content root and without a file
                // extension. Subfolders such as "Fish/" are part of that name, so moving or
                // renaming the asset file breaks this call.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Fish/fatty_circle_red");
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                // lenCategory collects every flag the item has. This fish token is both
                // SpecialEvent and Fish. The later furniture pass adds to this same collection
                // rather than replacing it.
                NextItem.lenCategory.Add(ItemCategories.Fish);

                NextItem.sCategory = "Accessory";
                NextItem.iInternalLevel = 18;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Special_CarrotSwordPickup)
            {
                NextItem.sFullName = "Treasure Token";
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/token");
                // The categories here are those of the digging token with GrantToServer added. The
                // literal name, the token image, "Accessory" and the 18 and 3 values are the same
                // as that entry.
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                NextItem.sCategory = "Accessory";
                NextItem.iInternalLevel = 18;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Special_AngelsThirstPickup)
            {
                // Only a name key is set here. No description key, sCategory, level, fancyness or
                // value is given, so those fields keep the defaults of a new ItemDescription.
                NextItem.SetNameHandle("AngelsThirstName");

                // Asset names may contain spaces, as in "Tai Ming". The name must match the
                // content folder exactly for Load to find it.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Tai Ming/angelsthirst");
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
            }
            else if (enType == ItemCodex.ItemTypes._Special_RabbyDisplay)
            {
                NextItem.SetNameHandle("AngelsThirstName");

                // This image comes from the journal's enemy-icon folder and not from
                // DropAppearance. Load does not care which content folder an asset is in, as long
                // as the full asset name is right.
                NextItem.txDisplayImage = Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/Rabbi");
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
            }
            else if (enType == ItemCodex.ItemTypes._Special_TalentOrbPickup)
            {
                // The talent-orb, silver and gold skill-point pickups have the same shape: one
                // name key, one image and only the SpecialEvent flag. None of them sets a
                // description key, sCategory or level.
                NextItem.SetNameHandle("AngelsThirstName");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/talentorb");

                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
            }
            else if (enType == ItemCodex.ItemTypes._Special_SilverSkillPointPickup)
            {
                NextItem.SetNameHandle("AngelsThirstName");

                // The silver and gold skill-point entries differ only in their texture. Both use
                // crystal images from the skills GUI folder.
                NextItem.txDisplayImage = Content.Load<Texture2D>("GUI/InGameMenu/Skills/crystal_silver");

                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
            }
            else if (enType == ItemCodex.ItemTypes._Special_GoldSkillPointPickup)
            {
                NextItem.SetNameHandle("AngelsThirstName");

                NextItem.txDisplayImage = Content.Load<Texture2D>("GUI/InGameMenu/Skills/crystal_gold");

                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
            }
            else if (enType == ItemCodex.ItemTypes._Special_TeleportDevice)
            {
                // The teleport device and the teleport plate share everything except their keys
                // and image: KeyItem only, sCategory "Accessory", level 100 and fancyness 3.
                NextItem.SetNameHandle("TeleportationDeviceName");
                NextItem.SetDescHandle("TeleportationDeviceDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/teleportdevice");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.sCategory = "Accessory";
                // iInternalLevel, byFancyness and iValue are only stored by this method and never
                // read here. Their numbers are copied as they stand for each entry.
                NextItem.iInternalLevel = 100;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Special_TeleportPlate)
            {
                // Same shape as the teleport device entry above, with its own name key,
                // description key and texture.
                NextItem.SetNameHandle("TeleportationPlateName");
                NextItem.SetDescHandle("TeleportationPlateDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/teleportplate");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.sCategory = "Accessory";
                NextItem.iInternalLevel = 100;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Special_SlimeRing)
            {
                // This ring carries four flags: KeyItem, GrantToServer, ItemGetWatcher90 and
                // ItemGetNotice. Unlike the teleport entries, no sCategory is set, so that field
                // keeps its default.
                NextItem.SetNameHandle("BellasRingName");
                NextItem.SetDescHandle("BellasRingDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/ring_bellav2");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                // ItemGetWatcher90 and ItemGetNotice are added here as plain flags. This method
                // does not act on them; they are stored for whatever code reads lenCategory.
                NextItem.lenCategory.Add(ItemCategories.ItemGetWatcher90);
                NextItem.lenCategory.Add(ItemCategories.ItemGetNotice);
                NextItem.iInternalLevel = 100;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Special_EternalFlame)
            {
                // The five Halloween quest items, from this one through SeedOfDoubt, follow one
                // pattern. Each has its own name and description key, an image under
                // Items/DropAppearance/Halloween, GrantToServer with KeyItem, level 100 and
                // fancyness 3. None sets sCategory.
                NextItem.SetNameHandle("EternalFlameName");
                NextItem.SetDescHandle("EternalFlameDescription");

                // Only the image path and the keys tell the Halloween entries apart. A new entry
                // of this kind only needs those three strings changed.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Halloween/quest_eternalflame");
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.iInternalLevel = 100;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Special_GhastlyVeil)
            {
                // Same pattern as the eternal flame entry: keys, Halloween image, GrantToServer
                // and KeyItem, level 100, fancyness 3.
                NextItem.SetNameHandle("GhastlyVeilName");
                NextItem.SetDescHandle("GhastlyVeilDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Halloween/quest_ghastlyveil");
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.iInternalLevel = 100;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Special_LastStraw)
            {
                // Same Halloween pattern, with the last-straw keys and image.
                NextItem.SetNameHandle("LastStrawName");
                NextItem.SetDescHandle("LastStrawDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Halloween/quest_laststraw");
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.iInternalLevel = 100;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Special_RootOfEvil)
            {
                // Same Halloween pattern, with the root-of-evil keys and image.
                NextItem.SetNameHandle("RootOfEvilName");
                NextItem.SetDescHandle("RootOfEvilDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Halloween/quest_rootofevil");
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.iInternalLevel = 100;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Special_SeedOfDoubt)
            {
                // Last of the five Halloween quest entries, built the same way.
                NextItem.SetNameHandle("SeedOfDoubtName");
                NextItem.SetDescHandle("SeedOfDoubtDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Halloween/quest_seedofdoubt");
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.iInternalLevel = 100;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Special_GrinchPresentA)
            {
                // The four Grinch presents, A to D, share one name key, one description key, the
                // categories GrantToServer, KeyItem and SpecialEvent, level 100 and fancyness 3.
                // Only the image number (01 to 04) differs, so all four show the same name and
                // description text.
                NextItem.SetNameHandle("GrinchPresentName");
                NextItem.SetDescHandle("GrinchPresentDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Winterland/grinchgift01");
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                // SpecialEvent is added after GrantToServer and KeyItem. The order of adds only
                // matters if lenCategory's type keeps insertion order.
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                NextItem.iInternalLevel = 100;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Special_GrinchPresentB)
            {
                NextItem.SetNameHandle("GrinchPresentName");
                NextItem.SetDescHandle("GrinchPresentDescription");

                // Second Grinch present: identical to A except for the grinchgift02 image.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Winterland/grinchgift02");
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                NextItem.iInternalLevel = 100;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Special_GrinchPresentC)
            {
                NextItem.SetNameHandle("GrinchPresentName");
                NextItem.SetDescHandle("GrinchPresentDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Winterland/grinchgift03");
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                NextItem.iInternalLevel = 100;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Special_GrinchPresentD)
            {
                NextItem.SetNameHandle("GrinchPresentName");
                NextItem.SetDescHandle("GrinchPresentDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Winterland/grinchgift04");
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                NextItem.iInternalLevel = 100;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Special_CoinPurseA)
            {
                // This coin purse sets no name or description key and no literal text. Its name
                // and description are whatever a new ItemDescription holds, unless the furniture
                // pass's generic description applies to its number. "Misc", level 10 and value 40
                // match the arrow entry that follows.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/moneybag");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.sCategory = "Misc";
                NextItem.iInternalLevel = 10;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._Special_OneArrow)
            {
                // The arrow has a name key only, no description key. It is flagged both KeyItem
                // and SpecialEvent.
                NextItem.SetNameHandle("ArrowName");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/arrow");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                NextItem.sCategory = "Misc";
                NextItem.iInternalLevel = 10;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._Special_RoyalJelly)
            {
                // Royal jelly: GrantToServer with KeyItem, level 100 and fancyness 3, the same
                // pattern as the Halloween quest items, but with its image directly under
                // DropAppearance.
                NextItem.SetNameHandle("RoyalJellyName");
                NextItem.SetDescHandle("RoyalJellyDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/royaljelly");
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.iInternalLevel = 100;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Special_BakingSoda)
            {
                // Baking soda has the same values as royal jelly except that GrantToServer is not
                // added; it carries KeyItem only.
                NextItem.SetNameHandle("BakingSodaName");
                NextItem.SetDescHandle("BakingSodaDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/bakingsoda");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.iInternalLevel = 100;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Special_ChestIcon_FlyingFortress)
            {
                // This chest-icon entry sets an image, KeyItem, level 100 and fancyness 3, but no
                // text keys, so any visible text comes only from defaults.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/ChestIcon_FlyingFortress");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.iInternalLevel = 100;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Special_CavelingRelic01)
            {
                // The three Caveling relics share the same pattern: keys numbered 01 to 03, an
                // image under "Mt Bloom", GrantToServer with KeyItem, level 100 and fancyness 3.
                NextItem.SetNameHandle("CavelingRelic01Name");
                NextItem.SetDescHandle("CavelingRelic01Description");

                // The relic images (dice, cards, scammin101) are the only non-key difference
                // between the three relic entries.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Mt Bloom/dice");
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.iInternalLevel = 100;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Special_CavelingRelic02)
            {
                NextItem.SetNameHandle("CavelingRelic02Name");
                NextItem.SetDescHandle("CavelingRelic02Description");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Mt Bloom/cards");
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.iInternalLevel = 100;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Special_CavelingRelic03)
            {
                NextItem.SetNameHandle("CavelingRelic03Name");
                NextItem.SetDescHandle("CavelingRelic03Description");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Mt Bloom/scammin101");
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.iInternalLevel = 100;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Special_RedSlimeCubeToken)
            {
                // The red slime cube token has a name key, an image, GrantToServer and
                // SpecialEvent. It sets no level or fancyness, unlike the other token entries
                // higher up.
                NextItem.SetNameHandle("RedSlimeCubeName");
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/slimecube_red");
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
            }
            else if (enType == ItemCodex.ItemTypes._Special_SlimeStaffDisplay)
            {
                // Only a name key and an image are set. lenCategory keeps whatever a new
                // ItemDescription starts with, plus any furniture categories the range pass adds
                // for this type's number.
                NextItem.SetNameHandle("SlimeStaffName");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/slimestaff_display");
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_FishingRod)
            {
                // Fishing rod: KeyItem only, level 100, fancyness 3. It sets no sCategory, unlike
                // the camera that follows.
                NextItem.SetNameHandle("FishingRodName");
                NextItem.SetDescHandle("FishingRodDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/fishingrod");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.iInternalLevel = 100;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_Camera)
            {
                // The camera and the bird-feed sack are usable key items. Each has KeyItem, Usable
                // and DontRemoveOnUse, sCategory set explicitly to the empty string, level 10 and
                // value 40.
                NextItem.SetNameHandle("CameraName");
                NextItem.SetDescHandle("CameraDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/camera");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.Usable);
                // DontRemoveOnUse is added next to Usable. Every pet lure below carries the same
                // pair, so a usable key item that should stay in the inventory needs both flags.
                NextItem.lenCategory.Add(ItemCategories.DontRemoveOnUse);
                NextItem.sCategory = "";
                NextItem.iInternalLevel = 10;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_BirdFeedSack)
            {
                // Same flags and values as the camera entry, with the bird-feed keys and image
                // from the Arcadia folder.
                NextItem.SetNameHandle("BirdFeedSackName");
                NextItem.SetDescHandle("BirdFeedSackDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/birdfeed");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.Usable);
                NextItem.lenCategory.Add(ItemCategories.DontRemoveOnUse);
                NextItem.sCategory = "";
                NextItem.iInternalLevel = 10;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_GoldenCarrot)
            {
                // Pet-lure pattern: KeyItem, Usable, DontRemoveOnUse, PetLure and KeepInRoguelike,
                // sCategory "PetLure", level 10 and value 40. GoldenCarrot, JuicyApple, CandyCane,
                // GiftBand, GiftBand_Display, BeeTamingFlower, CursedRedApple and
                // VegetableTamingItem follow it exactly. FriedEel leaves out KeepInRoguelike, and
                // WhiteCarrot adds UniqueInShop and has value 2000.
                NextItem.SetNameHandle("GoldenCarrotName");
                NextItem.SetDescHandle("GoldenCarrotDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/petlure_carrot");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.Usable);
                NextItem.lenCategory.Add(ItemCategories.DontRemoveOnUse);
                NextItem.lenCategory.Add(ItemCategories.PetLure);
                // KeepInRoguelike is the last of the five lure flags. Entries built by copying
                // this block must keep it if the item should behave like the other lures.
                NextItem.lenCategory.Add(ItemCategories.KeepInRoguelike);

                NextItem.sCategory = "PetLure";
                NextItem.iInternalLevel = 10;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_JuicyApple)
            {
                NextItem.SetNameHandle("JuicyAppleName");
                NextItem.SetDescHandle("JuicyAppleDescription");

                // Juicy apple: the full pet-lure pattern, with its image in the Arcadia folder.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/petlure_applegreen");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.Usable);
                NextItem.lenCategory.Add(ItemCategories.DontRemoveOnUse);
                NextItem.lenCategory.Add(ItemCategories.PetLure);
                NextItem.lenCategory.Add(ItemCategories.KeepInRoguelike);

                NextItem.sCategory = "PetLure";
                NextItem.iInternalLevel = 10;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_CandyCane)
            {
                NextItem.SetNameHandle("CandyCaneName");
                NextItem.SetDescHandle("CandyCaneDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/petlure_polka");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.Usable);
                NextItem.lenCategory.Add(ItemCategories.DontRemoveOnUse);
                NextItem.lenCategory.Add(ItemCategories.PetLure);
                NextItem.lenCategory.Add(ItemCategories.KeepInRoguelike);

                NextItem.sCategory = "PetLure";
                NextItem.iInternalLevel = 10;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_GiftBand)
            {
                // Gift band: the full pet-lure pattern, with its image in the Winterland folder.
                NextItem.SetNameHandle("GiftBandName");
                NextItem.SetDescHandle("GiftBandDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Winterland/giftband");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.Usable);
                NextItem.lenCategory.Add(ItemCategories.DontRemoveOnUse);
                NextItem.lenCategory.Add(ItemCategories.PetLure);
                NextItem.lenCategory.Add(ItemCategories.KeepInRoguelike);

                NextItem.sCategory = "PetLure";
                NextItem.iInternalLevel = 10;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_GiftBand_Display)
            {
                // This display variant reuses the gift band's name and description keys and every
                // flag and value. It differs only in its texture, giftband_pet.
                NextItem.SetNameHandle("GiftBandName");
                NextItem.SetDescHandle("GiftBandDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Winterland/giftband_pet");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.Usable);
                NextItem.lenCategory.Add(ItemCategories.DontRemoveOnUse);
                NextItem.lenCategory.Add(ItemCategories.PetLure);
                NextItem.lenCategory.Add(ItemCategories.KeepInRoguelike);

                NextItem.sCategory = "PetLure";
                NextItem.iInternalLevel = 10;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_BeeTamingFlower)
            {
                // The bee-taming flower's name and description keys do not follow its enum name;
                // the "LovelyFlower" keys are what the text pass looks up.
                NextItem.SetNameHandle("LovelyFlowerName");
                NextItem.SetDescHandle("LovelyFlowerDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/Taming_Bee");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.Usable);
                NextItem.lenCategory.Add(ItemCategories.DontRemoveOnUse);
                NextItem.lenCategory.Add(ItemCategories.PetLure);
                NextItem.lenCategory.Add(ItemCategories.KeepInRoguelike);

                NextItem.sCategory = "PetLure";
                NextItem.iInternalLevel = 10;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_FriedEel)
            {
                // Fried eel has KeyItem, Usable, DontRemoveOnUse and PetLure, but no
                // KeepInRoguelike, which sets it apart from the other lures in this group.
                NextItem.SetNameHandle("FriedEelName");
                NextItem.SetDescHandle("FriedEelDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Winterland/friedeel");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.Usable);
                NextItem.lenCategory.Add(ItemCategories.DontRemoveOnUse);
                // PetLure is the last flag added for this entry, so its category set ends here.
                NextItem.lenCategory.Add(ItemCategories.PetLure);

                NextItem.sCategory = "PetLure";
                NextItem.iInternalLevel = 10;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_CursedRedApple)
            {
                NextItem.SetNameHandle("CursedRedAppleName");
                NextItem.SetDescHandle("CursedRedAppleDescription");

                // Cursed red apple: the full pet-lure pattern, with its image directly under
                // DropAppearance.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/petlure_apple");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.Usable);
                NextItem.lenCategory.Add(ItemCategories.DontRemoveOnUse);
                NextItem.lenCategory.Add(ItemCategories.PetLure);
                NextItem.lenCategory.Add(ItemCategories.KeepInRoguelike);

                NextItem.sCategory = "PetLure";
                NextItem.iInternalLevel = 10;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_WhiteCarrot)
            {
                // White carrot is the one lure with UniqueInShop, and it has value 2000 instead of
                // 40. All other lure flags, sCategory "PetLure" and level 10 match the pattern.
                NextItem.SetNameHandle("WhiteCarrotName");
                NextItem.SetDescHandle("WhiteCarrotDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/petlure_carrotwhite");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.Usable);
                NextItem.lenCategory.Add(ItemCategories.DontRemoveOnUse);
                NextItem.lenCategory.Add(ItemCategories.PetLure);
                NextItem.lenCategory.Add(ItemCategories.KeepInRoguelike);
                NextItem.lenCategory.Add(ItemCategories.UniqueInShop);

                NextItem.sCategory = "PetLure";
                NextItem.iInternalLevel = 10;
                // Value 2000 here, against 40 for every other pet lure.
                NextItem.iValue = 2000;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_VegetableTamingItem)
            {
                // The vegetable taming item uses the "FreshWater" keys and a Desert-folder image,
                // with the full pet-lure pattern.
                NextItem.SetNameHandle("FreshWaterName");
                NextItem.SetDescHandle("FreshWaterDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Desert/watertaming");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.Usable);
                NextItem.lenCategory.Add(ItemCategories.DontRemoveOnUse);
                NextItem.lenCategory.Add(ItemCategories.PetLure);
                NextItem.lenCategory.Add(ItemCategories.KeepInRoguelike);

                NextItem.sCategory = "PetLure";
                NextItem.iInternalLevel = 10;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_Quiver)
            {
                // The quiver and the key share KeyItem, sCategory "Misc", level 20 and value 40.
                NextItem.SetNameHandle("ArrowQuiverName");
                NextItem.SetDescHandle("ArrowQuiverDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/quiver");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "Misc";
                NextItem.iInternalLevel = 20;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_Key)
            {
                // This branch puts literal English text in both sFullName and sDescription and
                // sets no keys. The text pass only replaces those fields when a key is non-empty,
                // so these strings reach the caller as written.
                NextItem.sFullName = "Key";
                // Because this text is literal, it does not go through CAS.GetLibraryText like the
                // keyed entries do.
                NextItem.sDescription = "Given to you as a reward for dominating Robin's archery game! Increases max arrows by 5.";

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/key");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "Misc";
                NextItem.iInternalLevel = 20;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_FFAmulet)
            {
                // The ancient amulet, gauntlet, crown, Braazlet and sword entries share KeyItem,
                // "Misc", level 20 and value 40. The last three also add SpecialEvent.
                NextItem.SetNameHandle("AncientAmuletName");
                NextItem.SetDescHandle("AncientAmuletDescription");

                // The amulet's image is taken from a boss sprite folder rather than
                // DropAppearance. Any loadable Texture2D asset name works here.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Sprites/Monster/Bosses/Gundam/Amulet");

                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "Misc";
                NextItem.iInternalLevel = 20;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_STGauntlet)
            {
                // Ancient gauntlet: KeyItem only, with its image under "Temple of Seasons".
                NextItem.SetNameHandle("AncientGauntletName");
                NextItem.SetDescHandle("AncientGauntletDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Temple of Seasons/gauntlet");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "Misc";
                NextItem.iInternalLevel = 20;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_ZhamlaCrown)
            {
                // Ancient crown: KeyItem plus SpecialEvent, and the Tai Ming zhamlacrown image.
                NextItem.SetNameHandle("AncientCrownName");
                NextItem.SetDescHandle("AncientCrownDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Tai Ming/zhamlacrown");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                // SpecialEvent here and on the two entries that follow is the only flag difference
                // from the amulet and gauntlet entries.
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);

                NextItem.sCategory = "Misc";
                NextItem.iInternalLevel = 20;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_ZhamlaBraazlet)
            {
                NextItem.SetNameHandle("BraazletName");
                NextItem.SetDescHandle("BraazletDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Tai Ming/bracelet");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);

                NextItem.sCategory = "Misc";
                NextItem.iInternalLevel = 20;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_ZhamlaSword)
            {
                // This sword entry uses the same name and description keys as the ancient crown
                // entry above, so both show the same text. They differ only in their image.
                NextItem.SetNameHandle("AncientCrownName");
                NextItem.SetDescHandle("AncientCrownDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Tai Ming/sword");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);

                NextItem.sCategory = "Misc";
                NextItem.iInternalLevel = 20;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_SantaCookie)
            {
                // The Yuletide cookie and the windback truffle entries are KeyItem, "Misc", level
                // 20 and value 40, with Winterland images.
                NextItem.SetNameHandle("YuletideCookieName");
                NextItem.SetDescHandle("YuletideCookieDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Winterland/santacookie");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "Misc";
                NextItem.iInternalLevel = 20;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_MiniSantaTruffles)
            {
                // The "WindbackTruffle" keys are what the text pass resolves for this type,
                // whatever the enum member is called.
                NextItem.SetNameHandle("WindbackTruffleName");
                NextItem.SetDescHandle("WindbackTruffleDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Winterland/santabonbon");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "Misc";
                NextItem.iInternalLevel = 20;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_RoguelikeEssence)
            {
                // The essence, lots-of-honey, Caveling key and Caveling flute entries share
                // KeyItem, "Misc", level 1000 and value 40.
                NextItem.SetNameHandle("EssenceName");
                NextItem.SetDescHandle("EssenceDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/essence");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "Misc";
                // Level 1000 is the highest iInternalLevel set in this method. It is shared by
                // these four entries, the catalysts, the 300-watcher items and several map and
                // reward entries.
                NextItem.iInternalLevel = 1000;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_LotsOfHoney)
            {
                // Lots of honey: the level-1000 "Misc" pattern, with the honeys image.
                NextItem.SetNameHandle("LotsOfHoneyName");
                NextItem.SetDescHandle("LotsOfHoneyDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/honeys");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "Misc";
                NextItem.iInternalLevel = 1000;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_CavelingKey)
            {
                // Caveling key: same values as the essence entry, with the "ShinyKey" keys and a
                // Mt Bloom image.
                NextItem.SetNameHandle("ShinyKeyName");
                NextItem.SetDescHandle("ShinyKeyDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Mt Bloom/key");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "Misc";
                NextItem.iInternalLevel = 1000;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_CavelingFlute)
            {
                // Caveling flute: same values as the essence entry, with its own keys and a Mt
                // Bloom image.
                NextItem.SetNameHandle("CavelingFluteName");
                NextItem.SetDescHandle("CavelingFluteDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Mt Bloom/flute");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "Misc";
                NextItem.iInternalLevel = 1000;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_StevesFathersPickaxe)
            {
                // The pickaxe has no KeyItem flag. Instead it has NoDropNoTrade, ItemGetWatcher90
                // and ItemGetNotice. It starts a run of entries with sCategory "Weapon: One
                // Handed", level 50 and value 1, with fancyness 2 or 3 depending on the entry.
                NextItem.SetNameHandle("StevesPickaxeName");
                NextItem.SetDescHandle("StevesPickaxeDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Mt Bloom/weapon_pickaxe");
                // ItemGetWatcher90 and ItemGetNotice together appear here and on the slime ring.
                // The Tai Ming residence key and the monkey key below carry only the watcher flag.
                NextItem.lenCategory.Add(ItemCategories.NoDropNoTrade);
                NextItem.lenCategory.Add(ItemCategories.ItemGetWatcher90);
                NextItem.lenCategory.Add(ItemCategories.ItemGetNotice);

                NextItem.sCategory = "Weapon: One Handed";
                NextItem.iInternalLevel = 50;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_TaiMingResidenceKey)
            {
                // Residence key: NoDropNoTrade, ItemGetWatcher90, GrantToServer and SpecialEvent,
                // and no KeyItem flag.
                NextItem.SetNameHandle("ResidenceKeyName");
                NextItem.SetDescHandle("ResidenceKeyDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Tai Ming/fancykey");
                // NoDropNoTrade comes first in this entry's categories, but order does not change
                // which flags are present.
                NextItem.lenCategory.Add(ItemCategories.NoDropNoTrade);
                NextItem.lenCategory.Add(ItemCategories.ItemGetWatcher90);
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);

                NextItem.sCategory = "Weapon: One Handed";
                NextItem.iInternalLevel = 50;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_PuzzleWorldMonkeyKey)
            {
                // The monkey key reuses the residence key's name and description keys, so both
                // show the same text. Its flags and values are the same as the residence key's.
                NextItem.SetNameHandle("ResidenceKeyName");
                NextItem.SetDescHandle("ResidenceKeyDescription");

                // Its image is loaded from a background-scenery folder (Bkg/...) rather than an
                // item folder.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Bkg/Zone016_TimeTemple/Zone02_PuzzleCave/monkeykey");
                NextItem.lenCategory.Add(ItemCategories.NoDropNoTrade);
                NextItem.lenCategory.Add(ItemCategories.ItemGetWatcher90);
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);

                NextItem.sCategory = "Weapon: One Handed";
                NextItem.iInternalLevel = 50;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_MikiBall)
            {
                // The Miki ball carries KeyItem and NoDropNoTrade, with the "Weapon: One Handed",
                // level 50, fancyness 2 and value 1 set.
                NextItem.SetNameHandle("MikiBallName");
                NextItem.SetDescHandle("MikiBallDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Tai Ming/mikiball");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.NoDropNoTrade);

                NextItem.sCategory = "Weapon: One Handed";
                NextItem.iInternalLevel = 50;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }

            else if (enType == ItemCodex.ItemTypes._KeyItem_MikiBall_Cursed)
            {
                // The cursed Miki ball shares the name key and image of the plain one but has its
                // own description key.
                NextItem.SetNameHandle("MikiBallName");
                NextItem.SetDescHandle("MikiBallCursedDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Tai Ming/mikiball");
                NextItem.lenCategory.Add(ItemCategories.NoDropNoTrade);
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                // This entry marks itself as Furniture and Furniture_Decoration inside its own
                // branch. It does not depend on the ID-range furniture pass at the end, which adds
                // categories only by number.
                NextItem.lenCategory.Add(ItemCategories.Furniture);
                NextItem.lenCategory.Add(ItemCategories.Furniture_Decoration);

                NextItem.sCategory = "Weapon: One Handed";
                NextItem.iInternalLevel = 50;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_PlayerHomeKey)
            {
                // The player home key and the timeshift crystal use fancyness 3, where the nearby
                // weapon-category entries use 2. Otherwise they match: NoDropNoTrade, KeyItem,
                // level 50 and value 1.
                NextItem.SetNameHandle("PlayerHouseKeyName");
                NextItem.SetDescHandle("PlayerHouseKeyDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Tai Ming/fancykey");
                NextItem.lenCategory.Add(ItemCategories.NoDropNoTrade);
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "Weapon: One Handed";
                NextItem.iInternalLevel = 50;
                NextItem.byFancyness = 3;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_TimeshiftCrystal)
            {
                // Timeshift crystal: same values as the player home key, with an Arcadia image.
                NextItem.SetNameHandle("TimeshiftCrystalName");
                NextItem.SetDescHandle("TimeshiftCrystalDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/timecrystal");
                NextItem.lenCategory.Add(ItemCategories.NoDropNoTrade);
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "Weapon: One Handed";
                NextItem.iInternalLevel = 50;
                NextItem.byFancyness = 3;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_Lumber)
            {
                // Lumber is tagged Furniture but with no furniture subtype, and it has no KeyItem
                // flag or sCategory. Level 50, fancyness 3 and value 1 are set.
                NextItem.SetNameHandle("Housing_LumberName");
                NextItem.SetDescHandle("Housing_LumberDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Furniture/lumber");
                NextItem.lenCategory.Add(ItemCategories.NoDropNoTrade);
                // Only the generic Furniture flag is added. Unless the type's number falls in one
                // of the furniture ID ranges, no subtype such as Furniture_Decoration is added
                // later.
                NextItem.lenCategory.Add(ItemCategories.Furniture);

                NextItem.iInternalLevel = 50;
                NextItem.byFancyness = 3;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_CrystalChisel)
            {
                // The crystal chisel adds the Misc category flag on top of NoDropNoTrade and
                // KeyItem. That flag is separate from the sCategory string.
                NextItem.SetNameHandle("CrystalChiselName");
                NextItem.SetDescHandle("CrystalChiselDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Mt Bloom/crystalchisel");
                NextItem.lenCategory.Add(ItemCategories.NoDropNoTrade);
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                // ItemCategories.Misc is a flag in lenCategory. It is not the same as the "Misc"
                // text that other entries put in sCategory.
                NextItem.lenCategory.Add(ItemCategories.Misc);

                NextItem.sCategory = "Weapon: One Handed";
                NextItem.iInternalLevel = 50;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_TranslationTome)
            {
                // From the translation tome onward, many Desert entries set sCategory to the empty
                // string, level 60 and value 40, and add KeyItem with or without GrantToServer.
                NextItem.SetNameHandle("TranslationTomeName");
                NextItem.SetDescHandle("TranslationTomeDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Desert/translationtome");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_PennAutograph)
            {
                // The autograph adds GhostGift next to KeyItem, which the other Desert entries do
                // not.
                NextItem.SetNameHandle("AutographName");
                NextItem.SetDescHandle("AutographDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Desert/autograph");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                // GhostGift also appears on most Ghost Ship items and on Charlotte's pendant
                // further down.
                NextItem.lenCategory.Add(ItemCategories.GhostGift);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_KnotsHat)
            {
                NextItem.SetNameHandle("KnotsHatName");
                NextItem.SetDescHandle("KnotsHatDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Desert/sailorhat");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_StatueHairOrnament)
            {
                NextItem.SetNameHandle("HairOrnamentName");
                NextItem.SetDescHandle("HairOrnamentDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Desert/hairpiece_ancientstatue");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                
                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_KingweedRoot)
            {
                // The Kingweed root, sunscreen, ice cream, red sun ruby, cat locket and the three
                // archaeology finds all add GrantToServer to KeyItem, with the Desert values
                // (empty sCategory, level 60, value 40).
                NextItem.SetNameHandle("KingweedRootName");
                NextItem.SetDescHandle("KingweedRootDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Desert/kingweedroot");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                // GrantToServer is added after KeyItem, as in the other Desert entries that carry
                // it.
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_KatarinaSunscreen)
            {
                NextItem.SetNameHandle("SuperSunscreenName");
                NextItem.SetDescHandle("SuperSunscreenDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Desert/sunscreen");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_MalletIceCream)
            {
                NextItem.SetNameHandle("MalletsIceCreamName");
                NextItem.SetDescHandle("MalletsIceCreamDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Desert/icecream");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_RedSunRuby)
            {
                // The red sun ruby is the only Desert entry here that also carries SpecialEvent.
                NextItem.SetNameHandle("RedSunName");
                NextItem.SetDescHandle("RedSunDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Desert/redgem");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_CatLocket)
            {
                // The cat locket adds ItemGetWatcher90 on top of KeyItem and GrantToServer.
                NextItem.SetNameHandle("CatLocketName");
                NextItem.SetDescHandle("CatLocketDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Desert/locket");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                // The watcher flag here is not paired with ItemGetNotice, unlike the slime ring
                // and the pickaxe.
                NextItem.lenCategory.Add(ItemCategories.ItemGetWatcher90);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_FinderStuff_Comb)
            {
                // The comb, fork and plate-shard entries are identical apart from their keys and
                // archaeology images.
                NextItem.SetNameHandle("AncientCombName");
                NextItem.SetDescHandle("AncientCombDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Desert/archaeology_comb");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_FinderStuff_Fork)
            {
                NextItem.SetNameHandle("AncientForkName");
                NextItem.SetDescHandle("AncientForkDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Desert/archaeology_fork");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_FinderStuff_PlateShard)
            {
                NextItem.SetNameHandle("AncientPlateShardName");
                NextItem.SetDescHandle("AncientPlateShardDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Desert/archaeology_plate");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }

            else if (enType == ItemCodex.ItemTypes._Special_EmblemOfValor)
            {
                // The emblems of valor and faith carry only NoDropNoTrade. The emblem of loyalty
                // and the untainted crown add GrantToServer and SpecialEvent. All four use
                // "Weapon: One Handed", level 50, fancyness 2 and value 1.
                NextItem.SetNameHandle("EmblemOfValorName");
                NextItem.SetDescHandle("EmblemOfValorDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Tai Ming/emblemofvalor");
                NextItem.lenCategory.Add(ItemCategories.NoDropNoTrade);

                NextItem.sCategory = "Weapon: One Handed";
                NextItem.iInternalLevel = 50;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._Special_EmblemOfFaith)
            {
                NextItem.SetNameHandle("EmblemOfFaithName");
                NextItem.SetDescHandle("EmblemOfFaithDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Tai Ming/emblemoffaith");
                NextItem.lenCategory.Add(ItemCategories.NoDropNoTrade);

                NextItem.sCategory = "Weapon: One Handed";
                NextItem.iInternalLevel = 50;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._Special_EmblemOfLoyalty)
            {
                NextItem.SetNameHandle("EmblemOfLoyaltyName");
                NextItem.SetDescHandle("EmblemOfLoyaltyDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Tai Ming/emblemofloyalty");
                NextItem.lenCategory.Add(ItemCategories.NoDropNoTrade);
                // GrantToServer and SpecialEvent are what set this emblem apart from the two
                // before it.
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);

                NextItem.sCategory = "Weapon: One Handed";
                NextItem.iInternalLevel = 50;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._Special_ZhamlasCrown_Untainted)
            {
                // The untainted crown uses the same categories and values as the emblem of
                // loyalty, with its own keys and the Tai Ming crown image.
                NextItem.SetNameHandle("ZhamlasCrownName");
                NextItem.SetDescHandle("ZhamlasCrownDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Tai Ming/crown");
                NextItem.lenCategory.Add(ItemCategories.NoDropNoTrade);
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);

                NextItem.sCategory = "Weapon: One Handed";
                NextItem.iInternalLevel = 50;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._Special_TaiMingBottle)
            {
                // The empty bottle and the thousand-year ale carry only NoDropNoTrade and the
                // "Weapon: One Handed", level 50, fancyness 2, value 1 set. Only their keys and
                // the bottleA or bottleB images differ.
                NextItem.SetNameHandle("TaiMingEmptyBottleName");
                NextItem.SetDescHandle("TaiMingEmptyBottleDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Tai Ming/bottleA");
                NextItem.lenCategory.Add(ItemCategories.NoDropNoTrade);

                NextItem.sCategory = "Weapon: One Handed";
                NextItem.iInternalLevel = 50;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._Special_ThousandYearAle)
            {
                NextItem.SetNameHandle("ThousandYearAleName");
                NextItem.SetDescHandle("ThousandYearAleDescription");

                // The ale uses the bottleB texture; the empty bottle above uses bottleA.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Tai Ming/bottleB");
                NextItem.lenCategory.Add(ItemCategories.NoDropNoTrade);

                NextItem.sCategory = "Weapon: One Handed";
                NextItem.iInternalLevel = 50;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }

            else if (enType == ItemCodex.ItemTypes._KeyItem_Gunpowder)
            {
                // The Ghost Ship run, from gunpowder to aged rum, uses fancyness 2 and value 1
                // with no sCategory. Level is 60 up to Deceit and 70 from TwiSight on. Every entry
                // except gunpowder, the ship key and TwiSight adds GhostGift.
                NextItem.SetNameHandle("GunpowderName");
                NextItem.SetDescHandle("GunpowderDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Ghost Ship/gunpowder");
                // Gunpowder carries KeyItem only, with no GhostGift flag.
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.iInternalLevel = 60;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_GhostShipKey)
            {
                NextItem.SetNameHandle("GhostShipKeyName");
                NextItem.SetDescHandle("GhostShipKeyDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Ghost Ship/skeletonkey");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.iInternalLevel = 60;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_SheetMusic)
            {
                NextItem.SetNameHandle("SheetMusicName");
                NextItem.SetDescHandle("SheetMusicDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Ghost Ship/sheetmusic");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                // GhostGift is added here and on the following Ghost Ship entries, except the ship
                // key and TwiSight.
                NextItem.lenCategory.Add(ItemCategories.GhostGift);

                NextItem.iInternalLevel = 60;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_BouncerTShirt)
            {
                NextItem.SetNameHandle("BouncerTShirtName");
                NextItem.SetDescHandle("BouncerTShirtDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Ghost Ship/tshirt");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GhostGift);

                NextItem.iInternalLevel = 60;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_BarbackCleaningRag)
            {
                NextItem.SetNameHandle("CleaningRagName");
                NextItem.SetDescHandle("CleaningRagDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Ghost Ship/cleaningrag");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GhostGift);

                NextItem.iInternalLevel = 60;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_Psychosis_Obsession)
            {
                NextItem.SetNameHandle("ObsessionName");
                NextItem.SetDescHandle("ObsessionDescription");

                // The three "Psychosis" entries take their images from the top of DropAppearance
                // (kortsnurr, WoodenShield, WoodenSword) rather than the Ghost Ship folder. Flags
                // and values match the other level-60 Ghost Ship entries.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/kortsnurr");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GhostGift);

                NextItem.iInternalLevel = 60;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_Psychosis_Expectations)
            {
                NextItem.SetNameHandle("ExpectationsName");
                NextItem.SetDescHandle("ExpectationsDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/WoodenShield");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GhostGift);

                NextItem.iInternalLevel = 60;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_Psychosis_Deceit)
            {
                NextItem.SetNameHandle("DeceitName");
                NextItem.SetDescHandle("DeceitDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/WoodenSword");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GhostGift);

                NextItem.iInternalLevel = 60;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_TwiSight)
            {
                // TwiSight is the first level-70 entry and carries KeyItem only.
                NextItem.SetNameHandle("TwiSightName");
                NextItem.SetDescHandle("TwiSightDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Ghost Ship/twisight");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                // Level 70 continues through the aged rum and the fertilizer entries.
                NextItem.iInternalLevel = 70;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_DrBorisBook)
            {
                NextItem.SetNameHandle("DustyOldBookName");
                NextItem.SetDescHandle("DustyOldBookDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Ghost Ship/oldbook");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GhostGift);

                NextItem.iInternalLevel = 70;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_DivaMirror)
            {
                NextItem.SetNameHandle("DivaMirrorName");
                NextItem.SetDescHandle("DivaMirrorDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Ghost Ship/mirror");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GhostGift);

                NextItem.iInternalLevel = 70;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_TanniesTicket)
            {
                NextItem.SetNameHandle("BoatTicketName");
                NextItem.SetDescHandle("BoatTicketDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Ghost Ship/boatticket");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GhostGift);

                NextItem.iInternalLevel = 70;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_BrulesHead)
            {
                NextItem.SetNameHandle("BrulesHeadName");
                NextItem.SetDescHandle("BrulesHeadDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Ghost Ship/brulehead");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GhostGift);

                NextItem.iInternalLevel = 70;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_AgedRum)
            {
                NextItem.SetNameHandle("AgedRumName");
                NextItem.SetDescHandle("AgedRumDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Ghost Ship/rum");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GhostGift);

                NextItem.iInternalLevel = 70;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_Fertilizer)
            {
                // The fertilizer uses the level-70 values but carries only KeyItem, and its image
                // sits directly under DropAppearance.
                NextItem.SetNameHandle("FertilizerName");
                NextItem.SetDescHandle("FertilizerDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/fertilizer");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.iInternalLevel = 70;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if ((int)enType >= 180066 && (int)enType <= 180073)
            {
                // The range 180066 to 180073, inclusive, covers eight type numbers. The key and
                // image names come from the enum member's name with the prefix
                // "_KeyItem_BigButterfly_" removed. A member named _KeyItem_BigButterfly_X gives
                // the part "X", the name key "BigButterflyXName" and the image
                // "Items/DropAppearance/bigbutterfly_X". Renaming a member changes both lookups. A
                // number with no enum member gives its digits from ToString, which Replace leaves
                // as they are.
                string sPart = enType.ToString().Replace("_KeyItem_BigButterfly_", "");
                NextItem.SetNameHandle("BigButterfly" + sPart + "Name");
                // All eight butterflies share one description key; only the name key and the image
                // vary by the name part.
                NextItem.SetDescHandle("BigButterflyDescription");

                // The asset name is built at run time, so a missing texture for any part only
                // shows up as a ContentLoadException when that type is first requested.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/bigbutterfly_" + sPart);
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.iInternalLevel = 50;
                NextItem.byFancyness = 2;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_GenericIceCream)
            {
                // This generic ice cream loads the same Desert icecream texture as the Mallet ice
                // cream entry. Through the ContentManager's cache, both get the same Texture2D
                // instance.
                NextItem.SetNameHandle("IceCreamName");
                NextItem.SetDescHandle("IceCreamDescription");

                // Same asset name as the Mallet entry, so no second texture is created.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Desert/icecream");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_DeviousToaster)
            {
                // The devious toaster tags itself Furniture and Furniture_Decoration directly,
                // like the cursed Miki ball. It uses level 30 and value 40.
                NextItem.SetNameHandle("DeviousToasterName");
                NextItem.SetDescHandle("DeviousToasterDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/devioustoaster");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                // These furniture flags come from the branch itself, whatever the type's number.
                // The range pass at the end may add more to the same collection.
                NextItem.lenCategory.Add(ItemCategories.Furniture);
                NextItem.lenCategory.Add(ItemCategories.Furniture_Decoration);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 30;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_Leafcifer)
            {
                // Leafcifer and the super salad leaf follow the Desert pattern with GrantToServer;
                // the salad leaf also adds SpecialEvent.
                NextItem.SetNameHandle("LeafciferName");
                NextItem.SetDescHandle("LeafciferDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/leafcifer");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_SuperSaladLeaf)
            {
                NextItem.SetNameHandle("SuperSaladLeafName");
                NextItem.SetDescHandle("SuperSaladLeafDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/supersalad");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GrantToServer);
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_DesertRose)
            {
                // The desert rose, eacorn, gilded flasks, ghost trap and Charlotte's letter carry
                // only KeyItem, with an empty sCategory, level 60 and value 40.
                NextItem.SetNameHandle("DesertRoseName");
                NextItem.SetDescHandle("DesertRoseDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/desertrose");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_Eacorn)
            {
                NextItem.SetNameHandle("EacornName");
                NextItem.SetDescHandle("EacornDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/eacorn");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_GildedFlasks)
            {
                NextItem.SetNameHandle("EacornName");
                NextItem.SetDescHandle("EacornDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Potion_Emptygold");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_GhostTrap)
            {
                // The ghost trap and the pine ghost trap share the "GhostTrapName" key but have
                // their own description keys and images.
                NextItem.SetNameHandle("GhostTrapName");
                NextItem.SetDescHandle("GhostTrapDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/ghostcapture");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_GhostTrapPine)
            {
                // The pine variant reuses the ghost trap's name key, so both show the same name.
                // The description key and the "GhostTrap" texture differ.
                NextItem.SetNameHandle("GhostTrapName");
                NextItem.SetDescHandle("GhostTrapPineDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/GhostTrap");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_CharlottesLetter)
            {
                // Charlotte's letter and pendant both use level 60 and value 40. Only the pendant
                // adds GhostGift.
                NextItem.SetNameHandle("CharlottesLetterName");
                NextItem.SetDescHandle("CharlottesLetterDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/momsletter");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_CharlottesPendant)
            {
                // GhostGift is added for the pendant; the letter above carries KeyItem only.
                NextItem.SetNameHandle("CharlottesPendantName");
                NextItem.SetDescHandle("CharlottesPendantDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/ancelottebow");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.GhostGift);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 60;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_CatalystOfAwakening)
            {
                // The three catalysts (awakening, mortality, power) share KeyItem, an empty
                // sCategory, level 1000 and value 1, each with its own keys and Arcadia image.
                NextItem.SetNameHandle("CatalystOfAwakeningName");
                NextItem.SetDescHandle("CatalystOfAwakeningDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/catalystofawakening");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 1000;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_CatalystOfMortality)
            {
                NextItem.SetNameHandle("CatalystOfMortalityName");
                NextItem.SetDescHandle("CatalystOfMortalityDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/catalystofmortality");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 1000;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_CatalystOfPower)
            {
                NextItem.SetNameHandle("CatalystOfPowerName");
                NextItem.SetDescHandle("CatalystOfPowerDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/catalystofpower");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);

                NextItem.sCategory = "";
                NextItem.iInternalLevel = 1000;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_PennWryteFinale_Duty)
            {
                // The three Penn Wryte finale books share one name key and one description key, so
                // all three show the same text. They differ only in their book texture (book04,
                // book10, book01).
                NextItem.SetNameHandle("PennWryteBookName");
                NextItem.SetDescHandle("PennWryteBookDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/book04");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                // These books are Usable but do not carry DontRemoveOnUse, unlike the camera and
                // the pet lures.
                NextItem.lenCategory.Add(ItemCategories.Usable);

                NextItem.iInternalLevel = 60;
                NextItem.byFancyness = 3;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_PennWryteFinale_Love)
            {
                NextItem.SetNameHandle("PennWryteBookName");
                NextItem.SetDescHandle("PennWryteBookDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/book10");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.Usable);

                NextItem.iInternalLevel = 60;
                NextItem.byFancyness = 3;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_PennWryteFinale_Power)
            {
                NextItem.SetNameHandle("PennWryteBookName");
                NextItem.SetDescHandle("PennWryteBookDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/book01");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.Usable);

                NextItem.iInternalLevel = 60;
                NextItem.byFancyness = 3;
                NextItem.iValue = 1;
            }
            else if (enType == ItemCodex.ItemTypes._Special_CarpenterHammer)
            {
                // The carpenter hammer, stonecutter materials, giant slime essence and Bloomo seed
                // share KeyItem, ItemGetWatcher300, ItemGetNotice, level 1000, fancyness 3 and
                // value 40.
                NextItem.SetNameHandle("CarpenterHammerName");
                NextItem.SetDescHandle("CarpenterHammerDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/misc_carpenterhammer");

                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                // ItemGetWatcher300 is a different flag from the ItemGetWatcher90 used on the
                // ring, pickaxe and keys.
                NextItem.lenCategory.Add(ItemCategories.ItemGetWatcher300);
                NextItem.lenCategory.Add(ItemCategories.ItemGetNotice);
                NextItem.iInternalLevel = 1000;
                NextItem.byFancyness = 3;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._Special_StonecutterMaterials)
            {
                NextItem.SetNameHandle("StoneCutterMaterialsName");
                NextItem.SetDescHandle("StoneCutterMaterialsDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/misc_statuematerial");

                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.ItemGetWatcher300);
                NextItem.lenCategory.Add(ItemCategories.ItemGetNotice);
                NextItem.iInternalLevel = 1000;
                NextItem.byFancyness = 3;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._Special_GiantSlimeEssence)
            {
                // Giant slime essence: the same 300-watcher pattern as the hammer, with its own
                // keys and image.
                NextItem.SetNameHandle("GiantEssenceName");
                NextItem.SetDescHandle("GiantEssenceDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/misc_slimeessence");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.ItemGetWatcher300);
                NextItem.lenCategory.Add(ItemCategories.ItemGetNotice);
                NextItem.iInternalLevel = 1000;
                NextItem.byFancyness = 3;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._Special_BloomoSeed)
            {
                NextItem.SetNameHandle("BloomoSeedName");
                NextItem.SetDescHandle("BloomoSeedDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Seeds/seed_bloomo");

                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.ItemGetWatcher300);
                NextItem.lenCategory.Add(ItemCategories.ItemGetNotice);
                NextItem.iInternalLevel = 1000;
                NextItem.byFancyness = 3;
                NextItem.iValue = 40;
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_LifeInsuranceStep1)
            {
                // The four life-insurance steps set only an image and KeyItem. They have no keys,
                // so their text is the default of a new ItemDescription.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/lifeinsurance01");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_LifeInsuranceStep2)
            {
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/lifeinsurance02");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_LifeInsuranceStep3)
            {
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/lifeinsurance03");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
            }
            else if (enType == ItemCodex.ItemTypes._KeyItem_LifeInsuranceStep4)
            {
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/lifeinsurance04");
                NextItem.lenCategory.Add(ItemCategories.KeyItem);
            }
            else if (enType == ItemCodex.ItemTypes._Special_LurifixReward01)
            {
                // The three Lurifix rewards, the Timekeeper crown and the chicken set nothing but
                // an image. lenCategory stays empty unless the range pass adds to it.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Mt Bloom/lurifix_sword");
            }
            else if (enType == ItemCodex.ItemTypes._Special_LurifixReward02)
            {
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Mt Bloom/lurifix_boots");
            }
            else if (enType == ItemCodex.ItemTypes._Special_LurifixReward03)
            {
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Mt Bloom/lurifix_emblem");
            }
            else if (enType == ItemCodex.ItemTypes._Special_TimekeeperCrown)
            {
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Mt Bloom/crown");
            }
            else if (enType == ItemCodex.ItemTypes._Special_Chicken)
            {
                // Image only, like the Lurifix reward entries above.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Mt Bloom/chicken");
            }
            else if (enType == ItemCodex.ItemTypes._ArcadiaBlessings_GoldSkillPoint)
            {
                // The five Arcadia blessing tokens share the literal name "Treasure Token",
                // SpecialEvent, "Accessory", level 18 and fancyness 3. They differ only in their
                // image.
                NextItem.sFullName = "Treasure Token";
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/goldskillpoint");
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                NextItem.sCategory = "Accessory";
                NextItem.iInternalLevel = 18;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._ArcadiaBlessings_Heal)
            {
                NextItem.sFullName = "Treasure Token";
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/healthorb");
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                NextItem.sCategory = "Accessory";
                NextItem.iInternalLevel = 18;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._ArcadiaBlessings_Level)
            {
                NextItem.sFullName = "Treasure Token";
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/lvlup");
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                NextItem.sCategory = "Accessory";
                NextItem.iInternalLevel = 18;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._ArcadiaBlessings_ThreeTalents)
            {
                NextItem.sFullName = "Treasure Token";
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/talentorbtrio");
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                NextItem.sCategory = "Accessory";
                NextItem.iInternalLevel = 18;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._ArcadiaBlessings_TonsOfGold)
            {
                NextItem.sFullName = "Treasure Token";
                // This blessing reuses the moneybag texture of the coin purse entry.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/moneybag");
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                NextItem.sCategory = "Accessory";
                NextItem.iInternalLevel = 18;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._ChaosModeUpgrade_HPUp)
            {
                // The six chaos-mode upgrades share the literal token name, SpecialEvent,
                // "Accessory", level 18 and fancyness 3. They add iValue 1000, which the blessing
                // tokens do not set.
                NextItem.sFullName = "Treasure Token";
                // Most chaos-mode images come from the talent icons in the skills GUI. The
                // talent-points one uses the talentorb drop image.
                NextItem.txDisplayImage = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_tenacious");
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                NextItem.sCategory = "Accessory";
                NextItem.iInternalLevel = 18;
                NextItem.byFancyness = 3;
                // iValue 1000 is set on all six chaos-mode upgrade entries.
                NextItem.iValue = 1000;
            }
            else if (enType == ItemCodex.ItemTypes._ChaosModeUpgrade_ATKUp)
            {
                NextItem.sFullName = "Treasure Token";
                NextItem.txDisplayImage = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_adaptable");
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                NextItem.sCategory = "Accessory";
                NextItem.iInternalLevel = 18;
                NextItem.byFancyness = 3;
                NextItem.iValue = 1000;
            }
            else if (enType == ItemCodex.ItemTypes._ChaosModeUpgrade_CSPDUp)
            {
                NextItem.sFullName = "Treasure Token";
                NextItem.txDisplayImage = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/melee_fencer");
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                NextItem.sCategory = "Accessory";
                NextItem.iInternalLevel = 18;
                NextItem.byFancyness = 3;
                NextItem.iValue = 1000;
            }
            else if (enType == ItemCodex.ItemTypes._ChaosModeUpgrade_EPRegUp)
            {
                NextItem.sFullName = "Treasure Token";
                NextItem.txDisplayImage = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_metabolism");
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                NextItem.sCategory = "Accessory";
                NextItem.iInternalLevel = 18;
                NextItem.byFancyness = 3;
                NextItem.iValue = 1000;
            }
            else if (enType == ItemCodex.ItemTypes._ChaosModeUpgrade_MaxEPUp)
            {
                NextItem.sFullName = "Treasure Token";
                NextItem.txDisplayImage = Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/magic_intelligence");
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                NextItem.sCategory = "Accessory";
                NextItem.iInternalLevel = 18;
                NextItem.byFancyness = 3;
                NextItem.iValue = 1000;
            }
            else if (enType == ItemCodex.ItemTypes._ChaosModeUpgrade_TalentPoints)
            {
                NextItem.sFullName = "Treasure Token";
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/talentorb");
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                NextItem.sCategory = "Accessory";
                NextItem.iInternalLevel = 18;
                NextItem.byFancyness = 3;
                NextItem.iValue = 1000;
            }
            else if ((int)enType >= 173000 && (int)enType <= 175999)
            {
                // Types 173000 to 175999 map onto spells by offset. For example, 173005 - 173000 =
                // 5, which is cast to UInt16 and then to SpellTypes. The largest offset, 2999,
                // fits in a UInt16, so the cast cannot wrap inside this range.
                SpellCodex.SpellTypes en = (SpellCodex.SpellTypes)(UInt16)((int)enType - 173000);
                // The spell's description is fetched for its icon only. No ContentManager load
                // happens in this branch.
                SpellDescription spell = SpellCodex.GetSpellDescription(en);

                NextItem.sFullName = "Treasure Token";
                // The spell's small icon becomes the item image. If that field is null, the bag
                // fallback near the end replaces it.
                NextItem.txDisplayImage = spell.txSmallIcon;
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                NextItem.sCategory = "Accessory";
                NextItem.iInternalLevel = 18;
                NextItem.byFancyness = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Egg_Chicken)
            {
                // Eight egg entries share KeyItem, KeepInRoguelike, PetEgg and the
                // "EggDescription" key. Each has its own name key and Arcadia egg image.
                NextItem.SetNameHandle("Egg_SpottedPinkName");
                NextItem.SetDescHandle("EggDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/egg_chicken");

                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.KeepInRoguelike);
                NextItem.lenCategory.Add(ItemCategories.PetEgg);

                // Only the chicken and mini-chicken eggs set iValue, both to 2000. The other six
                // eggs keep the default of a new ItemDescription.
                NextItem.iValue = 2000;
            }
            else if (enType == ItemCodex.ItemTypes._Egg_MiniChicken)
            {
                NextItem.SetNameHandle("Egg_SpottedOrangeName");
                NextItem.SetDescHandle("EggDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/egg_chick");

                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.KeepInRoguelike);
                NextItem.lenCategory.Add(ItemCategories.PetEgg);

                NextItem.iValue = 2000;
            }
            else if (enType == ItemCodex.ItemTypes._Egg_FluffyFeathers)
            {
                // From this egg on, no value is set; only keys, image and the three egg flags.
                NextItem.SetNameHandle("Egg_DragonName");
                NextItem.SetDescHandle("EggDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/egg_dragon");

                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.KeepInRoguelike);
                NextItem.lenCategory.Add(ItemCategories.PetEgg);
            }
            else if (enType == ItemCodex.ItemTypes._Egg_GoldenLood)
            {
                NextItem.SetNameHandle("Egg_GoldenLoodName");
                NextItem.SetDescHandle("EggDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/egg_loodgold");

                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.KeepInRoguelike);
                NextItem.lenCategory.Add(ItemCategories.PetEgg);
            }
            else if (enType == ItemCodex.ItemTypes._Egg_HealthLood)
            {
                NextItem.SetNameHandle("Egg_HealthLoodName");
                NextItem.SetDescHandle("EggDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/egg_loodhealth");

                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.KeepInRoguelike);
                NextItem.lenCategory.Add(ItemCategories.PetEgg);
            }
            else if (enType == ItemCodex.ItemTypes._Egg_TalentLood)
            {
                NextItem.SetNameHandle("Egg_TalentLoodName");
                NextItem.SetDescHandle("EggDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/egg_loodtalent");

                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.KeepInRoguelike);
                NextItem.lenCategory.Add(ItemCategories.PetEgg);
            }
            else if (enType == ItemCodex.ItemTypes._Egg_TreasureLood)
            {
                NextItem.SetNameHandle("Egg_TreasureLoodName");
                NextItem.SetDescHandle("EggDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/egg_looditem");

                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.KeepInRoguelike);
                NextItem.lenCategory.Add(ItemCategories.PetEgg);
            }
            else if (enType == ItemCodex.ItemTypes._Egg_PinLood)
            {
                NextItem.SetNameHandle("Egg_PinLoodName");
                NextItem.SetDescHandle("EggDescription");

                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/egg_loodpin");

                NextItem.lenCategory.Add(ItemCategories.KeyItem);
                NextItem.lenCategory.Add(ItemCategories.KeepInRoguelike);
                NextItem.lenCategory.Add(ItemCategories.PetEgg);
            }

            else if (enType == ItemCodex.ItemTypes._Icon_PhaseShape_Orb)
            {
                // The four phase-shape icons (orb, cube, heart, star) set only an image from the
                // Effects folder. They have no text or categories.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Effects/Phase Shift/Icon");
            }
            else if (enType == ItemCodex.ItemTypes._Icon_PhaseShape_Cube)
            {
                NextItem.txDisplayImage = Content.Load<Texture2D>("Effects/Phase Shift/Shapes/Cube/Icon");
            }
            else if (enType == ItemCodex.ItemTypes._Icon_PhaseShape_Heart)
            {
                NextItem.txDisplayImage = Content.Load<Texture2D>("Effects/Phase Shift/Shapes/Heart/Icon");
            }
            else if (enType == ItemCodex.ItemTypes._Icon_PhaseShape_Star)
            {
                NextItem.txDisplayImage = Content.Load<Texture2D>("Effects/Phase Shift/Shapes/Star/Icon");
            }

            else if (enType == ItemCodex.ItemTypes._TreasureMap_Special_TrialPlayer01)
            {
                // This trial map carries literal text, TreasureMap plus SpecialEvent, "Consumable
                // - HP" and level 1000. Because it is tested before the generic map range, it wins
                // if its number falls inside that range.
                NextItem.sFullName = "Vegetable Juice";
                NextItem.sDescription = "Popipopipopopipo!";
                NextItem.lenCategory.Add(ItemCategories.TreasureMap);
                NextItem.lenCategory.Add(ItemCategories.SpecialEvent);
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/map");
                NextItem.sCategory = "Consumable - HP";
                // Level 1000 is set here and on Tessen's map, but not on the generic maps in the
                // range below.
                NextItem.iInternalLevel = 1000;
            }
            else if (enType == ItemCodex.ItemTypes._TreasureMap_TaiMing_TessensMap)
            {
                // Tessen's map has its own name key but shares the generic
                // "TreasureMapDescription" key. It is also tested before the numeric map range.
                NextItem.SetNameHandle("TessensMapName");
                NextItem.SetDescHandle("TreasureMapDescription");

                NextItem.lenCategory.Add(ItemCategories.TreasureMap);
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/map");
                NextItem.sCategory = "Consumable - HP";
                NextItem.iInternalLevel = 1000;
            }
            else if ((int)enType >= 201000 && (int)enType < 209999)
            {
                int iValue = (int)enType;
                iValue -= 201000;
                if ((int)enType <= 201009)
                    iValue++;

                // Types from 201000 up to 209998 (the upper bound is exclusive) are generic
                // treasure maps. They share one name key, one description key, the TreasureMap
                // flag and the map image.
                NextItem.SetNameHandle("TreasureMapName");
                NextItem.SetDescHandle("TreasureMapDescription");

                NextItem.lenCategory.Add(ItemCategories.TreasureMap);
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/map");

                // The value starts at 100 and is raised in pairs: maps 011 and 012 to 400, 013 and
                // 014 to 700, 015 and 016 to 1000. Any other map in the range keeps 100.
                NextItem.iValue = 100;

                if (enType == ItemCodex.ItemTypes._TreasureMap_011 || enType == ItemCodex.ItemTypes._TreasureMap_012)
                {
                    // These equality tests only take effect for members whose numbers lie inside
                    // the enclosing range. Otherwise this branch is never entered for them.
                    NextItem.iValue = 400;
                }
                else if (enType == ItemCodex.ItemTypes._TreasureMap_013 || enType == ItemCodex.ItemTypes._TreasureMap_014)
                {
                    NextItem.iValue = 700;
                }
                else if (enType == ItemCodex.ItemTypes._TreasureMap_015 || enType == ItemCodex.ItemTypes._TreasureMap_016)
                {
                    NextItem.iValue = 1000;
                }
            }

            // This is a separate if chain, not an else of the chain above, so it is tested for
            // every type after the first chain. For a type matched by both, the assignments here
            // replace name, description, image, sCategory and level, while categories build up.
            // The range 300000 to 300012, inclusive, is thirteen numbers, all sharing the
            // townupgrade image.
            if ((int)enType >= 300000 && (int)enType <= 300012)
            {
                // The literal text here is set only when the name and description keys are empty,
                // since the text pass would otherwise overwrite it.
                NextItem.sFullName = "Vegetable Juice";
                NextItem.sDescription = "Popipopipopopipo!";
                NextItem.lenCategory.Add(ItemCategories.NonEquipable);
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/townupgrade");
                NextItem.sCategory = "Consumable - HP";
                NextItem.iInternalLevel = 1000;
            }
            else if (enType == ItemCodex.ItemTypes._RogueLikeArcadiaReward_NPC_RobinHood)
            {
                // The two NPC reward entries copy the town-upgrade fields exactly, except for
                // their Arcadia npcface images.
                NextItem.sFullName = "Vegetable Juice";
                NextItem.sDescription = "Popipopipopopipo!";
                NextItem.lenCategory.Add(ItemCategories.NonEquipable);
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/npcface_robinhood");
                NextItem.sCategory = "Consumable - HP";
                NextItem.iInternalLevel = 1000;
            }
            else if (enType == ItemCodex.ItemTypes._RogueLikeArcadiaReward_NPC_PapaGuard)
            {
                NextItem.sFullName = "Vegetable Juice";
                NextItem.sDescription = "Popipopipopopipo!";
                NextItem.lenCategory.Add(ItemCategories.NonEquipable);
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/Arcadia/npcface_papaguard");
                NextItem.sCategory = "Consumable - HP";
                NextItem.iInternalLevel = 1000;
            }
            else if (enType == ItemCodex.ItemTypes.INVISIBLE)
            {
                // The image is RenderMaster's null texture. The bag fallback below replaces it
                // only if that field itself holds null.
                NextItem.txDisplayImage = RenderMaster.txNullTex;
            }

            // Third pass, also independent of the chains above, so a type gets both its branch's
            // categories and its range's. All ranges are half-open; 1500, for example, counts as a
            // surface, not a carpet. Wall decorations, 4000 to 4999, are the only range that also
            // adds NoDropNoTrade. Numbers 2250 to 2999 and from 7400 up match no range.
            if ((int)enType >= 4000 && (int)enType < 5000)
            {
                // Furniture is added here, as in every range below, so the general flag never
                // appears without its subtype for types in these ranges.
                NextItem.lenCategory.Add(ItemCategories.Furniture);
                NextItem.lenCategory.Add(ItemCategories.Furniture_WallDecoration);
                NextItem.lenCategory.Add(ItemCategories.NoDropNoTrade);
            }
            // The other furniture ID ranges of ItemTypes are furniture of their kind, which the house
            // editor's lists and the furniture shop's pages go by.
            else if ((int)enType >= 1000 && (int)enType < 1500)
                NextItem.lenCategory.UnionWith(new[] { ItemCategories.Furniture, ItemCategories.Furniture_Carpet });
            else if ((int)enType >= 1500 && (int)enType < 2000)
                NextItem.lenCategory.UnionWith(new[] { ItemCategories.Furniture, ItemCategories.Furniture_Surface });
            else if ((int)enType >= 2000 && (int)enType < 2250)
                NextItem.lenCategory.UnionWith(new[] { ItemCategories.Furniture, ItemCategories.Furniture_Chair });
            else if ((int)enType >= 3000 && (int)enType < 4000)
                NextItem.lenCategory.UnionWith(new[] { ItemCategories.Furniture, ItemCategories.Furniture_Decoration });
            else if ((int)enType >= 5000 && (int)enType < 7000)
                NextItem.lenCategory.UnionWith(new[] { ItemCategories.Furniture, ItemCategories.Furniture_Bigstuff });
            else if ((int)enType >= 7000 && (int)enType < 7200)
                NextItem.lenCategory.UnionWith(new[] { ItemCategories.Furniture, ItemCategories.Furniture_WallPaper });
            else if ((int)enType >= 7200 && (int)enType < 7400)
                NextItem.lenCategory.UnionWith(new[] { ItemCategories.Furniture, ItemCategories.Furniture_Flooring });

            // Types 1000 to 6999 with no description key get the shared generic furniture key.
            // This check runs before the text pass, so the key is resolved like any other.
            // Wallpaper and flooring (7000 to 7399) lie outside the bound and get no default.
            // Numbers 2250 to 2999 get this description even though no furniture categories were
            // added for them.
            if (NextItem.sDescriptionLibraryHandle == "" && (int)enType >= 1000 && (int)enType < 7000)
            {
                // A description key set by a branch is kept, because this line runs only when the
                // key is still empty.
                NextItem.sDescriptionLibraryHandle = "Housing_GenericFurnitureDescription";
            }

            // handle string lookups
            if (NextItem.sNameLibraryHandle != "")
            {
                // Keys become text here, once for each build, from the "Items" library. A
                // non-empty name key overwrites any literal sFullName set earlier. An entry with
                // only a literal and no key keeps its literal.
                NextItem.sFullName = CAS.GetLibraryText("Items", NextItem.sNameLibraryHandle);
            }
            if (NextItem.sDescriptionLibraryHandle != "")
            {
                // The same rule applies to the description: a non-empty key, including the generic
                // furniture key, replaces any literal sDescription.
                NextItem.sDescription = CAS.GetLibraryText("Items", NextItem.sDescriptionLibraryHandle);
            }

            // Last fallback. Any entry that still has no image gets the bag texture. This covers
            // types no branch matched, image-less entries such as the coin purse texts, and spell
            // tokens with a null icon. After this step txDisplayImage is never null, because Load
            // returns the asset or throws.
            if (NextItem.txDisplayImage == null)
            {
                // The bag texture is loaded through the same ContentManager, so every entry that
                // falls back here shares one Texture2D instance.
                NextItem.txDisplayImage = Content.Load<Texture2D>("Items/DropAppearance/bag");
            }

            //Add it to the list
            denxLoadedDescriptions[enType] = NextItem;

            // The indexer assignment above adds the entry, or replaces it if one already exists
            // for enType, without the exception Dictionary.Add would throw. The object returned is
            // the one now held in the cache.
            return NextItem;
        }
    }
}

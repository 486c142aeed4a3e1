/*
 * Holds NPC codex data. Init builds one NPCDescription per listed NPC type, fills in its text
 * fields and stores it in the shared static denxDescriptionDict. GetNPCDescription reads those
 * entries back by type. Because the lookup throws when a type is absent, Init has to run before
 * any description is requested, and only the five types Init adds can be found. GetNPCNameHandle
 * does not use the dictionary: it maps a type to a fixed name string through a chain of
 * comparisons.
 */
using System;

namespace SoG
{
    public partial class NPCCodex
    {
        /// <summary>
        /// Only reads the shared dictionary and never creates an entry, so the result depends
        /// entirely on what Init has already added.
        /// </summary>
        public static NPCDescription GetNPCDescription(NPCTypes enType)
        {
            if(denxDescriptionDict.ContainsKey(enType))
            {
                return denxDescriptionDict[enType];
            }
            // Reached for any type Init did not add, and for every type if Init has not run yet.
            // The type's name is appended to the message so the missing key can be identified.
            throw new Exception("Tried to fetch an NPC description that didn't exist lol! Name: " + enType.ToString());
        }

        /// <summary>
        /// Adds five entries: Father, MrBag, Slimy, StarterTownOldMan01 and Chicken. Each block
        /// constructs the description with a type and a display name, sets six text fields, then
        /// adds it. Age is a string so that values like "Unknown" and "Various" fit beside numbers.
        /// </summary>
        public static void Init()
        {
            // One local is reused. Each block assigns a fresh instance before filling it, so a
            // later block never alters an entry already added.
            NPCDescription dens;

            dens = new NPCDescription(NPCTypes.Father, "Dad");
            dens.sFlavourText = "Your loving father, who supports you in your wish to become a collector.";
            // The {c=location} ... {/} pair wraps a phrase inside the text and is stored as part
            // of the string, left for whatever displays it.
            dens.sDetailedDescription = "This is your father. He was once a collector himself, but has lately retired to do various research in the {c=location}Pillar Mountains{/} where you've grown up. He might not like it, but he's an outstanding researcher! That explains the weird scrolls always lying around at home...";
            dens.sAge = "42";
            dens.sFavoriteFood = "Meatballs";
            dens.sStarsign = "The Rabby";
            dens.sOccupation = "Collector";
            // The key is taken from the description's own enType, not from the literal passed to
            // the constructor, so the two must agree for GetNPCDescription to find the entry. If
            // the dictionary is a standard Dictionary, adding the same key twice throws, for
            // example when Init runs again without the dictionary being cleared.
            denxDescriptionDict.Add(dens.enType, dens);

            dens = new NPCDescription(NPCTypes.MrBag, "Bag");
            dens.sFlavourText = "Ancient artifact and old \"friend\" of the family.";
            dens.sDetailedDescription = "This old bag is in reality a talking artifact of unknown age. It's rude, egotistic and quite the bummer, but your dad claims it's a dear friend of the family. Where the bag comes from remains unknown, but perhaps he'll tell you one day! Or not.";
            dens.sAge = "Unknown";
            dens.sFavoriteFood = "Rare Loot";
            dens.sStarsign = "The Coin";
            dens.sOccupation = "Container";
            denxDescriptionDict.Add(dens.enType, dens);
            
            dens = new NPCDescription(NPCTypes.Slimy, "Bouncy");
            dens.sFlavourText = "A kind slime that keeps your home tidy!";
            dens.sDetailedDescription = "";
            dens.sAge = "3";
            dens.sFavoriteFood = "Any Loot";
            dens.sStarsign = "The Slime";
            dens.sOccupation = "Pet";
            denxDescriptionDict.Add(dens.enType, dens);

            dens = new NPCDescription(NPCTypes.StarterTownOldMan01, "Grandpa Joe");
            dens.sFlavourText = "Knooooeee";
            dens.sDetailedDescription = "Hihiihihihihhi :)";
            dens.sAge = "72";
            dens.sFavoriteFood = "Pickles";
            dens.sStarsign = "The Bloomi";
            dens.sOccupation = "Retired";
            denxDescriptionDict.Add(dens.enType, dens);

            dens = new NPCDescription(NPCTypes.Chicken, "Chickens");
            dens.sFlavourText = "Revered all over Elmevo, providing food and company for thousands!";
            // Each \n\n places a blank line between paragraphs of the description.
            dens.sDetailedDescription = "Chickens hang around in {c=location}various towns{/}, strutting about and minding their own business. Luckily for humans, they are extremely timid, despite actually being one of the strongest creatures in existence!\n\nMany have tried to topple these ferocious birds, but there is no recorded case in history where a chicken has died of anything but old age.\n\nAre they really invincible?";
            dens.sAge = "Various";
            dens.sFavoriteFood = "Worms";
            dens.sStarsign = "The Birdie";
            dens.sOccupation = "Chilling";
            denxDescriptionDict.Add(dens.enType, dens);
        }

        /// <summary>
        /// Gets the name handle based on the NPC type
        /// </summary>
        public static string GetNPCNameHandle(NPCTypes enType)
        {
            // Because the handle starts as "Bag", any type not matched below comes back as "Bag",
            // the same handle MrBag gets. NPCTypes.Father and NPCTypes.Chicken are examples, since
            // Chicken is a different type from Pet_Chicken.
            string sNameHandle = "Bag";

            // Comparisons run top to bottom and stop at the first match. Each type appears once,
            // so branch order does not change any result. Most pet types map to suffixed handles
            // such as "MrsBee_Name", while the others map to bare names such as "Katarina".
            // Nothing ties this list to Init, so StarterTownOldMan01 gets "Oldman" here but the
            // display name "Grandpa Joe" there.
            if (enType == NPCTypes.MrBag) { sNameHandle = "Bag"; }
            else if (enType == NPCTypes.TaiMing_Caveling_Blueprint) { sNameHandle = "Bugr"; }
            else if (enType == NPCTypes.TaiMing_Caveling_Plank) { sNameHandle = "Gukk"; }
            else if (enType == NPCTypes.TaiMing_Caveling_StartRoom) { sNameHandle = "Kled"; }
            else if (enType == NPCTypes.Winterland_Muffin) { sNameHandle = "Muffin"; }
            else if (enType == NPCTypes.Halloween_CandyWitch) { sNameHandle = "Candy"; }
            else if (enType == NPCTypes.Evergrind_StoneCutter) { sNameHandle = "Katarina"; }
            else if (enType == NPCTypes.Evergrind_OldLady) { sNameHandle = "Mrs. Pidgy"; }
            else if (enType == NPCTypes.TaiMing_PapaGuard) { sNameHandle = "Papa Guard"; }
            else if(enType == NPCTypes.StarterTownOldMan01) { sNameHandle = "Oldman"; }
            else if(enType == NPCTypes.Evergrind_Bartender) { sNameHandle = "Belmont"; }
            else if(enType == NPCTypes.Evergrind_Haddock) { sNameHandle = "Haddock"; }
            else if(enType == NPCTypes.Evergrind_ReadingGirl) { sNameHandle = "Miranda"; }
            else if(enType == NPCTypes.Evergrind_Commentator) { sNameHandle = "Mr Plott"; }
            else if(enType == NPCTypes.Evergrind_Gardener) { sNameHandle = "Luigi"; }
            else if(enType == NPCTypes.Evergrind_Alchemist) { sNameHandle = "Remedi"; }
            else if(enType == NPCTypes.TaiMing_ProfessorPine) { sNameHandle = "Professor Pine"; }
            else if(enType == NPCTypes.TaiMing_Tannie) { sNameHandle = "Tannie"; }
            else if(enType == NPCTypes.Fields_FarmerOak) { sNameHandle = "Oak"; }
            else if(enType == NPCTypes.Fields_FarmerGuy) { sNameHandle = "Clint"; }
            else if(enType == NPCTypes.Fields_FarmerGirl) { sNameHandle = "Chika"; }
            else if(enType == NPCTypes.Fields_PetManager) { sNameHandle = "Weiv"; }
            else if(enType == NPCTypes.Fields_RobinHood) { sNameHandle = "Robin"; }
            else if(enType == NPCTypes.Winterland_FisherGirl) { sNameHandle = "Bett"; }
            else if(enType == NPCTypes.Evergrind_PotionBoy_Pott) { sNameHandle = "Pott"; }
            else if(enType == NPCTypes.Fae_Autumn_FrozenGuy_Vavani) { sNameHandle = "AutumnFae (Male)"; }
            else if(enType == NPCTypes.Fae_Biline) { sNameHandle = "Biline"; }
            else if(enType == NPCTypes.Fae_Autumn_Spectator) { sNameHandle = "Honida"; }
            else if(enType == NPCTypes.Fae_Winato) { sNameHandle = "Winato"; }
            else if(enType == NPCTypes.Fae_Mesido) { sNameHandle = "Mesido"; }
            else if (enType == NPCTypes.Evergrind_Photographer) { sNameHandle = "Cammy"; }
            else if (enType == NPCTypes.RogueLike_PinMaster) { sNameHandle = "Traveller"; }
            else if (enType == NPCTypes.Pet_Rabby) { sNameHandle = "Rabby_Name"; }
            else if (enType == NPCTypes.Pet_Arcadia_MiniChicken) { sNameHandle = "MiniChicken"; }
            else if (enType == NPCTypes.Pet_Arcadia_RedSlime) { sNameHandle = "RedSlime_Name"; }
            else if (enType == NPCTypes.Pet_Arcadia_WhiteRabby) { sNameHandle = "ElderRabby_Name"; }
            else if (enType == NPCTypes.Pet_Arcadia_FluffyFeathers) { sNameHandle = "FakeDragon_Name"; }
            else if (enType == NPCTypes.Pet_Bee) { sNameHandle = "MrsBee_Name"; }
            else if (enType == NPCTypes.Pet_Chicken) { sNameHandle = "Chicken_Name"; }
            else if (enType == NPCTypes.Pet_Wisp) { sNameHandle = "Wisp_Name"; }
            else if (enType == NPCTypes.Pet_Gift) { sNameHandle = "Gift_Name"; }
            else if (enType == NPCTypes.Pet_Jumpkin) { sNameHandle = "Jumpkin_Name"; }
            else if (enType == NPCTypes.Pet_Vegetable) { sNameHandle = "LivingVeggies_Name"; }
            else if (enType == NPCTypes.Pet_Slime) { sNameHandle = "GreenSlime_Name"; }
            else if (enType == NPCTypes.Pet_Arcadia_GoldenLood) { sNameHandle = "Lood_Golden_Name"; }
            else if (enType == NPCTypes.Pet_Arcadia_HealthLood) { sNameHandle = "Lood_Health_Name"; }
            else if (enType == NPCTypes.Pet_Arcadia_TreasureLood) { sNameHandle = "Lood_Treasure_Name"; }
            else if (enType == NPCTypes.Pet_Arcadia_TalentLood) { sNameHandle = "Lood_Talent_Name"; }
            else if (enType == NPCTypes.Pet_Arcadia_PinLood) { sNameHandle = "Lood_Pin_Name"; }
            // For example, Pet_Bee matches its own branch and returns "MrsBee_Name", while an
            // unlisted type keeps the initial "Bag".
            return sNameHandle;
        }
    }
}

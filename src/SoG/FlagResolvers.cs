using System.Collections.Generic;

namespace SoG
{
    /// <summary>
    /// Resolves the flag handles that dialogue scripts name by string to their flag numbers.
    /// Handles with no flag of their own in FlagCodex get numbers above the flag blocks (40100 on).
    /// </summary>
    public static class FlagResolvers
    {
        public static Dictionary<string, ushort> String2UShort = new Dictionary<string, ushort>
        {
            { "sproutF", (ushort)FlagCodex.FlagID._Event_UseFertilizer },
            { "GhostShipArrival", (ushort)FlagCodex.FlagID._MainStory_GhostShip_Arrived },
            { "InsuranceStepAchieved_Loodsy", (ushort)FlagCodex.FlagID._Roguelike_BankImprovement_LifeInsuranceLevel1_LoodEgg },
            { "InsuranceStepAchieved", (ushort)FlagCodex.FlagID._Roguelike_BankImprovement_LifeInsuranceLevel2_BuyIt },
            { "HavingTelepad", (ushort)FlagCodex.FlagID._Teleport_PortMonnaie },
            { "ChixOwned", (ushort)FlagCodex.FlagID._Roguelike_BoughtEggFromChix },
            { "GoLittleJohnRefineryFirstTime", (ushort)FlagCodex.FlagID._Bow_Level2 },
            { "GetLevelIIIBowFromOliver", (ushort)FlagCodex.FlagID._Bow_Level3 },
            { "MikiMetAkina", 40100 },
            { "MikiMetLum", 40101 },
            { "EventEvergrind_Land_Emptied", 40102 },
        };
    }
}

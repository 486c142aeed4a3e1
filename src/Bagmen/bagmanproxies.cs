namespace bagmanproxies
{
    /// <summary>Instruction IDs of the Giga Slime memory battle bagman.</summary>
    public static class GigaSlimeMemoryBattleBagman
    {
        public enum Instructions : byte
        {
            OpenDoors = 0,
            CloseDoors = 1,
            ActivateMegaHeal = 5,
            OpenTeleportFieldToLightHouseAfterVictory = 6,
            MoveSummonerJustOutsideArena = 7,
            TotalBlackFade = 8,
            GenerateRandomLoot = 9,
        }

        public enum InstructionsInstructions : byte
        {
            ServerSync_SetLoot,
        }
    }

    /// <summary>Instruction IDs of the generic defeat-all-enemies gauntlet bagman.</summary>
    public static class GenericDefeatAllEnemiesGauntletBagman
    {
        public enum Instructions : byte
        {
            OnCompletion_Reset_BagmanLimboZone18Step4,
            OnCompletion_Reset_BagmanLimboZone18Step5,
            OnCompletion_AddFlagNothingVitalToLearn,
            Finish_Messenger,
            Client_RequestSync,
        }
    }

    /// <summary>Instruction IDs of the second Limbo zone 18 sequence bagman.</summary>
    public static class LimboZone18_Sequence2Bagman
    {
        public enum Instructions : byte
        {
            ResetToBeginning,
            ResetToStep5,
        }
    }
}

namespace bagmen
{
    /// <summary>IDs under which a level registers its bagmen.</summary>
    public enum BagmenID : byte
    {
        LimboZone18_Sequence2Bagman,
    }
}

namespace Behaviours
{
    /// <summary>
    /// Instruction ids the final Zhamla fight sends to clients; each matches a branch of
    /// ZhamlaFinalAI.InstructionsFromServer.
    /// </summary>
    public enum ENetworkInstructions : byte
    {
        Meta_SwordStrike_Dash = 0,
        Meta_SwordStrike_Dash_Immediate = 2,
        Meta_Heal = 10,
        Meta_SwordThrow_Throw = 11,
        Meta_SpaceJump = 15,
        Meta_SpaceJump_PostBraazlet = 16,
        Meta_HelixLightning = 17,
        Meta_GigaEarthSpike = 19,
        Magic_Cast_Meteor = 20,
        Magic_Cast_Earth = 21,
        Magic_Cast_Lightning = 22,
        Meta_TransitionToSummonPhase = 25,
        Meta_BlinkSlash = 27,
        Meta_EliteEchoAttack = 28,
        Meta_TeleportRandomly = 30,
        Meta_BulletHell1 = 31,
        Meta_LightningStorm = 33,
        Meta_FireWind = 34,
        Meta_AttackDash = 36,
        Meta_SideAirDash = 38,
        Meta_IceWind = 42,
        Meta_SummonCloud = 43,
        Meta_MediumAmalet_Start = 45,
        Meta_QuickAmalet_Start = 46,
        Meta_MoveToMiddleIfNecessary = 47,
        Meta_RecoverFromAction = 48,
        Meta_SummonPlant = 56,
        Meta_ThrowFireBloom = 60,
        Meta_ScreenWideFireBloom = 65,
        Modifier_IceWindIncreasedDuration = 67,
        Meta_StealBarrier = 70,
        Meta_PostGameOver = 73,
        Meta_RemoveOpeningWaitTextBoxes = 100,
        Meta_ResetCollisionGroups,
        Magic_Cast_Ice,
        Meta_SummonFrostyFAKE,
        Meta_OpeningWait,
    }

    /// <summary>
    /// Instruction ids FrostyFriendLevelTwoAI sends to clients and reads back in InstructionsFromServer.
    /// </summary>
    public enum InstructionToClient : byte
    {
        KnockMeBack,
        Revive,
        SlowDown,
        SpeedUp,
        Dead,
        UpdateHealth,
        ActivateDefensiveBuff,
        ActivateOffensiveBuff,
        Teleport,
        TriggerInvincibility,
    }
}

namespace Bagmen
{
    /// <summary>
    /// Instruction ids bagmen send through SendNetworkInstruction and read back in OnInstruction.
    /// </summary>
    public enum BagmanSyncCodex : byte
    {
        WailingWoods_BloodlustFirstTime,
        WailingWoods_BloodlustFail,
        WailingWoods_BloodlustComplete,
        WailingWoods_OthersLearnToCastBloodlust,
        WailingWoods_SpawnHealthOrb,
        WailingWoods_TakeHealthOrb,
    }
}

/*
 * Groups the byte constants of the multiplayer protocol. MessageTypes holds the type byte of each
 * message. The other nested classes hold the sub-codes that some of those types carry, and each is
 * named like its type. Nothing here holds state or runs code. Every member is a const byte, so
 * each value must stay within 0 to 255, and two names may share one number.
 */
namespace SoG
{
    /// <summary>
    /// Message type bytes of the host/client protocol and the sub-codes some of them carry. The
    /// same number is used in both directions for a matching request and reply.
    /// </summary>
    public static class NetworkMessage
    {
        /// <summary>
        /// The values are neither unique nor sorted. ConnectRequestResponse and PasswordControl are
        /// both 19. PlayerReadingTreasureMap (63) and DynamicActionRequest (86) sit among much
        /// larger numbers. Search the whole list for a clash before adding a number.
        /// </summary>
        public static class MessageTypes
        {
            public const byte ServerNotifiesNewClient = 2;
            public const byte ServerSendsInitStuff = 4;
            public const byte RequestToConnect = 18;
            public const byte ConnectRequestResponse = 19;
            /// <summary>
            /// A receiver that switches on this byte cannot tell this name apart from
            /// ConnectRequestResponse, because both are 19.
            /// </summary>
            public const byte PasswordControl = 19;
            public const byte _TextMessage = 20;
            public const byte General_SwitchingLevel = 25;
            public const byte ServerSendsInitStuff2 = 26;
            public const byte EquipStuffMessage = 32;
            public const byte CutsceneResponse = 33;
            public const byte GainEXP = 39;
            public const byte PlayerLevelUp = 40;
            public const byte PlayerCutsceneAnimationChange = 49;
            public const byte InCutscene = 53;
            public const byte GameOverControl = 57;
            public const byte LobbyChatMessage = 58;
            public const byte PlayerEquippedSpell = 59;
            public const byte TransitionState = 61;
            public const byte LockingState = 76;
            public const byte CardMessages = 79;
            public const byte ClientQuestProgressMessage = 80;
            public const byte PlayerChangesHair = 82;
            public const byte PlayerPetActions = 91;
            public const byte PlayerPhaseshiftActions = 92;
            public const byte PlayerWantsToHitTheRoad = 93;
            public const byte ClienRequestsArrowStorageStatus = 96;
            public const byte ReceivePassword = 97;
            public const byte PlayerChangesPerks = 98;
            public const byte PlayerReadingTreasureMap = 63;
            public const byte PlayerChangesHeadgearVisibility = 100;
            public const byte ChatSystemMessage = 102;
            public const byte PlayerUsesEmote = 111;
            public const byte PlayerSendsHouse = 117;
            public const byte PlayerMovesToTwilight = 125;
            public const byte PlayerMovesFromTwilight = 126;
            public const byte PlayerDashToPosition = 127;
            public const byte PlayerAnnouncesPosition = 128;
            public const byte PlayerPerformsPinActions = 129;
            public const byte PlayerMovementMessage = 133;
            public const byte PlayerConnect = 134;
            public const byte PlayerUpdateTimer = 135;
            public const byte UseItem = 136;
            public const byte FixUpPosition = 137;
            public const byte PlayerLevelUpSpell = 138;
            public const byte DynamicInteractedWith = 139;
            public const byte ClientEnemyRequest = 140;
            public const byte HealMeMessage = 141;
            public const byte TalkRequest = 142;
            public const byte BossSpawnRequest = 144;
            public const byte SpellInstanceClientRequest = 145;
            public const byte PlayerRequestTimeShiftResult = 146;
            public const byte ClientNPCRequest = 147;
            public const byte NPCInteraction = 148;
            public const byte DynamicActionRequest = 86;
            public const byte PlayerGetsItem = 151;
            public const byte PlayerDeLevelUpMessage = 152;
            public const byte PlayerPickupNoSpawn = 153;
            public const byte PlayerWantsToBlink = 155;
            public const byte PlayerUsesMedicine = 156;
            /// <summary>
            /// The top three values, 253 to 255, also appear as type bytes in NetworkMessageType:
            /// EntityInformation is 253, and ExtendedMessage and several others are 255.
            /// </summary>
            public const byte MessageChecksumControl = 253;
            public const byte MetaByteMessage = 254;
            public const byte CoopCode = 255;
        }

        /// <summary>
        /// Named like the PasswordControl type byte (19). Only 0 and 3 have names here, so 1 and 2
        /// carry no meaning in this class.
        /// </summary>
        public static class PasswordControl
        {
            public const byte InformCorrect = 0;
            public const byte InformWrong = 3;
        }

        public static class GameOverControl
        {
            public const byte PressedButton = 0;
            public const byte RightMessage = 1;
            public const byte RevokeMessage = 2;
            /// <summary>
            /// RevokeMessage and DecideAll are both 2, and 3 has no name. A C# switch over these
            /// codes therefore cannot give both names their own case label.
            /// </summary>
            public const byte DecideAll = 2;
            public const byte UpdateSelection = 4;
        }

        /// <summary>
        /// Codes 0 to 2, named like the TransitionState type byte (61), which is a different
        /// number.
        /// </summary>
        public static class _TransitionState
        {
            public const byte ParseOthersFunctions = 0;
            public const byte ZoningFailureToLoad = 1;
            public const byte ReadyToReceiveQuestStatusMessage = 2;
        }

        /// <summary>
        /// These values (30 to 49) overlap numbers in MessageTypes. For example, 39 equals GainEXP
        /// and 49 equals PlayerCutsceneAnimationChange. They cannot stand in for type bytes, only
        /// for sub-codes read under a known type.
        /// </summary>
        public static class AltCoopCode
        {
            public const byte RemoteBuffEnded = 30;
            public const byte GetPetRequest = 39;
            public const byte NewFish = 41;
            public const byte ArenaReplayedFinishedPressedMessage = 43;
            public const byte ArenaReplayRelay = 44;
            public const byte TimeCrystalTimeoutEffectActivate = 45;
            public const byte PlayerWatcherMassMovementBurst = 49;
        }
    }

    /// <summary>
    /// Sub-codes of the PlayerWantsToHitTheRoad message sent to clients.
    /// </summary>
    public static class NetMessage_HitTheRoad
    {
        /// <summary>
        /// Zero is the only sub-code defined here for PlayerWantsToHitTheRoad (93).
        /// </summary>
        public const byte VisualTeleportFieldCreated = 0;
    }
}

namespace SoG
{
    /// <summary>
    /// Lidgren sequence channels; the number after the name is the channel used on the wire.
    /// </summary>
    public enum SequenceChannel
    {
        Input_2 = 2,
        EquipmentChangesOrItemUse_3 = 3,
        StateStuff_4 = 4,
        NPCsEnemies_4 = 4,
        MonsterStuff_5 = 5,
        SignificantEvents_5 = 5,
        NPC_6 = 6,
        PlayerStuff_7 = 7,
        SpawnedEffects_9 = 9,
        Pets_10 = 10,
        WatcherStuff_11 = 11,
        RandomAndUncommon_12 = 12,
        DynamicAdvanced_13 = 13,
        Spells_14 = 14,
        Spellcharges_18 = 18,
        PrioritySpells_20 = 20,
    }

    /// <summary>
    /// The transport the game plays over: direct UDP through Lidgren, or Steam's P2P layer.
    /// </summary>
    public enum NetworkType
    {
        Lidgren,
        Steam,
    }

    /// <summary>
    /// Type bytes for messages created through Game1._Network_CreateMessage with a type; several
    /// names stand for the same type byte.
    /// </summary>
    public enum NetworkMessageType : byte
    {
        PlayerAction = 255,
        SomeEntityEffectFlags = 129,
        ExtendedMessage = 255,
        Custom = 255,
        SetEnemyToLockedState = 89,
        MiscellaneousObjectiveMessage = 252,
        Client_Message = 129,
        ClientGeneralMessage = 129,
        BHouseConfiguration = 117,
        AssistantMessage = 252,
        _System = 180,
        YouDied = 55,
        Unreliable = 182,
        TargetedSend = 252,
        TYPE_RequestPlayerEffect_ToClient = 252,
        SpawnedEffect = 252,
        SoGWorldSpecific = 255,
        SV_MULTI_MESSAGE = 252,
        RoguelikeAuxMessage = 255,
        RemoteRequest = 252,
        PlayerInformation = 252,
        NotCommandOwner = 255,
        InGame = 192,
        EntityInformation = 253,
        EntityColliderLayerChange = 104,
        CreateWithParent = 105,
        ChatMessage_252 = 252,
        SpecialTactics = 255,
        SENDSPECIAL = SpecialTactics,
        Quick = SpecialTactics,
        Internal_SpellEvent = SpecialTactics,
        _SynchCritical = SpecialTactics,
        SPECIAL_VETERAN = SpecialTactics,
    }
}

namespace SoG
{
    /// <summary>
    /// Type bytes of entity, world and status messages, as the client's parser
    /// (_Network_ParseServerMessage) reads them. DIR_DIRECTMESSAGE and ThroughCutscene are the
    /// wrap (253) that the parser unwraps to the type after it, and lets through while logic is
    /// paused or a cutscene runs; World (255) is the special tactics message, of which
    /// World_TornadoThrow is a sub-type. PlayerMask_ReceivedPackets is the channel these go on.
    /// </summary>
    public enum PacketType : byte
    {
        PlayerMask_ReceivedPackets = 7,
        C_ADDEBUFFCLIENT = 85,
        C_DIR_EN_NEWMOVESPEED = 69,
        C_DIR_PC_NEWMOVESPEED = 68,
        C_SENDBACKSTATUSEFFECTS = 47,
        C_SENDEBACKCONTROLLERSTATUSSFFECTS = 48,
        C_SPBLOCKCHANGE = 73,
        C_SYNCPLEASEHELPME = 70,
        DIR_DIRECTMESSAGE = 253,
        DIR_STATCHANGECONTROLLERPLEASE = 67,
        DIR_STATCHANGEPLAYERPLEASE = 66,
        DynamicEnvironmentAnOeventOccured = 50,
        DynamicEnvironmentObjectOnInteraction = 43,
        DynamicEnvironmentOnHitCommand = 28,
        Entity_ChangeAnimationTo = 49,
        Entity_TakeOverInput = 103,
        Entity_TakeOverInput_Type = 105,
        PuzzleSolved = 46,
        World = 255,
        World_TornadoThrow = 16,
        WriteDynamicEnvironment = 27,
        PartyRoguelike = 99,
        ThroughCutscene = 253,
    }
}

namespace SoG
{
    /// <summary>
    /// Type bytes of the host's entity messages; ID_DURING_CUTSCENE is the prefix that lets one
    /// pass while a cutscene runs.
    /// </summary>
    public enum MessageIdentifiers : byte
    {
        ID_ENEMY_CREATE = 3,
        ID_ENEMY_KILLED = 8,
        ID_ITEM_DESTROY = 11,
        ID_SPELL_CREATION = 22,
        ID_SPELL_DESTRUCTION = 23,
        ID_DURING_CUTSCENE = 253,
    }
}

namespace SoG
{
    /// <summary>
    /// Sub-types of the special tactics message (type 255); the host's parser ignores sub-types it
    /// has no branch for. PHASE_SHIFT_CHANGE is the crash sub-action of PlayerPhaseshiftActions.
    /// </summary>
    public enum NetworkSpecialMessageType : byte
    {
        REVERT_PLAYER_CHICKEN = 29,
        PHASE_SHIFT_CHANGE = 2,
    }

    public enum NetQuickMessageType : byte
    {
        RequestTimeCrystal = 32,
        MultiplierChanged = 35,
    }

    public enum SpellMessageTypes : byte
    {
        PotionUsed = 28,
    }

    public enum SynchCriticalMessageType : byte
    {
        World_RogueLike_SetCatalysts = 51,
    }

    public enum SpecialMessageType : byte
    {
        ARCADE_NEW_ENEMY_APPEAR_BORDER = 50,
    }

    /// <summary>
    /// Sub-types of the special tactics message (type 255) that the host's world code sends.
    /// </summary>
    public enum XNA_NetMessages : byte
    {
        RogueLike_CreateItem = 36,
        RogueLike_IceCirclePuddle_CreateDebuff = 37,
    }

    public static class UserMessageType
    {
        public const byte PlayerCasts = 11;
    }

    /// <summary>
    /// Sub-actions of the client misc message (type 252), as the host's parser reads them.
    /// </summary>
    public enum MiscObjectiveMessageType : byte
    {
        HousesGUIAction = 13,
    }

    public enum RequestType : byte
    {
        ButterflyMatriarch = 17,
    }

    /// <summary>
    /// Sub-actions of the badge (pin) message, type 129.
    /// </summary>
    public enum ClientMessage : byte
    {
        PlayerEquipmentUpdate = 0,
    }

    /// <summary>
    /// Animations sent to a trapped player with type 49.
    /// </summary>
    public enum SimpleMessageAction : ushort
    {
        PlayerImpulse = 2,
    }

    /// <summary>
    /// The system message (type 180): its sub-type, the kind of what follows, and the sub-system
    /// signal it carries.
    /// </summary>
    public enum SystemMessageType : byte
    {
        StunToSend = 0,
    }

    public enum AdditionalMessageInfo : byte
    {
        SubSystemSignalType = 0,
    }

    public enum SubSystemSignalType : byte
    {
        Debug_Stun_Cancel = 0,
    }
}

namespace SoG.Network.Messages
{
}

namespace SoG.Networking
{
}

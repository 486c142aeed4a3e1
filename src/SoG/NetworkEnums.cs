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
    /// Type bytes for messages created through Game1._Network_CreateMessage with a type.
    /// </summary>
    public enum NetworkMessageType : byte
    {
        PlayerAction = 170,
        SomeEntityEffectFlags,
        ExtendedMessage,
        Custom,
        SetEnemyToLockedState,
        MiscellaneousObjectiveMessage,
        Client_Message,
        ClientGeneralMessage,
        BHouseConfiguration,
        AssistantMessage,
        _System,
        YouDied,
        Unreliable,
        TargetedSend,
        TYPE_RequestPlayerEffect_ToClient,
        SpawnedEffect,
        SoGWorldSpecific,
        SV_MULTI_MESSAGE,
        RoguelikeAuxMessage,
        RemoteRequest,
        PlayerInformation,
        NotCommandOwner,
        InGame,
        EntityInformation,
        EntityColliderLayerChange,
        CreateWithParent,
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
    /// Type bytes of entity, world and status messages. ThroughCutscene is the prefix that lets a
    /// message pass while a cutscene runs; PlayerMask_ReceivedPackets doubles as the channel these go on.
    /// </summary>
    public enum PacketType : byte
    {
        PlayerMask_ReceivedPackets = 7,
        C_ADDEBUFFCLIENT = 200,
        C_DIR_EN_NEWMOVESPEED,
        C_DIR_PC_NEWMOVESPEED,
        C_SENDBACKSTATUSEFFECTS,
        C_SENDEBACKCONTROLLERSTATUSSFFECTS,
        C_SPBLOCKCHANGE,
        C_SYNCPLEASEHELPME,
        DIR_DIRECTMESSAGE,
        DIR_STATCHANGECONTROLLERPLEASE,
        DIR_STATCHANGEPLAYERPLEASE,
        DynamicEnvironmentAnOeventOccured,
        DynamicEnvironmentObjectOnInteraction,
        DynamicEnvironmentOnHitCommand,
        Entity_ChangeAnimationTo,
        Entity_TakeOverInput,
        Entity_TakeOverInput_Type,
        PuzzleSolved,
        World,
        World_TornadoThrow,
        WriteDynamicEnvironment,
        PartyRoguelike,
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
    /// has no branch for.
    /// </summary>
    public enum NetworkSpecialMessageType : byte
    {
        REVERT_PLAYER_CHICKEN = 29,
        PHASE_SHIFT_CHANGE = 200,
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
        ARCADE_NEW_ENEMY_APPEAR_BORDER = 201,
    }
}

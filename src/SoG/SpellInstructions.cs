namespace SoG
{
    /// <summary>
    /// Instruction numbers shared by the spell charges: 1 and 2 go from the server to clients,
    /// 100 and 101 are requests from a client to the server.
    /// </summary>
    public static class GenericSpellInstruction
    {
        public const byte RELEASE = 1;
        public const byte ENTER_NEW_LEVEL = 2;
        public const byte REQUEST_IGNITE = 100;
        public const byte REQUEST_RELEASE = 101;
    }

    /// <summary>
    /// Instructions the server sends to the clients of a lasting spell instance: take the owner
    /// and values in the parameters, or end.
    /// </summary>
    public static class GenericInterfaceInstructions
    {
        public const byte SET_ASSIGNED_ENTITY = 0;
        public const byte REQUEST_ABORT = 1;
    }

    /// <summary>
    /// Instructions the server sends to the clients of a spell charge: release it, or take the
    /// charge level in the first parameter.
    /// </summary>
    public enum SpellInstructionsFromServer : byte
    {
        Execute = 1,
        Level = 2
    }

    /// <summary>
    /// Requests a client sends for a targeted spell charge.
    /// </summary>
    public enum SpellInstructionsFromClient : byte
    {
        TargetChosen = 100,
        NotCasted = 101
    }

    /// <summary>
    /// Instructions spell instances send from the server to clients.
    /// </summary>
    public enum SpellEventTypes : byte
    {
        ELITE_PROJECTILE__BECOME_ELITE,
        HAUNTIE_ECTOPLASM__SPAWN_SLIME
    }
}

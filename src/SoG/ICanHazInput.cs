namespace SoG
{
    /// <summary>Something that can take over the local input (Game1.xStolenInput) from the normal game controls.</summary>
    public interface ICanHazInput
    {
        void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput);
    }

    /// <summary>An input taker that gives the input back when the player zones.</summary>
    public interface ICanHazInput_ReleaseOnZone : ICanHazInput
    {
    }
}

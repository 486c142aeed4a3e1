namespace SoG
{
    /// <summary>
    /// The frost path an ice spike draws on the ground before the spike itself appears.
    /// </summary>
    public class Effect_FrostPath : IEffect
    {
    }
}

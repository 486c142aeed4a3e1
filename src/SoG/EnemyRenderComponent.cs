namespace SoG
{
    /// <summary>Animation IDs of enemies whose animation sets are built elsewhere.</summary>
    public static class EnemyRenderComponent
    {
        public enum ZhamyAnimations : ushort { idle_down_left, pain_down_left, pain_up_left }
    }
}

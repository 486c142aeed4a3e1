namespace SoG
{
    /// <summary>
    /// An enemy with its own health bar, shown once the battle begins.
    /// </summary>
    public class Boss : Enemy
    {
        public RenderComponent xHPRenderComponent;

        public void EnterBattle()
        {
            if (xHPRenderComponent != null)
            {
                Program.game.xRenderMaster.RegisterGUIRenderComponent(xHPRenderComponent);
            }
        }
    }

    /// <summary>
    /// The big slimes: a boss with a spin attack and a shadow that follows it.
    /// </summary>
    public class SlimeBoss : Boss
    {
        public AttackPhase xSpinnerAttackPhase;
        public RenderComponent xShadowSlaveRenderComp;
    }
}

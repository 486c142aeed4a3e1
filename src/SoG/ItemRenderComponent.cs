namespace SoG
{
    public class ItemRenderComponent : StaticRenderComponent
    {
    }
}

/*
 * An AnimInsEvent subclass that, when run, switches another render component to a stored animation
 * ID using that animation's default cancel options.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpecialAnimationEvents
{
    public class PlayAnimationInOtherRendercomponent : AnimInsEvent
    {
        public AnimatedRenderComponent xOtherRC;
        public ushort iAnimToRun;

        public PlayAnimationInOtherRendercomponent(AnimatedRenderComponent xOtherRC, ushort iAnimToRun)
        {
            this.xOtherRC = xOtherRC;
            this.iAnimToRun = iAnimToRun;
            // Tags the event as SpecialClass. This constructor sets no alterable values, so
            // afAlterableValues stays null.
            enEventType = EventType.SpecialClass;
        }

        public override void RunSpecialEvent()
        {
            xOtherRC.SwitchAnimation(iAnimToRun, Animation.CancelOptions.UseAnimationDefault);
        }
    }
}

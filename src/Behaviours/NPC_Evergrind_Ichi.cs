/*
 * Replays animation 5 on an enemy at most once every 130 ticks, and only on a tick when its
 * current animation can be move-cancelled. Every animation callback is passed to the optional
 * xDummy target as a hit with null arguments.
 */
using Microsoft.Xna.Framework;

namespace Behaviours
{
    public class NPC_Evergrind_Ichi : EnemyBehaviour
    {
        int iCounter = 0;
        int iNextHardUpdate = 0;
        bool bInited = false;

        public SoG.HitStuff xDummy = null;

        bool bStayStillBitch = false;

        public NPC_Evergrind_Ichi(SoG.Enemy xEnemy)
        {
            xOwner = xEnemy;
        }

        public override void OnUpdate()
        {
            if (!bInited)
            {
                bInited = true;
            }

            iCounter++;


            // The cooldown counts down every tick, even while the animation can't be cancelled, so
            // the switch fires on the first cancellable tick once it reaches zero.
            iNextHardUpdate--;
            if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                if (iNextHardUpdate <= 0)
                {
                    iNextHardUpdate = 130;
                    xOwner.xRenderComponent.SwitchAnimation(5, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
        }

        public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
        {
            if (xDummy != null)
            {
                xDummy.OnHitByAttack(null, null);
            }
        }
    }
}

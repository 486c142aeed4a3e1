/*
 * Shows a normal NPC outside twilight and its monster-version sprite inside it. OnCreation adds
 * the owner to the twilight control and sets the two alphas from the local player's current mode.
 * OnTwilightShift cross-fades the two sprites with a pair of watchers. OnUpdate keeps the monster
 * sprite on the owner's transform.
 */
using SoG;

namespace Behaviours
{
    public class NPC_TrickTreat : EnemyBehaviour
    {
        /// <summary>
        /// Must be set before OnCreation, which uses its render component without a null check;
        /// OnUpdate does check it.
        /// </summary>
        public SortedAnimated xMonsterVersion;

        private int iCounter;
        private int iState;

        public NPC_TrickTreat(Enemy xEnemy) { xOwner = xEnemy; }

        public override void OnCreation()
        {
            Program.game.xEntityMaster.xTwilightControl.lxAffectedThings.Add(xOwner);

            if (CAS.LocalPlayer.xEntity.bInTwilightMode)
            {
                xOwner.xRenderComponent.fAlpha = 0f;
                xMonsterVersion.xRenderComponent.fAlpha = 1f;
            }
            else
            {
                xMonsterVersion.xRenderComponent.fAlpha = 0f;
                xOwner.xRenderComponent.fAlpha = 1f;
            }
        }

        public override void OnTwilightShift(bool bIntoTwilight)
        {
            if (bIntoTwilight)
            {
                // Each pair fades one sprite out and the other in with the same arguments, so the
                // two swap visibility together.
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xOwner.xRenderComponent, 10, 1f, 0f), true);
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xMonsterVersion.xRenderComponent, 10, 1f, 0f), true);
            }
            else
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xOwner.xRenderComponent, 10, 1f, 0f), true);
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xMonsterVersion.xRenderComponent, 10, 1f, 0f), true);
            }
        }

        /// <summary>
        /// Clients run the same sprite-following update.
        /// </summary>
        public override void OnClientUpdate() { OnUpdate(); }

        public override void OnUpdate()
        {
            if (xMonsterVersion != null)
                xMonsterVersion.xRenderComponent.xTransform = xOwner.xTransform;
        }

        public override void OnAnimationCallback(AnimationInstruction xIns) {}
    }
}

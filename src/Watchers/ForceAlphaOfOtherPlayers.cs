/*
 * Sets the render alpha of every player except the local one when added, re-applies it each Update
 * according to iRestriction, and restores full alpha on removal.
 */
using SoG;

namespace Watchers
{
    public class ForceAlphaOfOtherPlayers : Watcher
    {
        public float fAlphaToForce;
        /// <summary>
        /// The constructor always overwrites this initializer, and its own default is -1.
        /// </summary>
        public int iRestriction = 1;
        public ForceAlphaOfOtherPlayers(float fAlphaToForce, int iRestriction = -1)
        {
            this.fAlphaToForce = fAlphaToForce;
            this.iRestriction = iRestriction;
        }

        public override void OnAdd()
        {
            foreach (PlayerView p in Program.game.dixPlayers.Values)
            {
                if (p != CAS.LocalPlayer)
                {
                    p.xEntity.xRenderComponent.fAlpha = fAlphaToForce;
                }
            }
        }

        public override void Update()
        {
            foreach (PlayerView p in Program.game.dixPlayers.Values)
            {
                if (p != CAS.LocalPlayer)
                {
                    //Increase or decrease it. Whichever depending on restriction
                    if (    iRestriction == 0 || (iRestriction == 1 && p.xEntity.xRenderComponent.fAlpha < fAlphaToForce)
                        || (iRestriction == -1 && p.xEntity.xRenderComponent.fAlpha > fAlphaToForce))
                    {
                        p.xEntity.xRenderComponent.fAlpha = fAlphaToForce;
                    }
                }
            }
        }

        public override void OnRemove()
        {
            foreach (PlayerView p in Program.game.dixPlayers.Values)
            {
                if (p != CAS.LocalPlayer)
                {
                    // While a level is unloading, alpha is set to 1 at once instead of adding a
                    // fade watcher.
                    if (Program.game.xLevelMaster.bUnloadingLevel)
                    {
                        p.xEntity.xRenderComponent.fAlpha = 1f;
                    }
                    else if (p.xEntity.xRenderComponent.fAlpha < 1f)
                    {
                        // Fades from the current alpha up to 1 over 40 frames. Players already at
                        // full alpha are skipped.
                        Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(p.xEntity.xRenderComponent, 40, 1f, p.xEntity.xRenderComponent.fAlpha), true);
                    }
                }
            }
        }
    }
}

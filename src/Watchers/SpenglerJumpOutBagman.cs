/*
 * Plays a short scripted sequence for an NPC and then makes the NPC available for interaction.
 * OnAdd starts animation 112, and Update runs a two-state timer. State 0 shows an upset emote at
 * update 8 and switches to animation 113 at update 48, resetting the counter. In state 1, 80
 * updates later (128 overall), the NPC becomes interactable and quests are rechecked.
 */
namespace Watchers
{
    using Microsoft.Xna.Framework;
    using SoG;

    public class SpenglerJumpOutBagman : Watcher
    {
        NPC xSpengler;

        int iCounter = 0;
        int iState = 0;

        public SpenglerJumpOutBagman(NPC xSpengler)
        {
            this.xSpengler = xSpengler;
        }

        public override void OnAdd()
        {
            this.xSpengler.xRenderComponent.SwitchAnimation(112);
        }

        public override void Update()
        {
            this.iCounter = this.iCounter + 1;

            if (this.iState == 0)
            {
                if (this.iCounter == 8)
                {
                    IEffect iiDude = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xSpengler.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Upset, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    // The emote is raised above the NPC and to the right, and drawn with a virtual
                    // height of 100.
                    iiDude.xRenderComponent.v2OffsetRenderPos = new Vector2(10f, -35f);
                    iiDude.xRenderComponent.fVirtualHeight = 100f;
                }
                if (this.iCounter == 48)
                {
                    this.xSpengler.xRenderComponent.SwitchAnimation(113);
                    this.iState = 1;
                    this.iCounter = 0;
                    // Returning after the reset keeps this update from also running state-1 logic.
                    return;
                }
            }
            else if (this.iState == 1)
            {
                if (this.iCounter == 80)
                {
                    this.xSpengler.bIsInteractable = true;
                    // Quest checks run only after bIsInteractable is set, so they can see the NPC
                    // as available.
                    Program.game._NPC_CheckForQuests();
                }
            }
        }
    }
}

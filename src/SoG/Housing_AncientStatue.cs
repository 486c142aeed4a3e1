/*
 * Housing statue that answers hits by switching to a struck animation matched to its current
 * animation and facing, and mirrors the result to other machines. Resting animations 0 to 3 lead
 * to 5 or 7, and 8 to 11 lead to 13 or 15, chosen by whether the current animation direction is 1.
 * Instructions 0 and 1 repeat those switches, and 2 repeats the punch sound. Its per-frame Update
 * is overridden to do nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{ 
    public class Housing_AncientStatue : DynamicEnvironment
    {
        public HousingItem xOwnerItem;

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (this.xRenderComponent.iActiveAnimation >= 0 && this.xRenderComponent.iActiveAnimation <= 3)
            {
                if (this.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1)
                {
                    this.xRenderComponent.SwitchAnimation(5);
                }
                else
                {
                    this.xRenderComponent.SwitchAnimation(7);
                }
                
                float[] thing = new float[1];
                SendNetworkInstruction(thing);
            }

            else if (this.xRenderComponent.iActiveAnimation >= 8 && this.xRenderComponent.iActiveAnimation <= 11)
            {
                if (this.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1)
                {
                    this.xRenderComponent.SwitchAnimation(13);
                }
                else
                {
                    this.xRenderComponent.SwitchAnimation(15);
                }

                SendNetworkInstruction(new float[] { 1 });
            }

            // The sound and instruction 2 go out on every hit, even when the animation is outside
            // both ranges and nothing switched.
            Program.game.xSoundSystem.PlayCue("Hit_Punchy", this.xTransform);

            SendNetworkInstruction(new float[] { 2 });
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
            // Receivers switch animation without the range check the sender made.
            if (p_af[0] == 0)
            {
                if (this.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1)
                {
                    this.xRenderComponent.SwitchAnimation(5);
                }
                else
                {
                    this.xRenderComponent.SwitchAnimation(7);
                }
            }
            else if (p_af[0] == 1)
            {
                if (this.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1)
                {
                    this.xRenderComponent.SwitchAnimation(13);
                }
                else
                {
                    this.xRenderComponent.SwitchAnimation(15);
                }
            }
            else if (p_af[0] == 2)
            {
                Program.game.xSoundSystem.PlayCue("Hit_Punchy", this.xTransform);
            }
        }

        public override void Update() 
        {
        }

        public void OnHousingGUIEntered()
        {
            // Entering the housing GUI resets the statue to animation 1 or 3 depending on its
            // facing.
            if (this.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1)
            {
                this.xRenderComponent.SwitchAnimation(1);
            }
            else
            {
                this.xRenderComponent.SwitchAnimation(3);
            }
        }

        public void OnHousingGUIExited()
        {

        }
    }
}

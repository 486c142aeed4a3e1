/*
 * Plays a hit reaction each time an attack lands on this environment object. Update does nothing,
 * so all the behaviour sits in OnHitByAttack.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class HitStuff : DynamicEnvironment
    {
        public bool bShowDamageNumbers = false;

        public string sSoundOnHit = "";


        public override void Update()
        {

        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Animation 1 starts only from the idle animation 0, at a random speed from 0.75 to
            // 1.25, and the hit is reported by iID. The sound plays on every hit, even while the
            // animation is busy.
            if (this.xRenderComponent.iActiveAnimation == 0)
            {
                this.xRenderComponent.SwitchAnimation(
                    1, Animation.CancelOptions.RestartIfPlaying, 0.75f + (float)
                    Program.GetTheGame().randomInVisual.NextDouble() * 0.5f);
                Program.GetTheGame()._DynamicEnvironment_SendOnHit(iID);

            }
            if (sSoundOnHit != "")
            {
                Program.GetTheGame().xSoundSystem.PlayCue(sSoundOnHit, xTransform.v2Pos);
            }
        }
    }
}

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Watchers;

namespace SoG
{
    /// <summary>
    /// A box that pops up and reacts when hit
    /// </summary>
    public class JackInBox : CrateArchetype
    {
        /// <summary>
        /// Appearing and disappearing are driven from outside through Appear and Disappear.
        /// </summary>
        int iCounter;
        bool bAppeared;
        public bool bGotHit;

        /// <summary>
        /// Constructs a jack-in-the-box object.
        /// </summary>
        /// <param name="p_iTimesToHitBeforeDestroy">Number of hits before destruction.</param>
        public JackInBox(int p_iTimesToHitBeforeDestroy)
            : base(p_iTimesToHitBeforeDestroy) //fRotationRate
        {
            // Knockback is switched off so hits never shove the box.
            this.xBaseStats = new BaseStats(this);
            xBaseStats.bAllowKnockback = false;
        }

        /// <summary>
        /// A network instruction has arrived.
        /// </summary>
        /// <param name="p_af"></param>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            // Codes mirror the local calls: 0 appear, 1 hit, 2 disappear.
            switch ((int)p_af[0])
            {
                case 0:
                    {
                        Appear();
                        break;
                    }
                case 1:
                    {
                        CreateEffect();
                        break;
                    }
                case 2:
                    {
                        Disappear();
                        break;
                    }
            }
        }

        void CreateEffect()
        {
        }

        /// <summary>
        /// This box is never destroyed
        /// </summary>
        public override void Destroy()
        {
        }

        /// <summary>
        /// Called when the box is hit while it is out.
        /// </summary>
        public void GotHit()
        {
            // Only the first hit while the box is out counts; later hits are ignored until it
            // appears again.
            if (bGotHit)
            { return; }

            bGotHit = true;
            SendNetworkInstruction(1);
            xRenderComponent.SwitchAnimation(3);
        }

        public void Disappear()
        {
            // The guard keeps the network echo of Disappear from resending instruction 2 or
            // replaying the animation.
            if (!bAppeared)
            { return; }
            bGotHit = false;
            bAppeared = false;
            SendNetworkInstruction(2);
            xRenderComponent.SwitchAnimation(4);
        }

        public void Appear()
        {
            // Both flags are reset here so a fresh appearance can be hit once more.
            if (bAppeared)
            { return; }
            bGotHit = false;
            bAppeared = true;
            SendNetworkInstruction(0);
            xRenderComponent.SwitchAnimation(1);
        }

        /// <summary>
        /// Updates this object.
        /// </summary>
        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Called when an attack collider owned by a player hits this entity
        /// </summary>
        /// <param name="xAtColData">The collision data object of the colliding attack of the owner</param>
        /// <param name="xAtPhase">The attack parent instance for more in-depth data on the attacker.</param>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Hits while the box is hidden do nothing.
            if (bAppeared)
            {
                GotHit();
            }
        }
    }
}

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Watchers;

namespace SoG
{
    /// <summary>
    /// A lever that switches a train rail when hit.
    /// </summary>
    public class TrainSwitchLever : CrateArchetype
    {
        int iCounter;
        Bagmen.ToyFactoryTrainStuffBagman.SwitchRail xSwitch;
        public List<Bagmen.ToyFactoryTrainStuffBagman.Train> lxTrains;
        public bool bUnlocked;

        /// <summary>
        /// Constructs a lever object.
        /// </summary>
        /// <param name="p_iTimesToHitBeforeDestroy">Number of hits before destruction.</param>
        public TrainSwitchLever(int p_iTimesToHitBeforeDestroy)
            : base(p_iTimesToHitBeforeDestroy) //fRotationRate
        {
            // Knockback is switched off so hits never shove the lever.
            this.xBaseStats = new BaseStats(this);
            xBaseStats.bAllowKnockback = false;
        }

        public void SetInfo(Bagmen.ToyFactoryTrainStuffBagman.SwitchRail xSwitch, List<Bagmen.ToyFactoryTrainStuffBagman.Train> lxTrains)
        {
            this.xSwitch = xSwitch;
            this.lxTrains = lxTrains;
        }

        /// <summary>
        /// Only code 1 acts remotely: it flips the rail and plays the sound but leaves the lever
        /// animation unchanged.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            switch ((int)p_af[0])
            {
                case 0:
                    { break; }
                case 1:
                    {
                        CreateEffect();
                        xSwitch.Switch();
                        Program.game.xSoundSystem.PlayCue("TrainSwitch", xTransform);
                        break;
                    }
                case 2:
                    { break; }
            }
        }

        void CreateEffect()
        {
        }

        /// <summary>
        /// This lever is never destroyed
        /// </summary>
        public override void Destroy()
        {
        }

        /// <summary>
        /// Switches the rail when no train is close to the lever.
        /// </summary>
        public void GotHit()
        {
            // A locomotive within 25 units or a cart within 40 units blocks the switch, so a rail
            // is not flipped under a passing train.
            bool bSafe = true;
            // Requires SetInfo to have been called; lxTrains must not be null.
            foreach (Bagmen.ToyFactoryTrainStuffBagman.Train train in lxTrains)
            {
                if (train.enGraphicType == Bagmen.ToyFactoryTrainStuffBagman.Train.GraphicType.Engine01 && Vector2.Distance(train.xTransform.v2Pos, xTransform.v2Pos) < 25)
                { bSafe = false; }

                if (train.enGraphicType == Bagmen.ToyFactoryTrainStuffBagman.Train.GraphicType.Cart01 && Vector2.Distance(train.xTransform.v2Pos, xTransform.v2Pos) < 40)
                { bSafe = false; }
            }

            if (!bSafe)
            { return; }

            Program.game.xSoundSystem.PlayCue("TrainSwitch", xTransform);
            xSwitch.Switch();
            SendNetworkInstruction(1);
            // Animation 0 moves to 1, any other to 3; OnHitByAttack refuses hits while 1 or 3
            // plays.
            if (xRenderComponent.iActiveAnimation == 0)
            {
                xRenderComponent.SwitchAnimation(1);
            }
            else
            {
                xRenderComponent.SwitchAnimation(3);
            }
        }

        /// <summary>
        /// Switches without the train distance check and without sending a network instruction.
        /// </summary>
        public void Switch()
        {
            xSwitch.Switch();
            if (xRenderComponent.iActiveAnimation == 0)
            {
                xRenderComponent.SwitchAnimation(1);
            }
            else if (xRenderComponent.iActiveAnimation == 2)
            {
                xRenderComponent.SwitchAnimation(3);
            }
            else if (xRenderComponent.iActiveAnimation == 8)
            {
                xRenderComponent.SwitchAnimation(9);
            }
            else if (xRenderComponent.iActiveAnimation == 9)
            {
                xRenderComponent.SwitchAnimation(8);
            }
            else if (xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1)
            {
                 xRenderComponent.SwitchAnimation(8);
            }
            else
            {
                xRenderComponent.SwitchAnimation(9);
            }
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
            // Only player attacks on an unlocked lever count, and not while the switch animations
            // 1 or 3 are playing.
            if (xAtPhase.xOwner is PlayerEntity && bUnlocked && xRenderComponent.iActiveAnimation != 1 && xRenderComponent.iActiveAnimation != 3)
            {
                GotHit();
            }
        }
    }
}

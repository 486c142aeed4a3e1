/*
 * Turns a lood ball into a reward holder. TurnToChest rolls the main drop by ball type, marks the
 * ball hatched and switches its animation and collision group. An animation event then opens it
 * through LoodChest.InteractedWith for the local player, and the inherited Update pays the drop
 * out after the open delay.
 */
using Microsoft.Xna.Framework;


namespace SoG
{
    public class LoodBall : LoodChest
    {
        public int iCounterSinceHatch = 0;
        public bool bHatched = false;

        /// <summary>
        /// Each of the five ball types has a 1 in 25 chance of its egg, since Next(25) yields 0 to
        /// 24 and only 0 picks the egg. Any other enType leaves enMainDrop unchanged.
        /// </summary>
        public ItemCodex.ItemTypes TurnToChest()
        {
            if (enType == DynamicEnvironmentCodex.ObjectTypes.LoodBall_Gold)
            {
                if (CAS.RandomInLogic.Next(25) != 0)
                {
                    
                    // Hiding the item stops LoodChest.Update from showing a notice image for this
                    // drop.
                    enMainDrop = ItemCodex.ItemTypes._ArcadiaBlessings_LoodGold;
                    bHideItem = true;
                }
                else
                {
                    enMainDrop = ItemCodex.ItemTypes._Egg_GoldenLood;
                }
            }
            else if (enType == DynamicEnvironmentCodex.ObjectTypes.LoodBall_Health)
            {
                if (CAS.RandomInLogic.Next(25) != 0)
                {
                    enMainDrop = ItemCodex.ItemTypes._Consumable_HealthPotion;
                }
                else
                {
                    enMainDrop = ItemCodex.ItemTypes._Egg_HealthLood;
                }
            }
            else if (enType == DynamicEnvironmentCodex.ObjectTypes.LoodBall_Talent)
            {


                if (CAS.RandomInLogic.Next(25) != 0)
                {
                    enMainDrop = ItemCodex.ItemTypes._Special_TalentOrbPickup;
                }
                else
                {
                    enMainDrop = ItemCodex.ItemTypes._Egg_TalentLood;
                }
            }
            else if (enType == DynamicEnvironmentCodex.ObjectTypes.LoodBall_Treasure)
            {
                if (CAS.RandomInLogic.Next(25) != 0)
                {
                    

                    enMainDrop = CAS.RogueLikeSession.GetRandomNiceTreasure();
                }
                else
                {
                    enMainDrop = ItemCodex.ItemTypes._Egg_TreasureLood;
                }
            }
            else if (enType == DynamicEnvironmentCodex.ObjectTypes.LoodBall_Pin)
            {
                
                if (CAS.RandomInLogic.Next(25) != 0 && !CAS.IsDebugFlagSet("pinlood"))
                {
                    // A Null drop on a pin ball makes LoodChest.Update spawn a pin watcher instead
                    // of granting an item. The debug flag forces the egg.
                    enMainDrop = ItemCodex.ItemTypes.Null;
                }
                else
                {
                    enMainDrop = ItemCodex.ItemTypes._Egg_PinLood;
                }
            }
            bHatched = true;
            xRenderComponent.SwitchAnimation(110);
            xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
            return enMainDrop;
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // An animation event whose first value is 0 opens the ball as if the local player had
            // interacted with it.
            if (xIns.xEvent.afAlterableValues[0] == 0f)
            {
                this.InteractedWith(CAS.LocalPlayer);
            }

            
        }


        public override void Update()
        {
            base.Update();
            if (bHatched)
            {
                // Counts Update calls since TurnToChest ran.
                iCounterSinceHatch++;
            }
        }





        
    }
}

/*
 * Manages a tank's bounds, capacity, optional interaction collider and the fish inside it. SetInfo
 * seeds the tank's random generator from the session's first floor seed, or from 0 when there is
 * none. AddFish and the removal methods keep lxFishesInTank in step with each fish's registered
 * renderer, and Update steps each fish in list order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace SoG
{
    public partial class Aquarium : DynamicEnvironment
    {
        public bool bInteractable;
        public Collider colInteractCollider;

        public Rectangle recWaterBoundsInWorld;
        public Rectangle recSandBoundsInWorld;

        public bool bOwnedByLocalPlayer;

        public System.Random rand;

        public int iMaxFishes;

        public float fVirtualHeight;

        public List<Fish> lxFishesInTank = new List<Fish>();

        public void SetInfo(Rectangle recWaterBoundsInWorld, Rectangle recSandBoundsInWorld, int iMaxFishes, Collider colInteractCollider = null)
        {
            if (Program.game.xGameSessionData.xRogueLikeSession.liFloorSeeds.Count > 0)
            {
                rand = new System.Random(Program.game.xGameSessionData.xRogueLikeSession.liFloorSeeds[0]);
            }
            else
            {
                rand = new System.Random(0);
            }

            this.recWaterBoundsInWorld = recWaterBoundsInWorld;
            this.recSandBoundsInWorld = recSandBoundsInWorld;
            this.iMaxFishes = iMaxFishes;

            // A null collider leaves bInteractable and any earlier collider unchanged, so the tank
            // stays non-interactable unless it was set before.
            if (colInteractCollider != null)
            {
                this.colInteractCollider = colInteractCollider;
                bInteractable = true;
            }
        }

        public void AddFish(Fish xFish)
        {
            // Set fVirtualHeight before calling AddFish: the value is copied when the fish is
            // added, so later changes do not reach fish already in the tank.
            xFish.xRenderComponent.fVirtualHeight = fVirtualHeight;

            lxFishesInTank.Add(xFish);
        }

        public void RemoveFish(ItemCodex.ItemTypes enFishType)
        {
            // Removes only the first fish of the given type; if none matches, the list stays as it
            // is.
            for (int i = 0; i < lxFishesInTank.Count; i++)
            {
                if (lxFishesInTank[i].enFishType == enFishType)
                {
                    lxFishesInTank[i].xRenderComponent.Unregister();
                    lxFishesInTank.RemoveAt(i);
                    break;
                }
            }
        }

        public void ClearAquarium(bool bAndReturnFishes)
        {
            while (lxFishesInTank.Count > 0)
            {
                Fish xFish = lxFishesInTank[0];

                // Fish go back to the local player's inventory only when both flags hold;
                // otherwise they are just unregistered and dropped.
                if (bAndReturnFishes && bOwnedByLocalPlayer)
                {
                    CAS.LocalPlayer.xInventory.AddItem(xFish.enFishType, 1);
                }

                xFish.xRenderComponent.Unregister();
                lxFishesInTank.RemoveAt(0);
            }
        }

        public override void Update()
        {
            for (int i = 0; i < lxFishesInTank.Count; i++)
            {
                lxFishesInTank[i].Update();
            }
        }

    }
}

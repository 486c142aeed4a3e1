/*
 * Holds the state of one fish kept in an aquarium; the tank copies its virtual height onto the
 * render component when the fish is added, and finds or returns fish by their item type.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public partial class Aquarium : DynamicEnvironment
    {
        public partial class Fish : IEntity
        {
            #region Fields

            /// <summary>
            /// The tank unregisters this component whenever the fish leaves it.
            /// </summary>
            public AnimatedRenderComponent xRenderComponent;

            public float fVelocity;
            public float fTargetVelocity;
            public float fMaxVelocity;
            public float fMinVelocity;
            public Vector2 v2Direction;
            public Vector2 v2WantDirecton;
            public Aquarium xOwnerAquarium;

            public ItemCodex.ItemTypes enFishType;

            public int iCounter;
            public bool bImmobile;

            public float fBaseYOffset;
            public float fNewTargetYOffset;
            private bool bFloaterType = false;

            #endregion
        }
    }
}

using Microsoft.Xna.Framework;

namespace Behaviours
{
    /// <summary>
    /// Something a monkey can flag, lift and throw: enemies (through their behaviour) and throw things.
    /// </summary>
    public interface CanBePickedUp
    {
        bool CanBePickedUp();
        void Monkey_FlagForPickup(MonkeyAI xCarrier);
        void Monkey_Pickup();
        void Monkey_Throw(Vector2 v2TargetPos);
    }
}

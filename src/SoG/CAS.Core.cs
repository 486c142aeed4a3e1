namespace SoG
{
    public partial class CAS
    {
        /// <summary>A camera that stays at the origin, for render components drawn in screen space.</summary>
        public static readonly Camera StaticCamera = new Camera();

        public static int iFrameRate { get { return Program.game.iFrameRate; } }

        /// <summary>Instruction IDs that behaviours send to their copies on the clients.</summary>
        public enum Instructions : byte
        {
            is_interactable,
            not_interactable,
            collider_off,
            speed_1,
            speed_2,
            speed_3,
        }

        /// <summary>Animation IDs shared by effects built in code.</summary>
        public static class AnimationFrames
        {
            public enum General : ushort
            {
                Idle,
                Trigger,
                FInalFrame,
            }

            public enum DadIceSpikePartTransform
            {
                RedRoot,
            }
        }
    }
}

/*
 * Mounts a flickering light on an Enemy and keeps it placed on a fixed point of the enemy's
 * sprite. A static table, filled by Init, gives a pixel offset for each frame of each enemy
 * animation. On every update, the offset for the enemy's active animation and rendered frame, less
 * that animation's position offset, becomes the light's render offset. The light's alpha is then
 * copied from the enemy's sprite, so it appears and vanishes with it. Init must run before any
 * instance updates; with an empty table, no offset is applied.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace SoG
{
    public class JackLanternLight : DynamicLight
    {
        /// <summary>
        /// Keyed by the enemy's animation id, with one offset per rendered frame. An array needs an
        /// entry for every frame its animation can render, because Update indexes it without a
        /// bounds check.
        /// </summary>
        public static Dictionary<ushort, Vector2[]> iav2OffsetsInAnimation = new Dictionary<ushort, Vector2[]>();

        static public void Init()
        {
            iav2OffsetsInAnimation[0] = new Vector2[] { new Vector2(12, 26), new Vector2(12, 23), new Vector2(12, 22), new Vector2(12, 19), new Vector2(12, 19), new Vector2(12, 19), new Vector2(12, 19), new Vector2(11, 22), new Vector2(12, 24), new Vector2(12, 26), new Vector2(12, 28), new Vector2(12, 29), new Vector2(12, 29), new Vector2(12, 28) };
            iav2OffsetsInAnimation[1] = new Vector2[] { new Vector2(25, 36), new Vector2(25, 32), new Vector2(25, 32), new Vector2(25, 29), new Vector2(25, 29), new Vector2(25, 28), new Vector2(25, 29), new Vector2(25, 32), new Vector2(25, 34), new Vector2(25, 35), new Vector2(25, 37), new Vector2(25, 39), new Vector2(25, 38), new Vector2(25, 38) };
            iav2OffsetsInAnimation[2] = new Vector2[] { new Vector2(23, 35), new Vector2(23, 32), new Vector2(23, 30), new Vector2(23, 29), new Vector2(23, 28), new Vector2(23, 28), new Vector2(23, 28), new Vector2(23, 32), new Vector2(23, 32), new Vector2(23, 33), new Vector2(23, 35), new Vector2(23, 37), new Vector2(23, 38), new Vector2(23, 37), new Vector2(23, 37) };
            iav2OffsetsInAnimation[3] = new Vector2[] { new Vector2(7, 36), new Vector2(7, 33), new Vector2(7, 32), new Vector2(7, 29), new Vector2(7, 29), new Vector2(7, 29), new Vector2(7, 29), new Vector2(7, 32), new Vector2(7, 34), new Vector2(7, 36), new Vector2(7, 38), new Vector2(7, 39), new Vector2(7, 39), new Vector2(7, 38) };
            iav2OffsetsInAnimation[4] = new Vector2[] { new Vector2(16, 26), new Vector2(13, 29), new Vector2(11, 30), new Vector2(11, 31), new Vector2(13, 32), new Vector2(13, 30), new Vector2(9, 26), new Vector2(27, 22), new Vector2(38, 27), new Vector2(34, 30), new Vector2(32, 30), new Vector2(28, 32), new Vector2(23, 28), new Vector2(17, 24), new Vector2(14, 25) };
            iav2OffsetsInAnimation[5] = new Vector2[] { new Vector2(26, 29), new Vector2(26, 29), new Vector2(18, 27), new Vector2(13, 31), new Vector2(7, 32),  new Vector2(6, 30),  new Vector2(18, 28), new Vector2(31, 28), new Vector2(33, 23), new Vector2(28, 19), new Vector2(21, 19), new Vector2(22, 23), new Vector2(27, 25), new Vector2(30, 28), new Vector2(28, 29) };
            iav2OffsetsInAnimation[6] = new Vector2[] { new Vector2(31, 33), new Vector2(35, 32), new Vector2(40, 30), new Vector2(40, 31), new Vector2(37, 32), new Vector2(36, 31), new Vector2(42, 31),  new Vector2(21, 35), new Vector2(7, 32),  new Vector2(6, 28),  new Vector2(7, 30),  new Vector2(7, 32),  new Vector2(11, 32), new Vector2(22, 33), new Vector2(29, 32) };
            iav2OffsetsInAnimation[7] = new Vector2[] { new Vector2(16, 28), new Vector2(17, 28), new Vector2(24, 27), new Vector2(29, 31), new Vector2(35, 32), new Vector2(36, 30), new Vector2(24, 29), new Vector2(12, 31), new Vector2(9, 23),  new Vector2(15, 18), new Vector2(18, 19), new Vector2(21, 23), new Vector2(16, 24), new Vector2(12, 28), new Vector2(14, 29) };
            iav2OffsetsInAnimation[8] = new Vector2[] { new Vector2(13, 35), new Vector2(13, 34) };
            iav2OffsetsInAnimation[9] = new Vector2[] { new Vector2(25, 39), new Vector2(25, 38) };
            iav2OffsetsInAnimation[10] = new Vector2[] { new Vector2(23, 38), new Vector2(23, 36) };
            iav2OffsetsInAnimation[11] = new Vector2[] { new Vector2(7, 39), new Vector2(7, 38) };
        }
        public Enemy xEnemy;

        /// <summary>
        /// Runs after the base constructor, replacing its fresh transform with the enemy's and
        /// pointing the render component at it. Fade destruction, a scale of 0.3 and a 0.3 flicker
        /// over an 80-frame cycle are then set, and the light texture is registered as animation 0.
        /// </summary>
        public JackLanternLight(Enemy xEn)
        {
            xMountObject = xEn;
            xTransform = xEn.xTransform;
            xRenderComponent.xTransform = xTransform;

            xEnemy = xEn;

            enDestructionType = DestructionType.Fade;

            SetScale(0.3f);
            fFlicker = 0.3f;
            iFlickerInterval = 40;
            xRenderComponent.dixAnimations.Add(0, new Animation(0, 0, Program.GetTheGame().xRenderMaster.dstxLightSources["OmniLightRad100"], new Vector2(100, 100), 4, 1, 200, 200, 0, 0, 1, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]));

        }

        /// <summary>
        /// The base update runs first, so the following and flicker happen before the offset and
        /// alpha here are applied.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Animations with no entry keep the last offset set. For example, animation 0 on
            // rendered frame 3 gives (12, 19) minus that animation's v2PositionOffset.
            if (iav2OffsetsInAnimation.ContainsKey(xEnemy.xRenderComponent.iActiveAnimation))
                xRenderComponent.v2OffsetRenderPos = iav2OffsetsInAnimation[xEnemy.xRenderComponent.iActiveAnimation][xEnemy.xRenderComponent.GetCurrentAnimation().iRenderedFrame] - xEnemy.xRenderComponent.GetCurrentAnimation().v2PositionOffset;

            // This replaces whatever alpha the base update set, including the flicker and the
            // fade.
            xRenderComponent.fAlpha = xEnemy.xRenderComponent.fAlpha;
        }



    }
}

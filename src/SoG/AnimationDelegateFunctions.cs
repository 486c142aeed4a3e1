/*
 * Two static hooks, each adding one chimney smoke effect at a fixed point with the same motion
 * arguments, then raising the new effect's virtual height to 1000.
 */
using Microsoft.Xna.Framework;
using System.Runtime.Serialization.Formatters.Binary;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    // Any game specifc functions go here
    public class AnimationDelegateFunctions
    {
        public static void _Winterland_ChimneySmoke_Small()
        {
            Program.game._EffectMaster_AddEffect(
            new _Effect_ChimneySmoke(new Vector2(287, 272), SortedAnimated.SortedAnimatedEffects.ChimneySmoke,
                new Vector2(-0.75f, -0.25f), 6000, new Vector2(0, -1))).xRenderComponent.fVirtualHeight = 1000f;
        }
        /// <summary>
        /// Differs from the small variant only in its spawn point, (92, 258) instead of (287, 272).
        /// </summary>
        public static void _Winterland_ChimneySmoke_Medium()
        {
            Program.game._EffectMaster_AddEffect(
            new _Effect_ChimneySmoke(new Vector2(92, 258), SortedAnimated.SortedAnimatedEffects.ChimneySmoke,
                new Vector2(-0.75f, -0.25f), 6000, new Vector2(0, -1))).xRenderComponent.fVirtualHeight = 1000f;
        }
    }
}

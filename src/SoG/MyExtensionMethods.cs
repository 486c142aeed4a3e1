/*
 * Adds a Vector2 normalization that returns (1, 0) for the zero vector instead of normalizing it.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG
{
    public static class MyExtensionMethods
    {
        public static Vector2 SafeNormalized ( this Vector2 v2 )
        {
            if ( v2 == Vector2.Zero )
                return new Vector2( 1f, 0f );
            Vector2 retval = v2;
            retval.Normalize();
            return retval;
        }
    }
}

/*
 * Requests an instance of each given object type ahead of use, passing the NotLoaded region and
 * discarding each result.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SoG
{
    public partial class DynamicEnvironmentCodex
    {
        //Loads up stuff IN ADVANCE
        public static void PreLoadMany(params ObjectTypes[] aenType)
        {
            // With no arguments nothing runs; a type listed twice is requested twice.
            for (int i = 0; i < aenType.Length; i++)
                GetObjectInstance(aenType[i], Level.WorldRegion.NotLoaded);
        }
    }
}

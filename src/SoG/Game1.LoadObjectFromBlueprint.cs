/*
 * Stores a level object blueprint's collider layer mask and height modifier in instance fields,
 * then forwards its remaining data to the other overload.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        public void _LevelLoading_LoadObject(LevelBlueprint.LevelObjectBlueprint xBP)
        {
            // int.MaxValue means no specific layer, so it is stored as the mask unchanged.
            if (xBP.iColliderLayers != int.MaxValue)
            {
                __iColliderLayerInObjectLoad = Utility.CreateIntMask(new int[] { xBP.iColliderLayers });
            }
            else
            {
                __iColliderLayerInObjectLoad = int.MaxValue;
            }
            if (LevelLoading.Loader.afCurrentHeightLayers != null && xBP.iColliderLayers != int.MaxValue)
            {
                // Layers count from one, so layer 2 reads element 1.
                __iHeightModInObjectLoad = LevelLoading.Loader.afCurrentHeightLayers[xBP.iColliderLayers - 1];
            }
            else
            {
                __iHeightModInObjectLoad = 0.0f;
            }
            // Both fields are assigned before this call.
            _LevelLoading_LoadObject(xBP.enObject, xBP.v2Position, xBP.bCreateCollider, xBP.fHeight);
        }
    }
}

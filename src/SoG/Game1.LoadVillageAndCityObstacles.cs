/*
 * Builds one static piece of village or city scenery for each call. The requested object kind
 * picks a texture, a draw offset and, if asked for, a movement collider. The finished render
 * component is then handed to the render master. Most branches of the long if/else chain work in
 * the same order: create the sprite, set its offset, adjust virtual height or flip where needed,
 * then build, flag, register and layer the collider. The sprite and collider read their position
 * from one shared TransformComponent. Two Game1 fields set outside this method,
 * __iColliderLayerInObjectLoad and __iHeightModInObjectLoad, feed each collider's layer and each
 * sprite's final virtual height.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Creates the environment object for enObject at v2Pos. bCreateCollider only decides
        /// whether a movement collider is built and registered; the sprite is set up and registered
        /// for rendering either way. fHeight is read only by the water tank branch, where it raises
        /// the animated effect's virtual height. The method returns nothing and keeps no reference
        /// to the new environment; only its components are passed on to the render and collision
        /// masters.
        /// </summary>
        public void _LoadObject_Village_MiscObstacles(Microsoft.Xna.Framework.Vector2 v2Pos, bool bCreateCollider, float fHeight, LevelBlueprint.StaticObject enObject)
        {
            // The branches below write into xNewEnvironment.xCollisionComponent without creating
            // it, so they depend on that component already existing once this constructor returns.
            StaticEnvironment xNewEnvironment = new StaticEnvironment();
            // This single transform is passed to every collider built below and is assigned to the
            // render component after the chain. The sprite and its collider therefore read their
            // position from the same object rather than from two copies of v2Pos.
            xNewEnvironment.xTransform = new TransformComponent(v2Pos);
            // Read once, after the object chain, to choose between the sorted and below-sorted
            // render registries.
            RenderMaster.SubRenderLayer enRenderLayer = RenderMaster.SubRenderLayer.Sorted;


            #region FENCES
            #region Flowerbed01
            // The branches of this chain are exclusive: only the first one whose enum value equals
            // enObject configures the object. Control then falls through to the shared scale,
            // transform, height and registration steps at the end of the method.
            if (enObject == LevelBlueprint.StaticObject._Village_Flowerbed_Horizontal01)
            {
                // Each texture is loaded by asset path from the level master's region content, so
                // the path string has to match the asset name exactly, folder included.
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Village/MiscDecor/rabatt01"));

                // Draw offset of the sprite relative to the transform. The village branches give
                // their colliders fixed offsets of their own and never read this value, so
                // changing it moves only the picture, not the collision shape.
                xNewEnvironment.xRenderComponent.v2Offset = new Microsoft.Xna.Framework.Vector2(21, 9);

                // When bCreateCollider is false the flowerbed is still drawn and registered for
                // rendering, but no movement collider is assigned or registered for it.
                if (bCreateCollider)
                {
                    // A 38 by 13 box with no rotation, offset (0, 1) from the shared transform.
                    // The third constructor argument is an angle in radians, which the single log
                    // below uses for its tilt.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(38, 13, 0, new Microsoft.Xna.Framework.Vector2(0, 1), xNewEnvironment.xTransform, 20, null);
                    // bIsLarge and bStaticKnockback are set explicitly in every branch instead of
                    // being left at their defaults. Only the statue and potted palm branches set
                    // bIsLarge to true.
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    // Every collider branch follows the same order: assign xMovementCollider, set
                    // its flags, register it with the collision master, then change the collision
                    // component's layer.
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    // Village objects and the two practice dummies pass
                    // __iColliderLayerInObjectLoad unchanged. The other city objects pass it
                    // through Utility.AddIntFlag with 31. Keep to the matching group when adding
                    // or moving an object.
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._Village_Flowerpot01)
            {
                // The flowerpot uses the door decoration texture with sprite offset (8, 18).
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Village/MiscDecor/Doordecor01"));
                xNewEnvironment.xRenderComponent.v2Offset = new Microsoft.Xna.Framework.Vector2(8, 18);

                if (bCreateCollider)
                {
                    // Small round props use a SphereCollider. Its 4f size and its (0, -1) offset
                    // are fixed numbers that do not depend on the (8, 18) sprite offset above.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new SphereCollider(4f, new Microsoft.Xna.Framework.Vector2(0, -1), xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }
            }
            #endregion
            #region Logs
            else if (enObject == LevelBlueprint.StaticObject._Village_Logs_FiveStapleBranch)
            {
                // The log stack uses a sprite offset of (16, 14) and an 11f sphere shifted one
                // unit to the left, at (-1, 0).
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Village/MiscDecor/LumberGrass_Stack"));
                xNewEnvironment.xRenderComponent.v2Offset = new Microsoft.Xna.Framework.Vector2(16, 14);

                if (bCreateCollider)
                {
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new SphereCollider(11f, new Microsoft.Xna.Framework.Vector2(-1, 0), xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._Village_Logs_OneLonely)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Village/MiscDecor/LumberGrass_02"));
                xNewEnvironment.xRenderComponent.v2Offset = new Microsoft.Xna.Framework.Vector2(11, 9);

                // The single log's virtual height is lowered by 20 here. __iHeightModInObjectLoad
                // is added later at the end of the method, so the two add up. With a starting
                // height of 0 and a mod of 0, the log ends at -20.
                xNewEnvironment.xRenderComponent.fVirtualHeight -= 20;

                if (bCreateCollider)
                {
                    // A 20 by 7 box turned by MathHelper.ToRadians(-45), about -0.785 radians,
                    // with a zero offset so it sits directly on the transform. It is the only
                    // rotated collider in this method.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(20, 7, MathHelper.ToRadians(-45), Microsoft.Xna.Framework.Vector2.Zero, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    // Only this log sets bIsFlatCollider, together with its lowered virtual
                    // height.
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsFlatCollider = true;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }
            }
            #endregion
            #region Campfire
            else if (enObject == LevelBlueprint.StaticObject._Village_Misc_Campfire)
            {
                // The campfire is placed among village objects, but its texture comes from the
                // Forest sprite folder. That asset therefore has to be loadable through the same
                // region content manager that the village uses.
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Forest/campfire"));
                xNewEnvironment.xRenderComponent.v2Offset = new Microsoft.Xna.Framework.Vector2(13, 2);

                if (bCreateCollider)
                {
                    // The (0, 6) offset moves the sphere six units along +Y, which in XNA screen
                    // space is downward. Most other round props here use (0, -1).
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new SphereCollider(11f, new Microsoft.Xna.Framework.Vector2(0, 6), xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }
            }
            #endregion
            #region Well
            else if (enObject == LevelBlueprint.StaticObject._Village_Well01)
            {
                // The well has the tallest village sprite offset, (27, 38).
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Village/MiscDecor/Well"));
                xNewEnvironment.xRenderComponent.v2Offset = new Microsoft.Xna.Framework.Vector2(27, 38);

                if (bCreateCollider)
                {
                    // The 14f sphere is the largest of the village sphere colliders; the others
                    // are 4f, 6f and 11f.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new SphereCollider(14f, new Microsoft.Xna.Framework.Vector2(0, -1), xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }
            }
            #endregion
            #region Horizontal fences
            else if (enObject == LevelBlueprint.StaticObject._Village_FenceHorizontal4PieceLightBrown)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Village/MiscDecor/FenceHorizontal4PieceLight"));
                // The x offset of 24 is half of the 48-unit box width below, so the box lines up
                // with the drawn fence when its offset is (0, -1).
                xNewEnvironment.xRenderComponent.v2Offset = new Microsoft.Xna.Framework.Vector2(24f, 16f);

                if (bCreateCollider)
                {
                    // A thin 48 by 7 box, one unit up from the transform. All three horizontal
                    // fences share the 7-unit depth and the (0, -1) offset.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(48, 7, 0, new Microsoft.Xna.Framework.Vector2(0, -1), xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._Village_FenceHorizontal8PieceLightBrown)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Village/MiscDecor/FenceHorizontal8PieceLightBrown"));
                // The 8-piece fence uses x offset 53. Twice that is 106, against a box width of
                // 107 below.
                xNewEnvironment.xRenderComponent.v2Offset = new Microsoft.Xna.Framework.Vector2(53f, 16f);

                if (bCreateCollider)
                {
                    // A 107 by 7 box, the widest collider in this method.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(107, 7, 0, new Microsoft.Xna.Framework.Vector2(0, -1), xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._Village_FenceHorizontal8PieceDarkBrown)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Village/MiscDecor/FenceHorizontal8PieceDarkBrown"));
                // The dark fence shares the light 8-piece fence's (53, 16) sprite offset.
                xNewEnvironment.xRenderComponent.v2Offset = new Microsoft.Xna.Framework.Vector2(53f, 16f);

                if (bCreateCollider)
                {
                    // Unlike the light version, this box is 84 wide rather than 107. The two
                    // fences are therefore not interchangeable by texture alone.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(84, 7, 0, new Microsoft.Xna.Framework.Vector2(0, -1), xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }
            }
            #endregion
            #endregion


            else if (enObject == LevelBlueprint.StaticObject._Village_Bucket_Water)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Village/MiscDecor/bucket"));
                // Vector2 here is the same Microsoft.Xna.Framework.Vector2 written in full above;
                // the using directive makes the short name available.
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(9, 14);

                if (bCreateCollider)
                {
                    // The bucket's 6f sphere sits at (0, -1), the same offset as the flowerpot and
                    // the well.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new SphereCollider(6f, new Microsoft.Xna.Framework.Vector2(0, -1), xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }
            }



            #region City
            else if (enObject == LevelBlueprint.StaticObject._City_Lamppost)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/streetlight"));
                // The city branches set v2Offset before building the collider, because the
                // collider offset below is computed from it.
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(5, 87);

                if (bCreateCollider)
                {
                    // City colliders name a point in the same coordinates as v2Offset and then
                    // subtract v2Offset, which gives the collider's offset from the transform.
                    // Here (10, 85) - (5, 87) = (5, -2). Moving the v2Offset assignment after this
                    // line would change the result.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new SphereCollider(4f, new Vector2(10, 85) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    // Utility.AddIntFlag with 31 produces the layer value used by most city
                    // objects. The plain __iColliderLayerInObjectLoad is left untouched.
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Decorative_Flowers01)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/decorative_flowers01"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(2, 17);

                if (bCreateCollider)
                {
                    // (17, 17) - (2, 17) = (15, 0), so the 32 by 12 box starts 15 units to the
                    // right of the transform.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(32, 12, 0, new Vector2(17, 17) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Decorative_Flowers02)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/decorative_flowers02"));
                // The second flower bed's sprite offset differs from the first only in y, at 19
                // instead of 17.
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(2, 19);

                if (bCreateCollider)
                {
                    // The collider point's y moves with the offset, so (17, 19) - (2, 19) again
                    // gives (15, 0). Both flower beds end up with identical colliders.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(32, 12, 0, new Vector2(17, 19) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Bush_Shield)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/bush_shield"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(7, 34);

                if (bCreateCollider)
                {
                    // (13, 32) - (7, 34) = (6, -2) for the 16 by 9 box.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(16, 9, 0, new Vector2(13, 32) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Bush_Sword)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/bush_sword"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(6, 29);

                if (bCreateCollider)
                {
                    // (21, 29) - (6, 29) = (15, 0) for a wider but shallower 34 by 8 box.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(34, 8, 0, new Vector2(21, 29) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Market_Fish)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/market_fish"));
                // The market stalls share a tall sprite offset of y 62.
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(5, 62);

                if (bCreateCollider)
                {
                    // (30, 60) - (5, 62) = (25, -2) for a 54 by 13 box.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(54, 13, 0, new Vector2(30, 60) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Market_Hag)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/market_hag"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(4, 62);

                if (bCreateCollider)
                {
                    // This stall uses x offset 4 and a 58 by 12 box. (34, 61) - (4, 62) = (30,
                    // -1), slightly different from the other stalls.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(58, 12, 0, new Vector2(34, 61) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Market_Maps)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/market_maps"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(5, 62);

                if (bCreateCollider)
                {
                    // Same sprite offset, box size and collider point as the fish stall, giving
                    // the same (25, -2) offset.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(54, 13, 0, new Vector2(30, 60) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Market_Hair)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/market_hair"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(5, 62);

                if (bCreateCollider)
                {
                    // Also identical to the fish stall's numbers; only the texture path differs.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(54, 13, 0, new Vector2(30, 60) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Bigprops_Schoolbell)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/schoolbell"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(3, 32);

                if (bCreateCollider)
                {
                    // (16, 34) - (3, 32) = (13, 2). The collider point lies two units below the
                    // sprite offset here.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(30, 6, 0, new Vector2(16, 34) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Bigprops_Librarysign)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/librarysign"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(2, 42);

                if (bCreateCollider)
                {
                    // A long, thin 65 by 5 box. (33, 42) - (2, 42) = (31, 0).
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(65, 5, 0, new Vector2(33, 42) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Bigprops_Lina)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/lina"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(11, 35);

                if (bCreateCollider)
                {
                    // This prop gets two 10 by 8 boxes. The first is at (10, 35) - (11, 35) = (-1,
                    // 0).
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(10, 8, 0, new Vector2(10, 35) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));

                    // The second box is at (129, 35) - (11, 35) = (118, 0), 119 units to the right
                    // of the first. Both boxes are registered with the collision master, but
                    // xMovementCollider holds only this second one when the method returns.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(10, 8, 0, new Vector2(129, 35) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            #region Cafe
            else if (enObject == LevelBlueprint.StaticObject._City_Cafe_Table01)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/cafe_table01"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(9, 17);

                // Cafe tables raise their virtual height by 7 before __iHeightModInObjectLoad is
                // added at the end. With a mod of 2, a table ends 9 above its starting height.
                xNewEnvironment.xRenderComponent.fVirtualHeight += 7;

                if (bCreateCollider)
                {
                    // A 44 by 30 box. (20, 23) - (9, 17) = (11, 6).
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(44, 30, 0, new Vector2(20, 23) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Cafe_Table02)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/cafe_table02"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(9, 17);

                xNewEnvironment.xRenderComponent.fVirtualHeight += 7;

                if (bCreateCollider)
                {
                    // Same numbers as the first table, so this collider is also offset (11, 6).
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(44, 30, 0, new Vector2(20, 23) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Cafe_Table03)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/cafe_table03"));
                // The third table's sprite offset has y 18 instead of 17.
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(9, 18);

                xNewEnvironment.xRenderComponent.fVirtualHeight += 7;

                if (bCreateCollider)
                {
                    // The collider point stays (20, 23), so the offset becomes (20, 23) - (9, 18)
                    // = (11, 5), one unit higher than the other two tables.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(44, 30, 0, new Vector2(20, 23) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Cafe_Chair01Down)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/cafe_chair01a"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(5, 23);

                if (bCreateCollider)
                {
                    // A 14 by 12 box. (7, 21) - (5, 23) = (2, -2).
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(14, 12, 0, new Vector2(7, 21) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Cafe_Chair01Left)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/cafe_chair01b"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(5, 24);

                if (bCreateCollider)
                {
                    // A 16 by 8 box. (7, 24) - (5, 24) = (2, 0).
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(16, 8, 0, new Vector2(7, 24) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Cafe_Chair01Right)
            {
                // The right-facing chair reuses the left chair's texture and mirrors it with the
                // flip below.
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/cafe_chair01b"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(6, 24);
                // FlipHorizontally mirrors only the drawn sprite. The collider is built from its
                // own numbers and is not flipped.
                xNewEnvironment.xRenderComponent.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;

                if (bCreateCollider)
                {
                    // The sprite offset x and the collider point x both move up by one compared
                    // with the left chair: (8, 24) - (6, 24) = (2, 0). The collider therefore
                    // stays where the left chair's is.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(16, 8, 0, new Vector2(8, 24) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Cafe_Chair02Down)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/cafe_chair02a"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(5, 23);

                if (bCreateCollider)
                {
                    // The second chair style repeats the first style's down-facing numbers, giving
                    // (2, -2).
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(14, 12, 0, new Vector2(7, 21) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Cafe_Chair02Left)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/cafe_chair02b"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(5, 24);

                if (bCreateCollider)
                {
                    // Same as the first style's left chair: (2, 0).
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(16, 8, 0, new Vector2(7, 24) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Cafe_Chair02Right)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/cafe_chair02b"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(6, 24);
                xNewEnvironment.xRenderComponent.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;

                if (bCreateCollider)
                {
                    // Mirrored like the first style's right chair: (8, 24) - (6, 24) = (2, 0).
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(16, 8, 0, new Vector2(8, 24) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            #endregion

            else if (enObject == LevelBlueprint.StaticObject._City_Misc_Practicetarget)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/practicetarget"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(8, 28);
                // This target is always drawn flipped; no unflipped variant is set up in this
                // method.
                xNewEnvironment.xRenderComponent.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;


                if (bCreateCollider)
                {
                    // A 29 by 10 box. (14, 27) - (8, 28) = (6, -1).
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(29, 10, 0, new Vector2(14, 27) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Misc_Dummy01)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/practicedummy01"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(14, 35);

                if (bCreateCollider)
                {
                    // (16, 34) - (14, 35) = (2, -1) for a 30 by 6 box.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(30, 6, 0, new Vector2(16, 34) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    // The practice dummies pass __iColliderLayerInObjectLoad unchanged, unlike the
                    // surrounding city objects.
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Misc_Dummy02)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/practicedummy02"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(14, 35);

                if (bCreateCollider)
                {
                    // A narrower 26 by 6 box. (13, 35) - (14, 35) = (-1, 0).
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(26, 6, 0, new Vector2(13, 35) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Misc_Weaponbucket)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/weaponbucket"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(3, 26);

                if (bCreateCollider)
                {
                    // The city's only sphere collider computed from v2Offset: (9, 23) - (3, 26) =
                    // (6, -3), with size 6f.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new SphereCollider(6f, new Vector2(9, 23) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Misc_Watertank)
            {
                // The water tank also adds an animated SortedAnimated effect at v2Pos through the
                // effect master. It is created with RenderMaster.SubRenderLayer.Unregistered and
                // Level.WorldRegion.NotLoaded.
                IEffect xEffect = _EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_EvergrindCity_SmithWater, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // fHeight is added only to the effect's virtual height. The environment's own
                // render component does not receive fHeight; at the end it gets only
                // __iHeightModInObjectLoad.
                xEffect.xRenderComponent.fVirtualHeight += fHeight;
                // The environment's render component uses RenderMaster.txNullTex instead of a
                // loaded texture. It still goes through the shared registration at the end, like
                // every other branch.
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(RenderMaster.txNullTex);
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(1, 35);

                if (bCreateCollider)
                {
                    // A large 30 by 38 box. (13, 28) - (1, 35) = (12, -7).
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(30, 38, 0, new Vector2(13, 28) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }


            #region Park

            else if (enObject == LevelBlueprint.StaticObject._City_Misc_Parkbench)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/parkbench"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(1, 21);

                if (bCreateCollider)
                {
                    // A 42 by 12 box. (17, 22) - (1, 21) = (16, 1).
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(42, 12, 0, new Vector2(17, 22) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Misc_Parkbush)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/parkbush"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(10, 35);

                if (bCreateCollider)
                {
                    // A 26 by 12 box. (16, 35) - (10, 35) = (6, 0).
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(26, 12, 0, new Vector2(16, 35) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Misc_StatueRight)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Statue"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(11, 41);

                if (bCreateCollider)
                {
                    // The collider point equals the sprite offset, so (11, 41) - (11, 41) gives a
                    // zero offset and the 22 by 11 box sits on the transform.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(22, 11, 0, new Vector2(11, 41) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    // Statues and potted palms are the only objects here with bIsLarge set to
                    // true.
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = true;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Misc_StatueLeft)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Statue"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(11, 41);
                // The left statue mirrors the same texture. Its offset and collider point are
                // unchanged, so only the drawing is flipped.
                xNewEnvironment.xRenderComponent.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;

                if (bCreateCollider)
                {
                    // The mirrored statue's box is 19 wide instead of 22, still with a zero
                    // offset.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(19, 11, 0, new Vector2(11, 41) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = true;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Misc_PottedPalmRight)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/KrukusSork"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(15, 32);

                if (bCreateCollider)
                {
                    // A 16 by 10 box. (14, 31) - (15, 32) = (-1, -1).
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(16, 10, 0, new Vector2(14, 31) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = true;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Misc_PottedPalmLeft)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/KrukusSork"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(15, 32);
                xNewEnvironment.xRenderComponent.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;

                if (bCreateCollider)
                {
                    // The flipped palm keeps the (-1, -1) collider offset of the unflipped one;
                    // the box is not mirrored with the sprite.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(16, 10, 0, new Vector2(14, 31) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = true;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Misc_PottedPalmWhiteRight)
            {
                // The white palm variants load a different texture but reuse every number of the
                // plain palms.
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/KrukusBork"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(15, 32);

                if (bCreateCollider)
                {
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(16, 10, 0, new Vector2(14, 31) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = true;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._City_Misc_PottedPalmWhiteLeft)
            {
                xNewEnvironment.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/KrukusBork"));
                xNewEnvironment.xRenderComponent.v2Offset = new Vector2(15, 32);
                xNewEnvironment.xRenderComponent.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;

                if (bCreateCollider)
                {
                    // Same (-1, -1) offset as the other three palm branches.
                    xNewEnvironment.xCollisionComponent.xMovementCollider = new BoxCollider(16, 10, 0, new Vector2(14, 31) - xNewEnvironment.xRenderComponent.v2Offset, xNewEnvironment.xTransform, 20, null);
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bIsLarge = true;
                    xNewEnvironment.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(xNewEnvironment.xCollisionComponent.xMovementCollider);
                    xNewEnvironment.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }

            #endregion

            #endregion City


            // Every object is drawn at scale 1, whatever the branch set up.
            xNewEnvironment.xRenderComponent.fScale = 1;

            // The render component gets the shared transform only here, after the branch. Any
            // branch code that tried to read the sprite's transform before this line would not see
            // xNewEnvironment.xTransform yet.
            xNewEnvironment.xRenderComponent.xTransform = xNewEnvironment.xTransform;
            // Added after the per-object adjustments, so it stacks with them. A cafe table with a
            // mod of 3 ends up 7 + 3 = 10 above its starting height.
            xNewEnvironment.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
            // Registration with the render master comes last, after scale, transform and virtual
            // height are final. The chosen registry depends on enRenderLayer.
            if (enRenderLayer == RenderMaster.SubRenderLayer.Sorted)
            {
                xRenderMaster.RegisterSortedRenderComponent(xNewEnvironment.xRenderComponent);
            }
            else if (enRenderLayer == RenderMaster.SubRenderLayer.BelowSorted)
            {
                xRenderMaster.RegisterBelowSorted(xNewEnvironment.xRenderComponent);
            }
        }
    }
}

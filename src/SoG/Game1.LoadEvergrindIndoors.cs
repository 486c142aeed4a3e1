/*
 * Builds one static indoor prop of Evergrind City from a blueprint enum value and hands its parts
 * to the render and collision systems. A single method compares the enum against a long if/else
 * chain. Each branch picks a texture and draw offset, and many branches also add one or more
 * blocking box or sphere colliders; an unmatched value throws. The colliders and the sprite share
 * one TransformComponent built from the given position. Two Game1 fields are read on every call,
 * __iColliderLayerInObjectLoad for collider layers and __iHeightModInObjectLoad for draw height,
 * so their values at call time decide how each prop is layered and sorted.
 */
namespace SoG
{
    using System;
    using System.Windows.Forms;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Creates the prop named by enObject at v2Pos. bCreateCollider only matters in branches
        /// that define a collider; sprite-only props such as the anvil or the rails ignore it.
        /// fHeight becomes the render component's virtual height before the load-wide height mod is
        /// added. Nothing is returned and the StaticEnvironment is not stored here, so the object
        /// lives on only through the components it registers with xRenderMaster and
        /// xCollisionMaster.
        /// </summary>
        public void _LoadObject_EvergrindIndoorsStuff(Vector2 v2Pos, bool bCreateCollider, float fHeight, LevelBlueprint.StaticObject enObject)
        {
            StaticEnvironment Obj = new StaticEnvironment();

            // The transform is built before any branch because every collider constructor below
            // takes Obj.xTransform. The render component is tied to the same instance at the end,
            // so the colliders and the sprite follow one position object.
            Obj.xTransform = new TransformComponent(v2Pos);

            // In every collider branch, placement is written as a point in the same coordinates as
            // v2Offset, minus v2Offset itself. Here (29, 18) - (29, 18) gives a collider offset of
            // (0, 0). Changing v2Offset alone moves the collider offset the opposite way unless
            // the first vector is changed with it.
            if (enObject == LevelBlueprint.StaticObject._City_Smithy_DeskA)
            {
                // Textures are loaded by asset path through xLevelMaster.contRegionContent. Props
                // that name the same path, such as both training dummies or the mirrored rails,
                // load the same asset.
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Smithy/deskA"));
                Obj.xRenderComponent.v2Offset = new Vector2(29, 18);

                if (bCreateCollider)
                {
                    // The collider is stored in the component's xMovementCollider before
                    // registration, so the component and the collision master both refer to this
                    // one box. The box gets 64, 15 and 0 as its numeric arguments, along with the
                    // computed offset and the shared transform.
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(64, 15, 0, new Vector2(29, 18) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    // Registration comes first, then the layer change. AddIntFlag adds the
                    // BlockAll flag to the layer value set for the current load, so each prop
                    // collider carries BlockAll on top of whatever load layer is active.
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Smithy_DeskB)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Smithy/deskB"));
                Obj.xRenderComponent.v2Offset = new Vector2(14, 10);

                if (bCreateCollider)
                {
                    // Unlike desk A, the anchor here differs from the draw offset: (15, 32) - (14,
                    // 10) = (1, 22), so the box is pushed 22 units along y from the draw offset
                    // point.
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(36, 42, 0, new Vector2(15, 32) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Smithy_DisplayTop)
            {
                // The three display pieces (top, mid, bot) share offset (6, 30) and identical
                // collider arguments; only the texture path differs. Collider offset is (37, 30) -
                // (6, 30) = (31, 0).
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Smithy/displaytop"));
                Obj.xRenderComponent.v2Offset = new Vector2(6, 30);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(80, 10, 0, new Vector2(37, 30) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Smithy_DisplayMid)
            {
                // Same offset and collider as the top display piece; only the texture path
                // differs.
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Smithy/displaymid"));
                Obj.xRenderComponent.v2Offset = new Vector2(6, 30);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(80, 10, 0, new Vector2(37, 30) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Smithy_DisplayBot)
            {
                // Same numbers again as the top and mid display pieces.
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Smithy/displaybot"));
                Obj.xRenderComponent.v2Offset = new Vector2(6, 30);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(80, 10, 0, new Vector2(37, 30) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Smithy_Armorstand01)
            {
                // All five armor stands use offset (10, 20) and the same anchor (10, 20), so each
                // collider offset is (0, 0). The five branches differ only in the texture they
                // load.
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Smithy/armorstand01"));
                Obj.xRenderComponent.v2Offset = new Vector2(10, 20);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(16, 10, 0, new Vector2(10, 20) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Smithy_Armorstand02)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Smithy/armorstand02"));
                Obj.xRenderComponent.v2Offset = new Vector2(10, 20);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(16, 10, 0, new Vector2(10, 20) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Smithy_Armorstand03)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Smithy/armorstand03"));
                Obj.xRenderComponent.v2Offset = new Vector2(10, 20);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(16, 10, 0, new Vector2(10, 20) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Smithy_Armorstand04)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Smithy/armorstand04"));
                Obj.xRenderComponent.v2Offset = new Vector2(10, 20);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(16, 10, 0, new Vector2(10, 20) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Smithy_Armorstand05)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Smithy/armorstand05"));
                Obj.xRenderComponent.v2Offset = new Vector2(10, 20);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(16, 10, 0, new Vector2(10, 20) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Smithy_Thingamajing)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Smithy/thingamajing"));
                // The collider anchor is close to, but not equal to, the draw offset: (20, 27) -
                // (6, 26) = (14, 1).
                Obj.xRenderComponent.v2Offset = new Vector2(6, 26);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(46, 10, 0, new Vector2(20, 27) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Smithy_PipesBot)
            {
                // The enum value is PipesBot while the texture path ends in pipes. The anchor lies
                // to the left of the draw offset, so the collider offset has a negative x: (11,
                // 22) - (19, 16) = (-8, 6).
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Smithy/pipes"));
                Obj.xRenderComponent.v2Offset = new Vector2(19, 16);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(30, 20, 0, new Vector2(11, 22) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Smithy_Anvil)
            {
                // No collider is built for the anvil, even when bCreateCollider is true; it only
                // gets a sprite.
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Smithy/anvil"));
                Obj.xRenderComponent.v2Offset = new Vector2(15, 17);
            }

            else if (enObject == LevelBlueprint.StaticObject._City_HatStore_DisplayCase01)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Hatstore/Display01"));
                // Display cases 01 and 02 share every number: (13, 38) - (8, 18) gives a collider
                // offset of (5, 20).
                Obj.xRenderComponent.v2Offset = new Vector2(8, 18);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(33, 42, 0, new Vector2(13, 38) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_HatStore_DisplayCase02)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Hatstore/Display02"));
                Obj.xRenderComponent.v2Offset = new Vector2(8, 18);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(33, 42, 0, new Vector2(13, 38) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_HatStore_DisplayCase03)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Hatstore/Display03"));
                // Cases 03 and 04 share offset (7, 17), which gives a collider offset of (24, 24)
                // - (7, 17) = (17, 7).
                Obj.xRenderComponent.v2Offset = new Vector2(7, 17);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(55, 16, 0, new Vector2(24, 24) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_HatStore_DisplayCase04)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Hatstore/Display04"));
                Obj.xRenderComponent.v2Offset = new Vector2(7, 17);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(55, 16, 0, new Vector2(24, 24) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_HatStore_DisplayCase05)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Hatstore/Display05"));
                // (33, 27) - (7, 20) = (26, 7).
                Obj.xRenderComponent.v2Offset = new Vector2(7, 20);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(69, 16, 0, new Vector2(33, 27) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_HatStore_DisplayCase06)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Hatstore/Display06"));
                // This case uses the same box arguments as case 05, but both the draw offset and
                // the anchor differ, giving (31, 32) - (6, 24) = (25, 8).
                Obj.xRenderComponent.v2Offset = new Vector2(6, 24);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(69, 16, 0, new Vector2(31, 32) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Alchemist_Pryl)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Alchemist/pryl"));
                // (10, 16) - (4, 14) gives a collider offset of (6, 2).
                Obj.xRenderComponent.v2Offset = new Vector2(4, 14);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(26, 10, 0, new Vector2(10, 16) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Alchemist_Display01)
            {
                // This branch and the next three alchemist props (display02, krukor, counter) are
                // sprite-only, so bCreateCollider has no effect on them.
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Alchemist/display01"));
                Obj.xRenderComponent.v2Offset = new Vector2(7, 11);
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Alchemist_Display02)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Alchemist/display02"));
                Obj.xRenderComponent.v2Offset = new Vector2(9, 22);
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Alchemist_Krukor)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Alchemist/krukor"));
                Obj.xRenderComponent.v2Offset = new Vector2(29, 27);
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Alchemist_Counter)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Alchemist/counter"));
                Obj.xRenderComponent.v2Offset = new Vector2(7, 12);
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Dojo_BrazierSmall)
            {
                // The dojo braziers and the fence piece below are sprite-only as well.
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Dojo/brazier_small"));
                Obj.xRenderComponent.v2Offset = new Vector2(7, 19);
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Dojo_BrazierBig)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Dojo/brazier_big"));
                Obj.xRenderComponent.v2Offset = new Vector2(10, 20);
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Dojo_FenceThingy)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Dojo/daspinnenja"));
                Obj.xRenderComponent.v2Offset = new Vector2(29, 16);
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Dojo_DummyRight)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Dojo/trainingdummy"));
                // (8, 35) - (8, 36) = (0, -1), so the collider sits one unit above the draw offset
                // point along y.
                Obj.xRenderComponent.v2Offset = new Vector2(8, 36);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(25, 14, 0, new Vector2(8, 35) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Dojo_DummyLeft)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Dojo/trainingdummy"));
                Obj.xRenderComponent.v2Offset = new Vector2(8, 36);
                // DummyLeft reuses DummyRight's texture and draws it mirrored. The collider below
                // keeps DummyRight's exact numbers, because enSpriteEffect only affects the render
                // component and not the collider.
                Obj.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(25, 14, 0, new Vector2(8, 35) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Bostad_Hus01Wall)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Bostadshus/brang"));
                // Sprite-only, with a large y offset of 67 relative to its x offset of 13.
                Obj.xRenderComponent.v2Offset = new Vector2(13, 67);
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Bostad_Joxbord)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Bostadshus/joxbord"));
                Obj.xRenderComponent.v2Offset = new Vector2(27, 34);

                if (bCreateCollider)
                {
                    // Three spheres are built in turn. Each one is stored in xMovementCollider,
                    // registered and given the BlockAll layer before the next one replaces the
                    // field. The collision master therefore receives all three, while the
                    // component's field keeps only the last. This first sphere takes 20.0 as its
                    // first argument and sits at (30, 33) - (27, 34) = (3, -1).
                    Obj.xCollisionComponent.xMovementCollider = new SphereCollider(20.0f, new Vector2(30, 33) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));

                    // (9, 38) - (27, 34) = (-18, 4).
                    Obj.xCollisionComponent.xMovementCollider = new SphereCollider(10.0f, new Vector2(9, 38) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));

                    // (29, 18) - (27, 34) = (-2, -16).
                    Obj.xCollisionComponent.xMovementCollider = new SphereCollider(10.0f, new Vector2(29, 18) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Bostad_KaninPawBord)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Bostadshus/kanini"));
                // Sprite-only.
                Obj.xRenderComponent.v2Offset = new Vector2(12, 15);
            }

            else if (enObject == LevelBlueprint.StaticObject._City_School_Schoolbench)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/School/bench"));
                Obj.xRenderComponent.v2Offset = new Vector2(13, 15);

                if (bCreateCollider)
                {
                    // (12, 16) - (13, 15) = (-1, 1).
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(28, 18, 0, new Vector2(12, 16) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_School_Jordglob)
            {
                // The visible object here is a SortedAnimated effect placed at v2Pos through the
                // effect master. The static render component gets RenderMaster.txNullTex instead
                // of a loaded texture, yet it still passes through the height, scale, transform
                // and registration steps at the end like every other branch.
                _EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_EvergrindCity_Jordglob, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                Obj.xRenderComponent = new StaticRenderComponent(RenderMaster.txNullTex);
                Obj.xRenderComponent.v2Offset = new Vector2(19, 33);

                if (bCreateCollider)
                {
                    // The sphere takes 12.0 as its first argument and an offset of (18, 32) - (19,
                    // 33) = (-1, -1).
                    Obj.xCollisionComponent.xMovementCollider = new SphereCollider(12.0f, new Vector2(18, 32) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_School_Kateder)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/School/kateder"));
                Obj.xRenderComponent.v2Offset = new Vector2(10, 13);

                if (bCreateCollider)
                {
                    // (27, 16) - (10, 13) = (17, 3).
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(60, 16, 0, new Vector2(27, 16) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            
            else if (enObject == LevelBlueprint.StaticObject._City_HQ_RailBotLeft)
            {
                // The rail pieces load from the Bkg folder rather than Sprites/Environment, use a
                // zero offset and never get a collider.
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone010_CollectorsHQ/rail_botleft"));
                Obj.xRenderComponent.v2Offset = Vector2.Zero;
            }

            else if (enObject == LevelBlueprint.StaticObject._City_HQ_RailTopLeft)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone010_CollectorsHQ/rail_topleft"));
                Obj.xRenderComponent.v2Offset = Vector2.Zero;
            }

            else if (enObject == LevelBlueprint.StaticObject._City_HQ_RailTopRight)
            {
                // RailTopRight reuses the rail_topleft texture drawn mirrored. With v2Offset at
                // zero, the flipped sprite keeps the same anchor as the unflipped one.
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone010_CollectorsHQ/rail_topleft"));
                Obj.xRenderComponent.v2Offset = Vector2.Zero;
                Obj.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
            }

            else if (enObject == LevelBlueprint.StaticObject._City_HQ_RailBotRight)
            {
                // Same approach as RailTopRight, mirroring the rail_botleft texture.
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone010_CollectorsHQ/rail_botleft"));
                Obj.xRenderComponent.v2Offset = Vector2.Zero;
                Obj.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
            }

            else if (enObject == LevelBlueprint.StaticObject._City_HQ_RailMid)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone010_CollectorsHQ/rail_mid"));
                Obj.xRenderComponent.v2Offset = Vector2.Zero;
            }

            else if (enObject == LevelBlueprint.StaticObject._City_HQ_CandleStand)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/candlestandle"));
                // (6, 26) - (6, 25) = (0, 1).
                Obj.xRenderComponent.v2Offset = new Vector2(6, 25);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(16, 10, 0, new Vector2(6, 26) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            // Evergrind Arena

            else if (enObject == LevelBlueprint.StaticObject._City_Arena_WeaponStand1H_Nallad)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Arena/stand_1h02"));
                // The two arena weapon stands repeat the smithy display numbers exactly: offset
                // (6, 30) and collider offset (31, 0). Only their texture paths differ.
                Obj.xRenderComponent.v2Offset = new Vector2(6, 30);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(80, 10, 0, new Vector2(37, 30) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }

            else if (enObject == LevelBlueprint.StaticObject._City_Arena_WeaponStand2H)
            {
                Obj.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Evergrind City/Arena/stand_2h"));
                Obj.xRenderComponent.v2Offset = new Vector2(6, 30);

                if (bCreateCollider)
                {
                    Obj.xCollisionComponent.xMovementCollider = new BoxCollider(80, 10, 0, new Vector2(37, 30) - Obj.xRenderComponent.v2Offset, Obj.xTransform);
                    xCollisionMaster.RegisterStaticCollider(Obj.xCollisionComponent.xMovementCollider);
                    Obj.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.BlockAll));
                }
            }
            else
            {
                // Any enum value not matched above ends here. Nothing has been registered with
                // either master by this point, and the message includes the value's name.
                throw new Exception("LOL! Tried to add some random indoors shit but it doesn't even?!! Type: " + enObject.ToString());
            }

            // Every branch that reaches this line has assigned a fresh StaticRenderComponent, so
            // these settings apply to the sprite just chosen. Scale is fixed at 1.0 for every
            // prop.
            Obj.xRenderComponent.fVirtualHeight = fHeight;
            Obj.xRenderComponent.fScale = 1.0f;

            // The link is made after the branches, so the render component draws from the same
            // TransformComponent the colliders were given.
            Obj.xRenderComponent.xTransform = Obj.xTransform;

            // The load-wide height mod is added on top of the caller's height. For example,
            // fHeight 4 with a mod of 2 gives a virtual height of 6. Registration comes last, so
            // the render master receives the component with height, scale and transform already
            // set.
            Obj.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
            xRenderMaster.RegisterSortedRenderComponent(Obj.xRenderComponent);
        }

     }
}

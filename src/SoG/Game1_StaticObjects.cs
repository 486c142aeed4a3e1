/*
 * Builds indoor furniture and table decorations from level blueprint entries by mapping each
 * StaticObject value to a sprite from the region's content manager and a fixed v2Offset, and
 * optionally to a static movement collider. Both methods follow the same path: create a
 * StaticEnvironment at the given position, fill its render component in the matching branch,
 * register any collider with xCollisionMaster, then set scale, transform and virtual height and
 * register the render component with xRenderMaster. They share two Game1 fields,
 * __iColliderLayerInObjectLoad and __iHeightModInObjectLoad, which are read at call time, so the
 * caller has to set them before each load.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Lidgren.Network;
#endregion

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Handles desks, drawers, tables and the chess object; any other StaticObject value
        /// throws. bCreateCollider only decides whether a collider is built; the sprite is always
        /// loaded and registered. fHeight becomes the render component's virtual height after the
        /// shared height modifier is added at the end.
        /// </summary>
        public void _LoadObject_Indoors_DeskOrDrawer(Vector2 v2Pos, bool bCreateCollider,
            float fHeight, LevelBlueprint.StaticObject enObject)
        {
            // Nothing returns or stores env; its sprite and any collider take part in the level
            // only through the RegisterStaticCollider and RegisterSortedRenderComponent calls
            // below.
            StaticEnvironment env = new StaticEnvironment();
            // The render component and every collider built below are handed this same transform,
            // so all of them take their position from v2Pos.
            env.xTransform = new TransformComponent(v2Pos);

            if (enObject == LevelBlueprint.StaticObject._Indoors_TDD_DeskL01)
            {
                // Each branch loads its texture through xLevelMaster.contRegionContent, so every
                // path here is looked up in that content manager and a missing asset fails at this
                // call, before anything is registered.
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/desk_L"));
                env.xRenderComponent.v2Offset = new Vector2(43, 8);

                // This desk is the only object in the method that gets two colliders, built and
                // registered one after the other.
                if (bCreateCollider)
                {
                    // Each box collider call here passes 0.0f, env.xTransform, 20 and null
                    // unchanged; only the first two arguments and the Vector2 differ from one
                    // object to the next.
                    env.xCollisionComponent.xMovementCollider =
                        new BoxCollider(50, 14, 0.0f, new Vector2(-18, 11), env.xTransform, 20, null);
                    env.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    env.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(env.xCollisionComponent.xMovementCollider);
                    // Called right after registering, while xMovementCollider still holds the
                    // first box. Its layer is __iColliderLayerInObjectLoad combined with
                    // Top_Blocking through Utility.AddIntFlag, where the single-collider objects
                    // below use the plain load layer.
                    env.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.Top_Blocking));

                    // Reassigning the field leaves the first box registered with xCollisionMaster,
                    // but from here on env.xCollisionComponent.xMovementCollider refers only to
                    // this second box.
                    env.xCollisionComponent.xMovementCollider =
                        new BoxCollider(18, 42, 0.0f, new Vector2(-2, 17), env.xTransform, 20, null);
                    env.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    env.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(env.xCollisionComponent.xMovementCollider);
                    // Repeats the layer change for the second box, after the field has been
                    // switched to it, so each box is the current collider when its layer change
                    // runs.
                    env.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, (int)ColliderLayer.Top_Blocking));

                }
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_TDD_Drawer_large)
            {
                // The large and small drawers use the same collider, 20 by 16 at offset (0, -1),
                // and differ only in texture and v2Offset, (10, 15) against (8, 15).
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/drawer_large"));
                env.xRenderComponent.v2Offset = new Vector2(10, 15);

                // When bCreateCollider is false, this block is skipped, so no collider is
                // registered and ChangeColliderLayer is not called.
                if (bCreateCollider)
                {
                    env.xCollisionComponent.xMovementCollider =
                        new BoxCollider(20, 16, 0.0f, new Vector2(0, -1), env.xTransform, 20, null);
                    env.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    env.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(env.xCollisionComponent.xMovementCollider);
                    // Without Top_Blocking, this collider takes __iColliderLayerInObjectLoad
                    // exactly as the caller set it.
                    env.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_TDD_Drawer_small)
            {
                // Same collider numbers as the large drawer above; changing one does not change
                // the other.
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/drawer_small"));
                env.xRenderComponent.v2Offset = new Vector2(8, 15);

                if (bCreateCollider)
                {
                    env.xCollisionComponent.xMovementCollider =
                        new BoxCollider(20, 16, 0.0f, new Vector2(0, -1), env.xTransform, 20, null);
                    env.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    env.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(env.xCollisionComponent.xMovementCollider);
                    env.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_TDD_Workdesk)
            {
                // The workdesk collider sits at (-1, -3), close to the transform, while the render
                // offset is (22, 19).
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/workdesk"));
                env.xRenderComponent.v2Offset = new Vector2(22,19);

                if (bCreateCollider)
                {
                    env.xCollisionComponent.xMovementCollider =
                        new BoxCollider(42, 21, 0.0f, new Vector2(-1,-3), env.xTransform, 20, null);
                    env.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    env.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(env.xCollisionComponent.xMovementCollider);
                    env.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_TDD_Workdesk_small)
            {
                // The small workdesk pairs a render offset of (0, 7) with a collider offset of
                // (19, 8), so both its sprite and its collider are set away from v2Pos.
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/workdesksmall"));
                env.xRenderComponent.v2Offset = new Vector2(0, 7);

                if (bCreateCollider)
                {
                    // The small workdesk's first two arguments are 37 and 19, so its collider is
                    // not a scaled copy of the larger workdesk's 42 and 21.
                    env.xCollisionComponent.xMovementCollider =
                        new BoxCollider(37, 19, 0.0f, new Vector2(19, 8), env.xTransform, 20, null);
                    env.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    env.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(env.xCollisionComponent.xMovementCollider);
                    env.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_TDD_Table_small)
            {
                // The small table and Table01 below have different textures, render offsets and
                // collider values; neither reuses the other's.
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/table_small"));
                env.xRenderComponent.v2Offset = new Vector2(15, 23);

                if (bCreateCollider)
                {
                    env.xCollisionComponent.xMovementCollider =
                        new BoxCollider(32, 35, 0.0f, new Vector2(0, 6), env.xTransform, 20, null);
                    env.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    env.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(env.xCollisionComponent.xMovementCollider);
                    env.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }


            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_TDD_Table01)
            {
                // Table01 has the largest numbers of any single box in this method, 36 and 58,
                // with its Vector2 at (15, 20).
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/table"));
                env.xRenderComponent.v2Offset = new Vector2(0, 21);

                if (bCreateCollider)
                {
                    env.xCollisionComponent.xMovementCollider =
                        new BoxCollider(36, 58, 0.0f, new Vector2(15, 20), env.xTransform, 20, null);
                    env.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    env.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(env.xCollisionComponent.xMovementCollider);
                    env.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_TDD_Table_Round01)
            {
                // The first round table uses a box collider (42 by 28 at (-1, 5)) even though the
                // second round table below uses a sphere.
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/table_round"));
                env.xRenderComponent.v2Offset = new Vector2(21, 17);

                if (bCreateCollider)
                {
                    env.xCollisionComponent.xMovementCollider =
                        new BoxCollider(42, 28, 0.0f, new Vector2(-1, 5), env.xTransform, 20, null);
                    env.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    env.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(env.xCollisionComponent.xMovementCollider);
                    env.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_TDD_Table_Round02)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/table_round2"));
                env.xRenderComponent.v2Offset = new Vector2(11, 10);

                if (bCreateCollider)
                {
                    // The only sphere in this method, built with 13 and offset (0, 6); it is
                    // assigned to the same xMovementCollider field and goes through the same
                    // flags, registration and layer change as the boxes.
                    env.xCollisionComponent.xMovementCollider =
                        new SphereCollider(13, new Vector2(0, 6),env.xTransform, 20, null);
                    env.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    env.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(env.xCollisionComponent.xMovementCollider);
                    env.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_TDD_DeskA01_Left)
            {
                // The left and right variants of desk A share render offset (0, 13) and collider
                // offset (10, 19), but the left one passes 24 and the right one 20 as the first
                // argument.
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/deskA"));
                env.xRenderComponent.v2Offset = new Vector2(0, 13);

                if (bCreateCollider)
                {
                    env.xCollisionComponent.xMovementCollider =
                        new BoxCollider(24, 45, 0.0f, new Vector2(10, 19), env.xTransform, 20, null);
                    env.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    env.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(env.xCollisionComponent.xMovementCollider);
                    env.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_TDD_DeskA01_Right)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/deskA_mirrored"));
                env.xRenderComponent.v2Offset = new Vector2(0, 13);

                if (bCreateCollider)
                {
                    // Apart from 20 in place of 24, this collider matches the left desk A branch
                    // above.
                    env.xCollisionComponent.xMovementCollider =
                        new BoxCollider(20, 45, 0.0f, new Vector2(10, 19), env.xTransform, 20, null);
                    env.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    env.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(env.xCollisionComponent.xMovementCollider);
                    env.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_TDD_DeskC01_Right)
            {
                // The Right variant of desk C loads "deskC" and the Left variant loads
                // "deskC_left"; the two branches are otherwise identical, including the collider.
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/deskC"));
                env.xRenderComponent.v2Offset = new Vector2(0, 7);

                if (bCreateCollider)
                {
                    env.xCollisionComponent.xMovementCollider =
                        new BoxCollider(20, 25, 0.0f, new Vector2(10, 10), env.xTransform, 20, null);
                    env.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    env.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(env.xCollisionComponent.xMovementCollider);
                    env.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_TDD_DeskC01_Left)
            {
                // Same offsets and collider as the Right branch above, so only the texture tells
                // the two apart.
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/deskC_left"));
                env.xRenderComponent.v2Offset = new Vector2(0, 7);

                if (bCreateCollider)
                {
                    env.xCollisionComponent.xMovementCollider =
                        new BoxCollider(20, 25, 0.0f, new Vector2(10, 10), env.xTransform, 20, null);
                    env.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    env.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(env.xCollisionComponent.xMovementCollider);
                    env.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_TDD_DeskD01_Right)
            {
                // Only a Right variant of desk D is handled here; a Left value, if the enum has
                // one, falls through to the exception.
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/deskD"));
                env.xRenderComponent.v2Offset = new Vector2(0, 13);

                if (bCreateCollider)
                {
                    env.xCollisionComponent.xMovementCollider =
                        new BoxCollider(24, 38, 0.0f, new Vector2(10, 14), env.xTransform, 20, null);
                    env.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    env.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(env.xCollisionComponent.xMovementCollider);
                    env.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_TDD_Chess)
            {
                // The chess object follows the same single-box pattern as the tables, with its
                // collider 3 units below the transform.
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/chess"));
                env.xRenderComponent.v2Offset = new Vector2(11, 15);

                if (bCreateCollider)
                {
                    env.xCollisionComponent.xMovementCollider =
                        new BoxCollider(23, 22, 0.0f, new Vector2(0, 3), env.xTransform, 20, null);
                    env.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    env.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(env.xCollisionComponent.xMovementCollider);
                    env.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }

            }
            else
            {
                // This is reached before anything is registered, so an unmatched value leaves no
                // collider or render component behind, only the thrown exception.
                throw new Exception("LOL! Tried to add a table or something but it doesn't even?!! Type: " + enObject.ToString());
            }

            // This and the following three lines run for every matched branch, so each texture
            // choice above only needs to set the texture and v2Offset.
            env.xRenderComponent.fScale = 1.0f;
            env.xRenderComponent.xTransform = env.xTransform;
            // The height is written first and the modifier added on the next line; for example,
            // fHeight 10 with __iHeightModInObjectLoad 2 gives a virtual height of 12.
            env.xRenderComponent.fVirtualHeight = fHeight;
            env.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
            // Registered last, after scale, transform and height are set, so the render master
            // gets a fully set up component.
            xRenderMaster.RegisterSortedRenderComponent(env.xRenderComponent);
        }

        /// <summary>
        /// Builds the small items placed on tables; only the two flower vases can get a collider,
        /// so for every other value bCreateCollider has no effect. Unknown values throw, and the
        /// shared finishing steps match those of the desk method above.
        /// </summary>
        public void _LoadObject_Indoors_Bordsdeko(Vector2 v2Pos, bool bCreateCollider,
           float fHeight, LevelBlueprint.StaticObject enObject)
        {
            StaticEnvironment env = new StaticEnvironment();
            env.xTransform = new TransformComponent(v2Pos);

            // Each of these branches only loads a texture from the Sprites/Indoors/Bordsdekoration
            // folder of the region content and sets v2Offset; nothing here touches the collision
            // system.
            if (enObject == LevelBlueprint.StaticObject._Indoors_Bordsdeko_Duk01)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/Bordsdekoration/duk01"));
                env.xRenderComponent.v2Offset = new Vector2(12, 10);
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Bordsdeko_Duk02)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/Bordsdekoration/duk02"));
                env.xRenderComponent.v2Offset = new Vector2(10, 12);
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Bordsdeko_Pen01)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/Bordsdekoration/penna"));
                // The pen and the three single books share offset (4, 6) but load separate
                // textures.
                env.xRenderComponent.v2Offset = new Vector2(4, 6);
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Bordsdeko_Book01)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/Bordsdekoration/bok"));
                env.xRenderComponent.v2Offset = new Vector2(4,6);
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Bordsdeko_Book02)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/Bordsdekoration/Bok02"));
                env.xRenderComponent.v2Offset = new Vector2(4, 6);
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Bordsdeko_Book03)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/Bordsdekoration/Bok03"));
                env.xRenderComponent.v2Offset = new Vector2(4, 6);
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Bordsdeko_BookPile01)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/Bordsdekoration/Bok04pile"));
                env.xRenderComponent.v2Offset = new Vector2(7, 12);
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Bordsdeko_BookPile02)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/Bordsdekoration/Bok05pile"));
                env.xRenderComponent.v2Offset = new Vector2(7, 12);
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Bordsdeko_Candle01)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/Bordsdekoration/stearinljus"));
                env.xRenderComponent.v2Offset = new Vector2(4, 14);
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Bordsdeko_Candle02)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/Bordsdekoration/stearinljus02"));
                env.xRenderComponent.v2Offset = new Vector2(4, 9);
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Bordsdeko_Plates_stacked)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/Bordsdekoration/plates_stacked"));
                env.xRenderComponent.v2Offset = new Vector2(4, 8);
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Bordsdeko_Dukning01_Left)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/Bordsdekoration/dukning_left"));
                env.xRenderComponent.v2Offset = new Vector2(5, 8);
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Bordsdeko_Dukning01_Right)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/Bordsdekoration/dukning_right"));
                env.xRenderComponent.v2Offset = new Vector2(5, 8);
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Bordsdeko_Papper01)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/Bordsdekoration/papper"));
                env.xRenderComponent.v2Offset = new Vector2(7, 8);
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Bordsdeko_Papper02)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/Bordsdekoration/papper02"));
                env.xRenderComponent.v2Offset = new Vector2(7, 8);
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Bordsdeko_Scroll01)
            {
                // Unlike the other decorations, this texture is loaded from Sprites/Indoors
                // directly rather than from the Bordsdekoration subfolder.
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/scoll"));
                env.xRenderComponent.v2Offset = new Vector2(7, 6);
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Bordsdeko_Map01)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/Bordsdekoration/map"));
                env.xRenderComponent.v2Offset = new Vector2(7, 8);
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Bordsdeko_PileOfCrap01)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/Bordsdekoration/pileofcrap01"));
                env.xRenderComponent.v2Offset = new Vector2(14, 16);
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Bordsdeko_Flower01)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/Bordsdekoration/flowervase_large"));
                env.xRenderComponent.v2Offset = new Vector2(12, 21);

                // The first decoration that can block movement; when bCreateCollider is false, the
                // vase is still drawn but has no collider.
                if (bCreateCollider)
                {
                    // The sphere is centred on the transform with offset (0, 0), while the sprite
                    // uses v2Offset (12, 21).
                    env.xCollisionComponent.xMovementCollider =
                        new SphereCollider(7, new Vector2(0, 0), env.xTransform, 20, null);
                    env.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    env.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(env.xCollisionComponent.xMovementCollider);
                    env.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Bordsdeko_Flower02)
            {
                env.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/Bordsdekoration/flowervase_small"));
                env.xRenderComponent.v2Offset = new Vector2(8, 11);

                if (bCreateCollider)
                {
                    // The small vase passes 4 where the large one passes 7; both use a zero offset
                    // and the same load-time layer.
                    env.xCollisionComponent.xMovementCollider =
                        new SphereCollider(4, new Vector2(0, 0), env.xTransform, 20, null);
                    env.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    env.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(env.xCollisionComponent.xMovementCollider);
                    env.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }

            }
            else
            {
                // As in the desk method, this throws before any registration, so a wrong value
                // leaves nothing behind in the render or collision system.
                throw new Exception("LOL! Tried to add a table decoration but it doesn't even?!! Type: " + enObject.ToString());
            }

            // The virtual height is set before scale and transform here, unlike the desk method,
            // but the three assignments do not depend on one another, so the result is the same.
            env.xRenderComponent.fVirtualHeight = fHeight;
            env.xRenderComponent.fScale = 1.0f;
            env.xRenderComponent.xTransform = env.xTransform;
            // Adds the shared load-time modifier on top of fHeight, so the same
            // __iHeightModInObjectLoad value raises decorations and furniture alike.
            env.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
            // Registration comes after the transform is set, so the component is registered
            // already tied to v2Pos.
            xRenderMaster.RegisterSortedRenderComponent(env.xRenderComponent);
        }

    }
}

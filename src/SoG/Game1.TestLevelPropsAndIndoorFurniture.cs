/*
 * Builds level scenery and indoor furniture at a given world position while a level loads. Most
 * methods create a StaticEnvironment with its own TransformComponent and give it a
 * StaticRenderComponent textured from the level master's region content. If asked, they build a
 * movement collider on that same transform and register it with the collision master, then
 * register the render component with the render master. The shared fields __iHeightModInObjectLoad
 * and __iColliderLayerInObjectLoad are read at call time, so callers must set them first. The
 * bush, two-argument jar and enum-dispatch methods hand off to _EntityMaster_AddDynamicEnvironment
 * instead.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;
using Lidgren.Network;
using Steamworks;

namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Places a purely visual whacked bush: it builds no collider, so it never blocks movement,
        /// and takes no height argument, so only the shared load-time modifier changes its virtual
        /// height.
        /// </summary>
        public void _TestLevel_AddWhackedBush(Vector2 v2Pos)
        {
            StaticEnvironment statEnv = new StaticEnvironment();
            statEnv.xTransform = new TransformComponent(v2Pos);
            statEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Forest/BushWhacked2"));
            statEnv.xRenderComponent.fScale = 1.0f;
            // The (3, 2) offset is shared with the orange variant below; the two methods differ
            // only in texture path and must be kept in step by hand.
            statEnv.xRenderComponent.v2Offset = new Vector2(3, 2);
            statEnv.xRenderComponent.xTransform = statEnv.xTransform;
            // The modifier is added on top of whatever virtual height the render component starts
            // with, so a modifier of 0 leaves that starting value untouched.
            statEnv.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
            // Registered through RegisterBelowSorted, unlike the barrel, crate and indoor props,
            // which use RegisterSortedRenderComponent.
            xRenderMaster.RegisterBelowSorted(statEnv.xRenderComponent);
        }
        /// <summary>
        /// Same as _TestLevel_AddWhackedBush, with the orange bush texture from the Halloween
        /// Forest folder.
        /// </summary>
        public void _TestLevel_AddWhackedBushOrange(Vector2 v2Pos)
        {
            StaticEnvironment statEnv = new StaticEnvironment();
            statEnv.xTransform = new TransformComponent(v2Pos);
            statEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Halloween Forest/BushWhacked2_orange"));
            statEnv.xRenderComponent.fScale = 1.0f;
            statEnv.xRenderComponent.v2Offset = new Vector2(3, 2);
            statEnv.xRenderComponent.xTransform = statEnv.xTransform;
            statEnv.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
            xRenderMaster.RegisterBelowSorted(statEnv.xRenderComponent);
        }
        /// <summary>
        /// Delegates to the two-argument _EntityMaster_AddDynamicEnvironment overload, so no height
        /// or collider layer is passed, unlike the calls in _obsolete_levelbuild_function.
        /// </summary>
        public void _TestLevel_AddBush(Vector2 v2Pos)
        {
            this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Bush, v2Pos);
        }
        /// <summary>
        /// The two-argument jar overload creates a dynamic jar; the three-argument overload further
        /// down builds a static jar sprite here instead, and the compiler picks between them by
        /// argument count.
        /// </summary>
        public void _TestLevel_AddJar(Vector2 v2Pos)
        {
            this._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Jar, v2Pos);
        }

        /// <summary>
        /// Maps each of twelve _Dynamic_ StaticObject values to the DynamicEnvironmentCodex type of
        /// the same name and creates it with the given height and the current load-time collider
        /// layer. Any other value falls through every branch, so nothing is created and no
        /// exception is thrown, unlike the indoor methods.
        /// </summary>
        public void _obsolete_levelbuild_function(Vector2 v2Pos, LevelBlueprint.StaticObject enType, float fHeight)
        {
            // Every branch forwards the same three extra arguments; a new dynamic type needs its
            // own branch added to this chain, or it is silently ignored.
            if (enType == LevelBlueprint.StaticObject._Dynamic_Bush) { _EntityMaster_AddDynamicEnvironment( DynamicEnvironmentCodex.ObjectTypes.Bush, v2Pos, fHeight, __iColliderLayerInObjectLoad); }
            else if (enType == LevelBlueprint.StaticObject._Dynamic_Jar) { _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Jar, v2Pos, fHeight, __iColliderLayerInObjectLoad); }
            else if (enType == LevelBlueprint.StaticObject._Dynamic_Crate) { _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Crate, v2Pos, fHeight, __iColliderLayerInObjectLoad); }
            else if (enType == LevelBlueprint.StaticObject._Dynamic_Emitter_ChimneySmoke) { _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Emitter_ChimneySmoke, v2Pos, fHeight, __iColliderLayerInObjectLoad); }
            else if (enType == LevelBlueprint.StaticObject._Dynamic_Barrel) { _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Barrel, v2Pos, fHeight, __iColliderLayerInObjectLoad); }
            else if (enType == LevelBlueprint.StaticObject._Dynamic_BushOrange) { _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BushOrange, v2Pos, fHeight, __iColliderLayerInObjectLoad); }
            else if (enType == LevelBlueprint.StaticObject._Dynamic_PumpkinA) { _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PumpkinA, v2Pos, fHeight, __iColliderLayerInObjectLoad); }
            else if (enType == LevelBlueprint.StaticObject._Dynamic_PumpkinB) { _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PumpkinB, v2Pos, fHeight, __iColliderLayerInObjectLoad); }
            else if (enType == LevelBlueprint.StaticObject._Dynamic_PumpkinC) { _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PumpkinC, v2Pos, fHeight, __iColliderLayerInObjectLoad); }
            else if (enType == LevelBlueprint.StaticObject._Dynamic_PumpkinD) { _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PumpkinD, v2Pos, fHeight, __iColliderLayerInObjectLoad); }
            else if (enType == LevelBlueprint.StaticObject._Dynamic_PumpkinE) { _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PumpkinE, v2Pos, fHeight, __iColliderLayerInObjectLoad); }
            else if (enType == LevelBlueprint.StaticObject._Dynamic_PumpkinBig) { _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PumpkinBig, v2Pos, fHeight, __iColliderLayerInObjectLoad); }
        }
        /// <summary>
        /// Builds a static barrel sprite. Here fHeight raises the sprite by adding to the render
        /// offset's Y value, not to the virtual height; for example, fHeight 4 gives an offset of
        /// (11, 23).
        /// </summary>
        public void _TestLevel_AddBarrel(Vector2 v2Pos, bool bCreateCollider, float fHeight)
        {
            StaticEnvironment statEnv = new StaticEnvironment();
            statEnv.xTransform = new TransformComponent(v2Pos);
            statEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Containers/Barrel"));
            statEnv.xRenderComponent.fScale = 1.0f;
            statEnv.xRenderComponent.v2Offset = new Vector2(11, 19 + fHeight);
            statEnv.xRenderComponent.xTransform = statEnv.xTransform;
            if (bCreateCollider)
            {
                // The collider is built on the same TransformComponent as the render component, so
                // both follow one position. The fourth constructor argument is 0f here, while the
                // indoor props pass 20f.
                statEnv.xCollisionComponent.xMovementCollider = new SphereCollider(16f, new Vector2(0, -3),
                                                                                statEnv.xTransform,
                                                                                0f, null);
                statEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                statEnv.xCollisionComponent.xMovementCollider.bIsLarge = false;
                // The collider is registered first and its layer changed afterwards. The layer is
                // the plain load-time layer, without the flag 31 that the indoor props add.
                xCollisionMaster.RegisterStaticCollider(statEnv.xCollisionComponent.xMovementCollider);
                statEnv.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
            }
            // Applied whether or not a collider was made; with bCreateCollider false the barrel is
            // drawn but blocks nothing.
            statEnv.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
            xRenderMaster.RegisterSortedRenderComponent(statEnv.xRenderComponent);
        }
        /// <summary>
        /// Static jar built the same way as the barrel, with a smaller sprite offset and collider;
        /// with fHeight 0 the offset is (9, 14).
        /// </summary>
        public void _TestLevel_AddJar(Vector2 v2Pos, bool bCreateCollider, float fHeight)
        {
            StaticEnvironment statEnv = new StaticEnvironment();
            statEnv.xTransform = new TransformComponent(v2Pos);
            statEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Containers/Jar"));
            statEnv.xRenderComponent.fScale = 1.0f;
            statEnv.xRenderComponent.v2Offset = new Vector2(9, 14 + fHeight);
            statEnv.xRenderComponent.xTransform = statEnv.xTransform;
            if (bCreateCollider)
            {
                // Same local offset (0, -3) as the barrel collider, with 13f as the first argument
                // instead of 16f.
                statEnv.xCollisionComponent.xMovementCollider = new SphereCollider(13f, new Vector2(0, -3),
                                                                                statEnv.xTransform,
                                                                                0f, null);
                statEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                statEnv.xCollisionComponent.xMovementCollider.bIsLarge = false;
                xCollisionMaster.RegisterStaticCollider(statEnv.xCollisionComponent.xMovementCollider);
                statEnv.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
            }
            statEnv.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
            xRenderMaster.RegisterSortedRenderComponent(statEnv.xRenderComponent);
        }
        /// <summary>
        /// Static crate: same flow as the barrel and jar, but it uses a BoxCollider and the crate
        /// texture.
        /// </summary>
        public void _TestLevel_AddCrate(Vector2 v2Pos, bool bCreateCollider, float fHeight)
        {
            StaticEnvironment statEnv = new StaticEnvironment();
            statEnv.xTransform = new TransformComponent(v2Pos);
            statEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Containers/Crate01"));
            statEnv.xRenderComponent.fScale = 1.0f;
            statEnv.xRenderComponent.v2Offset = new Vector2(14, 20 + fHeight);
            statEnv.xRenderComponent.xTransform = statEnv.xTransform;
            if (bCreateCollider)
            {
                // The box is shifted by (-1, 0) from the transform and passes 20f where the sphere
                // colliders above pass 0f.
                statEnv.xCollisionComponent.xMovementCollider = new BoxCollider(44, 30, 0, new Vector2(-1, 0),
                                                                                statEnv.xTransform, 20f, null);
                statEnv.xCollisionComponent.xMovementCollider.bIsLarge = false;
                statEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                xCollisionMaster.RegisterStaticCollider(statEnv.xCollisionComponent.xMovementCollider);
                statEnv.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
            }
            statEnv.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
            xRenderMaster.RegisterSortedRenderComponent(statEnv.xRenderComponent);
        }
        /// <summary>
        /// Builds one of two beds chosen by enObject. Both branches load the same texture and use
        /// the same offset and collider; the left variant only adds a horizontal flip. The shared
        /// render settings are applied after the branch.
        /// </summary>
        public void _LoadObject_Indoors_AddBed(Vector2 v2Pos, bool bCreateCollider, float fHeight, LevelBlueprint.StaticObject enObject)
        {
            StaticEnvironment statEnv = new StaticEnvironment();
            statEnv.xTransform = new TransformComponent(v2Pos);
            // Right-facing bed: fHeight is added to the offset's Y value, as in the container
            // methods, rather than assigned to the virtual height.
            if (enObject == LevelBlueprint.StaticObject._Indoors_Bed_small02)
            {
                statEnv.xRenderComponent = new StaticRenderComponent(
                    xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/bed_small02"));
                statEnv.xRenderComponent.v2Offset = new Vector2(33, 19 + fHeight);
                if (bCreateCollider)
                {
                    statEnv.xCollisionComponent.xMovementCollider = new BoxCollider(65, 29, 0, new Vector2(0, 0),
                                                                                    statEnv.xTransform, 20f, null);
                    statEnv.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    statEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(statEnv.xCollisionComponent.xMovementCollider);
                    // The plain bed adds flag 31 to the load-time collider layer, and the
                    // left-facing bed below does the same, so the two beds collide alike.
                    statEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Bed_small02_left)
            {
                statEnv.xRenderComponent = new StaticRenderComponent(
                    xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/bed_small02"));
                statEnv.xRenderComponent.v2Offset = new Vector2(33, 19 + fHeight);
                // Mirroring keeps the (33, 19 + fHeight) offset unchanged, so both facings use the
                // same anchor.
                statEnv.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
                if (bCreateCollider)
                {
                    statEnv.xCollisionComponent.xMovementCollider = new BoxCollider(65, 29, 0, new Vector2(0, 0),
                                                                                    statEnv.xTransform, 20f, null);
                    statEnv.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    statEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(statEnv.xCollisionComponent.xMovementCollider);
                    // As with the right-facing bed, flag 31 is added to the load-time layer.
                    statEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else
            {
                // Reached for any StaticObject that is not one of the two bed values; it throws
                // before any collider or render component is registered.
                throw new Exception("LOL! Tried to add a bed or sumthn' but it doesn't even?!! Type: " + enObject.ToString());
            }
            // This shared tail relies on each non-throwing branch having assigned
            // xRenderComponent.
            statEnv.xRenderComponent.fScale = 1.0f;
            statEnv.xRenderComponent.xTransform = statEnv.xTransform;
            // Beds never assign fVirtualHeight from fHeight, so only the modifier is added to the
            // starting value; the misc and seating methods below assign fHeight first.
            statEnv.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
            xRenderMaster.RegisterSortedRenderComponent(statEnv.xRenderComponent);
        }
        /// <summary>
        /// Builds one of three indoor obstacles chosen by enObject, each with its own texture,
        /// fixed render offset and box collider on the load-time layer plus flag 31. Unlike the
        /// beds, fHeight sets the virtual height and does not move the sprite.
        /// </summary>
        public void _LoadObject_Indoors_MiscObstacles(Vector2 v2Pos, bool bCreateCollider, float fHeight, LevelBlueprint.StaticObject enObject)
        {
            StaticEnvironment statEnv = new StaticEnvironment();
            statEnv.xTransform = new TransformComponent(v2Pos);
            if (enObject == LevelBlueprint.StaticObject._Indoors_Misc_Vedthingy)
            {
                statEnv.xRenderComponent = new StaticRenderComponent(
                    xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/vedthingy"));
                // The offset is fixed here; fHeight is not added to it, unlike the beds and
                // containers.
                statEnv.xRenderComponent.v2Offset = new Vector2(13, 13);
                if (bCreateCollider)
                {
                    // A 19 by 10 box, pushed down by one unit from the transform.
                    statEnv.xCollisionComponent.xMovementCollider = new BoxCollider(19, 10, 0, new Vector2(0, 1),
                                                                                    statEnv.xTransform, 20f, null);
                    statEnv.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    statEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(statEnv.xCollisionComponent.xMovementCollider);
                    statEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Misc_Spis)
            {
                statEnv.xRenderComponent = new StaticRenderComponent(
                    xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/spis"));
                // The spis offset has the largest Y value of the indoor props, (20, 65), while its
                // collider sits at no offset from the transform.
                statEnv.xRenderComponent.v2Offset = new Vector2(20, 65);
                if (bCreateCollider)
                {
                    statEnv.xCollisionComponent.xMovementCollider = new BoxCollider(39, 21, 0, new Vector2(0, 0),
                                                                                    statEnv.xTransform, 20f, null);
                    statEnv.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    statEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(statEnv.xCollisionComponent.xMovementCollider);
                    statEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_Misc_ScrollPile01)
            {
                statEnv.xRenderComponent = new StaticRenderComponent(
                    xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/scrollpile"));
                statEnv.xRenderComponent.v2Offset = new Vector2(11, 8);
                if (bCreateCollider)
                {
                    // The scroll pile's box is shifted down by 4 from the transform.
                    statEnv.xCollisionComponent.xMovementCollider = new BoxCollider(21, 16, 0, new Vector2(0, 4),
                                                                                    statEnv.xTransform, 20f, null);
                    statEnv.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    statEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(statEnv.xCollisionComponent.xMovementCollider);
                    statEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else
            {
                // Any StaticObject outside these three values throws, and nothing has been
                // registered yet.
                throw new Exception("LOL! Tried to add some random indoors shit but it doesn't even?!! Type: " + enObject.ToString());
            }
            // Plain assignment, so it must come before the += below; for example, fHeight 8 with a
            // modifier of 2 gives a virtual height of 10. If the two lines were swapped, the
            // modifier would be overwritten.
            statEnv.xRenderComponent.fVirtualHeight = fHeight;
            statEnv.xRenderComponent.fScale = 1.0f;
            statEnv.xRenderComponent.xTransform = statEnv.xTransform;
            statEnv.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
            xRenderMaster.RegisterSortedRenderComponent(statEnv.xRenderComponent);
        }
        /// <summary>
        /// Builds one of five seats chosen by enObject, following the same pattern as
        /// _LoadObject_Indoors_MiscObstacles: fixed offset, optional collider on the load-time
        /// layer plus flag 31, and virtual height set from fHeight.
        /// </summary>
        public void _LoadObject_Indoors_AddSitStuff(Vector2 v2Pos, bool bCreateCollider, float fHeight, LevelBlueprint.StaticObject enObject)
        {
            StaticEnvironment statEnv = new StaticEnvironment();
            statEnv.xTransform = new TransformComponent(v2Pos);
            if (enObject == LevelBlueprint.StaticObject._Indoors_SitStuff_Pall)
            {
                statEnv.xRenderComponent = new StaticRenderComponent(
                    xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/pall"));
                statEnv.xRenderComponent.v2Offset = new Vector2(7, 14);
                if (bCreateCollider)
                {
                    // The pall and all three chairs use the same sphere collider at no offset from
                    // the transform; only the bench has a box.
                    statEnv.xCollisionComponent.xMovementCollider = new SphereCollider(7f, new Vector2(0, 0),
                                                                                    statEnv.xTransform, 20f, null);
                    statEnv.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    statEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(statEnv.xCollisionComponent.xMovementCollider);
                    statEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_SitStuff_Bench01)
            {
                statEnv.xRenderComponent = new StaticRenderComponent(
                    xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/bench"));
                // The bench is drawn with an X offset of 0, and its box is shifted by (7, 5), so
                // the collider is placed separately from the sprite's anchor.
                statEnv.xRenderComponent.v2Offset = new Vector2(0, 14);
                if (bCreateCollider)
                {
                    statEnv.xCollisionComponent.xMovementCollider = new BoxCollider(14, 24, 0, new Vector2(7, 5),
                                                                                    statEnv.xTransform, 20f, null);
                    statEnv.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    statEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(statEnv.xCollisionComponent.xMovementCollider);
                    statEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_SitStuff_WoodenChairRight)
            {
                statEnv.xRenderComponent = new StaticRenderComponent(
                    xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/chair01"));
                // Right-facing chair: same chair01 texture as the left one, but with an X offset
                // of 9 instead of 7 and no flip.
                statEnv.xRenderComponent.v2Offset = new Vector2(9, 24);
                if (bCreateCollider)
                {
                    statEnv.xCollisionComponent.xMovementCollider = new SphereCollider(7f, new Vector2(0, 0),
                                                                                    statEnv.xTransform, 20f, null);
                    statEnv.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    statEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(statEnv.xCollisionComponent.xMovementCollider);
                    statEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_SitStuff_WoodenChairLeft)
            {
                statEnv.xRenderComponent = new StaticRenderComponent(
                    xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/chair01"));
                // Left-facing chair: flipped horizontally and anchored 2 pixels further left than
                // the right-facing chair, so changing either offset means checking the other.
                statEnv.xRenderComponent.v2Offset = new Vector2(7, 24);
                statEnv.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
                if (bCreateCollider)
                {
                    statEnv.xCollisionComponent.xMovementCollider = new SphereCollider(7f, new Vector2(0, 0),
                                                                                    statEnv.xTransform, 20f, null);
                    statEnv.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    statEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(statEnv.xCollisionComponent.xMovementCollider);
                    statEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else if (enObject == LevelBlueprint.StaticObject._Indoors_SitStuff_WoodenChairDown)
            {
                // Down-facing chair uses its own chair02 texture and needs no flip.
                statEnv.xRenderComponent = new StaticRenderComponent(
                    xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Indoors/chair02"));
                statEnv.xRenderComponent.v2Offset = new Vector2(7, 23);
                if (bCreateCollider)
                {
                    statEnv.xCollisionComponent.xMovementCollider = new SphereCollider(7f, new Vector2(0, 0),
                                                                                    statEnv.xTransform, 20f, null);
                    statEnv.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    statEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(statEnv.xCollisionComponent.xMovementCollider);
                    statEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            else
            {
                // Any value other than the five seat types throws before anything is registered.
                throw new Exception("LOL! Tried to add something to sit on but it doesn't even?!! Type: " + enObject.ToString());
            }
            // As in the misc method, assigning fHeight here must come before the modifier is added
            // below.
            statEnv.xRenderComponent.fVirtualHeight = fHeight;
            statEnv.xRenderComponent.fScale = 1.0f;
            statEnv.xRenderComponent.xTransform = statEnv.xTransform;
            statEnv.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
            // Every seat goes into the sorted render list, like the other indoor props and the
            // containers.
            xRenderMaster.RegisterSortedRenderComponent(statEnv.xRenderComponent);
        }
    }
}

/*
 * Builds one static building for a test level from a blueprint enum value. It creates a
 * StaticEnvironment, picks a texture and draw offset for each type and, when bCreateCollider is
 * set, registers one or more static box or sphere colliders with xCollisionMaster. Every branch
 * leaves a render component in xEnv.xRenderComponent, and the shared tail adds
 * __iHeightModInObjectLoad to it and registers it with xRenderMaster. The cafe, smithy and library
 * branches register their earlier sprite pieces inside the branch and leave the last piece for
 * that tail, and the chicken house also spawns an animated effect through the game's effect
 * master. Unknown types throw before anything is registered.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

// Basic namespace
// Created 111001
namespace SoG
{
  partial class Game1
  {
    /* FUNCTIONS */
    #region Functions
    public void _TestLevel_AddVillageBuilding(Vector2 v2Pos, bool bCreateCollider, LevelBlueprint.StaticObject enType)
    {
      // xEnv is a local that nothing here stores, so what outlives the call is only what gets
      // registered with xCollisionMaster, xRenderMaster or the effect master.
      StaticEnvironment xEnv = new StaticEnvironment();
      // This transform, built from v2Pos, is what the main render component and every collider are
      // attached to, so their offsets are all measured from the same building position.
      xEnv.xTransform = new TransformComponent(v2Pos);

      // Determine image
      if (enType == LevelBlueprint.StaticObject._Buildings_VillageBuildingFront01)
      {
        // Village textures are loaded through the level master's region content manager;
        // ContentManager.Load returns its cached asset on a repeated name, so placing several
        // copies of one house reuses the same texture.
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Village/villagehouse01"));
        // A scale of 1.0 draws the sprite at its native pixel size, which the hand-tuned offsets
        // and collider sizes below are written against.
        xEnv.xRenderComponent.fScale = 1.0f;
        // The draw offset (77, 130) decides where the sprite sits relative to the transform
        // position; the collider offsets in this branch are written directly in position space and
        // do not depend on it.
        xEnv.xRenderComponent.v2Offset = new Vector2(77, 130);
        // Linking the render component to the environment's transform keeps the sprite and the
        // colliders anchored to the same position object.
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(123, 42, 0.0f, new Vector2(0, -18), xEnv.xTransform, 20f, null);
          // bStaticKnockback is cleared on every collider, in every branch, before the collider is
          // registered.
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          // Each collider is registered right after it is created and before xMovementCollider is
          // overwritten by the next one, so all three boxes reach xCollisionMaster even though the
          // field ends up holding only the right-door box.
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          // The layer mask comes from Utility.AddIntFlag applied to __iColliderLayerInObjectLoad
          // and 30; it is set after each assignment, while the new collider is the one held in
          // xMovementCollider.
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));

          // Collider for left door
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(7, 17, 0.0f, new Vector2(-16, 2), xEnv.xTransform, 20f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));

          // Collider for right door
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(7, 17, 0.0f, new Vector2(16, 2), xEnv.xTransform, 20f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_VillageBuildingFrontGrass03)
      {
        // Same three-collider layout as the first village house, with a different sprite, draw
        // offset (79, 126), a 140 by 55 main box and door boxes 20 tall instead of 17.
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Village/WithGrass/03"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(79, 126);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(140, 55, 0.0f, new Vector2(0, -18), xEnv.xTransform, 20f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));

          // Collider for left door
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(7, 20, 0.0f, new Vector2(-16, 2), xEnv.xTransform, 20f, null);
          // Left and right door boxes again sit at x = -16 and x = +16, so they stay centred on
          // the building position as in the first house.
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));

          // Collider for right door
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(7, 20, 0.0f, new Vector2(16, 2), xEnv.xTransform, 20f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_VillageBuildingTent01)
      {
        // The tent sprite comes from the forest asset folder but is placed by the same routine as
        // the houses and gets a single collider.
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Forest/tent"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(39, 53);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(63, 59, 0.0f, new Vector2(0, 3), xEnv.xTransform, 20f, null);
          // The tent's only box is offset (0, 3), a little below the position, whereas the house
          // boxes use negative y offsets that lift them above it.
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_VillageBuildingFrontGrass04)
      {
        // One main box only, 130 by 50 at (1, -20); this variant has no separate door colliders.
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Village/WithGrass/04"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(78, 118);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(130, 50, 0.0f, new Vector2(1, -20), xEnv.xTransform, 20f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_VillageBuildingSideThingy01_Right)
      {
        // Side extension piece: its draw offset has x = 0, unlike the other pieces, and its single
        // box sits at (15, -15), half its 30 width to the right of the position.
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Village/Utbyggnad02"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(0, 62);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(30, 54, 0.0f, new Vector2(15, -15), xEnv.xTransform, 20f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_VillageBuildingSideGrass01)
      {
        // Grass side variant with one 114 by 58 box at (-1, -26), following the same create, flag,
        // register and layer order.
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Village/WithGrass/06"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(79, 113);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(114, 58, 0.0f, new Vector2(-1, -26), xEnv.xTransform, 20f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_VillageBuildingFront04)
      {
        // Largest village house: draw offset (90, 147) and a 160 by 108 box at (1, -26).
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Village/villagehouse04"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(90, 147);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(160, 108, 0.0f, new Vector2(1, -26), xEnv.xTransform, 20f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_VillageBuildingSide01)
      {
        // Side01 reuses Front04's draw offset (90, 147) and collider offset (1, -26); only the
        // texture and a box width of 157 instead of 160 differ.
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Village/villagehouseside"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(90, 147);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(157, 108, 0.0f, new Vector2(1, -26), xEnv.xTransform, 20f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_VillageBuildingChickenhouse01)
      {
        // The chicken house sprite itself follows the usual pattern; the extra spinning part below
        // is a separate object.
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Village/chickenhouse"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(30, 57);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create spinning hat building & Render on top of the building.
        SortedAnimated xSortedAnimated;
        // The spinning part is a SortedAnimated placed 50 units above v2Pos; it is created whether
        // or not bCreateCollider is set, so colliderless chicken houses still get it.
        xSortedAnimated = new SortedAnimated(
          v2Pos + new Vector2(0, -50),
          SortedAnimated.SortedAnimatedEffects.None,
          RenderMaster.SubRenderLayer.Unregistered,
          Level.WorldRegion.NotLoaded);

        // Its animation texture is loaded through the game's main Content manager rather than the
        // region content manager used for the building sprites; the numeric frame arguments are
        // passed as given, and the empty array supplies no animation instructions.
        AnimatedRenderComponent.SetAndSwitch(xSortedAnimated.xRenderComponent as AnimatedRenderComponent,
          new Animation(0, 0,
            Content.Load<Texture2D>("Sprites/Environment/Buildings/Village/ChickenHouseSpin"),
            new Vector2(12, 24), 5, 14, 23, 27, 0, 0, 14, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] { }));
        // The animated part's fVirtualHeight is set directly to 56; it never receives
        // __iHeightModInObjectLoad, which the tail applies only to xEnv.xRenderComponent.
        xSortedAnimated.xRenderComponent.fVirtualHeight = 56;

        // The animated part is handed to the game's effect master through Program.GetTheGame() and
        // is not registered with xRenderMaster here.
        Program.GetTheGame()._EffectMaster_AddEffect(xSortedAnimated);

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(39, 30, 0.0f, new Vector2(0, -6), xEnv.xTransform, 20f, null);
          // A single 39 by 30 box at (0, -6) covers the chicken house.
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          // The chicken house is the only branch that adds flag 31 instead of 30 when building the
          // collider layer mask.
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
        }
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_EvergrindCity_Dojo)
      {
        // Evergrind buildings use larger sprites whose collider positions are written in sprite
        // pixels and converted below.
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Evergrind/evergrind_dojo"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(20, 157);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(133, 114, 0.0f, new Vector2(83, 107) - xEnv.xRenderComponent.v2Offset, xEnv.xTransform, 200000f, null);
          // Evergrind collider offsets are written as a sprite-pixel point minus v2Offset, which
          // turns them into position-relative offsets: for the dojo, (83, 107) - (20, 157) = (63,
          // -50); changing a draw offset therefore moves that building's colliders with it.
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          // Evergrind colliders pass 200000f where the village buildings pass 20f for the same
          // BoxCollider argument.
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_EvergrindCity_School)
      {
        // For the school the box offset works out to (133, 103) - (10, 120) = (123, -17), for a
        // wide 252 by 47 box.
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Evergrind/evergrind_school"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(10, 120);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(252, 47, 0.0f, new Vector2(133, 103) - xEnv.xRenderComponent.v2Offset, xEnv.xTransform, 200000f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_EvergrindCity_Hatstore)
      {
        // The hat store gets a box and then a sphere, both converted from sprite pixels using the
        // offset (14, 169).
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Evergrind/evergrind_hatstore"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(14, 169);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(215, 59, 0.0f,
            new Vector2(119, 148) - xEnv.xRenderComponent.v2Offset, xEnv.xTransform, 200000f, null);
          // The box offset traces to (119, 148) - (14, 169) = (105, -21).
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
          // The second collider is a SphereCollider with first argument 28 at (169, 160) - (14,
          // 169) = (155, -9); it is registered and layered the same way before the tail runs.
          xEnv.xCollisionComponent.xMovementCollider = new SphereCollider(28, new Vector2(169, 160) - xEnv.xRenderComponent.v2Offset,
            xEnv.xTransform, 200000f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_EvergrindCity_Alchemist)
      {
        // The alchemist uses the same box-plus-sphere layout as the hat store.
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Evergrind/evergrind_alchemist"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(14, 164);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(115, 52, 0.0f, new Vector2(70, 145) - xEnv.xRenderComponent.v2Offset, xEnv.xTransform, 200000f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
          // The sphere lands at (70, 155) - (14, 164) = (56, -9), exactly 10 units below the box
          // at (56, -19), since both share the same x.
          xEnv.xCollisionComponent.xMovementCollider = new SphereCollider(28, new Vector2(70, 155) - xEnv.xRenderComponent.v2Offset, xEnv.xTransform, 200000f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_EvergrindCity_Cafe)
      {
        // The cafe is split into two sprites: the full building registered inside this branch, and
        // a lower cafe_bot piece that the shared tail registers.
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Evergrind/evergrind_cafe"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(35, 207);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(244, 147, 0.0f, new Vector2(153, 141) - xEnv.xRenderComponent.v2Offset, xEnv.xTransform,
            200000f, null);
          // Main box offset: (153, 141) - (35, 207) = (118, -66).
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
          // Collider for door
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(134, 104, 0.0f, new Vector2(98, 199) - xEnv.xRenderComponent.v2Offset, xEnv.xTransform,
            200000f, null);
          // The door box converts to (98, 199) - (35, 207) = (63, -8), near the bottom of the
          // sprite.
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }

        // Swap render layers with cafe sign
        xEnv.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
        // The full cafe sprite gets the height modifier and is registered here because the next
        // line replaces xEnv.xRenderComponent; skipping this registration would leave the main
        // cafe sprite undrawn.
        xRenderMaster.RegisterSortedRenderComponent(xEnv.xRenderComponent);
        // The cafe_bot piece reuses xEnv.xRenderComponent, so it becomes the component the tail
        // adjusts and registers.
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Evergrind/cafe_bot"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(35, 91);
        // cafe_bot gets its own transform 38 units below the building position, so it sorts
        // separately from the main sprite; the position is copied from a Vector2, so later moves
        // of xEnv.xTransform do not carry it along.
        xEnv.xRenderComponent.xTransform = new TransformComponent(xEnv.xTransform.v2Pos + new Vector2(0, 38));
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_EvergrindCity_CafeTop)
      {
        // The cafe top piece is a separate blueprint type with one box at (46, 119) - (10, 134) =
        // (36, -15).
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Evergrind/evergrind_cafe_top"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(10, 134);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(78, 36, 0.0f, new Vector2(46, 119) - xEnv.xRenderComponent.v2Offset, xEnv.xTransform,
            200000f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_EvergrindCity_Blacksmith)
      {
        // The smithy is drawn as three sprites, the main building, smithy_bot and smithy_pole, and
        // gets up to three colliders.
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Evergrind/evergrind_smithy"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(9, 143);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(133, 125, 0.0f, new Vector2(182, 125) - xEnv.xRenderComponent.v2Offset, xEnv.xTransform,
            200000f, null);
          // Main box offset: (182, 125) - (9, 143) = (173, -18).
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
          // Background barrier
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(133, 88, 0.0f, new Vector2(72, 106) - xEnv.xRenderComponent.v2Offset,
            xEnv.xTransform, 200000f, null);
          // The background box converts to (72, 106) - (9, 143) = (63, -37), behind and left of
          // the main box.
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
          // Smithy chimney
          xEnv.xCollisionComponent.xMovementCollider = new SphereCollider(5, new Vector2(31, 169) - xEnv.xRenderComponent.v2Offset, xEnv.xTransform,
            200000f, null);
          // The chimney sphere, with first argument 5, sits at (31, 169) - (9, 143) = (22, 26),
          // the only Evergrind collider here with a positive y offset.
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }

        // 'Shift render layers' for smithy chimney smoke effect
        xEnv.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
        // An extra +2 on top of the modifier lifts the main smithy sprite; the other two smithy
        // pieces end up with the same +2, so they keep their order relative to one another.
        xEnv.xRenderComponent.fVirtualHeight += 2;
        // Registered now because xEnv.xRenderComponent is reused for the next piece.
        xRenderMaster.RegisterSortedRenderComponent(xEnv.xRenderComponent);

        // Add smithy asset 1
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Evergrind/smithy_bot"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(118, 73);
        // smithy_bot gets its own transform at v2Pos + (110, 37), so it sorts from that point
        // rather than the building position.
        xEnv.xRenderComponent.xTransform = new TransformComponent(xEnv.xTransform.v2Pos + new Vector2(110, 37));
        // 'Shift render layers'
        xEnv.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
        xEnv.xRenderComponent.fVirtualHeight += 2;
        // smithy_bot is registered here for the same reason as the main sprite, before the
        // variable is reused for the pole.
        xRenderMaster.RegisterSortedRenderComponent(xEnv.xRenderComponent);

        // Add smithy asset 2
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Evergrind/smithy_pole"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(27, 33);
        // The pole sits at v2Pos + (27, 28) with draw offset (27, 33).
        xEnv.xRenderComponent.xTransform = new TransformComponent(xEnv.xTransform.v2Pos + new Vector2(27, 28));
        // The pole receives only the +2 here; the shared tail adds __iHeightModInObjectLoad, so it
        // ends with the same total as the other two smithy pieces.
        xEnv.xRenderComponent.fVirtualHeight += 2;
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_EvergrindCity_Library)
      {
        // The library has a top sprite registered inside the branch and a library_bot piece left
        // for the tail, plus four colliders.
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Evergrind/evergrind_library"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(10, 143);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(347, 80, 0.0f, new Vector2(180, 107) - xEnv.xRenderComponent.v2Offset, xEnv.xTransform,
            200000f, null);
          // Main box offset: (180, 107) - (10, 143) = (170, -36), for a 347 by 80 box.
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
          // Background barrier
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(133, 88, 0.0f, new Vector2(183, 140) - xEnv.xRenderComponent.v2Offset,
            xEnv.xTransform, 200000f, null);
          // The background box converts to (183, 140) - (10, 143) = (173, -3).
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
          // Sphere barriers in front of bookshelves
          xEnv.xCollisionComponent.xMovementCollider = new SphereCollider(28, new Vector2(64, 131) - xEnv.xRenderComponent.v2Offset,
            xEnv.xTransform, 200000f, null);
          // The two spheres convert to (54, -12) and (286, -12); both are 116 units from the main
          // box's x of 170, so they are placed symmetrically about it.
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
          xEnv.xCollisionComponent.xMovementCollider = new SphereCollider(28, new Vector2(296, 131) - xEnv.xRenderComponent.v2Offset,
            xEnv.xTransform, 200000f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }

        // Bot half -- Swapped render layers since the top part wouldn't render after asset if rendered after asset
        xEnv.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
        // The top sprite is registered here, with the modifier added, before xEnv.xRenderComponent
        // is replaced by the bottom piece.
        xRenderMaster.RegisterSortedRenderComponent(xEnv.xRenderComponent);

        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Evergrind/library_bot"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(12, 96);
        // library_bot uses the same (110, 37) shift from the building position as smithy_bot, in a
        // fresh transform.
        xEnv.xRenderComponent.xTransform = new TransformComponent(xEnv.xTransform.v2Pos + new Vector2(110, 37));
        // The modifier is added here and again by the shared tail, so library_bot ends twice
        // __iHeightModInObjectLoad above its starting height.
        xEnv.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_EvergrindCity_Home01)
      {
        // Home01 has one box at (80, 120) - (35, 140) = (45, -20).
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Evergrind/evergrind_home01"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(35, 140);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(95, 55, 0.0f, new Vector2(80, 120) - xEnv.xRenderComponent.v2Offset, xEnv.xTransform,
            200000f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_EvergrindCity_Home02)
      {
        // Home02 is drawn with the evergrind_accessory texture, and its box converts to (73, 94) -
        // (11, 157) = (62, -63).
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Evergrind/evergrind_accessory"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(11, 157);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(133, 58, 0.0f, new Vector2(73, 94) - xEnv.xRenderComponent.v2Offset, xEnv.xTransform,
            200000f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_EvergrindCity_Home03)
      {
        // Home03 follows the box-plus-sphere layout of the alchemist.
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Evergrind/evergrind_home03"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(34, 144);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(115, 52, 0.0f, new Vector2(90, 125) - xEnv.xRenderComponent.v2Offset, xEnv.xTransform, 200000f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));

          // The sphere at (90, 135) - (34, 144) = (56, -9) sits 10 below the box at (56, -19), the
          // same offsets the alchemist ends up with.
          xEnv.xCollisionComponent.xMovementCollider = new SphereCollider(28, new Vector2(90, 135) - xEnv.xRenderComponent.v2Offset, xEnv.xTransform, 200000f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_EvergrindCity_Home04)
      {
        // Home04 has one 133 by 72 box at (73, 112) - (11, 144) = (62, -32).
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Evergrind/evergrind_home04"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(11, 144);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(133, 72, 0.0f, new Vector2(73, 112) - xEnv.xRenderComponent.v2Offset, xEnv.xTransform, 200000f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }
      }
      else if (enType == LevelBlueprint.StaticObject._Buildings_EvergrindCity_Home05)
      {
        // Home05 has one 133 by 58 box at (73, 96) - (11, 121) = (62, -25).
        xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Evergrind/evergrind_home05"));
        xEnv.xRenderComponent.fScale = 1.0f;
        xEnv.xRenderComponent.v2Offset = new Vector2(11, 121);
        xEnv.xRenderComponent.xTransform = xEnv.xTransform;

        // Create Collider & Component
        if (bCreateCollider == true)
        {
          // Create the main box
          xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(133, 58, 0.0f, new Vector2(73, 96) - xEnv.xRenderComponent.v2Offset, xEnv.xTransform, 200000f, null);
          xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
          xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
          xEnv.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 30));
        }
      }
      else
      {
        // Any other enum value throws here, before the tail runs, so nothing is registered for it.
        throw new Exception("LoL!! WHy u try create building no existt?!!! Type: " + enType);
      }

      // Store it
      xEnv.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
      // Shared tail: xEnv.xRenderComponent is whatever piece the branch left last, so for the
      // cafe, smithy and library only their final piece is registered here, after the modifier on
      // the line above is applied to it.
      xRenderMaster.RegisterSortedRenderComponent(xEnv.xRenderComponent);
    }
    #endregion
  }
}

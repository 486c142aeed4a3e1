/*
 * Builds level decorations while objects are loaded. One method turns a blueprint StaticObject
 * value into an animated effect added through the effect master. The others create textured
 * statics whose render component shares the entity's TransformComponent and is registered with the
 * render master for sorted or below-sorted drawing. Textures come from region content managers, so
 * those must be ready before these calls. The fence and bridge builders can also add a static box
 * collider. They read the shared fields __iHeightModInObjectLoad and, for the bridge,
 * __iColliderLayerInObjectLoad, so whatever values those hold at call time apply to the object
 * built.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SoG
{
	public partial class Game1 : Game
	{
		/// <summary>
		/// Picks the SortedAnimatedEffects value matching enObject through an if/else chain and
		/// adds that effect via _EffectMaster_AddEffect. It then raises the returned effect's
		/// render virtual height by fHeight. A StaticObject value that appears in none of the
		/// branches creates nothing and returns silently.
		/// </summary>
		public void _LoadObject_Effect(Vector2 v2Pos, Boolean bCreateCollider, float fHeight, LevelBlueprint.StaticObject enObject)
		{
			if (enObject == LevelBlueprint.StaticObject._Effects_BurningFire01)
			{
				// Every branch follows this pattern: the effect is built at v2Pos with
				// SubRenderLayer.Unregistered and WorldRegion.NotLoaded. fHeight is added with +=
				// to whatever virtual height the effect already has, so it offsets that value
				// rather than replacing it.
				IEffect xEffect = _EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.BurningFire01, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xEffect.xRenderComponent.fVirtualHeight += fHeight;
			}
			else if (enObject == LevelBlueprint.StaticObject._Effects_Clock01)
			{
				IEffect xEffect = _EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.ClockAnimation01, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xEffect.xRenderComponent.fVirtualHeight += fHeight;
			}
			else if (enObject == LevelBlueprint.StaticObject._Effects_WaterDetail01)
			{
				IEffect xEffect = _EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.WaterDetailed01, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xEffect.xRenderComponent.fVirtualHeight += fHeight;
			}
			else if (enObject == LevelBlueprint.StaticObject._Effects_WaterDetail01_Variant)
			{
				IEffect xEffect = _EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.WaterDetailed01_Variant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xEffect.xRenderComponent.fVirtualHeight += fHeight;
			}
			else if (enObject == LevelBlueprint.StaticObject._Effects_WaterDetail02)
			{
				IEffect xEffect = _EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.WaterDetailed02, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xEffect.xRenderComponent.fVirtualHeight += fHeight;
			}
			else if (enObject == LevelBlueprint.StaticObject._Effects_WaterDetail02_Variant)
			{
				IEffect xEffect = _EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.WaterDetailed02_Variant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xEffect.xRenderComponent.fVirtualHeight += fHeight;
			}
			else if (enObject == LevelBlueprint.StaticObject._Effects_WaterDetail03)
			{
				IEffect xEffect = _EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.WaterDetailed03, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xEffect.xRenderComponent.fVirtualHeight += fHeight;
			}
			else if (enObject == LevelBlueprint.StaticObject._Effects_WaterDetail03_Variant)
			{
				IEffect xEffect = _EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.WaterDetailed03_Variant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xEffect.xRenderComponent.fVirtualHeight += fHeight;
			}
			else if (enObject == LevelBlueprint.StaticObject._Effects_WaterDetailRock)
			{
				IEffect xEffect = _EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.WaterRock01, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xEffect.xRenderComponent.fVirtualHeight += fHeight;
			}
			else if (enObject == LevelBlueprint.StaticObject._Effects_WaterDetailRockSmall)
			{
				IEffect xEffect = _EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.WaterRock02, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xEffect.xRenderComponent.fVirtualHeight += fHeight;
			}
			else if (enObject == LevelBlueprint.StaticObject._Effects_WaterFallStart)
			{
				IEffect xEffect = _EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.WaterFallStart, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xEffect.xRenderComponent.fVirtualHeight += fHeight;
			}
			else if (enObject == LevelBlueprint.StaticObject._Effects_WaterFallMid)
			{
				IEffect xEffect = _EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.WaterFallMid, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xEffect.xRenderComponent.fVirtualHeight += fHeight;
			}
			else if (enObject == LevelBlueprint.StaticObject._Effects_WaterFallEnd)
			{
				IEffect xEffect = _EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.WaterFallEnd, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xEffect.xRenderComponent.fVirtualHeight += fHeight;
			}
			else if (enObject == LevelBlueprint.StaticObject._Effects_WaterFallEndRings)
			{
				IEffect xEffect = _EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.WaterFallEndRings, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				xEffect.xRenderComponent.fVirtualHeight += fHeight;
			}
		}

		/// <summary>
		/// Creates a render-only static with no collider and returns the StaticEnvironment so the
		/// caller can keep or extend it. The texture is loaded by name from
		/// xLevelMaster.contRegionContent, and the optional offset and height default to zero.
		/// </summary>
		public StaticEnvironment _LoadObject_LoadArbitraryStatic(string sAsset, Vector2 v2Position, Vector2 v2Offset = default(Vector2), float fVirtualHeight = 0f)
		{
			StaticEnvironment xEnv = new StaticEnvironment();
			xEnv.xTransform = new TransformComponent(v2Position);
			xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(sAsset));
			xEnv.xRenderComponent.v2Offset = v2Offset;
			// The render component takes the same TransformComponent object as the entity, so both
			// read one shared position.
			xEnv.xRenderComponent.xTransform = xEnv.xTransform;
			xEnv.xRenderComponent.fVirtualHeight = fVirtualHeight;

			// Registration comes last, after texture, offset, transform and height are all set, so
			// the component joins the sorted render list fully configured.
			xRenderMaster.RegisterSortedRenderComponent(xEnv.xRenderComponent);
			return xEnv;
		}
		/// <summary>
		/// Unlike the method above, this creates no StaticEnvironment and loads from
		/// CAS.RegionContent instead of xLevelMaster.contRegionContent. The component gets its own
		/// new TransformComponent, goes to RegisterBelowSorted rather than the sorted list, and is
		/// returned directly.
		/// </summary>
		public StaticRenderComponent _LoadObject_LoadArbitraryBelowSorted(string sAsset, Vector2 v2Position, Vector2 v2Offset = default(Vector2))
		{
			StaticRenderComponent xRender = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(sAsset));
			xRender.v2Offset = v2Offset;
			xRender.xTransform = new TransformComponent(v2Position);
			xRenderMaster.RegisterBelowSorted(xRender);
			return xRender;
		}
		
		/// <summary>
		/// Builds one horizontal fence piece at v2Pos with its own transform shared by the render
		/// component and, when requested, a static movement collider.
		/// </summary>
		public void _TestLevel_AddFenceMidpart(Vector2 v2Pos, Boolean bCreateCollider, float fHeight)
		{
			StaticEnvironment xEnv = new StaticEnvironment();
			xEnv.xTransform = new TransformComponent(v2Pos);
			xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Walls/Fence - Horizontal"));
			xEnv.xRenderComponent.fScale = 1f;
			// fHeight shifts the sprite's draw offset, not its virtual height. For example,
			// fHeight 10 gives an offset of (14, 30).
			xEnv.xRenderComponent.v2Offset = new Vector2(14f, 20f + fHeight);
			xEnv.xRenderComponent.xTransform = xEnv.xTransform;
			if (bCreateCollider)
			{
				// The collider is attached to the entity's transform, and bStaticKnockback is
				// turned off before it is registered with the collision master as a static
				// collider. When bCreateCollider is false, the fence is drawn but nothing collides
				// with it.
				xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(22, 15, 0f, new Vector2(-1, 0), xEnv.xTransform, 20f);
				xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
				xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
			}
			// The virtual height is raised by the shared field's value at call time, not by
			// fHeight.
			xEnv.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
			xRenderMaster.RegisterSortedRenderComponent(xEnv.xRenderComponent);
		}
		/// <summary>
		/// Same construction as the midpart, with the left-end texture. The collider's first two
		/// arguments are 44 and 30, twice the 22 and 15 used for the midpart.
		/// </summary>
		public void _TestLevel_AddFenceHLeftEnd(Vector2 v2Pos, Boolean bCreateCollider, float fHeight)
		{
			StaticEnvironment xEnv = new StaticEnvironment();
			xEnv.xTransform = new TransformComponent(v2Pos);
			xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Walls/Fence - Horizontal End Left"));
			xEnv.xRenderComponent.fScale = 1f;
			xEnv.xRenderComponent.v2Offset = new Vector2(14f, 20f + fHeight);
			xEnv.xRenderComponent.xTransform = xEnv.xTransform;
			if (bCreateCollider)
			{
				xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(44, 30, 0f, new Vector2(-1, 0), xEnv.xTransform, 20f);
				xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
				xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
			}
			xEnv.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
			xRenderMaster.RegisterSortedRenderComponent(xEnv.xRenderComponent);
		}
		/// <summary>
		/// Despite the method's name, this loads the villagehouse01 building texture, drawn with an
		/// offset of (90, 147).
		/// </summary>
		public void _TestLevel_AddLolTestBridge(Vector2 v2Pos, Boolean bCreateCollider)
		{
			StaticEnvironment xEnv = new StaticEnvironment();
			xEnv.xTransform = new TransformComponent(v2Pos);
			xEnv.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Buildings/Village/villagehouse01"));
			xEnv.xRenderComponent.fScale = 1f;
			xEnv.xRenderComponent.v2Offset = new Vector2(90f, 147f);
			xEnv.xRenderComponent.xTransform = xEnv.xTransform;
			if (bCreateCollider)
			{
				// The collider's offset vector is (1, -26) scaled by 2, giving (2, -52).
				xEnv.xCollisionComponent.xMovementCollider = new BoxCollider(314, 216, 0f, new Vector2(1f, -26f) * 2, xEnv.xTransform, 20f);
				xEnv.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
				xCollisionMaster.RegisterStaticCollider(xEnv.xCollisionComponent.xMovementCollider);
				// The layer change follows RegisterStaticCollider and runs only when
				// bCreateCollider is true. Of the builders here, only this one applies
				// __iColliderLayerInObjectLoad; the fence builders leave the collider layer as it
				// is.
				xEnv.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
			}
			// As with the fences, the shared height modifier is added just before the component is
			// registered for sorted drawing.
			xEnv.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;
			xRenderMaster.RegisterSortedRenderComponent(xEnv.xRenderComponent);
		}
	}
}

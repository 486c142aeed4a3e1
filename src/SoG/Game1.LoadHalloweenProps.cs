#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


#if WINDOWS
using Steamworks;
#endif
#endregion


namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        public void _LoadObject_HalloweenProps(Vector2 v2Pos, bool bCreateCollider, float fHeight, LevelBlueprint.StaticObject enObject)
        {
            StaticEnvironment CC = new StaticEnvironment();

            CC.xTransform = new TransformComponent(v2Pos);
            #region HalloweenForest
            if (enObject == LevelBlueprint.StaticObject._Halloween_BigBush)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Halloween Forest/bush"));
                CC.xRenderComponent.v2Offset = new Vector2(16f, 27f);

                if (bCreateCollider)
                {
                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(20, 6, 0f, Vector2.Zero, CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_Well)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Halloween Forest/well"));
                CC.xRenderComponent.v2Offset = new Vector2(27f, 38f);

                if (bCreateCollider)
                {
                    CC.xCollisionComponent.xMovementCollider = new SphereCollider(14f, new Vector2(0f, -1f), CC.xTransform, 20f, null);
                    CC.xCollisionComponent.xMovementCollider.bIsLarge = false;
                    CC.xCollisionComponent.xMovementCollider.bStaticKnockback = false;
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(__iColliderLayerInObjectLoad);
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_SmallSign)
            {
                IEffect effect = _EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.HalloweenForestSign01, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                effect.xRenderComponent.fVirtualHeight += fHeight;
                effect.xRenderComponent.fVirtualHeight += this.__iHeightModInObjectLoad;

                if (bCreateCollider)
                {
                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(12, 6, 0f, Vector2.Zero, CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
                return;

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_DoubleSign)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Halloween Forest/sign02"));
                CC.xRenderComponent.v2Offset = new Vector2(18f, 38f);

                if (bCreateCollider)
                {
                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(20, 6, 0f, Vector2.Zero, CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }
            }
            #endregion

            #region HalloweenTemple
            else if (enObject == LevelBlueprint.StaticObject._Halloween_TempleRuin01)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Ancient Temple/ruin_remains01"));
                CC.xRenderComponent.v2Offset = new Vector2(6f, 11f);

                if (bCreateCollider)
                {
                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(34, 6, 0f, new Vector2(14f, 11f) - CC.xRenderComponent.v2Offset, CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_TempleRuin02)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Ancient Temple/ruin_remains02"));
                CC.xRenderComponent.v2Offset = new Vector2(9f, 12f);

                if (bCreateCollider)
                {
                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(36, 6, 0f, new Vector2(17f, 12f) - CC.xRenderComponent.v2Offset, CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_TempleRuin03)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Ancient Temple/ruin_remains03"));
                CC.xRenderComponent.v2Offset = new Vector2(7f, 12f);

                if (bCreateCollider)
                {
                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(18, 6, 0f, new Vector2(7f, 11f) - CC.xRenderComponent.v2Offset, CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_TempleRuin04)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Ancient Temple/ruin_remains04"));
                CC.xRenderComponent.v2Offset = new Vector2(8f, 11f);

                if (bCreateCollider)
                {
                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(18, 6, 0f, new Vector2(7f, 12f) - CC.xRenderComponent.v2Offset, CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_TempleRuin05)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Ancient Temple/ruin_remains05"));
                CC.xRenderComponent.v2Offset = new Vector2(8f, 11f);

                if (bCreateCollider)
                {
                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(16, 6, 0f, new Vector2(7f, 9f) - CC.xRenderComponent.v2Offset, CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_TempleRuin05_Mirrored)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Ancient Temple/ruin_remains05"));
                CC.xRenderComponent.v2Offset = new Vector2(8f, 11f);
                CC.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;

                if (bCreateCollider)
                {
                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(16, 6, 0f, new Vector2(7f, 9f) - CC.xRenderComponent.v2Offset, CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_TemplePillar01)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/pillar01"));
                CC.xRenderComponent.v2Offset = new Vector2(17f, 60f);
                CC.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;

                if (bCreateCollider)
                {
                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(36, 19, 0f, new Vector2(-1f, -2f), CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_TemplePillar02)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/pillar02"));
                CC.xRenderComponent.v2Offset = new Vector2(18f, 145f);
                CC.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;

                if (bCreateCollider)
                {
                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(36, 19, 0f, new Vector2(-1f, -2f), CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_TemplePillar03)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/pillar03"));
                CC.xRenderComponent.v2Offset = new Vector2(18f, 145f);
                CC.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;

                if (bCreateCollider)
                {
                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(36, 19, 0f, new Vector2(-1f, -2f), CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_TemplePillar04)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/pillar04"));
                CC.xRenderComponent.v2Offset = new Vector2(18f, 145f);
                CC.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;

                if (bCreateCollider)
                {
                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(36, 19, 0f, new Vector2(-1f, -2f), CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_TemplePillar05)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/pillar05"));
                CC.xRenderComponent.v2Offset = new Vector2(18f, 85f);
                CC.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;

                if (bCreateCollider)
                {
                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(36, 19, 0f, new Vector2(-1f, -2f), CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_TemplePillar06)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/pillar06"));
                CC.xRenderComponent.v2Offset = new Vector2(18f, 145f);
                CC.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;

                if (bCreateCollider)
                {
                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(36, 19, 0f, new Vector2(-1f, -2f), CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_TempleTree01a)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/01a"));
                CC.xRenderComponent.v2Offset = new Vector2(48f, 93f);

                if (bCreateCollider)
                {
                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(36, 13, 0f, new Vector2(47f, 91f) - CC.xRenderComponent.v2Offset, CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_TempleTree03b_Mirrored)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/03b"));
                CC.xRenderComponent.v2Offset = new Vector2(44f, 77f);
                CC.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;

                if (bCreateCollider)
                {
                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(36, 13, 0f, new Vector2(44f, 78f) - CC.xRenderComponent.v2Offset, CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }

            }
            #endregion

            #region MEDIUM SIZE PROPS
            else if (enObject == LevelBlueprint.StaticObject._Halloween_Lantern)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Halloween Forest/lantern"));
                CC.xRenderComponent.v2Offset = new Vector2(4f, 7f);

            }
            #endregion

            #region HUGE SIZE OBJECTS
            else if (enObject == LevelBlueprint.StaticObject._Halloween_WitchHouse_Godisbord)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone008_HalloForest/Candywitch/godisbordet"));
                CC.xRenderComponent.v2Offset = new Vector2(16f, 13f);

                if (bCreateCollider)
                {
                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(38, 58, 0f, new Vector2(15f, 41f) - CC.xRenderComponent.v2Offset, CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_WitchHouse_Bedimedi)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone008_HalloForest/Candywitch/bedimedi"));
                CC.xRenderComponent.v2Offset = new Vector2(8f, 15f);

                if (bCreateCollider)
                {
                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(63, 17, 0f, new Vector2(28f, 22f) - CC.xRenderComponent.v2Offset, CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));

                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(58, 23, 0f, new Vector2(31f, 37f) - CC.xRenderComponent.v2Offset, CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));

                    CC.xCollisionComponent.xMovementCollider = new BoxCollider(39, 58, 0f, new Vector2(39f, 54f) - CC.xRenderComponent.v2Offset, CC.xTransform, 20f, null);
                    xCollisionMaster.RegisterStaticCollider(CC.xCollisionComponent.xMovementCollider);
                    CC.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(__iColliderLayerInObjectLoad, 31));
                }

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_GhostTree01)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Halloween Forest/GhostTree01"));
                CC.xRenderComponent.v2Offset = new Vector2(36f, 61f);

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_GhostTree02)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Halloween Forest/GhostTree02"));
                CC.xRenderComponent.v2Offset = new Vector2(28f, 59f);

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_GhostTree03)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Halloween Forest/GhostTree03"));
                CC.xRenderComponent.v2Offset = new Vector2(35f, 64f);

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_GhostTree04)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Halloween Forest/GhostTree04"));
                CC.xRenderComponent.v2Offset = new Vector2(35f, 66f);

            }
            else if (enObject == LevelBlueprint.StaticObject._Halloween_GhostTree05)
            {
                CC.xRenderComponent = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Environment/Halloween Forest/GhostTree05"));
                CC.xRenderComponent.v2Offset = new Vector2(28f, 61f);

            }
                #endregion
            //Default if not caught by the list earlier.
            else
            {
                throw new Exception("LOL! Tried to add some random indoors shit but it doesn't even?!! Type: " + enObject.ToString());
            }

            CC.xRenderComponent.fVirtualHeight = fHeight;
            CC.xRenderComponent.fScale = 1f;
            CC.xRenderComponent.xTransform = CC.xTransform;
            CC.xRenderComponent.fVirtualHeight += __iHeightModInObjectLoad;

            xRenderMaster.RegisterSortedRenderComponent(CC.xRenderComponent);
        }
    }
}

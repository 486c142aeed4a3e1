/*
 * Adds a housing item where each skin comes with a fixed set of candle flames, and each flame
 * carries a flickering light. OnSkinChange flags the previous flames for destruction and builds
 * the set for the current skin name through AddCandle. AddCandle creates a flame on the item's
 * transform and adds watchers that tie the flame's render offset and virtual height to the item,
 * and the light's to the flame. Update copies the item's alpha to every candle each frame.
 * lxAttachedEntities holds the created flames, and lxCandles is a typed copy rebuilt at the end of
 * every skin change.
 */
namespace SoG
{
    public class HousingCandles : DynamicHousingItem
    {
        public override void Update()
        {
            // Alpha is copied after base.Update, so any alpha change made there reaches the
            // candles in the same frame.
            base.Update();
            foreach (SortedAnimated a in lxCandles)
            {
                a.xRenderComponent.fAlpha = this.xRenderComponent.fAlpha;
            }
        }

        private void AddCandle(SortedAnimated.SortedAnimatedEffects enEffect, Microsoft.Xna.Framework.Vector2 v2Offset)
        {
            // The flame starts at the item entity's position on the Unregistered sub-layer, and is
            // then given the entity's own transform.
            SortedAnimated xFire1 = Program.game._EffectMaster_AddEffect(new SortedAnimated(((BasicDynamicHousingItem)xEntity).xTransform.v2Pos, enEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xFire1.xTransform = this.xEntity.xTransform;
            xFire1.xRenderComponent.xTransform = xFire1.xTransform;
            // v2Offset is the candle's place within the skin art. It is reused below for the
            // watchers and the virtual height.
            xFire1.xRenderComponent.v2OffsetRenderPos = v2Offset;

            Program.game._EntityMaster_AddWatcher(new Watchers.MatchRenderOffsetWatcher(((BasicDynamicHousingItem)this.xEntity).xRenderComponent, xFire1.xRenderComponent, v2Offset));
            // The height passed is a tenth of the offset's Y. For example, offset (5,10) gives
            // 1.0, so candles lower in the art sit higher.
            Program.game._EntityMaster_AddWatcher(new Watchers.MatchVirtualHeightWatcher(((BasicDynamicHousingItem)this.xEntity).xRenderComponent, xFire1.xRenderComponent, v2Offset.Y * 0.1f));

            DynamicLight xLight1 = new DynamicLight();
            xLight1.xRenderComponent.xTransform = xFire1.xTransform;
            xLight1.xRenderComponent.dixAnimations.Add(0, new Animation(0, 0, Program.GetTheGame().xRenderMaster.dstxLightSources["OmniLightRad100"], new Microsoft.Xna.Framework.Vector2(100, 100), 4, 1, 200, 200, 0, 0, 1, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] { }));
            // Shrinks the light animation's sprite.
            xLight1.SetScale(0.14f);
            xLight1.xMountObject = xFire1;
            xLight1.enDestructionType = DynamicLight.DestructionType.Fade;
            xLight1.fFlicker = 0.3f;
            xLight1.iFlickerInterval = 25;
            // The light sits 4 above the flame, or 7 for the BigA candle effect. Its virtual
            // height follows the flame with no extra offset.
            Program.game._EntityMaster_AddWatcher(new Watchers.MatchRenderOffsetWatcher(xFire1.xRenderComponent, xLight1.xRenderComponent, new Microsoft.Xna.Framework.Vector2(0, -4 + (enEffect == SortedAnimated.SortedAnimatedEffects._Stuff_Candle_BigA_NoLight ? -3 : 0))));
            Program.game._EntityMaster_AddWatcher(new Watchers.MatchVirtualHeightWatcher(xFire1.xRenderComponent, xLight1.xRenderComponent, 0));
            // The light is created only after its mount, flicker and destruction settings are all
            // in place.
            Program.GetTheGame()._DynamicLight_CreateDynamicLight(xLight1);
            // Only the flame goes into lxAttachedEntities. The light is reached through its
            // xMountObject and is set to fade when destroyed.
            lxAttachedEntities.Add(xFire1);
        }

        /// <summary>
        /// Destruction is deferred through bToBeDestroyed. The lists are then cleared so the new
        /// skin starts with no candles.
        /// </summary>
        public override void OnSkinChange()
        {
            //Destroy candles
            foreach (var e in lxAttachedEntities)
                e.bToBeDestroyed = true;
            lxAttachedEntities.Clear();
            lxCandles.Clear();

        
            // This is where the actual candle positions are specified
            if (sCurrentSkin == "variant1")
            {
                AddCandle(SortedAnimated.SortedAnimatedEffects._Stuff_Candle_SmallA_NoLight, new Microsoft.Xna.Framework.Vector2(5, 10));
                AddCandle(SortedAnimated.SortedAnimatedEffects._Stuff_Candle_MidC_NoLight, new Microsoft.Xna.Framework.Vector2(10, 6));
            }
            else if (sCurrentSkin == "variant2")
            {
                AddCandle(SortedAnimated.SortedAnimatedEffects._Stuff_Candle_MidA_NoLight, new Microsoft.Xna.Framework.Vector2(12, 11));
                AddCandle(SortedAnimated.SortedAnimatedEffects._Stuff_Candle_BigA_NoLight, new Microsoft.Xna.Framework.Vector2(4, 6));
            }
            else if (sCurrentSkin == "variant3")
            {
                AddCandle(SortedAnimated.SortedAnimatedEffects._Stuff_Candle_MidC_NoLight, new Microsoft.Xna.Framework.Vector2(10, 11));
                AddCandle(SortedAnimated.SortedAnimatedEffects._Stuff_Candle_MidB_NoLight, new Microsoft.Xna.Framework.Vector2(12, 5));
                AddCandle(SortedAnimated.SortedAnimatedEffects._Stuff_Candle_SmallA_NoLight, new Microsoft.Xna.Framework.Vector2(4, 7));
            }
            else if (sCurrentSkin == "variant4")
            {
                AddCandle(SortedAnimated.SortedAnimatedEffects._Stuff_Candle_SmallB_NoLight, new Microsoft.Xna.Framework.Vector2(15, 12));
                AddCandle(SortedAnimated.SortedAnimatedEffects._Stuff_Candle_MidB_NoLight, new Microsoft.Xna.Framework.Vector2(4, 10));
                AddCandle(SortedAnimated.SortedAnimatedEffects._Stuff_Candle_MidC_NoLight, new Microsoft.Xna.Framework.Vector2(10, 7));
                AddCandle(SortedAnimated.SortedAnimatedEffects._Stuff_Candle_SmallA_NoLight, new Microsoft.Xna.Framework.Vector2(7, 3));
            }
            else if (sCurrentSkin == "variant5")
            {
                AddCandle(SortedAnimated.SortedAnimatedEffects._Stuff_Candle_SmallA_NoLight, new Microsoft.Xna.Framework.Vector2(14, 10));
                AddCandle(SortedAnimated.SortedAnimatedEffects._Stuff_Candle_MidA_NoLight, new Microsoft.Xna.Framework.Vector2(7, 10));
                AddCandle(SortedAnimated.SortedAnimatedEffects._Stuff_Candle_BigA_NoLight, new Microsoft.Xna.Framework.Vector2(10, 7));
                AddCandle(SortedAnimated.SortedAnimatedEffects._Stuff_Candle_SmallB_NoLight, new Microsoft.Xna.Framework.Vector2(16, 4));
                AddCandle(SortedAnimated.SortedAnimatedEffects._Stuff_Candle_SmallA_NoLight, new Microsoft.Xna.Framework.Vector2(5, 3));
            }

            // The cast holds because the lists were cleared above and AddCandle adds only
            // SortedAnimated flames. A skin name that matches no branch leaves both lists empty,
            // so the item shows no candles.
            foreach (var e in lxAttachedEntities)
                lxCandles.Add((SortedAnimated)e);
        }

        System.Collections.Generic.List<SortedAnimated> lxCandles = new System.Collections.Generic.List<SortedAnimated>();
    }
}

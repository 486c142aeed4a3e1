/*
 * Spawns a set number of arrow sprites, one every 22 ticks, placed around a player's entity and
 * tinted with a chosen palette, then flags itself for removal. OnAdd loads the palette and both
 * arrow textures before Update starts spawning, and gives the counter a random start so that
 * separate watchers are less likely to spawn in step.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SoG;

namespace Watchers
{
    public class BuffArrowsAppearFromGroundEffectWatcher : Watcher
    {
        public PlayerView xView;
        public string sPalette;
        public Vector4[] av4Palette;

        public int iCounter;

        public int iArrowsToShow;

        public BuffArrowsAppearFromGroundEffectWatcher(PlayerView xView,string sPalette = "KoboltBlue",int iArrowsToShow = 5)
        {
            this.iArrowsToShow = iArrowsToShow;
            this.xView = xView;
            this.sPalette = sPalette;
        }

        public override void OnAdd()
        {
            av4Palette = new PlayerPalette.PaletteData("Standard", CAS.GlobalContent.Load<Texture2D>("Effects/Pins/Charges/Palettes/"+sPalette)).av4Palette;
            CAS.GlobalContent.Load<Texture2D>("Effects/Pins/ArrowBuff/ArrowA");
            CAS.GlobalContent.Load<Texture2D>("Effects/Pins/ArrowBuff/ArrowB");
            // A start of 0 spawns on the first tick (counter 1), while a start of 5 waits 18 ticks
            // until the counter reaches 23.
            iCounter = CAS.RandomInVisual.Next(20);
        }
        public override void Update()
        {
            iCounter++;
            if (iCounter % 22 == 1)
            {
                string sTexture = "A";
                // Alternates with the remaining count: 5 gives A, 4 gives B, 3 gives A.
                if (iArrowsToShow % 2 == 0)
                    sTexture = "B";
                Animation xAnimationArrow = new Animation(0, 0,
                    CAS.GlobalContent.Load<Texture2D>("Effects/Pins/ArrowBuff/Arrow"+sTexture),
                    new Vector2(5, 19),
                    4,
                    14,
                    11,
                    20,
                    0,
                    0,
                    14,
                    Animation.LoopSettings.Clamp,
                    Animation.CancelOptions.UseAnimationDefault,
                    true, false,
                    new AnimationInstruction[] {
                });

                SortedAnimated xArrow = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xView.xEntity.xTransform.v2Pos, xAnimationArrow));
                // Sharing the entity's transform keeps the arrow following the player after it
                // spawns.
                xArrow.xRenderComponent.xTransform = xView.xEntity.xTransform;
                xArrow.xRenderComponent.AsAnimated().av4ColorReplace = av4Palette;
                xArrow.xRenderComponent.fVirtualHeight = 3;

                Vector2 v2Offset = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                // Y is made non-negative, so a Y of at most 1 maps into 0.2 to 0.7; the vector is
                // then scaled by a random length below 16, so every arrow lands on the same
                // vertical side of the entity.
                if (v2Offset.Y < 0)
                    v2Offset.Y = v2Offset.Y * (-1);
                v2Offset.Y = 0.2f + 0.5f * v2Offset.Y; //Transform it into a u shape: ^
                v2Offset = v2Offset * ((float)CAS.RandomInVisual.NextDouble() * 16f);
                xArrow.xRenderComponent.v2OffsetRenderPos = v2Offset;
                // Counts down the arrows still to spawn, and removal is flagged right after the
                // last one.
                iArrowsToShow--;
                if (iArrowsToShow == 0)
                    bToBeDestroyed = true;
            }
        }
    }
}

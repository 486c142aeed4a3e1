/*
 * Spawns small drip effects from a moving water ball and later leaves each drip behind at the
 * point where it falls away. Every 12 updates one of two drip animations is chosen at random and
 * attached to the ball's transform, so it rides along with the ball. Each update then checks the
 * drips still tracked in lxOstron and, once a drip's animation reaches its release frame, gives it
 * its own fixed transform and stops tracking it. The watcher ends once the water ball is marked
 * for destruction.
 */
namespace Watchers
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using SoG;
    using System.Collections.Generic;

    public class DripsFromSmallWaterballs : Watcher
    {
        /// <summary>
        /// The projectile the drips follow; its transform, render offset and destruction flag drive
        /// this watcher.
        /// </summary>
        public _EnemySpells_GenericStraightBullet xWaterBall;

        public int iCounter = 0;

        /// <summary>
        /// Drips still attached to the ball; each leaves the list when it is detached.
        /// </summary>
        public List<SortedAnimated> lxOstron = new List<SortedAnimated>();
        
        public DripsFromSmallWaterballs(_EnemySpells_GenericStraightBullet xWaterBall)
        {
            this.xWaterBall = xWaterBall;
        }

        public override void OnAdd()
        {
 
        }

        public override void Update()
        {
            iCounter++;
            // With iCounter starting at 0 and incremented first, drips spawn on updates 12, 24, 36
            // and so on.
            if (iCounter % 12 == 0)
            {
                // Next(2) returns 0 or 1, giving each drip variant an even chance.
                int iDrawState = CAS.RandomInVisual.Next(2);
                if (iDrawState == 0)
                {
                    Animation xAnimationOstron = new Animation(0, 0, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Captain Bones/Waterball/SmallDropA"), new Vector2(5, 1), 4, 14, 14, 21, 0, 0, 14);
                    xAnimationOstron.txTwilightTexture = CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Captain Bones/Waterball/Twilight/SmallDropA");
                    SortedAnimated ostron = SortedAnimated.CreateChameleon(this.xWaterBall.xTransform.v2Pos, xAnimationOstron);
                    // The drip shares the ball's transform object, so it follows the ball until it
                    // is detached below.
                    ostron.xRenderComponent.xTransform = this.xWaterBall.xTransform;
                    ostron.xRenderComponent.fVirtualHeight = 30f;
                    ostron.xRenderComponent.v2OffsetRenderPos = this.xWaterBall.xRenderComponent.v2OffsetRenderPos;
                    // Next(7) gives 0 to 6, so the X offset ranges from -4 to +2 around the ball's
                    // render offset; Y adds 0 to 2.
                    ostron.xRenderComponent.v2OffsetRenderPos.X += -4 + CAS.RandomInVisual.Next(7);
                    ostron.xRenderComponent.v2OffsetRenderPos.Y += CAS.RandomInVisual.Next(3);
                    // The tag records which variant this is, so the loop below knows which frame
                    // releases it.
                    ostron.sTag = "1";
                    Program.game._EffectMaster_AddEffect(ostron);
                    lxOstron.Add(ostron);
                }
                else
                {
                    Animation xAnimationOstron = new Animation(0, 0, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Captain Bones/Waterball/SmallDropB"), new Vector2(3, 1), 4, 9, 8, 19, 0, 0, 14);
                    xAnimationOstron.txTwilightTexture = CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Bosses/Captain Bones/Waterball/Twilight/SmallDropB");
                    SortedAnimated ostron = SortedAnimated.CreateChameleon(this.xWaterBall.xTransform.v2Pos, xAnimationOstron);
                    ostron.xRenderComponent.xTransform = this.xWaterBall.xTransform;
                    ostron.xRenderComponent.fVirtualHeight = 30f;
                    ostron.xRenderComponent.v2OffsetRenderPos = this.xWaterBall.xRenderComponent.v2OffsetRenderPos;
                    ostron.xRenderComponent.v2OffsetRenderPos.X += -4 + CAS.RandomInVisual.Next(7);
                    ostron.xRenderComponent.v2OffsetRenderPos.Y += CAS.RandomInVisual.Next(3);
                    ostron.sTag = "2";
                    Program.game._EffectMaster_AddEffect(ostron);
                    lxOstron.Add(ostron);
                }
            }
            // Releases drips whose animation has reached its release frame: 6 for tag "1", 3 for
            // tag "2".
            for (int i = 0; i < lxOstron.Count; i++)
            {
                if (lxOstron[i].sTag == "1" && lxOstron[i].xRenderComponent.AsAnimated().GetCurrentAnimation().iRenderedFrame==(6))
                {
                    lxOstron[i].xRenderComponent.xTransform = new TransformComponent(lxOstron[i].xRenderComponent.xTransform.v2Pos);
                    // Decrementing i after RemoveAt keeps the element that shifted into this slot
                    // from being skipped.
                    lxOstron.RemoveAt(i--);
                }
                else if (lxOstron[i].sTag == "2" && lxOstron[i].xRenderComponent.AsAnimated().GetCurrentAnimation().iRenderedFrame == (3))
                {
                    lxOstron[i].xRenderComponent.xTransform = new TransformComponent(lxOstron[i].xRenderComponent.xTransform.v2Pos);
                    lxOstron.RemoveAt(i--);
                }
            }
            // Ending with the ball means drips still attached at that point are not released by
            // this watcher.
            if (this.xWaterBall.bToBeDestroyed == true)
            {
                this.bToBeDestroyed = true;
            }
        }
    }
}

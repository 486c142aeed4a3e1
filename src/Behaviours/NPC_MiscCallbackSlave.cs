/*
 * Runs one-off effects for an enemy, chosen by the owner's tag or by a number carried in an
 * animation event. A hit on an owner tagged "Gnilaeh" leaves a faint ghost image. Animation
 * callbacks either pick an alternate animation at random or launch a drifting vegetable sprite
 * effect beside the owner. The update hook does nothing, so all work happens inside these engine
 * callbacks.
 */
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
    public class NPC_MiscCallbackSlave : EnemyBehaviour
    {
           int iCounter;
    int iNextHardUpdate = 0;
    int iState = 0;

        public NPC_MiscCallbackSlave(Enemy xEnemy)
        {
            xOwner = xEnemy;
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Ghost image effect when Gnilaeh is hit
            if (xOwner.sTag == "Gnilaeh")
            {
                Game1 game = Program.game;
                float maxGhostLifetime = 1f;
                float initAlpha = 0.25f;
                // The ghost starts at 25% alpha with a one-unit lifetime and is raised 10 units in
                // virtual height above the owner's render position.
                game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.White, initAlpha, maxGhostLifetime, 0f)).xRenderComponent.fVirtualHeight += 10;
            }
        }
    
        public override void OnAnimationCallback(AnimationInstruction xIns)
    {
            // The first alterable value of the animation event selects the action, so the
            // animation data decides which branch runs.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                // Next(2) returns 0 or 1, so the switch to animation 101 happens on about half of
                // these callbacks.
                if (CAS.RandomInVisual.Next(2) == 0)
                {
                    xOwner.xRenderComponent.SwitchAnimation(101);
                }
            }

            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                ushort xID = 0;
                byte segments = 1;
                Texture2D xSpriteSheet = CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Desert/MamaFarmer/Farming/Vegetable");
                Vector2 scale = new Vector2(7, 42);
                int totalFrames = 4;
                int xSheetXPos =  16;
                int sheetYPos = 15;
                int animInterval = 45;
                int animXMove = 0;
                int animYMove = 0;
                int frameWidth = 16;
                Animation.LoopSettings looping = Animation.LoopSettings.Linear;
                Animation.CancelOptions cancelSettings = Animation.CancelOptions.IgnoreIfPlaying;
                bool reflectVertical = false;
                bool reflectHorizontal = true;

                // The single instruction sends outside instruction 3 when the animation reaches
                // frame 15.
                AnimationInstruction[] array = new AnimationInstruction[1];
                array[0] = new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[]
                    {
                        15f
                    }),
                    new AnimInsEvent(AnimInsEvent.EventType.SendOutsideInstruction, new float[]
                    {
                        3f
                    }));
                Animation xWantedAnim = new Animation(xID, segments, xSpriteSheet, scale, totalFrames, xSheetXPos, sheetYPos, animInterval, animXMove, animYMove, frameWidth, looping, cancelSettings, reflectVertical, reflectHorizontal, array);

                float xMindChooser = (float)CAS.RandomInVisual.NextDouble();
                float yMindChooser = (float)CAS.RandomInVisual.NextDouble();
                // The effect spawns 10 units left of the owner. Velocity X lies in [-1.7, -0.7]
                // and Y in [-0.5, 0.5]. For example, choosers of 0.3 and 0.8 give (-1.0, 0.3),
                // which drifts left and slightly down.
                _Effect_MovingAnimated xMovingEffect = _Effect_MovingAnimated.CreateChameleon(xOwner.xTransform.v2Pos + new Vector2(-10, 0), xWantedAnim, new Vector2(-0.7f - (1.0f * xMindChooser), -0.5f + (1.0f * yMindChooser)), 3000, 20, new Vector2(0.95f, 0.95f));
                // With this false, the effect is not removed when its animation ends.
                xMovingEffect.bDestroyAtEnd = false;
                Program.game._EffectMaster_AddEffect(xMovingEffect);
            }
        }

    public override void OnUpdate()
    {
    }
}
}

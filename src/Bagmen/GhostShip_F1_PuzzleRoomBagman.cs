/*
 * Places a movable bookcase prop with a collider in the puzzle room. Instruction 0 starts it
 * sliding left by 0.5 per tick from x 366 to 316, with ground smoke, and a fanfare plays when it
 * arrives. If the solved flag is already set, the bookcase starts at 316 in its finished state.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
    public class GhostShip_F1_PuzzleRoomBagman : Bagman
    {
        public StaticEnvironment xBookCase;

        /// <summary>
        /// 0 means idle, 1 means sliding, 2 means done.
        /// </summary>
        public int iState = 0;
        public int iCounter = 0;

        public override void OnAdd()
        {
            xBookCase = new StaticEnvironment();
            xBookCase.xTransform = new TransformComponent(new Vector2(366, 154));
            xBookCase.xRenderComponent = new StaticRenderComponent(
                CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/PropsF1/MovableBookcase"),
                xBookCase.xTransform);
            xBookCase.xRenderComponent.v2Offset = new Vector2(11f, 60);
            Program.game.xRenderMaster.RegisterSortedRenderComponent(xBookCase.xRenderComponent);

            // The collider is given the bookcase transform, which ties it to the bookcase as it
            // moves.
            BoxCollider newCollider =
                new BoxCollider(52, 45, 0f, new Vector2(16f, -16f), this.xBookCase.xTransform, 1000f, null);
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(newCollider);

            if (CAS.Flags.Contains(FlagCodex.FlagID._Player_F1_PuzzleRoom_Solved))
            {
                this.xBookCase.xTransform.v2Pos = new Vector2(316, 154);
                this.iState = 2;
                this.iCounter = 0;
            }

        }

        public override void Update()
        {
            if (this.iState == 1)
            {
                iCounter++;
                // 50 pixels at 0.5 per tick takes 100 ticks. Smoke falls on every even tick: four
                // puffs spaced 13 apart, each shifted by 0 to 12 in x and -1 to 1 in y.
                if (this.xBookCase.xTransform.v2Pos.X > 316)
                {
                        this.xBookCase.xTransform.v2Pos.X -= 0.5f;

                    if (this.iCounter % 2 == 0)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            Vector2 v2Base = this.xBookCase.xTransform.v2Pos + new Vector2(-11, 6);
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Base + new Vector2(i * 13 + CAS.RandomInVisual.Next(13), -1 + CAS.RandomInVisual.Next(3)), SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke,
                                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        }
                    }
                }


                // Clamps to exactly 316 and ends the slide, so the fanfare plays once per slide.
                if (this.xBookCase.xTransform.v2Pos.X <= 316)
                {
                    this.iState = 2;
                    this.xBookCase.xTransform.v2Pos.X = 316;

                    Program.game.xSoundSystem.PlayInterfaceCue("puzzle_solved_fanfare");
                }
            }
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if(byInstructionID == 0)
            {
                this.iState = 1;
            }
        }
    }
}

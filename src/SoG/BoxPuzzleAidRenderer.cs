/*
 * Serves as a GUI render component bound to one BoxPuzzle, which creates it and registers it with
 * the render master in its own constructor. The textures are static, so every puzzle's renderer
 * shares one set; they stay null until Init has loaded them from the content manager.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SoG
{
    public class BoxPuzzleAidRenderer : RenderComponent
    {
        /// <summary>
        /// Assigned once in the constructor and never replaced.
        /// </summary>
        private BoxPuzzle xPuzzle;
        public Vector2 v2TopLeftRenderPos = Vector2.Zero;
        Rectangle recRealBounds;
        /// <summary>
        /// Static and shared by all instances; set only by Init.
        /// </summary>
        public static Texture2D txFrame;
        public static Texture2D txNeutralBlock;
        public static Texture2D txRuneBlock01;
        public static Texture2D txRuneBlock01Solved;
        public static Texture2D txRuneTile01;
        public static Texture2D txStopBlock;
        public static Texture2D txPlayer;
        private List<Vector2> v2PlayerPos = new List<Vector2>();

        public BoxPuzzleAidRenderer(BoxPuzzle p_xPuzzle)
        {
            xPuzzle = p_xPuzzle;
        }

        /// <summary>
        /// Needs to run once before any texture field is read; each call reloads all seven textures
        /// from their content paths.
        /// </summary>
        public static void Init(ContentManager Content)
        {
            txFrame = Content.Load<Texture2D>("Sprites/Puzzles/Blocks/PuzzleAid/Frame");
            txNeutralBlock = Content.Load<Texture2D>("Sprites/Puzzles/Blocks/PuzzleAid/NeutralBlock");
            txRuneBlock01 = Content.Load<Texture2D>("Sprites/Puzzles/Blocks/PuzzleAid/RuneBlock01");
            txRuneBlock01Solved = Content.Load<Texture2D>("Sprites/Puzzles/Blocks/PuzzleAid/RuneBlock01Solved");
            txRuneTile01 = Content.Load<Texture2D>("Sprites/Puzzles/Blocks/PuzzleAid/RuneTile01");
            txStopBlock = Content.Load<Texture2D>("Sprites/Puzzles/Blocks/PuzzleAid/StopBlock");
            txPlayer = Content.Load<Texture2D>("Sprites/Puzzles/Blocks/PuzzleAid/Player");
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            
        }
    }
}

using System;
using Microsoft.Xna.Framework;
using SoG;
using System.Collections.Generic;

namespace CutsceneEvents
{
    /// <summary>
    /// This moves all enemies inside a rectangle to somewhere else in a different rectangle.
    /// Useful for when you need a section to load but gameplay happens somewhere else.
    /// </summary>
    public class MoveEnemiesFoundHere : CutsceneEvent
    {
        public Rectangle recNoMonstersAllowed;
        public Rectangle recRandomizePositionHere;
        public int iRandSeed;

        /// <summary>
        /// recNoMonstersAllowed is the area that gets cleared of enemies.
        /// recRandomizePositionHere is where those enemies are moved to, at random positions.
        /// </summary>
        public MoveEnemiesFoundHere(Rectangle recNoMonstersAllowed, Rectangle recRandomizePositionHere, int iRandSeed)
        {
            this.recNoMonstersAllowed = recNoMonstersAllowed;
            this.recRandomizePositionHere = recRandomizePositionHere;
            this.iRandSeed = iRandSeed;
        }

        public override void OnEnter()
        {
            // Seeded so every peer that runs this with the same seed gets the same positions.
            System.Random rand = new System.Random(iRandSeed);
            List<Enemy> lxEnemies = new List<Enemy>();

            foreach (Enemy enemy in Program.game.dixEnemyList.Values)
            {
                if (recNoMonstersAllowed.Contains(Utility.Vector2ToPoint(enemy.xTransform.v2Pos)))
                {
                    lxEnemies.Add(enemy);
                }
            }

            // Sorted by ID so each enemy draws the same random numbers whatever the order of the
            // dictionary.
            lxEnemies.Sort(delegate(Enemy r1, Enemy r2)
            {
                return r1.iID.CompareTo(r2.iID);
            });

            for (int i = 0; i < lxEnemies.Count; i++)
            {
                // Each enemy takes the next value from rand, so the draw order fixes the outcome.
                lxEnemies[i].xTransform.SetBoth(Utility.RandomizePositionInsideRectangle(recRandomizePositionHere, rand));
            }
            bToBeDestroyed = true;
        }
    }
}

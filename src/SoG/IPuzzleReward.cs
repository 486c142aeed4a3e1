/*
 * Defines the rewards a puzzle can grant once solved; BoxPuzzle.Solve calls OnSolve through its
 * xReward field.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace SoG
{
    /// <summary>
    /// Each subclass does its whole reward inside OnSolve, which takes no arguments, so any data it
    /// needs must be stored on the instance beforehand.
    /// </summary>
    public abstract class IPuzzleReward
    {
        public abstract void OnSolve();
    }

    public class LootReward : IPuzzleReward
    {
        public List<ItemCodex.ItemTypes> lenItemsToDrop = new List<ItemCodex.ItemTypes>();
        public Vector2 v2DropSpot;
        
        public override void OnSolve()
        {
            Game1 xGame = Program.GetTheGame();
            // Network clients drop nothing; items are spawned only on the server or in a
            // non-networked game.
            if (xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            for (int i = 0; i < lenItemsToDrop.Count; i++)
            {
                // Each random velocity part lies in [-1, 1), so items scatter all around.
                xGame._EntityMaster_AddItem(lenItemsToDrop[i], v2DropSpot, 0f, 1, new Vector2((float)xGame.randomInLogic.NextDouble() * 2f - 1f, (float)xGame.randomInLogic.NextDouble() * 2f - 1f));
            }
        }
    }

    public class SpecialFlagReward : IPuzzleReward
    {
        FlagCodex.FlagID enFlagID;
        public SpecialFlagReward(FlagCodex.FlagID p_enFlagID)
        {
            enFlagID = p_enFlagID;
        }

        /// <summary>
        /// Appends the flag with no duplicate check, so solving twice adds it twice.
        /// </summary>
        public override void OnSolve()
        {
            Game1 xGame = Program.GetTheGame();
            xGame.xEntityMaster.lenPuzzleFlags.Add(enFlagID);
        }
    }

}

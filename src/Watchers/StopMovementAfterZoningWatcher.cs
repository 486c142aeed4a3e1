/*
 * On its first Update, for the local player or for every player, it clears each listed direction's
 * movement flag on the entity. It also marks that input as held but not newly pressed, then ends.
 * Direction bytes run 0 up, 1 right, 2 down, 3 left; other values change no input.
 */
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;


namespace Watchers
{
    //This watcher will make the local player's or all players' characters stop moving in certain directions
    public class StopMovementAfterZoningWatcher : Watcher
    {
        byte[] abyDirectionsToStop;
        bool bLocalOnly;

        public StopMovementAfterZoningWatcher(bool bLocalOnly, params byte[] abyDirectionsToStop)
        {
            this.bLocalOnly = bLocalOnly;
            this.abyDirectionsToStop = abyDirectionsToStop;
        }

        public override void Update()
        {
            var liList = bLocalOnly ? new List<PlayerView> { CAS.LocalPlayer } : Program.game.dixPlayers.Values.ToList();

            foreach (var xView in liList)
            {
                foreach (byte byDir in abyDirectionsToStop)
                {
                    if (byDir == 0) //Up
                    {
                        xView.xInputHelper.Up.bPressed = false;
                        xView.xInputHelper.Up.bDown = true;
                        xView.xEntity.xInput.bMoveUp = false;
                    }
                    else if (byDir == 1) //Right
                    {
                        xView.xInputHelper.Right.bPressed = false;
                        xView.xInputHelper.Right.bDown = true;
                        xView.xEntity.xInput.bMoveRight = false;
                    }
                    else if (byDir == 2) //Down
                    {
                        xView.xInputHelper.Down.bPressed = false;
                        xView.xInputHelper.Down.bDown = true;
                        xView.xEntity.xInput.bMoveDown = false;
                    }
                    else if (byDir == 3) //Left
                    {
                        xView.xInputHelper.Left.bPressed = false;
                        xView.xInputHelper.Left.bDown = true;
                        xView.xEntity.xInput.bMoveLeft = false;
                    }

                    // With exactly one direction, the player switches to animation (byDir + 2) %
                    // 4, two steps round: up 0 gives 2, and left 3 gives 1.
                    if (abyDirectionsToStop.Length == 1)
                        xView.xEntity.xRenderComponent.SwitchAnimation((ushort)((byDir + 2) % 4), Animation.CancelOptions.IgnoreIfPlaying);
                }
            }

            this.bToBeDestroyed = true;
        }
    }
}

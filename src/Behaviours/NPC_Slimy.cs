/*
 * Drives a wandering enemy that alternates between moving and idling on a countdown. When the
 * countdown runs out, two times in three it picks a random unit direction and restarts animation 1
 * for 36 updates; otherwise it clears the direction and plays animation 0 for a longer pause.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using SoG;
using Utility = SoG.Utility;

namespace Behaviours
{
    public class NPC_Slimy : EnemyBehaviour
    {
        int iCounter = 0;
        int iNextHardUpdate = 0;
        bool bInited;


        public Rectangle recMoveWithin;

        public void Move(Vector2 v2MoveDir)
        {
            // Steps only while animation 1 plays and its rendered frame is in the range 2 to 6, so
            // the enemy moves in bursts within each cycle.
            if (xOwner.xRenderComponent.GetCurrentAnimation().iID != 1)
                return;

            int frame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
            if (Utility.IsWithinRange(frame, 2, 6))
            {
                xOwner.xTransform.v2Pos += (v2MoveDir * xOwner.xBaseStats.fMovementSpeed);
            }
        }


        Vector2 v2RandMoveDir = Vector2.Zero;

        public NPC_Slimy(Enemy xEnemy)
        {
            xOwner = xEnemy;
        }

        public override void OnUpdate()
        {
            if (!bInited)
            {
                bInited = true;
            }

            // Moves only while a direction is set, the countdown has time left and the current
            // animation allows movement.
            if (v2RandMoveDir != Vector2.Zero && iNextHardUpdate > 0 && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                Move(v2RandMoveDir);
            }

            iCounter++;

            iNextHardUpdate--;
            if (iNextHardUpdate <= 0)
            {
                iNextHardUpdate = 40;
                Random rGenInVisual = Program.GetTheGame().randomInVisual;

                Rectangle rLevelRect = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;

                if (rGenInVisual.Next(3) < 2)
                {
                    iNextHardUpdate = 36;
                    // Each component is uniform in [-1, 1); a zero vector is replaced before
                    // Normalize, which would otherwise give NaN.
                    v2RandMoveDir = new Vector2(-1 + (2 * (float)rGenInVisual.NextDouble()), -1 + (2 * (float)rGenInVisual.NextDouble()));
                    if (v2RandMoveDir == Vector2.Zero) v2RandMoveDir = new Vector2(1, 0);
                    v2RandMoveDir.Normalize();

                    xOwner.xRenderComponent.SwitchAnimation(1, SoG.Animation.CancelOptions.RestartIfPlaying);
                }
                else
                {
                    // Next(4) yields 0 to 3, so the pause lasts 120, 160, 200 or 240 updates.
                    iNextHardUpdate = (rGenInVisual.Next(4) * 40) + 120;
                    v2RandMoveDir = Vector2.Zero;

                    xOwner.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                }
            }


            // Keeps the server position equal to the local position after every update.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }
    }
}

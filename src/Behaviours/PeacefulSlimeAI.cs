/*
 * Moves an enemy that never looks for targets. On its first update it sets its attack to 3 base
 * damage and 30 knockback. Whenever its animation allows move cancel, it walks along v2RandMoveDir
 * at 70% of movement speed, and each time the iNextHardUpdate countdown runs out it picks a new
 * wander plan.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SoG;

namespace Behaviours
{
    public class PeacefulSlimeAI : EnemyBehaviour
    {
        float fFurthestAllowedDistance = 150;
        float fAttackDistance = 60;
        int iCounter;
        int iNextHardUpdate;
        Vector2 v2RandMoveDir = Vector2.Zero;
        Item xItemLockedOnto;
        bool bInited = false;
        public PeacefulSlimeAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
        }
        bool bTotallyMad =false;
        /// <summary>
        /// Everything except the counters and the position mirror waits for a move-cancellable
        /// animation, so attack or hit animations freeze both movement and planning.
        /// </summary>
        public override void OnUpdate()
        {
            if (!bInited)
            {
                xOwner.xAttackPhase.xStats.iBaseDamage = 3;
                xOwner.xAttackPhase.xStats.fKnockBack = 30;
                 bInited = true;
            }
            iCounter++;
            iNextHardUpdate--;

            if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                if (v2RandMoveDir != Vector2.Zero)
                {
                    // Animation 1 plays while moving and 0 while still, chosen again on every such
                    // tick. Example: a movement speed of 2 with a unit direction moves 1.4 units
                    // per tick.
                    xOwner.xRenderComponent.SwitchAnimation(1);
                    xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2RandMoveDir * 0.7f; 
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation(0);
                }

                // Re-plan outcomes: outside the level bounds it heads for their center for 70 to
                // 109 ticks. Inside, a 1 in 20 chance gives a random normalized direction for 120
                // ticks; otherwise it stands still and re-plans in 10 ticks.
                if (iNextHardUpdate <= 0)
                {
                    iNextHardUpdate = 10;
                    Random randomInLogic = Program.GetTheGame().randomInLogic;
                    Rectangle recLevelBounds = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;
                   
                     if (!recLevelBounds.Contains((int)xOwner.xTransform.v2Pos.X, (int)xOwner.xTransform.v2Pos.Y))
                    {
                        iNextHardUpdate = 70 + randomInLogic.Next(40);
                        v2RandMoveDir = new Vector2(recLevelBounds.Center.X, recLevelBounds.Center.Y) - xOwner.xTransform.v2Pos;
                        v2RandMoveDir.Normalize();
                    }
                    else if (randomInLogic.Next(20) == 1)
                    {
                        iNextHardUpdate = 120;
                        v2RandMoveDir = new Vector2(-1 + (float)randomInLogic.NextDouble() * 2, -1 + (float)randomInLogic.NextDouble() * 2); 
                        v2RandMoveDir.Normalize();
                    }
                    else
                    {
                        iNextHardUpdate = 10;
                        v2RandMoveDir = Vector2.Zero;
                    }
                }
            }

            
            // Mirrors the server position every tick, including ticks where nothing moved.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }
    }
}

/*
 * Drives a melee enemy. Every 10 frames, while its animation can be cancelled, it locks onto the
 * nearest player, skipping the player its partner from SetTeddy has locked when more than one
 * player is present. Each such decision has a random chance to start attack animation 19. Movement
 * comes only from v2RandMoveDir, applied every frame.
 */
using System;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public class FreddyTheFirstAI : EnemyBehaviour
    {
        private int iCounter = 0;
        private int iNextHardUpdate = 0;//every 10 frames

        private Vector2 v2RandMoveDir = Vector2.Zero;

        private bool bInited = false;

        private Rectangle recMovementBorder = new Rectangle(1372,428,642,352);
        private bool bInCombat = false;
		
		private bool bGonnaStrike = false;

        /// <summary>
        /// Partner instance whose locked player this one avoids.
        /// </summary>
        private FreddyTheFirstAI xTeddy = null;

        //walk, attack, block
        public int iCurrentAction = 0;

        public FreddyTheFirstAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
        }

        public void SetTeddy(FreddyTheFirstAI p_xTeddy)
        {
            xTeddy = p_xTeddy;
        }

        public override void OnUpdate()
        {
            if (!bInited)
            {
                // The first update sets the attack phase to damage 3 and knockback 30 and enables
                // the combat decisions.
                xOwner.xAttackPhase.xStats.iBaseDamage = 3;
                xOwner.xAttackPhase.xStats.fKnockBack = 30;

                bInited = true;
                bInCombat = true;
            }

            iCounter++;

            iNextHardUpdate--;

            //if has "move rand" -> move toward that direction slowly (doesnt not move out of bounds, randomness generator is smart)
            if (v2RandMoveDir != Vector2.Zero)
            {
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
            }

            if (bInCombat 
                && iNextHardUpdate <= 0
                && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                //reset inactivity
                iNextHardUpdate = 10;

                //try to find the closest player
                Game1 xGame = Program.GetTheGame();
                Random random = Program.GetTheGame().randomInLogic;

                Rectangle recBounds = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;

                float fClosestDist = 50000;
                PlayerEntity xClosest = null;

                PlayerView xPlayer;

                foreach (PlayerView xPlr in xGame.dixPlayers.Values)
                {
                    xPlayer = xPlr;
                    // With two or more players the two instances spread across targets; with a
                    // single player both may pick the same one.
                    if (xGame.dixPlayers.Count > 1 && xTeddy.xPlayerLockedOnto != null && xTeddy.xPlayerLockedOnto == xPlayer.xEntity)
                    {
                        continue;
                    }

                    float fDist = Vector2.Distance(xPlayer.xEntity.xTransform.v2Pos, xOwner.xTransform.v2Pos);

                    if (fDist < fClosestDist)
                    {
                        xClosest = xPlayer.xEntity;
                        fClosestDist = fDist;
                    }
                }

                if (xClosest == null)
                {
                    xPlayerLockedOnto = null;
                }
                else
                {
                    xPlayerLockedOnto = xClosest;

                    // Next(7) gives 0–6, so values 0–2 make a 3-in-7 chance per decision to enter
                    // attack animation 19.
                    int iRand = random.Next(7);

                    if (xClosest != null && !bGonnaStrike)
                    {
                        //try to strike
                        if (iRand <= 2)
                        {
                            Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 19);
                        }
                    }
                }
            }
            // The server position mirrors the local position every update.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }
    }
}

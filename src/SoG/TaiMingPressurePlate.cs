/*
 * A floor plate that, on each update, checks whether anything from its enabled trigger categories
 * overlaps its collider, and plays a press or release animation when that answer changes. The
 * categories are statues, players, a caller-supplied collider list and landed barrels, and any
 * single overlap presses it. SetInfo must supply the collider before checks run, and bAllowSwitch
 * can freeze the plate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class TaiMingPressurePlate : DynamicEnvironment
    {
        /// <summary>
        /// Categories the plate listens to; several can be enabled at once.
        /// </summary>
        public enum TriggerAbles
        {
            Statues,
            MonkeyThrowThings,
            SpecialList,
            Players
        }

        /// <summary>
        /// If this list is empty, nothing presses the plate, and a pressed plate releases on the
        /// next update.
        /// </summary>
        public List<TriggerAbles> lenTriggerables = new List<TriggerAbles>();
        /// <summary>
        /// Checked only when SpecialList is enabled.
        /// </summary>
        public List<Collider> lcolSpecialList = new List<Collider>();

        /// <summary>
        /// When false, Update returns at once, freezing bPressed and the animation.
        /// </summary>
        public bool bAllowSwitch = true;

        /// <summary>
        /// Last known state, so animations change only on transitions.
        /// </summary>
        public bool bPressed;
        /// <summary>
        /// Set through SetInfo; every check tests against it.
        /// </summary>
        public Collider colCollider;

        public override void Update()
        {
            if (!bAllowSwitch)
                return;

            bool bPressing = false;
            // Each enabled category is checked in turn. A break leaves only that category's loop,
            // so later categories still run after a hit.
            if (lenTriggerables.Contains(TriggerAbles.Statues))
            {
                List<Enemy> statues = Program.game.GetEnemiesOfType(EnemyCodex.EnemyTypes.TimeTemple_Statue, false);
                foreach (Enemy statue in statues)
                {
                    if (Program.game.xCollisionMaster.TryCollision(statue.xCollisionComponent.xMovementCollider, colCollider))
                    {
                        bPressing = true;
                        break;
                    }
                }
            }

            if (lenTriggerables.Contains(TriggerAbles.Players))
            {
                foreach (PlayerView player in Program.game.dixPlayers.Values)
                {
                    if (Program.game.xCollisionMaster.TryCollision(player.xEntity.xCollisionComponent.xMovementCollider, colCollider))
                    {
                        bPressing = true;
                        break;
                    }
                }
            }

            if (lenTriggerables.Contains(TriggerAbles.SpecialList))
            {
                foreach (Collider col in lcolSpecialList)
                {
                    if (Program.game.xCollisionMaster.TryCollision(col, colCollider))
                    {
                        bPressing = true;
                        break;
                    }
                }
            }

            MonkeyThrowThing thrownThing;
            if (lenTriggerables.Contains(TriggerAbles.MonkeyThrowThings))
            {
                List<DynamicEnvironment> possibles = Program.game._DynamicEnvironment_FindDynamicEnvironmentsOfType(
                    DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_Barrel, true);

                foreach (DynamicEnvironment env in possibles)
                {
                    thrownThing = env as MonkeyThrowThing;
                    // Only barrels that have landed count.
                    if (thrownThing.enCurrentAction == MonkeyThrowThing.Action.MonkeyPickup_Landed)
                    {
                        if (Program.game.xCollisionMaster.TryCollision(thrownThing.xCollisionComponent.xMovementCollider, colCollider))
                        {
                            bPressing = true;
                            break;
                        }
                    }
                }
            }

            // Animation 1 plays on press and 3 on release, each only when the state changes.
            if (bPressing)
            {
                if (!bPressed)
                {
                    xRenderComponent.SwitchAnimation(1);
                    bPressed = true;
                }
            }
            else
            {
                if (bPressed)
                {
                    xRenderComponent.SwitchAnimation(3);
                    bPressed = false;
                }
            }
        }

        public override void Setup()
        {
            // Registered below the sorted render layer rather than inside it.
            Program.GetTheGame().xRenderMaster.RegisterBelowSorted(xRenderComponent);
        }

        public void SetInfo(Collider col)
        {
            this.colCollider = col;
            col.bIsLarge = false;
        }
    }
}

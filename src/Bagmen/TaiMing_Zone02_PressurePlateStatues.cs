/*
 * Drives a pressure-plate door puzzle and the statues that can hold the plates down. Update moves
 * the present door through paired animations by how many of four plates are pressed. It keeps the
 * door collider and the palette-puzzle flag in step with open animation 8, and opens or closes the
 * past door from a single plate. When not a client, it revives a dead statue every 60 ticks if too
 * few are active and not all plates are down. OnAdd creates both doors and the collider that
 * Update reads.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;
using Behaviours;
using Puzzling;

namespace Bagmen
{
    public class TaiMing_Zone02_PressurePlateStatues : Bagman
    {
        public BasicStatueAI xStatueA;
        public BasicStatueAI xStatueB;
        public BasicStatueAI xStatueC;
        public BasicStatueAI xStatueD;
        public TaiMingPressurePlate xPlateA;
        public TaiMingPressurePlate xPlateB;
        public TaiMingPressurePlate xPlateC;
        public TaiMingPressurePlate xPlateD;
        public TaiMingPressurePlate xPastPlate;
        public SortedAnimated xPastDoor;
        public SortedAnimated xDoor;
        public Collider colDoor;

        int iCounter;

        public override void OnAdd()
        {
            // A saved completion flag starts the door at open animation 8 with no collider.
            // Otherwise the collider is registered and the door stays at animation 2, which turns
            // to 12 on the first Update if no plate is pressed.
            colDoor = new BoxCollider(302, 124, 35, 14);
            xDoor = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(294, 83), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_PuzzleCaveDoorPresent, RenderMaster.SubRenderLayer.Unregistered));
            xDoor.xRenderComponent.AsAnimated().SwitchAnimation(2);

            // The past door uses the same x as the present door, with y 10000 units further down.
            xPastDoor = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(294, 10083), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_PuzzleCaveDoorPast, RenderMaster.SubRenderLayer.Unregistered));
            xPastDoor.xRenderComponent.AsAnimated().SwitchAnimation(0);

            if (Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.TaiMingPalettePuzzleDone))
            {
                xDoor.xRenderComponent.AsAnimated().SwitchAnimation(8);
            }
            else
            {
                Program.game.xCollisionMaster.RegisterStaticCollider(colDoor);
            }
        }

        /// <summary>
        /// Puts statues B, C and D on their plates, incapacitates them, and marks plates B to D
        /// pressed, giving three plates down. Plate A and statue A are left unchanged.
        /// </summary>
        public void SetupStatuesForClear()
        {
            xStatueB.xOwner.xTransform.SetBoth(new Vector2(256, 180));
            xStatueB.xOwner.xRenderComponent.SwitchAnimation(0);         
            xStatueB.Incapacitate();
            xPlateB.bPressed = true;
            xPlateB.xRenderComponent.SwitchAnimation(2);

            xStatueC.xOwner.xTransform.SetBoth(new Vector2(385, 180));
            xStatueC.xOwner.xRenderComponent.SwitchAnimation(1);
            xStatueC.Incapacitate();
            xPlateC.bPressed = true;
            xPlateC.xRenderComponent.SwitchAnimation(2);

            xStatueD.xOwner.xTransform.SetBoth(new Vector2(437, 180));
            xStatueD.xOwner.xRenderComponent.SwitchAnimation(1);
            xStatueD.Incapacitate();
            xPlateD.bPressed = true;
            xPlateD.xRenderComponent.SwitchAnimation(2);
        }

        /// <summary>
        /// Returns a count from 0 to 4.
        /// </summary>
        int PlatesDown()
        {
            int iPlatesDown = 0;

            if (xPlateA.bPressed)
                iPlatesDown++;
            if (xPlateB.bPressed)
                iPlatesDown++;
            if (xPlateC.bPressed)
                iPlatesDown++;
            if (xPlateD.bPressed)
                iPlatesDown++;

            return iPlatesDown;
        }

        /// <summary>
        /// Counts statues that are neither Dead nor Incapacitated; the revive check compares this
        /// with its minimum.
        /// </summary>
        public int LivingStatues()
        {
            int iLiving = 0;

            if (xStatueA.enCurrentAction != BasicStatueAI.Action.Dead && xStatueA.enCurrentAction != BasicStatueAI.Action.Incapacitated)
            {
                iLiving++;
            }
            if (xStatueB.enCurrentAction != BasicStatueAI.Action.Dead && xStatueB.enCurrentAction != BasicStatueAI.Action.Incapacitated)
            {
                iLiving++;
            }
            if (xStatueC.enCurrentAction != BasicStatueAI.Action.Dead && xStatueC.enCurrentAction != BasicStatueAI.Action.Incapacitated)
            {
                iLiving++;
            }
            if (xStatueD.enCurrentAction != BasicStatueAI.Action.Dead && xStatueD.enCurrentAction != BasicStatueAI.Action.Incapacitated)
            {
                iLiving++;
            }

            return iLiving;
        }

        /// <summary>
        /// Returns the first Dead statue in order A, B, C, D, or null if none is dead.
        /// Incapacitated statues are skipped, so they are never revived here.
        /// </summary>
        BasicStatueAI GetADeadStatue()
        {
            BasicStatueAI hxStatue = null;

            if (xStatueA.enCurrentAction == BasicStatueAI.Action.Dead)
            {
                hxStatue = xStatueA;
            }
            else if (xStatueB.enCurrentAction == BasicStatueAI.Action.Dead)
            {
                hxStatue = xStatueB;
            }
            else if (xStatueC.enCurrentAction == BasicStatueAI.Action.Dead)
            {
                hxStatue = xStatueC;
            }
            else if (xStatueD.enCurrentAction == BasicStatueAI.Action.Dead)
            {
                hxStatue = xStatueD;
            }

            return hxStatue;
        }

        public override void Update()
        {
            iCounter++;

            // Past door: at animation 0 a pressed past plate starts animation 1, and at 2 a
            // released plate starts 12. Any other animation is left to play.
            int iDoorAnimation = xPastDoor.xRenderComponent.AsAnimated().iActiveAnimation;

            if (iDoorAnimation == 0)
            {
                if (xPastPlate.bPressed)
                    xPastDoor.xRenderComponent.AsAnimated().SwitchAnimation(1);
            }
            else if (iDoorAnimation == 2)
            {
                if (!xPastPlate.bPressed)
                    xPastDoor.xRenderComponent.AsAnimated().SwitchAnimation(12);
            }

            // From here iDoorAnimation holds the present door's animation. At 8 the collider is
            // dropped and the flag set; at anything else the collider is restored and the flag
            // removed.
            iDoorAnimation = xDoor.xRenderComponent.AsAnimated().iActiveAnimation;
            if (colDoor.bIsRegistered)
            {
                if (iDoorAnimation == 8)
                {
                    Program.game.xCollisionMaster.UnregisterCollider(colDoor);
                    Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.TaiMingPalettePuzzleDone);
                }
            }
            else
            {
                if (iDoorAnimation != 8)
                {
                    Program.game.xCollisionMaster.RegisterStaticCollider(colDoor);
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.TaiMingPalettePuzzleDone);
                }
            }
            int iPlatesDown = PlatesDown();

            // Even animations 0, 2, 4, 6 and 8 match 0 to 4 plates down. More plates start the
            // next opening animation (1, 3, 5, 7), and fewer start a closing one (12, 11, 10, 9).
            // For example, at 4, three plates move to 5, one plate moves to 11, and two plates
            // stay.
            if (iDoorAnimation == 0)
            {
                if (iPlatesDown >= 1)
                {
                    xDoor.xRenderComponent.AsAnimated().SwitchAnimation(1);
                }
            }
            else if (iDoorAnimation == 2)
            {
                if (iPlatesDown >= 2)
                {
                    xDoor.xRenderComponent.AsAnimated().SwitchAnimation(3);
                }
                else if (iPlatesDown <= 0)
                {
                    xDoor.xRenderComponent.AsAnimated().SwitchAnimation(12);
                }
            }
            else if (iDoorAnimation == 4)
            {
                if (iPlatesDown >= 3)
                {
                    xDoor.xRenderComponent.AsAnimated().SwitchAnimation(5);
                }
                else if (iPlatesDown <= 1)
                {
                    xDoor.xRenderComponent.AsAnimated().SwitchAnimation(11);
                }
            }
            else if (iDoorAnimation == 6)
            {
                if (iPlatesDown >= 4)
                {
                    xDoor.xRenderComponent.AsAnimated().SwitchAnimation(7);
                }
                else if (iPlatesDown <= 2)
                {
                    xDoor.xRenderComponent.AsAnimated().SwitchAnimation(10);
                }
            }
            else if (iDoorAnimation == 8)
            {
                if (iPlatesDown <= 3)
                {
                    xDoor.xRenderComponent.AsAnimated().SwitchAnimation(9);
                }
            }

            // Checked every 60 ticks from tick 120, and only when not a client.
            if (iCounter >= 120 && iCounter % 60 == 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                int iLiving = LivingStatues();
                // Difficulty above 0 raises the minimum active statues from 1 to 2. For example,
                // at difficulty 1 with one active statue and three plates down, the first dead
                // statue is revived.
                int iLow = 1;

                if (CAS.DifficultySetting > 0)
                {
                    iLow = 2;
                }

                // Nothing is revived once all four plates are down, and at most one statue is
                // revived per check.
                if (iLiving < iLow && iPlatesDown < 4)
                {
                    BasicStatueAI hxStatue = GetADeadStatue();

                    if (hxStatue != null)
                    {
                        hxStatue.Revive();
                    }
                }
            }
        }
    }
}

/*
 * Drives a six-display floor puzzle that opens a gate once every display shows its target value.
 * OnAdd builds the six displays. Unless the puzzle flag is already set, it also builds six plate
 * triggers. Instruction 0 carries a display index, steps that display through the values 1 to 6
 * and then calls CheckSolution. When all six displays match liIntended, Open plays a fanfare,
 * opens xGate and sets the flag, and on a server it also sends instruction 1 so clients run Open
 * too. Instruction 4 mirrors one display's value on clients, and instructions 2 and 3 handle a
 * named gate and a phasing field.
 */
using Microsoft.Xna.Framework;
using SoG;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bagmen
{
    public class DesertOptionalMathEntrancePuzzleBagman : Bagman
    {
        /// <summary>
        /// Opened by Open, which calls it with no null check, so it must be assigned before the
        /// puzzle can be solved.
        /// </summary>
        public Gate xGate;

        /// <summary>
        /// Target value for each display by index: display 0 must show 1, display 1 must show 3,
        /// and so on.
        /// </summary>
        List<int> liIntended = new List<int> { 1, 3, 5, 2, 4, 6 };
        /// <summary>
        /// Displays in left-to-right order; index i here is the index carried by instruction 0 and
        /// compared with liIntended[i].
        /// </summary>
        public List<SortedAnimated> lxNumbers = new List<SortedAnimated>();

        /// <summary>
        /// Stays empty when OnAdd finds the puzzle already solved.
        /// </summary>
        public List<FlagInteractionTrigger> lxFlagInteractionTriggers = new List<FlagInteractionTrigger>();

        public override void OnAdd()
        {
            for (int i = 0; i < 6; i++)
            {
                // Displays step 33 apart with an extra 61 from the fourth on, so i = 2 sits at x
                // 274 and i = 3 at 208 + 99 + 61 = 368, giving two groups of three.
                Vector2 v2Pos = new Vector2(208 + 33 * i, 112);
                if (i >= 3)
                    v2Pos.X += 61;

                Dictionary<UInt16, Animation> dsxAnimations = new Dictionary<ushort, Animation>();
                // Each display gets animations keyed 0 to 9, each loaded from the texture named by
                // its key, so SwitchAnimation(n) shows the frames loaded for n.
                for (UInt16 a = 0; a < 10; a++)
                    dsxAnimations[a] = new Animation(a, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(@"Bkg/Zone017_Desert/Stuff/MathPuzzle/Magic Numbers/" + a), new Vector2(7, 24), 4, 5, 14, 24, 0, 0, 8, Animation.LoopSettings.Looping);

                SortedAnimated x = SortedAnimated.CreateChameleon(v2Pos, 1, dsxAnimations);
                x.xRenderComponent.fVirtualHeight = 20;
                Program.game._EffectMaster_AddEffect(x);
                lxNumbers.Add(x);
            }


            // On a solved save, show the answer and return before any trigger is built, so the
            // displays can no longer be changed by plates.
            if (CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_Desert_OptionalMath01))
            {
                for (int i = 0; i < liIntended.Count; i++)
                {
                    lxNumbers[i].xRenderComponent.AsAnimated().SwitchAnimation((ushort)liIntended[i]);
                }

                return;
            }

            // The six plates use IDs 40200 to 40205 and one shared position. Their colliders sit
            // 172 to the right of base x values 25, 58, 92, 185, 218 and 252, which gives the same
            // three-and-three split as the displays. Their last SetInfo argument runs 0 to 5 in
            // display order.
            FlagInteractionTrigger x0 = (FlagInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(40200, (DynamicEnvironmentCodex.ObjectTypes)395, new Vector2(425 + 332, 600 + 48));
            x0.SetInfo(new BoxCollider(new Rectangle(25 + 172, 5 + 100, 19, 50)), 0, FlagCodex.FlagID._SideQuest_Desert_OptionalMath01, 0);
            x0.bIsPlate = true;
            x0.bEnforceDirection = true;
            x0.bClientForwardOnly = true;
            lxFlagInteractionTriggers.Add(x0);

            x0 = (FlagInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(40201, (DynamicEnvironmentCodex.ObjectTypes)395, new Vector2(425 + 332, 600 + 48));
            x0.SetInfo(new BoxCollider(new Rectangle(58 + 172, 5 + 100, 19, 50)), 0, FlagCodex.FlagID._SideQuest_Desert_OptionalMath01, 1);
            x0.bIsPlate = true;
            x0.bEnforceDirection = true;
            x0.bClientForwardOnly = true;
            lxFlagInteractionTriggers.Add(x0);

            x0 = (FlagInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(40202, (DynamicEnvironmentCodex.ObjectTypes)395, new Vector2(425 + 332, 600 + 48));
            x0.SetInfo(new BoxCollider(new Rectangle(92 + 172, 5 + 100, 19, 50)), 0, FlagCodex.FlagID._SideQuest_Desert_OptionalMath01, 2);
            x0.bIsPlate = true;
            x0.bEnforceDirection = true;
            x0.bClientForwardOnly = true;
            lxFlagInteractionTriggers.Add(x0);

            x0 = (FlagInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(40203, (DynamicEnvironmentCodex.ObjectTypes)395, new Vector2(425 + 332, 600 + 48));
            x0.SetInfo(new BoxCollider(new Rectangle(185 + 172, 5 + 100, 19, 50)), 0, FlagCodex.FlagID._SideQuest_Desert_OptionalMath01, 3);
            x0.bIsPlate = true;
            x0.bEnforceDirection = true;
            x0.bClientForwardOnly = true;
            lxFlagInteractionTriggers.Add(x0);

            x0 = (FlagInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(40204, (DynamicEnvironmentCodex.ObjectTypes)395, new Vector2(425 + 332, 600 + 48));
            x0.SetInfo(new BoxCollider(new Rectangle(218 + 172, 5 + 100, 19, 50)), 0, FlagCodex.FlagID._SideQuest_Desert_OptionalMath01, 4);
            x0.bIsPlate = true;
            x0.bEnforceDirection = true;
            x0.bClientForwardOnly = true;
            lxFlagInteractionTriggers.Add(x0);

            x0 = (FlagInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(40205, (DynamicEnvironmentCodex.ObjectTypes)395, new Vector2(425 + 332, 600 + 48));
            x0.SetInfo(new BoxCollider(new Rectangle(252 + 172, 5 + 100, 19, 50)), 0, FlagCodex.FlagID._SideQuest_Desert_OptionalMath01, 5);
            x0.bIsPlate = true;
            x0.bEnforceDirection = true;
            x0.bClientForwardOnly = true;
            lxFlagInteractionTriggers.Add(x0);
        }

        public override void Update()
        {

        }

        public void CheckSolution()
        {
            // Solved only when every display's active animation equals its liIntended entry; any
            // single mismatch leaves the gate shut.
            bool bSolved = true;
            for (int i = 0; i < liIntended.Count; i++)
                if (lxNumbers[i].xRenderComponent.AsAnimated().iActiveAnimation != liIntended[i])
                    bSolved = false;

            if (bSolved)
                Open();

        }

        public void Open()
        {
            // On a server, instruction 1 makes each client run Open as well.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                SendNetworkInstruction(1);

            Program.game.xSoundSystem.PlayInterfaceCue("puzzle_solved_fanfare");
            xGate.Open();
            // Once set, this flag makes later instruction 0 calls return early and makes OnAdd
            // show the answer.
            CAS.Flags.Add(FlagCodex.FlagID._SideQuest_Desert_OptionalMath01);
        }


        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // Once solved, further steps are ignored.
                if (CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_Desert_OptionalMath01))
                    return;

                int i = (int)afParams[0];

                // Indices of 6 and above are ignored.
                if (i < 6)
                {
                    UInt16 iTarget = lxNumbers[i].xRenderComponent.AsAnimated().iActiveAnimation;
                    // Values cycle from 1 to 6: a 6 becomes 7 and wraps to 1, and a display still
                    // at 0 steps to 1.
                    iTarget++;
                    if (iTarget == 7)
                        iTarget = 1;

                    lxNumbers[i].xRenderComponent.AsAnimated().SwitchAnimation(iTarget);

                    // On a server, a step that solves the puzzle runs Open inside this call, so
                    // instruction 1 goes out before the instruction 4 below.
                    CheckSolution();

                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        // Clients apply the new value through instruction 4 rather than stepping
                        // it themselves.
                        SendNetworkInstruction(4, i, iTarget);
                    }
                }
            }

            else if (byInstructionID == 1)
            {
                Open();
            }

            else if (byInstructionID == 2) //gate
            {
                Gate x = null;
                // The gate may be absent; if no entity is named "gate", only the trigger below is
                // rebuilt.
                if (Program.game.xLevelMaster.dsxNamedEntities.ContainsKey("gate"))
                    x = (Gate)Program.game.xLevelMaster.dsxNamedEntities["gate"];

                if (x != null)
                    x.Open();

                // Removes any entity under ID 40300 before adding a new one with that ID; the new
                // trigger sits at (8421, 8367).
                Program.game._EntityMaster_DestroyDynamicEnvironment(40300);
                DialogueInteractionTrigger x0 = (DialogueInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(40300, (DynamicEnvironmentCodex.ObjectTypes)397, new Vector2(421, 367) + new Vector2(8000, 8000));
                x0.SetInfo(new BoxCollider(8308, 8155, 26, 36), "Inscription_OptionalMathCaveEnd01", 0, false, "");
            }
            else if (byInstructionID == 3) //block
            {
                // Assumes the current level has at least one phasing field.
                Level.PhasingField x = Program.game.xLevelMaster.xCurrentLevel.lxPhasingFields[0];

                x.bIsActive = true;
            }
            else if (byInstructionID == 4)
            {
                // afParams[0] is the display index and afParams[1] the value, in the order the
                // server sends them in instruction 0 handling.
                lxNumbers[(int)afParams[0]].xRenderComponent.AsAnimated().SwitchAnimation((ushort)afParams[1]);
            }
        }
    }
}

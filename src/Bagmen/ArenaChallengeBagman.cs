/*
 * Drives the gates of an arena map: five animated door sprites and seven rotated box colliders,
 * switched together by paired open and close methods for the left, top and right doors. Each
 * method swaps the sprite animation (index 1 to open, 3 to close), adjusts virtual heights,
 * toggles the matching colliders and, when this machine is the server, sends a network instruction
 * numbered 20 to 25. OnInstruction maps the same numbers back to the methods. A client that
 * receives one therefore replays the change locally without sending it on, since only the server
 * role sends. The door sprites must be assigned before any of these methods runs.
 */
using SoG;

namespace Bagmen
{
    public class ArenaChallengeBagman : Bagman
    {
        /// <summary>
        /// Door sprites. Every method casts xRenderComponent to AnimatedRenderComponent with as, so
        /// a component of any other type yields null and the SwitchAnimation call throws.
        /// </summary>
        public SortedAnimated rcLeftDoor1;
        public SortedAnimated rcLeftDoor2;
        public SortedAnimated rcTopDoor;
        public SortedAnimated rcRightDoor1;
        public SortedAnimated rcRightDoor2;

        /// <summary>
        /// Each collider is an XNA Rectangle (x, y, width, height) with a rotation converted from
        /// degrees to radians. The left pair is tilted 24 and 26 degrees, the right pair -27 and
        /// -28, and the three middle ones are unrotated.
        /// </summary>
        public BoxCollider colLeft1 = new BoxCollider(new Microsoft.Xna.Framework.Rectangle(256, 331, 41, 13), Microsoft.Xna.Framework.MathHelper.ToRadians(24f));
        public BoxCollider colLeft2 = new BoxCollider(new Microsoft.Xna.Framework.Rectangle(282, 307, 40, 13), Microsoft.Xna.Framework.MathHelper.ToRadians(26f));
        public BoxCollider colMid1 = new BoxCollider(new Microsoft.Xna.Framework.Rectangle(488, 207, 14, 55), Microsoft.Xna.Framework.MathHelper.ToRadians(0f));
        public BoxCollider colMid2 = new BoxCollider(new Microsoft.Xna.Framework.Rectangle(531, 207, 14, 55), Microsoft.Xna.Framework.MathHelper.ToRadians(0f));
        /// <summary>
        /// Blocks the top opening. It is active exactly when colMid1 and colMid2 are not, because
        /// both top door methods flip all three together.
        /// </summary>
        public BoxCollider colMidClosed = new BoxCollider(new Microsoft.Xna.Framework.Rectangle(477, 218, 79, 26), Microsoft.Xna.Framework.MathHelper.ToRadians(0f));
        public BoxCollider colRight1 = new BoxCollider(new Microsoft.Xna.Framework.Rectangle(709, 307, 43, 11), Microsoft.Xna.Framework.MathHelper.ToRadians(-27f));
        public BoxCollider colRight2 = new BoxCollider(new Microsoft.Xna.Framework.Rectangle(737, 330, 43, 11), Microsoft.Xna.Framework.MathHelper.ToRadians(-28f));

        private int iTheEscCount;

        /// <summary>
        /// Animation index 1 is used by every open method and 3 by every close method. While open,
        /// the two left halves get different virtual heights, 21 and -2.
        /// </summary>
        public void OpenLeftDoor()
        {
            (this.rcLeftDoor1.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(1, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            this.rcLeftDoor1.xRenderComponent.fVirtualHeight = 21f;

            this.rcLeftDoor2.xRenderComponent.fVirtualHeight = -2f;
            (this.rcLeftDoor2.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(1, SoG.Animation.CancelOptions.IgnoreIfPlaying);

            // The left and right colliders are switched on while their door is open and off while
            // it is closed. This is the reverse of colMidClosed on the top door.
            this.colLeft1.bIsActive = true;
            this.colLeft2.bIsActive = true;

            // Only the server broadcasts. A client running this from OnInstruction skips the send,
            // so an instruction is never echoed back out.
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                this.SendNetworkInstruction(20);
            }
        }
        public void CloseLeftDoor()
        {
            (this.rcLeftDoor1.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(3, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            // Closing puts both halves at the same height of -50, replacing the split heights set
            // when opening.
            this.rcLeftDoor1.xRenderComponent.fVirtualHeight = -50f;

            this.rcLeftDoor2.xRenderComponent.fVirtualHeight = -50f;
            (this.rcLeftDoor2.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(3, SoG.Animation.CancelOptions.IgnoreIfPlaying);

            this.colLeft1.bIsActive = false;
            this.colLeft2.bIsActive = false;

            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                this.SendNetworkInstruction(21);
            }
        }
        /// <summary>
        /// The top door has a single sprite and no height change. It trades the closed collider for
        /// the two side colliders and plays a sound cue.
        /// </summary>
        public void OpenTopDoor()
        {
            (this.rcTopDoor.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(1, SoG.Animation.CancelOptions.IgnoreIfPlaying);

            this.colMid1.bIsActive = true;
            this.colMid2.bIsActive = true;
            this.colMidClosed.bIsActive = false;

            SoG.Program.game.xSoundSystem.PlayInterfaceCue("Gates_open");

            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                this.SendNetworkInstruction(22);
            }
        }
        public void CloseTopDoor()
        {
            (this.rcTopDoor.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(3, SoG.Animation.CancelOptions.IgnoreIfPlaying);

            this.colMid1.bIsActive = false;
            this.colMid2.bIsActive = false;
            this.colMidClosed.bIsActive = true;

            SoG.Program.game.xSoundSystem.PlayInterfaceCue("Gates_close");

            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                this.SendNetworkInstruction(23);
            }
        }
        /// <summary>
        /// Same pattern as OpenLeftDoor, with heights 16 and -8 and instruction 24.
        /// </summary>
        public void OpenRightDoor()
        {
            (this.rcRightDoor1.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(1, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            this.rcRightDoor1.xRenderComponent.fVirtualHeight = 16f;

            this.rcRightDoor2.xRenderComponent.fVirtualHeight = -8f;
            (this.rcRightDoor2.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(1, SoG.Animation.CancelOptions.IgnoreIfPlaying);

            this.colRight1.bIsActive = true;
            this.colRight2.bIsActive = true;


            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                this.SendNetworkInstruction(24);
            }
        }
        public void CloseRightDoor()
        {
            (this.rcRightDoor1.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(3, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            this.rcRightDoor1.xRenderComponent.fVirtualHeight = -50f;

            this.rcRightDoor2.xRenderComponent.fVirtualHeight = -50f;
            (this.rcRightDoor2.xRenderComponent as SoG.AnimatedRenderComponent).SwitchAnimation(3, SoG.Animation.CancelOptions.IgnoreIfPlaying);

            this.colRight1.bIsActive = false;
            this.colRight2.bIsActive = false;

            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                this.SendNetworkInstruction(25);
            }
        }

        /// <summary>
        /// Numbers 20 to 25 map in order to open left, close left, open top, close top, open right
        /// and close right. Any other number is ignored, and afParams is never read.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 20) 
            {
                this.OpenLeftDoor();
            }
            if (byInstructionID == 21)
            {
                this.CloseLeftDoor();
            }
            if (byInstructionID == 22)
            {
                this.OpenTopDoor();
            } 
            if (byInstructionID == 23)
            {
                this.CloseTopDoor();
            }
            if (byInstructionID == 24)
            {
                this.OpenRightDoor();
            }
            if (byInstructionID == 25)
            {
                this.CloseRightDoor();
            }
        }

        public override void Update()
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
        }
    }
}

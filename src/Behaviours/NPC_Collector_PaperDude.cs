/*
 * Moves an NPC across the screen horizontally, fades it out at the far edge, then waits and
 * repeats. iState is -1 while idle, 0 while moving right and 1 while moving left. On any role
 * other than client, the 450th idle tick picks a random direction, calls Go and sends instruction
 * 0 with that direction. Clients receive it in InstructionsFromServer and call Go with the same
 * value. Clients also run the whole update through OnClientUpdate, so movement and puff effects
 * happen locally as well.
 */
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public class NPC_Collector_PaperDude : EnemyBehaviour
    {

        /// <summary>
        /// Ticks since the last crossing ended, or since construction; the idle wait and the effect
        /// timing both count from here.
        /// </summary>
        private int iCounter;
        public int iState = -1;
        public Vector2 v2MoveDir = new Vector2(1, 0);

        public NPC_Collector_PaperDude(Enemy xEnemy)
        {
            xOwner = xEnemy;
            bRunClientUpdate = true;
        }

        public override void OnClientUpdate()
        {
            OnUpdate();
        }

        public override void OnUpdate()
        {
            iCounter++;
            // Position advances in every state, including idle, by movement speed times the unit
            // direction.
            xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2MoveDir;

            if (iState == 0)
            {
                // A rightward crossing starts at x 72 and ends past x 685; the fade takes 20 ticks
                // and the counter restarts the idle wait.
                if (xOwner.xTransform.v2Pos.X > 685)
                {
                    iState = -1;
                    iCounter = 0;
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xOwner.xRenderComponent, 20), true);
                }
            }
            else if (iState == 1)
            {
                if (xOwner.xTransform.v2Pos.X < 90)
                {
                    iState = -1;
                    iCounter = 0;
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xOwner.xRenderComponent, 20), true);
                }
            }

            if (iState >= 0)
            {
                // While crossing, every 100th tick spawns one of four effects, 2050 to 2053. For i
                // of 2 or 3 the rise is 0.2 instead of 0.3 and the fourth argument is 180 instead
                // of 140; for example i = 3 gives effect 2053, velocity (0, 0.2) and 180.
                if (iCounter % 100 == 0)
                {
                    int i = CAS.RandomInVisual.Next(4);
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + new Vector2(0, -15), (SortedAnimated.SortedAnimatedEffects)(2050 + i), new Vector2(0, 0.3f - ((i >= 2) ? 0.1f : 0f)), 140 + ((i >= 2) ? 40 : 0), 30, 1f, RenderMaster.SubRenderLayer.Unregistered));
                }
            }

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (iState == -1)
                {
                    // The equality fires once per idle period, because the counter climbs past 450
                    // and is only reset when a crossing ends.
                    if (iCounter == 450)
                    {
                        int iDir = CAS.RandomInVisual.Next(2);
                        Go(iDir);
                        SendClientInstruction(0, iDir);
                    }
                }
            }
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        /// <summary>
        /// 0 starts at x 72 moving right with animation 0 or 2; any other value starts at x 705
        /// moving left with animation 1 or 3. Y is random in 170 to 199, and the sprite fades in
        /// over 20 ticks.
        /// </summary>
        public void Go(int iToState)
        {
            iState = iToState;
            if (iToState == 0)
            {
                xOwner.xTransform.v2Pos = new Vector2(72, 170 + CAS.RandomInVisual.Next(30));
                v2MoveDir = new Vector2(1, 0);
                xOwner.xRenderComponent.SwitchAnimation((ushort)((CAS.RandomInVisual.Next(2) == 0) ? 2 : 0), Animation.CancelOptions.IgnoreIfPlaying);
            }
            else
            {
                xOwner.xTransform.v2Pos = new Vector2(705, 170 + CAS.RandomInVisual.Next(30));
                v2MoveDir = new Vector2(-1, 0);
                xOwner.xRenderComponent.SwitchAnimation((ushort)(1 + ((CAS.RandomInVisual.Next(2) == 0) ? 2 : 0)), Animation.CancelOptions.IgnoreIfPlaying);
            }
            Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xOwner.xRenderComponent, 20, 1f, 0f, 0), true);
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // The direction travels as a float and is truncated back to 0 or 1.
                int iDir = (int)afParams[0];
                Go(iDir);
            }
        }

        public void SetBubble(string sWhat)
        {
        }
        public void ShutBubble()
        {
        }
    }
}

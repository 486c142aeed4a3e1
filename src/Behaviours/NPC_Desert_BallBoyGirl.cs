/*
 * Runs a looping game of catch between a boy NPC and a girl NPC. SetupBoy is called on the boy's
 * behaviour with the girl's behaviour; it creates one ball and one shadow that both share, and
 * links the two behaviours to each other. Only the boy's OnUpdate drives the ball's flight, using
 * iState and iCounter. Animation callbacks from either NPC hide or release the ball and reset the
 * boy's state, so the throw cycle moves between the update loop and the animation events.
 */
using System.Timers;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Lidgren.Network;

namespace Behaviours
{
    public class NPC_Desert_BallBoyGirl : EnemyBehaviour
    {
        /// <summary>
        /// The partner behaviour. SetupBoy sets it on both sides.
        /// </summary>
        public NPC_Desert_BallBoyGirl xOther;
        public SortedAnimated xBall;
        public StaticRenderComponent rcShadow;
        /// <summary>
        /// Frames since the last state change. It is advanced only on the boy.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// On the boy: 0 means the boy holds the ball, 1 means it flies to the girl, 2 means the
        /// girl holds it, and 3 means it flies back.
        /// </summary>
        public int iState;

        public NPC_Desert_BallBoyGirl(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
            // With both sync flags off, each client animates the pair locally instead of following
            // the server.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
        }

        public void SetupBoy(NPC_Desert_BallBoyGirl xGirl)
        {
            Animation xAni = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Port Town/BallBoy/Ball/Down"), new Vector2(8, 14), 4, 8, 17, 17, 0, 0, 14, Animation.LoopSettings.Looping);
            this.xBall = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xOwner.xTransform.v2Pos, xAni));
            xBall.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1;
            this.rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Statue/Jump/Shadow"), xOwner.xTransform);
            Program.game.xRenderMaster.RegisterBelowSorted(rcShadow);
            // The shadow stays invisible until the first release, where it is set to 0.7.
            this.rcShadow.fAlpha = 0;

            // The shadow shares the ball's transform, so it follows the ball's X. The height arc
            // only changes the ball's render offset, so the shadow stays on the ground.
            this.rcShadow.xTransform = this.xBall.xTransform;
            this.rcShadow.fScale = 0.2f;
            xGirl.xOther = this;
            this.xOther = xGirl;
            xGirl.xBall = this.xBall;
            xGirl.rcShadow = this.rcShadow;
            xBall.xTransform.v2Pos = xOwner.xTransform.v2Pos + new Vector2(12, 0);
            xBall.xRenderComponent.v2OffsetRenderPos.Y = -15;

            // The first update raises this to 60, which makes the boy start his throw animation
            // (102) while in state 0.
            iCounter = 59;
        }

        public override void OnClientUpdate()
        {
            OnUpdate();
        }

        public override void OnUpdate()
        {
            if ((xOwner as NPC).enType == NPCCodex.NPCTypes.PortTown_BallBoy)
            {
                iCounter++;
                if (this.iState == 1 || this.iState == 3)
                {
                    int iMax = 60;

                    // Flight progress runs from 0 to 1 over the 60-frame throw. For example, frame
                    // 30 gives 0.5.
                    float fAD = (iCounter / (float)iMax);



                    // The start and end X are read again every frame, so the ball follows the NPCs
                    // if they move.
                    float fStart = xOwner.xTransform.v2Pos.X + 10;
                    float fEnd = xOther.xOwner.xTransform.v2Pos.X - 4;

                    if (iState == 3)
                    {
                        fStart = xOther.xOwner.xTransform.v2Pos.X - 10;
                        fEnd = xOwner.xTransform.v2Pos.X + 2;
                    }


                    float fHeight = 40f;
                    // fRise is 5/40 = 0.125. At progress 0 the arc input is 0.0625, so the ball
                    // starts partway up the curve, near the 15-pixel release height. At progress 1
                    // the input is 1.
                    float fRise =  5 / fHeight;
                    float fHeightPart = Utility.Percent_RealAndragrad((fAD * (1 - fRise / 2) + fRise / 2));

                    xBall.xRenderComponent.v2OffsetRenderPos.Y = -(fHeight * fHeightPart);
                    xBall.xTransform.v2Pos.X = MathHelper.Lerp(fStart, fEnd, fAD);

                    // At frame 54, six frames before landing, the receiver switches to its catch
                    // animation (101).
                    if (iCounter == iMax - 6)
                    {
                        if (this.iState == 1)
                        {
                            xOther.xOwner.xRenderComponent.SwitchAnimation(101);
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(101);
                        }
                    }
                    return;
                }
                // In a holding state, frame 60 starts the throw animation (102) on whichever NPC
                // has the ball.
                if (iCounter == 60)
                {
                    if (iState == 0)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(102);
                    }
                    else
                    {
                        xOther.xOwner.xRenderComponent.SwitchAnimation(102);
                    }
                }
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Event value 0 marks a catch: the ball is hidden and the boy's state moves to a
            // holding state.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                xBall.xRenderComponent.fAlpha = 0;
                if ((xOwner as NPC).enType == NPCCodex.NPCTypes.PortTown_BallBoy)
                {
                    iState = 0;
                    iCounter = 0;
                }
                else
                {
                    xOther.iState = 2;
                    xOther.iCounter = 0;
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                xBall.xRenderComponent.fAlpha = 1;
                this.rcShadow.fAlpha = 0.7f;

                if ((xOwner as NPC).enType == NPCCodex.NPCTypes.PortTown_BallBoy)
                {
                    iState = 1;
                    iCounter = 0;
                    xBall.xTransform.v2Pos = xOwner.xTransform.v2Pos + new Vector2(12, 0);
                    xBall.xRenderComponent.v2OffsetRenderPos.Y = -15;
                }
                else
                {
                    xOther.iState = 3;
                    xOther.iCounter = 0;
                    xBall.xTransform.v2Pos = xOwner.xTransform.v2Pos + new Vector2(-12, 0);
                    xBall.xRenderComponent.v2OffsetRenderPos.Y = -15;
                }
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
        }
    }
}

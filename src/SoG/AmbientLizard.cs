/*
 * Runs a lizard that sits still, can walk into a hole, and bolts sideways when a player on a
 * matching collision layer comes within 70 units. Only non-clients look for players. The machine
 * that starts a flee sends network instruction 0 with the direction, and clients start the same
 * bolt from OnNetworkInstruction. A flee lasts until the static collision check ahead hits
 * something, then the lizard burrows and later updates do nothing.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class AmbientLizard : DynamicEnvironment
    {
        /// <summary>
        /// 0 is idle, -1 and 1 are bolting left and right, and 10 means burrowed.
        /// </summary>
        public int iFleeState = 0;
        public int iEnterState = 0;
        public Vector2 v2TargetEnterPos = Vector2.Zero;

        /// <summary>
        /// Bit mask compared against players' collider layers and passed to the static collision
        /// check.
        /// </summary>
        public int ibitLayer = 0;

        public SoundSystem.CueWrapper cueRun;

        public void SetInfo(Vector2 v2TargetEnterPos, int ibitLayer)
        {
            this.v2TargetEnterPos = v2TargetEnterPos;
            this.ibitLayer = ibitLayer;
            // Flags the lizard for network instantiation.
            bInstantiateInNetwork = true;
        }
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // An animation event whose first value is 0 marks the lizard to be destroyed.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                bToBeDestroyed = true;    
            }
            
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
            byte id = (byte)p_af[0];
            if (id == 0)
            {
                // Instruction 0 carries the flee direction, -1 or 1, as its second value.
                cueRun = Program.game.xSoundSystem.PlayCue("LizardRun", xTransform);
                iFleeState = (int)p_af[1];
                if (iFleeState == -1)
                {
                    xRenderComponent.SwitchAnimation(3);
                }
                else
                {
                    xRenderComponent.SwitchAnimation(2);
                }
                // Clearing the hole target stops any walk into a hole.
                v2TargetEnterPos = Vector2.Zero;
            }
            
        }

        public override void Update()
        {
            float fBoltSpeed = 2.5f;
            float fEnterSpeed = 1.5f;

            Vector2 v2SeePos = Vector2.Zero;
            // On clients v2SeePos stays zero, so there a flee only starts through the network
            // instruction.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                float fFleeRange = 70;
                foreach (PlayerView xPlr in Program.game.dixPlayers.Values)
                {
                    // Only players whose current collider layer shares a bit with ibitLayer are
                    // noticed; the first one in range wins.
                    if ((xPlr.xEntity.xCollisionComponent.ibitCurrentColliderLayer & ibitLayer) != 0)
                    {
                        if (Vector2.Distance(xPlr.xEntity.xTransform.v2Pos, xTransform.v2Pos) < fFleeRange)
                        {
                            v2SeePos = xPlr.xEntity.xTransform.v2Pos;
                            break;
                        }
                    }
                }
            }
            if (iFleeState == 0)
            {
                if (v2SeePos != Vector2.Zero)
                {
                    // Runs away from the player: a player to the right gives -1 and animation 3.
                    if (v2SeePos.X > xTransform.v2Pos.X)
                    {
                        xRenderComponent.SwitchAnimation(3);
                        iFleeState = -1;
                        v2TargetEnterPos = Vector2.Zero;

                    }
                    else
                    {
                        xRenderComponent.SwitchAnimation(2);
                        iFleeState = 1;
                        v2TargetEnterPos = Vector2.Zero;
                    }

                    float[] af = new float[2];
                    af[0] = 0;
                    af[1] = iFleeState;
                    SendNetworkInstruction(af);


                    cueRun = Program.game.xSoundSystem.PlayCue("LizardRun", xTransform);
                }
                else
                { 
                    //Logic for going into a hole
                    if(v2TargetEnterPos != Vector2.Zero)
                    {
                        // Faces the hole with animation 2 or 3 while walking to it at 1.5 units
                        // per frame.
                        xRenderComponent.SwitchAnimation((v2TargetEnterPos.X > xTransform.v2Pos.X) ? (ushort)2 : (ushort)3);
                        if (Vector2.Distance(v2TargetEnterPos, xTransform.v2Pos) > fEnterSpeed)
                        {
                            xTransform.v2Pos += Utility.Normalize(v2TargetEnterPos - xTransform.v2Pos) * fEnterSpeed;
                        }
                        else
                        {
                            v2TargetEnterPos = Vector2.Zero;
                            // Within one step of the hole it stops and switches to the resting
                            // animation for the side it was facing.
                            xRenderComponent.SwitchAnimation((ushort)((xRenderComponent.iActiveAnimation == 2) ? 0 : 1));
                        }
                    }
                }
            }
            if (iFleeState == 10)
                return;
            // A flee chosen this update falls through to here, so the lizard starts moving on the
            // same frame.
            if (iFleeState != 0)
            {
                // Probes 20 units ahead in the flee direction: fleeing left from x = 100, it tests
                // x = 80.
                if (!Program.game._CollisionMaster_CheckVsStatic(xTransform.v2Pos + 20 * new Vector2(iFleeState, 0), 2, ibitLayer))
                {
                    xTransform.v2Pos += fBoltSpeed * new Vector2(iFleeState, 0);
                }
                else
                {
                    if (cueRun != null && cueRun.IsPlaying)
                    { 
                        cueRun.Stop();
                        cueRun = null;
                    }
                    Program.game.xSoundSystem.PlayCue("LizardBurrow", xTransform);
                    // Burrow animation 4 for a rightward flee, 5 for leftward; state 10 makes
                    // later updates return early.
                    xRenderComponent.SwitchAnimation((ushort)((iFleeState == 1) ? 4 : 5));
                    iFleeState = 10;
                    
                }
            }
        }
    }
}

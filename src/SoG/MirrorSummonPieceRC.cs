/*
 * Flies an animated piece to a target point along a curving path while it spins, then parks it
 * there. A separate state pushes the piece away while fading it out. In state 0, each update moves
 * the piece along v2CurrentDir at fBaseVelocity, then blends that direction 5% toward the target,
 * so the path bends instead of turning at once. Reaching the target sets bRevealMirrorObject and
 * switches to state 1, where this class adds nothing to the base update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG {
    public class MirrorSummonPieceRC : AnimatedRenderComponent {
        public int iState; //--0, to mirror; 1 at mirror; 3 repulsion
        public int iCounter;
        public Vector2 v2TargetTopLeft, v2CurrentDir; public float fBaseVelocity;
        public float fSpinSpeed;
        public bool bRevealMirrorObject;

        public Effect_MirrorSummonEffect xParentEffect;

        public MirrorSummonPieceRC(IEntity p_xOwnerObject)
            : base(p_xOwnerObject) {
        }

        public override void Update() {
            base.Update();

            switch (this.iState) {
                case 0: //! -----MOVING TO MIRROR--------
                    this.iCounter++;
                    this.fRotation += this.fSpinSpeed;
                    // From the 40th update on, the spin is added a second time, doubling the turn
                    // rate.
                    if (this.iCounter >= 40) { 
                        this.fRotation += this.fSpinSpeed; //! MWAHAHAHAHA
                    }
                    // The piece snaps to the target once the remaining distance is at most one
                    // step, which prevents overshooting and circling. The counter reset lets any
                    // later state start its own timing from zero.
                    if (Vector2.Distance(this.xTransform.v2Pos, this.v2TargetTopLeft) <= this.fBaseVelocity) //! If close enough to destination -> stop
                    {
                        this.iState = 1;
                        this.xTransform.v2Pos = this.v2TargetTopLeft;
                        this.bRevealMirrorObject = true;
                        this.Unregister();
                        this.fVirtualHeight = -200f; //! Receed into background after the animation so reality emerges forwards like
                        this.fRotation = 0;
                        this.iCounter = 0;
                    }
                    else //! Else travel
                    {
                        this.xTransform.v2Pos += this.v2CurrentDir * this.fBaseVelocity;
                        this.v2CurrentDir = Vector2.Lerp(this.v2CurrentDir, Utility.Normalize(this.v2TargetTopLeft
                            - this.xTransform.v2Pos), 0.05f) ;
                    }
                    break;
                case 3: //! -----THINKY REPULSION--------
                    this.iCounter++;
                    var iRepulseTime = 20;
                    this.xTransform.v2Pos += this.v2CurrentDir * this.fBaseVelocity;
                    // Alpha falls linearly from 0.25 at count 0 to 0 at count 20, for example
                    // 0.125 at count 10. The piece keeps moving outward until it unregisters at
                    // count 30.
                    this.fAlpha = 0.25f - 0.25f * (iCounter / (float)iRepulseTime);
                    
                    if (this.iCounter == 30)
                    {
                        this.Unregister();
                    }
                    break;
            }
        }
    }
}

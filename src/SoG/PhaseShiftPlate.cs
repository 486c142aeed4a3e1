/*
 * Acts as a landing and launch pad for light shift. InteractedWith starts a shift from this plate
 * when the PhaseShift flag is active. Update checks only the local player. It pulls a shifting
 * player onto the plate and ends the shift once they come within 5 + fAdditionalPhaseLandRadius
 * units. The entity's xLightPlate and xLastMirror decide whether the plate a player launched from
 * can catch them again.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Dynamic to automatically handle the display of a phase shift plate
    /// </summary>
    public class PhaseShiftPlate : InteractableDynamic
    {
        public bool bEnabled = true;
        public float fAdditionalPhaseLandRadius = 0;
        public bool bOverrideLandingDirection = false;
        public FlagCodex.FlagID enRunFlagTriggerOnUse;
        public byte bySubFlagToRun;
        public override void Setup()
        {
            // Drawn in the below-sorted layer instead of the normal sorted one.
            Program.GetTheGame().xRenderMaster.RegisterBelowSorted(this.xRenderComponent);
        }

        public override void Update()
        {
            if (!bEnabled)
                return;
            PlayerView xView = CAS.LocalPlayer;
            // check if player is currently in light shift
            if (xView.xEntity.InLightShift && Utility.BitLayerOverlap(xView.xEntity.xCollisionComponent.ibitCurrentColliderLayer, colInteractCollider.ibitLayers))
            {
                // The plate that started the shift is skipped unless the player has since bounced
                // off a mirror; other plates always catch the player.
                if (xView.xEntity.xLightPlate != this || xView.xEntity.xLastMirror != null)
                {
                    // check if player is within phase radius
                    if (Vector2.Distance(xTransform.v2Pos, xView.xEntity.xTransform.v2Pos) < 5 + fAdditionalPhaseLandRadius)
                    {
                        // move player to pressure plate position
                        xView.xEntity.xTransform.v2Pos = xTransform.v2Pos;
                        // xLightPlate is pointed at this plate only when the landing direction is
                        // overridden.
                        if(bOverrideLandingDirection)
                            xView.xEntity.xLightPlate = this;
                        xView.xEntity.ExitLightShift(false);
                    }
                }
            }
        }

        public override void InteractedWith(PlayerView xView)
        {
            if (!bEnabled)
                return;

            if (xView.xEntity.bInLockedState)
                return;
            // Does nothing until the PhaseShift flag is in the session's active flags.
            if (!Program.GetTheGame().xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.PhaseShift))
                return;
            xView.xEntity.EnterLightShift(this);
            // The animation ID is offset by 100 from the current direction, so direction 2
            // switches to animation 102.
            xRenderComponent.SwitchAnimation((ushort)(100 + xRenderComponent.GetCurrentAnimation().byAnimationDirection), Animation.CancelOptions.RestartIfPlaying); 

            // Runs only for the local player, and only when a flag is configured.
            if (xView == CAS.LocalPlayer && enRunFlagTriggerOnUse != FlagCodex.FlagID.Uninitialized)
                Program.game._Trigger_HandleTriggerEvent(enRunFlagTriggerOnUse, bySubFlagToRun);
        }

    }
}

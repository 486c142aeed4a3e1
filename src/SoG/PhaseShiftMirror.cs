/*
 * Redirects players who are travelling in light shift. Each mirror maps an incoming direction byte
 * to an outgoing one. Every tick, Update snaps each shifting player within 6 units onto the mirror
 * and applies the mapped direction. xLastMirror on the entity stops the same mirror from firing
 * again while the player is still in range.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// Dynamic to allow for the bending the light shift line within a room
    /// </summary>
    public class PhaseShiftMirror : DynamicEnvironment
    {
        public Dictionary<byte, byte> dbybyInOutMap = new Dictionary<byte, byte>();

        public void SetInOut(byte byIn, byte byOut)
        {
            // Overwrites any earlier output for the same input direction.
            dbybyInOutMap[byIn] = byOut;
        }

        public byte GetOut(byte byIn)
        {
            if (dbybyInOutMap.ContainsKey(byIn))
                return dbybyInOutMap[byIn];
            // Unmapped inputs return NumberCommonDirections as a "no change" value that Update
            // checks for.
            return (byte)Animation.CommonAnimationDirection.NumberCommonDirections;
        }

        public override void Update()
        {
            foreach (PlayerView xView in Program.GetTheGame().dixPlayers.Values)
            {
                PlayerEntity xEnt = xView.xEntity;
                if (!xEnt.InLightShift)
                    continue;
                if (Vector2.Distance(this.xTransform.v2Pos, xEnt.xTransform.v2Pos) > 6)
                    continue;
                // Prevents repeated snapping on every tick while the player is still inside the
                // 6-unit range.
                if (xEnt.xLastMirror == this)
                    continue;
                xEnt.xTransform.v2Pos = xTransform.v2Pos;
                xEnt.xLastMirror = this;
                byte byOut = GetOut(xEnt.byLightShiftDir);
                // For an unmapped direction, the player is still snapped and marked, but keeps its
                // current shift direction.
                if (byOut != (byte)Animation.CommonAnimationDirection.NumberCommonDirections)
                {
                    xEnt.ChangeLightShiftDir(byOut);
                }
            }
        }
    }
}

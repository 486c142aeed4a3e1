/*
 * Draws a beam between two enemies, or between override points, as a chain of 30 render parts
 * created and registered at construction. Each Update recomputes both endpoints, then places and
 * sizes as many parts as the distance needs and hides the rest. It also grows the parts' X scale
 * over 20 frames or, once fading, shrinks it over 20 frames. Fading starts through Fade or when
 * either enemy is flagged for destruction, and ends in Finish, which unregisters the parts.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace SoG
{
    public class Effect_Beam : IEffect
    {
        /// <summary>
        /// Fixed number of beam parts, all created up front, so a longer beam uses longer parts
        /// rather than more of them.
        /// </summary>
        private const int iAntal = 30;
        public List<RC_BeamPart> lxBeamParts = new List<RC_BeamPart>();
        /// <summary>
        /// An override of exactly Vector2.Zero counts as unset, so the beam cannot be pinned to the
        /// world origin.
        /// </summary>
        public Vector2 v2OverrideSource = Vector2.Zero;
        public Vector2 v2OverrideTarget = Vector2.Zero;
        public string sAsset;
        public int iFrameCount;
        public float fTargetYOffset;
        public bool bStartFade;
        public bool bEnded;
        public int iEndCounter;
        public int iCounter = 0;
        public Vector2 v2Start;
        public Enemy xSource;
        public Enemy xTarget;

        public bool bScaleIn;

        public override IEffect Clone()
        {
            return null;
        }

        public Effect_Beam(Enemy xSource, Enemy xTarget, float fVirtualHeight, float fBeamHeightOffset = -27f, string sAssetPath = "Sprites/Monster/Temple/Crystal/Beam/", bool bScaleIn = false)
        {
            this.bScaleIn = bScaleIn;
            this.xTarget = xTarget;
            this.xSource = xSource;

            for (int i = 0; i < iAntal; i++)
            {
                RC_BeamPart xRenderPart = new RC_BeamPart(fVirtualHeight, fBeamHeightOffset, sAssetPath);
                // With scale-in, the first three parts get target X scales of 0.25, 0.5 and 0.75,
                // tapering the source end; the fade and scale-in loops multiply by v2TargetScale,
                // so the taper is kept.
                if (bScaleIn)
                {
                    if (i == 0)
                    {
                        xRenderPart.v2Scale = xRenderPart.v2TargetScale = new Vector2(0.25f, 1f);
                    }
                    if (i == 1)
                    {
                        xRenderPart.v2Scale = xRenderPart.v2TargetScale = new Vector2(0.5f, 1f);
                    }
                    if (i == 2)
                    {
                        xRenderPart.v2Scale = xRenderPart.v2TargetScale = new Vector2(0.75f, 1f);
                    }
                }

                lxBeamParts.Add(xRenderPart);
                Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xRenderPart);
            }
        }

        public override void Update()
        {
            if ((xSource != null && xSource.bToBeDestroyed) || (xTarget != null && xTarget.bToBeDestroyed))
            {
                if (!bStartFade)
                {
                    Fade();
                }
            }

            Vector2 v2Dir, v2End;
            // An endpoint falls back to its override when the enemy is null or the override is
            // non-zero.
            if (xTarget != null && v2OverrideTarget == Vector2.Zero)
            {
                v2End = xTarget.xTransform.v2Pos;
            }
            else
            {
                v2End = v2OverrideTarget;
            }
            Vector2 v2TargetPos;
            if (xSource != null && v2OverrideSource == Vector2.Zero)
            {
                v2TargetPos = xSource.xTransform.v2Pos;
            }
            else
            {
                v2TargetPos = v2OverrideSource;
            }
            v2Dir = v2End - v2TargetPos;
            float fLength = v2Dir.Length();
            v2Dir.Normalize();

            float dDist = 0;
            // Part length starts at 10 and grows by 2 until 30 parts cover the beam: for length
            // 500 it goes 10, 12, 14, 16, 18, as 18 * 30 = 540 is the first to reach 500.
            int iDist = 10;
            while (fLength > iDist * iAntal)
            {
                iDist += 2;
            }
            v2Start = v2TargetPos;
            int iIndex = 0;
            // Parts are laid end to end from the source, the last one cut to the remainder: for
            // length 500 and step 18, parts 0 to 26 get 18, part 27 gets ceil(500 - 486) = 14, and
            // iIndex ends at 28. A zero length lays no parts.
            while (dDist < fLength && iIndex < iAntal)
            {
                if (dDist + iDist < fLength)
                {
                    lxBeamParts[iIndex].iLength = iDist;
                }
                else
                {
                    lxBeamParts[iIndex].iLength = (int)Math.Ceiling((fLength - dDist));
                }
                lxBeamParts[iIndex].xTransform.v2Pos = v2Start + (v2Dir * (iDist * iIndex));
                lxBeamParts[iIndex].fRotation = -Utility.Vector2ToRadians(v2Dir);
                lxBeamParts[iIndex].bHidden = false;
                // Part 0 is the reference for virtual height and alpha; copying it every frame
                // also undoes the previous frame's Season Temple changes below.
                lxBeamParts[iIndex].fVirtualHeight = lxBeamParts[0].fVirtualHeight;
                lxBeamParts[iIndex].fAlpha = lxBeamParts[0].fAlpha;
                iIndex++;
                dDist += iDist;
            }
            // Requiring more than three parts keeps the dimmed tail off part 0, which the copy
            // above reads from.
            if (Program.game.xLevelMaster.xCurrentLevel.enRegion == Level.WorldRegion.SeasonTemple && iIndex > 3)
            {
                lxBeamParts[iIndex - 1].fVirtualHeight = -15f;
                lxBeamParts[iIndex - 1].fAlpha = 0.2f;
                lxBeamParts[iIndex - 2].fVirtualHeight = -15f;
                lxBeamParts[iIndex - 2].fAlpha = 0.5f;
                lxBeamParts[iIndex - 3].fVirtualHeight = -15f;
                lxBeamParts[iIndex - 3].fAlpha = 0.8f;
            }
            while (iIndex < iAntal)
            {
                lxBeamParts[iIndex].bHidden = true;
                iIndex++;
            }

            if (bStartFade)
            {
                iEndCounter++;

                // X scale falls linearly from full to zero over 20 frames, e.g. 0.75 of target at
                // counter 5; scale-in runs the same curve upward.
                float fProgress = iEndCounter / 20f;
                for (int i = 0; i < iAntal; i++)
                {
                    lxBeamParts[i].v2Scale.X = (1f - fProgress) * lxBeamParts[i].v2TargetScale.X;
                }
                if (iEndCounter >= 20)
                {
                    Finish();
                }
            }
            else
            {
                if (iCounter < 20)
                {
                    iCounter++;

                    float fProgy = iCounter / 20f;
                    for (int i = 0; i < iAntal; i++)
                    {
                        lxBeamParts[i].v2Scale.X = fProgy * lxBeamParts[i].v2TargetScale.X;
                    }
                }
            }
        }

        public void Fade()
        {
            bStartFade = true;
        }

        /// <summary>
        /// Unregisters all 30 parts, shown or hidden, and then flags the effect for destruction.
        /// </summary>
        public void Finish()
        {
            bEnded = true;
            for (int i = 0; i < iAntal; i++)
            {
                Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(lxBeamParts[i]);
            }
            bToBeDestroyed = true;
        }
    }
}

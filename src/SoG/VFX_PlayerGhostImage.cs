/*
 * Draws translucent copies of a player's rendered sprite that fade out, grow, or appear after a
 * delay, plus a controller that keeps a rolling trail of such copies. Each image has its own
 * transform at the player's position and a SnatchRenderComponent wrapping the player's render
 * component, registered for drawing as soon as it is built. VFX_PlayerGhostTrailControl keeps a
 * fixed-length list, shifts it by one slot per Update, and reuses the image pushed off the end as
 * the newest. Its hooked FinalUpdate keeps that newest image on the player, and Destroy unhooks it
 * and unregisters every image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace SoG
{
    /// <summary>
    /// Base ghost: fades by fAlphaChange each Update and flags itself for destruction once alpha
    /// drops below zero. From 0.7 at 0.03 per update, that takes 24 updates.
    /// </summary>
    public class VFX_PlayerGhostImage : IEffect
    {
        public PlayerView xView;
        public int iCounter = 0;
        public bool bSnatchedTexture = false;

        public float fAlphaChange = 0.03f;

        public override IEffect Clone()
        {
            return null;
        }

        public VFX_PlayerGhostImage(PlayerView xView)
        {
            xTransform = new TransformComponent(xView.xEntity.xTransform.v2Pos);

            SnatchRenderComponent ghostModel = new SnatchRenderComponent(xView.xEntity.xRenderComponent, xTransform);
            xRenderComponent = ghostModel;

            xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight;
            xRenderComponent.cColor = Color.Azure;
            xRenderComponent.fAlpha = 0.7f;

            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);
        }

        /// <summary>
        /// Shifts the snatch component's own adjustment and the render offset by the same vector,
        /// so both stay in step.
        /// </summary>
        public void AdjustOffset(Vector2 v2Adjustment)
        {
            (xRenderComponent as SnatchRenderComponent).v2OffsetAdjustment += v2Adjustment;
            xRenderComponent.v2OffsetRenderPos += v2Adjustment;
        }

        public override void Update()
        {
            xRenderComponent.fAlpha -= fAlphaChange;
            // Clamps alpha to 0 so it never stays negative after the destroy flag is set.
            if (xRenderComponent.fAlpha < 0f) { xRenderComponent.fAlpha = 0; bToBeDestroyed = true; }
        }
    }

    /// <summary>
    /// A fading ghost whose scale also changes by fScaleChange each update, after the base fade; a
    /// negative value shrinks it.
    /// </summary>
    public class VFX_PlayerGhostImage_Grow : VFX_PlayerGhostImage
    {
        float fScaleChange;
        public VFX_PlayerGhostImage_Grow(PlayerView xView, float fScaleChange)
            : base(xView)
        {
            this.fScaleChange = fScaleChange;
        }

        public override void Update()
	    {
            base.Update();

            // Applied on every Update after the base fade, including the update that first sets
            // the destroy flag.
            xRenderComponent.fScale += fScaleChange;
	    }
    }


    public class VFX_PlayerGhostImage_Delayed : VFX_PlayerGhostImage
    {
        int iDelay;
        int iShowFor;
        /// <summary>
        /// Hides the base iCounter, so this class counts updates separately from the base field.
        /// </summary>
        new int iCounter = 0;
        float fTargetAlpha = 0.4f;

        public VFX_PlayerGhostImage_Delayed(PlayerView xView, int iDelay, int iShowFor)
            : base(xView)
        {
            this.iDelay = iDelay;
            this.iShowFor = iShowFor;

            // Starts invisible; the overridden Update does not call the base, so there is no
            // fading, only on and off.
            xRenderComponent.fAlpha = 0;
        }

        /// <summary>
        /// Resets the counter, so the show window restarts. An image that is already showing stays
        /// visible until iDelay + iShowFor further updates pass.
        /// </summary>
        public void Refresh()
        {
            iCounter = 0;
        }

        /// <summary>
        /// With iDelay 5 and iShowFor 10, the image appears on the 5th update and is hidden and
        /// flagged on the 15th. With iShowFor 0, both steps hit on the same update, so it never
        /// shows.
        /// </summary>
        public override void Update()
        {
            iCounter++;
            if (iCounter == iDelay) { xRenderComponent.fAlpha = fTargetAlpha; }
            if (iCounter == iDelay + iShowFor) { xRenderComponent.fAlpha = 0; bToBeDestroyed = true; }
        }
    }

    public class VFX_PlayerGhostTrailControl
    {
        public PlayerView xPlayer;

        public int iMaxFrames;
        public List<VFX_PlayerGhostImage> lxGhostImageSnatchers = new List<VFX_PlayerGhostImage>();
        public List<int> liShowFrames = new List<int>();
        public float fTargetAlpha = 0.4f;

        public bool bDestroyed = false;
        public Color cShadowColor = Color.White;

        public VFX_PlayerGhostTrailControl(PlayerView xPlayer, int iMaxFrames)
        {
            this.xPlayer = xPlayer;
            this.iMaxFrames = iMaxFrames;

            // Pre-fills with nulls so every slot index is valid; images are created lazily as the
            // trail advances.
            for (int i = 0; i < iMaxFrames; i++)
            {
                lxGhostImageSnatchers.Add(null);
            }

            Program.game.xEntityMaster.AddFinalUpdateDelegate(FinalUpdate);
        }

        public void AddShowFrame(int i)
        {
            liShowFrames.Add(i);
        }

        public void Update()
        {
            if (bDestroyed) { return; }

            // Takes the oldest image before the shift below overwrites the last slot, so it can be
            // recycled as the newest.
            VFX_PlayerGhostImage xLastImage = lxGhostImageSnatchers[iMaxFrames - 1];

            //populate
            for (int i = iMaxFrames - 1; i > 0; i--)
            {
                lxGhostImageSnatchers[i] = lxGhostImageSnatchers[i - 1];
            }

            if (xLastImage == null)
            {
                xLastImage = new VFX_PlayerGhostImage(xPlayer);
                xLastImage.xRenderComponent.cColor = cShadowColor;
            }
            else
            {
                // Clears the captured state of the recycled image instead of allocating a new
                // ghost.
                xLastImage.bSnatchedTexture = false;
                (xLastImage.xRenderComponent as SnatchRenderComponent).Reset();
            }

            // Last frame's newest image sat one above the player's height. Lowering it by 2 leaves
            // it one below that height.
            if (lxGhostImageSnatchers[1] != null) { lxGhostImageSnatchers[1].xRenderComponent.fVirtualHeight -= 2f; }

            xLastImage.xRenderComponent.fVirtualHeight = xPlayer.xEntity.xRenderComponent.fVirtualHeight + 1f;
            xLastImage.xRenderComponent.xTransform.v2Pos = xPlayer.xEntity.xTransform.v2Pos;
            xLastImage.xRenderComponent.v2OffsetRenderPos = xPlayer.xEntity.xRenderComponent.v2OffsetRenderPos;

            lxGhostImageSnatchers[0] = xLastImage;

            // Only slot indices listed in liShowFrames are drawn at fTargetAlpha; every other
            // filled slot is kept at alpha 0.
            for (int i = 0; i < iMaxFrames; i++)
            {
                if (lxGhostImageSnatchers[i] == null) { continue; }
                else if (liShowFrames.Contains(i) == false)
                {
                    lxGhostImageSnatchers[i].xRenderComponent.fAlpha = 0;
                }
                else
                {
                    lxGhostImageSnatchers[i].xRenderComponent.fAlpha = fTargetAlpha;
                }
            }
        }


        /// <summary>
        /// Runs after entity updates, re-pinning the newest ghost to the player's final position
        /// and height for this frame.
        /// </summary>
        public void FinalUpdate()
        {
            VFX_PlayerGhostImage ghost = lxGhostImageSnatchers[0];
            if (ghost != null)
            {
                ghost.xRenderComponent.fVirtualHeight = xPlayer.xEntity.xRenderComponent.fVirtualHeight + 1f;
                ghost.xRenderComponent.xTransform.v2Pos = xPlayer.xEntity.xTransform.v2Pos;
            }
        }

        /// <summary>
        /// After this, Update returns at once and the list is empty, so the control cannot be
        /// reused.
        /// </summary>
        public void Destroy()
        {
            bDestroyed = true;

            for (int i = 0; i < lxGhostImageSnatchers.Count; i++)
            {
                if (lxGhostImageSnatchers[i] != null)
                {
                    lxGhostImageSnatchers[i].xRenderComponent.Unregister();
                }
            }

            Program.game.xEntityMaster.RemoveFinalUpdateDelegate(FinalUpdate);

            lxGhostImageSnatchers.Clear();
        }

    }
}

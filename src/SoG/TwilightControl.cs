/*
 * Holds per-level twilight state: rectangles where shifting into or out of twilight is refused,
 * render components that fade with the mode, and mask components used to composite the twilight
 * view. TryShift answers whether a shift is allowed at a point. The Add, Remove, Fade and Cull
 * methods keep lrcFadeInFadeOut in step with the local player's twilight flag by queuing fade
 * watchers. MergeTwilightPlayfields builds a mask in RenderMaster.rt2dPostProcess and then
 * combines pass1, pass2 and that mask into merge through the PreDistortion effect.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    // Utility-class for the level to keep track of areas where the player can and can not get into twilight.
    // Also for any special effects or movement by others when toggling twilight mode.
    public class TwilightControl
    {
        public Utility.BaseFunction funcRunInsteadOfEnter = null;

        /// <summary>
        /// Picks the list for the direction of the shift and refuses if any rectangle contains the
        /// point; an empty list allows every shift. Rectangle.Contains treats the right and bottom
        /// edges as outside.
        /// </summary>
        public bool TryShift(Microsoft.Xna.Framework.Point Position, bool bEnter)
        {
            List<Rectangle> lrecCheck;

            if (bEnter)
                lrecCheck = lrecPlacesYouCantEnterTwilightMode;
            else
                lrecCheck = lrecPlacesYouCantExitTwilightMode;

            foreach (Rectangle recExclusionZone in lrecCheck)
            {
                if (recExclusionZone.Contains(Position))
                    return false;
            }

            return true;
        }

        public List<Rectangle> lrecPlacesYouCantExitTwilightMode = new List<Rectangle>();
        public List<Rectangle> lrecPlacesYouCantEnterTwilightMode = new List<Rectangle>();
        public List<IEntity> lxAffectedThings = new List<IEntity>();
        private List<RenderComponent> lrcFadeInFadeOut = new List<RenderComponent>();
        public List<Collider> lcolReverseColliders = new List<Collider>();

        public List<RenderComponent> lxTwilightMaskRendercomps = new List<RenderComponent>();
        public List<RenderComponent> lxAntiTwilightMaskRendercomps = new List<RenderComponent>();

        /// <summary>
        /// Leaves the two mask lists and funcRunInsteadOfEnter as they are.
        /// </summary>
        public void Clear()
        {
            lrecPlacesYouCantEnterTwilightMode.Clear();
            lrecPlacesYouCantExitTwilightMode.Clear();
            lrcFadeInFadeOut.Clear();
            lxAffectedThings.Clear();
            lcolReverseColliders.Clear();
        }

        public void CullRenderComponents()
        {
            // The index steps back after RemoveAt so the element that slid into slot i is still
            // checked.
            for (int i = 0; i < lrcFadeInFadeOut.Count; i++)
            {
                if (!lrcFadeInFadeOut[i].bRegistered)
                    lrcFadeInFadeOut.RemoveAt(i--);
            }
        }

        public void RemoveRenderComponent(RenderComponent rc)
        {
            // A fade-in watcher is queued only for a component that was in the list, and only
            // while the local player is outside twilight.
            if (lrcFadeInFadeOut.Remove(rc))
            {
                if (!CAS.LocalPlayer.xEntity.bInTwilightMode)
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(rc, 10, 1f, 0f, 0), true);
            }
        }

        public void AddRenderComponent(RenderComponent rc)
        {
            lrcFadeInFadeOut.Add(rc);

            // Outside twilight a newly added component starts at its fade-out target alpha at once
            // instead of fading.
            if (!CAS.LocalPlayer.xEntity.bInTwilightMode)
            {
                rc.fAlpha = rc.fTwilight_TargetFadeOutAlpha;
            }
        }

        public void FadeInRenderComponents()
        {
            // One watcher is queued per component, all with the same arguments (10, 1f, 0f, 0).
            for (int i = 0; i < lrcFadeInFadeOut.Count; i++)
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(lrcFadeInFadeOut[i], 10, 1f, 0f, 0), true);
            }
        }

        public void FadeOutRenderComponents()
        {
            for (int i = 0; i < lrcFadeInFadeOut.Count; i++)
            {
                // Each component fades toward its own fTwilight_TargetFadeOutAlpha.
                float target = lrcFadeInFadeOut[i].fTwilight_TargetFadeOutAlpha;
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(lrcFadeInFadeOut[i], 10, 1f, target), true);
            }
        }

        public void MergeTwilightPlayfields(GraphicsDevice GraphicsDevice, SpriteBatch spriteBatch, RenderTarget2D pass1, RenderTarget2D pass2, RenderTarget2D merge)
        {
            RenderTarget2D rt2dReceptMiasma = RenderMaster.rt2dPostProcess;
            Texture2D texMiasmaPass1 = pass1;
            Texture2D texMiasmaPass2 = pass2;

            // First pass: the mask is drawn into the shared post-process target.
            GraphicsDevice.SetRenderTarget(rt2dReceptMiasma);
            GraphicsDevice.Clear(Color.Transparent);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);

            float fade = 1f;

            // A TwilightTransition of 0 draws only the twilight masks. Positive values count up to
            // 10 and stay there, giving fade 0.1 to 1.0. Negative values count down until -10
            // resets to 0: -3 gives fade 0.7 and becomes -4, so fade runs from 0.9 down to 0.1.
            if (RenderMaster.TwilightTransition == 0)
            {
                foreach (RenderComponent renderComponent in lxTwilightMaskRendercomps)
                {
                    renderComponent.Render(spriteBatch);
                }
            }
            else
            {
                if (RenderMaster.TwilightTransition > 0)
                {
                    fade = RenderMaster.TwilightTransition / 10f;

                    if (RenderMaster.TwilightTransition < 10)
                        RenderMaster.TwilightTransition++;
                }
                else
                {
                    fade = 1f - (-RenderMaster.TwilightTransition / 10f);

                    RenderMaster.TwilightTransition--;

                    if (RenderMaster.TwilightTransition <= -10)
                        RenderMaster.TwilightTransition = 0;
                }

                // A white quad over the 640x360 area with alpha fade, drawn under both mask lists.
                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(0, 0, 640, 360), Color.White * fade);

                foreach (RenderComponent renderComponent in lxTwilightMaskRendercomps)
                {
                    renderComponent.Render(spriteBatch);
                }

                foreach (RenderComponent renderComponent in lxAntiTwilightMaskRendercomps)
                {
                    renderComponent.Render(spriteBatch);
                }
            }
            spriteBatch.End();

            // Second pass: pass1 is copied into merge as the base layer.
            GraphicsDevice.SetRenderTarget(merge);
            GraphicsDevice.Clear(Color.Transparent);

			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            spriteBatch.Draw(texMiasmaPass1, Vector2.Zero, Color.White);
            spriteBatch.End();

            // SpriteBatch binds the drawn texture to slot 0 only, so pass2 in slot 1 stays
            // available to the PreDistortion shader.
            GraphicsDevice.Textures[1] = texMiasmaPass2;
            GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp;

            {
                Effect MiasmaMerge = Program.game.dsxEffects["PreDistortion"].xEffect;
                MiasmaMerge.Parameters["progress"].SetValue(0);
				// The first-pass mask is drawn onto merge through PreDistortion with progress set
				// to 0, in Immediate mode so the effect applies to this draw.
				spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null, MiasmaMerge);
				spriteBatch.Draw(rt2dReceptMiasma, Vector2.Zero, Color.White);
				spriteBatch.End();
            }
        }
    }
}

/*
 * Runs the protect-buff animation on a player, keyed to an update counter. On add it darkens the
 * player with a black overlay, pins a cast effect to the player's transform and plays a sound. The
 * overlay turns white at update 2 and is cleared at 4. At update 26, when enabled, it plays a
 * second sound and shows a rising arrow, frame and buff icon above the player, and at update 80
 * the watcher ends. OnRemove clears the overlay whatever update the watcher stops at.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SoG;

namespace Watchers
{
    public class FortifyEffectWatcher : Watcher
    {
        /// <summary>
        /// Cast effect made in OnAdd, sharing the player's transform.
        /// </summary>
        public SortedAnimated xMuscles;
        public bool bFatEffect;
        public PlayerView xBuffedPlayer;
        int iCounter = 0;
        /// <summary>
        /// When false, the sound and notices at update 26 are skipped.
        /// </summary>
        public bool bShowBuffUp;

        public FortifyEffectWatcher(PlayerView xPlayer, bool bShowBuffUp)
        {
            this.bShowBuffUp = bShowBuffUp;
            xBuffedPlayer = xPlayer;
        }
        public override void OnAdd()
        {
            bFatEffect = false;
            xBuffedPlayer.xEntity.xRenderComponent.cOverlayColor = Color.Black;
            SortedAnimated xMuscles = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_BuffDEF_FortifyCast, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            // Virtual height is raised by the player's and the transform object is shared, so the
            // effect follows and sorts with the player. xParentRC links it to the player's render
            // component.
            xMuscles.xRenderComponent.fVirtualHeight += xBuffedPlayer.xEntity.xRenderComponent.fVirtualHeight;
            xMuscles.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;
            xMuscles.xParentRC = xBuffedPlayer.xEntity.xRenderComponent;
            Program.GetTheGame().xSoundSystem.PlayCue("Spells_Protect", xBuffedPlayer.xEntity.xTransform);
            this.xMuscles = xMuscles;
        }

        public override void Update()
        {
            iCounter++;
            if (iCounter == 2)
            {
                xBuffedPlayer.xEntity.xRenderComponent.cOverlayColor = Color.White;
            }

            if (iCounter == 4)
            {
                // White times 0 is transparent, which removes the overlay two updates after it was
                // set.
                xBuffedPlayer.xEntity.xRenderComponent.cOverlayColor = Color.White * 0;
            }
            
            if (iCounter == 26 && bShowBuffUp)
            {
                Program.GetTheGame().xSoundSystem.PlayCue("BuffUp", xBuffedPlayer.xEntity.xTransform);

                Texture2D txNotice_BuffExpired = (Texture2D)RenderMaster.xLocalizedTextures.txNotice_BuffExpired;
                Texture2D txBuffImage = HudRenderComponent.txBuffProtect;
                Texture2D txNoticeFrame = HudRenderComponent.txBufftimerFrame;

                // Adds 40 to iBuffNoticeMos, lifting any notices made after this by 4 in virtual
                // height (40 / 10f).
                xBuffedPlayer.xEntity.iBuffNoticeMos += 40;

                int iNoticeDelay = 5;

                // The arrow texture replaces the localized one read above and is what gets shown.
                txNotice_BuffExpired = HudRenderComponent.txBuffStartArrow;

                NoticeImage xNotice = Program.game._EffectMaster_AddEffect(new NoticeImage(xBuffedPlayer.xEntity.xTransform.v2Pos,
                        txNotice_BuffExpired,
                        NoticeImage.ItemNoticeType.TreasureChest));
                xNotice.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;
                xNotice.xRenderComponent.v2OffsetRenderPos.Y = -23;
                // The arrow goes right of the anchor by half its width plus 3, with integer
                // division. The frame and icon below both use minus half the icon's width plus 3,
                // so those two line up.
                xNotice.xRenderComponent.v2OffsetRenderPos.X = (txNotice_BuffExpired.Width / 2) + 3;

                // Virtual height is the player's plus 100 plus iBuffNoticeMos / 10, placing the
                // notices above the player.
                xNotice.xRenderComponent.fVirtualHeight = xBuffedPlayer.xEntity.xRenderComponent.fVirtualHeight + 0 + 100 + xBuffedPlayer.xEntity.iBuffNoticeMos / 10f;
                // Each notice moves at speed -2 over 30 frames, and its fade and finish frames are
                // delayed by 5.
                xNotice.fMoveSpeed = -2; xNotice.iFrameCount = 30;
                xNotice.iFadeFrame += iNoticeDelay;
                xNotice.iFinishFrame += iNoticeDelay;

                //Frame
                xNotice = Program.game._EffectMaster_AddEffect(new NoticeImage(xBuffedPlayer.xEntity.xTransform.v2Pos,
                        txNoticeFrame,
                        NoticeImage.ItemNoticeType.TreasureChest));
                xNotice.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;
                xNotice.xRenderComponent.v2OffsetRenderPos.Y = -23;
                xNotice.xRenderComponent.v2OffsetRenderPos.X = (-txBuffImage.Width / 2) + 3;

                xNotice.xRenderComponent.fVirtualHeight = xBuffedPlayer.xEntity.xRenderComponent.fVirtualHeight + 0 + 100 + xBuffedPlayer.xEntity.iBuffNoticeMos / 10f;
                xNotice.fMoveSpeed = -2; xNotice.iFrameCount = 30;
                xNotice.iFadeFrame += iNoticeDelay;
                xNotice.iFinishFrame += iNoticeDelay;


                xNotice = Program.game._EffectMaster_AddEffect(new NoticeImage(xBuffedPlayer.xEntity.xTransform.v2Pos,
                        txBuffImage,
                        NoticeImage.ItemNoticeType.TreasureChest));
                xNotice.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;
                xNotice.xRenderComponent.v2OffsetRenderPos.Y = -23;
                xNotice.xRenderComponent.v2OffsetRenderPos.X = (-txBuffImage.Width / 2) + 3;

                xNotice.xRenderComponent.fVirtualHeight = xBuffedPlayer.xEntity.xRenderComponent.fVirtualHeight + 0 + 100 + xBuffedPlayer.xEntity.iBuffNoticeMos / 10f;
                xNotice.fMoveSpeed = -2; xNotice.iFrameCount = 30;
                xNotice.iFadeFrame += iNoticeDelay;
                xNotice.iFinishFrame += iNoticeDelay;


            }
            // Ends the watcher on the 80th update; OnRemove then clears the overlay.
            if (iCounter == 80)
            {
                bToBeDestroyed = true;
            }

        }

        public override void OnRemove()
        {
            xBuffedPlayer.xEntity.xRenderComponent.cOverlayColor = Color.White * 0f;
        }

    }
}

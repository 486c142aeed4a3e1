/*
 * Drives a short attack-buff animation on a player, keyed to an update counter. On add it sets a
 * white overlay and plays a sound; at update 6 it switches to a black overlay and pins a cast
 * effect to the player; at 12 it clears the overlay. At 26 it can show a set of buff notices, and
 * at 60 it hands the cast effect to a fade-out watcher before ending. The cast effect stored at
 * update 6 is needed at update 60, so that order must hold. OnRemove clears the overlay whatever
 * update the watcher stops at.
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
    public class EmpowerEffectWatcher : Watcher
    {
        /// <summary>
        /// Cast effect created at update 6; it is null before then.
        /// </summary>
        public SortedAnimated xMuscles;
        public bool bFatEffect;
        public PlayerView xBuffedPlayer;
        int iCounter = 0;
        /// <summary>
        /// When false, the sound and notices at update 26 are skipped, but the rest of the timeline
        /// still runs.
        /// </summary>
        public bool bShowBuffUp;

        public EmpowerEffectWatcher(PlayerView xPlayer, bool bShowBuffUp)
        {
            this.bShowBuffUp = bShowBuffUp;
            xBuffedPlayer = xPlayer;
        }
        public override void OnAdd()
        {
            bFatEffect = false;
            xBuffedPlayer.xEntity.xRenderComponent.cOverlayColor = Color.White;
            Program.GetTheGame().xSoundSystem.PlayCue("Empower", xBuffedPlayer.xEntity.xTransform);
        }


        public override void Update()
        {
            iCounter++;
            if (iCounter == 6)
            {
                xBuffedPlayer.xEntity.xRenderComponent.cOverlayColor = Color.Black;
                SortedAnimated xMuscles = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_BuffATK_EmpowerCast, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // The effect shares the player's transform object, so it follows the player, and
                // its virtual height is raised by the player's so it sorts with them.
                xMuscles.xRenderComponent.fVirtualHeight += xBuffedPlayer.xEntity.xRenderComponent.fVirtualHeight;
                xMuscles.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;
                xMuscles.xParentRC = xBuffedPlayer.xEntity.xRenderComponent;

                this.xMuscles = xMuscles;
            }

            if (iCounter == 12)
            {
                // White scaled by 0 is fully transparent, which removes the overlay.
                xBuffedPlayer.xEntity.xRenderComponent.cOverlayColor = Color.White * 0;
            }

            if (iCounter == 26 && bShowBuffUp)
            {
                Program.GetTheGame().xSoundSystem.PlayCue("BuffUp", xBuffedPlayer.xEntity.xTransform);
                Texture2D txNotice_BuffExpired = (Texture2D)RenderMaster.xLocalizedTextures.txNotice_BuffExpired;
                Texture2D txBuffImage = HudRenderComponent.txBuff_ATKUp;
                Texture2D txNoticeFrame = HudRenderComponent.txBufftimerFrame;

                // Each notice raises the player's iBuffNoticeMos by 40, which adds 4 to the
                // virtual height of notices made afterwards (40 / 10f). A later stack therefore
                // sorts above an earlier one.
                xBuffedPlayer.xEntity.iBuffNoticeMos += 40;

                int iNoticeDelay = 5;

                // The arrow texture replaces the localized one read above, and it is the image
                // actually shown.
                txNotice_BuffExpired = HudRenderComponent.txBuffStartArrow;

                NoticeImage xNotice = Program.game._EffectMaster_AddEffect(new NoticeImage(xBuffedPlayer.xEntity.xTransform.v2Pos,
                        txNotice_BuffExpired,
                        NoticeImage.ItemNoticeType.TreasureChest));
                xNotice.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;
                xNotice.xRenderComponent.v2OffsetRenderPos.Y = -23;
                // The arrow sits to the right of the anchor, using integer division: for a width
                // of 10 this gives 10 / 2 + 3 = 8.
                xNotice.xRenderComponent.v2OffsetRenderPos.X = (txNotice_BuffExpired.Width / 2) + 3;

                // Notices sit 100 above the player's virtual height, plus the stacking term from
                // iBuffNoticeMos.
                xNotice.xRenderComponent.fVirtualHeight = xBuffedPlayer.xEntity.xRenderComponent.fVirtualHeight + 0 + 100 + xBuffedPlayer.xEntity.iBuffNoticeMos / 10f;
                xNotice.fMoveSpeed = -2; xNotice.iFrameCount = 30;
                // Fade and finish frames are both pushed back by 5, so the notice stays fully
                // shown 5 frames longer.
                xNotice.iFadeFrame += iNoticeDelay;
                xNotice.iFinishFrame += iNoticeDelay;

                //Frame
                xNotice = Program.game._EffectMaster_AddEffect(new NoticeImage(xBuffedPlayer.xEntity.xTransform.v2Pos,
                        txNoticeFrame,
                        NoticeImage.ItemNoticeType.TreasureChest));
                xNotice.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;
                xNotice.xRenderComponent.v2OffsetRenderPos.Y = -23;
                // The frame is placed using the buff icon's width, so frame and icon share the
                // same X offset. For a 16-wide icon that is -8 + 3 = -5.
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

            if (iCounter == 60)
            {
                // The fade starts from the effect's current alpha and runs over 20 frames. It
                // relies on xMuscles having been set at update 6.
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xMuscles.xRenderComponent, 20, xMuscles, xMuscles.xRenderComponent.fAlpha, 0), true);
                bToBeDestroyed = true;
            }

        }

        public override void OnRemove()
        {
            xBuffedPlayer.xEntity.xRenderComponent.cOverlayColor = Color.White * 0f;
        }

    }
}

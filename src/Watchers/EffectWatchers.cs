/*
 * Runs short-lived visual effects that follow a player or an enemy, each driven by a per-instance
 * counter. Most watchers create effects in OnAdd or Update through
 * Program.game._EffectMaster_AddEffect and give them the target's transform, so the effects are
 * placed relative to it. Update advances the counter and does timed steps when it reaches fixed
 * counts. Setting bToBeDestroyed ends a watcher. Watchers that change the player's cOverlayColor
 * reset it in OnRemove.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Watchers
{
    /// <summary>
    /// Plays the haste-cast animation on the player, then flashes the player black. It speeds the
    /// animation up and hands it to a fade-out watcher. It can also show a three-part buff notice,
    /// and it ends at count 120.
    /// </summary>
    public class HasteEffectWatcher : Watcher
    {
        /// <summary>
        /// Set at the end of OnAdd and read by Update from count 24 on, so OnAdd must run before
        /// the first Update.
        /// </summary>
        public SortedAnimated xMuscles;

        public bool bFatEffect = false;

        public PlayerView xBuffedPlayer;

        /// <summary>
        /// Incremented at the start of Update, so the first call tests 1 and count 120 is reached
        /// on the 120th call.
        /// </summary>
        private int iCounter = 0;

        /// <summary>
        /// When false, the sound and the notices at count 26 are skipped; the flash, speed-up and
        /// fade still happen.
        /// </summary>
        public bool bShowBuffUp;

        public HasteEffectWatcher(PlayerView xPlayer,
                                                    bool bShowBuffUp)
        {
            this.bShowBuffUp = bShowBuffUp;
            this.xBuffedPlayer = xPlayer;
        }

        public override void OnAdd()
        {
            bFatEffect = false;

            // The effect is created at Vector2.Zero and then given the player's transform below.
            // This local hides the field until the field is assigned afterwards.
            SortedAnimated xMuscles = Program.game._EffectMaster_AddEffect(
                new SortedAnimated(Vector2.Zero,
                                   SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_BuffSPD_HasteCast,
                                   RenderMaster.SubRenderLayer.Unregistered,
                                   Level.WorldRegion.NotLoaded));
            // Adds the player's virtual height to the animation's own, so the animation keeps its
            // height relative to the player.
            xMuscles.xRenderComponent.fVirtualHeight += xBuffedPlayer.xEntity.xRenderComponent.fVirtualHeight;
            xMuscles.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;

            xMuscles.xParentRC = xBuffedPlayer.xEntity.xRenderComponent;
            this.xMuscles = xMuscles;

            Program.game.xSoundSystem.PlayCue("Haste", xBuffedPlayer.xEntity.xTransform);
        }

        public override void Update()
        {
            iCounter++;

            // The overlay is black from count 28 through 31 and cleared at 32, a four-update
            // flash.
            if (iCounter == 28)
            {
                xBuffedPlayer.xEntity.xRenderComponent.cOverlayColor = Color.Black;
            }

            if (iCounter == 32)
            {
                // Multiplying an XNA Color by 0 zeroes every channel, alpha included, so the
                // overlay becomes fully transparent.
                xBuffedPlayer.xEntity.xRenderComponent.cOverlayColor = Color.White * 0;
            }

            // From count 24 the time warp grows by 0.01 per update, and from count 40 the next
            // block adds another 0.01. For example, counts 24 to 39 add 0.16, and count 40 adds
            // 0.02 more, giving 0.18 above the start value.
            if (iCounter >= 24)
            {
                xMuscles.xRenderComponent.AsAnimated().fAnimationTimeWarp += 0.01f;
            }

            if (iCounter >= 40)
            {
                xMuscles.xRenderComponent.AsAnimated().fAnimationTimeWarp += 0.01f;
            }

            // Runs once and fades the animation from its current alpha to 0. This watcher keeps
            // raising the time warp until count 120.
            if (iCounter == 56)
            {
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xMuscles.xRenderComponent,
                                                                                  40, xMuscles,
                                                                                  xMuscles.xRenderComponent.fAlpha,
                                                                                      0), true);
            }

            // Only count 26 enters this block, so the sound and the three notices are created
            // once.
            if (iCounter == 26 && bShowBuffUp)
            {
                Program.GetTheGame().xSoundSystem.PlayCue("BuffUp",
                                                                    xBuffedPlayer.xEntity.xTransform);

                // The image to put into the notice.
                Texture2D txIcon = RenderMaster.xLocalizedTextures.txNotice_BuffExpired;

                // The image that represents the buff.
                Texture2D txSymbol = HudRenderComponent.txBuffHaste;

                // The frame to use.
                Texture2D txFrame = HudRenderComponent.txBufftimerFrame;

                // Raised before the three virtual heights below, which each add iBuffNoticeMos /
                // 10. For example, 0 becomes 40, so each notice sits 100 + 4 above the player's
                // virtual height.
                xBuffedPlayer.xEntity.iBuffNoticeMos += 40;

                // This value replaces the texture read when txIcon was declared, so the first
                // notice shows txBuffStartArrow.
                txIcon = HudRenderComponent.txBuffStartArrow;

                // Add the timer notice.
                NoticeImage xTimerNoticeImage = Program.game._EffectMaster_AddEffect(
                    new NoticeImage(xBuffedPlayer.xEntity.xTransform.v2Pos,
                                                        txIcon,
                                                        NoticeImage.ItemNoticeType.TreasureChest));

                xTimerNoticeImage.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;

                xTimerNoticeImage.xRenderComponent.v2OffsetRenderPos.Y = -23;
                // Integer division: an icon 20 wide gives 10 + 3 = 13 to the right. The next two
                // notices use -txSymbol.Width / 2 + 3 instead, so for a symbol 16 wide they sit at
                // -5.
                xTimerNoticeImage.xRenderComponent.v2OffsetRenderPos.X = txIcon.Width/2 + 3;

                xTimerNoticeImage.xRenderComponent.fVirtualHeight = xBuffedPlayer.xEntity.xRenderComponent.fVirtualHeight
                                                                         + 100
                                                                         + xBuffedPlayer.xEntity.iBuffNoticeMos / 10f;


                // All three notices get the same motion: speed -2 and 30 frames. Their fade and
                // finish frames are pushed back by frameDelay beyond the constructor's values.
                xTimerNoticeImage.fMoveSpeed = -2;
                const int frameDelay = 5;
                xTimerNoticeImage.iFrameCount = 30;
                xTimerNoticeImage.iFadeFrame += frameDelay;
                xTimerNoticeImage.iFinishFrame += frameDelay;

                // Add the timer notice.
                xTimerNoticeImage = Program.game._EffectMaster_AddEffect(
                    new NoticeImage(xBuffedPlayer.xEntity.xTransform.v2Pos,
                                            txFrame,
                                            NoticeImage.ItemNoticeType.TreasureChest));

                xTimerNoticeImage.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;

                xTimerNoticeImage.xRenderComponent.v2OffsetRenderPos.Y = -23;
                xTimerNoticeImage.xRenderComponent.v2OffsetRenderPos.X = -txSymbol.Width/2 + 3;

                xTimerNoticeImage.xRenderComponent.fVirtualHeight = xBuffedPlayer.xEntity.xRenderComponent.fVirtualHeight
                                                                         + 100
                                                                         + xBuffedPlayer.xEntity.iBuffNoticeMos / 10f;


                xTimerNoticeImage.fMoveSpeed = -2;
                xTimerNoticeImage.iFrameCount = 30;
                xTimerNoticeImage.iFadeFrame += frameDelay;
                xTimerNoticeImage.iFinishFrame += frameDelay;


                // Add the timer notice.
                xTimerNoticeImage = Program.game._EffectMaster_AddEffect(
                    new NoticeImage(xBuffedPlayer.xEntity.xTransform.v2Pos,
                                            txSymbol,
                                            NoticeImage.ItemNoticeType.TreasureChest));

                xTimerNoticeImage.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;

                xTimerNoticeImage.xRenderComponent.v2OffsetRenderPos.Y = -23;
                xTimerNoticeImage.xRenderComponent.v2OffsetRenderPos.X = -txSymbol.Width / 2 + 3;

                xTimerNoticeImage.xRenderComponent.fVirtualHeight = xBuffedPlayer.xEntity.xRenderComponent.fVirtualHeight
                                                                         + 100
                                                                         + xBuffedPlayer.xEntity.iBuffNoticeMos / 10f;


                xTimerNoticeImage.fMoveSpeed = -2;
                xTimerNoticeImage.iFrameCount = 30;
                xTimerNoticeImage.iFadeFrame += frameDelay;
                xTimerNoticeImage.iFinishFrame += frameDelay;
            }

            // Ends the watcher on the 120th update. OnRemove then clears the overlay again.
            if (iCounter == 120)
            {
                bToBeDestroyed = true;

            }
        }
        /// <summary>
        /// Clears the overlay even if removal happens between counts 28 and 32 while it is still
        /// black.
        /// </summary>
        public override void OnRemove()
        {
            xBuffedPlayer.xEntity.xRenderComponent.cOverlayColor = Color.White * 0;
        }
    }

    /// <summary>
    /// Shows three taunt effects around the player: an overlay, a shout turned by byDir, and a
    /// speech bubble. It switches the bubble's animation once the player's animation leaves a given
    /// state, and it ends at count 180.
    /// </summary>
    public class TauntEffectWatcher : Watcher
    {
        public SortedAnimated xDudeShout;
        public SortedAnimated xDudeOverlay;
        public SortedAnimated xBubble;

        /// <summary>
        /// When true, Update switches the overlay animation to byDir * 10 + 2. OnAdd sets it to
        /// false.
        /// </summary>
        public bool bFatEffect = false;

        public PlayerView xPlayer;

        /// <summary>
        /// Used as the shout's animation index. Values 0 to 3 each choose offsets in OnAdd, and any
        /// other value leaves those offsets unset.
        /// </summary>
        private byte byDir;
        private int iCounter = 0;

        public TauntEffectWatcher(PlayerView xPlayer, byte byDir)
        {
            this.byDir = byDir;
            this.xPlayer = xPlayer;
        }

        public override void OnAdd()
        {
            bFatEffect = false;

            xDudeOverlay = Program.game._EffectMaster_AddEffect(
                new SortedAnimated(xPlayer.xEntity.xTransform.v2Pos,
                                   SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_TauntEffectPlayer,
                                   RenderMaster.SubRenderLayer.Unregistered,
                                   Level.WorldRegion.NotLoaded));
            // The overlay sits one below the player's virtual height, and the shout sits 40 above
            // it.
            xDudeOverlay.xRenderComponent.fVirtualHeight = xPlayer.xEntity.xRenderComponent.fVirtualHeight - 1;

            xDudeShout = Program.game._EffectMaster_AddEffect(
                new SortedAnimated(xPlayer.xEntity.xTransform.v2Pos,
                                   SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_TauntEffectShout,
                                   RenderMaster.SubRenderLayer.Unregistered,
                                   Level.WorldRegion.NotLoaded));
            xDudeShout.xRenderComponent.fVirtualHeight = xPlayer.xEntity.xRenderComponent.fVirtualHeight + 40;
            xDudeShout.xRenderComponent.AsAnimated().SwitchAnimation(byDir);

            xBubble = Program.game._EffectMaster_AddEffect(
                new SortedAnimated(Vector2.Zero,
                                   SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_TauntBubble,
                                   RenderMaster.SubRenderLayer.Unregistered,
                                   Level.WorldRegion.NotLoaded));
            // Chained assignment: both the effect's transform and its render component's transform
            // are set to the player's transform.
            xBubble.xTransform = xBubble.xRenderComponent.xTransform = xPlayer.xEntity.xTransform;
            xBubble.xRenderComponent.fVirtualHeight = xPlayer.xEntity.xRenderComponent.fVirtualHeight;

            // The bubble uses (17, -31) for directions 0 to 2. Direction 3 mirrors it to (-17,
            // -31) and switches it to animation 10, and Update's byDir 3 branch then uses 12
            // instead of 2.
            if (byDir == 0)
            {
                xBubble.xRenderComponent.v2OffsetRenderPos = new Vector2(17, -31);
                xDudeShout.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -30);
            }
            else if (byDir == 1)
            {
                xBubble.xRenderComponent.v2OffsetRenderPos = new Vector2(17, -31);
                xDudeShout.xRenderComponent.v2OffsetRenderPos = new Vector2(16, -13);
            }
            else if (byDir == 2)
            {
                xBubble.xRenderComponent.v2OffsetRenderPos = new Vector2(17, -31);
                xDudeShout.xRenderComponent.v2OffsetRenderPos = new Vector2(0, +3);
            }
            else if (byDir == 3)
            {
                xBubble.xRenderComponent.v2OffsetRenderPos = new Vector2(-17, -31);
                xBubble.xRenderComponent.AsAnimated().SwitchAnimation(10);
                xDudeShout.xRenderComponent.v2OffsetRenderPos = new Vector2(-16, -13);
            }
        }


        public override void Update()
        {
            iCounter++;

            // True when the player's active animation is outside 920 to 923, as
            // Utility.IsWithinRange tests it, or when the rendered frame is past 12. The switches
            // below repeat on every Update while this holds.
            if (!Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 920, 923)
                || xPlayer.xEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame > 12 )
            {
                if (bFatEffect)
                {
                    // For example, byDir 2 selects animation 22.
                    xDudeOverlay.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(byDir * 10 + 2));
                }

                if (byDir != 3)
                {
                    xBubble.xRenderComponent.AsAnimated().SwitchAnimation(2); 
                }
                else
                {
                    xBubble.xRenderComponent.AsAnimated().SwitchAnimation(12);
                }
            }

            // Checked after the increment, so the watcher ends on the 180th update.
            if ( iCounter == 180 )
            {
                bToBeDestroyed = true;
            }
        }

    }

    /// <summary>
    /// Spawns one glitter effect per update for 60 updates. Together they circle the player and
    /// climb upward, and the circle shrinks near the end.
    /// </summary>
    public class FullHealWatcher : Watcher
    {
        public PlayerView xPlayer;
        /// <summary>
        /// Counts updates. The 60th update spawns the last glitter and ends the watcher, so 60
        /// effects are created in total.
        /// </summary>
        public int iCounter = 0;

        public FullHealWatcher(PlayerView xPlayer)
        {
            this.xPlayer = xPlayer;
        }

        public override void Update()
        {
            iCounter++;

            float fEvery = 10;
            float fTime = 60;

            // The term (iCounter % 20) / 10 runs from 0 to 1.9, so the angle makes one full turn
            // every 10 updates. For example, counts 5 and 15 both give an angle of π, the same
            // direction.
            float angle = (iCounter % (fEvery * 2)) / fEvery * MathHelper.TwoPi;
            // Equals iCounter / 2 and is capped at 27 from count 54 on, so the later sparkles stop
            // rising.
            float fBack = iCounter / fTime * 30;

            if ( fBack > 27 )
            {
                fBack = 27;
            }

            float transform = 10;
			
            // The radius is 10 until fBack passes 25 at count 51. It then drops to 2 + 8 * (fBack
            // - 25) / 10, for example 2.4 at count 51 and 3.6 once fBack is capped at 27.
            if (fBack > 25)
            {
                transform = 2 + 8*(fBack - 25)/10f;
            }

            // Scaling Y by 0.56 flattens the circle into an ellipse.
            Vector2 v2Off = Utility.RadiansToVector2(angle) * transform
                            * new Vector2(1, 0.56f);

            SortedAnimated xPlus
                = Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(xPlayer.xEntity.xTransform.v2Pos + v2Off,
                                       SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva_AutoFade,
                                       RenderMaster.SubRenderLayer.Unregistered,
                                       Level.WorldRegion.NotLoaded));

            // The render component is given the player's transform and the same offset, and the
            // offset is then raised by fBack.
            xPlus.xRenderComponent.xTransform = xPlayer.xEntity.xTransform;

            xPlus.xRenderComponent.v2OffsetRenderPos = v2Off;

            xPlus.xRenderComponent.v2OffsetRenderPos.Y -= fBack;
            // Adding v2Off.Y places sparkles on one side of the ellipse above or below the
            // player's virtual height.
            xPlus.xRenderComponent.fVirtualHeight = xPlayer.xEntity.xRenderComponent.fVirtualHeight
                                                    + v2Off.Y;

            if (iCounter >= fTime)
            {
                bToBeDestroyed = true;
            }
        }
    }


    /// <summary>
    /// Circles small stars around a stunned enemy. The stars fade in over ten updates and follow
    /// the enemy's alpha. They fade out and are destroyed once the enemy is defeated, its HP
    /// reaches 0, or FadeOut is called.
    /// </summary>
    public class StunStarsWatcher : Watcher
    {
        public SoG.Enemy xEnemy;
        public int iCounter = 0;

        /// <summary>
        /// 0 means no fade is running. FadeOut sets it to 1, and Update advances it until it
        /// reaches 10.
        /// </summary>
        public int iFadeOut = 0;
        public List<SortedAnimated> lxStars = new List<SortedAnimated>();

        public StunStarsWatcher(SoG.Enemy xEnemy)
        {
            this.xEnemy = xEnemy;
        }

        public override void OnAdd()
        {
            // Three stars are used, or four when the enemy's approximate width is over 20.
            int iStars = 3;
            if( xEnemy.xEnemyDescription.v2ApproximateSize.X > 20  )
            {
                iStars = 4;
            }


            for (int i = 0; i < iStars; i++ )
            {
                lxStars.Add(Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(Vector2.Zero,
                                       SortedAnimated.SortedAnimatedEffects.StunParticle,
                                       RenderMaster.SubRenderLayer.Unregistered,
                                       Level.WorldRegion.NotLoaded)));
                // Stars start invisible; Update raises their alpha during the first ten updates.
                lxStars[i].xRenderComponent.fAlpha = 0;
            }
            SetStarPositions();
        }

        /// <summary>
        /// Places every star on a flattened ring at the enemy's damage-number height, advanced by
        /// the current counter. OnAdd and each non-final Update call it.
        /// </summary>
        public void SetStarPositions()
        {
            float fEvery = 80;
            // The ring radius grows with the star count: 12 for three stars and 16 for four.
            float fRise = 4 * lxStars.Count;

            // One full turn every 80 updates, with stars spread evenly by 2π / count, which is
            // 120° apart for three stars and 90° apart for four.
            float fAngle = (iCounter % (int)fEvery) / fEvery * MathHelper.TwoPi;

            float fDiff = MathHelper.TwoPi / lxStars.Count;

            for (int i = 0; i < lxStars.Count; i++ )
            {
                SortedAnimated xStar = lxStars[i];

                
                float fLocalAngle = fAngle + fDiff * i;
                Vector2 v2Off = Utility.RadiansToVector2(fLocalAngle) * fRise
                                * new Vector2(1, 0.56f);

                xStar.xRenderComponent.xTransform = xEnemy.xTransform;
                xStar.xRenderComponent.v2OffsetRenderPos = v2Off;

                // Shifts each star by the vertical distance between the enemy's damage-number
                // position and its position, plus 2.
                xStar.xRenderComponent.v2OffsetRenderPos.Y 
                    += (xEnemy.v2DamageNumberPos.Y - xEnemy.xTransform.v2Pos.Y);

                xStar.xRenderComponent.v2OffsetRenderPos.Y += 2;
                xStar.xRenderComponent.fVirtualHeight = xEnemy.xRenderComponent.fVirtualHeight
                                                        + v2Off.Y;
            }
        }

        public void FadeOut()
        {
            // Later calls during a running fade do not restart it.
            if( iFadeOut == 0 )
                iFadeOut = 1;
        }

        public override void Update()
        {
            iCounter++;

            // Checked every update, so a fade starts at most one update after defeat.
            if ( xEnemy.bDefeated
                 || xEnemy.xBaseStats.iHP <= 0 )
            {
                FadeOut();
            }

            // While the enemy is partly transparent, every star copies the enemy's alpha.
            if (xEnemy.xRenderComponent.fAlpha < 1)
            {
                for (int i = 0; i < lxStars.Count; i++)
                {
                    lxStars[i].xRenderComponent.fAlpha = xEnemy.xRenderComponent.fAlpha;
                }
            }



            
            // During the first ten updates, a star below the enemy's alpha is raised to iCounter /
            // 10, for example 0.3 at count 3.
            if ( iCounter <= 10 )
            {
                for (int i = 0; i < lxStars.Count; i++)
                {
                    float fAlpha = iCounter / 10f;
                    if ( lxStars[i].xRenderComponent.fAlpha < xEnemy.xRenderComponent.fAlpha)
                        lxStars[i].xRenderComponent.fAlpha = fAlpha;
                }


            }

            // Each fade step caps star alpha at 1 - iFadeOut / 10, for example 0.6 when iFadeOut
            // is 4. When the increment reaches 10, the stars and the watcher are destroyed, and
            // the early return skips repositioning them.
            if (iFadeOut > 0)
            {
                for (int i = 0; i < lxStars.Count; i++)
                {
                    float fAlpha = 1 - iFadeOut/10f;
                    if (lxStars[i].xRenderComponent.fAlpha > fAlpha)
                        lxStars[i].xRenderComponent.fAlpha = fAlpha;
                }

                iFadeOut++;
                if (iFadeOut == 10)
                {
                    for (int i = 0; i < lxStars.Count; i++)
                    {
                        lxStars[i].bToBeDestroyed = true;
                    }
                    bToBeDestroyed = true;
                    return;
                }
                
            }

            SetStarPositions();

        }


    }

    /// <summary>
    /// Tints the player with cColor1, switches to cColor2, halves it and then clears it, ending
    /// after 13 updates.
    /// </summary>
    public class PlayerFlashInColorsEffectWatcher : Watcher
    {
        public PlayerView xBuffedPlayer;
        private int iCounter = 0;
        /// <summary>
        /// Defaults that the two-argument-color constructor replaces.
        /// </summary>
        public Color cColor1 = new Color(88, 24, 0);
        public Color cColor2 = new Color(249, 171, 35);


        public PlayerFlashInColorsEffectWatcher(PlayerView xPlayer)
        {
            this.xBuffedPlayer = xPlayer;
        }

        public PlayerFlashInColorsEffectWatcher(PlayerView xPlayer, Color c1, Color c2)
        {
            this.cColor1 = c1;
            this.cColor2 = c2;
            this.xBuffedPlayer = xPlayer;
        }

        public override void OnAdd()
        {
            xBuffedPlayer.xEntity.xRenderComponent.cOverlayColor = cColor1;
        }

        public override void Update()
        {
            // The counter is tested before it is incremented, so count 4 is reached on the fifth
            // update and count 12 on the thirteenth.
            if (iCounter == 4 )
            {
                xBuffedPlayer.xEntity.xRenderComponent.cOverlayColor = cColor2;
            }
            if (iCounter == 8)
            {
                // Multiplying by 0.5 halves every channel, alpha included.
                xBuffedPlayer.xEntity.xRenderComponent.cOverlayColor = cColor2 * 0.5f;
            }
            if (iCounter == 12)
            {
                xBuffedPlayer.xEntity.xRenderComponent.cOverlayColor = cColor2 * 0f;
                bToBeDestroyed = true;
            }
            iCounter++;
        }

        public override void OnRemove()
        {
            xBuffedPlayer.xEntity.xRenderComponent.cOverlayColor = Color.White * 0;
        }
         
    }

    /// <summary>
    /// Waits 20 updates, then throws 16 glitter particles from the player in a fan and ends.
    /// </summary>
    public class LootPotionEffectWatcher : Watcher
    {
        public PlayerView xBuffedPlayer;
        private int iCounter = 0;

        public LootPotionEffectWatcher(PlayerView xPlayer)
        {

            xBuffedPlayer = xPlayer;

        }

        public override void OnAdd()
        {
        }

        public override void Update()
        {
            // The counter is tested before it is incremented, so the particles appear on the 21st
            // update.
            if (iCounter == 20)
            {
                for ( int i = 0; i < 16; i++ )
                {
                    // Slot i starts at -π/4 + i·π/32 and adds a random fraction of π/32. Slot 0
                    // starts at -π/4 and slot 15 ends at π/4, so the 16 particles fill a quarter
                    // turn around (0, -1).
                    float fSplit = MathHelper.Pi / 32f;
                    Vector2 v2HitDir = new Vector2(0, -1);
                    v2HitDir
                        = Utility.RotateDirectionVector(v2HitDir, -MathHelper.PiOver4 + fSplit * i + (float)(fSplit * CAS.RandomInVisual.NextDouble()));

                    // Each particle starts at the player's position with velocity v2HitDir * 3.
                    _Effect_MovingAnimated xDrop = (new _Effect_MovingAnimated(xBuffedPlayer.xEntity.xTransform.v2Pos,
                                                    SortedAnimated.SortedAnimatedEffects.Glitter_Frozen,
                                                    v2HitDir * 3,
                                                    60,
                                                    5,
                                                    0.92f,
                                                    RenderMaster.SubRenderLayer.AboveSorted));
                    xDrop.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;
                    xDrop.bMoveOffsetNotPosition = true;
                    xDrop.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -5);
                    Program.game._EffectMaster_AddEffect(xDrop);
                }

                bToBeDestroyed = true;
            }

            iCounter++;
        }

        /// <summary>
        /// Clears the player's overlay color on removal, the same reset the other player watchers
        /// do.
        /// </summary>
        public override void OnRemove()
        {
            xBuffedPlayer.xEntity.xRenderComponent.cOverlayColor = Color.White * 0;
        }

    }

    /// <summary>
    /// Draws centered text over a stretched background line on the GUI layer. The text fades in
    /// over 20 updates, holds until iDisappearAt, and fades out over 20 more. The watcher then
    /// unregisters its renderer and ends.
    /// </summary>
    public class ShowFloatingTextWatcher : Watcher
    {
        public string sText;
        public SpriteFont font;
        public Vector2 v2MidPos;
        public DelegateRenderComponent delRender;
        public int iCounter = 0;
        /// <summary>
        /// The fade-out starts after this count, so by default the watcher ends at 320.
        /// </summary>
        public int iDisappearAt = 300;

        private Texture2D txBkgLine;

        public ShowFloatingTextWatcher(string sText,
                                                         SpriteFont font,
                                                         Vector2 v2MidPos)
        {
            this.sText = sText;
            this.font = font;
            this.v2MidPos = v2MidPos;

            txBkgLine = CAS.GlobalContent.Load<Texture2D>("GUI/HUD/FloatingTextBkg200px");
        }

        /// <summary>
        /// Alpha traced: count 10 gives 0.5, and any count from 20 through 300 gives 1. With the
        /// default 300, count 310 gives 0.5 and count 320 gives 0. A negative count gives 0.
        /// </summary>
        public void Render(SpriteBatch spriteBatch)
        {
            float fAlpha = iCounter / 20f;
            if (fAlpha > 1)
                fAlpha = 1;

            if (iCounter > iDisappearAt)
            {
                fAlpha = 1 - (iCounter - iDisappearAt) / 20f;
                if (fAlpha < 0)
                    fAlpha = 0;
            }

            if (iCounter < 0)
                fAlpha = 0;

            float fDistanceToBottom = font.MeasureString(sText).Y;

            // The text's measured height plus 10 becomes the line's vertical scale, so text
            // measuring 24 gives a stretch of 34.
            int iHeight = (int)fDistanceToBottom + 10;

            // The origin (100, 0.5) centers the line on v2MidPos, after CAS.Camera.v2TopLeft is
            // subtracted.
            spriteBatch.Draw(txBkgLine,
                              v2MidPos - CAS.Camera.v2TopLeft,
                              null,
                              Color.White * fAlpha * 0.65f,
                              0,
                              new Vector2(200/2, 1/2f ),
                              new Vector2(1, iHeight), SpriteEffects.None, 0);

            // Shadow
            Program.game._RenderMaster_RenderTextAsSeparateCenteredLines(
                  font,
                  sText,
                  v2MidPos - CAS.Camera.v2TopLeft + new Vector2(1, 1),
                  1.0f,
                  Color.Black * fAlpha * 0.35f,
                  "center",
                  0);

            // The shadow is drawn first, one pixel down and right at 0.35 black, so this white
            // pass is drawn over it.
            Program.game._RenderMaster_RenderTextAsSeparateCenteredLines(
                  font,
                  sText,
                  v2MidPos - CAS.Camera.v2TopLeft,
                  1.0f,
                  Color.White * fAlpha,
                  "center",
                  0);
        }

        public override void OnAdd()
        {
            // Wraps Render so the render master calls it; Update unregisters it at the end.
            delRender = new DelegateRenderComponent(Render);

            Program.game.xRenderMaster.RegisterGUIRenderComponent(delRender);
        }

        public override void Update()
        {
            // Once the fade-out is over, the render component is unregistered and the watcher
            // removed.
            iCounter++;
            if (iCounter >= iDisappearAt + 20)
            {
                delRender.Unregister();
                bToBeDestroyed = true;
            }
        }
    }

    /// <summary>
    /// Checks each update until txPutIntoNotice reports bFinalRendered. It then spawns one notice
    /// showing that texture, attached to xAttachTo, and ends.
    /// </summary>
    public class NoticeTextWatcher : Watcher
    {
        public DerivedTexture txPutIntoNotice;
        private TransformComponent xAttachTo;

        private Vector2 v2StartOffset;
        
        public NoticeTextWatcher(DerivedTexture txPutIntoNotice,
                                  TransformComponent xTransform,
                                  Vector2 v2StartOffset)
        {
            this.v2StartOffset = v2StartOffset;
            this.xAttachTo = xTransform;
            this.txPutIntoNotice = txPutIntoNotice;
        }

        public override void Update()
        {
            if ( txPutIntoNotice.bFinalRendered )
            {
                // Add the timer notice.
                NoticeImage xTimerNoticeImage = Program.game._EffectMaster_AddEffect(
                    new NoticeImage(CAS.LocalPlayer.xEntity.xTransform.v2Pos,
                                                        txPutIntoNotice,
                                                        NoticeImage.ItemNoticeType.Immediate));

                xTimerNoticeImage.xRenderComponent.xTransform = xAttachTo;
                xTimerNoticeImage.xRenderComponent.v2OffsetRenderPos = v2StartOffset;


                // Pushes the fade and finish frames 20 later than the constructor's values.
                xTimerNoticeImage.iFadeFrame += 20;
                xTimerNoticeImage.iFinishFrame += 20;

                bToBeDestroyed = true;
            }
        }
    }

    /// <summary>
    /// Shows a dash warning from v2Origin to v2Target. Start and end markers are drawn, and then
    /// copies of an animation are laid along the line every fDistanceBetweenEffects over
    /// iTimeToComplete updates. When done, the watcher queues itself in lxToRecall, and Recall
    /// fades both markers out.
    /// </summary>
    public class AttackDashIndicatorWatcher : Watcher
    {
        public Vector2 v2Origin;
        public Vector2 v2Target;
        public int iTimeToComplete;
        public float fDistanceBetweenEffects;
        public Animation xAnimationToCreate;

        public StaticRenderComponent xStart;
        public StaticRenderComponent xEnd;
        public Vector2 v2Dir;
        public Vector2 v2PreviousEffect;
        public int iCounter = 0;

        /// <summary>
        /// Distance along the line at which the next copy is due; it grows by one spacing per copy.
        /// </summary>
        private float fNextEffect = 0;
        public AttackDashIndicatorWatcher(Vector2 v2Origin,
                                           Vector2 v2Target,
                                           int iTimeToComplete,
                                           float fDistanceBetweenEffects,
                                           Animation xAnimationToCreate,
                                           int iDelay = 0)
        {
            // A negative start delays the work. With iDelay 10, the first ten updates reach at
            // most 0 and place nothing, and copies start when the count reaches 1.
            this.iCounter = -iDelay;
            this.v2Origin = v2Origin;
            this.v2Target = v2Target;
            this.iTimeToComplete = iTimeToComplete;
            this.fDistanceBetweenEffects = fDistanceBetweenEffects;
            this.xAnimationToCreate = xAnimationToCreate;

            // Unit direction used to step each new copy forward by one spacing.
            v2Dir = Utility.Normalize( v2Target - v2Origin );
            v2PreviousEffect = v2Origin;

            // The start marker sits one spacing behind v2Origin, rotated to face along the dash.
            xStart = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Main/Rival/Clone/DashGUI/Bot"),
                                                new TransformComponent(v2Origin - Utility.Normalize(v2Target - v2Origin) * fDistanceBetweenEffects));
            xStart.v2Offset = new Vector2(4, 7);
            xStart.fRotation = Utility.Vector2ToRadiansReverse( Utility.Normalize(v2Target - v2Origin) );
            xStart.cColor = new Color(244, 50, 77);
            xStart.fAlpha = 0.7f;
            xStart.fVirtualHeight = -100;
            Program.game.xRenderMaster.RegisterSortedRenderComponent(xStart);

            xEnd = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Main/Rival/Clone/DashGUI/Top"),
                                                new TransformComponent(v2Origin));
            xEnd.v2Offset = new Vector2(0, 7);
            xEnd.fRotation = Utility.Vector2ToRadiansReverse(Utility.Normalize(v2Target - v2Origin));
            xEnd.cColor = new Color(244, 50, 77);
            xEnd.fAlpha = 0.7f;
            xEnd.fVirtualHeight = -100;
            Program.game.xRenderMaster.RegisterSortedRenderComponent(xEnd);

            if ( CAS.DebugAssert( true ))
            {
                xStart.fAlpha = 0;
                xEnd.fAlpha = 0;
            }
        }

        /// <summary>
        /// Fades each marker that exists from its current alpha to 0 through a
        /// FadeOutRenderComponent watcher, with different timing arguments for the start and end
        /// markers.
        /// </summary>
        public override void Recall()
        {
            if (xStart != null)
            {
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xStart,
                                                                              14,
                                                                              20,
                                                                              null,
                                                                              xStart.fAlpha,
                                                                              0), true);
            }
            if (xEnd != null)
            {
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xEnd,
                                                                            14,
                                                                            48,
                                                                            null,
                                                                            xEnd.fAlpha,
                                                                            0), true);
            }
        }

        public override void Update()
        {
            iCounter++;

            if (iCounter < 0)
                return;

            // Traced with iTimeToComplete 20, a distance of 100 and spacing 10: count 5 gives 25,
            // so copies due at 0, 10 and 20 are placed, leaving fNextEffect at 30. The strict >
            // means count 0 places nothing.
            float fDistanceTraveled = ((float)iCounter / iTimeToComplete) * Vector2.Distance(v2Target, v2Origin);

            while (fDistanceTraveled > fNextEffect)
            {
                var xNewCopy = Program.game._EffectMaster_AddEffect(
                    SortedAnimated.CreateChameleon(v2PreviousEffect, xAnimationToCreate));

                // The end marker moves to the copy just placed, before the position advances, so
                // it trails the newest copy.
                xEnd.xTransform.v2Pos = v2PreviousEffect;

                v2PreviousEffect += v2Dir * fDistanceBetweenEffects;
                xNewCopy.xRenderComponent.fVirtualHeight = -100;
                xNewCopy.xRenderComponent.fAlpha = 0.7f;
                fNextEffect += fDistanceBetweenEffects;
                xNewCopy.xRenderComponent.cColor = new Color(244, 50, 77);
            }

            // Equality is checked once the counter reaches iTimeToComplete, where the distance
            // traveled equals the full distance, so copies have reached the target.
            if (iTimeToComplete == iCounter)
            {
                bToBeDestroyed = true;
                Program.game.xEntityMaster.lxToRecall.Add(this);
            }
        }
    }


}

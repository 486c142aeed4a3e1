/*
 * Shows a small GUI box that reminds players of the current rogue-like bet. OnAdd picks the text
 * key, measures the text and sizes the box. It also registers the watcher under the
 * "BetmanReminder" name and adds its render delegate to the GUI. Other code drives it through
 * EndOfBet, which fades the box out over time in Render, or Fade, which fades it quickly through
 * the delegate alpha in Update. Update advances the shared iCounter every frame, and both fade
 * paths use it. Both paths set bToBeDestroyed, and OnRemove unregisters the render delegate.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Watchers
{
    public class BetmanReminderWatcher : Watcher
    {
        public SoG.DelegateRenderComponent delRender;
        public String sText;
        public SpriteFont font;

        Vector2 v2TextSize;

        int iBoxWidth;
        Vector2 v2TL;

        public int iState = 0; //0:Default / 1:EoB, Effect / 2:Fading
        public int iCounter = 0;

        public override void OnAdd()
        {
            // Also the fallback when no case below matches.
            String sBetDBEntry = "ArcadeMode_BetmanReminder_MoreEnemies";

            // A room bet takes priority; the floor bet is only checked when no room bet is active.
            if (SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentFloor.enActiveBet != (ushort)SoG.RogueLikeMode.RoomBaseBets.Nothing)
            {
                switch (SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentFloor.enActiveBet)
                {
                    case SoG.RogueLikeMode.RoomBaseBets.DoubleDamage: sBetDBEntry = "ArcadeMode_BetmanReminder_DoubleDamage"; break;
                    case SoG.RogueLikeMode.RoomBaseBets.DoubleMonsters: sBetDBEntry = "ArcadeMode_BetmanReminder_MoreEnemies"; break;
                    case SoG.RogueLikeMode.RoomBaseBets.NoDamageClear: sBetDBEntry = "ArcadeMode_BetmanReminder_TakeNoDamage"; break;
                    case SoG.RogueLikeMode.RoomBaseBets.MonstersRegenerate: sBetDBEntry = "ArcadeMode_BetmanReminder_MonstersRegenerate"; break;
                    case SoG.RogueLikeMode.RoomBaseBets.ThirtySecClear: sBetDBEntry = "ArcadeMode_BetmanReminder_WinQuickly"; break;
                    case SoG.RogueLikeMode.RoomBaseBets.SlowPlayers: sBetDBEntry = "ArcadeMode_BetmanReminder_WinQuickly"; break;
                }
            }
            else
            {
                switch (SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentFloor.enActiveFloorBet)
                {
                    case SoG.RogueLikeMode.FloorBaseBets.OneExtraEliteEveryRoom: sBetDBEntry = "ArcadeMode_BetmanReminder_MoreElites"; break;
                    case SoG.RogueLikeMode.FloorBaseBets.EnemiesHaveMoreLife: sBetDBEntry = "ArcadeMode_BetmanReminder_MoreEnemyLife"; break;
                    case SoG.RogueLikeMode.FloorBaseBets.ExtraEnemiesFromAboveFloor: sBetDBEntry = "ArcadeMode_BetmanReminder_BigBrothers"; break;
                    case SoG.RogueLikeMode.FloorBaseBets.TemporaryCatalystIncrease: sBetDBEntry = "ArcadeMode_BetmanReminder_CatalystIncrease"; break;
                }
            }

            font = SoG.CAS.GetAppropriateFont("NoticesAndTips", sBetDBEntry, SoG.FontManager.FontType.Reg7);
            sText = SoG.CAS.GetLibraryText("NoticesAndTips", sBetDBEntry);
            v2TextSize = font.MeasureString(sText);

            // Width of the stretched middle strip, with 10 pixels of padding around the text.
            iBoxWidth = (int)v2TextSize.X + 10;

            // Right-aligns the box against x = 632; for example, text 100 pixels wide gives
            // iBoxWidth 110 and a left edge at 632 - 110 - 30 = 492.
            v2TL = new Vector2(632 - iBoxWidth - 30, 300);

            // Stored by name so other code can find this instance and call EndOfBet or Fade.
            SoG.Program.game.xLevelMaster.dsxNamedEntities["BetmanReminder"] = this;

            delRender = new SoG.DelegateRenderComponent(Render);
            SoG.Program.game.xRenderMaster.RegisterGUIRenderComponent(delRender);
        }

        public void Render(SpriteBatch spriteBatch)
        {
            float fRenderAlpha = 1;

            if (iState == 1)
            {
                int iStartFading = 60; int iTimeToFade = 40;
                // Full alpha for the first 60 frames, then a linear fade over 40: frame 80 gives
                // 0.5 and frame 100 gives 0.
                if (iCounter >= iStartFading) fRenderAlpha = 1 - ((iCounter - iStartFading) / (float)iTimeToFade);
                // This fade path sets destruction from inside Render, not from Update.
                if (fRenderAlpha <= 0) bToBeDestroyed = true;
            }

            // Three-slice background: a 30-pixel left cap, one column stretched iBoxWidth times,
            // then a 4-pixel right cap.
            spriteBatch.Draw(SoG.RogueLikeUniqueResources.txRogueLike_BetmanReminderBkg, v2TL, new Rectangle(0, 0, 30, 26), Color.White * fRenderAlpha);
            spriteBatch.Draw(SoG.RogueLikeUniqueResources.txRogueLike_BetmanReminderBkg, v2TL + new Vector2(30, 0), new Rectangle(30, 0, 1, 26), Color.White * fRenderAlpha, 0, Vector2.Zero, new Vector2(iBoxWidth, 1), SpriteEffects.None, 0);
            spriteBatch.Draw(SoG.RogueLikeUniqueResources.txRogueLike_BetmanReminderBkg, v2TL + new Vector2(30 + iBoxWidth, 0), new Rectangle(31, 0, 4, 26), Color.White * fRenderAlpha);

            if (iState == 0)
            {
                // The hooded figure is drawn only before the bet ends; EndOfBet puts a smoke
                // effect at the same point (15, 17) when it disappears.
                spriteBatch.Draw(SoG.CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Halloween/Hooded/Idle/Down"), v2TL + new Vector2(15, 17), null, Color.White * fRenderAlpha, 0, new Vector2(11, 32), 1, SpriteEffects.None, 0);
            }
            
            // The origin is half the text height, which centres the text vertically on y = 13 of
            // the box.
            SoG.Program.game._RenderMaster_RenderTextWithOutline(font, sText, v2TL + new Vector2(35, 13), new Vector2(0, (int)(v2TextSize.Y / 2)), 1, Color.White * fRenderAlpha, Color.Black * 0.3f * fRenderAlpha, false);
        }

        public void Fade()
        {
            // The quick fade runs in Update through the delegate's alpha, separate from the slower
            // Render fade of state 1.
            iState = 2;
            iCounter = 0;
        }

        public void EndOfBet()
        {
            iState = 1;
            iCounter = 0;
            SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2TL + new Vector2(15, 17), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_AppearSmokeA, SoG.RenderMaster.SubRenderLayer.GUI, SoG.Level.WorldRegion.NotLoaded));
        }

        public override void Update()
        {
            iCounter ++;

            if (iState == 2)
            {
                // With 12 frames, alpha drops by about 0.083 per frame and reaches 0 on frame 12.
                float fFadingPct = iCounter / (float)12; //Take 12 frames to fade
                delRender.fAlpha = 1 - fFadingPct;
                if (delRender.fAlpha <= 0)
                {
                    bToBeDestroyed = true;
                    delRender.Unregister();
                }
            }
        }

        public override void OnRemove()
        {
            // The delegate can be null if the watcher is removed before OnAdd creates it.
            if (delRender != null) delRender.Unregister();
        }
    }
}
